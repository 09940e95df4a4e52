using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ.CriteriaSys
{
	// **********************************************************************
	/// <summary>
	/// Group dependency. Test membership in groups.
	/// </summary>
	// **********************************************************************
	public class Dep_Group : CriteriaDeps
		{
			public enum ETest
				{
					eMembership,
					eValue
				}

		// The TestField derivation is so we can include the type information
		// when we create the field
		private class STestField : TestField
			{
				public Groups.EFieldType FieldType { get; set; }
				/// <summary>
				/// A null key here stands for "No Field", which selects a membership test instead
				/// of a value test.
				/// </summary>
				public STestField (PrimaryKey inKey, string inName)
					: base (inKey, inName) {}
				public STestField (PrimaryKey inKey, string inName, Groups.EFieldType inType)
					: base (inKey, inName)
					{
					FieldType = inType;
					}
			}

// =============================================================================
/// <since>3.4.1.18</since>
// -----------------------------------------------------------------------------
		public Dep_Group(ConnMgr inConnMgr, DataRow inRow)
			: base (inRow, inConnMgr)
				{
				GetData (inConnMgr);
				}

// =============================================================================
/// <summary>
/// For creating a NEW dependency (that is, not constructed from a record in the
/// Criteria Dependency table. The default is to require membership in the group.
/// </summary>
/// <since>3.4.1.18</since>
// -----------------------------------------------------------------------------
		public Dep_Group (ConnMgr inConnMgr, PrimaryKey inTypesKey)
			: base (PrimaryKey.EOwner.eGroup, inTypesKey, inConnMgr)
			{
			SetTest (ETest.eMembership);
			SelectedOp = EOperations.eEqual;

			GetData (inConnMgr);
			}


// =============================================================================
/// <summary>
/// Finds the name of the group and miscellaneous information depending on whether
/// we need membership or a value
/// </summary>
/// <since>3.4.1.18</since>
// -----------------------------------------------------------------------------
		protected void GetData (ConnMgr inConnMgr)
			{
			Query	lQuery;
			string	lDescription = "";
			// With no group field chosen, the lookup is by the group's own key and Type comes back
			// as NULL, so FieldType stays at its default.
			if (Field == null || Field.Key == null)
				{
				string		lSQL = "SELECT Name, NULL AS Type FROM empgroups WHERE "
															+ PrimaryKey.WhereClause;
				lQuery = new Query (inConnMgr, lSQL, "empgroups", false);
				OwnerKey.AddWhereParms (lQuery);
				lDescription = string.Format ("empgroup {0}", OwnerKey);
				}
			else
				{
				// LEFT JOIN keeps the field row even when its group row is missing; Name then
				// comes back null rather than the lookup failing.
				string		lSQL = "SELECT empgroups.Name, empgroupfields.Type FROM empgroupfields LEFT JOIN empgroups ON empgroupfields.FK_Groups=empgroups.PK_Index WHERE empgroupfields."
															+ PrimaryKey.WhereClause;
				lQuery = new Query (inConnMgr, lSQL, "empgroupfields", false);
				Field.Key.AddWhereParms (lQuery);
				lDescription = string.Format ("empgroupfields {0} {1}", Field.Key, Field.Name);
				}
			DataTable lTable = lQuery.Run ();
			lQuery.Close ();
			// A missing group or field row would leave Name unset, so construction fails here
			// instead of later at evaluation time.
			if (lTable.Rows.Count == 0)
				throw new Exception ("Dep_Group.GetData(): Cannot find field information for "
								+ lDescription + " for criteria " + Key.Index.ToString ());
			Name = lTable.Rows[0]["Name"] as string;
			// Only a field-backed lookup returns a non-null Type, and SField casts mField, so the
			// field must already exist.
			if (!lTable.Rows[0].IsNull ("Type") && mField != null)
				SField.FieldType = (Groups.EFieldType)lTable.Rows[0]["Type"];
			}


// =============================================================================
		public override TestField Field
			{
			get { return mField; }
			set
				{
				mField = value;
				// The chosen field decides the test kind: a null key means membership, anything
				// else means value. SetTest then resets Value to fit.
				if (mField.Key == null)
					SetTest (ETest.eMembership);
				else
					SetTest (ETest.eValue);
				Changed = true;
				}
			}

// =============================================================================
		private STestField SField {get {return (STestField)mField;}}

// =============================================================================
		protected override void LoadedFieldValue (PrimaryKey inFieldKey)
			{
			// The name and type are filled in later, by GetData or by a reload of Fields that
			// matches on the key.
			mField = new STestField (inFieldKey, "");
			}

// =============================================================================
		public override List<TestField> Fields (ConnMgr inConnMgr)
			{
			// The list is built once and cached, so later field changes in the database are not
			// picked up by this instance.
			if (mFields != null)
				return mFields;
			string	lSQL = "SELECT PK_Index, Name, Type FROM empgroupfields WHERE FK_Groups=@FK_Groups ORDER BY Name";
			Query	lQuery = new Query (inConnMgr, lSQL, "empgroupfields", false);
			lQuery.AddInputParameter ("@FK_Groups", OwnerKey);
			DataTable	lTable = lQuery.Run ();
			lQuery.Close ();
			mFields = new List<TestField> (lTable.Rows.Count + 1);
			// The "No Field" entry with a null key always comes first, so the picker offers a
			// membership test before any field.
			mFields.Add (new STestField (null, "No Field"));
			foreach (DataRow lRow in lTable.Rows)
				{
				// Types outside boolean, text, date, date-time and choice list are skipped;
				// SetTest and Evaluate only handle those five.
				Groups.EFieldType	lType = (Groups.EFieldType) (int)lRow["Type"];
				// Automatically exclude authorization, skills, tests and the like
				if (lType != Groups.EFieldType.eBoolean && lType != Groups.EFieldType.eText
				 && lType != Groups.EFieldType.eDate && lType != Groups.EFieldType.eDateTime
				 && lType != Groups.EFieldType.eEnum)
					continue;
				// Booleans, strings, dates, date-times and enums
				STestField	lField = new STestField (new PrimaryKey (lRow, PrimaryKey.EOwner.eUnknown), lRow["Name"] as string, lType);
				mFields.Add (lField);
				// Only occurs when we're re-loading an existing list of fields
				// and we need the first assigned a value
				if (Field != null && lField.Key == Field.Key)
					Field = lField;
				}
			return mFields;
			}

// =============================================================================
		public override List<TestEnumValue> Enums
			{
			get
				{
				if (mEnums == null)
					LoadEnums ();
				return mEnums;
				}
			protected set {mEnums = value;}
			}

// =============================================================================
		private void LoadEnums ()
			{
			// Enums is cleared first so that, with no connection, callers see null instead of a
			// list from an earlier field.
			Enums = null;
			if (mConnMgr == null)
				return;
			string	lSQL = @"SELECT PK_Index, Value FROM empgroupenum WHERE FK_EmpGroupFields=@FK_EmpGroupFields";
			Query	lQuery = new Query (mConnMgr, lSQL, "empgroupenum", false);
			lQuery.AddInputParameter ("@FK_EmpGroupFields", Field.Key);
			DataTable	lTable = lQuery.Run ();
			lQuery.Close ();
			TestEnumValue	lCurrent = null;
			List<TestEnumValue>	lEnums = new List<TestEnumValue> (lTable.Rows.Count);
			foreach (DataRow lRow in lTable.Rows)
				{
				TestEnumValue	lEnum = new TestEnumValue (lRow["Value"] as string, (int)(long)lRow["PK_Index"]);
				lEnums.Add (lEnum);
				// Keeps the current choice when its code is still in the list; otherwise the first
				// entry is chosen.
				if (Value.ValueType == TestValue.EValueTypes.eEnum
				 && ((TestValue_Enum)Value).Value.Code == lEnum.Code)
				 	lCurrent = lEnum;
				}
			if (lCurrent == null && lEnums.Count > 0)
				lCurrent = lEnums[0];
			Enums = lEnums;
			// With no choices at all, lCurrent stays null and Value holds an enum value with no
			// selection.
			Value = new TestValue_Enum (lCurrent);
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
			// Test is set before reading SField so the value cases see the new test; eValue
			// depends on FieldType having already been loaded.
			Test = inTest;
			ETest	lTest = (ETest)inTest;
			switch (lTest)
				{
				case ETest.eValue:
					switch (SField.FieldType)
						{
						case Groups.EFieldType.eBoolean:
							AllowedOps = EOperations.eEquality;
							Value = new TestValue_Bool (true);
							break;

						case Groups.EFieldType.eText:
							AllowedOps = EOperations.eStrings;
							Value = new TestValue_String ("");
							break;

						case Groups.EFieldType.eDate:
							AllowedOps = EOperations.eDateTime;
							Value = new TestValue_Date (DateTime.Today);
							break;

						case Groups.EFieldType.eDateTime:
							AllowedOps = EOperations.eDateTime;
							Value = new TestValue_Date (DateTime.Now);
							break;

						case Groups.EFieldType.eEnum:
							// LoadEnums sets Value itself, so this case assigns no default of its
							// own.
							LoadEnums ();
							AllowedOps = EOperations.eEquality;
							break;

						default:
							throw new Exception ("Invalid field type - " + SField.FieldType.ToString ());
						}
					break;

				case ETest.eMembership:
				default:
					AllowedOps = EOperations.eEqual;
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
/// Returns a string associated with this value
/// </summary>
/// <since>3.4.1.18</since>
// -----------------------------------------------------------------------------
		public string TestString (ETest inTest)
			{
			switch (inTest)
				{
				case ETest.eMembership:
					return "Membership";
				case ETest.eValue:
					return "Value";
				}
			return "Unknown";
			}

// =============================================================================
/// <summary>
/// This must return all the types that can be selected into the combobox.
/// Membership only appears when no field is selected, a value test only
/// when a field has been selected.
/// </summary>
/// <since>3.4.1.18</since>
// -----------------------------------------------------------------------------
		public override List<TestOptions> GetTestOptions ()
			{
			List<TestOptions>	lOptions = new List<TestOptions> ();

			// Field must be set here; a null Field throws before Key is checked.
			if (Field.Key == null)
				{
				Add (lOptions, (uint)ETest.eMembership);
				}
			else	// If we have a group field, we can only test its value
				{
				Add (lOptions, (uint)ETest.eValue);
				}
			return lOptions;
			}

// =============================================================================
		public Dep_Group (Dep_Group inDep)
			: base (inDep)
				{
				// The connection is copied so that a clone can still load its choice list.
				mConnMgr = inDep.mConnMgr;
				}

// =============================================================================
		public override CriteriaDeps Clone ()
			{
			return new Dep_Group (this);
			}

// =============================================================================
		public override bool Evaluate (ConnMgr inConnMgr, PrimaryKey inEmployeeKey,
										PrepData inPrepData, EvalLog inLog,
										OwnerData inOwnerData)
			{
			// Rows are the employee's memberships in this group, taken from prep data when it is
			// there.
			List<DataRow>	lRows = GetRows (inConnMgr, inPrepData, "Group", inEmployeeKey,
								"FK_Groups", "empgroupmems");
			if (Test == (uint)ETest.eMembership)
				{
				TestValue_Bool	lValue = (TestValue_Bool)Value;
				// Value true means "must be a member"; false flips the result, so having no rows
				// passes.
				bool			lTest = lRows.Count > 0
												? lValue.Value : !lValue.Value;
				inLog.Test (Name, TestString (Test),
							"Found " + lRows.Count.ToString () + " groups", lTest);
				return lTest;
				}
			else	// If we need a value, iterate until we find a match
				{
				if (lRows.Count == 0)
					{
					inLog.Test (Name, TestString (Test),
								"Person is not a member of group", false);
					return false;
					}
				foreach (DataRow lRow in lRows)
					{
					// A person passes if any one membership row matches; an empty join row (no
					// field values) can still be compared.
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
				case ETest.eMembership:
					TestValue_Bool	lValue = (TestValue_Bool)Value;
					inLog.Test (Name, TestString (Test), "Found group", lValue.Value);
					return lValue.Value;

				case ETest.eValue:
					switch (SField.FieldType)
						{
						case Groups.EFieldType.eBoolean:
							TestValue_Bool	lValue2 = (TestValue_Bool)Value;
							lTest = Query.ExtractBool (row, "BoolValue") == lValue2.Value;
							inLog.Test (Name, TestString (Test), "Boolean field", lTest);
							return lTest;

						case Groups.EFieldType.eText:
							TestValue_String	lValue3 = (TestValue_String)Value;
							string	lText = row["TextValue"] as string;
							lTest = DoCompare (lText, lValue3);
							inLog.Test (Name, TestString (Test), "String field", lTest);
							return lTest;

						case Groups.EFieldType.eDate:
							TestValue_Date	lValue4 = (TestValue_Date)Value;
							// A direct cast, so a membership row with no stored date throws rather
							// than failing the test.
							DateTime	lDate4 = (DateTime)row["DateTimeValue"];
							lTest = DoCompare (lDate4, lValue4);
							inLog.Test (Name, TestString(Test), "Date field", lTest);
							return lTest;

						case Groups.EFieldType.eDateTime:
							// SetTest stores a date value for date-time fields too, so this cast
							// to the date-time type must agree with what that method creates.
							TestValue_DateTime	lValue5 = (TestValue_DateTime)Value;
							DateTime	lDate5 = (DateTime)row["DateTimeValue"];
							lTest = DoCompare (lDate5, lValue5);
							inLog.Test (Name, TestString (Test), "Date-time field", lTest);
							return lTest;

						case Groups.EFieldType.eEnum:
							// An unset choice fails outright, whatever comparison is selected.
							if (row.IsNull ("KeyValue"))
								{
								inLog.Test (Name, TestString (Test), "Enum field is not set", false);
								return false;
								}

							TestValue_Enum	lValue6 = (TestValue_Enum)Value;
							// PK_Index codes are kept as int, so keys above int range would be
							// truncated in both places the same way.
							lTest = (int)(long)row["KeyValue"] == lValue6.Value.Code;
							inLog.Test (Name, TestString (Test), "Enum field", lTest);
							return lTest;

						default:
							inLog.Error ("Unknown field type: " + SField.FieldType.ToString ());
							return false;
						}

				default:
					inLog.Error ("Unknown ETest: " + Test.ToString ());
					return false;
				}
			}


// =============================================================================
/// <summary>
/// Prep all groups on which our employee depends in all groups. This might
/// seem like a lot, but (a) it's faster than hitting the database each time
/// and (b) it's generally no worse. Most people are only a member of a few
/// groups at a time.
///
/// Unlike other prep's, this one preps for ALL groups in the dependency list
/// because those can occur in the middle of other dependencies and we have
/// no knowledge, at this moment, of what's paying attention to what.
/// </summary>
/// <since>3.4.1.21</since>
// -----------------------------------------------------------------------------
		public static void Prep (PrepData inPrepData, List<CriteriaDeps> inDeps)
			{
			// Stick out pk_index's into a where clause IN (,,)
			bool	lFirst = true;
			// Keys are integers joined by commas, for example keys 4 and 9 give "4, 9".
			string	lInClause = "";
			foreach (CriteriaDeps lDep in inDeps)
				{
				if (lDep is Dep_Group)
					{
					if (lFirst)
						lFirst = false;
					else
						lInClause += ", ";
					// OwnerKey here is the group key, so every group dependency in the list is
					// fetched in one query.
					lInClause += ((Dep_Group)lDep).OwnerKey.Index.ToString ();
					}
				}

			// If we have nothing to include in the query, we're done
			if (lInClause.Length == 0)
				return;

			// Get anything in the given instances for all employees in this
			// supervision hierarchy
			string	lSQL =
				@"SELECT empgroupmems.*, empgroupmemfields.* FROM empgroupmems
				  LEFT JOIN empgroupmemfields ON empgroupmemfields.FK_EmpGroupMems=empgroupmems.PK_Index
				  WHERE FK_Employees IN " + inPrepData.EmployeeList_SQL + @"
				   AND FK_Groups IN (" + lInClause + ")";

			Query	lQuery = new Query (inPrepData.ConnMgr, lSQL, "empgroupmems", false);

			DataTable	lTable = lQuery.Run ();
			lQuery.Close ();
			// Stored under "Groups", while Evaluate passes "Group" to GetRows; the two names are
			// not the same.
			inPrepData.Add ("Groups", lTable);
			}
		}
}
