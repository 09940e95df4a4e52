/*
 * Edits one client record in a maximized form. An existing client is loaded by key through the
 * VALMEMEXThread started in PrepareForLoad, which runs LoadAll to fill the general fields and the
 * contacts, contracts, proposals, equipment and history tabs. A new client starts from defaults
 * and gets its key from the first insert in SaveGeneral. Every open editor sits in the static
 * mWindows list so GetWindow can find the one already showing a key. Changes to the general fields
 * set mDirty, which SaveGeneral and the closing prompt both check. Actions that need a stored
 * client call Save(false) first so that mKey is not null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HQ.ActionSys;
using HQ.Data_Access;
using HQ.Sales;
// ReSharper disable JoinDeclarationAndInitializer

namespace HQ
{
    public class EditClient : Form
	{
		/// <summary>
		/// Used only by Save, which asks it for an open ClientList window so the saved row can be
		/// refreshed there.
		/// </summary>
		private MainForm		mMainForm;
		/// <summary>
		/// Null while a new client is unsaved. SaveGeneral's insert fills it in, and many handlers
		/// test it and save first before opening child windows that need a real client key.
		/// </summary>
		private PrimaryKey		mKey;
		private ConnMgr			mConnMgr;
		/// <summary>
		/// Runs LoadAll. The Setup* and LoadHistory* helpers re-invoke themselves through Invoke
		/// whenever InvokeRequired is true.
		/// </summary>
		private VALMEMEXThread		mLoadThread;
		/// <summary>
		/// Kept in step with cb_Show. SetupGeneral maps the stored value to an index, and
		/// SaveGeneral maps the index back before writing both Status and the derived Active flag.
		/// </summary>
		private Client.EStatus		mStatus;
		/// <summary>
		/// Comes from the constructor argument for a new client or from the loaded row, and is
		/// written back unchanged on every save.
		/// </summary>
		private Client.EClassification	mClassification;
		/// <summary>
		/// mDirty is set by the change handlers attached in Setup and cleared after a load or a
		/// successful save. mCancel is set only by the Cancel button so that EditClient_Closing
		/// skips its save prompt.
		/// </summary>
		private bool			mDirty, mCancel;
		private TabControl tabControl1;
		private TabPage tp_Contacts;
		private TabPage tp_Equipment;
		private TabPage tp_Contracts;
		private Button b_Save;
		private Button b_Cancel;
		private TabPage tp_History;
		private ColumnHeader ch_Date;
		private ColumnHeader ch_Event;
		private ColumnHeader ch_User;
		private TabPage tp_General;
		private Label label1;
		private Label label3;
		private ListView lv_History;
		private Button b_AddContact;
		private Button b_AddContract;
		private TabPage tp_Proposals;
		private Button b_AddProposal;
		private TextBox tb_Name;
		private TextBox tb_Comments;
		private Button b_EqCheckOut;
		private Button b_EqCheckIn;
		private ListView lv_Equipment;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private ListView lv_Contracts;
		private ColumnHeader ch_Start;
		private ColumnHeader ch_End;
		private ColumnHeader ch_Name;
		private Button b_EditContract;
		private ColumnHeader ch_Status;
		private Label label2;
		private ComboBox cb_Show;
		private Label label4;
		private ComboBox cb_Division;
		private Label label5;
		private Label label6;
        private TextBox t_BillingID;
		private TextBox t_Prefix;
		private ColumnHeader ch_Comment;
        private ComboBox cb_Type;
		private Label label7;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem clientsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem checkinEquipmentToolStripMenuItem;
        private ToolStripMenuItem checkoutEquipmentToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
		private ColumnHeader ch_Division;
		private ColumnHeader ch_ContractType;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem mi_Docs;
		private Button b_HistAddComment;
		private ColumnHeader ch_BillingID;
		private ListView lv_Proposals;
		private ColumnHeader ch_PropStart;
		private ColumnHeader ch_PropEnd;
		private ColumnHeader ch_PropName;
		private ColumnHeader ch_PropStatus;
		private ColumnHeader ch_PropDue;
		private ColumnHeader ch_PropExp;
		private ColumnHeader ch_PropRep;
		private Button b_EditProposal;
        private Button b_Assign;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private TreeView lv_Contacts_Locs;
        private TabControl tabControl2;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private ImageList il_Contacts;
        private IContainer components;
        private ListView lv_Contacts;
        private ColumnHeader columnHeader5;
        private ImageList il_General;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader7;
        private ListView lv_Contacts_Phones;
        private ColumnHeader columnHeader8;
        private ColumnHeader columnHeader9;
        private ColumnHeader columnHeader10;
        private ListView lv_Contacts_Addrs;
        private ColumnHeader columnHeader11;
        private ColumnHeader columnHeader12;
        private ColumnHeader columnHeader13;
        private ColumnHeader columnHeader16;
        private ColumnHeader columnHeader17;
        private ListView lv_Contacts_Emails;
        private ColumnHeader columnHeader14;
        private ColumnHeader columnHeader15;
        private Label label8;
        private Label label9;
        private Label label10;
        private ToolStripMenuItem mi_NotePad;
        private CheckBox c_ShowAllContacts;
        private ColumnHeader ch_Icon;
        private ImageList il_Proposals;
        private ToolStripMenuItem mi_Checklist;
        private ColumnHeader ch_ContactDescr;
        private ColumnHeader columnHeader18;
        private ToolStripMenuItem qualityControlEmailsToolStripMenuItem;

		/// <summary>
		/// Scans every open editor and returns the first one whose Editing matches the key, or null
		/// when none does. Callers can bring that window forward instead of opening a second editor
		/// for the same client.
		/// </summary>
		public static Form	GetWindow(			PrimaryKey inKey)
		{
			foreach (EditClient window in mWindows)
			{
                if (window.Editing(inKey))
                    return window;
			}
			return null;
		}

		/// <summary>
		/// Opens an existing client. Setup must run first because it creates the controls. The
		/// title built here uses whatever tb_Name holds before the load thread finishes, and
		/// SetupGeneral replaces the title once the row arrives.
		/// </summary>
		public EditClient(PrimaryKey inKey,
				ConnMgr inConnMgr,
				MainForm inMainForm)
		{
			mKey = inKey;
			Setup(inConnMgr, inMainForm);

			b_Cancel.Focus();

			PrepareForLoad();

			Text = ClientLocalization.s_EditClient + ": " + tb_Name.Text;
		}

		/// <summary>
		/// Opens a blank editor for a new client or vendor. mKey stays null until the first save
		/// inserts the row.
		/// </summary>
		public EditClient(ConnMgr	inConnMgr,
				MainForm	inMainForm,
				Client.EClassification	inClassification)
		{
			mKey = null;
			Setup(inConnMgr, inMainForm);

			tb_Name.Focus();

			PrepareForNew(inClassification);
		}

		/// <summary>
		/// Shared constructor work. InitializeComponent has to come first because every later line
		/// touches controls. The filter and sorter objects are created for the controls they are
		/// given, and no reference to them is kept here.
		/// </summary>
		protected void Setup(ConnMgr	inConnMgr,
				MainForm	inMainForm)
		{
			InitializeComponent();

            MainForm.SetupEditMenu(this);

			mConnMgr = inConnMgr;
			mMainForm = inMainForm;
			mDirty = false;

			mWindows.Add(this);

            new ClientNumFilter(t_BillingID);

            new NameFilter(tb_Name, true, true);
            new StringSorter(lv_Contacts,	      1, true);
            new StringSorter(lv_Contracts,	      0, true);

            // Contract dates are sorted with Reverse set, while proposals use a combined sorter: a
            // date sorter and a string sorter given at column positions 0 and 2.
            new DateSorter(lv_Contracts, 1, 0, 1).Reverse = true;
            new MultiSorter(lv_Proposals, 0, new DateSorter(0, 1, 4, 5),
                                          2, new StringSorter(true));

            // Runs before the change handlers below are attached, so presetting the division here
            // does not mark the form dirty.
            LoadDivisions();

			// These handlers are attached after all presets above. Later programmatic fills, such
			// as those in SetupGeneral, still fire them, which is why LoadAll clears mDirty after
			// loading.
			t_BillingID.TextChanged +=	new EventHandler(SetDirtyFlag);
			t_Prefix.TextChanged +=		new EventHandler(SetDirtyFlag);
			tb_Comments.TextChanged +=	new EventHandler(SetDirtyFlag);
			tb_Name.TextChanged +=		new EventHandler(SetDirtyFlag);
			cb_Show.SelectedIndexChanged+=	new EventHandler(SetDirtyFlag);
			cb_Type.SelectedIndexChanged +=	new EventHandler(SetDirtyFlag);
			cb_Division.SelectedIndexChanged+=new EventHandler(SetDirtyFlag);
		}

        /// <summary>
        /// Rebuilds the location tree that selects whose contacts are listed. The root node carries
        /// the client key, with one child per contract whose Status is at most 1 and one grandchild
        /// per site of that contract.
        /// </summary>
        private void LoadContactsOptions()
        {
            lv_Contacts_Locs.Nodes.Clear();

            PKTreeNode cli = new PKTreeNode<Client>(mKey,
                    ClientLocalization.s_ClientLevelContacts);
            cli.Expand();
            lv_Contacts_Locs.Nodes.Add(cli);

            // A new client has no contracts yet, so only the root node is shown.
            if (mKey == null)
                return;

            string sql = "SELECT " +
                            "contracts.Name AS ContractName, " +
                            "contracts.PK_Index AS ContractKey, " +
                            "sites.Name AS SiteName, " +
                            "sites.PK_Index AS SiteKey " +
                            "FROM contracts " +
                            "LEFT JOIN sites " +
                                "ON sites.FK_Contracts=contracts.PK_Index " +
                            "WHERE contracts.FK_Clients=@FK_Clients " +
                                "AND contracts.Status<=@Status " +
                            "ORDER BY ContractName, SiteName";

            Query contacts = new Query(mConnMgr, sql, "contracts", false);
            contacts.AddInputParameter("@FK_Clients", mKey);
            contacts.AddInputParameter("@Status", 1);
            DataTable dt = contacts.Run();
            contacts.Close();
            PKTreeNode<Contract> conNode = null;

            // Rows arrive ordered by contract name, then site name. A new contract node starts
            // whenever ContractKey differs from the previous row. For example, rows (A,1,S1),
            // (A,1,S2), (B,2,null) give A with two sites and B with none.
            foreach (DataRow row in dt.Rows)
            {
                if (conNode == null ||
                        conNode.Key != (long)row["ContractKey"])
                {
                    conNode = new PKTreeNode<Contract>(
                            new PrimaryKey(row, "ContractKey",
                                PrimaryKey.EOwner.eUnknown),
                            row["ContractName"] as string);
                    cli.Nodes.Add(conNode);
                }

                // The LEFT JOIN yields one row with a null SiteKey for a contract without sites.
                // That row still creates the contract node above but adds no site child.
                if (! row.IsNull("SiteKey"))
                {
                    PKTreeNode<Site> siteNode = new PKTreeNode<Site>(
                            new PrimaryKey(row, "SiteKey",
                                PrimaryKey.EOwner.eUnknown),
                            row["SiteName"] as string);
                    conNode.Nodes.Add(siteNode);
                }
            }

            // Setting SelectedNode raises AfterSelect, so this also triggers LoadContacts for the
            // client-level contacts.
            lv_Contacts_Locs.SelectedNode = cli;
        }

        /// <summary>
        /// Maps a tree node to the owner kind used in contact queries. Contract and site nodes map
        /// to their own kinds, and the root and anything else map to eClient.
        /// </summary>
        private PrimaryKey.EOwner ContactType(TreeNode lvi)
        {
            if (lvi is PKTreeNode<Contract>)
                return PrimaryKey.EOwner.eContract;

            if (lvi is PKTreeNode<Site>)
                return PrimaryKey.EOwner.eSite;

            return PrimaryKey.EOwner.eClient;
        }

        private void lv_Contacts_Locs_AfterSelect(object sender, TreeViewEventArgs e)
        {
			LoadContacts();
        }

		/// <summary>
		/// Binds every division row to cb_Division, showing Name and storing PK_Index. It
		/// preselects the connection's current division only when GetDivision returns a key.
		/// </summary>
		protected void LoadDivisions()
		{
			string			sql = "SELECT * FROM divisions";
			Query			query = new Query(mConnMgr, sql, "divisions", false);
			DataTable		dt = query.Run();
			query.Close();

            	cb_Division.DataSource = dt;
            	cb_Division.DisplayMember = "Name";
            	cb_Division.ValueMember = "PK_Index";
		PrimaryKey div = mConnMgr.GetDivision();

		if (div != null)
                	cb_Division.SelectedValue = div.Index;
		}

		protected void SetDirtyFlag(object sender, EventArgs e)
		{
			mDirty = true;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Dirty
		{
			get { return mDirty; }
			set { mDirty = value; }
		}

        /// <summary>
        /// Compares with the PrimaryKey == operator. GetWindow relies on this to detect an editor
        /// already open for a key.
        /// </summary>
        public bool Editing(PrimaryKey inKey)
        {
            return mKey == inKey;
        }

		protected void SetupMenus()
		{
        }

		/// <summary>
		/// Marks the form dirty at once so that closing a new, untouched editor still offers to
		/// save. cb_Show index 1 is the index SaveGeneral maps to eActive, which matches mStatus
		/// set here.
		/// </summary>
		private void PrepareForNew(Client.EClassification inClassification)
		{
			mDirty = true;

			cb_Show.SelectedIndex = 1;
            		cb_Division.SelectedValue = mConnMgr.GetDivision().Index;
			mStatus = Client.EStatus.eActive;

			mClassification = inClassification;

			// Only the client and vendor classifications have localized titles. Any other value
			// gets the literal fallback title.
			switch (mClassification)
			{
			case Client.EClassification.eClient:
				Text = ClientLocalization.s_NewClient;
				break;
			case Client.EClassification.eVendor:
				Text = ClientLocalization.s_NewVendor;
				break;
			default:
				Text = "New ???"; break;
			}
		}

		/// <summary>
		/// Clears every list and disables editing and action controls until the matching load step
		/// re-enables them. SetupGeneral re-enables the name, billing ID and prefix fields,
		/// SetupContacts the add-contact button, LoadEquipment and LoadProposals their buttons, and
		/// LoadHistoryControl the history list. The load thread starts last, after everything is
		/// reset.
		/// </summary>
		private void PrepareForLoad()
		{
			mDirty = false;

			SetupMenus();

			b_Save.Enabled = true;
			b_Cancel.Enabled = true;

			tb_Name.Enabled = false;
			t_BillingID.Enabled = false;
			t_Prefix.Enabled = false;

			lv_Contacts.Items.Clear();
            lv_Contacts_Addrs.Items.Clear();
            lv_Contacts_Emails.Items.Clear();
            lv_Contacts_Locs.Nodes.Clear();
            lv_Contacts_Phones.Items.Clear();

			b_AddContact.Enabled = false;

			b_EqCheckIn.Enabled = false;
			b_EqCheckOut.Enabled = false;

			lv_Contracts.Items.Clear();
			b_AddContract.Enabled = false;

			b_AddProposal.Enabled = false;
			b_EditProposal.Enabled = false;

			lv_History.Items.Clear();
			lv_History.Enabled = false;
	 
			mLoadThread = new VALMEMEXThread(
					new ThreadStart(LoadAll), "Client Load", mConnMgr, this);
			mLoadThread.Start();
		}


		private delegate void	SetupGeneralDelegate(DataRow row);
		/// <summary>
		/// Fills the General tab from one clients row. When called off the UI thread it re-invokes
		/// itself with Invoke, which blocks the load thread until the controls are updated.
		/// </summary>
		private void SetupGeneral(DataRow row)
		{
			if (InvokeRequired)
			{
				SetupGeneralDelegate del = SetupGeneral;
				Invoke(del, new object[]{row});
				return;
			}

			tb_Name.Text = Query.ExtractString(row, "Name");
			tb_Name.Enabled = true;

			t_BillingID.Text = Query.ExtractString(row, "BillingID");
			t_BillingID.Enabled = true;

			t_Prefix.Text = Query.ExtractString(row, "Prefix");
			t_Prefix.Enabled = true;

			tb_Comments.Text = Query.ExtractString(row, "Comments");

			// Each unboxing cast must match the column's stored type exactly. Status and
			// Classification come back as long and are narrowed to int before the enum cast, while
			// Type is unboxed straight to int.
			cb_Division.SelectedValue = (long)row["FK_Divisions"];
			cb_Type.SelectedIndex = (int)row["Type"];

			mStatus = (Client.EStatus)(int)(long)row["Status"];
			mClassification = (Client.EClassification)(int)(long)row["Classification"];
			// This is the inverse of SaveGeneral's index-to-status switch: pending 0, active 1,
			// holding 2, inactive 3. An eSetup status trips the assertion in debug builds and
			// leaves cb_Show unchanged.
			switch (mStatus)
			{
			case Client.EStatus.ePending:
				cb_Show.SelectedIndex = 0;
				break;
			case Client.EStatus.eActive:
				cb_Show.SelectedIndex = 1;
				break;
			case Client.EStatus.eHolding:
				cb_Show.SelectedIndex = 2;
				break;
			case Client.EStatus.eInactive:
				cb_Show.SelectedIndex = 3;
				break;
			case Client.EStatus.eSetup:
				Debug.Assert(false);
				break;
			}

			Text = "Edit Client: " + tb_Name.Text;
		}

		/// <summary>
		/// Reads the client row by key and hands the first row to SetupGeneral. An empty result
		/// throws on Rows[0], and the catch in LoadAll then skips the remaining load steps.
		/// </summary>
		private void LoadGeneral()
		{
			string			sql = "SELECT * FROM clients WHERE " + PrimaryKey.WhereClause;
			Query			query = new Query(mConnMgr, sql, "clients", false);
			mKey.AddWhereParms(query);
			DataTable		dt = query.Run();
			query.Close();

			DataRow		row = dt.Rows[0];

			SetupGeneral(row);
		}

		private delegate void	SetupContactsDelegate(DataTable dt);
		/// <summary>
		/// Appends rows to lv_Contacts without clearing it, because LoadContacts calls it twice:
		/// first with linked contacts, then with the location's own contacts. The phone LEFT JOIN
		/// gives one row per phone, so the scan keeps only the first row seen for each contact key.
		/// For example, a contact with two phones produces two rows and only the first phone is
		/// shown. A contact both linked and owned here keeps its linked entry.
		/// </summary>
		private void SetupContacts(DataTable dt)
		{
			if (InvokeRequired)
			{
				SetupContactsDelegate del = SetupContacts;
				Invoke(del, new object[]{dt});
				return;
			}

            b_AddContact.Enabled = true;

			foreach (DataRow row in dt.Rows)
			{
				long dbKey = (long)row["PK_Index"];

				bool exists = false;
                foreach (PKListItem<ContactData> x in lv_Contacts.Items)
                {
                    if (x.Key == dbKey)
                        exists = true;
                }

    			if (!exists)
			    {
                    string sphone = "";
                    if (!row.IsNull("PhoneNumKey"))
                    {
                        // An empty or null extension gives "number (descr)". Otherwise the format
                        // places the extension before the description, as in "number x12 (descr)".
                        if (row.IsNull("Ext") || (row["Ext"] as string).Length == 0)
                            sphone = string.Format("{0} ({1})",
                                PhoneNumFilter.Format(row["Number"] as string),
                                row["Descr"]);
                        else
                            sphone = string.Format("{0} x{2} ({1})",
                                PhoneNumFilter.Format(row["Number"] as string),
                                row["Descr"],
                                row["Ext"]);
                    }

	    			// The first column stays blank because it holds the link icon. The name column
	    			// is shown as "Last, First".
	    			string[] asItems = new string[]{
		    		    "",
                        string.Format("{0}, {1}", row["LName"], row["FName"]),
                        row.IsNull("Title")?"":(string)row["Title"],
			    		sphone};

			    	PKListItem<ContactData> lvi =
			    		new PKListItem<ContactData>(row, asItems);
                    lvi.Data = new ContactData();
                    lvi.Data.PhoneNumKey = (row.IsNull("PhoneNumKey"))?null:
                            new PrimaryKey(row, "PhoneNumKey", PrimaryKey.EOwner.eUnknown);

	    			lvi.Data.LinkKey = (row.IsNull("LinkKey"))?null:
	    				new PrimaryKey(row, "LinkKey", PrimaryKey.EOwner.eUnknown);

    		    	// A null LinkOptions becomes 0, meaning no option flags, which is always the
    		    	// case for rows from the direct-contacts query.
    		    	lvi.Data.LinkOptions =
				    	(row.IsNull("LinkOptions"))?
					    		(ContactLink.EOptions)0:
					    		(ContactLink.EOptions)(int)row["LinkOptions"];

				    // Only linked contacts get an icon. A Primary link shows image 5, and every
				    // other link, whether Unrestricted or not, shows image 4. Direct contacts keep
				    // the default image index.
				    if (lvi.Data.LinkKey != null)
				    {
				    	if ((lvi.Data.LinkOptions & ContactLink.EOptions.Primary) != 0)
					    	lvi.ImageIndex = 5;
				    	else if ((lvi.Data.LinkOptions & ContactLink.EOptions.Unrestricted) != 0)
					    	lvi.ImageIndex = 4;
				    	else
					    	lvi.ImageIndex = 4;
				    }

			    	lv_Contacts.Items.Add(lvi);
			    }
			}
		}

		/// <summary>
		/// Reloads the contact list for the selected tree node: linked contacts first through
		/// LoadLinkContacts, then contacts stored directly on that owner. Inactive contacts are
		/// filtered out unless the show-all box is checked.
		/// </summary>
		protected void LoadContacts()
		{
			lv_Contacts.Items.Clear();

			if (lv_Contacts_Locs.SelectedNode == null)
				return;

            LoadLinkContacts();

            PKTreeNode node = (PKTreeNode)lv_Contacts_Locs.SelectedNode;

            PrimaryKey.EOwner contactFrom = ContactType(node);
            String where = null;
            // The owner kind picks the foreign-key column, and the node's key is bound as
            // @OwnerKey for whichever column is chosen.
            switch (contactFrom)
            {
            case PrimaryKey.EOwner.eContract:
                where = "contacts.FK_Contracts=@OwnerKey"; break;
            case PrimaryKey.EOwner.eSite:
                where = "contacts.FK_Sites=@OwnerKey"; break;
            case PrimaryKey.EOwner.eClient:
                where = "contacts.FK_Clients=@OwnerKey"; break;
            default: return;
            }

			// NULL is selected for LinkKey and LinkOptions so these rows have the same columns
			// SetupContacts reads from linked rows. A null LinkKey is what marks a contact as
			// direct.
			string			sql =
                "SELECT NULL AS LinkKey, " +
                    "contacts.PK_Index, " +
                    "contacts.LName, " +
                    "contacts.FName, " +
                    "contacts.Title," +
                    "phonenums.PK_Index AS PhoneNumKey, " +
                    "phonenums.Number, " +
                    "phonenums.Ext, " +
                    "phonenums.Descr," +
                    "(SELECT COUNT(*) FROM phonenums" +
                        " WHERE phonenums.FK_Contacts=contacts.PK_Index) AS PhoneCount, " +
                    "NULL AS LinkOptions " +
                "FROM contacts " +
                "LEFT JOIN phonenums ON phonenums.FK_Contacts=contacts.PK_Index " +
                "WHERE " + where;

            if (!c_ShowAllContacts.Checked)
                sql += " AND contacts.Active=@Active";

            sql += " ORDER BY LName, FName, Title";


			Query			query = new Query(mConnMgr, sql, "contacts", false);

            query.AddInputParameter("@OwnerKey", node.Key);
            if (!c_ShowAllContacts.Checked)
                query.AddInputParameter("@Active", true);

			DataTable		dt = query.Run();
			query.Close();

			SetupContacts(dt);
		}

        /// <summary>
        /// Loads contacts attached to the selected location through contact_links, matching the
        /// owner kind as its integer value and the node key. The INNER JOIN drops any link whose
        /// contact row is gone.
        /// </summary>
        protected void LoadLinkContacts()
        {
            PKTreeNode node = (PKTreeNode)lv_Contacts_Locs.SelectedNode;
            PrimaryKey.EOwner contactFrom = ContactType(node);

			string sql =
                "SELECT contact_links.PK_Index AS LinkKey, " +
                    "contacts.PK_Index, " +
                    "contacts.LName, " +
                    "contacts.FName, " +
                    "contacts.Title," +
                    "phonenums.PK_Index AS PhoneNumKey, " +
                    "phonenums.Number, " +
                    "phonenums.Ext, " +
                    "phonenums.Descr," +
                    "(SELECT COUNT(*) FROM phonenums" +
                        " WHERE phonenums.FK_Contacts=contacts.PK_Index) AS PhoneCount, " +
                    "LinkOptions " +
                "FROM contact_links " +
                "INNER JOIN contacts ON contact_links.FK_Contacts=contacts.PK_Index " +
                "LEFT JOIN phonenums ON phonenums.FK_Contacts=contacts.PK_Index " +
                "WHERE FO_LinkLoc=@Owner AND FK_LinkLoc=@OwnerKey";
            if (!c_ShowAllContacts.Checked)
                sql += " AND contacts.Active=@Active";

            sql += " ORDER BY LName, FName, Title";

			Query query = new Query(mConnMgr, sql, "contacts", false);
            query.AddInputParameter("@Owner", (int)contactFrom);
            query.AddInputParameter("@OwnerKey", node.Key);
            if (!c_ShowAllContacts.Checked)
                query.AddInputParameter("@Active", true);

            DataTable dt = query.Run();
			query.Close();

			SetupContacts(dt);
		}

		/// <summary>
		/// Fills the phone, address and email tabs for the first selected contact. This event also
		/// fires when the selection is cleared, which is why the detail lists are emptied before
		/// the count check. One Query object is reused through Reset for all three lookups and
		/// closed once at the end.
		/// </summary>
		private void lv_Contacts_SelectedIndexChanged(object sender, EventArgs e)
		{
			lv_Contacts_Phones.Items.Clear();
			lv_Contacts_Emails.Items.Clear();
			lv_Contacts_Addrs.Items.Clear();

			if (lv_Contacts.SelectedItems.Count == 0)
				return;

			PKListItem lvi = (PKListItem) lv_Contacts.SelectedItems[0];

			string sql = "SELECT PK_Index, Descr, Number, Ext, Valid FROM phonenums WHERE FK_Contacts=@FK_Contacts ORDER BY Descr";
			Query query = new Query(mConnMgr, sql, "phonenums", false);

			query.AddInputParameter("@FK_Contacts", lvi.Key);

			foreach (DataRow row in query.Run().Rows)
			{
				string[] asItems = new string[]{
					row["Descr"] as string,
                    PhoneNumFilter.Format(row["Number"] as string),
					row["Ext"] as string};

				PKListItem item = new PKListItem(row, asItems);
				// Phones not marked Valid are still listed but drawn in gray.
				if (!Query.ExtractBool(row, "Valid", false))
					item.ForeColor = Color.Gray;

				lv_Contacts_Phones.Items.Add(item);
			}

			sql = "SELECT PK_Index, Descr, Address, City, State, Zip FROM addresses WHERE FK_Contacts=@FK_Contacts ORDER BY Descr";
			query.Reset(sql);

			query.AddInputParameter("@FK_Contacts", lvi.Key);

			foreach (DataRow row in query.Run().Rows)
			{
				string[] asItems = new string[]{
					row["Descr"] as string,
					row["Address"] as string,
					row["City"] as string,
					row["State"] as string,
					row["Zip"] as string};

				PKListItem item = new PKListItem(row, asItems);
				lv_Contacts_Addrs.Items.Add(item);
			}

			sql = "SELECT PK_Index, Descr, Address FROM emails WHERE FK_Contacts=@FK_Contacts ORDER BY Descr";
			query.Reset(sql);

			query.AddInputParameter("@FK_Contacts", lvi.Key);

			foreach (DataRow row in query.Run().Rows)
			{
				string[] asItems = new string[]{
					row["Descr"] as string,
					row["Address"] as string};

				PKListItem item = new PKListItem(row, asItems);
				lv_Contacts_Emails.Items.Add(item);
			}

			query.Close();
		}

        private void lv_Contacts_DoubleClick(object sender, EventArgs e)
        {
 			DoEditContact();
       }

		/// <summary>
		/// Passes the row's LinkKey as well, so the editor receives null for a direct contact and
		/// the link key for a linked one. The list reloads unless the dialog returns Cancel.
		/// </summary>
		private void DoEditContact()
        {
			if (lv_Contacts.SelectedItems.Count == 0)
				return;

			PKListItem<ContactData> lvi = (PKListItem<ContactData>)lv_Contacts.SelectedItems[0];

			EditContact ec = new EditContact(mConnMgr, lvi.Key, lvi.Data.LinkKey);

			if (ec.ShowDialog(this) == DialogResult.Cancel)
				return;

			LoadContacts();
        }

		/// <summary>
		/// Offers to copy the selected address to the clipboard as a two-line block: the street
		/// line, then "City, ST Zip". The state is cut to its first two characters. The user must
		/// confirm with Yes before the clipboard is changed.
		/// </summary>
		private void lv_Contacts_Addrs_DoubleClick(object sender, System.EventArgs e)
		{
			if (lv_Contacts_Addrs.SelectedItems.Count == 0)
				return;

			PKListItem lvi = (PKListItem) lv_Contacts_Addrs.SelectedItems[0];

            string msg = "{0}\r\n{1}, {2} {3}";

            string s = string.Format(msg,
					lvi.SubItems[1].Text,
					lvi.SubItems[2].Text,
					lvi.SubItems[3].Text.Substring(0, 2),
					lvi.SubItems[4].Text);

            if (MessageBox.Show(this,
                    ClientLocalization.s_CopyToClipboard + "\n\n" + s,
                    ClientLocalization.s_CopyToClipboardTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.No)
                return;

            Clipboard.SetText(s);
		}

		/// <summary>
		/// Dials the formatted number shown in column 1 without tying the call to any owner record.
		/// </summary>
		private void lv_Contacts_Phones_DoubleClick(object sender, System.EventArgs e)
		{
			if (lv_Contacts_Phones.SelectedItems.Count == 0)
				return;

			PKListItem lvi = (PKListItem) lv_Contacts_Phones.SelectedItems[0];

			VOIPDial.DialAsync(mConnMgr,
                    lvi.SubItems[1].Text,
                    PrimaryKey.EOwner.eUnknown, null);
		}

		/// <summary>
		/// Opens the address as a mailto URI through the shell. UseShellExecute is required for a
		/// URI to reach the default mail handler. The using block disposes the returned Process,
		/// and any failure, such as no registered handler, is ignored.
		/// </summary>
		private void lv_Contacts_Emails_DoubleClick(object sender, System.EventArgs e)
		{
			if (lv_Contacts_Emails.SelectedItems.Count == 0)
				return;

			PKListItem lvi = (PKListItem) lv_Contacts_Emails.SelectedItems[0];

            try
            {
                using (Process.Start(new ProcessStartInfo("mailto:" + lvi.SubItems[1].Text)
                {
                    UseShellExecute = true
                }))
                { }
            }
            catch { }
        }

		private delegate void	SetupContractsDelegate(DataTable dt);
		/// <summary>
		/// Appends one row per contract and enables Add Contract at the end. Column order here must
		/// stay in step with the SubItems indices that Update(GeneralContract) rewrites. Status is
		/// unboxed as int and ContractType as byte, so these casts must match the column types.
		/// </summary>
		private void SetupContracts(DataTable dt)
		{
			if (InvokeRequired)
			{
				SetupContractsDelegate del = SetupContracts;
				Invoke(del, new object[]{dt});
				return;
			}

			foreach (DataRow row in dt.Rows)
			{
				string startTime = "";
				string endTime = "";
				Contract.EStatus	status = (Contract.EStatus)(int)row["Status"];
				string	sStatus = Contract.Status(status);

				if (! row.IsNull("StartDate"))
				{
					DateTime date = (DateTime)row["StartDate"];
					startTime = date.ToShortDateString();
				}

				if (! row.IsNull("EndDate"))
					endTime = ((DateTime)row["EndDate"]).ToShortDateString();

				string	sDiv = ((row.IsNull("Division"))?"":((string)row["Division"]));
				string	sType = Contract.ContractType((Contract.EContractType)(byte)row["ContractType"]);

				PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);

				string[] items = new string[]{
					startTime,
					endTime,
					row["Name"] as string,
					sStatus,
					row["BillingID"] as string,
					sType,
					sDiv,
					row["Descr"] as string};
				PKListItem	lvi = new PKListItem(key, items);

				// Pending contracts are green and completed or terminated ones gray. Every other
				// status keeps the list's default color.
				switch (status)
				{
				case Contract.EStatus.ePending:
					lvi.ForeColor = Color.Green;
					break;
				case Contract.EStatus.eCompleted:
					lvi.ForeColor = Color.Gray;
					break;
				case Contract.EStatus.eTerminated:
					lvi.ForeColor = Color.Gray;
					break;
				}

				lv_Contracts.Items.Add(lvi);
			}

			b_AddContract.Enabled = true;
		}

		protected void LoadContracts()
		{
			string sql = "SELECT contracts.PK_Index, contracts.Name, StartDate, EndDate, contracts.Status, ContractType, divisions.Name AS Division, BillingID, contracts.Descr FROM contracts LEFT JOIN divisions ON contracts.FK_Divisions=divisions.PK_Index WHERE FK_Clients=@FK_Clients ORDER BY StartDate DESC";

			Query query = new Query(mConnMgr, sql, "contracts", false);
			mKey.AddWhereParms(query, "@FK_Clients");
			DataTable	dt = query.Run();
			query.Close();

			SetupContracts(dt);
		}

		/// <summary>
		/// Clears the list first, so a user without view permission sees an empty tab and the
		/// proposal buttons stay disabled. Each proposal's four dates are converted straight to
		/// short date strings.
		/// </summary>
		protected void LoadProposals()
		{
            lv_Proposals.Items.Clear();
            if (!mConnMgr.Allows(Permissions.kProposal_View))
                return;

            string sql = "SELECT proposals.PK_Index, "
                                 + "proposals.Title, "
                                 + "proposals.Status, "
                                 + "proposals.StartDate,"
                                 + "proposals.EndDate, "
                                 + "proposals.DueDate, "
                                 + "proposals.Expiration, "
                                 + "proposals.FK_Proposals, "
                                 + "users.FullName "
                                 + "FROM proposals LEFT JOIN users on "
                                 + "proposals.SalesRep=users.PK_Index"
                                 + " WHERE FK_Clients=@FK_Clients";

			Query query = new Query(mConnMgr, sql, "proposals", false);
			query.AddInputParameter("@FK_Clients", mKey);

			DataTable dt = query.Run();
			query.Close();

			foreach (DataRow row in dt.Rows)
			{
				string[] items = new string[]{
					"",
					((DateTime)row["StartDate"]).ToShortDateString(),
					((DateTime)row["EndDate"]).ToShortDateString(),
					row["Title"] as string,
					Proposal.Status((Proposal.EStatus)(byte)row["Status"]),
					((DateTime)row["DueDate"]).ToShortDateString(),
					((DateTime)row["Expiration"]).ToShortDateString(),
					row["FullName"] as string};

				PKListItem item = new PKListItem(row, items);
				lv_Proposals.Items.Add(item);
				// Image 0 is used when FK_Proposals is null and image 1 when it refers to another
				// proposal.
				item.ImageIndex =
					row.IsNull("FK_Proposals")?
						0:
						1;
			}

			b_AddProposal.Enabled = true;
			b_EditProposal.Enabled = true;
		}

		/// <summary>
		/// Lists equipment checked out to this client. After the checkout query it runs one extra
		/// query per row for the equipment description, plus one more for the serial number when
		/// FK_SerialNumbers is set. Each lookup reads Rows[0], so the referenced row must exist.
		/// </summary>
		protected void LoadEquipment()
		{
			lv_Equipment.Items.Clear();

			string sql = "SELECT * FROM eq_checkout WHERE FK_Clients=@FK_Clients";
			Query query = new Query(mConnMgr, sql, "eq_checkout", false);
			query.AddInputParameter("@FK_Clients", mKey.Index);
			DataTable dt = query.Run();
			query.Close();

			foreach (DataRow row in dt.Rows)
			{
				sql = "SELECT Descr FROM equipment WHERE " + PrimaryKey.WhereClause;
				query = new Query(mConnMgr, sql, "equipment", false);
				PrimaryKey eqKey = new PrimaryKey(row, "FK_Equipment", PrimaryKey.EOwner.eUnknown);
				eqKey.AddWhereParms(query);
				DataTable dt2 = query.Run();
				query.Close();
				string eqName = dt2.Rows[0]["Descr"] as string;

				string serial = "";
				if (! row.IsNull("FK_SerialNumbers"))
				{
					sql = "SELECT SerialNumber FROM serialnumbers WHERE " + PrimaryKey.WhereClause;
					query = new Query(mConnMgr, sql, "serialnumbers", false);
					PrimaryKey snKey = new PrimaryKey(row, "FK_SerialNumbers", PrimaryKey.EOwner.eUnknown);
					snKey.AddWhereParms(query);
					dt2 = query.Run();
					query.Close();
					serial = "SN: " + (dt2.Rows[0]["SerialNumber"] as string);
				}

				DateTime date = (DateTime)row["Date"];

				ListViewItem lvi = new ListViewItem(new string[]{
					date.ToShortDateString(),
					eqName,
					serial,
					(((int)row["Quantity"]).ToString())});

				lv_Equipment.Items.Add(lvi);
			}

			b_EqCheckIn.Enabled = true;
			b_EqCheckOut.Enabled = true;
		}

		private delegate void	LoadHistoryRowDelegate(PKListItem lvi);
		/// <summary>
		/// Adds one history row on the UI thread. Each call from the load thread waits on its own
		/// Invoke.
		/// </summary>
		private void LoadHistoryRow(PKListItem lvi)
		{
			if (InvokeRequired)
			{
				LoadHistoryRowDelegate del = LoadHistoryRow;
				Invoke(del, new object[]{lvi});
				return;
			}

			lv_History.Items.Add(lvi);
		}

		private delegate void	LoadHistoryControlDelegate(bool inStarting);
		/// <summary>
		/// Brackets a history load: true empties the list before rows are added, and false enables
		/// the list after the last row.
		/// </summary>
		private void LoadHistoryControl(bool inStarting)
		{
			if (InvokeRequired)
			{
				LoadHistoryControlDelegate del = LoadHistoryControl;
				Invoke(del, new object[]{inStarting});
				return;
			}

			if (inStarting)
				lv_History.Items.Clear();
			else
				lv_History.Enabled = true;
		}

		/// <summary>
		/// Reloads history newest first. The user name lookup is cached between consecutive rows
		/// with the same FK_Users. For example, rows by users 3, 3, 5 need two name queries, not
		/// three. A user id with no users row is shown as "Unknown User".
		/// </summary>
		protected void LoadHistory()
		{
			LoadHistoryControl(true);

			string sql = "SELECT * FROM history WHERE FK_Clients=@FK_Clients ORDER BY Date DESC";
			Query query = new Query(mConnMgr, sql, "history", false);
			query.AddInputParameter("@FK_Clients", mKey.Index);
			DataTable dt = query.Run();
			query.Close();

			string empName = "";

			PrimaryKey emp = null;

			foreach (DataRow row in dt.Rows)
			{
				PrimaryKey key = new PrimaryKey(row, "FK_Users", PrimaryKey.EOwner.eUnknown);

				if (emp == null || key != emp)
				{
					sql = "SELECT FullName FROM users WHERE " + PrimaryKey.WhereClause;
					Query query2 = new Query(mConnMgr, sql, "users", false);
					key.AddWhereParms(query2);
					DataTable dt2 = query2.Run();
					query2.Close();

					if (dt2.Rows.Count > 0)
						empName = dt2.Rows[0]["FullName"] as string;
					else
						empName = "Unknown User";

					emp = key;
				}

				DateTime date = (DateTime)row["Date"];

				string[] items = new string[]{
					date.ToShortDateString(),
					row["Descr"] as string,
					row["Comment"] as string,
					empName};

				PKListItem lvi =
						new PKListItem(new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), items);

				LoadHistoryRow(lvi);
			}

			LoadHistoryControl(false);
		}

		/// <summary>
		/// Runs the load steps in a fixed order on the load thread. LoadContactsOptions must run
		/// before LoadContacts, because LoadContacts reads the tree selection. Any exception
		/// silently ends the remaining steps. mDirty is cleared afterwards because filling the
		/// controls fired the change handlers.
		/// </summary>
		private void LoadAll()
		{
            try
            {
			    LoadGeneral();

			    LoadContactsOptions();
			    LoadContacts();
			    LoadContracts();
			    LoadProposals();

			    LoadEquipment();

			    LoadHistory();
            }
            catch (Exception) { }

			mDirty = false;
		}

		/// <summary>
		/// Writes the General tab only when something changed. The cb_Show index is first mapped
		/// back to mStatus, and an index outside 0 to 3 keeps the previous status.
		/// </summary>
		protected void SaveGeneral()
		{
			if (!mDirty)
				return;

			switch (cb_Show.SelectedIndex)
			{
			case 0: mStatus = Client.EStatus.ePending; break;
			case 1: mStatus = Client.EStatus.eActive; break;
			case 2: mStatus = Client.EStatus.eHolding; break;
			case 3: mStatus = Client.EStatus.eInactive; break;
			default: break;
			}

			bool	fNew = mKey == null;

			// INSERT and UPDATE share the same SET column list. Only the update gets a WHERE
			// clause bound to mKey.
			string		sql = (fNew) ? "INSERT" : "UPDATE";
			sql += " clients SET "
				+ PrimaryKey.SetMod
				+ ",Name=@Name"
				+ ", Type=@Type"
				+ ",Comments=@Comments"
				+ ",Active=@Active"
				+ ",FK_Divisions=@FK_Divisions"
				+ ",BillingID=@BillingID"
				+ ",Prefix=@Prefix"
				+ ",Status=@Status"
				+ ", Classification=@Classification";

			if (!fNew)
				sql += " WHERE " + PrimaryKey.WhereClause;

			NonQuery query = new NonQuery(mConnMgr, sql);

			query.AddInputParameter("@Name", tb_Name.Text);
			query.AddInputParameter("@Type", cb_Type.SelectedIndex);
			query.AddInputParameter("@BillingID", t_BillingID.Text);
			query.AddInputParameter("@Prefix", t_Prefix.Text);
			query.AddInputParameter("@Comments", tb_Comments.Text);
			// Active is not edited directly; it is stored as true whenever the status value is at
			// most 300.
			query.AddInputParameter("@Active", (int)mStatus <= 300);
			query.AddInputParameter("@FK_Divisions", cb_Division.SelectedValue);
			query.AddInputParameter("@Status", (int)mStatus);
			query.AddInputParameter("@Classification", (int)mClassification);

			if (!fNew)
				mKey.AddWhereParms(query);

			// For a new client, Run("clients") returns the inserted row's key, and from here on
			// mKey is set, so later saves update instead of insert.
			if (! fNew)
				query.Run();
			else
				mKey = query.Run("clients");

			// A newly inserted client is also linked to the current user in sales_clients when
			// that user belongs to any sales team. The NonQuery object is reused for this through
			// Reset.
			if (fNew)
			{
				sql = "SELECT COUNT(*) FROM sales_teammems WHERE FK_Users=@FK_Users";
				Query query2 = new Query(mConnMgr, sql, "sales_teammems", false);
				query2.AddInputParameter("@FK_Users", mConnMgr.UserKey);
				DataTable dt = query2.Run();
				query2.Close();

				if ((long)dt.Rows[0][0] > 0)
				{
					sql = "INSERT sales_clients SET FK_Users=@FK_Users, FK_Clients=@FK_Clients";
					query.Reset(sql);
					query.AddInputParameter("@FK_Users", mConnMgr.UserKey);
					query.AddInputParameter("@FK_Clients", mKey);
					query.Run();
				}
			}

			query.Close();

			// mDirty is still set at this point, so every save that reaches here logs a history
			// entry and reloads the History tab.
			if (mDirty)
			{
				Client.AddHistoryEntry(mKey, mConnMgr,
						Client.EEvents.eOther,
						"General Information Updated", null);
				LoadHistory();
			}
		}

		/// <summary>
		/// Saves each control in the panel against this client. Every control in the panel must be
		/// an ItemBaseForm or the cast throws. Nothing is saved while the client has no key.
		/// </summary>
		protected void SavePanels(Panel inPanel)
		{
			if (mKey == null)
				return;

			foreach (ItemBaseForm item in inPanel.Controls)
				item.Save(mConnMgr, mKey, ItemBaseForm.ELinkTable.eClients);
		}

		/// <summary>
		/// Returns true after a successful save. An empty name shows a message and returns false,
		/// and any exception from the save also returns false. mDirty is cleared before an optional
		/// Close, so EditClient_Closing does not ask again.
		/// </summary>
		protected bool Save(bool inCloseAfterSave)
		{
			try
			{
                if (tb_Name.Text.Length == 0)
                {
                    MessageBox.Show(this,
                            ClientLocalization.s_MissingName,
                            ClientLocalization.s_SaveErrorTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
                    return false;
                }

				SaveGeneral();
				mDirty = false;

                try
                {
                    // Refresh this client in the client list, if it is open.
                    ClientList mw = (ClientList)mMainForm.GetWindow(typeof(ClientList));
                    if (mw != null)
                        mw.UpdateClient(mKey);
                }
                catch { }

                if (inCloseAfterSave)
					Close();

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

        /// <summary>
        /// Returns true when no employees row has this value, or when the only match is this
        /// record's own key. For example, one matching row with a different key returns false, and
        /// two matching rows always return false. The field name is placed into the SQL text while
        /// the value is bound, so inField must be a real column name.
        /// </summary>
        protected bool TestUniqueField(string inField, string inValue)
        {
            bool ok = true;

            string sql = "SELECT PK_Index FROM employees WHERE " + inField + "=@" + inField;
            Query query = new Query(mConnMgr, sql, "employees", false);
            query.AddInputParameter("@" + inField, inValue);
            DataTable dt = query.Run();
            query.Close();

            if (dt.Rows.Count != 0)
            {
                ok = false;
                if (dt.Rows.Count == 1 &&
                    mKey != null &&
                    new PrimaryKey(dt.Rows[0], PrimaryKey.EOwner.eUnknown) == mKey)
                {
                    ok = true;
                }
            }

            return ok;
        }

		/// <summary>
		/// Returns null when the form can be saved. Otherwise it returns one tab-indented line per
		/// problem; only a missing name is checked.
		/// </summary>
		protected string ValidateForSave()
		{
			string		gripes = "";

			if (tb_Name.Text.Length == 0)
				gripes += "\t- " + ClientLocalization.s_NameRequired + "\n";

			if (gripes.Length == 0)
				return null;

			return gripes;
		}

		/// <summary>
		/// Shows the collected problems and stops, or else saves and closes the form.
		/// </summary>
		protected void StartSave()
		{
			string	gripes = ValidateForSave();
			if (gripes != null)
			{
				string s = ClientLocalization.s_SaveErrorFields + ":\n\n" + gripes;
				MessageBox.Show(this, s, ClientLocalization.s_SaveErrorFieldsTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			Save(true);
		}


		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout. Text, sizes and positions come from the resource file, and event
		/// handlers are wired here. Save is the accept button and Cancel the cancel button. The
		/// four cb_Show items must stay in the order pending, active, holding, inactive, matching
		/// the status switches. The cb_Type item index is stored as Type and cast to Client.EType.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditClient));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.lv_Contacts_Locs = new System.Windows.Forms.TreeView();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.label8 = new System.Windows.Forms.Label();
            this.lv_Contacts_Phones = new System.Windows.Forms.ListView();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label9 = new System.Windows.Forms.Label();
            this.lv_Contacts_Addrs = new System.Windows.Forms.ListView();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader16 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader17 = new System.Windows.Forms.ColumnHeader();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label10 = new System.Windows.Forms.Label();
            this.lv_Contacts_Emails = new System.Windows.Forms.ListView();
            this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader15 = new System.Windows.Forms.ColumnHeader();
            this.il_Contacts = new System.Windows.Forms.ImageList(this.components);
            this.c_ShowAllContacts = new System.Windows.Forms.CheckBox();
            this.lv_Contacts = new System.Windows.Forms.ListView();
            this.columnHeader18 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.b_AddContact = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tp_General = new System.Windows.Forms.TabPage();
            this.b_Assign = new System.Windows.Forms.Button();
            this.cb_Type = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.t_Prefix = new System.Windows.Forms.TextBox();
            this.t_BillingID = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cb_Division = new System.Windows.Forms.ComboBox();
            this.cb_Show = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_Name = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_Comments = new System.Windows.Forms.TextBox();
            this.tp_Contacts = new System.Windows.Forms.TabPage();
            this.tp_Equipment = new System.Windows.Forms.TabPage();
            this.lv_Equipment = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.b_EqCheckOut = new System.Windows.Forms.Button();
            this.b_EqCheckIn = new System.Windows.Forms.Button();
            this.tp_Proposals = new System.Windows.Forms.TabPage();
            this.lv_Proposals = new System.Windows.Forms.ListView();
            this.ch_Icon = new System.Windows.Forms.ColumnHeader();
            this.ch_PropStart = new System.Windows.Forms.ColumnHeader();
            this.ch_PropEnd = new System.Windows.Forms.ColumnHeader();
            this.ch_PropName = new System.Windows.Forms.ColumnHeader();
            this.ch_PropStatus = new System.Windows.Forms.ColumnHeader();
            this.ch_PropDue = new System.Windows.Forms.ColumnHeader();
            this.ch_PropExp = new System.Windows.Forms.ColumnHeader();
            this.ch_PropRep = new System.Windows.Forms.ColumnHeader();
            this.il_Proposals = new System.Windows.Forms.ImageList(this.components);
            this.b_EditProposal = new System.Windows.Forms.Button();
            this.b_AddProposal = new System.Windows.Forms.Button();
            this.tp_Contracts = new System.Windows.Forms.TabPage();
            this.b_EditContract = new System.Windows.Forms.Button();
            this.lv_Contracts = new System.Windows.Forms.ListView();
            this.ch_Start = new System.Windows.Forms.ColumnHeader();
            this.ch_End = new System.Windows.Forms.ColumnHeader();
            this.ch_Name = new System.Windows.Forms.ColumnHeader();
            this.ch_Status = new System.Windows.Forms.ColumnHeader();
            this.ch_BillingID = new System.Windows.Forms.ColumnHeader();
            this.ch_ContractType = new System.Windows.Forms.ColumnHeader();
            this.ch_Division = new System.Windows.Forms.ColumnHeader();
            this.ch_ContactDescr = new System.Windows.Forms.ColumnHeader();
            this.b_AddContract = new System.Windows.Forms.Button();
            this.tp_History = new System.Windows.Forms.TabPage();
            this.b_HistAddComment = new System.Windows.Forms.Button();
            this.lv_History = new System.Windows.Forms.ListView();
            this.ch_Date = new System.Windows.Forms.ColumnHeader();
            this.ch_Event = new System.Windows.Forms.ColumnHeader();
            this.ch_Comment = new System.Windows.Forms.ColumnHeader();
            this.ch_User = new System.Windows.Forms.ColumnHeader();
            this.il_General = new System.Windows.Forms.ImageList(this.components);
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.clientsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.checkinEquipmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkoutEquipmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.qualityControlEmailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_Docs = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_NotePad = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Checklist = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tp_General.SuspendLayout();
            this.tp_Contacts.SuspendLayout();
            this.tp_Equipment.SuspendLayout();
            this.tp_Proposals.SuspendLayout();
            this.tp_Contracts.SuspendLayout();
            this.tp_History.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.c_ShowAllContacts);
            this.splitContainer1.Panel2.Controls.Add(this.lv_Contacts);
            this.splitContainer1.Panel2.Controls.Add(this.b_AddContact);
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.lv_Contacts_Locs);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.tabControl2);
            // 
            // lv_Contacts_Locs
            // 
            resources.ApplyResources(this.lv_Contacts_Locs, "lv_Contacts_Locs");
            this.lv_Contacts_Locs.HideSelection = false;
            this.lv_Contacts_Locs.Name = "lv_Contacts_Locs";
            this.lv_Contacts_Locs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.lv_Contacts_Locs_AfterSelect);
            // 
            // tabControl2
            // 
            resources.ApplyResources(this.tabControl2, "tabControl2");
            this.tabControl2.Controls.Add(this.tabPage1);
            this.tabControl2.Controls.Add(this.tabPage2);
            this.tabControl2.Controls.Add(this.tabPage3);
            this.tabControl2.ImageList = this.il_Contacts;
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label8);
            this.tabPage1.Controls.Add(this.lv_Contacts_Phones);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // lv_Contacts_Phones
            // 
            resources.ApplyResources(this.lv_Contacts_Phones, "lv_Contacts_Phones");
            this.lv_Contacts_Phones.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader8,
            this.columnHeader9,
            this.columnHeader10});
            this.lv_Contacts_Phones.FullRowSelect = true;
            this.lv_Contacts_Phones.Name = "lv_Contacts_Phones";
            this.lv_Contacts_Phones.UseCompatibleStateImageBehavior = false;
            this.lv_Contacts_Phones.View = System.Windows.Forms.View.Details;
            this.lv_Contacts_Phones.DoubleClick += new System.EventHandler(this.lv_Contacts_Phones_DoubleClick);
            // 
            // columnHeader8
            // 
            resources.ApplyResources(this.columnHeader8, "columnHeader8");
            // 
            // columnHeader9
            // 
            resources.ApplyResources(this.columnHeader9, "columnHeader9");
            // 
            // columnHeader10
            // 
            resources.ApplyResources(this.columnHeader10, "columnHeader10");
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.label9);
            this.tabPage2.Controls.Add(this.lv_Contacts_Addrs);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // lv_Contacts_Addrs
            // 
            resources.ApplyResources(this.lv_Contacts_Addrs, "lv_Contacts_Addrs");
            this.lv_Contacts_Addrs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader11,
            this.columnHeader12,
            this.columnHeader13,
            this.columnHeader16,
            this.columnHeader17});
            this.lv_Contacts_Addrs.FullRowSelect = true;
            this.lv_Contacts_Addrs.Name = "lv_Contacts_Addrs";
            this.lv_Contacts_Addrs.UseCompatibleStateImageBehavior = false;
            this.lv_Contacts_Addrs.View = System.Windows.Forms.View.Details;
            this.lv_Contacts_Addrs.DoubleClick += new System.EventHandler(this.lv_Contacts_Addrs_DoubleClick);
            // 
            // columnHeader11
            // 
            resources.ApplyResources(this.columnHeader11, "columnHeader11");
            // 
            // columnHeader12
            // 
            resources.ApplyResources(this.columnHeader12, "columnHeader12");
            // 
            // columnHeader13
            // 
            resources.ApplyResources(this.columnHeader13, "columnHeader13");
            // 
            // columnHeader16
            // 
            resources.ApplyResources(this.columnHeader16, "columnHeader16");
            // 
            // columnHeader17
            // 
            resources.ApplyResources(this.columnHeader17, "columnHeader17");
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.label10);
            this.tabPage3.Controls.Add(this.lv_Contacts_Emails);
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // lv_Contacts_Emails
            // 
            resources.ApplyResources(this.lv_Contacts_Emails, "lv_Contacts_Emails");
            this.lv_Contacts_Emails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader14,
            this.columnHeader15});
            this.lv_Contacts_Emails.FullRowSelect = true;
            this.lv_Contacts_Emails.Name = "lv_Contacts_Emails";
            this.lv_Contacts_Emails.UseCompatibleStateImageBehavior = false;
            this.lv_Contacts_Emails.View = System.Windows.Forms.View.Details;
            this.lv_Contacts_Emails.DoubleClick += new System.EventHandler(this.lv_Contacts_Emails_DoubleClick);
            // 
            // columnHeader14
            // 
            resources.ApplyResources(this.columnHeader14, "columnHeader14");
            // 
            // columnHeader15
            // 
            resources.ApplyResources(this.columnHeader15, "columnHeader15");
            // 
            // il_Contacts
            // 
            this.il_Contacts.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Contacts.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Contacts.ImageStream")));
            this.il_Contacts.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Contacts.Images.SetKeyName(0, "call.png");
            this.il_Contacts.Images.SetKeyName(1, "home.png");
            this.il_Contacts.Images.SetKeyName(2, "mail.png");
            this.il_Contacts.Images.SetKeyName(3, "addcontact.png");
            this.il_Contacts.Images.SetKeyName(4, "arrow.png");
            this.il_Contacts.Images.SetKeyName(5, "back.png");
            // 
            // c_ShowAllContacts
            // 
            resources.ApplyResources(this.c_ShowAllContacts, "c_ShowAllContacts");
            this.c_ShowAllContacts.Name = "c_ShowAllContacts";
            this.c_ShowAllContacts.UseVisualStyleBackColor = true;
            this.c_ShowAllContacts.CheckedChanged += new System.EventHandler(this.c_ShowAllContacts_CheckedChanged);
            // 
            // lv_Contacts
            // 
            resources.ApplyResources(this.lv_Contacts, "lv_Contacts");
            this.lv_Contacts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader18,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader7});
            this.lv_Contacts.FullRowSelect = true;
            this.lv_Contacts.Name = "lv_Contacts";
            this.lv_Contacts.SmallImageList = this.il_Contacts;
            this.lv_Contacts.UseCompatibleStateImageBehavior = false;
            this.lv_Contacts.View = System.Windows.Forms.View.Details;
            this.lv_Contacts.SelectedIndexChanged += new System.EventHandler(this.lv_Contacts_SelectedIndexChanged);
            this.lv_Contacts.DoubleClick += new System.EventHandler(this.lv_Contacts_DoubleClick);
            // 
            // columnHeader18
            // 
            resources.ApplyResources(this.columnHeader18, "columnHeader18");
            // 
            // columnHeader5
            // 
            resources.ApplyResources(this.columnHeader5, "columnHeader5");
            // 
            // columnHeader6
            // 
            resources.ApplyResources(this.columnHeader6, "columnHeader6");
            // 
            // columnHeader7
            // 
            resources.ApplyResources(this.columnHeader7, "columnHeader7");
            // 
            // b_AddContact
            // 
            resources.ApplyResources(this.b_AddContact, "b_AddContact");
            this.b_AddContact.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_AddContact.ImageList = this.il_Contacts;
            this.b_AddContact.Name = "b_AddContact";
            this.b_AddContact.Click += new System.EventHandler(this.b_AddContact_Click);
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tp_General);
            this.tabControl1.Controls.Add(this.tp_Contacts);
            this.tabControl1.Controls.Add(this.tp_Equipment);
            this.tabControl1.Controls.Add(this.tp_Proposals);
            this.tabControl1.Controls.Add(this.tp_Contracts);
            this.tabControl1.Controls.Add(this.tp_History);
            this.tabControl1.ImageList = this.il_General;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tp_General
            // 
            this.tp_General.Controls.Add(this.b_Assign);
            this.tp_General.Controls.Add(this.cb_Type);
            this.tp_General.Controls.Add(this.label7);
            this.tp_General.Controls.Add(this.t_Prefix);
            this.tp_General.Controls.Add(this.t_BillingID);
            this.tp_General.Controls.Add(this.label6);
            this.tp_General.Controls.Add(this.label5);
            this.tp_General.Controls.Add(this.label4);
            this.tp_General.Controls.Add(this.cb_Division);
            this.tp_General.Controls.Add(this.cb_Show);
            this.tp_General.Controls.Add(this.label2);
            this.tp_General.Controls.Add(this.label3);
            this.tp_General.Controls.Add(this.tb_Name);
            this.tp_General.Controls.Add(this.label1);
            this.tp_General.Controls.Add(this.tb_Comments);
            resources.ApplyResources(this.tp_General, "tp_General");
            this.tp_General.Name = "tp_General";
            // 
            // b_Assign
            // 
            resources.ApplyResources(this.b_Assign, "b_Assign");
            this.b_Assign.Name = "b_Assign";
            this.b_Assign.UseVisualStyleBackColor = true;
            this.b_Assign.Click += new System.EventHandler(this.b_Assign_Click);
            // 
            // cb_Type
            // 
            this.cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Type.Items.AddRange(new object[] {
            resources.GetString("cb_Type.Items"),
            resources.GetString("cb_Type.Items1"),
            resources.GetString("cb_Type.Items2"),
            resources.GetString("cb_Type.Items3"),
            resources.GetString("cb_Type.Items4")});
            resources.ApplyResources(this.cb_Type, "cb_Type");
            this.cb_Type.Name = "cb_Type";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // t_Prefix
            // 
            resources.ApplyResources(this.t_Prefix, "t_Prefix");
            this.t_Prefix.Name = "t_Prefix";
            // 
            // t_BillingID
            // 
            resources.ApplyResources(this.t_BillingID, "t_BillingID");
            this.t_BillingID.Name = "t_BillingID";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cb_Division
            // 
            this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_Division, "cb_Division");
            this.cb_Division.Name = "cb_Division";
            // 
            // cb_Show
            // 
            this.cb_Show.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Show.Items.AddRange(new object[] {
            resources.GetString("cb_Show.Items"),
            resources.GetString("cb_Show.Items1"),
            resources.GetString("cb_Show.Items2"),
            resources.GetString("cb_Show.Items3")});
            resources.ApplyResources(this.cb_Show, "cb_Show");
            this.cb_Show.Name = "cb_Show";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tb_Name
            // 
            resources.ApplyResources(this.tb_Name, "tb_Name");
            this.tb_Name.Name = "tb_Name";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tb_Comments
            // 
            this.tb_Comments.AcceptsReturn = true;
            this.tb_Comments.AcceptsTab = true;
            resources.ApplyResources(this.tb_Comments, "tb_Comments");
            this.tb_Comments.Name = "tb_Comments";
            // 
            // tp_Contacts
            // 
            this.tp_Contacts.Controls.Add(this.splitContainer1);
            resources.ApplyResources(this.tp_Contacts, "tp_Contacts");
            this.tp_Contacts.Name = "tp_Contacts";
            // 
            // tp_Equipment
            // 
            this.tp_Equipment.Controls.Add(this.lv_Equipment);
            this.tp_Equipment.Controls.Add(this.b_EqCheckOut);
            this.tp_Equipment.Controls.Add(this.b_EqCheckIn);
            resources.ApplyResources(this.tp_Equipment, "tp_Equipment");
            this.tp_Equipment.Name = "tp_Equipment";
            // 
            // lv_Equipment
            // 
            resources.ApplyResources(this.lv_Equipment, "lv_Equipment");
            this.lv_Equipment.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.lv_Equipment.Name = "lv_Equipment";
            this.lv_Equipment.UseCompatibleStateImageBehavior = false;
            this.lv_Equipment.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // b_EqCheckOut
            // 
            resources.ApplyResources(this.b_EqCheckOut, "b_EqCheckOut");
            this.b_EqCheckOut.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_EqCheckOut.Name = "b_EqCheckOut";
            this.b_EqCheckOut.Click += new System.EventHandler(this.b_EqCheckOut_Click);
            // 
            // b_EqCheckIn
            // 
            resources.ApplyResources(this.b_EqCheckIn, "b_EqCheckIn");
            this.b_EqCheckIn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_EqCheckIn.Name = "b_EqCheckIn";
            this.b_EqCheckIn.Click += new System.EventHandler(this.b_EqCheckIn_Click);
            // 
            // tp_Proposals
            // 
            this.tp_Proposals.Controls.Add(this.lv_Proposals);
            this.tp_Proposals.Controls.Add(this.b_EditProposal);
            this.tp_Proposals.Controls.Add(this.b_AddProposal);
            resources.ApplyResources(this.tp_Proposals, "tp_Proposals");
            this.tp_Proposals.Name = "tp_Proposals";
            // 
            // lv_Proposals
            // 
            resources.ApplyResources(this.lv_Proposals, "lv_Proposals");
            this.lv_Proposals.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Icon,
            this.ch_PropStart,
            this.ch_PropEnd,
            this.ch_PropName,
            this.ch_PropStatus,
            this.ch_PropDue,
            this.ch_PropExp,
            this.ch_PropRep});
            this.lv_Proposals.FullRowSelect = true;
            this.lv_Proposals.Name = "lv_Proposals";
            this.lv_Proposals.SmallImageList = this.il_Proposals;
            this.lv_Proposals.UseCompatibleStateImageBehavior = false;
            this.lv_Proposals.View = System.Windows.Forms.View.Details;
            this.lv_Proposals.DoubleClick += new System.EventHandler(this.lv_Proposals_DoubleClick);
            // 
            // ch_Icon
            // 
            resources.ApplyResources(this.ch_Icon, "ch_Icon");
            // 
            // ch_PropStart
            // 
            resources.ApplyResources(this.ch_PropStart, "ch_PropStart");
            // 
            // ch_PropEnd
            // 
            resources.ApplyResources(this.ch_PropEnd, "ch_PropEnd");
            // 
            // ch_PropName
            // 
            resources.ApplyResources(this.ch_PropName, "ch_PropName");
            // 
            // ch_PropStatus
            // 
            resources.ApplyResources(this.ch_PropStatus, "ch_PropStatus");
            // 
            // ch_PropDue
            // 
            resources.ApplyResources(this.ch_PropDue, "ch_PropDue");
            // 
            // ch_PropExp
            // 
            resources.ApplyResources(this.ch_PropExp, "ch_PropExp");
            // 
            // ch_PropRep
            // 
            resources.ApplyResources(this.ch_PropRep, "ch_PropRep");
            // 
            // il_Proposals
            // 
            this.il_Proposals.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Proposals.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Proposals.ImageStream")));
            this.il_Proposals.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Proposals.Images.SetKeyName(0, "proposal.png");
            this.il_Proposals.Images.SetKeyName(1, "arrow.png");
            // 
            // b_EditProposal
            // 
            resources.ApplyResources(this.b_EditProposal, "b_EditProposal");
            this.b_EditProposal.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_EditProposal.Name = "b_EditProposal";
            this.b_EditProposal.Click += new System.EventHandler(this.b_EditProposal_Click);
            // 
            // b_AddProposal
            // 
            resources.ApplyResources(this.b_AddProposal, "b_AddProposal");
            this.b_AddProposal.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_AddProposal.Name = "b_AddProposal";
            this.b_AddProposal.Click += new System.EventHandler(this.b_AddProposal_Click);
            // 
            // tp_Contracts
            // 
            this.tp_Contracts.Controls.Add(this.b_EditContract);
            this.tp_Contracts.Controls.Add(this.lv_Contracts);
            this.tp_Contracts.Controls.Add(this.b_AddContract);
            resources.ApplyResources(this.tp_Contracts, "tp_Contracts");
            this.tp_Contracts.Name = "tp_Contracts";
            // 
            // b_EditContract
            // 
            resources.ApplyResources(this.b_EditContract, "b_EditContract");
            this.b_EditContract.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_EditContract.Name = "b_EditContract";
            this.b_EditContract.Click += new System.EventHandler(this.b_EditContract_Click);
            // 
            // lv_Contracts
            // 
            resources.ApplyResources(this.lv_Contracts, "lv_Contracts");
            this.lv_Contracts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Start,
            this.ch_End,
            this.ch_Name,
            this.ch_Status,
            this.ch_BillingID,
            this.ch_ContractType,
            this.ch_Division,
            this.ch_ContactDescr});
            this.lv_Contracts.FullRowSelect = true;
            this.lv_Contracts.Name = "lv_Contracts";
            this.lv_Contracts.UseCompatibleStateImageBehavior = false;
            this.lv_Contracts.View = System.Windows.Forms.View.Details;
            this.lv_Contracts.DoubleClick += new System.EventHandler(this.lv_Contracts_DoubleClick);
            // 
            // ch_Start
            // 
            resources.ApplyResources(this.ch_Start, "ch_Start");
            // 
            // ch_End
            // 
            resources.ApplyResources(this.ch_End, "ch_End");
            // 
            // ch_Name
            // 
            resources.ApplyResources(this.ch_Name, "ch_Name");
            // 
            // ch_Status
            // 
            resources.ApplyResources(this.ch_Status, "ch_Status");
            // 
            // ch_BillingID
            // 
            resources.ApplyResources(this.ch_BillingID, "ch_BillingID");
            // 
            // ch_ContractType
            // 
            resources.ApplyResources(this.ch_ContractType, "ch_ContractType");
            // 
            // ch_Division
            // 
            resources.ApplyResources(this.ch_Division, "ch_Division");
            // 
            // ch_ContactDescr
            // 
            resources.ApplyResources(this.ch_ContactDescr, "ch_ContactDescr");
            // 
            // b_AddContract
            // 
            resources.ApplyResources(this.b_AddContract, "b_AddContract");
            this.b_AddContract.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_AddContract.Name = "b_AddContract";
            this.b_AddContract.Click += new System.EventHandler(this.b_AddContract_Click);
            // 
            // tp_History
            // 
            this.tp_History.Controls.Add(this.b_HistAddComment);
            this.tp_History.Controls.Add(this.lv_History);
            resources.ApplyResources(this.tp_History, "tp_History");
            this.tp_History.Name = "tp_History";
            // 
            // b_HistAddComment
            // 
            resources.ApplyResources(this.b_HistAddComment, "b_HistAddComment");
            this.b_HistAddComment.Name = "b_HistAddComment";
            this.b_HistAddComment.Click += new System.EventHandler(this.b_HistAddComment_Click);
            // 
            // lv_History
            // 
            resources.ApplyResources(this.lv_History, "lv_History");
            this.lv_History.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Date,
            this.ch_Event,
            this.ch_Comment,
            this.ch_User});
            this.lv_History.FullRowSelect = true;
            this.lv_History.GridLines = true;
            this.lv_History.Name = "lv_History";
            this.lv_History.UseCompatibleStateImageBehavior = false;
            this.lv_History.View = System.Windows.Forms.View.Details;
            this.lv_History.DoubleClick += new System.EventHandler(this.lv_History_DoubleClick);
            // 
            // ch_Date
            // 
            resources.ApplyResources(this.ch_Date, "ch_Date");
            // 
            // ch_Event
            // 
            resources.ApplyResources(this.ch_Event, "ch_Event");
            // 
            // ch_Comment
            // 
            resources.ApplyResources(this.ch_Comment, "ch_Comment");
            // 
            // ch_User
            // 
            resources.ApplyResources(this.ch_User, "ch_User");
            // 
            // il_General
            // 
            this.il_General.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_General.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_General.ImageStream")));
            this.il_General.TransparentColor = System.Drawing.Color.Transparent;
            this.il_General.Images.SetKeyName(0, "client.png");
            this.il_General.Images.SetKeyName(1, "contact.png");
            this.il_General.Images.SetKeyName(2, "fuel-pump-th.png");
            this.il_General.Images.SetKeyName(3, "proposal.png");
            this.il_General.Images.SetKeyName(4, "seal.png");
            this.il_General.Images.SetKeyName(5, "task.png");
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clientsToolStripMenuItem});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // clientsToolStripMenuItem
            // 
            this.clientsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.checkinEquipmentToolStripMenuItem,
            this.checkoutEquipmentToolStripMenuItem,
            this.toolStripSeparator2,
            this.qualityControlEmailsToolStripMenuItem,
            this.toolStripMenuItem1,
            this.mi_Docs,
            this.mi_NotePad,
            this.mi_Checklist});
            this.clientsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Append;
            this.clientsToolStripMenuItem.Name = "clientsToolStripMenuItem";
            resources.ApplyResources(this.clientsToolStripMenuItem, "clientsToolStripMenuItem");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // checkinEquipmentToolStripMenuItem
            // 
            this.checkinEquipmentToolStripMenuItem.Name = "checkinEquipmentToolStripMenuItem";
            resources.ApplyResources(this.checkinEquipmentToolStripMenuItem, "checkinEquipmentToolStripMenuItem");
            this.checkinEquipmentToolStripMenuItem.Click += new System.EventHandler(this.mi_EqCheckIn_Click);
            // 
            // checkoutEquipmentToolStripMenuItem
            // 
            this.checkoutEquipmentToolStripMenuItem.Name = "checkoutEquipmentToolStripMenuItem";
            resources.ApplyResources(this.checkoutEquipmentToolStripMenuItem, "checkoutEquipmentToolStripMenuItem");
            this.checkoutEquipmentToolStripMenuItem.Click += new System.EventHandler(this.mi_EqCheckOut_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // qualityControlEmailsToolStripMenuItem
            // 
            this.qualityControlEmailsToolStripMenuItem.Name = "qualityControlEmailsToolStripMenuItem";
            resources.ApplyResources(this.qualityControlEmailsToolStripMenuItem, "qualityControlEmailsToolStripMenuItem");
            this.qualityControlEmailsToolStripMenuItem.Click += new System.EventHandler(this.mi_QCEmailer_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // mi_Docs
            // 
            this.mi_Docs.Name = "mi_Docs";
            resources.ApplyResources(this.mi_Docs, "mi_Docs");
            this.mi_Docs.Click += new System.EventHandler(this.mi_Docs_Click);
            // 
            // mi_NotePad
            // 
            this.mi_NotePad.Name = "mi_NotePad";
            resources.ApplyResources(this.mi_NotePad, "mi_NotePad");
            this.mi_NotePad.Click += new System.EventHandler(this.mi_NotePad_Click);
            // 
            // mi_Checklist
            // 
            this.mi_Checklist.Name = "mi_Checklist";
            resources.ApplyResources(this.mi_Checklist, "mi_Checklist");
            this.mi_Checklist.Click += new System.EventHandler(this.mi_Checklist_Click);
            // 
            // EditClient
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "EditClient";
            this.ShowInTaskbar = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.EditClient_Closing);
            this.Closed += new System.EventHandler(this.EditClient_Closed);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.tabControl2.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tp_General.ResumeLayout(false);
            this.tp_General.PerformLayout();
            this.tp_Contacts.ResumeLayout(false);
            this.tp_Equipment.ResumeLayout(false);
            this.tp_Proposals.ResumeLayout(false);
            this.tp_Contracts.ResumeLayout(false);
            this.tp_History.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        #endregion


		#region EVENT HANDLING

		/// <summary>
		/// Closes without saving. mCancel makes the closing prompt return at once.
		/// EditClient_Closed removes the window again, which does nothing once it is already gone
		/// from the ArrayList.
		/// </summary>
		private void b_Cancel_Click(object sender, EventArgs e)
		{
			mCancel = true;

			//remove it since its already being killed, no need to wait for garbage collection.... 
			mWindows.Remove(this); 

			Close();
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			StartSave();
		}

		/// <summary>
		/// Asks before closing a dirty form unless Cancel was pressed. No keeps the close and drops
		/// the edits; Cancel keeps the form open. Yes starts a save and cancels this close;
		/// StartSave's Save(true) then closes again, now with mDirty cleared. If validation fails,
		/// the form stays open with its edits.
		/// </summary>
		private void EditClient_Closing(object sender, CancelEventArgs e)
		{
			if (mCancel || ! Dirty)
				return;

			DialogResult dr = MessageBox.Show(this,
					ClientLocalization.s_SaveClient,
					ClientLocalization.s_SaveClientTitle,
					MessageBoxButtons.YesNoCancel,
					MessageBoxIcon.Question);

			if (dr == DialogResult.Cancel)
			{
				e.Cancel = true;
				return;
			}

			if (dr == DialogResult.Yes)
			{
				StartSave();
				e.Cancel = true;
			}
		}

		private void EditClient_Closed(object sender, EventArgs e)
		{
			mWindows.Remove(this);
		}

		/// <summary>
		/// Saves a new client first so the contact has an owner. The contact is attached to the
		/// selected tree node's kind and key, or to the client when nothing is selected. The list
		/// reloads unless the dialog is cancelled.
		/// </summary>
		private void b_AddContact_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
                if (!Save(false))
                    return;
			}

            PrimaryKey loc = mKey;
            PrimaryKey.EOwner type = PrimaryKey.EOwner.eClient;
            if (lv_Contacts_Locs.SelectedNode != null)
            {
                PKTreeNode node = (PKTreeNode)lv_Contacts_Locs.SelectedNode;
                type = ContactType(node);
                loc = node.Key;
            }

			EditContact nc = new EditContact(mConnMgr, type, loc);

			if (nc.ShowDialog(this) == DialogResult.Cancel)
				return;

			LoadContacts();
		}

		private void mi_AddContract_Click(object sender, EventArgs e)
		{
			DoAddContract();
		}

		private void mi_AddProposal_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Menu version of check-in. It saves a new client first, and on OK reloads both equipment
		/// and history because a check-in also writes history.
		/// </summary>
		private void mi_EqCheckIn_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
    			if (! Save(false))
					return;
			}

			CheckIn_Equipment frm = new CheckIn_Equipment(mConnMgr, PrimaryKey.EOwner.eClient, mKey);
			if (frm.ShowDialog() == DialogResult.OK)
			{
				LoadEquipment();
				LoadHistory();
			}
		}

		/// <summary>
		/// Same flow as check-in, for checkout.
		/// </summary>
		private void mi_EqCheckOut_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
    			if (! Save(false))
					return;
			}

			CheckOut_Equipment frm = new CheckOut_Equipment(mConnMgr, PrimaryKey.EOwner.eClient, mKey);
			if (frm.ShowDialog() == DialogResult.OK)
			{
				LoadEquipment();
				LoadHistory();
			}
		}

		/// <summary>
		/// Button version of check-in. It does not save first; these buttons are enabled by
		/// LoadEquipment, which only runs for a loaded client.
		/// </summary>
		private void b_EqCheckIn_Click(object sender, EventArgs e)
		{
			CheckIn_Equipment frm = new CheckIn_Equipment(mConnMgr, PrimaryKey.EOwner.eClient, mKey);
			if (frm.ShowDialog() == DialogResult.OK)
			{
				LoadEquipment();
				LoadHistory();
			}
		}

		private void b_EqCheckOut_Click(object sender, EventArgs e)
		{
			CheckOut_Equipment frm = new CheckOut_Equipment(mConnMgr, PrimaryKey.EOwner.eClient, mKey);
			if (frm.ShowDialog() == DialogResult.OK)
			{
				LoadEquipment();
				LoadHistory();
			}
		}

        /// <summary>
        /// Called with a contract window's current values. A row with the same key has columns 0 to
        /// 6 rewritten and its color reset. A start date with a year before 1900 is shown blank.
        /// </summary>
        public void Update(GeneralContract inContractWindow)
        {
            foreach (PKListItem existing in lv_Contracts.Items)
            {
                if (existing.Key == inContractWindow.ContractKey)
                {
                    if (!inContractWindow.ContractStart.HasValue
                            ||(inContractWindow.ContractStart.Value.Year < 1900))
                    {
                        existing.SubItems[0].Text = "";
                    }
                    else
                    {
                        existing.SubItems[0].Text =
                            inContractWindow.ContractStart.Value.ToShortDateString();
                    }

                    if (!inContractWindow.ContractEnd.HasValue)
                    {
                        existing.SubItems[1].Text = "";
                    }
                    else
                    {
                        existing.SubItems[1].Text =
                            inContractWindow.ContractEnd.Value.ToShortDateString();
                    }

                    existing.SubItems[2].Text = inContractWindow.ContractName;
                    existing.SubItems[3].Text =
                            Contract.Status(inContractWindow.ContractStatus);
                    existing.SubItems[4].Text = inContractWindow.BillingNum;
                    existing.SubItems[5].Text =
                            Contract.ContractType(inContractWindow.ContractType);
                    existing.SubItems[6].Text = inContractWindow.DivisionName;

                    // Unlike the initial load, the existing row's color is set for every status,
                    // so a contract that leaves pending or completed returns to black.
                    switch (inContractWindow.ContractStatus)
                    {
                        case Contract.EStatus.ePending:
                            existing.ForeColor = Color.Green;
                            break;
                        case Contract.EStatus.eCompleted:
                            existing.ForeColor = Color.Gray;
                            break;
                        case Contract.EStatus.eTerminated:
                            existing.ForeColor = Color.Gray;
                            break;
                        default:
                            existing.ForeColor = Color.Black;
                            break;
                    }
                    return;
                }
            }

			// No existing contract, so add it
			string startTime = (!inContractWindow.ContractStart.HasValue)?
				"" :
				inContractWindow.ContractStart.Value.ToShortDateString();

			string endTime = (!inContractWindow.ContractEnd.HasValue)?
				"" :
				inContractWindow.ContractEnd.Value.ToShortDateString();

            string[] items = new string[]{
                startTime,
                endTime,
                inContractWindow.ContractName,
                Contract.Status(inContractWindow.ContractStatus),
                inContractWindow.BillingNum,
                Contract.ContractType(inContractWindow.ContractType),
                inContractWindow.DivisionName};
			PKListItem lvi = new PKListItem(inContractWindow.ContractKey, items);

			switch (inContractWindow.ContractStatus)
			{
			case Contract.EStatus.eCompleted:
				lvi.ForeColor = Color.Gray;
				break;
			case Contract.EStatus.eTerminated:
				lvi.ForeColor = Color.Gray;
				break;
			default:
				break;
			}

			lv_Contracts.Items.Add(lvi);

			// Change the locations.
			LoadContactsOptions();
		}

        /// <summary>
        /// Saves a new client, then asks for the contract type. A contract based on an existing one
        /// is cloned and, if the clone is not cancelled, added to the list through Update.
        /// Otherwise a new contract form opens under the same MDI parent.
        /// </summary>
        protected void DoAddContract()
		{
			if (mKey == null)
			{
    			if (! Save(false))
					return;
			}

			NewContractType nct = new NewContractType(mConnMgr, mKey);
			if (nct.ShowDialog(this) == DialogResult.Cancel)
				return;

			if (mKey == null)
			{
				if (!Save(false))
					return;
			}

            GeneralContract win;

            if (nct.IsBasedOn)
            {
                win = GeneralContract.CloneContract(mConnMgr,
					nct.BasedOn,
                    MdiParent);

                if (win != null)        // May have been cancelled
                {
                    Update(win);
                    return;
                }
            }
            else
            {
                win = GeneralContract.NewContractForm(mConnMgr,
						mKey,
						nct.ContractType,
                        MdiParent);
            }
		}


        private void b_AddContract_Click(object sender, EventArgs e)
		{
            DoAddContract();
		}

        /// <summary>
        /// Opens the selected contract in its own form under this window's MDI parent. Nothing
        /// happens when no row is selected.
        /// </summary>
        protected void DoEditContract()
        {
			if (lv_Contracts.SelectedItems.Count == 0)
				return;

			PKListItem lvi = (PKListItem) lv_Contracts.SelectedItems[0];

            GeneralContract.OpenContractForm(mConnMgr, lvi.Key, MdiParent);
        }

		private void b_EditContract_Click(object sender, EventArgs e)
		{
			DoEditContract();
		}

		private void lv_Contracts_DoubleClick(object sender, EventArgs e)
		{
            DoEditContract();
		}

		private void mi_IncidentReports_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Needs a stored client, so a new one is saved first; the dialog is modal.
		/// </summary>
		private void mi_BadgeAuthorizations_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
    			if (! Save(false))
					return;
			}

			BadgeAuthorizations win = new BadgeAuthorizations(
					mConnMgr,
					mKey);
			win.ShowDialog(this);
		}

		/// <summary>
		/// Saves a new client first, then opens the QC selection dialog for it modally.
		/// </summary>
		private void mi_QCEmailer_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
    			if (! Save(false))
					return;
			}

			QCSelection win = new QCSelection(
					mConnMgr,
					mKey);
			win.ShowDialog(this);
		}

		/// <summary>
		/// Saves a new client first. The documents window is opened modeless, owned by this form.
		/// </summary>
		private void mi_Docs_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
    			if (! Save(false))
					return;
			}

			new Documents(
					mConnMgr,
					PrimaryKey.EOwner.eClient,
					mKey).Show(this);
		}

		/// <summary>
		/// For a new client, a failed validation just returns without a message; otherwise the
		/// client is saved first. A cancelled or empty comment is discarded. An accepted comment is
		/// written to client history, the history list is reloaded, and the comment is also saved
		/// as an ActionSys event for this client.
		/// </summary>
		private void b_HistAddComment_Click(object sender, EventArgs e)
		{
			if (mKey == null)
			{
				if (ValidateForSave() != null)
					return;

				if (! Save(false))
					return;
			}

			GetComment gc = new GetComment(
					GetComment.EButtonStyle.eOKCancel,
					"Add Comment", null, null, null);
			if (gc.ShowDialog(this) == DialogResult.Cancel)
				return;

			if (gc.Comment.Length == 0)
				return;

			Client.AddHistoryEntry(mKey, mConnMgr,
					Client.EEvents.eComment,
					"Comment",
					gc.Comment);

			LoadHistory();

			HQ.ActionSys.Event ev = new HQ.ActionSys.Event(
					Client.EEvents.eComment,
					mKey);
			ev.Comments = gc.Comment;
			ev.Save(mConnMgr);
		}

		/// <summary>
		/// Opens the selected history entry by its key in a modal viewer.
		/// </summary>
		private void lv_History_DoubleClick(object sender, EventArgs e)
		{
			if (lv_History.SelectedItems.Count == 0)
				return;

			PKListItem lvi = (PKListItem) lv_History.SelectedItems[0];

			HistoryEntry win = new HistoryEntry(mConnMgr, lvi.Key);
			win.ShowDialog(this);
		}

		private void lv_Proposals_DoubleClick(object sender, EventArgs e)
		{
			DoEditProposal();
		}

		private void b_EditProposal_Click(object sender, EventArgs e)
		{
			DoEditProposal();
		}

		/// <summary>
		/// Requires the view permission and a selection. It reuses an editor already open for that
		/// proposal, and otherwise opens a new one under the same MDI parent.
		/// </summary>
		private void DoEditProposal()
		{
            if (!mConnMgr.Allows(Permissions.kProposal_View))
                return;

			if (lv_Proposals.SelectedItems.Count == 0)
				return;

			PKListItem lvi = (PKListItem) lv_Proposals.SelectedItems[0];

			if (mKey == null)
			{
    			if (! Save(false))
					return;
			}

			EditProposal win = EditProposal.GetWindow(lvi.Key);
			if (win == null)
			{
				win = new EditProposal(mConnMgr, lvi.Key);
				win.MdiParent = this.MdiParent;
			}
			win.Show();
		}

		private void b_AddProposal_Click(object sender, EventArgs e)
		{
			DoAddProposal();
		}

		/// <summary>
		/// Saves a new client first, then needs the create permission. A client type must be chosen
		/// because its combo index is cast to Client.EType for NewProposal. The selected division
		/// is passed as a key.
		/// </summary>
		private void DoAddProposal()
		{
			if (mKey == null)
			{
    			if (! Save(false))
					return;
			}

            if (!mConnMgr.Allows(Permissions.kProposal_Create))
                return;

			if (this.cb_Type.SelectedIndex == -1)
			{
				MessageBox.Show(this, ClientLocalization.s_AddProposalNoClientType,
						ClientLocalization.s_ErrorTitle);
				return;
			}

			NewProposal frm = new NewProposal(mConnMgr,
					(Client.EType)cb_Type.SelectedIndex,
					new PrimaryKey(cb_Division.SelectedValue, PrimaryKey.EOwner.eUnknown));

			if (frm.ShowDialog(this) == DialogResult.Cancel)
				return;

			EditProposal win = new EditProposal(
					mConnMgr,
					mKey,
					frm.ProposalType);
			win.MdiParent = base.MdiParent;
			win.Show();
		}

		/// <summary>
		/// LoadProposals clears and re-queries the list, re-checking the view permission as well.
		/// </summary>
		public void ProposalChanged(PrimaryKey inProposalKey)
		{
			// Here we need to reload the window, call LoadProposals.
			LoadProposals();
		}

		/// <summary>
		/// Accepts a prefix that no client uses, or that only this saved client uses, then sets the
		/// field and marks the form dirty. Two or more users of the prefix, or one user when this
		/// client is unsaved or different, make it fail and leave the field unchanged.
		/// </summary>
		private bool AssignPrefix(string inPrefix)
		{
			// Test for existing prefixes
			string sql = "SELECT PK_Index FROM clients WHERE Prefix=@Prefix";
			Query query = new Query(mConnMgr, sql, "clients", false);
			query.AddInputParameter("@Prefix", inPrefix);
			DataTable dt = query.Run();
			query.Close();
			if (dt.Rows.Count >= 2)
				return false;

			if (dt.Rows.Count == 1)
			{
				if (mKey == null)
					return false;

				if (new PrimaryKey(dt.Rows[0]["PK_Index"],
						PrimaryKey.EOwner.eUnknown) != mKey)
					return false;
			}

			// Okay, valid prefix.  Set it.
			t_Prefix.Text = inPrefix;
            Dirty = true;

			return true;
		}


		/// <summary>
		/// Picks a prefix: first the typed text, cleared when taken; then a three-letter first
		/// word; then initials, padded with digits when short; finally the first three letters or
		/// digits of the name. For example, "Acme Widget Co" tries "AWC", and "Blue Sky" tries BS1
		/// through BS8.
		/// </summary>
		private void b_Assign_Click(object sender, EventArgs e)
		{
			// If they typed something in, then use that.
			if (t_Prefix.Text.Length > 0)
			{
				if (AssignPrefix(t_Prefix.Text))
					return;
				t_Prefix.Text = "";
			}

			string baseName = tb_Name.Text;
			// Names shorter than three characters get no generated prefix.
			if (baseName.Length < 3)
				return;

			// Try three consectutive caps....
			StringBuilder sb = new StringBuilder();

			// Split with no arguments splits on whitespace, so repeated spaces give empty entries,
			// which the loop below skips.
			string[] names = baseName.Split();

			// If the first is already three chars, try that
			if (names[0].Length == 3)
			{
				string pre = names[0].ToUpper();
				bool cleanIt = true;
				foreach (char c in pre)
					if (! char.IsLetter(c))
					{
						cleanIt = false;
						break;
					}
				if (cleanIt && AssignPrefix(pre))
					return;
			}

			// Otherwise, move through char by char, and get a two-letter
			// combinations.  If not unique, then add 1-9.
			if (names.Length >= 2)
			{
				// Collects upper-cased initials of words starting with a letter, stopping at
				// three. A single-word name gets none here.
				foreach (string name in names)
				{
					if (name.Length == 0)
						continue;
					char c = (char) name[0].ToString().ToUpper()[0];
					if (char.IsLetter(c))
					{
						sb.Append(c);
						if (sb.Length == 3)
							break;
					}
				}
			}

			if (sb.Length == 3 && AssignPrefix(sb.ToString()))
				return;

			// So now we've got 1 ($ham); or 2 (Strong Steel) chars.  Append a number to the
			// end to make it 3, and try that.
			if (sb.Length > 0 && sb.Length < 3)
			{
				// if only 1, append from 1-98; after that append from 1-8
				bool doubleDigit = sb.Length == 1;
				// One initial is padded with two digits, 01 to 98, and two initials with one
				// digit, 1 to 8. For example, "Omega 1" gives "O", so O01, O02 and so on are
				// tried.
				for (int i=1; i < (doubleDigit?99:9); ++i)
				{
					string s;
					if (doubleDigit)
						s = String.Format("{0}{1:D2}", sb.ToString(), i);
					else
						s = String.Format("{0}{1}", sb.ToString(), i);
					if (AssignPrefix(s))
						return;
				}
			}

			// OK, doesn't have two consecutive words, one of which is three chars.
			// Last chance, get three consecutive leading chars, no punctuation.
			sb = new StringBuilder();
			// Final fallback: the first three letters or digits of the whole name, skipping
			// punctuation and spaces. For example, "Omega 1" gives "OME". A failure here leaves
			// the prefix empty.
			for (int i=0; i < baseName.Length; ++i)
			{
				char c = (char) baseName[i].ToString().ToUpper()[0];
				if (! char.IsLetter(c) && !char.IsNumber(c))
					continue;
				sb.Append(c);
				if (sb.Length == 3)
					break;
			}

			// See if we got things....
			if (sb.Length == 3)
				AssignPrefix(sb.ToString());
		}

		/// <summary>
		/// Opens the client's notepad with full control, passing mKey as it stands.
		/// </summary>
		private void mi_NotePad_Click(object sender, EventArgs e)
		{
			HQ.Sales.NotePad.GetNotePad(mConnMgr,
                    PrimaryKey.EOwner.eClient,
                    mKey,
                    HQ.Sales.Notes.EPerms.eFullControl,
                    true);
		}

		/// <summary>
		/// Reloads so the Active filter is added to or dropped from both contact queries.
		/// </summary>
		private void c_ShowAllContacts_CheckedChanged(object sender, EventArgs e)
		{
            LoadContacts();
		}

		/// <summary>
		/// Opens the checklist editor for this client modally.
		/// </summary>
		private void mi_Checklist_Click(object sender, EventArgs e)
		{
            ChecklistEditor ced = new ChecklistEditor(mConnMgr,
                    PrimaryKey.EOwner.eClient,
                    mKey);
            ced.ShowDialog(this);
		}
		#endregion

        /// <summary>
        /// Shared by every EditClient. Entries are added in Setup and removed by Cancel and Closed;
        /// GetWindow scans the list.
        /// </summary>
        private static ArrayList mWindows = new ArrayList();

        /// <summary>
        /// Extra data carried on each lv_Contacts row. LinkKey is null for contacts owned directly
        /// by the selected location, and DoEditContact passes it to the contact editor.
        /// </summary>
        private class ContactData
        {
            public PrimaryKey PhoneNumKey;
            public PrimaryKey LinkKey;
            public ContactLink.EOptions LinkOptions;
        }
    }
}
