/*
 * Refreshes the main window's menus and toolbars from the current connection's validated
 * credentials, permissions, read-only flag and per-user toolbar settings. UpdateToolbar first
 * starts building the groups menu without awaiting it, then passes each top-level menu except Edit
 * to DisableMenus. After that, each item's Enabled comes from Allows checks, sometimes combined
 * with ReadOnly, and each toolbar button's Visible comes from a "TB ..." setting compared with
 * eShow. Section separators are then shown or hidden, the toolbar height is set from how many
 * full-access buttons are usable, and the groups task is awaited before its menu items are
 * enabled. Without validated credentials, only the toolbar container height changes.
 */
using System;
using System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Diagnostics.Eventing.Reader;
using System.Data.Common;
using System.Diagnostics;
using System.Net.Mail;
using Microsoft.Win32;
using System.Data.SqlTypes;
using System.ComponentModel.Design;
using System.Threading.Tasks;
using HQ.Patron;

namespace HQ
{
  public partial class MainForm 
  {
    /// <summary>
    /// Async and awaited step by step, so the updates run in the order written, with control
    /// returning to the caller at each GetSetting await. Callers that need the final state, such as
    /// the container height or the enabled group items, must await the returned task.
    /// </summary>
    public async Task UpdateToolbar()
    {
      // With unvalidated credentials, no menu or button state is touched; only the else branch
      // runs and collapses the toolbar container.
      if( mConnMgr.ValidatedCredentials )
      {
        // Not awaited here, so the groups menu is built while the settings lookups below run. It
        // is awaited near the end, just before the group drop-down items are enabled, so any
        // exception from BuildGroupsMenu surfaces at that later await.
        Task bgTask = BuildGroupsMenu( mConnMgr, mi_EmpGroups );

        foreach( object obj in menuStrip1.Items )
        {
          ToolStripItem tsi = (ToolStripItem) obj;

          // Items that are not ToolStripMenuItem are skipped, as is the Edit menu, which keeps its
          // current state. Every other top-level menu goes to DisableMenus before the per-item
          // Enabled values below are applied.
          if( tsi is ToolStripMenuItem && tsi != mi_Edit )
            DisableMenus( (ToolStripMenuItem) tsi );
        }

        // get screen count and enable/disable patron manager button/menu item
        int screenCount = Screen.AllScreens.Length;
        // The patron manager needs more than one display. For example, one monitor gives an
        // AllScreens length of 1, which disables both the menu item and the button, whatever the
        // setting says.
        mi_Patron.Enabled = tb_Patron.Enabled = screenCount > 1;
        // Visibility follows the user setting only, so the button can be shown while disabled on a
        // single-screen machine.
        tb_Patron.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB PATRON MANAGER" ) ) == Settings.EValue.eShow );

        // reapply patron manager if screen valid & setting valid
        if( screenCount > 1 && ( await Settings.GetSetting( mConnMgr, "SHOW PATRON MANAGER" ) ) == Settings.EValue.eShow )
          PatronController.ActivateController( mConnMgr, true );

        // Employees
        b_Employees.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        // Pattern for each toolbar button: Enabled comes from a permission and Visible from its
        // own "TB ..." setting. The two are independent, so a permitted button can be hidden and a
        // visible one can be greyed out.
        b_Employees.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB EMPLOYEES" ) ) == Settings.EValue.eShow );

        // App Manager
        b_AppManager.Enabled = mConnMgr.Allows( Permissions.kApplicants_View );
        b_AppManager.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB APP MANAGER" ) ) == Settings.EValue.eShow );

        // Add Applicant
        b_AddApplicant.Enabled = mConnMgr.Allows( Permissions.kApplicants_Create ) && !mConnMgr.ReadOnly;
        // For write actions, ReadOnly hides the button as well as disabling it, even when its
        // setting is eShow.
        b_AddApplicant.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB ADD APPLICANT" ) ) == Settings.EValue.eShow ) &&
          !mConnMgr.ReadOnly;

        // Quick Applicant
        b_QuickApplicant.Enabled = mConnMgr.Allows( Permissions.kApplicants_Create ) && !mConnMgr.ReadOnly;
        // Uses the same permission and ReadOnly rule as the Add Applicant button.
        b_QuickApplicant.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB QUICK APPLICANT" ) ) == Settings.EValue.eShow ) &&
          !mConnMgr.ReadOnly;

        // Open Checklists
        b_ShowChecklists.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        b_ShowChecklists.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB OPEN CHECKLISTS" ) ) == Settings.EValue.eShow );

        // Verify Employee
        b_VerifyEmployee.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        b_VerifyEmployee.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB VERIFY EMPLOYEE" ) ) == Settings.EValue.eShow );

        // Verify DL
        b_VerifyDL.Enabled = true; /* allow use in lieu of credentials */
        // Visibility still follows the user setting, while Enabled was set true above without a
        // permission check.
        b_VerifyDL.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB VERIFY DL" ) ) == Settings.EValue.eShow );

        // is any option for main employee tool bar section set
        bool segEmps =
          ( ( await Settings.GetSetting( mConnMgr, "TB EMPLOYEES" ) ) == Settings.EValue.eShow ) ||
          ( ( await Settings.GetSetting( mConnMgr, "TB APP MANAGER" ) ) == Settings.EValue.eShow ) ||
          ( ( await Settings.GetSetting( mConnMgr, "TB ADD APPLICANT" ) ) == Settings.EValue.eShow ) ||
          ( ( await Settings.GetSetting( mConnMgr, "TB QUICK APPLICANT" ) ) == Settings.EValue.eShow ) ||
          ( ( await Settings.GetSetting( mConnMgr, "TB OPEN CHECKLISTS" ) ) == Settings.EValue.eShow );

        // main menu
        // employees
        mi_EmployeeList.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        // Main-menu items are only enabled or disabled here and are never hidden, unlike the
        // toolbar buttons.
        mi_SearchEmployees.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        // Menu entries that create records also require a connection that is not ReadOnly, in
        // addition to the create permission.
        mi_AddApplicant.Enabled = mConnMgr.Allows( Permissions.kApplicants_Create ) && !mConnMgr.ReadOnly;
        mi_QuickApplicant.Enabled = mConnMgr.Allows( Permissions.kApplicants_Create ) && !mConnMgr.ReadOnly;
        mi_ChangeToApplicant.Enabled = mConnMgr.Allows( Permissions.kApplicants_Create ) && !mConnMgr.ReadOnly;
        mi_AddContractor.Enabled = mConnMgr.Allows( Permissions.kContractors_Create ) && !mConnMgr.ReadOnly;
        mi_VerifyEmployee.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        mi_DefLicenses.Enabled = mConnMgr.Allows( Permissions.kDefine_Licenses );
        mi_DefSkills.Enabled = mConnMgr.Allows( Permissions.kDefine_Skills );
        // The phone, address and email definition entries all share the kDefine_AddrTypes
        // permission.
        mi_DefPhones.Enabled = mConnMgr.Allows( Permissions.kDefine_AddrTypes );
        mi_DefAddrs.Enabled = mConnMgr.Allows( Permissions.kDefine_AddrTypes );
        mi_DefEmails.Enabled = mConnMgr.Allows( Permissions.kDefine_AddrTypes );
        mi_DefEmpReceivables.Enabled = mConnMgr.Allows( Permissions.kDefine_EmpReceivables );
        mi_DefFirearms.Enabled = mConnMgr.Allows( Permissions.kDefine_Firearms );
        mi_DefCheckListItems.Enabled = mConnMgr.Allows( Permissions.kDefine_CheckList );
        mi_DefAuthorizations.Enabled = mConnMgr.Allows( Permissions.kDefine_Authorizations );
        mi_DefOffenses.Enabled = mConnMgr.Allows( Permissions.kDefine_Offenses );
        // Enabled by the random-tests permission rather than by a define permission like the items
        // around it.
        mi_DefRandomTests.Enabled = mConnMgr.Allows( Permissions.kEmployee_RandomTests );
        mi_ViewChecklists.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        mi_EmpTrends.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        mi_ShowCountsByZip.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        mi_CalcHUBZoneStats.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        // Requires its own kEmployee_NACHA permission, not the general view permission.
        mi_NACHAManager.Enabled = mConnMgr.Allows( Permissions.kEmployee_NACHA );
        mi_VerifySSN.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        // Requires edit permission, not view, as does the insurance manager below.
        mi_LicenseManager.Enabled = mConnMgr.Allows( Permissions.kEmployee_Edit );
        mi_InsuranceMgr.Enabled = mConnMgr.Allows( Permissions.kEmployee_Edit );
        mi_CurEmpStats.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        mi_TurnoverAnalysis.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );

        // clients
        b_Clients.Enabled = mConnMgr.Allows( Permissions.kClient_View );
        // In this block, client menu items are enabled by permission, and the two client buttons
        // also take visibility from their settings.
        b_Clients.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB CLIENTS" ) ) == Settings.EValue.eShow );
        b_AddClient.Enabled = mConnMgr.Allows( Permissions.kClient_Create );
        b_AddClient.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB ADD CLIENT" ) ) == Settings.EValue.eShow );
        mi_ViewClients.Enabled = mConnMgr.Allows( Permissions.kClient_View );
        // Adding a client or a vendor needs both the client create permission and a writable
        // connection.
        mi_AddClient.Enabled = mConnMgr.Allows( Permissions.kClient_Create ) && !mConnMgr.ReadOnly;
        mi_AddVendor.Enabled = mConnMgr.Allows( Permissions.kClient_Create ) && !mConnMgr.ReadOnly;
        mi_QualityControl.Enabled = mConnMgr.Allows( Permissions.kClient_View );
        mi_PrintSignInSheets.Enabled = mConnMgr.Allows( Permissions.kClient_View );

        // is any option for main clients tool bar section set
        bool segClients =
          ( ( await Settings.GetSetting( mConnMgr, "TB CLIENTS" ) ) == Settings.EValue.eShow ) ||
          ( ( await Settings.GetSetting( mConnMgr, "TB ADD CLIENT" ) ) == Settings.EValue.eShow ) ||
          ( ( await Settings.GetSetting( mConnMgr, "TB SALES MANAGER" ) ) == Settings.EValue.eShow );

        // sales
        salesManagerToolStripMenuItem.Enabled = mConnMgr.Allows( Permissions.kContract_View );
        // The sales menu entries check kContract_View, while the sales toolbar button below checks
        // kProposal_View, so a user can have one without the other.
        mi_AppDataAnalysis.Enabled = mConnMgr.Allows( Permissions.kContract_View );
        mi_MailingLists.Enabled = mConnMgr.Allows( Permissions.kClient_View );
        b_SalesManager.Enabled = mConnMgr.Allows( Permissions.kProposal_View );
        b_SalesManager.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB SALES MANAGER" ) ) == Settings.EValue.eShow );
        mi_EditPropGlobals.Enabled = mConnMgr.Allows( Permissions.kContract_View );
        mi_EditPropSets.Enabled = mConnMgr.Allows( Permissions.kContract_View );

        // equipment
        b_Equipment.Enabled = mConnMgr.Allows( Permissions.kEquipment_View );
        b_Equipment.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB EQUIPMENT" ) ) == Settings.EValue.eShow );
        mi_EqView.Enabled = mConnMgr.Allows( Permissions.kEquipment_View );
        mi_ManageInventory.Enabled = mConnMgr.Allows( Permissions.kEquipment_View );
        // Fuel and maintenance entry write data, so a ReadOnly connection disables them. The list
        // and report items that follow only need the permission.
        mi_VehFuelEntry.Enabled = mConnMgr.Allows( Permissions.kEquipment_VehFuel ) && !mConnMgr.ReadOnly;
        mi_VehMaintEntry.Enabled = mConnMgr.Allows( Permissions.kEquipment_VehMaint ) && !mConnMgr.ReadOnly;
        mi_EqVehList.Enabled = mConnMgr.Allows( Permissions.kEquipment_VehMaint );
        mi_EqVehMaint.Enabled = mConnMgr.Allows( Permissions.kEquipment_VehMaint );
        mi_EqVehPM.Enabled = mConnMgr.Allows( Permissions.kEquipment_VehMaint );
        mi_FuelUsageReport.Enabled = mConnMgr.Allows( Permissions.kEquipment_VehMaint );
        mi_PhoneList.Enabled = mConnMgr.Allows( Permissions.kEquipment_View );
        mi_VehicleMgr.Enabled = mConnMgr.Allows( Permissions.kEquipment_VehMaint );
        b_VehicleMgr.Enabled = mConnMgr.Allows( Permissions.kEquipment_VehMaint );
        b_VehicleMgr.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB VEHICLE MGR" ) ) == Settings.EValue.eShow );

        // is any option for main equipment tool bar section set
        bool segEquipment =
          ( ( await Settings.GetSetting( mConnMgr, "TB EQUIPMENT" ) ) == Settings.EValue.eShow ) ||
          ( ( await Settings.GetSetting( mConnMgr, "TB VEHICLE MGR" ) ) == Settings.EValue.eShow );

        // accounting
        mi_PayrollMgr.Enabled = true; /* allow use in lieu of credentials */
        // Guardsman and background checks each have one permission shared by the menu item and the
        // toolbar button.
        mi_Guardsman.Enabled = mConnMgr.Allows( Permissions.kGuardsman );
        b_Guardsman.Enabled = mConnMgr.Allows( Permissions.kGuardsman );
        b_Guardsman.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB GUARDSMAN" ) ) == Settings.EValue.eShow );
        b_Badging.Enabled = mConnMgr.Allows( Permissions.kBackgroundChecks );
        b_Badging.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB BACKGROUNDS" ) ) == Settings.EValue.eShow );
        mi_Badging.Enabled = mConnMgr.Allows( Permissions.kBackgroundChecks );
        mi_ChargeReport.Enabled = mConnMgr.Allows( Permissions.kTests_ViewCharges );
        mi_EditCharges.Enabled = mConnMgr.Allows( Permissions.kTests_ViewCharges );
        mi_InvoiceMgr.Enabled = mConnMgr.Allows( Permissions.kTests_ViewCharges );
        b_InvoiceMgr.Enabled = mConnMgr.Allows( Permissions.kTests_ViewCharges );
        b_InvoiceMgr.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB INVOICES" ) ) == Settings.EValue.eShow );
        // Only Visible is assigned to the payroll button in this method.
        b_PayrollMgr.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB PAYROLL" ) ) == Settings.EValue.eShow );
        // Enabled without a permission check, but can still be hidden by the TB TIMECLOCK setting.
        b_TimeClock.Enabled = true; /* allow use in lieu of credentials */
        b_TimeClock.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB TIMECLOCK" ) ) == Settings.EValue.eShow );
        // The accounting menu items share the single kAccounting permission.
        mi_EmpDeductions.Enabled = mConnMgr.Allows( Permissions.kAccounting );
        mi_ARPRAnalysis.Enabled = mConnMgr.Allows( Permissions.kAccounting );
        mi_ProcessTWCFile.Enabled = mConnMgr.Allows( Permissions.kAccounting );
        mi_DirectDepositConverter.Enabled = mConnMgr.Allows( Permissions.kAccounting );
        payrollStatisticsReportToolStripMenuItem.Enabled = mConnMgr.Allows( Permissions.kAccounting );

        // is any option for accounting tool bar section set
        bool segAccounting =
          ( ( await Settings.GetSetting( mConnMgr, "TB PAYROLL" ) ) == Settings.EValue.eShow ) ||
          ( ( await Settings.GetSetting( mConnMgr, "TB BILLING" ) ) == Settings.EValue.eShow );

        // polygraphs
        b_Polygraphs.Enabled = mConnMgr.Allows( Permissions.kPolygraphs );
        b_Polygraphs.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB POLYGRAPHS" ) ) == Settings.EValue.eShow );
        mi_Polygraphs.Enabled = mConnMgr.Allows( Permissions.kPolygraphs );
        // Either the polygraph or the background-check permission is enough. For example, a user
        // with only kBackgroundChecks still gets the test tracker menu item and button.
        mi_PolyTracker.Enabled = ( mConnMgr.Allows( Permissions.kPolygraphs ) || mConnMgr.Allows( Permissions.kBackgroundChecks ) );
        b_TestTracker.Enabled = ( mConnMgr.Allows( Permissions.kPolygraphs ) || mConnMgr.Allows( Permissions.kBackgroundChecks ) );
        b_TestTracker.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB TEST TRACKER" ) ) == Settings.EValue.eShow );

        // call center
        b_CallCenter.Enabled = mConnMgr.Allows( Permissions.kCallCenter );
        b_CallCenter.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB CALLCENTER" ) ) == Settings.EValue.eShow );
        // Every call-center menu entry, including time-card processing and global messages,
        // depends on kCallCenter.
        mi_CCSettings.Enabled = mConnMgr.Allows( Permissions.kCallCenter );
        mi_CCSiteStatus.Enabled = mConnMgr.Allows( Permissions.kCallCenter );
        mi_CCHistory.Enabled = mConnMgr.Allows( Permissions.kCallCenter );
        mi_CCDetailReport.Enabled = mConnMgr.Allows( Permissions.kCallCenter );
        mi_ProcTimeCards.Enabled = mConnMgr.Allows( Permissions.kCallCenter );
        globalMessagesToolStripMenuItem.Enabled = mConnMgr.Allows( Permissions.kCallCenter );

        // is any option for scheduling tool bar section set
        bool segScheduling =
          ( ( await Settings.GetSetting( mConnMgr, "TB CALLCENTER" ) ) == Settings.EValue.eShow ) ||
          ( ( await Settings.GetSetting( mConnMgr, "TB SCHEDULING" ) ) == Settings.EValue.eShow );

        // Academy
        b_Academy.Enabled = mConnMgr.Allows( Permissions.kAcademy );
        b_Academy.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB ACADEMY" ) ) == Settings.EValue.eShow );
        mi_Academy.Enabled = mConnMgr.Allows( Permissions.kAcademy );

        // features
        mi_ReportBug.Enabled = !mConnMgr.ReadOnly;
        // The bug tracker requires kBugTracker, while reporting a bug only needs a writable
        // connection.
        mi_BugTracker.Enabled = mConnMgr.Allows( Permissions.kBugTracker );
        b_BugTracker.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB BUGTRACKER" ) ) == Settings.EValue.eShow );
        b_BugTracker.Enabled = mConnMgr.Allows( Permissions.kBugTracker );

        // is any option for main features tool bar section set
        bool segFeatures =
           ( ( await Settings.GetSetting( mConnMgr, "TB ACADEMY" ) ) == Settings.EValue.eShow ) ||
           ( ( await Settings.GetSetting( mConnMgr, "TB POLYGRAPHS" ) ) == Settings.EValue.eShow ) ||
           ( ( await Settings.GetSetting( mConnMgr, "TB TEST TRACKER" ) ) == Settings.EValue.eShow ) ||
           ( ( await Settings.GetSetting( mConnMgr, "TB BACKGROUNDS" ) ) == Settings.EValue.eShow );

        // reports
        mi_RptEmployeeList.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        mi_RptAuthorizations.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        mi_RptLicenses.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        mi_RptClientSiteSummary.Enabled = mConnMgr.Allows( Permissions.kClient_View );
        mi_RptEthnicDiversity.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        mi_RptRanks.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );
        mi_CurCheckOuts.Enabled = mConnMgr.Allows( Permissions.kEquipment_View );
        mi_Reorder.Enabled = mConnMgr.Allows( Permissions.kEquipment_View );
        mi_Inventory.Enabled = mConnMgr.Allows( Permissions.kEquipment_View );
        mi_Tags.Enabled = mConnMgr.Allows( Permissions.kEquipment_View );
        // Counseling-statement reports need both employee view and kViewCounselStmts.
        mi_RptCS.Enabled = ( mConnMgr.Allows( Permissions.kEmployee_View ) && mConnMgr.Allows( Permissions.kViewCounselStmts ) );
        mi_RptPickupItems.Enabled = ( mConnMgr.Allows( Permissions.kEmployee_View ) );
        mi_RptReceivedItems.Enabled = ( mConnMgr.Allows( Permissions.kEmployee_View ) );
        mi_ViewLogs.Enabled = true; /* allow use in lieu of credentials (verify DL) */
        mi_Underutilization.Enabled = mConnMgr.Allows( Permissions.kEmployee_View );

