/*
 * Hosts a map page in an embedded browser and draws on it by calling the page's script functions.
 * It draws waypoints, barcodes, addresses, per-employee addresses, and one route plus bounding box
 * per device, each in a named collection the page can show, hide or clear. Setup loads the page,
 * but nothing is drawn until MQAReady sets the ready flag; LoadMap then replays every stored list.
 * Before that point the Set methods only store their lists, because the drawing methods and
 * InvokeScript itself return early while the map isn't ready. Each redraw hides a collection,
 * clears it, adds markers, then shows it according to the matching option and the device
 * selection.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace HQ.Guardsman
{
    [ComVisible(true)]
    public partial class GMMapControl : UserControl
    {
        ConnMgr mConnMgr;
        /// <summary>
        /// Gates every script call and redraw: it stays false until MQAReady runs or the
        /// ReadyToLoad setter turns it on.
        /// </summary>
        bool mMapIsReady = false;

        /// <summary>
        /// These hold the last lists handed in by the Set methods, so LoadMap and the option
        /// setters can redraw them later. A null mSelDevices means every device counts as selected
        /// (see IsSelected).
        /// </summary>
        List<SDeviceInfo> mDevices;
        List<SWaypoint> mWaypoints;
        List<POI> mAddresses;
        List<SDeviceInfo> mSelDevices;

        // options
        bool mShowWaypoints = true;
        bool mShowAddresses = true;
        bool mShowRoutes = true;
        bool mHighlightRoutes = true;
        bool mShowLabels = true;
        bool mShowBarcodes = false;
        bool mShowEmpAddresses = true;

        /// <summary>
        /// These name the page-side collections. Route and box names get the device key's text
        /// appended, so a key whose text is 42 gives route_42 and rbox_42.
        /// </summary>
        private const string kWaypointsCollection = "allWpts";
        private const string kBarcodesCollection = "barcodes";
        private const string kAllAddrsCollections = "allAddrs";
        private const string kEmpAddrsCollections = "allEmpAddrs";
        private const string kRouteCollectionPrefix = "route_";
        private const string kRouteBoxCollectionPrefix = "rbox_";

        /// <summary>
        /// Icon indexes passed as the last argument of the page's addWaypoint function.
        /// </summary>
        const int kWaypointIcon = 0;
        const int kBarcodeIcon = 1;
        const int kAddressIcon = 2;
        const int kEmpAddressIcon = 3;
        const int kCurLocIcon = 4;
        const int kPersonIcon = 5;
        const int kDotIcon = 6;

        public GMMapControl()
        {
            InitializeComponent();
        }

        private void wb_Map_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }
        /// <summary>
        /// Turns drawing on and pushes every stored list to the page in one pass.
        /// </summary>
        public void MQAReady()
        {
            mMapIsReady = true;
            LoadMap();
        }

        /// <summary>
        /// Asks the page to convert a pixel position to coordinates. X holds latitude and Y
        /// longitude; a null reply, which also happens while the map isn't ready, gives (0,0).
        /// </summary>
        protected PointF pixToLL(dynamic pix)
        {
            PointF pt = new PointF();

            dynamic latlon = this.InvokeScript("pixToLL", pix);
            if (latlon == null)
                return pt;

            pt.X = (float)latlon.lat;
            pt.Y = (float)latlon.lng;

            return pt;
        }

        public void MQAZoomStart()
        {
        }

        public void MQAZoomEnd()
        {
        }

        public void MQADrawingStart(dynamic evt)
        {
        }

        public bool MQADrawingEnd(dynamic evt, string id)
        {
            return false;
        }

        public void MQADrawingModified(dynamic evt)
        {
        }
        public void MQADrawingMoved(dynamic evt)
        {
        }

        public void MQADrawingDeleted(dynamic evt)
        {
        }


        /// <summary>
        /// Loads the map page; drawing can start only after the page later reports readiness
        /// through MQAReady.
        /// </summary>
        public void Setup(ConnMgr inConnMgr)
        {
            mConnMgr = inConnMgr;

            SetupMapControl();
        }

        private void SetupMapControl()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The page is an embedded resource. Its GM_WIDTH and GM_HEIGHT tokens are replaced
            // below with the browser size less 20 pixels, so at the designer size of 818x613 the
            // page gets 798 and 593.
            Stream stream = assembly.GetManifestResourceStream("HQ.Guardsman.Map.html");
            StreamReader sr = new StreamReader(stream);
            string html = sr.ReadToEnd();
            stream.Close();

            wb_Map.Width = this.Width;
            wb_Map.Height = this.Height;

            wb_Map.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(wb_Map_DocumentCompleted);

            html = html.Replace("GM_WIDTH", (wb_Map.Width - 20).ToString());
            html = html.Replace("GM_HEIGHT", (wb_Map.Height - 20).ToString());
            wb_Map.DocumentText = html;
            // Exposes this control's public methods to the page script; the ComVisible attribute
            // on the class is needed for this.
            wb_Map.ObjectForScripting = this;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ReadyToLoad { get { return mMapIsReady; } set { mMapIsReady = value; } }

        /// <summary>
        /// Redraws every device route, then rebuilds the employee addresses of the selected
        /// devices.
        /// </summary>
        public void SetDevices(List<SDeviceInfo> inDevices)
        {
            mDevices = inDevices;
            BuildRoutes();
            AddEmpAddresses();
        }
        /// <summary>
        /// Redraws only this device's route. The employee addresses are rebuilt for all selected
        /// devices because they share one collection.
        /// </summary>
        public void UpdateDevice(SDeviceInfo inDevice)
        {
            BuildRoute(inDevice);
            AddEmpAddresses();
        }

        public void BestFit()
        {
            InvokeScript("resizeMapBestFit");
        }

        #region Property Get/Set Methods

        /// <summary>
        /// Each Show setter stores the option and toggles its collection at once. Before the map is
        /// ready the script call is skipped, and the stored value is applied at the next redraw.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowAddresses
        {
            get { return mShowAddresses; }
            set
            {
                mShowAddresses = value;
                InvokeScript("showCollection", kAllAddrsCollections, mShowAddresses);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowWaypoints
        {
            get { return mShowWaypoints; }
            set
            {
                mShowWaypoints = value;
                InvokeScript("showCollection", kWaypointsCollection, mShowWaypoints);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowBarcodes
        {
            get { return mShowBarcodes; }
            set
            {
                mShowBarcodes = value;
                InvokeScript("showCollection", kBarcodesCollection, mShowBarcodes);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowEmpAddresses
        {
            get { return mShowEmpAddresses; }
            set
            {
                mShowEmpAddresses = value;
                InvokeScript("showCollection", kEmpAddrsCollections, mShowEmpAddresses);
            }
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowLabels
        {
            get { return mShowLabels; }
            set
            {
                mShowLabels = value;
                InvokeScript("showCollection", kAllAddrsCollections, mShowLabels);
            }
        }

        /// <summary>
        /// Only selected devices are toggled; routes of unselected devices stay hidden whatever
        /// this value is.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowRoutes
        {
            get { return mShowRoutes; }
            set
            {
                mShowRoutes = value;
                if (mDevices == null)
                    return;
                if (!ReadyToLoad)
                    return;

                foreach (var dev in mDevices)
                {
                    if (IsSelected(dev))
                        InvokeScript("showCollection", kRouteCollectionPrefix + dev.Key.ToString(), mShowRoutes);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HighlightRoutes
        {
            get { return mHighlightRoutes; }
            set
            {
                mHighlightRoutes = value;
                if (!ReadyToLoad)
                    return;
                if (mDevices == null)
                    return;

                foreach (var dev in mDevices)
                {
                    if (IsSelected(dev))
                        InvokeScript("showCollection", kRouteBoxCollectionPrefix + dev.Key.ToString(), mHighlightRoutes);
                }
            }
        }

        public void StartShapeEditingMode()
        {
            InvokeScript("enterShapeEditingMode");
        }

        public void StopShapeEditingMode()
        {
            InvokeScript("exitShapeEditingMode");
        }

        #endregion

        public void SetWaypoints(List<SWaypoint> inWaypoints)
        {
            mWaypoints = inWaypoints;
            AddWaypoints();
        }

        public void SetAddresses(List<POI> inAddresses)
        {
            mAddresses = inAddresses;
            AddAddresses();
        }

        /// <summary>
        /// Both collections are hidden during the rebuild and shown again at the end according to
        /// ShowWaypoints and ShowBarcodes.
        /// </summary>
        private void AddWaypoints()
        {
            if (!ReadyToLoad)
                return;

            InvokeScript("showCollection", kWaypointsCollection, false);
            InvokeScript("showCollection", kBarcodesCollection, false);
					
            InvokeScript("clearCollection", kWaypointsCollection);
            InvokeScript("clearCollection", kBarcodesCollection);

            if (mWaypoints == null)
                return;

            // Waypoints without GPS are skipped, and barcode waypoints go to their own collection.
            // Any exception ends the loop early, but the collections are still shown afterwards.
            try
            {
                foreach (var wp in mWaypoints)
                {
                    if (wp.HasGPS)
                    {
                        if (wp.IsBarcode)
                        {
                            InvokeScript("addWaypoint", new object[] { kBarcodesCollection, wp.Lat, wp.Lon, wp.Name, null, kBarcodeIcon });
                        }
                        else
                        {
                            InvokeScript("addWaypoint", new object[] { kWaypointsCollection, wp.Lat, wp.Lon, wp.Name, null, kWaypointIcon });
                        }
                    }
                }
            }
            catch
            {
            }

            InvokeScript("showCollection", kWaypointsCollection, mShowWaypoints);
            InvokeScript("showCollection", kBarcodesCollection, mShowBarcodes);
        }

        /// <summary>
        /// Rebuilds the address collection from mAddresses; a null list leaves the collection
        /// cleared and hidden.
        /// </summary>
        private void AddAddresses()
        {
            if (!ReadyToLoad)
                return;

            InvokeScript("showCollection", kAllAddrsCollections, false);
            InvokeScript("clearCollection", kAllAddrsCollections);

            if (mAddresses == null)
                return;
            foreach (var a in mAddresses)
            {
                InvokeScript("addWaypoint", new object[] { kAllAddrsCollections, a.Lat, a.Lon, a.Name, null, kAddressIcon });
            }

            InvokeScript("showCollection", kAllAddrsCollections, mShowAddresses);
        }

        /// <summary>
        /// Employee addresses come only from selected devices that have both an EmpKey and an
        /// address list. A null device list leaves the collection cleared and hidden.
        /// </summary>
        private void AddEmpAddresses()
        {
            if (!ReadyToLoad)
                return;

            InvokeScript("showCollection", kEmpAddrsCollections, false);
            InvokeScript("clearCollection", kEmpAddrsCollections);

            if (mDevices == null)
                return;

            foreach (var dev in mDevices)
            {
                if (IsSelected(dev))
                {
                    if (dev.EmpKey != null && dev.Addresses != null)
                    {
                        foreach (var a in dev.Addresses)
                        {
                            InvokeScript("addWaypoint", new object[] { kEmpAddrsCollections, a.Lat, a.Lon, a.Name, null, kEmpAddressIcon });
                        }
                    }
                }
            }

            InvokeScript("showCollection", kEmpAddrsCollections, mShowEmpAddresses);
        }

        /// <summary>
        /// Toggles each device's existing route and box by option and selection without rebuilding
        /// them. It then rebuilds the employee addresses and refits the view; the selection is
        /// stored even when the map isn't ready.
        /// </summary>
        public void SetSelection(List<SDeviceInfo> inDevices)
        {
            mSelDevices = inDevices;
            if (!ReadyToLoad)
                return;

            if (mDevices != null)
            {
                foreach (var dev in mDevices)
                {
                    string collName = dev.Key.ToString();
                    bool isSel = IsSelected(dev);
                    InvokeScript("showCollection", kRouteCollectionPrefix + collName, mShowRoutes && isSel);
                    InvokeScript("showCollection", kRouteBoxCollectionPrefix + collName, HighlightRoutes && isSel);
                }
            }

            AddEmpAddresses();
            InvokeScript("resizeMapBestFit");
        }

        /// <summary>
        /// Matches with ==. A null selection selects every device, and an empty list selects none.
        /// </summary>
        public bool IsSelected(SDeviceInfo inDev)
        {
            if (mSelDevices == null)
                return true;
            foreach (var dev in mSelDevices)
                if (dev == inDev)
                    return true;

            return false;
        }
        /// <summary>
        /// Returns false only when no device list has been set.
        /// </summary>
        private bool BuildRoutes()
        {
            if (mDevices == null)
                return false;
            foreach (var dev in mDevices)
            {
                BuildRoute(dev);
            }

            return true;
        }

        /// <summary>
        /// Rebuilds one device's route: a marker for each valid fix, a connecting line and a
        /// bounding box. A fix is valid when it has GPS, lies within ±90/±180, and neither
        /// coordinate is within 0.001 of zero.
        /// </summary>
        private void BuildRoute(SDeviceInfo dev)
        {
            if (!ReadyToLoad)
                return;

            string collName = dev.Key.ToString();
            bool isSel = IsSelected(dev);

            InvokeScript("showCollection", kRouteCollectionPrefix + collName, false);
            InvokeScript("showCollection", kRouteBoxCollectionPrefix + collName, false);

            InvokeScript("clearCollection", kRouteCollectionPrefix + collName);
            InvokeScript("clearCollection", kRouteBoxCollectionPrefix + collName);

            int idx = 0;

            Color col = Color.Black;
            // The colour cycles every 8 device indexes; for example, DevIndex 10 gives 10 % 8 = 2,
            // which is blue. A negative index gives a negative remainder, matches no case and
            // keeps black.
            int i = (dev.DevIndex % 8);
            switch (i)
            {
                case 0: col = Color.Red; break;
                case 1: col = Color.Green; break;
                case 2: col = Color.Blue; break;
                case 3: col = Color.DarkGray; break;
                case 4: col = Color.Cyan; break;
                case 5: col = Color.Magenta; break;
                case 6: col = Color.Orange; break;
                case 7: col = Color.Navy; break;
            }

            // Find the last good GPS position
            SDevHistory firstHist = null;
            // Applies the same validity filter as the drawing loop below.
            for (var j = 0; j < dev.History.Count; j++)
            {
                SDevHistory hist = dev.History[j];
                if (!hist.HasGPS)
                    continue;
                if (hist.Lat > 90 || hist.Lat < -90)
                    continue;
                if (hist.Lon > 180 || hist.Lon < -180)
                    continue;

                // dismiss 0.0 location
                if (hist.Lat < 1E-3 && hist.Lat > -1E-3)
                    continue;
                if (hist.Lon < 1E-3 && hist.Lon > -1E-3)
                    continue;

                firstHist = hist;
            }

            // The bounds start inverted so that the first valid fix sets all four.
            double minLat = 90;
            double maxLat = -90;
            double minLon = 180;
            double maxLon = -180;
            StringBuilder sb = new StringBuilder();

            // Add all of the waypoints
            PrimaryKey lastEmpKey = null;
            for (var j = 0; j < dev.History.Count; j++)
            {
                SDevHistory hist = dev.History[j];

                if (!hist.HasGPS)
                    continue;
                if (hist.Lat > 90 || hist.Lat < -90)
                    continue;
                if (hist.Lon > 180 || hist.Lon < -180)
                    continue;

                // dismiss 0.0 location
                if (hist.Lat < 1E-3 && hist.Lat > -1E-3)
                    continue;
                if (hist.Lon < 1E-3 && hist.Lon > -1E-3)
                    continue;

                // Draws a person marker when the fix's EmpKey differs (by !=) from lastEmpKey.
                // lastEmpKey starts null and changes only here, and the first valid fix always
                // gets a time dot because idx is 0.
                if (idx > 0 && lastEmpKey != hist.EmpKey)
                {
                    InvokeScript("addWaypoint", new object[] { kRouteCollectionPrefix + collName, hist.Lat, hist.Lon, hist.EmpName, null, kPersonIcon });
                    lastEmpKey = hist.EmpKey;
                }
                else
                {
                    InvokeScript("addWaypoint", new object[] { kRouteCollectionPrefix + collName, hist.Lat, hist.Lon, hist.DateTime.ToShortTimeString(), null, kDotIcon });
                }

                idx++;

                firstHist = hist;

                // Builds comma-joined lat,lon pairs, so two fixes give "40.1,-74.2,40.3,-74.5";
                // the leading comma is skipped for the first fix.
                sb.AppendFormat("{0}{1},{2}", (idx > 1) ? "," : "", hist.Lat, hist.Lon);

                if (hist.Lat < minLat)
                    minLat = hist.Lat;
                if (hist.Lat > maxLat)
                    maxLat = hist.Lat;
                if (hist.Lon < minLon)
                    minLon = hist.Lon;
                if (hist.Lon > maxLon)
                    maxLon = hist.Lon;
            }

            string pointsStr = sb.ToString();

            // clr1 drops the alpha byte, and clr2 roughly halves each channel through the 0x7F
            // mask. Red gives #FF0000 and #7F0000.
            string clr1 = string.Format("#{0:X}", col.ToArgb() & 0xFFFFFF);
            string clr2 = string.Format("#{0:X}", col.ToArgb() & 0x7F7F7F);

            // The current-location marker sits on the last valid fix and is labelled with the
            // device's employee name.
            if (firstHist != null)
                InvokeScript("addWaypoint", new object[] { kRouteCollectionPrefix + collName, firstHist.Lat, firstHist.Lon, dev.EmpName, null, kCurLocIcon });
            // The line and the box need at least two fixes. The route collection is shown only if
            // it has at least one fix and the device is selected.
            if (idx > 1)
                InvokeScript("addLine", new object[] { kRouteCollectionPrefix + collName, pointsStr, clr1 });
            InvokeScript("showCollection", kRouteCollectionPrefix + collName, isSel && mShowRoutes && idx > 0);

            collName = kRouteBoxCollectionPrefix + dev.Key.ToString();
            if (idx > 1)
            {
                InvokeScript("addRect", new object[] { collName, clr1, clr2, maxLat, maxLon, minLat, minLon });
                InvokeScript("showCollection", collName, isSel && mHighlightRoutes);
            }
        }


        /// <summary>
        /// Draws in this order: waypoints, addresses, employee addresses, routes, then fits the
        /// view to what was drawn. Returns false without drawing if the map isn't ready.
        /// </summary>
        protected bool LoadMap()
        {
            if (!ReadyToLoad)
                return false;

            AddWaypoints();
            AddAddresses();
            AddEmpAddresses();

            BuildRoutes();

            InvokeScript("resizeMapBestFit");

            return true;
        }

        /// <summary>
        /// Parent must be set. The map is given the new size less 35 pixels in each direction.
        /// </summary>
        public void ParentSizeChanged()
        {
            this.Width = this.Parent.Width;
            this.Height = this.Parent.Height;
            object[] p = new object[] { this.Width - 35, this.Height - 35 };
            InvokeScript("resizeMap", p);
        }

        protected object InvokeScript(string inScript)
        {
            return InvokeScript(inScript, null);
        }

        /// <summary>
        /// Returns null when the map isn't ready, the document is missing or the call throws. From
        /// another thread, the call is re-run on the browser's thread through Invoke, which blocks
        /// until the result comes back.
        /// </summary>
        protected object InvokeScript(string inScript, params object[] inParms)
        {
            if (!mMapIsReady)
                return null;
            
            try
            {
                if (this.wb_Map.InvokeRequired)
                {
                    object[] parms = { inScript, inParms };
                    InvokeScriptDelegate d = InvokeScript;
                    return this.wb_Map.Invoke(d, parms);
                }
                else
                {
                    var doc = wb_Map.Document;
                    if (doc == null)
                        return null;

                    return doc.InvokeScript(inScript, inParms);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Matches the overload above so that Invoke can call it back on the UI thread.
        /// </summary>
        private delegate object InvokeScriptDelegate(string inScript, params object[] inParms);
    }
}
