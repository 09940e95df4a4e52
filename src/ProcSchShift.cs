/*
 * One editable row for a single ActualShift. It shows the date, the scheduled times, actual start
 * and end in time pickers, how the times were recorded, actual hours and an accumulated break.
 * SetupDisplay fills the controls while mLoading is set. Changing a picker or the break text
 * enables Confirm, and the picker handlers preview the date the chosen time would fall on. Confirm
 * writes manual times and the break into the shift, saves it through the ConnMgr and refreshes the
 * recording text. It then calls ShiftChanged on the ProcSchEmployee two parents up. The pickers
 * are disabled while the post status is eLocked.
 */
using System;
using System.Windows.Forms;
using HQ.Scheduling;

namespace HQ
{
    public class ProcSchShift : UserControl
    {
        #region Base class implementation
        private ConnMgr mConnMgr;
        private bool mLoading;
        private ActualShift mShift;
        private DateTime mStartDate;
        private DateTime mEndDate;
        /// <summary>
        /// Colour to restore when the pointer leaves; it is captured before any hover highlight can
        /// change BackColor.
        /// </summary>
        private System.Drawing.Color mBackColor;
        private Post.EStatus mPostStatus;
        public ProcSchShift(ConnMgr inConnMgr, ActualShift inShift, DateTime inStartDate, DateTime inEndDate, Post.EStatus inPostStatus)
        {
            InitializeComponent();
            new DigitFilter(t_AccumBreak);

            mBackColor = BackColor;
            // Each direct child also gets the hover handlers, so the row lights up when the
            // pointer is over a label or picker and not just over the bare background.
            foreach (Control C in Controls)
            {
                C.MouseEnter += new EventHandler(ProcSchShift_MouseEnter);
                C.MouseLeave += new EventHandler(ProcSchShift_MouseLeave);
            }

            mConnMgr = inConnMgr;
            mShift = inShift;
            mStartDate = inStartDate;
            mEndDate = inEndDate;
            mPostStatus = inPostStatus;

            SetupDisplay();
        }

        protected void SetupDisplay()
        {
            // Blocks t_AccumBreak_TextChanged from enabling Confirm while the break text is filled
            // in below.
            mLoading = true;

            _ = (mShift.Shift.Owner as Post).Owner;

            l_Date.Text = mShift.StartDate.ToShortDateString();
            // Two-digit hours and minutes: a time of 7 h 5 min shows as "07:05".
            l_SchStart.Text = string.Format("{0:D2}:{1:D2}", mShift.ScheduledStartTime.Hours, mShift.ScheduledStartTime.Minutes);
            l_SchEnd.Text = string.Format("{0:D2}:{1:D2}", mShift.ScheduledEndTime.Hours, mShift.ScheduledEndTime.Minutes);
            // With no actual time recorded, the pickers start at the scheduled times.
            if (mShift.HasActualStart)
                dt_ActStart.Value = mShift.ActualStart;
            else dt_ActStart.Value = mShift.ScheduledStart;
            if (mShift.HasActualEnd)
                dt_ActEnd.Value = mShift.ActualEnd;
            else dt_ActEnd.Value = mShift.ScheduledEnd;

            dt_ActStart.Enabled = (mPostStatus != Post.EStatus.eLocked);
            dt_ActEnd.Enabled = (mPostStatus != Post.EStatus.eLocked);

            l_ASDate.Text = dt_ActStart.Value.ToShortDateString();
            l_AEDate.Text = dt_ActEnd.Value.ToShortDateString();

            // Setting the pickers fires their ValueChanged handlers, which enable Confirm. This
            // call comes after them, so its own Confirm state is the one that stays.
            ShowRecordingType();

            if (!mShift.AccumBreak.HasValue)
                t_AccumBreak.Text = "";
            else t_AccumBreak.Text = mShift.AccumBreak.Value.ToString();

            mLoading = false;
        }

        /// <summary>
        /// Changes only the pickers' enabled state; Confirm and the break box are left as they are.
        /// </summary>
        public void PostStatusChanged(Post.EStatus inPostStatus)
        {
            mPostStatus = inPostStatus;

            dt_ActStart.Enabled = (mPostStatus != Post.EStatus.eLocked);
            dt_ActEnd.Enabled = (mPostStatus != Post.EStatus.eLocked);
        }

