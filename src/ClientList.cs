/*
 * Shows a list of clients or vendors, filtered by status, division and search text, with menu
 * actions that open other forms for the selected row. The division keys are gathered once into
 * mDivisions and used both to fill the division combo and to limit the client query. A change to
 * either combo calls QueryClients, which starts a VALMEMEXThread running DoQuery. DoQuery reads
 * the combo choices on the UI thread through QueryUI, runs the SQL, keeps the rows in mDataTable,
 * and then calls PopulateClientList. Typing in the search box refilters mDataTable without going
 * back to the database.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Threading;


namespace HQ
{
	public class ClientList : System.Windows.Forms.Form
	{
		private HQ.MainForm					mMainForm;
		/// <summary>
		/// Kept true while LoadDivisions refills cb_Division, so the SelectedIndexChanged events
		/// raised by that refill do not start a query.
		/// </summary>
		private bool						mLoading = false;
		private ConnMgr						mConnMgr;
		/// <summary>
		/// Non-null while a query loop is running; QueryClients only starts a new thread when this
		/// is null, and DoQuery clears it when its loop ends.
		/// </summary>
		private VALMEMEXThread					mQueryThread = null;
		/// <summary>
		/// Set by QueryClients and cleared at the start of each DoQuery pass, so a request that
		/// arrives during a query makes the loop run one more pass.
		/// </summary>
		private bool						mRequery = true;
		/// <summary>
		/// Rows from the most recent query; PopulateClientList filters these again whenever the
		/// search text changes.
		/// </summary>
		private System.Data.DataTable		mDataTable;

		/// <summary>
		/// Cached division keys, shared by the UI thread and the query thread under a lock; an
		/// empty list means they have not been loaded yet.
		/// </summary>
		private System.Collections.Generic.List<HQ.PrimaryKey> mDivisions = 
			new System.Collections.Generic.List<HQ.PrimaryKey>();

		private System.Windows.Forms.Label				label2;
		private System.Windows.Forms.ListView			lv_Clients;
		private System.Windows.Forms.ColumnHeader		ch_Name;
		private System.Windows.Forms.TextBox			tb_Search;
		private System.Windows.Forms.PictureBox			pictureBox1;
		private System.Windows.Forms.ColumnHeader		ch_Comments;
		private System.Windows.Forms.ComboBox			cb_Show;
		private System.Windows.Forms.Label				label1;
		private System.Windows.Forms.ColumnHeader		ch_Status;
		private System.Windows.Forms.ColumnHeader		ch_Division;
        private ColumnHeader                            ch_BillingID;
        private MenuStrip                               menuStrip1;
        private ToolStripMenuItem                       clientsToolStripMenuItem;
        private ToolStripSeparator                      toolStripSeparator1;
        private ToolStripMenuItem                       checkInEquipmentToolStripMenuItem;
        private ToolStripMenuItem                       checkOutEquipmentToolStripMenuItem;
        private ToolStripSeparator                      toolStripSeparator2;
        private ComboBox                                cb_Division;
        private ToolStripSeparator                      toolStripMenuItem1;
        private ToolStripMenuItem                       mi_Docs;
        private ColumnHeader                            ch_Prefix;
        private ToolStripMenuItem                       mi_NotePad;
        private ToolStripMenuItem                       mi_ChecklistEditor;
        private ToolStripMenuItem                       qualityControlEmailsToolStripMenuItem;
        private ToolStripMenuItem                       mi_BadgeAuthorizations;

		private delegate void ItemAddDelegate(ListView inView, ListViewItem[] inItems);
		/// <summary>
		/// The out values are ref parameters so that, when QueryUI marshals itself through Invoke,
		/// the results can be copied back out of the boxed argument array.
		/// </summary>
		private delegate void QueryUICallback(bool						inStarting,
											  ref Client.EClassification	outClass,
											  ref Client.EStatus			outStatus,
											  ref bool					outAll,
											  ref int					outDivIndex,
											  ref PKListItem				outSelDiv);

		public ClientList(ConnMgr inConnMgr, MainForm inMainForm)
		{
			InitializeComponent();

			mMainForm = inMainForm;
			mConnMgr = inConnMgr;

			LoadDivisions();

			lv_Clients.ListViewItemSorter = new ClientItemComparer(0);
			// Selecting index 1 (active clients) raises SelectedIndexChanged, which runs the first
			// query.
			cb_Show.SelectedIndex = 1;
		}

		/// <summary>
		/// Returns the cached list itself, not a copy, unless it is empty or inForce is set. The
		/// order is the desktop division, then the linked employee's own division, then that
		/// employee's alternate divisions. Duplicates are not removed.
		/// </summary>
		protected List<PrimaryKey> GetDivisions(bool inForce)
		{
			// The lock is needed because both LoadDivisions on the UI thread and DoQuery on the
			// worker thread call this.
			lock (mDivisions)
			{
				if (mDivisions.Count > 0 && !inForce)
					return mDivisions;

				mDivisions.Clear();

				// get the preferred one for the desktop.
				PrimaryKey key = mConnMgr.GetDivision();
				if (key != null)
					mDivisions.Add(key);

				// get the associated alternates for this person.
				key = mConnMgr.GetLinkedEmployeeKeyForUser();
				// The employee and alternate lookups only run when the user is linked to an
				// employee.
				if (key != null)
				{
					// primary is actually an alternate.
					string q = "SELECT FK_Divisions FROM employees WHERE "+PrimaryKey.WhereClause;
					Query sel = new Query(mConnMgr, q, "employees", false);
					// Fills in the parameters that PrimaryKey.WhereClause refers to.
					key.AddWhereParms(sel);
					DataTable table = sel.Run();
					foreach (DataRow row in table.Rows)
						mDivisions.Add(new PrimaryKey(row, "FK_Divisions", PrimaryKey.EOwner.eUnknown));

					// and ALTERNATES, of course!
					q = "SELECT FK_Divisions FROM altdivisions WHERE FK_Employees=@FK_Employees";
					// The same Query object is reused with new text for the alternates lookup.
					sel.Reset(q);
					sel.AddInputParameter("@FK_Employees", key);
					table = sel.Run();
					foreach (DataRow row in table.Rows)
						mDivisions.Add(new PrimaryKey(row, "FK_Divisions", PrimaryKey.EOwner.eUnknown));

					sel.Close();
				}

				return mDivisions;
			}
		}

		/// <summary>
		/// Fills cb_Division with the active cached divisions sorted by name, after an "all
		/// divisions" entry at index 0. Then it selects the desktop's own division if there is one.
		/// </summary>
		protected void LoadDivisions()
		{
			mLoading = true;
			cb_Division.Items.Clear();
			
			List<PrimaryKey> divs = GetDivisions(false);
			// With no divisions, the combo is left empty and no query text is built.
			if (divs.Count == 0)
			{
				mLoading = false;
				return;
			}

			string dq = "SELECT PK_Index, Name, CorpHQ FROM divisions WHERE Active=@Active AND (";
			int    i = 0;
			foreach (PrimaryKey key in divs)
			{
				if (i++ > 0)
					dq += " OR ";
				// For example, keys 3 and 7 produce "... AND (PK_Index=3 OR PK_Index=7) ORDER BY
				// NAME".
				dq += "PK_Index="+key.Index;
			}
			dq += ") ORDER BY NAME";

			Query qdivs = new Query(mConnMgr, dq, "divisions", false);
			qdivs.AddInputParameter("@Active", true);
			System.Data.DataTable table = qdivs.Run();
			qdivs.Close();

			cb_Division.Items.Clear();
			PKListItem item = new PKListItem(Properties.Resources.s_AllDivisions);
			cb_Division.Items.Add(item);

			int		selIndex = -1;
			i = 0;
			PrimaryKey	mainDivisionKey = mConnMgr.GetDivision();
			foreach (DataRow row in table.Rows)
			{
				item = new PKListItem(row, row["Name"] as string);
				cb_Division.Items.Add(item);
				// The desktop division is not preselected if it is flagged CorpHQ. In that case,
				// or when it is not found, selIndex stays -1 and the "all divisions" entry is
				// selected.
				if (item.Key == mainDivisionKey && !Query.ExtractBool(row, "CorpHQ", false))
					selIndex = i;
				++i;
			}

			// The +1 skips the "all" entry, so a match at row 2 selects combo index 3.
			cb_Division.SelectedIndex = selIndex+1;

			mLoading = false;
		}

		/// <summary>
		/// Only one worker runs at a time; a call made while it is busy just sets mRequery so the
		/// running loop goes round again.
		/// </summary>
		public void QueryClients()
		{
			mRequery = true;
			if (mQueryThread == null)
			{
				mQueryThread = new VALMEMEXThread(new ThreadStart(DoQuery), "ClientList Query", mConnMgr, this);
				mQueryThread.Start();
			}
		}

		/// <summary>
		/// DoQuery calls this twice per pass. With inStarting true it clears the list and disables
		/// the search box and show combo; with false it enables them again and focuses the search
		/// box. Both calls read the current combo choices into the out values.
		/// </summary>
		private void QueryUI(bool						inStarting,
							 ref Client.EClassification	outClass,
							 ref Client.EStatus			outStatus,
							 ref bool					outAll,
							 ref int					outDivIndex,
							 ref PKListItem				outSelDiv)
		{
			// From the worker thread this runs itself again on the UI thread. Invoke blocks until
			// that call finishes, and the ref values are then read back from parms.
			if (cb_Show.InvokeRequired)
			{
				QueryUICallback callback = new QueryUICallback(QueryUI);
				object[] parms = new object[]{ inStarting, outClass, outStatus, outAll, outDivIndex, outSelDiv };
				cb_Show.Invoke(callback, parms);
				outClass = (Client.EClassification)parms[1];
				outStatus = (Client.EStatus)parms[2];
				outAll = (bool)parms[3];
				outDivIndex = (int)parms[4];
				outSelDiv = (PKListItem)parms[5];
			}
			else
			{
				if (inStarting)
					lv_Clients.Items.Clear();

				tb_Search.Enabled = !inStarting;
				cb_Show.Enabled = !inStarting;
				if (!inStarting)
					tb_Search.Focus();

				outDivIndex = cb_Division.SelectedIndex;
				outSelDiv = (PKListItem)cb_Division.SelectedItem;

				outAll = false;
				// Indexes 0 to 4 are client choices and 5 to 7 are vendor choices. Indexes 4 and 7
				// set outAll, which drops the status filter. Any other index leaves the values
				// that were passed in.
				switch (cb_Show.SelectedIndex)
				{
				case 0 :  // Pending
					outClass = Client.EClassification.eClient;
					outStatus = Client.EStatus.ePending; 
					break;
				case 1 :  // Active
					outClass = Client.EClassification.eClient;
					outStatus = Client.EStatus.eActive; 
					break;
				case 2 :  // Holding
					outClass = Client.EClassification.eClient;
					outStatus = Client.EStatus.eHolding; 
					break;
				case 3 :  // Inactive
					outClass = Client.EClassification.eClient;
					outStatus = Client.EStatus.eInactive; 
					break;
				case 4 :  // All Inactive
					outClass = Client.EClassification.eClient;
					outStatus = Client.EStatus.eInactive; 
					outAll = true;
					break;
				case 5 :  // Active
					outClass = Client.EClassification.eVendor;
					outStatus = Client.EStatus.eActive; 
					break;
				case 6 :  // Inactive
					outClass = Client.EClassification.eVendor;
					outStatus = Client.EStatus.eInactive; 
					break;
				case 7 :  // All Inactive
					outClass = Client.EClassification.eVendor;
					outStatus = Client.EStatus.eInactive; 
					outAll = true;
					break;
				default :
					break;
				}
			}
		}

		/// <summary>
		/// Runs on the query thread and loops until no new request arrived during the last pass.
		/// </summary>
		public void DoQuery()
		{
			while (mRequery)
			{
				mRequery = false;
				// With no connection, mRequery is already false, so the loop simply ends.
				if (mConnMgr == null)  // don't bother if we don't have a connection.
					continue;

				int pos = 0;

				Client.EClassification	classification = Client.EClassification.eClient;
				Client.EStatus			status = Client.EStatus.eActive;
				bool					all = false;
				PKListItem				selDiv = null;

				QueryUI(true, ref classification, ref status, ref all, ref pos, ref selDiv);

                string q =  "SELECT clients." + PrimaryKey.KeyFields + 
                            ", clients.Name, clients.BillingID, clients.Prefix,clients.Status, clients.Classification" +
                            ",clients.Comments, divisions.Name as Division " +
                            "FROM clients " +
                            "INNER JOIN divisions ON divisions.PK_Index=clients.FK_Divisions " +
                            "WHERE Classification=@Classification";

				// The status is written into the SQL as its integer value; for example, eActive
				// becomes "clients.Status=" followed by that enum's number.
				if (!all)
					q += " AND clients.Status="+(int)status;
				// When "all divisions" (index 0) is chosen, the query is limited to the cached
				// divisions instead. If that cache is empty, there is no division filter at all.
				if (pos > 0)	// pos is the index comboboxitem of the selected division. if 0, use the divisions defined above.
					q += " AND FK_Divisions=@FK_Divisions";
				else
				{
					List<PrimaryKey> divs = GetDivisions(false);
					if (divs.Count > 0)
					{
						q += " AND (";
						int i = 0;
						foreach (PrimaryKey key in divs)
						{
							if (i++ > 0)
								q += " OR ";
							q += "FK_Divisions="+key.Index;
						}
						q += ")";
					}
				}

				Query sel = new Query(mConnMgr, q, "clients", false);
				sel.AddInputParameter("@Classification", (int)classification);
				if (pos > 0)
					sel.AddInputParameter("@FK_Divisions", selDiv.Key);
				mDataTable = sel.Run();
				sel.Close();

				PopulateClientList();
				QueryUI(false, ref classification, ref status, ref all, ref pos, ref selDiv);
			}

			// Clearing this lets the next QueryClients call start a fresh thread.
			mQueryThread = null;
		}

		/// <summary>
		/// Runs on the UI thread through Invoke. It always adds to lv_Clients, whatever inView is,
		/// and selects the row when the result is a single row.
		/// </summary>
		private void AddItems(ListView inView, ListViewItem[] inItems)
		{
			lv_Clients.Items.AddRange(inItems);
			if (lv_Clients.Items.Count == 1)
				lv_Clients.Items[0].Selected = true;
		}

		/// <summary>
		/// Given the string in Search, populate the result list box
		/// </summary>
		protected void PopulateClientList()
		{
			// This is called from the query thread and from ApplyFilter on the UI thread. The rows
			// are added through Invoke either way.
			try
			{
				// An empty search text accepts every row; otherwise a row must contain the
				// lowercased text in its name, comments or prefix. The billing ID and division are
				// not searched.
				bool			all = (tb_Search.Text.Length == 0);

				int				i = 0;
				// The array is sized for every row and then trimmed to the i rows that matched.
				ListViewItem[]	items = new ListViewItem[mDataTable.Rows.Count];

				foreach (DataRow row in mDataTable.Rows)
				{
					bool found = all;

					string name = row["Name"] as string;
					string prefix = row["Prefix"] as string;
					string billingid = row["BillingID"] as string;
					string comments = row["Comments"] as string;
					if (comments == null)
						comments = "";
					string division = row["Division"] as string;

					// The Status column is unboxed as a long before being cast to the enum.
					string status = Client.Status((Client.EStatus) ((long)row["Status"]));

					if (!all)
					{
						string str = tb_Search.Text.ToLower();
						if (str.Length == 0)
						{
							found = true;
							break;
						}
						found = name.ToLower().Contains(str);
						if (!found && comments.Length > 0)
							found = comments.ToLower().Contains(str);
						if (!found && prefix != null && prefix.Length > 0)
							found = prefix.ToLower().Contains(str);
					}

					if (found)
					{
						// This order must match the column order: Name, Prefix, BillingID,
						// Comments, Status, Division.
						string[] values = {name, prefix, billingid, comments, status, division};
						items[i++] = new ClientListItem(new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), values);
					}
				}

				ListViewItem[] actuals = new ListViewItem[i];
				for (int j = 0; j < i; j++)
					actuals[j] = items[j];

				ItemAddDelegate method = new ItemAddDelegate(AddItems);
				lv_Clients.Invoke(method, new object[]{lv_Clients, actuals});
			}
			catch {}			
		}

		/// <summary>
		/// Refilters the rows already held in mDataTable; there is no database round trip.
		/// </summary>
		protected void ApplyFilter()
		{
			lv_Clients.Items.Clear();
			PopulateClientList();
		}

		/// <summary>
		/// The key is not used; the whole list is queried again.
		/// </summary>
		public void UpdateClient(PrimaryKey inKey)
		{
			QueryClients();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClientList));
			this.label2 = new System.Windows.Forms.Label();
			this.lv_Clients = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_Prefix = new System.Windows.Forms.ColumnHeader();
			this.ch_BillingID = new System.Windows.Forms.ColumnHeader();
			this.ch_Comments = new System.Windows.Forms.ColumnHeader();
			this.ch_Status = new System.Windows.Forms.ColumnHeader();
			this.ch_Division = new System.Windows.Forms.ColumnHeader();
			this.tb_Search = new System.Windows.Forms.TextBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.cb_Show = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.clientsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.checkInEquipmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.checkOutEquipmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.qualityControlEmailsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_BadgeAuthorizations = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_Docs = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_NotePad = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_ChecklistEditor = new System.Windows.Forms.ToolStripMenuItem();
			this.cb_Division = new System.Windows.Forms.ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// lv_Clients
			// 
			resources.ApplyResources(this.lv_Clients, "lv_Clients");
			this.lv_Clients.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_Prefix,
            this.ch_BillingID,
            this.ch_Comments,
            this.ch_Status,
            this.ch_Division});
			this.lv_Clients.FullRowSelect = true;
			this.lv_Clients.MultiSelect = false;
			this.lv_Clients.Name = "lv_Clients";
			this.lv_Clients.UseCompatibleStateImageBehavior = false;
			this.lv_Clients.View = System.Windows.Forms.View.Details;
			this.lv_Clients.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lv_Clients_ColumnClick);
			this.lv_Clients.DoubleClick += new System.EventHandler(this.lv_Clients_DoubleClick);
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// ch_Prefix
			// 
			resources.ApplyResources(this.ch_Prefix, "ch_Prefix");
			// 
			// ch_BillingID
			// 
			resources.ApplyResources(this.ch_BillingID, "ch_BillingID");
			// 
			// ch_Comments
			// 
			resources.ApplyResources(this.ch_Comments, "ch_Comments");
			// 
			// ch_Status
			// 
			resources.ApplyResources(this.ch_Status, "ch_Status");
			// 
			// ch_Division
			// 
			resources.ApplyResources(this.ch_Division, "ch_Division");
			// 
			// tb_Search
			// 
			resources.ApplyResources(this.tb_Search, "tb_Search");
			this.tb_Search.Name = "tb_Search";
			this.tb_Search.TextChanged += new System.EventHandler(this.tb_Search_TextChanged);
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// cb_Show
			// 
			resources.ApplyResources(this.cb_Show, "cb_Show");
			this.cb_Show.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Show.Items.AddRange(new object[] {
            resources.GetString("cb_Show.Items"),
            resources.GetString("cb_Show.Items1"),
            resources.GetString("cb_Show.Items2"),
            resources.GetString("cb_Show.Items3"),
            resources.GetString("cb_Show.Items4"),
            resources.GetString("cb_Show.Items5"),
            resources.GetString("cb_Show.Items6"),
            resources.GetString("cb_Show.Items7")});
			this.cb_Show.Name = "cb_Show";
			this.cb_Show.SelectedIndexChanged += new System.EventHandler(this.cb_Show_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// menuStrip1
			// 
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clientsToolStripMenuItem});
			this.menuStrip1.Name = "menuStrip1";
			// 
			// clientsToolStripMenuItem
			// 
			resources.ApplyResources(this.clientsToolStripMenuItem, "clientsToolStripMenuItem");
			this.clientsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.checkInEquipmentToolStripMenuItem,
            this.checkOutEquipmentToolStripMenuItem,
            this.toolStripSeparator2,
            this.qualityControlEmailsToolStripMenuItem,
            this.mi_BadgeAuthorizations,
            this.toolStripMenuItem1,
            this.mi_Docs,
            this.mi_NotePad,
            this.mi_ChecklistEditor});
			this.clientsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
			this.clientsToolStripMenuItem.Name = "clientsToolStripMenuItem";
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			this.toolStripSeparator1.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.toolStripSeparator1.MergeIndex = 10;
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// checkInEquipmentToolStripMenuItem
			// 
			resources.ApplyResources(this.checkInEquipmentToolStripMenuItem, "checkInEquipmentToolStripMenuItem");
			this.checkInEquipmentToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.checkInEquipmentToolStripMenuItem.MergeIndex = 11;
			this.checkInEquipmentToolStripMenuItem.Name = "checkInEquipmentToolStripMenuItem";
			this.checkInEquipmentToolStripMenuItem.Click += new System.EventHandler(this.mi_EqCheckIn_Click);
			// 
			// checkOutEquipmentToolStripMenuItem
			// 
			resources.ApplyResources(this.checkOutEquipmentToolStripMenuItem, "checkOutEquipmentToolStripMenuItem");
			this.checkOutEquipmentToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.checkOutEquipmentToolStripMenuItem.MergeIndex = 12;
			this.checkOutEquipmentToolStripMenuItem.Name = "checkOutEquipmentToolStripMenuItem";
			this.checkOutEquipmentToolStripMenuItem.Click += new System.EventHandler(this.mi_EqCheckOut_Click);
			// 
			// toolStripSeparator2
			// 
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			this.toolStripSeparator2.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.toolStripSeparator2.MergeIndex = 20;
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			// 
			// qualityControlEmailsToolStripMenuItem
			// 
			resources.ApplyResources(this.qualityControlEmailsToolStripMenuItem, "qualityControlEmailsToolStripMenuItem");
			this.qualityControlEmailsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.qualityControlEmailsToolStripMenuItem.MergeIndex = 22;
			this.qualityControlEmailsToolStripMenuItem.Name = "qualityControlEmailsToolStripMenuItem";
			this.qualityControlEmailsToolStripMenuItem.Click += new System.EventHandler(this.mi_QCEmailer_Click);
			// 
			// mi_BadgeAuthorizations
			// 
			resources.ApplyResources(this.mi_BadgeAuthorizations, "mi_BadgeAuthorizations");
			this.mi_BadgeAuthorizations.MergeAction = System.Windows.Forms.MergeAction.Insert;
			this.mi_BadgeAuthorizations.MergeIndex = 23;
			this.mi_BadgeAuthorizations.Name = "mi_BadgeAuthorizations";
			this.mi_BadgeAuthorizations.Click += new System.EventHandler(this.mi_BadgeAuthorizations_Click);
			// 
			// toolStripMenuItem1
			// 
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			// 
			// mi_Docs
			// 
			resources.ApplyResources(this.mi_Docs, "mi_Docs");
			this.mi_Docs.Name = "mi_Docs";
			this.mi_Docs.Click += new System.EventHandler(this.mi_Docs_Click);
			// 
			// mi_NotePad
			// 
			resources.ApplyResources(this.mi_NotePad, "mi_NotePad");
			this.mi_NotePad.Name = "mi_NotePad";
			this.mi_NotePad.Click += new System.EventHandler(this.mi_NotePad_Click);
			// 
			// mi_ChecklistEditor
			// 
			resources.ApplyResources(this.mi_ChecklistEditor, "mi_ChecklistEditor");
			this.mi_ChecklistEditor.Name = "mi_ChecklistEditor";
			this.mi_ChecklistEditor.Click += new System.EventHandler(this.mi_ChecklistEditor_Click);
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Division.Name = "cb_Division";
			this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
			// 
			// ClientList
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.cb_Division);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cb_Show);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lv_Clients);
			this.Controls.Add(this.tb_Search);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "ClientList";
			this.ShowInTaskbar = false;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closed += new System.EventHandler(this.ClientList_Closed);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// Does nothing without the client edit permission. If an EditClient window is already open
		/// for the key, it is brought forward; otherwise a new one is opened as an MDI child of
		/// MainForm.sMainForm.
		/// </summary>
		public static void EditClient(ConnMgr inConnMgr, PrimaryKey inKey)
		{
			if (!inConnMgr.Allows(Permissions.kClient_Edit))
				return;

			Form f = HQ.EditClient.GetWindow(inKey);
			if (f != null)
				f.BringToFront();
			else
			{
				f = new HQ.EditClient(inKey, inConnMgr, MainForm.sMainForm);
				f.MdiParent = MainForm.sMainForm;
				f.Show();
			}
		}

		/// <summary>
		/// Only acts when a selected row is a ClientListItem, since those carry the client's
		/// PrimaryKey.
		/// </summary>
		public void EditSelectedClient()
		{
			if (lv_Clients.SelectedItems.Count == 0)
				return;

			ClientListItem item = lv_Clients.SelectedItems[0] as ClientListItem;
			if (item == null)
				return;

			EditClient(mConnMgr, item.Key);
		}

		private void tb_Search_TextChanged(object sender, System.EventArgs e)
		{
			ApplyFilter();
		}

		private void lv_Clients_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Each click builds a new comparer for that column; assigning ListViewItemSorter sorts
			// the list again.
			lv_Clients.ListViewItemSorter = new ClientItemComparer(e.Column);
		}

		private void lv_Clients_DoubleClick(object sender, System.EventArgs e)
		{
			EditSelectedClient();
		}

		private void ClientList_Closed(object sender, System.EventArgs e)
		{
		}

		private void cb_Show_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			QueryClients();
		}

		/// <summary>
		/// Like the other menu handlers below, this needs a selected ClientListItem and passes its
		/// key on. Here the form is shown as a modal dialog owned by this list.
		/// </summary>
		private void mi_BadgeAuthorizations_Click(object sender, System.EventArgs e)
		{
			if (lv_Clients.SelectedItems.Count == 0)
				return;

			ClientListItem clientItem = lv_Clients.SelectedItems[0] as ClientListItem;

			if (clientItem == null)
				return;

			BadgeAuthorizations badgeAuthorizations = new BadgeAuthorizations(mConnMgr, clientItem.Key);
			badgeAuthorizations.ShowDialog(this);
		}

		private void mi_QCEmailer_Click(object sender, System.EventArgs e)
		{
			if (lv_Clients.SelectedItems.Count == 0)
				return;

			ClientListItem clientItem = lv_Clients.SelectedItems[0] as ClientListItem;

			if (clientItem == null)
				return;

			QCSelection qcSelection = new QCSelection(mConnMgr, clientItem.Key);
			qcSelection.ShowDialog(this);
		}

		private void mi_EqCheckIn_Click(object sender, EventArgs e)
		{
			if (lv_Clients.SelectedItems.Count == 0)
				return;

			ClientListItem clientItem = lv_Clients.SelectedItems[0] as ClientListItem;

			if (clientItem == null)
				return;

			CheckIn_Equipment chkin = new CheckIn_Equipment(mConnMgr, PrimaryKey.EOwner.eClient, clientItem.Key);
			chkin.ShowDialog(this);
		}

		private void mi_EqCheckOut_Click(object sender, EventArgs e)
		{
			if (lv_Clients.SelectedItems.Count == 0)
				return;

			ClientListItem clientItem = lv_Clients.SelectedItems[0] as ClientListItem;

			if (clientItem == null)
				return;

			CheckOut_Equipment chkout = new CheckOut_Equipment(mConnMgr, PrimaryKey.EOwner.eClient, clientItem.Key);
			chkout.ShowDialog(this);
		}

		private void cb_Division_SelectedIndexChanged(object sender, EventArgs e)
		{
			// This ignores the changes made by LoadDivisions while it refills the combo.
			if (mLoading)
				return;

			QueryClients();
		}

		private void mi_Docs_Click(object sender, EventArgs e)
		{
			if (lv_Clients.SelectedItems.Count == 0)
				return;

			ClientListItem clientItem = lv_Clients.SelectedItems[0] as ClientListItem;

			if (clientItem == null)
				return;

			Documents doc = new Documents(mConnMgr, PrimaryKey.EOwner.eClient, clientItem.Key);
			// Unlike most of the other actions, the documents window is shown modeless, owned by
			// this form.
			doc.Show(this);
		}

		private void mi_NotePad_Click(object sender, EventArgs e)
		{
			if (lv_Clients.SelectedItems.Count == 0)
				return;

			ClientListItem clientItem = lv_Clients.SelectedItems[0] as ClientListItem;

			if (clientItem == null)
				return;

			// Opens the notepad for the client with full control.
			Sales.NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eClient, clientItem.Key, Sales.Notes.EPerms.eFullControl, true);
		}

		private void mi_ChecklistEditor_Click(object sender, EventArgs e)
		{
			if (lv_Clients.SelectedItems.Count == 0)
				return;

			ClientListItem clientItem = lv_Clients.SelectedItems[0] as ClientListItem;

			if (clientItem == null)
				return;

			ChecklistEditor editor = new ChecklistEditor(
					mConnMgr,
					PrimaryKey.EOwner.eClient,
					clientItem.Key);
			editor.ShowDialog(this);
		}
	}
}
