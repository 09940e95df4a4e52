/*
 * Writes database rows to one CSV file per table and records the table name and key of every row
 * written, so the same list can drive deletion. The static helpers create an exporter per call and
 * read a root row by key, child tables by a foreign-key column, and owner-linked tables by Owner
 * and OwnerKey. PurgeEmployee chains these for an employee and each of its test series, then
 * deletes every exported row. Files are appended to, so a second export into the same folder adds
 * rows under the existing header. Binary columns go to side files, or are inlined as Base64 when
 * writing to a caller's stream.
 */
namespace HQ.DevSupport
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using HQ.App;

    public class TableExporter
    {
        private readonly ConnMgr mConnMgr;
        private string mBasePath;
        private bool mUseHeader;

        /// <summary>
        /// DoExportRow adds an entry for every row this instance writes, across all its
        /// ExportRecords calls. Rows from tables without the index column are listed with a null
        /// key.
        /// </summary>
        private List<(string Name, PrimaryKey key)> mExportedRecords;

        public static void PurgeEmployee(ConnMgr inConnMgr, string inFolderPath, PrimaryKey inEmployeeKey)
        {
            var records = ExportEmployee(inConnMgr, inFolderPath, inEmployeeKey);
            // FindAll returns a separate list, so appending test-series records to records inside
            // the loop does not disturb the iteration. Everything is exported before any delete
            // runs, so the CSV files hold every row that is removed.
            foreach (var testSeries in records.FindAll(r => r.Name == "testseries"))
            {
                var tsKey = testSeries.key;
                records.AddRange(ExportTestSeries(inConnMgr, inFolderPath, tsKey));
            }
            DeleteRecords(inConnMgr, records);
        }

        public static List<(string Name, PrimaryKey key)> ExportEmployee(ConnMgr inConnMgr, string inFolderPath, PrimaryKey inEmployeeKey)
        {
            // Children are found through FK_Employees. testseries is one of these tables, which is
            // what PurgeEmployee later scans for.
            var records = Export(inConnMgr, inFolderPath, "employees", inEmployeeKey, PrimaryKey.IndexField,
                new string[] { "empphotos", "empphotothumbs", "addresses",
                    "phonenums", "emails", "documents", "testseries" },
                "FK_Employees");
            records.AddRange(ExportLinkedTables(inConnMgr, inFolderPath, inEmployeeKey,
                new[] { "notes", "documents" }, PrimaryKey.EOwner.eEmployee));
            return records;
        }

        public static List<(string Name, PrimaryKey key)> ExportTestSeries(ConnMgr inConnMgr, string inFolderPath, PrimaryKey inTestSeriesKey)
        {
            var records = Export(inConnMgr, inFolderPath, "testseries", inTestSeriesKey, PrimaryKey.IndexField,
                new string[] { "testresults", "testresponses", "documents" },
                "FK_TestSeries");
            records.AddRange(ExportLinkedTables(inConnMgr, inFolderPath, inTestSeriesKey,
                new[] { "notes", "documents" }, PrimaryKey.EOwner.eTestSeries));
            return records;
        }

        public static List<(string Name, PrimaryKey key)> Export(ConnMgr inConnMgr, string inFolderPath, string inTable,
            PrimaryKey inKey, string inKeyField, IEnumerable<string> inLinkedTables, string inLinkField)
        {
            // If the root export fails, the method returns null and no child tables are exported;
            // the children are tried only after the root succeeds.
            var records = Export(inConnMgr, inFolderPath, inTable, inKey, inKeyField);
            if (records == null) return null;
            var linked = ExportLinkedTables(inConnMgr, inFolderPath, inKey, inLinkedTables, inLinkField);
            if (linked == null) return null;
            records.AddRange(linked);
            return records;
        }

        public static List<(string Name, PrimaryKey key)> Export(ConnMgr inConnMgr, string inFolderPath, string inTable, PrimaryKey inKey, string inKeyField)
        {
            var exporter = new TableExporter(inConnMgr);
            if (!exporter.ExportRecords(inFolderPath, inTable, inKey, inKeyField)) return null;
            return exporter.mExportedRecords;
        }

        /// <summary>
        /// A failure in one table is logged inside ExportRecords and skipped. The returned list
        /// holds whatever did export, which may be empty.
        /// </summary>
        public static List<(string Name, PrimaryKey key)> ExportLinkedTables(ConnMgr inConnMgr, string inFolderPath, PrimaryKey inKey, IEnumerable<string> inLinkedTables, string inLinkField)
        {
            var exporter = new TableExporter(inConnMgr);
            foreach (var table in inLinkedTables)
            {
                exporter.ExportRecords(inFolderPath, table, inKey, inLinkField);
            }
            return exporter.mExportedRecords;
        }

        public static List<(string Name, PrimaryKey key)> ExportLinkedTables(ConnMgr inConnMgr, string inFolderPath, PrimaryKey inKey, IEnumerable<string> inLinkedTables, PrimaryKey.EOwner inOwner)
        {
            var exporter = new TableExporter(inConnMgr);
            foreach (var table in inLinkedTables)
            {
                exporter.ExportRecords(inFolderPath, table, inOwner, inKey);
            }
            return exporter.mExportedRecords;
        }

        /// <summary>
        /// Deletes each record by its key, in list order, which is export order, so the root row is
        /// deleted before its children. A single NonQuery is reused through Reset for every
        /// statement.
        /// </summary>
        public static void DeleteRecords(ConnMgr inConnMgr, List<(string Name, PrimaryKey key)> records)
        {
            if (records == null || (records.Count == 0)) return;
            var query = new NonQuery(inConnMgr);

            foreach (var record in records)
            {
                var tableName = record.Name;
                var pk = record.key;
                var cmd = "DELETE FROM " + tableName + " WHERE " + PrimaryKey.WhereClause;
                query.Reset(cmd);
                pk.AddWhereParms(query);
                query.Run();
            }
            query.Close();
        }

        public TableExporter(ConnMgr inConnMgr)
        {
            this.mConnMgr = inConnMgr;
            this.mExportedRecords = new List<(string Name, PrimaryKey key)>();
        }

        /// <summary>
        /// Points to an Export folder on the user's desktop, creating it on first use if it is
        /// missing. Used whenever no folder is given.
        /// </summary>
        private string DefaultPath
        {
            get
            {
                var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                var path = $"{desktopPath}{Path.DirectorySeparatorChar}Export";
                var dir = new DirectoryInfo(path);
                if (!dir.Exists) dir.Create();
                return path;
            }
        }

        private StreamWriter CreateOutput(string inFolderPath, string inTable)
        {
            // The chosen folder is stored so ExportBinaryField writes its side files next to the
            // CSV.
            mBasePath = inFolderPath ?? DefaultPath;
            var filename = $"{mBasePath}{Path.DirectorySeparatorChar}{inTable}.csv";

            var fileInfo = new FileInfo(filename);
            // A header row is written only when this call creates the file. The choice between
            // CreateNew and Append comes from the same existence check.
            mUseHeader = !fileInfo.Exists;

            var fileStream = new FileStream(filename, mUseHeader ? FileMode.CreateNew : FileMode.Append);

            return new StreamWriter(fileStream);
        }

        public bool ExportRecords(string inTable, PrimaryKey inKey, string inKeyField)
        {
            return this.ExportRecords(DefaultPath, inTable, inKey, inKeyField);
        }

        public bool ExportRecords(string inTable, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            return this.ExportRecords(DefaultPath, inTable, inOwner, inOwnerKey);
        }

        public bool ExportRecords(string inFolderPath, string inTable, PrimaryKey inKey, string inKeyField)
        {
            var output = CreateOutput(inFolderPath, inTable);

            var ret = this.DoExportRecords(output, inTable, inKey, inKeyField);
            output.Close();
            return ret;
        }

        public bool ExportRecords(string inFolderPath, string inTable, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            var output = CreateOutput(inFolderPath, inTable);

            var ret = this.DoExportRecords(output, inTable, inOwner, inOwnerKey);
            output.Close();
            return ret;
        }

        /// <summary>
        /// The stream overloads leave mBasePath null, so binary data is inlined. mUseHeader keeps
        /// whatever an earlier CreateOutput on this instance set, which on a new instance means no
        /// header row. The writer is flushed but not closed, leaving the stream open for the
        /// caller.
        /// </summary>
        public bool ExportRecords(Stream stream, string inTable, PrimaryKey inKey, string inKeyField)
        {
            mBasePath = null;
            var output = new StreamWriter(stream);
            var ret = this.DoExportRecords(output, inTable, inKey, inKeyField);
            output.Flush();
            return ret;
        }

        public bool ExportRecords(StreamWriter output, string inTable, PrimaryKey inKey, string inKeyField)
        {
            mBasePath = null;
            return this.DoExportRecords(output, inTable, inKey, inKeyField);
        }

        private bool DoExportRecords(StreamWriter output, string inTable, PrimaryKey inKey, string inKeyField)
        {
            try
            {
                // A null key exports the whole table; a null key field means the match is on the
                // index column.
                if (inKeyField == null) inKeyField = PrimaryKey.IndexField;

                var cmd = (inKey == null) ?
                    "SELECT * FROM " + inTable :
                    $"SELECT * FROM {inTable} WHERE {inKeyField}=@Key";

                var query = new Query(this.mConnMgr, cmd, inTable, false);

                if (inKey != null) query.AddInputParameter("@Key", inKey);
                var ds = query.Run();
                query.Close();

                this.DoExportRecords(output, ds);
            }
            catch (Exception ex)
            {
                MainForm.AppLogger.Error(ex, "Could not export records");
                return false;
            }
            return true;
        }

        private bool DoExportRecords(StreamWriter output, string inTable, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            try
            {
                // Owner-linked tables are matched on the owner type, sent as an int, together with
                // the owner's key.
                var cmd = $"SELECT * FROM {inTable} WHERE Owner=@Owner AND OwnerKey=@OwnerKey";
                var query = new Query(this.mConnMgr, cmd, inTable, false);

                query.AddInputParameter("@Owner", (int)inOwner);
                query.AddInputParameter("@OwnerKey", inOwnerKey);

                var dt = query.Run();
                this.DoExportRecords(output, dt);

                if (dt.Columns.Contains("Owner2"))
                {
                    cmd = $"SELECT * FROM {inTable} WHERE Owner2=@Owner AND Owner2Key=@OwnerKey";
                    query.Reset(cmd);
                    query.AddInputParameter("@Owner2", (int)inOwner);
                    query.AddInputParameter("@Owner2Key", inOwnerKey);
                }

                query.Close();
            }
            catch (Exception ex)
            {
                MainForm.AppLogger.Error(ex, "Could not export records");
                return false;
            }
            return true;
        }

        private void DoExportRecords(StreamWriter output, DataTable dt)
        {
            if (mUseHeader) DoExportColumns(output, dt);
            DoExportRows(output, dt);
        }

        private void DoExportColumns(StreamWriter output, DataTable dt)
        {
            foreach (DataColumn dc in dt.Columns)
            {
                Utilities.WriteCSVField(output, dc.ColumnName);
            }
            Utilities.EndCSVRecord(output);
        }

        private void DoExportRows(StreamWriter output, DataTable dt)
        {
            foreach (DataRow dr in dt.Rows)
            {
                DoExportRow(output, dr);
            }
        }

        private void DoExportRow(StreamWriter output, DataRow row)
        {
            // The key is null when the table has no index column, but the row is still recorded.
            var pk = row.Table.Columns.Contains(PrimaryKey.IndexField) ? new PrimaryKey(row) : null;
            mExportedRecords.Add((row.Table.TableName, pk));
            foreach (DataColumn column in row.Table.Columns)
            {
                var item = row[column.ColumnName];
                // byte[] values are diverted to ExportBinaryField; DBNull and all other values go
                // through the shared CSV writer.
                if (item is byte[] bytes)
                    ExportBinaryField(output, bytes, row.Table.TableName, column.ColumnName, pk);
                else
                    Utilities.WriteCSVField(output, item);
            }
            Utilities.EndCSVRecord(output);
        }

        private void ExportBinaryField(StreamWriter output, byte[] item, string tableName, string columnName, PrimaryKey pk)
        {
            // Example: table documents, column Data and key index 7 give a side file named
            // documents_Data_7.bin, and that name is written into the cell. CreateNew throws if
            // the file already exists, and DoExportRecords catches this, logs it and reports the
            // export as failed.
            if (mBasePath == null)
            {
                Utilities.WriteCSVField(output, $"Binary: " + Convert.ToBase64String(item));
                return;
            }
            var filename = $"{tableName}_{columnName}_{pk.Index.ToString()}.bin";
            var filepath = $"{mBasePath}{Path.DirectorySeparatorChar}{filename}";
            Utilities.WriteCSVField(output, filename);
            var bfs = new FileStream(filepath, FileMode.CreateNew);
            bfs.Write(item, 0, item.Length);
            bfs.Close();
        }
    }
}
