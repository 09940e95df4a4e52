/*
 * Tests an employee's fringe records of one fringe type. The type's data kind (boolean, number,
 * string/URL, date, date-time, document or enumeration) is read from empfringetypes into
 * mFringeType and decides which value type SetTest installs and which Value_* column Evaluate
 * reads. Evaluate gets the employee's rows through GetRows and passes when any row passes; an
 * exception on one row is logged and the next row is tried. For enumeration types, LoadEnums reads
 * the choices from empfringeenums when Enums is first read and again whenever SetTest selects
 * eValue. Prep runs one query for all Dep_Fringe keys over the prepared employee list.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace HQ.CriteriaSys
{
	public class Dep_Fringe: CriteriaDeps
	{
		// ==============================================================================
		// === Static ===================================================================
		// ==============================================================================
		//
		public enum ETest
		{
			ePresent,
			eValue
		}
		/// <summary>
		/// Filled by GetData from the FringeType column; it drives SetTest, GetTestOptions and both
		/// Evaluate methods.
		/// </summary>
		private EmpFringe.EFringeTypes	mFringeType;
		// ==============================================================================
		// === Constructor ==============================================================
		// ==============================================================================
		//
		public Dep_Fringe(ConnMgr inConnMgr, DataRow inRow) : base(inRow, inConnMgr)
		{
			// GetData runs after the base constructor because it needs OwnerKey to be set.
			GetData(inConnMgr);
		}
		//
		//
		//
		public Dep_Fringe(ConnMgr inConnMgr, PrimaryKey inTypesKey) : base(PrimaryKey.EOwner.eFringe, inTypesKey, inConnMgr)
		{
			SetTest(ETest.eValue);
			SelectedOp = EOperations.eEqual;
			GetData(inConnMgr);
		}
		//
		//
		//
		protected void GetData(ConnMgr inConnMgr)
		{
			// The where clause comes from PrimaryKey.WhereClause, and OwnerKey.AddWhereParms binds
			// its parameters before the query runs.
			string	sql = "SELECT FringeType, Descr FROM empfringetypes WHERE " + PrimaryKey.WhereClause;
			Query	query = new Query(inConnMgr, sql, "empfringetypes", false);
			OwnerKey.AddWhereParms(query);
			DataTable	data = query.Run();
			query.Close();
			// If no type row matches, Rows[0] throws, so construction fails.
			Name = data.Rows[0]["Descr"] as string;
			// The (int) unboxing needs FringeType to arrive as a boxed int.
			mFringeType = (EmpFringe.EFringeTypes)(int)data.Rows[0]["FringeType"];
		}
		// ==============================================================================
		// === Enums ====================================================================
		// ==============================================================================
		//
		override public List<TestEnumValue> Enums
		{
			get
			{
				// Loads the choices on first read; while mEnums stays null, every read tries
				// again.
				if(mEnums == null)
					LoadEnums();
				return mEnums;
			}
			protected set
			{
				mEnums = value;
			}
		}
		//
		//
		//
		private void LoadEnums()
		{
			// Without mConnMgr the list stays null, and Value and AllowedOps are left unchanged.
			Enums = null;
			if(mConnMgr == null)
				return;
			string	sql = "SELECT PK_Index, Value FROM empfringeenums " +
						  "WHERE FK_EmpFringeTypes=@FK_EmpFringeTypes";
			Query		query = new Query(mConnMgr, sql, "empfringeenums", false);
	
			query.AddInputParameter("@FK_EmpFringeTypes", OwnerKey);
			DataTable	dt2 = query.Run();	
			query.Close();

			List<TestEnumValue>	enums = new List<TestEnumValue>(dt2.Rows.Count);
			TestEnumValue selected = null;
			foreach(DataRow row in dt2.Rows)
			{
				// PK_Index is unboxed as long and then narrowed to int; a DBNull Value text
				// becomes a null label.
				TestEnumValue	item = new TestEnumValue(row["Value"] as string, (int)(long)row["PK_Index"]);
				
				enums.Add(item);
				// Keeps an earlier selection whose code still exists: with a current Value code of
				// 7 and a row with code 7, that row's item is selected.
				if(Value != null)
				{
					if(Value is TestValue_Enum)
						if(((TestValue_Enum)Value).Value.Code == item.Code)
							selected = item;
			}
			}
			AllowedOps = EOperations.eEquality;
			Enums = enums;
			// With no match, the first choice is selected; an empty list leaves the selection
			// null.
			if(selected == null && enums.Count > 0)
				selected = enums[0];
			Value = new TestValue_Enum(selected);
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
		public override void SetTest(uint inTest)
		{
			// Unlike Dep_Auth there is no early exit, so calling this again always resets Value to
			// its default.
			Test = inTest;
			switch((ETest)inTest)
			{
			case ETest.ePresent:
			// Any unknown test number falls in with ePresent and gets a Boolean equality test.
			default:
				AllowedOps = EOperations.eEquality;
				Value = new TestValue_Bool(true);
				break;

			case ETest.eValue:
                switch(mFringeType)
				{
				case EmpFringe.EFringeTypes.eBoolean:
					AllowedOps = EOperations.eEquality;
					Value = new TestValue_Bool(true);
					break;

				case EmpFringe.EFringeTypes.eNumber:
					AllowedOps = EOperations.eDateTime;
					Value = new TestValue_Numeric(0);
					break;

				case EmpFringe.EFringeTypes.eString:
				case EmpFringe.EFringeTypes.eURL:
					AllowedOps = EOperations.eStrings;
					Value = new TestValue_String("");
					break;

				case EmpFringe.EFringeTypes.eDate:
					AllowedOps = EOperations.eDateTime;
					Value = new TestValue_Date(DateTime.Today);
					break;

				case EmpFringe.EFringeTypes.eDateTime:
					AllowedOps = EOperations.eDateTime;
					// Date-time types default to the current moment, while date types default to
					// midnight today.
					Value = new TestValue_Date(DateTime.Now);
					break;

				case EmpFringe.EFringeTypes.eDocument:
					AllowedOps = EOperations.eEquality;
					Value = new TestValue_Bool(true);
					break;

				case EmpFringe.EFringeTypes.eEnumeration:
					// LoadEnums sets AllowedOps and Value itself, keeping a matching earlier
					// selection.
					LoadEnums();
					break;
				}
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
			switch(inTest)
			{
			case ETest.ePresent:	return "Present";
			case ETest.eValue:		return "Value";				
				// ---------------
			}
			return "Unknown";
		}
		//
		//
		//
		public override List<TestOptions> GetTestOptions()
		{
			List<TestOptions>	retval = new List<TestOptions>();
			// Document types offer only the presence test.
			if(mFringeType == EmpFringe.EFringeTypes.eDocument)
				Add(retval, (uint)ETest.ePresent);
			else
			{
				Add(retval, (uint)ETest.ePresent);
				Add(retval, (uint)ETest.eValue);
			}
			return retval;
		}
		// ==============================================================================
		// === Clone ====================================================================
		// ==============================================================================
		//
		public Dep_Fringe(Dep_Fringe inDep) : base(inDep)
		{
			// Copies the connection so the clone can still load its enumeration choices.
			mConnMgr = inDep.mConnMgr;
		}
		//
		//
		//
		public override CriteriaDeps Clone()
		{
			return new Dep_Fringe(this);
		}
		// ==============================================================================
		// === Evaluate =================================================================
		// ==============================================================================
		//
		public override bool Evaluate(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrepData inPrepData, EvalLog inLog, OwnerData inOwnerData)
		{
			List<DataRow> rows = GetRows(inConnMgr, inPrepData, "Fringe", inEmployeeKey, "FK_EmpFringeTypes", "empfringes");
			if(rows.Count == 0)
			{
				inLog.Test(Name, "Value", "Person does not have this fringe record", true);
				// No record fails whatever the test expects, even Present == false.
				return false;		// did not pass criteria
			}
			foreach(DataRow row in rows)
				try
				{
					// An invalid cast or DBNull unboxing in one row is caught here, and the loop
					// goes on to the next row.
					if(Evaluate(row, inLog))
						return true;
				}
				catch(Exception e)
				{
					inLog.Error("Exception: " + e.Message);
				}
			return false;
		}
		//
		//
		//
		private bool Evaluate(DataRow row, EvalLog inLog)
		{
			bool retval = true;

			switch((ETest)Test)
			{
			case ETest.ePresent:
				// For documents, presence means Value_Ref is set; the Boolean Value is not
				// consulted.
				if(mFringeType == EmpFringe.EFringeTypes.eDocument)
				{
					retval = !row.IsNull("Value_Ref");
					inLog.Test(Name, "Value", "Document field", retval);
					return retval;
				}
				else
				{					
					// For other types any row counts as present, so the result is Value itself and
					// Present == false fails whenever a record exists.
					TestValue_Bool	test_value_bool = (TestValue_Bool)Value;
					inLog.Test(Name, "Present", "Found fringe", test_value_bool.Value);
					return test_value_bool.Value;
				}

			case ETest.eValue:
			{
				switch(mFringeType)
				{
				case EmpFringe.EFringeTypes.eBoolean:
				{
					TestValue_Bool	test_value_bool = (TestValue_Bool)Value;
					// false is passed to ExtractBool as the fallback for this column.
					Boolean bool_value = Query.ExtractBool(row, "Value_Bool", false);
					retval = (bool_value == test_value_bool.Value);
					inLog.Test(Name, "Value", "Boolean field", retval);
					return retval;
				}
					// ---------------
				case EmpFringe.EFringeTypes.eNumber:
				{
					TestValue_Numeric	test_value_numeric = (TestValue_Numeric)Value;
					// The (decimal) unboxing throws on DBNull or non-decimal data, and the row
					// loop catches it.
					decimal				value = (decimal)row["Value_Number"];
					retval = DoCompare(value, test_value_numeric);
					inLog.Test(Name, "Value", "Numeric field", retval);
					return retval;
				}
					// ---------------
				case EmpFringe.EFringeTypes.eString:
				case EmpFringe.EFringeTypes.eURL:
				{
					TestValue_String	test_value_string = (TestValue_String)Value;
					// A DBNull string becomes null before it reaches DoCompare.
					string				value = row["Value_String"] as string;
					retval = DoCompare(value, test_value_string);
					inLog.Test(Name, "Value", "String field", retval);
					return retval;
				}
					// ---------------
				case EmpFringe.EFringeTypes.eDate:
				{
					TestValue_Date	test_value_date = (TestValue_Date)Value;
					DateTime		value = (DateTime)row["Value_DateTime"];
					retval = DoCompare(value, test_value_date);
					inLog.Test(Name, "Value", "Date field", retval);
					return retval;
				}
					// ---------------
				case EmpFringe.EFringeTypes.eDateTime:
				{
					TestValue_DateTime	test_value_datetime = (TestValue_DateTime)Value;
					DateTime			value = (DateTime)row["Value_DateTime"];
					retval = DoCompare(value, test_value_datetime);
					inLog.Test(Name, "Value", "Date-time field", retval);
					return retval;
				}
					// ---------------
				case EmpFringe.EFringeTypes.eDocument:
				{
					TestValue_Bool	test_value_bool = (TestValue_Bool)Value;
					// Same as the document presence check: the row passes when Value_Ref is set.
					retval = !row.IsNull("Value_Ref");
					inLog.Test(Name, "Value", "Document field", retval);
					return retval;
				}
					// ---------------
				case EmpFringe.EFringeTypes.eEnumeration:
				{
					// An enumeration with no value set never passes.
					if(row.IsNull("Value_Ref"))
					{
						inLog.Test(Name, "Value", "Enum field is not set", false);
						return false;
					}
					TestValue_Enum	test_value_enum = (TestValue_Enum)Value;
					// Value_Ref holds the choice's PK_Index, unboxed as long and then narrowed to
					// int to match TestEnumValue codes.
					int				enum_value = (int)(long)row["Value_Ref"];
					// Only equal and not-equal are handled; any other operator leaves retval at
					// its initial true.
					switch(SelectedOp)
					{
					case EOperations.eEqual:			retval = (enum_value == test_value_enum.Value.Code);
						break;
					case EOperations.eNotEqual:			retval = (enum_value != test_value_enum.Value.Code);
						break;
					}
					inLog.Test(Name, "Value", "Enum field", retval);
					return retval;
				}
				default:
					// A fringe kind with no case here logs an error and fails the row.
					inLog.Error("Unknown enum type: " + mFringeType.ToString());
					return false;
				}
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
			// Collects the OwnerKey index of every Dep_Fringe into a comma-separated list, for
			// example "3, 12".
			string	deps = "";
			foreach(CriteriaDeps dep_base in inDeps)
				if(dep_base is Dep_Fringe)
				{
					if(first)
						first = false;
					else
						deps += ", ";
					deps += ((Dep_Fringe)dep_base).OwnerKey.Index;
				}
			// With no Dep_Fringe present, no query runs and PrepData is left unchanged.
			if(deps.Length == 0)	// No Deps?
				return;
			//
			// ------------------------
			// Build SQL
			// ------------------------
			//
			string sql = "SELECT * FROM empfringes WHERE FK_Employees IN " + inPrepData.EmployeeList_SQL +
				         "   AND FK_EmpFringeTypes IN (" + deps + ")";
			// EmployeeList_SQL is appended right after IN, so it must already include its own
			// parentheses.
			Query		q = new Query(inPrepData.ConnMgr, sql, "empfringes", false); 
			DataTable	dt = q.Run();
			q.Close();

			inPrepData.Add("Fringes", dt);
		}
	}
}
