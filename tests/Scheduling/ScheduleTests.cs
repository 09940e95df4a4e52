/*
 * Tests the schedule classes on rows made by ScheduleData. Each test builds its own division and
 * loads a week with LoadWeek, then works on the ActualShift objects that come back. It checks the
 * rows written to sch_actualshifts, sch_shifthistory and the lock tables. Most tests use the week
 * holding today, found through ScheduleData.Sunday; the week-closing test uses a fixed week.
 * Changes are read back either as rows or by loading the week again, which builds fresh objects
 * from the stored rows.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.Tests.Clients;
using Xunit;

namespace HQ.Tests.Scheduling
{
    /// <summary>
    /// The weekly schedule (J94), assigning, clearing and cancelling a shift (J95), permanent
    /// assignments (J96) and closing a week (J98), on the classes the Schedules window joins.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class ScheduleTests
    {
        private readonly TestDatabase mDb;

        public ScheduleTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Start and end of an eight-hour day shift, 06:00 to 14:00.
        /// </summary>
        private static readonly TimeSpan kSix = new TimeSpan(6, 0, 0), kTwo = new TimeSpan(14, 0, 0);

        [Fact]
        public void TheWeekHasAnOpenShiftOnEachDayOfTheShiftAndTheHistoryDetailShowsAChange()
        {
            // eWeekDays gives the week five shifts, Monday to Friday.
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Week Co", kSix, kTwo, HQ.Shift.EDOW.eWeekDays, new DateTime(2020, 1, 1));
            PrimaryKey guard = data.NewGuard("Wanda", "Week", "7001");
            DateTime sunday = ScheduleData.Sunday(DateTime.Today);

            HQ.Post post = data.LoadWeek(sunday);
            var shifts = ((HQ.Shift)post.Elements.Cast<HQ.Shift>().Single()).ActualShifts.Cast<ActualShift>().ToList();
            // Days 1 to 5 after the Sunday at 06:00; the starts are sorted before comparing, so
            // the load order does not matter.
            Assert.Equal(Enumerable.Range(1, 5).Select(d => sunday.AddDays(d).Add(kSix)), shifts.Select(a => a.ScheduledStart).OrderBy(d => d));
            Assert.All(shifts, a => Assert.False(a.Assigned));

            ActualShift monday = data.ShiftOn(post, sunday.AddDays(1));
            monday.Assign(data.ConnMgr, data.Guard(guard), ActualShift.EReasonCode.eInitialAssignment, "first week");
            monday.Save(data.ConnMgr);
            // Saving the assignment writes one history row, and its key opens the detail window.
            PrimaryKey history = new PrimaryKey(data.Rows("SELECT PK_Index FROM sch_shifthistory WHERE FK_ActualShifts=@Key", "@Key", monday.Key).Single());

            using (var detail = new HQ.Scheduling.ShiftHistoryDetail(data.ConnMgr, history))
            {
                Assert.Equal("Initial Assignment", ClientsData.Find<Label>(detail, "l_Reason").Text);
                Assert.Equal("first week", ClientsData.Find<TextBox>(detail, "t_Comment").Text);
            }
        }

        [Fact]
        public void AssigningClearingAndCancellingAShiftStoreItAndItsHistory()
        {
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Assign Co", kSix, kTwo, HQ.Shift.EDOW.eEveryday, new DateTime(2020, 1, 1));
            PrimaryKey guard = data.NewGuard("Ada", "Assign", "7002");
            DateTime sunday = ScheduleData.Sunday(DateTime.Today);
            DateTime tuesday = sunday.AddDays(2);

            ActualShift shift = data.ShiftOn(data.LoadWeek(sunday), tuesday);
            shift.Assign(data.ConnMgr, data.Guard(guard), ActualShift.EReasonCode.eInitialAssignment, null);
            shift.Save(data.ConnMgr);
            // Clear and Cancel take the connection and are not followed by Save, yet the row read
            // below carries both changes, so each writes its change when called.
            shift.Clear(data.ConnMgr, ActualShift.EReasonCode.eEmployeeSick_Invalid, "called at six");
            shift.Cancel(data.ConnMgr);

            DataRow row = data.Rows("SELECT * FROM sch_actualshifts WHERE PK_Index=@Key", "@Key", shift.Key).Single();
            Assert.Equal(data.ShiftKey, new PrimaryKey(row, "FK_Shifts"));
            Assert.Equal(data.AssignmentKey, new PrimaryKey(row, "FK_Assignments"));
            Assert.Equal(tuesday.Add(kSix), (DateTime)row["ScheduledStart"]);
            // Status is a byte of flags; after a clear and a cancel both bits are set together.
            Assert.Equal(ActualShift.EStatus.eCleared | ActualShift.EStatus.eCancelled, (ActualShift.EStatus)(byte)row["Status"]);

            // Ordering by PK_Index returns the history rows in the order they were written:
            // assign, clear, cancel.
            var history = data.Rows("SELECT ReasonCode, FK_Employees, Comment FROM sch_shifthistory WHERE FK_ActualShifts=@Key ORDER BY PK_Index", "@Key", shift.Key);
            Assert.Equal(new[] { ActualShift.EReasonCode.eInitialAssignment, ActualShift.EReasonCode.eEmployeeSick_Invalid, ActualShift.EReasonCode.eCancelled },
                history.Select(h => (ActualShift.EReasonCode)(int)h["ReasonCode"]).ToArray());
            // the clear is charged to the guard who had the shift, with its comment
            Assert.Equal(guard, new PrimaryKey(history[1], "FK_Employees"));
            Assert.Equal("called at six", history[1]["Comment"] as string);

            // the week loads the cancelled shift from its row, open again
            ActualShift reloaded = data.ShiftOn(data.LoadWeek(sunday), tuesday);
            // Reloading yields the same row key, so cancelling kept the actual shift's row.
            Assert.Equal(shift.Key, reloaded.Key);
            Assert.True(reloaded.Cancelled);
            Assert.False(reloaded.Assigned);
        }

        [Fact]
        public void APermanentAssignmentFillsItsWeekdayAndNotTheOthers()
        {
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Perm Co", kSix, kTwo, HQ.Shift.EDOW.eEveryday, new DateTime(2020, 1, 1));
            PrimaryKey guard = data.NewGuard("Pat", "Perm", "7003");
            DateTime sunday = ScheduleData.Sunday(DateTime.Today);
            // the row EditActualShift writes for a permanent assignment on Wednesdays
            ClientsData.Insert(data.ConnMgr, "sch_permassignments", "FK_Shifts", data.ShiftKey, "FK_Assignments", data.AssignmentKey,
                "FK_Employees", guard, "DOW", (int)HQ.Shift.EDOW.eWednesday, "StartDate", sunday.AddDays(-14));

            HQ.Post post = data.LoadWeek(sunday);

            // Wednesday is day 3 after the Sunday and the permanent row fills it, while Thursday,
            // day 4, stays open.
            ActualShift wednesday = data.ShiftOn(post, sunday.AddDays(3));
            Assert.True(wednesday.Assigned);
            Assert.Equal(guard, wednesday.Employee.Key);
            Assert.Equal(data.AssignmentKey, wednesday.Assignment.Key);
            Assert.False(data.ShiftOn(post, sunday.AddDays(4)).Assigned);
        }

        [Fact]
        public void ClosingAWeekConfirmsTheActualTimesAndLocksThePost()
        {
            // A fixed week whose Sunday is given directly; the shift runs on Tuesdays only, so the
            // week holds one actual shift.
            DateTime sunday = new DateTime(2019, 3, 3);
            DateTime tuesday = sunday.AddDays(2);
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Close Co", kSix, kTwo, HQ.Shift.EDOW.eTuesday, new DateTime(2019, 1, 1));
            PrimaryKey guard = data.NewGuard("Cleo", "Close", "7004");
            ActualShift shift = data.ShiftOn(data.LoadWeek(sunday), tuesday);
            shift.Assign(data.ConnMgr, data.Guard(guard), ActualShift.EReasonCode.eInitialAssignment, null);
            shift.Save(data.ConnMgr);

            // The week is loaded again so the confirm works on an object built from the saved row.
            HQ.Post post = data.LoadWeek(sunday);
            ActualShift loaded = data.ShiftOn(post, tuesday);
            // ProcSchShift gets the week's range and the post's unlocked status; its Confirm
            // button stores the scheduled times as the actual ones, with a manual clock type.
            using (var row = new ProcSchShift(data.ConnMgr, loaded, sunday, sunday.AddDays(7), HQ.Post.EStatus.eUnlocked))
            {
                ClientsData.Find<Button>(row, "b_Confirm").PerformClick();
            }
            DataRow stored = data.Rows("SELECT ActualStart, ActualEnd, ClockType_Start FROM sch_actualshifts WHERE PK_Index=@Key", "@Key", shift.Key).Single();
            Assert.Equal(tuesday.Add(kSix), (DateTime)stored["ActualStart"]);
            Assert.Equal(tuesday.Add(kTwo), (DateTime)stored["ActualEnd"]);
            Assert.Equal(ActualShift.EClockType.eManual, (ActualShift.EClockType)(int)stored["ClockType_Start"]);

            // Proc_Scheduling takes the Divisions list of the last LoadWeek, and CanProcess must
            // be true before the post can be locked.
            using (var proc = new Proc_Scheduling(data.ConnMgr, data.Divisions, null, sunday, sunday.AddDays(7)))
            {
                proc.Show();
                Assert.True(proc.CanProcess());
                ListView posts = ClientsData.Find<ListView>(proc, "lv_Posts");
                // The division has one post, so it is the first item.
                posts.Items[0].Selected = true;
                ToolStrip bar = ClientsData.Find<ToolStrip>(proc, "toolStrip1");
                bar.Items["b_LockPost"].PerformClick();
            }
            // Locking writes one master-lock row for the week's Sunday and the current user, still
            // open, while the post reads as locked when the week is loaded again.
            DataRow masterLock = data.Rows("SELECT PK_Index, Status FROM sch_masterlock WHERE StartDate=@Start AND FK_Users=@User", "@Start", sunday, "@User", data.ConnMgr.UserKey).Single();
            Assert.Equal(HQ.Payroll.EMasterLockStatus.eOpen, (HQ.Payroll.EMasterLockStatus)(int)masterLock["Status"]);
            Assert.Equal(HQ.Post.EStatus.eLocked, data.LoadWeek(sunday).Status(sunday));
        }

        [Fact]
        public void AnOvernightShiftCountsItsHoursOnTheDaysItCovers()
        {
            // A 22:00 to 06:00 shift on Mondays crosses midnight.
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Night Co", new TimeSpan(22, 0, 0), kSix, HQ.Shift.EDOW.eMonday, new DateTime(2020, 1, 1));
            DateTime sunday = ScheduleData.Sunday(DateTime.Today);
            DateTime monday = sunday.AddDays(1);

            ActualShift night = data.ShiftOn(data.LoadWeek(sunday), monday);

            Assert.Equal(monday.AddDays(1).Add(kSix), night.ScheduledEnd);
            // ScheduledHours counts only the part inside the range given: 22:00 to midnight on
            // Monday is 2 hours, and midnight to 06:00 on Tuesday is 6.
            Assert.Equal(2m, night.ScheduledHours(monday, monday.AddDays(1)));
            Assert.Equal(6m, night.ScheduledHours(monday.AddDays(1), monday.AddDays(2)));
            // a clocked end at or before the start rolls to the next day
            night.ActualStart = monday.AddHours(22);
            // Seconds are dropped: 05:30:45 after a 22:00 Monday start becomes 05:30 on Tuesday.
            night.ActualEndTime = new TimeSpan(5, 30, 45);
            Assert.Equal(monday.AddDays(1).Add(new TimeSpan(5, 30, 0)), night.ActualEnd);
        }

        [Fact]
        public void ARestrictedGuardIsKnownToTheSiteWhenTheWeekLoads()
        {
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Restrict Co", kSix, kTwo, HQ.Shift.EDOW.eEveryday, new DateTime(2020, 1, 1));
            PrimaryKey guard = data.NewGuard("Rita", "Restrict", "7005");
            // A site restriction of type eEmployeePreference for the guard, with a start date
            // before the current week.
            ClientsData.Insert(data.ConnMgr, "sch_restrictions", "FK_Sites", data.SiteKey, "FK_Employees", guard,
                "Restriction", (int)HQ.Scheduling.Restriction.EType.eEmployeePreference, "StartDate", new DateTime(2020, 1, 1));

            HQ.Post post = data.LoadWeek(ScheduleData.Sunday(DateTime.Today));

            // The site is reached as the post's Owner; LoadWeek loaded its restrictions together
            // with the week's employees.
            HQ.Scheduling.Restriction restriction = ((HQ.Site)post.Owner).Restrictions.Cast<HQ.Scheduling.Restriction>().Single();
            Assert.Equal(HQ.Scheduling.Restriction.EType.eEmployeePreference, restriction.Type);
        }
    }
}
