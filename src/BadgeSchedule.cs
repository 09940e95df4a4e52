using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// The badge appointment calendar of the badging window: a time ruler and one BadgeSchDay
    /// column per date from StartDate to EndDate, each holding the badge_schedule rows that start
    /// on its date between StartTime and EndTime. Changed rows are read again every minute.
    /// </summary>
    public class BadgeSchedule : UserControl
    {
        public delegate void ScheduleDatesChangedType();

        /// <summary>
        /// Raised after the date or hour range changed.
        /// </summary>
        public event ScheduleDatesChangedType ScheduleDatesChanged;

        private const int cRulerWidth = 45;
        private const int cMinDayWidth = 110;

        private ConnMgr mConnMgr;
        private PrimaryKey mDivision;
        private List<BadgeSchDay> mDays = new List<BadgeSchDay>();
        private DateTime mLastMod = DateTime.MinValue;     // rows changed at or after this are read again
        private int mPauseCount;
        private System.Windows.Forms.Timer mTimer;

        public BadgeSchedule()
        {
            AutoScroll = true;
            DoubleBuffered = true;
            StartDate = DateTime.Today;
            EndDate = DateTime.Today.AddDays(6);
            StartTime = new TimeSpan(8, 0, 0);
            EndTime = new TimeSpan(17, 0, 0);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime StartDate { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DateTime EndDate { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TimeSpan StartTime { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TimeSpan EndTime { get; private set; }

        /// <summary>
        /// The length of one slot of the ruler; appointments snap to it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TimeSpan TimeDiv { get; } = new TimeSpan(0, 15, 0);

        /// <summary>
        /// The height of one slot in pixels.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TimeSpacing { get; } = 20;

        /// <summary>
        /// The division whose appointments are shown (null: all); setting it reloads them.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PrimaryKey Division
        {
            get { return mDivision; }
            set
            {
                mDivision = value;
                Reload();
            }
        }

        /// <summary>
        /// Reads the range kept by BadgeSchOptions (period in days, first and last hour), shows it
        /// from today on and starts the refresh.
        /// </summary>
        public void Init(ConnMgr inConnMgr)
        {
            mConnMgr = inConnMgr;

            int period;
            TimeSpan startTime, endTime;
            if (!int.TryParse(mConnMgr.ReadLocalSetting("BadgeSch_Period", "6"), out period) || period < 0)
            {
                period = 6;
            }
            if (!TimeSpan.TryParse(mConnMgr.ReadLocalSetting("BadgeSch_StartTime", StartTime.ToString()), out startTime))
            {
                startTime = StartTime;
            }
            if (!TimeSpan.TryParse(mConnMgr.ReadLocalSetting("BadgeSch_EndTime", EndTime.ToString()), out endTime))
            {
                endTime = EndTime;
            }

            Set(DateTime.Today, DateTime.Today.AddDays(period), startTime, endTime);

            mTimer = new System.Windows.Forms.Timer();
            mTimer.Interval = 60 * 1000;
            mTimer.Tick += (sender, e) => UpdateNow();
            mTimer.Start();
        }

        /// <summary>
        /// Shows the dates from inStart to inEnd (both included) and the hours from inStartTime to
        /// inEndTime. An end before the start is moved to the start.
        /// </summary>
        public void Set(DateTime inStart, DateTime inEnd, TimeSpan inStartTime, TimeSpan inEndTime)
        {
            StartDate = inStart.Date;
            EndDate = inEnd.Date < StartDate ? StartDate : inEnd.Date;
            StartTime = inStartTime;
            EndTime = inEndTime <= inStartTime ? inStartTime.Add(TimeDiv) : inEndTime;

            Reload();
            ScheduleDatesChanged?.Invoke();
        }

        /// <summary>
        /// Stops reading changes, e.g. while a dropped appointment is written and shown.
        /// </summary>
        public void PauseUpdates()
        {
            mPauseCount++;
        }

        /// <summary>
        /// Ends a PauseUpdates and reads what changed meanwhile.
        /// </summary>
        public void ResumeUpdates()
        {
            if (mPauseCount > 0)
            {
                mPauseCount--;
            }
            UpdateNow();
        }

        /// <summary>
        /// Reads the appointments of the range changed since the last read and hands each to every
        /// day: the day of its date adds or updates it, a day that shows it under an older date
        /// drops it.
        /// </summary>
        public void UpdateNow()
        {
            if (mConnMgr == null || mPauseCount > 0 || mDays.Count == 0)
            {
                return;
            }

            string sql = "SELECT badge_schedule.*, clients.Prefix AS ClientPrefix, clients.Name AS ClientName FROM badge_schedule "
                + "LEFT JOIN clients ON badge_schedule.OwnerKey=clients.PK_Index "
                + "WHERE badge_schedule.ApptStart>=@Start AND badge_schedule.ApptStart<@End AND badge_schedule.PK_Modified>=@LastMod";
            if (mDivision != null)
            {
                sql += " AND badge_schedule.FK_Divisions=@FK_Divisions";
            }
            sql += " ORDER BY badge_schedule.ApptStart";

            Query query = new Query(mConnMgr, sql, "badge_schedule", false);
            query.AddInputParameter("@Start", StartDate);
            query.AddInputParameter("@End", EndDate.AddDays(1));
            query.AddInputParameter("@LastMod", mLastMod);
            if (mDivision != null)
            {
                query.AddInputParameter("@FK_Divisions", mDivision);
            }
            DataTable table = query.Run();
            query.Close();

            foreach (DataRow row in table.Rows)
            {
                foreach (BadgeSchDay day in mDays)
                {
                    day.Update(row);
                }
                DateTime modified = (DateTime)row["PK_Modified"];
                if (modified > mLastMod)
                {
                    mLastMod = modified;
                }
            }
        }

        /// <summary>
        /// Stops the refresh when the window closes.
        /// </summary>
        public void Shutdown()
        {
            if (mTimer != null)
            {
                mTimer.Stop();
                mTimer.Dispose();
                mTimer = null;
            }
        }

        /// <summary>
        /// Builds the day columns for the range anew and reads all their appointments.
        /// </summary>
        private void Reload()
        {
            if (mConnMgr == null)
            {
                return;
            }

            SuspendLayout();
            foreach (BadgeSchDay day in mDays)
            {
                Controls.Remove(day);
                day.Dispose();
            }
            mDays.Clear();
            for (DateTime date = StartDate; date <= EndDate; date = date.AddDays(1))
            {
                BadgeSchDay day = new BadgeSchDay(mConnMgr, this, date);
                mDays.Add(day);
                Controls.Add(day);
            }
            LayoutDays();
            ResumeLayout();

            mLastMod = DateTime.MinValue;
            UpdateNow();
            Invalidate();
        }

        /// <summary>
        /// Places the days side by side right of the ruler, sharing the width (at least
        /// cMinDayWidth each), and as tall as the hour range.
        /// </summary>
        private void LayoutDays()
        {
            if (mDays.Count == 0)
            {
                return;
            }

            int height = BadgeSchDay.HeaderHeight + (int)((EndTime - StartTime).TotalMinutes / TimeDiv.TotalMinutes) * TimeSpacing + 2;
            int width = Math.Max(cMinDayWidth, (ClientSize.Width - cRulerWidth) / mDays.Count);
            for (int i = 0; i < mDays.Count; i++)
            {
                mDays[i].Bounds = new Rectangle(AutoScrollPosition.X + cRulerWidth + i * width, AutoScrollPosition.Y, width, height);
                mDays[i].ResizeElements();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            LayoutDays();
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            Invalidate();
        }

        /// <summary>
        /// Draws the hour and half-hour marks of the ruler beside the days.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            int top = AutoScrollPosition.Y + BadgeSchDay.HeaderHeight;
            int slots = (int)((EndTime - StartTime).TotalMinutes / TimeDiv.TotalMinutes);
            for (int i = 0; i <= slots; i++)
            {
                TimeSpan time = StartTime.Add(TimeSpan.FromMinutes(i * TimeDiv.TotalMinutes));
                int y = top + i * TimeSpacing;
                if (time.Minutes == 0 || time.Minutes == 30)
                {
                    e.Graphics.DrawLine(Pens.Gray, 0, y, cRulerWidth - 2, y);
                    e.Graphics.DrawString(time.ToString("hhmm"), Font, Brushes.Black, 2, y + 1);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Shutdown();
            }
            base.Dispose(disposing);
        }
    }
}
