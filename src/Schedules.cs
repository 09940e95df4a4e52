/*
 * Runs a scheduling window whose constructor prepares controls and the status bar, then starts a
 * post-loading thread and a general background thread that share the form's flags and lists. The
 * post thread loads specialist contract authorizations once, then sleeps on a one-slot semaphore
 * that ReloadPosts and form closing release. It reloads posts only when the displayed range
 * differs from the last loaded range or a reload is forced. Change notifications update the
 * matching schedule control and site, or force a post reload, and then recompute status totals
 * from the division tree.
 */
namespace HQ
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Threading;
    using System.Net.Mail;
    using System.Windows.Forms;
    using MsgReader.Outlook;
    using HQ.Scheduling;

    /// <summary>
    /// Summary description for Schedules.
    /// </summary>
    public partial class Schedules : System.Windows.Forms.Form
    {
        private MainForm mMainForm = null;
        /// <summary>
        /// Handed to queries, to both worker threads and to the usage log.
        /// </summary>
        private ConnMgr mConnMgr = null;
        /// <summary>
        /// Queue shared with status entries; the main status entry is built on it in the
        /// constructor.
        /// </summary>
        private System.Collections.ArrayList mStatusQueue = null;
        /// <summary>
        /// Status bar entry rewritten by UpdateMainStatus and blanked when that computation throws.
        /// </summary>
        private StatusEntry mMainStatusEntry = null;
        /// <summary>
        /// First day of the displayed range; the post thread compares it with mPosts_StartDate to
        /// decide whether posts must be reloaded.
        /// </summary>
        private System.DateTime mStartDate = DateTime.MinValue;
        /// <summary>
        /// Last day of the displayed range, used with mStartDate in the reload check and in every
        /// hour total.
        /// </summary>
        private System.DateTime mEndDate = DateTime.MinValue;
        /// <summary>
        /// Returned unchanged by PermRecords; it starts null.
        /// </summary>
        private System.Collections.ArrayList mPermRecords = null;
        private CriteriaSys.EvalLog mCriteriaLog = null;
        /// <summary>
        /// Set on closing; the post thread loop leaves when it sees it at the top of a pass.
        /// </summary>
        private bool mStopThread = false;
        private System.Windows.Forms.Timer mNameFilterTimer = null;
        /// <summary>
        /// Employees counted by UpdateMainStatus; emptied in place, not replaced, when the post
        /// loader is prepared.
        /// </summary>
        private ArrayList mEmployees = null;
        /// <summary>
        /// Root of the Division, Client, Contract, Site, Post, Shift and ActualShift tree that
        /// UpdateMainStatus walks.
        /// </summary>
        private ArrayList mDivisions = null;
        private Division mSelDivision = null;
        private Client mSelClient = null;
        private Contract mSelContract = null;
        private Site mSelSite = null;
        /// <summary>
        /// Shift whose details are shown; dropped when the post loader is prepared.
        /// </summary>
        private ShiftControl mSelectedShift = null;
        /// <summary>
        /// Handler kept in a field after it is added to MainForm.TerminationNotification in the
        /// constructor.
        /// </summary>
        protected MainForm.TerminationNotificationType mTermProc = null;
        protected EventHandler mNameFilterTimerTickHandler = null;
        /// <summary>
        /// Authorization type and contract pairs filled by LoadContractAuths and read by the
        /// contract authorization filter. An empty list lets every Default-mode employee pass but
        /// filters every Always-mode employee.
        /// </summary>
        List<ContractAuth> mContactAuths = null;
        private VALMEMEXThread mThread = null;
        private VALMEMEXThread mPostThread = null;
        /// <summary>
        /// Bit flags; the authorization filter applies only when the eAuthorizations bit is set,
        /// unless the caller ignores filters.
        /// </summary>
        private Schedules.EFilters mFilter = Schedules.EFilters.eAll;
        /// <summary>
        /// Initial and maximum count of one, so wake-ups never stack: a release while the slot is
        /// already free throws, and the callers swallow it.
        /// </summary>
        private System.Threading.Semaphore mLoadPostsSemaphore = new System.Threading.Semaphore(1, 1);
        /// <summary>
        /// Pending-work flag set by ReloadPosts and cleared by the post thread just before it
        /// loads.
        /// </summary>
        private bool mLoadPosts = false;
        private bool mLoadingPosts = false;
        /// <summary>
        /// Makes the next load run even when the displayed range is unchanged.
        /// </summary>
        private bool mForcePostLoad = false;
        private bool mScrollSelectPost = false;
        private PrimaryKey mPostToSelect = null;
        /// <summary>
        /// Range of the last post load; resetting both to MinValue makes any other displayed range
        /// count as changed.
        /// </summary>
        System.DateTime mPosts_StartDate = DateTime.MinValue;
        System.DateTime mPosts_EndDate = DateTime.MinValue;
        System.DateTime mMod_ActualShifts = DateTime.MinValue;
        System.DateTime mMod_PermAssignments = DateTime.MinValue;
        private System.Windows.Forms.ContextMenuStrip cm_EmpFilter;
        private System.Windows.Forms.ContextMenuStrip cm_Shifts;
        private System.Windows.Forms.ToolStripMenuItem menuItem35;
        private System.Windows.Forms.ToolStripMenuItem menuItem36;
        private System.Windows.Forms.ToolStripMenuItem menuItem39;
        private System.Windows.Forms.ToolStripMenuItem menuItem42;
        private System.Windows.Forms.ImageList img_Schedules;
        private System.Windows.Forms.ColumnHeader ch_ShiftHistory;
        private System.Windows.Forms.ToolStripMenuItem mi_Filter_Auths;
        private System.Windows.Forms.ToolStripMenuItem mi_Shifts_ShowPost;
        private System.Windows.Forms.ToolStripMenuItem mi_Shifts_AddPost;
        private System.Windows.Forms.ToolStripMenuItem mi_Shifts_AddShift;
        private System.Windows.Forms.ToolStripMenuItem mi_Shifts_SplitShift;
        private System.Windows.Forms.ToolStripMenuItem mi_Ahead1Week;
        private System.Windows.Forms.ToolStripMenuItem mi_SetDate;
        private System.Windows.Forms.ToolStripMenuItem mi_Back1Week;
        private System.Windows.Forms.ContextMenuStrip cm_Posts;
        private System.Windows.Forms.ToolStripMenuItem menuItem6;
        private System.Windows.Forms.ToolStripMenuItem menuItem7;
        private System.Windows.Forms.ToolStripMenuItem mi_Filter_Licenses;
        private System.Windows.Forms.ToolStripMenuItem mi_Filter_Skills;
        private System.Windows.Forms.ToolStripMenuItem mi_Filter_Employee;
        private System.Windows.Forms.ToolStripMenuItem mi_Filter_Client;
        private System.Windows.Forms.ToolStripMenuItem mi_Filter_Company;
        private System.Windows.Forms.ToolStripMenuItem mi_Filter_Gender;
        private System.Windows.Forms.ToolStripMenuItem mi_Filter_OT;
        private System.Windows.Forms.ToolStripMenuItem mi_Filter_Avail;
        private System.Windows.Forms.ToolStripMenuItem mi_Filter_Conflicts;
        private System.Windows.Forms.ToolStripMenuItem menuItem5;
        private System.Windows.Forms.ContextMenuStrip cm_Sites;
        private System.Windows.Forms.ToolStripMenuItem mi_EditSite;
        private System.Windows.Forms.ToolStripMenuItem mi_EditContract;
        private System.Windows.Forms.ToolStripMenuItem mi_EditClient;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.Panel p_ShiftDetails;
        private System.Windows.Forms.ComboBox cb_Assignment;
        private System.Windows.Forms.Label l_ShiftActEnd;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label l_ShiftActStart;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label l_ShiftSchEnd;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label l_ShiftSchStart;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label l_ShiftTimes;
        private System.Windows.Forms.ListView lv_ShiftHistory;
        private System.Windows.Forms.ColumnHeader ch_Reason;
        private System.Windows.Forms.ColumnHeader ch_User;
        private System.Windows.Forms.ColumnHeader ch_Date;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel p_Employees;
        private System.Windows.Forms.ListView lv_Employees;
        private System.Windows.Forms.ColumnHeader ch_Employee;
        private System.Windows.Forms.Panel p_EmpDetails;
        private System.Windows.Forms.PictureBox pb_EmpIcon5;
        private System.Windows.Forms.PictureBox pb_EmpIcon4;
        private System.Windows.Forms.PictureBox pb_EmpIcon3;
        private System.Windows.Forms.PictureBox pb_EmpIcon2;
        private System.Windows.Forms.PictureBox pb_EmpIcon1;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label l_EmpHours;
        private System.Windows.Forms.Label l_EmpRating;
        private System.Windows.Forms.Label l_EmpDOB;
        private System.Windows.Forms.Label l_EmpDisquals;
        private System.Windows.Forms.Label l_EmpName;
        private System.Windows.Forms.Label l_EmpAddress;
        private System.Windows.Forms.Button b_EmpDial;
        private System.Windows.Forms.Button b_EmpEdit;
        private System.Windows.Forms.PictureBox pb_Employee;
        private System.Windows.Forms.Button b_EmpMap;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabControl tc_Schedule;
        private System.Windows.Forms.TabPage tp_SiteSchedule;
        private System.Windows.Forms.Panel p_SiteSchedule;
        private System.Windows.Forms.TabPage tp_EmployeeSchedule;
        private System.Windows.Forms.Panel p_EmpSchedule;
        private System.Windows.Forms.ListView lv_EmpSchedule;
        private System.Windows.Forms.ColumnHeader ch_EmpLoc;
        private System.Windows.Forms.ColumnHeader ch_Sunday;
        private System.Windows.Forms.ColumnHeader ch_Monday;
        private System.Windows.Forms.ColumnHeader ch_Tuesday;
        private System.Windows.Forms.ColumnHeader ch_Wednesday;
        private System.Windows.Forms.ColumnHeader ch_Thursday;
        private System.Windows.Forms.ColumnHeader ch_Friday;
        private System.Windows.Forms.ColumnHeader ch_Saturday;
        private System.Windows.Forms.Panel p_Sites;
        private System.Windows.Forms.ListView lv_Sites;
        private System.Windows.Forms.ColumnHeader ch_PIN;
        private System.Windows.Forms.ColumnHeader ch_Site;
        private System.Windows.Forms.ColumnHeader ch_Contract;
        private System.Windows.Forms.ColumnHeader ch_Client;
        private System.Windows.Forms.Panel p_SiteDetails;
        private System.Windows.Forms.Label l_SiteComments;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label l_Requirements;
        private System.Windows.Forms.Label l_SiteAddress;
        private System.Windows.Forms.Button b_SiteEdit;
        private System.Windows.Forms.Button b_SiteMap;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.StatusStrip statusBar1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripDropDownButton b_Division;
        private System.Windows.Forms.ToolStripDropDownButton b_Client;
        private System.Windows.Forms.ToolStripDropDownButton b_Contract;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton b_BackWeek;
        private System.Windows.Forms.ToolStripButton b_SetDate;
        private System.Windows.Forms.ToolStripButton b_AheadWeek;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton b_Assign;
        private System.Windows.Forms.ToolStripButton b_Clear;
        private System.Windows.Forms.ToolStripButton b_Cancel;
        private System.Windows.Forms.ToolStripStatusLabel l_Status;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem schedulingToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mi_AddPost2;
        private System.Windows.Forms.ToolStripMenuItem mi_AddShift2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem mi_BackWeek2;
        private System.Windows.Forms.ToolStripMenuItem mi_SetDate2;
        private System.Windows.Forms.ToolStripMenuItem mi_AheadWeek2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem mi_ProcSchedules2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripComboBox cb_Posts;
        private System.Windows.Forms.ToolStripProgressBar pb_Status;
        private System.Windows.Forms.ToolStripMenuItem mi_PermAssignments;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mi_SitePermSchedules;
        private System.Windows.Forms.ToolStripMenuItem mi_ShiftPermSchedules;
        private System.Windows.Forms.ToolStripMenuItem menuItem1;
        private System.Windows.Forms.ToolStripMenuItem mi_EmpPermSchedules;
        private System.Windows.Forms.ToolStripMenuItem mi_View2Weeks;
        private System.Windows.Forms.ToolStripMenuItem mi_View2WeeksDown;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripLabel l_SelDate;
        private System.Windows.Forms.ToolStripButton b_SelDate;
        private System.Windows.Forms.ToolStripMenuItem mi_StandIns;
        private System.Windows.Forms.ToolStripMenuItem mi_ShowStandIns;
        private System.Windows.Forms.ToolStripMenuItem menuItem3;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem mi_ShowOthers;
        private System.Windows.Forms.ToolTip mToolTip;
        private System.Windows.Forms.Button b_PrintSchedule;
        private System.Windows.Forms.ToolStripMenuItem mi_PrintSchedules;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem mi_DispatchLog;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripButton b_Reload;
        private System.Windows.Forms.ToolStripMenuItem mi_AddVacancy;
        private System.Windows.Forms.ToolStripTextBox t_EmpNameFilter;
        private System.Windows.Forms.ToolStripMenuItem mi_Filter_Groups;
        private System.Windows.Forms.ColumnHeader ch_EmpType;
        private System.Windows.Forms.ToolStripMenuItem mi_PrintSignInSheets;
        private System.Windows.Forms.ToolStripMenuItem mi_SelectApplicant;
        private System.Windows.Forms.ToolStripMenuItem mi_PrintPostSchedules;
        private System.Windows.Forms.ToolStripMenuItem mi_Filter_Criteria;
        private System.Windows.Forms.ToolStripMenuItem mi_CheckDivision;
        private System.Windows.Forms.ToolStripMenuItem mi_ViewVacancies;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Wires the form to the connection manager and main form, shows empty details, subscribes
        /// to application termination and starts both worker threads.
        /// </summary>
        public Schedules(ConnMgr inConnMgr, MainForm inMainForm)
		//
		// Required for Windows Form Designer support
		//		
        {
            // Controls exist only after this call, so it must come before any control is touched
            // below.
            InitializeComponent();

            // The embedded newline splits the button caption over two lines.
            this.b_SelDate.Text = "Go to\nToday";

            // Sort helpers attached to the site list on column 1 and the employee list on column
            // 0; the instances are not kept in fields.
            new StringSorter(lv_Sites, 1, true);
            new StringSorter(lv_Employees, 0, true);

            // Initialize variables
            mMainForm = inMainForm;
            // Created before the post thread starts, because that thread's first step,
            // LoadContractAuths, clears and fills this list.
            mContactAuths = new List<ContractAuth>();
            mStatusQueue = new ArrayList();
            statusBar1.Text = "";
            // The status entry needs the queue created on the previous line.
            mMainStatusEntry = new StatusEntry(this, l_Status,null,mStatusQueue, HQ.Scheduling.SchedulingLocalization.s_Initializing);
            // Must be set before the threads below are built, since each receives mConnMgr.
            mConnMgr = inConnMgr;

            // Display empty status
            SetStartDate(DateTime.Today, false);
            ShowEmployeeInfo();
            ShowShiftInfo();

            // Track if application terminated
            mTermProc = new MainForm.TerminationNotificationType(this.MainForm_TerminationNotification);
            // The handler is stored in mTermProc, so the same delegate instance stays reachable
            // from the form.
            MainForm.TerminationNotification += mTermProc;

            // Run background threads to load, db and compute
            mStopThread = false;
            // Both flags are cleared before the threads start, because the post thread reads them
            // at once.
            mLoadPosts = false;
            // Started first; this thread loads contract authorizations and then waits for
            // ReloadPosts or closing to wake it.
            mPostThread = new VALMEMEXThread(new ThreadStart(this.RunPostThread), "Sch Post Thread", mConnMgr);
            mPostThread.Start();

            mThread = new VALMEMEXThread(new ThreadStart(this.RunBackgroundThread), "Scheduling", mConnMgr);
            mThread.Start();

            // Track usage
            UsageLog.RecordAction(mConnMgr, UsageLog.EAction.eScheduling);
        }

        /// <summary>
        /// Get the perm scheduling records
        /// </summary>
        public ArrayList PermRecords
        {
            get
            {
                return this.mPermRecords;
            }
        }

        public ToolTip ToolTip
        {
            get
            {
                return mToolTip;
            }
        }

        /// <summary>
        /// A set of scheduling objects have changed. Update them
        /// </summary>
        /// <param name="inElements"></param>
        public void ElementChanged(ArrayList inElements)
        {
            // Each element is updated without a status refresh, so the status totals are computed
            // once at the end instead of once per element; the selected-employee refresh is also
            // skipped on this path.
            foreach (object element in inElements)
            {
                ElementChanged(element, false);
            }

            // One recomputation covers the whole batch.
            UpdateMainStatus();
        }

        /// <summary>
        /// A scheduling object has changed. Update it
        /// </summary>
        /// <param name="inElement"></param>
        public void ElementChanged(SchedulingElement inElement)
        {
            ElementChanged(inElement, true);
        }

        /// <summary>
        /// A actual shift has changed. Update it
        /// </summary>
        /// <param name="inElement"></param>
        public void ElementChanged(ActualShift inElement)
        {
            ElementChanged(inElement, true);
        }

        /// <summary>
        /// If the element effects the display, update it
        /// </summary>
        /// <param name="inElement"></param>
        /// <param name="inUpdateStatus">true to update the main status bar also</param>
        private void ElementChanged(object inElement, bool inUpdateStatus)
        {
            // Track if shift is for currently selected employee
            bool lShowRefresh = false;
            // ActualShift is tested first, then Shift; any other element forces a full post
            // reload. Only an ActualShift can set lShowRefresh, and the refresh happens only when
            // inUpdateStatus is true.
            if (inElement is ActualShift)
            {
                // Check if the employee is on this site
                ActualShift lShift = (ActualShift)inElement;
                // True only when the shift has an employee and it is the employee currently
                // selected.
                lShowRefresh = (lShift.Employee != null && lShift.Employee == SelectedEmployee);

                // Find a schedule that contains the place
                foreach (System.Windows.Forms.Control control in p_SiteSchedule.Controls)
                {
                    if (control is ScheduleControl)
                    {
                        ScheduleControl lControl = (ScheduleControl)control;
                        // UpdateControl reports whether the control held this shift; the first
                        // control that did ends the search, so at most one control is updated.
                        if (lControl.UpdateControl(lShift))
                        {
                            // Done since found the shift
                            break;
                        }
                    }
                }

                // Update site status
                UpdateSite(lShift.GetAncestor<Site>());
            }
            else if (inElement is Shift)
            {
                // Find a schedule that contains the place
                foreach (System.Windows.Forms.Control control in p_SiteSchedule.Controls)
                {
                    if (control is ScheduleControl)
                    {
                        ScheduleControl lControl = (ScheduleControl)control;
                        // Same search as for actual shifts; the site update that follows casts the
                        // owner of the shift's owner to Site.
                        if (lControl.UpdateControl((Shift)inElement))
                        {
                            // Done since found the shift
                            break;
                        }
                    }
                }
                // Update site status
                UpdateSite((Site)(object)((Shift)inElement).Owner.Owner);
            }
            else
            {
                // Update the status of the posts
                ReloadPosts(true);

                // No details about the post are displayed - Nothing to really update
            }

            // Update main status and employee status
            if (inUpdateStatus)
            {
                UpdateMainStatus();

                // Update Employee if selected
                if (lShowRefresh)
                {
                    // Employee details are redrawn only for a single-element change to one of the
                    // selected employee's shifts.
                    ShowEmployeeInfo();
                }
            }
        }

        /// <summary>
        /// Reloads the specialist authorization type and contract pairs from the database, turning
        /// each result row into one ContractAuth. The list is cleared first, so repeated calls
        /// replace its contents instead of appending.
        /// </summary>
        private void LoadContractAuths()
        {
            // REturns a list of special authorizations and the ocntracts they apply.
            mContactAuths.Clear();

            // Can't use SelectInto -- out of ideas for other methods
            string lSQL = "SELECT authdeps.FK_AuthType_Base, authdeps.App_Contracts," +
                "authtypes.Descr, contracts.Name " +
                "FROM authdeps " +
                "INNER JOIN authtypes ON authdeps.FK_AuthType_Base=authtypes.PK_Index " +
                "INNER JOIN contracts ON authdeps.App_Contracts=contracts.PK_Index " +
                "WHERE App_Contracts IS NOT NULL " +
                "AND authtypes.IsSpecialist=@IsSpecialist";
            // Only authdeps rows that name a contract and whose authorization type is a specialist
            // type come back, through the WHERE clause and the parameter bound to true below.
            Query lQuery = new Query(mConnMgr,lSQL, "authdeps", false);

            lQuery.AddInputParameter("@IsSpecialist", true);
            DataTable lTable = lQuery.Run();

            // The DataTable returned by Run is read after the query is closed.
            lQuery.Close();

            // Create a list of items
            foreach (DataRow lRow in lTable.Rows)
            {
                ContractAuth lItem = new ContractAuth();
                // Key from the authorization type column; the filter compares it with the type key
                // of each employee authorization.
                lItem.AuthKey = new PrimaryKey(lRow, "FK_AuthType_Base");
                lItem.AuthName = lRow["Descr"] as string;
                lItem.ContractKey = new PrimaryKey(lRow, "App_Contracts");
                lItem.ContractName = lRow["Name"] as string;
                mContactAuths.Add(lItem);
            }
        }


        /// <summary>
        /// Check if the employee should be filtered based on Contract autths
        /// </summary>
        /// <param name="inEmployee">the employee to filter</param>
        /// <param name="inContractKey">the key for the contract</param>
        /// <param name="inIgnoreFilters">true to ignore display filters, false to consider them</param>
        /// <param name="outFailures">Get a list of on schedule/off schedule reasons why the employee can not work (optional)
        /// Items are added to this list, so call .Clear first</param>
        /// <returns>if the employee should be filtered based on Contract auths</returns>
        bool FilterEmployeeBasedOnContractAuths(Employee inEmployee, PrimaryKey inContractKey, bool inIgnoreFilters, ArrayList outFailures)
        {
            //
            // Script description (2.4.0 Specs.docx) ---Bullet 1
            //
            // If all of the Contract, Site (0.1 feature) and Shift conditions are met then display the employee.

            // Don't select where filtering is not enabled
            if (!inIgnoreFilters && (mFilter & Schedules.EFilters.eAuthorizations) == 0)
            {
                // Returns true to hide the employee. Checks run in a fixed order: the display
                // filter switch, the Never option, the Always option, then the default specialist
                // rule. Because Never is tested before Always, Never wins when both option bits
                // are set.
                return false;
            }

            // Determine if this employee should strictly need a contract auth
            Employee.EScheduleOptions lOptions = inEmployee.ScheduleOptions;

            //
            // Script description (2.4.0 Specs.docx) ---Bullet 3
            //
            // If the Filtering Options = 'Never' then display the employee.
            if ((lOptions & Employee.EScheduleOptions.eNeverFilterByContract) != 0)
            {
                return false;
            }

            //
            // Script description (2.4.0 Specs.docx) ---Bullet 2
            //
            // if Filtering Options = 'Always' then ensure the employee employee's Authorizations include authorization 'Name'
            if ((lOptions & Employee.EScheduleOptions.eAlwaysFilterByContract) != 0)
            {
                // In Always mode the permission of each authorization is not checked; any
                // authorization whose type is paired with this contract lets the employee through.
                ArrayList lAuths = inEmployee.GetAuthorizations;
                if (lAuths != null)
                {
                    // Example: pairs (A, X) and (B, Y); an employee holding A passes for contract
                    // X and is filtered with s_MissingContractAuth for contract Y. An employee
                    // whose authorization list is null or empty is always filtered here.
                    foreach (Employee.EmpAuth lAuth in lAuths)
                    {
                        //
                        // Script description (2.4.0 Specs.docx) --- States 1 && 2
                        //
                        foreach (ContractAuth lContAuth in mContactAuths)
                        {
                            // Check auth name and contract
                            if (lContAuth.AuthKey == lAuth.AuthTypeKey && lContAuth.ContractKey == inContractKey)
                            {
                                // Found a match
                                return false;
                            }
                        }
                    }
                }

                // Did not define a match - Filter employee
                if (outFailures != null)
                {
                    outFailures.Add(HQ.Scheduling.SchedulingLocalization.s_MissingContractAuth);
                }
                return true;
            }
            //
            //
            // Script description (2.4.0 Specs.docx) 
            //
            // Otherwise, if Filtering options = 'Default' then determine if the employee
            // fails some specialist authorization filter. If the employee does not fail any
            // specialist filters then pass. If the employee fails some specialist filter
            // such as "Only Police" then filter that employee if the employee does not
            // have the matching authorization.
            //
            else
            {
                // Becomes true once any granted authorization is a specialist type, meaning it
                // appears in mContactAuths for any contract.
                bool lisSpecialist = false;
                ArrayList lAuths = inEmployee.GetAuthorizations;
                if (lAuths != null)
                {
                    //
                    // Script description (2.4.0 Specs.docx) --- States 1 && 2
                    //
                    foreach (Employee.EmpAuth lAuth in lAuths)
                    {
                        // Only consider granted auths
                        if (lAuth.Perm == Authorizations.EPermission.eGranted)
                        {
                            // Example: pair (A, X); an employee granted A is shown for contract X,
                            // but for contract Y lisSpecialist ends true and the employee is
                            // filtered with s_Specialist. An employee granted only non-specialist
                            // authorizations ends with lisSpecialist false and is shown.
                            foreach (ContractAuth lContAuth in mContactAuths)
                            {
                                // Check auth name
                                if (lContAuth.AuthKey == lAuth.AuthTypeKey)
                                {
                                    // Found a match
                                    lisSpecialist = true;

                                    // Don't ignore if the contract matches or if the on schedule/off schedule reason has has been changed
                                    if (lContAuth.ContractKey == inContractKey)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

                // If found something and have an output list - Add "not specialist" flag
                if (lisSpecialist && outFailures != null)
                {
                   outFailures.Add(HQ.Scheduling.SchedulingLocalization.s_Specialist);
                }

                // Return if found an index as a specialist
                return lisSpecialist;
            }
        }

        /// <summary>
        /// Update the main status bar stating how many employees and hours are on the schedule and available
        /// </summary>
        private void UpdateMainStatus()
        {
            // Totals run over the range mStartDate to mEndDate: personnel, under-scheduled and
            // overtime figures from mEmployees, and all, available and unfilled hours from the
            // division tree, with the same three for the current site. Any exception blanks the
            // status text instead of propagating.
            try
            {
                // Track stats
                int lPersonnel = 0;
                decimal lAll = 0;
                decimal lAvail = 0;
                decimal lUnfilled = 0;
                decimal lOT = 0;
                decimal lAllSite = 0;
                decimal lAvailSite = 0;
                decimal lUnfilledSite = 0;

                // Count the personnel
                int lUnderScheduled = 0;
                // A two-week view doubles the thresholds: a full-time cap of 40 or 80 hours, a
                // part-time minimum of 8 or 16, and a full-time minimum of 80 percent of the cap,
                // so 32 or 64.
                decimal lMaxHours = Use2Weeks ? 80m : 40m;
                decimal lMinPTHours = Use2Weeks ? 16m : 8m;
                decimal lMinHours = 0.8m * lMaxHours;

                if (mEmployees != null)
                {
                    foreach (Employee lEmployee in mEmployees)
                    {
                        // Count
                        decimal lHours = lEmployee.ComputeScheduledHours(mStartDate, mEndDate, true);
                        if (lEmployee.CanSchedule && !lEmployee.IsStandIn)
                        {
                            lPersonnel++;

                            // Count hours above the regular full time max hours as OT
                            if (lHours > lMaxHours)
                            {
                                // Example, one-week view: a full-timer with 45 hours adds 5 to
                                // lOT, and one with 30 hours is below 32 and counts as
                                // under-scheduled.
                                lOT += (lHours - lMaxHours);
                            }

                            // Count underscheduling or part timer underscheduling
                            if (lEmployee.EmpType == Employee.EEmpType.eFullTime)
                            {
                                if (lHours < lMinHours)
                                {
                                    lUnderScheduled++;
                                }
                            }
                            else if (lEmployee.EmpType == Employee.EEmpType.ePartTime)
                            {
                                // Part-timers are checked only against the minimum, so 6 hours in
                                // a one-week view counts as under-scheduled; other employee types
                                // are never counted as under-scheduled.
                                if (lHours < lMinPTHours)
                                {
                                    lUnderScheduled++;
                                }
                            }
                        }
                    }
                }

                // Two passes over the same tree: the first clears the added marker on each actual
                // shift, and the second sets it when the hours are counted. An actual shift
                // reached more than once in the second pass therefore adds its hours only once.
                if (mDivisions != null)
                {
                    // Clear temporary tracking of counted hounts
                    foreach (Division lDiv in mDivisions)
                    {
                        if (lDiv.Elements != null)
                        {
                            foreach (Client lClient in lDiv.Elements)
                            {
                                if (lClient.Elements != null)
                                {
                                    foreach (Contract lContract in lClient.Elements)
                                    {
                                        if (lContract.Elements != null)
                                        {
                                            foreach (Site lSite in lContract.Elements)
                                            {
                                                if (lSite.Elements != null)
                                                {
                                                    foreach (Post lPost in lSite.Elements)
                                                    {
                                                        if (lPost.Elements != null)
                                                        {
                                                            foreach (Shift lShift in lPost.Elements)
                                                            {
                                                                if (lShift.ActualShifts != null)
                                                                {
                                                                    foreach (ActualShift lActual in lShift.ActualShifts)
                                                                    {
                                                                        lActual.mHoursHaveBeenAdded = false;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Count the shifts
                    foreach (Division lDiv in mDivisions)
                    {
                        if (lDiv.Elements != null)
                        {
                            foreach (Client lClient in lDiv.Elements)
                            {
                                if (lClient.Elements != null)
                                {
                                    foreach (Contract lContract in lClient.Elements)
                                    {
                                        if (lContract.Elements != null)
                                        {
                                            foreach (Site lSite in lContract.Elements)
                                            {
                                                // Site subtotals go only to the site equal to
                                                // GetSite.
                                                bool lIsSite = false;
                                                if (lSite == this.GetSite)
                                                {
                                                    lIsSite = true;
                                                }
                                                if (lSite.Elements != null)
                                                {
                                                    foreach (Post lPost in lSite.Elements)
                                                    {
                                                        if (lPost.Elements != null)
                                                        {
                                                            foreach (Shift lShift in lPost.Elements)
                                                            {
                                                                if (lShift.ActualShifts != null)
                                                                {
                                                                    foreach (ActualShift lActual in lShift.ActualShifts)
                                                                    {
                                                                        // Cancelled shifts add nothing, and the marker set
                                                                        // next stops a later visit from adding the same
                                                                        // shift again.
                                                                        if (!lActual.Cancelled && !lActual.mHoursHaveBeenAdded)
                                                                        {
                                                                            lActual.mHoursHaveBeenAdded = true;
                                                                            // Hours come from ScheduledHours given the bounds of
                                                                            // the displayed range.
                                                                            decimal lActHours = lActual.ScheduledHours(mStartDate, mEndDate);
                                                                            lAll += lActHours;
                                                                            if (lIsSite)
                                                                            {
                                                                                lAllSite += lActHours;
                                                                            }
                                                                            // Unassigned and tentative are tested separately, so
                                                                            // one shift can add its hours to both lAvail and
                                                                            // lUnfilled.
                                                                            if (!lActual.Assigned)
                                                                            {
                                                                                lAvail += lActHours;
                                                                                if (lIsSite)
                                                                                {
                                                                                    lAvailSite += lActHours;
                                                                                }
                                                                            }
                                                                            if (lActual.Tentative)
                                                                            {
                                                                                lUnfilled += lActHours;
                                                                                if (lIsSite)
                                                                                {
                                                                                    lUnfilledSite += lActHours;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Show status
                string lText = String.Format(HQ.Scheduling.SchedulingLocalization.s_MainStatus, lPersonnel, lAll, lOT, lUnderScheduled, lAvail,
                    lUnfilled, lAll == 0 ? 0 : 100 * lOT / lAll, lAll == 0 ? 0 : 100 * lAvail / lAll, lAllSite, lAvailSite, lUnfilledSite);
                // The text just formatted uses percentages guarded against zero hours: with 400
                // total hours, 20 overtime and 60 unassigned, it shows 5 and 15 percent; with no
                // hours both are 0.
                mMainStatusEntry.Update(lText);
            }
            catch
            {
                if (mMainStatusEntry != null)
                {
                    // Blank text replaces the figures when the computation throws; the null check
                    // covers a failure before the entry exists.
                    mMainStatusEntry.Update("");
                }
            }
        }

        /// <summary>
        /// Wakes the post thread by returning the semaphore's single slot. When the slot is already
        /// free the release throws and is ignored, so several calls made before the thread runs
        /// collapse into one wake-up.
        /// </summary>
        private void AllowPostThreadToRun()
        {
            try
            {
                mLoadPostsSemaphore.Release();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Schedule form has closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Schedules_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The stop flag is set before the post thread is woken, so a thread blocked in WaitOne
            // wakes, returns to the loop test and leaves.
            mStopThread = true;
            AllowPostThreadToRun();

            // Track usage
            UsageLog.RecordAction(mConnMgr, UsageLog.EAction.eSchedulingEnd);

            // Wait for threads
            VALMEMEXThread.SafeThreadCancel(mThread, mPostThread);
        }

        /// <summary>
        /// Reload the posts
        /// </summary>
        /// <param name="inForce">True to force the reload</param>
        private void ReloadPosts(bool inForce)
        {
            // Can't call this from UI thread operations because the thread's closing might attempt to invoke before the thread exits
            mForcePostLoad = inForce;
            // Stores the force flag, marks work pending and wakes the post thread; the load itself
            // runs on that thread, not here.
            mLoadPosts = true;
            AllowPostThreadToRun();
        }

        private delegate void GetCurrentSiteDelegate(ref SiteListItem outItem);

        /// <summary>
        /// Returns the first selected site item, switching to the UI thread through Invoke when
        /// called from a worker and reading the result back from args[0]. When nothing is selected,
        /// outItem keeps the value passed in.
        /// </summary>
        void GetCurrentSite(ref SiteListItem outItem)
        {
            if (this.InvokeRequired)
            {
                GetCurrentSiteDelegate lDelegate = new GetCurrentSiteDelegate(GetCurrentSite);
                Object[] args = new Object[] { outItem };
                this.Invoke(lDelegate, args);
                outItem = (SiteListItem)args[0];
            }
            else
            {
                if (this.lv_Sites.SelectedItems.Count > 0)
                {
                    outItem = (SiteListItem)lv_Sites.SelectedItems[0];
                }
            }
        }

        private delegate void SetCurrentSiteDelegate(SiteListItem inSite);

        /// <summary>
        /// Selects the list item whose site key matches, switching to the UI thread when needed; a
        /// null argument or an unmatched key leaves the selection unchanged, and only the first
        /// match is selected.
        /// </summary>
        void SetCurrentSite(SiteListItem inSite)
        {
            if (inSite == null)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                SetCurrentSiteDelegate lDelegate = new SetCurrentSiteDelegate(SetCurrentSite);
                Object[] args = new Object[] { inSite };
                this.Invoke(lDelegate, args);
                
            }
            else
            {
                foreach (SiteListItem item in lv_Sites.Items)
                {
                    // Matching is by site key rather than item identity, so an item from an
                    // earlier list build still finds its counterpart in the current list.
                    if (inSite.Site.Key == item.Site.Key)
                    {
                        item.Selected = true;
                        return;
                    }
                }
            }
        }

        private delegate void GetCurrentEmployeeDelegate(ref EmployeeListItem outItem);

        /// <summary>
        /// Same pattern as GetCurrentSite, applied to the employee list.
        /// </summary>
        void GetCurrentEmployee(ref EmployeeListItem outItem)
        {
            if (this.InvokeRequired)
            {
                GetCurrentEmployeeDelegate lDelegate = new GetCurrentEmployeeDelegate(GetCurrentEmployee);
                Object[] args = new Object[] { outItem };
                this.Invoke(lDelegate, args);
                outItem = (EmployeeListItem)args[0];
            }
            else
            {
                if (this.lv_Employees.SelectedItems.Count > 0)
                {
                    outItem = (EmployeeListItem)lv_Employees.SelectedItems[0];
                }
            }
        }

        private delegate void PrepareToRunPostLoaderDelegate();
        /// <summary>
        /// Runs its body on the UI thread, blocking a worker caller until it finishes. It empties
        /// the site schedule, post list, selections and the employee and division lists, then
        /// rebuilds the menus and lists from that emptied state.
        /// </summary>
        private void PrepareToRunPostLoader()
        {
            if (this.InvokeRequired)
            {
                PrepareToRunPostLoaderDelegate lDelegate = new PrepareToRunPostLoaderDelegate(PrepareToRunPostLoader);
                this.Invoke(lDelegate, null);
            }
            else
            {
                // Clear existing schedules
                p_SiteSchedule.Controls.Clear();
                cb_Posts.Items.Clear();
                mSelectedShift = null;
                mSelSite = null;

                // Assume reloading site will force a reload
                mPosts_StartDate = DateTime.MinValue;
                // MinValue marks the posts as never loaded, so RunPostThread's range comparison
                // treats any other displayed range as changed.
                mPosts_EndDate = DateTime.MinValue;

                // Clear tables of elements
                // ---These lists are guarded by a SW lock from two different threads and can
                // ---be modified from two different threads, so the iterators might fail
                //  ---- Use blocking calls to prevent two threads from running at the same time.

                // Dump references to employees. 
                if (mEmployees != null)
                {
                    // Cleared in place rather than replaced, so every holder of this list
                    // reference sees it empty.
                    mEmployees.Clear();
                }

                // Dump references to divisions and sites
                if (mDivisions != null)
                {
                    mDivisions.Clear();
                }
                // The division selection is dropped along with mSelSite, so the rebuilt menus
                // start with nothing chosen.
                mSelDivision = null;

                // Force reload List boxes
                BuildDivisionsMenu(null);
                BuildClientsMenu(null);
                BuildContractsMenu(null);
                BuildSitesList();
                SetupSiteInfo();
                ShowShiftInfo();
                // Runs after the lists are emptied, so the employee list is redrawn from the
                // cleared data.
                DisplayEmployees();

                // Refresh
                ShowEmployeeInfo();
            }
        }

        /// <summary>
        /// Body of the post thread: it loads contract authorizations once and opens the semaphore,
        /// then loops. With no pending work it blocks on the semaphore; otherwise it clears the
        /// pending flag and runs DoPostThread when the displayed range differs from the last loaded
        /// range or a reload is forced. The loop ends when mStopThread is seen at the top.
        /// </summary>
        private void RunPostThread()
        {
            // Load initial data
            LoadContractAuths();
            //We've done initial loading, so let might loading happen.
            //But don't allow a module switch to happen until there's
            //been some initializing done
            try
            {
                // A release that fails because the slot is already free is swallowed, as in
                // AllowPostThreadToRun.
                mLoadPostsSemaphore.Release(1);
            }
            catch { }

            // Loop until stopped
            while (!(mStopThread))
            {
                // Wait until wake up event fires
                if (!mLoadPosts)
                {
                    // After waking, the loop tests mStopThread and mLoadPosts again instead of
                    // loading straight away.
                    mLoadPostsSemaphore.WaitOne();
                }
                else
                {
                    // Cleared before loading, so a ReloadPosts call made during the load sets it
                    // again and causes another pass.
                    mLoadPosts = false;

                    // Track if post was loaded (ignore while loading, post intervals and complex filters will retry)
                    if (mPosts_StartDate != mStartDate || mPosts_EndDate != mEndDate || mForcePostLoad)
                    {
                        // Load post information on this background thread
                        try
                        {
                            DoPostThread();
                        }
                        catch (Exception exc)
                        {
                            // An enumeration over a list changed by another thread is recognised
                            // by its exception message text and skips to the next loop pass.
                            // Because mLoadPosts is already cleared, the thread then waits for the
                            // next wake-up. Any other exception is rethrown out of the thread
                            // body.
                            if (0 == exc.Message.CompareTo("Collection was modified; enumeration operation may not execute."))
                            {
                                continue;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }
            }
        }
    }
}
