/*
 * Collects the details for hiring an employee: a comment, a division, an employee type and a
 * payroll type, shown under a message at the top. When the caller reports errors, the message
 * turns pink, Save is enabled only for users allowed kEmployee_ForceRehire, and Override becomes
 * true. The division list is loaded from the divisions table, and each change of division runs a
 * divisional authorization check that only warns. Save closes with DialogResult.Yes after its
 * checks, Cancel closes with DialogResult.No, and the caller then reads the choices through the
 * properties.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;


namespace HQ
{
	/// <summary>
	/// Summary description for GetHireComment.
	/// </summary>
	public class GetHireComment : System.Windows.Forms.Form
	{
		private ConnMgr		mConnMgr;
		private PrimaryKey	mEmployeeKey;
		/// <summary>
		/// Set only when the caller passed errors; Save then demands a comment of at least five
		/// characters.
		/// </summary>
		private bool		mOverride;

		private System.Windows.Forms.TextBox tb_Comments;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.ComboBox cb_Division;
		private System.Windows.Forms.Label l_Division;
		private System.Windows.Forms.ComboBox cb_EmpType;
		private System.Windows.Forms.ComboBox cb_PayrollType;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox l_Message;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Construct a new GetComment form.
		/// </summary>
		/// <param name="inMessage">Message to be displayed at the top of the form</param>
		public GetHireComment(
			ConnMgr		inConnMgr,
			string		inMessage,
			bool		inGetDivision,
			PrimaryKey	inDefDivision,
			bool		inErrors,
			PrimaryKey	inEmployeeKey)
		{
			InitializeComponent();
			MainForm.SetupEditMenu(this);
			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;

			l_Message.Text = inMessage;
			if (inErrors)
			{
				l_Message.BackColor = Color.Pink;
				b_Save.Enabled = inConnMgr.Allows(Permissions.kEmployee_ForceRehire);
				mOverride = true;
			}

			l_Division.Visible = inGetDivision;
			cb_Division.Visible = inGetDivision;
			// Both type lists start at their first entry. EmpType and PayrollType cast the
			// selected index straight to their enums, so the item order must match the enum order.
			cb_EmpType.SelectedIndex = 0;
			cb_PayrollType.SelectedIndex = 0;

			// The division combo is only hidden when inGetDivision is false; it is still filled,
			// so the division properties can be read.
			LoadDivisions(inDefDivision);
		}

		public string Comment
		{
			get { return tb_Comments.Text; }
		}

		public bool Override
		{
			get { return mOverride; }
		}

		public PrimaryKey Division
		{
			// Unboxes SelectedValue as a long, so PK_Index must come back as a long and a division
			// must be selected.
			get { return new PrimaryKey((long)cb_Division.SelectedValue); }
		}

		public string DivisionPrefix
		{
			// Indexes the bound DataTable by SelectedIndex, relying on the combo listing the
			// table's rows in their own order.
			get { return ((DataTable)cb_Division.DataSource).Rows[cb_Division.SelectedIndex]["Prefix"] as string; }
		}

		public bool CorpHQ
		{
			get { return Query.ExtractBool(((DataTable)cb_Division.DataSource).Rows[cb_Division.SelectedIndex], "CorpHQ", false); }
		}

		public Employee.EEmpType EmpType
		{
			get { return (Employee.EEmpType)cb_EmpType.SelectedIndex; }
		}

		public Employee.EPayrollType PayrollType
		{
			get { return (Employee.EPayrollType)cb_PayrollType.SelectedIndex; }
		}

		protected void LoadDivisions(PrimaryKey inDefDivision)
		{
			string					theStatement = "SELECT * FROM divisions";
			Query					theQuery = new Query(mConnMgr, theStatement, "divisions");
			DataTable				theTable = theQuery.Run();
			theQuery.Close();

			cb_Division.DataSource = theTable;
			cb_Division.DisplayMember = "Name";
			cb_Division.ValueMember = "PK_Index";

			if (inDefDivision != null)
			{
				// With no default division, the combo keeps whatever selection the binding gives
				// it.
				cb_Division.SelectedValue = inDefDivision.Index;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetHireComment));
			this.tb_Comments = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.l_Division = new System.Windows.Forms.Label();
			this.cb_Division = new System.Windows.Forms.ComboBox();
			this.cb_EmpType = new System.Windows.Forms.ComboBox();
			this.cb_PayrollType = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.l_Message = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// tb_Comments
			// 
			resources.ApplyResources(this.tb_Comments, "tb_Comments");
			this.tb_Comments.Name = "tb_Comments";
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
			this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
			// 
			// l_Division
			// 
			resources.ApplyResources(this.l_Division, "l_Division");
			this.l_Division.Name = "l_Division";
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Division.Name = "cb_Division";
			this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
			// 
			// cb_EmpType
			// 
			resources.ApplyResources(this.cb_EmpType, "cb_EmpType");
			this.cb_EmpType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_EmpType.Items.AddRange(new object[] {
															resources.GetString("cb_EmpType.Items"),
															resources.GetString("cb_EmpType.Items1"),
															resources.GetString("cb_EmpType.Items2")});
			this.cb_EmpType.Name = "cb_EmpType";
			// 
			// cb_PayrollType
			// 
			resources.ApplyResources(this.cb_PayrollType, "cb_PayrollType");
			this.cb_PayrollType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_PayrollType.Items.AddRange(new object[] {
																resources.GetString("cb_PayrollType.Items"),
																resources.GetString("cb_PayrollType.Items1")});
			this.cb_PayrollType.Name = "cb_PayrollType";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// l_Message
			// 
			resources.ApplyResources(this.l_Message, "l_Message");
			this.l_Message.Name = "l_Message";
			this.l_Message.ReadOnly = true;
			// 
			// GetHireComment
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.l_Message);
			this.Controls.Add(this.cb_EmpType);
			this.Controls.Add(this.cb_PayrollType);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.cb_Division);
			this.Controls.Add(this.l_Division);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tb_Comments);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "GetHireComment";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// A Corporate HQ division needs a Yes confirmation; answering No leaves the form open.
			if (CorpHQ)
			{
				if (MessageBox.Show(this, "You are about to hire an employee for the Corporate HQ Division.  Is this the correct division?",
					"Hire for Corporate?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					return;
				}
			}

			if (mOverride)
			{
				// For example, a comment of "ok" (2 characters) is refused when forcing a hire,
				// while "Rehire approved" passes.
				if (tb_Comments.Text.Length < 5)
				{
					MessageBox.Show(this, "You must provide an explanation as to why you are forcing this hire.  There are errors that should be corrected before this person is hired.",
						"Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
			}

			DialogResult = DialogResult.Yes;
			Close();
		}

		private void b_Cancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.No;
			Close();
		}

		private void cb_Division_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Returns when no division value is selected.
			if (cb_Division.SelectedValue == null)
			{
				return;
			}

			PrimaryKey		theDivision = new PrimaryKey(cb_Division.SelectedValue);
			string			granteeChain = "";
			// The check fills granteeChain, which is shown as the error text; the selection is
			// kept either way.
			if (!Employee.VerifyDivisionalAuthorizations(mConnMgr, mEmployeeKey, ref granteeChain, theDivision))
			{
				MessageBox.Show(this,
					granteeChain,
					"Authorization Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
