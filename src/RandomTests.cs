using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Text;

namespace HQ
{
	/// <summary>
	/// Summary description for RandomTests.
	/// </summary>
	class RandomTests
	{
		internal class EmpData
		{
			public PrimaryKey Key { get; set; }
			public string FirstName { get; set; }
			public string LastName { get; set; }
			public string EmployeeID { get; set; }

			public EmpData ( DataRow inRow )
			{
				Key = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
				FirstName = inRow["FirstName"] as string;
				LastName = inRow["LastName"] as string;
				EmployeeID = inRow["EmployeeID"] as string;
			}
		}


		public enum EPeriod { eDaily = 0, eWeekly = 1, eMonthly = 2, eYearly = 3, eCustom = 100 };

		public enum EReasons { eUnknown, ePreEmployment, eRandom, ePostAccident, eSuspicion, eMax };

		public class TestSelectionEntry
		{
			public PrimaryKey EmployeeKey { get; set; }
			public string EmployeeID { get; set; }
			public string LastName { get; set; }
			public string FirstName { get; set; }
			public DateTime DateSelected { get; set; }

			public TestSelectionEntry ()
			{
			}
		}
		public class TestSelection
		{
			public string Pool { get; set; }
			public PrimaryKey Division { get; set; }
			public List<TestSelectionEntry> Entries { get; set; }

			public TestSelection ()
			{

			}
		}

		static public string Reason ( EReasons inReason )
		{
			switch( inReason )
			{
			case EReasons.eUnknown: return "Unknown";
			case EReasons.ePreEmployment: return "Pre-Employment";
			case EReasons.eRandom: return "Random";
			case EReasons.ePostAccident: return "Post-Accident";
			case EReasons.eSuspicion: return "Reasonable Suspicion";
			// eMax and any value outside the enum fall through to this text.
			default: return "<unknown>";
			}
		}

		/// <summary>
		/// Get all data associated with a given testrandtype.
		/// </summary>
		static private DataRow GetDataForRandomTest ( ConnMgr inConnMgr, PrimaryKey inRTKey )
		{
			String query = "SELECT testrandtypes.*,testtypes.Name AS TestName, divisions.Name AS DivName, clients.Name AS ClientName,contracts.Name AS ContractName, sites.Name AS SiteName, posts.Name AS PostName,authtypes.Descr AS AuthName, licensetypes.Descr AS LicName, skilltypes.Descr AS SkillName FROM testrandtypes LEFT JOIN testtypes ON testrandtypes.FK_TestTypes=testtypes.PK_Index LEFT JOIN divisions ON testrandtypes.FK_Divisions=divisions.PK_Index LEFT JOIN clients ON testrandtypes.FK_Clients=clients.PK_Index LEFT JOIN contracts ON testrandtypes.FK_Contracts=contracts.PK_Index LEFT JOIN sites ON testrandtypes.FK_Sites=Sites.PK_Index LEFT JOIN posts ON testrandtypes.FK_Posts=posts.PK_Index LEFT JOIN authtypes ON testrandtypes.FK_AuthTypes=authtypes.PK_Index LEFT JOIN licensetypes ON testrandtypes.FK_LicenseTypes=licensetypes.PK_Index LEFT JOIN skilltypes ON testrandtypes.FK_SkillTypes=skilltypes.PK_Index WHERE testrandtypes." + PrimaryKey.WhereClause;

			Query q = new Query(inConnMgr, query, "testrandtypes", false);
			inRTKey.AddWhereParms(q);
			DataTable t = q.Run();
			q.Close();

			// Zero or several matching rows are both treated as not found.
			if( t.Rows.Count != 1 )
				return null;
			return t.Rows[0];
		}

