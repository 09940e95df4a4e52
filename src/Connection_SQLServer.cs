/*
 * Wraps a SqlClient connection behind the shared Connection interface. OpenPrimaryConnection
 * builds a connection string for each attempt. On SqlException it either retries the same server
 * after clearing the pools or switches to the server a ServerManager now reports. CreateCommand
 * passes every statement through MungeSQL, which turns the MySQL-style "INSERT table SET col=val"
 * form into a column/value INSERT followed by SELECT @@IDENTITY. LastID reports only what
 * SetLastID last stored.
 */
using System;
using System.Data;
using System.Text;
using System.Threading;
using System.Data.Common;
using System.Data.SqlClient;

namespace HQ
{
    public class Connection_SQLServer : Connection
    {
        private SqlConnection mConn;
        /// <summary>
        /// Shared by every command on this connection until SetLastID replaces it.
        /// </summary>
        private Object lastID;// hack

        public Connection_SQLServer(Server inServer, string inUser, string inPassword, string inDatabase, bool inReadOnly, ServerManager inServerManager)
        {
            mConn = OpenPrimaryConnection(inServer, inUser, inPassword, inDatabase, !inReadOnly, inServerManager);
        }

        public Connection_SQLServer(ConnMgr inConnMgr, bool inRequiresWriteAccess)
        {
            // When there is no server for the requested access, mConn stays null and Open returns
            // false.
            Server server = inConnMgr.Server(inRequiresWriteAccess);
            if (server == null)
            {
                return;
            }
            mConn = OpenPrimaryConnection(server, inConnMgr.LoginName, inConnMgr.LoginPassword, inConnMgr.Database, inRequiresWriteAccess, inConnMgr.ServerManager);
        }

        public SqlConnection Conn
        {
            get
            {
                return this.mConn;
            }
        }
        
        public override bool Connected
        {
            get
            {
                return (this.mConn != null && this.mConn.State == System.Data.ConnectionState.Open);
            }
        }
        
        public override bool Connecting
        {
            get
            {
                return (this.mConn != null && this.mConn.State == System.Data.ConnectionState.Connecting);
            }
        }

        public override bool Dead
        {
            get
            {
                return this.mConn != null && (this.mConn.State == System.Data.ConnectionState.Broken || this.mConn.State == System.Data.ConnectionState.Closed);
            }
        }
        
        private string MungeSQL(string inSql)
        {
            if (inSql == null || inSql.Length == 0)
            {
                return inSql;
            }
            
            if (inSql.StartsWith("INSERT "))
            {
                if (!inSql.StartsWith("INSERT INTO "))
                {
                    // Replace changes every "INSERT " in the text, not just the leading one.
                    inSql = inSql.Replace("INSERT ", "INSERT INTO ");
                }
                
                int valueidx = inSql.IndexOf(" SET ");
                if (valueidx == -1)
                {
                    return inSql;
                }
                
                int whereidx = inSql.IndexOf(" WHERE ");
                if (whereidx == -1)
                {
                    // Without WHERE, the end index is the last character, so the Substring below
                    // takes everything after SET. With WHERE, the clause is cut off here and is
                    // not in the result, which keeps only the text before SET.
                    whereidx = inSql.Length - 1;
                }

                int startidx = valueidx + 5;
                string parms = inSql.Substring(startidx, whereidx - startidx + 1);
                // Because the text is split on ',' and then on '=', no column or value may contain
                // a comma or '=', and every assignment needs an '=' or list[1] is out of range.
                string[] slist = parms.Split(',');

                char[] sep = new char[1];
                sep[0] = '=';

                bool first = true;
                
                StringBuilder sb = new StringBuilder();
                StringBuilder vb = new StringBuilder();
                foreach (string str in slist)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        sb.Append(",");
                        vb.Append(",");
                    }
                    string[] list = str.Split(sep);
                    sb.Append(list[0].Trim());
                    vb.Append(list[1].Trim());
                }

                inSql = string.Format("{0} ({1}) VALUES ({2})", inSql.Substring(0, valueidx), sb.ToString(), vb.ToString());
                // Makes the command's result the identity value the INSERT just produced in this
                // session.
                inSql += "; SELECT @@IDENTITY";
            }
            
