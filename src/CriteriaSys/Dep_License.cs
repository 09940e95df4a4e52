using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace HQ.CriteriaSys
{
	// **********************************************************************
	/// <summary>
	/// Class for license evaluation
	/// </summary>
	// **********************************************************************
	public class Dep_License : CriteriaDeps
		{
		public enum ETest
			{
			ePresent,
			eValid,
			eExpired,
			eExpiration,
			eComment,
			eNum1,
			eNum2
			}

// =============================================================================
/// <since>3.4.1.18</since>
// -----------------------------------------------------------------------------
		public Dep_License(ConnMgr inConnMgr, DataRow inRow)
			: base (inRow)
				{
				// A license type that cannot be found gets the name "Unknown" instead of an error.
				Name = Query.QuickQuery (inConnMgr, OwnerKey, "licensetypes",
											"Descr", "Unknown");
				}

// =============================================================================
/// <summary>
/// For creating a NEW dependency (that is, not constructed from a record in the
/// Criteria Dependency table. The default is to require that they be valid.
/// </summary>
/// <since>3.4.1.18</since>
// -----------------------------------------------------------------------------
		public Dep_License (ConnMgr inConnMgr, PrimaryKey inTypesKey)
			: base (PrimaryKey.EOwner.eLicense, inTypesKey)
			{
			// Test starts at 0 (ePresent), so without this call the early return in SetTest would
			// be skipped only because the values differ.
			SetTest (ETest.eValid);
			SelectedOp = EOperations.eEqual;

			Name = Query.QuickQuery (inConnMgr, inTypesKey, "licensetypes",
								"Descr", "Unknown");
			}


// =============================================================================
		public void SetTest (ETest inTest)
			{
			SetTest ((uint)inTest);
			}

// =============================================================================
/// <summary>
/// Used when we're constructed from data in the ctor
/// </summary>
/// <since>3.4.1.21</since>
// -----------------------------------------------------------------------------
		public override void SetTest (uint inTest)
			{
			// This can kill us, because the test form calls us 4-5 times,
			// loading a new value each time, thus losing the previous thing
			if (Test == inTest)
				return;
			// Reselecting the current test returns early, which keeps the value the user already
			// entered.
			Test = inTest;
			ETest				lTest = (ETest)inTest;
			switch (lTest)
				{
				case ETest.eExpiration:
					AllowedOps = EOperations.eAllOps;
					Value = new TestValue_Date (DateTime.Today);
					break;
				case ETest.eComment:
				case ETest.eNum1:
				case ETest.eNum2:
					AllowedOps = EOperations.eAllOps;
					Value = new TestValue_String ("");
					break;
				default:
					// Present, Valid and Expired all take a yes/no value that defaults to true.
					AllowedOps = EOperations.eEquality;
					Value = new TestValue_Bool (true);
					break;
				}
			}

// =============================================================================
		public override string TestString (uint inTest)
			{
			return TestString ((ETest)inTest);
			}

// =============================================================================
/// <summary>
/// Returns a string associated with this value. These are displayed in the test's
/// form.
/// </summary>
/// <since>3.4.1.18</since>
// -----------------------------------------------------------------------------
		public string TestString (ETest inTest)
			{
			switch (inTest)
				{
				case ETest.ePresent:
					return "Present";
				case ETest.eValid:
					return "Valid";
				case ETest.eExpired:
					return "Expired";
				case ETest.eExpiration:
					return "Expiration";
				case ETest.eComment:
					return "Comment";
				case ETest.eNum1:
					return "Number 1";
				case ETest.eNum2:
					return "Number 2";
				}
			return "Unknown";
			}

// =============================================================================
/// <summary>
/// This must return all the types that can be selected into the combobox.
/// </summary>
/// <since>3.4.1.18</since>
// -----------------------------------------------------------------------------
		public override List<TestOptions> GetTestOptions()
			{
			List<TestOptions>	lOptions = new List<TestOptions> ();

			Add (lOptions, (uint)ETest.ePresent);
			Add (lOptions, (uint)ETest.eValid);
			Add (lOptions, (uint)ETest.eExpired);
			Add (lOptions, (uint)ETest.eExpiration);
			Add (lOptions, (uint)ETest.eComment);
			Add (lOptions, (uint)ETest.eNum1);
			Add (lOptions, (uint)ETest.eNum2);

			return lOptions;
			}

// =============================================================================
		public Dep_License(Dep_License inDep)
			: base (inDep)
				{}

// =============================================================================
		public override CriteriaDeps Clone ()
			{
			return new Dep_License (this);
			}

// =============================================================================
		public override bool Evaluate (ConnMgr inConnMgr, PrimaryKey inEmployeeKey,
										PrepData inPrepData, EvalLog inLog,
										OwnerData inOwnerData)
			{
			List<DataRow>	lRows = GetRows (inConnMgr, inPrepData, "Licenses",
								inEmployeeKey, "FK_LicenseTypes", "licenses");
			// Present with Value true passes when at least one license of this type exists; with
			// false it passes when there is none.
			if (Test == (uint)ETest.ePresent)
				{
				TestValue_Bool	lValue = (TestValue_Bool)Value;
				bool			lTest = lRows.Count > 0
												? lValue.Value : !lValue.Value;
				inLog.Test (Name, TestString (Test),
							"Found " + lRows.Count.ToString () + " licenses", lTest);
				return lTest;
				}
			else	// If we need a value, iterate until we find a match
				{
				// Every test other than Present fails for a person who holds no license of this
				// type.
				if (lRows.Count == 0)
					{
					inLog.Test (Name, TestString (ETest.ePresent),
								"Person has no such license", false);
					return false;
					}
				foreach (DataRow lRow in lRows)
					{
					// Passes as soon as any one license of this type matches.
					if (Evaluate (lRow, inLog))
						return true;
					}
				return false;
				}
			}

// =============================================================================
		private bool Evaluate (DataRow row, EvalLog inLog)
			{
			bool			lTest = true;
			ETest			lTest2 = (ETest)Test;
			switch (lTest2)
				{
				case ETest.ePresent:
					TestValue_Bool	lValue = (TestValue_Bool)Value;
					inLog.Test (Name, TestString (Test), "Found licenses", lValue.Value);
					return lValue.Value;

				case ETest.eValid:
					TestValue_Bool	lValue2 = (TestValue_Bool)Value;
					// A license flagged invalid counts as not valid, whatever its expiry date
					// says.
					if (!Query.ExtractBool (row, "Valid"))
						{
						inLog.Test (Name, TestString (Test), "License is flagged as invalid", !lValue2.Value);
						return !lValue2.Value;
						}
					// With no expiration date the license counts as valid, so the result is just
					// the wanted value.
					if (row.IsNull ("Exp"))
						return lValue2.Value;
					DateTime	lDate = (DateTime)row["Exp"];
					// Expiring today still counts as valid, for example an expiry equal to today
					// gives true >= true.
					lTest = lDate.Date >= DateTime.Today == lValue2.Value;
					inLog.Test (Name, TestString (Test), "License expired", lTest);
					return lTest;

				case ETest.eExpired:
					TestValue_Bool	lValue3 = (TestValue_Bool)Value;
					// With no expiration date the license counts as expired when the wanted value
					// is true; there is no log entry for this path.
					if (row.IsNull ("Exp"))
						return lValue3.Value;
					DateTime	lDate2 = (DateTime)row["Exp"];
					// Strictly before today counts as expired, so a license expiring today is not
					// expired.
					lTest = lDate2.Date < DateTime.Today ? lValue3.Value : !lValue3.Value;
					inLog.Test (Name, TestString (Test), "License expired", lTest);
					return lTest;

				case ETest.eExpiration:
					if (row.IsNull ("Exp"))
						{
						// With no date, only the "empty" operation passes.
						lTest = SelectedOp == EOperations.eEmpty;
						inLog.Test (Name, TestString (Test), "License has no expiration date", lTest);
						return lTest;
						}
					DateTime	lDate3 = (DateTime)row["Exp"];
					TestValue_Date	lValue4 = (TestValue_Date)Value;
					lTest = DoCompare (lDate3, lValue4);
					inLog.Test (Name, TestString(Test), "License expires on " + lDate3.ToShortDateString (), lTest);
					return lTest;

				case ETest.eComment:
					// A null comment is passed to DoCompare as null.
					string			lText = row["Comment"] as string;
					TestValue_String	lValue5 = (TestValue_String)Value;
					lTest = DoCompare (lText, lValue5);
					inLog.Test (Name, TestString (Test), "Compare comment", lTest);
					return lTest;

				case ETest.eNum1:
					string			lText2 = row["Num1"] as string;
					TestValue_String	lValue6 = (TestValue_String)Value;
					lTest = DoCompare (lText2, lValue6);
					inLog.Test (Name, TestString (Test), "Compare number field", lTest);
					return lTest;

				case ETest.eNum2:
					string			lText3 = row["Num2"] as string;
					TestValue_String	lValue7 = (TestValue_String)Value;
					lTest = DoCompare (lText3, lValue7);
					inLog.Test (Name, TestString (Test), "Compare number field", lTest);
					return lTest;

				default:
					inLog.Error ("Unknown ETest: " + Test.ToString ());
					return false;
				}
			}

// =============================================================================
/// <summary>
/// Prep all licenses on which our employee AND all employees depend in this
/// instance. This might seem like a lot, but (a) it's faster than hitting
/// the database each time and (b) it's generally no worse. Most people only
/// have a few licenses.
///
/// Unlike other prep's, this one preps for ALL licenses in the dependency
/// list because those can occur in the middle of other dependencies and we have no
/// knowledge, at this moment, of what's paying attention to what.
/// </summary>
/// <since>3.4.1.21</since>
// -----------------------------------------------------------------------------
		public static void Prep (PrepData inPrepData, List<CriteriaDeps> inDeps)
			{
			// Stick out pk_index's into a where clause IN (,,)
			bool	lFirst = true;
			// Keys are integers joined by commas, for example license types 2 and 7 give "2, 7".
			string	lInClause = "";
			foreach (CriteriaDeps lDep in inDeps)
				{
				if (lDep is Dep_License)
					{
					if (lFirst)
						lFirst = false;
					else
						lInClause += ", ";
					lInClause += ((Dep_License)lDep).OwnerKey.Index.ToString ();
					}
				}

			// If we have nothing to include in the query, we're done
			if (lInClause.Length == 0)
				return;

			// Only get the fields we need for the set of employees at hand
			// for all criteria in our IN clause.
			string	lSQL = @"SELECT * FROM licenses WHERE FK_Employees IN "
									+ inPrepData.EmployeeList_SQL + @"
							   AND FK_LicenseTypes IN (" + lInClause + ")";

			Query	lQuery = new Query (inPrepData.ConnMgr, lSQL, "licenses", false);

			DataTable	lTable = lQuery.Run ();
			lQuery.Close ();
			inPrepData.Add ("Licenses", lTable);
			}

// =============================================================================
/// <summary>
/// Static to convert from employee-record form into prep form
/// </summary>
// -----------------------------------------------------------------------------
		public static void Prep (PrepData inPrepData, PrimaryKey inEmployeeKey,
									ArrayList inItems)
			{
			if (inItems == null || inItems.Count == 0)
				return;

			// Create a fake "licenses" table that corresponds to the SQL table
			DataTable	lTable = new DataTable ("licenses");
			lTable.Columns.Add ("FK_Employees", typeof (long));
			lTable.Columns.Add ("FK_LicenseTypes", typeof (long));
			lTable.Columns.Add ("Exp", typeof (DateTime));
			lTable.Columns.Add ("Valid", typeof (byte));
			lTable.Columns.Add ("Num1", typeof (string));
			lTable.Columns.Add ("Num2", typeof (string));
			lTable.Columns.Add ("BadgeCode", typeof (long));

			// Fill it from the incoming table
			foreach (Employee.EmpLicense lIn in inItems)
				{
				DataRow	lOut = lTable.NewRow ();
				lOut["FK_Employees"] = inEmployeeKey.Index;
				lOut["FK_LicenseTypes"] = lIn.LicenseTypeKey.Index;
				// A null expiry is stored as DBNull so the IsNull checks in Evaluate see it as no
				// expiration date.
				lOut["Exp"] = (object)lIn.Exp ?? DBNull.Value;
				lOut["Valid"] = lIn.Valid;
				lOut["Num1"] = lIn.Num1;
				lOut["Num2"] = lIn.Num2;
				lOut["BadgeCode"] = lIn.BadgeCode;
				lTable.Rows.Add (lOut);
				}
			// Uses the same "Licenses" key as the SQL prep, so Evaluate reads either source the
			// same way.
			inPrepData.Add ("Licenses", lTable);
			}
		}
}
