using System;
using System.Data;
using System.Windows.Forms;

namespace HQ.QC
{
	/// <summary>
	/// Utilities > Quality Control: the clients whose contacts get QC e-mails (qc_entry rows, sent by
	/// the event server's QC e-mailer), with their number of entries and the next send date. Edit
	/// (or a double-click) opens the client's QC set-up (QCSelection); Add Client picks an active
	/// client first.
	/// </summary>
	public class QualityControl : Form
	{
		private ConnMgr mConnMgr;
		private ListView lv_Clients;
		private Button b_Add;
		private Button b_Edit;
		private Button b_Close;

		public QualityControl(ConnMgr inConnMgr)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			new StringSorter(lv_Clients, 0, true);
			LoadData();
		}

		private void LoadData()
		{
			lv_Clients.Items.Clear();
			// An entry belongs to the client of its contact, directly or through the contact's
			// contract or site.
			string sql = "SELECT clients.PK_Index, clients.Name, COUNT(*) AS Entries, MIN(qc_entry.NextSend) AS NextSend " +
				"FROM qc_entry INNER JOIN emails ON qc_entry.FK_Emails=emails.PK_Index " +
				"INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index " +
				"LEFT JOIN sites ON contacts.FK_Sites=sites.PK_Index " +
				"LEFT JOIN contracts ON contracts.PK_Index=IFNULL(contacts.FK_Contracts, sites.FK_Contracts) " +
				"INNER JOIN clients ON clients.PK_Index=IFNULL(contacts.FK_Clients, contracts.FK_Clients) " +
				"GROUP BY clients.PK_Index, clients.Name ORDER BY clients.Name";
			Query q = new Query(mConnMgr, sql, "qc_entry", false);
			DataTable dt = q.Run();
			q.Close();
			foreach (DataRow row in dt.Rows)
			{
				string next = row.IsNull("NextSend") ? "" : ((DateTime)row["NextSend"]).ToShortDateString();
				lv_Clients.Items.Add(new PKListItem(row, new string[] { row["Name"] as string, row["Entries"].ToString(), next }));
			}
		}

		private void EditClient(PrimaryKey inClientKey)
		{
			QCSelection dlg = new QCSelection(mConnMgr, inClientKey);
			dlg.ShowDialog(this);
			LoadData();
		}

		private void b_Edit_Click(object sender, EventArgs e)
		{
			if (lv_Clients.SelectedItems.Count == 1)
				EditClient(((PKListItem)lv_Clients.SelectedItems[0]).Key);
		}

		private void b_Add_Click(object sender, EventArgs e)
		{
			Query q = new Query(mConnMgr, "SELECT PK_Index, Name FROM clients WHERE Status=@Status ORDER BY Name", "clients", false);
			q.AddInputParameter("@Status", (int)Client.EStatus.eActive);
			DataTable dt = q.Run();
			q.Close();
			PKListDialog dlg = new PKListDialog("Quality Control", "Select the client to set up:", false);
			dlg.AddColumn("Client", 300);
			foreach (DataRow row in dt.Rows)
				dlg.AddRow(row, row["Name"] as string);
			if (dlg.ShowDialog(this) == DialogResult.Cancel || dlg.Selection == null)
				return;
			EditClient(dlg.Selection);
		}

		private void InitializeComponent()
		{
			this.lv_Clients = new ListView();
			this.b_Add = new Button();
			this.b_Edit = new Button();
			this.b_Close = new Button();
			this.SuspendLayout();
			this.lv_Clients.Name = "lv_Clients";
			this.lv_Clients.View = View.Details;
			this.lv_Clients.FullRowSelect = true;
			this.lv_Clients.HideSelection = false;
			this.lv_Clients.MultiSelect = false;
			this.lv_Clients.Columns.Add("Client", 260);
			this.lv_Clients.Columns.Add("Entries", 60);
			this.lv_Clients.Columns.Add("Next Send", 90);
			this.lv_Clients.Location = new System.Drawing.Point(12, 12);
			this.lv_Clients.Size = new System.Drawing.Size(430, 300);
			this.lv_Clients.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.lv_Clients.DoubleClick += new EventHandler(this.b_Edit_Click);
			this.b_Add.Name = "b_Add";
			this.b_Add.Text = "Add Client...";
			this.b_Add.Location = new System.Drawing.Point(12, 322);
			this.b_Add.Size = new System.Drawing.Size(100, 23);
			this.b_Add.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.b_Add.Click += new EventHandler(this.b_Add_Click);
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.Text = "Edit...";
			this.b_Edit.Location = new System.Drawing.Point(118, 322);
			this.b_Edit.Size = new System.Drawing.Size(80, 23);
			this.b_Edit.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.b_Edit.Click += new EventHandler(this.b_Edit_Click);
			this.b_Close.Name = "b_Close";
			this.b_Close.Text = "Close";
			this.b_Close.DialogResult = DialogResult.Cancel;
			this.b_Close.Location = new System.Drawing.Point(367, 322);
			this.b_Close.Size = new System.Drawing.Size(75, 23);
			this.b_Close.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.CancelButton = this.b_Close;
			this.ClientSize = new System.Drawing.Size(454, 357);
			this.Controls.AddRange(new Control[] { this.lv_Clients, this.b_Add, this.b_Edit, this.b_Close });
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "QualityControl";
			this.Text = "Quality Control";
			this.ResumeLayout(false);
		}
	}
}
