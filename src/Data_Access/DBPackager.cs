/*
 * Copies tables and records from the main database into a standalone SQLite file, and later writes
 * edits made in that file back to the main database. CreateTable builds each file table with
 * bookkeeping columns plus a copy of the main table's column definitions. The CopyTable and
 * CopyRecord overloads then pull rows across through CopyRecords. ImportChanges works in the other
 * direction: it updates main records whose PK_Modified differs and inserts rows flagged
 * PK_NewRecord, which yields new keys. It can rewrite foreign-key fields to those new keys and
 * then write the keys back into the file.
 */
namespace HQ.Data_Access;

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

class DBPackager
{
    /// <summary>
    /// Names a foreign-key column whose local key values should be replaced by the new remote keys
    /// listed in Records during ImportChanges.
    /// </summary>
    public class FieldMap
    {
        public string FieldName {get;set;}
        public List<RecordMap> Records {get;set;}
        /// <summary>
        /// When set, ImportChanges replaces Records with the mapping list it is building for the
        /// same table. New rows can then point at other new rows that were inserted earlier in the
        /// same pass.
        /// </summary>
        public bool SelfRefencing {get;set;}
    }
    /// <summary>
    /// Pairs a file-side key with the key the main database assigned on insert. LocalData holds the
    /// file row only until the local write-back finishes.
    /// </summary>
    public class RecordMap
    {
        public PrimaryKey LocalKey {get;set;}
        public PrimaryKey NewRemoteKey {get;set;}
        public bool HasRemappedFields {get;set;}
        public DataRow LocalData {get;set;}
    }

    /// <summary>
    /// The main database, which is the source for copies and the target of ImportChanges.
    /// </summary>
    private ConnMgr mConnMgr;
    /// <summary>
    /// The SQLite file, which is the target for copies and the source of ImportChanges.
    /// </summary>
    private ConnMgr mFileConnMgr;
    public DBPackager(ConnMgr inConnMgr, string inPath, bool inCreate)
    {
        mConnMgr = inConnMgr;
        mFileConnMgr = new ConnMgr(Connection.EConnProtocol.eSQLLite);
        mFileConnMgr.Database = inPath;
        if (inCreate)
        {
            // Creating deletes any existing file at the path first, so every table and record
            // previously in it is lost.
            CreateDatabase(inPath);
        }
    }

    public ConnMgr FileConnMgr
    {
        get { return mFileConnMgr; }
    }

    public void SaveFileToDocuments(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inDescr, PrimaryKey inDocType)
    {
        Documents.SaveDocument(mConnMgr, mFileConnMgr.Database, inDescr, inDocType, inOwner, inOwnerKey, PrimaryKey.EOwner.eUnknown, null);
    }

    private void CreateDatabase(string inPath)
    {
        var fileInfo = new System.IO.FileInfo(inPath);
        if (fileInfo.Exists)
        {
            fileInfo.Delete();
        }

        var conn = (Connection_SQLite)mFileConnMgr.Connect(true);
        conn.OpenNewDatabase();
        conn.Close();
    }

    public void CreateTable(string inTable, bool inCopySchema)
    {
        // Every file table starts with these four columns. PK_NewRecord defaults to 1, so any row
        // inserted without setting it is treated as new by ImportChanges.
        string sql = string.Format("CREATE TABLE {0} (PK_Index INTEGER PRIMARY KEY AUTOINCREMENT, PK_Modified DATETIME DEFAULT CURRENT_TIMESTAMP, PK_User INTEGER, PK_NewRecord INTEGER DEFAULT 1)", inTable);

        var nq = new NonQuery(mFileConnMgr, sql);
        nq.Run();
        nq.Close();

        if (inCopySchema)
            CopySchema(inTable);
    }

    /// <summary>
    /// Builds the table with the full copied schema, then copies the rows whose inKeyField equals
    /// the key.
    /// </summary>
    public void CreateTable(string inTable, PrimaryKey inRecordToCopy, string inKeyField = "PK_Index")
    {
        CreateTable(inTable, true);
        CopyRecord(inTable, inRecordToCopy, inKeyField);
    }

