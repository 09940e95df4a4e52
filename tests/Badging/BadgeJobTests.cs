/*
 * These tests build badges, clients and test results straight in the database, then drive the
 * badging classes and forms on them and check the rows or controls those classes produce. Insert
 * writes one row with MySQL's INSERT ... SET form and returns its key. OpenBadge chains such
 * inserts into a person with a passed, locked test series and an open badge. Each test inserts its
 * own names, badge numbers and keys and looks its rows up by them. Private members
 * (FilterActiveList, DoGeneralImport, mEmployeeKey, SDNProcessor, mDT) are reached through
 * reflection or BadgingDb.Field.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Badging
{
    /// <summary>
    /// J146-J151, J155 through the badging classes as the badging window joins them: the active
    /// list, a badge issued, the appointment calendar and the SDN name check.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class BadgeJobTests
    {
        private readonly TestDatabase mDb;

        public BadgeJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// inValues holds name/value pairs. An odd count throws IndexOutOfRange on the last name,
        /// and an empty array runs no loop, as in the badgetypes insert.
        /// </summary>
        private static PrimaryKey Insert(ConnMgr inConnMgr, string inTable, string inSet, params object[] inValues)
        {
            NonQuery nq = new NonQuery(inConnMgr, "INSERT " + inTable + " SET " + inSet);
            for (int i = 0; i < inValues.Length; i += 2)
            {
                // The pattern match makes the call bind to the PrimaryKey overload of
                // AddInputParameter; any other value goes through the object overload.
                if (inValues[i + 1] is PrimaryKey key)
                {
                    nq.AddInputParameter((string)inValues[i], key);
                }
                else
                {
                    nq.AddInputParameter((string)inValues[i], inValues[i + 1]);
                }
            }
            PrimaryKey added = nq.Run(inTable);
            nq.Close();
            return added;
        }

        /// <summary>
        /// A person with an open badge of a client authorized for six-month badges, tested
        /// (passed, locked) two days ago.
        /// </summary>
        private (PrimaryKey person, PrimaryKey badge) OpenBadge(ConnMgr inConnMgr, string inLastName, string inBadgeNum)
        {
            // Each call makes its own client, badge type and authorization, so two badges from two
            // calls share nothing. ExpDur=6 in months is the six months checked by the issue test.
            PrimaryKey client = Insert(inConnMgr, "clients", "Name=@Name, Status=200", "@Name", inLastName + " Airport");
            PrimaryKey type = Insert(inConnMgr, "badgetypes", "Descr='SIDA', Sides=0");
            Insert(inConnMgr, "badge_clientauth", "FK_Clients=@C, FK_BadgeTypes=@T, ExpDur=6, ExpUnits=@U",
                "@C", client, "@T", type, "@U", (int)Badges.EExpUnits.eMonths);
            PrimaryKey person = Insert(inConnMgr, "employees", "FirstName='Ann', LastName=@L, FK_Divisions=1", "@L", inLastName);
            PrimaryKey series = Insert(inConnMgr, "testseries", "FK_Employees=@E, Locked=1", "@E", person);
            // The test date is two days back; the issue test derives the expected expiry from it.
            Insert(inConnMgr, "testresults", "FK_TestSeries=@S, TestDate=@D, Failed=0", "@S", series, "@D", DateTime.Today.AddDays(-2));
            PrimaryKey badge = Insert(inConnMgr, "badges", "FK_Employees=@E, FK_Clients=@C, FK_BadgeTypes=@T, FK_Tests=@S, BadgeNum=@N, Status=0",
                "@E", person, "@C", client, "@T", type, "@S", series, "@N", inBadgeNum);
            return (person, badge);
        }

        private static T Get<T>(object inObject, string inName)
        {
            return BadgingDb.Field<T>(inObject, inName);
        }

        [Fact]
        public void ActiveListShowsTheEntriesOnceAndHidesFlaggedOnes()
        {
            ConnMgr connMgr = mDb.AdminSession();
            var (person, badge) = OpenBadge(connMgr, "Listed", "LST0001");
            var (hidden, hiddenBadge) = OpenBadge(connMgr, "Hidden", "HID0001");
            // Adding a badge twice leaves one entry.
            Badges.AddToActiveList(connMgr, person, badge, null);
            Badges.AddToActiveList(connMgr, person, badge, null);
            Badges.AddToActiveList(connMgr, hidden, hiddenBadge, null);
            // The flag has Index 3 and hides by default (DefHide=1). Flags=8 is 1 << 3, the bit of
            // that flag, so the Hidden badge counts as flagged.
            PrimaryKey flag = Insert(connMgr, "badge_alflags", "`Index`=3, Name='On hold', DefHide=1, Scope=0");
            NonQuery nq = new NonQuery(connMgr, "UPDATE badge_activelist SET Flags=8 WHERE FK_Badges=@B");
            nq.AddInputParameter("@B", hiddenBadge);
            nq.Run();
            nq.Close();

            using (BadgingWindow window = new BadgingWindow(connMgr, null))
            {
                ListView list = Get<ListView>(window, "lv_ActiveList");
                ListViewItem row = list.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "LST0001");
                // Columns as read here: SubItems[1] the badge number, [2] the last name, [3] the
                // first name, [4] the status text, and [9] below the flag's name.
                Assert.Equal(new[] { "Listed", "Ann", Badges.Status(Badges.EStatus.eOpen) }, new[] { row.SubItems[2].Text, row.SubItems[3].Text, row.SubItems[4].Text });
                Assert.DoesNotContain(list.Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == "HID0001");

                // Show Hidden Items lists it with its flag.
                Get<ToolStripMenuItem>(window, "showHiddenItemsToolStripMenuItem").PerformClick();
                ListViewItem shown = list.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "HID0001");
                Assert.Equal("On hold", shown.SubItems[9].Text);

                // The search box narrows the list.
                MethodInfo filter = typeof(BadgingWindow).GetMethod("FilterActiveList", BindingFlags.Instance | BindingFlags.NonPublic);
                // The filter text is lower case and still keeps "HID0001", so the match ignores
                // case. With hidden rows now shown, the one left is the hidden badge.
                filter.Invoke(window, new object[] { null, "hid0" });
                Assert.Equal(new[] { "HID0001" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray());
            }
        }

        [Fact]
        public void IssueNeedsAPhotoThenSetsExpiryAndCharges()
        {
            ConnMgr connMgr = mDb.AdminSession();
            var (person, badge) = OpenBadge(connMgr, "Issued", "ISS0001");

            // No photo is stored yet, so Issue returns false and the status stays open.
            Assert.False(Badges.Issue(connMgr, badge, true));
            Assert.Equal((long)Badges.EStatus.eOpen, Query.QuickQuery(connMgr, badge, "badges", "Status", 0L));

            Insert(connMgr, "empphotos", "FK_Employees=@E, Date=@D, Photo=@P", "@E", person, "@D", DateTime.Now, "@P", new byte[] { 1, 2, 3 });
            Assert.True(Badges.Issue(connMgr, badge, true));

            Query q = new Query(connMgr, "SELECT Status, IssueDate, Expiration FROM badges WHERE " + PrimaryKey.WhereClause, "badges");
            badge.AddWhereParms(q);
            DataRow row = q.Run().Rows[0];
            Assert.Equal((long)Badges.EStatus.eIssued, (long)row["Status"]);
            Assert.Equal(DateTime.Today, (DateTime)row["IssueDate"]);
            // six months from the test date (the authorization)
            Assert.Equal(DateTime.Today.AddDays(-2).AddMonths(6), (DateTime)row["Expiration"]);
            q.Reset("SELECT ChargeType FROM charges WHERE Reference=@R AND RefOwner=@O");
            q.AddInputParameter("@R", badge);
            q.AddInputParameter("@O", (int)PrimaryKey.EOwner.eBadge);
            // Single means exactly one charge is written for the badge: the issue charge.
            Assert.Equal((int)Badges.EChargeType.eBadgeIssue, Convert.ToInt32(q.Run().Rows.Cast<DataRow>().Single()["ChargeType"]));
            q.Close();
        }

        [Fact]
        public void PreIssueNeedsTheClientsConsentAndADenialIsFinal()
        {
            ConnMgr connMgr = mDb.AdminSession();
            var (person, badge) = OpenBadge(connMgr, "Denied", "DEN0001");
            Insert(connMgr, "empphotos", "FK_Employees=@E, Date=@D, Photo=@P", "@E", person, "@D", DateTime.Now, "@P", new byte[] { 1, 2, 3 });

            // the authorization does not allow pre-issue
            Assert.False(Badges.PreIssue(connMgr, badge, true));
            Assert.True(Badges.Deny(connMgr, badge, true));
            Assert.Equal((long)Badges.EStatus.eDenied, Query.QuickQuery(connMgr, badge, "badges", "Status", 0L));
            // A denied badge keeps no expiry date.
            Assert.True(Query.QuickQuery(connMgr, badge, "badges", "Expiration").IsNull("Expiration"));
            // once denied, neither issue nor another denial goes through
            Assert.False(Badges.Issue(connMgr, badge, true));
            Assert.False(Badges.Deny(connMgr, badge, true));

            Query q = new Query(connMgr, "SELECT ChargeType FROM charges WHERE Reference=@R AND RefOwner=@O", "charges");
            q.AddInputParameter("@R", badge);
            q.AddInputParameter("@O", (int)PrimaryKey.EOwner.eBadge);
            // Only the denial charge is present. The refused PreIssue, Issue and second Deny added
            // none.
            Assert.Equal(new[] { (int)Badges.EChargeType.eBadgeDenial }, q.Run().Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["ChargeType"])).ToArray());
            q.Close();
        }

        [Fact]
        public void ScheduleShowsEachAppointmentOnItsDay()
        {
            ConnMgr connMgr = mDb.AdminSession();
            DateTime tomorrow = DateTime.Today.AddDays(1);
            PrimaryKey appt = Insert(connMgr, "badge_schedule", "ApptStart=@S, ApptEnd=@E, Task='Fingerprints', Owner=0, BadgeCount=2, Status=0",
                "@S", tomorrow.AddHours(9), "@E", tomorrow.AddHours(10));

            using (BadgeSchedule schedule = new BadgeSchedule())
            {
                schedule.Init(connMgr);
                // The range includes both ends: today through today+3 is the four BadgeSchDay
                // controls checked next. The hours span 8:00 to 17:00, which holds the 9:00 to
                // 10:00 appointment.
                schedule.Set(DateTime.Today, DateTime.Today.AddDays(3), new TimeSpan(8, 0, 0), new TimeSpan(17, 0, 0));
                BadgeSchDay[] days = schedule.Controls.OfType<BadgeSchDay>().ToArray();
                Assert.Equal(4, days.Length);
                Assert.Contains(days.Single(d => d.Date == tomorrow).Controls.OfType<BadgeSchElement>(), e => e.Key == appt && e.Task == "Fingerprints");

                // Moved a day on, the next read shows it there only.
                NonQuery nq = new NonQuery(connMgr, "UPDATE badge_schedule SET ApptStart=@S, ApptEnd=@E WHERE " + PrimaryKey.WhereClause);
                appt.AddWhereParms(nq);
                nq.AddInputParameter("@S", tomorrow.AddDays(1).AddHours(9));
                nq.AddInputParameter("@E", tomorrow.AddDays(1).AddHours(10));
                nq.Run();
                nq.Close();
                schedule.UpdateNow();
                // The days array was taken before UpdateNow and is still searched after it. So the
                // test needs the refresh to move elements between the same day controls rather
                // than rebuild them.
                Assert.DoesNotContain(days.Single(d => d.Date == tomorrow).Controls.OfType<BadgeSchElement>(), e => e.Key == appt);
                Assert.Contains(days.Single(d => d.Date == tomorrow.AddDays(1)).Controls.OfType<BadgeSchElement>(), e => e.Key == appt);
                // Shutdown runs before the using block disposes the control.
                schedule.Shutdown();
            }
        }

        [Fact]
        public void NameOnTheSdnListIsFoundThroughItsAlias()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // The main name is "MORENO, Alvaro". "Al Moreno" can only match through the alias
            // "MORENO, Al", with the first and last names in the other order.
            Insert(connMgr, "sdn_persons", "OFAC_EntNum=777, Name='MORENO, Alvaro', SDNType='individual', Program='SDGT'");
            Insert(connMgr, "sdn_aliases", "OFAC_EntNum=777, OFAC_AltNum=1, AltType='aka', Name='MORENO, Al'");

            // SDNProcessor is reached by name through the assembly of Badges and built with the
            // connection manager, since the test calls it only by reflection.
            Type processor = typeof(Badges).Assembly.GetType("HQ.Badging.SDNProcessor");
            object proc = Activator.CreateInstance(processor, connMgr);
            System.Collections.IList results = (System.Collections.IList)processor.GetMethod("ValidateName").Invoke(proc, new object[] { "Al Moreno" });
            Assert.NotEmpty(results);

            results = (System.Collections.IList)processor.GetMethod("ValidateName").Invoke(proc, new object[] { "Zed Quorum" });
            Assert.Empty(results);
        }

        [Fact]
        public void NewBadgeGetsTheClientsNextNumberAndEditSavesComments()
        {
            ConnMgr connMgr = mDb.AdminSession();
            var (person, badge) = OpenBadge(connMgr, "Renamed", "QX260007");
            PrimaryKey client = new PrimaryKey(Query.QuickQuery(connMgr, badge, "badges", "FK_Clients", 0L), PrimaryKey.EOwner.eUnknown);
            NonQuery nq = new NonQuery(connMgr, "UPDATE clients SET Prefix='QX', Classification=0, FK_Divisions=1 WHERE " + PrimaryKey.WhereClause);
            client.AddWhereParms(nq);
            nq.Run();
            nq.Close();
            Insert(connMgr, "contracts", "FK_Clients=@C, FK_Divisions=1, ContractType=@T, Status=0", "@C", client, "@T", (int)Contract.EContractType.eBadging);
            // Example: in 2026 year is 26, so the existing badge becomes QX260007 and the new
            // badge must get QX260008, one past the highest number with the client's prefix and
            // year.
            int year = DateTime.Today.Year % 100;
            nq = new NonQuery(connMgr, "UPDATE badges SET BadgeNum=@N WHERE " + PrimaryKey.WhereClause);
            badge.AddWhereParms(nq);
            nq.AddInputParameter("@N", string.Format("QX{0:00}0007", year));
            nq.Run();
            nq.Close();

            // New: the person as the Person button hands it back, the client picked; Save numbers it.
            using (EditBadge dlg = new EditBadge(connMgr, null))
            {
                dlg.Show();
                // Sets the private mEmployeeKey as the Person button would, in place of opening
                // its picker.
                typeof(EditBadge).GetField("mEmployeeKey", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dlg, person);
                ComboBox clients = Get<ComboBox>(dlg, "cb_Client");
                // cb_Client's values are client key indexes, so the client is picked by
                // client.Index.
                clients.SelectedValue = client.Index;
                Get<TextBox>(dlg, "t_Comments").Text = "walk-in";
                // (Save would stop on a message box without them)
                Assert.NotNull(Get<PrimaryKey>(dlg, "mClientKey"));
                Assert.NotNull(Get<PrimaryKey>(dlg, "mBadgeTypeKey"));
                Get<Button>(dlg, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                Assert.Equal(string.Format("QX{0:00}0008", year), Query.QuickQuery(connMgr, dlg.BadgeKey, "badges", "BadgeNum", ""));
            }

            // Edit: a changed comment is written to the badge.
            using (EditBadge dlg = new EditBadge(connMgr, badge))
            {
                dlg.Show();
                Get<TextBox>(dlg, "t_Comments").Text = "lost, replaced";
                Get<Button>(dlg, "b_Save").PerformClick();
            }
            Assert.Equal("lost, replaced", Query.QuickQuery(connMgr, badge, "badges", "Comments", ""));
        }

        [Fact]
        public void BadgeReportNeedsAPhotoAndListsTheAliases()
        {
            ConnMgr connMgr = mDb.AdminSession();
            var (person, badge) = OpenBadge(connMgr, "Reported", "REP0001");
            PrimaryKey type = BadgingDb.TestType(connMgr, "Report Polygraph");
            NonQuery nq = new NonQuery(connMgr, "UPDATE testresults SET FK_TestTypes=@T WHERE FK_TestSeries=@S");
            nq.AddInputParameter("@T", type);
            nq.AddInputParameter("@S", Query.QuickQuery(connMgr, badge, "badges", "FK_Tests", 0L));
            nq.Run();
            nq.Close();
            Assert.Null(Badges.GetBadgeReport(connMgr, badge));

            Insert(connMgr, "empphotos", "FK_Employees=@E, Date=@D, Photo=@P", "@E", person, "@D", DateTime.Now, "@P", new byte[] { 1, 2, 3 });
            Insert(connMgr, "empaliases", "FK_Employees=@E, Name='Annie Rep'", "@E", person);
            Insert(connMgr, "empaliases", "FK_Employees=@E, Name='A. Reported'", "@E", person);
            var proxy = Badges.GetBadgeReport(connMgr, badge);
            // The report keeps its rows in a private DataTable mDT, with one row for the badge.
            // Result reads "Passed" because the test result has Failed=0.
            DataRow row = Get<DataTable>(proxy, "mDT").Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "REP0001", "Reported", "Passed", "Report Polygraph" }, new[] { row["BadgeNum"], row["LastName"], row["Result"], row["TestName"] });
            // The aliases come joined by "; " in no order this test relies on, so they are split
            // and sorted before comparing.
            Assert.Equal(new[] { "A. Reported", "Annie Rep" }, ((string)row["Aliases"]).Split(new[] { "; " }, StringSplitOptions.None).OrderBy(a => a).ToArray());
        }

        [Fact]
        public void ImportedListSkipsShortRowsAndRepeatedCodes()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey cat = Insert(connMgr, "badge_extcat", "Name='Watch list'");
            string file = System.IO.Path.GetTempFileName();
            // The rows are: a header, a full W1 row, a W2 row with only two fields, a repeat of
            // W1, and a row with no code. The file is imported twice below.
            System.IO.File.WriteAllLines(file, new[] { "Code,Last,First,Company,Note", "W1,smith,john,Acme,gate 4", "W2,doe", "W1,smith,john,Acme,again", ",brown,amy,Bolt,no code" });
            using (HQ.Badging.ExternalData form = new HQ.Badging.ExternalData(connMgr, null))
            {
                MethodInfo import = typeof(HQ.Badging.ExternalData).GetMethod("DoGeneralImport", BindingFlags.Instance | BindingFlags.NonPublic);
                import.Invoke(form, new object[] { file, cat, true });
                import.Invoke(form, new object[] { file, cat, true });
            }
            System.IO.File.Delete(file);
            Query q = new Query(connMgr, "SELECT RefCode, LastName FROM badge_external WHERE FK_BadgeExtCat=@C ORDER BY LastName", "badge_external");
            q.AddInputParameter("@C", cat);
            string[] rows = q.Run().Rows.Cast<DataRow>().Select(r => r["RefCode"] + " " + r["LastName"]).ToArray();
            q.Close();
            // the row without a code has nothing to match a repeat by: both imports keep it
            Assert.Equal(new[] { " " + NameFilter.Format("brown", false), " " + NameFilter.Format("brown", false), "W1 " + NameFilter.Format("smith", false) }, rows);
        }

        [Fact]
        public void BackgroundCheckAnswerIsSavedToTheTestResult()
        {
            ConnMgr connMgr = mDb.AdminSession();
            var (person, badge) = OpenBadge(connMgr, "Checked", "BGC0001");
            PrimaryKey type = BadgingDb.TestType(connMgr, "Court Records");
            PrimaryKey series = new PrimaryKey(Query.QuickQuery(connMgr, badge, "badges", "FK_Tests", 0L), PrimaryKey.EOwner.eUnknown);
            PrimaryKey result = Insert(connMgr, "testresults", "FK_TestSeries=@S, FK_TestTypes=@T", "@S", series, "@T", type);
            Insert(connMgr, "testanswers", "FK_TestTypes=@T, Descr='Clear', Failure=0", "@T", type);
            Insert(connMgr, "testanswers", "FK_TestTypes=@T, Descr='Record found', Failure=1", "@T", type);
            // a site on this machine (nothing listens there), left inactive for the other runs
            PrimaryKey site = Insert(connMgr, "bc_sites", "SiteName='Local court', Active=0, Site_Search='http://127.0.0.1:9/search', FK_TestTypes=@T", "@T", type);
            // as DoBackgroundChecks reads its sites
            Query q = new Query(connMgr, "SELECT bc_sites.*, bc_siteusers.Username, bc_siteusers.Password FROM bc_sites LEFT JOIN bc_siteusers ON bc_siteusers.FK_BCSites=bc_sites.PK_Index WHERE bc_sites.PK_Index=@Site", "bc_sites");
            q.AddInputParameter("@Site", site);
            HQ.BackgroundChecks.BCSite bcSite = new HQ.BackgroundChecks.BCSite(q.Run().Rows[0]);
            q.Close();

            // The viewer sits on a shown Form so that its controls are created before DoCheck and
            // Save run.
            using (Form host = new Form())
            using (HQ.BackgroundChecks.BCViewer viewer = new HQ.BackgroundChecks.BCViewer(connMgr, bcSite))
            {
                host.Controls.Add(viewer);
                host.Show();
                viewer.DoCheck(new HQ.BackgroundChecks.BCSearchParms { Owner = PrimaryKey.EOwner.eTestSeries, OwnerKey = series, TestSeriesKey = series, Search_LName = "Checked" });
                ComboBox answers = Get<ComboBox>(viewer, "cb_Result");
                // "Record found" is the answer stored with Failure=1, so saving it should mark the
                // result as failed.
                answers.SelectedItem = answers.Items.Cast<PKListItem>().Single(i => i.Text == "Record found");
                Get<TextBox>(viewer, "t_Comments").Text = "county 2019";
                viewer.Save();
                host.Close();
            }
            q = new Query(connMgr, "SELECT testanswers.Descr, testresults.Failed, testresults.Comments FROM testresults INNER JOIN testanswers ON testanswers.PK_Index=testresults.FK_TestAnswers WHERE testresults." + PrimaryKey.WhereClause, "testresults");
            result.AddWhereParms(q);
            DataRow row = q.Run().Rows[0];
            q.Close();
            // The row read is the result inserted above for this test type. So Save wrote the
            // answer, the failure and the comments into that existing result.
            Assert.Equal(new object[] { "Record found", true, "county 2019" }, new object[] { row["Descr"], Convert.ToBoolean(row["Failed"]), row["Comments"] });
        }

        [Fact]
        public void VideoRecorderOpensOneWindowPerArea()
        {
            ConnMgr connMgr = mDb.AdminSession();
            IVideoForm video = CameraForm.CreateVideo(connMgr, "General");
            try
            {
                Assert.True(video.Form.Visible);
                Assert.Equal("General", video.AreaName);
                // A second call for the same area gives back the same instance rather than opening
                // another window.
                Assert.Same(video, CameraForm.CreateVideo(connMgr, "General"));
            }
            finally
            {
                // Closing in finally keeps the window from staying open after a failed assertion.
                video.Form.Close();
            }
        }
    }
}
