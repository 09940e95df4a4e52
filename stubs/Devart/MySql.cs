// Stand-in for Devart dotConnect for MySQL (namespace Devart.Data.MySql), a paid ADO.NET provider
// that no registry serves. Only the members HQ calls (src/Connection_MySQL.cs, src/Query.cs); each
// hands on to the served MySqlConnector, which talks to MySQL/MariaDB. Values come back as the code
// casts them: TINYINT is not read as bool, CHAR(36) is not read as Guid. Connection-string keys that
// MySqlConnector does not know (Devart's "License Key") are ignored. The Async methods of
// connection and command complete before they return, as those of the ADO.NET base classes do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Inner = MySqlConnector;

namespace Devart.Data.MySql
{
    /// <summary>
    /// Wraps MySqlConnector objects one for one. MySqlConnection keeps its settings in a
    /// MySqlConnector connection-string builder and copies them to the inner connection only in
    /// Open, so Host, Port, Unicode or ConnectionTimeout set while open take effect on the next
    /// Open. MySqlCommand holds its own parameter list and hands connection, transaction and
    /// parameters to its inner command on every Prepare or Execute. It then runs the call through
    /// the connection's Run, which raises the connection's Error event and rethrows each
    /// MySqlConnector.MySqlException as this namespace's MySqlException. Readers come back wrapped
    /// in WideningReader.
    /// </summary>
    public enum MySqlProtocol
    {
        Tcp,
        Ssl,
    }

    /// <summary>
    /// SSL with the server's defaults.
    /// </summary>
    public class SslOptions
    {
    }

    public delegate void MySqlErrorEventHandler(object sender, MySqlErrorEventArgs e);

    public class MySqlErrorEventArgs : EventArgs
    {
        public MySqlErrorEventArgs(MySqlException inError)
        {
            Error = inError;
        }

        public MySqlException Error { get; private set; }
    }

    public delegate void MySqlInfoMessageEventHandler(object sender, MySqlInfoMessageEventArgs e);

