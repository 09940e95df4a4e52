/*
 * Loads security device records, their waypoints, activity history and login state from the
 * database, and keeps per-device values that are passed to the base class as display items. Each
 * SDeviceInfo is built from a device row plus a waypoint list it shares with other devices.
 * History arrives either by a per-device query or by the static LoadHistories query for all
 * devices, whose table is then offered to each device's LoadHistory(DataTable) overload.
 * LoadHistory keeps the history list trimmed to a time window, picks the nearest waypoint and
 * barcode to the last GPS fix, and Distance converts coordinate pairs into miles for those
 * comparisons.
 */
using System.Linq;

namespace HQ.Guardsman
{
    /// <summary>
    /// A named location read from one database row, with an optional barcode and optional GPS
    /// coordinates.
    /// </summary>
    public class SWaypoint
    {
        private PrimaryKey mKey;
        private string mDescr;
        private string mBarcode;
        private PrimaryKey.EOwner mOwner;
        private PrimaryKey mOwnerKey;
        private bool mHasGPS;
        private double mLat;
        private double mLon;
        private double mRadius;

        /// <summary>
        /// Reads the key, description and owner columns unconditionally; barcode and GPS columns
        /// are optional. A non-null GPS_Lat is taken to mean GPS_Lon and Radius are filled too,
        /// since those are cast to double without a null check.
        /// </summary>
        public SWaypoint(System.Data.DataRow inRow)
        {
            mKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
            mDescr = inRow["Descr"] as string;
            mOwner = (PrimaryKey.EOwner)(int)inRow["OwnerType"];
            mOwnerKey = new PrimaryKey(inRow, "OwnerKey", PrimaryKey.EOwner.eUnknown);
            if (!inRow.IsNull("Barcode"))
            {
                mBarcode = inRow["Barcode"] as string;
            }
            if (!inRow.IsNull("GPS_Lat"))
            {
                mHasGPS = true;
                mLat = (double)inRow["GPS_Lat"];
                mLon = (double)inRow["GPS_Lon"];
                mRadius = (double)inRow["Radius"];
            }
        }

        public string Name { get { return mDescr; } }
        /// <summary>
        /// A waypoint counts as a barcode point only when its barcode text is non-null and
        /// non-empty, so an empty string is treated like no barcode.
        /// </summary>
        public bool IsBarcode { get { return mBarcode != null && mBarcode.Length > 0; } }
        public bool HasGPS { get { return mHasGPS; } }
        public double Lat { get { return mLat; } }
        public double Lon { get { return mLon; } }
    }

    /// <summary>
    /// One history event for a device, read from a gm_history row joined with employees.
    /// </summary>
    public class SDevHistory
    {
        private string mAction;
        private System.DateTime mDateTime;
        private PrimaryKey mEmpKey;
        private string mEmpName;
        private bool mHasGPS;
        private double mLat;
        private double mLon;

        public SDevHistory(System.Data.DataRow inRow)
        {
            mAction = inRow["Action"] as string;
            mDateTime = (System.DateTime)inRow["DateTime"];
            // Employee fields stay null when the event has no employee, so EmpKey and EmpName may
            // be null for callers.
            if (!inRow.IsNull("FK_Employees"))
            {
                mEmpKey = new PrimaryKey(inRow, "FK_Employees", PrimaryKey.EOwner.eUnknown);
                mEmpName = string.Format("{0}, {1}", inRow["FirstName"], inRow["LastName"]);
            }
            // GPS_Lon is read only when GPS_Lat is present; otherwise Lat and Lon stay 0 and
            // HasGPS is false.
            mHasGPS = !inRow.IsNull("GPS_Lat");
            if (mHasGPS)
            {
                mLat = (double)inRow["GPS_Lat"];
                mLon = (double)inRow["GPS_Lon"];
            }
        }
        public bool HasGPS { get { return mHasGPS; } }
        public double Lat { get { return mLat; } }
        public double Lon { get { return mLon; } }
        public string Action { get { return mAction; } }
        public System.DateTime DateTime { get { return mDateTime; } }
        public PrimaryKey EmpKey { get { return mEmpKey; } }
        public string EmpName { get { return mEmpName; } }
    }
    /// <summary>
    /// A device list entry whose display columns are rebuilt by UpdateItems after every change to
    /// its employee, row data or history.
    /// </summary>
    public class SDeviceInfo : PKListItem
    {
        private ConnMgr mConnMgr;
        private PrimaryKey mSNKey;
        private string mGMDeviceID;
        private int mGMVersion;
        private string mPhoneNumber;
        private string mPrivateID;
        private string mLocation;
        private PrimaryKey mEmpKey;
        private string mEmpName;
        private System.Nullable<System.DateTime> mStartTime;
        private int mDeviceIndex;
        private System.Nullable<System.DateTime> mLastUpdate;
        private System.Collections.Generic.List<POI> mAddresses;

