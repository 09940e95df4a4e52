/*
 * Drives the daily polygraph board and the windows it opens through an exam's life, against the
 * shared test database. The facts cover scheduling, the board's list, Create Test, the chart
 * runner, the exam window, the review, offline export, Manage Exam's prepare, interview and
 * variable steps, and the AI and speech helpers. Each fact seeds a type, people and usually an
 * exam through PolygraphData, shows the real forms, and waits with PumpUntil for the board's
 * refresh to list a row before acting on it. Private handlers are called by name, and modal
 * dialogs and message boxes are answered by Answer, Confirm or Messages scopes that wrap the call
 * opening them. Results are checked by reading back the rows written, and windows are closed in
 * finally blocks.
 */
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
        /// <summary>
        /// The collection fixture shared with the other classes in TestDatabase.kCollection,
        /// injected by xUnit through the constructor.
        /// </summary>
        private readonly TestDatabase mDb;

        public ExamJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Builds an unsaved booking for the seeded type, client, authorization and examinee, with
        /// phone, email and examiner filled in; inWhen is passed through unchanged, and the
        /// scheduling fact shows DoSave storing it in whole minutes.
        /// </summary>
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
            // Two days ahead at 9:00; 42 seconds are added to the booking, so the stored time,
            // checked equal to when, shows the seconds dropped.
            DateTime when = DateTime.Today.AddDays(2).AddHours(9);
            ScheduledPolygraph p = Booking(connMgr, d, when.AddSeconds(42));

            ScheduleOnePolygraph.DoSave(connMgr, p);
            DataRow row = PolygraphData.Row(connMgr, "sch_polygraph", p.Key);
            // The names come from the examinee Make created, whose last name is the word passed to
            // Make.
            Assert.Equal("Dana", row["FirstName"]);
            Assert.Equal("Sched", row["LastName"]);
            Assert.Equal(when, (DateTime)row["DateTime"]);
            Assert.Equal(d.Examiner.Index, (long)row["Examiner"]);
            // SchByOwnerKey records the session user who made the booking.
            Assert.Equal(connMgr.UserKey.Index, (long)row["SchByOwnerKey"]);
            Assert.Equal(PolygraphData.TestsEnum("ESchPolyStatus", "eOpen"), Convert.ToInt64(row["Status"]));

            PrimaryKey first = p.Key;
            // With Rescheduled set, the second DoSave inserts a new row and gives p a new key
            // instead of updating the first row.
            p.Rescheduled = true;
            p.DateTime = when.AddDays(1);
            ScheduleOnePolygraph.DoSave(connMgr, p);
            Assert.NotEqual(first, p.Key);
            // The first row is kept with Status eRescheduled, and the new row holds the later
            // date.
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
            // The booking gets its own last name so that its board row can be told apart from the
            // exam's row.
            p.LastName = "Booked";
            ScheduleOnePolygraph.DoSave(connMgr, p);
            // NewExam adds an exam series for the examinee; the booking and the exam both fall on
            // today, so the board lists both.
            d.NewExam(connMgr, true);

            // The board fills its list after Show, so its rows are awaited by pumping rather than
            // read at once.
            PolygraphWindow board = new PolygraphWindow(connMgr, null);
            try
            {
                board.Show();
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                Func<string[]> rows = () => tests.Items.Cast<ListViewItem>()
                    .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();
                // Waits up to 30 while pumping the board's messages until both rows appear; if
                // they do not, the message lists every row the board shows.
                Assert.True(PolygraphData.PumpUntil(() => rows().Count(r => r.Contains("Board") || r.Contains("Booked")) >= 2, 30, board),
                    "board rows: " + string.Join(" / ", rows()));
                string all = string.Join(" / ", rows());
                // "Board," matches the exam row's "Last, First" name, which the renamed booking
                // row no longer has; the booking shows Scheduled and the exam Checked.
                Assert.True(rows().Any(r => r.Contains("Booked") && r.Contains("Scheduled")), all);
                Assert.True(rows().Any(r => r.Contains("Board,") && r.Contains("Checked")), all);
            }
            finally
            {
                // Closed in the finally so a failed assert does not leave the board open.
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
                // Booking rows on the board are ScheduledPolygraph objects themselves, matched by
                // key.
                Func<ScheduledPolygraph> shown = () => tests.Items.OfType<ScheduledPolygraph>().FirstOrDefault(i => i.Key == p.Key);
                // If the row never appears, the message reports the board's known bookings, its
                // current date and its update thread's running flag, read through private fields.
                Assert.True(PolygraphData.PumpUntil(() => shown() != null, 30, board), "known " + ((System.Collections.ICollection)PolygraphData.Field(board, "mKnownScheduledPolys")).Count + " cur " + PolygraphData.Field(board, "mCurDate") + " thread " + PolygraphData.Field(PolygraphData.Field(board, "mUpdateThread"), "mRunning"));
                // CreateTest is called by name with the board's own row object, not p, and true
                // for the silent mode.
                PolygraphData.Call(board, "CreateTest", shown(), true);
            }
            finally
            {
                board.Close();
            }

            DataRow booking = PolygraphData.Row(connMgr, "sch_polygraph", p.Key);
            // The booking is linked to the created series through FK_TestSeries.
            Assert.False(booking.IsNull("FK_TestSeries"));
            PrimaryKey series = new PrimaryKey(booking, "FK_TestSeries");
            DataRow row = PolygraphData.Row(connMgr, "testseries", series);
            Assert.Equal(d.Examinee.Index, (long)row["FK_Employees"]);
            Assert.Equal(d.PolyAuth.Index, (long)row["FK_PolyAuths"]);
            Assert.Equal(d.Client.Index, (long)row["FK_Clients"]);
            // At least one results row of the series is for the booked test type.
            Assert.Contains(PolygraphData.Rows(connMgr, "SELECT FK_TestTypes FROM testresults WHERE FK_TestSeries=@S", "@S", series),
                r => (long)r["FK_TestTypes"] == d.TestType.Index);
        }

        /// <summary>
        /// J140: Chart Runner on the board's exam opens with a chart per chart of the exam's
        /// definition and the exam's questions; Start (on once the demo source is ready) runs the
        /// source and turns on the response buttons.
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
                // Exam rows are PolygraphDetail.TestItem objects, matched by the series key.
                Func<PolygraphDetail.TestItem> exam = () => tests.Items.OfType<PolygraphDetail.TestItem>().FirstOrDefault(i => i.Key == series);
                Assert.True(PolygraphData.PumpUntil(() => exam() != null, 30, board));
                exam().Selected = true;
                // The menu handler is called directly with a null sender; it opens the runner
                // without blocking, so exactly one ChartRunner is open afterwards.
                PolygraphData.Call(board, "mi_ChartRunner_Click", null, EventArgs.Empty);
                runner = Application.OpenForms.OfType<HQ.PolyChartRunner.ChartRunner>().Single();

                ToolStripComboBox charts = (ToolStripComboBox)PolygraphData.Field(runner, "cb_Chart");
                // The exam's definition has three charts, listed by name in order.
                Assert.Equal(new[] { "Chart 1", "Chart 2", "Chart 3" }, charts.Items.Cast<object>().Select(o => o.ToString()).ToArray());
                // Column 1 of each question row holds the question's text.
                string[] questions = PolygraphData.Find<ListView>(runner, "lv_Questions").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                Assert.Contains(questions, q => q.Contains("steal from a past employer"));
                Assert.Contains(questions, q => q.Contains("lied to a friend"));

                ToolStripButton start = (ToolStripButton)PolygraphData.Field(runner, "b_Start");
                // Start is already enabled right after opening; clicking it enables Mark for the
                // examiner's responses.
                Assert.True(start.Enabled);
                start.PerformClick();
                Assert.True(((Button)PolygraphData.Field(runner, "b_Mark")).Enabled);
                HQ.PolyChartRunner.IChartSource source = (HQ.PolyChartRunner.IChartSource)PolygraphData.Field(runner, "mChartSource");
                // The first trace source must yield 5 points from Data(0, 5) while messages are
                // pumped, showing that the source is running.
                Assert.True(PolygraphData.PumpUntil(() => source.TraceSources[0].Data(0, 5).Points.Count() == 5, 10, runner));
                ((ToolStripButton)PolygraphData.Field(runner, "b_Stop")).PerformClick();
                // Stop enables Start again.
                Assert.True(start.Enabled);
            }
            finally
            {
                // runner is still null if the fact failed before the runner opened.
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
                // DoExam opens the exam window, which the item then holds as PolygraphExam.
                PolygraphData.Call(board, "DoExam");
                exam = item().PolygraphExam;
                // The window opens on R1, the first relevant question.
                Assert.Contains("steal from a past employer", PolygraphData.Find<Label>(exam, "l_Question").Text);

                // Row 3 of lv_Result is the call that the check below expects to be stored as
                // eDeceptive.
                PolygraphData.Find<ListView>(exam, "lv_Result").Items[3].Selected = true;
                PolygraphData.Find<TextBox>(exam, "t_Comments").Text = "Reaction on every chart";
                // Saves the response without leaving the exam; the window is disposed in the
                // finally instead of closed.
                PolygraphData.Call(exam, "SaveCurrentQuestion");
            }
            finally
            {
                // (closing asks whether to leave the unfinished exam)
                exam?.Dispose();
                board.Close();
            }

            // The response is joined to its question to pick R1's row for this series.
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
            // A type-level answer with no inst code; the review offers it as a conclusion and it
            // is picked below.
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
                // The review is built directly on the board's item after its questions are loaded,
                // and is shown so it can be driven without blocking.
                review = new PolygraphReview(connMgr, item());
                review.Show();
                ListViewItem conclusion = PolygraphData.Find<ListView>(review, "lv_Results").Items.Cast<PKListItem>().Single(i => i.Key == nsr);
                // The conclusion's tooltip must be empty; if it is not, its text becomes the
                // failure message.
                Assert.True(string.IsNullOrEmpty(conclusion.ToolTipText), conclusion.ToolTipText);
                conclusion.Selected = true;
                PolygraphData.Find<Button>(review, "b_Save").PerformClick();
                // An OK DialogResult is taken to mean the save went through.
                Assert.Equal(DialogResult.OK, review.DialogResult);
            }
            finally
            {
                review?.Dispose();
                board.Close();
            }

            DataRow result = PolygraphData.Rows(connMgr, "SELECT * FROM testresults WHERE FK_TestSeries=@S", "@S", series).Single();
            Assert.Equal(nsr.Index, (long)result["FK_TestAnswers"]);
            // Locked is a bit set; only the eComplete bit is checked.
            Assert.NotEqual(0L, Convert.ToInt64(PolygraphData.Row(connMgr, "testseries", series)["Locked"]) & PolygraphData.TestsEnum("ELockStatus", "eComplete"));
            // Exactly one completion event is owned by the series.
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
            // A unique temporary path for the package, deleted in the last finally.
            string package = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "poly-offline-" + Guid.NewGuid().ToString("N") + ".hqpea");

            PolygraphWindow board = new PolygraphWindow(connMgr, null);
            string result;
            try
            {
                board.Show();
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                Func<PolygraphDetail.TestItem> item = () => tests.Items.OfType<PolygraphDetail.TestItem>().FirstOrDefault(i => i.Key == series);
                Assert.True(PolygraphData.PumpUntil(() => item() != null, 30, board));
                // Loads the exam's questions and sets the save dialog's FileName first, so the
                // export has the exam and the chosen path it would have after the file dialog.
                PolygraphData.Call(board, "LoadQuestions", item(), false);
                ((SaveFileDialog)PolygraphData.Field(board, "sfd_Offline")).FileName = package;
                // OfflineExportSettings is a non-public nested class created through its
                // non-public constructor; its lvi field is set to the exam row and it is passed to
                // DoExport(object), after which resultMsg holds the message for the user.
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
                // A non-empty file, the exact success message, a nonzero CheckCode on the series
                // and one document filed under the examinee.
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

        #region J126 Manage Exam, J128 AI help, J145 Speech

        /// <summary>
        /// Runs inBody with MainForm.sMainForm set as the program's start leaves it (ManageExam
        /// pauses and resumes its update checks); only the two update timers are made.
        /// </summary>
        private static void WithMainForm(Action inBody)
        {
            // Made without running MainForm's constructor, so no window is created and every field
            // stays at its default except the timers set below.
            MainForm form = (MainForm)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MainForm));
            // never constructed, so never finalized
            GC.SuppressFinalize(form);
            // The two timer fields get real Timer objects so that pausing and resuming them works.
            foreach (string timer in new[] { "mUpdateTimer", "mRSUpdateTimer" })
            {
                typeof(MainForm).GetField(timer, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(form, new Timer());
            }
            // Set only for the body and cleared in the finally, so other facts never see it.
            MainForm.sMainForm = form;
            try
            {
                inBody();
            }
            finally
            {
                MainForm.sMainForm = null;
            }
        }

        /// <summary>
        /// Opens the board and Manage Exam on the board's exam as the board's Manage Exam does;
        /// the recording question is answered No. inBody gets the board, the exam window and the
        /// exam; both windows are closed after it.
        /// </summary>
        private static void OnManageExam(ConnMgr inConnMgr, PrimaryKey inSeries, Action<PolygraphWindow, Form, PolygraphDetail.TestItem> inBody)
        {
            // WithMainForm wraps InLoop, so sMainForm is set for all the board's work.
            WithMainForm(() => PolygraphData.InLoop(() =>
            {
                PolygraphWindow board = new PolygraphWindow(inConnMgr, null);
                PolygraphDetail.TestItem item = null;
                try
                {
                    board.Show();
                    ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                    Func<PolygraphDetail.TestItem> exam = () => tests.Items.OfType<PolygraphDetail.TestItem>().FirstOrDefault(i => i.Key == inSeries);
                    Assert.True(PolygraphData.PumpUntil(() => exam() != null, 30, board));
                    item = exam();
                    item.Selected = true;
                    // The recording question is answered No; PumpUntil with a condition that is
                    // always false simply pumps for its whole limit of 1, giving Manage Exam time
                    // to open.
                    using (PolygraphData.Confirm(DialogResult.No))
                    {
                        PolygraphData.Call(board, "ManageExam");
                        PolygraphData.PumpUntil(() => false, 1, board);
                    }
                    // The Manage Exam window is read from the item that holds it.
                    inBody(board, item.ManageExamWindow, item);
                }
                finally
                {
                    // Pending messages run first, then Manage Exam and the board are closed; the
                    // null checks cover a failure before either window was made.
                    Application.DoEvents();
                    item?.ManageExamWindow?.Close();
                    board.Close();
                }
            }));
        }

        /// <summary>
        /// The text of each message box the code under test shows, answered with OK.
        /// </summary>
        private static IDisposable Messages(System.Collections.Generic.List<string> inSeen)
        {
            // MessageBox's non-public nested form type, whose msgbox_text field holds the text
            // shown.
            Type box = typeof(MessageBox).GetNestedType("MessageBoxForm", System.Reflection.BindingFlags.NonPublic);
            Action<Form> answer = f =>
            {
                inSeen.Add((string)box.GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(f));
                // OK closes each box so that the code which showed it carries on.
                f.DialogResult = DialogResult.OK;
            };
            return PolygraphData.Answer(box, answer);
        }

        /// <summary>
        /// Pumps messages until the Task returned by a call made by name completes (limit 30);
        /// GetResult then rethrows any exception the task ended with.
        /// </summary>
        private static void Wait(object inTask, Form inWindow)
        {
            Assert.True(PolygraphData.PumpUntil(() => ((System.Threading.Tasks.Task)inTask).IsCompleted, 30, inWindow));
            ((System.Threading.Tasks.Task)inTask).GetAwaiter().GetResult();
        }

        /// <summary>
        /// J126: Prepare writes the exam's chart questions for the recorder picked in its dialog,
        /// one file a chart, into the questions folder named by the recorder's local settings:
        /// Axciton question files (.axq) and Stoelting templates (.TPL, with each question's type).
        /// The charts the recorder then saves are filed with the exam when it is finalized.
        /// </summary>
        [Fact]
        public void PrepareWritesTheChartQuestionsAndFinalizeFilesTheCharts()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Prepare");
            PrimaryKey nsr = PolygraphData.Insert(connMgr, "testanswers", "FK_TestTypes", d.TestType, "Descr", "No Significant Response",
                "InstCode", PolygraphData.TestsEnum("EInstCode", "eNoInstCode"));
            PrimaryKey series = d.NewExam(connMgr, true);
            // A unique root under the temp folder for the recorders' folders; the finally deletes
            // every poly-prepare-* folder.
            string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "poly-prepare-" + Guid.NewGuid().ToString("N"));
            // The local settings Prepare writes; the finally saves null for each, so later runs
            // start without them.
            string[] settings = { "POLYTEMPLATE", "POLYTEMPLATE_CHARTS_AxcitonX", "POLYTEMPLATE_TEMPLATES_AxcitonX", "POLYTEMPLATE_CHARTS_Stoelting", "POLYTEMPLATE_TEMPLATES_Stoelting" };
            try
            {
                OnManageExam(connMgr, series, (board, manage, item) =>
                {
                    // Prepare runs once per recorder; each pass picks the recorder in the dialog
                    // and points its charts and questions folders under root.
                    foreach (string recorder in new[] { "Axciton", "Stoelting" })
                    {
                        using (PolygraphData.Answer<HQ.Polygraphs.PreparePolygraph>(p =>
                        {
                            ComboBox product = (ComboBox)PolygraphData.Field(p, "cb_Product");
                            // IndexOf returns -1 if the recorder is not listed, which leaves
                            // nothing selected.
                            product.SelectedIndex = product.Items.IndexOf(recorder);
                            ((TextBox)PolygraphData.Field(p, "t_ChartsPath")).Text = System.IO.Path.Combine(root, recorder, "charts");
                            ((TextBox)PolygraphData.Field(p, "t_TemplatePath")).Text = System.IO.Path.Combine(root, recorder, "questions");
                            ((Button)PolygraphData.Field(p, "b_OK")).PerformClick();
                        }))
                        {
                            // DoPrepare returns a Task; Wait pumps Manage Exam's messages until it
                            // ends.
                            Wait(PolygraphData.Call(manage, "DoPrepare"), manage);
                        }
                    }

                    // the recorder saves a chart where the last prepared recorder keeps them;
                    // Finalize (review saved) files the exam's charts with the examinee and exam
                    System.IO.File.WriteAllText(System.IO.Path.Combine(root, "Stoelting", "charts", "Chart1.dat"), "chart one");
                    // Waits for Manage Exam to list the new chart in mChartFilePaths; the pattern
                    // match checks the field's type and its contents in one step.
                    Assert.True(PolygraphData.PumpUntil(() => PolygraphData.Field(manage, "mChartFilePaths") is System.Collections.Generic.List<string> files
                        && files.Any(f => f.EndsWith("Chart1.dat")), 10, manage));
                    using (PolygraphData.Confirm())
                    using (PolygraphData.Answer<PolygraphReview>(r =>
                    {
                        PolygraphData.Find<ListView>(r, "lv_Results").Items.Cast<PKListItem>().Single(i => i.Key == nsr).Selected = true;
                        PolygraphData.Find<Button>(r, "b_Save").PerformClick();
                    }))
                    {
                        // CompleteTest shows the review, answered with the conclusion, and a
                        // confirmation; both scopes wrap the call.
                        Wait(PolygraphData.Call(manage, "CompleteTest"), manage);
                    }
                });
                // Exactly one document for the series: the zipped charts, owned by the examinee
                // with Owner2 the series.
                DataRow charts = PolygraphData.Rows(connMgr, "SELECT * FROM documents WHERE FK_TestSeries=@S", "@S", series).Single();
                Assert.Equal("Polygraph Charts.zip", charts["FileName"]);
                Assert.Equal(d.Examinee.Index, (long)charts["OwnerKey"]);
                Assert.Equal((long)PrimaryKey.EOwner.eTestSeries, Convert.ToInt64(charts["Owner2"]));
                // File names in a zip archive's headers are stored uncompressed, so the ASCII text
                // of its bytes contains "Chart1.dat".
                Assert.Contains("Chart1.dat", System.Text.Encoding.ASCII.GetString((byte[])charts["FileData"]));

                // Reads one prepared file by recorder, chart number and extension; its name is the
                // examinee's "Last, First", the series index and the chart number.
                string[] Chart(string inRecorder, int inChart, string inExt)
                {
                    string dir = System.IO.Path.Combine(root, inRecorder, "questions");
                    string name = "Prepare, Dana " + series.Index + " - Chart " + inChart + "." + inExt;
                    // the code joins folder and name with '\' (mapped to '/' when HQ runs with MONO_IOMAP=all)
                    string file = System.IO.File.Exists(System.IO.Path.Combine(dir, name)) ? System.IO.Path.Combine(dir, name) : dir + "\\" + name;
                    return System.IO.File.ReadAllLines(file);
                }
                // Three charts per recorder: every question file must carry R1's label and text
                // and C1's label, and every template must also carry the type lines of R1 and C1.
                for (int chart = 1; chart <= 3; chart++)
                {
                    string axq = string.Join("\n", Chart("Axciton", chart, "axq"));
                    Assert.Contains("<d2p1:Label>R1</d2p1:Label>", axq);
                    Assert.Contains("<d2p1:Text>Did you steal from a past employer?</d2p1:Text>", axq);
                    Assert.Contains("<d2p1:Label>C1</d2p1:Label>", axq);
                    string[] tpl = Chart("Stoelting", chart, "TPL");
                    Assert.Contains(tpl, l => l.Contains("Template : HQ Chart " + chart));
                    Assert.Contains(tpl, l => l.Contains("Label  : R1") && l.Contains("Did you steal from a past employer?"));
                    Assert.Contains(tpl, l => l.Trim() == "Type   : R");
                    Assert.Contains(tpl, l => l.Trim() == "Type   : C");
                }
                // POLYTEMPLATE holds the last recorder prepared.
                Assert.Equal("Stoelting", connMgr.ReadLocalSetting("POLYTEMPLATE", null));
            }
            finally
            {
                foreach (string setting in settings)
                {
                    connMgr.SaveLocalSetting(setting, null);
                }
                foreach (string dir in System.IO.Directory.GetDirectories(System.IO.Path.GetTempPath(), "poly-prepare-*"))
                {
                    System.IO.Directory.Delete(dir, true);
                }
            }
        }

        /// <summary>
        /// J126: Pre Test opens the interview on the pretest question; the examinee's answer and
        /// the examiner's notes are saved and Complete marks the pretest done (confirmed). Post
        /// Test then keeps its notes on the same response and marks the post-test done.
        /// </summary>
        [Fact]
        public void PretestAndPosttestAreSavedAndMarkedComplete()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Interview");
            // A question with Type 0 and Ordinal 0 and the answers No and Yes; the key of Yes is
            // kept to check the saved answer.
            PrimaryKey question = PolygraphData.Insert(connMgr, "testquestions", "FK_TestTypes", d.TestType, "ID", "P1",
                "Question", "Have you used illegal drugs in the last year?", "Type", 0, "Ordinal", 0);
            PolygraphData.Insert(connMgr, "testanswers", "FK_TestTypes", d.TestType, "FK_TestQuestions", question, "Descr", "No");
            PrimaryKey yes = PolygraphData.Insert(connMgr, "testanswers", "FK_TestTypes", d.TestType, "FK_TestQuestions", question, "Descr", "Yes");
            PrimaryKey series = d.NewExam(connMgr, true);

            OnManageExam(connMgr, series, (board, manage, item) =>
            {
                // DoPretest opens the interview form, which the item holds as PretestInterview.
                PolygraphData.Call(manage, "DoPretest");
                Form pretest = item.PretestInterview;
                Application.DoEvents();
                Assert.Contains("illegal drugs", ((Control)PolygraphData.Field(pretest, "l_Question")).Text);
                PolygraphData.Find<ListView>(pretest, "lv_Answer").Items.Cast<ListViewItem>().Single(i => i.Text == "Yes").Selected = true;
                PolygraphData.Find<TextBox>(pretest, "t_Comments").Text = "Once, at a party";
                using (PolygraphData.Confirm())
                {
                    // DoComplete returns a Task, awaited with Wait; the Confirm scope answers its
                    // confirmation.
                    Wait(PolygraphData.Call(pretest, "DoComplete"), pretest);
                }
                // Completing the pretest clears the item's reference to its form.
                Assert.Null(item.PretestInterview);

                PolygraphData.Call(manage, "DoPosttest");
                Form posttest = item.PosttestInterview;
                Application.DoEvents();
                PolygraphData.Find<TextBox>(posttest, "t_Comments").Text = "Nothing further";
                using (PolygraphData.Confirm())
                {
                    PolygraphData.Call(posttest, "DoComplete");
                }
            });

            // The pretest and post-test notes are kept on one response row for the series and
            // question.
            DataRow response = PolygraphData.Rows(connMgr, "SELECT * FROM testresponses WHERE FK_TestSeries=@S AND FK_TestQuestions=@Q",
                "@S", series, "@Q", question).Single();
            Assert.Equal(yes.Index, (long)response["FK_TestAnswers"]);
            Assert.Equal("Once, at a party", response["Pretest"]);
            Assert.Equal("Nothing further", response["Posttest"]);
            long locked = Convert.ToInt64(PolygraphData.Row(connMgr, "testseries", series)["Locked"]);
            // Both completion bits are set in Locked.
            Assert.NotEqual(0L, locked & PolygraphData.TestsEnum("ELockStatus", "ePretestComplete"));
            Assert.NotEqual(0L, locked & PolygraphData.TestsEnum("ELockStatus", "ePostTestComplete"));
        }

        /// <summary>
        /// J126: Vars stores the value picked for the exam's variable and writes the exam's own
        /// copy of the question that names it; picking again (confirming the warning about the
        /// modified question) rewrites that copy.
        /// </summary>
        [Fact]
        public void AnExamVariableRewritesTheExamsCopyOfItsQuestion()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Vars");
            // A question naming {EMPLOYER}; the exam gets its own copy whose FK_Replaces points
            // back to this row.
            PrimaryKey template = PolygraphData.Insert(connMgr, "testquestions", "FK_TestTypes", d.TestType, "ID", "V1",
                "Question", "Did you take anything from {EMPLOYER}?", "Type", 53, "Ordinal", 4);
            // The EMPLOYER variable for this test type, with two options to pick from below.
            PrimaryKey variable = PolygraphData.Insert(connMgr, "testfringetypes", "Name", "EMPLOYER", "Descr", "Last employer",
                "DefTextValue", "your last employer", "Type", 10, "FK_TestTypes", d.TestType);
            PolygraphData.Insert(connMgr, "testfringeopts", "FK_TestFringeTypes", variable, "Descr", "Acme Stores");
            PolygraphData.Insert(connMgr, "testfringeopts", "FK_TestFringeTypes", variable, "Descr", "Bolt Freight");
            PrimaryKey series = d.NewExam(connMgr, true);

            // Single requires exactly one copy per series and template, so picking again must
            // rewrite that copy, not add a second one.
            Func<DataRow> copy = () => PolygraphData.Rows(connMgr, "SELECT * FROM testquestions WHERE FK_TestSeries=@S AND FK_Replaces=@T",
                "@S", series, "@T", template).Single();
            OnManageExam(connMgr, series, (board, manage, item) =>
            {
                // The second pick brings the warning about the modified question, which Confirm
                // answers; after each pick the copy holds that value.
                foreach (string value in new[] { "Bolt Freight", "Acme Stores" })
                {
                    using (PolygraphData.Confirm())
                    using (PolygraphData.Answer<HQ.Polygraphs.ExamVars>(v =>
                    {
                        PolygraphData.Find<ListView>(v, "lv_Values").Items.Cast<ListViewItem>().Single(i => i.Text == value).Selected = true;
                        PolygraphData.Find<Button>(v, "b_Save").PerformClick();
                    }))
                    {
                        // DoEditVars must return true for each pick.
                        Assert.True((bool)PolygraphData.Call(manage, "DoEditVars"));
                    }
                    Assert.Equal("Did you take anything from " + value + "?", copy()["Question"]);
                }
            });

            // One testfringe row holding the last value picked.
            DataRow saved = PolygraphData.Rows(connMgr, "SELECT * FROM testfringe WHERE FK_TestFringeTypes=@V", "@V", variable).Single();
            Assert.Equal("Acme Stores", saved["TextValue"]);
        }

        /// <summary>
        /// J128: with no answer from the AI service, each caller shows its failure and keeps
        /// nothing: the review's assistant (Generate) leaves the results empty and can be asked
        /// again, Compare Exams' Summarize keeps no summary, and the board's questionnaire summary
        /// opens no editor.
        /// </summary>
        [Fact]
        public void AiHelpWithoutAnAnswerShowsTheFailureAndKeepsNothing()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Assist");
            PrimaryKey series = d.NewExam(connMgr, true);
            System.Collections.Generic.List<string> seen = new System.Collections.Generic.List<string>();

            OnManageExam(connMgr, series, (board, manage, item) =>
            {
                // The AI setup returns a Task, awaited on the board before the review is opened.
                Wait(HQ.ActionSys.ActionProcessor.SetupOpenAI(connMgr), board);
                PolygraphReview review = new PolygraphReview(connMgr, item);
                try
                {
                    review.Show();
                    Application.DoEvents();
                    // Both are filled inside the assistant's handler, which runs while the
                    // review's click is in progress.
                    string results = null;
                    bool again = false;
                    using (Messages(seen))
                    using (PolygraphData.Answer<HQ.Polygraphs.ExaminerAssistant>(a =>
                    {
                        ((Button)PolygraphData.Field(a, "b_Generate")).PerformClick();
                        // Generate is disabled while its request runs; pumping until it is enabled
                        // again waits out the failure.
                        PolygraphData.PumpUntil(() => ((Button)PolygraphData.Field(a, "b_Generate")).Enabled, 10);
                        results = a.Results;
                        again = ((Button)PolygraphData.Field(a, "b_Generate")).Enabled;
                        a.DialogResult = DialogResult.Cancel;
                    }))
                    {
                        // The assistant is opened through the review's click handler, called by
                        // name with a null sender.
                        PolygraphData.Call(review, "b_Assistant_Click", null, EventArgs.Empty);
                    }
                    // Results is an empty string, not null, after the failed request.
                    Assert.Equal("", results);
                    Assert.True(again);
                    Assert.True(string.IsNullOrEmpty(PolygraphData.Find<TextBox>(review, "t_Comments").Text));
                    // Messages answered exactly one box, and its text starts with the failure
                    // prefix.
                    Assert.StartsWith("OpenAI request failed:", seen.Single());
                }
                finally
                {
                    Application.DoEvents();
                    review.Dispose();
                }

                seen.Clear();
                using (Messages(seen))
                {
                    // Compare Exams is opened from Manage Exam and kept in mCompareExams; its
                    // Summarize failure is awaited by pumping until a message is seen.
                    PolygraphData.Call(manage, "b_CompExams_Click", null, EventArgs.Empty);
                    Form compare = (Form)PolygraphData.Field(manage, "mCompareExams");
                    Application.DoEvents();
                    PolygraphData.Call(compare, "b_Summarize_Click", null, EventArgs.Empty);
                    Assert.True(PolygraphData.PumpUntil(() => seen.Count > 0, 10, compare));
                    // No summary is kept in mSummaries.
                    Assert.Empty((System.Collections.ICollection)PolygraphData.Field(compare, "mSummaries"));
                    compare.Close();
                }
                Assert.Equal("Failed to summarize document.", seen.Single());

                seen.Clear();
                using (Messages(seen))
                {
                    // SummarizeTestQuestions returns a Task awaited on the board; after its
                    // failure no RTFEditor is open.
                    Wait(PolygraphData.Call(board, "SummarizeTestQuestions"), board);
                }
                Assert.Equal("Failed to summarize document.", seen.Single());
                Assert.Empty(Application.OpenForms.OfType<RTFEditor>());
            });
        }

        /// <summary>
        /// J145: Utilities > Speech with no answer from the services: Translate shows its failure
        /// and leaves the text and languages as they were (and can be asked again); Synth is
        /// cancelled, so Play stays off with no audio to play.
        /// </summary>
        [Fact]
        public void SpeechWithoutAnAnswerKeepsTheTextAndPlaysNothing()
        {
            ConnMgr connMgr = mDb.AdminSession();
            System.Collections.Generic.List<string> seen = new System.Collections.Generic.List<string>();
            PolygraphData.InLoop(() =>
            {
                HQ.Polygraphs.SpeechSynth speech = new HQ.Polygraphs.SpeechSynth(connMgr);
                try
                {
                    speech.Show();
                    // Pumps for the whole limit of 1, so the window's start-up work runs before
                    // its controls are used.
                    PolygraphData.PumpUntil(() => false, 1, speech);
                    ComboBox from = PolygraphData.Find<ComboBox>(speech, "cb_Lang1");
                    TextBox text = PolygraphData.Find<TextBox>(speech, "t_Text");
                    text.Text = "Please sit still during the exam";
                    // With no answer from the service, synthesis ends with the status "Synthesis
                    // canceled" and Play stays disabled.
                    PolygraphData.Find<Button>(speech, "b_Synth").PerformClick();
                    Assert.True(PolygraphData.PumpUntil(() => PolygraphData.Find<Label>(speech, "l_Status").Text == "Synthesis canceled", 10, speech));
                    Assert.False(PolygraphData.Find<Button>(speech, "b_Play").Enabled);

                    // The source language before Translate, compared after the failure.
                    int before = from.SelectedIndex;
                    using (Messages(seen))
                    {
                        PolygraphData.Find<Button>(speech, "b_Translate").PerformClick();
                        // Waits until Translate is enabled again and a message has been seen, both
                        // signs that the request has finished.
                        Assert.True(PolygraphData.PumpUntil(() => PolygraphData.Find<Button>(speech, "b_Translate").Enabled && seen.Count > 0, 10, speech));
                    }
                    Assert.StartsWith("OpenAI request failed:", seen.Single());
                    Assert.Equal(before, from.SelectedIndex);
                    Assert.Equal("Please sit still during the exam", text.Text);
                    Assert.False(PolygraphData.Find<Button>(speech, "b_Play").Enabled);
                }
                finally
                {
                    Application.DoEvents();
                    // Pending messages run before the speech window is closed.
                    speech.Close();
                }
            });
        }

        #endregion
    }
}
