/*
 * Evaluates one configured test against a person's row from the employees table, covering names,
 * dates, age, photo, division, gender, rank, title and affirmative-action status. SetTest chooses
 * the test code, its allowed operators and a default value, and for list-style tests it fills
 * Enums from fixed entries or lookup tables. Prep loads rows for every employee in a batch into
 * PrepData under "Person", and GetRows reads from there, falling back to a single-employee query
 * when PrepData gives nothing. Evaluate passes when any returned row passes the chosen test, and
 * each decision is written to the EvalLog.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace HQ.CriteriaSys
{
	///<summary>Dep_Person is used to automatically create dependants that are related to the person
	///class.</summary>
	public class Dep_Person : CriteriaDeps
	{
		#region Construction and rebuilding

		/// <summary>
		/// mConnMgr is kept because SetTest and several Evaluate cases run their own queries
		/// through it.
		/// </summary>
		public Dep_Person( ConnMgr inConnMgr, DataRow inRow)
			: base( inRow, inConnMgr)
		{
			mConnMgr = inConnMgr;
			Name = "Attributes"; ;
		}
		/// <summary>
		/// mConnMgr has to be assigned before SetTest, since the lookup-table tests query through
		/// it.
		/// </summary>
		public Dep_Person( ConnMgr inConnMgr)
	: base( PrimaryKey.EOwner.ePerson, null, inConnMgr)
		{
			mConnMgr = inConnMgr;
			Name = "Attributes"; ;
			SetTest( Dep_Person.ETest.ePresent);
			SelectedOp = EOperations.eEqual;
		}
		/// <summary>
		/// Lets derived classes such as Dep_Employee set their own owner type while keeping the
		/// same defaults.
		/// </summary>
		public Dep_Person( ConnMgr inConnMgr, PrimaryKey.EOwner inOwner)
			: base( inOwner, null, inConnMgr)
		{
			mConnMgr = inConnMgr;
			Name = "Attributes"; ;
			SetTest( Dep_Person.ETest.ePresent);
			SelectedOp = EOperations.eEqual;
		}
		/// <summary>
		/// Reads the first row returned, so at least one employee must match the owner key; the
		/// name becomes "FirstName LastName".
		/// </summary>
		protected void LookupName( ConnMgr inConnMgr)
		{
			string sql;
			Query query;
			DataTable table;

			sql = "SELECT FirstName, LastName FROM employees WHERE " + PrimaryKey.WhereClause;
			query = new Query( inConnMgr, sql, "employees");
			OwnerKey.AddWhereParms( query);
			table = query.Run();
			query.Close();

			Name = string.Format( "{0} {1}", table.Rows[0]["FirstName"], table.Rows[0]["LastName"]);
		}
		#endregion

		#region Test Management

		/// <summary>
		/// The values are implicit, running from 0 for ePresent to 19 for eAAPStatus; Evaluate
		/// treats Test == 0 as the presence test.
		/// </summary>
		public enum ETest
		{
			ePresent,
			eComment,
			eAge,
			eStatus,
			eClassification,
			eSSN,
			eDOB,
			ePOB,
			eFName,
			eLName,
			eMName,
			eSuffix,
			eHasPhoto,
			ePhotoDate,
			eHomeDivision,
			eAnyDivision,
			eGender,
			eRank,
			eTitle,
			eAAPStatus
		};

		public void SetTest( ETest inTest)
		{
			SetTest( (uint)inTest);
		}
		/// <summary>
		/// Unlike the derived override, this always resets Value even when the code is unchanged;
		/// enum-style tests rebuild Enums and start Value at its first entry.
		/// </summary>
		public override void SetTest(uint inTest)
		{
			Test = inTest;
			ETest t = (ETest)inTest;

			switch( t)
			{
				case ETest.eComment:
				case ETest.eSSN:
				case ETest.ePOB:
				case ETest.eFName:
				case ETest.eLName:
				case ETest.eMName:
				case ETest.eSuffix:
					AllowedOps = EOperations.eStrings;
					Value = new TestValue_String( "");
					break;
				case ETest.eAge:
					AllowedOps = EOperations.eDateTime;
					Value = new TestValue_Numeric(21);
					break;
				case ETest.eStatus:
					Enums = new List<TestEnumValue>();
					Enums.Add( new TestEnumValue( Employee.Status( Employee.EClassification.eUnknown, Employee.EStatus.eUnknown), (int)-1));
					Enums.Add( new TestEnumValue( Employee.Status( Employee.EClassification.eUnknown, Employee.EStatus.eSetup), (int)-1));
					Enums.Add( new TestEnumValue( Employee.Status( Employee.EClassification.eUnknown, Employee.EStatus.ePending), (int)-1));
					Enums.Add( new TestEnumValue( Employee.Status( Employee.EClassification.eUnknown, Employee.EStatus.eActive), (int)-1));
					Enums.Add( new TestEnumValue( Employee.Status( Employee.EClassification.eUnknown, Employee.EStatus.eHolding), (int)-1));
					Enums.Add( new TestEnumValue( Employee.Status( Employee.EClassification.eUnknown, Employee.EStatus.eExpired), (int)-1));
					Enums.Add( new TestEnumValue( Employee.Status( Employee.EClassification.eUnknown, Employee.EStatus.eInactive), (int)-1));
					AllowedOps = EOperations.eDateTime;
					Value = new TestValue_Enum( Enums[0]);
					break;
				// Each entry pairs a display string with the stored classification code, e.g.
				// eEmployee with 200.
				case ETest.eClassification:
					Enums = new List<TestEnumValue>();
					Enums.Add( new TestEnumValue( Employee.Classification( Employee.EClassification.eEmployee), 200));
					Enums.Add( new TestEnumValue( Employee.Classification( Employee.EClassification.eApplicant), 100));
					Enums.Add( new TestEnumValue( Employee.Classification( Employee.EClassification.eContractor), 300));
					Enums.Add( new TestEnumValue( Employee.Classification( Employee.EClassification.eBadgingPerson), 500));
					Enums.Add( new TestEnumValue( Employee.Classification( Employee.EClassification.eAnonymous), 600));
					AllowedOps = EOperations.eDateTime;
					Value = new TestValue_Enum( Enums[0]);
					break;
				case ETest.eDOB:
				case ETest.ePhotoDate:
					AllowedOps = EOperations.eDateTime;
					Value = new TestValue_Date( DateTime.Today);
					break;
				// Value takes Enums[0], so the divisions query must return at least one active
				// division.
				case ETest.eHomeDivision:
				case ETest.eAnyDivision:
					BuildDivisionList();
					AllowedOps = EOperations.eEqual;
					Value = new TestValue_Enum( Enums[0]);
					break;
				case ETest.eGender:
					Enums = new List<TestEnumValue>( 2);
					Enums.Add( new TestEnumValue( "Male", 0));
					Enums.Add( new TestEnumValue( "Female", 1));
					AllowedOps = EOperations.eEqual;
					Value = new TestValue_Enum( Enums[0]);
					break;
				case ETest.eRank:
				{
					string sql;
					Query query;
					DataTable table;

					sql = "SELECT PK_Index, Descr FROM ranks ORDER BY Descr";
					query = new Query( mConnMgr, sql, "ranks");
					table = query.Run();
					query.Close();

					Enums = new List<TestEnumValue>();
					// The extra "No rank" entry uses code 0, which Evaluate matches against a row
					// whose FK_Ranks is null.
					Enums.Add( new TestEnumValue( "No rank", 0));
					foreach( DataRow row in table.Rows)
					{
						Enums.Add( new TestEnumValue( row["Descr"] as string, (int)(long)row["PK_Index"]));
					}

					AllowedOps = EOperations.eDateTime;
					Value = new TestValue_Enum( Enums[0]);
					break;
				}
				case ETest.eTitle:
				{
					string sql;
					Query query;
					DataTable table;

					sql = "SELECT PK_Index, Descr FROM titles ORDER BY Descr";
					query = new Query( mConnMgr, sql, "ranks");
					table = query.Run();
					query.Close();

					// No extra entry is added here, so Enums[0] requires the titles table to have
					// at least one row.
					Enums = new List<TestEnumValue>();
					foreach( DataRow row in table.Rows)
					{
						Enums.Add( new TestEnumValue( row["Descr"] as string, (int)(long)row["PK_Index"]));
					}

					AllowedOps = EOperations.eDateTime;
					Value = new TestValue_Enum( Enums[0]);
					break;
				}
				case ETest.eAAPStatus:
				{
					string sql;
					Query query;
					DataTable table;

					sql = "SELECT PK_Index, Descr FROM aaptypes ORDER BY Descr";
					query = new Query( mConnMgr, sql, "ranks");
					table = query.Run();
					query.Close();

					Enums = new List<TestEnumValue>();
					// The two negative codes are not table keys; Evaluate negates them to match
					// aaptypes.Type (-1 becomes 1, -2 becomes 2).
					Enums.Add( new TestEnumValue( "Veteran", -1));
					Enums.Add( new TestEnumValue( "Disabled", -2));
					foreach( DataRow row in table.Rows)
					{
						Enums.Add( new TestEnumValue( row["Descr"] as string, (int)(long)row["PK_Index"]));
					}

					AllowedOps = EOperations.eDateTime;
					Value = new TestValue_Enum( Enums[0]);
					break;
				}
				// ePresent and any unknown code become a bool test with a default of true.
				case ETest.ePresent:
				default:
					AllowedOps = EOperations.eEquality;
					Value = new TestValue_Bool( true);
					break;
			}
		}

		/// <summary>
		/// Only divisions with Active true are listed, keyed by PK_Index and shown by Name.
		/// </summary>
		protected void BuildDivisionList()
		{
			string sql;
			Query query;
			DataTable table;

			sql = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active";
			query = new Query( mConnMgr, sql, "divisions");
			query.AddInputParameter( "@Active", true);
			table = query.Run();
			query.Close();

			Enums = new List<TestEnumValue>( table.Rows.Count);
			foreach( DataRow row in table.Rows)
			{
				Enums.Add( new TestEnumValue( row["Name"] as string, (int)(long)row["PK_Index"]));
			}
		}
		public override string TestString( uint inTest)
		{
			return TestString( (ETest)inTest);
		}
		public string TestString( ETest inTest)
		{
			switch( inTest)
			{
				case ETest.eComment:        return "Comment";
				case ETest.ePresent:        return "Present";
				case ETest.eAge:            return "Age";
				case ETest.eStatus:         return "Status";
				case ETest.eClassification: return "Classification";
				case ETest.eSSN:            return "SSN";
				case ETest.eDOB:            return "DOB";
				case ETest.ePOB:            return "POB";
				case ETest.eFName:          return "First Name";
				case ETest.eLName:          return "Last Name";
				case ETest.eMName:          return "Middle Name";
				case ETest.eSuffix:         return "Suffix";
				case ETest.eHasPhoto:       return "Has Photo";
				case ETest.ePhotoDate:      return "Photo Date";
				case ETest.eHomeDivision:   return "Home Division";
				case ETest.eAnyDivision:    return "Any Division";
				case ETest.eGender:         return "Gender";
				case ETest.eRank:           return "Rank";
				case ETest.eTitle:          return "Title";
				case ETest.eAAPStatus:      return "AAP Status";
			}
			return "Unknown";
		}
		/// <summary>
		/// Options are added in display order, beginning with eAge rather than ePresent; the
		/// derived class appends its own tests after these.
		/// </summary>
		public override List<TestOptions> GetTestOptions()
		{
			List<TestOptions> list = new List<TestOptions>();

			Add( list, (uint)ETest.eAge);
			Add( list, (uint)ETest.eComment);
			Add( list, (uint)ETest.eSSN);
			Add( list, (uint)ETest.eDOB);
			Add( list, (uint)ETest.ePOB);
			Add( list, (uint)ETest.eFName);
			Add( list, (uint)ETest.eLName);
			Add( list, (uint)ETest.eMName);
			Add( list, (uint)ETest.eSuffix);
			Add( list, (uint)ETest.eHasPhoto);
			Add( list, (uint)ETest.ePhotoDate);
			Add( list, (uint)ETest.eGender);
			Add( list, (uint)ETest.eHomeDivision);
			Add( list, (uint)ETest.eAnyDivision);
			Add( list, (uint)ETest.eRank);
			Add( list, (uint)ETest.eTitle);
			Add( list, (uint)ETest.eAAPStatus);
			if( this != null)
			{
				Add( list, (uint)ETest.eStatus);
				Add( list, (uint)ETest.eClassification);
			}
			return list;
		}

		#endregion

		public Dep_Person( Dep_Person inDep)
			: base( inDep)
		{
			// Just a copy constructor
		}

		#region Evaluation

		public override CriteriaDeps Clone()
		{
			return new Dep_Person( this);
		}

		/// <summary>
		/// PrepData is asked for this employee's rows among the "Person" table loaded by Prep; a
		/// null answer, or no PrepData at all, triggers a direct query.
		/// </summary>
		protected List<DataRow> GetRows( ConnMgr inConnMgr, PrepData inPrepData,
										 PrimaryKey inEmployeeKey)
		{
			List<DataRow> rows = null;

			if( inPrepData != null)
			{
				rows = inPrepData.GetRows( "Person", inEmployeeKey, null, OwnerKey);
			}
			if( rows == null)
			{
				string sql;
				Query query;
				DataTable table;

				// The two subqueries attach HasPhoto (a photo count) and PhotoDate (the latest
				// photo date), which the eHasPhoto and ePhotoDate tests read.
				sql = "SELECT employees.*, (SELECT COUNT(*) FROM empphotos WHERE FK_Employees=@FK_Employees) AS HasPhoto, (SELECT MAX(`Date`) FROM empphotos WHERE FK_Employees=@FK_Employees) AS PhotoDate FROM employees WHERE PK_Index=@FK_Employees";
				query = new Query( inConnMgr, sql, "employees");
				query.AddInputParameter( "@FK_Employees", inEmployeeKey);
				table = query.Run();
				query.Close();

				rows = new List<DataRow>( table.Rows.Count);
				foreach( DataRow row in table.Rows)
					rows.Add( row);
			}

			return rows;
		}

		/// <summary>
		/// Test 0 (ePresent) is settled by whether any rows came back; for other tests the rows are
		/// OR-ed, so one passing row is enough.
		/// </summary>
		public override bool Evaluate( ConnMgr inConnMgr, PrimaryKey inEmployeeKey,
									   PrepData inPrepData, EvalLog inLog,
									   OwnerData inOwnerData)
		{
			List<DataRow> rows;

			rows = GetRows( inConnMgr, inPrepData, inEmployeeKey);
			if( Test == 0)
			{
				TestValue_Bool valueBool = (TestValue_Bool)Value;
				bool isTrue = rows.Count > 0 ? valueBool.Value : !valueBool.Value;
				inLog.Test( Name, "Present", "Found " + rows.Count + " people", isTrue);
				return isTrue;
			}

			foreach( DataRow row in rows)
			{
				if( Evaluate( row, inLog))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Each case reads the column it needs, compares it with Value, logs the outcome under this
		/// dependency's Name and returns it.
		/// </summary>
		protected bool Evaluate( DataRow row, EvalLog inLog)
		{
			TestValue_Bool valueBool;
			TestValue_Numeric valueNumeric;
			TestValue_Enum valueEnum;
			TestValue_String valueString;
			TestValue_Date valueDate;
			bool success = true;
			ETest test = (ETest)Test;

			switch( test)
			{
				case ETest.ePresent:
					valueBool = (TestValue_Bool)Value;
					inLog.Test( Name, "Present", "Found people", valueBool.Value);
					return valueBool.Value;
				case ETest.eAge:
				{
					DateTime birth;
					DateTime today;
					decimal age;

					// With no DOB on record, the age test passes only when the selected operator
					// is eEmpty.
					if( row.IsNull( "DOB"))
					{
						inLog.Test( Name, "Age", "DOB is not set", SelectedOp == EOperations.eEmpty);
						return SelectedOp == EOperations.eEmpty;
					}

					birth = (DateTime)row["DOB"];
					// The birthday is moved into the current year; when that day does not exist
					// this year (a leap-day birthday in a non-leap year) the constructor throws
					// and the day before is used.
					try
					{
						today = DateTime.Today;
						today = new DateTime( today.Year, birth.Month, birth.Day);
					}
					catch
					{
						today = DateTime.Today;
						today = new DateTime( today.Year, birth.Month, birth.Day - 1);
					}
					// Whole-year difference, then adjusted by the days between today and this
					// year's birthday over 365.25. Example: 30 years apart with the birthday 73
					// days ahead gives 30 - 73/365.25, about 29.8.
					age = today.Year - birth.Year;
					if( today < DateTime.Today)
					{
						age += (decimal)((DateTime.Today - today).TotalDays / 365.25);
					}
					else if( today > DateTime.Today)
					{
						age -= (decimal)((today - DateTime.Today).TotalDays / 365.25);
					}

					valueNumeric = (TestValue_Numeric)Value;
					success = DoCompare( age, valueNumeric);
					inLog.Test( Name, "Age", "Compare age to " + valueNumeric.Value, success);
					return success;
				}
				case ETest.eComment:
				{
					string comment = row["Comment"] as string;

					valueString = (TestValue_String)Value;
					success = DoCompare( comment, valueString);
					inLog.Test( Name, "Comment", "Compare comment", success);
					return success;
				}
				case ETest.eFName:
				{
					string name = row["FirstName"] as string;

					valueString = (TestValue_String)Value;
					success = DoCompare( name, valueString);
					inLog.Test( Name, "First name", "Compare name", success);
					return success;
				}
				case ETest.eLName:
				{
					string name = row["LastName"] as string;

					valueString = (TestValue_String)Value;
					success = DoCompare( name, valueString);
					inLog.Test( Name, "Last name", "Compare name", success);
					return success;
				}
				case ETest.eMName:
				{
					string name = row["MiddleName"] as string;

					valueString = (TestValue_String)Value;
					success = DoCompare( name, valueString);
					inLog.Test( Name, "Middle name", "Compare name", success);
					return success;
				}
				case ETest.eSuffix:
				{
					string name = row["Suffix"] as string;

					valueString = (TestValue_String)Value;
					success = DoCompare( name, valueString);
					inLog.Test( Name, "Suffix", "Compare name", success);
					return success;
				}
				case ETest.eSSN:
				{
					string ssn = row["SSN"] as string;

					valueString = (TestValue_String)Value;
					// The stripped form is written back into the test value itself, so it is that
					// form that DoCompare sees; the row's SSN is compared as read.
					valueString.Value = SSNFilter.Strip( valueString.Value);
					success = DoCompare( ssn, valueString);
					inLog.Test( Name, "SSN", "Compare SSN", success);
					return success;
				}
				case ETest.ePOB:
				{
					string pob = row["POB"] as string;

					valueString = (TestValue_String)Value;
					success = DoCompare( pob, valueString);
					inLog.Test( Name, "POB", "Compare POB", success);
					return success;
				}
				case ETest.eHasPhoto:
				{
					// HasPhoto is the photo count from GetRows or Prep; the result is whether
					// having a photo equals the stored bool.
					bool hasPhoto = (long)row["HasPhoto"] > 0;

					valueBool = (TestValue_Bool)Value;
					inLog.Test( Name, "Has Photo", "Checking for photo", hasPhoto == valueBool.Value);
					success = DoCompare( success, true);
					return hasPhoto == valueBool.Value;
				}
				case ETest.ePhotoDate:
				{
					DateTime photoDate;

					if( row.IsNull( "PhotoDate"))
					{
						inLog.Test( Name, "Photo Date", "Person has no photo", false);
						return false;
					}

					photoDate = (DateTime)row["PhotoDate"];
					valueDate = (TestValue_Date)Value;
					success = DoCompare( photoDate, valueDate);
					inLog.Test( Name, "Photo Date", "Comparing date of most recent photo", success);
					return success;
				}
				case ETest.eStatus:
				{
					Employee.EStatus personStatus = (Employee.EStatus)(int)(long)row["Status"];

					valueNumeric = (TestValue_Numeric)Value;
					success = DoCompare( (decimal)(int)personStatus, valueNumeric);
					inLog.Test( Name, "Status", "Compare status", success);
					return success;
				}
				case ETest.eClassification:
				{
					Employee.EClassification personStatus = (Employee.EClassification)(int)(long)row["Classification"];

					valueNumeric = (TestValue_Numeric)Value;
					success = DoCompare( (decimal)(int)personStatus, valueNumeric);
					inLog.Test( Name, "Classification", "Compare classification", success);
					return success;
				}
				// The match against the division code is routed through DoCompare with true, just
				// as the gender, rank, title and AAP tests do.
				case ETest.eHomeDivision:
					valueEnum = (TestValue_Enum)Value;
					success = ((int)(long)row["FK_Divisions"] == valueEnum.Value.Code);
					success = DoCompare( success, true);
					inLog.Test( Name, "Home Division", "Checking home division", success);
					return success;
				// The home division is checked first; if that fails, every division returned for
				// the employee is scanned.
				case ETest.eAnyDivision:
				{
					bool equal;

					valueEnum = (TestValue_Enum)Value;
					success = ((int)(long)row["FK_Divisions"] == valueEnum.Value.Code);
					success = DoCompare( success, true);
					if( success)
					{
						inLog.Test( Name, "Any Division", "Checking home division", success);
						return success;
					}
					if ( mConnMgr == null)
					{
						inLog.Error("mConnMgr is null");
						return false;
					}
					// FK_Employees is read from the row; the Prep query supplies it as an alias of
					// PK_Index.
					PrimaryKey key = new PrimaryKey( row, "FK_Employees", PrimaryKey.EOwner.eUnknown);

					foreach( PrimaryKey value in mConnMgr.GetAllDivisionsForEmployee(key))
					{
						if( value == (long)valueEnum.Value.Code)
						{
							// A match passes unless the operator is eNotEqual, and after a full
							// scan with no match only eNotEqual passes.
							equal = SelectedOp != EOperations.eNotEqual;
							inLog.Test( Name, "Any Division", "Checking alternate divisions", equal);
							return equal;
						}
					}
					equal = SelectedOp == EOperations.eNotEqual;
					inLog.Test( Name, "Any Division", "Checking alternate divisions", equal);
					return equal;
				}
				case ETest.eGender:
				{
					TestValue_Enum value = (TestValue_Enum)Value;
					string gender = row["Gender"] as string;

					// Code 0 looks for 'M' and code 1 for 'F' in the first character of Gender, so
					// Gender must be a non-empty string.
					switch( value.Value.Code)
					{
						case 0:
							success = gender[0] == 'M';
							break;
						case 1:
							success = gender[0] == 'F';
							break;
					}
					success = DoCompare( success, true);
					inLog.Test( Name, "Gender", "Checking gender", success);
					return success;
				}
				case ETest.eRank:
				{
					TestValue_Enum value = (TestValue_Enum)Value;

					// A person without a rank matches only the "No rank" entry, whose code is 0.
					if( row.IsNull( "FK_Ranks"))
					{
						success = value.Value.Code == 0;
					}
					else
					{
						success = ((int)(long)row["FK_Ranks"] == value.Value.Code);
					}
					success = DoCompare( success, true);
					inLog.Test( Name, "Rank", "Checking rank", success);
					return success;
				}
				case ETest.eTitle:
				{
					TestValue_Enum value = (TestValue_Enum)Value;

					if( row.IsNull( "FK_Titles"))
					{
						success = value.Value.Code == 1;
					}
					else
					{
						success = ((int)(long)row["FK_Titles"] == value.Value.Code);
					}
					success = DoCompare( success, true);
					inLog.Test( Name, "Title", "Checking title", success);
					return success;
				}
				case ETest.eAAPStatus:
				{
					TestValue_Enum value = (TestValue_Enum)Value;

					// Negative codes are the fixed Veteran and Disabled entries, matched by
					// aaptypes.Type; other codes are aaptypes keys, matched through FK_AAPTypes.
					if( value.Value.Code < 0)
					{
						string sql;
						Query query;
						DataTable table;

						sql = "SELECT COUNT(*) FROM aap_employees LEFT JOIN aaptypes ON aap_employees.FK_AAPTypes=aaptypes.PK_Index WHERE FK_Employees=@FK_Employees AND aaptypes.Type=@AAPType";
						query = new Query( mConnMgr, sql, "aap_employees");
						query.AddInputParameter( "@FK_Employees", row["PK_Index"]);
						query.AddInputParameter( "@AAPType", value.Value.Code * -1);
						table = query.Run();
						query.Close();

						// COUNT(*) comes back as a long, and any count above zero counts as
						// holding the status.
						success = (long)table.Rows[0][0] > (long)0;
					}
					else
					{
						string sql;
						Query query;
						DataTable table;

						sql = "SELECT COUNT(*) FROM aap_employees WHERE FK_Employees=@FK_Employees AND FK_AAPTypes=@FK_AAPTypes";
						query = new Query( mConnMgr, sql, "aap_employees");
						query.AddInputParameter( "@FK_Employees", row["PK_Index"]);
						query.AddInputParameter( "@FK_AAPTypes", value.Value.Code);
						table = query.Run();
						query.Close();

						success = (long)table.Rows[0][0] > (long)0;
					}

					success = DoCompare( success, true);
					inLog.Test( Name, "AAP Status", "Checking status", success);
					return success;
				}
				// Unknown codes are logged as errors and the row fails.
				default:
					inLog.Error( "Unknown ETest: " + Test);
					break;
			}
			return false;
		}

		#endregion

		#region Prep

		/// <summary>
		/// Loads every employee in the batch with one query, so later GetRows calls for those
		/// employees need no query of their own; inDeps is not read here.
		/// </summary>
		public static void Prep( PrepData inPrepData, List<CriteriaDeps> inDeps)
		{
			string sql;
			Query query;
			DataTable table;

			// Adds FK_Employees as an alias of PK_Index for the eAnyDivision test, along with the
			// same HasPhoto and PhotoDate columns that the single-employee query builds.
			sql =	"SELECT employees.*, employees.PK_Index AS FK_Employees, (SELECT COUNT(*) FROM empphotos WHERE FK_Employees=employees.PK_Index) AS HasPhoto, (SELECT MAX(`Date`) FROM empphotos WHERE FK_Employees=employees.PK_Index) AS PhotoDate FROM employees WHERE PK_Index IN " + inPrepData.EmployeeList_SQL;
			query = new Query( inPrepData.ConnMgr, sql, "employees");
			table = query.Run();
			query.Close();

			// The "Person" key must match the name GetRows asks PrepData for.
			inPrepData.Add( "Person", table);
		}

		#endregion
	}
}