        /// <summary>
        /// Shared list passed in by the creator; LoadHistory reads it to choose the current
        /// waypoint and barcode, and a null list disables that step.
        /// </summary>
        private System.Collections.Generic.List<SWaypoint> mWaypoints;
        private SWaypoint mCurrentWaypoint;
        private double mWaypointDistance;
        private SWaypoint mCurrentBarcode;
        private double mBarcodeDistance;

        private System.Collections.Generic.List<SDevHistory> mHistory;
        /// <summary>
        /// Highest PK_Modified seen in this device's history, used as the lower bound of the next
        /// per-device query so only newer rows are fetched.
        /// </summary>
        private System.DateTime mLastModHistory;
        private System.DateTime mLastModLogin;
        /// <summary>
        /// SetEmployee(null, ...) runs first so the employee fields start empty before Update reads
        /// the row; both calls end in UpdateItems.
        /// </summary>
        public SDeviceInfo(ConnMgr inConnMgr, System.Data.DataRow inRow, int inDeviceIndex, System.Collections.Generic.List<SWaypoint> inWaypoints)
            : base(inRow)
        {
            mConnMgr = inConnMgr;
            mDeviceIndex = inDeviceIndex;
            mWaypoints = inWaypoints;
            mLastModHistory = System.DateTime.MinValue;
            mLastModLogin = System.DateTime.MinValue;
            mHistory = new System.Collections.Generic.List<SDevHistory>();
            SetEmployee(null, null, null);
            Update(inRow);
        }
        public string EmpName { get { return mEmpName; } }
        public string Location { get { return mLocation; } }
        public PrimaryKey EmpKey { get { return mEmpKey; } }
        public string PhoneNumber { get { return mPhoneNumber; } }
        public string PrivateID { get { return mPrivateID; } }

        public System.Collections.Generic.List<SDevHistory> History
        {
            get { return mHistory; }
            set { mHistory = value; }
        }

        public System.Collections.Generic.List<POI> Addresses
        {
            get { return mAddresses; }
            set { mAddresses = value; }
        }

