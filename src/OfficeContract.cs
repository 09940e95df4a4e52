/*
 * A WinForms user control that lists a contract's sites in a details ListView, with Add and Edit
 * buttons that open EditSite windows as MDI children. Connection, contract key and report settings
 * are read through properties that forward to the owning GeneralContract window. Update is hooked
 * to that window's ClientUpdate event, so it refreshes the matching row or appends a new one. The
 * first constructor fills the list through the window's LoadSites; the second leaves it empty.
 * Double-click and the Edit button share one path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	public class OfficeContract : System.Windows.Forms.UserControl
    {
		/// <summary>
		/// Owning window that every protected property below forwards to, so it must be assigned
		/// before any of them is read.
		/// </summary>
		private GeneralContract mWindow;

        protected ConnMgr           mConnMgr         { get { return mWindow.mConnMgr; } }
        protected PrimaryKey        mContractKey     { get { return mWindow.mContractKey; } }
        protected PrimaryKey        mClientKey       { get { return mWindow.mClientKey;   } }
        protected Contract.EContractType  mContractType    { get { return mWindow.mContractType; } } 
        /// <summary>
        /// The setter writes through to the owning window, so a change here is seen by the window
        /// and by anything else reading it.
        /// </summary>
        protected Contract.EContractOptions  mContractOptions  { get { return mWindow.mContractOptions; } set { mWindow.mContractOptions = value; } }
        protected CLang             mReportLang      { get { return mWindow.mReportLang; } set { mWindow.mReportLang = value; } }
        private ColumnHeader ch_Name;
        private ColumnHeader ch_SitePIN;
        private ListView lv_Sites;
        private Button b_AddSite;
        private Button b_EditSite;
        private ColumnHeader ch_BillingID;
        private ColumnHeader ch_Status;
        private ColumnHeader ch_StartDate;
        private ColumnHeader ch_EndDate;
        protected Panel p_Content;
        private ColumnHeader ch_Division;

        public OfficeContract(GeneralContract inWindow, PrimaryKey inContractKey)
		{
			InitializeComponent();

            mWindow      = inWindow;
			// Update will run on each ClientUpdate raised by the owning window, which keeps this
			// list in step with edited sites.
			mWindow.ClientUpdate += new GeneralContract.UpdateDelegate(Update);
            SetupMenus();

			new StringSorter(lv_Sites, 0, true);
			// Columns 4 and 5 are the start and end date columns, so they are sorted as dates
			// rather than as text.
			new DateSorter(lv_Sites, 0, new int[] {4,5});

            // Runs after the sorters are attached, so the loaded rows are already under their
            // control.
            mWindow.LoadSites(lv_Sites);
        }

        public OfficeContract(GeneralContract inWindow, PrimaryKey inClientKey, Contract.EContractType
            inContractType)
        {
            InitializeComponent();

            mWindow = inWindow;
            mWindow.ClientUpdate += new GeneralContract.UpdateDelegate(Update);
            SetupMenus();

            new StringSorter(lv_Sites, 0, true);
            new DateSorter(lv_Sites, 0, new int[] { 4, 5 });
        }

        protected void SetupMenus()
        {
        }
    
		protected override void Dispose(bool disposing)
		{
			
			base.Dispose(disposing);
		}

        #region Component Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OfficeContract));
            lv_Sites = new ListView();
            ch_Name = new ColumnHeader();
            ch_SitePIN = new ColumnHeader();
            ch_BillingID = new ColumnHeader();
            ch_Status = new ColumnHeader();
            ch_StartDate = new ColumnHeader();
            ch_EndDate = new ColumnHeader();
            ch_Division = new ColumnHeader();
            b_AddSite = new Button();
            b_EditSite = new Button();
            p_Content = new Panel();
            p_Content.SuspendLayout();
            SuspendLayout();
            // 
            // lv_Sites
            // 
            resources.ApplyResources(lv_Sites, "lv_Sites");
            lv_Sites.Columns.AddRange(new ColumnHeader[] { ch_Name, ch_SitePIN, ch_BillingID, ch_Status, ch_StartDate, ch_EndDate, ch_Division });
            lv_Sites.FullRowSelect = true;
            lv_Sites.MultiSelect = false;
            lv_Sites.Name = "lv_Sites";
            lv_Sites.UseCompatibleStateImageBehavior = false;
            lv_Sites.View = View.Details;
            lv_Sites.ColumnClick += new ColumnClickEventHandler(lv_Sites_ColumnClick);
            lv_Sites.DoubleClick += new EventHandler(lv_Sites_DoubleClick);
            // 
            // ch_Name
            // 
            resources.ApplyResources(ch_Name, "ch_Name");
            // 
            // ch_SitePIN
            // 
            resources.ApplyResources(ch_SitePIN, "ch_SitePIN");
            // 
            // ch_BillingID
            // 
            resources.ApplyResources(ch_BillingID, "ch_BillingID");
            // 
            // ch_Status
            // 
            resources.ApplyResources(ch_Status, "ch_Status");
            // 
            // ch_StartDate
            // 
            resources.ApplyResources(ch_StartDate, "ch_StartDate");
            // 
            // ch_EndDate
            // 
            resources.ApplyResources(ch_EndDate, "ch_EndDate");
            // 
            // ch_Division
            // 
            resources.ApplyResources(ch_Division, "ch_Division");
            // 
            // b_AddSite
            // 
            resources.ApplyResources(b_AddSite, "b_AddSite");
            b_AddSite.Name = "b_AddSite";
            b_AddSite.Click += new EventHandler(b_AddSite_Click);
            // 
            // b_EditSite
            // 
            resources.ApplyResources(b_EditSite, "b_EditSite");
            b_EditSite.Name = "b_EditSite";
            b_EditSite.Click += new EventHandler(b_EditSite_Click);
            // 
            // p_Content
            // 
            resources.ApplyResources(p_Content, "p_Content");
            p_Content.Controls.Add(lv_Sites);
            p_Content.Controls.Add(b_EditSite);
            p_Content.Controls.Add(b_AddSite);
            p_Content.Name = "p_Content";
            // 
            // OfficeContract
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(p_Content);
            Name = "OfficeContract";
            p_Content.ResumeLayout(false);
            ResumeLayout(false);

        }
        #endregion 

        /// <summary>
        /// Finds the row whose key matches the site. If one is found, it rewrites columns 0 to 5 in
        /// place and leaves the division column unchanged. If none is found, it appends a row with
        /// all seven columns.
        /// </summary>
        internal void Update(EditSite inSiteWindow)
        {
            foreach (PKListItem lItem in lv_Sites.Items)
            {
                if (lItem.Key == inSiteWindow.SiteKey)
                {
                    string lActive = (inSiteWindow.SiteStatus == HQ.Site.EStatus.eInactive) ? 
                            "Inactive" : "Active";
                    lItem.SubItems[0].Text = inSiteWindow.SiteName;
                    lItem.SubItems[1].Text = inSiteWindow.SitePIN;
                    lItem.SubItems[2].Text = inSiteWindow.SiteBillingID;
                    lItem.SubItems[3].Text = lActive;
                    // A null start date leaves the cell empty rather than showing a date.
                    lItem.SubItems[4].Text = (inSiteWindow.StartDate == null) ? "" : inSiteWindow.StartDate.Value.ToShortDateString();
                    lItem.SubItems[5].Text = (inSiteWindow.EndDate == null) ? "" : inSiteWindow.EndDate.Value.ToShortDateString();
                    // Only the inactive and active statuses set a colour; any other status keeps
                    // the row's current colour.
                    switch (inSiteWindow.SiteStatus)
                    {
                    case HQ.Site.EStatus.eInactive:
                        lItem.ForeColor = Color.Gray;
                        break;
                    case HQ.Site.EStatus.eActive:
                        lItem.ForeColor = Color.Black;
                        break;
                    }
                    // Returns on the first match, so the append below runs only when no existing
                    // row has this key.
                    return;
                }
            }

            string lName     = inSiteWindow.SiteName;
            string lSitePIN  = inSiteWindow.SitePIN;
            string lBillingID = inSiteWindow.SiteBillingID;
            string lStatus   = HQ.Site.Status(inSiteWindow.SiteStatus);
            string lStartDate = (inSiteWindow.StartDate == null) ? "" : inSiteWindow.StartDate.Value.ToShortDateString();
            string lEndDate  = (inSiteWindow.EndDate == null) ? "" : inSiteWindow.EndDate.Value.ToShortDateString();

            string[] lSubItems = new string[] { lName, lSitePIN, lBillingID,
                    lStatus, lStartDate, lEndDate, inSiteWindow.DivisionName };
            PKListItem lNewItem = new PKListItem(inSiteWindow.SiteKey, lSubItems);
            if (inSiteWindow.SiteStatus == HQ.Site.EStatus.eInactive)
            {
                lNewItem.ForeColor = Color.Gray;
            }
            lv_Sites.Items.Add(lNewItem);
        }

        protected void DoEditSite()
        {
            // MultiSelect is off, so at most one row is selected; with none selected, nothing
            // happens.
            if (lv_Sites.SelectedItems.Count == 0) return;
            PKListItem lSelectedItem = (PKListItem) lv_Sites.SelectedItems[0];

            // A non-null result means an editor for this site is already open, so it is brought
            // forward instead of opening a second one.
            EditSite lWindow = EditSite.GetWindow(lSelectedItem.Key);
            if (lWindow == null)
            {
                lWindow = new EditSite(mConnMgr,lSelectedItem.Key, mContractKey);
                lWindow.MdiParent = mWindow.MdiParent;
                lWindow.Show();
            }
            else
            {
                lWindow.BringToFront();
            }
        }

        private void lv_Sites_ColumnClick(object sender, ColumnClickEventArgs e)
        {	// This code is necessary for DateSorter to work
            new PKItemComparer(e.Column, this.lv_Sites);
        }

        private void lv_Sites_DoubleClick(object sender, EventArgs e)
        {
            this.DoEditSite();
        }

        private void b_AddSite_Click(object sender, EventArgs e)
        {
            // With no contract key yet, the owning window is saved first, and mContractKey is read
            // again after the save for the new EditSite.
            if (mContractKey == null)
                mWindow.DoSave();
            // A null site key asks EditSite for a new site under this contract.
            EditSite lWindow = new EditSite(mConnMgr, null, mContractKey);
            lWindow.MdiParent = mWindow.MdiParent;
            lWindow.Show();
        }

        private void b_EditSite_Click(object sender, EventArgs e)
        {
            this.DoEditSite();		
        }

        private void mi_MapContract_Click(object sender, EventArgs e)
        {
            // Gets a map bound to this connection from MainForm and shows this contract on it.
            Map lMap = MainForm.GetMap(mConnMgr);
            lMap.MapContract(mContractKey);
        }
    }
}
