/*
 * Builds the main MDI window: a menu bar whose top-level items merge with child-form menus by
 * MergeIndex, a toolbar whose buttons often share menu click handlers, an edit/spell-check context
 * menu, and direct-deposit file dialogs.
 */
using System.Security.Principal;
using System.Windows.Forms;
using Devart.Data;
using Devart.Data.MySql;
using Google.Authenticator;
using Ionic.Zip;
using Microsoft.Win32;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Syncfusion.Windows.Forms;
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using Syncfusion.Windows.Forms.Tools;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;

using Newtonsoft.Json;
using Ionic.Zlib;
using NodaTime;

namespace HQ
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Layout stays suspended while items are configured and resumes at the end, so each strip
        /// lays out once; mi_Windows lists open child windows.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DocsForms = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DocQuickList = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_Settings = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Password = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ConfigMFA = new System.Windows.Forms.ToolStripMenuItem();

            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_ServerSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ManageUsers = new System.Windows.Forms.ToolStripMenuItem();

            this.sep_unknown = new System.Windows.Forms.ToolStripSeparator();
            this.mi_Exit = new System.Windows.Forms.ToolStripMenuItem();

            this.mi_Edit = new System.Windows.Forms.ToolStripMenuItem();
            this.ms_Undo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.ms_Cut = new System.Windows.Forms.ToolStripMenuItem();
            this.ms_Copy = new System.Windows.Forms.ToolStripMenuItem();
            this.ms_Paste = new System.Windows.Forms.ToolStripMenuItem();
            this.ms_Clear = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefHolidays = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefDocTypes = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefQCTypes = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefDivisions = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefTestSuites = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_DefCriteria = new System.Windows.Forms.ToolStripMenuItem();

            this.mi_EventActions = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefineECP = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefineFringe = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.proposalsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EditPropGlobals = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EditPropSets = new System.Windows.Forms.ToolStripMenuItem();
            this.backgroundChecksToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_BCDefineSites = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_BCDefineUsers = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EmpGroups = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefEmpGroups = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_NewQuickGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_NoGroupsDef = new System.Windows.Forms.ToolStripMenuItem();
            this.employeesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EmployeeList = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_SearchEmployees = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Underutilization = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ViewChecklists = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_LicenseManager = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_InsuranceMgr = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.defineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefLicenses = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefSkills = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_DefPhones = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefAddrs = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefEmails = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_DefEmpReceivables = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefFirearms = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_DefCheckListItems = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefAuthorizations = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefOffenses = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefRandomTests = new System.Windows.Forms.ToolStripMenuItem();
            this.reportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_RptEmployeeList = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_VerifySSN = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_RptAuthorizations = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_RptLicenses = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_RptEthnicDiversity = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EmpTrends = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_TurnoverAnalysis = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CurEmpStats = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_RptRanks = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_RptCS = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_RptPickupItems = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_RptReceivedItems = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_AddApplicant = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_QuickApplicant = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ChangeToApplicant = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AddContractor = new System.Windows.Forms.ToolStripMenuItem();
            this.utilitiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.externalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ShowCountsByZip = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CalcHUBZoneStats = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_NACHAManager = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EmailsToVCard = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem12 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_ServerManager = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Patron = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator21 = new System.Windows.Forms.ToolStripSeparator();
            this.callCenterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CCSiteStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator23 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CCHistory = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CCDetailReport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator24 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CCSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_ProcTimeCards = new System.Windows.Forms.ToolStripMenuItem();
            this.globalMessagesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_PayrollMgr = new System.Windows.Forms.ToolStripMenuItem();
            this.accountingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.payrollStatisticsReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EmpDeductions = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ARPRAnalysis = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_EditCharges = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ChargeReport = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_InvoiceMgr = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_OTVerifier = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ProcessTWCFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DirectDepositConverter = new System.Windows.Forms.ToolStripMenuItem();
            this.salesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.salesManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AppDataAnalysis = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator22 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_Badging = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Polygraphs = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_PolyTracker = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Academy = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Guardsman = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Communications = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_MapWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_VideoRecorder = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Speech = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_QualityControl = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ViewLogs = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Backups = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_PasswordManager = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator25 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CallList = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ReversePhoneLookup = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_VerifyDL = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_VerifyEmployee = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_SDNSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.notePadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clientsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ViewClients = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
            this.reportsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_RptClientSiteSummary = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_PrintSignInSheets = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_MailingLists = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_AddClient = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AddVendor = new System.Windows.Forms.ToolStripMenuItem();
            this.contractToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.siteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.schedulingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.equipmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EqView = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ManageInventory = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_VehicleMgr = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator19 = new System.Windows.Forms.ToolStripSeparator();
            this.reportsToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CurCheckOuts = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Reorder = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Inventory = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Tags = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator26 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_EqVehList = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EqVehMaint = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EqVehPM = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_FuelUsageReport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_PhoneList = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator20 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_VehMaintEntry = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_VehFuelEntry = new System.Windows.Forms.ToolStripMenuItem();
            this.trackerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.polygraphsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.badgingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.academyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Windows = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AboutHQ = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_FastSupport = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ReportBug = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_BugTracker = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CheckForUpdates = new System.Windows.Forms.ToolStripMenuItem();
            this.tb_FullAccess = new System.Windows.Forms.ToolStrip();
            this.b_Employees = new System.Windows.Forms.ToolStripButton();
            this.b_AppManager = new System.Windows.Forms.ToolStripButton();
            this.b_QuickApplicant = new System.Windows.Forms.ToolStripButton();
            this.b_AddApplicant = new System.Windows.Forms.ToolStripButton();
            this.b_ShowChecklists = new System.Windows.Forms.ToolStripButton();
            this.sep_Employees = new System.Windows.Forms.ToolStripSeparator();
            this.b_Equipment = new System.Windows.Forms.ToolStripButton();
            this.b_VehicleMgr = new System.Windows.Forms.ToolStripButton();
            this.sep_Equipment = new System.Windows.Forms.ToolStripSeparator();
            this.b_Clients = new System.Windows.Forms.ToolStripButton();
            this.b_AddClient = new System.Windows.Forms.ToolStripButton();
            this.b_SalesManager = new System.Windows.Forms.ToolStripButton();
            this.sep_Clients = new System.Windows.Forms.ToolStripSeparator();
            this.b_Badging = new System.Windows.Forms.ToolStripButton();
            this.b_Polygraphs = new System.Windows.Forms.ToolStripButton();
            this.b_TestTracker = new System.Windows.Forms.ToolStripButton();
            this.b_Academy = new System.Windows.Forms.ToolStripButton();
            this.sep_Features = new System.Windows.Forms.ToolStripSeparator();
            this.b_Guardsman = new System.Windows.Forms.ToolStripButton();
            this.b_CallCenter = new System.Windows.Forms.ToolStripButton();
            this.b_Scheduling = new System.Windows.Forms.ToolStripButton();
            this.sep_Scheduling = new System.Windows.Forms.ToolStripSeparator();
            this.b_VerifyEmployee = new System.Windows.Forms.ToolStripButton();
            this.b_VerifyDL = new System.Windows.Forms.ToolStripButton();
            this.sep_Accounting = new System.Windows.Forms.ToolStripSeparator();
            this.b_PayrollMgr = new System.Windows.Forms.ToolStripButton();
            this.b_InvoiceMgr = new System.Windows.Forms.ToolStripButton();
            this.b_TimeClock = new System.Windows.Forms.ToolStripButton();
            this.tb_Patron = new System.Windows.Forms.ToolStripButton();
            this.sep_Verify = new System.Windows.Forms.ToolStripSeparator();
            this.b_BugTracker = new System.Windows.Forms.ToolStripButton();
            this.l_HQUpdate = new System.Windows.Forms.ToolStripLabel();
            this.l_RSUpdate = new System.Windows.Forms.ToolStripLabel();
            this.toolbarIcons = new System.Windows.Forms.ImageList(this.components);
            this.cm_Spellchecker = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_Undo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem13 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_Cut = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Copy = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Paste = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Clear = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem14 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_SpellChecker = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_GrammarChecker = new System.Windows.Forms.ToolStripMenuItem();
            this.ofd_DirectDeposit = new System.Windows.Forms.OpenFileDialog();
            this.sfd_DirectDeposit = new System.Windows.Forms.SaveFileDialog();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.tb_FullAccess.SuspendLayout();
            this.cm_Spellchecker.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.tb_FullAccess);
            // 
            // menuStrip1
            // 
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.mi_Edit,
            this.mi_EmpGroups,
            this.employeesToolStripMenuItem,
            this.utilitiesToolStripMenuItem,
            this.hRToolStripMenuItem,
            this.clientsToolStripMenuItem,
            this.contractToolStripMenuItem,
            this.siteToolStripMenuItem,
            this.schedulingToolStripMenuItem,
            this.equipmentToolStripMenuItem,
            this.trackerToolStripMenuItem,
            this.polygraphsToolStripMenuItem,
            this.badgingToolStripMenuItem,
            this.academyToolStripMenuItem,
            this.mi_Windows,
            this.helpToolStripMenuItem});
            this.menuStrip1.MdiWindowListItem = this.mi_Windows;
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_DocsForms,
            this.mi_DocQuickList,
            this.toolStripSeparator4,
            this.mi_Settings,
            this.mi_Password,
            this.mi_ConfigMFA,
            this.toolStripSeparator6,
            this.mi_ServerSettings,
            this.mi_ManageUsers,
            this.sep_unknown,
            this.mi_Exit});
            this.fileToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.fileToolStripMenuItem.MergeIndex = 10;
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // mi_DocsForms
            // 
            resources.ApplyResources(this.mi_DocsForms, "mi_DocsForms");
            this.mi_DocsForms.Name = "mi_DocsForms";
            this.mi_DocsForms.Click += new System.EventHandler(this.mi_Documents_Click);
            // 
            // mi_DocQuickList
            // 
            this.mi_DocQuickList.Name = "mi_DocQuickList";
            resources.ApplyResources(this.mi_DocQuickList, "mi_DocQuickList");
            this.mi_DocQuickList.Click += new System.EventHandler(this.mi_DocQuickList_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // mi_Settings
            // 
            resources.ApplyResources(this.mi_Settings, "mi_Settings");
            this.mi_Settings.Name = "mi_Settings";
            this.mi_Settings.Click += new System.EventHandler(this.mi_Settings_Click);
            // 
            // mi_Password
            // 
            resources.ApplyResources(this.mi_Password, "mi_Password");
            this.mi_Password.Name = "mi_Password";
            this.mi_Password.Click += new System.EventHandler(this.mi_Password_Click);
            // 
            // mi_ConfigMFA
            // 
            resources.ApplyResources(this.mi_ConfigMFA, "mi_ConfigMFA");
            this.mi_ConfigMFA.Name = "mi_ConfigMFA";
            this.mi_ConfigMFA.Click += new System.EventHandler(this.mi_ConfigMFA_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // mi_ServerSettings
            // 
            this.mi_ServerSettings.Name = "mi_ServerSettings";
            resources.ApplyResources(this.mi_ServerSettings, "mi_ServerSettings");
            this.mi_ServerSettings.Click += new System.EventHandler(this.mi_ServerSettings_Click);
            // 
            // mi_ManageUsers
            // 
            this.mi_ManageUsers.Name = "mi_ManageUsers";
            resources.ApplyResources(this.mi_ManageUsers, "mi_ManageUsers");
            this.mi_ManageUsers.Click += new System.EventHandler(this.mi_Users_Click);
            // 
            // sep_unknown
            // 
            this.sep_unknown.Name = "sep_unknown";
            resources.ApplyResources(this.sep_unknown, "sep_unknown");
            // 
            // mi_Exit
            // 
            this.mi_Exit.Name = "mi_Exit";
            resources.ApplyResources(this.mi_Exit, "mi_Exit");
            this.mi_Exit.Click += new System.EventHandler(this.mi_Quit_Click);
            // 
            // mi_Edit
            // 
            this.mi_Edit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ms_Undo,
            this.toolStripSeparator8,
            this.ms_Cut,
            this.ms_Copy,
            this.ms_Paste,
            this.ms_Clear,
            this.toolStripSeparator9,
            this.toolStripMenuItem1});
            this.mi_Edit.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.mi_Edit.MergeIndex = 20;
            this.mi_Edit.Name = "mi_Edit";
            resources.ApplyResources(this.mi_Edit, "mi_Edit");
            // 
            // ms_Undo
            // 
            this.ms_Undo.Name = "ms_Undo";
            resources.ApplyResources(this.ms_Undo, "ms_Undo");
            this.ms_Undo.Click += new System.EventHandler(this.mi_FUndo_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            // 
            // ms_Cut
            // 
            this.ms_Cut.Name = "ms_Cut";
            resources.ApplyResources(this.ms_Cut, "ms_Cut");
            this.ms_Cut.Click += new System.EventHandler(this.mi_FCut_Click);
            // 
            // ms_Copy
            // 
            this.ms_Copy.Name = "ms_Copy";
            resources.ApplyResources(this.ms_Copy, "ms_Copy");
            this.ms_Copy.Click += new System.EventHandler(this.mi_FCopy_Click);
            // 
            // ms_Paste
            // 
            this.ms_Paste.Name = "ms_Paste";
            resources.ApplyResources(this.ms_Paste, "ms_Paste");
            this.ms_Paste.Click += new System.EventHandler(this.mi_FPaste_Click);
            // 
            // ms_Clear
            // 
            this.ms_Clear.Name = "ms_Clear";
            resources.ApplyResources(this.ms_Clear, "ms_Clear");
            this.ms_Clear.Click += new System.EventHandler(this.mi_FClear_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            this.toolStripSeparator9.Click += new System.EventHandler(this.toolStripSeparator9_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_DefHolidays,
            this.mi_DefDocTypes,
            this.mi_DefQCTypes,
            this.mi_DefDivisions,
            this.mi_DefTestSuites,
            this.toolStripMenuItem10,
            this.mi_DefCriteria,
            this.mi_EventActions,
            this.mi_DefineECP,
            this.mi_DefineFringe,
            this.toolStripMenuItem9,
            this.proposalsToolStripMenuItem,
            this.backgroundChecksToolStripMenuItem});
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // mi_DefHolidays
            // 
            this.mi_DefHolidays.Name = "mi_DefHolidays";
            resources.ApplyResources(this.mi_DefHolidays, "mi_DefHolidays");
            this.mi_DefHolidays.Click += new System.EventHandler(this.mi_DefineHolidays_Click);
            // 
            // mi_DefDocTypes
            // 
            this.mi_DefDocTypes.Name = "mi_DefDocTypes";
            resources.ApplyResources(this.mi_DefDocTypes, "mi_DefDocTypes");
            this.mi_DefDocTypes.Click += new System.EventHandler(this.mi_DefDocs_Click);
            // 
            // mi_DefQCTypes
            // 
            this.mi_DefQCTypes.Name = "mi_DefQCTypes";
            resources.ApplyResources(this.mi_DefQCTypes, "mi_DefQCTypes");
            this.mi_DefQCTypes.Click += new System.EventHandler(this.mi_DefQCTypes_Click);
            // 
            // mi_DefDivisions
            // 
            this.mi_DefDivisions.Name = "mi_DefDivisions";
            resources.ApplyResources(this.mi_DefDivisions, "mi_DefDivisions");
            this.mi_DefDivisions.Click += new System.EventHandler(this.mi_DefDivisions_Click);
            // 
            // mi_DefTestSuites
            // 
            this.mi_DefTestSuites.Name = "mi_DefTestSuites";
            resources.ApplyResources(this.mi_DefTestSuites, "mi_DefTestSuites");
            this.mi_DefTestSuites.Click += new System.EventHandler(this.mi_DefTestSuites_Click);
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            resources.ApplyResources(this.toolStripMenuItem10, "toolStripMenuItem10");
            // 
            // mi_DefCriteria
            // 
            this.mi_DefCriteria.Name = "mi_DefCriteria";
            resources.ApplyResources(this.mi_DefCriteria, "mi_DefCriteria");
            this.mi_DefCriteria.Click += new System.EventHandler(this.mi_DefCriteria_Click);
            // 
            // mi_EventActions
            // 
            this.mi_EventActions.Name = "mi_EventActions";
            resources.ApplyResources(this.mi_EventActions, "mi_EventActions");
            this.mi_EventActions.Click += new System.EventHandler(this.mi_EventActions_Click);
            // 
            // mi_DefineECP
            // 
            this.mi_DefineECP.Name = "mi_DefineECP";
            resources.ApplyResources(this.mi_DefineECP, "mi_DefineECP");
            this.mi_DefineECP.Click += new System.EventHandler(this.mi_DefineECP_Click);
            // 
            // mi_DefineFringe
            // 
            this.mi_DefineFringe.Name = "mi_DefineFringe";
            resources.ApplyResources(this.mi_DefineFringe, "mi_DefineFringe");
            this.mi_DefineFringe.Click += new System.EventHandler(this.mi_DefineFringe_Click);
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            resources.ApplyResources(this.toolStripMenuItem9, "toolStripMenuItem9");
            // 
            // proposalsToolStripMenuItem
            // 
            this.proposalsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_EditPropGlobals,
            this.mi_EditPropSets});
            this.proposalsToolStripMenuItem.Name = "proposalsToolStripMenuItem";
            resources.ApplyResources(this.proposalsToolStripMenuItem, "proposalsToolStripMenuItem");
            // 
            // mi_EditPropGlobals
            // 
            this.mi_EditPropGlobals.Name = "mi_EditPropGlobals";
            resources.ApplyResources(this.mi_EditPropGlobals, "mi_EditPropGlobals");
            this.mi_EditPropGlobals.Click += new System.EventHandler(this.mi_EditPropGlobals_Click);
            // 
            // mi_EditPropSets
            // 
            this.mi_EditPropSets.Name = "mi_EditPropSets";
            resources.ApplyResources(this.mi_EditPropSets, "mi_EditPropSets");
            this.mi_EditPropSets.Click += new System.EventHandler(this.mi_EditPropSets_Click);
            // 
            // backgroundChecksToolStripMenuItem
            // 
            this.backgroundChecksToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_BCDefineSites,
            this.mi_BCDefineUsers});
            this.backgroundChecksToolStripMenuItem.Name = "backgroundChecksToolStripMenuItem";
            resources.ApplyResources(this.backgroundChecksToolStripMenuItem, "backgroundChecksToolStripMenuItem");
            // 
            // mi_BCDefineSites
            // 
            this.mi_BCDefineSites.Name = "mi_BCDefineSites";
            resources.ApplyResources(this.mi_BCDefineSites, "mi_BCDefineSites");
            this.mi_BCDefineSites.Click += new System.EventHandler(this.mi_BCDefineSites_Click);
            // 
            // mi_BCDefineUsers
            // 
            this.mi_BCDefineUsers.Name = "mi_BCDefineUsers";
            resources.ApplyResources(this.mi_BCDefineUsers, "mi_BCDefineUsers");
            this.mi_BCDefineUsers.Click += new System.EventHandler(this.mi_BCDefineUsers_Click);
            // 
            // mi_EmpGroups
            // 
            this.mi_EmpGroups.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_DefEmpGroups,
            this.mi_NewQuickGroup,
            this.toolStripSeparator16,
            this.mi_NoGroupsDef});
            this.mi_EmpGroups.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.mi_EmpGroups.MergeIndex = 28;
            this.mi_EmpGroups.Name = "mi_EmpGroups";
            resources.ApplyResources(this.mi_EmpGroups, "mi_EmpGroups");
            // 
            // mi_DefEmpGroups
            // 
            this.mi_DefEmpGroups.Name = "mi_DefEmpGroups";
            resources.ApplyResources(this.mi_DefEmpGroups, "mi_DefEmpGroups");
            this.mi_DefEmpGroups.Click += new System.EventHandler(this.mi_DefEmpGroups_Click);
            // 
            // mi_NewQuickGroup
            // 
            this.mi_NewQuickGroup.Name = "mi_NewQuickGroup";
            resources.ApplyResources(this.mi_NewQuickGroup, "mi_NewQuickGroup");
            this.mi_NewQuickGroup.Click += new System.EventHandler(this.mi_NewQuickGroup_Click);
            // 
            // toolStripSeparator16
            // 
            this.toolStripSeparator16.Name = "toolStripSeparator16";
            resources.ApplyResources(this.toolStripSeparator16, "toolStripSeparator16");
            // 
            // mi_NoGroupsDef
            // 
            resources.ApplyResources(this.mi_NoGroupsDef, "mi_NoGroupsDef");
            this.mi_NoGroupsDef.Name = "mi_NoGroupsDef";
            // 
            // employeesToolStripMenuItem
            // 
            this.employeesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_EmployeeList,
            this.mi_SearchEmployees,
            this.mi_Underutilization,
            this.mi_ViewChecklists,
            this.toolStripMenuItem11,
            this.mi_LicenseManager,
            this.mi_InsuranceMgr,
            this.toolStripSeparator5,
            this.defineToolStripMenuItem,
            this.reportsToolStripMenuItem,
            this.toolStripSeparator10,
            this.mi_AddApplicant,
            this.mi_QuickApplicant,
            this.mi_ChangeToApplicant,
            this.mi_AddContractor});
            this.employeesToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.employeesToolStripMenuItem.MergeIndex = 30;
            this.employeesToolStripMenuItem.Name = "employeesToolStripMenuItem";
            resources.ApplyResources(this.employeesToolStripMenuItem, "employeesToolStripMenuItem");
            // 
            // mi_EmployeeList
            // 
            resources.ApplyResources(this.mi_EmployeeList, "mi_EmployeeList");
            this.mi_EmployeeList.MergeIndex = 1;
            this.mi_EmployeeList.Name = "mi_EmployeeList";
            this.mi_EmployeeList.Click += new System.EventHandler(this.mi_ViewEmployees_Click);
            // 
            // mi_SearchEmployees
            // 
            resources.ApplyResources(this.mi_SearchEmployees, "mi_SearchEmployees");
            this.mi_SearchEmployees.MergeIndex = 2;
            this.mi_SearchEmployees.Name = "mi_SearchEmployees";
            this.mi_SearchEmployees.Click += new System.EventHandler(this.mi_SearchEmployees_Click);
            // 
            // mi_Underutilization
            // 
            this.mi_Underutilization.MergeIndex = 3;
            this.mi_Underutilization.Name = "mi_Underutilization";
            resources.ApplyResources(this.mi_Underutilization, "mi_Underutilization");
            this.mi_Underutilization.Click += new System.EventHandler(this.mi_Underutilization_Click);
            // 
            // mi_ViewChecklists
            // 
            this.mi_ViewChecklists.MergeIndex = 4;
            this.mi_ViewChecklists.Name = "mi_ViewChecklists";
            resources.ApplyResources(this.mi_ViewChecklists, "mi_ViewChecklists");
            this.mi_ViewChecklists.Click += new System.EventHandler(this.mi_ViewChecklists_Click);
            // 
            // toolStripMenuItem11
            // 
            this.toolStripMenuItem11.MergeIndex = 10;
            this.toolStripMenuItem11.Name = "toolStripMenuItem11";
            resources.ApplyResources(this.toolStripMenuItem11, "toolStripMenuItem11");
            // 
            // mi_LicenseManager
            // 
            resources.ApplyResources(this.mi_LicenseManager, "mi_LicenseManager");
            this.mi_LicenseManager.MergeIndex = 11;
            this.mi_LicenseManager.Name = "mi_LicenseManager";
            this.mi_LicenseManager.Click += new System.EventHandler(this.mi_LicenseManager_Click);
            // 
            // mi_InsuranceMgr
            // 
            resources.ApplyResources(this.mi_InsuranceMgr, "mi_InsuranceMgr");
            this.mi_InsuranceMgr.MergeIndex = 15;
            this.mi_InsuranceMgr.Name = "mi_InsuranceMgr";
            this.mi_InsuranceMgr.Click += new System.EventHandler(this.mi_InsuranceMgr_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.MergeIndex = 20;
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // defineToolStripMenuItem
            // 
            this.defineToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_DefLicenses,
            this.mi_DefSkills,
            this.toolStripSeparator11,
            this.mi_DefPhones,
            this.mi_DefAddrs,
            this.mi_DefEmails,
            this.toolStripSeparator12,
            this.mi_DefEmpReceivables,
            this.mi_DefFirearms,
            this.toolStripSeparator13,
            this.mi_DefCheckListItems,
            this.mi_DefAuthorizations,
            this.mi_DefOffenses,
            this.mi_DefRandomTests});
            this.defineToolStripMenuItem.MergeIndex = 21;
            this.defineToolStripMenuItem.Name = "defineToolStripMenuItem";
            resources.ApplyResources(this.defineToolStripMenuItem, "defineToolStripMenuItem");
            // 
            // mi_DefLicenses
            // 
            this.mi_DefLicenses.Name = "mi_DefLicenses";
            resources.ApplyResources(this.mi_DefLicenses, "mi_DefLicenses");
            this.mi_DefLicenses.Click += new System.EventHandler(this.mi_DefLicenses_Click);
            // 
            // mi_DefSkills
            // 
            this.mi_DefSkills.Name = "mi_DefSkills";
            resources.ApplyResources(this.mi_DefSkills, "mi_DefSkills");
            this.mi_DefSkills.Click += new System.EventHandler(this.mi_DefSkills_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
            // 
            // mi_DefPhones
            // 
            this.mi_DefPhones.Name = "mi_DefPhones";
            resources.ApplyResources(this.mi_DefPhones, "mi_DefPhones");
            this.mi_DefPhones.Click += new System.EventHandler(this.mi_DefPhones_Click);
            // 
            // mi_DefAddrs
            // 
            this.mi_DefAddrs.Name = "mi_DefAddrs";
            resources.ApplyResources(this.mi_DefAddrs, "mi_DefAddrs");
            this.mi_DefAddrs.Click += new System.EventHandler(this.mi_DefAddrs_Click);
            // 
            // mi_DefEmails
            // 
            this.mi_DefEmails.Name = "mi_DefEmails";
            resources.ApplyResources(this.mi_DefEmails, "mi_DefEmails");
            this.mi_DefEmails.Click += new System.EventHandler(this.mi_DefEmails_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            resources.ApplyResources(this.toolStripSeparator12, "toolStripSeparator12");
            // 
            // mi_DefEmpReceivables
            // 
            this.mi_DefEmpReceivables.Name = "mi_DefEmpReceivables";
            resources.ApplyResources(this.mi_DefEmpReceivables, "mi_DefEmpReceivables");
            this.mi_DefEmpReceivables.Click += new System.EventHandler(this.mi_DefEmpReceivables_Click);
            // 
            // mi_DefFirearms
            // 
            this.mi_DefFirearms.Name = "mi_DefFirearms";
            resources.ApplyResources(this.mi_DefFirearms, "mi_DefFirearms");
            this.mi_DefFirearms.Click += new System.EventHandler(this.mi_DefFirearms_Click);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            resources.ApplyResources(this.toolStripSeparator13, "toolStripSeparator13");
            // 
            // mi_DefCheckListItems
            // 
            this.mi_DefCheckListItems.Name = "mi_DefCheckListItems";
            resources.ApplyResources(this.mi_DefCheckListItems, "mi_DefCheckListItems");
            this.mi_DefCheckListItems.Click += new System.EventHandler(this.mi_DefCheckListItems_Click);
            // 
            // mi_DefAuthorizations
            // 
            this.mi_DefAuthorizations.Name = "mi_DefAuthorizations";
            resources.ApplyResources(this.mi_DefAuthorizations, "mi_DefAuthorizations");
            this.mi_DefAuthorizations.Click += new System.EventHandler(this.mi_DefAuthorizations_Click);
            // 
            // mi_DefOffenses
            // 
            this.mi_DefOffenses.Name = "mi_DefOffenses";
            resources.ApplyResources(this.mi_DefOffenses, "mi_DefOffenses");
            this.mi_DefOffenses.Click += new System.EventHandler(this.mi_DefOffenses_Click);
            // 
            // mi_DefRandomTests
            // 
            this.mi_DefRandomTests.Name = "mi_DefRandomTests";
            resources.ApplyResources(this.mi_DefRandomTests, "mi_DefRandomTests");
            this.mi_DefRandomTests.Click += new System.EventHandler(this.mi_DefRandomTests_Click);
            // 
            // reportsToolStripMenuItem
            // 
            this.reportsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_RptEmployeeList,
            this.mi_VerifySSN,
            this.mi_RptAuthorizations,
            this.mi_RptLicenses,
            this.toolStripSeparator14,
            this.mi_RptEthnicDiversity,
            this.mi_EmpTrends,
            this.mi_TurnoverAnalysis,
            this.mi_CurEmpStats,
            this.mi_RptRanks,
            this.toolStripSeparator15,
            this.mi_RptCS,
            this.mi_RptPickupItems,
            this.mi_RptReceivedItems});
            this.reportsToolStripMenuItem.MergeIndex = 22;
            this.reportsToolStripMenuItem.Name = "reportsToolStripMenuItem";
            resources.ApplyResources(this.reportsToolStripMenuItem, "reportsToolStripMenuItem");
            // 
            // mi_RptEmployeeList
            // 
            this.mi_RptEmployeeList.MergeIndex = 1;
            this.mi_RptEmployeeList.Name = "mi_RptEmployeeList";
            resources.ApplyResources(this.mi_RptEmployeeList, "mi_RptEmployeeList");
            this.mi_RptEmployeeList.Click += new System.EventHandler(this.mi_EmployeeList_Click);
            // 
            // mi_VerifySSN
            // 
            this.mi_VerifySSN.MergeIndex = 2;
            this.mi_VerifySSN.Name = "mi_VerifySSN";
            resources.ApplyResources(this.mi_VerifySSN, "mi_VerifySSN");
            this.mi_VerifySSN.Click += new System.EventHandler(this.mi_VerifySSN_Click);
            // 
            // mi_RptAuthorizations
            // 
            this.mi_RptAuthorizations.MergeIndex = 3;
            this.mi_RptAuthorizations.Name = "mi_RptAuthorizations";
            resources.ApplyResources(this.mi_RptAuthorizations, "mi_RptAuthorizations");
            this.mi_RptAuthorizations.Click += new System.EventHandler(this.mi_RptAuthorizations_Click);
            // 
            // mi_RptLicenses
            // 
            this.mi_RptLicenses.MergeIndex = 4;
            this.mi_RptLicenses.Name = "mi_RptLicenses";
            resources.ApplyResources(this.mi_RptLicenses, "mi_RptLicenses");
            this.mi_RptLicenses.Click += new System.EventHandler(this.mi_RptLicenses_Click);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.MergeIndex = 10;
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            resources.ApplyResources(this.toolStripSeparator14, "toolStripSeparator14");
            // 
            // mi_RptEthnicDiversity
            // 
            this.mi_RptEthnicDiversity.MergeIndex = 11;
            this.mi_RptEthnicDiversity.Name = "mi_RptEthnicDiversity";
            resources.ApplyResources(this.mi_RptEthnicDiversity, "mi_RptEthnicDiversity");
            this.mi_RptEthnicDiversity.Click += new System.EventHandler(this.mi_RptEthnicDiversity_Click);
            // 
            // mi_EmpTrends
            // 
            this.mi_EmpTrends.MergeIndex = 12;
            this.mi_EmpTrends.Name = "mi_EmpTrends";
            resources.ApplyResources(this.mi_EmpTrends, "mi_EmpTrends");
            this.mi_EmpTrends.Click += new System.EventHandler(this.mi_EmpTrends_Click);
            // 
            // mi_TurnoverAnalysis
            // 
            this.mi_TurnoverAnalysis.Name = "mi_TurnoverAnalysis";
            resources.ApplyResources(this.mi_TurnoverAnalysis, "mi_TurnoverAnalysis");
            this.mi_TurnoverAnalysis.Click += new System.EventHandler(this.mi_TurnoverAnalysis_Click);
            // 
            // mi_CurEmpStats
            // 
            this.mi_CurEmpStats.Name = "mi_CurEmpStats";
            resources.ApplyResources(this.mi_CurEmpStats, "mi_CurEmpStats");
            this.mi_CurEmpStats.Click += new System.EventHandler(this.mi_CurEmpStats_Click);
            // 
            // mi_RptRanks
            // 
            this.mi_RptRanks.MergeIndex = 13;
            this.mi_RptRanks.Name = "mi_RptRanks";
            resources.ApplyResources(this.mi_RptRanks, "mi_RptRanks");
            this.mi_RptRanks.Click += new System.EventHandler(this.mi_RankReport_Click);
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.MergeIndex = 20;
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            resources.ApplyResources(this.toolStripSeparator15, "toolStripSeparator15");
            // 
            // mi_RptCS
            // 
            this.mi_RptCS.MergeIndex = 21;
            this.mi_RptCS.Name = "mi_RptCS";
            resources.ApplyResources(this.mi_RptCS, "mi_RptCS");
            this.mi_RptCS.Click += new System.EventHandler(this.mi_RptCounselings_Click);
            // 
            // mi_RptPickupItems
            // 
            this.mi_RptPickupItems.MergeIndex = 22;
            this.mi_RptPickupItems.Name = "mi_RptPickupItems";
            resources.ApplyResources(this.mi_RptPickupItems, "mi_RptPickupItems");
            this.mi_RptPickupItems.Click += new System.EventHandler(this.mi_RptPickupItems_Click);
            // 
            // mi_RptReceivedItems
            // 
            this.mi_RptReceivedItems.MergeIndex = 23;
            this.mi_RptReceivedItems.Name = "mi_RptReceivedItems";
            resources.ApplyResources(this.mi_RptReceivedItems, "mi_RptReceivedItems");
            this.mi_RptReceivedItems.Click += new System.EventHandler(this.mi_RptReceivedItems_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.MergeIndex = 30;
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
            // 
            // mi_AddApplicant
            // 
            this.mi_AddApplicant.MergeIndex = 31;
            this.mi_AddApplicant.Name = "mi_AddApplicant";
            resources.ApplyResources(this.mi_AddApplicant, "mi_AddApplicant");
            this.mi_AddApplicant.Click += new System.EventHandler(this.mi_AddApplicant_Click);
            // 
            // mi_QuickApplicant
            // 
            this.mi_QuickApplicant.MergeIndex = 32;
            this.mi_QuickApplicant.Name = "mi_QuickApplicant";
            resources.ApplyResources(this.mi_QuickApplicant, "mi_QuickApplicant");
            this.mi_QuickApplicant.Click += new System.EventHandler(this.mi_QuickApplicant_Click);
            // 
            // mi_ChangeToApplicant
            // 
            this.mi_ChangeToApplicant.MergeIndex = 33;
            this.mi_ChangeToApplicant.Name = "mi_ChangeToApplicant";
            resources.ApplyResources(this.mi_ChangeToApplicant, "mi_ChangeToApplicant");
            this.mi_ChangeToApplicant.Click += new System.EventHandler(this.mi_ChangeToApplicant_Click);
            // 
            // mi_AddContractor
            // 
            this.mi_AddContractor.MergeIndex = 34;
            this.mi_AddContractor.Name = "mi_AddContractor";
            resources.ApplyResources(this.mi_AddContractor, "mi_AddContractor");
            this.mi_AddContractor.Click += new System.EventHandler(this.mi_AddContractor_Click);
            // 
            // utilitiesToolStripMenuItem
            // 
            this.utilitiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.externalToolStripMenuItem,
            this.mi_Patron,
            this.toolStripSeparator21,
            this.callCenterToolStripMenuItem,
            this.mi_PayrollMgr,
            this.accountingToolStripMenuItem,
            this.salesToolStripMenuItem,
            this.toolStripSeparator22,
            this.mi_Badging,
            this.mi_Polygraphs,
            this.mi_PolyTracker,
            this.mi_Academy,
            this.mi_Guardsman,
            this.mi_Communications,
            this.mi_MapWindow,
            this.mi_VideoRecorder,
            this.mi_Speech,
            this.mi_QualityControl,
            this.mi_ViewLogs,
            this.mi_Backups,
            this.mi_PasswordManager,
            this.toolStripSeparator25,
            this.mi_CallList,
            this.mi_ReversePhoneLookup,
            this.mi_VerifyDL,
            this.mi_VerifyEmployee,
            this.mi_SDNSearch,
            this.notePadToolStripMenuItem});
            this.utilitiesToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.utilitiesToolStripMenuItem.MergeIndex = 50;
            this.utilitiesToolStripMenuItem.Name = "utilitiesToolStripMenuItem";
            resources.ApplyResources(this.utilitiesToolStripMenuItem, "utilitiesToolStripMenuItem");
            // 
            // externalToolStripMenuItem
            // 
            this.externalToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_ShowCountsByZip,
            this.mi_CalcHUBZoneStats,
            this.toolStripMenuItem2,
            this.mi_NACHAManager,
            this.mi_EmailsToVCard,
            this.toolStripMenuItem12,
            this.mi_ServerManager});
            this.externalToolStripMenuItem.Name = "externalToolStripMenuItem";
            resources.ApplyResources(this.externalToolStripMenuItem, "externalToolStripMenuItem");
            // 
            // mi_ShowCountsByZip
            // 
            this.mi_ShowCountsByZip.Name = "mi_ShowCountsByZip";
            resources.ApplyResources(this.mi_ShowCountsByZip, "mi_ShowCountsByZip");
            this.mi_ShowCountsByZip.Click += new System.EventHandler(this.mi_ShowCountsByZip_Click);
            // 
            // mi_CalcHUBZoneStats
            // 
            this.mi_CalcHUBZoneStats.Name = "mi_CalcHUBZoneStats";
            resources.ApplyResources(this.mi_CalcHUBZoneStats, "mi_CalcHUBZoneStats");
            this.mi_CalcHUBZoneStats.Click += new System.EventHandler(this.mi_CalcHUBZoneStats_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // mi_NACHAManager
            // 
            this.mi_NACHAManager.Name = "mi_NACHAManager";
            resources.ApplyResources(this.mi_NACHAManager, "mi_NACHAManager");
            this.mi_NACHAManager.Click += new System.EventHandler(this.mi_NACHAManager_Click);
            // 
            // mi_EmailsToVCard
            // 
            this.mi_EmailsToVCard.Name = "mi_EmailsToVCard";
            resources.ApplyResources(this.mi_EmailsToVCard, "mi_EmailsToVCard");
            this.mi_EmailsToVCard.Click += new System.EventHandler(this.mi_EmailsToVCard_Click);
            // 
            // toolStripMenuItem12
            // 
            this.toolStripMenuItem12.Name = "toolStripMenuItem12";
            resources.ApplyResources(this.toolStripMenuItem12, "toolStripMenuItem12");
            // 
            // mi_ServerManager
            // 
            this.mi_ServerManager.Name = "mi_ServerManager";
            resources.ApplyResources(this.mi_ServerManager, "mi_ServerManager");
            this.mi_ServerManager.Click += new System.EventHandler(this.mi_ServerManager_Click);
            // 
            // mi_Patron
            // 
            this.mi_Patron.Name = "mi_Patron";
            resources.ApplyResources(this.mi_Patron, "mi_Patron");
            this.mi_Patron.Click += new System.EventHandler(this.mi_Patron_Click);
            // 
            // toolStripSeparator21
            // 
            this.toolStripSeparator21.Name = "toolStripSeparator21";
            resources.ApplyResources(this.toolStripSeparator21, "toolStripSeparator21");
            // 
            // callCenterToolStripMenuItem
            // 
            this.callCenterToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_CCSiteStatus,
            this.toolStripSeparator23,
            this.mi_CCHistory,
            this.mi_CCDetailReport,
            this.toolStripSeparator24,
            this.mi_CCSettings,
            this.toolStripMenuItem6,
            this.mi_ProcTimeCards,
            this.globalMessagesToolStripMenuItem});
            resources.ApplyResources(this.callCenterToolStripMenuItem, "callCenterToolStripMenuItem");
            this.callCenterToolStripMenuItem.Name = "callCenterToolStripMenuItem";
            // 
            // mi_CCSiteStatus
            // 
            this.mi_CCSiteStatus.Name = "mi_CCSiteStatus";
            resources.ApplyResources(this.mi_CCSiteStatus, "mi_CCSiteStatus");
            this.mi_CCSiteStatus.Click += new System.EventHandler(this.mi_CCSiteStatus_Click);
            // 
            // toolStripSeparator23
            // 
            this.toolStripSeparator23.Name = "toolStripSeparator23";
            resources.ApplyResources(this.toolStripSeparator23, "toolStripSeparator23");
            // 
            // mi_CCHistory
            // 
            this.mi_CCHistory.Name = "mi_CCHistory";
            resources.ApplyResources(this.mi_CCHistory, "mi_CCHistory");
            this.mi_CCHistory.Click += new System.EventHandler(this.mi_CCHistory_Click);
            // 
            // mi_CCDetailReport
            // 
            this.mi_CCDetailReport.Name = "mi_CCDetailReport";
            resources.ApplyResources(this.mi_CCDetailReport, "mi_CCDetailReport");
            this.mi_CCDetailReport.Click += new System.EventHandler(this.mi_RptTCDetail_Click);
            // 
            // toolStripSeparator24
            // 
            this.toolStripSeparator24.Name = "toolStripSeparator24";
            resources.ApplyResources(this.toolStripSeparator24, "toolStripSeparator24");
            // 
            // mi_CCSettings
            // 
            this.mi_CCSettings.Name = "mi_CCSettings";
            resources.ApplyResources(this.mi_CCSettings, "mi_CCSettings");
            this.mi_CCSettings.Click += new System.EventHandler(this.mi_CCSettings_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
            // 
            // mi_ProcTimeCards
            // 
            this.mi_ProcTimeCards.Name = "mi_ProcTimeCards";
            resources.ApplyResources(this.mi_ProcTimeCards, "mi_ProcTimeCards");
            this.mi_ProcTimeCards.Click += new System.EventHandler(this.mi_ProcTimeCards_Click);
            // 
            // globalMessagesToolStripMenuItem
            // 
            this.globalMessagesToolStripMenuItem.Name = "globalMessagesToolStripMenuItem";
            resources.ApplyResources(this.globalMessagesToolStripMenuItem, "globalMessagesToolStripMenuItem");
            this.globalMessagesToolStripMenuItem.Click += new System.EventHandler(this.globalMessagesToolStripMenuItem_Click);
            // 
            // mi_PayrollMgr
            // 
            resources.ApplyResources(this.mi_PayrollMgr, "mi_PayrollMgr");
            this.mi_PayrollMgr.Name = "mi_PayrollMgr";
            this.mi_PayrollMgr.Click += new System.EventHandler(this.mi_PayrollMgr_Click);
            // 
            // accountingToolStripMenuItem
            // 
            this.accountingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.payrollStatisticsReportToolStripMenuItem,
            this.mi_EmpDeductions,
            this.mi_ARPRAnalysis,
            this.toolStripMenuItem7,
            this.mi_EditCharges,
            this.mi_ChargeReport,
            this.mi_InvoiceMgr,
            this.toolStripMenuItem8,
            this.mi_OTVerifier,
            this.mi_ProcessTWCFile,
            this.mi_DirectDepositConverter});
            resources.ApplyResources(this.accountingToolStripMenuItem, "accountingToolStripMenuItem");
            this.accountingToolStripMenuItem.Name = "accountingToolStripMenuItem";
            // 
            // payrollStatisticsReportToolStripMenuItem
            // 
            this.payrollStatisticsReportToolStripMenuItem.Name = "payrollStatisticsReportToolStripMenuItem";
            resources.ApplyResources(this.payrollStatisticsReportToolStripMenuItem, "payrollStatisticsReportToolStripMenuItem");
            this.payrollStatisticsReportToolStripMenuItem.Click += new System.EventHandler(this.payrollStatisticsReportToolStripMenuItem_Click);
            // 
            // mi_EmpDeductions
            // 
            this.mi_EmpDeductions.Name = "mi_EmpDeductions";
            resources.ApplyResources(this.mi_EmpDeductions, "mi_EmpDeductions");
            this.mi_EmpDeductions.Click += new System.EventHandler(this.mi_EmpDeductions_Click);
            // 
            // mi_ARPRAnalysis
            // 
            this.mi_ARPRAnalysis.Name = "mi_ARPRAnalysis";
            resources.ApplyResources(this.mi_ARPRAnalysis, "mi_ARPRAnalysis");
            this.mi_ARPRAnalysis.Click += new System.EventHandler(this.mi_ARPRAnalysis_Click);
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
            // 
            // mi_EditCharges
            // 
            this.mi_EditCharges.Name = "mi_EditCharges";
            resources.ApplyResources(this.mi_EditCharges, "mi_EditCharges");
            this.mi_EditCharges.Click += new System.EventHandler(this.mi_EditCharges_Click);
            // 
            // mi_ChargeReport
            // 
            this.mi_ChargeReport.Name = "mi_ChargeReport";
            resources.ApplyResources(this.mi_ChargeReport, "mi_ChargeReport");
            this.mi_ChargeReport.Click += new System.EventHandler(this.mi_ChargeReport_Click);
            // 
            // mi_InvoiceMgr
            // 
            this.mi_InvoiceMgr.Name = "mi_InvoiceMgr";
            resources.ApplyResources(this.mi_InvoiceMgr, "mi_InvoiceMgr");
            this.mi_InvoiceMgr.Click += new System.EventHandler(this.mi_InvoiceMgr_Click);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");
            // 
            // mi_OTVerifier
            // 
            this.mi_OTVerifier.Name = "mi_OTVerifier";
            resources.ApplyResources(this.mi_OTVerifier, "mi_OTVerifier");
            this.mi_OTVerifier.Click += new System.EventHandler(this.mi_OTVerifier_Click);
            // 
            // mi_ProcessTWCFile
            // 
            this.mi_ProcessTWCFile.Name = "mi_ProcessTWCFile";
            resources.ApplyResources(this.mi_ProcessTWCFile, "mi_ProcessTWCFile");
            this.mi_ProcessTWCFile.Click += new System.EventHandler(this.mi_ProcessTWCFile_Click);
            // 
            // mi_DirectDepositConverter
            // 
            this.mi_DirectDepositConverter.Name = "mi_DirectDepositConverter";
            resources.ApplyResources(this.mi_DirectDepositConverter, "mi_DirectDepositConverter");
            this.mi_DirectDepositConverter.Click += new System.EventHandler(this.Mi_DirectDepositConverter_Click);
            // 
            // salesToolStripMenuItem
            // 
            this.salesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.salesManagerToolStripMenuItem,
            this.mi_AppDataAnalysis});
            resources.ApplyResources(this.salesToolStripMenuItem, "salesToolStripMenuItem");
            this.salesToolStripMenuItem.Name = "salesToolStripMenuItem";
            // 
            // salesManagerToolStripMenuItem
            // 
            resources.ApplyResources(this.salesManagerToolStripMenuItem, "salesManagerToolStripMenuItem");
            this.salesManagerToolStripMenuItem.Name = "salesManagerToolStripMenuItem";
            this.salesManagerToolStripMenuItem.Click += new System.EventHandler(this.salesManagerToolStripMenuItem_Click);
            // 
            // mi_AppDataAnalysis
            // 
            this.mi_AppDataAnalysis.Name = "mi_AppDataAnalysis";
            resources.ApplyResources(this.mi_AppDataAnalysis, "mi_AppDataAnalysis");
            this.mi_AppDataAnalysis.Click += new System.EventHandler(this.mi_AppDataAnalysis_Click);
            // 
            // toolStripSeparator22
            // 
            this.toolStripSeparator22.Name = "toolStripSeparator22";
            resources.ApplyResources(this.toolStripSeparator22, "toolStripSeparator22");
            // 
            // mi_Badging
            // 
            resources.ApplyResources(this.mi_Badging, "mi_Badging");
            this.mi_Badging.Name = "mi_Badging";
            this.mi_Badging.Click += new System.EventHandler(this.mi_BCView_Click);
            // 
            // mi_Polygraphs
            // 
            resources.ApplyResources(this.mi_Polygraphs, "mi_Polygraphs");
            this.mi_Polygraphs.Name = "mi_Polygraphs";
            this.mi_Polygraphs.Click += new System.EventHandler(this.mi_PolyView_Click);
            // 
            // mi_PolyTracker
            // 
            resources.ApplyResources(this.mi_PolyTracker, "mi_PolyTracker");
            this.mi_PolyTracker.Name = "mi_PolyTracker";
            this.mi_PolyTracker.Click += new System.EventHandler(this.mi_PolyTracker_Click);
            // 
            // mi_Academy
            // 
            resources.ApplyResources(this.mi_Academy, "mi_Academy");
            this.mi_Academy.Name = "mi_Academy";
            this.mi_Academy.Click += new System.EventHandler(this.mi_Academy_Click);
            // 
            // mi_Guardsman
            // 
            resources.ApplyResources(this.mi_Guardsman, "mi_Guardsman");
            this.mi_Guardsman.Name = "mi_Guardsman";
            this.mi_Guardsman.Click += new System.EventHandler(this.mi_Guardsman_Click);
            // 
            // mi_Communications
            // 
            this.mi_Communications.Name = "mi_Communications";
            resources.ApplyResources(this.mi_Communications, "mi_Communications");
            this.mi_Communications.Click += new System.EventHandler(this.mi_Communications_Click);
            // 
            // mi_MapWindow
            // 
            this.mi_MapWindow.Name = "mi_MapWindow";
            resources.ApplyResources(this.mi_MapWindow, "mi_MapWindow");
            this.mi_MapWindow.Click += new System.EventHandler(this.mi_MapWindow_Click);
            // 
            // mi_VideoRecorder
            // 
            resources.ApplyResources(this.mi_VideoRecorder, "mi_VideoRecorder");
            this.mi_VideoRecorder.Name = "mi_VideoRecorder";
            this.mi_VideoRecorder.Click += new System.EventHandler(this.mi_VideoRecorder_Click);
            // 
            // mi_Speech
            // 
            this.mi_Speech.Name = "mi_Speech";
            resources.ApplyResources(this.mi_Speech, "mi_Speech");
            this.mi_Speech.Click += new System.EventHandler(this.mi_Speech_Click);
            // 
            // mi_QualityControl
            // 
            this.mi_QualityControl.Name = "mi_QualityControl";
            resources.ApplyResources(this.mi_QualityControl, "mi_QualityControl");
            this.mi_QualityControl.Click += new System.EventHandler(this.mi_QualityControl_Click);
            // 
            // mi_ViewLogs
            // 
            this.mi_ViewLogs.Name = "mi_ViewLogs";
            resources.ApplyResources(this.mi_ViewLogs, "mi_ViewLogs");
            this.mi_ViewLogs.Click += new System.EventHandler(this.mi_ViewLogs_Click);
            // 
            // mi_Backups
            // 
            resources.ApplyResources(this.mi_Backups, "mi_Backups");
            this.mi_Backups.Name = "mi_Backups";
            this.mi_Backups.Click += new System.EventHandler(this.mi_Backups_Click);
            // 
            // mi_PasswordManager
            // 
            this.mi_PasswordManager.Name = "mi_PasswordManager";
            resources.ApplyResources(this.mi_PasswordManager, "mi_PasswordManager");
            this.mi_PasswordManager.Click += new System.EventHandler(this.mi_PasswordManager_Click);
            // 
            // toolStripSeparator25
            // 
            this.toolStripSeparator25.Name = "toolStripSeparator25";
            resources.ApplyResources(this.toolStripSeparator25, "toolStripSeparator25");
            // 
            // mi_CallList
            // 
            resources.ApplyResources(this.mi_CallList, "mi_CallList");
            this.mi_CallList.Name = "mi_CallList";
            this.mi_CallList.Click += new System.EventHandler(this.mi_CallList_Click);
            // 
            // mi_ReversePhoneLookup
            // 
            this.mi_ReversePhoneLookup.Name = "mi_ReversePhoneLookup";
            resources.ApplyResources(this.mi_ReversePhoneLookup, "mi_ReversePhoneLookup");
            this.mi_ReversePhoneLookup.Click += new System.EventHandler(this.mi_ReversePhoneLookup_Click);
            // 
            // mi_VerifyDL
            // 
            this.mi_VerifyDL.Name = "mi_VerifyDL";
            resources.ApplyResources(this.mi_VerifyDL, "mi_VerifyDL");
            this.mi_VerifyDL.Click += new System.EventHandler(this.mi_VerifyDL_Click);
            // 
            // mi_VerifyEmployee
            // 
            this.mi_VerifyEmployee.Name = "mi_VerifyEmployee";
            resources.ApplyResources(this.mi_VerifyEmployee, "mi_VerifyEmployee");
            this.mi_VerifyEmployee.Click += new System.EventHandler(this.mi_VerifyEmployee_Click);
            // 
            // mi_SDNSearch
            // 
            this.mi_SDNSearch.Name = "mi_SDNSearch";
            resources.ApplyResources(this.mi_SDNSearch, "mi_SDNSearch");
            this.mi_SDNSearch.Click += new System.EventHandler(this.mi_SDNSearch_Click);
            // 
            // notePadToolStripMenuItem
            // 
            resources.ApplyResources(this.notePadToolStripMenuItem, "notePadToolStripMenuItem");
            this.notePadToolStripMenuItem.Name = "notePadToolStripMenuItem";
            this.notePadToolStripMenuItem.Click += new System.EventHandler(this.notePadToolStripMenuItem_Click);
            // 
            // hRToolStripMenuItem
            // 
            this.hRToolStripMenuItem.MergeIndex = 35;
            this.hRToolStripMenuItem.Name = "hRToolStripMenuItem";
            resources.ApplyResources(this.hRToolStripMenuItem, "hRToolStripMenuItem");
            // 
            // clientsToolStripMenuItem
            // 
            this.clientsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_ViewClients,
            this.toolStripSeparator17,
            this.reportsToolStripMenuItem1,
            this.mi_MailingLists,
            this.toolStripSeparator18,
            this.mi_AddClient,
            this.mi_AddVendor});
            this.clientsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.clientsToolStripMenuItem.MergeIndex = 40;
            this.clientsToolStripMenuItem.Name = "clientsToolStripMenuItem";
            resources.ApplyResources(this.clientsToolStripMenuItem, "clientsToolStripMenuItem");
            // 
            // mi_ViewClients
            // 
            resources.ApplyResources(this.mi_ViewClients, "mi_ViewClients");
            this.mi_ViewClients.Name = "mi_ViewClients";
            this.mi_ViewClients.Click += new System.EventHandler(this.mi_ViewClients_Click);
            // 
            // toolStripSeparator17
            // 
            this.toolStripSeparator17.Name = "toolStripSeparator17";
            resources.ApplyResources(this.toolStripSeparator17, "toolStripSeparator17");
            // 
            // reportsToolStripMenuItem1
            // 
            this.reportsToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_RptClientSiteSummary,
            this.mi_PrintSignInSheets});
            this.reportsToolStripMenuItem1.Name = "reportsToolStripMenuItem1";
            resources.ApplyResources(this.reportsToolStripMenuItem1, "reportsToolStripMenuItem1");
            // 
            // mi_RptClientSiteSummary
            // 
            this.mi_RptClientSiteSummary.Name = "mi_RptClientSiteSummary";
            resources.ApplyResources(this.mi_RptClientSiteSummary, "mi_RptClientSiteSummary");
            this.mi_RptClientSiteSummary.Click += new System.EventHandler(this.mi_ClientSite_Click);
            // 
            // mi_PrintSignInSheets
            // 
            this.mi_PrintSignInSheets.Name = "mi_PrintSignInSheets";
            resources.ApplyResources(this.mi_PrintSignInSheets, "mi_PrintSignInSheets");
            this.mi_PrintSignInSheets.Click += new System.EventHandler(this.mi_PrintSignInSheets_Click);
            // 
            // mi_MailingLists
            // 
            this.mi_MailingLists.Name = "mi_MailingLists";
            resources.ApplyResources(this.mi_MailingLists, "mi_MailingLists");
            this.mi_MailingLists.Click += new System.EventHandler(this.mi_MailingLists_Click);
            // 
            // toolStripSeparator18
            // 
            this.toolStripSeparator18.Name = "toolStripSeparator18";
            resources.ApplyResources(this.toolStripSeparator18, "toolStripSeparator18");
            // 
            // mi_AddClient
            // 
            resources.ApplyResources(this.mi_AddClient, "mi_AddClient");
            this.mi_AddClient.Name = "mi_AddClient";
            this.mi_AddClient.Click += new System.EventHandler(this.mi_AddClient_Click);
            // 
            // mi_AddVendor
            // 
            this.mi_AddVendor.Name = "mi_AddVendor";
            resources.ApplyResources(this.mi_AddVendor, "mi_AddVendor");
            this.mi_AddVendor.Click += new System.EventHandler(this.mi_AddVendor_Click);
            // 
            // contractToolStripMenuItem
            // 
            this.contractToolStripMenuItem.MergeIndex = 42;
            this.contractToolStripMenuItem.Name = "contractToolStripMenuItem";
            resources.ApplyResources(this.contractToolStripMenuItem, "contractToolStripMenuItem");
            // 
            // siteToolStripMenuItem
            // 
            this.siteToolStripMenuItem.MergeIndex = 43;
            this.siteToolStripMenuItem.Name = "siteToolStripMenuItem";
            resources.ApplyResources(this.siteToolStripMenuItem, "siteToolStripMenuItem");
            // 
            // schedulingToolStripMenuItem
            // 
            this.schedulingToolStripMenuItem.Name = "schedulingToolStripMenuItem";
            resources.ApplyResources(this.schedulingToolStripMenuItem, "schedulingToolStripMenuItem");
            // 
            // equipmentToolStripMenuItem
            // 
            this.equipmentToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_EqView,
            this.mi_ManageInventory,
            this.mi_VehicleMgr,
            this.toolStripSeparator19,
            this.reportsToolStripMenuItem2,
            this.toolStripSeparator20,
            this.mi_VehMaintEntry,
            this.mi_VehFuelEntry});
            this.equipmentToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.equipmentToolStripMenuItem.MergeIndex = 45;
            this.equipmentToolStripMenuItem.Name = "equipmentToolStripMenuItem";
            resources.ApplyResources(this.equipmentToolStripMenuItem, "equipmentToolStripMenuItem");
            // 
            // mi_EqView
            // 
            resources.ApplyResources(this.mi_EqView, "mi_EqView");
            this.mi_EqView.Name = "mi_EqView";
            this.mi_EqView.Click += new System.EventHandler(this.mi_EqView_Click);
            // 
            // mi_ManageInventory
            // 
            this.mi_ManageInventory.Name = "mi_ManageInventory";
            resources.ApplyResources(this.mi_ManageInventory, "mi_ManageInventory");
            this.mi_ManageInventory.Click += new System.EventHandler(this.mi_ManageInventory_Click);
            // 
            // mi_VehicleMgr
            // 
            resources.ApplyResources(this.mi_VehicleMgr, "mi_VehicleMgr");
            this.mi_VehicleMgr.Name = "mi_VehicleMgr";
            this.mi_VehicleMgr.Click += new System.EventHandler(this.vehicleManagerToolStripMenuItem_Click);
            // 
            // toolStripSeparator19
            // 
            this.toolStripSeparator19.Name = "toolStripSeparator19";
            resources.ApplyResources(this.toolStripSeparator19, "toolStripSeparator19");
            // 
            // reportsToolStripMenuItem2
            // 
            this.reportsToolStripMenuItem2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_CurCheckOuts,
            this.mi_Reorder,
            this.mi_Inventory,
            this.mi_Tags,
            this.toolStripSeparator26,
            this.mi_EqVehList,
            this.mi_EqVehMaint,
            this.mi_EqVehPM,
            this.mi_FuelUsageReport,
            this.toolStripMenuItem5,
            this.mi_PhoneList});
            this.reportsToolStripMenuItem2.Name = "reportsToolStripMenuItem2";
            resources.ApplyResources(this.reportsToolStripMenuItem2, "reportsToolStripMenuItem2");
            // 
            // mi_CurCheckOuts
            // 
            this.mi_CurCheckOuts.Name = "mi_CurCheckOuts";
            resources.ApplyResources(this.mi_CurCheckOuts, "mi_CurCheckOuts");
            this.mi_CurCheckOuts.Click += new System.EventHandler(this.mi_RptCurCheckouts_Click);
            // 
            // mi_Reorder
            // 
            this.mi_Reorder.Name = "mi_Reorder";
            resources.ApplyResources(this.mi_Reorder, "mi_Reorder");
            this.mi_Reorder.Click += new System.EventHandler(this.mi_RptReorder_Click);
            // 
            // mi_Inventory
            // 
            this.mi_Inventory.Name = "mi_Inventory";
            resources.ApplyResources(this.mi_Inventory, "mi_Inventory");
            this.mi_Inventory.Click += new System.EventHandler(this.mi_InventoryReport_Click);
            // 
            // mi_Tags
            // 
            this.mi_Tags.Name = "mi_Tags";
            resources.ApplyResources(this.mi_Tags, "mi_Tags");
            this.mi_Tags.Click += new System.EventHandler(this.mi_EqTags_Click);
            // 
            // toolStripSeparator26
            // 
            this.toolStripSeparator26.Name = "toolStripSeparator26";
            resources.ApplyResources(this.toolStripSeparator26, "toolStripSeparator26");
            // 
            // mi_EqVehList
            // 
            this.mi_EqVehList.Name = "mi_EqVehList";
            resources.ApplyResources(this.mi_EqVehList, "mi_EqVehList");
            this.mi_EqVehList.Click += new System.EventHandler(this.mi_EqVehList_Click);
            // 
            // mi_EqVehMaint
            // 
            this.mi_EqVehMaint.Name = "mi_EqVehMaint";
            resources.ApplyResources(this.mi_EqVehMaint, "mi_EqVehMaint");
            this.mi_EqVehMaint.Click += new System.EventHandler(this.mi_EqVehMaint_Click);
            // 
            // mi_EqVehPM
            // 
            this.mi_EqVehPM.Name = "mi_EqVehPM";
            resources.ApplyResources(this.mi_EqVehPM, "mi_EqVehPM");
            this.mi_EqVehPM.Click += new System.EventHandler(this.mi_EqVehPM_Click);
            // 
            // mi_FuelUsageReport
            // 
            this.mi_FuelUsageReport.Name = "mi_FuelUsageReport";
            resources.ApplyResources(this.mi_FuelUsageReport, "mi_FuelUsageReport");
            this.mi_FuelUsageReport.Click += new System.EventHandler(this.mi_FuelUsageReport_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
            // 
            // mi_PhoneList
            // 
            this.mi_PhoneList.Name = "mi_PhoneList";
            resources.ApplyResources(this.mi_PhoneList, "mi_PhoneList");
            this.mi_PhoneList.Click += new System.EventHandler(this.mi_PhoneList_Click);
            // 
            // toolStripSeparator20
            // 
            this.toolStripSeparator20.Name = "toolStripSeparator20";
            resources.ApplyResources(this.toolStripSeparator20, "toolStripSeparator20");
            // 
            // mi_VehMaintEntry
            // 
            resources.ApplyResources(this.mi_VehMaintEntry, "mi_VehMaintEntry");
            this.mi_VehMaintEntry.Name = "mi_VehMaintEntry";
            this.mi_VehMaintEntry.Click += new System.EventHandler(this.mi_VehMaintEntry_Click);
            // 
            // mi_VehFuelEntry
            // 
            resources.ApplyResources(this.mi_VehFuelEntry, "mi_VehFuelEntry");
            this.mi_VehFuelEntry.Name = "mi_VehFuelEntry";
            this.mi_VehFuelEntry.Click += new System.EventHandler(this.mi_VehFuelEntry_Click);
            // 
            // trackerToolStripMenuItem
            // 
            this.trackerToolStripMenuItem.MergeIndex = 47;
            this.trackerToolStripMenuItem.Name = "trackerToolStripMenuItem";
            resources.ApplyResources(this.trackerToolStripMenuItem, "trackerToolStripMenuItem");
            // 
            // polygraphsToolStripMenuItem
            // 
            this.polygraphsToolStripMenuItem.MergeIndex = 47;
            this.polygraphsToolStripMenuItem.Name = "polygraphsToolStripMenuItem";
            resources.ApplyResources(this.polygraphsToolStripMenuItem, "polygraphsToolStripMenuItem");
            // 
            // badgingToolStripMenuItem
            // 
            this.badgingToolStripMenuItem.MergeIndex = 47;
            this.badgingToolStripMenuItem.Name = "badgingToolStripMenuItem";
            resources.ApplyResources(this.badgingToolStripMenuItem, "badgingToolStripMenuItem");
            // 
            // academyToolStripMenuItem
            // 
            this.academyToolStripMenuItem.MergeIndex = 47;
            this.academyToolStripMenuItem.Name = "academyToolStripMenuItem";
            resources.ApplyResources(this.academyToolStripMenuItem, "academyToolStripMenuItem");
            // 
            // mi_Windows
            // 
            this.mi_Windows.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.mi_Windows.MergeIndex = 60;
            this.mi_Windows.Name = "mi_Windows";
            resources.ApplyResources(this.mi_Windows, "mi_Windows");
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_AboutHQ,
            this.toolStripMenuItem3,
            this.mi_FastSupport,
            this.mi_ReportBug,
            this.mi_BugTracker,
            this.mi_CheckForUpdates});
            this.helpToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.helpToolStripMenuItem.MergeIndex = 100;
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // mi_AboutHQ
            // 
            this.mi_AboutHQ.Name = "mi_AboutHQ";
            resources.ApplyResources(this.mi_AboutHQ, "mi_AboutHQ");
            this.mi_AboutHQ.Click += new System.EventHandler(this.mi_AboutHQ_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // mi_FastSupport
            // 
            resources.ApplyResources(this.mi_FastSupport, "mi_FastSupport");
            this.mi_FastSupport.Name = "mi_FastSupport";
            this.mi_FastSupport.Click += new System.EventHandler(this.mi_FastSupport_Click);
            // 
            // mi_ReportBug
            // 
            resources.ApplyResources(this.mi_ReportBug, "mi_ReportBug");
            this.mi_ReportBug.Name = "mi_ReportBug";
            this.mi_ReportBug.Click += new System.EventHandler(this.mi_ReportBug_Click);
            // 
            // mi_BugTracker
            // 
            this.mi_BugTracker.Name = "mi_BugTracker";
            resources.ApplyResources(this.mi_BugTracker, "mi_BugTracker");
            this.mi_BugTracker.Click += new System.EventHandler(this.mi_BugTracker_Click);
            // 
            // mi_CheckForUpdates
            // 
            this.mi_CheckForUpdates.Name = "mi_CheckForUpdates";
            resources.ApplyResources(this.mi_CheckForUpdates, "mi_CheckForUpdates");
            this.mi_CheckForUpdates.Click += new System.EventHandler(this.mi_CheckForUpdates_Click);
            // 
            // tb_FullAccess
            // 
            resources.ApplyResources(this.tb_FullAccess, "tb_FullAccess");
            this.tb_FullAccess.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tb_FullAccess.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.tb_FullAccess.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_Employees,
            this.b_AppManager,
            this.b_QuickApplicant,
            this.b_AddApplicant,
            this.b_ShowChecklists,
            this.sep_Employees,
            this.b_Equipment,
            this.b_VehicleMgr,
            this.sep_Equipment,
            this.b_Clients,
            this.b_AddClient,
            this.b_SalesManager,
            this.sep_Clients,
            this.b_Badging,
            this.b_Polygraphs,
            this.b_TestTracker,
            this.b_Academy,
            this.sep_Features,
            this.b_Guardsman,
            this.b_CallCenter,
            this.b_Scheduling,
            this.sep_Scheduling,
            this.b_VerifyEmployee,
            this.b_VerifyDL,
            this.sep_Accounting,
            this.b_PayrollMgr,
            this.b_InvoiceMgr,
            this.b_TimeClock,
            this.tb_Patron,
            this.sep_Verify,
            this.b_BugTracker,
            this.l_HQUpdate,
            this.l_RSUpdate});
            this.tb_FullAccess.Name = "tb_FullAccess";
            // 
            // b_Employees
            // 
            resources.ApplyResources(this.b_Employees, "b_Employees");
            this.b_Employees.Name = "b_Employees";
            this.b_Employees.Click += new System.EventHandler(this.mi_ViewEmployees_Click);
            // 
            // b_AppManager
            // 
            resources.ApplyResources(this.b_AppManager, "b_AppManager");
            this.b_AppManager.Name = "b_AppManager";
            this.b_AppManager.Click += new System.EventHandler(this.b_AppManager_Click);
            // 
            // b_QuickApplicant
            // 
            resources.ApplyResources(this.b_QuickApplicant, "b_QuickApplicant");
            this.b_QuickApplicant.Name = "b_QuickApplicant";
            this.b_QuickApplicant.Click += new System.EventHandler(this.b_QuickApplicant_Click);
            // 
            // b_AddApplicant
            // 
            resources.ApplyResources(this.b_AddApplicant, "b_AddApplicant");
            this.b_AddApplicant.Name = "b_AddApplicant";
            this.b_AddApplicant.Click += new System.EventHandler(this.mi_AddApplicant_Click);
            // 
            // b_ShowChecklists
            // 
            resources.ApplyResources(this.b_ShowChecklists, "b_ShowChecklists");
            this.b_ShowChecklists.Name = "b_ShowChecklists";
            this.b_ShowChecklists.Click += new System.EventHandler(this.mi_ViewChecklists_Click);
            // 
            // sep_Employees
            // 
            this.sep_Employees.Name = "sep_Employees";
            resources.ApplyResources(this.sep_Employees, "sep_Employees");
            // 
            // b_Equipment
            // 
            resources.ApplyResources(this.b_Equipment, "b_Equipment");
            this.b_Equipment.Name = "b_Equipment";
            this.b_Equipment.Click += new System.EventHandler(this.mi_EqView_Click);
            // 
            // b_VehicleMgr
            // 
            resources.ApplyResources(this.b_VehicleMgr, "b_VehicleMgr");
            this.b_VehicleMgr.Name = "b_VehicleMgr";
            this.b_VehicleMgr.Click += new System.EventHandler(this.b_VehicleMgr_Click);
            // 
            // sep_Equipment
            // 
            this.sep_Equipment.Name = "sep_Equipment";
            resources.ApplyResources(this.sep_Equipment, "sep_Equipment");
            // 
            // b_Clients
            // 
            resources.ApplyResources(this.b_Clients, "b_Clients");
            this.b_Clients.Name = "b_Clients";
            this.b_Clients.Click += new System.EventHandler(this.mi_ViewClients_Click);
            // 
            // b_AddClient
            // 
            resources.ApplyResources(this.b_AddClient, "b_AddClient");
            this.b_AddClient.Name = "b_AddClient";
            this.b_AddClient.Click += new System.EventHandler(this.b_AddClient_Click);
            // 
            // b_SalesManager
            // 
            resources.ApplyResources(this.b_SalesManager, "b_SalesManager");
            this.b_SalesManager.Name = "b_SalesManager";
            this.b_SalesManager.Click += new System.EventHandler(this.b_SalesManager_Click);
            // 
            // sep_Clients
            // 
            this.sep_Clients.Name = "sep_Clients";
            resources.ApplyResources(this.sep_Clients, "sep_Clients");
            // 
            // b_Badging
            // 
            resources.ApplyResources(this.b_Badging, "b_Badging");
            this.b_Badging.Name = "b_Badging";
            this.b_Badging.Click += new System.EventHandler(this.b_Badging_Click);
            // 
            // b_Polygraphs
            // 
            resources.ApplyResources(this.b_Polygraphs, "b_Polygraphs");
            this.b_Polygraphs.Name = "b_Polygraphs";
            this.b_Polygraphs.Click += new System.EventHandler(this.b_Polygraphs_Click);
            // 
            // b_TestTracker
            // 
            resources.ApplyResources(this.b_TestTracker, "b_TestTracker");
            this.b_TestTracker.Name = "b_TestTracker";
            this.b_TestTracker.Click += new System.EventHandler(this.b_TestTracker_Click);
            // 
            // b_Academy
            // 
            resources.ApplyResources(this.b_Academy, "b_Academy");
            this.b_Academy.Name = "b_Academy";
            this.b_Academy.Click += new System.EventHandler(this.b_Academy_Click);
            // 
            // sep_Features
            // 
            this.sep_Features.Name = "sep_Features";
            resources.ApplyResources(this.sep_Features, "sep_Features");
            // 
            // b_Guardsman
            // 
            resources.ApplyResources(this.b_Guardsman, "b_Guardsman");
            this.b_Guardsman.Name = "b_Guardsman";
            this.b_Guardsman.Click += new System.EventHandler(this.b_Guardsman_Click);
            // 
            // b_CallCenter
            // 
            resources.ApplyResources(this.b_CallCenter, "b_CallCenter");
            this.b_CallCenter.Name = "b_CallCenter";
            this.b_CallCenter.Click += new System.EventHandler(this.b_CallCenter_Click);
            // 
            // b_Scheduling
            // 
            resources.ApplyResources(this.b_Scheduling, "b_Scheduling");
            this.b_Scheduling.Name = "b_Scheduling";
            this.b_Scheduling.Click += new System.EventHandler(this.b_Scheduling_Click);
            // 
            // sep_Scheduling
            // 
            this.sep_Scheduling.Name = "sep_Scheduling";
            resources.ApplyResources(this.sep_Scheduling, "sep_Scheduling");
            // 
            // b_VerifyEmployee
            // 
            resources.ApplyResources(this.b_VerifyEmployee, "b_VerifyEmployee");
            this.b_VerifyEmployee.Name = "b_VerifyEmployee";
            this.b_VerifyEmployee.Click += new System.EventHandler(this.b_VerifyEmployee_Click);
            // 
            // b_VerifyDL
            // 
            resources.ApplyResources(this.b_VerifyDL, "b_VerifyDL");
            this.b_VerifyDL.Name = "b_VerifyDL";
            this.b_VerifyDL.Click += new System.EventHandler(this.b_VerifyDL_Click);
            // 
            // sep_Accounting
            // 
            this.sep_Accounting.Name = "sep_Accounting";
            resources.ApplyResources(this.sep_Accounting, "sep_Accounting");
            // 
            // b_PayrollMgr
            // 
            resources.ApplyResources(this.b_PayrollMgr, "b_PayrollMgr");
            this.b_PayrollMgr.Name = "b_PayrollMgr";
            this.b_PayrollMgr.Click += new System.EventHandler(this.b_PayrollMgr_Click);
            // 
            // b_InvoiceMgr
            // 
            this.b_InvoiceMgr.Image = global::HQ.Properties.Resources.Cash32;
            resources.ApplyResources(this.b_InvoiceMgr, "b_InvoiceMgr");
            this.b_InvoiceMgr.Name = "b_InvoiceMgr";
            this.b_InvoiceMgr.Click += new System.EventHandler(this.b_InvoiceMgr_Click);
            // 
            // b_TimeClock
            // 
            this.b_TimeClock.Image = global::HQ.Properties.Resources.task;
            resources.ApplyResources(this.b_TimeClock, "b_TimeClock");
            this.b_TimeClock.Name = "b_TimeClock";
            this.b_TimeClock.Click += new System.EventHandler(this.b_TimeClock_Click);
            // 
            // tb_Patron
            // 
            resources.ApplyResources(this.tb_Patron, "tb_Patron");
            this.tb_Patron.Name = "tb_Patron";
            this.tb_Patron.Click += new System.EventHandler(this.tb_Patron_Click);
            // 
            // sep_Verify
            // 
            this.sep_Verify.Name = "sep_Verify";
            resources.ApplyResources(this.sep_Verify, "sep_Verify");
            // 
            // b_BugTracker
            // 
            resources.ApplyResources(this.b_BugTracker, "b_BugTracker");
            this.b_BugTracker.Name = "b_BugTracker";
            this.b_BugTracker.Click += new System.EventHandler(this.b_BugTracker_Click);
            // 
            // l_HQUpdate
            // 
            resources.ApplyResources(this.l_HQUpdate, "l_HQUpdate");
            this.l_HQUpdate.Name = "l_HQUpdate";
            // 
            // l_RSUpdate
            // 
            resources.ApplyResources(this.l_RSUpdate, "l_RSUpdate");
            this.l_RSUpdate.Name = "l_RSUpdate";
            // 
            // toolbarIcons
            // 
            this.toolbarIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.toolbarIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("toolbarIcons.ImageStream")));
            this.toolbarIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.toolbarIcons.Images.SetKeyName(0, "");
            this.toolbarIcons.Images.SetKeyName(1, "");
            this.toolbarIcons.Images.SetKeyName(2, "");
            this.toolbarIcons.Images.SetKeyName(3, "");
            this.toolbarIcons.Images.SetKeyName(4, "");
            this.toolbarIcons.Images.SetKeyName(5, "");
            this.toolbarIcons.Images.SetKeyName(6, "");
            this.toolbarIcons.Images.SetKeyName(7, "");
            this.toolbarIcons.Images.SetKeyName(8, "");
            this.toolbarIcons.Images.SetKeyName(9, "");
            this.toolbarIcons.Images.SetKeyName(10, "");
            this.toolbarIcons.Images.SetKeyName(11, "");
            this.toolbarIcons.Images.SetKeyName(12, "");
            this.toolbarIcons.Images.SetKeyName(13, "");
            this.toolbarIcons.Images.SetKeyName(14, "");
            this.toolbarIcons.Images.SetKeyName(15, "");
            // 
            // cm_Spellchecker
            // 
            this.cm_Spellchecker.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.cm_Spellchecker.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_Undo,
            this.toolStripMenuItem13,
            this.mi_Cut,
            this.mi_Copy,
            this.mi_Paste,
            this.mi_Clear,
            this.toolStripMenuItem14,
            this.mi_SpellChecker,
            this.mi_GrammarChecker});
            this.cm_Spellchecker.Name = "cm_Spellchecker";
            resources.ApplyResources(this.cm_Spellchecker, "cm_Spellchecker");
            // 
            // mi_Undo
            // 
            this.mi_Undo.Name = "mi_Undo";
            resources.ApplyResources(this.mi_Undo, "mi_Undo");
            this.mi_Undo.Click += new System.EventHandler(this.mi_Undo_Click);
            // 
            // toolStripMenuItem13
            // 
            this.toolStripMenuItem13.Name = "toolStripMenuItem13";
            resources.ApplyResources(this.toolStripMenuItem13, "toolStripMenuItem13");
            // 
            // mi_Cut
            // 
            this.mi_Cut.Name = "mi_Cut";
            resources.ApplyResources(this.mi_Cut, "mi_Cut");
            this.mi_Cut.Click += new System.EventHandler(this.mi_Cut_Click_1);
            // 
            // mi_Copy
            // 
            this.mi_Copy.Name = "mi_Copy";
            resources.ApplyResources(this.mi_Copy, "mi_Copy");
            this.mi_Copy.Click += new System.EventHandler(this.mi_Copy_Click);
            // 
            // mi_Paste
            // 
            this.mi_Paste.Name = "mi_Paste";
            resources.ApplyResources(this.mi_Paste, "mi_Paste");
            this.mi_Paste.Click += new System.EventHandler(this.mi_Paste_Click);
            // 
            // mi_Clear
            // 
            this.mi_Clear.Name = "mi_Clear";
            resources.ApplyResources(this.mi_Clear, "mi_Clear");
            this.mi_Clear.Click += new System.EventHandler(this.mi_Clear_Click);
            // 
            // toolStripMenuItem14
            // 
            this.toolStripMenuItem14.Name = "toolStripMenuItem14";
            resources.ApplyResources(this.toolStripMenuItem14, "toolStripMenuItem14");
            // 
            // mi_SpellChecker
            // 
            this.mi_SpellChecker.Name = "mi_SpellChecker";
            resources.ApplyResources(this.mi_SpellChecker, "mi_SpellChecker");
            this.mi_SpellChecker.Click += new System.EventHandler(this.mi_SpellChecker_Click);
            // 
            // mi_GrammarChecker
            // 
            this.mi_GrammarChecker.Name = "mi_GrammarChecker";
            resources.ApplyResources(this.mi_GrammarChecker, "mi_GrammarChecker");
            this.mi_GrammarChecker.Click += new System.EventHandler(this.mi_GrammarChecker_Click);
            // 
            // ofd_DirectDeposit
            // 
            this.ofd_DirectDeposit.FileName = "RPSDATACH.dat";
            resources.ApplyResources(this.ofd_DirectDeposit, "ofd_DirectDeposit");
            // 
            // sfd_DirectDeposit
            // 
            this.sfd_DirectDeposit.DefaultExt = "csv";
            this.sfd_DirectDeposit.FileName = "RPSDATACH";
            resources.ApplyResources(this.sfd_DirectDeposit, "sfd_DirectDeposit");
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.toolStripContainer1);
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.ResizeBegin += new System.EventHandler(this.MainForm_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.MainForm_ResizeEnd);
            this.LocationChanged += new System.EventHandler(this.MainForm_LocationChanged);
            this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MainForm_Paint);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tb_FullAccess.ResumeLayout(false);
            this.tb_FullAccess.PerformLayout();
            this.cm_Spellchecker.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
