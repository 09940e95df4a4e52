/*
 * Shows tracked devices in a list and on a map control, together with waypoints and site
 * addresses, each filtered by the current user's view permissions. The constructor loads
 * addresses, then waypoints, then devices on the UI thread, and then starts a background thread
 * running Run. About once a minute, or sooner when a flag is set, Run pulls device histories and
 * login status and hands each changed device back to the UI through Invoke-marshalled helpers.
 * Toolbar handlers toggle map layers or set the shared fields mForceReload, mTracking and mEndDate
 * that Run reads, and closing the form sets the thread's Cancel flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HQ.Scheduling;
using HQ.DevSupport;

namespace HQ.Guardsman
{
    public partial class GMMap : Form
    {
        /// <summary>
        /// for thread-safe calls when setting the progress bar value
        /// </summary>
        /// <param name="inStop">true to stop loading</param>
        private delegate void StepLoadingCallback(bool inStop);

        /// <summary>
        /// for a thread-safe call friom the update thread to update the display
        /// </summary>
        /// <param name="dev"></param>
        private delegate void UpdateDeviceDelegate(SDeviceInfo dev);

        /// <summary>
        /// use this delegate ot enable/disable the gui if we are loading pannels
        /// </summary>
        /// <param name="inLoading"></param>
        private delegate void UpdatingMapDelegate(bool inLoading);

        /// <summary>
        /// Connection used by every query here; it is also handed to the map control, the update
        /// thread and the employee editor.
        /// </summary>
        ConnMgr mConnMgr;
        /// <summary>
        /// Passed through to EditEmployee.GetWindow when employees are edited from the toolbar.
        /// </summary>
        MainForm mMainForm;

        /// <summary>
        /// a summary of the devices
       /// </summary>
        List<SDeviceInfo> mDevices;
        /// <summary>
        /// A summary of the waypoints
        /// </summary>
        List<SWaypoint> mWaypoints;

        /// <summary>
        /// a summary of the addresses
        /// </summary>
        List<POI> mAddresses;

        /// <summary>
        /// force the repage to be recreated when true
        /// </summary>
        bool mForceReload;

        /// <summary>
        /// force the map to be updated with new data
        /// </summary>
        bool mForceUpdate;

        /// <summary>
        /// if true, the system will track the latest data, if false, it will
        /// use the end date to determine the end of the tracking period
        /// </summary>
        bool mTracking;

        /// <summary>
        /// use this as the tracking end when mTracking is false
        /// </summary>
        DateTime? mEndDate;

        /// <summary>
        /// thread used to update devices on the map
        /// </summary>
        VALMEMEXThread mUpdateThread;

        /// <summary>
        /// Designer-created controls, built and wired to the handlers below in InitializeComponent;
        /// the map, the device list and the toolbar items all sit inside toolStripContainer1.
        /// </summary>
        private ToolStripContainer toolStripContainer1;
        private ToolStrip toolStrip1;
        private ToolStripButton b_ShowWaypoints;
        private ToolStripButton b_ShowBarcodes;
        private ListView lv_Devices;
        private ColumnHeader ch_Device;
        private ColumnHeader ch_Employee;
        private ColumnHeader ch_AssignLocation;
        private ColumnHeader ch_Start;
        private System.ComponentModel.IContainer components;
        private Panel p_Map;
        private GMMapControl mapControl1;
        private ColumnHeader ch_LastUpdate;
        private ColumnHeader ch_Waypoint;
        private ToolStripComboBox cb_TimePeriod;
        private ToolStripButton b_BestFit;
        private ToolStripButton b_HighlightRoutes;
        private ToolStripButton b_ShowRoutes;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton b_SetDate;
        private ToolStripLabel l_Date;
        private ToolStripButton b_Sites;
        private ToolStripButton b_ShowLabels;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton b_EditEmp;
        private ToolStripButton b_EmpAddr;
        private ToolStripButton b_SelectAll;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton b_Track;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripLabel toolStripLabel1;
        private ToolStripTextBox t_Search;
        private ToolStripProgressBar pb_Loading;

        //------------------------------------------------------------------------------
        //A constructor.
        //
        // receives: inConnMgr, inMainForm
        //------------------------------------------------------------------------------
        public GMMap(ConnMgr inConnMgr, MainForm inMainForm)
        {
            InitializeComponent();
            // The sorter instance is not stored here. Columns 3 and 4 get the date sorter; in the
            // order lv_Devices.Columns is filled, these are the Start and Last Update columns.
            new MultiSorter(lv_Devices, 1, new DateSorter(new int[] { 3, 4 }), 1, new StringSorter(true));
            // The search manager watches t_Search and raises DoSearch, which filters the device
            // list.
            SearchManager searchManager = new SearchManager(t_Search, 1);
            searchManager.DoSearch += new SearchManager.SearchManagerDelegate(DoSearch);

            // Index 4 maps to 60 minutes in Minutes. This fires
            // cb_TimePeriod_SelectedIndexChanged, but mDevices is still null at this point, so no
            // reload is flagged.
            cb_TimePeriod.SelectedIndex = 4;
            // The designer gives the map its own layer defaults; the lines that follow overwrite
            // them with the toolbar buttons' checked states so that buttons and map start out in
            // agreement.
            mapControl1.Setup(inConnMgr);
            mapControl1.ShowAddresses = b_Sites.Checked;
            mapControl1.ShowWaypoints = b_ShowWaypoints.Checked;
            mapControl1.ShowBarcodes = b_ShowBarcodes.Checked;
            mapControl1.ShowRoutes = b_ShowRoutes.Checked;
            mapControl1.HighlightRoutes = b_HighlightRoutes.Checked;
            mapControl1.ShowLabels = b_ShowLabels.Checked;
            mapControl1.ShowEmpAddresses = b_EmpAddr.Checked;

            // mConnMgr must be assigned before LoadInitialData, because every loader queries
            // through it.
            mConnMgr = inConnMgr;
            mMainForm = inMainForm;
            // Loading runs synchronously before the thread starts, so mDevices and mWaypoints are
            // filled before Run first walks mDevices.
            LoadInitialData();
            // Tracking has to be on before the thread starts, because Run fetches histories only
            // while tracking or after a forced reload.
            mTracking = true;
            // kick off the loading thread
            mUpdateThread = new VALMEMEXThread(new ParameterizedThreadStart(Run),
                "GM Update", mConnMgr, this);
            // counter starts at 1 in Run, so the first pass fetches at once instead of waiting a
            // minute.
            mUpdateThread.Start();
        }

        /// <summary>
        /// Rebuilds the list from mDevices on every search, so rows that were filtered out come
        /// back when the text is cleared. Matching is a case-insensitive substring test on
        /// Location, EmpName, PhoneNumber, PrivateID and Text. For example, "55" keeps a device
        /// whose phone is "555-1234" even when no other field matches.
        /// </summary>
        private void DoSearch(Object inSearchField, string inText)
        {
            // Clearing the items also drops the current list selection.
            lv_Devices.Items.Clear();
            // Empty or null text restores every loaded device in its original load order.
            if (string.IsNullOrEmpty(inText))
            {
                foreach (SDeviceInfo dev in mDevices)
                    lv_Devices.Items.Add(dev);
                return;
            }
            // Lowercased once here; each field is lowercased per device below.
            string searchFor = inText.ToLower();
            foreach (SDeviceInfo dev in mDevices)
            {
                // Each later test is guarded by !matchFound, so checking stops at the first field
                // that matches and null or empty fields are skipped.
                bool matchFound = false;
                if (!matchFound && !string.IsNullOrEmpty(dev.Location))
                    matchFound = dev.Location.ToLower().Contains(searchFor);
                if (!matchFound && !string.IsNullOrEmpty(dev.EmpName))
                    matchFound = dev.EmpName.ToLower().Contains(searchFor);
                if (!matchFound && !string.IsNullOrEmpty(dev.PhoneNumber))
                    matchFound = dev.PhoneNumber.ToLower().Contains(searchFor);
                if (!matchFound && !string.IsNullOrEmpty(dev.PrivateID))
                    matchFound = dev.PrivateID.ToLower().Contains(searchFor);
                if (!matchFound && !string.IsNullOrEmpty(dev.Text))
                    matchFound = dev.Text.ToLower().Contains(searchFor);
                if (matchFound)
                    lv_Devices.Items.Add(dev);
            }
        }
        //------------------------------------------------------------------------------
        //Catches and handles the event of the mapcontrol needs to reload its data.
        // Sets a flag and lets the next iteration of the Run() thread handle it.
        //
        // receives: none
        //------------------------------------------------------------------------------
        private void mapControl1_NeedsToLoad()
        {
            // Run checks this flag before each one-second wait, so the next fetch begins within
            // about a second rather than at the end of the minute.
            mForceUpdate = true;
        }
        //------------------------------------------------------------------------------
        //Loads the initial data
        //
        // receives: nothing
        //
        // returns: nothing
        //------------------------------------------------------------------------------
        private void LoadInitialData()
        {
            // The bar is in Marquee style from the designer while the three loaders run.
            pb_Loading.Visible = true;
            // Addresses and waypoints are loaded before devices, because each SDeviceInfo is built
            // with mWaypoints.
            LoadAddresses();
            LoadWaypoints();
            LoadDevices();
            pb_Loading.Visible = false;
            // After loading, the bar becomes a counter with one step per device. With 20 devices,
            // the 20 StepLoading(false) calls in a Run pass fill it. Maximum is taken from the
            // device count at this point only.
            pb_Loading.Style = ProgressBarStyle.Continuous;
            pb_Loading.Value = 0;
            pb_Loading.Minimum = 0;
            pb_Loading.Maximum = mDevices.Count;
            pb_Loading.Step = 1;
        }
        //------------------------------------------------------------------------------
        //Catches and handles the event of the best fit changing
        //
        // receives: boolean if the map will fit to best fit or not
        //------------------------------------------------------------------------------
        private void mapControl1_BestFitChanged(bool inUseBestFit)
        {
            // Keeps the button in step with the map when the map itself turns best fit on or off;
            // b_BestFit has no CheckOnClick.
            b_BestFit.Checked = inUseBestFit;
        }
        //------------------------------------------------------------------------------
        //Updates the progressbar when invoked
        //
        // receives: inStop, a boolean to update the bar or not
        //------------------------------------------------------------------------------
        private void StepLoading(bool inStop)
        {
            // Run calls this from the worker thread. Invoke re-enters the method on the UI thread
            // and blocks the worker until it finishes. inStop true hides the bar and resets it to
            // 0; false shows it and advances one step, unless it is still in Marquee style.
            // Exceptions are swallowed, including those from invoking on a form that is closing.
            try
            {
                if (this.InvokeRequired)
                {
                    StepLoadingCallback d = new StepLoadingCallback(StepLoading);
                    this.Invoke(d, new object[] { inStop });
                }
                else
                {
                    pb_Loading.Visible = !inStop;
                    if (inStop)
                        pb_Loading.Value = 0;
                    else if (pb_Loading.Style != ProgressBarStyle.Marquee)
                        pb_Loading.PerformStep();
                }
            }
            catch
            {
                // no exceptions
            }
        }
        //------------------------------------------------------------------------------
        //Invoked when to update a specific device for the thread-sake of calling it
        //
        // receives: device
        //------------------------------------------------------------------------------
        private void UpdateDevice(SDeviceInfo dev)
        {
            // Marshals to the UI thread in the same way as StepLoading. There it refreshes the
            // device through dev.UpdateItems and then redraws it on the map, and the worker waits
            // until both finish. Exceptions are ignored, so one failing device does not stop Run.
            try
            {
                if (this.InvokeRequired)
                {
                    UpdateDeviceDelegate d = new UpdateDeviceDelegate(UpdateDevice);
                    this.Invoke(d, new object[] { dev });
                }
                else
                {
                    dev.UpdateItems();
                    mapControl1.UpdateDevice(dev);
                }
            }
            catch
            {
                // no exceptions
            }
        }
        //------------------------------------------------------------------------------
        //Updates the map for the thread-sake of calling it
        //
        // receives: loading, whether its laoding or not
        //------------------------------------------------------------------------------
        private void UpdatingMap(bool inLoading)
        {
            // Marshals to the UI thread and disables the Track button while inLoading is true, and
            // enables it otherwise. Exceptions are ignored.
            try
            {
                if (this.InvokeRequired)
                {
                    UpdatingMapDelegate d = new UpdatingMapDelegate(UpdatingMap);
                    this.Invoke(d, new object[] { inLoading });
                }
                else
                {
                   b_Track.Enabled = !inLoading;
                }
            }
            catch
            {
                // no exceptions
            }
        }
        //------------------------------------------------------------------------------
        //the thread that updates devices
        //
        // receives: the sender
        //------------------------------------------------------------------------------
        private void Run(object sender)
        {
            // loop until the map is closed.
            int counter = 1;
            // left is passed by reference to LoadHistories on every pass, so whatever value it
            // sets carries over to the next pass.
            DateTime left = DateTime.MinValue;
            // Cancel is set by Map_FormClosing; it is checked before each wait and before each
            // device below.
            while (!mUpdateThread.Cancel)
            {
                // Starting from 60, the counter allows 59 one-second waits before the next fetch,
                // so fetches come about a minute apart. A set reload or update flag skips the wait
                // and fetches at once.
                if (--counter > 0 && !mForceReload && !mForceUpdate)
                {
                    mUpdateThread.Wait(1000);
                }
                else
                {
                    // The counter is reset before fetching, so the minute is measured from the
                    // start of this pass.
                    counter = 60;
                    // while tracking, always get the newest updates
                    if (mTracking || mForceReload)
                    {
                        // The period comes from a combo box, so GetMinutes reads it on the UI
                        // thread.
                        int minutes = GetMinutes();
                        // load the histories for all devices
                        DateTime serverNow = DateTime.MinValue;
                        DataTable devhist = null;
                        try
                        {
                            // serverNow and left are filled by reference. If the call throws,
                            // devhist stays null and serverNow stays MinValue, and both are still
                            // handed to each device below.
                            devhist = SDeviceInfo.LoadHistories(mConnMgr, mEndDate,
                                minutes, mForceReload, ref left, ref serverNow);
                        }
                        catch
                        {
                            // no exceptions
                        }
                        // Handle each corresponding updates
                        foreach (SDeviceInfo dev in mDevices)
                        {
                            // Checked per device so that closing the form does not wait for the
                            // whole list to be processed.
                            if (mUpdateThread.Cancel)
                                break;
                            StepLoading(false);
                            bool update = false;
                            // The UI is touched only when the history load or the login status
                            // load reports a change for this device.
                            if (dev.LoadHistory(devhist, mEndDate, serverNow, mForceReload))
                                update = true;
                            if (dev.LoadLoginStatus(mConnMgr, mForceReload))
                                update = true;
                            if (update)
                                UpdateDevice(dev);
                        }
                        // Hides the bar and resets it to 0 once every device has been visited or
                        // the loop has been cancelled.
                        StepLoading(true);
                    }
                    // Cleared after the pass, so the next pass fetches normally again.
                    mForceReload = false;
                }
            }
        }
        //------------------------------------------------------------------------------
        //Loads the waypoints we can access.
        //
        // receives: nothing
        //
        // returns: nothing
        //------------------------------------------------------------------------------
        private void LoadWaypoints()
        {
            // The existing list is reused and cleared, so references already handed out see the
            // new contents.
            if (mWaypoints == null)
                mWaypoints = new List<SWaypoint>();
            else
                mWaypoints.Clear();
            // An AllDivisions permission on any entry lets every waypoint through without the
            // per-row checks below.
            bool allDivs = false;
            ArrayList perms =
                Permission.LoadPermsForCurrentUser(mConnMgr, Permission.EPermissions.eView);
            foreach (Permission perm in perms)
            {
                if (perm.AllDivisions)
                {
                    allDivs = true;
                    break;
                }
            }
            // Columns shared by the three owner queries. Each query then adds the same six key and
            // division columns in the same order, which the UNION needs.
            string qStrBase = "SELECT " +
              "gm_items.PK_Index, gm_items.Barcode, gm_items.Descr," +
              "gm_items.OwnerKey, gm_items.OwnerType," +
              "gm_items.GPS_Lat, gm_items.GPS_Lon, gm_items.Radius";

            // Only active items that have both GPS coordinates are loaded.
            string where = " WHERE gm_items.Active=@Active AND " +
              "GPS_Lat IS NOT NULL AND GPS_Lon IS NOT NULL";

            // Waypoints owned by a site carry site, contract and client keys and the division of
            // all three levels; the site must have Status equal to @Active.
            string siteQueryStr = qStrBase + ",contracts.FK_Clients AS ClientKey, " +
                "contracts.PK_Index AS ContractKey, " +
                "sites.PK_Index AS SiteKey," +
                "clients.FK_Divisions AS ClientDiv, " +
                "contracts.FK_Divisions AS ConDiv, " +
                "sites.FK_Divisions AS SiteDiv " +
                "FROM gm_items INNER JOIN sites ON gm_items.OwnerKey=sites.PK_Index " +
                "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
                "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
                where +
              " AND gm_items.OwnerType=@SiteType" +
              " AND sites.Status=@Active";

            // Waypoints owned by a contract, with the site columns set to NULL; the contract
            // status must be at most @ConStatus (1).
            string conQueryStr = qStrBase + ",contracts.FK_Clients AS ClientKey, " +
                "contracts.PK_Index AS ContractKey, " +
                "NULL AS SiteKey," +
                "clients.FK_Divisions AS ClientDiv, " +
                "contracts.FK_Divisions AS ConDiv, " +
                "NULL AS SiteDiv " +
                "FROM gm_items INNER JOIN contracts " +
                "ON gm_items.OwnerKey=contracts.PK_Index " +
                "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
                where +
              " AND gm_items.OwnerType=@ContractType " +
              " AND contracts.Status<=@ConStatus";

            // Waypoints owned by a client: the owner key is the client key and only the client
            // division is filled; the client status must be at most @ClientStatus (200).
            string clientQueryStr = qStrBase + ",gm_items.OwnerKey AS ClientKey, " +
                "NULL AS ContractKey, " +
                "NULL AS SiteKey," +
                "clients.FK_Divisions AS ClientDiv, " +
                "NULL AS ConDiv, " +
                "NULL AS SiteDiv " +
                "FROM gm_items INNER JOIN clients " +
                "ON gm_items.OwnerKey=clients.PK_Index" +
                where +
              " AND gm_items.OwnerType=@ClientType " +
              " AND clients.Status<=@ClientStatus";

            // UNION also removes rows that are identical across the three parts.
            string queryStr = siteQueryStr + " UNION " + conQueryStr +
                " UNION " + clientQueryStr;

            Query waypointQuery = new Query(mConnMgr, queryStr, "gm_items", false);
             waypointQuery.AddInputParameter("@Active", true);
            waypointQuery.AddInputParameter("@SiteType", (int)PrimaryKey.EOwner.eSite);
            waypointQuery.AddInputParameter("@ContractType", (int)PrimaryKey.EOwner.eContract);
            waypointQuery.AddInputParameter("@ConStatus", 1);
            waypointQuery.AddInputParameter("@ClientType", (int)PrimaryKey.EOwner.eClient);
            waypointQuery.AddInputParameter("@ClientStatus", 200);
            DataTable dt = waypointQuery.Run();
            waypointQuery.Close();
            foreach (DataRow row in dt.Rows)
            {
                // A row is shown outright when allDivs is set; otherwise it needs a matching
                // permission.
                bool show = allDivs;
                if (!allDivs)
                {
                    PrimaryKey siteKey = null;
                    PrimaryKey conKey = null;
                    PrimaryKey clientKey = null;
                    PrimaryKey divKey = null;
                    // divKey is taken from the most specific level that has a division: site, then
                    // contract, then client. For example, a site waypoint with a null SiteDiv and
                    // a ConDiv of 7 uses 7.
                    if (!row.IsNull("SiteKey"))
                    {
                        siteKey = new PrimaryKey(row, "SiteKey");
                        if (divKey == null && !row.IsNull("SiteDiv"))
                            divKey = new PrimaryKey(row, "SiteDiv");
                    }
                    if (!row.IsNull("ContractKey"))
                    {
                        conKey = new PrimaryKey(row, "ContractKey");
                        if (divKey == null && !row.IsNull("ConDiv"))
                            divKey = new PrimaryKey(row, "ConDiv");
                    }
                    if (!row.IsNull("ClientKey"))
                    {
                        clientKey = new PrimaryKey(row, "ClientKey");
                        if (divKey == null && !row.IsNull("ClientDiv"))
                            divKey = new PrimaryKey(row, "ClientDiv");
                    }
                    // Each permission is tested only at its most specific scope (site, contract,
                    // client, then division). The loop stops at the first one that grants access.
                    // A permission with no scope leaves show unchanged.
                    foreach (Permission perm in perms)
                    {
                        if (perm.AllDivisions)
                        {
                            show = true;
                        }
                        else if (perm.Site != null)
                        {
                            show = perm.Site == siteKey;
                        }
                        else if (perm.Contract != null)
                        {
                            show = perm.Contract == conKey;
                        }
                        else if (perm.Client != null)
                        {
                            show = perm.Client == clientKey;
                        }
                        else if (perm.Division != null)
                        {
                            show = perm.Division == divKey;
                        }
                        if (show)
                            break;
                    }
                }
                if (show)
                {
                    // SWaypoint is built straight from the joined row.
                    SWaypoint wpt = new SWaypoint(row);
                    mWaypoints.Add(wpt);
                }
            }
            // The map gets the filtered list.
            mapControl1.SetWaypoints(mWaypoints);
        }
        //------------------------------------------------------------------------------
        //Adds the addresses to our data table
        //
        // receives: dt, the data table
        //------------------------------------------------------------------------------
        private void AddAddresses(DataTable dt)
        {
            // Merges query rows into mAddresses and skips any key that is already present.
            // LoadAddresses can run several permission queries that return the same address. The
            // duplicate check is a linear scan per row.
            foreach (DataRow row in dt.Rows)
            {
                PrimaryKey pk = new PrimaryKey(row);
                bool found = false;
                foreach (POI pt in mAddresses)
                {
                    if (pk == pt.AddrKey)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // Name and Descr are combined when Descr is non-empty and differs from Name.
                    // For example, Name "Main Gate" with Descr "North" gives "Main Gate (North)".
                    string descr = row["Name"] as string;
                    string extra = row["Descr"] as string;
                    if (extra.Length > 0 && String.Compare(descr, extra) != 0)
                        descr = String.Format("{0} ({1})", row["Name"], row["Descr"]);
                    POI poi = null;
                    // With no stored latitude, POI.Create builds candidates from the street
                    // address. Only a single candidate is used, so zero or several results leave
                    // the address off the map.
                    if (row.IsNull("GPS_Lat"))
                    {
                        List<POI> pois = POI.Create(pk, descr, row["Address"] as string,
                          row["City"] as string, row["State"] as string,
                          row["Zip"] as string, POI.EStyle.eSiteAddr, true, mConnMgr);
                        if (pois != null && pois.Count == 1)
                            poi = (pois)[0];
                    }
                    else
                    {
                        // Stored coordinates are used directly.
                        poi = new POI(pk, descr,
                            (double)row["GPS_Lat"], (double)row["GPS_Lon"], POI.EStyle.eSiteAddr);
                    }
                    if (poi != null)
                        mAddresses.Add(poi);
                }
            }
        }
        //------------------------------------------------------------------------------
        //Loads the addresses
        //
        // receives: nothing
        //
        // returns: nothing
        //------------------------------------------------------------------------------
        private void LoadAddresses()
        {
            // A fresh list every time, unlike the waypoint and device lists, which are cleared and
            // reused.
            mAddresses = new List<POI>();
           
            ArrayList perms =
                Permission.LoadPermsForCurrentUser(mConnMgr, Permission.EPermissions.eView);
            // Only addresses attached to sites are loaded. The client status must be below 300,
            // the contract status below 2, and the site must be active.
            string queryStr = "SELECT addresses.PK_Index, addresses.GPS_Lat, addresses.GPS_Lon,"+
              "addresses.Descr, sites.Name, "+
              " addresses.Address, addresses.City, addresses.State, addresses.Zip "+
              "FROM addresses INNER JOIN sites ON addresses.FK_Sites=sites.PK_Index "+
              "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index "+
              "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index "+
              "WHERE addresses.FK_Sites IS NOT NULL "+
              "AND clients.Status<@ClientStatus " +
              "AND contracts.Status<@ContractStatus "+
              "AND sites.Status=@SiteStatus";
            Query aq = new Query(mConnMgr, queryStr, "addresses", false);
            // The first AllDivisions permission runs the unrestricted query once and returns, so
            // the per-scope queries below are skipped.
            foreach (Permission perm in perms)
            {
                if (perm.AllDivisions)
                {
                    aq.AddInputParameter("@ClientStatus", 300);
                    aq.AddInputParameter("@ContractStatus", 2);
                    aq.AddInputParameter("@SiteStatus", (int)HQ.Site.EStatus.eActive);
                    DataTable dt = aq.Run();
                    aq.Close();
                    AddAddresses(dt);
                    mapControl1.SetAddresses(mAddresses);
                    return;
                }
            }
            // One query is run per scoped permission. Each query is the base query plus a single
            // filter, and the results are merged through AddAddresses. Permissions with no scope
            // are skipped by the continue.
            foreach (Permission perm in perms)
            {
                if (perm.Division != null)
                {
                    // A division permission matches when the client, the contract or the site is
                    // in that division.
                    string qStr = queryStr +
                      " AND (clients.FK_Divisions=@FK_Divisions " +
                      "  OR contracts.FK_Divisions=@FK_Divisions " +
                      "  OR sites.FK_Divisions=@FK_Divisions)";
                    // The status parameters are added again after each Reset, together with the
                    // filter parameter.
                    aq.Reset(qStr);
                    aq.AddInputParameter("@FK_Divisions", perm.Division);
                }
                else if (perm.Client != null)
                {
                    string qStr = queryStr +
                      " AND contracts.FK_Clients=@FK_Clients";
                    aq.Reset(qStr);
                    aq.AddInputParameter("@FK_Clients", perm.Client);
                }
                else if (perm.Contract != null)
                {
                    string qStr = queryStr +
                      " AND sites.FK_Contracts=@FK_Contracts";
                    aq.Reset(qStr);
                    aq.AddInputParameter("@FK_Contracts", perm.Contract);
                }
                else if (perm.Site != null)
                {
                    string qStr = queryStr +
                      " AND addresses.FK_Sites=@FK_Sites";
                    aq.Reset(qStr);
                    aq.AddInputParameter("@FK_Sites", perm.Site);
                }
                else
                    continue;
                aq.AddInputParameter("@ClientStatus", 300);
                aq.AddInputParameter("@ContractStatus", 2);
                aq.AddInputParameter("@SiteStatus", (int)HQ.Site.EStatus.eActive);
                AddAddresses(aq.Run());
            }
            // The query is closed once after the last permission's run.
            aq.Close();
            mapControl1.SetAddresses(mAddresses);
        }
        //------------------------------------------------------------------------------
        //load the devices
        //
        // receives: nothing
        //
        // returns: nothing
        //------------------------------------------------------------------------------
        private void LoadDevices()
        {
            // Cleared and reused, like mWaypoints.
            if (mDevices == null)
                mDevices = new List<SDeviceInfo>();
            else
                mDevices.Clear();
            ArrayList perms =
                Permission.LoadPermsForCurrentUser(mConnMgr, Permission.EPermissions.eView);
            // LEFT JOINs keep devices that have no phone or checkout record. Their key columns are
            // null and then match only AllDivisions permissions. Disposed devices and rows without
            // GM_DeviceID are left out, and rows are ordered by device id.
            string queryStr = "SELECT serialnumbers.PK_Index, " +
              "serialnumbers.GM_DeviceID, serialnumbers.GM_Version, " +
              "eq_phones.PhoneNumber, eq_phones.PrivateID, " +
              "eq_checkout.FK_Clients, eq_checkout.FK_Contracts, eq_checkout.FK_Sites, " +
              "clients.Name AS ClientName, " +
              "contracts.Name AS ContractName, " +
              "sites.Name AS SiteName " +
              "FROM serialnumbers "+
              "LEFT JOIN eq_phones ON eq_phones.FK_SerialNumbers=serialnumbers.PK_Index "+
              "LEFT JOIN eq_checkout ON "+
              "   eq_checkout.FK_SerialNumbers=serialnumbers.PK_Index "+
              "LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index " +
              "LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index " +
              "LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index "+
              "WHERE serialnumbers.GM_DeviceID IS NOT NULL " + 
              "   AND serialnumbers.Disposed=@Disposed ORDER BY GM_DeviceID";
            Query sq = new Query(mConnMgr, queryStr, "serialnumbers", false);
            sq.AddInputParameter("@Disposed", false);
            DataTable table = sq.Run();
            sq.Close();
            // Counts only the devices that are shown, so the index given to SDeviceInfo runs 0, 1,
            // 2 and so on in mDevices order.
            int i = 0;
            foreach (DataRow row in table.Rows)
            {
                PrimaryKey clientKey = null;
                PrimaryKey conKey = null;
                PrimaryKey sitKey = null;
                // Keys from the checkout record; any of the three may be null.
                if (!row.IsNull("FK_Sites"))
                    sitKey = new PrimaryKey(row, "FK_Sites");
                if (!row.IsNull("FK_Contracts"))
                    conKey = new PrimaryKey(row, "FK_Contracts");
                if (!row.IsNull("FK_Clients"))
                    clientKey = new PrimaryKey(row, "FK_Clients");
                // Unlike waypoints, devices start hidden and need at least one granting
                // permission.
                bool show = false;
                foreach (Permission perm in perms)
                {
                    if (perm.AllDivisions)
                    {
                        show = true;
                    }
                    else if (perm.Site != null)
                    {
                        show = perm.Site == sitKey;
                    }
                    else if (perm.Contract != null)
                    {
                        // A contract permission matches a device checked out to the contract
                        // itself, or to a site whose FK_Contracts is that contract; the second
                        // case is looked up with one query.
                        show = perm.Contract == conKey;
                        if (!show && sitKey != null)
                        {
                            // queryStr can be reused because the device list query has already
                            // been run and its table is held.
                            queryStr =
                              "SELECT sites.PK_Index "+
                              "FROM sites "+
                              "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
                              "WHERE sites." + PrimaryKey.WhereClause +
                              "    AND sites.FK_Contracts=@FK_Contracts";
                            sq = new Query(mConnMgr, queryStr, "sites", false);
                            sitKey.AddWhereParms(sq);
                            sq.AddInputParameter("@FK_Contracts", perm.Contract);
                            DataTable t = sq.Run();
                            sq.Close();
                            show = t.Rows.Count > 0;
                        }
                    }
                    else if (perm.Client != null)
                    {
                        // A client permission first compares the client key directly. Failing
                        // that, it checks through the device's site (site to contract to client)
                        // or else through its contract. With neither, continue moves on to the
                        // next permission.
                        show = perm.Client == clientKey;
                        if (!show)
                        {
                            if (sitKey != null)
                            {
                                queryStr =
                                "SELECT sites.PK_Index "+
                                "FROM sites " +
                                "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
                                "WHERE sites." + PrimaryKey.WhereClause +
                                "    AND contracts.FK_Clients=@FK_Clients";
                                sq = new Query(mConnMgr, queryStr, "sites", false);
                                sitKey.AddWhereParms(sq);
                            }
                            else if (conKey != null)
                            {
                                queryStr =
                                "SELECT contracts.PK_Index "+
                                "FROM contracts " +
                                "WHERE contracts." + PrimaryKey.WhereClause +
                                "    AND contracts.FK_Clients=@FK_Clients";
                                sq = new Query(mConnMgr, queryStr, "contracts", false);
                                conKey.AddWhereParms(sq);
                            }
                            else
                                continue;
                            sq.AddInputParameter("@FK_Clients", perm.Client);
                            DataTable t = sq.Run();
                            sq.Close();
                            show = t.Rows.Count > 0;
                        }
                    }
                    else if (perm.Division != null)
                    {
                        // A division permission is checked through the most specific assignment. A
                        // site matches if the site, its contract or its client is in the division;
                        // a contract matches through itself or its client; a client matches
                        // through itself. With no assignment, continue moves on to the next
                        // permission.
                        if (sitKey != null)
                        {
                            queryStr =
                              "SELECT sites.PK_Index "+
                              "FROM sites "+
                              "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index "+
                              "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index "+
                              "WHERE sites." + PrimaryKey.WhereClause +
                              "    AND ((sites.FK_Divisions IS NOT NULL AND sites.FK_Divisions=@FK_Divisions) "+
                              "      OR (contracts.FK_Divisions IS NOT NULL AND contracts.FK_Divisions=@FK_Divisions) "+
                              "      OR (clients.FK_Divisions=@FK_Divisions))";
                            sq = new Query(mConnMgr, queryStr, "sites", false);
                            sitKey.AddWhereParms(sq);
                        }
                        else if (conKey != null)
                        {
                            queryStr =
                              "SELECT contracts.PK_Index "+
                              "FROM contracts INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index "+
                              "WHERE contracts." + PrimaryKey.WhereClause +
                              "    AND ((contracts.FK_Divisions IS NOT NULL AND contracts.FK_Divisions=@FK_Divisions) "+
                              "      OR (clients.FK_Divisions=@FK_Divisions))";
                            sq = new Query(mConnMgr, queryStr, "contracts", false);
                            conKey.AddWhereParms(sq);
                        }
                        else if (clientKey != null)
                        {
                            queryStr = 
                              "SELECT clients.PK_Index FROM clients WHERE clients." + PrimaryKey.WhereClause +
                              "    AND clients.FK_Divisions=@FK_Divisions";
                            sq = new Query(mConnMgr, queryStr, "clients", false);
                            clientKey.AddWhereParms(sq);
                        }
                        else
                            continue;
                        // Each such check costs one database round trip per device and permission.
                        sq.AddInputParameter("@FK_Divisions", perm.Division);
                        DataTable t = sq.Run();
                        sq.Close();
                        show = t.Rows.Count > 0;
                    }
                    // The first granting permission ends the search for this device.
                    if (show)
                        break;
                }
                if (show)
                {
                    // Each shown device goes into both the list view and mDevices, which DoSearch
                    // later rebuilds the list from.
                    SDeviceInfo dev = new SDeviceInfo(mConnMgr, row, i++, mWaypoints);
                    lv_Devices.Items.Add(dev);
                    mDevices.Add(dev);
                    // The tooltip lists the phone number, the private ID, or both when present;
                    // with neither, no tooltip is set.
                    if (dev.PhoneNumber != null && dev.PrivateID != null)
                        dev.ToolTipText = String.Format("Phone: {0}\nPrivateID: {1}",
                            dev.PhoneNumber, dev.PrivateID);
                    else if (dev.PhoneNumber != null)
                        dev.ToolTipText = String.Format("Phone: {0}", dev.PhoneNumber);
                    else if (dev.PrivateID != null)
                        dev.ToolTipText = String.Format("PrivateID: {0}", dev.PrivateID);
                }
            }
            // The map gets the same device objects as the list, so UpdateDevice changes are seen
            // by both.
            mapControl1.SetDevices(mDevices);
        }

        private delegate int GetMinutesDelegate();

        /// <summary>
        /// Called from the worker thread: Invoke runs this same method on the UI thread and returns
        /// the boxed int. Any exception gives 60, the same as the combo box default.
        /// </summary>
        private int GetMinutes()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    GetMinutesDelegate d = new GetMinutesDelegate(GetMinutes);
                    return (int)this.Invoke(d, new object[] { });
                }
                else
                    return Minutes;
            }
            catch
            {
                return 60;
            }
        }
        //------------------------------------------------------------------------------
        //Retrieves the setting for how many minutes to show going backward from the end.
        //
        // NOTE: called from GetMinutes()
        //
        // receives: nothing
        //
        // returns: an int that are the minutes that were selected for devices to show
        //------------------------------------------------------------------------------
        private int Minutes
        {
            get
            { 
                // With no selection the window is 60 minutes.
                if (cb_TimePeriod.SelectedIndex < 0)
                    return 60;
                int mins = 60;
                // Indices 0 to 11 map to 1, 15, 30, 45, 60, 120, 240, 480, 720, 960, 1440 and 2880
                // minutes. For example, index 10 gives 1440, one day. Any other index falls back
                // to 60.
                switch (cb_TimePeriod.SelectedIndex)
                {
                    case 0:
                        mins = 1;
                        break;
                    case 1:
                        mins = 15;
                        break;
                    case 2:
                        mins = 30;
                        break;
                    case 3:
                        mins = 45;
                        break;
                    case 4:
                        mins = 60;
                        break;
                    case 5:
                        mins = 120;
                        break;
                    case 6:
                        mins = 240;
                        break;
                    case 7:
                        mins = 480;
                        break;
                    case 8:
                        mins = 720;
                        break;
                    case 9:
                        mins = 960;
                        break;
                    case 10:
                        mins = 1440;
                        break;
                    case 11:
                        mins = 2880;
                        break;
                }
                return mins;
            }
        }

        /// <summary>
        /// Returns the local current time each time it is read.
        /// </summary>
        private DateTime EndDate
        {
            get { return DateTime.Now; }
        }

        private void cb_TimePeriod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores changes made before devices exist, such as the constructor's initial
            // selection.
            if (mDevices == null || mDevices.Count == 0)
                return;
            // A reload is forced even with a fixed end date, because Run fetches whenever
            // mTracking or mForceReload is set.
            mForceReload = true;
        }

        private void lv_Devices_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An empty selection is ignored, so the map keeps its last selection; b_SelectAll is
            // what clears it.
            if (lv_Devices.SelectedItems.Count == 0)
                return;
            List<SDeviceInfo> selected = new List<SDeviceInfo>();
            // The list only ever holds SDeviceInfo items, added by LoadDevices and DoSearch, so
            // the cast holds.
            foreach (SDeviceInfo dev in lv_Devices.SelectedItems)
            {
                selected.Add(dev);
            }
            mapControl1.SetSelection(selected);
        }

        private void Map_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The loop in Run sees the flag at its next wait or its next device; closing does not
            // wait for the thread to end.
            mUpdateThread.Cancel = true;
        }

        private void b_ShowWaypoints_Click(object sender, EventArgs e)
        {
            // With CheckOnClick, the button has already flipped its Checked state when Click
            // fires, so the map takes the new state. The same holds for the other layer toggles
            // below.
            mapControl1.ShowWaypoints = b_ShowWaypoints.Checked;
        }

        private void b_ShowBarcodes_Click(object sender, EventArgs e)
        {
            mapControl1.ShowBarcodes = b_ShowBarcodes.Checked;
        }

        private void b_BestFit_Click(object sender, EventArgs e)
        {
            // Fits the view once. The button's checked look is driven by the map through
            // mapControl1_BestFitChanged.
            mapControl1.BestFit();
        }

        private void b_Sites_Click(object sender, EventArgs e)
        {
            mapControl1.ShowAddresses = b_Sites.Checked;
        }

        private void b_ShowRoutes_Click(object sender, EventArgs e)
        {
            mapControl1.ShowRoutes = b_ShowRoutes.Checked;
        }

        private void b_HighlightRoutes_Click(object sender, EventArgs e)
        {
            mapControl1.HighlightRoutes = b_HighlightRoutes.Checked;
        }

        private void b_ShowLabels_Click(object sender, EventArgs e)
        {
            mapControl1.ShowLabels = b_ShowLabels.Checked;
        }

        private void lv_Devices_DoubleClick(object sender, EventArgs e)
        {
            if (lv_Devices.SelectedItems.Count == 0)
                return;
            // Only the first selected device is shown, in a modal dialog with the shared waypoint
            // list.
            RouteDetail details =
                new RouteDetail((SDeviceInfo)lv_Devices.SelectedItems[0], mWaypoints);
            details.ShowDialog(this);
        }

        private void b_SetDate_Click(object sender, EventArgs e)
        {
            // Tracking is paused while the dialog is open, so Run does not fetch unless a reload
            // is already flagged.
            bool wasTracking = mTracking;
            mTracking = false;
            DateTime? initial = mEndDate;
            // The dialog starts at the current end date, or at the current time when tracking.
            if (!initial.HasValue)
                initial = DateTime.Now;
            GetOneDate dlg = new GetOneDate(
                "Select the latest date/time to view:", initial, true);
            // Cancel, or no time chosen, restores the earlier tracking state and leaves the end
            // date as it was.
            if (dlg.ShowDialog(this) == DialogResult.Cancel || !dlg.GetTime.HasValue)
            {
                mTracking = wasTracking;
                return;
            }
            mEndDate = dlg.GetDate;
            l_Date.Text = String.Format("{0} {1}", 
                mEndDate.Value.ToShortDateString(), mEndDate.Value.ToShortTimeString());
            // mTracking stays false. Run fetches once for the new end date and then fetches
            // nothing more until tracking resumes.
            mForceReload = true;
        }

        private void b_Track_Click(object sender, EventArgs e)
        {
            // Clearing the end date and forcing a reload makes Run refetch the latest data at
            // once.
            mEndDate = null;
            mTracking = true;
            mForceReload = true;
            l_Date.Text = "Tracking";
        }

        private void Map_ResizeEnd(object sender, EventArgs e)
        {
            // Runs once when a resize drag ends, rather than at every size step.
            mapControl1.ParentSizeChanged();
        }

        private void GMMap_SizeChanged(object sender, EventArgs e)
        {
        }

        private void b_EditEmp_Click(object sender, EventArgs e)
        {
            // Opens one employee window for each selected device, using the device's EmpKey.
            foreach (SDeviceInfo dev in lv_Devices.SelectedItems)
                EditEmployee.GetWindow(dev.EmpKey, mConnMgr, mMainForm);
        }

        private void b_EmpAddr_Click(object sender, EventArgs e)
        {
            mapControl1.ShowEmpAddresses = b_EmpAddr.Checked;
        }

        private void b_SelectAll_Click(object sender, EventArgs e)
        {
            // Clearing raises lv_Devices_SelectedIndexChanged, which returns at once on an empty
            // selection. The map is therefore cleared explicitly with null.
            lv_Devices.SelectedItems.Clear();
            mapControl1.SetSelection(null);
        }
        //------------------------------------------------------------------------------
        //Cleans up any resources being used.
        //
        // receives: disposing
        //------------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            // Standard designer disposal; the update thread is stopped only through
            // Map_FormClosing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        //------------------------------------------------------------------------------
        // Inits the components
        //------------------------------------------------------------------------------
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GMMap));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.p_Map = new System.Windows.Forms.Panel();
            this.mapControl1 = new HQ.Guardsman.GMMapControl();
            this.lv_Devices = new System.Windows.Forms.ListView();
            this.ch_Device = new System.Windows.Forms.ColumnHeader();
            this.ch_AssignLocation = new System.Windows.Forms.ColumnHeader();
            this.ch_Employee = new System.Windows.Forms.ColumnHeader();
            this.ch_Start = new System.Windows.Forms.ColumnHeader();
            this.ch_LastUpdate = new System.Windows.Forms.ColumnHeader();
            this.ch_Waypoint = new System.Windows.Forms.ColumnHeader();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_BestFit = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.b_Sites = new System.Windows.Forms.ToolStripButton();
            this.b_ShowWaypoints = new System.Windows.Forms.ToolStripButton();
            this.b_ShowBarcodes = new System.Windows.Forms.ToolStripButton();
            this.b_ShowRoutes = new System.Windows.Forms.ToolStripButton();
            this.b_HighlightRoutes = new System.Windows.Forms.ToolStripButton();
            this.b_ShowLabels = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.cb_TimePeriod = new System.Windows.Forms.ToolStripComboBox();
            this.b_SetDate = new System.Windows.Forms.ToolStripButton();
            this.b_Track = new System.Windows.Forms.ToolStripButton();
            this.l_Date = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.b_EditEmp = new System.Windows.Forms.ToolStripButton();
            this.b_EmpAddr = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.b_SelectAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.t_Search = new System.Windows.Forms.ToolStripTextBox();
            this.pb_Loading = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.p_Map.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            // 
            // toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Map);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Devices);
            // 
            // toolStripContainer1.LeftToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.RightToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // p_Map
            // 
            resources.ApplyResources(this.p_Map, "p_Map");
            this.p_Map.Controls.Add(this.mapControl1);
            this.p_Map.Name = "p_Map";
            // 
            // mapControl1
            // 
            resources.ApplyResources(this.mapControl1, "mapControl1");
            this.mapControl1.HighlightRoutes = true;
            this.mapControl1.Name = "mapControl1";
            this.mapControl1.ReadyToLoad = false;
            this.mapControl1.ShowAddresses = true;
            this.mapControl1.ShowBarcodes = false;
            this.mapControl1.ShowEmpAddresses = true;
            this.mapControl1.ShowLabels = true;
            this.mapControl1.ShowRoutes = true;
            this.mapControl1.ShowWaypoints = true;
            // 
            // lv_Devices
            // 
            resources.ApplyResources(this.lv_Devices, "lv_Devices");
            this.lv_Devices.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Device,
            this.ch_AssignLocation,
            this.ch_Employee,
            this.ch_Start,
            this.ch_LastUpdate,
            this.ch_Waypoint});
            this.lv_Devices.FullRowSelect = true;
            this.lv_Devices.Name = "lv_Devices";
            this.lv_Devices.ShowItemToolTips = true;
            this.lv_Devices.UseCompatibleStateImageBehavior = false;
            this.lv_Devices.View = System.Windows.Forms.View.Details;
            this.lv_Devices.SelectedIndexChanged += new System.EventHandler(this.lv_Devices_SelectedIndexChanged);
            this.lv_Devices.DoubleClick += new System.EventHandler(this.lv_Devices_DoubleClick);
            // 
            // ch_Device
            // 
            resources.ApplyResources(this.ch_Device, "ch_Device");
            // 
            // ch_AssignLocation
            // 
            resources.ApplyResources(this.ch_AssignLocation, "ch_AssignLocation");
            // 
            // ch_Employee
            // 
            resources.ApplyResources(this.ch_Employee, "ch_Employee");
            // 
            // ch_Start
            // 
            resources.ApplyResources(this.ch_Start, "ch_Start");
            // 
            // ch_LastUpdate
            // 
            resources.ApplyResources(this.ch_LastUpdate, "ch_LastUpdate");
            // 
            // ch_Waypoint
            // 
            resources.ApplyResources(this.ch_Waypoint, "ch_Waypoint");
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_BestFit,
            this.toolStripSeparator1,
            this.b_Sites,
            this.b_ShowWaypoints,
            this.b_ShowBarcodes,
            this.b_ShowRoutes,
            this.b_HighlightRoutes,
            this.b_ShowLabels,
            this.toolStripSeparator2,
            this.cb_TimePeriod,
            this.b_SetDate,
            this.b_Track,
            this.l_Date,
            this.toolStripSeparator3,
            this.b_EditEmp,
            this.b_EmpAddr,
            this.toolStripSeparator4,
            this.b_SelectAll,
            this.toolStripSeparator5,
            this.toolStripLabel1,
            this.t_Search,
            this.pb_Loading});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // b_BestFit
            // 
            resources.ApplyResources(this.b_BestFit, "b_BestFit");
            this.b_BestFit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_BestFit.Name = "b_BestFit";
            this.b_BestFit.Click += new System.EventHandler(this.b_BestFit_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // b_Sites
            // 
            resources.ApplyResources(this.b_Sites, "b_Sites");
            this.b_Sites.CheckOnClick = true;
            this.b_Sites.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_Sites.Name = "b_Sites";
            this.b_Sites.Click += new System.EventHandler(this.b_Sites_Click);
            // 
            // b_ShowWaypoints
            // 
            resources.ApplyResources(this.b_ShowWaypoints, "b_ShowWaypoints");
            this.b_ShowWaypoints.CheckOnClick = true;
            this.b_ShowWaypoints.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_ShowWaypoints.Name = "b_ShowWaypoints";
            this.b_ShowWaypoints.Click += new System.EventHandler(this.b_ShowWaypoints_Click);
            // 
            // b_ShowBarcodes
            // 
            resources.ApplyResources(this.b_ShowBarcodes, "b_ShowBarcodes");
            this.b_ShowBarcodes.CheckOnClick = true;
            this.b_ShowBarcodes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_ShowBarcodes.Name = "b_ShowBarcodes";
            this.b_ShowBarcodes.Click += new System.EventHandler(this.b_ShowBarcodes_Click);
            // 
            // b_ShowRoutes
            // 
            resources.ApplyResources(this.b_ShowRoutes, "b_ShowRoutes");
            this.b_ShowRoutes.Checked = true;
            this.b_ShowRoutes.CheckOnClick = true;
            this.b_ShowRoutes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.b_ShowRoutes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_ShowRoutes.Name = "b_ShowRoutes";
            this.b_ShowRoutes.Click += new System.EventHandler(this.b_ShowRoutes_Click);
            // 
            // b_HighlightRoutes
            // 
            resources.ApplyResources(this.b_HighlightRoutes, "b_HighlightRoutes");
            this.b_HighlightRoutes.Checked = true;
            this.b_HighlightRoutes.CheckOnClick = true;
            this.b_HighlightRoutes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.b_HighlightRoutes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_HighlightRoutes.Name = "b_HighlightRoutes";
            this.b_HighlightRoutes.Click += new System.EventHandler(this.b_HighlightRoutes_Click);
            // 
            // b_ShowLabels
            // 
            resources.ApplyResources(this.b_ShowLabels, "b_ShowLabels");
            this.b_ShowLabels.Checked = true;
            this.b_ShowLabels.CheckOnClick = true;
            this.b_ShowLabels.CheckState = System.Windows.Forms.CheckState.Checked;
            this.b_ShowLabels.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_ShowLabels.Name = "b_ShowLabels";
            this.b_ShowLabels.Click += new System.EventHandler(this.b_ShowLabels_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // cb_TimePeriod
            // 
            resources.ApplyResources(this.cb_TimePeriod, "cb_TimePeriod");
            this.cb_TimePeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_TimePeriod.Items.AddRange(new object[] {
            resources.GetString("cb_TimePeriod.Items"),
            resources.GetString("cb_TimePeriod.Items1"),
            resources.GetString("cb_TimePeriod.Items2"),
            resources.GetString("cb_TimePeriod.Items3"),
            resources.GetString("cb_TimePeriod.Items4"),
            resources.GetString("cb_TimePeriod.Items5"),
            resources.GetString("cb_TimePeriod.Items6"),
            resources.GetString("cb_TimePeriod.Items7"),
            resources.GetString("cb_TimePeriod.Items8"),
            resources.GetString("cb_TimePeriod.Items9"),
            resources.GetString("cb_TimePeriod.Items10"),
            resources.GetString("cb_TimePeriod.Items11")});
            this.cb_TimePeriod.Name = "cb_TimePeriod";
            this.cb_TimePeriod.SelectedIndexChanged += new System.EventHandler(this.cb_TimePeriod_SelectedIndexChanged);
            // 
            // b_SetDate
            // 
            resources.ApplyResources(this.b_SetDate, "b_SetDate");
            this.b_SetDate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_SetDate.Name = "b_SetDate";
            this.b_SetDate.Click += new System.EventHandler(this.b_SetDate_Click);
            // 
            // b_Track
            // 
            resources.ApplyResources(this.b_Track, "b_Track");
            this.b_Track.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_Track.Name = "b_Track";
            this.b_Track.Click += new System.EventHandler(this.b_Track_Click);
            // 
            // l_Date
            // 
            resources.ApplyResources(this.l_Date, "l_Date");
            this.l_Date.Name = "l_Date";
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // b_EditEmp
            // 
            resources.ApplyResources(this.b_EditEmp, "b_EditEmp");
            this.b_EditEmp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_EditEmp.Name = "b_EditEmp";
            this.b_EditEmp.Click += new System.EventHandler(this.b_EditEmp_Click);
            // 
            // b_EmpAddr
            // 
            resources.ApplyResources(this.b_EmpAddr, "b_EmpAddr");
            this.b_EmpAddr.CheckOnClick = true;
            this.b_EmpAddr.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_EmpAddr.Name = "b_EmpAddr";
            this.b_EmpAddr.Click += new System.EventHandler(this.b_EmpAddr_Click);
            // 
            // toolStripSeparator4
            // 
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // b_SelectAll
            // 
            resources.ApplyResources(this.b_SelectAll, "b_SelectAll");
            this.b_SelectAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_SelectAll.Name = "b_SelectAll";
            this.b_SelectAll.Click += new System.EventHandler(this.b_SelectAll_Click);
            // 
            // toolStripSeparator5
            // 
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // toolStripLabel1
            // 
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            this.toolStripLabel1.Name = "toolStripLabel1";
            // 
            // t_Search
            // 
            resources.ApplyResources(this.t_Search, "t_Search");
            this.t_Search.Name = "t_Search";
            // 
            // pb_Loading
            // 
            resources.ApplyResources(this.pb_Loading, "pb_Loading");
            this.pb_Loading.Name = "pb_Loading";
            this.pb_Loading.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // GMMap
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.MaximizeBox = false;
            this.Name = "GMMap";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Map_FormClosing);
            this.ResizeEnd += new System.EventHandler(this.Map_ResizeEnd);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.p_Map.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
