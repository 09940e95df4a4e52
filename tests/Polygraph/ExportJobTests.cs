/*
 * Drives polygraph test exports end to end against the shared test database. The first test builds
 * an export definition directly in the tables and runs it the way the scheduled job does, checking
 * the CSV text and the file name. The second fills in and saves the Define Test Export dialog,
 * then checks the stored row, the Define Exports list and a reopened dialog. The third duplicates
 * an export from the list and checks that the copy gets its own individual and aggregate sections
 * and members. Each test opens an admin session from the injected TestDatabase fixture and builds
 * its rows through PolygraphData helpers.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// J136: test exports. A polygraph export defined for a client, naming the examinee's first
    /// and last name and one test type, run for this month as the scheduled run does, writes a CSV
    /// with the client's exam in it.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class ExportJobTests
    {
        /// <summary>
        /// Supplied by xUnit from the collection fixture, so every test here uses the same
        /// database.
        /// </summary>
        private readonly TestDatabase mDb;

        public ExportJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void AnExportWritesTheClientsExams()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // The name passed here is what the export text is later searched for.
            PolygraphData d = PolygraphData.Make(connMgr, "Exported");
            d.NewExam(connMgr);
            // PIOptions sets only the first and last name bits, and Active 1 makes the export
            // runnable.
            PrimaryKey export = PolygraphData.Insert(connMgr, "testexports", "Name", "Monthly Polygraphs", "FK_Clients", d.Client,
                "TestBasis", (int)PrimaryKey.EOwner.ePolygraph, "PIOptions", 0x1 | 0x4 /* first, last name */, "Active", 1);
            // An individual section limits the export to the one test type of the exam just
            // created.
            PolygraphData.Insert(connMgr, "testexports_ind", "FK_TestExports", export, "FK_TestTypes", d.TestType);

            // Tests.TestExportIO and Tests.AutoRunTestExport (the class Tests is hidden here by the namespace HQ.Tests)
            Type tests = typeof(ScheduledPolygraph).Assembly.GetType("HQ.Tests");
            // The period starts on the first of the month: on day 17, AddDays(-16) lands on day 1.
            // The end is tomorrow, so an exam dated today falls before it.
            object io = Activator.CreateInstance(tests.GetNestedType("TestExportIO"), export, DateTime.Today.AddDays(-DateTime.Today.Day + 1), DateTime.Today.AddDays(1));
            // The CSV is captured in memory rather than written to disk.
            StringWriter csv = new StringWriter();
            // A null target is passed because AutoRunTestExport is static. True is taken as a
            // successful run.
            Assert.True((bool)tests.GetMethod("AutoRunTestExport").Invoke(null, new object[] { connMgr, io, csv }));

            string text = csv.ToString();
            Assert.Contains("Dana", text);
            Assert.Contains("Exported", text);
            // The month is not zero-padded, so month 3 gives "Monthly Polygraphs 3-" followed by
            // the year.
            Assert.Equal("Monthly Polygraphs " + DateTime.Today.Month + "-" + DateTime.Today.Year + ".csv", io.GetType().GetProperty("Filename").GetValue(io));
        }

        /// <summary>
        /// Define Exports: a polygraph export filled in and saved in Define Test Export (as the
        /// list's Add opens it) is stored with its options and listed in Define Exports; opened
        /// again, it shows what was saved.
        /// </summary>
        [Fact]
        public void ADefinedExportIsSavedAndListed()
        {
            ConnMgr connMgr = mDb.AdminSession();
            AccessControl.Init(connMgr);   // as the program's start does after login
            // A null key opens the dialog for a new export.
            DefineTestExport dlg = new DefineTestExport(connMgr, PrimaryKey.EOwner.ePolygraph, null);
            // Showing the form creates its controls and runs its load before they are looked up.
            dlg.Show();
            PolygraphData.Find<TextBox>(dlg, "t_Name").Text = "Weekly Polygraph Export";
            PolygraphData.Find<CheckBox>(dlg, "c_PILName").Checked = true;
            PolygraphData.Find<CheckBox>(dlg, "c_PolyStatus").Checked = true;
            // The percentage is typed as a whole number and is expected to be stored as a fraction
            // (0.25 below).
            PolygraphData.Find<TextBox>(dlg, "t_Random").Text = "25";
            PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
            // An OK result is how the test tells that the save went through.
            Assert.Equal(DialogResult.OK, dlg.DialogResult);

            // The new row's key is read from the dialog's private field by reflection.
            PrimaryKey key = (PrimaryKey)PolygraphData.Field(dlg, "mExportKey");
            DataRow row = PolygraphData.Row(connMgr, "testexports", key);
            Assert.Equal((int)PrimaryKey.EOwner.ePolygraph, Convert.ToInt32(row["TestBasis"]));
            // Only the last-name box was checked, so PIOptions must equal that single flag.
            Assert.Equal(PolygraphData.TestsEnum("EPIOptions", "eLName"), Convert.ToInt64(row["PIOptions"]));
            Assert.Equal(PolygraphData.TestsEnum("EPolyIOptions", "eStatus"), Convert.ToInt64(row["PolyIOptions"]));
            // Compared to 3 decimal places to absorb floating-point storage.
            Assert.Equal(0.25, Convert.ToDouble(row["RandomPct"]), 3);

            EditTestExports list = new EditTestExports(connMgr, PrimaryKey.EOwner.ePolygraph);
            list.Show();
            Assert.Contains("Weekly Polygraph Export", PolygraphData.Find<ListView>(list, "lv_Exports").Items.Cast<ListViewItem>().Select(i => i.Text));
            list.Close();

            // Opening with the saved key loads the stored export, so the controls show what was
            // saved.
            DefineTestExport again = new DefineTestExport(connMgr, PrimaryKey.EOwner.ePolygraph, key);
            again.Show();
            Assert.Equal("Weekly Polygraph Export", PolygraphData.Find<TextBox>(again, "t_Name").Text);
            Assert.True(PolygraphData.Find<CheckBox>(again, "c_PolyStatus").Checked);
            // A box left unchecked must stay unchecked after the round trip.
            Assert.False(PolygraphData.Find<CheckBox>(again, "c_PIFName").Checked);
            Assert.Equal("25", PolygraphData.Find<TextBox>(again, "t_Random").Text);
            again.Close();
        }

        /// <summary>
        /// Define Exports' Dup, confirmed, copies an export with its individual test section and
        /// its aggregate section and members under the copy (the original keeps its own) and
        /// lists the copy.
        /// </summary>
        [Fact]
        public void ADuplicatedExportCopiesItsTestSections()
        {
            ConnMgr connMgr = mDb.AdminSession();
            AccessControl.Init(connMgr);
            PolygraphData d = PolygraphData.Make(connMgr, "Duplicated");
            // A random suffix keeps the name unique across runs, so the Single lookups find
            // exactly one row.
            string name = "Dup Export " + Guid.NewGuid().ToString("N").Substring(0, 6);
            PrimaryKey export = PolygraphData.Insert(connMgr, "testexports", "Name", name, "FK_Clients", d.Client,
                "TestBasis", (int)PrimaryKey.EOwner.ePolygraph, "PIOptions", 0x4, "Active", 1);
            // The distinct Options values (20 and 16 below) let the test prove they were carried
            // over to the copy.
            PolygraphData.Insert(connMgr, "testexports_ind", "FK_TestExports", export, "FK_TestTypes", d.TestType, "Options", 20);
            PrimaryKey agg = PolygraphData.Insert(connMgr, "testexports_agg", "FK_TestExports", export, "Name", "All polys", "Pass", "P", "Fail", "F", "Options", 16);
            PolygraphData.Insert(connMgr, "testexports_aggmem", "FK_TestExportsAgg", agg, "FK_TestTypes", d.TestType);

            EditTestExports list = new EditTestExports(connMgr, PrimaryKey.EOwner.ePolygraph);
            try
            {
                list.Show();
                ListView exports = PolygraphData.Find<ListView>(list, "lv_Exports");
                exports.Items.Cast<ListViewItem>().Single(i => i.Text == name).Selected = true;
                // The Dup handler asks for confirmation; the Confirm scope covers the click so
                // that question is answered.
                using (PolygraphData.Confirm())
                {
                    // The private click handler is invoked directly instead of clicking a button.
                    PolygraphData.Call(list, "b_Dup_Click", null, EventArgs.Empty);
                }
                Assert.Contains("Copy of " + name, exports.Items.Cast<ListViewItem>().Select(i => i.Text));
                // Pending window messages are processed before the form is closed.
                Application.DoEvents();
            }
            finally
            {
                // The form is closed even when an assertion inside the try fails.
                list.Close();
            }

            DataRow copy = PolygraphData.Rows(connMgr, "SELECT * FROM testexports WHERE Name=@N", "@N", "Copy of " + name).Single();
            PrimaryKey copyKey = new PrimaryKey(copy);
            // Keys are compared with == and a message, rather than with Assert.Equal.
            Assert.True(d.Client == new PrimaryKey(copy, "FK_Clients"), "the copy is not the client's");
            Assert.Equal(0x4, Convert.ToInt32(copy["PIOptions"]));
            DataRow ind = PolygraphData.Rows(connMgr, "SELECT * FROM testexports_ind WHERE FK_TestExports=@E", "@E", copyKey).Single();
            Assert.True(d.TestType == new PrimaryKey(ind, "FK_TestTypes"), "the individual section names another test type");
            Assert.Equal(20, Convert.ToInt32(ind["Options"]));
            DataRow copyAgg = PolygraphData.Rows(connMgr, "SELECT * FROM testexports_agg WHERE FK_TestExports=@E", "@E", copyKey).Single();
            Assert.Equal("All polys", copyAgg["Name"]);
            Assert.Equal("P", copyAgg["Pass"]);
            DataRow member = PolygraphData.Rows(connMgr, "SELECT * FROM testexports_aggmem WHERE FK_TestExportsAgg=@A", "@A", new PrimaryKey(copyAgg)).Single();
            Assert.True(d.TestType == new PrimaryKey(member, "FK_TestTypes"), "the aggregate member names another test type");
            // The original aggregate still has exactly one member, so the copy added its own
            // rather than taking the original's.
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT * FROM testexports_aggmem WHERE FK_TestExportsAgg=@A", "@A", agg));
        }
    }
}