        public int DevIndex { get { return mDeviceIndex; } }
        /// <summary>
        /// Clears all three employee fields when the key is null, otherwise stores them as given,
        /// then refreshes the display items.
        /// </summary>
        public void SetEmployee(PrimaryKey inEmpKey, string inEmpName, System.Nullable<System.DateTime> inStartTime)
        {
            // The null test goes through the comparison defined for PrimaryKey via the cast.
            if (inEmpKey == (PrimaryKey)null)
            {
                mEmpKey = null;
                mEmpName = "";
                mStartTime = null;
            }
            else
            {
                mEmpKey = inEmpKey;
                mEmpName = inEmpName;
                mStartTime = inStartTime;
            }
            UpdateItems();
        }
        /// <summary>
        /// Refreshes the device fields from a row. Optional columns that are null keep their
        /// previous values, so a later row with nulls does not erase earlier data.
        /// </summary>
        public void Update(System.Data.DataRow inRow)
        {
            mSNKey = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
            if (!inRow.IsNull("GM_DeviceID"))
            {
                mGMDeviceID = inRow["GM_DeviceID"] as string;
            }
            if (!inRow.IsNull("GM_Version"))
            {
                mGMVersion = (int)inRow["GM_Version"];
            }
            if (!inRow.IsNull("PhoneNumber"))
            {
                mPhoneNumber = inRow["PhoneNumber"] as string;
            }
            if (!inRow.IsNull("PrivateID"))
            {
                mPrivateID = inRow["PrivateID"] as string;
            }

            // Location falls back from site to client to contract name and becomes "Unknown" when
            // all three are null.
            mLocation = "Unknown";
            if (!inRow.IsNull("SiteName"))
            {
                mLocation = inRow["SiteName"] as string;
            }
            else if (!inRow.IsNull("ClientName"))
            {
                mLocation = inRow["ClientName"] as string;
            }
            else if (!inRow.IsNull("ContractName"))
            {
                mLocation = inRow["ContractName"] as string;
            }
            UpdateItems();
        }
        /// <summary>
        /// Builds six display strings in a fixed order: device ID, location, employee, login start,
        /// last update and waypoint. Nulls become empty strings.
        /// </summary>
        public override void UpdateItems()
        {
            string startTimeStr = "";
            if (mStartTime.HasValue)
            {
                startTimeStr = string.Format("{0} {1}", mStartTime.Value.ToShortDateString(), mStartTime.Value.ToShortTimeString());
            }
            string lastUpdateStr = "";
            if (mLastUpdate.HasValue)
            {
                lastUpdateStr = mLastUpdate.Value.ToShortDateString() + " " + mLastUpdate.Value.ToShortTimeString();
            }
            string waypointStr = "";
            if (mCurrentWaypoint != null)
            {
                // For example a waypoint A at 0.15 with barcode B nearest gives "A (0.15m) B";
                // with no barcode the text ends in a space.
                waypointStr = string.Format("{0} ({1:F2}m) {2}", mCurrentWaypoint.Name, mWaypointDistance, mCurrentBarcode == null ? "" : mCurrentBarcode.Name);
            }
            string[] items = {
                mGMDeviceID == null ? "" : mGMDeviceID,
                mLocation == null ? "" : mLocation,
                mEmpName == null ? "" : mEmpName,
                startTimeStr,
                lastUpdateStr,
                waypointStr
            };
            base.SetItems(items);
        }
        /// <summary>
        /// Fetches history rows for every device in one query, covering inMinutes before now or
        /// before inEndDate. For example inMinutes 60 with an end of 14:00 gives rows from 13:00
        /// through 14:00. Rows must also be newer than inLastModTime, which the caller keeps
        /// between calls and this method advances; ancient is returned through ref so callers can
        /// pass it on to LoadHistory(DataTable).
        /// </summary>
        public static System.Data.DataTable LoadHistories(ConnMgr inConnMgr, System.Nullable<System.DateTime> inEndDate, int inMinutes, bool inForce,
                ref System.DateTime inLastModTime, ref System.DateTime ancient)
        {
            // Forcing resets the watermark so the whole window is fetched again.
            if (inForce)
            {
                inLastModTime = System.DateTime.MinValue;
            }
            ancient = System.DateTime.Now.AddMinutes(-1 * inMinutes);
            if (inEndDate != null)
            {
                ancient = ((System.DateTime)inEndDate).AddMinutes(-1 * inMinutes);
            }

            bool debugTime = false;

            string sql = @"SELECT gm_history.PK_Modified, GPS_Lat, GPS_Lon, Action, DateTime, GM_DeviceID,FK_Employees, FirstName, LastName "
                + @"FROM gm_history "
                + @"LEFT JOIN serialnumbers ON gm_history.FK_SerialNumbers=serialnumbers.PK_Index "
                + @"LEFT JOIN employees ON gm_history.FK_Employees=employees.PK_Index "
                + @"WHERE gm_history.PK_Modified>@PK_Modified "
                + @"   AND DateTime>=@DateTime";
            if (inEndDate != null)
            {
                sql += @" AND DateTime<=@EndDate";
            }

            // Ascending DateTime order lets each device append rows so that its list's last entry
            // is the newest.
            sql += @" ORDER BY DateTime ASC";
            
            Query select = new(inConnMgr, sql, "gm_history");
            if (inEndDate != null)
            {
                select.AddInputParameter("@EndDate", inEndDate);
            }
            select.AddInputParameter("@DateTime", ancient);
            select.AddInputParameter("@PK_Modified", inLastModTime);

            System.Data.DataTable dt = select.Run();
            select.Close();
            // Returns null rather than an empty table when nothing is new, which
            // LoadHistory(DataTable) treats as no change.
            if (dt.Rows.Count == 0 && !debugTime)
            {
                return null;
            }
            // Raises the caller's watermark to the largest PK_Modified in this batch so the next
            // call skips these rows.
            foreach (System.Data.DataRow row in dt.Rows)
            {
                System.DateTime modTime = (System.DateTime)row["PK_Modified"];
                if (modTime > inLastModTime)
                {
                    inLastModTime = modTime;
                }
            }
            return dt;
        }
        /// <summary>
        /// Same window query as LoadHistories but limited to this device's ID and its own
        /// watermark; returns false without touching the list when no rows come back, otherwise
        /// merges the rows through the table overload.
        /// </summary>
        public bool LoadHistory(ConnMgr inConnMgr, System.Nullable<System.DateTime> inEndDate, int inMinutes, bool inForce)
        {
            System.DateTime ancient = System.DateTime.Now.AddMinutes(-1 * inMinutes);
            if (inEndDate != null)
            {
                ancient = ((System.DateTime)inEndDate).AddMinutes(-1 * inMinutes);
            }

            string sql = @"SELECT gm_history.PK_Modified, GPS_Lat, GPS_Lon, Action, DateTime, GM_DeviceID, FK_Employees, FirstName, LastName "
                + @"FROM gm_history "
                + @"LEFT JOIN serialnumbers ON gm_history.FK_SerialNumbers=serialnumbers.PK_Index "
                + @"LEFT JOIN employees ON gm_history.FK_Employees=employees.PK_Index "
                + @"WHERE serialnumbers.GM_DeviceID=@GM_DeviceID "
                + @"   AND gm_history.PK_Modified>@PK_Modified "
                + @"   AND DateTime>=@DateTime";
            if (inEndDate != null)
            {
                sql += @" AND DateTime<=@EndDate";
            }

            sql += @" ORDER BY DateTime ASC";
            Query select = new(inConnMgr, sql, "gm_history");
            select.AddInputParameter("@DateTime", ancient);
            if (inEndDate != null)
            {
                select.AddInputParameter("@EndDate", inEndDate);
            }
            select.AddInputParameter("@GM_DeviceID", mGMDeviceID);
            select.AddInputParameter("@PK_Modified", mLastModHistory);

            System.Data.DataTable dt = select.Run();
            select.Close();
            if (dt.Rows.Count == 0)
            {
                return false;
            }

            return LoadHistory(dt, inEndDate, ancient, inForce);
        }

