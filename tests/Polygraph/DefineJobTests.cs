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
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Suite");

            EditTestSuite dlg = new EditTestSuite(connMgr, d.TestType);
            dlg.Show();
            ListView questions = PolygraphData.Find<ListView>(dlg, "lv_Questions");
            string[] ids = questions.Items.Cast<ListViewItem>().SelectMany(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>()).Select(s => s.Text).ToArray();
            Assert.Contains("R1", ids);
            Assert.Contains("C1", ids);
            PolygraphData.Find<TextBox>(dlg, "t_Name").Text = "Suite Exam Renamed";
            PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
            Assert.Equal(DialogResult.OK, dlg.DialogResult);

            DataRow row = PolygraphData.Row(connMgr, "testtypes", d.TestType);
            Assert.Equal("Suite Exam Renamed", row["Name"]);
            Assert.Equal(PolygraphData.TestsEnum("ETestTypes", "ePolygraph"), Convert.ToInt64(row["Type"]) & PolygraphData.TestsEnum("ETestTypes", "ePolygraph"));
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
            PrimaryKey title = PolygraphData.Insert(connMgr, "titles", "Descr", "Officer", "CanSchedule", 1);
            string[] pool = { "Ames", "Byrd", "Cole" };
            foreach (string name in pool)
            {
                PrimaryKey e = PolygraphData.NewEmployee(connMgr, "Pat", name);
                NonQuery nq = new NonQuery(connMgr, "UPDATE employees SET FK_Divisions=@D, FK_Titles=@T WHERE PK_Index=@K");
                nq.AddInputParameter("@D", div);
                nq.AddInputParameter("@T", title);
                nq.AddInputParameter("@K", e);
                nq.Run();
                nq.Close();
            }
            PrimaryKey test = PolygraphData.Insert(connMgr, "testrandtypes", "FK_Divisions", div, "Active", 1, "AnnualPct", 50f, "CumSel", 0f,
                "Period", (byte)1 /* weekly */, "DOW", (byte)DayOfWeek.Friday);

            // RandomTests is internal: called as DefineRandomTest calls it (no selection list)
            object ran = typeof(ScheduledPolygraph).Assembly.GetType("HQ.RandomTests").GetMethod("RunRandomSelector")
                .Invoke(null, new object[] { connMgr, test, 2, null });
            Assert.True((bool)ran);

            DataRow ev = PolygraphData.Rows(connMgr, "SELECT * FROM actions_events WHERE ForeignKey=@D AND ForeignOwner=@O",
                "@D", div, "@O", (int)PrimaryKey.EOwner.eDivision).Single();
            string text = (string)ev["Comments"];
            Assert.Contains("Count:\t2", text);
            Assert.Equal(2, pool.Count(n => text.Contains(n + ", Pat")));
            DateTime next = (DateTime)PolygraphData.Row(connMgr, "testrandtypes", test)["NextDate"];
            Assert.Equal(DayOfWeek.Friday, next.DayOfWeek);
            Assert.InRange(next, DateTime.Today.AddDays(7), DateTime.Today.AddDays(13));
        }
    }
}
