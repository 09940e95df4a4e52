/*
 * Shows turnover figures for a date range, a threshold and the checked divisions in three views: a
 * client/contract/site list, a graph control and a summary list. Every change of dates, threshold
 * or division goes through GetData. GetData fetches the report, refills both lists through
 * LoadData and gives the same report to the graph. The constructor sets mConnMgr before
 * LoadDivisions and SetDates, since both use it to load data.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;


using HQ.App;
using HQ.Scheduling;
using Division = HQ.App.Division;

namespace HQ
{
	public class TurnoverAnalysis : System.Windows.Forms.Form
	{
		private ConnMgr				mConnMgr;
		/// <summary>
		/// Passed to TurnoverReport. It starts at 2 and changes only to a positive integer typed
		/// into t_Threshold.
		/// </summary>
		private int					mThreshold;

		private DateTime			mStartDate;
		private DateTime			mEndDate;

		/// <summary>
		/// Last report fetched. It is null until the first load, or whenever the report call
		/// returns null, and LoadData then leaves both lists empty.
		/// </summary>
		private HQ.Scheduling.SchedulingReports.TO_Period		mData;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.ToolStripContainer		toolStripContainer1;
		private System.Windows.Forms.ToolStrip				toolStrip1;

		private System.Windows.Forms.ToolStripButton		b_Dates;
		private System.Windows.Forms.ListView				lv_Data;

		private System.Windows.Forms.ColumnHeader			ch_Icon;
		private System.Windows.Forms.ColumnHeader			ch_ContractName;
		private System.Windows.Forms.ColumnHeader			ch_AvgTO;
		private System.Windows.Forms.ColumnHeader			ch_AvgEmps;
		private System.Windows.Forms.ColumnHeader			ch_AvgInactive;
		private System.Windows.Forms.ColumnHeader			ch_AvgExtAbs;

		private System.Windows.Forms.ToolStripLabel			l_Dates;
		private System.Windows.Forms.ImageList				imageList1;
		private System.Windows.Forms.ColumnHeader			ch_ClientName;
		private System.Windows.Forms.ColumnHeader			ch_SiteName;
		private System.Windows.Forms.ToolStripSeparator		toolStripSeparator1;
		private System.Windows.Forms.ToolStripLabel			toolStripLabel1;
		private System.Windows.Forms.ToolStripTextBox		t_Threshold;
		private System.Windows.Forms.ToolStripSeparator		toolStripSeparator2;
		private System.Windows.Forms.ToolStripDropDownButton cb_Divisions;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.ListView lv_Stats;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Panel p_Graph;
		private TurnoverGraph uc_Graph;

		public TurnoverAnalysis( ConnMgr inConnMgr )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Columns 4 to 7 are the numeric ones filled by AddDataElement: turnover and the three
			// per-week averages.
			MultiSorter sorter = new HQ.MultiSorter(
				this.lv_Data,
				0,
				new HQ.NumberSorter(new int[] {4,5,6,7}, false),
				1,
				new StringSorter(true));

			mConnMgr		= inConnMgr;
			uc_Graph.Setup(mConnMgr);

			mThreshold		= 2;

			LoadDivisions();

			// Default range runs from six months ago to a week ago, and SetDates performs the
			// first load.
			SetDates(DateTime.Today.AddMonths(-6), DateTime.Today.AddDays(-7));
		}


		private void LoadDivisions()
		{
			PrimaryKey			pk;
			// Fills cb_Divisions with menu items and routes their clicks to HandleDivision.
			Division.LoadDivisions(mConnMgr, cb_Divisions,true, new EventHandler(HandleDivision), out pk);
		}

		/// <summary>
		/// Returns the keys of the checked items. It returns null when nothing is checked or when a
		/// checked item has no key, so both cases send a null list to TurnoverReport. Example:
		/// keyless item unchecked, A and B checked gives [A, B].
		/// </summary>
		protected List<PrimaryKey>		 Divisions
		{
			get 
			{
				List<PrimaryKey>		divs = null;
				foreach (object ae in cb_Divisions.DropDownItems)
				{
					NORDADEXMenuItem		item = ae as NORDADEXMenuItem;
					if (item == null)
						continue;
					if (!item.Checked)
						continue;
					if (item.Key == null)
						return null;
					if (divs == null)
						divs = new List<PrimaryKey>();
					divs.Add(item.Key);
				}
				return divs;
			}
		}

		/// <summary>
		/// A keyless item and keyed items exclude each other. Clicking the keyless item clears
		/// every check, and clicking a keyed item clears only the keyless one.
		/// </summary>
		protected void	HandleDivision( object sender, EventArgs e )
		{
			NORDADEXMenuItem		item = sender as NORDADEXMenuItem;
			if (item == null)
				return;
			if (item.Key == null)
			{
				foreach (object ae in cb_Divisions.DropDownItems)
					if (ae is ToolStripMenuItem)
						((ToolStripMenuItem)ae).Checked = false;
			}
			else
			{
				foreach (object ae in cb_Divisions.DropDownItems)
					if (ae is NORDADEXMenuItem && ((NORDADEXMenuItem)ae).Key == null)
						((NORDADEXMenuItem)ae).Checked = false;
			}
			// The keyless branch has just cleared every check, so clicking it always leaves it
			// checked. A keyed item flips from its previous state.
			item.Checked = !item.Checked;
			GetData();
		}

		/// <summary>
		/// Stores the requested range, loads, then adopts the report's own dates when a report came
		/// back. The label and the next date dialog then show the range actually used.
		/// </summary>
		protected void	SetDates( DateTime inStartDate, DateTime inEndDate )
		{
			mStartDate		= inStartDate;
			mEndDate		= inEndDate;

			GetData();

			if (mData != null)
			{
				mStartDate	= mData.StartDate;
				mEndDate	= mData.EndDate;
			}

			l_Dates.Text	=string.Format("{0} - {1}", mStartDate.ToShortDateString(), mEndDate.ToShortDateString());
		}

		private void	GetData()
		{
			// The report call runs on the UI thread, and this box stays up until it returns.
			FloatingMessageBox		msg = new FloatingMessageBox("Turnover Analysis", "Loading Data...");
			msg.Show(this);

			mData = HQ.Scheduling.SchedulingReports.TurnoverReport(mConnMgr, PrimaryKey.EOwner.eUnknown, null, mStartDate, mEndDate, mThreshold, Divisions);
			LoadData();

			// The graph gets the same object as the lists, including null.
			uc_Graph.Data	= mData;

			msg.Close();
		}

		/// <summary>
		/// Which arguments are null sets the row level. A site row gets image 2 on white, a
		/// contract row image 1 on light blue, a client row image 0 on a darker blue. Averages
		/// divide by WeeksInService: 30 employees over 12 weeks shows "2.50 (30)". Zero weeks makes
		/// the decimal division throw.
		/// </summary>
		private void	AddDataElement( HQ.Scheduling.SchedulingReports.TO_Element	client, HQ.Scheduling.SchedulingReports.TO_Element contract, HQ.Scheduling.SchedulingReports.TO_Element site)
		{
			int			imageIndex		= 2;
			Color		backcolor		= Color.White;
			Color		forecolor		= Color.Black;

			HQ.Scheduling.SchedulingReports.TO_Element		elmt = site;
			if (elmt == null)
			{
				elmt = contract;
				imageIndex--;
				backcolor = Color.FromArgb(210, 240, 255);
			}
			if (elmt == null)
			{
				elmt = client;
				imageIndex--;
				backcolor = Color.FromArgb(200, 230, 255);
			}

			decimal					weeks		= (decimal)elmt.WeeksInService;
			string[]				lvIt		= new string[8]
													{
														"",

														client.Name,
														contract == null ? "" : contract.Name,
														site == null ? "" : site.Name,

														elmt.Turnover.ToString("P2"),
														((decimal)elmt.TotalEmployees / (decimal)weeks).ToString("N2") + " (" + elmt.TotalEmployees.ToString() + ")",
														((decimal)elmt.InactiveEmployees / (decimal)weeks).ToString("N2"),
														((decimal)elmt.ExtendedAbsence / (decimal)weeks).ToString("N2")
													};

			// Colours each row against overall turnover. With an overall figure of 10%, 16.6% or
			// more is red, 13.3% up to that is orange, and anything lower stays black.
			if (elmt.Turnover  >= mData.Turnover*1.66M)
				forecolor = Color.Red;
			else if (elmt.Turnover >= mData.Turnover*1.33M)
				forecolor = Color.Orange;

			PKListItem<HQ.Scheduling.SchedulingReports.TO_Element>	item = new PKListItem<HQ.Scheduling.SchedulingReports.TO_Element>(elmt.Key, lvIt);
			// The key is the shown element's, but Data always holds the client element, even on
			// contract and site rows.
			item.Data	= client;
			item.ImageIndex	= imageIndex;
			item.BackColor	= backcolor;
			item.ForeColor	= forecolor;

			this.lv_Data.Items.Add(item);
		}

		/// <summary>
		/// A client total row appears only when the client has more than one contract. A contract
		/// total row appears only when the contract has more than one site. Every site gets a row.
		/// Example: one contract with three sites gives one contract row and three site rows.
		/// </summary>
		private void	LoadData()
		{
			lv_Data.Items.Clear();
			lv_Stats.Items.Clear();

			if (mData == null)
				return;

			foreach (HQ.Scheduling.SchedulingReports.TO_Element itClients in mData.Clients)
			{
				if (itClients.Children.Count > 1)
					AddDataElement(itClients, null, null);

				foreach (HQ.Scheduling.SchedulingReports.TO_Element itContracts in itClients.Children)
				{
					if (itContracts.Children.Count > 1)
						AddDataElement(itClients, itContracts, null);
					foreach (HQ.Scheduling.SchedulingReports.TO_Element itSites in itContracts.Children)
						AddDataElement(itClients, itContracts, itSites);
				}
			}

			lv_Stats.Items.Add(new PKListItem("Overall Turnover", mData.Turnover.ToString("P2")));
			lv_Stats.Items.Add(new PKListItem("Weeks in Sample", mData.Weeks.Count.ToString()));
			lv_Stats.Items.Add(new PKListItem("Start Date", mData.StartDate.ToShortDateString()));
			lv_Stats.Items.Add(new PKListItem("End Date", mData.EndDate.ToShortDateString()));
			lv_Stats.Items.Add(new PKListItem("", ""));
			lv_Stats.Items.Add(new PKListItem("Total Employees", mData.TotalEmployees.ToString()));
			lv_Stats.Items.Add(new PKListItem("Inactive Employees", mData.InactiveEmployees.ToString()));
			lv_Stats.Items.Add(new PKListItem("Extended Abscense", mData.ExtendedAbsence.ToString()));
			lv_Stats.Items.Add(new PKListItem("New Employees", mData.NewEmployees.ToString()));
			lv_Stats.Items.Add(new PKListItem("", ""));
			lv_Stats.Items.Add(new PKListItem("Male Turnover", "not yet available"));
			lv_Stats.Items.Add(new PKListItem("Female Turnover", "not yet available"));
			lv_Stats.Items.Add(new PKListItem("", ""));
			lv_Stats.Items.Add(new PKListItem("Turnover by race", "not yet available"));
		}

		private void lv_Data_DoubleClick(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Cancel keeps the current range and data; otherwise SetDates reloads.
		/// </summary>
		private void b_Dates_Click(object sender, System.EventArgs e)
		{
			GetTwoDates		gtd = new GetTwoDates("Select the dates for this analysis:", "Start Date", mStartDate,
														"End Date", mEndDate, null);
			if (gtd.ShowDialog(this) == DialogResult.Cancel)
				return;

			SetDates(gtd.Date1, gtd.Date2);
		}

		private void t_Threshold_Leave(object sender, System.EventArgs e)
		{
			try
			{
				// Non-numeric or overflowing text lands in the empty catch and keeps the previous
				// threshold.
				int		val = int.Parse(this.t_Threshold.Text);
				// Zero, negatives and an unchanged value skip the reload.
				if (val != mThreshold && val > 0)
				{
					mThreshold = val;
					GetData();
				}
			}
			catch{}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The image list keys are ordered client, contract, site, matching the image indexes in
		/// AddDataElement. This method also wires the date button, the threshold box and the list
		/// double-click.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TurnoverAnalysis));
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.lv_Data = new System.Windows.Forms.ListView();
			this.ch_Icon = new System.Windows.Forms.ColumnHeader();
			this.ch_ClientName = new System.Windows.Forms.ColumnHeader();
			this.ch_ContractName = new System.Windows.Forms.ColumnHeader();
			this.ch_SiteName = new System.Windows.Forms.ColumnHeader();
			this.ch_AvgTO = new System.Windows.Forms.ColumnHeader();
			this.ch_AvgEmps = new System.Windows.Forms.ColumnHeader();
			this.ch_AvgInactive = new System.Windows.Forms.ColumnHeader();
			this.ch_AvgExtAbs = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.p_Graph = new System.Windows.Forms.Panel();
			this.uc_Graph = new HQ.TurnoverGraph();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.lv_Stats = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.b_Dates = new System.Windows.Forms.ToolStripButton();
			this.l_Dates = new System.Windows.Forms.ToolStripLabel();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.t_Threshold = new System.Windows.Forms.ToolStripTextBox();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.cb_Divisions = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.p_Graph.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
			// 
			// toolStripContainer1.BottomToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
			// 
			// toolStripContainer1.ContentPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			this.toolStripContainer1.ContentPanel.Controls.Add(this.tabControl1);
			resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
			this.toolStripContainer1.Name = "toolStripContainer1";
			resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
			// 
			// toolStripContainer1.TopToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Controls.Add(this.lv_Data);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// lv_Data
			// 
			resources.ApplyResources(this.lv_Data, "lv_Data");
			this.lv_Data.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Icon,
            this.ch_ClientName,
            this.ch_ContractName,
            this.ch_SiteName,
            this.ch_AvgTO,
            this.ch_AvgEmps,
            this.ch_AvgInactive,
            this.ch_AvgExtAbs});
			this.lv_Data.FullRowSelect = true;
			this.lv_Data.Name = "lv_Data";
			this.lv_Data.SmallImageList = this.imageList1;
			this.lv_Data.UseCompatibleStateImageBehavior = false;
			this.lv_Data.View = System.Windows.Forms.View.Details;
			this.lv_Data.DoubleClick += new System.EventHandler(this.lv_Data_DoubleClick);
			// 
			// ch_Icon
			// 
			resources.ApplyResources(this.ch_Icon, "ch_Icon");
			// 
			// ch_ClientName
			// 
			resources.ApplyResources(this.ch_ClientName, "ch_ClientName");
			// 
			// ch_ContractName
			// 
			resources.ApplyResources(this.ch_ContractName, "ch_ContractName");
			// 
			// ch_SiteName
			// 
			resources.ApplyResources(this.ch_SiteName, "ch_SiteName");
			// 
			// ch_AvgTO
			// 
			resources.ApplyResources(this.ch_AvgTO, "ch_AvgTO");
			// 
			// ch_AvgEmps
			// 
			resources.ApplyResources(this.ch_AvgEmps, "ch_AvgEmps");
			// 
			// ch_AvgInactive
			// 
			resources.ApplyResources(this.ch_AvgInactive, "ch_AvgInactive");
			// 
			// ch_AvgExtAbs
			// 
			resources.ApplyResources(this.ch_AvgExtAbs, "ch_AvgExtAbs");
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "client.png");
			this.imageList1.Images.SetKeyName(1, "contract.png");
			this.imageList1.Images.SetKeyName(2, "site.png");
			// 
			// tabPage2
			// 
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Controls.Add(this.p_Graph);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// p_Graph
			// 
			resources.ApplyResources(this.p_Graph, "p_Graph");
			this.p_Graph.Controls.Add(this.uc_Graph);
			this.p_Graph.Name = "p_Graph";
			// 
			// uc_Graph
			// 
			resources.ApplyResources(this.uc_Graph, "uc_Graph");
			this.uc_Graph.Data = null;
			this.uc_Graph.Name = "uc_Graph";
			// 
			// tabPage3
			// 
			resources.ApplyResources(this.tabPage3, "tabPage3");
			this.tabPage3.Controls.Add(this.lv_Stats);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// lv_Stats
			// 
			resources.ApplyResources(this.lv_Stats, "lv_Stats");
			this.lv_Stats.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.lv_Stats.FullRowSelect = true;
			this.lv_Stats.Name = "lv_Stats";
			this.lv_Stats.UseCompatibleStateImageBehavior = false;
			this.lv_Stats.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// toolStrip1
			// 
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_Dates,
            this.l_Dates,
            this.toolStripSeparator1,
            this.toolStripLabel1,
            this.t_Threshold,
            this.toolStripSeparator2,
            this.cb_Divisions});
			this.toolStrip1.Name = "toolStrip1";
			// 
			// b_Dates
			// 
			resources.ApplyResources(this.b_Dates, "b_Dates");
			this.b_Dates.Name = "b_Dates";
			this.b_Dates.Click += new System.EventHandler(this.b_Dates_Click);
			// 
			// l_Dates
			// 
			resources.ApplyResources(this.l_Dates, "l_Dates");
			this.l_Dates.Name = "l_Dates";
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// toolStripLabel1
			// 
			resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
			this.toolStripLabel1.Name = "toolStripLabel1";
			// 
			// t_Threshold
			// 
			resources.ApplyResources(this.t_Threshold, "t_Threshold");
			this.t_Threshold.Name = "t_Threshold";
			this.t_Threshold.Leave += new System.EventHandler(this.t_Threshold_Leave);
			// 
			// toolStripSeparator2
			// 
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			// 
			// cb_Divisions
			// 
			resources.ApplyResources(this.cb_Divisions, "cb_Divisions");
			this.cb_Divisions.Name = "cb_Divisions";
			// 
			// TurnoverAnalysis
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolStripContainer1);
			this.MinimizeBox = false;
			this.Name = "TurnoverAnalysis";
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.p_Graph.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
