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

        private static PrimaryKey Insert(ConnMgr inConnMgr, string inTable, string inSet, params object[] inValues)
        {
            NonQuery nq = new NonQuery(inConnMgr, "INSERT " + inTable + " SET " + inSet);
            for (int i = 0; i < inValues.Length; i += 2)
            {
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
            PrimaryKey client = Insert(inConnMgr, "clients", "Name=@Name, Status=200", "@Name", inLastName + " Airport");
            PrimaryKey type = Insert(inConnMgr, "badgetypes", "Descr='SIDA', Sides=0");
            Insert(inConnMgr, "badge_clientauth", "FK_Clients=@C, FK_BadgeTypes=@T, ExpDur=6, ExpUnits=@U",
                "@C", client, "@T", type, "@U", (int)Badges.EExpUnits.eMonths);
            PrimaryKey person = Insert(inConnMgr, "employees", "FirstName='Ann', LastName=@L, FK_Divisions=1", "@L", inLastName);
            PrimaryKey series = Insert(inConnMgr, "testseries", "FK_Employees=@E, Locked=1", "@E", person);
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
            PrimaryKey flag = Insert(connMgr, "badge_alflags", "`Index`=3, Name='On hold', DefHide=1, Scope=0");
            NonQuery nq = new NonQuery(connMgr, "UPDATE badge_activelist SET Flags=8 WHERE FK_Badges=@B");
            nq.AddInputParameter("@B", hiddenBadge);
            nq.Run();
            nq.Close();

            using (BadgingWindow window = new BadgingWindow(connMgr, null))
            {
                ListView list = Get<ListView>(window, "lv_ActiveList");
                ListViewItem row = list.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "LST0001");
                Assert.Equal(new[] { "Listed", "Ann", Badges.Status(Badges.EStatus.eOpen) }, new[] { row.SubItems[2].Text, row.SubItems[3].Text, row.SubItems[4].Text });
                Assert.DoesNotContain(list.Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == "HID0001");

                // Show Hidden Items lists it with its flag.
                Get<ToolStripMenuItem>(window, "showHiddenItemsToolStripMenuItem").PerformClick();
                ListViewItem shown = list.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "HID0001");
                Assert.Equal("On hold", shown.SubItems[9].Text);

                // The search box narrows the list.
                MethodInfo filter = typeof(BadgingWindow).GetMethod("FilterActiveList", BindingFlags.Instance | BindingFlags.NonPublic);
                filter.Invoke(window, new object[] { null, "hid0" });
                Assert.Equal(new[] { "HID0001" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray());
            }
        }

        [Fact]
        public void IssueNeedsAPhotoThenSetsExpiryAndCharges()
        {
            ConnMgr connMgr = mDb.AdminSession();
            var (person, badge) = OpenBadge(connMgr, "Issued", "ISS0001");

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
            Assert.Equal((int)Badges.EChargeType.eBadgeIssue, Convert.ToInt32(q.Run().Rows.Cast<DataRow>().Single()["ChargeType"]));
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
                Assert.DoesNotContain(days.Single(d => d.Date == tomorrow).Controls.OfType<BadgeSchElement>(), e => e.Key == appt);
                Assert.Contains(days.Single(d => d.Date == tomorrow.AddDays(1)).Controls.OfType<BadgeSchElement>(), e => e.Key == appt);
                schedule.Shutdown();
            }
        }

        [Fact]
        public void NameOnTheSdnListIsFoundThroughItsAlias()
        {
            ConnMgr connMgr = mDb.AdminSession();
            Insert(connMgr, "sdn_persons", "OFAC_EntNum=777, Name='MORENO, Alvaro', SDNType='individual', Program='SDGT'");
            Insert(connMgr, "sdn_aliases", "OFAC_EntNum=777, OFAC_AltNum=1, AltType='aka', Name='MORENO, Al'");

            Type processor = typeof(Badges).Assembly.GetType("HQ.Badging.SDNProcessor");
            object proc = Activator.CreateInstance(processor, connMgr);
            System.Collections.IList results = (System.Collections.IList)processor.GetMethod("ValidateName").Invoke(proc, new object[] { "Al Moreno" });
            Assert.NotEmpty(results);

            results = (System.Collections.IList)processor.GetMethod("ValidateName").Invoke(proc, new object[] { "Zed Quorum" });
            Assert.Empty(results);
        }
    }
}
