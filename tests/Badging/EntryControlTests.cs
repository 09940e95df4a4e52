/*
 * Defines a door in EditEntryControlPoint, checks the actions_doors row that the automated actions
 * read, and reopens the dialog to see the stored values. It then saves a card for the admin
 * employee in EditCredential and grants it the door in EditCredECPs, checking the
 * actions_doorusers row. Each dialog is driven by BadgingDb.Show, whose action runs once the
 * dialog is up. The door and card keys carry from one step to the next, so the steps must run in
 * this order.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.EntryControl;
using Xunit;

namespace HQ.Tests.Badging
{
    /// <summary>
    /// J166: a door entry-control point defined in EditEntryControlPoint, and a person's card
    /// given access to it (EditCredential, EditCredECPs), read back as the automated actions read
    /// the door (its controller address and port).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class EntryControlTests
    {
        /// <summary>
        /// xUnit passes in the fixture of the collection named in the attribute, so every test
        /// class in that collection shares one TestDatabase.
        /// </summary>
        private readonly TestDatabase mDb;

        public EntryControlTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void DoorDefinedAndGrantedToACard()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // Runs before any of the dialogs below is built.
            AccessControl.Init(connMgr);

            PrimaryKey door;
            // A null key makes the dialog create a new door; after saving, its mKey field holds
            // the key of the stored row.
            using (EditEntryControlPoint dlg = new EditEntryControlPoint(connMgr, null))
            {
                Assert.Equal(DialogResult.OK, BadgingDb.Show(dlg, () =>
                {
                    BadgingDb.Field<TextBox>(dlg, "t_Descr").Text = "Lobby";
                    BadgingDb.Field<TextBox>(dlg, "t_DoorCode").Text = "17";
                    BadgingDb.Field<TextBox>(dlg, "t_BaseCode").Text = "4";
                    BadgingDb.Field<TextBox>(dlg, "t_SiteCode").Text = "2";
                    BadgingDb.Field<TextBox>(dlg, "t_Relock").Text = "5";
                    BadgingDb.Field<TextBox>(dlg, "t_Controller").Text = "127.0.0.1";
                    BadgingDb.Field<TextBox>(dlg, "t_ControllerPort").Text = "4000";
                    // Index 1 of the door type list is what the query below expects back as
                    // FailType 1.
                    BadgingDb.Field<ComboBox>(dlg, "cb_DoorType").SelectedIndex = 1;
                    BadgingDb.Field<CheckBox>(dlg, "c_Active").Checked = true;
                    // Save must close the dialog with OK. Otherwise Show cancels the still-open
                    // dialog and the Equal assert fails.
                    BadgingDb.Click(dlg, "b_Save");
                }));
                // Read after the dialog has closed: the field still holds the key the save
                // produced.
                door = BadgingDb.Field<PrimaryKey>(dlg, "mKey");
            }

            // What ActionProcessor reads to send a door its command
            Query q = new Query(connMgr, "SELECT DoorCode, DoorControllerAddress, DoorControllerPort, RelockDelay, FailType FROM actions_doors WHERE " + PrimaryKey.WhereClause, "actions_doors");
            // Fills in the parameters of PrimaryKey.WhereClause so the query matches only this
            // door's row.
            door.AddWhereParms(q);
            // Assert.Single fails unless exactly one row matches, and it returns that row.
            DataRow row = Assert.Single(q.Run().Rows.Cast<DataRow>());
            q.Close();
            Assert.Equal("127.0.0.1", row["DoorControllerAddress"]);
            // The port comes back as the string "4000", not as a number.
            Assert.Equal("4000", row["DoorControllerPort"]);
            Assert.Equal(5, (int)row["RelockDelay"]);
            Assert.Equal((byte)1, (byte)row["FailType"]);

            // Reopened, the door shows what was stored.
            using (EditEntryControlPoint dlg = new EditEntryControlPoint(connMgr, door))
            {
                Assert.Equal("Lobby", BadgingDb.Field<TextBox>(dlg, "t_Descr").Text);
                Assert.Equal("5", BadgingDb.Field<TextBox>(dlg, "t_Relock").Text);
                Assert.Equal(1, BadgingDb.Field<ComboBox>(dlg, "cb_DoorType").SelectedIndex);
            }

            PrimaryKey card;
            // A new credential owned by the admin's employee record; mCredKey holds its key once
            // it is saved.
            using (EditCredential dlg = new EditCredential(connMgr, mDb.AdminKey, PrimaryKey.EOwner.eEmployee))
            {
                Assert.Equal(DialogResult.OK, BadgingDb.Show(dlg, () =>
                {
                    BadgingDb.Field<TextBox>(dlg, "t_BadgeCode").Text = "900117";
                    BadgingDb.Field<CheckBox>(dlg, "c_Active").Checked = true;
                    BadgingDb.Click(dlg, "b_Save");
                }));
                card = BadgingDb.Field<PrimaryKey>(dlg, "mCredKey");
            }

            // Add: pick the door, then the access level.
            using (EditCredECPs dlg = new EditCredECPs(connMgr, card))
            {
                // The result is not asserted; what matters is the row that Add writes.
                BadgingDb.Show(dlg, () =>
                {
                    // Pick's timer must be armed before b_Add, because Add opens modal pick lists.
                    // The timer ticks inside their message loop and answers first "Lobby", then
                    // the on-duty access text.
                    BadgingDb.Pick("Lobby", EntryControlPoint.DoorAccess(EntryControlPoint.EDoorAccessType.eOnDutyOnly));
                    BadgingDb.Click(dlg, "b_Add");
                    ListViewItem grant = BadgingDb.Field<ListView>(dlg, "lv_CredMap").Items.Cast<ListViewItem>().Single();
                    // The one grant row shows the door's description, its door code 17 from
                    // t_DoorCode, and "On Duty" for the access type.
                    Assert.Equal(new[] { "Lobby", "17", "On Duty" }, grant.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text).ToArray());
                });
            }

            q = new Query(connMgr, "SELECT FK_ActionDoors, AccessType FROM actions_doorusers WHERE FK_Credentials=@FK_Credentials", "actions_doorusers");
            q.AddInputParameter("@FK_Credentials", card);
            row = Assert.Single(q.Run().Rows.Cast<DataRow>());
            q.Close();
            Assert.Equal(door, new PrimaryKey(row, "FK_ActionDoors"));
            // The access type is stored as the enum's integer value.
            Assert.Equal((int)EntryControlPoint.EDoorAccessType.eOnDutyOnly, (int)row["AccessType"]);
        }
    }
}
