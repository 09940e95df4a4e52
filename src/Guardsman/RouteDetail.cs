/*
 * Shows a read-only list with one row per history entry of a device. Each row gives the time,
 * action, coordinates, distance and speed since the previous GPS fix, and the nearest waypoint.
 * Rows are coloured by speed or by missing GPS.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Guardsman
{
    public partial class RouteDetail : Form
    {
        SDeviceInfo mDevice;
        List<SWaypoint> mWaypoints;

        public RouteDetail(SDeviceInfo inDevice, List<SWaypoint> inWaypoints)
        {
            InitializeComponent();
            mDevice = inDevice;
            mWaypoints = inWaypoints;

            LoadData();
        }

        /// <summary>
        /// Carries the previous GPS fix across rows. Rows without GPS leave it unchanged, so the
        /// next fix measures distance and time from the last known position across the gap.
        /// </summary>
        protected void LoadData()
        {
            bool gotPrevGPS = false;
            double prevLat = 0;
            double prevLon = 0;
            DateTime prevTime = DateTime.Now;

            foreach (var hist in mDevice.History)
            {
                double lat = 0;
                double lon = 0;
                string latStr = "";
                string lonStr = "";
                bool hilite = false;
                bool offline = false;
                bool stopped = false;

                if (hist.HasGPS)
                {
                    lat = hist.Lat;
                    lon = hist.Lon;
                    latStr = hist.Lat.ToString("F6");
                    lonStr = hist.Lon.ToString("F6");
                }

                string travelStr = "";
                string spdStr = "";

                // Speed is distance divided by elapsed hours: 1.5 miles in 0.05 h (3 minutes)
                // gives 30 MPH, which gets no colour. 70 or more is highlighted, and under 5 marks
                // a stop; a negative elapsed time leaves the speed blank.
                if (gotPrevGPS && hist.HasGPS)
                {
                    double travelDist = SDeviceInfo.Distance(lat, lon, prevLat, prevLon);
                    travelStr = string.Format("{0:F2} miles", travelDist);

                    double hours = (hist.DateTime - prevTime).TotalHours;
                    if (hours >= 0)
                    {
                        double speed = travelDist / hours;
                        spdStr = string.Format("{0:F2} MPH", speed);

                        if (speed >= 70)
                            hilite = true;
                        else if (speed < 5)
                            stopped = true; 
                    }
                }
                else if (!hist.HasGPS)
                    offline = true;

                string waypointStr = "";
                string wpDistStr = "";

                if (hist.HasGPS)
                {
                    // This seed is passed by ref. When a waypoint is found, the value written back
                    // is shown as its distance.
                    double distToWaypoint = 99999;

                    SWaypoint wp = SDeviceInfo.FindClosestWaypoint(lat, lon, mWaypoints, ref distToWaypoint, false);

                    if (wp != null)
                    {
                        waypointStr = wp.Name;
                        wpDistStr = string.Format("{0:F2} miles", distToWaypoint);
                    }
                }

                string[] strs = new string[] { hist.DateTime.ToString("HH:mm"), hist.Action, latStr, lonStr, travelStr, spdStr, waypointStr, wpDistStr };
                // The rows carry no key; only the text columns matter here.
                PKListItem li = new PKListItem((PrimaryKey)null, strs);
                if (hilite) li.BackColor = Color.Salmon;
                else if (stopped) li.BackColor = Color.Yellow;
                else if (offline) li.BackColor = Color.LightSeaGreen;

                lv_Detail.Items.Add(li);

                if (hist.HasGPS)
                {
                    prevLat = lat;
                    prevLon = lon;
                    prevTime = hist.DateTime;
                    gotPrevGPS = true;
                }
            }
        }
    }
}
