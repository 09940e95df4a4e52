/*
 * Lets the user pick a reason, and optionally write a comment, when a shift's employee is changed,
 * and returns them through the Reason and Comment properties once the dialog closes with OK. The
 * constructor shows the previous and new employee names. The caller then fills the reason list
 * with DefaultReasons or AddReason before showing the form. On save, b_Save_Click checks that a
 * reason is selected, requires a comment for some reasons, and may require a counseling statement
 * before it accepts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Summary description for AssignmentChange.
	/// </summary>
	public class AssignmentChange : System.Windows.Forms.Form
	{
		/// <summary>
		/// Kept only to hand on to the counseling statement dialog opened from b_Save_Click.
		/// </summary>
		ConnMgr            mConnMgr;
		ActualShift        mShift;
		int                mReasonCount;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label l_PreviousEmployee;
		private System.Windows.Forms.Label l_NewEmployee;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.ListView lv_Reasons;
		private System.Windows.Forms.TextBox t_Comment;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.CheckBox c_SameForAll;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Parallel to the rows of lv_Reasons: entry i is the code shown at row i, and mReasonCount
		/// is the next free slot. Up to 32 reasons fit, so a 33rd AddReason call overflows the
		/// array.
		/// </summary>
		ActualShift.EReasonCode[] mReasons = new ActualShift.EReasonCode[32];

		public AssignmentChange(ConnMgr inConnMgr, ActualShift inShift, Employee inNewEmployee)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr = inConnMgr;
			mShift = inShift;

            // The previous name is shown only for an assigned shift with an employee. Otherwise
            // the label keeps its designer text.
            if (inShift != null && inShift.Employee != null && inShift.Assigned)
            {
                l_PreviousEmployee.Text = inShift.Employee.NameFL;
            }

            if (inNewEmployee != null)
            {
                l_NewEmployee.Text = inNewEmployee.NameFL;
            }

        }

        /// <summary>
        /// Fills the list in a fixed order. A shift dated today that is tentative gets 1 + 2 + 8 =
        /// 11 reasons, while a future shift that is not tentative gets only the last 8.
        /// </summary>
        public void DefaultReasons(DateTime inShiftDate, bool inTentative)
        {
            // Only the date part is compared, so a shift dated today still offers the absent
            // reason.
            if (inShiftDate.Date <= DateTime.Today)
                AddReason(ActualShift.EReasonCode.eEmployeeAbsent);
            if (inTentative)
            {
                AddReason(ActualShift.EReasonCode.eConfirmation);
                AddReason(ActualShift.EReasonCode.eNoConfirmation);
            }
            AddReason(ActualShift.EReasonCode.eEmployeeRefused_Valid);
            AddReason(ActualShift.EReasonCode.eEmployeeRefused_Invalid);
            AddReason(ActualShift.EReasonCode.eEmployeeSick_Valid);
            AddReason(ActualShift.EReasonCode.eEmployeeSick_Invalid);
            AddReason(ActualShift.EReasonCode.eEmployeeVacation);
            AddReason(ActualShift.EReasonCode.eEmployeeError_WrongPIN);
            AddReason(ActualShift.EReasonCode.eCustomerRequest);
            AddReason(ActualShift.EReasonCode.eSchedulingReq);
        }

        /// <summary>
        /// The code and its description go in together so the array index keeps matching the list
        /// row.
        /// </summary>
        public void AddReason(ActualShift.EReasonCode inReason)
        {
            mReasons[mReasonCount++] = inReason;
            lv_Reasons.Items.Add(ActualShift.GetReasonDescription(inReason));
        }
        /// <summary>
        /// Maps the selected row back to its code. With no selection SelectedIndices[0] throws, so
        /// read it only after the dialog returns OK.
        /// </summary>
        public ActualShift.EReasonCode Reason
        {
            get
            {
                return mReasons[lv_Reasons.SelectedIndices[0]];
            }
        }
        public string Comment
        {
            get
            {
                return t_Comment.Text;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AssignmentChange));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.l_PreviousEmployee = new System.Windows.Forms.Label();
			this.l_NewEmployee = new System.Windows.Forms.Label();
			this.lv_Reasons = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.t_Comment = new System.Windows.Forms.TextBox();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.c_SameForAll = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// l_PreviousEmployee
			// 
			resources.ApplyResources(this.l_PreviousEmployee, "l_PreviousEmployee");
			this.l_PreviousEmployee.Name = "l_PreviousEmployee";
			// 
			// l_NewEmployee
			// 
			resources.ApplyResources(this.l_NewEmployee, "l_NewEmployee");
			this.l_NewEmployee.Name = "l_NewEmployee";
			// 
			// lv_Reasons
			// 
			resources.ApplyResources(this.lv_Reasons, "lv_Reasons");
			this.lv_Reasons.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lv_Reasons.FullRowSelect = true;
			this.lv_Reasons.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lv_Reasons.MultiSelect = false;
			this.lv_Reasons.Name = "lv_Reasons";
			this.lv_Reasons.UseCompatibleStateImageBehavior = false;
			this.lv_Reasons.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// t_Comment
			// 
			resources.ApplyResources(this.t_Comment, "t_Comment");
			this.t_Comment.Name = "t_Comment";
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
			// c_SameForAll
			// 
			resources.ApplyResources(this.c_SameForAll, "c_SameForAll");
			this.c_SameForAll.Name = "c_SameForAll";
			this.c_SameForAll.UseVisualStyleBackColor = true;
			// 
			// AssignmentChange
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_SameForAll);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.t_Comment);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.lv_Reasons);
			this.Controls.Add(this.l_NewEmployee);
			this.Controls.Add(this.l_PreviousEmployee);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "AssignmentChange";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Checks run in order: a selection first, because Reason needs one; then the comment rule;
		/// then the counseling statement. Any failed check returns and leaves the dialog open.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if (lv_Reasons.SelectedItems.Count == 0)
			{
				MessageBox.Show(this, Scheduling.SchedulingLocalization.s_MustSelReason,Scheduling.SchedulingLocalization.s_CannotSave);
				return;
			}

			// Fewer than five characters count as no comment. For example "late" (4) is rejected
			// for eCustomerRequest, but any length passes for eEmployeeVacation.
			if (t_Comment.Text.Length < 5)
			{
				// In some cases, we require a comment.
				bool requireComment = false;
				switch (Reason)
				{
					case ActualShift.EReasonCode.eComment:
					case ActualShift.EReasonCode.eEmployeeCallOff_Invalid:
					case ActualShift.EReasonCode.eEmployeeSick_Invalid:
					case ActualShift.EReasonCode.eCancelled:
					case ActualShift.EReasonCode.eSchedulingReq:
					case ActualShift.EReasonCode.eCustomerRequest:
					case ActualShift.EReasonCode.eCustomChg_OTRefused:
					case ActualShift.EReasonCode.eCustomChg_OTAccepted:
						requireComment = true;
						break;
					default:
						break;

				}

				if (requireComment)
				{
					MessageBox.Show(this, Scheduling.SchedulingLocalization.s_DescrRequired, Scheduling.SchedulingLocalization.s_CannotSave);
					return;
				}
			}

			// Check to see if we need a counseling statement
			if (mShift != null && mShift.Employee != null && ActualShift.ReasonRequiresCS(Reason))
			{
				// Yes opens the statement editor, No saves without a statement, and Cancel stays
				// on this screen.
				DialogResult r = MessageBox.Show(this, Scheduling.SchedulingLocalization.s_CSRequired, Scheduling.SchedulingLocalization.s_PolicyViolation, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (r == DialogResult.Cancel)
				{
					return;
				}
				else if (r == DialogResult.Yes)
				{
					// Bring up CS screen
					EditCounselingStatement editCounselingStatement = 
						new EditCounselingStatement(mConnMgr, null, mShift.Employee.Key);
					// The statement editor gets null and the employee's key.
					if (editCounselingStatement.ShowDialog(this) == DialogResult.Cancel)
					{
						// User Cancelled. Do not exit this screen.
						return;
					}
				}
			}

			// OK is only set here. The Cancel button closes the dialog with Cancel through its
			// DialogResult.
			DialogResult = DialogResult.OK;
			Close();
		}

    }
}
