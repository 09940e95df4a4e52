/*
 * Tests of Poly Tracker against the shared database. NewTrackedTest fills EditTrackedTest for
 * Make's examinee and waits for its async Save. The tests check the stored tracked test, its notes
 * and its listing in TestTracker. They also drive the Exam Complete and Void Test handlers,
 * answering their GetComment dialogs through PolygraphData.Answer. The last two tests call
 * PolyScheduler.AvailableSlots directly. Since lists fill and handlers finish later, the tests
 * wait with PolygraphData.PumpUntil, and UI work with awaited steps runs inside
 * PolygraphData.InLoop.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// J142: Poly Tracker. New Test (EditTrackedTest) saves a tracked test assigned to the user with
    /// its first note, and the tracker window lists it.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class TrackerJobTests
    {
        private readonly TestDatabase mDb;

        public TrackerJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Picks the PKListItem with the given key. Single throws if the key is absent or appears
        /// twice.
        /// </summary>
        private static void Select(ComboBox inBox, PrimaryKey inKey)
        {
            inBox.SelectedItem = inBox.Items.Cast<PKListItem>().Single(i => i.Key == inKey);
        }

        /// <summary>
        /// Poly Tracker > New Test: the person, division, client and authorization picked, Save.
        /// </summary>
        private static void NewTrackedTest(ConnMgr connMgr, PolygraphData d)
        {
            // A null second argument opens the dialog for a new test, in the session's division.
            EditTrackedTest dlg = new EditTrackedTest(connMgr, null, connMgr.GetDivision());
            dlg.Show();
            // the person the Person button picks
            typeof(EditTrackedTest).GetField("mPersonKey", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(dlg, d.Examinee);
            Select(PolygraphData.Find<ComboBox>(dlg, "cb_Divisions"), connMgr.GetDivision());
            PolygraphData.Find<RadioButton>(dlg, "rb_Polygraph").Checked = true;
            Select(PolygraphData.Find<ComboBox>(dlg, "cb_Client"), d.Client);
            Select(PolygraphData.Find<ComboBox>(dlg, "cb_TestType"), d.PolyAuth);
            // Save is enabled only once the required picks are made, so this assert catches a
            // missing choice before the click.
            Assert.True(PolygraphData.Find<Button>(dlg, "b_Save").Enabled, "Save is off");
            PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
            // Waits, up to 20, for Save to end with DialogResult.OK. The failure message counts
            // stored rows to tell an unfinished save from one that wrote nothing.
            Assert.True(PolygraphData.PumpUntil(() => dlg.DialogResult == DialogResult.OK, 20), "not saved; rows: "
                + PolygraphData.Rows(connMgr, "SELECT * FROM tracker_tests WHERE FK_Employees=@E", "@E", d.Examinee).Length);
        }

        [Fact]
        public void ANewTrackedTestIsSavedAndListed()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Tracked");

            // Save is an async handler: its awaits come back through the loop's context
            PolygraphData.InLoop(() => NewTrackedTest(connMgr, d));

            // Single asserts that exactly one tracked test was saved for the examinee.
            DataRow row = PolygraphData.Rows(connMgr, "SELECT * FROM tracker_tests WHERE FK_Employees=@E", "@E", d.Examinee).Single();
            // The test type is stored as an owner and key pair: owner ePolyAuth and key the
            // authorization's index.
            Assert.Equal(d.PolyAuth.Index, (long)row["TestTypeOwnerKey"]);
            Assert.Equal((long)PrimaryKey.EOwner.ePolyAuth, Convert.ToInt64(row["TestTypeOwner"]));
            // The new test is assigned to the session's user.
            Assert.Equal(connMgr.UserKey.Index, (long)row["AssignedUser"]);
            // Notes for a tracked test use owner eTrackedTest and its key; the first note is
            // "Began tracking test".
            Assert.Contains(PolygraphData.Rows(connMgr, "SELECT * FROM notes WHERE Owner=@O AND OwnerKey=@K",
                "@O", (int)PrimaryKey.EOwner.eTrackedTest, "@K", new PrimaryKey(row)), n => (n["Note"] as string) == "Began tracking test");

            // Closed in finally, so a failing assert does not leave the window open.
            TestTracker tracker = new TestTracker(connMgr);
            try
            {
                tracker.Show();
                ListView tests = PolygraphData.Find<ListView>(tracker, "lv_Tests");
                // Matches "Tracked" in any column rather than a fixed one. Waits up to 30, with
                // the tracker passed to PumpUntil, while the list loads.
                Assert.True(PolygraphData.PumpUntil(() => tests.Items.Cast<ListViewItem>().Any(i => i.Text.Contains("Tracked")
                    || i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(s => s.Text.Contains("Tracked"))), 30, tracker),
                    "tracker rows: " + tests.Items.Count);
            }
            finally
            {
                tracker.Close();
            }
        }
            /// <summary>
        /// J142: Exam Complete on a tracked test whose booking has its exam, answered Yes with a
        /// comment, marks the exam complete and notes it on the tracked test.
        /// </summary>
        [Fact]
        public void CompletingATrackedExamMarksTheExamComplete()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Finish");
            // The tracked test is made through the dialog, then its key is read back.
            PolygraphData.InLoop(() => NewTrackedTest(connMgr, d));
            PrimaryKey tracked = new PrimaryKey(PolygraphData.Rows(connMgr, "SELECT PK_Index FROM tracker_tests WHERE FK_Employees=@E", "@E", d.Examinee).Single());
            PrimaryKey series = d.NewExam(connMgr, true);
            // A booking on the new series, which the tracked test is then pointed at through
            // FK_Schedule.
            PrimaryKey booking = PolygraphData.Insert(connMgr, "sch_polygraph", "FK_TestSeries", series, "FK_Employees", d.Examinee, "FK_PolyAuths", d.PolyAuth,
                "FK_TestTypes", d.TestType, "FK_Clients", d.Client, "DateTime", DateTime.Today.AddHours(9), "FirstName", "Dana", "LastName", "Finish");
            NonQuery nq = new NonQuery(connMgr, "UPDATE tracker_tests SET FK_Schedule=@S WHERE PK_Index=@K");
            nq.AddInputParameter("@S", booking);
            nq.AddInputParameter("@K", tracked);
            nq.Run();
            nq.Close();

            TestTracker tracker = new TestTracker(connMgr);
            try
            {
                tracker.Show();
                ListView tests = PolygraphData.Find<ListView>(tracker, "lv_Tests");
                // Finds the item only once its TestSeriesKey is set, so Exam Complete acts on an
                // item that already knows its exam.
                Func<TrackedTest> item = () => tests.Items.OfType<TrackedTest>().FirstOrDefault(i => i.Key == tracked && i.TestSeriesKey != null);
                Assert.True(PolygraphData.PumpUntil(() => item() != null, 30, tracker), "tracker rows: " + tests.Items.Count);
                item().Selected = true;
                // The callback types the comment that must end up in the tracked test's note.
                using (PolygraphData.Answer<GetComment>(dlg =>
                {
                    PolygraphData.Find<TextBox>(dlg, "tb_Comments").Text = "no issues";
                    // (Yes is the second button of this No/Yes question)
                    PolygraphData.Find<Button>(dlg, "b_Cancel").PerformClick();
                }))
                {
                    // Calls the private menu handler as a click on Exam Complete would.
                    PolygraphData.Call(tracker, "mi_ExamComplete_Click", null, EventArgs.Empty);
                }
                Application.DoEvents();
            }
            finally
            {
                tracker.Close();
            }

            // Locked is treated as bit flags. ANDing with eComplete is non-zero only if the
            // complete bit is set, whatever other bits Locked holds.
            Assert.NotEqual(0L, Convert.ToInt64(PolygraphData.Row(connMgr, "testseries", series)["Locked"]) & PolygraphData.TestsEnum("ELockStatus", "eComplete"));
            // The note on the tracked test must contain the typed comment.
            Assert.Contains(PolygraphData.Rows(connMgr, "SELECT Note FROM notes WHERE Owner=@O AND OwnerKey=@K",
                "@O", (int)PrimaryKey.EOwner.eTrackedTest, "@K", tracked), n => ((string)n["Note"]).Contains("no issues"));
        }
            /// <summary>
        /// J142: Void Test asks Yes/No with a comment; No leaves the tracked test and its booking
        /// as they are, Yes voids both and notes why.
        /// </summary>
        [Fact]
        public void VoidTestVoidsOnYesOnly()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Voided");
            // A booking three days ahead with no series, to be voided.
            PrimaryKey booking = PolygraphData.Insert(connMgr, "sch_polygraph", "FK_Employees", d.Examinee, "FK_PolyAuths", d.PolyAuth,
                "FK_TestTypes", d.TestType, "FK_Clients", d.Client, "DateTime", DateTime.Today.AddDays(3).AddHours(9), "FirstName", "Dana", "LastName", "Voided");
            // The tracked test is inserted directly, already linked to the booking through
            // FK_Schedule.
            PrimaryKey tracked = PolygraphData.Insert(connMgr, "tracker_tests", "FK_Clients", d.Client, "FK_Divisions", connMgr.GetDivision(),
                "FK_Employees", d.Examinee, "TestTypeOwner", (int)PrimaryKey.EOwner.ePolyAuth, "TestTypeOwnerKey", d.PolyAuth, "FK_Schedule", booking);

            PolygraphData.InLoop(() =>
            {
                TestTracker tracker = new TestTracker(connMgr);
                try
                {
                    tracker.Show();
                    ListView tests = PolygraphData.Find<ListView>(tracker, "lv_Tests");
                    // Waits for the item to carry its ScheduleKey before selecting it.
                    Func<TrackedTest> item = () => tests.Items.OfType<TrackedTest>().FirstOrDefault(i => i.Key == tracked && i.ScheduleKey != null);
                    Assert.True(PolygraphData.PumpUntil(() => item() != null, 30, tracker), "tracker rows: " + tests.Items.Count);
                    item().Selected = true;
                    // No is answered first and Yes second, on the same selected item. Once Yes has
                    // voided both rows, No could no longer be checked, so this order matters.
                    foreach (string button in new[] { "b_Cancel" /* No */, "b_Save" /* Yes */ })
                    {
                        using (PolygraphData.Answer<GetComment>(dlg =>
                        {
                            PolygraphData.Find<TextBox>(dlg, "tb_Comments").Text = "booked twice";
                            PolygraphData.Find<Button>(dlg, button).PerformClick();
                        }))
                        {
                            PolygraphData.Call(tracker, "mi_VoidTest_Click", null, EventArgs.Empty);
                            // A condition that is never true makes PumpUntil pump for its whole
                            // limit of 1, giving the handler's work time to finish.
                            PolygraphData.PumpUntil(() => false, 1);
                        }
                        // After No, both the tracked test and the booking must still have Status
                        // 0.
                        if (button == "b_Cancel")
                        {
                            Assert.Equal(0L, Convert.ToInt64(PolygraphData.Row(connMgr, "tracker_tests", tracked)["Status"]));
                            Assert.Equal(0L, Convert.ToInt64(PolygraphData.Row(connMgr, "sch_polygraph", booking)["Status"]));
                        }
                    }
                    Application.DoEvents();
                }
                finally
                {
                    tracker.Close();
                }
            });

            // After Yes, both rows carry their eVoided status.
            Assert.Equal(PolygraphData.TestsEnum("ETrackedTestStatus", "eVoided"), Convert.ToInt64(PolygraphData.Row(connMgr, "tracker_tests", tracked)["Status"]));
            Assert.Equal(PolygraphData.TestsEnum("ESchPolyStatus", "eVoided"), Convert.ToInt64(PolygraphData.Row(connMgr, "sch_polygraph", booking)["Status"]));
            // The note text is "Voided exam: " followed by the typed comment.
            Assert.Contains(PolygraphData.Rows(connMgr, "SELECT Note FROM notes WHERE Owner=@O AND OwnerKey=@K",
                "@O", (int)PrimaryKey.EOwner.eTrackedTest, "@K", tracked), n => (string)n["Note"] == "Voided exam: booked twice");
        }

        /// <summary>
        /// J142: Examiner Schedules (the examiners' week for a tracked test) asks for each day's
        /// slots without an authorization: the day's bookings are read (their query names
        /// sch_polygraph.ExaminerTravelTime) and no contract limit applies, so a list comes back.
        /// </summary>
        [Fact]
        public void TheExaminersWeekListsTheDaysSlotsWithoutAnAuthorization()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // A booking tomorrow with Make's examiner gives the day something to read.
            PolygraphData d = PolygraphData.Make(connMgr, "Week");
            PolygraphData.Insert(connMgr, "sch_polygraph", "FK_Employees", d.Examinee, "FK_PolyAuths", d.PolyAuth, "Examiner", d.Examiner,
                "FK_TestTypes", d.TestType, "FK_Clients", d.Client, "DateTime", DateTime.Today.AddDays(1).AddHours(9), "FirstName", "Dana", "LastName", "Week");

            // AvailableSlots runs on a thread-pool thread, and .Result blocks until it ends; a
            // thrown exception surfaces as an AggregateException. Only a non-null list is
            // asserted.
            System.Collections.Generic.List<HQ.Polygraphs.PolySlot> slots = System.Threading.Tasks.Task.Run(() => new HQ.Polygraphs.PolyScheduler(connMgr)
                .AvailableSlots(DateTime.Today.AddDays(1), d.TestType, null, false, CLang.Default, HQ.Polygraphs.PolyScheduler.EOptions.eIncludeUsedSlots, null, null, null)).Result;

            Assert.NotNull(slots);
        }

        /// <summary>
        /// The week's slots come from the examiner's weekly hours: an examiner available 8-17 (home
        /// entry, examiner and English permissions) gets slots inside 8-17 only.
        /// </summary>
        [Fact]
        public void AnExaminerAvailableEightToFiveGetsSlotsInsideThoseHours()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Hours");
            // A day 400 days ahead, away from the bookings the other tests make today and over the
            // next few days.
            DateTime day = DateTime.Today.AddDays(400);
            PrimaryKey person = PolygraphData.NewEmployee(connMgr, "Hal", "Hours");
            PrimaryKey user = PolygraphData.Insert(connMgr, "users", "FullName", "Hal Hours", "FK_Employees", person, "Active", 1);
            // The English and examiner permissions are granted to the user behind the examiner.
            PolygraphData.Insert(connMgr, "permissions", "FK_Users", user, "Name", Permissions.kPolygraphEnglish, "Type", (int)Permissions.EPermType.eAllow);
            PolygraphData.Insert(connMgr, "permissions", "FK_Users", user, "Name", Permissions.kPolygraphExaminer, "Type", (int)Permissions.EPermType.eAllow);
            // The examiner row is of the polygraph exam type.
            PrimaryKey examiner = PolygraphData.Insert(connMgr, "testexaminers", "FK_Users", user, "Active", 1,
                "ExamType", PolygraphData.TestsEnum("ETestTypes", "ePolygraph"));
            PrimaryKey site = PolygraphData.Insert(connMgr, "sites", "FK_Contracts", d.Contract, "Name", "Hours Room", "Status", 1);
            // A home location entry at the new site, starting on the test day.
            PolygraphData.Insert(connMgr, "loc_scheduled", "FK_Examiner", examiner, "FK_Location", site, "FO_Location", (int)PrimaryKey.EOwner.eSite,
                "Options", (int)HQ.ExaminerLocation.LocationInfo.EOptions.eHome, "Start", day);
            // Availability is stored as hours in float columns: from 8.0 to 17.0 on that day.
            PolygraphData.Insert(connMgr, "sch_availability", "FK_Employees", person, "Date", day, "Start1", 8f, "End1", 17f);

            // eNone, unlike eIncludeUsedSlots above, passes no option for used slots.
            System.Collections.Generic.List<HQ.Polygraphs.PolySlot> slots = System.Threading.Tasks.Task.Run(() => new HQ.Polygraphs.PolyScheduler(connMgr)
                .AvailableSlots(day, d.TestType, null, false, CLang.Default, HQ.Polygraphs.PolyScheduler.EOptions.eNone, null, null, null)).Result;

            // Only this examiner's slots are kept, since other examiners in the shared database
            // may also have slots that day.
            HQ.Polygraphs.PolySlot[] mine = slots.Where(s => s.Examiner != null && s.Examiner.ExaminerKey == examiner).ToArray();
            Assert.NotEmpty(mine);
            // Each slot must start at or after 8:00 and end by 17:00. On failure the message shows
            // that slot's range.
            Assert.All(mine, s => Assert.True(s.StartTime >= TimeSpan.FromHours(8) && s.EndTime <= TimeSpan.FromHours(17), s.StartTime + "-" + s.EndTime));
        }
    }
}