    public class MySqlInfoMessageEventArgs : EventArgs
    {
        public MySqlInfoMessageEventArgs(string inMessage)
        {
            Message = inMessage;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// An error from the server or the connection; ErrorCode is the MySQL error number.
    /// </summary>
    public class MySqlException : DbException
    {
        private int mCode;

        public MySqlException(Inner.MySqlException inInner)
            : base(inInner.Message, inInner)
        {
            mCode = (int)inInner.ErrorCode;
        }

        public override int ErrorCode
        {
            get { return mCode; }
        }
    }

    public class MySqlConnection : Devart.Common.DbConnectionBase
    {
        private Inner.MySqlConnection mInner = new Inner.MySqlConnection();
        private Inner.MySqlConnectionStringBuilder mBuilder = new Inner.MySqlConnectionStringBuilder
        {
            TreatTinyAsBoolean = false,
            GuidFormat = Inner.MySqlGuidFormat.None,
            ConvertZeroDateTime = true,
            SslMode = Inner.MySqlSslMode.None,
            // A name the SQL uses but the code never binds reaches the server as a user variable
            // (NULL), as with the provider; MySqlConnector would refuse the statement.
            AllowUserVariables = true,
        };

        public event MySqlErrorEventHandler Error;
        public event MySqlInfoMessageEventHandler InfoMessage;
        public event Devart.Common.ConnectionLostEventHandler ConnectionLost;

        public MySqlConnection()
        {
            mInner.InfoMessage += (s, e) =>
            {
                foreach (var err in e.Errors)
                {
                    InfoMessage?.Invoke(this, new MySqlInfoMessageEventArgs(err.Message));
                }
            };
            mInner.StateChange += (s, e) =>
            {
                if (e.OriginalState == ConnectionState.Open && e.CurrentState == ConnectionState.Broken)
                {
                    ConnectionLost?.Invoke(this, new Devart.Common.ConnectionLostEventArgs());
                }
            };
        }

        public MySqlConnection(string inConnectionString)
            : this()
        {
            ConnectionString = inConnectionString;
        }

        internal Inner.MySqlConnection InnerConnection
        {
            get { return mInner; }
        }

        public override string ConnectionString
        {
            get { return mBuilder.ConnectionString; }
            set
            {
                DbConnectionStringBuilder given = new DbConnectionStringBuilder { ConnectionString = value ?? "" };
                foreach (string key in given.Keys)
                {
                    if (mBuilder.ContainsKey(key))
                    {
                        mBuilder[key] = given[key];
                    }
                }
            }
        }

        public string Host
        {
            get { return mBuilder.Server; }
            set { mBuilder.Server = value; }
        }

        public int Port
        {
            get { return (int)mBuilder.Port; }
            set { mBuilder.Port = (uint)value; }
        }

        public string UserId
        {
            get { return mBuilder.UserID; }
            set { mBuilder.UserID = value; }
        }

        public string Password
        {
            get { return mBuilder.Password; }
            set { mBuilder.Password = value; }
        }

        /// <summary>
        /// Setting it on an open connection changes the session's database.
        /// </summary>
        public new string Database
        {
            get { return GetDatabase(); }
            set
            {
                mBuilder.Database = value ?? "";
                if (mInner.State == ConnectionState.Open && !string.IsNullOrEmpty(value))
                {
                    Run(() => mInner.ChangeDatabase(value));
                }
            }
        }

        /// <summary>
        /// Seconds to wait for a connection; takes effect on the next Open.
        /// </summary>
        public new int ConnectionTimeout
        {
            get { return GetConnectionTimeout(); }
            set { mBuilder.ConnectionTimeout = (uint)value; }
        }

        public bool Unicode
        {
            get { return mBuilder.CharacterSet == "utf8mb4"; }
            set { mBuilder.CharacterSet = value ? "utf8mb4" : ""; }
        }

        public MySqlProtocol Protocol
        {
            get { return mBuilder.SslMode == Inner.MySqlSslMode.None ? MySqlProtocol.Tcp : MySqlProtocol.Ssl; }
            set { mBuilder.SslMode = value == MySqlProtocol.Ssl ? Inner.MySqlSslMode.Required : Inner.MySqlSslMode.None; }
        }

        /// <summary>
        /// Nothing reads this property, so options set here never reach MySqlConnector; SSL is only
        /// switched on or off through Protocol, whereas the provider takes its certificate and key
        /// files from these options.
        /// </summary>
        public SslOptions SslOptions { get; set; }

        protected override string GetDatabase()
        {
            return mInner.State == ConnectionState.Open ? mInner.Database : mBuilder.Database;
        }

        protected override int GetConnectionTimeout()
        {
            return (int)mBuilder.ConnectionTimeout;
        }

        public override string DataSource
        {
            get { return mBuilder.Server; }
        }

        public override string ServerVersion
        {
            get { return mInner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return mInner.State; }
        }

        public override void Open()
        {
            if (mInner.State != ConnectionState.Closed)
            {
                return;
            }
            mInner.ConnectionString = mBuilder.ConnectionString;
            Run(() => mInner.Open());
        }

        /// <summary>
        /// Starts opening in the background.
        /// </summary>
        public IAsyncResult BeginOpen(AsyncCallback inCallback, object inState)
        {
            Task task = Task.Run(() => Open());
            if (inCallback != null)
            {
                task.ContinueWith(t => inCallback(t));
            }
            return task;
        }

        public override void Close()
        {
            mInner.Close();
        }

        protected override void Dispose(bool inDisposing)
        {
            if (inDisposing)
            {
                mInner.Dispose();
            }
            base.Dispose(inDisposing);
        }

        public bool Ping()
        {
            return mInner.State == ConnectionState.Open && mInner.Ping();
        }

        /// <summary>
        /// Ends inConn's session on the server (from a separate session) and drops it from the
        /// pool.
        /// </summary>
        public void Kill(MySqlConnection inConn)
        {
            if (inConn == null || inConn.mInner.State != ConnectionState.Open)
            {
                return;
            }
            int thread = inConn.mInner.ServerThread;
            var builder = new Inner.MySqlConnectionStringBuilder(inConn.mBuilder.ConnectionString) { Pooling = false };
            using (var killer = new Inner.MySqlConnection(builder.ConnectionString))
            {
                Run(() =>
                {
                    killer.Open();
                    using (var cmd = new Inner.MySqlCommand("KILL CONNECTION " + thread, killer))
                    {
                        cmd.ExecuteNonQuery();
                    }
                });
            }
            Inner.MySqlConnection.ClearPool(inConn.mInner);
            inConn.mInner.Close();
        }

        public static void ClearAllPools()
        {
            Inner.MySqlConnection.ClearAllPools();
        }

        public override void ChangeDatabase(string inDatabase)
        {
            Database = inDatabase;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel inLevel)
        {
            return Run(() => mInner.BeginTransaction(inLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new MySqlCommand(null, this);
        }

        internal void Run(Action inAction)
        {
            Run(() => { inAction(); return 0; });
        }

        /// <summary>
        /// Runs a MySqlConnector call, turning its errors into this provider's MySqlException.
        /// </summary>
        internal T Run<T>(Func<T> inAction)
        {
            try
            {
                return inAction();
            }
            catch (Inner.MySqlException e)
            {
                throw Wrap(e);
            }
        }

        internal MySqlException Wrap(Inner.MySqlException inError)
        {
            MySqlException ex = new MySqlException(inError);
            Error?.Invoke(this, new MySqlErrorEventArgs(ex));
            return ex;
        }
    }

    public class MySqlCommand : DbCommand
    {
        private Inner.MySqlCommand mInner = new Inner.MySqlCommand();
        private MySqlConnection mConnection;
        private MySqlParameterCollection mParameters = new MySqlParameterCollection();
        private DbTransaction mTransaction;

        public MySqlCommand()
        {
        }

        public MySqlCommand(string inText, MySqlConnection inConnection)
        {
            CommandText = inText;
            mConnection = inConnection;
        }

        /// <summary>
        /// The AUTO_INCREMENT value made by the last INSERT this command ran.
        /// </summary>
        public long InsertId
        {
            get { return mInner.LastInsertedId; }
        }

        public override string CommandText
        {
            get { return mInner.CommandText; }
            set { mInner.CommandText = value; }
        }

        public override int CommandTimeout
        {
            get { return mInner.CommandTimeout; }
            set { mInner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return mInner.CommandType; }
            set { mInner.CommandType = value; }
        }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return mInner.UpdatedRowSource; }
            set { mInner.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return mConnection; }
            set { mConnection = (MySqlConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return mParameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return mTransaction; }
            set { mTransaction = value; }
        }

        public override void Cancel()
        {
            mInner.Cancel();
        }

        public override void Prepare()
        {
            Bind();
            mConnection.Run(() => mInner.Prepare());
        }

        protected override DbParameter CreateDbParameter()
        {
            return new MySqlParameter();
        }

        public override int ExecuteNonQuery()
        {
            Bind();
            return mConnection.Run(() => mInner.ExecuteNonQuery());
        }

        public override object ExecuteScalar()
        {
            Bind();
            return mConnection.Run(() => mInner.ExecuteScalar());
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior inBehavior)
        {
            Bind();
            return mConnection.Run(() => new WideningReader(mInner.ExecuteReader(inBehavior)));
        }

        /// <summary>
        /// Hands the connection, transaction and parameters to the MySqlConnector command.
        /// </summary>
        private void Bind()
        {
            mInner.Connection = mConnection == null ? null : mConnection.InnerConnection;
            mInner.Transaction = mTransaction as Inner.MySqlTransaction;
            mInner.Parameters.Clear();
            foreach (MySqlParameter p in mParameters)
            {
                // Only name, value and direction are passed on, so DbType, Size and IsNullable set
                // on a parameter have no effect here. These copies are made afresh for each run
                // and never read back, so an Output or InputOutput parameter's Value is left as it
                // was after the command runs, unlike an ADO.NET provider, which writes the
                // returned value into the caller's parameter.
                mInner.Parameters.Add(new Inner.MySqlParameter(p.ParameterName, p.Value) { Direction = p.Direction });
            }
        }
    }

    public class MySqlParameter : DbParameter
    {
        public MySqlParameter()
        {
        }

        public MySqlParameter(string inName, object inValue)
        {
            ParameterName = inName;
            Value = inValue;
        }

        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.Object;
        }
    }

    /// <summary>
    /// The parameters of a MySqlCommand, looked up by name with or without the '@'.
    /// </summary>
    internal class MySqlParameterCollection : DbParameterCollection
    {
        private List<MySqlParameter> mList = new List<MySqlParameter>();

        public override int Count
        {
            get { return mList.Count; }
        }

        public override object SyncRoot
        {
            get { return ((ICollection)mList).SyncRoot; }
        }

        public override int Add(object inValue)
        {
            mList.Add((MySqlParameter)inValue);
            return mList.Count - 1;
        }

        public override void AddRange(Array inValues)
        {
            foreach (object v in inValues)
            {
                Add(v);
            }
        }

        public override void Clear()
        {
            mList.Clear();
        }

        public override bool Contains(object inValue)
        {
            return mList.Contains(inValue as MySqlParameter);
        }

        public override bool Contains(string inName)
        {
            return IndexOf(inName) >= 0;
        }

        public override void CopyTo(Array inArray, int inIndex)
        {
            ((ICollection)mList).CopyTo(inArray, inIndex);
        }

        public override IEnumerator GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        public override int IndexOf(object inValue)
        {
            return mList.IndexOf(inValue as MySqlParameter);
        }

        public override int IndexOf(string inName)
        {
            string name = (inName ?? "").TrimStart('@', '?');
            return mList.FindIndex(p => string.Equals((p.ParameterName ?? "").TrimStart('@', '?'), name, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int inIndex, object inValue)
        {
            mList.Insert(inIndex, (MySqlParameter)inValue);
        }

        public override void Remove(object inValue)
        {
            mList.Remove(inValue as MySqlParameter);
        }

        public override void RemoveAt(int inIndex)
        {
            mList.RemoveAt(inIndex);
        }

        public override void RemoveAt(string inName)
        {
            mList.RemoveAt(IndexOf(inName));
        }

        protected override DbParameter GetParameter(int inIndex)
        {
            return mList[inIndex];
        }

        protected override DbParameter GetParameter(string inName)
        {
            int i = IndexOf(inName);
            return i < 0 ? null : mList[i];
        }

        protected override void SetParameter(int inIndex, DbParameter inValue)
        {
            mList[inIndex] = (MySqlParameter)inValue;
        }

        protected override void SetParameter(string inName, DbParameter inValue)
        {
            mList[IndexOf(inName)] = (MySqlParameter)inValue;
        }
    }

    /// <summary>
    /// The reader of a command. MySQL reports a computed integer (a literal such as 0 AS DocCount,
    /// a sub-select's count) as BIGINT and the provider reads it as Int64, as the code casts it;
    /// MariaDB reports such a column as INT, so a column of no table that comes as Int32 is read
    /// as Int64 here. Everything else passes through.
    /// </summary>
    internal class WideningReader : DbDataReader
    {
        private readonly Inner.MySqlDataReader mInner;
        private bool[] mWiden;

        public WideningReader(Inner.MySqlDataReader inInner)
        {
            mInner = inInner;
            FindWidened();
        }

        private void FindWidened()
        {
            mWiden = new bool[mInner.FieldCount];
            if (mInner.FieldCount == 0)
            {
                return;
            }
            var columns = mInner.GetColumnSchema();
            for (int i = 0; i < columns.Count; i++)
            {
                mWiden[i] = columns[i].DataType == typeof(int) && string.IsNullOrEmpty(columns[i].BaseTableName);
            }
        }

        public override object this[int inOrdinal] { get { return GetValue(inOrdinal); } }
        public override object this[string inName] { get { return GetValue(GetOrdinal(inName)); } }
        public override int Depth { get { return mInner.Depth; } }
        public override int FieldCount { get { return mInner.FieldCount; } }
        public override bool HasRows { get { return mInner.HasRows; } }
        public override bool IsClosed { get { return mInner.IsClosed; } }
        public override int RecordsAffected { get { return mInner.RecordsAffected; } }

        public override bool Read() { return mInner.Read(); }
        public override void Close() { mInner.Close(); }
        public override DataTable GetSchemaTable() { return mInner.GetSchemaTable(); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this, true); }

        public override bool NextResult()
        {
            bool more = mInner.NextResult();
            FindWidened();
            return more;
        }

        public override Type GetFieldType(int inOrdinal) { return mWiden[inOrdinal] ? typeof(long) : mInner.GetFieldType(inOrdinal); }
        public override string GetDataTypeName(int inOrdinal) { return mWiden[inOrdinal] ? "BIGINT" : mInner.GetDataTypeName(inOrdinal); }
        public override object GetValue(int inOrdinal)
        {
            object value = mInner.GetValue(inOrdinal);
            return mWiden[inOrdinal] && value is int ? (object)(long)(int)value : value;
        }

        public override int GetValues(object[] inValues)
        {
            int count = Math.Min(inValues.Length, FieldCount);
            for (int i = 0; i < count; i++)
            {
                inValues[i] = GetValue(i);
            }
            return count;
        }

        public override string GetName(int inOrdinal) { return mInner.GetName(inOrdinal); }
        public override int GetOrdinal(string inName) { return mInner.GetOrdinal(inName); }
        public override bool IsDBNull(int inOrdinal) { return mInner.IsDBNull(inOrdinal); }
        public override bool GetBoolean(int inOrdinal) { return mInner.GetBoolean(inOrdinal); }
        public override byte GetByte(int inOrdinal) { return mInner.GetByte(inOrdinal); }
        public override long GetBytes(int inOrdinal, long inOffset, byte[] inBuffer, int inBufferOffset, int inLength) { return mInner.GetBytes(inOrdinal, inOffset, inBuffer, inBufferOffset, inLength); }
        public override char GetChar(int inOrdinal) { return mInner.GetChar(inOrdinal); }
        public override long GetChars(int inOrdinal, long inOffset, char[] inBuffer, int inBufferOffset, int inLength) { return mInner.GetChars(inOrdinal, inOffset, inBuffer, inBufferOffset, inLength); }
        public override DateTime GetDateTime(int inOrdinal) { return mInner.GetDateTime(inOrdinal); }
        public override decimal GetDecimal(int inOrdinal) { return mInner.GetDecimal(inOrdinal); }
        public override double GetDouble(int inOrdinal) { return mInner.GetDouble(inOrdinal); }
        public override float GetFloat(int inOrdinal) { return mInner.GetFloat(inOrdinal); }
        public override Guid GetGuid(int inOrdinal) { return mInner.GetGuid(inOrdinal); }
        public override short GetInt16(int inOrdinal) { return mInner.GetInt16(inOrdinal); }
        public override int GetInt32(int inOrdinal) { return mInner.GetInt32(inOrdinal); }
        public override long GetInt64(int inOrdinal) { return mInner.GetInt64(inOrdinal); }
        public override string GetString(int inOrdinal) { return mInner.GetString(inOrdinal); }

        protected override void Dispose(bool inDisposing)
        {
            if (inDisposing)
            {
                mInner.Dispose();
            }
            base.Dispose(inDisposing);
        }
    }


    public class MySqlDataAdapter : DbDataAdapter
    {
        public MySqlDataAdapter(MySqlCommand inSelectCommand)
        {
            SelectCommand = inSelectCommand;
        }
    }
}
