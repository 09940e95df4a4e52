/*
 * Tests of the TestContacts dialog for a test series, run against the shared database. NewExam
 * builds a client with two active contacts and one inactive contact, plus a series for that
 * client. Confirm ticks contacts by last name and presses OK, and Attached reads back the
 * testcontacts keys stored for the series. Opened with a null final argument, the dialog writes
 * its choice on OK; opened with a purpose text, it only fills SelectedContacts.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// J131: an exam's test contacts (Polygraphs › Test Contacts, TestContacts over testcontacts).
    /// Opened to manage them, the dialog saves the checked contacts on OK and takes off the
    /// unchecked ones; opened for a purpose, it only hands back the choice.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class TestContactsTests
    {
        /// <summary>
        /// Shared collection fixture; each test uses its own client name to keep its rows apart.
        /// </summary>
        private readonly TestDatabase mDb;

        public TestContactsTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Runs raw SQL with inValues as alternating parameter name and value, and returns the key
        /// that Run gives back. An odd count throws at inValues[i + 1]. PrimaryKey values go to the
        /// PrimaryKey overload of AddInputParameter; the cast on null selects the Run overload that
        /// returns a PrimaryKey.
        /// </summary>
        private static PrimaryKey Insert(ConnMgr inConnMgr, string inSql, params object[] inValues)
        {
            NonQuery nq = new NonQuery(inConnMgr, inSql);
            for (int i = 0; i < inValues.Length; i += 2)
            {
                if (inValues[i + 1] is PrimaryKey key)
                    nq.AddInputParameter((string)inValues[i], key);
                else
                    nq.AddInputParameter((string)inValues[i], inValues[i + 1]);
            }
            PrimaryKey res = nq.Run((PrimaryKey)null);
            nq.Close();
            return res;
        }

        /// <summary>
        /// Ordered by FK_Contacts so the result can be compared, as an array, with the expected
        /// keys listed in order.
        /// </summary>
        private static long[] Attached(ConnMgr inConnMgr, PrimaryKey inTestSeries)
        {
            Query q = new Query(inConnMgr, "SELECT FK_Contacts FROM testcontacts WHERE Owner=@Owner AND OwnerKey=@OwnerKey ORDER BY FK_Contacts", "testcontacts");
            q.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eTestSeries);
            q.AddInputParameter("@OwnerKey", inTestSeries);
            long[] keys = q.Run().Rows.Cast<DataRow>().Select(r => (long)r["FK_Contacts"]).ToArray();
            q.Close();
            return keys;
        }

        /// <summary>
        /// Checks the named contacts (by last name) and presses OK, as the user does.
        /// </summary>
        private static TestContacts Confirm(TestContacts inDlg, params string[] inLastNames)
        {
            // The dialog has exactly one top-level ListView. Each item's Tag is a
            // TestContacts.SContact.
            ListView lv = inDlg.Controls.OfType<ListView>().Single();
            foreach (ListViewItem item in lv.Items)
            {
                // Every item is set, not just the named ones, so a previously saved contact left
                // out of inLastNames is unchecked. That is how the second confirm takes Ames off.
                item.Checked = inLastNames.Contains(((TestContacts.SContact)item.Tag).LastName);
            }
            // Shown first, because Button.PerformClick does nothing on a button that cannot be
            // selected, such as one on a hidden form.
            inDlg.Show();
            inDlg.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            inDlg.Close();
            // Returned after closing so callers can read DialogResult and SelectedContacts.
            return inDlg;
        }

        /// <summary>
        /// Cal is inactive and must not be offered. The series is unlocked (Locked=0).
        /// </summary>
        private (PrimaryKey series, PrimaryKey ann, PrimaryKey bob) NewExam(ConnMgr inConnMgr, string inClient)
        {
            PrimaryKey client = Insert(inConnMgr, "INSERT clients SET Name=@Name, Active=1", "@Name", inClient);
            PrimaryKey ann = Insert(inConnMgr, "INSERT contacts SET FK_Clients=@C, FName='Ann', LName='Ames', Title='HR', Active=1", "@C", client);
            PrimaryKey bob = Insert(inConnMgr, "INSERT contacts SET FK_Clients=@C, FName='Bob', LName='Byrd', Title='Security', Active=1", "@C", client);
            Insert(inConnMgr, "INSERT contacts SET FK_Clients=@C, FName='Cal', LName='Cole', Active=0", "@C", client);
            PrimaryKey series = Insert(inConnMgr, "INSERT testseries SET FK_Clients=@C, Locked=0", "@C", client);
            return (series, ann, bob);
        }

        [Fact]
        public void ManagedContactsAreSavedAndTakenOff()
        {
            ConnMgr connMgr = mDb.AdminSession();
            (PrimaryKey series, PrimaryKey ann, PrimaryKey bob) = NewExam(connMgr, "Contacts Client A");

            // The last argument is null, which opens the dialog to manage the contacts rather than
            // to pick for a purpose.
            TestContacts dlg = new TestContacts(connMgr, PrimaryKey.EOwner.eTestSeries, series, null, null);
            // The client's active contacts are offered, none on the exam yet.
            Assert.Equal(new[] { "Ames", "Byrd" }, dlg.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>()
                .Select(i => ((TestContacts.SContact)i.Tag).LastName).ToArray());
            // OK must give DialogResult.OK and attach both Ames and Byrd.
            Assert.Equal(DialogResult.OK, Confirm(dlg, "Ames", "Byrd").DialogResult);
            Assert.Equal(new[] { ann.Index, bob.Index }, Attached(connMgr, series));

            // Opened again, the saved contacts come checked; unchecking one takes it off.
            dlg = new TestContacts(connMgr, PrimaryKey.EOwner.eTestSeries, series, null, null);
            // On reopening, the two saved contacts start selected, and each carries a TCKey.
            Assert.Equal(2, dlg.SelectedContacts.Count);
            Assert.All(dlg.SelectedContacts, c => Assert.NotNull(c.TCKey));
            // Only Byrd stays ticked, so Ames is removed on OK.
            Confirm(dlg, "Byrd");
            Assert.Equal(new[] { bob.Index }, Attached(connMgr, series));
        }

        [Fact]
        public void PickingForAPurposeWritesNothing()
        {
            ConnMgr connMgr = mDb.AdminSession();
            (PrimaryKey series, PrimaryKey ann, _) = NewExam(connMgr, "Contacts Client B");

            // With a purpose text, Ames is picked and OK pressed.
            TestContacts dlg = Confirm(new TestContacts(connMgr, PrimaryKey.EOwner.eTestSeries, series, null, "Who asked for the video?"), "Ames");
            // The choice comes back as the single selected contact, whose Key is Ann's.
            Assert.Equal(ann, Assert.Single(dlg.SelectedContacts).Key);
            // Nothing is attached, since picking for a purpose writes no testcontacts rows.
            Assert.Empty(Attached(connMgr, series));
        }
    }
}
