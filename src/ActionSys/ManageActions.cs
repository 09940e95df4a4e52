/*
 * Provides a Windows Forms screen for browsing event categories, the events in each category, and
 * the triggers bound to a chosen event. From it the user can create, copy, edit, activate and
 * delete triggers, and edit the ACLs on categories, events and triggers. Choosing a category
 * refills the event list from hard-coded per-category lists, filtered by actions_aclmap rows and
 * their List permission. Choosing an event then fills the trigger list from actions_triggers. The
 * event ACL table is loaded just before the event list is built and dropped afterward, so the
 * AddEvent overloads only work inside LoadEventTypes. Trigger changes are written straight to the
 * database, and each change ends by reloading the trigger list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ.ActionSys
{
    /// <summary>
    /// Derived types can reach the connection, the owner filter fields and the protected trigger
    /// commands; the private click handlers below only forward to those commands.
    /// </summary>
    public class ManageActions : Form
    {
        /// <summary>
        /// Connection used for every query and for the module permission checks through Allows; it
        /// is also handed on to DefineTrigger, EditACLs and TriggerConditions.
        /// </summary>
        protected ConnMgr mConnMgr;
        /// <summary>
        /// Holds the actions_aclmap rows that have both Event and Owner set. LoadEventMap fills it
        /// at the start of LoadEventTypes, and it is reset to null at the end of that method, so it
        /// is non-null only while the event list is being built.
        /// </summary>
        protected DataTable mEventMap;
        /// <summary>
        /// Owner type that narrows the form; the plain constructor sets it to eUnknown.
        /// LoadGeneralEvents also checks it for eDocument before adding document-owned events.
        /// </summary>
        protected PrimaryKey.EOwner mDefOwner;
        /// <summary>
        /// When non-null, AddEvent drops every event whose owner differs from mDefOwner, NewTrigger
        /// seeds the trigger dialog with this key, and LoadTriggers passes it to GetConditions.
        /// When null, the owner filter and the default conditions are both off.
        /// </summary>
        protected PrimaryKey mDefOwnerKey;

        /// <summary>
        /// Identifies one event by its number, its owning record type and its category. A copy
        /// rides on each lv_Events item as Data and supplies the Category, Event and Owner values
        /// for the actions_aclmap insert, the trigger query and the trigger dialog.
        /// </summary>
        private class EventMap
        {
            public uint Event { get; set; }
            public PrimaryKey.EOwner Owner { get; set; }
            public ActionSys.ECategories Category { get; set; }

            public EventMap(uint inEvent, PrimaryKey.EOwner inOwner, ActionSys.ECategories inCategory)
            {
                this.Event = inEvent;
                Owner = inOwner;
                Category = inCategory;
            }
        } //EventMap

        /// <summary>
        /// Opens the form for all owners. LoadCategories sets a selection, and the
        /// SelectedIndexChanged handler wired in InitializeComponent already loads events and
        /// triggers for it; the LoadEventTypes call that follows rebuilds the event list for that
        /// same selection.
        /// </summary>
        public ManageActions(ConnMgr inConnMgr)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mDefOwner = PrimaryKey.EOwner.eUnknown;
            mDefOwnerKey = null;

            // Each sorter is built with its list view and its column settings and is not
            // referenced again in this file.
            new StringSorter(lv_Events, 0, true);

            MultiSorter mLVsorter = new MultiSorter(lv_Triggers, 1, new StringSorter(true), 0, new NumberSorter(new int[] { 0, 2 }, true));

            LoadCategories();
            LoadEventTypes();
        }

        //filter out items not relevant to the supplied owner 
        public ManageActions(ConnMgr inConnMgr, PrimaryKey.EOwner inDefOwner, PrimaryKey inDefOwnerKey)
        {
            InitializeComponent();
            // Overrides the Maximized state that InitializeComponent sets, so the owner-filtered
            // form opens at its normal size.
            this.WindowState = FormWindowState.Normal;
            mConnMgr = inConnMgr;
            mDefOwner = inDefOwner;
            // With a key given, only events owned by inDefOwner are listed. For example, with
            // mDefOwner set to eEmployee the worker categories keep the Employee.EEvents items and
            // drop the student, document-type and report events.
            mDefOwnerKey = inDefOwnerKey;

            new StringSorter(lv_Events, 0, true);

            MultiSorter mLVsorter = new MultiSorter(lv_Triggers, 1, new StringSorter(true), 0, new NumberSorter(new int[] { 0, 2 }, true));

            LoadCategories();
            LoadEventTypes();
        }

        //Returns null if the current user doesn't allow "List" permission on the category
        private PKListItem<ActionSys.ECategories> AddCategory(ActionSys.ECategories inCat, string inName, DataTable inDT)
        {
            // Looks up this category's ACL row among the rows LoadCategories read, which are the
            // rows with no Event and no Owner; the first row whose Category matches wins.
            DataRow drPerms = null;

            foreach (DataRow dr in inDT.Rows)
            {
                if ((int)dr["Category"] == (int)inCat)
                {
                    drPerms = dr;
                    break;
                }
            }

            PrimaryKey pkCat = null;

            // A category with no row yet gets a null key. It is then listed without any ACL check,
            // and mi_CatACLs_Click creates its row on first use.
            if (drPerms != null)
            {
                pkCat = new PrimaryKey(drPerms, PrimaryKey.EOwner.eUnknown);
            }

            PKListItem<ActionSys.ECategories> lvCat = new PKListItem<ActionSys.ECategories>(pkCat, inName);
            lvCat.Data = inCat;

            // Only categories that have an ACL row are tested. A row that denies List hides the
            // category and returns null, and LoadCategories reads that null when it picks the
            // default selection.
            if (lvCat.Key != null && !AccessControl.Allow(lvCat.Key, PrimaryKey.EOwner.eEventCategory, AccessControl.EACLPerms.eList))
            {
                return null;
            }

            // Items are appended in call order, so the combo box shows categories in the order of
            // the calls in LoadCategories.
            cb_EventTypes.Items.Add(lvCat);
            return lvCat;
        }

        /// <summary>
        /// Rebuilds the category combo box. A category is offered when the connection allows its
        /// module permission and its ACL row, if one exists, allows List; General and Internal
        /// Reports have no module check. For example, a user whose only permission is kScheduling
        /// sees General, Internal Reports and Scheduling, minus any of those whose ACL row denies
        /// List.
        /// </summary>
        private void LoadCategories()
        {
            // Removes the placeholder strings that InitializeComponent loads from resources.
            // Afterward only PKListItem entries remain, which the casts in LoadEventTypes and
            // mi_CatACLs_Click rely on.
            cb_EventTypes.Items.Clear();

            // Category-level rows are the ones without Event and Owner; event-level rows are read
            // separately by LoadEventMap.
            string s = "SELECT PK_Index, Category FROM actions_aclmap " +
                       "WHERE Event IS NULL AND Owner IS NULL";
            Query q = new Query(mConnMgr, s, "actions_aclmap", false);
            DataTable dt = q.Run(); //apply ACLs based on permissions
            q.Close();

            if (mConnMgr.Allows(Permissions.kAcademy))
            {
                AddCategory(ActionSys.ECategories.eAcademy, ActionSysLocalization.s_EvtCatAcademy, dt);
            }
            // Accounting is gated on client view, the same permission as the client category
            // below.
            if (mConnMgr.Allows(Permissions.kClient_View))
            {
                AddCategory(ActionSys.ECategories.eAccounting, ActionSysLocalization.s_EvtCatAcct, dt);
            }
            if (mConnMgr.Allows(Permissions.kApplicants_View))
            {
                AddCategory(ActionSys.ECategories.eApplicant, ActionSysLocalization.s_EvtCatApp, dt);
            }
            if (mConnMgr.Allows(Permissions.kBackgroundChecks))
            {
                AddCategory(ActionSys.ECategories.eBadging, ActionSysLocalization.s_EvtCatBadging, dt);
            }
            if (mConnMgr.Allows(Permissions.kBugTracker))
            {
                AddCategory(ActionSys.ECategories.eBugReporting, ActionSysLocalization.s_EvtCatBug, dt);
            }
            if (mConnMgr.Allows(Permissions.kClient_View))
            {
                AddCategory(ActionSys.ECategories.eClient, ActionSysLocalization.s_EvtCatClient, dt);
            }
            if (mConnMgr.Allows(Permissions.kContract_View))
            {
                AddCategory(ActionSys.ECategories.eContract, ActionSysLocalization.s_EvtCatContract, dt);
            }
            if (mConnMgr.Allows(Permissions.kEmployee_View))
            {
                AddCategory(ActionSys.ECategories.eEmployee, ActionSysLocalization.s_EvtCatEmp, dt);
            }
            AddCategory(ActionSys.ECategories.eGeneral, ActionSysLocalization.s_EvtCatGeneral, dt);
            PKListItem<ActionSys.ECategories> defCat = AddCategory(ActionSys.ECategories.eInternalReports, ActionSysLocalization.s_EvtCatInternal, dt);
            // Site, and post further down, share the contract view gate with the contract
            // category.
            if (mConnMgr.Allows(Permissions.kContract_View))
            {
                AddCategory(ActionSys.ECategories.eSite, ActionSysLocalization.s_EvtCatSite, dt);
            }
            if (mConnMgr.Allows(Permissions.kPolygraphs))
            {
                AddCategory(ActionSys.ECategories.ePolygraph, ActionSysLocalization.s_EvtCatPoly, dt);
            }
            if (mConnMgr.Allows(Permissions.kContract_View))
            {
                AddCategory(ActionSys.ECategories.ePost, ActionSysLocalization.s_EvtCatPost, dt);
            }
            if (mConnMgr.Allows(Permissions.kScheduling))
            {
                AddCategory(ActionSys.ECategories.eScheduling, ActionSysLocalization.s_EvtCatSch, dt);
            }
            if (mConnMgr.Allows(Permissions.kManageUsers))
            {
                AddCategory(ActionSys.ECategories.eUsers, ActionSysLocalization.s_EvtCatUser, dt);
            }
            // Worker is offered only when both applicant view and employee view are allowed.
            if (mConnMgr.Allows(Permissions.kApplicants_View) && mConnMgr.Allows(Permissions.kEmployee_View)) {
                AddCategory(ActionSys.ECategories.eWorker, ActionSysLocalization.s_EvtCatWorker, dt);
            }
            if (mConnMgr.Allows(Permissions.kManageDoors)) {
                AddCategory(ActionSys.ECategories.eDoors, ActionSysLocalization.s_EvtCatDoor, dt);
            }

            // Internal Reports is the default selection. Setting it raises SelectedIndexChanged,
            // which loads the events and triggers for that category.
            if (defCat != null)
            {
                cb_EventTypes.SelectedItem = defCat;
            }
            else
            {
                // Reached when Internal Reports was hidden by its ACL. Each increment raises
                // SelectedIndexChanged and reloads lv_Events, which is how the loop sees the count
                // change. It walks forward until a category lists at least one event.
                cb_EventTypes.SelectedIndex = 1; //start with general on

                while (lv_Events.Items.Count == 0 && cb_EventTypes.Items.Count > 2)
                {
                    ++cb_EventTypes.SelectedIndex;
                }
            }
        }//LoadCategories

        /// <summary>
        /// Refills lv_Events for the selected category. The ACL rows must be loaded first because
        /// every AddEvent call searches them. Clearing the list also clears the selected event, so
        /// a LoadTriggers call that follows empties the trigger list.
        /// </summary>
        private void LoadEventTypes()
        {
            lv_Events.Items.Clear();

            // Requires the selected item to be a PKListItem for a category, which LoadCategories
            // provides.
            PKListItem<ActionSys.ECategories> lvCat = (PKListItem<ActionSys.ECategories>)cb_EventTypes.SelectedItem;

            LoadEventMap();

            // Worker, employee and applicant share LoadWorkerEvents, which branches on the
            // category it is given.
            switch (lvCat.Data)
            {
                case ActionSys.ECategories.eGeneral:
                    LoadGeneralEvents();
                    break;
                case ActionSys.ECategories.eWorker:
                    LoadWorkerEvents(ActionSys.ECategories.eWorker);
                    break;
                case ActionSys.ECategories.eEmployee:
                    LoadWorkerEvents(ActionSys.ECategories.eEmployee);
                    break;
                case ActionSys.ECategories.eApplicant:
                    LoadWorkerEvents(ActionSys.ECategories.eApplicant);
                    break;
                case ActionSys.ECategories.eClient:
                    LoadClientEvents();
                    break;
                case ActionSys.ECategories.eContract:
                    LoadContractEvents();
                    break;
                case ActionSys.ECategories.eSite:
                    LoadSiteEvents();
                    break;
                case ActionSys.ECategories.ePost:
                    LoadPostEvents();
                    break;
                case ActionSys.ECategories.eInternalReports:
                    LoadInternalReports();
                    break;
                case ActionSys.ECategories.eBugReporting:
                    LoadBugReporterEvents();
                    break;
                case ActionSys.ECategories.eAcademy:
                    LoadAcademyEvents();
                    break;
                case ActionSys.ECategories.ePolygraph:
                    LoadPolygraphEvents();
                    break;
                case ActionSys.ECategories.eBadging:
                    LoadBadgingEvents();
                    break;
                case ActionSys.ECategories.eAccounting:
                    LoadAccountingEvents();
                    break;
                case ActionSys.ECategories.eScheduling:
                    LoadSchedulingEvents();
                    break;
                case ActionSys.ECategories.eUsers:
                    LoadUserEvents();
                    break;
                case ActionSys.ECategories.eDoors:
                    LoadDoorEvents();
                    break;
            }
            // Once the list is built the rows are released, so mEventMap is only populated during
            // this method.
            mEventMap = null;
        }

        /// <summary>
        /// Reads every event-level ACL row, across all categories, into mEventMap; AddEvent then
        /// matches on category, owner and event.
        /// </summary>
        private void LoadEventMap()
        {
            string s = "SELECT PK_Index, Category, Event, Owner FROM actions_aclmap " +
                       "WHERE Event IS NOT NULL AND Owner IS NOT NULL";

            Query q = new Query(mConnMgr, s, "actions_aclmap", false);
            DataTable dt = q.Run(); //apply ACLs based on permissions
            q.Close();

            mEventMap = dt;
        }

        /// <summary>
        /// Adds one event to lv_Events. Under an owner filter, events of any other owner are
        /// skipped. The first actions_aclmap row that matches category, owner and event decides
        /// access: if it allows List the item carries that row's key, otherwise the event is left
        /// out. With no matching row the item gets a null key, which EventACLs later fills by
        /// inserting a row.
        /// </summary>
        private void AddEvent(uint inEvent, PrimaryKey.EOwner inOwner, ActionSys.ECategories inCategory, string inDescr)
        {
            if (mDefOwnerKey != null && mDefOwner != inOwner)
            {
                return;
            }

            //deal with permissions
            PrimaryKey pkEvent = null;
            foreach (DataRow dr in mEventMap.Rows)
            {
                // Category and Owner are read as int, but Event is read as long and then narrowed
                // to uint for the comparison. Because category is part of the match, the same
                // event listed under two categories has a separate ACL row in each.
                if ((int)dr["Category"] == (int)inCategory &&
                    (int)dr["Owner"] == (int)inOwner &&
                    (uint)(long)dr["Event"] == inEvent)
                {
                    pkEvent = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
                    if (AccessControl.Allow(pkEvent, PrimaryKey.EOwner.eEvent, AccessControl.EACLPerms.eList))
                    {
                        break;
                    }
                    // A matching row that denies List hides the event entirely rather than listing
                    // it without a key.
                    return;
                }
            }

            PKListItem<EventMap> lvItem = new PKListItem<EventMap>(pkEvent, inDescr);
            lvItem.Data = new EventMap(inEvent, inOwner, inCategory);
            lv_Events.Items.Add(lvItem);
        }

        /// <summary>
        /// The typed overloads below fix the owner type for each event enum and fetch its display
        /// text, then forward to the uint version. The ones that take inOwner let callers choose
        /// the owner, because document and scheduling events are registered under several owner
        /// types.
        /// </summary>
        private void AddEvent(ActionSys.EGeneralEvents inEvent, ActionSys.ECategories inCategory, PrimaryKey.EOwner inOwner)
        {
            AddEvent((uint)inEvent, inOwner, inCategory, ActionSys.Event(inEvent));
        }

        private void AddEvent(ActionSys.EDocumentEvents inEvent, ActionSys.ECategories inCategory, PrimaryKey.EOwner inOwner)
        {
            AddEvent((uint)inEvent, inOwner, inCategory, ActionSys.EventMessage(inEvent));
        }

        /// <summary>
        /// Internal report events are always owned by eEventReport, including the eSimpleReport and
        /// eTestExport entries added under the worker, polygraph and badging categories.
        /// </summary>
        private void AddEvent(ActionSys.EInternalReports inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eEventReport, inCategory, ActionSys.Event(inEvent));
        }

        private void AddEvent(Employee.EEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eEmployee, inCategory, Employee.EventMessage(inEvent));
        }

        private void AddEvent(HQ.School.School.EStudentEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eStudent, inCategory, HQ.School.School.EventMessage(inEvent));
        }

        private void AddEvent(HQ.School.School.EAcademyEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eClass, inCategory, HQ.School.School.EventMessage(inEvent));
        }

        private void AddEvent(HQ.Accounting.EInvoiceEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eInvoice, inCategory, Accounting.Invoice.EventMessage(inEvent));
        }

        private void AddEvent(HQ.Accounting.NewPayroll.EPayrollEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.ePayroll, inCategory, Accounting.NewPayroll.EventMessage(inEvent));
        }

        private void AddEvent(HQ.Accounting.NewPayroll.EDepositEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eDeposit, inCategory, Accounting.NewPayroll.EventMessage(inEvent));
        }

        private void AddEvent(Payroll.EPayrollEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.ePayroll, inCategory, Payroll.EventMessage(inEvent));
        }

        private void AddEvent(Billing.EBillingEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eBilling, inCategory, Billing.EventMessage(inEvent));
        }

        private void AddEvent(HQ.Scheduling.ESchedulingEvents inEvent, ActionSys.ECategories inCategory, PrimaryKey.EOwner inOwner)
        {
            AddEvent((uint)inEvent, inOwner, inCategory, HQ.Scheduling.SchedulingSupport.EventMessage(inEvent));
        }

        private void AddEvent(HQ.EntryControl.EntryControlPoint.EDoorEvents inEvent, ActionSys.ECategories inCategory) {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eDoor, inCategory, HQ.EntryControl.EntryControlPoint.EventMessage(inEvent));
        }

        private void AddEvent(Client.EEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eClient, inCategory, Client.EventMessage(inEvent));
        }

        private void AddEvent(HQ.Users.User.EUserEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eUser, inCategory, HQ.Users.User.EventMessage(inEvent));
        }

        private void AddEvent(Tests.ETestEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eTestSeries, inCategory, Tests.EventMessage(inEvent));
        }

        private void AddEvent(HQ.DevSupport.Bugs.EBugReportEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eBugReport, inCategory, HQ.DevSupport.Bugs.EventMessage(inEvent));
        }

        private void AddEvent(HQ.DevSupport.Bugs.EBugModuleEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eBugModule, inCategory, HQ.DevSupport.Bugs.EventMessage(inEvent));
        }

        private void AddEvent(HQ.DevSupport.Bugs.EBugProjectEvents inEvent, ActionSys.ECategories inCategory)
        {
            AddEvent((uint)inEvent, PrimaryKey.EOwner.eBugProject, inCategory, HQ.DevSupport.Bugs.EventMessage(inEvent));
        }

        /// <summary>
        /// General category: document-type events; document-owned copies of them only when the form
        /// is narrowed to documents; a few general events; and the employee problem report, which
        /// is owned by eEmployee.
        /// </summary>
        private void LoadGeneralEvents()
        {
            ActionSys.ECategories cat = ActionSys.ECategories.eGeneral;

            AddEvent(ActionSys.EDocumentEvents.eAdded, cat, PrimaryKey.EOwner.eDocumentType);
            AddEvent(ActionSys.EDocumentEvents.eRemoved, cat, PrimaryKey.EOwner.eDocumentType);
            AddEvent(ActionSys.EDocumentEvents.eUpdated, cat, PrimaryKey.EOwner.eDocumentType);
            AddEvent(ActionSys.EDocumentEvents.eExpired, cat, PrimaryKey.EOwner.eDocumentType);
            AddEvent(ActionSys.EDocumentEvents.eWillExpire, cat, PrimaryKey.EOwner.eDocumentType);
            // This block runs only when mDefOwner is eDocument. If mDefOwnerKey is also set,
            // AddEvent drops the eDocumentType entries above, so these document-owned entries are
            // the ones that remain.
            if (mDefOwner == PrimaryKey.EOwner.eDocument)
            {
                AddEvent(ActionSys.EDocumentEvents.eRemoved, cat, PrimaryKey.EOwner.eDocument);
                AddEvent(ActionSys.EDocumentEvents.eUpdated, cat, PrimaryKey.EOwner.eDocument);
                AddEvent(ActionSys.EDocumentEvents.eExpired, cat, PrimaryKey.EOwner.eDocument);
                AddEvent(ActionSys.EDocumentEvents.eWillExpire, cat, PrimaryKey.EOwner.eDocument);
            }
            AddEvent(ActionSys.EGeneralEvents.ePhantomAddedToGroup, cat, PrimaryKey.EOwner.eGroupMember);
            // eArchiveGM is registered with owner eUnknown, so an active owner filter drops it
            // unless mDefOwner is also eUnknown.
            AddEvent(ActionSys.EGeneralEvents.eArchiveGM, cat, PrimaryKey.EOwner.eUnknown);
            AddEvent(ActionSys.EGeneralEvents.ePPTNewMessage, cat, PrimaryKey.EOwner.ePPTMessage);
            AddEvent(Employee.EEvents.eProblemReport, cat);
        }

        /// <summary>
        /// Builds the list for worker, employee and applicant: an employee-only block, an
        /// applicant-only block, then events common to all three. For eWorker neither block
        /// applies, so that category gets only the common part. The common part also adds student,
        /// document-type and report events, which carry eStudent, eDocumentType and eEventReport
        /// owners and so disappear under an employee owner filter.
        /// </summary>
        private void LoadWorkerEvents(ActionSys.ECategories cat)
        {
            if (cat == ActionSys.ECategories.eEmployee)
            { //these are only for employees
                AddEvent(Employee.EEvents.eAssignedDivision, cat);
                AddEvent(Employee.EEvents.eAssignedHomeDivision, cat);
                AddEvent(Employee.EEvents.eLeaveScheduled, cat);
                AddEvent(Employee.EEvents.eLeaveUpdated, cat);
                AddEvent(Employee.EEvents.eLeavePayRequest, cat);
                AddEvent(Employee.EEvents.eLeavePayRequestUpdate, cat);
                AddEvent(Employee.EEvents.eLeaveStarted, cat);
                AddEvent(Employee.EEvents.eLeaveEnded, cat);
                AddEvent(Employee.EEvents.eLeaveCancelled, cat);
                AddEvent(Employee.EEvents.ePendingTermination, cat);
                AddEvent(Employee.EEvents.eTerminated, cat);
                AddEvent(Employee.EEvents.eUnassignedDivision, cat);
                AddEvent(Employee.EEvents.eTerminationCancelled, cat);
                AddEvent(Employee.EEvents.eChangeRank, cat);
                AddEvent(Employee.EEvents.eChangeTitle, cat);
                AddEvent(Employee.EEvents.eCounselingAppointment, cat);
                AddEvent(Employee.EEvents.eCSCreated, cat);
                AddEvent(Employee.EEvents.eCSServed, cat);
                AddEvent(Employee.EEvents.eCSClosed, cat);
                AddEvent(Employee.EEvents.eCSHidden, cat);
                AddEvent(Employee.EEvents.eCSReopened, cat);
                AddEvent(Employee.EEvents.eCSUpdated, cat);
                AddEvent(Employee.EEvents.eCSFileAdded, cat);
                AddEvent(Employee.EEvents.eIncidentReport, cat);
                AddEvent(Employee.EEvents.eIRFileAdded, cat);
                AddEvent(Employee.EEvents.eDARCreated, cat);
                AddEvent(Employee.EEvents.eDARClosed, cat);
                AddEvent(Employee.EEvents.eDAREntryCritical, cat);
                AddEvent(Employee.EEvents.eDAREntryWarning, cat);
                AddEvent(Employee.EEvents.eDAREnryTimeMissed, cat);
                AddEvent(Employee.EEvents.eAvailabilityChanged, cat);
                AddEvent(Employee.EEvents.eExaminerLocationAdded, cat);
                AddEvent(Employee.EEvents.eExaminerLocationChanged, cat);
                AddEvent(Employee.EEvents.eExaminerLocationDeleted, cat);
                AddEvent(Employee.EEvents.eAccomodationRequest, cat);
                AddEvent(Employee.EEvents.ePayrollReleased, cat);
                AddEvent(Employee.EEvents.ePayrollReleaseErr, cat);
            }

            if (cat == ActionSys.ECategories.eApplicant)
            { //these are only for applicants
                AddEvent(Employee.EEvents.eAppReady, cat);
                AddEvent(Employee.EEvents.eAppDeleted, cat);
                AddEvent(Employee.EEvents.eAppReopened, cat);
                AddEvent(Employee.EEvents.eAppSchool, cat);
                AddEvent(Employee.EEvents.eInterview, cat);
                AddEvent(Employee.EEvents.eAppHeld, cat);
                AddEvent(Employee.EEvents.eAppDenied, cat);
            }

            AddEvent(Employee.EEvents.ePendingHired, cat);
            AddEvent(Employee.EEvents.eHired, cat);
            AddEvent(Employee.EEvents.eHireRequest, cat);
            AddEvent(Employee.EEvents.eComment, cat);
            AddEvent(Employee.EEvents.eNotification, cat);
            AddEvent(Employee.EEvents.ePhoneCall, cat);
            AddEvent(Employee.EEvents.eLMCheckRequest, cat);
            AddEvent(Employee.EEvents.eLMEmployeeAdded, cat);
            AddEvent(Employee.EEvents.eLMEmployeeRemoved, cat);
            AddEvent(Employee.EEvents.ePSB50Prepared_Comm, cat);    //Commissioned Employee
            AddEvent(Employee.EEvents.ePSB50Prepared_NonComm, cat); //Non-Commissioned Employee
            AddEvent(Employee.EEvents.ePendingContractor, cat);
            AddEvent(Employee.EEvents.eChangedToContractor, cat);
            AddEvent(Employee.EEvents.eBadgePrinted, cat);
            AddEvent(Employee.EEvents.eReceivedItem, cat);
            AddEvent(Employee.EEvents.ePickedUpItem, cat);
            AddEvent(Employee.EEvents.eRegisteredFirearm, cat);
            AddEvent(Employee.EEvents.eUpdatedFirearm, cat);
            AddEvent(Employee.EEvents.eUnRegisteredFirearm, cat);
            AddEvent(Employee.EEvents.eCheckedOutEquipment, cat);
            AddEvent(Employee.EEvents.eCheckedInEquipment, cat);
            AddEvent(Employee.EEvents.eAuthorizationGranted, cat);
            AddEvent(Employee.EEvents.eAuthorizationDenied, cat);
            AddEvent(Employee.EEvents.eAuthorizationSuspended, cat);
            AddEvent(Employee.EEvents.eAuthorizationRemoved, cat);
            AddEvent(Employee.EEvents.eAuthorizationAutoSuspended, cat);
            AddEvent(Employee.EEvents.eAuthorizationExpiration, cat);
            AddEvent(Employee.EEvents.eAuthorizationExpired, cat);
            AddEvent(Employee.EEvents.eChangeEmployeeType, cat);
            AddEvent(Employee.EEvents.eChangePayrollType, cat);
            AddEvent(Employee.EEvents.eDeductionAdded, cat);
            AddEvent(Employee.EEvents.eItemChanged, cat);
            AddEvent(Employee.EEvents.eAddressChanged, cat);
            AddEvent(Employee.EEvents.ePhoneNumberChanged, cat);
            AddEvent(Employee.EEvents.eEmailChanged, cat);
            AddEvent(Employee.EEvents.ePhotoUpdated, cat);
            AddEvent(Employee.EEvents.eNameChanged, cat);
            AddEvent(Employee.EEvents.eArchivedGroupEntry, cat);
            AddEvent(Employee.EEvents.eGroupAddedTo, cat);
            AddEvent(Employee.EEvents.eGroupRemovedFrom, cat);
            AddEvent(Employee.EEvents.eTestPassed, cat);
            AddEvent(Employee.EEvents.eTestFailed, cat);
            AddEvent(Employee.EEvents.eTestUnlocked, cat);
            AddEvent(Employee.EEvents.eTestCBSVComplete, cat);
            AddEvent(Employee.EEvents.eTestCancelled, cat);
            AddEvent(Employee.EEvents.eTestOpened, cat);
            AddEvent(Employee.EEvents.eSDNCheckPassed, cat);
            AddEvent(Employee.EEvents.eSDNCheckFailed, cat);
            // This eSimpleReport entry is matched against the worker, employee or applicant ACL
            // rows, not those of Internal Reports, because AddEvent includes the category in its
            // match.
            AddEvent(ActionSys.EInternalReports.eSimpleReport, cat);

            AddEvent(HQ.School.School.EStudentEvents.eStudentActivated, cat);
            AddEvent(HQ.School.School.EStudentEvents.eStudentComment, cat);
            AddEvent(HQ.School.School.EStudentEvents.eStudentDropped, cat);
            AddEvent(HQ.School.School.EStudentEvents.eStudentEnrolled, cat);
            AddEvent(HQ.School.School.EStudentEvents.eStudentFailed, cat);
            AddEvent(HQ.School.School.EStudentEvents.eStudentPassed, cat);

            AddEvent(ActionSys.EDocumentEvents.eAdded, cat, PrimaryKey.EOwner.eDocumentType);
            AddEvent(ActionSys.EDocumentEvents.eRemoved, cat, PrimaryKey.EOwner.eDocumentType);
            AddEvent(ActionSys.EDocumentEvents.eUpdated, cat, PrimaryKey.EOwner.eDocumentType);
            AddEvent(ActionSys.EDocumentEvents.eExpired, cat, PrimaryKey.EOwner.eDocumentType);
            AddEvent(ActionSys.EDocumentEvents.eWillExpire, cat, PrimaryKey.EOwner.eDocumentType);

            AddEvent(ActionSys.EInternalReports.eTestExport, cat);
        }

        /// <summary>
        /// Client events, all owned by eClient.
        /// </summary>
        private void LoadClientEvents()
        {
            ActionSys.ECategories cat = ActionSys.ECategories.eClient;

            AddEvent(Client.EEvents.eCheckedInEquipment, cat);
            AddEvent(Client.EEvents.eCheckedOutEquipment, cat);
            AddEvent(Client.EEvents.eComment, cat);
            AddEvent(Client.EEvents.eProposalChanged, cat);
            AddEvent(Client.EEvents.eProposalCreated, cat);
            AddEvent(Client.EEvents.eProposalVariationCreated, cat);
            AddEvent(Client.EEvents.eContractCreated, cat);
            AddEvent(Client.EEvents.eContractUpdated, cat);
            AddEvent(Client.EEvents.eRegistrationRequest, cat);
        }

        private void LoadContractEvents()
        {
        }

        private void LoadSiteEvents()
        {
        }

        private void LoadPostEvents()
        {
        }

        /// <summary>
        /// Accounting mixes invoice, payroll, deposit, billing and master-lock events. Each
        /// overload supplies its own owner type: eInvoice, ePayroll, eDeposit, eBilling or
        /// eMasterlock.
        /// </summary>
        private void LoadAccountingEvents()
        {
            ActionSys.ECategories cat = ActionSys.ECategories.eAccounting;

            AddEvent(Accounting.EInvoiceEvents.eInvoiceCreated, cat);
            AddEvent(Accounting.EInvoiceEvents.eInvoiceOpened, cat);
            AddEvent(Accounting.EInvoiceEvents.eInvoicePaid, cat);
            AddEvent(Accounting.EInvoiceEvents.eInvoicePartialPayment, cat);
            AddEvent(Accounting.EInvoiceEvents.eInvoiceReady, cat);
            AddEvent(Accounting.EInvoiceEvents.eInvoicePrepared, cat);
            AddEvent(Accounting.EInvoiceEvents.eInvoiceSent, cat);
            AddEvent(Accounting.EInvoiceEvents.eInvoiceVoided, cat);
            AddEvent(Accounting.EInvoiceEvents.eProcessDelayedInvoices, cat);

            AddEvent(HQ.Accounting.NewPayroll.EPayrollEvents.eClosePayroll, cat);
            AddEvent(HQ.Accounting.NewPayroll.EPayrollEvents.eCreatePayroll, cat);

            AddEvent(HQ.Accounting.NewPayroll.EDepositEvents.eCreateDeposit, cat);
            AddEvent(HQ.Accounting.NewPayroll.EDepositEvents.ePartialDeposit, cat);
            AddEvent(HQ.Accounting.NewPayroll.EDepositEvents.eReconciledDeposit, cat);

            AddEvent(Payroll.EPayrollEvents.eBatchNotReady, cat);
            AddEvent(Payroll.EPayrollEvents.eBatchReady, cat);
            AddEvent(Payroll.EPayrollEvents.eNotReady, cat);
            AddEvent(Payroll.EPayrollEvents.eReady, cat);
            AddEvent(Payroll.EPayrollEvents.eProcess, cat);

            AddEvent(Billing.EBillingEvents.eBatchNotReady, cat);
            AddEvent(Billing.EBillingEvents.eBatchReady, cat);
            AddEvent(Billing.EBillingEvents.eNotReady, cat);
            AddEvent(Billing.EBillingEvents.eReady, cat);
            AddEvent(Billing.EBillingEvents.eProcess, cat);

            // The master-lock events are also listed under scheduling. Because AddEvent matches on
            // category too, each category keeps its own ACL row for them.
            AddEvent(HQ.Scheduling.ESchedulingEvents.eMasterLockLocked, cat, PrimaryKey.EOwner.eMasterlock);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eMasterLockLockedF, cat, PrimaryKey.EOwner.eMasterlock);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eMasterLockUnlocked, cat, PrimaryKey.EOwner.eMasterlock);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eMasterLockUnlockedF, cat, PrimaryKey.EOwner.eMasterlock);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eMasterlockUnlockFailed, cat, PrimaryKey.EOwner.eMasterlock);
        }

        /// <summary>
        /// Scheduling events pass their owner explicitly: eActualShift, eMasterlock or eSchVacancy.
        /// </summary>
        private void LoadSchedulingEvents()
        {
            ActionSys.ECategories cat = ActionSys.ECategories.eScheduling;

            AddEvent(HQ.Scheduling.ESchedulingEvents.eActualShiftAdded, cat, PrimaryKey.EOwner.eActualShift);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eActualShiftUpdated, cat, PrimaryKey.EOwner.eActualShift);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eMasterLockLocked, cat, PrimaryKey.EOwner.eMasterlock);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eMasterLockLockedF, cat, PrimaryKey.EOwner.eMasterlock);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eMasterLockUnlocked, cat, PrimaryKey.EOwner.eMasterlock);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eMasterLockUnlockedF, cat, PrimaryKey.EOwner.eMasterlock);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eMasterlockUnlockFailed, cat, PrimaryKey.EOwner.eMasterlock);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eVacancyAdded, cat, PrimaryKey.EOwner.eSchVacancy);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eVacancyEdited, cat, PrimaryKey.EOwner.eSchVacancy);
            AddEvent(HQ.Scheduling.ESchedulingEvents.eVacancyDeleted, cat, PrimaryKey.EOwner.eSchVacancy);
        }

        /// <summary>
        /// User events, all owned by eUser.
        /// </summary>
        private void LoadUserEvents()
        {
            ActionSys.ECategories cat = ActionSys.ECategories.eUsers;

            AddEvent(HQ.Users.User.EUserEvents.eNewVersion, cat);
            AddEvent(HQ.Users.User.EUserEvents.eLogin, cat);
            AddEvent(HQ.Users.User.EUserEvents.eLogout, cat);
        }

        /// <summary>
        /// Door events, all owned by eDoor.
        /// </summary>
        private void LoadDoorEvents()
        {
            ActionSys.ECategories cat = ActionSys.ECategories.eDoors;

            AddEvent(HQ.EntryControl.EntryControlPoint.EDoorEvents.eLockNotification, cat);
            AddEvent(HQ.EntryControl.EntryControlPoint.EDoorEvents.eUnlockNotification, cat);
            AddEvent(HQ.EntryControl.EntryControlPoint.EDoorEvents.eLockRequest, cat);
            AddEvent(HQ.EntryControl.EntryControlPoint.EDoorEvents.eUnlockRequest, cat);
            AddEvent(HQ.EntryControl.EntryControlPoint.EDoorEvents.eRawCodeEntry, cat);
            AddEvent(HQ.EntryControl.EntryControlPoint.EDoorEvents.eEntryFailure, cat);
        }

        /// <summary>
        /// Internal report events, each owned by eEventReport. This is the category LoadCategories
        /// selects by default.
        /// </summary>
        private void LoadInternalReports()
        {
            ActionSys.ECategories cat = ActionSys.ECategories.eInternalReports;

            AddEvent(ActionSys.EInternalReports.eTexasNewHires, cat);
            AddEvent(ActionSys.EInternalReports.eRandomTestSelection, cat);
            AddEvent(ActionSys.EInternalReports.eUpdateSDNDatabase, cat);
            AddEvent(ActionSys.EInternalReports.eCurrentScheduleAnalysis, cat);
            AddEvent(ActionSys.EInternalReports.eActualShiftDeleted, cat);
            AddEvent(ActionSys.EInternalReports.ePermAssignmentDeleted, cat);
            AddEvent(ActionSys.EInternalReports.eVerifyClients, cat);
            AddEvent(ActionSys.EInternalReports.eQCEmailer, cat);
            AddEvent(ActionSys.EInternalReports.eBadgeCheckPickups, cat);
            AddEvent(ActionSys.EInternalReports.eAuthorizationExp, cat);
            AddEvent(ActionSys.EInternalReports.eAuthorizationExpFuture, cat);
            AddEvent(ActionSys.EInternalReports.eDocumentExp, cat);
            AddEvent(ActionSys.EInternalReports.eApplicantExpiration, cat);
            AddEvent(ActionSys.EInternalReports.eOverdueInventory, cat);
            AddEvent(ActionSys.EInternalReports.eLicenseChecks, cat);
            AddEvent(ActionSys.EInternalReports.eLicenseChecksWOEmpNotify, cat);
            AddEvent(ActionSys.EInternalReports.eSkillChecks, cat);
            AddEvent(ActionSys.EInternalReports.eLeaveValidation, cat);
            AddEvent(ActionSys.EInternalReports.eIndefinteLeaveReport, cat);
            AddEvent(ActionSys.EInternalReports.ePhotoProcessor, cat);
            AddEvent(ActionSys.EInternalReports.eProcessHUBZoneChecks, cat);
            AddEvent(ActionSys.EInternalReports.eProcessCompletedDeductions, cat);
            AddEvent(ActionSys.EInternalReports.eOTAnalysis, cat);
            AddEvent(ActionSys.EInternalReports.eOpenCSReport, cat);
            AddEvent(ActionSys.EInternalReports.eOpenIRReport, cat);
            AddEvent(ActionSys.EInternalReports.eTurnoverReport, cat);
            AddEvent(ActionSys.EInternalReports.eOpenPostsNotification, cat);
            AddEvent(ActionSys.EInternalReports.eTWCReport, cat);
            AddEvent(ActionSys.EInternalReports.eUserDefinedSQL, cat);
            AddEvent(ActionSys.EInternalReports.ePolyContractSummary, cat);
        }

        /// <summary>
        /// Academy events: student events owned by eStudent and class events owned by eClass.
        /// </summary>
        private void LoadAcademyEvents()
        {
            ActionSys.ECategories cat = ActionSys.ECategories.eAcademy;

            AddEvent(HQ.School.School.EStudentEvents.eStudentActivated, cat);
            AddEvent(HQ.School.School.EStudentEvents.eStudentComment, cat);
            AddEvent(HQ.School.School.EStudentEvents.eStudentDropped, cat);
            AddEvent(HQ.School.School.EStudentEvents.eStudentEnrolled, cat);
            AddEvent(HQ.School.School.EStudentEvents.eStudentFailed, cat);
            AddEvent(HQ.School.School.EStudentEvents.eStudentPassed, cat);

            AddEvent(HQ.School.School.EAcademyEvents.eClassCancelled, cat);
            AddEvent(HQ.School.School.EAcademyEvents.eClassClosed, cat);
            AddEvent(HQ.School.School.EAcademyEvents.eClassComment, cat);
            AddEvent(HQ.School.School.EAcademyEvents.eClassCompleted, cat);
            AddEvent(HQ.School.School.EAcademyEvents.eClassInProgress, cat);
            AddEvent(HQ.School.School.EAcademyEvents.eClassOpened, cat);
            AddEvent(HQ.School.School.EAcademyEvents.eClassScheduled, cat);
            AddEvent(HQ.School.School.EAcademyEvents.eRosterPrinted, cat);
        }

        /// <summary>
        /// Bug report, module and project events. The two eCreated values go through different
        /// overloads, so they get different owners (eBugModule and eBugProject) and different ACL
        /// rows.
        /// </summary>
        private void LoadBugReporterEvents()
        {
            ActionSys.ECategories cat = ActionSys.ECategories.eBugReporting;

            AddEvent(HQ.DevSupport.Bugs.EBugReportEvents.eBugAdded, cat);
            AddEvent(HQ.DevSupport.Bugs.EBugReportEvents.eBugAssigned, cat);
            AddEvent(HQ.DevSupport.Bugs.EBugReportEvents.eBugClosed, cat);
            AddEvent(HQ.DevSupport.Bugs.EBugReportEvents.eBugHeld, cat);
            AddEvent(HQ.DevSupport.Bugs.EBugReportEvents.eBugOpened, cat);
            AddEvent(HQ.DevSupport.Bugs.EBugReportEvents.eBugUnassigned, cat);
            AddEvent(HQ.DevSupport.Bugs.EBugReportEvents.eBugUpdated, cat);
            AddEvent(HQ.DevSupport.Bugs.EBugModuleEvents.eCreated, cat);
            AddEvent(HQ.DevSupport.Bugs.EBugProjectEvents.eCreated, cat);
        }

        /// <summary>
        /// Polygraph category. The ETestEvents overload always uses eTestSeries as owner, so the
        /// MyTest and scheduled-polygraph events below call the uint overload directly to set
        /// eMyTest or eSchPolygraph.
        /// </summary>
        private void LoadPolygraphEvents()
        {
            ActionSys.ECategories cat = ActionSys.ECategories.ePolygraph;

            AddEvent(Tests.ETestEvents.ePolygraphCancelled, cat);
            AddEvent(Tests.ETestEvents.ePolygraphNoShow, cat);
            AddEvent(Tests.ETestEvents.ePolygraphCheckedIn, cat);
            AddEvent(Tests.ETestEvents.ePolygraphCompleted, cat);
            AddEvent(Tests.ETestEvents.ePolygraphOpenedTest, cat);
            AddEvent(Tests.ETestEvents.ePolygraphReviewed, cat);
            AddEvent(Tests.ETestEvents.ePolygraphVoided, cat);
            AddEvent(Tests.ETestEvents.ePolygraphVideoRequest, cat);
            AddEvent(Tests.ETestEvents.ePolygraphVideoCopyRequest, cat);
            AddEvent(Tests.ETestEvents.ePolygraphISOFileRequest, cat);

            AddEvent((uint)Tests.ETestEvents.eMyTestCancelled, PrimaryKey.EOwner.eMyTest, cat, Tests.EventMessage(Tests.ETestEvents.eMyTestCancelled));
            AddEvent((uint)Tests.ETestEvents.eMyTestCompleted, PrimaryKey.EOwner.eMyTest, cat, Tests.EventMessage(Tests.ETestEvents.eMyTestCompleted));
            AddEvent((uint)Tests.ETestEvents.eMyTestCreated, PrimaryKey.EOwner.eMyTest, cat, Tests.EventMessage(Tests.ETestEvents.eMyTestCreated));
            AddEvent((uint)Tests.ETestEvents.eMyTestHolding, PrimaryKey.EOwner.eMyTest, cat, Tests.EventMessage(Tests.ETestEvents.eMyTestHolding));
            AddEvent((uint)Tests.ETestEvents.eMyTestPaid, PrimaryKey.EOwner.eMyTest, cat, Tests.EventMessage(Tests.ETestEvents.eMyTestPaid));
            AddEvent((uint)Tests.ETestEvents.eMyTestReady, PrimaryKey.EOwner.eMyTest, cat, Tests.EventMessage(Tests.ETestEvents.eMyTestReady));
            AddEvent((uint)Tests.ETestEvents.eMyTestReminder, PrimaryKey.EOwner.eMyTest, cat, Tests.EventMessage(Tests.ETestEvents.eMyTestReminder));
            AddEvent((uint)Tests.ETestEvents.eMyTestScheduled, PrimaryKey.EOwner.eMyTest, cat, Tests.EventMessage(Tests.ETestEvents.eMyTestScheduled));

            AddEvent((uint)Tests.ETestEvents.ePolygraphScheduled, PrimaryKey.EOwner.eSchPolygraph, cat, Tests.EventMessage(Tests.ETestEvents.ePolygraphScheduled));
            AddEvent((uint)Tests.ETestEvents.ePolygraphReScheduled, PrimaryKey.EOwner.eSchPolygraph, cat, Tests.EventMessage(Tests.ETestEvents.ePolygraphReScheduled));
            AddEvent((uint)Tests.ETestEvents.ePolygraphReScheduledInt, PrimaryKey.EOwner.eSchPolygraph, cat, Tests.EventMessage(Tests.ETestEvents.ePolygraphReScheduledInt));
            AddEvent(ActionSys.EInternalReports.eTestExport, cat);
        }

        /// <summary>
        /// Badging: badge events owned by eEmployee, badge scheduling events owned by eTestSeries,
        /// and the test export report owned by eEventReport.
        /// </summary>
        private void LoadBadgingEvents()
        {
            ActionSys.ECategories cat = ActionSys.ECategories.eBadging;

            AddEvent(Employee.EEvents.eBadgePrinted, cat);
            AddEvent(Employee.EEvents.eBadgeIssued, cat);
            AddEvent(Employee.EEvents.eBadgePreIssued, cat);
            AddEvent(Employee.EEvents.eBadgeRenewed, cat);
            AddEvent(Employee.EEvents.eBadgeReissued, cat);
            AddEvent(Employee.EEvents.eBadgeOpened, cat);
            AddEvent(Employee.EEvents.eBadgeDenied, cat);
            AddEvent(Employee.EEvents.eBadgeDeniedAfterPreIssue, cat);
            AddEvent(Employee.EEvents.eBadgeSuspended, cat);
            AddEvent(Employee.EEvents.eBadgeReactivated, cat);
            AddEvent(Employee.EEvents.eBadgeCancelled, cat);
            AddEvent(Employee.EEvents.eBadgeError, cat);
            AddEvent(Tests.ETestEvents.eBadgeScheduled, cat);
            AddEvent(Tests.ETestEvents.eBadgeScheduleUpdated, cat);
            AddEvent(ActionSys.EInternalReports.eTestExport, cat);
        }

        /// <summary>
        /// Each menu item and its toolbar twin call the same protected method, and a double click
        /// on a trigger acts as Edit.
        /// </summary>
        private void mi_EventACLs_Click(object sender, EventArgs e)
        {
            EventACLs();
        }

        private void b_NewTimer_Click(object sender, EventArgs e)
        {
            NewTimer();
        }

        private void b_EditTimer_Click(object sender, EventArgs e)
        {
            EditTimer();
        }

        private void mi_NewTimer_Click(object sender, EventArgs e)
        {
            NewTimer();
        }

        private void mi_EditTimer_Click(object sender, EventArgs e)
        {
            EditTimer();
        }

        private void mi_DeleteTimer_Click(object sender, EventArgs e)
        {
            DeleteTimer();
        }

        private void mi_TriggerACLs_Click(object sender, EventArgs e)
        {
            TriggerACLs();
        }

        private void mi_NewTrigger_Click(object sender, EventArgs e)
        {
            NewTrigger();
        }

        private void mi_DupTrigger_Click(object sender, EventArgs e)
        {
            DupTrigger();
        }

        private void mi_EditTrigger_Click(object sender, EventArgs e)
        {
            EditTrigger();
        }

        private void mi_DeleteTrigger_Click(object sender, EventArgs e)
        {
            DeleteTrigger();
        }

        private void mi_DeactivateTrigger_Click(object sender, EventArgs e)
        {
            ActivateTrigger(false);
        }

        private void mi_ActivateTrigger_Click(object sender, EventArgs e)
        {
            ActivateTrigger(true);
        }

        private void b_NewTrigger_Click(object sender, EventArgs e)
        {
            NewTrigger();
        }

        private void b_DupTrigger_Click(object sender, EventArgs e)
        {
            DupTrigger();
        }

        private void b_EditTrigger_Click(object sender, EventArgs e)
        {
            EditTrigger();
        }

        private void lv_Triggers_DoubleClick(object sender, EventArgs e)
        {
            EditTrigger();
        }

        private void b_DeleteTrigger_Click(object sender, EventArgs e)
        {
            DeleteTrigger();
        }

        /// <summary>
        /// Opens the ACL editor for the selected event. The user needs View on either the event
        /// ACLs or the category ACLs.
        /// </summary>
        protected void EventACLs()
        {
            if (lv_Events.SelectedItems.Count == 0)
            {
                return;
            }

            if (!AccessControl.CheckPerms(mConnMgr.UserKey, PrimaryKey.EOwner.eEvent, AccessControl.EACLPerms.eView) &&
                !AccessControl.CheckPerms(mConnMgr.UserKey, PrimaryKey.EOwner.eEventCategory, AccessControl.EACLPerms.eView))
            {
                MessageBox.Show(this, ActionSysLocalization.s_NoPermACLs, ActionSysLocalization.s_PermissionDenied);
                return;
            }

            // Items in lv_Events are always built by AddEvent, so each one carries an EventMap as
            // Data.
            PKListItem<EventMap> lvEvent = (PKListItem<EventMap>)lv_Events.SelectedItems[0];

            // The key from the insert is stored on the list item, so later opens on the same item
            // edit the same row. A reload of the list finds that row through LoadEventMap.
            if (lvEvent.Key == null)
            { //need to create record in db
                string sql = "INSERT actions_aclmap SET Category=@Category, Event=@Event, Owner=@Owner";
                NonQuery nq = new NonQuery(mConnMgr, sql);
                nq.AddInputParameter("@Category", (int)lvEvent.Data.Category);
                nq.AddInputParameter("@Event", (int)lvEvent.Data.Event);
                nq.AddInputParameter("@Owner", (int)lvEvent.Data.Owner);
                lvEvent.Key = nq.Run(lvEvent.Key);
                nq.Close();
            }

            // The map holds the standard permissions plus the first user-defined bit, which is
            // labelled as permission to delete the event.
            List<AccessControl.ACLMap> map = AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask, ActionSysLocalization.s_Event);
            AccessControl.AddCustomMap(map, AccessControl.EACLPerms.eFirstUserPerm, ActionSysLocalization.s_AllowDelEvent);
            HQ.ACL.EditACLs frm = new HQ.ACL.EditACLs(mConnMgr, lvEvent.Key, PrimaryKey.EOwner.eEvent, map);
            frm.ShowDialog(this);
        }

        protected void NewTimer()
        {
        }

        protected void EditTimer()
        {
        }

        protected void DeleteTimer()
        {
        }

        /// <summary>
        /// Opens the ACL editor for the selected trigger. Besides the standard permissions, the map
        /// labels the ETriggerACLPerms.eActivate bit as activation rights and eFirstUserPerm as
        /// delete rights, which is the bit DeleteTrigger checks.
        /// </summary>
        protected void TriggerACLs()
        {
            if (lv_Triggers.SelectedItems.Count == 0)
            {
                return;
            }

            // Items in lv_Triggers are built from actions_triggers rows in LoadTriggers, so each
            // item's key is a trigger row key.
            PKListItem lvTrig = (PKListItem)lv_Triggers.SelectedItems[0];

            List<AccessControl.ACLMap> map = AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask, ActionSysLocalization.s_EventTrigger);
            AccessControl.AddCustomMap(map, (AccessControl.EACLPerms)ActionSys.ETriggerACLPerms.eActivate, ActionSysLocalization.s_AllowActTrigger);
            AccessControl.AddCustomMap(map, AccessControl.EACLPerms.eFirstUserPerm, ActionSysLocalization.s_AllowDelTrigger);
            HQ.ACL.EditACLs frm = new HQ.ACL.EditACLs(mConnMgr, lvTrig.Key, PrimaryKey.EOwner.eEventTrigger, map);
            frm.ShowDialog(this);
        }

        /// <summary>
        /// Starts a new trigger for the selected event's category, event and owner. Under an owner
        /// filter the dialog is seeded with the default owner and key as its conditions. The list
        /// is reloaded unless the dialog was cancelled.
        /// </summary>
        protected void NewTrigger()
        {
            if (lv_Events.SelectedItems.Count == 0)
            {
                return;
            }

            PKListItem<EventMap> lvEvent = (PKListItem<EventMap>)lv_Events.SelectedItems[0];

            DefineTrigger dlg = new DefineTrigger(mConnMgr, lvEvent.Data.Category, lvEvent.Data.Event, lvEvent.Data.Owner);
            if (mDefOwnerKey != null)
            {
                dlg.SetupDefaultConditions(mDefOwner, mDefOwnerKey);
            }

            if (dlg.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            LoadTriggers();
        }

        protected void DupTrigger()
        {
            if (lv_Triggers.SelectedItems.Count == 0)
            {
                return;
            }

            PKListItem lvTrigger = (PKListItem)lv_Triggers.SelectedItems[0];

            // The copy is a new actions_triggers row of the same event with the trigger's options
            // and actions (each with its user and division maps), then opened like EditTrigger.
            string s = "INSERT actions_triggers (TriggerName, Category, Event, Owner, Cond1Owner, Cond1Key, Cond2Owner, Cond2Key, FK_Criteria, Ordinal, Status, Options) " +
                       "SELECT TriggerName, Category, Event, Owner, Cond1Owner, Cond1Key, Cond2Owner, Cond2Key, FK_Criteria, Ordinal, Status, Options " +
                       "FROM actions_triggers WHERE " + PrimaryKey.WhereClause;
            NonQuery nq = new NonQuery(mConnMgr, s);
            lvTrigger.Key.AddWhereParms(nq);
            // The key returned by the trigger insert identifies the copy; it is passed as
            // @NewTrigger to the options copy and to each action copy.
            PrimaryKey newKey = nq.Run((PrimaryKey)null);

            nq.Reset("INSERT actions_trigopts (FK_Triggers, OptionID, Value_Enum, Value_Numeric, Value_String, Value_Date) " +
                     "SELECT @NewTrigger, OptionID, Value_Enum, Value_Numeric, Value_String, Value_Date FROM actions_trigopts WHERE FK_Triggers=@FK_Triggers");
            // Options are copied in one statement by swapping the foreign key from the source
            // trigger to the copy.
            nq.AddInputParameter("@NewTrigger", newKey);
            nq.AddInputParameter("@FK_Triggers", lvTrigger.Key);
            nq.Run();

            // Source actions are read into a table first. The loop then copies one action at a
            // time by its own key, and copies its user and division rows under the new action's
            // key.
            Query q = new Query(mConnMgr, "SELECT PK_Index FROM actions WHERE FK_Triggers=@FK_Triggers", "actions", false);
            q.AddInputParameter("@FK_Triggers", lvTrigger.Key);
            DataTable dtActions = q.Run();
            q.Close();

            foreach (DataRow dr in dtActions.Rows)
            {
                PrimaryKey key = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
                nq.Reset("INSERT actions (FK_Triggers, Name, Action, Active, Ordinal, FK_ItemKey, ItemType, FK_FieldKey, FieldType, ValueBool, ValueText, ValueEnum, " +
                         "ValueDateOp, ValueDateQty, ValueDateUnit, ValueDateRef) " +
                         "SELECT @NewTrigger, Name, Action, Active, Ordinal, FK_ItemKey, ItemType, FK_FieldKey, FieldType, ValueBool, ValueText, ValueEnum, " +
                         "ValueDateOp, ValueDateQty, ValueDateUnit, ValueDateRef FROM actions WHERE " + PrimaryKey.WhereClause);
                nq.AddInputParameter("@NewTrigger", newKey);
                key.AddWhereParms(nq);
                // The key returned here identifies the copied action for the two map inserts that
                // follow.
                PrimaryKey newAction = nq.Run((PrimaryKey)null);

                nq.Reset("INSERT actions_usermap (FK_Actions, FK_Users) SELECT @NewAction, FK_Users FROM actions_usermap WHERE FK_Actions=@FK_Actions");
                nq.AddInputParameter("@NewAction", newAction);
                nq.AddInputParameter("@FK_Actions", key);
                nq.Run();

                nq.Reset("INSERT actions_divmap (FK_Actions, FK_Divisions) SELECT @NewAction, FK_Divisions FROM actions_divmap WHERE FK_Actions=@FK_Actions");
                nq.AddInputParameter("@NewAction", newAction);
                nq.AddInputParameter("@FK_Actions", key);
                nq.Run();
            }
            // nq is closed only after the loop, because every copy step reuses it through Reset.
            nq.Close();

            // The copy stays whether its window is saved or cancelled, so the list is reloaded
            // either way.
            DefineTrigger dlg = new DefineTrigger(mConnMgr, newKey);
            dlg.ShowDialog(this);
            LoadTriggers();
        }

        /// <summary>
        /// Edits the selected trigger in DefineTrigger; a cancelled dialog leaves the list as it
        /// is.
        /// </summary>
        protected void EditTrigger()
        {
            if (lv_Triggers.SelectedItems.Count == 0)
            {
                return;
            }

            PKListItem lvTrigger = (PKListItem)lv_Triggers.SelectedItems[0];

            DefineTrigger dlg = new DefineTrigger(mConnMgr, lvTrigger.Key);
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            LoadTriggers();
        }

        /// <summary>
        /// Deleting needs the eFirstUserPerm bit on the trigger, the bit TriggerACLs labels as
        /// delete permission. The confirmation box defaults to No.
        /// </summary>
        protected void DeleteTrigger()
        {
            if (lv_Triggers.SelectedItems.Count == 0)
            {
                return;
            }

            PKListItem lvTrigger = (PKListItem)lv_Triggers.SelectedItems[0];

            if (!AccessControl.Allow(lvTrigger.Key, PrimaryKey.EOwner.eEventTrigger, AccessControl.EACLPerms.eFirstUserPerm))
            {
                MessageBox.Show(this, ActionSysLocalization.s_NoPermDelTrigger, ActionSysLocalization.s_AccessControl);
                return;
            }

            if (MessageBox.Show(this, ActionSysLocalization.s_DelTriggerConf, ActionSysLocalization.s_DelTriggerTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            // The trigger row is deleted first. Its actions are then found through FK_Triggers,
            // and each one is removed with its division and user map rows by DeleteAction, which
            // reuses nq.
            string s = "DELETE FROM actions_triggers " +
                       "WHERE " + PrimaryKey.WhereClause;

            NonQuery nq = new NonQuery(mConnMgr, s);
            lvTrigger.Key.AddWhereParms(nq);
            nq.Run();

            //delete actions
            s = "SELECT PK_Index FROM actions WHERE FK_Triggers=@FK_Triggers";
            Query q = new Query(mConnMgr, s, "actions", false);
            q.AddInputParameter("@FK_Triggers", lvTrigger.Key);
            DataTable dtActions = q.Run();
            q.Close();

            foreach (DataRow dr in dtActions.Rows)
            {
                PrimaryKey key = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
                DeleteAction(nq, key);
            }

            nq.Close();

            LoadTriggers();
        }//DeleteTrigger

        /// <summary>
        /// Removes an action row, then its division and user map rows, using the caller's NonQuery;
        /// the caller keeps ownership and closes it.
        /// </summary>
        protected void DeleteAction(NonQuery q, PrimaryKey inKey)
        {
            string s = "DELETE FROM actions WHERE " + PrimaryKey.WhereClause;
            q.Reset(s);
            inKey.AddWhereParms(q);
            q.Run();

            s = "DELETE FROM actions_divmap WHERE FK_Actions=@FK_Actions";
            q.Reset(s);
            q.AddInputParameter("@FK_Actions", inKey);
            q.Run();

            s = "DELETE FROM actions_usermap WHERE FK_Actions=@FK_Actions";
            q.Reset(s);
            q.AddInputParameter("@FK_Actions", inKey);
            q.Run();
        }

        /// <summary>
        /// Writes the bool straight into Status after a confirmation that defaults to No.
        /// LoadTriggers later reads Status back as a byte cast to ETriggerStatus.
        /// </summary>
        protected void ActivateTrigger(bool inActivate)
        {
            if (lv_Triggers.SelectedItems.Count == 0)
            {
                return;
            }

            PKListItem lvTrigger = (PKListItem)lv_Triggers.SelectedItems[0];

            if (MessageBox.Show(this, ActionSysLocalization.s_ChangeTriggerConf, ActionSysLocalization.s_ChangeTriggerTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            string s = "UPDATE actions_triggers SET Status=@Status " +
                       "WHERE " + PrimaryKey.WhereClause;

            NonQuery nq = new NonQuery(mConnMgr, s);
            lvTrigger.Key.AddWhereParms(nq);
            nq.AddInputParameter("@Status", inActivate);
            nq.Run();
            nq.Close();

            LoadTriggers();
        }

        /// <summary>
        /// Opens the category ACL editor; only View on category ACLs is required.
        /// </summary>
        private void mi_CatACLs_Click(object sender, EventArgs e)
        {
            if (cb_EventTypes.SelectedItem == null)
            {
                return;
            }

            if (!AccessControl.CheckPerms(mConnMgr.UserKey, PrimaryKey.EOwner.eEventCategory, AccessControl.EACLPerms.eView))
            {
                MessageBox.Show(this, ActionSysLocalization.s_NoPermCatACLs, ActionSysLocalization.s_PermissionDenied);
                return;
            }

            PKListItem<ActionSys.ECategories> lvCat = (PKListItem<ActionSys.ECategories>)cb_EventTypes.SelectedItem;

            // A category with no ACL row gets one with only Category set; LoadCategories finds
            // category rows by Event and Owner being NULL. The key from the insert is kept on the
            // combo item for later opens.
            if (lvCat.Key == null)
            { //need to create record in db
                string sql = "INSERT actions_aclmap SET Category=@Category";
                NonQuery nq = new NonQuery(mConnMgr, sql);
                nq.AddInputParameter("@Category", (int)lvCat.Data);
                lvCat.Key = nq.Run(lvCat.Key);
                nq.Close();
            }

            List<AccessControl.ACLMap> map = AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask, "Event Category");
            HQ.ACL.EditACLs frm = new HQ.ACL.EditACLs(mConnMgr, lvCat.Key, PrimaryKey.EOwner.eEventCategory, map);
            frm.ShowDialog(this);
        }

        /// <summary>
        /// A new category rebuilds lv_Events, which clears any selected event, so the following
        /// LoadTriggers only empties the trigger list.
        /// </summary>
        private void cb_EventTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadEventTypes();
            LoadTriggers();
        }

        /// <summary>
        /// Fires on selection and on deselection alike; with nothing selected, LoadTriggers leaves
        /// the trigger list empty.
        /// </summary>
        private void lv_Events_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadTriggers();
        }

        /// <summary>
        /// Fills lv_Triggers for the selected event in Ordinal order. A row is skipped when it is
        /// inactive and Show Inactive is unchecked, or when the trigger ACL denies List. Each shown
        /// row gets a condition text from the condition map, a timer note, the criteria name and a
        /// comma-separated list of its action names.
        /// </summary>
        private void LoadTriggers()
        {
            lv_Triggers.Items.Clear();

            if (lv_Events.SelectedItems.Count == 0)
            {
                return;
            }

            PKListItem<EventMap> lvEvent = (PKListItem<EventMap>)lv_Events.SelectedItems[0];

            // Top-level conditions for this event, narrowed by the default owner key when one is
            // set; used to name each trigger's first condition.
            List<TriggerConditions.TCMap> lvcMap = TriggerConditions.GetConditions(mConnMgr, lvEvent.Data.Owner, lvEvent.Data.Event, lvEvent.Data.Category, mDefOwnerKey, mDefOwner);

            // HasTimer counts the timers for each trigger, and the timer join supplies
            // NextFireTime.
            string sql = "SELECT actions_triggers.*, criteria.Name AS CriteriaName, " +
                         "Ordinal, (SELECT COUNT(*) FROM actions_timers WHERE FK_Triggers=actions_triggers.PK_Index) AS HasTimer, " +
                         "actions_timers.NextFireTime " +
                         "FROM actions_triggers " +
                         "LEFT JOIN criteria ON actions_triggers.FK_Criteria=criteria.PK_Index " +
                         "LEFT JOIN actions_timers ON actions_timers.FK_Triggers=actions_triggers.PK_Index " +
                         "WHERE Category=@Category AND Event=@Event AND Owner=@Owner " +
                         "ORDER BY Ordinal";

            Query q = new Query(mConnMgr, sql, "actions", false);
            q.AddInputParameter("@Category", (int)lvEvent.Data.Category);
            q.AddInputParameter("@Event", lvEvent.Data.Event);
            q.AddInputParameter("@Owner", (int)lvEvent.Data.Owner);
            DataTable dt = q.Run();
            bool showInactive = b_ShowInactive.Checked;
            foreach (DataRow dr in dt.Rows)
            {
                // Status arrives as a byte column and is cast to ETriggerStatus for both the
                // filter and the status text.
                ActionSys.ETriggerStatus status = (ActionSys.ETriggerStatus)(byte)dr["Status"];
                if (!showInactive && status == ActionSys.ETriggerStatus.eInactive)
                {
                    continue;
                }

                // The ACL check uses the trigger row's own key, so a trigger hidden here cannot be
                // selected for edit, copy or delete.
                if (!AccessControl.Allow(new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown),
                                         PrimaryKey.EOwner.eEventTrigger,
                                         AccessControl.EACLPerms.eList))
                {
                    continue;
                }

                string name = dr["TriggerName"] as string;
                if (name == null)
                {
                    name = "";
                }
                string condition = "";
                string action = "";
                string sStatus = ActionSys.TriggerStatus(status);

                // A null owner column becomes eUnknown and a null key column becomes a null key,
                // which skips the lookups below.
                PrimaryKey.EOwner owner1 = dr.IsNull("Cond1Owner") ? PrimaryKey.EOwner.eUnknown : (PrimaryKey.EOwner)(int)dr["Cond1Owner"];
                PrimaryKey key1 = (dr.IsNull("Cond1Key") ? null : new PrimaryKey(dr, "Cond1Key", PrimaryKey.EOwner.eUnknown));

                PrimaryKey.EOwner owner2 = dr.IsNull("Cond2Owner") ? PrimaryKey.EOwner.eUnknown : (PrimaryKey.EOwner)(int)dr["Cond2Owner"];
                PrimaryKey key2 = (dr.IsNull("Cond2Key") ? null : new PrimaryKey(dr, "Cond2Key", PrimaryKey.EOwner.eUnknown));

                TriggerConditions.TCMap parent = null;
                TriggerConditions.TCMap child = null;

                // The first condition is looked up in the top-level map. The second is looked up
                // among the children that GetConditions returns for the first key, owner and
                // parent entry, and only when both keys are set.
                if (key1 != null)
                {
                    foreach (TriggerConditions.TCMap tcm in lvcMap)
                    {
                        if (tcm.Key == key1 && tcm.Owner == owner1)
                        {
                            parent = tcm;
                            break;
                        }
                    }

                    if (key2 != null)
                    {
                        List<TriggerConditions.TCMap> children = TriggerConditions.GetConditions(mConnMgr, lvEvent.Data.Owner, lvEvent.Data.Event, lvEvent.Data.Category, key1, owner1, parent);
                        foreach (TriggerConditions.TCMap tcm in children)
                        {
                            if (tcm.Key == key2 && tcm.Owner == owner2)
                            {
                                child = tcm;
                                break;
                            }
                        }
                    }
                }

                // Two matches give the child, then the parent in brackets, e.g. "Night Shift (Main
                // Site)". One match gives only the parent name, and no match leaves the text
                // empty.
                if (child != null)
                {
                    condition = string.Format("{0} ({1})", child.Name, parent.Name);
                }
                else if (parent != null)
                {
                    condition = parent.Name;
                }

                // HasTimer is a COUNT(*) and is read as long. A timer prefixes the text: parent
                // "Main Site" becomes the timer label, then ": Main Site", then two spaces and the
                // next fire date and time joined by " @ ".
                if ((long)dr["HasTimer"] > 0)
                {
                    if (condition.Length > 0)
                    {
                        condition = ActionSysLocalization.s_Timer + ": " + condition;
                    }
                    else
                    {
                        condition = ActionSysLocalization.s_Timer;
                    }
                    if (!dr.IsNull("NextFireTime"))
                    {
                        condition += string.Format("  {0} @ {1}", ((DateTime)dr["NextFireTime"]).ToShortDateString(), ((DateTime)dr["NextFireTime"]).ToShortTimeString());
                    }
                }

                // Triggers with no condition and no timer show the localized none text.
                if (condition.Length == 0)
                {
                    condition = ActionSysLocalization.s_None;
                }

                // The same Query object is reset for each trigger's action names, since the
                // trigger table has already been read; q is closed after the loop.
                sql = "SELECT Name FROM actions WHERE FK_Triggers=@FK_Triggers ORDER BY Name";
                q.Reset(sql);
                q.AddInputParameter("@FK_Triggers", dr["PK_Index"]);
                DataTable dtx = q.Run();
                bool first = true;

                // Names are joined with ", " in name order; for example, actions Alert and Email
                // give "Alert, Email". A trigger with no actions shows s_None.
                foreach (DataRow drx in dtx.Rows)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        action += ", ";
                    }

                    action += drx["Name"] as string;
                }

                if (action.Length == 0)
                {
                    action = ActionSysLocalization.s_None;
                }

                // Values follow the column order set in InitializeComponent: ordinal, name,
                // condition, criteria, actions, status.
                string[] lvItem = {((int)dr["Ordinal"]).ToString(),
                                 name,
                                 condition,
                                 dr.IsNull("CriteriaName") ? ActionSysLocalization.s_None : dr["CriteriaName"] as string,
                                 action,
                                 sStatus};
                PKListItem lvTrig = new PKListItem(dr, lvItem);

                // Only eActive triggers are drawn in black; every other status is drawn in grey.
                lvTrig.ForeColor = (status == ActionSys.ETriggerStatus.eActive) ? System.Drawing.Color.Black : System.Drawing.Color.Gray;

                lv_Triggers.Items.Add(lvTrig);
            }
            q.Close();
        }//LoadTriggers

        /// <summary>
        /// CheckOnClick flips Checked before Click is raised, so LoadTriggers reads the new state.
        /// </summary>
        private void b_ShowInactive_Click(object sender, EventArgs e)
        {
            LoadTriggers();
        }

        /// <summary>
        /// components owns the three context menus, which are created with it, so Dispose releases
        /// them.
        /// </summary>
        private IContainer components;
        private ToolStripContainer toolStripContainer1;
        private ListView lv_Events;
        private ColumnHeader ch_events;
        private ContextMenuStrip cm_Events;
        private ToolStripMenuItem mi_EventACLs;
        private ListView lv_Triggers;
        private ColumnHeader ch_Condition;
        private ColumnHeader ch_Action;
        private ColumnHeader ch_Criteria;
        private ContextMenuStrip cm_Triggers;
        private ToolStripMenuItem mi_TriggerACLs;
        private ToolStripMenuItem mi_DeleteTrigger;
        private ToolStripMenuItem mi_NewTrigger;
        private ToolStripMenuItem mi_EditTrigger;
        private ToolStrip toolStrip1;
        private ToolStripButton b_NewTrigger;
        private ToolStripButton b_EditTrigger;
        private ToolStripButton b_DeleteTrigger;
        private ToolStripButton b_DupTrigger;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem mi_DupTrigger;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem mi_DeactivateTrigger;
        private ToolStripMenuItem mi_ActivateTrigger;
        private ComboBox cb_EventTypes;
        private ContextMenuStrip cm_Cats;
        private ToolStripMenuItem mi_CatACLs;
        private ColumnHeader ch_Status;
        private ColumnHeader ch_Ordinal;
        private ColumnHeader ch_TriggerName;
        private ToolStripButton b_ShowInactive;

        /// <summary>
        /// Disposes the designer container first, then the form and its controls through the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls, loading their text and layout from the form's
        /// resources and wiring their events. LoadCategories replaces the combo box strings added
        /// here, and the owner-filtered constructor resets the Maximized window state to Normal.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ManageActions));
            this.toolStripContainer1 = new ToolStripContainer();
            this.cb_EventTypes = new ComboBox();
            this.cm_Cats = new ContextMenuStrip(this.components);
            this.mi_CatACLs = new ToolStripMenuItem();
            this.lv_Triggers = new ListView();
            this.ch_Ordinal = new ColumnHeader();
            this.ch_TriggerName = new ColumnHeader();
            this.ch_Condition = new ColumnHeader();
            this.ch_Criteria = new ColumnHeader();
            this.ch_Action = new ColumnHeader();
            this.ch_Status = new ColumnHeader();
            this.cm_Triggers = new ContextMenuStrip(this.components);
            this.mi_TriggerACLs = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.mi_NewTrigger = new ToolStripMenuItem();
            this.mi_DupTrigger = new ToolStripMenuItem();
            this.mi_EditTrigger = new ToolStripMenuItem();
            this.mi_DeleteTrigger = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.mi_DeactivateTrigger = new ToolStripMenuItem();
            this.mi_ActivateTrigger = new ToolStripMenuItem();
            this.lv_Events = new ListView();
            this.ch_events = new ColumnHeader();
            this.cm_Events = new ContextMenuStrip(this.components);
            this.mi_EventACLs = new ToolStripMenuItem();
            this.toolStrip1 = new ToolStrip();
            this.b_NewTrigger = new ToolStripButton();
            this.b_DupTrigger = new ToolStripButton();
            this.b_EditTrigger = new ToolStripButton();
            this.b_DeleteTrigger = new ToolStripButton();
            this.b_ShowInactive = new ToolStripButton();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.cm_Cats.SuspendLayout();
            this.cm_Triggers.SuspendLayout();
            this.cm_Events.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add(this.cb_EventTypes);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Triggers);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Events);
            resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // cb_EventTypes
            // 
            resources.ApplyResources(this.cb_EventTypes, "cb_EventTypes");
            this.cb_EventTypes.BackColor = System.Drawing.SystemColors.Info;
            this.cb_EventTypes.ContextMenuStrip = this.cm_Cats;
            this.cb_EventTypes.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cb_EventTypes.FormattingEnabled = true;
            this.cb_EventTypes.Items.AddRange(new object[] {
                resources.GetString("cb_EventTypes.Items"),
                resources.GetString("cb_EventTypes.Items1"),
                resources.GetString("cb_EventTypes.Items2"),
                resources.GetString("cb_EventTypes.Items3"),
                resources.GetString("cb_EventTypes.Items4"),
                resources.GetString("cb_EventTypes.Items5"),
                resources.GetString("cb_EventTypes.Items6"),
                resources.GetString("cb_EventTypes.Items7"),
                resources.GetString("cb_EventTypes.Items8")});
            this.cb_EventTypes.Name = "cb_EventTypes";
            this.cb_EventTypes.SelectedIndexChanged += new EventHandler(this.cb_EventTypes_SelectedIndexChanged);
            // 
            // cm_Cats
            // 
            resources.ApplyResources(this.cm_Cats, "cm_Cats");
            this.cm_Cats.Items.AddRange(new ToolStripItem[] {
                this.mi_CatACLs});
            this.cm_Cats.Name = "cm_Cats";
            // 
            // mi_CatACLs
            // 
            resources.ApplyResources(this.mi_CatACLs, "mi_CatACLs");
            this.mi_CatACLs.Name = "mi_CatACLs";
            this.mi_CatACLs.Click += new EventHandler(this.mi_CatACLs_Click);
            // 
            // lv_Triggers
            // 
            resources.ApplyResources(this.lv_Triggers, "lv_Triggers");
            this.lv_Triggers.Columns.AddRange(new ColumnHeader[] {
                this.ch_Ordinal,
                this.ch_TriggerName,
                this.ch_Condition,
                this.ch_Criteria,
                this.ch_Action,
                this.ch_Status});
            this.lv_Triggers.ContextMenuStrip = this.cm_Triggers;
            this.lv_Triggers.FullRowSelect = true;
            this.lv_Triggers.GridLines = true;
            this.lv_Triggers.Name = "lv_Triggers";
            this.lv_Triggers.UseCompatibleStateImageBehavior = false;
            this.lv_Triggers.View = View.Details;
            this.lv_Triggers.DoubleClick += new EventHandler(this.lv_Triggers_DoubleClick);
            // 
            // column headers
            // 
            resources.ApplyResources(this.ch_Ordinal, "ch_Ordinal");
            resources.ApplyResources(this.ch_TriggerName, "ch_TriggerName");
            resources.ApplyResources(this.ch_Condition, "ch_Condition");
            resources.ApplyResources(this.ch_Criteria, "ch_Criteria");
            resources.ApplyResources(this.ch_Action, "ch_Action");
            resources.ApplyResources(this.ch_Status, "ch_Status");
            // 
            // cm_Triggers
            // 
            resources.ApplyResources(this.cm_Triggers, "cm_Triggers");
            this.cm_Triggers.Items.AddRange(new ToolStripItem[] {
                this.mi_TriggerACLs,
                this.toolStripMenuItem1,
                this.mi_NewTrigger,
                this.mi_DupTrigger,
                this.mi_EditTrigger,
                this.mi_DeleteTrigger,
                this.toolStripMenuItem2,
                this.mi_DeactivateTrigger,
                this.mi_ActivateTrigger});
            this.cm_Triggers.Name = "cm_Actions";
            // 
            // mi_TriggerACLs
            // 
            resources.ApplyResources(this.mi_TriggerACLs, "mi_TriggerACLs");
            this.mi_TriggerACLs.Name = "mi_TriggerACLs";
            this.mi_TriggerACLs.Click += new EventHandler(this.mi_TriggerACLs_Click);
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // mi_NewTrigger
            // 
            resources.ApplyResources(this.mi_NewTrigger, "mi_NewTrigger");
            this.mi_NewTrigger.Name = "mi_NewTrigger";
            this.mi_NewTrigger.Click += new EventHandler(this.mi_NewTrigger_Click);
            // 
            // mi_DupTrigger
            // 
            resources.ApplyResources(this.mi_DupTrigger, "mi_DupTrigger");
            this.mi_DupTrigger.Name = "mi_DupTrigger";
            this.mi_DupTrigger.Click += new EventHandler(this.mi_DupTrigger_Click);
            // 
            // mi_EditTrigger
            // 
            resources.ApplyResources(this.mi_EditTrigger, "mi_EditTrigger");
            this.mi_EditTrigger.Name = "mi_EditTrigger";
            this.mi_EditTrigger.Click += new EventHandler(this.mi_EditTrigger_Click);
            // 
            // mi_DeleteTrigger
            // 
            resources.ApplyResources(this.mi_DeleteTrigger, "mi_DeleteTrigger");
            this.mi_DeleteTrigger.Name = "mi_DeleteTrigger";
            this.mi_DeleteTrigger.Click += new EventHandler(this.mi_DeleteTrigger_Click);
            // 
            // toolStripMenuItem2
            // 
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            // 
            // mi_DeactivateTrigger
            // 
            resources.ApplyResources(this.mi_DeactivateTrigger, "mi_DeactivateTrigger");
            this.mi_DeactivateTrigger.Name = "mi_DeactivateTrigger";
            this.mi_DeactivateTrigger.Click += new EventHandler(this.mi_DeactivateTrigger_Click);
            // 
            // mi_ActivateTrigger
            // 
            resources.ApplyResources(this.mi_ActivateTrigger, "mi_ActivateTrigger");
            this.mi_ActivateTrigger.Name = "mi_ActivateTrigger";
            this.mi_ActivateTrigger.Click += new EventHandler(this.mi_ActivateTrigger_Click);
            // 
            // lv_Events
            // 
            resources.ApplyResources(this.lv_Events, "lv_Events");
            this.lv_Events.Columns.AddRange(new ColumnHeader[] {
                this.ch_events});
            this.lv_Events.ContextMenuStrip = this.cm_Events;
            this.lv_Events.FullRowSelect = true;
            this.lv_Events.Name = "lv_Events";
            this.lv_Events.UseCompatibleStateImageBehavior = false;
            this.lv_Events.View = View.Details;
            this.lv_Events.SelectedIndexChanged += new EventHandler(this.lv_Events_SelectedIndexChanged);
            // 
            // ch_events
            // 
            resources.ApplyResources(this.ch_events, "ch_events");
            // 
            // cm_Events
            // 
            resources.ApplyResources(this.cm_Events, "cm_Events");
            this.cm_Events.Items.AddRange(new ToolStripItem[] {
                this.mi_EventACLs});
            this.cm_Events.Name = "cm_Events";
            // 
            // mi_EventACLs
            // 
            resources.ApplyResources(this.mi_EventACLs, "mi_EventACLs");
            this.mi_EventACLs.Name = "mi_EventACLs";
            this.mi_EventACLs.Click += new EventHandler(this.mi_EventACLs_Click);
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.b_NewTrigger,
                this.b_DupTrigger,
                this.b_EditTrigger,
                this.b_DeleteTrigger,
                this.b_ShowInactive});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // b_NewTrigger
            // 
            resources.ApplyResources(this.b_NewTrigger, "b_NewTrigger");
            this.b_NewTrigger.Name = "b_NewTrigger";
            this.b_NewTrigger.Click += new EventHandler(this.b_NewTrigger_Click);
            // 
            // b_DupTrigger
            // 
            resources.ApplyResources(this.b_DupTrigger, "b_DupTrigger");
            this.b_DupTrigger.Name = "b_DupTrigger";
            this.b_DupTrigger.Click += new EventHandler(this.b_DupTrigger_Click);
            // 
            // b_EditTrigger
            // 
            resources.ApplyResources(this.b_EditTrigger, "b_EditTrigger");
            this.b_EditTrigger.Name = "b_EditTrigger";
            this.b_EditTrigger.Click += new EventHandler(this.b_EditTrigger_Click);
            // 
            // b_DeleteTrigger
            // 
            resources.ApplyResources(this.b_DeleteTrigger, "b_DeleteTrigger");
            this.b_DeleteTrigger.Name = "b_DeleteTrigger";
            this.b_DeleteTrigger.Click += new EventHandler(this.b_DeleteTrigger_Click);
            // 
            // b_ShowInactive
            // 
            resources.ApplyResources(this.b_ShowInactive, "b_ShowInactive");
            this.b_ShowInactive.CheckOnClick = true;
            this.b_ShowInactive.Name = "b_ShowInactive";
            this.b_ShowInactive.Click += new EventHandler(this.b_ShowInactive_Click);
            // 
            // ManageActions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "ManageActions";
            this.WindowState = FormWindowState.Maximized;
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.cm_Cats.ResumeLayout(false);
            this.cm_Triggers.ResumeLayout(false);
            this.cm_Events.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
