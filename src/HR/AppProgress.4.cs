/*
 * Builds and drives the applicant list, the applicant action buttons and the per-user employee
 * group tabs of the applicant progress form. SetupApplicantList turns mMatchedApplicants into list
 * rows, one string per visible column, using the vacancy, post and site selected in tv_Vacancies.
 * Assign, unassign and disqualify keep each SVacancyAssign linked to its applicant, its vacancy
 * and mVacancyAssigns, and write the matching hrvacancies row. Group tabs come from hrgroups rows
 * held as GroupTabMap entries in mGroups; selecting a tab sets mCurGroup, which decides which
 * toolbars show and whether the group handlers act.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using HQ.Guardsman;

namespace HQ.HR
{
	public partial class AppProgress : System.Windows.Forms.Form
	{
    #region Applicant Controls

    /// <summary>
    /// Clears lv_Applicants and, unless mMatchedApplicants is null, adds each applicant that passes
    /// the name filter. For each one it fills sAr with one string per column, in column order,
    /// hands the array to SetItems, adds the applicant as a list item and calls Update with the
    /// selected vacancy, which may be null.
    /// </summary>
    private void SetupApplicantList()
		{
      // Index of the next column slot in sAr; reset to 0 for each applicant.
      Byte cnt;
      RichTextBox rtf;
      SVacancy selVac = null;
      SVacancySite selSite = null;
      SVacancyPost selPost = null;
      String searchString;
      double distance;
      bool bFlag;
      String[] sAr;

      lv_Applicants.Items.Clear();
      if (mMatchedApplicants == null) return;
      // GetNodes fills whichever of site, post and vacancy the selected tree node gives; selSite
      // feeds the distance column and selVac is passed to each applicant's Update.
      GetNodes(tv_Vacancies.SelectedNode, ref selSite, ref selPost, ref selVac);
      // Distances are only computed when the selected site has a primary address.
      bool bHasAddress = (selSite != null) && (selSite.mPrimaryAddr != null);
      // A RichTextBox is only created when the last-note option is checked; it turns stored RTF
      // notes into plain text.
      rtf = c_ShowLastNote.Checked? new RichTextBox() : null;
      // Lowercased once so the name filter below is a case-insensitive substring match.
      searchString = t_SearchApplicants.Text.ToLower();

      lv_Applicants.BeginUpdate();
      // One slot per column, sized once and reused for every applicant.
      sAr = new String[lv_Applicants.Columns.Count];
      foreach (SApplicant app in mMatchedApplicants)
      { //apply filter
        cnt = 0;
        bFlag = true;
        // An empty search shows everyone; otherwise the last or first name must contain the text,
        // so "an" matches a last name of "Hanson" or a first name of "Dana".
        if (searchString.Length > 0)
        {
          bFlag = (app.mLName.ToLower().Contains(searchString));
          if (!bFlag) bFlag = (app.mFName.ToLower().Contains(searchString));
        }
        if (bFlag)
        {
          foreach (ColumnHeader ch in lv_Applicants.Columns)
          {
            String ss = "";
            if (ch == ch_LastName)
            {
              ss = app.mLName;
            }
            else if (ch == ch_FirstName)
            {
              ss = app.mFName;
            }
            else if (ch == ch_AppDate)
            {
              ss = app.mAppDate.ToShortDateString();
            }
            else if (ch == ch_DOB)
            {
              ss = app.mDOB.HasValue? app.mDOB.Value.ToShortDateString() : "";
            }
            else if (ch == ch_Age)
            {
              // Age is shown only when a birth date exists; F0 gives a whole number.
              ss = app.mDOB.HasValue? app.mAge.ToString("F0") : "";
            }
            else if (ch == ch_LastNote)
            {
              // Setting Rtf parses the stored note so Text yields plain text; if anything in this
              // step throws, the raw stored string is shown instead.
              try
              {
                rtf.Rtf = app.mLastNote;
                ss = rtf.Text;
              }
              catch
              {
                ss = app.mLastNote;
              }
            }
            else if (ch == ch_AssignedHours)
            {
              // An applicant with no assignments gets an empty cell, not "0.0".
              if (app.mAssigns == null || app.mAssigns.Count == 0)
              {
                ss = "";
              }
              else
              {
                // Sums hours per week over non-disqualified assignments: vacancy hours times the
                // day count Shift.CountDays gives for its mDOW. With 8 hours and a count of 5,
                // plus 4 hours and a count of 2, the cell reads "48.0".
                double hrs = 0;
                foreach (SVacancyAssign va in app.mAssigns)
                {
                  if (!va.IsDisqualified)
                  {
                    hrs += va.Vacancy.mHours * Shift.CountDays(va.Vacancy.mDOW);
                  }
                }
                ss = hrs.ToString("F1");
              }
            }
            else if (ch == ch_Distance)
            {
              if (bHasAddress && app.mAddrs != null && app.mAddrs.Count > 0)
              {
                // bFlag is reused here as a first-entry marker for comma separation; the filter
                // has already passed, so its earlier value is no longer needed.
                bFlag = true;
                foreach (SAddr addr in app.mAddrs)
                {
                  // An address with a zero latitude or longitude is skipped and adds nothing to
                  // the cell.
                  if (addr.mLat != 0 && addr.mLon != 0)
                  {
                    distance = SDeviceInfo.Distance(selSite.mPrimaryAddr.mLat, selSite.mPrimaryAddr.mLon, addr.mLat, addr.mLon);
                    if (bFlag)
                    {
                      bFlag = false;
                    }
                    else
                    {
                      ss += @", ";
                    }
                    // The choice uses the total address count, not the count with coordinates. One
                    // address gives just "3.47"; two give "3.5 (Home), 12.0 (Work)", even if only
                    // one of them has coordinates.
                    if (app.mAddrs.Count == 1)
                      ss += String.Format(@"{0:F2}", distance);
                    else
                      ss += String.Format(@"{1:F1} ({0})", addr.mDescr, distance);
                  }
                }
              }
            }
            else if (ch == ch_Zip)
            {
              // Lists every address as zip then description, comma separated, for example "12345
              // (Home), 67890 (Work)".
              if (app.mAddrs != null && app.mAddrs.Count > 0)
              {
                bFlag = true;
                foreach (SAddr addr in app.mAddrs)
                {
                  if (bFlag)
                  {
                    bFlag = false;
                  }
                  else
                  {
                    ss += @", ";
                  }
                  ss += String.Format(@"{1} ({0})", addr.mDescr, addr.mZip);
                }
              }
            }
            else
            {
              // Any other column must be a PKColumnHeader whose Data gives the kind of record and
              // whose Key selects the record type; other headers are skipped.
              PKColumnHeader<PrimaryKey.EOwner> pkch = ch as PKColumnHeader<PrimaryKey.EOwner>;
              if (pkch == null) continue;
              switch (pkch.Data)
              {
                case PrimaryKey.EOwner.eFringe:
                {
                  if (app.mFringes == null) break;
                  // The cell stays empty when the applicant has no fringe of this key.
                  EmpFringe fr = EmpFringe.FindFringe(app.mFringes, pkch.Key);
                  if (fr == null) break;
                  ss = fr.Value_String;
                  break;
                }
                case PrimaryKey.EOwner.eAuthorization:
                {
                  if (app.mAuths == null) break;
                  // Only the first authorization with a matching type key is shown.
                  foreach (SAuth auth in app.mAuths)
                  {
                    if (auth.mAuthTypeKey == pkch.Key)
                    {
                      ss = Authorizations.PermString(auth.mPerm);
                      break;
                    }
                  }
                  break;
                }
                case PrimaryKey.EOwner.eGroup:
                {
                  if (app.mGroups == null) break;
                  // Shows "Member" if any of the applicant's groups matches the column key,
                  // otherwise blank.
                  foreach (SGroup grp in app.mGroups)
                  {
                    if (grp.mGroupKey == pkch.Key)
                    {
                      ss = "Member";
                      break;
                    }
                  }
                  break;
                }
                case PrimaryKey.EOwner.eLicenseType:
                {
                  if (app.mLicenses == null) break;
                  // Only the first matching license is shown. The checks run in order: invalid
                  // wins regardless of date; no expiry means "Valid"; a date before today is
                  // "Expired"; a date within the next 30 days is "Expiring (date)"; a date 45 days
                  // out is "Valid (date)".
                  foreach (SLicense lic in app.mLicenses)
                  {
                    if (lic.mLicTypeKey == pkch.Key)
                    {
                      if (!lic.mValid)
                      {
                        ss = "Invalid";
                      }
                      else if (!lic.mExp.HasValue)
                      {
                        ss = "Valid";
                      }
                      else if (lic.mExp.Value < DateTime.Today)
                      {
                        ss = "Expired";
                      }
                      else if (lic.mExp.Value < DateTime.Today.AddDays(30))
                      {
                        ss = String.Format("Expiring ({0})", lic.mExp.Value.ToShortDateString());
                      }
                      else
                      {
                        ss = String.Format("Valid ({0})", lic.mExp.Value.ToShortDateString());
                      }
                      break;
                    }
                  }
                  break;
                }
                case PrimaryKey.EOwner.eSkillType:
                {
                  if (app.mSkills == null) break;
                  // Same order of checks as licenses: invalid, no expiry, expired, within 30 days,
                  // later.
                  foreach (SSkill skl in app.mSkills)
                  {
                    if (skl.mSkillTypeKey == pkch.Key)
                    {
                      if (!skl.mValid)
                      {
                        ss = "Invalid";
                      }
                      else if (!skl.mExp.HasValue)
                      {
                        ss = "Valid";
                      }
                      else if (skl.mExp.Value < DateTime.Today)
                      {
                        ss = "Expired";
                      }
                      else if (skl.mExp.Value < DateTime.Today.AddDays(30))
                      {
                        ss = String.Format("Expiring ({0})", skl.mExp.Value.ToShortDateString());
                      }
                      else
                      {
                        ss = String.Format("Valid ({0})", skl.mExp.Value.ToShortDateString());
                      }
                      break;
                    }
                  }
                  break;
                }
                case PrimaryKey.EOwner.eClassType:
                {
                  if (app.mClasses == null) break;
                  // Unlike licenses and skills, every matching class is listed, comma separated,
                  // one status each.
                  foreach (SClass cls in app.mClasses)
                  {
                    if (cls.mClassTypeKey == pkch.Key)
                    {
                      if (ss.Length > 0) ss += @", ";
                      ss += School.School.Status(cls.mStatus);
                    }
                  }
                  break;
                }
                case PrimaryKey.EOwner.eReceivable:
                {
                  if (app.mReceivables == null) break;
                  // Here the date comes first: an acceptable receivable expiring in 10 days reads
                  // "date (Expiring)", and not acceptable wins over any date.
                  foreach (SReceivable rec in app.mReceivables)
                  {
                    if (rec.mReceivableKey == pkch.Key)
                    {
                      if (!rec.mAcceptable)
                      {
                      ss = "Unacceptable";
                      }
                      else if (!rec.mExp.HasValue)
                      {
                        ss = "Acceptable";
                      }
                      else if (rec.mExp.Value < DateTime.Today)
                      {
                        ss = String.Format("{0} (Expired)", rec.mExp.Value.ToShortDateString());
                      }
                      else if (rec.mExp.Value < DateTime.Today.AddDays(30))
                      {
                        ss = String.Format("{0} (Expiring)", rec.mExp.Value.ToShortDateString());
                      }
                      else
                      {
                        ss = String.Format("{0} (Acceptable)", rec.mExp.Value.ToShortDateString());
                      }
                      break;
                    }
                  }
                  break;
                }
                // An owner kind not handled above shows "ERROR" in the cell.
                default:
                {
                  ss = @"ERROR";
                  break;
                }
              }
            }
            // Fields such as names may be null; the list always gets an empty string instead.
            if (ss == null) ss = @"";
            sAr[cnt++] = ss;
          }
          // The same array is passed for every applicant, refilled each time.
          app.SetItems(sAr);

          lv_Applicants.Items.Add(app);
          app.Update(selVac);
        }
      }
      lv_Applicants.EndUpdate();
    }

    /// <summary>
    /// Toggling this filter reloads the applicant set through LoadApplicants.
    /// </summary>
    private void c_ShowDenied_CheckedChanged(object sender, System.EventArgs e)
    {
      LoadApplicants();
    }

    private void c_ShowExpired_CheckedChanged(object sender, System.EventArgs e)
    {
      LoadApplicants();
    }

    /// <summary>
    /// Hires the first selected applicant. The outputs of Employee.Hire are not used here; on
    /// failure nothing changes, and on success the applicant leaves the list and all of its vacancy
    /// assignments are deleted.
    /// </summary>
    private void b_Hire_Click(object sender, System.EventArgs e)
    {
      DateTime dt;
      SApplicant app;
      Employee.EStatus er;
      Employee.EClassification cr;

      if (lv_Applicants.SelectedItems.Count == 0) return;
      app = (SApplicant)lv_Applicants.SelectedItems[0];
      if (!Employee.Hire(mConnMgr, app.Key, out er, out cr, out dt)) return;
      lv_Applicants.Items.Remove(app);
      DoUnassignAll(app);
    }

    /// <summary>
    /// Same flow as hiring: only a successful denial removes the applicant and its assignments.
    /// </summary>
    private void b_Deny_Click(object sender, System.EventArgs e)
    {
      SApplicant app;
      Employee.EStatus er;

      if (lv_Applicants.SelectedItems.Count == 0) return;
      app = (SApplicant)lv_Applicants.SelectedItems[0];
      if (!Employee.DenyApplication(mConnMgr, app.Key, out er)) return;
      lv_Applicants.Items.Remove(app);
      DoUnassignAll(app);
    }

    private void b_Edit_Click(object sender, System.EventArgs e)
    {
      Form pnl;
      if (lv_Applicants.SelectedItems.Count == 0) return;
      // GetWindow may return null, so the window is only brought forward when one is returned.
      pnl = EditEmployee.GetWindow(((SApplicant)lv_Applicants.SelectedItems[0]).Key, mConnMgr, mMainForm);
      if (pnl != null) pnl.BringToFront();
    }

    /// <summary>
    /// Deletes every assignment of the applicant. A copy is enumerated because DoUnassign calls
    /// Remove on the applicant while the loop runs.
    /// </summary>
    private void DoUnassignAll(SApplicant app)
    {
      if (app.mAssigns == null || app.mAssigns.Count == 0) return;
      foreach (SVacancyAssign va in new List<SVacancyAssign>(app.mAssigns))
      {
        DoUnassign(va);
      }
    }

    /// <summary>
    /// Unlinks an assignment from its applicant, its vacancy and mVacancyAssigns, then deletes its
    /// hrvacancies row by its key.
    /// </summary>
    private void DoUnassign(SVacancyAssign va)
    {
      if (va.Applicant != null)
      {
        // The applicant is kept in a local so Update still runs on it after the link is removed.
        SApplicant ap = va.Applicant;
        va.Applicant.Remove(va);
        ap.Update(va.Vacancy);
      }
      if (va.Vacancy != null) va.Vacancy.Remove(va);
      mVacancyAssigns.Remove(va);
      String strCmd = @"DELETE FROM hrvacancies WHERE " + PrimaryKey.WhereClause;
      NonQuery nq = new NonQuery(mConnMgr, strCmd);
      va.Key.AddWhereParms(nq);
      nq.Run();
      nq.Close();
      UpdateAssignButton();
      // The list is rebuilt only when assigned hours are shown, since that column depends on the
      // assignments.
      if (c_ShowAssignedHours.Checked) SetupApplicantList();
    }

    /// <summary>
    /// Assigns an applicant to a vacancy. If no link exists, it creates one, links it everywhere
    /// and inserts a qualified row. If a disqualified link exists, it clears the flag in the
    /// database and in memory. If a qualified link already exists, nothing is written.
    /// </summary>
    private void DoAssign(SApplicant app, SVacancy vac)
    {
      SVacancyAssign va = null;
      if (app.mAssigns != null)
      {
        foreach (SVacancyAssign iva in app.mAssigns)
        {
          if (iva.Vacancy == vac)
          {
            va = iva;
            break;
          }
        }
      }
      if (va == null)
      {
        va = new SVacancyAssign();
        va.EmployeeKey = app.Key;
        va.VacancyKey = vac.Key;
        mVacancyAssigns.Add(va);
        app.Add(va);
        vac.Add(va);
        app.Update(vac);
        String strCmd = @"INSERT hrvacancies SET FK_SchVacancies=@FK_SchVacancies, FK_Employees=@FK_Employees, Disqualify=@Disqualify";
        NonQuery nq = new NonQuery(mConnMgr, strCmd);
        nq.AddInputParameter(@"@FK_SchVacancies", vac.Key);
        nq.AddInputParameter(@"@FK_Employees", app.Key);
        nq.AddInputParameter(@"@Disqualify", false);
        // Run returns the key of the inserted row; it is stored on va so later updates and deletes
        // can find the row.
        va.Key = nq.Run(va.Key);
        nq.Close();
      }
      else if (va.IsDisqualified)
      {
        String strCmd = @"UPDATE hrvacancies SET Disqualify=@Disqualify WHERE " + PrimaryKey.WhereClause;
        NonQuery nq = new NonQuery(mConnMgr, strCmd);
        va.Key.AddWhereParms(nq);
        nq.AddInputParameter(@"@Disqualify", false);
        nq.Run();
        nq.Close();
        va.IsDisqualified = false;
      }
      app.Update(vac);
      UpdateAssignButton();
      if (c_ShowAssignedHours.Checked) SetupApplicantList();
    }

    /// <summary>
    /// Toggles qualification for the applicant and vacancy after asking for a reason; Cancel leaves
    /// everything unchanged. The change is then logged in the applicant's history with the entered
    /// comment.
    /// </summary>
    private void DoDisqualify(SApplicant app, SVacancy vac)
    {
      SVacancyAssign va = null;
      bool bQualify;
      GetComment gc;

      if (app.mAssigns != null)
      {
        foreach (SVacancyAssign iva in app.mAssigns)
        {
          if (iva.Vacancy == vac)
          {
            va = iva;
            break;
          }
        }
      }

      // bQualify is true when the result will be "Disqualified": there is no link yet, or the link
      // is currently qualified. For example, an assigned, qualified applicant becomes
      // disqualified.
      bQualify = (va == null || !va.IsDisqualified);
      gc = new GetComment(GetComment.EButtonStyle.eOKCancel, @"Qualification Change - " + (bQualify ? @"Disqualified" : @"Requalified"),
        @"Please enter the reason for this change.  The information will be added to the applicant's history.", null, null);
      if (gc.ShowDialog(this) == DialogResult.Cancel) return;

      // With no link yet, a new link is created already disqualified and inserted with Disqualify
      // set to true.
      if (va == null)
      {
        va = new SVacancyAssign();
        va.IsDisqualified = true;
        va.EmployeeKey = app.Key;
        va.VacancyKey = vac.Key;
        mVacancyAssigns.Add(va);
        app.Add(va);
        vac.Add(va);
        app.Update(vac);
        String strCmd = @"INSERT hrvacancies SET FK_SchVacancies=@FK_SchVacancies, FK_Employees=@FK_Employees, Disqualify=@Disqualify";
        NonQuery nq = new NonQuery(mConnMgr, strCmd);
        nq.AddInputParameter(@"@FK_SchVacancies", vac.Key);
        nq.AddInputParameter(@"@FK_Employees", app.Key);
        nq.AddInputParameter(@"@Disqualify", va.IsDisqualified);
        va.Key = nq.Run(va.Key);
        nq.Close();
      }
      else
      {
        va.IsDisqualified = !va.IsDisqualified;
        // Requalifying removes the assignment entirely through DoUnassign instead of updating the
        // flag, so the applicant ends up unassigned from the vacancy.
        if (!va.IsDisqualified)
        {
          DoUnassign(va);
        }
        else
        {
          String strCmd = @"UPDATE hrvacancies SET Disqualify=@Disqualify WHERE " + PrimaryKey.WhereClause;
          NonQuery nq = new NonQuery(mConnMgr, strCmd);
          va.Key.AddWhereParms(nq);
          nq.AddInputParameter(@"@Disqualify", va.IsDisqualified);
          nq.Run();
          nq.Close();
        }
      }
      app.Update(vac);
      UpdateAssignButton();
      // The history text uses the word chosen before the toggle, so it matches the dialog title.
      Employee.AddHistoryEntry(app.Key, mConnMgr, Employee.EEvents.eComment, @"Qualification Change " +
        (bQualify ? @"Disqualified" : @"Requalified"), gc.Comment);
    }

    /// <summary>
    /// Works as a toggle and only acts when the selected tree node is a vacancy. If any link to
    /// that vacancy exists, qualified or disqualified, it is deleted; otherwise the applicant is
    /// assigned.
    /// </summary>
    private void b_Assign_Click(object sender, System.EventArgs e)
    {
      if (lv_Applicants.SelectedItems.Count == 0 || tv_Vacancies.SelectedNode == null) return;
      SVacancy vac = tv_Vacancies.SelectedNode as SVacancy;
      if (vac == null) return;
      SApplicant app = (SApplicant)lv_Applicants.SelectedItems[0];
      if (app.mAssigns != null && app.mAssigns.Count > 0)
      {
        foreach (SVacancyAssign va in app.mAssigns)
        {
          if (va.Vacancy == vac)
          {
            DoUnassign(va);
            return;
          }
        }
      }
      DoAssign(app, vac);
    }

    /// <summary>
    /// Acts only when a vacancy node is selected; DoDisqualify does the prompting and the toggle.
    /// </summary>
    private void b_Disqualify_Click(object sender, System.EventArgs e)
    {
      if (lv_Applicants.SelectedItems.Count == 0 || tv_Vacancies.SelectedNode == null) return;
      SVacancy vac = tv_Vacancies.SelectedNode as SVacancy;
      if (vac == null) return;
      SApplicant app = (SApplicant)lv_Applicants.SelectedItems[0];
      DoDisqualify(app, vac);
    }

    private void b_NotePad_Click(object sender, System.EventArgs e)
    {
      if (lv_Applicants.SelectedItems.Count == 0) return;
      SApplicant app = (SApplicant)lv_Applicants.SelectedItems[0];
      HQ.Sales.NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eEmployee, app.Key, HQ.Sales.Notes.EPerms.eFullControl, true);
    }

    /// <summary>
    /// Opens call notes for the applicant. Only when the dialog is not cancelled, reports a hire
    /// request and the applicant has assignments does it add one to HireRequests on every
    /// assignment and write each new count.
    /// </summary>
    private void b_CallNotes_Click(object sender, System.EventArgs e)
    {
      if (lv_Applicants.SelectedItems.Count == 0) return;
      SApplicant app = (SApplicant)lv_Applicants.SelectedItems[0];
      CallNotes cn = new CallNotes(mConnMgr, app.Key, null, String.Format(@"{0} {1}", app.mFName, app.mLName));
      if (cn.ShowDialog(this) == DialogResult.Cancel) return;
      if (!cn.HasHireRequest) return;
      if (app.mAssigns == null || app.mAssigns.Count == 0) return;
      String strCmd = @"UPDATE hrvacancies SET HireReqs=@HireReqs WHERE " + PrimaryKey.WhereClause;
      NonQuery nq = new NonQuery(mConnMgr, strCmd);
      foreach (SVacancyAssign va in app.mAssigns)
      {
        ++va.HireRequests;
        // One NonQuery is reused; Reset is called with the command text before each assignment's
        // parameters are added.
        nq.Reset(strCmd);
        va.Key.AddWhereParms(nq);
        nq.AddInputParameter(@"@HireReqs", va.HireRequests);
        nq.Run();
      }
      nq.Close();
    }

    private void b_CheckList_Click(object sender, System.EventArgs e)
    {
      EmploymentChecklist elc;
      if (lv_Applicants.SelectedItems.Count == 0) return;
      SApplicant app = (SApplicant)lv_Applicants.SelectedItems[0];
      // The checklist is shown without a modal dialog, unlike tests and documents below.
      elc = EmploymentChecklist.Open(mConnMgr, app.Key);
      elc.Show();
    }

    private void b_Tests_Click(object sender, System.EventArgs e)
    {
      TestList tl;
      if (lv_Applicants.SelectedItems.Count == 0) return;
      SApplicant app = (SApplicant)lv_Applicants.SelectedItems[0];
      tl = new TestList(mConnMgr, app.Key);
      tl.ShowDialog(this);
    }

    private void b_HireRequest_Click(object sender, System.EventArgs e)
    {
      if (lv_Applicants.SelectedItems.Count == 0) return;
      SApplicant app = (SApplicant)lv_Applicants.SelectedItems[0];
      RequestHire.MakeRequest(mConnMgr, app.Key);
    }

    private void b_Documents_Click(object sender, System.EventArgs e)
    {
      if (lv_Applicants.SelectedItems.Count == 0) return;
      SApplicant app = (SApplicant)lv_Applicants.SelectedItems[0];
      Documents docs = new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, app.Key);
      docs.ShowDialog(this);
    }

    private void b_ReviewApp_Click(object sender, System.EventArgs e)
    {
      if (lv_Applicants.SelectedItems.Count == 0) return;
      SApplicant app = (SApplicant)lv_Applicants.SelectedItems[0];
      ReviewApp.ShowReviewAppWindow(mConnMgr, app.Key, mMainForm);
    }
    #endregion

    #region Group Controls
    /// <summary>
    /// Each group handler does nothing unless mCurGroup is set, which happens only when the
    /// selected tab belongs to an entry in mGroups.
    /// </summary>
    private void tb_AddPeople_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.AddOneEmployee();
    }

    private async void b_AddPhantom_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      // An async void handler, so the awaited group operation finishes after the click handler
      // returns.
      await mCurGroup.GroupPanel.AddPhantom();
    }

    private void tb_RemovePeople_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.RemoveEmployees();
    }

    private async void tb_Edit_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      await mCurGroup.GroupPanel.DoEditEntry(null);
    }

    private void tb_Print_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.PrintGroup();
    }

    private void b_Labels_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.DoLabels();
    }

    private void tb_Custom_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.EditCustomFields();
    }

    private void tb_Options_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.EditGroupOptions();
    }

    private void b_EditPerson_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.EditPerson();
    }

    private void b_Archive_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.DoArchive();
    }

    private void mi_PrintGroup_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.PrintGroup();
    }

    private void mi_PrintLabels_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.DoLabels();
    }

    private void customFieldsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.EditCustomFields();
    }

    private void groupOPtionsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.EditGroupOptions();
    }

    private void selectGroupsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SelectGroups();
    }

    private void mi_LinkPhantoms_Click(object sender, EventArgs e)
    {
      if (mCurGroup == null) return;
      mCurGroup.GroupPanel.LinkPhantom();
    }

    /// <summary>
    /// Let the user choose the groups they will work with
    /// Only show the ones that the user has access to
    /// Write out the selection to the database
    /// </summary>
    protected void SelectGroups()
		{
      // Finds groups the user can reach, either directly by user key or through the user's
      // division; DISTINCT keeps a group granted both ways from appearing twice.
      String strSQL = "SELECT DISTINCT empgroups.PK_Index, empgroups.Name FROM empgroupperms INNER JOIN empgroups ON empgroupperms.FK_Groups=empgroups.PK_Index WHERE FK_Users=@FK_Users OR FK_Divisions=@FK_Divisions ORDER BY empgroups.Name";
      Query q = new Query(mConnMgr, strSQL, @"empgroupperms", false);
      q.AddInputParameter(@"@FK_Users", mConnMgr.UserKey);
      q.AddInputParameter(@"@FK_Divisions", mConnMgr.GetDivision());
      DataTable dt = q.Run();
      q.Close();
      if (dt.Rows.Count == 0)
      {
        MessageBox.Show(this, "You have no groups assigned to you.", @"Applicant Manager", MessageBoxButtons.OK);
        return;
      }
      PKListDialog pkld = new PKListDialog(@"Select Groups", @"Select the groups that will be included in the Applicant Manager", false);
      pkld.Checkboxes = true;
      pkld.AddColumn("Group");
      // Groups already open as tabs start checked, so the dialog shows the current selection.
      foreach (DataRow row in dt.Rows)
      {
        bool bFound = false;
        foreach (GroupTabMap gtm in mGroups)
        {
          if (gtm.GroupKey == (long)row["PK_Index"])
          {
            bFound = true;
            break;
          }
        }
        pkld.AddRow(row, row["Name"] as String, bFound);
      }
      if (pkld.ShowDialog(this) == DialogResult.Cancel) return;
      List<PKListItem> lpki = pkld.GetSelection();
      // Entries to drop are gathered first and removed after the loop, because removing from
      // mGroups while enumerating it would throw.
      List<GroupTabMap> cMaps = new List<GroupTabMap>(mGroups.Count);

      // First pass: each open group no longer checked has its hrgroups row deleted and its tab
      // removed.
      foreach (GroupTabMap gtm in mGroups)
      {
        bool bFind = false;
        //see if this group is still selected
        foreach (PKListItem pki in lpki)
        {
          if (pki.Key == gtm.GroupKey)
          {
            bFind = true;
            break;
          }
        }
        if (!bFind)
        {
          //remove this group
          strSQL = @"DELETE FROM hrgroups WHERE " + PrimaryKey.WhereClause;
          NonQuery nq = new NonQuery(mConnMgr, strSQL);
          gtm.HRGroupKey.AddWhereParms(nq);
          nq.Run();
          nq.Close();
          tc_General.TabPages.Remove(gtm.TabPage);
          cMaps.Add(gtm);
        }
      }
      foreach (GroupTabMap gtm in cMaps)
      {
        mGroups.Remove(gtm);
      }

      // Second pass, after removals: each checked group with no open tab gets a new hrgroups row
      // for this user and a new tab.
      foreach (PKListItem pki in lpki)
      {
        bool bExist = false;
        foreach (GroupTabMap gtm in mGroups)
        {
          if (pki.Key == gtm.GroupKey)
          {
            bExist = true;
            break;
          }
        }
        if (!bExist)
        { //add it
          strSQL = @"INSERT hrgroups SET FK_Groups=@FK_Groups, FK_User=@FK_User";
          NonQuery nq = new NonQuery(mConnMgr, strSQL);
          nq.AddInputParameter(@"@FK_Groups", pki.Key);
          nq.AddInputParameter(@"@FK_User", mConnMgr.UserKey);
          // The new row's key becomes the tab's HRGroupKey, so a later deselection can delete
          // exactly that row.
          PrimaryKey hrKey = nq.Run((PrimaryKey)null);
          nq.Close();
          LoadOneGroupTab(hrKey, pki.Key);
        }
      }
    }

    /// <summary>
    /// Creates the tab for one group: the name comes from empgroups, and a GroupPanel is added to a
    /// new tab in tc_General. The panel is sized to the tab's client area and anchored on all sides
    /// so it follows resizes. The entry is added to mGroups last.
    /// </summary>
    private void LoadOneGroupTab(PrimaryKey inHRGroupKey, PrimaryKey inGroupKey)
    {
      GroupTabMap gtm = new GroupTabMap();
      gtm.Name = Query.QuickQuery(mConnMgr, inGroupKey, "empgroups", "Name", @"");
      gtm.GroupKey = inGroupKey;
      gtm.HRGroupKey = inHRGroupKey;
      gtm.GroupPanel = new GroupPanel(mConnMgr, gtm.GroupKey, mMainForm, null, -67);
      gtm.GroupPanel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom);
      gtm.TabPage = new TabPage(gtm.Name);
      tc_General.TabPages.Add(gtm.TabPage);
      gtm.TabPage.Controls.Add(gtm.GroupPanel);
      Rectangle rc = gtm.TabPage.ClientRectangle;
      gtm.GroupPanel.Size = new Size(rc.Width, rc.Height);
      mGroups.Add(gtm);
    }

    /// <summary>
    /// Rebuilds all group tabs from scratch: removes every existing tab, clears mGroups, then adds
    /// one tab per hrgroups row of the current user. PK_Index becomes the HR group key and
    /// FK_Groups the group key.
    /// </summary>
    private void LoadAppMgrGroups()
    {
      String strSQL;
      DataTable dt;

      foreach (GroupTabMap gtm in mGroups)
      {
        tc_General.TabPages.Remove(gtm.TabPage);
      }
      mGroups.Clear();
      strSQL = "SELECT PK_Index, FK_Groups FROM hrgroups WHERE FK_User=@FK_User";
      Query q = new Query(mConnMgr, strSQL, "empgroupsquickmem", false);
      q.AddInputParameter(@"@FK_User", mConnMgr.UserKey);
      dt = q.Run();
      q.Close();
      foreach (DataRow row in dt.Rows)
      {
        LoadOneGroupTab(new PrimaryKey(row, PrimaryKey.EOwner.eUnknown),
          new PrimaryKey(row, @"FK_Groups", PrimaryKey.EOwner.eUnknown));
      }
    }

    private void tc_General_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Cleared first, so any tab not found in mGroups switches the form back to applicant mode.
      mCurGroup = null;
      TabPage tabpage = tc_General.SelectedTab;
      foreach (GroupTabMap one in mGroups)
      {
        if (one.TabPage == tabpage)
        {
          mCurGroup = one;
          break;
        }
      }
      UpdateToolbars();
    }

    /// <summary>
    /// Group mode shows the group toolbar and hides the HR and support toolbars; group items are
    /// enabled and the applicant action buttons disabled. Without a group the reverse applies.
    /// </summary>
    private void UpdateToolbars()
    {
      bool bGroup = (mCurGroup != null);

      ts_HR.Visible = !bGroup;
      ts_Support.Visible = !bGroup;
      ts_Group.Visible = bGroup;

      tb_AddPeople.Enabled = bGroup;
      tb_Edit.Enabled = bGroup;
      tb_RemovePeople.Enabled = bGroup;
      b_AddPhantom.Enabled = bGroup;
      b_Archive.Enabled = bGroup;
      b_EditPerson.Enabled = bGroup;
      b_PrintMenu.Enabled = bGroup;
      groupOPtionsToolStripMenuItem.Enabled = bGroup;
      customFieldsToolStripMenuItem.Enabled = bGroup;
      mi_LinkPhantoms.Enabled = bGroup;
      mi_PrintGroup.Enabled = bGroup;
      mi_PrintLabels.Enabled = bGroup;
      b_Assign.Enabled = !bGroup;
      b_Disqualify.Enabled = !bGroup;
      b_CallNotes.Enabled = !bGroup;
      b_Checklist.Enabled = !bGroup;
      b_Deny.Enabled = !bGroup;
      b_Documents.Enabled = !bGroup;
      b_Edit.Enabled = !bGroup;
      b_Hire.Enabled = !bGroup;
      b_HireRequest.Enabled = !bGroup;
      b_NotePad.Enabled = !bGroup;
    }
    #endregion

    /// <summary>
    /// Maps every top-level tree node that is a site; nodes of other types are ignored.
    /// </summary>
    private void b_MapAllSites_Click(object sender, EventArgs e)
    {
      Map mapPanel = MainForm.GetMap(mConnMgr);
      foreach (object tn in tv_Vacancies.Nodes)
      {
        SVacancySite site = tn as SVacancySite;
        if (site != null) mapPanel.MapSite(site.Key);
      }
    }
  }
}
