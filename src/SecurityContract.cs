/*
 * A security-contract panel that sits inside a GeneralContract window and reads the connection,
 * keys, contract type, options and report language through that window. It hooks the window's
 * load, save and update callbacks, so the MaxHours value is read from the loaded row and its
 * column and parameter are added to the window's save statement. It lists the contract's sites and
 * keeps that list current when a site editor reports back through Update. It opens editors for
 * sites, requirements, pay rates, default shifts and patrol routes. The add-site, requirement,
 * pay-rate and default-shift editors first ask the window to save when the contract has no key
 * yet.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using HQ.Guardsman;
using HQ.Scheduling;

namespace HQ
{
	public class SecurityContract : UserControl
	{
		protected ConnMgr mConnMgr => mWindow.mConnMgr;

		protected PrimaryKey mContractKey => mWindow.mContractKey;

		protected PrimaryKey mClientKey => mWindow.mClientKey;

		protected Contract.EContractType mContractType => mWindow.mContractType;

		/// <summary>
		/// Both accessors go straight to the owning window, and no copy is held here, so a value
		/// set through this panel is the window's value.
		/// </summary>
		protected Contract.EContractOptions mContractOptions
		{
			get
			{
				return mWindow.mContractOptions;
			}
			set
			{
				mWindow.mContractOptions = value;
			}
		}

		protected CLang mReportLang
		{
			get
			{
				return mWindow.mReportLang;
			}
			set
			{
				mWindow.mReportLang = value;
			}
		}

		private GeneralContract mWindow;

		/// <summary>
		/// Filled by PerformLoad. The constructors put it into t_MaxHours only when it is above
		/// zero, so zero leaves the box empty.
		/// </summary>
		private int mMaxHours;

		private ColumnHeader ch_Name;

		private ColumnHeader ch_SitePIN;

		private ListView lv_Sites;

		private Button b_AddSite;

		private Button b_EditSite;

		private ColumnHeader ch_BillingID;

		private ColumnHeader ch_Status;

		private Button b_Auths;

		private Button b_PayRates;

		private Button b_DefShifts;

		private ColumnHeader ch_StartDate;

		private ColumnHeader ch_EndDate;

		private Label label1;

		private TextBox t_MaxHours;

		protected Panel p_Content;

		private Button b_PatrolRoutes;

		private ColumnHeader ch_Division;

		/// <summary>
		/// Used for an existing contract. It registers the four window callbacks, sets up column
		/// sorting and fills lv_Sites through the window.
		/// </summary>
		public SecurityContract(GeneralContract inWindow, PrimaryKey inContractKey)
		{
			InitializeComponent();
			mWindow = inWindow;
			mWindow.ClientAddForSave += AddForSave;
			mWindow.ClientSetupParmsForSave += SetupParmsForSave;
			mWindow.ClientUpdate += Update;
			mWindow.ClientPerformLoad += PerformLoad;
			SetupMenus();
			// Column 0 sorts as strings, and columns 4 and 5, the start and end dates, sort as
			// dates.
			new MultiSorter(lv_Sites, 0, new StringSorter(true), 4, new DateSorter(new int[] { 4, 5 }));
			mWindow.LoadSites(lv_Sites);
			if (mMaxHours > 0)
			{
				t_MaxHours.Text = mMaxHours.ToString();
			}
		}

		/// <summary>
		/// Used for a contract not yet saved. No sites are loaded because no contract key exists
		/// yet.
		/// </summary>
		public SecurityContract(GeneralContract inWindow, PrimaryKey inClientKey, Contract.EContractType inContractType)
		{
			InitializeComponent();
			mWindow = inWindow;
			mWindow.ClientAddForSave += AddForSave;
			mWindow.ClientSetupParmsForSave += SetupParmsForSave;
			mWindow.ClientUpdate += Update;
			mWindow.ClientPerformLoad += PerformLoad;
			SetupMenus();
			new StringSorter(lv_Sites, 0, true);
			new DateSorter(lv_Sites, 0, new int[] { 4, 5 });
			if (mMaxHours > 0)
			{
				t_MaxHours.Text = mMaxHours.ToString();
			}
		}

		/// <summary>
		/// A null MaxHours column leaves mMaxHours at its current value.
		/// </summary>
		protected void PerformLoad(DataRow inRow)
		{
			if (!inRow.IsNull("MaxHours"))
			{
				mMaxHours = (int)inRow["MaxHours"];
			}
		}

		protected string AddForSave(string sql)
		{
			return sql + ", MaxHours=@MaxHours";
		}

		protected void SetupParmsForSave(NonQuery q)
		{
			// An empty box stores null. Any other text goes through int.Parse, which throws on
			// input such as "12a".
			if (t_MaxHours.Text.Length == 0)
			{
				q.AddInputParameter("@MaxHours", (PrimaryKey)null);
			}
			else
			{
				q.AddInputParameter("@MaxHours", int.Parse(t_MaxHours.Text));
			}
		}

		protected void SetupMenus()
		{
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SecurityContract));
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
			b_Auths = new Button();
			b_PayRates = new Button();
			b_DefShifts = new Button();
			label1 = new Label();
			t_MaxHours = new TextBox();
			p_Content = new Panel();
			b_PatrolRoutes = new Button();
			p_Content.SuspendLayout();
			SuspendLayout();
			resources.ApplyResources(lv_Sites, "lv_Sites");
			lv_Sites.Columns.AddRange(new ColumnHeader[] { ch_Name, ch_SitePIN, ch_BillingID, ch_Status, ch_StartDate, ch_EndDate, ch_Division });
			lv_Sites.FullRowSelect = true;
			lv_Sites.MultiSelect = false;
			lv_Sites.Name = "lv_Sites";
			lv_Sites.UseCompatibleStateImageBehavior = false;
			lv_Sites.View = View.Details;
			lv_Sites.ColumnClick += lv_Sites_ColumnClick;
			lv_Sites.DoubleClick += lv_Sites_DoubleClick;
			resources.ApplyResources(ch_Name, "ch_Name");
			resources.ApplyResources(ch_SitePIN, "ch_SitePIN");
			resources.ApplyResources(ch_BillingID, "ch_BillingID");
			resources.ApplyResources(ch_Status, "ch_Status");
			resources.ApplyResources(ch_StartDate, "ch_StartDate");
			resources.ApplyResources(ch_EndDate, "ch_EndDate");
			resources.ApplyResources(ch_Division, "ch_Division");
			resources.ApplyResources(b_AddSite, "b_AddSite");
			b_AddSite.Name = "b_AddSite";
			b_AddSite.Click += b_AddSite_Click;
			resources.ApplyResources(b_EditSite, "b_EditSite");
			b_EditSite.Name = "b_EditSite";
			b_EditSite.Click += b_EditSite_Click;
			resources.ApplyResources(b_Auths, "b_Auths");
			b_Auths.Name = "b_Auths";
			b_Auths.Click += b_Auths_Click;
			resources.ApplyResources(b_PayRates, "b_PayRates");
			b_PayRates.Name = "b_PayRates";
			b_PayRates.Click += b_PayRates_Click;
			resources.ApplyResources(b_DefShifts, "b_DefShifts");
			b_DefShifts.Name = "b_DefShifts";
			b_DefShifts.Click += b_DefShifts_Click;
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			resources.ApplyResources(t_MaxHours, "t_MaxHours");
			t_MaxHours.Name = "t_MaxHours";
			resources.ApplyResources(p_Content, "p_Content");
			p_Content.Controls.Add(b_PatrolRoutes);
			p_Content.Controls.Add(b_Auths);
			p_Content.Controls.Add(b_DefShifts);
			p_Content.Controls.Add(lv_Sites);
			p_Content.Controls.Add(t_MaxHours);
			p_Content.Controls.Add(b_AddSite);
			p_Content.Controls.Add(label1);
			p_Content.Controls.Add(b_EditSite);
			p_Content.Controls.Add(b_PayRates);
			p_Content.Name = "p_Content";
			resources.ApplyResources(b_PatrolRoutes, "b_PatrolRoutes");
			b_PatrolRoutes.Name = "b_PatrolRoutes";
			b_PatrolRoutes.Click += b_PatrolRoutes_Click;
			resources.ApplyResources(this, "$this");
			BackColor = Color.FromArgb(224, 224, 230);
			Controls.Add(p_Content);
			Name = "SecurityContract";
			p_Content.ResumeLayout(false);
			p_Content.PerformLayout();
			ResumeLayout(false);
		}

		/// <summary>
		/// Called back by the window with a site editor's values. A row with the same site key is
		/// updated in place in its first six columns, leaving the division column as it was. If no
		/// row matches, a new seven-column row is appended.
		/// </summary>
		internal void Update(EditSite inSiteWindow)
		{
			foreach (PKListItem item in lv_Sites.Items)
			{
				if (item.Key == inSiteWindow.SiteKey)
				{
					string text = ((inSiteWindow.SiteStatus != 0) ? "Active" : "Inactive");
					item.SubItems[0].Text = inSiteWindow.SiteName;
					item.SubItems[1].Text = inSiteWindow.SitePIN;
					item.SubItems[2].Text = inSiteWindow.SiteBillingID;
					item.SubItems[3].Text = text;
					item.SubItems[4].Text = inSiteWindow.StartDate?.ToShortDateString() ?? "";
					item.SubItems[5].Text = inSiteWindow.EndDate?.ToShortDateString() ?? "";
					// A status other than inactive or active keeps the row's existing colour.
					switch (inSiteWindow.SiteStatus)
					{
					case HQ.Site.EStatus.eInactive:
						item.ForeColor = Color.Gray;
						break;
					case HQ.Site.EStatus.eActive:
						item.ForeColor = Color.Black;
						break;
					}
					return;
				}
			}
			string text2 = HQ.Site.Status(inSiteWindow.SiteStatus);
			string text3 = inSiteWindow.StartDate?.ToShortDateString() ?? "";
			string text4 = inSiteWindow.EndDate?.ToShortDateString() ?? "";
			string[] inItems = new string[7] { inSiteWindow.SiteName, inSiteWindow.SitePIN, inSiteWindow.SiteBillingID, text2, text3, text4, inSiteWindow.DivisionName };
			PKListItem pKListItem = new PKListItem(inSiteWindow.SiteKey, inItems);
			if (inSiteWindow.SiteStatus == HQ.Site.EStatus.eInactive)
			{
				pKListItem.ForeColor = Color.Gray;
			}
			lv_Sites.Items.Add(pKListItem);
		}

		/// <summary>
		/// Selection is single, so only the first selected item counts. An editor already open for
		/// that site key is brought forward instead of opening a second one.
		/// </summary>
		protected void DoEditSite()
		{
			if (lv_Sites.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem pKListItem = (PKListItem)lv_Sites.SelectedItems[0];
			if (EditSite.GetWindow(pKListItem.Key) is EditSite editSite)
			{
				editSite.BringToFront();
				return;
			}
			EditSite editSite2 = new EditSite(mConnMgr, pKListItem.Key, mContractKey);
			editSite2.MdiParent = mWindow.MdiParent;
			editSite2.Show();
		}

		private void lv_Sites_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// The comparer is constructed only for its effect on lv_Sites, and the reference is
			// discarded.
			_ = new PKItemComparer(e.Column, lv_Sites);
		}

		private void lv_Sites_DoubleClick(object sender, EventArgs e)
		{
			DoEditSite();
		}

		/// <summary>
		/// Saving first gives the new site a contract key to attach to.
		/// </summary>
		private void b_AddSite_Click(object sender, EventArgs e)
		{
			if (mContractKey == null)
			{
				mWindow.DoSave();
			}
			EditSite editSite = new EditSite(mConnMgr, null, mContractKey);
			editSite.MdiParent = mWindow.MdiParent;
			editSite.Show();
		}

		private void b_EditSite_Click(object sender, EventArgs e)
		{
			DoEditSite();
		}

		private void EditRequirements()
		{
			if (mContractKey == null)
			{
				mWindow.DoSave();
			}
			// LEFT JOINs keep requirements that have no matching lookup row; those rows get null
			// names.
			string sql = "SELECT sch_requirements.*, authtypes.Descr AS AuthName, licensetypes.Descr AS LicenseName,empgroups.Name AS GroupName, skilltypes.Descr AS SkillName, criteria.Name AS CriteriaName FROM sch_requirements LEFT JOIN authtypes ON sch_requirements.FK_Authorizations=authtypes.PK_Index LEFT JOIN licensetypes ON sch_requirements.FK_Licenses=licensetypes.PK_Index LEFT JOIN skilltypes ON sch_requirements.FK_Skills=skilltypes.PK_Index LEFT JOIN empgroups ON sch_requirements.FK_Groups=empgroups.PK_Index LEFT JOIN criteria ON sch_requirements.FK_Criteria=criteria.PK_Index WHERE FK_Contracts=@FK_Contracts";
			Query query = new Query(mConnMgr, sql, "sch_requirements", false);
			mContractKey.AddWhereParms(query, "@FK_Contracts");
			DataTable dataTable = query.Run();
			query.Close();
			ArrayList arrayList = new ArrayList(dataTable.Rows.Count);
			foreach (DataRow row in dataTable.Rows)
			{
				LVI_Requirement item = new LVI_Requirement(row);
				arrayList.Add(item);
			}
			SiteAuths siteAuths = new SiteAuths(mConnMgr, arrayList, mContractKey);
			// Cancel discards all edits. Otherwise each requirement returned by the dialog is
			// saved with the contract as owner.
			if (siteAuths.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			foreach (LVI_Requirement requirement in siteAuths.Requirements)
			{
				requirement.Save(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey);
			}
		}

		private void b_Auths_Click(object sender, EventArgs e)
		{
			EditRequirements();
		}

		private void mi_Requirements_Click(object sender, EventArgs e)
		{
			EditRequirements();
		}

		private void EditPayRates()
		{
			if (mContractKey == null)
			{
				mWindow.DoSave();
			}
			PayRates payRates = new PayRates(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey);
			payRates.ShowDialog(this);
		}

		private void mi_PayRates_Click(object sender, EventArgs e)
		{
			EditPayRates();
		}

		private void EditDefShifts()
		{
			if (mContractKey == null)
			{
				mWindow.DoSave();
			}
			EditShifts editShifts = new EditShifts(mConnMgr, PrimaryKey.EOwner.eContract, mContractKey);
			editShifts.ShowDialog(this);
		}

		private void mi_DefShifts_Click(object sender, EventArgs e)
		{
			EditDefShifts();
		}

		private void b_PayRates_Click(object sender, EventArgs e)
		{
			EditPayRates();
		}

		private void b_DefShifts_Click(object sender, EventArgs e)
		{
			EditDefShifts();
		}

		private void mi_MapContract_Click(object sender, EventArgs e)
		{
			// Opens the shared map and shows this contract on it.
			MainForm.GetMap(mConnMgr).MapContract(mContractKey);
		}

		private void b_PatrolRoutes_Click(object sender, EventArgs e)
		{
			// Passes the current contract key without saving first, so a new contract passes a
			// null key.
			PatrolRoutes.GetPatrolRoutes(mConnMgr, mContractKey);
		}
	}
}
