using System;
using System.Collections.Generic;
using System.Data;

namespace HQ.CriteriaSys
  {
  /// <summary>
  /// Criteria dependency that tests the worker's received documents of a single receivable type
  /// (OwnerKey).
  /// </summary>
  public class Dep_Receivable : CriteriaDeps
    {
    public enum ETest : int
      {
      /// <summary>
      /// Values start at 0 and are stored, so reordering or inserting members changes the meaning
      /// of saved tests.
      /// </summary>
      ePresent,
      eAcceptable,
      eDate,
      eExpiration,
      eExpired,
      eComment
      }

    //---------------------------
    public Dep_Receivable(ConnMgr inConnMgr, DataRow inRow) :
      base(inRow)
      {
      // The name comes from the receivable type's Descr column, and "Unknown" is used when nothing
      // is found.
      Name = Query.QuickQuery(inConnMgr, OwnerKey, "receivables", "Descr", "Unknown");
      }


    //--------------------------- 
    public Dep_Receivable(ConnMgr inConnMgr, PrimaryKey inTypesKey) :
      base(PrimaryKey.EOwner.eReceivable, inTypesKey)
      {
      // Defaults to the Acceptable test with equality against true.
      SetTest(ETest.eAcceptable);
      SelectedOp = EOperations.eEqual;
      Name = Query.QuickQuery(inConnMgr, inTypesKey, "receivables", "Descr", "Unknown");
      }

    //--------------------------
    public void SetTest(ETest inTest)
      {
      SetTest((uint)inTest);
      }

    //--------------------------
    public override void SetTest(uint inTest)
      {
      if (Test == (uint)inTest)
        {
        return;  //already set
        }

      Test = (uint)inTest;

      switch ((ETest)inTest)
        {
        case ETest.eExpired:  //expired tests are boolean
          {
          AllowedOps = EOperations.eEquality;
          Value = new TestValue_Bool(1 == 1);
          break;
          }

        case ETest.eDate:
        case ETest.eExpiration:
          {
          // Dates and comments allow every operator, including the empty test used in eExpiration.
          AllowedOps = EOperations.eAllOps;
          Value = new TestValue_Date(DateTime.Today);
          break;
          }

        case ETest.eComment:
          {
          AllowedOps = EOperations.eAllOps;
          Value = new TestValue_String("");
          break;
          }

        default:
          {
          //others are on/off
          AllowedOps = EOperations.eEquality;
          Value = new TestValue_Bool(1 == 1);
          break;
          }
        }
      }

    //----------------------------
    public override string TestString(uint inTest)
      {
      return TestString((ETest)inTest);
      }

    //----------------------------
    public string TestString(ETest inTest)
      {
      switch (inTest)
        {
        case ETest.ePresent: return "Present";
        case ETest.eAcceptable: return "Acceptable";

        case ETest.eDate: return "Date Received";
        case ETest.eExpired: return "Expired";
        case ETest.eExpiration: return "Expiration";

        case ETest.eComment: return "Comment";
        default: return "Unknown";
        }
      }

    //---------------------------
    public override List<TestOptions> GetTestOptions()
      {
      // Starts from an empty list because this class has no base tests to inherit.
      List<TestOptions> options = new List<TestOptions>();

      Add(options, (uint)ETest.ePresent);
      Add(options, (uint)ETest.eAcceptable);

      Add(options, (uint)ETest.eDate);
      Add(options, (uint)ETest.eExpired);
      Add(options, (uint)ETest.eExpiration);

      Add(options, (uint)ETest.eComment);

      return options;
      }

    //--------------------------
    public Dep_Receivable(Dep_Receivable inDep) :
      base(inDep)
      {
      }

    //--------------------------
    public override CriteriaDeps Clone()
      {
      return new Dep_Receivable(this);
      }

    //--------------------
    //--------------------
    public override bool Evaluate(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, 
      PrepData inPrepData, EvalLog inLog, OwnerData inOwnerData)
      {
      // Reads from the "Receivables" table that Prep loaded, keeping the rows whose FK_Receivables
      // matches this dependency.
      List<DataRow> foundRows = GetRows(inConnMgr, inPrepData, "Receivables",
        inEmployeeKey, "FK_Receivables", "received");

      // Presence is decided from the row count alone. A value of false passes only when no
      // document was received.
      if (Test == (int)ETest.ePresent)
        {
        //special test for this
        TestValue_Bool vb = (TestValue_Bool)Value;
        bool rc = foundRows.Count > 0 ? vb.Value : !vb.Value;
        inLog.Test(Name, "Present", "Found " + foundRows.Count.ToString() 
          + " receivables", rc);
        return rc;
        }

      //the result of the one item(s) is the boolean
      foreach (DataRow row in foundRows)
        {
        if (Evaluate(row, inLog))
          {
          return true;
          }
        }
      //none were true
      return false;
      }


    //-------------------------
    private bool Evaluate(DataRow row, EvalLog inLog)
      {
      //default result is true.
      bool rc = true;

      switch ((ETest)Test)
        {
        // This branch is never reached, because Evaluate above returns earlier for ePresent.
        case ETest.ePresent:  //This is a special case of this test
          {
          TestValue_Bool vb = (TestValue_Bool)Value;

          //the foundRows contains the rows which matched this test. They didn't have 
          //to pass. 

          //As long as we have a row, we passed this test.
          inLog.Test(Name, "Present", "Found receivable", vb.Value);
          return vb.Value;
          }

        case ETest.eAcceptable:
          {
          //was title 'valid'. Changed to acceptable
          TestValue_Bool vb = (TestValue_Bool)Value;

          bool accept = Query.ExtractBool(row, "Acceptable", false);
          // A missing Acceptable flag counts as unacceptable.
          if (!accept)
            {
            inLog.Test(Name, "Valid", "Receivable is flagged as unacceptable", !vb.Value);
            return !vb.Value;
            }

          //we SHOULD have Acceptable, Exp in the query
          if (row.IsNull("Exp"))
            {
            return vb.Value;
            }

          //okay, it is acceptable, but if there's an expired date, it may still not
          //be valid
          DateTime expired = (DateTime)row["Exp"];
          // A document expiring today still counts as acceptable. For example, an Exp of today
          // with a value of true passes.
          rc = (expired.Date >= DateTime.Today) == vb.Value;
          inLog.Test(Name, "Valid", "Receivable expired", rc);

          return rc;
          }

        case ETest.eExpired:
          {
          TestValue_Bool vb = (TestValue_Bool)Value;

          // With no expiry date this returns the value itself and writes no log entry.
          if (row.IsNull("Exp"))
            {
            //the user says not expired, but there is no expired date, they have it
            return vb.Value;
            }

          //okay, there is an expired date, so we can compare it
          DateTime expired = (DateTime)row["Exp"];

          // Expired means strictly before today, so an expiry date of today is not expired.
          if (expired.Date < DateTime.Today)
            {
            rc = vb.Value;
            }
          else
            {
            rc = !vb.Value;
            }
          inLog.Test(Name, "Expired", "Receivable expired", rc);
          return rc;
          }

        case ETest.eExpiration:
          {
          //it should contain the expired date
          if (row.IsNull("Exp"))
            {
            //we don't know what the expired date is, so only an empty test passes
            rc = SelectedOp == EOperations.eEmpty;
            inLog.Test(Name, "Expiration", "Receivable has no expiration date", rc);

            return rc;
            }

          DateTime expired = (DateTime)row["Exp"];
          TestValue_Date vd = (TestValue_Date)Value;
          rc = DoCompare(expired, vd);
          inLog.Test(Name, "Expiration", "Receivable expires on "
            + expired.ToShortDateString(), rc);
          return rc;
          }

        case ETest.eComment:
          {
          // A null comment becomes null through "as", and DoCompare receives it as null.
          string comment = row["Comment"] as string;

          TestValue_String tvs = (TestValue_String)Value;
          rc = DoCompare(comment, tvs);
          inLog.Test(Name, "Comment", "Compare comment", rc);
          return rc;
          }

        default:
          // An unrecognised test is logged and fails the row.
          inLog.Error("Unknown ETest: " + Test.ToString());
          return false;
        }
      }



    //--------------------------
    public static void Prep(PrepData inPrepData, List<CriteriaDeps> inDeps)
      {
      //pull a list of all of the receivable keys - just the keys
      bool first = true;
      string keyList = "";

      foreach (CriteriaDeps dep in inDeps)
        {
        // Dependencies of other kinds in the list are ignored.
        if (!(dep is Dep_Receivable))
          {
          continue;
          }

        if (first)
          {
          first = false;
          }
        else
          {
          keyList += ", ";
          }
        // The indexes are joined into a comma list, for example "3, 7, 12", for the SQL IN clause.
        keyList += ((Dep_Receivable)dep).OwnerKey.Index;
        }

      // With no receivable dependencies, no query runs and no table is added. GetRows then finds
      // no "Receivables" table.
      if (keyList.Length == 0)
        {
        return;
        }

      //grab all of the keys. The rule is, it must be a receivable. Whatever else is
      //in the code, don't know. 
      string sql = "SELECT * FROM received"
        + " WHERE FK_Employees IN " + inPrepData.EmployeeList_SQL
        + "   AND FK_Receivables IN (" + keyList + ")";

      Query queryRunner = new Query(inPrepData.ConnMgr, sql, "received", false);
      DataTable table = queryRunner.Run();
      // The table is read in full before the query is closed.
      queryRunner.Close();

      inPrepData.Add("Receivables", table);
      }





    }//end of class Dep_Receivable

  }//end of namespace
