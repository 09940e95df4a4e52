/*
 * Shows one examiner's schedule for a seven-day span as seven LocationDay child controls laid side
 * by side. Start launches a VALMEMEXThread running a polling loop that loads reservations, normal
 * location entries, availability, leave, holidays and exams through async loaders, then gives each
 * resulting Entry to the days its dates cover. Per-kind pass counters throttle each load, and the
 * Update* methods reset a counter so that kind reloads on the next pass. Hovering a day expands
 * the control and pushes sibling controls below it down, and leaving it shrinks them back. Stop,
 * the parent form closing, or the main form's termination notice cancels the loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ.ExaminerLocation
{
    public class LocationWeek : UserControl
    {
        private readonly ConnMgr mConnMgr;
        /// <summary>
        /// Form whose FormClosing is hooked. It is kept so that moving the control within the same
        /// form does not subscribe the handler a second time.
        /// </summary>
        private Form mParentForm;
        /// <summary>
        /// Polling thread. Stop sets its Cancel flag, and Run sets this field back to null once its
        /// loop exits.
        /// </summary>
        private VALMEMEXThread mThread;
        private Examiner mExaminer;
        /// <summary>
        /// One LocationDay per date from mStartDate through mEndDate, in date order. These are also
        /// this control's only child controls.
        /// </summary>
        private List<LocationDay> mDays;
        private DateTime mStartDate;
        /// <summary>
        /// Six days after mStartDate, so the inclusive range covers seven calendar dates, both at
        /// midnight.
        /// </summary>
        private DateTime mEndDate;
        private bool mExpanded;
        /// <summary>
        /// Collapsed size. It is captured at construction and on every resize while not expanded,
        /// and Expand(false) restores it.
        /// </summary>
        private Size mNormalSize;
        /// <summary>
        /// Bit set read through IsVisible. Each EEntryType value n maps to bit 1 &lt;&lt; n.
        /// </summary>
        private EVisibleTypes _VisibleTypes;

        /// <summary>
        /// Delays the collapse after the mouse leaves a day. Any Expand call stops it, so moving
        /// from one day straight into its neighbour (leave, then enter) keeps the control expanded.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private System.Windows.Forms.Timer ShrinkTimer;

        private IContainer components;

        /// <summary>
        /// Each counter is the number of passes since that kind last loaded. 9999 exceeds every
        /// threshold in Run, so the first pass loads all six kinds.
        /// </summary>
        private int countNormal = 9999;
        private int countAvail = 9999;
        private int countLeave = 9999;
        private int countHoliday = 9999;
        private int countExams = 9999;
        private int countReservations = 9999;

        /// <summary>
        /// Newest PK_Modified among exam rows loaded so far. The exam query only returns rows
        /// modified after it, so after the first load only changed exams come back.
        /// </summary>
        private DateTime modExams = DateTime.MinValue;

        public LocationWeek(ConnMgr inConnMgr, Examiner inExaminer, DateTime inFirstDay)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mExaminer = inExaminer;
            mDays = new List<LocationDay>(7);
            // Taken after InitializeComponent has applied the designer size, 639x150.
            mNormalSize = this.Size;

            // Resizes of this control re-lay out the days and may update mNormalSize.
            this.SizeChanged += new EventHandler(Parent_SizeChanged);
            this.ParentChanged += new EventHandler(LocationWeek_ParentChanged);
            this.Paint += new PaintEventHandler(LocationWeek_Paint);

            // Visible hours start from server settings, defaulting to 8:00 and 17:00. UpdateDays
            // later only widens them. TimeSpan.Parse throws if the stored value cannot be parsed.
            this.StartOfDay = TimeSpan.Parse(mConnMgr.GetServerValue("Poly_StartOfDay", "8:00", false));
            this.EndOfDay = TimeSpan.Parse(mConnMgr.GetServerValue("Poly_EndOfDay", "17:00", false));

            // The time of day is dropped so that date comparisons against each day's Date in
            // UpdateDays line up.
            mStartDate = inFirstDay.Date;
            mEndDate = mStartDate.AddDays(6);

            // Needs mStartDate and mEndDate set first, because it builds one day per date between
            // them.
            CreateDays();

            MainForm.TerminationNotification += new MainForm.TerminationNotificationType(MainForm_TerminationNotification);

            ShrinkTimer = new System.Windows.Forms.Timer();
            ShrinkTimer.Interval = 10;
            ShrinkTimer.Tick += ShrinkTimer_Tick;
        }

        /// <summary>
        /// Must be called after construction for any data to load. The thread runs Run until Stop
        /// or a closing event sets Cancel.
        /// </summary>
        public void Start()
        {
            mThread = new VALMEMEXThread(Run, "Location Week", mConnMgr);
            mThread.Start();

            // Wait to give first locationdays time to load entries.
            Thread.Sleep(100);
        }

        private void ShrinkTimer_Tick(object sender, EventArgs e)
        {
            // Expand(false) stops the timer first, so each Shrink produces a single tick.
            Expand(false);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public EVisibleTypes VisibleTypes
        {
            get
            {
                return _VisibleTypes;
            }
            set
            {
                _VisibleTypes = value;
                // Each day repaints so the new filter takes effect at once.
                mDays.ForEach((LocationDay d) => { d.Invalidate(); });
            }
        }
        
        public bool IsVisible(Entry.EEntryType inType)
        {
            // The entry type's value is used as a bit position. For example, eReservation = 4
            // gives 16, which is EVisibleTypes.eReservation, so the two enums must keep matching
            // values.
            int val = 1 << (int)inType;
            return ((int)VisibleTypes & val) != 0;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Examiner Examiner
        {
            get { return mExaminer; }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TimeSpan StartOfDay { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TimeSpan EndOfDay { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsExpanded
        {
            get { return mExpanded; }
        }
        
        public void Expand()
        {
            Expand(true);
        }
        public void Shrink()
        {
            // The collapse is deferred; Expand cancels it if the mouse enters another day within
            // the interval.
            ShrinkTimer.Start();
        }

        public void Expand(bool inExpand)
        {
            ShrinkTimer.Stop();

            // Returning early on no change keeps siblings from being shifted twice.
            if (mExpanded == inExpand)
            {
                return;
            }

            mExpanded = inExpand;

            // Expanding doubles the height, so extra = normal height. Shrinking gives a negative
            // delta. For example, with a normal height of 150 and a current height of 300, extra =
            // -150 and lower siblings move up 150.
            int extra = inExpand ? mNormalSize.Height : mNormalSize.Height - this.Size.Height;    // so we can expand and contract
            if (this.Parent != null)
            {
                foreach (Control c in this.Parent.Controls)
                {
                    if (c is Control)
                    {
                        // Only controls whose top lies below this control's top are moved, by the
                        // same amount the height changes.
                        if (c.Location.Y > this.Location.Y)
                        {
                            c.Location = new Point(c.Location.X, c.Location.Y + extra);
                        }
                    }
                }
            }

            // mExpanded is already set at this point, so the SizeChanged handler this triggers
            // re-lays out the days without recording the expanded size as the normal size.
            this.Size = inExpand ? new Size(this.Width, mNormalSize.Height + extra) : mNormalSize;

            foreach (LocationDay d in mDays)
            {
                d.Invalidate();
            }
        }

        /// <summary>
        /// PositionDays gives the days the full new height. mNormalSize follows the size only while
        /// collapsed.
        /// </summary>
        private void Parent_SizeChanged(object sender, EventArgs e)
        {
            PositionDays();
            if (!mExpanded)
            {
                mNormalSize = this.Size;
            }
        }

        private void LocationWeek_ParentChanged(object sender, EventArgs e)
        {
            // The sender is this control. FindForm returns null until the control sits on a form,
            // and then nothing is hooked.
            Control c = sender as Control;
            if (c != null)
            {
                Form form = c.FindForm();
                if (form != null)
                {
                    if (mParentForm != form)
                    {
                        mParentForm = form;
                        mParentForm.FormClosing += InParentForm_FormClosing;
                    }
                }
            }
        }

        private void LocationWeek_Paint(object sender, PaintEventArgs e)
        {
            // The light gray shows through the 2-pixel gaps PositionDays leaves around the days.
            e.Graphics.FillRectangle(Brushes.LightGray, this.ClientRectangle);
        }

        public void Stop()
        {
            if (mThread != null)
            {
                // The loop sees the flag only at its next check, so a pass in progress finishes
                // first. Stop also drops any pending collapse.
                mThread.Cancel = true;
            }

            ShrinkTimer.Stop();
        }
        
        // Events -----------------------------------------------
        private void InParentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Stop();
        }
        private void MainForm_TerminationNotification()
        {
            Stop();
        }




        public void PositionDays()
        {
            // With no days, the width division below would divide by zero.
            if (mDays.Count == 0)
            {
                return;
            }

            int x = 2;
            // Each day has 2-pixel gaps between days plus 2-pixel outer margins. For Width 639 and
            // 7 days: 639 - (6*2 + 4) = 623, and 623 / 7 = 89 wide. The days start at x = 2, 93,
            // ... up to 548, so the last one ends at 637.
            int w = (this.Width - ((mDays.Count - 1) * 2 + 4)) / mDays.Count;
            int h = this.Height;

            foreach (LocationDay day in mDays)
            {
                try
                {
                    day.Size = new System.Drawing.Size(w, h);
                    day.Location = new System.Drawing.Point(x, 0);
                }
                catch { }

                x += w + 2;
            }
        }

        public void SelectEntry(Entry inEntry)
        {
            foreach (LocationDay day in mDays)
            {
                day.SelectEntry(inEntry);
            }
        }

        /// <summary>
        /// Broadcasts the selection to every LocationWeek under the same parent, this one included,
        /// so a selection is highlighted across all weeks shown together.
        /// </summary>
        public void EntrySelected(Entry inEntry)
        {
            foreach (Control o in this.Parent.Controls)
            {
                LocationWeek w = o as LocationWeek;
                if (w != null)
                {
                    w.SelectEntry(inEntry);
                }
            }
        }


        /// <summary>
        /// Opens the editor that matches the entry's kind. It returns (saved, deleted): saved is
        /// true when the dialog returned OK, and deleted is true only when an EditLocationEntry
        /// dialog returned Abort.
        /// </summary>
        public (bool, bool) EntryDoubleClicked(Entry inEntry)
        {
            Entry.EEntryType type = inEntry.EntryType;
            switch (type)
            {
                case Entry.EEntryType.eHoliday:
                    // Holidays are keyed by their group key, which the main form opens. The result
                    // is always (false, false).
                    MainForm.sMainForm.ShowGroup(inEntry.EntryKey);
                    break;

                case Entry.EEntryType.eNormal:
                case Entry.EEntryType.eReservation:
                    {
                        // A reservation is edited without an examiner; a normal entry is edited
                        // with this week's examiner.
                        EditLocationEntry e = new EditLocationEntry(mConnMgr,
                                                                    (inEntry.EntryType == Entry.EEntryType.eReservation) ? null : mExaminer,
                                                                    inEntry.EntryKey);
                        DialogResult result = e.ShowDialog(this);
                        if (result == DialogResult.Cancel)
                        {
                            return (false, false);  // false: don't bother saving
                        }

                        // Any result other than Cancel marks normal entries for reload on the next
                        // pass.
                        UpdateEntries();

                        if (result == DialogResult.Abort)       // Means it got deleted
                        {
                            // Abort means the entry was deleted, so it is removed from each day
                            // right away instead of waiting for the reload.
                            foreach (var item in mDays)
                            {
                                item.EntryDeleted(inEntry);
                            }
                        }
                        else if (result == DialogResult.OK)
                        {
                            foreach (var day in mDays)
                            {
                                day.EntryUpdated(inEntry);
                            }
                        }

                        return (result == DialogResult.OK, result == DialogResult.Abort);
                    }
                case Entry.EEntryType.eLeave:
                    {
                        // Leave is edited under the examiner's employee key, not the entry's
                        // owner.
                        EditLeave edit = new EditLeave(mConnMgr, mExaminer.EmployeeKey, inEntry.EntryKey);
                        if (edit.ShowDialog(this) == DialogResult.OK)
                        {
                            // On OK, only leave is marked for reload. Any other result falls
                            // through to (false, false).
                            UpdateLeaves();

                            return (true, false);
                        }
                    }
                    break;

                case Entry.EEntryType.eAvailability:
                    {
                        EditLocationEntry edit = new EditLocationEntry(mConnMgr, mExaminer, inEntry.EntryKey);
                        if (edit.ShowDialog(this) == DialogResult.OK)
                        {
                            // Availability edits mark normal entries for reload on OK.
                            UpdateEntries();

                            return (true, false);
                        }
                    }
                    break;

                case Entry.EEntryType.eOffsiteEntry:
                case Entry.EEntryType.eExamPlaceholder:
                case Entry.EEntryType.eExam:
                    {
                        // All three exam-like kinds open the same scheduling dialog by exam key,
                        // and on OK mark exams for reload.
                        ScheduleOnePolygraph sched = new ScheduleOnePolygraph(mConnMgr, inEntry.EntryKey);
                        if (sched.ShowDialog(this) == DialogResult.OK)
                        {
                            UpdateExams();

                            return (true, false);
                        }
                    }
                    break;
            }
            return (false, false);
        }




        private void CreateDays()
        {
            // Clearing both the controls and the list lets a repeated call rebuild the days
            // without duplicates.
            this.Controls.Clear();
            mDays.Clear();

            for (DateTime date = mStartDate; date <= mEndDate; date = date.AddDays(1))
            {
                // Each day receives this week as its owner.
                LocationDay d = new LocationDay(date, this);
                d.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                d.MouseEnter += new EventHandler(D_MouseEnter);
                d.MouseLeave += new EventHandler(D_MouseLeave);

                mDays.Add(d);
            }

            this.Controls.AddRange(mDays.ToArray());
            // The days have no size until this runs.
            PositionDays();
        }
        private void D_MouseLeave(object sender, EventArgs e)
        {
            Shrink();
        }
        private void D_MouseEnter(object sender, EventArgs e)
        {
            Expand();
        }
        /// <summary>
        /// Each Update* method sets one counter back to 9999 so that its kind loads on the next Run
        /// pass, about a second later at most.
        /// </summary>
        public void UpdateExams()
        {
            countExams = 9999;
        }
        public void UpdateLeaves()
        {
            countLeave = 9999;
        }
        public void UpdateHolidays()
        {
            countHoliday = 9999;
        }
        public void UpdateEntries()
        {
            countNormal = 9999;
        }
        public void UpdateReservations()
        {
            countReservations = 9999;
        }
        public void UpdateAvailability()
        {
            countAvail = 9999;
        }

        /// <summary>
        /// Runs on the VALMEMEXThread. Passes happen about once a second. Reservations, leave and
        /// holidays load every 300 passes, availability every 120, normal entries and exams every
        /// 60. The loads in one pass run in parallel, and the pass waits for all of them.
        /// </summary>
        private void Run()
        {
            // Reused across passes and emptied after each hand-off to the days.
            List<Entry> newEntries = new List<Entry>();

            while (!mThread.Cancel)
            {
                // Without an examiner, nothing loads, but the loop keeps sleeping and checking
                // Cancel.
                if (mExaminer != null)
                {
				    try
				    {
                        List<Task<List<Entry>>> tasks = new List<Task<List<Entry>>>();

                        // The old counter value is compared before the increment. At the
                        // threshold, the load is queued and the counter restarts at 0. Results are
                        // later merged in queue order: reservations, normal, availability, leave,
                        // holidays, exams.
                        if (countReservations++ >= 300)
                        {
                            tasks.Add(LoadReservations());
                            countReservations = 0;
                        }
                        if (countNormal++ >= 60)
                        {
                            tasks.Add(LoadNormalEntries());
                            countNormal = 0;
                        }
                        if (countAvail++ >= 120)
                        {
                            tasks.Add(LoadAvailabilityEntries());
                            countAvail = 0;
                        }
                        if (countLeave++ >= 300)
                        {
                            tasks.Add(LoadLeaveEntries());
                            countLeave = 0;
                        }
                        if (countHoliday++ >= 300)
                        {
                            tasks.Add(LoadHolidayEntries());
                            countHoliday = 0;
                        }
					    if (countExams++ >= 60)
					    {
                            tasks.Add(LoadExamEntries());
						    countExams = 0;
					    }

                        // Blocks the polling thread until every queued load finishes. If any load
                        // faults, this throws before any results are added, so nothing from that
                        // pass reaches the days, and those kinds wait for their next threshold. An
                        // empty list returns at once.
                        Task.WaitAll([.. tasks]);
                        foreach (var task in tasks)
                        {
                            newEntries.AddRange(task.Result);
                        }

                        if (newEntries.Count > 0)
                        {
                            UpdateDays(newEntries);
                            newEntries.Clear();
                        }
				    }
				    catch (Exception e)
				    {
                        MainForm.AppLogger.Error(e, "Error updating week data for examiner location.");
                    }
                }

                // Skipping the sleep after a cancel lets the thread end promptly.
                if (!mThread.Cancel)
                {
                    Thread.Sleep(1000);
                }
            }

            // Stop checks this field for null.
            mThread = null;

        }
        
        

        public void Remove(Entry inEntry)
        {
            foreach (LocationDay day in mDays)
            {
                day.EntryDeleted(inEntry);
            }
        }

        /// <summary>
        /// A single entry goes through UpdateDays so it gets the same visible-hours widening and
        /// day routing as loaded data.
        /// </summary>
        public void Add(Entry inEntry)
        {
            List<Entry> entries = new List<Entry>();
            entries.Add(inEntry);
            UpdateDays(entries);
        }

        private void UpdateDays(List<Entry> newEntries)
        {
            foreach (Entry Entries in newEntries)
            {
                LocationWeek.Entry.EEntryType type = Entries.EntryType;
                // Leave and holidays cover whole days, so they never widen the visible hours.
                if (type != Entry.EEntryType.eHoliday && type != Entry.EEntryType.eLeave)
                {
                    // For example, an entry at 7:30 moves StartOfDay from 8:00 to 7:30. The hours
                    // are only ever widened, never narrowed.
                    if (Entries.StartDate.TimeOfDay < this.StartOfDay)
                    {
                        this.StartOfDay = Entries.StartDate.TimeOfDay;
                    }
                    if (Entries.EndDate.TimeOfDay > this.EndOfDay)
                    {
                        this.EndOfDay = Entries.EndDate.TimeOfDay;
                    }
                    else if ((Entries.EndDate.Date > Entries.StartDate.Date) && (Entries.EndDate.TimeOfDay == TimeSpan.Zero))
                    {
                        this.EndOfDay = new System.TimeSpan(24, 0, 0);
                    }
                }
                foreach (LocationDay day in mDays)
                {
                    // A multi-day entry goes to each day it touches. For example, leave from
                    // Monday 00:00 to Wednesday 17:00 updates Monday, Tuesday and Wednesday.
                    // Entries outside the week reach no day.
                    if (Entries.StartDate.Date <= day.Date && Entries.EndDate.Date >= day.Date)
                    {
                        day.Update(Entries);
                    }
                }
            }
        }

        private async Task<List<Entry>> LoadNormalEntries()
        {
            List<LocationInfo> normal = await LocationInfo.LocationsFor(mConnMgr, mExaminer, mStartDate, mEndDate, false);
            List<Entry> newEntries = new List<Entry>();
            foreach (LocationInfo item in normal)
            {
                // Rows without a key are skipped.
                if (item.Key != null)
                {
                    Entry n = new Entry
                    {
                        EntryType = Entry.EEntryType.eNormal,
                        EntryKey = item.Key,
                        Name = item.Name,
                        StartDate = item.Start,
                        EndDate = item.End.Value,
                        Location = item,
                        Comments = item.Comments
                    };
                    newEntries.Add(n);
                }
            }

            return newEntries;
        }

        private async Task<List<Entry>> LoadReservations()
        {
            // Queried for the week without an examiner argument.
            List<LocationInfo> normal = await LocationInfo.Reservations(mConnMgr, mStartDate, mEndDate);
            List<Entry> newEntries = new List<Entry>();
            foreach (LocationInfo item in normal)
            {
                if (item.Key != null)
                {
                    Entry n = new Entry
                    {
                        EntryType = Entry.EEntryType.eReservation,
                        EntryKey = item.Key,
                        Name = item.Name,
                        StartDate = item.Start,
                        EndDate = item.End.Value,
                        Location = item,
                        Comments = item.Comments
                    };
                    newEntries.Add(n);
                }
            }

            return newEntries;
        }

        

        private async Task<List<Entry>> LoadExamEntries()
        {
            List<Entry> newEntries = new List<Entry>();

            // With secondary examiners, exams belonging to any of them also match.
            string examiner = "Examiner = @Examiner";
            if (mExaminer.SecondaryExaminers != null)
            {
                examiner = $"({examiner} OR Examiner IN {PrimaryKey.BuildList(mExaminer.SecondaryExaminers, e => ((Examiner)e).ExaminerKey)})";
            }

            // Includes exams with no test series (Locked is NULL via the LEFT JOIN) or whose
            // series' Locked value shares no bit with @TSStatus. DATE(DateTime) against @EndDate
            // includes the whole last day.
            string query = "SELECT sch_polygraph.PK_Index, sch_polygraph.PK_Modified, sch_polygraph.Comments,DateTime, Dur_Computer, Dur_Examiner, SchOptions, sch_polygraph.Location, sites.Name AS SiteName,testtypes.Name AS TestTypeName, sch_polygraph.SchByOwner, sch_polygraph.SchByOwnerKey " +
                "FROM sch_polygraph " +
                "INNER JOIN testtypes ON testtypes.PK_Index=sch_polygraph.FK_TestTypes " +
                "INNER JOIN sites ON sites.PK_Index=sch_polygraph.Location " +
                "LEFT JOIN testseries ON sch_polygraph.FK_TestSeries=testseries.PK_Index " +
                "WHERE " + examiner + " " +
                "AND sch_polygraph.Status<@Status " +
                "AND (testseries.Locked IS NULL OR (testseries.Locked & @TSStatus) = 0) " +
                "AND DateTime>=@StartDate AND DATE(DateTime)<=@EndDate " +
                "AND sch_polygraph.PK_Modified>@Mod";
            Query q = new Query(mConnMgr, query, "sch_polygraph");
            q.AddInputParameter("@Examiner", mExaminer.ExaminerKey);
            q.AddInputParameter("@StartDate", mStartDate);
            q.AddInputParameter("@EndDate", mEndDate);
            // Only rows changed since the last exam load come back. UpdateExams resets the counter
            // but not modExams, so a forced reload also fetches only rows modified since then.
            q.AddInputParameter("@Mod", modExams);
            q.AddInputParameter("@Status", 2);   // Pending and Scheduled
            q.AddInputParameter("@TSStatus", 6);
            DataTable dt = await q.RunAsync();
            q.Close();
            foreach (DataRow dr in dt.Rows)
            {
                // A missing duration counts as 45 minutes.
                long Dur_Computer = dr.IsNull("Dur_Computer") ? 45 : (long)dr["Dur_Computer"];
                long Dur_Examiner = dr.IsNull("Dur_Examiner") ? 45 : (long)dr["Dur_Examiner"];
                // With bit 1 of SchOptions set, the examiner's time includes the computer time.
                // For example, 45 + 45 gives an entry 90 minutes long.
                if ((((int)dr["SchOptions"]) & 1) != 0)
                {
                    Dur_Examiner += Dur_Computer;
                }
                LocationInfo location = new LocationInfo(dr.IsNull("Location") ? null : new PrimaryKey(dr, "Location"), PrimaryKey.EOwner.eSite, dr["SiteName"] as string);

                // The kind is chosen from the lower-cased test type name. "placeholder" wins over
                // "offsite" when both appear, and any other name is a plain exam.
                string ttName = (dr["TestTypeName"] as string).ToLower();
                bool isPlaceholder = ttName.Contains("placeholder");
                bool isOffsite = ttName.Contains("offsite");
                Entry.EEntryType placeholder = Entry.EEntryType.eExam;
                if (isOffsite)
                {
                    placeholder = Entry.EEntryType.eOffsiteEntry;
                }
                if (isPlaceholder)
                {
                    placeholder = Entry.EEntryType.eExamPlaceholder;
                }

                Entry n = new Entry
                {
                    EntryType = placeholder,
                    EntryKey = new PrimaryKey(dr),
                    Name = dr["TestTypeName"] as string,
                    StartDate = (DateTime)dr["DateTime"],
                    EndDate = ((DateTime)dr["DateTime"]).AddMinutes(Dur_Examiner),
                    Location = location,
                    Comments = dr["Comments"] as string
                };
                newEntries.Add(n);

                var d = (DateTime)dr["PK_Modified"];
                // Keeps the newest modification time for the next query's @Mod filter.
                if (d > modExams)
                {
                    modExams = d;
                }
            }

            return newEntries;
        }


        private async Task<List<Entry>> LoadAvailabilityEntries()
        {
            // After the await, the entries are read from mExaminer.Availability.
            await LocationInfo.GetAvailability(mConnMgr, mExaminer, mStartDate, mEndDate, true);
            List<Entry> newEntries = new List<Entry>();
            foreach (var availability in mExaminer.Availability)
            {
                if (availability.Location != null)
                {
                    Entry n = new Entry();
                    newEntries.Add(n);

                    // Keyed by the availability's location key. The start and end are that date
                    // plus its start and end times of day, and no name or comments are set.
                    n.EntryKey = availability.Location.Key;
                    n.EntryType = Entry.EEntryType.eAvailability;
                    n.StartDate = availability.Date.Add(availability.StartTime);
                    n.EndDate = availability.Date.Add(availability.EndTime);
                }
            }

            return newEntries;
        }


        private async Task<List<Entry>> LoadLeaveEntries()
        {
            List<LocationInfo.LeaveInfo> leaves = await LocationInfo.GetLeaves(mConnMgr, mExaminer, mStartDate, mEndDate);
            List<Entry> newEntries = new List<Entry>();
            foreach (var leave in leaves)
            {
                Entry n = new Entry();
                newEntries.Add(n);

                n.Name = leave.Name;
                // Each leave record becomes one entry spanning its full start-to-end range.
                n.EntryKey = leave.Key;
                n.Comments = leave.Comments;
                n.EntryType = Entry.EEntryType.eLeave;
                n.StartDate = leave.StartDate;
                n.EndDate = leave.EndDate;
            }

            return newEntries;
        }


        private async Task<List<Entry>> LoadHolidayEntries()
        {
            List<LocationInfo.HolidayInfo> leaves = await LocationInfo.GetHolidays(mConnMgr, mStartDate, mEndDate);
            List<Entry> newEntries = new List<Entry>();
            foreach (var leave in leaves)
            {
                Entry n = new Entry();
                newEntries.Add(n);

                n.Name = leave.Name;
                // The group key is what EntryDoubleClicked passes to ShowGroup.
                n.EntryKey = leave.GroupKey;
                n.Comments = null;
                n.EntryType = Entry.EEntryType.eHoliday;
                n.StartDate = leave.Date;
                // Ends at the day's last millisecond, so EndDate.Date equals the holiday's date
                // and UpdateDays routes it to that day only. For example, Monday 00:00 gives
                // Monday 23:59:59.999.
                n.EndDate = leave.Date.AddDays(1).AddMilliseconds(-1);
            }

            return newEntries;
        }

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
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "LocationWeek";
            this.Size = new System.Drawing.Size(639, 150);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// One schedule item of any kind, routed to days by its start and end dates.
        /// </summary>
        public class Entry : IComparable<Entry>
        {
            public EEntryType EntryType;
            public PrimaryKey EntryKey;
            public DateTime StartDate;
            public DateTime EndDate;
            public string Name;
            public string Comments;
            public LocationInfo Location;

            /// <summary>
            /// Orders by kind only, using the EEntryType values. Leave (0) sorts before exams (7),
            /// and two entries of the same kind compare equal whatever their times.
            /// </summary>
            public int CompareTo(Entry other)
            {
                int diff = (int)EntryType - (int)other.EntryType;
                if (diff == 0)
                {
                    return 0;
                }
                if (diff < 0)
                {
                    return -1;
                }
                return 1;
            }

            /// <summary>
            /// IsVisible uses each value as a bit position into EVisibleTypes.
            /// </summary>
            public enum EEntryType
            {
                eLeave = 0,
                eAvailability = 1,
                eHoliday = 2,
                eNormal = 3,
                eReservation = 4,
                eOffsiteEntry = 5,
                eExamPlaceholder = 6,
                eExam = 7,
            }
        }

        /// <summary>
        /// Each flag equals 1 &lt;&lt; the matching EEntryType value. Combine flags with | to show
        /// several kinds at once.
        /// </summary>
        [Flags]
        public enum EVisibleTypes
        {
            eNone = 0,
            eLeave = 1,
            eAvailability = 2,
            eHoliday = 4,
            eNormal = 8,
            eReservation = 16,
            eOffsiteEntry = 32,
            eExamPlaceholder = 64,
            eExam = 128,
        }

    }
}