		/// <param name="inRTKey">The testrandtypes row to use.</param>
		/// <param name="inQty">If non-null, then specifies the exact number of selections to make.</param>
		static public bool RunRandomSelector ( ConnMgr inConnMgr, PrimaryKey inRTKey, int? inQty, List<TestSelection> outSelection )
		{
			if( inRTKey == null )
				return false;

			DataRow data = GetDataForRandomTest(inConnMgr, inRTKey);
			if( data == null )
				return false;

			String poolName = ComputePoolName(data);
			String testName = data["TestName"] as string;
			// These casts require the columns to come back as exactly float and byte. A different
			// column type throws InvalidCastException here.
			double annualPct = (float)data["AnnualPct"];
			double cumSel = (float)data["CumSel"];
			EPeriod period = (EPeriod)(byte)data["Period"];
			DayOfWeek dow = (DayOfWeek)(byte)data["DOW"];

			PrimaryKey divKey = new PrimaryKey(data, "FK_Divisions");

			PrimaryKey grpKey = null;
			PrimaryKey fieldReq = null;
			// Group storage only happens when UseGroups is set and a group key exists. Otherwise,
			// StoreSelection receives null and writes nothing.
			if( Query.ExtractBool(data, "UseGroups", false) && !data.IsNull("FK_Groups") )
			{
				grpKey = new PrimaryKey(data, "FK_Groups");
				fieldReq = new PrimaryKey(data, "Field_Requested");
			}

			List<EmpData> eligible = new List<EmpData>();
			// An empty pool returns false before UpdateTest runs, so NextDate is not advanced. An
			// auto run will pick up this row again on every later call.
			GetEmployees(inConnMgr, eligible, data);
			if( eligible.Count == 0 )
				return false;

			List<EmpData> selected = new List<EmpData>(eligible.Count);
			if( inQty == null )
			{
				// cumSel is updated by reference here. UpdateTest must receive the new value so
				// the next run continues the carry.
				SelectEmployees(eligible, selected, annualPct, ref cumSel, period);

				// Update has been moved here because of fringe conditions in SelectEmployees
				// that cause it to select employees, but then negate the effect so that nobody
				// is actually selected.
				UpdateTest(inConnMgr, inRTKey, period, dow, cumSel);
			}
			else
			{
				SelectEmployees(eligible, selected, inQty.Value);
				// when specifying an exact number, chance are they don't want the automatics 
				// to run too.
				UpdateTest(inConnMgr, inRTKey, period, dow, 0); 
			}

			// could be conditions in which nobody is selected for the test.
			if( selected.Count == 0 )
				return true;

			// Notification happens before the group is stored, so a failure while storing still
			// leaves the division informed.
			SendNotication(inConnMgr, divKey, selected, testName, poolName, outSelection);

			StoreSelection(inConnMgr, selected, grpKey, fieldReq);

			return true;
		}

		/// <summary>
		/// Updates the given testrandtypes instance to advance the next appointed time.
		/// </summary>
		/// <param name="inConnMgr">Provides db connectivity.</param>
		/// <param name="inRTKey">The testrandtypes row to use.</param>
		static private void UpdateTest ( ConnMgr inConnMgr, PrimaryKey inRTKey, EPeriod period, DayOfWeek dow, double cumsel )
		{
			// The next date counts from today, not from the previous NextDate, so a late run
			// shifts the schedule.
			DateTime next = DateTime.Today;
			switch( period )
			{
			case EPeriod.eDaily: next = next.AddDays(1); break;
			case EPeriod.eWeekly: next = next.AddDays(7); break;
			case EPeriod.eMonthly: next = next.AddMonths(1); break;
			case EPeriod.eYearly: next = next.AddYears(1); break;
			}
			// For non-daily periods, the date is moved forward to the configured weekday. Example:
			// monthly from Wed to Mon with dow Friday lands on the following Friday, up to 6 days
			// later.
			if( period != EPeriod.eDaily )
				while( next.DayOfWeek != dow )
					next = next.AddDays(1);

			String query = "UPDATE testrandtypes SET NextDate=@NextDate, CumSel=@CumSel, LastRun=@LastRun WHERE "
				+ PrimaryKey.WhereClause;
			NonQuery q = new NonQuery(inConnMgr, query);
			inRTKey.AddWhereParms(q);
			q.AddInputParameter("@NextDate", next);
			q.AddInputParameter("@CumSel", cumsel);
			q.AddInputParameter("@LastRun", DateTime.Now);
			q.Run();

			q.Close();
		}

