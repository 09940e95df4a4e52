/*
 * Checks an employee's test series and results against one chosen test: present, series open, a
 * passed, failed or not-applicable result, the test date, or the series comments. SetTest gives
 * each test its allowed operations and a default value. Evaluate gets its rows either from data
 * the static Prep loaded earlier under "Tests" or from a direct query. The present test looks only
 * at how many rows exist; the others pass when any single row matches. Result checks read the
 * Failed column and treat a null result as no match.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;

namespace HQ.CriteriaSys;

public class Dep_Test : CriteriaDeps
{
	/// <summary>
	/// Rebuilds a dependency from a stored row, taking its display name from the Name column of
	/// testtypes for OwnerKey, or "Unknown".
	/// </summary>
	public Dep_Test(ConnMgr inConnMgr, DataRow inRow) : base(inRow)
	{
		Name = Query.QuickQuery(inConnMgr, OwnerKey, "testtypes", "Name", "Unknown");
	}
	/// <summary>
	/// A new dependency starts on the passed test with an equality check against true.
	/// </summary>
	public Dep_Test(ConnMgr inConnMgr, PrimaryKey inTypesKey) : base(PrimaryKey.EOwner.eTestSeries, inTypesKey)
	{
		SetTest(ETest.ePassed);
		SelectedOp = EOperations.eEqual;
		Name = Query.QuickQuery(inConnMgr, inTypesKey, "testtypes", "Name", "Unknown");
	}

	public enum ETest
	{
		ePresent = 0,
		eOpen = 1,
		ePassed = 2,
		eFailed = 3,
		eDate = 4,
		eComment = 5,
		eNotApplicable = 6
	}

	public void SetTest(ETest inTest) { SetTest((uint)inTest); }
	/// <summary>
	/// Switching to a different test resets AllowedOps and Value to a default of the matching kind;
	/// repeating the current test keeps the chosen value. Present, Open, Passed, Failed and Not
	/// Applicable share the boolean form.
	/// </summary>
	public override void SetTest(uint inValue)
	{
		if (Test == inValue) return;
		Test = inValue;

		switch ((ETest)Test)
		{
			case ETest.ePresent:
			case ETest.eOpen:
			case ETest.ePassed:
			case ETest.eFailed:
			case ETest.eNotApplicable:
				AllowedOps = EOperations.eEquality;
				Value = new TestValue_Bool(true);
				break;
			case ETest.eDate:
				AllowedOps = EOperations.eDateTime;
				Value = new TestValue_Date(DateTime.Today);
				break;

			case ETest.eComment:
				AllowedOps = EOperations.eStrings;
				Value = new TestValue_String("");
				break;
			default:
				break;
		}
	}
	public override string TestString(uint inTest) { return TestString((ETest)inTest); }
	public string TestString(ETest inTest)
	{
		switch (inTest)
		{
			case ETest.ePresent: return "Present";
			case ETest.eOpen: return "Open";
			case ETest.ePassed: return "Passed";
			case ETest.eFailed: return "Failed";
			case ETest.eDate: return "Date";
			case ETest.eComment: return "Comment";
			case ETest.eNotApplicable: return "Not Applicable";
			default: return "Unknown";
		}
	}
	/// <summary>
	/// Offers all seven tests; Not Applicable is listed after Failed even though its number, 6, is
	/// the highest.
	/// </summary>
	public override List<TestOptions> GetTestOptions()
	{
		List<TestOptions> options = new List<TestOptions>();
		Add(options, (uint)ETest.ePresent);
		Add(options, (uint)ETest.eOpen);
		Add(options, (uint)ETest.ePassed);
		Add(options, (uint)ETest.eFailed);
		Add(options, (uint)ETest.eNotApplicable);
		Add(options, (uint)ETest.eDate);
		Add(options, (uint)ETest.eComment);
		return options;
	}

	public Dep_Test(Dep_Test inDep) : base(inDep)
	{

	}
	public override CriteriaDeps Clone() { return new Dep_Test(this); }

	/// <summary>
	/// Reads the prepared "Tests" rows filtered on FK_TestTypes when prep data exists, and
	/// otherwise queries the series joined with their results for this employee and test type. This
	/// query selects the same columns as Prep, so rows from either path carry the same fields.
	/// </summary>
	protected List<DataRow> GetRows(ConnMgr inConnMgr, PrepData? inPrepData, PrimaryKey inEmployeeKey)
	{
		List<DataRow>? rows = null;
		if (inPrepData != null)
		{
			rows = inPrepData.GetRows("Tests", inEmployeeKey, "FK_TestTypes", OwnerKey);
		}

		if (rows == null)
		{
			string sql = "SELECT testseries.Locked, testseries.Comments, testseries.FK_Employees, testresults.Failed, testresults.TestDate, testresults.FK_TestTypes FROM testseries LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index WHERE FK_Employees=@FK_Employees AND FK_TestTypes=@OwnerKey";
			Query query = new Query(inConnMgr, sql, "aca_students", false);
			query.AddInputParameter("@FK_Employees", inEmployeeKey);
			query.AddInputParameter("@OwnerKey", OwnerKey);
			DataTable data = query.Run();
			query.Close();

			rows = new List<DataRow>(data.Rows.Count);
			foreach (DataRow row in data.Rows)
			{
				rows.Add(row);
			}
		}

		return rows;
	}
	/// <summary>
	/// Rows come from GetRows with the "Tests" prep key, the FK_TestTypes filter column and the
	/// testseries table. For the present test (0), 3 rows with a value of true pass, and 0 rows
	/// pass only when the value is false. Every other test passes on the first matching row and
	/// fails when no row matches.
	/// </summary>
	public override bool Evaluate(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrepData? inPrepData, EvalLog inLog, OwnerData? inOwnerData)
	{
		List<DataRow> rows = GetRows(inConnMgr, inPrepData, "Tests", inEmployeeKey, "FK_TestTypes", "testseries");
		if (Test == 0)
		{
			TestValue_Bool value = (TestValue_Bool)Value;
			bool passed = rows.Count > 0 ? value.Value : !value.Value;
			inLog.Test(Name, "Present", "Found " + rows.Count.ToString() + " tests(s)", passed);
			return passed;
		}

		foreach(DataRow row in rows)
		{
			if (Evaluate(row, inLog, inConnMgr, inEmployeeKey))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Each boolean test compares its condition with the chosen value, so a value of false asks for
	/// the opposite condition.
	/// </summary>
	bool Evaluate(DataRow row, EvalLog inLog, ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
	{
		bool passed = true;
		switch ((ETest)Test)
		{
			case ETest.ePresent:
			{
				TestValue_Bool value = (TestValue_Bool)Value!;
				inLog.Test(Name, "Present", "Found test", value.Value);
				return value.Value;
			}

			case ETest.eOpen:
			{
				TestValue_Bool value = (TestValue_Bool)Value!;
				// Locked is read as a long, and the series counts as open when it is 0.
				passed = ((long)row["Locked"] == 0);
				inLog.Test(Name, "Open", "Test series is open", (passed == value.Value));

				return (passed == value.Value);
			}

			case ETest.ePassed:
			{
				TestValue_Bool value = (TestValue_Bool)Value!;
				// A result with no Failed value fails this check whatever the chosen value, and
				// Evaluate moves on to the next row.
				if (row.IsNull("Failed"))
				{
					inLog.Test(Name, "Passed", "No value has been set for this test result", false);
					return false;
				}
				// Failed is read as a byte and compared with 0 here, 1 for the Failed test and 2
				// for Not Applicable. For example, a byte of 2 under Passed with a value of false
				// matches, since the condition is false and equals the value.
				passed = ((byte)row["Failed"] == 0);
				inLog.Test(Name, "Passed", "Check test result", (passed == value.Value));

				return (passed == value.Value);
			}

			case ETest.eFailed:
			{
				TestValue_Bool value = (TestValue_Bool)Value!;
				if (row.IsNull("Failed"))
				{
					inLog.Test(Name, "Failed", "No value has been set for this test result", false);
					return false;
				}
				passed = ((byte)row["Failed"] == 1);
				inLog.Test(Name, "Failed", "Check test result", (passed == value.Value));
				return (passed == value.Value);
			}

			case ETest.eNotApplicable:
			{
				TestValue_Bool value = (TestValue_Bool)Value!;
				if (row.IsNull("Failed"))
				{
					inLog.Test(Name, "Failed", "No value has been set for this test result", false);
					return false;
				}
				passed = ((byte)row["Failed"] == 2);
				inLog.Test(Name, "Failed", "Check test result", (passed == value.Value));
				return (passed == value.Value);
			}

			case ETest.eComment:
			{
				// Comments comes from the series, and a database null becomes a null string.
				string comment = row["Comments"] as string;
				TestValue_String value = (TestValue_String)Value!;
				passed = DoCompare(comment, value);
				inLog.Test(Name, "Comment", "Compare comment", passed);
				return passed;
			}

			case ETest.eDate:
			{
				// A row with no TestDate is logged as an error and does not match.
				if (row.IsNull("TestDate"))
				{
					inLog.Error("No Date provided");
					return false;
				}
				DateTime date = (DateTime)row["TestDate"]!;
				TestValue_Date value = (TestValue_Date)Value!;
				passed = DoCompare(date, value);
				inLog.Test(Name, "Date", "Test dated " + date.ToShortDateString(), passed);
				return passed;
			}

			default:
				inLog.Error("Unknown ETest: " + Test.ToString());
				return false;
		}
	}
	/// <summary>
	/// Joins the OwnerKey indexes of every Dep_Test in the list with commas, such as "4, 9", and
	/// returns without querying when there are none. Otherwise one query loads the matching series
	/// and results for all employees in EmployeeList_SQL and stores the table under "Tests", the
	/// key GetRows reads.
	/// </summary>
	public static void Prep(PrepData inPrepData, List<CriteriaDeps> inDeps)
	{
		bool first = true;
		string list = "";
		foreach (CriteriaDeps dep in inDeps)
		{
			if (dep is Dep_Test test)
			{
				if (first)
					first = false;
				else
					list += ", ";

				list += test.OwnerKey.Index;
			}
		}

		if (list.Length == 0)
			return;
			
		string sql = "SELECT testseries.Locked, testseries.Comments, testseries.FK_Employees, testresults.Failed, testresults.TestDate, testresults.FK_TestTypes FROM testseries LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index WHERE FK_Employees IN " + inPrepData.EmployeeList_SQL +
				"   AND FK_TestTypes IN (" + list + ")";
		Query query = new Query(inPrepData.ConnMgr, sql, "testseries", false);
		DataTable data = query.Run();
		query.Close();
		inPrepData.Add("Tests", data);
	}
}
