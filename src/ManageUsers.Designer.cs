namespace HQ
{
    partial class ManageUsers
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageUsers));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cb_ShowAllUsers = new System.Windows.Forms.CheckBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tp_Users = new System.Windows.Forms.TabPage();
            this.label34 = new System.Windows.Forms.Label();
            this.cb_ManageDoors = new System.Windows.Forms.CheckBox();
            this.b_SelEmployee = new System.Windows.Forms.Button();
            this.label53 = new System.Windows.Forms.Label();
            this.l_Employee = new System.Windows.Forms.Label();
            this.cb_Division = new System.Windows.Forms.ComboBox();
            this.label43 = new System.Windows.Forms.Label();
            this.label42 = new System.Windows.Forms.Label();
            this.cb_Active = new System.Windows.Forms.CheckBox();
            this.label37 = new System.Windows.Forms.Label();
            this.t_Email = new System.Windows.Forms.TextBox();
            this.label28 = new System.Windows.Forms.Label();
            this.cb_Password = new System.Windows.Forms.CheckBox();
            this.label27 = new System.Windows.Forms.Label();
            this.cb_Superuser = new System.Windows.Forms.CheckBox();
            this.b_Password = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cb_ManageUsers = new System.Windows.Forms.CheckBox();
            this.cb_Login = new System.Windows.Forms.CheckBox();
            this.tp_General = new System.Windows.Forms.TabPage();
            this.c_BypassPmtReq = new System.Windows.Forms.CheckBox();
            this.c_AccessGroups = new System.Windows.Forms.CheckBox();
            this.c_DocsGeneral = new System.Windows.Forms.CheckBox();
            this.cb_DefOffenses = new System.Windows.Forms.CheckBox();
            this.cb_DefAuths = new System.Windows.Forms.CheckBox();
            this.cb_DefChecklist = new System.Windows.Forms.CheckBox();
            this.cb_DefFirearms = new System.Windows.Forms.CheckBox();
            this.cb_DefReceivables = new System.Windows.Forms.CheckBox();
            this.cb_DefAddrTypes = new System.Windows.Forms.CheckBox();
            this.cb_DefSkills = new System.Windows.Forms.CheckBox();
            this.cb_DefLicenses = new System.Windows.Forms.CheckBox();
            this.label45 = new System.Windows.Forms.Label();
            this.cb_DefDivisions = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cb_ManageServer = new System.Windows.Forms.CheckBox();
            this.label44 = new System.Windows.Forms.Label();
            this.cb_DefTestSuites = new System.Windows.Forms.CheckBox();
            this.tp_Employees = new System.Windows.Forms.TabPage();
            this.c_Restrictions = new System.Windows.Forms.CheckBox();
            this.c_RandomTests = new System.Windows.Forms.CheckBox();
            this.cb_NACHA = new System.Windows.Forms.CheckBox();
            this.cb_AAP = new System.Windows.Forms.CheckBox();
            this.cb_ForceRehire = new System.Windows.Forms.CheckBox();
            this.cb_Transfer = new System.Windows.Forms.CheckBox();
            this.cb_ChangeTitle = new System.Windows.Forms.CheckBox();
            this.cb_ChangeRank = new System.Windows.Forms.CheckBox();
            this.cb_CloseIRpts = new System.Windows.Forms.CheckBox();
            this.cb_CreateIRpts = new System.Windows.Forms.CheckBox();
            this.cb_ViewIRpts = new System.Windows.Forms.CheckBox();
            this.cb_CloseCStmts = new System.Windows.Forms.CheckBox();
            this.cb_ServeCStmts = new System.Windows.Forms.CheckBox();
            this.cb_CreateCStmts = new System.Windows.Forms.CheckBox();
            this.cb_ViewCStmts = new System.Windows.Forms.CheckBox();
            this.label22 = new System.Windows.Forms.Label();
            this.cb_EmpStatus = new System.Windows.Forms.CheckBox();
            this.label19 = new System.Windows.Forms.Label();
            this.cb_EmpCreate = new System.Windows.Forms.CheckBox();
            this.label18 = new System.Windows.Forms.Label();
            this.cb_EmpEdit = new System.Windows.Forms.CheckBox();
            this.label16 = new System.Windows.Forms.Label();
            this.cb_EmpView = new System.Windows.Forms.CheckBox();
            this.tp_Applicants = new System.Windows.Forms.TabPage();
            this.label6 = new System.Windows.Forms.Label();
            this.cb_AppStatus = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cb_AppCreate = new System.Windows.Forms.CheckBox();
            this.label8 = new System.Windows.Forms.Label();
            this.cb_AppEdit = new System.Windows.Forms.CheckBox();
            this.label17 = new System.Windows.Forms.Label();
            this.cb_AppView = new System.Windows.Forms.CheckBox();
            this.tp_Contractors = new System.Windows.Forms.TabPage();
            this.label20 = new System.Windows.Forms.Label();
            this.cb_ConStatus = new System.Windows.Forms.CheckBox();
            this.label21 = new System.Windows.Forms.Label();
            this.cb_ConCreate = new System.Windows.Forms.CheckBox();
            this.label25 = new System.Windows.Forms.Label();
            this.cb_ConEdit = new System.Windows.Forms.CheckBox();
            this.label26 = new System.Windows.Forms.Label();
            this.cb_ConView = new System.Windows.Forms.CheckBox();
            this.tp_CallCenter = new System.Windows.Forms.TabPage();
            this.label35 = new System.Windows.Forms.Label();
            this.cb_CCView = new System.Windows.Forms.CheckBox();
            this.tp_Clients = new System.Windows.Forms.TabPage();
            this.label52 = new System.Windows.Forms.Label();
            this.cb_ClientCreate = new System.Windows.Forms.CheckBox();
            this.label49 = new System.Windows.Forms.Label();
            this.cb_ProposalCreate = new System.Windows.Forms.CheckBox();
            this.label50 = new System.Windows.Forms.Label();
            this.cb_ProposalEdit = new System.Windows.Forms.CheckBox();
            this.label51 = new System.Windows.Forms.Label();
            this.cb_ProposalView = new System.Windows.Forms.CheckBox();
            this.label48 = new System.Windows.Forms.Label();
            this.cb_ContractCreate = new System.Windows.Forms.CheckBox();
            this.label46 = new System.Windows.Forms.Label();
            this.cb_ContractEdit = new System.Windows.Forms.CheckBox();
            this.label47 = new System.Windows.Forms.Label();
            this.cb_ContractView = new System.Windows.Forms.CheckBox();
            this.label23 = new System.Windows.Forms.Label();
            this.cb_ClientEdit = new System.Windows.Forms.CheckBox();
            this.label24 = new System.Windows.Forms.Label();
            this.cb_ClientView = new System.Windows.Forms.CheckBox();
            this.tp_Events = new System.Windows.Forms.TabPage();
            this.label39 = new System.Windows.Forms.Label();
            this.cb_ReceiveEvents = new System.Windows.Forms.CheckBox();
            this.label38 = new System.Windows.Forms.Label();
            this.cb_ManageEvents = new System.Windows.Forms.CheckBox();
            this.tp_Equipment = new System.Windows.Forms.TabPage();
            this.label41 = new System.Windows.Forms.Label();
            this.cb_VehFuel = new System.Windows.Forms.CheckBox();
            this.label54 = new System.Windows.Forms.Label();
            this.cb_VehMaint = new System.Windows.Forms.CheckBox();
            this.label15 = new System.Windows.Forms.Label();
            this.cb_EqDispose = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.cb_EqCheckIn = new System.Windows.Forms.CheckBox();
            this.label13 = new System.Windows.Forms.Label();
            this.cb_EqCheckOut = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.cb_EqReceive = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cb_EqEdit = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cb_EqCreate = new System.Windows.Forms.CheckBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cb_EqView = new System.Windows.Forms.CheckBox();
            this.tp_Polygraphs = new System.Windows.Forms.TabPage();
            this.label70 = new System.Windows.Forms.Label();
            this.c_VoidExams = new System.Windows.Forms.CheckBox();
            this.label69 = new System.Windows.Forms.Label();
            this.c_VerifEye = new System.Windows.Forms.CheckBox();
            this.c_BypassCheckin = new System.Windows.Forms.CheckBox();
            this.label68 = new System.Windows.Forms.Label();
            this.c_ExaminerAsst = new System.Windows.Forms.CheckBox();
            this.label67 = new System.Windows.Forms.Label();
            this.c_EnglishPolys = new System.Windows.Forms.CheckBox();
            this.label66 = new System.Windows.Forms.Label();
            this.c_LimitSch = new System.Windows.Forms.CheckBox();
            this.label65 = new System.Windows.Forms.Label();
            this.c_Clerk = new System.Windows.Forms.CheckBox();
            this.label64 = new System.Windows.Forms.Label();
            this.c_LimitAssigned = new System.Windows.Forms.CheckBox();
            this.b_PolyAssignments = new System.Windows.Forms.Button();
            this.label63 = new System.Windows.Forms.Label();
            this.c_EyeDetect = new System.Windows.Forms.CheckBox();
            this.label36 = new System.Windows.Forms.Label();
            this.c_SpanishPolys = new System.Windows.Forms.CheckBox();
            this.label33 = new System.Windows.Forms.Label();
            this.c_PolyReviewer = new System.Windows.Forms.CheckBox();
            this.label55 = new System.Windows.Forms.Label();
            this.t_PolyExaminerLicense = new System.Windows.Forms.TextBox();
            this.label31 = new System.Windows.Forms.Label();
            this.cb_PolyExaminer = new System.Windows.Forms.CheckBox();
            this.label29 = new System.Windows.Forms.Label();
            this.cb_ViewPolygraphs = new System.Windows.Forms.CheckBox();
            this.tp_OtherServices = new System.Windows.Forms.TabPage();
            this.label62 = new System.Windows.Forms.Label();
            this.c_Accounting = new System.Windows.Forms.CheckBox();
            this.label61 = new System.Windows.Forms.Label();
            this.c_PassAll = new System.Windows.Forms.CheckBox();
            this.cb_Payrates = new System.Windows.Forms.CheckBox();
            this.label60 = new System.Windows.Forms.Label();
            this.c_Guardsman = new System.Windows.Forms.CheckBox();
            this.label59 = new System.Windows.Forms.Label();
            this.c_BugTracker = new System.Windows.Forms.CheckBox();
            this.label58 = new System.Windows.Forms.Label();
            this.c_Academy = new System.Windows.Forms.CheckBox();
            this.label57 = new System.Windows.Forms.Label();
            this.cb_UnlockTests = new System.Windows.Forms.CheckBox();
            this.label56 = new System.Windows.Forms.Label();
            this.cb_EditCharges = new System.Windows.Forms.CheckBox();
            this.label40 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.cb_ViewScheduling = new System.Windows.Forms.CheckBox();
            this.label32 = new System.Windows.Forms.Label();
            this.cb_BCView = new System.Windows.Forms.CheckBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_NewUser = new System.Windows.Forms.Button();
            this.lb_Users = new System.Windows.Forms.ListBox();
            this.tabControl1.SuspendLayout();
            this.tp_Users.SuspendLayout();
            this.tp_General.SuspendLayout();
            this.tp_Employees.SuspendLayout();
            this.tp_Applicants.SuspendLayout();
            this.tp_Contractors.SuspendLayout();
            this.tp_CallCenter.SuspendLayout();
            this.tp_Clients.SuspendLayout();
            this.tp_Events.SuspendLayout();
            this.tp_Equipment.SuspendLayout();
            this.tp_Polygraphs.SuspendLayout();
            this.tp_OtherServices.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cb_ShowAllUsers
            // 
            resources.ApplyResources(this.cb_ShowAllUsers, "cb_ShowAllUsers");
            this.cb_ShowAllUsers.Name = "cb_ShowAllUsers";
            this.cb_ShowAllUsers.CheckedChanged += new System.EventHandler(this.cb_ShowAllUsers_CheckedChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tp_Users);
            this.tabControl1.Controls.Add(this.tp_General);
            this.tabControl1.Controls.Add(this.tp_Employees);
            this.tabControl1.Controls.Add(this.tp_Applicants);
            this.tabControl1.Controls.Add(this.tp_Contractors);
            this.tabControl1.Controls.Add(this.tp_CallCenter);
            this.tabControl1.Controls.Add(this.tp_Clients);
            this.tabControl1.Controls.Add(this.tp_Events);
            this.tabControl1.Controls.Add(this.tp_Equipment);
            this.tabControl1.Controls.Add(this.tp_Polygraphs);
            this.tabControl1.Controls.Add(this.tp_OtherServices);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tp_Users
            // 
            this.tp_Users.Controls.Add(this.label34);
            this.tp_Users.Controls.Add(this.cb_ManageDoors);
            this.tp_Users.Controls.Add(this.b_SelEmployee);
            this.tp_Users.Controls.Add(this.label53);
            this.tp_Users.Controls.Add(this.l_Employee);
            this.tp_Users.Controls.Add(this.cb_Division);
            this.tp_Users.Controls.Add(this.label43);
            this.tp_Users.Controls.Add(this.label42);
            this.tp_Users.Controls.Add(this.cb_Active);
            this.tp_Users.Controls.Add(this.label37);
            this.tp_Users.Controls.Add(this.t_Email);
            this.tp_Users.Controls.Add(this.label28);
            this.tp_Users.Controls.Add(this.cb_Password);
            this.tp_Users.Controls.Add(this.label27);
            this.tp_Users.Controls.Add(this.cb_Superuser);
            this.tp_Users.Controls.Add(this.b_Password);
            this.tp_Users.Controls.Add(this.label5);
            this.tp_Users.Controls.Add(this.label3);
            this.tp_Users.Controls.Add(this.cb_ManageUsers);
            this.tp_Users.Controls.Add(this.cb_Login);
            resources.ApplyResources(this.tp_Users, "tp_Users");
            this.tp_Users.Name = "tp_Users";
            this.tp_Users.UseVisualStyleBackColor = true;
            // 
            // label34
            // 
            resources.ApplyResources(this.label34, "label34");
            this.label34.Name = "label34";
            // 
            // cb_ManageDoors
            // 
            resources.ApplyResources(this.cb_ManageDoors, "cb_ManageDoors");
            this.cb_ManageDoors.Name = "cb_ManageDoors";
            // 
            // b_SelEmployee
            // 
            resources.ApplyResources(this.b_SelEmployee, "b_SelEmployee");
            this.b_SelEmployee.Name = "b_SelEmployee";
            this.b_SelEmployee.Click += new System.EventHandler(this.b_SelEmployee_Click);
            // 
            // label53
            // 
            resources.ApplyResources(this.label53, "label53");
            this.label53.Name = "label53";
            // 
            // l_Employee
            // 
            resources.ApplyResources(this.l_Employee, "l_Employee");
            this.l_Employee.Name = "l_Employee";
            // 
            // cb_Division
            // 
            this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_Division, "cb_Division");
            this.cb_Division.Name = "cb_Division";
            this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
            // 
            // label43
            // 
            resources.ApplyResources(this.label43, "label43");
            this.label43.Name = "label43";
            // 
            // label42
            // 
            resources.ApplyResources(this.label42, "label42");
            this.label42.Name = "label42";
            // 
            // cb_Active
            // 
            resources.ApplyResources(this.cb_Active, "cb_Active");
            this.cb_Active.Name = "cb_Active";
            this.cb_Active.CheckedChanged += new System.EventHandler(this.cb_Active_CheckedChanged);
            // 
            // label37
            // 
            resources.ApplyResources(this.label37, "label37");
            this.label37.Name = "label37";
            // 
            // t_Email
            // 
            resources.ApplyResources(this.t_Email, "t_Email");
            this.t_Email.Name = "t_Email";
            this.t_Email.TextChanged += new System.EventHandler(this.t_Email_TextChanged);
            // 
            // label28
            // 
            resources.ApplyResources(this.label28, "label28");
            this.label28.Name = "label28";
            // 
            // cb_Password
            // 
            resources.ApplyResources(this.cb_Password, "cb_Password");
            this.cb_Password.Name = "cb_Password";
            // 
            // label27
            // 
            resources.ApplyResources(this.label27, "label27");
            this.label27.Name = "label27";
            // 
            // cb_Superuser
            // 
            resources.ApplyResources(this.cb_Superuser, "cb_Superuser");
            this.cb_Superuser.Name = "cb_Superuser";
            // 
            // b_Password
            // 
            resources.ApplyResources(this.b_Password, "b_Password");
            this.b_Password.Name = "b_Password";
            this.b_Password.Click += new System.EventHandler(this.b_Password_Click);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cb_ManageUsers
            // 
            resources.ApplyResources(this.cb_ManageUsers, "cb_ManageUsers");
            this.cb_ManageUsers.Name = "cb_ManageUsers";
            this.cb_ManageUsers.CheckedChanged += new System.EventHandler(this.cb_ManageUsers_CheckedChanged);
            // 
            // cb_Login
            // 
            resources.ApplyResources(this.cb_Login, "cb_Login");
            this.cb_Login.Name = "cb_Login";
            // 
            // tp_General
            // 
            this.tp_General.Controls.Add(this.c_BypassPmtReq);
            this.tp_General.Controls.Add(this.c_AccessGroups);
            this.tp_General.Controls.Add(this.c_DocsGeneral);
            this.tp_General.Controls.Add(this.cb_DefOffenses);
            this.tp_General.Controls.Add(this.cb_DefAuths);
            this.tp_General.Controls.Add(this.cb_DefChecklist);
            this.tp_General.Controls.Add(this.cb_DefFirearms);
            this.tp_General.Controls.Add(this.cb_DefReceivables);
            this.tp_General.Controls.Add(this.cb_DefAddrTypes);
            this.tp_General.Controls.Add(this.cb_DefSkills);
            this.tp_General.Controls.Add(this.cb_DefLicenses);
            this.tp_General.Controls.Add(this.label45);
            this.tp_General.Controls.Add(this.cb_DefDivisions);
            this.tp_General.Controls.Add(this.label4);
            this.tp_General.Controls.Add(this.cb_ManageServer);
            this.tp_General.Controls.Add(this.label44);
            this.tp_General.Controls.Add(this.cb_DefTestSuites);
            resources.ApplyResources(this.tp_General, "tp_General");
            this.tp_General.Name = "tp_General";
            this.tp_General.UseVisualStyleBackColor = true;
            // 
            // c_BypassPmtReq
            // 
            resources.ApplyResources(this.c_BypassPmtReq, "c_BypassPmtReq");
            this.c_BypassPmtReq.Name = "c_BypassPmtReq";
            this.c_BypassPmtReq.UseMnemonic = false;
            // 
            // c_AccessGroups
            // 
            resources.ApplyResources(this.c_AccessGroups, "c_AccessGroups");
            this.c_AccessGroups.Name = "c_AccessGroups";
            this.c_AccessGroups.UseMnemonic = false;
            // 
            // c_DocsGeneral
            // 
            resources.ApplyResources(this.c_DocsGeneral, "c_DocsGeneral");
            this.c_DocsGeneral.Name = "c_DocsGeneral";
            this.c_DocsGeneral.UseMnemonic = false;
            // 
            // cb_DefOffenses
            // 
            resources.ApplyResources(this.cb_DefOffenses, "cb_DefOffenses");
            this.cb_DefOffenses.Name = "cb_DefOffenses";
            // 
            // cb_DefAuths
            // 
            resources.ApplyResources(this.cb_DefAuths, "cb_DefAuths");
            this.cb_DefAuths.Name = "cb_DefAuths";
            // 
            // cb_DefChecklist
            // 
            resources.ApplyResources(this.cb_DefChecklist, "cb_DefChecklist");
            this.cb_DefChecklist.Name = "cb_DefChecklist";
            // 
            // cb_DefFirearms
            // 
            resources.ApplyResources(this.cb_DefFirearms, "cb_DefFirearms");
            this.cb_DefFirearms.Name = "cb_DefFirearms";
            // 
            // cb_DefReceivables
            // 
            resources.ApplyResources(this.cb_DefReceivables, "cb_DefReceivables");
            this.cb_DefReceivables.Name = "cb_DefReceivables";
            // 
            // cb_DefAddrTypes
            // 
            resources.ApplyResources(this.cb_DefAddrTypes, "cb_DefAddrTypes");
            this.cb_DefAddrTypes.Name = "cb_DefAddrTypes";
            // 
            // cb_DefSkills
            // 
            resources.ApplyResources(this.cb_DefSkills, "cb_DefSkills");
            this.cb_DefSkills.Name = "cb_DefSkills";
            // 
            // cb_DefLicenses
            // 
            resources.ApplyResources(this.cb_DefLicenses, "cb_DefLicenses");
            this.cb_DefLicenses.Name = "cb_DefLicenses";
            // 
            // label45
            // 
            resources.ApplyResources(this.label45, "label45");
            this.label45.Name = "label45";
            // 
            // cb_DefDivisions
            // 
            resources.ApplyResources(this.cb_DefDivisions, "cb_DefDivisions");
            this.cb_DefDivisions.Name = "cb_DefDivisions";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cb_ManageServer
            // 
            resources.ApplyResources(this.cb_ManageServer, "cb_ManageServer");
            this.cb_ManageServer.Name = "cb_ManageServer";
            // 
            // label44
            // 
            resources.ApplyResources(this.label44, "label44");
            this.label44.Name = "label44";
            // 
            // cb_DefTestSuites
            // 
            resources.ApplyResources(this.cb_DefTestSuites, "cb_DefTestSuites");
            this.cb_DefTestSuites.Name = "cb_DefTestSuites";
            // 
            // tp_Employees
            // 
            this.tp_Employees.Controls.Add(this.c_Restrictions);
            this.tp_Employees.Controls.Add(this.c_RandomTests);
            this.tp_Employees.Controls.Add(this.cb_NACHA);
            this.tp_Employees.Controls.Add(this.cb_AAP);
            this.tp_Employees.Controls.Add(this.cb_ForceRehire);
            this.tp_Employees.Controls.Add(this.cb_Transfer);
            this.tp_Employees.Controls.Add(this.cb_ChangeTitle);
            this.tp_Employees.Controls.Add(this.cb_ChangeRank);
            this.tp_Employees.Controls.Add(this.cb_CloseIRpts);
            this.tp_Employees.Controls.Add(this.cb_CreateIRpts);
            this.tp_Employees.Controls.Add(this.cb_ViewIRpts);
            this.tp_Employees.Controls.Add(this.cb_CloseCStmts);
            this.tp_Employees.Controls.Add(this.cb_ServeCStmts);
            this.tp_Employees.Controls.Add(this.cb_CreateCStmts);
            this.tp_Employees.Controls.Add(this.cb_ViewCStmts);
            this.tp_Employees.Controls.Add(this.label22);
            this.tp_Employees.Controls.Add(this.cb_EmpStatus);
            this.tp_Employees.Controls.Add(this.label19);
            this.tp_Employees.Controls.Add(this.cb_EmpCreate);
            this.tp_Employees.Controls.Add(this.label18);
            this.tp_Employees.Controls.Add(this.cb_EmpEdit);
            this.tp_Employees.Controls.Add(this.label16);
            this.tp_Employees.Controls.Add(this.cb_EmpView);
            resources.ApplyResources(this.tp_Employees, "tp_Employees");
            this.tp_Employees.Name = "tp_Employees";
            this.tp_Employees.UseVisualStyleBackColor = true;
            // 
            // c_RandomTests
            // 
            resources.ApplyResources(this.c_RandomTests, "c_RandomTests");
            this.c_RandomTests.Name = "c_RandomTests";
            // 
            // cb_NACHA
            // 
            resources.ApplyResources(this.cb_NACHA, "cb_NACHA");
            this.cb_NACHA.Name = "cb_NACHA";
            // 
            // cb_AAP
            // 
            resources.ApplyResources(this.cb_AAP, "cb_AAP");
            this.cb_AAP.Name = "cb_AAP";
            // 
            // cb_ForceRehire
            // 
            resources.ApplyResources(this.cb_ForceRehire, "cb_ForceRehire");
            this.cb_ForceRehire.Name = "cb_ForceRehire";
            // 
            // cb_Transfer
            // 
            resources.ApplyResources(this.cb_Transfer, "cb_Transfer");
            this.cb_Transfer.Name = "cb_Transfer";
            // 
            // cb_ChangeTitle
            // 
            resources.ApplyResources(this.cb_ChangeTitle, "cb_ChangeTitle");
            this.cb_ChangeTitle.Name = "cb_ChangeTitle";
            // 
            // cb_ChangeRank
            // 
            resources.ApplyResources(this.cb_ChangeRank, "cb_ChangeRank");
            this.cb_ChangeRank.Name = "cb_ChangeRank";
            // 
            // cb_CloseIRpts
            // 
            resources.ApplyResources(this.cb_CloseIRpts, "cb_CloseIRpts");
            this.cb_CloseIRpts.Name = "cb_CloseIRpts";
            // 
            // cb_CreateIRpts
            // 
            resources.ApplyResources(this.cb_CreateIRpts, "cb_CreateIRpts");
            this.cb_CreateIRpts.Name = "cb_CreateIRpts";
            // 
            // cb_ViewIRpts
            // 
            resources.ApplyResources(this.cb_ViewIRpts, "cb_ViewIRpts");
            this.cb_ViewIRpts.Name = "cb_ViewIRpts";
            // 
            // cb_CloseCStmts
            // 
            resources.ApplyResources(this.cb_CloseCStmts, "cb_CloseCStmts");
            this.cb_CloseCStmts.Name = "cb_CloseCStmts";
            // 
            // cb_ServeCStmts
            // 
            resources.ApplyResources(this.cb_ServeCStmts, "cb_ServeCStmts");
            this.cb_ServeCStmts.Name = "cb_ServeCStmts";
            // 
            // cb_CreateCStmts
            // 
            resources.ApplyResources(this.cb_CreateCStmts, "cb_CreateCStmts");
            this.cb_CreateCStmts.Name = "cb_CreateCStmts";
            // 
            // cb_ViewCStmts
            // 
            resources.ApplyResources(this.cb_ViewCStmts, "cb_ViewCStmts");
            this.cb_ViewCStmts.Name = "cb_ViewCStmts";
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // cb_EmpStatus
            // 
            resources.ApplyResources(this.cb_EmpStatus, "cb_EmpStatus");
            this.cb_EmpStatus.Name = "cb_EmpStatus";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // cb_EmpCreate
            // 
            resources.ApplyResources(this.cb_EmpCreate, "cb_EmpCreate");
            this.cb_EmpCreate.Name = "cb_EmpCreate";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // cb_EmpEdit
            // 
            resources.ApplyResources(this.cb_EmpEdit, "cb_EmpEdit");
            this.cb_EmpEdit.Name = "cb_EmpEdit";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // cb_EmpView
            // 
            resources.ApplyResources(this.cb_EmpView, "cb_EmpView");
            this.cb_EmpView.Name = "cb_EmpView";
            // 
            // tp_Applicants
            // 
            this.tp_Applicants.Controls.Add(this.label6);
            this.tp_Applicants.Controls.Add(this.cb_AppStatus);
            this.tp_Applicants.Controls.Add(this.label7);
            this.tp_Applicants.Controls.Add(this.cb_AppCreate);
            this.tp_Applicants.Controls.Add(this.label8);
            this.tp_Applicants.Controls.Add(this.cb_AppEdit);
            this.tp_Applicants.Controls.Add(this.label17);
            this.tp_Applicants.Controls.Add(this.cb_AppView);
            resources.ApplyResources(this.tp_Applicants, "tp_Applicants");
            this.tp_Applicants.Name = "tp_Applicants";
            this.tp_Applicants.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // cb_AppStatus
            // 
            resources.ApplyResources(this.cb_AppStatus, "cb_AppStatus");
            this.cb_AppStatus.Name = "cb_AppStatus";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // cb_AppCreate
            // 
            resources.ApplyResources(this.cb_AppCreate, "cb_AppCreate");
            this.cb_AppCreate.Name = "cb_AppCreate";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // cb_AppEdit
            // 
            resources.ApplyResources(this.cb_AppEdit, "cb_AppEdit");
            this.cb_AppEdit.Name = "cb_AppEdit";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // cb_AppView
            // 
            resources.ApplyResources(this.cb_AppView, "cb_AppView");
            this.cb_AppView.Name = "cb_AppView";
            // 
            // tp_Contractors
            // 
            this.tp_Contractors.Controls.Add(this.label20);
            this.tp_Contractors.Controls.Add(this.cb_ConStatus);
            this.tp_Contractors.Controls.Add(this.label21);
            this.tp_Contractors.Controls.Add(this.cb_ConCreate);
            this.tp_Contractors.Controls.Add(this.label25);
            this.tp_Contractors.Controls.Add(this.cb_ConEdit);
            this.tp_Contractors.Controls.Add(this.label26);
            this.tp_Contractors.Controls.Add(this.cb_ConView);
            resources.ApplyResources(this.tp_Contractors, "tp_Contractors");
            this.tp_Contractors.Name = "tp_Contractors";
            this.tp_Contractors.UseVisualStyleBackColor = true;
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // cb_ConStatus
            // 
            resources.ApplyResources(this.cb_ConStatus, "cb_ConStatus");
            this.cb_ConStatus.Name = "cb_ConStatus";
            // 
            // label21
            // 
            resources.ApplyResources(this.label21, "label21");
            this.label21.Name = "label21";
            // 
            // cb_ConCreate
            // 
            resources.ApplyResources(this.cb_ConCreate, "cb_ConCreate");
            this.cb_ConCreate.Name = "cb_ConCreate";
            // 
            // label25
            // 
            resources.ApplyResources(this.label25, "label25");
            this.label25.Name = "label25";
            // 
            // cb_ConEdit
            // 
            resources.ApplyResources(this.cb_ConEdit, "cb_ConEdit");
            this.cb_ConEdit.Name = "cb_ConEdit";
            // 
            // label26
            // 
            resources.ApplyResources(this.label26, "label26");
            this.label26.Name = "label26";
            this.label26.Click += new System.EventHandler(this.label26_Click);
            // 
            // cb_ConView
            // 
            resources.ApplyResources(this.cb_ConView, "cb_ConView");
            this.cb_ConView.Name = "cb_ConView";
            // 
            // tp_CallCenter
            // 
            this.tp_CallCenter.Controls.Add(this.label35);
            this.tp_CallCenter.Controls.Add(this.cb_CCView);
            resources.ApplyResources(this.tp_CallCenter, "tp_CallCenter");
            this.tp_CallCenter.Name = "tp_CallCenter";
            this.tp_CallCenter.UseVisualStyleBackColor = true;
            // 
            // label35
            // 
            resources.ApplyResources(this.label35, "label35");
            this.label35.Name = "label35";
            // 
            // cb_CCView
            // 
            resources.ApplyResources(this.cb_CCView, "cb_CCView");
            this.cb_CCView.Name = "cb_CCView";
            // 
            // tp_Clients
            // 
            this.tp_Clients.Controls.Add(this.label52);
            this.tp_Clients.Controls.Add(this.cb_ClientCreate);
            this.tp_Clients.Controls.Add(this.label49);
            this.tp_Clients.Controls.Add(this.cb_ProposalCreate);
            this.tp_Clients.Controls.Add(this.label50);
            this.tp_Clients.Controls.Add(this.cb_ProposalEdit);
            this.tp_Clients.Controls.Add(this.label51);
            this.tp_Clients.Controls.Add(this.cb_ProposalView);
            this.tp_Clients.Controls.Add(this.label48);
            this.tp_Clients.Controls.Add(this.cb_ContractCreate);
            this.tp_Clients.Controls.Add(this.label46);
            this.tp_Clients.Controls.Add(this.cb_ContractEdit);
            this.tp_Clients.Controls.Add(this.label47);
            this.tp_Clients.Controls.Add(this.cb_ContractView);
            this.tp_Clients.Controls.Add(this.label23);
            this.tp_Clients.Controls.Add(this.cb_ClientEdit);
            this.tp_Clients.Controls.Add(this.label24);
            this.tp_Clients.Controls.Add(this.cb_ClientView);
            resources.ApplyResources(this.tp_Clients, "tp_Clients");
            this.tp_Clients.Name = "tp_Clients";
            this.tp_Clients.UseVisualStyleBackColor = true;
            // 
            // label52
            // 
            resources.ApplyResources(this.label52, "label52");
            this.label52.Name = "label52";
            // 
            // cb_ClientCreate
            // 
            resources.ApplyResources(this.cb_ClientCreate, "cb_ClientCreate");
            this.cb_ClientCreate.Name = "cb_ClientCreate";
            // 
            // label49
            // 
            resources.ApplyResources(this.label49, "label49");
            this.label49.Name = "label49";
            // 
            // cb_ProposalCreate
            // 
            resources.ApplyResources(this.cb_ProposalCreate, "cb_ProposalCreate");
            this.cb_ProposalCreate.Name = "cb_ProposalCreate";
            // 
            // label50
            // 
            resources.ApplyResources(this.label50, "label50");
            this.label50.Name = "label50";
            // 
            // cb_ProposalEdit
            // 
            resources.ApplyResources(this.cb_ProposalEdit, "cb_ProposalEdit");
            this.cb_ProposalEdit.Name = "cb_ProposalEdit";
            // 
            // label51
            // 
            resources.ApplyResources(this.label51, "label51");
            this.label51.Name = "label51";
            // 
            // cb_ProposalView
            // 
            resources.ApplyResources(this.cb_ProposalView, "cb_ProposalView");
            this.cb_ProposalView.Name = "cb_ProposalView";
            // 
            // label48
            // 
            resources.ApplyResources(this.label48, "label48");
            this.label48.Name = "label48";
            // 
            // cb_ContractCreate
            // 
            resources.ApplyResources(this.cb_ContractCreate, "cb_ContractCreate");
            this.cb_ContractCreate.Name = "cb_ContractCreate";
            // 
            // label46
            // 
            resources.ApplyResources(this.label46, "label46");
            this.label46.Name = "label46";
            // 
            // cb_ContractEdit
            // 
            resources.ApplyResources(this.cb_ContractEdit, "cb_ContractEdit");
            this.cb_ContractEdit.Name = "cb_ContractEdit";
            // 
            // label47
            // 
            resources.ApplyResources(this.label47, "label47");
            this.label47.Name = "label47";
            // 
            // cb_ContractView
            // 
            resources.ApplyResources(this.cb_ContractView, "cb_ContractView");
            this.cb_ContractView.Name = "cb_ContractView";
            // 
            // label23
            // 
            resources.ApplyResources(this.label23, "label23");
            this.label23.Name = "label23";
            // 
            // cb_ClientEdit
            // 
            resources.ApplyResources(this.cb_ClientEdit, "cb_ClientEdit");
            this.cb_ClientEdit.Name = "cb_ClientEdit";
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // cb_ClientView
            // 
            resources.ApplyResources(this.cb_ClientView, "cb_ClientView");
            this.cb_ClientView.Name = "cb_ClientView";
            // 
            // tp_Events
            // 
            this.tp_Events.Controls.Add(this.label39);
            this.tp_Events.Controls.Add(this.cb_ReceiveEvents);
            this.tp_Events.Controls.Add(this.label38);
            this.tp_Events.Controls.Add(this.cb_ManageEvents);
            resources.ApplyResources(this.tp_Events, "tp_Events");
            this.tp_Events.Name = "tp_Events";
            this.tp_Events.UseVisualStyleBackColor = true;
            // 
            // label39
            // 
            resources.ApplyResources(this.label39, "label39");
            this.label39.Name = "label39";
            // 
            // cb_ReceiveEvents
            // 
            resources.ApplyResources(this.cb_ReceiveEvents, "cb_ReceiveEvents");
            this.cb_ReceiveEvents.Name = "cb_ReceiveEvents";
            // 
            // label38
            // 
            resources.ApplyResources(this.label38, "label38");
            this.label38.Name = "label38";
            // 
            // cb_ManageEvents
            // 
            resources.ApplyResources(this.cb_ManageEvents, "cb_ManageEvents");
            this.cb_ManageEvents.Name = "cb_ManageEvents";
            // 
            // tp_Equipment
            // 
            this.tp_Equipment.Controls.Add(this.label41);
            this.tp_Equipment.Controls.Add(this.cb_VehFuel);
            this.tp_Equipment.Controls.Add(this.label54);
            this.tp_Equipment.Controls.Add(this.cb_VehMaint);
            this.tp_Equipment.Controls.Add(this.label15);
            this.tp_Equipment.Controls.Add(this.cb_EqDispose);
            this.tp_Equipment.Controls.Add(this.label14);
            this.tp_Equipment.Controls.Add(this.cb_EqCheckIn);
            this.tp_Equipment.Controls.Add(this.label13);
            this.tp_Equipment.Controls.Add(this.cb_EqCheckOut);
            this.tp_Equipment.Controls.Add(this.label12);
            this.tp_Equipment.Controls.Add(this.cb_EqReceive);
            this.tp_Equipment.Controls.Add(this.label11);
            this.tp_Equipment.Controls.Add(this.cb_EqEdit);
            this.tp_Equipment.Controls.Add(this.label10);
            this.tp_Equipment.Controls.Add(this.cb_EqCreate);
            this.tp_Equipment.Controls.Add(this.label9);
            this.tp_Equipment.Controls.Add(this.cb_EqView);
            resources.ApplyResources(this.tp_Equipment, "tp_Equipment");
            this.tp_Equipment.Name = "tp_Equipment";
            this.tp_Equipment.UseVisualStyleBackColor = true;
            // 
            // label41
            // 
            resources.ApplyResources(this.label41, "label41");
            this.label41.Name = "label41";
            // 
            // cb_VehFuel
            // 
            resources.ApplyResources(this.cb_VehFuel, "cb_VehFuel");
            this.cb_VehFuel.Name = "cb_VehFuel";
            // 
            // label54
            // 
            resources.ApplyResources(this.label54, "label54");
            this.label54.Name = "label54";
            // 
            // cb_VehMaint
            // 
            resources.ApplyResources(this.cb_VehMaint, "cb_VehMaint");
            this.cb_VehMaint.Name = "cb_VehMaint";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // cb_EqDispose
            // 
            resources.ApplyResources(this.cb_EqDispose, "cb_EqDispose");
            this.cb_EqDispose.Name = "cb_EqDispose";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // cb_EqCheckIn
            // 
            resources.ApplyResources(this.cb_EqCheckIn, "cb_EqCheckIn");
            this.cb_EqCheckIn.Name = "cb_EqCheckIn";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // cb_EqCheckOut
            // 
            resources.ApplyResources(this.cb_EqCheckOut, "cb_EqCheckOut");
            this.cb_EqCheckOut.Name = "cb_EqCheckOut";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // cb_EqReceive
            // 
            resources.ApplyResources(this.cb_EqReceive, "cb_EqReceive");
            this.cb_EqReceive.Name = "cb_EqReceive";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // cb_EqEdit
            // 
            resources.ApplyResources(this.cb_EqEdit, "cb_EqEdit");
            this.cb_EqEdit.Name = "cb_EqEdit";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // cb_EqCreate
            // 
            resources.ApplyResources(this.cb_EqCreate, "cb_EqCreate");
            this.cb_EqCreate.Name = "cb_EqCreate";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // cb_EqView
            // 
            resources.ApplyResources(this.cb_EqView, "cb_EqView");
            this.cb_EqView.Name = "cb_EqView";
            // 
            // tp_Polygraphs
            // 
            this.tp_Polygraphs.Controls.Add(this.label70);
            this.tp_Polygraphs.Controls.Add(this.c_VoidExams);
            this.tp_Polygraphs.Controls.Add(this.label69);
            this.tp_Polygraphs.Controls.Add(this.c_VerifEye);
            this.tp_Polygraphs.Controls.Add(this.c_BypassCheckin);
            this.tp_Polygraphs.Controls.Add(this.label68);
            this.tp_Polygraphs.Controls.Add(this.c_ExaminerAsst);
            this.tp_Polygraphs.Controls.Add(this.label67);
            this.tp_Polygraphs.Controls.Add(this.c_EnglishPolys);
            this.tp_Polygraphs.Controls.Add(this.label66);
            this.tp_Polygraphs.Controls.Add(this.c_LimitSch);
            this.tp_Polygraphs.Controls.Add(this.label65);
            this.tp_Polygraphs.Controls.Add(this.c_Clerk);
            this.tp_Polygraphs.Controls.Add(this.label64);
            this.tp_Polygraphs.Controls.Add(this.c_LimitAssigned);
            this.tp_Polygraphs.Controls.Add(this.b_PolyAssignments);
            this.tp_Polygraphs.Controls.Add(this.label63);
            this.tp_Polygraphs.Controls.Add(this.c_EyeDetect);
            this.tp_Polygraphs.Controls.Add(this.label36);
            this.tp_Polygraphs.Controls.Add(this.c_SpanishPolys);
            this.tp_Polygraphs.Controls.Add(this.label33);
            this.tp_Polygraphs.Controls.Add(this.c_PolyReviewer);
            this.tp_Polygraphs.Controls.Add(this.label55);
            this.tp_Polygraphs.Controls.Add(this.t_PolyExaminerLicense);
            this.tp_Polygraphs.Controls.Add(this.label31);
            this.tp_Polygraphs.Controls.Add(this.cb_PolyExaminer);
            this.tp_Polygraphs.Controls.Add(this.label29);
            this.tp_Polygraphs.Controls.Add(this.cb_ViewPolygraphs);
            resources.ApplyResources(this.tp_Polygraphs, "tp_Polygraphs");
            this.tp_Polygraphs.Name = "tp_Polygraphs";
            this.tp_Polygraphs.UseVisualStyleBackColor = true;
            // 
            // label70
            // 
            resources.ApplyResources(this.label70, "label70");
            this.label70.Name = "label70";
            // 
            // c_VoidExams
            // 
            resources.ApplyResources(this.c_VoidExams, "c_VoidExams");
            this.c_VoidExams.Name = "c_VoidExams";
            // 
            // label69
            // 
            resources.ApplyResources(this.label69, "label69");
            this.label69.Name = "label69";
            // 
            // c_VerifEye
            // 
            resources.ApplyResources(this.c_VerifEye, "c_VerifEye");
            this.c_VerifEye.Name = "c_VerifEye";
            // 
            // c_BypassCheckin
            // 
            resources.ApplyResources(this.c_BypassCheckin, "c_BypassCheckin");
            this.c_BypassCheckin.Name = "c_BypassCheckin";
            // 
            // label68
            // 
            resources.ApplyResources(this.label68, "label68");
            this.label68.Name = "label68";
            // 
            // c_ExaminerAsst
            // 
            resources.ApplyResources(this.c_ExaminerAsst, "c_ExaminerAsst");
            this.c_ExaminerAsst.Name = "c_ExaminerAsst";
            // 
            // label67
            // 
            resources.ApplyResources(this.label67, "label67");
            this.label67.Name = "label67";
            // 
            // c_EnglishPolys
            // 
            resources.ApplyResources(this.c_EnglishPolys, "c_EnglishPolys");
            this.c_EnglishPolys.Name = "c_EnglishPolys";
            // 
            // label66
            // 
            resources.ApplyResources(this.label66, "label66");
            this.label66.Name = "label66";
            // 
            // c_LimitSch
            // 
            resources.ApplyResources(this.c_LimitSch, "c_LimitSch");
            this.c_LimitSch.Name = "c_LimitSch";
            // 
            // label65
            // 
            resources.ApplyResources(this.label65, "label65");
            this.label65.Name = "label65";
            // 
            // c_Clerk
            // 
            resources.ApplyResources(this.c_Clerk, "c_Clerk");
            this.c_Clerk.Name = "c_Clerk";
            // 
            // label64
            // 
            resources.ApplyResources(this.label64, "label64");
            this.label64.Name = "label64";
            // 
            // c_LimitAssigned
            // 
            resources.ApplyResources(this.c_LimitAssigned, "c_LimitAssigned");
            this.c_LimitAssigned.Name = "c_LimitAssigned";
            // 
            // b_PolyAssignments
            // 
            resources.ApplyResources(this.b_PolyAssignments, "b_PolyAssignments");
            this.b_PolyAssignments.Name = "b_PolyAssignments";
            this.b_PolyAssignments.UseVisualStyleBackColor = true;
            this.b_PolyAssignments.Click += new System.EventHandler(this.b_PolyAssignments_Click);
            // 
            // label63
            // 
            resources.ApplyResources(this.label63, "label63");
            this.label63.Name = "label63";
            // 
            // c_EyeDetect
            // 
            resources.ApplyResources(this.c_EyeDetect, "c_EyeDetect");
            this.c_EyeDetect.Name = "c_EyeDetect";
            // 
            // label36
            // 
            resources.ApplyResources(this.label36, "label36");
            this.label36.Name = "label36";
            // 
            // c_SpanishPolys
            // 
            resources.ApplyResources(this.c_SpanishPolys, "c_SpanishPolys");
            this.c_SpanishPolys.Name = "c_SpanishPolys";
            // 
            // label33
            // 
            resources.ApplyResources(this.label33, "label33");
            this.label33.Name = "label33";
            // 
            // c_PolyReviewer
            // 
            resources.ApplyResources(this.c_PolyReviewer, "c_PolyReviewer");
            this.c_PolyReviewer.Name = "c_PolyReviewer";
            // 
            // label55
            // 
            resources.ApplyResources(this.label55, "label55");
            this.label55.Name = "label55";
            // 
            // t_PolyExaminerLicense
            // 
            resources.ApplyResources(this.t_PolyExaminerLicense, "t_PolyExaminerLicense");
            this.t_PolyExaminerLicense.Name = "t_PolyExaminerLicense";
            this.t_PolyExaminerLicense.TextChanged += new System.EventHandler(this.t_PolyExaminerLicense_TextChanged);
            // 
            // label31
            // 
            resources.ApplyResources(this.label31, "label31");
            this.label31.Name = "label31";
            // 
            // cb_PolyExaminer
            // 
            resources.ApplyResources(this.cb_PolyExaminer, "cb_PolyExaminer");
            this.cb_PolyExaminer.Name = "cb_PolyExaminer";
            // 
            // label29
            // 
            resources.ApplyResources(this.label29, "label29");
            this.label29.Name = "label29";
            // 
            // cb_ViewPolygraphs
            // 
            resources.ApplyResources(this.cb_ViewPolygraphs, "cb_ViewPolygraphs");
            this.cb_ViewPolygraphs.Name = "cb_ViewPolygraphs";
            // 
            // tp_OtherServices
            // 
            this.tp_OtherServices.Controls.Add(this.label62);
            this.tp_OtherServices.Controls.Add(this.c_Accounting);
            this.tp_OtherServices.Controls.Add(this.label61);
            this.tp_OtherServices.Controls.Add(this.c_PassAll);
            this.tp_OtherServices.Controls.Add(this.cb_Payrates);
            this.tp_OtherServices.Controls.Add(this.label60);
            this.tp_OtherServices.Controls.Add(this.c_Guardsman);
            this.tp_OtherServices.Controls.Add(this.label59);
            this.tp_OtherServices.Controls.Add(this.c_BugTracker);
            this.tp_OtherServices.Controls.Add(this.label58);
            this.tp_OtherServices.Controls.Add(this.c_Academy);
            this.tp_OtherServices.Controls.Add(this.label57);
            this.tp_OtherServices.Controls.Add(this.cb_UnlockTests);
            this.tp_OtherServices.Controls.Add(this.label56);
            this.tp_OtherServices.Controls.Add(this.cb_EditCharges);
            this.tp_OtherServices.Controls.Add(this.label40);
            this.tp_OtherServices.Controls.Add(this.label30);
            this.tp_OtherServices.Controls.Add(this.cb_ViewScheduling);
            this.tp_OtherServices.Controls.Add(this.label32);
            this.tp_OtherServices.Controls.Add(this.cb_BCView);
            resources.ApplyResources(this.tp_OtherServices, "tp_OtherServices");
            this.tp_OtherServices.Name = "tp_OtherServices";
            this.tp_OtherServices.UseVisualStyleBackColor = true;
            // 
            // label62
            // 
            resources.ApplyResources(this.label62, "label62");
            this.label62.Name = "label62";
            // 
            // c_Accounting
            // 
            resources.ApplyResources(this.c_Accounting, "c_Accounting");
            this.c_Accounting.Name = "c_Accounting";
            // 
            // label61
            // 
            resources.ApplyResources(this.label61, "label61");
            this.label61.Name = "label61";
            // 
            // c_PassAll
            // 
            resources.ApplyResources(this.c_PassAll, "c_PassAll");
            this.c_PassAll.Name = "c_PassAll";
            // 
            // cb_Payrates
            // 
            resources.ApplyResources(this.cb_Payrates, "cb_Payrates");
            this.cb_Payrates.Name = "cb_Payrates";
            // 
            // label60
            // 
            resources.ApplyResources(this.label60, "label60");
            this.label60.Name = "label60";
            // 
            // c_Guardsman
            // 
            resources.ApplyResources(this.c_Guardsman, "c_Guardsman");
            this.c_Guardsman.Name = "c_Guardsman";
            // 
            // label59
            // 
            resources.ApplyResources(this.label59, "label59");
            this.label59.Name = "label59";
            // 
            // c_BugTracker
            // 
            resources.ApplyResources(this.c_BugTracker, "c_BugTracker");
            this.c_BugTracker.Name = "c_BugTracker";
            // 
            // label58
            // 
            resources.ApplyResources(this.label58, "label58");
            this.label58.Name = "label58";
            // 
            // c_Academy
            // 
            resources.ApplyResources(this.c_Academy, "c_Academy");
            this.c_Academy.Name = "c_Academy";
            // 
            // label57
            // 
            resources.ApplyResources(this.label57, "label57");
            this.label57.Name = "label57";
            // 
            // cb_UnlockTests
            // 
            resources.ApplyResources(this.cb_UnlockTests, "cb_UnlockTests");
            this.cb_UnlockTests.Name = "cb_UnlockTests";
            // 
            // label56
            // 
            resources.ApplyResources(this.label56, "label56");
            this.label56.Name = "label56";
            // 
            // cb_EditCharges
            // 
            resources.ApplyResources(this.cb_EditCharges, "cb_EditCharges");
            this.cb_EditCharges.Name = "cb_EditCharges";
            // 
            // label40
            // 
            resources.ApplyResources(this.label40, "label40");
            this.label40.Name = "label40";
            // 
            // label30
            // 
            resources.ApplyResources(this.label30, "label30");
            this.label30.Name = "label30";
            // 
            // cb_ViewScheduling
            // 
            resources.ApplyResources(this.cb_ViewScheduling, "cb_ViewScheduling");
            this.cb_ViewScheduling.Name = "cb_ViewScheduling";
            // 
            // label32
            // 
            resources.ApplyResources(this.label32, "label32");
            this.label32.Name = "label32";
            // 
            // cb_BCView
            // 
            resources.ApplyResources(this.cb_BCView, "cb_BCView");
            this.cb_BCView.Name = "cb_BCView";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.Name = "b_Cancel";
            // 
            // b_NewUser
            // 
            resources.ApplyResources(this.b_NewUser, "b_NewUser");
            this.b_NewUser.Name = "b_NewUser";
            this.b_NewUser.Click += new System.EventHandler(this.b_NewUser_Click);
            // 
            // lb_Users
            // 
            resources.ApplyResources(this.lb_Users, "lb_Users");
            this.lb_Users.Name = "lb_Users";
            this.lb_Users.SelectedIndexChanged += new System.EventHandler(this.lb_Users_SelectedIndexChanged);
            this.lb_Users.DoubleClick += new System.EventHandler(this.lb_Users_DoubleClick);
            // 
            // c_Restrictions
            // 
            resources.ApplyResources(this.c_Restrictions, "c_Restrictions");
            this.c_Restrictions.Name = "c_Restrictions";
            // 
            // ManageUsers
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.lb_Users);
            this.Controls.Add(this.b_NewUser);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.cb_ShowAllUsers);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "ManageUsers";
            this.ShowInTaskbar = false;
            this.tabControl1.ResumeLayout(false);
            this.tp_Users.ResumeLayout(false);
            this.tp_Users.PerformLayout();
            this.tp_General.ResumeLayout(false);
            this.tp_Employees.ResumeLayout(false);
            this.tp_Applicants.ResumeLayout(false);
            this.tp_Contractors.ResumeLayout(false);
            this.tp_CallCenter.ResumeLayout(false);
            this.tp_Clients.ResumeLayout(false);
            this.tp_Events.ResumeLayout(false);
            this.tp_Equipment.ResumeLayout(false);
            this.tp_Polygraphs.ResumeLayout(false);
            this.tp_Polygraphs.PerformLayout();
            this.tp_OtherServices.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tp_Employees;
        private System.Windows.Forms.TabPage tp_Clients;
        private System.Windows.Forms.TabPage tp_Equipment;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.CheckBox cb_ShowAllUsers;
        private System.Windows.Forms.CheckBox cb_Login;
        private System.Windows.Forms.CheckBox cb_ManageUsers;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_NewUser;
        private System.Windows.Forms.Button b_Password;
        private System.Windows.Forms.ListBox lb_Users;
        private System.Windows.Forms.CheckBox cb_EqDispose;
        private System.Windows.Forms.CheckBox cb_EqCheckIn;
        private System.Windows.Forms.CheckBox cb_EqCheckOut;
        private System.Windows.Forms.CheckBox cb_EqReceive;
        private System.Windows.Forms.CheckBox cb_EqEdit;
        private System.Windows.Forms.CheckBox cb_EqCreate;
        private System.Windows.Forms.CheckBox cb_EqView;
        private System.Windows.Forms.CheckBox cb_EmpStatus;
        private System.Windows.Forms.CheckBox cb_EmpEdit;
        private System.Windows.Forms.CheckBox cb_EmpView;
        private System.Windows.Forms.CheckBox cb_EmpCreate;
        private System.Windows.Forms.TabPage tp_Applicants;
        private System.Windows.Forms.TabPage tp_Contractors;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox cb_AppStatus;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox cb_AppCreate;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.CheckBox cb_AppEdit;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.CheckBox cb_AppView;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.CheckBox cb_ConStatus;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.CheckBox cb_ConCreate;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.CheckBox cb_ConEdit;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.CheckBox cb_ConView;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.CheckBox cb_Superuser;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.CheckBox cb_Password;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.CheckBox cb_BCView;
        private System.Windows.Forms.TabPage tp_CallCenter;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.CheckBox cb_CCView;
        private System.Windows.Forms.TabPage tp_Events;
        private System.Windows.Forms.TextBox t_Email;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.CheckBox cb_ViewCStmts;
        private System.Windows.Forms.CheckBox cb_CreateCStmts;
        private System.Windows.Forms.CheckBox cb_ServeCStmts;
        private System.Windows.Forms.CheckBox cb_CloseCStmts;
        private System.Windows.Forms.CheckBox cb_ViewIRpts;
        private System.Windows.Forms.CheckBox cb_CreateIRpts;
        private System.Windows.Forms.CheckBox cb_CloseIRpts;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.CheckBox cb_ReceiveEvents;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.CheckBox cb_ManageEvents;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.CheckBox cb_Active;
        private System.Windows.Forms.CheckBox cb_ClientEdit;
        private System.Windows.Forms.CheckBox cb_ClientView;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.ComboBox cb_Division;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.CheckBox cb_ContractEdit;
        private System.Windows.Forms.CheckBox cb_ContractView;
        private System.Windows.Forms.CheckBox cb_ContractCreate;
        private System.Windows.Forms.CheckBox cb_ProposalCreate;
        private System.Windows.Forms.CheckBox cb_ProposalEdit;
        private System.Windows.Forms.CheckBox cb_ProposalView;
        private System.Windows.Forms.Label l_Employee;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.Button b_SelEmployee;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.CheckBox cb_ClientCreate;
        private System.Windows.Forms.CheckBox cb_ChangeRank;
        private System.Windows.Forms.CheckBox cb_ChangeTitle;
        private System.Windows.Forms.CheckBox cb_Transfer;
        private System.Windows.Forms.TabPage tp_Users;
        private System.Windows.Forms.TabPage tp_General;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox cb_ManageServer;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.CheckBox cb_DefTestSuites;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.CheckBox cb_DefDivisions;
        private System.Windows.Forms.CheckBox cb_DefLicenses;
        private System.Windows.Forms.CheckBox cb_DefSkills;
        private System.Windows.Forms.CheckBox cb_DefAddrTypes;
        private System.Windows.Forms.CheckBox cb_DefReceivables;
        private System.Windows.Forms.CheckBox cb_DefFirearms;
        private System.Windows.Forms.CheckBox cb_DefChecklist;
        private System.Windows.Forms.CheckBox cb_DefAuths;
        private System.Windows.Forms.CheckBox cb_DefOffenses;
        private System.Windows.Forms.CheckBox cb_ForceRehire;
        private System.Windows.Forms.CheckBox cb_AAP;
        private System.Windows.Forms.TabPage tp_OtherServices;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.CheckBox cb_ViewScheduling;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.CheckBox cb_VehFuel;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.CheckBox cb_VehMaint;
        private System.Windows.Forms.CheckBox cb_NACHA;
        private System.Windows.Forms.Label label57;
        private System.Windows.Forms.CheckBox cb_UnlockTests;
        private System.Windows.Forms.Label label56;
        private System.Windows.Forms.CheckBox cb_EditCharges;
        private System.Windows.Forms.Label label58;
        private System.Windows.Forms.CheckBox c_Academy;
        private System.Windows.Forms.Label label59;
        private System.Windows.Forms.CheckBox c_BugTracker;
        private System.Windows.Forms.CheckBox c_RandomTests;
        private System.Windows.Forms.Label label60;
        private System.Windows.Forms.CheckBox c_Guardsman;
        private System.Windows.Forms.CheckBox cb_Payrates;
        private System.Windows.Forms.TabPage tp_Polygraphs;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.CheckBox c_PolyReviewer;
        private System.Windows.Forms.Label label55;
        private System.Windows.Forms.TextBox t_PolyExaminerLicense;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.CheckBox cb_PolyExaminer;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.CheckBox cb_ViewPolygraphs;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.CheckBox cb_ManageDoors;
        private System.Windows.Forms.Label label61;
        private System.Windows.Forms.CheckBox c_PassAll;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.CheckBox c_SpanishPolys;
        private System.Windows.Forms.Label label62;
        private System.Windows.Forms.CheckBox c_Accounting;
        private System.Windows.Forms.Label label63;
        private System.Windows.Forms.CheckBox c_EyeDetect;
        private System.Windows.Forms.CheckBox c_DocsGeneral;
        private System.Windows.Forms.CheckBox c_AccessGroups;
        private System.Windows.Forms.Button b_PolyAssignments;
        private System.Windows.Forms.Label label66;
        private System.Windows.Forms.CheckBox c_LimitSch;
        private System.Windows.Forms.Label label65;
        private System.Windows.Forms.CheckBox c_Clerk;
        private System.Windows.Forms.Label label64;
        private System.Windows.Forms.CheckBox c_LimitAssigned;
        private System.Windows.Forms.Label label67;
        private System.Windows.Forms.CheckBox c_EnglishPolys;
        private System.Windows.Forms.Label label68;
        private System.Windows.Forms.CheckBox c_ExaminerAsst;
        private System.Windows.Forms.CheckBox c_BypassPmtReq;
        private System.Windows.Forms.CheckBox c_BypassCheckin;
        private System.Windows.Forms.Label label69;
        private System.Windows.Forms.CheckBox c_VerifEye;
        private System.Windows.Forms.Label label70;
        private System.Windows.Forms.CheckBox c_VoidExams;
        private System.Windows.Forms.CheckBox c_Restrictions;
    }
}
