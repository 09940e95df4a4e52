/*
 * Checks the time-clock scheduling code against the shared test database. Each test builds a
 * client with a site, post and daily shift through ScheduleData, adds guards, and drives clock
 * events through the telephone time clock, time cards, the call-centre history or the office
 * clock. It then reads the stored rows back to see what was linked. Clock events are usually
 * written first with CallCenter.TimeClock.RecordEvent, and their keys are handed to TCScheduling
 * so that the actual shift can point back at the timeclock rows. Each test uses its own client
 * name and guard number, and queries filter by guard, because the database is shared.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HQ.Tests.Clients;
using HQTimeClock;
using Xunit;

namespace HQ.Tests.Scheduling
{
    /// <summary>
    /// The time-clock library (J200) and what stands on it: handheld time cards (J103), the
    /// call-centre history and site status (J100, J101) and the office time clock (J105).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class TimeClockTests
    {
        private readonly TestDatabase mDb;

        /// <summary>
        /// xUnit passes in the collection's shared database fixture, which hands out admin sessions
        /// for every test.
        /// </summary>
        public TimeClockTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// kEight is 08:00 and kFour is 16:00, the scheduled start and end used by most tests.
        /// </summary>
        private static readonly TimeSpan kEight = new TimeSpan(8, 0, 0), kFour = new TimeSpan(16, 0, 0);
        /// <summary>
        /// A Monday at midnight; tests reach clock times by adding hours, so 7.5 is 07:30 and 26 is
        /// 02:00 the next day.
        /// </summary>
        private static readonly DateTime kMonday = new DateTime(2021, 6, 7);

        /// <summary>
        /// Returns every actual-shift row of one guard in insertion order, so Single() in a test
        /// asserts that exactly one row exists.
        /// </summary>
        private DataRow[] ActualShifts(ScheduleData inData, PrimaryKey inGuard)
        {
            return inData.Rows("SELECT * FROM sch_actualshifts WHERE FK_Employees=@Guard ORDER BY PK_Index", "@Guard", inGuard);
        }

        [Fact]
        public void AClockInAndOutFillTheGuardsScheduledShift()
        {
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Clock Co", kEight, kFour, HQ.Shift.EDOW.eEveryday, new DateTime(2021, 1, 1));
            PrimaryKey guard = data.NewGuard("Cal", "Clock", "8001");
            // The week is loaded from its Sunday, and Monday's shift is taken from it.
            ActualShift shift = data.ShiftOn(data.LoadWeek(ScheduleData.Sunday(kMonday)), kMonday);
            // The guard is assigned and saved before clocking, so the clock-in must match this
            // existing shift rather than open a new one.
            shift.Assign(data.ConnMgr, data.Guard(guard), ActualShift.EReasonCode.eInitialAssignment, null);
            shift.Save(data.ConnMgr);

            // Clock-in at 07:30, half an hour before the 08:00 start. The returned timeclock key
            // becomes FK_TimeClock_Start on the shift.
            PrimaryKey inCall = CallCenter.TimeClock.RecordEvent(data.ConnMgr, guard, CallCenter.TimeClock.EAction.eClockIn, kMonday.AddHours(7.5), data.SiteKey, data.PostKey, "5125550100", "CLOCK CO");
            TCScheduling.RecordActualShiftStart(data.ConnMgr, ActualShift.EClockType.eCallCenter, inCall, data.SiteKey, data.PostKey, guard, new Logger(), kMonday.AddHours(7.5));
            PrimaryKey outCall = CallCenter.TimeClock.RecordEvent(data.ConnMgr, guard, CallCenter.TimeClock.EAction.eClockOut, kMonday.AddHours(16.25), data.SiteKey, data.PostKey, "5125550100", "CLOCK CO");
            // Clock-out at 16:15; its key becomes FK_TimeClock_End, and the clock type is stored
            // as ClockType_End.
            TCScheduling.RecordActualShiftEnd(data.ConnMgr, ActualShift.EClockType.eCallCenter, outCall, data.SiteKey, data.PostKey, guard, new Logger(), kMonday.AddHours(16.25));

            // A single row, keyed as the assigned shift, shows both events filled that shift
            // instead of creating another.
            DataRow row = ActualShifts(data, guard).Single();
            Assert.Equal(shift.Key, new PrimaryKey(row));
            Assert.Equal(kMonday.AddHours(7.5), (DateTime)row["ActualStart"]);
            Assert.Equal(kMonday.AddHours(16.25), (DateTime)row["ActualEnd"]);
            Assert.Equal(inCall, new PrimaryKey(row, "FK_TimeClock_Start"));
            Assert.Equal(outCall, new PrimaryKey(row, "FK_TimeClock_End"));
            Assert.Equal(ActualShift.EClockType.eCallCenter, (ActualShift.EClockType)(int)row["ClockType_End"]);
            // One timeclock row per RecordEvent call.
            Assert.Equal(2, data.Rows("SELECT PK_Index FROM timeclock WHERE FK_Employees=@Guard", "@Guard", guard).Length);
        }

        [Fact]
        public void AnUnscheduledClockInOpensAShiftFromThePermanentAssignmentOrElseTheClosestShift()
        {
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Walk Co", kEight, kFour, HQ.Shift.EDOW.eEveryday, new DateTime(2021, 1, 1));
            PrimaryKey permGuard = data.NewGuard("Pia", "Perm", "8002");
            PrimaryKey walkIn = data.NewGuard("Walt", "Walkin", "8003");
            // Gives permGuard a permanent Monday assignment on the client's shift.
            ClientsData.Insert(data.ConnMgr, "sch_permassignments", "FK_Shifts", data.ShiftKey, "FK_Assignments", data.AssignmentKey,
                "FK_Employees", permGuard, "DOW", (int)HQ.Shift.EDOW.eMonday, "StartDate", new DateTime(2021, 1, 1));

            // A time-card clock-in with no timeclock key and no post, at 07:45.
            TCScheduling.RecordActualShiftStart(data.ConnMgr, ActualShift.EClockType.eTimeCard, null, data.SiteKey, null, permGuard, new Logger(), kMonday.AddHours(7.75));
            // The walk-in has no assignment and clocks in at 08:30, half an hour after the start.
            TCScheduling.RecordActualShiftStart(data.ConnMgr, ActualShift.EClockType.eTimeCard, null, data.SiteKey, null, walkIn, new Logger(), kMonday.AddHours(8.5));

            DataRow perm = ActualShifts(data, permGuard).Single();
            Assert.Equal(data.AssignmentKey, new PrimaryKey(perm, "FK_Assignments"));
            Assert.Equal(kMonday.Add(kEight), (DateTime)perm["ScheduledStart"]);
            Assert.Equal(kMonday.AddHours(7.75), (DateTime)perm["ActualStart"]);
            DataRow walk = ActualShifts(data, walkIn).Single();
            // The walk-in's shift has no assignment but is tied to the nearest shift and marked
            // assigned.
            Assert.True(walk.IsNull("FK_Assignments"));
            Assert.Equal(data.ShiftKey, new PrimaryKey(walk, "FK_Shifts"));
            Assert.Equal(ActualShift.EStatus.eAssigned, (ActualShift.EStatus)(byte)walk["Status"]);
        }

        [Fact]
        public void AnOvernightShiftTakesItsClockInsAndOutsOnTheDaysItRuns()
        {
            // 22:00 to 06:00 on Mondays only
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Owl Co", new TimeSpan(22, 0, 0), new TimeSpan(6, 0, 0), HQ.Shift.EDOW.eMonday, new DateTime(2021, 1, 1));
            // Asks for candidate shifts at time t, for a clock-in when the flag is true or a
            // clock-out when it is false.
            Func<DateTime, bool, ArrayList> find = (t, clockIn) =>
                TCScheduling.FindCandidateShifts(data.ConnMgr, t, clockIn, data.SiteKey, null, null);

            // an hour early is on time; earlier is not
            Assert.Equal(kMonday.AddHours(22), ((TCScheduling.CandidateShift)find(kMonday.AddHours(21), true)[0]).Start);
            // Hour 20.9 is 20:54, which is 66 minutes before 22:00 and so too early.
            Assert.Empty(find(kMonday.AddHours(20.9), true));
            // the morning after, in and out still belong to Monday's shift
            TCScheduling.CandidateShift late = (TCScheduling.CandidateShift)find(kMonday.AddHours(26), true)[0];
            Assert.Equal(kMonday.AddHours(22), late.Start);
            // Hour 30 is Tuesday 06:00, so the shift's end carries past midnight.
            Assert.Equal(kMonday.AddHours(30), late.End);
            // A clock-out at Tuesday 06:30 still matches the shift that began Monday at 22:00.
            Assert.Equal(kMonday.AddHours(22), ((TCScheduling.CandidateShift)find(kMonday.AddHours(30.5), false)[0]).Start);
            // Tuesday night is not a shift
            Assert.Empty(find(kMonday.AddHours(46), true));
        }

        [Fact]
        public void TheSiteLocalTimeTakesTheSitesOwnZoneBeforeItsDivisions()
        {
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Zone Co", kEight, kFour, HQ.Shift.EDOW.eEveryday, new DateTime(2021, 1, 1));
            // The division and the site get different zones, so the result shows which one wins.
            Query.QuickUpdate(data.ConnMgr, data.DivisionKey, "divisions", "TimeZoneID", "Asia/Tokyo");
            Query.QuickUpdate(data.ConnMgr, data.SiteKey, "sites", "TimeZoneID", "America/Anchorage");

            DateTime local = TCScheduling.GetSiteLocalTime(data.ConnMgr, data.SiteKey, null);

            // The expected time comes from the system zone database. A minute of slack covers the
            // gap between the two reads of the clock.
            DateTime expected = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "America/Anchorage");
            Assert.InRange((local - expected).TotalSeconds, -60, 60);
        }

        [Fact]
        public void TimeCardsResolveTheirPostOnTheSiteOfTheCardAndCheckTheirChecksum()
        {
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Card Co", kEight, kFour, HQ.Shift.EDOW.eEveryday, new DateTime(2021, 1, 1));
            data.NewGuard("Cora", "Card", "8004");
            // Appends a tab and the sum of the line's character codes as its checksum.
            Func<string, string> line = s => s + "\t" + s.Sum(c => (long)c);
            string file = Path.GetTempFileName();
            // The first line carries a computed checksum. The second ends in a literal 1 in place
            // of one and must be flagged.
            File.WriteAllLines(file, new[]
            {
                line("TC1\t1\t8004\t" + data.SitePIN + "\t11\t06/07/2021 07:55"),
                "TC2\t2\t8004\t" + data.SitePIN + "\t11\t06/07/2021 16:05\t1",
            });

            using (var form = new CallCenter.ProcTimeCards(data.ConnMgr))
            {
                // LoadData is non-public, so it is called by reflection with the file path.
                typeof(CallCenter.ProcTimeCards).GetMethod("LoadData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { file });
                ListView entries = ClientsData.Find<ListView>(form, "lv_Entries");
                // Both cards resolve to the post Front Gate through the site PIN. Sub-item 5 is
                // the post and sub-item 6 the status.
                Assert.Equal(new[] { "Front Gate", "Front Gate" }, entries.Items.Cast<ListViewItem>().Select(i => i.SubItems[5].Text));
                Assert.Equal(new[] { "Ready", "Invalid Checksum" }, entries.Items.Cast<ListViewItem>().Select(i => i.SubItems[6].Text));
            }
            File.Delete(file);
        }

        [Fact]
        public void TheCallCentreHistoryPairsEachClockInWithItsCheckInsAndClockOut()
        {
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Call Co", kEight, kFour, HQ.Shift.EDOW.eEveryday, new DateTime(2021, 1, 1));
            PrimaryKey guard = data.NewGuard("Hal", "History", "8005");
            // the telephone time clock stores UTC
            DateTime start = new DateTime(2021, 6, 8, 7, 0, 0, DateTimeKind.Local);
            // Records one call-centre event at start plus h hours, converted to UTC before it is
            // stored.
            Action<CallCenter.TimeClock.EAction, double> call = (a, h) =>
                CallCenter.TimeClock.RecordEvent(data.ConnMgr, guard, a, start.AddHours(h).ToUniversalTime(), data.SiteKey, data.PostKey, "5125550100", "CALL CO");
            // One session: clock-in, check-ins at +2 h and +4 h, and clock-out at +8 h. A second
            // clock-in at +24 h has no clock-out.
            call(CallCenter.TimeClock.EAction.eClockIn, 0);
            call(CallCenter.TimeClock.EAction.eCheckIn, 2);
            call(CallCenter.TimeClock.EAction.eCheckIn, 4);
            call(CallCenter.TimeClock.EAction.eClockOut, 8);
            call(CallCenter.TimeClock.EAction.eClockIn, 24);

            ArrayList history = new ArrayList();
            // The window runs from an hour before the first event to an hour after the last.
            CCHistory.LoadHistoryData(history, data.ConnMgr, start.AddHours(-1), start.AddHours(25));

            // Other tests' rows can share the database, so only this guard's entries are kept.
            var mine = history.Cast<CCHistoryData>().Where(h => h.Employee == guard).ToList();
            Assert.Equal(2, mine.Count);
            // The history gives local times back, equal to the local start that was recorded as
            // UTC.
            Assert.Equal(start, mine[0].ClockInTime);
            Assert.Equal(start.AddHours(8), mine[0].ClockOutTime);
            Assert.Equal(2, mine[0].CheckIns);
            Assert.False(mine[0].IsOpen);
            // The second session has no clock-out, so it stays open.
            Assert.True(mine[1].IsOpen);
            Assert.Equal("Call Co HQ", mine[1].SiteName);
            // The name is shown as last name, comma, first name.
            Assert.Equal("History, Hal", mine[1].EmployeeName);
        }

        [Fact]
        public void TheOfficeTimeClockRecordsAClockInAndItsClockOut()
        {
            ConnMgr connMgr = mDb.AdminSession();
            ScheduleData data = new ScheduleData(connMgr, "Office Co", kEight, kFour, HQ.Shift.EDOW.eEveryday, new DateTime(2021, 1, 1));
            PrimaryKey clerk = data.NewGuard("Olga", "Office", "8006");
            // A user row tied to the clerk's employee record becomes the session's user, so the
            // office clock acts for that employee.
            connMgr.UserKey = ClientsData.Insert(connMgr, "users", "LoginName", "sch_clock_clerk", "FullName", "Olga Office",
                "Active", 0, "FK_Divisions", data.DivisionKey, "FK_Employees", clerk);

            Accounting.UserTimeClock clock = Accounting.UserTimeClock.Show(connMgr);
            try
            {
                Button action = ClientsData.Find<Button>(clock, "b_ClockAction");
                // The first click clocks in and the second clocks out.
                action.PerformClick();
                action.PerformClick();
            }
            finally
            {
                // The form is closed even when a click throws.
                clock.Close();
            }

            DataRow[] rows = data.Rows("SELECT PK_Index, Action, ClockInLink FROM timeclock WHERE FK_Employees=@Clerk ORDER BY PK_Index", "@Clerk", clerk);
            Assert.Equal(new[] { CallCenter.TimeClock.EAction.eClockIn, CallCenter.TimeClock.EAction.eClockOut },
                rows.Select(r => (CallCenter.TimeClock.EAction)(int)r["Action"]).ToArray());
            Assert.True(rows[0].IsNull("ClockInLink"));
            // The clock-out row's ClockInLink holds the key of the clock-in row.
            Assert.Equal(new PrimaryKey(rows[0]), new PrimaryKey(rows[1], "ClockInLink"));
        }
    }
}
