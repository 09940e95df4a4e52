/*
 * A modal dialog for reviewing and editing, for one day, the actual shifts that belong to one
 * scheduled shift: their scheduled start and end, the clocked actual times, the billing flags, and
 * whether each is cancelled or cleared. The constructor wraps each actual shift whose original
 * start falls on the chosen date in a ShiftItem row that holds a working copy of its values. Most
 * edit handlers call CheckEditPerms, change only that copy, and then call UpdateShiftInfo and
 * UpdateStatus to refresh the detail panel and the hour totals. Nothing reaches the stored
 * ActualShift objects until Save, which copies each changed row back and calls Clear, Cancel,
 * Restore or Save on it. The mUpdating flag stops the picker and actual-time checkbox handlers
 * from treating the panel refresh as a user edit.
 */
namespace HQ
{
    using System;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Windows.Forms;
    using HQ.Scheduling;

    /// <summary>
    /// Closes with DialogResult.OK only after Save has written the changed rows. It closes with
    /// Cancel from the Cancel button, or when Save is pressed while the post is locked.
    /// </summary>
    public class EditActualShifts : Form
    {
        /// <summary>
        /// Connection passed to permission loading, to the AssignmentChange dialog, and to the
        /// ActualShift Clear, Cancel, Restore and Save calls.
        /// </summary>
        private ConnMgr mConnMgr;
        /// <summary>
        /// The scheduled shift whose ActualShifts are listed. Its owning Post decides the lock
        /// state and the edit permission.
        /// </summary>
        private Shift mShift;
        /// <summary>
        /// The day being edited. It is used for the OrigStart filter in LoadData, for the lock
        /// checks, and in the caption.
        /// </summary>
        private DateTime mDate;
        /// <summary>
        /// Set while UpdateShiftInfo writes into the controls. The time picker and actual-time
        /// checkbox handlers return early while it is true, so that these programmatic value
        /// changes are not taken as edits.
        /// </summary>
        private bool mUpdating;
        /// <summary>
        /// Read once in the constructor. When true, the editing controls stay disabled and Save
        /// only closes the form with Cancel.
        /// </summary>
        private bool mLocked;
        /// <summary>
        /// Permission records checked by CheckEditPerms. The constructor loads them for the current
        /// user when the caller passes null.
        /// </summary>
        private System.Collections.ArrayList mPermRecords;

        private ColumnHeader ch_assignment;
        private ColumnHeader ch_Employee;
        private ColumnHeader ch_StartTime;
        private ColumnHeader ch_EndTime;
        private Button b_Save;
        private Button b_Cancel;
        private ListView lv_Shifts;
        private GroupBox groupBox1;
        private Button b_Restore;
        private Button b_CancelShift;
        private Button b_Clear;
        private Label label1;
        private Label label2;
        private DateTimePicker dt_StartTime;
        private DateTimePicker dt_EndTime;
        private GroupBox groupBox2;
        private Label label3;
        private Label label4;
        private Label l_SchHours;
        private Label l_ActHours;
        private Label l_DeltaHours;
        private Label label5;
        private CheckBox c_ActStart;
        private Label label6;
        private CheckBox c_ActEnd;
        private DateTimePicker dt_ActStart;
        private DateTimePicker dt_ActEnd;
        private ColumnHeader ch_ActStart;
        private ColumnHeader ch_ActEnd;
        private Label l_ActStartType;
        private Label l_ActEndType;
        private Label label7;
        private CheckBox c_BillOT;
        private CheckBox c_NoBill;
        private Label l_AEDate;
        private Label l_ASDate;
        private Label l_SEDate;
        private Label l_SSDate;
        /// <summary>
        /// Designer component container, released in Dispose.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #region Form Code

        #region Constructor
        /// <summary>
        /// InitializeComponent must run first because every later step touches controls. mLocked
        /// and mPermRecords must be set before LoadData, since UpdateShiftInfo reads mLocked.
        /// </summary>
        public EditActualShifts(ConnMgr inConnMgr, Shift inShift, System.DateTime inDate, System.Collections.ArrayList inPermRecords)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // The sorter is created for its effect on lv_Shifts and is not stored in a field.
            new StringSorter(lv_Shifts, 1, false);

            mConnMgr = inConnMgr;
            mPermRecords = inPermRecords;
            mDate = inDate;
            mShift = inShift;
            // The owner is cast straight to Post, so a shift owned by anything else throws here.
            // The lock is evaluated for mDate only.
            mLocked = ((Post) inShift.Owner).Locked(inDate);
            this.b_Save.Enabled = !mLocked;
            if (mPermRecords == null)
            {
                mPermRecords = HQ.Scheduling.Permission.LoadPermsForCurrentUser(mConnMgr);
            }

            LoadData();
            // The caption gets the edited date appended, for example "Edit Shifts (3/1/2024)" in a
            // US culture.
            this.Text += " (" + mDate.ToShortDateString() + ")";
		}
        #endregion

        /// <summary>
        /// Returns the selected row, or null when nothing is selected. MultiSelect is off, so at
        /// most one row can be selected.
        /// </summary>
        private ShiftItem Shift
        {
            get
            {
                if (lv_Shifts.SelectedItems.Count == 0)
                    return null;
                return (ShiftItem) lv_Shifts.SelectedItems[0];
            }
        }

        /// <summary>
        /// Builds the rows, selects the first one, and then fills the panel and the totals.
        /// </summary>
        protected void LoadData()
        {
            // Load The Shifts
            foreach (ActualShift sh in mShift.ActualShifts)
            {
                // Skip shifts that don't start on the selected day.
                if (sh.OrigStart.Date != mDate) continue;

                ShiftItem item = new ShiftItem(mShift, sh);
                lv_Shifts.Items.Add(item);
            }

            // With no rows nothing is selected. The explicit UpdateShiftInfo call below then
            // disables the editing controls.
            if (lv_Shifts.Items.Count > 0)
                lv_Shifts.Items[0].Selected = true;

            UpdateShiftInfo();
            UpdateStatus();
        }