		/// <summary>
		/// Store the selected employees in the given group, together with the field that describes
		/// the requestor as being the random tests.
		/// </summary>
		static private void StoreSelection ( ConnMgr inConnMgr, List<EmpData> sel, PrimaryKey group, PrimaryKey field_req )
		{
			if( group == null )
				return;

			NonQuery q = new NonQuery(inConnMgr);
			foreach( EmpData data in sel )
			{
				String query = "INSERT empgroupmems SET FK_Groups=@FK_Groups, FK_Employees=@FK_Employees";
				q.Reset(query);
				q.AddInputParameter("@FK_Groups", group);
				q.AddInputParameter("@FK_Employees", data.Key);
				// The key returned by this insert links the field row below, so the two inserts
				// must stay in this order.
				PrimaryKey memKey = q.Run("empgroupmems");

				query = "INSERT empgroupmemfields SET FK_EmpGroupMems=@FK_EmpGroupMems, DateTimeValue=@DateTimeValue,FK_EmpGroupFields=@Field";
				q.Reset(query);
				q.AddInputParameter("@Field", field_req);
				q.AddInputParameter("@FK_EmpGroupMems", memKey);
				q.AddInputParameter("@DateTimeValue", DateTime.Today);
				q.Run();
			}
			q.Close();
		}

		/// <summary>
		/// Send notification of the given selection to the given division.
		/// </summary>
		static private void SendNotication ( ConnMgr inConnMgr, PrimaryKey divkey, List<EmpData> sel, String inTestType, String inPool, List<TestSelection> outSelection )
		{
			// A null outSelection means the run is recorded as a division event. Otherwise, the
			// selection is handed back to the caller and no event is recorded.
			if( outSelection == null )
			{
				String head = "The following employees have been selected for a random test.  " +
					"Please make appropriate arrangements to have these tests conducted as soon as possible.\n\n" +
					"Date:\t{3}\nTest:\t{0}\nPool:\t{1}\nCount:\t{2}\n\n";
				// Format arguments are ordered {0} test, {1} pool, {2} count and {3} date,
				// matching the placeholders in head.
				StringBuilder sb = new StringBuilder(string.Format(head, inTestType, inPool, sel.Count, DateTime.Today.ToShortDateString()));
				foreach( EmpData data in sel )
					sb.AppendLine(string.Format("{0}   {1}, {2}", data.EmployeeID, data.LastName, data.FirstName));

				Employee.RecordEvent(null, inConnMgr, Employee.EEvents.eRandomTestSelection, sb.ToString(), divkey, PrimaryKey.EOwner.eDivision);
			}
			else
			{
				TestSelection selection = new TestSelection();
				selection.Pool = inPool;
				selection.Division = divkey;
				selection.Entries = new List<TestSelectionEntry>(sel.Count);
				foreach( EmpData data in sel )
				{
					TestSelectionEntry e = new TestSelectionEntry();
					e.EmployeeKey = data.Key;
					e.EmployeeID = data.EmployeeID;
					e.FirstName = data.FirstName;
					e.LastName = data.LastName;
					e.DateSelected = DateTime.Today;
					selection.Entries.Add(e);
				}
				outSelection.Add(selection);
			}
		}

