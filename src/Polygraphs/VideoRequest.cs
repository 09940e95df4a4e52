/*
 * Represents one row of the videos table, which links a test series to a requested video format
 * with a status and an expiration date. It also loads the videos_requests and videos_files rows
 * that point at it through FK_Videos. The static GetVideoRequest overloads are the entry points:
 * one finds or creates the record for a series and format, the other loads a record by key.
 * Instances built from a series save themselves at once, so VideoKey is set before any Load method
 * filters by it.
 */
using System;
using System.Collections.Generic;
using System.Data;

using HQ.App;

namespace HQ.Polygraphs
  {
    class VideoRequest
    {
      //------------------------------
      public PrimaryKey VideoKey { get; set; }
      public DateTime Expiration { get; set; }
      public PrimaryKey TestSeriesKey { get; set; }
      public VideoTracking.EFormat Format { get; set; }
      public VideoTracking.EStatus Status { get; set; }
      
      //-----------------------------------
      //-----------------------------------
      public VideoRequest(ConnMgr inConnMgr, // New record
                          PrimaryKey inTestSeriesKey,
                          VideoTracking.EFormat inFormat)
        {
          // Expiration is one calendar month from today at midnight. AddMonths clamps to the last
          // day of a shorter month, so the 31st becomes the 30th when the next month has 30 days.
          Expiration = DateTime.Today.AddMonths(1);

          TestSeriesKey = inTestSeriesKey;
          Format = inFormat;
          Status = VideoTracking.EStatus.Setup;

          // VideoKey is still null here, so Save runs an INSERT and stores the returned key; the
          // record is persisted as soon as it is constructed.
          Save(inConnMgr);
        }

      //------------------------------
      public VideoRequest(DataRow row)
        {
          VideoKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
          Expiration = (DateTime)row["Expiration"];
          TestSeriesKey = new PrimaryKey(row, "FK_TestSeries", PrimaryKey.EOwner.eUnknown);
          // Format and Status are unboxed as int, so these columns must come back as 32-bit
          // integers or the cast throws InvalidCastException.
          Format = (VideoTracking.EFormat)(int)row["Format"];
          Status = (VideoTracking.EStatus)(int)row["Status"];
        }
      //-----------------------------------
      public void Save(ConnMgr inConnMgr)
        {
          // A null VideoKey means the row has never been saved. The same SET list then serves both
          // INSERT and UPDATE, and only the UPDATE gets a WHERE clause built from the key.
          string sql = VideoKey == null ? "INSERT " : "UPDATE ";
          sql += "videos SET FK_TestSeries=@FK_TestSeries, Format=@Format, Status=@Status, Expiration=@Expiration";
          if (VideoKey != null)
            {
              sql += " WHERE " + PrimaryKey.WhereClause;
            }
          NonQuery q = new NonQuery(inConnMgr, sql);
          // Key parameters are added only for an update, matching the WHERE clause appended above.
          VideoKey?.AddWhereParms(q);

          q.AddInputParameter("@FK_TestSeries", TestSeriesKey);
          q.AddInputParameter("@Format", Format);
          q.AddInputParameter("@Status", Status);
          q.AddInputParameter("@Expiration", Expiration);

          // Run receives the current key and its result replaces VideoKey, so after a first save
          // that returns a key, later calls take the UPDATE path.
          VideoKey = q.Run(VideoKey);

          q.Close();
        }
      //-----------------------------------
      public List<UserVideoRequest> LoadUserRequests(ConnMgr inConnMgr)
        {
          string sql = "SELECT * FROM videos_requests WHERE FK_Videos=@FK_Videos";
          Query q = new Query(inConnMgr, sql, "videos_requests");
          q.AddInputParameter("@FK_Videos", VideoKey);

          DataTable tbl = q.Run();
          q.Close();

          // Each videos_requests row for this video becomes one UserVideoRequest; no rows gives an
          // empty list.
          List<UserVideoRequest> ret = new List<UserVideoRequest>();
          foreach (DataRow row in tbl.Rows)
            {
              UserVideoRequest uvr = new UserVideoRequest(row);
              ret.Add(uvr);
            }

          return ret;
        }

      //---------------------------------------
      public UserVideoRequest LoadUserRequest(ConnMgr inConnMgr,
                                              PrimaryKey.EOwner inOwner,
                                              PrimaryKey inOwnerKey,
                                              PrimaryKey inEmpGroupMem)
        {
          string sql = "SELECT * FROM videos_requests WHERE FK_Videos=@FK_Videos AND RequestedByKey=@RequestedByKey AND RequestedByOwner=@RequestedByOwner";
          Query q = new Query(inConnMgr, sql, "videos_requests");
          q.AddInputParameter("@FK_Videos", VideoKey);
          q.AddInputParameter("@RequestedByKey", inOwnerKey);
          q.AddInputParameter("@RequestedByOwner", inOwner);

          DataTable tbl = q.Run();
          q.Close();

          UserVideoRequest ret;
          // Only an exact single match is reused. Zero matches, and also more than one, fall
          // through to creating and saving a new request for this owner.
          if (tbl.Rows.Count == 1)
            {
              ret = new UserVideoRequest(tbl.Rows[0]);
            }
          else
            {
              // The group member is set only on a newly created request; an existing row is
              // returned with the value it already holds.
              ret = new UserVideoRequest(VideoKey, inOwnerKey, inOwner); // New user request
              ret.EmpGroupMem = inEmpGroupMem;
              ret.Save(inConnMgr);
            }

          return ret;
        }

      //-----------------------------------
      public List<VideoFile> LoadVideoFiles(ConnMgr inConnMgr)
        {
          string sql = "SELECT * FROM videos_files WHERE FK_Videos=@FK_Videos";
          Query q = new Query(inConnMgr, sql, "videos_files");
          q.AddInputParameter("@FK_Videos", VideoKey);

          DataTable tbl = q.Run();
          q.Close();

          List<VideoFile> ret = new List<VideoFile>();
          foreach (DataRow row in tbl.Rows)
            {
              VideoFile vf = new VideoFile(row);
              ret.Add(vf);
            }

          return ret;
        }

      //---------------------------------------
      public static (VideoRequest, bool) GetVideoRequest(ConnMgr            inConnMgr,
                                                         PrimaryKey         inTestSeriesKey,
                                                         VideoTracking.EFormat format,
                                                         Logger             logger)
        {
          logger.Log("Checking for existing video request");
      
          // Looks for a request for this series and format, skipping rows whose Status equals the
          // @Expired value.
          string sql = "SELECT PK_Index, FK_TestSeries, Status, Format, Expiration "
                     + "FROM videos WHERE FK_TestSeries=@FK_TestSeries AND Format=@Format AND Status <> @Expired";
          Query q = new Query(inConnMgr, sql, "videos");
          q.AddInputParameter("@FK_TestSeries", inTestSeriesKey);
          q.AddInputParameter("@Format", (int)format);
          q.AddInputParameter("@Expired", 100);

          DataTable tbl = q.Run();
          q.Close();

          VideoRequest ret;
          Boolean needsupload;
          // needsupload is false only when exactly one matching row exists. Otherwise a new record
          // is inserted in Setup status and the caller is told an upload is required.
          if (tbl.Rows.Count == 1)
            {
              ret = new VideoRequest(tbl.Rows[0]);
              needsupload = false;
            }
          else
            {
              ret = new VideoRequest(inConnMgr, inTestSeriesKey, format);
              needsupload = true;
            }

          return (ret, needsupload);
        }

      //--------------------------------
      public static VideoRequest GetVideoRequest(ConnMgr    inConnMgr,
                                                 PrimaryKey inKey,
                                                 Logger     logger)
        {
          logger.Log("Loading video request");

          string sql = "SELECT PK_Index, FK_TestSeries, Status, Format, Expiration FROM videos WHERE " + PrimaryKey.WhereClause;
          Query q = new Query(inConnMgr, sql, "videos");
          inKey.AddWhereParms(q);

          DataTable tbl = q.Run();
          q.Close();

          // Returns null both when the key matches no row and when it matches several.
          if (tbl.Rows.Count != 1)
            return null;

          return new VideoRequest(tbl.Rows[0]);
        }
    }
  }
