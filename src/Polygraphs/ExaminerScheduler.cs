/*
 * Shows one week, Sunday to Saturday, of polygraph slots for a tracked test as a grid with
 * half-hour rows and day columns, and lets the user book a slot or assign it to the test.
 * SetTrackedTest and SetStartDate lead to LoadData, which fills the examiner and location filters
 * and then runs LoadCurrentSchedule to query seven days of slots into mSpots. ComputeGrid and
 * ComputeSpots turn those times into pixel rectangles, and p_Schedule_Paint draws them. The
 * loader, the painter and the hit test each lock mSpots while they use it. A one-minute timer
 * reloads the schedule, and mouse clicks set mSelection, which enables the schedule and select
 * commands.
 */
using HQ.ExaminerLocation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

#nullable disable
namespace HQ.Polygraphs
{
  public class ExaminerScheduler : Form
  {
    /// <summary>
    /// Connection used for the server day-bound settings and for every query and update in the
    /// form.
    /// </summary>
    private ConnMgr mConnMgr;
    /// <summary>
    /// Test being scheduled. While it is null the grid stays empty, LoadData returns after
    /// clearing, and the schedule and select handlers do nothing.
    /// </summary>
    private TrackedTest mTest;
    /// <summary>
    /// Always midnight on the Sunday that starts the shown week, because SetStartDate normalises
    /// every date it receives.
    /// </summary>
    private DateTime mStartDate;
    /// <summary>
    /// Spot under the last click, compared by reference with the entries of mSpots. A reload
    /// creates new Spot objects, so after a reload this reference matches none of them until the
    /// user clicks again.
    /// </summary>
    private ExaminerScheduler.Spot mSelection;
    /// <summary>
    /// Examiner to preselect in cb_Examiner. It starts as the test's examiner and then follows the
    /// user's choice in that combo.
    /// </summary>
    private PrimaryKey mDefExaminer;
    /// <summary>
    /// True while LoadData runs, so a nested call returns at once instead of clearing half-filled
    /// combos.
    /// </summary>
    private bool mLoading;
    /// <summary>
    /// Slots drawn for the week, with their pixel rectangles. The loader, the painter and the hit
    /// test lock this list.
    /// </summary>
    private List<ExaminerScheduler.Spot> mSpots = new List<ExaminerScheduler.Spot>();
    /// <summary>
    /// WinForms timer, so its ticks run on the UI thread.
    /// </summary>
    private Timer mTimer;
    private const int kMargin_Top = 5;
    private const int kMargin_Bottom = 5;
    private const int kMargin_Left = 5;
    private const int kMargin_Right = 5;
    private const int kMargin_LabelBottom = 2;
    private const int kMargin_DayXOffset = 3;
    private const int kMargin_DayXInset = 2;
    private const int kMargin_DayYOffset = 3;
    private const int kMargin_DayYInset = 2;
    private const int kGridInterval = 30;
    /// <summary>
    /// Drawing resources are created lazily in ComputeGrid. The arrays below are indexed by (int)
    /// Spot.EStatus.
    /// </summary>
    private Font mLabelFont;
    private Pen mGridPen;
    private Pen mGridPen_Minor;
    private Pen mGridPen_Second;
    /// <summary>
    /// Top and bottom of the visible day. They come from server settings and widen to fit any
    /// loaded slot that lies outside them.
    /// </summary>
    private TimeSpan mStartOfDay;
    private TimeSpan mEndOfDay;
    private Font[] mSpotExaminerFont;
    private Font[] mSpotLocationFont;
    private Pen[] mSpotFrame;
    private Pen mSpotSelectionFrame;
    private Brush[] mSpotFill;
    private Brush[] mSpotFillPast;
    private Brush[] mSpotExaminer;
    private Brush[] mSpotLocation;
    /// <summary>
    /// Pixel layout values, all set by ComputeGrid from the panel size and the label font.
    /// </summary>
    private int mGridVStart;
    private int mGridHStart;
    private int mDayWidth;
    private int mDayHeight;
    private int mTimeVStart;
    private int mTimeHStart;
    private int mTimeWidth;
    /// <summary>
    /// Pixel height of one 30-minute row.
    /// </summary>
    private int mTimeSpacing;
    private System.ComponentModel.IContainer components;
    private ToolStripContainer toolStripContainer1;
    private Panel p_Schedule;
    private ToolStrip toolStrip1;
    private ToolStripLabel toolStripLabel1;
    private ToolStripComboBox cb_Examiner;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripLabel toolStripLabel2;
    private ToolStripComboBox cb_Location;
    private ToolStripButton b_Select;
    private ToolStripButton b_SetDates;
    private ToolStripLabel l_Dates;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripButton b_Schedule;
    private ContextMenuStrip cm_Slot;
    private ToolStripMenuItem mi_Schedule;
    private ToolStripButton b_Refresh;
    private ToolStripMenuItem mi_Select;
    private ToolStripButton b_BackWeek;
    private ToolStripButton b_AheadWeek;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripLabel t_Examinee;

    /// <summary>
    /// The form can open without a test; SetTrackedTest can supply one later.
    /// </summary>
    public ExaminerScheduler(ConnMgr inConnMgr, TrackedTest inTrackedTest = null)
    {
      this.InitializeComponent();
      this.mConnMgr = inConnMgr;
      // The day bounds must be read before SetTrackedTest, because SetTrackedTest leads to
      // ComputeGrid, which divides by the number of half-hour rows between the bounds. If both
      // bounds were zero that count would be zero. The server values are parsed as TimeSpan, so a
      // value such as "7:00" becomes seven hours.
      this.mStartOfDay = TimeSpan.Parse(this.mConnMgr.GetServerValue("Poly_StartOfDay", "7:00", false));
      this.mEndOfDay = TimeSpan.Parse(this.mConnMgr.GetServerValue("Poly_EndOfDay", "18:00", false));
      this.SetTrackedTest(inTrackedTest);
      // The timer starts after the first load and reloads the schedule every 60,000 ms, so
      // bookings made elsewhere appear without a manual refresh.
      this.mTimer = new Timer();
      this.mTimer.Interval = 60000;
      this.mTimer.Tick += new EventHandler(this.mTimer_Tick);
      this.mTimer.Start();
    }

    private void mTimer_Tick(object sender, EventArgs e) => this.LoadCurrentSchedule();

