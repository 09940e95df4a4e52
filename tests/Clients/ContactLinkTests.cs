/*
 * Builds a client with a contract, a site and a contact, then gives the contact three links to
 * those three places, each with its own options. It opens the links dialog modeless, changes the
 * primary link and removes one link, and then checks two things: the link the dialog hands back,
 * and the contact_links rows left in the database.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Clients
{
    /// <summary>
    /// J75: a contact's locations (EditContact > Links: EditContactLinks over contact_links). One
    /// link is the primary one; removing a link deletes it; the link chosen is handed back with
    /// the location it names.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class ContactLinkTests
    {
        private readonly TestDatabase mDb;

        /// <summary>
        /// xUnit hands in the TestDatabase of the collection named in the attribute, and the
        /// session below is taken from it.
        /// </summary>
        public ContactLinkTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void PrimaryMovesToTheChosenLink_RemovedLinkIsDeleted()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey client = ClientsData.NewClient(connMgr, "Links client");
            PrimaryKey contract = ClientsData.NewContract(connMgr, client, "Links contract");
            PrimaryKey site = ClientsData.NewSite(connMgr, contract, "North gate");
            PrimaryKey contact = ClientsData.NewContact(connMgr, client, "Omar", "Diaz");
            // The client link starts as the primary one and also has Unrestricted set, so the last
            // assertions can show that moving Primary clears only that bit.
            PrimaryKey clientLink = ClientsData.Insert(connMgr, "contact_links", "FK_Contacts", contact, "FK_LinkLoc", client,
                "FO_LinkLoc", (int)PrimaryKey.EOwner.eClient, "LinkOptions", (int)(ContactLink.EOptions.Primary | ContactLink.EOptions.Unrestricted));
            PrimaryKey siteLink = ClientsData.Insert(connMgr, "contact_links", "FK_Contacts", contact, "FK_LinkLoc", site,
                "FO_LinkLoc", (int)PrimaryKey.EOwner.eSite, "LinkOptions", 0);
            // The contract link is the one the test removes; its Client option lets its row be
            // told apart from the others.
            PrimaryKey contractLink = ClientsData.Insert(connMgr, "contact_links", "FK_Contacts", contact, "FK_LinkLoc", contract,
                "FO_LinkLoc", (int)PrimaryKey.EOwner.eContract, "LinkOptions", (int)ContactLink.EOptions.Client);

            PKListItem<EditContactLinks.LinkData> chosen;
            // The dialog is opened with the client link, the current primary, as the link being
            // edited.
            using (EditContactLinks dlg = new EditContactLinks(connMgr, contact, clientLink))
            {
                dlg.Show();
                ListView lv = ClientsData.Find<ListView>(dlg, "lv_Links");
                Assert.Equal(3, lv.Items.Count);
                ListViewItem siteRow = lv.Items.Cast<ListViewItem>().Single(i => ((PKListItem)i).Key == siteLink);
                // The site link's row names the whole chain in its first three columns: client,
                // contract, then site.
                Assert.Equal(new[] { "Links client", "Links contract", "North gate" }, new[] { siteRow.SubItems[0].Text, siteRow.SubItems[1].Text, siteRow.SubItems[2].Text });

                siteRow.Selected = true;
                // c_Primary acts on the selected row, and only the site row is selected here, so
                // the site link becomes primary.
                ClientsData.Find<CheckBox>(dlg, "c_Primary").Checked = true;
                lv.Items.Cast<ListViewItem>().Single(i => ((PKListItem)i).Key == contractLink).Selected = true;
                // The contract row is left as the only selection, so Remove takes out that link
                // alone.
                siteRow.Selected = false;
                ClientsData.Find<Button>(dlg, "b_Remove").PerformClick();
                lv.Items.Cast<ListViewItem>().Single(i => ((PKListItem)i).Key == contractLink).Selected = false;
                siteRow.Selected = true;
                ClientsData.Find<Button>(dlg, "b_Save").PerformClick();
                // ModifiedLink is read while the dialog is still open, before the using block
                // disposes it.
                chosen = dlg.ModifiedLink;
            }

            Assert.Equal(siteLink, chosen.Key);
            Assert.Equal(site, chosen.Data.SiteKey);
            Assert.Equal(client, chosen.Data.ClientKey);
            DataRow[] links = ClientsData.Rows(connMgr, "SELECT PK_Index, LinkOptions FROM contact_links WHERE FK_Contacts=@C ORDER BY PK_Index", "@C", contact);
            Assert.Equal(new[] { clientLink.Index, siteLink.Index }, links.Select(r => (long)r["PK_Index"]));
            // The old primary keeps Unrestricted but loses Primary, so its value drops from
            // Primary|Unrestricted to Unrestricted.
            Assert.Equal((int)ContactLink.EOptions.Unrestricted, (int)links[0]["LinkOptions"]);
            // The site link started with 0 and now holds Primary alone.
            Assert.Equal((int)ContactLink.EOptions.Primary, (int)links[1]["LinkOptions"]);
        }
    }
}
