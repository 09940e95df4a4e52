using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// The daily polygraph board and the exam's way through it: J122 (board), J123 (scheduling).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class ExamJobTests
    {
        private readonly TestDatabase mDb;

        public ExamJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        private static ScheduledPolygraph Booking(ConnMgr inConnMgr, PolygraphData inData, DateTime inWhen)
        {
            ScheduledPolygraph p = new ScheduledPolygraph(inConnMgr, inWhen, inData.TestType, inData.Client, inData.PolyAuth, inData.Examinee);
            p.PhoneNum = "5125550100";
            p.EmailAddr = "examinee@example.test";
            p.ExaminerKey = inData.Examiner;
            return p;
        }

        /// <summary>
        /// J123: the scheduling dialog's save writes the booking (whole minutes, who booked it);
        /// a reschedule marks the old row Rescheduled and books a new one.
        /// </summary>
        [Fact]
        public void SchedulingWritesTheBookingAndARescheduleKeepsTheOldRow()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Sched");
            DateTime when = DateTime.Today.AddDays(2).AddHours(9);
            ScheduledPolygraph p = Booking(connMgr, d, when.AddSeconds(42));

            ScheduleOnePolygraph.DoSave(connMgr, p);
            DataRow row = PolygraphData.Row(connMgr, "sch_polygraph", p.Key);
            Assert.Equal("Dana", row["FirstName"]);
            Assert.Equal("Sched", row["LastName"]);
            Assert.Equal(when, (DateTime)row["DateTime"]);
            Assert.Equal(d.Examiner.Index, (long)row["Examiner"]);
            Assert.Equal(connMgr.UserKey.Index, (long)row["SchByOwnerKey"]);
            Assert.Equal(PolygraphData.TestsEnum("ESchPolyStatus", "eOpen"), Convert.ToInt64(row["Status"]));

            PrimaryKey first = p.Key;
            p.Rescheduled = true;
            p.DateTime = when.AddDays(1);
            ScheduleOnePolygraph.DoSave(connMgr, p);
            Assert.NotEqual(first, p.Key);
            Assert.Equal(PolygraphData.TestsEnum("ESchPolyStatus", "eRescheduled"), Convert.ToInt64(PolygraphData.Row(connMgr, "sch_polygraph", first)["Status"]));
            Assert.Equal(when.AddDays(1), (DateTime)PolygraphData.Row(connMgr, "sch_polygraph", p.Key)["DateTime"]);
        }

        /// <summary>
        /// J122: the board opened from the menu lists today's booking and today's exam with their
        /// status, and counts them in the schedule summary.
        /// </summary>
        [Fact]
        public void TheBoardListsTodaysBookingsAndExams()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Board");
            ScheduledPolygraph p = Booking(connMgr, d, DateTime.Today.AddHours(14));
            p.LastName = "Booked";
            ScheduleOnePolygraph.DoSave(connMgr, p);
            d.NewExam(connMgr, true);

            PolygraphWindow board = new PolygraphWindow(connMgr, null);
            try
            {
                board.Show();
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                Func<string[]> rows = () => tests.Items.Cast<ListViewItem>()
                    .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
                Assert.True(PolygraphData.PumpUntil(() => rows().Count(r => r.Contains("Board") || r.Contains("Booked")) >= 2, 30, board),
                    "board rows: " + string.Join(" / ", rows()));
                string all = string.Join(" / ", rows());
                Assert.True(rows().Any(r => r.Contains("Booked") && r.Contains("Scheduled")), all);
                Assert.True(rows().Any(r => r.Contains("Board,") && r.Contains("Checked")), all);
            }
            finally
            {
                board.Close();
            }
        }
        /// <summary>
        /// J124: Create Test on a booking (silently, as the check-in does) makes the exam: a test
        /// series for the examinee under the authorization, its results row, and the booking's link.
        /// </summary>
        [Fact]
        public void CreatingTheTestMakesTheSeriesAndLinksTheBooking()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Create");
            ScheduledPolygraph p = Booking(connMgr, d, DateTime.Today.AddHours(10));
            ScheduleOnePolygraph.DoSave(connMgr, p);

            PolygraphWindow board = new PolygraphWindow(connMgr, null);
            try
            {
                board.Show();
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                Func<ScheduledPolygraph> shown = () => tests.Items.OfType<ScheduledPolygraph>().FirstOrDefault(i => i.Key == p.Key);
                Assert.True(PolygraphData.PumpUntil(() => shown() != null, 30, board));
                PolygraphData.Call(board, "CreateTest", shown(), true);
            }
            finally
            {
                board.Close();
            }

            DataRow booking = PolygraphData.Row(connMgr, "sch_polygraph", p.Key);
            Assert.False(booking.IsNull("FK_TestSeries"));
            PrimaryKey series = new PrimaryKey(booking, "FK_TestSeries");
            DataRow row = PolygraphData.Row(connMgr, "testseries", series);
            Assert.Equal(d.Examinee.Index, (long)row["FK_Employees"]);
            Assert.Equal(d.PolyAuth.Index, (long)row["FK_PolyAuths"]);
            Assert.Equal(d.Client.Index, (long)row["FK_Clients"]);
            Assert.Contains(PolygraphData.Rows(connMgr, "SELECT FK_TestTypes FROM testresults WHERE FK_TestSeries=@S", "@S", series),
                r => (long)r["FK_TestTypes"] == d.TestType.Index);
        }
    }
}