    public void SetStartDate(DateTime inStartDate)
    {
      // Steps back to the Sunday of the given week. A Wednesday has DayOfWeek 3, so 3 days are
      // subtracted; a Sunday (0) stays as it is. The time of day is dropped first.
      this.mStartDate = inStartDate.Date.AddDays((double) -(int) inStartDate.DayOfWeek);
      this.l_Dates.Text = this.mStartDate.ToShortDateString();
      // With a test everything is reloaded; without one only the layout is recomputed for the
      // empty grid.
      if (this.mTest != null)
        this.LoadData();
      else
        this.ComputeGrid();
    }

    public void SetTrackedTest(TrackedTest inTrackedTest)
    {
      this.mTest = inTrackedTest;
      // The default examiner keeps its previous value when the test is null.
      if (this.mTest != null)
        this.mDefExaminer = this.mTest.ExaminerKey;
      // A test that already has a date opens on that week. Otherwise the form opens on the week
      // that contains the day seven days from today.
      if (this.mTest != null && this.mTest.ScheduleDateTime.HasValue)
        this.SetStartDate(this.mTest.ScheduleDateTime.Value);
      else
        this.SetStartDate(DateTime.Today.AddDays(7.0));
      if (this.mTest != null)
        this.t_Examinee.Text = this.mTest.PersonName;
      else
        this.t_Examinee.Text = PolygraphsLocalization.s_NoExaminee;
    }

    private void ClearData()
    {
      // Empties both filters and disables the commands until the loaders enable them again.
      this.cb_Examiner.Items.Clear();
      this.cb_Examiner.Enabled = false;
      this.cb_Location.Items.Clear();
      this.cb_Location.Enabled = false;
      this.b_Schedule.Enabled = false;
      this.b_Select.Enabled = false;
      this.p_Schedule.Controls.Clear();
    }

    private void LoadData()
    {
      // Blocks re-entry: the nested call would clear combos that the running call is still
      // filling.
      if (this.mLoading)
        return;
      this.mLoading = true;
      this.ClearData();
      if (this.mTest == null)
      {
        this.mLoading = false;
      }
      else
      {
        // The filters are loaded first because DoLoadCurrentSchedule reads their selected items.
        // Filling and selecting items raises SelectedIndexChanged, which already reloads the
        // schedule. The explicit call afterwards loads it once with both filters set.
        this.LoadExaminers();
        this.LoadLocations();
        this.LoadCurrentSchedule();
        // ComputeGrid runs after the load so that the row spacing reflects any day bounds the load
        // widened. It then repositions the spots again.
        this.ComputeGrid();
        this.mLoading = false;
      }
    }

    private void LoadExaminers()
    {
      // With no examiners the combo stays empty and disabled, and the examiner filter is then
      // empty, which shows every examiner.
      List<PKListItem<HQ.ExaminerLocation.Examiner>> examinersForTest = TestTracker.GetExaminersForTest(this.mConnMgr, this.mTest);
      if (examinersForTest == null || examinersForTest.Count == 0)
        return;
      // A text-only entry is added for every examiner.
      this.cb_Examiner.Items.Add((object) new PKListItem<HQ.ExaminerLocation.Examiner>(PolygraphsLocalization.s_MIAllExaminers));
      foreach (PKListItem<HQ.ExaminerLocation.Examiner> pkListItem in examinersForTest)
      {
        this.cb_Examiner.Items.Add((object) pkListItem);
        // If several entries share the default key, the last one seen stays selected.
        if ((PrimaryKey) null != this.mDefExaminer && this.mDefExaminer == pkListItem.Key)
          this.cb_Examiner.SelectedItem = (object) pkListItem;
      }
      // When the default examiner is not in the list, the first entry is selected.
      if (this.cb_Examiner.SelectedItem == null)
        this.cb_Examiner.SelectedIndex = 0;
      this.cb_Examiner.Enabled = true;
    }

    private void LoadLocations()
    {
      this.cb_Location.Items.Clear();
      // The contract is found through the test's authorisation row. Sites are then limited to that
      // contract.
      PrimaryKey primaryKey = Query.QuickQuery(this.mConnMgr, this.mTest.AuthKey, "poly_auths", "FK_Contracts", (PrimaryKey) null);
      // The unknown-location entry is selected up front, so it stays selected unless the test's
      // location matches a site below.
      PKListItem pkListItem1 = new PKListItem(PolygraphsLocalization.s_LocUnknown);
      this.cb_Location.Items.Add((object) pkListItem1);
      this.cb_Location.SelectedIndex = 0;
      // Returns active sites of the contract that belong to the test's division or to no division.
      // Because of the LEFT JOIN, a site with several addresses yields one row for each address.
      Query query = new Query(this.mConnMgr, "SELECT sites.PK_Index, Name, addresses.PK_Index AS AddrKey FROM sites LEFT JOIN addresses ON addresses.FK_Sites=sites.PK_Index WHERE FK_Contracts=@FK_Contracts AND Status=@Status AND (FK_Divisions=@FK_Divisions OR FK_Divisions IS NULL) ORDER BY Name", "sites", false);
      query.AddInputParameter("@FK_Contracts", primaryKey);
      query.AddInputParameter("@FK_Divisions", this.mTest.Division);
      query.AddInputParameter("@Status", true);
      DataTable dataTable = query.Run();
      query.Close();
      foreach (DataRow row in (InternalDataCollectionBase) dataTable.Rows)
      {
        PKListItem pkListItem2 = new PKListItem(row, row["Name"] as string);
        this.cb_Location.Items.Add((object) pkListItem2);
        if (this.mTest.LocationKey != (PrimaryKey) null && pkListItem2.Key == this.mTest.LocationKey)
          this.cb_Location.SelectedItem = (object) pkListItem2;
      }
      this.cb_Location.Enabled = true;
    }

    /// <summary>
    /// The lock is shared with painting and hit testing, so no one reads the list while it is being
    /// rebuilt. Callers are the timer, the refresh button, the combos, LoadData and the two
    /// commands.
    /// </summary>
    private void LoadCurrentSchedule()
    {
      lock (this.mSpots)
        this.DoLoadCurrentSchedule();
    }

