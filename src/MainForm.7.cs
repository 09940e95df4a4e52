/*
 * A part of MainForm that routes each menu and toolbar click to a window, a modal dialog or a
 * report. Window openers share one pattern: they return silently when mConnMgr.Allows denies the
 * permission, call ShowWindow with the window's type, and build and register a new window through
 * WindowOpened only when ShowWindow returns false. Dialogs are created per click and shown modally
 * with this form as owner. Inline reports build a parameterized SQL command, run it into a
 * DataTable, close the Query, and pass the table to a ReportProxy named by a report class string.
 * Closing the form notifies listeners and then logs the logout.
 */
using System;
using System.Data;
using System.Windows.Forms;
using HQ.App;
using HQ.Reports;

namespace HQ
{
    /// <summary>
    /// The menu and toolbar handlers that InitializeComponent wires up and the Show* helpers that the
    /// other pieces call. Each opens the window or runs the report its menu entry names, under the
    /// permission UpdateToolbar enables the entry with.
    /// </summary>
    public partial class MainForm : Form
    {
        // Utilities > Accounting > AR/PR Analysis: its handler (MainForm.5) had no menu item.
        private ToolStripMenuItem mi_ARPRAnalysis;

        #region Show windows

        /// <summary>
        /// Without the background-check permission the call returns with no message. The opener
        /// itself does not disable or hide anything.
        /// </summary>
        protected void ShowBadgingWindow()
        {
            if (!mConnMgr.Allows(Permissions.kBackgroundChecks))
                return;

            // A new BadgingWindow gets the connection manager and this form. It is registered with
            // this form as the second WindowOpened argument.
            if (!ShowWindow(typeof(BadgingWindow)))
                WindowOpened(new BadgingWindow(mConnMgr, this), this);
        }

        /// <summary>
        /// Unlike the other Show* helpers here, this one is public.
        /// </summary>
        public void ShowPolygraphWindow()
        {
            if (!mConnMgr.Allows(Permissions.kPolygraphs))
                return;

            if (!ShowWindow(typeof(PolygraphWindow)))
                WindowOpened(new PolygraphWindow(mConnMgr, this), this);
        }

        protected void ShowAcademyWindow()
        {
            if (!mConnMgr.Allows(Permissions.kAcademy))
                return;

            if (!ShowWindow(typeof(School.Academy)))
                WindowOpened(new School.Academy(mConnMgr, this), this);
        }

        protected void ShowBugTrackerWindow()
        {
            if (!mConnMgr.Allows(Permissions.kBugTracker))
                return;

            if (!ShowWindow(typeof(DevSupport.BugTracker)))
                WindowOpened(new DevSupport.BugTracker(mConnMgr), this);
        }

        protected void ShowTestTrackerWindow()
        {
            // Either permission is enough to open the test tracker. Only a user with neither
            // polygraphs nor background checks is turned away.
            if (!mConnMgr.Allows(Permissions.kPolygraphs) && !mConnMgr.Allows(Permissions.kBackgroundChecks))
                return;

            if (!ShowWindow(typeof(TestTracker)))
                WindowOpened(new TestTracker(mConnMgr), this);
        }

        protected void ShowInsuranceManagerWindow()
        {
            // The insurance manager has no permission of its own and is gated by employee editing.
            if (!mConnMgr.Allows(Permissions.kEmployee_Edit))
                return;

            if (!ShowWindow(typeof(HR.InsuranceMgr)))
                WindowOpened(new HR.InsuranceMgr(mConnMgr), this);
        }

        #endregion

