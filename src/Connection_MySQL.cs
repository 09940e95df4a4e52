/*
 * Wraps a Devart MySqlConnection behind the shared Connection interface. Both constructors go
 * through OpenPrimaryConnection, which builds and opens the connection in nested retry loops and
 * uses NextServer to pick the server for the next attempt. The result is kept in mConn: the state
 * properties, Open, Reset, Ping and Kill read it or act on it, and Close disposes it and sets it
 * to null. Commands, adapters and parameters are made as the MySQL provider types, so any object
 * passed back in must come from this class.
 */
using System;
using System.Data;
using System.Data.Common;
using Devart.Data.MySql;
using System.Threading;
using System.Threading.Tasks;

namespace HQ
{
    public class Connection_MySQL : Connection
    {
        /// <summary>
        /// Null when no server was available, when opening failed, or after Close. Connected, Open,
        /// Ping, Kill and SetDatabase check for null, but Reset and SetConnectionTimeout do not.
        /// </summary>
        private MySqlConnection mConn;

        public Connection_MySQL(Server inServer, string inUser, string inPassword, string inDatabase, bool inReadOnly, ServerManager inServerManager)
        {
            // The flag is inverted: a read-only request opens with write access set to false, and
            // that value is passed on to the ServerManager when a failover server is chosen.
            mConn = OpenPrimaryConnection(inServer, inUser, inPassword, inDatabase, !inReadOnly, inServerManager);
        }

        public Connection_MySQL(ConnMgr inConnMgr, bool inRequiresWriteAccess)
        {
            // When there is no server for the requested access, the constructor returns early and
            // mConn stays null, so Connected is false and Open returns false.
            Server server = inConnMgr.Server(inRequiresWriteAccess);
            if (server == null)
            {
                return;
            }
            mConn = OpenPrimaryConnection(server, inConnMgr.LoginName, inConnMgr.LoginPassword, inConnMgr.Database, inRequiresWriteAccess, inConnMgr.ServerManager);
        }
        
        public MySqlConnection Conn
        {
            get
            {
                return mConn;
            }
        }
        
        public override bool Connected
        {
            get
            {
                return (mConn != null && mConn.State == System.Data.ConnectionState.Open);
            }
        }
        
        public override bool Connecting
        {
            get
            {
                return (mConn != null && mConn.State == System.Data.ConnectionState.Connecting);
            }
        }
        
        public override bool Dead
        {
            get
            {
                // A null connection does not count as dead, so "never opened" has to be told apart
                // from "lost" by checking Connected as well.
                return (mConn != null &&
                (mConn.State == System.Data.ConnectionState.Broken ||
                mConn.State == System.Data.ConnectionState.Closed));
            }
        }
        
        public override DbCommand CreateCommand(string inSQL)
        {
            base.CreateCommand(inSQL);
            return new MySqlCommand(inSQL, mConn);
        }
        
