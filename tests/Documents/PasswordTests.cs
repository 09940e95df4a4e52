/*
 * Tests the password manager by driving its dialogs through reflection rather than through the
 * screen. SavePassword fills the edit dialog's private text boxes, invokes its save handler and
 * returns the key the dialog then holds. OtherUser inserts a fresh user row and returns a ConnMgr
 * logged in as that user. Each test starts from an admin session, calls AccessControl.Init and
 * saves an entry, then checks either what the list and the reopened dialog show the writer, or
 * what another user's permissions and list contain. Entry names carry a random six-character
 * suffix so that repeated runs on the shared test database find only their own rows.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HQ.PasswordMgr;
using Xunit;

namespace HQ.Tests.Documents
{
    /// <summary>
    /// J20: shared passwords kept in the password manager, and who may read them (acl, ePassword).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class PasswordTests
    {
        /// <summary>
        /// Shared test-database fixture, handed in by xUnit through the collection attribute; it
        /// supplies admin sessions and new connection managers.
        /// </summary>
        private readonly TestDatabase mDb;

        public PasswordTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Looks up a non-public instance field by name and casts its value; a misspelled or
        /// renamed field makes GetField return null, so the test stops with a
        /// NullReferenceException instead of an assertion.
        /// </summary>
        private static T Field<T>(object inForm, string inName)
        {
            return (T)inForm.GetType().GetField(inName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(inForm);
        }

        /// <summary>
        /// Calls a non-public event handler with a null sender and EventArgs.Empty, as a button
        /// click would, so the handler must not depend on its sender.
        /// </summary>
        private static void Click(object inForm, string inHandler)
        {
            inForm.GetType().GetMethod(inHandler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(inForm, new object[] { null, EventArgs.Empty });
        }

        /// <summary>
        /// The dialog is built without a key, and mPasswordKey is read only after b_Save_Click has
        /// run, so the returned key is the one the save produced; callers use it to reopen the
        /// entry and to ask for its permissions.
        /// </summary>
        private static PrimaryKey SavePassword(ConnMgr inConnMgr, string inName, string inPassword)
        {
            using (EditPassword dlg = new EditPassword(inConnMgr, null))
            {
                Field<TextBox>(dlg, "t_Name").Text = inName;
                Field<TextBox>(dlg, "t_Descr").Text = "Alarm panel";
                Field<TextBox>(dlg, "t_Username").Text = "installer";
                Field<TextBox>(dlg, "t_Password").Text = inPassword;
                Field<TextBox>(dlg, "t_Other").Text = "code for the back door";
                Click(dlg, "b_Save_Click");
                return Field<PrimaryKey>(dlg, "mPasswordKey");
            }
        }

        /// <summary>
        /// Gives the permission tests a second, non-admin identity: an active user in inDivision
        /// with a unique login, and its own logged-in connection.
        /// </summary>
        private ConnMgr OtherUser(ConnMgr inAdmin, PrimaryKey inDivision)
        {
            NonQuery nq = new NonQuery(inAdmin, "INSERT users SET FullName=@FullName, LoginName=@LoginName, Active=@Active, FK_Divisions=@FK_Divisions");
            // The login is "hqtests_pm" plus the first six hex digits of a new GUID, for example
            // hqtests_pm3f9a1c, so each call adds a new user.
            string login = "hqtests_pm" + Guid.NewGuid().ToString("N").Substring(0, 6);
            nq.AddInputParameter("@FullName", login);
            nq.AddInputParameter("@LoginName", login);
            nq.AddInputParameter("@Active", true);
            nq.AddInputParameter("@FK_Divisions", inDivision);
            // Run with the table name returns the inserted users row's key, which becomes the new
            // session's UserKey; permission lookups for this session go by that key.
            PrimaryKey key = nq.Run("users");
            nq.Close();
            // A separate ConnMgr keeps the admin session's identity unchanged; UserKey and
            // UserName are set before LoggedIn is called.
            ConnMgr connMgr = mDb.NewConnMgr();
            connMgr.UserKey = key;
            connMgr.UserName = login;
            connMgr.LoggedIn();
            return connMgr;
        }

        [Fact]
        public void SavedPasswordIsListedAndOpensWithItsValues()
        {
            ConnMgr connMgr = mDb.AdminSession();
            AccessControl.Init(connMgr);
            string name = "Panel " + Guid.NewGuid().ToString("N").Substring(0, 6);
            PrimaryKey key = SavePassword(connMgr, name, "s3cret");

            using (PasswordManager pm = new PasswordManager(connMgr))
            {
                ListView lv = Field<ListView>(pm, "lv_Entries");
                ListViewItem item = lv.Items.Cast<ListViewItem>().Single(i => i.Text == name);
                // The third column of the list holds who wrote the entry, here the admin who saved
                // it.
                Assert.Equal(TestDatabase.kAdminName, item.SubItems[2].Text);
            }
            // Reopened by key as its writer, the dialog shows the stored password in clear, leaves
            // the field editable and enables Save.
            using (EditPassword dlg = new EditPassword(connMgr, key))
            {
                TextBox pw = Field<TextBox>(dlg, "t_Password");
                Assert.Equal("s3cret", pw.Text);
                Assert.False(pw.ReadOnly);
                Assert.True(Field<Button>(dlg, "b_Save").Enabled);
            }
        }

        /// <summary>
        /// The writer's division may see and change the entry but not delete it; a user of another
        /// division does not get it listed at all.
        /// </summary>
        [Fact]
        public void DivisionSeesTheEntryOtherDivisionsDoNot()
        {
            ConnMgr admin = mDb.AdminSession();
            AccessControl.Init(admin);
            string name = "Safe " + Guid.NewGuid().ToString("N").Substring(0, 6);
            PrimaryKey key = SavePassword(admin, name, "open-sesame");

            // The colleague is put in the admin's own division, the division the entry was written
            // in.
            ConnMgr colleague = OtherUser(admin, admin.GetDivision());
            // the colleague's own program, with its own permission cache
            AccessControl.Init(colleague);
            // The permissions come back as a flags value, so each check below masks out the bits
            // it is about.
            AccessControl.EACLPerms perms = AccessControl.GetPerms(colleague.UserKey, key, PrimaryKey.EOwner.ePassword, AccessControl.EACLPerms.eNone);
            Assert.Equal(AccessControl.EACLPerms.eEdit, perms & AccessControl.EACLPerms.eEdit);
            // PasswordManager declares its own EACLPerms flags, so both sides are compared as int:
            // viewing the password must be granted and deleting must not.
            Assert.NotEqual(0, (int)perms & (int)PasswordManager.EACLPerms.eViewPassword);
            Assert.Equal(0, (int)perms & (int)PasswordManager.EACLPerms.eDelPassword);

            // A new division is added so that the stranger belongs to a division other than the
            // writer's.
            NonQuery nq = new NonQuery(admin, "INSERT divisions SET Name=@Name");
            nq.AddInputParameter("@Name", "Elsewhere");
            PrimaryKey otherDiv = nq.Run("divisions");
            nq.Close();
            ConnMgr stranger = OtherUser(admin, otherDiv);
            AccessControl.Init(stranger);
            using (PasswordManager pm = new PasswordManager(stranger))
            {
                ListView lv = Field<ListView>(pm, "lv_Entries");
                // The entry must be missing from the stranger's list altogether, not just shown
                // without its password.
                Assert.DoesNotContain(lv.Items.Cast<ListViewItem>(), i => i.Text == name);
            }
        }
    }
}