        /// <summary>
        /// Merges a history table into this device's list and recomputes the last update time and
        /// nearest waypoints. Returns true when anything was removed or added, which callers can
        /// use to decide whether to refresh.
        /// </summary>
        public bool LoadHistory(System.Data.DataTable dt, System.Nullable<System.DateTime> inEndDate, System.DateTime ancient, bool inForce)
        {
            if (dt == null)
            {
                return false;
            }

            bool addedMore = false;

            // First of all, if forced, remove all old stuff
            if (inForce)
            {
                mHistory.Clear();
                mLastModHistory = System.DateTime.MinValue;
                addedMore = true;
            }
            else if (inEndDate == null)
            {// Remove anything too old if we are not viewing previous history
                // The decrement and increment cancel out, so i stays 0 and each pass looks at the
                // current first entry, removing entries older than ancient until one inside the
                // window is found. This depends on the list being in ascending time order.
                for (int i = 0; i < mHistory.Count; i--, i++)
                {
                    SDevHistory op = mHistory[i];
                    if (op.DateTime >= ancient)
                        break;
                    mHistory.Remove(op);
                    addedMore = true;
                }
            }

            // Now add more data
            foreach (System.Data.DataRow row in dt.Rows)
            {
                string devId = row["GM_DeviceID"] as string;
                if (mGMDeviceID.CompareTo(devId) == 0)
                {
                    SDevHistory hist = new(row);
                    mHistory.Add(hist);
                    addedMore = true;
                    System.DateTime modTime = (System.DateTime)row["PK_Modified"];
                    if (modTime > mLastModHistory)
                    {
                        mLastModHistory = modTime;
                    }
                }
            }

            // With an empty list the last update time is cleared but the current waypoint fields
            // are left unchanged.
            if (mHistory.Count == 0)
            {
                mLastUpdate = null;
            }
            else
            {
                // The newest entry sets the last update time even if it has no GPS; for the
                // waypoint search, the list is walked back to the newest entry that has GPS.
                SDevHistory op = mHistory.Last();
                mLastUpdate = op.DateTime;
                if (!op.HasGPS)
                {
                    for (int i = mHistory.Count - 2; i >= 0; --i)
                    {
                        op = mHistory[i];
                        if (op.HasGPS)
                            break;
                    }
                }
                // If no entry has GPS, op ends as the first entry without GPS and the previous
                // waypoint values are kept.
                if (mWaypoints != null && op.HasGPS)
                {
                    // 99999 is the starting distance, so a category with no GPS-enabled waypoint
                    // ends with a null waypoint and a distance of 99999.
                    double closest = 99999;
                    double closestBarcode = 99999;
                    SWaypoint waypoint = null;
                    SWaypoint barcode = null;
                    // Barcode and non-barcode waypoints are tracked separately; waypoints without
                    // GPS are ignored.
                    foreach (SWaypoint wp in mWaypoints)
                    {
                        if (wp.HasGPS)
                        {
                            double d = Distance(wp, op.Lat, op.Lon);
                            if (wp.IsBarcode)
                            {
                                if (d < closestBarcode)
                                {
                                    closestBarcode = d;
                                    barcode = wp;
                                }
                            }
                            else
                            {
                                if (d < closest)
                                {
                                    closest = d;
                                    waypoint = wp;
                                }
                            }
                        }
                    }
                    mCurrentWaypoint = waypoint;
                    mWaypointDistance = closest;
                    mCurrentBarcode = barcode;
                    mBarcodeDistance = closestBarcode;
                }
            }
            return addedMore;
        }