        public override bool Open()
        {
            // Checks run in order: the base class can refuse, an open connection is reused, and a
            // missing connection object gives false. The result is then read back from State
            // rather than assumed.
            if (base.Open() == false)
            {
                return false;
            }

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

        public override async Task<bool> OpenAsync()
        {
            if (await base.OpenAsync() == false)
            {
                return false;
            }

            if (Connected)
            {
                return true;
            }

            if (Conn == null)
            {
                return false;
            }

            await Conn.OpenAsync();
            return Connected;
        }

        public override void Reset()
        {
            // Kills the current session, drops every pooled MySQL connection in the process, waits
            // 5 seconds, then reopens the same connection object. mConn must be non-null here,
            // because Kill skips null but the final Open does not.
            base.Reset();

            Kill();

            MySqlConnection.ClearAllPools();
            Thread.Sleep(5000);
            this.mConn.Open();
        }

        public override DbDataAdapter GetDataAdapter(System.Data.Common.DbCommand inCmd)
        {
            return new MySqlDataAdapter((MySqlCommand)inCmd);
        }

        public override long LastID(System.Data.Common.DbCommand inCmd)
        {
            // The command must be a MySqlCommand, such as one from CreateCommand; any other
            // DbCommand fails this cast.
            return ((MySqlCommand)inCmd).InsertId;
        }
        
        public override bool Ping()
        {
            if (mConn == null)
            {
                return false;
            }

            // Only an open connection is pinged, and a provider exception becomes false, so the
            // caller always gets a plain yes or no.
            if (mConn.State != ConnectionState.Open)
            {
                return false;
            }
            
            try
            {
                return mConn.Ping();
            }
            catch
            {
                return false;
            }
        }

        public override void Kill()
        {
            if (mConn != null)
            {
                mConn.Kill(mConn);
            }
        }
        
        /// <summary>
        /// Clears every MySQL pool in the process, not only this connection's, and ignores any
        /// exception.
        /// </summary>
        public static void KillPools()
        {
            try
            {
                MySqlConnection.ClearAllPools();
            }
            catch
            {
                //nop;
            }
        }

        
        /// <summary>
        /// Returns the server for the next open attempt. With a ServerManager it logs, increments
        /// tryagain (which offsets the caller's decrement when called from the exception handler),
        /// marks the server unreachable and asks for the current server for this access level. If
        /// that has the same Key, the old connection is killed, the pools are cleared and it waits
        /// 100 ms before retrying the same server. Without a manager it always returns defServer
        /// after the same kill, clear and pause.
        /// </summary>
        private Server NextServer(MySqlConnection conn, Server server, Server defServer, bool inRequiresWriteAccess, ServerManager inServerManager, ref int tryagain)
        {
            if (inServerManager != null)
            {
                App.Logger.gLogger.Log("Connection_MySQL - failed with " + server.Address + "; trying next server");
                tryagain++;

                inServerManager.ServerIsUnreachable(server);
                Server next = inServerManager.CurServer(inRequiresWriteAccess);
                if (server.Key == next.Key)
                {
                    if (conn != null)
                    {
                        conn.Kill(conn);
                    }
                    MySqlConnection.ClearAllPools();
                    System.Threading.Thread.Sleep(100);
                    return server;
                }
                else
                {
                    return next;
                }
            }
            else
            {
                App.Logger.gLogger.Log("OpenPrimaryConnection - retrying with original server");
                if (conn != null)
                {
                    conn.Kill(conn);
                }
                MySqlConnection.ClearAllPools();
                System.Threading.Thread.Sleep(100);
                return defServer;
            }
        }

        /// <summary>
        /// Returns a connection, or null with Error set. The outer loop allows two rounds. Without
        /// a ServerManager, the first MySqlException drops tryagain to 1 and retries the original
        /// server, and the second drops it to 0 and gives up. With a manager, NextServer adds one
        /// back for each failover it makes.
        /// </summary>
        protected MySqlConnection OpenPrimaryConnection(Server inServer, string inUser, string inPassword, string inDatabase, bool inRequiresWriteAccess, ServerManager inServerManager)
        {
            int tryagain = 2;
            Server server = inServer;
            while (tryagain > 0)
            {
                ClearError();
                MySqlConnection conn = null;
                try
                {
                    int retries = 0;
                    // Each pass builds a fresh connection. retries++ < 5 is tested after each pass
                    // and holds for retries 0 to 4, so there are at most six passes. Passes four
                    // to six (retries 3, 4 and 5) clear all pools first, and after the last pass
                    // the connection is returned in whatever state it is in.
                    do
                    {
                        if (conn != null)
                        {
                            conn.Close();
                            conn.Kill(conn);
                        }
                        if (retries >= 3)
                        {
                            MySqlConnection.ClearAllPools();
                        }

                        conn = new MySqlConnection("License Key=YOUR_DEVART_LICENSE_KEY");
                        conn.Unicode = true;

                        conn.Error += new MySqlErrorEventHandler(conn_Error);
                        conn.ConnectionLost += new Devart.Common.ConnectionLostEventHandler(conn_Lost);
                        conn.InfoMessage += new MySqlInfoMessageEventHandler(conn_InfoMessage);

                        // SSL is used only when both the global gUseSSL switch and the server's
                        // own SSL flag are set.
                        if (gUseSSL && server.SSL)
                        {
                            conn.Protocol = MySqlProtocol.Ssl;
                            conn.SslOptions = new Devart.Data.MySql.SslOptions();
                        }
                        conn.Host = server.Address;
                        // Without a configured port, the standard MySQL port 3306 is used. Each
                        // attempt waits at most 15 seconds.
                        if (server.Port != null)
                        {
                            conn.Port = (int)((uint)server.Port);
                        }
                        else
                        {
                            conn.Port = 3306;
                        }
                        conn.UserId = inUser;
                        conn.Password = inPassword;
                        conn.Database = inDatabase;
                        conn.ConnectionTimeout = 15;
                        conn.Open();

                        // Reached only when Open returns without reaching the Open state.
                        // NextServer then picks the server for the next pass.
                        if (conn.State != System.Data.ConnectionState.Open)
                        {
                            server = NextServer(conn, server, inServer, inRequiresWriteAccess, inServerManager, ref tryagain);
                        }
                        
                    } while (conn.State != ConnectionState.Open && retries++ < 5);
                    
                    return conn;
                }
                catch (MySqlException ex)
                {
                    tryagain--;
                    if (ex.ErrorCode == -2147467259 /* license error */)
                    {
                        return null;
                    }
                    else if (tryagain == 0 || conn == null || AttemptReconnect == false)
                    {
                        // Gives up when the rounds are spent, when no connection object was
                        // created before the failure, or when the base class does not allow
                        // reconnecting.
                        Error = ex.Message;
                        App.Logger.gLogger.Error(ex, "OpenPrimaryConnection failed");
                        return null;
                    }
                    
                    // Picks the next server and restarts the outer loop, which begins a new inner
                    // sequence from retries 0. Any other exception type is not retried.
                    server = NextServer(conn, server, inServer, inRequiresWriteAccess, inServerManager, ref tryagain);
                    continue; /* try again */
                }
                catch (Exception ex)
                {
                    Error = ex.Message;
                    App.Logger.gLogger.Error(ex, "OpenPrimaryConnection failed");
                    return null;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Starts an asynchronous open and returns at once, so the connection may still be
        /// Connecting. It is not stored in mConn. It sets no SSL, Unicode or event handlers and no
        /// default port, and allows 60 seconds.
        /// </summary>
        protected MySqlConnection StartPrimaryConnection(Server inServer, string inUser, string inPassword, string inDatabase)
        {
            ClearError();
            MySqlConnection conn = null;
            conn = new MySqlConnection();
            conn.Host = inServer.Address;
            if (inServer.Port != null)
            {
                conn.Port = (int)((uint)inServer.Port);
            }
            conn.UserId = inUser;
            conn.Password = inPassword;
            conn.Database = inDatabase;
            conn.ConnectionTimeout = 60;
            conn.BeginOpen(null, null);
            return conn;
        }
        
        private void conn_InfoMessage(object sender, Devart.Data.MySql.MySqlInfoMessageEventArgs e)
        {
            
        }

        private void conn_Error(object sender, Devart.Data.MySql.MySqlErrorEventArgs e)
        {
            
        }

        private void conn_Lost(object sender, Devart.Common.ConnectionLostEventArgs e)
        {

        }
        	
        /// <summary>
        /// After this, Conn is null and Open returns false, so connecting again needs a new
        /// Connection_MySQL.
        /// </summary>
        public override void Close()
        {
            base.Close();
            
            if (this.mConn != null)
            {
                this.mConn.Close();
                this.mConn.Dispose();
                this.mConn = null;
            }
        }

        /// <summary>
        /// Changes the database on the existing connection object instead of reconnecting. Returns
        /// false only when there is no connection.
        /// </summary>
        public override bool SetDatabase(string inDatabase)
        {
            if (this.mConn == null)
            {
                return false;
            }

            this.mConn.Database = inDatabase;
            return true;
        }
        
        public override void SetConnectionTimeout(int inSeconds)
        {
            // Needs a connection, and throws NullReferenceException after Close or a failed open.
            this.mConn.ConnectionTimeout = inSeconds;
        }
        
        /// <summary>
        /// Builds a MySqlParameter even though inCmd is typed as DbCommand, so it belongs on
        /// commands from CreateCommand.
        /// </summary>
        public override void AddInputParameter(string inName, object inValue, System.Data.Common.DbCommand inCmd)
        {
            MySqlParameter param = new MySqlParameter(inName, inValue);
            param.Direction = System.Data.ParameterDirection.Input;
            inCmd.Parameters.Add(param);
        }
    }
}
