/*
 * Lists the job-history rows of employees in one division whose dates reach the chosen cutoff
 * date, optionally only rows with a security job or business type, and shows the details of the
 * row picked in the list. The constructor fills the division combo first and then sets the cutoff
 * to one year before now, which runs the first load. Changing the cutoff, the security toggle or
 * the division reruns LoadData, which rebuilds the list from the database. mLoading stops the
 * combo's change handler from reloading while the combo is being filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;

namespace HQ.Sales
{
	public partial class AppHistoryAnal : System.Windows.Forms.Form
	{
		private MainForm		mMainForm;
		private ConnMgr			mConnMgr;
		private DateTime		mLastDate;
		/// <summary>
		/// True only while LoadDivisions fills cb_Divisions, so each selection it makes does not
		/// trigger a reload.
		/// </summary>
		private bool			mLoading;

		private class Address
		{
			public string Descr { get; set; }
			public string Addr { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }

			public Address(string inDescr, string inAddr, string inCity, string inState, string inZip)
			{
				Descr = inDescr;
				Addr = inAddr;
				City = inCity;
				State = inState;
				Zip = inZip;
			}
		}

		/// <summary>
		/// Copy of one query row, kept as the list item's data so the details labels can be filled
		/// without another query.
		/// </summary>
		private class AppData
		{
			public PrimaryKey			EmployeeKey { get; set; }
			public string				Employer { get; set; }
			public string				JobType { get; set; }
			public string				BizType { get; set; }
			public string				ReasonLeaving { get; set; }
			public string				Title { get; set; }
			public string				Duties { get; set; }
			public DateTime?			StartDate { get; set; }
			public DateTime?			EndDate { get; set; }
			public Address				WorkAddress { get; set; }
			public Address				BizAddress { get; set; }
			public Employee.EJobHistoryOptions Options { get; set; }

			public AppData(DataRow inRow)
			{
				EmployeeKey = new PrimaryKey(inRow, "FK_Employees", PrimaryKey.EOwner.eUnknown);
				Employer = inRow["Employer"] as string;
				ReasonLeaving = inRow["ReasonLeaving"] as string;
				Title = inRow["Title"] as string;
				JobType = inRow["JobType"] as string;
				BizType = inRow["BizType"] as string;
				Duties = inRow["Duties"] as string;
				// The column value must be boxed as a long for this unboxing cast to succeed.
				Options = (Employee.EJobHistoryOptions) (long) inRow["Options"];
				if (!inRow.IsNull("StartDate"))
				{
					StartDate = (DateTime) inRow["StartDate"];
				}
				if (!inRow.IsNull("EndDate"))
				{
					EndDate = (DateTime) inRow["EndDate"];
				}
				// With no matching address the left join yields nulls, so WorkAddress stays null
				// and the details label is left empty.
				if (!inRow.IsNull("WorkAddr"))
				{
					WorkAddress = new Address(inRow["WorkDescr"] as string, inRow["WorkAddr"] as string, inRow["WorkCity"] as string, inRow["WorkState"] as string, inRow["WorkZip"] as string);
				}
				if (!inRow.IsNull("BizAddr"))
				{
					BizAddress = new Address(inRow["BizDescr"] as string, inRow["BizAddr"] as string, inRow["BizCity"] as string, inRow["BizState"] as string, inRow["BizZip"] as string);
				}
			}
		}

		/// <summary>
		/// LoadDivisions must run before SetDate, because LoadData shows nothing while no division
		/// is selected.
		/// </summary>
		public AppHistoryAnal(ConnMgr inConnMgr, MainForm inMainForm)
		{
			InitializeComponent();

			mMainForm = inMainForm;
			mConnMgr = inConnMgr;
			LoadDivisions();
			SetDate(DateTime.Now.AddYears(-1));
		}

		/// <summary>
		/// Fills cb_Divisions with the current user's active divisions, sorted by name. If the user
		/// has none, the combo stays empty and every load shows an empty list.
		/// </summary>
		private void LoadDivisions()
		{
			List<PrimaryKey> keys = mConnMgr.GetAllDivisionsForCurrentUser();
			if (keys == null || keys.Count == 0)
				return;

			string query = "SELECT PK_Index, Name FROM divisions WHERE " + PrimaryKey.BuildList("PK_Index", keys) +
							 "   AND Active=@Active ORDER BY Name";
			Query sel = new Query(mConnMgr, query, "divisions", false);
			sel.AddInputParameter("@Active", true);

			DataTable dtable = sel.Run();
			sel.Close();

			PrimaryKey selectKey = mConnMgr.GetDivision();

			mLoading = true;
			foreach (DataRow row in dtable.Rows)
			{
				PKListItem<PrimaryKey> item = new PKListItem<PrimaryKey>((PrimaryKey)null, row["Name"] as string);
				item.Data = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
				cb_Divisions.Items.Add(item);
				// Preselects the connection's current division when it is among the loaded rows.
				if (selectKey != null && item.Data == selectKey)
				{
					cb_Divisions.SelectedItem = item;
				}
			}
			// Otherwise falls back to the first division in name order.
			if (cb_Divisions.SelectedIndex < 0)
			{
				cb_Divisions.SelectedIndex = 0;
			}
			mLoading = false;
		}

		/// <summary>
		/// Stores and displays the new cutoff, then reloads the list.
		/// </summary>
		private void SetDate(DateTime inLastDate)
		{
			mLastDate = inLastDate;
			l_Date.Text = mLastDate.ToShortDateString();
			LoadData();
		}

		/// <summary>
		/// Clears the list first, so an empty list is left when no division is selected.
		/// </summary>
		private void LoadData()
		{
			lv_Companies.Items.Clear();
			if (cb_Divisions.SelectedItem == null)
				return;

			// A row qualifies if it started on or after the cutoff, ended on or after it, or has
			// no end date. A job that started before the cutoff but ended after it is kept; one
			// that both started and ended before it is dropped.
			string queryStr = "SELECT app_jobhistory.PK_Index, Employer, ReasonLeaving, Title, StartDate, EndDate, Duties," +
							  "app_jobhistory.FK_Employees, app_jobhistory.Options, app_jobtypes.Descr AS JobType, app_biztypes.Descr AS BizType," +
							  "WorkAddress.Descr AS WorkDescr, WorkAddress.Address AS WorkAddr, WorkAddress.City AS WorkCity, WorkAddress.State AS WorkState, WorkAddress.Zip AS WorkZip," +
							  "BizAddress.Descr AS BizDescr, BizAddress.Address AS BizAddr, BizAddress.City AS BizCity, BizAddress.State AS BizState, BizAddress.Zip AS BizZip " +
							  "FROM app_jobhistory " +
							  "LEFT JOIN employees ON app_jobhistory.FK_Employees=employees.PK_Index " +
							  "LEFT JOIN addresses AS WorkAddress ON app_jobhistory.WorkAddress=WorkAddress.PK_Index " +
							  "LEFT JOIN addresses AS BizAddress ON app_jobhistory.BizAddress=BizAddress.PK_Index " +
							  "INNER JOIN app_jobtypes ON app_jobhistory.FK_JobTypes=app_jobtypes.PK_Index " +
							  "INNER JOIN app_biztypes ON app_jobhistory.FK_BizTypes=app_biztypes.PK_Index " +
							  "WHERE (StartDate>=@StartDate OR EndDate>=@StartDate OR EndDate IS NULL) " +
							  "  AND employees.FK_Divisions=@FK_Divisions";
			if (c_SecurityOnly.Checked)
			{
				// Keeps a row when either its business type or its job type is flagged as
				// security.
				queryStr += "   AND (app_biztypes.IsSecurity=@IsSecurity OR app_jobtypes.IsSecurity=@IsSecurity)";
			}
			queryStr += " ORDER BY Employer";
			Query sel = new Query(mConnMgr, queryStr, "app_jobhistory", false);
			sel.AddInputParameter("@StartDate", mLastDate);
			sel.AddInputParameter("@IsSecurity", true);
			sel.AddInputParameter("@FK_Divisions", ((PKListItem<PrimaryKey>)cb_Divisions.SelectedItem).Data);

			DataTable dtable = sel.Run();
			sel.Close();

			foreach (DataRow row in dtable.Rows)
			{
				// Each list item is keyed by its row and shows the employer name.
				PKListItem<AppData> item = new PKListItem<AppData>(row, row["Employer"] as string);
				item.Data = new AppData(row);
				lv_Companies.Items.Add(item);
			}
		}

		/// <summary>
		/// With CheckOnClick set, Checked has already toggled when Click fires, so the reload uses
		/// the new state.
		/// </summary>
		private void c_SecurityOnly_Click(object sender, EventArgs e)
		{
			LoadData();
		}

		/// <summary>
		/// Cancel leaves the cutoff unchanged; any other result applies the dialog's date and
		/// reloads.
		/// </summary>
		private void b_LastDate_Click(object sender, EventArgs e)
		{
			GetOneDate dateDlg = new GetOneDate("Select the earliest date from which to pull application data:", mLastDate);
			if (dateDlg.ShowDialog(this) == DialogResult.Cancel)
				return;
			SetDate(dateDlg.Date);
		}

		/// <summary>
		/// Opens the application of the employee behind the first selected row.
		/// </summary>
		private void b_Application_Click(object sender, EventArgs e)
		{
			if (lv_Companies.SelectedItems.Count == 0)
				return;

			PKListItem<AppData> item = (PKListItem<AppData>)lv_Companies.SelectedItems[0];
			Employee.ReviewApplication(mConnMgr, item.Data.EmployeeKey, mMainForm);
		}

		/// <summary>
		/// With nothing selected, all detail labels are blanked. This also happens briefly while
		/// the selection moves from one row to another.
		/// </summary>
		private void lv_Companies_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lv_Companies.SelectedItems.Count == 0)
			{
				l_Employer.Text = "";
				l_EndDate.Text = "";
				l_ReasonLeaving.Text = "";
				l_StartDate.Text = "";
				l_Title.Text = "";
				l_JobType.Text = "";
				l_BizType.Text = "";
				l_WorkAddr.Text = "";
				l_BizAddr.Text = "";
				l_Duties.Text = "";
				l_Clearance.Text = "";
				return;
			}
			PKListItem<AppData> item = (PKListItem<AppData>)lv_Companies.SelectedItems[0];

			l_Employer.Text = item.Data.Employer;
			l_EndDate.Text = !item.Data.EndDate.HasValue ? "" : item.Data.EndDate.Value.ToShortDateString();
			l_ReasonLeaving.Text = item.Data.ReasonLeaving;
			l_StartDate.Text = !item.Data.StartDate.HasValue ? "" : item.Data.StartDate.Value.ToShortDateString();
			l_Title.Text = item.Data.Title;
			l_JobType.Text = item.Data.JobType;
			l_BizType.Text = item.Data.BizType;
			l_Duties.Text = item.Data.Duties;
			// Shows Yes when the eReqClearance bit is set in Options.
			l_Clearance.Text = (item.Data.Options & Employee.EJobHistoryOptions.eReqClearance) != 0 ? "Yes" : "No";
			if (item.Data.WorkAddress == null)
			{
				l_WorkAddr.Text = "";
			}
			else
			{
				// Gives three lines, for example the description, then the street, then "City,
				// State Zip".
				l_WorkAddr.Text = string.Format("{0}\r\n{1}\r\n{2}, {3} {4}", item.Data.WorkAddress.Descr, item.Data.WorkAddress.Addr, item.Data.WorkAddress.City, item.Data.WorkAddress.State, item.Data.WorkAddress.Zip);
			}
			if (item.Data.BizAddress == null)
			{
				l_BizAddr.Text = "";
			}
			else
			{
				l_BizAddr.Text = string.Format("{0}\r\n{1}\r\n{2}, {3} {4}", item.Data.BizAddress.Descr, item.Data.BizAddress.Addr, item.Data.BizAddress.City, item.Data.BizAddress.State, item.Data.BizAddress.Zip);
			}
		}

		/// <summary>
		/// Skips the calls caused by LoadDivisions filling the combo and reloads only on later
		/// changes.
		/// </summary>
		private void cb_Divisions_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (mLoading)
				return;

			LoadData();
		}

	}
}
