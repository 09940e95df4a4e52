/*
 * Adds applicant tests to the person criterion. SetTest picks a test code and sets the allowed
 * operations and a default comparison Value of the matching type. Evaluate then loads this
 * person's rows through GetRows and checks each row with the private overload until one passes.
 * Codes this class doesn't handle go to the base class for setup, naming, options and evaluation.
 * Test, Value and AllowedOps are shared state, and Evaluate casts Value to the type that SetTest
 * chose for the current Test.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace HQ.CriteriaSys
{
    public class Dep_Applicant : Dep_Person
      {
      /// <summary>
      /// SetTest, TestString and Evaluate check these codes before they fall back to the base
      /// class, so a code here hides any base code with the same number.
      /// </summary>
      public enum ETest : int
        {
        eActive = 200,
        eOnHold = eActive + 1,
        eAvailable = eOnHold + 1,
        eExpired = eAvailable + 1,
        eDenied = eExpired + 1,
        eChecklist = eDenied + 1,

        /// <summary>
        /// Set explicitly rather than chained: eChecklist ends at 205, so 206 to 209 are unused.
        /// </summary>
        eAppDate = 210
        }
      //---------------------------------
      public Dep_Applicant(ConnMgr inConnMgr, DataRow inRow) :
        base(inConnMgr, inRow)
        {
        }
      //---------------------------------
      public Dep_Applicant(ConnMgr inConnMgr) : 
        base(inConnMgr, PrimaryKey.EOwner.eApplicant)
        {
        // Runs SetTest once here so a new criterion starts with a boolean Value and equality
        // operations.
        SetTest(ETest.eActive);
        SelectedOp = CriteriaDeps.EOperations.eEqual;
        }
      //---------------------------------
      public void SetTest(ETest inTest)
        {
        SetTest((uint)inTest);
        }
      //---------------------------------
      public override void SetTest(uint inTest)
        {
        // Reselecting the current test keeps the Value the user configured. Switching to another
        // test replaces Value with a fresh default.
        if (Test == inTest)
          {
          //already set, do nothing
          return;
          }

        Test = inTest;

        switch ((ETest)inTest)
          {
          case ETest.eActive:
          case ETest.eOnHold:
          case ETest.eAvailable:
          case ETest.eExpired:
          case ETest.eDenied:
          case ETest.eChecklist:
            {
            AllowedOps = EOperations.eEquality;
            // Boolean tests default to true, meaning the condition must hold. A false Value
            // inverts each result in Evaluate.
            Value = new TestValue_Bool(1 == 1);
            break;
            }

          case ETest.eAppDate:
            {
            AllowedOps = EOperations.eDateTime;
            // Date tests default to today, compared using SelectedOp in DoCompare.
            Value = new TestValue_Date(DateTime.Today);
            break;
            }

          default:
            {
            // Codes outside this enum are set up by the person criterion.
            base.SetTest(inTest);
            break;
            }
          }
        }
      //-----------------------------------
      public override string TestString(uint inTest)
        {
        return TestString((ETest)inTest);
        }
      //-------------------------------------------
      public string TestString(ETest inTest)
        {
        switch (inTest)
          {
          case ETest.eActive: return "Active";
          case ETest.eOnHold: return "On Hold";
          case ETest.eAvailable: return "Available";
          case ETest.eExpired: return "Expired";
          case ETest.eDenied: return "Denied";
          case ETest.eChecklist: return "Checklist Complete";

          case ETest.eAppDate: return "App Date";
          // The cast keeps the numeric code, so the base class names it by its own enum.
          default: return base.TestString((Dep_Person.ETest)inTest);
          }
        }
      //-----------------------------------
      public override List<TestOptions> GetTestOptions()
        {
        // The base options come first, and the seven applicant tests are appended after them.
        List<TestOptions> options = base.GetTestOptions();
        Add(options, (int)ETest.eActive);
        Add(options, (int)ETest.eOnHold);
        Add(options, (int)ETest.eAvailable);
        Add(options, (int)ETest.eExpired);
        Add(options, (int)ETest.eDenied);
        Add(options, (int)ETest.eChecklist);
        Add(options, (int)ETest.eAppDate);
        return options;
        }
      //--------------------------
      public Dep_Applicant(Dep_Applicant inDep) :
        base(inDep)
        {
        }
      //--------------------------
      public override CriteriaDeps Clone()
        {
        // Cloning goes through the copy constructor, which passes the source to the base copy
        // constructor.
        return new Dep_Applicant(this);
        }
      //-------------------------------
      public override bool Evaluate(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, 
        PrepData inPrepData, EvalLog inLog, OwnerData inOwnerData)
        {
        List<DataRow> foundRows = GetRows(inConnMgr, inPrepData, inEmployeeKey);

        // Test 0 is a presence check on the row count rather than a row test. With 0 rows and
        // Value false, the result is true. With 2 rows and Value true, it is also true.
        if (Test == 0)
          {
          TestValue_Bool vb = (TestValue_Bool)Value;

          //special test for this
          bool rc = foundRows.Count > 0 ? vb.Value : !vb.Value;
          inLog.Test(Name, "Present", "Found " + foundRows.Count.ToString()
            + " applicants", rc);
          return rc;
          }

        //normal test

        //the result of the one item(s) is the boolean
        foreach (DataRow row in foundRows)
          {
          // Any one passing row makes the criterion pass. An empty row list gives false for every
          // test except code 0.
          if (Evaluate(row, inLog))
            {
            return true;
            }
          }
        //nothing was found which was true. 
        return false;
        }
      //-------------------------------------
      private bool Evaluate(DataRow row, EvalLog inLog)
        {
        //assume the base test result is true.
        bool rc = true;

        // Both columns are unboxed as long and then narrowed to int. A null or a non-long column
        // throws InvalidCastException.
        int classification = (int)(long)row["Classification"];
        Employee.EStatus status = (Employee.EStatus)(int)(long)row["Status"];

        // A row whose classification is not 100 fails every test, base tests included, whatever
        // Value holds.
        if (classification != 100)
          {
          inLog.Test(Name, "Applicant", "Person is not an applicant", false);
          return false;
          }

        switch ((ETest)Test)
          {
          case ETest.eActive:
            {
            //This is called if ep.Classification = 'APPLICANT'
            //Due to application processing, ep.Status is CSHOLD, CSEXPD or CSAPPLICANT if active
            TestValue_Bool vb = (TestValue_Bool)Value;

            // Active is a numeric range, not one status. For example, status 259 counts as active
            // and 260 does not.
            rc = (int)status < 260;

            if (rc)
              {
              // The log records the returned result, which is Value when the condition holds and
              // its inverse when it doesn't.
              inLog.Test(Name, "Active", "Applicant is active", vb.Value);
              return vb.Value;
              }
            else
              {
              inLog.Test(Name, "Active", "Applicant is not active", !vb.Value);
              return !vb.Value;
              }
            }

          case ETest.eOnHold:
            {
            TestValue_Bool vb = (TestValue_Bool)Value;

            rc = status == Employee.EStatus.eHolding;

            if (rc)
              {
              inLog.Test(Name, "Active", "Application is on hold", vb.Value);
              return vb.Value;
              }
            else
              {
              inLog.Test(Name, "Active", "Application is not on hold", !vb.Value);
              return !vb.Value;
              }
            }

          case ETest.eAvailable:
            {
            TestValue_Bool vb = (TestValue_Bool)Value;

            // Available covers two statuses, eActive and eHolding, so an on-hold applicant also
            // counts as available.
            rc = status == Employee.EStatus.eActive ||
                 status == Employee.EStatus.eHolding;

            if (rc)
              {
              inLog.Test(Name, "Active", "Applicant is available", vb.Value);
              return vb.Value;
              }
            else
              {
              inLog.Test(Name, "Active", "Applicant is not available", !vb.Value);
              return !vb.Value;
              }
            }

          case ETest.eExpired:
            {
            TestValue_Bool vb = (TestValue_Bool)Value;

            //This is called if ep.Classification = 'APPLICANT'
            //Due to application processing, ep.Status is CSHOLD, CSEXPD or CSAPPLICANT if active
            rc = status == Employee.EStatus.eExpired;

            if (rc)
              {
              inLog.Test(Name, "Active", "Application is expired", vb.Value);
              return vb.Value;
              }
            else
              {
              inLog.Test(Name, "Active", "Application is not expired", !vb.Value);
              return !vb.Value;
              }
            }

          case ETest.eDenied:
            {
            TestValue_Bool vb = (TestValue_Bool)Value;

            rc = status == Employee.EStatus.eInactive;

            if (rc)
              {
              inLog.Test(Name, "Active", "Application is denied", vb.Value);
              return vb.Value;
              }
            else
              {
              inLog.Test(Name, "Active", "Application is not denied", !vb.Value);
              return !vb.Value;
              }
            }

          case ETest.eChecklist:
            {
            TestValue_Bool vb = (TestValue_Bool)Value;

            // ExtractBool is given false as its fallback, so it treats a missing checklist flag as
            // incomplete.
            rc = Query.ExtractBool(row, "Chk_Complete", false);

            if (rc)
              {
              inLog.Test(Name, "Checklist", "Checlist is complete", vb.Value);
              return vb.Value;
              }
            else
              {
              inLog.Test(Name, "Checklist", "Checlist is not complete", !vb.Value);
              return !vb.Value;
              }
            }

          case ETest.eAppDate:
            {
            // A null date fails the test under any operator, including one meant to match empty
            // values.
            if (row.IsNull("AppDate"))
              {
              //don't know the date, so fail
              inLog.Test(Name, "App Date", "Applicant has no app date", false);
              return false;
              }

            TestValue_Date vd = (TestValue_Date)Value;
            DateTime date = (DateTime)row["AppDate"];
            // DoCompare applies SelectedOp to the row date and the configured date.
            rc = DoCompare(date, vd);

            inLog.Test(Name, "App Date", "Compare app date to "
              + vd.Value.ToShortDateString(), rc);
            return rc;
            }


          default:
            // Unrecognised codes are checked against the row by the person criterion.
            return base.Evaluate(row, inLog);
          }
        }

      } //end of class Dep_Applicant

    }//end of namespace
