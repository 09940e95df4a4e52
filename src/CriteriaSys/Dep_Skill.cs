/*
 * Implements the skill criteria test. Each instance refers to one skill type by its owner key and
 * checks whether an employee's records of that type are present, valid or expired, or match an
 * expiration date or a comment. Prep loads those records into PrepData as Skills, either from the
 * database for an employee list or from in-memory skill items for one employee. Evaluate reads
 * them back through GetRows, filtered by skill type. SetTest pairs each test with its value type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace HQ.CriteriaSys
{
	public class Dep_Skill : CriteriaDeps
	{
		public enum ETest
		{
			ePresent = 0,
			eValid = 1,
			eExpired = 2,
			eExpiration = 3,
			eComment = 4,
		}

		/// <summary>
		/// The name is the skill type's description, or Unknown if none is found.
		/// </summary>
		public Dep_Skill(ConnMgr inConnMgr, DataRow inRow)
			:base(inRow)
		{
			Name = Query.QuickQuery(inConnMgr, OwnerKey, "skilltypes", "Descr", "Unknown");
		}

		public Dep_Skill(ConnMgr inConnMgr, PrimaryKey inTypesKey)
			: base(PrimaryKey.EOwner.eSkill, inTypesKey)
		{
			SetTest(ETest.eValid);
			SelectedOp = EOperations.eEqual;
			Name = Query.QuickQuery(inConnMgr, inTypesKey, "skilltypes", "Descr", "Unknown");
		}

		public void SetTest(ETest inTest)
		{
			SetTest((uint)inTest);
		}

		/// <summary>
		/// Unlike the schedule version, this always resets Value, even when the test is unchanged.
		/// The expiration and comment tests accept all operators; the rest use a Bool compared for
		/// equality.
		/// </summary>
		public override void SetTest(uint inTest)
		{
			Test = inTest;
			switch ((ETest)inTest)
			{
				case ETest.eExpiration:
					AllowedOps = EOperations.eAllOps;
					Value = new TestValue_Date(DateTime.Today);
					break;

				case ETest.eComment:
					AllowedOps = EOperations.eAllOps;
					Value = new TestValue_String("");
					break;

				default:
					AllowedOps = EOperations.eEquality;
					Value = new TestValue_Bool(true);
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
			}

			return "Unknown";
		}

		public override List<TestOptions> GetTestOptions()
		{
			List<TestOptions> options = new List<TestOptions>();
			Add(options, (uint)ETest.ePresent);
			Add(options, (uint)ETest.eValid);
			Add(options, (uint)ETest.eExpired);
			Add(options, (uint)ETest.eExpiration);
			Add(options, (uint)ETest.eComment);

			return options;
		}

		public Dep_Skill(Dep_Skill inDep)
			:base(inDep)
		{}

		public override CriteriaDeps Clone()
		{
			return new Dep_Skill(this);
		}

		/// <summary>
		/// Present is answered from the row count alone. Every other test fails when the employee
		/// has no such skill, whatever its value, and otherwise passes when any one row passes.
		/// </summary>
		public override bool Evaluate(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrepData inPrepData, EvalLog inLog, OwnerData inOwnerData)
		{
			List<DataRow> rows = GetRows(inConnMgr, inPrepData, "Skills", inEmployeeKey, "FK_SkillTypes", "skills");

			if (Test == (uint)ETest.ePresent)
			{
				TestValue_Bool semantic = (TestValue_Bool)Value;
				bool yes = rows.Count > 0 ? semantic.Value : !semantic.Value;
				inLog.Test(Name, "Present", "Found " + rows.Count + " skills", yes);
				return yes;
			}

			if (rows.Count == 0)
			{
				inLog.Test(Name, "Present", "Person has no such skill", false);
				return false;
			}

			foreach (DataRow row in rows)
			{
				if (Evaluate(row, inLog))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Evaluates a single skill record. Its ePresent branch is reached only if this is called
		/// directly, since the public Evaluate handles that test first.
		/// </summary>
		private bool Evaluate(DataRow row, EvalLog inLog)
		{
			bool ret = true;

			switch ((ETest)Test)
			{
				case ETest.ePresent:
					{
						TestValue_Bool semantic = (TestValue_Bool)Value;
						inLog.Test(Name, "Present", "Found skills", semantic.Value);
						return semantic.Value;
					}

				case ETest.eValid:
					{
						TestValue_Bool semantic = (TestValue_Bool)Value;

						// The invalid flag is checked first, then a missing expiration counts as
						// valid. Otherwise a skill is valid when it expires today or later, e.g. a
						// date of today is still valid.
						if (Query.ExtractBool(row, "Valid", false) == false)
						{
							inLog.Test(Name, "Valid", "Skill is flagged as invalid", !semantic.Value);
							return !semantic.Value;
						}

						if (row.IsNull("Exp"))
						{
							inLog.Test(Name, "Valid", "Skill has no expiration date", semantic.Value);
							return semantic.Value;
						}

						DateTime exp = (DateTime) row["Exp"];
						ret = (exp.Date >= DateTime.Today) == semantic.Value;
						inLog.Test(Name, "Valid", "Skill expired", ret);
						return ret;
					}

				case ETest.eExpired:
					{
						TestValue_Bool semantic = (TestValue_Bool)Value;

						// A row with no expiration returns the Bool value itself, without logging.
						if (row.IsNull("Exp"))
							return semantic.Value;

						DateTime exp = (DateTime)row["Exp"];
						ret = (exp.Date < DateTime.Today) ? semantic.Value : !semantic.Value;
						inLog.Test(Name, "Expired", "Skill expired", ret);
						return ret;
					}

				case ETest.eExpiration:
					{
						if (row.IsNull("Exp"))
						{
							// A missing date passes only when the operator is eEmpty.
							ret = (SelectedOp == EOperations.eEmpty);
							inLog.Test(Name, "Expiration", "Skill has no expiration date", ret);
							return ret;
						}

						DateTime exp = (DateTime)row["Exp"];
						TestValue_Date semantic = (TestValue_Date)Value;
						ret = DoCompare(exp, semantic);
						inLog.Test(Name, "Expiration", "Skill expires on " + exp.ToShortDateString(), ret);
						return ret;
					}

				case ETest.eComment:
					{
						string comment = row["Comments"] as string;

						TestValue_String semantic = (TestValue_String)Value;
						ret = DoCompare(comment, semantic);
						inLog.Test(Name, "Comment", "Compare comment", ret);
						return ret;
					}
			}

			inLog.Error("Unknown ETest: " + Test.ToString());
			return false;
		}

		public static void Prep(PrepData inPrepData, List<CriteriaDeps> inDeps)
		{
			// Builds a comma-separated list of skill type indexes, e.g. keys 4 and 9 give "4, 9".
			// If there are no skill dependencies, no query runs.
			bool first = true;
			string keylist = "";
			foreach (CriteriaDeps dep in inDeps)
			{
				if (dep is Dep_Skill == false)
					continue;

				if (first)
					first = false;
				else
					keylist += ", ";
				keylist += ((Dep_Skill)dep).OwnerKey.Index;
			}

			if (keylist.Length == 0)
				return;

			string sqlStr = "SELECT * FROM skills WHERE FK_Employees IN " + inPrepData.EmployeeList_SQL + "   AND FK_SkillTypes IN (" + keylist + ")";
			Query q = new Query(inPrepData.ConnMgr, sqlStr, "skills", false);
			DataTable table = q.Run();
			q.Close();

			inPrepData.Add("Skills", table);
		}

		/// <summary>
		/// Fills Skills for one employee from Employee.EmpSkill items instead of the database,
		/// using the columns Evaluate reads.
		/// </summary>
		public static void Prep(PrepData inPrepData, PrimaryKey inEmployeeKey, ArrayList inItems)
		{
			if (inItems == null || inItems.Count == 0)
				return;

			DataTable table = new DataTable("skills");
			table.Columns.Add("FK_Employees", typeof(long));
			table.Columns.Add("FK_SkillTypes", typeof(long));
			table.Columns.Add("Exp", typeof(DateTime));
			table.Columns.Add("Valid", typeof(byte));
			table.Columns.Add("Comments", typeof(string));

			foreach (Employee.EmpSkill item in inItems)
			{
				DataRow row = table.NewRow();
				row["FK_Employees"] = inEmployeeKey.Index;
				row["FK_SkillTypes"] = item.SkillTypeKey.Index;
				// A null expiration leaves Exp as DBNull, so the expiration tests see no date.
				if ((object)item.Exp != null)
					row["Exp"] = item.Exp;
				row["Valid"] = item.Valid;
				row["Comments"] = item.Comments;
				table.Rows.Add(row);
			}

			inPrepData.Add("Skills", table);
		}
	}
}