        /// <summary>
        /// Finds the nearest GPS-enabled waypoint to a point, keeping the nearest barcode and
        /// non-barcode candidates apart, and reports its distance through outDistance. With a null
        /// list it returns null and leaves outDistance unchanged.
        /// </summary>
        public static SWaypoint FindClosestWaypoint(double inLat, double inLon, System.Collections.Generic.List<SWaypoint> inWaypoints, ref double outDistance, bool inAllowBarcodes)
        {
            if (inWaypoints == null)
            {
                return null;
            }
            double closest = 99999;
            double closestBarcode = 99999;
            SWaypoint waypoint = null;
            SWaypoint barcode = null;
            foreach (SWaypoint wp in inWaypoints)
            {
                if (wp.HasGPS)
                {
                    double d = Distance(wp, inLat, inLon);
                    if (wp.IsBarcode)
                    {
                        if (d < closestBarcode)
                        {
                            closestBarcode = d;
                            barcode = wp;
                        }
                    }
                    else
                    {
                        if (d < closest)
                        {
                            closest = d;
                            waypoint = wp;
                        }
                    }
                }
            }
            // For example a plain waypoint at 0.3 and a barcode at 0.2 return the barcode with 0.2
            // when barcodes are allowed; a tie goes to the plain waypoint.
            if (inAllowBarcodes)
            { //Return closest location waypoint or barcode whichever is closer
                if (closest <= closestBarcode)
                {
                    outDistance = closest;
                    return waypoint;
                }
                else
                {
                    outDistance = closestBarcode;
                    return barcode;
                }
            }
            else
            {   //Return only location waypoints, ignore barcodes
                // When no GPS-enabled plain waypoint exists this returns null with outDistance
                // 99999.
                outDistance = closest;
                return waypoint;
            }
        }

        public SWaypoint CurrentWaypoint
        {
            get { return mCurrentWaypoint; }
        }

        public double WaypointDistance
        {
            get { return mWaypointDistance; }
        }

        public SWaypoint CurrentBarcode
        {
            get { return mCurrentBarcode; }
        }

        public double BarcodeDistance
        {
            get { return mBarcodeDistance; }
        }

        /// <summary>
        /// Distance from a waypoint's stored coordinates to a point, in the same units as the
        /// four-coordinate overload.
        /// </summary>
        public static double Distance(SWaypoint inWaypoint, double inLat2, double inLon2)
        {
            return Distance(inWaypoint.Lat, inWaypoint.Lon, inLat2, inLon2);
        }
        /// <summary>
        /// Haversine great-circle distance between two points given in degrees, scaled to miles.
        /// For example one degree of latitude at equal longitude gives dLat 0.017453 rad, c of
        /// about 0.017453, 6371 times that is about 111.19 km, and times 0.62 about 68.94.
        /// </summary>
        public static double Distance(double inlat1, double inLon1, double inLat2, double inLon2)
        {
            // Identical points return 0 exactly without running the trigonometry.
            if (inlat1 == inLat2 && inLon1 == inLon2)
            {
                return 0;
            }

            double R = 6371; // Radius of the earth in km
            double dLat = (2 * System.Math.PI / 360) * (inLat2 - inlat1);  // deg2rad below
            double dLon = (2 * System.Math.PI / 360) * (inLon2 - inLon1);
            double a =
              System.Math.Sin(dLat / 2) * System.Math.Sin(dLat / 2) +
              System.Math.Cos((2 * System.Math.PI / 360) * (inlat1)) * System.Math.Cos((2 * System.Math.PI / 360) * (inLat2)) *
              System.Math.Sin(dLon / 2) * System.Math.Sin(dLon / 2)
              ;
            // c is the central angle in radians; atan2 of the two square roots gives the same
            // angle as arcsine but keeps working when a is close to 1.
            double c = 2 * System.Math.Atan2(System.Math.Sqrt(a), System.Math.Sqrt(1 - a));
            // 0.62 is the factor that turns the kilometre result into miles.
            double d = R * c * 0.62;    // mi
            return d;
        }

