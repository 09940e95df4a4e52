/*
 * Dialog that edits one employee's rank and title and manages that employee's supervisory
 * assignments. The constructor stores the connection manager and employee key, then calls
 * LoadData. LoadData reads the current rank and title keys, fills both combo boxes and calls
 * LoadSupervisorData to list the assignments. Save writes the rank and title back and logs history
 * only when they changed. The add, edit and remove paths change assignments right away and then
 * rebuild the list from the database.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Devart.Data.MySql;
using EPermFlags = HQ.Scheduling.Permission.EPermissions;

namespace HQ
{
	public class Rank_Title : System.Windows.Forms.Form
	{
		ConnMgr mConnMgr;
		PrimaryKey mEmployeeKey;
		/// <summary>
		/// Rank key as loaded from the employees row, or null when the column is NULL; b_Save_Click
		/// compares the new selection against it, and against mTitle for the title.
		/// </summary>
		PrimaryKey mRank;
		PrimaryKey mTitle;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cb_Rank;
		private System.Windows.Forms.ComboBox cb_Title;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ColumnHeader ch_Perm;
		private System.Windows.Forms.ListView lv_Supervisor;
		private System.Windows.Forms.Button b_SupAdd;
		private System.Windows.Forms.Button b_SupEdit;
		private System.Windows.Forms.Button b_SupRemove;
		private System.Windows.Forms.ColumnHeader ch_Assignment;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Rank_Title(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Both fields must be set before LoadData, because its queries use the connection
			// manager and the employee key.
			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;

			LoadData();
		}

		protected void LoadData()
		{
			string sql = "SELECT FK_Ranks, FK_Titles FROM employees WHERE " + PrimaryKey.WhereClause;
			Query query = new Query(mConnMgr, sql, "employees");
			mEmployeeKey.AddWhereParms(query);
			DataTable rankTitleTbl = query.Run();
			query.Close();

			// The employee row must exist, because Rows[0] is read without checking the row count.
			DataRow row = rankTitleTbl.Rows[0];
			mRank = row.IsNull("FK_Ranks") ? null : new PrimaryKey(row, "FK_Ranks", PrimaryKey.EOwner.eUnknown);
			mTitle = row.IsNull("FK_Titles") ? null : new PrimaryKey(row, "FK_Titles", PrimaryKey.EOwner.eUnknown);

			// Load the list of ranks
			sql = "SELECT * FROM ranks ORDER BY DESCR";
			query = new Query(mConnMgr, sql, "ranks");
			DataTable ranksTbl = query.Run();
			query.Close();

			int index = 0;
			// Index 0 is the no-rank placeholder, so each rank sits one position after its row in
			// the table; b_Save_Click relies on index 0 meaning no rank.
			cb_Rank.Items.Add("No Rank");
			foreach(DataRow rankRow in ranksTbl.Rows)
			{
				PKListItem item = new PKListItem(rankRow, rankRow["Descr"] as string);
				cb_Rank.Items.Add(item);
				// Count - 1 is the combo index of the item just added. For example, table row 2
				// becomes combo index 3. If mRank is null or no rank matches, the index stays 0.
				if (mRank != null && mRank.Index == item.Key.Index)
					index = cb_Rank.Items.Count - 1;	// +1 for the indicator that there is no rank
			}
			cb_Rank.SelectedIndex = index;

			// Load the list of titles
			sql = "SELECT * FROM titles ORDER BY Descr";
			query = new Query(mConnMgr, sql, "titles");
			DataTable titlesTbl = query.Run();
			query.Close();

			// Titles are data-bound rather than added as items, so SelectedValue holds the title's
			// index field, which b_Save_Click casts to long.
			cb_Title.DataSource = titlesTbl;
			cb_Title.DisplayMember = "Descr";
			cb_Title.ValueMember = PrimaryKey.IndexField;
			if (mTitle != null)
				cb_Title.SelectedValue = mTitle.Index;

			// Load supervisory data
			LoadSupervisorData();
		}

		protected void LoadSupervisorData()
		{
			lv_Supervisor.Items.Clear();

			// The LEFT JOINs keep assignments whose division, client, contract, site or post key
			// is empty. The unmatched name columns come back NULL and are skipped below.
			string sql = "SELECT supervisors.PK_Index, supervisors.Perm_Schedule, " +
				"supervisors.AllDivisions, divisions.Name AS Division, clients.Name as Client, " +
				"contracts.Name AS Contract, " +
				"sites.Name AS Site, posts.Name AS Post FROM supervisors " +
				"LEFT JOIN divisions ON supervisors.FK_Divisions=divisions.PK_Index " +
				"LEFT JOIN clients ON supervisors.FK_Clients=clients.PK_Index " +
				"LEFT JOIN contracts ON supervisors.FK_Contracts=contracts.PK_Index " +
				"LEFT JOIN sites ON supervisors.FK_Sites=sites.PK_Index " +
				"LEFT JOIN posts ON supervisors.FK_Posts=posts.PK_Index " +
				"WHERE FK_Employees=@FK_Employees";
			Query query = new Query(mConnMgr, sql, "supervisors");
			mEmployeeKey.AddWhereParms(query, "@FK_Employees");
			DataTable sups = query.Run();
			query.Close();

			foreach(DataRow sup in sups.Rows)
			{
				// Each set flag appends its label in this fixed order, joined by commas. For
				// example, the view and edit flags give "View Schedules, Edit Schedules", and no
				// flags give an empty string.
				int perm = (int) sup["Perm_Schedule"];
				string sPerms = "";
				if ((perm & (int) EPermFlags.eView) != 0)
				{
					if (sPerms.Length > 0)
						sPerms += ", ";
					sPerms += "View Schedules";
				}
				if ((perm & (int) EPermFlags.eEdit) != 0)
				{
					if (sPerms.Length > 0)
						sPerms += ", ";
					sPerms += "Edit Schedules";
				}
				if ((perm & (int) EPermFlags.ePrepPayroll) != 0)
				{
					if (sPerms.Length > 0)
						sPerms += ", ";
					sPerms += "Prepare Payroll";
				}
				if ((perm & (int) EPermFlags.eProcessPayroll) != 0)
				{
					if (sPerms.Length > 0)
						sPerms += ", ";
					sPerms += "Process Payroll";
				}
				if ((perm & (int) EPermFlags.eProcessBilling) != 0)
				{
					if (sPerms.Length > 0)
						sPerms += ", ";
					sPerms += "Process Billing";
				}

				string sAssignment = "";

				// The first match wins, in the order all divisions, division, client, contract,
				// site, post. When none applies, the assignment column is empty.
				if (Query.ExtractBool(sup, "AllDivisions", false))
					sAssignment = "All Divisions";
				else if (!sup.IsNull("Division"))
					sAssignment = sup["Division"] as string;
				else if (!sup.IsNull("Client"))
					sAssignment = sup["Client"] as string;
				else if (!sup.IsNull("Contract"))
					sAssignment = sup["Contract"] as string;
				else if (!sup.IsNull("Site"))
					sAssignment = sup["Site"] as string;
				else if (!sup.IsNull("Post"))
					sAssignment = sup["Post"] as string;

				string[] sa = { sAssignment, sPerms };
				// The item is built from the row, so its Key is the supervisors row that DoEdit
				// and b_SupRemove_Click act on.
				PKListItem li = new PKListItem(sup, sa);
				lv_Supervisor.Items.Add(li);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HQ.Rank_Title));
            this.label3 = new System.Windows.Forms.Label();
            this.cb_Rank = new System.Windows.Forms.ComboBox();
            this.cb_Title = new System.Windows.Forms.ComboBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lv_Supervisor = new System.Windows.Forms.ListView();
            this.ch_Assignment = new System.Windows.Forms.ColumnHeader();
            this.ch_Perm = new System.Windows.Forms.ColumnHeader();
            this.b_SupAdd = new System.Windows.Forms.Button();
            this.b_SupEdit = new System.Windows.Forms.Button();
            this.b_SupRemove = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cb_Rank
            // 
            this.cb_Rank.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_Rank, "cb_Rank");
            this.cb_Rank.Name = "cb_Rank";
            // 
            // cb_Title
            // 
            this.cb_Title.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_Title, "cb_Title");
            this.cb_Title.Name = "cb_Title";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lv_Supervisor
            // 
            resources.ApplyResources(this.lv_Supervisor, "lv_Supervisor");
            this.lv_Supervisor.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Assignment,
            this.ch_Perm});
            this.lv_Supervisor.FullRowSelect = true;
            this.lv_Supervisor.MultiSelect = false;
            this.lv_Supervisor.Name = "lv_Supervisor";
            this.lv_Supervisor.UseCompatibleStateImageBehavior = false;
            this.lv_Supervisor.View = System.Windows.Forms.View.Details;
            this.lv_Supervisor.DoubleClick += new System.EventHandler(this.lv_Supervisor_DoubleClick);
            // 
            // ch_Assignment
            // 
            resources.ApplyResources(this.ch_Assignment, "ch_Assignment");
            // 
            // ch_Perm
            // 
            resources.ApplyResources(this.ch_Perm, "ch_Perm");
            // 
            // b_SupAdd
            // 
            resources.ApplyResources(this.b_SupAdd, "b_SupAdd");
            this.b_SupAdd.Name = "b_SupAdd";
            this.b_SupAdd.Click += new System.EventHandler(this.b_SupAdd_Click);
            // 
            // b_SupEdit
            // 
            resources.ApplyResources(this.b_SupEdit, "b_SupEdit");
            this.b_SupEdit.Name = "b_SupEdit";
            this.b_SupEdit.Click += new System.EventHandler(this.b_SupEdit_Click);
            // 
            // b_SupRemove
            // 
            resources.ApplyResources(this.b_SupRemove, "b_SupRemove");
            this.b_SupRemove.Name = "b_SupRemove";
            this.b_SupRemove.Click += new System.EventHandler(this.b_SupRemove_Click);
            // 
            // Rank_Title
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_SupRemove);
            this.Controls.Add(this.b_SupEdit);
            this.Controls.Add(this.b_SupAdd);
            this.Controls.Add(this.lv_Supervisor);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.cb_Title);
            this.Controls.Add(this.cb_Rank);
            this.Controls.Add(this.label3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Rank_Title";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

		}
		#endregion

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// Index 0 is the no-rank placeholder and maps to a null rank; any other index uses the
			// selected item's key.
			PrimaryKey newRank = cb_Rank.SelectedIndex == 0 ? null : ((PKListItem) cb_Rank.SelectedItem).Key;
			PrimaryKey newTitle = new PrimaryKey((long) cb_Title.SelectedValue, PrimaryKey.EOwner.eUnknown);
			// The update and history entries run only when the rank or title differs from the
			// loaded keys by PrimaryKey's != operator. Either way, the dialog closes with OK.
			if (newRank != mRank || newTitle != mTitle)
			{
				string sql = "UPDATE employees SET FK_Ranks=@FK_Ranks, FK_Titles=@FK_Titles " +
					"WHERE " + PrimaryKey.WhereClause;
				NonQuery nq = new NonQuery(mConnMgr, sql);
				mEmployeeKey.AddWhereParms(nq);
				nq.AddInputParameter("@FK_Titles", newTitle);
				nq.AddInputParameter("@FK_Ranks", newRank);
				nq.Run();
				nq.Close();

				// Rank and title changes are logged separately. Each adds a history entry and a
				// recorded event, with the visible combo text as the new value.
				if (newRank != mRank)
				{
					if (newRank != null)
					{
						Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eChangeRank,
							"Changed Rank", cb_Rank.Text);
						Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eChangeRank, cb_Rank.Text);
					}
					else
					{
						Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eChangeRank,
							"Changed Rank", "No rank");
						Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eChangeRank, "No Rank");
					}
				}
				if (newTitle != mTitle)
				{
					Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eChangeTitle,
						"Changed Title", cb_Title.Text);
					Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eChangeTitle, cb_Title.Text);
				}
			}


			DialogResult = DialogResult.OK;
			Close();
		}

		private void b_SupAdd_Click(object sender, EventArgs e)
		{
			// Passes a null key where DoEdit passes the selected row's key. The list is reloaded
			// only when the dialog returns OK.
			EditSupervisorAssignment dlg = new EditSupervisorAssignment(mConnMgr, mEmployeeKey, null);
			if (dlg.ShowDialog(this) == DialogResult.OK)
				LoadSupervisorData();
		}

		/// <summary>
		/// Shared by the edit button and the list double-click. With nothing selected it does
		/// nothing, and because MultiSelect is off, the first selected item is the only one.
		/// </summary>
		private void DoEdit()
		{
			if (lv_Supervisor.SelectedItems.Count == 0)
				return;

			PKListItem li = (PKListItem) lv_Supervisor.SelectedItems[0];
			EditSupervisorAssignment dlg = new EditSupervisorAssignment(mConnMgr, mEmployeeKey, li.Key);
			if (dlg.ShowDialog(this) == DialogResult.OK)
				LoadSupervisorData();
		}

		private void b_SupEdit_Click(object sender, EventArgs e)
		{
			DoEdit();
		}

		private void b_SupRemove_Click(object sender, EventArgs e)
		{
			if (lv_Supervisor.SelectedItems.Count == 0)
				return;

			PKListItem li = (PKListItem) lv_Supervisor.SelectedItems[0];

			if (MessageBox.Show(this, "Are you sure that you want to remove this supervisory assignment?  This " +
				"cannot be undone.", "Remove Assignment?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
				DialogResult.No)
				return;

			// The row is deleted at once, independent of Save, so Cancel on this form does not
			// bring it back.
			string sql = "DELETE FROM supervisors WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, sql);
			li.Key.AddWhereParms(nq);
			nq.Run();
			nq.Close();

			LoadSupervisorData();
		}

		private void lv_Supervisor_DoubleClick(object sender, EventArgs e)
		{
			DoEdit();
		}
	}
}
