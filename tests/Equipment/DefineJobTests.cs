/*
 * Drives the Employees › Define look-up windows against the test database. Each test opens a
 * window with an admin session, adds or deletes an entry, presses Save, then reads the table back
 * through PayrollData. The types theory builds each of its five forms by name through reflection,
 * so one body covers five windows and their tables. AddAndSave holds the shared click order. The
 * skill-type test inserts a row between Delete and Save to check what Save does to the people who
 * hold the deleted type.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.Tests.Payroll;
using Xunit;

namespace HQ.Tests.Equipment
{
    /// <summary>
    /// J164 and J165: the look-up lists of Employees › Define (types of licences, skills, phone
    /// numbers, addresses, e-mails; receivables, offences), as their windows add, rename and delete
    /// entries and write them on Save.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class DefineJobTests
    {
        private readonly TestDatabase mDb;

        public DefineJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Reads every Descr in the table with no filter, so callers check that their own
        /// PayrollData.Unique name is present rather than counting rows; a Descr that is not a
        /// string comes back as null from the as-cast.
        /// </summary>
        private static string[] Descrs(ConnMgr inConnMgr, string inTable)
        {
            return PayrollData.Rows(inConnMgr, "SELECT Descr FROM " + inTable).Select(r => r["Descr"] as string).ToArray();
        }

        /// <summary>
        /// Types the entry into the window's box, Add, then Save.
        /// </summary>
        private static void AddAndSave(Form inWindow, string inDescr)
        {
            // Show comes first because it raises the form's Load, so whatever the window fills in
            // on loading is in place before its controls are found and clicked.
            inWindow.Show();
            PayrollData.Find<TextBox>(inWindow, "tb_Descr").Text = inDescr;
            // Add only puts the typed entry into the window; the test then relies on Save to write
            // it, so both clicks are needed and in this order.
            PayrollData.Find<Button>(inWindow, "b_Add").PerformClick();
            PayrollData.Find<Button>(inWindow, "b_Save").PerformClick();
            // A Save that ends with OK is the sign the write went through; any other DialogResult
            // fails here, before the table is read.
            Assert.Equal(DialogResult.OK, inWindow.DialogResult);
        }

        [Theory]
        [InlineData("HQ.Define_Licenses", "licensetypes")]
        [InlineData("HQ.Define_Skills", "skilltypes")]
        [InlineData("HQ.Define_PhoneNums", "phonenumtypes")]
        [InlineData("HQ.Define_Addresses", "addresstypes")]
        [InlineData("HQ.Define_Emails", "emailtypes")]
        public void J164_DefineTypes_AddedEntryIsSaved(string inForm, string inTable)
        {
            ConnMgr connMgr = mDb.AdminSession();
            string descr = PayrollData.Unique("Type");
            // GetType with true throws if no type has that full name in the assembly that defines
            // ConnMgr, and CreateInstance picks the constructor taking a ConnMgr, the same one the
            // specific tests call directly.
            using (Form window = (Form)Activator.CreateInstance(typeof(ConnMgr).Assembly.GetType(inForm, true), connMgr))
            {
                AddAndSave(window, descr);
            }
            Assert.Contains(descr, Descrs(connMgr, inTable));
        }

        [Fact]
        public void J164_DeleteSkillType_OnSaveRemovesItFromThePeopleWhoHaveIt()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string gone = PayrollData.Unique("Skill");
            string kept = PayrollData.Unique("Skill");
            // Two types, with one person already holding the kept one, so the last asserts show
            // Save removes only the deleted type's skills rows and leaves the others alone.
            PrimaryKey goneKey = PayrollData.Insert(connMgr, "skilltypes", "Descr", gone);
            PrimaryKey keptKey = PayrollData.Insert(connMgr, "skilltypes", "Descr", kept);
            PrimaryKey emp = PayrollData.Insert(connMgr, "employees", "FirstName", "Sam", "LastName", PayrollData.Unique("Skilled"));
            PayrollData.Insert(connMgr, "skills", "FK_Employees", emp, "FK_SkillTypes", keptKey);

            using (Define_Skills window = new Define_Skills(connMgr))
            {
                window.Show();
                // nobody holds the skill yet, so Delete marks it without asking
                PayrollData.Find<ListView>(window, "lv_Items").Items.Cast<ListViewItem>().Single(i => i.Text == gone).Selected = true;
                PayrollData.Find<Button>(window, "b_Delete").PerformClick();
                // someone is given the skill before the list is saved
                PayrollData.Insert(connMgr, "skills", "FK_Employees", emp, "FK_SkillTypes", goneKey);
                // The skills row for the deleted type was added after Delete was pressed, so it is
                // Save that must find and remove it along with the type itself.
                PayrollData.Find<Button>(window, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, window.DialogResult);
            }

            string[] types = Descrs(connMgr, "skilltypes");
            Assert.DoesNotContain(gone, types);
            Assert.Contains(kept, types);
            Assert.Empty(PayrollData.Rows(connMgr, "SELECT * FROM skills WHERE FK_SkillTypes=@K", "@K", goneKey));
            Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM skills WHERE FK_SkillTypes=@K", "@K", keptKey));
        }

        [Fact]
        public void J165_DefineReceivable_SavesTheEditedEntryWithItsOptions()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string descr = PayrollData.Unique("Uniform deposit");
            // The item starts with empty text; EditReceivable's Save is expected to fill it from
            // cb_Descr and the ticked options, and that same object is then added to the Define
            // window's list.
            ReceivablesListViewItem item = new ReceivablesListViewItem("");
            using (EditReceivable edit = new EditReceivable(connMgr, item))
            {
                edit.Show();
                PayrollData.Find<ComboBox>(edit, "cb_Descr").Text = descr;
                PayrollData.Find<CheckBox>(edit, "c_OptInterview").Checked = true;
                PayrollData.Find<Button>(edit, "b_Save").PerformClick();
            }
            using (Define_Receivables window = new Define_Receivables(connMgr))
            {
                window.Show();
                // what Add does once the edit dialog closes with OK
                PayrollData.Find<ListView>(window, "lv_Items").Items.Add(item);
                PayrollData.Find<Button>(window, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, window.DialogResult);
            }

            DataRow row = Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM receivables WHERE Descr=@D", "@D", descr));
            // Only the interview box was ticked, so Options must equal the eReportInterview value
            // alone, with no other flag set.
            Assert.Equal((int)Define_Receivables.EOptions.eReportInterview, Convert.ToInt32(row["Options"]));
        }

        [Fact]
        public void J165_DefineOffenses_AddedEntryIsSaved()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string descr = PayrollData.Unique("Trespass");
            using (Define_Offenses window = new Define_Offenses(connMgr))
            {
                AddAndSave(window, descr);
            }
            Assert.Contains(descr, Descrs(connMgr, "offenses"));
        }
    }
}