        // scheduling
        b_Scheduling.Enabled = mConnMgr.Allows( Permissions.kScheduling );
        b_Scheduling.Visible = ( ( await Settings.GetSetting( mConnMgr, "TB SCHEDULING" ) ) == Settings.EValue.eShow );

        // tools
        mi_Communications.Enabled = ( mConnMgr.Allows( Permissions.kEmployee_View ) || mConnMgr.Allows( Permissions.kClient_View ) );
        mi_ManageUsers.Enabled = ( mConnMgr.Allows( Permissions.kManageUsers ) && !mConnMgr.ReadOnly );
        mi_EventActions.Enabled = mConnMgr.Allows( Permissions.kManageEvents );
        mi_Password.Enabled = ( mConnMgr.Allows( Permissions.kPassword ) && !mConnMgr.ReadOnly );
        // Mirrors the password item's computed state, so it must stay after that assignment.
        // Moving it above would copy the value left from the previous call.
        mi_ConfigMFA.Enabled = mi_Password.Enabled;
        mi_DefDivisions.Enabled = mConnMgr.Allows( Permissions.kDefine_Divisions );
        mi_DefTestSuites.Enabled = mConnMgr.Allows( Permissions.kDefine_TestSuites );
        mi_ServerSettings.Enabled = mConnMgr.Allows( Permissions.kManageServerSettings );
        mi_DefineECP.Enabled = mConnMgr.Allows( Permissions.kManageDoors );
        mi_DefCriteria.Enabled = mConnMgr.Allows( Permissions.kDefine_TestSuites );
        mi_ReversePhoneLookup.Enabled = ( mConnMgr.Allows( Permissions.kEmployee_View ) || mConnMgr.Allows( Permissions.kClient_View ) );
        // Fringe definitions need edit permission on both employees and clients.
        mi_DefineFringe.Enabled = ( mConnMgr.Allows( Permissions.kEmployee_Edit ) && mConnMgr.Allows( Permissions.kClient_Edit ) );
        mi_BCDefineSites.Enabled = mConnMgr.Allows( Permissions.kDefine_TestSuites );
        mi_BCDefineUsers.Enabled = mConnMgr.Allows( Permissions.kDefine_TestSuites );
        notePadToolStripMenuItem.Enabled = true; /* allow use in lieu of credentials */
        mi_SDNSearch.Enabled = true; /* allow use in lieu of credentials (verify DL) */
        mi_EmailsToVCard.Enabled = true;
        mi_DocsForms.Enabled = mConnMgr.Allows( Permissions.kDocs_General );
        mi_DocQuickList.Enabled = true; /* allow use in lieu of credentials (verify DL) */
        mi_MapWindow.Enabled = true; /* allow use in lieu of creds */
        // Gated by whether CameraForm can create a video form, not by a permission.
        mi_VideoRecorder.Enabled = CameraForm.CanCreateVideoForm();
        mi_Speech.Enabled = true; /* allow use in lieu of creds */
        mi_OTVerifier.Enabled = mConnMgr.Allows( Permissions.kAccounting );
        mi_DefHolidays.Enabled = mConnMgr.Allows( Permissions.kEmployee_Create );
        mi_DefQCTypes.Enabled = mConnMgr.Allows( Permissions.kEmployee_Create );
        mi_Settings.Enabled = true; /* allow use in lieu of creds */
        mi_VerifyDL.Enabled = true;