        /// <summary>
        /// Copies the selected row into the detail controls and enables them only when a row is
        /// selected and the post is not locked. Scheduled and actual dates are shown in separate
        /// labels, because the pickers display time only.
        /// </summary>
        protected void UpdateShiftInfo()
        {
            // Guards the handlers against the Value and Checked assignments below. It must be
            // cleared again on every exit path, or later user edits would be ignored.
            mUpdating = true;
            ShiftItem item = this.Shift;

            this.b_Restore.Enabled = (item != null && !mLocked);
            this.b_CancelShift.Enabled = (item != null && !mLocked);
            this.b_Clear.Enabled = (item != null && !mLocked);

            this.dt_StartTime.Enabled = (item != null && !mLocked);
            this.dt_EndTime.Enabled = (item != null && !mLocked);
            this.dt_ActStart.Enabled = (item != null && !mLocked);
            this.dt_ActEnd.Enabled = (item != null && !mLocked);
            this.c_ActStart.Enabled = (item != null && !mLocked);
            this.c_ActEnd.Enabled = (item != null && !mLocked);
            this.c_BillOT.Enabled = (item != null && !mLocked);
            this.c_BillOT.Checked = (item != null && item.BillOT);
            this.c_NoBill.Enabled = (item != null && !mLocked);
            this.c_NoBill.Checked = (item != null && item.NoBill);
            this.l_ActStartType.Text = "";
            this.l_ActEndType.Text = "";

            if (item == null)
            {
                // This early exit must reset the flag too. Otherwise the next selection's edits
                // would be silently dropped.
                mUpdating = false;
                return;
            }

            // The pickers carry today's date plus the row's time of day. The handlers read only
            // TimeOfDay and rebuild the date from the row.
            this.dt_StartTime.Value = System.DateTime.Today.Add(item.StartTime);
            this.dt_EndTime.Value = System.DateTime.Today.Add(item.EndTime);

            this.c_ActStart.Checked = item.HasActualStartTime;
            // Without an actual start, the picker shows the scheduled start time, so ticking the
            // box begins from that value.
            this.dt_ActStart.Value = (item.HasActualStartTime ? System.DateTime.Today.Add(item.ActualStartTime) : this.dt_StartTime.Value);

            this.c_ActEnd.Checked = item.HasActualEndTime;
            this.dt_ActEnd.Value = (item.HasActualEndTime ? System.DateTime.Today.Add(item.ActualEndTime) : this.dt_EndTime.Value);

            // The clock-type labels show the row's working clock type. They are blanked above when
            // nothing is selected.
            this.l_ActStartType.Text = ActualShift.GetClockTypeDescription(item.ClockType_Start);
            this.l_ActEndType.Text = ActualShift.GetClockTypeDescription(item.ClockType_End);

            this.l_SSDate.Text = item.ScheduledStart.ToShortDateString();
            // Turns red when the pending edit has moved the scheduled start onto a different
            // calendar day than the stored shift. An example is a picker change that rolled the
            // start back one day.
            this.l_SSDate.ForeColor = (item.ScheduledStart.Date == item.ActualShift.ScheduledStart.Date ? Color.Black : Color.Red);
            this.l_SEDate.Text = item.ScheduledEnd.ToShortDateString();
            this.l_SEDate.ForeColor = (item.ScheduledEnd.Date == item.ActualShift.ScheduledEnd.Date ? Color.Black : Color.Red);
            if (item.HasActualStartTime)
            {
                // Turns red when the actual start falls on a different day from the scheduled
                // start, for example a clock-in at 23:50 for a shift scheduled at 00:00 the next
                // day.
                this.l_ASDate.ForeColor = (item.ActualStart.Date == item.ScheduledStart.Date ? Color.Black : Color.Red);
                this.l_ASDate.Text = item.ActualStart.ToShortDateString();
            }
            else
            {
                this.l_ASDate.Text = "";
            }

            if (item.HasActualEndTime)
            {
                this.l_AEDate.ForeColor = (item.ActualEnd.Date == item.ScheduledEnd.Date ? Color.Black : Color.Red);
                this.l_AEDate.Text = item.ActualEnd.ToShortDateString();
            }
            else
            {
                this.l_AEDate.Text = "";
            }

            mUpdating = false;
        }

        /// <summary>
        /// Totals all listed rows, not only the selected one. Cancelled rows add zero to both sums,
        /// and a row lacking either actual time adds zero actual hours. Example: scheduled 8.00 and
        /// actual 7.50 show a delta of -0.50. The delta is blank when the two are equal.
        /// </summary>
        protected void UpdateStatus()
        {
            decimal schHours = 0.0M;
            decimal actHours = 0.0M;
            foreach (ShiftItem item in lv_Shifts.Items)
            {
                actHours += item.ActualHours;
                schHours += item.ScheduledHours(mDate);
            }

            this.l_SchHours.Text = string.Format("{0:F2}", schHours);
            this.l_ActHours.Text = string.Format("{0:F2}", actHours);
            this.l_DeltaHours.Text = (actHours == schHours ? "" : string.Format("{0:F2}", actHours - schHours));
        }

