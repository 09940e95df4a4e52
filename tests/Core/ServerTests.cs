/*
 * Reads and writes server values in table hq through ConnMgr and checks the pre-login version read
 * made with the user-list account. It also sets up rows in hqservers and hqserveraccess to see
 * which server a new admin session picks and when it becomes read-only. Fresh sessions taken after
 * each change show what a new login sees. The server test deletes all server rows in finally so
 * other tests start with none.
 */
using System.Data;
using Xunit;

namespace HQ.Tests.Core
{
    /// <summary>
    /// Server values (table hq) through ConnMgr, and the servers of tables hqservers and
    /// hqserveraccess that ServerManager picks after login.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class ServerTests
    {
        private readonly TestDatabase mDb;

        public ServerTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void ServerValueWrittenIsReadBack()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // The test expects no value yet, so the default "none" comes back.
            Assert.Equal("none", connMgr.GetServerValue("TESTDATE_LIMIT_MONTHS", "none", true));

            connMgr.SetServerValue("TESTDATE_LIMIT_MONTHS", "18");
            // A separate new session reads the value, which shows the write reached the database
            // and not only this ConnMgr.
            Assert.Equal("18", mDb.AdminSession().GetServerValue("TESTDATE_LIMIT_MONTHS", "none", true));

            connMgr.SetServerValue("TESTDATE_LIMIT_MONTHS", "24");
            Assert.Equal("24", connMgr.GetServerValue("TESTDATE_LIMIT_MONTHS", "none"));
            // After the second write, the static cache CachedServerData holds "24" as well, not
            // the earlier "18".
            Assert.Equal("24", ConnMgr.CachedServerData.Find("TESTDATE_LIMIT_MONTHS").Value);
            Assert.Equal("24", mDb.AdminSession().GetServerValue("TESTDATE_LIMIT_MONTHS", "none", true));
        }

        [Fact]
        public void VersionCheckReadsTheUserListAccountsView()
        {
            // ConnectDialog.CheckForUpdateOnServer: before login, with the user-list account
            ConnMgr connMgr = mDb.NewConnMgr();
            Connection scratchConn = connMgr.Connect(connMgr.UserListLogin, connMgr.UserListPassword, connMgr.UserDatabase, false);
            Assert.False(scratchConn.HasError, scratchConn.Error);
            // The value is absent here, so the null default comes back, and the read itself raises
            // no error for the user-list account.
            Assert.Null(ConnMgr.GetServerValue(scratchConn, "HQ2CLIENT_CURVERSION", null, true));
            scratchConn.Close();
        }

        private PrimaryKey AddServer(ConnMgr inConnMgr, string inName, bool inCanWrite, PrimaryKey inUser)
        {
            // Both test servers point at the local database server, so either choice keeps the
            // session working. CanWrite is what decides read-only mode.
            NonQuery nq = new NonQuery(inConnMgr, "INSERT hqservers SET Name=@Name, Address=@Address, Port=@Port, UseSSL=0, CanRead=1, CanWrite=@CanWrite, Active=1");
            nq.AddInputParameter("@Name", inName);
            nq.AddInputParameter("@Address", mDb.LocalServer.Address);
            nq.AddInputParameter("@Port", mDb.LocalServer.Port);
            nq.AddInputParameter("@CanWrite", inCanWrite);
            // A null inUser leaves the access row with no user, and the test uses that row as the
            // shared server.
            PrimaryKey key = nq.Run((PrimaryKey)null);
            nq.Reset("INSERT hqserveraccess SET FK_HQServers=@FK_HQServers, FK_Users=@FK_Users, Active_=1");
            nq.AddInputParameter("@FK_HQServers", key);
            nq.AddInputParameter("@FK_Users", inUser);
            nq.Run();
            nq.Close();
            return key;
        }

        [Fact]
        public void UsersOwnServerBeatsTheDefaultOneAndReadOnlyServersMakeReadOnlyMode()
        {
            ConnMgr admin = mDb.AdminSession();
            try
            {
                PrimaryKey shared = AddServer(admin, "Shared", true, null);
                PrimaryKey own = AddServer(admin, "Own", true, mDb.AdminKey);

                ConnMgr connMgr = mDb.AdminSession();
                // The server granted to this user wins over the one with no user, and both are
                // loaded into ServerManager.
                Assert.Equal(own, connMgr.Server(true).Key);
                Assert.Equal(2, connMgr.ServerManager.Servers.Count);
                Assert.False(connMgr.ReadOnly);
                // and the session works through the chosen server
                Assert.Equal(mDb.AdminKey, Query.QuickQuery(connMgr, mDb.AdminKey, "users", "PK_Index", (PrimaryKey)null));

                // Once no server can write, the next new session comes up read-only.
                NonQuery nq = new NonQuery(admin, "UPDATE hqservers SET CanWrite=0");
                nq.Run();
                nq.Close();
                Assert.True(mDb.AdminSession().ReadOnly);
            }
            finally
            {
                // Access rows are deleted first because they refer to the servers.
                NonQuery nq = new NonQuery(admin, "DELETE FROM hqserveraccess");
                nq.Run();
                nq.Reset("DELETE FROM hqservers");
                nq.Run();
                nq.Close();
            }
        }
    }
}
