/*
 * Decides whether an employee record passes one configured employee test (active, on leave, hire
 * date or term date), extending the person-level test set that it falls back to for every other
 * test code. SetTest picks the allowed operators and a default comparison value for the chosen
 * code. Evaluate loads the person rows through the inherited GetRows, which uses prepared bulk
 * data when present. The result is true when any row passes, or, for the presence test, when rows
 * exist.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace HQ.CriteriaSys {
	///<summary>Dep_Employee is used to automatically create dependants that are related to the Employee
	///class.</summary>
	public class Dep_Employee : Dep_Person {
		#region Construction and rebuilding

		/// <summary>
		/// Rebuilds a saved dependency from its stored row; the base constructors restore the test
		/// state.
		/// </summary>
		public Dep_Employee( ConnMgr inConnMgr, DataRow inRow)
			: base( inConnMgr, inRow) {
		}
		/// <summary>
		/// The base constructor first selects the presence test (code 0), so switching to eActive
		/// here changes Test and is not skipped by the unchanged-test shortcut in SetTest.
		/// </summary>
		public Dep_Employee( ConnMgr inConnMgr)
			: base( inConnMgr, PrimaryKey.EOwner.eEmployee) {
			SetTest( ETest.eActive);
			SelectedOp = EOperations.eEqual;
		}

		#endregion

		#region Test Management

		/// <summary>
		/// Codes start at 100 so they never collide with Dep_Person.ETest (0 to 19); every method
		/// here checks these codes first and passes any other code to the base class.
		/// </summary>
		public new enum ETest {
			eActive          = 100,
			eOnLeave         = 101,
			eHireDate        = 102,
			eTermDate        = 103
		};

		public void SetTest( ETest inTest) {
			SetTest( (uint)inTest);
		}
		/// <summary>
		/// Returning early when the code is unchanged keeps the Value and operators already chosen;
		/// a new code resets Value to its default (true, or today's date).
		/// </summary>
		public override void SetTest(uint inTest) {
			if ( Test == inTest) {
				return;
			}

			Test = inTest;
			ETest t = (ETest)inTest;

			switch( t) {
				case ETest.eActive:
				case ETest.eOnLeave:
					AllowedOps = EOperations.eEquality;
					Value = new TestValue_Bool( true);
					break;
				case ETest.eHireDate:
				case ETest.eTermDate:
					AllowedOps = EOperations.eDateTime;
					Value = new TestValue_Date( DateTime.Today);
					break;
				default:
					base.SetTest( inTest);
					break;
			}

		}

		public override string TestString( uint inTest) {
			return TestString( (ETest)inTest);
		}
		/// <summary>
		/// Any code not listed is cast to the base enum, so base codes such as 0 still yield their
		/// base names ("Present").
		/// </summary>
		public string TestString( ETest inTest) {
			switch( inTest) {
				case ETest.eActive:      return "Active";
				case ETest.eOnLeave:     return "On Leave";
				case ETest.eHireDate:    return "Hire Date";
				case ETest.eTermDate:    return "Term Date";
			}
			return base.TestString( (Dep_Person.ETest)inTest);
		}
		/// <summary>
		/// The four employee tests are appended after the full person list, so the base options
		/// keep their order.
		/// </summary>
		public override List<TestOptions> GetTestOptions() {
			List<TestOptions> list = base.GetTestOptions();

			Add( list, (uint)ETest.eActive);
			Add( list, (uint)ETest.eOnLeave);
			Add( list, (uint)ETest.eHireDate);
			Add( list, (uint)ETest.eTermDate);
			return list;
		}

		#endregion

		public Dep_Employee( Dep_Employee inDep)
			: base( inDep) {
			// Just a copy constructor
		}

		#region Evaluation

		public override CriteriaDeps Clone() {
			return new Dep_Employee( this);
		}

		/// <summary>
		/// Test 0 is the inherited presence test and is settled by the row count alone; any other
		/// test passes if at least one row passes the private Evaluate.
		/// </summary>
		public override bool Evaluate( ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrepData inPrepData, EvalLog inLog, OwnerData inOwnerData) {
			List<DataRow> rows = GetRows( inConnMgr, inPrepData, inEmployeeKey);
			
			if( Test == 0) {
				TestValue_Bool valueBool = (TestValue_Bool)Value;
				// With Value true, one or more rows pass; with Value false, the test passes only
				// when no rows were found, e.g. 0 rows gives !false = true.
				bool isTrue = rows.Count > 0 ? valueBool.Value : !valueBool.Value;
				inLog.Test( Name, "Present", "Found " + rows.Count + " employees", isTrue);
				return isTrue;
			}

			foreach( DataRow row in rows) {
				if ( Evaluate( row, inLog)) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Inside this class the call from the public Evaluate binds to this private overload,
		/// which hides the base one; unknown codes are sent back to the base version.
		/// </summary>
		private bool Evaluate( DataRow row, EvalLog inLog) {
			bool success = true;
			int classification    = (int)(long)row["Classification"];
			Employee.EStatus personStatus = (Employee.EStatus)(int)(long)row["Status"];

			// Classification 200 is the code that Dep_Person pairs with
			// Employee.EClassification.eEmployee, so rows of other classifications fail every
			// employee test here.
			if ( classification != 200) {
				inLog.Test( Name, "Employee", "Person is not an employee", false);
				return false;
			}

			ETest test = (ETest)Test;
			switch (test) {
				case ETest.eActive: {
						TestValue_Bool valueBool = (TestValue_Bool)Value;

						// Both eActive and eHolding count as active; the result is the stored bool
						// for an active employee and its negation otherwise, so a Value of false
						// selects inactive employees.
						success = ( personStatus == Employee.EStatus.eActive || personStatus == Employee.EStatus.eHolding);
						if( success) {
							inLog.Test( Name, "Active", "Employee is active", valueBool.Value);
							return valueBool.Value;
						}

						inLog.Test( Name, "Active", "Employee is not active", !valueBool.Value);
						return !valueBool.Value;
					}

				case ETest.eOnLeave: {
						TestValue_Bool valueBool = (TestValue_Bool)Value;

						success = (personStatus == Employee.EStatus.eHolding);
						if( success) {
							inLog.Test( Name, "Active", "Employee is on leave", valueBool.Value);
							return valueBool.Value;
						}

						inLog.Test( Name, "Active", "Employee is not on leave", !valueBool.Value);
						return !valueBool.Value;
					}

				// A missing date fails whatever operator is selected; otherwise the stored date is
				// compared with the test value through DoCompare.
				case ETest.eHireDate: {
						TestValue_Date valueDate;
						DateTime date;

						if(row.IsNull("HireDate")) {
							inLog.Test( Name, "Hire Date", "Employee has no hire date", false);
							return false;
						}

						valueDate = (TestValue_Date)Value;
						date = (DateTime)row["HireDate"];
						success = DoCompare( date, valueDate);
						inLog.Test( Name, "Hire Date", "Compare hire date to " + valueDate.Value.ToShortDateString(), success);
						return success;
					}
				case ETest.eTermDate: {
						TestValue_Date valueDate;
						DateTime date;

						if(row.IsNull("TermDate")) {
							inLog.Test( Name, "Term Date", "Employee has no term date", false);
							return false;
						}

						valueDate = (TestValue_Date)Value;
						date = (DateTime)row["TermDate"];
						success = DoCompare( date,valueDate);
						inLog.Test( Name, "Term Date", "Compare term date to " + valueDate.Value.ToShortDateString(), success);
						return success;
					}

				default: {
						return base.Evaluate( row, inLog);
					}
			}
		}

		#endregion
	}
}
