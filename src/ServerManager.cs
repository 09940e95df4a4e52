/*
 * Keeps the list of database servers a client may use and picks one server for writes and one for
 * reads. LoadServers queries hqservers joined with hqserveraccess for rows open to everyone or
 * tied to this user, this division or a local IPv4 subnet, and merges rows per server key.
 * SelectDefaultServers then picks the most specific enabled server for each role. CheckStatus
 * probes enabled read-only servers and moves the read role on when its server fails, and
 * ServerIsUnreachable moves either role to the next eligible server in list order. Each server's
 * Enabled flag persists as a local setting keyed by its PrimaryKey index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using HQ.Data_Access;

namespace HQ
{
    /// <summary>
    /// Valid holds run-time probe results, while Enabled is the persisted local choice; ByDiv and
    /// ByUser record whether any access row tied the server to a division or user.
    /// </summary>
    public class Server
    {
        public PrimaryKey Key { get; private set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public int? Port { get; set; }
        public bool SSL { get; set; }
        public bool Readable { get; set; }
        public bool Writeable { get; set; }
        public bool Active { get; private set; }
        public bool Valid { get; set; }
        public bool Enabled { get; private set; }
        public bool ByDiv { get; private set; }
        public bool ByUser { get; private set; }

        /// <summary>
        /// True when no loaded access row named a division or user; SelectDefaultServers ranks such
        /// servers below specific ones.
        /// </summary>
        public bool IsDefault
        {
            get { return !ByDiv && !ByUser; }
        }

        /// <summary>
        /// int.Parse throws on a non-numeric port, while a null or empty string leaves Port null.
        /// </summary>
        public Server(string inName, string inAddress, string inPort, bool inSSL = false)
        {
            this.Name = inName;
            this.Address = inAddress;
            if (null != inPort && inPort.Length > 0)
                 this.Port = int.Parse(inPort);
            this.SSL = inSSL;
            this.Readable = true;
            this.Writeable = true;
            this.Active = true;
            this.Enabled = true;
            this.Valid = true;
        }

        public Server(string inName, string inAddress, int? inPort, bool inSSL = false)
        {
            this.Name = inName;
            this.Address = inAddress;
            this.Port = inPort;
            this.SSL = inSSL;
            this.Readable = true;
            this.Writeable = true;
            this.Active = true;
            this.Enabled = true;
            this.Valid = true;
        }

        /// <summary>
        /// Takes ByDiv and ByUser from this same row via Update; later rows for the same key are
        /// merged in by LoadServers.
        /// </summary>
        public Server(ConnMgr inConnMgr, PrimaryKey inKey, DataRow inRow)
        {
            Key = inKey;
            Name = inRow["Name"] as string;
            Address = inRow["Address"] as string;
            if (!inRow.IsNull("Port"))
                Port = (int)inRow["Port"];
            SSL = Query.ExtractBool(inRow, "UseSSL");
            Readable = Query.ExtractBool(inRow, "CanRead");
            Writeable = Query.ExtractBool(inRow, "CanWrite");
            Active = Query.ExtractBool(inRow, "Active");

            // Enabled unless the stored setting is exactly "false"; a missing setting (null)
            // counts as enabled.
            string keystr = "HQServerEnabled_" + Key.Index.ToString();
            string enabled = inConnMgr.ReadLocalSetting(keystr);
            Enabled = enabled == null || !enabled.Equals("false");
            Valid = true;
            Update(inRow);
        }

        /// <summary>
        /// Writes the local setting only when the value actually changes; the new value takes
        /// effect at the next SelectDefaultServers.
        /// </summary>
        public void Enable(ConnMgr inConnMgr, bool inEnabled)
        {
            if (inEnabled == Enabled)
                return;
            Enabled = inEnabled;
            string keystr = "HQServerEnabled_" + Key.Index.ToString();
            inConnMgr.SaveLocalSetting(keystr, Enabled ? "true" : "false");
        }

        /// <summary>
        /// The flags only go from false to true, so a server reached through several access rows is
        /// ByDiv if any row names a division and ByUser if any names a user.
        /// </summary>
        public void Update(DataRow inRow)
        {
            if (!ByDiv)
                if (!inRow.IsNull("FK_Divisions"))
                    ByDiv = true;
            if (!ByUser)
                if (!inRow.IsNull("FK_Users"))
                    ByUser = true;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class ServerManager
    {
        ConnMgr mConnMgr;
        /// <summary>
        /// Order comes from the query's ORDER BY and decides both default preference and the
        /// rotation order in NextServer.
        /// </summary>
        List<Server> mServers;
        /// <summary>
        /// Stays null unless the protocol is MySQL, in which case it fires every 300000 ms (five
        /// minutes).
        /// </summary>
        System.Threading.Timer mStatusTimer;

        public ServerManager(ConnMgr inConnMgr)
        {
            mConnMgr = inConnMgr;

            // Must run before CheckStatus, which returns at once while mServers is null; it also
            // sets the defaults that the check may replace.
            LoadServers();

            //  check the boolean "Valid" config setting on startup (don't wait for timer)
            CheckStatus(null);

            //  only monitor this for MySQL based systems, as the SQLServer ones will query locally and the app will stall out
            if (mConnMgr.Protocol == Connection.EConnProtocol.eMySQL)
                mStatusTimer = new System.Threading.Timer(CheckStatus, null, 5 * 60 * 1000, 5 * 60 * 1000);
        }

        /// <summary>
        /// Timer callbacks run on a thread-pool thread. Writeable servers are not probed here, so
        /// their Valid value is left as it is.
        /// </summary>
        private void CheckStatus(object? state)
        {
            if (null == mServers)
                return;

            foreach (Server server in mServers)
            {
                if (server.Enabled && !server.Writeable)
                {
                    Query q = null;
                    try
                    {
                        Connection conn = mConnMgr.Connect(server, false);
                        string sql = $@"SELECT COUNT(*) FROM Permissions";
                        q = new Query(conn, sql, "system");
                        DataTable rt = q.Run();
                        q.Close();
                        // Valid only if the query returned a row and the connection reports no
                        // error text.
                        bool valid = rt.Rows.Count > 0 && string.IsNullOrEmpty(conn.Error);
                        //  record the validation result
                        server.Valid = valid;

                        HQ.App.Logger.gLogger.Debug($@"Validated server {server.Address}; valid={valid}");
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including the connect, marks the server invalid; q is
                        // declared outside the try so it can still be closed here.
                        server.Valid = false;
                        if (q != null)
                            q.Close();
                        HQ.App.Logger.gLogger.Error(ex, @"Could not validate server " + server.Address, null);
                    }
                }
            }
            // Only the read role is moved here; NextServer(false) returns null when no enabled,
            // valid server remains.
            Server? cur_server = ReadonlyServer;
            if (cur_server != null && !cur_server.Valid)
            {
                ReadonlyServer = NextServer(false);
            }
        }

        public List<Server> Servers
        {
            get { return mServers; }
        }

        public static string CurrentSubnets()
        {
            System.Text.StringBuilder sb = new StringBuilder();
            try
            {
                foreach (System.Net.NetworkInformation.NetworkInterface ni in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up &&
                        !ni.IsReceiveOnly &&
                        ni.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                    {
                        try
                        {
                            System.Net.NetworkInformation.IPInterfaceProperties ipip = ni.GetIPProperties();
                            for (int i = 0; i < ipip.UnicastAddresses.Count; ++i)
                            {
                                byte[] mask = ipip.UnicastAddresses[i].IPv4Mask.GetAddressBytes();
                                if (mask[0] != 0)
                                {
                                    byte[] address = ipip.UnicastAddresses[i].Address.GetAddressBytes();
                                    if (address.Length == mask.Length) //  IPv4 only for now
                                    {
                                        if (sb.Length > 0)
                                            sb.Append(',');
                                        sb.Append('"');
                                        for (int j = 0; j < address.Length; ++j)
                                        {
                                            if (j > 0)
                                                sb.Append('.');
                                            int subnet = (address[j] & mask[j]);
                                            sb.Append(subnet.ToString());
                                        }
                                        sb.Append('"');
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                }
            }
            catch { }
            return sb.ToString();
        }

        /// <summary>
        /// Running this again merges into the existing list: known keys are updated, new ones
        /// appended, and servers no longer returned are kept.
        /// </summary>
        protected void LoadServers()
        {
            string subnets = CurrentSubnets();

            // Matches active servers whose access row is unrestricted or restricted to this
            // division or user; the subnet variants are added only when CurrentSubnets found any.
            // A server with several matching access rows comes back once per row.
            string sql_select = @"SELECT hqservers.PK_Index, Name, Address, UseSSL, Port, CanRead, CanWrite, Active, AsPrimary, FK_Divisions, FK_Users"
                + @" FROM hqservers LEFT JOIN hqserveraccess ON hqserveraccess.FK_HQServers=hqservers.PK_Index"
                + " WHERE hqservers.Active=@Active AND hqserveraccess.Active_=@Active "
                + " AND ((FK_Divisions IS NULL AND FK_Users IS NULL AND Subnet IS NULL)"
                    + @" OR (FK_Divisions=@FK_Divisions AND FK_Users IS NULL AND Subnet IS NULL)"
                    + @" OR (FK_Divisions IS NULL AND FK_Users=@FK_Users AND Subnet IS NULL)";
            if (subnets.Length > 0)
            {
                sql_select += @" OR (FK_Divisions IS NULL AND FK_Users IS NULL AND Subnet IN (" + subnets + "))";
                sql_select += @" OR (FK_Divisions=@FK_Divisions AND FK_Users IS NULL AND Subnet IN (" + subnets + "))";
                sql_select += @" OR (FK_Divisions IS NULL AND FK_Users=@FK_Users AND Subnet IN (" + subnets + "))";
            }
            // Closes the OR group opened by "AND ((" above, so it must come after the optional
            // subnet clauses.
            sql_select += ")";
            sql_select += " ORDER BY hqserveraccess.Ordinal, hqservers.Ordinal_";

            Query q = new Query(mConnMgr, sql_select, "hqservers", false);
            q.AddInputParameter(@"@Active", true);
            q.AddInputParameter("@FK_Divisions", mConnMgr.GetDivision());
            q.AddInputParameter("@FK_Users", mConnMgr.UserKey);
            DataTable rt = q.Run();
            q.Close();
            if (mServers == null)
                mServers = new List<Server>(rt.Rows.Count);
            foreach (DataRow rw in rt.Rows)
            {
                Server? server = null;
                PrimaryKey key = new PrimaryKey(rw);   //  simple PK index cannot be tracked over the subselect
                // Linear search by key; a repeated row only updates the ByDiv and ByUser flags of
                // the server already found.
                foreach (Server sv in mServers)
                {
                    if (sv.Key == key)
                    {
                        server = sv;
                        server.Update(rw);
                        break;
                    }
                }
                if (server == null)
                {
                    server = new Server(mConnMgr, key, rw);
                    mServers.Add(server);
                }
            }

            SelectDefaultServers();
        }
        /// <summary>
        /// choose a suitable default server based on the enabled status, 
        /// or availability in the current subnet.
        /// </summary>
        public void SelectDefaultServers()
        {
            if (mServers == null)
                return;

            // Both roles are cleared first, so a role stays null when no enabled server fits it.
            ReadonlyServer = null;
            WriteableServer = null;

            // Walks the list in order, ignoring Valid, and applies the same rules to each role
            // separately. Example for one role with A (default), B (division), C (user), D
            // (division): A is taken, B replaces it, C replaces B, and D does not replace C, so C
            // wins; among equally specific servers the earlier one stays.
            foreach (Server sv in mServers)
            {
                if (!sv.Enabled)
                    continue;
                if (sv.Writeable)
                {
                    bool useServer = false;

                    Server? curServer = WriteableServer;
                    if (curServer == null)          
                        useServer = true;                       //  first default server from the available subnets
                    else if (curServer.IsDefault && !sv.IsDefault)
                        useServer = true;                       //  a division or user specific server supercedes a default server
                    else if (curServer.ByDiv && sv.ByUser)
                        useServer = true;                       //  a user specific server supercedes a division specific server

                    if (useServer)
                        WriteableServer = sv;
                }

                if (sv.Readable)
                {
                    bool useServer = false;
                    Server? curServer = ReadonlyServer;
                    if (curServer == null)
                        useServer = true;                       //  first default server from the available subnets
                    else if (curServer.IsDefault && !sv.IsDefault)
                        useServer = true;                       //  a division or user specific server supercedes a default server
                    else if (curServer.ByDiv && sv.ByUser)
                        useServer = true;                       //  a user specific server supercedes a division specific server
                    if (useServer)
                        ReadonlyServer = sv;
                }
            }
        }

        /// <summary>
        /// Appends without checking for an existing key and does not rerun SelectDefaultServers, so
        /// the server is not picked for a role until that is called.
        /// </summary>
        public void AddServer(Server inServer)
        {
            if (mServers == null)
                mServers = new List<Server>();
            mServers.Add(inServer);
        }

        public Server? WriteableServer { get; set; }

        public Server? ReadonlyServer { get; set; }

        public Server? CurServer(bool inRequiresWrite)
        {
            if (!inRequiresWrite)
                return ReadonlyServer;
            return WriteableServer;
        }

        /// <summary>
        /// Expects both WriteableServer and ReadonlyServer to be set, since the ! operators do not
        /// guard against null. Writeable servers stay Valid, so NextServer(true) can hand back the
        /// same server when it is the only writeable one.
        /// </summary>
        public void ServerIsUnreachable(Server? inServer)
        {
            if (inServer == null)
                return;

            if (!inServer.Writeable)
            {
                //  only read-only servers are marked invalid - the status check may validate them again later
                inServer.Valid = false;
            }

            if (WriteableServer!.Key == inServer.Key)
                WriteableServer = NextServer(true);

            if (ReadonlyServer!.Key == inServer.Key)
                ReadonlyServer = NextServer(false);
        }

        /// <summary>
        /// Requires CurServer(inRequiresWrite) to be non-null. Returns the first server after the
        /// current one that is Enabled and Valid, and Writeable when inRequiresWrite, wrapping to
        /// the start; null means none qualifies. Example: with A, B, C, B current and C disabled,
        /// it returns A if A qualifies, else B. If the current key is not found, index ends at
        /// Count and only the wrap-around pass runs.
        /// </summary>
        protected Server? NextServer(bool inRequiresWrite)
        {
            Server? cur = CurServer(inRequiresWrite);
            Server? next = null;
            int index = 0;

            foreach (Server s in mServers!)
            {
                if (s.Key == cur!.Key)
                    break;
                index++;
            }

            for (int i = index + 1; i < mServers!.Count; ++i)
            {
                Server s = mServers[i];
                if (s.Enabled && s.Valid && (!inRequiresWrite || s.Writeable))
                {
                    next = s;
                    break;
                }
            }
            if (next == null)
            {   //  loop around to the first one
                for (int i = 0; i < mServers.Count; ++i)
                {
                    Server s = mServers[i];
                    if (s.Enabled && s.Valid && (!inRequiresWrite || s.Writeable))
                    {
                        next = s;
                        break;
                    }
                }
            }
            return next;
        }

        /// <summary>
        /// Calls Server(true) and Server(false) on the connection manager before reading its
        /// ServerManager, and shows the dialog only when at least one server is listed.
        /// </summary>
        public static void ManageServers(ConnMgr inConnMgr)
        {   //  force populating the server lists - a quick demonstration that the connection works
            inConnMgr.Server(true);    //  writeable
            inConnMgr.Server(false);   //  read only
            ServerManager? sm = inConnMgr.ServerManager;
            if (sm == null)
            {
                System.Windows.Forms.MessageBox.Show(@"No Server Manager available", @"Error");
                return;
            } 
            List<Server>? lsvr = sm.Servers;
            if (lsvr == null || lsvr.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(@"No servers available", @"Error");
                return;
            }
            HQ.Data_Access.ManageServers form = new HQ.Data_Access.ManageServers(inConnMgr, sm);   
            form.ShowDialog();
        }
    }
}
