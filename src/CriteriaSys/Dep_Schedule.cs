/*
 * Implements the schedule criteria test for an employee. Each instance holds one selected ETest,
 * an operator and a typed value, and Evaluate answers it from actual-shift, shift-history and
 * permanent-assignment rows. For batch runs, the static Prep scans every schedule dependency and
 * widens one shared date window to cover each test. It then stores up to three tables in PrepData
 * as Schedules, SchedulesSH and SchedulesPA, which Evaluate reads back through GetRows. SetTest
 * pairs each test with its allowed operators and a default value type, and DoSelect fills in the
 * location value through a picker dialog. The Experience test instead runs its own query on each
 * call and needs owner data passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ.CriteriaSys
{

	public class Dep_Schedule : CriteriaDeps
	{
		/// <summary>
		/// Tests are stored as a uint in Test. Because of the explicit 10 and 20, numbers between
		/// the named members cast to no named test and fall to the Unknown paths in TestString and
		/// Evaluate.
		/// </summary>
		public enum ETest
		{
			eHasFutureSchedule,
			eHasPastSchedule,
			eIsScheduledNow,
			eHasCallOffs,
			eHasLateArrivals,
			eHasEarlyDepartures,
			eHasPermanentAssignment,
			eHasSpecificCurrentAssignment = 10,
			eExperience = 20,
		}

		/// <summary>
		/// Unlike the key constructor below, no default test or operator is set here.
		/// </summary>
		public Dep_Schedule(ConnMgr inConnMgr, DataRow inRow)
			:base(inRow)
		{
			mConnMgr = inConnMgr;
			Name = "Schedule";
		}

		/// <summary>
		/// New dependencies default to the future-schedule test compared with equal.
		/// </summary>
		public Dep_Schedule(ConnMgr inConnMgr, PrimaryKey inTypesKey)
			: base(PrimaryKey.EOwner.eSchedule, inTypesKey)
		{
			mConnMgr = inConnMgr;

			SetTest(ETest.eHasFutureSchedule);
			SelectedOp = EOperations.eEqual;
			Name = "Schedule";
		}

		public void SetTest(ETest inTest)
		{
			SetTest((uint)inTest);
		}

		/// <summary>
		/// Changing the test replaces Value with a fresh default of the type Evaluate later casts
		/// it to, so the two switches must stay in step. Selecting the test already held returns
		/// early and keeps the current value. The four history tests default to a date one month
		/// ahead, e.g. from the 15th of one month to the 15th of the next. A number outside these
		/// cases leaves AllowedOps and Value as they were.
		/// </summary>
		public override void SetTest(uint inValue)
		{
			if (Test == inValue)
				return;

			Test = inValue;
			switch ((ETest)Test)
			{
				case ETest.eHasFutureSchedule:
				case ETest.eIsScheduledNow:
				case ETest.eHasPermanentAssignment:
					AllowedOps = EOperations.eEquality;
					Value = new TestValue_Bool(true);
					break;

				case ETest.eHasSpecificCurrentAssignment:
					AllowedOps = EOperations.eEquality;
					Value = new TestValue_TableRef("");
					break;

				case ETest.eExperience:
					AllowedOps = EOperations.eDateTime;
					Value = new TestValue_Period("");
					break;

				case ETest.eHasPastSchedule:
				case ETest.eHasCallOffs:
				case ETest.eHasLateArrivals:
				case ETest.eHasEarlyDepartures:
					AllowedOps = EOperations.eEqual | EOperations.eGreaterThan | EOperations.eGreaterOrEqual;
					Value = new TestValue_Date(DateTime.Today.AddMonths(1));
					break;
			}
		}

		public override string TestString(uint inTest)
		{
			return TestString((ETest)inTest);
		}

		public string TestString(ETest inTest)
		{
			switch (inTest)
			{
				case ETest.eHasFutureSchedule:
					return "Has Future Schedule";
				case ETest.eHasPastSchedule:
					return "Has Past Schedule";
				case ETest.eIsScheduledNow:
					return "Is Scheduled Now";
				case ETest.eHasCallOffs:
					return "Has Call-Offs";
				case ETest.eHasLateArrivals:
					return "Has Late Arrivals";
				case ETest.eHasEarlyDepartures:
					return "Has Early Departures";
				case ETest.eHasPermanentAssignment:
					return "Has Permanent Assignments";
				case ETest.eHasSpecificCurrentAssignment:
					return "Assigned to Specific Location";
				case ETest.eExperience:
					return "Experience";
			}
			return "Unknown";
		}

		/// <summary>
		/// Offers all nine tests in enum order.
		/// </summary>
		public override List<TestOptions> GetTestOptions()
		{
			List<TestOptions> options = new List<TestOptions>();

			Add(options, (uint)Dep_Schedule.ETest.eHasFutureSchedule);
			Add(options, (uint)Dep_Schedule.ETest.eHasPastSchedule);
			Add(options, (uint)Dep_Schedule.ETest.eIsScheduledNow);
			Add(options, (uint)Dep_Schedule.ETest.eHasCallOffs);
			Add(options, (uint)Dep_Schedule.ETest.eHasLateArrivals);
			Add(options, (uint)Dep_Schedule.ETest.eHasEarlyDepartures);
			Add(options, (uint)Dep_Schedule.ETest.eHasPermanentAssignment);
			Add(options, (uint)Dep_Schedule.ETest.eHasSpecificCurrentAssignment);
			Add(options, (uint)Dep_Schedule.ETest.eExperience);

			return options;
		}

		/// <summary>
		/// Used by Clone; all copying is left to the base constructor.
		/// </summary>
		public Dep_Schedule(Dep_Schedule inDep)
			:base(inDep)
		{}

		public override CriteriaDeps Clone()
		{
			return new Dep_Schedule(this);
		}

		/// <summary>
		/// Loads all three row lists for the employee first, using the names Prep stores them
		/// under, then answers the selected test. Most tests return at the first qualifying row and
		/// log one line either way. The extra fields and joins add the same ShiftKey through
		/// ClientKey aliases that Prep's query selects, so the location test finds those columns.
		/// </summary>
		public override bool Evaluate(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrepData inPrepData, EvalLog inLog, OwnerData inOwnerData)
		{
			string extraFields = "sch_shifts.PK_Index AS ShiftKey, posts.PK_Index AS PostKey, sites.PK_Index AS SiteKey, contracts.PK_Index AS ContractKey, contracts.FK_Clients AS ClientKey";
			string extraJoins = " INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index INNER JOIN sites ON posts.FK_Sites=sites.PK_Index INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index";
			List<DataRow> rowsSC = GetRows(inConnMgr, inPrepData, "Schedules", inEmployeeKey, null, "sch_actualshifts", extraFields, extraJoins);
			List<DataRow> rowsSCSH = GetRows(inConnMgr, inPrepData, "SchedulesSH", inEmployeeKey, null, "sch_shifthistory");
			List<DataRow> rowsPM = GetRows(inConnMgr, inPrepData, "SchedulesPA", inEmployeeKey, null, "sch_permassignments");
			bool ret;

			switch ((ETest)Test)
			{
				case ETest.eHasFutureSchedule:
					{
						// For the Bool tests, a match returns the Bool value and no match returns
						// its opposite, so a value of false selects employees without a future
						// schedule.
						TestValue_Bool semantic = (TestValue_Bool)Value;

						foreach (DataRow row in rowsSC)
						{
							ActualShift.EStatus status = (ActualShift.EStatus)(byte)row["Status"];

							// Cancelled or cleared shifts never count. Status is tested bit by
							// bit, so either flag being set excludes the row.
							if ((status & ActualShift.EStatus.eCancelled) != 0 || (status & ActualShift.EStatus.eCleared) != 0)
								continue;

							DateTime start = (DateTime)row["ScheduledStart"];
							// Any shift starting at or after midnight today counts as future,
							// including one earlier today.
							if (start >= DateTime.Today)
							{
								inLog.Test(Name, "Future Schedule", "Employee has future schedule", semantic.Value);
								return semantic.Value;
							}
						}

						inLog.Test(Name, "Future Schedule", "Employee does not have a future schedule", !semantic.Value);
						return !semantic.Value;
					}

				case ETest.eHasPastSchedule:
					{
						// Unlike the Bool tests, the result is not inverted by the value: it is
						// true only when some past shift's start passes DoCompare against the date
						// with the selected operator.
						TestValue_Date semantic = (TestValue_Date)Value;

						foreach (DataRow row in rowsSC)
						{
							ActualShift.EStatus status = (ActualShift.EStatus)(byte)row["Status"];

							if ((status & ActualShift.EStatus.eCancelled) != 0 || (status & ActualShift.EStatus.eCleared) != 0)
								continue;

							// The original start is used when present, so a shift is judged by its
							// original start time.
							DateTime start = row.IsNull("OrigStart") ? (DateTime)row["ScheduledStart"] : (DateTime)row["OrigStart"];
							// Only shifts that started before today are compared.
							if (start >= DateTime.Today)
								continue;

							ret = DoCompare(start, semantic);
							if (ret)
							{
								inLog.Test(Name, "Past Schedule", "Employee has past schedule", ret);
								return ret;
							}
						}

						inLog.Test(Name, "Past Schedule", "Employee does not have a past schedule", false);
						return false;
					}

				case ETest.eIsScheduledNow:
					{
						TestValue_Bool semantic = (TestValue_Bool)Value;

						// The window runs from today's midnight up to, but not including,
						// tomorrow's. E.g. a shift at 23:30 today counts; one at 00:00 tomorrow
						// does not.
						DateTime tomorrow = DateTime.Today;
						tomorrow = tomorrow.AddDays(1);

						foreach (DataRow row in rowsSC)
						{
							ActualShift.EStatus status = (ActualShift.EStatus)(byte)row["Status"];

							if ((status & ActualShift.EStatus.eCancelled) != 0 || (status & ActualShift.EStatus.eCleared) != 0)
								continue;

							DateTime start = (DateTime)row["ScheduledStart"];
							if (start >= DateTime.Today && start < tomorrow)
							{
								inLog.Test(Name, "Current Schedule", "Employee is scheduled today", semantic.Value);
								return semantic.Value;
							}
						}

						inLog.Test(Name, "Current Schedule", "Employee is not scheduled today", !semantic.Value);
						return !semantic.Value;
					}

				// A shift counts as late when its actual start is after its scheduled start, by
				// any amount. Rows with no actual start are skipped.
				case ETest.eHasLateArrivals:
					_ = (TestValue_Date)Value;

					foreach (DataRow row in rowsSC)
					{
						ActualShift.EStatus status = (ActualShift.EStatus)(byte)row["Status"];

						if ((status & ActualShift.EStatus.eCancelled) != 0 || (status & ActualShift.EStatus.eCleared) != 0)
							continue;
						if (row.IsNull("ActualStart"))
							continue;

						DateTime start = (DateTime)row["ScheduledStart"];
						ret = (DateTime)row["ActualStart"] > start;
						if (ret)
						{
							inLog.Test(Name, "Late Arrivals", "Employee has late arrivals", true);
							return true;
						}
					}

					inLog.Test(Name, "Late Arrivals", "Employee does not have late arrivals", false);
					return false;

				// A shift counts when its actual end is before its scheduled end. Rows with no
				// actual end are skipped.
				case ETest.eHasEarlyDepartures:
					_ = (TestValue_Date)Value;

					foreach (DataRow row in rowsSC)
					{
						ActualShift.EStatus status = (ActualShift.EStatus)(byte)row["Status"];

						if ((status & ActualShift.EStatus.eCancelled) != 0 || (status & ActualShift.EStatus.eCleared) != 0)
							continue;
						if (row.IsNull("ActualEnd"))
							continue;

						DateTime end = (DateTime)row["ScheduledEnd"];
						ret = (DateTime)row["ActualEnd"] < end;
						if (ret)
						{
							inLog.Test(Name, "Early Departures", "Employee has early departures", true);
							return true;
						}
					}

					inLog.Test(Name, "Early Departures", "Employee does not have early departures", false);
					return false;

				case ETest.eHasPermanentAssignment:
					{
						TestValue_Bool semantic = (TestValue_Bool)Value;

						// has needs at least one row and a positive first column in the first row.
						// The result is true when that agrees with the Bool value.
						bool has = rowsPM.Count > 0 && (long)rowsPM[0][0] > 0;
						inLog.Test(Name, "Has PAs", "Checking for permanent assignments", has == semantic.Value);
						return has == semantic.Value;
					}

				case ETest.eHasCallOffs:
					{
						// Reads shift-history rows rather than actual shifts. Only the absent,
						// late and early-departure reason codes count, and each such row must
						// start before today and pass DoCompare against the date.
						TestValue_Date semantic = (TestValue_Date)Value;

						foreach (DataRow row in rowsSCSH)
						{
							ActualShift.EReasonCode reason = (ActualShift.EReasonCode)(int)row["ReasonCode"];

							if (reason != ActualShift.EReasonCode.eEmployeeAbsent &&
								reason != ActualShift.EReasonCode.eEmployeeArrivedLate &&
								reason != ActualShift.EReasonCode.eEmployeeEarlyDeparture)
								continue;

							DateTime start = row.IsNull("OrigStart") ? (DateTime)row["ScheduledStart"] : (DateTime)row["OrigStart"];
							if (start >= DateTime.Today)
								continue;

							ret = DoCompare(start, semantic);
							if (ret)
							{
								inLog.Test(Name, "Call-Offs", "Employee has call-offs", true);
								return true;
							}
						}

						inLog.Test(Name, "Call-Offs", "Employee does not have a call-off", false);
						return false;
					}

				case ETest.eHasSpecificCurrentAssignment:
					{
						TestValue_TableRef semantic = (TestValue_TableRef)Value;

						// An unset reference, such as the empty one that SetTest or
						// DoSelectAssignment stores, fails the test.
						if (semantic.Owner == PrimaryKey.EOwner.eUnknown || semantic.OwnerKey == null)
						{
							inLog.Test(Name, "Current Schedule at Specific Location", "Employee does not have current schedule at specific location", false);
							return false;
						}

						// Maps the owner kind to one of the column aliases added by the joins; any
						// other kind fails below.
						string matchField = null;
						switch (semantic.Owner)
						{
							case PrimaryKey.EOwner.eShift:
								matchField = "ShiftKey";
								break;
							case PrimaryKey.EOwner.ePost:
								matchField = "PostKey";
								break;
							case PrimaryKey.EOwner.eSite:
								matchField = "SiteKey";
								break;
							case PrimaryKey.EOwner.eContract:
								matchField = "ContractKey";
								break;
							case PrimaryKey.EOwner.eClient:
								matchField = "ClientKey";
								break;
						}

						if (matchField == null)
						{
							inLog.Test(Name, "Current Schedule at Specific Location", "Employee does not have current schedule at specific location", false);
							return false;
						}

						// The window is the current Sunday-to-Sunday week: today steps back to
						// Sunday and week is seven days later. E.g. on a Wednesday it steps back
						// three days and covers that Sunday's midnight up to the next Sunday's.
						DateTime today = DateTime.Today;
						while (today.DayOfWeek != DayOfWeek.Sunday)
							today = today.AddDays(-1);
						DateTime week = today.AddDays(7);

						foreach (DataRow row in rowsSC)
						{
							ActualShift.EStatus status = (ActualShift.EStatus)(byte)row["Status"];

							if ((status & ActualShift.EStatus.eCancelled) != 0 || (status & ActualShift.EStatus.eCleared) != 0)
								continue;

							long doesMatch = (long)row[matchField];
							if (semantic.OwnerKey != doesMatch)
								continue;

							DateTime start = (DateTime)row["ScheduledStart"];
							if (start >= today && start < week)
							{
								inLog.Test(Name, "Current Schedule at Specific Location", "Employee has current schedule at specific location", true);
								return true;
							}
						}

						inLog.Test(Name, "Current Schedule at Specific Location", "Employee does not have current schedule at specific location", false);
						return false;
					}

				case ETest.eExperience:
					{
						// Owner data supplies the location where experience is measured; without
						// it the test fails.
						if (inOwnerData == null)
						{
							inLog.Test(Name, "Experience", "OwnerData is not set.  This must be set programatically.", false);
							return false;
						}

						TestValue_Period semantic = Value as TestValue_Period;
						if (semantic == null)
							return false;

						// Among assignment, shift, site, post, contract and client entries, the
						// one with the largest EOwner value wins. Because the comparison is <=, a
						// later entry replaces an earlier one of equal value. Other owner kinds
						// are ignored.
						PrimaryKey.EOwner bestOwner = PrimaryKey.EOwner.eUnknown;
						PrimaryKey bestOwnerKey = null;
						foreach (SOwnerData data in inOwnerData)
						{
							switch (data.Owner)
							{
								case PrimaryKey.EOwner.eAssignment:
								case PrimaryKey.EOwner.eShift:
								case PrimaryKey.EOwner.eSite:
								case PrimaryKey.EOwner.ePost:
								case PrimaryKey.EOwner.eContract:
								case PrimaryKey.EOwner.eClient:
									{
										if (bestOwner <= data.Owner)
										{
											bestOwner = data.Owner;
											bestOwnerKey = data.OwnerKey;
										}
										break;
									}
							}
						}
						if (bestOwnerKey == null)
						{
							inLog.Test(Name, "Experience", "No valid Owner found in OwnerData.", false);
							return false;
						}

						// Chooses which joined table's key must equal the chosen owner key.
						string xq = "";
						switch (bestOwner)
						{
							case PrimaryKey.EOwner.eAssignment:
								xq = "sch_assignments.PK_Index=@OwnerKey";
								break;
							case PrimaryKey.EOwner.eShift:
								xq = "sch_shifts.PK_Index=@OwnerKey";
								break;
							case PrimaryKey.EOwner.eSite:
								xq = "sites.PK_Index=@OwnerKey";
								break;
							case PrimaryKey.EOwner.ePost:
								xq = "posts.PK_Index=@OwnerKey";
								break;
							case PrimaryKey.EOwner.eContract:
								xq = "contracts.PK_Index=@OwnerKey";
								break;
							case PrimaryKey.EOwner.eClient:
								xq = "clients.PK_Index=@OwnerKey";
								break;
							default:
								inLog.Test(Name, "Experience", "No valid field found for owner.", false);
								return false;
						}

						// Fetches type 0 accounting entries on the employee's actual shifts at
						// that owner. Assignments are left-joined, so shifts without an assignment
						// still count, except when the filter is on the assignment itself.
						string q = "SELECT Hours, sch_actualshifts.ActualStart FROM sch_acctentry INNER JOIN sch_actualshifts ON sch_acctentry.FK_ActualShifts=sch_actualshifts.PK_Index LEFT JOIN sch_assignments ON sch_actualshifts.FK_Assignments=sch_assignments.PK_Index INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index INNER JOIN sites ON posts.FK_Sites=sites.PK_Index INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE sch_acctentry.`Type`=@Type AND sch_actualshifts.FK_Employees=@FK_Employees AND " + xq;
						Query xc = new Query(mConnMgr, q, "sch_acctentry", false);
						xc.AddInputParameter("@Type", (int)0);
						xc.AddInputParameter("@FK_Employees", inEmployeeKey);
						xc.AddInputParameter("@OwnerKey", bestOwnerKey);
						DataTable table = xc.Run();
						xc.Close();
						inLog.Info("Found " + table.Rows.Count.ToString() + " accounting entries.");

						// min and max track the earliest and latest actual start. DoCompare then
						// checks that span against the period value.
						decimal hours = 0;
						DateTime min = DateTime.MaxValue;
						DateTime max = DateTime.MinValue;

						foreach (DataRow row in table.Rows)
						{
							DateTime start = (DateTime)row["ActualStart"];
							if (start < min)
								min = start;
							if (start > max)
								max = start;
							hours += (decimal)(float)row["Hours"];
						}

						if (DoCompare(min, max, semantic) == false)
						{
							inLog.Test(Name, "Experience", "Actual period outside of specified range", false);
							return false;
						}

						// The hour floor applies only when both ends of the period are in months
						// or larger units. It requires 32 hours for each week the start converts
						// to, e.g. 13 weeks needs at least 416 hours.
						if (semantic.Start.Duration >= TestValue_Period.EDuration.eMonths && semantic.End.Duration >= TestValue_Period.EDuration.eMonths)
						{
							// Check minimum hours
							decimal comp = semantic.Start.DurationAs(TestValue_Period.EDuration.eWeeks) * 32;
							if (DoCompare(hours, comp, EOperations.eGreaterOrEqual) == false)
							{
								inLog.Test(Name, "Experience", "Minimum hours outside of range", false);
								return false;
							}
						}

						inLog.Test(Name, "Experience", "Experience falls within specified range", true);
						return true;
					}
			}

			// Reached only when Test holds a value none of the cases handle.
			inLog.Error("Unknown test: " + Test.ToString());
			return false;
		}

		/// <summary>
		/// Runs once before many employees are evaluated. It gathers every schedule dependency,
		/// widens one shared date window, and queries only the tables some dependency needs.
		/// minDate starts at the latest possible date and maxDate2 at the earliest, so each test
		/// can only widen the window.
		/// </summary>
		public static void Prep(PrepData inPrepData, List<CriteriaDeps> inDeps)
		{
			DateTime maxDate = DateTime.Today.AddDays(1);
			DateTime minDate = DateTime.MaxValue;
			DateTime maxDate2 = DateTime.MinValue;
			bool callOffs = false;
			bool complex = false;
			bool permanent = false;

			foreach (CriteriaDeps dep in inDeps)
			{
				if (dep is Dep_Schedule == false)
					continue;

				switch ((Dep_Schedule.ETest)dep.Test)
				{
					// The future test needs today onward with no upper bound.
					case ETest.eHasFutureSchedule:
						complex = true;
						if (minDate > DateTime.Today)
							minDate = DateTime.Today;
						maxDate2 = DateTime.MaxValue;
						break;

					// These tests reach back to their own date and forward to today. E.g. a past
					// test dated two weeks back plus a now test gives a minDate two weeks back and
					// a maxDate2 of tomorrow.
					case ETest.eHasPastSchedule:
					case ETest.eHasLateArrivals:
					case ETest.eHasEarlyDepartures:
						complex = true;
						{
							DateTime end = ((TestValue_Date)dep.Value).Value;
							if (minDate > end)
								minDate = end;
						}
						if (maxDate2 < DateTime.Today)
							maxDate2 = DateTime.Today;
						break;

					// These tests need today up to tomorrow's midnight, which is held in maxDate.
					case ETest.eIsScheduledNow:
					case ETest.eHasSpecificCurrentAssignment:
						complex = true;
						if (minDate > DateTime.Today)
							minDate = DateTime.Today;
						if (maxDate2 < maxDate)
							maxDate2 = maxDate;
						break;

					// Uses the same window as past schedules but requests the shift-history query
					// instead.
					case ETest.eHasCallOffs:
						callOffs = true;
						{
							DateTime end = ((TestValue_Date)dep.Value).Value;
							if (minDate > end)
								minDate = end;
						}
						if (maxDate2 < DateTime.Today)
							maxDate2 = DateTime.Today;
						break;

					case ETest.eHasPermanentAssignment:
						permanent = true;
						break;
				}
			}

			// Keeps shifts that both start and end inside the window, and selects the key aliases
			// the location test reads.
			if (complex)
			{
				string sqlStr =
					"SELECT FK_Employees, ScheduledStart, ScheduledEnd, OrigStart, sch_actualshifts.Status, ClockType_Start, ClockType_End," +
					"sch_shifts.PK_Index AS ShiftKey, posts.PK_Index AS PostKey, sites.PK_Index AS SiteKey, contracts.PK_Index AS ContractKey, contracts.FK_Clients AS ClientKey " +
					"FROM sch_actualshifts " +
					"INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index " +
					"INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
					"INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
					"INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
					"WHERE FK_Employees IN " + inPrepData.EmployeeList_SQL + "   AND " +
					"ScheduledStart>=@MinDate AND " +
					"ScheduledEnd<=@MaxDate";
				Query q = new Query(inPrepData.ConnMgr, sqlStr, "sch_actualshifts", false);
				q.AddInputParameter("@MinDate", minDate);
				q.AddInputParameter("@MaxDate", maxDate2);
				DataTable tm = q.Run();
				q.Close();

				inPrepData.Add("Schedules", tm);
			}

			// Joins history to actual shifts to get the start times the call-off test filters on.
			if (callOffs)
			{
				string sqlStr =
					"SELECT FK_Employees, sch_shifthistory.ReasonCode, sch_actualshifts.ScheduledStart, sch_actualshifts.ScheduledEnd, " +
					"sch_actualshifts.OrigStart FROM sch_shifthistory " +
					"LEFT JOIN sch_actualshifts ON sch_shifthistory.FK_ActualShifts=sch_actualshifts.PK_Index WHERE sch_shifthistory.FK_Employees IN " + inPrepData.EmployeeList_SQL + "   AND " +
					"ScheduledStart>=@MinDate AND " +
					"ScheduledEnd<=@MaxDate";
				Query q = new Query(inPrepData.ConnMgr, sqlStr, "sch_actualshifts", false);
				q.AddInputParameter("@MinDate", minDate);
				q.AddInputParameter("@MaxDate", maxDate2);
				DataTable ts = q.Run();
				q.Close();

				inPrepData.Add("SchedulesSH", ts);
			}

			// Counts permanent assignments for the employee list, with no date filter.
			if (permanent)
			{
				string sqlStr =
					"SELECT FK_Employees, COUNT(*) FROM sch_permassignments " +
					"WHERE FK_Employees IN " + inPrepData.EmployeeList_SQL;
				Query q = new Query(inPrepData.ConnMgr, sqlStr, "sch_permassignments", false);
				DataTable tp = q.Run();
				q.Close();

				inPrepData.Add("SchedulesPA", tp);
			}
		}

		/// <summary>
		/// Only the location and experience tests open a dialog; other tests do nothing here.
		/// </summary>
		public override void DoSelect()
		{
			if (Test == (int)ETest.eHasSpecificCurrentAssignment)
			{
				DoSelectAssignment();
			}
			else if (Test == (int)ETest.eExperience)
			{
				DoSelectPeriod();
			}
		}

		/// <summary>
		/// Takes the most specific choice the picker returns, checking post first, then site,
		/// contract and client. It stores that choice as owner number, key index and name separated
		/// by tabs. A cancelled dialog leaves Value unchanged. A confirmed dialog with nothing
		/// chosen stores an empty reference, which Evaluate treats as failing.
		/// </summary>
		private void DoSelectAssignment()
		{
			PickContractSite picker = new PickContractSite(mConnMgr, Contract.EContractType.eSecurity, PrimaryKey.EOwner.eUnknown, false);
			if (picker.ShowDialog() == DialogResult.Cancel)
				return;

			string name = "";
			PrimaryKey.EOwner owner = PrimaryKey.EOwner.eUnknown;
			PrimaryKey key = null;
			if (picker.PostKey != null)
			{
				name = picker.PostName;
				owner = PrimaryKey.EOwner.ePost;
				key = picker.PostKey;
			}
			else if (picker.SiteKey != null)
			{
				name = picker.SiteName;
				owner = PrimaryKey.EOwner.eSite;
				key = picker.SiteKey;
			}
			else if (picker.ContractKey != null)
			{
				name = picker.ContractName;
				owner = PrimaryKey.EOwner.eContract;
				key = picker.ContractKey;
			}
			else if (picker.ClientKey != null)
			{
				name = picker.ClientName;
				owner = PrimaryKey.EOwner.eClient;
				key = picker.ClientKey;
			}

			if (owner == PrimaryKey.EOwner.eUnknown)
			{
				Value = new TestValue_TableRef("");
				return;
			}

			Value = new TestValue_TableRef(string.Format("{0}\t{1}\t{2}", (int)owner, key.Index, name));
		}
	}
}
