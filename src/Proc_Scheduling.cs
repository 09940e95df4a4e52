/*
 * Runs a one-week scheduling processing session as a modal form. CanProcess must run first: it
 * checks the date range, fills the post list through LoadPosts, then finds or creates this user's
 * master lock record through LoadLockRecord, and may reopen it. Selecting a post fills the
 * employee list through LoadPost. Selecting an employee places one ProcSchEmployee control in the
 * shift panel through LoadEmployee. The toolbar locks or unlocks single posts against the shared
 * master lock key, or closes the form either leaving the session open or marking it eSchReady
 * through LockSession.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using HQ.Scheduling;
using HQ.DevSupport;

#nullable enable annotations
#nullable disable warnings

namespace HQ
{
    public class Proc_Scheduling : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shared by every query here and handed to ProcSchEmployee and to Post.Lock and
        /// Post.Unlock.
        /// </summary>
        private ConnMgr mConnMgr;

        /// <summary>
        /// Walked as Division, Client, Contract, Site, Post in LoadPosts; mPerms is the permission
        /// set checked there for each post.
        /// </summary>
        private ArrayList mDivisions;
        private ArrayList mPerms;

        /// <summary>
        /// The processing window; CanProcess requires it to span exactly seven days from a Sunday,
        /// and shifts are kept when they overlap it.
        /// </summary>
        private DateTime mStartDate;
        private DateTime mEndDate;

        /// <summary>
        /// Refilled by LoadPost for the selected post only; mUnassigned backs the
        /// "&lt;Unassigned&gt;" row in the employee list.
        /// </summary>
        private List<Employee> mEmployees;
        private List<ActualShift> mUnassigned;
        /// <summary>
        /// Every post row loaded, even when a search filter hides some of them in lv_Posts;
        /// HandleSearch and CloseLock read this list rather than the list view.
        /// </summary>
        private List<LVI_SchPostStatus> mPosts;

        /// <summary>
        /// Stays null until LoadLockRecord runs; post locks are compared against this key to tell
        /// whether this session owns them.
        /// </summary>
        private Payroll.EMasterLockStatus mMasterLockStatus;
        private PrimaryKey mMasterLockKey;

        private System.Windows.Forms.ImageList im_Toolbar;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ListView lv_Employees;
        private System.Windows.Forms.ColumnHeader ch_EmpName;
        private System.Windows.Forms.Panel p_ActualShifts;
        private System.Windows.Forms.ListView lv_Posts;
        private System.Windows.Forms.ColumnHeader ch_Site;
        private System.Windows.Forms.ColumnHeader ch_Status;
        private System.Windows.Forms.ColumnHeader ch_Errors;
        private System.Windows.Forms.ColumnHeader ch_EmpErrs;
        private System.Windows.Forms.ColumnHeader ch_SchHours;
        private System.Windows.Forms.ColumnHeader ch_ActHours;
        private System.Windows.Forms.ColumnHeader ch_OTHours;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton b_CloseOpen;
        private System.Windows.Forms.ToolStripButton b_CloseLock;
        private System.Windows.Forms.ToolStripButton b_LockPost;
        private System.Windows.Forms.ToolStripButton b_UnlockPost;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripTextBox t_Search;
        private System.ComponentModel.IContainer components;

        #region Init
        public Proc_Scheduling(
            ConnMgr inConnMgr,
            ArrayList inDivisions,
            ArrayList inPerms,
            DateTime inStartDate,
            DateTime inEndDate)
        {
            InitializeComponent();
            // Each list view gets a StringSorter on column 0; the instances are not stored in
            // fields.
            StringSorter sorter = new StringSorter(this.lv_Posts, 0, true);
            sorter = new StringSorter(this.lv_Employees, 0, true);

            // Typing in t_Search raises HandleSearch, which filters the post list.
            new SearchManager(this.t_Search, 1).DoSearch += new SearchManager.SearchManagerDelegate(this.HandleSearch);

            // Created before any loading so that LoadPosts and LoadPost can fill them.
            this.mEmployees = new List<Employee>();
            this.mUnassigned = new List<ActualShift>();
            this.mPosts = new List<LVI_SchPostStatus>();

            this.mConnMgr = inConnMgr;
            this.mDivisions = inDivisions;
            this.mPerms = inPerms;
            this.mStartDate = inStartDate;
            this.mEndDate = inEndDate;
        }
        /// <summary>
        /// Rebuilds lv_Posts from mPosts. Empty or null text restores every row; otherwise a row is
        /// kept when the upper-cased text occurs in the post name or in its Site ancestor's name.
        /// For example, "gate" becomes "GATE" and matches a post named "North Gate".
        /// </summary>
        private void HandleSearch(object field, string text)
        {
            this.lv_Posts.Items.Clear();

            if (text == null || text.Length == 0)
            {
                this.lv_Posts.Items.AddRange(this.mPosts.ToArray());
                return;
            }

            text = text.ToUpper();
            // Layout is suspended while rows are added one by one and resumed at the end.
            this.lv_Posts.SuspendLayout();

            foreach (LVI_SchPostStatus cur in this.mPosts)
            {
                Post post = cur.GetPost;
                if (post.Name.ToUpper().Contains(text))
                {
                    this.lv_Posts.Items.Add(cur);
                    continue;
                }

                // Reached only when the post name did not match, so a row is added at most once.
                if (post.GetAncestor<Site>().Name.ToUpper().Contains(text))
                {
                    this.lv_Posts.Items.Add(cur);
                    continue;
                }
            }

            this.lv_Posts.ResumeLayout();
        }
        #endregion
        /// <summary>
        /// Refreshes the selected post row, then every employee row whose employee is the control's
        /// employee. Rows are either LVI_EmployeeStatus or the plain PKListItem&lt;Employee&gt;
        /// used for "&lt;Unassigned&gt;".
        /// </summary>
        public void EmployeeChanged(ProcSchEmployee inControl)
        {
            // With no post selected, nothing is refreshed, including the employee rows.
            if (lv_Posts.SelectedItems.Count == 0)
                return;

            ((LVI_SchPostStatus)this.lv_Posts.SelectedItems[0]).UpdateItems();
            foreach (PKListItem item in this.lv_Employees.Items)
            {
                if (item is LVI_EmployeeStatus)
                {
                    LVI_EmployeeStatus status = (LVI_EmployeeStatus)item;
                    if (status.GetEmployee == inControl.Employee)
                        status.UpdateItems();

                    continue;
                }

                if (!(item is PKListItem<Employee>))
                    continue;

                PKListItem<Employee> empItem = (PKListItem<Employee>)item;
                if (empItem.Data == inControl.Employee)
                    empItem.UpdateItems();
            }
        }
        #region CanProcess
        /// <summary>Performs processing checks as to whether processing can continue</summary>
        /// <returns>True if processing session can continue, false if it should not</returns>
        public bool CanProcess()
        {
            // The gap must be exactly 7.0 days, so a midnight Sunday start with an end at midnight
            // seven days later passes, while an end on the Saturday gives 6.0 and is refused.
            if (this.mEndDate.Subtract(this.mStartDate).TotalDays != 7.0)
            {
                MessageBox.Show(this, SchedulingLocalization.s_ProcSchSingle, SchedulingLocalization.s_ProcSchTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return (false);
            }

            if (this.mStartDate.DayOfWeek != DayOfWeek.Sunday)
            {
                MessageBox.Show(this, SchedulingLocalization.s_ProcSchInvalidWeek, SchedulingLocalization.s_ProcSchTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return (false);
            }

            // The end may not be after today, so a week can be processed from its end date onward.
            if (this.mEndDate > DateTime.Today)
            {
                MessageBox.Show(this, SchedulingLocalization.s_ProcSchFuture, SchedulingLocalization.s_ProcSchTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return (false);
            }

            // Must come before LoadLockRecord, which stamps the master lock key onto each row in
            // mPosts. A repeat call adds no duplicates because LoadPosts skips posts already
            // listed.
            LoadPosts();

            if (this.mPosts.Count == 0)
            {
                MessageBox.Show(this, SchedulingLocalization.s_ProcPerms, SchedulingLocalization.s_ProcSchTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return (false);
            }

            // Creates a record when none exists, so the key stays null only if that insert returns
            // no key.
            LoadLockRecord();

            if (mMasterLockKey == null)
            {
                MessageBox.Show(this, SchedulingLocalization.s_MLError, SchedulingLocalization.s_ProcSchTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return (false);
            }

            // A processed session is refused. Any other non-open state is reopened only after the
            // user confirms (the default button is No) and UnlockSession succeeds.
            if (mMasterLockStatus != Payroll.EMasterLockStatus.eOpen)
            {
                if (mMasterLockStatus == Payroll.EMasterLockStatus.eProcessed)
                {
                    MessageBox.Show(this, SchedulingLocalization.s_ProcCannotUnlock, SchedulingLocalization.s_ProcSchTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return (false);
                }

                if (MessageBox.Show(this, SchedulingLocalization.s_ProcSchUnlockConf, "Unlock Session?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return (false);

                if (UnlockSession() == false)
                {
                    MessageBox.Show(this, SchedulingLocalization.s_ProcSchUnlockErr, SchedulingLocalization.s_ProcSchTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return (false);
                }

                MessageBox.Show(this, SchedulingLocalization.s_ProcSchUnlocked, SchedulingLocalization.s_ProcSchTitle, MessageBoxButtons.OK);
                return (true);
            }

            return (true);
        }
        /// <summary>Reopens the session lock record if the lock exists and hasn't changed</summary>
        protected bool UnlockSession()
        {
            // Works inside one transaction: BEGIN, a SELECT ... FOR UPDATE on the same connection
            // to hold the row, then the update and COMMIT. If the stored status no longer equals
            // the status loaded earlier, it rolls back and returns false, so a record changed
            // elsewhere is not overwritten.
            if (this.mMasterLockKey == null)
                return (false);

            string cmd = "BEGIN";
            NonQuery nq = new NonQuery(this.mConnMgr, cmd);
            nq.Exec();

            cmd = "SELECT Status FROM sch_masterlock WHERE PK_Index=@PK_Index FOR UPDATE";
            // Built on the NonQuery's connection so that the read takes part in the open
            // transaction.
            Query q = new Query(nq.GetConnection(), cmd, "sch_masterlock");
            q.AddInputParameter("@PK_Index", this.mMasterLockKey);
            DataTable table = q.Run();
            Payroll.EMasterLockStatus status = (Payroll.EMasterLockStatus)(int)table.Rows[0]["Status"];
            if (status != this.mMasterLockStatus)
            {
                cmd = "ROLLBACK";
                nq.Reset(cmd);
                nq.Exec();
                nq.Close();
                return (false);
            }

            status = Payroll.EMasterLockStatus.eOpen;
            // The update finds its row through PrimaryKey.WhereClause with parameters from
            // AddWhereParms, while the select used @PK_Index.
            cmd = $"UPDATE sch_masterlock SET Status=@Status WHERE {PrimaryKey.WhereClause}";
            nq.Reset(cmd);
            nq.AddInputParameter("@Status", (int)status);
            mMasterLockKey.AddWhereParms(nq);
            nq.Run();

            cmd = "COMMIT";
            nq.Reset(cmd);
            nq.Exec();
            nq.Close();
            return (true);
        }
        /// <summary>
        /// Uses the same transaction pattern as UnlockSession, but with no status comparison: the
        /// row is held for update and then set to eSchReady whatever it held. It returns false only
        /// when no lock key is loaded.
        /// </summary>
        protected bool LockSession()
        {
            if (this.mMasterLockKey == null)
                return (false);

            string cmd = "BEGIN";
            NonQuery nq = new NonQuery(this.mConnMgr, cmd);
            nq.Exec();

            cmd = "SELECT Status FROM sch_masterlock WHERE PK_Index=@PK_Index FOR UPDATE";
            Query q = new Query(nq.GetConnection(), cmd, "sch_masterlock");
            q.AddInputParameter("@PK_Index", this.mMasterLockKey);
            DataTable table = q.Run();
            Payroll.EMasterLockStatus status = (Payroll.EMasterLockStatus)(int)table.Rows[0]["Status"];

            status = Payroll.EMasterLockStatus.eSchReady;
            cmd = $"UPDATE sch_masterlock SET Status=@Status WHERE {PrimaryKey.WhereClause}";
            nq.Reset(cmd);
            nq.AddInputParameter("@Status", (int)status);
            mMasterLockKey.AddWhereParms(nq);
            nq.Run();

            cmd = "COMMIT";
            nq.Reset(cmd);
            nq.Exec();
            nq.Close();
            return (true);
        }
        /// <summary>Loads a <see cref="Payroll.MasterLock"/> record for the current user and time frame</summary>
        protected void LoadLockRecord()
        {
            // Fetches every master lock row with exactly this start and end, then keeps the first
            // one whose FK_Users equals the current user's key. If none matches, it inserts an
            // open record and takes its key from nq.Run. Finally it assigns that key to every post
            // row.
            string cmd = "SELECT * FROM sch_masterlock WHERE StartDate=@StartDate AND EndDate=@EndDate";
            Query q = new Query(mConnMgr, cmd, "sch_masterlock", true);
            q.AddInputParameter("@StartDate", mStartDate);
            q.AddInputParameter("@EndDate", mEndDate);
            DataTable table = q.Run();
            q.Close();
            PrimaryKey userKey = mConnMgr.UserKey;

            foreach (DataRow row in table.Rows)
            {
                // Rows that belong to other users for the same week are skipped.
                if (new PrimaryKey(row, "FK_Users", PrimaryKey.EOwner.eUnknown) != userKey)
                    continue;

                mMasterLockKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                mMasterLockStatus = (Payroll.EMasterLockStatus)(int)row["Status"];
                break;
            }

            if (mMasterLockKey == null)
            {
                // A new record always starts open, so CanProcess goes on without asking to unlock.
                mMasterLockStatus = Payroll.EMasterLockStatus.eOpen;
                cmd = $"INSERT INTO sch_masterlock SET FK_Users=@FK_Users, StartDate=@StartDate, EndDate=@EndDate, Status=@Status";
                NonQuery nq = new NonQuery(mConnMgr, cmd);
                nq.AddInputParameter("@FK_Users", userKey);
                nq.AddInputParameter("@StartDate", mStartDate);
                nq.AddInputParameter("@EndDate", mEndDate);
                nq.AddInputParameter("@Status", (int)mMasterLockStatus);
                mMasterLockKey = nq.Run("sch_masterlock");
                nq.Close();
            }

            foreach (LVI_SchPostStatus item in this.mPosts)
            {
                item.MasterLock = mMasterLockKey;
            }
        }
        /// <summary>Loads all postings the user can act upon</summary>
        protected void LoadPosts()
        {
            // Adds one row for each post in the division tree where the user holds the
            // ePrepPayroll permission bit. One employee list is cleared and refilled by
            // GetEmployeeList for each post just before that post's row is built.
            List<Employee> employees = new List<Employee>();
            foreach (Division div in this.mDivisions)
            {
                foreach (Client client in div.Elements)
                {
                    foreach (Contract contr in client.Elements)
                    {
                        foreach (Site site in contr.Elements)
                        {
                            foreach (Post post in site.Elements)
                            {
                                Permission.EPermissions permission = Permission.GetPermission(mPerms, post, PrimaryKey.EOwner.ePost, post.DivisionKey);
                                // Bit test: a post is listed when ePrepPayroll is set, whatever
                                // other bits are present.
                                if ((permission & Permission.EPermissions.ePrepPayroll) == 0)
                                    continue;

                                bool found = false;
                                // Duplicates are detected by key against the rows currently in
                                // lv_Posts, with a linear scan for each post.
                                foreach (LVI_SchPostStatus match in this.lv_Posts.Items)
                                {
                                    if (match.Key == post.Key)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (found)
                                    continue;

                                // Add post
                                GetEmployeeList(employees, null, post);
                                LVI_SchPostStatus status = new LVI_SchPostStatus(post, mStartDate, mEndDate, employees);
                                this.mPosts.Add(status);
                                this.lv_Posts.Items.Add(status);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region Controls

        /// <summary>Returns currently selected post</summary>
        protected Post GetPost
        {
            // Null when no post row is selected; LoadPost checks for it, while LoadEmployee passes
            // the value on.
            get
            {
                if (this.lv_Posts.SelectedItems.Count == 0)
                    return (null);
                return (((LVI_SchPostStatus)this.lv_Posts.SelectedItems[0]).GetPost);
            }
        }
        /// <summary>
        /// Clears both outputs, then walks each shift's actual shifts. It skips cancelled ones and
        /// any that do not overlap the window, sends unassigned ones to ioUnassigned when it is not
        /// null, and collects each distinct assigned employee in first-seen order.
        /// </summary>
        protected void GetEmployeeList(List<Employee> ioEmployees, List<ActualShift> ioUnassigned, Post inPost)
        {
            ioEmployees.Clear();
            if (ioUnassigned != null)
                ioUnassigned.Clear();

            foreach (Shift shift in inPost.Elements)
            {
                if (shift.ActualShifts == null)
                    continue;

                foreach (ActualShift actShift in shift.ActualShifts)
                {
                    // Overlap test: a shift ending exactly at mStartDate, or starting exactly at
                    // mEndDate, is excluded; one from late Saturday into early Sunday morning of
                    // the week is included.
                    if (actShift.Cancelled || actShift.ScheduledEnd <= this.mStartDate || actShift.ScheduledStart >= this.mEndDate)
                        continue;

                    if (!actShift.Assigned)
                    {
                        if (ioUnassigned != null)
                            ioUnassigned.Add(actShift);
                        continue;
                    }

                    // An assigned shift with no employee is ignored; Contains stops one employee
                    // from being listed twice.
                    if (actShift.Employee == null || ioEmployees.Contains(actShift.Employee))
                        continue;

                    ioEmployees.Add(actShift.Employee);
                }
            }
        }
        /// <summary>Loads employees with statistics for the current post</summary>
        protected void LoadPost()
        {
            // Everything is cleared first, so deselecting a post leaves the employee list and
            // shift panel empty.
            this.p_ActualShifts.Controls.Clear();
            this.lv_Employees.Items.Clear();
            this.mEmployees.Clear();
            this.mUnassigned.Clear();

            // Load employees with shifts at the currently selected posting
            Post post = GetPost;
            if (post == null)
                return;

            GetEmployeeList(this.mEmployees, this.mUnassigned, post);
            // The "<Unassigned>" row has a null key and comes before the employees; LoadEmployee
            // treats any row that is not LVI_EmployeeStatus as this row.
            if (this.mUnassigned.Count > 0)
            {
                // Add a fake employee
                PKListItem<Employee> unassignedItem = new PKListItem<Employee>((PrimaryKey)null, "<Unassigned>");
                this.lv_Employees.Items.Add(unassignedItem);
            }

            // Add the employees
            foreach (Employee emp in this.mEmployees)
            {
                LVI_EmployeeStatus item = new LVI_EmployeeStatus(emp, post, mStartDate, mEndDate);
                this.lv_Employees.Items.Add(item);
            }
        }
        /// <summary>Loads actual shifts for the currently selected employee</summary>
        private void lv_Employees_Click(object sender, EventArgs e)
        {
            // Wired to SelectedIndexChanged, so it runs on every selection change, including
            // deselection.
            LoadEmployee();
        }
        /// <summary>Loads actual shifts for the currently selected employee</summary>
        protected void LoadEmployee()
        {
            // The panel holds at most one ProcSchEmployee at a time, docked at the origin. A real
            // employee row gets that employee's shifts; the "<Unassigned>" row gets mUnassigned.
            this.p_ActualShifts.Controls.Clear();
            if (this.lv_Employees.SelectedItems.Count == 0)
                return;

            // Determine user
            PKListItem item = (PKListItem)this.lv_Employees.SelectedItems[0];
            if (item is LVI_EmployeeStatus)
            {
                LVI_EmployeeStatus empItem = (LVI_EmployeeStatus)item;
                ProcSchEmployee employee = new ProcSchEmployee(mConnMgr, empItem.GetEmployee, GetPost, mStartDate, mEndDate);
                employee.Location = new System.Drawing.Point(0, 0);
                this.p_ActualShifts.Controls.Add(employee);
                return;
            }

            ProcSchEmployee unAssShifts = new ProcSchEmployee(mConnMgr, mUnassigned, GetPost, mStartDate, mEndDate);
            unAssShifts.Location = new System.Drawing.Point(0, 0);
            this.p_ActualShifts.Controls.Add(unAssShifts);
        }
        #endregion

        protected void CloseLeaveOpen()
        {
            // The master lock record is not touched, so the session keeps its current state.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        protected void CloseLock()
        {
            // Every loaded post is checked, including rows hidden by the search filter; a single
            // unlocked post stops the close.
            foreach (LVI_SchPostStatus item in this.mPosts)
            {
                Post.EStatus status = item.GetPost.Status(this.mStartDate);
                if (status != Post.EStatus.eUnlocked)
                    continue;
                MessageBox.Show(this, SchedulingLocalization.s_ProcCannotLock, SchedulingLocalization.s_ProcCannotLockTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (MessageBox.Show(this, SchedulingLocalization.s_ProcLockConf, SchedulingLocalization.s_ProcLockTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // After confirmation the master record is set to eSchReady before the form closes with
            // OK.
            LockSession();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        protected void LockPost()
        {
            // A post can be locked only when every non-cancelled actual shift ending on or after
            // mStartDate is assigned and has both actual start and end times. There is no upper
            // date bound, so later shifts on the post are checked too.
            if (this.lv_Posts.SelectedItems.Count == 0)
                return;

            // Check all
            LVI_SchPostStatus selItem = (LVI_SchPostStatus)this.lv_Posts.SelectedItems[0];
            if (selItem == null || selItem.GetPost == null)
                return;

            Post post = selItem.GetPost;
            foreach (Shift shift in post.Elements)
            {
                if (shift.ActualShifts == null)
                    continue;

                foreach (ActualShift actShift in shift.ActualShifts)
                {
                    if (actShift.Cancelled || actShift.ScheduledEnd < this.mStartDate)
                        continue;

                    if (actShift.Assigned && actShift.HasActualStart && actShift.HasActualEnd)
                        continue;
                    MessageBox.Show(this, SchedulingLocalization.s_ProcCannotLockPostPartial, SchedulingLocalization.s_ProcCannotLockPostTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }

            // Lock
            if (post.Status(this.mStartDate) == Post.EStatus.eLocked)
            {
                // Already locked: a lock under this session's key gets the "currently locked"
                // message, and any other lock names its locking user.
                if (post.MasterLock(this.mStartDate) == mMasterLockKey)
                {
                    MessageBox.Show(this, SchedulingLocalization.s_ProcPostCurLocked, SchedulingLocalization.s_ProcCannotLockPostTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                MessageBox.Show(this, SchedulingLocalization.s_ProcPostLockedBy + " " + post.LockingUser(this.mStartDate) + ".", SchedulingLocalization.s_ProcCannotLockPostTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            // A failed Lock shows a message, but the refresh below still runs.
            if (!post.Lock(mConnMgr, this.mMasterLockKey, this.mStartDate, this.mEndDate))
                MessageBox.Show(this, SchedulingLocalization.s_ProcCannotLockPost, SchedulingLocalization.s_ProcCannotLockPostTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            selItem.UpdateItems();
            // The panel holds only ProcSchEmployee controls added by LoadEmployee; each one is
            // told that the post changed before LoadEmployee rebuilds the panel.
            foreach (ProcSchEmployee ctrl in this.p_ActualShifts.Controls)
            {
                if (ctrl == null)
                    continue;
                ctrl.PostChanged();
            }
            LoadEmployee();
        }
        protected void UnlockPost()
        {
            if (this.lv_Posts.SelectedItems.Count == 0)
                return;

            // Check all
            LVI_SchPostStatus selItem = (LVI_SchPostStatus)this.lv_Posts.SelectedItems[0];
            Post post = selItem.GetPost;
            // An unlocked post is left alone without any message.
            if (post.Status(this.mStartDate) == Post.EStatus.eUnlocked)
                return;

            // A lock held under another master lock key can be broken only after the user confirms
            // a message naming its locking user; the default button is No.
            if (post.MasterLock(this.mStartDate) != mMasterLockKey)
            {
                string message = String.Format("{0} {1}.  {2}",
                    SchedulingLocalization.s_ProcForceUnlockPostPrefix,
                    post.LockingUser(this.mStartDate),
                    SchedulingLocalization.s_ProcForceUnlockPostPostfix);

                if (MessageBox.Show(this, message, SchedulingLocalization.s_ProcCannotLockPostTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    return;
            }

            // Unlock
            if (!post.Unlock(mConnMgr, this.mStartDate))
            {
                MessageBox.Show(this, SchedulingLocalization.s_ProcCannotUnlockPost, SchedulingLocalization.s_ProcCannotUnlockPostTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            selItem.UpdateItems();
            // Unlike LockPost, the panel is not rebuilt; the existing controls are only told that
            // the post changed.
            foreach (ProcSchEmployee ctrl in this.p_ActualShifts.Controls)
            {
                ctrl.PostChanged();
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container, which owns im_Toolbar.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Proc_Scheduling));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.lv_Employees = new System.Windows.Forms.ListView();
            this.ch_EmpName = new System.Windows.Forms.ColumnHeader();
            this.ch_EmpErrs = new System.Windows.Forms.ColumnHeader();
            this.p_ActualShifts = new System.Windows.Forms.Panel();
            this.lv_Posts = new System.Windows.Forms.ListView();
            this.ch_Site = new System.Windows.Forms.ColumnHeader();
            this.ch_Status = new System.Windows.Forms.ColumnHeader();
            this.ch_Errors = new System.Windows.Forms.ColumnHeader();
            this.ch_SchHours = new System.Windows.Forms.ColumnHeader();
            this.ch_ActHours = new System.Windows.Forms.ColumnHeader();
            this.ch_OTHours = new System.Windows.Forms.ColumnHeader();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_CloseOpen = new System.Windows.Forms.ToolStripButton();
            this.b_CloseLock = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.b_LockPost = new System.Windows.Forms.ToolStripButton();
            this.b_UnlockPost = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.t_Search = new System.Windows.Forms.ToolStripTextBox();
            this.im_Toolbar = new System.Windows.Forms.ImageList(this.components);
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");

            resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Employees);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.p_ActualShifts);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Posts);
            resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");

            // Add toolstrip
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);

            resources.ApplyResources(this.lv_Employees, "lv_Employees");
            this.lv_Employees.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_EmpName,
            this.ch_EmpErrs});
            this.lv_Employees.FullRowSelect = true;
            this.lv_Employees.MultiSelect = false;
            this.lv_Employees.Name = "lv_Employees";
            this.lv_Employees.UseCompatibleStateImageBehavior = false;
            this.lv_Employees.View = System.Windows.Forms.View.Details;

            this.lv_Employees.SelectedIndexChanged += new System.EventHandler(this.lv_Employees_Click);

            resources.ApplyResources(this.ch_EmpName, "ch_EmpName");

            resources.ApplyResources(this.ch_EmpErrs, "ch_EmpErrs");

            resources.ApplyResources(this.p_ActualShifts, "p_ActualShifts");
            this.p_ActualShifts.Name = "p_ActualShifts";

            resources.ApplyResources(this.lv_Posts, "lv_Posts");
            this.lv_Posts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Site,
            this.ch_Status,
            this.ch_Errors,
            this.ch_SchHours,
            this.ch_ActHours,
            this.ch_OTHours});
            this.lv_Posts.FullRowSelect = true;
            this.lv_Posts.MultiSelect = false;
            this.lv_Posts.Name = "lv_Posts";
            this.lv_Posts.UseCompatibleStateImageBehavior = false;
            this.lv_Posts.View = System.Windows.Forms.View.Details;

            this.lv_Posts.SelectedIndexChanged += new System.EventHandler(this.lv_Posts_SelectedIndexChanged);

            resources.ApplyResources(this.ch_Site, "ch_Site");

            resources.ApplyResources(this.ch_Status, "ch_Status");

            resources.ApplyResources(this.ch_Errors, "ch_Errors");

            resources.ApplyResources(this.ch_SchHours, "ch_SchHours");

            resources.ApplyResources(this.ch_ActHours, "ch_ActHours");

            resources.ApplyResources(this.ch_OTHours, "ch_OTHours");

            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_CloseOpen,
            this.b_CloseLock,
            this.toolStripSeparator1,
            this.b_LockPost,
            this.b_UnlockPost,
            this.toolStripSeparator2,
            this.toolStripLabel1,
            this.t_Search});
            this.toolStrip1.Name = "toolStrip1";

            resources.ApplyResources(this.b_CloseOpen, "b_CloseOpen");
            this.b_CloseOpen.Name = "b_CloseOpen";
            this.b_CloseOpen.Click += new System.EventHandler(this.b_CloseOpen_Click);

            resources.ApplyResources(this.b_CloseLock, "b_CloseLock");
            this.b_CloseLock.Name = "b_CloseLock";
            this.b_CloseLock.Click += new System.EventHandler(this.b_CloseLock_Click);

            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";

            resources.ApplyResources(this.b_LockPost, "b_LockPost");
            this.b_LockPost.Name = "b_LockPost";
            this.b_LockPost.Click += new System.EventHandler(this.b_LockPost_Click);

            resources.ApplyResources(this.b_UnlockPost, "b_UnlockPost");
            this.b_UnlockPost.Name = "b_UnlockPost";
            this.b_UnlockPost.Click += new System.EventHandler(this.b_UnlockPost_Click);

            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";

            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            this.toolStripLabel1.Name = "toolStripLabel1";

            resources.ApplyResources(this.t_Search, "t_Search");
            this.t_Search.Name = "t_Search";

            this.im_Toolbar.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.im_Toolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("im_Toolbar.ImageStream")));
            this.im_Toolbar.TransparentColor = System.Drawing.Color.Transparent;
            this.im_Toolbar.Images.SetKeyName(0, "");
            this.im_Toolbar.Images.SetKeyName(1, "");
            this.im_Toolbar.Images.SetKeyName(2, "");
            this.im_Toolbar.Images.SetKeyName(3, "");

            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "Proc_Scheduling";
            this.ShowInTaskbar = false;
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Selecting or deselecting a post reloads the employee list and clears the shift panel.
        /// </summary>
        private void lv_Posts_SelectedIndexChanged(object sender, EventArgs e) { LoadPost(); }

        /// <summary>
        /// Toolbar buttons only forward to the matching protected methods.
        /// </summary>
        private void b_CloseOpen_Click(object sender, EventArgs e) { CloseLeaveOpen(); }
        private void b_CloseLock_Click(object sender, EventArgs e) { CloseLock(); }
        private void b_LockPost_Click(object sender, EventArgs e) { LockPost(); }
        private void b_UnlockPost_Click(object sender, EventArgs e) { UnlockPost(); }
    }
}
