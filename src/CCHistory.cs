/*
 * Builds a shift history from timeclock rows and shows it in a filterable, sortable list.
 * LoadHistoryData reads the rows for a date window in time order. It joins each employee's
 * clock-in, check-ins and clock-out at one site into a CCHistoryData entry, and caches employee
 * and site name lookups for that load. The form keeps every loaded entry in mHistory, and
 * ApplyFilter rebuilds the ListView from it using the date window, the employee and site
 * selections and the division choice. Date edits start a five-second timer whose tick reloads
 * once, and column clicks install a CCHistoryDataComparer.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using System.Data;

namespace HQ
{
	public class CCHistory : System.Windows.Forms.Form
	{
		private ConnMgr		mConnMgr;
		private Timer			mTimer;
		/// <summary>
		/// Null means no employee filter; once set, it holds the PickEmployee selections and only
		/// entries whose Employee key is contained in it are shown. mSites below works the same way
		/// for sites.
		/// </summary>
		private ArrayList		mEmployees;
		private ArrayList		mSites;
		private System.Windows.Forms.ColumnHeader ch_Employee;
		private System.Windows.Forms.ColumnHeader ch_ClockIn;
		/// <summary>
		/// Every entry loaded for the widened window. LoadData clears and refills it, and
		/// ApplyFilter only shows a subset of it, so changing filters needs no new query.
		/// </summary>
		private ArrayList		mHistory = new ArrayList();
		private System.Windows.Forms.ColumnHeader ch_Checkins;
		private System.Windows.Forms.ColumnHeader ch_ClockOut;
		private System.Windows.Forms.ColumnHeader ch_Site;
		private System.Windows.Forms.Button b_SelSites;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Button b_SelEmployees;
		private System.Windows.Forms.DateTimePicker dt_StartDate;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.DateTimePicker dt_StartTime;
		private System.Windows.Forms.DateTimePicker dt_EndTime;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.DateTimePicker dt_EndDate;
		private System.Windows.Forms.ListView lv_Items;
		private System.Windows.Forms.Button b_Refresh;
		private System.Windows.Forms.ColumnHeader ch_Hours;
		private System.Windows.Forms.ComboBox cb_Divisions;
		private System.Windows.Forms.CheckBox c_Divisions;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CCHistory(ConnMgr inConnMgr)
		{
			InitializeComponent();
			// Start is yesterday and end is tomorrow, both at midnight, because the time pickers
			// copy the date values. If today is the 10th, the range is the 9th 00:00 to the 11th
			// 00:00. Setting these values can raise ValueChanged and start the refresh timer, but
			// LoadData below stops it again.
			dt_StartDate.Value = DateTime.Today.AddDays(-1);
			dt_StartTime.Value = dt_StartDate.Value;
			dt_EndDate.Value = DateTime.Today.AddDays(1);
			dt_EndTime.Value = dt_EndDate.Value;
			// mConnMgr has to be set before LoadDivisions and LoadData, since both run queries
			// through it.
			mConnMgr = inConnMgr;
			LoadDivisions();
			LoadData();
			UsageLog.RecordAction(inConnMgr,UsageLog.EAction.eCCHistory);
		}

		/// <summary>
		/// Joins the date picker's date with the time picker's time of day, to whole seconds. With
		/// inForSearch the start moves one day earlier: a 9th 00:00 start becomes the 8th 00:00.
		/// This lets shifts that began before the window still be loaded and matched with their
		/// later events.
		/// </summary>
		protected DateTime GetStartDate(bool inForSearch)
		{
			DateTime dt		= dt_StartDate.Value.Date;
			TimeSpan ts		= dt_StartTime.Value.TimeOfDay;
			DateTime start	= new DateTime(dt.Year, dt.Month, dt.Day, ts.Hours, ts.Minutes, ts.Seconds);
			if (inForSearch)
			{
				start = start.AddDays(-1);
			}
			return start;
		}

		/// <summary>
		/// Mirrors GetStartDate, but for search the end moves one day later: an 11th 00:00 end
		/// becomes the 12th 00:00.
		/// </summary>
		protected DateTime GetEndDate(bool inForSearch)
		{
			DateTime dt		= dt_EndDate.Value.Date;
			TimeSpan ts		= dt_EndTime.Value.TimeOfDay;
			DateTime end	= new DateTime(dt.Year, dt.Month, dt.Day, ts.Hours, ts.Minutes, ts.Seconds);
			if (inForSearch)
			{
				end = end.AddDays(1);
			}
			return end;
		}

		/// <summary>
		/// Rebuilds the list from mHistory. An entry is hidden if its clock-in is after the widened
		/// end or its clock-out is before the widened start, and a missing time never hides it. It
		/// is then checked against the employee, site and division filters, and each entry that
		/// passes has its columns refreshed by Update before it is added.
		/// </summary>
		protected void ApplyFilter()
		{
			DateTime	start		= GetStartDate(true);
			DateTime	end			= GetEndDate(true);
			PrimaryKey	divFilter	= null;

			//
			// Check for Divisions filter
			//
			if (c_Divisions.Checked && cb_Divisions.SelectedValue != null && ( cb_Divisions.SelectedValue is long ))
			{
				divFilter = new PrimaryKey((long)cb_Divisions.SelectedValue);
			}
			// The list is cleared first because each CCHistoryData is itself a ListViewItem and
			// can belong to only one ListView at a time. Clearing frees the items to be added
			// again.
			lv_Items.Items.Clear();
			lv_Items.BeginUpdate();
			foreach (CCHistoryData data in mHistory)
			{
				bool visible = true;

				// With a search end of the 12th 00:00, an entry clocked in on the 11th 22:00 stays
				// visible, while one clocked in on the 12th 01:00 is hidden.
				if (visible && data.ClockInIsValid) { visible = data.ClockInTime <= end; }
				if (visible && data.ClockOutIsValid) { visible = data.ClockOutTime >= start; }

				if (visible) { visible = mEmployees == null || mEmployees.Contains(data.Employee); }
				if (visible) { visible = mSites == null || mSites.Contains(data.Site); }

				if (visible && divFilter != null) { visible = data.Division == divFilter; }

				if (visible)
				{
					data.Update();
					lv_Items.Items.Add(data);
				}
			}
			lv_Items.EndUpdate();
		}

		/// <summary>
		/// Scans from the newest entry backward and returns the first one with the same employee
		/// and site that has no clock-out yet, or null. Going backward means that when an earlier
		/// entry was never clocked out, later events join the most recent open entry.
		/// </summary>
		protected static CCHistoryData GetOpenHistoryEntry(ArrayList inHistory, PrimaryKey inEmployee, PrimaryKey inSite)
		{
			//
			// We need to locate where to put this event
			//
			for (int ii = inHistory.Count - 1; ii >= 0; ii--)
			{
				CCHistoryData data = (CCHistoryData) inHistory[ii];

				if (data.Employee == inEmployee && data.Site == inSite && data.IsOpen)
				{
					return data;
				}
			}
			return null;
		}

		/// <summary>
		/// One cache entry for a key: its display name and its division, which stays null when the
		/// lookup found no row.
		/// </summary>
		private class NameMap
		{
			public PrimaryKey	mKey;
			public string		mName;
			public PrimaryKey	mDivision;
		}

		/// <summary>
		/// Linear search of a name cache. It returns null when the key has not been looked up yet,
		/// which is how the callers tell a cache miss.
		/// </summary>
		protected static string GetName(ArrayList inNameList, PrimaryKey inKey)
		{
			foreach (NameMap name in inNameList)
			{
				if (name.mKey == inKey)
				{
					return name.mName;
				}
			}
			return null;
		}

		/// <summary>
		/// Same search as GetName, but returns the cached division. It is null for an unknown key
		/// or a key never looked up.
		/// </summary>
		protected static PrimaryKey GetDivision(ArrayList inNameList, PrimaryKey inKey)
		{
			foreach (NameMap name in inNameList)
			{
				if (name.mKey == inKey)
				{
					return name.mDivision;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the cached name, or queries the employee and caches the result. The name is
		/// formatted as "LastName, FirstName". When no row matches, "Unknown Employee" is cached
		/// with a null division, so that key is not queried again during the same load.
		/// </summary>
		protected static string GetEmployeeName(ArrayList inCache, ConnMgr inConnMgr, PrimaryKey inKey)
		{
			string name = GetName(inCache, inKey);

			if (name != null)
			{
				return name;
			}

			string		qs			= "SELECT LastName,FirstName,FK_Divisions FROM employees WHERE " + PrimaryKey.WhereClause;
			Query		query		= new Query(inConnMgr, qs, "employees");
			inKey.AddWhereParms(query);
			DataTable table = query.Run();
			query.Close();
			PrimaryKey	division	= null;

			if (table.Rows.Count == 0)
			{
				name = "Unknown Employee";
			}
			else
			{
				name = (table.Rows[0]["LastName"] as string) + ", " + (table.Rows[0]["FirstName"] as string);
				division = new PrimaryKey(table.Rows[0], "FK_Divisions");
			}
			NameMap map		= new NameMap();
			map.mName		= name;
			map.mKey		= inKey;
			map.mDivision	= division;
			inCache.Add(map);
			return name;
		}
		
		/// <summary>
		/// Like GetEmployeeName, but the division is taken from the client that owns the site's
		/// contract, reached through the two joins. A missing site caches "Unknown Site" with a
		/// null division.
		/// </summary>
		protected static string GetSiteName(ArrayList inCache, ConnMgr inConnMgr, PrimaryKey inKey)
		{
			string name = GetName(inCache, inKey);

			if (name != null)
			{
				return name;
			}

			string		qs			= "SELECT sites.Name,clients.FK_Divisions FROM sites INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE sites." + PrimaryKey.WhereClause;
			Query		query		= new Query(inConnMgr, qs, "sites");
			inKey.AddWhereParms(query);
			DataTable table = query.Run();
			query.Close();
			NameMap	map		= new NameMap();
			map.mKey		= inKey;
			if (table.Rows.Count == 0)
			{
				map.mName		= "Unknown Site";
			}
			else
			{
				map.mName		= table.Rows[0]["Name"] as string;
				map.mDivision	= new PrimaryKey(table.Rows[0], "FK_Divisions");
			}
		
			inCache.Add(map);
			return map.mName;
		}

		/// <summary>
		/// Appends entries to outHistory for all timeclock rows from inStartDate to inEndDate. The
		/// times are sent as UTC and read back as local time. Rows come in DateTime order, so a
		/// clock-in is processed before the check-ins and clock-out that follow it. The name caches
		/// are local, so each load queries names afresh.
		/// </summary>
		public static void LoadHistoryData(ArrayList outHistory, ConnMgr inConnMgr, DateTime inStartDate, DateTime inEndDate)
		{
			//
			// Load all elements in the requested time frame
			//
			string qs					= "SELECT * FROM timeclock WHERE DateTime >= @StartDate AND DateTime <= @EndDate ORDER BY DateTime";
			Query query					= new Query(inConnMgr, qs, "timeclock");
			query.AddInputParameter("@StartDate", inStartDate.ToUniversalTime());
			query.AddInputParameter("@EndDate",   inEndDate.ToUniversalTime());
			DataTable table				= query.Run();
			query.Close();
			ArrayList employeeNameCache	= new ArrayList();
			ArrayList siteNameCache		= new ArrayList();

			//
			// Process each row
			//
			foreach (DataRow row in table.Rows)
			{
				PrimaryKey			key			= new PrimaryKey(row);
				PrimaryKey			employeeKey = new PrimaryKey(row, "FK_Employees");
				PrimaryKey			siteKey		= new PrimaryKey(row, "FK_Sites");
				CallCenter.TimeClock.EAction action		= (CallCenter.TimeClock.EAction) (int)row["Action"];
				CCHistoryData		data		= null;

				//
				// If this is not a clock in, we look for open data
				//
				if (action != CallCenter.TimeClock.EAction.eClockIn)
				{
					data = GetOpenHistoryEntry(outHistory, employeeKey, siteKey);
				}

				//
				// Create a data if we didn't find an open one
				//
				if (data == null)
				{
					data = new CCHistoryData(employeeKey, GetEmployeeName(employeeNameCache, inConnMgr, employeeKey), siteKey, GetSiteName(siteNameCache, inConnMgr, siteKey), GetDivision(siteNameCache, siteKey));
					outHistory.Add(data);
				}
				DateTime	time		= (DateTime) row["DateTime"];
				time = time.ToLocalTime();

				//
				// Handle the data based on its type
				//
				string		cidNumber	= row.IsNull("CID_Number") ? null : row["CID_Number"] as string;
				string		cidName		= row.IsNull("CID_Name") ? null : row["CID_Name"] as string;
				switch (action)
				{
					case CallCenter.TimeClock.EAction.eClockIn:
						data.SetClockIn(time, key, cidNumber, cidName);
						break;
					case CallCenter.TimeClock.EAction.eClockOut:
						data.SetClockOut(time, key, cidNumber, cidName);
						break;
					case CallCenter.TimeClock.EAction.eCheckIn:
						data.AddCheckIn(time, key, cidNumber, cidName);
						break;
					// An invalid CID event only flags the entry, and Update then draws it in red.
					case CallCenter.TimeClock.EAction.eInvalidCID:
						data.Warning = true;
						break;
					case CallCenter.TimeClock.EAction.eNoAction :
						break;
				}
			}
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CCHistory));
			this.lv_Items = new System.Windows.Forms.ListView();
			this.ch_Employee = new System.Windows.Forms.ColumnHeader();
			this.ch_ClockIn = new System.Windows.Forms.ColumnHeader();
			this.ch_Checkins = new System.Windows.Forms.ColumnHeader();
			this.ch_ClockOut = new System.Windows.Forms.ColumnHeader();
			this.ch_Hours = new System.Windows.Forms.ColumnHeader();
			this.ch_Site = new System.Windows.Forms.ColumnHeader();
			this.b_SelSites = new System.Windows.Forms.Button();
			this.b_SelEmployees = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.dt_StartDate = new System.Windows.Forms.DateTimePicker();
			this.label1 = new System.Windows.Forms.Label();
			this.dt_StartTime = new System.Windows.Forms.DateTimePicker();
			this.dt_EndTime = new System.Windows.Forms.DateTimePicker();
			this.label4 = new System.Windows.Forms.Label();
			this.dt_EndDate = new System.Windows.Forms.DateTimePicker();
			this.b_Refresh = new System.Windows.Forms.Button();
			this.cb_Divisions = new System.Windows.Forms.ComboBox();
			this.c_Divisions = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lv_Items
			// 
			resources.ApplyResources(this.lv_Items, "lv_Items");
			this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.ch_Employee,
				this.ch_ClockIn,
				this.ch_Checkins,
				this.ch_ClockOut,
				this.ch_Hours,
				this.ch_Site});
			this.lv_Items.FullRowSelect = true;
			this.lv_Items.GridLines = true;
			this.lv_Items.Name = "lv_Items";
			this.lv_Items.UseCompatibleStateImageBehavior = false;
			this.lv_Items.View = System.Windows.Forms.View.Details;
			this.lv_Items.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lv_Items_ColumnClick);
			// 
			// ch_Employee
			// 
			resources.ApplyResources(this.ch_Employee, "ch_Employee");
			// 
			// ch_ClockIn
			// 
			resources.ApplyResources(this.ch_ClockIn, "ch_ClockIn");
			// 
			// ch_Checkins
			// 
			resources.ApplyResources(this.ch_Checkins, "ch_Checkins");
			// 
			// ch_ClockOut
			// 
			resources.ApplyResources(this.ch_ClockOut, "ch_ClockOut");
			// 
			// ch_Hours
			// 
			resources.ApplyResources(this.ch_Hours, "ch_Hours");
			// 
			// ch_Site
			// 
			resources.ApplyResources(this.ch_Site, "ch_Site");
			// 
			// b_SelSites
			// 
			resources.ApplyResources(this.b_SelSites, "b_SelSites");
			this.b_SelSites.Name = "b_SelSites";
			this.b_SelSites.Click += new System.EventHandler(this.b_SelSites_Click);
			// 
			// b_SelEmployees
			// 
			resources.ApplyResources(this.b_SelEmployees, "b_SelEmployees");
			this.b_SelEmployees.Name = "b_SelEmployees";
			this.b_SelEmployees.Click += new System.EventHandler(this.b_SelEmployees_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// dt_StartDate
			// 
			resources.ApplyResources(this.dt_StartDate, "dt_StartDate");
			this.dt_StartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_StartDate.Name = "dt_StartDate";
			this.dt_StartDate.ValueChanged += new System.EventHandler(this.dt_StartDate_ValueChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// dt_StartTime
			// 
			resources.ApplyResources(this.dt_StartTime, "dt_StartTime");
			this.dt_StartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dt_StartTime.Name = "dt_StartTime";
			this.dt_StartTime.ShowUpDown = true;
			this.dt_StartTime.ValueChanged += new System.EventHandler(this.dt_StartTime_ValueChanged);
			// 
			// dt_EndTime
			// 
			resources.ApplyResources(this.dt_EndTime, "dt_EndTime");
			this.dt_EndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dt_EndTime.Name = "dt_EndTime";
			this.dt_EndTime.ShowUpDown = true;
			this.dt_EndTime.ValueChanged += new System.EventHandler(this.dt_EndTime_ValueChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// dt_EndDate
			// 
			resources.ApplyResources(this.dt_EndDate, "dt_EndDate");
			this.dt_EndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_EndDate.Name = "dt_EndDate";
			this.dt_EndDate.ValueChanged += new System.EventHandler(this.dt_EndDate_ValueChanged);
			// 
			// b_Refresh
			// 
			resources.ApplyResources(this.b_Refresh, "b_Refresh");
			this.b_Refresh.Name = "b_Refresh";
			this.b_Refresh.Click += new System.EventHandler(this.b_Refresh_Click);
			// 
			// cb_Divisions
			// 
			resources.ApplyResources(this.cb_Divisions, "cb_Divisions");
			this.cb_Divisions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Divisions.FormattingEnabled = true;
			this.cb_Divisions.Name = "cb_Divisions";
			this.cb_Divisions.SelectedIndexChanged += new System.EventHandler(this.cb_Divisions_SelectedIndexChanged);
			// 
			// c_Divisions
			// 
			resources.ApplyResources(this.c_Divisions, "c_Divisions");
			this.c_Divisions.Checked = true;
			this.c_Divisions.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_Divisions.Name = "c_Divisions";
			this.c_Divisions.UseVisualStyleBackColor = true;
			this.c_Divisions.CheckedChanged += new System.EventHandler(this.c_Divisions_CheckedChanged);
			// 
			// CCHistory
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.c_Divisions);
			this.Controls.Add(this.cb_Divisions);
			this.Controls.Add(this.b_Refresh);
			this.Controls.Add(this.dt_EndTime);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.dt_EndDate);
			this.Controls.Add(this.dt_StartTime);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.dt_StartDate);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_SelEmployees);
			this.Controls.Add(this.b_SelSites);
			this.Controls.Add(this.lv_Items);
			this.Name = "CCHistory";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Cancel keeps the previous site selection. When sites are chosen, the division filter is
		/// turned off. Unchecking raises CheckedChanged, which disables the combo box and filters
		/// once; the call at the end filters for the case where the box was already unchecked.
		/// </summary>
		private void b_SelSites_Click(object sender, System.EventArgs e)
		{
			PickSite pick = new PickSite(mConnMgr, false, mSites);
			
			if (pick.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			mSites = pick.Selections;
			if (c_Divisions.Checked)
			{
				c_Divisions.Checked = false;
			}
			ApplyFilter();
		}

		/// <summary>
		/// Same flow as b_SelSites_Click, but for the employee selection.
		/// </summary>
		private void b_SelEmployees_Click(object sender, System.EventArgs e)
		{
			PickEmployee pick = new PickEmployee(mConnMgr, false, mEmployees);
			
			if (pick.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			mEmployees = pick.Selections;
			if (c_Divisions.Checked)
			{
				c_Divisions.Checked = false;
			}
			ApplyFilter();
		}

		private void b_Edit_Click(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Safe to call before any date edit has created the timer; it then does nothing.
		/// </summary>
		protected void StopTimer()
		{
			if (mTimer == null)
			{
				return;
			}
			mTimer.Stop();
		}

		/// <summary>
		/// Fills the division combo box with active divisions sorted by name.
		/// </summary>
		protected void LoadDivisions()
		{
			string qs			= "SELECT * FROM divisions WHERE Active=@Active ORDER BY Name";
			Query query			= new Query(mConnMgr, qs, "divisions");
			query.AddInputParameter("@Active", true);
			DataTable table		= query.Run();
			query.Close();
			// The members are named before the data source, so the selection change that setting
			// the source raises already has a key for SelectedValue.
			cb_Divisions.ValueMember		= "PK_Index";
			cb_Divisions.DisplayMember		= "Name";
			cb_Divisions.DataSource			= table;
			// Preselects the connection manager's division. Because c_Divisions starts checked,
			// the first list is limited to that division.
			cb_Divisions.SelectedValue		= mConnMgr.GetDivision().Index;
		}

		/// <summary>
		/// Stops the timer first, so a pending tick does not reload again. It then replaces
		/// mHistory with the rows for the widened window and filters them. Because the tick handler
		/// calls this too, each run of date edits leads to one reload.
		/// </summary>
		protected void LoadData()
		{
			StopTimer();
			mHistory.Clear();
			LoadHistoryData(mHistory, mConnMgr, GetStartDate(true), GetEndDate(true));
			ApplyFilter();
		}

		/// <summary>
		/// The timer and its handler are created on the first date edit only. Each call sets the
		/// interval to 5000 ms and starts the timer.
		/// </summary>
		protected void ResetTimer()
		{
			if (mTimer == null)
			{
				mTimer			= new Timer();
				mTimer.Tick		+= new EventHandler(mTimer_Tick);
			}
			mTimer.Interval	= (5 * 1000);
			mTimer.Start();
		}

		private void mTimer_Tick(object sender, EventArgs e)
		{
			LoadData();
		}

		private void dt_StartDate_ValueChanged(object sender, System.EventArgs e)
		{
			ResetTimer();
		}

		private void dt_StartTime_ValueChanged(object sender, System.EventArgs e)
		{
			ResetTimer();
		}

		private void dt_EndDate_ValueChanged(object sender, System.EventArgs e)
		{
			ResetTimer();
		}

		private void dt_EndTime_ValueChanged(object sender, System.EventArgs e)
		{
			ResetTimer();
		}

		private void b_Refresh_Click(object sender, System.EventArgs e)
		{
			LoadData();
		}

		/// <summary>
		/// Assigning a new sorter makes the ListView sort at once by the clicked column. Each click
		/// sorts in ascending order.
		/// </summary>
		private void lv_Items_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			lv_Items.ListViewItemSorter = new CCHistoryDataComparer(e.Column);
		}

		/// <summary>
		/// The combo box is usable only while the division filter is on. Toggling refilters right
		/// away, without a new query.
		/// </summary>
		private void c_Divisions_CheckedChanged(object sender, System.EventArgs e)
		{
			cb_Divisions.Enabled = c_Divisions.Checked;
			ApplyFilter();
		}

		private void cb_Divisions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ApplyFilter();
		}
	}

	/// <summary>
	/// One shift of one employee at one site: an optional clock-in, any number of check-ins, an
	/// optional clock-out and a warning flag. As a ListViewItem it shows the employee as Text and
	/// the other columns as subitems built by Update.
	/// </summary>
	public class CCHistoryData : ListViewItem
	{
		public class TimeEntry
		{
			public DateTime			mDateTime;
			public PrimaryKey		mKey;
			public string			mCID_Number;
			public string			mCID_Name;
		}

		private string		mEmployeeName;
		private PrimaryKey	mEmployeeKey;
		private string		mSiteName;
		private PrimaryKey	mSiteKey;
		private PrimaryKey	mDivisionKey;
		private TimeEntry		mClockIn;
		private TimeEntry		mClockOut;
		private ArrayList		mCheckIns;
		private bool			mWarning;
		
		public CCHistoryData(PrimaryKey inEmployeeKey, string inEmployeeName, PrimaryKey inSiteKey, string inSiteName, PrimaryKey inDivisionKey)
		{
			mEmployeeName	= inEmployeeName;
			mEmployeeKey	= inEmployeeKey;
			mSiteName		= inSiteName;
			mSiteKey		= inSiteKey;
			mDivisionKey	= inDivisionKey;
		}

		public string EmployeeName
		{
			get
			{
				return mEmployeeName;
			}
		}

		public PrimaryKey Employee
		{
			get
			{
				return mEmployeeKey;
			}
		}

		public string SiteName
		{
			get
			{
				return mSiteName;
			}
		}

		public PrimaryKey Site
		{
			get
			{
				return mSiteKey;
			}
		}

		public PrimaryKey Division
		{
			get
			{
				return mDivisionKey;
			}
		}

		/// <summary>
		/// True until a clock-out is set, so an entry made from a check-in without a clock-in is
		/// open as well.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return mClockOut == null;
			}
		}

		/// <summary>
		/// Reports 0 while no check-in has been added, because the list is created on the first
		/// AddCheckIn.
		/// </summary>
		public int CheckIns
		{
			get
			{
				if (mCheckIns == null)
				{
					return 0;
				}
				return mCheckIns.Count;
			}
		}

		public bool ClockInIsValid
		{
			get
			{
				return mClockIn != null;
			}
		}

		/// <summary>
		/// Reads mClockIn directly, so callers check ClockInIsValid first, as ApplyFilter and the
		/// comparer do. ClockOutTime below has the same precondition with ClockOutIsValid.
		/// </summary>
		public DateTime ClockInTime
		{
			get
			{
				return mClockIn.mDateTime;
			}
		}

		public bool ClockOutIsValid
		{
			get
			{
				return mClockOut != null;
			}
		}

		public DateTime ClockOutTime
		{
			get
			{
				return mClockOut.mDateTime;
			}
		}

		public bool Warning
		{
			get
			{
				return mWarning;
			}
			set
			{
				mWarning = value;
			}
		}

		/// <summary>
		/// Replaces any earlier clock-in. Only the time and the row key are kept; the CID arguments
		/// are not stored.
		/// </summary>
		public void SetClockIn(DateTime inDateTime, PrimaryKey inKey, string inCIDNumber, string inCIDName)
		{
			mClockIn			= new TimeEntry();
			mClockIn.mDateTime	= inDateTime;
			mClockIn.mKey		= inKey;
		}

		public void SetClockOut(DateTime inDateTime, PrimaryKey inKey, string inCIDNumber, string inCIDName)
		{
			mClockOut				= new TimeEntry();
			mClockOut.mDateTime		= inDateTime;
			mClockOut.mKey			= inKey;
		}

		public void AddCheckIn(DateTime inDateTime, PrimaryKey inKey, string inCIDNumber, string inCIDName)
		{
			TimeEntry entry			= new TimeEntry();
			entry.mDateTime			= inDateTime;
			entry.mKey				= inKey;
			if (mCheckIns == null)
			{
				mCheckIns			= new ArrayList();
			}
			mCheckIns.Add(entry);
		}

		/// <summary>
		/// Rebuilds all subitems from the current state. Hours appear only when both times exist,
		/// as whole hours and two-digit minutes. For example, in at 08:00 and out at 16:45 gives
		/// "8:45".
		/// </summary>
		public void Update()
		{
			SubItems.Clear();
			string	hrsStr	= "";
			if (mClockIn != null && mClockOut != null)
			{
				TimeSpan ts = mClockOut.mDateTime.Subtract(mClockIn.mDateTime);
				hrsStr = ts.Hours + ":" + ts.Minutes.ToString("D2");
			}
			string	clockInStr	= mClockIn == null ? "" : mClockIn.mDateTime.ToShortDateString() + " " + mClockIn.mDateTime.ToShortTimeString();
			string	clockOutStr	= mClockOut == null ? "" : mClockOut.mDateTime.ToShortDateString() + " " + mClockOut.mDateTime.ToShortTimeString();
			string	checkInStr	= mCheckIns == null ? "0" : mCheckIns.Count.ToString();
			// This order matches the ListView columns after the employee column: clock-in,
			// check-ins, clock-out, hours, site. The comparer's column numbers depend on it.
			string [] items		= {clockInStr, checkInStr, clockOutStr, hrsStr, mSiteName};
			
			Text = mEmployeeName;
			SubItems.AddRange(items);
			ForeColor = Warning ? Color.Red : Color.Black;
		}
	}

	/// <summary>
	/// Sorts CCHistoryData rows by a ListView column index from 0 to 5, and breaks ties with a
	/// second column.
	/// </summary>
	public class CCHistoryDataComparer : IComparer
	{
		protected int	mColumn;
		
		public CCHistoryDataComparer(int inColumn)
		{
			mColumn = inColumn;
		}

		/// <summary>
		/// Columns 0 and 5 compare the shown text case-insensitively, so they need Update to have
		/// filled the subitems. Columns 1, 3 and 4 compare times or durations, and an x missing the
		/// needed time sorts first. Column 2 compares check-in counts. Any other column returns 0.
		/// </summary>
		protected int Compare(int inColumn, CCHistoryData xx, CCHistoryData yy)
		{
			int		result	= 0;

			switch (inColumn)
			{
				case 0 :
				case 5 :
					result = string.Compare(xx.SubItems[inColumn].Text, yy.SubItems[inColumn].Text, true);
					break;
				case 1 :
					if (!xx.ClockInIsValid)
					{
						result = -1;
					}
					else if (!yy.ClockInIsValid)
					{
						result = 1;
					}
					else if (xx.ClockInTime < yy.ClockInTime)
					{
						result = -1;
					}
					else if (xx.ClockInTime > yy.ClockInTime)
					{
						result = 1;
					}
					else
					{
						result = 0;
					}
					break;
				case 2 :
					if (xx.CheckIns < yy.CheckIns)
					{
						result = -1;
					}
					else if (xx.CheckIns > yy.CheckIns)
					{
						result = 1;
					}
					else
					{
						result = 0;
					}
					break;
				case 3 :
					if (!xx.ClockOutIsValid)
					{
						result = -1;
					}
					else if (!yy.ClockOutIsValid)
					{
						result = 1;
					}
					else if (xx.ClockOutTime < yy.ClockOutTime)
					{
						result = -1;
					}
					else if (xx.ClockOutTime > yy.ClockOutTime)
					{
						result = 1;
					}
					else
					{
						result = 0;
					}
					break;
				case 4 :
					if (!xx.ClockInIsValid)
					{
						result = -1;
					}
					else if (!xx.ClockOutIsValid)
					{
						result = -1;
					}
					else if (!yy.ClockInIsValid)
					{
						result = 1;
					}
					else if (!yy.ClockOutIsValid)
					{
						result = 1;
					}
					else
					{
						TimeSpan xxSpan = xx.ClockOutTime.Subtract(xx.ClockInTime);
						TimeSpan yySpan = yy.ClockOutTime.Subtract(yy.ClockInTime);
						if (xxSpan < yySpan)
						{
							result = -1;
						}
						else if (xxSpan > yySpan)
						{
							result = 1;
						}
						else
						{
							result = 0;
						}
					}
					break;
			}
			return result;
		}

		/// <summary>
		/// When the chosen column ties, employee-name ties fall back to clock-in time, and every
		/// other column falls back to the employee name. So two rows with 3 check-ins each are
		/// ordered by name.
		/// </summary>
		public int Compare(object x, object y)
		{
			CCHistoryData		xx		= x as CCHistoryData;
			CCHistoryData		yy		= y as CCHistoryData;

			int					result	= Compare(mColumn, xx, yy);
			if (result == 0)
			{
				switch (mColumn)
				{
					case 0 :
						result = Compare(1, xx, yy);	// If same name, compare on time
						break;
					case 1 :
						result = Compare(0, xx, yy);	// If same time, compare on name
						break;
					case 2 :
						result = Compare(0, xx, yy);	// If same checkins, compare on name
						break;
					case 3 :
						result = Compare(0, xx, yy);	// If same out time, compare on name
						break;
					case 4 :
						result = Compare(0, xx, yy);	// If same hours, compare on name
						break;
					case 5 :
						result = Compare(0, xx, yy);	// If same site, compare on name
						break;
				}
			}
			return result;
		}

	}
}
