/*
 * Event handlers and helpers for the scheduling form. Selecting a site, date or employee updates
 * fields such as mSelSite, mSelectedShift, mStartDate and mFilter, then calls the form's rebuild
 * routines (BuildPostsList, DisplayEmployees, ReloadPosts, SetStartDate) to redraw. Shift edits
 * (assign, cancel, clear) go through CheckEditPerms first, change the shift through mConnMgr, and
 * then call ElementChanged for each touched element. Menu and button handlers mostly open dialogs
 * or MDI editor windows for the selected site, contract, client or employee, and reload posts when
 * the dialog reports a change.
 */
using HQ.HR;
using HQ.Scheduling;
using Syncfusion.Windows.Forms.Grid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace HQ
{
    /// <summary>
    /// Summary description for Schedules.
    /// </summary>
    public partial class Schedules : System.Windows.Forms.Form
    {
        /// <summary>
        /// Stores the first selected site in mSelSite, or null when nothing is selected. Then it
        /// runs the refresh chain in a fixed order (posts, site info, shift info, employee list,
        /// status bar), so each step reads the new selection.
        /// </summary>
        private void lv_Sites_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lv_Sites.SelectedItems.Count != 0)
            {
                mSelSite = ((SiteListItem)lv_Sites.SelectedItems[0]).Site;
            }
            else
            {
                mSelSite = null;
            }
            BuildPostsList();
            SetupSiteInfo();
            ShowShiftInfo();
            DisplayEmployees();
            UpdateMainStatus();
        }

        private void Schedules_Load(object sender, System.EventArgs e)
        {
            // The true argument is the same one the reload button and post dialogs pass; the
            // termination handler passes false instead.
            ReloadPosts(true);
        }

        #region AssignEmployeee
        /// <summary>
        /// Checks the post lock for the start date first and the edit permission second. On either
        /// failure it shows a message under the caller's title and returns false, so callers only
        /// need to stop when the result is false.
        /// </summary>
        public bool CheckEditPerms(Post inPost, DateTime inStartDate, string inTitle)
        {
            if (inPost.Locked(inStartDate))
            {
                MessageBox.Show(this, SchedulingLocalization.s_PostLocked, inTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            if (!Permission.CheckPermission(Permission.EPermissions.eEdit, mPermRecords, inPost, PrimaryKey.EOwner.ePost, null))
            {
                MessageBox.Show(this, SchedulingLocalization.s_NoPerms, inTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Assigns an employee to a shift on a given day. For employees flagged
        /// RequiresNotification, it first collects a written explanation. The EditActualShift
        /// dialog then performs the assignment, and the notification event is recorded only if that
        /// dialog is confirmed. Returns false whenever the user backs out or lacks rights.
        /// </summary>
        public bool DoAssignEmployee(Employee inEmployee, Shift inShift, DateTime inStartDate, Shift.EDOW inDOW)
        {
            Post inPost = (Post)inShift.Owner;
            if (!CheckEditPerms(inPost, inStartDate, SchedulingLocalization.s_CannotAssignEmp))
            {
                return false;
            }

            // Stays null unless a notification is needed; later code uses null as the signal to
            // skip recording the event.
            string inComment = null;
            if (inEmployee.RequiresNotification)
            {
                inComment = "";
                // Re-prompts until the trimmed explanation has at least 15 characters. The
                // previous text is passed back into the dialog so the user can extend it. Cancel
                // abandons the whole assignment.
                while (true)
                {
                    GetComment c = new GetComment(GetComment.EButtonStyle.eOKCancel, SchedulingLocalization.s_InvalidAssignmentTitle,
                        SchedulingLocalization.s_InvalidAssignment, inComment);
                    if (c.ShowDialog(this) == DialogResult.Cancel)
                    {
                        return false;
                    }

                    inComment = c.Comment.Trim();
                    if (inComment.Length >= 15)
                    {
                        break;
                    }

                    MessageBox.Show(this, SchedulingLocalization.s_InvalidExplanation, SchedulingLocalization.s_InvalidExplanationTitle);
                }

                // Wraps the explanation with the site name, the full day name and the shift's
                // start date and time (inStartDate plus StartTime, e.g. midnight plus 07:00 gives
                // 07:00 on that day). Each entry from the employee's error list is then appended
                // on its own CRLF-separated line.
                inComment = string.Format(SchedulingLocalization.s_SchReqsOverride, inComment,
                    inShift.GetAncestor<Site>().Name, Shift.DOWFullString(inDOW), inStartDate.Add(inShift.StartTime));
                foreach (string s in inEmployee.GetErrorList())
                {
                    inComment += "\r\n" + s;
                }
            }

            EditActualShift eas = new EditActualShift(mConnMgr, inShift, inStartDate, mEndDate, inDOW, inEmployee, mPermRecords);
            if (eas.ShowDialog(this) == DialogResult.Cancel)
            {
                return false;
            }

            // Runs after the assignment dialog succeeds, so a cancelled assignment leaves no
            // notification event behind.
            if (inComment != null)
            {
                Employee.RecordEvent(inEmployee.Key, mConnMgr, Employee.EEvents.eNotification, inComment, inStartDate, inStartDate);
            }

            ElementChanged(inShift);
            return true;
        }

        /// <summary>
        /// Assigns the selected employee to the selected shift cell. It does nothing if either is
        /// missing, and converts the cell's DOW into the Shift.EDOW form the overload expects.
        /// </summary>
        protected void DoAssignEmployee()
        {
            if (lv_Employees.SelectedItems.Count == 0)
            {
                return;
            }
            if (mSelectedShift == null)
            {
                return;
            }

            EmployeeListItem emp = (EmployeeListItem)lv_Employees.SelectedItems[0];
            DoAssignEmployee(emp.Employee, mSelectedShift.Shift, mSelectedShift.StartDate, Shift.Convert(mSelectedShift.DOW));
        }

        /// <summary>
        /// Cancels every actual shift of the selected shift that starts on the same calendar day as
        /// the selected cell. It requires edit rights on the owning post and a Yes on the
        /// confirmation.
        /// </summary>
        protected void DoCancelShift()
        {
            if (mSelectedShift == null)
            {
                return;
            }
            Post p = (Post)mSelectedShift.Shift.Owner;

            if (!CheckEditPerms(p, mSelectedShift.StartDate, SchedulingLocalization.s_CannotCancelShift))
            {
                return;
            }

            if (MessageBox.Show(this, SchedulingLocalization.s_CancelAllAssingments, SchedulingLocalization.s_CancelAllAssignmentsTitle,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }

            foreach (ActualShift i in mSelectedShift.Shift.ActualShifts)
            {
                // Only the Date parts are compared, so actual shifts at any time of that day
                // match.
                if (i.StartDate.Date == mSelectedShift.StartDate.Date)
                {
                    i.Cancel(mConnMgr);
                    ElementChanged(i);
                }
            }
        }

        /// <summary>
        /// Clears the assignment from each assigned actual shift on the selected day, asking for a
        /// reason and comment per shift through AssignmentChange.
        /// </summary>
        protected void DoClearShift()
        {
            if (mSelectedShift == null)
            {
                return;
            }
            Post p = (Post)mSelectedShift.Shift.Owner;

            if (!CheckEditPerms(p, mSelectedShift.StartDate, "Cannot Assign Employee"))
            {
                return;
            }

            foreach (ActualShift i in mSelectedShift.Shift.ActualShifts)
            {
                if (i.StartDate.Date == mSelectedShift.StartDate.Date)
                {
                    if (i.Assigned)
                    {
                        AssignmentChange ac = new AssignmentChange(mConnMgr, i, null);
                        ac.DefaultReasons(i.StartDate, i.Tentative);

                        // Cancelling one dialog returns immediately. Any shifts already cleared
                        // earlier in the loop stay cleared and have already been refreshed.
                        if (ac.ShowDialog(this) == DialogResult.Cancel)
                        {
                            return;
                        }

                        i.Clear(mConnMgr, ac.Reason, ac.Comment);
                        ElementChanged(i);
                    }
                }
            }
        }

        /// <summary>
        /// Prompts for a date, prefilled with mStartDate, and moves the view to it. Cancel leaves
        /// the date unchanged.
        /// </summary>
        private void DoSetDate()
        {
            GetOneDate g = new GetOneDate(SchedulingLocalization.s_SelectDate, mStartDate);
            if (g.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }
            SetStartDate(g.Date, true);
        }
        #endregion

        #region Drag and Drop
        /// <summary>
        /// Starts a drag that carries the selected Employee object itself as the data, with all
        /// effects allowed. The drop handling lives with the drop target.
        /// </summary>
        private void lv_Employees_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (lv_Employees.SelectedItems.Count == 0)
            {
                return;
            }
            Employee emp = ((EmployeeListItem)lv_Employees.SelectedItems[0]).Employee;
            lv_Employees.DoDragDrop(emp, DragDropEffects.All);
        }

        private void lv_Employees_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Sets or clears one EFilters flag in mFilter with bitwise OR or AND-NOT. It then
        /// re-derives each listed menu check mark from the resulting flags, rebuilds the employee
        /// list, and logs the change. For example, setting eSkills logs the localized "use" word
        /// followed by the enum name, e.g. "&lt;use&gt; eSkills".
        /// </summary>
        private void SetFilter(EFilters inFilter, bool inSet)
        {
            if (inSet)
            {
                mFilter |= inFilter;
            }
            else
            {
                mFilter &= (~inFilter);
            }
            mi_Filter_Auths.Checked = (mFilter & EFilters.eAuthorizations) != 0;
            mi_Filter_Licenses.Checked = (mFilter & EFilters.eLicenses) != 0;
            mi_Filter_Skills.Checked = (mFilter & EFilters.eSkills) != 0;
            mi_Filter_Employee.Checked = (mFilter & EFilters.eEmployeePref) != 0;
            mi_Filter_Company.Checked = (mFilter & EFilters.eCompany) != 0;
            mi_Filter_Client.Checked = (mFilter & EFilters.eClient) != 0;
            mi_Filter_Avail.Checked = (mFilter & EFilters.eAvailability) != 0;
            mi_Filter_Gender.Checked = (mFilter & EFilters.eGender) != 0;
            mi_Filter_OT.Checked = (mFilter & EFilters.eOvertime) != 0;
            mi_Filter_Conflicts.Checked = (mFilter & EFilters.eConflicts) != 0;
            DisplayEmployees();

            string strFilter = (inSet) ? SchedulingLocalization.s_Use : SchedulingLocalization.s_Ignore;
            strFilter = $"{strFilter} {inFilter}";
            UsageLog.RecordAction(mConnMgr, UsageLog.EAction.eSchedulingFilter, strFilter);
        }

        /// <summary>
        /// Each filter menu handler toggles its flag by passing the negation of the item's current
        /// check mark to SetFilter.
        /// </summary>
        private void mi_Filter_Auths_Click(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eAuthorizations, !mi_Filter_Auths.Checked);
        }

        private void mi_Filter_Licenses_Click(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eLicenses, !mi_Filter_Licenses.Checked);
        }

        private void mi_Filter_Skills_Click(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eSkills, !mi_Filter_Skills.Checked);
        }

        private void mi_Filter_Groups_Click(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eGroups, !mi_Filter_Groups.Checked);
        }

        private void mi_Filter_Criteria_Click(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eCriteria, !mi_Filter_Criteria.Checked);
        }

        private void mi_Filter_Employee_Click(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eEmployeePref, !mi_Filter_Employee.Checked);
        }

        private void mi_Filter_Company_Click(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eCompany, !mi_Filter_Company.Checked);
        }

        private void mi_Filter_Client_Click(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eClient, !mi_Filter_Client.Checked);
        }

        private void mi_Filter_Conflicts_Click(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eConflicts, !mi_Filter_Conflicts.Checked);
        }

        private void mi_Filter_Gender_Click(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eGender, !mi_Filter_Gender.Checked);
        }

        private void mi_Filter_OT_Click_1(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eOvertime, !mi_Filter_OT.Checked);
        }

        private void mi_Filter_Avail_Click(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eAvailability, !mi_Filter_Avail.Checked);
        }

        private void mi_Filter_Division_Click(object sender, System.EventArgs e)
        {
            SetFilter(EFilters.eDivisions, !mi_Filter_Avail.Checked);
        }

        #region Get/Set employee

        /// <summary>
        /// Safe to call from a worker thread. When InvokeRequired is true, it re-enters itself on
        /// the UI thread through Invoke and returns that result. Returns null when no employee row
        /// is selected.
        /// </summary>
        public Employee GetSelectedEmployee()
        {
            if (InvokeRequired)
            {
                GetSelectedEmployeeDelegate t = new GetSelectedEmployeeDelegate(GetSelectedEmployee);
                return (Employee)Invoke(t);
            }
            else
            {
                Employee emp = null;
                if (lv_Employees.SelectedItems.Count > 0)
                {
                    emp = ((EmployeeListItem)lv_Employees.SelectedItems[0]).Employee;
                }
                return emp;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Employee SelectedEmployee
        {
            get
            {
                return GetSelectedEmployee();
            }
            // Selects the list row whose employee has the same Key as value, scrolls it into view,
            // and refreshes the employee info, schedule and schedule controls. Rows without an
            // employee are skipped. If no row matches, the selection is left as it was.
            set
            {
                foreach (EmployeeListItem i in lv_Employees.Items)
                {
                    if (i.Employee == null)
                    {
                        continue;
                    }
                    if (i.Employee.Key == value.Key)
                    {
                        lv_Employees.SelectedItems.Clear();
                        lv_Employees.EnsureVisible(i.Index);
                        i.Selected = true;

                        ShowEmployeeInfo();
                        ShowEmployeeSchedule();

                        UpdateSelectedEmployee(i.Employee);
                        return;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Keeps the info panel, the schedule grid and every ScheduleControl in step with the
        /// employee list selection.
        /// </summary>
        private void lv_Employees_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ShowEmployeeInfo();
            ShowEmployeeSchedule();
            UpdateSelectedEmployee(SelectedEmployee);
        }

        /// <summary>
        /// Only children of p_SiteSchedule that are ScheduleControl instances are notified; other
        /// controls are skipped.
        /// </summary>
        private void UpdateSelectedEmployee(Employee inEmployee)
        {
            foreach (Control c in p_SiteSchedule.Controls)
            {
                ScheduleControl sc = c as ScheduleControl;
                if (sc == null)
                {
                    continue;
                }
                sc.SelectedEmployeeChanged(inEmployee);
            }
        }

        /// <summary>
        /// Sets mStopThread before reloading and before cancelling mThread/mPostThread, so code
        /// that checks the flag sees the stop request.
        /// </summary>
        private void MainForm_TerminationNotification()
        {
            mStopThread = true;
            ReloadPosts(false);
            VALMEMEXThread.SafeThreadCancel(mThread, mPostThread);
        }

        /// <summary>
        /// Opens the post editor for the current site and its contract. If a post was created,
        /// mPostToSelect is set before the reload. A null PostKey means nothing was saved, so no
        /// reload happens.
        /// </summary>
        private void mi_AddPost_Click(object sender, System.EventArgs e)
        {
            Site site = GetSite;
            if (site == null)
            {
                return;
            }

            EditPost p = new EditPost(mConnMgr, site.Key, site.GetAncestor<Contract>().Key, mStartDate);
            p.ShowDialog(this);
            if (p.PostKey == null)
            {
                return;
            }
            mPostToSelect = p.PostKey;
            ReloadPosts(true);
        }

        /// <summary>
        /// Edits shifts for the post owning the selected shift cell. If no cell is selected, it
        /// uses the post of the ScheduleControl chosen in cb_Posts. The post list is rebuilt after
        /// the dialog closes.
        /// </summary>
        private void mi_AddShift_Click(object sender, System.EventArgs e)
        {
            if (mSelectedShift != null)
            {
                EditShifts es = new EditShifts(mConnMgr, PrimaryKey.EOwner.ePost, mSelectedShift.Shift.Owner.Key, mStartDate);
                es.ShowDialog(this);
                BuildPostsList();
            }
            else if (cb_Posts.SelectedIndex >= 0)
            {
                ScheduleControl sc = (ScheduleControl)cb_Posts.SelectedItem;
                EditShifts es = new EditShifts(mConnMgr, PrimaryKey.EOwner.ePost, sc.Post.Key, mStartDate);
                es.ShowDialog(this);
                BuildPostsList();
            }
        }

        /// <summary>
        /// Same as mi_AddPost_Click except that mPostToSelect is not set before the reload.
        /// </summary>
        private void mi_AddPost2_Click(object sender, System.EventArgs e)
        {
            Site site = GetSite;
            if (site == null)
            {
                return;
            }

            EditPost p = new EditPost(mConnMgr, site.Key, site.GetAncestor<Contract>().Key, mStartDate);
            p.ShowDialog(this);
            if (p.PostKey == null)
            {
                return;
            }
            ReloadPosts(true);
        }

        /// <summary>
        /// Needs a selected shift cell; unlike mi_AddShift_Click, it has no fallback to the
        /// cb_Posts selection.
        /// </summary>
        private void mi_AddShift2_Click(object sender, System.EventArgs e)
        {
            if (mSelectedShift == null)
            {
                return;
            }

            EditShifts es = new EditShifts(mConnMgr, PrimaryKey.EOwner.ePost, mSelectedShift.Shift.Owner.Key, mStartDate);
            es.ShowDialog(this);
            BuildPostsList();
        }

        /// <summary>
        /// Moves the view one week ahead; the matching back and ahead handlers shift mStartDate by
        /// 7 days.
        /// </summary>
        private void mi_AheadWeek_Click(object sender, System.EventArgs e)
        {
            SetStartDate(mStartDate.AddDays(7), true);
        }

        private void mi_BackWeek_Click(object sender, System.EventArgs e)
        {
            SetStartDate(mStartDate.AddDays(-7), true);
        }

        /// <summary>
        /// Requires the employee-edit permission. The window comes from EditEmployee.GetWindow and
        /// is brought to the front when one is returned.
        /// </summary>
        private void b_EmpEdit_Click(object sender, System.EventArgs e)
        {
            if (!mConnMgr.Allows(Permissions.kEmployee_Edit))
            {
                return;
            }
            Employee emp = GetEmployee;
            if (emp == null)
            {
                return;
            }

            Form f = EditEmployee.GetWindow(emp.Key, mConnMgr, mMainForm);
            if (f != null)
            {
                f.BringToFront();
            }
        }

        private void b_EmpDial_Click(object sender, System.EventArgs e)
        {
            Employee emp = GetEmployee;
            if (emp == null)
            {
                return;
            }
            CallNotes cn = new CallNotes(mConnMgr, emp.Key, null, emp.NameFL);
            cn.ShowDialog(this);
        }

        private void b_EmpMap_Click(object sender, System.EventArgs e)
        {
            Employee emp = GetEmployee;
            if (emp == null)
            {
                return;
            }
            MainForm.GetMap(mConnMgr).MapEmployee(emp.Key);
        }

        /// <summary>
        /// Brings an existing editor window for this site to the front if one is open. Otherwise it
        /// opens a new one as a child of this form's MDI parent.
        /// </summary>
        private void b_SiteEdit_Click(object sender, System.EventArgs e)
        {
            Site site = GetSite;
            if (site == null)
            {
                return;
            }

            Form f = EditSite.GetWindow(site.Key);
            if (f != null)
            {
                f.BringToFront();
                return;
            }

            EditSite es = new EditSite(mConnMgr, site.Key, site.Owner.Key);
            es.MdiParent = this.MdiParent;
            es.Show();
        }

        private void b_SiteMap_Click(object sender, System.EventArgs e)
        {
            Site site = GetSite;
            if (site == null)
            {
                return;
            }

            MainForm.GetMap(mConnMgr).MapSite(site.Key);
        }

        /// <summary>
        /// Refuses to run while posts are still loading (mLoadingPosts). The processing dialog is
        /// shown only when CanProcess approves the current divisions, permissions and date range.
        /// </summary>
        private void mi_ProcSchedules_Click(object sender, System.EventArgs e)
        {
            if (mLoadingPosts)
            {
                MessageBox.Show(this, SchedulingLocalization.s_WaitForLoad, SchedulingLocalization.s_ProcSchedules,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            Proc_Scheduling ps = new Proc_Scheduling(mConnMgr, mDivisions, mPermRecords, mStartDate, mEndDate);
            if (!ps.CanProcess())
            {
                return;
            }
            ps.ShowDialog(this);
        }

        private void p_ShiftDetails_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
        }

        private void mi_ProcAcct_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Formats two times of day as "HH:mm-HH:mm" by adding them to today's midnight. For
        /// example, 08:30 and 17:00 give "08:30-17:00". A span of 24 hours or more rolls into the
        /// next day, so 25:00 shows as "01:00".
        /// </summary>
        static private string FormatScheduledTimes(TimeSpan inStart, TimeSpan inEnd)
        {
            string end;
            string start = DateTime.Today.Add(inStart).ToString("HH:mm");
            end = DateTime.Today.Add(inEnd).ToString("HH:mm");
            return start + "-" + end;
        }

        /// <summary>
        /// Rebuilds lv_EmpSchedule for the selected employee as a grid. Column 0 is the location.
        /// There is one column per day, starting at mStartDate, or earlier if any actual shift
        /// starts before it, and running up to mEndDate. Each assigned actual shift becomes a row
        /// with its times in that day's column.
        /// </summary>
        protected void ShowEmployeeSchedule()
        {
            lv_EmpSchedule.Items.Clear();
            if (lv_Employees.SelectedItems.Count == 0)
            {
                return;
            }
            Employee emp = ((EmployeeListItem)lv_Employees.SelectedItems[0]).Employee;
            ArrayList shifts = emp.GetActualShifts;
            if (shifts == null)
            {
                return;
            }
            lv_EmpSchedule.Columns.Clear();
            lv_EmpSchedule.Columns.Add(ch_EmpLoc);
            int c = 1;
            // The cells array is reused for every row. Index 0 holds the location and index c
            // holds the current day's column.
            string[] text = new string[20];

            // Moves the first day back to the date of the earliest shift that begins before
            // mStartDate. For example, a Monday start with a shift on the Saturday before makes
            // Saturday column 1.
            DateTime i = mStartDate;
            foreach (ActualShift s in shifts)
            {
                if (s.StartDate < i)
                {
                    i = s.StartDate.Date;
                }
            }

            while (i < mEndDate)
            {
                ColumnHeader ch = null;
                switch (i.DayOfWeek)
                {
                    case DayOfWeek.Sunday: ch = ch_Sunday; break;
                    case DayOfWeek.Monday: ch = ch_Monday; break;
                    case DayOfWeek.Tuesday: ch = ch_Tuesday; break;
                    case DayOfWeek.Wednesday: ch = ch_Wednesday; break;
                    case DayOfWeek.Thursday: ch = ch_Thursday; break;
                    case DayOfWeek.Friday: ch = ch_Friday; break;
                    case DayOfWeek.Saturday: ch = ch_Saturday; break;
                }
                // Clones the designer's day-of-week header, so the same header template can appear
                // once per week in the grid.
                lv_EmpSchedule.Columns.Add((ColumnHeader)ch.Clone());

                foreach (ActualShift s in shifts)
                {
                    if (!s.Assigned)
                    {
                        continue;
                    }

                    if (s.StartDate.Date != i)
                    {
                        continue;
                    }

                    // Location label: with no shift, the assignment's name (or empty). With a
                    // shift that has no owner, the shift's name. Otherwise, the name of the shift
                    // owner's owner.
                    if (s.Shift == null)
                    {
                        text[0] = (s.Assignment == null) ? "" : s.Assignment.Name;
                    }
                    else if (s.Shift.Owner == null)
                    {
                        text[0] = s.Shift.Name;
                    }
                    else
                    {
                        text[0] = s.Shift.Owner.Owner.Name;
                    }
                    text[c] = FormatScheduledTimes(s.ScheduledStartTime, s.ScheduledEndTime);

                    PKListItem item = new PKListItem(s.Key, text);
                    // Cancelled shifts are drawn gray, and this takes precedence over tentative
                    // shifts, which are purple.
                    if (s.Cancelled)
                    {
                        item.ForeColor = Color.Gray;
                    }
                    else if (s.Tentative)
                    {
                        item.ForeColor = Color.Purple;
                    }
                    lv_EmpSchedule.Items.Add(item);
                    // Blanks the time cell after the row is added, so the next row built from the
                    // array shows only its own day's time.
                    text[c] = "";
                }
                ++c;
                i = i.AddDays(1);
            }
        }

        /// <summary>
        /// Same window reuse as the site edit button: an open editor is brought forward, otherwise
        /// a new MDI child is created.
        /// </summary>
        private void mi_EditSite_Click(object sender, System.EventArgs e)
        {
            Site site = GetSite;
            if (site == null)
            {
                return;
            }

            Form f = EditSite.GetWindow(site.Key);
            if (f != null)
            {
                f.BringToFront();
                return;
            }

            EditSite es = new EditSite(mConnMgr, site.Key, site.Owner.Key);
            es.MdiParent = this.MdiParent;
            es.Show();
        }

        /// <summary>
        /// Only opens when the site's owner is a Contract; any other owner type is silently
        /// ignored.
        /// </summary>
        private void mi_EditContract_Click(object sender, System.EventArgs e)
        {
            Site site = GetSite;
            if (site == null)
            {
                return;
            }
            Contract c = site.Owner as Contract;
            if (c == null)
            {
                return;
            }

            GeneralContract.OpenContractForm(mConnMgr, c.Key, MdiParent);
        }

        /// <summary>
        /// Walks site to contract to client, stopping silently if either owner is not of the
        /// expected type. It reuses an open client editor before creating a new one.
        /// </summary>
        private void mi_EditClient_Click(object sender, System.EventArgs e)
        {
            Site site = GetSite;
            if (site == null)
            {
                return;
            }
            Contract c = site.Owner as Contract;
            if (c == null)
            {
                return;
            }
            Client cli = c.Owner as Client;
            if (cli == null)
            {
                return;
            }

            Form f = EditClient.GetWindow(cli.Key);
            if (f != null)
            {
                f.BringToFront();
                return;
            }

            f = new EditClient(cli.Key, mConnMgr, mMainForm);
            f.MdiParent = this.MdiParent;
            f.Show();
        }

        private void b_Division_Click(object sender, System.EventArgs e)
        {
            SelectAllDivisions();
        }

        private void b_Client_Click(object sender, System.EventArgs e)
        {
            SelectAllClients();
        }

        private void b_Contract_Click(object sender, System.EventArgs e)
        {
            SelectAllContracts();
        }

        private void b_Reload_Click(object sender, System.EventArgs e)
        {
            ReloadPosts(true);
        }

        private void b_BackWeek_Click(object sender, System.EventArgs e)
        {
            SetStartDate(mStartDate.AddDays(-7), true);
        }

        private void b_SetDate_Click(object sender, System.EventArgs e)
        {
            DoSetDate();
        }

        private void b_AheadWeek_Click(object sender, System.EventArgs e)
        {
            SetStartDate(mStartDate.AddDays(7), true);
        }

        private void b_Assign_Click(object sender, System.EventArgs e)
        {
            DoAssignEmployee();
        }

        private void b_Clear_Click(object sender, System.EventArgs e)
        {
            DoClearShift();
        }

        private void b_Cancel_Click(object sender, System.EventArgs e)
        {
            DoCancelShift();
        }

        /// <summary>
        /// Posts are reloaded only when the dialog reports deletions, so viewing alone costs no
        /// reload.
        /// </summary>
        private void mi_PermAssignments_Click(object sender, System.EventArgs e)
        {
            ViewPermAssignments vpa = new ViewPermAssignments(mConnMgr, mPermRecords);
            vpa.ShowDialog(this);
            if (vpa.HasDeletions)
            {
                ReloadPosts(true);
            }
        }

        private void mi_ShiftPermSchedules_Click(object sender, System.EventArgs e)
        {
        }

        private void mi_SitePermSchedules_Click(object sender, System.EventArgs e)
        {
            Site site = GetSite;
            if (site == null)
            {
                return;
            }

            ViewPermAssignments vpa = new ViewPermAssignments(mConnMgr, site.Key, PrimaryKey.EOwner.eSite, mPermRecords);
            vpa.ShowDialog(this);
        }

        private void mi_EmpPermSchedules_Click(object sender, System.EventArgs e)
        {
            Employee emp = GetEmployee;
            if (emp == null)
            {
                return;
            }

            ViewPermAssignments vpa = new ViewPermAssignments(mConnMgr, emp.Key, PrimaryKey.EOwner.eEmployee, mPermRecords);
            vpa.ShowDialog(this);
        }

        /// <summary>
        /// The two 2-week menu items are mutually exclusive, and this one unchecks the other before
        /// toggling itself. When Use2Weeks holds both before and after the toggle, only the post
        /// list is rebuilt. Otherwise SetStartDate reapplies the current start date to lay out the
        /// new span.
        /// </summary>
        private void mi_View2Weeks_Click(object sender, System.EventArgs e)
        {
            bool changed = Use2Weeks;
            if (mi_View2WeeksDown.Checked)
            {
                mi_View2WeeksDown.Checked = false;
            }
            mi_View2Weeks.Checked = !mi_View2Weeks.Checked;
            if (changed && Use2Weeks)
            {
                BuildPostsList();
            }
            else
            {
                SetStartDate(mStartDate, true);
            }
        }

        /// <summary>
        /// Mirror of mi_View2Weeks_Click for the other 2-week layout.
        /// </summary>
        private void mi_View2WeeksDown_Click(object sender, System.EventArgs e)
        {
            bool changed = Use2Weeks;
            if (mi_View2Weeks.Checked)
            {
                mi_View2Weeks.Checked = false;
            }
            mi_View2WeeksDown.Checked = !mi_View2WeeksDown.Checked;
            if (changed && Use2Weeks)
            {
                BuildPostsList();
            }
            else
            {
                SetStartDate(mStartDate, true);
            }
        }

        /// <summary>
        /// Double-clicking the date label jumps the view back to today.
        /// </summary>
        private void l_SelDate_DoubleClick(object sender, System.EventArgs e)
        {
            SetStartDate(DateTime.Today, true);
        }

        private void mi_StandIns_Click(object sender, System.EventArgs e)
        {
            ManageStandIns msi = new ManageStandIns(mConnMgr);
            msi.ShowDialog(this);
        }

        /// <summary>
        /// Toggles the menu check mark and then redraws the employee list.
        /// </summary>
        private void mi_ShowStandIns_Click(object sender, System.EventArgs e)
        {
            mi_ShowStandIns.Checked = !mi_ShowStandIns.Checked;
            DisplayEmployees();
        }

        private void mi_ShowOthers_Click(object sender, System.EventArgs e)
        {
            mi_ShowOthers.Checked = !mi_ShowOthers.Checked;
            DisplayEmployees();
        }

        private void Schedules_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Prints the schedule for the selected employee; it does nothing when no row is selected.
        /// </summary>
        private void b_PrintSchedule_Click(object sender, System.EventArgs e)
        {
            if (lv_Employees.SelectedItems.Count == 0)
            {
                return;
            }
            Employee emp = ((EmployeeListItem)lv_Employees.SelectedItems[0]).Employee;
            Employee.PrintSchedule(mConnMgr, emp.Key);
        }

		/// <summary>
		/// Prints schedules for the employees picked in the selection dialog, starting at the
		/// current view's start date. Cancel stops before printing.
		/// </summary>
		private void mi_PrintSchedules_Click(object sender, System.EventArgs e)
		{
			SelectEmpsForSchedules s = new SelectEmpsForSchedules(mConnMgr);
			if (s.ShowDialog(this) == DialogResult.Cancel) {
				return;
			}

			List<PrimaryKey> keys = s.Employees;
			PrintSchedules p = new PrintSchedules(mConnMgr, keys, PrimaryKey.EOwner.eEmployee, mStartDate);
			p.ShowDialog();
		}

		private void mi_DispatchLog_Click(object sender, System.EventArgs e)
		{
			PrintDispatchLog d = new PrintDispatchLog(mConnMgr);
			d.ShowDialog(this);
		}

		/// <summary>
		/// Opening a vacancy requires a selected site and a post in cb_Posts. With no shift cell
		/// selected, the vacancy uses the combo's post, mStartDate and no shift. With a cell
		/// selected, it uses that cell's date, the shift's ancestor post, and the assignment key
		/// when the cell's actual shift has one.
		/// </summary>
		private void mi_AddVacancy_Click(object sender, System.EventArgs e)
		{
			if (mSelSite == null) {
				MessageBox.Show(this, SchedulingLocalization.s_SelSiteVacPost, SchedulingLocalization.s_Error);
				return;
			}
			if (cb_Posts.SelectedItem == null) {
				MessageBox.Show(this, SchedulingLocalization.s_SiteMinPostForVac, SchedulingLocalization.s_Error);
				return;
			}

            DateTime start = mStartDate;
            PrimaryKey sKey = (mSelectedShift == null) ? null : mSelectedShift.Shift.Key;
            PrimaryKey pKey = null;
			PrimaryKey aKey = null;
			if (mSelectedShift == null) {
				pKey = ((ScheduleControl)cb_Posts.SelectedItem).Post.Key;
            }
            else {
                start = mSelectedShift.StartDate;
				pKey = mSelectedShift.Shift.GetAncestor<Post>().Key;
				if (mSelectedShift.ActualShift != null && mSelectedShift.ActualShift.Assignment != null) {
					aKey = mSelectedShift.ActualShift.Assignment.Key;
				}
			}
            AddVacancy av = new AddVacancy(mConnMgr, mSelSite.Key, pKey, sKey, aKey, start);
            av.ShowDialog(this);
        }

		/// <summary>
		/// Debounces the name filter. The timer is created once on first use with a 2000 ms
		/// interval. Each keystroke restarts the countdown with Stop then Start, so the list is
		/// rebuilt only 2 seconds after typing pauses.
		/// </summary>
		private void t_EmpNameFilter_TextChanged(object sender, System.EventArgs e)
		{
			if (mNameFilterTimer == null) {
				mNameFilterTimer = new Timer();
				mNameFilterTimer.Interval = 2000;
				mNameFilterTimerTickHandler = new EventHandler(mNameFilterTimer_Tick);
				mNameFilterTimer.Tick += mNameFilterTimerTickHandler;
			}
			mNameFilterTimer.Stop();
			mNameFilterTimer.Start();
		}

		private void mNameFilterTimer_Tick(object sender, System.EventArgs e)
		{
			// Stopping first makes the timer fire once per pause instead of repeating every 2
			// seconds.
			mNameFilterTimer.Stop();
			DisplayEmployees();
		}

		/// <summary>
		/// Opens the detail view for the history entry's key. Double-clicks with no selected row
		/// are ignored.
		/// </summary>
		private void lv_ShiftHistory_DoubleClick(object sender, System.EventArgs e)
		{
			if (lv_ShiftHistory.SelectedItems.Count == 0) {
				return;
			}
			PKListItem t = (PKListItem)lv_ShiftHistory.SelectedItems[0];
			ShiftHistoryDetail shd = new ShiftHistoryDetail(mConnMgr, t.Key);
			shd.ShowDialog(this);
		}

		/// <summary>
		/// Shown modeless with Show, unlike the other print dialogs here, so the form stays usable
		/// while it is open.
		/// </summary>
		private void mi_PrintSignInSheets_Click(object sender, System.EventArgs e)
		{
			PrintSignInSheets s = new PrintSignInSheets(mConnMgr);
			s.Show();
		}

		private void mi_PrintPostSchedules_Click(object sender, System.EventArgs e)
		{
			PrintPostSchedules();
		}
    }
}
