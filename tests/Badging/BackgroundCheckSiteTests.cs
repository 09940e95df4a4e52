/*
 * These tests define background-check sites and per-user logins through the BCEditSite and
 * BCEditUser dialogs, then read them back through a query the test writes itself. The test drives
 * each dialog inside BadgingDb.Show: an action fills the boxes by control name and clicks Save,
 * and the call returns the dialog's result. SitesFor then builds BCSite objects from the joined
 * site and login rows. The tests check the fields that BCSite derives from those rows. Every test
 * shares the TestDatabase fixture of its xUnit collection and opens its own admin session from it.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.BackgroundChecks;
using Xunit;

namespace HQ.Tests.Badging
{
    /// <summary>
    /// J154: background-check sites and their logins, defined through BCEditSite and BCEditUser
    /// and read back as DoBackgroundChecks reads them (BCSite).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class BackgroundCheckSiteTests
    {
        private readonly TestDatabase mDb;

        public BackgroundCheckSiteTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Controls.Find with true searches nested containers as well. Single throws unless exactly
        /// one control has the name, and Cast throws if that control is not a TextBox.
        /// </summary>
        private static void Type(BCEditSite inForm, string inField, string inText)
        {
            inForm.Controls.Find("t_" + inField, true).Cast<TextBox>().Single().Text = inText;
        }

        /// <summary>
        /// Stores the login "shared" on the site, and the search address names {LoginName}, so a
        /// test can see which login BCSite puts into SearchURL. Single throws if no item of
        /// cb_TestType carries inTestType.
        /// </summary>
        private static PrimaryKey AddSite(ConnMgr inConnMgr, PrimaryKey inTestType, string inName)
        {
            using (BCEditSite dlg = new BCEditSite(inConnMgr, null))
            {
                DialogResult result = BadgingDb.Show(dlg, () =>
                {
                    Type(dlg, "SiteName", inName);
                    Type(dlg, "Site_Search", "https://search.example/find?user={LoginName}");
                    Type(dlg, "Login_Name", "shared");
                    Type(dlg, "Field_LName", "lastname");
                    ComboBox types = BadgingDb.Field<ComboBox>(dlg, "cb_TestType");
                    types.SelectedItem = types.Items.Cast<PKListItem>().Single(i => i.Key == inTestType);
                    BadgingDb.Click(dlg, "b_Save");
                });
                Assert.Equal(DialogResult.OK, result);
                // The key is read from the dialog's private mSiteKey after Save, so this runs only
                // after BadgingDb.Show returns OK.
                return BadgingDb.Field<PrimaryKey>(dlg, "mSiteKey");
            }
        }

        /// <summary>
        /// The sites of DoBackgroundChecks.CreateViewers for the user.
        /// </summary>
        private static BCSite[] SitesFor(ConnMgr inConnMgr)
        {
            // The LEFT JOIN keeps a site that has no login row, with null Username and Password.
            // The filter keeps only active sites and login rows whose FK_Users is this session's
            // user or null.
            Query q = new Query(inConnMgr, "SELECT bc_sites.*, bc_siteusers.Username, bc_siteusers.Password FROM bc_sites LEFT JOIN bc_siteusers ON bc_siteusers.FK_BCSites=bc_sites.PK_Index WHERE Active=@Active AND (FK_Users=@FK_Users OR FK_Users IS NULL)", "bc_sites");
            q.AddInputParameter("@Active", true);
            q.AddInputParameter("@FK_Users", inConnMgr.UserKey);
            DataTable dt = q.Run();
            q.Close();
            return dt.Rows.Cast<DataRow>().Select(r => new BCSite(r)).ToArray();
        }

        [Fact]
        public void SiteDefinedInTheEditorIsOfferedForChecks()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey testType = BadgingDb.TestType(connMgr, "County records");
            PrimaryKey key = AddSite(connMgr, testType, "County Court");

            // Single also checks that the join gave only one row for the site.
            BCSite site = SitesFor(connMgr).Single(s => s.SiteName == "County Court");
            Assert.Equal(testType, site.TestTypeKey);
            Assert.Equal("lastname", site.Field_LName);
            // The search address names the login; empty boxes are stored as nothing.
            Assert.Equal("https://search.example/find?user=shared", site.SearchURL);
            Assert.Null(site.Field_SSN);

            // The site list of Edit > Define > Background Checks > Sites shows it with its test type.
            using (BCDefineSites list = new BCDefineSites(connMgr))
            {
                // Items are matched by casting them to PKListItem and comparing the site key.
                // SubItems[1] is the test type's name.
                ListViewItem item = BadgingDb.Field<ListView>(list, "lv_Sites").Items.Cast<PKListItem>().Single(i => i.Key == key);
                Assert.Equal("County records", item.SubItems[1].Text);
            }

            // Editing loads what was stored; unticking Active takes the site out of the checks.
            using (BCEditSite dlg = new BCEditSite(connMgr, key))
            {
                BadgingDb.Show(dlg, () =>
                {
                    Assert.Equal("County Court", dlg.Controls.Find("t_SiteName", true)[0].Text);
                    Assert.Equal(testType, ((PKListItem)BadgingDb.Field<ComboBox>(dlg, "cb_TestType").SelectedItem).Key);
                    CheckBox active = (CheckBox)dlg.Controls.Find("c_Active", true)[0];
                    Assert.True(active.Checked);
                    active.Checked = false;
                    BadgingDb.Click(dlg, "b_Save");
                });
            }
            // Save with Active unticked leaves the row in place. The Active=@Active filter in
            // SitesFor is what drops it.
            Assert.DoesNotContain(SitesFor(connMgr), s => s.SiteName == "County Court");
        }

        [Fact]
        public void UsersOwnLoginReplacesTheSitesLogin()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey site = AddSite(connMgr, BadgingDb.TestType(connMgr, "State records"), "State Registry");

            using (BCEditUser dlg = new BCEditUser(connMgr, null))
            {
                Assert.Equal(DialogResult.OK, BadgingDb.Show(dlg, () =>
                {
                    ComboBox users = BadgingDb.Field<ComboBox>(dlg, "cb_User");
                    // The login is saved for mDb.AdminKey, while SitesFor filters on
                    // connMgr.UserKey. The read below only finds it if the admin session's user is
                    // that key.
                    users.SelectedItem = users.Items.Cast<PKListItem>().Single(i => i.Key == mDb.AdminKey);
                    ComboBox sites = BadgingDb.Field<ComboBox>(dlg, "cb_Site");
                    sites.SelectedItem = sites.Items.Cast<PKListItem>().Single(i => i.Key == site);
                    BadgingDb.Field<TextBox>(dlg, "t_Username").Text = "mine";
                    BadgingDb.Field<TextBox>(dlg, "t_Password").Text = "secret";
                    BadgingDb.Click(dlg, "b_Save");
                }));
            }

            // One row: the user's own login row is the one joined, and the site's shared login no
            // longer shows.
            BCSite read = SitesFor(connMgr).Single(s => s.SiteName == "State Registry");
            Assert.Equal("mine", read.LoginName);
            Assert.Equal("secret", read.LoginPwd);
            // SearchURL now substitutes "mine" for {LoginName}, where the first test got "shared".
            Assert.Equal("https://search.example/find?user=mine", read.SearchURL);
        }
    }
}
