using System;
using System.IO;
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
        private readonly TestDatabase mDb;

        public ExportJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void AnExportWritesTheClientsExams()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Exported");
            d.NewExam(connMgr);
            PrimaryKey export = PolygraphData.Insert(connMgr, "testexports", "Name", "Monthly Polygraphs", "FK_Clients", d.Client,
                "TestBasis", (int)PrimaryKey.EOwner.ePolygraph, "PIOptions", 0x1 | 0x4 /* first, last name */, "Active", 1);
            PolygraphData.Insert(connMgr, "testexports_ind", "FK_TestExports", export, "FK_TestTypes", d.TestType);

            // Tests.TestExportIO and Tests.AutoRunTestExport (the class Tests is hidden here by the namespace HQ.Tests)
            Type tests = typeof(ScheduledPolygraph).Assembly.GetType("HQ.Tests");
            object io = Activator.CreateInstance(tests.GetNestedType("TestExportIO"), export, DateTime.Today.AddDays(-DateTime.Today.Day + 1), DateTime.Today.AddDays(1));
            StringWriter csv = new StringWriter();
            Assert.True((bool)tests.GetMethod("AutoRunTestExport").Invoke(null, new object[] { connMgr, io, csv }));

            string text = csv.ToString();
            Assert.Contains("Dana", text);
            Assert.Contains("Exported", text);
            Assert.Equal("Monthly Polygraphs " + DateTime.Today.Month + "-" + DateTime.Today.Year + ".csv", io.GetType().GetProperty("Filename").GetValue(io));
        }
    }
}
