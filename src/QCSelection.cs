/*
 * Lists the email addresses of one client's contacts with check boxes and saves which of them have
 * a qc_entry row. LoadData runs three queries, for contacts tied to the client itself, to its
 * contracts, and to sites of those contracts. LoadRows appends every result row as a QCListItem,
 * checked when an entry row exists. Checking a box, pressing Options or double-clicking a checked
 * row opens QCEntry through DoOptions to edit that item in memory. Save then inserts, updates or
 * deletes qc_entry rows item by item and closes with DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Syncfusion.WinForms.Controls;

namespace HQ
{
	public class QCSelection : Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mClientKey;
		private Label label1;
		private Button b_Save;
		private Button b_Cancel;
		private ColumnHeader ch_Name;
		private ColumnHeader ch_Email;
		private ColumnHeader ch_QCType;
		private Button b_Options;
		private ListView lv_Emails;
		private ColumnHeader ch_Location;

		/// <summary>
		/// Starts true so that ItemCheck ignores check changes made while the constructor loads
		/// rows; QCSelection_Load clears it once the form loads.
		/// </summary>
		private bool mLoading = true;

		private Container components = null;

		public QCSelection(ConnMgr inConnMgr, PrimaryKey inClientKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			new StringSorter(lv_Emails, 0, true);

			mConnMgr = inConnMgr;
			mClientKey = inClientKey;
			LoadData();
		}

		protected void LoadData()
		{
			// All three queries return the same column list, so LoadRows reads each result alike;
			// qc_entry and qc_types are LEFT joined so that emails without an entry still appear,
			// with null QC columns.
			string sql = "SELECT emails.PK_Index, emails.Descr, emails.Address, clients.Name," +
				"contacts.FName, contacts.LName, contacts.Title," +
				"qc_types.Descr AS QCTypeDescr, qc_types.PK_Index AS QCType," +
				"qc_entry.CustomText, qc_entry.PK_Index AS QCEntry, qc_entry.NextSend " +
				"FROM emails " +
				"LEFT JOIN qc_entry ON qc_entry.FK_Emails=emails.PK_Index " +
				"LEFT JOIN qc_types ON qc_types.PK_Index=qc_entry.FK_QCTypes " +
				"INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index " +
				"INNER JOIN clients ON contacts.FK_Clients=clients.PK_Index " +
				"WHERE clients.PK_Index=@Client " +
					"AND clients.Status<@ClientStatus";
			Query qSQL = new Query(mConnMgr, sql, "emails", false);
			mClientKey.AddWhereParms(qSQL, "@Client");
			qSQL.AddInputParameter("@ClientStatus", 300);
			DataTable result = qSQL.Run();

			LoadRows(result);

			sql = "SELECT emails.PK_Index, emails.Descr, emails.Address, contracts.Name," +
				"contacts.FName, contacts.LName, contacts.Title," +
				"qc_types.Descr AS QCTypeDescr, qc_types.PK_Index AS QCType," +
				"qc_entry.CustomText, qc_entry.PK_Index AS QCEntry, qc_entry.NextSend " +
				"FROM emails " +
				"LEFT JOIN qc_entry ON qc_entry.FK_Emails=emails.PK_Index " +
				"LEFT JOIN qc_types ON qc_types.PK_Index=qc_entry.FK_QCTypes " +
				"INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index " +
				"INNER JOIN contracts ON contacts.FK_Contracts=contracts.PK_Index " +
				"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
				"WHERE clients.PK_Index=@Client " +
					"AND clients.Status<@ClientStatus " +
					"AND contracts.Status<@ContractStatus";

			// The parameters are added again after each Reset, including the shared @Client and
			// @ClientStatus.
			qSQL.Reset(sql);
			mClientKey.AddWhereParms(qSQL, "@Client");
			qSQL.AddInputParameter("@ClientStatus", 300);
			qSQL.AddInputParameter("@ContractStatus", 2);
			result = qSQL.Run();

			LoadRows(result);

			sql = "SELECT emails.PK_Index, emails.Descr, emails.Address, sites.Name," +
				"contacts.FName, contacts.LName, contacts.Title," +
				"qc_types.Descr AS QCTypeDescr, qc_types.PK_Index AS QCType," +
				"qc_entry.CustomText, qc_entry.PK_Index AS QCEntry, qc_entry.NextSend " +
				"FROM emails " +
				"LEFT JOIN qc_entry ON qc_entry.FK_Emails=emails.PK_Index " +
				"LEFT JOIN qc_types ON qc_types.PK_Index=qc_entry.FK_QCTypes " +
				"INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index " +
				"INNER JOIN sites ON contacts.FK_Sites=sites.PK_Index " +
				"INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
				"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
				"WHERE clients.PK_Index=@Client " +
					"AND clients.Status<@ClientStatus " +
					"AND contracts.Status<@ContractStatus " +
					"AND sites.Status=@SiteStatus";

			qSQL.Reset(sql);
			mClientKey.AddWhereParms(qSQL, "@Client");
			qSQL.AddInputParameter("@ClientStatus", 300);
			qSQL.AddInputParameter("@ContractStatus", 2);
			qSQL.AddInputParameter("@SiteStatus", true);
			result = qSQL.Run();

			LoadRows(result);
			qSQL.Close();
		}

		protected void LoadRows(DataTable dt)
		{
			foreach (DataRow dbRow in dt.Rows)
			{
				// Builds the name as last name, comma, first name; for example, LName X and FName
				// Y give "X, Y".
				string name = ((dbRow["LName"] as string) + ", " + (dbRow["FName"] as string));
				string email = dbRow["Address"] as string;
				string location = dbRow["Name"] as string;
				// A null QC type becomes an empty string, so the fourth column is blank for emails
				// without an entry.
				string qcType = dbRow.IsNull("QCTypeDescr") ? "" : dbRow["QCTypeDescr"] as string;
				string[] rowData = { name, email, location, qcType };

				QCListItem item = new QCListItem(dbRow, rowData);
				// A non-null QCEntry means a qc_entry row exists, so the row starts checked.
				if (!dbRow.IsNull("QCEntry"))
				{
					item.Checked = true;
				}
				lv_Emails.Items.Add(item);
			}

		}

		/// <summary>
		/// Returns false when the dialog is cancelled, which lets lv_Emails_ItemCheck keep a newly
		/// checked box unchecked; on OK the item already holds the edited values.
		/// </summary>
		protected bool DoOptions(QCListItem inLVI)
		{
			QCEntry entryForm = new QCEntry(mConnMgr, inLVI);
			if (entryForm.ShowDialog(this) == DialogResult.Cancel)
			{
				return false;
			}
			inLVI.SubItems[2].Text = inLVI.QCType;
			return true;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(QCSelection));
			this.lv_Emails = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_Email = new System.Windows.Forms.ColumnHeader();
			this.ch_Location = new System.Windows.Forms.ColumnHeader();
			this.ch_QCType = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Options = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Emails
			// 
			resources.ApplyResources(this.lv_Emails, "lv_Emails");
			this.lv_Emails.CheckBoxes = true;
			this.lv_Emails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_Email,
            this.ch_Location,
            this.ch_QCType});
			this.lv_Emails.FullRowSelect = true;
			this.lv_Emails.MultiSelect = false;
			this.lv_Emails.Name = "lv_Emails";
			this.lv_Emails.UseCompatibleStateImageBehavior = false;
			this.lv_Emails.View = System.Windows.Forms.View.Details;
			this.lv_Emails.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lv_Emails_ItemCheck);
			this.lv_Emails.DoubleClick += new System.EventHandler(this.lv_Emails_DoubleClick);
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// ch_Email
			// 
			resources.ApplyResources(this.ch_Email, "ch_Email");
			// 
			// ch_Location
			// 
			resources.ApplyResources(this.ch_Location, "ch_Location");
			// 
			// ch_QCType
			// 
			resources.ApplyResources(this.ch_QCType, "ch_QCType");
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			// b_Options
			// 
			resources.ApplyResources(this.b_Options, "b_Options");
			this.b_Options.Name = "b_Options";
			this.b_Options.Click += new System.EventHandler(this.b_Options_Click);
			// 
			// QCSelection
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Options);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lv_Emails);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "QCSelection";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.QCSelection_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void b_Options_Click(object sender, EventArgs e)
		{
			// Options works only on a single selected row that is checked, the same rule as
			// double-clicking.
			if (lv_Emails.SelectedItems.Count != 1) return;

			QCListItem lvi = lv_Emails.SelectedItems[0] as QCListItem;

			if (!lvi.Checked) return;

			DoOptions(lvi);
		}

		private void lv_Emails_DoubleClick(object sender, EventArgs e)
		{
			if (lv_Emails.SelectedItems.Count != 1) return;

			QCListItem lvi = lv_Emails.SelectedItems[0] as QCListItem;

			if (!lvi.Checked) return;

			DoOptions(lvi);
		}

		private void lv_Emails_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (mLoading) return;

			QCListItem lvi = (QCListItem) lv_Emails.Items[e.Index];

			// Only checking opens the dialog; unchecking just changes the state, and the entry is
			// removed at save time.
			if (e.NewValue == CheckState.Checked)
			{
				if (!DoOptions(lvi))
				{
					// Changing NewValue cancels the check, so a cancelled dialog leaves the row
					// unchecked.
					e.NewValue = CheckState.Unchecked;
				}
			}
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			string sql;
			NonQuery nqSQL;

			foreach (QCListItem lvi in lv_Emails.Items)
			{
				// Each item falls into one case. If it is changed and checked, the entry is
				// written, as an INSERT without a QCKey or an UPDATE with one. If it is unchecked
				// with a QCKey, the entry is deleted. Any other item is left as it is.
				if (lvi.Changed && lvi.Checked)
				{
					sql = lvi.QCKey == null ? "INSERT INTO " : "UPDATE ";

					sql += " qc_entry SET FK_QCTypes=@FK_QCTypes, FK_EMails=@FK_EMails, CustomText=@CustomText, NextSend=@NextSend";
					if (lvi.QCKey != null)
					{
						sql += " WHERE " + PrimaryKey.WhereClause;
					}

					nqSQL = new NonQuery(mConnMgr, sql);
					if (lvi.QCKey != null)
					{
						lvi.QCKey.AddWhereParms(nqSQL);
					}
					nqSQL.AddInputParameter("@FK_QCTypes", lvi.QCTypeKey);
					nqSQL.AddInputParameter("@FK_EMails", lvi.Key);
					nqSQL.AddInputParameter("@CustomText", lvi.CustomText);
					// NextSend is converted to UTC before it is stored.
					nqSQL.AddInputParameter("@NextSend", lvi.NextSend.ToUniversalTime());
					nqSQL.Run();
					nqSQL.Close();
				}
				else if (!lvi.Checked && lvi.QCKey != null)
				{
					sql = "DELETE FROM qc_entry WHERE " + PrimaryKey.WhereClause;
					nqSQL = new NonQuery(mConnMgr, sql);
					lvi.QCKey.AddWhereParms(nqSQL);
					nqSQL.Run();
					nqSQL.Close();
				}
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		private void QCSelection_Load(object sender, EventArgs e)
		{
			// Load fires after the constructor's LoadRows, so from here on the user's check
			// changes reach lv_Emails_ItemCheck.
			mLoading = false;
		}
	}
}
