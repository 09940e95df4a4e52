/*
 * Defines the abstract database connection whose MySQL, SQLite and SQL Server subclasses are
 * chosen by two factories, one taking explicit server credentials and one taking a ConnMgr. Each
 * connection registers itself with the shared gConnWatcher when constructed and again on Open or
 * OpenAsync, and unregisters on Close. OpenTime is restamped on construction, open, CreateCommand
 * and Reset, and the watcher compares it against its delay. The watcher starts with watching off,
 * so registration has no effect until its Watch flag is turned on. Errors are kept as a nullable
 * message.
 */
using System.Data.Common;

namespace HQ
  {
public abstract class
Connection
  {
  public enum
EConnProtocol
    {
    eInherit = 0,
    eMySQL = 1, eSQLLite = 2, eSQLServer = 3,
    }

  public static bool    gUseSSL = true;
  public static Connwatcher gConnWatcher =
    new Connwatcher(false, new HQ.App.NullLogger());

  /// <summary>
  /// Builds a connection from explicit settings; eInherit and any value outside the enum throw
  /// instead of returning null.
  /// </summary>
  public static Connection
Create(
    EConnProtocol               inProtocol,
    Server                      inServer,
    string                      inUser,
    string                      inPassword,
    string                      inDatabase,
    bool                        inReadOnly,
    ServerManager               inServerManager)
  {
  switch (inProtocol)
    {
    case EConnProtocol.eInherit:
      throw new System.Exception("Cannot create EConnProtocol.eInherit");

    case EConnProtocol.eMySQL:
      return new Connection_MySQL(
        inServer, inUser, inPassword, inDatabase,
        inReadOnly, inServerManager);

    case EConnProtocol.eSQLLite:
      // SQLite gets only the database and read-only flag; server, user, password and server
      // manager are not passed.
      return new Connection_SQLite(inDatabase, inReadOnly, null);

    case EConnProtocol.eSQLServer:
      return new Connection_SQLServer(
        inServer, inUser, inPassword, inDatabase,
        inReadOnly, inServerManager);
    }

  throw new System.Exception("Unknown protocol");
  }

  public static Connection
Create(
    EConnProtocol               inProtocol,
    ConnMgr                     inConnMgr,
    bool                        inRequiresWriteAccess)
  {
  switch (inProtocol)
    {
    case EConnProtocol.eInherit:
      throw new System.Exception("Cannot create EConnProtocol.eInherit");

    case EConnProtocol.eMySQL:
      return new Connection_MySQL(inConnMgr, inRequiresWriteAccess);

    case EConnProtocol.eSQLLite:
      // Read-only here is the inverse of the write-access request.
      return new Connection_SQLite(
          inConnMgr.Database, !inRequiresWriteAccess, inConnMgr);

    case EConnProtocol.eSQLServer:
      return new Connection_SQLServer(inConnMgr, inRequiresWriteAccess);
    }

  throw new System.Exception("Unknown protocol");
  }

  /************************************************************/

  public
Connection()
  {
  // Stamping OpenTime before registering lets the watcher time this connection from construction.
  OpenTime = System.DateTime.Now;
  gConnWatcher.Open(this);
  }

  /// <summary>
  /// Null means no error. HasError only tests for null, so setting Error to an empty string still
  /// counts as an error while Error reads back empty.
  /// </summary>
  private   string  mLastError;
  private   bool  mAttemptReconnect = true;

  public bool
AttemptReconnect
  {
  get { return mAttemptReconnect; }
  set { mAttemptReconnect = value; }
  }

  protected void
ClearError()
  { mLastError = null; }

  public bool
HasError
  {
  get { return mLastError != null; }
  }

  public string
Error
  {
  get
    {
    if (mLastError == null)
      return "";
    return mLastError;
    }

  set { mLastError = value; }
  }

  public string
SQL
  {
  get;
  private set;
  }

  public abstract bool
Connected
  {
  get;
  }

  public abstract bool
Connecting
  {
  get;
  }

  public abstract bool
Dead
  {
  get;
  }

  public System.Nullable<System.DateTime>
OpenTime
  {
  get;
  private set;
  }

  /// <summary>
  /// The base version only records the time and the SQL text, which the watcher includes in its
  /// report, and returns null.
  /// </summary>
  public virtual DbCommand
CreateCommand(
    string                      inSql)
  {
  OpenTime = System.DateTime.Now;
  SQL = inSql;

  return null;
  }

  public abstract long
LastID(
    DbCommand                   inCmd);

  public abstract void
AddInputParameter(
    string                      inName,
    object                      inValue,
    DbCommand                   inCmd);

  public virtual bool
Open()
  {
  OpenTime = System.DateTime.Now;
  gConnWatcher.Open(this);

  return true;
  }

  public virtual async System.Threading.Tasks.Task<bool>
OpenAsync()
  {
  OpenTime = System.DateTime.Now;
  gConnWatcher.Open(this);

  return true;
  }

  public virtual void
Reset()
  {
  // Refreshes the timestamp without registering with the watcher, which restarts its countdown for
  // this connection.
  OpenTime = System.DateTime.Now;
  }

  public virtual void
Close()
  {
  // Only unregisters from the watcher; OpenTime is left as it was.
  gConnWatcher.Close(this);
  }

  public abstract void
Kill();

  public abstract bool
Ping();

  public abstract bool
SetDatabase(
    string                      inDatabase);

  public abstract void
SetConnectionTimeout(
    int                         inSeconds);

  public abstract DbDataAdapter
GetDataAdapter(
    DbCommand                   inCmd);
  }
  }
