/*
 * Shows the sites of a chosen division, a live count of employees clocked in at each one, and the
 * employees at the selected sites in a second list. A background thread calls UpdateAllSites about
 * every ten seconds. Each pass reads the last 24 hours of clock history and adds or removes
 * employees in each SiteItem's list. Changing the division reloads the sites and sets mReset, so
 * the thread drops its current pass and starts again at once. Closing the form, or a termination
 * notice from the main form, sets mStop, which ends the loop. Both list views are locked while
 * their items are read or changed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;



namespace HQ
{
	/// <summary>
	/// Summary description for CCSiteStatus.
	/// </summary>
	public class CCSiteStatus : System.Windows.Forms.Form
	{
		private HQ.ConnMgr				mConnMgr;
		/// <summary>
		/// Ends the refresh loop. It is checked once a second and between history records.
		/// </summary>
		private bool					mStop = false;
		/// <summary>
		/// Set by LoadSites so the thread restarts its pass on the new site items.
		/// </summary>
		private bool					mReset = false;
		private HQ.VALMEMEXThread			mThread;
		/// <summary>
		/// Seconds left before the next refresh; it counts down from 10 to 0.
		/// </summary>
		private int						mThreadCheckCount = 0;
		/// <summary>
		/// Kept in a field so that Dispose can remove the same delegate it added.
		/// </summary>
		protected MainForm.TerminationNotificationType mTermProc;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.ColumnHeader ch_ClockedIn;
		private System.Windows.Forms.ColumnHeader ch_EmpName;
		private System.Windows.Forms.ColumnHeader ch_ClockTime;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListView lv_Sites;
		private System.Windows.Forms.ListView lv_Employees;
		private System.Windows.Forms.ColumnHeader ch_Client;
		private System.Windows.Forms.ColumnHeader ch_Contract;
		private System.Windows.Forms.ComboBox cb_Divisions;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CCSiteStatus(HQ.ConnMgr inConnMgr)
		{
			// Required for Windows Form Designer support
			InitializeComponent();
			mTermProc = new MainForm.TerminationNotificationType(MainForm_TerminationNotification);
			MainForm.TerminationNotification += mTermProc;
			mConnMgr = inConnMgr;
			// Setting the combo's data source and value raises its selection change, which calls
			// LoadSites, so the sites are loaded before the thread starts.
			LoadDivisions();
			mThread = new HQ.VALMEMEXThread(new System.Threading.ThreadStart(StartThread), "CCSiteStatus", mConnMgr, this);
			mThread.Start();
			UsageLog.RecordAction(inConnMgr, UsageLog.EAction.eCallCenter, null);
		}
		//**************************************************************************
		private void StartThread()
		{
			// Trace: the count starts at 0, so a refresh runs at once and the count is set to 10.
			// Ten one-second sleeps bring it back to 0, which sets the next refresh about 10
			// seconds later.
			mThreadCheckCount = 0;
			while (!mStop)
			{
				if (mThreadCheckCount <= 0)
				{
					UpdateAllSites();
					mThreadCheckCount = 10;
				}
				if (mReset)
				{
					// A reset clears the count and skips the sleep, so the next pass begins right
					// away.
					mReset = false;
					mThreadCheckCount = 0;
					continue;
				}
				System.Threading.Thread.Sleep(1000);
				mThreadCheckCount--;
			}
		}
		//**************************************************************************
		protected void LoadDivisions()
		{
			string query1 = "SELECT * FROM divisions WHERE Active=@Active ORDER BY Name";
			Query query2 = new Query(mConnMgr, query1, "divisions", false);
			query2.AddInputParameter("@Active", true);
			System.Data.DataTable dt_Divs = query2.Run();
			query2.Close();
			// The members are named before the data source, so the selection change that setting
			// the source raises already has a key for SelectedValue.
			cb_Divisions.ValueMember = "PK_Index";
			cb_Divisions.DisplayMember = "Name";
			cb_Divisions.DataSource = dt_Divs;
			// Preselects the division that the connection manager reports.
			cb_Divisions.SelectedValue = mConnMgr.GetDivision().Index;
		}
		//**************************************************************************
		protected void LoadSites()
		{
			// The lock matches the one in UpdateAllSites, so the thread never copies the items
			// while they are half rebuilt.
			lock (lv_Sites)
			{
				lv_Sites.Items.Clear();
				// A site is kept when its status is above 0, its client's status is 200, its
				// contract's status is 0 or 1 (above -1 and below 2), and any of client, contract
				// or site belongs to the chosen division.
				string query1 = "SELECT sites." + PrimaryKey.KeyFields + ",sites.Name,contracts.Name as ContractName,clients.Name as ClientName" +
					" FROM sites" +
					" INNER JOIN contracts on contracts.PK_Index=sites.FK_Contracts" +
					" INNER JOIN clients on clients.PK_Index=contracts.FK_Clients" +
					" WHERE sites.Status>0 AND clients.Status=@CStatus AND contracts.Status>@Pending AND contracts.Status<@Status " +
					"  AND (clients.FK_Divisions=@FK_Divisions OR contracts.FK_Divisions=@FK_Divisions OR sites.FK_Divisions=@FK_Divisions)" +
					" ORDER BY sites.Name,contracts.Name";
				Query query2 = new Query(mConnMgr, query1, "sites", false);
				query2.AddInputParameter("@FK_Divisions", cb_Divisions.SelectedValue);
				query2.AddInputParameter("@CStatus", 200);
				query2.AddInputParameter("@Pending", -1);
				query2.AddInputParameter("@Status", 2);
				System.Data.DataTable dt_Sites = query2.Run();
				query2.Close();
				foreach (System.Data.DataRow row in dt_Sites.Rows)
				{
					// The second column starts blank. UpdateOneSite later fills it with the
					// employee count.
					string[] items = {row["Name"] as string, "", row["ClientName"] as string, row["ContractName"] as string};
					SiteItem site = new SiteItem(row, items);
					lv_Sites.Items.Add(site);
				}
			}
			// New SiteItems start with empty employee lists, so the reset makes the thread rebuild
			// them from history straight away.
			mReset = true;
		}
		//**************************************************************************
		// a) update histdata with new records
		// b) add entrees to sites for new empl
		// c) remove entrees for empl that are not in histdata
		//
		protected void UpdateAllSites()
		{
			ArrayList histdatas = new ArrayList();
			// Loads the history window from 24 hours ago up to now.
			CCHistory.LoadHistoryData(histdatas, mConnMgr, DateTime.Now.AddHours(-24), DateTime.Now);
			ArrayList selsites = new ArrayList();
			List<SiteItem> sites = new List<SiteItem>();
			// The selection and items are copied under the lock, and the pass then works on these
			// copies.
			lock (lv_Sites)
			{
				foreach (SiteItem si in lv_Sites.SelectedItems)
					selsites.Add(si);
				foreach (SiteItem si in lv_Sites.Items)
					sites.Add(si);
			}
			foreach (CCHistoryData chd in histdatas)
			{
				// Abandons the pass when the form is stopping or the sites were reloaded, because
				// the copies are then out of date.
				if (mStop || mReset)
					return;
				if (chd.ClockInIsValid)
				{
					foreach (SiteItem si in sites)
					{
						if (si.Key == chd.Site)
						{
							// Looks for this employee by key in the site's current list.
							PKListItem emply = null;
							foreach (PKListItem s in si.Employees)
								if (s.Key == chd.Employee)
								{
									emply = s;
									break;
								}
							if (emply == null)
							{
								// An open record for an unlisted employee adds them. A closed
								// record for a listed employee removes them. Any other pairing
								// changes nothing.
								if (chd.IsOpen)
								{	
									string[] items = {chd.EmployeeName, chd.ClockInTime.ToShortTimeString()};
									emply = new PKListItem(chd.Employee, items);
									si.Employees.Add(emply);
									UpdateOneSite(si);
									// The employee view only mirrors the sites that were selected
									// when the pass began.
									if (selsites.Contains(si))
									{
										lock (lv_Employees)
											lv_Employees.Items.Add(emply);
									}
								}
							}
							else
							{
								if (!chd.IsOpen) // closed
								{
									si.Employees.Remove(emply);
									UpdateOneSite(si);
									// Writes the record's clock-in time onto the item as it leaves
									// the list.
									UpdateOneEmployee(emply, chd);
									if (selsites.Contains(si))
									{
										lock (lv_Employees)
											lv_Employees.Items.Remove(emply);
									}
								}
							}
						}
					}
				}
			}
		}
		//**************************************************************************
		protected void UpdateOneSite(SiteItem inSite)
		{
			// Column 1 holds the number of employees at the site.
			inSite.SubItems[1].Text = inSite.Employees.Count.ToString();
		}
		//**************************************************************************
		protected void UpdateOneEmployee(PKListItem inEmployee, CCHistoryData inHist)
		{
			inEmployee.SubItems[1].Text = inHist.ClockInTime.ToShortTimeString();
		}
		//**************************************************************************
		//**************************************************************************
		protected void BuildEmployeeList()
		{
			lock (lv_Employees)
			{
				// Rebuilds the view from the employee lists of every selected site.
				lv_Employees.Items.Clear();
				foreach (SiteItem si in lv_Sites.SelectedItems)
				{
					foreach (PKListItem s in si.Employees)
						lv_Employees.Items.Add(s);
				}
			}
		}
		//**************************************************************************

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// Removing the handler stops termination notices from reaching a disposed form.
				MainForm.TerminationNotification -= mTermProc;
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CCSiteStatus));
			this.lv_Sites = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_ClockedIn = new System.Windows.Forms.ColumnHeader();
			this.ch_Client = new System.Windows.Forms.ColumnHeader();
			this.ch_Contract = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.lv_Employees = new System.Windows.Forms.ListView();
			this.ch_EmpName = new System.Windows.Forms.ColumnHeader();
			this.ch_ClockTime = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.cb_Divisions = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// lv_Sites
			// 
			resources.ApplyResources(this.lv_Sites, "lv_Sites");
			this.lv_Sites.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_ClockedIn,
            this.ch_Client,
            this.ch_Contract});
			this.lv_Sites.FullRowSelect = true;
			this.lv_Sites.Name = "lv_Sites";
			this.lv_Sites.UseCompatibleStateImageBehavior = false;
			this.lv_Sites.View = System.Windows.Forms.View.Details;
			this.lv_Sites.SelectedIndexChanged += new System.EventHandler(this.lv_Sites_SelectedIndexChanged);
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// ch_ClockedIn
			// 
			resources.ApplyResources(this.ch_ClockedIn, "ch_ClockedIn");
			// 
			// ch_Client
			// 
			resources.ApplyResources(this.ch_Client, "ch_Client");
			// 
			// ch_Contract
			// 
			resources.ApplyResources(this.ch_Contract, "ch_Contract");
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// lv_Employees
			// 
			resources.ApplyResources(this.lv_Employees, "lv_Employees");
			this.lv_Employees.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_EmpName,
            this.ch_ClockTime});
			this.lv_Employees.FullRowSelect = true;
			this.lv_Employees.Name = "lv_Employees";
			this.lv_Employees.UseCompatibleStateImageBehavior = false;
			this.lv_Employees.View = System.Windows.Forms.View.Details;
			// 
			// ch_EmpName
			// 
			resources.ApplyResources(this.ch_EmpName, "ch_EmpName");
			// 
			// ch_ClockTime
			// 
			resources.ApplyResources(this.ch_ClockTime, "ch_ClockTime");
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cb_Divisions
			// 
			resources.ApplyResources(this.cb_Divisions, "cb_Divisions");
			this.cb_Divisions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Divisions.FormattingEnabled = true;
			this.cb_Divisions.Name = "cb_Divisions";
			this.cb_Divisions.SelectedIndexChanged += new System.EventHandler(this.cb_Divisions_SelectedIndexChanged);
			// 
			// CCSiteStatus
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.cb_Divisions);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lv_Employees);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lv_Sites);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Name = "CCSiteStatus";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CCSiteStatus_Closing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CCSiteStatus_FormClosed);
			this.ResumeLayout(false);

		}
		#endregion
		//*************************************************************************
		private void CCSiteStatus_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			mStop = true;
		}
		private void lv_Sites_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			BuildEmployeeList();
		}

		private void MainForm_TerminationNotification()
		{
			mStop = true;
		}

		private void cb_Divisions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadSites();
		}

		private void CCSiteStatus_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			mStop = true;
		}

		/// <summary>
		/// A site row that also holds the PKListItems of employees clocked in there. Only
		/// UpdateAllSites changes this list, and BuildEmployeeList reads it.
		/// </summary>
		protected class SiteItem : PKListItem
		{
		//********************************************
			private ArrayList mEmployees = new ArrayList();
			public SiteItem(DataRow inRow, string[] inItems) : base(inRow, inItems) {}
		//********************************************
			public ArrayList Employees
			{
				get { return mEmployees; }
			}
		//********************************************
		} // end SiteItem
		//*************************************************************************
	}
}
