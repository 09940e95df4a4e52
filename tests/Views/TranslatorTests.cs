/*
 * Tests CTranslator against a MariaDB database built for the run. ViewsDb recreates the database
 * and its login through the mysql command-line client, loads the views schema and hands out a
 * ConnMgr. TranslatorTests shares one ViewsDb across its tests and sets the static internal
 * translator in its constructor, which xUnit runs before each test. The tests cover lookups in
 * resources and enum members, falling back to defaults, translations saved per owner and language,
 * and translating a whole table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Resources;
using HQ;
using Xunit;

namespace HQ.Tests.Views
{
    /// <summary>
    /// A MariaDB database of its own holding db/01-views.sql, reached through the program's ConnMgr.
    /// </summary>
    public class ViewsDb
    {
        public const string kDatabase = "hq_views_test";
        public const string kLogin = "hq_views_test";
        public const string kPassword = "hq_views_test";
        public readonly ConnMgr ConnMgr;

        public ViewsDb()
        {
            // Walks up from the test binaries until a folder holding db is found. If none is
            // found, the path becomes null and Path.Combine throws.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "db")))
                root = Path.GetDirectoryName(root);
            // Runs without a database argument: it drops and recreates the database, and creates
            // and grants a login limited to 127.0.0.1.
            Mysql($"DROP DATABASE IF EXISTS {kDatabase}; CREATE DATABASE {kDatabase}; " +
                $"CREATE USER IF NOT EXISTS '{kLogin}'@'127.0.0.1' IDENTIFIED BY '{kPassword}'; " +
                $"GRANT ALL ON {kDatabase}.* TO '{kLogin}'@'127.0.0.1';", null);
            // Loads the schema inside the new database.
            Mysql(File.ReadAllText(Path.Combine(root, "db", "01-views.sql")), kDatabase);

            ConnMgr = new ConnMgr(kDatabase, Connection.EConnProtocol.eMySQL)
            {
                LoginName = kLogin,
                LoginPassword = kPassword,
                Database = kDatabase,
            };
            ConnMgr.SetDefServer(new Server("Test", "127.0.0.1", 3306, false));
        }

        private static void Mysql(string inSql, string inDatabase)
        {
            // Passes the database name, if any, as mysql's only argument and sends the SQL on
            // standard input.
            ProcessStartInfo psi = new ProcessStartInfo("mysql", inDatabase ?? "")
            {
                RedirectStandardInput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            using (Process p = Process.Start(psi))
            {
                p.StandardInput.Write(inSql);
                p.StandardInput.Close();
                // Standard error is read to the end before waiting, so mysql cannot stall on a
                // full pipe.
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                // A non-zero exit fails the test, with mysql's error text as the message.
                Assert.True(p.ExitCode == 0, err);
            }
        }
    }

    /// <summary>
    /// xUnit builds a single ViewsDb for this class, so saved translations persist between its
    /// tests.
    /// </summary>
    public class TranslatorTests : IClassFixture<ViewsDb>
    {
        private readonly ConnMgr mConnMgr;

        public TranslatorTests(ViewsDb inDb)
        {
            mConnMgr = inDb.ConnMgr;
            // As CLang.SetupDefaultCulture sets it: Properties.Resources is the default store.
            CTranslator.sInternalTranslator = new CTranslator(mConnMgr, PrimaryKey.EOwner.eStringLiteral, (CLang)null)
            {
                ResourceManager = new ResourceManager("HQ.Properties.Resources", typeof(CTranslator).Assembly),
            };
        }

        // Named like Tests.ELockStatus: an enum's key is "<EnumType>.<member>".
        private enum ELockStatus { ePretestComplete }

        [Fact]
        public void TranslateInternal_FindsTheKeyInTheResources()
        {
            // The default text is ignored when the key is found.
            Assert.Equal("All Divisions", CTranslator.TranslateInternal("s_AllDivisions", "not used"));
            Assert.Equal("Pre-test Complete", CTranslator.TranslateInternal(ELockStatus.ePretestComplete, "not used"));
        }

        [Fact]
        public void TranslateInternal_FallsBackToTheDefault()
        {
            Assert.Equal("Default text", CTranslator.TranslateInternal("s_NoSuchKey", "Default text"));
            // An enum member with no resource also falls back to the default.
            Assert.Equal("Default text", CTranslator.TranslateInternal(PrimaryKey.EOwner.eVideoRequest, "Default text"));
        }

        [Fact]
        public void Translate_ReadsWhatWasSavedPerOwnerAndLanguage()
        {
            PrimaryKey question = new PrimaryKey(41001L, PrimaryKey.EOwner.eTestQuestion);
            // Saves a Spanish translation for test question 41001.
            CTranslation saved = CTranslation.NewTranslation(CLang.Spanish, "¿Fuma usted?", PrimaryKey.EOwner.eTestQuestion, question);
            saved.Save(mConnMgr);

            CTranslation read = CTranslator.Translate(mConnMgr, PrimaryKey.EOwner.eTestQuestion, question, CLang.Spanish);
            Assert.Equal("¿Fuma usted?", read.Translation);
            Assert.True(read.Language == CLang.Spanish);
            // The same key under another owner type finds nothing, so lookups match on owner as
            // well as index.
            Assert.Null(CTranslator.Translate(mConnMgr, PrimaryKey.EOwner.eTestAnswers, question, CLang.Spanish));
            // With no English row saved, the passed default comes back as the translation.
            Assert.Equal("Do you smoke?", CTranslator.Translate(mConnMgr, PrimaryKey.EOwner.eTestQuestion, question, CLang.English, "Do you smoke?").Translation);

            // A changed text is updated, a cleared one deleted.
            List<CTranslation> all = CTranslator.LoadTranslations(mConnMgr, PrimaryKey.EOwner.eTestQuestion, question);
            // Only the one Spanish row exists for this question.
            Assert.Single(all);
            all[0].Translation = "¿Usted fuma?";
            all[0].Save(mConnMgr);
            Assert.Equal("¿Usted fuma?", CTranslator.Translate(mConnMgr, PrimaryKey.EOwner.eTestQuestion, question, CLang.Spanish).Translation);
            // Marking the row deleted and saving it removes it, so the next lookup returns null.
            all[0].Deleted = true;
            all[0].Save(mConnMgr);
            Assert.Null(CTranslator.Translate(mConnMgr, PrimaryKey.EOwner.eTestQuestion, question, CLang.Spanish));
        }

        [Fact]
        public void TranslateTable_ReplacesTheTranslatedColumns()
        {
            PrimaryKey flag = new PrimaryKey(12L, PrimaryKey.EOwner.eFlag);
            // Saves a Spanish text for the Name column of flag 12 only.
            CTranslation.NewTranslation(CLang.Spanish, "Revisar", PrimaryKey.EOwner.eFlag, flag, "Name").Save(mConnMgr);
            DataTable table = new DataTable();
            table.Columns.Add("PK_Index", typeof(long));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(12L, "Review");
            table.Rows.Add(13L, "Closed");

            // Rows are matched on PK_Index. Row 12 gets its translation, and row 13, with none
            // saved, keeps its text.
            CTranslator.TranslateTable(mConnMgr, table, new List<string> { "Name" }, PrimaryKey.EOwner.eFlag, CLang.Spanish);

            Assert.Equal("Revisar", table.Rows[0]["Name"]);
            Assert.Equal("Closed", table.Rows[1]["Name"]);
        }
    }
}
