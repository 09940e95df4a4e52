/*
 * Tests two NAICS paths. The first adds a NAICS group through its edit form and checks both the
 * stored row and the groups list. The second loads a contract's linked codes into the code picker,
 * unchecks one linked code and checks one unlinked code. It then passes the picker's result to
 * NAICS.Save and reloads the links. The checks confirm that the picker marks each code for saving
 * and that the contract ends up with exactly the checked codes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.Contracts;
using Xunit;

namespace HQ.Tests.Clients
{
    /// <summary>
    /// J84: NAICS groups (DefineNAICSGroups > EditNAICSGroup) and the NAICS codes of a contract
    /// (CAContract's NAICS button: SelectNAICSCodes, then NAICS.Save on the contract).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class NAICSTests
    {
        private readonly TestDatabase mDb;

        public NAICSTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Plain codes are stored with IsGroup false; a group saved through EditNAICSGroup is
        /// expected to have IsGroup 1.
        /// </summary>
        private static PrimaryKey NewCode(ConnMgr inConnMgr, string inCode, string inTitle)
        {
            return ClientsData.Insert(inConnMgr, "naics", "Code", inCode, "Name", inTitle, "IsGroup", false);
        }

        [Fact]
        public void AddGroup_ListsItAmongTheGroups()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // The random suffix makes the lookup by name match only this run's group, even when
            // earlier runs left groups in the same database.
            string name = "Guard services " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // Add Group opens EditNAICSGroup for a new group (null key); Save writes it
            using (EditNAICSGroup edit = new EditNAICSGroup(connMgr, null))
            {
                edit.Show();
                ClientsData.Find<TextBox>(edit, "t_Name").Text = name;
                ClientsData.Click(edit, "b_Save");
                // A successful Save leaves the form's DialogResult at OK.
                Assert.Equal(DialogResult.OK, edit.DialogResult);
            }

            DataRow row = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM naics WHERE Name=@Name", "@Name", name));
            Assert.Equal(1, Convert.ToInt32(row["IsGroup"]));
            // The groups form is never shown, so lv_Groups must already be filled once the
            // constructor has run.
            using (DefineNAICSGroups groups = new DefineNAICSGroups(connMgr))
            {
                Assert.Contains(ClientsData.Find<ListView>(groups, "lv_Groups").Items.Cast<ListViewItem>(), i => i.Text == name);
            }
        }

        [Fact]
        public void ContractCodes_CheckedOnesAreLinked_UncheckedOnesUnlinked()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey contract = ClientsData.NewContract(connMgr, ClientsData.NewClient(connMgr, "NAICS client"), "Guarding 2025");
            PrimaryKey kept = NewCode(connMgr, "561612", "Security Guards and Patrol Services");
            PrimaryKey dropped = NewCode(connMgr, "561611", "Investigation Services");
            PrimaryKey added = NewCode(connMgr, "561621", "Security Systems Services");
            // The kept and dropped codes start out linked to the contract, but the added code does
            // not; the dropped link's key is held so the test can check later that its row was
            // deleted.
            ClientsData.Insert(connMgr, "ca_naics", "FK_NAICS", kept, "FK_Owner", contract, "FO_Owner", (int)PrimaryKey.EOwner.eContract);
            PrimaryKey droppedLink = ClientsData.Insert(connMgr, "ca_naics", "FK_NAICS", dropped, "FK_Owner", contract, "FO_Owner", (int)PrimaryKey.EOwner.eContract);

            List<NAICS> current = NAICS.Load(connMgr, PrimaryKey.EOwner.eContract, contract);
            // This reference lets Assert.Same later prove that the picker returns the loaded
            // object itself rather than a copy.
            NAICS keptCode = current.Single(n => n.Key == kept);
            List<NAICS> selected;
            using (SelectNAICSCodes dlg = new SelectNAICSCodes(connMgr, current, null))
            {
                dlg.Show();
                foreach (ListViewItem lvi in ClientsData.Find<ListView>(dlg, "lv_Codes").Items)
                {
                    NAICS code = (NAICS)lvi.Tag;
                    // A row starts checked exactly when its code is linked: 561612 and 561611 are
                    // checked, and 561621 is not.
                    Assert.Equal(code.Key == kept || code.Key == dropped, lvi.Checked);
                    if (code.Key == dropped)
                        lvi.Checked = false;
                    if (code.Key == added)
                        lvi.Checked = true;
                }
                // Selected is read before the using block disposes the dialog.
                ClientsData.Find<Button>(dlg, "b_Save").PerformClick();
                selected = dlg.Selected;
            }

            // the kept code is the same object, with its link; the new one is to be linked; the
            // unchecked one comes back deleted, with its link to remove
            Assert.Same(keptCode, selected.Single(n => n.Key == kept));
            Assert.True(selected.Single(n => n.Key == added).New);
            // The unchecked code stays in the list, flagged Deleted, so that NAICS.Save knows
            // which link to remove.
            Assert.True(selected.Single(n => n.Key == dropped).Deleted);

            NAICS.Save(connMgr, selected, PrimaryKey.EOwner.eContract, contract);
            // Both key lists are sorted before comparing, so the order in which Load returns codes
            // does not affect the result.
            Assert.Equal(new[] { kept.Index, added.Index }.OrderBy(k => k),
                NAICS.Load(connMgr, PrimaryKey.EOwner.eContract, contract).Select(n => n.Key.Index).OrderBy(k => k));
            // Looking up droppedLink's own key shows that the link row itself was deleted.
            Assert.Empty(ClientsData.Rows(connMgr, "SELECT * FROM ca_naics WHERE PK_Index=@K", "@K", droppedLink));
        }
    }
}
