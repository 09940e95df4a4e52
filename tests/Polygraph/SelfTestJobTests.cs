/*
 * Tests of the online self-tests in the AllaNor window, each checked against the database. Each
 * test builds its own rows with PolygraphData.Make and PolygraphData.Insert on an admin session
 * from the shared TestDatabase. It then drives the window by finding controls by name and calling
 * its private click handlers through PolygraphData.Call, and finally reads the stored rows back to
 * assert on them. Dialogs opened by a handler are filled in by the callbacks given to
 * PolygraphData.Answer, registered in a using block around the call that opens them. The
 * scheduling test runs its window work inside PolygraphData.InLoop.
 */
using System.Data;
using System;
using System.Linq;
using System.Windows.Forms;
using HQ.Polygraphs;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// J139: the online self-administered tests ("MyTest"). Polygraphs > AllaNor lists a requested
    /// test with its status, examinee and relationship, requestor, scope, test and unpaid mark.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class SelfTestJobTests
    {
        /// <summary>
        /// Fixture shared by every test class in the TestDatabase collection. Rows from other tests
        /// stay in it, so each test names its data differently ("MyTest", "MyDetail", "MyBook") and
        /// finds its own rows by name or key.
        /// </summary>
        private readonly TestDatabase mDb;

        /// <summary>
        /// xUnit passes in the collection's single TestDatabase instance.
        /// </summary>
        public SelfTestJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void ARequestedSelfTestIsListed()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // Keys of the linked rows made here come back on d (Client, PolyAuth, Examinee and
            // others). The name passed in shows up in the listed examinee, here as "MyTest, Dana".
            PolygraphData d = PolygraphData.Make(connMgr, "MyTest");
            PrimaryKey requestor = PolygraphData.Insert(connMgr, "contacts", "FK_Clients", d.Client, "FName", "Rita", "LName", "Requestor", "Active", 1);
            // Spouse, Fidelity and Past year become the relationship, reason and time bar of the
            // self-test. The expected row shows them as "(Spouse)" and "(Fidelity - Past year)".
            PrimaryKey spouse = PolygraphData.Insert(connMgr, "mytest_elements", "Name", "Spouse", "Active", 1);
            PrimaryKey fidelity = PolygraphData.Insert(connMgr, "mytest_elements", "Name", "Fidelity", "Active", 1);
            PrimaryKey year = PolygraphData.Insert(connMgr, "mytest_elements", "Name", "Past year", "Active", 1);
            PrimaryKey type = PolygraphData.Insert(connMgr, "mytest_types", "FK_PolyAuths0", d.PolyAuth, "Scope", 10 /* relationships */, "Active", 1);
            // Status 20 is the value the list shows as "Ready", per the first expected column.
            PolygraphData.Insert(connMgr, "mytests", "FK_MyTestTypes", type, "Examinee", d.Examinee, "Requestor", requestor,
                "Relationship", spouse, "Reason", fidelity, "TimeBar", year, "Status", (byte)20 /* ready */, "CreatedDate", DateTime.Now);

            using (AllaNor window = new AllaNor(connMgr))
            {
                // Turns each list item into the texts of its subitems. Column 2 holds the
                // examinee, matched with StartsWith because other tests' self-tests may be listed
                // too. Single fails if no row or more than one row matches.
                string[] row = PolygraphData.Find<ListView>(window, "lv_Tests").Items.Cast<ListViewItem>()
                    .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray())
                    .Single(r => r[2].StartsWith("MyTest, Dana"));
                // Skip(1).Take(5) compares columns 1 to 5: status, examinee with relationship,
                // requestor as "Last, First", scope with reason and time bar, and test. Column 0
                // is not checked.
                Assert.Equal(new[] { "Ready", "MyTest, Dana (Spouse)", "Requestor, Rita", "Relationships (Fidelity - Past year)", "MyTest Exam" },
                    row.Skip(1).Take(5).ToArray());
            }
        }
            /// <summary>
        /// J139: View Details on a listed self-test, the details and a relevant question typed
        /// and saved, stores them on the self-test.
        /// </summary>
        [Fact]
        public void ASelfTestsDetailsAreSaved()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "MyDetail");
            PrimaryKey requestor = PolygraphData.Insert(connMgr, "contacts", "FK_Clients", d.Client, "FName", "Rex", "LName", "Asker", "Active", 1);
            PrimaryKey type = PolygraphData.Insert(connMgr, "mytest_types", "FK_PolyAuths0", d.PolyAuth, "Scope", 10 /* relationships */, "Active", 1);
            // a self-test is paid by the examinee: its authorization has a self-pay fee
            NonQuery fee = new NonQuery(connMgr, "UPDATE poly_auths SET Fee_SelfPay=150 WHERE PK_Index=@K");
            fee.AddInputParameter("@K", d.PolyAuth);
            fee.Run();
            fee.Close();
            // One element fills relationship, reason and time bar, since this test checks only the
            // saved details.
            PrimaryKey element = PolygraphData.Insert(connMgr, "mytest_elements", "Name", "Friend", "Active", 1);
            PrimaryKey mytest = PolygraphData.Insert(connMgr, "mytests", "FK_MyTestTypes", type, "Examinee", d.Examinee, "Requestor", requestor,
                "Relationship", element, "Reason", element, "TimeBar", element, "Status", (byte)20, "CreatedDate", DateTime.Now);

            using (AllaNor window = new AllaNor(connMgr))
            {
                // The window is shown here, unlike the first test, which only reads the list
                // without showing it.
                window.Show();
                // List items are PKListItems, so selecting by key picks this test's self-test
                // among any others listed.
                PolygraphData.Find<ListView>(window, "lv_Tests").Items.Cast<PKListItem>().Single(i => i.Key == mytest).Selected = true;
                // The callback runs when an AllaNor_Detail opens. It types the detail and question
                // R1, then presses Save. It must be registered before the handler below that opens
                // the dialog.
                using (PolygraphData.Answer<AllaNor_Detail>(detail =>
                {
                    PolygraphData.Find<TextBox>(detail, "t_Details").Text = "Asked about the last trip";
                    PolygraphData.Find<TextBox>(detail, "t_R1").Text = "Did you meet anyone on the trip?";
                    PolygraphData.Find<Button>(detail, "b_Save").PerformClick();
                }))
                {
                    // Invokes the private click handler by name with a null sender, as a click on
                    // View Details would.
                    PolygraphData.Call(window, "b_ViewDetails_Click", null, EventArgs.Empty);
                }
                // Handles pending window messages before the window is disposed.
                Application.DoEvents();
            }

            // Reads the self-test back by key; its Detail and R1 columns must hold exactly the
            // typed text.
            DataRow row = PolygraphData.Row(connMgr, "mytests", mytest);
            Assert.Equal("Asked about the last trip", row["Detail"]);
            Assert.Equal("Did you meet anyone on the trip?", row["R1"]);
        }
            /// <summary>
        /// J139 + J123: Schedule Exam on a self-test opens Schedule One Polygraph; its Save with
        /// a site of the contract and a typed time books the exam, records the scheduled event
        /// and links the booking to the self-test.
        /// </summary>
        [Fact]
        public void SchedulingASelfTestBooksTheExamAndLinksIt()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "MyBook");
            // A site on Make's contract, so Schedule One Polygraph can offer it in cb_Location.
            PrimaryKey site = PolygraphData.Insert(connMgr, "sites", "FK_Contracts", d.Contract, "Name", "Exam Room MyBook", "Status", 1);
            PrimaryKey requestor = PolygraphData.Insert(connMgr, "contacts", "FK_Clients", d.Client, "FName", "Ray", "LName", "Booker", "Active", 1);
            PrimaryKey type = PolygraphData.Insert(connMgr, "mytest_types", "FK_PolyAuths0", d.PolyAuth, "Scope", 10, "Active", 1);
            // Same self-pay fee setup as in the details test.
            NonQuery fee = new NonQuery(connMgr, "UPDATE poly_auths SET Fee_SelfPay=150 WHERE PK_Index=@K");
            fee.AddInputParameter("@K", d.PolyAuth);
            fee.Run();
            fee.Close();
            PrimaryKey element = PolygraphData.Insert(connMgr, "mytest_elements", "Name", "Friend", "Active", 1);
            PrimaryKey mytest = PolygraphData.Insert(connMgr, "mytests", "FK_MyTestTypes", type, "Examinee", d.Examinee, "Requestor", requestor,
                "Relationship", element, "Reason", element, "TimeBar", element, "Status", (byte)20, "CreatedDate", DateTime.Now);

            // The window and both dialogs are driven inside PolygraphData.InLoop, as the tracker
            // tests do for their async Save.
            PolygraphData.InLoop(() =>
            {
                using (AllaNor window = new AllaNor(connMgr))
                {
                    window.Show();
                    PolygraphData.Find<ListView>(window, "lv_Tests").Items.Cast<PKListItem>().Single(i => i.Key == mytest).Selected = true;
                    // Two answers are registered together. The detail dialog opens first, and its
                    // Schedule Exam handler then opens ScheduleOnePolygraph, which the first
                    // callback fills and saves.
                    using (PolygraphData.Answer<ScheduleOnePolygraph>(sop =>
                    {
                        ComboBox locations = PolygraphData.Find<ComboBox>(sop, "cb_Location");
                        // The site list may fill after the dialog opens, so the test pumps
                        // messages until the site appears, with a limit of 20. On failure the
                        // message reports how many sites did load.
                        Assert.True(PolygraphData.PumpUntil(() => locations.Items.Cast<PKListItem>().Any(i => i.Key == site), 20), "sites: " + locations.Items.Count);
                        locations.SelectedItem = locations.Items.Cast<PKListItem>().Single(i => i.Key == site);
                        // dt_Time is reached through PolygraphData.Field, not Find. It is checked
                        // so the time counts, and set to 10:00 today, which the booking's Hour
                        // check expects.
                        DateTimePicker time = (DateTimePicker)PolygraphData.Field(sop, "dt_Time");
                        time.Checked = true;
                        time.Value = DateTime.Today.AddHours(10);
                        PolygraphData.Find<Button>(sop, "b_Save").PerformClick();
                    }))
                    using (PolygraphData.Answer<AllaNor_Detail>(detail =>
                    {
                        PolygraphData.Call(detail, "b_ScheduleExam_Click", null, EventArgs.Empty);
                        // After scheduling, the detail dialog is left through Cancel.
                        PolygraphData.Find<Button>(detail, "b_Cancel").PerformClick();
                    }))
                    {
                        PolygraphData.Call(window, "b_ViewDetails_Click", null, EventArgs.Empty);
                    }
                    Application.DoEvents();
                }
            });

            // Single asserts that exactly one booking exists for the examinee; a second booking
            // would fail here.
            DataRow booking = PolygraphData.Rows(connMgr, "SELECT * FROM sch_polygraph WHERE FK_Employees=@E", "@E", d.Examinee).Single();
            // Location stores the site's index. Convert.ToInt64 accepts whatever integer type the
            // column returns.
            Assert.Equal(site.Index, Convert.ToInt64(booking["Location"]));
            Assert.Equal(10, ((DateTime)booking["DateTime"]).Hour);
            // The self-test's FK_SchPolygraph must point to the new booking.
            Assert.Equal(booking["PK_Index"], PolygraphData.Row(connMgr, "mytests", mytest)["FK_SchPolygraph"]);
            // Exactly one ePolygraphScheduled event must exist with the booking as its owner key.
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT * FROM actions_events WHERE Event=@V AND OwnerKey=@K",
                "@V", (int)PolygraphData.TestsEnum("ETestEvents", "ePolygraphScheduled"), "@K", new PrimaryKey(booking)));
        }
    }
}
