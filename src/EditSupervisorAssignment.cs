/*
 * Provides a dialog that creates or edits one supervisors row for an employee, made of a scope and
 * a set of schedule permission flags. The scope is chosen through five cascading drop-downs
 * (division, client, contract, site, post), and each one's SelectedIndexChanged handler reloads
 * the list below it from the database. When an existing row is edited, LoadData sets the
 * permission checkboxes from the stored bit mask. It then walks the stored scope back up to its
 * division and selects each level from the top down, so every selection fills the next list before
 * that list is used. On save, the deepest specific selection becomes the only foreign key written,
 * and the dialog closes with DialogResult.OK.
 */
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	public class EditSupervisorAssignment : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.ComboBox cb_Division;
		private System.Windows.Forms.ComboBox cb_Client;
		private System.Windows.Forms.ComboBox cb_Contract;
		private System.Windows.Forms.ComboBox cb_Site;
		private System.Windows.Forms.ComboBox cb_Post;
		/// <summary>
		/// Shared by every load and save method to build queries; it is used as given and never
		/// replaced.
		/// </summary>
		private ConnMgr mConnMgr;
		private PrimaryKey mEmployeeKey;
		/// <summary>
		/// A null key means the dialog creates a new row: the constructor skips LoadData and
		/// b_Save_Click issues an INSERT instead of an UPDATE.
		/// </summary>
		private PrimaryKey mSupervisorKey;
		private System.Windows.Forms.CheckBox cb_ViewSchedules;
        private System.Windows.Forms.CheckBox cb_EditSchedules;
        private System.Windows.Forms.CheckBox cb_PrepPayroll;
		private System.Windows.Forms.CheckBox cb_ProcPayroll;
		private System.Windows.Forms.CheckBox cb_ProcBilling;
        private System.Windows.Forms.CheckBox c_AddPAs;
        private System.Windows.Forms.CheckBox c_AddNewTemps;

		private System.ComponentModel.Container components = null;

		public EditSupervisorAssignment(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inSupervisorKey)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;
			mSupervisorKey = inSupervisorKey;
			if (mSupervisorKey == null)
			{
				LoadDivisions();
			}
			else
			{
				LoadData();
			}
		}
		/// <summary>
		/// Selects the item whose key index equals inKey. Placeholder items have a null Key and are
		/// skipped. If nothing matches, the current selection is left as it is. Setting
		/// SelectedItem raises SelectedIndexChanged, which reloads the dependent combo box.
		/// </summary>
		protected void SelectItem(long inKey, ComboBox inCB)
		{
			foreach (PKListItem PKLIt in inCB.Items)
			{
				if (PKLIt.Key != null && PKLIt.Key.Index == inKey)
				{
					inCB.SelectedItem = PKLIt;
					return;
				}
			}
		}
		/// <summary>
		/// Reads the supervisor row named by mSupervisorKey. If no row is found, the form keeps the
		/// state the designer gave it and no lists are loaded.
		/// </summary>
		protected void LoadData()
		{
			string sql = "SELECT supervisors.* FROM supervisors WHERE " + PrimaryKey.WhereClause;

			Query qSV = new Query(mConnMgr, sql, "supervisors");
			mSupervisorKey.AddWhereParms(qSV);
			DataTable DTSV = qSV.Run();
			qSV.Close();
			if (DTSV.Rows.Count == 0)
			{
				return;
			}
			DataRow DRSV = DTSV.Rows[0];


			// View is set before the boxes that depend on it, so its CheckedChanged handler, which
			// clears those boxes while View is off, runs before their stored values are applied.
			HQ.Scheduling.Permission.EPermissions perm = (HQ.Scheduling.Permission.EPermissions)DRSV["Perm_Schedule"];

            cb_ViewSchedules.Checked = (perm & HQ.Scheduling.Permission.EPermissions.eView) != 0;
            cb_EditSchedules.Checked = (perm & HQ.Scheduling.Permission.EPermissions.eEdit) != 0;
            cb_PrepPayroll.Checked = (perm & HQ.Scheduling.Permission.EPermissions.ePrepPayroll) != 0;
			cb_ProcPayroll.Checked = (perm & HQ.Scheduling.Permission.EPermissions.eProcessPayroll) != 0;
			cb_ProcBilling.Checked = (perm & HQ.Scheduling.Permission.EPermissions.eProcessBilling) != 0;
			c_AddPAs.Checked = (perm & HQ.Scheduling.Permission.EPermissions.eAllowSettingPAs) != 0;
			c_AddNewTemps.Checked = (perm & HQ.Scheduling.Permission.EPermissions.eAllowAddingTemps) != 0;

			// The scope columns are tested in the order all, division, client, contract, site,
			// post, and only the first one that is set is used. For a stored site, one joined
			// query returns its contract, client and division. Division is selected first so that
			// its handler loads clients, then client loads contracts, and so on down to the site.
			LoadDivisions();
			// With AllDivisions set, the "All Divisions" placeholder chosen by LoadDivisions
			// already stands for this scope.
			if (Query.ExtractBool(DRSV, "AllDivisions", false))
			{
				return;
			}
			if (!DRSV.IsNull("FK_Divisions"))
			{
				SelectItem((long)DRSV["FK_Divisions"], cb_Division);
				return;
			}
			if (!DRSV.IsNull("FK_Clients"))
			{
				sql = "SELECT clients.PK_Index AS Client, clients.FK_Divisions AS Division FROM clients WHERE clients.PK_Index=@MainKey";
				qSV = new Query(mConnMgr, sql, "clients");
				qSV.AddInputParameter("@MainKey", DRSV["FK_Clients"]);
				DTSV = qSV.Run();
				qSV.Close();

				SelectItem((long)DTSV.Rows[0]["Division"], cb_Division);
				SelectItem((long)DTSV.Rows[0]["Client"], cb_Client);
				return;
			}
			if (!DRSV.IsNull("FK_Contracts"))
			{
				sql = "SELECT contracts.PK_Index AS Contract, clients.PK_Index AS Client, clients.FK_Divisions AS Division FROM contracts INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE contracts.PK_Index=@MainKey";
				qSV = new Query(mConnMgr, sql, "contracts");
				qSV.AddInputParameter("@MainKey", DRSV["FK_Contracts"]);
				DTSV = qSV.Run();
				qSV.Close();

				SelectItem((long)DTSV.Rows[0]["Division"], cb_Division);
				SelectItem((long)DTSV.Rows[0]["Client"], cb_Client);
				SelectItem((long)DTSV.Rows[0]["Contract"], cb_Contract);
				return;
			}
			if (!DRSV.IsNull("FK_Sites"))
			{
				sql = "SELECT sites.PK_Index AS Site, contracts.PK_Index AS Contract, clients.PK_Index AS Client, clients.FK_Divisions AS Division FROM sites INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE sites.PK_Index=@MainKey";
				qSV = new Query(mConnMgr, sql, "sites");
				qSV.AddInputParameter("@MainKey", DRSV["FK_Sites"]);
				DTSV = qSV.Run();
				qSV.Close();

				SelectItem((long)DTSV.Rows[0]["Division"], cb_Division);
				SelectItem((long)DTSV.Rows[0]["Client"], cb_Client);
				SelectItem((long)DTSV.Rows[0]["Contract"], cb_Contract);
				SelectItem((long)DTSV.Rows[0]["Site"], cb_Site);
				return;
			}
			if (!DRSV.IsNull("FK_Posts"))
			{
				sql = "SELECT posts.PK_Index AS Post, sites.PK_Index AS Site, contracts.PK_Index AS Contract, clients.PK_Index AS Client, clients.FK_Divisions AS Division FROM posts INNER JOIN sites ON posts.FK_Sites=sites.PK_Index INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE posts.PK_Index=@MainKey";
				qSV = new Query(mConnMgr, sql, "posts");
				qSV.AddInputParameter("@MainKey", DRSV["FK_Posts"]);
				DTSV = qSV.Run();
				qSV.Close();

				SelectItem((long)DTSV.Rows[0]["Division"], cb_Division);
				SelectItem((long)DTSV.Rows[0]["Client"], cb_Client);
				SelectItem((long)DTSV.Rows[0]["Contract"], cb_Contract);
				SelectItem((long)DTSV.Rows[0]["Site"], cb_Site);
				SelectItem((long)DTSV.Rows[0]["Post"], cb_Post);
			}
			
		}

		/// <summary>
		/// Rebuilds the division list with an "All Divisions" placeholder at index 0. Selecting
		/// that placeholder fires the change handler, which resets every level below it to its own
		/// placeholder. The list stays disabled while it is being filled.
		/// </summary>
		protected void LoadDivisions()
		{
			cb_Division.Enabled = false;
			cb_Division.Items.Clear();
			cb_Division.Items.Add(new PKListItem("All Divisions"));
			cb_Division.SelectedIndex = 0;

			PrimaryKey key = mConnMgr.GetDivision();

			// The division returned by the connection manager decides what is listed. If its
			// CorpHQ column is true, every active division is listed; otherwise only that one
			// division is listed, and the result is false when the column cannot be read.
			bool isCorp = Query.QuickQuery(mConnMgr, key, "divisions", "CorpHQ", false);

			string sql;
			//Limit query to just current division 
			if (!isCorp)
			{
				sql = "SELECT Name,PK_Index FROM divisions WHERE Active=@Active AND " + PrimaryKey.WhereClause + " ORDER BY Name";
			}
			else
			{
				sql = "SELECT Name,PK_Index FROM divisions WHERE Active=@Active ORDER BY Name";
			}

			Query qDiv = new Query(mConnMgr, sql, "divisions");
			// The key parameters are only needed when the WHERE clause built above includes
			// PrimaryKey.WhereClause.
			if (!isCorp)
				key.AddWhereParms(qDiv);

			qDiv.AddInputParameter("@Active", true);

			DataTable DT = qDiv.Run();
			qDiv.Close();

			foreach (DataRow DR in DT.Rows)
			{
				PKListItem PKLIt = new PKListItem(DR, DR["Name"] as string);
				cb_Division.Items.Add(PKLIt);
			}
			cb_Division.Enabled = true;
		}
		/// <summary>
		/// Generic loader for a child list. It puts the inAllItems placeholder at index 0 and
		/// returns right after that when the parent still shows its own placeholder, so a child is
		/// only filled once a real parent is chosen. The row filter is chosen in this order:
		/// inCheckDates takes precedence over inUseActive, and the status range is used when
		/// neither is set. Rows are then limited to those whose inDepField equals the parent's key.
		/// </summary>
		protected void LoadComboBox(ComboBox inCB, ComboBox inDepCB, string inAllItems, string inTable, string inDepField, bool inCheckDates, bool inUseActive)
		{
			inCB.Enabled = false;
			inCB.Items.Clear();
			inCB.Items.Add(new PKListItem(inAllItems));
			inCB.SelectedIndex = 0;
			if (inDepCB.SelectedIndex == 0)
			{
				return;
			}

			string sql = "SELECT PK_Index,Name FROM " + inTable + " WHERE ";
			if (inCheckDates)
			{
				sql = sql + "(EndDate IS NULL || EndDate>=@Today)";
			}
			else if (inUseActive)
			{
				sql = sql + "Active=@Active";
			}
			else
			{
				// With the values bound below, a Status of 100 is left out and 101 through 250 are
				// included.
				sql = sql + "Status>@Status1 AND Status<=@Status";
			}
			sql = sql + " AND " + inDepField + "=@Dep ORDER BY Name";

			Query qObjs = new Query(mConnMgr, sql, inTable);
			if (inCheckDates)
			{
				qObjs.AddInputParameter("@Today", System.DateTime.Today);
			}
			else if (inUseActive)
			{
				qObjs.AddInputParameter("@Active", true);
			}
			else
			{
				qObjs.AddInputParameter("@Status1", 100);
				qObjs.AddInputParameter("@Status", 250);
			}
			// Index 0 was ruled out above, so the selected parent item holds a real key.
			PKListItem PKLIt = (PKListItem)inDepCB.SelectedItem;
			PKLIt.Key.AddWhereParms(qObjs, "@Dep");

			DataTable DT = qObjs.Run();
			qObjs.Close();

			foreach (DataRow DR in DT.Rows)
			{
				PKLIt = new PKListItem(DR, DR["Name"] as string);
				inCB.Items.Add(PKLIt);
			}
			inCB.Enabled = true;
		}
		protected void LoadClients()
		{
			// Both flags are false, so clients are filtered by the status range in LoadComboBox.
			LoadComboBox(cb_Client, cb_Division, "All Clients", "clients", "FK_Divisions", false, false);
		}
		/// <summary>
		/// Same pattern as LoadComboBox, but contracts use their own filter, Status&lt;=1, under
		/// the selected client.
		/// </summary>
		protected void LoadContracts()
		{
			cb_Contract.Enabled = false;
			cb_Contract.Items.Clear();
			cb_Contract.Items.Add(new PKListItem("All Contracts"));
			cb_Contract.SelectedIndex = 0;
			if (cb_Client.SelectedIndex == 0)
			{
				return;
			}

			string sql = "SELECT PK_Index,Name FROM contracts WHERE Status<=@Status AND FK_Clients=@Dep ORDER BY Name";
			Query qObjs = new Query(mConnMgr, sql, "contracts");
			qObjs.AddInputParameter("@Status", 1);
			PKListItem PKLIt = (PKListItem)cb_Client.SelectedItem;
			PKLIt.Key.AddWhereParms(qObjs, "@Dep");

			DataTable DT = qObjs.Run();
			qObjs.Close();

			foreach (DataRow DR in DT.Rows)
			{
				PKLIt = new PKListItem(DR, DR["Name"] as string);
				cb_Contract.Items.Add(PKLIt);
			}
			cb_Contract.Enabled = true;
		}
		/// <summary>
		/// Same pattern as LoadComboBox for sites under the selected contract, matching Status
		/// against a boolean parameter.
		/// </summary>
		protected void LoadSites()
		{
			cb_Site.Enabled = false;
			cb_Site.Items.Clear();
			cb_Site.Items.Add(new PKListItem("All Sites"));
			cb_Site.SelectedIndex = 0;
			if (cb_Contract.SelectedIndex == 0)
			{
				return;
			}

			string sql = "SELECT PK_Index,Name FROM sites WHERE Status=@Status AND FK_Contracts=@Dep ORDER BY Name";
			Query qObjs = new Query(mConnMgr, sql, "sites");
			qObjs.AddInputParameter("@Status", true);
			PKListItem PKLIt = (PKListItem)cb_Contract.SelectedItem;
			PKLIt.Key.AddWhereParms(qObjs, "@Dep");

			DataTable DT = qObjs.Run();
			qObjs.Close();

			foreach (DataRow DR in DT.Rows)
			{
				PKLIt = new PKListItem(DR, DR["Name"] as string);
				cb_Site.Items.Add(PKLIt);
			}
			cb_Site.Enabled = true;
		}
		protected void LoadPosts()
		{
			// Both flags are true, and inCheckDates wins, so posts are filtered by end date and
			// the Active parameter is not used.
			LoadComboBox(cb_Post, cb_Site, "All Posts", "posts", "FK_Sites", true, true);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Releases designer components only on an explicit Dispose, not during finalization.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditSupervisorAssignment));
			this.cb_Division = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cb_Client = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cb_Contract = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cb_Site = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cb_Post = new System.Windows.Forms.ComboBox();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.cb_ViewSchedules = new System.Windows.Forms.CheckBox();
			this.cb_EditSchedules = new System.Windows.Forms.CheckBox();
			this.cb_PrepPayroll = new System.Windows.Forms.CheckBox();
			this.cb_ProcPayroll = new System.Windows.Forms.CheckBox();
			this.cb_ProcBilling = new System.Windows.Forms.CheckBox();
			this.c_AddPAs = new System.Windows.Forms.CheckBox();
			this.c_AddNewTemps = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Division.Name = "cb_Division";
			this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cb_Client
			// 
			resources.ApplyResources(this.cb_Client, "cb_Client");
			this.cb_Client.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Client.Name = "cb_Client";
			this.cb_Client.SelectedIndexChanged += new System.EventHandler(this.cb_Client_SelectedIndexChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// cb_Contract
			// 
			resources.ApplyResources(this.cb_Contract, "cb_Contract");
			this.cb_Contract.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Contract.Name = "cb_Contract";
			this.cb_Contract.SelectedIndexChanged += new System.EventHandler(this.cb_Contract_SelectedIndexChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// cb_Site
			// 
			resources.ApplyResources(this.cb_Site, "cb_Site");
			this.cb_Site.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Site.Name = "cb_Site";
			this.cb_Site.SelectedIndexChanged += new System.EventHandler(this.cb_Site_SelectedIndexChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// cb_Post
			// 
			resources.ApplyResources(this.cb_Post, "cb_Post");
			this.cb_Post.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Post.Name = "cb_Post";
			this.cb_Post.SelectedIndexChanged += new System.EventHandler(this.cb_Post_SelectedIndexChanged);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// cb_ViewSchedules
			// 
			resources.ApplyResources(this.cb_ViewSchedules, "cb_ViewSchedules");
			this.cb_ViewSchedules.Name = "cb_ViewSchedules";
			this.cb_ViewSchedules.CheckedChanged += new System.EventHandler(this.cb_ViewSchedules_CheckedChanged);
			// 
			// cb_EditSchedules
			// 
			resources.ApplyResources(this.cb_EditSchedules, "cb_EditSchedules");
			this.cb_EditSchedules.Name = "cb_EditSchedules";
			this.cb_EditSchedules.CheckedChanged += new System.EventHandler(this.cb_EditSchedules_CheckedChanged);
			// 
			// cb_PrepPayroll
			// 
			resources.ApplyResources(this.cb_PrepPayroll, "cb_PrepPayroll");
			this.cb_PrepPayroll.Name = "cb_PrepPayroll";
			// 
			// cb_ProcPayroll
			// 
			resources.ApplyResources(this.cb_ProcPayroll, "cb_ProcPayroll");
			this.cb_ProcPayroll.Name = "cb_ProcPayroll";
			// 
			// cb_ProcBilling
			// 
			resources.ApplyResources(this.cb_ProcBilling, "cb_ProcBilling");
			this.cb_ProcBilling.Name = "cb_ProcBilling";
			// 
			// c_AddPAs
			// 
			resources.ApplyResources(this.c_AddPAs, "c_AddPAs");
			this.c_AddPAs.Name = "c_AddPAs";
			// 
			// c_AddNewTemps
			// 
			resources.ApplyResources(this.c_AddNewTemps, "c_AddNewTemps");
			this.c_AddNewTemps.Name = "c_AddNewTemps";
			// 
			// EditSupervisorAssignment
			// 
			resources.ApplyResources(this, "$this");
			this.AcceptButton = this.b_Save;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_AddNewTemps);
			this.Controls.Add(this.c_AddPAs);
			this.Controls.Add(this.cb_ProcBilling);
			this.Controls.Add(this.cb_ProcPayroll);
			this.Controls.Add(this.cb_PrepPayroll);
			this.Controls.Add(this.cb_EditSchedules);
			this.Controls.Add(this.cb_ViewSchedules);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.cb_Post);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cb_Site);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cb_Contract);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cb_Client);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cb_Division);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditSupervisorAssignment";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Builds one statement for both cases: an INSERT using the SET form for a new row, or an
		/// UPDATE limited to mSupervisorKey for an existing one.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			string sql;
			if (mSupervisorKey == null)
			{
				sql = "INSERT INTO ";
			}
			else
			{
				sql = "UPDATE ";
			}
			sql = sql + "supervisors SET " +
				"FK_Employees=@FK_Employees, AllDivisions=@AllDivisions" +
				",FK_Divisions=@FK_Divisions" +
				", FK_Clients=@FK_Clients, FK_Contracts=@FK_Contracts" +
				",FK_Sites=@FK_Sites, FK_Posts=@FK_Posts, Perm_Schedule=@Perm_Schedule";
			if (mSupervisorKey != null)
			{
				sql = sql + " WHERE " + PrimaryKey.WhereClause;
			}

			NonQuery nqSV = new NonQuery(mConnMgr, sql);
			if (mSupervisorKey != null)
			{
				mSupervisorKey.AddWhereParms(nqSV);
			}
			mEmployeeKey.AddWhereParms(nqSV, "@FK_Employees");

			// The checkboxes are ORed into one mask, stored as an int in Perm_Schedule and decoded
			// by LoadData with the same flags.
			HQ.Scheduling.Permission.EPermissions perm = HQ.Scheduling.Permission.EPermissions.eNone;
            if ( cb_ViewSchedules.Checked )
                perm |= HQ.Scheduling.Permission.EPermissions.eView;
            if ( cb_EditSchedules.Checked )
                perm |= HQ.Scheduling.Permission.EPermissions.eEdit;
            if ( cb_PrepPayroll.Checked )
                perm |= HQ.Scheduling.Permission.EPermissions.ePrepPayroll;
			if ( cb_ProcPayroll.Checked )
				perm |= HQ.Scheduling.Permission.EPermissions.eProcessPayroll;
			if ( cb_ProcBilling.Checked )
					perm |= HQ.Scheduling.Permission.EPermissions.eProcessBilling;
            if ( c_AddPAs.Checked )
                perm |= HQ.Scheduling.Permission.EPermissions.eAllowSettingPAs;
            if ( c_AddNewTemps.Checked )
                perm |= HQ.Scheduling.Permission.EPermissions.eAllowAddingTemps;

            nqSV.AddInputParameter("@Perm_Schedule", (int)perm);

			// Only the most specific chosen level is stored: each non-null key clears the one
			// above it. For example, if a division and a client are chosen and the contract shows
			// "All Contracts", only FK_Clients is written, and AllDivisions is false. Because each
			// list fills only after its parent is chosen, the chosen levels always form an
			// unbroken chain from the division down.
			bool AllDivisions = (cb_Division.SelectedIndex == 0);

			PrimaryKey DivKey = (cb_Division.SelectedIndex == 0) ? null : ((PKListItem)cb_Division.SelectedItem).Key;
			if (DivKey != null)
				AllDivisions = false;
			PrimaryKey CliKey = (cb_Client.SelectedIndex == 0) ? null : ((PKListItem)cb_Client.SelectedItem).Key;
			if (CliKey != null)
				DivKey = null;
			PrimaryKey ConKey = (cb_Contract.SelectedIndex == 0) ? null : ((PKListItem)cb_Contract.SelectedItem).Key;
			if (ConKey != null)
				CliKey = null;
			PrimaryKey SitKey = (cb_Site.SelectedIndex == 0) ? null : ((PKListItem)cb_Site.SelectedItem).Key;
			if (SitKey != null)
				ConKey = null;
			PrimaryKey PosKey = (cb_Post.SelectedIndex == 0) ? null : ((PKListItem)cb_Post.SelectedItem).Key;
			if (PosKey != null)
				SitKey = null;

			// The unused levels are written as null, so an UPDATE also clears any scope the row
			// had before.
			nqSV.AddInputParameter("@AllDivisions", AllDivisions);
			nqSV.AddInputParameter("@FK_Divisions", DivKey);
			nqSV.AddInputParameter("@FK_Clients", CliKey);
			nqSV.AddInputParameter("@FK_Contracts", ConKey);
			nqSV.AddInputParameter("@FK_Sites", SitKey);
			nqSV.AddInputParameter("@FK_Posts", PosKey);

			// The dialog closes only after the statement has run.
			nqSV.Run();
			nqSV.Close();
			DialogResult = DialogResult.OK;
			Close();

		}

		/// <summary>
		/// Each level's handler reloads only the next list. The reload resets that list to index 0,
		/// which fires its own handler in turn, so changing any level clears every level below it.
		/// </summary>
		private void cb_Division_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadClients();
		}

		private void cb_Client_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadContracts();
		}

		private void cb_Contract_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadSites();
		}

		private void cb_Site_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadPosts();
		}

		private void cb_Post_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

        /// <summary>
        /// Unchecking View disables and clears Edit, setting PAs, adding temps and payroll
        /// preparation, so none of them can be saved without View. Checking View only re-enables
        /// them. The process payroll and billing boxes are never touched here.
        /// </summary>
        private void cb_ViewSchedules_CheckedChanged(object sender, System.EventArgs e)
        {
            cb_EditSchedules.Enabled = cb_ViewSchedules.Checked;
            if ( !cb_EditSchedules.Enabled )
                cb_EditSchedules.Checked = false;
            c_AddPAs.Enabled = cb_ViewSchedules.Checked;
            if ( !c_AddPAs.Enabled )
                c_AddPAs.Checked = false;
            c_AddNewTemps.Enabled = cb_ViewSchedules.Checked;
            if ( !c_AddNewTemps.Enabled )
                c_AddNewTemps.Checked = false;
            cb_PrepPayroll.Enabled = cb_ViewSchedules.Checked;
            if ( !cb_PrepPayroll.Enabled )
                cb_PrepPayroll.Checked = false;
        }

        private void cb_EditSchedules_CheckedChanged(object sender, System.EventArgs e)
        {

        }
    }
}
