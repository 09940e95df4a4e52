/*
 * Edits database login accounts and their per-feature permissions in memory, then writes all
 * pending changes when Save is pressed. The constructor loads the divisions and every user, with
 * their permission rows, into mUsers, and a list box shows those users. Each permission checkbox
 * is paired with a permission name in mPermUIMap, so one shared handler can send every click to
 * the selected User. User and SPerm keep loaded values, edited values and change flags, and
 * b_Save_Click uses them to decide which account statements and which users, permissions and
 * testexaminers rows to write. Polygraph assignments differ: their dialog writes rows as soon as
 * it is accepted. The mUpdatingUI flag stops the handlers that check it from treating a refresh of
 * the controls as an edit.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using static HQ.PrimaryKey;

namespace HQ
{
    public partial class ManageUsers : Form
    {
        /// <summary>
        /// The order matters: the checkbox map needs the controls made by InitializeComponent, and
        /// LoadUsers needs mConnMgr. BuildUserList runs while the list box is still empty, so
        /// nothing is selected and every permission checkbox starts cleared and disabled.
        /// </summary>
        public ManageUsers(ConnMgr inConnMgr)
        {
            InitializeComponent();
            InitializeUIMap();
            mConnMgr = inConnMgr;
            LoadUsers();
            BuildUserList();
            UpdatePermissionsUI();
        }

        /// <summary>
        /// Shared CheckedChanged handler for every mapped permission checkbox. It finds the map
        /// entry whose checkbox is the sender and records the new state on the selected user.
        /// Changes made while UpdatePermissionsUI fills the controls are ignored, so loading a user
        /// does not turn its shown values into pending edits.
        /// </summary>
        private void CheckedChanged(object sender, EventArgs e)
        {
            if (mUpdatingUI) { return; }
            foreach (PermUIMap lMap in mPermUIMap)
            {
                // The cast to object makes this a reference comparison between the stored control
                // and the sender.
                if ((object)lMap.CheckBox == sender)
                {
                    SetPerm(lMap.Name, lMap.CheckBox.Checked);
                    return;
                }
            }
        }

        /// <summary>
        /// Registers one checkbox-to-permission pair and hooks the shared handler. A checkbox never
        /// passed here neither shows nor changes any permission.
        /// </summary>
        protected void MapOne(CheckBox inCB, string inName)
        {
            mPermUIMap.Add(new PermUIMap(inCB, inName));
            inCB.CheckedChanged += new EventHandler(CheckedChanged);
        }

        /// <summary>
        /// Builds the table that CheckedChanged and UpdatePermissionsUI walk. Adding a permission
        /// to the form needs a checkbox in the designer and a line here with its Permissions name.
        /// cb_Active, cb_Division, cb_ShowAllUsers and the text boxes are not mapped because they
        /// edit user fields or the list filter, not permission rows.
        /// </summary>
        protected void InitializeUIMap()
        {
            mPermUIMap = new ArrayList();

            MapOne(cb_Login, Permissions.kLogin);
            MapOne(cb_Password, Permissions.kPassword);
            MapOne(cb_ManageUsers, Permissions.kManageUsers);
            MapOne(cb_ManageDoors, Permissions.kManageDoors);
            MapOne(cb_Superuser, Permissions.kSuperuser);
            MapOne(cb_ManageEvents, Permissions.kManageEvents);
            MapOne(cb_ReceiveEvents, Permissions.kReceiveEvents);
            MapOne(cb_ManageServer, Permissions.kManageServerSettings);
            MapOne(cb_DefTestSuites, Permissions.kDefine_TestSuites);
            MapOne(cb_DefDivisions, Permissions.kDefine_Divisions);
            MapOne(cb_DefLicenses, Permissions.kDefine_Licenses);
            MapOne(cb_DefSkills, Permissions.kDefine_Skills);
            MapOne(cb_DefAddrTypes, Permissions.kDefine_AddrTypes);
            MapOne(cb_DefReceivables, Permissions.kDefine_EmpReceivables);
            MapOne(cb_DefFirearms, Permissions.kDefine_Firearms);
            MapOne(cb_DefChecklist, Permissions.kDefine_CheckList);
            MapOne(cb_DefAuths, Permissions.kDefine_Authorizations);
            MapOne(cb_DefOffenses, Permissions.kDefine_Offenses);
            MapOne(c_DocsGeneral, Permissions.kDocs_General);
            MapOne(c_AccessGroups, Permissions.kAccessGroups);
            MapOne(c_ExaminerAsst, Permissions.kAccessExaminerAsst);

            MapOne(cb_EqDispose, Permissions.kEquipment_Dispose);
            MapOne(cb_EqReceive, Permissions.kEquipment_Receive);
            MapOne(cb_EqCheckIn, Permissions.kEquipment_CheckIn);
            MapOne(cb_EqCheckOut, Permissions.kEquipment_CheckOut);
            MapOne(cb_EqEdit, Permissions.kEquipment_Edit);
            MapOne(cb_EqCreate, Permissions.kEquipment_Create);
            MapOne(cb_EqView, Permissions.kEquipment_View);
            MapOne(cb_VehMaint, Permissions.kEquipment_VehMaint);
            MapOne(cb_VehFuel, Permissions.kEquipment_VehFuel);

            MapOne(cb_ClientView, Permissions.kClient_View);
            MapOne(cb_ClientEdit, Permissions.kClient_Edit);
            MapOne(cb_ClientCreate, Permissions.kClient_Create);
            MapOne(cb_ContractView, Permissions.kContract_View);
            MapOne(cb_ContractEdit, Permissions.kContract_Edit);
            MapOne(cb_ContractCreate, Permissions.kContract_Create);
            MapOne(cb_ProposalView, Permissions.kProposal_View);
            MapOne(cb_ProposalEdit, Permissions.kProposal_Edit);
            MapOne(cb_ProposalCreate, Permissions.kProposal_Create);

            MapOne(cb_EmpView, Permissions.kEmployee_View);
            MapOne(cb_EmpEdit, Permissions.kEmployee_Edit);
            MapOne(cb_EmpCreate, Permissions.kEmployee_Create);
            MapOne(cb_EmpStatus, Permissions.kEmployee_Status);
            MapOne(cb_ChangeRank, Permissions.kEmployee_SetRank);
            MapOne(cb_ChangeTitle, Permissions.kEmployee_SetTitle);
            MapOne(cb_Transfer, Permissions.kEmployee_Transfer);
            MapOne(cb_ForceRehire, Permissions.kEmployee_ForceRehire);
            MapOne(cb_AAP, Permissions.kEmployee_EEOC);
            MapOne(cb_NACHA, Permissions.kEmployee_NACHA);
            MapOne(c_RandomTests, Permissions.kEmployee_RandomTests);

            MapOne(cb_ViewCStmts, Permissions.kViewCounselStmts);
            MapOne(cb_CreateCStmts, Permissions.kCreateCounselStmts);
            MapOne(cb_ServeCStmts, Permissions.kServeCounselStmts);
            MapOne(cb_CloseCStmts, Permissions.kCloseCounselStmts);
            MapOne(cb_ViewIRpts, Permissions.kViewIncidentReports);
            MapOne(cb_CreateIRpts, Permissions.kCreateIncidentReports);
            MapOne(cb_CloseIRpts, Permissions.kCloseIncidentReports);

            MapOne(cb_AppView, Permissions.kApplicants_View);
            MapOne(cb_AppEdit, Permissions.kApplicants_Edit);
            MapOne(cb_AppCreate, Permissions.kApplicants_Create);
            MapOne(cb_AppStatus, Permissions.kApplicants_Status);

            MapOne(cb_ConView, Permissions.kContractors_View);
            MapOne(cb_ConEdit, Permissions.kContractors_Edit);
            MapOne(cb_ConCreate, Permissions.kContractors_Create);
            MapOne(cb_ConStatus, Permissions.kContractors_Status);

            MapOne(cb_BCView, Permissions.kBackgroundChecks);
            MapOne(c_PassAll, Permissions.kTests_AllowPassAll);

            MapOne(c_Academy, Permissions.kAcademy);
            MapOne(c_BugTracker, Permissions.kBugTracker);
            MapOne(cb_CCView, Permissions.kCallCenter);
            MapOne(cb_ViewScheduling, Permissions.kScheduling);
            MapOne(cb_Payrates, Permissions.kPayrates);

            MapOne(cb_ViewPolygraphs, Permissions.kPolygraphs);
            MapOne(cb_PolyExaminer, Permissions.kPolygraphExaminer);
            MapOne(c_PolyReviewer, Permissions.kPolygraphReviewer);
            MapOne(c_SpanishPolys, Permissions.kPolygraphSpanish);
            MapOne(c_EnglishPolys, Permissions.kPolygraphEnglish);
            MapOne(c_Clerk, Permissions.kPolygraphClerk);
            MapOne(c_LimitAssigned, Permissions.kPolygraphAssignedExams);
            MapOne(c_LimitSch, Permissions.kPolygraphAssignedSchd);
            MapOne(c_EyeDetect, Permissions.kEyeDetectClerk);
            MapOne(c_VerifEye, Permissions.kVerifEyeClerk);

            MapOne(cb_UnlockTests, Permissions.kTests_UnlockTest);
            MapOne(cb_EditCharges, Permissions.kTests_ViewCharges);
            MapOne(c_Accounting, Permissions.kAccounting);
            MapOne(c_BypassPmtReq, Permissions.kBypassPaymentReq);
            MapOne(c_BypassCheckin, Permissions.kBypassCheckIn);
            MapOne(c_VoidExams, Permissions.kVoidExams);
            MapOne(c_Restrictions, Permissions.kEmployee_Restrictions);
            MapOne(c_Guardsman, Permissions.kGuardsman);

        }

        /// <summary>
        /// The selected list entry as a User, or null when nothing is selected. Every edit handler
        /// goes through this, so edits always land on the highlighted user.
        /// </summary>
        protected User CurrentUser
        {
            get {
                if (lb_Users.SelectedItem == null) { return null; }
                return lb_Users.SelectedItem as User; }
        }

        /// <summary>
        /// Fills the division combo box, then rebuilds mUsers from the users table and attaches
        /// each user's permission rows as unchanged SPerm entries.
        /// </summary>
        protected void LoadUsers()
        {
            {   // scope
                string lSelStr = "SELECT * FROM divisions ORDER BY Name";
                Query lSel = new Query(mConnMgr, lSelStr, "divisions", false);
                // The combo box's value is the divisions key column named by IndexField.
                // cb_Division_SelectedIndexChanged later reads that value back as a long.
                cb_Division.DataSource = lSel.Run();
                cb_Division.DisplayMember = "Name";
                cb_Division.ValueMember = IndexField;
                lSel.Close();
            }

            mUsers = new ArrayList();

            // The left join to testexaminers can return more than one row for a user who has
            // several examiner records. The loop below keeps only the first row for each user.
            string lQuery = "SELECT users.*, testexaminers.License AS PolyExaminerLic FROM users LEFT JOIN testexaminers ON testexaminers.FK_Users=users.PK_Index ORDER BY FullName";
            Query lQry = new Query(mConnMgr, lQuery, "users", false);
            DataTable lTable = lQry.Run();

            // Permission rows for all users are read in one query and matched to users in memory.
            lQuery = "SELECT FK_Users, Name, Type FROM permissions";
            lQry.Reset(lQuery);
            DataTable lPerms = lQry.Run();

            foreach (DataRow lRow in lTable.Rows)
            {
                User lUser = new User(mConnMgr, lRow);

                // get the permissions for this user
                bool lFound = false;
                foreach (User lSearch in mUsers)
                {
                    // A row whose key matches a user already in mUsers counts as a repeat and is
                    // not added again. So permissions are attached once per user, and the license
                    // on the first row is the one kept.
                    if (lSearch.Key == lUser.Key)
                    {
                        if (lUser.PELicense == null) {  lUser.PELicense = lSearch.PELicense; }
                        lFound = true;
                        break;
                    }
                }
                if (!lFound)
                {
                    foreach (DataRow lPerm in lPerms.Rows)
                    {
                        if (lUser.Key == ((long)lPerm["FK_Users"]))
                        {
                            // Loaded permissions are marked not new, with NewType equal to the
                            // stored Type, so SavePermissionAssignment skips them unless they are
                            // edited. The stored integer Type is cast directly to EPermType.
                            SPerm lNew = new SPerm(lPerm["Name"] as string, (Permissions.EPermType)((int)lPerm["Type"]), false);
                            lUser.Add(lNew);
                        }
                    }
                    mUsers.Add(lUser);
                }
            }
            lQry.Close();
        }

        /// <summary>
        /// Refills the list box from mUsers, shows inactive users only when cb_ShowAllUsers is
        /// checked, then selects inSelectedUser and refreshes the controls. Users appear in mUsers
        /// order: FullName order from LoadUsers, then users created in this session.
        /// </summary>
        protected void BuildUserList(User inSelectedUser)
        {
            lb_Users.Items.Clear();
            foreach (User lUser in mUsers)
            {
                if (cb_ShowAllUsers.Checked || lUser.Active)
                {
                    lb_Users.Items.Add(lUser);
                }
            }

            // Passing null leaves the newly cleared list with no selection, so UpdatePermissionsUI
            // clears and disables every permission checkbox.
            lb_Users.SelectedItem = inSelectedUser;
            UpdatePermissionsUI();
        }

        /// <summary>
        /// Rebuilds the list and reselects whatever is currently first in it, or nothing when the
        /// list is empty, as it is on the constructor's call.
        /// </summary>
        protected void BuildUserList()
        {
            if (lb_Users.Items.Count > 0) { BuildUserList((lb_Users.Items[0] as User)); }
            else { BuildUserList(null); }
        }

        /// <summary>
        /// Copies the selected user's fields and pending permission state into the controls.
        /// mUpdatingUI stays true the whole time, so the handlers that check it do not write the
        /// shown values back as edits.
        /// </summary>
        protected void UpdatePermissionsUI()
        {
            mUpdatingUI = true;

            User lUser = CurrentUser;
            t_PolyExaminerLicense.Text = (lUser == null) ? "" : ((lUser.PELicense == null) ? "" : lUser.PELicense);
            t_Email.Text = (lUser == null) ? "" : ((lUser.Email == null) ? "" : lUser.Email);
            l_Employee.Text = (lUser == null) ? "" : lUser.EmployeeName;
            if ((lUser != null) && (lUser.HasDivision))
            {
                // The division is selected by key value, matching the ValueMember bound in
                // LoadUsers.
                cb_Division.SelectedValue = lUser.Division.Index;
            }
            else
            {
                cb_Division.SelectedIndex = -1;
                cb_Division.SelectedIndex = -1;
            }
            cb_Active.Checked = (lUser != null) && lUser.Active;
            cb_Active.Enabled = (lUser != null);
            cb_Division.Enabled = (lUser != null);
            b_Password.Enabled = (lUser != null);

            foreach (PermUIMap lMap in mPermUIMap)
            {
                // A checkbox can be edited only when a user is selected and mConnMgr.Allows
                // returns true for that permission name. So this form can change only the
                // permissions that Allows reports for the current connection.
                lMap.CheckBox.Enabled = (lUser != null) && mConnMgr.Allows(lMap.Name);
                if (lUser == null) 
                {
                    lMap.CheckBox.Checked = false;
                    continue; 
                }
                // Shows NewType, so edits made earlier in the session and not yet saved reappear
                // when switching back to a user.
                lMap.CheckBox.Checked = lUser.Allowed(lMap.Name);
            }

            mUpdatingUI = false;
        }

        /// <summary>
        /// Fixed pairing of one checkbox with the permission name it controls.
        /// </summary>
        protected class PermUIMap
        {
            public PermUIMap(CheckBox inCB, string inName)
            {
                mCheckbox = inCB;
                mPermName = inName;
            }

            public CheckBox CheckBox
            {
                get { return mCheckbox; }
            }

            public string Name
            {
                get { return mPermName; }
            }

            private CheckBox mCheckbox;
            private string mPermName;
        }

        /// <summary>
        /// A selection change only refreshes the controls. Pending edits stay in the User objects,
        /// so switching users loses nothing before Save.
        /// </summary>
        private void lb_Users_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdatePermissionsUI();
        }

        /// <summary>
        /// Keeps the current user selected across the rebuild when the new filter still shows it.
        /// </summary>
        private void cb_ShowAllUsers_CheckedChanged(object sender, EventArgs e)
        {
            BuildUserList(lb_Users.SelectedItem as User);
            UpdatePermissionsUI();
        }

        /// <summary>
        /// Writes one permission row when it is new or its edited type differs from the loaded one;
        /// otherwise it sends nothing. Unchecking a box sets eNone, so a removed permission stays
        /// as a row with that type rather than being deleted. Example: a loaded eAllow row that is
        /// unchecked has Type eAllow and NewType eNone, which gives an UPDATE setting Type to
        /// eNone's value.
        /// </summary>
        protected void SavePermissionAssignment(User inUser, SPerm inPerm)
        {
            if ((!inPerm.IsNew) && (inPerm.Type == inPerm.NewType)) { return; }
            string lCmdStr = 
                inPerm.IsNew ?
                "INSERT permissions SET Type=@Type, FK_Users=@FK_Users, Name=@Name" :
                "UPDATE permissions SET Type=@Type WHERE FK_Users=@FK_Users AND Name=@Name";
            NonQuery lCmd = new NonQuery(mConnMgr, lCmdStr);
            lCmd.AddInputParameter("@Type", (int)inPerm.NewType);
            // inUser.Key must already be set, so for a new user this runs only after the users
            // INSERT has assigned the key.
            lCmd.AddInputParameter("@FK_Users", inUser.Key.Index);
            lCmd.AddInputParameter("@Name", inPerm.Name);
            lCmd.Run();
            lCmd.Close();
        }

        /// <summary>
        /// Quotes a string as a SQL text literal for statements built as text. Backslashes are
        /// doubled, single quotes are doubled, and the result is wrapped in single quotes; null
        /// gives the empty literal. Example: O'Brien becomes 'O''Brien'.
        /// </summary>
        private static string SqlLiteral(string inValue)
        {
            if (inValue == null) { return "''"; }
            return "'" + inValue.Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

        /// <summary>
        /// Writes every pending change for all users in mUsers, including users the filter hides,
        /// then closes the form. For each user the order is: account and users-table statements,
        /// then permission rows, then the testexaminers rows for polygraph, EyeDetect and VerifEye.
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e)
        {
            NonQuery lCmd = new NonQuery(mConnMgr);
            foreach (User lUser in mUsers)
            {
                if (lUser.IsNew)
                {
                    // generate a login name
                    bool lUnique = false;
                    // Repeats until no other user in mUsers has the same login name, starting the
                    // scan again after each new name. Example: a new "John Smith" starts as john;
                    // if john is taken GenLoginName gives john1, and if that is taken too, john2.
                    // Only login names held in mUsers are compared.
                    while (!lUnique)
                    {
                        lUnique = true;
                        foreach (User lSearch in mUsers)
                        {
                            if (lSearch == lUser) { continue; }
                            if (lSearch.LoginName == lUser.LoginName)
                            {
                                // not unique...make another one and start again
                                lUnique = false;
                                lUser.GenLoginName();
                                break;
                            }
                        }
                    }

                    // create a User in the SQL Server
                    string lCmdStr = "CREATE USER " + SqlLiteral(lUser.LoginName) + "@'%' IDENTIFIED BY " + SqlLiteral(lUser.NewPassword);
                    // Creates the database account for any host ('%') with the password from the
                    // new-user dialog. Both values pass through SqlLiteral.
                    lCmd.Reset(lCmdStr);
                    lCmd.Exec();

                    // grant privileges
                    lCmdStr = "GRANT ALL PRIVILEGES ON " + mConnMgr.Database + ".* TO " + SqlLiteral(lUser.LoginName) + "@'%'";
                    // Grants the new account rights on every object in the connection's current
                    // database.
                    lCmd.Reset(lCmdStr);
                    lCmd.Exec();

                    lCmdStr = "INSERT users SET FullName=@FullName, LoginName=@LoginName, Email=@Email, Active=@Active, FK_Divisions=@FK_Divisions, FK_Employees=@FK_Employees";
                    lCmd.Reset(lCmdStr);
                    lCmd.AddInputParameter("@FullName", lUser.Name);
                    lCmd.AddInputParameter("@LoginName", lUser.LoginName);
                    lCmd.AddInputParameter("@Email", lUser.Email);
                    lCmd.AddInputParameter("@Active", lUser.Active);
                    // A user without a division or employee gets a null foreign key.
                    if (lUser.HasDivision)
                    {
                        lCmd.AddInputParameter("@FK_Divisions", lUser.Division);
                    }
                    else
                    {
                        lCmd.AddInputParameter("@FK_Divisions", (PrimaryKey)null);
                    }
                    if (lUser.HasEmployee)
                    {
                        lCmd.AddInputParameter("@FK_Employees", lUser.EmployeeKey);
                    }
                    else
                    {
                        lCmd.AddInputParameter("@FK_Employees", (PrimaryKey)null);
                    }
                    // Run returns the key of the inserted users row. Storing it in lUser.Key lets
                    // the permission and examiner writes below refer to this user.
                    lUser.Key = lCmd.Run("users");

                }
                else
                {
                    // An existing user's row is rewritten only when one of the tracked fields
                    // changed. LoginName is not part of this UPDATE, so a rename changes FullName
                    // only.
                    if ((lUser.ChangeName) || (lUser.ChangeEmail) || (lUser.ChangeActive) || (lUser.ChangeDivision) || (lUser.ChangeEmployee))
                    {
                        string lCmdStr = "UPDATE users SET FullName=@FullName,Email=@Email, Active=@Active, FK_Divisions=@FK_Divisions, FK_Employees=@FK_Employees WHERE " + WhereClause;
                        lCmd.Reset(lCmdStr);
                        lUser.Key.AddWhereParms(lCmd);
                        lCmd.AddInputParameter("@FullName", lUser.Name);
                        lCmd.AddInputParameter("@Email", lUser.Email);
                        lCmd.AddInputParameter("@Active", lUser.Active);
                        if (lUser.HasDivision)
                        {
                            lCmd.AddInputParameter("@FK_Divisions", lUser.Division);
                        }
                        else
                        {
                            lCmd.AddInputParameter("@FK_Divisions", (PrimaryKey)null);
                        }
                        if (lUser.HasEmployee)
                        {
                            lCmd.AddInputParameter("@FK_Employees", lUser.EmployeeKey);
                        }
                        else
                        {
                            lCmd.AddInputParameter("@FK_Employees", (PrimaryKey)null);
                        }
                        lCmd.Run();
                    }
                    // A pending password is applied to the database account, not to the users
                    // table.
                    if (lUser.NewPassword != null)
                    {
                        string lCmdStr = "SET PASSWORD FOR " + SqlLiteral(lUser.LoginName) + "@'%' = PASSWORD(" + SqlLiteral(lUser.NewPassword) + ")";
                        lCmd.Reset(lCmdStr);
                        lCmd.Exec();
                    }
                    // Locks or unlocks the account to match Active whenever the Active setter ran.
                    // This happens even if the box was toggled back to its loaded value.
                    if (lUser.ChangeActive)
                    {
                        string lCmdStr = lUser.Active ? "ALTER USER " + SqlLiteral(lUser.LoginName) + " ACCOUNT UNLOCK" : "ALTER USER " + SqlLiteral(lUser.LoginName) + " ACCOUNT LOCK";
                        lCmd.Reset(lCmdStr);
                        lCmd.Exec();
                    }
                }
                // Perms is null for a loaded user who has no permission rows and was never edited.
                if (lUser.Perms != null)
                {
                    foreach (SPerm lPerm in lUser.Perms)
                    {
                        SavePermissionAssignment(lUser, lPerm);
                    }
                }
                // These three run for every user, and each one writes only when its own change
                // test passes.
                SavePolyExaminer(lUser);
                SaveEyeDetectClerk(lUser);
                SaveVerifEyeClerk(lUser);
            }
            lCmd.Close();
            this.Close();
        }

        /// <summary>
        /// Keeps the polygraph testexaminers row in step with the examiner permission and license.
        /// It writes when the license text changed, or when the kPolygraphExaminer entry is new or
        /// changed. Active gets the entry's new type as an integer, or eNone when the user has no
        /// such entry. Example: ticking cb_PolyExaminer for a user with no examiner row creates a
        /// new eAllow SPerm, so a row is inserted with Active set to eAllow's value.
        /// </summary>
        protected void SavePolyExaminer(User inUser)
        {
            bool lChangePELicense = inUser.ChangePELicense;            
            Permissions.EPermType lType = Permissions.EPermType.eNone;
            if (inUser.Perms != null)
            {
                foreach (SPerm lPerm in inUser.Perms)
                {
                    if (lPerm.Name.CompareTo(Permissions.kPolygraphExaminer) == 0)
                    {
                        lType = lPerm.NewType;
                        // When the license already forces a write, only the type is needed, so the
                        // comparison is skipped.
                        if (lChangePELicense) { break; }
                        lChangePELicense = lPerm.IsNew || (lPerm.Type != lPerm.NewType);
                        break;
                    }
                }
            }

            if (lChangePELicense)
            {
                string lQuery = "SELECT PK_Index FROM testexaminers WHERE FK_Users=@FK_Users AND ExamType=@ExamType";
                Query lQry = new Query(mConnMgr, lQuery, "testexaminers", false);
                lQry.AddInputParameter("@FK_Users", inUser.Key);
                lQry.AddInputParameter("@ExamType", (int)Tests.ETestTypes.ePolygraph);
                DataTable lTable = lQry.Run();
                lQry.Close();

                // The first matching row is updated; if there is none, a new row is inserted.
                PrimaryKey lTestExaminer = ((lTable.Rows.Count == 0) ? null : new PrimaryKey(lTable.Rows[0], EOwner.eUnknown));
                
                lQuery = (lTestExaminer == null) ? "INSERT " : "UPDATE ";
                lQuery += "testexaminers SET FK_Users=@FK_Users, FK_Employees=@FK_Employees, ExamType=@ExamType, Active=@Active, License=@License";
                if (lTestExaminer != null) { lQuery += " WHERE " + PrimaryKey.WhereClause; }
                NonQuery lCmd = new NonQuery(mConnMgr, lQuery);
                if (lTestExaminer != null) { lTestExaminer.AddWhereParms(lCmd); }
                lCmd.AddInputParameter("@FK_Users", inUser.Key);
                lCmd.AddInputParameter("@FK_Employees", inUser.EmployeeKey);
                lCmd.AddInputParameter("@Active", (int)lType);
                // A null license is stored as an empty string.
                lCmd.AddInputParameter("@License", (inUser.PELicense == null) ? "" : inUser.PELicense);
                lCmd.AddInputParameter("@ExamType", (int)Tests.ETestTypes.ePolygraph);
                lCmd.Run();
                lCmd.Close();
            }
        }

        /// <summary>
        /// Clerk row for the EyeDetect exam type, driven by kEyeDetectClerk.
        /// </summary>
        protected void SaveEyeDetectClerk(User inUser)
        {
            SaveClerk(inUser, Permissions.kEyeDetectClerk, Tests.ETestTypes.eEyeDetect);
        }

        /// <summary>
        /// Clerk row for the VerifEye exam type, driven by kVerifEyeClerk.
        /// </summary>
        protected void SaveVerifEyeClerk(User inUser)
        {
            SaveClerk(inUser, Permissions.kVerifEyeClerk, Tests.ETestTypes.eVerifEye);
        }

        /// <summary>
        /// Same insert-or-update logic as SavePolyExaminer, for a clerk permission and exam type,
        /// without a License column. The change test starts from ChangePELicense, so editing the
        /// polygraph license also writes the EyeDetect and VerifEye rows for that user.
        /// </summary>
        protected void SaveClerk(User inUser, string inPerm, Tests.ETestTypes inType)
        {
            bool lChangePELicense = inUser.ChangePELicense;
            Permissions.EPermType lType = Permissions.EPermType.eNone;
            if (inUser.Perms != null)
            {
                foreach (SPerm lPerm in inUser.Perms)
                {
                    if (lPerm.Name.CompareTo(inPerm) == 0)
                    {
                        lType = lPerm.NewType;
                        if (lChangePELicense) { break; }
                        lChangePELicense = lPerm.IsNew || (lPerm.Type != lPerm.NewType);
                        break;
                    }
                }
            }

            if (lChangePELicense)
            {
                string lQuery = "SELECT PK_Index FROM testexaminers WHERE FK_Users=@FK_Users AND ExamType=@ExamType";
                Query lQry = new Query(mConnMgr, lQuery, "testexaminers", false);
                lQry.AddInputParameter("@FK_Users", inUser.Key);
                lQry.AddInputParameter("@ExamType", (int)inType);
                DataTable lTable = lQry.Run();
                lQry.Close();

                PrimaryKey lTestExaminer = ((lTable.Rows.Count == 0) ? null : new PrimaryKey(lTable.Rows[0], EOwner.eUnknown));

                lQuery = (lTestExaminer == null) ? "INSERT " : "UPDATE ";
                lQuery += "testexaminers SET FK_Users=@FK_Users, FK_Employees=@FK_Employees, ExamType=@ExamType, Active=@Active";
                if (lTestExaminer != null) { lQuery += " WHERE " + PrimaryKey.WhereClause; }
                NonQuery lCmd = new NonQuery(mConnMgr, lQuery);
                if (lTestExaminer != null) { lTestExaminer.AddWhereParms(lCmd); }
                lCmd.AddInputParameter("@FK_Users", inUser.Key);
                lCmd.AddInputParameter("@FK_Employees", inUser.EmployeeKey);
                lCmd.AddInputParameter("@Active", (int)lType);
                lCmd.AddInputParameter("@ExamType", (int)inType);
                lCmd.Run();
                lCmd.Close();
            }
        }

        /// <summary>
        /// Adds an unsaved user from the NewUser dialog; nothing reaches the database until Save.
        /// The name is checked against existing names case-sensitively, so "Ann Lee" and "ann lee"
        /// can both exist.
        /// </summary>
        private void b_NewUser_Click(object sender, EventArgs e)
        {
            NewUser lDialog = new NewUser();
            if (lDialog.ShowDialog(this) == DialogResult.Cancel) { return; }

            foreach (User lSearch in mUsers)
            {
                if (string.Compare(lSearch.Name, lDialog.NewName, false) == 0)
                {
                    MessageBox.Show(this, "A user with that name already exists.");
                    return;
                }
            }

            // The null division leaves HasDivision false. Without a key IsNew is true, and the
            // constructor makes the first login name candidate.
            User lUser = new User(lDialog.NewName, lDialog.NewPassword, lDialog.NewEmail, lDialog.IsActive, null);
            // Each default permission is new and allowed, so Save inserts it. Password, general
            // documents and access groups are always added; login only for an active user.
            SPerm lPerm = new SPerm(Permissions.kPassword, Permissions.EPermType.eAllow, true);
            lUser.Add(lPerm);
            lPerm = new SPerm(Permissions.kDocs_General, Permissions.EPermType.eAllow, true);
            lUser.Add(lPerm);
            lPerm = new SPerm(Permissions.kAccessGroups, Permissions.EPermType.eAllow, true);
            lUser.Add(lPerm);
            if (lDialog.IsActive)
            {
                lPerm = new SPerm(Permissions.kLogin, Permissions.EPermType.eAllow, true);
                lUser.Add(lPerm);
            }
            mUsers.Add(lUser);
            // An inactive new user stays in mUsers but is not listed while cb_ShowAllUsers is
            // unchecked.
            BuildUserList(lUser);
        }

        /// <summary>
        /// Records a checkbox change on the selected user. With no user selected it does nothing.
        /// </summary>
        protected void SetPerm(string inName, bool inAllow)
        {
            User lUser = CurrentUser;
            if (lUser != null) { lUser.SetPerm(inName, inAllow); }
        }

        /// <summary>
        /// In-memory copy of one users row plus its pending edits. The setters for Name, Email,
        /// Active, Division and PELicense raise a change flag, while the constructors set fields
        /// directly, so only edits made after loading count as changes. A null Key means the user
        /// has not been inserted yet.
        /// </summary>
        protected class User
        {
            /// <summary>
            /// Builds an existing user from a row of the LoadUsers query, which must include
            /// PolyExaminerLic. The employee name is queried at once.
            /// </summary>
            public User(ConnMgr inConnMgr, DataRow inRow)
            {
                mKey = new PrimaryKey(inRow, EOwner.eUnknown);
                mName = inRow["FullName"] as string;
                mPELicense = inRow["PolyExaminerLic"] as string;
                mLoginName = inRow["LoginName"] as string;
                mEmail = inRow["Email"] as string;
                mActive = Query.ExtractBool(inRow, "Active", false);
                if (!inRow.IsNull("FK_Divisions"))
                {
                    mDivision = new PrimaryKey(inRow, "FK_Divisions", EOwner.eUnknown);
                }
                if (!inRow.IsNull("FK_Employees"))
                {
                    mEmployeeKey = new PrimaryKey(inRow, "FK_Employees", EOwner.eUnknown);
                }
                LoadEmployeeName(inConnMgr);
            }

            /// <summary>
            /// Builds a user that exists only in memory: no key, no employee, and a generated login
            /// name.
            /// </summary>
            public User(string inName, string inPassword, string inEmail, bool inActive, PrimaryKey inDivision)
            {
                mName = inName;
                mEmail = inEmail;
                mNewPassword = inPassword;
                mActive = inActive;
                mDivision = inDivision;
                GenLoginName();
            }

            /// <summary>
            /// Makes a login candidate from the first space-separated word of the name: lowercased,
            /// hyphens removed and cut to 14 characters. From the second call on, the number of
            /// earlier calls is added as a suffix. Example: "Mary-Jo Smith" gives maryjo, then
            /// maryjo1, then maryjo2.
            /// </summary>
            public void GenLoginName()
            {
                char[] lSeps = new char[1];
                lSeps[0] = ' ';
                mLoginName = mName.Split(lSeps)[0].ToLower();
                mLoginName = mLoginName.Replace("-", "");
                if (mLoginName.Length > 14) { mLoginName = mLoginName.Substring(0, 14); }
                if (mLoginNameTries > 0) { mLoginName += mLoginNameTries.ToString(); }
                mLoginNameTries++;
            }

            public ArrayList Perms
            {
                get { return mPerms; }
            }

            public void Add(SPerm inPerm)
            {
                if (mPerms == null) { mPerms = new ArrayList(); }
                mPerms.Add(inPerm);
            }

            /// <summary>
            /// Returns the first permission whose name matches exactly, case-sensitive, or null
            /// when none does.
            /// </summary>
            public SPerm GetPerm(string inName)
            {
                if (mPerms == null) { return null; }
                foreach (SPerm lPerm in mPerms)
                {
                    if (string.Compare(lPerm.Name, inName, false) == 0)
                    {
                        return lPerm;
                    }
                }
                return null;
            }

            /// <summary>
            /// A missing entry is created as new. An existing entry only gets a new NewType and
            /// keeps its stored Type for the comparison at save.
            /// </summary>
            public void SetPerm(string inName, bool inAllowed)
            {
                Permissions.EPermType lType = (inAllowed ? Permissions.EPermType.eAllow : Permissions.EPermType.eNone);
                SPerm lPerm = GetPerm(inName);
                if (lPerm == null)
                {
                    lPerm = new SPerm(inName, lType, true);
                    Add(lPerm);
                    return;
                }
                lPerm.NewType = lType;
            }

            /// <summary>
            /// Judged by NewType, so pending edits count; only eAllow returns true.
            /// </summary>
            public bool Allowed(string inName)
            {
                SPerm lPerm = GetPerm(inName);
                if (lPerm == null) { return false; }
                return lPerm.NewType == Permissions.EPermType.eAllow;
            }

            public bool IsNew
            {
                get { return mKey == null; }
            }

            public PrimaryKey Key
            {
                get { return mKey; }
                set { mKey = value; }
            }

            public bool HasDivision
            {
                get { return mDivision != null; }
            }

            public bool ChangeDivision
            {
                get { return mChangeDivision; }
            }

            public PrimaryKey Division
            {
                get { return mDivision; }
                // Setting null also counts as a change, and Save writes it as a null FK_Divisions.
                set { mDivision = value; mChangeDivision = true; }
            }

            public bool HasEmployee
            {
                get { return mEmployeeKey != null; }
            }

            public bool ChangeEmployee
            {
                get { return mChangeEmployee; }
            }

            public string EmployeeName
            {
                get { return mEmployeeName; }
            }

            public PrimaryKey EmployeeKey
            {
                get { return mEmployeeKey; }
            }

            public void SetEmployeeKey(ConnMgr inConnMgr, PrimaryKey inKey)
            {
                mEmployeeKey = inKey;
                mChangeEmployee = true;
                LoadEmployeeName(inConnMgr);
            }

            /// <summary>
            /// Takes the display name from the caller instead of querying for it.
            /// </summary>
            public void SetEmployeeKey(ConnMgr inConnMgr, PrimaryKey inKey, string inEmployeeName)
            {
                mEmployeeKey = inKey;
                mChangeEmployee = true;
                mEmployeeName = inEmployeeName;
            }

            /// <summary>
            /// Sets the display name to "LastName, FirstName". It stays empty when there is no
            /// employee key or the lookup does not return exactly one row.
            /// </summary>
            private void LoadEmployeeName(ConnMgr inConnMgr)
            {
                mEmployeeName = "";
                if (mEmployeeKey == null)
                {
                    return;
                }
                string lCmdStr = "SELECT LastName, FirstName FROM employees WHERE " + PrimaryKey.WhereClause;
                Query lQry = new Query(inConnMgr, lCmdStr, "employees", false);
                mEmployeeKey.AddWhereParms(lQry);
                DataTable lTable = lQry.Run();
                lQry.Close();
                if (lTable.Rows.Count != 1) { return; }
                mEmployeeName = (lTable.Rows[0]["LastName"] as string) + ", " + (lTable.Rows[0]["FirstName"] as string);
            }

            public bool Active
            {
                get { return mActive; }
                set { mActive = value; mChangeActive = true; }
            }

            public bool ChangeActive
            {
                get { return mChangeActive; }
            }

            public string LoginName
            {
                get { return mLoginName; }
                set { mLoginName = value; }
            }

            public string Name
            {
                get { return mName; }
                set { mName = value; mChangeName = true; }
            }

            public bool ChangeName
            {
                get { return mChangeName; }
            }

            public string PELicense
            {
                get { return mPELicense; }
                set { mPELicense = value; mChangePELicense = true; }
            }

            public bool ChangePELicense
            {
                get { return mChangePELicense; }
            }

            public string Email
            {
                get { return mEmail; }
                set { mEmail = value; mChangeEmail = true; }
            }

            public bool ChangeEmail
            {
                get { return mChangeEmail; }
            }

            /// <summary>
            /// A non-null value means a password waits to be applied at save; there is no separate
            /// change flag for it.
            /// </summary>
            public string NewPassword
            {
                get { return mNewPassword; }
                set { mNewPassword = value; }
            }

            /// <summary>
            /// The list box shows each user through this.
            /// </summary>
            public override string ToString()
            {
                return mName;
            }

            private PrimaryKey mKey;
            private bool mActive;
            private bool mChangeActive;
            private string mEmail;
            private bool mChangeEmail;
            private string mName;
            private bool mChangeName;
            private string mPELicense;
            private bool mChangePELicense;
            private string mNewPassword;
            private PrimaryKey mDivision;
            private bool mChangeDivision;
            private ArrayList mPerms;

            private string mEmployeeName;
            private PrimaryKey mEmployeeKey;
            private bool mChangeEmployee;
            private string mLoginName;
            private int mLoginNameTries;
        }

        /// <summary>
        /// Permission entry that keeps the loaded Type from the base class next to an editable
        /// NewType. IsNew marks entries with no permissions row yet, which picks INSERT or UPDATE
        /// at save.
        /// </summary>
        protected class SPerm : Permissions.SPerm<Permissions.EPermType, string>
        {
            public SPerm(string inName, Permissions.EPermType inType, bool inNew)
                : base(inName, inType, null)
            {
                mNewType = inType;
                mNew = inNew;
            }

            public Permissions.EPermType NewType
            {
                get { return mNewType; }
                set { mNewType = value; }
            }

            public bool IsNew
            {
                get { return mNew; }
                set { mNew = value; }
            }

            private bool mNew;
            private Permissions.EPermType mNewType;
        }

        /// <summary>
        /// Stores the password as pending on the selected user. Save applies it through CREATE USER
        /// or SET PASSWORD.
        /// </summary>
        private void b_Password_Click(object sender, EventArgs e)
        {
            if (CurrentUser == null) { return; }
            ChangePassword lDialog = new ChangePassword();
            if (lDialog.ShowDialog() == DialogResult.Cancel) { return; }
            CurrentUser.NewPassword = lDialog.Password;
        }

        private void cb_ManageUsers_CheckedChanged(object sender, EventArgs e)
        {

        }

        private ConnMgr mConnMgr;
        /// <summary>
        /// Every loaded and newly added user, shown by the filter or not; Save walks this list.
        /// </summary>
        private ArrayList mUsers;
        private ArrayList mPermUIMap;
        /// <summary>
        /// True while UpdatePermissionsUI fills the controls.
        /// </summary>
        private bool mUpdatingUI;

        /// <summary>
        /// Renames the selected user in memory and rebuilds the list so the new name shows. The
        /// login name stays as it was.
        /// </summary>
        private void lb_Users_DoubleClick(object sender, EventArgs e)
        {
            User lUser = CurrentUser;
            if (lUser == null) { return; }
            GetString lDialog = new GetString(GetString.EButtonStyle.eOKCancel, "Change User's Name", "Enter this user's new name:", lUser.Name);
            if (lDialog.ShowDialog(this) == DialogResult.Cancel) { return; }
            lUser.Name = lDialog.String;
            BuildUserList(lUser);
        }

        /// <summary>
        /// Copies every text change into the selected user's email.
        /// </summary>
        private void t_Email_TextChanged(object sender, EventArgs e)
        {
            User lUser = CurrentUser;
            if (lUser == null) { return; }
            lUser.Email = t_Email.Text;
        }

        private void cb_Active_CheckedChanged(object sender, EventArgs e)
        {
            if (mUpdatingUI) { return; }
            User lUser = CurrentUser;
            if (lUser == null) { return; }
            lUser.Active = cb_Active.Checked;
        }

        /// <summary>
        /// Maps the combo box selection to the user's division, and no selection clears it.
        /// SelectedValue is cast to long to match the key column bound in LoadUsers.
        /// </summary>
        private void cb_Division_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mUpdatingUI) { return; }
            User lUser = CurrentUser;
            if (lUser == null) { return; }
            if (cb_Division.SelectedValue == null) { lUser.Division = null; return; }
            lUser.Division = new PrimaryKey((long)cb_Division.SelectedValue, EOwner.eUnknown);
        }

        /// <summary>
        /// Opens the picker with the current employee preselected, then stores the chosen key and
        /// name. The label is set here directly because UpdatePermissionsUI is not called.
        /// </summary>
        private void b_SelEmployee_Click(object sender, EventArgs e)
        {
            User lUser = CurrentUser;
            if (lUser == null) { return; }
            PickEmployee lDialog = new PickEmployee(mConnMgr, true, lUser.EmployeeKey);
            if (lDialog.ShowDialog(this) == DialogResult.Cancel) { return; }
            lUser.SetEmployeeKey(mConnMgr, lDialog.Selection, lDialog.SelectionName);
            l_Employee.Text = lUser.EmployeeName;
        }

        /// <summary>
        /// Ignored during UpdatePermissionsUI; otherwise the text becomes a pending license change.
        /// </summary>
        private void t_PolyExaminerLicense_TextChanged(object sender, EventArgs e)
        {
            if (mUpdatingUI) { return; }
            if (CurrentUser == null) { return; }
            CurrentUser.PELicense = t_PolyExaminerLicense.Text;
        }

        /// <summary>
        /// Edits the polygraph, EyeDetect and VerifEye assignments of a saved user. Rows go to
        /// poly_assignments as soon as the dialog is accepted, not at Save. A user not yet saved
        /// has no key, so the button does nothing for them.
        /// </summary>
        private void b_PolyAssignments_Click(object sender, EventArgs e)
        {
            if ((CurrentUser == null) || (CurrentUser.Key == null)) { return; }

            // Kept in a field so HandleAddAssignment, called from the dialog's extra button, can
            // add rows to it.
            mAssignmentsDialog = new PKListDialog("Polygraph/EyeDetect/VerifEye Assignments", "Select specific assignments for " + CurrentUser.Name, false, true);
            mAssignmentsDialog.Checkboxes = true;
            mAssignmentsDialog.SetOtherButton("Add...", new EventHandler(HandleAddAssignment));
            mAssignmentsDialog.AddColumn("Assignment");

            // Each join matches only when Owner equals that table's owner code passed below, so
            // each row has at most one name column filled and the rest null.
            string lQuery = "SELECT poly_assignments.PK_Index, poly_assignments.Owner, poly_assignments.OwnerKey,divisions.Name AS DivName, clients.Name AS ClientName, contracts.Name AS ContractName, sites.Name AS SiteName " +
                "FROM poly_assignments " +
                "LEFT JOIN divisions ON poly_assignments.Owner=@DivOwner AND divisions.PK_Index=poly_assignments.OwnerKey " +
                "LEFT JOIN clients ON poly_assignments.Owner=@ClientOwner AND clients.PK_Index=poly_assignments.OwnerKey " +
                "LEFT JOIN contracts ON poly_assignments.Owner=@ContractOwner AND contracts.PK_Index=poly_assignments.OwnerKey " +
                "LEFT JOIN sites ON poly_assignments.Owner=@SiteOwner AND sites.PK_Index=poly_assignments.OwnerKey " +
                "WHERE FK_User=@FK_User";
            Query lQry = new Query(mConnMgr, lQuery, "poly_assignments", false);
            lQry.AddInputParameter("@FK_User", CurrentUser.Key);
            lQry.AddInputParameter("@DivOwner", (int)PrimaryKey.EOwner.eDivision);
            lQry.AddInputParameter("@ClientOwner", (int)PrimaryKey.EOwner.eClient);
            lQry.AddInputParameter("@ContractOwner", (int)PrimaryKey.EOwner.eContract);
            lQry.AddInputParameter("@SiteOwner", (int)PrimaryKey.EOwner.eSite);
            DataTable lTable = lQry.Run();
            lQry.Close();
            foreach (DataRow lRow in lTable.Rows)
            {
                // Takes the first non-empty name, trying site, then contract, then client, then
                // division.
                string lName = lRow["SiteName"] as string;
                if (string.IsNullOrEmpty(lName)) { lName = lRow["ContractName"] as string; }
                if (string.IsNullOrEmpty(lName)) { lName = lRow["ClientName"] as string; }
                if (string.IsNullOrEmpty(lName)) { lName = lRow["DivName"] as string; }
                PKListItem<ValueTuple<PrimaryKey.EOwner, PrimaryKey>> lItem = new PKListItem<ValueTuple<EOwner, PrimaryKey>>(lRow, lName);
                lItem.Data = new ValueTuple<EOwner, PrimaryKey>((PrimaryKey.EOwner)(int)lRow["Owner"], new PrimaryKey(lRow, "OwnerKey", EOwner.eUnknown));
                // Existing assignments start checked; unchecking one deletes its row on OK.
                lItem.Checked = true;
                mAssignmentsDialog.AddRow(lItem);
            }

            if (mAssignmentsDialog.ShowDialog(this) == DialogResult.Cancel) { return; }

            NonQuery lCmd = new NonQuery(mConnMgr);
            foreach (PKListItem<ValueTuple<EOwner, PrimaryKey>> lItem in mAssignmentsDialog.GetAllItems())
            {
                // An unchecked item with no key was added in this session and never stored, so it
                // is skipped.
                if (!lItem.Checked)
                {
                    if (lItem.Key != null)
                    {
                        lQuery = "DELETE FROM poly_assignments WHERE PK_Index=@PK_Index";
                        lCmd.Reset(lQuery);
                        lCmd.AddInputParameter("@PK_Index", lItem.Key);
                        lCmd.Run();
                    }
                    continue;
                }

                // Checked items with a key are rewritten with their values, and items without a
                // key are inserted.
                lQuery = (lItem.Key == null) ? "INSERT" : "UPDATE";
                lQuery += " poly_assignments SET FK_User=@FK_User, Owner=@Owner, OwnerKey=@OwnerKey";
                if (lItem.Key != null) { lQuery += " WHERE " + PrimaryKey.WhereClause; }
                lCmd.Reset(lQuery);
                if (lItem.Key != null) { lItem.Key.AddWhereParms(lCmd); }
                lCmd.AddInputParameter("@FK_User", CurrentUser.Key);
                lCmd.AddInputParameter("@Owner", (object)lItem.Data.Item1);
                lCmd.AddInputParameter("@OwnerKey", lItem.Data.Item2);
                lCmd.Run();
            }
            lCmd.Close();
        }

        /// <summary>
        /// Adds a checked row for the most specific choice in the picker: site before contract
        /// before client before division. If the picker returns none of these, the row has an empty
        /// name, owner eUnknown and a null key. The null key makes the OK handling insert it.
        /// </summary>
        private void HandleAddAssignment(object sender, EventArgs e)
        {
            PickContractSite lDialog = new PickContractSite(mConnMgr, Contract.EContractType.ePolygraph, EOwner.eUnknown, false);
            if (lDialog.ShowDialog(this) == DialogResult.Cancel) { return; }

            string lName = "";
            EOwner lOwner = EOwner.eUnknown;
            PrimaryKey lKey = null;

            if (lDialog.SiteKey != null)
            {
                lName = lDialog.SiteName;
                lOwner = EOwner.eSite;
                lKey = lDialog.SiteKey;
            }
            else if (lDialog.ContractKey != null) 
            {
                lName = lDialog.ContractName;
                lOwner = EOwner.eContract;
                lKey = lDialog.ContractKey;
            }
            else if (lDialog.ClientKey != null)
            {
                lName = lDialog.ClientName;
                lOwner = EOwner.eClient;
                lKey = lDialog.ClientKey;
            }
            else if (lDialog.DivisionKey != null)
            {
                lName = lDialog.DivisionName;
                lOwner = EOwner.eDivision;
                lKey = lDialog.DivisionKey;
            }

            PKListItem<ValueTuple<EOwner, PrimaryKey>> lItem = new PKListItem<ValueTuple<EOwner, PrimaryKey>>(lName);
            lItem.Data = new ValueTuple<EOwner, PrimaryKey>(lOwner, lKey);
            lItem.Checked = true;
            mAssignmentsDialog.AddRow(lItem);

        }

        private void label26_Click(object sender, EventArgs e)
        {

        }
        private PKListDialog mAssignmentsDialog;
    }
}