		/// <summary>
		/// Using the given parameters, randomly select employees from the given list and put the selected ones in 
		/// the given array.  This function expects 'outSelected' to be empty when called, but does not check this.
		/// </summary>
		/// <param name="emps">An array of emp data in which to select from.</param>
		/// <param name="outSelected">This array is created by the caller.  As each selected employee
		/// is chosen, it is removed from 'emps' and inserted into 'outSelected.'  This function
		/// assumes that 'outSelected' is empty when the function is called, but does not check this.</param>
		/// <param name="pct">The annual percentage of employees in the given pool which
		/// should be tested.  This percent will be used, together with 'period' and 'cumSel'
		/// to compute a count.</param>
		/// <param name="cumsel">A residual that results from the count computation above.  Passed by ref
		/// because this value gets modified and will need to be used the next time this function is called.  If
		/// this function selects more than requested due residue, then this value will either be zero 
		/// (with a 'period' of eYearly) or less than zero (any other period).</param>
		/// <param name="period">The desired granularity of the test.</param>
		static private void SelectEmployees ( List<EmpData> emps, List<EmpData> outSelected, double pct, ref double cumsel, EPeriod period )
		{
			// The annual rate is scaled down to one run of the given period. 52.17857142857143 is
			// 365.25 / 7, the average number of weeks in a year. eCustom and any other value keep
			// the full annual rate.
			switch( period )
			{
			case EPeriod.eDaily:	pct /= 365.25;		break;
			case EPeriod.eWeekly:	pct /= 52.17857142857143;	break;
			case EPeriod.eMonthly:	pct /= 12;		break;
			case EPeriod.eYearly:					break;
			}

			// The fraction left over from the previous run is added back, so partial employees
			// build up across runs and are not lost to truncation.
			pct += cumsel;

			// Example: 100 eligible employees, AnnualPct 0.5, monthly. Then pct = 0.5 / 12 ≈
			// 0.041667, count = 4, selected = 0.04, and cumsel becomes ≈ 0.001667 for the next
			// run. Once the carried fraction reaches 1/100, a fifth employee is picked.
			int count = (int)(emps.Count*pct);
			double selected = (double)count / emps.Count;

			// A yearly run has no later run to carry a remainder into. Any fraction rounds the
			// count up by one, and the residual is cleared.
			if( period == EPeriod.eYearly )
			{
				if( selected<pct )	// if we didn't already select too many...
					count++;	// account for residue. It is possible that residue results in too much being selected.
				cumsel = 0;
			}
			else
				cumsel = pct - selected;

			SelectEmployees(emps, outSelected, count);
		}

		/// <summary>
		/// Using the given count, randomly select employees from the given list and put the selected ones in 
		/// the given array.  This function expects 'outSelected' to be empty when called, but does not check this.
		/// </summary>
		/// <param name="count">The number of employees to select.</param>
		/// <param name="emps">An array of emp data in which to select from.</param>
		/// <param name="outSelected">This array is created by the caller.  As each selected employee
		/// is chosen, it is removed from 'emps' and inserted into 'outSelected.'  This function
		/// assumes that 'outSelected' is empty when the function is called, but does not check this.</param>
		static private void SelectEmployees ( List<EmpData> emps, List<EmpData> outSelected, int count )
		{
			if( count == 0 )
				return;

			// If more are requested than the pool holds, everyone is selected instead of the loop
			// failing.
			if( count > emps.Count )
				count = emps.Count;

			for( int i = 0; i<count; ++i )
			{
				// The upper bound is exclusive, so the index is always valid for the shrinking
				// list.
				int ind = RandomNumberGenerator.GetInt32(emps.Count);

				EmpData emp = emps[ind];
				// Removing each pick from the pool prevents the same employee from being chosen
				// twice in one run. It also empties the caller's list by the number selected.
				emps.Remove(emp);

				outSelected.Add(emp);
			}
		}

		/// <summary>
		/// Compute the test pool name based on the fields in the given row.
		/// </summary>
		static public string ComputePoolName ( ConnMgr inConnMgr, PrimaryKey inRTKey )
		{
			return ComputePoolName(GetDataForRandomTest(inConnMgr, inRTKey));
		}
		static public string ComputePoolName ( DataRow row )
		{
			String result = "";
			// Only the most specific location appears in the name, checked from post down to
			// division. Credentials are then appended in a fixed order. If no location name is
			// present, the result starts with a space or is empty.
			if( !row.IsNull("PostName") )
				result = string.Format("Post: {0}", row["PostName"]);
			else if( !row.IsNull("SiteName") )
				result = string.Format("Site: {0}", row["SiteName"]);
			else if( !row.IsNull("ContractName") )
				result = string.Format("Contract: {0}", row["ContractName"]);
			else if( !row.IsNull("ClientName") )
				result = string.Format("Client: {0}", row["ClientName"]);
			else if( !row.IsNull("DivName") )
				result = string.Format("Division: {0}", row["DivName"]);

			if( !row.IsNull("AuthName") ) result += string.Format(" Auth: {0}", row["AuthName"]);
			if( !row.IsNull("LicName") ) result += string.Format(" License: {0}", row["LicName"]);
			if( !row.IsNull("SkillName") ) result += string.Format(" Skill: {0}", row["SkillName"]);

			return result;
		}