    private void DoLoadCurrentSchedule()
    {
      // The bounds are re-read on each load, so slots from the last shown week that widened the
      // range do not keep it widened.
      this.mStartOfDay = TimeSpan.Parse(this.mConnMgr.GetServerValue("Poly_StartOfDay", "7:00", false));
      this.mEndOfDay = TimeSpan.Parse(this.mConnMgr.GetServerValue("Poly_EndOfDay", "18:00", false));
      this.mSpots.Clear();
      if (this.mTest == null)
      {
        this.p_Schedule.Invalidate();
      }
      else
      {
        // Local copy that advances one day per pass, so slot times of day are added to the right
        // date.
        DateTime mStartDate = this.mStartDate;
        // The examiner is only filtered here, after the query, while the location key is also
        // passed to the query below.
        PrimaryKey primaryKey1 = ((PKListItem) this.cb_Examiner.SelectedItem)?.Key;
        PrimaryKey primaryKey2 = ((PKListItem) this.cb_Location.SelectedItem)?.Key;
        // One query per day for the 7 days of the week. Each query is waited on synchronously, so
        // the form does not respond until all seven return (run on a pool thread: the query's
        // awaits must not come back to this blocked thread).
        for (int index = 0; index < 7; ++index)
        {
          // A scheduler keeps the examiners (and their availability) of its first day, so each day gets its own.
          PolyScheduler polyScheduler = new PolyScheduler(this.mConnMgr);
          // Passes eIncludeUsedSlots, so booked slots come back too and are shown as Busy beside
          // the open ones.
          foreach (PolySlot polySlot in System.Threading.Tasks.Task.Run(() => polyScheduler.AvailableSlots(mStartDate, this.mTest.TestTypeKey, (PrimaryKey) null, false, this.mTest.Lang, PolyScheduler.EOptions.eIncludeUsedSlots, primaryKey2, null, null)).GetAwaiter().GetResult())
          {
            TimeSpan startTime = polySlot.StartTime;
            TimeSpan endTime = polySlot.EndTime;
            // Widens the visible day to include this slot. ComputeSpots uses the current
            // mTimeSpacing, so rows are rescaled to the new bounds only when ComputeGrid runs, as
            // it does from LoadData and on resize.
            if (startTime < this.mStartOfDay)
              this.mStartOfDay = startTime;
            if (endTime > this.mEndOfDay)
              this.mEndOfDay = endTime;
            // Each filter passes when it has no key. Otherwise the slot must have an examiner, or
            // a location, whose key matches, so slots without one are dropped while that filter is
            // set.
            if ((!((PrimaryKey) null != primaryKey1) || polySlot.Examiner != null && !(polySlot.Examiner.ExaminerKey != primaryKey1)) && (!((PrimaryKey) null != primaryKey2) || !(polySlot.Location == (LocationInfo) null) && !(polySlot.Location.OwnerKey != primaryKey2)))
            {
              // Only Open and Busy are produced here.
              ExaminerScheduler.Spot.EStatus eStatus = ExaminerScheduler.Spot.EStatus.Open;
              if (polySlot.InUse)
                eStatus = ExaminerScheduler.Spot.EStatus.Busy;
              this.mSpots.Add(new ExaminerScheduler.Spot()
              {
                Start = mStartDate.Add(startTime),
                End = mStartDate.Add(endTime),
                Status = eStatus,
                ExaminerKey = polySlot.Examiner == null ? (PrimaryKey) null : polySlot.Examiner.ExaminerKey,
                Examiner = polySlot.Examiner == null ? "" : polySlot.Examiner.FullName,
                LocationKey = polySlot.Location == (LocationInfo) null ? (PrimaryKey) null : polySlot.Location.OwnerKey,
                Location = polySlot.Location == (LocationInfo) null ? "" : polySlot.Location.Name,
                ExamineeFN = polySlot.ExamineeFN,
                ExamineeLN = polySlot.ExamineeLN,
                ScheduleKey = polySlot.ScheduledExamKey
              });
            }
          }
          // Advances to the next day, with seven passes in all from Sunday to Saturday.
          mStartDate = mStartDate.AddDays(1.0);
        }
        // Positions are computed before the repaint, because painting only reads the rectangles
        // stored in each spot.
        this.ComputeSpots();
        this.p_Schedule.Invalidate();
      }
    }

    /// <summary>
    /// Pens, brushes and fonts are created once; a null mSpotFrame marks that none exist yet. Index
    /// 0 is Open (green), 1 is Busy (blue) and 2 is Cancelled (grey).
    /// </summary>
    private void ComputeGrid()
    {
      if (this.mLabelFont == null)
        this.mLabelFont = this.Font;
      if (this.mGridPen == null)
        this.mGridPen = Pens.Black;
      if (this.mGridPen_Second == null)
        this.mGridPen_Second = Pens.Gray;
      if (this.mGridPen_Minor == null)
        this.mGridPen_Minor = Pens.LightGray;
      if (this.mSpotFrame == null)
      {
        // Cloned so that setting a width does not change the shared stock pen.
        this.mSpotSelectionFrame = (Pen) Pens.Orange.Clone();
        this.mSpotSelectionFrame.Width = 3f;
        this.mSpotFrame = new Pen[3];
        this.mSpotFill = new Brush[3];
        this.mSpotFillPast = new Brush[3];
        this.mSpotExaminer = new Brush[3];
        this.mSpotLocation = new Brush[3];
        this.mSpotExaminerFont = new Font[3];
        this.mSpotLocationFont = new Font[3];
        this.mSpotFrame[0] = (Pen) Pens.DarkGreen.Clone();
        this.mSpotFrame[0].Width = 2f;
        this.mSpotFill[0] = Brushes.LightGreen;
        // Fill used for slots whose start is already past.
        this.mSpotFillPast[0] = Brushes.GreenYellow;
        this.mSpotExaminer[0] = Brushes.Black;
        this.mSpotLocation[0] = Brushes.Black;
        this.mSpotExaminerFont[0] = this.Font;
        this.mSpotLocationFont[0] = this.Font;
        this.mSpotFrame[1] = (Pen) Pens.DarkBlue.Clone();
        this.mSpotFrame[1].Width = 2f;
        this.mSpotFill[1] = Brushes.LightSkyBlue;
        this.mSpotFillPast[1] = Brushes.LightBlue;
        this.mSpotExaminer[1] = Brushes.Black;
        this.mSpotLocation[1] = Brushes.Black;
        this.mSpotExaminerFont[1] = this.Font;
        this.mSpotLocationFont[1] = this.Font;
        this.mSpotFrame[2] = (Pen) Pens.DarkGray.Clone();
        this.mSpotFrame[2].Width = 2f;
        this.mSpotFill[2] = Brushes.LightGray;
        this.mSpotFillPast[2] = Brushes.DimGray;
        this.mSpotExaminer[2] = Brushes.DarkGray;
        this.mSpotLocation[2] = Brushes.DarkGray;
        this.mSpotExaminerFont[2] = this.Font;
        this.mSpotLocationFont[2] = this.Font;
      }
      this.mTimeHStart = 5;
      // The first row starts below the day-name band. With a 13 px label font, mTimeVStart is 5 +
      // 13 + 2 = 20.
      this.mTimeVStart = 5 + this.mLabelFont.Height + 2;
      this.mTimeWidth = 35;
      this.mGridHStart = this.mTimeHStart + this.mTimeWidth;
      this.mGridVStart = this.mTimeVStart;
      // The remaining height holds the rows. For a panel 465 px high, mDayHeight is 465 − 25 =
      // 440.
      this.mDayHeight = this.p_Schedule.Height - (5 + this.mTimeVStart);
      // Seven equal columns follow the 35 px time column. For a panel 745 px wide, (745 − 45) / 7
      // gives a column width of 100. Integer division drops any remainder.
      this.mDayWidth = (this.p_Schedule.Width - (5 + this.mTimeHStart + this.mTimeWidth)) / 7;
      // For 7:00 to 18:00 there are 660 / 30 = 22 rows, so 440 / 22 gives 20 px per row. A day
      // range shorter than 30 minutes gives zero rows and a division by zero.
      this.mTimeSpacing = this.mDayHeight / (int) ((this.mEndOfDay.TotalMinutes - this.mStartOfDay.TotalMinutes) / 30.0);
      this.ComputeSpots();
    }

