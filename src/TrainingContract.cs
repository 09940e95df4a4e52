/*
 * A WinForms panel, hosted inside a GeneralContract window, that lists a contract's sites and
 * opens EditTrainingSite windows to add or edit them. Every connection, key, type, option and
 * language property reads or writes through to the parent window, so the panel keeps no contract
 * state of its own. The editing constructor fills the list through the parent's LoadSites, while
 * the new-contract constructor leaves it empty. Edit windows report back through Update, which
 * refreshes the row with a matching key or appends a new one.
 */
using System;
using System.Windows.Forms;

namespace HQ {
	/// <summary>
	/// Contract panel listing the sites of a training contract.
	/// </summary>
	public class TrainingContract : System.Windows.Forms.UserControl {
		#region Attributes


		// The Parent Window which instantiated this frame
		private GeneralContract mWindow;

		// Protected Contract attributes
		// Connection Manager
		protected ConnMgr mConnMgr { 
			// These forwarding properties dereference mWindow, so they can only be used after a
			// constructor has assigned it.
			get { return mWindow.mConnMgr; }
		}
		// Primary Key values
		protected PrimaryKey mContractKey { 
			get { return mWindow.mContractKey; }
		}
		protected PrimaryKey mClientKey { 
			get { return mWindow.mClientKey; }
		}
		// Contract type
		protected Contract.EContractType mContractType {
			get { return mWindow.mContractType; }
		}
		// Options
		protected Contract.EContractOptions mContractOptions {
			get { return mWindow.mContractOptions; }
			set { mWindow.mContractOptions = value; }
		}
		// Reporting Language
		protected CLang mReportLang {
			get { return mWindow.mReportLang; }
			set { mWindow.mReportLang = value; }
		}

		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.ColumnHeader ch_SitePIN;
		private System.Windows.Forms.ListView lv_Sites;
		private System.Windows.Forms.Button b_AddSite;
		private System.Windows.Forms.Button b_EditSite;
		private System.Windows.Forms.ColumnHeader ch_BillingID;
		private System.Windows.Forms.ColumnHeader ch_Status;
		private System.Windows.Forms.ColumnHeader ch_StartDate;
		private System.Windows.Forms.ColumnHeader ch_EndDate;
		protected System.Windows.Forms.Panel p_Content;
		private System.Windows.Forms.ColumnHeader ch_Division;
		#endregion


		#region Constructors/Destructors
		// Constructor for editing existing contract
		public TrainingContract(GeneralContract inWindow, PrimaryKey inContractKey) {
			InitializeComponent();
			// Assigned before SetupMenus and LoadSites so that anything reaching the forwarding
			// properties finds the parent.
			mWindow = inWindow;
			SetupMenus();

			new StringSorter(lv_Sites, 0, true);
			// Columns 4 and 5 are the start and end dates, matching ch_StartDate and ch_EndDate in
			// InitializeComponent.
			new DateSorter(lv_Sites, 0, new int[]{4, 5});
			mWindow.LoadSites(lv_Sites);
		}
		// Constructor for adding new contract
		public TrainingContract(GeneralContract inWindow, PrimaryKey inClientKey, Contract.EContractType inContractType) {
			InitializeComponent();
			mWindow = inWindow;
			SetupMenus();

			new StringSorter(lv_Sites, 0, true);
			new DateSorter(lv_Sites, 0, new int[]{4, 5});
		
		}

		protected void SetupMenus() {
		}
		#endregion