        // These general and utility items are enabled unconditionally once credentials are
        // validated, so they never depend on Allows or ReadOnly.
        mi_PasswordManager.Enabled = true; /* allow use in lieu of creds */
        mi_AboutHQ.Enabled = true; /* allow use in lieu of creds */
        mi_Windows.Enabled = true; /* allow use in lieu of creds */
        mi_Exit.Enabled = true; /* allow use in lieu of creds */
        mi_ServerManager.Enabled = true; /* allow use in lieu of creds */
        mi_FastSupport.Enabled = true; /* allow use in lieu of creds */
        mi_CallList.Enabled = true; /* allow use in lieu of creds */
        mi_CheckForUpdates.Enabled = true;

        // is any option for main verify tool bar section set
        bool segVerify =
          ( ( await Settings.GetSetting( mConnMgr, "TB VERIFY DL" ) ) == Settings.EValue.eShow ) ||
          ( ( await Settings.GetSetting( mConnMgr, "TB VERIFY EMPLOYEE" ) ) == Settings.EValue.eShow );

        // Each section separator is shown when at least one of its section's settings is eShow.
        // For example, if none of the five employee-section settings is eShow, sep_Employees is
        // hidden. The flags check settings only, not permissions, so a separator can sit beside
        // buttons that are all disabled.
        sep_Employees.Visible = segEmps;
        sep_Accounting.Visible = segAccounting;
        sep_Clients.Visible = segClients;
        sep_Equipment.Visible = segEquipment;
        sep_Features.Visible = segFeatures;
        sep_Scheduling.Visible = segScheduling;
        sep_Verify.Visible = segVerify;