		/// <summary>
		/// Using the given testrandtypes row (specified by 'inRTKey'), create a list of all
		/// employees that are eligable.
		/// </summary>
		/// <param name="inRTKey">The testrandtypes row to use.</param>
		static public bool GetEmployees ( ConnMgr inConnMgr, List<EmpData> outEmps, PrimaryKey inRTKey,
			DateTime? inStartDate = null, DateTime? inEndDate = null )
		{
			DataRow data = GetDataForRandomTest(inConnMgr, inRTKey);
			if( data == null )
				return false;

			GetEmployees(inConnMgr, outEmps, data, inStartDate, inEndDate);
			return true;
		}

		static private void GetEmployees ( ConnMgr inConnMgr, List<EmpData> outEmps, DataRow row, DateTime? inStartDate = null, DateTime? inEndDate = null )
		{
			// Each key is null when its column is NULL. The most specific non-null level among
			// post, site, contract, client and division decides the pool.
			PrimaryKey divKey = row.IsNull("FK_Divisions") ? null : new PrimaryKey(row, "FK_Divisions");
			PrimaryKey clientKey = row.IsNull("FK_Clients") ? null : new PrimaryKey(row, "FK_Clients");
			PrimaryKey contractKey = row.IsNull("FK_Contracts") ? null : new PrimaryKey(row, "FK_Contracts");
			PrimaryKey siteKey = row.IsNull("FK_Sites") ? null : new PrimaryKey(row, "FK_Sites");
			PrimaryKey postKey = row.IsNull("FK_Posts") ? null : new PrimaryKey(row, "FK_Posts");
			PrimaryKey authKey = row.IsNull("FK_AuthTypes") ? null : new PrimaryKey(row, "FK_AuthTypes");
			PrimaryKey licKey = row.IsNull("FK_LicenseTypes") ? null : new PrimaryKey(row, "FK_LicenseTypes");
			PrimaryKey skillKey = row.IsNull("FK_SkillTypes") ? null : new PrimaryKey(row, "FK_SkillTypes");
			// The configured period is used only when either date is missing. Supplying both dates
			// switches to eCustom, which keeps the caller's end date unchanged in the switch
			// below.
			EPeriod period = (inStartDate == null || inEndDate == null) ? (EPeriod)(byte)row["Period"] : EPeriod.eCustom;

			// By default, the window starts tomorrow and spans one period. Example: weekly run on
			// the 10th gives a window from the 11th to the 18th, with an exclusive end.
			DateTime? startDate = (inStartDate == null) ? DateTime.Today.AddDays(1) : inStartDate.Value;
			DateTime? endDate = (inEndDate == null) ? startDate : inEndDate.Value;
			switch( period )
			{
			case EPeriod.eDaily: endDate = startDate.Value.AddDays(1); break;
			case EPeriod.eWeekly: endDate = startDate.Value.AddDays(7); break;
			case EPeriod.eMonthly: endDate = startDate.Value.AddMonths(1); break;
			case EPeriod.eYearly: endDate = startDate.Value.AddYears(1); break;
			}

			// Without a division, no employees are returned. Callers see an empty list, and
			// RunRandomSelector then returns false.
			if( divKey == null ) // division key is in every level, so it is the minimum requirement
				return;

			bool postUsed = false;
			bool siteUsed = false;
			bool contractUsed = false;
			bool clientUsed = false;
			bool divUsed = false;
			bool dateUsed = false;
			bool authUsed = false;
			bool licUsed = false;
			bool skillUsed = false;

			//IMPORTANT:  When using these outer joins, we are allowed to have just ONE on the right-hand-
			//	side of a comparison operator, followed by NULL?!?!  Bla.

			String where = "employees.Classification=@Classification AND employees.Status<=@Status AND titles.CanSchedule=@CanSchedule AND ";

			String from = " LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index";
			if( postKey != null )
			{
				from += " LEFT JOIN sch_actualshifts ON employees.PK_Index=sch_actualshifts.FK_Employees LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index";
				where += "((sch_shifts.FK_Posts=@FK_Posts AND sch_actualshifts.ScheduledStart>=@Start AND sch_actualshifts.ScheduledEnd<@End)";
				postUsed = true;
				dateUsed = true;

				from += " LEFT JOIN sch_permassignments ON employees.PK_Index=sch_permassignments.FK_Employees LEFT JOIN sch_shifts AS PAShift ON sch_permassignments.FK_Shifts=PAShift.PK_Index";
				where += " OR (PAShift.FK_Posts=@FK_Posts))";
			}
			else if( siteKey != null )
			{
				from += " LEFT JOIN sch_actualshifts ON employees.PK_Index=sch_actualshifts.FK_Employees LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index";
				where += "((posts.FK_Sites=@FK_Sites AND sch_actualshifts.ScheduledStart>=@Start AND sch_actualshifts.ScheduledEnd<@End)";
				siteUsed = true;
				dateUsed = true;

				from += " LEFT JOIN sch_permassignments ON employees.PK_Index=sch_permassignments.FK_Employees LEFT JOIN sch_shifts AS PAShift ON sch_permassignments.FK_Shifts=PAShift.PK_Index LEFT JOIN posts AS PAPost ON PAShift.FK_Posts=PAPost.PK_Index";
				where += " OR (PAPost.FK_Sites=@FK_Sites))";
			}
			else if( contractKey != null )
			{
				from += " LEFT JOIN sch_actualshifts ON employees.PK_Index=sch_actualshifts.FK_Employees LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index";
				where += "((sites.FK_Contracts=@FK_Contracts AND sch_actualshifts.ScheduledStart>=@Start AND sch_actualshifts.ScheduledEnd<@End)";
				contractUsed = true;
				dateUsed = true;

				from += " LEFT JOIN sch_permassignments ON employees.PK_Index=sch_permassignments.FK_Employees LEFT JOIN sch_shifts AS PAShift ON sch_permassignments.FK_Shifts=PAShift.PK_Index LEFT JOIN posts AS PAPost ON PAShift.FK_Posts=PAPost.PK_Index LEFT JOIN sites AS PASite ON PAPost.FK_Sites=PASite.PK_Index";
				where += " OR (PASite.FK_Contracts=@FK_Contracts))";
			}
			else if( clientKey != null )
			{
				from += " LEFT JOIN sch_actualshifts ON employees.PK_Index=sch_actualshifts.FK_Employees LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index";
				where += "((contracts.FK_Clients=@FK_Clients AND sch_actualshifts.ScheduledStart>=@Start AND sch_actualshifts.ScheduledEnd<@End)";
				clientUsed = true;
				dateUsed = true;

				from += " LEFT JOIN sch_permassignments ON employees.PK_Index=sch_permassignments.FK_Employees LEFT JOIN sch_shifts AS PAShift ON sch_permassignments.FK_Shifts=PAShift.PK_Index LEFT JOIN posts AS PAPost ON PAShift.FK_Posts=PAPost.PK_Index LEFT JOIN sites AS PASite ON PAPost.FK_Sites=PASite.PK_Index LEFT JOIN contracts AS PAContract ON PASite.FK_Contracts=PAContract.PK_Index";
				where += " OR (PAContract.FK_Clients=@FK_Clients))";
			}
			else if( divKey != null )
			{
				//if employee has an alternate division set, it must be selected for the random test appt that the alt div appears on.
				from += " LEFT JOIN altdivisions ON altdivisions.FK_Employees=employees.PK_Index";
				where += "(employees.FK_Divisions=@FK_Divisions OR altdivisions.FK_Divisions=@FK_Divisions)";
				divUsed = true;
			}
			else
				return;

			// Credential filters are ANDed on top of the location filter. When several are set, an
			// employee must hold all of them.
			if( authKey != null )
			{
				from += " LEFT JOIN authorizations ON authorizations.FK_Employees=employees.PK_Index";
				where += " AND (authorizations.FK_AuthTypes=@FK_AuthTypes AND authorizations.Permission=@AuthPerm)";
				authUsed = true;
			}
			if( licKey != null )
			{
				from += " LEFT JOIN licenses ON licenses.FK_Employees=employees.PK_Index";
				where += " AND licenses.FK_LicenseTypes=@FK_LicenseTypes";
				licUsed = true;
			}
			if( skillKey != null )
			{
				from += " LEFT JOIN skills ON skills.FK_Employees=employees.PK_Index";
				where += " AND skills.FK_SkillTypes=@FK_SkillTypes";
				skillUsed = true;
			}

			// DISTINCT is needed because the shift, assignment and credential joins can return one
			// row per shift or credential for the same employee.
			String query = "SELECT DISTINCT employees.PK_Index, employees.FirstName, employees.LastName, employees.EmployeeID FROM employees" + from + " WHERE " + where;
			Query q = new Query(inConnMgr, query, "employees");

			q.AddInputParameter("@CanSchedule", true);
			q.AddInputParameter("@Classification", (int)Employee.EClassification.eEmployee);
			q.AddInputParameter("@Status", (int)Employee.EStatus.eActive);
			if( dateUsed )
			{
				q.AddInputParameter("@Start", startDate);
				q.AddInputParameter("@End", endDate);
			}
			if( postUsed )
				q.AddInputParameter("@FK_Posts", postKey);
			if( siteUsed )
				q.AddInputParameter("@FK_Sites", siteKey);
			if( contractUsed )
				q.AddInputParameter("@FK_Contracts", contractKey);
			if( clientUsed )
				q.AddInputParameter("@FK_Clients", clientKey);
			if( divUsed )
				q.AddInputParameter("@FK_Divisions", divKey);
			if( authUsed )
			{
				q.AddInputParameter("@FK_AuthTypes", authKey);
				// This value must match exactly; the comparison is equality, not a minimum.
				q.AddInputParameter("@AuthPerm", (int)Authorizations.EPermission.eGranted);	// must be at least audit
			}
			if( licUsed )
				q.AddInputParameter("@FK_LicenseTypes", licKey);
			if( skillUsed )
				q.AddInputParameter("@FK_SkillTypes", skillKey);

			DataTable t = q.Run();
			q.Close();

			foreach( DataRow empRow in t.Rows )
				outEmps.Add(new EmpData(empRow));
		}

