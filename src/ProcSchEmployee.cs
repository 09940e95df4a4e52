/*
 * Shows one employee's shifts at one post over a date range as a vertical stack of ProcSchShift
 * rows inside p_Shifts, with labels for scheduled, actual and overtime hours and an error count.
 * The employee constructor filters and sorts that employee's shifts and takes its totals from the
 * Employee. The other constructor shows a given list of unassigned shifts and sums only their
 * scheduled hours. A row calls ShiftChanged after it saves, which recomputes the totals and passes
 * this control up to the Proc_Scheduling four parents above. PostChanged pushes the post's status
 * on the start date down to every row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HQ
{
    public class ProcSchEmployee : UserControl
    {
        #region Base class implementation

        private ConnMgr mConnMgr;
        private Post mPost;
        private Employee mEmployee;
        private DateTime mStartDate;
        private DateTime mEndDate;
        /// <summary>
        /// Y offset for the next row inside p_Shifts: BuildShifts resets it to 0 and AddShift adds
        /// each row's height, so once built it equals the total height of the rows.
        /// </summary>
        private int mNextShiftY;
        public ProcSchEmployee(ConnMgr inConnMgr, Employee inEmployee, Post inPost, DateTime inStartDate, DateTime inEndDate)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mEmployee = inEmployee;
            mPost = inPost;
            mStartDate = inStartDate;
            mEndDate = inEndDate;

            // Placeholders only; BuildShifts ends with UpdateStats, which overwrites them for this
            // constructor.
            l_SchHours.Text = "0";
            l_ActHours.Text = "0";
            l_OTHours.Text = "0";
            l_Errors.Text = "";

            BuildShifts();
        }

        public ProcSchEmployee(ConnMgr inConnMgr, List<ActualShift> inUnassignedShifts, Post inPost, DateTime inStartDate, DateTime inEndDate)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            // With no employee, UpdateStats returns at once, so the totals written by
            // BuildShifts(list) stay as they are.
            mEmployee = null;
            mPost = inPost;
            mStartDate = inStartDate;
            mEndDate = inEndDate;

            l_SchHours.Text = "0";
            l_ActHours.Text = "0";
            l_OTHours.Text = "0";
            l_Errors.Text = "";

            BuildShifts(inUnassignedShifts);
        }

        public Employee Employee
        {
            get { return mEmployee; }
        }

        /// <summary>
        /// The row argument is not used; the totals are recomputed for the whole date range, not
        /// for the one shift.
        /// </summary>
        public void ShiftChanged(ProcSchShift inControl)
        {
            UpdateStats();
        }

        /// <summary>
        /// Overtime is actual hours above 40 for the range: 46.5 actual gives "6.50" and 38 gives
        /// "0.00". All three values use two decimals.
        /// </summary>
        protected void UpdateStats()
        {
            if (mEmployee == null)
                return;

            decimal SchHours = mEmployee.ComputeScheduledHours(mPost, mStartDate, mEndDate);
            decimal ActHours = mEmployee.ComputeActualHours(mPost, mStartDate, mEndDate);
            decimal OTHours = 0;
            if (ActHours > 40)
                OTHours = ActHours - 40;

            l_SchHours.Text = String.Format("{0:F2}", SchHours);
            l_ActHours.Text = String.Format("{0:F2}", ActHours);
            l_OTHours.Text = String.Format("{0:F2}", OTHours);

            int Errors = mEmployee.ComputeScheduleErrors(mPost, mStartDate, mEndDate);
            // A zero count leaves the red error label blank rather than showing "0".
            if (Errors == 0)
                l_Errors.Text = "";
            else
                l_Errors.Text = Errors.ToString();

            // Before the control is placed in a container there is nothing to notify.
            if (Parent != null)
            {
                // Relies on this control sitting exactly four levels below the Proc_Scheduling.
                Proc_Scheduling Scheduling = Parent.Parent.Parent.Parent as Proc_Scheduling;
                Scheduling.EmployeeChanged(this);
            }
        }

        /// <summary>
        /// Keeps only the shifts whose Shift owner has this post's key, in the order given, with no
        /// sorting and no assigned or cancelled checks. Actual and overtime hours show "n\a"
        /// because there is no employee to compute them from.
        /// </summary>
        protected void BuildShifts(List<ActualShift> inUnassignedShifts)
        {
            p_Shifts.Controls.Clear();

            mNextShiftY = 0;

            decimal SchHours = 0;

                {
                    foreach (ActualShift AS in inUnassignedShifts)
                    {
                        if (AS.Shift.Owner.Key == mPost.Key)
                        {
                            AddShift(AS);
                            SchHours += AS.ScheduledHours(mStartDate, mEndDate);
                    }
                }
                }

            // p_Shifts must have its final height before FixHeight reads it.
            p_Shifts.Height = mNextShiftY;
            FixHeight();

            l_SchHours.Text = String.Format("{0:F2}", SchHours);
            l_ActHours.Text = "n\\a";
            l_OTHours.Text = "n\\a";

        }

        /// <summary>
        /// Works in two passes. The first collects shifts that have a Shift, belong to this post,
        /// did not end on or before the start date, are counted, are not cancelled and are
        /// assigned. The array is sized to all of the employee's shifts, so unused slots stay null.
        /// After sorting, the second pass shows a shift if it lacks an actual start or end.
        /// Otherwise its dates must overlap the range. For a range from the 1st to the 8th, a shift
        /// running from the 7th at 22:00 to the 8th at 06:00 is shown. One starting on the 8th is
        /// not, because 8th &lt; 8th is false.
        /// </summary>
        protected void BuildShifts()
        {
            p_Shifts.Controls.Clear();

            mNextShiftY = 0;

            if (mEmployee.Shifts != null)
            {
                int Count = 0;

                ActualShift[] AShifts = new ActualShift[mEmployee.Shifts.Count];

                foreach (ActualShift AS in mEmployee.Shifts)
                {
                    if (AS.Shift != null)
                    { 
                        if (AS.Shift.Owner.Key == mPost.Key)
                        {
                            if (!AS.HasActualEnd || AS.ActualEnd > mStartDate)
                            {
                                if (!AS.NotCounted && !AS.Cancelled && AS.Assigned)
                                {
                                    AShifts[Count++] = AS;
                                }
                            }
                        }
                    }
                }

                // The comparer places nulls first, so the empty trailing slots move to the front,
                // and the loop below skips them.
                Array.Sort(AShifts, new ActualShiftComparer());

                foreach (ActualShift AS in AShifts)
                {
                    if (AS != null)
                    {
                        if (AS.ScheduledEnd >= mStartDate)
                        {
                            if (!AS.HasActualEnd || !AS.HasActualStart)
                            {
                                AddShift(AS);
                            }
                            else
                            { 
                                if (AS.ActualEnd.Date >= mStartDate)
                                {
                                    if (AS.ActualStart.Date < mEndDate)
                                    {
                                        AddShift(AS);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            p_Shifts.Height = mNextShiftY;
            FixHeight();
            // Runs after the layout so that the totals and the upward notification reflect the
            // rows just built.
            UpdateStats();
        }

        /// <summary>
        /// Only AddShift adds controls to p_Shifts, so each child is a ProcSchShift.
        /// </summary>
        public void PostChanged()
        {
            foreach (Control C in p_Shifts.Controls)
            {
                ProcSchShift PSS = C as ProcSchShift;
                PSS.PostStatusChanged(mPost.Status(mStartDate));
            }
        }

        protected void AddShift(ActualShift inShift)
        {
            // Each row receives the post's status on the start date, which decides whether its
            // time pickers are enabled.
            ProcSchShift PSS = new ProcSchShift(mConnMgr, inShift, mStartDate, mEndDate, mPost.Status(mStartDate));
            PSS.Location = new System.Drawing.Point(0, mNextShiftY);
            p_Shifts.Controls.Add(PSS);

            mNextShiftY += PSS.Height;
        }

        protected void FixHeight()
        {
            // The control ends at the bottom of p_Shifts, so its height follows the number of
            // rows.
            Height = p_Shifts.Location.Y + p_Shifts.Height;
        }

        /// <summary>
        /// Orders by StartDate, then by scheduled start time. Actual start time is compared only
        /// when both shifts have one; otherwise the shifts are equal. A null sorts before any
        /// shift.
        /// </summary>
        protected class ActualShiftComparer : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                if (x == null && y == null)
                    return 0;
                if (x == null) return -1;
                if (y == null) return 1;
                ActualShift _As = x as ActualShift;
                ActualShift _Bs = y as ActualShift;
                if (_As.StartDate < _Bs.StartDate)
                    return -1;
                if (_As.StartDate > _Bs.StartDate)
                    return 1;
                if (_As.ScheduledStartTime < _Bs.ScheduledStartTime)
                    return -1;
                if (_As.ScheduledStartTime > _Bs.ScheduledStartTime)
                    return 1;
                if (_As.HasActualStart && _Bs.HasActualStart)
                {
                    if (_As.ActualStartTime < _Bs.ActualStartTime)
                        return -1;
                    if (_As.ActualStartTime > _Bs.ActualStartTime)
                        return 1;
                }
                return 0;
            }
        }
        #endregion

        #region Component Designer generated code

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel p_Shifts;
        private System.Windows.Forms.Label l_SchHours;
        private System.Windows.Forms.Label l_ActHours;
        private System.Windows.Forms.Label l_OTHours;
        private System.Windows.Forms.Label l_Errors;
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcSchEmployee));
            this.label1 = new System.Windows.Forms.Label();
            this.l_SchHours = new System.Windows.Forms.Label();
            this.l_ActHours = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.l_OTHours = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.l_Errors = new System.Windows.Forms.Label();
            this.p_Shifts = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // l_SchHours
            // 
            resources.ApplyResources(this.l_SchHours, "l_SchHours");
            this.l_SchHours.Name = "l_SchHours";
            // 
            // l_ActHours
            // 
            resources.ApplyResources(this.l_ActHours, "l_ActHours");
            this.l_ActHours.Name = "l_ActHours";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // l_OTHours
            // 
            resources.ApplyResources(this.l_OTHours, "l_OTHours");
            this.l_OTHours.Name = "l_OTHours";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // l_Errors
            // 
            resources.ApplyResources(this.l_Errors, "l_Errors");
            this.l_Errors.ForeColor = System.Drawing.Color.Red;
            this.l_Errors.Name = "l_Errors";
            // 
            // p_Shifts
            // 
            resources.ApplyResources(this.p_Shifts, "p_Shifts");
            this.p_Shifts.Name = "p_Shifts";
            // 
            // ProcSchEmployee
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.p_Shifts);
            this.Controls.Add(this.l_Errors);
            this.Controls.Add(this.l_OTHours);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.l_ActHours);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.l_SchHours);
            this.Controls.Add(this.label1);
            this.Name = "ProcSchEmployee";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