        /// <summary>
        /// When the start and end clock types match, one text describes both. Otherwise the start
        /// text and the end text appear on two lines joined by CRLF. An unassigned shift gets a
        /// fixed message instead.
        /// </summary>
        protected void ShowRecordingType()
        {
            if (!mShift.Assigned)
                l_Method.Text = "Not assigned.  Shift must be assigned or cancelled.";
            else
            {
                if (mShift.ClockType_Start == mShift.ClockType_End)
                {
                    switch (mShift.ClockType_Start)
                    {

                        case ActualShift.EClockType.eNone:
                            l_Method.Text = SchedulingLocalization.s_CTNone;
                            break;
                        case ActualShift.EClockType.eManual:
                            l_Method.Text = SchedulingLocalization.s_CTManual;
                            break;
                        case ActualShift.EClockType.eScheduled:
                            l_Method.Text = SchedulingLocalization.s_CTScheduled;
                            break;
                        case ActualShift.EClockType.eCallCenter:
                            l_Method.Text = SchedulingLocalization.s_CTCallCenter;
                            break;
                        case ActualShift.EClockType.eGuardsman:
                            l_Method.Text = SchedulingLocalization.s_CTGuardsman;
                            break;
                        case ActualShift.EClockType.eSplit:
                            l_Method.Text = SchedulingLocalization.s_CTSplitShift;
                            break;
                    }
                }
                else
                {
                    switch (mShift.ClockType_Start)
                    {
                        case ActualShift.EClockType.eNone:
                            l_Method.Text = SchedulingLocalization.s_CTNoneS;
                            break;
                        case ActualShift.EClockType.eManual:
                            l_Method.Text = SchedulingLocalization.s_CTManualS;
                            break;
                        case ActualShift.EClockType.eScheduled:
                            l_Method.Text = SchedulingLocalization.s_CTScheduledS;
                            break;
                        case ActualShift.EClockType.eCallCenter:
                            l_Method.Text = SchedulingLocalization.s_CTCallCenterS;
                            break;
                        case ActualShift.EClockType.eGuardsman:
                            l_Method.Text = SchedulingLocalization.s_CTGuardsmanS;
                            break;
                        case ActualShift.EClockType.eSplit:
                            l_Method.Text = SchedulingLocalization.s_CTSplitShiftS;
                            break;

                    }

                    switch (mShift.ClockType_End)
                    {
                        case ActualShift.EClockType.eNone:
                            l_Method.Text += "\r\n" + SchedulingLocalization.s_CTNoneE;
                            break;
                        case ActualShift.EClockType.eManual:
                            l_Method.Text += "\r\n" + SchedulingLocalization.s_CTManualE;
                            break;
                        case ActualShift.EClockType.eScheduled:
                            l_Method.Text += "\r\n" + SchedulingLocalization.s_CTScheduledS;
                            break;
                        case ActualShift.EClockType.eCallCenter:
                            l_Method.Text += "\r\n" + SchedulingLocalization.s_CTCallCenterS;
                            break;
                        case ActualShift.EClockType.eGuardsman:
                            l_Method.Text += "\r\n" + SchedulingLocalization.s_CTGuardsmanS;
                            break;
                        case ActualShift.EClockType.eSplit:
                            l_Method.Text += "\r\n" + SchedulingLocalization.s_CTSplitShiftS;
                            break;
                    }
                }
            }

            // Confirm turns red while either actual time is missing and is enabled only for
            // assigned shifts. Once both times exist it turns black and is disabled until an edit
            // enables it again.
            if (!mShift.HasActualStart || !mShift.HasActualEnd)
            {
                b_Confirm.ForeColor = System.Drawing.Color.Red;
                b_Confirm.Enabled = mShift.Assigned;
            }
            else
            {
                b_Confirm.ForeColor = System.Drawing.Color.Black;
                b_Confirm.Enabled = false;
            }

            // Actual hours for the control's date range, with two decimals.
            l_ActHours.Text = mShift.ActualHours(mStartDate, mEndDate).ToString("F2");
        }

