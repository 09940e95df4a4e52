/*
 * Wraps a System.Data.SQLite connection to a database file behind the shared Connection interface.
 * The constructor opens at once from the stored path and read-only flag, then attaches any extra
 * databases ConnMgr lists; SetDatabase and OpenNewDatabase change those fields and reopen.
 * CreateCommand rewrites MySQL-style SQL in MungeSQL: NOW() and PK_Modified=null become local
 * timestamp literals, and "INSERT table SET" becomes a column/value INSERT. Reset, Ping and
 * SetConnectionTimeout do no work.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Data.Common;

namespace HQ
{
    public class Connection_SQLite : Connection
    {
        private SQLiteConnection mConn;
        /// <summary>
        /// The file path every Open uses; SetDatabase replaces it.
        /// </summary>
        private string mDatabase;
        /// <summary>
        /// Sets the Read Only connection option; OpenNewDatabase clears it for good.
        /// </summary>
        private bool mReadOnly;

        public Connection_SQLite(string inDatabase, bool inReadOnly, ConnMgr inConnMgr = null)
        {
            this.mDatabase = inDatabase;
            this.mReadOnly = inReadOnly;
            // SQLiteConnection.Open throws on failure, so the attachments only run on an open
            // connection.
            Open();
            
            if (inConnMgr != null && inConnMgr.AdditionalDatabases != null)
            {
                AttachDatabases(inConnMgr);
            }
        }

        public override bool Connected
        {
            get
            {
                // True whenever a connection object exists, whatever its state.
                return (this.mConn != null);
            }
        }
        
        public override bool Connecting
        {
            get
            {
                return false;
            }
        }

        public override bool Dead
        {
            get
            {
                return (this.mConn != null);
            }
        }
        
        public override DbCommand CreateCommand(string inSql)
        {
            inSql = MungeSQL(inSql);
            return new SQLiteCommand(inSql) { Connection = this.mConn };
        }

        private string MungeSQL(string inSql)
        {
            if (inSql == null || inSql.Length == 0)
            {
                return inSql;
            }
            
            // Replaced with local time as a quoted yyyy-MM-dd HH:mm:ss literal with zero-padded
            // fields; for example, five past nine in the morning gives 09:05:00.
            if (inSql.Contains("NOW()"))
            {
                DateTime now = DateTime.Now;
                inSql = inSql.Replace("NOW()", string.Format("'{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}'", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second));
            }
            
            if (inSql.StartsWith("INSERT "))
            {
                if (!inSql.StartsWith("INSERT INTO "))
                {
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
                    whereidx = inSql.Length - 1;
                }

                int startidx = valueidx + 5;
                string parms = inSql.Substring(startidx, whereidx - startidx + 1);
                string[] slist = parms.Split(',');

                char[] sep = new char[1];
                sep[0] = '=';

                bool first = true;
                bool needpk_index = true;
                bool needpk_newrecord = true;
                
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
                    // Contains matches the column names anywhere on the left side, and because of
                    // the else if, one assignment sets at most one flag.
                    if (needpk_index && list[0].Contains("PK_Index"))
                    {
                        needpk_index = false;
                    }
                    else if (needpk_newrecord && list[0].Contains("PK_NewRecord"))
                    {
                        needpk_newrecord = false;
                    }
                }

                // when PK_Index is given without PK_NewRecord, add PK_NewRecord=0
                if (needpk_index == false && needpk_newrecord)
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
                    sb.Append("PK_NewRecord");
                    vb.Append("0");
                }
                // Example: "INSERT t SET PK_Index=@k, Name=@n" becomes "INSERT INTO t
                // (PK_Index,Name,PK_NewRecord) VALUES (@k,@n,0)". No identity query is appended,
                // since LastID reads the rowid.
                inSql = string.Format("{0} ({1}) VALUES ({2})", inSql.Substring(0, valueidx), sb.ToString(), vb.ToString());
            }
            else if (inSql.StartsWith("UPDATE "))
            {
                // Matches only this exact spelling, with no spaces around '='.
                if (inSql.IndexOf("PK_Modified=null") >= 0)
                {
                    DateTime now = DateTime.Now;
                    inSql = inSql.Replace("PK_Modified=null", string.Format("PK_Modified='{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}'", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second));
                }
            }
            
            return inSql;
        }
        
        protected void AttachDatabases(ConnMgr inConnMgr)
        {
            foreach (ConnMgr.DBDef def in inConnMgr.AdditionalDatabases)
            {
                AttachDatabase(def.Name, def.Location);
            }
        }
        
        public void AttachDatabase(string inName, string inLocation)
        {
            // The name is quoted as an identifier with embedded quotes doubled, and the file
            // location is a bound parameter.
            string sql = string.Format("ATTACH DATABASE @Location AS \"{0}\"", inName?.Replace("\"", "\"\""));
            DbCommand cmd = CreateCommand(sql);
            AddInputParameter("@Location", inLocation, cmd);
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
        
        /// <summary>
        /// Makes the connection writable. An open read-only connection is closed and reopened with
        /// mReadOnly false; an open writable one is kept and true is returned.
        /// </summary>
        public bool OpenNewDatabase()
        {
            if ((mReadOnly && this.mConn != null))
            {
                Close();
            }
            
            if (this.mConn != null)
            {
                return true;
            }
            this.mReadOnly = false;
            return Open();
        }
        
        public override bool Open()
        {
            // Pooling is off and Read Only follows mReadOnly. Each call makes a new connection
            // object and returns true whenever Open did not throw.
            string connstr = string.Format("Data Source={0};New=False;Compress=True;Synchronous=Full;" + "Pooling=False;Max Pool Size=10;Read Only={1}", this.mDatabase, (this.mReadOnly ? "True" : "False"));
            this.mConn = new SQLiteConnection(connstr);
            this.mConn.Open();
            return (this.mConn != null);
        }

        public override void Reset()
        {
            // nop
        }

        public override void Close()
        {
            if (this.mConn != null)
            {
                this.mConn.Close();
                this.mConn.Dispose();
                this.mConn = null;
            }
        }
        
        public override void Kill()
        {
            Close();
        }

        public override bool Ping()
        {
            return true;
        }
        
        /// <summary>
        /// With an open connection, the new file is opened at once; otherwise the path is only
        /// stored for the next Open.
        /// </summary>
        public override bool SetDatabase(string inDatabase)
        {
            this.mDatabase = inDatabase;
            if (this.mConn != null)
            {
                Close();
                return Open();
            }
            return true;
        }
        
        
        public override void SetConnectionTimeout(int inSeconds)
        {
            // NOP
        }
        
        public override System.Data.Common.DbDataAdapter GetDataAdapter(System.Data.Common.DbCommand inCmd)
        {
            return new SQLiteDataAdapter((SQLiteCommand)inCmd);
        }
        
        public override long LastID(System.Data.Common.DbCommand inCmd)
        {
            // The command is ignored: the rowid comes from the connection, so it reflects the last
            // insert by any command on it. Needs an open connection.
            return this.mConn.LastInsertRowId;
        }
        
        public override void AddInputParameter(string inName, object inValue, System.Data.Common.DbCommand inCmd)
        {
            SQLiteParameter param = new SQLiteParameter(inName, inValue);
            param.Direction = System.Data.ParameterDirection.Input;
            inCmd.Parameters.Add(param);
        }
    }
}
