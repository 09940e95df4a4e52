/*
 * Runs write statements and stamps them with modification and user assignments. When
 * QueryBase.CreateCommand builds a command, it passes the SQL through the VerifySQL override. For
 * UPDATE, INSERT and REPLACE text, VerifySQL splices PrimaryKey.SetMod and PrimaryKey.SetUser in
 * after " SET " and records whether the user part went in. Exec, ExecScalar and Run then call
 * UpdateParms to bind the user parameters before executing. The Run overloads that return a
 * PrimaryKey read the new record's ID from the connection afterwards. NoExecute skips execution
 * and returns 0 or a key of 0.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Threading.Tasks;

namespace HQ {
  public class NonQuery : QueryBase {

    #region Members
    private PrimaryKey mUserKey;
    /// <summary>
    /// Set only by VerifySQL, and only when the user assignment was actually spliced in.
    /// UpdateParms binds user parameters just in that case.
    /// </summary>
    private bool mHasUser;
    protected bool mNoExecute;
    private bool mSetUser = true;
    private bool mSetMod = true;
    #endregion // Members

    #region Methods
    /// <summary>
    /// Without a ConnMgr there is no user key, so VerifySQL adds no user field unless UserKey is
    /// set before the command is built.
    /// </summary>
    public NonQuery(Connection inConn, bool inSetMod = true)
      : base(inConn) {
      mUserKey = null;
      mSetMod = inSetMod;
    }
    public NonQuery(ConnMgr inMgr)
      : base(inMgr, true) {
      mUserKey = inMgr.UserKey;
    }
    public NonQuery(ConnMgr inMgr, bool inSetMod)
      : base(inMgr, true) {
      mUserKey = inMgr.UserKey;
      mSetMod = inSetMod;
    }
    /// <summary>
    /// CreateCommand runs after mUserKey and mSetMod are assigned, so VerifySQL already sees them.
    /// The base constructor used here only connects and builds no command.
    /// </summary>
    public NonQuery(ConnMgr inMgr, string inSQL)
      : base(inMgr, true) {
      mUserKey = inMgr.UserKey;
      CreateCommand(mConn, inSQL);
    }
    public NonQuery(ConnMgr inMgr, string inSQL, bool inSetMod)
      : base(inMgr, true) {
      mUserKey = inMgr.UserKey;
      mSetMod = inSetMod;
      CreateCommand(mConn, inSQL);
    }
    
    // This method's job is to insert "VALUE," after the " SET " in the SQL string.
    protected string AddSet(string inSQL, string inFieldName, string inFieldValue, ref bool outAdded) {
      // Example: with inFieldValue "X=Y", "UPDATE t SET a=1 WHERE b=2" becomes "UPDATE t SET
      // X=Y,a=1 WHERE b=2". The field-name check is a plain substring test, and the match on " SET
      // " is case-sensitive and needs the surrounding spaces. Either miss leaves the SQL unchanged
      // with outAdded false.
      outAdded = false;
      //case1:  if you see that there's the fieldname already inside ok return 
      if (inSQL.IndexOf(inFieldName) != -1) {
        return inSQL;
      }
      //case2:  if the sql string already contains " SET " somewhere, just add in the new value
      string set = " SET ";
      int p = inSQL.IndexOf(set);
      if (p < 0) return inSQL;
      p += set.Length;
      string ret = inSQL.Substring(0, p) + inFieldValue + "," + inSQL.Substring(p);
      outAdded = true;
      return ret;
    }

    protected override string VerifySQL(string inSQL) {
      if (mConn == null) return inSQL;
      // Reset on every rebuild, so the value always describes the current command.
      mHasUser = false;
      string sql = inSQL;
      // StartsWith is case-sensitive and needs the keyword at the very start, so lower-case or
      // indented statements pass through unchanged.
      bool isUpdate = inSQL.StartsWith("UPDATE");
      bool isInsert = inSQL.StartsWith("INSERT");
      bool isReplace = inSQL.StartsWith("REPLACE");

      if (isUpdate || isInsert || isReplace) {
        //Subject to mSetMod
        bool b = false;
        if (mSetMod) {
          // Whether the mod assignment was added is not needed later, so its flag goes to a local.
          sql = AddSet(sql, PrimaryKey.ModField, PrimaryKey.SetMod, ref b);
        }
        //Subject to SetUser
        if (mUserKey != null && mSetUser) {
          sql = AddSet(sql, PrimaryKey.UserField, PrimaryKey.SetUser, ref mHasUser);
        }
      }

      return sql;
    }

    protected void UpdateParms() {
      if (mHasUser) {
        if (mUserKey != null) {
          mUserKey.AddUserParms(this);
        }
        else {
          AddInputParameter("@PK_User", (PrimaryKey)null);
        }
      }
    }

    /// <summary>
    /// Executes without checking or opening the connection, unlike Run.
    /// </summary>
    public int Exec() {
      UpdateParms();
      if (mNoExecute) {
        return 0;
      }
      return mCmd.ExecuteNonQuery();
    }

    public int ExecScalar() {
      UpdateParms();
      if (mNoExecute) {
        return 0;
      }
      // The scalar must come back as a boxed long; any other type fails the cast.
      return (int)(long)mCmd.ExecuteScalar();
    }

    public int Run() {

      if (mConn == null)
        throw new Exception("Null connection for NonQuery::Run()");
      if (!mConn.Connected) {
        if (!mConn.Open())
          throw new Exception("Could not open connection");
      }
      UpdateParms();
      if (mNoExecute) {
        return 0;
      }

      int ret = 0;
      // On SQL Server the statement runs as a reader so that a returned row can be captured. When
      // exactly one record is affected and a row comes back, its first column becomes the last ID.
      // Otherwise the last ID stays null after being cleared.
      if (mConn is Connection_SQLServer) {
        Connection_SQLServer conn = mConn as Connection_SQLServer;
        conn.SetLastID(null);
        DbDataReader reader = mCmd.ExecuteReader();
        ret = reader.RecordsAffected;
        if (reader.HasRows && ret == 1) {
          reader.Read();
          conn.SetLastID(reader[0]);
        }
        reader.Close();
        return ret;
      }
      else {
        ret = mCmd.ExecuteNonQuery();
        return ret;
      }
    }

    /// <summary>
    /// Same steps as Run, but awaits the open, the reader and the non-query.
    /// </summary>
    public async Task<int> RunAsync() {

      if (mConn == null)
        throw new Exception("Null connection for NonQuery::Run()");
      if (!mConn.Connected) {
        if (!(await mConn.OpenAsync()))
          throw new Exception("Could not open connection");
      }
      UpdateParms();
      if (mNoExecute) {
        return 0;
      }

      int ret = 0;
      if (mConn is Connection_SQLServer) {
        Connection_SQLServer conn = mConn as Connection_SQLServer;
        conn.SetLastID(null);
        DbDataReader reader = await mCmd.ExecuteReaderAsync();
        ret = reader.RecordsAffected;
        if (reader.HasRows && ret == 1) {
          reader.Read();
          conn.SetLastID(reader[0]);
        }
        reader.Close();
        return ret;
      }
      else {
        ret = await mCmd.ExecuteNonQueryAsync();
        return ret;
      }
    }

    /// <summary>
    /// Returns a key built from the connection's last ID after running. With NoExecute it returns
    /// key 0 with owner eUnknown.
    /// </summary>
    public PrimaryKey Run(string inTable) {
      Run();
      if (mNoExecute) {
        return new PrimaryKey(0, PrimaryKey.EOwner.eUnknown);
      }
      return new PrimaryKey(mConn.LastID(mCmd));
    }

    public async Task<PrimaryKey> RunAsync(string inTable) {
      await RunAsync();
      if (mNoExecute) {
        return new PrimaryKey(0, PrimaryKey.EOwner.eUnknown);
      }
      return new PrimaryKey(mConn.LastID(mCmd));
    }

    /// <summary>
    /// A non-null inCurKey is returned unchanged after the statement runs. Only a null key makes it
    /// ask the connection for the new ID.
    /// </summary>
    public PrimaryKey Run(PrimaryKey inCurKey) {
      Run();
      if (inCurKey != null) {
        return inCurKey;
      }
      if (mNoExecute) {
        return new PrimaryKey(0, PrimaryKey.EOwner.eUnknown);
      }
      return new PrimaryKey(mConn.LastID(mCmd));
    }

    public async Task<PrimaryKey> RunAsync(PrimaryKey inCurKey) {
      await RunAsync();
      if (inCurKey != null) {
        return inCurKey;
      }
      if (mNoExecute) {
        return new PrimaryKey(0, PrimaryKey.EOwner.eUnknown);
      }
      return new PrimaryKey(mConn.LastID(mCmd));
    }

    public bool SetUser {
      get { return mSetUser; }
      set { mSetUser = value; }
    }

    public PrimaryKey UserKey {
      get { return mUserKey; }
      set { mUserKey = value; }
    }

    public bool NoExecute {
      get { return mNoExecute; }
      set { mNoExecute = value; }
    }

    #endregion // Methods
  }
}
