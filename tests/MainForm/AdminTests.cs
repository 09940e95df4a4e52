/*
 * Tests for the administration windows: a user changing their own password, an administrator
 * setting another user's password, layered access rights on an item, toolbar settings, saving a
 * new user and storing an authenticator secret. Each test drives a real dialog by reading its
 * private controls and calling its private click handlers through reflection. It then checks the
 * outcome in the database or by trying a fresh login. Tests that create a server account give it a
 * random suffix and drop it afterwards, because accounts live on the whole server rather than in
 * the test database.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Administration
{
    /// <summary>
    /// Jobs of File and Tools: a user changes the own password (J12), access-control lists on an
    /// item (J14), the personal toolbar settings (J21).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class AdminTests
    {
        /// <summary>
        /// Fixture shared by the collection; its AdminSession is the administrator session used for
        /// all setup and all checks made outside the dialogs.
        /// </summary>
        private readonly TestDatabase mDb;

        public AdminTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Reads a private instance field by name, such as a designer control. GetField returns
        /// null for a wrong name, so a renamed control fails here with a NullReferenceException
        /// rather than an assertion.
        /// </summary>
        private static T Field<T>(object inForm, string inName)
        {
            return (T)inForm.GetType().GetField(inName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(inForm);
        }

        private static void Click(object inForm, string inHandler)
        {
            // Calls a private event handler directly with a null sender and EventArgs.Empty, so it
            // runs synchronously on the test thread. Any handler driven this way must not rely on
            // its sender.
            inForm.GetType().GetMethod(inHandler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(inForm, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// A user with a MariaDB account, made as ManageUsers makes one; returns the session after
        /// login with inPassword.
        /// </summary>
        private ConnMgr NewUser(string inLogin, string inPassword)
        {
            // Creates the server account first. With IF NOT EXISTS, an existing account of that
            // name keeps its old password.
            ConnMgr admin = mDb.AdminSession();
            NonQuery nq = new NonQuery(admin, "CREATE USER IF NOT EXISTS '" + inLogin + "'@'%' IDENTIFIED BY '" + inPassword + "'");
            nq.Run();
            // Grants rights on the session's own database only, so the new login can open the same
            // schema.
            nq.Reset("GRANT ALL PRIVILEGES ON " + admin.Database + ".* TO '" + inLogin + "'@'%'");
            nq.Run();
            nq.Reset("INSERT users SET FullName=@FullName, LoginName=@LoginName, Active=@Active, FK_Divisions=@FK_Divisions");
            nq.AddInputParameter("@FullName", inLogin);
            nq.AddInputParameter("@LoginName", inLogin);
            nq.AddInputParameter("@Active", true);
            nq.AddInputParameter("@FK_Divisions", admin.GetDivision());
            // Run with a table name returns the new users row's key. That key becomes the
            // session's UserKey, tying the session to this row.
            PrimaryKey key = nq.Run("users");
            nq.Close();

            // A fresh manager gets every login field filled in before LoggedIn is called, matching
            // the state after a real login.
            ConnMgr connMgr = mDb.NewConnMgr();
            connMgr.LoginName = inLogin;
            connMgr.LoginPassword = inPassword;
            connMgr.UserKey = key;
            connMgr.UserName = inLogin;
            connMgr.LoggedIn();
            return connMgr;
        }

        /// <summary>
        /// The MariaDB account a test made is a server-wide one: it goes again at the end.
        /// </summary>
        private void DropAccount(string inLogin)
        {
            // IF EXISTS makes a second drop, or a drop for a login that never got an account,
            // harmless. The users row stays.
            NonQuery nq = new NonQuery(mDb.AdminSession(), "DROP USER IF EXISTS '" + inLogin + "'@'%'");
            nq.Run();
            nq.Close();
        }

        private bool CanConnect(string inLogin, string inPassword)
        {
            // the same server under another name: connections not taken from the pool of the
            // sessions opened before
            ConnMgr connMgr = mDb.NewConnMgr();
            connMgr.SetDefServer(new Server("by name", "localhost", mDb.LocalServer.Port, mDb.LocalServer.SSL));
            connMgr.LoginName = inLogin;
            connMgr.LoginPassword = inPassword;
            // Connect can return null. A null connection and one that is not connected both count
            // as a failed login, and any connection is closed before returning.
            Connection conn = connMgr.Connect(false);
            bool connected = conn != null && conn.Connected == true;
            conn?.Close();
            return connected;
        }

        [Fact]
        public void ChangePasswordSetsTheAccountAndTheStoredHash()
        {
            // Six hex digits of a new Guid keep each run's login apart, for example
            // "hqtests_pw3f9a1c".
            string login = "hqtests_pw" + Guid.NewGuid().ToString("N").Substring(0, 6);
            ConnMgr connMgr = NewUser(login, "old-pw-1");
            try
            {

            using (ChangePassword dialog = new ChangePassword(connMgr))
            {
                // Both boxes get the same text so the dialog's match check passes. Save is
                // expected to set DialogResult to OK only when it succeeds.
                Field<TextBox>(dialog, "t_Password1").Text = "new-pw-2";
                Field<TextBox>(dialog, "t_Password2").Text = "new-pw-2";
                Click(dialog, "b_Save_Click");
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
            }

            // Besides the server account, the open session has to carry the new password for its
            // later connections.
            Assert.Equal("new-pw-2", connMgr.LoginPassword);
            // A new password that works and an old one that fails together show that the account
            // itself changed.
            Assert.True(CanConnect(login, "new-pw-2"));
            Assert.False(CanConnect(login, "old-pw-1"));
            Query q = new Query(mDb.AdminSession(), "SELECT UserPassword FROM users WHERE LoginName=@LoginName", "users");
            q.AddInputParameter("@LoginName", login);
            // The users table stores a bcrypt hash, not the text, so the check verifies the hash
            // instead of comparing strings.
            string hash = q.Run().Rows[0]["UserPassword"] as string;
            q.Close();
            Assert.True(BCrypt.Net.BCrypt.Verify("new-pw-2", hash));
            }
            finally
            {
                DropAccount(login);
            }
        }

        [Fact]
        public void AccessRightsComeFromTheUserThenTheDivisionThenTheMasterThenTheDefault()
        {
            ConnMgr admin = mDb.AdminSession();
            AccessControl.Init(admin);
            // Random.Next(99999) returns 0 to 99998, so the item key lies between 900000 and
            // 999998, well away from real rows.
            PrimaryKey item = new PrimaryKey(900000 + new Random().Next(99999), PrimaryKey.EOwner.eUnknown);
            PrimaryKey.EOwner owner = PrimaryKey.EOwner.eEmployee;
            AccessControl.EACLPerms none = AccessControl.EACLPerms.eNone;

            // With no rows for the item, GetPerms returns the default passed as its last argument,
            // here eNone. Even so, Allow grants edit at this point.
            Assert.Equal(none, AccessControl.GetPerms(admin.UserKey, item, owner, none));
            Assert.True(AccessControl.Allow(item, owner, AccessControl.EACLPerms.eEdit));

            // The master level alone gives eList, which is below eView, so Deny for view holds.
            AccessControl.SetMasterPerms(item, owner, AccessControl.EACLPerms.eList);
            Assert.Equal(AccessControl.EACLPerms.eList, AccessControl.GetPerms(admin.UserKey, item, owner, none));
            Assert.True(AccessControl.Deny(item, owner, AccessControl.EACLPerms.eView));

            // A division row wins over the master row.
            AccessControl.SetDivPerms(admin.GetDivision(), item, owner, AccessControl.EACLPerms.eView);
            Assert.Equal(AccessControl.EACLPerms.eView, AccessControl.GetPerms(admin.UserKey, item, owner, none));

            // A user row wins over both. Edit still does not include eSetPerms, as the Deny check
            // after it shows.
            AccessControl.SetPerms(admin.UserKey, item, owner, AccessControl.EACLPerms.eEdit);
            Assert.Equal(AccessControl.EACLPerms.eEdit, AccessControl.GetPerms(admin.UserKey, item, owner, none));
            Assert.True(AccessControl.Allow(item, owner, AccessControl.EACLPerms.eEdit));
            Assert.True(AccessControl.Deny(item, owner, AccessControl.EACLPerms.eSetPerms));

            // the rows are kept: a new cache reads the same
            AccessControl.Init(admin);
            Assert.Equal(AccessControl.EACLPerms.eEdit, AccessControl.GetPerms(admin.UserKey, item, owner, none));
            // Kill drops the cache. The permission rows are left in the table.
            AccessControl.Kill();
        }

        [Fact]
        public void SettingsDialogStoresTheToolbarChoices()
        {
            // Same naming scheme as the password test. The six hex digits keep each run's user and
            // its settings rows separate.
            string login = "hqtests_set" + Guid.NewGuid().ToString("N").Substring(0, 6);
            ConnMgr connMgr = NewUser(login, "set-pw-1");
            // The account is dropped at once. The rest of the test works only through the session
            // NewUser already returned and the users row, which stays.
            DropAccount(login);
            // after login UpdateToolbar has read the settings (Settings keeps them for the process)
            Settings.GetSetting(connMgr, Settings.kTBEmployees).Wait();
            using (EditSettings dialog = new EditSettings(connMgr))
            {
                // Show triggers the dialog's load, which fills the toolbar list.
                dialog.Show();
                CheckedListBox list = Field<CheckedListBox>(dialog, "clb_Toolbar");
                // Polls for up to 200 × 20 ms, about 4 s, pumping window messages so the dialog's
                // load can finish on this thread.
                for (int i = 0; i < 200 && !list.Items.Contains(Settings.kShowPatron); i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
                // On failure, the message reports how many entries had loaded.
                Assert.True(list.Items.Contains(Settings.kShowPatron), "toolbar entries loaded: " + list.Items.Count);
                int employees = list.Items.IndexOf(Settings.kTBEmployees);
                int polygraphs = list.Items.IndexOf(Settings.kTBPolygraphs);
                // shown unless a row says otherwise, hidden unless a row says otherwise
                Assert.True(list.GetItemChecked(employees));
                Assert.False(list.GetItemChecked(polygraphs));
                list.SetItemChecked(employees, false);
                list.SetItemChecked(polygraphs, true);
                // OK writes both changed choices as rows in the settings table for this user.
                Click(dialog, "b_OK_Click");
            }

            DataTable rows = null;
            // Polls for up to 100 × 50 ms until rows for both entries exist, since they may be
            // written after the dialog has closed.
            for (int i = 0; i < 100; i++)
            {
                Query q = new Query(connMgr, "SELECT Setting, Value FROM settings WHERE FK_Users=@FK_Users", "settings");
                q.AddInputParameter("@FK_Users", connMgr.UserKey);
                rows = q.Run();
                q.Close();
                if (rows.Select("Setting='" + Settings.kTBPolygraphs + "'").Length > 0 && rows.Select("Setting='" + Settings.kTBEmployees + "'").Length > 0)
                    break;
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            // Value comes back as a number and is compared as long against the enum values.
            Assert.Equal((long)Settings.EValue.eHide, (long)rows.Select("Setting='" + Settings.kTBEmployees + "'")[0]["Value"]);
            Assert.Equal((long)Settings.EValue.eShow, (long)rows.Select("Setting='" + Settings.kTBPolygraphs + "'")[0]["Value"]);
        }

        [Fact]
        public void NewUserSavedGetsItsAccountRowAndPermissions()
        {
            // what Manage Users > New User hands to the list (the name dialog is modal), then Save
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            string login = "hqtn" + tag;
            // Drives the Save path of the user manager with a user built in code, without showing
            // the modal name dialog.
            ManageUsers form = new ManageUsers(mDb.AdminSession());
            // User and SPerm are private nested types, so they are fetched by name and built with
            // Activator.
            Type userType = typeof(ManageUsers).GetNestedType("User", BindingFlags.NonPublic);
            Type permType = typeof(ManageUsers).GetNestedType("SPerm", BindingFlags.NonPublic);
            // Arguments follow the User constructor: full name, password, email, a flag and null.
            // The test expects Save to derive the login "hqtn" plus the tag from this full name.
            object user = Activator.CreateInstance(userType, "HQTN" + tag + " Clerk", "new-pw-13", "clerk@example.test", true, null);
            // One permission is added: login, allowed.
            userType.GetMethod("Add").Invoke(user, new[] { Activator.CreateInstance(permType, Permissions.kLogin, Permissions.EPermType.eAllow, true) });
            // Appending to mUsers is the step New User itself performs before Save.
            Field<System.Collections.ArrayList>(form, "mUsers").Add(user);
            try
            {
                Click(form, "b_Save_Click");
                // The new login connecting with the given password shows that Save created the
                // server account.
                Assert.True(CanConnect(login, "new-pw-13"));

                Query q = new Query(mDb.AdminSession(), "SELECT users.FullName, permissions.Name FROM users INNER JOIN permissions ON permissions.FK_Users=users.PK_Index WHERE users.LoginName=@LoginName", "users");
                q.AddInputParameter("@LoginName", login);
                DataTable rows = q.Run();
                q.Close();
                // Exactly one joined row means Save wrote one users row with the one login
                // permission.
                Assert.Equal(1, rows.Rows.Count);
                Assert.Equal(Permissions.kLogin, rows.Rows[0]["Name"]);
            }
            finally
            {
                // The form is disposed before the account is dropped.
                form.Dispose();
                DropAccount(login);
            }
        }

        [Fact]
        public void AuthenticatorSavedIsStoredForTheSignedInUser()
        {
            string login = "hqtests_mfa" + Guid.NewGuid().ToString("N").Substring(0, 6);
            ConnMgr connMgr = NewUser(login, "mfa-pw-5");
            DropAccount(login);
            // The authenticator dialog is opened for the signed-in user's own key.
            using (App.ConfigMFA dialog = new App.ConfigMFA(connMgr, connMgr.UserKey))
            {
                dialog.Show();
                // A QR code image exists as soon as the dialog is shown.
                Assert.NotNull(Field<PictureBox>(dialog, "pb_QRCode").Image);
                Click(dialog, "b_Save_Click");
                DataTable rows = null;
                // Polls for up to 100 × 50 ms for the user_mfa row that Save writes.
                for (int i = 0; i < 100; i++)
                {
                    Query q = new Query(connMgr, "SELECT Code, Device FROM user_mfa WHERE FK_Users=@FK_Users", "user_mfa");
                    q.AddInputParameter("@FK_Users", connMgr.UserKey);
                    rows = q.Run();
                    q.Close();
                    if (rows.Rows.Count > 0)
                        break;
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                Assert.Equal(1, rows.Rows.Count);
                // the secret the QR code carries; not bound to this device unless the box is ticked
                Assert.Equal(32, ((string)rows.Rows[0]["Code"]).Length);
                Assert.True(rows.Rows[0].IsNull("Device"));
            }
        }

        [Fact]
        public void PasswordSetForAnotherUserInManageUsersLogsIn()
        {
            string login = "hqtests_mu" + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The returned session is not needed; only the account and the users row are.
            NewUser(login, "old-pw-13");
            try
            {
                // Manage Users > select the user > Password (the dialog hands over the new one) > Save
                using (ManageUsers form = new ManageUsers(mDb.AdminSession()))
                {
                    // Each loaded user is matched by its LoginName property. Setting NewPassword
                    // does what the password dialog hands back.
                    foreach (object user in Field<System.Collections.ArrayList>(form, "mUsers"))
                    {
                        if ((string)user.GetType().GetProperty("LoginName").GetValue(user) == login)
                            user.GetType().GetProperty("NewPassword").SetValue(user, "new-pw-13");
                    }
                    // Save is expected to apply NewPassword to the server account.
                    Click(form, "b_Save_Click");
                }
                // The new password works and the old one fails.
                Assert.True(CanConnect(login, "new-pw-13"));
                Assert.False(CanConnect(login, "old-pw-13"));
            }
            finally
            {
                // Runs even when an assertion fails, so no server account outlives the test.
                DropAccount(login);
            }
        }
    }
}
