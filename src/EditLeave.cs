/*
 * Creates or edits one leave record for an employee. The constructor loads an existing row when a
 * leave key is given; otherwise it starts a new pending leave. The LeaveType property maps the
 * radio buttons to Leave.EType in both directions. b_Save_Click validates the dates and type,
 * writes an employee history entry, inserts or updates the leaves row, records an Event linked to
 * the resulting leave key, and closes with OK. The check handlers keep Pay Only and Indefinite
 * consistent with the Vacation choice and the save rules.
 */
using System;
using System.Data;
using System.Windows.Forms;

using HQ.ActionSys;

namespace HQ {
	//===========================================================================================================
	//------------------------------------------  classEditLeave  Class	---------------------------------------

	public class EditLeave : System.Windows.Forms.Form {
		//=======================================================================================================
		//-------------------------------------	constructor	---------------------------------------------------

		public EditLeave(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inVacationKey = null) {
			// Must run before LoadData, which writes into the controls this creates.
			InitializeComponent();

			MainForm.SetupEditMenu(this);
			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;
			mVacationKey = inVacationKey;
			// A supplied leave key means edit mode; without one, b_Save_Click will INSERT instead
			// of UPDATE.
			if (mVacationKey != null)
				LoadData();
			else
				PrepareForNew();
		}

		private ConnMgr mConnMgr;
		private PrimaryKey mEmployeeKey;
		private PrimaryKey mVacationKey;
		/// <summary>
		/// Set by PrepareForNew or LoadData. The SET list in b_Save_Click has no Status column, so
		/// this form does not write the value back.
		/// </summary>
		private Leave.EStatus mStatus;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rb_Vacation;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.TextBox t_Comments;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.MonthCalendar dt_StartDate;
		private System.Windows.Forms.MonthCalendar dt_EndDate;
		private System.Windows.Forms.RadioButton rb_SickLeave;
		private System.Windows.Forms.RadioButton rb_PersonalLeave;
		private System.Windows.Forms.RadioButton rb_MilitaryLeave;
		private System.Windows.Forms.CheckBox c_Indefinite;
		private System.Windows.Forms.CheckBox c_PayOnly;
		private System.Windows.Forms.RadioButton rb_JuryDuty;
		private System.Windows.Forms.RadioButton rb_Suspension;
		///<summary> 
		/// Required designer variable.
		///</summary>
		private System.ComponentModel.Container components = null;

		//----------------------------------------------------------------------------------------------------
		//----------------------------------------	LeaveType	-------------------------------------------

		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public Leave.EType LeaveType {
			set {
				// eUnknown and any other unlisted value leave the radio buttons as they are.
				switch (value) {
				default:
					break;
				case HQ.Leave.EType.eVacation:
					rb_Vacation.Checked = true;
					break;
				case HQ.Leave.EType.eSickLeave:
					rb_SickLeave.Checked = true;
					break;
				case HQ.Leave.EType.ePersonalLeave:
					rb_PersonalLeave.Checked = true;
					break;
				case HQ.Leave.EType.eMilitaryLeave:
					rb_MilitaryLeave.Checked = true;
					break;
				case HQ.Leave.EType.eJuryDuty:
					rb_JuryDuty.Checked = true;
					break;
				case HQ.Leave.EType.eSuspension:
					rb_Suspension.Checked = true;
					break;
				}
			}
			get {
				// Stays eUnknown when no button is checked, which b_Save_Click rejects with a
				// prompt.
				Leave.EType type = HQ.Leave.EType.eUnknown;
				if (rb_Vacation.Checked)
					type = HQ.Leave.EType.eVacation;
				else if (rb_SickLeave.Checked)
					type = HQ.Leave.EType.eSickLeave;
				else if (rb_PersonalLeave.Checked)
					type = HQ.Leave.EType.ePersonalLeave;
				else if (rb_JuryDuty.Checked)
					type = HQ.Leave.EType.eJuryDuty;
				else if (rb_MilitaryLeave.Checked)
					type = HQ.Leave.EType.eMilitaryLeave;
				else if (rb_Suspension.Checked)
					type = HQ.Leave.EType.eSuspension;
				return type;
			}
		}

		//----------------------------------------------------------------------------------------------------
		//------------------------------------------	Comments	---------------------------------------------

		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public string Comments {
			set {
				t_Comments.Text = value;
			}
			get {
				return t_Comments.Text;
			}
		}