		/// <summary>
		/// Will determine if it's time to automatically run test selection algorithms
		/// based on the values in the database.
		/// </summary>
		static public bool TimeToRunAutoTests ( ConnMgr inConnMgr )
		{
			// NextDate is compared with today at midnight, so a row becomes due at the start of
			// its scheduled day.
			String query = "SELECT PK_Index FROM testrandtypes WHERE AutoRun=@AutoRun AND NextDate<=@Now";
			Query q = new Query(inConnMgr, query, "testrandtypes");
			q.AddInputParameter("@AutoRun", true);
			q.AddInputParameter("@Now", DateTime.Today);
			DataTable t = q.Run();
			q.Close();

			return t.Rows.Count > 0;
		}

		// run all automatic tests
		static public void RunAutoRandomSelector (ConnMgr inConnMgr, List<TestSelection> outSelection)
		{
			String query = "SELECT PK_Index FROM testrandtypes WHERE AutoRun=@AutoRun AND NextDate<=@Now";
			Query q = new Query(inConnMgr, query, "testrandtypes");
			q.AddInputParameter("@AutoRun", true);
			q.AddInputParameter("@Now", DateTime.Today);
			DataTable t = q.Run();
			q.Close();

			foreach( DataRow row in t.Rows )
			{
				// Each due row runs independently. All results accumulate in the same
				// outSelection.
				PrimaryKey key = new PrimaryKey(row);
				RunRandomSelector(inConnMgr, key, null, outSelection);
			}
		}

