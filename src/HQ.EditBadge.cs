/*
 * Provides a modal dialog for creating or editing a single badge record: which person it is for,
 * the client, the badge type, its test series, a subcontractor, alternate text and comments. The
 * constructor either loads an existing badge (LoadData) or sets up a blank one (PrepareForNew).
 * Loading runs in a fixed order: the client list, then the badge types for the selected client,
 * then the test. Combo-box selection handlers and text-change handlers update the m-prefixed key
 * fields and the dirty flag, and DoSave writes those fields back to the badges table. Toolbar
 * actions save first and then hand the status change to the Badges helpers, while the test buttons
 * edit the testresults and testseries rows linked to the badge.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	public class EditBadge : System.Windows.Forms.Form
	{
		/// <summary>
		/// Shared connection used by every query, dialog and Badges call on this form.
		/// </summary>
		private ConnMgr			mConnMgr;
		/// <summary>
		/// Null until the badge has been saved once; DoSave replaces it with the key returned by
		/// the insert or update.
		/// </summary>
		private PrimaryKey		mBadgeKey;
		private bool			mDirty;
		private PrimaryKey		mEmployeeKey;
		private PrimaryKey		mClientKey;
		private PrimaryKey		mClientAuthKey;
		private	PrimaryKey		mBadgeTypeKey;
		/// <summary>
		/// Badge type as loaded from the database. FixChangesInBadgeType compares it with
		/// mBadgeTypeKey to detect a type change.
		/// </summary>
		private PrimaryKey		mOrigBadgeTypeKey;
		private PrimaryKey		mTestKey;
		/// <summary>
		/// Top-level testresults row of the current series (the one with no ParentTest). Subtests
		/// are inserted under it.
		/// </summary>
		private PrimaryKey		mTestResultKey;
		/// <summary>
		/// Test series as loaded. DoSave writes FK_Tests only when mTestKey differs from it, and
		/// b_Save_Click blocks a changed test on a processed badge.
		/// </summary>
		private PrimaryKey		mOrigTestKey;
		/// <summary>
		/// Drives which toolbar buttons are enabled, which badge types are offered, and the Status
		/// column written on save.
		/// </summary>
		private Badges.EStatus	mStatus;
		/// <summary>
		/// Null means no number has been assigned yet, so DoSave asks Badges.GetNextBadgeNum for
		/// one.
		/// </summary>
		private string			mBadgeNum;

		/// <summary>
		/// Alternate client (subcontractor) key. When it is still null on the first save, DoSave
		/// fills it from the badge type's default.
		/// </summary>
		private PrimaryKey		mSubcontractor;

		/// <summary>
		/// A null inBadgeKey opens the form for a new badge. Otherwise the existing row is loaded,
		/// and all controls must exist first, which is why InitializeComponent runs before anything
		/// else.
		/// </summary>
		public EditBadge(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Hooked in code rather than in the designer section. The comments box then marks the
			// form dirty like the other editable fields.
			t_Comments.TextChanged += SetDirtyFlag;
			l_PrepayWarning.ForeColor = Color.Red;
			mConnMgr = inConnMgr;
			mBadgeKey = inBadgeKey;
			if (mBadgeKey != null)
			{
				LoadData();
			}
			else
			{
				PrepareForNew();
			}
		}

		public PrimaryKey EmployeeKey
		{
			get
			{
				return mEmployeeKey;
			}
		}
		public PrimaryKey BadgeKey
		{
			get
			{
				return mBadgeKey;
			}
		}

		/// <summary>
		/// Event handler shared by text boxes whose edits should make Save write the record.
		/// </summary>
		protected void SetDirtyFlag(object sender, EventArgs e)
		{
			mDirty = true;
		}
		/// <summary>
		/// DoSave skips writing when this is false, and b_Save_Click does nothing at all when it is
		/// false.
		/// </summary>
		protected bool Dirty
		{
			get
			{
				return mDirty;
			}
			set
			{
				mDirty = value;
			}
		}
		/// <summary>
		/// A new badge starts Open with no badge number and no client. The actions that only make
		/// sense for an existing badge are disabled before UpdateUI applies the Open-state rules.
		/// </summary>
		protected void PrepareForNew()
		{
			mStatus = Badges.EStatus.eOpen;
			mBadgeNum = null;
			LoadClients();

			tb_Reissue.Enabled = false;
			tb_Renew.Enabled = false;
			tb_Suspend.Enabled = false;
			tb_Reactivate.Enabled = false;

			Dirty = true;

			UpdateUI();
		}
		/// <summary>
		/// Fills cb_Client with the clients that have a badging contract and are visible to the
		/// user's divisions, plus the badge's current client even if it no longer passes those
		/// filters.
		/// </summary>
		protected void LoadClients()
		{
			// If the user has authorization for this client (even if the client isn't
			// active, we should display it.

			string where = PrimaryKey.BuildList(mConnMgr.GetAllDivisionsForCurrentUser(), false);

			// The current client is matched by key through the OR branch, so an inactive client
			// already on the badge still appears in the list. The division list is spliced into
			// the text twice, once for the client's division and once for the contract's division.
			string sql =
				"SELECT clients.PK_Index, clients.Name, clients.Prefix FROM clients "+
				"INNER JOIN contracts ON contracts.FK_Clients=clients.PK_Index AND contracts.ContractType=@ContractType "+
				"WHERE clients.PK_Index=@ClientKey OR ( " +
				"  clients.Status=@Status AND clients.Classification=@Classification  " +
				"  AND contracts.Status<=@ContractStatus  " +
				"  AND (clients.FK_Divisions IN " + where + " OR contracts.FK_Divisions IN " + where + ")) ORDER BY clients.Name";

			Query select = new Query(mConnMgr, sql, "clients", false);
			select.AddInputParameter("@Status", 200);
			select.AddInputParameter("@ContractStatus", (int)Contract.EStatus.eIndefinite);
			select.AddInputParameter("@ClientKey", mClientKey);
			select.AddInputParameter("@Classification", (int)Client.EClassification.eClient);
			select.AddInputParameter("@ContractType", (int)Contract.EContractType.eBadging);
			System.Data.DataTable table = select.Run();
			select.Close();

			// Binding the DataSource can select a row and raise cb_Client_SelectedIndexChanged,
			// which replaces mClientKey. The key is kept here and restored below so the badge's
			// own client is reselected.
			PrimaryKey client = mClientKey;

			cb_Client.ValueMember = "PK_Index";
			cb_Client.DisplayMember = "Name";
			cb_Client.DataSource = table;


			if (client != null)
			{
				mClientKey = client;
			}
			if (mClientKey != null)
			{
				// Setting SelectedValue selects the matching client row, which drives
				// LoadBadgeTypes through the selection handler.
				cb_Client.SelectedValue = mClientKey.Index;
			}
		}
		/// <summary>
		/// Rebuilds cb_BadgeType from badgetypes joined to badge_clientauth, so each item also
		/// carries the client authorization row it came from.
		/// </summary>
		protected void LoadBadgeTypes()
		{
			// At this point, the client must be selected.  
			if (cb_Client.SelectedValue == null)
			{
				return;
			}

			cb_BadgeType.Items.Clear();
			
			// For a new badge, we only want the badge types allowed by that client.
			// Otherwise, we only want the badge's own badge type.

			string sql = "SELECT badgetypes.PK_Index, Descr, FK_TestTypes, Prepay, Suspended, badge_clientauth.DefAltClient,badge_clientauth.AltText, badge_clientAuth.AllowAltTextOverride, badge_clientauth.PK_Index AS ClientAuth "+
						 "FROM badgetypes "+
						 "INNER JOIN badge_clientauth ON badge_clientauth.FK_BadgeTypes=badgetypes.PK_Index WHERE ";

			// Open, Renew and IssuedWithOverride badges may pick any active type authorized for
			// the selected client. Every other status lists only the badge's own type. The
			// parameter switch below must branch on the same cases.
			switch (mStatus)
			{
				case Badges.EStatus.eOpen:
				case Badges.EStatus.eRenew:
				case Badges.EStatus.eIssuedWithOverride:
				{
					sql += " Active=@Active AND badge_clientauth.FK_Clients=@FK_Clients";
					break;
				}
				default:
				{
					sql += " FK_BadgeTypes=@FK_BadgeTypes";
					break;
				}
			}

		sql += " ORDER BY Descr";

			Query select = new Query(mConnMgr, sql, "badgetypes", false);
			// Supplies exactly the parameters named in the WHERE text chosen by the switch above.
			switch (mStatus)
			{
				case Badges.EStatus.eOpen:
				case Badges.EStatus.eRenew:
				case Badges.EStatus.eIssuedWithOverride:
				{
					select.AddInputParameter("@Active", true);
					select.AddInputParameter("@FK_Clients", cb_Client.SelectedValue);
					break;
				}
				default:
				{
					select.AddInputParameter("@FK_BadgeTypes", mBadgeTypeKey);
					break;
				}
			}

			System.Data.DataTable table = select.Run();
			select.Close();
			// Selection preference: first the item whose client authorization matches
			// mClientAuthKey, then the first item with the same badge type key, and otherwise the
			// first item in the list.
			BadgeTypeListItem itemToSelect = null;
			foreach (System.Data.DataRow row in table.Rows)
			{
				BadgeTypeListItem item = new BadgeTypeListItem(row);
				cb_BadgeType.Items.Add(item);
				// Several authorizations can share one badge type, so matching on ClientAuth picks
				// the exact row that was saved.
				if (mClientAuthKey != null && mClientAuthKey == item.ClientAuth)
				{
					itemToSelect = item;
				}
			}
			// We were unable to select the exact one, so select the one closest to
			// it (if any).
			if (itemToSelect == null && mBadgeTypeKey != null)
			{
				foreach (BadgeTypeListItem item in cb_BadgeType.Items)
				{
					if (mBadgeTypeKey == item.Key)
					{
						itemToSelect = item;
						break;
					}
				}
			}

			if (itemToSelect != null)
			{
				cb_BadgeType.SelectedItem = itemToSelect;
			}
			else if (cb_BadgeType.Items.Count > 0)
			{
				// Selecting an item raises cb_BadgeType_SelectedIndexChanged, which copies its
				// keys into mBadgeTypeKey and mClientAuthKey.
				cb_BadgeType.SelectedItem = cb_BadgeType.Items[0];
			}
		}

		/// <summary>
		/// Shows the person as "LastName, FirstName". The label stays blank when there is no key or
		/// no matching row.
		/// </summary>
		protected void LoadEmployee()
		{
			l_Person.Text = "";
			if (mEmployeeKey == null)
			{
				return;
			}

			string sql = "SELECT LastName,FirstName FROM employees WHERE " +PrimaryKey.WhereClause;
			Query select = new Query(mConnMgr, sql, "employees", false);
			mEmployeeKey.AddWhereParms(select);

			DataTable table = select.Run();
			select.Close();

			if (table.Rows.Count == 0)
			{
				return;
			}

			DataRow row = table.Rows[0];

			l_Person.Text = (row["LastName"] as string) + ", " + (row["FirstName"] as string);
		}
		/// <summary>
		/// Reads the series and its top-level result (ParentTest IS NULL) to show the test type
		/// name and status, and records that result's key in mTestResultKey.
		/// </summary>
		protected void LoadTest()
		{
			l_TestType.Text = "";
			l_TestStatus.Text = "";

			if (mTestKey == null)
			{
				return;
			}
			string sql = "SELECT testseries.PK_Index, FK_Employees, Locked, Failed, Name, testresults.PK_Index AS TestResult " + 
				"FROM testseries " +
				"INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index " +
				"INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index " +
				"WHERE testseries.PK_Index=@TestSeries AND testresults.ParentTest IS NULL";
			Query select = new Query(mConnMgr, sql, "testseries", false);
			mTestKey.AddWhereParms(select, "@TestSeries");

			DataTable table = select.Run();
			select.Close();

			// This shouldn't happen, but if it does, return
			if (table.Rows.Count == 0)
			{
				return;
			}
			DataRow row = table.Rows[0];
			if (row.IsNull("TestResult") == false)
			{
				mTestResultKey = new PrimaryKey(row, "TestResult", PrimaryKey.EOwner.eUnknown);
			}
			l_TestType.Text = row["Name"] as string;

			// A locked series is finished, and Failed then decides between "Failed" and "Passed".
			// An unlocked series shows "Open".
			bool locked = (int)(long)row["Locked"] == Tests.TRUE;
			bool failed = Query.ExtractBool(row, "Failed", false);

			if (locked == true)
			{
				l_TestStatus.Text = (failed == true) ? "Failed" : "Passed";
			}
			else
			{
				l_TestStatus.Text = "Open";
			}
		}
		/// <summary>
		/// If the badge row is missing, the method returns before touching any field, leaving the
		/// form as InitializeComponent built it.
		/// </summary>
		protected void LoadData()
		{
			string sql = "SELECT badges.*, clients.Name AS AltClient FROM badges LEFT JOIN clients ON badges.FK_AltClient=clients.PK_Index WHERE badges.PK_Index=@PK_Index";
			Query select = new Query(mConnMgr, sql, "badges", false);
			mBadgeKey.AddWhereParms(select);
			DataTable table = select.Run();
			select.Close();

			if (table.Rows.Count == 0)
			{
				return;
			}
			DataRow row = table.Rows[0];

			mEmployeeKey = new PrimaryKey(row, "FK_Employees", PrimaryKey.EOwner.eUnknown);
			LoadEmployee();

			// An empty date column unchecks the picker's checkbox rather than showing a
			// placeholder date.
			if (row.IsNull("IssueDate"))
			{
				dt_Issued.Checked = false;
			}
			else
			{
				dt_Issued.Value = (DateTime)row["IssueDate"];
			}
			if (row.IsNull("Expiration"))
			{
				dt_Exp.Checked = false;
			}
			else
			{
				dt_Exp.Value = (DateTime)row["Expiration"];
			}
			mClientKey = row.IsNull("FK_Clients") ? null : new PrimaryKey(row, "FK_Clients", PrimaryKey.EOwner.eUnknown);
			mBadgeTypeKey = row.IsNull("FK_BadgeTypes") ? null : new PrimaryKey(row, "FK_BadgeTypes", PrimaryKey.EOwner.eUnknown);
			// The original keys are kept so that DoSave and FixChangesInBadgeType can tell whether
			// the user changed them.
			mOrigBadgeTypeKey = mBadgeTypeKey;
			mClientAuthKey = row.IsNull("FK_ClientAuth") ? null : new PrimaryKey(row, "FK_ClientAuth", PrimaryKey.EOwner.eUnknown);

			// LoadClients can raise the combo selection handlers, which overwrite mBadgeTypeKey
			// and mClientAuthKey. Both are saved here and restored after it, so LoadBadgeTypes
			// matches the stored values.
			PrimaryKey clientKey = mBadgeTypeKey;
			PrimaryKey clientAuthKey = mClientAuthKey;
			LoadClients();
			mBadgeTypeKey = clientKey;
			mClientAuthKey = clientAuthKey;

			LoadBadgeTypes();

			mTestKey = row.IsNull("FK_Tests") ? null : new PrimaryKey(row, "FK_Tests", PrimaryKey.EOwner.eUnknown);
			mOrigTestKey = mTestKey;
			LoadTest();

			t_AltText.Text = row.IsNull("AltTextBadge") ? "" : row["AltTextBadge"] as string;
			t_Comments.Text = row.IsNull("Comments") ? "" : row["Comments"] as string;
			// A null Status becomes -1, which matches none of the UpdateUI cases, so the button
			// states are left as they are.
			mStatus = (Badges.EStatus)(row.IsNull("Status") ? -1 : (int)(long)row["Status"]);
			mBadgeNum = row.IsNull("BadgeNum") ? null : row["BadgeNum"] as string;

			// The title shows the badge number and status text only once a number exists, for
			// example "Edit Badge - <number> (<status>)".
			if (mBadgeNum != null)
			{
				this.Text = "Edit Badge - "+mBadgeNum+" (" + Badges.Status(mStatus) + ")";
				t_BadgeNum.Text = mBadgeNum;
			}
			else
			{
				this.Text = "Edit Badge";
			}
			if (row.IsNull("FK_AltClient"))
			{
				l_Subcontractor.Text = "";
			}
			else
			{
				mSubcontractor = new PrimaryKey(row, "FK_AltClient", PrimaryKey.EOwner.eUnknown);
				l_Subcontractor.Text = row["AltClient"] as string;
			}
			// UpdateUI runs last so the status and badge type selection are final, and it clears
			// the dirty flag raised by filling the controls.
			UpdateUI();
		}
		/// <summary>
		/// Enables the toolbar actions and editable fields for the current status. A status outside
		/// these cases leaves every control as it was.
		/// </summary>
		protected void UpdateUI()
		{
			BadgeTypeListItem badge = (BadgeTypeListItem)cb_BadgeType.SelectedItem;

			switch (mStatus)
			{
				case Badges.EStatus.eOpen:
				{
					tb_Issue.Enabled = true;
					tb_Deny.Enabled = true;
					tb_Reissue.Enabled = false;
					tb_Renew.Enabled = false;
					tb_Suspend.Enabled = false;
					tb_Reactivate.Enabled = false;
					cb_Client.Enabled = true;
					cb_BadgeType.Enabled = true;
					// Alternate text can be edited only for an Open badge whose selected type has
					// alt text and allows overriding it.
					t_AltText.Enabled = ((badge != null) && (badge.AltText != null) && (badge.AllowAltTextOverride));
					break;
				}
				case Badges.EStatus.eRenew:
				{
					tb_Issue.Enabled = true;
					tb_Deny.Enabled = true;
					tb_Reissue.Enabled = false;
					tb_Renew.Enabled = false;
					tb_Suspend.Enabled = false;
					tb_Reactivate.Enabled = false;
					cb_Client.Enabled = false;
					cb_BadgeType.Enabled = false;
					t_AltText.Enabled = false;
					break;
				}
				case Badges.EStatus.eIssued:
				case Badges.EStatus.eIssuedWithOverride:
				{
					tb_Issue.Enabled = false;
					tb_Deny.Enabled = false;
					tb_Reissue.Enabled = true;
					tb_Renew.Enabled = true;
					tb_Suspend.Enabled = true;
					tb_Reactivate.Enabled = false;
					cb_Client.Enabled = false;
					cb_BadgeType.Enabled = false;
					t_AltText.Enabled = false;
					break;
				}
				case Badges.EStatus.eSuspended:
				{
					tb_Issue.Enabled = false;
					tb_Deny.Enabled = false;
					tb_Reissue.Enabled = false;
					tb_Renew.Enabled = false;
					tb_Suspend.Enabled = false;
					tb_Reactivate.Enabled = true;
					cb_Client.Enabled = false;
					cb_BadgeType.Enabled = false;
					t_AltText.Enabled = false;
					break;
				}
				case Badges.EStatus.eDenied:
				{
					tb_Issue.Enabled = false;
					tb_Deny.Enabled = false;
					tb_Reissue.Enabled = false;
					tb_Renew.Enabled = false;
					tb_Suspend.Enabled = false;
					tb_Reactivate.Enabled = false;
					cb_Client.Enabled = false;
					cb_BadgeType.Enabled = false;
					t_AltText.Enabled = false;
					break;
				}
			}
			// The prefix lookup box only changes the client, so it follows the client combo's
			// enabled state.
			t_LookupPrefix.Enabled = cb_Client.Enabled;
			// Called after loading as well as on status changes, so a freshly loaded form starts
			// clean.
			Dirty = false;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cb_Client;
		private System.Windows.Forms.TextBox t_BadgeNum;
		private System.Windows.Forms.ComboBox cb_BadgeType;
		private System.Windows.Forms.DateTimePicker dt_Issued;
		private System.Windows.Forms.ToolStrip toolBar1;
		private System.Windows.Forms.ToolStripButton tb_Issue;
		private System.Windows.Forms.ToolStripButton tb_Deny;
		private System.Windows.Forms.ToolStripButton toolBarButton3;
		private System.Windows.Forms.ToolStripButton tb_Reissue;
		private System.Windows.Forms.ToolStripButton tb_Renew;
		private System.Windows.Forms.ToolStripButton toolBarButton1;
		private System.Windows.Forms.ToolStripButton tb_Suspend;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label l_TestStatus;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label l_TestType;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button b_EditTest;
		private System.Windows.Forms.DateTimePicker dt_Exp;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label l_Person;
		private System.Windows.Forms.Button b_Person;
		private System.Windows.Forms.ImageList toolbarIcons;
		private System.Windows.Forms.ToolStripButton tb_Reactivate;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox t_Comments;
		private System.Windows.Forms.Button b_SelectTest;
		private System.Windows.Forms.Label l_PrepayWarning;
		private System.Windows.Forms.Button b_InsertTest;
		private System.Windows.Forms.Button b_Subcontractor;
		private System.Windows.Forms.Label l_Subcontractor;
		private System.Windows.Forms.TextBox t_AltText;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox t_LookupPrefix;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer-generated layout. Event handlers are wired here except for the comments
		/// TextChanged hook, which the constructor adds.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditBadge));
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cb_Client = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.t_BadgeNum = new System.Windows.Forms.TextBox();
			this.cb_BadgeType = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.dt_Issued = new System.Windows.Forms.DateTimePicker();
			this.toolBar1 = new System.Windows.Forms.ToolStrip();
			this.toolbarIcons = new System.Windows.Forms.ImageList(this.components);
			this.tb_Issue = new System.Windows.Forms.ToolStripButton();
			this.tb_Renew = new System.Windows.Forms.ToolStripButton();
			this.tb_Deny = new System.Windows.Forms.ToolStripButton();
			this.toolBarButton3 = new System.Windows.Forms.ToolStripButton();
			this.tb_Reissue = new System.Windows.Forms.ToolStripButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolStripButton();
			this.tb_Suspend = new System.Windows.Forms.ToolStripButton();
			this.tb_Reactivate = new System.Windows.Forms.ToolStripButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.b_InsertTest = new System.Windows.Forms.Button();
			this.b_SelectTest = new System.Windows.Forms.Button();
			this.l_TestStatus = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.l_TestType = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.b_EditTest = new System.Windows.Forms.Button();
			this.dt_Exp = new System.Windows.Forms.DateTimePicker();
			this.label7 = new System.Windows.Forms.Label();
			this.l_Person = new System.Windows.Forms.Label();
			this.b_Person = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.t_Comments = new System.Windows.Forms.TextBox();
			this.l_PrepayWarning = new System.Windows.Forms.Label();
			this.b_Subcontractor = new System.Windows.Forms.Button();
			this.l_Subcontractor = new System.Windows.Forms.Label();
			this.t_AltText = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.t_LookupPrefix = new System.Windows.Forms.TextBox();
			this.toolBar1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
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
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cb_Client
			// 
			this.cb_Client.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cb_Client, "cb_Client");
			this.cb_Client.Name = "cb_Client";
			this.cb_Client.SelectedIndexChanged += new System.EventHandler(this.cb_Client_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// t_BadgeNum
			// 
			resources.ApplyResources(this.t_BadgeNum, "t_BadgeNum");
			this.t_BadgeNum.Name = "t_BadgeNum";
			this.t_BadgeNum.ReadOnly = true;
			// 
			// cb_BadgeType
			// 
			this.cb_BadgeType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cb_BadgeType, "cb_BadgeType");
			this.cb_BadgeType.Name = "cb_BadgeType";
			this.cb_BadgeType.SelectedIndexChanged += new System.EventHandler(this.cb_BadgeType_SelectedIndexChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// dt_Issued
			// 
			resources.ApplyResources(this.dt_Issued, "dt_Issued");
			this.dt_Issued.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_Issued.Name = "dt_Issued";
			this.dt_Issued.ShowCheckBox = true;
			// 
			// toolBar1
			// 
			this.toolBar1.ImageList = this.toolbarIcons;
			this.toolBar1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tb_Issue,
            this.tb_Renew,
            this.tb_Deny,
            this.toolBarButton3,
            this.tb_Reissue,
            this.toolBarButton1,
            this.tb_Suspend,
            this.tb_Reactivate});
			resources.ApplyResources(this.toolBar1, "toolBar1");
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolBar1_ButtonClick);
			// 
			// toolbarIcons
			// 
			this.toolbarIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.toolbarIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("toolbarIcons.ImageStream")));
			this.toolbarIcons.TransparentColor = System.Drawing.Color.Transparent;
			this.toolbarIcons.Images.SetKeyName(0, "");
			this.toolbarIcons.Images.SetKeyName(1, "");
			this.toolbarIcons.Images.SetKeyName(2, "");
			this.toolbarIcons.Images.SetKeyName(3, "");
			this.toolbarIcons.Images.SetKeyName(4, "");
			this.toolbarIcons.Images.SetKeyName(5, "");
			// 
			// tb_Issue
			// 
			resources.ApplyResources(this.tb_Issue, "tb_Issue");
			this.tb_Issue.Name = "tb_Issue";
			// 
			// tb_Renew
			// 
			resources.ApplyResources(this.tb_Renew, "tb_Renew");
			this.tb_Renew.Name = "tb_Renew";
			// 
			// tb_Deny
			// 
			resources.ApplyResources(this.tb_Deny, "tb_Deny");
			this.tb_Deny.Name = "tb_Deny";
			// 
			// toolBarButton3
			// 
			this.toolBarButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolBarButton3.Name = "toolBarButton3";
			resources.ApplyResources(this.toolBarButton3, "toolBarButton3");
			// 
			// tb_Reissue
			// 
			resources.ApplyResources(this.tb_Reissue, "tb_Reissue");
			this.tb_Reissue.Name = "tb_Reissue";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolBarButton1.Name = "toolBarButton1";
			resources.ApplyResources(this.toolBarButton1, "toolBarButton1");
			// 
			// tb_Suspend
			// 
			resources.ApplyResources(this.tb_Suspend, "tb_Suspend");
			this.tb_Suspend.Name = "tb_Suspend";
			// 
			// tb_Reactivate
			// 
			resources.ApplyResources(this.tb_Reactivate, "tb_Reactivate");
			this.tb_Reactivate.Name = "tb_Reactivate";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.b_InsertTest);
			this.groupBox1.Controls.Add(this.b_SelectTest);
			this.groupBox1.Controls.Add(this.l_TestStatus);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.l_TestType);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.b_EditTest);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// b_InsertTest
			// 
			resources.ApplyResources(this.b_InsertTest, "b_InsertTest");
			this.b_InsertTest.Name = "b_InsertTest";
			this.b_InsertTest.Click += new System.EventHandler(this.b_InsertTest_Click);
			// 
			// b_SelectTest
			// 
			resources.ApplyResources(this.b_SelectTest, "b_SelectTest");
			this.b_SelectTest.Name = "b_SelectTest";
			this.b_SelectTest.Click += new System.EventHandler(this.b_SelectTest_Click);
			// 
			// l_TestStatus
			// 
			resources.ApplyResources(this.l_TestStatus, "l_TestStatus");
			this.l_TestStatus.Name = "l_TestStatus";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// l_TestType
			// 
			resources.ApplyResources(this.l_TestType, "l_TestType");
			this.l_TestType.Name = "l_TestType";
			this.l_TestType.UseMnemonic = false;
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// b_EditTest
			// 
			resources.ApplyResources(this.b_EditTest, "b_EditTest");
			this.b_EditTest.Name = "b_EditTest";
			this.b_EditTest.Click += new System.EventHandler(this.b_EditTest_Click);
			// 
			// dt_Exp
			// 
			resources.ApplyResources(this.dt_Exp, "dt_Exp");
			this.dt_Exp.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_Exp.Name = "dt_Exp";
			this.dt_Exp.ShowCheckBox = true;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// l_Person
			// 
			resources.ApplyResources(this.l_Person, "l_Person");
			this.l_Person.Name = "l_Person";
			// 
			// b_Person
			// 
			resources.ApplyResources(this.b_Person, "b_Person");
			this.b_Person.Name = "b_Person";
			this.b_Person.Click += new System.EventHandler(this.b_Person_Click);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// t_Comments
			// 
			resources.ApplyResources(this.t_Comments, "t_Comments");
			this.t_Comments.Name = "t_Comments";
			// 
			// l_PrepayWarning
			// 
			resources.ApplyResources(this.l_PrepayWarning, "l_PrepayWarning");
			this.l_PrepayWarning.Name = "l_PrepayWarning";
			// 
			// b_Subcontractor
			// 
			resources.ApplyResources(this.b_Subcontractor, "b_Subcontractor");
			this.b_Subcontractor.Name = "b_Subcontractor";
			this.b_Subcontractor.Click += new System.EventHandler(this.b_Subcontractor_Click);
			// 
			// l_Subcontractor
			// 
			resources.ApplyResources(this.l_Subcontractor, "l_Subcontractor");
			this.l_Subcontractor.Name = "l_Subcontractor";
			// 
			// t_AltText
			// 
			resources.ApplyResources(this.t_AltText, "t_AltText");
			this.t_AltText.Name = "t_AltText";
			this.t_AltText.TextChanged += new System.EventHandler(this.t_AltText_TextChanged);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// t_LookupPrefix
			// 
			resources.ApplyResources(this.t_LookupPrefix, "t_LookupPrefix");
			this.t_LookupPrefix.Name = "t_LookupPrefix";
			this.t_LookupPrefix.TextChanged += new System.EventHandler(this.t_LookupPrefix_TextChanged);
			// 
			// EditBadge
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.t_LookupPrefix);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.t_AltText);
			this.Controls.Add(this.l_Subcontractor);
			this.Controls.Add(this.b_Subcontractor);
			this.Controls.Add(this.l_PrepayWarning);
			this.Controls.Add(this.t_Comments);
			this.Controls.Add(this.t_BadgeNum);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.l_Person);
			this.Controls.Add(this.b_Person);
			this.Controls.Add(this.dt_Exp);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.toolBar1);
			this.Controls.Add(this.dt_Issued);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cb_BadgeType);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cb_Client);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditBadge";
			this.ShowInTaskbar = false;
			this.toolBar1.ResumeLayout(false);
			this.toolBar1.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Buttons

		/// <summary>
		/// Opens the person editor. On anything but Cancel it takes the returned employee key,
		/// marks the form dirty and refreshes the name label.
		/// </summary>
		private void b_Person_Click(object sender, System.EventArgs e)
		{
			EditPerson editor = new EditPerson(mConnMgr, mEmployeeKey);
			if (editor.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			mEmployeeKey = editor.EmployeeKey;
			Dirty = true;
			LoadEmployee();
		}
		/// <summary>
		/// Checks the person, client and badge type in that order, showing one error for the first
		/// one missing.
		/// </summary>
		private bool VerifyCanStartTest()
		{
			if (mEmployeeKey == null)
			{
				MessageBox.Show(this, 
					"You must specify the person before editing the test information.",
					"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			else if (cb_Client.SelectedValue == null)
			{
				MessageBox.Show(this, 
					"You must specify the client before editing the test information.",
					"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			else if (cb_BadgeType.SelectedValue == null)
			{
				MessageBox.Show(this, 
					"You must specify the badge type before editing the test information.",
					"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the key of the selected badge type, or null when nothing is selected.
		/// </summary>
		private PrimaryKey GetBadgeTypeKey()
		{
			if (cb_BadgeType.SelectedItem == null)
			{
				return null;
			}
			BadgeTypeListItem item = (BadgeTypeListItem)cb_BadgeType.SelectedItem;

			return item.Key;
		}
		/// <summary>
		/// Looks up the selected badge type's FK_TestTypes in the database instead of using the
		/// list item's cached value, returning null when nothing is selected.
		/// </summary>
		private PrimaryKey GetTestTypeKey()
		{
			if (cb_BadgeType.SelectedItem == null)
			{
				return null;
			}

			BadgeTypeListItem item = (BadgeTypeListItem)cb_BadgeType.SelectedItem;

			return Query.QuickQuery(mConnMgr, item.Key, "badgetypes", "FK_TestTypes", (PrimaryKey)null);
		}
		/// <summary>
		/// GetEditTestWindowForBadge may return null, in which case there is no editor to show and
		/// nothing changes.
		/// </summary>
		private void b_NewTest_Click(object sender, System.EventArgs e)
		{
			PrimaryKey badgeType = GetBadgeTypeKey();
			EditTest editor = EditTest.GetEditTestWindowForBadge(mConnMgr, mBadgeKey);
			if (editor == null)
			{
				return;
			}

			if (editor.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			mTestKey = editor.TestSeriesKey;
			Dirty = true;
			LoadTest();
		}
		/// <summary>
		/// Lets the user pick an existing test series for this employee, filtered by the selected
		/// badge type's test type, and then reloads the test summary.
		/// </summary>
		private void b_SelectTest_Click(object sender, System.EventArgs e)
		{
			if (mEmployeeKey == null)
			{
				MessageBox.Show(this, "You must select an employee before selecting the test.", "Error");
				return;
			}

			PrimaryKey testType = GetTestTypeKey();
			TestList list = new TestList(mConnMgr, mEmployeeKey, testType, true);
			if (list.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			mTestKey = list.Selection;
			Dirty = true;
			LoadTest();
		}
		/// <summary>
		/// A new badge is saved first so that Badges.ViewTest has a badge key to open. The method
		/// stops if that save fails validation.
		/// </summary>
		private void b_EditTest_Click(object sender, System.EventArgs e)
		{
			if (cb_BadgeType.SelectedItem == null)
			{
				MessageBox.Show(this, "You must select a Badge Type first", "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			if (mBadgeKey == null)
			{
				if (DoSave() == false)
				{
					return;
				}
			}

			PrimaryKey testKey = Badges.ViewTest(mConnMgr, mBadgeKey);
			// The test key is replaced only when ViewTest returns a different, non-null key. The
			// summary is reloaded either way, since the test's status may have changed.
			if ((mTestKey != testKey) && (testKey != null))
			{
				mTestKey = testKey;
				Dirty = true;
			}
			LoadTest();
		}
		/// <summary>
		/// Ignores reselection of the same client. A real change clears the badge number so DoSave
		/// assigns one for the new client, then reloads the allowed badge types.
		/// </summary>
		private void cb_Client_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (cb_Client.SelectedValue == null)
			{
				return;
			}
			if (mClientKey != null)
			{
				if (mClientKey.Index == (long)cb_Client.SelectedValue)
				{
					return;
				}
			}

			mClientKey = new PrimaryKey((long)cb_Client.SelectedValue, PrimaryKey.EOwner.eUnknown);
			Dirty = true;
			t_BadgeNum.Text = "";
			mBadgeNum = null;
			LoadBadgeTypes();
		}
		/// <summary>
		/// All three keys are needed to write a valid badge row. Passing false checks silently.
		/// </summary>
		private bool VerifyBasicInformation(bool inShowError)
		{
			if (mClientKey == null || mBadgeTypeKey == null || mEmployeeKey == null)
			{
				if (inShowError == true)
				{
					MessageBox.Show(this, "You must select the person, company, and badge type before proceeding.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns true without writing when nothing changed. Otherwise it validates, assigns a
		/// badge number if needed, inserts or updates the row, and then reconciles test results for
		/// a changed badge type.
		/// </summary>
		private bool DoSave()
		{
			if (Dirty == false)
			{
				return true;
			}

			if (VerifyBasicInformation(true) == false)
			{
				return false;
			}
			if (mBadgeNum == null)
			{
				// A null result from GetNextBadgeNum aborts the save before any row is written.
				mBadgeNum = Badges.GetNextBadgeNum(mConnMgr, mClientKey);
				if (mBadgeNum == null)
				{
					MessageBox.Show(this, "Cannot assign badge number.  Client may be invalid.", "Badge Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}

			// Both forms use the SET column list, and only the UPDATE form gets a WHERE clause.
			string sql = (mBadgeKey == null) ? "INSERT INTO badges" : "UPDATE badges";
			sql += " SET FK_Employees=@FK_Employees, FK_Clients=@FK_Clients, FK_BadgeTypes=@FK_BadgeTypes," +
				"Comments=@Comments, BadgeNum=@BadgeNum, Status=@Status, FK_AltClient=@FK_AltClient,AltTextBadge=@AltTextBadge, FK_ClientAuth=@FK_ClientAuth";
			// FK_Tests is written only when the test was changed in this session, so an untouched
			// series link is left alone.
			if (mTestKey != mOrigTestKey)
			{
				sql += ", FK_Tests=@FK_Tests";
			}
			if (mBadgeKey != null)
			{
				sql += " WHERE " + PrimaryKey.WhereClause;
			}

			NonQuery update = new NonQuery(mConnMgr, sql);
			if (mBadgeKey != null)
			{
				mBadgeKey.AddWhereParms(update);
			}
			update.AddInputParameter("@FK_Employees", mEmployeeKey);
			update.AddInputParameter("@FK_Clients", mClientKey);
			update.AddInputParameter("@FK_ClientAuth", mClientAuthKey);
			update.AddInputParameter("@FK_BadgeTypes", mBadgeTypeKey);
			update.AddInputParameter("@BadgeNum", mBadgeNum);
			update.AddInputParameter("@Status", (int)mStatus);
			// Alt text is stored as null when it is empty or when the field is disabled for the
			// selected type, so text left over from another type is not saved.
			update.AddInputParameter("@AltTextBadge", ((t_AltText.Text.Length == 0) || (!t_AltText.Enabled)) ? null : t_AltText.Text);
			if (mTestKey != mOrigTestKey)
			{
				update.AddInputParameter("@FK_Tests", mTestKey);
			}
			if (t_Comments.Text.Length == 0)
			{
				update.AddInputParameter("@Comments", null);
			}
			else
			{
				update.AddInputParameter("@Comments", t_Comments.Text);
			}

			// We want to support a different subcontractor for each badge if users desire, but
			// we want a way to let users specify a default in admin.  So if a new badge is issued,
			// we set that default.
			if (mSubcontractor == null && mBadgeKey == null && cb_BadgeType.SelectedItem != null)
			{
				BadgeTypeListItem item = (BadgeTypeListItem)cb_BadgeType.SelectedItem;
				mSubcontractor = item.DefAltClient;
			}
			update.AddInputParameter("@FK_AltClient", mSubcontractor);
			
			// The key returned by Run becomes mBadgeKey. Later steps in the same session, such as
			// editing the test or a toolbar action, use that key.
			mBadgeKey = update.Run(mBadgeKey);
			update.Close();

			FixChangesInBadgeType();

			return true;
		}


		/// <summary>
		/// Runs only when an existing badge moved from one known badge type to another and has a
		/// top-level test result. It points that result at the new type's test, adds missing
		/// subtests and offers to delete unneeded ones.
		/// </summary>
		private void FixChangesInBadgeType()
		{
			if (mBadgeTypeKey == null || mOrigBadgeTypeKey == null)
			{
				return;
			}
			if (mOrigBadgeTypeKey == mBadgeTypeKey)
			{
				return;
			}
			if (mBadgeKey == null)
			{
				return;
			}
			if (mTestResultKey == null)
			{
				return;
			}

			// If we've switched to a new testtype, we may need to insert/remove tests,
			// which requires updating the testresults table.

			BadgeTypeListItem item = (BadgeTypeListItem)cb_BadgeType.SelectedItem;
			if (item == null)
			{
				return;
			}


			// Update the testresults to point to the new badge type
			string sql = "UPDATE testresults SET FK_TestTypes=@FK_TestTypes WHERE "+PrimaryKey.WhereClause;
			NonQuery nonquery = new NonQuery(mConnMgr, sql);
			mTestResultKey.AddWhereParms(nonquery);
			// The new test type is taken from the selected list item, so it matches what the user
			// chose rather than a fresh database read.
			nonquery.AddInputParameter("@FK_TestTypes", item.TestType);
			nonquery.Run();


			// Get the tests we need for the new badge type.
			sql = "SELECT SubTest AS TestType FROM testdeps WHERE MainTest=@MainTest";
			Query select = new Query(mConnMgr, sql, "testdeps", false);
			select.AddInputParameter("@MainTest", item.TestType);
			DataTable needed = select.Run();

			// Get the tests that we've got pre-existing for us.
			sql = "SELECT FK_TestTypes AS TestType, testresults.PK_Index, Name FROM testresults INNER JOIN testtypes "+
				" ON testresults.FK_TestTypes=testtypes.PK_Index WHERE FK_TestSeries=@FK_TestSeries "+
				" AND ParentTest IS NOT NULL ";
			select.Reset(sql);
			select.AddInputParameter("@FK_TestSeries", mTestKey);
			DataTable used = select.Run();

			// For any test that we need but we don't have, insert a record
			foreach (DataRow need in needed.Rows)
			{
				bool found = false;
				long type = (long)need["TestType"];

				foreach (DataRow use in used.Rows)
				{
					if (type == (long)use["TestType"])
					{
						found = true;
						break;
					}
				}
				if (found == false)
				{
					sql = "INSERT testresults SET FK_TestTypes=@FK_TestTypes, FK_TestSeries=@FK_TestSeries, SubTest=@SubTest, ParentTest=@ParentTest";
					nonquery.Reset(sql);
					nonquery.AddInputParameter("@FK_TestTypes", need["TestType"]);
					nonquery.AddInputParameter("@FK_TestSeries", mTestKey);
					nonquery.AddInputParameter("@SubTest", true);
					nonquery.AddInputParameter("@ParentTest", mTestResultKey);
					nonquery.Run();
				}
			}

			// For any test that's not needed, remove it.
			foreach (DataRow use in used.Rows)
			{
				bool found = false;
				long type = (long)use["TestType"];

				foreach (DataRow need in needed.Rows)
				{
					if (type == (long)need["TestType"])
					{
						found = true;
						break;
					}
				}
				if (found == false)
				{
					DialogResult result = MessageBox.Show(this, string.Format("The test type '{0}' is not used with the new badge type.  Do you want to remove this test entry?", use["Name"]), "Delete Test Entry?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					// Any answer other than No deletes the row. Each unneeded test is asked about
					// separately.
					if (result != DialogResult.No)
					{
						sql = "DELETE FROM testresults WHERE PK_Index=@PK_Index";
						nonquery.Reset(sql);
						nonquery.AddInputParameter("@PK_Index", use["PK_Index"]);
						nonquery.Run();
					}
				}
			}
			nonquery.Close();
			select.Close();
		}

		/// <summary>
		/// Does nothing, and leaves the form open, when nothing changed. Otherwise it saves and
		/// closes with OK.
		/// </summary>
		private void b_Save_Click(object sender, EventArgs e)
		{
			if (Dirty == true)
			{
				// Once a badge has left the Open and Renew states, a changed test series cannot be
				// saved. The user must renew the badge first.
				if (mStatus != Badges.EStatus.eOpen && mStatus != Badges.EStatus.eRenew &&
					(mTestKey != mOrigTestKey))
				{
					MessageBox.Show(this, 
						"This badge has already been processed.  You cannot save the record with a new test.  If you need to specify a new test, you must renew the badge first then select or create the new test.", 
						"Cannot Save", 
						MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}

				if (DoSave() == false)
				{
					return;
				}
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// Copies the chosen type's keys into the form state. It also builds the warning text from
		/// the prepay and suspended flags, showing the label only when there is some text, and
		/// decides whether alt text is editable.
		/// </summary>
		private void cb_BadgeType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cb_BadgeType.SelectedItem == null)
			{
				mBadgeTypeKey = null;
				l_PrepayWarning.Text = "";
				l_PrepayWarning.Visible = false;
				t_AltText.Enabled = false;
			}
			else
			{
				BadgeTypeListItem	item = (BadgeTypeListItem)cb_BadgeType.SelectedItem;
				mBadgeTypeKey = item.Key;
				mClientAuthKey = item.ClientAuth;
				bool prepay = item.Prepay;
				bool suspended = item.Suspended;
				l_PrepayWarning.Text = "";
				if (prepay)
				{
					l_PrepayWarning.Text += "Pre-payment is required.  ";
				}
				if (suspended)
				{
					l_PrepayWarning.Text += "This client is suspended - no badges may be issued.  ";
				}
				l_PrepayWarning.Visible = l_PrepayWarning.Text.Length > 0;
				t_AltText.Enabled = (item.AltText != null) && (item.AllowAltTextOverride);

			}
			Dirty = true;
		}

		#endregion
		#region Toolbar
		/// <summary>
		/// The save result is not checked here. A failed Issue keeps the form open, and success
		/// closes it with OK.
		/// </summary>
		private void DoIssue()
		{
			if (VerifyBasicInformation(true) == false)
			{
				return;
			}
			DoSave();
			if (Badges.Issue(mConnMgr, mBadgeKey, false) == false)
			{
				return;
			}

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void DoDeny()
		{
			if (VerifyBasicInformation(true) == false)
			{
				return;
			}
			DoSave();
			if (Badges.Deny(mConnMgr, mBadgeKey, false, null) == false)
			{
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		private void DoReactivate()
		{
			if (VerifyBasicInformation(true) == false)
			{
				return;
			}
			DoSave();
			if (Badges.Reactivate(mConnMgr, mBadgeKey) == false)
			{
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		private void DoReissue()
		{
			if (VerifyBasicInformation(true) == false)
			{
				return;
			}
			DoSave();
			if (Badges.Reissue(mConnMgr, mBadgeKey) == false)
			{
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		/// <summary>
		/// Renew does not save the form. It needs an existing badge, switches the form to the
		/// renewed badge's key and reloads everything from that row.
		/// </summary>
		private void DoRenew()
		{
			if (VerifyBasicInformation(true) == false)
			{
				return;
			}

			if (mBadgeKey == null)
			{
				MessageBox.Show(this, "Only previously issued badges can be renewed.", "Cannot Renew Badge", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			PrimaryKey renewedBadge = Badges.Renew(mConnMgr, mBadgeKey);
			if (renewedBadge == null)
			{
				return;
			}
			mBadgeKey = renewedBadge;
			this.LoadData();
		}
		private void DoSuspend()
		{
			if (VerifyBasicInformation(true) == false)
			{
				return;

			}
			DoSave();
			if (Badges.Suspend(mConnMgr, mBadgeKey) == false)
			{
				return;
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Dispatches toolbar clicks by item. Clicks on the two other toolbar items fall through
		/// and do nothing.
		/// </summary>
		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
			if (e.ClickedItem == tb_Deny)
			{
				DoDeny();
			}
			else if (e.ClickedItem == tb_Issue)
			{
				DoIssue();
			}
			else if (e.ClickedItem == tb_Reactivate)
			{
				DoReactivate();
			}
			else if (e.ClickedItem == tb_Reissue)
			{
				DoReissue();
			}
			else if (e.ClickedItem == tb_Renew)
			{
				DoRenew();
			}
			else if (e.ClickedItem == tb_Suspend)
			{
				DoSuspend();
			}
		}


		#endregion

		/// <summary>
		/// Adds supplemental subtests to the current series. Types already in the series are hidden
		/// unless Shift is held, and each chosen test can be billed to the client.
		/// </summary>
		private void b_InsertTest_Click(object sender, System.EventArgs e)
		{
			if (mTestKey == null) 
			{
				MessageBox.Show(this, "You must create a test enty before you can insert additional tests.");
				return;
			}

			string sql = "SELECT FK_TestTypes FROM testresults WHERE FK_TestSeries=@FK_TestSeries";
			Query select = new Query(mConnMgr, sql, "testresults", false);
			select.AddInputParameter("@FK_TestSeries", mTestKey);
			DataTable existing = select.Run();
			string where = null;
			// Holding Shift skips the exclusion list, so test types already present can be added
			// again.
			if (existing.Rows.Count > 0 && HQ.App.Utilities.IsShiftKeyDown() == false)
			{
				where = PrimaryKey.BuildList("FK_TestTypes", existing);
			}

			sql = "SELECT testtypes.PK_Index, testtypes.Name, testtypes.Type FROM testtypes WHERE Deprecated=@Deprecated AND FK_Contracts IS NULL";
			if (where != null)
			{
				sql += " AND PK_Index NOT IN " + where;
			}
			select.Reset(sql);
			select.AddInputParameter("@Deprecated", false);
			DataTable tests = select.Run();
			select.Close();

			PKListDialog insert = new PKListDialog("Insert Test", "Select a test type to insert:", true);
			insert.AddColumn("Test Name", 200);
			insert.AddColumn("Test Type", 100);
			foreach (DataRow row in tests.Rows)
			{
				string type = Tests.TypeName((Tests.ETestTypes)(long)row["Type"]);
				string[] items = {row["Name"] as string, type};
				insert.AddRow(row, items);
			}
			if (insert.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			List<PKListItem> list = insert.GetSelection();


			string insertSQL = "INSERT INTO testresults SET FK_TestTypes=@FK_TestTypes, FK_TestAnswers=@FK_TestAnswers,"+
				"Comments=@Comments, FK_TestSeries=@FK_TestSeries, SubTest=@SubTest, ParentTest=@ParentTest, TestDate=@TestDate";

			NonQuery inserter = new NonQuery(mConnMgr, insertSQL);

			bool somethingAdded = false;
			foreach (PKListItem item in list)
			{
				DialogResult result = MessageBox.Show(this, "Will the supplemental test '"+item.Text+"' be billed to the client?", "Bill for "+ item.Text, 
					MessageBoxButtons.YesNoCancel);
				// Yes records a charge and inserts, No inserts without a charge, and Cancel skips
				// that test only.
				if (result != DialogResult.Cancel)
				{
					if (result == DialogResult.Yes)
					{
						Badges.RecordCharge_Badge(mConnMgr, Badges.EChargeType.eTest_SupplementalTest, mBadgeKey, null, item.Text);
					}
					inserter.Reset(insertSQL);
					inserter.AddInputParameter("@FK_TestTypes", item.Key);
					inserter.AddInputParameter("@FK_TestAnswers", null);
					inserter.AddInputParameter("@Comments", "");
					inserter.AddInputParameter("@FK_TestSeries", mTestKey);
					inserter.AddInputParameter("@SubTest", true);
					inserter.AddInputParameter("@ParentTest", mTestResultKey);
					inserter.AddInputParameter("@TestDate", DateTime.Now);
					inserter.Run();
					somethingAdded = true;
				}
			}
			if (somethingAdded)
			{
				// Per user request, we only want the test to be locked after they press "OK" and not
				// automatically.  If they open it back up again and press cancel, they've generally
				// done enough to fix it in preparation for a re-exam anyways.
				sql = "UPDATE testseries SET Locked=@Locked WHERE "+PrimaryKey.WhereClause;
				inserter.Reset(sql);
				mTestKey.AddWhereParms(inserter);
				inserter.AddInputParameter("@Locked", Tests.FALSE);
				inserter.Run();

				if (mBadgeKey != null)
				{
					// An issued badge is moved to the exam-override status once tests are added,
					// and the test editor is then opened on the same series.
					if (mStatus == Badges.EStatus.eIssued || mStatus == Badges.EStatus.eIssuedWithOverride)
					{
						sql = "UPDATE badges SET Status=@Status WHERE "+PrimaryKey.WhereClause;
						inserter.Reset(sql);
						mBadgeKey.AddWhereParms(inserter);
						inserter.AddInputParameter("@Status", (int)Badges.EStatus.eExamOverride);
						inserter.Run();
					}
				}
				b_EditTest_Click(this, null);
			}

			inserter.Close();
		}

		/// <summary>
		/// Offers the badge-eligible clients other than the badge's own client. It prefers the
		/// client currently selected in the combo over the stored mClientKey.
		/// </summary>
		private void b_Subcontractor_Click(object sender, System.EventArgs e)
		{
			PrimaryKey whichClient = mClientKey;
			if (cb_Client.SelectedIndex >= 0)
			{
				whichClient = new PrimaryKey((long)cb_Client.SelectedValue, PrimaryKey.EOwner.eUnknown);
			}

			string where = PrimaryKey.BuildList(mConnMgr.GetAllDivisionsForCurrentUser(), false);

			string sql =
				"SELECT clients.PK_Index, clients.Name, clients.Prefix FROM clients "+
				"INNER JOIN contracts ON contracts.FK_Clients=clients.PK_Index AND contracts.ContractType=@ContractType "+
				"WHERE clients.PK_Index <> @ClientKey AND " +
				"  clients.Status=@Status AND clients.Classification=@Classification  " +
				"  AND contracts.Status<=@ContractStatus  " +
				"  AND (clients.FK_Divisions IN " + where + " OR contracts.FK_Divisions IN " + where + ") ORDER BY clients.Name";

			Query select = new Query(mConnMgr, sql, "clients", false);
			select.AddInputParameter("@Status", 200);
			select.AddInputParameter("@ContractStatus", (int)Contract.EStatus.eIndefinite);
			select.AddInputParameter("@ClientKey", whichClient);
			select.AddInputParameter("@Classification", (int)Client.EClassification.eClient);
			select.AddInputParameter("@ContractType", (int)Contract.EContractType.eBadging);
			System.Data.DataTable table = select.Run();
			select.Close();


			PickSimple picker = new PickSimple(mConnMgr, "Select Subcontractor", "Select the subcontractor for this badge:", "clients", new string[]{"Name"}, "{0}", "Subcontractor", false, table);
			if (picker.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			mSubcontractor = picker.Selection;
			l_Subcontractor.Text = picker.SelectionName;
			Dirty = true;
		}

		private void t_AltText_TextChanged(object sender, EventArgs e)
		{
			Dirty = true;
		}

		/// <summary>
		/// Acts only when exactly three characters have been typed. It compares them
		/// case-insensitively with each client's Prefix, so "abc" selects a client with prefix
		/// "ABC", and when several match, the last one in the list is selected.
		/// </summary>
		private void t_LookupPrefix_TextChanged(object sender, EventArgs e)
		{
			if (t_LookupPrefix.Text.Length != 3)
			{
				return;
			}
			string prefix = t_LookupPrefix.Text.ToUpper();
			foreach (DataRow row in ((DataTable)cb_Client.DataSource).Rows)
			{
				string match = row["Prefix"] as string;
				if (match == null)
				{
					continue;
				}
				match = match.ToUpper();
				if (prefix.CompareTo(match) == 0)
				{
					cb_Client.SelectedValue = row["PK_Index"];
				}
			}
		}


		// The list items used with the dropdowns:
		class BadgeTypeListItem : PKListItem
		{
			/// <summary>
			/// Combo item carrying one badgetypes row joined with its badge_clientauth row. Keys
			/// whose column is null stay null.
			/// </summary>
			bool			mPrepay;
			bool			mSuspended;
			PrimaryKey		mDefAltClient;
			PrimaryKey		mClientAuth;
			PrimaryKey		mTestType;
			string			mAltText;
			bool			mAllowAltTextOverride;

			/// <summary>
			/// The shown text is the Descr column, with the alternate text appended when present.
			/// For example, Descr "Visitor" with AltText "Escort" becomes "Visitor - Escort".
			/// </summary>
			public	BadgeTypeListItem(DataRow inRow) : base(inRow, inRow["Descr"] as string)
			{
				mPrepay = Query.ExtractBool(inRow, "Prepay", false);
				mSuspended = Query.ExtractBool(inRow, "Suspended", false);
				if (inRow.IsNull("DefAltClient") == false)
				{
					mDefAltClient = new PrimaryKey(inRow, "DefAltClient", PrimaryKey.EOwner.eUnknown);
				}
				if (inRow.IsNull("ClientAuth") == false)
				{
					mClientAuth = new PrimaryKey(inRow, "ClientAuth", PrimaryKey.EOwner.eUnknown);
				}
				if (inRow.IsNull("FK_TestTypes") == false)
				{
					mTestType = new PrimaryKey(inRow, "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
				}
				mAltText = inRow["AltText"] as string;
				mAllowAltTextOverride = Query.ExtractBool(inRow, "AllowAltTextOverride", false);
				if (mAltText != null)
				{
					this.Text = string.Format("{0} - {1}", this.Text, mAltText);
				}
			}

			public bool Prepay
			{
				get
				{
					return mPrepay;
				}
			}
			public bool Suspended
			{
				get
				{
					return mSuspended;
				}
			}
			public PrimaryKey DefAltClient
			{
				get
				{
					return mDefAltClient;
				}
			}
			public PrimaryKey ClientAuth
			{
				get
				{
					return mClientAuth;
				}
			}
			public PrimaryKey TestType
			{
				get
				{
					return mTestType;
				}
			}

			public string AltText
			{
				get
				{
					return mAltText;
				}
			}
			public bool AllowAltTextOverride
			{
				get
				{
					return mAllowAltTextOverride;
				}
			}
		}
	}
}
