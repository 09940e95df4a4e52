/*
 * Runs a SQL command on a database connection and fills the result into a DataSet, and adds
 * helpers that pull typed values out of DataRows and do one-row lookups and updates. Each instance
 * keeps an ordered list of table names. Run fills every name into a fresh DataSet and returns its
 * first table; it retries the fill up to four times and resets the connection after a Devart
 * MySqlException. The static QuickQuery overloads build a SELECT of one field by key, run it,
 * close the query and return the first row, converted to the requested type or replaced by a
 * caller's default. QuickUpdate and Touch build and run UPDATE statements the same way.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Diagnostics;

namespace HQ
{
    public class Query : QueryBase
    {
        public enum EStatus { Good }    // status of a cached row (actions_msgcache: EmailManager writes Good and reloads Status=0)
        /// <summary>
        /// Constructors without a table name register "unknown", so mTables[0] exists for the empty
        /// DataTable that Run returns when disconnected.
        /// </summary>
        public Query(Connection inConn)
            : base(inConn)
        {
            AddTable("unknown");
        }

        public Query(Connection inConn, string inSQL, string inTable)
            : base(inConn, inSQL)
        {
            AddTable(inTable);
        }

        public Query(Connection inConn, string inSQL, string[] inTables)
            : base(inConn, inSQL)
        {
            AddTables(inTables);
        }

        public Query(ConnMgr inConnMgr, bool inRequiresWriteAccess = false)
            : base(inConnMgr, inRequiresWriteAccess)
        {
            AddTable("unknown");
        }

        public Query(ConnMgr inMgr, string inSQL, string inTable, bool inRequiresWriteAccess = false)
            : base (inMgr, inSQL, inRequiresWriteAccess)
        {
            AddTable(inTable);
        }

        public Query(ConnMgr inMgr, string inSQL, string[] inTables)
            : base (inMgr, inSQL, false)
        {
            AddTables(inTables);
        }

        protected override string VerifySQL(string inSQL)
        {
            return inSQL;
        }

        public void AddTable(string inTable)
        {
            mTables.Add(inTable);
        }

        /// <summary>
        /// Names are appended in order, and their position matters: Run hands back only Tables[0].
        /// </summary>
        public void AddTables(string[] inTables)
        {
            foreach (string t in inTables)
            {
                mTables.Add(t);
            }
        }

        public DataSet DataSet
        {
            get { return mDataSet; }
        }

        /// <summary>
        /// Looks up a table filled by the last Run or GetSchema. Before either has run, mDataSet is
        /// null and this throws NullReferenceException.
        /// </summary>
        public DataTable DataTable(string inTable)
        {
            return mDataSet.Tables[inTable];
        }

        /// <summary>
        /// The scalar must come back boxed as a long: it is unboxed to long and then narrowed to
        /// int. Any other boxed type throws InvalidCastException.
        /// </summary>
        public int ExecScalar()
        {
            return (int) (long) mCmd.ExecuteScalar();
        }

        public bool ReportAllErrors
        {
            get { return mReportAllErrors; }
            set { mReportAllErrors = value; }
        }

        public DataTable Run()
        {
            // Without a live connection nothing is queried; an empty DataTable named after the
            // first registered table is returned.
            if ((mConn == null) || !mConn.Connected)
            {
                return new DataTable(mTables[0] as string);
            }
            string firstError = null;
            DataTable resultTable = null;
            // Each try builds a new adapter and a new DataSet, so rows from a failed attempt are
            // thrown away. After four failures, the message of the first error is reported, not
            // the last.
            for (int tries = 0; tries < 4; tries++)
            {
                try
                {
                    DbDataAdapter lDataAdapter = mConn.GetDataAdapter(mCmd);
                    mDataSet = new DataSet();
                    foreach (string table in mTables)
                    {
                        lDataAdapter.Fill(mDataSet, table);
                    }
                    resultTable = mDataSet.Tables[0];
                    return resultTable;
                }
                catch (System.Exception inE)
                {
                    // With ReportAllErrors set, the first exception propagates at once with no
                    // retry.
                    if (ReportAllErrors)
                    {
                        throw;
                    }

                    if (firstError == null)
                    {
                        firstError = inE.Message;
                    }

                    // Exceptions of other types are retried without a Reset.
                    if (inE is Devart.Data.MySql.MySqlException)
                    {
                        // mysql server has gone away, connection has been reset, try again
                        Reset();
                    }
                }
            }

            if (firstError == null)
            {
                throw new System.Exception("Query::Run - Too many errors trying to reconnect to database.");
            }
            throw new System.Exception("Query::Run - " + firstError);
        }

        /// <summary>
        /// Run is wrapped in a task and started on the current TaskScheduler, after the command
        /// text is traced.
        /// </summary>
        public Task<DataTable> RunAsync()
        {
            Trace.WriteLine("Starting Async Query: " + mCmd.CommandText);
            Task<DataTable> myTask = new Task<DataTable>(() => Run());
            myTask.Start();
            return myTask;

        }

        /// <summary>
        /// Fills only column definitions, with no rows, into a new DataSet that replaces the one
        /// from any earlier Run, then returns its first table.
        /// </summary>
        public DataTable GetSchema()
        {
            DbDataAdapter lDataAdapter = mConn.GetDataAdapter(mCmd);
            mDataSet = new DataSet();
            lDataAdapter.FillSchema(mDataSet, SchemaType.Source);
            return mDataSet.Tables[0];
        }

        /// <summary>
        /// A missing column or any non-string value, DBNull included, gives "": the as cast yields
        /// null, and errors are swallowed.
        /// </summary>
        public static string ExtractString(DataRow inRow, string inField)
        {
            try
            {
                string ret = inRow[inField] as string;
                if (ret == null)
                {
                    ret = "";
                }
                return ret;
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Follows the same rules as ExtractString but returns the first character; an empty, null
        /// or missing value gives '\0'.
        /// </summary>
        public static char ExtractChar(DataRow inRow, string inField)
        {
            try
            {
                string ret = inRow[inField] as string;
                if (ret == null || ret.Length == 0)
                {
                    return '\0';
                }
                return ret[0];
            }
            catch
            {
            }
            return '\0';
        }

        /// <summary>
        /// The unboxing cast needs the value to be stored as Int64. Any other type, such as Int32,
        /// throws inside the try and gives 0, as DBNull and a missing column do.
        /// </summary>
        public static Int64 ExtractInt64(DataRow inRow, string inField)
        {
            try
            {
                if (inRow.IsNull(inField))
                {
                    return 0;
                }
                Int64 ret = (Int64) inRow[inField];
                return ret;
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Works like ExtractInt64, but the value must be stored as UInt64.
        /// </summary>
        public static UInt64 ExtractUInt64(DataRow inRow, string inField)
        {
            try
            {
                if (inRow.IsNull(inField))
                {
                    return 0;
                }
                UInt64 ret = (UInt64) inRow[inField];
                return ret;
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// outValid separates a real date from the inDefDate returned for DBNull, a non-DateTime
        /// value or a missing column.
        /// </summary>
        public static DateTime ExtractDateTime(DataRow inRow, string inField, DateTime inDefDate, out bool outValid)
        {
            try
            {
                if (!inRow.IsNull(inField) && (inRow[inField] is DateTime))
                {
                    DateTime ret = (DateTime) inRow[inField];
                    outValid = true;
                    return ret;
                }
            }
            catch
            {
            }
            outValid = false;
            return inDefDate;
        }

        /// <summary>
        /// A nonzero byte, int, long or short means true; a value of any other type leaves value at
        /// 0 and returns false. Unlike the other extractors there is no try block, so a missing
        /// column throws.
        /// </summary>
        public static bool ExtractBool(DataRow inRow, string inField, bool inValueForNull = false)
        {
            if (inRow.IsNull(inField))
            {
                return inValueForNull;
            }
            int value = 0;
            object val = inRow[inField];
            if (val is byte)
            {
                value = (byte) val;
            }
            else if (val is int)
            {
                value = (int) val;
            }
            else if (val is long)
            {
                value = (int) (long) val;
            }
            else if (val is short)
            {
                value = (short) val;
            }
            return value != 0;
        }

        /// <summary>
        /// Boxed long or int values are turned into T. Any other stored type, DBNull included,
        /// throws InvalidCastException at the int unboxing.
        /// </summary>
        public static T ExtractForEnum<T>(DataRow inRow, string inField) where T : Enum
        {
            object val = inRow[inField];
            if (val is long)
            {
                 return (T) Enum.ToObject(typeof(T), (long) val);
            }
            return (T) Enum.ToObject(typeof(T), (int) val);
        }
        public static long ExtractForEnum(DataRow inRow, string inField)
        {
            object val = inRow[inField];
            if (val is long)
            {
                return (long) val;
            }
            return (int) val;
        }

        /// <summary>
        /// If inText does not parse as an int (null, empty, non-numeric or out of range), the
        /// parameter is still added, with a null value through the PrimaryKey overload.
        /// </summary>
        public static void AddParm_Int(QueryBase inQuery, string inField, string inText)
        {
            try
            {
                inQuery.AddInputParameter(inField, int.Parse(inText));
            }
            catch
            {
                inQuery.AddInputParameter(inField, (PrimaryKey) null);
            }
        }

        /// <summary>
        /// Uses the same fallback as AddParm_Int; float.Parse reads the current culture's number
        /// format.
        /// </summary>
        public static void AddParm_Float(QueryBase inQuery, string inField, string inText)
        {
            try
            {
                inQuery.AddInputParameter(inField, float.Parse(inText));
            }
            catch
            {
                inQuery.AddInputParameter(inField, (PrimaryKey) null);
            }
        }

        /// <summary>
        /// A null key returns null without touching the database. inField and inTable go into the
        /// SQL text as given, and only the key values are bound, by AddWhereParms for the clause
        /// from PrimaryKey.WhereClause. Only the first row is returned, or null when no row
        /// matches.
        /// </summary>
        public static DataRow QuickQuery(ConnMgr inConnMgr, PrimaryKey inKey, string inTable, string inField)
        {
            if (inKey == null)
            {
                return null; // Nothing to lookup
            }
            string sql = "SELECT " + inField + " FROM " + inTable + " WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(inConnMgr, sql, inTable);
            inKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            return dt.Rows[0];
        }

        static Query CreateQueryForAsync(ConnMgr inConnMgr, string sql, string inTable)
        {
            return new Query(inConnMgr, sql, inTable);
        }

        /// <summary>
        /// The Query is constructed on a started task, and the caller blocks in Wait until it
        /// exists; only RunAsync is awaited.
        /// </summary>
        public static async Task<DataRow> QuickQueryAsync(ConnMgr inConnMgr, PrimaryKey inKey, string inTable, string inField)
        {
            if (inKey == null)
            {
                return null; // Nothing to lookup
            }
            string sql = "SELECT " + inField + " FROM " + inTable + " WHERE " + PrimaryKey.WhereClause;

            var task = new Task<Query>(() => CreateQueryForAsync(inConnMgr, sql, inTable));
            task.Start();
            task.Wait();
            Query q = task.Result;

            inKey.AddWhereParms(q);
            DataTable dt = await q.RunAsync();
            q.Close();
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            return dt.Rows[0];
        }

        public static DataRow QuickQuery(ConnMgr inConnMgr, string inKeyField, PrimaryKey inKey, string inTable, string inField)
        {
            if (inKey == null)
            {
                return null; // Nothing to lookup
            }
            string sql = "SELECT " + inField + " FROM " + inTable + " WHERE " + inKeyField + "=@Key";
            Query q = new Query(inConnMgr, sql, inTable);
            q.AddInputParameter("@Key", inKey);
            DataTable dt = q.Run();
            q.Close();
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            return dt.Rows[0];
        }

        public static async Task<DataRow> QuickQueryAsync(ConnMgr inConnMgr, string inKeyField, PrimaryKey inKey, string inTable, string inField)
        {
            if (inKey == null)
            {
                return null; // Nothing to lookup
            }
            string sql = "SELECT " + inField + " FROM " + inTable + " WHERE " + inKeyField + "=@Key";
            Query q = new Query(inConnMgr, sql, inTable);
            q.AddInputParameter("@Key", inKey);
            DataTable dt = await q.RunAsync();
            q.Close();
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            return dt.Rows[0];
        }

        /// <summary>
        /// The key is built from row[0], the first column of the select list.
        /// </summary>
        public static PrimaryKey QuickQuery(ConnMgr inConnMgr, string inKeyField, PrimaryKey inKey, string inTable, string inField, PrimaryKey inDefault)
        {
            DataRow row = QuickQuery(inConnMgr, inKeyField, inKey, inTable, inField);
            if (row == null)
            {
                return inDefault;
            }
            return new PrimaryKey(row[0]);
        }
        public static async Task<PrimaryKey> QuickQueryAsync(ConnMgr inConnMgr, string inKeyField, PrimaryKey inKey, string inTable, string inField, PrimaryKey inDefault)
        {
            DataRow row = await QuickQueryAsync(inConnMgr, inKeyField, inKey, inTable, inField);
            if (row == null)
            {
                return inDefault;
            }
            return new PrimaryKey(row[0]);
        }

        /// <summary>
        /// A missing row and a DBNull field both give inDefault.
        /// </summary>
        public static PrimaryKey QuickQuery(ConnMgr inConnMgr, PrimaryKey inKey, string inTable, string inField, PrimaryKey inDefault)
        {
            DataRow row = QuickQuery(inConnMgr, inKey, inTable, inField);
            if (row == null || row.IsNull(inField))
            {
                return inDefault;
            }
            return new PrimaryKey(row, inField);
        }
        public static async Task<PrimaryKey> QuickQueryAsync(ConnMgr inConnMgr, PrimaryKey inKey, string inTable, string inField, PrimaryKey inDefault)
        {
            DataRow row = await QuickQueryAsync(inConnMgr, inKey, inTable, inField);
            if (row == null || row.IsNull(inField))
            {
                return inDefault;
            }
            return new PrimaryKey(row, inField);
        }

        /// <summary>
        /// inDefault is used only when no row matches; a matching row whose field is DBNull or not
        /// a string gives null.
        /// </summary>
        public static string QuickQuery(ConnMgr inConnMgr, PrimaryKey inKey, string inTable, string inField, string inDefault)
        {
            DataRow row = QuickQuery(inConnMgr, inKey, inTable, inField);
            if (row == null)
            {
                return inDefault;
            }
            return row[inField] as string;
        }

        public static string QuickQuery(ConnMgr inConnMgr, string inKeyField, PrimaryKey inKey, string inTable, string inField, string inDefault)
        {
            DataRow row = QuickQuery(inConnMgr, inKeyField, inKey, inTable, inField);
            if (row == null)
            {
                return inDefault;
            }
            return row[inField] as string;
        }

        /// <summary>
        /// The field must be non-null and stored as exactly byte (int in the next overload);
        /// otherwise the unboxing cast throws InvalidCastException.
        /// </summary>
        public static byte QuickQuery(ConnMgr inConnMgr, PrimaryKey inKey, string inTable, string inField, byte inDefault)
        {
            DataRow row = QuickQuery(inConnMgr, inKey, inTable, inField);
            if (row == null)
            {
                return inDefault;
            }
            return (byte) row[inField];
        }

        public static int QuickQuery(ConnMgr inConnMgr, PrimaryKey inKey, string inTable, string inField, int inDefault)
        {
            DataRow row = QuickQuery(inConnMgr, inKey, inTable, inField);
            if (row == null)
            {
                return inDefault;
            }
            return (int) row[inField];
        }

        /// <summary>
        /// inDefault covers only a missing row; ExtractInt64 returns 0 for a DBNull field.
        /// </summary>
        public static Int64 QuickQuery(ConnMgr inConnMgr, PrimaryKey inKey, string inTable, string inField, Int64 inDefault)
        {
            DataRow row = QuickQuery(inConnMgr, inKey, inTable, inField);
            if (row == null)
            {
                return inDefault;
            }
            return ExtractInt64(row, inField);
        }

        /// <summary>
        /// ExtractBool returns false for a DBNull field, not inDefault.
        /// </summary>
        public static bool QuickQuery(ConnMgr inConnMgr, PrimaryKey inKey, string inTable, string inField, bool inDefault)
        {
            DataRow row = QuickQuery(inConnMgr, inKey, inTable, inField);
            if (row == null)
            {
                return inDefault;
            }
            return ExtractBool(row, inField);
        }

        /// <summary>
        /// Here inDefault also stands in for a DBNull or non-date field, since it is passed on to
        /// ExtractDateTime.
        /// </summary>
        public static DateTime QuickQuery(ConnMgr inConnMgr, PrimaryKey inKey, string inTable, string inField, DateTime inDefault)
        {
            DataRow row = QuickQuery(inConnMgr, inKey, inTable, inField);
            if (row == null)
            {
                return inDefault;
            }
            bool isValid = false;
            DateTime result = ExtractDateTime(row, inField, inDefault, out isValid);
            return result;
        }

        /// <summary>
        /// inKey is used without a null check. Only the key and the new value are bound as
        /// parameters; the table and field names are placed into the SQL text.
        /// </summary>
        public static void QuickUpdate(ConnMgr inConnMgr, PrimaryKey inKey, string inTable, string inField, object inValue)
        {
            string sql = "UPDATE " + inTable + " SET " + inField + "=@Field WHERE " + PrimaryKey.WhereClause;
            NonQuery q = new NonQuery(inConnMgr, sql);
            inKey.AddWhereParms(q);
            q.AddInputParameter("@Field", inValue);
            q.Run();
            q.Close();
        }

        /// <summary>
        /// Clears PK_Modified on the row whose PK_Index equals inKey.Index. The object cast picks
        /// the object overload of AddInputParameter, and the statement runs through Exec rather
        /// than Run.
        /// </summary>
        public static void Touch(ConnMgr inConnMgr, PrimaryKey inKey, string inTable)
        {
            string sql = String.Format("UPDATE {0} SET PK_Modified=NULL WHERE PK_Index=@Index", inTable);
            NonQuery q = new NonQuery(inConnMgr, sql);
            q.AddInputParameter("@Index", (object) inKey.Index);
            q.Exec();
            q.Close();
        }

        /// <summary>
        /// Replaced by each Run and GetSchema.
        /// </summary>
        protected DataSet mDataSet;
        protected bool mReportAllErrors = false;
        /// <summary>
        /// Table names as strings, in fill order; entry 0 names the returned or empty table.
        /// </summary>
        protected ArrayList mTables = new ArrayList();
    }
}
