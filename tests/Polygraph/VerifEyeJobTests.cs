/*
 * Runs the VerifEye exam windows against a local VerifEye.exe process, started under mono for each
 * test on a free loopback port, that keeps its data in a temporary JSON store file. The nested
 * StandIn class starts that process and points the server value VerifEye_URL at it. On dispose it
 * puts the old value back, so each test keeps its service calls inside one using block. Database
 * rows come from PolygraphData and are changed through Run. Windows are driven inside
 * PolygraphData.InLoop, with PumpUntil polling for results that arrive asynchronously.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using HQ.Polygraphs;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// J141: VerifEye exams, against the VerifEye stand-in (stubs/VerifEye, started from the build
    /// output with two templates in its catalog; VerifEye_URL points at it).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class VerifEyeJobTests
    {
        /// <summary>
        /// The shared database of the TestDatabase collection, which xUnit passes to the
        /// constructor; each test opens its own admin session on it.
        /// </summary>
        private readonly TestDatabase mDb;

        public VerifEyeJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Owns the service process, its store file and the VerifEye_URL change for the life of one
        /// using block; Dispose undoes all three.
        /// </summary>
        private sealed class StandIn : IDisposable
        {
            private readonly Process mProcess;
            private readonly ConnMgr mConnMgr;
            private readonly string mOldURL;
            /// <summary>
            /// Temporary file the process is given as its store; a test may rewrite it to change
            /// what the service reports, as the watch test does.
            /// </summary>
            public readonly string StoreFile = Path.GetTempFileName();

            public StandIn(ConnMgr inConnMgr)
            {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up from the build output until a folder holding db/make-db is found, and
                // takes that folder as the repository root; the loop has no other exit, so the
                // file must exist in some parent folder.
                while (!File.Exists(Path.Combine(root, "db", "make-db")))
                {
                    root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
                }
                // The catalog holds two templates, ve-en and ve-es, which the tests later pick out
                // by their ids.
                File.WriteAllText(StoreFile, "{\"catalog\":[{\"templateId\":\"ve-en\",\"examName\":\"Integrity (English)\",\"examLocale\":\"en-US\"}," +
                    "{\"templateId\":\"ve-es\",\"examName\":\"Integrity (Spanish)\",\"examLocale\":\"es-MX\"}]}");
                // Binding to port 0 makes the system choose a free port; the listener is stopped
                // at once so the process can take that port.
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                int port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                ManualResetEventSlim up = new ManualResetEventSlim();
                mProcess = new Process { StartInfo = new ProcessStartInfo("mono",
                    $"\"{Path.Combine(root, "src", "bin", "Debug", "net48", "VerifEye", "VerifEye.exe")}\" {port} \"{StoreFile}\"")
                    { UseShellExecute = false, RedirectStandardOutput = true } };
                // The first line the process writes to standard output sets the event and counts
                // as the process being up; lines are only delivered once BeginOutputReadLine has
                // run.
                mProcess.OutputDataReceived += (s, e) => up.Set();
                mProcess.Start();
                mProcess.BeginOutputReadLine();
                // Waits at most 20 seconds (20000 ms) for that first line.
                Assert.True(up.Wait(20000), "the VerifEye stand-in did not start");
                mConnMgr = inConnMgr;
                // The old value is kept before the change so that Dispose can restore it for the
                // tests that follow.
                mOldURL = inConnMgr.GetServerValue("VerifEye_URL", null, true);
                // Points the server value at the chosen port, so calls made through VerifEye_URL
                // reach the local process.
                inConnMgr.SetServerValue("VerifEye_URL", $"http://127.0.0.1:{port}/api/verify/");
            }

            public void Dispose()
            {
                // The URL is restored first; WaitForExit then gives the killed process up to 5
                // seconds to end before its store file is deleted.
                mConnMgr.SetServerValue("VerifEye_URL", mOldURL);
                mProcess.Kill();
                mProcess.WaitForExit(5000);
                File.Delete(StoreFile);
            }
        }

        /// <summary>
        /// The polygraph rows of PolygraphData with the test type made a VerifEye exam.
        /// </summary>
        private static PolygraphData VerifEyeData(ConnMgr inConnMgr, string inName)
        {
            PolygraphData d = PolygraphData.Make(inConnMgr, inName);
            // Sets the Type of the exam's test type row to the eVerifEye value of ETestTypes,
            // which TestsEnum looks up by name, so the exam counts as a VerifEye exam.
            Run(inConnMgr, "UPDATE testtypes SET Type=@T WHERE PK_Index=@K", "@T", PolygraphData.TestsEnum("ETestTypes", "eVerifEye"), "@K", d.TestType);
            return d;
        }

        private static void Run(ConnMgr inConnMgr, string inSQL, params object[] inNamesAndValues)
        {
            NonQuery nq = new NonQuery(inConnMgr, inSQL);
            for (int i = 0; i < inNamesAndValues.Length; i += 2)
            {
                nq.AddInputParameter((string)inNamesAndValues[i], inNamesAndValues[i + 1] is PrimaryKey k ? k.Index : inNamesAndValues[i + 1]);
            }
            nq.Run();
            nq.Close();
        }

        /// <summary>
        /// Polls the message loop until the task is done instead of blocking on Result, so work the
        /// task needs on the window thread can still run; the assert fails if the task is not done
        /// within the limit of 30 given to PumpUntil.
        /// </summary>
        private static T Wait<T>(Task<T> inTask)
        {
            Assert.True(PolygraphData.PumpUntil(() => inTask.IsCompleted, 30));
            return inTask.Result;
        }

        /// <summary>
        /// J141: Manage VerifEye (Define Test Suites > VerifEye) maps the HQ type to a template
        /// (Set ID), makes the examinee a subject and creates a test link for the subject and that
        /// template at once; Select VE Test ID (the exam's VerifEye button) stores another template
        /// for one exam.
        /// </summary>
        [Fact]
        public void ManageVerifEyeMapsTheTypeAddsTheSubjectAndLinksATest()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = VerifEyeData(connMgr, "Vemap");
            PrimaryKey series = d.NewExam(connMgr, true);
            // All the window work and the queue check below run while the process is up; leaving
            // the block restores VerifEye_URL.
            using (StandIn service = new StandIn(connMgr))
            {
                PolygraphData.InLoop(() =>
                {
                    ManageVerifEye w = new ManageVerifEye(connMgr);
                    try
                    {
                        Task load = w.LoadData();
                        Assert.True(PolygraphData.PumpUntil(() => load.IsCompleted, 30));
                        // IsCompleted is also true for a failed load, so Wait is called afterwards
                        // to rethrow any exception the load ended with.
                        load.Wait();
                        w.Show();
                        // Column 1 of lv_VEExams holds the template id; the HQ exam row is matched
                        // by its name and by the language in column 3.
                        PolygraphData.Find<ListView>(w, "lv_VEExams").Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "ve-en").Selected = true;
                        PolygraphData.Find<ListView>(w, "lv_HQExams").Items.Cast<ListViewItem>()
                            .Single(i => i.Text == "Vemap Exam" && i.SubItems[3].Text == "English").Selected = true;
                        PolygraphData.Find<Button>(w, "b_SetID").PerformClick();
                        // Set ID stores the template in the test type's ExternalTestID
                        // asynchronously, so the row is polled for it with a limit of 20.
                        Assert.True(PolygraphData.PumpUntil(() => "ve-en".Equals(PolygraphData.Row(connMgr, "testtypes", d.TestType)["ExternalTestID"]), 20));

                        ListView people = PolygraphData.Find<ListView>(w, "lv_People");
                        PolygraphData.Find<TabControl>(w, "tabControl1").SelectedIndex = 1;
                        // Selecting the second tab starts loading the people; the private field
                        // mPeopleLoaded is read through PolygraphData.Field until it turns true.
                        Assert.True(PolygraphData.PumpUntil(() => (bool)PolygraphData.Field(w, "mPeopleLoaded"), 20));
                        // The handler answers the PickEmployee dialog that mi_AddSubject_Click
                        // opens: it selects the examinee's item by key and clicks Select.
                        using (PolygraphData.Answer<PickEmployee>(p =>
                        {
                            PolygraphData.Find<ListView>(p, "lv_Employees").Items.OfType<PKListItem>().Single(i => i.Key == d.Examinee).Selected = true;
                            PolygraphData.Find<Button>(p, "b_Select").PerformClick();
                        }))
                        {
                            // The menu handler is private, so it is called by name with a null
                            // sender.
                            PolygraphData.Call(w, "mi_AddSubject_Click", null, EventArgs.Empty);
                            Assert.True(PolygraphData.PumpUntil(() => people.Items.Count == 1, 20));
                        }
                        Assert.Equal("Dana Vemap", people.Items[0].Text);

                        people.Items[0].Selected = true;
                        // The GetComment dialog showing up is taken as the sign that a link was
                        // made; the handler marks it and answers No.
                        bool asked = false;
                        using (PolygraphData.Confirm())
                        using (PolygraphData.Answer<GetComment>(g =>
                        {
                            asked = true;
                            g.DialogResult = DialogResult.No;
                        }))
                        {
                            PolygraphData.Call(w, "mi_CreateLink_Click", null, EventArgs.Empty);
                            Assert.True(PolygraphData.PumpUntil(() => asked, 20), "no link was shown");
                        }
                        Application.DoEvents();
                    }
                    finally
                    {
                        w.Close();
                    }
                });
                // Outside the loop, the subject id stored for the examinee is read, and the
                // service's queue must hold exactly one test for that subject, built on ve-en as
                // Set ID mapped it.
                string subject = (string)PolygraphData.Rows(connMgr, "SELECT subjectID FROM verifeye_people WHERE FK_Employees=@E", "@E", d.Examinee).Single()["subjectID"];
                VerifEyeSupport.VEQueuedTest queued = VerifEyeSupport.VEQueuedTest.Get(connMgr, false).GetAwaiter().GetResult().Single(t => t.subjectId == subject);
                Assert.Equal("ve-en", queued.templateId);

                PolygraphData.InLoop(() =>
                {
                    // as ManageExam.tb_VerifEye_Click opens it for the exam
                    SelectVETestID select = new SelectVETestID(connMgr, series, null, d.TestType, "ve-en", true);
                    // The handler picks ve-es in the dialog that ShowIfValid opens, and the
                    // returned task must yield true.
                    using (PolygraphData.Answer<SelectVETestID>(s =>
                    {
                        PolygraphData.Find<ListView>(s, "lv_VEExams").Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "ve-es").Selected = true;
                        PolygraphData.Find<Button>(s, "b_Select").PerformClick();
                    }))
                    {
                        Assert.True(Wait(select.ShowIfValid(null, false)));
                    }
                });
                // The choice for this one exam is stored on the series row, in
                // OverrideExternalTestID.
                Assert.Equal("ve-es", PolygraphData.Row(connMgr, "testseries", series)["OverrideExternalTestID"]);
            }
        }

        /// <summary>
        /// J141: Watch VerifEye on an exam whose pretest is done waits for its test, shows the
        /// examinee and the link's state once the exam is linked, waits for the scoring when the
        /// test leaves the queue, and ends complete when the exam is. The exam's template can't be
        /// changed any more once its test is queued.
        /// </summary>
        [Fact]
        public void TheWatchFollowsTheExamFromItsLinkToItsScoring()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = VerifEyeData(connMgr, "Vewatch");
            // Maps the type to ve-en straight in the row, the same ExternalTestID value Set ID
            // writes in the first test.
            Run(connMgr, "UPDATE testtypes SET ExternalTestID='ve-en' WHERE PK_Index=@K", "@K", d.TestType);
            PrimaryKey series = d.NewExam(connMgr, true);
            // ORing in ePretestComplete keeps any other lock bits the new exam already has.
            Run(connMgr, "UPDATE testseries SET Locked=Locked|@P WHERE PK_Index=@K", "@P", PolygraphData.TestsEnum("ELockStatus", "ePretestComplete"), "@K", series);
            using (StandIn service = new StandIn(connMgr))
            {
                PolygraphData.InLoop(() =>
                {
                    WatchVerifEye.SetupWatcher(connMgr, series);
                    // SetupWatcher opens and caches a watcher for the series; GetCachedWatcher
                    // must then return it.
                    Assert.True(WatchVerifEye.GetCachedWatcher(series, out WatchVerifEye w));
                    try
                    {
                        Label status = PolygraphData.Find<Label>(w, "l_Status");
                        ProgressBar countdown = PolygraphData.Find<ProgressBar>(w, "pb_Timer");
                        // the watcher looks again when its countdown runs out (30 s): run it out
                        Func<string, bool> next = inStatus => PolygraphData.PumpUntil(() =>
                        {
                            // Each poll raises the bar to at least Maximum minus Step, leaving it
                            // one step from full so the watcher's next tick runs out the
                            // countdown; with Maximum 100 and Step 10 it would be set to 90.
                            countdown.Value = Math.Max(countdown.Value, countdown.Maximum - countdown.Step);
                            return status.Text == inStatus;
                        }, 20);
                        // Before any link exists the watcher waits for the test to be created.
                        Assert.True(PolygraphData.PumpUntil(() => status.Text == "Waiting for test creation...", 20), status.Text);

                        // the event server links the exam once its pretest is done (ProcessVerifEye)
                        Task.Run(async () =>
                        {
                            // The link is made on a pool thread, and the test waits for it there;
                            // the watcher picks it up on its next look.
                            VerifEyeSupport.HQTest exam = new VerifEyeSupport.HQTest(connMgr, series);
                            await exam.GetTestData();
                            // Create works on the exam data that GetTestData loaded just before,
                            // and must return a link.
                            Assert.NotNull(await VerifEyeSupport.VETestLink.Create(connMgr, exam, null));
                        }).Wait();
                        Assert.True(next("Link Created"), status.Text);
                        Assert.Equal("Dana Vewatch", PolygraphData.Find<Label>(w, "l_Examinee").Text);
                        Assert.Equal("Integrity (English)", PolygraphData.Find<Label>(w, "l_ExamType").Text);
                        // A false result from ShowIfValid shows the template can no longer be
                        // changed now that the test is queued.
                        Assert.False(Wait(new SelectVETestID(connMgr, series, null, null, null, true).ShowIfValid(null, true)));

                        // the examinee took the test: the service moves it from its queue to its repository
                        File.WriteAllText(service.StoreFile, File.ReadAllText(service.StoreFile).Replace("\"queue\"", "\"repository\""));
                        // The line above renames every quoted "queue" key in the store file to
                        // "repository", which moves the queued test; the watcher then waits for
                        // scoring.
                        Assert.True(next("Waiting for AES scoring..."), status.Text);
                        // Setting the eExamComplete bit on the series takes the watcher from
                        // waiting to Complete.
                        Run(connMgr, "UPDATE testseries SET Locked=Locked|@C WHERE PK_Index=@K", "@C", PolygraphData.TestsEnum("ELockStatus", "eExamComplete"), "@K", series);
                        Assert.True(next("Complete"), status.Text);
                        Application.DoEvents();
                    }
                    finally
                    {
                        // Closes the watcher inside the loop even when an assert has failed.
                        w.Close();
                    }
                });
            }
        }
    }
}