		#region Destructors
		protected override void Dispose( bool disposing ) {
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() 
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrainingContract));
			this.lv_Sites = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_SitePIN = new System.Windows.Forms.ColumnHeader();
			this.ch_BillingID = new System.Windows.Forms.ColumnHeader();
			this.ch_Status = new System.Windows.Forms.ColumnHeader();
			this.ch_StartDate = new System.Windows.Forms.ColumnHeader();
			this.ch_EndDate = new System.Windows.Forms.ColumnHeader();
			this.ch_Division = new System.Windows.Forms.ColumnHeader();
			this.b_AddSite = new System.Windows.Forms.Button();
			this.b_EditSite = new System.Windows.Forms.Button();
			this.p_Content = new System.Windows.Forms.Panel();
			this.p_Content.SuspendLayout();
			this.SuspendLayout();
			// 
			// lv_Sites
			// 
			resources.ApplyResources(this.lv_Sites, "lv_Sites");
			this.lv_Sites.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_SitePIN,
            this.ch_BillingID,
            this.ch_Status,
            this.ch_StartDate,
            this.ch_EndDate,
            this.ch_Division});
			this.lv_Sites.FullRowSelect = true;
			this.lv_Sites.MultiSelect = false;
			this.lv_Sites.Name = "lv_Sites";
			this.lv_Sites.UseCompatibleStateImageBehavior = false;
			this.lv_Sites.View = System.Windows.Forms.View.Details;
			this.lv_Sites.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lv_Sites_ColumnClick);
			this.lv_Sites.DoubleClick += new System.EventHandler(this.lv_Sites_DoubleClick);
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// ch_SitePIN
			// 
			resources.ApplyResources(this.ch_SitePIN, "ch_SitePIN");
			// 
			// ch_BillingID
			// 
			resources.ApplyResources(this.ch_BillingID, "ch_BillingID");
			// 
			// ch_Status
			// 
			resources.ApplyResources(this.ch_Status, "ch_Status");
			// 
			// ch_StartDate
			// 
			resources.ApplyResources(this.ch_StartDate, "ch_StartDate");
			// 
			// ch_EndDate
			// 
			resources.ApplyResources(this.ch_EndDate, "ch_EndDate");
			// 
			// ch_Division
			// 
			resources.ApplyResources(this.ch_Division, "ch_Division");
			// 
			// b_AddSite
			// 
			resources.ApplyResources(this.b_AddSite, "b_AddSite");
			this.b_AddSite.Name = "b_AddSite";
			this.b_AddSite.Click += new System.EventHandler(this.b_AddSite_Click);
			// 
			// b_EditSite
			// 
			resources.ApplyResources(this.b_EditSite, "b_EditSite");
			this.b_EditSite.Name = "b_EditSite";
			this.b_EditSite.Click += new System.EventHandler(this.b_EditSite_Click);
			// 
			// p_Content
			// 
			resources.ApplyResources(this.p_Content, "p_Content");
			this.p_Content.Controls.Add(this.lv_Sites);
			this.p_Content.Controls.Add(this.b_EditSite);
			this.p_Content.Controls.Add(this.b_AddSite);
			this.p_Content.Name = "p_Content";
			// 
			// TrainingContract
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.p_Content);
			this.Name = "TrainingContract";
			this.p_Content.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Refreshes the first row whose key equals the window's SiteKey and returns; only when no
		/// row matches does it append a new row.
		/// </summary>
		public void Update(EditTrainingSite inSiteWindow) {
			foreach (PKListItem item in lv_Sites.Items) {
				if (item.Key == inSiteWindow.SiteKey) {
					// This path writes the literal text "Active" or "Inactive", while new rows
					// take their status text from Site.Status.
					string status = inSiteWindow.SiteStatus == HQ.Site.EStatus.eInactive ? "Inactive" : "Active";
					item.SubItems[0].Text = inSiteWindow.SiteName;
					item.SubItems[1].Text = inSiteWindow.SitePIN;
					item.SubItems[2].Text = inSiteWindow.SiteBillingID;
					item.SubItems[3].Text = status;
					// A null date becomes an empty cell; a set date is shown in short form by
					// ToShortDateString.
					item.SubItems[4].Text = inSiteWindow.StartDate == null ? "" : inSiteWindow.StartDate.Value.ToShortDateString();
					item.SubItems[5].Text = inSiteWindow.EndDate == null ? "" : inSiteWindow.EndDate.Value.ToShortDateString();

					// Existing rows are recoloured only for eInactive (gray) or eActive (black);
					// any other status keeps the current colour, and the division cell at index 6
					// is left as it was.
					switch(inSiteWindow.SiteStatus){
						case HQ.Site.EStatus.eInactive : item.ForeColor = System.Drawing.Color.Gray; break;
						case HQ.Site.EStatus.eActive : item.ForeColor = System.Drawing.Color.Black; break;
					}
					return;
				}
			}
			string statusStr = HQ.Site.Status(inSiteWindow.SiteStatus);
			string startDate = inSiteWindow.StartDate == null ? "" : inSiteWindow.StartDate.Value.ToShortDateString();
			string endDate = inSiteWindow.EndDate == null ? "" : inSiteWindow.EndDate.Value.ToShortDateString();
			// Seven values in the same order as the seven columns added to lv_Sites, ending with
			// the division.
			string[] items = { inSiteWindow.SiteName, inSiteWindow.SitePIN, inSiteWindow.SiteBillingID, statusStr, startDate, endDate, inSiteWindow.DivisionName };
			PKListItem newItem = new PKListItem(inSiteWindow.SiteKey, items);
			if(inSiteWindow.SiteStatus == HQ.Site.EStatus.eInactive) {
				newItem.ForeColor = System.Drawing.Color.Gray;
			}
			lv_Sites.Items.Add(newItem);
		}

		protected void DoEditSite() {
			//is some site selected?
			if(lv_Sites.SelectedItems.Count == 0)
				return;//no row selected
			//open this site
			PKListItem item = (PKListItem)lv_Sites.SelectedItems[0];
			//is it already open in another window
			EditTrainingSite siteWindow = EditTrainingSite.GetWindow(item.Key);
			// GetWindow returns an open editor for this key, so each site has at most one edit
			// window; a new one is made a child of the parent's MDI container.
			if(siteWindow == null) {
				siteWindow = new EditTrainingSite(mConnMgr, item.Key, mContractKey);
				siteWindow.MdiParent = mWindow.MdiParent;
				siteWindow.Show();
			}
			else {
				//window is already open bring it to the front
				siteWindow.BringToFront();
			}
		}

		private void lv_Sites_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e) {
			new PKItemComparer(e.Column, lv_Sites);
		}

		private void lv_Sites_DoubleClick(object sender, System.EventArgs e) {
			DoEditSite();
		}

		/// <summary>
		/// A new site needs a contract key, so an unsaved contract is saved first and mContractKey
		/// is read again afterwards.
		/// </summary>
		private void b_AddSite_Click(object sender, System.EventArgs e) {
			//force a save to get a contract key
			if(mContractKey == null)
				mWindow.DoSave();
			
			// A null site key makes the editor create a new site under this contract.
			new EditTrainingSite(mConnMgr, null, mContractKey){MdiParent = mWindow.MdiParent}.Show();  
		}

		private void b_EditSite_Click(object sender, System.EventArgs e) {
			DoEditSite();
		}

		private void mi_MapContract_Click(object sender, System.EventArgs e) {
			MainForm.GetMap(mConnMgr).MapContract(mContractKey);
		}

	}
	
}
