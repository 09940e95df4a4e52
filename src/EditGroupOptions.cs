/*
 * A dialog that loads one group's display-field bitmask, email options and group options from the
 * database into checkboxes and a combo box, then writes the user's choices back when Save is
 * clicked. The constructor checks the group key, builds the controls, stores the connection, key
 * and UI reference, and then calls LoadData. LoadData reads a single row that joins empgroups with
 * an optional per-user, per-UIRef preferences row, and uses the preferences DisplayFields when one
 * exists. b_Save_Click rebuilds the same bitmasks from the controls, updates the preferences row
 * only if LoadData found one, and always updates the empgroups row. The CheckedChanged and
 * SelectedIndexChanged handlers keep dependent controls enabled or disabled as the user edits.
 */
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HQ
{
    public class EditGroupOptions : Form
    {
        /// <summary>
        /// Shared by the load and save statements; its UserKey also picks which user's preferences
        /// row is read.
        /// </summary>
        private ConnMgr mConnMgr;
        /// <summary>
        /// Never null after construction; it identifies the empgroups row in both LoadData and
        /// b_Save_Click.
        /// </summary>
        private PrimaryKey mGroupKey;
        /// <summary>
        /// Together with the current user, selects which empgroupprefs row applies.
        /// </summary>
        private long mUIRef;
        /// <summary>
        /// Null unless LoadData found a matching empgroupprefs row; b_Save_Click uses this to
        /// decide whether to update preferences at all.
        /// </summary>
        private PrimaryKey mPrefsKey;
        private GroupBox groupBox1;
        private Button b_Save;
        private Button b_Cancel;
        private CheckBox c_NameLF;
        private CheckBox c_NameFL;
        private CheckBox c_LastName;
        private CheckBox c_FirstName;
        private CheckBox c_MiddleName;
        private CheckBox c_DOB;
        private CheckBox c_SSN;
        private CheckBox c_HireDate;
        private CheckBox c_TermDate;
        private CheckBox c_Comments;
        private CheckBox c_EmployeeID;
        private CheckBox c_Gender;
        private CheckBox c_User;
        private GroupBox groupBox2;
        private CheckBox cb_HoldOnVerify;
        private CheckBox cb_ReportOnVerify;
        private CheckBox c_Age;
        private CheckBox c_ArchiveToHistory;
        private CheckBox c_AppManager;
        private CheckBox c_CSIntegration;
        private CheckBox c_AppDate;
        private CheckBox c_Rating;
        private CheckBox c_MaxHours;
        private CheckBox c_Accomodations;
        private CheckBox c_EmpType;
        private CheckBox c_PayType;
        private CheckBox c_Classification;
        private CheckBox c_Status;
        private CheckBox c_Rehire;
        private CheckBox c_AcaIntegration;
        private CheckBox c_Division;
        private GroupBox groupBox3;
        private CheckBox c_LMDate;
        private CheckBox c_LMCheckDate;
        private CheckBox c_LMCheckNum;
        private CheckBox c_LMPSB50;
        private CheckBox c_LMStatus;
        /// <summary>
        /// Its four items are ordered so that indexes 0 to 3 match the enum mapping in LoadData and
        /// b_Save_Click; selecting the last item enables t_EmailDescr.
        /// </summary>
        private ComboBox cb_EmailOptions;
        private CheckBox c_EmailAddr;
        private TextBox t_EmailDescr;
        private System.ComponentModel.Container components;

        public EditGroupOptions(ConnMgr inConnMgr, PrimaryKey inGroupKey, long inUIRef)
        {
            // The check runs before InitializeComponent, so a missing key fails without building
            // any controls.
            if (inGroupKey == null)
            {
                throw new Exception("Invalid group key.  The group may need to be saved before accessing Group Options.");
            }

            // Must come before LoadData, which sets the state of these controls.
            InitializeComponent();

            mConnMgr = inConnMgr;
            mGroupKey = inGroupKey;
            mUIRef = inUIRef;

            // Setting Checked and SelectedIndex in LoadData fires the change handlers, so
            // dependent controls are enabled to match the loaded data.
            LoadData();
        }

        protected void LoadData()
        {
            // The LEFT JOIN returns the group row even when no preferences row exists; the
            // empgroupprefs columns, including PrefsKey, then come back null.
            string sql = "SELECT Name, Options, empgroupprefs.PK_Index AS PrefsKey,EmailOptions, EmailDescr, " +
                "empgroupprefs.DisplayFields, empgroupprefs.SortColumn,empgroups.DisplayFields AS LegacyDisplayFields, " +
                "empgroups.SortColumn AS LegacySortColumn " +
                "FROM empgroups " +
                "LEFT JOIN empgroupprefs ON " +
                "empgroupprefs.FK_Groups=empgroups.PK_Index AND empgroupprefs.FK_User=@FK_User AND empgroupprefs.UIRef=@UIRef " +
                "WHERE empgroups." + PrimaryKey.WhereClause;

            Query qGroup = new Query(mConnMgr, sql, "empgroups", false);
            // Three parameter sets are bound: the group key for WHERE, the current user as
            // @FK_User, and the UI reference as @UIRef.
            mGroupKey.AddWhereParms(qGroup);
            mConnMgr.UserKey.AddWhereParms(qGroup, "@FK_User");
            qGroup.AddInputParameter("@UIRef", mUIRef);
            System.Data.DataTable groupTbl = qGroup.Run();
            qGroup.Close();
            // With no matching group, the controls keep their designer defaults and mPrefsKey
            // stays null.
            if (groupTbl.Rows.Count == 0)
            {
                return;
            }

            System.Data.DataRow row = groupTbl.Rows[0];

            // PrefsKey is null exactly when the join found no preferences row for this user and
            // UIRef.
            if (!row.IsNull("PrefsKey"))
            {
                mPrefsKey = new PrimaryKey(row, "PrefsKey", PrimaryKey.EOwner.eUnknown);
            }

            Groups.EDBFields DBFields = Groups.EDBFields.eNone;
            // Without a preferences row, the group's own DisplayFields column is used instead.
            if (row.IsNull("DisplayFields"))
            {
                DBFields = (Groups.EDBFields)((int)row["LegacyDisplayFields"]);
            }
            else
            {
                DBFields = (Groups.EDBFields)((int)row["DisplayFields"]);
            }

            // Each checkbox mirrors one bit. For example, a mask holding only eNameLF and eSSN
            // checks just c_NameLF and c_SSN.
            c_NameLF.Checked         = (DBFields & Groups.EDBFields.eNameLF) != 0;
            c_NameFL.Checked         = (DBFields & Groups.EDBFields.eNameFL) != 0;
            c_LastName.Checked       = (DBFields & Groups.EDBFields.eLastName) != 0;
            c_FirstName.Checked      = (DBFields & Groups.EDBFields.eFirstName) != 0;
            c_MiddleName.Checked     = (DBFields & Groups.EDBFields.eMiddleName) != 0;
            c_EmployeeID.Checked     = (DBFields & Groups.EDBFields.eEmployeeID) != 0;
            c_Gender.Checked         = (DBFields & Groups.EDBFields.eGender) != 0;
            c_DOB.Checked            = (DBFields & Groups.EDBFields.eDOB) != 0;
            c_SSN.Checked            = (DBFields & Groups.EDBFields.eSSN) != 0;
            c_HireDate.Checked       = (DBFields & Groups.EDBFields.eHireDate) != 0;
            c_TermDate.Checked       = (DBFields & Groups.EDBFields.eTermDate) != 0;
            c_AppDate.Checked        = (DBFields & Groups.EDBFields.eAppDate) != 0;
            c_Comments.Checked       = (DBFields & Groups.EDBFields.eComments) != 0;
            c_User.Checked           = (DBFields & Groups.EDBFields.eUser) != 0;
            c_Age.Checked            = (DBFields & Groups.EDBFields.eAge) != 0;
            c_Rehire.Checked         = (DBFields & Groups.EDBFields.eEligibleRehire) != 0;
            c_Status.Checked         = (DBFields & Groups.EDBFields.eStatus) != 0;
            c_Classification.Checked = (DBFields & Groups.EDBFields.eClassification) != 0;
            c_MaxHours.Checked       = (DBFields & Groups.EDBFields.eMaxHours) != 0;
            c_Rating.Checked         = (DBFields & Groups.EDBFields.eRating) != 0;
            c_PayType.Checked        = (DBFields & Groups.EDBFields.eSalary) != 0;
            c_EmpType.Checked        = (DBFields & Groups.EDBFields.eType) != 0;
            c_Accomodations.Checked  = (DBFields & Groups.EDBFields.eAccomodations) != 0;
            c_Division.Checked       = (DBFields & Groups.EDBFields.eDivision) != 0;
            c_EmailAddr.Checked      = (DBFields & Groups.EDBFields.eEmailAddress) != 0;
            // Checking c_EmailAddr here fires its handler, which enables the combo and selects
            // index 0 if nothing is selected. The branch below then overrides that index, which in
            // turn updates t_EmailDescr through SelectedIndexChanged.
            if (c_EmailAddr.Checked)
            {
                t_EmailDescr.Text = row["EmailDescr"] as string;
                Groups.EEmailOptions emailOptions = (Groups.EEmailOptions)((int)row["EmailOptions"]);
                // eShowAll is matched by equality and the rest by bit tests in this order. A value
                // with both the newest and oldest bits selects index 1, and a value matching none
                // of them leaves the index at 0.
                if (emailOptions == Groups.EEmailOptions.eShowAll)
                {
                    cb_EmailOptions.SelectedIndex = 0;
                }
                else if ((emailOptions & Groups.EEmailOptions.eShowNewest) != 0)
                {
                    cb_EmailOptions.SelectedIndex = 1;
                }
                else if ((emailOptions & Groups.EEmailOptions.eShowOldest) != 0)
                {
                    cb_EmailOptions.SelectedIndex = 2;
                }
                else if ((emailOptions & Groups.EEmailOptions.eMatchDescr) != 0)
                {
                    cb_EmailOptions.SelectedIndex = 3;
                }
            }

            c_LMCheckDate.Checked = (DBFields & Groups.EDBFields.eLMCheckDate) != 0;
            c_LMCheckNum.Checked  = (DBFields & Groups.EDBFields.eLMCheckNum)  != 0;
            c_LMDate.Checked      = (DBFields & Groups.EDBFields.eLMDate)      != 0;
            c_LMPSB50.Checked     = (DBFields & Groups.EDBFields.eLMPSB50)     != 0;
            c_LMStatus.Checked    = (DBFields & Groups.EDBFields.eLMStatus)    != 0;

            // Group options always come from the empgroups row, never from preferences.
            Groups.EOptions options = (Groups.EOptions)((int)row["Options"]);
            cb_ReportOnVerify.Checked = (options & Groups.EOptions.eReportOnVerify) != 0;
            cb_HoldOnVerify.Checked   = (options & Groups.EOptions.eHoldVerify) != 0;
            c_ArchiveToHistory.Checked = (options & Groups.EOptions.eArchiveOnRemove) != 0;
            c_AppManager.Checked      = (options & Groups.EOptions.eAppManager) != 0;
            c_CSIntegration.Checked   = (options & Groups.EOptions.eCSIntegration) != 0;
            c_AcaIntegration.Checked  = (options & Groups.EOptions.eAcaIntegration) != 0;
        }

        /// <summary>
        /// Disposes designer components only on an explicit dispose, then lets the base Form
        /// release the controls.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text, positions and combo items come from the form's resources. The same method also
        /// wires the four event handlers. Because b_Cancel has DialogResult.Cancel and is the
        /// CancelButton, cancelling closes the dialog without writing anything.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditGroupOptions));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.c_Division = new System.Windows.Forms.CheckBox();
            this.c_Rating = new System.Windows.Forms.CheckBox();
            this.c_MaxHours = new System.Windows.Forms.CheckBox();
            this.c_Accomodations = new System.Windows.Forms.CheckBox();
            this.c_EmpType = new System.Windows.Forms.CheckBox();
            this.c_PayType = new System.Windows.Forms.CheckBox();
            this.c_Classification = new System.Windows.Forms.CheckBox();
            this.c_Status = new System.Windows.Forms.CheckBox();
            this.c_Rehire = new System.Windows.Forms.CheckBox();
            this.c_AppDate = new System.Windows.Forms.CheckBox();
            this.c_Age = new System.Windows.Forms.CheckBox();
            this.c_User = new System.Windows.Forms.CheckBox();
            this.c_Gender = new System.Windows.Forms.CheckBox();
            this.c_EmployeeID = new System.Windows.Forms.CheckBox();
            this.c_Comments = new System.Windows.Forms.CheckBox();
            this.c_TermDate = new System.Windows.Forms.CheckBox();
            this.c_HireDate = new System.Windows.Forms.CheckBox();
            this.c_SSN = new System.Windows.Forms.CheckBox();
            this.c_DOB = new System.Windows.Forms.CheckBox();
            this.c_MiddleName = new System.Windows.Forms.CheckBox();
            this.c_FirstName = new System.Windows.Forms.CheckBox();
            this.c_LastName = new System.Windows.Forms.CheckBox();
            this.c_NameFL = new System.Windows.Forms.CheckBox();
            this.c_NameLF = new System.Windows.Forms.CheckBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.t_EmailDescr = new System.Windows.Forms.TextBox();
            this.cb_EmailOptions = new System.Windows.Forms.ComboBox();
            this.c_EmailAddr = new System.Windows.Forms.CheckBox();
            this.c_AcaIntegration = new System.Windows.Forms.CheckBox();
            this.c_CSIntegration = new System.Windows.Forms.CheckBox();
            this.c_AppManager = new System.Windows.Forms.CheckBox();
            this.c_ArchiveToHistory = new System.Windows.Forms.CheckBox();
            this.cb_HoldOnVerify = new System.Windows.Forms.CheckBox();
            this.cb_ReportOnVerify = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.c_LMDate = new System.Windows.Forms.CheckBox();
            this.c_LMCheckDate = new System.Windows.Forms.CheckBox();
            this.c_LMCheckNum = new System.Windows.Forms.CheckBox();
            this.c_LMPSB50 = new System.Windows.Forms.CheckBox();
            this.c_LMStatus = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.c_Division);
            this.groupBox1.Controls.Add(this.c_Rating);
            this.groupBox1.Controls.Add(this.c_MaxHours);
            this.groupBox1.Controls.Add(this.c_Accomodations);
            this.groupBox1.Controls.Add(this.c_EmpType);
            this.groupBox1.Controls.Add(this.c_PayType);
            this.groupBox1.Controls.Add(this.c_Classification);
            this.groupBox1.Controls.Add(this.c_Status);
            this.groupBox1.Controls.Add(this.c_Rehire);
            this.groupBox1.Controls.Add(this.c_AppDate);
            this.groupBox1.Controls.Add(this.c_Age);
            this.groupBox1.Controls.Add(this.c_User);
            this.groupBox1.Controls.Add(this.c_Gender);
            this.groupBox1.Controls.Add(this.c_EmployeeID);
            this.groupBox1.Controls.Add(this.c_Comments);
            this.groupBox1.Controls.Add(this.c_TermDate);
            this.groupBox1.Controls.Add(this.c_HireDate);
            this.groupBox1.Controls.Add(this.c_SSN);
            this.groupBox1.Controls.Add(this.c_DOB);
            this.groupBox1.Controls.Add(this.c_MiddleName);
            this.groupBox1.Controls.Add(this.c_FirstName);
            this.groupBox1.Controls.Add(this.c_LastName);
            this.groupBox1.Controls.Add(this.c_NameFL);
            this.groupBox1.Controls.Add(this.c_NameLF);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // c_Division
            // 
            resources.ApplyResources(this.c_Division, "c_Division");
            this.c_Division.Name = "c_Division";
            // 
            // c_Rating
            // 
            resources.ApplyResources(this.c_Rating, "c_Rating");
            this.c_Rating.Name = "c_Rating";
            // 
            // c_MaxHours
            // 
            resources.ApplyResources(this.c_MaxHours, "c_MaxHours");
            this.c_MaxHours.Name = "c_MaxHours";
            // 
            // c_Accomodations
            // 
            resources.ApplyResources(this.c_Accomodations, "c_Accomodations");
            this.c_Accomodations.Name = "c_Accomodations";
            // 
            // c_EmpType
            // 
            resources.ApplyResources(this.c_EmpType, "c_EmpType");
            this.c_EmpType.Name = "c_EmpType";
            // 
            // c_PayType
            // 
            resources.ApplyResources(this.c_PayType, "c_PayType");
            this.c_PayType.Name = "c_PayType";
            // 
            // c_Classification
            // 
            resources.ApplyResources(this.c_Classification, "c_Classification");
            this.c_Classification.Name = "c_Classification";
            // 
            // c_Status
            // 
            resources.ApplyResources(this.c_Status, "c_Status");
            this.c_Status.Name = "c_Status";
            // 
            // c_Rehire
            // 
            resources.ApplyResources(this.c_Rehire, "c_Rehire");
            this.c_Rehire.Name = "c_Rehire";
            // 
            // c_AppDate
            // 
            resources.ApplyResources(this.c_AppDate, "c_AppDate");
            this.c_AppDate.Name = "c_AppDate";
            // 
            // c_Age
            // 
            resources.ApplyResources(this.c_Age, "c_Age");
            this.c_Age.Name = "c_Age";
            // 
            // c_User
            // 
            resources.ApplyResources(this.c_User, "c_User");
            this.c_User.Name = "c_User";
            // 
            // c_Gender
            // 
            resources.ApplyResources(this.c_Gender, "c_Gender");
            this.c_Gender.Name = "c_Gender";
            // 
            // c_EmployeeID
            // 
            resources.ApplyResources(this.c_EmployeeID, "c_EmployeeID");
            this.c_EmployeeID.Name = "c_EmployeeID";
            // 
            // c_Comments
            // 
            resources.ApplyResources(this.c_Comments, "c_Comments");
            this.c_Comments.Name = "c_Comments";
            // 
            // c_TermDate
            // 
            resources.ApplyResources(this.c_TermDate, "c_TermDate");
            this.c_TermDate.Name = "c_TermDate";
            // 
            // c_HireDate
            // 
            resources.ApplyResources(this.c_HireDate, "c_HireDate");
            this.c_HireDate.Name = "c_HireDate";
            // 
            // c_SSN
            // 
            resources.ApplyResources(this.c_SSN, "c_SSN");
            this.c_SSN.Name = "c_SSN";
            // 
            // c_DOB
            // 
            resources.ApplyResources(this.c_DOB, "c_DOB");
            this.c_DOB.Name = "c_DOB";
            // 
            // c_MiddleName
            // 
            resources.ApplyResources(this.c_MiddleName, "c_MiddleName");
            this.c_MiddleName.Name = "c_MiddleName";
            // 
            // c_FirstName
            // 
            resources.ApplyResources(this.c_FirstName, "c_FirstName");
            this.c_FirstName.Name = "c_FirstName";
            // 
            // c_LastName
            // 
            resources.ApplyResources(this.c_LastName, "c_LastName");
            this.c_LastName.Name = "c_LastName";
            // 
            // c_NameFL
            // 
            resources.ApplyResources(this.c_NameFL, "c_NameFL");
            this.c_NameFL.Name = "c_NameFL";
            // 
            // c_NameLF
            // 
            resources.ApplyResources(this.c_NameLF, "c_NameLF");
            this.c_NameLF.Name = "c_NameLF";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.t_EmailDescr);
            this.groupBox2.Controls.Add(this.cb_EmailOptions);
            this.groupBox2.Controls.Add(this.c_EmailAddr);
            this.groupBox2.Controls.Add(this.c_AcaIntegration);
            this.groupBox2.Controls.Add(this.c_CSIntegration);
            this.groupBox2.Controls.Add(this.c_AppManager);
            this.groupBox2.Controls.Add(this.c_ArchiveToHistory);
            this.groupBox2.Controls.Add(this.cb_HoldOnVerify);
            this.groupBox2.Controls.Add(this.cb_ReportOnVerify);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // t_EmailDescr
            // 
            resources.ApplyResources(this.t_EmailDescr, "t_EmailDescr");
            this.t_EmailDescr.Name = "t_EmailDescr";
            // 
            // cb_EmailOptions
            // 
            resources.ApplyResources(this.cb_EmailOptions, "cb_EmailOptions");
            this.cb_EmailOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_EmailOptions.FormattingEnabled = true;
            this.cb_EmailOptions.Items.AddRange(new object[] {
            resources.GetString("cb_EmailOptions.Items"),
            resources.GetString("cb_EmailOptions.Items1"),
            resources.GetString("cb_EmailOptions.Items2"),
            resources.GetString("cb_EmailOptions.Items3")});
            this.cb_EmailOptions.Name = "cb_EmailOptions";
            this.cb_EmailOptions.SelectedIndexChanged += new System.EventHandler(this.cb_EmailOptions_SelectedIndexChanged);
            // 
            // c_EmailAddr
            // 
            resources.ApplyResources(this.c_EmailAddr, "c_EmailAddr");
            this.c_EmailAddr.Name = "c_EmailAddr";
            this.c_EmailAddr.CheckedChanged += new System.EventHandler(this.c_EmailAddr_CheckedChanged);
            // 
            // c_AcaIntegration
            // 
            resources.ApplyResources(this.c_AcaIntegration, "c_AcaIntegration");
            this.c_AcaIntegration.Name = "c_AcaIntegration";
            // 
            // c_CSIntegration
            // 
            resources.ApplyResources(this.c_CSIntegration, "c_CSIntegration");
            this.c_CSIntegration.Name = "c_CSIntegration";
            // 
            // c_AppManager
            // 
            resources.ApplyResources(this.c_AppManager, "c_AppManager");
            this.c_AppManager.Name = "c_AppManager";
            // 
            // c_ArchiveToHistory
            // 
            resources.ApplyResources(this.c_ArchiveToHistory, "c_ArchiveToHistory");
            this.c_ArchiveToHistory.Name = "c_ArchiveToHistory";
            // 
            // cb_HoldOnVerify
            // 
            resources.ApplyResources(this.cb_HoldOnVerify, "cb_HoldOnVerify");
            this.cb_HoldOnVerify.Name = "cb_HoldOnVerify";
            // 
            // cb_ReportOnVerify
            // 
            resources.ApplyResources(this.cb_ReportOnVerify, "cb_ReportOnVerify");
            this.cb_ReportOnVerify.Name = "cb_ReportOnVerify";
            this.cb_ReportOnVerify.CheckedChanged += new System.EventHandler(this.cb_ReportOnVerify_CheckedChanged);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.c_LMDate);
            this.groupBox3.Controls.Add(this.c_LMCheckDate);
            this.groupBox3.Controls.Add(this.c_LMCheckNum);
            this.groupBox3.Controls.Add(this.c_LMPSB50);
            this.groupBox3.Controls.Add(this.c_LMStatus);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // c_LMDate
            // 
            resources.ApplyResources(this.c_LMDate, "c_LMDate");
            this.c_LMDate.Name = "c_LMDate";
            // 
            // c_LMCheckDate
            // 
            resources.ApplyResources(this.c_LMCheckDate, "c_LMCheckDate");
            this.c_LMCheckDate.Name = "c_LMCheckDate";
            // 
            // c_LMCheckNum
            // 
            resources.ApplyResources(this.c_LMCheckNum, "c_LMCheckNum");
            this.c_LMCheckNum.Name = "c_LMCheckNum";
            // 
            // c_LMPSB50
            // 
            resources.ApplyResources(this.c_LMPSB50, "c_LMPSB50");
            this.c_LMPSB50.Name = "c_LMPSB50";
            // 
            // c_LMStatus
            // 
            resources.ApplyResources(this.c_LMStatus, "c_LMStatus");
            this.c_LMStatus.Name = "c_LMStatus";
            // 
            // EditGroupOptions
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditGroupOptions";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Rebuilds the bitmasks from the controls as the inverse of LoadData; every unchecked box
        /// leaves its bit clear, starting from eNone.
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e)
        {
            Groups.EDBFields DBFields = Groups.EDBFields.eNone;
            if (c_NameLF.Checked)         { DBFields |= Groups.EDBFields.eNameLF; }
            if (c_NameFL.Checked)         { DBFields |= Groups.EDBFields.eNameFL; }
            if (c_LastName.Checked)       { DBFields |= Groups.EDBFields.eLastName; }
            if (c_FirstName.Checked)      { DBFields |= Groups.EDBFields.eFirstName; }
            if (c_MiddleName.Checked)     { DBFields |= Groups.EDBFields.eMiddleName; }
            if (c_EmployeeID.Checked)     { DBFields |= Groups.EDBFields.eEmployeeID; }
            if (c_Gender.Checked)         { DBFields |= Groups.EDBFields.eGender; }
            if (c_DOB.Checked)            { DBFields |= Groups.EDBFields.eDOB; }
            if (c_SSN.Checked)            { DBFields |= Groups.EDBFields.eSSN; }
            if (c_HireDate.Checked)       { DBFields |= Groups.EDBFields.eHireDate; }
            if (c_TermDate.Checked)       { DBFields |= Groups.EDBFields.eTermDate; }
            if (c_AppDate.Checked)        { DBFields |= Groups.EDBFields.eAppDate; }
            if (c_Comments.Checked)       { DBFields |= Groups.EDBFields.eComments; }
            if (c_User.Checked)           { DBFields |= Groups.EDBFields.eUser; }
            if (c_Age.Checked)            { DBFields |= Groups.EDBFields.eAge; }
            if (c_Rehire.Checked)         { DBFields |= Groups.EDBFields.eEligibleRehire; }
            if (c_Status.Checked)         { DBFields |= Groups.EDBFields.eStatus; }
            if (c_Classification.Checked) { DBFields |= Groups.EDBFields.eClassification; }
            if (c_MaxHours.Checked)       { DBFields |= Groups.EDBFields.eMaxHours; }
            if (c_Rating.Checked)         { DBFields |= Groups.EDBFields.eRating; }
            if (c_PayType.Checked)        { DBFields |= Groups.EDBFields.eSalary; }
            if (c_EmpType.Checked)        { DBFields |= Groups.EDBFields.eType; }
            if (c_Accomodations.Checked)  { DBFields |= Groups.EDBFields.eAccomodations; }
            if (c_Division.Checked)       { DBFields |= Groups.EDBFields.eDivision; }
            // Stays eNone when the email field is unchecked or the combo has no selection.
            Groups.EEmailOptions emailOptions = Groups.EEmailOptions.eNone;
            if (c_EmailAddr.Checked)      
            {
                DBFields |= Groups.EDBFields.eEmailAddress;
                // This mapping is the inverse of the one in LoadData; index 3 selects eMatchDescr.
                switch(cb_EmailOptions.SelectedIndex)
                {
                    case 0: emailOptions = Groups.EEmailOptions.eShowAll; break;
                    case 1: emailOptions = Groups.EEmailOptions.eShowNewest; break;
                    case 2: emailOptions = Groups.EEmailOptions.eShowOldest; break;
                    case 3: emailOptions = Groups.EEmailOptions.eMatchDescr; break;
                }
            }

            if (c_LMCheckDate.Checked)    { DBFields |= Groups.EDBFields.eLMCheckDate; }
            if (c_LMCheckNum.Checked)     { DBFields |= Groups.EDBFields.eLMCheckNum; }
            if (c_LMDate.Checked)         { DBFields |= Groups.EDBFields.eLMDate; }
            if (c_LMPSB50.Checked)        { DBFields |= Groups.EDBFields.eLMPSB50; }
            if (c_LMStatus.Checked)       { DBFields |= Groups.EDBFields.eLMStatus; }

            Groups.EOptions options = Groups.EOptions.eNone;
            if (cb_ReportOnVerify.Checked) { options |= Groups.EOptions.eReportOnVerify; }
            if (cb_HoldOnVerify.Checked)   { options |= Groups.EOptions.eHoldVerify; }
            if (c_ArchiveToHistory.Checked){ options |= Groups.EOptions.eArchiveOnRemove; }
            if (c_AppManager.Checked)      { options |= Groups.EOptions.eAppManager; }
            if (c_CSIntegration.Checked)   { options |= Groups.EOptions.eCSIntegration; }
            if (c_AcaIntegration.Checked)  { options |= Groups.EOptions.eAcaIntegration; }

            string sql = null;
            NonQuery nqPrefs = null;
            // Preferences are only updated, never created here. Without an existing row, the
            // fields are written to empgroups alone.
            if (mPrefsKey != null)
            {
                sql = "UPDATE empgroupprefs SET DisplayFields=@DisplayFields WHERE " + PrimaryKey.WhereClause;
                nqPrefs = new NonQuery(mConnMgr, sql);
                mPrefsKey.AddWhereParms(nqPrefs);
                nqPrefs.AddInputParameter("@DisplayFields", (int)DBFields);
                nqPrefs.Run();
            }

            // The group row receives the same DisplayFields even when a preferences row was also
            // updated.
            sql = "UPDATE empgroups SET DisplayFields=@DisplayFields, Options=@Options, EmailOptions=@EmailOptions, EmailDescr=@EmailDescr WHERE " + PrimaryKey.WhereClause;
            // When the preferences update ran, the same NonQuery is reused through Reset instead
            // of creating a second one.
            if (nqPrefs == null)
            {
                nqPrefs = new NonQuery(mConnMgr, sql);
            }
            else
            {
                nqPrefs.Reset(sql);
            }
            mGroupKey.AddWhereParms(nqPrefs);
            nqPrefs.AddInputParameter("@DisplayFields", (int)DBFields);
            nqPrefs.AddInputParameter("@Options", (int)options);
            nqPrefs.AddInputParameter("@EmailOptions", (int)emailOptions);
            // The description is stored for any email option other than eNone, not only
            // eMatchDescr; otherwise an empty string is written.
            nqPrefs.AddInputParameter("@EmailDescr", emailOptions == Groups.EEmailOptions.eNone ? "" : t_EmailDescr.Text);
            nqPrefs.Run();
            nqPrefs.Close();

            // Setting OK before Close lets the caller of ShowDialog tell a save from a cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Hold on verify is only editable while Report on verify is checked.
        /// </summary>
        private void cb_ReportOnVerify_CheckedChanged(object sender, EventArgs e)
        {
            cb_HoldOnVerify.Enabled = cb_ReportOnVerify.Checked;
            // When Report is unchecked, Hold is also unchecked, so the next save leaves out
            // eHoldVerify.
            if (!cb_ReportOnVerify.Checked)
            {
                cb_HoldOnVerify.Checked = false;
            }
        }

        /// <summary>
        /// Enables the combo only while the email field is shown.
        /// </summary>
        private void c_EmailAddr_CheckedChanged(object sender, EventArgs e)
        {
            cb_EmailOptions.Enabled = c_EmailAddr.Checked;
            // Falls back to index 0 so a newly enabled combo always has a selection.
            if (cb_EmailOptions.Enabled && cb_EmailOptions.SelectedIndex < 0)
            {
                cb_EmailOptions.SelectedIndex = 0;
            }
            // The description box is enabled only for the last item, index 3 of 4, which maps to
            // eMatchDescr.
            t_EmailDescr.Enabled = cb_EmailOptions.Enabled && cb_EmailOptions.SelectedIndex == cb_EmailOptions.Items.Count - 1;
        }

        /// <summary>
        /// Applies the same enabling rule as the email checkbox handler whenever the selection
        /// changes.
        /// </summary>
        private void cb_EmailOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            t_EmailDescr.Enabled = cb_EmailOptions.Enabled && cb_EmailOptions.SelectedIndex == cb_EmailOptions.Items.Count - 1;
        }
    }
}
