/*
 * Holds the status and format codes for video tracking and two record classes, each loaded from a
 * DataRow and written back with a single INSERT or UPDATE. Save picks the statement by whether the
 * record's key is null, binds every column, runs it and keeps the key that Run returns. A saved
 * record whose key comes back set therefore updates on its next Save instead of inserting again.
 */
using System.Data;

namespace HQ.Polygraphs
{
    public class VideoTracking
    {
        /// <summary>
        /// VideoFile reads its Status column as an int and casts it to this enum, so these numbers
        /// must match the stored values.
        /// </summary>
        public enum EFileStatus
        {
            Pending = 0,
            Copying = 20,
            Error = 30,
            Ready = 50,
            Deleting = 100
        }
        public enum EStatus
        {
            Setup =0,
            Waiting = 10,
            Copying = 20,
            Ready = 50,
            Expired = 100
        }

        public enum EEventParms
        {
            GroupMemKey = 1,
            Format = 2
        }

        public enum EFormat
        {
            Physical = 0,
            RawVideo = 10,
            ISOFile = 20
        }
    }

    internal class UserVideoRequest
    {
        public PrimaryKey? VideoKey { get; set; }
        public PrimaryKey? RequestKey { get; set; }
        public PrimaryKey? EmpGroupMem { get; set; }
        public PrimaryKey RequestedByKey { get; set; }
        public PrimaryKey.EOwner RequestedByOwner { get; set; }

        public bool Notified { get; set; }

        /// <summary>
        /// The first argument is stored as VideoKey and RequestKey stays null, so the first Save
        /// inserts a new row.
        /// </summary>
        public UserVideoRequest(PrimaryKey inRequestKey,
            PrimaryKey inRequestedByKey,
            PrimaryKey.EOwner inRequestedByOwner)
        {
            VideoKey = inRequestKey;
            RequestedByKey = inRequestedByKey;
            RequestedByOwner = inRequestedByOwner;
        }

        /// <summary>
        /// Every key is built with EOwner.eUnknown, RequestedByOwner is read as an int column and
        /// cast, and EmpGroupMem stays null when FK_EmpGroupMems is DB null.
        /// </summary>
        public UserVideoRequest(System.Data.DataRow row)
        {
            VideoKey = new PrimaryKey(row, "FK_Videos", PrimaryKey.EOwner.eUnknown);
            RequestKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
            Notified = Query.ExtractBool(row, "Notified", false);
            RequestedByOwner = (PrimaryKey.EOwner)(int)row["RequestedByOwner"];
            RequestedByKey = new PrimaryKey(row, "RequestedByKey", PrimaryKey.EOwner.eUnknown);

            if (row.IsNull("FK_EmpGroupMems") == false)
            {
                EmpGroupMem = new PrimaryKey(row, "FK_EmpGroupMems", PrimaryKey.EOwner.eUnknown);
            }
        }

        public void Save(ConnMgr inConnMgr)
        {
             // A null RequestKey marks a new row; the statement becomes INSERT ... SET with the
             // same column list as UPDATE ... SET.
             string query = RequestKey == null ? "INSERT " : "UPDATE ";

            query += "videos_requests SET FK_Videos=@FK_Videos, FK_EmpGroupMems=@FK_EmpGroupMems, Notified=@Notified," +
                "RequestedByKey=@RequestedByKey, RequestedByOwner=@RequestedByOwner";

            if (RequestKey != null)
            {
                 query += " WHERE " + PrimaryKey.WhereClause;
            }

            NonQuery saveQ = new NonQuery(inConnMgr, query);

            // WHERE parameters are bound only for an update; on insert RequestKey is null and
            // nothing is added.
            RequestKey?.AddWhereParms(saveQ);

            saveQ.AddInputParameter("@FK_Videos", VideoKey);
            saveQ.AddInputParameter("@FK_EmpGroupMems", EmpGroupMem);
            saveQ.AddInputParameter("@Notified", Notified);
            saveQ.AddInputParameter("@RequestedByKey", RequestedByKey);
            saveQ.AddInputParameter("@RequestedByOwner", RequestedByOwner);

            // Run receives the current key and its result replaces it; if a key comes back after
            // an insert, later saves take the UPDATE path.
            RequestKey = saveQ.Run(RequestKey);

            saveQ.Close();
        }
    }
  
    internal class VideoFile
    {
        public PrimaryKey? FileKey { get; set; }
        public PrimaryKey? VideoKey { get; set; }
        public VideoTracking.EFileStatus Status { get; set; }
        public string? OrigFilename { get; set; }
        public string? Filename { get; set; }

        public VideoFile(DataRow row)
        {
            FileKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
            VideoKey = new PrimaryKey(row, "FK_Videos", PrimaryKey.EOwner.eUnknown);
            Status = (VideoTracking.EFileStatus)(int)row["Status"];
            // as string turns DBNull into null rather than throwing, unlike the direct int cast of
            // Status above.
            OrigFilename = row["OrigFileName"] as string;
            Filename = row["Filename"] as string;
        }

        public void Save(ConnMgr inConnMgr)
        {
            // Same INSERT or UPDATE choice as UserVideoRequest.Save, keyed on FileKey.
            string query = FileKey == null ? "INSERT " : "UPDATE ";

            query += "videos_files SET FK_Videos=@FK_Videos, Status=@Status, OrigFileName=@OrigFileName, FileName=@FileName";

            if (FileKey != null)
            {
                query += " WHERE " + PrimaryKey.WhereClause;
            }

            NonQuery saveQ = new NonQuery(inConnMgr, query);

            FileKey?.AddWhereParms(saveQ);

            saveQ.AddInputParameter("@FK_Videos", VideoKey);
            saveQ.AddInputParameter("@Status", Status);
            saveQ.AddInputParameter("@OrigFileName", OrigFilename);
            saveQ.AddInputParameter("@FileName", Filename);

            // As in UserVideoRequest.Save, the returned key decides whether the next Save updates
            // or inserts.
            FileKey = saveQ.Run(FileKey);

            saveQ.Close();

        }
    }

}