            return inSql;
        }

        public override DbCommand CreateCommand(string inSQL)
        {
            inSQL = MungeSQL(inSQL);
            return new SqlCommand(inSQL, this.mConn);
        }

        public override bool Open()
        {
            if (Connected)
            {
                return true;
            }
            
            if (Conn == null)
            {
                return false;
            }
            
            Conn.Open();
            return Connected;
        }
        
        /// <summary>
        /// Closes, clears every SqlClient pool in the process, waits 5 seconds, then reopens the
        /// same object. mConn must be non-null, since only Kill checks for null.
        /// </summary>
        public override void Reset()
        {
            Kill();

            SqlConnection.ClearAllPools();
            Thread.Sleep(5000);
            this.mConn.Open();
        }

        public override DbDataAdapter GetDataAdapter(System.Data.Common.DbCommand inCmd)
        {
            return new SqlDataAdapter((SqlCommand)inCmd);
        }

        public void SetLastID(Object inLastID)
        {
            lastID = inLastID;
        }
        
        /// <summary>
        /// Returns 0 until SetLastID has stored something. The stored value is parsed from its
        /// string form, so it must print as an integer.
        /// </summary>
        public override long LastID(System.Data.Common.DbCommand inCmd)
        {
            if (lastID == null)
            {
                return 0;
            }
            return long.Parse(lastID.ToString());
        }

        public override bool Ping()
        {
            if (mConn == null)
            {
                return false;
            }

            if (mConn.State != ConnectionState.Open)
            {
                return false;
            }
            
            throw new Exception("SQLServer - is Ping() required");
        }

        /// <summary>
        /// Only closes; the connection object is kept and can be opened again.
        /// </summary>
        public override void Kill()
        {
            if (mConn != null)
            {
                mConn.Close();
            }
        }
        
        /// <summary>
        /// Clears every SqlClient pool in the process and ignores any exception.
        /// </summary>
        public static void KillPools()
        {
            try
            {
                SqlConnection.ClearAllPools();
            }
            catch
            {
                //nop;
            }
        }
        
        /// <summary>
        /// Returns an open connection, or null with Error set, and logs nothing. Without a
        /// ServerManager, the first SqlException drops tryagain from 2 to 1, then it closes, clears
        /// the pools, waits one second and retries inServer. A second failure drops it to 0 and
        /// returns null. With a manager, tryagain++ restores the count before failing over.
        /// </summary>
        protected SqlConnection OpenPrimaryConnection(Server inServer, string inUser, string inPassword, string inDatabase, bool inRequiresWriteAccess, ServerManager inServerManager)
        {
            int tryagain = 2;
            Server server = inServer;
            while (tryagain > 0)
            {
                ClearError();
                SqlConnection conn = null;
                try
                {
                    // A null or writeable server requests ReadWrite intent, and a server not
                    // flagged writeable requests Read.
                    string app = server == null || server.Writeable ? "ReadWrite" : "Read";
                    string connstr = "Data Source=" + server.Address + ";" +
                                     "Database=" + inDatabase + ";" +
                                     "Integrated Security=False;" +
                                     "User ID=" + inUser + ";" +
                                     "Password=" + inPassword + ";" +
                                     "Connect Timeout=30;" +
                                     "Encrypt=False;" +
                                     "TrustServerCertificate=True;" +
                                     "ApplicationIntent=" + app + ";" +
                                     "MultiSubnetFailover=False";

                    conn = new SqlConnection(connstr);
                    conn.Open();
                    
                    return conn;
                    
                }
                catch (SqlException ex)
                {
                    tryagain--;
                    
                    // conn is null only when the SqlConnection constructor itself threw, because
                    // it is assigned before Open.
                    if (tryagain == 0 || conn == null || AttemptReconnect == false)
                    {
                        Error = ex.Message;
                        return null;
                    }

                    if (inServerManager != null)
                    {
                        tryagain++;
                        
                        inServerManager.ServerIsUnreachable(server);
                        Server next = inServerManager.CurServer(inRequiresWriteAccess);
                        // The same Key means the manager has no other server, so the same one is
                        // retried after closing, clearing the pools and a one-second pause.
                        if (server.Key == next.Key)
                        {
                            if (conn != null)
                            {
                                conn.Close();
                            }
                            SqlConnection.ClearAllPools();
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            server = next;
                        }
                    }
                    else
                    {
                        server = inServer;
                        if (conn != null)
                        {
                            conn.Close();
                        }
                        SqlConnection.ClearAllPools();
                        Thread.Sleep(1000);
                    }
                    continue; /* try again */
                }
                catch (Exception ex)
                {
                    Error = ex.Message;
                    return null;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Opens synchronously with a 30-second timeout and returns the connection. There is no
        /// retry or failover, and exceptions reach the caller.
        /// </summary>
        protected SqlConnection StartPrimaryConnection(Server inServer, string inUser, string inPassword, string inDatabase)
        {
            ClearError();
            string app = inServer == null || inServer.Writeable ? "ReadWrite" : "Read";
            string connstr = $"Data Source={inDatabase};" +
                 $"Integrated Security=False;" +
                 $"User ID={inUser};" +
                 $"Password={inPassword};" +
                 $"Connect Timeout=30;" +
                 $"Encrypt=False;" +
                 $"TrustServerCertificate=True;" +
                 $"ApplicationIntent={app};" +
                 $"MultiSubnetFailover=False";

            SqlConnection conn = new SqlConnection(connstr);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Afterwards mConn is null, so Open returns false.
        /// </summary>
        public override void Close()
        {
            if (this.mConn != null)
            {
                this.mConn.Close();
                this.mConn.Dispose();
                this.mConn = null;
            }
        }

        /// <summary>
        /// Always throws, so the database cannot be switched on this connection type.
        /// </summary>
        public override bool SetDatabase(string inDatabase)
        {
            throw new Exception("SQLServer needs SetDatabase()");
        }
        
        /// <summary>
        /// Always throws; the timeout is fixed by the connection string.
        /// </summary>
        public override void SetConnectionTimeout(int inSeconds)
        {
            throw new Exception("SQLServer needs SetConnectionTimeout()");
        }
        
        public override void AddInputParameter(string inName, object inValue, System.Data.Common.DbCommand inCmd)
        {
            // Builds a SqlParameter, so inCmd should come from CreateCommand.
            SqlParameter param = new SqlParameter(inName, inValue);
            param.Direction = System.Data.ParameterDirection.Input;
            inCmd.Parameters.Add(param);
        }
    }
}