        // Any failure while reading processes is swallowed, which leaves mi_Backups with whatever
        // Enabled value it had before.
        try
        {
          Process[] processes = Process.GetProcessesByName( "CrashPlanService" );
          // Enabled only when exactly one process with that name exists and it has not exited.
          // Zero matches gives false, and so do two matches.
          mi_Backups.Enabled = ( processes.GetLength( 0 ) == 1 && !processes[ 0 ].HasExited );
        }
        catch
        {
          // ignore on error
        }

        // only one tool in the full access toolbar section
        ToolStripItem? singleButton = null;
        // Counts the usable buttons in the full-access toolbar and remembers the last one found.
        int visibleCount = 0;
        foreach( ToolStripItem tsi in tb_FullAccess.Items )
        {
          // Only ToolStripButton items that are both enabled and visible count, so separators,
          // other item types and hidden or greyed buttons are ignored.
          if( ( tsi is ToolStripButton ) && tsi.Enabled && tsi.Visible )
          {
            visibleCount++;
            singleButton = tsi;
          }
        }

        // Exactly one usable button collapses the container and clicks that button automatically.
        // For example, three enabled buttons with two of them hidden give a count of 1. The null
        // check guards the reference, although it is always set whenever the count is 1.
        if( visibleCount == 1 && singleButton != null )
        {
          toolStripContainer1.Height = 24;
          singleButton.PerformClick();
        }
        else
        {
          // Zero, or two or more, usable buttons restore the full container height.
          toolStripContainer1.Height = 79;
        }

        // wait bg task completion
        await bgTask;

        // loop through group menu options to rebuild access for as required settings change
        foreach( object obj in mi_EmpGroups.DropDown.Items )
          if( obj is ToolStripMenuItem )
            ( (ToolStripMenuItem) obj ).Enabled = true;
        // The loop above runs only after bgTask completes, because BuildGroupsMenu was given
        // mi_EmpGroups, and it enables every menu item in that drop-down. The define and
        // quick-group entries are then gated by kAccessGroups.
        mi_DefEmpGroups.Enabled = mConnMgr.Allows( Permissions.kAccessGroups );
        mi_NewQuickGroup.Enabled = mConnMgr.Allows( Permissions.kAccessGroups );
      }
      else
      {
        // Without validated credentials the container collapses to the same 24 used in the
        // single-button case, and no menu or button state is changed.
        toolStripContainer1.Height = 24;
      }
    }

    //- UpdateToolbar -----------------------------------------------------------
  }
}