		//----------------------------------------------------------------------------------------------------
		//----------------------------------------	PrepareForNew	-------------------------------------------

		protected void PrepareForNew() {
			// Pay Only starts enabled only if Vacation is already checked; setting LeaveType later
			// updates it through rb_Vacation_CheckedChanged.
			mStatus = HQ.Leave.EStatus.ePending;
			c_PayOnly.Enabled = rb_Vacation.Checked;
		}

		//----------------------------------------------------------------------------------------------------
		//-------------------------------------------	LoadData	---------------------------------------------

		protected void LoadData() {
			// Looks the leave up by its primary key. If no row is found, the form keeps its
			// defaults while mVacationKey remains set, so a save would issue an UPDATE.
			string select = "SELECT * FROM leaves WHERE " + PrimaryKey.WhereClause;
			Query query = new Query(mConnMgr, select, "leaves");
			mVacationKey.AddWhereParms(query);
			DataTable dt = query.Run();
			query.Close();
			if (dt.Rows.Count == 0) {
				return;
			}

			DataRow row = dt.Rows[0];
			t_Comments.Text = row["Comments"] as string;
			// Selects a single day on the calendar; b_Save_Click reads only SelectionStart.
			dt_StartDate.SelectionStart
				= dt_StartDate.SelectionEnd = (DateTime)row["StartDate"];
			// A NULL EndDate in the row means the leave is indefinite.
			c_Indefinite.Checked = row.IsNull("EndDate");
			if (!c_Indefinite.Checked)
				dt_EndDate.SelectionStart
					= dt_EndDate.SelectionEnd = (DateTime)row["EndDate"];
			dt_EndDate.Enabled = !c_Indefinite.Checked;
			mStatus = (Leave.EStatus)(int)row["Status"];

			// Only eComplete locks the dates. eProcessing and every other status leave both
			// calendars editable, apart from the indefinite case above.
			switch (mStatus) {
			case HQ.Leave.EStatus.eProcessing:
				break;
			case HQ.Leave.EStatus.eComplete: // Prevent dates from being changed after the leave is complete
				dt_StartDate.Enabled = false;
				dt_EndDate.Enabled = false;
				break;
			}

			// Setting Vacation here fires rb_Vacation_CheckedChanged, which disables Indefinite;
			// Pay Only is then recomputed for the loaded type.
			LeaveType = (Leave.EType)(int)row["Type"];
			c_PayOnly.Enabled = rb_Vacation.Checked;
		}

