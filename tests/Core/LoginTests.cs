/*
 * Rebuilds the login path in test code. NameList reads the offered users with the user-list
 * account, and UserRow picks one of them by login name. Login then loads that row and the password
 * into the ConnMgr, connects, checks the LOGIN permission, and only after that calls LoggedIn. The
 * tests cover a right password, a wrong one whose server message is passed back, and a user who
 * can connect but lacks LOGIN. Login must set the ConnMgr's identity before Connect is called.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace HQ.Tests.Core
{
    /// <summary>
    /// The login as ConnectDialog does it: the name list read with the user-list account, then a
    /// connection as the chosen user's own MariaDB account and the LOGIN permission.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class LoginTests
    {
        private readonly TestDatabase mDb;

        public LoginTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// ConnectDialog.b_Login_Click up to LoggedIn; false when the dialog would refuse.
        /// </summary>
        private static bool Login(ConnMgr inConnMgr, DataRow inUserRow, string inPassword, out string outError)
        {
            // The user's key, names and password go onto the ConnMgr before Connect, and they stay
            // set even when the attempt fails.
            inConnMgr.UserKey = new PrimaryKey(inUserRow, PrimaryKey.EOwner.eUnknown);
            inConnMgr.UserName = inUserRow["FullName"] as string;
            inConnMgr.LoginName = inUserRow["LoginName"] as string;
            inConnMgr.LoginPassword = inPassword;
            outError = null;

            Connection scratchConn = inConnMgr.Connect(false);
            // Success needs a non-null, connected connection. It is closed at once because only
            // the test of the credentials matters here.
            if ((scratchConn != null) && (scratchConn.Connected == true))
            {
                scratchConn.Close();
                // A right password without LOGIN returns false with outError still null, which
                // lets a caller tell this refusal apart from a failed connection.
                if (inConnMgr.Allows(Permissions.kLogin) == false)
                {
                    return false;
                }
                inConnMgr.LoggedIn();
                return true;
            }
            // A null connection gives an empty string, and a failed one gives its own Error text,
            // such as the server's refusal message.
            outError = scratchConn != null ? scratchConn.Error : "";
            return false;
        }

        /// <summary>
        /// ConnectDialog.GetNamesList: the users the dialog offers.
        /// </summary>
        private static DataTable NameList(ConnMgr inConnMgr)
        {
            // The list is read before anyone is logged in, so it uses the separate user-list
            // credentials rather than the session's.
            Connection scratchConn = inConnMgr.Connect(inConnMgr.UserListLogin, inConnMgr.UserListPassword, inConnMgr.UserDatabase, false);
            Assert.False(scratchConn.HasError, scratchConn.Error);
            // Lists only active users whose division belongs to the agency with key 1, ordered by
            // full name. Whether a password is set is computed in SQL as HasUserPasswordSet.
            string SQLStr = "SELECT users.PK_Index, LoginName, FullName, UserPassword IS NOT NULL AS HasUserPasswordSet FROM users INNER JOIN divisions ON users.FK_Divisions=divisions.PK_Index WHERE users.Active=@Active AND divisions.FK_Agencies=@FK_Agencies ORDER BY FullName";
            Query sqlStmt = new Query(scratchConn, SQLStr, "users");
            sqlStmt.ReportAllErrors = true;
            sqlStmt.AddInputParameter("@Active", true);
            sqlStmt.AddInputParameter("@FK_Agencies", 1);
            DataTable t = sqlStmt.Run();
            // The scratch connection is killed once the table is filled, and the returned
            // DataTable is still read afterwards.
            scratchConn.Kill();
            sqlStmt.Close();
            return t;
        }

        private DataRow UserRow(ConnMgr inConnMgr, string inLogin)
        {
            // Single throws if the login is missing or listed twice, so a bad setup fails at the
            // lookup rather than at login.
            return NameList(inConnMgr).Rows.Cast<DataRow>().Single(r => r["LoginName"] as string == inLogin);
        }

        [Fact]
        public void RightPasswordLogsIn()
        {
            ConnMgr connMgr = mDb.NewConnMgr();
            // Clearing the stored name and password makes the login depend only on what Login
            // sets.
            connMgr.LoginName = null;
            connMgr.LoginPassword = null;
            DataRow row = UserRow(connMgr, TestDatabase.kAdminLogin);

            string error;
            Assert.True(Login(connMgr, row, mDb.AdminPassword, out error), error);
            Assert.True(connMgr.ValidatedCredentials);
            Assert.NotNull(connMgr.ServerManager);
            Assert.False(connMgr.ReadOnly);
            Assert.Equal(mDb.AdminKey, connMgr.UserKey);
            // the next start offers the same user
            Assert.Equal(TestDatabase.kAdminLogin, new ConnMgr(TestDatabase.kApp, Connection.EConnProtocol.eMySQL).LoginName);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheServersReason()
        {
            ConnMgr connMgr = mDb.NewConnMgr();
            DataRow row = UserRow(connMgr, TestDatabase.kAdminLogin);

            string error;
            Assert.False(Login(connMgr, row, mDb.AdminPassword + "x", out error));
            // The message comes from the server, so the check looks for its wording.
            Assert.Contains("Access denied", error);
            Assert.False(connMgr.ValidatedCredentials);
            // reads on the failed session come back empty instead of throwing
            Query q = new Query(connMgr, "SELECT * FROM users", "users");
            Assert.Equal(0, q.Run().Rows.Count);
            q.Close();
        }

        [Fact]
        public void UserWithoutLoginPermissionIsRefused()
        {
            // a user made as ManageUsers makes one: account, grant, users row; no permissions
            ConnMgr admin = mDb.AdminSession();
            // IF NOT EXISTS lets the test run again on the same server. The grant lets the account
            // connect, so the refusal can only come from the missing permission.
            NonQuery nq = new NonQuery(admin, "CREATE USER IF NOT EXISTS 'hqtests_nologin'@'%' IDENTIFIED BY 'nologin-pw'");
            nq.Run();
            nq.Reset("GRANT ALL PRIVILEGES ON " + admin.Database + ".* TO 'hqtests_nologin'@'%'");
            nq.Run();
            nq.Reset("INSERT users SET FullName=@FullName, LoginName=@LoginName, Active=@Active, FK_Divisions=@FK_Divisions");
            nq.AddInputParameter("@FullName", "No Login");
            nq.AddInputParameter("@LoginName", "hqtests_nologin");
            nq.AddInputParameter("@Active", true);
            nq.AddInputParameter("@FK_Divisions", admin.GetDivision());
            nq.Run();
            nq.Close();

            ConnMgr connMgr = mDb.NewConnMgr();
            DataRow row = UserRow(connMgr, "hqtests_nologin");
            string error;
            Assert.False(Login(connMgr, row, "nologin-pw", out error));
            // A null error shows that the refusal came from the permission check and not from the
            // connection.
            Assert.Null(error);
            Assert.False(connMgr.ValidatedCredentials);
        }
    }
}