        /// <summary>
        /// Mails an error report through the application logger's mail settings: the message, then
        /// the exception's message and stack trace when there is one.
        /// </summary>
        public static void SendErrorEmail(string inTitle, string inMessage, Exception inErr)
        {
            // The report goes to AppLogger when it is not null, otherwise to Logger.gLogger. It is
            // stamped with local DateTime.Now at error level. With a null exception the
            // description is inMessage alone.
            string ldescription = inMessage;
            if (inErr != null)
            {
                // Example: message "Save failed" with an exception whose Message is "Timeout"
                // gives "Save failed", a blank line, "Timeout", then the stack trace on the next
                // line.
                ldescription += "\r\n\r\n" + inErr.Message + "\r\n" + inErr.StackTrace;
            }
            (AppLogger ?? Logger.gLogger).SendErrorReportEmail(DateTime.Now, null, Logger.ELogLevel.eError, inTitle, ldescription);
        }

        /// <summary>
        /// Tells the windows and threads that listen for it that the program ends, and records the
        /// logout of a signed-in session.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The null-conditional call skips the notification when nothing subscribes. It runs
            // before the logout record and before the base call.
            TerminationNotification?.Invoke();
            // A session whose credentials were never validated writes no logout action.
            if (mConnMgr.ValidatedCredentials)
            {
                UsageLog.RecordAction(mConnMgr, UsageLog.EAction.eLogOut);
            }
            // The base call raises the FormClosed event, so outside subscribers hear of the close
            // only after the notification and the usage log above.
            base.OnFormClosed(e);
        }

        #region Main window

        /// <summary>
        /// Activation, paint and resize handlers in this region are all empty and change no state.
        /// </summary>
        private void MainForm_Activated(object sender, EventArgs e)
        {
        }

        private void MainForm_Paint(object sender, PaintEventArgs e)
        {
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
        }

        private void m_Paint(object sender, PaintEventArgs e)
        {
        }

        #endregion

        #region File and Edit menus

        private void mi_Settings_Click(object sender, EventArgs e)
        {
            // UpdateToolbar runs only on OK. Cancel leaves the toolbar as it was.
            EditSettings dlg = new EditSettings(mConnMgr);
            if (dlg.ShowDialog(this) == DialogResult.OK)
                UpdateToolbar();
        }

        private void mi_Password_Click(object sender, EventArgs e)
        {
            // Without the password permission the click does nothing.
            if (!mConnMgr.Allows(Permissions.kPassword))
                return;
            ChangePassword dlg = new ChangePassword(mConnMgr);
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// File > Authenticator: the signed-in user enrols, replaces or removes the authenticator
        /// that login asks for (App.ConfigMFA had no opener).
        /// </summary>
        private void mi_ConfigMFA_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once it closes. UserKey ties the dialog to the
            // signed-in user, and this handler checks no permission.
            using (App.ConfigMFA dlg = new App.ConfigMFA(mConnMgr, mConnMgr.UserKey))
                dlg.ShowDialog(this);
        }

