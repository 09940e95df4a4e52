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
                Assert.True(PolygraphData.PumpUntil(() => shown() != null, 30, board), "known " + ((System.Collections.ICollection)PolygraphData.Field(board, "mKnownScheduledPolys")).Count + " cur " + PolygraphData.Field(board, "mCurDate") + " thread " + PolygraphData.Field(PolygraphData.Field(board, "mUpdateThread"), "mRunning"));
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

        /// <summary>
        /// J140: Chart Runner on the board's exam opens with a chart per chart of the exam's
        /// definition and the exam's questions.
        /// </summary>
        [Fact]
        public void ChartRunnerOpensWithTheExamsChartsAndQuestions()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Charts");
            PrimaryKey series = d.NewExam(connMgr, true);

            PolygraphWindow board = new PolygraphWindow(connMgr, null);
            Form runner = null;
            try
            {
                board.Show();
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                Func<PolygraphDetail.TestItem> exam = () => tests.Items.OfType<PolygraphDetail.TestItem>().FirstOrDefault(i => i.Key == series);
                Assert.True(PolygraphData.PumpUntil(() => exam() != null, 30, board));
                exam().Selected = true;
                PolygraphData.Call(board, "mi_ChartRunner_Click", null, EventArgs.Empty);
                runner = Application.OpenForms.OfType<HQ.PolyChartRunner.ChartRunner>().Single();

                ToolStripComboBox charts = (ToolStripComboBox)PolygraphData.Field(runner, "cb_Chart");
                Assert.Equal(new[] { "Chart 1", "Chart 2", "Chart 3" }, charts.Items.Cast<object>().Select(o => o.ToString()).ToArray());
                string[] questions = PolygraphData.Find<ListView>(runner, "lv_Questions").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                Assert.Contains(questions, q => q.Contains("steal from a past employer"));
                Assert.Contains(questions, q => q.Contains("lied to a friend"));
            }
            finally
            {
                runner?.Close();
                board.Close();
            }
        }

        /// <summary>
        /// J126: Begin Exam on the board's exam opens the exam window on the first relevant
        /// question; the examiner's call and comment are recorded as the question's response.
        /// </summary>
        [Fact]
        public void TheExamRecordsTheExaminersCallOnARelevantQuestion()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Result");
            PrimaryKey series = d.NewExam(connMgr, true);

            PolygraphWindow board = new PolygraphWindow(connMgr, null);
            PolygraphExam exam = null;
            try
            {
                board.Show();
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                Func<PolygraphDetail.TestItem> item = () => tests.Items.OfType<PolygraphDetail.TestItem>().FirstOrDefault(i => i.Key == series);
                Assert.True(PolygraphData.PumpUntil(() => item() != null, 30, board));
                item().Selected = true;
                PolygraphData.Call(board, "DoExam");
                exam = item().PolygraphExam;
                Assert.Contains("steal from a past employer", PolygraphData.Find<Label>(exam, "l_Question").Text);

                PolygraphData.Find<ListView>(exam, "lv_Result").Items[3].Selected = true;
                PolygraphData.Find<TextBox>(exam, "t_Comments").Text = "Reaction on every chart";
                PolygraphData.Call(exam, "SaveCurrentQuestion");
            }
            finally
            {
                // (closing asks whether to leave the unfinished exam)
                exam?.Dispose();
                board.Close();
            }

            DataRow response = PolygraphData.Rows(connMgr, "SELECT testresponses.* FROM testresponses INNER JOIN testquestions ON testquestions.PK_Index=FK_TestQuestions"
                + " WHERE testresponses.FK_TestSeries=@S AND testquestions.ID='R1'", "@S", series).Single();
            Assert.Equal(PolygraphData.TestsEnum("EInstCode", "eDeceptive"), Convert.ToInt64(response["InstResponseCode"]));
            Assert.Equal("Reaction on every chart", response["InstComments"]);
        }

        /// <summary>
        /// J127: Finalize opens the review of the board's exam; with a conclusion picked, Save
        /// stores it on the results row, marks the exam complete and records the completion event.
        /// </summary>
        [Fact]
        public void FinalizingStoresTheConclusionAndCompletesTheExam()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Final");
            PrimaryKey nsr = PolygraphData.Insert(connMgr, "testanswers", "FK_TestTypes", d.TestType, "Descr", "No Significant Response",
                "InstCode", PolygraphData.TestsEnum("EInstCode", "eNoInstCode"));
            PrimaryKey series = d.NewExam(connMgr, true);

            PolygraphWindow board = new PolygraphWindow(connMgr, null);
            PolygraphReview review = null;
            try
            {
                board.Show();
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                Func<PolygraphDetail.TestItem> item = () => tests.Items.OfType<PolygraphDetail.TestItem>().FirstOrDefault(i => i.Key == series);
                Assert.True(PolygraphData.PumpUntil(() => item() != null, 30, board));
                // what Finalize does before it shows the review (modeless here)
                PolygraphData.Call(board, "LoadQuestions", item(), false);
                review = new PolygraphReview(connMgr, item());
                review.Show();
                ListViewItem conclusion = PolygraphData.Find<ListView>(review, "lv_Results").Items.Cast<PKListItem>().Single(i => i.Key == nsr);
                Assert.True(string.IsNullOrEmpty(conclusion.ToolTipText), conclusion.ToolTipText);
                conclusion.Selected = true;
                PolygraphData.Find<Button>(review, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, review.DialogResult);
            }
            finally
            {
                review?.Dispose();
                board.Close();
            }

            DataRow result = PolygraphData.Rows(connMgr, "SELECT * FROM testresults WHERE FK_TestSeries=@S", "@S", series).Single();
            Assert.Equal(nsr.Index, (long)result["FK_TestAnswers"]);
            Assert.NotEqual(0L, Convert.ToInt64(PolygraphData.Row(connMgr, "testseries", series)["Locked"]) & PolygraphData.TestsEnum("ELockStatus", "eComplete"));
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT * FROM actions_events WHERE Event=@E AND OwnerKey=@S",
                "@E", PolygraphData.TestsEnum("ETestEvents", "ePolygraphCompleted"), "@S", series));
        }

        /// <summary>
        /// J135: Take Offline's export (the work it runs after the file is chosen) packages the
        /// exam into the chosen file, stamps the exam with the package's check code and files the
        /// package with the person's documents.
        /// </summary>
        [Fact]
        public void OfflineExportPackagesTheExamAndFilesIt()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Offline");
            PrimaryKey series = d.NewExam(connMgr, true);
            string package = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "poly-offline-" + Guid.NewGuid().ToString("N") + ".hqpea");

            PolygraphWindow board = new PolygraphWindow(connMgr, null);
            string result;
            try
            {
                board.Show();
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                Func<PolygraphDetail.TestItem> item = () => tests.Items.OfType<PolygraphDetail.TestItem>().FirstOrDefault(i => i.Key == series);
                Assert.True(PolygraphData.PumpUntil(() => item() != null, 30, board));
                PolygraphData.Call(board, "LoadQuestions", item(), false);
                ((SaveFileDialog)PolygraphData.Field(board, "sfd_Offline")).FileName = package;
                Type settingsType = typeof(PolygraphWindow).GetNestedType("OfflineExportSettings", System.Reflection.BindingFlags.NonPublic);
                object settings = Activator.CreateInstance(settingsType, true);
                settingsType.GetField("lvi").SetValue(settings, item());
                typeof(PolygraphWindow).GetMethod("DoExport", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                    null, new[] { typeof(object) }, null).Invoke(board, new[] { settings });
                result = (string)settingsType.GetField("resultMsg").GetValue(settings);
            }
            finally
            {
                board.Close();
            }

            try
            {
                Assert.True(new System.IO.FileInfo(package).Length > 0);
                Assert.Equal("The test has been exported and marked offline.  This file may now be sent to the examiner or the examiner can access it within HQ.", result);
                Assert.NotEqual(0L, Convert.ToInt64(PolygraphData.Row(connMgr, "testseries", series)["CheckCode"]));
                Assert.Single(PolygraphData.Rows(connMgr, "SELECT PK_Index FROM documents WHERE Owner=@O AND OwnerKey=@E",
                    "@O", (int)PrimaryKey.EOwner.eEmployee, "@E", d.Examinee));
            }
            finally
            {
                System.IO.File.Delete(package);
            }
        }
    }
}
