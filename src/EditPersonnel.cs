using System;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Dialog that edits one personnel line of a proposal or default set in place, as EditEquipment
	/// does for equipment: on Save it writes the fields back into the passed CPersonnel and marks it
	/// changed, on Cancel the object is left untouched. Picking a type from the list fills the fields
	/// from that template row (prop_personnel rows with no proposal and no type key).
	/// </summary>
	public class EditPersonnel : Form
	{
		protected ConnMgr mConnMgr;
		protected Proposal.CPersonnel mPersonnel;
		protected bool mLoading;

		private ComboBox cb_Type;
		private TextBox t_Hours;
		private TextBox t_PayRate;
		private TextBox t_PartTime;
		private TextBox t_MinBill;
		private CheckBox c_IsService;
		private TextBox t_Comments;
		private Button b_Save;
		private Button b_Cancel;

		public EditPersonnel(ConnMgr inConnMgr, Proposal.CPersonnel inPersonnel)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mPersonnel = inPersonnel;
			LoadTypes();
			SetupUI();
		}

		private void LoadTypes()
		{
			string cmd = "SELECT PK_Index, Type FROM prop_personnel WHERE FK_Proposals IS NULL AND TypeKey IS NULL ORDER BY Type";
			Query query = new Query(mConnMgr, cmd, "prop_personnel", false);
			DataTable dt = query.Run();
			query.Close();
			foreach (DataRow row in dt.Rows)
			{
				cb_Type.Items.Add(new PKListItem(row, row["Type"] as string));
			}
		}

		private void SetupUI()
		{
			mLoading = true;
			if (mPersonnel.TypeKey != null)
			{
				foreach (PKListItem lvi in cb_Type.Items)
				{
					if (mPersonnel.TypeKey == lvi.Key)
					{
						cb_Type.SelectedItem = lvi;
						break;
					}
				}
			}
			cb_Type.Text = mPersonnel.Type;
			t_Comments.Text = mPersonnel.Comments;
			t_Hours.Text = mPersonnel.Hours.ToString("N2");
			t_PayRate.Text = mPersonnel.PayRate.ToString("N2");
			t_PartTime.Text = mPersonnel.PartTime.ToString("N2");
			t_MinBill.Text = mPersonnel.MinBillRate.ToString("N2");
			c_IsService.Checked = mPersonnel.IsService;
			mLoading = false;
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			decimal hours, payRate, partTime, minBill = 0;
			if (!decimal.TryParse(t_Hours.Text, out hours) || !decimal.TryParse(t_PayRate.Text, out payRate)
				|| !decimal.TryParse(t_PartTime.Text, out partTime)
				|| (t_MinBill.Text.Length > 0 && !decimal.TryParse(t_MinBill.Text, out minBill)))
			{
				MessageBox.Show(this, HQ.Proposals.ProposalsLocalization.s_ParseError, HQ.Proposals.ProposalsLocalization.s_Error);
				return;
			}

			mPersonnel.LVIStatus = Proposal.ELVIStatus.eChanged;
			mPersonnel.Type = cb_Type.Text;
			mPersonnel.Comments = t_Comments.Text;
			mPersonnel.Hours = hours;
			mPersonnel.PayRate = payRate;
			mPersonnel.PartTime = partTime;
			mPersonnel.MinBillRate = minBill;
			mPersonnel.IsService = c_IsService.Checked;
			mPersonnel.TypeKey = cb_Type.SelectedItem == null ? null : ((PKListItem)cb_Type.SelectedItem).Key;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void cb_Type_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (mLoading || cb_Type.SelectedItem == null)
				return;
			PKListItem lvi = (PKListItem)cb_Type.SelectedItem;
			string cmd = "SELECT * FROM prop_personnel WHERE " + PrimaryKey.WhereClause;
			Query query = new Query(mConnMgr, cmd, "prop_personnel", false);
			lvi.Key.AddWhereParms(query);
			DataTable dt = query.Run();
			query.Close();
			if (dt.Rows.Count == 0)
				return;
			DataRow row = dt.Rows[0];
			mLoading = true;
			t_Comments.Text = row["Comments"] as string;
			t_Hours.Text = Convert.ToDecimal(row["Hours"]).ToString("N2");
			t_PayRate.Text = Convert.ToDecimal(row["PayRate"]).ToString("N2");
			t_PartTime.Text = Convert.ToDecimal(row["Parttime"]).ToString("N2");
			t_MinBill.Text = row.IsNull("MinBillRate") ? "" : Convert.ToDecimal(row["MinBillRate"]).ToString("N2");
			c_IsService.Checked = Query.ExtractBool(row, "IsService", false);
			mLoading = false;
		}

		private static Label AddLabel(Control inParent, string inText, int inTop)
		{
			Label l = new Label();
			l.Text = inText;
			l.Location = new System.Drawing.Point(12, inTop + 3);
			l.Size = new System.Drawing.Size(110, 18);
			inParent.Controls.Add(l);
			return l;
		}

		private TextBox AddBox(string inName, string inLabel, int inTop)
		{
			AddLabel(this, inLabel, inTop);
			TextBox t = new TextBox();
			t.Name = inName;
			t.Location = new System.Drawing.Point(128, inTop);
			t.Size = new System.Drawing.Size(100, 20);
			this.Controls.Add(t);
			return t;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			AddLabel(this, "Type:", 12);
			this.cb_Type = new ComboBox();
			this.cb_Type.Name = "cb_Type";
			this.cb_Type.Location = new System.Drawing.Point(128, 12);
			this.cb_Type.Size = new System.Drawing.Size(230, 21);
			this.cb_Type.SelectedIndexChanged += new EventHandler(this.cb_Type_SelectedIndexChanged);
			this.Controls.Add(this.cb_Type);
			this.t_Hours = AddBox("t_Hours", "Hours per week:", 40);
			this.t_PayRate = AddBox("t_PayRate", "Pay rate:", 66);
			this.t_PartTime = AddBox("t_PartTime", "Part time (%):", 92);
			this.t_MinBill = AddBox("t_MinBill", "Min. bill rate:", 118);
			this.c_IsService = new CheckBox();
			this.c_IsService.Name = "c_IsService";
			this.c_IsService.Text = "Service cost";
			this.c_IsService.Location = new System.Drawing.Point(128, 144);
			this.c_IsService.Size = new System.Drawing.Size(150, 20);
			this.Controls.Add(this.c_IsService);
			AddLabel(this, "Comments:", 170);
			this.t_Comments = new TextBox();
			this.t_Comments.Name = "t_Comments";
			this.t_Comments.Multiline = true;
			this.t_Comments.Location = new System.Drawing.Point(128, 170);
			this.t_Comments.Size = new System.Drawing.Size(230, 60);
			this.Controls.Add(this.t_Comments);
			this.b_Save = new Button();
			this.b_Save.Name = "b_Save";
			this.b_Save.Text = "Save";
			this.b_Save.Location = new System.Drawing.Point(202, 240);
			this.b_Save.Size = new System.Drawing.Size(75, 23);
			this.b_Save.Click += new EventHandler(this.b_Save_Click);
			this.Controls.Add(this.b_Save);
			this.b_Cancel = new Button();
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.Text = "Cancel";
			this.b_Cancel.Location = new System.Drawing.Point(283, 240);
			this.b_Cancel.Size = new System.Drawing.Size(75, 23);
			this.b_Cancel.DialogResult = DialogResult.Cancel;
			this.Controls.Add(this.b_Cancel);
			this.AcceptButton = this.b_Save;
			this.CancelButton = this.b_Cancel;
			this.ClientSize = new System.Drawing.Size(370, 275);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "EditPersonnel";
			this.Text = "Personnel";
			this.ResumeLayout(false);
		}
	}
}