    /// <summary>
    /// First pass: computes a rectangle for every spot. Second pass: places spots that overlap in
    /// the same column side by side. The Spot objects are shared with mSpots, so the results are
    /// written into the drawn spots directly.
    /// </summary>
    private void ComputeSpots()
    {
      List<ExaminerScheduler.Spot> spotList1 = new List<ExaminerScheduler.Spot>();
      // The copy is consumed as a work queue; removing from it leaves mSpots intact.
      spotList1.AddRange((IEnumerable<ExaminerScheduler.Spot>) this.mSpots);
      List<ExaminerScheduler.Spot> spotList2 = new List<ExaminerScheduler.Spot>(this.mSpots.Count);
      List<ExaminerScheduler.Spot> spotList3 = new List<ExaminerScheduler.Spot>(this.mSpots.Count);
      while (spotList1.Count > 0)
      {
        ExaminerScheduler.Spot spot = spotList1[0];
        spotList1.Remove(spot);
        // The column comes from the weekday. With mGridHStart 40 and width 100, a Tuesday (2) spot
        // starts at X = 40 + 3 + 200 = 243 and is 95 px wide.
        int num1 = this.mGridHStart + 3 + (int) spot.Start.DayOfWeek * this.mDayWidth;
        int mDayWidth = this.mDayWidth - 5;
        double totalMinutes1 = this.mStartOfDay.TotalMinutes;
        double totalMinutes2 = spot.Start.TimeOfDay.TotalMinutes;
        // The minutes are truncated to whole rows, so a 9:15 start is drawn at the 9:00 row. With
        // a 7:00 day start and 20 px rows, 9:00 gives (540 − 420) / 30 = 4 rows, which is 80 px.
        int num2 = (int) ((totalMinutes2 - totalMinutes1) / 30.0) * this.mTimeSpacing;
        int num3 = num2 + (this.mGridVStart + 3);
        double totalMinutes3 = spot.End.TimeOfDay.TotalMinutes;
        // A slot that ends past midnight has an end time earlier than its start. For 22:00 to
        // 01:00, the end of 60 minutes becomes 1500, so the height stays positive.
        if (totalMinutes3 < totalMinutes2)
          totalMinutes3 += 1440.0;
        int num4 = (int) ((totalMinutes3 - totalMinutes1) / 30.0) * this.mTimeSpacing;
        // Continuing 9:00 to 10:00: Y = 80 + 20 + 3 = 103 and the end row is 120 px down, so the
        // height is 120 + 20 − 3 − 103 = 34. This leaves a 3 px inset at the top and the bottom.
        int num5 = num4 + (this.mGridVStart - 3 - num3);
        spot.X = num1;
        spot.Y = num3;
        spot.Width = mDayWidth;
        spot.Height = num5;
        // Cleared on every pass, so the grouping below starts fresh after each reload or resize.
        spot.Relocated = false;
        spotList2.Add(spot);
      }
      // Each spot that has not yet been split collects the later spots in its column whose
      // vertical ranges overlap or touch its own. Overlap is checked against this spot only, not
      // between the collected spots.
      for (int index = 0; index < spotList2.Count - 1; ++index)
      {
        ExaminerScheduler.Spot spot1 = spotList2[index];
        if (!spot1.Relocated)
        {
          spotList3.Clear();
          for (int index1 = index + 1; index1 < spotList2.Count; ++index1)
          {
            ExaminerScheduler.Spot spot2 = spotList2[index1];
            bool flag1 = spot1.Y <= spot2.Y && spot1.Y + spot1.Height >= spot2.Y;
            bool flag2 = spot2.Y <= spot1.Y && spot2.Y + spot2.Height >= spot1.Y;
            if (spot1.X == spot2.X && (flag1 | flag2))
              spotList3.Add(spot2);
          }
          if (spotList3.Count > 0)
          {
            spotList3.Insert(0, spot1);
            // The column width is shared among the group. Three spots in a 95 px column get (95 −
            // 10) / 3 = 28 px each, placed 32 px apart starting at the first spot's X.
            int num = (spot1.Width - 5 * (spotList3.Count - 1)) / spotList3.Count;
            int x = spot1.X;
            foreach (ExaminerScheduler.Spot spot3 in spotList3)
            {
              spot3.Width = num;
              spot3.X = x;
              x += num + 3 + 1;
              spot3.Relocated = true;
            }
          }
        }
      }
    }

