/*
 * Checks that one-off importers run only when this machine's RUN_IMPORTERS setting names them, and
 * only once. The program's internal Importers.RunImporters is called through reflection, and
 * stored phone numbers are read back around each call. The test relies on running in this order:
 * nothing set, then a list with an unknown name and a known one, then a run after the setting has
 * been cleared.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Xunit;

namespace HQ.Tests.Administration
{
    /// <summary>
    /// J197: after login MainForm.StartApp runs the one-off importers this machine's setting
    /// RUN_IMPORTERS names, once.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class ImporterTests
    {
        private readonly TestDatabase mDb;

        public ImporterTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Item1 is read as whether any importer ran. The task list in Item2 is not used here.
        /// </summary>
        private static (bool, List<Task>) RunImporters(ConnMgr inConnMgr)
        {
            // Importers is internal to the program; StartApp calls it so
            return ((bool, List<Task>))typeof(ConnMgr).Assembly.GetType("HQ.App.Importers")
                .GetMethod("RunImporters").Invoke(null, new object[] { inConnMgr });
        }

        private static string Number(ConnMgr inConnMgr, PrimaryKey inKey)
        {
            Query q = new Query(inConnMgr, "SELECT Number FROM phonenums WHERE " + PrimaryKey.WhereClause, "phonenums");
            inKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();
            // Returns null when the row no longer exists, which the test uses to see a removed
            // empty entry.
            return dt.Rows.Count == 0 ? null : dt.Rows[0]["Number"] as string;
        }

        [Fact]
        public void NamedImporterRunsOnceAndUnknownNamesAreSkipped()
        {
            ConnMgr connMgr = mDb.AdminSession();
            NonQuery nq = new NonQuery(connMgr, "INSERT phonenums SET Number=@Number, Descr='Home'");
            nq.AddInputParameter("@Number", "(555) 010-0123");
            PrimaryKey formatted = nq.Run("phonenums");
            nq.Reset("INSERT phonenums SET Number='', Descr='Empty'");
            PrimaryKey empty = nq.Run("phonenums");
            nq.Close();

            // With no setting present, nothing runs and the formatted number is unchanged.
            Assert.False(RunImporters(connMgr).Item1);
            Assert.Equal("(555) 010-0123", Number(connMgr, formatted));

            // Unknown names in the list are skipped. The known one still runs, turning "(555)
            // 010-0123" into its digits, "5550100123", and removing the row whose number is empty.
            connMgr.SaveLocalSetting("RUN_IMPORTERS", "NoSuchImporter, FixPhoneNumbers");
            Assert.True(RunImporters(connMgr).Item1);
            Assert.Equal("5550100123", Number(connMgr, formatted));
            Assert.Null(Number(connMgr, empty));
            // The setting is left empty after the run, so a second call does nothing.
            Assert.Equal("", connMgr.ReadLocalSetting("RUN_IMPORTERS", null));
            Assert.False(RunImporters(connMgr).Item1);
        }
    }
}