        /// <summary>
        /// The start is written when no start clock type is recorded or the picker's time differs
        /// from the stored one. The picker's time of day goes onto the date of the actual or
        /// scheduled start, then moves a day so the gap to the end falls in [0, 24) hours. Take a
        /// scheduled start of the 1st at 22:00 and an end of the 2nd at 06:00. Picking 02:00 gives
        /// the 1st at 02:00, a 28 h gap, so it moves to the 2nd at 02:00. Picking 23:00 gives a 7 h
        /// gap and is kept.
        /// </summary>
        private void b_Confirm_Click(object sender, EventArgs e)
        {
            if (mShift.ClockType_Start == ActualShift.EClockType.eNone ||
                mShift.ActualStartTime != dt_ActStart.Value.TimeOfDay)
            {
                TimeSpan ActStart = dt_ActStart.Value.TimeOfDay;
                DateTime dtActStart = mShift.HasActualStart ? 
                            mShift.ActualStart.Date.Add(ActStart) :
                            mShift.ScheduledStart.Date.Add(ActStart);
                double diffstart = (mShift.HasActualEnd ? mShift.ActualEnd : mShift.ScheduledEnd).Subtract(dtActStart).TotalHours;
                if (diffstart < 0)
                    dtActStart = dtActStart.AddDays(-1);
                else if (diffstart >= 24)
                    dtActStart = dtActStart.AddDays(1);
                mShift.ActualStart = dtActStart;
                mShift.ClockType_Start = ActualShift.EClockType.eManual;
            }

            // Runs after the start step, so the gap is measured from the shift as that step left
            // it. With a start on the 1st at 22:00, an end time of 05:00 placed on the 1st gives
            // −17 h and moves to the 2nd at 05:00.
            if (mShift.ClockType_End == ActualShift.EClockType.eNone ||
                mShift.ActualEndTime != dt_ActEnd.Value.TimeOfDay)
            {
                TimeSpan ActEnd = dt_ActEnd.Value.TimeOfDay;
                DateTime dtActEnd = mShift.HasActualEnd ?
                                mShift.ActualEnd.Date.Add(ActEnd) :
                                mShift.ScheduledEnd.Date.Add(ActEnd);
                double diff = mShift.HasActualStart ? dtActEnd.Subtract(mShift.ActualStart).TotalHours :
                                  dtActEnd.Subtract(mShift.ScheduledStart).TotalHours;
                if (diff < 0)
                    dtActEnd = dtActEnd.AddDays(1);
                else if (diff >= 24)
                    dtActEnd = dtActEnd.AddDays(-1);
                mShift.ActualEnd = dtActEnd;
                mShift.ClockType_End = ActualShift.EClockType.eManual;
            }

            // int.Parse throws FormatException or OverflowException on text that is not a valid
            // Int32, and that happens before Save. Empty text clears the break to null.
            if (t_AccumBreak.Text.Length > 0)
                mShift.AccumBreak = int.Parse(t_AccumBreak.Text);
            else mShift.AccumBreak = null;

            mShift.Save(mConnMgr);

            // Refreshes the recording text, the Confirm state and the actual hours from the
            // updated shift.
            ShowRecordingType();

            if (Parent != null && Parent.Parent != null)
            {
                // The row sits in p_Shifts, whose parent is the ProcSchEmployee.
                ProcSchEmployee PSE = Parent.Parent as ProcSchEmployee;
                PSE.ShiftChanged(this);
            }

        }

