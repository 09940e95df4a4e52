/*
 * Handles the option checkboxes and vacancy selection of the applicant progress form, and filters
 * applicants against the selected vacancy. Option checkboxes pass their new state to
 * SaveDefaultSetting and then either reposition the option panels or rebuild the grid columns.
 * Selecting a node in tv_Vacancies fills the detail labels from the site, post and vacancy above
 * it, lists their requirements, and calls MatchApplicants. MatchApplicants gets the requirements
 * and division from CurrentReqs and keeps applicants that pass the assignment, status and division
 * checks. It then tests requirements through the Match*Reqs methods, which fall back to the
 * alternative-authorization rules in mAltAuths, and ends by calling SetupApplicantList.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using Newtonsoft.Json;
using Syncfusion.Windows.Forms.Tools;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using NodaTime;

namespace HQ.HR
{
    public partial class AppProgress : System.Windows.Forms.Form
    {
        /// <summary>
        /// Each of the five panel toggles re-lays out the option panels first and then saves its
        /// state under eCommon with a number of its own. Numbers 100-106 here and 0-6 for the
        /// column toggles share the eCommon category, so a new toggle needs a number not already
        /// used there.
        /// </summary>
        private void c_ShowLicenses_CheckedChanged(object sender, System.EventArgs e)
        {
            // Setting Checked from code also raises CheckedChanged. Returning while mLoading is
            // set keeps such changes from being saved or triggering a layout pass.
            if (mLoading)
                return;

            PositionOptionPanels();
            SaveDefaultSetting(EOptType.eCommon, 100, c_ShowLicenses.Checked);
        }

        private void c_ShowSkills_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            PositionOptionPanels();
            SaveDefaultSetting(EOptType.eCommon, 102, c_ShowSkills.Checked);
        }

        private void c_ShowAuths_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            PositionOptionPanels();
            SaveDefaultSetting(EOptType.eCommon, 103, c_ShowAuths.Checked);
        }

        private void c_ShowReceivables_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            PositionOptionPanels();
            SaveDefaultSetting(EOptType.eCommon, 106, c_ShowReceivables.Checked);
        }

        private void c_ShowGroups_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            PositionOptionPanels();
            SaveDefaultSetting(EOptType.eCommon, 104, c_ShowGroups.Checked);
        }

        /// <summary>
        /// The column toggles save first and then call BuildColumns, so the grid is rebuilt after
        /// the new state has been stored. Unlike the panel toggles, they do not reposition the
        /// panels.
        /// </summary>
        private void c_ShowAge_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            SaveDefaultSetting(EOptType.eCommon, 0, c_ShowAge.Checked);
            BuildColumns();

        }

        private void c_ShowDOB_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            SaveDefaultSetting(EOptType.eCommon, 1, c_ShowDOB.Checked);
            BuildColumns();
        }

        private void c_ShowDistance_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            SaveDefaultSetting(EOptType.eCommon, 2, c_ShowDistance.Checked);
            BuildColumns();
        }

        private void c_ShowZip_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            SaveDefaultSetting(EOptType.eCommon, 3, c_ShowZip.Checked);
            BuildColumns();
        }

        private void c_AppDate_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            SaveDefaultSetting(EOptType.eCommon, 4, c_ShowAppDate.Checked);
            BuildColumns();
        }

        private void c_ShowLastNote_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            SaveDefaultSetting(EOptType.eCommon, 5, c_ShowLastNote.Checked);
            BuildColumns();
        }
        private void c_ShowAssignedHours_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            SaveDefaultSetting(EOptType.eCommon, 6, c_ShowAssignedHours.Checked);
            BuildColumns();
        }
        /// <summary>
        /// Shared handler for the fringe checkboxes. The setting number is the Index of the
        /// PrimaryKey held in the checkbox Tag, so each fringe type gets its own slot within
        /// eFringe. A Tag that is not a PrimaryKey makes the cast throw.
        /// </summary>
        private void Fringe_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            // The sender is cast directly, so this handler may only be attached to CheckBox
            // controls.
            CheckBox w = (CheckBox)sender;

            SaveDefaultSetting(EOptType.eFringe, ((PrimaryKey)w.Tag).Index, w.Checked);
            BuildColumns();
        }
        /// <summary>
        /// Same pattern as Fringe_CheckedChanged, saving under eLicense. The Auth, Academy, Skill,
        /// Group and Receivable handlers below differ only in the EOptType category they save to.
        /// </summary>
        private void License_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            CheckBox w = (CheckBox)sender;

            SaveDefaultSetting(EOptType.eLicense, ((PrimaryKey)w.Tag).Index, w.Checked);
            BuildColumns();
        }
        private void Auth_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            CheckBox w = (CheckBox)sender;

            SaveDefaultSetting(EOptType.eAuth, ((PrimaryKey)w.Tag).Index, w.Checked);
            BuildColumns();
        }
        private void Academy_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            CheckBox w = (CheckBox)sender;

            SaveDefaultSetting(EOptType.eAcademy, ((PrimaryKey)w.Tag).Index, w.Checked);
            BuildColumns();
        }
        private void Skill_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            CheckBox w = (CheckBox)sender;

            SaveDefaultSetting(EOptType.eSkill, ((PrimaryKey)w.Tag).Index, w.Checked);
            BuildColumns();
        }
        private void Group_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            CheckBox w = (CheckBox)sender;

            SaveDefaultSetting(EOptType.eGroup, ((PrimaryKey)w.Tag).Index, w.Checked);
            BuildColumns();
        }
        private void Receivable_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            CheckBox w = (CheckBox)sender;

            SaveDefaultSetting(EOptType.eReceivable, ((PrimaryKey)w.Tag).Index, w.Checked);
            BuildColumns();
        }

        /// <summary>
        /// Appends one row per requirement to lv_Reqs, with a null key and the requirement name as
        /// text. The first mAltAuths entry with the same owner and owner key sets the row colour:
        /// blue for allow, dark green for compare, red for deny. A requirement with no matching
        /// entry keeps the default colour. A null list adds nothing, and rows are only ever
        /// appended here.
        /// </summary>
        private void AddReqsToList(List<SReq> inReqs)
        {
            if (inReqs == null)
                return;

            foreach (SReq r in inReqs)
            {
                PKListItem i = new PKListItem((PrimaryKey)null, r.mName);
                this.lv_Reqs.Items.Add(i);

                foreach (SAltAuth a in this.mAltAuths)
                {
                    if ((r.mOwner == a.mOwner) && (r.mOwnerKey == a.mOwnerKey))
                    {
                        switch (a.mAction)
                        {
                            case SAltAuth.EAction.eAllow: i.ForeColor = System.Drawing.Color.Blue; break;
                            case SAltAuth.EAction.eCompare: i.ForeColor = System.Drawing.Color.DarkGreen; break;
                            case SAltAuth.EAction.eDeny: i.ForeColor = System.Drawing.Color.Red; break;
                        }
                        // Stops at the first matching rule, so later rules for the same
                        // requirement cannot overwrite its colour.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the detail fields, then resolves the selected node to its vacancy, post and site
        /// by walking Parent links upward. Selecting a vacancy fills all three levels, while
        /// selecting a site fills only the site labels. Requirements are listed site first, then
        /// post, then vacancy.
        /// </summary>
        private void tv_Vacancies_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            ClearFields();

            if (e.Node == null)
                return;

            SVacancySite s = null;
            SVacancyPost p = null;
            SVacancy v = null;

            // A vacancy node's parent must be an SVacancyPost and a post's parent an SVacancySite.
            // Any other parent type makes the cast throw InvalidCastException.
            v = e.Node as SVacancy;
            if (null != v)
                p = (SVacancyPost)v.Parent;
            else
                p = e.Node as SVacancyPost;

            if (null != p)
                s = (SVacancySite)p.Parent;
            else
                s = e.Node as SVacancySite;

            if (null != s)
            {
                this.l_Client.Text = s.mClient;
                this.l_Contract.Text = s.mContract;
                this.l_SiteComments.Text = s.mComment;
                this.l_SitePIN.Text = s.mPIN;

                this.AddReqsToList(s.mReqs);
            }

            if (null != p)
            {
                // The post comment is appended to the site comment in the same label rather than
                // shown on its own.
                this.l_SiteComments.Text += p.mComment;
                this.l_PostLoc.Text = p.mLocation;
                this.l_PostPIN.Text = p.mPIN;
                this.AddReqsToList(p.mReqs);
            }

            if (null != v)
            {
                this.l_VacComments.Text = v.mComments;
                this.l_DOW.Text = Shift.DOWString(v.mDOW);
                // Shows the hours per shift followed by that figure times the day count from
                // Shift.CountDays. With mHours 7.5 and CountDays returning 4, the label reads "7.5
                // (30.0)".
                this.l_Hours.Text = string.Format("{0:F1} ({1:F1})", v.mHours, v.mHours * Shift.CountDays(v.mDOW));
                this.l_ShiftComments.Text = v.mShiftComment;
                this.l_ShiftUniform.Text = v.mUniform;
                this.l_StartDate.Text = v.mStartDate.ToShortDateString();
                // The time span is added to today's date only so it can be formatted. A span of
                // 6.5 hours shows as 06:30, and a span of a day or more shows only its clock part.
                this.l_Start.Text = (DateTime.Today + v.mStartTime).ToString("HH:mm");
                // A null end date shows "n/a", and the cast runs only after that null check.
                this.l_EndDate.Text = v.mEndDate == null ? "n/a" : ((DateTime)v.mEndDate).ToShortDateString();
                this.l_End.Text = (DateTime.Today + v.mEndTime).ToString("HH:mm");

                this.AddReqsToList(v.mReqs);
            }

            // Runs after the labels are filled. When e.Node is null the method has already
            // returned, and the applicant list is left as it was.
            MatchApplicants();
        }

        /// <summary>
        /// Same upward resolution as tv_Vacancies_AfterSelect, returned through ref parameters. All
        /// three outputs are overwritten, so values passed in are ignored. A site node yields only
        /// outSite, and a node of any other type yields three nulls.
        /// </summary>
        private void GetNodes(System.Windows.Forms.TreeNode inNode, ref SVacancySite outSite, ref SVacancyPost outPost, ref SVacancy outShift)
        {
            outSite = null;
            outPost = null;
            outShift = inNode as SVacancy;
            if (null != outShift)
                outPost = (SVacancyPost)outShift.Parent;
            else
                outPost = inNode as SVacancyPost;

            if (null != outPost)
                outSite = (SVacancySite)outPost.Parent;
            else
                outSite = inNode as SVacancySite;
        }

        /// <summary>
        /// Returns null only when no node is selected, which MatchReqs treats as having no
        /// requirements. Otherwise it returns a new list, possibly empty, holding vacancy, post and
        /// site requirements in that order. The division comes from the most specific level
        /// present, so a vacancy's mDivison wins over those of its post and site. outVac stays null
        /// when a post or site is selected.
        /// </summary>
        private List<SReq> CurrentReqs(out PrimaryKey outDivision, out SVacancy outVac)
        {
            outDivision = null;
            outVac = null;

            SVacancySite s = null;
            SVacancyPost p = null;
            SVacancy v = null;

            System.Windows.Forms.TreeNode n = this.tv_Vacancies.SelectedNode;

            if (n == null)
                return null;


            this.GetNodes(n, ref s, ref p, ref v);

            List<SReq> reqs = new List<SReq>();

            if (null != v)
            {
                if (v.mReqs != null)
                    reqs.AddRange(v.mReqs);
            }

            if (null != p)
            {
                if (p.mReqs != null)
                    reqs.AddRange(p.mReqs);
            }

            if (null != s)
            {
                if (s.mReqs != null)
                    reqs.AddRange(s.mReqs);
            }

            if (null != v)
                outDivision = v.mDivison;
            else if (null != p)
                outDivision = p.mDivison;
            else if (null != s)
                outDivision = s.mDivison;

            outVac = v;
            return reqs;
        }

        /// <summary>
        /// Turns one alternative-authorization rule into a verdict for one applicant. Only eAllow
        /// or eDeny is ever returned, which lets the Match*Reqs callers return on the first
        /// matching rule. Allow and deny rules apply unconditionally. Compare rules, and any other
        /// action, allow only if every comparison in mComps passes; an empty or null list counts as
        /// allow.
        /// </summary>
        private SAltAuth.EAction PerformAltAuthMatch(SReq r, SApplicant app, SAltAuth alt)
        {
            SAltAuth.EAction ret;

            switch (alt.mAction)
            {
                case SAltAuth.EAction.eAllow:
                    return SAltAuth.EAction.eAllow;

                case SAltAuth.EAction.eDeny:
                    return SAltAuth.EAction.eDeny;

                case SAltAuth.EAction.eCompare:
                default:
                    if (alt.mComps == null || alt.mComps.Count == 0)
                        return SAltAuth.EAction.eAllow;

                    ret = SAltAuth.EAction.eAllow;

                    // Stops at the first failing comparison. A comparison whose owner is none of
                    // the five handled types leaves ret unchanged and so passes. One whose runtime
                    // type does not fit its owner becomes null through the as cast, which each
                    // Do*Comp method reports as a failure.
                    foreach (SAltAuthComp con in alt.mComps)
                    {
                        switch (con.mOwner)
                        {
                            case PrimaryKey.EOwner.eLicenseType:
                                if (!DoLicenseComp(app, con as SAltAuthComp_License))
                                    ret = SAltAuth.EAction.eDeny;
                                break;

                            case PrimaryKey.EOwner.eSkillType:
                                if (!DoSkillComp(app, con as SAltAuthComp_Skill))
                                    ret = SAltAuth.EAction.eDeny;

                                break;

                            case PrimaryKey.EOwner.eAuthorization:
                                if (!DoAuthComp(app, con as SAltAuthComp_Auth))
                                    ret = SAltAuth.EAction.eDeny;

                                break;

                            case PrimaryKey.EOwner.eFringe:
                                if (!DoFringeComp(app, con as SAltAuthComp_Fringe))
                                    ret = SAltAuth.EAction.eDeny;

                                break;

                            case PrimaryKey.EOwner.eClassType:
                                if (!DoClassComp(app, con as SAltAuthComp_Class))
                                    ret = SAltAuth.EAction.eDeny;

                                break;
                        }

                        if (ret == SAltAuth.EAction.eDeny)
                            break;
                    }

                    return ret;
            }
        }
        /// <summary>
        /// Looks at the applicant's fringes of the comparison's fringe type. The bool and date
        /// tests return on the first fringe of that type, so later fringes of the same type are not
        /// examined. Date tests compare with the current moment, except eDateAllowIfEqual, which
        /// compares calendar dates. A value of 09:00 today passes eDateAllowIfBefore only after
        /// 09:00, but passes eDateAllowIfEqual all day. A null comparison or a null fringe list
        /// gives false.
        /// </summary>
        private bool DoFringeComp(SApplicant app, SAltAuthComp_Fringe comp)
        {
            if (comp == null || app.mFringes == null)
                return false;

            foreach (EmpFringe f in app.mFringes)
            {
                if (comp.mOwnerKey == f.FringeTypeKey)
                {
                    switch (comp.mTestCode)
                    {
                        case SAltAuthComp_Fringe.ETest.eTextAllowIfMinLength:
                        case SAltAuthComp_Fringe.ETest.eTextAllowIfMaxLength:
                        case SAltAuthComp_Fringe.ETest.eEnumAllowIfEqualTo:
                        case SAltAuthComp_Fringe.ETest.eEnumAllowIfNotEqualTo:
                        case SAltAuthComp_Fringe.ETest.eNumAllowIfLessThan:
                        case SAltAuthComp_Fringe.ETest.eNumAllowIfLessThanOrEqual:
                        case SAltAuthComp_Fringe.ETest.eNumAllowIfEqual:
                        case SAltAuthComp_Fringe.ETest.eNumAllowIfGreaterThan:
                        case SAltAuthComp_Fringe.ETest.eNumAllowIfGreaterThanOrEqual:
                        case SAltAuthComp_Fringe.ETest.eNumAllowIfNotEqual:
                        case SAltAuthComp_Fringe.ETest.eDocAllowIfExists:
                            break;

                        case SAltAuthComp_Fringe.ETest.eBoolAllowIfTrue:
                            return f.Value_Bool == true;
                        case SAltAuthComp_Fringe.ETest.eBoolAllowIfFalse:
                            return f.Value_Bool == false;

                        case SAltAuthComp_Fringe.ETest.eDateAllowIfBefore:
                            return f.Value_DateTime < DateTime.Now ? true : false;
                        case SAltAuthComp_Fringe.ETest.eDateAllowIfBeforeOrEqual:
                            return f.Value_DateTime <= DateTime.Now ? true : false;
                        case SAltAuthComp_Fringe.ETest.eDateAllowIfEqual:
                            return f.Value_DateTime.Date == DateTime.Today ? true : false;
                        case SAltAuthComp_Fringe.ETest.eDateAllowIfAfter:
                            return f.Value_DateTime > DateTime.Now ? true : false;
                        case SAltAuthComp_Fringe.ETest.eDateAllowIfAfterOrEqual:
                            return f.Value_DateTime >= DateTime.Now ? true : false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Scans every authorization of the comparison's type and raises one flag per permission
        /// seen, so the flags are not exclusive. An applicant with one granted and one denied
        /// record of the same type passes both eAllowIfGranted and eAllowIfDenied. eAllowIfExists
        /// passes for any record of the type, whatever its permission. A null comparison, a null
        /// authorization list or an unhandled test code gives false.
        /// </summary>
        private bool DoAuthComp(SApplicant app, SAltAuthComp_Auth comp)
        {
            if (comp == null || app.mAuths == null)
                return false;

            bool deny = false;
            bool granted = false;
            bool suspend = false;
            bool expired = false;
            bool exists = false;

            foreach (SAuth a in app.mAuths)
            {
                if (comp.mOwnerKey == a.mAuthTypeKey)
                {
                    exists = true;

                    if (a.mPerm == Authorizations.EPermission.eDenied)
                    {
                        deny = true;
                    }
                    else if (a.mPerm == Authorizations.EPermission.eExpired)
                    {
                        expired = true;
                    }
                    else if (a.mPerm == Authorizations.EPermission.eGranted)
                    {
                        granted = true;
                    }
                    else if (a.mPerm == Authorizations.EPermission.eSuspended)
                    {
                        suspend = true;
                    }
                }
            }

            switch (comp.mTestCode)
            {
                case SAltAuthComp_Auth.ETest.eAllowIfDenied:
                    return deny;

                case SAltAuthComp_Auth.ETest.eAllowIfExists:
                    return exists;

                case SAltAuthComp_Auth.ETest.eAllowIfGranted:
                    return granted;

                case SAltAuthComp_Auth.ETest.eAllowIfSuspended:
                    return suspend;

                case SAltAuthComp_Auth.ETest.eAllowIfExpired:
                    return expired;
            }

            return false;
        }

        /// <summary>
        /// A license counts as expired when its expiry date is before today, so one expiring today
        /// is still current. valid needs a single license of the type that is both marked valid and
        /// not expired. Two licenses, one marked valid but expired and one current but not marked
        /// valid, give expired true and valid false. A null license list still reaches the switch,
        /// where every test reports false.
        /// </summary>
        private bool DoLicenseComp(SApplicant app, SAltAuthComp_License comp)
        {
            if (comp == null || app == null)
                return false;

            bool valid = false;
            bool expired = false;
            bool exists = false;

            if (app.mLicenses != null)
            {
                foreach (SLicense l in app.mLicenses)
                {
                    if (comp.mOwnerKey == l.mLicTypeKey)
                    {
                        exists = true;
                        bool exp = false;

                        if (l.mExp.HasValue && l.mExp.Value < DateTime.Today)
                        {
                            expired = true;
                            exp = true;
                        }

                        if (l.mValid == true && exp == false)
                        {
                            valid = true;
                        }
                    }
                }
            }

            switch (comp.mTestCode)
            {
                case SAltAuthComp_License.ETest.eAllowIfExists:
                    return exists;

                case SAltAuthComp_License.ETest.eAllowIfExpired:
                    return expired;

                case SAltAuthComp_License.ETest.eAllowIfValid:
                    return valid;

            }

            return false;
        }

        /// <summary>
        /// Applies the same rules as DoLicenseComp to skills, except that a null skill list returns
        /// false at once.
        /// </summary>
        private bool DoSkillComp(SApplicant app, SAltAuthComp_Skill comp)
        {
            if (comp == null || app.mSkills == null)
                return false;

            bool valid = false;
            bool expired = false;
            bool exists = false;

            foreach (SSkill s in app.mSkills)
            {
                if (comp.mOwnerKey == s.mSkillTypeKey)
                {
                    exists = true;
                    bool exp = false;

                    if (s.mExp.HasValue && s.mExp.Value < DateTime.Today)
                    {
                        expired = true;
                        exp = true;
                    }

                    if (s.mValid == true && exp == false)
                    {
                        valid = true;
                    }
                }
            }

            switch (comp.mTestCode)
            {
                case SAltAuthComp_Skill.ETest.eAllowIfExists:
                    return exists;

                case SAltAuthComp_Skill.ETest.eAllowIfExpired:
                    return expired;

                case SAltAuthComp_Skill.ETest.eAllowIfValid:
                    return valid;

            }

            return false;
        }

        /// <summary>
        /// Records which results the applicant has for classes of the comparison's type, and
        /// ignores any other status. The flags are not exclusive, so an applicant who failed a
        /// class once and later passed it satisfies both eAllowIfFailed and eAllowIfPassed. A class
        /// type with no records fails every test.
        /// </summary>
        private bool DoClassComp(SApplicant app, SAltAuthComp_Class comp)
        {
            if (comp == null)
                return false;

            if (app.mClasses == null)
                return false;

            bool passed = false;
            bool failed = false;
            bool dropped = false;

            foreach (SClass c in app.mClasses)
            {
                if (comp.mOwnerKey == c.mClassTypeKey)
                {
                    if (c.mStatus == HQ.School.School.EStudentStatus.ePassed)
                        passed = true;

                    else if (c.mStatus == HQ.School.School.EStudentStatus.eFailed)
                        failed = true;

                    else if (c.mStatus == HQ.School.School.EStudentStatus.eDropped)
                        dropped = true;
                }
            }

            switch (comp.mTestCode)
            {
                case SAltAuthComp_Class.ETest.eAllowIfPassed:
                    return passed;

                case SAltAuthComp_Class.ETest.eAllowIfFailed:
                    return failed;

                case SAltAuthComp_Class.ETest.eAllowIfDropped:
                    return dropped;

            }

            return false;
        }

        /// <summary>
        /// Rebuilds mMatchedApplicants from mApplicants, which must be non-null. The list object is
        /// created once and then cleared and reused, so any holder of a reference sees the new
        /// contents. Applicants are dropped when inactive with c_ShowDenied unchecked, or expired
        /// with c_ShowExpired unchecked. Remaining applicants must share a division with the
        /// vacancy or with an override. They then must pass MatchReqs, unless c_IgnoreReqs is
        /// checked.
        /// </summary>
        private void MatchApplicants()
        {
            if (this.mMatchedApplicants == null)
                this.mMatchedApplicants = new List<SApplicant>(this.mApplicants.Count);
            else
                this.mMatchedApplicants.Clear();

            this.mConnMgr.GetAllDivisionsForCurrentUser();

            PrimaryKey vacDiv;
            SVacancy vac;

            // With nothing selected, reqs, vacDiv and vac are all null, and MatchReqs then lets
            // every applicant through.
            List<SReq> reqs = CurrentReqs(out vacDiv, out vac);

            bool checkReqs = !c_IgnoreReqs.Checked;

            foreach (SApplicant app in this.mApplicants)
            {
                bool divMatch = false;
                bool isAssigned = false;

                if (app.mAssigns != null)
                {
                    foreach (SVacancyAssign a in app.mAssigns)
                    {
                        // An applicant with a non-disqualified assignment to the selected vacancy
                        // is always kept. It skips the status filters, the division checks and the
                        // requirement checks. A disqualified assignment counts as no assignment.
                        if (a.Vacancy == vac && a.IsDisqualified == false)
                        {
                            divMatch = true;
                            isAssigned = true;
                            break;
                        }
                    }
                }

                if (!divMatch && this.c_ShowDenied.Checked == false && app.mStatus == Employee.EStatus.eInactive)
                    continue;

                if (!divMatch && this.c_ShowExpired.Checked == false && app.mStatus == Employee.EStatus.eExpired)
                    continue;

                if (!divMatch)
                {
                    // The applicant matches when the vacancy's division is their primary division
                    // or appears in their mDivs list.
                    if (app.mDivision == vacDiv)
                    {
                        divMatch = true;
                    }

                    if (!divMatch && app.mDivs != null)
                    {
                        foreach (PrimaryKey d in app.mDivs)
                        {
                            if (d == vacDiv)
                            {
                                divMatch = true;
                                break;
                            }
                        }
                    }

                    // With a division override, an applicant whose primary division or any listed
                    // division is among mDivOverrides also matches, even if the vacancy belongs to
                    // another division.
                    if (!divMatch && this.HasDivisionOverride)
                    {
                        foreach (PrimaryKey d in this.mDivOverrides)
                        {
                            if (d == app.mDivision)
                            {
                                divMatch = true;
                                break;
                            }

                            if (app.mDivs != null)
                            {
                                foreach (PrimaryKey x in app.mDivs)
                                {
                                    if (d == x)
                                    {
                                        divMatch = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (divMatch)
                {
                    // isAssigned is true only when divMatch is, so assigned applicants always
                    // reach this line and bypass the requirement check.
                    if ((isAssigned == true || checkReqs == false) || MatchReqs(reqs, app))
                    {
                        this.mMatchedApplicants.Add(app);
                    }
                }
            }

            // Called on every run, including when no applicant matched.
            this.SetupApplicantList();
        }

        /// <summary>
        /// An applicant meets a license requirement directly through MatchLicenses. Otherwise the
        /// first mAltAuths rule for that license type decides, because PerformAltAuthMatch returns
        /// only allow or deny. With no such rule, the requirement fails.
        /// </summary>
        private bool MatchLicenseReqs(SReq r, SApplicant app)
        {
            if (this.MatchLicenses(app, r.mOwnerKey))
                return true;

            foreach (SAltAuth a in this.mAltAuths)
            {
                if (PrimaryKey.EOwner.eLicenseType == a.mOwner && r.mOwnerKey == a.mOwnerKey)
                {
                    switch (this.PerformAltAuthMatch(r, app, a))
                    {
                        case SAltAuth.EAction.eAllow:
                            return true;

                        case SAltAuth.EAction.eDeny:
                            return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Passes if any one license of the type is marked valid and has no expiry before today.
        /// For example, an expired license plus a renewed current one of the same type passes.
        /// </summary>
        private bool MatchLicenses(SApplicant app, PrimaryKey inKey)
        {
            if (app.mLicenses == null)
                return false;

            foreach (SLicense l in app.mLicenses)
            {
                if (inKey == l.mLicTypeKey)
                {
                    bool valid = true;

                    if (l.mValid == false)
                        valid = false;

                    if (l.mExp.HasValue && l.mExp.Value < DateTime.Today)
                        valid = false;

                    if (valid)
                        return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Same fallback order as MatchLicenseReqs, using the skill rules in mAltAuths.
        /// </summary>
        private bool MatchSkillReqs(SReq r, SApplicant app)
        {
            if (this.MatchSkills(app, r.mOwnerKey))
                return true;

            foreach (SAltAuth a in this.mAltAuths)
            {
                if (PrimaryKey.EOwner.eSkillType == a.mOwner && r.mOwnerKey == a.mOwnerKey)
                {
                    switch (this.PerformAltAuthMatch(r, app, a))
                    {
                        case SAltAuth.EAction.eAllow:
                            return true;

                        case SAltAuth.EAction.eDeny:
                            return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Every skill record of the type must be valid and unexpired, so an expired record
        /// alongside a current one of the same type fails. Having no record of the type also fails.
        /// </summary>
        private bool MatchSkills(SApplicant app, PrimaryKey inKey)
        {
            if (app.mSkills == null)
                return false;

            bool ret = true;
            bool found = false;

            foreach (SSkill s in app.mSkills)
            {
                if (inKey == s.mSkillTypeKey)
                {
                    found = true;
                    if (s.mValid == false)
                        ret = false;

                    if (s.mExp.HasValue && s.mExp.Value < DateTime.Today)
                        ret = false;
                }
            }

            if (found == false)
                ret = false;

            return ret;
        }

        /// <summary>
        /// Same fallback order as MatchLicenseReqs, using the authorization rules in mAltAuths.
        /// </summary>
        private bool MatchAuthReqs(SReq r, SApplicant app)
        {
            if (this.MatchAuths(app, r.mOwnerKey))
                return true;

            foreach (SAltAuth a in this.mAltAuths)
            {
                if (PrimaryKey.EOwner.eAuthorization == a.mOwner && r.mOwnerKey == a.mOwnerKey)
                {
                    switch (this.PerformAltAuthMatch(r, app, a))
                    {
                        case SAltAuth.EAction.eAllow:
                            return true;

                        case SAltAuth.EAction.eDeny:
                            return false;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Passes when at least one authorization of the type exists and none of them is denied.
        /// Expired and suspended records are not treated as denied here, so an applicant whose only
        /// record is suspended passes.
        /// </summary>
        private bool MatchAuths(SApplicant app, PrimaryKey inKey)
        {
            if (app.mAuths == null)
                return false;

            bool ret = true;
            bool found = false;

            foreach (SAuth a in app.mAuths)
            {
                if (inKey == a.mAuthTypeKey)
                {
                    found = true;
                    if (a.mPerm == Authorizations.EPermission.eDenied)
                        ret = false;
                }
            }

            if (found == false)
                ret = false;

            return ret;
        }

        /// <summary>
        /// Every requirement must pass, and evaluation continues past a failure, so all the checks
        /// run. A met license requirement with an unmet skill requirement gives false. Requirements
        /// owned by anything other than a license, skill or authorization type are ignored, and a
        /// null or empty list passes.
        /// </summary>
        private bool MatchReqs(List<SReq> inReqs, SApplicant app)
        {
            if (inReqs == null)
                return true;

            bool ret = true;

            foreach (SReq r in inReqs)
            {
                switch (r.mOwner)
                {
                    case PrimaryKey.EOwner.eLicenseType:
                        if (this.MatchLicenseReqs(r, app) == false)
                            ret = false;
                        break;

                    case PrimaryKey.EOwner.eSkillType:
                        if (this.MatchSkillReqs(r, app) == false)
                            ret = false;
                        break;

                    case PrimaryKey.EOwner.eAuthorization:
                        if (this.MatchAuthReqs(r, app) == false)
                            ret = false;
                        break;
                }
            }

            return ret;
        }
    }
}