		// Scenario:  employee was randomly selected on 12/1, but a drug test was administered on 12/20.
		// this function will cause the employee to be removed from the pool and will insert a record in
		// the test history.
		static public void ProcessTestResult (ConnMgr inConnMgr, Employee.EEvents inEvent , PrimaryKey inEmpKey, PrimaryKey inTestKey)
		{
			// It seems incorrect to use the testrandtypes.PK_Index here more than once; however, we must make sure
			// that we look for randtest event-history records as we only want these removed from the randtest pool.
			// We don't necessarily want a post accident test removed from the random pool, for example.
			String query
				= "SELECT empgroupmems.PK_Index, testrandtypes.PK_Index AS TestRandType,testresults.TestDate FROM empgroupmems INNER JOIN testrandtypes ON testrandtypes.FK_Groups=empgroupmems.FK_Groups INNER JOIN testresults ON testresults.FK_TestTypes=testrandtypes.FK_TestTypes WHERE empgroupmems.FK_Employees=@FK_Employees AND testresults.FK_TestSeries=@TestSeries";
			Query q = new Query(inConnMgr, query, "empgroupmems");
			q.AddInputParameter("@FK_Employees", inEmpKey);
			q.AddInputParameter("@TestSeries", inTestKey);
			DataTable t = q.Run();
			q.Close();

			if( t.Rows.Count == 0 )
				return;

			// One employee can sit in several groups tied to the same test type. Each membership
			// is removed, and a history row is written per testrandtypes.
			foreach( DataRow row in t.Rows )
			{
				PrimaryKey memKey = new PrimaryKey(row);
				Groups.RemoveGroupMem(inConnMgr, memKey);
				// When the external test fulfills the selection, record the event in the history
				// with a reason of random.
				RecordTestHistory(inConnMgr, inEmpKey, inTestKey, EReasons.eRandom, (DateTime)row["TestDate"], new PrimaryKey(row["TestRandType"]));
			}
		}