        private void mi_ServerSettings_Click(object sender, EventArgs e)
        {
            // Server settings need their own permission; without it the click is ignored.
            if (!mConnMgr.Allows(Permissions.kManageServerSettings))
                return;
            ServerSettings dlg = new ServerSettings(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_Users_Click(object sender, EventArgs e)
        {
            // Only users with the manage-users permission reach the dialog.
            if (!mConnMgr.Allows(Permissions.kManageUsers))
                return;
            ManageUsers dlg = new ManageUsers(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_Quit_Click(object sender, EventArgs e)
        {
            // Close goes through the normal closing path, which ends in the OnFormClosed override
            // above.
            Close();
        }

        /// <summary>
        /// The mi_F* handlers forward to the Edit menu handlers with the same sender and arguments.
        /// Note that cut maps to mi_Cut_Click_1.
        /// </summary>
        private void mi_FUndo_Click(object sender, EventArgs e)
        {
            mi_Undo_Click(sender, e);
        }

        private void mi_FCut_Click(object sender, EventArgs e)
        {
            mi_Cut_Click_1(sender, e);
        }

        private void mi_FCopy_Click(object sender, EventArgs e)
        {
            mi_Copy_Click(sender, e);
        }

        private void mi_FPaste_Click(object sender, EventArgs e)
        {
            mi_Paste_Click(sender, e);
        }

        private void mi_FClear_Click(object sender, EventArgs e)
        {
            mi_Clear_Click(sender, e);
        }

        private void mi_DefineHolidays_Click(object sender, EventArgs e)
        {
            // The holiday dialog is opened with no permission check in this handler.
            DefineHolidays dlg = new DefineHolidays(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_DefDocs_Click(object sender, EventArgs e)
        {
            // DefineDocTypes is the only dialog here built without the connection manager.
            DefineDocTypes dlg = new DefineDocTypes();
            dlg.ShowDialog(this);
        }

        private void mi_DefQCTypes_Click(object sender, EventArgs e)
        {
            QCTypes dlg = new QCTypes(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_DefDivisions_Click(object sender, EventArgs e)
        {
            // Division definitions are gated by kDefine_Divisions.
            if (!mConnMgr.Allows(Permissions.kDefine_Divisions))
                return;
            DefineDivisions dlg = new DefineDivisions(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_DefTestSuites_Click(object sender, EventArgs e)
        {
            // Test suite definitions are gated by kDefine_TestSuites.
            if (!mConnMgr.Allows(Permissions.kDefine_TestSuites))
                return;
            Define_TestSuites dlg = new Define_TestSuites(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_Documents_Click(object sender, EventArgs e)
        {
            if (!mConnMgr.Allows(Permissions.kDocs_General))
                return;
            // Documents is registered with null as the second WindowOpened argument, where the
            // Show* helpers pass this.
            if (!ShowWindow(typeof(Documents)))
                WindowOpened(new Documents(mConnMgr), null);
        }

        private void mi_AboutHQ_Click(object sender, EventArgs e)
        {
            // The box shows the product name and version, with the About item's text as its
            // caption.
            MessageBox.Show(this, Application.ProductName + " " + Application.ProductVersion, mi_AboutHQ.Text);
        }

        private void mi_ReversePhoneLookup_Click(object sender, EventArgs e)
        {
            // ReversePhoneLookup receives this form in its constructor but registers with null,
            // like Documents.
            if (!ShowWindow(typeof(ReversePhoneLookup)))
                WindowOpened(new ReversePhoneLookup(mConnMgr, this), null);
        }

        #endregion

        #region Employees menu

        private void mi_ViewEmployees_Click(object sender, EventArgs e)
        {
            ShowEmployeesMainWindow();
        }

        private void mi_AddApplicant_Click(object sender, EventArgs e)
        {
            DoAddApplicant();
        }

        private void mi_AddContractor_Click(object sender, EventArgs e)
        {
            // Contractors need the create permission, checked before anything is built.
            if (!mConnMgr.Allows(Permissions.kContractors_Create))
                return;

            // No ShowWindow reuse here, so each click opens another editor preset to the
            // contractor classification.
            WindowOpened(new EditEmployee(Employee.EClassification.eContractor, mConnMgr, this), this);
        }

        private void mi_ViewChecklists_Click(object sender, EventArgs e)
        {
            ShowOpenChecklistsWindow();
        }

        private void mi_DefLicenses_Click(object sender, EventArgs e)
        {
            // None of the Define_* dialogs in this region checks a permission in its handler. Each
            // is created fresh per click.
            Define_Licenses dlg = new Define_Licenses(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_DefSkills_Click(object sender, EventArgs e)
        {
            Define_Skills dlg = new Define_Skills(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_DefPhones_Click(object sender, EventArgs e)
        {
            Define_PhoneNums dlg = new Define_PhoneNums(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_DefAddrs_Click(object sender, EventArgs e)
        {
            Define_Addresses dlg = new Define_Addresses(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_DefEmails_Click(object sender, EventArgs e)
        {
            Define_Emails dlg = new Define_Emails(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_DefEmpReceivables_Click(object sender, EventArgs e)
        {
            Define_Receivables dlg = new Define_Receivables(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_DefFirearms_Click(object sender, EventArgs e)
        {
            DefineFirearms dlg = new DefineFirearms(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_DefCheckListItems_Click(object sender, EventArgs e)
        {
            DefineCheckList dlg = new DefineCheckList(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_DefAuthorizations_Click(object sender, EventArgs e)
        {
            Define_Authorizations dlg = new Define_Authorizations(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_DefOffenses_Click(object sender, EventArgs e)
        {
            Define_Offenses dlg = new Define_Offenses(mConnMgr);
            dlg.ShowDialog(this);
        }

        #endregion

        #region Reports

        private void mi_EmployeeList_Click(object sender, EventArgs e)
        {
            // The employee list dialog produces its report itself; its result is not examined.
            RptEmployeeList dlg = new RptEmployeeList(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_RptAuthorizations_Click(object sender, EventArgs e)
        {
            RptAuthorizations dlg = new RptAuthorizations(mConnMgr);
            // Only Cancel stops here. Any other result goes on to build the query.
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            // The people of the chosen classification who hold a row of the chosen authorization
            // type, limited by its permission and to active people as the dialog asks.
            string cmd = "SELECT employees.PK_Index,LastName,FirstName,MiddleName,EmployeeID,Status,authorizations.Permission,authorizations.Date,authorizations.Exp,authorizations.Comment"
                + (dlg.IncludeSSN ? ",SSN" : "") + (dlg.IncludeDOB ? ",DOB" : "")
                + (dlg.IncludeAddresses ? ",addresses.Address,addresses.City,addresses.State,addresses.Zip" : "")
                + " FROM authorizations INNER JOIN employees ON authorizations.FK_Employees=employees.PK_Index"
                + (dlg.IncludeAddresses ? " LEFT JOIN addresses ON addresses.FK_Employees=employees.PK_Index" : "")
                + " WHERE authorizations.FK_AuthTypes=@FK_AuthTypes AND Classification=@Classification";
            // Status<=@Status keeps people whose status number is at or below eActive's. The
            // numeric order of Employee.EStatus therefore decides who counts as active.
            if (!dlg.IncludeInactive)
                cmd += " AND Status<=@Status";
            // The permission filter is optional and compares against the single value bound below.
            if (dlg.LimitByPermission)
                cmd += " AND Permission=@Permission";
            cmd += " ORDER BY LastName,FirstName";

            Query qry = new Query(mConnMgr, cmd, "authorizations", false);
            // The chosen authorization binds @FK_AuthTypes itself through AddWhereParms.
            dlg.Auth.AddWhereParms(qry, "@FK_AuthTypes");
            // @Status and @Permission are bound every time, whether or not their clauses were
            // appended.
            qry.AddInputParameter("@Classification", (int)dlg.Classification);
            qry.AddInputParameter("@Status", (int)Employee.EStatus.eActive);
            // LimitToGranted is tested first, then LimitToSuspended, and eDenied is the fallback.
            // Both false gives eDenied; both true gives eGranted.
            qry.AddInputParameter("@Permission", (int)(dlg.LimitToGranted ? Authorizations.EPermission.eGranted
                : dlg.LimitToSuspended ? Authorizations.EPermission.eSuspended : Authorizations.EPermission.eDenied));
            // The query is closed after Run returns, and the report works from the returned
            // DataTable only.
            DataTable qRes = qry.Run();
            qry.Close();
            // The report class is chosen by its full name as a string, and the title shown is the
            // chosen authorization's name.
            ReportProxy reportProxy = new ReportProxy("HQ.Reports.Authorizations", qRes, mConnMgr, true, null, null);
            reportProxy.DisplayReport(dlg.AuthName);
        }

        private void mi_RptLicenses_Click(object sender, EventArgs e)
        {
            Employee.PrintLicenseReport(mConnMgr);
        }

        private void mi_RptEthnicDiversity_Click(object sender, EventArgs e)
        {
            Employee.PrintEthnicDiversityReport(mConnMgr);
        }

        private void mi_EmpTrends_Click(object sender, EventArgs e)
        {
            Employee.EmploymentTrendsReport(mConnMgr);
        }

        private void mi_RankReport_Click(object sender, EventArgs e)
        {
            Employee.PrintRankReport(mConnMgr);
        }

        private void mi_ClientSite_Click(object sender, EventArgs e)
        {
            // One row per active site with its contract and client, ordered by client.
            string cmd = "SELECT clients.Name AS ClientName, contracts.Name AS ContractName, sites.Name AS SiteName, sites.StartDate_, sites.EndDate_ FROM sites INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE sites.EndDate_ IS NULL OR sites.EndDate_>=@Today ORDER BY clients.Name, contracts.Name, sites.Name";
            // Sites with no end date, or one on or after today, are listed. A site ending today is
            // kept; one that ended yesterday is not.
            Query qry = new Query(mConnMgr, cmd, "sites", false);
            qry.AddInputParameter("@Today", DateTime.Today);
            DataTable qRes = qry.Run();
            qry.Close();
            ReportProxy reportProxy = new ReportProxy("HQ.Reports.ClientSiteSummary", qRes, mConnMgr, true, null, null);
            // The title comes from the resource string rather than a literal.
            reportProxy.DisplayReport(HQ.Properties.Resources.s_RptClientSiteSummary);
        }

        private void mi_RptCurCheckouts_Click(object sender, EventArgs e)
        {
            Equipment.CurrentCheckoutsReport(mConnMgr);
        }

        private void mi_RptReorder_Click(object sender, EventArgs e)
        {
            Equipment.ReorderReport(mConnMgr);
        }

        private void mi_InventoryReport_Click(object sender, EventArgs e)
        {
            Equipment.InventoryReport(mConnMgr);
        }

        private void mi_EqTags_Click(object sender, EventArgs e)
        {
            // The dialog's result is ignored, so the tag report is left entirely to
            // TagReportOptions.
            TagReportOptions dlg = new TagReportOptions(mConnMgr);
            dlg.ShowDialog(this);
        }

        private void mi_ChargeReport_Click(object sender, EventArgs e)
        {
            // Badge charges are reported by Badges, with no permission check in this handler.
            Badges.PrintChargeReport(mConnMgr);
        }

        private void mi_RptTCDetail_Click(object sender, EventArgs e)
        {
            // The time clock detail report lives in CallCenter.TimeClock.
            CallCenter.TimeClock.PrintTimeClockDetailReport(mConnMgr);
        }

        #endregion

        #region Clients, equipment, call centre, badging and polygraphs

        private void mi_ViewClients_Click(object sender, EventArgs e)
        {
            ShowClientsMainWindow();
        }

        private void mi_AddClient_Click(object sender, EventArgs e)
        {
            // The menu item and the toolbar button below both run DoAddClient, so adding a client
            // behaves the same from either.
            DoAddClient();
        }

        private void b_AddClient_Click(object sender, EventArgs e)
        {
            DoAddClient();
        }

        private void mi_AddVendor_Click(object sender, EventArgs e)
        {
            DoAddVendor();
        }

        private void mi_EqView_Click(object sender, EventArgs e)
        {
            ShowEquipmentMainWindow();
        }

        private void mi_CCSiteStatus_Click(object sender, EventArgs e)
        {
            ShowCCSiteStatusWindow();
        }

        private void mi_CCHistory_Click(object sender, EventArgs e)
        {
            ShowCCHistoryWindow();
        }

        private void mi_CCSettings_Click(object sender, EventArgs e)
        {
            ShowCCSettingsWindow();
        }

        private void mi_BCView_Click(object sender, EventArgs e)
        {
            // Badging and polygraph menu items go through the Show* helpers, so they get the same
            // permission check as any other caller.
            ShowBadgingWindow();
        }

        private void mi_PolyView_Click(object sender, EventArgs e)
        {
            ShowPolygraphWindow();
        }

        #endregion
    }
}