    private void p_Schedule_Paint(object sender, PaintEventArgs e)
    {
      Graphics graphics = e.Graphics;
      StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
      // A date in year one plus the bound serves only as a clock for formatting the row labels.
      DateTime dateTime1 = new DateTime().Add(this.mStartOfDay);
      DateTime dateTime2 = new DateTime().Add(this.mEndOfDay);
      int y1 = this.mGridVStart;
      int mGridHstart1 = this.mGridHStart;
      int num1 = mGridHstart1 + this.mDayWidth * 7;
      // When rows are shorter than the label font, only full-hour labels are drawn, so the labels
      // do not overlap.
      int num2 = this.mTimeSpacing < this.mLabelFont.Height ? 1 : 0;
      for (; dateTime1 <= dateTime2; dateTime1 = dateTime1.AddMinutes(30.0))
      {
        Pen pen = this.mGridPen_Minor;
        // Full hours are black and half hours grey. The light grey pen appears only when the day
        // start is not on a :00 or :30 boundary.
        if (dateTime1.Minute == 0)
          pen = this.mGridPen;
        else if (dateTime1.Minute == 30)
          pen = this.mGridPen_Second;
        graphics.DrawLine(pen, mGridHstart1, y1, num1, y1);
        if (num2 == 0 || dateTime1.Minute == 0)
          graphics.DrawString(dateTime1.ToString("HHmm"), this.mLabelFont, Brushes.Black, (float) this.mTimeHStart, (float) y1, format);
        y1 += this.mTimeSpacing;
      }
      // From here on num1 holds the x of each vertical line, so every line is drawn straight down
      // its column edge.
      int x = num1 = this.mGridHStart;
      int y2 = this.mGridVStart;
      int y3 = y2 + this.mDayHeight;
      int x1 = x;
      int y4 = y2 - (this.mLabelFont.Height + 1);
      int height = this.mGridVStart - y4;
      int width1 = this.mDayWidth;
      format.Alignment = StringAlignment.Center;
      // Draws eight column lines and seven day headers. The headers are the DayOfWeek enum names,
      // so they are not localised.
      for (int index = 0; index <= 7; ++index)
      {
        if (index < 7)
        {
          RectangleF layoutRectangle = new RectangleF((float) x1, (float) y4, (float) width1, (float) height);
          x1 += width1;
          graphics.DrawString(((DayOfWeek) index).ToString(), this.mLabelFont, Brushes.Black, layoutRectangle, format);
        }
        graphics.DrawLine(this.mGridPen, x, y2, num1, y3);
        x += this.mDayWidth;
        num1 = x;
      }
      format.Alignment = StringAlignment.Near;
      lock (this.mSpots)
      {
        foreach (ExaminerScheduler.Spot mSpot in this.mSpots)
        {
          int index = (int) mSpot.Status;
          // Spots that have already started use the past fill of their status.
          bool flag = mSpot.Start < DateTime.Now;
          graphics.FillRectangle(flag ? this.mSpotFillPast[index] : this.mSpotFill[index], mSpot.X, mSpot.Y, mSpot.Width, mSpot.Height);
          width1 = mSpot.Width - 2 - 3;
          x1 = mSpot.X + 3 + 2;
          // Text starts 10 px below the spot's top. Each line is clipped to the spot's width, and
          // NoWrap keeps it on one line.
          int y5 = mSpot.Y + 10;
          RectangleF layoutRectangle1 = new RectangleF((float) (x1 + 3), (float) y5, (float) width1, (float) this.mSpotExaminerFont[index].Height);
          graphics.DrawString(mSpot.Examiner, this.mSpotExaminerFont[index], this.mSpotExaminer[index], layoutRectangle1, format);
          int y6 = y5 + this.mSpotExaminerFont[index].Height;
          RectangleF layoutRectangle2 = new RectangleF((float) (x1 + 3), (float) y6, (float) width1, (float) this.mSpotLocationFont[index].Height);
          graphics.DrawString(mSpot.Location, this.mSpotLocationFont[index], this.mSpotLocation[index], layoutRectangle2, format);
          int y7 = y6;
          // Examinee returns an empty string, never null, so this block always runs and the date
          // line sits four location-line heights below the location.
          if (mSpot.Examinee != null)
          {
            y7 += this.mSpotLocationFont[index].Height * 2;
            RectangleF layoutRectangle3 = new RectangleF((float) (x1 + 3), (float) y7, (float) width1, (float) this.mSpotLocationFont[index].Height);
            graphics.DrawString(mSpot.Examinee, this.mSpotLocationFont[index], this.mSpotLocation[index], layoutRectangle3, format);
          }
          int y8 = y7 + this.mSpotLocationFont[index].Height * 2;
          RectangleF layoutRectangle4 = new RectangleF((float) (x1 + 3), (float) y8, (float) width1, (float) this.mSpotLocationFont[index].Height);
          graphics.DrawString(string.Format("{0:d}", (object) mSpot.Start), this.mSpotLocationFont[index], this.mSpotLocation[index], layoutRectangle4, format);
          int y9 = y8 + this.mSpotLocationFont[index].Height;
          RectangleF layoutRectangle5 = new RectangleF((float) (x1 + 3), (float) y9, (float) width1, (float) this.mSpotLocationFont[index].Height);
          graphics.DrawString(string.Format("{0:HHmm}-{1:HHmm}", (object) mSpot.Start, (object) mSpot.End), this.mSpotLocationFont[index], this.mSpotLocation[index], layoutRectangle5, format);
          // The selected spot gets the thick orange frame instead of its status frame.
          if (mSpot == this.mSelection)
            graphics.DrawRectangle(this.mSpotSelectionFrame, mSpot.X, mSpot.Y, mSpot.Width, mSpot.Height);
          else
            graphics.DrawRectangle(this.mSpotFrame[index], mSpot.X, mSpot.Y, mSpot.Width, mSpot.Height);
        }
      }
    }

    private void b_SetDates_Click(object sender, EventArgs e)
    {
      GetOneDate getOneDate = new GetOneDate(PolygraphsLocalization.s_SelectStartDate, this.mStartDate);
      // Cancel leaves the week unchanged. Any other result moves to the week of the chosen date,
      // snapped to its Sunday.
      if (getOneDate.ShowDialog((IWin32Window) this) == DialogResult.Cancel)
        return;
      this.SetStartDate(getOneDate.Date);
    }

    /// <summary>
    /// Moving from a Sunday by seven days lands on another Sunday, so the week stays aligned.
    /// </summary>
    private void b_BackWeek_Click(object sender, EventArgs e) => this.SetStartDate(this.mStartDate.AddDays(-7.0));

    private void b_AheadWeek_Click(object sender, EventArgs e) => this.SetStartDate(this.mStartDate.AddDays(7.0));