		static public void RecordTestHistory ( ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inTestSeriesKey, EReasons inReason, DateTime inTestDate, PrimaryKey inTestRandTypes )
		{
			// the same test series/testrandtypes pairing is stored only once, so an existing row is updated.
			String query = "SELECT PK_Index FROM testhistory WHERE FK_TestSeries=@FK_TestSeries AND FK_TestRandTypes=@FK_TestRandTypes";
			Query q = new Query(inConnMgr, query, "testhistory");
			q.AddInputParameter("@FK_TestSeries", inTestSeriesKey);
			q.AddInputParameter("@FK_TestRandTypes", inTestRandTypes);
			DataTable t = q.Run();
			q.Close();

			PrimaryKey existingKey = null;
			if( t.Rows.Count != 0 )
				existingKey = new PrimaryKey(t.Rows[0]);

			// The row is matched on test series and testrandtypes only. A repeat call overwrites
			// the employee, date and reason rather than adding a row.
			query = (existingKey == null) ? "INSERT " : "UPDATE ";
			query += "testhistory SET FK_TestSeries=@FK_TestSeries, FK_TestRandTypes=@FK_TestRandTypes,"
				+ "FK_Employees=@FK_Employees, TestDate=@TestDate, Reason=@Reason";
			if( existingKey != null ) query += " WHERE " + PrimaryKey.WhereClause;

			NonQuery nq = new NonQuery(inConnMgr, query);
			if( existingKey != null ) existingKey.AddWhereParms(nq);
			nq.AddInputParameter("@FK_TestSeries", inTestSeriesKey);
			nq.AddInputParameter("@FK_TestRandTypes", inTestRandTypes);
			nq.AddInputParameter("@FK_Employees", inEmployeeKey);
			nq.AddInputParameter("@TestDate", inTestDate);
			nq.AddInputParameter("@Reason", (int)inReason);
			nq.Run();
			nq.Close();
		}
	}
}