        /// <summary>
        /// Standard form disposal of the designer container.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditActualShifts));
            this.lv_Shifts = new System.Windows.Forms.ListView();
            this.ch_assignment = new System.Windows.Forms.ColumnHeader();
            this.ch_Employee = new System.Windows.Forms.ColumnHeader();
            this.ch_StartTime = new System.Windows.Forms.ColumnHeader();
            this.ch_EndTime = new System.Windows.Forms.ColumnHeader();
            this.ch_ActStart = new System.Windows.Forms.ColumnHeader();
            this.ch_ActEnd = new System.Windows.Forms.ColumnHeader();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.l_AEDate = new System.Windows.Forms.Label();
            this.l_ASDate = new System.Windows.Forms.Label();
            this.l_SEDate = new System.Windows.Forms.Label();
            this.l_SSDate = new System.Windows.Forms.Label();
            this.c_NoBill = new System.Windows.Forms.CheckBox();
            this.c_BillOT = new System.Windows.Forms.CheckBox();
            this.l_ActEndType = new System.Windows.Forms.Label();
            this.l_ActStartType = new System.Windows.Forms.Label();
            this.dt_ActEnd = new System.Windows.Forms.DateTimePicker();
            this.dt_ActStart = new System.Windows.Forms.DateTimePicker();
            this.c_ActEnd = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.c_ActStart = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.dt_EndTime = new System.Windows.Forms.DateTimePicker();
            this.dt_StartTime = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.b_Restore = new System.Windows.Forms.Button();
            this.b_CancelShift = new System.Windows.Forms.Button();
            this.b_Clear = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.l_DeltaHours = new System.Windows.Forms.Label();
            this.l_ActHours = new System.Windows.Forms.Label();
            this.l_SchHours = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // lv_Shifts
            // 
            resources.ApplyResources(this.lv_Shifts, "lv_Shifts");
            this.lv_Shifts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_assignment,
            this.ch_Employee,
            this.ch_StartTime,
            this.ch_EndTime,
            this.ch_ActStart,
            this.ch_ActEnd});
            this.lv_Shifts.FullRowSelect = true;
            this.lv_Shifts.MultiSelect = false;
            this.lv_Shifts.Name = "lv_Shifts";
            this.lv_Shifts.UseCompatibleStateImageBehavior = false;
            this.lv_Shifts.View = System.Windows.Forms.View.Details;
            this.lv_Shifts.SelectedIndexChanged += new System.EventHandler(this.lv_Shifts_SelectedIndexChanged);
            // 
            // ch_assignment
            // 
            resources.ApplyResources(this.ch_assignment, "ch_assignment");
            // 
            // ch_Employee
            // 
            resources.ApplyResources(this.ch_Employee, "ch_Employee");
            // 
            // ch_StartTime
            // 
            resources.ApplyResources(this.ch_StartTime, "ch_StartTime");
            // 
            // ch_EndTime
            // 
            resources.ApplyResources(this.ch_EndTime, "ch_EndTime");
            // 
            // ch_ActStart
            // 
            resources.ApplyResources(this.ch_ActStart, "ch_ActStart");
            // 
            // ch_ActEnd
            // 
            resources.ApplyResources(this.ch_ActEnd, "ch_ActEnd");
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
            this.groupBox1.Controls.Add(this.l_AEDate);
            this.groupBox1.Controls.Add(this.l_ASDate);
            this.groupBox1.Controls.Add(this.l_SEDate);
            this.groupBox1.Controls.Add(this.l_SSDate);
            this.groupBox1.Controls.Add(this.c_NoBill);
            this.groupBox1.Controls.Add(this.c_BillOT);
            this.groupBox1.Controls.Add(this.l_ActEndType);
            this.groupBox1.Controls.Add(this.l_ActStartType);
            this.groupBox1.Controls.Add(this.dt_ActEnd);
            this.groupBox1.Controls.Add(this.dt_ActStart);
            this.groupBox1.Controls.Add(this.c_ActEnd);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.c_ActStart);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.dt_EndTime);
            this.groupBox1.Controls.Add(this.dt_StartTime);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.b_Restore);
            this.groupBox1.Controls.Add(this.b_CancelShift);
            this.groupBox1.Controls.Add(this.b_Clear);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // l_AEDate
            // 
            resources.ApplyResources(this.l_AEDate, "l_AEDate");
            this.l_AEDate.Name = "l_AEDate";
            // 
            // l_ASDate
            // 
            resources.ApplyResources(this.l_ASDate, "l_ASDate");
            this.l_ASDate.Name = "l_ASDate";
            // 
            // l_SEDate
            // 
            resources.ApplyResources(this.l_SEDate, "l_SEDate");
            this.l_SEDate.Name = "l_SEDate";
            // 
            // l_SSDate
            // 
            resources.ApplyResources(this.l_SSDate, "l_SSDate");
            this.l_SSDate.Name = "l_SSDate";
            // 
            // c_NoBill
            // 
            resources.ApplyResources(this.c_NoBill, "c_NoBill");
            this.c_NoBill.Name = "c_NoBill";
            this.c_NoBill.CheckedChanged += new System.EventHandler(this.c_NoBill_CheckedChanged);
            // 
            // c_BillOT
            // 
            resources.ApplyResources(this.c_BillOT, "c_BillOT");
            this.c_BillOT.Name = "c_BillOT";
            this.c_BillOT.CheckedChanged += new System.EventHandler(this.c_BillOT_CheckedChanged);
            // 
            // l_ActEndType
            // 
            resources.ApplyResources(this.l_ActEndType, "l_ActEndType");
            this.l_ActEndType.Name = "l_ActEndType";
            // 
            // l_ActStartType
            // 
            resources.ApplyResources(this.l_ActStartType, "l_ActStartType");
            this.l_ActStartType.Name = "l_ActStartType";
            // 
            // dt_ActEnd
            // 
            resources.ApplyResources(this.dt_ActEnd, "dt_ActEnd");
            this.dt_ActEnd.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dt_ActEnd.Name = "dt_ActEnd";
            this.dt_ActEnd.ShowUpDown = true;
            this.dt_ActEnd.ValueChanged += new System.EventHandler(this.dt_ActEnd_ValueChanged);
            // 
            // dt_ActStart
            // 
            resources.ApplyResources(this.dt_ActStart, "dt_ActStart");
            this.dt_ActStart.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dt_ActStart.Name = "dt_ActStart";
            this.dt_ActStart.ShowUpDown = true;
            this.dt_ActStart.ValueChanged += new System.EventHandler(this.dt_ActStart_ValueChanged);
            // 
            // c_ActEnd
            // 
            resources.ApplyResources(this.c_ActEnd, "c_ActEnd");
            this.c_ActEnd.Name = "c_ActEnd";
            this.c_ActEnd.CheckedChanged += new System.EventHandler(this.c_ActEnd_CheckedChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // c_ActStart
            // 
            resources.ApplyResources(this.c_ActStart, "c_ActStart");
            this.c_ActStart.Name = "c_ActStart";
            this.c_ActStart.CheckedChanged += new System.EventHandler(this.c_ActStart_CheckedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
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
            // b_Restore
            // 
            resources.ApplyResources(this.b_Restore, "b_Restore");
            this.b_Restore.Name = "b_Restore";
            this.b_Restore.Click += new System.EventHandler(this.b_Restore_Click);
            // 
            // b_CancelShift
            // 
            resources.ApplyResources(this.b_CancelShift, "b_CancelShift");
            this.b_CancelShift.Name = "b_CancelShift";
            this.b_CancelShift.Click += new System.EventHandler(this.b_CancelShift_Click);
            // 
            // b_Clear
            // 
            resources.ApplyResources(this.b_Clear, "b_Clear");
            this.b_Clear.Name = "b_Clear";
            this.b_Clear.Click += new System.EventHandler(this.b_Clear_Click);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.l_DeltaHours);
            this.groupBox2.Controls.Add(this.l_ActHours);
            this.groupBox2.Controls.Add(this.l_SchHours);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // l_DeltaHours
            // 
            resources.ApplyResources(this.l_DeltaHours, "l_DeltaHours");
            this.l_DeltaHours.Name = "l_DeltaHours";
            // 
            // l_ActHours
            // 
            resources.ApplyResources(this.l_ActHours, "l_ActHours");
            this.l_ActHours.Name = "l_ActHours";
            // 
            // l_SchHours
            // 
            resources.ApplyResources(this.l_SchHours, "l_SchHours");
            this.l_SchHours.Name = "l_SchHours";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // EditActualShifts
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.lv_Shifts);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditActualShifts";
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

        #region Form Event handlers

        /// <summary>
        /// Each selection change reloads the detail panel from the newly selected row.
        /// </summary>
        private void lv_Shifts_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateShiftInfo();
        }

        /// <summary>
        /// Finds the post again through GetAncestor and rechecks its lock for mDate, then checks
        /// edit permission on that post. On failure it shows an error box captioned with inTitle
        /// and returns false, and the caller abandons the edit.
        /// </summary>
        public bool CheckEditPerms(string inTitle)
        {
            Post checkPost = mShift.GetAncestor<Post>();
            if (checkPost.Locked(mDate))
            {
                MessageBox.Show(this, HQ.Scheduling.SchedulingLocalization.s_PostLocked, inTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (!HQ.Scheduling.Permission.CheckPermission(HQ.Scheduling.Permission.EPermissions.eEdit, mPermRecords, checkPost, PrimaryKey.EOwner.ePost, null))
            {
                MessageBox.Show(this, HQ.Scheduling.SchedulingLocalization.s_NoPerms, inTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks for a reason and comment through AssignmentChange and marks the row cleared. The
        /// real clear happens at Save through ActualShift.Clear. Cancelling the dialog leaves the
        /// row untouched.
        /// </summary>
        private void b_Clear_Click(object sender, System.EventArgs e)
        {
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            if (!CheckEditPerms(HQ.Scheduling.SchedulingLocalization.s_ClearShift))
                return;

            AssignmentChange form = new AssignmentChange(mConnMgr, curShift.ActualShift, null);
            form.DefaultReasons(curShift.ActualShift.ScheduledStart, false);
            if (form.ShowDialog(this) == DialogResult.Cancel) return;

            // Only the working copy changes here. The row redraws immediately because the Cleared
            // setter calls UpdateItems.
            curShift.Cleared = true;
            curShift.Reason = form.Reason;
            curShift.Comments = form.Comment;

            UpdateShiftInfo();
            UpdateStatus();
        }

        /// <summary>
        /// Marks the row cancelled. This greys it, blanks its actual times, and drops its hours
        /// from the totals. ActualShift.Cancel runs at Save only if the stored shift was not
        /// already cancelled.
        /// </summary>
        private void b_CancelShift_Click(object sender, System.EventArgs e)
        {
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            if (!CheckEditPerms(HQ.Scheduling.SchedulingLocalization.s_CancelShift))
                return;

            curShift.Cancelled = true;

            UpdateShiftInfo();
            UpdateStatus();
        }

        /// <summary>
        /// Unsets the cancelled flag on the row only. The Cleared flag is not affected. Save calls
        /// Restore only when the stored shift was cancelled.
        /// </summary>
        private void b_Restore_Click(object sender, System.EventArgs e)
        {
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            if (!CheckEditPerms(HQ.Scheduling.SchedulingLocalization.s_RestoreShift))
                return;

            curShift.Cancelled = false;

            UpdateShiftInfo();
            UpdateStatus();
        }

        /// <summary>
        /// This handler has no mUpdating guard. It copies the checkbox into the row, whose label
        /// then shows the OT marker unless NoBill is also set.
        /// </summary>
        private void c_BillOT_CheckedChanged(object sender, System.EventArgs e)
        {
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            if (!CheckEditPerms(HQ.Scheduling.SchedulingLocalization.s_ShiftOptions))
                return;

            curShift.BillOT = this.c_BillOT.Checked;

            UpdateShiftInfo();
            UpdateStatus();
        }

        /// <summary>
        /// Copies the checkbox into the row. In the row label, NoBill takes precedence over BillOT.
        /// </summary>
        private void c_NoBill_CheckedChanged(object sender, System.EventArgs e)
        {
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            if (!CheckEditPerms(HQ.Scheduling.SchedulingLocalization.s_ShiftOptions))
                return;

            curShift.NoBill = this.c_NoBill.Checked;

            UpdateShiftInfo();
            UpdateStatus();
        }

        /// <summary>
        /// Keeps the start on the current start date unless that places it after the end or 24 or
        /// more hours before it. In those cases one day is subtracted or added, once. Example:
        /// 08:00–16:00 on the 1st and a pick of 18:00 gives hrDiff -2, so the start moves to 18:00
        /// on the previous day, a 22-hour shift.
        /// </summary>
        private void dt_StartTime_ValueChanged(object sender, System.EventArgs e)
        {
            if (mUpdating) return;
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            if (!CheckEditPerms(HQ.Scheduling.SchedulingLocalization.s_ShiftStartTime))
                return;

            System.TimeSpan newTime = dt_StartTime.Value.TimeOfDay;
            System.DateTime newStart = curShift.ScheduledStart.Date.Add(newTime);
            double hrDiff = curShift.ScheduledEnd.Subtract(newStart).TotalHours;
            // Equal start and end give hrDiff 0, which is kept as a zero-length shift.
            if (hrDiff < 0)
                newStart = newStart.AddDays(-1);
            else if (hrDiff >= 24)
                newStart = newStart.AddDays(1);

            curShift.ScheduledStart = newStart;

            UpdateShiftInfo();
            UpdateStatus();
        }

        /// <summary>
        /// Mirrors the start handler, measured from the scheduled start. Example: 08:00–16:00 on
        /// the 1st and a pick of 02:00 gives hrDiff -6, so the end moves to 02:00 on the 2nd, an
        /// 18-hour shift.
        /// </summary>
        private void dt_EndTime_ValueChanged(object sender, System.EventArgs e)
        {
            if (mUpdating) return;
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            if (!CheckEditPerms(HQ.Scheduling.SchedulingLocalization.s_ShiftEndTime))
                return;

            System.TimeSpan newTime = dt_EndTime.Value.TimeOfDay;
            System.DateTime newEnd = curShift.ScheduledEnd.Date.Add(newTime);
            double hrDiff = newEnd.Subtract(curShift.ScheduledStart).TotalHours;
            if (hrDiff < 0)
                newEnd = newEnd.AddDays(1);
            else if (hrDiff >= 24)
                newEnd = newEnd.AddDays(-1);

            curShift.ScheduledEnd = newEnd;

            UpdateShiftInfo();
            UpdateStatus();
        }

        /// <summary>
        /// When locked, nothing is written and the form closes as cancelled. Otherwise every row
        /// that reports a change is copied onto its ActualShift and persisted, and the form closes
        /// with OK.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            if (mLocked)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            foreach (ShiftItem item in lv_Shifts.Items)
            {
                // Skip unchanged shifts.
                if (!item.HasChanged()) continue;

                // Full DateTimes are copied, so any date the row carries is written along with the
                // time.
                item.ActualShift.ScheduledStart = item.ScheduledStart;
                item.ActualShift.ScheduledEnd = item.ScheduledEnd;
                if (item.HasActualStartTime)
                {
                    item.ActualShift.ActualStart = item.ActualStart;
                    item.ActualShift.ClockType_Start = item.ClockType_Start;
                }
                else
                {
                    // A missing actual time is written as HasActual false with clock type eNone,
                    // so the stored shift loses any earlier clock-in or clock-out.
                    item.ActualShift.HasActualStart = false;
                    item.ActualShift.ClockType_Start = ActualShift.EClockType.eNone;
                }
                if (item.HasActualEndTime)
                {
                    item.ActualShift.ActualEnd = item.ActualEnd;
                    item.ActualShift.ClockType_End = item.ClockType_End;
                }
                else
                {
                    item.ActualShift.HasActualEnd = false;
                    item.ActualShift.ClockType_End = ActualShift.EClockType.eNone;
                }
                if (item.ActualShift.BillOT != item.BillOT)
                {
                    item.ActualShift.BillOT = item.BillOT;
                }
                if (item.ActualShift.NoBill != item.NoBill)
                {
                    item.ActualShift.NoBill = item.NoBill;
                }

                // Exactly one of the four calls runs per row, in this priority. A row that was
                // cleared while the shift is still assigned goes through Clear even if it was also
                // cancelled. A row that started unassigned is already Cleared but skips this
                // branch.
                if (item.Cleared && item.ActualShift.Assigned)
                {
                    item.ActualShift.Clear(mConnMgr, item.Reason, item.Comments);
                }
                else if (item.Cancelled && !item.ActualShift.Cancelled)
                {
                    item.ActualShift.Cancel(mConnMgr);
                }
                else if (!item.Cancelled && item.ActualShift.Cancelled)
                {
                    item.ActualShift.Restore(mConnMgr);
                }
                else
                {
                    item.ActualShift.Save(mConnMgr);
                }

            }

            // Reached only after every changed row has been written. An exception from any call
            // above leaves the form open.
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion

        /// <summary>
        /// Ticking the box sets the row's actual start with clock type eManual. Unticking it sets
        /// clock type eNone, which Save writes as no actual start.
        /// </summary>
        private void c_ActStart_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mUpdating) return;
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            if (!CheckEditPerms(HQ.Scheduling.SchedulingLocalization.s_ShiftStartTime))
                return;

            curShift.HasActualStartTime = c_ActStart.Checked;
            this.dt_ActStart.Enabled = c_ActStart.Checked;

            UpdateShiftInfo();
            UpdateStatus();
        }

        /// <summary>
        /// The end-side counterpart of the actual start checkbox, with the same eManual and eNone
        /// clock types.
        /// </summary>
        private void c_ActEnd_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mUpdating) return;
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            if (!CheckEditPerms(HQ.Scheduling.SchedulingLocalization.s_ShiftEndTime))
                return;

            curShift.HasActualEndTime = c_ActEnd.Checked;
            this.dt_ActEnd.Enabled = c_ActEnd.Checked;

            UpdateShiftInfo();
            UpdateStatus();
        }

        /// <summary>
        /// Rolls the picked time by one day relative to the row's actual end, the same way the
        /// scheduled start handler does. When no actual end exists, mActualEnd holds the scheduled
        /// end captured at construction. The ActualStart setter also marks the start as present and
        /// manual. Any exception inside the try block is swallowed.
        /// </summary>
        private void dt_ActStart_ValueChanged(object sender, System.EventArgs e)
        {
            if (mUpdating) return;
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            if (!CheckEditPerms(HQ.Scheduling.SchedulingLocalization.s_ShiftStartTime))
                return;

            try
            {
                System.TimeSpan newTime = dt_ActStart.Value.TimeOfDay;
                System.DateTime newStart = curShift.ActualStart.Date.Add(newTime);
                // Example: 07:55–16:05 on the 1st and a pick of 23:00 gives hrDiff about -6.9, so
                // the actual start becomes 23:00 on the previous day.
                double hrDiff = curShift.ActualEnd.Subtract(newStart).TotalHours;
                if (hrDiff < 0)
                    newStart = newStart.AddDays(-1);
                else if (hrDiff >= 24)
                    newStart = newStart.AddDays(1);

                curShift.ActualStart = newStart;

                UpdateShiftInfo();
                UpdateStatus();
            }
            catch {}
        }

        /// <summary>
        /// Same rolling, measured from the actual start. The ActualEnd setter marks the end as
        /// present and manual. Example: a start of 07:55 and a pick of 02:00 the same day gives
        /// about -5.9, so the end moves to 02:00 the next day.
        /// </summary>
        private void dt_ActEnd_ValueChanged(object sender, System.EventArgs e)
        {
            if (mUpdating) return;
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            if (!CheckEditPerms(HQ.Scheduling.SchedulingLocalization.s_ShiftEndTime))
                return;

            try
            {
                System.TimeSpan newTime = dt_ActEnd.Value.TimeOfDay;
                System.DateTime newEnd = curShift.ActualEnd.Date.Add(newTime);
                double hrDiff = newEnd.Subtract(curShift.ActualStart).TotalHours;
                if (hrDiff < 0)
                    newEnd = newEnd.AddDays(1);
                else if (hrDiff >= 24)
                    newEnd = newEnd.AddDays(-1);

                curShift.ActualEnd = newEnd;

                UpdateShiftInfo();
                UpdateStatus();
            }
            catch {}
        }

        /// <summary>
        /// Sets both scheduled DateTimes from a two-date dialog. It rejects an end before the
        /// start, and any span over one day: 22:00 to 22:30 the next day is 1.02 days and is
        /// refused, while exactly 24 hours passes.
        /// </summary>
        private void b_Dates_Click(object sender, System.EventArgs e)
        {
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            GetTwoDates form = new GetTwoDates(
                HQ.Scheduling.SchedulingLocalization.s_SelShiftDates,
                HQ.Scheduling.SchedulingLocalization.s_StartDate,
                curShift.ScheduledStart,
                HQ.Scheduling.SchedulingLocalization.s_EndDate,
                curShift.ScheduledEnd,
                null
            );
            if (form.ShowDialog(this) == DialogResult.Cancel) return;

            if (form.Date2 < form.Date1)
            {
                MessageBox.Show(this, SchedulingLocalization.s_EndDateError, SchedulingLocalization.s_Error);
                return;
            }

            if (form.Date2.Subtract(form.Date1).TotalDays > 1)
            {
                MessageBox.Show(this, SchedulingLocalization.s_ErrDateSpan, SchedulingLocalization.s_Error);
                return;
            }

            curShift.ScheduledStart = form.Date1;
            curShift.ScheduledEnd = form.Date2;
            UpdateShiftInfo();
            UpdateStatus();
        }

        /// <summary>
        /// The same dialog and checks applied to the actual times. Both setters mark the times as
        /// present with clock type eManual.
        /// </summary>
        private void b_Dates2_Click(object sender, System.EventArgs e)
        {
            ShiftItem curShift = this.Shift;
            if (curShift == null) return;

            GetTwoDates form = new GetTwoDates(
                HQ.Scheduling.SchedulingLocalization.s_SelShiftDates,
                HQ.Scheduling.SchedulingLocalization.s_StartDate,
                curShift.ActualStart,
                HQ.Scheduling.SchedulingLocalization.s_EndDate,
                curShift.ActualEnd,
                null
            );
            if (form.ShowDialog(this) == DialogResult.Cancel) return;

            if (form.Date2 < form.Date1)
            {
                MessageBox.Show(this, SchedulingLocalization.s_EndDateError, SchedulingLocalization.s_Error);
                return;
            }

            if (form.Date2.Subtract(form.Date1).TotalDays > 1)
            {
                MessageBox.Show(this, SchedulingLocalization.s_ErrDateSpan, SchedulingLocalization.s_Error);
                return;
            }

            curShift.ActualStart = form.Date1;
            curShift.ActualEnd = form.Date2;
            UpdateShiftInfo();
            UpdateStatus();
        }

        #region ShiftItem Class
        /// <summary>
        /// A list row that keeps an editable copy of one ActualShift's values. Most setters call
        /// UpdateItems so the row text and colours follow each edit; Comments and Reason do not
        /// redraw.
        /// </summary>
        private class ShiftItem : PKListItem
        {
            /// <summary>
            /// The parent scheduled shift. It is used only to colour start and end times that
            /// differ from the base schedule.
            /// </summary>
            private Shift mBaseShift;

            /// <summary>
            /// The stored shift. HasChanged compares against it, and only the form's Save handler
            /// writes to it.
            /// </summary>
            private ActualShift mShift;
            private System.DateTime mScheduledStart;
            private System.DateTime mScheduledEnd;
            private System.DateTime mActualStart;
            private System.DateTime mActualEnd;
            private bool mHasActStart;
            private ActualShift.EClockType mClockTypeStart;
            private bool mHasActEnd;
            private ActualShift.EClockType mClockTypeEnd;
            private bool mBillOT;
            private bool mNoBill;
            private bool mCancelled;
            private bool mCleared;
            /// <summary>
            /// Comments and Reason are set only by the clear dialog and are passed to
            /// ActualShift.Clear at Save.
            /// </summary>
            private string mComments;
            private ActualShift.EReasonCode mReason;

            /// <summary>
            /// Absent actual times default to the scheduled ones, so the pickers and the rolling
            /// arithmetic always have a value to start from. Turning off UseItemStyleForSubItems
            /// lets each subitem keep its own colour.
            /// </summary>
            public ShiftItem(Shift inBaseShift, ActualShift inShift) : base(inShift.Key)
            {
                this.UseItemStyleForSubItems = false;
                mBaseShift = inBaseShift;
                mShift = inShift;
                mScheduledStart = mShift.ScheduledStart;
                mScheduledEnd = mShift.ScheduledEnd;
                mHasActStart = inShift.HasActualStart;
                if (mHasActStart)
                    mActualStart = inShift.ActualStart;
                else
                    mActualStart = mScheduledStart;
                mClockTypeStart = inShift.ClockType_Start;

                mHasActEnd = inShift.HasActualEnd;
                if (mHasActEnd)
                    mActualEnd = inShift.ActualEnd;
                else
                    mActualEnd = mScheduledEnd;
                mClockTypeEnd = inShift.ClockType_End;

                mBillOT = mShift.BillOT;
                mNoBill = mShift.NoBill;
                mCancelled = mShift.Cancelled;

                // An unassigned shift starts out cleared. HasChanged therefore flags a change only
                // when this flag and Assigned stop being opposites.
                mCleared = !mShift.Assigned;

                UpdateItems();
            }

            public ActualShift ActualShift { get{ return mShift; } }

            public System.TimeSpan StartTime { get{ return mScheduledStart.TimeOfDay; } }
            public System.TimeSpan EndTime { get{ return mScheduledEnd.TimeOfDay; } }
			public System.DateTime ScheduledStart
			{
				get { return mScheduledStart; }
				set { mScheduledStart = value; UpdateItems(); }
			}
			public System.DateTime ScheduledEnd { 
				get { return mScheduledEnd; }
				set { mScheduledEnd = value; UpdateItems(); }
			}
            /// <summary>
            /// Returns zero when cancelled. Otherwise it is end minus start in hours, for example
            /// 22:00 to 06:00 the next day gives 8.00.
            /// </summary>
            public decimal ScheduledHours(System.DateTime inStartDate)
            {
                if (mCancelled)
                    return decimal.Zero;
                return (decimal) mScheduledEnd.Subtract(mScheduledStart).TotalHours;
            }

            /// <summary>
            /// Switching the flag on marks the time as manual and reuses whatever mActualStart
            /// already holds. Switching it off sets clock type eNone but keeps the time value.
            /// </summary>
            public bool HasActualStartTime 
            { 
                get { return mHasActStart; }
                set { mHasActStart = value; mClockTypeStart = (mHasActStart ? ActualShift.EClockType.eManual : ActualShift.EClockType.eNone); UpdateItems();}
            }

            public bool HasActualEndTime
            { 
                get { return mHasActEnd; }
                set { mHasActEnd = value; mClockTypeEnd = (mHasActEnd ? ActualShift.EClockType.eManual : ActualShift.EClockType.eNone); UpdateItems();}
            }

            public System.TimeSpan ActualStartTime { get{ return mActualStart.TimeOfDay; } }
            public System.TimeSpan ActualEndTime   { get{ return mActualEnd.TimeOfDay; } }
            public ActualShift.EClockType ClockType_Start { get{ return mClockTypeStart; } }
            public ActualShift.EClockType ClockType_End { get{ return mClockTypeEnd; } }

			/// <summary>
			/// Assigning a time always means a manual actual start, whatever the clock type was
			/// before.
			/// </summary>
			public System.DateTime ActualStart
			{
				get { return mActualStart; }
				set 
                {
                    mHasActStart = true;
                    mClockTypeStart = ActualShift.EClockType.eManual;
                    mActualStart = value; 
                    UpdateItems(); 
                }
			}

			public System.DateTime ActualEnd { 
				get { return mActualEnd; }
				set
                { 
                    mHasActEnd = true;
                    mClockTypeEnd = ActualShift.EClockType.eManual;
                    mActualEnd = value;
                    UpdateItems(); 
                }
			}

            /// <summary>
            /// Counts zero unless both actual times are present and the row is not cancelled.
            /// Example: 07:55 to 16:05 gives 8.1666…, which is shown as 8.17.
            /// </summary>
            public decimal ActualHours
            {
                get
                {
                    if (!mHasActStart || !mHasActEnd)
                        return decimal.Zero;
                    if (mCancelled)
                        return decimal.Zero;
                    return (decimal) mActualEnd.Subtract(mActualStart).TotalHours;
                }
            }

            public bool BillOT
            {
                get { return mBillOT; }
                set { mBillOT = value; UpdateItems(); }
            }
            public bool NoBill
            {
                get { return mNoBill; }
                set { mNoBill = value; UpdateItems(); }
            }
            public bool Cancelled 
            { 
                get { return mCancelled; }
                set { mCancelled = value; UpdateItems(); }
            }

            public bool Cleared 
            {
                get { return mCleared; }
                set { mCleared = value; UpdateItems(); }
            }

            public string Comments
            {
                get { return mComments; }
                set 
                { 
                    mComments = value;
                }
            }

            public ActualShift.EReasonCode Reason
            {
                get { return mReason; }
                set
                {
                    mReason = value;
                }
            }

            /// <summary>
            /// The scheduled times are compared by time of day only. The actual times are compared
            /// as full DateTimes, and only when present.
            /// </summary>
            public bool HasChanged()
            {
                if (this.StartTime != mShift.ScheduledStart.TimeOfDay) return true;
                if (this.EndTime != mShift.ScheduledEnd.TimeOfDay) return true;
                if (mCancelled != mShift.Cancelled) return true;
                // The flags start as opposites, so equality means the cleared state was toggled
                // relative to the stored assignment.
                if (mCleared == mShift.Assigned) return true;
                if (mHasActStart != mShift.HasActualStart)  return true;
                if (mHasActEnd != mShift.HasActualEnd)  return true;
                if (mHasActStart && this.mActualStart != mShift.ActualStart) return true;
                if (mHasActEnd && this.mActualEnd != mShift.ActualEnd) return true;
                if (mBillOT != mShift.BillOT) return true;
                if (mNoBill != mShift.NoBill) return true;
                return false;
            }

            /// <summary>
            /// Rebuilds the row text and colours. The assignment name gets a NoBill or OT marker.
            /// The employee text is the cancelled marker, blank when cleared, an unknown-employee
            /// text, or the name. Actual times are blank when absent or cancelled.
            /// </summary>
            public override void UpdateItems()
            {
                string name = "";
                if (mShift.Assignment != null)
                    name = mShift.Assignment.Name;

                if (mNoBill)
                    name += " (" + SchedulingLocalization.s_NoBill + ")";
                else if (mBillOT)
                    name += " (" + SchedulingLocalization.s_OT + ")";

                string emp;
                if (this.Cancelled)
                {
                    emp = SchedulingLocalization.s_Cancelled;
                }
                else if (this.Cleared)
                {
                    emp = "";
                }
                else if (mShift.Employee == null)
                {
                    emp = SchedulingLocalization.s_UnkEmp;
                }
                else
                {
                    emp = mShift.Employee.NameFL;
                }

                // "HH:mm" gives 24-hour times, so 21:05 is not shown as 9:05.
                string aStart = (mHasActStart ? mActualStart.ToString("HH:mm") : "");
                string aEnd = (mHasActEnd ? mActualEnd.ToString("HH:mm") : "");
                if (this.Cancelled)
                {
                    aStart = aEnd = "";
                }

                string[] vals = { emp, ScheduledStart.ToString("HH:mm"), ScheduledEnd.ToString("HH:mm"), aStart, aEnd };
                SetItems(name, vals);
                // A cancelled row is greyed and returns before the change and deviation colouring
                // below.
                if (this.Cancelled)
                {
                    this.ForeColor = Color.Gray;
                    this.SubItems[1].ForeColor = Color.Gray;
                    this.SubItems[2].ForeColor = Color.Gray;
                    this.SubItems[3].ForeColor = Color.Gray;
                    return;
                }

                // Change employee name color if shift has changed.
                Color changedColor = (this.HasChanged() ? Color.Blue : Color.Black);
                this.SubItems[0].ForeColor = changedColor;
                this.SubItems[1].ForeColor = changedColor;
                // The split check reads the stored clock type, not the working one. A start
                // earlier than the base shift's is red and a later one is purple. Example: base
                // 08:00 and row 07:30 gives red.
                if (mShift.ClockType_Start == ActualShift.EClockType.eSplit)
                    this.SubItems[2].ForeColor = Color.Gray;
                else if (this.StartTime < mBaseShift.StartTime)
                    this.SubItems[2].ForeColor = Color.Red;
                else if (this.StartTime > mBaseShift.StartTime)
                    this.SubItems[2].ForeColor = Color.Purple;
                else
                    this.SubItems[2].ForeColor = changedColor;

                // Here red means an end later than the base shift's and purple an earlier one, so
                // red marks a row that runs longer than the base schedule at either end.
                if (mShift.ClockType_End == ActualShift.EClockType.eSplit)
                    this.SubItems[3].ForeColor = Color.Gray;
                else if (this.EndTime > mBaseShift.EndTime)
                    this.SubItems[3].ForeColor = Color.Red;
                else if (this.EndTime < mBaseShift.EndTime)
                    this.SubItems[3].ForeColor = Color.Purple;
                else
                    this.SubItems[3].ForeColor = changedColor;
            }
        }
        #endregion
    }
}