        /// <summary>
        /// Preview only: the shift is not changed. The same day-shift rule as Confirm is applied,
        /// so l_ASDate shows the date Confirm would store. Any exception is swallowed, which leaves
        /// the label as it was.
        /// </summary>
        private void dt_ActStart_ValueChanged(object sender, EventArgs e)
        {
            b_Confirm.Enabled = mShift.Assigned;

            try
            {
                TimeSpan ActStart = dt_ActStart.Value.TimeOfDay;
                DateTime dtActStart = mShift.HasActualStart ? mShift.ActualStart : mShift.ScheduledStart;

                dtActStart = dtActStart.Date.Add(ActStart);

                double diff = mShift.HasActualEnd ? mShift.ActualEnd.Subtract(dtActStart).TotalHours : mShift.ScheduledEnd.Subtract(dtActStart).TotalHours;

                if (diff < 0)
                    dtActStart = dtActStart.AddDays(-1);
                else if (diff >= 24)
                    dtActStart = dtActStart.AddDays(1);

                l_ASDate.Text = dtActStart.ToShortDateString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Mirror of the start preview for the end picker. The end moves a day so that its gap from
        /// the actual or scheduled start stays within [0, 24) hours.
        /// </summary>
        private void dt_ActEnd_ValueChanged(object sender, EventArgs e)
        {
            b_Confirm.Enabled = mShift.Assigned;

            try
            {
                TimeSpan ActEnd = dt_ActEnd.Value.TimeOfDay;
                DateTime dtActEnd = mShift.HasActualEnd ? mShift.ActualEnd : mShift.ScheduledEnd;

                dtActEnd = dtActEnd.Date.Add(ActEnd);

                double diff = mShift.HasActualStart ? dtActEnd.Subtract(mShift.ActualStart).TotalHours : dtActEnd.Subtract(mShift.ScheduledStart).TotalHours;
                if (diff < 0)
                    dtActEnd = dtActEnd.AddDays(1);
                else if (diff >= 24)
                    dtActEnd = dtActEnd.AddDays(-1);

                l_AEDate.Text = dtActEnd.ToShortDateString();
            }
            catch
            {
            }
        }

        private void ProcSchShift_MouseEnter(object sender, EventArgs e)
        {
            BackColor = System.Drawing.Color.LightGray;
        }

        private void ProcSchShift_MouseLeave(object sender, EventArgs e)
        {
            BackColor = mBackColor;
        }

        /// <summary>
        /// Once loading is done, any edit to the break enables Confirm for assigned shifts.
        /// </summary>
        private void t_AccumBreak_TextChanged(object sender, EventArgs e)
        {
            if (mLoading)
                return;

            b_Confirm.Enabled = mShift.Assigned;
        }
        #endregion

        #region Component Designer generated code

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label l_SchStart;
        private System.Windows.Forms.Label l_SchEnd;
        private System.Windows.Forms.DateTimePicker dt_ActStart;
        private System.Windows.Forms.DateTimePicker dt_ActEnd;
        private System.Windows.Forms.Button b_Confirm;
        private System.Windows.Forms.Label l_Method;
        private System.Windows.Forms.Label l_Date;
        private System.Windows.Forms.Label l_ActHours;
        private System.Windows.Forms.Label l_ASDate;
        private System.Windows.Forms.Label l_AEDate;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_AccumBreak;
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout and texts come from the resource file. Both pickers use a custom format with
        /// up/down spinning, so only the time is edited. The row itself and each child are wired
        /// for hover.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcSchShift));
            this.label1 = new System.Windows.Forms.Label();
            this.l_SchStart = new System.Windows.Forms.Label();
            this.l_SchEnd = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.dt_ActStart = new System.Windows.Forms.DateTimePicker();
            this.dt_ActEnd = new System.Windows.Forms.DateTimePicker();
            this.l_Method = new System.Windows.Forms.Label();
            this.b_Confirm = new System.Windows.Forms.Button();
            this.l_Date = new System.Windows.Forms.Label();
            this.l_ActHours = new System.Windows.Forms.Label();
            this.l_ASDate = new System.Windows.Forms.Label();
            this.l_AEDate = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.t_AccumBreak = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // l_SchStart
            // 
            resources.ApplyResources(this.l_SchStart, "l_SchStart");
            this.l_SchStart.Name = "l_SchStart";
            // 
            // l_SchEnd
            // 
            resources.ApplyResources(this.l_SchEnd, "l_SchEnd");
            this.l_SchEnd.Name = "l_SchEnd";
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
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // dt_ActStart
            // 
            resources.ApplyResources(this.dt_ActStart, "dt_ActStart");
            this.dt_ActStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dt_ActStart.Name = "dt_ActStart";
            this.dt_ActStart.ShowUpDown = true;
            this.dt_ActStart.ValueChanged += new System.EventHandler(this.dt_ActStart_ValueChanged);
            // 
            // dt_ActEnd
            // 
            resources.ApplyResources(this.dt_ActEnd, "dt_ActEnd");
            this.dt_ActEnd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dt_ActEnd.Name = "dt_ActEnd";
            this.dt_ActEnd.ShowUpDown = true;
            this.dt_ActEnd.ValueChanged += new System.EventHandler(this.dt_ActEnd_ValueChanged);
            // 
            // l_Method
            // 
            resources.ApplyResources(this.l_Method, "l_Method");
            this.l_Method.Name = "l_Method";
            // 
            // b_Confirm
            // 
            resources.ApplyResources(this.b_Confirm, "b_Confirm");
            this.b_Confirm.Name = "b_Confirm";
            this.b_Confirm.Click += new System.EventHandler(this.b_Confirm_Click);
            // 
            // l_Date
            // 
            resources.ApplyResources(this.l_Date, "l_Date");
            this.l_Date.Name = "l_Date";
            // 
            // l_ActHours
            // 
            resources.ApplyResources(this.l_ActHours, "l_ActHours");
            this.l_ActHours.Name = "l_ActHours";
            // 
            // l_ASDate
            // 
            resources.ApplyResources(this.l_ASDate, "l_ASDate");
            this.l_ASDate.Name = "l_ASDate";
            // 
            // l_AEDate
            // 
            resources.ApplyResources(this.l_AEDate, "l_AEDate");
            this.l_AEDate.Name = "l_AEDate";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // t_AccumBreak
            // 
            resources.ApplyResources(this.t_AccumBreak, "t_AccumBreak");
            this.t_AccumBreak.Name = "t_AccumBreak";
            this.t_AccumBreak.TextChanged += new System.EventHandler(this.t_AccumBreak_TextChanged);
            // 
            // ProcSchShift
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.t_AccumBreak);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.l_AEDate);
            this.Controls.Add(this.l_ASDate);
            this.Controls.Add(this.l_Date);
            this.Controls.Add(this.b_Confirm);
            this.Controls.Add(this.l_Method);
            this.Controls.Add(this.dt_ActEnd);
            this.Controls.Add(this.dt_ActStart);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.l_SchEnd);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.l_SchStart);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.l_ActHours);
            this.Name = "ProcSchShift";
            this.MouseEnter += new System.EventHandler(this.ProcSchShift_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.ProcSchShift_MouseLeave);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
