using System;
using System.Data;
using System.Windows.Forms;
using HQ.Reports;

namespace HQ
{
	/// <summary>
	/// Print options for a proposal (EditProposal's Print button): on screen or to the printer kept
	/// for "Proposal", with or without its sections and its billing lines, and whether the proposal
	/// is marked printed. The report goes to the Report Server as "HQ.Reports.Proposal" with the
	/// proposal row, and the subreports "Sections" (prop_usesection/prop_sections) and "Billing"
	/// (prop_billing). WasSubmitted tells the caller the proposal was marked printed.
	/// </summary>
	public class PrintPropOptions : Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mProposalKey;
		private RadioButton rb_Screen;
		private RadioButton rb_Printer;
		private CheckBox c_Sections;
		private CheckBox c_Billing;
		private CheckBox c_MarkPrinted;
		private Button b_Print;
		private Button b_Cancel;

		public PrintPropOptions(ConnMgr inConnMgr, PrimaryKey inProposalKey)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mProposalKey = inProposalKey;
		}

		public bool WasSubmitted { get; private set; }

		private DataTable Load(string inSQL, string inTable)
		{
			Query q = new Query(mConnMgr, inSQL, inTable, false);
			q.AddInputParameter("@FK_Proposals", mProposalKey);
			DataTable dt = q.Run();
			q.Close();
			return dt;
		}

		private void b_Print_Click(object sender, EventArgs e)
		{
			DataTable proposal = Load("SELECT proposals.*, clients.Name AS ClientName, contacts.FName, contacts.LName, contacts.Title AS ContactTitle, users.FullName AS SalesRepName " +
				"FROM proposals LEFT JOIN clients ON proposals.FK_Clients=clients.PK_Index " +
				"LEFT JOIN contacts ON proposals.FK_Contacts=contacts.PK_Index " +
				"LEFT JOIN users ON proposals.SalesRep=users.PK_Index " +
				"WHERE proposals.PK_Index=@FK_Proposals", "proposals");
			if (proposal.Rows.Count == 0)
				return;
			string title = proposal.Rows[0]["Title"] as string;

			ReportProxy rpt = new ReportProxy("HQ.Reports.Proposal", proposal, mConnMgr, true);
			rpt.ReportTitle = proposal.Rows[0]["ReportTitle"] as string;
			DataTable sections = c_Sections.Checked
				? Load("SELECT prop_sections.Title, prop_sections.Body, prop_sections.Image, prop_usesection.PageBreakBefore, prop_usesection.ShowImage " +
					"FROM prop_usesection INNER JOIN prop_sections ON prop_usesection.FK_Sections=prop_sections.PK_Index " +
					"WHERE prop_usesection.FK_Proposals=@FK_Proposals ORDER BY prop_usesection.PK_Index", "prop_sections")
				: new DataTable("prop_sections");
			DataTable billing = c_Billing.Checked
				? Load("SELECT Name, Hours, Rate, Total, Comments FROM prop_billing WHERE FK_Proposals=@FK_Proposals ORDER BY PK_Index", "prop_billing")
				: new DataTable("prop_billing");
			rpt.OpenSubreport("Sections", sections);
			rpt.OpenSubreport("Billing", billing);

			if (rb_Printer.Checked)
			{
				Printer p = Printer.GetPrinter("Proposal", "No printer is selected for proposals.");
				if (p == null)
					return;
				p.SetupReport(rpt);
				rpt.PrintToPrinter(1, true, 1, 999);
			}
			else
			{
				rpt.DisplayReport("Proposal - " + title);
			}
			rpt.Close();
			rpt.Dispose();

			if (c_MarkPrinted.Checked)
			{
				NonQuery nq = new NonQuery(mConnMgr, "UPDATE proposals SET Status=@Status WHERE " + PrimaryKey.WhereClause);
				mProposalKey.AddWhereParms(nq);
				nq.AddInputParameter("@Status", (int)Proposal.EStatus.ePrinted);
				nq.Run();
				nq.Close();
				WasSubmitted = true;
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.rb_Screen = new RadioButton();
			this.rb_Printer = new RadioButton();
			this.c_Sections = new CheckBox();
			this.c_Billing = new CheckBox();
			this.c_MarkPrinted = new CheckBox();
			this.b_Print = new Button();
			this.b_Cancel = new Button();
			this.SuspendLayout();
			this.rb_Screen.Name = "rb_Screen";
			this.rb_Screen.Text = "Preview on screen";
			this.rb_Screen.Checked = true;
			this.rb_Screen.Location = new System.Drawing.Point(12, 12);
			this.rb_Screen.Size = new System.Drawing.Size(200, 20);
			this.rb_Printer.Name = "rb_Printer";
			this.rb_Printer.Text = "Print";
			this.rb_Printer.Location = new System.Drawing.Point(12, 34);
			this.rb_Printer.Size = new System.Drawing.Size(200, 20);
			this.c_Sections.Name = "c_Sections";
			this.c_Sections.Text = "Include sections";
			this.c_Sections.Checked = true;
			this.c_Sections.Location = new System.Drawing.Point(12, 66);
			this.c_Sections.Size = new System.Drawing.Size(200, 20);
			this.c_Billing.Name = "c_Billing";
			this.c_Billing.Text = "Include billing";
			this.c_Billing.Checked = true;
			this.c_Billing.Location = new System.Drawing.Point(12, 88);
			this.c_Billing.Size = new System.Drawing.Size(200, 20);
			this.c_MarkPrinted.Name = "c_MarkPrinted";
			this.c_MarkPrinted.Text = "Mark the proposal printed";
			this.c_MarkPrinted.Location = new System.Drawing.Point(12, 120);
			this.c_MarkPrinted.Size = new System.Drawing.Size(220, 20);
			this.b_Print.Name = "b_Print";
			this.b_Print.Text = "Print";
			this.b_Print.Location = new System.Drawing.Point(76, 152);
			this.b_Print.Size = new System.Drawing.Size(75, 23);
			this.b_Print.Click += new EventHandler(this.b_Print_Click);
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.Text = "Cancel";
			this.b_Cancel.DialogResult = DialogResult.Cancel;
			this.b_Cancel.Location = new System.Drawing.Point(157, 152);
			this.b_Cancel.Size = new System.Drawing.Size(75, 23);
			this.AcceptButton = this.b_Print;
			this.CancelButton = this.b_Cancel;
			this.ClientSize = new System.Drawing.Size(244, 187);
			this.Controls.AddRange(new Control[] { this.rb_Screen, this.rb_Printer, this.c_Sections, this.c_Billing, this.c_MarkPrinted, this.b_Print, this.b_Cancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "PrintPropOptions";
			this.Text = "Print Proposal";
			this.ResumeLayout(false);
		}
	}
}
