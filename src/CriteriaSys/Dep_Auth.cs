/*
 * Tests an employee's authorization records of one authorization type, identified by OwnerKey,
 * against a chosen test, operator and value, as one dependency in the criteria system. SetTest
 * picks the allowed operators and a default value for each test. The public Evaluate fetches the
 * employee's rows through GetRows and passes when any row passes the private per-row check;
 * ePresent is the exception and is decided from the row count alone. The two static Prep overloads
 * fill PrepData under "Authorizations", the name Evaluate hands to GetRows. One Prep queries the
 * database for all Dep_Auth keys over the prepared employee list; the other builds the table in
 * memory from one employee's EmpAuth items.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace HQ.CriteriaSys
{
	/// <summary>
	/// One authorization-type dependency; Test holds an ETest value as uint, and Value's concrete
	/// type must match what SetTest installs for that test.
	/// </summary>
	public class Dep_Auth: CriteriaDeps
	{
		// ==============================================================================
		// === Static ===================================================================
		// ==============================================================================
		//
		public enum ETest
		{
			/// <summary>
			/// SetTest and TestString receive these members as uint, so reordering them changes
			/// which test a given number selects.
			/// </summary>
			ePresent,
			eGranted,
			eSuspended,
			eDenied,
			eDate,
			eComment,		// Comment Value field

			eVerify,

			eExpiration,
			eExpired,
			eWillExpire
		}
		// ==============================================================================
		// === Constructor ==============================================================
		// ==============================================================================
		//
		public Dep_Auth(ConnMgr inConnMgr, DataRow inRow) : base(inRow)
		{
			// This constructor does not call SetTest, so the test, operator and value come from
			// base(inRow); only the display name is looked up here, with "Unknown" passed as the
			// fallback.
			Name = Query.QuickQuery(inConnMgr, OwnerKey, "authtypes", "Descr", "Unknown");
		}
		//
		//
		//
		public Dep_Auth(ConnMgr inConnMgr, PrimaryKey inTypesKey) : base(PrimaryKey.EOwner.eAuthorization, inTypesKey)
		{
			// SetTest runs before the operator is chosen, so AllowedOps and a true Value are in
			// place for the default "Granted equals true" test.
			SetTest(ETest.eGranted);
			SelectedOp = EOperations.eEqual;
			Name = Query.QuickQuery(inConnMgr, inTypesKey, "authtypes", "Descr", "Unknown");
		}
		// ==============================================================================
		// === Set Test =================================================================
		// ==============================================================================
		//
		public void SetTest(ETest inTest)
		{
			SetTest((uint)inTest);
		}
		//
		//
		//
		public override void SetTest(uint inValue)
		{
			// Reselecting the current test keeps the existing Value, so a value the user already
			// entered is not reset to its default.
			if(Test == inValue)			// Exit if no change
				return;
			Test = inValue;
			switch((ETest)Test)
			{
			case ETest.ePresent:
			case ETest.eGranted:
			case ETest.eSuspended:
			case ETest.eDenied:
			case ETest.eVerify:
			case ETest.eExpired:
				AllowedOps = EOperations.eEquality;
				Value = new TestValue_Bool(true);
				break;

			case ETest.eDate:
			case ETest.eExpiration:
				AllowedOps = EOperations.eDateTime;
				Value = new TestValue_Date(DateTime.Today);
				break;

			// The value here is a number of days counted forward from today, and 30 is only the
			// starting default.
			case ETest.eWillExpire:
				AllowedOps = EOperations.eDateTime;
				Value = new TestValue_Numeric(30);
				break;

			case ETest.eComment:
				AllowedOps = EOperations.eStrings;
				Value = new TestValue_String("");
				break;
			}
		}
		//
		//
		//
		public override string TestString(uint inTest)
		{
			return TestString((ETest)inTest);
		}
		//
		//
		//
		public string TestString(ETest inTest)
		{
			// Each label passes the enum member and an English text to
			// CTranslator.TranslateInternal.
			switch(inTest)
			{
			case ETest.ePresent:	return CTranslator.TranslateInternal(ETest.ePresent, "Present", null);
			case ETest.eGranted:	return CTranslator.TranslateInternal(ETest.eGranted, "Granted", null);
			case ETest.eSuspended:	return CTranslator.TranslateInternal(ETest.eSuspended, "Suspended", null);
			case ETest.eDenied:		return CTranslator.TranslateInternal(ETest.eDenied, "Denied", null);
			case ETest.eDate:		return CTranslator.TranslateInternal(ETest.eDate, "Date Changed/Added", null);
			case ETest.eComment:	return CTranslator.TranslateInternal(ETest.eComment, "Comment", null);
			case ETest.eVerify:		return CTranslator.TranslateInternal(ETest.eVerify, "Verify", null);
			case ETest.eExpiration:	return CTranslator.TranslateInternal(ETest.eExpiration, "Expiration", null);
			case ETest.eExpired:	return CTranslator.TranslateInternal(ETest.eExpired, "Expired", null);
			case ETest.eWillExpire:	return CTranslator.TranslateInternal(ETest.eWillExpire, "Will Expire (days)", null);
				// ---------------
			}
			// Numbers outside the enum get this untranslated text.
			return "Unknown";
		}
		//
		//
		//
		public override List<TestOptions> GetTestOptions()
		{
			// The option order differs from the enum order: eExpired is listed before eExpiration.
			List<TestOptions>	retval = new List<TestOptions>();
            Add(retval, (uint)ETest.ePresent);
            Add(retval, (uint)ETest.eGranted);
            Add(retval, (uint)ETest.eSuspended);
            Add(retval, (uint)ETest.eDenied);
            Add(retval, (uint)ETest.eDate);
            Add(retval, (uint)ETest.eComment);
            Add(retval, (uint)ETest.eVerify);

            Add(retval, (uint)ETest.eExpired);
            Add(retval, (uint)ETest.eExpiration);
            Add(retval, (uint)ETest.eWillExpire);
			return retval;
		}
		// ==============================================================================
		// === Clone ====================================================================
		// ==============================================================================
		//
		public Dep_Auth(Dep_Auth inDep) : base(inDep)
		{
		}
		//
		//
		//
		public override CriteriaDeps Clone()
		{
			// The copy constructor only forwards to the base, so the clone carries whatever state
			// the base copies.
			return new Dep_Auth(this);
		}
		// ==============================================================================
		// === Evaluate =================================================================
		// ==============================================================================
		//
		public override bool Evaluate(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrepData inPrepData, EvalLog inLog, OwnerData inOwnerData)
		{
			//
			//
			// ------------------------------------------
			// Verify Authorization - Special Query
			// ------------------------------------------
			//	
			List<DataRow>	rows = GetRows(inConnMgr, inPrepData, "Authorizations", inEmployeeKey, "FK_AuthTypes", "authorizations");
			// ePresent is handled before the row loop because the loop returns false for zero
			// rows. With Value true and 0 rows the result is false; with Value false and 0 rows it
			// is true.
			if(Test == (uint)ETest.ePresent)
			{
				TestValue_Bool	test_value_bool = (TestValue_Bool)Value;
				bool			retval = rows.Count > 0 ? test_value_bool.Value : !test_value_bool.Value;
				
				inLog.Test(Name, "Present", "Found " + rows.Count.ToString() + " authorization(s)", retval);
				return retval;
			}
			//
			// ------------------------
			// Evaluate every auth
			// ------------------------
			//
			foreach(DataRow row in rows)
				if(Evaluate(row, inLog, inConnMgr, inEmployeeKey))
					return true;
			// Reached when there are no rows or when no row passed.
			return false;
		}
		//
		//
		//
		private bool Evaluate(DataRow row, EvalLog inLog, ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{				
			// Cases that break instead of returning leave their result here; a case that never
			// assigns it passes.
			bool retval = true;

			switch((ETest)Test)
			{
			case ETest.ePresent:
			{
				TestValue_Bool	test_value_bool = (TestValue_Bool)Value;
				inLog.Test(Name, "Present", "Found authorization", test_value_bool.Value);
				return test_value_bool.Value;
			}
				// -------------
			case ETest.eGranted:
			{
				TestValue_Bool	test_value_bool = (TestValue_Bool)Value;
				// Permission 1 counts as granted here, 0 as denied and 2 as suspended in the cases
				// below. The (byte) unboxing needs a byte column, which the in-memory Prep table
				// provides; the other cases use Convert.ToInt32, which accepts any numeric type.
				if((byte)row["Permission"] != 1)
				{
					inLog.Test(Name, "Granted", "Authorization has not been granted", !test_value_bool.Value);
					return !test_value_bool.Value;
				}
				if(!row.IsNull("Exp"))
				{
					DateTime exp = (DateTime)row["Exp"];
					// Relational operators bind tighter than ==, so this reads (Exp date >= today)
					// == Value. With Value true, an authorization expiring today passes and one
					// that expired yesterday fails.
					retval = exp.Date >= DateTime.Today == test_value_bool.Value;
					inLog.Test(Name, "Granted", "Authorization has been granted and is not expired", retval);
				}
				else
				{
					// A granted authorization with no Exp is treated as never expiring, so the
					// result is just Value.
					retval = test_value_bool.Value;
					inLog.Test(Name, "Granted", "Authorization has been granted and has expiration date", test_value_bool.Value);
				}
				return retval;
			}
				// -------------
			case ETest.eDenied:
			{
				TestValue_Bool	test_value_bool = (TestValue_Bool)Value;
				if(Convert.ToInt32(row["Permission"]) == 0)
				{
					inLog.Test(Name, "Denied", "Authorization has been denied", test_value_bool.Value);
					return test_value_bool.Value;
				}
				inLog.Test(Name, "Denied", "Authorization has not been denied", !test_value_bool.Value);
				return !test_value_bool.Value;
			}
				// -------------
			case ETest.eSuspended:
			{
				TestValue_Bool	test_value_bool = (TestValue_Bool)Value;
				if(Convert.ToInt32(row["Permission"]) == 2)
				{
					inLog.Test(Name, "Denied", "Authorization has been suspended", test_value_bool.Value);
					return test_value_bool.Value;
				}
				inLog.Test(Name, "Denied", "Authorization has not been suspended", !test_value_bool.Value);
				return !test_value_bool.Value;
			}
				// -------------
			case ETest.eExpired:
			{
				TestValue_Bool	test_value_bool = (TestValue_Bool)Value;
				if(row.IsNull("Exp"))
				{
					retval = test_value_bool.Value;
					inLog.Test(Name, "Expiration", "Authorization has no expiration date", test_value_bool.Value);
				}
				else
				{
					DateTime exp = (DateTime)row["Exp"];
					// Expired means the Exp date is strictly before today. With Value true, an Exp
					// of yesterday passes, while an Exp of today gives !Value and fails.
					retval = exp.Date < DateTime.Today ? test_value_bool.Value : !test_value_bool.Value;
					inLog.Test(Name, "Expired", "Authorization expired", retval);
				}
				break;
			}
				// -------------
			case ETest.eExpiration:
			{
				if(row.IsNull("Exp"))
				{
					// With no expiration date, the row passes only when the chosen operator is
					// eEmpty.
					retval = SelectedOp == EOperations.eEmpty;
					inLog.Test(Name, "Expiration", "Authorization has no expiration date", retval);
				}
				else
				{
					DateTime exp = (DateTime)row["Exp"];
					TestValue_Date test_value_date = (TestValue_Date)Value;
					// DoCompare compares the row's expiration date with the entered date under the
					// chosen operator.
					retval = DoCompare(exp, test_value_date);

					inLog.Test(Name, "Expiration", "Authorization expires on " + exp.ToShortDateString(), retval);
				}
				break;
			}
				// -------------
			case ETest.eWillExpire:
			{
				if(row.IsNull("Exp"))
				{
					retval = SelectedOp == EOperations.eEmpty;
					inLog.Test(Name, "Will Expire", "Authorization has no expiration date", retval);
				}
				else
				{
					DateTime exp = (DateTime)row["Exp"];
					TestValue_Numeric test_value_numeric = (TestValue_Numeric)Value;
					// The comparison target is today plus the entered number of days, so a value
					// of 30 compares Exp with the date 30 days from today; the int cast drops any
					// fraction of a day.
					DateTime future_date = DateTime.Today.AddDays((int)test_value_numeric.Value);
					retval = DoCompare(exp, future_date);
	
					inLog.Test(Name, "Will Expire in " + test_value_numeric.Value + " days", "Authorization expires on " + exp.ToShortDateString(), retval);
				}
				break;
			}
				// -------------
			case ETest.eComment:
			{
				// The as cast turns a DBNull comment into null before it reaches DoCompare.
				string				comment = row["Comment"] as string;
				TestValue_String	test_value_string = (TestValue_String)Value;

				retval = DoCompare(comment, test_value_string);
				inLog.Test(Name, "Comment", "Compare comment", retval);
				break;
			}
				// ----------------
			case ETest.eDate:
			{
				TestValue_Bool	test_value_bool = (TestValue_Bool)Value;
				if(row.IsNull("Date"))
				{
					inLog.Error("No Date provided");
					return test_value_bool.Value;
				}
				DateTime				date = (DateTime)row["Date"];
				TestValue_Date			test_value_date = (TestValue_Date)Value;
				// Compares the row's change/add date with the entered date.
				retval = DoCompare(date, test_value_date);
				inLog.Test(Name, "Date", "Authorization dated " + date.ToShortDateString(), retval);
				break;
			}
				// ----------------
			case ETest.eVerify:
			{
				string Reason = "";
				// The call reads nothing from row, only the employee and OwnerKey, so every row
				// gets the same answer and the first row decides the outcome. Reason is filled by
				// reference and becomes the log text.
				bool Verify = Employee.VerifyAuthorization(inConnMgr, inEmployeeKey, OwnerKey, true, ref Reason, false);
				TestValue_Bool	test_value_bool = (TestValue_Bool)Value;
				inLog.Test(Name, "Verify", Reason, Verify);
				return (Verify == test_value_bool.Value);
			}
				// ----------------
			default:
				// Test numbers outside the enum log an error and fail the row.
				inLog.Error("Unknown ETest: " + Test.ToString());
				retval = false;
				break;
			}
			return retval;
		}
		// ==============================================================================
		// === Prep =====================================================================
		// ==============================================================================
		//
		public static void Prep(PrepData inPrepData, List<CriteriaDeps> inDeps)
		{
			//
			//
			// ------------------------
			// Create a list of deps
			// ------------------------
			//
			bool	first = true;
			// Collects the OwnerKey index of every Dep_Auth in the list into a comma-separated
			// string; keys 4 and 9 give "4, 9".
			string	deps = "";
			foreach(CriteriaDeps dep_base in inDeps)
				if(dep_base is Dep_Auth)
				{
					if(first)
						first = false;
					else
						deps += ", ";
					deps += ((Dep_Auth)dep_base).OwnerKey.Index;
				}
			// With no Dep_Auth present, no query runs and PrepData gets no "Authorizations" table.
			if(deps.Length==0)	// No Deps?
				return;
			//
			//
			// ------------------------
			// Build SQL
			// ------------------------
			//
			string sql = "SELECT * FROM authorizations WHERE FK_Employees IN " + inPrepData.EmployeeList_SQL +
				         "   AND FK_AuthTypes IN (" + deps + ")";
			// EmployeeList_SQL is appended right after IN, so it must already include its own
			// parentheses.
			Query		q = new Query(inPrepData.ConnMgr, sql, "authorizations", false); 
			DataTable	dt = q.Run();
			q.Close();

			// Stored under the same name that Evaluate passes to GetRows.
			inPrepData.Add("Authorizations", dt);
		}
		//
		//
		//
		public static void Prep(PrepData inPrepData, PrimaryKey inEmployeeKey, System.Collections.ArrayList inItems)
		{
			// A null or empty item list adds nothing to PrepData.
			if(inItems == null || inItems.Count == 0)	// No Deps?
				return;
			//
			//
			// ------------------------
			// Build Table
			// ------------------------
			//
			DataTable	dt = new DataTable("auths");

			// These columns mirror the ones the per-row Evaluate reads; Permission is typed byte
			// so the (byte) unboxing in the eGranted case works on this table.
			dt.Columns.Add("FK_Employees", typeof(long));
			dt.Columns.Add("FK_AuthTypes", typeof(long));
			dt.Columns.Add("Exp", typeof(DateTime));
			dt.Columns.Add("Permission", typeof(byte));
			dt.Columns.Add("Date", typeof(DateTime));
			dt.Columns.Add("Comment", typeof(string));

			// Each ArrayList element is cast to Employee.EmpAuth, so an element of any other type
			// throws InvalidCastException.
			foreach(Employee.EmpAuth item in inItems)
			{
				DataRow	new_row = dt.NewRow();

				new_row["FK_Employees"] = inEmployeeKey.Index;
				new_row["FK_AuthTypes"] = item.AuthTypeKey.Index;
				// When item.Exp is null the cell stays DBNull, which the expiration tests read as
				// "no expiration date".
				if(item.Exp != null)
					new_row["Exp"] = item.Exp;
				new_row["Permission"] = (byte)item.Perm;
				new_row["Date"] = item.Date;
				new_row["Comment"] = item.Comment;

				dt.Rows.Add(new_row);
			}
			inPrepData.Add("Authorizations", dt);
		}
	}
}
