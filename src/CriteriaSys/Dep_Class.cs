/*
 * Checks an employee's class records against one chosen test: enrolled, passed, failed or dropped
 * status, class start date, or comment. SetTest gives each test its allowed comparison operations
 * and a default value of the matching kind. Evaluate reads rows that the static Prep loaded
 * beforehand when prep data is given, and otherwise queries the student records for one employee.
 * The enrolled test is judged only on how many rows exist; every other test passes as soon as any
 * single row matches.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace HQ.CriteriaSys;

public class Dep_Class : CriteriaDeps
{
	/// <summary>
	/// Rebuilds a dependency from a stored row; the display name is read from the Descr column of
	/// aca_classtypes for OwnerKey, or "Unknown" when there is none.
	/// </summary>
	public Dep_Class(ConnMgr inConnMgr, DataRow inRow) : base(inRow)
	{
		Name = Query.QuickQuery(inConnMgr, OwnerKey, "aca_classtypes", "Descr", "Unknown");
	}
	/// <summary>
	/// A new dependency owned by a class type starts on the enrolled test with an equality check.
	/// </summary>
	public Dep_Class(ConnMgr inConnMgr, PrimaryKey inTypesKey) : base(PrimaryKey.EOwner.eClassType, inTypesKey)
	{
		SetTest(ETest.eEnrolled);
		SelectedOp = EOperations.eEqual;
		Name = Query.QuickQuery(inConnMgr, inTypesKey, "aca_classtypes", "Descr", "Unknown");
	}

	public enum ETest
	{
		eEnrolled = 0,
		ePassed = 1,
		eFailed = 2,
		eDropped = 3,
		eClassDate = 4,
		eComment = 5,
	}

	public void SetTest(ETest inTest) { SetTest((uint)inTest); }
	/// <summary>
	/// Changing the test replaces AllowedOps and resets Value to a fresh default of the kind that
	/// test compares. Setting the current test again returns early and keeps the chosen value. A
	/// number outside the enum is stored but leaves AllowedOps and Value as they were.
	/// </summary>
	public override void SetTest(uint inValue)
	{
		if (Test == inValue) return;
		Test = inValue;

		switch ((ETest)Test)
		{
			case ETest.eEnrolled:
			case ETest.ePassed:
			case ETest.eFailed:
			case ETest.eDropped:
				AllowedOps = EOperations.eEquality;
				Value = new TestValue_Bool(true);
				break;
			case ETest.eClassDate:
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
			case ETest.eEnrolled:		return "Enrolled";
			case ETest.ePassed:			return "Passed";
			case ETest.eFailed:			return "Failed";
			case ETest.eDropped:		return "Dropped";
			case ETest.eClassDate:		return "Class Start Date";
			case ETest.eComment:		return "Comment";
			default:					return "Unknown";
		}
	}
	/// <summary>
	/// Offers all six tests, added by number in enum order.
	/// </summary>
	public override List<TestOptions> GetTestOptions()
	{
		List<TestOptions> options = new List<TestOptions>();
		Add(options, (uint)ETest.eEnrolled);
		Add(options, (uint)ETest.ePassed);
		Add(options, (uint)ETest.eFailed);
		Add(options, (uint)ETest.eDropped);
		Add(options, (uint)ETest.eClassDate);
		Add(options, (uint)ETest.eComment);

		return options;
	}

	public Dep_Class(Dep_Class inDep) : base(inDep)
	{

	}
	public override CriteriaDeps Clone() { return new Dep_Class(this); }

	/// <summary>
	/// Uses the prepared "Classes" rows filtered on FK_Classes against OwnerKey when prep data is
	/// given. When there is no prep data, or it yields null, a parameterized query runs for this
	/// one employee and owner key, and its table rows are copied into a list.
	/// </summary>
	protected List<DataRow> GetRows(ConnMgr inConnMgr, PrepData? inPrepData, PrimaryKey inEmployeeKey)
	{
		List<DataRow>? rows = null;
		if (inPrepData != null)
		{
			rows = inPrepData.GetRows("Classes", inEmployeeKey, "FK_Classes", OwnerKey);
		}

		if (rows == null)
		{
			string sql = "SELECT aca_students.* FROM aca_students LEFT JOIN aca_classes ON aca_students.FK_Classes=aca_classes.PK_Index WHERE FK_Employees=@FK_Employees AND FK_Classes=@OwnerKey";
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
	/// With the enrolled test (0) only the row count matters: 2 rows with a value of true pass, 0
	/// rows with true fail, and 0 rows with false pass. Other tests return true at the first
	/// matching row and false when none match, including when there are no rows.
	/// </summary>
	public override bool Evaluate(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrepData? inPrepData, EvalLog inLog, OwnerData? inOwnerData)
	{
		List<DataRow> rows = GetRows(inConnMgr, inPrepData, inEmployeeKey);
		if (Test == 0)
		{
			TestValue_Bool value = (TestValue_Bool)Value;
			bool passed = rows.Count > 0 ? value.Value : !value.Value;
			inLog.Test(Name, "Enrolled", "Found " + rows.Count.ToString() + " class(es)", passed);
			return passed;
		}

		foreach (DataRow row in rows)
		{
			if (Evaluate(row, inLog, inConnMgr, inEmployeeKey))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Each boolean test succeeds when the row's condition equals the chosen value, so a value of
	/// false asks that the condition not hold.
	/// </summary>
	bool Evaluate(DataRow row, EvalLog inLog, ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
	{
		bool passed = true;
		switch ((ETest)Test)
		{
			case ETest.eEnrolled:
			{
				TestValue_Bool value = (TestValue_Bool)Value!;
				inLog.Test(Name, "Present", "Found class", value.Value);
				return value.Value;
			}

			case ETest.ePassed:
			{
				TestValue_Bool value = (TestValue_Bool)Value!;
				// Status is read as an int and compared with one fixed code per test. For example,
				// Dropped with a value of false fails a row whose Status is 20, because true does
				// not equal false.
				passed = ((int)row["Status"] == 10);
				inLog.Test(Name, "Passed", "Student has passed the class", (passed == value.Value));

				return (passed == value.Value);
			}

			case ETest.eFailed:
			{
				TestValue_Bool value = (TestValue_Bool)Value!;
				passed = ((int)row["Status"] == 15);
				inLog.Test(Name, "Passed", "Student has failed the class", (passed == value.Value));
				return (passed == value.Value);
			}

			case ETest.eDropped:
			{
				TestValue_Bool value = (TestValue_Bool)Value!;
				passed = ((int)row["Status"] == 20);
				inLog.Test(Name, "Passed", "Student has been dropped from the class", (passed == value.Value));
				return (passed == value.Value);
				}

			case ETest.eComment:
			{
				// A database null in Comment becomes a null string here.
				string comment = row["Comment"] as string;
				TestValue_String value = (TestValue_String)Value!;
				passed = DoCompare(comment, value);
				inLog.Test(Name, "Comment", "Compare comment", passed);
				return passed;
			}

			case ETest.eClassDate:
			{
				// A missing start date is logged as an error and counts as no match for this row,
				// so Evaluate still tries later rows.
				if (row.IsNull("StartDate"))
				{
					inLog.Error("No Start Date provided");
					return false;
				}
				DateTime date = (DateTime)row["StartDate"]!;
				TestValue_Date value = (TestValue_Date)Value!;
				passed = DoCompare(date, value);
				inLog.Test(Name, "Date", "Class start date " + date.ToShortDateString(), passed);
				return passed;
			}

			default:
				inLog.Error("Unknown ETest: " + Test.ToString());
				return false;
		}
	}

	/// <summary>
	/// Joins the OwnerKey indexes of every Dep_Class in the list with commas, so keys 3 and 7 give
	/// "3, 7". With no class dependencies it returns before querying. Otherwise one query covers
	/// all employees in EmployeeList_SQL and stores the table under "Classes", the key GetRows
	/// reads.
	/// </summary>
	public static void Prep(PrepData inPrepData, List<CriteriaDeps> inDeps)
	{
		bool first = true;
		string list = "";
		foreach (CriteriaDeps dep in inDeps)
		{
			if (dep is Dep_Class class_)
			{
				if (first)
					first = false;
				else
					list += ", ";

				list += class_.OwnerKey.Index;
			}
		}

		if (list.Length == 0)
			return;
			
		// StartDate is pulled from the joined class so the class-date test can read it from
		// prepared rows.
		string sql = "SELECT aca_students.*, aca_classes.StartDate FROM aca_students LEFT JOIN aca_classes ON aca_students.FK_Classes=aca_classes.PK_Index WHERE FK_Employees IN " + inPrepData.EmployeeList_SQL +
				"   AND FK_ClassTypes IN (" + list + ")";
		Query query = new Query(inPrepData.ConnMgr, sql, "aca_students", false);
		DataTable data = query.Run();
		query.Close();
		inPrepData.Add("Classes", data);
	}
}
