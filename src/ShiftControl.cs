/*
 * A WinForms user control that draws one shift of a post for one date as a box in a schedule grid.
 * The box shows the shift name and one row per actual shift that starts on that date, and lets the
 * user select rows, drop employees onto the shift and cancel, confirm, clear or transfer
 * assignments from a context menu. Pens and fonts are static and built by the first constructor. A
 * shift that crosses midnight is drawn by two paired "sister" controls, one per day: only one of
 * them lists names, highlights repaint both, and their hours are combined. User actions go to the
 * owning ScheduleControl and its SchedulesForm, which apply them and receive ElementChanged
 * notifications.
 */
using HQ.Scheduling;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// Each instance is tied to one Shift and one mStartDate; most scans of ActualShifts keep only
    /// entries whose OrigStart date equals mStartDate, so one Shift can back a separate control for
    /// each day.
    /// </summary>
    public class ShiftControl : UserControl
    {
        /// <summary>
        /// Bit flags that can be combined; SetHighlight sets or clears single bits, and DoPaint
        /// picks the background by testing them in a fixed priority order.
        /// </summary>
        [Flags]
        public enum EHighlight : int
        {
            eNoHighlight = 0,
            eRollOver = 1,
            eSelected = 2,
            eDragDrop = 4,
            eSelEmployee = 8,
        }

        /// <summary>
        /// eYounger is set on the control that SetSisterControl is called on and eOlder on its
        /// partner; Hours treats the younger one as holding the start and the older one as holding
        /// the end one day later.
        /// </summary>
        private enum ESisterControl : int
        {
            eNone = 0,
            eYounger = 1,
            eOlder = 2,
        }

        #region Internal Brushes/Pens for drawing
        /// <summary>
        /// Shared by every instance; the brushes point at stock System.Drawing.Brushes objects,
        /// except sHashBrush, which DoPaint creates on first use.
        /// </summary>
        private static Brush sLockedBrush = null;
        private static Brush sDropBrush = null;
        private static Brush sHighlightBrush = null;
        private static Brush sRolloverBrush = null;
        private static Brush sErrorBrush = null;
        private static Brush sHashBrush = null;
        private static Brush sNormalBrush = null;
        private static Brush sCancelledBrush = null;
        private static Brush sUnassignedBrush = null;
        private static Brush sClearedBrush = null;
        private static Brush sTentativeBrush = null;
        private static Brush sSupervisorBrush = null;
        private static Brush sMaleBrush = null;
        private static Brush sFemaleBrush = null;
        private static Brush sEmployeeBrush = null;
        private static Brush sTCCreatedBrush = null;
        private static Brush sACancelledBrush = null;

        /// <summary>
        /// Border pens; DoPaint picks one according to the assignment and time-clock state of the
        /// shift's actual shifts.
        /// </summary>
        private static Pen sUnassignedPen = null;
        private static Pen sMissingCIOPen = null;
        private static Pen sCompletePen = null;
        private static Pen sNormalPen = null;

        /// <summary>
        /// Bold font for the shift name, regular for employee rows, italic for rows that belong to
        /// a virtual shift; each instance copies these references into its own font fields.
        /// </summary>
        private static Font sShiftFont;
        private static Font sNameFont;
        private static Font sNameVSFont;        // Font for Name assigned to a virtual shift

        /// <summary>
        /// Builds all static pens and fonts and binds the brush fields; sUnassignedPen acts as the
        /// "already built" marker because every field is assigned in the same call.
        /// </summary>
        private static void CreateResources()
		{
			if(sUnassignedPen != null)
				return;

			sLockedBrush		= Brushes.LightGray;
			sDropBrush			= Brushes.Green;
			sHighlightBrush		= Brushes.Yellow;
			sRolloverBrush		= Brushes.LightSteelBlue;
			sErrorBrush			= Brushes.LightPink;
            sNormalBrush        = Brushes.Black;
			sCancelledBrush		= Brushes.DarkGray;
            sClearedBrush       = Brushes.Orange;
            sUnassignedBrush    = Brushes.Red;
            sTentativeBrush     = Brushes.Purple;
            sSupervisorBrush    = Brushes.Blue;
            sMaleBrush          = Brushes.DarkBlue;
            sFemaleBrush        = Brushes.DarkRed;
            sEmployeeBrush      = Brushes.LightGreen;
            sTCCreatedBrush     = Brushes.LightPink;
            sACancelledBrush    = Brushes.BurlyWood;

			sUnassignedPen		= new Pen( Color.Red, 2 );
			sMissingCIOPen		= new Pen( Color.Orange, 2 );
			sCompletePen		= new Pen( Color.Blue, 2 );
			sNormalPen			= new Pen( Color.DarkGreen, 2 );

            // 7-point fonts; their Height values set the row spacing used by ComputeMinHeight,
            // DoPaint and the click hit test, so changing a size changes all three together.
            sShiftFont = new Font("Microsoft Sans Serif", 7, FontStyle.Bold, GraphicsUnit.Point, 0);
            sNameFont = new Font("Microsoft Sans Serif", 7, FontStyle.Regular, GraphicsUnit.Point, 0);
            sNameVSFont = new Font("Microsoft Sans Serif", 7, FontStyle.Italic, GraphicsUnit.Point, 0);
        }

        /// <summary>
        /// Takes the field by ref so that the static field itself ends up null; a null field is
        /// skipped, so calling DisposeResources twice does no harm.
        /// </summary>
        private static void KillResource( ref Font inObject )
		{
			if( inObject == null )
				return;

			inObject.Dispose();
			inObject = null;
		}

		private static void KillResource( ref Brush inObject )
		{
			if( inObject == null )
				return;

			inObject.Dispose();
			inObject = null;
		}

		private static void KillResource( ref Pen inObject )
		{
			if( inObject == null )
				return;

			inObject.Dispose();
			inObject = null;
		}
		/// <summary>
		/// Releases the pens and fonts and sets their fields to null; the brushes are left as they
		/// are. Because sUnassignedPen is then null, the next control that is constructed runs
		/// CreateResources again and builds new objects.
		/// </summary>
		public static void DisposeResources()
		{
			KillResource( ref sUnassignedPen );
			KillResource( ref sMissingCIOPen );
			KillResource( ref sCompletePen );
			KillResource( ref sNormalPen );

			KillResource( ref sNameVSFont );
			KillResource( ref sNameFont );
			KillResource( ref sShiftFont );
		}
		#endregion

		/// <summary>
		/// mConnMgr is used only by ClearHandler's AssignmentChange dialog; the other handlers pass
		/// mScheduleControl.ConnMgr instead.
		/// </summary>
		private ConnMgr mConnMgr = null;
        private ScheduleControl mScheduleControl = null;
		private Shift mShift = null;
		/// <summary>
		/// Set by a left click on an assigned, non-cancelled row and returned by the ActualShift
		/// property; each click that gets past the early checks in ShiftControl_MouseClick resets
		/// it first.
		/// </summary>
		private ActualShift mSelectedActualShift = null;
		/// <summary>
		/// Only stored and returned here; the owner sets it through SubColumn.
		/// </summary>
		private int mSubColumn = 0;
		private DateTime mStartDate;
		/// <summary>
		/// Scheduled window passed in by the creator. ActualStartTime and ActualEndTime widen it,
		/// and DoPaint compares the two to decide whether to draw hatched bands.
		/// </summary>
		private TimeSpan mStartTime;
		private TimeSpan mEndTime;
		private DayOfWeek mDOW;
        /// <summary>
        /// Cleared on one control of a sister pair. That control then draws no name rows, ignores
        /// row clicks, and its tooltip lists the assignments instead.
        /// </summary>
        private bool mDrawAssignments = true;

        private EHighlight mHighlight = EHighlight.eNoHighlight;

        private Font mShiftFont = null;
        private Font mNameFont = null;
        private Font mNameVSFont = null;

        private System.Windows.Forms.ContextMenuStrip contextMenu1;

        private System.Windows.Forms.ToolTip mToolTip = null;

        private ESisterControl mSisterControlType = ESisterControl.eNone;
        private ShiftControl mSisterControl = null;

        /// <summary>
        /// Order matters: InitializeComponent must create contextMenu1 before the Opened hook is
        /// attached, mShift, mStartDate and mToolTip must be set before SetupToolTip reads them,
        /// and CreateResources must run before the static fonts are copied.
        /// </summary>
        public ShiftControl( ConnMgr inConnMgr, ScheduleControl inScheduleControl, Shift inShift, TimeSpan inStartTime, TimeSpan inEndTime, DateTime inStartDate, DayOfWeek inDOW )
        {
            InitializeComponent();
            // The menu is rebuilt by contextMenu1_Popup each time it opens, so its items follow
            // the current state of the actual shifts.
            this.contextMenu1.Opened += new System.EventHandler(this.contextMenu1_Popup);


            mConnMgr = inConnMgr;
            mScheduleControl = inScheduleControl;
			mShift = inShift;
			mSubColumn = 0;
			mStartTime = inStartTime;
			mEndTime = inEndTime;
			mStartDate = inStartDate;
			mDOW = inDOW;

            mDrawAssignments = true;

            // All controls register their text with the ScheduleControl's ToolTip instead of
            // creating their own.
            mToolTip = mScheduleControl.ToolTip;
            SetupToolTip();

            CreateResources();
            mShiftFont = sShiftFont;
            mNameFont = sNameFont;
            mNameVSFont = sNameVSFont;
        }

        /// <summary>
        /// mStartDate plus the Shift's start time of day; for example, 1 March plus 22:00 gives 1
        /// March 22:00.
        /// </summary>
        public DateTime RealStart
        {
            get
            {
                return mStartDate.Add(mShift.StartTime);
            }
        }

        /// <summary>
        /// An end time of day at or before the start means the shift runs past midnight. Example:
        /// start 22:00 and end 06:00 on 1 March give a raw end of 1 March 06:00, which is not after
        /// the start, so the result is 2 March 06:00. Equal start and end times give a 24-hour
        /// span.
        /// </summary>
        public DateTime RealEnd
        {
            get
            {
                var date = mStartDate.Add(mShift.EndTime);
                if (date <= this.RealStart)
                    date = date.AddDays(1);
                return date;
            }
        }

        /// <summary>
        /// Builds the hover text: name and date, scheduled times with ScheduledHours, then either a
        /// list of assignments (when this control hides names) or only the warning flags, then a
        /// note for a sister control. Any exception returns false and leaves the text that was set
        /// earlier.
        /// </summary>
        private bool SetupToolTip()
        {
            try
            {
                // Placeholders {3} and {4} are the shift name and date, {0}-{1} the scheduled
                // times and {2} the hours to two decimals; lines are separated with "\n\r".
                string fmt = "{3} - {4}\n\r" +
                            "{0} - {1}  [{2:F2} " + SchedulingLocalization.s_Hours + "]\n\r\n\r";

                string s = String.Format(fmt,
                    DateTime.Today.Add(mShift.StartTime).ToString("HH:mm"),
                    DateTime.Today.Add(mShift.EndTime).ToString("HH:mm"),
                    this.ScheduledHours,
                    mShift.Name,
                    mStartDate.ToShortDateString());

                bool hasUnassignedShifts = false;
                bool hasTentativeShifts = false;
                bool hasTempAssignments = false;

                // The sister control that does not draw names shows its non-cancelled actual
                // shifts here, as "assignment: employee", with "temp" when the shift has no
                // Assignment.
                if (!mDrawAssignments)
                {
                    s += SchedulingLocalization.s_ActualShifts + "\n\r";

                    foreach (ActualShift actualShift in mShift.ActualShifts)
                    {
                        if (actualShift.Cancelled == false)
                        {
                            // This filter uses StartDate, while DoPaint and ComputeMinHeight
                            // filter on OrigStart.
                            if (actualShift.StartDate.Date == this.mStartDate.Date)
                            {
                                s += "    ";
                                if (actualShift.Assignment != null)
                                    s += $"{actualShift.Assignment.Name}: ";
                                else
                                {
                                    s += "temp: ";
                                    hasTempAssignments = true;
                                }

                                // A row counts as staffed only when Assigned is true and an
                                // Employee is present; any other case is reported as unassigned.
                                if (actualShift.Assigned && actualShift.Employee != null)
                                {
                                    s += actualShift.Employee.NameFL;

                                    if (actualShift.Tentative)
                                        hasTentativeShifts = true;

                                }
                                else
                                {
                                    s += SchedulingLocalization.s_Unassigned;
                                    hasUnassignedShifts = true;
                                }
                                s += "\n\r";
                            }
                        }
                    }
                }
                else
                {
                    // When names are drawn on the box, only the flags are collected;
                    // hasTempAssignments stays false in this branch.
                    foreach (ActualShift actualShift in mShift.ActualShifts)
                    {
                        if (actualShift.Cancelled == false)
                        {
                            if (actualShift.StartDate.Date == this.mStartDate.Date)
                            {
                                if (actualShift.Assigned && actualShift.Employee != null)
                                {
                                    if (actualShift.Tentative)
                                        hasTentativeShifts = true;
                                }
                                else
                                {
                                    hasUnassignedShifts = true;
                                }
                            }
                        }
                    }
                }

                // Warnings are added in a fixed order, and the "no errors" line appears only when
                // all three flags are false.
                if (hasTempAssignments)
                    s += "*** " + SchedulingLocalization.s_HasTempAssignments + " * **\n\r";

                if (hasTentativeShifts)
                    s += "*** " + SchedulingLocalization.s_HasTentShifts + " ***\n\r";

                if(hasUnassignedShifts)
                    s += "*** " + SchedulingLocalization.s_HasUnassignedShifts + " * **\n\r";

                if (!hasUnassignedShifts && !hasTentativeShifts && !hasTempAssignments)
                    s += "  " + SchedulingLocalization.s_NoErrorsFound + "\n\r";

                // Tells the user that the other half of this shift is on the neighbouring day's
                // control.
                if (this.mSisterControlType == ESisterControl.eOlder)
                    s += "\n\r*** " + SchedulingLocalization.s_ShiftPrevDay + " * **";

                else if (mSisterControlType == ESisterControl.eYounger)
                    s += "\n\r*** " + SchedulingLocalization.s_ShiftNextDay + " * **";

                mToolTip.SetToolTip(this, s);

                return true;

            }
            catch
            {
                // Lets mToolTip_Popup cancel the popup when the text could not be built.
                return false;
            }
        }

        public Shift Shift
		{
			get { return mShift; }
		}
		public ActualShift ActualShift
		{
			get { return mSelectedActualShift; }
		}

        public DateTime StartDate
        {
            get { return mStartDate; }
        }

        public DayOfWeek DOW
        {
            get { return mDOW; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SubColumn
        {
           set { mSubColumn = value; }
           get { return mSubColumn;  }
        }

        public TimeSpan StartTime
        {
            get { return mStartTime;  }
        }
        public TimeSpan EndTime
        {
            get { return mEndTime; }
        }

        /// <summary>
        /// Earliest start among the non-cancelled actual shifts that relate to this date, but never
        /// later than mStartTime; with no ActualShifts it returns mStartTime. Each shift gives a
        /// candidate from the first rule that matches. The candidate decides whether to move
        /// earlier, but the value stored is the shift's ScheduledStartTime.
        /// </summary>
        public TimeSpan ActualStartTime
        {
            get
            {
                TimeSpan realStart = this.StartTime;

                if (this.Shift.ActualShifts == null)
                    return realStart;

                foreach (ActualShift actualShift in this.Shift.ActualShifts)
                {
                    if (actualShift.Cancelled == false)
                    {
                        bool found = false;
                        TimeSpan start = TimeSpan.Zero;

                        // These are exact DateTime comparisons, so they match only values equal to
                        // mStartDate itself, time part included.
                        if (actualShift.ScheduledStart == this.mStartDate &&
                            actualShift.ScheduledEnd == this.mStartDate)
                        {
                            start = actualShift.ScheduledStartTime;
                            found = true;
                        }
                        else if (actualShift.OrigStart.Date == this.mStartDate.Date)
                        {
                            start = actualShift.OrigStart.TimeOfDay;
                            found = true;
                        }
                        else if (actualShift.ScheduledEnd == this.mStartDate)
                        {
                            start = actualShift.ScheduledStartTime;
                            found = true;
                        }

                        // Example: mStartTime 08:00 and a shift whose OrigStart is 07:00 on this
                        // date give a candidate of 07:00 < 08:00, so realStart becomes that
                        // shift's ScheduledStartTime.
                        if (found && start < realStart)
                            realStart = actualShift.ScheduledStartTime;
                    }
                }
                return realStart;
            }
        }

        /// <summary>
        /// Latest end among the non-cancelled actual shifts whose ScheduledStart date equals the
        /// compare date, but never earlier than mEndTime; with no ActualShifts it returns mEndTime.
        /// </summary>
        public TimeSpan ActualEndTime
        {
            get
            {
                TimeSpan realEnd = this.EndTime;

                if (this.Shift.ActualShifts == null)
                    return realEnd;

                // For the older control of a pair, shifts are taken from the day after mStartDate
                // instead.
                DateTime compare = mStartDate;
                if (this.mSisterControlType == ESisterControl.eOlder)
                    compare = compare.AddDays(1);       // sz ==> sister zone

                foreach (ActualShift actualShift in this.Shift.ActualShifts)
                {
                    if (actualShift.Cancelled == false)
                    {
                        if (actualShift.ScheduledStart.Date == compare)
                        {
                            bool found = false;
                            TimeSpan end = TimeSpan.Zero;

                            // A shift that starts and ends on this date gives its end here; the
                            // OrigStart test below can give the same value again.
                            if (actualShift.ScheduledStart.Date == this.mStartDate)
                            {
                                if (actualShift.ScheduledEnd.Date == this.mStartDate)
                                {
                                    end = actualShift.ScheduledEndTime;
                                    found = true;
                                }
                            }

                            if (actualShift.OrigStart.Date == this.mStartDate.Date)
                            {
                                end = actualShift.ScheduledEndTime;
                                found = true;
                            }
                            else if (actualShift.ScheduledEnd == this.mStartDate)
                            {
                                end = actualShift.ScheduledEndTime;
                                found = true;
                            }

                            // As in ActualStartTime, the candidate is compared and
                            // ScheduledEndTime is what gets stored.
                            if (found && end > realEnd)
                                realEnd = actualShift.ScheduledEndTime;
                        }
                    }
                }
                return realEnd;
            }
        }

        public EHighlight Highlight
        {
            get { return mHighlight; }
        }

        /// <summary>
        /// Sets or clears only the given bits. Example: mHighlight = eRollOver (1); turning
        /// eSelected on gives 3, then turning eRollOver off gives 2. Refresh repaints at once, and
        /// the sister control is repainted too because its fill also tests this control's eSelected
        /// bit.
        /// </summary>
        public void SetHighlight( EHighlight inHighlight, bool inOn )
        {
            if (inOn)
                mHighlight |= inHighlight;
            else
                mHighlight &= (~inHighlight);

            this.Refresh();

            if (this.mSisterControl != null)
                mSisterControl.Refresh();
        }

        /// <summary>
        /// Pairs two controls for a shift that crosses midnight. Both heights are measured before
        /// mDrawAssignments changes, so both still count name rows. The control needing fewer
        /// pixels per hour draws the names; for example, h1 = 12 and h2 = 20 make this control the
        /// one that draws. A tie also goes to this control. Tooltips are rebuilt because they
        /// depend on the sister type and mDrawAssignments.
        /// </summary>
        public void SetSisterControl( ShiftControl inControl )
        {
            int h1 = this.ComputeMinHeightPerHour();
            int h2 = inControl.ComputeMinHeightPerHour();

            
            mDrawAssignments = (h1 <= h2);
            inControl.mDrawAssignments = !mDrawAssignments;

            this.mSisterControl = inControl;
            this.mSisterControl.mSisterControl = this;

            this.mSisterControlType = ESisterControl.eYounger;
            inControl.mSisterControlType = ESisterControl.eOlder;

            this.SetupToolTip();
            inControl.SetupToolTip();
        }

        /// <summary>
        /// Pixel height needed to show the header and, when names are drawn, one row per actual
        /// shift on this date. Example with fonts 12 and 11 pixels high and two rows: 2 + 12 + 2 +
        /// 12 + 12 + 4 = 44.
        /// </summary>
        public int ComputeMinHeight()
        {
			int height = 2 + mShiftFont.Height;

			if( mDrawAssignments && (mShift.ActualShifts != null))
			{
				height += 2;

				foreach( ActualShift actualShift in mShift.ActualShifts )
				{
					if( this.DOW == actualShift.OrigStart.DayOfWeek )
					{
						if (this.mStartDate != actualShift.OrigStart.Date)
                            continue;

						// Each row is the name font height plus a 1-pixel gap, the same step that
						// DoPaint and the click hit test use.
						height += mNameFont.Height + 1;
					}
				}
			}

			// Leaves room for the 2-pixel inset at the top and bottom that DoPaint draws within.
			height += 4;

			return height;
        }


        /// <summary>
        /// Length of the whole shift across a sister pair. Example: the younger control's start is
        /// 22:00 and the older control's end is 06:00; the end becomes 30:00, so the result is 8
        /// hours. A control without a sister uses only its own actual times.
        /// </summary>
        public double Hours
        {
            get
            {
                TimeSpan start = ActualStartTime;
                TimeSpan end = ActualEndTime;

                switch (mSisterControlType)
                {
                    case ESisterControl.eOlder:
                        start = mSisterControl.ActualStartTime;
                        end = end.Add(new TimeSpan(1, 0, 0, 0));
                        break;

                    case ESisterControl.eYounger:
                        end = mSisterControl.ActualEndTime.Add(new TimeSpan(1, 0, 0, 0));
                        break;

                    case ESisterControl.eNone:
                        break;
                }

                return (end - start).TotalHours;
            }
        }

        /// <summary>
        /// Length of the Shift's own times, adding a day when the end is before the start: 22:00 to
        /// 06:00 gives 8 hours. Equal times give 0 here, whereas RealEnd treats them as 24 hours.
        /// </summary>
        public double ScheduledHours
        {
            get
            {
                TimeSpan start = mShift.StartTime;
                TimeSpan end = mShift.EndTime;

                if (end < start)
                    end = end.Add(new TimeSpan(1, 0, 0, 0));

                return (end - start).TotalHours;
            }
        }

        /// <summary>
        /// Pixels per actual hour needed to fit the content, rounded up and capped at 30. Example:
        /// 44 pixels over 8 hours gives ceil(5.5) = 6, while 44 over 1 hour is capped to 30. A
        /// zero-length span returns 0, and a negative span skips the division and is only capped.
        /// </summary>
        public int ComputeMinHeightPerHour()
        {
            int height = this.ComputeMinHeight();

            TimeSpan start = this.ActualStartTime;
            TimeSpan end = this.ActualEndTime;
            double hours = (end - start).TotalHours;

            if (hours > 0)
                height = (int)Math.Ceiling((double)height / hours);

            else if (hours == 0)
                return 0;

            if( height > 30 )  // Don't allow the shift to get too small.  
                height = 30;

            return height;
        }


        /// <summary>
        /// Only the base class is disposed; the static pens, brushes and fonts stay alive for the
        /// other controls until DisposeResources is called.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.contextMenu1 = new System.Windows.Forms.ContextMenuStrip();
            this.SuspendLayout();
            // 
            // ShiftControl
            // 
            this.AllowDrop = true;
            this.BackColor = System.Drawing.Color.White;
            this.ContextMenuStrip = this.contextMenu1;
            this.Name = "ShiftControl";
            this.Size = new System.Drawing.Size(64, 48);
            this.DoubleClick += new System.EventHandler(this.ShiftControl_DoubleClick);
            this.MouseLeave += new System.EventHandler(ShiftControl_MouseLeave);
            this.Paint += new System.Windows.Forms.PaintEventHandler( ShiftControl_Paint );
            this.Click += new System.EventHandler(this.ShiftControl_Click);
            this.Leave += new System.EventHandler(this.ShiftControl_Leave);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ShiftControl_DragDrop);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ShiftControl_MouseClick);
            this.Enter += new System.EventHandler(this.ShiftControl_Enter);
            this.DragLeave += new System.EventHandler(this.ShiftControl_DragLeave);
            this.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this.ShiftControl_GiveFeedback);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ShiftControl_DragEnter);
            this.MouseEnter += new System.EventHandler(this.ShiftControl_MouseEnter);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Casts the Shift's owner; the cast throws if the owner is not a Post. Used for lock
        /// checks and for permission checks.
        /// </summary>
        public Post Post
        {
            get { return (Post) mShift.Owner; }
        }

        /// <summary>
        /// Exceptions from drawing are swallowed, so a failure leaves the box partly drawn instead
        /// of breaking the paint cycle.
        /// </summary>
        private void ShiftControl_Paint( object sender, System.Windows.Forms.PaintEventArgs e )
        {
            try
            {
                DoPaint(e);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws in layers: background fill, hatched bands for time outside the schedule, the shift
        /// name, one row per actual shift on this date, the state-coloured border, and a small mark
        /// when the control has a sister.
        /// </summary>
        private void DoPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // Everything is drawn inside a 2-pixel margin on each side.
            int x = 2;
            int topY = 2;
            int y = topY;
            int w = this.Width - 4;
            int h = this.Height - 4;

            // Counts every actual shift whose OrigStart falls on this date, whatever its state;
            // zero selects the pink fill.
            int assignedShiftCount = 0;        // --> number of assigned shifts
            if (mShift.ActualShifts != null)
            {
                foreach (ActualShift actualShift in this.mShift.ActualShifts)
                {
                    if (this.mStartDate == actualShift.OrigStart.Date)
                        assignedShiftCount++;
                }
            }

            // Priority order: locked post, drag hover, selected (this control or its sister),
            // rollover, then no actual shifts. Otherwise nothing is filled and the white BackColor
            // shows.
            Brush fillBrush = null;

            if (Post.Locked(mStartDate))
                fillBrush = sLockedBrush;

            else if ((mHighlight & EHighlight.eDragDrop) != 0)
                fillBrush = sDropBrush;

            else if ((mHighlight & EHighlight.eSelected) != 0 ||
                     (mSisterControl != null && (mSisterControl.Highlight & EHighlight.eSelected) != 0))
                fillBrush = sHighlightBrush;

            else if ((mHighlight & EHighlight.eRollOver) != 0)
                fillBrush = sRolloverBrush;

            else if (assignedShiftCount == 0)       // --> no assignments
                fillBrush = sErrorBrush;

            if (fillBrush != null)
                e.Graphics.FillRectangle(fillBrush, x, topY, w, h);

            // draw the hashed box to indicate that the shift has fewer or more hours than originally scheduled
            TimeSpan start = ActualStartTime;
            TimeSpan end = ActualEndTime;
            TimeSpan dif = (end - start);
            double hours = dif.TotalHours;
            dif = (EndTime - StartTime);
            double schedHours = dif.TotalHours;
            // Example: scheduled 08:00-16:00 (8 hours), actual 07:00-16:00 (9 hours), h = 100: the
            // top band is 100 × 1/9 = 11 pixels, and y moves down 11 so the name starts below it.
            // An end past EndTime gets a band of the same kind at the bottom.
            if (hours != schedHours)
            {
                if (sHashBrush == null)
                {
                    // Created on first need and kept in the static field for all later paints.
                    sHashBrush = new HatchBrush(HatchStyle.Wave, Color.CornflowerBlue, Color.White);
                }

                if (start < StartTime)
                {
                    dif = (StartTime - start);
                    double ratio = dif.TotalHours / hours;
                    int fillH = (int)(h * ratio);
                    e.Graphics.FillRectangle(sHashBrush, x, topY, w, fillH);
                    y += fillH;
                }
                if (end > EndTime)
                {
                    dif = (end - EndTime);
                    double ratio = dif.TotalHours / hours;
                    e.Graphics.FillRectangle(sHashBrush, x, (int)(h * (1 - ratio)) + topY, w, (int)(h * ratio));
                }
            }


            // The flags below are collected from every actual shift on this date, even when no
            // name rows are drawn, so the border of a non-drawing sister still shows the state.
            bool missing = false;
            bool missingCIO = true;     // indicates whether or not the shift had a missing CIO (no poll) event
            bool hasTCCreated = false;  // --> shift w/ TCs created
            Brush brush = sNormalBrush;

            // Centred, single-line header; rectf then moves down to become the first name row.
            RectangleF rectf = new RectangleF(x, y, w, this.mShiftFont.Height);
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.Alignment = StringAlignment.Center;

            if (this.Height > this.mShiftFont.Height)
            {
                e.Graphics.DrawString(mShift.Name, this.mShiftFont, brush, rectf, format);
            }

            // This offset (2, plus any top hatch band, plus the font height, plus 2) is repeated
            // in ShiftControl_MouseClick; the two must agree for clicks to hit the right row.
            rectf.Y += mShiftFont.Height + 2;

            if (this.mShift.ActualShifts != null)
            {
                Employee selectedEmployee = this.SelectedEmployee;

                foreach (ActualShift actualShift in this.mShift.ActualShifts)
                {
                    if (mStartDate == actualShift.OrigStart.Date)
                    {
                        if (actualShift.Assigned == false && actualShift.Cancelled == false)
                            missing = true;

                        if (actualShift.Cancelled == false && actualShift.Assigned == true)
                        {
                            if (actualShift.HasActualStart == false || actualShift.HasActualEnd == false)
                            {
                                // An assigned shift that is still missing an actual start or end
                                // counts as past when its scheduled end is before today's
                                // midnight; otherwise it clears missingCIO.
                                if (actualShift.ScheduledEnd < DateTime.Today)
                                    hasTCCreated = true;

                                else
                                    missingCIO = false;
                            }
                        }

                        // Text colour priority: cancelled, cleared, unassigned, tentative, then
                        // supervisor, male-only and female-only assignments. For example, a
                        // cancelled tentative row is grey.
                        if (mDrawAssignments)
                        {
                            Brush lbrush = brush;

                            if (actualShift.Cancelled)
                                lbrush = sCancelledBrush;

                            else if (actualShift.Cleared)
                                lbrush = sClearedBrush;

                            else if (actualShift.Assigned == false)
                                lbrush = sUnassignedBrush;

                            else if (actualShift.Tentative)
                                lbrush = sTentativeBrush;

                            else if (actualShift.Assignment != null && actualShift.Assignment.Supervisor)
                                lbrush = sSupervisorBrush;

                            else if (actualShift.Assignment != null && actualShift.Assignment.MaleOnly)
                                lbrush = sMaleBrush;

                            else if (actualShift.Assignment != null && actualShift.Assignment.FemaleOnly)
                                lbrush = sFemaleBrush;

                            if (lbrush == null)
                                return;

                            rectf.Height = this.mNameFont.Height;

                            // Row background: green for the selected employee; pink for a temp row
                            // (no Assignment) with time-clock punches at both ends, or at one end
                            // with none at the other; tan for a cancelled row that has an
                            // Assignment.
                            if (actualShift.Cancelled == false && actualShift.Assigned && actualShift.Employee != null)
                            {
                                if (actualShift.Employee == selectedEmployee)
                                    e.Graphics.FillRectangle(sEmployeeBrush, rectf);
                                else if (actualShift.Assignment == null)
                                {
                                    bool start_isTC = ActualShift.IsTimeClock(actualShift.ClockType_Start);
                                    bool end_isTC = ActualShift.IsTimeClock(actualShift.ClockType_End);

                                    if ((start_isTC && end_isTC) || (start_isTC && actualShift.ClockType_End == ActualShift.EClockType.eNone) || (end_isTC && actualShift.ClockType_Start == ActualShift.EClockType.eNone))
                                        e.Graphics.FillRectangle(sTCCreatedBrush, rectf);
                                }
                            }
                            else if( actualShift.Assignment != null && actualShift.Cancelled  )
                                e.Graphics.FillRectangle(sACancelledBrush, rectf);

                            // Virtual-shift rows use the italic font.
                            Font drawFont = actualShift.IsVirtualShift ? this.mNameVSFont : this.mNameFont;

                            // Unassigned rows show the assignment in angle brackets, with an M or
                            // F prefix for gender-restricted assignments and "@" when it was
                            // bypassed. Assigned rows with no Employee show the unknown-employee
                            // text, and staffed rows show NameLF, with "*" in front when
                            // DuplicatePA is set.
                            if (actualShift.Cancelled)
                                e.Graphics.DrawString("<cancelled>", drawFont, lbrush, rectf);

                            else if (actualShift.Employee == null || !(actualShift.Assigned))
                            {
                                if (actualShift.Assignment != null)
                                {
                                    string bypassed = "";
                                    if(actualShift.BypassedAssignment)
                                        bypassed = "@";

                                    if (actualShift.Assignment.MaleOnly == true)
                                        e.Graphics.DrawString(bypassed + "<M " + actualShift.Assignment.Name + ">", drawFont, lbrush, rectf);

                                    else if (actualShift.Assignment.FemaleOnly == true)
                                        e.Graphics.DrawString(bypassed + "<F " + actualShift.Assignment.Name + ">", drawFont, lbrush, rectf);

                                    else
                                        e.Graphics.DrawString(bypassed + "<" + actualShift.Assignment.Name + ">", drawFont, lbrush, rectf);
                                }
                                else if (actualShift.Assigned )
                                {
                                    e.Graphics.DrawString(SchedulingLocalization.s_UnkEmp, drawFont, lbrush, rectf);
                                }
                                else
                                {
                                    e.Graphics.DrawString(SchedulingLocalization.s_Unassigned, drawFont, lbrush, rectf);
                                }
                            }
                            else
                            {
                                if (actualShift.DuplicatePA)
                                    e.Graphics.DrawString("*" + actualShift.Employee.NameLF, drawFont, lbrush, rectf);

                                else
                                    e.Graphics.DrawString(actualShift.Employee.NameLF, drawFont, lbrush, rectf);
                            }

                            rectf.Y += mNameFont.Height + 1;
                        }
                    }
                }
            }

            // Border priority: red if any live row is unassigned, orange if a past assigned row
            // lacks punches, blue when no assigned row is still waiting for punches, and green
            // otherwise.
            Pen pen = null;

            if (missing)
                pen = sUnassignedPen;

            else if (hasTCCreated)
                pen = sMissingCIOPen;
            else if (missingCIO)
                pen = sCompletePen;
            else
                pen = sNormalPen;

            if (pen == null)
                return;

            e.Graphics.DrawRectangle(pen, x, topY, w, h);

            // Two short lines form a small mark: bottom-right stepping down on the younger
            // control, top-left stepping up on the older one. Example: w = 60 and h = 44 give
            // lines at (55..58, 39) and (56..57, 40).
            if (mSisterControlType != ESisterControl.eNone)
            {
                int move = 0;

                switch (mSisterControlType)
                {
                    case ESisterControl.eYounger:
                        x = w - 5;
                        y = h - 5;
                        move = 1;
                        break;

                    case ESisterControl.eOlder:
                        x = 5;
                        y = 7;
                        move = -1;
                        break;
                }

                e.Graphics.DrawLine(pen, x, y, x + 3, y);
                x++;
                y += move;
                e.Graphics.DrawLine(pen, x, y, x + 1, y);
            }
        }


        private void ShiftControl_Enter( object sender, System.EventArgs e )
        {

        }

        private void ShiftControl_Leave( object sender, System.EventArgs e )
        {

        }

        /// <summary>
        /// Selection is handled by the ScheduleControl, which receives this control.
        /// </summary>
        private void ShiftControl_Click( object sender, System.EventArgs e )
        {
            mScheduleControl.Select( this );
        }

        private void ShiftControl_MouseEnter( object sender, System.EventArgs e )
        {
            // Rollover is routed through the ScheduleControl with the Shift instead of this
            // control, so the owner decides which controls light up.
            mScheduleControl.SetHighlight( mShift, EHighlight.eRollOver, true );
        }

        private void ShiftControl_MouseLeave( object sender, System.EventArgs e )
        {
            mScheduleControl.SetHighlight( mShift, EHighlight.eRollOver, false );
        }

		/// <summary>
		/// Opens the actual-shift editor for this shift and date; anything but Cancel reports the
		/// Shift as changed so the form can refresh.
		/// </summary>
		private void ShiftControl_DoubleClick( object sender, System.EventArgs e )
		{
			EditActualShifts edit_dialog = new EditActualShifts( mScheduleControl.ConnMgr, mShift, this.StartDate, mScheduleControl.SchedulesForm.PermRecords );

            if (edit_dialog.ShowDialog() == DialogResult.Cancel)
                return;

			mScheduleControl.SchedulesForm.ElementChanged( mShift );
		}

        /// <summary>
        /// Drops on a locked post are ignored. Otherwise the drop highlight is cleared before the
        /// assignment, and the day of week is converted with HQ.Shift.Convert for DoAssignEmployee.
        /// </summary>
        private void ShiftControl_DragDrop( object sender, System.Windows.Forms.DragEventArgs e )
        {
            if (this.Post.Locked(this.mStartDate))
                return;

            this.SetHighlight( EHighlight.eDragDrop, false );

            // GetData returns null when the drag carries no Employee, which ends the drop here.
            Employee emp = (Employee) e.Data.GetData( typeof( Employee ) );

            if( emp == null )
                return;

            mScheduleControl.SchedulesForm.DoAssignEmployee( emp, this.Shift, mStartDate, HQ.Shift.Convert(DOW) );

        }

        private void ShiftControl_GiveFeedback( object sender, System.Windows.Forms.GiveFeedbackEventArgs e )
        {
            if (this.Post.Locked(this.mStartDate))
                return;

            // Repaints during a drag so the drop highlight stays visible.
            this.Refresh();
        }

        /// <summary>
        /// Only Employee data is accepted, as a copy; for any other payload the effect is left
        /// unchanged and no highlight is set.
        /// </summary>
        private void ShiftControl_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (this.Post.Locked(this.mStartDate))
                return;

            if (e.Data.GetDataPresent(typeof(Employee)))
            {
                e.Effect = DragDropEffects.Copy;
                SetHighlight(EHighlight.eDragDrop, true);
            }
        }

        private void ShiftControl_DragLeave( object sender, System.EventArgs e )
        {
            if (this.Post.Locked(this.mStartDate))
                return;

            SetHighlight( EHighlight.eDragDrop, false );
        }

        /// <summary>
        /// Linear search by Key using ==; returns null when the shift is no longer in the list.
        /// </summary>
        protected ActualShift GetActualShift( PrimaryKey inKey )
        {
            foreach( ActualShift actualShift in mShift.ActualShifts )
            {
                if( actualShift.Key == inKey )
                    return actualShift;
            }
            return null;
        }


        /// <summary>
        /// Opens the shift editor by key; this is the only menu action still offered when the post
        /// is locked.
        /// </summary>
        private void EditShiftHandler(object sender, System.EventArgs e)
        {
            EditShift edit_dialog = new EditShift(mScheduleControl.ConnMgr, mShift.Key);

            if (edit_dialog.ShowDialog() == DialogResult.Cancel)
                return;

            mScheduleControl.SchedulesForm.ElementChanged(mShift);
        }




        /// <summary>
        /// A menu item with a null Object means "cancel all"; otherwise its ActualShift is
        /// cancelled or restored depending on its current state. The edit-permission check and a
        /// Yes/No confirmation both come before any change.
        /// </summary>
        protected void CancelHandler(object inSender, System.EventArgs e)
        {
            ObjectMenuItem item = inSender as ObjectMenuItem;

            if (item == null)
                return;

            if (!mScheduleControl.SchedulesForm.CheckEditPerms((Post)mShift.Owner, this.mStartDate, SchedulingLocalization.s_CannotCancelAssignment))
                return;

            if (item.Object == null) // Cancel all
            {
                if (MessageBox.Show(SchedulingLocalization.s_CancelShiftConf, SchedulingLocalization.s_CancelShiftConfTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;

                foreach (ActualShift actualShift in mShift.ActualShifts)
                {
                    // Cancel-all matches by day of week only, not by the exact date.
                    if (this.DOW == actualShift.OrigStart.DayOfWeek)
                        actualShift.Cancel(mScheduleControl.ConnMgr);
                }
                mScheduleControl.SchedulesForm.ElementChanged(mShift.ActualShifts);
            }

            else
            {       // cancell / restore one assignment only
                ActualShift actualShift = item.Object as ActualShift;

                if( actualShift == null )
                    return;

                if (MessageBox.Show(actualShift.Cancelled ? SchedulingLocalization.s_RestoreAssignmentConf : SchedulingLocalization.s_CancelAssignmentConf, 
                                                            SchedulingLocalization.s_CancOrRestoreTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;


                // The scroll offset is saved and AutoScroll turned off around the change and
                // ElementChanged, then restored, so the view returns to the same place.
                Point apos = mScheduleControl.AutoScrollPosition;
                mScheduleControl.AutoScroll = false;

                if (actualShift.Cancelled)
                    actualShift.Restore(mScheduleControl.ConnMgr);

                else
                    actualShift.Cancel(mScheduleControl.ConnMgr);

                mScheduleControl.SchedulesForm.ElementChanged(actualShift);
                mScheduleControl.AutoScroll = true;
                mScheduleControl.AutoScrollPosition = apos;
            }
        }



        /// <summary>
        /// The menu item carries only the PrimaryKey; the actual shift is looked up after the
        /// confirmation and skipped if it is no longer present.
        /// </summary>
        protected void ConfirmHandler(object inSender, System.EventArgs e)
        {
            PKMenuItem item = inSender as PKMenuItem;

            if (item == null)
                return;

            if (!mScheduleControl.SchedulesForm.CheckEditPerms((Post)mShift.Owner, this.mStartDate, SchedulingLocalization.s_CannotConfAssignment))
                return;

            if (MessageBox.Show(SchedulingLocalization.s_ConfirmAssignmentConf, SchedulingLocalization.s_ConfirmAssignmentConfTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;


            ActualShift actualShift = GetActualShift(item.Key);

            if (actualShift == null)
                return;

            Point apos = mScheduleControl.AutoScrollPosition;
            mScheduleControl.AutoScroll = false;

            actualShift.Confirm(mScheduleControl.ConnMgr);
            mScheduleControl.SchedulesForm.ElementChanged(actualShift);

            mScheduleControl.AutoScroll = true;
            mScheduleControl.AutoScrollPosition = apos;
        }

        /// <summary>
        /// A null Object means "clear all": a single AssignmentChange dialog supplies the reason
        /// and comment used for every assigned shift with this day of week. A single clear is
        /// skipped if the shift is no longer assigned, and its dialog is seeded with its OrigStart
        /// and Tentative state.
        /// </summary>
        protected void ClearHandler(object inSender, System.EventArgs e)
        {
            var item = inSender as ObjectMenuItem<ActualShift>;

            if (item == null)
                return;

            if (!mScheduleControl.SchedulesForm.CheckEditPerms(this.mShift.GetAncestor<Post>(), mStartDate, SchedulingLocalization.s_CannotClearAssignment))
                return;


            if (item.Object == null)    // clear all.
            {
                AssignmentChange assignment_change = new AssignmentChange(mConnMgr, null, null);
                assignment_change.DefaultReasons(DateTime.MaxValue, false);

                if (assignment_change.ShowDialog() == DialogResult.Cancel)
                    return;

                foreach (ActualShift actualShift in mShift.ActualShifts)
                {
                    if (this.DOW == actualShift.OrigStart.DayOfWeek && actualShift.Assigned)
                    {
                        actualShift.Clear(mScheduleControl.ConnMgr, assignment_change.Reason, assignment_change.Comment);
                    }
                }

                mScheduleControl.SchedulesForm.ElementChanged(mShift.ActualShifts);
            }

            else
            {   // clear just one assignment

                ActualShift actualShift = item.Object;

                if (actualShift == null)
                    return;

                if( !actualShift.Assigned )
                    return;

                AssignmentChange assignment_change = new AssignmentChange(mConnMgr, actualShift, null);
                assignment_change.DefaultReasons(actualShift.OrigStart, actualShift.Tentative);

                if (assignment_change.ShowDialog() == DialogResult.Cancel)
                    return;

                Point apos = mScheduleControl.AutoScrollPosition;
                mScheduleControl.AutoScroll = false;

                actualShift.Clear(mScheduleControl.ConnMgr, assignment_change.Reason, assignment_change.Comment);
         
                mScheduleControl.SchedulesForm.ElementChanged(actualShift);

                mScheduleControl.AutoScroll = true;
                mScheduleControl.AutoScrollPosition = apos;
                
            }
        }

        /// <summary>
        /// The menu item holds the temp shift to move the employee from (Object) and the open
        /// assignment to receive them (Object2); both shifts are reported as changed.
        /// </summary>
        protected void TransferHandler(object inSender, System.EventArgs e)
        {
            var item = inSender as ObjectMenuItem2;

            if (item == null)
                return;

            if (item.Object == null || item.Object2 == null )
                return;

            ActualShift fromShift = (ActualShift) item.Object;
            ActualShift recvrShift = (ActualShift) item.Object2;

            if (fromShift == null || recvrShift == null)
                return;

            if (MessageBox.Show(SchedulingLocalization.s_TransferAssignmentConf, SchedulingLocalization.s_TransferAssignmentConfTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            Point apos = mScheduleControl.AutoScrollPosition;
            mScheduleControl.AutoScroll = false;
            fromShift.Transfer(mScheduleControl.ConnMgr, recvrShift);

            mScheduleControl.SchedulesForm.ElementChanged(fromShift);
            mScheduleControl.SchedulesForm.ElementChanged(recvrShift);

            mScheduleControl.AutoScroll = true;
            mScheduleControl.AutoScrollPosition = apos;
        }

        /// <summary>
        /// Rebuilt on every open. Order: Edit, then (unless locked) Confirm items for tentative
        /// rows, Clear items, Cancel/Restore items, and Transfer items, with separators between
        /// groups. addedClear is reused across the groups to mean "the previous group added
        /// something, so add a separator".
        /// </summary>
        private void contextMenu1_Popup( object sender, System.EventArgs e )
        {
            this.contextMenu1.Items.Clear();

            this.contextMenu1.Items.Add( SchedulingLocalization.s_EditShift, null, new System.EventHandler( this.EditShiftHandler ) );

            if (this.Post.Locked(this.mStartDate))
                return;


            this.contextMenu1.Items.Add( "-" );

            // create a Confirm Menu item for each tentative shift  
            bool addedClear = false;

            // One Confirm item for each tentative actual shift on this date, whether or not it has
            // an employee.
            foreach( ActualShift actualShift in mShift.ActualShifts )
            {
                if (actualShift.Tentative && this.DOW == actualShift.OrigStart.DayOfWeek)
                {
                    if (this.mStartDate != actualShift.OrigStart.Date)
                        continue;

                    string aname = actualShift.Assignment == null ? SchedulingLocalization.s_TempAssignment : actualShift.Assignment.Name;
                    string ename = actualShift.Employee == null ? SchedulingLocalization.s_Unassigned : actualShift.Employee.NameLF;

                    this.contextMenu1.Items.Add( new PKMenuItem( actualShift.Key, 
                                                                $"{SchedulingLocalization.s_Confirm} {aname} - {ename}",
                                                                new System.EventHandler( this.ConfirmHandler ) ) );
                    addedClear = true;
                }
            }
            if (addedClear)
                this.contextMenu1.Items.Add("-");

            // create a Clear all menu item.
            foreach (ActualShift actualShift in mShift.ActualShifts)
            {
                if (actualShift.Assigned && !actualShift.Cancelled && this.DOW == actualShift.OrigStart.DayOfWeek)
                {
                    if (this.mStartDate != actualShift.OrigStart.Date)
                        continue;

                    string aname = actualShift.Assignment == null ? SchedulingLocalization.s_TempAssignment : actualShift.Assignment.Name;
                    string ename = actualShift.Employee == null || actualShift.Assigned == false ? SchedulingLocalization.s_Unassigned : actualShift.Employee.NameLF;

                    // addedClear is already true after any Confirm item, so the Clear-all item is
                    // added only when no Confirm item was added, and only before the first Clear
                    // item.
                    if (!addedClear) // add first clear all menu item.
                    {
                        this.contextMenu1.Items.Add(new ObjectMenuItem<ActualShift>(null, 
                                                                                SchedulingLocalization.s_ClearAllAssignments,
                                                            new System.EventHandler(this.ClearHandler)));
                    }
                    // create a Clear Menu item for each assigned shift   
                    this.contextMenu1.Items.Add( new ObjectMenuItem<ActualShift>((ActualShift)actualShift, 
                                                                                    $"{SchedulingLocalization.s_Clear} {aname} - {ename}",
                                                                                    new System.EventHandler(this.ClearHandler) ) );
                    addedClear = true;
                }
            }
            if (addedClear)
                this.contextMenu1.Items.Add("-");

            // Cancel-all is offered whenever the post is not locked, even with no actual shifts on
            // this date.
            this.contextMenu1.Items.Add(new ObjectMenuItem(null, SchedulingLocalization.s_CancelAllAssignments, new System.EventHandler(this.CancelHandler)));


            foreach (ActualShift actualShift in mShift.ActualShifts)
            {
                if (this.DOW == actualShift.OrigStart.DayOfWeek)
                {
                    if (this.mStartDate != actualShift.OrigStart.Date)
                        continue;

                    string aname = actualShift.Assignment == null ? SchedulingLocalization.s_TempAssignment : actualShift.Assignment.Name;
                    string ename = actualShift.Assigned == false || actualShift.Employee == null || actualShift.Assigned == false ? SchedulingLocalization.s_Unassigned : actualShift.Employee.NameLF;
                    // Cancelled rows offer Restore, all others Cancel; CancelHandler makes the
                    // same choice when the item is used.
                    string cancResRef = actualShift.Cancelled == true ? SchedulingLocalization.s_Restore : SchedulingLocalization.s_Cancel;

                    this.contextMenu1.Items.Add(new ObjectMenuItem(actualShift, 
                                                                $"{cancResRef} {aname} - {ename}",        
                                                                new System.EventHandler(this.CancelHandler)));
                    addedClear = true;
                }
            }

            // The separator is remembered so it can be removed if no Transfer item follows it.
            ToolStripItem sep = null;
            if (addedClear)
                sep = this.contextMenu1.Items.Add("-");

            addedClear = false;
            foreach (ActualShift fromActualShift in mShift.ActualShifts)
            {
                // Sources are staffed temp rows (no Assignment, not cancelled); receivers are
                // open, non-cancelled rows with an Assignment whose gender rule the employee
                // meets. One item is added per pair: one temp employee and two open assignments
                // give two items.
                if (this.DOW == fromActualShift.OrigStart.DayOfWeek && this.mStartDate == fromActualShift.OrigStart.Date &&
                    fromActualShift.Assignment == null && !fromActualShift.Cancelled &&
                    fromActualShift.Assigned && fromActualShift.Employee != null)
                {
                    string toAssignmentName = "";
                    string employeeName = fromActualShift.Employee.NameFL;
                    string transfer = SchedulingLocalization.s_Transfer;

                    foreach (ActualShift recvrActualShift in mShift.ActualShifts)
                    {
                        if (this.DOW == recvrActualShift.OrigStart.DayOfWeek && this.mStartDate == recvrActualShift.OrigStart.Date &&
                            !recvrActualShift.Cancelled && !recvrActualShift.Assigned &&
                            recvrActualShift.Assignment != null &&
                            !(recvrActualShift.Assignment.FemaleOnly && fromActualShift.Employee.Male) &&
                            !(recvrActualShift.Assignment.MaleOnly && fromActualShift.Employee.Female))
                        {
                            toAssignmentName = recvrActualShift.Assignment.Name;

                            this.contextMenu1.Items.Add(new ObjectMenuItem2(fromActualShift, recvrActualShift, 
                                                                            $"{transfer} {employeeName} to {toAssignmentName}",
                                                                            new System.EventHandler(this.TransferHandler)));
                            addedClear = true;
                        }
                    }
                }
            }
            // Removes the trailing separator when no Transfer items were added.
            if (!addedClear && sep != null)
                this.contextMenu1.Items.Remove(sep);

        }

        public Employee SelectedEmployee
        {
            get { return mScheduleControl.SelectedEmployee; }
        }

        /// <summary>
        /// Sets eSelEmployee when any assigned actual shift on this date belongs to the given
        /// employee (compared with ==); otherwise clears the bit only if it was set. SetHighlight
        /// already refreshes, so the extra Refresh repaints a second time.
        /// </summary>
        public void SelectedEmployeeChanged( Employee inEmployee )
        {
            foreach (ActualShift actualShift in this.mShift.ActualShifts)
            {
                if (this.mStartDate != actualShift.OrigStart.Date)
                    continue;

                if (actualShift.Assigned && actualShift.Employee != null && actualShift.Employee == inEmployee)
                {
                    this.SetHighlight(EHighlight.eSelEmployee, true );
                    this.Refresh();
                    return;
                }
            }
            if ((mHighlight & EHighlight.eSelEmployee) != 0)
            {
                this.SetHighlight(EHighlight.eSelEmployee, false );
                this.Refresh();
            }
         }


        /// <summary>
        /// Maps a left click to a name row using the same layout as DoPaint: top margin, any top
        /// hatch band, header, then rows of name font height + 1. Clicking an assigned,
        /// non-cancelled row selects it and, if its employee differs from the current one, makes
        /// that employee the form's selected employee.
        /// </summary>
        private void ShiftControl_MouseClick( object sender, System.Windows.Forms.MouseEventArgs e )
        {
            if (e.Button != MouseButtons.Left)
                return;

            if (this.mShift.ActualShifts == null)
                return;

            if (mDrawAssignments == false)
                return;

            int y = 2;
            TimeSpan start = this.ActualStartTime;
            TimeSpan end = this.ActualEndTime;

            TimeSpan dif = (end - start);
            double hours = dif.TotalHours;

            dif = (EndTime - StartTime);
            double schedHours = dif.TotalHours;

            if ((hours != schedHours) && start < StartTime)
            {
                int boxHeight = this.Height - 4;
                dif = (StartTime - start);
                double ratio = dif.TotalHours / hours;
                int fillH = (int)(boxHeight * ratio);
                y += fillH;
            }

            // Cleared before the header test, so a click on the header deselects; the earlier
            // returns leave the old selection in place.
            this.mSelectedActualShift = null;
            y += mShiftFont.Height + 2;

            if (e.Y < y)
                return;

            foreach (ActualShift actualShift in this.mShift.ActualShifts)
            {
                // Rows are counted over every actual shift on this date, including cancelled ones,
                // so the index matches the drawn order.
                if (this.mStartDate == actualShift.OrigStart.Date)
                {
                    int h = mNameFont.Height + 1;

                    // Both bounds are inclusive, so a pixel on a row boundary goes to the upper
                    // row.
                    if (e.Y >= y && e.Y <= (y + h))
                    {
                        if (!actualShift.Assigned)
                            return;

                        else if (actualShift.Cancelled)
                            return;

                        else
                        {
                            mSelectedActualShift = actualShift;

                            if (actualShift.Employee == null)
                                return;

                            else if (actualShift.Employee == SelectedEmployee)
                                return;

                            else
                                mScheduleControl.SchedulesForm.SelectedEmployee = actualShift.Employee;
                        }
                        return;
                    }

                    y += h;
                }
            }
        }

        /// <summary>
        /// Rebuilds the text just before the tooltip shows, and cancels the popup if SetupToolTip
        /// fails.
        /// </summary>
        private void mToolTip_Popup( object sender, System.Windows.Forms.PopupEventArgs e )
        {
            if( SetupToolTip() == false )
                e.Cancel = true;

        }

    }
}
