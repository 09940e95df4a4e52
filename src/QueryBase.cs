/*
 * Holds the connection and the current command shared by query classes. CreateCommand is the one
 * place a command is built: it disposes the previous command and passes the SQL through the
 * virtual VerifySQL, which subclasses override to rewrite statements. The AddInputParameter
 * overloads normalise values and hand them to the connection to attach to the current command. A
 * command must therefore exist before parameters are added.
 */
using System;
using System.Data.Common;

namespace HQ {
  public abstract class QueryBase {
    protected Connection mConn;
    protected DbCommand mCmd;
    protected string mError;

    public QueryBase(Connection inConn) {
      mConn = inConn;
    }
    
    /// <summary>
    /// Builds the command during base construction, so a subclass's VerifySQL runs before that
    /// subclass's constructor body.
    /// </summary>
    public QueryBase(Connection inConn, string inSQL) {
      CreateCommand(inConn, inSQL);
    }
    
    /// <summary>
    /// Connects but builds no command; CreateCommand or Reset has to run before anything executes.
    /// </summary>
    public QueryBase(ConnMgr inMgr, bool inRequiresWriteAccess) {
      mConn = inMgr.Connect(inRequiresWriteAccess);
    }
    
    public QueryBase(ConnMgr inMgr, string inSQL, bool inRequiresWriteAccess) {
      Connection conn = inMgr.Connect(inRequiresWriteAccess);
      if (conn == null) {
        throw new Exception("Invalid connection in QueryBase().\r\n\r\nQueryBase Error=" + (mError ?? "none") + "\r\nConnMgr Error=" + (inMgr.Error ?? "none") + "\r\n\r\n" + inSQL);
      }
      CreateCommand(conn, inSQL);
    }

    protected virtual string VerifySQL(string inSQL) {
      return inSQL;
    }

    public void Close() {
      if (mConn != null) mConn.Close();
      if (mCmd != null) mCmd.Dispose();
      mCmd = null;
    }

    /// <summary>
    /// Close(false) disposes only the command and leaves the connection open for further queries.
    /// </summary>
    public void Close(bool inCloseConn) {
      if (inCloseConn) {
        if (mConn != null) mConn.Close();
      }
      if (mCmd != null) mCmd.Dispose();
      mCmd = null;
    }

    public void Reset(string inSQL) {
      CreateCommand(mConn, inSQL);
    }

    public void Reset(string inSQL, ConnMgr inConnMgr) {
      // A connection that fails Ping is killed and replaced. The write-access flag passed is
      // whether this object is a Query.
      if (!mConn.Ping()) {
        mConn.Kill();
        mConn = inConnMgr.Connect(this is Query);
      }
      CreateCommand(mConn, inSQL);
    }

    protected void Reset() {
      mConn.Reset();
    }

    /// <summary>
    /// Applies only to the current command. CreateCommand and Reset make a new command, so the
    /// timeout has to be set again after each rebuild.
    /// </summary>
    public void SetTimeout(int inTimeout) {
      if (mCmd != null) mCmd.CommandTimeout = inTimeout;
    }
    protected void CreateCommand(Connection inConn, string inSQL) {
      if (inConn == null) {
        if (mError == null) {
          throw new Exception("Invalid connection in CreateCommand.\r\n\r\n" + inSQL);
        }
        throw new Exception("Invalid connection in CreateCommand.\r\n\r\nQueryBase Error=" + mError + "\r\n\r\n" + inSQL);
      }
      
      mConn = inConn;
      if (mCmd != null) {
        mCmd.Dispose();
      }

      mCmd = null;
      mCmd = mConn.CreateCommand(VerifySQL(inSQL));
    }
    
    public Connection GetConnection() {
      return mConn;
    }

    public void AddInputParameter(string inName, bool inValue) {
      // Booleans are sent as 1 or 0.
      AddInputParameter(inName, inValue == false ? 0 : 1);
    }
    public void AddInputParameter(string inName, PrimaryKey inKey) {
      if (inKey == null) {
        AddInputParameter(inName, (Object)null);
        return;
      }
      AddInputParameter(inName, inKey.Index);
    }
    public void AddInputParameter(string inName, Object inValue) {
      // Enums with an int or long underlying type are sent as that plain number, so an int-based
      // enum value 3 goes out as int 3. Enums of other underlying types pass through unchanged.
      if (inValue != null) {
        var t = inValue.GetType();
        if (t.IsEnum) {
          var underlyingType = t.GetEnumUnderlyingType();
          if (underlyingType == typeof(int)) {
            inValue = (int)inValue;
          }else if (underlyingType == typeof(long)) {
            inValue = (long)inValue;
          }
        }
      }
      
      mConn.AddInputParameter(inName, inValue, mCmd);
    }
  }
}