    public void CreateTable(string inTable, PrimaryKey inKey1, string inField1, Object inKey2, string inField2 )
    {
        CreateTable(inTable, true);
        CopyRecord(inTable, inKey1, inField1, inKey2, inField2);
    }

    /// <summary>
    /// Copies only the named columns into the new table, without copying any rows.
    /// </summary>
    public void CreateTable(string inTable, string[] inFieldsToCopySchema)
    {
        CreateTable(inTable, false);
        CopySchema(inTable, inFieldsToCopySchema);
    }

    public void AddField(string inTable, string inField, string inType)
    {
        // The word "unsigned" is removed from the type text taken from the main database. For
        // example, "int(11) unsigned" becomes "int(11) " before the ALTER runs.
        inType = inType.Replace("unsigned", "");

        var sql = string.Format("ALTER TABLE {0} ADD `{1}` {2}", inTable, inField, inType);
        var nq = new NonQuery(mFileConnMgr, sql);
        nq.Run();
        nq.Close();
    }

    protected void CopySchema(string inTable, string[] inFields = null)
    {
        // Reads the Field, Type, Null and Default columns that SHOW COLUMNS returns from the main
        // database.
        var sql = "SHOW COLUMNS FROM " + inTable;
        var q = new Query(mConnMgr, sql, "tables");
        DataTable dt = q.Run();
        q.Close();

        foreach (DataRow row in dt.Rows)
        {
            var field = row["Field"] as string;
            // Skip the primary key fields as they are automatica added already
            if (field.StartsWith("PK_"))
                continue;

            var type = row["Type"] as string;
            bool notNull = string.Compare(row["Null"] as string, "NO", true) == 0;
            if (notNull == true)
            {
                type = string.Format("{0} NOT NULL", type);
            }
            if (!row.IsNull("Default"))
            {
                // Example: Type "varchar(10)", Null "NO" and Default "x" give "varchar(10) NOT
                // NULL DEFAULT 'x'". A NOT NULL column with no default gets DEFAULT '' instead.
                type = string.Format("{0} DEFAULT '{1}'", type, row["Default"]);
            }
            else if (notNull == true)
            {
                // If there is no default and it is not null... setup an empty default
                type = string.Format("{0} DEFAULT ''", type);
            }

            // The filter uses an exact, case-sensitive name comparison, and columns not listed are
            // skipped.
            if (inFields != null)
            {
                bool gotit = false;
                foreach (var item in inFields)
                {
                    if (field.CompareTo(item) == 0)
                    {
                        gotit = true;
                        break;
                    }
                }
                if (gotit == false)
                    continue;
            }

            AddField(inTable, field, type);
        }
    }

