/*
 * Runs the client, contract, site, post, shift, badge and sign-in jobs against the test database.
 * Each dialog is built directly and shown modeless, its controls are found by name through
 * ClientsData.Find, and its buttons are pressed with ClientsData.Click. The tables are then read
 * back with ClientsData.Rows. Every test makes its own rows and adds ClientsData.Tag() to the
 * names it later looks up, and Assert.Single on those lookups relies on each tagged name being
 * new. Lists that fill after a window is shown are polled with ClientsData.WaitUntil. Forms that
 * another form opens are found in Application.OpenForms and closed in finally blocks.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Clients
{
    /// <summary>
    /// The client, contract, site and post jobs as the user does them from the client window:
    /// J75 add a client and its contact (EditClient, EditContact); J76 add a contract of a type
    /// (NewContractType -> GeneralContract with SecurityContract); J77 its site and post (EditSite,
    /// EditPost); J83 a new contract based on an old one (NewContractType "based on" ->
    /// CloneContract); J78 a contract shift (EditShift, EditShifts); J85 a client's badge authorization
    /// (EditBadgeAuthorization, BadgeAuthorizations); J81 a polygraph contract's office site; J84 a cleared-applicants position. The dialogs the windows open
    /// modal are opened here modeless, with what the window hands them.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class ClientJobTests : IDisposable
    {
        private readonly TestDatabase mDb;
        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose after it, so this object
        /// lives for exactly one test.
        /// </summary>
        private readonly ClientsData.UnexpectedBoxes mBoxes = new ClientsData.UnexpectedBoxes();

        public ClientJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        public void Dispose()
        {
            mBoxes.Dispose();
        }

        [Fact]
        public void J75_NewClient_ThenItsContact_SavesTheClientItsContactAndTheLink()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string name = "Acme Storage " + ClientsData.Tag();

            // A null key makes a new record, classified as a client.
            using (EditClient edit = new EditClient(connMgr, null, Client.EClassification.eClient))
            {
                edit.Show();
                ClientsData.Find<TextBox>(edit, "tb_Name").Text = name;
                ClientsData.Find<TextBox>(edit, "t_Prefix").Text = "AS";
                ClientsData.Click(edit, "b_Save");
            }
            // The saved client is found again by its tagged name; its PK_Index becomes a
            // client-owned key.
            PrimaryKey saved = new PrimaryKey(Assert.Single(ClientsData.Rows(connMgr, "SELECT PK_Index FROM clients WHERE Name=@Name", "@Name", name)), PrimaryKey.EOwner.eClient);

            // Add Contact on the saved client opens EditContact for the client itself
            using (EditContact dlg = new EditContact(connMgr, PrimaryKey.EOwner.eClient, saved))
            {
                dlg.Show();
                ClientsData.Find<TextBox>(dlg, "tb_FName").Text = "Rita";
                ClientsData.Find<TextBox>(dlg, "tb_LName").Text = "Ames";
                ClientsData.Find<TextBox>(dlg, "tb_Title").Text = "Facilities";
                ClientsData.Click(dlg, "b_Save");
            }

            // the client window lists the contact
            using (EditClient again = new EditClient(saved, connMgr, null))
            {
                again.Show();
                ListView contacts = ClientsData.Find<ListView>(again, "lv_Contacts");
                // The contact list fills after Show, so the test polls until some column of some
                // row contains the last name.
                ClientsData.WaitUntil(() => contacts.Items.Cast<ListViewItem>().Any(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(x => x.Text.Contains("Ames"))));
            }

            DataRow client = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM clients WHERE Name=@Name", "@Name", name));
            Assert.Equal("AS", client["Prefix"]);
            // The notes name the enum values behind the raw numbers stored for a new client.
            Assert.Equal(200L /* Client.EStatus.eActive */, Convert.ToInt64(client["Status"]));
            Assert.Equal(0L /* Client.EClassification.eClient */, Convert.ToInt64(client["Classification"]));
            // A new client takes the division of the session that saved it.
            Assert.Equal(connMgr.GetDivision().Index, Convert.ToInt64(client["FK_Divisions"]));
            PrimaryKey clientKey = new PrimaryKey(client, PrimaryKey.EOwner.eClient);

            DataRow contact = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM contacts WHERE FK_Clients=@C", "@C", clientKey));
            Assert.Equal("Rita", contact["FName"]);
            Assert.Equal("Facilities", contact["Title"]);
            // The link row ties the contact to its owner: FK_LinkLoc holds the client's index and
            // FO_LinkLoc the eClient owner code.
            DataRow link = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM contact_links WHERE FK_Contacts=@K", "@K", contact["PK_Index"]));
            Assert.Equal(clientKey.Index, Convert.ToInt64(link["FK_LinkLoc"]));
            Assert.Equal((long)PrimaryKey.EOwner.eClient, Convert.ToInt64(link["FO_LinkLoc"]));

            // Saving the client must also write at least one history row against it.
            Assert.NotEmpty(ClientsData.Rows(connMgr, "SELECT * FROM history WHERE FK_Clients=@C", "@C", clientKey));
        }

        [Fact]
        public void J76_J77_SecurityContract_FromTheClient_WithASiteAndAPost()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string tag = ClientsData.Tag();
            PrimaryKey client = ClientsData.NewClient(connMgr, "Contract Client " + tag);

            // Add Contract: the type of contract (NewContractType), then the contract window of
            // that type (GeneralContract.NewContractForm, as EditClient.DoAddContract opens it)
            Contract.EContractType type;
            using (NewContractType dlg = new NewContractType(connMgr, client))
            {
                dlg.Show();
                // rb_Type0 is the security option; ContractType is read before Create closes the
                // dialog.
                ClientsData.Click(dlg, "rb_Type0");   // Security
                Assert.False(dlg.IsBasedOn);
                type = dlg.ContractType;
                ClientsData.Click(dlg, "b_Create");
            }
            Assert.Equal(Contract.EContractType.eSecurity, type);

            // The contract window stays open across several steps and is closed in the finally
            // block, not disposed here.
            GeneralContract contract = GeneralContract.NewContractForm(connMgr, client, type, null);
            try
            {
                ClientsData.Find<TextBox>(contract, "t_Name").Text = "Guard Services " + tag;
                ClientsData.Find<TextBox>(contract, "t_MaxHours").Text = "160";

                // Add Site saves the new contract first and opens EditSite
                ClientsData.Click(contract, "b_AddSite");
                PrimaryKey contractKey = contract.ContractKey;
                Assert.NotNull(contractKey);
                PrimaryKey siteKey;
                // EditSite is opened by the contract window, so it is fetched from the open forms:
                // the last one without a SiteKey is the new one.
                using (EditSite site = Application.OpenForms.OfType<EditSite>().Last(f => f.SiteKey == null))
                {
                    ClientsData.Find<TextBox>(site, "t_Name").Text = "North Gate " + tag;
                    ClientsData.Click(site, "b_Save");
                    siteKey = site.SiteKey;
                }
                Assert.NotNull(siteKey);

                // Add Post on the site opens EditPost for it
                using (EditPost post = new EditPost(connMgr, siteKey, contractKey, DateTime.Today))
                {
                    post.Show();
                    ClientsData.Find<TextBox>(post, "t_Name").Text = "Gate Officer";
                    // The PIN is text: "07" is stored and read back with its leading zero.
                    ClientsData.Find<TextBox>(post, "t_PIN").Text = "07";
                    ClientsData.Click(post, "b_Save");
                }

                // the contract window lists the saved site
                ListView sites = ClientsData.Find<ListView>(contract, "lv_Sites");
                ClientsData.WaitUntil(() => sites.Items.Cast<ListViewItem>().Any(i => i.Text == "North Gate " + tag));

                // Saving the contract sets the window's DialogResult to OK, which the next line
                // checks.
                ClientsData.Click(contract, "b_Save");
                Assert.Equal(DialogResult.OK, contract.DialogResult);

                DataRow c = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM contracts WHERE PK_Index=@K", "@K", contractKey));
                Assert.Equal("Guard Services " + tag, c["Name"]);
                Assert.Equal(client.Index, Convert.ToInt64(c["FK_Clients"]));
                Assert.Equal(0L /* EContractType.eSecurity */, Convert.ToInt64(c["ContractType"]));
                // A new contract starts at status -1.
                Assert.Equal(-1L /* EStatus.ePending, the first status */, Convert.ToInt64(c["Status"]));
                Assert.Equal(160L, Convert.ToInt64(c["MaxHours"]));
                // Contract creation is logged in the client's history under the description
                // "Contract Created".
                Assert.Contains(ClientsData.Rows(connMgr, "SELECT Descr FROM history WHERE FK_Clients=@C", "@C", client),
                    r => (string)r["Descr"] == "Contract Created");

                DataRow s = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM sites WHERE FK_Contracts=@K", "@K", contractKey));
                Assert.Equal("North Gate " + tag, s["Name"]);
                Assert.Equal(1L /* Site.EStatus.eActive */, Convert.ToInt64(s["Status"]));
                DataRow p = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM posts WHERE FK_Sites=@S", "@S", s["PK_Index"]));
                Assert.Equal("Gate Officer", p["Name"]);
                Assert.Equal("07", p["PIN"]);
            }
            finally
            {
                // ToList copies the forms first, because closing a form changes
                // Application.OpenForms while it is being enumerated.
                foreach (Form f in Application.OpenForms.OfType<GeneralContract>().Cast<Form>().Concat(Application.OpenForms.OfType<EditSite>()).ToList())
                    f.Close();
            }

            // the client window (opened again) lists the contract
            using (EditClient again = new EditClient(client, connMgr, null))
            {
                again.Show();
                ListView contracts = ClientsData.Find<ListView>(again, "lv_Contracts");
                ClientsData.WaitUntil(() => contracts.Items.Count > 0);
                Assert.Contains(contracts.Items.Cast<ListViewItem>(), i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(x => x.Text == "Guard Services " + tag));
            }
        }

        [Fact]
        public void J83_NewContractBasedOnAnOld_ClonesItWithItsSitesAndPosts()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string tag = ClientsData.Tag();
            PrimaryKey client = ClientsData.NewClient(connMgr, "Clone Client " + tag);
            // Insert takes column and value pairs. The old contract runs from a year ago to ten
            // days from today, which sets the start date the clone gets below.
            PrimaryKey oldContract = ClientsData.Insert(connMgr, "contracts", "FK_Clients", client, "Name", "Year One " + tag,
                "Status", 0, "ContractType", 0, "StartDate", DateTime.Today.AddYears(-1), "EndDate", DateTime.Today.AddDays(10),
                "FK_Divisions", connMgr.GetDivision());
            PrimaryKey site = ClientsData.NewSite(connMgr, oldContract, "Main Lobby");
            ClientsData.Insert(connMgr, "posts", "FK_Sites", site, "Name", "Lobby Desk", "PIN", "01",
                "StartDate", DateTime.Today.AddYears(-1));
            // Declared outside the using so the key is still there to assert once the window is
            // disposed.
            PrimaryKey newContract = null;

            // Add Contract, based on the old one (NewContractType), opens CloneContract on it
            PrimaryKey basedOn;
            using (NewContractType dlg = new NewContractType(connMgr, client))
            {
                dlg.Show();
                ClientsData.Click(dlg, "rb_Type0");
                ClientsData.Find<CheckBox>(dlg, "c_BasedOn").Checked = true;
                // The based-on list is only used once the box is checked; SelectedValue picks the
                // old contract by its index.
                ClientsData.Find<ComboBox>(dlg, "cb_BasedOn").SelectedValue = oldContract.Index;
                Assert.True(dlg.IsBasedOn);
                basedOn = dlg.BasedOn;
                ClientsData.Click(dlg, "b_Create");
            }
            Assert.Equal(oldContract.Index, basedOn.Index);

            // Opened on the key NewContractType reported, which the assert above matched to the
            // old contract.
            using (HQ.Contracts.CloneContract clone = new HQ.Contracts.CloneContract(connMgr, basedOn))
            {
                clone.Show();
                ClientsData.Find<TextBox>(clone, "t_Descr").Text = "Year Two " + tag;
                ClientsData.Find<CheckBox>(clone, "c_ActiveSites").Checked = true;
                ClientsData.Find<CheckBox>(clone, "c_Posts").Checked = true;
                ClientsData.Click(clone, "b_Clone");
                // the clone runs on a thread and closes the window when done
                ClientsData.WaitUntil(() => clone.DialogResult == DialogResult.OK, 60);
                newContract = clone.ContractKey;
            }
            Assert.NotNull(newContract);

            // the new contract opens in its window (GeneralContract.CloneContract)
            GeneralContract opened = GeneralContract.OpenContractForm(connMgr, newContract, null);
            Assert.Equal("Year Two " + tag, opened.ContractName);
            opened.Close();

            DataRow c = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM contracts WHERE PK_Index=@K", "@K", newContract));
            Assert.Equal(client.Index, Convert.ToInt64(c["FK_Clients"]));
            // The old contract ends at Today+10, so the clone starts one day later, at Today+11.
            Assert.Equal(DateTime.Today.AddDays(11), ((DateTime)c["StartDate"]).Date);   // the day after the old one ends
            DataRow s = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM sites WHERE FK_Contracts=@K", "@K", newContract));
            Assert.Equal("Main Lobby", s["Name"]);
            // The site is copied into a new row, not moved: its key differs from the old site's.
            Assert.NotEqual(site.Index, Convert.ToInt64(s["PK_Index"]));
            DataRow p = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM posts WHERE FK_Sites=@S", "@S", s["PK_Index"]));
            Assert.Equal("Lobby Desk", p["Name"]);
            // the old contract keeps its own
            Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM sites WHERE FK_Contracts=@K", "@K", oldContract));
        }

        [Fact]
        public void J78_ContractShift_FromDefineShifts_IsSavedForWeekdaysAndListed()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string name = "Day " + ClientsData.Tag();
            PrimaryKey contract = ClientsData.NewContract(connMgr, ClientsData.NewClient(connMgr, "Shift Client " + ClientsData.Tag()), "Shifts 2026");

            // Define Shifts (SecurityContract) opens EditShifts for the contract; its Add opens
            // EditShift for a new shift of that owner
            using (EditShift shift = new EditShift(connMgr, PrimaryKey.EOwner.eContract, contract))
            {
                shift.Show();
                ClientsData.Find<TextBox>(shift, "t_Name").Text = name;
                // b_Weekdays sets the day mask asserted below as DOW.
                ClientsData.Click(shift, "b_Weekdays");
                ClientsData.Click(shift, "b_Save");
            }

            DataRow row = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM sch_shifts WHERE Name=@N", "@N", name));
            Assert.Equal(contract.Index, Convert.ToInt64(row["FK_Contracts"]));
            // A contract-level shift leaves its site and post links null.
            Assert.True(row.IsNull("FK_Sites") && row.IsNull("FK_Posts"));
            // 62 is 2+4+8+16+32: bits 1 through 5 are set and bits 0 and 6 are clear, which the
            // note reads as Monday to Friday.
            Assert.Equal(62L /* Monday to Friday */, Convert.ToInt64(row["DOW"]));

            using (EditShifts shifts = new EditShifts(connMgr, PrimaryKey.EOwner.eContract, contract))
            {
                shifts.Show();
                ListView lv = ClientsData.Find<ListView>(shifts, "lv_Shifts");
                ClientsData.WaitUntil(() => lv.Items.Cast<ListViewItem>().Any(i => i.Text == name));
            }
        }

        [Fact]
        public void J85_BadgeAuthorization_OfAClient_IsSavedAndListed()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string tag = ClientsData.Tag();
            PrimaryKey client = ClientsData.NewClient(connMgr, "Badge Client " + tag);
            // The badge type is inserted directly, so the combo below has it to offer.
            PrimaryKey badgeType = ClientsData.Insert(connMgr, "badgetypes", "Descr", "Port access " + tag, "Active", true);

            // Badge Authorizations (ClientList) > Add opens EditBadgeAuthorization for the client
            using (EditBadgeAuthorization edit = new EditBadgeAuthorization(connMgr, client, null, null))
            {
                edit.Show();
                ClientsData.Find<ComboBox>(edit, "cb_BadgeType").SelectedValue = badgeType.Index;
                ClientsData.Find<TextBox>(edit, "t_Exp").Text = "2";
                // Index 3 is stored unchanged as ExpUnits 3, which the note reads as years, so 2
                // and 3 mean two years.
                ClientsData.Find<ComboBox>(edit, "cb_ExpUnits").SelectedIndex = 3;   // years
                ClientsData.Click(edit, "b_Save");
            }

            DataRow auth = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM badge_clientauth WHERE FK_Clients=@C", "@C", client));
            Assert.Equal(badgeType.Index, Convert.ToInt64(auth["FK_BadgeTypes"]));
            Assert.Equal(2L, Convert.ToInt64(auth["ExpDur"]));
            Assert.Equal(3L, Convert.ToInt64(auth["ExpUnits"]));

            using (BadgeAuthorizations list = new BadgeAuthorizations(connMgr, client))
            {
                list.Show();
                ListView lv = ClientsData.Find<ListView>(list, "lv_BadgeTypes");
                ClientsData.WaitUntil(() => lv.Items.Cast<ListViewItem>().Any(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(x => x.Text == "Port access " + tag)));
            }
        }

        [Fact]
        public void J81_PolygraphContract_AddSite_AddsAnOfficeSiteWithTheNextPIN()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string tag = ClientsData.Tag();
            PrimaryKey client = ClientsData.NewClient(connMgr, "Poly Client " + tag);
            // Contract type 1 is the polygraph type, for which Add Site opens EditOfficeSite
            // instead of EditSite.
            PrimaryKey contractKey = ClientsData.Insert(connMgr, "contracts", "FK_Clients", client, "Name", "Exams " + tag,
                "Status", 0, "ContractType", 1 /* ePolygraph */, "StartDate", DateTime.Today, "FK_Divisions", connMgr.GetDivision());
            // the contract's own highest PIN is where the next office site's PIN is counted from
            ClientsData.Insert(connMgr, "sites", "FK_Contracts", contractKey, "Name", "Main Office " + tag, "PIN", "500", "Status", 1);

            GeneralContract contract = GeneralContract.OpenContractForm(connMgr, contractKey, null);
            try
            {
                ClientsData.Click(contract, "b_AddSite");
                // Opened by the contract window; Last takes the most recently opened
                // EditOfficeSite.
                EditOfficeSite site = Application.OpenForms.OfType<EditOfficeSite>().Last();
                ClientsData.Find<TextBox>(site, "t_Name").Text = "Exam Office " + tag;
                ClientsData.Click(site, "b_Save");
                DataRow s = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM sites WHERE FK_Contracts=@K AND Name=@N", "@K", contractKey, "@N", "Exam Office " + tag));
                Assert.Equal("501", s["PIN"]);
            }
            finally
            {
                foreach (Form f in Application.OpenForms.OfType<GeneralContract>().Cast<Form>().Concat(Application.OpenForms.OfType<EditOfficeSite>()).ToList())
                    f.Close();
            }
        }

        [Fact]
        public void J84_ClearedApplicantsPosition_IsSavedUnderTheContract()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string tag = ClientsData.Tag();
            PrimaryKey contract = ClientsData.Insert(connMgr, "contracts", "FK_Clients", ClientsData.NewClient(connMgr, "CA Client " + tag),
                "Name", "Cleared " + tag, "Status", 0, "ContractType", 200 /* eClearedApplicants */, "StartDate", DateTime.Today);

            // Add Position (CAContract, codes question answered No) opens CAEditPosition for the contract
            using (HQ.Contracts.CAEditPosition edit = new HQ.Contracts.CAEditPosition(connMgr, contract, new System.Collections.Generic.List<HQ.Contracts.NAICS>(), true))
            {
                edit.Show();
                ClientsData.Find<TextBox>(edit, "t_Position").Text = "Screener " + tag;
                ClientsData.Find<TextBox>(edit, "t_Descr").Text = "Checkpoint screening";
                ClientsData.Click(edit, "b_Save");
            }

            DataRow pos = Assert.Single(ClientsData.Rows(connMgr, "SELECT * FROM ca_positions WHERE FK_Contracts=@K", "@K", contract));
            Assert.Equal("Screener " + tag, pos["Name"]);
            Assert.Equal("Checkpoint screening", pos["Description"]);
        }

        [Fact]
        public void J84_ThirdPartyService_AddedThenEdited_KeepsItsTypeAndChangesOnlyItsOwnRow()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string tag = ClientsData.Tag();
            // Two services are added so the edit of the first can be shown to leave the second
            // untouched.
            PrimaryKey[] keys = new PrimaryKey[2];
            // Add TPS (CAContract) opens CAEditTPS with no key; Questionnaire is the list's 5th entry
            for (int i = 0; i < 2; i++)
            {
                using (HQ.Contracts.CAEditTPS add = new HQ.Contracts.CAEditTPS(connMgr, null))
                {
                    add.Show();
                    ClientsData.Find<TextBox>(add, "t_Name").Text = "Service " + i + " " + tag;
                    // Index 4 is the fifth entry, Questionnaire; the same 4 is expected as the
                    // stored TestTypeCode.
                    ClientsData.Find<ComboBox>(add, "cb_Type").SelectedIndex = 4;
                    ClientsData.Click(add, "b_Save");
                    // After the save the dialog reports the name it stored, and its Key holds the
                    // new row.
                    Assert.Equal("Service " + i + " " + tag, add.Name);
                    keys[i] = add.Key;
                }
            }

            // Edit (the contract's item list) opens it by key: the saved type is shown again
            using (HQ.Contracts.CAEditTPS edit = new HQ.Contracts.CAEditTPS(connMgr, keys[0]))
            {
                edit.Show();
                // Reopened by key, the combo is set back from the stored type code.
                Assert.Equal(4, ClientsData.Find<ComboBox>(edit, "cb_Type").SelectedIndex);
                ClientsData.Find<TextBox>(edit, "t_Name").Text = "Renamed " + tag;
                ClientsData.Click(edit, "b_Save");
                Assert.Equal(4 /* Tests.ETestTypes.eQuestionnaire */, (int)edit.TestType);
            }

            // Ordering by PK_Index puts the first-added row first, which the order of the expected
            // names relies on.
            DataRow[] rows = ClientsData.Rows(connMgr, "SELECT Name, TestTypeCode FROM ca_thirdpartysvcs WHERE PK_Index IN (@A, @B) ORDER BY PK_Index",
                "@A", keys[0], "@B", keys[1]);
            Assert.Equal(new[] { "Renamed " + tag, "Service 1 " + tag }, rows.Select(r => (string)r["Name"]).ToArray());
            // Both rows keep type code 4, the renamed one included.
            Assert.All(rows, r => Assert.Equal(4, Convert.ToInt32(r["TestTypeCode"])));
        }

        [Fact]
        public void J87_SignInSheets_OfASupervisor_ListTheDatedSiteAndASheetForItsPost()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string tag = ClientsData.Tag();
            // A supervisor of all divisions: an employee of classification 200 and status 200, its user, its supervisors row
            PrimaryKey employee = ClientsData.Insert(connMgr, "employees", "FirstName", "Sue", "LastName", "Visor " + tag, "Classification", 200, "Status", 200,
                "HireDate", DateTime.Today.AddYears(-1));
            // The session now acts as this new user, so the sheet lists are built for this
            // supervisor.
            connMgr.UserKey = ClientsData.Insert(connMgr, "users", "LoginName", "sup" + tag, "FullName", "Sue Visor", "FK_Employees", employee);
            // AllDivisions 1 lets the supervisor see every division, including the one the client
            // is moved to below.
            ClientsData.Insert(connMgr, "supervisors", "FK_Employees", employee, "AllDivisions", 1);

            // The lists go division -> client -> contract -> site -> post: the client is in a division
            PrimaryKey client = ClientsData.NewClient(connMgr, "Sign In Client " + tag);
            // Moves the client into the lowest-numbered active division, so it shows up under a
            // division in the lists.
            NonQuery nq = new NonQuery(connMgr, "UPDATE clients SET FK_Divisions=(SELECT MIN(PK_Index) FROM divisions WHERE Active=1) WHERE PK_Index=@K");
            nq.AddInputParameter("@K", client);
            nq.Run();
            nq.Close();
            PrimaryKey contract = ClientsData.NewContract(connMgr, client, "Guarding " + tag);
            // The sheet lists take a site with a start date (EditSite's Start Date box checked) only
            PrimaryKey site = ClientsData.Insert(connMgr, "sites", "FK_Contracts", contract, "Name", "Gate " + tag, "Status", 1, "PIN", "7" + tag.Substring(0, 2),
                "StartDate_", DateTime.Today.AddMonths(-1));
            // A second site without a start date, which the site list must leave out.
            ClientsData.NewSite(connMgr, contract, "Undated " + tag);
            PrimaryKey post = ClientsData.Insert(connMgr, "posts", "FK_Sites", site, "Name", "Front Desk " + tag, "StartDate", DateTime.Today.AddMonths(-1));

            using (PrintSignInSheets sheets = new PrintSignInSheets(connMgr))
            {
                sheets.Show();
                ComboBox clients = ClientsData.Find<ComboBox>(sheets, "cb_Client");
                // Choosing the client fills the site combo and the sheet panel.
                clients.SelectedItem = clients.Items.Cast<PKListItem<PrimaryKey>>().Single(i => i.Key == client);

                ComboBox sites = ClientsData.Find<ComboBox>(sheets, "cb_Site");
                // Expected: the "<All Sites>" entry, then only the dated site, shown as its name
                // with its PIN in parentheses; the undated site is absent.
                Assert.Equal(new[] { "<All Sites>", "Gate " + tag + " (7" + tag.Substring(0, 2) + ")" },
                    sites.Items.Cast<PKListItem<PrimaryKey>>().Select(i => i.Text).ToArray());
                // Exactly one sheet option in the panel may carry a post key, and it must belong
                // to the new post and its contract.
                SignInSheetOptions sheet = Assert.Single(ClientsData.Find<Panel>(sheets, "p_Sheets").Controls.OfType<SignInSheetOptions>(), o => o.PostKey != null);
                Assert.Equal(post, sheet.PostKey);
                Assert.Equal(contract, sheet.ContractKey);
            }
        }
    }
}