    private void b_Schedule_Click(object sender, EventArgs e)
    {
      if (this.mTest == null)
        return;
      ExaminerScheduler.Spot mSelection = this.mSelection;
      if (mSelection == null)
        return;
      ScheduleOnePolygraph scheduleOnePolygraph;
      // A spot with a schedule key is an existing booking and opens as is. An open slot opens a
      // new booking filled in from the slot and the test.
      if (mSelection.ScheduleKey != (PrimaryKey) null)
      {
        scheduleOnePolygraph = new ScheduleOnePolygraph(this.mConnMgr, mSelection.ScheduleKey);
      }
      else
      {
        PKListItem inSelectedExaminer = mSelection.ExaminerKey == (PrimaryKey) null ? (PKListItem) null : new PKListItem(mSelection.ExaminerKey);
        PrimaryKey locationKey = mSelection.LocationKey;
        scheduleOnePolygraph = new ScheduleOnePolygraph(this.mConnMgr, mSelection.Start, this.mTest.TestTypeKey, this.mTest.ClientKey, this.mTest.TestTypeKey, this.mTest.Lang, locationKey, inSelectedExaminer, this.mTest.PersonKey);
      }
      if (scheduleOnePolygraph.ShowDialog((IWin32Window) this) != DialogResult.OK)
        return;
      // The dialog saves only a booking it made itself; this one is the caller's to save.
      ScheduleOnePolygraph.DoSave(this.mConnMgr, scheduleOnePolygraph.Poly);
      // Reloads so the booked slot appears as Busy.
      this.LoadCurrentSchedule();
    }

    private void b_Select_Click(object sender, EventArgs e)
    {
      if (this.mTest == null)
        return;
      ExaminerScheduler.Spot mSelection = this.mSelection;
      // Only slots that are not already bookings can be assigned to the test.
      if (mSelection == null || mSelection.ScheduleKey != (PrimaryKey) null)
        return;
      string inText = (string) null;
      // The old date is kept for the text of the reschedule note.
      DateTime? scheduleDateTime = this.mTest.ScheduleDateTime;
      // The test object is updated in memory before the database write, and it stays updated even
      // if the write throws.
      this.mTest.ScheduleDateTime = new DateTime?(mSelection.Start);
      this.mTest.ExaminerKey = mSelection.ExaminerKey;
      this.mTest.ExaminerName = mSelection.Examiner;
      this.mTest.LocationKey = mSelection.LocationKey;
      this.mTest.LocationName = mSelection.Location;
      // A test that already has a booking row has that row moved to the new slot. Otherwise a new
      // row is inserted with status 0.
      if (this.mTest.ScheduleKey != (PrimaryKey) null)
      {
        NonQuery nonQuery = new NonQuery(this.mConnMgr, "UPDATE sch_polygraph SET DateTime=@DateTime, Examiner=@Examiner, Location=@Location WHERE " + PrimaryKey.WhereClause);
        nonQuery.AddInputParameter("@DateTime", (object) this.mTest.ScheduleDateTime);
        nonQuery.AddInputParameter("@Examiner", this.mTest.ExaminerKey);
        nonQuery.AddInputParameter("@Location", this.mTest.LocationKey);
        this.mTest.ScheduleKey.AddWhereParms((QueryBase) nonQuery);
        nonQuery.Run();
        nonQuery.Close();
        inText = $"{PolygraphsLocalization.s_TestRescheduledDatePrefix} {scheduleDateTime} {PolygraphsLocalization.s_TestRescheduledDateConjunction} {this.mTest.ScheduleDateTime.Value}";
      }
      else
      {
        NonQuery nonQuery = new NonQuery(this.mConnMgr, "INSERT sch_polygraph SET DateTime=@DateTime, Examiner=@Examiner, Location=@Location,FirstName=@FirstName, LastName=@LastName, Status=@Status, FK_Clients=@FK_Clients,FK_PolyAuths=@FK_PolyAuths, FK_Employees=@FK_Employees, Lang=@Lang");
        nonQuery.AddInputParameter("@DateTime", (object) this.mTest.ScheduleDateTime);
        nonQuery.AddInputParameter("@Examiner", this.mTest.ExaminerKey);
        nonQuery.AddInputParameter("@Location", this.mTest.LocationKey);
        nonQuery.AddInputParameter("@FirstName", (object) this.mTest.PersonFN);
        nonQuery.AddInputParameter("@LastName", (object) this.mTest.PersonLN);
        nonQuery.AddInputParameter("@Status", (object) 0);
        nonQuery.AddInputParameter("@FK_Clients", this.mTest.ClientKey);
        nonQuery.AddInputParameter("@FK_PolyAuths", this.mTest.AuthKey);
        nonQuery.AddInputParameter("@FK_Employees", this.mTest.PersonKey);
        nonQuery.AddInputParameter("@Lang", (object) (int) this.mTest.Lang.Lang);
        // The returned key is stored on the test, so once it is set a later select takes the
        // update branch instead of inserting again.
        this.mTest.ScheduleKey = nonQuery.Run(this.mTest.ScheduleKey);
        nonQuery.Close();
        inText = $"{PolygraphsLocalization.s_TestRescheduledDatePrefixSingle} {this.mTest.ScheduleDateTime.Value}";
      }
      // Every assignment leaves a note on the tracked test, timestamped now.
      HQ.Sales.Notes.CreateNote(this.mConnMgr, inText, HQ.Sales.Notes.EPriority.eNormal, HQ.Sales.Notes.EFlags.eNone, new DateTime?(DateTime.Now), PrimaryKey.EOwner.eTrackedTest, this.mTest.Key);
      this.LoadCurrentSchedule();
    }

    /// <summary>
    /// Wired to SelectedIndexChanged, so it also fires while LoadLocations fills and selects items.
    /// </summary>
    private void cb_Location_Click(object sender, EventArgs e) => this.LoadCurrentSchedule();

    /// <summary>
    /// Wired to SelectedIndexChanged. The choice is remembered so that the next LoadData, for
    /// example after a week change, preselects the same examiner.
    /// </summary>
    private void cb_Examiner_Click(object sender, EventArgs e)
    {
      if (this.cb_Examiner.SelectedItem == null)
        this.mDefExaminer = (PrimaryKey) null;
      else
        this.mDefExaminer = ((PKListItem) this.cb_Examiner.SelectedItem).Key;
      this.LoadCurrentSchedule();
    }

