/*
 * Builds printable schedule and personnel reports for employees. The schedule part expands an
 * employee's recurring weekly assignments into dated shift entries, from today on. Each entry
 * carries supervisor phone lines, a site address and any overlapping leave status. Days already in
 * the caller's list, or already holding an actual shift, are skipped. The print methods run one or
 * two parameterized queries through a Query object, sometimes after dialogs choose a receivable,
 * divisions or a date range, then pass the resulting DataTable to a ReportProxy to display or
 * print. A single Query object is reset and reused for follow-up statements within each method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Data;
using HQ.Reports;
using NodaTime.Extensions;
using HQ.Data_Access;
using System.Collections;

namespace HQ
{
	public partial class Employee : IDisposable
	{
		#region Schedules

		/// <summary>
		/// Appends one SPrintShiftData to shifts for each day in the range on which a permanent
		/// assignment applies. Entries already in the list act as blockers: a generated day is
		/// dropped if any entry has exactly the same Start.
		/// </summary>
		private static void LoadPermanentSchedules(
			ConnMgr inConnMgr,
			List<SPrintShiftData> shifts,
			PrimaryKey inEmployeeKey,
			DateTime inStart, DateTime inEnd)
		{
			// A range that ends before today yields nothing, so only today and later are ever
			// generated.
			if (inEnd < DateTime.Today)
				return;

			DateTime start = inStart;
			// Clamps the query start to today; for example, a request for the 1st to the 31st made
			// on the 10th is queried from the 10th to the 31st.
			if (inStart < DateTime.Today)
				start = DateTime.Today;

			// Checks the caller's original bounds, not the clamped start, and only in debug
			// builds.
			Debug.Assert(inStart <= inEnd);
			// Selects every permanent assignment of the employee whose date span overlaps the
			// clamped range; a NULL EndDate counts as open-ended. Each row also carries the active
			// dates of its shift, post, site and contract. HasLeaves counts the employee's leaves
			// lying wholly inside the range, so it is the same on every row.
			string sql =
				"SELECT sch_permassignments.PK_Index, sch_permassignments.StartDate, sch_permassignments.EndDate," +
				"sch_permassignments.StartTime, sch_permassignments.EndTime, sch_permassignments.DOW," +
				"sch_assignments.PK_Index AS AssignmentKey," +
				"employees.FirstName, employees.LastName, sch_assignments.Name AS Assignment," +
				"sch_shifts.Name AS Shift, sch_shifts.PK_Index AS ShiftKey, sch_shifts.StartTime AS SchStartTime, sch_shifts.EndTime AS SchEndTime," +
				"sch_shifts.StartDate AS ShiftStart, sch_shifts.EndDate AS ShiftEnd," +
				"posts.Name AS Post, posts.PK_Index AS PostKey," +
				"posts.StartDate AS PostStart, posts.EndDate AS PostEnd, posts.StartTime AS PostSTime, posts.EndTime AS PostETime," +
				"sites.Name AS Site, sites.PK_Index AS SiteKey," +
				"sites.StartDate_ AS SiteStart, sites.EndDate_ AS SiteEnd," +
				"contracts.Name AS Contract, contracts.PK_Index AS ContractKey, contracts.Descr AS ContractComments," +
				"contracts.StartDate AS ContractStart, contracts.EndDate AS ContractEnd," +
				"clients.Name AS Client, clients.PK_Index AS ClientKey, clients.FK_Divisions AS DivisionKey, clients.Comments AS ClientComments," +
				"sch_assignments.Comments AS AssignmentComments, sch_assignments.Uniform AS AssignmentUniform," +
				"sch_shifts.Comment AS ShiftComments, sch_shifts.Uniform AS ShiftUniform," +
				"posts.Comments AS PostComments, posts.Location AS PostLocation, posts.PIN AS PostPIN," +
				"sites.Comments AS SiteComments, sites.PIN AS SitePIN," +
				"(SELECT COUNT(*) FROM leaves WHERE leaves.FK_Employees=employees.PK_Index AND StartDate>=@StartDate AND EndDate<=@EndDate) AS HasLeaves " +
				"FROM sch_permassignments " +
				"INNER JOIN employees ON sch_permassignments.FK_Employees=employees.PK_Index " +
				"LEFT JOIN sch_assignments ON sch_permassignments.FK_Assignments=sch_assignments.PK_Index " +
				"INNER JOIN sch_shifts ON sch_permassignments.FK_Shifts=sch_shifts.PK_Index " +
				"INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
				"INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
				"INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
				"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
				"WHERE sch_permassignments.FK_Employees=@Key" +
				"    AND sch_permassignments.StartDate<=@EndDate" +
				"    AND (sch_permassignments.EndDate IS NULL OR sch_permassignments.EndDate>=@StartDate)"; ;

			Query query = new Query(inConnMgr, sql, "sch_permassignments", false);
			query.AddInputParameter("@Key", inEmployeeKey);
			query.AddInputParameter("@StartDate", start);
			query.AddInputParameter("@EndDate", inEnd);
			DataTable dt = query.Run();

			DataTable leaves = null;
			// HasLeaves is read only from the first row, since every row belongs to the same
			// employee. With no rows, the leaves query is skipped.
			if (dt.Rows.Count > 0 && Query.ExtractBool(dt.Rows[0], "HasLeaves", false))
			{
				// Leaves are fetched once here and matched against each generated shift below.
				sql = "SELECT * FROM leaves WHERE FK_Employees=@FK_Employees AND StartDate>=@StartDate AND EndDate<=@EndDate";
				// Reset swaps in new SQL, so the three parameters have to be added again.
				query.Reset(sql);
				query.AddInputParameter("@FK_Employees", inEmployeeKey);
				query.AddInputParameter("@StartDate", start);
				query.AddInputParameter("@EndDate", inEnd);
				leaves = query.Run();
			}

			foreach (DataRow row in dt.Rows)
			{
				// The loop's first candidate start is the assignment start date, clamped to the
				// range start, plus the assignment's own StartTime or else the shift's default
				// start time.
				DateTime rst = (DateTime)row["StartDate"];
				if (rst < start)
					rst = start;

				if (!row.IsNull("StartTime"))
					rst = rst.Add((TimeSpan)row["StartTime"]); // StartTime is a TimeSpan
				else
					rst = rst.Add((TimeSpan)row["SchStartTime"]);

				// The loop bound is the assignment end date (or inEnd when open), capped at inEnd,
				// plus the end time. Example: 08:00–17:00 ending on the 31st gives a bound of the
				// 31st 17:00, and the 31st 08:00 is still generated. An overnight 22:00–06:00
				// shift gives a bound of the 31st 06:00, so the 31st 22:00 is not generated.
				DateTime ret = row.IsNull("EndDate") ? inEnd : (DateTime)row["EndDate"];
				if (ret > inEnd)
					ret = inEnd;

				if (!row.IsNull("EndTime"))
					ret = ret.Add((TimeSpan)row["EndTime"]); // EndTime is a TimeSpan
				else
					ret = ret.Add((TimeSpan)row["SchEndTime"]);

				// DOW is stored as an int and is tested against each candidate day's weekday
				// through Shift.Includes.
				Shift.EDOW shiftDOW = (Shift.EDOW)(int)row["DOW"];

				// A missing start or end becomes MinValue or MaxValue so it never narrows the
				// window below.
				DateTime shiftStart = row.IsNull("ShiftStart") ? DateTime.MinValue : (DateTime)row["ShiftStart"];
				DateTime shiftEnd = row.IsNull("ShiftEnd") ? DateTime.MaxValue : (DateTime)row["ShiftEnd"];

				DateTime postStart = row.IsNull("PostStart") ? DateTime.MinValue : (DateTime)row["PostStart"];
				DateTime postEnd = row.IsNull("PostEnd") ? DateTime.MaxValue : (DateTime)row["PostEnd"];

				DateTime siteStart = row.IsNull("SiteStart") ? DateTime.MinValue : (DateTime)row["SiteStart"];
				DateTime siteEnd = row.IsNull("SiteEnd") ? DateTime.MaxValue : (DateTime)row["SiteEnd"];

				DateTime contractStart = row.IsNull("ContractStart") ? DateTime.MinValue : (DateTime)row["ContractStart"];
				DateTime contractEnd;
				if (!row.IsNull("ContractEnd"))
				{
					contractEnd = (DateTime)row["ContractEnd"];
					// Moves the contract end to 23:59 of its last day. Example: a ContractEnd of
					// Mar 31 00:00 becomes Mar 31 23:59, so a shift starting that evening still
					// passes the st > max test.
					contractEnd = contractEnd.AddDays(1.0); // EndDates only have date (time is set to 0)
					contractEnd = contractEnd.AddMinutes(-1.0);
				}
				else
					contractEnd = DateTime.MaxValue;

				// max is the earliest end and min the latest start of shift, post, site and
				// contract, so a day is kept only while all four are active.
				DateTime max = new DateTime[] { shiftEnd, postEnd, siteEnd, contractEnd }.Min();
				DateTime min = new DateTime[] { shiftStart, postStart, siteStart, contractStart }.Max();

				// Steps one calendar day at a time while keeping rst's time of day, so st is each
				// candidate shift start.
				for (DateTime st = rst; st < ret; st = st.AddDays(1.0))
				{
					bool cont = false;
					if (!Shift.Includes(shiftDOW, st.DayOfWeek))
						cont = true;
					if (st > max)
						cont = true;
					// The comparison is strict: a candidate starting exactly at min is skipped as
					// well.
					if (st <= min)
						cont = true;

					if (cont)
						continue;

					// Any entry already in shifts with this exact start suppresses the generated
					// one, whatever put it there.
					bool dupOrTimeoff = false;
					foreach (SPrintShiftData sd in shifts)
					{
						if (sd.Start == st)
						{
							dupOrTimeoff = true;
							break;
						}
					}

					if (dupOrTimeoff)
						continue;

					// One query per candidate day: if an actual shift already exists for this
					// assignment on that calendar date, the permanent schedule yields to it.
					// DATE() makes the match ignore the time of day.
					sql = "SELECT * FROM sch_actualshifts WHERE FK_Assignments=@FK_Assignments AND DATE(ScheduledStart)=DATE(@ScheduledStart)";
					query.Reset(sql);
					query.AddInputParameter("@FK_Assignments", row["AssignmentKey"]);
					query.AddInputParameter("@ScheduledStart", st.Date);
					DataTable dtTemp = query.Run();
					if (dtTemp.Rows.Count > 0)
						continue;

					// Rebuilds begin and end from the day's date so both times sit on the same
					// base date before the overnight check.
					DateTime begin = st.Date;
					DateTime end = begin;
					if (!row.IsNull("StartTime"))
						begin = begin.Add((TimeSpan)row["StartTime"]); // StartTime is a TimeSpan
					else
						begin = begin.Add((TimeSpan)row["SchStartTime"]);
					if (!row.IsNull("EndTime"))
						end = end.Add((TimeSpan)row["EndTime"]); // EndTime is a TimeSpan
					else
						end = end.Add((TimeSpan)row["SchEndTime"]);

					// Does it cross days?
					if (end <= begin)
						end = end.AddDays(1.0);

					PrimaryKey key2 = new PrimaryKey(row, "ShiftKey");
					// Supervisors are looked up for this shift at this start time. The loop keeps
					// only those who are not the employee, are not zero-weight management, rank no
					// higher than post level and have a phone number.
					List<Supervisor> supers = GetSupervisorsForShift(inConnMgr, key2, begin);
					StringBuilder comments = new StringBuilder();
					foreach (Supervisor super in supers)
					{
						if (super.EmployeeKey == inEmployeeKey)
							continue;

						if (super.Type == Supervisor.EType.eManagement && super.EEOWeight == 0)
							continue;

						// This relies on the EType ordering: anything after ePost is
						// omitted.
						if (super.Type > Supervisor.EType.ePost)
							continue; // don't list supervisors higher than this

						if (String.IsNullOrEmpty(super.PhoneNumber))
							continue;

						// Each kept supervisor adds a tab-indented name and formatted phone line
						// to the shift's Supervisors text.
						SPrintShiftData.AddComment(comments, "\t" + super.Name + " " + PhoneNumFilter.Format(super.PhoneNumber));
					}

					SPrintShiftData shift = new SPrintShiftData();
					// Generated entries are marked as assigned, because they come from the
					// permanent schedule rather than from an actual shift record.
					shift.Status = ActualShift.EStatus.eAssigned;
					shift.AssignmentKey = new PrimaryKey(row, "AssignmentKey");
					shift.Start = begin;
					shift.End = end;
					shift.ShiftName = row["Shift"] as string;
					shift.PostName = row["Post"] as string;
					shift.SiteName = row["Site"] as string;
					shift.AssignmentComments = row["AssignmentComments"] as string;
					shift.AssignmentName = row["Assignment"] as string;
					shift.AssignmentUniforms = row["AssignmentUniform"] as string;
					shift.ClientComments = row["ClientComments"] as string;
					shift.ClientName = row["Client"] as string;
					shift.ContractComments = row["ContractComments"] as string;
					shift.ContractName = row["Contract"] as string;
					shift.PostComments = row["PostComments"] as string;
					shift.PostLocation = row["PostLocation"] as string;
					shift.ShiftComments = row["ShiftComments"] as string;
					shift.ShiftUniforms = row["ShiftUniform"] as string;
					shift.SiteComments = row["SiteComments"] as string;
					shift.SitePIN = row["SitePIN"] as string;
					shift.PostPIN = row["PostPIN"] as string;
					shift.Supervisors = comments.ToString();

					// The entry is listed before SetupAddress fills in its site address; the
					// shared query object is passed along for that lookup.
					shifts.Add(shift);

					SetupAddress(shift, row["SiteKey"], query);

					// Every leave that overlaps the shift by date sets LeaveStatus, so when
					// several overlap, the last one in the table decides. Other statuses leave the
					// field unchanged.
					if (leaves != null && leaves.Rows.Count > 0)
					{
						foreach (DataRow leaveRow in leaves.Rows)
						{
							DateTime leaveStart = (DateTime)leaveRow["StartDate"];
							DateTime? leaveEnd = leaveRow.IsNull("EndDate") ? null : (DateTime?)leaveRow["EndDate"];
							// Overlap is tested on dates only: a leave starting after the shift's
							// end date, or ending before its start date, is ignored. A NULL leave
							// end is treated as open-ended.
							if (leaveStart > shift.End.Date)
								continue;
							if (leaveEnd != null && leaveEnd < shift.Start.Date)
								continue;

							Leave.EStatus leaveStatus = (Leave.EStatus)(int)leaveRow["Status"];
							switch (leaveStatus)
							{
							case Leave.EStatus.eNew:
							case Leave.EStatus.eApproved:
								shift.LeaveStatus = EmployeeLocalization.b_ASSchLeaveMsg;
								break;
							case Leave.EStatus.eComplete:
								shift.LeaveStatus = EmployeeLocalization.b_ASSchOnLeave;
								break;
							case Leave.EStatus.eCancelled:
								shift.LeaveStatus = EmployeeLocalization.b_ASSchLeaveCancelled;
								break;
							}
						}
					}
				}
			}

			// Closed only here, after every reuse inside the loops.
			query.Close();
		}

		#endregion

		/// <summary>
		/// Shows the applicant's acknowledgment form (name, employee ID, application date) for
		/// printing and signing; ReviewApp's Acknowledgment button.
		/// </summary>
		public static void PrintApplicantAcknowledgment(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			// The key condition comes from PrimaryKey.WhereClause, and AddWhereParms binds its
			// values.
			string sql = "SELECT FirstName, MiddleName, LastName, Suffix, EmployeeID, AppDate FROM employees WHERE " + PrimaryKey.WhereClause;
			Query query = new Query(inConnMgr, sql, "employees", false);
			inEmployeeKey.AddWhereParms(query);
			DataTable dt = query.Run();
			query.Close();

			// The report is shown and then closed and disposed within this call.
			ReportProxy rp = new ReportProxy("HQ.Reports.ApplicantAcknowledgment", dt, inConnMgr, true, null, null);
			rp.DisplayReport("Applicant Acknowledgment");
			rp.Close();
			rp.Dispose();
		}

		#region Counseling Statement

		/// <summary>
		/// Loads one counseling statement with the employee's name and ID. It adds the statement's
		/// offense descriptions as the Offenses subreport, then prints to the configured printer or
		/// shows the report on screen.
		/// </summary>
		public static void PrintCounselingStatement(ConnMgr inConnMgr, PrimaryKey inCounselStmtKey, bool inToPrinter)
		{
			string sql;
			Query query;

			// ELT is 1-based while the stored action codes start at 0, hence the + 1: FieldAction
			// 0 maps to 'Warning' and AdminAction 4 to 'Discharge'. A code beyond the listed texts
			// yields NULL.
			sql = "SELECT " +
				  "Narrative," +
				  "Statement," +
				  "Remarks," +
				  "Summary," +
				  "IncidentDate," +
				  "Closed," +
				  "Supervisor," +
				  "EmpAgrees," +
				  "Administrator," +
				  "ReferredTo," +
				  "Served," +
				  "FieldActionDate," +
				  "AdminActionDate," +
				  "Appointment," +
				  "ReportDate," +
				  "OtherOffense, " +
				  "employees.FirstName as EmpFirstName," +
				  "employees.LastName as EmpLastName," +
				  "employees.EmployeeID as EmpEmployeeID, " +
				  "ELT(counselstmts.FieldAction + 1, 'Warning', 'Relieved of Duty', 'Other (see summary)') as FieldAction, " +
				  "ELT(counselstmts.AdminAction + 1, 'Return to Duty', 'Probation', 'Written Reprimand', 'Suspension', 'Discharge', 'Other (see above)') as AdminAction " +
				  "FROM counselstmts " +
				  "LEFT JOIN employees ON counselstmts.FK_Employees=employees.PK_Index " +
				  "WHERE counselstmts." + PrimaryKey.WhereClause;

			query = new Query(inConnMgr, sql, "counselstmts", false);
			inCounselStmtKey.AddWhereParms(query);
			DataTable dt = query.Run();
			query.Close();

			ReportProxy rp = new ReportProxy("HQ.Reports.CounselStmt", dt, inConnMgr, true, null, null);

			sql = "SELECT offenses.Descr FROM counseloffenses LEFT JOIN offenses ON counseloffenses.FK_Offenses=offenses.PK_Index WHERE counseloffenses.FK_CounselStmts=@FK_CounselStmts";

			query = new Query(inConnMgr, sql, "counseloffenses", false);
			// The same statement key is bound under the @FK_CounselStmts name used by the offenses
			// query.
			inCounselStmtKey.AddWhereParms(query, "@FK_CounselStmts");
			DataTable offensesDataTable = query.Run();
			query.Close();

			rp.OpenSubreport("Offenses", offensesDataTable);

			if (inToPrinter)
			{
				Printer p = Printer.GetPrinter("CounselingStatement", EmployeeLocalization.s_CSPrinter);
				// When no printer is found, or preparation returns null, the method returns
				// without printing or showing the report.
				if (p == null)
					return;
				p = p.PrepareToPrint("CounselingStatement", EmployeeLocalization.s_CounselingStmt, EmployeeLocalization.s_CounselingStmt);
				if (p == null)
					return;
				p.SetupReport(rp);
				rp.PrintToPrinter(1, true, 1, 1);
			}
			else
				rp.DisplayReport(EmployeeLocalization.s_CounselingStmt);

			rp.Close();
			rp.Dispose();
		}

		#endregion

		public static void PrintEthnicDiversityReport(ConnMgr inConnMgr)
		{
			// Opens the options dialog modally; any report work happens from that dialog.
			new EthnicDiversityReportOptions(inConnMgr).ShowDialog();
		}

		/// <summary>
		/// Counts employees in the chosen divisions whose Status is below eActive's value and whose
		/// Classification is employee. The counts are grouped by title, race and gender and shown
		/// in the ethnic diversity layout.
		/// </summary>
		public static void PrintRankReport(ConnMgr inConnMgr)
		{
			ArrayList divs = null;

			SelectDivision selDiv = new SelectDivision(inConnMgr, PrimaryKey.EOwner.eUser, null, false);
			if (selDiv.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
				return;

			string sql = "SELECT COUNT(*) as Count, Gender, ranks.Descr as `Rank`, race.Descr as Race FROM employees LEFT JOIN ranks ON ranks.PK_Index=employees.FK_Ranks LEFT JOIN race ON race.PK_Index=employees.Race WHERE Status<@Status AND Classification=@Classification";

			if (!selDiv.AllDivisions)
			{
				divs = selDiv.SelectedDivisions;
				// An empty selection, outside the all-divisions case, ends the method with no
				// report.
				if (divs.Count == 0)
					return;

				// Builds an OR chain with numbered parameters. Example: two divisions give " AND
				// (FK_Divisions=@FK_Divisions0 OR FK_Divisions=@FK_Divisions1)".
				for (int i = 0; i < divs.Count; i++)
				{
					if (i == 0)
						sql += " AND (";
					else
						sql += " OR ";
					sql += "FK_Divisions=@FK_Divisions" + i;
				}

				sql += ")";
			}

			sql += " GROUP BY employees.FK_Titles, employees.Race, employees.Gender";

			Query query = new Query(inConnMgr, sql, "employees", false);
			query.AddInputParameter("@Status", (int)Employee.EStatus.eActive);
			query.AddInputParameter("@Classification", (int)Employee.EClassification.eEmployee);
			if (!selDiv.AllDivisions)
			{
				int i = 0;
				// Iterates divs in the same order as the SQL loop, so each i++ suffix binds to the
				// matching placeholder.
				foreach (PrimaryKey div in divs)
					div.AddWhereParms(query, "@FK_Divisions" + i++);
			}

			DataTable dt = query.Run();
			query.Close();

			ReportProxy rp = new ReportProxy("Reports.EthnicDiversity", dt, inConnMgr, true, null, null);

			rp.DisplayReport("Rank Report");
		}

		/// <summary>
		/// After a receivable is chosen from the non-deprecated list, lists active-status employees
		/// with an incomplete pickup for it.
		/// </summary>
		public static void PrintPickupReport(ConnMgr inConnMgr)
		{
			string sql = "SELECT PK_Index,Descr FROM receivables WHERE Deprecated=@Deprecated";
			Query query = new Query(inConnMgr, sql, "receivables", false);
			query.AddInputParameter("@Deprecated", false);
			DataTable dt = query.Run();

			PKListDialog pkl = new PKListDialog(EmployeeLocalization.s_ReceivableRptMsgTitle, EmployeeLocalization.s_ReceivableRptMsg, false);
			pkl.AddColumn("Name");
			foreach (DataRow row in dt.Rows)
			{
				string[] columns = new string[1];
				columns[0] = row["Descr"] as string;
				pkl.AddRow(row, columns);
			}

			// On cancel, the query is closed before returning so the reused object is not left
			// open.
			if (pkl.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
			{
				query.Close();
				return;
			}

			sql = "SELECT LastName, FirstName, MiddleName, EmployeeID, DOB, HireDate, TermDate FROM employees INNER JOIN pickups ON pickups.FK_Employees=employees.PK_Index WHERE FK_Receivables=@FK_Receivables AND Complete=@Complete" +
				  "   AND employees.Status<@Status AND employees.Classification=@Classification";

			query.Reset(sql);
			// pkl.Selection holds the chosen receivable and is bound directly as the key.
			query.AddInputParameter("@FK_Receivables", pkl.Selection);
			query.AddInputParameter("@Complete", false);
			query.AddInputParameter("@Status", (int)HQ.Employee.EStatus.eActive);
			query.AddInputParameter("@Classification", (int)HQ.Employee.EClassification.eEmployee);
			dt = query.Run();
			query.Close();

			ReportProxy rp = new ReportProxy("Reports.EmployeeList", dt, inConnMgr, true, null, null);

			rp.Subreports["SummaryInfo"].ReportTitle = EmployeeLocalization.s_RptReceivables;

			rp.DisplayReport(EmployeeLocalization.s_RptReceivables);
		}

		/// <summary>
		/// Prompts for a date range (defaulting to one month ago through today), a receivable and
		/// divisions. It then lists employees with received records for that receivable dated
		/// within the range.
		/// </summary>
		public static void PrintReceivedReport(ConnMgr inConnMgr)
		{
			GetTwoDates gtd = new GetTwoDates(EmployeeLocalization.s_RptReceivablesDateRequest, EmployeeLocalization.s_StartDate, DateTime.Today.AddMonths(-1), EmployeeLocalization.s_EndDate, DateTime.Today, EmployeeLocalization.s_RptReceivablesNoti);
			if (gtd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
				return;

			string sql = "SELECT PK_Index,Descr FROM receivables WHERE Deprecated=@Deprecated";
			Query query = new Query(inConnMgr, sql, "receivables", false);
			query.AddInputParameter("@Deprecated", false);
			DataTable dt = query.Run();

			PKListDialog pkl = new PKListDialog(EmployeeLocalization.s_ReceivableRptMsgTitle, EmployeeLocalization.s_RptReceivablesMsg, false);
			pkl.AddColumn("Name");
			foreach (DataRow row in dt.Rows)
			{
				string[] columns = new string[1];
				columns[0] = row["Descr"] as string;
				pkl.AddRow(row, columns);
			}

			if (pkl.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
			{
				query.Close();
				return;
			}

			SelectDivision selDiv = new SelectDivision(inConnMgr, PrimaryKey.EOwner.eUser, null, false);
			if (selDiv.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
			{
				query.Close();
				return;
			}

			ArrayList divs = selDiv.SelectedDivisions;

			// The DATE(@StartDate) and DATE(@EndDate) columns repeat the chosen range on every
			// row, so the report can show it.
			sql = "SELECT LastName, FirstName, MiddleName, EmployeeID, DOB, HireDate, TermDate, received.Date AS RecDate,DATE(@StartDate) AS StartDate, DATE(@EndDate) AS EndDate FROM employees INNER JOIN received ON received.FK_Employees=employees.PK_Index WHERE FK_Receivables=@FK_Receivables" +
				  "   AND `Date`>=@StartDate AND `Date`<=@EndDate";

			// A null selection adds no division filter; BuildList supplies the parenthesized list
			// for IN.
			if (divs != null)
				sql += " AND employees.FK_Divisions IN " + PrimaryKey.BuildList(divs); // This is a WHERE clause, but we are including the brackets ()

			query.Reset(sql);

			query.AddInputParameter("@FK_Receivables", pkl.Selection);
			query.AddInputParameter("@StartDate", gtd.Date1);
			query.AddInputParameter("@EndDate", gtd.Date2);

			dt = query.Run();
			query.Close();

			ReportProxy rp = new ReportProxy("Reports.Received", dt, inConnMgr, true, null, null);

			// The title joins the fixed text with the label of the receivable picked in the list
			// dialog.
			rp.Subreports["SummaryInfo"].ReportTitle = EmployeeLocalization.s_RptReceivablesTitle + " " + pkl.LVI.Text;
			rp.UseHeader = true;

			rp.DisplayReport(EmployeeLocalization.s_RptReceivablesTitle + " " + pkl.LVI.Text);
		}
	}

}