    /// <summary>
    /// With inLargeData, only the keys are read up front and each row is fetched and copied
    /// separately. This avoids loading the whole table in a single result.
    /// </summary>
    public void CopyTable(string inTable, bool inLargeData=false)
    {
        if (inLargeData == true)
        {
            var sql = "SELECT PK_Index FROM " + inTable;
            var q = new Query(mConnMgr, sql, inTable);
            DataTable dt = q.Run();
            q.Close();

            foreach (DataRow row in dt.Rows)
                CopyRecord(inTable, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), "PK_Index");
        }
        else
        {
            var sql = "SELECT * FROM " + inTable;
            var q = new Query(mConnMgr, sql, inTable);
            DataTable dt = q.Run();
            q.Close();

            CopyRecords(dt, inTable);
        }
    }

    public void CopyRecord(string inTable, PrimaryKey inKey, string inKeyField = "PK_Index")
    {
        string sql = null;
        // A null key is matched with IS NULL, because an SQL "= NULL" comparison never matches.
        if (inKey != null)
            sql = string.Format("SELECT * FROM {0} WHERE {1}=@KeyField", inTable, inKeyField);
        else
            sql = string.Format("SELECT * FROM {0} WHERE {1} IS NULL", inTable, inKeyField);

        var q = new Query(mConnMgr, sql, inTable);
        if (inKey != null)
            q.AddInputParameter("@KeyField", inKey);
        DataTable dt = q.Run();
        q.Close();

        CopyRecords(dt, inTable);
    }

    public void CopyRecord(string inTable, PrimaryKey inKey1, string inField1, Object inKey2, string inField2)
    {
        string sql = null;
        // Each key is matched with IS NULL when it is null and bound as a parameter otherwise,
        // which gives four possible WHERE forms.
        if ((inKey1 != null) && (inKey2 != null)) // Both good --> set to both
            sql = string.Format("SELECT * FROM {0} WHERE {1}=@KeyField1 AND {2}=@KeyField2", inTable, inField1, inField2);
        else if ((inKey1 == null) && (inKey2 == null)) // Both NULL --> Set as both NULL
            sql = string.Format("SELECT * FROM {0} WHERE {1} IS NULL AND {2} IS NULL", inTable, inField1, inField2);
        else if (inKey1 == null)
            sql = string.Format("SELECT * FROM {0} WHERE {1} IS NULL AND {2}=@KeyField2", inTable, inField1, inField2);
        else
            sql = string.Format("SELECT * FROM {0} WHERE {1}=@KeyField1 AND {2} IS NULL", inTable, inField1, inField2);

        var q = new Query(mConnMgr, sql, inTable);
        if (inKey1 != null)
            q.AddInputParameter("@KeyField1", inKey1);
        if (inKey2 != null)
            q.AddInputParameter("@KeyField2", inKey2);
        DataTable dt = q.Run();
        q.Close();

        CopyRecords(dt, inTable);
    }

    /// <summary>
    /// For the first row it writes one column at a time. The first column is inserted, which
    /// produces a key, and each later column is UPDATEd onto that key. Only the columns that
    /// succeed are recorded. Every later row is then inserted in one statement built from that
    /// recorded column list, so columns that failed on the first row never reach the file.
    /// </summary>
    private void CopyRecords(DataTable dt, string inTable)
    {
        if (dt.Rows.Count == 0)
            return;

        string sql = null;
        // "{0}" is filled with one column name per step, and that column's value always binds to
        // @ParmName.
        string sqlInsert = string.Format("INSERT {0} SET {1}", inTable, "`{0}`=@ParmName");
        string sqlUpdate = string.Format("UPDATE {0} SET {1} WHERE PK_Index=@PK_Index", inTable, "`{0}`=@ParmName");

        var nq = new NonQuery(mFileConnMgr, false);

        int index = 0;
        List<string> columns = (dt.Rows.Count == 0) ? null : new List<string>(dt.Columns.Count);
        foreach (DataRow row in dt.Rows)
        {
            PrimaryKey key = null;

            // After the first addition, use the column list to make all new additions
            if (index > 0)
            {
                // The column list is fixed by now, so the multi-column INSERT is built once and
                // reused for every remaining row.
                if (sql == null)
                {
                    bool first = true;
                    var sb = new StringBuilder();
                    foreach (var item in columns)
                    {
                        if (first == true)
                            first = false;
                        else
                            sb.Append(",");
                        
                        sb.AppendFormat("`{0}`=@{0}", item);
                    }

                    sql = string.Format("INSERT INTO {0} SET {1}", inTable, sb.ToString());
                }

                nq.Reset(sql);
                foreach (var item in columns)
                    nq.AddInputParameter("@" + item, row[item]);

                try
                {
                    // A failed row is skipped silently, and the rows after it are still copied.
                    key = nq.Run(key);
                }
                catch { }
            }
            else // First time through it updates the column listing as an extract at the same time
            {
                foreach (DataColumn col in dt.Columns)
                {
                    // key is still null for the first column, so that column is inserted. Once Run
                    // returns a key, each following column is UPDATEd onto the same row.
                    sql = string.Format((key == null) ? sqlInsert : sqlUpdate, col.ColumnName);

                    nq.Reset(sql);
                    if (key != null)
                        key.AddWhereParms(nq);
                    nq.AddInputParameter("@ParmName", row[col.ColumnName]);

                    bool haltMe = false;
                    try
                    {
                        key = nq.Run(key);
                        if (columns != null)
                            columns.Add(col.ColumnName);
                    }
                    catch 
                    {
                        // A failure on PK_Index is tolerated and the remaining columns carry on. A
                        // failure on any other column ends the first row, and no later column
                        // joins the list.
                        if (col.ColumnName.CompareTo("PK_Index") != 0)
                        {
                            haltMe = true;
                        }
                    }

                    // Clearing sql ensures that, once this loop ends, the index > 0 branch builds
                    // its INSERT from the column list.
                    sql = null;
                    if (haltMe == true)
                    {
                        break;
                    }

                }
            }
            index++;
        }

        nq.Close();
    }

    /// <summary>
    /// Runs in three stages: push changed existing rows, insert new rows, then rewrite the new
    /// rows' file keys. It returns one RecordMap per new row, in the order of the local rows.
    /// </summary>
    public List<RecordMap> ImportChanges(string inTable, List<FieldMap> inFields=null, bool inUpdateLocalDB=true)
    {
        // Self-referencing FieldMaps share this list, so a new row can be remapped only to new
        // rows inserted before it in this pass.
        var mapping = new List<RecordMap>();

        if (inFields != null) // Kind of hacky, but use this RecordMap list in the SQL remapping request
            foreach (var item in inFields)
                if (item.SelfRefencing == true)
                    item.Records = mapping;

        string sqlLocalData = string.Format("SELECT PK_Index, PK_Modified, PK_NewRecord FROM {0}", inTable);

        // Get local keys to be updated where local is newer or deleted
        var q = new Query(mFileConnMgr, sqlLocalData, inTable);
        DataTable dtLocal = q.Run();
        q.Close();

        if (dtLocal.Rows.Count == 0)
            return mapping;

        // Fetches the main database's modification times for just the keys present in the file.
        string sqlRemoteData = string.Format("SELECT PK_Index, PK_Modified FROM {0} WHERE PK_Index IN {1}", inTable, PrimaryKey.BuildList("PK_Index", dtLocal));

        var q2 = new Query(mConnMgr, sqlRemoteData, inTable);
        DataTable dtRemote = q2.Run();
        q2.Close();

        string sqlLocalRecordAll = string.Format("SELECT * FROM {0} WHERE PK_Index=@PK_Index", inTable);
        string sqlUpdateRemote = string.Format("UPDATE {0} SET {1} WHERE PK_Index=@PK_Index", inTable, "{0}");
        // The "{0}" placeholder takes extra ",`col`=@col" assignments for remapped foreign keys.
        // Resetting PK_NewRecord to 0 makes the row count as existing on the next import.
        string sqlUpdateLocal = string.Format("UPDATE {0} SET PK_Index=@PK_Index, PK_NewRecord=0 {1} WHERE PK_Index=@LocalKey", inTable, "{0}"); // PK_NewRecord to reset local change values

        string[] paramNames = null;

        // First update all existing remote records whose modification time differs from the local one
        var fq = new Query(mFileConnMgr, sqlLocalRecordAll, inTable);
        var fnq = new NonQuery(mConnMgr, sqlUpdateRemote);
        foreach (DataRow localRow in dtLocal.Rows)
        {
            // New rows are handled by the insert stage below.
            if (Query.ExtractBool(localRow, "PK_NewRecord", false) == true)
                continue;

            var localKey = new PrimaryKey(localRow, PrimaryKey.EOwner.eUnknown);
            DataRow remoteRow = null;
            foreach (DataRow row in dtRemote.Rows)
            {
                if (localKey == (long)row["PK_Index"])
                {
                    remoteRow = row;
                    break;
                }
            }
            // Existing file rows that have no matching main row are skipped rather than recreated.
            if (remoteRow == null)
                continue;

            DateTime localModified = (DateTime)localRow["PK_Modified"];
            DateTime remoteModified = (DateTime)remoteRow["PK_Modified"];

            // Any difference in the times pushes the whole file row to the main database, even
            // when the main copy is the newer one.
            if (localModified == remoteModified) // No need to update as times are identical
                continue;

            fq.Reset(sqlLocalRecordAll);
            fq.AddInputParameter("@PK_Index", localKey);
            DataTable dt = fq.Run();
            if (dt.Rows.Count != 1)
                continue;

            DataRow localData = dt.Rows[0];


            // The SET list is built once from the first changed row. PK_Index stays in it and
            // shares the @PK_Index parameter with the WHERE clause, so the key is set to its own
            // value.
            if (paramNames == null)
                paramNames = BuildColumnList(dt, ref sqlUpdateRemote, false);

            fnq.Reset(sqlUpdateRemote);
            foreach (var item in paramNames)
            {
                if (item != null)
                {
                    fnq.AddInputParameter("@" + item, localData[item]);
                }
            }
            fnq.Run();
        }

        // Reset for next section
        paramNames = null;

        // Add new records
        string sqlInsert = string.Format("INSERT INTO {0} SET {1}", inTable, "{0}");
        // Inserts each new row without its PK_Index, so the main database assigns a fresh key.
        // Mapped foreign-key values are swapped before the insert.
        foreach (DataRow localRow in dtLocal.Rows)
        {
            var isNew = Query.ExtractBool(localRow, "PK_NewRecord", false);
            if (isNew == true )
            {
                var rm = new RecordMap();

                mapping.Add(rm);

                rm.LocalKey = new PrimaryKey(localRow, PrimaryKey.EOwner.eUnknown);

                fq.Reset(sqlLocalRecordAll);
                fq.AddInputParameter("@PK_Index", rm.LocalKey);
                DataTable dt = fq.Run();
                // This assumes the key read above still exists in the file, since Rows[0] must be
                // present.
                rm.LocalData = dt.Rows[0];

                if (paramNames == null)
                    paramNames = BuildColumnList(dt, ref sqlInsert, true);

                fnq.Reset(sqlInsert);

                foreach (var item in paramNames)
                {
                    if (item != null)
                    {
                        var value = rm.LocalData[item];

                        if (inFields != null)
                        {
                            foreach (var subItem in inFields)
                            {
                                // A FieldMap without records, or with an empty list, leaves the
                                // value unchanged. For self-referencing maps the list grows as
                                // this loop inserts rows.
                                if ((subItem.Records != null) && (subItem.Records.Count > 0)) // If we have mapped records to apply
                                {
                                    if (string.Compare(subItem.FieldName, item, true) == 0) // If it is the correct field name
                                    {
                                        var localKey = new PrimaryKey(rm.LocalData, item, PrimaryKey.EOwner.eUnknown);
                                        foreach (var recordItem in subItem.Records)
                                        {
                                            if (recordItem.LocalKey == localKey)
                                            {
                                                // Example: if ParentKey holds local key 7 and a
                                                // record maps 7 to new remote key 120, then 120 is
                                                // inserted.
                                                value = recordItem.NewRemoteKey.Index;
                                                rm.HasRemappedFields = true;
                                                break;
                                            }
                                        }

                                        break;
                                    }
                                }
                            }
                        }

                        fnq.AddInputParameter("@" + item, value);
                    }
                }

                // The key assigned by the main database becomes the row's new identity, and it is
                // used for remapping and for the local write-back.
                rm.NewRemoteKey = fnq.Run((PrimaryKey)null);
            }
        }

        // Apply the new records locally with the updated remote key list
        int cntr = mapping.Count - 1;
        var nqLocal = (inUpdateLocalDB==true) ? new NonQuery(mFileConnMgr) : null;
        // cntr starts at the last mapping and counts down while the rows are walked in reverse.
        // Because mappings were added in forward row order, each new row pairs with its own
        // RecordMap.
        for (int j=dtLocal.Rows.Count-1; j>=0; j--) // Going in reverse just in case the sorting is important -- keeps the mapping indexing working. Not that it would.. but just in case
        {
            if (inUpdateLocalDB == true)
            {
                if (Query.ExtractBool(dtLocal.Rows[j], "PK_NewRecord", false) == true)
                {
                    var rm = mapping[cntr--];
                    if (rm.HasRemappedFields == true)
                    {
                        var sb = new StringBuilder();
                        foreach (var item in paramNames)
                        {
                            if (item != null)
                            {
                                foreach (var subItem in inFields)
                                {
                                    if ((subItem.Records != null) && (subItem.Records.Count > 0)) // If we have mapped records to apply
                                    {
                                        if (string.Compare(subItem.FieldName, item, true) == 0) // If it is the correct field name
                                        {
                                            PrimaryKey localKey = new PrimaryKey(rm.LocalData, item, PrimaryKey.EOwner.eUnknown);
                                            foreach (var recordItem in subItem.Records)
                                            {
                                                if (recordItem.LocalKey == localKey)
                                                {
                                                    sb.AppendFormat(",`{0}`=@{0}", item);
                                                    break;
                                                }
                                            }

                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Example: one remapped ParentKey gives "UPDATE t SET PK_Index=@PK_Index,
                        // PK_NewRecord=0 ,`ParentKey`=@ParentKey WHERE PK_Index=@LocalKey".
                        sqlInsert = string.Format(sqlUpdateLocal, sb.ToString());

                        nqLocal.Reset(sqlInsert);
                        nqLocal.AddInputParameter("@LocalKey", rm.LocalKey);
                        // The file row takes the main database's key, so later syncs match it by
                        // PK_Index.
                        nqLocal.AddInputParameter("@PK_Index", rm.NewRemoteKey);

                        foreach (var item in paramNames)
                        {
                            if (item != null)
                            {
                                foreach (var subItem in inFields)
                                {
                                    if ((subItem.Records != null) && (subItem.Records.Count > 0)) // If we have mapped records to apply
                                    {
                                        if (string.Compare(subItem.FieldName, item, true) == 0) // If it is the correct field name
                                        {
                                            PrimaryKey localKey = new PrimaryKey(rm.LocalData, item, PrimaryKey.EOwner.eUnknown);
                                            foreach (var recordItem in subItem.Records)
                                            {
                                                if (recordItem.LocalKey == localKey)
                                                {
                                                    // The same matching rules as in the insert stage
                                                    // decide which columns receive a new key. This keeps
                                                    // the SET list and the parameters aligned.
                                                    nqLocal.AddInputParameter("@" + item, recordItem.NewRemoteKey);
                                                    break;
                                                }
                                            }

                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        nqLocal.Run();
                    }
                    else
                    {
                        // With no remapped fields, only the key and the PK_NewRecord flag are
                        // rewritten.
                        nqLocal.Reset(string.Format(sqlUpdateLocal, ""));
                        nqLocal.AddInputParameter("@LocalKey", rm.LocalKey);
                        nqLocal.AddInputParameter("@PK_Index", rm.NewRemoteKey);
                        nqLocal.Run();
                    }

                    // Releases the copied row, because the returned mapping only needs the keys.
                    rm.LocalData = null;
                }
            }
        }

        fq.Close();
        if (nqLocal != null)
            nqLocal.Close();
        fnq.Close();

        return mapping;
    }

    private string[] BuildColumnList(DataTable dt, ref string sql, bool inSkipPKIndex)
    {
        var names = new string[dt.Columns.Count];
        var sb = new StringBuilder();
        bool first = true;
        int pos = 0;
        foreach (DataColumn col in dt.Columns)
        {
            // The flag is cleared after the first match, so only the first column named PK_Index
            // (compared case-insensitively) is left out.
            if ((inSkipPKIndex == true) && (string.Compare(col.ColumnName, "PK_Index", true) == 0)) // First use of PK_Index, assumed to be the auto set key, not the value
            {
                inSkipPKIndex = false;
                continue;
            }
            if (string.Compare(col.ColumnName, "PK_NewRecord", true) == 0) // Do not want PK_NewRecord as it was an indicator to this record being new, not that is matters after it has been imported/synced
                continue;

            names[pos++] = col.ColumnName;
            if (first == true)
                first = false;
            else
                sb.Append(",");
            sb.AppendFormat("`{0}`=@{0}", col.ColumnName);
        }
        sql = string.Format(sql, sb.ToString());
        return names;
    }
}
