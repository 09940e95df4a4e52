/*
 * Assigns one employee to a shift over a date range in one of three ways: creating new actual
 * shifts, writing a permanent assignment row to sch_permassignments and then filling the matching
 * actual shifts, or assigning existing actual shifts temporarily. The constructor seeds the day
 * checkboxes and time pickers from the shift. LoadAssignments then lists the shift's assignments
 * with a per-day status summary, and each day checkbox, the gender override and the day preset
 * buttons rebuild that list. The radio button checked when Save is pressed picks the path, and a
 * path that returns false keeps the dialog open. The fields share the connection manager, shift,
 * employee, date range and the permanent-assignment end date, which conflict handling can tighten.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

using HQ.Scheduling;

namespace HQ
{
    /// <summary>
    /// Summary description for EditActualShift.
    /// </summary>
    public class EditActualShift : System.Windows.Forms.Form
    {
        /// <summary>
        /// Connection manager passed to every query, save and assign call made from this dialog.
        /// </summary>
        private ConnMgr	mConnMgr;
        private Shift mShift;
        /// <summary>
        /// First date of the range. Actual shifts ending on or before it are left out of the list,
        /// and it becomes the StartDate of any permanent assignment row written here.
        /// </summary>
        private DateTime mStartDate;
        /// <summary>
        /// Set from the end-date checkbox and picker in CreatePermanentAssignment.
        /// CorrectPermanentShiftConflicts may then replace them with the start date of a later
        /// conflicting permanent assignment.
        /// </summary>
        private bool mHasPAEndDate;
        private DateTime mPAEndDate;
        /// <summary>
        /// Exclusive upper bound of the days for which CreateNewAssignment builds actual shifts.
        /// </summary>
        private DateTime mEndDate;
        private Employee mEmployee;
		/// <summary>
		/// Permission records from the caller. They feed the post permission check in the
		/// constructor and are handed on to the current permanent assignments viewer.
		/// </summary>
		private ArrayList mPermRecords;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button b_Weekends;
        private System.Windows.Forms.Button b_Weekdays;
        private System.Windows.Forms.Button b_AllDays;
        private System.Windows.Forms.CheckBox c_Saturday;
        private System.Windows.Forms.CheckBox c_Sunday;
        private System.Windows.Forms.CheckBox c_Friday;
        private System.Windows.Forms.CheckBox c_Thursday;
        private System.Windows.Forms.CheckBox c_Wednesday;
        private System.Windows.Forms.CheckBox c_Tuesday;
        private System.Windows.Forms.CheckBox c_Monday;
        private System.Windows.Forms.ColumnHeader ch_Assignment;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rb_Temp;
        private System.Windows.Forms.RadioButton rb_Permanent;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox t_Comments;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.DateTimePicker dt_EndTime;
        private System.Windows.Forms.DateTimePicker dt_StartTime;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ListView lv_Assignments;
        private System.Windows.Forms.Label l_TimeDelta;
        private System.Windows.Forms.CheckBox c_IgnoreGender;
        private System.Windows.Forms.ColumnHeader ch_Status;
        private System.Windows.Forms.DateTimePicker dt_AssignmentEnd;
        private System.Windows.Forms.CheckBox c_AssignmentEnd;
        private System.Windows.Forms.Button b_CurPerms;
		private System.Windows.Forms.RadioButton rb_NewAssignment;
        private System.Windows.Forms.CheckBox c_Tentative;
        private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox c_FillBlanksOnly;
        private CheckBox c_BillOT;
        private CheckBox c_NoBill;
        private CheckBox c_AllowTimes;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// SetupDOWUI must run before SetDOW, because SetDOW writes only enabled checkboxes. Days
		/// the shift never runs therefore stay unchecked whatever inDOW holds.
		/// </summary>
		public EditActualShift(ConnMgr inConnMgr, Shift inShift, DateTime inStartDate,  DateTime inEndDate, Shift.EDOW inDOW, Employee inEmployee,
			ArrayList inPermRecords)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            // The employee's first-last name goes in the dialog caption.
            Text = "Assign " + inEmployee.NameFL;

			mConnMgr = inConnMgr;
			mShift = inShift;
			mStartDate = inStartDate;
			mEndDate = inEndDate;
			mEmployee = inEmployee;
			mPermRecords = inPermRecords;

            // Only the time of day matters here; today's date just gives the pickers a full
            // DateTime value.
            dt_StartTime.Value = DateTime.Today.Add(inShift.StartTime);
            dt_EndTime.Value = DateTime.Today.Add(inShift.EndTime);
			
			SetupDOWUI();
			// SetDOW rebuilds the list itself, and each checkbox whose value changes also fires
			// its handler, so the list may be built several times during construction.
			SetDOW(inDOW);

			LoadAssignments();
            // Leaves the delta label empty while the pickers still match the shift's own times.
            ComputeTimeDelta();

            if (IsStandIn || IsApplicant)
            {
                rb_Temp.Checked = true;
                rb_Permanent.Enabled = false;
                if (IsApplicant)
                {
                    c_Tentative.Checked = true;
                    c_Tentative.Enabled = false;
                }
            }
			else
			{
				// For other employees the permission bits for the shift's post decide. Without
				// eAllowAddingTemps the new-assignment option is disabled. Without
				// eAllowSettingPAs the dialog switches to temporary and locks out permanent.
				Permission.EPermissions permission = Permission.GetPermission(inPermRecords,
					inShift.GetAncestor<Post>(), PrimaryKey.EOwner.ePost, null);

				if ((permission & Permission.EPermissions.eAllowAddingTemps) == 0)
					rb_NewAssignment.Enabled = false;

				if ((permission & Permission.EPermissions.eAllowSettingPAs) == 0)
				{
					rb_Temp.Checked = true;
					rb_Permanent.Enabled = false;
				}
			}

			// Applied last, so a post that prefers temporary assignments overrides the designer
			// default of permanent. It only changes the selection and enables or disables nothing.
			if ((inShift.GetAncestor<Post>().Options & Post.EOptions.ePrefTempAssignments) != 0)
			{
				rb_Temp.Checked = true;
			}

		}

		private bool IsStandIn
		{
			get
			{
				return mEmployee.GetClassification == Employee.EClassification.eSchedulingStandIn;
			}
		}

		/// <summary>
		/// True when the employee's classification is the applicant value.
		/// </summary>
		private bool IsApplicant
		{
			get
			{
				return mEmployee.GetClassification == Employee.EClassification.eApplicant;
			}
		}

		/// <summary>
		/// Enables only the days whose flag is in the shift's DOW. For a shift with only weekday
		/// flags, Saturday and Sunday stay disabled.
		/// </summary>
		private void SetupDOWUI()
		{
			c_Sunday.Enabled = ((mShift.DOW & Shift.EDOW.eSunday) != 0);
			c_Monday.Enabled = ((mShift.DOW & Shift.EDOW.eMonday) != 0);
			c_Tuesday.Enabled = ((mShift.DOW & Shift.EDOW.eTuesday) != 0);
			c_Wednesday.Enabled = ((mShift.DOW & Shift.EDOW.eWednesday) != 0);
			c_Thursday.Enabled = ((mShift.DOW & Shift.EDOW.eThursday) != 0);
			c_Friday.Enabled = ((mShift.DOW & Shift.EDOW.eFriday) != 0);
			c_Saturday.Enabled = ((mShift.DOW & Shift.EDOW.eSaturday) != 0);
		}

		/// <summary>
		/// Builds the flag set from the checked boxes. Returns eNone when nothing is checked, and
		/// b_Save_Click refuses that value.
		/// </summary>
		private Shift.EDOW GetDOW()
		{
			Shift.EDOW ret = Shift.EDOW.eNone;

			if (c_Sunday.Checked) ret |= Shift.EDOW.eSunday;
			if (c_Monday.Checked) ret |= Shift.EDOW.eMonday;
			if (c_Tuesday.Checked) ret |= Shift.EDOW.eTuesday;
			if (c_Wednesday.Checked) ret |= Shift.EDOW.eWednesday;
			if (c_Thursday.Checked) ret |= Shift.EDOW.eThursday;
			if (c_Friday.Checked) ret |= Shift.EDOW.eFriday;
			if (c_Saturday.Checked) ret |= Shift.EDOW.eSaturday;

			return ret;
		}

        /// <summary>
        /// Enabled days are set to match inDOW, and disabled days are left alone. Example: pressing
        /// Weekends on a weekday-only shift unchecks Monday to Friday while the weekend boxes stay
        /// disabled, so GetDOW yields eNone and Save is refused.
        /// </summary>
        private void SetDOW(Shift.EDOW inDOW)
		{
            if (c_Sunday.Enabled)
                c_Sunday.Checked = ((inDOW & Shift.EDOW.eSunday) != 0);
            if (c_Monday.Enabled)
			    c_Monday.Checked = ((inDOW & Shift.EDOW.eMonday) != 0);
            if (c_Tuesday.Enabled)
			    c_Tuesday.Checked = ((inDOW & Shift.EDOW.eTuesday) != 0);
            if (c_Wednesday.Enabled)
			    c_Wednesday.Checked = ((inDOW & Shift.EDOW.eWednesday) != 0);
            if (c_Thursday.Enabled)
			    c_Thursday.Checked = ((inDOW & Shift.EDOW.eThursday) != 0);
            if (c_Friday.Enabled)
			    c_Friday.Checked = ((inDOW & Shift.EDOW.eFriday) != 0);
            if (c_Saturday.Enabled)
			    c_Saturday.Checked = ((inDOW & Shift.EDOW.eSaturday) != 0);

            // Rebuilds even when no checkbox changed value, so the list always reflects the new
            // day set.
            LoadAssignments();
		}

        /// <summary>
        /// Rebuilds lv_Assignments in two parts. First comes one row per assignment of the shift
        /// that has at least one matching actual shift. Then comes one row per actual shift with no
        /// assignment. Finally the previous or default selection is restored. The status column
        /// joins "day: status" entries with "  |  ".
        /// </summary>
        protected void LoadAssignments()
		{
            // The selected row is remembered before clearing so that it can be found again by key
            // after the rebuild.
            PKListItem curItem = null;
            if (lv_Assignments.SelectedItems.Count != 0)
                curItem = (PKListItem)lv_Assignments.SelectedItems[0];

			lv_Assignments.Items.Clear();

            Shift.EDOW dow = GetDOW();
			ArrayList actualShifts = mShift.ActualShifts;
			ArrayList assignments = mShift.Elements;
            PKListItem defItem = null;

			foreach (Assignment assignment in assignments)
			{
				string name = assignment.Name;
				if (assignment.Supervisor) name += " (" + SchedulingLocalization.s_Supervisor + ")";
				string str = "";
                // Marks the candidate for default selection. It applies only while no default has
                // been found, and only to a non-supervisor assignment unless the shift has just
                // one assignment. It is cleared below if any of the assignment's shown actual
                // shifts carries the eAssigned flag.
                bool isFirstAndNotSupersisor = (defItem == null) && (!assignment.Supervisor || assignments.Count == 1);
                int count = 0;
                bool first = true;

				foreach (ActualShift actualShift in actualShifts)
				{
                    // An actual shift is shown when its original day is checked, it ends after
                    // mStartDate and it belongs to this assignment. Unless Ignore gender is
                    // checked, the employee must also meet the assignment's male-only or
                    // female-only rule, so a female employee sees no days for a male-only
                    // assignment.
                    if (Shift.Includes(dow, actualShift.OrigStart.DayOfWeek)
						&& (actualShift.ScheduledEnd > mStartDate)
						&& (actualShift.Assignment == assignment)
                        && (c_IgnoreGender.Checked || ((!assignment.MaleOnly || mEmployee.Male) && (!assignment.FemaleOnly || mEmployee.Female))))
                    {
                        if (!first)
						    str += "  |  ";
                        first = false;
                        str += Shift.DOWAbbr(actualShift.OrigStart.DayOfWeek, Shift.EAbbrevType.eShort) + ":";
                        count++;

                        // With no employee, the status reads cancelled, open (cleared or not
                        // assigned) or the error text (assigned flag set but nobody assigned).
                        // With an employee, cancelled outranks tentative, which shows "(t)" and
                        // the full name. Cleared comes next, then open when not assigned, and
                        // otherwise the last name.
                        if (actualShift.Employee == null)
                        {
						    if ((actualShift.Status & ActualShift.EStatus.eCancelled) != 0)
							    str += SchedulingLocalization.s_Cancelled;
                            else if ((actualShift.Status & ActualShift.EStatus.eCleared) != 0)
                                str += SchedulingLocalization.s_Open;
						    else if ((actualShift.Status & ActualShift.EStatus.eAssigned) == 0)
							    str += SchedulingLocalization.s_Open;
						    else
							    str += SchedulingLocalization.s_ErrorCaps;
                        }
                        else if ((actualShift.Status & ActualShift.EStatus.eCancelled) != 0)
                            str += SchedulingLocalization.s_Cancelled;
                        else if ((actualShift.Status & ActualShift.EStatus.eTentative) != 0)
                            str += "(t) " + actualShift.Employee.NameLF;
                        else if ((actualShift.Status & ActualShift.EStatus.eCleared) != 0)
                            str += SchedulingLocalization.s_ClearLC;
                        else if ((actualShift.Status & ActualShift.EStatus.eAssigned) == 0)
                            str += SchedulingLocalization.s_Open;
                        else
                            str += actualShift.Employee.LastName;

                        if (isFirstAndNotSupersisor && (actualShift.Status & ActualShift.EStatus.eAssigned) != 0)
                            isFirstAndNotSupersisor = false;
					}
				}

                // An assignment with no matching days gets no row at all.
                if (count != 0)
				{
                    string[] strs = { name, str };
					// The row's key is the assignment key. CreateAssignment and
					// CreatePermanentAssignment read it back from the selection.
					PKListItem lvi = new PKListItem(assignment.Key, strs);
					lv_Assignments.Items.Add(lvi);
					if (isFirstAndNotSupersisor) defItem = lvi;
				}
			}

			// Actual shifts without an assignment are listed as temporary rows, with no date or
			// gender filter. Their Key is null and Data holds the actual shift's key. The null key
			// sends Save to RescheduleTempAssignment and makes the selection handler lock out
			// permanent.
			foreach (ActualShift actual in actualShifts)
				if (actual.Assignment == null && Shift.Includes(dow, actual.OrigStart.DayOfWeek))
				{
					string str = Shift.DOWAbbr(actual.OrigStart.DayOfWeek, Shift.EAbbrevType.eShort) + ":";
					if ((actual.Status & ActualShift.EStatus.eCancelled) != 0)
						str += SchedulingLocalization.s_Cancelled;
                    else if ((actual.Status & ActualShift.EStatus.eTentative) != 0)
                        str += "(t) " + actual.Employee.NameLF;
                    else if ((actual.Status & ActualShift.EStatus.eCleared) != 0)
                        str += SchedulingLocalization.s_ClearLC;
					else if ((actual.Status & ActualShift.EStatus.eAssigned) == 0)
						str += SchedulingLocalization.s_Open;
					else
						str += actual.Employee.LastName;

					string[] strs = { SchedulingLocalization.s_TemporaryAssignment, str };
					PKListItem<PrimaryKey> lvi = new PKListItem<PrimaryKey>((PrimaryKey)null, strs);
					lvi.Data = actual.Key;
					lv_Assignments.Items.Add(lvi);
				}

            // Restoring the earlier selection takes precedence. If that row no longer exists,
            // nothing is selected and the default is not applied either.
            if (curItem != null)
            {
                foreach (PKListItem lvi in lv_Assignments.Items)
                    if (lvi.Key == curItem.Key)
                    {
                        lvi.Selected = true;
                        return;
                    }
            }
            else if (defItem != null)
                defItem.Selected = true;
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
        /// Besides layout, this wires every event handler the dialog relies on. It starts with
        /// permanent checked, makes b_Save the accept button so Enter runs b_Save_Click, and gives
        /// b_Cancel a Cancel result.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditActualShift));
            this.label2 = new System.Windows.Forms.Label();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.b_Weekends = new System.Windows.Forms.Button();
            this.b_Weekdays = new System.Windows.Forms.Button();
            this.b_AllDays = new System.Windows.Forms.Button();
            this.c_Saturday = new System.Windows.Forms.CheckBox();
            this.c_Sunday = new System.Windows.Forms.CheckBox();
            this.c_Friday = new System.Windows.Forms.CheckBox();
            this.c_Thursday = new System.Windows.Forms.CheckBox();
            this.c_Wednesday = new System.Windows.Forms.CheckBox();
            this.c_Tuesday = new System.Windows.Forms.CheckBox();
            this.c_Monday = new System.Windows.Forms.CheckBox();
            this.lv_Assignments = new System.Windows.Forms.ListView();
            this.ch_Assignment = new System.Windows.Forms.ColumnHeader();
            this.ch_Status = new System.Windows.Forms.ColumnHeader();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.c_FillBlanksOnly = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.rb_NewAssignment = new System.Windows.Forms.RadioButton();
            this.c_Tentative = new System.Windows.Forms.CheckBox();
            this.b_CurPerms = new System.Windows.Forms.Button();
            this.dt_AssignmentEnd = new System.Windows.Forms.DateTimePicker();
            this.c_AssignmentEnd = new System.Windows.Forms.CheckBox();
            this.rb_Permanent = new System.Windows.Forms.RadioButton();
            this.rb_Temp = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.t_Comments = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.c_AllowTimes = new System.Windows.Forms.CheckBox();
            this.l_TimeDelta = new System.Windows.Forms.Label();
            this.dt_EndTime = new System.Windows.Forms.DateTimePicker();
            this.dt_StartTime = new System.Windows.Forms.DateTimePicker();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.c_IgnoreGender = new System.Windows.Forms.CheckBox();
            this.c_BillOT = new System.Windows.Forms.CheckBox();
            this.c_NoBill = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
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
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.b_Weekends);
            this.groupBox1.Controls.Add(this.b_Weekdays);
            this.groupBox1.Controls.Add(this.b_AllDays);
            this.groupBox1.Controls.Add(this.c_Saturday);
            this.groupBox1.Controls.Add(this.c_Sunday);
            this.groupBox1.Controls.Add(this.c_Friday);
            this.groupBox1.Controls.Add(this.c_Thursday);
            this.groupBox1.Controls.Add(this.c_Wednesday);
            this.groupBox1.Controls.Add(this.c_Tuesday);
            this.groupBox1.Controls.Add(this.c_Monday);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // b_Weekends
            // 
            resources.ApplyResources(this.b_Weekends, "b_Weekends");
            this.b_Weekends.Name = "b_Weekends";
            this.b_Weekends.Click += new System.EventHandler(this.b_Weekends_Click);
            // 
            // b_Weekdays
            // 
            resources.ApplyResources(this.b_Weekdays, "b_Weekdays");
            this.b_Weekdays.Name = "b_Weekdays";
            this.b_Weekdays.Click += new System.EventHandler(this.b_Weekdays_Click);
            // 
            // b_AllDays
            // 
            resources.ApplyResources(this.b_AllDays, "b_AllDays");
            this.b_AllDays.Name = "b_AllDays";
            this.b_AllDays.Click += new System.EventHandler(this.b_AllDays_Click);
            // 
            // c_Saturday
            // 
            resources.ApplyResources(this.c_Saturday, "c_Saturday");
            this.c_Saturday.Name = "c_Saturday";
            this.c_Saturday.CheckedChanged += new System.EventHandler(this.c_Saturday_CheckedChanged);
            // 
            // c_Sunday
            // 
            resources.ApplyResources(this.c_Sunday, "c_Sunday");
            this.c_Sunday.Name = "c_Sunday";
            this.c_Sunday.CheckedChanged += new System.EventHandler(this.c_Sunday_CheckedChanged);
            // 
            // c_Friday
            // 
            resources.ApplyResources(this.c_Friday, "c_Friday");
            this.c_Friday.Name = "c_Friday";
            this.c_Friday.CheckedChanged += new System.EventHandler(this.c_Friday_CheckedChanged);
            // 
            // c_Thursday
            // 
            resources.ApplyResources(this.c_Thursday, "c_Thursday");
            this.c_Thursday.Name = "c_Thursday";
            this.c_Thursday.CheckedChanged += new System.EventHandler(this.c_Thursday_CheckedChanged);
            // 
            // c_Wednesday
            // 
            resources.ApplyResources(this.c_Wednesday, "c_Wednesday");
            this.c_Wednesday.Name = "c_Wednesday";
            this.c_Wednesday.CheckedChanged += new System.EventHandler(this.c_Wednesday_CheckedChanged);
            // 
            // c_Tuesday
            // 
            resources.ApplyResources(this.c_Tuesday, "c_Tuesday");
            this.c_Tuesday.Name = "c_Tuesday";
            this.c_Tuesday.CheckedChanged += new System.EventHandler(this.c_Tuesday_CheckedChanged);
            // 
            // c_Monday
            // 
            resources.ApplyResources(this.c_Monday, "c_Monday");
            this.c_Monday.Name = "c_Monday";
            this.c_Monday.CheckedChanged += new System.EventHandler(this.c_Monday_CheckedChanged);
            // 
            // lv_Assignments
            // 
            resources.ApplyResources(this.lv_Assignments, "lv_Assignments");
            this.lv_Assignments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Assignment,
            this.ch_Status});
            this.lv_Assignments.FullRowSelect = true;
            this.lv_Assignments.Name = "lv_Assignments";
            this.lv_Assignments.UseCompatibleStateImageBehavior = false;
            this.lv_Assignments.View = System.Windows.Forms.View.Details;
            this.lv_Assignments.SelectedIndexChanged += new System.EventHandler(this.lv_Assignments_SelectedIndexChanged);
            // 
            // ch_Assignment
            // 
            resources.ApplyResources(this.ch_Assignment, "ch_Assignment");
            // 
            // ch_Status
            // 
            resources.ApplyResources(this.ch_Status, "ch_Status");
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.c_FillBlanksOnly);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.rb_NewAssignment);
            this.groupBox2.Controls.Add(this.c_Tentative);
            this.groupBox2.Controls.Add(this.b_CurPerms);
            this.groupBox2.Controls.Add(this.dt_AssignmentEnd);
            this.groupBox2.Controls.Add(this.c_AssignmentEnd);
            this.groupBox2.Controls.Add(this.rb_Permanent);
            this.groupBox2.Controls.Add(this.rb_Temp);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // c_FillBlanksOnly
            // 
            resources.ApplyResources(this.c_FillBlanksOnly, "c_FillBlanksOnly");
            this.c_FillBlanksOnly.Name = "c_FillBlanksOnly";
            this.c_FillBlanksOnly.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // rb_NewAssignment
            // 
            resources.ApplyResources(this.rb_NewAssignment, "rb_NewAssignment");
            this.rb_NewAssignment.Name = "rb_NewAssignment";
            this.rb_NewAssignment.TabStop = true;
            this.rb_NewAssignment.UseVisualStyleBackColor = true;
            this.rb_NewAssignment.CheckedChanged += new System.EventHandler(this.c_NewAssignment_CheckedChanged_1);
            // 
            // c_Tentative
            // 
            resources.ApplyResources(this.c_Tentative, "c_Tentative");
            this.c_Tentative.Name = "c_Tentative";
            this.c_Tentative.UseVisualStyleBackColor = true;
            // 
            // b_CurPerms
            // 
            resources.ApplyResources(this.b_CurPerms, "b_CurPerms");
            this.b_CurPerms.Name = "b_CurPerms";
            this.b_CurPerms.UseVisualStyleBackColor = true;
            this.b_CurPerms.Click += new System.EventHandler(this.b_CurPerms_Click);
            // 
            // dt_AssignmentEnd
            // 
            resources.ApplyResources(this.dt_AssignmentEnd, "dt_AssignmentEnd");
            this.dt_AssignmentEnd.Name = "dt_AssignmentEnd";
            // 
            // c_AssignmentEnd
            // 
            resources.ApplyResources(this.c_AssignmentEnd, "c_AssignmentEnd");
            this.c_AssignmentEnd.Name = "c_AssignmentEnd";
            this.c_AssignmentEnd.CheckedChanged += new System.EventHandler(this.c_AssignmentEnd_CheckedChanged);
            // 
            // rb_Permanent
            // 
            resources.ApplyResources(this.rb_Permanent, "rb_Permanent");
            this.rb_Permanent.Checked = true;
            this.rb_Permanent.Name = "rb_Permanent";
            this.rb_Permanent.TabStop = true;
            this.rb_Permanent.CheckedChanged += new System.EventHandler(this.rb_Permanent_CheckedChanged);
            // 
            // rb_Temp
            // 
            resources.ApplyResources(this.rb_Temp, "rb_Temp");
            this.rb_Temp.Name = "rb_Temp";
            this.rb_Temp.CheckedChanged += new System.EventHandler(this.rb_Temp_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // t_Comments
            // 
            resources.ApplyResources(this.t_Comments, "t_Comments");
            this.t_Comments.Name = "t_Comments";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.c_AllowTimes);
            this.groupBox3.Controls.Add(this.l_TimeDelta);
            this.groupBox3.Controls.Add(this.dt_EndTime);
            this.groupBox3.Controls.Add(this.dt_StartTime);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // c_AllowTimes
            // 
            resources.ApplyResources(this.c_AllowTimes, "c_AllowTimes");
            this.c_AllowTimes.Name = "c_AllowTimes";
            this.c_AllowTimes.UseVisualStyleBackColor = true;
            this.c_AllowTimes.CheckedChanged += new System.EventHandler(this.c_AllowTimes_CheckedChanged);
            // 
            // l_TimeDelta
            // 
            resources.ApplyResources(this.l_TimeDelta, "l_TimeDelta");
            this.l_TimeDelta.ForeColor = System.Drawing.Color.Red;
            this.l_TimeDelta.Name = "l_TimeDelta";
            // 
            // dt_EndTime
            // 
            resources.ApplyResources(this.dt_EndTime, "dt_EndTime");
            this.dt_EndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dt_EndTime.Name = "dt_EndTime";
            this.dt_EndTime.ShowUpDown = true;
            this.dt_EndTime.ValueChanged += new System.EventHandler(this.dt_EndTime_ValueChanged);
            // 
            // dt_StartTime
            // 
            resources.ApplyResources(this.dt_StartTime, "dt_StartTime");
            this.dt_StartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dt_StartTime.Name = "dt_StartTime";
            this.dt_StartTime.ShowUpDown = true;
            this.dt_StartTime.ValueChanged += new System.EventHandler(this.dt_StartTime_ValueChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // c_IgnoreGender
            // 
            resources.ApplyResources(this.c_IgnoreGender, "c_IgnoreGender");
            this.c_IgnoreGender.Name = "c_IgnoreGender";
            this.c_IgnoreGender.CheckedChanged += new System.EventHandler(this.c_IgnoreGender_CheckedChanged);
            // 
            // c_BillOT
            // 
            resources.ApplyResources(this.c_BillOT, "c_BillOT");
            this.c_BillOT.Name = "c_BillOT";
            // 
            // c_NoBill
            // 
            resources.ApplyResources(this.c_NoBill, "c_NoBill");
            this.c_NoBill.Name = "c_NoBill";
            // 
            // EditActualShift
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.c_NoBill);
            this.Controls.Add(this.c_BillOT);
            this.Controls.Add(this.c_IgnoreGender);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.t_Comments);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.lv_Assignments);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditActualShift";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

		#region Create New Assignment
        /// <summary>
        /// For each calendar day from mStartDate up to but excluding mEndDate whose weekday is
        /// checked, it creates an actual shift for that date and assigns the employee with the
        /// initial-assignment reason. It then copies the billing, tentative and comment settings,
        /// applies picked times, saves the shift and appends it to the shift's in-memory list.
        /// Returns true; it needs no list selection.
        /// </summary>
        protected bool CreateNewAssignment()
		{
            Shift.EDOW dow = GetDOW();
			DateTime curDate = mStartDate;
			while (curDate < mEndDate)
			{
				if (!Shift.Includes(dow, curDate.DayOfWeek))
				{
					curDate = curDate.AddDays(1);
					continue;
				}

				ActualShift actualShift = new ActualShift(mShift, null, curDate);
 				actualShift.Assign(mConnMgr, mEmployee,
					ActualShift.EReasonCode.eInitialAssignment, null);
                actualShift.BillOT = c_BillOT.Checked;
                actualShift.NoBill = c_NoBill.Checked;
                actualShift.Tentative = c_Tentative.Checked;
                actualShift.Comments = t_Comments.Text;
                // The picked start goes on the scheduled start's date, then moves one day so that
                // start to scheduled end spans 0 to under 24 hours. Example: a shift running 22:00
                // day D to 06:00 D+1 with a picked start of 05:00 gives D 05:00, which is 25 hours
                // before the end, so start becomes D+1 05:00.
                if (dt_StartTime.Value.TimeOfDay != actualShift.ScheduledStart.TimeOfDay)
                {
                    TimeSpan st = dt_StartTime.Value. TimeOfDay;
                    DateTime aStart = actualShift.ScheduledStart;
                    DateTime start = aStart.Date.Add(st);
                    double delta = actualShift.ScheduledEnd.Subtract(start).TotalHours;
                    if (delta < 0)
                        start = start.AddDays(-1);
                    else if (delta >= 24)
                        start = start.AddDays(1);
                    actualShift.ScheduledStart = start;
                }
                // The end is checked against the start as possibly moved above, using the same 0
                // to under 24 hour window. Example: a shift running 08:00 to 16:00 day D with a
                // picked end of 02:00 gives D 02:00, which is -6 hours, so end becomes D+1 02:00
                // and the shift lasts 18 hours.
                if (dt_EndTime.Value.TimeOfDay != actualShift.ScheduledEnd.TimeOfDay)
                {
                    TimeSpan et = dt_EndTime.Value.TimeOfDay;
                    DateTime aEnd = actualShift.ScheduledEnd;
                    DateTime end = aEnd.Date.Add(et);
                    double delta = end.Subtract(actualShift.ScheduledStart).TotalHours;
                    if (delta < 0)
                        end = end.AddDays(1);
                    else if (delta >= 24)
                        end = end.AddDays(-1);
                    actualShift.ScheduledEnd = end;
                }
				// Saved before being added to the shift's list.
				actualShift.Save(mConnMgr);
				mShift.ActualShifts.Add(actualShift);

				curDate = curDate.AddDays(1);
			}
			
			return true;
		}
		#endregion

		#region Create Permanent Assignment
		/// <summary>
		/// Loads permanent assignment rows that share the selected assignment or this employee. It
		/// acts on those that overlap the new one in both days and times and that have no end date
		/// or end today or later. A row starting after mStartDate shortens the new assignment
		/// instead of being changed. Any other such row is edited inside an explicit SQL
		/// transaction. Returns true when nothing was edited or the user accepts the edits, and
		/// false after a rollback.
		/// </summary>
		private bool CorrectPermanentShiftConflicts()
		{
            Shift.EDOW dow = GetDOW();
            PKListItem item = (PKListItem)lv_Assignments.SelectedItems[0];
			PrimaryKey key = item.Key;

            TimeSpan start = (dt_StartTime.Value.TimeOfDay == mShift.StartTime) ? mShift.StartTime : dt_StartTime.Value.TimeOfDay;
            TimeSpan end = (dt_StartTime.Value.TimeOfDay == mShift.EndTime) ? mShift.EndTime :  dt_EndTime.Value.TimeOfDay;

			string strSQL = "SELECT * FROM sch_permassignments WHERE (FK_Assignments=@FK_Assignments OR FK_Employees=@FK_Employees) " +
				"   AND (EndDate IS NULL OR EndDate>=@StartDate)";
			// With an end date set, rows starting after it are excluded by the query.
			if (mHasPAEndDate)
				strSQL += " AND StartDate<=@EndDate";
			Query query = new Query(mConnMgr, strSQL, "sch_permassignments", false);
			query.AddInputParameter("@FK_Assignments", key);
			query.AddInputParameter("@FK_Employees", mEmployee.Key);
			query.AddInputParameter("@StartDate", start);
			if (mHasPAEndDate)
				query.AddInputParameter("@EndDate", mPAEndDate);
			DataTable dataTable = query.Run();
			query.Close();

			bool transactionStarted = false;
			foreach (DataRow row in dataTable.Rows)
			{
				// A null EndDate means open-ended. Null StartTime or EndTime fall back to the new
				// assignment's own times.
				DateTime startDate = (DateTime)row["StartDate"];
				DateTime endDate = DateTime.Today;
				bool hasEndDate = !row.IsNull("EndDate");
				if (hasEndDate)
					endDate = (DateTime)row["EndDate"];
				TimeSpan stTime = start;
				if (!row.IsNull("StartTime"))
					stTime = (TimeSpan)row["StartTime"];
				TimeSpan endTime = end;
				if (!row.IsNull("EndTime"))
					endTime = (TimeSpan)row["EndTime"];
				Shift.EDOW rowDow = (Shift.EDOW)row["DOW"];

				// True when at least one weekday is in both flag sets, which is the same as a
				// nonzero AND of the seven day flags.
				bool intersects = ((dow & Shift.EDOW.eSunday) == Shift.EDOW.eSunday && (rowDow & Shift.EDOW.eSunday) == Shift.EDOW.eSunday)  ||
					((dow & Shift.EDOW.eMonday) == Shift.EDOW.eMonday && (rowDow & Shift.EDOW.eMonday) == Shift.EDOW.eMonday)  ||
					((dow & Shift.EDOW.eTuesday) == Shift.EDOW.eTuesday && (rowDow & Shift.EDOW.eTuesday) == Shift.EDOW.eTuesday)  ||
					((dow & Shift.EDOW.eWednesday) == Shift.EDOW.eWednesday && (rowDow & Shift.EDOW.eWednesday) == Shift.EDOW.eWednesday)  ||
					((dow & Shift.EDOW.eThursday) == Shift.EDOW.eThursday && (rowDow & Shift.EDOW.eThursday) == Shift.EDOW.eThursday)  ||
					((dow & Shift.EDOW.eFriday) == Shift.EDOW.eFriday && (rowDow & Shift.EDOW.eFriday) == Shift.EDOW.eFriday)  ||
					((dow & Shift.EDOW.eSaturday) == Shift.EDOW.eSaturday && (rowDow & Shift.EDOW.eSaturday) == Shift.EDOW.eSaturday);
				// The windows overlap unless one ends at or before the other starts. Windows that
				// only touch, such as 08:00-16:00 and 16:00-20:00, do not count.
				bool timesIntersect = !(end <= stTime || start >= endTime);
				if (intersects && timesIntersect && (!hasEndDate || endDate >= DateTime.Today))
				{
					// The new assignment is made to end on that row's start date and the row stays
					// unchanged. If several such rows match, the last one processed sets the date.
					if (startDate > mStartDate)
					{
						mHasPAEndDate = true;
						mPAEndDate = startDate;
					}
					else
					{
						Shift.EDOW newDOW = rowDow;
						// If the new window lies inside the row's window, the new days are removed
						// from the row. Example: a row for Mon-Fri 08:00-16:00 against a new
						// Mon,Wed 08:00-12:00 becomes Tue,Thu,Fri. Otherwise the row keeps its
						// days and only the UPDATE below changes it.
						if (start >= stTime && end <= endTime)
						{
							if ((dow & Shift.EDOW.eSunday) == Shift.EDOW.eSunday)
								newDOW &= ~Shift.EDOW.eSunday;
							if ((dow & Shift.EDOW.eMonday) == Shift.EDOW.eMonday)
								newDOW &= ~Shift.EDOW.eMonday;
							if ((dow & Shift.EDOW.eTuesday) == Shift.EDOW.eTuesday)
								newDOW &= ~Shift.EDOW.eTuesday;
							if ((dow & Shift.EDOW.eWednesday) == Shift.EDOW.eWednesday)
								newDOW &= ~Shift.EDOW.eWednesday;
							if ((dow & Shift.EDOW.eThursday) == Shift.EDOW.eThursday)
								newDOW &= ~Shift.EDOW.eThursday;
							if ((dow & Shift.EDOW.eFriday) == Shift.EDOW.eFriday)
								newDOW &= ~Shift.EDOW.eFriday;
							if ((dow & Shift.EDOW.eSaturday) == Shift.EDOW.eSaturday)
								newDOW &= ~Shift.EDOW.eSaturday;
						}

						// The transaction opens before the first edit. A run that only reads never
						// opens one, and the prompt below commits or rolls back all edits
						// together.
						if (!transactionStarted)
						{
							strSQL = "BEGIN";
							NonQuery nonQuery = new NonQuery(mConnMgr, strSQL);
							nonQuery.Exec();
							nonQuery.Close();
							transactionStarted = true;
						}

						// A row left with no days is deleted rather than stored with an empty DOW.
						if (newDOW == 0)
						{
							strSQL = "DELETE FROM sch_permassignments WHERE " + PrimaryKey.WhereClause;
							NonQuery nonQuery = new NonQuery(mConnMgr, strSQL);
							nonQuery.AddInputParameter("@PK_Index", row["PK_Index"]);
							nonQuery.Run();
							nonQuery.Close();
						}
						else
						{
							// Writes the remaining days and sets both times to null.
							strSQL = "UPDATE sch_permassignments SET DOW=@DOW, StartTime=@StartTime, EndTime=@EndTime WHERE " + PrimaryKey.WhereClause;
							NonQuery nonQuery = new NonQuery(mConnMgr, strSQL);
							nonQuery.AddInputParameter("@PK_Index", row["PK_Index"]);
							nonQuery.AddInputParameter("@DOW", (int)newDOW);
							nonQuery.AddInputParameter("@StartTime", null);
							nonQuery.AddInputParameter("@EndTime", null);
							nonQuery.Run();
							nonQuery.Close();
						}
					}
				}
			}

			// Nothing was edited, so there is nothing to confirm.
			if (!transactionStarted)
				return true;
	
			// No is the default button, so pressing Enter discards every edit and stops the
			// permanent assignment from being created.
			if (MessageBox.Show(this, SchedulingLocalization.s_CreatePAWithChanges,
				SchedulingLocalization.s_SavePA, MessageBoxButtons.YesNo,
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				strSQL = "ROLLBACK;";
				NonQuery nonQuery = new NonQuery(mConnMgr, strSQL);
				nonQuery.Exec();
				nonQuery.Close();
				return false;
			}
			strSQL = "COMMIT;";
			NonQuery n = new NonQuery(mConnMgr, strSQL);
			n.Exec();
			n.Close();

			return true;
		}

		/// <summary>
		/// Checks that an assignment row is selected and that the picked times are allowed, settles
		/// conflicts, and inserts the permanent row. It then assigns the employee to each eligible
		/// actual shift of that assignment. Returns false when a check fails, the conflict edits
		/// are rolled back, or the selected row has a null key.
		/// </summary>
		protected bool CreatePermanentAssignment()
		{
            if (lv_Assignments.SelectedItems.Count == 0)
			{
				MessageBox.Show(this, SchedulingLocalization.s_PAAssignmentReq,
					SchedulingLocalization.s_CannotSave, MessageBoxButtons.OK,
					MessageBoxIcon.Hand);
				return false;
			}

            bool timeError = false;
            // A changed start must leave 0 to under 24 hours before the shift's end, with the end
            // moved a day for overnight shifts. Example: for a 22:00-06:00 shift, a start of 05:00
            // gives 25 hours and is refused.
            if (dt_StartTime.Value.TimeOfDay != mShift.StartTime)
            {
                DateTime st = DateTime.Today.Add(dt_StartTime.Value.TimeOfDay);
                DateTime en = DateTime.Today.Add(mShift.EndTime);
                if (mShift.EndTime < mShift.StartTime)
                    en = en.AddDays(1);
                double delta = en.Subtract(st).TotalHours;
                if (delta < 0 || delta >= 24)
                    timeError = true;
            }
            // A changed end is measured from the shift's start in the same way. For an 08:00-16:00
            // shift an end of 02:00 gives -6 hours and is refused. For a 22:00-06:00 shift an end
            // of 23:00 gives 25 hours and is refused.
            if (dt_EndTime.Value.TimeOfDay != mShift.EndTime)
            {
                DateTime st = DateTime.Today.Add(mShift.StartTime);
                DateTime en = DateTime.Today.Add(dt_EndTime.Value.TimeOfDay);
                if (mShift.EndTime < mShift.StartTime)
                    en = en.AddDays(1);
                double delta = en.Subtract(st).TotalHours;
                if (delta < 0 || delta >= 24)
                    timeError = true;
            }
            if (timeError)
            {
                MessageBox.Show(this, SchedulingLocalization.s_PANotAllow,
                    SchedulingLocalization.s_CannotSave, MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
                return false;
            }

			// Captured before conflict handling, which may replace the end date with an earlier
			// conflicting start.
			mHasPAEndDate = c_AssignmentEnd.Checked;
			mPAEndDate = dt_AssignmentEnd.Value;

			if (!CorrectPermanentShiftConflicts())
				return false;

			Shift.EDOW dow = GetDOW();
            PKListItem item = (PKListItem)lv_Assignments.SelectedItems[0];
			PrimaryKey key = item.Key;
			// Temporary rows carry a null key and cannot become permanent.
			if (key == null)
				return false;

			string strSQL = "INSERT INTO sch_permassignments SET " +
				"FK_Shifts=@FK_Shifts, FK_Assignments=@FK_Assignments, " +
				"FK_Employees=@FK_Employees," +
				"StartDate=@StartDate, EndDate=@EndDate, " +
				"DOW=@DOW, StartTime=@StartTime, EndTime=@EndTime";
			NonQuery nonQuery = new NonQuery(mConnMgr, strSQL);
			nonQuery.AddInputParameter("@FK_Shifts", mShift.Key);
			nonQuery.AddInputParameter("@FK_Assignments", key);
			nonQuery.AddInputParameter("@FK_Employees", mEmployee == null ? null : mEmployee.Key);
			nonQuery.AddInputParameter("@StartDate", mStartDate);
			if (mHasPAEndDate)
				nonQuery.AddInputParameter("@EndDate", mPAEndDate);
			else
				nonQuery.AddInputParameter("@EndDate", null);
			nonQuery.AddInputParameter("@DOW", (int)dow);
            // A time equal to the shift's own is written as null, so only a differing start or end
            // is stored.
            if (dt_StartTime.Value.TimeOfDay == mShift.StartTime)
                nonQuery.AddInputParameter("@StartTime", null);
            else
                nonQuery.AddInputParameter("@StartTime", dt_StartTime.Value.TimeOfDay);
            if (dt_EndTime.Value.TimeOfDay == mShift.EndTime)
                nonQuery.AddInputParameter("@EndTime", null);
            else
                nonQuery.AddInputParameter("@EndTime", dt_EndTime.Value.TimeOfDay);
			nonQuery.Run("sch_permassignments");
			nonQuery.Close();

			// An actual shift is assigned only when it belongs to the selected assignment and
			// falls on or after mStartDate. It must also fall on or before the end date if one is
			// set, be on a checked weekday, not already be assigned to this employee, and not be
			// on a locked post date.
			ArrayList actualShifts = mShift.ActualShifts;
			Post post = mShift.GetAncestor<Post>();
			foreach (ActualShift actualShift in actualShifts)
			{
				if (actualShift.Assignment == null || actualShift.Assignment.Key != key)
					continue;
				if (actualShift.OrigStart.Date < mStartDate)
					continue;
				if (mHasPAEndDate && actualShift.StartDate.Date > mPAEndDate)
					continue;
				if (!Shift.Includes(dow, actualShift.StartDate.DayOfWeek))
					continue;
				if (actualShift.Assigned && actualShift.Employee == mEmployee)
					continue;
				if (post.Locked(actualShift.OrigStart))
					continue;

                // An unavailable day is skipped with its own warning, so a long range can show
                // many message boxes while the rest still get assigned.
                if (!mEmployee.IsAvailable(actualShift.StartDate, dt_StartTime.Value.TimeOfDay,
                    dt_EndTime.Value.TimeOfDay))
                {
                    string msgTxt = SchedulingLocalization.s_PACreatedNotScheduled1 + "\n\r\n\r" +
                        SchedulingLocalization.s_PACreatedNotScheduled2;
                    string msg = string.Format(msgTxt, actualShift.StartDate.ToLongDateString());
                    MessageBox.Show(this, msg, SchedulingLocalization.s_ScheduleConflict,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    continue;
                }

                ActualShift.EReasonCode reason;
                string comment = null;
				// An open shift takes the permanent-assignment reason without asking. A shift held
				// by someone else is skipped when Fill blanks only is checked. Otherwise
				// AssignmentChange asks for a reason and comment, and Cancel skips only that day.
				if (!actualShift.Assigned)
				{
					reason = ActualShift.EReasonCode.ePermanentAssignment;
					comment = null;
				}
				else
				{
                    if (c_FillBlanksOnly.Checked)
                        continue;

					AssignmentChange dialog = new AssignmentChange(mConnMgr, actualShift, mEmployee);
					dialog.DefaultReasons(actualShift.StartDate, actualShift.Tentative);
					if (dialog.ShowDialog(this) == DialogResult.Cancel)
						continue;

                    reason = dialog.Reason;
                    comment = dialog.Comment;
				}
                // Here the times are set as times of day through ScheduledStartTime and
                // ScheduledEndTime, with no day-shift calculation.
                actualShift.Tentative = c_Tentative.Checked;
                actualShift.Assign(mConnMgr, mEmployee, reason, comment);
                actualShift.Comments = t_Comments.Text;
                actualShift.ScheduledStartTime = dt_StartTime.Value.TimeOfDay;
                actualShift.ScheduledEndTime = dt_EndTime.Value.TimeOfDay;
                actualShift.Save(mConnMgr);
			}

			// Returns true even when some days were skipped.
			return true;
		}
		#endregion

		#region Create/Change a Temp Assignment
        /// <summary>
        /// Reassigns the one actual shift whose key equals the row's Data. Returns false when no
        /// match is found, when its date is locked, when Fill blanks only skips an assigned shift,
        /// or when the change dialog is cancelled. Each of these keeps the main dialog open.
        /// </summary>
        protected bool RescheduleTempAssignment(PKListItem<PrimaryKey> inLVI)
        {
			ArrayList actualShifts = mShift.ActualShifts;
			Post post = mShift.GetAncestor<Post>();
            foreach (ActualShift actualShift in actualShifts)
            {
                if (actualShift.Key != inLVI.Data)
                    continue;
				if (post.Locked(actualShift.OrigStart))
					continue;

                ActualShift.EReasonCode reason;
                string comment = null;
                if (!actualShift.Assigned)
                {
                    reason = ActualShift.EReasonCode.eInitialAssignment;
                    comment = null;
                }
                else
                {
                    if (c_FillBlanksOnly.Checked)
                        continue;

                    AssignmentChange dialog = new AssignmentChange(mConnMgr, actualShift, mEmployee);
                    dialog.DefaultReasons(actualShift.StartDate, actualShift.Tentative);
                    if (dialog.ShowDialog(this) == DialogResult.Cancel)
                        return false;

                    reason = dialog.Reason;
                    comment = dialog.Comment;
                }

                actualShift.BillOT = c_BillOT.Checked;
                actualShift.NoBill = c_NoBill.Checked;
                actualShift.Tentative = c_Tentative.Checked;

                // Note that this sets ScheduleStart and ScheduledEnd to the
                // proper TimeOfDay, while leaving the Date Component unchanged.
				actualShift.Assign(mConnMgr, mEmployee, reason, comment);
				actualShift.Comments = t_Comments.Text;
                // Same 0 to under 24 hour window rule as in CreateNewAssignment, using the dates
                // left by Assign.
                if (dt_StartTime.Value.TimeOfDay != actualShift.ScheduledStart.TimeOfDay)
                {
                    TimeSpan st = dt_StartTime.Value.TimeOfDay;
                    DateTime aStart = actualShift.ScheduledStart;
                    DateTime start = aStart.Date.Add(st);
                    double delta = actualShift.ScheduledEnd.Subtract(start).TotalHours;
                    if (delta < 0)
                        start = start.AddDays(-1);
                    else if (delta >= 24)
                        start = start.AddDays(1);
                    actualShift.ScheduledStart = start;
                }
                if (dt_EndTime.Value.TimeOfDay != actualShift.ScheduledEnd.TimeOfDay)
                {
                    TimeSpan et = dt_EndTime.Value.TimeOfDay;
                    DateTime aEnd = actualShift.ScheduledEnd;
                    DateTime end = aEnd.Date.Add(et);
                    double delta = end.Subtract(actualShift.ScheduledStart).TotalHours;
                    if (delta < 0)
                        end = end.AddDays(1);
                    else if (delta >= 24)
                        end = end.AddDays(-1);
                    actualShift.ScheduledEnd = end;
                }
				actualShift.Save(mConnMgr);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Temporarily assigns the employee to every actual shift of the selected assignment that
        /// is on a checked day, on or after mStartDate, not already this employee's and not on a
        /// locked date. No upper date bound is applied. Returns false when nothing is selected or a
        /// change dialog is cancelled.
        /// </summary>
        protected bool CreateAssignment()
		{
            if (lv_Assignments.SelectedItems.Count == 0)
			{
				MessageBox.Show(this, SchedulingLocalization.s_CreateAssignmentErr,
					SchedulingLocalization.s_CannotSave, MessageBoxButtons.OK,
					MessageBoxIcon.Hand);
				return false;
			}

			Shift.EDOW dow = GetDOW();
            PKListItem item = (PKListItem)lv_Assignments.SelectedItems[0];
			PrimaryKey key = item.Key;
			// A null key marks a temporary row, which is handled as a single actual shift.
			if (key == null)
				return RescheduleTempAssignment((PKListItem<PrimaryKey>)item);

			ArrayList actualShifts = mShift.ActualShifts;
			Post post = mShift.GetAncestor<Post>();
			foreach (ActualShift actualShift in actualShifts)
			{
				if (actualShift.Assignment == null || actualShift.Assignment.Key != key)
					continue;
				if (!Shift.Includes(dow, actualShift.OrigStart.DayOfWeek))
					continue;
				if (actualShift.OrigStart.Date < mStartDate)
					continue;
				// Employees are compared by key, so a different object for the same person still
				// counts as already assigned.
				if (actualShift.Assigned && actualShift.Employee != null && actualShift.Employee.Key == mEmployee.Key)
					continue;
				if (post.Locked(actualShift.OrigStart))
					continue;

                ActualShift.EReasonCode reason;
                string comment = null;
                if (!actualShift.Assigned)
                {
                    reason = ActualShift.EReasonCode.eInitialAssignment;
                    comment = null;
                }
                else
                {
                    if (c_FillBlanksOnly.Checked)
                        continue;

                    AssignmentChange dialog = new AssignmentChange(mConnMgr, actualShift, mEmployee);
                    dialog.DefaultReasons(actualShift.StartDate, actualShift.Tentative);
                    // Cancelling stops the whole save. Actual shifts already saved earlier in this
                    // loop stay saved.
                    if (dialog.ShowDialog(this) == DialogResult.Cancel)
                        return false;

                    reason = dialog.Reason;
                    comment = dialog.Comment;
                }
                actualShift.BillOT = c_BillOT.Checked;
                actualShift.NoBill = c_NoBill.Checked;
                actualShift.Tentative = c_Tentative.Checked;
                actualShift.Assign(mConnMgr, mEmployee, reason, comment);
                actualShift.Comments = t_Comments.Text;
                if (dt_StartTime.Value.TimeOfDay != actualShift.ScheduledStart.TimeOfDay)
                {
                    TimeSpan st = dt_StartTime.Value.TimeOfDay;
                    DateTime aStart = actualShift.ScheduledStart;
                    DateTime start = aStart.Date.Add(st);
                    double delta = actualShift.ScheduledEnd.Subtract(start).TotalHours;
                    if (delta < 0)
                        start = start.AddDays(-1);
                    else if (delta >= 24)
                        start = start.AddDays(1);
                    actualShift.ScheduledStart = start;
                }
                if (dt_EndTime.Value.TimeOfDay != actualShift.ScheduledEnd.TimeOfDay)
                {
                    TimeSpan et = dt_EndTime.Value.TimeOfDay;
                    DateTime aEnd = actualShift.ScheduledEnd;
                    DateTime end = aEnd.Date.Add(et);
                    double delta = end.Subtract(actualShift.ScheduledStart).TotalHours;
                    if (delta < 0)
                        end = end.AddDays(1);
                    else if (delta >= 24)
                        end = end.AddDays(-1);
                    actualShift.ScheduledEnd = end;
                }
                actualShift.Save(mConnMgr);
			}

			return true;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Refuses an empty day set, then runs the path chosen by the radio buttons. The dialog
		/// closes with OK only when that path returns true.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
            if ((int)GetDOW() == 0)
            {
				MessageBox.Show(this, SchedulingLocalization.s_DOWError, SchedulingLocalization.s_Error);
                return;
            }

            bool result = false;
			if (rb_NewAssignment.Checked)
                result = CreateNewAssignment();
			else if (rb_Permanent.Checked)
                result = CreatePermanentAssignment();
			else
                result = CreateAssignment();

            if (!result)
                return;

			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// All three presets go through SetDOW, so days the shift does not run stay unchecked.
		/// </summary>
		private void b_AllDays_Click(object sender, System.EventArgs e)
		{
            SetDOW(Shift.EDOW.eEveryday);
		}

		private void b_Weekdays_Click(object sender, System.EventArgs e)
		{
            SetDOW(Shift.EDOW.eWeekDays);
		}

		private void b_Weekends_Click(object sender, System.EventArgs e)
		{
            SetDOW(Shift.EDOW.eWeekends);
		}

		/// <summary>
		/// Every weekday handler rebuilds the list, because the status column and the default
		/// selection depend on the checked days.
		/// </summary>
		private void c_Monday_CheckedChanged(object sender, System.EventArgs e)
		{
			LoadAssignments();	
		}

		private void c_Tuesday_CheckedChanged(object sender, System.EventArgs e)
		{
			LoadAssignments();	
		}

		private void c_Wednesday_CheckedChanged(object sender, System.EventArgs e)
		{
			LoadAssignments();	
		}

		private void c_Thursday_CheckedChanged(object sender, System.EventArgs e)
		{
			LoadAssignments();	
		}

		private void c_Friday_CheckedChanged(object sender, System.EventArgs e)
		{
			LoadAssignments();	
		}

		private void c_Sunday_CheckedChanged(object sender, System.EventArgs e)
		{
			LoadAssignments();
		}

		private void c_Saturday_CheckedChanged(object sender, EventArgs e)
		{
			LoadAssignments();
		}

        /// <summary>
        /// Shows how much longer or shorter the picked window is than the shift's own window. It
        /// shows nothing while both times match the shift's.
        /// </summary>
        protected void ComputeTimeDelta()
        {
            if (dt_StartTime.Value.TimeOfDay == mShift.StartTime && dt_EndTime.Value.TimeOfDay == mShift.EndTime)
            {
                l_TimeDelta.Text = "";
                return;
            }

            int hrs = 0, mins = 0;
            double totalHours = 0.0;
            // Subtracts the picker values directly, with no day rollover. Example: a shift of
            // 08:00-16:00 (8 hours) and picks of 08:00-17:00 (9 hours) give +1 hour.
            if (rb_Permanent.Checked)
            {
                TimeSpan shState = mShift.EndTime.Subtract(mShift.StartTime);
                TimeSpan actState = dt_EndTime.Value.Subtract(dt_StartTime.Value);
                TimeSpan delta = actState.Subtract(shState);
                hrs = delta.Hours;
                mins = delta.Minutes;
                totalHours = delta.TotalHours;
            }
            else
            {
                // The end moves to the next day when the shift is overnight, and the picked end
                // moves with it. Example: a shift of 22:00-06:00 (8 hours) and picks of
                // 22:00-07:00 (9 hours) give +1 hour.
                DateTime shStart = DateTime.Today.Add(mShift.StartTime);
                DateTime shEnd = DateTime.Today.Add(mShift.EndTime);
                if (shEnd < shStart)
                    shEnd = shEnd.AddDays(1);
                DateTime actStart = DateTime.Today.Add(dt_StartTime.Value.TimeOfDay);
                DateTime actEnd = DateTime.Today.Add(dt_EndTime.Value.TimeOfDay);
                if (shEnd < shStart)
                    actEnd = actEnd.AddDays(1);
                TimeSpan shState = shEnd.Subtract(shStart);
                TimeSpan actState = actEnd.Subtract(actStart);
                TimeSpan delta = actState.Subtract(shState);
                hrs = delta.Hours;
                mins = delta.Minutes;
                totalHours = delta.TotalHours;
            }

            string deltaStr = "";
            // Whole minutes under an hour are shown as minutes, and whole non-negative hours as
            // hours. Anything else, such as 1h30 or -1h, is shown as total hours with format G2,
            // giving 1.5 or -1.
            if (mins > 0 && hrs == 0)
                deltaStr = string.Format("{0}: {1} {2}", SchedulingLocalization.s_Delta, mins, SchedulingLocalization.s_Mins);
            else if (mins == 0 && hrs >= 0)
                deltaStr = string.Format("{0}: {1} {2}", SchedulingLocalization.s_Delta, hrs, SchedulingLocalization.s_Hours);
            else
                deltaStr = string.Format("{0}: {1:G2} {2}", SchedulingLocalization.s_Delta, totalHours, SchedulingLocalization.s_Hours);
            l_TimeDelta.Text = deltaStr;
        }

        private void dt_StartTime_ValueChanged(object sender, System.EventArgs e)
        {
            ComputeTimeDelta();
        }

        private void dt_EndTime_ValueChanged(object sender, System.EventArgs e)
        {
            ComputeTimeDelta();
        }
        #endregion

        /// <summary>
        /// Checking this option asks for confirmation, with No as the default, and No switches back
        /// to permanent. The handler also runs when the option is unchecked. In that case it
        /// re-enables the list, while the selection is cleared either way.
        /// </summary>
        private void c_NewAssignment_CheckedChanged_1(object sender, EventArgs e)
		{
			if (rb_NewAssignment.Checked && MessageBox.Show(this, SchedulingLocalization.s_AddGuard,
				SchedulingLocalization.s_AddGuardTitle, MessageBoxButtons.YesNo,
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				rb_Permanent.Checked = true;
				return;
			}
			c_FillBlanksOnly.Enabled = false;
			lv_Assignments.Enabled = !rb_NewAssignment.Checked;
			lv_Assignments.SelectedIndices.Clear();
            c_BillOT.Enabled = true;
            c_NoBill.Enabled = true;
            ComputeTimeDelta();
		}

		/// <summary>
		/// The gender override changes which days the list shows, so the list is rebuilt.
		/// </summary>
		private void c_IgnoreGender_CheckedChanged(object sender, EventArgs e)
		{
			LoadAssignments();
		}

		private void c_AssignmentEnd_CheckedChanged(object sender, EventArgs e)
		{
			dt_AssignmentEnd.Enabled = c_AssignmentEnd.Checked;
		}

		/// <summary>
		/// Runs on both checking and unchecking, so the end date and the current-assignments button
		/// are enabled only while permanent is checked. Billing options are disabled here, and
		/// rb_Temp's handler enables them again.
		/// </summary>
		private void rb_Permanent_CheckedChanged(object sender, EventArgs e)
		{
			c_FillBlanksOnly.Enabled = true;
			c_AssignmentEnd.Enabled = rb_Permanent.Checked;
			b_CurPerms.Enabled = rb_Permanent.Checked;
            c_BillOT.Enabled = false;
            c_NoBill.Enabled = false;
            ComputeTimeDelta();
		}

		private void rb_Temp_CheckedChanged(object sender, EventArgs e)
		{
            c_FillBlanksOnly.Enabled = true;
            c_BillOT.Enabled = true;
            c_NoBill.Enabled = true;
            ComputeTimeDelta();
		}

		/// <summary>
		/// Opens a modal list of this employee's current permanent assignments; its result is not
		/// used.
		/// </summary>
		private void b_CurPerms_Click(object sender, EventArgs e)
		{
			ViewPermAssignments dialog = new ViewPermAssignments(mConnMgr, mEmployee.Key,
				PrimaryKey.EOwner.eEmployee, mPermRecords);
			dialog.ShowDialog(this);
		}

		/// <summary>
		/// With no selection both options are disabled. An assignment row enables both. A temporary
		/// row (null key) allows only temporary and selects it.
		/// </summary>
		private void lv_Assignments_SelectedIndexChanged(object sender, EventArgs e)
		{
            if (lv_Assignments.SelectedItems.Count == 0)
            {
                rb_Permanent.Enabled = rb_Temp.Enabled = false;
                return;
            }

            PrimaryKey key = ((PKListItem)lv_Assignments.SelectedItems[0]).Key;
            if (key != null)
            {
                rb_Permanent.Enabled = rb_Temp.Enabled = true;
                return;
            }

			PKListItem<PrimaryKey> item = (PKListItem<PrimaryKey>)lv_Assignments.SelectedItems[0];
			rb_Permanent.Enabled = false;
			rb_Temp.Enabled = true;
			rb_Temp.Checked = true;
		}

		/// <summary>
		/// Turning on custom times needs confirmation, with No as the default. Turning them off
		/// locks the pickers and resets them to the shift's times, and the pickers' handlers then
		/// clear the delta label.
		/// </summary>
		private void c_AllowTimes_CheckedChanged(object sender, EventArgs e)
		{
			if (c_AllowTimes.Checked && MessageBox.Show(this, SchedulingLocalization.s_ChangeTimesConf,
				SchedulingLocalization.s_ChangeTimesConfTitle, MessageBoxButtons.YesNo,
				MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
				c_AllowTimes.Checked = false;
                return;
            }

			dt_EndTime.Enabled = c_AllowTimes.Checked;
			dt_StartTime.Enabled = c_AllowTimes.Checked;
			if (!c_AllowTimes.Checked)
			{
				dt_StartTime.Value = DateTime.Today.Add(mShift.StartTime);
				dt_EndTime.Value = DateTime.Today.Add(mShift.EndTime);
			}
		}
	}
}