    /// <summary>
    /// The layout depends on the panel size, so every resize recomputes it and repaints the whole
    /// panel.
    /// </summary>
    private void p_Schedule_Resize(object sender, EventArgs e)
    {
      this.ComputeGrid();
      this.p_Schedule.Invalidate();
    }

    private void ExaminerScheduler_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (this.mTimer == null)
        return;
      // Stops the reloads once the form is closing.
      this.mTimer.Stop();
    }

    private void b_Refresh_Click(object sender, EventArgs e) => this.LoadCurrentSchedule();

    private void p_Schedule_MouseClick(object sender, MouseEventArgs e)
    {
      // Only single left clicks pass here; double clicks go to the schedule command.
      if (e.Button != MouseButtons.Left || e.Clicks != 1)
        return;
      this.UpdateSelection(e);
    }

    /// <summary>
    /// Hit-tests the click against the spot rectangles, with edges inclusive. Where spots touch,
    /// the one later in the list wins. Only the old and new selected rectangles are repainted.
    /// </summary>
    private void UpdateSelection(MouseEventArgs e)
    {
      ExaminerScheduler.Spot selected = (ExaminerScheduler.Spot) null;
      lock (this.mSpots)
      {
        foreach (ExaminerScheduler.Spot mSpot in this.mSpots)
        {
          if (e.X >= mSpot.X && e.X <= mSpot.X + mSpot.Width && e.Y >= mSpot.Y && e.Y <= mSpot.Y + mSpot.Height)
            selected = mSpot;
        }
      }
      if (selected == this.mSelection)
        return;
      if (this.mSelection != null)
      {
        Rectangle invalidRect = new Rectangle(this.mSelection.X, this.mSelection.Y, this.mSelection.Width, this.mSelection.Height);
        this.p_Schedule.Invalidate(invalidRect);
      }
      this.mSelection = selected;
      if (this.mSelection != null)
      {
        Rectangle invalidRect = new Rectangle(this.mSelection.X, this.mSelection.Y, this.mSelection.Width, this.mSelection.Height);
        this.p_Schedule.Invalidate(invalidRect);
      }
      this.b_Schedule.Enabled = this.mSelection != null;
      this.mi_Schedule.Enabled = this.b_Schedule.Enabled;
      // Select is offered only for a spot without an examinee name. Examinee is empty when the
      // last name is null.
      this.b_Select.Enabled = this.mSelection != null && string.IsNullOrEmpty(this.mSelection.Examinee);
      this.mi_Select.Enabled = this.b_Select.Enabled;
    }

    /// <summary>
    /// The MouseDown that starts the double click has already moved the selection to the spot
    /// clicked.
    /// </summary>
    private void p_Schedule_MouseDoubleClick(object sender, MouseEventArgs e) => this.b_Schedule_Click((object) sender, (EventArgs) e);

    /// <summary>
    /// Runs for every button, so a right click selects the spot under the cursor before the context
    /// menu acts on it.
    /// </summary>
    private void p_Schedule_MouseDown(object sender, MouseEventArgs e) => this.UpdateSelection(e);

    private void mi_Schedule_Click(object sender, EventArgs e) => this.b_Schedule_Click(sender, e);

    private void mi_Select_Click(object sender, EventArgs e) => this.b_Select_Click(sender, e);

