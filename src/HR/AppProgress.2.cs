/*
 * Loads the data for the applicant-progress form and turns it into option checkboxes, a vacancy
 * tree and applicant records. Option panels get one auto-sized checkbox per non-deprecated license
 * type, skill type, class type or fringe, stacked under their "show" checkbox, and each panel's
 * final height is copied into its Tag. LoadVacancies reads vacancies with their site, post,
 * contract and client, keeps those in the selected division that the current user may view, and
 * builds a site → post → vacancy tree, then attaches site addresses and requirements.
 * LoadApplicants reads applicants by status and attaches their fringes, vacancy assignments,
 * licenses, skills, authorizations, classes, groups, receivables, addresses and alternate
 * divisions before calling MatchApplicants. LoadPerms and LoadVacancyAssigns fill mPerms and
 * mVacancyAssigns, which LoadVacancies and LoadApplicants loop over. BuildColumns turns the
 * checked options into list-view columns and picks a sorter.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using HQ.Scheduling;

namespace HQ.HR
{
    public partial class AppProgress : Form
    {

        #region Local

        /// <summary>
        /// Reads the license types that are not deprecated, ordered by description, and adds one
        /// checkbox per row to p_Licenses. The column starts at x 10, 5 pixels below
        /// c_ShowLicenses. Each box's Tag is the row's PrimaryKey, which BuildColumns later uses as
        /// the column key. For example, with c_ShowLicenses at Y 4 and 17 pixels high, the first
        /// box sits at Y 26, and a 17-pixel box moves the next one to Y 45.
        /// </summary>
        private void LoadLicenses()
        {
            string Sql = "SELECT PK_Index, Descr, BadgeCode FROM licensetypes WHERE Deprecated=@Deprecated ORDER BY Descr";

            Query Q = new Query(mConnMgr, Sql, "licensetypes", false);
            // Passing false keeps only rows whose Deprecated flag is off.
            Q.AddInputParameter("@Deprecated", false);

            DataTable DT = Q.Run();
            Q.Close();

            int Left = 10;
            int Top = c_ShowLicenses.Location.Y + c_ShowLicenses.Height + 5;

            foreach (DataRow DR in DT.Rows)
            {
                CheckBox C = new CheckBox();

                C.Text = DR["Descr"] as string;
                C.Tag = new PrimaryKey(DR);
                C.Location = new Point(Left, Top);
                C.AutoSize = true;
                // With mnemonics off, an ampersand in a description is shown as is rather than as
                // an access-key marker.
                C.UseMnemonic = false;

                C.CheckedChanged += License_CheckedChanged;

                p_Licenses.Controls.Add(C);

                // Each box moves Top down by its own height plus a 2-pixel gap, so boxes never
                // overlap whatever their height.
                Top += C.Height + 2;
            }

            // The panel ends 2 pixels below the last box. With no rows it is only tall enough to
            // hold the area above the first box slot.
            p_Licenses.Height = Top + 2;

            // Keeps a copy of the full panel height in its Tag.
            p_Licenses.Tag = p_Licenses.Height;
        }

        /// <summary>
        /// Same layout as LoadLicenses, for skill types in p_Skills below c_ShowSkills. Each box is
        /// wired to Skill_CheckedChanged and tagged with the skill type key.
        /// </summary>
        private void LoadSkills()
        {
            string Sql = "SELECT PK_Index, Descr, BadgeCode FROM skilltypes WHERE Deprecated=@Deprecated ORDER BY Descr";

            Query Q = new Query(mConnMgr, Sql, "skilltypes", false);
            Q.AddInputParameter("@Deprecated", false);

            DataTable DT = Q.Run();
            Q.Close();

            int Left = 10;
            int Top = c_ShowSkills.Location.Y + c_ShowSkills.Height + 5;

            foreach (DataRow DR in DT.Rows)
            {
                CheckBox C = new CheckBox();

                C.Text = DR["Descr"] as string;
                C.Tag = new PrimaryKey(DR);
                C.Location = new Point(Left, Top);
                C.AutoSize = true;
                C.UseMnemonic = false;

                C.CheckedChanged += Skill_CheckedChanged;

                p_Skills.Controls.Add(C);

                Top += C.Height + 2;
            }

            p_Skills.Height = Top + 2;

            p_Skills.Tag = p_Skills.Height;
        }

        /// <summary>
        /// Same layout for class types in p_Academy below c_ShowAcademy. The label comes from the
        /// Name column, not Descr.
        /// </summary>
        private void LoadClasses()
        {
            string Sql = "SELECT PK_Index, Name FROM aca_classtypes WHERE Deprecated=@Deprecated ORDER BY Name";

            Query Q = new Query(mConnMgr, Sql, "aca_classtypes", false);
            Q.AddInputParameter("@Deprecated", false);

            DataTable DT = Q.Run();
            Q.Close();

            int Left = 10;
            int Top = c_ShowAcademy.Location.Y + c_ShowAcademy.Height + 5;

            foreach (DataRow DR in DT.Rows)
            {
                CheckBox C = new CheckBox();

                C.Text = DR["Name"] as string;
                C.Tag = new PrimaryKey(DR);
                C.Location = new Point(Left, Top);
                C.AutoSize = true;
                C.UseMnemonic = false;

                C.CheckedChanged += Academy_CheckedChanged;

                p_Academy.Controls.Add(C);

                Top += C.Height + 2;
            }

            p_Academy.Height = Top + 2;

            p_Academy.Tag = p_Academy.Height;
        }

        /// <summary>
        /// Loads the applicant-system fringes for the employee owner with no specific owner key and
        /// keeps them in mFringe. Checkboxes are laid out recursively, and one Y counter is shared
        /// across all levels so nested fringes keep stacking downward.
        /// </summary>
        private void LoadFringe()
        {
            mFringe = EmpFringe.LoadFringes(mConnMgr, PrimaryKey.EOwner.eEmployee, null, EmpFringe.EFringeSystem.eApplicant);

            int Y = c_ShowFringe.Location.Y + c_ShowFringe.Height + 5;

            foreach (EmpFringe F in mFringe)
            {
                CreateFringeCheckBox(F, 10, ref Y);
            }

            p_Fringe.Height = Y + 2;

            p_Fringe.Tag = p_Fringe.Height;
        }

        /// <summary>
        /// Adds one fringe checkbox, tagged with the fringe type key, and advances y by its height
        /// plus 2. For a fringe group it then adds each element 10 pixels further right. For
        /// example, a group at x 10 puts its members at x 20 and any nested group's members at x
        /// 30. Because y is passed by ref, a group's children take the rows directly under it, and
        /// the next sibling comes after the last child.
        /// </summary>
        private void CreateFringeCheckBox(EmpFringe inFringe, int x, ref int y)
        {
            CheckBox C = new CheckBox();

            C.Text = inFringe.Name;
            C.Tag = inFringe.FringeTypeKey;
            C.Location = new Point(x, y);
            C.AutoSize = true;
            C.UseMnemonic = false;

            C.CheckedChanged += Fringe_CheckedChanged;

            p_Fringe.Controls.Add(C);

            y += C.Height + 2;

            if (inFringe.Type == EmpFringe.EFringeTypes.eFringeGroup)
            {
                foreach (EmpFringe F in inFringe.Elements)
                {
                    CreateFringeCheckBox(F, x + 10, ref y);
                }
            }
        }

        /// <summary>
        /// Keeps the current user's view permissions in mPerms. LoadVacancies loops over them to
        /// decide which vacancies to show.
        /// </summary>
        private void LoadPerms()
        {
            mPerms = Permission.LoadPermsForCurrentUser(mConnMgr, Permission.EPermissions.eView);
        }

        /// <summary>
        /// Reuses the existing list (creating it only the first time) and clears it, so a reload
        /// does not add the same assignments twice. Every row in hrvacancies is read, with no
        /// filter.
        /// </summary>
        private void LoadVacancyAssigns()
        {
            mVacancyAssigns ??= new List<SVacancyAssign>();
            mVacancyAssigns.Clear();

            string Sql = "SELECT PK_Index, FK_SchVacancies, FK_Employees, HireReqs, Disqualify FROM hrvacancies";

            Query Q = new Query(mConnMgr, Sql, "hrvacancies", false);

            DataTable DT = Q.Run();
            Q.Close();

            foreach (DataRow DR in DT.Rows)
            {
                SVacancyAssign Assign = new SVacancyAssign();

                Assign.Key = new PrimaryKey(DR);
                Assign.EmployeeKey = new PrimaryKey(DR, "FK_Employees");
                Assign.VacancyKey = new PrimaryKey(DR, "FK_SchVacancies");
                // The direct cast needs HireReqs to hold a non-null 32-bit integer, otherwise an
                // InvalidCastException is thrown.
                Assign.HireRequests = (int)DR["HireReqs"];
                // A missing Disqualify value is read as not disqualified.
                Assign.IsDisqualified = Query.ExtractBool(DR, "Disqualify", false);

                mVacancyAssigns.Add(Assign);
            }
        }

        /// <summary>
        /// Rebuilds tv_Vacancies from every vacancy the user may see. Top-level nodes are sites,
        /// their children posts, and below those the vacancies themselves. Each vacancy also
        /// collects its matching entries from mVacancyAssigns.
        /// </summary>
        private void LoadVacancies()
        {
            // Clearing first makes a repeat call rebuild the tree instead of appending to it.
            tv_Vacancies.Nodes.Clear();

            // LEFT JOINs keep a vacancy even when part of its assignment → shift → post → site →
            // contract → client chain is missing. The joined columns are then null.
            string Sql =
       "SELECT sch_vacancies.*,"
     + "sch_assignments.PK_Index AS AssignmentKey, sch_assignments.Name AS AssignmentName,"
     + "sch_shifts.PK_Index AS ShiftKey, sch_shifts.Name AS ShiftName, sch_shifts.Comment AS ShiftComments,"
     + "sch_shifts.StartTime, sch_shifts.EndTime, sch_shifts.Uniform,"
     + "posts.PK_Index AS PostKey, posts.Name AS PostName, posts.PIN AS PostPIN, posts.Comments AS PostComments,"
     + "posts.Location,"
     + "sites.PK_Index AS SiteKey, sites.Name AS SiteName, sites.PIN AS SitePIN, sites.Comments AS SiteComments,"
     + " sites.FK_Divisions AS SiteDiv,"
     + "contracts.PK_Index AS ContractKey, contracts.Name AS ContractName, contracts.FK_Divisions AS ContractDiv,"
     + "clients.PK_Index AS ClientKey, clients.Name AS ClientName, clients.FK_Divisions AS ClientDiv "
     + "FROM sch_vacancies "
     + "LEFT JOIN sch_assignments ON sch_vacancies.FK_Assignments=sch_assignments.PK_Index "
     + "LEFT JOIN sch_shifts ON sch_assignments.FK_Shifts=sch_shifts.PK_Index "
     + "LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index "
     + "LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index "
     + "LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index "
     + "LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index";


            Query Q = new Query(mConnMgr, Sql, "sch_vacancies", false);
            DataTable DT = Q.Run();
            Q.Close();

            foreach (DataRow DR in DT.Rows)
            {
                SVacancy Vac = new SVacancy(DR);
                SVacancySite VSite = null;
                SVacancyPost VPost = null;

                PrimaryKey dk = null;

                // The division is taken from the site, else the contract, else the client. For
                // example, a site with no division under a contract in division 3 gives dk from
                // ContractDiv.
                if (!DR.IsNull("SiteDiv"))
                {
                    dk = new PrimaryKey(DR, "SiteDiv");
                }
                else if (!DR.IsNull("ContractDiv"))
                {
                    dk = new PrimaryKey(DR, "ContractDiv");
                }
                else
                {
                    dk = new PrimaryKey(DR, "ClientDiv");
                }

                Vac.mDivison = dk;

                // When a division is selected, vacancies of any other division are skipped before
                // the permission check.
                if (mDivision != null && mDivision != Vac.mDivison)
                {
                    continue;
                }

                // A vacancy is shown if any permission with the view bit grants it. The checks run
                // in this order: all divisions, then matching post, site, contract, client, and
                // finally matching division. Permissions without the view bit are ignored.
                bool ok = false;

                foreach (Permission P in mPerms)
                {
                    if ((P.Perms & Permission.EPermissions.eView) == Permission.EPermissions.eNone)
                    {
                        continue;
                    }

                    if (P.AllDivisions)
                    {
                        ok = true;
                        break;
                    }

                    if ((P.Post != null) && (P.Post == Vac.mPostKey))
                    {
                        ok = true;
                        break;
                    }

                    if ((P.Site != null) && (P.Site == Vac.mSiteKey))
                    {
                        ok = true;
                        break;
                    }

                    if ((P.Contract != null) && (P.Contract == (long)DR["ContractKey"]))
                    {
                        ok = true;
                        break;
                    }

                    if ((P.Client != null) && (P.Client == (long)DR["ClientKey"]))
                    {
                        ok = true;
                        break;
                    }

                    if (P.Division == dk)
                    {
                        ok = true;
                        break;
                    }
                }

                if (!ok)
                {
                    continue;
                }

                // Looks for an existing site node with the vacancy's site key and, inside it, a
                // post node with its post key. This way vacancies that share a site and post end
                // up under one branch.
                foreach (SVacancySite Site in tv_Vacancies.Nodes)
                {
                    if (Vac.mSiteKey == Site.Key)
                    {
                        VSite = Site;

                        foreach (SVacancyPost Post in Site.Nodes)
                        {
                            if (Vac.mPostKey == Post.Key)
                            {
                                VPost = Post;
                                break;
                            }
                        }

                        break;
                    }
                }

                // The first vacancy of a new site creates the site node from the current row,
                // stamps it with the division and expands it.
                if (VSite == null)
                {
                    VSite = new SVacancySite(DR);
                    VSite.mDivison = dk;
                    tv_Vacancies.Nodes.Add(VSite);
                    VSite.Expand();
                }

                // A post node is created only under the site found or just made, so the same post
                // key can appear under two different sites.
                if (VPost == null)
                {
                    VPost = new SVacancyPost(DR);
                    VPost.mDivison = dk;
                    VSite.Nodes.Add(VPost);
                    VPost.Expand();
                }

                VPost.Nodes.Add(Vac);

                // Attaches every assignment whose vacancy key equals this vacancy's key. An
                // assignment can therefore appear on only the vacancy with its key.
                foreach (SVacancyAssign Assign in mVacancyAssigns)
                {
                    if (Assign.VacancyKey != Vac.Key)
                    {
                        continue;
                    }

                    Vac.Add(Assign);
                }
            }

            // Expands the whole tree and scrolls to the first site, if there is one.
            tv_Vacancies.ExpandAll();

            if (tv_Vacancies.Nodes.Count > 0)
            {
                tv_Vacancies.Nodes[0].EnsureVisible();
            }

            // Site addresses and requirements are loaded last because both walk the finished tree.
            LoadVacAddrs();

            LoadRequirements();
        }

        /// <summary>
        /// Attaches staffing requirements that apply at contract, site, post or shift level to the
        /// matching tree nodes. With an empty tree it returns at once, so no query with empty key
        /// lists is built.
        /// </summary>
        private void LoadRequirements()
        {
            if (tv_Vacancies.Nodes.Count == 0)
            {
                return;
            }

            // Each string becomes a parenthesized SQL list with one entry per vacancy. Keys repeat
            // when several vacancies share a site or post. For example, two vacancies at site 7,
            // post 12, on shifts 40 and 41 give "(7, 7)", "(12, 12)" and "(40, 41)".
            string ContractKey = "(";
            string SiteKey = "(";
            string PostKey = "(";
            string ShiftKey = "(";
            string Comma = "";
            bool First = true;


            foreach (SVacancySite S in tv_Vacancies.Nodes)
            {
                foreach (SVacancyPost P in S.Nodes)
                {
                    foreach (SVacancy V in P.Nodes)
                    {
                        ContractKey += Comma + S.mContractKey.Index.ToString();
                        SiteKey += Comma + S.Key.Index.ToString();
                        PostKey += Comma + P.Key.Index.ToString();
                        ShiftKey += Comma + V.mShiftKey.Index.ToString();
                        // The separator is switched on after the first entry, so the list has no
                        // leading comma.
                        if (First)
                        {
                            First = false;
                            Comma = ", ";
                        }
                    }
                }
            }

            ContractKey += ")";
            SiteKey += ")";
            PostKey += ")";
            ShiftKey += ")";

            // A requirement row is returned if it names any shift, site, contract or post from the
            // lists. The joins only add display names for its authorization, license, skill, group
            // and criteria.
            string Sql =
       "SELECT sch_requirements.*, authtypes.Descr AS AuthName, licensetypes.Descr AS LicName,"
     + "skilltypes.Descr AS SkillName, empgroups.Name AS GroupName, criteria.Name AS CriteriaName "
     + "FROM sch_requirements "
     + "LEFT JOIN authtypes ON sch_requirements.FK_Authorizations=authtypes.PK_Index "
     + "LEFT JOIN licensetypes ON sch_requirements.FK_Licenses=licensetypes.PK_Index "
     + "LEFT JOIN skilltypes ON sch_requirements.FK_Skills=skilltypes.PK_Index "
     + "LEFT JOIN empgroups ON sch_requirements.FK_Groups=empgroups.PK_Index "
     + "LEFT JOIN criteria ON sch_requirements.FK_Criteria=criteria.PK_Index "
     + "WHERE FK_Shifts IN " + ShiftKey + "   OR FK_Sites IN " + SiteKey + "   OR FK_Contracts IN " + ContractKey + "   OR FK_Posts IN " + PostKey;

            Query Q = new Query(mConnMgr, Sql, "sch_requirements", false);
            DataTable DT = Q.Run();
            Q.Close();

            foreach (DataRow DR in DT.Rows)
            {
                SReq Req = new SReq(DR);

                PrimaryKey	ContPK	= DR.IsNull("FK_Contracts") ? null : new PrimaryKey(DR, "FK_Contracts");
				PrimaryKey	SitePK	= DR.IsNull("FK_Sites") ? null : new PrimaryKey(DR, "FK_Sites");
				PrimaryKey	PostPK	= DR.IsNull("FK_Posts") ? null : new PrimaryKey(DR, "FK_Posts");
				PrimaryKey	ShiftPK	= DR.IsNull("FK_Shifts") ? null : new PrimaryKey(DR, "FK_Shifts");

                // In each site branch a requirement is attached at the first level that matches. A
                // contract or site match attaches it to the site node and skips that site's posts.
                // Otherwise a post match attaches it to the post, and only posts that do not match
                // are searched for a matching shift. One requirement can still be attached to
                // several sites that share a contract.
                foreach (SVacancySite VSite in tv_Vacancies.Nodes)
                {
                    if (VSite.mContractKey == ContPK)
                    {
                        VSite.Add(Req);
                    }
                    else if (VSite.Key == SitePK)
                    {
                        VSite.Add(Req);
                    }
                    else
                    {
                        foreach (SVacancyPost VPost in VSite.Nodes)
                        {
                            if (VPost.Key == PostPK)
                            {
                                VPost.Add(Req);
                            }
                            else
                            {
                                foreach (SVacancy Vac in VPost.Nodes)
                                {
                                    if (Vac.mShiftKey == ShiftPK)
                                    {
                                        Vac.Add(Req);
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Returns a new array one element longer with inCol at the end, treating null as empty.
        /// For example, null and 2 give [2], and [2] and 3 give [2, 3].
        /// </summary>
        private int[] AddCols(int[] inCols, int inCol)
        {
            int[] Ret = null;

            if (inCols == null)
            {
                Ret = new int[1];
            }
            else
            {
                Ret = new int[inCols.Length + 1];
                inCols.CopyTo(Ret, 0);
            }

            Ret[Ret.Length - 1] = inCol;

            return Ret;
        }

        /// <summary>
        /// Rebuilds the applicant list columns from the option checkboxes. col holds the index of
        /// the last column added. ints and dates collect the indexes of numeric and date columns
        /// for the sorter. For example, with only assigned hours, DOB and application date checked,
        /// the columns are last name 0, first name 1, hours 2, DOB 3, date 4, which gives ints [2]
        /// and dates [3, 4].
        /// </summary>
        private void BuildColumns()
        {
            lv_Applicants.BeginUpdate();

            int col = -1;
            int[] ints = null;
            int[] dates = null;

            lv_Applicants.Columns.Clear();

            lv_Applicants.Columns.Add(ch_LastName);
            col++;

            lv_Applicants.Columns.Add(ch_FirstName);
            col++;

            if (c_ShowAssignedHours.Checked)
            {
                lv_Applicants.Columns.Add(ch_AssignedHours);
                col++;

                ints = AddCols(ints, col);
            }

            if (c_ShowAge.Checked)
            {
                lv_Applicants.Columns.Add(ch_Age);
                col++;

                ints = AddCols(ints, col);
            }

            if (c_ShowDOB.Checked)
            {
                lv_Applicants.Columns.Add(ch_DOB);
                col++;

                dates = AddCols(dates, col);

            }

            if (c_ShowDistance.Checked)
            {
                lv_Applicants.Columns.Add(ch_Distance);
                col++;

                ints = AddCols(ints, col);

            }

            // Zip and last note add a column but are not listed as numeric or date, so they sort
            // by the plain string rule.
            if (c_ShowZip.Checked)
            {
                lv_Applicants.Columns.Add(ch_Zip);
                col++;

            }

            if (c_ShowAppDate.Checked)
            {
                lv_Applicants.Columns.Add(ch_AppDate);
                col++;

                dates = AddCols(dates, col);
            }

            if (c_ShowLastNote.Checked)
            {
                lv_Applicants.Columns.Add(ch_LastNote);
                col++;

            }

            // The columns of checked option boxes follow the fixed ones, in this panel order. Each
            // column records which kind of owner its key belongs to.
            BuildColumns(p_Fringe, PrimaryKey.EOwner.eFringe);
            BuildColumns(p_Academy, PrimaryKey.EOwner.eClassType);
            BuildColumns(p_Receivables, PrimaryKey.EOwner.eReceivable);
            BuildColumns(p_Licenses, PrimaryKey.EOwner.eLicenseType);
            BuildColumns(p_Groups, PrimaryKey.EOwner.eGroup);
            BuildColumns(p_Skills, PrimaryKey.EOwner.eSkillType);
            BuildColumns(p_Auths, PrimaryKey.EOwner.eAuthorization);

            // Drops the old sorter before a new one is built. The sorter objects are given the
            // list view and are not kept in a field here.
            lv_Applicants.ListViewItemSorter = null;

            // With no numeric or date columns, a plain string sorter on last name is used.
            // Otherwise a MultiSorter gets the first numeric and/or first date column index with
            // those sorters, and a string sorter on column 0.
            if ((ints == null) && (dates == null))
            {
                new StringSorter(lv_Applicants, 0, true);
            }
            else if ((ints != null) && (dates != null))
            {
                new MultiSorter(lv_Applicants,
                    ints[0], new NumberSorter(ints, false),
                    dates[0], new DateSorter(dates),
                    0, new StringSorter(true)
                );
            }
            else if (ints != null)
            {
                new MultiSorter(lv_Applicants,
                    ints[0], new NumberSorter(ints, false),
                    0, new StringSorter(true)
                );
            }
            else if (dates != null)
            {
                new MultiSorter(lv_Applicants,
                    dates[0], new DateSorter(dates),
                    0, new StringSorter(true)
                );
            }

            // Sets up the list with the new columns while updates are still suspended, so the list
            // draws once at EndUpdate.
            SetupApplicantList();

            lv_Applicants.EndUpdate();
        }

        /// <summary>
        /// Adds a 75-pixel key column for each checked control in the panel that has a Tag. Tagged
        /// controls are cast to CheckBox, so a tagged control of another type would throw. The
        /// header's Data stores inOwner so a column can later be traced to its key kind.
        /// </summary>
        private void BuildColumns(Panel inPanel, PrimaryKey.EOwner inOwner)
        {
            foreach (Control C in inPanel.Controls)
            {
                if (C.Tag == null)
                {
                    continue;
                }

                if (!((CheckBox)C).Checked)
                {
                    continue;
                }

                PKColumnHeader<PrimaryKey.EOwner> CH = new PKColumnHeader<PrimaryKey.EOwner>(C.Tag as PrimaryKey, C.Text, 75);

                CH.Data = inOwner;

                lv_Applicants.Columns.Add(CH);
            }
        }

        private void LoadApplicants()
        {
            Employee.EStatus Status = Employee.EStatus.eHolding;

            if (c_ShowDenied.Checked)
            {
                Status = Employee.EStatus.eInactive;
            }
            else if (c_ShowExpired.Checked)
            {
                Status = Employee.EStatus.eExpired;
            }

            // The LastNote subquery takes the note with the highest PK_Index owned by the
            // employee.
            string Sql =
           "SELECT PK_Index, FirstName, MiddleName, LastName, Suffix, SSN, DOB, Comments,FK_Divisions, AppDate, Status,"
            + "(SELECT Note FROM notes WHERE Owner=@Owner AND OwnerKey=employees.PK_Index ORDER BY PK_Index DESC LIMIT 1) AS LastNote "
            + "FROM employees WHERE Classification=@Classification AND Status<=@Status "
            + "ORDER BY LastName, FirstName, MiddleName, Suffix";

            Query Q = new Query(mConnMgr, Sql, "employees", false);

            Q.AddInputParameter("@Status", (int)Status);
            Q.AddInputParameter("@Classification", (int)Employee.EClassification.eApplicant);
            Q.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);

            DataTable DT = Q.Run();
            Q.Close();

            mApplicants = new List<SApplicant>(DT.Rows.Count);

            // Fringe types for both the employee and applicant systems are loaded once. Fringes
            // are then built for every returned key in a single call instead of once per
            // applicant.
            List<EmpFringe> FaaTypes = EmpFringe.LoadFringeTypes(mConnMgr, EmpFringe.EFringeSystem.eEmployee | EmpFringe.EFringeSystem.eApplicant);
            List<EmpFringe.FringeRes> EsAss = EmpFringe.CreateFringes(mConnMgr, PrimaryKey.EOwner.eEmployee, PrimaryKey.BuildKeyList(DT), FaaTypes);

            foreach (DataRow DR in DT.Rows)
            {
                SApplicant Emp = new SApplicant(DR);

                mApplicants.Add(Emp);

                // Each applicant takes the first fringe result with its key. Applicants without
                // one keep their default fringes.
                foreach (EmpFringe.FringeRes F in EsAss)
                {
                    if (F.Key == Emp.Key)
                    {
                        Emp.mFringes = F.Fringe;
                        break;
                    }
                }

                foreach (SVacancyAssign Assign in mVacancyAssigns)
                {
                    if (Assign.EmployeeKey != Emp.Key)
                    {
                        continue;
                    }

                    Emp.Add(Assign);
                }
            }

            // The related loaders and MatchApplicants run only when at least one applicant was
            // found, so an empty IN list is never sent. For example, keys 4, 9 and 15 give "(4, 9,
            // 15)".
            if (mApplicants.Count > 0)
            {
                string Keys = "(";
                string Comma = "";
                bool First = true;


                foreach (SApplicant Emp in mApplicants)
                {
                    Keys += Comma + Emp.Key.Index.ToString();

                    if (First)
                    {
                        First = false;
                        Comma = ", ";
                    }
                }

                Keys += ")";


                LoadAppLicenses(Keys);

                LoadAppSkills(Keys);

                LoadAppAuths(Keys);

                LoadAppClasses(Keys);

                LoadAppGroups(Keys);

                LoadAppReceivables(Keys);

                LoadAppAddrs(Keys);

                LoadAltDivs(Keys);

                MatchApplicants();
            }
        }

        /// <summary>
        /// Adds each applicant's alternate divisions. Rows come ordered by employee, so the
        /// applicant found for one row is reused for the following rows of the same employee. For
        /// example, rows for 5, 5, 8 need two searches instead of three. Rows whose employee is not
        /// in mApplicants are skipped.
        /// </summary>
        private void LoadAltDivs(string inKeys)
        {
            string Sql = "SELECT FK_Employees, FK_Divisions FROM altdivisions WHERE FK_Employees IN " + inKeys + " ORDER BY FK_Employees";

            Query Q = new Query(mConnMgr, Sql, "altdivisions", false);

            DataTable DT = Q.Run();
            Q.Close();

            SApplicant SA = null;

            foreach (DataRow DR in DT.Rows)
            {
                // The cast needs FK_Employees to be a non-null 64-bit integer.
                long EmpKey = (long)DR["FK_Employees"];

                if (SA != null && SA.Key != EmpKey)
                {
                    SA = null;
                }

                if (SA == null)
                {
                    foreach (SApplicant App in mApplicants)
                    {
                        if (App.Key == EmpKey)
                        {
                            SA = App;
                            break;
                        }
                    }
                }

                if (SA != null)
                {
                    SA.AddDiv(new PrimaryKey(DR, "FK_Divisions"));
                }
            }
        }

        /// <summary>
        /// Adds each address to its applicant. When both coordinates are 0, POI.Create is called
        /// with the address parts, and the first point returned supplies the latitude and
        /// longitude. If no point comes back, the address keeps 0, 0.
        /// </summary>
        private void LoadAppAddrs(string keys)
        {
            string Sql = "SELECT PK_Index, FK_Employees, Descr, Address, City, State, Zip, GPS_Lat, GPS_Lon, HUBZone, Options "
            + "FROM addresses WHERE FK_Employees IN " + keys;

            Query Q = new Query(mConnMgr, Sql, "addresses", false);

            DataTable DT = Q.Run();
            Q.Close();

            foreach (DataRow DR in DT.Rows)
            {
                SAddr Addr = new SAddr(DR);
                PrimaryKey Emp = new PrimaryKey(DR, "FK_Employees");

                foreach (SApplicant SA in mApplicants)
                {
                    if (SA.Key == Emp)
                    {
                        SA.Add(Addr);

                        if ((Addr.mLat == 0) && (Addr.mLon == 0))
                        {
                            List<POI> Points = null;
                            Points = POI.Create(new PrimaryKey(DR), Addr.mDescr, DR["Address"] as string, DR["City"] as string, DR["State"] as string, Addr.mZip, POI.EStyle.eEmployeeAddr, true, mConnMgr);

                            if ((Points != null) && (Points.Count > 0))
                            {
                                Addr.mLat = Points[0].Lat;
                                Addr.mLon = Points[0].Lon;
                            }
                        }

                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Same address loading for the site nodes at the top of the vacancy tree, using the site
        /// address style. Nodes that are not sites or have no key are left out, and without any
        /// site keys no query is run.
        /// </summary>
        private void LoadVacAddrs()
        {
            List<PrimaryKey> SiteKeys = new List<PrimaryKey>();

            foreach (TreeNode N in tv_Vacancies.Nodes)
            {
                SVacancySite S = N as SVacancySite;

                if (S == null || S.Key == null)
                {
                    continue;
                }

                SiteKeys.Add(S.Key);
            }

            if (SiteKeys.Count == 0)
            {
                return;
            }

            string Sql = "SELECT PK_Index, FK_Sites, Descr, Address, City, State, Zip, GPS_Lat, GPS_Lon, HUBZone, Options "
                         + "FROM addresses WHERE FK_Sites IN " + PrimaryKey.BuildList(SiteKeys, false);

            Query Q = new Query(mConnMgr, Sql, "addresses", false);

            DataTable DT = Q.Run();
            Q.Close();

            foreach (DataRow DR in DT.Rows)
            {
                SAddr Addr = new SAddr(DR);
                PrimaryKey Site = new PrimaryKey(DR, "FK_Sites");

                foreach (TreeNode N in tv_Vacancies.Nodes)
                {
                    SVacancySite VSite = N as SVacancySite;

                    if (VSite == null || VSite.Key == null || VSite.Key != Site)
                    {
                        continue;
                    }

                    VSite.Add(Addr);

                    // An address that already has coordinates needs no lookup, so the search for
                    // this row ends here.
                    if (Addr.mLat != 0 || Addr.mLon != 0)
                    {
                        break;
                    }

                    List<POI> Points = POI.Create
                    (
                        new PrimaryKey(DR),
                        Addr.mDescr,
                        DR["Address"] as string,
                        DR["City"] as string,
                        DR["State"] as string,
                        Addr.mZip,
                        POI.EStyle.eSiteAddr,
                        true,
                        mConnMgr
                    );

                    if (Points == null || Points.Count <= 0)
                    {
                        break;
                    }

                    Addr.mLat = Points[0].Lat;
                    Addr.mLon = Points[0].Lon;

                    break;
                }
            }
        }

        /// <summary>
        /// Adds each license to the first applicant with a matching employee key, with the type
        /// description joined in. Rows with no such applicant are dropped. Each row scans the
        /// applicant list, so the cost grows with rows times applicants.
        /// </summary>
        private void LoadAppLicenses(string keys)
        {
            string Sql = "SELECT licenses.PK_Index, licenses.FK_LicenseTypes, FK_Employees,Valid, Exp, licensetypes.Descr "
            + "FROM licenses LEFT JOIN licensetypes ON licenses.FK_LicenseTypes=licensetypes.PK_Index "
            + "WHERE FK_Employees IN " + keys;

            Query Q = new Query(mConnMgr, Sql, "licenses", false);

            DataTable DT = Q.Run();
            Q.Close();

            foreach (DataRow DR in DT.Rows)
            {
                SLicense App = new SLicense(DR);

                PrimaryKey Emp = new PrimaryKey(DR, "FK_Employees");

                foreach (SApplicant SA in mApplicants)
                {
                    if (SA.Key == Emp)
                    {
                        SA.Add(App);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same matching as LoadAppLicenses, for skills with their type description.
        /// </summary>
        private void LoadAppSkills(string keys)
        {
            string Sql = "SELECT skills.PK_Index, skills.FK_SkillTypes, FK_Employees,Valid, Exp, skilltypes.Descr "
            + "FROM skills LEFT JOIN skilltypes ON skills.FK_SkillTypes=skilltypes.PK_Index "
            + "WHERE FK_Employees IN " + keys;

            Query Q = new Query(mConnMgr, Sql, "skills", false);

            DataTable DT = Q.Run();
            Q.Close();

            foreach (DataRow DR in DT.Rows)
            {
                SSkill App = new SSkill(DR);

                PrimaryKey Emp = new PrimaryKey(DR, "FK_Employees");

                foreach (SApplicant SA in mApplicants)
                {
                    if (SA.Key == Emp)
                    {
                        SA.Add(App);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same matching for authorizations, with their Permission value and type description.
        /// </summary>
        private void LoadAppAuths(string keys)
        {
            string Sql = "SELECT authorizations.PK_Index, authorizations.FK_AuthTypes, FK_Employees,Permission, authtypes.Descr "
            + "FROM authorizations LEFT JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index "
            + "WHERE FK_Employees IN " + keys;

            Query Q = new Query(mConnMgr, Sql, "authorizations", false);

            DataTable DT = Q.Run();
            Q.Close();

            foreach (DataRow DR in DT.Rows)
            {
                SAuth App = new SAuth(DR);

                PrimaryKey Emp = new PrimaryKey(DR, "FK_Employees");

                foreach (SApplicant SA in mApplicants)
                {
                    if (SA.Key == Emp)
                    {
                        SA.Add(App);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same matching for academy enrollments. The class type is taken from the joined class
        /// row, and the enrollment status comes from aca_students.
        /// </summary>
        private void LoadAppClasses(string keys)
        {
            string Sql = "SELECT aca_students.PK_Index, aca_students.Status, aca_classes.FK_ClassTypes, FK_Employees "
            + "FROM aca_students LEFT JOIN aca_classes ON aca_students.FK_Classes=aca_classes.PK_Index "
            + "WHERE FK_Employees IN " + keys;

            Query Q = new Query(mConnMgr, Sql, "aca_students", false);

            DataTable DT = Q.Run();
            Q.Close();

            foreach (DataRow DR in DT.Rows)
            {
                SClass App = new SClass(DR);

                PrimaryKey Emp = new PrimaryKey(DR, "FK_Employees");

                foreach (SApplicant SA in mApplicants)
                {
                    if (SA.Key == Emp)
                    {
                        SA.Add(App);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same matching for group memberships, read from empgroupmems with no joined name.
        /// </summary>
        private void LoadAppGroups(string keys)
        {
            string Sql = "SELECT empgroupmems.PK_Index, FK_Groups, FK_Employees "
            + "FROM empgroupmems "
            + "WHERE FK_Employees IN " + keys;

            Query Q = new Query(mConnMgr, Sql, "empgroupmems", false);

            DataTable DT = Q.Run();
            Q.Close();

            foreach (DataRow DR in DT.Rows)
            {
                SGroup App = new SGroup(DR);

                PrimaryKey Emp = new PrimaryKey(DR, "FK_Employees");

                foreach (SApplicant SA in mApplicants)
                {
                    if (SA.Key == Emp)
                    {
                        SA.Add(App);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Same matching for received items, including their acceptable flag and expiry values.
        /// </summary>
        private void LoadAppReceivables(string keys)
        {
            string Sql = "SELECT received.PK_Index, FK_Receivables, FK_Employees, Acceptable, Exp, ExpTime "
           + "FROM received WHERE FK_Employees IN " + keys;

            Query Q = new Query(mConnMgr, Sql, "received", false);

            DataTable DT = Q.Run();
            Q.Close();

            foreach (DataRow DR in DT.Rows)
            {
                SReceivable App = new SReceivable(DR);

                PrimaryKey Emp = new PrimaryKey(DR, "FK_Employees");

                foreach (SApplicant SA in mApplicants)
                {
                    if (SA.Key == Emp)
                    {
                        SA.Add(App);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Changes made while mLoading is set are ignored. Otherwise the option panels are laid out
        /// again and the box's state is saved under common setting 101.
        /// </summary>
        private void c_ShowFringe_CheckedChanged(object sender, EventArgs e)
        {
            if (mLoading)
            {
                return;
            }

            PositionOptionPanels();

            SaveDefaultSetting(EOptType.eCommon, 101, c_ShowFringe.Checked);

        }

        /// <summary>
        /// Same as the fringe handler, but the state is saved under common setting 105.
        /// </summary>
        private void c_ShowAcademy_CheckedChanged(object sender, EventArgs e)
        {
            if (mLoading)
            {
                return;
            }

            PositionOptionPanels();

            SaveDefaultSetting(EOptType.eCommon, 105, c_ShowAcademy.Checked);
        }
        #endregion
    }
}
