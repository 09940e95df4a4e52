/*
 * A fixed dialog that lists log entries in lv_Log, filtered by the log type, user and date range
 * chosen on its tool strip. Every filter change ends in LoadData, which reads the selected log
 * type and user and hands off to one of three loaders. Each loader clears the list, queries within
 * the shared mStart and mEnd bounds and adds one four-column row per record. SetDateRange is the
 * only writer of those bounds and reloads at once. The logger button swaps the application-wide
 * logger rather than anything on this form.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace HQ.App
{
    /// <summary>
    /// View logs installation-wide. Primarily needed for testing purposes
    /// but should be available to admins if they want it.
    /// </summary>
    public partial class ViewLogs : Form
    {
        ConnMgr mConnMgr;

        DateTime mStart;
        DateTime mEnd;

        public ViewLogs(ConnMgr inConnMgr)
        {
            InitializeComponent();
            new StringSorter(lv_Log, 0, true); // Need to keep the dates sorted as strings for some reason.
            new DateSorter(lv_Log, 0, new int[] { 0 });

            mConnMgr = inConnMgr;
            // Setting SelectedIndex raises SelectedIndexChanged, whose handler calls LoadData
            // before any user is loaded or any range is set; the SetDateRange call at the end
            // performs the load that uses the real bounds.
            cb_LogType.SelectedIndex = 0;
            cb_UsageLogOptions.SelectedIndex = 1; // User Log In/Out
            b_Logger.Checked = !(MainForm.AppLogger is NullLogger); // Off by default
            LoadUsers();
            this.SetDateRange(DateTime.Today.AddDays(-1), DateTime.Today);
        }

        /// <summary>
        /// Fills cb_User with a placeholder first entry, selected by default, followed by each
        /// active user in name order; selecting the placeholder fires cb_User_Click and so triggers
        /// another load.
        /// </summary>
        private void LoadUsers()
        {
            string sql = "SELECT PK_Index, FullName, FK_Employees FROM users WHERE Active=@Active ORDER BY FullName";
            Query qUsers = new Query(mConnMgr, sql, "users");
            qUsers.AddInputParameter("@Active", true);
            DataTable tblUsers = qUsers.Run();
            qUsers.Close();
            PKListItem<PrimaryKey> li = new PKListItem<PrimaryKey>("<All Users>");
            cb_User.Items.Add(li);
            cb_User.SelectedItem = li;

            foreach (DataRow row in tblUsers.Rows)
            {
                li = new PKListItem<PrimaryKey>(row,row["FullName"] as string);
                // Data carries the user's employee key and is assigned only when the row has one,
                // because the usage and entry-point logs filter by employee rather than by user.
                if (!row.IsNull("FK_Employees"))
                    li.Data = new PrimaryKey(row, "FK_Employees");
                cb_User.Items.Add(li);
            }
        }

        private void LoadData()
        {
            // The search, test-view and test-unlock logs filter on the user key, while the usage
            // and entry-point logs filter on the employee key. A null key drops the filter, and a
            // null selection makes both keys null.
            PKListItem<PrimaryKey> user = (PKListItem<PrimaryKey>)cb_User.SelectedItem;
            PrimaryKey userKey = (user == null ? null : user.Key);
            PrimaryKey empKey = (user == null ? null : user.Data);
            // Indexes 0 to 4 follow the order of cb_LogType's items; any other index, such as -1
            // when nothing is selected, leaves the list untouched.
            switch (cb_LogType.SelectedIndex)
            {
                case 0:
                    LoadBasicLog(HQ.UsageLog.EAccessType.eSearchLog, userKey);
                    break;
                case 1:
                    LoadBasicLog(HQ.UsageLog.EAccessType.eTestView, userKey);
                    break;
                case 2:
                    LoadBasicLog(HQ.UsageLog.EAccessType.eTestUnlock, userKey);
                    break;
                case 3:
                    LoadUsageLog(empKey);
                    break;
                case 4:
                    LoadEntryPointControlLog(empKey);
                    break;
            }
        }

        private void LoadEntryPointControlLog(PrimaryKey inEmpKey)
        {
            lv_Log.Items.Clear();
            // Only actions whose codes fall between eDoorStart and eDoorEnd inclusive are fetched.
            // The optional employee condition is appended after the fixed WHERE clause, so its
            // parameter is added only in the same case.
            string sql = "SELECT usage_log.PK_Index, usage_log.Action, usage_log.DateTime,usage_log.Comment, usage_log.Version, " +
                         "employees.FirstName, employees.LastName " +
                         "FROM usage_log LEFT JOIN employees ON usage_log.FK_Employees=employees.PK_Index " +
                         "WHERE DateTime>=@Start AND DateTime<=@End AND Action>=@ActionStart AND Action<=@ActionEnd";
            if (inEmpKey != null)
                sql += " AND FK_Employees=@FK_Employees";
            Query q = new Query(mConnMgr, sql, "searchlog");
            if (inEmpKey != null)
                q.AddInputParameter("@FK_Employees", inEmpKey);
            q.AddInputParameter("@Start", mStart);
            q.AddInputParameter("@End", mEnd);
            q.AddInputParameter("@ActionStart", (int)HQ.UsageLog.EAction.eDoorStart);
            q.AddInputParameter("@ActionEnd", (int)HQ.UsageLog.EAction.eDoorEnd);
            DataTable t = q.Run();
            q.Close();
            // BeginUpdate suspends list repainting while rows are added, and EndUpdate after the
            // loop lets the list redraw once.
            lv_Log.BeginUpdate();
            foreach (DataRow row in t.Rows)
            {
                // Action is unboxed as long, so the column must come back as a 64-bit integer
                // before the cast to the enum.
                HQ.UsageLog.EAction eAction = (HQ.UsageLog.EAction)(long)row["Action"];
                string detail = "";
                if (!row.IsNull("Comment"))
                    detail = row["Comment"] as string;
                DateTime dt = (DateTime)row["DateTime"];
                // ToLocalTime treats a value of unspecified kind as UTC, so stored times are shown
                // converted to local time.
                dt = dt.ToLocalTime();
                // The time is written as 24-hour digits with no separator, so 14:05 becomes 1405;
                // with no matching employee, the name column reads just ", ".
                string[] l = new string[] { string.Format("{0:d} {0:HHmm}", dt),
                                            string.Format("{0}, {1}", row["LastName"], row["FirstName"]),
                                            HQ.UsageLog.Action(eAction),
                                            detail };
                PKListItem li = new PKListItem(row, l);
                lv_Log.Items.Add(li);
            }

            lv_Log.EndUpdate();
        }

        private void LoadBasicLog(HQ.UsageLog.EAccessType inLogType, PrimaryKey inUserKey)
        {
            lv_Log.Items.Clear();
            // Left joins keep log rows whose user, test series or employee is missing, leaving
            // those columns null.
            string sql = "SELECT searchlog.PK_Index, searchlog.Criteria, searchlog.DateTime,searchlog.Reason, users.FullName, employees.FirstName, employees.LastName " +
                         "FROM searchlog " +
                         "LEFT JOIN users ON searchlog.FK_User=users.PK_Index " +
                         "LEFT JOIN testseries ON searchlog.FK_TestSeries=testseries.PK_Index " +
                         "LEFT JOIN employees ON testseries.FK_Employees=employees.PK_Index " +
                         "WHERE DateTime>=@Start AND DateTime<=@End AND AccessType=@AccessType";
            if (inUserKey!=null)
                sql += " AND searchlog.FK_User=@FK_User";
            Query q = new Query(mConnMgr, sql,"searchlog");
            if (inUserKey!=null)
                q.AddInputParameter("@FK_User", inUserKey);
            q.AddInputParameter("@Start", mStart);
            q.AddInputParameter("@End", mEnd);
            q.AddInputParameter("@AccessType", (int)inLogType);
            DataTable t = q.Run();
            q.Close();
            foreach (DataRow row in t.Rows)
            {
                DateTime dt = (DateTime)row["DateTime"];
                dt = dt.ToLocalTime();
                string[] l = new string[]{String.Format("{0:d} {0:HHmm}",dt),
                                row["FullName"] as string,
                                row["Reason"] as string,
                                ""};
                // The fourth column holds the search criteria for search logs and the tested
                // employee as "Last, First" for test views and unlocks; any other access type
                // leaves it empty.
                switch (inLogType)
                {
                    case HQ.UsageLog.EAccessType.eSearchLog:
                        l[3] = row["Criteria"] as string;
                        break;
                    case HQ.UsageLog.EAccessType.eTestView:
                    case HQ.UsageLog.EAccessType.eTestUnlock:
                        l[3] = string.Format("{1}, {0}",row["FirstName"],row["LastName"]);
                        break;
                }
                PKListItem li = new PKListItem(row, l);
                lv_Log.Items.Add(li);
            }
        }

        private void LoadUsageLog(PrimaryKey inEmpKey)
        {
            lv_Log.Items.Clear();
            string sql = "SELECT usage_log.PK_Index, usage_log.Action, usage_log.DateTime,usage_log.Comment, usage_log.Version, users.FullName " +
                         "FROM usage_log " +
                         "LEFT JOIN users ON usage_log.FK_User=users.PK_Index " +
                         "WHERE DateTime>=@Start AND DateTime<=@End";
            if (inEmpKey != null)
                sql += " AND usage_log.FK_Employees=@FK_Employees";
            Query q = new Query(mConnMgr, sql, "searchlog");
            if (inEmpKey != null)
                q.AddInputParameter("@FK_Employees", inEmpKey);
            q.AddInputParameter("@Start", mStart);
            q.AddInputParameter("@End", mEnd);
            DataTable t = q.Run();
            q.Close();
            foreach (DataRow row in t.Rows)
            {
                HQ.UsageLog.EAction eAction = (HQ.UsageLog.EAction)(long) row["Action"];
                bool show = false;
                // Rows are filtered here rather than in SQL: each option index keeps its own set
                // of action codes, index 0 keeps all, and an index outside 0 to 5 keeps none.
                switch(cb_UsageLogOptions.SelectedIndex)
                {
                    case 0: // All
                        show = true;
                        break;
                    case 1: // User log in/ out
                        if (eAction == HQ.UsageLog.EAction.eLogIn || eAction == HQ.UsageLog.EAction.eLogOut)
                            show = true;
                        break;
                    case 2: // Call center
                        if (eAction == HQ.UsageLog.EAction.eCallCenter ||
                            eAction == HQ.UsageLog.EAction.eCCHistory ||
                            eAction == HQ.UsageLog.EAction.eCCDetailRpt)
                            show = true;
                        break;
                    case 3: // Scheduling
                        if (eAction == HQ.UsageLog.EAction.eScheduling ||
                            eAction == HQ.UsageLog.EAction.eSchedulingEnd ||
                            eAction == HQ.UsageLog.EAction.eSchedulingFilter)
                            show = true;
                        break;
                    case 4:
                        if (eAction == HQ.UsageLog.EAction.eVerifyEmployee)
                            show = true;
                        break;
                    case 5:
                        if (eAction == HQ.UsageLog.EAction.eUnderUtilization)
                            show = true;
                        break;
                };
                if (show)
                {
                    string detail = "";
                    // For a login, the version string comes first and any comment is appended
                    // directly after it with no separator.
                    if (eAction == HQ.UsageLog.EAction.eLogIn)
                        detail = row["Version"] as string;
                    if (!row.IsNull("Comment"))
                        detail += row["Comment"] as string;
                    DateTime dt = (DateTime)row["DateTime"];
                    dt = dt.ToLocalTime();
                    string[] l = new string[]{String.Format("{0:d} {0:HHmm}",dt),
                                    row["FullName"] as string,
                                    HQ.UsageLog.Action(eAction),
                                    detail};
                    PKListItem li = new PKListItem(row, l);
                    lv_Log.Items.Add(li);
                }
            }
        }

        private void cb_LogType_Click(object sender, EventArgs e)
        {
            // The action filter applies only to the usage log, so it is shown only while index 3
            // is selected.
            cb_UsageLogOptions.Visible = (cb_LogType.SelectedIndex == 3);
            this.LoadData();
        }

        private void b_SetDate_Click(object sender, EventArgs e)
        {
            // The dialog starts from the current bounds; cancelling leaves both the range and the
            // list unchanged.
            GetTwoDates f = new GetTwoDates("Please select the date range you would like to view:",
                "Start Date",mStart,"End Date",mEnd);
            if (f.ShowDialog(this) == DialogResult.Cancel)
                return;

            this.SetDateRange(f.Date1, f.Date2);
        }

        /// <summary>
        /// The label shows the end date as chosen, while mEnd moves a day later; for example,
        /// yesterday to today becomes a query running up to tomorrow at midnight.
        /// </summary>
        private void SetDateRange(DateTime inStart, DateTime inEnd)
        {
            mStart = inStart;
            mEnd = inEnd.AddDays(1);
            l_DateRange.Text = string.Format("{0} - {1}", mStart.ToShortDateString(), inEnd.ToShortDateString());
            this.LoadData();
        }

        private void cb_UsageLogOptions_Click(object sender, EventArgs e)
        {
            this.LoadData();
        }

        private void cb_User_Click(object sender, EventArgs e)
        {
            this.LoadData();
        }

        /// <summary>
        /// The swap is decided by the current logger's type, not by b_Logger's Checked state.
        /// </summary>
        private void b_Logger_Click(object sender, EventArgs e)
        {
            if (MainForm.AppLogger is WindowLogger)
                MainForm.UseDefaultLogger();
            else
                MainForm.UseWindowLogger();
        }
    }
}
