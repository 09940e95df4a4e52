/*
 * Fills the detail panels of a scheduling form. Choosing a shift control highlights it and
 * refreshes the shift and employee panels. The site panel shows the site's address and
 * requirements, read from the database. The employee panel shows hours, rating, age,
 * disqualifications and badge icons, and the shift panel fills an assignment combo and a history
 * list from a query. Methods that may run off the UI thread re-invoke themselves through Invoke
 * first. mSelectedShift is the state they share: Selected sets it, and ShowShiftInfo,
 * ShowOneShiftsInfo and ShowEmployeeInfo read it. Dispose tears down child controls, dropdown
 * items, employees and the timer.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using HQ.Scheduling;

namespace HQ
{
    /// <summary>
    /// Zusammenfassung für Schedules.
    /// </summary>
    public partial class Schedules : System.Windows.Forms.Form
    {
        /// <summary>
        /// Makes inControl the selected shift and refreshes the shift and employee panels; passing
        /// null clears the selection and still refreshes both panels.
        /// </summary>
        public void Selected(ShiftControl inControl)
        {
            // Selecting the control that is already selected does nothing, so the panels are not
            // reloaded.
            if (mSelectedShift == inControl)
                return;
            // The old control loses its selected highlight before the field is overwritten,
            // otherwise two controls would stay highlighted.
            if (mSelectedShift != null)
                mSelectedShift.SetHighlight(ShiftControl.EHighlight.eSelected, false);
            mSelectedShift = inControl;
            if (mSelectedShift != null)
                mSelectedShift.SetHighlight(ShiftControl.EHighlight.eSelected, true);
            // mSelectedShift must be assigned before this call, because ShowShiftInfo reads it to
            // decide what to show.
            ShowShiftInfo();
            DisplayEmployees();
        }
        /// <summary>
        /// Shows the current site's comments, address and requirements, and enables the map and
        /// edit buttons only when a site exists.
        /// </summary>
        protected void SetupSiteInfo()
        {
            // Controls may only be touched on the UI thread, so a call from another thread re-runs
            // this method there and returns.
            if (this.InvokeRequired)
            {
                this.Invoke(new GeneralCallback(SetupSiteInfo));
                return;
            }

            // Labels are reset and buttons disabled before the site check, so no stale site data
            // remains when GetSite yields null.
            l_SiteAddress.Text = "";
            l_Requirements.Text = "";
            b_SiteMap.Enabled = false;
            b_SiteEdit.Enabled = false;

            Site site = GetSite;
            if (site == null)
                return;

            l_SiteComments.Text = site.Comments;

            // show address and requirements
            string query = "SELECT Address,City,State,Zip FROM addresses WHERE FK_Sites=@FK_Sites";
            // The site key goes in as the @FK_Sites parameter; the query is closed right after
            // Run, and the returned DataTable is used afterwards.
            Query q = new Query(mConnMgr, query, "addresses", false);
            q.AddInputParameter("@FK_Sites", site.Key);
            DataTable dt = q.Run();
            q.Close();

            // Zero rows shows the no-address text and exactly one row shows the formatted address;
            // with, for example, 3 rows the label reads "3 " followed by s_AddrListed.
            if (dt.Rows.Count == 0)
                l_SiteAddress.Text = SchedulingLocalization.s_NoAddr;
            else if (dt.Rows.Count > 1)
                l_SiteAddress.Text = $"{dt.Rows.Count} {SchedulingLocalization.s_AddrListed}";
            else
            {
                DataRow row_addr = dt.Rows[0];
                // Street on the first line, then "City, State Zip"; a DBNull column becomes null
                // through "as string", and string.Format prints it as empty.
                l_SiteAddress.Text = string.Format("{0}\r\n{1}, {2} {3}",
                    row_addr["Address"] as string,
                    row_addr["City"] as string,
                    row_addr["State"] as string,
                    row_addr["Zip"] as string);
            }

            string s = "";
            ArrayList al_Req = site.Requirements;
            if (al_Req == null || al_Req.Count == 0)
                s += SchedulingLocalization.s_None;
            else
            {
                // i_req counts the requirements, and the post-increment puts a line break before
                // every name except the first.
                int i_req = 0;
                foreach (Requirement req in al_Req)
                {
                    if (i_req++ > 0) s += "\r\n";
                    s += req.Name;
                }
                // The label height grows with the number of lines, capped at 104; for example a
                // preferred height of 15 with 3 requirements gives 45, while 8 requirements give
                // 120, which is cut to 104.
                int height = l_Requirements.PreferredHeight * i_req;
                if (height > 104) height = 104;
                l_Requirements.Height = height;
            }
            l_Requirements.Text = s;

            // Reached only when a site was found, so the buttons stay disabled otherwise.
            b_SiteMap.Enabled = true;
            b_SiteEdit.Enabled = true;
        }
        /// <summary>
        /// Signature matching ShowEmployeePhotoCallback, so Invoke can marshal both arguments to
        /// the UI thread.
        /// </summary>
        protected delegate void ShowEmployeePhotoCallbackDelegate(bool inThumbnail, Employee inEmployee);

        /// <summary>
        /// Receives the thumbnail requested by GetThumbnailAsync in ShowEmployeeInfo, possibly on
        /// another thread, and shows it only if that employee is still selected.
        /// </summary>
        protected void ShowEmployeePhotoCallback(bool inThumbnail, Employee inEmployee)
        {
            if (this.InvokeRequired)
            {
                ShowEmployeePhotoCallbackDelegate deleg = new ShowEmployeePhotoCallbackDelegate(ShowEmployeePhotoCallback);
                this.Invoke(deleg, new object[] { inThumbnail, inEmployee });
                return;
            }

            // if employee selected already changed, don't do anything
            if (this.lv_Employees.SelectedItems.Count == 0) return;
            // The load may finish after the user picked someone else; comparing keys drops a photo
            // that belongs to an employee who is no longer selected.
            if (((EmployeeListItem)this.lv_Employees.SelectedItems[0]).Employee.Key != inEmployee.Key) return;

            // set employee image
            this.pb_Employee.Image = inEmployee.GetThumbnail(this.mConnMgr) as Image;
            // ShowEmployeeInfo hid the picture box while the load was pending, so it is shown
            // again here.
            this.pb_Employee.Visible = true;
        }

        /// <summary>
        /// Fills the employee panel for SelectedEmployee, including hours coloured against limits
        /// and disqualifications checked against the selected shift or the site.
        /// </summary>
        protected void ShowEmployeeInfo()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new GeneralCallback(ShowEmployeeInfo));
                return;
            }

            Employee emp = SelectedEmployee;
            // With no employee selected, every field is blanked, all icons hidden and the action
            // buttons disabled.
            if (emp == null)
            {
                l_EmpName.Text = "";
                l_EmpHours.Text = "";
                l_EmpRating.Text = "";
                l_EmpDOB.Text = "";
                l_EmpDisquals.Text = "";
                l_EmpAddress.Text = "";
                pb_Employee.Image = null;
                pb_EmpIcon1.Visible = false;
                pb_EmpIcon2.Visible = false;
                pb_EmpIcon3.Visible = false;
                pb_EmpIcon4.Visible = false;
                pb_EmpIcon5.Visible = false;
                b_EmpDial.Enabled = false;
                b_EmpMap.Enabled = false;
                b_EmpEdit.Enabled = false;
                b_PrintSchedule.Enabled = false;
                return;
            }

            // employee name
            l_EmpName.Text = emp.NameFL;

            // and set the employee picture
            if (emp.HasThumbnail)
                this.pb_Employee.Image = emp.GetThumbnail(this.mConnMgr) as Image;
            else
            {
                // When HasThumbnail is false, the box is hidden and emptied, and an async load is
                // started whose callback shows the photo later.
                this.pb_Employee.Visible = false;
                this.pb_Employee.Image = null;
                emp.GetThumbnailAsync(this.mConnMgr, new Employee.PhotoLoadedCallback(this.ShowEmployeePhotoCallback));
                this.pb_Employee.Refresh();
            }

            // The limits double in two-week mode (80/64/16 instead of 40/32/8); for one week, 45
            // hours is red, 35 dark red, 8 dark green (the low test is inclusive) and 20 black.
            decimal dec_Max = this.Use2Weeks ? 80 : 40;
            decimal dec_Warn = this.Use2Weeks ? 64 : 32;
            decimal dec_Low = this.Use2Weeks ? 16 : 8;
            decimal dec_Hours = emp.ComputeScheduledHours(mStartDate, mEndDate);
            l_EmpHours.Text = string.Format("{0:F2}", dec_Hours);
            if (dec_Hours > dec_Max)
                l_EmpHours.ForeColor = Color.Red;
            else if (dec_Hours > dec_Warn)
                l_EmpHours.ForeColor = Color.DarkRed;
            else if (dec_Hours <= dec_Low)
                l_EmpHours.ForeColor = Color.DarkGreen;
            else
                l_EmpHours.ForeColor = Color.Black;
            // The displayed rating is offset by 5, while the colour uses the raw value; for
            // example a Rating of 1.5 shows "6.50" in black, above 5 is green and below 0 is red.
            l_EmpRating.Text = string.Format("{0:F2}", emp.Rating + 5f);
            l_EmpRating.ForeColor = emp.Rating > 5f ? Color.Green : emp.Rating < 0f ? Color.Red : Color.Black;

            // Age is the difference of calendar years only; month and day are not considered.
            int i_Age = DateTime.Today.Year - emp.DOB.Year;
            l_EmpDOB.Text = emp.DOB.ToShortDateString() + " (" + i_Age.ToString() + ")";

            l_EmpAddress.Text = emp.GetAddress(this.mConnMgr);
            l_EmpDisquals.Text = "";

            // Existing errors are cleared first so that the checks below rebuild the list for the
            // current element.
            emp.ClearErrorList(true);
            Site site = GetSite;
            if (site != null)
            {
                // Requirements and restrictions are checked against the selected shift when there
                // is one, and otherwise against the site.
                Scheduling.SchedulingElement element = site;
                if (mSelectedShift != null)
                    element = mSelectedShift.Shift;

                // find missing requirements and restrictions
                Contract contract = site.GetAncestor<Contract>();
                // The filters append mixed objects to this list (Requirement, Restriction or
                // string), and each is turned into an error text by its name.
                ArrayList errors = new ArrayList();
                this.FilterRequirements(emp, element, true, errors);
                this.FilterRestrictions(emp, element, true, errors);
                this.FilterEmployeeBasedOnContractAuths(emp, contract.Key, true, errors);
                foreach (object error in errors)
                {
                    if (error is Requirement)
                    {
                        Requirement req = error as Requirement;
                        emp.AddError(req.Name, true, false);
                    }
                    else if (error is Restriction)
                    {
                        Restriction res = error as Restriction;
                        emp.AddError(res.Name, true, false);
                    }
                    else if (error is string)
                        emp.AddError((string)error, true, false);
                }

                // find suspended requirements and restrictions
                errors.Clear();
                // The list is reused for suspended items; only Requirement and Restriction entries
                // are turned into errors here.
                this.FilterSuspendedRequirements(emp, element, true, errors);
                foreach (object error in errors)
                {
                    if (error is Requirement)
                    {
                        Requirement req = error as Requirement;
                        emp.AddError(req.Name, true, false);
                    }
                    else if (error is Restriction)
                    {
                        Restriction res = error as Restriction;
                        emp.AddError(res.Name, true, false);
                    }
                }

                // find expired requirements and restrictions
                errors.Clear();
                // Same handling for expired items, again adding each name as an error.
                this.FilterExpiredRequirements(emp, element, true, errors);
                foreach (object error in errors)
                {
                    if (error is Requirement)
                    {
                        Requirement req = error as Requirement;
                        emp.AddError(req.Name, true, false);
                    }
                    else if (error is Restriction)
                    {
                        Restriction res = error as Restriction;
                        emp.AddError(res.Name, true, false);
                    }
                }
            }

            // Each collected error becomes one line of the disqualification label.
            ArrayList al = emp.GetErrorList();
            if (al != null)
            {
                foreach (string s in al)
                {
                    l_EmpDisquals.Text += s + "\r\n";
                }
            }

            // add icons to display qualifications (licences, certs, etc)
            al = emp.GetLicenses;
            // A valid license with badge code 3 shows icon 3.
            if (al != null)
            {
                foreach (Employee.EmpLicense lc in al)
                {
                    if (lc.Valid && lc.BadgeCode == 3)
                        pb_EmpIcon3.Visible = true;
                }
            }
            // An authorization whose Perm is nonzero and whose badge code is 1 shows icon 1.
            al = emp.GetAuthorizations;
            if (al != null)
            {
                foreach (Employee.EmpAuth auth in al)
                {
                    if (auth.Perm != 0 && auth.BadgeCode == 1)
                        pb_EmpIcon1.Visible = true;
                }
            }
            // Valid skills map badge codes 2, 4 and 5 to the icons of the same number; other codes
            // show nothing.
            al = emp.GetSkills;
            if (al != null)
            {
                foreach (Employee.EmpSkill skill in al)
                {
                    if (skill.Valid)
                    {
                        if (skill.BadgeCode == 2)
                            pb_EmpIcon2.Visible = true;
                        else if (skill.BadgeCode == 4)
                            pb_EmpIcon4.Visible = true;
                        else if (skill.BadgeCode == 5)
                            pb_EmpIcon5.Visible = true;
                    }
                }
            }

            // Reached only with an employee selected; the no-employee branch disables these
            // buttons.
            b_EmpDial.Enabled = true;
            b_EmpMap.Enabled = true;
            b_EmpEdit.Enabled = true;
            b_PrintSchedule.Enabled = true;
        }

        /// <summary>
        /// A negative index, for example after the combo is emptied, falls back to the selected
        /// shift's scheduled times.
        /// </summary>
        private void cb_Assignment_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (cb_Assignment.SelectedIndex < 0)
            {
                ShowOneShiftsInfo(null);
                return;
            }

            ActualShift es = (ActualShift)cb_Assignment.SelectedItem;
            this.ShowOneShiftsInfo(es);
        }
        /// <summary>
        /// With null, shows the scheduled times of mSelectedShift.Shift and blanks the actual
        /// times, so mSelectedShift must be non-null; otherwise shows the given actual shift's
        /// scheduled times and "n/a" for any missing actual time.
        /// </summary>
        protected void ShowOneShiftsInfo(ActualShift inShift)
        {
            if (inShift == null)
            {
                // The TimeSpan is added to today's date only so that it can be formatted; for
                // example 7:30 becomes "07:30".
                l_ShiftSchStart.Text = System.DateTime.Today.Add(mSelectedShift.Shift.StartTime).ToString("HH:mm");
                l_ShiftSchEnd.Text = System.DateTime.Today.Add(mSelectedShift.Shift.EndTime).ToString("HH:mm");
                l_ShiftActStart.Text = "";
                l_ShiftActEnd.Text = "";
            }
            else
            {
                l_ShiftSchStart.Text = System.DateTime.Today.Add(inShift.ScheduledStartTime).ToString("HH:mm");
                l_ShiftSchEnd.Text = System.DateTime.Today.Add(inShift.ScheduledEndTime).ToString("HH:mm");
                if (inShift.HasActualStart) l_ShiftActStart.Text = inShift.ActualStart.ToString("HH:mm");
                else l_ShiftActStart.Text = "n/a";
                if (inShift.HasActualEnd) l_ShiftActEnd.Text = inShift.ActualEnd.ToString("HH:mm");
                else l_ShiftActEnd.Text = "n/a";
            }
        }
        /// <summary>
        /// Fills the assignment combo and the history list for the selected shift, or blanks the
        /// panel when none is selected.
        /// </summary>
        protected void ShowShiftInfo()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new GeneralCallback(ShowShiftInfo));
                return;
            }

            cb_Assignment.Items.Clear();

            if (mSelectedShift == null)
            {
                l_ShiftSchStart.Text = "";
                l_ShiftSchEnd.Text = "";
                l_ShiftActStart.Text = "";
                l_ShiftActEnd.Text = "";
                lv_ShiftHistory.Items.Clear();
                cb_Assignment.Enabled = false;
                return;
            }

            // fill the assignment combo box
            ArrayList al = mSelectedShift.Shift.ActualShifts;
            // Only actual shifts that are not cancelled and whose OrigStart date equals the
            // selected shift's start date go into the combo.
            int i = 0;
            for (i = 0; i < al.Count; i++)
            {
                ActualShift asht = (ActualShift)al[i];
                // ignore cancelled actual shifts
                if (asht.Cancelled) continue;
                // ignore actual shifts starting on a day different from the scheduling element
                if (asht.OrigStart.Date != this.mSelectedShift.StartDate.Date) continue;
                // add the actual shift (and then they are sorted by start time)
                cb_Assignment.Items.Add(asht);
            }
            // Setting SelectedIndex to 0 raises SelectedIndexChanged, which shows the first
            // assignment's times through ShowOneShiftsInfo.
            cb_Assignment.Enabled = cb_Assignment.Items.Count > 0;
            if (cb_Assignment.Items.Count > 0)
                cb_Assignment.SelectedIndex = 0;

            // With no actual shifts at all there is nothing to query for history.
            if (mSelectedShift.Shift.ActualShifts.Count == 0) return;

            // show shift history
            lv_ShiftHistory.Items.Clear();
            // The WHERE clause is completed below as an OR chain of FK_ActualShifts conditions,
            // and the LEFT JOINs keep history rows whose user, employee, shift or assignment is
            // missing.
            string s_Query = "SELECT " +
                        " sch_shifthistory.ReasonCode, sch_shifthistory.PK_Modified," +
                        " sch_shifthistory.PK_Index, users.FullName," +
                        " employees.LastName, employees.FirstName, sch_shifts.Name AS ShiftName, sch_assignments.Name AS AssignName" +
                        " FROM sch_shifthistory LEFT JOIN users ON sch_shifthistory.PK_User=users.PK_Index" +
                        " LEFT JOIN employees ON sch_shifthistory.FK_Employees=employees.PK_Index" +
                        " LEFT JOIN sch_actualshifts ON sch_shifthistory.FK_ActualShifts=sch_actualshifts.PK_Index" +
                        " LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index" +
                        " LEFT JOIN sch_assignments ON sch_actualshifts.FK_Assignments=sch_assignments.PK_Index" +
                        " WHERE ";
            // Unlike the combo, this also includes cancelled shifts and those whose StartDate
            // alone matches; keys 12 and 15, for example, give "FK_ActualShifts=12 OR
            // FK_ActualShifts=15".
            int i_Done = 0;
            foreach (ActualShift asht in mSelectedShift.Shift.ActualShifts)
            {
                if (asht.Key == null)
                    continue;
                if (asht.StartDate.Date != this.mSelectedShift.StartDate.Date)
                    if (asht.OrigStart.Date != this.mSelectedShift.StartDate.Date)
                        continue;
                if (i_Done > 0)
                    s_Query += " OR ";
                s_Query += "FK_ActualShifts=" + asht.Key.Index;
                i_Done++;
            }
            // Without any condition the query would end in a bare WHERE, so it is not run.
            if (i_Done == 0) return;
            // Newest changes are listed first.
            s_Query += " ORDER BY sch_shifthistory.PK_Modified DESC";
            Query q = new Query(mConnMgr, s_Query, "sch_shifthistory", false);
            DataTable dt = q.Run();
            q.Close();

            foreach (DataRow row in dt.Rows)
            {
                DateTime dt_Action = (DateTime)row["PK_Modified"];
                ActualShift.EReasonCode e_Action = (ActualShift.EReasonCode)((int)row["ReasonCode"]);
                // The label names the employee as "Last, First", else the shift name, else the
                // assignment name, else stays empty.
                string name = "";
                if (!row.IsNull("LastName"))
                    name = string.Format("{0}, {1}", row["LastName"], row["FirstName"]);
                else if (!row.IsNull("ShiftName"))
                    name = row["ShiftName"] as string;
                else if (!row.IsNull("AssignName"))
                    name = row["AssignName"] as string;
                string desc = string.Format("{0} - {1}", name, ActualShift.GetReasonDescription(e_Action));

                // The three columns are the description, the acting user's full name and the short
                // date and time of the change; PKListItem also keeps the row.
                string[] sa = new String[3] { desc, row["FullName"] as string, dt_Action.ToShortDateString() + " " + dt_Action.ToShortTimeString() };
                PKListItem item = new PKListItem(row, sa);
                item.ToolTipText = desc;
                lv_ShiftHistory.Items.Add(item);
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup happens only when called from Dispose; base.Dispose runs in both
            // cases.
            if (disposing)
            {
                // Schedule panel children are disposed before the collection is cleared.
                foreach (Control c in this.p_SiteSchedule.Controls)
                    c.Dispose();
                this.p_SiteSchedule.Controls.Clear();
                // Each dropdown is emptied by always taking index 0, removing the item from the
                // collection before disposing it.
                while (b_Division.DropDownItems.Count > 0)
                {
                    ToolStripItem item = b_Division.DropDownItems[0];
                    b_Division.DropDownItems.RemoveAt(0);
                    item.Dispose();
                }
                while (b_Client.DropDownItems.Count > 0)
                {
                    ToolStripItem item = b_Client.DropDownItems[0];
                    b_Client.DropDownItems.RemoveAt(0);
                    item.Dispose();
                }
                while (b_Contract.DropDownItems.Count > 0)
                {
                    ToolStripItem item = b_Contract.DropDownItems[0];
                    b_Contract.DropDownItems.RemoveAt(0);
                    item.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
                // The form disposes the Employee objects held in mEmployees, then empties the
                // list.
                if (mEmployees != null)
                {
                    foreach (object obj in mEmployees)
                        ((Employee)obj).Dispose();
                    mEmployees.Clear();
                }
                if (mPermRecords != null)
                    mPermRecords.Clear();
                if (mDivisions != null)
                    mDivisions.Clear();
                if (mNameFilterTimer != null)
                    mNameFilterTimer.Dispose();
                if (mNameFilterTimerTickHandler != null)
                    mNameFilterTimer.Tick -= mNameFilterTimerTickHandler;
                mLoadPostsSemaphore.Close();
                ShiftControl.DisposeResources();		// do this after all SiteSchedules are deleted
                // TerminationNotification is reached through the MainForm type, so unsubscribing
                // stops that event from still referencing this form after disposal.
                MainForm.TerminationNotification -= mTermProc;
                mMainForm = null;
            }
            base.Dispose(disposing);
        }

    }
}
