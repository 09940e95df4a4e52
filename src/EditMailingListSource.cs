/*
 * Edits one mailing list's source definition in a dialog. A combo picks what kind of record feeds
 * the list, and radio buttons narrow it by status, date, test type, search text or a hand-picked
 * set; divisions and picked items refine it further. A null list key starts a blank form;
 * otherwise LoadData reads the maillist row and its division rows and mirrors the stored flag word
 * back into the controls. Changing the combo rebuilds mSource through GetSource, enables only the
 * fitting options and discards picked items. The pickers fill mSourceItems, and DoSave writes the
 * list row, its divisions and its items under the key it gets back.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HQ {
    public partial class EditMailingListSource : Form {
        /// <summary>
        /// Connection handed to every Query and NonQuery and to the division and selection dialogs.
        /// </summary>
        private ConnMgr mConnMgr;
        /// <summary>
        /// Key of the list being edited; null for a new list until DoSave stores the key returned
        /// by the insert.
        /// </summary>
        private PrimaryKey mListKey;
        /// <summary>
        /// Parent list written as ParentList on every save; LoadData replaces it with the stored
        /// value when the row has one.
        /// </summary>
        private PrimaryKey mParentListKey;
        /// <summary>
        /// Chosen division keys; null means all divisions, which makes the pickers fall back to the
        /// current user's divisions and makes DoSave delete the list's division rows.
        /// </summary>
        private List<PrimaryKey> mDivisons;
        /// <summary>
        /// Combined flag word: one base source from eBaseOptions OR'd with at most one narrowing
        /// flag, as GetSource builds it.
        /// </summary>
        private MailingList.ESource mSource;
        /// <summary>
        /// Keys of hand-picked items for the current source; null means nothing was loaded or
        /// chosen, and then DoSave writes no item rows.
        /// </summary>
        private List<PrimaryKey> mSourceItems;

        public EditMailingListSource(ConnMgr inConnMgr, PrimaryKey inParentListKey, PrimaryKey inListKey, List<PrimaryKey> inDivisions,
                                     bool inCanEditAll) {
            // Controls must exist before anything below touches them, so this runs first.
            InitializeComponent();
            mConnMgr = inConnMgr;
            mListKey = inListKey;
            mParentListKey = inParentListKey;
            mDivisons = inDivisions;

            // Without edit-all rights the name and description boxes are disabled and Edit All is
            // hidden, though DoSave still writes their loaded text back.
            b_EditAll.Visible = inCanEditAll;
            t_Name.Enabled = inCanEditAll;
            t_Descr.Enabled = inCanEditAll;

            // A null key means a new list; otherwise the stored row and its divisions overwrite
            // the values passed in.
            if ( mListKey == null ) {
                PrepareForNew();
            }
            else {
                LoadData();
            }

        }

        /// <summary>
        /// Read after the dialog closes; for a new list it holds the key produced by DoSave, or
        /// stays null if nothing was saved.
        /// </summary>
        public PrimaryKey ListKey {
            get {
                return mListKey;
            }
        }

        private void PrepareForNew() {
            // All adds no narrowing flag, so a new list starts as the bare base source.
            rb_All.Checked = true;
            // Setting the index fires cb_Source_SelectedIndexChanged, which enables the Contacts
            // options and builds mSource from the already-checked All button.
            cb_Source.SelectedIndex = 0;
        }

        private void LoadData() {
            // Looks the list up by its key; PrimaryKey supplies the WHERE text and AddWhereParms
            // fills its parameters.
            String cmd = "SELECT * FROM maillist WHERE " + PrimaryKey.WhereClause;
            Query findQuery = new Query(mConnMgr, cmd, "maillist", false);

            mListKey.AddWhereParms(findQuery);

            DataTable results = findQuery.Run();
            // With no matching row the controls keep their designer state and mDivisons keeps the
            // constructor's value.
            if ( results.Rows.Count == 0 ) {
                findQuery.Close();
                return;
            }

            DataRow row = results.Rows[0];

            if ( !row.IsNull("ParentList") ) {
                mParentListKey = new PrimaryKey(row, "ParentList");
            }

            // The as-cast yields null for a DBNull value, which the TextBox shows as empty text.
            t_Name.Text = row["Name"] as string;
            t_Descr.Text = row["Descr"] as string;
            // Source is read as a 64-bit integer and cast straight to the flag enum.
            mSource = (MailingList.ESource) ((long)row["Source"]);

            // Narrowing flags are tested in a fixed order and only the first one found is shown; a
            // value with none of them checks All. The radios are set before the combo so the
            // SelectedIndexChanged handler, which rebuilds mSource from the controls, sees the
            // stored choice.
            if ( ( mSource & MailingList.ESource.ePending ) != 0 ) {
                rb_Pending.Checked = true;
            }
            else if ( ( mSource & MailingList.ESource.eActive ) != 0 ) {
                rb_Active.Checked = true;
            }
            else if ( ( mSource & MailingList.ESource.eInactive ) != 0 ) {
                rb_Inactive.Checked = true;
            }
            else if ( ( mSource & MailingList.ESource.eSpecific ) != 0 ) {
                rb_Specific.Checked = true;
            }
            else if ( ( mSource & MailingList.ESource.eTestTypes) != 0 ) {
                rb_TestTypes.Checked = true;
            }
            else if ( ( mSource & MailingList.ESource.eSearch ) != 0 ) {
                rb_Search.Checked = true;
            }
            else if ( ( mSource & MailingList.ESource.eStarting ) != 0 ) {
                rb_Starting.Checked = true;
            }
            else if ( ( mSource & MailingList.ESource.eEnding ) != 0 ) {
                rb_Ending.Checked = true;
            }
            else {
                rb_All.Checked = true;
            }

            // Masking with eBaseOptions leaves only the base source, so eClients OR'd with eActive
            // masks to eClients and selects index 1; this index order must match GetSource.
            switch ( mSource & MailingList.ESource.eBaseOptions ) {
                case MailingList.ESource.eContacts:
                    cb_Source.SelectedIndex = 0;
                    break;
                case MailingList.ESource.eClients:
                    cb_Source.SelectedIndex = 1;
                    break;
                case MailingList.ESource.eBadges:
                    cb_Source.SelectedIndex = 2;
                    break;
                case MailingList.ESource.eBadgeTypes:
                    cb_Source.SelectedIndex = 3;
                    break;
                case MailingList.ESource.ePolygraphs:
                    cb_Source.SelectedIndex = 4;
                    break;
                case MailingList.ESource.eSecurity:
                    cb_Source.SelectedIndex = 5;
                    break;
                case MailingList.ESource.eGroup:
                    cb_Source.SelectedIndex = 6;
                    break;
                default:
                    // Any unrecognised base falls to the last combo entry, which GetSource maps to
                    // eNone with owner eUnknown.
                    cb_Source.SelectedIndex = cb_Source.Items.Count - 1;
                    break;
            }

            // Reuses the same Query for the division rows. They replace the passed-in list only
            // when at least one exists, so an empty result leaves mDivisons as given, possibly
            // null for all divisions.
            cmd = "SELECT FK_Divisions FROM maillist_divs WHERE FK_MailList=@FK_MailList";
            findQuery.Reset(cmd);
            findQuery.AddInputParameter("@FK_MailList", mListKey);
            results = findQuery.Run();
            if ( results.Rows.Count > 0 ) {
                mDivisons = new List<PrimaryKey>(results.Rows.Count);
                foreach ( DataRow drow in results.Rows ) {
                    mDivisons.Add(new PrimaryKey(drow, "FK_Divisions"));
                }
            }

            findQuery.Close();
        }

        private void cb_Source_SelectedIndexChanged(object sender, EventArgs e) {
            // Each change of source throws away hand-picked items, since their keys belong to the
            // previous owner type and would otherwise be saved under the new one.
            mSourceItems = null;

            PrimaryKey.EOwner owner = PrimaryKey.EOwner.eUnknown;
            // mSource is recomputed from the combo and whichever radio is checked; the owner it
            // returns is not needed here.
            mSource = GetSource(out owner);

            string allTxt = "";
            string expiringTxt = "";
            string endingTxt = "";
            // Each base source enables the narrowing options it supports. Extra controls such as
            // b_Specify, b_SelTests and t_Search follow their radio's Checked state, so they are
            // usable only while that option is chosen. Groups always enable search and specify;
            // the final entry disables everything.
            switch ( mSource & MailingList.ESource.eBaseOptions ) {
                case MailingList.ESource.eContacts:
                    allTxt = "Contacts";

                    rb_All.Enabled = true;
                    rb_Pending.Enabled = false;
                    rb_Active.Enabled = true;
                    rb_Inactive.Enabled = true;
                    rb_Starting.Enabled = false;
                    rb_Ending.Enabled = false;
                    rb_TestTypes.Enabled = false;
                    b_SelTests.Enabled = false;
                    rb_Search.Enabled = true;
                    t_Search.Enabled = rb_Search.Checked;
                    rb_Specific.Enabled = true;
                    b_Specify.Enabled = rb_Specific.Checked;
                    break;
                case MailingList.ESource.eClients:
                    allTxt = "Clients";
                    rb_All.Enabled = true;
                    rb_Pending.Enabled = true;
                    rb_Active.Enabled = true;
                    rb_Inactive.Enabled = true;
                    rb_Starting.Enabled = false;
                    rb_Ending.Enabled = false;
                    rb_TestTypes.Enabled = false;
                    b_SelTests.Enabled = false;
                    rb_Search.Enabled = true;
                    t_Search.Enabled = rb_Search.Checked;
                    rb_Specific.Enabled = true;
                    b_Specify.Enabled = rb_Specific.Checked;
                    break;
                case MailingList.ESource.eBadges:
                    allTxt = "Badges";
                    endingTxt = "Badges Expiring";
                    rb_All.Enabled = true;
                    rb_Pending.Enabled = true;
                    rb_Active.Enabled = true;
                    rb_Inactive.Enabled = true;
                    rb_Starting.Enabled = false;
                    rb_Ending.Enabled = true;
                    rb_TestTypes.Enabled = true;
                    b_SelTests.Enabled = rb_TestTypes.Checked;
                    rb_Search.Enabled = true;
                    t_Search.Enabled = rb_Search.Checked;
                    rb_Specific.Enabled = true;
                    b_Specify.Enabled = rb_Specific.Checked;
                    break;
                case MailingList.ESource.eBadgeTypes:
                    allTxt = "Badge Types";
                    rb_All.Enabled = true;
                    rb_Pending.Enabled = false;
                    rb_Active.Enabled = true;
                    rb_Inactive.Enabled = true;
                    rb_Starting.Enabled = false;
                    rb_Ending.Enabled = true;
                    rb_TestTypes.Enabled = true;
                    b_SelTests.Enabled = rb_TestTypes.Checked;
                    rb_Search.Enabled = false;
                    t_Search.Enabled = rb_Search.Checked;
                    rb_Specific.Enabled = true;
                    b_Specify.Enabled = rb_Specific.Checked;
                    break;
                case MailingList.ESource.ePolygraphs:
                    allTxt = "Polygraph Types";
                    rb_All.Enabled = true;
                    rb_Pending.Enabled = false;
                    rb_Active.Enabled = true;
                    rb_Inactive.Enabled = true;
                    rb_Starting.Enabled = false;
                    rb_Ending.Enabled = false;
                    rb_TestTypes.Enabled = true;
                    b_SelTests.Enabled = rb_TestTypes.Checked;
                    rb_Search.Enabled = false;
                    t_Search.Enabled = rb_Search.Checked;
                    rb_Specific.Enabled = true;
                    b_Specify.Enabled = rb_Specific.Checked;
                    break;
                case MailingList.ESource.eSecurity:
                    allTxt = "Security Contracts";
                    expiringTxt = "Contracts Starting";
                    endingTxt = "Contracts Ending";
                    rb_All.Enabled = true;
                    rb_Pending.Enabled = true;
                    rb_Active.Enabled = true;
                    rb_Inactive.Enabled = true;
                    rb_Starting.Enabled = true;
                    rb_Ending.Enabled = true;
                    rb_TestTypes.Enabled = false;
                    b_SelTests.Enabled = false;
                    rb_Search.Enabled = false;
                    t_Search.Enabled = rb_Search.Checked;
                    rb_Specific.Enabled = true;
                    b_Specify.Enabled = rb_Specific.Checked;
                    break;
                case MailingList.ESource.eGroup:
                    allTxt = "Groups";
                    rb_All.Enabled = false;
                    rb_Pending.Enabled = false;
                    rb_Active.Enabled = false;
                    rb_Inactive.Enabled = false;
                    rb_Starting.Enabled = false;
                    rb_Ending.Enabled = false;
                    rb_TestTypes.Enabled = false;
                    b_SelTests.Enabled = false;
                    rb_Search.Enabled = true;
                    t_Search.Enabled = true;
                    rb_Specific.Enabled = true;
                    b_Specify.Enabled = true;
                    break;
                default:
                    allTxt = "None";
                    rb_All.Enabled = false;
                    rb_Pending.Enabled = false;
                    rb_Active.Enabled = false;
                    rb_Inactive.Enabled = false;
                    rb_Starting.Enabled = false;
                    rb_Ending.Enabled = false;
                    rb_TestTypes.Enabled = false;
                    b_SelTests.Enabled = false;
                    rb_Search.Enabled = false;
                    t_Search.Enabled = false;
                    rb_Specific.Enabled = false;
                    b_Specify.Enabled = false;
                    break;
            }

            // Captions are built from the base name, so the security source yields All Security
            // Contracts, Active Security Contracts and Specify Security Contracts.
            rb_All.Text = String.Format("All {0}", allTxt);
            rb_Pending.Text = String.Format("Pending {0}", allTxt);
            rb_Active.Text = String.Format("Active {0}", allTxt);
            rb_Inactive.Text = String.Format("Inactive {0}", allTxt);
            rb_Specific.Text = String.Format("Specify {0}", allTxt);

            // Starting and Ending are shown only when their case set a caption, so Starting
            // appears only for security contracts and Ending for badges and contracts, whatever
            // their Enabled value.
            rb_Starting.Text = expiringTxt;
            rb_Starting.Visible = expiringTxt.Length > 0;
            rb_Ending.Text = endingTxt;
            rb_Ending.Visible = endingTxt.Length > 0;
        }

        /// <summary>
        /// Keeps each option's extra control usable only while that option is selected.
        /// </summary>
        private void rb_Specific_CheckedChanged(object sender, EventArgs e) {
            b_Specify.Enabled = rb_Specific.Checked;
        }

        private void rb_TestTypes_CheckedChanged(object sender, EventArgs e) {
            b_SelTests.Enabled = rb_TestTypes.Checked;
        }

        private void rb_Search_CheckedChanged(object sender, EventArgs e) {
            t_Search.Enabled = rb_Search.Checked;
        }

        /// <summary>
        /// Cancel leaves the current division set untouched. Choosing all divisions stores null,
        /// the marker DoSave and the pickers treat as every division; otherwise the selection is
        /// copied into a new list.
        /// </summary>
        private void b_Divisions_Click(object sender, EventArgs e) {
            SelectDivision dialog = new SelectDivision(mConnMgr, mDivisons, PrimaryKey.EOwner.eUser, null, false);
            DialogResult result = dialog.ShowDialog(this);
            if ( result == DialogResult.Cancel ) {
                return;
            }
            if ( dialog.AllDivisions ) {
                mDivisons = null;
                return;
            }
            mDivisons = new List<PrimaryKey>();
            foreach ( PrimaryKey key in dialog.SelectedDivisions ) {
                mDivisons.Add(key);
            }
        }

        private void b_Specify_Click(object sender, EventArgs e) {
            // Index order matches GetSource; the badges entry and the final entry open no picker.
            switch ( cb_Source.SelectedIndex ) {
                case 0: //Contacts
                    SelectContacts();
                    break;
                case 1: //Clients
                    SelectClients();
                    break;
                case 2: //Badges
                    break;
                case 3: //Badge types
                    SelectBadgeTypes();
                    break;
                case 4: //Poly types
                    SelectPolyTypes();
                    break;
                case 5: //Sec Contracts
                    SelectSecurityContracts();
                    break;
                case 6: //Groups
                    SelectGroups();
                    break;
            }
        }

        /// <summary>
        /// Loads stored item keys only the first time a picker opens, so the picker can pre-check
        /// them; later opens reuse the in-memory selection. A new list has no stored items, and an
        /// empty result leaves mSourceItems null.
        /// </summary>
        private void LoadSourceItems(PrimaryKey.EOwner inOwner) {
            if ( mSourceItems != null ) {
                return;
            }
            if ( mListKey == null ) {
                return;
            }

            // The Owner filter comes from GetSource, so the rows read are those stored for the
            // source currently chosen in the combo.
            PrimaryKey.EOwner owner = PrimaryKey.EOwner.eUnknown;
            GetSource(out owner);
            String cmd = "SELECT OwnerKey FROM maillist_items WHERE FK_MailList=@FK_MailList AND Owner=@Owner";
            Query findQuery = new Query(mConnMgr, cmd, "maillist_items", false);
            findQuery.AddInputParameter("@FK_MailList", mListKey);
            findQuery.AddInputParameter("@Owner", (int)owner);
            DataTable results = findQuery.Run();
            findQuery.Close();

            if ( results.Rows.Count == 0 ) {
                return;
            }
            mSourceItems = PrimaryKey.BuildKeyList("OwnerKey", results);
        }

        /// <summary>
        /// Linear scan over the loaded keys using PrimaryKey's comparison with a long; with nothing
        /// loaded every row starts unchecked.
        /// </summary>
        private bool SourceItemSelected(long inItemKey) {
            if ( mSourceItems == null ) {
                return false;
            }
            foreach ( PrimaryKey key in mSourceItems ) {
                if ( key == inItemKey ) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows contacts that have an email row and belong to clients with status numerically at
        /// or below eActive and client classification, in the chosen divisions. A contact with
        /// several email rows appears once per row. Cancel keeps the earlier selection; OK replaces
        /// it with the checked keys.
        /// </summary>
        private void SelectContacts() {
            LoadSourceItems(PrimaryKey.EOwner.eContact);

            // With no division restriction the query spans every division returned for the current
            // user.
            List<PrimaryKey> divisions = ( mDivisons != null ) ? mDivisons : mConnMgr.GetAllDivisionsForCurrentUser();

            PKListDialog dialog =
                new PKListDialog("Select Contacts", "Select contacts for this email list:", true);
            dialog.Checkboxes = true;
            dialog.AddColumn("Contact", 150);
            dialog.AddColumn("Client", 150);
            dialog.AddColumn("Address", 150);
            // The division list is spliced into the SQL text as PrimaryKey.BuildList formats it,
            // while status and classification go in as parameters.
            String cmd = "SELECT contacts.PK_Index, FName, LName, Title, clients.Name, Address " +
                         "FROM contacts INNER JOIN clients ON clients.PK_Index=contacts.FK_Clients INNER JOIN emails ON emails.FK_Contacts=contacts.PK_Index " +
                         "WHERE clients.Status<=@Status AND clients.Classification=@Classification AND " +
                         "FK_Divisions IN " + PrimaryKey.BuildList(divisions, false) + " ORDER BY Name";
            Query searchQuery = new Query(mConnMgr, cmd, "clients", false);
            searchQuery.AddInputParameter("@Status", (int)Client.EStatus.eActive);
            searchQuery.AddInputParameter("@Classification", (int)Client.EClassification.eClient);
            DataTable results = searchQuery.Run();
            searchQuery.Close();

            foreach ( DataRow row in results.Rows ) {
                // The first column reads first name, last name and title in parentheses.
                string[] cols = new string[3]{String.Format("{0} {1} ({2})", row["FName"], row["LName"], row["Title"]), row["Name"] as String, row["Address"] as String};
                dialog.AddRow(row, cols, SourceItemSelected((long)row["PK_Index"]));
            }

            DialogResult result = dialog.ShowDialog(this);
            if ( result == DialogResult.Cancel ) {
                return;
            }

            // Replaces the in-memory selection with the keys checked when OK was pressed.
            mSourceItems = dialog.GetSelectionKeys();
        }

        /// <summary>
        /// Same flow as SelectContacts over clients alone: status at or below eActive, client
        /// classification, chosen divisions, sorted by name.
        /// </summary>
        private void SelectClients() {
            LoadSourceItems(PrimaryKey.EOwner.eClient);

            List<PrimaryKey> divisions = ( mDivisons != null ) ? mDivisons : mConnMgr.GetAllDivisionsForCurrentUser();

            PKListDialog dialog =
                new PKListDialog("Select Clients", "Select clients for this email list:", true);
            dialog.Checkboxes = true;
            dialog.AddColumn("Client", 300);
            dialog.AddColumn("Prefix", 60);
            String cmd = "SELECT PK_Index, Name, Prefix " +
                         "FROM clients " +
                         "WHERE Status<=@Status AND Classification=@Classification AND " +
                         "FK_Divisions IN " + PrimaryKey.BuildList(divisions, false) + " ORDER BY Name";
            Query searchQuery = new Query(mConnMgr, cmd, "clients", false);
            searchQuery.AddInputParameter("@Status", (int)Client.EStatus.eActive);
            searchQuery.AddInputParameter("@Classification", (int)Client.EClassification.eClient);
            DataTable results = searchQuery.Run();
            searchQuery.Close();

            foreach ( DataRow row in results.Rows ) {
                string[] cols = new string[2]{row["Name"] as String, row["Prefix"] as String};
                dialog.AddRow(row, cols, SourceItemSelected((long)row["PK_Index"]));
            }

            DialogResult result = dialog.ShowDialog(this);
            if ( result == DialogResult.Cancel ) {
                return;
            }

            mSourceItems = dialog.GetSelectionKeys();
        }

        /// <summary>
        /// A contract counts toward a division through its own division when set, otherwise through
        /// its client's; the same divList text fills both IN clauses. Only security contracts with
        /// status below eCompleted, for active client-classified clients, are listed.
        /// </summary>
        private void SelectSecurityContracts() {
            LoadSourceItems(PrimaryKey.EOwner.eContract);

            string divList = PrimaryKey.BuildList(( mDivisons != null ) ? mDivisons : mConnMgr.GetAllDivisionsForCurrentUser(), false);

            PKListDialog dialog =
                new PKListDialog("Select Security Contracts", "Select contracts for this email list:", true);
            dialog.Checkboxes = true;
            dialog.AddColumn("Client", 150);
            dialog.AddColumn("Contract", 150);
            dialog.AddColumn("Prefix", 60);
            String cmd =
                "SELECT contracts.PK_Index, contracts.Name, clients.Name AS Client, clients.Prefix " +
                "FROM contracts INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                "WHERE clients.Status<=@ClientStatus AND Classification=@Classification " +
                "  AND contracts.Status<@Status AND ContractType=@ContractType" +
                "  AND ((contracts.FK_Divisions IS NULL AND clients.FK_Divisions IN " + divList + ") OR (contracts.FK_Divisions IS NOT NULL AND contracts.FK_Divisions IN " + divList + "))" +
				" ORDER BY clients.Name, contracts.Name";
            Query searchQuery = new Query(mConnMgr, cmd, "clients", false);
            searchQuery.AddInputParameter("@ClientStatus", (int)Client.EStatus.eActive);
            searchQuery.AddInputParameter("@Classification", (int)Client.EClassification.eClient);
            searchQuery.AddInputParameter("@Status", (int)Contract.EStatus.eCompleted);
            searchQuery.AddInputParameter("@ContractType", (int)Contract.EContractType.eSecurity);
            DataTable results = searchQuery.Run();
            searchQuery.Close();

            foreach ( DataRow row in results.Rows ) {
                string[] cols = new string[3]{row["Client"] as String, row["Name"] as String, row["Prefix"] as String};
                dialog.AddRow(row, cols, SourceItemSelected((long)row["PK_Index"]));
            }

            DialogResult result = dialog.ShowDialog(this);
            if ( result == DialogResult.Cancel ) {
                return;
            }

            mSourceItems = dialog.GetSelectionKeys();
        }

        /// <summary>
        /// Lists active badge types with no division filter, pre-checking stored items as the other
        /// pickers do.
        /// </summary>
        private void SelectBadgeTypes() {
            LoadSourceItems(PrimaryKey.EOwner.eClient);

            PKListDialog dialog =
                new PKListDialog("Select Badge Types", "Select badge types for this email list:", true);
            dialog.Checkboxes = true;
            dialog.AddColumn("Badge Type", 150);
            dialog.AddColumn("Description", 250);
            String cmd = "SELECT PK_Index, Descr, Comments " +
                         "FROM badgetypes " +
                         "WHERE Active=@Active ORDER BY Descr";
            Query searchQuery = new Query(mConnMgr, cmd, "badgetypes", false);
            searchQuery.AddInputParameter("@Active", true);
            DataTable results = searchQuery.Run();
            searchQuery.Close();

            foreach ( DataRow row in results.Rows ) {
                string[] cols = new string[2]{row["Descr"] as String, row["Comments"] as String};
                dialog.AddRow(row, cols, SourceItemSelected((long)row["PK_Index"]));
            }

            DialogResult result = dialog.ShowDialog(this);
            if ( result == DialogResult.Cancel ) {
                return;
            }

            mSourceItems = dialog.GetSelectionKeys();
        }

        /// <summary>
        /// Lists non-deprecated test types of the polygraph kind, sorted by name.
        /// </summary>
        private void SelectPolyTypes() {
            LoadSourceItems(PrimaryKey.EOwner.eClient);

            PKListDialog dialog =
                new PKListDialog("Select Polygraph Types", "Select polygraph types for this email list:", true);
            dialog.Checkboxes = true;
            dialog.AddColumn("Polygraph Type", 150);
            dialog.AddColumn("Description", 250);
            String cmd = "SELECT PK_Index, Name, Descr " +
                         "FROM testtypes " +
                         "WHERE Deprecated=@Deprecated AND `Type`=@Type ORDER BY Name";
            Query searchQuery = new Query(mConnMgr, cmd, "testtypes", false);
            searchQuery.AddInputParameter("@Deprecated", false);
            searchQuery.AddInputParameter("@Type", (int)Tests.ETestTypes.ePolygraph);
            DataTable results = searchQuery.Run();
            searchQuery.Close();

            foreach ( DataRow row in results.Rows ) {
                string[] cols = new string[2]{row["Name"] as String, row["Descr"] as String};
                dialog.AddRow(row, cols, SourceItemSelected((long)row["PK_Index"]));
            }

            DialogResult result = dialog.ShowDialog(this);
            if ( result == DialogResult.Cancel ) {
                return;
            }

            mSourceItems = dialog.GetSelectionKeys();
        }

        /// <summary>
        /// Lists every employee group with no filter, showing name, comments and category.
        /// </summary>
        private void SelectGroups() {
            LoadSourceItems(PrimaryKey.EOwner.eGroup);

            PKListDialog dialog =
                new PKListDialog("Select Groups", "Select groups for this email list:", true);
            dialog.Checkboxes = true;
            dialog.AddColumn("Group Name", 150);
            dialog.AddColumn("Description", 250);
            dialog.AddColumn("Category", 100);

            String cmd = "SELECT PK_Index, Name, Comments, Category " +
                         "FROM empgroups ORDER BY Name";
            Query searchQuery = new Query(mConnMgr, cmd, "empgroups", false);
            DataTable results = searchQuery.Run();
            searchQuery.Close();

            foreach ( DataRow row in results.Rows ) {
                string[] cols = new string[3]{row["Name"] as String, row["Comments"] as String, row["Category"] as String};
                dialog.AddRow(row, cols, SourceItemSelected((long)row["PK_Index"]));
            }

            DialogResult result = dialog.ShowDialog(this);
            if ( result == DialogResult.Cancel ) {
                return;
            }

            mSourceItems = dialog.GetSelectionKeys();
        }

        /// <summary>
        /// Offers non-deprecated test types that are either top-level or sub-tests, and stores the
        /// checked keys in the same mSourceItems the Specify pickers use.
        /// </summary>
        private void b_SelTests_Click(object sender, EventArgs e) {
            LoadSourceItems(PrimaryKey.EOwner.eClient);

            PKListDialog dialog =
                new PKListDialog("Select Test Types", "Select test types for this email list:", true);
            dialog.Checkboxes = true;
            dialog.AddColumn("Polygraph Type", 150);
            dialog.AddColumn("Description", 250);
            String cmd = "SELECT PK_Index, Name, Descr " +
                         "FROM testtypes " +
                         "WHERE Deprecated=@Deprecated AND (`Type`=@Type OR `Type`=@SubType) ORDER BY Name";
            Query searchQuery = new Query(mConnMgr, cmd, "testtypes", false);
            searchQuery.AddInputParameter("@Deprecated", false);
            searchQuery.AddInputParameter("@Type", (int)Tests.ETestTypes.eTopLevel);
            searchQuery.AddInputParameter("@SubType", (int)Tests.ETestTypes.eSubTest);
            DataTable results = searchQuery.Run();
            searchQuery.Close();

            foreach ( DataRow row in results.Rows ) {
                string[] cols = new string[2]{row["Name"] as String, row["Descr"] as String};
                dialog.AddRow(row, cols, SourceItemSelected((long)row["PK_Index"]));
            }

            DialogResult result = dialog.ShowDialog(this);
            if ( result == DialogResult.Cancel ) {
                return;
            }

            mSourceItems = dialog.GetSelectionKeys();
        }

        private void b_Save_Click(object sender, EventArgs e) {
            // Saves before closing so the caller can read ListKey; if DoSave throws, the result is
            // never set and Close is not reached.
            DoSave();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Maps the combo index to a base source and owner type, then ORs in the first checked
        /// narrowing radio. Index 5 with Ending checked gives eSecurity OR'd with eEnding and owner
        /// eContract; with All checked only eSecurity. An index outside 0 to 6 returns eNone with
        /// owner eUnknown before any radio is read.
        /// </summary>
        private MailingList.ESource GetSource(out PrimaryKey.EOwner owner) {
            MailingList.ESource source = MailingList.ESource.eNone;
            owner = PrimaryKey.EOwner.eUnknown;
            switch ( cb_Source.SelectedIndex ) {
                case 0:
                    source = MailingList.ESource.eContacts;
                    owner = PrimaryKey.EOwner.eContact;
                    break;
                case 1:
                    source = MailingList.ESource.eClients;
                    owner = PrimaryKey.EOwner.eClient;
                    break;
                case 2:
                    source = MailingList.ESource.eBadges;
                    owner = PrimaryKey.EOwner.eBadge;
                    break;
                case 3:
                    source = MailingList.ESource.eBadgeTypes;
                    owner = PrimaryKey.EOwner.eBadgeType;
                    break;
                case 4:
                    source = MailingList.ESource.ePolygraphs;
                    owner = PrimaryKey.EOwner.eTestType;
                    break;
                case 5:
                    source = MailingList.ESource.eSecurity;
                    owner = PrimaryKey.EOwner.eContract;
                    break;
                case 6:
                    source = MailingList.ESource.eGroup;
                    owner = PrimaryKey.EOwner.eGroup;
                    break;
                default:
                    return source;
            }

            // At most one flag is added; All matches no branch and leaves the bare base.
            if ( rb_Active.Checked ) {
                source |= MailingList.ESource.eActive;
            }
            else if ( rb_Pending.Checked ) {
                source |= MailingList.ESource.ePending;
            }
            else if ( rb_Inactive.Checked ) {
                source |= MailingList.ESource.eInactive;
            }
            else if ( rb_Starting.Checked ) {
                source |= MailingList.ESource.eStarting;
            }
            else if ( rb_Ending.Checked ) {
                source |= MailingList.ESource.eEnding;
            }
            else if ( rb_Specific.Checked ) {
                source |= MailingList.ESource.eSpecific;
            }
            else if ( rb_TestTypes.Checked ) {
                source |= MailingList.ESource.eTestTypes;
            }
            else if ( rb_Search.Checked ) {
                source |= MailingList.ESource.eSearch;
            }

            return source;
        }

        /// <summary>
        /// Writes the list row, then its divisions, then its items, in that order because both
        /// child tables need the key the first write returns.
        /// </summary>
        private void DoSave() {
            PrimaryKey.EOwner owner = PrimaryKey.EOwner.eUnknown;
            mSource = GetSource(out owner);

            // The MySQL INSERT ... SET and UPDATE ... SET forms share one column list; only the
            // update gets the key's WHERE clause.
            String updateCmd = mListKey == null ? "INSERT " : "UPDATE ";
            updateCmd += " maillist SET ParentList=@ParentList, Source=@Source, SearchText=@SearchText, " +
                       "Name=@Name, Descr=@Descr, `Repeat`=@Repeat";
            if ( mListKey != null ) {
                updateCmd += " WHERE " + PrimaryKey.WhereClause;
            }

            NonQuery updateQuery = new NonQuery(mConnMgr, updateCmd);
            if ( mListKey != null ) {
                mListKey.AddWhereParms(updateQuery);
            }
            updateQuery.AddInputParameter("@ParentList", mParentListKey);
            updateQuery.AddInputParameter("@Source", (int)mSource);
            updateQuery.AddInputParameter("@SearchText", t_Search.Text);
            updateQuery.AddInputParameter("@Name", t_Name.Text);
            updateQuery.AddInputParameter("@Descr", t_Descr.Text);
            // Repeat is always written as eInherit, replacing any stored value.
            updateQuery.AddInputParameter("@Repeat", (int)MailingList.ERepeat.eInherit);

            // For a new list the returned key becomes mListKey, so later saves turn into updates
            // and ListKey reports it.
            mListKey = updateQuery.Run(mListKey);

            // REPLACE adds or rewrites each chosen division row; null means all divisions, stored
            // as no rows for this list.
            if ( mDivisons != null ) {
                updateCmd = "REPLACE maillist_divs SET FK_MailList=@FK_MailList, FK_Divisions=@FK_Divisions";
                foreach ( PrimaryKey key in mDivisons ) {
                    updateQuery.Reset(updateCmd);
                    updateQuery.AddInputParameter("@FK_MailList", mListKey);
                    updateQuery.AddInputParameter("@FK_Divisions", key);
                    updateQuery.Run();
                }
            }
            else {
                updateCmd = "DELETE FROM maillist_divs WHERE FK_MailList=@FK_MailList";
                updateQuery.Reset(updateCmd);
                updateQuery.AddInputParameter("@FK_MailList", mListKey);
                updateQuery.Run();
            }

            // Each picked key is written with the owner of the current source; when nothing was
            // loaded or picked, no item rows are touched.
            if ( mSourceItems != null ) {
                updateCmd = "REPLACE maillist_items SET FK_MailList=@FK_MailList, Owner=@Owner, OwnerKey=@OwnerKey";
                foreach ( PrimaryKey key in mSourceItems ) {
                    updateQuery.Reset(updateCmd);
                    updateQuery.AddInputParameter("@FK_MailList", mListKey);
                    updateQuery.AddInputParameter("@Owner", (int)owner);
                    updateQuery.AddInputParameter("@OwnerKey", key);
                    updateQuery.Run();
                }
            }

            updateQuery.Close();
        }

        private void b_EditAll_Click(object sender, EventArgs e) {
            // Same save as b_Save_Click but closes with Retry, the only thing that tells the
            // caller this button was used.
            DoSave();
            DialogResult = DialogResult.Retry;
            Close();
        }

        private void b_ViewContacts_Click(object sender, EventArgs e) {
            // Saves first so a new list has a key and the current source, divisions and items are
            // in the database before FindContacts reads them.
            DoSave();

            PrimaryKey.EOwner owner = PrimaryKey.EOwner.eUnknown;
            MailingList.ESource source = GetSource(out owner);
            // Repeat and list options are read for the list just saved.
            MailingList.RepeatOptions repeatOptions = new MailingList.RepeatOptions(mConnMgr, mListKey);
            MailingList.MailListOptions options = new MailingList.MailListOptions(mConnMgr, mListKey);

            // Gets the resolved recipients for the saved source, options, divisions and search
            // text.
            List<MailingList.ContactData> data = MailingList.FindContacts(mConnMgr, mListKey, source,
                                                                      repeatOptions, options, mDivisons,
                                                                      t_Search.Text, null);

            PKListDialog dialog = new PKListDialog("Contacts for Mailing List",
                                                   "The following contacts are part of this mailing list.  Uncheck the contact to mark as Do Not Send.",
                                                   false);
            dialog.Checkboxes = true;
            dialog.AddColumn("Name", 150);
            dialog.AddColumn("Email Address", 150);
            dialog.AddColumn("Last Sent", 125);
            foreach ( MailingList.ContactData cdata in data ) {
                // Last Sent shows the short date and a 24-hour time, or is blank when the contact
                // has no send time.
                string[] cols = new string[]{String.Format("{0} {1} ({2})", cdata.FirstName, cdata.LastName, cdata.Title),
                                             cdata.EmailAddress,
                                             cdata.LastSent == null ? "" : cdata.LastSent.Value.ToShortDateString() + " " +
                                                                 cdata.LastSent.Value.ToString("HH:mm")};
                PKListItem<MailingList.ContactData> item = new PKListItem<MailingList.ContactData>(cdata.MLItemKey, cols);
                item.Data = cdata;
                // Checked means send, so DoNotSend contacts start unchecked; contacts marked Skip
                // are drawn grey.
                item.Checked = !cdata.DoNotSend;
                if ( cdata.Skip ) {
                    item.ForeColor = System.Drawing.Color.Gray;
                }
                dialog.AddRow(item);   
            }

            DialogResult result = dialog.ShowDialog(this);
            if ( result == DialogResult.Cancel ) {
                return;
            }

            // An existing item row is updated by its key; a contact without one gets a new row
            // carrying the DoNotSend choice.
            String updateCmd = "UPDATE maillist_items SET DoNotSend=@DoNotSend WHERE " + PrimaryKey.WhereClause;
            String insertCmd = "INSERT maillist_items SET FK_MailList=@FK_MailList, Owner=@Owner, OwnerKey=@OwnerKey, " +
                                                        "DoNotSend=@DoNotSend";
            NonQuery updateQuery = null;
            // A row changed when Checked now equals its original DoNotSend: a contact loaded with
            // DoNotSend false starts checked, and unchecking it makes both false, so it is written
            // with DoNotSend true.
            foreach ( PKListItem<MailingList.ContactData> alItem in dialog.GetAllItems() ) {
                //only changed
                if ( alItem.Data.DoNotSend != alItem.Checked ) {
                    continue;
                }
                // The NonQuery is created only once something changed, so an untouched list opens
                // no command.
                if ( updateQuery == null ) {
                    updateQuery = new NonQuery(mConnMgr);
                }
                if ( alItem.Data.MLItemKey != null ) {
                    updateQuery.Reset(updateCmd);
                    alItem.Data.MLItemKey.AddWhereParms(updateQuery);
                    updateQuery.AddInputParameter("@DoNotSend", !alItem.Checked);
                    updateQuery.Run();
                }
                else {
                    updateQuery.Reset(insertCmd);
                    updateQuery.AddInputParameter("@DoNotSend", !alItem.Checked);
                    updateQuery.AddInputParameter("@FK_MailList", mListKey);
                    updateQuery.AddInputParameter("@Owner", (int)alItem.Data.Owner);
                    updateQuery.AddInputParameter("@OwnerKey", alItem.Data.OwnerKey);
                    updateQuery.Run();
                }
            }
            if ( updateQuery != null ) {
                updateQuery.Close();
            }
        }
    }
}
