/*
 * Shows employees, applicants and contractors in a list view, filtered by a category box, a
 * division box and a search box, with a menu of actions on the selected person. QueryEmployees
 * starts a background query thread (DoQuery) that builds SQL in GetQueryForList and keeps the full
 * result in mDataTable. PopulateEmployeeList then passes each row through FilterOne and hands the
 * matches to the UI thread in batches of 500. A second thread (DoUpdates) runs about every 30
 * seconds, fetches only rows modified since mMaxModTime and merges them into the table and the
 * list. The flags mRequery, mRefilter and mPostponeUpdate coordinate the threads, and every
 * control access from a worker goes through an Invoke wrapper. Menu handlers act on the first
 * selected item and call UpdateEmployee(key) to refresh that row after a successful change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using NodaTime;

using HQ.ACL;
using HQ.DocumentSup;
using HQ.EntryControl;
using HQ.Sales;

namespace HQ
{
	public class EmployeeList : Form
	{
		/// <summary>
		/// Search settings captured once per pass, so FilterOne does not read the controls again
		/// (through Invoke) for every row.
		/// </summary>
		protected class SSearchInfo
		{
			public bool StartsWith { get; set; }
			public int SelectorIndex { get; set; }
			public string SearchText { get; set; }
		}

		/// <summary>
		/// The values must stay in the same order as the items of cb_Show, because the combo's
		/// SelectedIndex is cast straight to this enum in GetQueryForList and assigned from it by
		/// the Show menu handlers.
		/// </summary>
		enum EShow
		{
			eActiveEmployees = 0,
			eInactiveEmployees,
			eAllEmployees,
			eActiveApplicants,
			eInactiveApplicants,
			eAllApplicants,
			eActiveContractors,
			eInactiveContractors,
			eAllContractors,
			eEveryone,
			eOthers
		}

		private MainForm mMainForm;
		private ConnMgr mConnMgr;
		/// <summary>
		/// True while code is setting the combo boxes, so that their SelectedIndexChanged handlers
		/// do not start a query partway through setup.
		/// </summary>
		private bool mLoading;
		/// <summary>
		/// Non-null while DoQuery is running. QueryEmployees uses it to avoid starting a second
		/// query thread, and ApplyFilter uses it to avoid starting a filter thread. DoQuery sets it
		/// back to null when it finishes.
		/// </summary>
		private VALMEMEXThread mQueryThread;
		/// <summary>
		/// Full, unfiltered result of the last query. Filtering reads it, incremental updates merge
		/// rows into it, and its row count is the "of N" total in the count label.
		/// </summary>
		private DataTable mDataTable;
		/// <summary>
		/// Cache of the current user's division keys. It also serves as the lock object, which
		/// serializes rebuilds in GetDivisions.
		/// </summary>
		private List<PrimaryKey> mDivisions = new();
		/// <summary>
		/// Set by QueryEmployees. DoQuery loops while it is true, so a request that arrives
		/// mid-query causes another full pass. PopulateEmployeeList returns early when it sees the
		/// flag, leaving the rebuild to that next pass.
		/// </summary>
		private bool mRequery = true;
		private VALMEMEXThread mFilterThread;
		/// <summary>
		/// PopulateEmployeeList loops while this is set. Setting it while a fill is in progress
		/// makes the fill stop and restart with the current search text.
		/// </summary>
		private bool mRefilter;
		private VALMEMEXThread mUpdateThread;
		/// <summary>
		/// DoUpdates waits until 30 seconds after this moment. Both query paths set it just before
		/// running their query.
		/// </summary>
		private DateTime mLastUpdateTime = DateTime.MinValue;
		private DateTime mMaxModTime = DateTime.MinValue;
		private bool mCancelUpdate;
		/// <summary>
		/// Starts true so the update thread stays idle until the first DoQuery completes.
		/// QueryEmployees sets it again for each new query, and DoQuery clears it at the end.
		/// </summary>
		private bool mPostponeUpdate = true;
		/// <summary>
		/// The delegate is kept in a field so that the same instance that was subscribed can be
		/// unsubscribed later.
		/// </summary>
		protected MainForm.TerminationNotificationType mTermProc;
		private Panel panel1;
		private ListView lv_Employees;
		private ColumnHeader ch_LastName;
		private ColumnHeader ch_FirstName;
		private ColumnHeader ch_EmployeeID;
		private TextBox tb_Search;
		private ComboBox cb_Search;
		private Label label1;
		private ComboBox cb_Show;
		private ColumnHeader ch_Status;
		private ColumnHeader ch_Classification;
		private Label label2;
		private PictureBox pictureBox1;
		private Label l_Count;
		private CheckBox cb_StartsWith;
		private ColumnHeader ch_Division;
		private ComboBox cb_Division;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem Employees;
		private ToolStripMenuItem showToolStripMenuItem;
		private ToolStripMenuItem ms_ShowEmployees;
		private ToolStripMenuItem ms_ShowInactiveEmployees;
		private ToolStripMenuItem ms_ShowAllEmployees;
		private ToolStripMenuItem ms_ShowApplicants;
		private ToolStripMenuItem ms_ShowInactiveApplicants;
		private ToolStripMenuItem ms_ShowAllApplicants;
		private ToolStripMenuItem ms_ShowContractors;
		private ToolStripMenuItem ms_ShowInactiveContractors;
		private ToolStripMenuItem ms_ShowAllContractors;
		private ToolStripMenuItem ms_ShowEveryone;
		private ToolStripMenuItem applicantToolStripMenuItem;
		private ToolStripMenuItem ms_AppReopen;
		private ToolStripMenuItem ms_AppHold;
		private ToolStripMenuItem ms_AppDeny;
		private ToolStripSeparator toolStripSeparator7;
		private ToolStripMenuItem ms_AppReview;
		private ToolStripMenuItem ms_AppSchInterview;
		private ToolStripMenuItem ms_AppSchSchool;
		private ToolStripSeparator toolStripSeparator8;
		private ToolStripMenuItem ms_AppChecklist;
		private ToolStripMenuItem employeeeToolStripMenuItem;
		private ToolStripMenuItem ms_EmpHire;
		private ToolStripMenuItem ms_EmpTerminate;
		private ToolStripSeparator toolStripSeparator9;
		private ToolStripMenuItem ms_EmpToContractor;
		private ToolStripSeparator toolStripSeparator10;
		private ToolStripMenuItem ms_EmpAAP;
		private ToolStripSeparator toolStripSeparator11;
		private ToolStripMenuItem ms_EmpPayroll;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem ms_ScheduleLeave;
		private ToolStripMenuItem ms_Availability;
		private ToolStripMenuItem ms_SupervisorAssignments;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem ms_Receive;
		private ToolStripMenuItem ms_Pickup;
		private ToolStripMenuItem ms_Documents;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem checkoutToolStripMenuItem;
		private ToolStripMenuItem ms_CheckOutUniforms;
		private ToolStripMenuItem ms_CheckOutEquipment;
		private ToolStripMenuItem checkinToolStripMenuItem;
		private ToolStripMenuItem ms_CheckInUniforms;
		private ToolStripMenuItem ms_CheckInEquipment;
		private ToolStripMenuItem ms_Firearms;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripMenuItem ms_IncidentReports;
		private ToolStripMenuItem ms_Counselings;
		private ToolStripMenuItem ms_Tests;
		private ToolStripMenuItem ms_Auths;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem printToolStripMenuItem;
		private ToolStripMenuItem ms_PrintLicPicture;
		private ToolStripMenuItem ms_PrintBadge;
		private ToolStripMenuItem reportsToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator12;
		private ToolStripMenuItem equipmentToolStripMenuItem;
		private ToolStripMenuItem detailToolStripMenuItem;
		private ColumnHeader ch_Suffix;
		private ToolStripMenuItem ms_AppHire;
		private ColumnHeader ch_HireDate;
		private ColumnHeader ch_TermDate;
		private ToolStripMenuItem mi_DeleteDupApp;
		private ToolStripMenuItem ms_EmpScheduleSchool;
		private ToolStripMenuItem mi_Schedule;
		private ToolStripMenuItem mi_MapAddrs;
		private ToolStripMenuItem mi_PrintSchedule;
		private ToolStripMenuItem mi_EditACL;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem mi_PSBWebsite;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem mi_Credentials;
		private ToolStripMenuItem cancelPendingTerminationToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem3;
		private ToolStripMenuItem notePadToolStripMenuItem;
		private ToolStripMenuItem mi_GetSignature;
		private ColumnHeader ch_Rating;

		/// <summary>
		/// The order matters here. The combos are set under mLoading so their handlers do not
		/// query, and divisions are loaded before the first query because GetQueryForList reads the
		/// division selection. The update thread is started last and stays idle until DoQuery
		/// clears mPostponeUpdate.
		/// </summary>
		public EmployeeList(ConnMgr inConnMgr, MainForm inMainForm)
		{
			InitializeComponent();

			mTermProc = inMainForm_TerminationNotification;
			MainForm.TerminationNotification += mTermProc;
			mMainForm = inMainForm;
			mConnMgr = inConnMgr;
			mLoading = true;
			// The initial category is everyone; mLoading suppresses the SelectedIndexChanged
			// requery, and the constructor queries explicitly below.
			cb_Show.SelectedIndex = (int)EShow.eEveryone;
			cb_Search.SelectedIndex = 0;
			mLoading = false;

			// No item is selected yet, so this leaves every leaf of the Employees menu disabled.
			UpdateMenus();
			LoadDivisions();

			EmployeeItemComparer eic = new EmployeeItemComparer(lv_Employees, 0);
			DateSorter ds = new DateSorter(lv_Employees, 7, 7, 8);
			eic.Sort();
			QueryEmployees();
			// The update thread polls once a second for the life of the form; it is stopped by
			// mCancelUpdate or by the termination notification.
			mUpdateThread = new VALMEMEXThread(DoUpdates, "Employee Update", mConnMgr, this);
			mUpdateThread.Start();
		}

		/// <summary>
		/// Called when the application shuts down. It stops the DoUpdates loop, unsubscribes using
		/// the stored delegate, and asks all three worker threads to cancel.
		/// </summary>
		protected void inMainForm_TerminationNotification()
		{
			mCancelUpdate = true;
			MainForm.TerminationNotification -= mTermProc;
			VALMEMEXThread.SafeThreadCancel(mUpdateThread, mFilterThread, mQueryThread);
		}

		/// <summary>
		/// Returns the cached list unless it is empty or inForce is set. Otherwise it rebuilds the
		/// list from three sources: the user's own division, the primary division of the employee
		/// linked to the user, and that employee's alternate divisions. The same key can be added
		/// more than once. The shared list itself is returned.
		/// </summary>
		protected List<PrimaryKey> GetDivisions(bool inForce)
		{
			lock (mDivisions)
			{
				// If the user has no division and no linked employee, the list stays empty, so
				// every call goes back to the database.
				if ((mDivisions.Count > 0) && (inForce == false))
					return mDivisions;

				// Empty out the Divisions list
				mDivisions.Clear();

				// Find the division to which the current user belongs.
				PrimaryKey key = mConnMgr.GetDivision();
				if (key != null)
					mDivisions.Add(key);

				// Find the employee entry for the current user.
				key = mConnMgr.GetLinkedEmployeeKeyForUser();
				// With no linked employee, only the user's own division (if any) is returned.
				if (key == null)
					return mDivisions;

				// Get all of that user's divisions.
				string queryStr = "SELECT FK_Divisions FROM employees WHERE " + PrimaryKey.WhereClause;
				Query query = new Query(mConnMgr, queryStr, "employees", false);
				// Binds the linked employee's key to the parameters used by
				// PrimaryKey.WhereClause.
				key.AddWhereParms(query);

				foreach (DataRow row in query.Run().Rows)
				{
					mDivisions.Add(new PrimaryKey(row, "FK_Divisions"));
				}

				queryStr = "SELECT FK_Divisions FROM altdivisions WHERE FK_Employees=@FK_Employees";
				// The same Query object is reset and reused for the alternate-divisions lookup,
				// then closed once at the end.
				query.Reset(queryStr);
				query.AddInputParameter("@FK_Employees", key);
				foreach (DataRow row in query.Run().Rows)
				{
					mDivisions.Add(new PrimaryKey(row, "FK_Divisions"));
				}
				query.Close();
				return mDivisions;
			}
		}

		/// <summary>
		/// Rebuilds cb_Division with an "all divisions" entry first, followed by the user's active
		/// divisions sorted by name. Each entry's Data holds the division's CorpHQ flag, which
		/// FilterOne relies on. Everything runs under mLoading, so changing the selection here does
		/// not requery.
		/// </summary>
		protected void LoadDivisions()
		{
			mLoading = true;
			cb_Division.Items.Clear();

			List<PrimaryKey> keys = GetDivisions(false);
			// With no divisions, the combo is left empty and no entry is selected. GetQueryIndex
			// then reports index -1 and a null key, so GetQueryForList uses the (empty) user
			// division list.
			if (keys.Count == 0)
			{
				mLoading = false;
				return;
			}

			// Now query the divisions entries for the names of the divisions.
			string queryStr = "SELECT PK_Index, Name, CorpHQ FROM divisions WHERE Active=@Active AND (";
			int i = 0;
			// Key indexes are written into the SQL as numbers joined by OR. For example, keys 4
			// and 9 give "(PK_Index=4 OR PK_Index=9) ORDER BY NAME".
			foreach (PrimaryKey key in keys)
			{
				if (i++ > 0)
					queryStr += " OR ";

				queryStr += "PK_Index=" + key.Index.ToString();
			}
			queryStr += ") ORDER BY NAME"; // Force the name sorting

			Query query = new(mConnMgr, queryStr, "divisions");
			query.AddInputParameter("@Active", true);
			DataTable table = query.Run();
			query.Close();

			cb_Division.Items.Clear();
			PKListItem<bool> allDivisions = new(HQ.Properties.Resources.s_AllDivisions);
			cb_Division.Items.Add(allDivisions);
			// Combo positions are table row positions plus one, because the "all" entry sits at
			// index 0.
			int selectedIndex = -1;
			i = 0;
			PrimaryKey thisDivisionKey = mConnMgr.GetDivision();
			foreach (DataRow row in table.Rows)
			{
				PKListItem<bool> newItem = new(row, row["Name"] as string);
				newItem.Data = Query.ExtractBool(row, "CorpHQ", false);
				cb_Division.Items.Add(newItem);
				// The user's own division is preselected only when it is not flagged CorpHQ.
				// Otherwise selectedIndex stays -1.
				if ((newItem.Key == thisDivisionKey) && (newItem.Data == false))
					selectedIndex = i;
				i++;
			}
			// For example, if the user's division is row 2 of the table, this selects index 3; if
			// no row matched, -1 + 1 selects the "all" entry.
			cb_Division.SelectedIndex = selectedIndex + 1;
			mLoading = false;
		}

		private delegate bool UpdateEmployeeListItemDelegate(PrimaryKey inKey, DataRow inRow);

		/// <summary>
		/// Called from the update thread and marshalled to the UI thread. It finds the visible list
		/// item with the given key and rewrites its columns from the row. It returns false when no
		/// visible item has that key, for example when the search filter hid it.
		/// </summary>
		private bool UpdateEmployeeListItem(PrimaryKey inKey, DataRow inRow)
		{
			if (InvokeRequired)
			{
				UpdateEmployeeListItemDelegate UELID = UpdateEmployeeListItem;
				return (bool)Invoke(UELID, inKey, inRow);
			}
			foreach (EmployeeListItem eli in lv_Employees.Items)
			{
				if (inKey == eli.Key)
				{
					UpdateEmployee(eli, inRow);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Incremental refresh run by DoUpdates on the update thread. Only rows modified after
		/// mMaxModTime under the current category and division are fetched. Each one either updates
		/// the matching visible item, replaces the stored row, or is appended as a new row and
		/// listed if it passes the current search.
		/// </summary>
		protected void UpdateEmployeeList()
		{
			// If changes happen while we're doing this, we will get an exception thrown.
			// If this happens, we'll try again on the next pass.
			if (mDataTable == null)
				return;

			Query query = GetQueryForList(true, null);
			// Stamped before the query runs, so the next 30-second wait counts from this attempt
			// even if the query throws.
			mLastUpdateTime = DateTime.Now;
			DataTable table = query.Run();
			query.Close();

			SSearchInfo parms = new();
			string searchText = "";
			int selectorIndex = 0;
			bool startsWith = true;
			GetSearchString(ref searchText, ref selectorIndex, ref startsWith);

			parms.StartsWith = startsWith;
			parms.SelectorIndex = selectorIndex;
			parms.SearchText = searchText;

			foreach (DataRow eRow in table.Rows)
			{
				// A new full query has begun; its results will replace everything, so this pass is
				// abandoned.
				if (mPostponeUpdate == true)
					return;
				DateTime modTime = (DateTime)eRow[PrimaryKey.ModField];
				if (modTime > mMaxModTime)
					mMaxModTime = modTime;
				bool notFound = true;
				PrimaryKey eKey = new(eRow);
				foreach (DataRow row in mDataTable.Rows)
				{
					// Rows are matched to the fetched row by primary key index.
					if (eKey == (long)row["PK_Index"])
					{
						notFound = false;
						if (UpdateEmployeeListItem(eKey, row) == true)
						{
							// The loop must be left straight after a match; the else branch below
							// changes mDataTable.Rows, and continuing the foreach after that would
							// throw.
							break;
						}
						else
						{
							// The stored copy is swapped for the fetched one, and mRefilter marks
							// the listing as needing a fresh filter pass.
							mDataTable.Rows.Remove(row);
							mDataTable.ImportRow(eRow);
							mRefilter = true;
							break;
						}
					}
				}
				if (notFound == true)
				{
					mDataTable.ImportRow(eRow);
					mRefilter = true;
					string lastName = eRow["LastName"] as string;
					string firstName = eRow["FirstName"] as string;
					string middleName = eRow["MiddleName"] as string;
					string id = eRow["EmployeeID"] as string;
					// Rows the table did not have yet are listed right away if they pass the
					// search captured above.
					if (FilterOne(lastName, firstName, middleName, id, eRow, parms))
					{
						string suffix = eRow["Suffix"] as string;
						if (suffix == null)
							suffix = "";
						EmployeeListItem item = CreateListItem(lastName, firstName, suffix, id, eRow);
						lv_Employees.Items.Add(item);
					}
				}
			}
			UpdateEmployeeCount();
		}

		private delegate void UpdateEmployeeCountDelegate();

		/// <summary>
		/// Marshals to the UI thread and writes "shown of total". For example, 12 visible items out
		/// of 340 loaded rows gives "12 of 340".
		/// </summary>
		private void UpdateEmployeeCount()
		{
			if (InvokeRequired)
			{
				UpdateEmployeeCountDelegate del = UpdateEmployeeCount;
				Invoke(del);
				return;
			}
			l_Count.Text = lv_Employees.Items.Count.ToString() + " of " + mDataTable.Rows.Count.ToString();
		}

		/// <summary>
		/// Polling loop of the update thread. It wakes each second and runs UpdateEmployeeList only
		/// when updates are not postponed and 30 seconds have passed since mLastUpdateTime. For
		/// example, after an update at 10:00:00 the next one can run from 10:00:30. Exceptions are
		/// swallowed so the loop survives.
		/// </summary>
		protected void DoUpdates()
		{
			while (mCancelUpdate == false)
			{
				DateTime retryTime = mLastUpdateTime.AddSeconds(30);
				if ((mPostponeUpdate == false) && (DateTime.Now >= retryTime))
				{
					try
					{
						UpdateEmployeeList();
					}
					catch
					{
					}
				}
				Thread.Sleep(1000);
			}
		}

		/// <summary>
		/// Postpones incremental updates and flags a requery. If a query thread is already running,
		/// its loop sees mRequery and runs again; otherwise a new thread is started.
		/// </summary>
		public void QueryEmployees()
		{
			mPostponeUpdate = true;
			mRequery = true;
			if (mQueryThread == null)
			{
				mQueryThread = new VALMEMEXThread(DoQuery, "Employee Query", mConnMgr, this);
				mQueryThread.Start();
			}
		}

		private delegate void GetQueryIndexCallback(ref int outShowIndex, ref int outDivIndex,
													out PrimaryKey outDivKey);

		/// <summary>
		/// Reads the category index, division index and selected division key, marshalling to the
		/// UI thread when needed. Index 0 of the division combo is the "all" entry.
		/// </summary>
		private void GetQueryIndex(ref int outShowIndex, ref int outDivIndex, out PrimaryKey outDivKey)
		{
			if (cb_Show.InvokeRequired)
			{
				outDivKey = null;
				GetQueryIndexCallback callback = GetQueryIndex;
				// ref and out values cannot cross Invoke directly. They are packed into an array
				// that Invoke passes to the callback, and the callback's writes are read back from
				// that array afterwards.
				object[] args = new object[] { outShowIndex, outDivIndex, outDivKey };
				cb_Show.Invoke(callback, args);
				outShowIndex = (int)args[0];
				outDivIndex = (int)args[1];
				outDivKey = (PrimaryKey)args[2];
				return;
			}

			outShowIndex = cb_Show.SelectedIndex;
			outDivIndex = cb_Division.SelectedIndex;
			PKListItem item = (PKListItem)cb_Division.SelectedItem;
			outDivKey = (item == null) ? null : item.Key;
		}

		/// <summary>
		/// Builds the list query from the category and division selections. inUseMod limits the
		/// result to rows changed after mMaxModTime, and inKey limits it to one person. Every EShow
		/// case overwrites statusIndex (0 = active, 1 = inactive, 2 = any status), so the modulo
		/// value survives only for an out-of-range index.
		/// </summary>
		protected Query GetQueryForList(bool inUseMod, PrimaryKey inKey)
		{
			PrimaryKey divKey = null;
			int showIndex = 0;
			int divIndex = 0;
			GetQueryIndex(ref showIndex, ref divIndex, out divKey);

			Employee.EClassification classification = Employee.EClassification.eUnknown;
			int statusIndex = showIndex % 3;
			bool dontCheckStatus = false;
			bool firstTerm = true;
			// For example, eInactiveApplicants (4) produces "WHERE Classification =
			// @Classification AND Status >= @Status", with the applicant classification and 260
			// bound below.
			switch ((EShow)showIndex)
			{
				case EShow.eActiveEmployees:
					classification = Employee.EClassification.eEmployee;
					statusIndex = 0;
					break;
				case EShow.eInactiveEmployees:
					classification = Employee.EClassification.eEmployee;
					statusIndex = 1;
					break;
				case EShow.eAllEmployees:
					classification = Employee.EClassification.eEmployee;
					statusIndex = 2;
					break;
				case EShow.eActiveApplicants:
					classification = Employee.EClassification.eApplicant;
					statusIndex = 0;
					break;
				case EShow.eInactiveApplicants:
					classification = Employee.EClassification.eApplicant;
					statusIndex = 1;
					break;
				case EShow.eAllApplicants:
					classification = Employee.EClassification.eApplicant;
					statusIndex = 2;
					break;
				case EShow.eActiveContractors:
					classification = Employee.EClassification.eContractor;
					statusIndex = 0;
					break;
				case EShow.eInactiveContractors:
					classification = Employee.EClassification.eContractor;
					statusIndex = 1;
					break;
				case EShow.eAllContractors:
					classification = Employee.EClassification.eContractor;
					statusIndex = 2;
					break;
				// The everyone case ignores statusIndex. It uses its own WHERE clause with fixed
				// parameter values, bound further down.
				case EShow.eEveryone:
					classification = Employee.EClassification.eContractor;
					statusIndex = 0;
					dontCheckStatus = true;
					break;
				case EShow.eOthers:
					classification = Employee.EClassification.eBadgingPerson;
					statusIndex = 2; // All
					break;
			}

			// The LEFT JOIN on altdivisions can return one copy of an employee per alternate
			// division; DISTINCT collapses those copies because no altdivisions columns are
			// selected.
			string queryStr = "SELECT DISTINCT employees.*,divisions.Name as Division" +
							  ",ranks.Descr AS EmpRank, titles.Descr AS EmpTitle" +
							  " FROM employees" +
							  " INNER JOIN divisions ON employees.FK_Divisions=divisions.PK_Index" +
							  " LEFT JOIN altdivisions ON altdivisions.FK_Employees=employees.PK_Index" +
							  " LEFT JOIN ranks ON employees.FK_Ranks=ranks.PK_Index" +
							  " LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index";
			// firstTerm records whether a WHERE has been written yet, so the following clauses
			// know whether to start with AND or WHERE.
			if (dontCheckStatus == true)
			{
				queryStr += " WHERE Classification <= @Classification AND Status < @Status";
			}
			else
			{
				switch (statusIndex)
				{
					case 0:
						queryStr += " WHERE Classification = @Classification AND Status < @Status";
						break;
					case 1:
						queryStr += " WHERE Classification = @Classification AND Status >= @Status";
						break;
					case 2:
						queryStr += " WHERE Classification = @Classification";
						break;
					default:
						// Only an out-of-range status index gets here. No WHERE is written, so the
						// key or modification clause that follows begins with WHERE.
						firstTerm = false;
						break;
				}
			}

			// Used by UpdateEmployee(key) to fetch a single person under the same category and
			// division limits.
			if (inKey != null)
			{
				queryStr += firstTerm ? " AND " : " WHERE ";
				firstTerm = true;
				queryStr += "employees." + PrimaryKey.WhereClause;
			}

			if (inUseMod == true)
			{
				queryStr += firstTerm ? " AND " : " WHERE ";
				firstTerm = true;
				queryStr += "employees." + PrimaryKey.ModField + ">@UpdateTime";
			}

			// First check if we've received a specific division in the key.
			if (divIndex > 0)
			{
				queryStr += " AND (employees.FK_Divisions=@FK_Divisions OR altdivisions.FK_Divisions=@FK_Divisions)";
			}
			else
			{
				// If we didn't get a key passed in, we have to have to use the divisions for the current user.
				List<PrimaryKey> keys = GetDivisions(false);
				if (keys.Count > 0)
				{
					queryStr += " AND (";

					int i = 0;
					foreach (PrimaryKey key in keys)
					{
						if (i++ > 0)
							queryStr += " OR ";

						queryStr += "employees.FK_Divisions=" + key.Index.ToString();
					}
					queryStr += ")";
				}
			}

			Query query = new(mConnMgr, queryStr, "employees");
			if (inKey != null)
				inKey.AddWhereParms(query);

			if (inUseMod == true)
				query.AddInputParameter("@UpdateTime", mMaxModTime);

			if (dontCheckStatus == true)
			{
				// The everyone case binds these fixed values directly; they do not come from the
				// classification enum.
				query.AddInputParameter("@Classification", 300);
				query.AddInputParameter("@Status", 260);
			}
			else
			{
				query.AddInputParameter("@Classification", (int)classification);
				// Only the active and inactive clauses contain @Status, so the any-status case
				// binds no status parameter.
				if (statusIndex < 2)
					query.AddInputParameter("@Status", 260);
			}
			// Bound whenever the selected entry has a key; the SQL refers to it only when a
			// specific division (index above 0) was chosen.
			if (divKey != null)
				query.AddInputParameter("@FK_Divisions", divKey);
			return query;
		}

		private delegate void ResetEmployeeListControlsDelegate();

		/// <summary>
		/// Marshals to the UI thread and re-enables the search text box, the search-field combo and
		/// the category combo once a query has produced its list.
		/// </summary>
		private void ResetEmployeeListControls()
		{
			if (InvokeRequired)
			{
				ResetEmployeeListControlsDelegate rv = ResetEmployeeListControls;
				Invoke(rv);
				return;
			}
			tb_Search.Enabled = true;
			cb_Search.Enabled = true;
			cb_Show.Enabled = true;
		}

		/// <summary>
		/// Body of the query thread. Each pass clears mRequery first, so a request made during the
		/// pass causes another one. Each pass reloads mDataTable and refills the list. At the end,
		/// clearing mQueryThread lets new queries and filters start their own threads, and clearing
		/// mPostponeUpdate lets DoUpdates resume.
		/// </summary>
		public void DoQuery()
		{
			while (mRequery == true)
			{
				mRequery = false;
				try
				{
					Query query = GetQueryForList(false, null);
					mLastUpdateTime = DateTime.Now;
					mDataTable = query.Run();
					query.Close();
					// Forces PopulateEmployeeList to run its loop at least once for the new table.
					mRefilter = true;
					ClearEmployeeList();
					PopulateEmployeeList();
					ResetEmployeeListControls();
				}
				catch (Exception e)
				{
					// Errors are reported through MainForm's error mail. The loop then continues
					// only if another requery was requested.
					MainForm.SendErrorEmail("HQ - Employee List Error", "Exception caught while building employee list:",
											 e);
				}
			}
			mQueryThread = null;
			mPostponeUpdate = false;
		}

		private delegate void GetSearchStringDelegate(ref string outText, ref int outIndex, ref bool outStartsWith);

		/// <summary>
		/// Returns the search text in lower case, the selected search-field index and the
		/// starts-with flag. It uses the same array-based marshalling as GetQueryIndex when called
		/// off the UI thread.
		/// </summary>
		private void GetSearchString(ref string outText, ref int outIndex, ref bool outStartsWith)
		{
			if (InvokeRequired)
			{
				GetSearchStringDelegate del = GetSearchString;
				object[] args = new object[] { outText, outIndex, outStartsWith };
				Invoke(del, args);
				outText = (string)args[0];
				outIndex = (int)args[1];
				outStartsWith = (bool)args[2];
				return;
			}
			outText = tb_Search.Text.ToLower();
			outIndex = cb_Search.SelectedIndex;
			outStartsWith = cb_StartsWith.Checked;
		}

		/// <summary>
		/// Convenience overload that reads the name and ID columns from the row itself.
		/// </summary>
		protected bool FilterOne(DataRow inRow, SSearchInfo inParms)
		{
			return FilterOne(inRow["LastName"] as string, inRow["FirstName"] as string, inRow["MiddleName"] as string,
							  inRow["EmployeeID"] as string, inRow, inParms);
		}

		/// <summary>
		/// Decides whether a row is listed. First, rows whose primary division matches a
		/// CorpHQ-flagged entry in the division combo are dropped if the ACL denies list
		/// permission. Rows in other divisions skip that check. Then the search text is matched
		/// against the field chosen in cb_Search (0-6, in the same order as that combo's items). An
		/// empty search matches everything.
		/// </summary>
		protected bool FilterOne(string inLastName, string inFirstName, string inMiddleName, string inID,
								  DataRow inRow, SSearchInfo inParms)
		{
			long rowDivKey = (long)inRow["FK_Divisions"];
			foreach (PKListItem<bool> item in cb_Division.Items)
			{
				if (item.Data == false)
					continue;

				if ((item.Key == rowDivKey) &&
					 (AccessControl.Deny(new PrimaryKey(inRow), PrimaryKey.EOwner.eEmployee,
										  AccessControl.EACLPerms.eList)))
				{
					return false;
				}
			}

			string text = "";
			string searchText = "";
			int index = 0;
			bool startsWith = true;
			// Without captured parameters, the controls are read for this one row, through Invoke
			// when off the UI thread.
			if (inParms == null)
				GetSearchString(ref searchText, ref index, ref startsWith);
			else
			{
				searchText = inParms.SearchText;
				index = inParms.SelectorIndex;
				startsWith = inParms.StartsWith;
			}

			if (searchText.Length == 0)
				return true;

			switch (index)
			{
				// Text starting with a digit is compared only with PIN, then with SSN. Any other
				// text is compared with last, first and middle name and ID, stopping at the first
				// hit. For example, "sm" with starts-with on matches last name "Smith", and "12"
				// matches PIN "1234".
				case 0: // Anything
					// Get the PIN or SSN only if the user begins SearchText with number.
					bool found = false;
					if (char.IsDigit(searchText[0]) == true)
					{
						if (inRow.IsNull("PIN") == false)
						{
							text = (inRow["PIN"] as string).ToLower();
							found = found || (startsWith ? text.StartsWith(searchText) : text.IndexOf(searchText) >= 0);
						}

						if (!found)
						{
							// The SSN is compared with the search text after it has passed through
							// SSNFilter.Strip.
							string srchSSN = SSNFilter.Strip(searchText);
							if (inRow.IsNull("SSN") == false)
							{
								text = (inRow["SSN"] as string).ToLower();
								found = found || (startsWith ? text.StartsWith(srchSSN) : text.IndexOf(srchSSN) >= 0);
							}
						}
					}
					else
					{
						text = inLastName == null ? "" : inLastName.ToLower();
						found = found || (startsWith ? text.StartsWith(searchText) : text.IndexOf(searchText) >= 0);

						text = inFirstName == null ? "" : inFirstName.ToLower();
						found = found || (startsWith ? text.StartsWith(searchText) : text.IndexOf(searchText) >= 0);

						text = inMiddleName == null ? "" : inMiddleName.ToLower();
						found = found || (startsWith ? text.StartsWith(searchText) : text.IndexOf(searchText) >= 0);

						text = inID == null ? "" : inID.ToLower();
						found = found || (startsWith ? text.StartsWith(searchText) : text.IndexOf(searchText) >= 0);
					}
					return found;
				case 1: // Last Name
					text = inLastName == null ? "" : inLastName.ToLower();
					break;
				case 2: // First Name
					text = inFirstName == null ? "" : inFirstName.ToLower();
					break;
				case 3: // Middle Name
					text = inMiddleName == null ? "" : inMiddleName.ToLower();
					break;
				case 4: // ID
					text = inID == null ? "" : inID.ToLower();
					break;
				case 5: // PIN
					if (inRow.IsNull("PIN") == false)
						text = (inRow["PIN"] as string).ToLower();
					break;
				case 6: // SSN
					searchText = SSNFilter.Strip(tb_Search.Text);
					if (inRow.IsNull("SSN") == false)
						text = (inRow["SSN"] as string).ToLower();
					break;
			}
			// A null PIN or SSN, or a search-field index outside 0-6, leaves text empty, so a
			// non-empty search returns false.
			if (startsWith)
				return text.StartsWith(searchText);
			else
				return text.IndexOf(searchText) >= 0;
		}

		/// <summary>
		/// Convenience overload that reads the display columns from the row.
		/// </summary>
		protected EmployeeListItem CreateListItem(DataRow inRow)
		{
			return CreateListItem(inRow["LastName"] as string, inRow["FirstName"] as string,
								   inRow["Suffix"] as string, inRow["EmployeeID"] as string, inRow);
		}

		/// <summary>
		/// Builds a list item whose ten columns follow the column order set up in
		/// InitializeComponent: last, first, suffix, ID, classification, status, division, hire
		/// date, term date, rating. UpdateEmployee(item, row) fills the same columns in place and
		/// must stay in step with this method.
		/// </summary>
		protected EmployeeListItem CreateListItem(string inLastName, string inFirstName, string inSuffix, string inID,
													DataRow inRow)
		{
			string hireDate = "";
			string termDate = "";
			string rating = "";
			// Classification and Status arrive as long values and are narrowed to int before being
			// cast to their enums.
			Employee.EClassification classification = (Employee.EClassification)(int)(long)inRow["Classification"];
			string classText = Employee.Classification(classification);
			Employee.EStatus status = (Employee.EStatus)(int)(long)inRow["Status"];
			string statusText = Employee.Status(classification, status);

			// For employees, the generic classification text is replaced by the title, plus " -
			// rank" when a rank is set.
			if (classification == Employee.EClassification.eEmployee)
			{
				classText = inRow["EmpTitle"] as string;
				if (inRow.IsNull("EmpRank") == false)
				{
					classText += " - " + (inRow["EmpRank"] as string);
				}
				if (inRow.IsNull("HireDate") == false)
				{
					hireDate = ((DateTime)inRow["HireDate"]).ToShortDateString();
				}
				if ((status == Employee.EStatus.eInactive) && (inRow.IsNull("TermDate") == false))
				{
					termDate = ((DateTime)inRow["TermDate"]).ToShortDateString();
				}
				float raw = (float)inRow["Rating"];
				// The stored rating is shifted by 5 and shown with two decimals out of 10; for
				// example, a raw 2.5 displays as "7.50/10".
				rating = string.Format("{0:F2}/10", raw + 5);
			}
			else if ((classification == Employee.EClassification.eApplicant) && (inRow.IsNull("AppDate") == false))
			{
				hireDate = ((DateTime)inRow["AppDate"]).ToShortDateString();
			}
			string[] subItems = new string[]
			{
				inLastName, inFirstName, (inSuffix == null) ? "" : inSuffix, inID, classText, statusText,
				inRow.IsNull("Division") ? "" : inRow["Division"] as string, hireDate, termDate, rating
			};
			return new EmployeeListItem(new PrimaryKey(inRow), subItems);
		}

		private delegate void SetStatusTextDelegate(string inText);

		/// <summary>
		/// Writes directly to the count label. PopulateEmployeeList shows "Searching" there until
		/// the first batch replaces it with the count.
		/// </summary>
		private void SetStatusText(string inText)
		{
			if (InvokeRequired)
			{
				SetStatusTextDelegate del = SetStatusText;
				Invoke(del, inText);
				return;
			}
			l_Count.Text = inText;
		}

		private delegate void ClearEmployeeListDelegate();

		/// <summary>
		/// Empties the list view on the UI thread; any exception from clearing is swallowed.
		/// </summary>
		protected void ClearEmployeeList()
		{
			if (InvokeRequired)
			{
				ClearEmployeeListDelegate del = ClearEmployeeList;
				Invoke(del);
				return;
			}

			try
			{
				lv_Employees.Items.Clear();
			}
			catch
			{
			}
		}

		private delegate void AutoSelectEmployeeDelegate();

		/// <summary>
		/// When exactly one person matches, selects them; the selection change then runs
		/// UpdateMenus.
		/// </summary>
		protected void AutoSelectEmployee()
		{
			if (InvokeRequired)
			{
				AutoSelectEmployeeDelegate del = AutoSelectEmployee;
				Invoke(del);
				return;
			}
			if (lv_Employees.Items.Count == 1)
				lv_Employees.Items[0].Selected = true;
		}

		/// <summary>
		/// Fills the list from mDataTable on the query or filter thread. Each outer pass captures
		/// the search settings, clears the list and resets mRefilter. It then filters every row,
		/// stopping early if mRefilter or mRequery is set. Exceptions are swallowed; since
		/// mRefilter was already cleared, the loop ends unless the flag is set again.
		/// </summary>
		protected void PopulateEmployeeList()
		{
			if (mDataTable == null)
				return;

			SetStatusText("Searching");
			SSearchInfo parms = new();
			while (mRefilter == true)
			{
				string searchText = "";
				int selectorIndex = 0;
				bool startsWith = true;
				GetSearchString(ref searchText, ref selectorIndex, ref startsWith);
				parms.StartsWith = startsWith;
				parms.SelectorIndex = selectorIndex;
				parms.SearchText = searchText;
				ClearEmployeeList();
				mRefilter = false;
				int numFound = 0;
				int lastToAdd = 0;
				ArrayList itemArray = new(mDataTable.Rows.Count);
				try
				{
					foreach (DataRow row in mDataTable.Rows)
					{
						if (mRefilter == true)
							break;
						// A new query will rebuild the table and repopulate, so this fill is
						// abandoned entirely rather than restarted.
						if (mRequery == true)
							return;
						DateTime modTime = (DateTime)row[PrimaryKey.ModField];
						// The full fill also raises mMaxModTime, so the first incremental update
						// starts from the newest row loaded.
						if (modTime > mMaxModTime)
							mMaxModTime = modTime;
						string lastName = row["LastName"] as string;
						string firstName = row["FirstName"] as string;
						string middleName = row["MiddleName"] as string;
						string id = row["EmployeeID"] as string;
						if (FilterOne(lastName, firstName, middleName, id, row, parms))
						{
							EmployeeListItem item = CreateListItem(lastName, firstName, row["Suffix"] as string, id, row);
							itemArray.Add(item);
							numFound++;
							// Items reach the UI thread in slices of 500. For example, 1,234
							// matches arrive as 500, then 500, then the final 234 after the loop.
							if ((numFound - lastToAdd) == 500)
							{
								ListViewItem[] items = new ListViewItem[numFound - lastToAdd];
								int index = 0;
								for (int i = lastToAdd; i < numFound; i++)
								{
									items[index] = (ListViewItem)itemArray[i];
									index++;
								}
								AddEmployeesToList(items);
								lastToAdd = numFound;
							}
						}
						if (mRefilter == true)
							break;
					}
					// The last partial slice is added even after an early break for a refilter;
					// the next outer pass clears the list again anyway.
					ListViewItem[] subItems = new ListViewItem[numFound - lastToAdd];
					int itemIndex = 0;
					for (int i = lastToAdd; i < numFound; i++)
					{
						subItems[itemIndex] = (ListViewItem)itemArray[i];
						itemIndex++;
					}
					AddEmployeesToList(subItems);
					AutoSelectEmployee();
				}
				catch { }
			}
		}

		private delegate void AddEmployeesToListCallback(ListViewItem[] lvis);

		/// <summary>
		/// Adds a batch to the list view on the UI thread and refreshes the count label.
		/// </summary>
		private void AddEmployeesToList(ListViewItem[] lvis)
		{
			if (InvokeRequired)
			{
				AddEmployeesToListCallback del = AddEmployeesToList;
				// The array goes in as the one argument; passed bare it would be taken as the
				// argument list itself.
				Invoke(del, new object[] { lvis });
				return;
			}

			lv_Employees.Items.AddRange(lvis);
			UpdateEmployeeCount();
		}

		/// <summary>
		/// Body of the filter thread. Clearing mFilterThread afterwards lets the next ApplyFilter
		/// start a new thread.
		/// </summary>
		protected void DoApplyFilter()
		{
			PopulateEmployeeList();
			mFilterThread = null;
		}

		/// <summary>
		/// Sets mRefilter first, so a fill that is already running restarts with the current
		/// search. A new filter thread is started only when no filter or query thread exists, so
		/// fast typing does not pile up threads.
		/// </summary>
		protected void ApplyFilter()
		{
			mRefilter = true;
			if ((mFilterThread != null) || (mQueryThread != null))
				return;

			mFilterThread = new VALMEMEXThread(DoApplyFilter, "Employee Filter", mConnMgr, this);
			mFilterThread.Start();
		}

		/// <summary>
		/// Rewrites an existing item's ten columns from a row, using the same formatting and column
		/// order as CreateListItem.
		/// </summary>
		protected void UpdateEmployee(EmployeeListItem inELI, DataRow inRow)
		{
			string hireDate = "";
			string termDate = "";
			string rating = "";
			Employee.EClassification classification = (Employee.EClassification)(int)(long)inRow["Classification"];
			string classText = Employee.Classification(classification);
			Employee.EStatus status = (Employee.EStatus)(int)(long)inRow["Status"];
			string statusText = Employee.Status(classification, status);

			if (classification == Employee.EClassification.eEmployee)
			{
				classText = inRow["EmpTitle"] as string;
				if (inRow.IsNull("EmpRank") == false)
				{
					classText += " - " + (inRow["EmpRank"] as string);
				}
				if (inRow.IsNull("HireDate") == false)
				{
					hireDate = ((DateTime)inRow["HireDate"]).ToShortDateString();
				}
				if ((status == Employee.EStatus.eInactive) && (inRow.IsNull("TermDate") == false))
				{
					termDate = ((DateTime)inRow["TermDate"]).ToShortDateString();
				}
				float raw = (float)inRow["Rating"];
				rating = string.Format("{0:F2}/10", raw + 5);
			}
			else if ((classification == Employee.EClassification.eApplicant) && (inRow.IsNull("AppDate") == false))
			{
				hireDate = ((DateTime)inRow["AppDate"]).ToShortDateString();
			}
			inELI.Text = inRow["LastName"] as string;
			inELI.SubItems[1].Text = inRow["FirstName"] as string;
			inELI.SubItems[2].Text = inRow.IsNull("Suffix") ? "" : inRow["Suffix"] as string;
			inELI.SubItems[3].Text = inRow["EmployeeID"] as string;
			inELI.SubItems[4].Text = classText;
			inELI.SubItems[5].Text = statusText;
			inELI.SubItems[6].Text = inRow.IsNull("Division") ? "" : inRow["Division"] as string;
			inELI.SubItems[7].Text = hireDate;
			inELI.SubItems[8].Text = termDate;
			inELI.SubItems[9].Text = rating;
		}

		/// <summary>
		/// Refreshes one person after an action, running the key-limited query on the calling
		/// thread. If the person is listed but no longer matches the category or division, the item
		/// is removed. If listed and still matching, it is updated. If not listed but the row is
		/// found, it is listed when it passes the search, added to mDataTable, and mRefilter is
		/// set.
		/// </summary>
		public void UpdateEmployee(PrimaryKey inKey)
		{
			Query query = GetQueryForList(false, inKey);
			DataTable table = query.Run();
			query.Close();

			foreach (EmployeeListItem item in lv_Employees.Items)
			{
				if (item.Key == inKey)
				{
					if (table.Rows.Count == 0)
					{
						lv_Employees.Items.Remove(item);
						return;
					}
					DataRow row = table.Rows[0];
					UpdateEmployee(item, row);
					return;
				}
			}
			if (table.Rows.Count != 0)
			{
				DataRow row = table.Rows[0];
				if (FilterOne(row, null))
				{
					EmployeeListItem item = CreateListItem(row);
					lv_Employees.Items.Add(item);
				}
				mDataTable.ImportRow(row);
				mRefilter = true;
			}
		}

		/// <summary>
		/// Only forwards to the base form's disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Layout built with the Windows Forms designer pattern, with text and placement taken from
		/// the form's resources. The resource order of cb_Show's eleven entries must match EShow,
		/// and cb_Search's seven entries must match FilterOne's cases 0-6. cb_Division's resource
		/// entries are cleared by LoadDivisions. The MergeAction and MergeIndex values position the
		/// Employees menu items when this menu strip is merged into a parent one.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new(typeof(EmployeeList));
			panel1 = new Panel();
			cb_Division = new ComboBox();
			cb_StartsWith = new CheckBox();
			l_Count = new Label();
			pictureBox1 = new PictureBox();
			label2 = new Label();
			cb_Show = new ComboBox();
			label1 = new Label();
			cb_Search = new ComboBox();
			tb_Search = new TextBox();
			lv_Employees = new ListView();
			ch_LastName = new ColumnHeader();
			ch_FirstName = new ColumnHeader();
			ch_Suffix = new ColumnHeader();
			ch_EmployeeID = new ColumnHeader();
			ch_Classification = new ColumnHeader();
			ch_Status = new ColumnHeader();
			ch_Division = new ColumnHeader();
			ch_HireDate = new ColumnHeader();
			ch_TermDate = new ColumnHeader();
			ch_Rating = new ColumnHeader();
			menuStrip1 = new MenuStrip();
			Employees = new ToolStripMenuItem();
			showToolStripMenuItem = new ToolStripMenuItem();
			ms_ShowEmployees = new ToolStripMenuItem();
			ms_ShowInactiveEmployees = new ToolStripMenuItem();
			ms_ShowAllEmployees = new ToolStripMenuItem();
			ms_ShowApplicants = new ToolStripMenuItem();
			ms_ShowInactiveApplicants = new ToolStripMenuItem();
			ms_ShowAllApplicants = new ToolStripMenuItem();
			ms_ShowContractors = new ToolStripMenuItem();
			ms_ShowInactiveContractors = new ToolStripMenuItem();
			ms_ShowAllContractors = new ToolStripMenuItem();
			ms_ShowEveryone = new ToolStripMenuItem();
			reportsToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator12 = new ToolStripSeparator();
			equipmentToolStripMenuItem = new ToolStripMenuItem();
			detailToolStripMenuItem = new ToolStripMenuItem();
			mi_MapAddrs = new ToolStripMenuItem();
			toolStripMenuItem2 = new ToolStripSeparator();
			mi_PSBWebsite = new ToolStripMenuItem();
			toolStripSeparator1 = new ToolStripSeparator();
			applicantToolStripMenuItem = new ToolStripMenuItem();
			ms_AppReview = new ToolStripMenuItem();
			ms_AppSchSchool = new ToolStripMenuItem();
			ms_AppChecklist = new ToolStripMenuItem();
			toolStripSeparator7 = new ToolStripSeparator();
			ms_AppReopen = new ToolStripMenuItem();
			ms_AppHold = new ToolStripMenuItem();
			ms_AppDeny = new ToolStripMenuItem();
			toolStripMenuItem1 = new ToolStripSeparator();
			mi_DeleteDupApp = new ToolStripMenuItem();
			toolStripSeparator8 = new ToolStripSeparator();
			ms_AppHire = new ToolStripMenuItem();
			employeeeToolStripMenuItem = new ToolStripMenuItem();
			ms_EmpHire = new ToolStripMenuItem();
			ms_EmpTerminate = new ToolStripMenuItem();
			cancelPendingTerminationToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator9 = new ToolStripSeparator();
			ms_EmpToContractor = new ToolStripMenuItem();
			toolStripSeparator10 = new ToolStripSeparator();
			ms_EmpAAP = new ToolStripMenuItem();
			mi_EditACL = new ToolStripMenuItem();
			mi_Credentials = new ToolStripMenuItem();
			toolStripSeparator11 = new ToolStripSeparator();
			ms_EmpPayroll = new ToolStripMenuItem();
			ms_EmpScheduleSchool = new ToolStripMenuItem();
			toolStripMenuItem3 = new ToolStripSeparator();
			notePadToolStripMenuItem = new ToolStripMenuItem();
			toolStripSeparator2 = new ToolStripSeparator();
			ms_AppSchInterview = new ToolStripMenuItem();
			ms_ScheduleLeave = new ToolStripMenuItem();
			ms_Availability = new ToolStripMenuItem();
			ms_SupervisorAssignments = new ToolStripMenuItem();
			toolStripSeparator3 = new ToolStripSeparator();
			ms_Receive = new ToolStripMenuItem();
			ms_Pickup = new ToolStripMenuItem();
			ms_Documents = new ToolStripMenuItem();
			mi_GetSignature = new ToolStripMenuItem();
			toolStripSeparator4 = new ToolStripSeparator();
			checkoutToolStripMenuItem = new ToolStripMenuItem();
			ms_CheckOutUniforms = new ToolStripMenuItem();
			ms_CheckOutEquipment = new ToolStripMenuItem();
			checkinToolStripMenuItem = new ToolStripMenuItem();
			ms_CheckInUniforms = new ToolStripMenuItem();
			ms_CheckInEquipment = new ToolStripMenuItem();
			ms_Firearms = new ToolStripMenuItem();
			toolStripSeparator5 = new ToolStripSeparator();
			ms_IncidentReports = new ToolStripMenuItem();
			ms_Counselings = new ToolStripMenuItem();
			ms_Tests = new ToolStripMenuItem();
			ms_Auths = new ToolStripMenuItem();
			mi_Schedule = new ToolStripMenuItem();
			toolStripSeparator6 = new ToolStripSeparator();
			printToolStripMenuItem = new ToolStripMenuItem();
			ms_PrintLicPicture = new ToolStripMenuItem();
			ms_PrintBadge = new ToolStripMenuItem();
			mi_PrintSchedule = new ToolStripMenuItem();
			panel1.SuspendLayout();
			((ISupportInitialize)pictureBox1).BeginInit();
			menuStrip1.SuspendLayout();
			SuspendLayout();
			// 
			// panel1
			// 
			resources.ApplyResources(panel1, "panel1");
			panel1.Controls.Add(cb_Division);
			panel1.Controls.Add(cb_StartsWith);
			panel1.Controls.Add(l_Count);
			panel1.Controls.Add(pictureBox1);
			panel1.Controls.Add(label2);
			panel1.Controls.Add(cb_Show);
			panel1.Controls.Add(label1);
			panel1.Controls.Add(cb_Search);
			panel1.Controls.Add(tb_Search);
			panel1.Name = "panel1";
			// 
			// cb_Division
			// 
			resources.ApplyResources(cb_Division, "cb_Division");
			cb_Division.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Division.DropDownWidth = 150;
			cb_Division.Items.AddRange(new object[] { resources.GetString("cb_Division.Items"), resources.GetString("cb_Division.Items1"), resources.GetString("cb_Division.Items2"), resources.GetString("cb_Division.Items3"), resources.GetString("cb_Division.Items4"), resources.GetString("cb_Division.Items5"), resources.GetString("cb_Division.Items6"), resources.GetString("cb_Division.Items7"), resources.GetString("cb_Division.Items8"), resources.GetString("cb_Division.Items9") });
			cb_Division.Name = "cb_Division";
			cb_Division.SelectedIndexChanged += cb_Division_SelectedIndexChanged;
			// 
			// cb_StartsWith
			// 
			resources.ApplyResources(cb_StartsWith, "cb_StartsWith");
			cb_StartsWith.Checked = true;
			cb_StartsWith.CheckState = CheckState.Checked;
			cb_StartsWith.Name = "cb_StartsWith";
			cb_StartsWith.CheckedChanged += cb_StartsWith_CheckedChanged;
			// 
			// l_Count
			// 
			resources.ApplyResources(l_Count, "l_Count");
			l_Count.Name = "l_Count";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(pictureBox1, "pictureBox1");
			pictureBox1.Name = "pictureBox1";
			pictureBox1.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// cb_Show
			// 
			resources.ApplyResources(cb_Show, "cb_Show");
			cb_Show.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Show.DropDownWidth = 150;
			cb_Show.Items.AddRange(new object[] { resources.GetString("cb_Show.Items"), resources.GetString("cb_Show.Items1"), resources.GetString("cb_Show.Items2"), resources.GetString("cb_Show.Items3"), resources.GetString("cb_Show.Items4"), resources.GetString("cb_Show.Items5"), resources.GetString("cb_Show.Items6"), resources.GetString("cb_Show.Items7"), resources.GetString("cb_Show.Items8"), resources.GetString("cb_Show.Items9"), resources.GetString("cb_Show.Items10") });
			cb_Show.Name = "cb_Show";
			cb_Show.SelectedIndexChanged += cb_Show_SelectedIndexChanged;
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// cb_Search
			// 
			resources.ApplyResources(cb_Search, "cb_Search");
			cb_Search.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Search.Items.AddRange(new object[] { resources.GetString("cb_Search.Items"), resources.GetString("cb_Search.Items1"), resources.GetString("cb_Search.Items2"), resources.GetString("cb_Search.Items3"), resources.GetString("cb_Search.Items4"), resources.GetString("cb_Search.Items5"), resources.GetString("cb_Search.Items6") });
			cb_Search.Name = "cb_Search";
			cb_Search.SelectedIndexChanged += cb_Search_SelectedIndexChanged;
			// 
			// tb_Search
			// 
			resources.ApplyResources(tb_Search, "tb_Search");
			tb_Search.Name = "tb_Search";
			tb_Search.TextChanged += tb_Search_TextChanged;
			// 
			// lv_Employees
			// 
			resources.ApplyResources(lv_Employees, "lv_Employees");
			lv_Employees.Columns.AddRange(new ColumnHeader[] { ch_LastName, ch_FirstName, ch_Suffix, ch_EmployeeID, ch_Classification, ch_Status, ch_Division, ch_HireDate, ch_TermDate, ch_Rating });
			lv_Employees.FullRowSelect = true;
			lv_Employees.MultiSelect = false;
			lv_Employees.Name = "lv_Employees";
			lv_Employees.UseCompatibleStateImageBehavior = false;
			lv_Employees.View = View.Details;
			lv_Employees.ColumnClick += lv_Employees_ColumnClick;
			lv_Employees.SelectedIndexChanged += lv_Employees_SelectedIndexChanged;
			lv_Employees.DoubleClick += lv_Employees_DoubleClick;
			// 
			// ch_LastName
			// 
			resources.ApplyResources(ch_LastName, "ch_LastName");
			// 
			// ch_FirstName
			// 
			resources.ApplyResources(ch_FirstName, "ch_FirstName");
			// 
			// ch_Suffix
			// 
			resources.ApplyResources(ch_Suffix, "ch_Suffix");
			// 
			// ch_EmployeeID
			// 
			resources.ApplyResources(ch_EmployeeID, "ch_EmployeeID");
			// 
			// ch_Classification
			// 
			resources.ApplyResources(ch_Classification, "ch_Classification");
			// 
			// ch_Status
			// 
			resources.ApplyResources(ch_Status, "ch_Status");
			// 
			// ch_Division
			// 
			resources.ApplyResources(ch_Division, "ch_Division");
			// 
			// ch_HireDate
			// 
			resources.ApplyResources(ch_HireDate, "ch_HireDate");
			// 
			// ch_TermDate
			// 
			resources.ApplyResources(ch_TermDate, "ch_TermDate");
			// 
			// ch_Rating
			// 
			resources.ApplyResources(ch_Rating, "ch_Rating");
			// 
			// menuStrip1
			// 
			resources.ApplyResources(menuStrip1, "menuStrip1");
			menuStrip1.Items.AddRange(new ToolStripItem[] { Employees });
			menuStrip1.Name = "menuStrip1";
			// 
			// Employees
			// 
			resources.ApplyResources(Employees, "Employees");
			Employees.DropDownItems.AddRange(new ToolStripItem[] { showToolStripMenuItem, reportsToolStripMenuItem, toolStripSeparator1, applicantToolStripMenuItem, employeeeToolStripMenuItem, toolStripSeparator2, ms_AppSchInterview, ms_ScheduleLeave, ms_Availability, ms_SupervisorAssignments, toolStripSeparator3, ms_Receive, ms_Pickup, ms_Documents, mi_GetSignature, toolStripSeparator4, checkoutToolStripMenuItem, checkinToolStripMenuItem, ms_Firearms, toolStripSeparator5, ms_IncidentReports, ms_Counselings, ms_Tests, ms_Auths, mi_Schedule, toolStripSeparator6, printToolStripMenuItem });
			Employees.MergeAction = MergeAction.Insert;
			Employees.Name = "Employees";
			// 
			// showToolStripMenuItem
			// 
			resources.ApplyResources(showToolStripMenuItem, "showToolStripMenuItem");
			showToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { ms_ShowEmployees, ms_ShowInactiveEmployees, ms_ShowAllEmployees, ms_ShowApplicants, ms_ShowInactiveApplicants, ms_ShowAllApplicants, ms_ShowContractors, ms_ShowInactiveContractors, ms_ShowAllContractors, ms_ShowEveryone });
			showToolStripMenuItem.MergeAction = MergeAction.MatchOnly;
			showToolStripMenuItem.MergeIndex = 0;
			showToolStripMenuItem.Name = "showToolStripMenuItem";
			// 
			// ms_ShowEmployees
			// 
			resources.ApplyResources(ms_ShowEmployees, "ms_ShowEmployees");
			ms_ShowEmployees.Name = "ms_ShowEmployees";
			ms_ShowEmployees.Click += mi_ShowEmp_Click;
			// 
			// ms_ShowInactiveEmployees
			// 
			resources.ApplyResources(ms_ShowInactiveEmployees, "ms_ShowInactiveEmployees");
			ms_ShowInactiveEmployees.Name = "ms_ShowInactiveEmployees";
			ms_ShowInactiveEmployees.Click += mi_ShowEmpInactive_Click;
			// 
			// ms_ShowAllEmployees
			// 
			resources.ApplyResources(ms_ShowAllEmployees, "ms_ShowAllEmployees");
			ms_ShowAllEmployees.Name = "ms_ShowAllEmployees";
			ms_ShowAllEmployees.Click += mi_ShowEmpAll_Click;
			// 
			// ms_ShowApplicants
			// 
			resources.ApplyResources(ms_ShowApplicants, "ms_ShowApplicants");
			ms_ShowApplicants.Name = "ms_ShowApplicants";
			ms_ShowApplicants.Click += mi_ShowApps_Click;
			// 
			// ms_ShowInactiveApplicants
			// 
			resources.ApplyResources(ms_ShowInactiveApplicants, "ms_ShowInactiveApplicants");
			ms_ShowInactiveApplicants.Name = "ms_ShowInactiveApplicants";
			ms_ShowInactiveApplicants.Click += mi_ShowAppsInactive_Click;
			// 
			// ms_ShowAllApplicants
			// 
			resources.ApplyResources(ms_ShowAllApplicants, "ms_ShowAllApplicants");
			ms_ShowAllApplicants.Name = "ms_ShowAllApplicants";
			ms_ShowAllApplicants.Click += mi_ShowAppsAll_Click;
			// 
			// ms_ShowContractors
			// 
			resources.ApplyResources(ms_ShowContractors, "ms_ShowContractors");
			ms_ShowContractors.Name = "ms_ShowContractors";
			ms_ShowContractors.Click += mi_ShowCon_Click;
			// 
			// ms_ShowInactiveContractors
			// 
			resources.ApplyResources(ms_ShowInactiveContractors, "ms_ShowInactiveContractors");
			ms_ShowInactiveContractors.Name = "ms_ShowInactiveContractors";
			ms_ShowInactiveContractors.Click += mi_ShowConInactive_Click;
			// 
			// ms_ShowAllContractors
			// 
			resources.ApplyResources(ms_ShowAllContractors, "ms_ShowAllContractors");
			ms_ShowAllContractors.Name = "ms_ShowAllContractors";
			ms_ShowAllContractors.Click += mi_ShowConAll_Click;
			// 
			// ms_ShowEveryone
			// 
			resources.ApplyResources(ms_ShowEveryone, "ms_ShowEveryone");
			ms_ShowEveryone.Name = "ms_ShowEveryone";
			ms_ShowEveryone.Click += mi_ShowEveryone_Click;
			// 
			// reportsToolStripMenuItem
			// 
			resources.ApplyResources(reportsToolStripMenuItem, "reportsToolStripMenuItem");
			reportsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { toolStripSeparator12, equipmentToolStripMenuItem, detailToolStripMenuItem, mi_MapAddrs, toolStripMenuItem2, mi_PSBWebsite });
			reportsToolStripMenuItem.MergeAction = MergeAction.Insert;
			reportsToolStripMenuItem.MergeIndex = 22;
			reportsToolStripMenuItem.Name = "reportsToolStripMenuItem";
			// 
			// toolStripSeparator12
			// 
			resources.ApplyResources(toolStripSeparator12, "toolStripSeparator12");
			toolStripSeparator12.MergeAction = MergeAction.MatchOnly;
			toolStripSeparator12.MergeIndex = 50;
			toolStripSeparator12.Name = "toolStripSeparator12";
			// 
			// equipmentToolStripMenuItem
			// 
			resources.ApplyResources(equipmentToolStripMenuItem, "equipmentToolStripMenuItem");
			equipmentToolStripMenuItem.MergeAction = MergeAction.MatchOnly;
			equipmentToolStripMenuItem.MergeIndex = 51;
			equipmentToolStripMenuItem.Name = "equipmentToolStripMenuItem";
			equipmentToolStripMenuItem.Click += mi_RptEquipment_Click;
			// 
			// detailToolStripMenuItem
			// 
			resources.ApplyResources(detailToolStripMenuItem, "detailToolStripMenuItem");
			detailToolStripMenuItem.MergeAction = MergeAction.MatchOnly;
			detailToolStripMenuItem.MergeIndex = 52;
			detailToolStripMenuItem.Name = "detailToolStripMenuItem";
			detailToolStripMenuItem.Click += mi_RptDetail_Click;
			// 
			// mi_MapAddrs
			// 
			resources.ApplyResources(mi_MapAddrs, "mi_MapAddrs");
			mi_MapAddrs.MergeAction = MergeAction.MatchOnly;
			mi_MapAddrs.MergeIndex = 53;
			mi_MapAddrs.Name = "mi_MapAddrs";
			mi_MapAddrs.Click += mi_MapAddrs_Click;
			// 
			// toolStripMenuItem2
			// 
			resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");
			toolStripMenuItem2.MergeIndex = 60;
			toolStripMenuItem2.Name = "toolStripMenuItem2";
			// 
			// mi_PSBWebsite
			// 
			resources.ApplyResources(mi_PSBWebsite, "mi_PSBWebsite");
			mi_PSBWebsite.MergeIndex = 61;
			mi_PSBWebsite.Name = "mi_PSBWebsite";
			mi_PSBWebsite.Click += mi_PSBWebsite_Click;
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
			toolStripSeparator1.MergeAction = MergeAction.MatchOnly;
			toolStripSeparator1.MergeIndex = 50;
			toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// applicantToolStripMenuItem
			// 
			resources.ApplyResources(applicantToolStripMenuItem, "applicantToolStripMenuItem");
			applicantToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { ms_AppReview, ms_AppSchSchool, ms_AppChecklist, toolStripSeparator7, ms_AppReopen, ms_AppHold, ms_AppDeny, toolStripMenuItem1, mi_DeleteDupApp, toolStripSeparator8, ms_AppHire });
			applicantToolStripMenuItem.MergeAction = MergeAction.MatchOnly;
			applicantToolStripMenuItem.MergeIndex = 51;
			applicantToolStripMenuItem.Name = "applicantToolStripMenuItem";
			// 
			// ms_AppReview
			// 
			resources.ApplyResources(ms_AppReview, "ms_AppReview");
			ms_AppReview.Name = "ms_AppReview";
			ms_AppReview.Click += mi_ReviewApp_Click;
			// 
			// ms_AppSchSchool
			// 
			resources.ApplyResources(ms_AppSchSchool, "ms_AppSchSchool");
			ms_AppSchSchool.Name = "ms_AppSchSchool";
			ms_AppSchSchool.Click += mi_School_Click;
			// 
			// ms_AppChecklist
			// 
			resources.ApplyResources(ms_AppChecklist, "ms_AppChecklist");
			ms_AppChecklist.Name = "ms_AppChecklist";
			ms_AppChecklist.Click += mi_EmpChecklist_Click;
			// 
			// toolStripSeparator7
			// 
			resources.ApplyResources(toolStripSeparator7, "toolStripSeparator7");
			toolStripSeparator7.Name = "toolStripSeparator7";
			// 
			// ms_AppReopen
			// 
			resources.ApplyResources(ms_AppReopen, "ms_AppReopen");
			ms_AppReopen.Name = "ms_AppReopen";
			ms_AppReopen.Click += mi_ReopenApp_Click;
			// 
			// ms_AppHold
			// 
			resources.ApplyResources(ms_AppHold, "ms_AppHold");
			ms_AppHold.Name = "ms_AppHold";
			ms_AppHold.Click += mi_HoldApplication_Click;
			// 
			// ms_AppDeny
			// 
			resources.ApplyResources(ms_AppDeny, "ms_AppDeny");
			ms_AppDeny.Name = "ms_AppDeny";
			ms_AppDeny.Click += mi_AppDeny_Click;
			// 
			// toolStripMenuItem1
			// 
			resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
			toolStripMenuItem1.Name = "toolStripMenuItem1";
			// 
			// mi_DeleteDupApp
			// 
			resources.ApplyResources(mi_DeleteDupApp, "mi_DeleteDupApp");
			mi_DeleteDupApp.Name = "mi_DeleteDupApp";
			mi_DeleteDupApp.Click += mi_DeleteDupApp_Click;
			// 
			// toolStripSeparator8
			// 
			resources.ApplyResources(toolStripSeparator8, "toolStripSeparator8");
			toolStripSeparator8.Name = "toolStripSeparator8";
			// 
			// ms_AppHire
			// 
			resources.ApplyResources(ms_AppHire, "ms_AppHire");
			ms_AppHire.Name = "ms_AppHire";
			ms_AppHire.Click += mi_Hire_Click;
			// 
			// employeeeToolStripMenuItem
			// 
			resources.ApplyResources(employeeeToolStripMenuItem, "employeeeToolStripMenuItem");
			employeeeToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { ms_EmpHire, ms_EmpTerminate, cancelPendingTerminationToolStripMenuItem, toolStripSeparator9, ms_EmpToContractor, toolStripSeparator10, ms_EmpAAP, mi_EditACL, mi_Credentials, toolStripSeparator11, ms_EmpPayroll, ms_EmpScheduleSchool, toolStripMenuItem3, notePadToolStripMenuItem });
			employeeeToolStripMenuItem.MergeAction = MergeAction.MatchOnly;
			employeeeToolStripMenuItem.MergeIndex = 52;
			employeeeToolStripMenuItem.Name = "employeeeToolStripMenuItem";
			// 
			// ms_EmpHire
			// 
			resources.ApplyResources(ms_EmpHire, "ms_EmpHire");
			ms_EmpHire.Name = "ms_EmpHire";
			ms_EmpHire.Click += mi_Hire_Click;
			// 
			// ms_EmpTerminate
			// 
			resources.ApplyResources(ms_EmpTerminate, "ms_EmpTerminate");
			ms_EmpTerminate.Name = "ms_EmpTerminate";
			ms_EmpTerminate.Click += mi_Terminate_Click;
			// 
			// cancelPendingTerminationToolStripMenuItem
			// 
			resources.ApplyResources(cancelPendingTerminationToolStripMenuItem, "cancelPendingTerminationToolStripMenuItem");
			cancelPendingTerminationToolStripMenuItem.Name = "cancelPendingTerminationToolStripMenuItem";
			cancelPendingTerminationToolStripMenuItem.Click += cancelPendingTerminationToolStripMenuItem_Click;
			// 
			// toolStripSeparator9
			// 
			resources.ApplyResources(toolStripSeparator9, "toolStripSeparator9");
			toolStripSeparator9.Name = "toolStripSeparator9";
			// 
			// ms_EmpToContractor
			// 
			resources.ApplyResources(ms_EmpToContractor, "ms_EmpToContractor");
			ms_EmpToContractor.Name = "ms_EmpToContractor";
			ms_EmpToContractor.Click += mi_ChangeToContractor_Click;
			// 
			// toolStripSeparator10
			// 
			resources.ApplyResources(toolStripSeparator10, "toolStripSeparator10");
			toolStripSeparator10.Name = "toolStripSeparator10";
			// 
			// ms_EmpAAP
			// 
			resources.ApplyResources(ms_EmpAAP, "ms_EmpAAP");
			ms_EmpAAP.Name = "ms_EmpAAP";
			ms_EmpAAP.Click += mi_AAPData_Click;
			// 
			// mi_EditACL
			// 
			resources.ApplyResources(mi_EditACL, "mi_EditACL");
			mi_EditACL.Name = "mi_EditACL";
			mi_EditACL.Click += mi_EditACL_Click;
			// 
			// mi_Credentials
			// 
			resources.ApplyResources(mi_Credentials, "mi_Credentials");
			mi_Credentials.Name = "mi_Credentials";
			mi_Credentials.Click += mi_Credentials_Click;
			// 
			// toolStripSeparator11
			// 
			resources.ApplyResources(toolStripSeparator11, "toolStripSeparator11");
			toolStripSeparator11.Name = "toolStripSeparator11";
			// 
			// ms_EmpPayroll
			// 
			resources.ApplyResources(ms_EmpPayroll, "ms_EmpPayroll");
			ms_EmpPayroll.Name = "ms_EmpPayroll";
			ms_EmpPayroll.Click += mi_Payroll_Click;
			// 
			// ms_EmpScheduleSchool
			// 
			resources.ApplyResources(ms_EmpScheduleSchool, "ms_EmpScheduleSchool");
			ms_EmpScheduleSchool.Name = "ms_EmpScheduleSchool";
			ms_EmpScheduleSchool.Click += mi_School_Click;
			// 
			// toolStripMenuItem3
			// 
			resources.ApplyResources(toolStripMenuItem3, "toolStripMenuItem3");
			toolStripMenuItem3.Name = "toolStripMenuItem3";
			// 
			// notePadToolStripMenuItem
			// 
			resources.ApplyResources(notePadToolStripMenuItem, "notePadToolStripMenuItem");
			notePadToolStripMenuItem.Name = "notePadToolStripMenuItem";
			notePadToolStripMenuItem.Click += notePadToolStripMenuItem_Click;
			// 
			// toolStripSeparator2
			// 
			resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
			toolStripSeparator2.MergeAction = MergeAction.MatchOnly;
			toolStripSeparator2.MergeIndex = 60;
			toolStripSeparator2.Name = "toolStripSeparator2";
			// 
			// ms_AppSchInterview
			// 
			resources.ApplyResources(ms_AppSchInterview, "ms_AppSchInterview");
			ms_AppSchInterview.MergeAction = MergeAction.MatchOnly;
			ms_AppSchInterview.MergeIndex = 61;
			ms_AppSchInterview.Name = "ms_AppSchInterview";
			ms_AppSchInterview.Click += mi_Interview_Click;
			// 
			// ms_ScheduleLeave
			// 
			resources.ApplyResources(ms_ScheduleLeave, "ms_ScheduleLeave");
			ms_ScheduleLeave.MergeAction = MergeAction.MatchOnly;
			ms_ScheduleLeave.MergeIndex = 62;
			ms_ScheduleLeave.Name = "ms_ScheduleLeave";
			ms_ScheduleLeave.Click += mi_Leave_Click;
			// 
			// ms_Availability
			// 
			resources.ApplyResources(ms_Availability, "ms_Availability");
			ms_Availability.MergeAction = MergeAction.MatchOnly;
			ms_Availability.MergeIndex = 63;
			ms_Availability.Name = "ms_Availability";
			ms_Availability.Click += mi_Availability_Click;
			// 
			// ms_SupervisorAssignments
			// 
			resources.ApplyResources(ms_SupervisorAssignments, "ms_SupervisorAssignments");
			ms_SupervisorAssignments.MergeAction = MergeAction.MatchOnly;
			ms_SupervisorAssignments.MergeIndex = 64;
			ms_SupervisorAssignments.Name = "ms_SupervisorAssignments";
			ms_SupervisorAssignments.Click += mi_RankTitle_Click;
			// 
			// toolStripSeparator3
			// 
			resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
			toolStripSeparator3.MergeAction = MergeAction.MatchOnly;
			toolStripSeparator3.MergeIndex = 70;
			toolStripSeparator3.Name = "toolStripSeparator3";
			// 
			// ms_Receive
			// 
			resources.ApplyResources(ms_Receive, "ms_Receive");
			ms_Receive.MergeAction = MergeAction.MatchOnly;
			ms_Receive.MergeIndex = 71;
			ms_Receive.Name = "ms_Receive";
			ms_Receive.Click += mi_Receive_Click;
			// 
			// ms_Pickup
			// 
			resources.ApplyResources(ms_Pickup, "ms_Pickup");
			ms_Pickup.MergeAction = MergeAction.MatchOnly;
			ms_Pickup.MergeIndex = 72;
			ms_Pickup.Name = "ms_Pickup";
			ms_Pickup.Click += mi_Pickup_Click;
			// 
			// ms_Documents
			// 
			resources.ApplyResources(ms_Documents, "ms_Documents");
			ms_Documents.MergeAction = MergeAction.MatchOnly;
			ms_Documents.MergeIndex = 73;
			ms_Documents.Name = "ms_Documents";
			ms_Documents.Click += mi_Documents_Click;
			// 
			// mi_GetSignature
			// 
			resources.ApplyResources(mi_GetSignature, "mi_GetSignature");
			mi_GetSignature.MergeAction = MergeAction.MatchOnly;
			mi_GetSignature.MergeIndex = 74;
			mi_GetSignature.Name = "mi_GetSignature";
			mi_GetSignature.Click += mi_GetSignature_Click;
			// 
			// toolStripSeparator4
			// 
			resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
			toolStripSeparator4.MergeAction = MergeAction.MatchOnly;
			toolStripSeparator4.MergeIndex = 80;
			toolStripSeparator4.Name = "toolStripSeparator4";
			// 
			// checkoutToolStripMenuItem
			// 
			resources.ApplyResources(checkoutToolStripMenuItem, "checkoutToolStripMenuItem");
			checkoutToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { ms_CheckOutUniforms, ms_CheckOutEquipment });
			checkoutToolStripMenuItem.MergeAction = MergeAction.MatchOnly;
			checkoutToolStripMenuItem.MergeIndex = 81;
			checkoutToolStripMenuItem.Name = "checkoutToolStripMenuItem";
			// 
			// ms_CheckOutUniforms
			// 
			resources.ApplyResources(ms_CheckOutUniforms, "ms_CheckOutUniforms");
			ms_CheckOutUniforms.Name = "ms_CheckOutUniforms";
			ms_CheckOutUniforms.Click += mi_UniformsOut_Click;
			// 
			// ms_CheckOutEquipment
			// 
			resources.ApplyResources(ms_CheckOutEquipment, "ms_CheckOutEquipment");
			ms_CheckOutEquipment.Name = "ms_CheckOutEquipment";
			ms_CheckOutEquipment.Click += mi_CheckOut_Click;
			// 
			// checkinToolStripMenuItem
			// 
			resources.ApplyResources(checkinToolStripMenuItem, "checkinToolStripMenuItem");
			checkinToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { ms_CheckInUniforms, ms_CheckInEquipment });
			checkinToolStripMenuItem.MergeAction = MergeAction.MatchOnly;
			checkinToolStripMenuItem.MergeIndex = 82;
			checkinToolStripMenuItem.Name = "checkinToolStripMenuItem";
			// 
			// ms_CheckInUniforms
			// 
			resources.ApplyResources(ms_CheckInUniforms, "ms_CheckInUniforms");
			ms_CheckInUniforms.Name = "ms_CheckInUniforms";
			ms_CheckInUniforms.Click += mi_UniformsIn_Click;
			// 
			// ms_CheckInEquipment
			// 
			resources.ApplyResources(ms_CheckInEquipment, "ms_CheckInEquipment");
			ms_CheckInEquipment.Name = "ms_CheckInEquipment";
			ms_CheckInEquipment.Click += mi_CheckIn_Click;
			// 
			// ms_Firearms
			// 
			resources.ApplyResources(ms_Firearms, "ms_Firearms");
			ms_Firearms.MergeAction = MergeAction.MatchOnly;
			ms_Firearms.MergeIndex = 83;
			ms_Firearms.Name = "ms_Firearms";
			ms_Firearms.Click += mi_Firearms_Click;
			// 
			// toolStripSeparator5
			// 
			resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");
			toolStripSeparator5.MergeAction = MergeAction.MatchOnly;
			toolStripSeparator5.MergeIndex = 90;
			toolStripSeparator5.Name = "toolStripSeparator5";
			// 
			// ms_IncidentReports
			// 
			resources.ApplyResources(ms_IncidentReports, "ms_IncidentReports");
			ms_IncidentReports.MergeAction = MergeAction.MatchOnly;
			ms_IncidentReports.MergeIndex = 91;
			ms_IncidentReports.Name = "ms_IncidentReports";
			ms_IncidentReports.Click += mi_IncidentReports_Click;
			// 
			// ms_Counselings
			// 
			resources.ApplyResources(ms_Counselings, "ms_Counselings");
			ms_Counselings.MergeAction = MergeAction.MatchOnly;
			ms_Counselings.MergeIndex = 92;
			ms_Counselings.Name = "ms_Counselings";
			ms_Counselings.Click += mi_Counseling_Click;
			// 
			// ms_Tests
			// 
			resources.ApplyResources(ms_Tests, "ms_Tests");
			ms_Tests.MergeAction = MergeAction.MatchOnly;
			ms_Tests.MergeIndex = 93;
			ms_Tests.Name = "ms_Tests";
			ms_Tests.Click += mi_Tests_Click;
			// 
			// ms_Auths
			// 
			resources.ApplyResources(ms_Auths, "ms_Auths");
			ms_Auths.MergeAction = MergeAction.MatchOnly;
			ms_Auths.MergeIndex = 94;
			ms_Auths.Name = "ms_Auths";
			ms_Auths.Click += mi_Authorizations_Click;
			// 
			// mi_Schedule
			// 
			resources.ApplyResources(mi_Schedule, "mi_Schedule");
			mi_Schedule.MergeAction = MergeAction.MatchOnly;
			mi_Schedule.MergeIndex = 95;
			mi_Schedule.Name = "mi_Schedule";
			mi_Schedule.Click += mi_Schedule_Click;
			// 
			// toolStripSeparator6
			// 
			resources.ApplyResources(toolStripSeparator6, "toolStripSeparator6");
			toolStripSeparator6.MergeAction = MergeAction.MatchOnly;
			toolStripSeparator6.MergeIndex = 100;
			toolStripSeparator6.Name = "toolStripSeparator6";
			// 
			// printToolStripMenuItem
			// 
			resources.ApplyResources(printToolStripMenuItem, "printToolStripMenuItem");
			printToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { ms_PrintLicPicture, ms_PrintBadge, mi_PrintSchedule });
			printToolStripMenuItem.MergeAction = MergeAction.MatchOnly;
			printToolStripMenuItem.MergeIndex = 101;
			printToolStripMenuItem.Name = "printToolStripMenuItem";
			// 
			// ms_PrintLicPicture
			// 
			resources.ApplyResources(ms_PrintLicPicture, "ms_PrintLicPicture");
			ms_PrintLicPicture.Name = "ms_PrintLicPicture";
			ms_PrintLicPicture.Click += mi_PrintLicPic_Click;
			// 
			// ms_PrintBadge
			// 
			resources.ApplyResources(ms_PrintBadge, "ms_PrintBadge");
			ms_PrintBadge.Name = "ms_PrintBadge";
			ms_PrintBadge.Click += mi_PrintBadge_Click;
			// 
			// mi_PrintSchedule
			// 
			resources.ApplyResources(mi_PrintSchedule, "mi_PrintSchedule");
			mi_PrintSchedule.Name = "mi_PrintSchedule";
			mi_PrintSchedule.Click += mi_PrintSchedule_Click;
			// 
			// EmployeeList
			// 
			resources.ApplyResources(this, "$this");
			Controls.Add(menuStrip1);
			Controls.Add(lv_Employees);
			Controls.Add(panel1);
			Name = "EmployeeList";
			WindowState = FormWindowState.Maximized;
			Closed += EmployeeList_Closed;
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			((ISupportInitialize)pictureBox1).EndInit();
			menuStrip1.ResumeLayout(false);
			menuStrip1.PerformLayout();
			ResumeLayout(false);
			PerformLayout();

		}

		/// <summary>
		/// Does nothing without the employee-edit permission. Otherwise it gets the person's edit
		/// window from HQ.EditEmployee.GetWindow and brings it to the front when one is returned.
		/// </summary>
		protected void EditEmployee(PrimaryKey inKey)
		{
			if (mConnMgr.Allows(Permissions.kEmployee_Edit) == false)
				return;

			Form editForm = HQ.EditEmployee.GetWindow(inKey, mConnMgr, mMainForm);
			if (editForm != null)
			{
				editForm.BringToFront();
			}
		}

		/// <summary>
		/// Checks the per-record ACL view permission before editing and shows a message when it is
		/// denied.
		/// </summary>
		public void EditSelectedEmployee()
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			if (AccessControl.Deny(item.Key, PrimaryKey.EOwner.eEmployee, AccessControl.EACLPerms.eView))
			{
				MessageBox.Show(this, EmployeeLocalization.s_PermErrorEmp, EmployeeLocalization.s_IllegalAccess);
				return;
			}
			EditEmployee(item.Key);
		}

		/// <summary>
		/// Unsubscribes from the termination notification and stops the DoUpdates loop when the
		/// window closes.
		/// </summary>
		private void EmployeeList_Closed(object sender, EventArgs e)
		{
			MainForm.TerminationNotification -= mTermProc;
			mCancelUpdate = true;
		}

		/// <summary>
		/// Any category change, by user or by a Show menu item, starts a full requery unless the
		/// combos are being set up.
		/// </summary>
		private void cb_Show_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (mLoading == true)
				return;
			QueryEmployees();
		}

		private void lv_Employees_ColumnClick(object sender, ColumnClickEventArgs e)
		{
		}

		private void lv_Employees_DoubleClick(object sender, EventArgs e)
		{
			EditSelectedEmployee();
		}

		/// <summary>
		/// With an empty search every row matches whichever field is chosen, so changing the field
		/// only refilters when there is text.
		/// </summary>
		private void cb_Search_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (tb_Search.Text.Length > 0)
				ApplyFilter();
		}

		private void tb_Search_TextChanged(object sender, EventArgs e)
		{
			// Runs on every keystroke; ApplyFilter's restart flag folds rapid changes into the
			// running fill.
			ApplyFilter();
		}

		/// <summary>
		/// Like most handlers below, this acts on the first selected item and does nothing when
		/// nothing is selected.
		/// </summary>
		private void mi_Receive_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;

			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			Receive rec = new(item.Key, mConnMgr);
			rec.ShowDialog(this);
		}

		private void mi_Pickup_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			PickUp pickup = new(mConnMgr, item.Key);
			pickup.ShowDialog(this);
		}

		private void mi_AppComplete_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;

			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			// Handlers of this shape refresh the row through UpdateEmployee(key) only when the
			// action reports success.
			if (Employee.ApplicationComplete(mConnMgr, item.Key, out _))
				UpdateEmployee(item.Key);
		}

		private void mi_ReviewApp_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			Employee.ReviewApplication(mConnMgr, item.Key, mMainForm);
		}

		private void mi_School_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			if (Employee.ScheduleForSchool(mConnMgr, item.Key))
				UpdateEmployee(item.Key);
		}

		private void mi_EmpChecklist_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			EmploymentChecklist.Open(mConnMgr, item.Key);
		}

		private void mi_DeleteDupApp_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			if (Employee.DeleteApplicant(mConnMgr, item.Key))
				UpdateEmployee(item.Key);
		}

		private void mi_Hire_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			// Shared by the Hire entries in both the applicant and employee submenus.
			if (Employee.Hire(mConnMgr, item.Key, out _, out _, out _))
				UpdateEmployee(item.Key);
		}

		private void mi_Leave_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			if (Employee.ScheduleLeave(mConnMgr, item.Key))
				UpdateEmployee(item.Key);
		}

		private void mi_Terminate_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			if (Employee.Terminate(mConnMgr, item.Key, out _, out _, out _))
			{
				UpdateEmployee(item.Key);
			}
		}

		private void mi_CheckIn_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			CheckIn_Equipment checkIn = new(mConnMgr, PrimaryKey.EOwner.eEmployee, item.Key);
			// The row is refreshed only when the dialog closes with OK.
			if (checkIn.ShowDialog(this) == DialogResult.OK)
				UpdateEmployee(item.Key);
		}

		private void mi_CheckOut_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			CheckOut_Equipment checkOut = new(mConnMgr, PrimaryKey.EOwner.eEmployee, item.Key);
			if (checkOut.ShowDialog(this) == DialogResult.OK)
				UpdateEmployee(item.Key);
		}

		private void mi_Firearms_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			FirearmRegistry checkOut = new(mConnMgr, item.Key);
			if (checkOut.ShowDialog(this) == DialogResult.OK)
				UpdateEmployee(item.Key);
		}

		private void mi_Authorizations_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			Employee.ManageAuthorizations(mConnMgr, item.Key);
		}

		private void mi_IncidentReports_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;

			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			IncidentReports ir = new(mConnMgr, PrimaryKey.EOwner.eEmployee, item.Key);
			ir.ShowDialog(this);
		}

		private void mi_Counseling_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;

			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			// Loads the full employee record to build a "Last, First" name for the dialog; the
			// name stays empty if no record is loaded.
			item.LoadEmployee(mConnMgr);
			string employeeName = "";
			if (item.Employee != null)
				employeeName = string.Format("{0}, {1}", item.Employee.LastName, item.Employee.FirstName);

			CounselingStatements cs = new(mConnMgr, item.Key, employeeName);
			cs.ShowDialog(this);
		}

		private void mi_UniformsOut_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;

			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			UniformCheckOut uc = new(mConnMgr, item.Key);
			uc.ShowDialog(this);
		}

		private void mi_UniformsIn_Click(object sender, EventArgs e)
		{
			// Uniform check-in uses the same equipment check-in dialog and refresh as the
			// equipment entry.
			mi_CheckIn_Click(sender, e);
		}

		private void mi_AppDeny_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;

			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			if (Employee.DenyApplication(mConnMgr, item.Key, out _))
				UpdateEmployee(item.Key);
		}

		private void cb_StartsWith_CheckedChanged(object sender, EventArgs e)
		{
			// As with the search-field combo, toggling starts-with matters only when there is
			// search text.
			if (tb_Search.Text.Length > 0)
				ApplyFilter();
		}

		private void mi_PrintLicPic_Click(object sender, EventArgs e)
		{
			// The print and report handlers check the general view permission before the
			// selection.
			if (mConnMgr.Allows(Permissions.kEmployee_View) == false)
				return;
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			Employee.PrintLicensePicture(mConnMgr, item.Key);
		}

		private void mi_RptEquipment_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			Equipment.CheckoutReport(mConnMgr, item.Key, PrimaryKey.EOwner.eEmployee, true);
		}

		private void mi_PrintBadge_Click(object sender, EventArgs e)
		{
			if (mConnMgr.Allows(Permissions.kEmployee_View) == false)
				return;
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			Employee.PrintBadge(mConnMgr, item.Key);
		}

		private void mi_RptDetail_Click(object sender, EventArgs e)
		{
			if (mConnMgr.Allows(Permissions.kEmployee_View) == false)
				return;
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			Employee.DetailReport(mConnMgr, item.Key, null, null, null, false);
		}

		private void mi_HoldApplication_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			if (Employee.HoldApplication(mConnMgr, item.Key, out _))
				UpdateEmployee(item.Key);
		}

		private void mi_Availability_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			Availability avail = new(mConnMgr, item.Key);
			avail.ShowDialog(this);
		}

		private void mi_ReopenApp_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			if (Employee.ReOpenApplication(mConnMgr, item.Key, out _, out _))
				UpdateEmployee(item.Key);
		}

		/// <summary>
		/// Each Show menu handler only changes cb_Show; its SelectedIndexChanged handler then
		/// requeries.
		/// </summary>
		private void mi_ShowEmp_Click(object sender, EventArgs e)
		{
			cb_Show.SelectedIndex = (int)EShow.eActiveEmployees;
		}

		private void mi_ShowEmpInactive_Click(object sender, EventArgs e)
		{
			cb_Show.SelectedIndex = (int)EShow.eInactiveEmployees;
		}

		private void mi_ShowEmpAll_Click(object sender, EventArgs e)
		{
			cb_Show.SelectedIndex = (int)EShow.eAllEmployees;
		}

		private void mi_ShowApps_Click(object sender, EventArgs e)
		{
			cb_Show.SelectedIndex = (int)EShow.eActiveApplicants;
		}

		private void mi_ShowAppsInactive_Click(object sender, EventArgs e)
		{
			cb_Show.SelectedIndex = (int)EShow.eInactiveApplicants;
		}

		private void mi_ShowAppsAll_Click(object sender, EventArgs e)
		{
			cb_Show.SelectedIndex = (int)EShow.eAllApplicants;
		}

		private void mi_ShowCon_Click(object sender, EventArgs e)
		{
			cb_Show.SelectedIndex = (int)EShow.eActiveContractors;
		}

		private void mi_ShowConInactive_Click(object sender, EventArgs e)
		{
			cb_Show.SelectedIndex = (int)EShow.eInactiveContractors;
		}

		private void mi_ShowConAll_Click(object sender, EventArgs e)
		{
			cb_Show.SelectedIndex = (int)EShow.eAllContractors;
		}

		private void mi_ShowEveryone_Click(object sender, EventArgs e)
		{
			cb_Show.SelectedIndex = (int)EShow.eEveryone;
		}

		private void mi_RankTitle_Click(object sender, EventArgs e)
		{
			// Opening supervisor assignments requires both the rank and the title permission.
			if (mConnMgr.Allows(Permissions.kEmployee_SetRank) == false)
				return;
			if (mConnMgr.Allows(Permissions.kEmployee_SetTitle) == false)
				return;
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			Rank_Title rank = new(mConnMgr, item.Key);
			rank.ShowDialog(this);
		}

		private void mi_Interview_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			if (Employee.ScheduleInterview(mConnMgr, item.Key))
				UpdateEmployee(item.Key);
		}

		private void mi_Tests_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			TestList tl = new(mConnMgr, item.Key);
			tl.ShowDialog(this);
		}

		private void cb_Division_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (mLoading == true)
				return;
			// Picking another division requires a new query, since division limits live in the SQL
			// rather than in FilterOne.
			QueryEmployees();
		}

		private void mi_ChangeToContractor_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			if (Employee.ContractWith(mConnMgr, item.Key, out _, out _))
				UpdateEmployee(item.Key);
		}

		private void mi_AAPData_Click(object sender, EventArgs e)
		{
			if (mConnMgr.Allows(Permissions.kEmployee_EEOC) == false)
				return;
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			AAPData aapData = new AAPData(mConnMgr, item.Key);
			aapData.ShowDialog(this);
		}

		private void mi_Documents_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			Documents doc = new(mConnMgr, PrimaryKey.EOwner.eEmployee, item.Key);
			// Documents opens modeless with Show, unlike the other dialogs, which are modal.
			doc.Show(this);
		}

		private void mi_Payroll_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;

			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			PayrollDetails pd = new(mConnMgr, item.Key);
			pd.ShowDialog(this);
		}

		private void mi_Schedule_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;

			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			EmpSchedule es = new(mConnMgr, item.Key);
			es.ShowDialog(this);
		}

		private void mi_MapAddrs_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;

			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			MainForm.GetMap(mConnMgr).MapEmployee(item.Key);
		}

		private void mi_PrintSchedule_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = lv_Employees.SelectedItems[0] as EmployeeListItem;
			Employee.PrintSchedule(mConnMgr, item.Key);
		}

		/// <summary>
		/// Sets Enabled only on leaf items, recursing through submenus. NORDADEXMenuItem entries whose
		/// CanEnable is false, and their children, are skipped.
		/// </summary>
		protected void EnableMenus(ToolStripMenuItem inMenu, bool inEnable)
		{
			// Only leaf items are switched, so the submenu headers themselves keep their current
			// state.
			if (inMenu.DropDown.Items.Count == 0)
				inMenu.Enabled = inEnable;
			foreach (object obj in inMenu.DropDown.Items)
			{
				if (obj is ToolStripMenuItem item)
				{
					if (item is not NORDADEXMenuItem tsmi || tsmi.CanEnable)
						EnableMenus(item, inEnable);
				}
			}
		}

		private void lv_Employees_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateMenus();
		}

		/// <summary>
		/// First disables every leaf under the Employees menu, including the Show items. With a
		/// selection it re-enables them all and then sets specific items from the user's
		/// permissions. The Everyone item is enabled only when all three category view permissions
		/// are granted.
		/// </summary>
		private void UpdateMenus()
		{
			// ms_IncidentReports sits directly under the Employees menu, so its owner is that
			// top-level menu.
			EnableMenus((ToolStripMenuItem)ms_IncidentReports.OwnerItem, false);
			if (lv_Employees.SelectedItems.Count == 0)
			{
				return;
			}
			EnableMenus((ToolStripMenuItem)ms_IncidentReports.OwnerItem, true);

			EmployeeListItem item = (EmployeeListItem)lv_Employees.SelectedItems[0];
			ms_ShowEmployees.Enabled = mConnMgr.Allows(Permissions.kEmployee_View);
			ms_ShowInactiveEmployees.Enabled = mConnMgr.Allows(Permissions.kEmployee_View);
			ms_ShowAllEmployees.Enabled = mConnMgr.Allows(Permissions.kEmployee_View);
			ms_ShowApplicants.Enabled = mConnMgr.Allows(Permissions.kApplicants_View);
			ms_ShowInactiveApplicants.Enabled = mConnMgr.Allows(Permissions.kApplicants_View);
			ms_ShowAllApplicants.Enabled = mConnMgr.Allows(Permissions.kApplicants_View);
			ms_ShowContractors.Enabled = mConnMgr.Allows(Permissions.kContractors_View);
			ms_ShowInactiveContractors.Enabled = mConnMgr.Allows(Permissions.kContractors_View);
			ms_ShowAllContractors.Enabled = mConnMgr.Allows(Permissions.kContractors_View);
			ms_ShowEveryone.Enabled = ms_ShowEmployees.Enabled && ms_ShowApplicants.Enabled &&
									   ms_ShowContractors.Enabled;
			ms_EmpHire.Enabled = mConnMgr.Allows(Permissions.kEmployee_Status);
			ms_EmpTerminate.Enabled = mConnMgr.Allows(Permissions.kEmployee_Status);
			ms_EmpToContractor.Enabled = mConnMgr.Allows(Permissions.kEmployee_Status);
			ms_SupervisorAssignments.Enabled = mConnMgr.Allows(Permissions.kEmployee_SetRank);

			ms_CheckOutUniforms.Enabled = mConnMgr.Allows(Permissions.kEquipment_CheckOut);
			ms_CheckOutEquipment.Enabled = mConnMgr.Allows(Permissions.kEquipment_CheckOut);
			ms_CheckInUniforms.Enabled = mConnMgr.Allows(Permissions.kEquipment_CheckOut);
			ms_CheckInEquipment.Enabled = mConnMgr.Allows(Permissions.kEquipment_CheckOut);

			ms_IncidentReports.Enabled = mConnMgr.Allows(Permissions.kViewIncidentReports);
			ms_Counselings.Enabled = mConnMgr.Allows(Permissions.kViewCounselStmts);

			ms_AppHire.Enabled = mConnMgr.Allows(Permissions.kApplicants_Status);
			mi_DeleteDupApp.Enabled = mConnMgr.Allows(Permissions.kApplicants_Status);

			mi_Schedule.Enabled = mConnMgr.Allows(Permissions.kScheduling);
			mi_PrintSchedule.Enabled = mConnMgr.Allows(Permissions.kScheduling);
			mi_EditACL.Enabled = mConnMgr.Allows(Permissions.kEmployee_View);
		}

		private void mi_EditACL_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = (EmployeeListItem)lv_Employees.SelectedItems[0];
			// Starts from the standard ACL permissions for an employee and adds five
			// employee-specific flags, cast from Employee.EACLPerms, for the editor to show.
			List<AccessControl.ACLMap> aclMap = AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask, "Employee");
			AccessControl.AddCustomMap(aclMap, (AccessControl.EACLPerms)Employee.EACLPerms.eViewAddress, "Allow Viewing Addresses");
			AccessControl.AddCustomMap(aclMap, (AccessControl.EACLPerms)Employee.EACLPerms.eViewPhoneNums, "Allow Viewing Phone Numbers");
			AccessControl.AddCustomMap(aclMap, (AccessControl.EACLPerms)Employee.EACLPerms.eViewDOB, "Allow Viewing DOB");
			AccessControl.AddCustomMap(aclMap, (AccessControl.EACLPerms)Employee.EACLPerms.eViewSSN, "Allow Viewing SSN");
			AccessControl.AddCustomMap(aclMap, (AccessControl.EACLPerms)Employee.EACLPerms.eViewPayRate, "Allow Viewing Payrate");
			EditACLs editForm = new EditACLs(mConnMgr, item.Key, PrimaryKey.EOwner.eEmployee, aclMap);
			editForm.ShowDialog(this);
		}

		private void mi_PSBWebsite_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = (EmployeeListItem)lv_Employees.SelectedItems[0];
			Employee.ShowPSBWebsite(mConnMgr, item.Key);
		}

		private void mi_Credentials_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = (EmployeeListItem)lv_Employees.SelectedItems[0];
			EditCredentials editForm = new EditCredentials(mConnMgr, item.Key, PrimaryKey.EOwner.eEmployee);
			editForm.ShowDialog(this);
		}

		private void cancelPendingTerminationToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = (EmployeeListItem)lv_Employees.SelectedItems[0];
			Employee.CancelPendingTermination(mConnMgr, item.Key);
		}

		private void notePadToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = (EmployeeListItem)lv_Employees.SelectedItems[0];
			// Opens the notepad attached to the selected employee record.
			NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eEmployee, item.Key, Notes.EPerms.eNone, true);
		}

		private void mi_GetSignature_Click(object sender, EventArgs e)
		{
			if (lv_Employees.SelectedItems.Count == 0)
				return;
			EmployeeListItem item = (EmployeeListItem)lv_Employees.SelectedItems[0];
			// Starts signature document processing with the selected employee's key.
			SigDocuments.ProcessDocuments(mConnMgr, PrimaryKey.EOwner.eEmployee, null,
										   PrimaryKey.EOwner.eUnknown, item.Key,
										   PrimaryKey.EOwner.eEmployee);
		}
	}
}
