using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace HQ
{
    /// <summary>
    /// The session: which protocol and database, which server, whose credentials, the logged-in
    /// user (key, name, division, permissions), the server values of table hq and this user's and
    /// this machine's local settings. Every Query and NonQuery gets a fresh open connection from
    /// Connect.
    /// Local settings are kept per user in [ApplicationData]/[app]/local.settings and machine
    /// settings in [CommonApplicationData]/[app]/machine.settings, one "key=value" a line.
    /// </summary>
    public class ConnMgr
    {
        /// <summary>
        /// An extra SQLite database attached under Name to every SQLite connection.
        /// </summary>
        public class DBDef
        {
            public string Name { get; set; }
            public string Location { get; set; }
        }

        /// <summary>
        /// One row of table hq as last read (Value and URL), shared by every ConnMgr of the
        /// process.
        /// </summary>
        public class CachedServerData
        {
            private static Dictionary<string, CachedServerData> sCache = new Dictionary<string, CachedServerData>();

            public string Key { get; private set; }
            public string Value { get; private set; }
            public string URL { get; private set; }

            public CachedServerData(string inKey, string inValue, string inURL)
            {
                Key = inKey;
                Value = inValue;
                URL = inURL;
                lock (sCache)
                {
                    sCache[inKey] = this;
                }
            }

            public static CachedServerData Find(string inKey)
            {
                lock (sCache)
                {
                    CachedServerData data;
                    return sCache.TryGetValue(inKey, out data) ? data : null;
                }
            }

            public void UpdateValue(string inValue)
            {
                Value = inValue;
            }

            public void UpdateURL(string inURL)
            {
                URL = inURL;
            }
        }

        #region Members
        private string mAppName;
        private Server mDefServer;
        private ServerManager mServerManager;
        private PrimaryKey mUserKey;
        private PrimaryKey mDivisionUser;
        private PrimaryKey mDivision;
        private List<Permissions.SPerm<Permissions.EPermType, string>> mPerms = new List<Permissions.SPerm<Permissions.EPermType, string>>();
        private static object sSettingsLock = new object();
        #endregion // Members

        public ConnMgr(string inAppName, Connection.EConnProtocol inProtocol)
        {
            mAppName = inAppName;
            Protocol = inProtocol;
            Database = ReadMachineSetting("Database", inAppName);

            // Until a server is picked in the login dialog, the machine's own server is known
            string address = ReadLocalSetting("ServerAddress") ?? ReadMachineSetting("ServerAddress", null);
            mDefServer = new Server(ServerLocation ?? "", address ?? "", ReadLocalSetting("ServerPort") ?? ReadMachineSetting("ServerPort", null), ReadLocalSetting("ServerSSL") == "true");
            LoginName = ReadLocalSetting("LoginName");
            long userKey;
            if (long.TryParse(ReadLocalSetting("UserKey"), out userKey))
            {
                mUserKey = new PrimaryKey(userKey, PrimaryKey.EOwner.eUser);
            }
        }

        public ConnMgr(Connection.EConnProtocol inProtocol)
            : this("HQ", inProtocol)
        {
        }

        #region Properties
        public Connection.EConnProtocol Protocol { get; private set; }

        /// <summary>
        /// The schema name (MySQL) or the file path (SQLite).
        /// </summary>
        public string Database { get; set; }

        public IEnumerable<DBDef> AdditionalDatabases { get; set; }

        public string LoginName { get; set; }
        public string LoginPassword { get; set; }

        /// <summary>
        /// The shared account that reads the user list before anyone logs in; this machine's
        /// values come from the machine settings.
        /// </summary>
        public string UserListLogin
        {
            get { return ReadMachineSetting("UserListLogin", null); }
        }

        public string UserListPassword
        {
            get { return ReadMachineSetting("UserListPassword", null); }
        }

        public string UserDatabase
        {
            get { return Database; }
        }

        public PrimaryKey UserKey
        {
            get { return mUserKey; }
            set { mUserKey = value; }
        }

        public string UserName { get; set; }

        public bool ValidatedCredentials { get; private set; }

        /// <summary>
        /// The text of the last failed connection.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// The name of the server entry chosen in the login dialog, remembered for the next start.
        /// </summary>
        public string ServerLocation
        {
            get { return ReadLocalSetting("ServerLocation"); }
            set { SaveLocalSetting("ServerLocation", value); }
        }

        public bool HasServerInfo
        {
            get { return mDefServer != null && !string.IsNullOrEmpty(mDefServer.Address); }
        }

        /// <summary>
        /// Built at login from tables hqservers/hqserveraccess; null before.
        /// </summary>
        public ServerManager ServerManager
        {
            get { return mServerManager; }
        }

        /// <summary>
        /// True when the server list names servers but none that may be written.
        /// </summary>
        public bool ReadOnly
        {
            get { return Server(true) == null; }
        }
        #endregion // Properties

        #region Servers and connections
        /// <summary>
        /// The server for reads or writes: the server manager's choice once the servers of table
        /// hqservers are known, else the server chosen in the login dialog.
        /// </summary>
        public Server Server(bool inRequiresWriteAccess)
        {
            ServerManager sm = mServerManager;
            if (sm != null && sm.Servers != null && sm.Servers.Count > 0)
            {
                return sm.CurServer(inRequiresWriteAccess);
            }
            return mDefServer;
        }

        public void SetDefServer(Server inServer)
        {
            mDefServer = inServer;
            SaveLocalSetting("ServerAddress", inServer.Address);
            SaveLocalSetting("ServerPort", inServer.Port.HasValue ? inServer.Port.Value.ToString() : "");
            SaveLocalSetting("ServerSSL", inServer.SSL ? "true" : "false");
        }

        /// <summary>
        /// A new, open connection as the logged-in user (or one whose Error says why not).
        /// </summary>
        public Connection Connect(bool inRequiresWriteAccess)
        {
            return Checked(Connection.Create(Protocol, this, inRequiresWriteAccess));
        }

        public Connection Connect(string inLogin, string inPassword, string inDatabase, bool inRequiresWriteAccess)
        {
            return Checked(Connection.Create(Protocol, Server(inRequiresWriteAccess), inLogin, inPassword, inDatabase, !inRequiresWriteAccess, mServerManager));
        }

        public Connection Connect(Server inServer, bool inRequiresWriteAccess)
        {
            return Checked(Connection.Create(Protocol, inServer, LoginName, LoginPassword, Database, !inRequiresWriteAccess, null));
        }

        private Connection Checked(Connection inConn)
        {
            if (inConn != null && inConn.HasError)
            {
                Error = inConn.Error;
            }
            return inConn;
        }

        /// <summary>
        /// Called once the login dialog has opened a connection as the user: remembers who logged
        /// in and loads the server list.
        /// </summary>
        public void LoggedIn()
        {
            ValidatedCredentials = true;
            SaveLocalSetting("LoginName", LoginName);
            SaveLocalSetting("UserKey", UserKey == null ? null : UserKey.Index.ToString());
            if (Protocol != Connection.EConnProtocol.eSQLLite)
            {
                mServerManager = new ServerManager(this);
            }
        }

        public void KillPools()
        {
            if (Protocol == Connection.EConnProtocol.eMySQL)
            {
                Connection_MySQL.KillPools();
            }
        }
        #endregion // Servers and connections

        #region Permissions
        /// <summary>
        /// Whether the logged-in user may do inPermission; a superuser may do everything.
        /// </summary>
        public bool Allows(string inPermission)
        {
            return CheckPermission(inPermission, UserKey) || CheckPermission(Permissions.kSuperuser, UserKey);
        }

        /// <summary>
        /// Whether the user (the logged-in one when null) holds exactly this permission: a row of
        /// table permissions with the eAllow bit. Answers are kept for five minutes.
        /// </summary>
        public bool CheckPermission(string inPermission, PrimaryKey inUserKey = null)
        {
            PrimaryKey user = inUserKey ?? UserKey;
            if (user == null)
            {
                return false;
            }
            lock (mPerms)
            {
                mPerms.RemoveAll(p => p.Expired);
                foreach (var perm in mPerms)
                {
                    if (perm.Name == inPermission && perm.UserKey == user)
                    {
                        return (perm.Type & Permissions.EPermType.eAllow) != 0;
                    }
                }
            }

            Query q = new Query(this, "SELECT Type FROM permissions WHERE FK_Users=@FK_Users AND Name=@Name", "permissions");
            q.AddInputParameter("@FK_Users", user);
            q.AddInputParameter("@Name", inPermission);
            bool connected = q.GetConnection().Connected;
            DataTable dt = q.Run();
            q.Close();

            Permissions.EPermType type = Permissions.EPermType.eNone;
            foreach (DataRow row in dt.Rows)
            {
                if (!row.IsNull("Type"))
                {
                    type |= (Permissions.EPermType)(int)row["Type"];
                }
            }
            if (connected)
            {
                lock (mPerms)
                {
                    mPerms.Add(new Permissions.SPerm<Permissions.EPermType, string>(inPermission, type, user));
                }
            }
            return (type & Permissions.EPermType.eAllow) != 0;
        }
        #endregion // Permissions

        #region Divisions and users
        /// <summary>
        /// The logged-in user's division (users.FK_Divisions).
        /// </summary>
        public PrimaryKey GetDivision()
        {
            PrimaryKey user = UserKey;
            if (user == null)
            {
                return null;
            }
            if (mDivisionUser != user)
            {
                mDivision = Query.QuickQuery(this, user, "users", "FK_Divisions", (PrimaryKey)null);
                mDivisionUser = user;
            }
            return mDivision;
        }

        public string GetDivisionPrefix()
        {
            return GetDivisionPrefix(GetDivision());
        }

        public string GetDivisionPrefix(PrimaryKey inDivisionKey)
        {
            return Query.QuickQuery(this, inDivisionKey, "divisions", "Prefix", (string)null);
        }

        public List<PrimaryKey> GetAllDivisionsForCurrentUser()
        {
            return GetAllDivisionsForUser(UserKey);
        }

        /// <summary>
        /// The user's own division and the alternate divisions of the employee linked to the user.
        /// </summary>
        public List<PrimaryKey> GetAllDivisionsForUser(PrimaryKey inUserKey)
        {
            return LoadDivisions("SELECT FK_Divisions FROM users WHERE PK_Index=@Key"
                + " UNION SELECT altdivisions.FK_Divisions FROM altdivisions INNER JOIN users ON altdivisions.FK_Employees=users.FK_Employees WHERE users.PK_Index=@Key", inUserKey);
        }

        /// <summary>
        /// The employee's division and alternate divisions.
        /// </summary>
        public List<PrimaryKey> GetAllDivisionsForEmployee(PrimaryKey inEmployeeKey)
        {
            return LoadDivisions("SELECT FK_Divisions FROM employees WHERE PK_Index=@Key"
                + " UNION SELECT FK_Divisions FROM altdivisions WHERE FK_Employees=@Key", inEmployeeKey);
        }

        private List<PrimaryKey> LoadDivisions(string inSQL, PrimaryKey inKey)
        {
            List<PrimaryKey> list = new List<PrimaryKey>();
            if (inKey == null)
            {
                return list;
            }
            Query q = new Query(this, inSQL, "divisions");
            q.AddInputParameter("@Key", inKey);
            DataTable dt = q.Run();
            q.Close();
            foreach (DataRow row in dt.Rows)
            {
                if (!row.IsNull("FK_Divisions"))
                {
                    list.Add(new PrimaryKey(row, "FK_Divisions", PrimaryKey.EOwner.eDivision));
                }
            }
            return list;
        }

        public PrimaryKey GetLinkedEmployeeKeyForUser()
        {
            return GetLinkedEmployeeKeyForUser(UserKey);
        }

        public PrimaryKey GetLinkedEmployeeKeyForUser(PrimaryKey inUserKey)
        {
            return Query.QuickQuery(this, inUserKey, "users", "FK_Employees", (PrimaryKey)null);
        }

        public string GetEmailAddressForUser(PrimaryKey inUserKey)
        {
            return Query.QuickQuery(this, inUserKey, "users", "Email", (string)null);
        }
        #endregion // Divisions and users

        #region Server values (table hq)
        /// <summary>
        /// The Value of row inKey of table hq (inDefault when the row or its Value is missing), from
        /// the cache unless inRefresh; read through inConn when given.
        /// </summary>
        public string GetServerValue(string inKey, string inDefault = null, bool inRefresh = false, Connection inConn = null)
        {
            CachedServerData data = GetServerData(inKey, inRefresh, inConn);
            return (data == null || data.Value == null) ? inDefault : data.Value;
        }

        public static string GetServerValue(Connection inConn, string inKey, string inDefault, bool inRefresh)
        {
            CachedServerData data = inRefresh ? null : CachedServerData.Find(inKey);
            if (data == null)
            {
                data = LoadServerData(new Query(inConn, "SELECT Value, URL FROM hq WHERE Setting=@Key", "hq"), inKey, false);
            }
            return (data == null || data.Value == null) ? inDefault : data.Value;
        }

        public Task<string> GetServerValueAsync(string inKey, string inDefault, bool inRefresh = false)
        {
            return Task.Run(() => GetServerValue(inKey, inDefault, inRefresh));
        }

        /// <summary>
        /// The URL of row inKey of table hq.
        /// </summary>
        public string GetServerURL(string inKey, string inDefault, bool inRefresh)
        {
            CachedServerData data = GetServerData(inKey, inRefresh, null);
            return (data == null || data.URL == null) ? inDefault : data.URL;
        }

        public void SetServerValue(string inKey, string inValue)
        {
            NonQuery nq = new NonQuery(this, "UPDATE hq SET Value=@Value WHERE Setting=@Key");
            nq.AddInputParameter("@Key", inKey);
            nq.AddInputParameter("@Value", inValue);
            int rows = nq.Run();
            if (rows == 0)
            {
                nq.Reset("INSERT hq SET Setting=@Key, Value=@Value");
                nq.AddInputParameter("@Key", inKey);
                nq.AddInputParameter("@Value", inValue);
                nq.Run();
            }
            nq.Close();

            CachedServerData data = CachedServerData.Find(inKey);
            if (data != null)
            {
                data.UpdateValue(inValue);
            }
        }

        private CachedServerData GetServerData(string inKey, bool inRefresh, Connection inConn)
        {
            CachedServerData data = inRefresh ? null : CachedServerData.Find(inKey);
            if (data != null)
            {
                return data;
            }
            string sql = "SELECT Value, URL FROM hq WHERE Setting=@Key";
            Query q = inConn != null ? new Query(inConn, sql, "hq") : new Query(this, sql, "hq");
            return LoadServerData(q, inKey, inConn == null);
        }

        /// <summary>
        /// Runs q and caches what it found; an answer from a connection that failed is not kept.
        /// </summary>
        private static CachedServerData LoadServerData(Query q, string inKey, bool inCloseConn)
        {
            q.AddInputParameter("@Key", inKey);
            bool connected = q.GetConnection().Connected;
            DataTable dt = q.Run();
            q.Close(inCloseConn);
            if (!connected)
            {
                return null;
            }
            if (dt.Rows.Count == 0)
            {
                return new CachedServerData(inKey, null, null);
            }
            DataRow row = dt.Rows[0];
            return new CachedServerData(inKey, row["Value"] as string, row["URL"] as string);
        }
        #endregion // Server values (table hq)

        #region Local and machine settings
        public string ReadLocalSetting(string inKey, string inDefault = null)
        {
            return ReadSetting(LocalSettingsFile, inKey, inDefault);
        }

        public void SaveLocalSetting(string inKey, string inValue)
        {
            SaveSetting(LocalSettingsFile, inKey, inValue);
        }

        public string ReadMachineSetting(string inKey, string inDefault)
        {
            return ReadSetting(MachineSettingsFile, inKey, inDefault);
        }

        public void SaveMachineSetting(string inKey, string inValue)
        {
            SaveSetting(MachineSettingsFile, inKey, inValue);
        }

        private string LocalSettingsFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), mAppName, "local.settings"); }
        }

        private string MachineSettingsFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), mAppName, "machine.settings"); }
        }

        private static string ReadSetting(string inFile, string inKey, string inDefault)
        {
            string value;
            return LoadSettings(inFile).TryGetValue(inKey, out value) ? value : inDefault;
        }

        /// <summary>
        /// A null value removes the key.
        /// </summary>
        private static void SaveSetting(string inFile, string inKey, string inValue)
        {
            lock (sSettingsLock)
            {
                Dictionary<string, string> settings = LoadSettings(inFile);
                if (inValue == null)
                {
                    settings.Remove(inKey);
                }
                else
                {
                    settings[inKey] = inValue;
                }
                StringBuilder sb = new StringBuilder();
                foreach (var kv in settings)
                {
                    sb.Append(kv.Key).Append('=').Append(kv.Value.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n")).Append('\n');
                }
                Directory.CreateDirectory(Path.GetDirectoryName(inFile));
                File.WriteAllText(inFile, sb.ToString(), Encoding.UTF8);
            }
        }

        private static Dictionary<string, string> LoadSettings(string inFile)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            lock (sSettingsLock)
            {
                if (!File.Exists(inFile))
                {
                    return settings;
                }
                foreach (string line in File.ReadAllLines(inFile, Encoding.UTF8))
                {
                    int eq = line.IndexOf('=');
                    if (eq <= 0)
                    {
                        continue;
                    }
                    StringBuilder value = new StringBuilder();
                    for (int i = eq + 1; i < line.Length; i++)
                    {
                        char c = line[i];
                        if (c == '\\' && i + 1 < line.Length)
                        {
                            c = line[++i];
                            c = c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                        }
                        value.Append(c);
                    }
                    settings[line.Substring(0, eq)] = value.ToString();
                }
            }
            return settings;
        }
        #endregion // Local and machine settings
    }
}
