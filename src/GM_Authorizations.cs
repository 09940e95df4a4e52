/*
 * A modal dialog that edits one employee's authorization rows, each pairing an owner (a site,
 * contract, client or division, or no owner at all) with a permission bit mask. The constructor
 * loads the rows into the list view and into mSites, then UpdateUI syncs the check boxes to the
 * selected row. Check box handlers flip one bit on the selected item. Add and remove change only
 * the in-memory list. Nothing reaches the database until Save walks mSites and issues a DELETE,
 * INSERT or UPDATE per item by its Deleted, New and Changed flags.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

namespace HQ
{
	public class GM_Authorizations : System.Windows.Forms.Form
	{
		ConnMgr mConnMgr;
		PrimaryKey mEmployeeKey;

		/// <summary>
		/// Holds every item loaded or added, including ones later removed from the list view, so
		/// Save can still find removed items and delete their rows.
		/// </summary>
		ArrayList mSites		= new ArrayList();

		/// <summary>
		/// Returns the first selected item, or null when nothing is selected; every handler and
		/// UpdateUI treat null as "nothing to edit".
		/// </summary>
		protected GMAuthListItem Selection
		{
			get
			{
				if (this.lv_Sites.SelectedItems.Count == 0)
					return null;
				return (GMAuthListItem) this.lv_Sites.SelectedItems[0];
			}
		}

		private System.Windows.Forms.ListView lv_Sites;
		private System.Windows.Forms.ColumnHeader ch_Site;
		private System.Windows.Forms.ColumnHeader ch_Perms;
	
		public GM_Authorizations(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			InitializeComponent();

			mConnMgr		= inConnMgr;
			mEmployeeKey	= inEmployeeKey;

			// Nothing is selected right after loading, so UpdateUI then disables and clears all
			// the permission boxes.
			LoadData();
			UpdateUI();
		}

		#region LoadData()
		protected void LoadData()
		{
			// Each row is LEFT JOINed to all four owner tables on OwnerKey, so whichever table
			// holds that key fills its name column. GMAuthListItem then reads only the column that
			// matches OwnerType.
			string sql = "SELECT gm_auths.*, sites.Name AS SiteName, contracts.Name AS ContractName,clients.Name AS clientName, divisions.Name AS DivName FROM gm_auths LEFT JOIN sites ON gm_auths.OwnerKey=sites.PK_Index LEFT JOIN contracts ON gm_auths.OwnerKey=contracts.PK_Index LEFT JOIN clients ON gm_auths.OwnerKey=clients.PK_Index LEFT JOIN divisions ON gm_auths.OwnerKey=divisions.PK_Index WHERE FK_Employees=@FK_Employees";
			Query query = new Query(mConnMgr, sql, "gm_auths",false);
			mEmployeeKey.AddWhereParms(query, "@FK_Employees");
			DataTable data = query.Run();
			query.Close();

			// Each item goes into both the view and mSites; later edits go through the shared item
			// object, so both collections see them.
			foreach (DataRow data_row in data.Rows)
			{
				GMAuthListItem li = new GMAuthListItem(data_row);
				lv_Sites.Items.Add(li);
				mSites.Add(li);
			}
		}
		#endregion
		#region Dispose()
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Windows Form Designer generated code
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_AddSite;
		private System.Windows.Forms.Button b_RemoveSite;
		private System.Windows.Forms.CheckBox cb_AllowAdd;
		private System.Windows.Forms.CheckBox cb_AllowDel;
		private System.Windows.Forms.CheckBox c_AllowSettings;
		private System.Windows.Forms.CheckBox c_AllowNetStatus;
		private System.Windows.Forms.CheckBox c_RecordWaypoints;
		private System.Windows.Forms.CheckBox c_AllowExit;
		private System.Windows.Forms.CheckBox c_CreateWaypoints;
		private System.Windows.Forms.CheckBox c_ViewStatus;
		private System.Windows.Forms.CheckBox c_AllowTracking;
		private System.Windows.Forms.CheckBox c_CreateIR;
		private System.Windows.Forms.CheckBox c_CreateCS;
		private System.ComponentModel.Container components = null;

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GM_Authorizations));
			this.lv_Sites = new System.Windows.Forms.ListView();
			this.ch_Site = new System.Windows.Forms.ColumnHeader();
			this.ch_Perms = new System.Windows.Forms.ColumnHeader();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_AddSite = new System.Windows.Forms.Button();
			this.b_RemoveSite = new System.Windows.Forms.Button();
			this.cb_AllowAdd = new System.Windows.Forms.CheckBox();
			this.cb_AllowDel = new System.Windows.Forms.CheckBox();
			this.c_AllowSettings = new System.Windows.Forms.CheckBox();
			this.c_AllowNetStatus = new System.Windows.Forms.CheckBox();
			this.c_RecordWaypoints = new System.Windows.Forms.CheckBox();
			this.c_AllowExit = new System.Windows.Forms.CheckBox();
			this.c_CreateWaypoints = new System.Windows.Forms.CheckBox();
			this.c_ViewStatus = new System.Windows.Forms.CheckBox();
			this.c_AllowTracking = new System.Windows.Forms.CheckBox();
			this.c_CreateIR = new System.Windows.Forms.CheckBox();
			this.c_CreateCS = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lv_Sites
			// 
			resources.ApplyResources(this.lv_Sites, "lv_Sites");
			this.lv_Sites.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.ch_Site,
																					   this.ch_Perms});
			this.lv_Sites.FullRowSelect = true;
			this.lv_Sites.Name = "lv_Sites";
			this.lv_Sites.UseCompatibleStateImageBehavior = false;
			this.lv_Sites.View = System.Windows.Forms.View.Details;
			this.lv_Sites.SelectedIndexChanged += new System.EventHandler(this.lv_Sites_SelectedIndexChanged);
			// 
			// ch_Site
			// 
			resources.ApplyResources(this.ch_Site, "ch_Site");
			// 
			// ch_Perms
			// 
			resources.ApplyResources(this.ch_Perms, "ch_Perms");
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
			// 
			// b_AddSite
			// 
			resources.ApplyResources(this.b_AddSite, "b_AddSite");
			this.b_AddSite.Name = "b_AddSite";
			this.b_AddSite.Click += new System.EventHandler(this.b_AddSite_Click);
			// 
			// b_RemoveSite
			// 
			resources.ApplyResources(this.b_RemoveSite, "b_RemoveSite");
			this.b_RemoveSite.Name = "b_RemoveSite";
			this.b_RemoveSite.Click += new System.EventHandler(this.b_RemoveSite_Click);
			// 
			// cb_AllowAdd
			// 
			resources.ApplyResources(this.cb_AllowAdd, "cb_AllowAdd");
			this.cb_AllowAdd.Name = "cb_AllowAdd";
			this.cb_AllowAdd.CheckedChanged += new System.EventHandler(this.cb_AllowAdd_CheckedChanged);
			// 
			// cb_AllowDel
			// 
			resources.ApplyResources(this.cb_AllowDel, "cb_AllowDel");
			this.cb_AllowDel.Name = "cb_AllowDel";
			this.cb_AllowDel.CheckedChanged += new System.EventHandler(this.cb_AllowDel_CheckedChanged);
			// 
			// c_AllowSettings
			// 
			resources.ApplyResources(this.c_AllowSettings, "c_AllowSettings");
			this.c_AllowSettings.Checked = true;
			this.c_AllowSettings.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_AllowSettings.Name = "c_AllowSettings";
			this.c_AllowSettings.CheckedChanged += new System.EventHandler(this.c_AllowSettings_CheckedChanged);
			// 
			// c_AllowNetStatus
			// 
			resources.ApplyResources(this.c_AllowNetStatus, "c_AllowNetStatus");
			this.c_AllowNetStatus.Name = "c_AllowNetStatus";
			this.c_AllowNetStatus.CheckedChanged += new System.EventHandler(this.c_AllowNetStatus_CheckedChanged);
			// 
			// c_RecordWaypoints
			// 
			resources.ApplyResources(this.c_RecordWaypoints, "c_RecordWaypoints");
			this.c_RecordWaypoints.Name = "c_RecordWaypoints";
			this.c_RecordWaypoints.CheckedChanged += new System.EventHandler(this.c_RecordWaypoints_CheckedChanged);
			// 
			// c_AllowExit
			// 
			resources.ApplyResources(this.c_AllowExit, "c_AllowExit");
			this.c_AllowExit.Name = "c_AllowExit";
			this.c_AllowExit.CheckedChanged += new System.EventHandler(this.c_AllowExit_CheckedChanged);
			// 
			// c_CreateWaypoints
			// 
			resources.ApplyResources(this.c_CreateWaypoints, "c_CreateWaypoints");
			this.c_CreateWaypoints.Name = "c_CreateWaypoints";
			this.c_CreateWaypoints.CheckedChanged += new System.EventHandler(this.c_CreateWaypoints_CheckedChanged);
			// 
			// c_ViewStatus
			// 
			resources.ApplyResources(this.c_ViewStatus, "c_ViewStatus");
			this.c_ViewStatus.Name = "c_ViewStatus";
			this.c_ViewStatus.CheckedChanged += new System.EventHandler(this.c_ViewStatus_CheckedChanged);
			// 
			// c_AllowTracking
			// 
			resources.ApplyResources(this.c_AllowTracking, "c_AllowTracking");
			this.c_AllowTracking.Name = "c_AllowTracking";
			this.c_AllowTracking.CheckedChanged += new System.EventHandler(this.c_AllowTracking_CheckedChanged);
			// 
			// c_CreateIR
			// 
			resources.ApplyResources(this.c_CreateIR, "c_CreateIR");
			this.c_CreateIR.Name = "c_CreateIR";
			this.c_CreateIR.CheckedChanged += new System.EventHandler(this.c_CreateIR_CheckedChanged);
			// 
			// c_CreateCS
			// 
			resources.ApplyResources(this.c_CreateCS, "c_CreateCS");
			this.c_CreateCS.Name = "c_CreateCS";
			this.c_CreateCS.CheckedChanged += new System.EventHandler(this.c_CreateCS_CheckedChanged);
			// 
			// GM_Authorizations
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_CreateCS);
			this.Controls.Add(this.c_CreateIR);
			this.Controls.Add(this.c_AllowTracking);
			this.Controls.Add(this.c_ViewStatus);
			this.Controls.Add(this.c_CreateWaypoints);
			this.Controls.Add(this.c_AllowExit);
			this.Controls.Add(this.c_RecordWaypoints);
			this.Controls.Add(this.c_AllowNetStatus);
			this.Controls.Add(this.c_AllowSettings);
			this.Controls.Add(this.cb_AllowDel);
			this.Controls.Add(this.cb_AllowAdd);
			this.Controls.Add(this.b_RemoveSite);
			this.Controls.Add(this.b_AddSite);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.lv_Sites);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "GM_Authorizations";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion
		#region b_AddSite_Click()
		private void b_AddSite_Click(object sender, System.EventArgs e)
		{
			// The picker opens with no preselected keys.
			PickContractSite dlg = new PickContractSite(mConnMgr, null, null, null, null, Contract.EContractType.eSecurity, PrimaryKey.EOwner.eUnknown, false);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;
			
			string sname = "";
			PrimaryKey.EOwner otype = PrimaryKey.EOwner.eUnknown;
			PrimaryKey okey = null;

			// The most specific pick wins, in the order site, contract, client, division. For
			// example, if the dialog returns both a site key and a contract key, the item is owned
			// by the site.
			if (dlg.SiteKey != null)
			{
				otype = PrimaryKey.EOwner.eSite;
				okey = dlg.SiteKey;
				sname = dlg.SiteName;
			}
			else if (dlg.ContractKey != null)
			{
				otype = PrimaryKey.EOwner.eContract;
				okey = dlg.ContractKey;
				sname = dlg.ContractName;
			}
			else if (dlg.ClientKey != null)
			{
				otype = PrimaryKey.EOwner.eClient;
				okey = dlg.ClientKey;
				sname = dlg.ClientName;
			}
			else if (dlg.DivisionKey != null)
			{
				otype = PrimaryKey.EOwner.eDivision;
				okey = dlg.DivisionKey;
				sname = dlg.DivisionName;
			}
			else
				return;	// Nothing was picked, so give up
			// The new item starts with the eNone mask and is flagged by its base class as not yet
			// in the database. Save relies on that flag to choose INSERT.
			GMAuthListItem li = new GMAuthListItem(sname, otype, okey);
			this.lv_Sites.Items.Add(li);
			this.mSites.Add(li);
			// Selecting the item fires SelectedIndexChanged, so UpdateUI shows its boxes, all
			// unchecked.
			li.Selected = true;
		}
		#endregion
		#region b_RemoveSite_Click()
		private void b_RemoveSite_Click(object sender, System.EventArgs e)
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
				return;
			// The item is only marked and dropped from the view. It stays in mSites so that Save
			// can issue the DELETE.
			li.Deleted = true;
			this.lv_Sites.Items.Remove(li);
		}
		#endregion

		#region cb_xyz_CheckedChanged()
		/// <summary>
		/// CheckedChanged also fires when UpdateUI assigns a differing Checked value while an item
		/// is selected. These handlers then run and Set flags that item as Changed.
		/// </summary>
		private void cb_AllowAdd_CheckedChanged(object sender, System.EventArgs e)
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
				return;
			li.Set(HQ.Guardsman.Options.EPerms.eAddItems, this.cb_AllowAdd.Checked);
		}

		private void cb_AllowDel_CheckedChanged(object sender, System.EventArgs e)
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
				return;
			li.Set(HQ.Guardsman.Options.EPerms.eDelItems, this.cb_AllowDel.Checked);
		}

		private void c_AllowSettings_CheckedChanged(object sender, System.EventArgs e)
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
				return;
			li.Set(HQ.Guardsman.Options.EPerms.eLogin, this.c_AllowSettings.Checked);
		}

		private void c_AllowNetStatus_CheckedChanged(object sender, System.EventArgs e)
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
				return;
			li.Set(HQ.Guardsman.Options.EPerms.eAllowNetStatus, this.c_AllowNetStatus.Checked);
		}

		private void c_RecordWaypoints_CheckedChanged(object sender, System.EventArgs e)
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
				return;
			li.Set(HQ.Guardsman.Options.EPerms.eAllowRecordWaypoint, this.c_RecordWaypoints.Checked);
		}

		private void c_AllowExit_CheckedChanged(object sender, System.EventArgs e)
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
				return;
			li.Set(HQ.Guardsman.Options.EPerms.eAllowExitApp, this.c_AllowExit.Checked);
		}

		private void c_CreateWaypoints_CheckedChanged(object sender, System.EventArgs e)
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
				return;
			li.Set(HQ.Guardsman.Options.EPerms.eAllowCreateWaypoint, this.c_CreateWaypoints.Checked);
		}
		
		private void c_CreateIR_CheckedChanged(object sender, System.EventArgs e)
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
				return;
			li.Set(HQ.Guardsman.Options.EPerms.eEmpDefault, this.c_CreateIR.Checked);
		}

		private void c_CreateCS_CheckedChanged(object sender, System.EventArgs e)
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
				return;
			li.Set(HQ.Guardsman.Options.EPerms.eAllowNewCS, this.c_CreateCS.Checked);
		}

		private void c_ViewStatus_CheckedChanged(object sender, System.EventArgs e)
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
				return;
			li.Set(HQ.Guardsman.Options.EPerms.eAllowStatus, this.c_ViewStatus.Checked);
		}

		private void c_AllowTracking_CheckedChanged(object sender, System.EventArgs e)
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
				return;
			li.Set(HQ.Guardsman.Options.EPerms.eAllowTracking, this.c_AllowTracking.Checked);
		}
		#endregion
		
		/// <summary>
		/// Mirrors the selected item's mask into the check boxes, or disables and clears them all
		/// when nothing is selected.
		/// </summary>
		protected void UpdateUI()
		{
			GMAuthListItem li = this.Selection;
			if (li == null)
			{
				// Clearing Checked here fires the handlers, but Selection is null, so they return
				// without touching any item.
				this.cb_AllowAdd.Enabled			= false;
				this.cb_AllowAdd.Checked			= false;
				this.cb_AllowDel.Enabled			= false;
				this.cb_AllowDel.Checked			= false;
				this.c_AllowSettings.Enabled		= false;
				this.c_AllowSettings.Checked		= false;
				this.c_AllowNetStatus.Enabled		= false;
				this.c_AllowNetStatus.Checked		= false;
				this.c_RecordWaypoints.Enabled		= false;
				this.c_RecordWaypoints.Checked		= false;
				this.c_AllowExit.Enabled			= false;
				this.c_AllowExit.Checked			= false;
				this.c_CreateWaypoints.Enabled		= false;
				this.c_CreateWaypoints.Checked		= false;
				this.c_CreateCS.Enabled				= false;
				this.c_CreateCS.Checked				= false;
				this.c_CreateIR.Enabled				= false;
				this.c_CreateIR.Checked				= false;
				this.c_ViewStatus.Enabled			= false;
				this.c_ViewStatus.Checked			= false;
				this.c_AllowTracking.Enabled		= false;
				this.c_AllowTracking.Checked		= false;
				this.b_RemoveSite.Enabled			= false;
				return;
			}

			// Each box is enabled, then checked from the item's mask through IsSet.
			this.cb_AllowAdd.Enabled			= true;
			this.cb_AllowAdd.Checked			= li.IsSet(HQ.Guardsman.Options.EPerms.eAddItems);
			this.cb_AllowDel.Enabled			= true;
			this.cb_AllowDel.Checked			= li.IsSet(HQ.Guardsman.Options.EPerms.eDelItems);
			this.c_AllowSettings.Enabled		= true;
			this.c_AllowSettings.Checked		= li.IsSet(HQ.Guardsman.Options.EPerms.eLogin);
			this.c_AllowNetStatus.Enabled		= true;
			this.c_AllowNetStatus.Checked		= li.IsSet(HQ.Guardsman.Options.EPerms.eAllowNetStatus);
			this.c_RecordWaypoints.Enabled		= true;
			this.c_RecordWaypoints.Checked		= li.IsSet(HQ.Guardsman.Options.EPerms.eAllowRecordWaypoint);
			this.c_AllowExit.Enabled			= true;
			this.c_AllowExit.Checked			= li.IsSet(HQ.Guardsman.Options.EPerms.eAllowExitApp);
			this.c_CreateWaypoints.Enabled		= true;
			this.c_CreateWaypoints.Checked		= li.IsSet(HQ.Guardsman.Options.EPerms.eAllowCreateWaypoint);
			this.c_CreateCS.Enabled				= true;
			this.c_CreateCS.Checked				= li.IsSet(HQ.Guardsman.Options.EPerms.eAllowNewCS);
			this.c_CreateIR.Enabled				= true;
			this.c_CreateIR.Checked				= li.IsSet(HQ.Guardsman.Options.EPerms.eEmpDefault);
			this.c_ViewStatus.Enabled			= true;
			this.c_ViewStatus.Checked			= li.IsSet(HQ.Guardsman.Options.EPerms.eAllowStatus);
			this.c_AllowTracking.Enabled		= true;
			this.c_AllowTracking.Checked		= li.IsSet(HQ.Guardsman.Options.EPerms.eAllowTracking);
			this.b_RemoveSite.Enabled			= true;
		}
		
		private void lv_Sites_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateUI();
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// Deleted is tested first. An item that was added and then removed before saving has
			// both Deleted and New set, so it is skipped and never reaches the database.
			foreach(GMAuthListItem li in this.mSites)
			{
				if (li.Deleted)
				{
					if (li.New == false)
					{
						// The WHERE text comes from PrimaryKey, and the item's own key fills its
						// parameters.
						string sql = "DELETE FROM gm_auths WHERE " + HQ.PrimaryKey.WhereClause;
						NonQuery delete = new NonQuery(this.mConnMgr, sql);
						li.Key.AddWhereParms(delete);
						delete.Run();
						delete.Close();
					}
				}
				else if (li.New)
				{	// Add a new row
					// New rows take the dialog's employee key together with the item's owner key,
					// owner type and mask.
					string sql = "INSERT gm_auths SET FK_Employees=@FK_Employees, OwnerKey=@OwnerKey, OwnerType=@OwnerType, GMPerms=@GMPerms";
					NonQuery add = new NonQuery(this.mConnMgr, sql);
					add.AddInputParameter("@FK_Employees", this.mEmployeeKey);
					add.AddInputParameter("@OwnerKey", li.OwnerKey);
					add.AddInputParameter("@OwnerType", (int) li.OwnerType);
					add.AddInputParameter("@GMPerms", (int) li.Perms);
					add.Run();
					add.Close();
				}
				else if (li.Changed)
				{	// Update an existing row
					// All four columns are rewritten, not just GMPerms, and the row is matched by
					// the item's own primary key.
					string sql = "UPDATE gm_auths SET FK_Employees=@FK_Employees, OwnerKey=@OwnerKey, OwnerType=@OwnerType, GMPerms=@GMPerms WHERE " + HQ.PrimaryKey.WhereClause;
					NonQuery update = new NonQuery(this.mConnMgr, sql);
					li.Key.AddWhereParms(update);
					update.AddInputParameter("@FK_Employees", this.mEmployeeKey);
					update.AddInputParameter("@OwnerKey", li.OwnerKey);
					update.AddInputParameter("@OwnerType", (int) li.OwnerType);
					update.AddInputParameter("@GMPerms", (int) li.Perms);
					update.Run();
					update.Close();
				}
			}
			// This runs only after every item has been handled. Setting DialogResult to OK tells
			// the caller that the changes were written.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// A list row with the owner name in column 0 and the mask text in column 1. It carries the
		/// owner key, owner type and permission mask that Save writes back.
		/// </summary>
		protected class GMAuthListItem: PKListItem
		{
			public GMAuthListItem(DataRow inRow)
				:base(inRow)
			{
				// A null OwnerKey column leaves mOwnerKey null, and the row is then labelled "All
				// Divisions".
				if (!inRow.IsNull("OwnerKey"))
					this.mOwnerKey	= new PrimaryKey(inRow, "OwnerKey", PrimaryKey.EOwner.eUnknown);
				// The stored integer is cast straight to the owner enum.
				this.mOwnerType		= (PrimaryKey.EOwner) (int) inRow["OwnerType"];

				if (this.mOwnerKey == null)
					this.Text		= "All Divisions";
				else
				{
					switch(this.mOwnerType)
					{
						// The `as string` cast yields null when the joined name is DBNull, for
						// example when no row in that table matched.
						case PrimaryKey.EOwner.eSite:		this.Text = inRow["SiteName"] as string;		break;
						case PrimaryKey.EOwner.eContract:	this.Text = inRow["ContractName"] as string;	break;
						case PrimaryKey.EOwner.eClient:		this.Text = inRow["ClientName"] as string;		break;
						case PrimaryKey.EOwner.eDivision:	this.Text = inRow["DivName"] as string;			break;
						default:							this.Text = "<Unknown>";						break;
					}
				}
				
				// Adds the second column, so that Update can write SubItems[1]. Without it, index
				// 1 would be out of range.
				this.SubItems.Add("");
				this.mPerms			= (HQ.Guardsman.Options.EPerms) (int) inRow["GMPerms"];
				this.Update();
			}

			/// <summary>
			/// Used for picks from the add dialog. The name comes from the picker, not from a join.
			/// </summary>
			public GMAuthListItem(string inSiteName, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
				:base(inSiteName)
			{
				this.mOwnerType		= inOwner;
				this.mOwnerKey		= inOwnerKey;
				this.SubItems.Add("");
				this.mPerms			= HQ.Guardsman.Options.EPerms.eNone;
				this.Update();
			}

			PrimaryKey				mOwnerKey;		// The owner key
			PrimaryKey.EOwner		mOwnerType;
			HQ.Guardsman.Options.EPerms	mPerms;

			/// <summary>
			/// Refreshes column 1 with the enum's text form of the current mask.
			/// </summary>
			public void Update()
			{
				this.SubItems[1].Text = this.mPerms.ToString();
			}

			#region Property: OwnerKey
			public PrimaryKey OwnerKey
			{
				get { return this.mOwnerKey; }
			}
			#endregion
			#region Property: OwnerType
			public PrimaryKey.EOwner OwnerType
			{
				get { return this.mOwnerType; }
			}
			#endregion
			#region Property: Perms
			public HQ.Guardsman.Options.EPerms Perms
			{
				get { return this.mPerms; }
			}
			#endregion
			#region Set()
			/// <summary>
			/// Sets or clears just the given bits. For example, with mPerms = eAddItems,
			/// Set(eDelItems, true) leaves both bits set, and a following Set(eAddItems, false)
			/// leaves only eDelItems. Changed is set even when the bit already had that value.
			/// </summary>
			public void Set(HQ.Guardsman.Options.EPerms inPerm, bool inSet)
			{
				if (inSet)
					this.mPerms |= inPerm;
				else
					this.mPerms &= ~inPerm;
				this.Changed = true;
				this.Update();
			}
			#endregion
			#region IsSet()
			/// <summary>
			/// Returns true if any bit of inPerm is present. For a multi-bit argument, partial
			/// overlap counts as set.
			/// </summary>
			public bool IsSet(HQ.Guardsman.Options.EPerms inPerm)
			{
				return ((this.mPerms & inPerm) != 0);
			}
			#endregion
		}
	}
}
