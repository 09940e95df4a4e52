/*
 * Lets a user view and edit one employee's rows in the empaliases table, one of which may be
 * flagged as the SS name and shown in dark green. The constructor loads the rows into the list
 * view. Add, Edit, Delete and the SS button only change list items and their Deleted and Changed
 * flags. b_Save_Click then walks every item, issues DELETE, INSERT or UPDATE statements and closes
 * with OK. mSSName is shared by these handlers: it decides which editor DoEdit opens and which row
 * is saved with IsSSName true.
 */
using System.Windows.Forms;

namespace HQ

{
	public class EmpAliases

	:
		Form
	{
		private System.ComponentModel.IContainer components;
		private Button b_Save;
		private Button b_Cancel;
		private ListView lv_Aliases;
		private ColumnHeader columnHeader1;
		private Button b_Add;
		private Button b_Delete;
		private Button b_Edit;
		private Button b_AddForSS;

		// Database access
		private ConnMgr				mConnMgr;
		/// <summary>
		/// Filters the load and is written as FK_Employees on every insert and update.
		/// </summary>
		private PrimaryKey			mEmployeeKey;

		// SS name
		private PKListItem			mSSName					=  null;

		public EmpAliases
		(
			ConnMgr inConnMgr,
			PrimaryKey inEmployeeKey
		)
		{
			InitializeComponent();

			// Sort the list by name
			new StringSorter(lv_Aliases, 0, true);

			mConnMgr		= inConnMgr;
			mEmployeeKey	= inEmployeeKey;

			LoadData();
		}

		private void LoadData()
		{
			string selectString	= "SELECT PK_Index, Name, IsSSName FROM empaliases WHERE FK_Employees=@FK_Employees ORDER BY Name";

			// Run the query
			Query query = new Query(mConnMgr, selectString, "empaliases", false);

			// Add the parm for filtering
			query.AddInputParameter("@FK_Employees", mEmployeeKey);
			System.Data.DataTable dataTable = query.Run();

			// The query is closed straight after Run; the loop below reads only the returned
			// DataTable.
			query.Close();

			foreach (System.Data.DataRow dataRow in dataTable.Rows)
			{
				PKListItem item = new PKListItem(dataRow, dataRow["Name"] as string);
				lv_Aliases.Items.Add(item);

				// If several rows have IsSSName set, the last one in name order becomes mSSName.
				if (Query.ExtractBool(dataRow, "IsSSName", false))
				{
					item.ForeColor	= System.Drawing.Color.DarkGreen;
					mSSName			= item;
				}
			}
		}

		private void b_Add_Click(object sender, System.EventArgs e)
		{
			GetString dialog = new GetString(GetString.EButtonStyle.eOKCancel, "New Alias", "Enter the new alias", "");

			if (dialog.ShowDialog(this) == DialogResult.Cancel)
				return;

			// Nothing reaches the database here; the item is written only when Save runs.
			PKListItem item = new PKListItem(dialog.String);
			lv_Aliases.Items.Add(item);
		}

		private void b_Delete_Click(object sender, System.EventArgs e)
		{
			if (lv_Aliases.SelectedItems.Count == 0)
				return;

			PKListItem item = (PKListItem) lv_Aliases.SelectedItems[0];

			if (MessageBox.Show(this, "Are you sure that you want to delete this alias?", "Delete Alias?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;

			// The item stays in the list, shown in red, so that Save can issue its DELETE.
			item.Deleted	= true;
			item.ForeColor	= System.Drawing.Color.Red;

			lv_Aliases.SelectedItems.Clear();

			// Clear the flag in case we are marking the SS name
			if (item == mSSName)
				mSSName		= null;
		}

		private void lv_Aliases_DoubleClick(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		private void DoEdit()
		{
			if (lv_Aliases.SelectedItems.Count == 0)
				return;

			PKListItem item = (PKListItem) lv_Aliases.SelectedItems[0];

			// Special case the SS name
			if (item == mSSName)
			{
				// The SS name is edited with EditName and stored as its EncodedName rather than as
				// raw text.
				EditName dialog = new EditName(item.Text);

				if (dialog.ShowDialog(this) == DialogResult.Cancel)
					return;

				item.Text		= dialog.EncodedName;
				item.Changed	= true;
				return;
			}

			GetString dialog2 = new GetString(GetString.EButtonStyle.eOKCancel, "Edit Alias", "Enter the alias", item.Text);

			if (dialog2.ShowDialog(this) == DialogResult.Cancel)
				return;

			item.Text = dialog2.String;
			item.Changed = true;
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			NonQuery query	= new NonQuery(mConnMgr);

			foreach (PKListItem item in lv_Aliases.Items)
			{
				// A deleted item that was never saved is skipped, so nothing is written for it.
				if (item.Deleted)
				{
					if (!item.New)
					{
						string deleteString		= "DELETE FROM empaliases WHERE " + HQ.PrimaryKey.WhereClause;

						query.Reset(deleteString);
						item.Key.AddWhereParms(query);
						query.Run();
					}
				}
				else if (item.Changed || item.New)
				{
					// Example: a new, undeleted item gives "INSERT empaliases SET
					// FK_Employees=..., Name=..., IsSSName=..." with no WHERE, while a changed
					// existing item gets the UPDATE form plus the primary-key WHERE clause and its
					// parameters.
					string updateString = item.New ? "INSERT" : "UPDATE";
					updateString	   += " empaliases SET FK_Employees=@FK_Employees, Name=@Name, IsSSName=@IsSSName";

					if (!item.New)
						updateString += " WHERE " + HQ.PrimaryKey.WhereClause;

					query.Reset(updateString);

					if (!item.New)
						item.Key.AddWhereParms(query);

					query.AddInputParameter("@FK_Employees", mEmployeeKey);
					query.AddInputParameter("@Name", item.Text);
					// True only for the item held in mSSName, so any other saved row is written
					// with the flag cleared.
					query.AddInputParameter("@IsSSName", item == mSSName);

					query.Run();
				}
			}

			query.Close();

			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void b_AddForSS_Click(object sender, System.EventArgs e)
		{
			// Edit an already existing name...
			EditName dialog = new EditName(mSSName == null ? null : mSSName.Text);

			if (dialog.ShowDialog(this) == DialogResult.Cancel)
				return;

			string oldSSName			= dialog.EncodedName;

			// A null encoded name leaves the list untouched even after OK.
			if (oldSSName == null)
				return;

			// An existing SS name has its text replaced in place; otherwise a new dark-green item
			// is added and becomes mSSName.
			if (mSSName != null)
			{
				mSSName.Text			= oldSSName;
				mSSName.Changed			= true;
				return;
			}

			mSSName						= new PKListItem(oldSSName);
			lv_Aliases.Items.Add(mSSName);
			mSSName.ForeColor			= System.Drawing.Color.DarkGreen;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(EmpAliases));
			b_Save = new Button();
			b_Cancel = new Button();
			lv_Aliases = new ListView();
			columnHeader1 = new ColumnHeader();
			b_Add = new Button();
			b_Delete = new Button();
			b_Edit = new Button();
			b_AddForSS = new Button();
			SuspendLayout();
			// 
			// b_Save
			// 
			resources.ApplyResources(b_Save, "b_Save");
			b_Save.Name = "b_Save";
			b_Save.UseVisualStyleBackColor = true;
			b_Save.Click += b_Save_Click;
			// 
			// b_Cancel
			// 
			resources.ApplyResources(b_Cancel, "b_Cancel");
			b_Cancel.DialogResult = DialogResult.Cancel;
			b_Cancel.Name = "b_Cancel";
			b_Cancel.UseVisualStyleBackColor = true;
			// 
			// lv_Aliases
			// 
			resources.ApplyResources(lv_Aliases, "lv_Aliases");
			lv_Aliases.Columns.AddRange(new ColumnHeader[] { columnHeader1 });
			lv_Aliases.Name = "lv_Aliases";
			lv_Aliases.UseCompatibleStateImageBehavior = false;
			lv_Aliases.View = View.List;
			lv_Aliases.DoubleClick += lv_Aliases_DoubleClick;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(columnHeader1, "columnHeader1");
			// 
			// b_Add
			// 
			resources.ApplyResources(b_Add, "b_Add");
			b_Add.Name = "b_Add";
			b_Add.UseVisualStyleBackColor = true;
			b_Add.Click += b_Add_Click;
			// 
			// b_Delete
			// 
			resources.ApplyResources(b_Delete, "b_Delete");
			b_Delete.Name = "b_Delete";
			b_Delete.UseVisualStyleBackColor = true;
			b_Delete.Click += b_Delete_Click;
			// 
			// b_Edit
			// 
			resources.ApplyResources(b_Edit, "b_Edit");
			b_Edit.Name = "b_Edit";
			b_Edit.UseVisualStyleBackColor = true;
			b_Edit.Click += b_Edit_Click;
			// 
			// b_AddForSS
			// 
			resources.ApplyResources(b_AddForSS, "b_AddForSS");
			b_AddForSS.Name = "b_AddForSS";
			b_AddForSS.UseVisualStyleBackColor = true;
			b_AddForSS.Click += b_AddForSS_Click;
			// 
			// EmpAliases
			// 
			AcceptButton = b_Save;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = b_Cancel;
			ControlBox = false;
			Controls.Add(b_AddForSS);
			Controls.Add(b_Edit);
			Controls.Add(b_Delete);
			Controls.Add(b_Add);
			Controls.Add(lv_Aliases);
			Controls.Add(b_Cancel);
			Controls.Add(b_Save);
			Name = "EmpAliases";
			ShowInTaskbar = false;
			ResumeLayout(false);
		}
	}
}