		//----------------------------------------------------------------------------------------------------
		//----------------------------------------------------------------------------------------------------
		//----------------------------------------------------------------------------------------------------

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Releases designer components only on an explicit Dispose, not during finalization.
			if (disposing) {
				if (components != null) {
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
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditLeave));
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.dt_StartDate = new System.Windows.Forms.MonthCalendar();
			this.dt_EndDate = new System.Windows.Forms.MonthCalendar();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rb_Suspension = new System.Windows.Forms.RadioButton();
			this.rb_JuryDuty = new System.Windows.Forms.RadioButton();
			this.c_PayOnly = new System.Windows.Forms.CheckBox();
			this.rb_MilitaryLeave = new System.Windows.Forms.RadioButton();
			this.rb_PersonalLeave = new System.Windows.Forms.RadioButton();
			this.rb_SickLeave = new System.Windows.Forms.RadioButton();
			this.rb_Vacation = new System.Windows.Forms.RadioButton();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.t_Comments = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.c_Indefinite = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// dt_StartDate
			// 
			resources.ApplyResources(this.dt_StartDate, "dt_StartDate");
			this.dt_StartDate.Name = "dt_StartDate";
			this.dt_StartDate.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.dt_StartDate_DateChanged);
			// 
			// dt_EndDate
			// 
			resources.ApplyResources(this.dt_EndDate, "dt_EndDate");
			this.dt_EndDate.Name = "dt_EndDate";
			this.dt_EndDate.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.dt_EndDate_DateChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.rb_Suspension);
			this.groupBox1.Controls.Add(this.rb_JuryDuty);
			this.groupBox1.Controls.Add(this.c_PayOnly);
			this.groupBox1.Controls.Add(this.rb_MilitaryLeave);
			this.groupBox1.Controls.Add(this.rb_PersonalLeave);
			this.groupBox1.Controls.Add(this.rb_SickLeave);
			this.groupBox1.Controls.Add(this.rb_Vacation);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// rb_Suspension
			// 
			resources.ApplyResources(this.rb_Suspension, "rb_Suspension");
			this.rb_Suspension.Name = "rb_Suspension";
			// 
			// rb_JuryDuty
			// 
			resources.ApplyResources(this.rb_JuryDuty, "rb_JuryDuty");
			this.rb_JuryDuty.Name = "rb_JuryDuty";
			// 
			// c_PayOnly
			// 
			resources.ApplyResources(this.c_PayOnly, "c_PayOnly");
			this.c_PayOnly.Name = "c_PayOnly";
			// 
			// rb_MilitaryLeave
			// 
			resources.ApplyResources(this.rb_MilitaryLeave, "rb_MilitaryLeave");
			this.rb_MilitaryLeave.Name = "rb_MilitaryLeave";
			// 
			// rb_PersonalLeave
			// 
			resources.ApplyResources(this.rb_PersonalLeave, "rb_PersonalLeave");
			this.rb_PersonalLeave.Name = "rb_PersonalLeave";
			// 
			// rb_SickLeave
			// 
			resources.ApplyResources(this.rb_SickLeave, "rb_SickLeave");
			this.rb_SickLeave.Name = "rb_SickLeave";
			// 
			// rb_Vacation
			// 
			resources.ApplyResources(this.rb_Vacation, "rb_Vacation");
			this.rb_Vacation.Name = "rb_Vacation";
			this.rb_Vacation.CheckedChanged += new System.EventHandler(this.rb_Vacation_CheckedChanged);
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
			// t_Comments
			// 
			resources.ApplyResources(this.t_Comments, "t_Comments");
			this.t_Comments.Name = "t_Comments";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// c_Indefinite
			// 
			resources.ApplyResources(this.c_Indefinite, "c_Indefinite");
			this.c_Indefinite.Name = "c_Indefinite";
			this.c_Indefinite.CheckedChanged += new System.EventHandler(this.c_Indefinite_CheckedChanged);
			// 
			// EditLeave
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.t_Comments);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.dt_EndDate);
			this.Controls.Add(this.dt_StartDate);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.c_Indefinite);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditLeave";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.EditLeave_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		//----------------------------------------------------------------------------------------------------
		//--------------------------------------	EditLeave_Load	-----------------------------------------------

		private void EditLeave_Load(object sender, System.EventArgs e) {

		}

		//----------------------------------------------------------------------------------------------------
		//-------------------------------	c_Indefinite_CheckedChanged	---------------------------------------

		private void c_Indefinite_CheckedChanged(object sender, System.EventArgs e) {
			// An indefinite leave has no end date to pick.
			dt_EndDate.Enabled = !c_Indefinite.Checked;
		}

		//----------------------------------------------------------------------------------------------------
		//-------------------------------	dt_StartDate_DateChanged	-------------------------------------

		private void dt_StartDate_DateChanged(object sender, DateRangeEventArgs e) {
			// Keeps the end date from falling before the start by pushing it forward. For example,
			// moving the start to the 10th while the end is on the 5th moves the end to the 10th.
			// An earlier start leaves the end unchanged.
			if (dt_StartDate.SelectionStart > dt_EndDate.SelectionStart)
				dt_EndDate.SelectionStart = dt_StartDate.SelectionStart;
		}

		private void dt_EndDate_DateChanged(object sender, DateRangeEventArgs e) {
		}

		//---------------------------------------------------------------------------------------------------
		//---------------------------------	b_Save_Click	-------------------------------------------------

		private void b_Save_Click(object sender, System.EventArgs e) {
			// Both dates come from SelectionStart, so a multi-day selection on either calendar
			// counts only as its first day.
			bool indefinite = c_Indefinite.Checked;
			DateTime start = dt_StartDate.SelectionStart;
			DateTime end = dt_EndDate.SelectionStart;
			string endString = indefinite ? "indefinite" : end.ToShortDateString();

			// Validate the input
			if (!indefinite && end < start) {
				MessageBox.Show(this, "Dates are invalid.");
				return;
			}
			if (indefinite && c_PayOnly.Checked) {
				MessageBox.Show(this, "Pay Only cannot be specified with an indefinite end date.");
				return;
			}
			// The non-short-circuit & gives the same result as && here, because both operands are
			// plain bools.
			if (rb_Vacation.Checked & indefinite) {
				MessageBox.Show(this, "Vacations cannot be scheduled as Indefinite.");
				return;
			}
			Leave.EType type = LeaveType;
			if (type == HQ.Leave.EType.eUnknown) {
				MessageBox.Show(this, "Please select a type of leave.");
				return;
			}

			string inMessage = "";
			Employee.EEvents history = Employee.EEvents.eLeaveScheduled;
			// Four branches: a pay request or a scheduled leave, each either new or updated. The
			// history entry is written before the leaves row, so it already exists if the database
			// write below fails.
			if (c_PayOnly.Checked) {
				if (mVacationKey == null) {
					history = Employee.EEvents.eLeavePayRequest;
					inMessage = string.Format("Requested pay for {0} from {1} to {2}.", HQ.Leave.TypeName(type), start.ToShortDateString(), endString);
					Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eLeavePayRequest, inMessage, t_Comments.Text);
				} else {
					history = Employee.EEvents.eLeavePayRequestUpdate;
					inMessage = "Updated request for pay for " + HQ.Leave.TypeName(type) + ". Now from " + start.ToShortDateString() + " to " + endString;
					Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eLeavePayRequestUpdate, inMessage, t_Comments.Text);
				}
			} else {
				if (mVacationKey == null) {
					history = Employee.EEvents.eLeaveScheduled;
					inMessage = string.Format("Scheduled {0} from {1} to {2}.", HQ.Leave.TypeName(type), start.ToShortDateString(), endString);
					Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eLeaveScheduled, inMessage, t_Comments.Text);
				} else {
					history = Employee.EEvents.eLeaveUpdated;
					inMessage = string.Format("Updated {0}.  Now from {1} to {2}.", HQ.Leave.TypeName(type), start.ToShortDateString(), endString);
					Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eLeaveUpdated, inMessage, t_Comments.Text);
				}
			}

			// Both statements share one SET clause, using the INSERT ... SET form for new rows and
			// WHERE on the primary key for updates.
			string insert = mVacationKey == null ? "INSERT INTO leaves " : "UPDATE leaves ";
			insert += "SET FK_Employees=@FK_Employees, StartDate=@StartDate, EndDate=@EndDate,PayOnly=@PayOnly, Type=@Type, Comments=@Comments";
			if (mVacationKey != null)
				insert += " WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, insert);
			if (mVacationKey != null)
				mVacationKey.AddWhereParms(nq);
			nq.AddInputParameter("@FK_Employees", mEmployeeKey);
			nq.AddInputParameter("@PayOnly", c_PayOnly.Checked);
			nq.AddInputParameter("@StartDate", start);
			if (indefinite)
				nq.AddInputParameter("@EndDate", null);
			else
				nq.AddInputParameter("@EndDate", end);
			nq.AddInputParameter("@Type", (int)type);
			nq.AddInputParameter("@Comments", t_Comments.Text);

			// The key returned by Run replaces mVacationKey, so the event below links to the saved
			// leave row.
			mVacationKey = nq.Run(mVacationKey);
			nq.Close();
			Event evt = new Event(history, mEmployeeKey);
			// The event comment joins the summary line and the user's comments with CRLF.
			evt.Comments = string.Format("{0}\r\n{1}", inMessage, t_Comments.Text);
			evt.SetForeignKey(mVacationKey, PrimaryKey.EOwner.eLeave);
			evt.StartDate = start;
			// Indefinite leaves leave the event's EndDate unset.
			if (!indefinite)
				evt.EndDate = end;
			evt.Save(mConnMgr);

			// Setting OK makes ShowDialog return OK; Cancel comes only from b_Cancel.
			DialogResult = DialogResult.OK;
			Close();
		}

		//---------------------------------------------------------------------------------------------------
		//----------------------------	rb_Vacation_CheckedChanged	-------------------------------------------

		private void rb_Vacation_CheckedChanged(object sender, System.EventArgs e) {
			// Vacation enables Pay Only and disables Indefinite, matching the save rules that
			// reject indefinite vacations and indefinite pay-only leaves.
			c_PayOnly.Enabled = rb_Vacation.Checked;
			c_Indefinite.Enabled = !rb_Vacation.Checked;
		}
	}
}
