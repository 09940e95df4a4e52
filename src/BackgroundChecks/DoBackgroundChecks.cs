/*
 * Runs background checks for one person across several external check sites, each shown in its own
 * tab. The constructor asks the user which active sites to open and builds a BCViewer for each
 * one. Check then loads the person's name, DOB and SSN for an employee, test series or badge key.
 * If the test is not locked, it hands the search to every viewer whose site suits the test types
 * on the series. Toolbar buttons act on the viewer in the selected tab, except Save, which goes to
 * every viewer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HQ.BackgroundChecks
{
	public class DoBackgroundChecks : Form
	{
		private ConnMgr mConnMgr;
		/// <summary>
		/// Null until the first Check call; after that it holds the current person, so a repeated
		/// Check for the same owner and key does nothing.
		/// </summary>
		private BCSearchParms mSearchParms;

		/// <summary>
		/// Holds one viewer per site the user chose, in the same order as the tab pages created for
		/// them.
		/// </summary>
		private List<BCViewer> mViewers;

		private System.ComponentModel.IContainer components;
		private ToolStripContainer toolStripContainer1;
		private TabControl tc_Viewers;
		private TabPage tabPage1;
		private ToolStrip toolStrip1;
		private ToolStripButton tb_GoBack;
		private ToolStripButton tb_GoForward;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton tb_Save;
		private ToolStripButton tb_Research;
		private ToolStripButton tb_PageSetup;
		private ToolStripButton tb_PrintOptions;
		private ToolStripButton tb_SavePage;
		private ToolStripButton tb_Documents;
		private ToolStripButton tb_NotePad;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripLabel l_Info;

		public DoBackgroundChecks(ConnMgr inConnMgr)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			CreateViewers();
		}

		public void Check(PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner)
		{
			// A second call for the same owner and key is ignored, so open viewers are not
			// searched again.
			if(mSearchParms != null && mSearchParms.Owner == inOwner && mSearchParms.OwnerKey == inOwnerKey)
			{
				return;
			}
			mSearchParms = new BCSearchParms();
			mSearchParms.Owner = inOwner;
			mSearchParms.OwnerKey = inOwnerKey;
			LoadData();
			// Only open tests are searched; a locked test clears every viewer's previous results
			// instead.
			if(mSearchParms.Locked == Tests.ELockStatus.eOpen)
			{
				DoChecks();
				if(mSearchParms.TestSeriesKey != null)
				{
					UsageLog.LogTestAccess(mConnMgr, mSearchParms.TestSeriesKey, string.Format("Performing Background Check for {0} {1} {2}", mSearchParms.Search_FName, mSearchParms.Search_MName, mSearchParms.Search_LName));
				}
			}
			else
			{
				ClearChecks();
				MessageBox.Show(this, "This test is locked.  Please unlock the test before searching.", "Locked");
			}
		}

		private void ClearChecks()
		{
			foreach(BCViewer viewer in mViewers)
			{
				viewer.ClearCheck();
			}
		}

		private void DoChecks()
		{
			// Guards against the viewer list being null.
			if(mViewers == null)
			{
				return;
			}
			foreach(BCViewer viewer in mViewers)
			{
				bool doCheck = true;
				// Filters sites by test type. If the series has no test-type list, or the site has
				// no test type of its own, the site is always searched. For example, with
				// TestTypes {A, B}, a site tied to type C is cleared, a site tied to B is
				// searched, and a site with no type is searched.
				if(mSearchParms.TestTypes != null && viewer.WebSite.TestTypeKey != null)
				{
					doCheck = false;
					foreach(PrimaryKey testTypeKey in mSearchParms.TestTypes)
					{
						if(viewer.WebSite.TestTypeKey == testTypeKey)
						{
							doCheck = true;
							break;
						}
					}
				}
				if(doCheck)
				{
					viewer.DoCheck(mSearchParms);
				}
				else
				{
					viewer.ClearCheck();
				}
			}
		}

		private void LoadData()
		{
			string query = null;
			// All three queries return the same column aliases, so the row handling below works
			// for any owner. Only the employee query returns NULL for TestSeriesKey and Locked.
			switch(mSearchParms.Owner)
			{
				case PrimaryKey.EOwner.eEmployee:
					query = "SELECT FirstName, MiddleName, LastName, DOB, SSN, employees.PK_Index AS EmpKey, EmployeeID AS TitleInfo, NULL AS TestSeriesKey, NULL AS Locked FROM employees WHERE PK_Index=@OwnerKey";
					break;
				case PrimaryKey.EOwner.eTestSeries:
					query = "SELECT FirstName, MiddleName, LastName, DOB, SSN, employees.PK_Index AS EmpKey, NULL AS TitleInfo, testseries.PK_Index AS TestSeriesKey, Locked FROM testseries LEFT JOIN employees ON employees.PK_Index=testseries.FK_Employees WHERE testseries.PK_Index=@OwnerKey";
					break;
				case PrimaryKey.EOwner.eBadge:
					query = "SELECT FirstName, MiddleName, LastName, DOB, SSN, employees.PK_Index AS EmpKey, BadgeNum AS TitleInfo, FK_Tests AS TestSeriesKey, Locked FROM badges LEFT JOIN employees ON employees.PK_Index=badges.FK_Employees LEFT JOIN testseries ON badges.FK_Tests=testseries.PK_Index WHERE badges.PK_Index=@OwnerKey";
					break;
			}

			// An owner kind with no query, or a key that matches no row, leaves the search
			// parameters at their defaults except Owner and OwnerKey.
			if(query == null)
			{
				return;
			}

			Query dbQuery = new Query(mConnMgr, query, "employees", false);
			dbQuery.AddInputParameter("@OwnerKey", mSearchParms.OwnerKey);
			System.Data.DataTable dt = dbQuery.Run();
			if(dt.Rows.Count == 0)
			{
				dbQuery.Close();
				return;
			}
			System.Data.DataRow row = dt.Rows[0];
			// TitleInfo is the employee ID or badge number, which goes into the window caption;
			// test series owners get the plain caption.
			if(row.IsNull("TitleInfo"))
			{
				this.Text = "Background Checks";
			}
			else
			{
				this.Text = string.Format("Background Checks for {0}", row["TitleInfo"]);
			}
			mSearchParms.EmployeeKey = new PrimaryKey(row, "EmpKey", PrimaryKey.EOwner.eUnknown);
			if(!row.IsNull("TestSeriesKey"))
			{
				mSearchParms.TestSeriesKey = new PrimaryKey(row, "TestSeriesKey", PrimaryKey.EOwner.eUnknown);
			}
			if(!row.IsNull("DOB"))
			{
				mSearchParms.Search_DOB = (DateTime?)row["DOB"];
			}
			mSearchParms.Search_SSN = row["SSN"] as string;
			mSearchParms.Search_FName = row["FirstName"] as string;
			mSearchParms.Search_MName = row["MiddleName"] as string;
			mSearchParms.Search_LName = row["LastName"] as string;
			if(!row.IsNull("Locked"))
			{
				// The boxed value is unboxed as long before it is cast to the enum, so the Locked
				// column must come back as a 64-bit integer or the cast throws.
				mSearchParms.Locked = (Tests.ELockStatus)(long)row["Locked"];
			}
			else
			{
				// No lock value (employee owner or no joined series) counts as open.
				mSearchParms.Locked = Tests.ELockStatus.eOpen;
			}

			// TestTypes is filled only when there is a test series, so employee searches keep it
			// null and DoChecks searches every site.
			if(mSearchParms.TestSeriesKey != null)
			{
				query = "SELECT FK_TestTypes FROM testresults WHERE FK_TestSeries=@FK_TestSeries";
				// Reuses the same Query object for the second lookup; it is closed once, after
				// both queries.
				dbQuery.Reset(query);
				dbQuery.AddInputParameter("@FK_TestSeries", mSearchParms.TestSeriesKey);
				dt = dbQuery.Run();
				mSearchParms.TestTypes = new List<PrimaryKey>(dt.Rows.Count);
				foreach(System.Data.DataRow dr in dt.Rows)
				{
					PrimaryKey ftestTypeKey = new PrimaryKey(dr, "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
					mSearchParms.TestTypes.Add(ftestTypeKey);
				}
			}
			dbQuery.Close();

			l_Info.Text = string.Format("{0} {1} {2}\r\n{3}", mSearchParms.Search_FName, mSearchParms.Search_MName, mSearchParms.Search_LName, mSearchParms.Search_DOB == null ? "" : mSearchParms.Search_DOB.Value.ToShortDateString());
			// Saving results needs a test series, so the Save button is off for plain employee
			// searches.
			tb_Save.Enabled = mSearchParms.TestSeriesKey != null;
		}

		private void CreateViewers()
		{
			// Removes the designer's placeholder tab before the chosen sites are added.
			tc_Viewers.TabPages.Clear();

			mViewers = new List<BCViewer>();

			// Picks active sites together with credentials belonging to the current user. The OR
			// FK_Users IS NULL keeps sites that have no credentials row at all.
			string query = "SELECT bc_sites.*, bc_siteusers.Username, bc_siteusers.Password FROM bc_sites LEFT JOIN bc_siteusers ON bc_siteusers.FK_BCSites=bc_sites.PK_Index WHERE Active=@Active AND (FK_Users=@FK_Users OR FK_Users IS NULL)";
			Query dbQuery = new Query(mConnMgr, query, "bc_sites", false);
			dbQuery.AddInputParameter("@Active", true);
			dbQuery.AddInputParameter("@FK_Users", mConnMgr.UserKey);
			System.Data.DataTable dtSites = dbQuery.Run();
			dbQuery.Close();

			PKListDialog dlg = new PKListDialog("Background Check Sites", "Please select the sites that you wish to open:", true);
			dlg.Checkboxes = true;
			dlg.AddColumn("Site");
			foreach(System.Data.DataRow dr in dtSites.Rows)
			{
				BCSite site = new BCSite(dr);
				PKListItem<BCSite> item = new PKListItem<BCSite>(site.SiteName);
				item.Data = site;
				dlg.AddRow(item, true);
			}

			// This dialog runs from the constructor, before the form is shown. Cancel leaves the
			// form with no tabs and an empty viewer list.
			if(dlg.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			foreach(PKListItem item in dlg.GetSelection())
			{
				PKListItem<BCSite> bcsite = item as PKListItem<BCSite>;
				BCSite site = bcsite.Data;
				CreateViewer(site);
			}
		}

		private void CreateViewer(BCSite inSite)
		{
			// The page is added to the tab control before the viewer is placed on it. The viewer
			// is also added to mViewers, so tabs and viewers stay paired.
			TabPage page = new TabPage();

			page.Text = inSite.SiteName;
			tc_Viewers.TabPages.Add(page);
			
			//Background check site
			BCViewer browser = new BCViewer(mConnMgr, inSite);
			browser.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			browser.StatusChanged += viewer_StatusChanged;
			page.Controls.Add(browser);
			mViewers.Add(browser);
		}

		/// <summary>
		/// Finds the tab holding the viewer and appends the status to the site name. For example,
		/// site "County" with status "Searching" shows "County (Searching)", and an empty status
		/// restores "County".
		/// </summary>
		private void viewer_StatusChanged(BCViewer inViewer, string inStatus)
		{
			foreach(TabPage page in tc_Viewers.TabPages)
			{
				foreach(Control c in page.Controls)
				{
					if(c == inViewer)
					{
						if(inStatus.Length == 0)
						{
							page.Text = inViewer.WebSite.SiteName;
						}
						else
						{
							page.Text = string.Format("{0} ({1})", inViewer.WebSite.SiteName, inStatus);
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns the first WebBrowser among the selected viewer's direct child controls, or null
		/// if no tab is selected or none is found.
		/// </summary>
		private WebBrowser GetWebBrowser()
		{
			BCViewer viewer = GetViewer();
			if(viewer == null)
			{
				return null;
			}
			foreach(Control c in viewer.Controls)
			{
				if(c is WebBrowser)
				{
					return (WebBrowser)c;
				}
			}
			return null;
		}

		private BCViewer GetViewer()
		{
			TabPage page = tc_Viewers.SelectedTab;
			if(page == null)
			{
				return null;
			}
			foreach(Control c in page.Controls)
			{
				if(c is BCViewer)
				{
					return (BCViewer)c;
				}
			}
			return null;
		}

		private void tb_GoBack_Click(object sender, EventArgs e)
		{
			WebBrowser wb = GetWebBrowser();
			if(wb != null)
			{
				wb.GoBack();
			}
		}

		private void tb_GoForward_Click(object sender, EventArgs e)
		{
			WebBrowser wb = GetWebBrowser();
			if(wb != null)
			{
				wb.GoForward();
			}
		}

		/// <summary>
		/// Back and forward are enabled from the browser's history only when the tab changes.
		/// Navigating inside a tab does not refresh them here.
		/// </summary>
		private void tc_Viewers_SelectedIndexChanged(object sender, EventArgs e)
		{
			WebBrowser wb = GetWebBrowser();
			if(wb == null)
			{
				tb_GoBack.Enabled = false;
				tb_GoForward.Enabled = false;
				tb_PageSetup.Enabled = false;
				tb_PrintOptions.Enabled = false;
			}
			else
			{
				tb_GoBack.Enabled = wb.CanGoBack;
				tb_GoForward.Enabled = wb.CanGoForward;
				tb_PageSetup.Enabled = true;
				tb_PrintOptions.Enabled = true;
			}
		}

		private void tb_Research_Click(object sender, EventArgs e)
		{
			BCViewer viewer = GetViewer();
			if(viewer != null)
			{
				viewer.Recheck();
			}
		}

		/// <summary>
		/// Saves every viewer, not just the selected tab. The button is enabled only when a test
		/// series was loaded.
		/// </summary>
		private void tb_Save_Click(object sender, EventArgs e)
		{
			foreach(BCViewer viewer in mViewers)
			{
				viewer.Save();
			}
		}

		private void tb_SavePage_Click(object sender, EventArgs e)
		{
			WebBrowser browser = GetWebBrowser();
			if(browser != null)
			{
				browser.ShowSaveAsDialog();
			}
		}

		private void tb_PrintOptions_Click(object sender, EventArgs e)
		{
			BCViewer viewer = GetViewer();
			if(viewer != null)
			{
				viewer.DoPrint();
			}
		}

		private void tb_PageSetup_Click(object sender, EventArgs e)
		{
			BCViewer viewer = GetViewer();
			if(viewer != null)
			{
				viewer.DoPageSetup();
			}
		}

		private void tb_Documents_Click(object sender, EventArgs e)
		{
			BCViewer viewer = GetViewer();
			if(viewer != null)
			{
				viewer.DoDocuments();
			}
		}

		private void tb_NotePad_Click(object sender, EventArgs e)
		{
			BCViewer viewer = GetViewer();
			if(viewer != null)
			{
				viewer.DoNotePad();
			}
		}

		/// <summary>
		/// Disposes the designer container, then lets the base form dispose its child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the toolbar and tab control, attaches the click and tab-change handlers, and
		/// applies localized resources. Layout is suspended while this runs and resumed at the end.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DoBackgroundChecks));
			toolStripContainer1 = new ToolStripContainer();
			tc_Viewers = new TabControl();
			tabPage1 = new TabPage();
			toolStrip1 = new ToolStrip();
			tb_GoBack = new ToolStripButton();
			tb_GoForward = new ToolStripButton();
			toolStripSeparator3 = new ToolStripSeparator();
			tb_PageSetup = new ToolStripButton();
			tb_PrintOptions = new ToolStripButton();
			tb_SavePage = new ToolStripButton();
			toolStripSeparator1 = new ToolStripSeparator();
			tb_Documents = new ToolStripButton();
			tb_NotePad = new ToolStripButton();
			toolStripSeparator2 = new ToolStripSeparator();
			tb_Research = new ToolStripButton();
			tb_Save = new ToolStripButton();
			l_Info = new ToolStripLabel();
			toolStripContainer1.ContentPanel.SuspendLayout();
			toolStripContainer1.TopToolStripPanel.SuspendLayout();
			toolStripContainer1.SuspendLayout();
			tc_Viewers.SuspendLayout();
			toolStrip1.SuspendLayout();
			SuspendLayout();
			//
			// toolStripContainer1
			//
			resources.ApplyResources(toolStripContainer1, "toolStripContainer1");
			resources.ApplyResources(toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
			resources.ApplyResources(toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			toolStripContainer1.ContentPanel.Controls.Add(tc_Viewers);
			resources.ApplyResources(toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
			toolStripContainer1.Name = "toolStripContainer1";
			resources.ApplyResources(toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
			resources.ApplyResources(toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
			toolStripContainer1.TopToolStripPanel.Controls.Add(toolStrip1);
			//
			// tc_Viewers
			//
			resources.ApplyResources(tc_Viewers, "tc_Viewers");
			tc_Viewers.Controls.Add(tabPage1);
			tc_Viewers.Name = "tc_Viewers";
			tc_Viewers.SelectedIndex = 0;
			tc_Viewers.SelectedIndexChanged += tc_Viewers_SelectedIndexChanged;
			//
			// tabPage1
			//
			resources.ApplyResources(tabPage1, "tabPage1");
			tabPage1.Name = "tabPage1";
			tabPage1.UseVisualStyleBackColor = true;
			//
			// toolStrip1
			//
			resources.ApplyResources(toolStrip1, "toolStrip1");
			toolStrip1.Items.AddRange(new ToolStripItem[] { tb_GoBack, tb_GoForward, toolStripSeparator3, tb_PageSetup, tb_PrintOptions, tb_SavePage, toolStripSeparator1, tb_Documents, tb_NotePad, toolStripSeparator2, tb_Research, tb_Save, l_Info });
			toolStrip1.Name = "toolStrip1";
			//
			// tb_GoBack
			//
			resources.ApplyResources(tb_GoBack, "tb_GoBack");
			tb_GoBack.Name = "tb_GoBack";
			tb_GoBack.Click += tb_GoBack_Click;
			//
			// tb_GoForward
			//
			resources.ApplyResources(tb_GoForward, "tb_GoForward");
			tb_GoForward.Name = "tb_GoForward";
			tb_GoForward.Click += tb_GoForward_Click;
			//
			// toolStripSeparator3
			//
			resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
			toolStripSeparator3.Name = "toolStripSeparator3";
			//
			// tb_PageSetup
			//
			resources.ApplyResources(tb_PageSetup, "tb_PageSetup");
			tb_PageSetup.Name = "tb_PageSetup";
			tb_PageSetup.Click += tb_PageSetup_Click;
			//
			// tb_PrintOptions
			//
			resources.ApplyResources(tb_PrintOptions, "tb_PrintOptions");
			tb_PrintOptions.Name = "tb_PrintOptions";
			tb_PrintOptions.Click += tb_PrintOptions_Click;
			//
			// tb_SavePage
			//
			resources.ApplyResources(tb_SavePage, "tb_SavePage");
			tb_SavePage.Name = "tb_SavePage";
			tb_SavePage.Click += tb_SavePage_Click;
			//
			// toolStripSeparator1
			//
			resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
			toolStripSeparator1.Name = "toolStripSeparator1";
			//
			// tb_Documents
			//
			resources.ApplyResources(tb_Documents, "tb_Documents");
			tb_Documents.Name = "tb_Documents";
			tb_Documents.Click += tb_Documents_Click;
			//
			// tb_NotePad
			//
			resources.ApplyResources(tb_NotePad, "tb_NotePad");
			tb_NotePad.Name = "tb_NotePad";
			tb_NotePad.Click += tb_NotePad_Click;
			//
			// toolStripSeparator2
			//
			resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
			toolStripSeparator2.Name = "toolStripSeparator2";
			//
			// tb_Research
			//
			resources.ApplyResources(tb_Research, "tb_Research");
			tb_Research.Name = "tb_Research";
			tb_Research.Click += tb_Research_Click;
			//
			// tb_Save
			//
			resources.ApplyResources(tb_Save, "tb_Save");
			tb_Save.Name = "tb_Save";
			tb_Save.Click += tb_Save_Click;
			//
			// l_Info
			//
			resources.ApplyResources(l_Info, "l_Info");
			l_Info.Name = "l_Info";
			//
			// DoBackgroundChecks
			//
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(toolStripContainer1);
			Name = "DoBackgroundChecks";
			toolStripContainer1.ContentPanel.ResumeLayout(false);
			toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			toolStripContainer1.TopToolStripPanel.PerformLayout();
			toolStripContainer1.ResumeLayout(false);
			toolStripContainer1.PerformLayout();
			tc_Viewers.ResumeLayout(false);
			toolStrip1.ResumeLayout(false);
			toolStrip1.PerformLayout();
			ResumeLayout(false);
		}
	}
}