    /// <summary>
    /// Only the designer's components are disposed here.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the toolbar, context menu and schedule panel from resources, and wires the panel's
    /// paint, mouse and resize events and both combos' SelectedIndexChanged to the handlers above.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (ExaminerScheduler));
      this.toolStripContainer1 = new ToolStripContainer();
      this.p_Schedule = new Panel();
      this.cm_Slot = new ContextMenuStrip(this.components);
      this.mi_Schedule = new ToolStripMenuItem();
      this.mi_Select = new ToolStripMenuItem();
      this.toolStrip1 = new ToolStrip();
      this.b_Refresh = new ToolStripButton();
      this.toolStripLabel2 = new ToolStripLabel();
      this.cb_Location = new ToolStripComboBox();
      this.toolStripSeparator1 = new ToolStripSeparator();
      this.toolStripLabel1 = new ToolStripLabel();
      this.cb_Examiner = new ToolStripComboBox();
      this.b_BackWeek = new ToolStripButton();
      this.b_SetDates = new ToolStripButton();
      this.b_AheadWeek = new ToolStripButton();
      this.l_Dates = new ToolStripLabel();
      this.toolStripSeparator2 = new ToolStripSeparator();
      this.b_Schedule = new ToolStripButton();
      this.b_Select = new ToolStripButton();
      this.toolStripSeparator3 = new ToolStripSeparator();
      this.t_Examinee = new ToolStripLabel();
      this.toolStripContainer1.ContentPanel.SuspendLayout();
      this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
      this.toolStripContainer1.SuspendLayout();
      this.cm_Slot.SuspendLayout();
      this.toolStrip1.SuspendLayout();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.toolStripContainer1, "toolStripContainer1");
      componentResourceManager.ApplyResources((object) this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
      componentResourceManager.ApplyResources((object) this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
      this.toolStripContainer1.ContentPanel.Controls.Add((Control) this.p_Schedule);
      componentResourceManager.ApplyResources((object) this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
      this.toolStripContainer1.Name = "toolStripContainer1";
      componentResourceManager.ApplyResources((object) this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
      componentResourceManager.ApplyResources((object) this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
      this.toolStripContainer1.TopToolStripPanel.Controls.Add((Control) this.toolStrip1);
      componentResourceManager.ApplyResources((object) this.p_Schedule, "p_Schedule");
      this.p_Schedule.BackColor = Color.OldLace;
      this.p_Schedule.ContextMenuStrip = this.cm_Slot;
      this.p_Schedule.Name = "p_Schedule";
      this.p_Schedule.Paint += new PaintEventHandler(this.p_Schedule_Paint);
      this.p_Schedule.MouseClick += new MouseEventHandler(this.p_Schedule_MouseClick);
      this.p_Schedule.MouseDoubleClick += new MouseEventHandler(this.p_Schedule_MouseDoubleClick);
      this.p_Schedule.MouseDown += new MouseEventHandler(this.p_Schedule_MouseDown);
      this.p_Schedule.Resize += new EventHandler(this.p_Schedule_Resize);
      componentResourceManager.ApplyResources((object) this.cm_Slot, "cm_Slot");
      this.cm_Slot.Items.AddRange(new ToolStripItem[2]
      {
        (ToolStripItem) this.mi_Schedule,
        (ToolStripItem) this.mi_Select
      });
      this.cm_Slot.Name = "cm_Slot";
      componentResourceManager.ApplyResources((object) this.mi_Schedule, "mi_Schedule");
      this.mi_Schedule.Name = "mi_Schedule";
      this.mi_Schedule.Click += new EventHandler(this.mi_Schedule_Click);
      componentResourceManager.ApplyResources((object) this.mi_Select, "mi_Select");
      this.mi_Select.Name = "mi_Select";
      this.mi_Select.Click += new EventHandler(this.mi_Select_Click);
      componentResourceManager.ApplyResources((object) this.toolStrip1, "toolStrip1");
      this.toolStrip1.Items.AddRange(new ToolStripItem[15]
      {
        (ToolStripItem) this.b_Refresh,
        (ToolStripItem) this.toolStripLabel2,
        (ToolStripItem) this.cb_Location,
        (ToolStripItem) this.toolStripSeparator1,
        (ToolStripItem) this.toolStripLabel1,
        (ToolStripItem) this.cb_Examiner,
        (ToolStripItem) this.b_BackWeek,
        (ToolStripItem) this.b_SetDates,
        (ToolStripItem) this.b_AheadWeek,
        (ToolStripItem) this.l_Dates,
        (ToolStripItem) this.toolStripSeparator2,
        (ToolStripItem) this.b_Schedule,
        (ToolStripItem) this.b_Select,
        (ToolStripItem) this.toolStripSeparator3,
        (ToolStripItem) this.t_Examinee
      });
      this.toolStrip1.Name = "toolStrip1";
      componentResourceManager.ApplyResources((object) this.b_Refresh, "b_Refresh");
      this.b_Refresh.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.b_Refresh.Name = "b_Refresh";
      this.b_Refresh.Click += new EventHandler(this.b_Refresh_Click);
      componentResourceManager.ApplyResources((object) this.toolStripLabel2, "toolStripLabel2");
      this.toolStripLabel2.Name = "toolStripLabel2";
      componentResourceManager.ApplyResources((object) this.cb_Location, "cb_Location");
      this.cb_Location.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cb_Location.Name = "cb_Location";
      this.cb_Location.SelectedIndexChanged += new EventHandler(this.cb_Location_Click);
      componentResourceManager.ApplyResources((object) this.toolStripSeparator1, "toolStripSeparator1");
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      componentResourceManager.ApplyResources((object) this.toolStripLabel1, "toolStripLabel1");
      this.toolStripLabel1.Name = "toolStripLabel1";
      componentResourceManager.ApplyResources((object) this.cb_Examiner, "cb_Examiner");
      this.cb_Examiner.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cb_Examiner.Name = "cb_Examiner";
      this.cb_Examiner.Sorted = true;
      this.cb_Examiner.SelectedIndexChanged += new EventHandler(this.cb_Examiner_Click);
      componentResourceManager.ApplyResources((object) this.b_BackWeek, "b_BackWeek");
      this.b_BackWeek.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.b_BackWeek.Name = "b_BackWeek";
      this.b_BackWeek.Click += new EventHandler(this.b_BackWeek_Click);
      componentResourceManager.ApplyResources((object) this.b_SetDates, "b_SetDates");
      this.b_SetDates.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.b_SetDates.Name = "b_SetDates";
      this.b_SetDates.Click += new EventHandler(this.b_SetDates_Click);
      componentResourceManager.ApplyResources((object) this.b_AheadWeek, "b_AheadWeek");
      this.b_AheadWeek.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.b_AheadWeek.Name = "b_AheadWeek";
      this.b_AheadWeek.Click += new EventHandler(this.b_AheadWeek_Click);
      componentResourceManager.ApplyResources((object) this.l_Dates, "l_Dates");
      this.l_Dates.Name = "l_Dates";
      componentResourceManager.ApplyResources((object) this.toolStripSeparator2, "toolStripSeparator2");
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      componentResourceManager.ApplyResources((object) this.b_Schedule, "b_Schedule");
      this.b_Schedule.Name = "b_Schedule";
      this.b_Schedule.Click += new EventHandler(this.b_Schedule_Click);
      componentResourceManager.ApplyResources((object) this.b_Select, "b_Select");
      this.b_Select.Name = "b_Select";
      this.b_Select.Click += new EventHandler(this.b_Select_Click);
      componentResourceManager.ApplyResources((object) this.toolStripSeparator3, "toolStripSeparator3");
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      componentResourceManager.ApplyResources((object) this.t_Examinee, "t_Examinee");
      this.t_Examinee.Name = "t_Examinee";
      componentResourceManager.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add((Control) this.toolStripContainer1);
      this.Name = nameof (ExaminerScheduler);
      this.FormClosing += new FormClosingEventHandler(this.ExaminerScheduler_FormClosing);
      this.toolStripContainer1.ContentPanel.ResumeLayout(false);
      this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
      this.toolStripContainer1.TopToolStripPanel.PerformLayout();
      this.toolStripContainer1.ResumeLayout(false);
      this.toolStripContainer1.PerformLayout();
      this.cm_Slot.ResumeLayout(false);
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// One drawable slot. It holds the pixel rectangle set by ComputeSpots together with the slot's
    /// time, status, examiner, location and any booking.
    /// </summary>
    private class Spot
    {
      public int X;
      public int Y;
      public int Width;
      public int Height;
      public DateTime Start;
      public DateTime End;
      public ExaminerScheduler.Spot.EStatus Status;
      public PrimaryKey ExaminerKey;
      public string Examiner;
      public PrimaryKey LocationKey;
      public string Location;
      public string ExamineeFN;
      public string ExamineeLN;
      public PrimaryKey ScheduleKey;
      /// <summary>
      /// Set once ComputeSpots has split this spot into a shared column, so it is not grouped again
      /// in the same pass.
      /// </summary>
      public bool Relocated;

      public string Examinee
      {
        // Empty when there is no last name; otherwise first name and last name joined by a space.
        // A null first name leaves a leading space.
        get => this.ExamineeLN == null ? "" : string.Format("{0} {1}", (object) this.ExamineeFN, (object) this.ExamineeLN);
      }

      /// <summary>
      /// Values index the style arrays. Max equals 3, the length of those arrays.
      /// </summary>
      public enum EStatus
      {
        Open,
        Busy,
        Cancelled,
        Max,
      }
    }
  }
}
