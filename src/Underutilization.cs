/*
 * Finds credentialed staff who are not being used for that credential during the current week, and
 * lets the user act on the rows found. The constructor fixes the week and fills the three pick
 * lists. The search button starts a background thread that runs DoSearch, which reads the criteria
 * back on the UI thread and hands them to RunSearch. RunSearch splits the week's shifts by whether
 * they require the chosen licence or authorization, then checks each qualified employee against
 * both groups. mSearching and mSearchThread are shared between the worker and the UI thread:
 * UpdateUI enables controls from mSearching, and mSearchThread stays non-null while a search is
 * running.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// Lists staff in a division who hold a chosen licence or authorisation but are not used for it
    /// during the current Sunday-to-Sunday week. The search runs on an VALMEMEXThread, and every UI
    /// access from it is marshalled back through Invoke.
    /// </summary>
    public class Underutilization : Form
    {
        private ConnMgr mConnMgr;
        private MainForm mMainForm;
        /// <summary>
        /// First day of the search week, always a Sunday at midnight; actual shifts are matched
        /// from this moment onward.
        /// </summary>
        private DateTime mShiftdate;
        /// <summary>
        /// Seven days after mShiftdate; actual shifts must start before this moment, so the week is
        /// half-open.
        /// </summary>
        private DateTime mEnddate;
        /// <summary>
        /// Set and cleared on the worker thread and read by UpdateUI on the UI thread to lock the
        /// controls during a search.
        /// </summary>
        private bool mSearching;
        /// <summary>
        /// Non-null from the start of a search until DoSearch finishes; its Cancel flag is polled
        /// throughout RunSearch.
        /// </summary>
        private VALMEMEXThread mSearchThread;
        private IContainer components;
        private ToolStripContainer toolStripContainer1;
        private ListView lv_Employees;
        private ColumnHeader ch_LastName;
        private ColumnHeader ch_FirstName;
        private ColumnHeader ch_EmployeeID;
        private Panel panel1;
        private ColumnHeader ch_Sites;
        private ComboBox cb_Division;
        private Label label2;
        private ComboBox cb_Auth;
        private ComboBox cb_License;
        private Label l_Message;
        private Button b_Search;
        private RadioButton rb_UseAuth;
        private RadioButton rb_UseLicense;
        private Button b_Clear;
        private ToolStrip toolStrip1;
        private ToolStripButton b_CreateGroup;
        private ToolStripButton b_EditEmp;
        private ToolStripButton b_CallEmp;
        private ToolStripButton b_EmailEmp;
        private ToolStripButton b_ViewSchedule;
        private ProgressBar pb_Search;
        private ColumnHeader ch_Date;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton b_RemoveEntries;
        private CheckBox c_UseSusAuths;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem mi_RemoveEntry;
        private ToolStripMenuItem mi_HighliteEntry;
        private ColorDialog colorDialog1;

        public Underutilization(ConnMgr inConnMgr, MainForm inMainForm)
        {
            this.InitializeComponent();
            // Attaches sorters to the list. Column 3 holds the short date text that RunSearch
            // writes for each row.
            new DateSorter((ListView)this.lv_Employees, 3, new int[1]
            {
        3
            });
            new StringSorter((ListView)this.lv_Employees, 0, true);
            this.mConnMgr = inConnMgr;
            this.mMainForm = inMainForm;
            this.mShiftdate = DateTime.Today;
            // Steps back a day at a time to the most recent Sunday. For example, a Wednesday moves
            // back three days; a Sunday stays as it is.
            while (this.mShiftdate.DayOfWeek != DayOfWeek.Sunday)
                this.mShiftdate = this.mShiftdate.AddDays(-1.0);
            this.mEnddate = this.mShiftdate.AddDays(7.0);
            this.l_Message.Text = string.Format(EmployeeLocalization.s_Underutilization, (object)this.mShiftdate.ToShortDateString());
            this.LoadLicenses();
            this.LoadAuthorizations();
            this.LoadDivisions();
        }

        private void LoadDivisions()
        {
            string str = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active ORDER BY Name";
            Query inQuery = new Query(this.mConnMgr, str, "divisions", false);
            inQuery.AddInputParameter("@Active", (object)true);
            DataTable dataTable = inQuery.Run();
            inQuery.Close();
            // The connection's current division is preselected in the list when an active division
            // has an equal key.
            PrimaryKey division = this.mConnMgr.GetDivision();
            foreach (DataRow row in dataTable.Rows)
            {
                PKListItem pkListItem = new PKListItem(row, row["Name"] as string);
                this.cb_Division.Items.Add((object)pkListItem);
                if (division == pkListItem.Key)
                    this.cb_Division.SelectedItem = (object)pkListItem;
            }
        }

        private void LoadAuthorizations()
        {
            string str = "SELECT PK_Index, Descr FROM authtypes WHERE Deprecated=@Deprecated ORDER BY Descr";
            Query inQuery = new Query(this.mConnMgr, str, "authtypes", false);
            inQuery.AddInputParameter("@Deprecated", (object)false);
            DataTable dataTable = inQuery.Run();
            inQuery.Close();
            foreach (DataRow row in dataTable.Rows)
            {
                PKListItem pkListItem = new PKListItem(row, row["Descr"] as string);
                this.cb_Auth.Items.Add((object)pkListItem);
                // Each match overwrites the selection, so the last listed item with this prefix
                // ends up selected.
                if (pkListItem.Text.StartsWith("Operate a Patrol Vehicle"))
                    this.cb_Auth.SelectedItem = (object)pkListItem;
            }
        }

        private void LoadLicenses()
        {
            string str = "SELECT PK_Index, Descr FROM licensetypes WHERE Deprecated=@Deprecated ORDER BY Descr";
            Query inQuery = new Query(this.mConnMgr, str, "licensetypes", false);
            inQuery.AddInputParameter("@Deprecated", (object)false);
            DataTable dataTable = inQuery.Run();
            inQuery.Close();
            foreach (DataRow row in dataTable.Rows)
            {
                PKListItem pkListItem = new PKListItem(row, row["Descr"] as string);
                this.cb_License.Items.Add((object)pkListItem);
                // As with authorizations, the last item whose text starts with this prefix is left
                // selected.
                if (pkListItem.Text.StartsWith("Commis"))
                    this.cb_License.SelectedItem = (object)pkListItem;
            }
        }

        private void b_Search_Click(object sender, EventArgs e)
        {
            // A running search keeps mSearchThread set, so a second click is ignored until
            // DoSearch clears it.
            if (this.mSearchThread != null)
                return;
            this.lv_Employees.Items.Clear();
            // The form is passed to the thread along with the connection, and DoSearch runs off
            // the UI thread.
            this.mSearchThread = new VALMEMEXThread(new ThreadStart(this.DoSearch), "UUSearch", this.mConnMgr, (Form)this);
            this.mSearchThread.Start();
        }

        /// <summary>
        /// Called from either thread. A null list only refreshes which controls are enabled; a
        /// non-null list first replaces every row in the list.
        /// </summary>
        private void UpdateUI(List<PKListItem> inLVIs)
        {
            if (this.InvokeRequired)
            {
                Underutilization.UpdateUIDelegate method = new Underutilization.UpdateUIDelegate(this.UpdateUI);
                this.Invoke((Delegate)method, (object)inLVIs);
            }
            else
            {
                if (inLVIs != null)
                {
                    this.lv_Employees.Items.Clear();
                    foreach (PKListItem item in inLVIs)
                        this.lv_Employees.Items.Add((ListViewItem)item);
                }
                // Every control is first set from the search flag alone. Some toolbar buttons are
                // then set again below, based on the rows and the selection.
                bool flag = this.mSearching;
                this.UseWaitCursor = flag;
                this.lv_Employees.Enabled = !flag;
                this.b_Search.Enabled = !flag;
                this.b_Clear.Enabled = !flag;
                this.b_CallEmp.Enabled = !flag;
                this.b_CreateGroup.Enabled = !flag;
                this.b_EditEmp.Enabled = !flag;
                this.b_EmailEmp.Enabled = !flag;
                this.b_ViewSchedule.Enabled = !flag;
                this.pb_Search.Visible = flag;
                // A combo box and the checkbox are usable only while their own radio button is
                // checked, which matches what GetSearchCriteria reads.
                this.cb_Auth.Enabled = !flag && this.rb_UseAuth.Checked;
                this.cb_Division.Enabled = !flag;
                this.cb_License.Enabled = !flag && this.rb_UseLicense.Checked;
                this.c_UseSusAuths.Enabled = !flag && this.rb_UseAuth.Checked;
                this.rb_UseAuth.Enabled = !flag;
                this.rb_UseLicense.Enabled = !flag;
                if (!flag)
                    this.pb_Search.Value = 0;
                // After a search ends, Create Group needs at least one row. The per-employee
                // buttons and Remove need a selected row.
                bool enabled = this.lv_Employees.SelectedItems.Count > 0;
                this.b_CreateGroup.Enabled = this.lv_Employees.Items.Count > 0 && !flag;
                this.b_EditEmp.Enabled = enabled && !flag;
                this.b_EmailEmp.Enabled = enabled && !flag;
                this.b_CallEmp.Enabled = enabled && !flag;
                this.b_ViewSchedule.Enabled = enabled && !flag;
                this.b_RemoveEntries.Enabled = enabled && !flag;
            }
        }

        /// <summary>
        /// Advances the bar by one step on the UI thread; RunSearch calls it once per shift row and
        /// once per employee in each comparison pass.
        /// </summary>
        private void StepProgress()
        {
            if (this.InvokeRequired)
            {
                Underutilization.StepProgressDelegate method = new Underutilization.StepProgressDelegate(this.StepProgress);
                this.Invoke((Delegate)method);
            }
            else
                this.pb_Search.PerformStep();
        }

        /// <summary>
        /// Replaces the bar's maximum on the UI thread; RunSearch sets it twice as the amount of
        /// work becomes known.
        /// </summary>
        private void SetProgress(int inMax)
        {
            if (this.InvokeRequired)
            {
                Underutilization.SetProgressDelegate method = new Underutilization.SetProgressDelegate(this.SetProgress);
                this.Invoke((Delegate)method, (object)inMax);
            }
            else
                this.pb_Search.Maximum = inMax;
        }

        /// <summary>
        /// Reads the selected division and the active credential key from the controls. The key for
        /// the unchecked radio button is returned as null.
        /// </summary>
        private void GetSearchCriteria(
          out PrimaryKey outDivision,
          out PrimaryKey outLicense,
          out PrimaryKey outAuthorization,
          out bool outUseSusAuths)
        {
            if (this.InvokeRequired)
            {
                Underutilization.GetSearchCriteriaDelegate method = new Underutilization.GetSearchCriteriaDelegate(this.GetSearchCriteria);
                // Control.Invoke runs the delegate through reflection, which writes the out values
                // back into this array, so they are read from it after the call.
                object[] args = new object[4] { null, null, null, false };
                this.Invoke((Delegate)method, args);
                outDivision = (PrimaryKey)args[0];
                outLicense = (PrimaryKey)args[1];
                outAuthorization = (PrimaryKey)args[2];
                outUseSusAuths = (bool)args[3];
            }
            else
            {
                // The selected division item is cast directly and its key is used as is.
                outDivision = ((PKListItem)this.cb_Division.SelectedItem).Key;
                outLicense = this.rb_UseLicense.Checked ? ((PKListItem)this.cb_License.SelectedItem).Key : (PrimaryKey)null;
                outAuthorization = this.rb_UseAuth.Checked ? ((PKListItem)this.cb_Auth.SelectedItem).Key : (PrimaryKey)null;
                outUseSusAuths = this.c_UseSusAuths.Checked;
            }
        }

        /// <summary>
        /// Runs on the search thread from start to finish; every UI change goes through the
        /// Invoke-aware helpers.
        /// </summary>
        private void DoSearch()
        {
            this.mSearching = true;
            // Passing null here only locks the controls and shows the progress bar, since
            // mSearching is already true.
            this.UpdateUI((List<PKListItem>)null);
            string inCommandText = "";
            // The query starts with no text; RunSearch resets it with new text and parameters
            // before each run, and it is closed only after RunSearch returns.
            Query query = new Query(this.mConnMgr, inCommandText, "sch_shift", false);
            List<PKListItem> lvis = new List<PKListItem>();
            PrimaryKey outDivision;
            PrimaryKey outLicense;
            PrimaryKey outAuthorization;
            bool outUseSusAuths;
            GetSearchCriteria(out outDivision, out outLicense, out outAuthorization, out outUseSusAuths);
            // A true result from RunSearch, including an early return on cancel, continues to the
            // cleanup below; a false result ends the method here.
            if (!this.mSearchThread.Cancel && !this.RunSearch(query, lvis, outDivision, outLicense, outAuthorization, outUseSusAuths))
                return;
            query.Close();
            // mSearching must be cleared before UpdateUI so that the controls are unlocked as the
            // results are shown.
            this.mSearching = false;
            this.UpdateUI(lvis);
            this.mSearchThread = (VALMEMEXThread)null;
            // Only the kind of search is logged: "License" when a licence key was used, otherwise
            // "Authorization".
            string logData = outLicense != (PrimaryKey)null ? "License" : "Authorization";
            UsageLog.RecordAction(this.mConnMgr, UsageLog.EAction.eUnderUtilization, logData);
        }

        /// <summary>
        /// Builds the result rows in lvis and returns true, or returns false when neither
        /// credential key is set. Cancel checks return true early and leave lvis partly filled.
        /// </summary>
        private bool RunSearch(
          Query query,
          List<PKListItem> lvis,
          PrimaryKey outDivision,
          PrimaryKey outLicense,
          PrimaryKey outAuthorization,
          bool outUseSusAuths)
        {
            List<PrimaryKey> primaryKeyList1 = new List<PrimaryKey>();
            List<PrimaryKey> primaryKeyList2 = new List<PrimaryKey>();
            // Selects shifts and contracts that overlap the week: each must start by the end date
            // and either have no end date or end on or after the Sunday. A client, contract or
            // site in the division is enough to include a shift.
            string inCommandText = "SELECT DISTINCT sch_shifts.PK_Index AS Shift, posts.PK_Index AS Post, sites.PK_Index AS Site, contracts.PK_Index AS Contract FROM sch_shifts INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index INNER JOIN sites ON posts.FK_Sites=sites.PK_Index INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE sch_shifts.StartDate<=@EndDate   AND (sch_shifts.EndDate IS NULL OR sch_shifts.EndDate>=@ShiftDate)   AND contracts.StartDate<=@EndDate AND (contracts.EndDate IS NULL OR contracts.EndDate>=@ShiftDate)   AND clients.Status=@ClientStatus   AND (clients.FK_Divisions=@FK_Divisions OR contracts.FK_Divisions=@FK_Divisions OR sites.FK_Divisions=@FK_Divisions)";
            query.Reset(inCommandText);
            query.AddInputParameter("@ShiftDate", (object)this.mShiftdate);
            query.AddInputParameter("@EndDate", (object)this.mEnddate);
            query.AddInputParameter("@FK_Divisions", outDivision);
            query.AddInputParameter("@ClientStatus", (object)200);
            DataTable inTable = query.Run();
            int rows = inTable.Rows.Count;
            // The first maximum allows for the shift rows plus 1000 steps, because the number of
            // employees is not yet known. The maximum is narrowed after the employee query.
            this.SetProgress(rows + 1000);
            if (this.mSearchThread.Cancel)
                return true;
            // A requirement applies to a shift when it is attached at any level: the shift itself,
            // its post, its site or its contract.
            inCommandText = "SELECT PK_Index FROM sch_requirements WHERE (FK_Shifts=@Shift OR FK_Posts=@Post OR FK_Sites=@Sites OR FK_Contracts=@Contract)";
            // GetSearchCriteria sets at most one of the two keys, matching the checked radio
            // button. With neither key, the method returns false.
            if (outLicense != (PrimaryKey)null)
            {
                inCommandText += " AND (FK_Licenses=@FK_Licenses";
                // Authorization types listed in authdeps for the licence also count. For example,
                // rows 5 and 9 add " OR FK_Authorizations=5 OR FK_Authorizations=9" inside the
                // bracket opened above.
                string inCommandText1 = "SELECT FK_AuthType_Base FROM authdeps WHERE FK_LicenseTypes=@FK_Licenses";
                query.Reset(inCommandText1);
                query.AddInputParameter("@FK_Licenses", outLicense);
                DataTable dataTable = query.Run();
                if (dataTable.Rows.Count > 0)
                {
                    inCommandText += " OR ";
                    bool flag2 = true;
                    foreach (DataRow row in dataTable.Rows)
                    {
                        if (flag2)
                        {
                            flag2 = false;
                            string str = inCommandText + "FK_Authorizations=";
                            long num = (long)row["FK_AuthType_Base"];
                            string inData = num.ToString();
                            inCommandText = str + inData;
                        }
                        else
                        {
                            string str = inCommandText + " OR FK_Authorizations=";
                            long num = (long)row["FK_AuthType_Base"];
                            string inData = num.ToString();
                            inCommandText = str + inData;
                        }
                    }
                }
                // Closes the bracket opened with FK_Licenses, whether or not any authdeps rows
                // were added.
                inCommandText += ")";
            }
            else if (outAuthorization != (PrimaryKey)null)
            {
                // In authorization mode, a requirement counts only when it names the chosen
                // authorization type.
                inCommandText += "AND FK_Authorizations=@FK_Authorizations";
            }
            else
                return false;
            if (this.mSearchThread.Cancel)
                return true;
            // Runs one requirements query per shift found above. Parameters are added after each
            // Reset, so every pass binds only the current shift's keys.
            foreach (DataRow row in inTable.Rows)
            {
                query.Reset(inCommandText);
                if (outLicense != (PrimaryKey)null)
                    query.AddInputParameter("@FK_Licenses", outLicense);
                if (outAuthorization != (PrimaryKey)null)
                    query.AddInputParameter("@FK_Authorizations", outAuthorization);
                query.AddInputParameter("@Shift", row["Shift"]);
                query.AddInputParameter("@Post", row["Post"]);
                query.AddInputParameter("@Sites", row["Site"]);
                query.AddInputParameter("@Contract", row["Contract"]);
                DataTable requirements = query.Run();
                // A shift with no matching requirement goes to primaryKeyList1, the shifts that
                // don't need the credential. A shift with a matching requirement goes to
                // primaryKeyList2.
                if (requirements.Rows.Count == 0)
                    primaryKeyList1.Add(new PrimaryKey(row, "Shift", PrimaryKey.EOwner.eUnknown));
                else
                    primaryKeyList2.Add(new PrimaryKey(row, "Shift", PrimaryKey.EOwner.eUnknown));
                if (this.mSearchThread.Cancel)
                    return true;
                this.StepProgress();
            }
            // Selects active, schedulable employees in the division who hold the credential.
            // DISTINCT collapses the duplicate rows produced when an employee has several licence
            // or authorization rows.
            inCommandText = "SELECT DISTINCT employees.PK_Index, FirstName, LastName, EmployeeID FROM employees LEFT JOIN licenses ON licenses.FK_Employees=employees.PK_Index LEFT JOIN authorizations ON authorizations.FK_Employees=employees.PK_Index LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index WHERE  employees.Status=@Status AND employees.Classification=@Classification  AND titles.CanSchedule=@CanSchedule AND FK_Divisions=@FK_Divisions";
            if (outLicense != (PrimaryKey)null)
                inCommandText += " AND licenses.FK_LicenseTypes=@FK_Licenses AND licenses.Valid=@Valid AND licenses.Exp>=@Exp";
            if (outAuthorization != (PrimaryKey)null)
            {
                inCommandText += " AND authorizations.FK_AuthTypes=@FK_Authorizations";
                // The checkbox switches the test from Permission equal to 1 to Permission not
                // equal to 0.
                if (outUseSusAuths)
                    inCommandText += " AND authorizations.Permission<>@Permission";
                else
                    inCommandText += " AND authorizations.Permission=@Permission";
            }
            query.Reset(inCommandText);
            if (outLicense != (PrimaryKey)null)
            {
                query.AddInputParameter("@FK_Licenses", outLicense);
                query.AddInputParameter("@Valid", (object)true);
                query.AddInputParameter("@Exp", (object)DateTime.Today);
            }
            if (outAuthorization != (PrimaryKey)null)
            {
                query.AddInputParameter("@FK_Authorizations", outAuthorization);
                if (outUseSusAuths)
                    query.AddInputParameter("@Permission", (object)0);
                else
                    query.AddInputParameter("@Permission", (object)1);
            }
            query.AddInputParameter("@FK_Divisions", outDivision);
            query.AddInputParameter("@Status", (object)200);
            query.AddInputParameter("@Classification", (object)200);
            query.AddInputParameter("@CanSchedule", (object)true);
            inTable = query.Run();
            List<Underutilization.EmpRecs> empRecsList = new List<Underutilization.EmpRecs>();
            foreach (DataRow row in inTable.Rows)
            {
                Underutilization.EmpRecs empRecs = new Underutilization.EmpRecs();
                empRecs.Key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                empRecs.FirstName = row["FirstName"] as string;
                empRecs.LastName = row["LastName"] as string;
                empRecs.EmployeeID = row["EmployeeID"] as string;
                empRecsList.Add(empRecs);
            }
            // The maximum now counts one step per shift plus two per employee. For example, 40
            // shifts and 25 employees give 40 + 25*2 = 90, which is reached when both comparison
            // passes run.
            this.SetProgress(rows + empRecsList.Count * 2);
            // First pass, over shifts that don't need the credential: a qualified employee
            // assigned to one of them is reported for each such shift.
            if (primaryKeyList1.Count != 0)
            {
                StringBuilder stringBuilder = new StringBuilder("(");
                bool flag2 = true;
                // Writes the shift keys into an OR list. For example, keys 12 and 15 give
                // "(FK_Shifts=12 OR FK_Shifts=15)".
                foreach (PrimaryKey primaryKey in primaryKeyList1)
                {
                    if (flag2)
                    {
                        flag2 = false;
                        stringBuilder.AppendFormat("FK_Shifts={0}", (object)primaryKey.Index);
                    }
                    else
                        stringBuilder.AppendFormat(" OR FK_Shifts={0}", (object)primaryKey.Index);
                }
                stringBuilder.Append(")");
                // This pass also fetches site and post names and orders the rows by start time, so
                // each employee's rows appear in date order.
                inCommandText = "SELECT DISTINCT sch_actualshifts.PK_Index, sch_actualshifts.ScheduledStart, sch_actualshifts.Status, sites.Name AS SiteName, posts.Name AS PostName FROM sch_actualshifts INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index INNER JOIN sites ON posts.FK_Sites=sites.PK_Index WHERE sch_actualshifts.FK_Employees=@FK_Employees   AND sch_actualshifts.ScheduledStart>=@ShiftDate AND sch_actualshifts.ScheduledStart<@End   AND" + stringBuilder.ToString() + " ORDER BY sch_actualshifts.ScheduledStart";
                foreach (Underutilization.EmpRecs empRecs in empRecsList)
                {
                    query.Reset(inCommandText);
                    query.AddInputParameter("@FK_Employees", empRecs.Key);
                    query.AddInputParameter("@ShiftDate", (object)this.mShiftdate);
                    query.AddInputParameter("@End", (object)this.mEnddate);
                    inTable = query.Run();
                    foreach (DataRow row in inTable.Rows)
                    {
                        if (this.mSearchThread.Cancel)
                            return true;
                        // Status is unboxed as a byte, so the column must hold a byte value before
                        // it is cast to the flags enum.
                        ActualShift.EStatus eStatus = (ActualShift.EStatus)(byte)row["Status"];
                        // A row is added for every assigned, non-cancelled actual shift, so one
                        // employee can appear several times in the results.
                        if ((eStatus & ActualShift.EStatus.eAssigned) != 0 && (eStatus & ActualShift.EStatus.eCancelled) == 0)
                            lvis.Add(new PKListItem(empRecs.Key, new string[5]
                            {
                      empRecs.LastName,
                      empRecs.FirstName,
                      empRecs.EmployeeID,
                      ((DateTime) row["ScheduledStart"]).ToShortDateString(),
                      string.Format("Site: {0}  Post: {1}", row["SiteName"], row["PostName"])
                            }));
                    }
                    if (this.mSearchThread.Cancel)
                        return true;
                    this.StepProgress();
                }
            }
            // Second pass, over shifts that need the credential: a qualified employee who has no
            // assigned, non-cancelled actual shift among them this week is reported.
            if (primaryKeyList2.Count != 0)
            {
                StringBuilder stringBuilder = new StringBuilder("(");
                bool flag2 = true;
                foreach (PrimaryKey primaryKey in primaryKeyList2)
                {
                    if (flag2)
                    {
                        flag2 = false;
                        stringBuilder.AppendFormat("FK_Shifts={0}", (object)primaryKey.Index);
                    }
                    else
                        stringBuilder.AppendFormat(" OR FK_Shifts={0}", (object)primaryKey.Index);
                }
                stringBuilder.Append(")");
                inCommandText = "SELECT DISTINCT sch_actualshifts.PK_Index, sch_actualshifts.Status FROM sch_actualshifts INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index WHERE sch_actualshifts.FK_Employees=@FK_Employees   AND sch_actualshifts.ScheduledStart>=@ShiftDate AND sch_actualshifts.ScheduledStart<@End   AND" + stringBuilder.ToString();
                foreach (Underutilization.EmpRecs empRecs in empRecsList)
                {
                    query.Reset(inCommandText);
                    query.AddInputParameter("@FK_Employees", empRecs.Key);
                    query.AddInputParameter("@ShiftDate", (object)this.mShiftdate);
                    query.AddInputParameter("@End", (object)this.mEnddate);
                    inTable = query.Run();
                    // Becomes true at the first assigned, non-cancelled actual shift, which ends
                    // the scan for that employee.
                    bool flag3 = false;
                    foreach (DataRow row in inTable.Rows)
                    {
                        if (this.mSearchThread.Cancel)
                            return true;
                        ActualShift.EStatus eStatus = (ActualShift.EStatus)(byte)row["Status"];
                        if ((eStatus & ActualShift.EStatus.eCancelled) == 0 && (eStatus & ActualShift.EStatus.eAssigned) != 0)
                        {
                            flag3 = true;
                            break;
                        }
                    }
                    // These rows have an empty date and a yellow background, which sets them apart
                    // from the first pass's dated rows.
                    if (!flag3)
                        lvis.Add(new PKListItem(empRecs.Key, new string[5]
                        {
                    empRecs.LastName,
                    empRecs.FirstName,
                    empRecs.EmployeeID,
                    "",
                    "Not assigned to any posts that meet the search criteria"
                        })
                        {
                            BackColor = Color.Yellow
                        });
                    // On cancel this pass breaks out instead of returning, and still returns true
                    // below.
                    if (this.mSearchThread.Cancel)
                        break;
                    this.StepProgress();
                }
            }
            return true;
        }

        /// <summary>
        /// Toggling the radio pair clears the results, which belong to the previous credential
        /// type, and resets which controls are enabled.
        /// </summary>
        private void rb_UseLicense_CheckedChanged(object sender, EventArgs e)
        {
            this.lv_Employees.Items.Clear();
            this.UpdateUI((List<PKListItem>)null);
        }

        private void rb_UseAuth_CheckedChanged(object sender, EventArgs e)
        {
            this.lv_Employees.Items.Clear();
            this.UpdateUI((List<PKListItem>)null);
        }

        private void b_Clear_Click(object sender, EventArgs e)
        {
            this.lv_Employees.Items.Clear();
            this.UpdateUI((List<PKListItem>)null);
        }

        /// <summary>
        /// Passes the whole list, not just the selected rows, to Groups.CreateGroup. A non-null key
        /// means a group was created, and it is then opened in the main form.
        /// </summary>
        private void b_CreateGroup_Click(object sender, EventArgs e)
        {
            if (this.lv_Employees.Items.Count == 0)
                return;
            PrimaryKey primaryKey = Groups.CreateGroup(this.mConnMgr, "Underutilized Employees", (string)null, this.lv_Employees, 4, Groups.EFieldType.eText, 400, (string)null);
            if (!(primaryKey != (PrimaryKey)null))
                return;
            this.mMainForm.ShowGroup(primaryKey);
        }

        private void b_EditEmp_Click(object sender, EventArgs e)
        {
            // Opens or reuses an employee window for each selected row and brings it to the front
            // when one is returned.
            foreach (PKListItem selectedItem in this.lv_Employees.SelectedItems)
            {
                Form window = EditEmployee.GetWindow(selectedItem.Key, this.mConnMgr, this.mMainForm);
                if (window != null)
                    window.BringToFront();
            }
        }

        private void b_CallEmp_Click(object sender, EventArgs e)
        {
            if (this.lv_Employees.SelectedItems.Count == 0)
                return;
            foreach (PKListItem selectedItem in this.lv_Employees.SelectedItems)
            {
                // Each selected employee gets a modal dialog, so the dialogs appear one after
                // another.
                new CallNotes(this.mConnMgr, selectedItem.Key, null, string.Format("{0}, {1}", (object)selectedItem.Text, selectedItem.SubItems[0])).ShowDialog((IWin32Window)this);
            }
        }

        private void b_EmailEmp_Click(object sender, EventArgs e)
        {
            foreach (PKListItem selectedItem in this.lv_Employees.SelectedItems)
            {
                // Gets every email address for the employee, matched with the key's own WHERE
                // clause and parameters.
                string str = "SELECT address  FROM emails LEFT JOIN employees ON emails.FK_Employees=employees.PK_Index WHERE employees." + PrimaryKey.WhereClause;
                Query inQuery = new Query(this.mConnMgr, str, "emails", false);
                selectedItem.Key.AddWhereParms((QueryBase)inQuery);
                DataTable dataTable = inQuery.Run();
                inQuery.Close();
                if (dataTable.Rows.Count != 0)
                {
                    // Joins all of the employee's addresses, each followed by ';', into one link
                    // that the shell opens. An employee with no addresses is skipped.
                    StringBuilder stringBuilder = new StringBuilder("mailto://");
                    foreach (DataRow row in dataTable.Rows)
                        stringBuilder.AppendFormat("{0};", row["Address"]);
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(stringBuilder.ToString()) { UseShellExecute = true });
                }
            }
        }

        private void b_ViewSchedule_Click(object sender, EventArgs e)
        {
            foreach (PKListItem selectedItem in this.lv_Employees.SelectedItems)
            {
                // One modal schedule dialog is shown per selected row, in selection order.
                new EmpSchedule(this.mConnMgr, selectedItem.Key).ShowDialog((IWin32Window)this);
            }
        }

        /// <summary>
        /// Closing only raises the thread's Cancel flag; the worker stops at its next Cancel check.
        /// </summary>
        private void Underutilization_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.mSearchThread == null)
                return;
            this.mSearchThread.Cancel = true;
        }

        /// <summary>
        /// Clicking changes the selection, so the toolbar's enabled state is recalculated from it.
        /// </summary>
        private void lv_Employees_Click(object sender, EventArgs e)
        {
            this.UpdateUI((List<PKListItem>)null);
        }

        private void mi_HighliteEntry_Click(object sender, EventArgs e)
        {
            // Cancelling the colour dialog leaves all rows as they are; any other result applies
            // the chosen colour to each selected row.
            if (this.colorDialog1.ShowDialog((IWin32Window)this) == DialogResult.Cancel)
                return;
            foreach (PKListItem selectedItem in this.lv_Employees.SelectedItems)
                selectedItem.BackColor = this.colorDialog1.Color;
        }

        private void mi_RemoveEntry_Click(object sender, EventArgs e) => this.DoRemoveEntries();

        private void b_RemoveEntries_Click(object sender, EventArgs e) => this.DoRemoveEntries();

        /// <summary>
        /// The selection is copied first, because removing items while looping over SelectedItems
        /// would change the collection being looped over.
        /// </summary>
        private void DoRemoveEntries()
        {
            List<PKListItem> pkListItemList = new List<PKListItem>(this.lv_Employees.SelectedItems.Count);
            foreach (PKListItem selectedItem in this.lv_Employees.SelectedItems)
                pkListItemList.Add(selectedItem);
            foreach (PKListItem pkListItem in pkListItemList)
                this.lv_Employees.Items.Remove((ListViewItem)pkListItem);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events. The licence radio button starts checked, so
        /// the form opens in licence mode, and Search is the form's accept button, so Enter starts
        /// a search.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = (IContainer)new System.ComponentModel.Container();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.lv_Employees = new System.Windows.Forms.ListView();
            this.ch_LastName = new System.Windows.Forms.ColumnHeader();
            this.ch_FirstName = new System.Windows.Forms.ColumnHeader();
            this.ch_EmployeeID = new System.Windows.Forms.ColumnHeader();
            this.ch_Date = new System.Windows.Forms.ColumnHeader();
            this.ch_Sites = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_RemoveEntry = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_HighliteEntry = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.c_UseSusAuths = new System.Windows.Forms.CheckBox();
            this.pb_Search = new System.Windows.Forms.ProgressBar();
            this.b_Clear = new System.Windows.Forms.Button();
            this.rb_UseAuth = new System.Windows.Forms.RadioButton();
            this.rb_UseLicense = new System.Windows.Forms.RadioButton();
            this.b_Search = new System.Windows.Forms.Button();
            this.cb_Division = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cb_Auth = new System.Windows.Forms.ComboBox();
            this.cb_License = new System.Windows.Forms.ComboBox();
            this.l_Message = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_CreateGroup = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.b_EditEmp = new System.Windows.Forms.ToolStripButton();
            this.b_ViewSchedule = new System.Windows.Forms.ToolStripButton();
            this.b_CallEmp = new System.Windows.Forms.ToolStripButton();
            this.b_EmailEmp = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.b_RemoveEntries = new System.Windows.Forms.ToolStripButton();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Underutilization));
            resources.ApplyResources((object)this.toolStripContainer1, "toolStripContainer1");
            this.toolStripContainer1.ContentPanel.Controls.Add((Control)this.lv_Employees);
            this.toolStripContainer1.ContentPanel.Controls.Add((Control)this.panel1);
            resources.ApplyResources((object)this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.TopToolStripPanel.Controls.Add((Control)this.toolStrip1);
            resources.ApplyResources((object)this.lv_Employees, "lv_Employees");
            this.lv_Employees.Columns.AddRange(new ColumnHeader[5]
            {
        this.ch_LastName,
        this.ch_FirstName,
        this.ch_EmployeeID,
        this.ch_Date,
        this.ch_Sites
            });
            this.lv_Employees.ContextMenuStrip = this.contextMenuStrip1;
            this.lv_Employees.FullRowSelect = true;
            this.lv_Employees.GridLines = true;
            this.lv_Employees.Name = "lv_Employees";
            this.lv_Employees.UseCompatibleStateImageBehavior = false;
            this.lv_Employees.View = View.Details;
            this.lv_Employees.Click += new EventHandler(this.lv_Employees_Click);
            resources.ApplyResources((object)this.ch_LastName, "ch_LastName");
            resources.ApplyResources((object)this.ch_FirstName, "ch_FirstName");
            resources.ApplyResources((object)this.ch_EmployeeID, "ch_EmployeeID");
            resources.ApplyResources((object)this.ch_Date, "ch_Date");
            resources.ApplyResources((object)this.ch_Sites, "ch_Sites");
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[2]
            {
        (ToolStripItem) this.mi_RemoveEntry,
        (ToolStripItem) this.mi_HighliteEntry
            });
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources((object)this.contextMenuStrip1, "contextMenuStrip1");
            this.mi_RemoveEntry.Name = "mi_RemoveEntry";
            resources.ApplyResources((object)this.mi_RemoveEntry, "mi_RemoveEntry");
            this.mi_RemoveEntry.Click += new EventHandler(this.mi_RemoveEntry_Click);
            this.mi_HighliteEntry.Name = "mi_HighliteEntry";
            resources.ApplyResources((object)this.mi_HighliteEntry, "mi_HighliteEntry");
            this.mi_HighliteEntry.Click += new EventHandler(this.mi_HighliteEntry_Click);
            resources.ApplyResources((object)this.panel1, "panel1");
            this.panel1.Controls.Add((Control)this.c_UseSusAuths);
            this.panel1.Controls.Add((Control)this.pb_Search);
            this.panel1.Controls.Add((Control)this.b_Clear);
            this.panel1.Controls.Add((Control)this.rb_UseAuth);
            this.panel1.Controls.Add((Control)this.rb_UseLicense);
            this.panel1.Controls.Add((Control)this.b_Search);
            this.panel1.Controls.Add((Control)this.cb_Division);
            this.panel1.Controls.Add((Control)this.label2);
            this.panel1.Controls.Add((Control)this.cb_Auth);
            this.panel1.Controls.Add((Control)this.cb_License);
            this.panel1.Controls.Add((Control)this.l_Message);
            this.panel1.Name = "panel1";
            resources.ApplyResources((object)this.c_UseSusAuths, "c_UseSusAuths");
            this.c_UseSusAuths.Name = "c_UseSusAuths";
            this.c_UseSusAuths.UseVisualStyleBackColor = true;
            resources.ApplyResources((object)this.pb_Search, "pb_Search");
            this.pb_Search.Name = "pb_Search";
            this.pb_Search.Step = 1;
            this.pb_Search.Style = ProgressBarStyle.Continuous;
            resources.ApplyResources((object)this.b_Clear, "b_Clear");
            this.b_Clear.Name = "b_Clear";
            this.b_Clear.UseVisualStyleBackColor = true;
            this.b_Clear.Click += new EventHandler(this.b_Clear_Click);
            resources.ApplyResources((object)this.rb_UseAuth, "rb_UseAuth");
            this.rb_UseAuth.Name = "rb_UseAuth";
            this.rb_UseAuth.UseVisualStyleBackColor = true;
            this.rb_UseAuth.CheckedChanged += new EventHandler(this.rb_UseAuth_CheckedChanged);
            resources.ApplyResources((object)this.rb_UseLicense, "rb_UseLicense");
            this.rb_UseLicense.Checked = true;
            this.rb_UseLicense.Name = "rb_UseLicense";
            this.rb_UseLicense.TabStop = true;
            this.rb_UseLicense.UseVisualStyleBackColor = true;
            this.rb_UseLicense.CheckedChanged += new EventHandler(this.rb_UseLicense_CheckedChanged);
            resources.ApplyResources((object)this.b_Search, "b_Search");
            this.b_Search.Name = "b_Search";
            this.b_Search.UseVisualStyleBackColor = true;
            this.b_Search.Click += new EventHandler(this.b_Search_Click);
            this.cb_Division.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cb_Division.FormattingEnabled = true;
            resources.ApplyResources((object)this.cb_Division, "cb_Division");
            this.cb_Division.Name = "cb_Division";
            resources.ApplyResources((object)this.label2, "label2");
            this.label2.Name = "label2";
            this.cb_Auth.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources((object)this.cb_Auth, "cb_Auth");
            this.cb_Auth.FormattingEnabled = true;
            this.cb_Auth.Name = "cb_Auth";
            this.cb_License.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cb_License.FormattingEnabled = true;
            resources.ApplyResources((object)this.cb_License, "cb_License");
            this.cb_License.Name = "cb_License";
            resources.ApplyResources((object)this.l_Message, "l_Message");
            this.l_Message.Name = "l_Message";
            this.l_Message.UseMnemonic = false;
            resources.ApplyResources((object)this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new ToolStripItem[8]
            {
        (ToolStripItem) this.b_CreateGroup,
        (ToolStripItem) this.toolStripSeparator2,
        (ToolStripItem) this.b_EditEmp,
        (ToolStripItem) this.b_ViewSchedule,
        (ToolStripItem) this.b_CallEmp,
        (ToolStripItem) this.b_EmailEmp,
        (ToolStripItem) this.toolStripSeparator1,
        (ToolStripItem) this.b_RemoveEntries
            });
            this.toolStrip1.Name = "toolStrip1";
            resources.ApplyResources((object)this.b_CreateGroup, "b_CreateGroup");
            this.b_CreateGroup.Name = "b_CreateGroup";
            this.b_CreateGroup.Click += new EventHandler(this.b_CreateGroup_Click);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources((object)this.toolStripSeparator2, "toolStripSeparator2");
            resources.ApplyResources((object)this.b_EditEmp, "b_EditEmp");
            this.b_EditEmp.Name = "b_EditEmp";
            this.b_EditEmp.Click += new EventHandler(this.b_EditEmp_Click);
            resources.ApplyResources((object)this.b_ViewSchedule, "b_ViewSchedule");
            this.b_ViewSchedule.Name = "b_ViewSchedule";
            this.b_ViewSchedule.Click += new EventHandler(this.b_ViewSchedule_Click);
            resources.ApplyResources((object)this.b_CallEmp, "b_CallEmp");
            this.b_CallEmp.Name = "b_CallEmp";
            this.b_CallEmp.Click += new EventHandler(this.b_CallEmp_Click);
            resources.ApplyResources((object)this.b_EmailEmp, "b_EmailEmp");
            this.b_EmailEmp.Name = "b_EmailEmp";
            this.b_EmailEmp.Click += new EventHandler(this.b_EmailEmp_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources((object)this.toolStripSeparator1, "toolStripSeparator1");
            resources.ApplyResources((object)this.b_RemoveEntries, "b_RemoveEntries");
            this.b_RemoveEntries.Name = "b_RemoveEntries";
            this.b_RemoveEntries.Click += new EventHandler(this.b_RemoveEntries_Click);
            this.AcceptButton = (IButtonControl)this.b_Search;
            resources.ApplyResources((object)this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add((Control)this.toolStripContainer1);
            this.Name = nameof(Underutilization);
            this.FormClosing += new FormClosingEventHandler(this.Underutilization_FormClosing);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The delegate signatures match the methods they wrap, so each method can call itself
        /// again through Invoke when it is running off the UI thread.
        /// </summary>
        private delegate void UpdateUIDelegate(List<PKListItem> inLVIs);

        private delegate void StepProgressDelegate();

        private delegate void SetProgressDelegate(int inMax);

        private delegate void GetSearchCriteriaDelegate(
          out PrimaryKey outDivision,
          out PrimaryKey outLicense,
          out PrimaryKey outAuthorization,
          out bool outUseSusAuths);

        /// <summary>
        /// Holds one row of the employee query for use in both comparison passes in RunSearch.
        /// </summary>
        private class EmpRecs
        {
            public EmpRecs()
            {
            }

            public PrimaryKey Key { get; set; }

            public string FirstName { get; set; }

            public string LastName { get; set; }

            public string EmployeeID { get; set; }
        }
    }
}
