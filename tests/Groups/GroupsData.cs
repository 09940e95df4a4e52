using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace HQ.Tests.Groups
{
    /// <summary>
    /// Rows the groups part's jobs start from (employees as the program stores them), server
    /// values pointed at this machine for the length of a test, and form helpers.
    /// </summary>
    internal static class GroupsData
    {
        public static PrimaryKey Insert(ConnMgr inConnMgr, string inTable, params object[] inColumnsAndValues)
            => TestDatabase.Insert(inConnMgr, inTable, inColumnsAndValues);

        public static DataRow[] Rows(ConnMgr inConnMgr, string inSQL, params object[] inNamesAndValues)
            => TestDatabase.Rows(inConnMgr, inSQL, inNamesAndValues);

        /// <summary>
        /// An employee row with the columns the group and criteria code read.
        /// </summary>
        public static PrimaryKey NewEmployee(ConnMgr inConnMgr, string inFirst, string inLast, Employee.EStatus inStatus)
        {
            return Insert(inConnMgr, "employees", "FirstName", inFirst, "LastName", inLast, "Status", (long)inStatus,
                "Classification", 200L /* employee */, "EmployeeType", 0, "Salary", 0, "MaxHours", 40L, "Rating", 3f,
                "HireDate", DateTime.Today.AddYears(-2), "FK_Divisions", inConnMgr.GetDivision());
        }

        /// <summary>
        /// Sets server values (table hq) the way the program does and gives back what puts the old
        /// ones back.
        /// </summary>
        public static Action SetServerValues(ConnMgr inConnMgr, Dictionary<string, string> inValues)
        {
            Dictionary<string, string> old = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> kv in inValues)
            {
                old[kv.Key] = inConnMgr.GetServerValue(kv.Key, null, true);
                inConnMgr.SetServerValue(kv.Key, kv.Value);
            }
            return () =>
            {
                foreach (KeyValuePair<string, string> kv in old)
                {
                    inConnMgr.SetServerValue(kv.Key, kv.Value);
                }
            };
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static T Find<T>(Control inForm, string inName) where T : Control
        {
            return (T)inForm.Controls.Find(inName, true)[0];
        }

        /// <summary>
        /// The user presses the button on the form as it is shown.
        /// </summary>
        public static void Click(Form inForm, string inButton)
        {
            inForm.Show();
            Find<Button>(inForm, inButton).PerformClick();
        }
    }
}