        /// <summary>
        /// Reads who is logged in on this device from gm_active and returns true when the employee
        /// changed. Each row pairs the login with one of the employee's saved addresses, so
        /// employee fields come from the first row and every row may add an address.
        /// </summary>
        public bool LoadLoginStatus(ConnMgr inConnMgr, bool inForce)
        {
            // Resets the login watermark when forced; the query below filters only on the serial
            // number key.
            if (inForce)
            {
                mLastModLogin = System.DateTime.MinValue;
            }
            string sql = @"SELECT gm_active.FK_Employees, LoginTime, OwnerKey, OwnerType,employees.LastName, employees.FirstName,addresses.PK_Index AS AddrKey, addresses.Descr, GPS_Lat, GPS_Lon, Address, City, State, Zip "
                + @"FROM gm_active "
                + @"LEFT JOIN employees ON gm_active.FK_Employees=employees.PK_Index "
                + @"LEFT JOIN addresses ON addresses.FK_Employees=employees.PK_Index "
                + @"WHERE FK_SerialNumbers=@FK_SerialNumbers";
            Query select = new(inConnMgr, sql, "gm_active");
            select.AddInputParameter("@FK_SerialNumbers", mSNKey);
            System.Data.DataTable dt = select.Run();
            select.Close();
            bool addedMore = false;

            // No active login clears the employee fields and reports a change only if an employee
            // had been set. Addresses are left as they were.
            if (dt.Rows.Count == 0)
            {
                addedMore = (mEmpKey != null);
                mEmpKey = null;
                mEmpName = "";
                mStartTime = null;
            }
            else
            {
                PrimaryKey empKey = new PrimaryKey(dt.Rows[0], "FK_Employees", PrimaryKey.EOwner.eUnknown);
                // The change test uses PrimaryKey's inequality; when the employee is the same,
                // nothing is reloaded, including addresses.
                addedMore = (empKey != mEmpKey);
                if (addedMore)
                {
                    mEmpKey = empKey;
                    mEmpName = string.Format("{0}, {1}", dt.Rows[0]["LastName"], dt.Rows[0]["FirstName"]);
                    mStartTime = (System.DateTime)dt.Rows[0]["LoginTime"];
                    // The address list is replaced, not appended to, each time the logged-in
                    // employee changes. Rows whose address join found nothing are skipped.
                    mAddresses = new System.Collections.Generic.List<POI>(dt.Rows.Count);
                    foreach (System.Data.DataRow row in dt.Rows)
                    {
                        if (!row.IsNull("AddrKey"))
                        {
                            PrimaryKey addrKey = new PrimaryKey(row["AddrKey"], PrimaryKey.EOwner.eUnknown);
                            string addrName = row["Descr"] as string;
                            if (row.IsNull("GPS_Lat"))
                            {   // Saved address has no coordinates - geocode it
                                System.Collections.Generic.List<POI> pois = POI.Create(addrKey, addrName,
                                    row["Address"] as string, row["City"] as string, row["State"] as string, row["Zip"] as string, POI.EStyle.eEmployeeAddr, true, mConnMgr);
                                if (pois != null)
                                {
                                    mAddresses.AddRange(pois);
                                }
                            }
                            else
                            {
                                // Addresses that have stored coordinates are labelled with the
                                // employee name followed by the address description in
                                // parentheses.
                                addrName = string.Format("{0} ({1})", mEmpName, addrName);
                                POI poi = new POI(addrKey, addrName, (double)row["GPS_Lat"], (double)row["GPS_Lon"], POI.EStyle.eEmployeeAddr);
                                mAddresses.Add(poi);
                            }
                        }
                    }
                }
            }

            return addedMore;
        }
    }
}
