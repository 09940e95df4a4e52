using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// Mono's Windows Forms hangs when windows of two test threads are open at once: one class at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HQ.Tests
{
    /// <summary>
    /// One database for the whole run, made from db/*.sql by db/make-db (database hq_tests, with
    /// the settings of a program named HQTests), and the server the program ships in
    /// Servers\*.server. Needs MariaDB running with db/hq.cnf and the system root (make-db).
    /// Tests that use it join [Collection(TestDatabase.kCollection)].
    /// </summary>
    public class TestDatabase
    {
        public const string kCollection = "HQ database";
        // HQ_TEST_DB names another database (and settings and admin account) for a run beside others
        public static readonly string kDatabase = Environment.GetEnvironmentVariable("HQ_TEST_DB") ?? "hq_tests";
        public static readonly string kApp = kDatabase == "hq_tests" ? "HQTests" : "HQTests_" + kDatabase;
        public static readonly string kAdminLogin = kDatabase.Replace("_", "") + "_admin";
        public const string kAdminName = "Test Administrator";

        public TestDatabase()
        {
            AdminPassword = Guid.NewGuid().ToString("N");
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (root != null && !File.Exists(Path.Combine(root, "db", "make-db")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
            }
            if (root == null)
            {
                throw new Exception("db/make-db not found above " + AppDomain.CurrentDomain.BaseDirectory);
            }

            ProcessStartInfo psi = new ProcessStartInfo("bash", "db/make-db --replace --app " + kApp + " " + kDatabase)
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            psi.EnvironmentVariables["HQ_ADMIN_LOGIN"] = kAdminLogin;
            psi.EnvironmentVariables["HQ_ADMIN_NAME"] = kAdminName;
            psi.EnvironmentVariables["HQ_ADMIN_PASSWORD"] = AdminPassword;
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    throw new Exception("db/make-db failed: " + output);
                }
            }

            // The default entry of the shipped server files, read as the login dialog reads them:
            // name, T/F default, address, port, SSL.
            string serverFile = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Servers"), "*.server")
                .First(f => File.ReadAllLines(f)[1].StartsWith("T"));
            string[] lines = File.ReadAllLines(serverFile);
            LocalServer = new Server(lines[0], lines[2], lines[3], bool.Parse(lines[4]));
            LocalServer.Writeable = false;

            Connection.gUseSSL = LocalServer.SSL;
            ConnMgr admin = NewConnMgr();
            Query q = new Query(admin, "SELECT PK_Index FROM users WHERE LoginName=@LoginName", "users");
            q.AddInputParameter("@LoginName", kAdminLogin);
            AdminKey = new PrimaryKey(q.Run().Rows[0]);
            q.Close();
        }

        public string AdminPassword { get; private set; }
        public PrimaryKey AdminKey { get; private set; }
        public Server LocalServer { get; private set; }

        /// <summary>
        /// A session as MainForm makes it, with the server chosen as in the login dialog; not
        /// logged in (its connections use the administrator's credentials).
        /// </summary>
        public ConnMgr NewConnMgr()
        {
            ConnMgr connMgr = new ConnMgr(kApp, Connection.EConnProtocol.eMySQL);
            connMgr.SetDefServer(LocalServer);
            connMgr.LoginName = kAdminLogin;
            connMgr.LoginPassword = AdminPassword;
            return connMgr;
        }

        /// <summary>
        /// The administrator's session after login.
        /// </summary>
        public ConnMgr AdminSession()
        {
            ConnMgr connMgr = NewConnMgr();
            connMgr.UserKey = AdminKey;
            connMgr.UserName = kAdminName;
            connMgr.LoggedIn();
            return connMgr;
        }

        /// <summary>
        /// Inserts a row (column, value, column, value ...; names quoted, e.g. From) and gives back its key.
        /// </summary>
        public static PrimaryKey Insert(ConnMgr inConnMgr, string inTable, params object[] inColumnsAndValues)
        {
            string sql = "INSERT " + inTable + " SET ";
            for (int i = 0; i < inColumnsAndValues.Length; i += 2)
            {
                sql += (i > 0 ? ", " : "") + "`" + inColumnsAndValues[i] + "`=@" + inColumnsAndValues[i];
            }
            NonQuery nq = new NonQuery(inConnMgr, sql);
            for (int i = 0; i < inColumnsAndValues.Length; i += 2)
            {
                AddParm(nq, "@" + inColumnsAndValues[i], inColumnsAndValues[i + 1]);
            }
            PrimaryKey key = nq.Run((PrimaryKey)null);
            nq.Close();
            return key;
        }

        private static void AddParm(QueryBase inQuery, string inName, object inValue)
        {
            if (inValue is PrimaryKey)
                inQuery.AddInputParameter(inName, (PrimaryKey)inValue);
            else
                inQuery.AddInputParameter(inName, inValue);
        }

        /// <summary>
        /// The rows of a query (parameter name, value, name, value ...).
        /// </summary>
        public static System.Data.DataRow[] Rows(ConnMgr inConnMgr, string inSQL, params object[] inNamesAndValues)
        {
            Query q = new Query(inConnMgr, inSQL, "rows", false);
            for (int i = 0; i < inNamesAndValues.Length; i += 2)
            {
                AddParm(q, (string)inNamesAndValues[i], inNamesAndValues[i + 1]);
            }
            System.Data.DataTable dt = q.Run();
            q.Close();
            return dt.Rows.Cast<System.Data.DataRow>().ToArray();
        }
    }

    [CollectionDefinition(TestDatabase.kCollection)]
    public class TestDatabaseCollection : ICollectionFixture<TestDatabase>
    {
    }
}
