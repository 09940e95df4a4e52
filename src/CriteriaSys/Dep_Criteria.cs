/*
 * Wraps a nested Criteria as a dependency that passes when that criteria's result for the employee
 * equals the Boolean in Value. The parameterless constructor creates a new AND criteria named
 * "SUBS", while the key and row constructors load an existing one through Criteria.Load; each of
 * these three copies Name from the wrapped criteria. The only test is eResult, which SetTest maps
 * to equality operators and a default value of true.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace HQ.CriteriaSys
{
	public class Dep_Criteria: CriteriaDeps
	{
		// ==============================================================================
		// === Static ===================================================================
		// ==============================================================================
		//
		public enum ETest
		{
			eResult
		}
		/// <summary>
		/// The nested criteria that Evaluate runs; its private setter means only this class's
		/// constructors assign it.
		/// </summary>
		public Criteria Criteria { get; private set; }
		// ==============================================================================
		// === Constructor ==============================================================
		// ==============================================================================
		//
		public Dep_Criteria() : base(PrimaryKey.EOwner.eCriteria)
		{
			// A fresh sub-criteria combines its own entries with AND.
			Criteria = new Criteria(Criteria.EOperation.eAnd, "SUBS");
			Name = Criteria.Name;
			SetTest(ETest.eResult);
			SelectedOp = EOperations.eEqual;
		}
		//
		//
		//
		public Dep_Criteria(ConnMgr inConnMgr, DataRow inRow) : base(inRow)
		{
			// Test, operator and value come from base(inRow); only the nested criteria and name
			// are loaded here.
			Criteria = Criteria.Load(inConnMgr, OwnerKey);
			Name = Criteria.Name;
		}
		//
		//
		//
		public Dep_Criteria(ConnMgr inConnMgr, PrimaryKey inCriteriaKey) : base(PrimaryKey.EOwner.eCriteria, inCriteriaKey)
		{
			Criteria = Criteria.Load(inConnMgr, inCriteriaKey);
			Name = Criteria.Name;
			SetTest(ETest.eResult);
			SelectedOp = EOperations.eEqual;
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
			if(Test == inValue)			// Exit if no change
				return;
			Test = inValue;
			// Only eResult installs operators and a value; any other number is just stored in
			// Test.
			if(Test == (int)ETest.eResult)
			{
				AllowedOps = EOperations.eEquality;
				Value = new TestValue_Bool(true);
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
			case ETest.eResult:		return "Result";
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
			Add(retval, (uint)ETest.eResult);
			return retval;
		}
		// ==============================================================================
		// === Clone ====================================================================
		// ==============================================================================
		//
		public Dep_Criteria(Dep_Criteria inDep) : base(inDep)
		{
		}
		//
		//
		//
		public override CriteriaDeps Clone()
		{
			return new Dep_Criteria(this);
		}
		// ==============================================================================
		// === Evaluate =================================================================
		// ==============================================================================
		//
		public override bool Evaluate(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrepData inPrepData, EvalLog inLog, OwnerData inOwnerData)
		{
			// A null Criteria fails the test and logs an error instead of throwing.
			if(Criteria == null)
			{
				inLog.Error("Criteria Object is null");
				return false;
			}
			TestValue_Bool	test_value_bool = (TestValue_Bool)Value;
			// The nested criteria is given the connection, employee, log and owner data;
			// inPrepData is not part of this call.
			bool			eval_critera = Criteria.Evaluate(inConnMgr, inEmployeeKey, inLog, inOwnerData);

			inLog.Test("Criteria", Name, "Validate Criteria", eval_critera == test_value_bool.Value);
			// Value false turns this into a negation: the dependency passes when the nested
			// criteria fails.
			return (eval_critera == test_value_bool.Value);
		}
	}
}
