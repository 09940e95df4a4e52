/*
 * Exercises the suite and random-pool definition screens against the shared test database. Each
 * fact opens an admin session from the TestDatabase fixture and seeds rows through PolygraphData
 * helpers. It then drives the real WinForms dialogs by finding controls by name and clicking them,
 * and reads the tables back to check what was stored. A dialog that the code under test opens
 * modally is handled by a PolygraphData.Answer scope that wraps the click opening it. Members the
 * test cannot reach directly are read or called by name through PolygraphData.Field,
 * PolygraphData.Call or reflection.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// Definitions behind the exams: J143 (test suites and their questions), J144 (random test
    /// pools and draws).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class DefineJobTests
    {
        /// <summary>
        /// The collection fixture for TestDatabase.kCollection, injected by xUnit through the
        /// constructor; every class in that collection uses the same database, and xUnit does not
        /// run them in parallel with one another.
        /// </summary>
        private readonly TestDatabase mDb;

        public DefineJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Edit Test Suite: the suite opens with its questions; renamed and saved, the row changes
        /// and the questions are kept once (not written again).
        /// </summary>
        [Fact]
        public void ASuiteOpensWithItsQuestionsAndSavesOnce()
        {
            // Make seeds a polygraph test type named from the word given; the asserts below rely
            // on that type already having the questions R1 and C1.
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Suite");

            EditTestSuite dlg = new EditTestSuite(connMgr, d.TestType);
            dlg.Show();
            ListView questions = PolygraphData.Find<ListView>(dlg, "lv_Questions");
            // Every subitem of every row is flattened into one array, so the check passes
            // whichever column shows the question ID.
            string[] ids = questions.Items.Cast<ListViewItem>().SelectMany(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>()).Select(s => s.Text).ToArray();
            Assert.Contains("R1", ids);
            Assert.Contains("C1", ids);
            PolygraphData.Find<TextBox>(dlg, "t_Name").Text = "Suite Exam Renamed";
            // PerformClick runs the Save handler synchronously, so DialogResult can be read on the
            // next line; OK is taken to mean the save went through.
            PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
            Assert.Equal(DialogResult.OK, dlg.DialogResult);

            DataRow row = PolygraphData.Row(connMgr, "testtypes", d.TestType);
            Assert.Equal("Suite Exam Renamed", row["Name"]);
            // Type is a bit set: masking with ePolygraph checks that the polygraph bit is still
            // set after the save, whatever other bits the row carries.
            Assert.Equal(PolygraphData.TestsEnum("ETestTypes", "ePolygraph"), Convert.ToInt64(row["Type"]) & PolygraphData.TestsEnum("ETestTypes", "ePolygraph"));
            // Exactly the two seeded IDs in ID order; a save that wrote the questions again would
            // add duplicate rows and fail this comparison.
            Assert.Equal(new[] { "C1", "R1" }, PolygraphData.Rows(connMgr, "SELECT ID FROM testquestions WHERE FK_TestTypes=@T ORDER BY ID", "@T", d.TestType)
                .Select(r => (string)r["ID"]).ToArray());
        }

        /// <summary>
        /// Define Random Test's Run Selector for a set quantity of a weekly division pool: two of
        /// the pool's three schedulable employees (the only ones with a schedulable title) are named in the division's selection event,
        /// and the next run falls on the pool's weekday a week on.
        /// </summary>
        [Fact]
        public void ARandomDrawTakesTheQuantityFromThePool()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey div = connMgr.GetDivision();
            // A title with CanSchedule set; only the three employees below are given it, so the
            // draw has exactly three candidates.
            PrimaryKey title = PolygraphData.Insert(connMgr, "titles", "Descr", "Officer", "CanSchedule", 1);
            string[] pool = { "Ames", "Byrd", "Cole" };
            foreach (string name in pool)
            {
                PrimaryKey e = PolygraphData.NewEmployee(connMgr, "Pat", name);
                // Moves each new employee into the session's division under that title, with one
                // NonQuery per employee that is closed after it runs.
                NonQuery nq = new NonQuery(connMgr, "UPDATE employees SET FK_Divisions=@D, FK_Titles=@T WHERE PK_Index=@K");
                nq.AddInputParameter("@D", div);
                nq.AddInputParameter("@T", title);
                nq.AddInputParameter("@K", e);
                nq.Run();
                nq.Close();
            }
            // A pool on the session's division: Active, AnnualPct 50, CumSel 0, weekly Period and
            // DOW Friday; NextDate is left for the selector to fill and is read back below.
            PrimaryKey test = PolygraphData.Insert(connMgr, "testrandtypes", "FK_Divisions", div, "Active", 1, "AnnualPct", 50f, "CumSel", 0f,
                "Period", (byte)1 /* weekly */, "DOW", (byte)DayOfWeek.Friday);

            // RandomTests is internal: called as DefineRandomTest calls it (no selection list)
            object ran = typeof(ScheduledPolygraph).Assembly.GetType("HQ.RandomTests").GetMethod("RunRandomSelector")
                .Invoke(null, new object[] { connMgr, test, 2, null });
            // The arguments are the session, the pool key, the quantity to draw (2) and null; the
            // call returns a bool, which must be true.
            Assert.True((bool)ran);

            // The draw is logged as an event owned by the division (ForeignOwner eDivision);
            // Single fails if there is none or more than one.
            DataRow ev = PolygraphData.Rows(connMgr, "SELECT * FROM actions_events WHERE ForeignKey=@D AND ForeignOwner=@O",
                "@D", div, "@O", (int)PrimaryKey.EOwner.eDivision).Single();
            // Comments holds the event's text, which the next lines search for the count and for
            // the drawn names.
            string text = (string)ev["Comments"];
            Assert.Contains("Count:\t2", text);
            // Each drawn employee appears as "Last, First"; exactly two of the three pool names
            // must occur, so the draw took neither fewer than the quantity nor the whole pool.
            Assert.Equal(2, pool.Count(n => text.Contains(n + ", Pat")));
            DateTime next = (DateTime)PolygraphData.Row(connMgr, "testrandtypes", test)["NextDate"];
            Assert.Equal(DayOfWeek.Friday, next.DayOfWeek);
            // The next Friday at least a week ahead always falls within Today+7 to Today+13: a run
            // on a Friday gives Today+7, and a run on a Saturday gives Today+13.
            Assert.InRange(next, DateTime.Today.AddDays(7), DateTime.Today.AddDays(13));
        }

        /// <summary>
        /// Brings the suite's Questions tab to the front (its buttons act only while shown).
        /// </summary>
        private static void QuestionsTab(EditTestSuite inSuite)
        {
            // The ListView's parent is the Questions TabPage and that page's parent is the
            // TabControl; the tab is selected and messages are pumped so its buttons are shown
            // before they are clicked.
            TabPage page = (TabPage)PolygraphData.Find<ListView>(inSuite, "lv_Questions").Parent;
            ((TabControl)page.Parent).SelectedTab = page;
            Application.DoEvents();
        }

        /// <summary>
        /// J143: a new suite (durations left empty, stored as "use the default") is saved with the
        /// question and answer added through Define_TestQuestion and Define_TestResult; reopened,
        /// Q Edit opens the saved question with its answer and a rewrite is stored (under Mono the
        /// question's editor threw while it chose the language).
        /// </summary>
        [Fact]
        public void ANewSuiteKeepsItsQuestionAndTheQuestionOpensAgain()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // The enum type is looked up by its nested name "HQ.Tests+ETestTypes" and the
            // eTopLevel value is boxed as that enum with Enum.ToObject, so Activator picks the
            // EditTestSuite constructor that takes it and opens a new suite.
            object topLevel = Enum.ToObject(typeof(ScheduledPolygraph).Assembly.GetType("HQ.Tests+ETestTypes"), PolygraphData.TestsEnum("ETestTypes", "eTopLevel"));
            using (EditTestSuite dlg = (EditTestSuite)Activator.CreateInstance(typeof(EditTestSuite), connMgr, topLevel))
            {
                dlg.Show();
                PolygraphData.Find<TextBox>(dlg, "t_Name").Text = "Hiring Suite";
                QuestionsTab(dlg);
                // The scopes are nested: Q Add opens Define_TestQuestion, and its Add Answer opens
                // Define_TestResult, so both handlers are set up before the outer click.
                using (PolygraphData.Answer<Define_TestResult>(answer =>
                {
                    PolygraphData.Find<TextBox>(answer, "t_Name").Text = "Yes";
                    // rb_Fail is what makes the answer's Failure code eFail, which is checked
                    // after the save.
                    PolygraphData.Find<RadioButton>(answer, "rb_Fail").Checked = true;
                    PolygraphData.Find<Button>(answer, "b_Save").PerformClick();
                }))
                using (PolygraphData.Answer<Define_TestQuestion>(question =>
                {
                    PolygraphData.Find<TextBox>(question, "t_Question").Text = "Have you used drugs at work?";
                    PolygraphData.Find<TextBox>(question, "t_ID").Text = "D1";
                    PolygraphData.Find<TextBox>(question, "t_Ordinal").Text = "1";
                    // Runs inside the question dialog's handler; the Define_TestResult it opens is
                    // answered by the outer scope.
                    PolygraphData.Find<Button>(question, "b_AnsAdd").PerformClick();
                    PolygraphData.Find<Button>(question, "b_Save").PerformClick();
                }))
                {
                    PolygraphData.Find<Button>(dlg, "b_QAdd").PerformClick();
                }
                PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                // Lets pending messages run before the using block disposes the dialog.
                Application.DoEvents();
            }

            // The new suite is found by name; Single requires exactly one "Hiring Suite" row in
            // the shared database.
            DataRow suite = PolygraphData.Rows(connMgr, "SELECT * FROM testtypes WHERE Name='Hiring Suite'").Single();
            // Duration boxes left empty are stored as NULL.
            Assert.True(suite.IsNull("Dur_Computer"));
            PrimaryKey suiteKey = new PrimaryKey(suite);
            DataRow saved = PolygraphData.Rows(connMgr, "SELECT * FROM testquestions WHERE FK_TestTypes=@T", "@T", suiteKey).Single();
            Assert.Equal("D1", saved["ID"]);
            DataRow yes = PolygraphData.Rows(connMgr, "SELECT * FROM testanswers WHERE FK_TestQuestions=@Q", "@Q", new PrimaryKey(saved)).Single();
            Assert.Equal("Yes", yes["Descr"]);
            Assert.Equal(PolygraphData.TestsEnum("EFailureCode", "eFail"), Convert.ToInt64(yes["Failure"]));

            // This constructor takes the saved suite's key, so the dialog loads that suite instead
            // of starting a new one.
            using (EditTestSuite dlg = new EditTestSuite(connMgr, suiteKey))
            {
                dlg.Show();
                QuestionsTab(dlg);
                // Q Edit acts on the selected row, so the only question is selected before the
                // click.
                PolygraphData.Find<ListView>(dlg, "lv_Questions").Items[0].Selected = true;
                string[] answers = null;
                using (PolygraphData.Answer<Define_TestQuestion>(question =>
                {
                    // The answers are captured inside the handler, while the question dialog is
                    // still open; the lambda writes them into the outer variable.
                    answers = PolygraphData.Find<ListView>(question, "lv_Answers").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                    PolygraphData.Find<TextBox>(question, "t_Question").Text = "Have you ever used drugs at work?";
                    PolygraphData.Find<Button>(question, "b_Save").PerformClick();
                }))
                {
                    PolygraphData.Find<Button>(dlg, "b_QEdit").PerformClick();
                }
                // The answer saved with the question loads back with it: exactly one answer,
                // "Yes".
                Assert.Equal(new[] { "Yes" }, answers);
                PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                Application.DoEvents();
            }
            // The question keeps its key, so the edit rewrote the existing row in place.
            Assert.Equal("Have you ever used drugs at work?", PolygraphData.Row(connMgr, "testquestions", new PrimaryKey(saved))["Question"]);
        }

        /// <summary>
        /// J143 Add Master: two exam types joined and saved give a master suite (a polygraph
        /// testtypes row flagged master) with the types as its testdeps and each question text once
        /// under it, pointing at the question it was copied from and with that question's answers;
        /// opened again it loads both types with each question linked to both.
        /// </summary>
        [Fact]
        public void AMasterSuiteKeepsItsJoinedTypesAndLoadsAsSaved()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // Two seeded types that share the question IDs R1 and C1; an answer is added to A's R1
            // so the copying of answers into the master can be checked.
            PolygraphData a = PolygraphData.Make(connMgr, "MasterA");
            PolygraphData b = PolygraphData.Make(connMgr, "MasterB");
            PrimaryKey r1 = new PrimaryKey(PolygraphData.Rows(connMgr, "SELECT PK_Index FROM testquestions WHERE FK_TestTypes=@T AND ID='R1'", "@T", a.TestType).Single());
            PolygraphData.Insert(connMgr, "testanswers", "FK_TestQuestions", r1, "Descr", "Yes", "Failure", 1);

            // The master editor's save is not read at once; messages are pumped until its
            // DialogResult turns OK.
            PolygraphData.InLoop(() =>
            {
                using (EditMasterSuite dlg = new EditMasterSuite(connMgr))
                {
                    dlg.Show();
                    using (PolygraphData.Answer<PKListDialog>(pick =>
                    {
                        // Selects exactly the two types and clears every other row before OK.
                        foreach (PKListItem i in PolygraphData.Find<ListView>(pick, "lv_Items").Items)
                            i.Selected = i.Key == a.TestType || i.Key == b.TestType;
                        PolygraphData.Find<Button>(pick, "b_OK").PerformClick();
                    }))
                    {
                        ((ToolStripButton)PolygraphData.Field(dlg, "b_AddTestType")).PerformClick();
                    }
                    ((ToolStripButton)PolygraphData.Field(dlg, "b_Save")).PerformClick();
                    // PumpUntil returns false if DialogResult never becomes OK within its limit,
                    // and the assert then fails.
                    Assert.True(PolygraphData.PumpUntil(() => dlg.DialogResult == DialogResult.OK));
                    Application.DoEvents();
                }
            });

            // The master is found through its testdeps row for A, and its PrimaryKey is built from
            // the MainTest column.
            PrimaryKey master = new PrimaryKey(PolygraphData.Rows(connMgr, "SELECT MainTest FROM testdeps WHERE SubTest=@A", "@A", a.TestType).Single(), "MainTest");
            // Type must equal ePolygraph | eMasterExam exactly, with no other bits set.
            Assert.Equal(PolygraphData.TestsEnum("ETestTypes", "ePolygraph") | PolygraphData.TestsEnum("ETestTypes", "eMasterExam"),
                Convert.ToInt64(PolygraphData.Row(connMgr, "testtypes", master)["Type"]));
            // The master depends on exactly the two chosen types, compared by ascending SubTest
            // with A listed first.
            Assert.Equal(new[] { a.TestType.Index, b.TestType.Index }, PolygraphData.Rows(connMgr, "SELECT SubTest FROM testdeps WHERE MainTest=@M ORDER BY SubTest", "@M", master)
                .Select(r => (long)r["SubTest"]).ToArray());
            DataRow[] questions = PolygraphData.Rows(connMgr, "SELECT * FROM testquestions WHERE FK_TestTypes=@M ORDER BY ID", "@M", master);
            // Each shared ID appears once under the master, not once for each joined type.
            Assert.Equal(new[] { "C1", "R1" }, questions.Select(r => (string)r["ID"]).ToArray());
            // In ID order questions[1] is R1, and its FK_RefQuestion points at A's R1, the
            // question that carries the answer.
            Assert.Equal(r1.Index, (long)questions[1]["FK_RefQuestion"]);
            Assert.Equal("Yes", PolygraphData.Rows(connMgr, "SELECT Descr FROM testanswers WHERE FK_TestQuestions=@Q", "@Q", new PrimaryKey(questions[1])).Single()["Descr"]);

            // Edit Suite on the master row opens it in the master editor, loaded as saved
            int types = 0;
            // These are set inside the Answer handler; their starting values (0, null and true)
            // make the asserts fail if the handler never runs.
            ListView[] linked = null;
            bool saveOn = true;
            PolygraphData.InLoop(() =>
            {
                using (Define_TestSuites suites = new Define_TestSuites(connMgr))
                {
                    suites.Show();
                    ListView list = PolygraphData.Find<ListView>(suites, "lv_Suites");
                    Func<PKListItem> row = () => list.Items.OfType<PKListItem>().FirstOrDefault(i => i.Key == master);
                    // The suites list fills after Show, so messages are pumped, with a limit of
                    // 10, until the master's row appears.
                    Assert.True(PolygraphData.PumpUntil(() => row() != null, 10));
                    row().Selected = true;
                    using (PolygraphData.Answer<EditMasterSuite>(dlg =>
                    {
                        types = PolygraphData.Find<ListView>(dlg, "lv_TestTypes").Items.Count;
                        // A recursive search finds every lv_LinkedQuestions control, one per
                        // question; two are expected, for C1 and R1, each listing both types.
                        linked = dlg.Controls.Find("lv_LinkedQuestions", true).Cast<ListView>().ToArray();
                        saveOn = ((ToolStripButton)PolygraphData.Field(dlg, "b_Save")).Enabled;
                        // Cancel closes the editor without saving.
                        dlg.DialogResult = DialogResult.Cancel;
                    }))
                    {
                        // DoEdit is called by name; on the master row it opens EditMasterSuite,
                        // which the Answer scope catches.
                        PolygraphData.Call(suites, "DoEdit");
                    }
                    Application.DoEvents();
                }
            });
            Assert.Equal(2, types);
            Assert.Equal(2, linked.Length);
            Assert.All(linked, l => Assert.Equal(2, l.Items.Count));
            // Save starts disabled because nothing has changed since loading.
            Assert.False(saveOn);
        }

        /// <summary>
        /// Points the session user's users row at inDivision; used both to move the user and to put
        /// the user back.
        /// </summary>
        private static void SetUsersDivision(ConnMgr inConnMgr, PrimaryKey inDivision)
        {
            NonQuery nq = new NonQuery(inConnMgr, "UPDATE users SET FK_Divisions=@D WHERE PK_Index=@U");
            nq.AddInputParameter("@D", inDivision);
            nq.AddInputParameter("@U", inConnMgr.UserKey);
            nq.Run();
            nq.Close();
        }

        /// <summary>
        /// J144: a new pool starts on the user's division; Define Random Test's Save stores the pool
        /// and, for a group pool, makes its managed
        /// group (named for the pool and test, a Requested column the pool points at, full rights
        /// for the user); the pool's Report counts its exams by reason and result (a cancelled one
        /// left out) and writes them to the report file.
        /// </summary>
        [Fact]
        public void ASavedPoolGetsItsGroupAndItsReportCountsTheExams()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Pool");
            PrimaryKey home = connMgr.GetDivision();
            // the user works in a division whose key is not the user's own
            PrimaryKey div = PolygraphData.Insert(connMgr, "divisions", "Name", "Pool North", "Active", 1);
            // The user's division is changed here and restored in the finally, so later facts on
            // the shared database see the original division.
            SetUsersDivision(connMgr, div);
            try
            {
                // A fresh session is opened after the change so that it sees the new division; the
                // finally also uses this session.
                connMgr = mDb.AdminSession();
                using (DefineRandomTest dlg = new DefineRandomTest(null, connMgr, null))
                {
                    dlg.Show();
                    // A new pool's division combo starts on the user's division, not on the
                    // session's home division.
                    Assert.Equal(div, ((PKListItem)PolygraphData.Find<ComboBox>(dlg, "cb_Division").SelectedItem)?.Key);
                    // A percentage as typed; it is stored as a fraction, checked below as 0.25.
                    PolygraphData.Find<TextBox>(dlg, "t_Pct").Text = "25";
                    using (PolygraphData.Answer<PKListDialog>(pick =>
                    {
                        PolygraphData.Find<ListView>(pick, "lv_Items").Items.Cast<PKListItem>().Single(i => i.Key == d.TestType).Selected = true;
                        PolygraphData.Find<Button>(pick, "b_OK").PerformClick();
                    }))
                    {
                        PolygraphData.Find<Button>(dlg, "b_TestType").PerformClick();
                    }
                    // Save writes the pool and, for a group pool, creates its group, column and
                    // permission rows.
                    PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                    Assert.Equal(DialogResult.OK, dlg.DialogResult);
                    Application.DoEvents();
                }
            }
            finally
            {
                SetUsersDivision(connMgr, home);
            }

            DataRow pool = PolygraphData.Rows(connMgr, "SELECT * FROM testrandtypes WHERE FK_TestTypes=@T", "@T", d.TestType).Single();
            Assert.Equal(div.Index, (long)pool["FK_Divisions"]);
            // Compared to 3 decimal places: the 25 typed becomes 0.25.
            Assert.Equal(0.25, Convert.ToDouble(pool["AnnualPct"]), 3);
            // The pool's FK_Groups names the group that Save created.
            DataRow group = PolygraphData.Row(connMgr, "empgroups", new PrimaryKey(pool, "FK_Groups"));
            // The group name ends with the test type's name after a "| " separator.
            Assert.EndsWith("| Pool Exam", (string)group["Name"]);
            Assert.Equal("Requested", PolygraphData.Row(connMgr, "empgroupfields", new PrimaryKey(pool, "Field_Requested"))["Name"]);
            // PermFlags -1 has every bit set: the user's full rights on the new group.
            Assert.Equal(-1, Convert.ToInt32(PolygraphData.Rows(connMgr, "SELECT PermFlags FROM empgroupperms WHERE FK_Groups=@G AND FK_Users=@U",
                "@G", new PrimaryKey(group), "@U", connMgr.UserKey).Single()["PermFlags"]));

            // a passed and a failed random exam, and a cancelled one, all today
            PrimaryKey poolKey = new PrimaryKey(pool);
            // The last names tag each exam's outcome: Cancel is locked eCancelled and the others
            // eComplete, and only Fail has Failed set.
            string[] names = { "Pass", "Fail", "Cancel" };
            foreach (string name in names)
            {
                PrimaryKey who = PolygraphData.NewEmployee(connMgr, "Ray", name);
                long locked = name == "Cancel" ? PolygraphData.TestsEnum("ELockStatus", "eCancelled") : PolygraphData.TestsEnum("ELockStatus", "eComplete");
                PrimaryKey series = PolygraphData.Insert(connMgr, "testseries", "FK_Employees", who, "FK_TestRandTypes", poolKey,
                    "Reason", (byte)2 /* random */, "Locked", locked);
                PolygraphData.Insert(connMgr, "testresults", "FK_TestSeries", series, "FK_TestTypes", d.TestType, "TestDate", DateTime.Now,
                    "Failed", name == "Fail" ? 1 : 0);
            }

            // The pool list window; its Report first asks for a date range and then shows a
            // confirmation, both answered by the scopes below.
            using (RandomTestTypes window = new RandomTestTypes(null, connMgr))
            {
                window.Show();
                ListViewItem row = PolygraphData.Find<ListView>(window, "lv_Tests").Items.Cast<PKListItem>().Single(i => i.Key == poolKey);
                row.Selected = true;
                // The report is written to the working folder under a name built from the pool
                // row's text; the finally deletes it whether or not the asserts pass.
                string file = "Random Test Report - " + row.Text + ".csv";
                try
                {
                    // Select keeps the dialog's default range, which must include today for the
                    // exams just inserted to be counted.
                    using (PolygraphData.Answer<GetTwoDates>(dates => PolygraphData.Find<Button>(dates, "b_Select").PerformClick()))
                    using (PolygraphData.Confirm())
                    {
                        PolygraphData.Find<Button>(window, "b_Report").PerformClick();
                    }
                    string[] lines = System.IO.File.ReadAllLines(file);
                    // Three lines in all, none of them for the cancelled exam.
                    Assert.Equal(3, lines.Length);
                    // Each exam line carries the last and first name, the reason as Random and the
                    // result as P or F.
                    Assert.Contains(lines, l => l.Contains(",Pass,Ray,") && l.Contains(",Random,P,"));
                    Assert.Contains(lines, l => l.Contains(",Fail,Ray,") && l.Contains(",Random,F"));
                    Assert.DoesNotContain(lines, l => l.Contains(",Cancel,Ray,"));
                }
                finally
                {
                    System.IO.File.Delete(file);
                }
                Application.DoEvents();
            }
        }
    }
}
