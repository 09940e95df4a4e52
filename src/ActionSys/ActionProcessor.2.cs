/*
 * Handles two kinds of scheduled events: door events and invoice events. A door raw-code event
 * parses a base-site-card string and looks up the matching credential and employee. It then checks
 * the access type, shift times and employment status, and on success saves an unlock request and
 * calls Wake. An unlock activation sends the command to the door controller and, if the event
 * carries a delay parm, saves a lock request for that many seconds later. Invoice events go
 * through ProcessInvoiceEvent by event code. The batch path is guarded by the static
 * sLockInvoicePrep flag, which ProceedWithInvoiceProcessing sets and InvoiceProcessingComplete
 * clears.
 */
using System;
using System.Data;
using System.Diagnostics;
using HQ.App;
using HQ.EntryControl;
using HQ.Accounting;
using System.Net.Sockets;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Net.NetworkInformation;
using System.Drawing.Printing;
using NodaTime;
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using Microsoft.CognitiveServices.Speech.Transcription;
using Syncfusion.PdfViewer.Base;
using System.Linq.Expressions;

namespace HQ.ActionSys
{
	public partial class ActionProcessor : IDisposable
	{
        #region Door Stuff
        /// <summary>
        /// Sends a LOCK or UNLOCK command to the controller of the door named by e.OwnerKey and
        /// records the outcome. On failure it saves an eEntryFailure event and stops, so no relock
        /// is scheduled. After a successful unlock, parm 0 (if present) is the relock delay in
        /// seconds that ProcessDoorRawCodeEvent stored on the unlock request.
        /// </summary>
        private void ProcessDoorActivationEvent(IUserInterface ui, Event e, Logger logger, bool inLockDoor)
        {
            // load door information
            string sql = "SELECT DoorCode, DoorControllerAddress, DoorControllerPort FROM actions_doors WHERE " + PrimaryKey.WhereClause;
            // The door is found by the event's owner key, which is bound to the query's key
            // parameters by AddWhereParms.
            HQ.Query q = new Query(mConnMgr, sql, "actions_doors", false);
            e.OwnerKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();

            // Zero or several matching doors end processing silently, with no log entry or failure
            // event.
            if (dt.Rows.Count != 1)
                return;
            DataRow dr = dt.Rows[0];
            string doorCode = dt.Rows[0]["DoorCode"] as string;

            // execute door command
            string cmd = inLockDoor ? "LOCK" : "UNLOCK";
            // Address, port and door code all come from the door row, and e.ForeignKey is passed
            // through as the employee key tied to the attempt.
            if (SendDoorCommand(dr["DoorControllerAddress"] as string, dr["DoorControllerPort"] as string, cmd, doorCode, e.ForeignKey, logger))
            {
                logger.Log(inLockDoor ? "Door locked: " + doorCode : "Door Unlocked: " + doorCode);

                // The usage log entry is recorded against the event's foreign key, which is the
                // employee set on the unlock request.
                UsageLog.RecordEmployeeAction(mConnMgr, inLockDoor ? UsageLog.EAction.eDoorLocked : UsageLog.EAction.eDoorUnlocked, e.ForeignKey, null);
            }
            else
            {
                // The failure is written twice: once to the employee usage log and once as an
                // eEntryFailure door event, both carrying the same message.
                String msg = "ProcessDoorActivationEvent: " + cmd + " failed for " + doorCode;
                UsageLog.RecordEmployeeAction(mConnMgr, UsageLog.EAction.eDoorFailure, e.ForeignKey, msg);

                // failed to execute command
                Event de = new Event(EntryControlPoint.EDoorEvents.eEntryFailure, e.OwnerKey);
                de.Comments = msg;
                de.SetForeignKey(e.ForeignKey, e.ForeignOwner);
                de.Save(mConnMgr);
                // Returning here skips the relock block below, so a failed unlock never schedules
                // a lock request.
                return;
            }

            // if lockout request...
            if (!inLockDoor)
            {
                // A null parm means no delay was stored, which happens when the door's RelockDelay
                // was zero or null, so the door is left unlocked.
                string delayStr = e.GetParm(mConnMgr, 0);
                if (delayStr != null)
                {
                    // Int32.Parse throws if the parm is not a whole number. For example, "5" gives
                    // a lock request whose FireTime is five seconds from now.
                    int delay = System.Int32.Parse(delayStr);
                    Event le = new Event(EntryControlPoint.EDoorEvents.eLockRequest, e.OwnerKey);
                    le.FireTime = System.DateTime.Now.AddSeconds(delay);
                    // The new lock request keeps the same employee foreign key, so its LOCK result
                    // is logged against the same person.
                    le.SetForeignKey(e.ForeignKey, e.ForeignOwner);
                    le.Save(mConnMgr);
                }
            }
            return;
        }

        /// <summary>
        /// Validates a raw entry code read at a door and decides whether to grant entry. Every
        /// rejection saves an eEntryFailure event for the door and returns. A grant saves an
        /// eUnlockRequest event, which later reaches ProcessDoorActivationEvent, and calls Wake.
        /// </summary>
        private void ProcessDoorRawCodeEvent(IUserInterface ui, Event e, Logger logger)
        {
            // parse raw code
            char[] chars = { '-' };
            string cc = e.Comments;
            // The code must have exactly three dash-separated parts in base-site-card order. For
            // example, "10-20-345" gives base "10", site "20" and card "345", while "20-345" fails
            // the check below.
            string[] parts = cc.Split(chars);

            if (parts.Length != 3)
            {
                String msg = "Invalid raw code format: " + cc;
                Event le = new Event(EntryControlPoint.EDoorEvents.eEntryFailure, e.OwnerKey);
                le.Comments = msg;
                le.SetForeignKey(e.ForeignKey, e.ForeignOwner);
                le.Save(mConnMgr);
                logger.Error(msg);
                return;
            }

            // Load door data
            string sql = "SELECT Descr, RelockDelay, SiteCode, BaseCode FROM actions_doors WHERE " + PrimaryKey.WhereClause;
            HQ.Query q = new Query(mConnMgr, sql, "actions_doors", false);
            e.OwnerKey.AddWhereParms(q);
            DataTable doorTable = q.Run();
            q.Close();
            // The door row supplies the name used in messages, the relock delay, and the site and
            // base codes used for code-wide access rules.
            if (doorTable.Rows.Count != 1)
            {
                String msg = "ProcessDoorRawCodeEvent - no door found";
                Event le = new Event(EntryControlPoint.EDoorEvents.eEntryFailure, e.OwnerKey);
                le.Comments = msg;
                le.SetForeignKey(e.ForeignKey, e.ForeignOwner);
                le.Save(mConnMgr);
                logger.Error(msg);
                return;
            }

            // Get door data
            string doorName = doorTable.Rows[0]["Descr"] as string;
            PrimaryKey doorKey = e.OwnerKey;
            // A null RelockDelay counts as 0, which means no delay parm is added to the unlock
            // request.
            int relockDelay = doorTable.Rows[0].IsNull("RelockDelay") ? 0 : (int)doorTable.Rows[0]["RelockDelay"];

            // Find user pool
            sql =
                "SELECT credentials.OwnerKey, AccessType, Status, Classification, FirstName, LastName, EmployeeID, serialnumbers.Disposed, credentials.Active " +
                "FROM actions_doorusers " +
                "INNER JOIN credentials ON actions_doorusers.FK_Credentials=credentials.PK_Index " +
                "INNER JOIN employees ON credentials.OwnerKey=employees.PK_Index " +
                "LEFT JOIN serialnumbers ON credentials.FK_SerialNumbers=serialnumbers.PK_Index " +
                "WHERE " + 
                "CardCode=@CardCode " +
                "AND CardSiteCode=@SiteCode " +
                "AND CardBaseCode=@BaseCode " +
                "  AND credentials.Owner=@Owner " +
                "  AND (FK_ActionDoors=@DoorKey" +
                "   OR (FK_ActionDoors IS NULL AND SiteCodeAccess=@SiteCodeAccess AND BaseCodeAccess=@BaseCodeAccess)" +
                "   OR (FK_ActionDoors IS NULL AND SiteCodeAccess IS NULL AND BaseCodeAccess=@BaseCodeAccess))" +
                " ORDER BY FK_ActionDoors, SiteCodeAccess, BaseCodeAccess";
            q = new Query(mConnMgr, sql, "actions_doorusers", false);
            // parts[2] is the card code, parts[0] the base code and parts[1] the site code,
            // matching the split order above.
            q.AddInputParameter("@CardCode", parts[2]);
            q.AddInputParameter("@DoorKey", doorKey);
            q.AddInputParameter("@BaseCode", parts[0]);
            q.AddInputParameter("@SiteCode", parts[1]);
            q.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);
            q.AddInputParameter("@BaseCodeAccess", doorTable.Rows[0]["BaseCode"]);
            q.AddInputParameter("@SiteCodeAccess", doorTable.Rows[0]["SiteCode"]);
            // doorTable is reused for the credential result, but the door name and delay were
            // already copied into locals.
            doorTable = q.Run();
            q.Close();

            // No matching credential means there is no employee to blame, so the failure is logged
            // against the incoming event's foreign key instead.
            if (doorTable.Rows.Count == 0)
            {
                // invalid credentials entered
                string msg = String.Format("Invalid entry attempt for {0}", cc);
                UsageLog.RecordEmployeeAction(mConnMgr, UsageLog.EAction.eDoorFailure, e.ForeignKey, msg);

                Event le = new Event(EntryControlPoint.EDoorEvents.eEntryFailure, e.OwnerKey);
                le.Comments = msg;
                le.SetForeignKey(e.ForeignKey, e.ForeignOwner);
                le.Save(mConnMgr);
                return;
            }

            // Status and Classification are unboxed as long before the enum cast, so the columns
            // must come back as 64-bit integers or the cast throws.
            Employee.EStatus empStatus = (Employee.EStatus)(long)doorTable.Rows[0]["Status"];
            Employee.EClassification empClass = (Employee.EClassification)(long)doorTable.Rows[0]["Classification"];
            PrimaryKey empKey = new PrimaryKey(doorTable.Rows[0], "OwnerKey");
            String empName = $"{doorTable.Rows[0]["FirstName"]} {doorTable.Rows[0]["LastName"]}";
            String empID = doorTable.Rows[0]["EmployeeID"] as string;

            // A missing Active value counts as false, so such a credential is rejected as
            // inactive. In the message template, {3} is the reason and {4} is the raw code, giving
            // for example "... using 10-20-345: inactive credential".
            if (!Query.ExtractBool(doorTable.Rows[0], "Active", false))
            {
                // invalid credentials entered
                string msg = "Invalid entry attempt for {0} by {1} ({2}) using {4}: {3}";
                msg = string.Format(msg, doorName, empName, empID, "inactive credential", e.Comments);
                UsageLog.RecordEmployeeAction(mConnMgr, UsageLog.EAction.eDoorFailure, empKey, msg);

                Event le = new Event(EntryControlPoint.EDoorEvents.eEntryFailure, e.OwnerKey);
                le.Comments = msg;
                le.SetForeignKey(empKey, PrimaryKey.EOwner.eEmployee);
                le.Save(mConnMgr);
                return;
            }

            // A credential with no serial-number row has a null Disposed value (left join), which
            // counts as not disposed.
            if (Query.ExtractBool(doorTable.Rows[0], "Disposed", false))
            {
                // invalid credentials entered
                string msg = "Invalid entry attempt for {0} by {1} ({2}) using {4}: {3}";
                msg = string.Format(msg, doorName, empName, empID, "disposed credential", e.Comments);
                UsageLog.RecordEmployeeAction(mConnMgr, UsageLog.EAction.eDoorFailure, empKey, msg);

                Event le = new Event(EntryControlPoint.EDoorEvents.eEntryFailure, e.OwnerKey);
                le.Comments = msg;
                le.SetForeignKey(empKey, PrimaryKey.EOwner.eEmployee);
                le.Save(mConnMgr);
                return;
            }

            // hasAccess starts false, so any path that does not set it denies entry. restriction
            // holds the reason reported in the failure message.
            bool hasAccess = false;
            string restriction = "Unknown restriction";

            // Check Action_DoorAuthorization
            EntryControlPoint.EDoorAccessType access = (EntryControlPoint.EDoorAccessType)(int)doorTable.Rows[0]["AccessType"];
            // The cast to int assumes AccessType is stored as a 32-bit integer.
            switch (access)
            {
                case EntryControlPoint.EDoorAccessType.eNoAccess:
                    hasAccess = false;
                    restriction = "Access Type = No Access";
                    break;
                case EntryControlPoint.EDoorAccessType.eFullAccess:
                    hasAccess = true;
                    restriction = "Full Access";
                    break;
                case EntryControlPoint.EDoorAccessType.eOnDutyOnly:
                // Both on-duty types look at today's shifts. eOnDutyOnly adds a 15-minute grace
                // period on each side, while eOnDutyStrict uses the exact shift times.
                case EntryControlPoint.EDoorAccessType.eOnDutyStrict:
                    // Check employee actual shift
                    if (empKey == null)
                    {
                        logger.Error("No employee specified when checking on-duty restrictions for door access");
                        break;
                    }

                    // A shift matches if it is scheduled to start or end today, so an overnight
                    // shift that began yesterday and ends today is still checked.
                    sql = "SELECT * FROM sch_actualshifts WHERE FK_Employees=@FK_Employees AND (DATE(ScheduledStart)=@Today OR DATE(ScheduledEnd)=@Today)";
                    q = new Query(mConnMgr, sql, "sch_actualshifts", false);
                    q.AddInputParameter("@Today", System.DateTime.Today);
                    q.AddInputParameter("@FK_Employees", empKey);
                    DataTable srDb = q.Run();
                    q.Close();

                    // The reason is set before the loop, so a found shift that does not cover the
                    // current time is reported as "On duty access only".
                    if (srDb.Rows.Count == 0)
                        restriction = "On duty access only - no shifts found";
                    else
                        restriction = "On duty access only";
                    foreach (DataRow r2 in srDb.Rows)
                    {
                        // Recorded actual times replace scheduled ones. For example, with a
                        // scheduled 09:00-17:00 shift and an actual start of 08:50, eOnDutyOnly
                        // allows 08:35 to 17:15.
                        System.DateTime start = r2.IsNull("ActualStart") ? (System.DateTime)r2["ScheduledStart"] : (System.DateTime)r2["ActualStart"];
                        System.DateTime end = r2.IsNull("ActualEnd") ? (System.DateTime)r2["ScheduledEnd"] : (System.DateTime)r2["ActualEnd"];
                        // allow 15 minutes before and after shift duration for normal access
                        if (access != EntryControlPoint.EDoorAccessType.eOnDutyStrict)
                        {
                            start = start.AddMinutes(-15);
                            end = end.AddMinutes(15);
                        }
                        // Any single shift covering the current time is enough, and later shifts
                        // cannot turn access back off.
                        if (start <= System.DateTime.Now && end >= System.DateTime.Now)
                            hasAccess = true;
                    }
                    break;
                default:
                    hasAccess = false;
                    restriction = "Unknown access type " + access.ToString();
                    break;
            }

            // if has access and employee/contractor get employement status
            if (hasAccess)
            {
                // Employment status is checked only after the access type allowed entry. Full
                // access admits eActive or eHolding, and the on-duty types admit only eActive.
                if (empClass == Employee.EClassification.eEmployee || empClass == Employee.EClassification.eContractor)
                {
                    if (access == EntryControlPoint.EDoorAccessType.eFullAccess)
                        hasAccess = ((empStatus == Employee.EStatus.eActive) || (empStatus == Employee.EStatus.eHolding));
                    else
                        hasAccess = (empStatus == Employee.EStatus.eActive);

                    if (!hasAccess)
                        restriction = "Not an active employee";
                }
                else
                {
                    // Other classifications are always refused, whatever the access type allowed.
                    hasAccess = false;
                    restriction = "Not an employee or contractor";
                }
            }

            // Failed to find a matching row
            if (!hasAccess)
            {
                // All refusals from the switch and the status check share this message and
                // eEntryFailure event, with the saved restriction as the reason.
                string msg = "Invalid entry attempt for {0} by {1} ({2}) using {4}: {3}";
                msg = string.Format(msg, doorName, empName, empID, restriction, e.Comments);
                UsageLog.RecordEmployeeAction(mConnMgr, UsageLog.EAction.eDoorFailure, empKey, msg);

                Event le = new Event(EntryControlPoint.EDoorEvents.eEntryFailure, e.OwnerKey);
                le.Comments = msg;
                le.SetForeignKey(empKey, PrimaryKey.EOwner.eEmployee);
                le.Save(mConnMgr);

                if (empKey != null)
                {
                    logger.Debug(msg + "   EmpKey: " + empKey.Index);
                }
                return;
            }

            // Log access 
            if (empStatus == Employee.EStatus.eHolding)
            {
                // A holding employee reaches this point only through full access. The entry is
                // still granted, but it is recorded with the failure action and an eEntryFailure
                // event carrying an on-leave message.
                string msg = "On Leave entry granted for {0} by {1} ({2}) using {4}: {3}";
                msg = string.Format(msg, doorName, empName, empID, restriction, e.Comments);
                UsageLog.RecordEmployeeAction(mConnMgr, UsageLog.EAction.eDoorFailure, empKey, msg);

                Event le = new Event(EntryControlPoint.EDoorEvents.eEntryFailure, e.OwnerKey);
                le.Comments = msg;
                le.SetForeignKey(empKey, PrimaryKey.EOwner.eEmployee);
                le.Save(mConnMgr);
            }

            // Schedule unlock door event
            Event ue = new Event(EntryControlPoint.EDoorEvents.eUnlockRequest, doorKey);
            ue.SetForeignKey(empKey, PrimaryKey.EOwner.eEmployee);
            if (relockDelay > 0)
                ue.AddParm(0, relockDelay.ToString());
            ue.Save(mConnMgr);
            // Wake is called right after the save, presumably so the newly saved unlock request is
            // handled without waiting for the next cycle.
            Wake();
        }

        /// <summary>
        /// Builds the trigger result row for a door event, or returns null to skip it. It returns
        /// null when the door is not found, when the trigger's criteria fail for the employee, or
        /// when TriggerConditions rejects the event.
        /// </summary>
        private TriggerResult ProcessDoorEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            string evtName = EntryControlPoint.EventMessage((EntryControlPoint.EDoorEvents)(int)e.EventCode);
            logger.Debug("Processing Door Event: " + evtName);
            ui.ShowMessage("Processing Door Event: " + evtName);

            // Get door                
            string sql = "SELECT Descr, DoorCode, FK_Divisions FROM actions_doors WHERE actions_doors." + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, sql, "actions_doors", false);
            e.OwnerKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();
            if (dt.Rows.Count != 1)
            {
                logger.Error("Could not process door event " + e.OwnerKey.Index + ": count=" + dt.Rows.Count);
                ui.ShowMessage("Error Processing event");
                return null;
            }
            DataRow d = dt.Rows[0];

            string empCode = "";
            string empName = "No employee specified";
            // Employee details are looked up only when the foreign key is an employee. Otherwise
            // the row shows an empty ID and "No employee specified".
            if (e.ForeignOwner == PrimaryKey.EOwner.eEmployee && e.ForeignKey != null)
            {
                sql = "SELECT EmployeeID, FirstName, LastName FROM employees WHERE " + PrimaryKey.WhereClause;
                q = new Query(mConnMgr, sql, "employees", false);
                e.ForeignKey.AddWhereParms(q);
                DataTable t = q.Run();
                q.Close();
                if (t.Rows.Count == 1)
                {
                    DataRow em = t.Rows[0];

                    empCode = em["EmployeeID"] as string;
                    // Names are shown as "Last, First" here, unlike the "First Last" form used in
                    // the raw-code messages.
                    empName = string.Format("{0}, {1}", em["LastName"], em["FirstName"]);
                }
                else
                {
                    empName = "Unknown employee record : " + e.ForeignKey.Index;
                }
            }

            // Criteria are evaluated only when the trigger has a criteria key and the event names
            // an employee. Events without an employee skip this check and go straight to the
            // conditions test.
            if (trigger.CriteriaKey != null && e.ForeignOwner == PrimaryKey.EOwner.eEmployee && e.ForeignKey != null)
            {
                ui.ShowMessage("Checking Criteria");
                HQ.CriteriaSys.EvalLog evalLog = new HQ.CriteriaSys.EvalLog(HQ.CriteriaSys.EvalLog.ELogType.eDebug);
                HQ.CriteriaSys.Criteria temp = new HQ.CriteriaSys.Criteria(mConnMgr, trigger.CriteriaKey);
                bool okay = temp.Evaluate(mConnMgr, e.ForeignKey, evalLog);
                ui.ClearMessage();

                if (!okay)
                {
                    logger.Debug("Criteria Failed: " + evalLog.Data);
                    return null;
                }
            }

            // if conditions are not met, skip over processing
            if (! TriggerConditions.MeetsConditions(mConnMgr, (EntryControlPoint.EDoorEvents)e.EventCode, e.OwnerKey, trigger.Cond1Key, trigger.Cond1Owner, trigger.Cond2Key, trigger.Cond2Owner, e.ForeignKey, e.ForeignOwner))
            {
                ui.ClearMessage();
                logger.Debug("Conditions test failed");
                return null;
            }
            
            string[] col = { "Description", "Door Code", "Employee ID", "Employee", "Comments" };	

            string[] rowColumns = null;

            String evtDetails = null;

            // rowColumns, evtDetails, division and divisions are never assigned in this method. As
            // a result, the division always comes from the door's FK_Divisions and the default
            // field list is always used.
            PrimaryKey division = null;
            PrimaryKey[] divisions = null;

            TriggerResult res = new TriggerResult();
            res.EventName = evtName;
            res.EventDetails = evtDetails;
            res.Division = (division == null) ? new PrimaryKey(d, "FK_Divisions") : division;
            res.Divisions = divisions;
            res.Row = new TriggerResultRow();
            res.Row.Key = e.OwnerKey;
            res.Row.KeyOwner = e.Owner;
            res.Columns = col;
            if (rowColumns == null)
                res.Row.Fields = new string[] { d["Descr"] as string, d["DoorCode"] as string, empCode, empName, e.Comments, ""};
            else
                res.Row.Fields = rowColumns;
            res.Row.ActionsField = res.Row.Fields.Length - 1;
            ui.ClearMessage();
            logger.Debug("Completed processing event");
            return res;
        }
        #endregion

        #region Invoice Ready
        /// <summary>
        /// Always returns true, so invoice events are never filtered out at this stage.
        /// </summary>
        private bool PreProcessInvoiceEvent(IUserInterface ui, Event e, Logger logger)
        {
            return true;
        }

        /// <summary>
        /// Sends an invoice event to a handler by its code. A single result is wrapped in a
        /// one-element array. The batch path returns its array unchanged, and null is returned when
        /// neither produces anything.
        /// </summary>
        private TriggerResult[] ProcessInvoiceEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            TriggerResult res = null;
            TriggerResult[] results = null;
            EInvoiceEvents evt = (EInvoiceEvents)e.EventCode;
            switch (evt)
            {
                case EInvoiceEvents.eInvoiceReady:
                    res = ProcessInvoiceReady(ui, e, logger);
                    break;
                case EInvoiceEvents.eProcessDelayedInvoices:
                    results = CheckForReadyInvoices(e, ui, logger);
                    break;
                default:
                    res = ProcessInvoiceEvent_Default(ui, e, trigger, logger);
                    break;
            }

            if (res != null)
                results = new TriggerResult[] { res };
            return results;
		}

		/// <summary>
		/// Builds a one-row trigger result for any invoice event code other than ready and delayed
		/// processing. It returns null if the invoice is not found exactly once.
		/// </summary>
		private TriggerResult ProcessInvoiceEvent_Default(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            string evtName = Invoice.EventMessage((EInvoiceEvents)(int)e.EventCode);
            logger.Debug("Processing Invoice Event: " + evtName);
            ui.ShowMessage("Processing Invoice Event: " + evtName);

            // Get invoice
            string sql = "SELECT InvoiceDate, invoices.Number, clients.Name AS ClientName, bclients.Name AS BClientName," +
                "contracts.Number AS ContractNum, invoice_plans.Options, invoice_plans.Options AS PlanOptions," +
                "clients.PK_Index AS ClientKey " +
                "FROM invoices INNER JOIN invoice_plans ON invoices.FK_InvoicePlan=invoice_plans.PK_Index " +
                "LEFT JOIN clients ON clients.PK_Index=invoices.FK_Clients " +
                "LEFT JOIN contracts ON contracts.PK_Index=invoices.FK_Contracts " +
                "LEFT JOIN clients AS bclients ON contracts.FK_Clients=bclients.PK_Index " +
                "WHERE " + PrimaryKey.WhereClauseForTable("invoices");
            Query q = new Query(mConnMgr, sql, "invoices", false);
            e.OwnerKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();
            if (dt.Rows.Count != 1)
            {
                logger.Error("Could not process invoice " + e.OwnerKey.Index + ": count=" + dt.Rows.Count);
                ui.ShowMessage("Error Processing event");
                return null;
            }
            DataRow d = dt.Rows[0];

            string[] col = { "Invoice Date", "Invoice Number", "Client", "Contract", "Actions" };
            string[] rowColumns = null;
            String evtDetails = null;
            PrimaryKey division = null;
            PrimaryKey[] divisions = null;
            // When the invoice has no direct client, the contract's client name is shown instead.
            // If neither exists, the name is null.
            string clientName = d.IsNull("ClientKey") ? d["BClientName"] as string : d["ClientName"] as string;
            string contractNum = d.IsNull("ContractNum") ? "" : (d["ContractNum"] as string);
            TriggerResult res = new TriggerResult();
            res.EventName = evtName;
            res.EventDetails = evtDetails;
            // Unlike the door result, the division is left null here.
            res.Division = division;
            res.Divisions = divisions;
            res.Row = new TriggerResultRow();
            res.Row.Key = e.OwnerKey;
            res.Row.KeyOwner = e.Owner;
            res.Columns = col;
            if (rowColumns == null)
                res.Row.Fields = new string[] { ((System.DateTime)d["InvoiceDate"]).ToShortDateString(), d["Number"] as string, clientName, contractNum, "" };
            else
                res.Row.Fields = rowColumns;
            res.Row.ActionsField = res.Row.Fields.Length - 1;
            ui.ClearMessage();
            logger.Debug("Completed processing event");
            return res;
        }

        /// <summary>
        /// Adds three empty sections to res in the order Summary, Errors, Invoice Results. The
        /// tuple returns them as summary, results, errors, which is a different order from the one
        /// they were added in, and callers must unpack it by that tuple order.
        /// </summary>
        private ValueTuple<TriggerResultSection, TriggerResultSection, TriggerResultSection> PrepareInvoiceSections(TriggerResult res)
        {
            TriggerResultSection summarySection = new TriggerResultSection
            {
                SectionName = "Summary",
                Columns = ["", "Category", "Charges", "Amount"],
                Rows = []
            };
            res.Sections.Add(summarySection);
            TriggerResultSection errorSection = new TriggerResultSection
            {
                SectionName = "Errors",
                Columns = ["", "Line Item", "Detail"],
                Rows = []
            };
            res.Sections.Add(errorSection);
            TriggerResultSection resultSection = new TriggerResultSection
            {
                SectionName = "Invoice Results",
                Columns = ["", "Charge Date", "Charge Type", "Charge Detail", "Amount"],
                Rows = []
            };
            res.Sections.Add(resultSection);

            return new ValueTuple<TriggerResultSection, TriggerResultSection, TriggerResultSection>(summarySection, resultSection, errorSection);
        }

        /// <summary>
        /// Fills the three sections for one invoice and sets the event details text. With the
        /// ProcessASAP option the invoice is fully prepared; otherwise only a preflight check runs.
        /// Either way the call blocks on task.Wait until the work finishes.
        /// </summary>
        private void ProcessInvoice(PrimaryKey inInvoiceKey, InvoicePlanSup.EOptions options, TriggerResult res, Logger logger)
        {
            var prepSections = PrepareInvoiceSections(res);
            TriggerResultSection summarySection = prepSections.Item1;
            // Item2 is the results section and Item3 the errors section, following the tuple order
            // rather than the order the sections were added to res.
            TriggerResultSection resultSection = prepSections.Item2;
            TriggerResultSection errorSection = prepSections.Item3;

            if ((options & InvoicePlanSup.EOptions.ProcessASAP) != 0)
            {
                var task = PrepareInvoice(inInvoiceKey, summarySection, resultSection, errorSection, logger);
                task.Wait();
                // A true result from the prepare task means the invoice was processed. False asks
                // the user to fix the errors and ready the invoice again.
                res.EventDetails = (task.Result) ? "The invoice was processed and sent to the specified destinations." : "The invoice was NOT processed. Please correct the errors and re-Ready the invoice.";
            }
            else
            {
                var task = PreflightInvoice(inInvoiceKey, summarySection, resultSection, errorSection, logger);
                task.Wait();
                res.EventDetails = (task.Result) ? 
                    "Invoice preflight succeeded. Invoice will be processed at next scheduled time." : 
                    "Invoice preflight failed. Please correct the errors and re-Ready the invoice.";
            }
        }

        /// <summary>
        /// Reads the invoice's plan options and hands the invoice to PrepareInvoice, passing the
        /// triggering event and true as the third argument. It returns null if the invoice or its
        /// plan is not found exactly once.
        /// </summary>
        private TriggerResult ProcessInvoiceReady(IUserInterface ui, Event e, Logger logger)
        {
            // Get Invoice Plan
            string sql = "SELECT invoice_plans.Options AS PlanOptions FROM invoices INNER JOIN invoice_plans ON invoices.FK_InvoicePlan=invoice_plans.PK_Index " +
                "WHERE " + PrimaryKey.WhereClauseForTable("invoices");
            Query q = new Query(mConnMgr, sql, "invoices", false);
            e.OwnerKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();
            if (dt.Rows.Count != 1)
            {
                logger.Error("Could not pre-process invoice " + e.OwnerKey.Index + ": count=" + dt.Rows.Count);
                ui.ShowMessage("Error Processing event");
                return null;
            }
            // PlanOptions is cast through int, so the column must hold a 32-bit integer for the
            // unboxing to succeed.
            InvoicePlanSup.EOptions options = (InvoicePlanSup.EOptions)(int)dt.Rows[0]["PlanOptions"];

            return PrepareInvoice(e.OwnerKey, options, true, e, ui, logger);
        }

        /// <summary>
        /// Runs the batch pass over ready invoices whose plan lacks ProcessASAP; invoices with that
        /// flag are handled when they become ready. Only one pass may run at a time, guarded by the
        /// static flag.
        /// </summary>
        private TriggerResult[] CheckForReadyInvoices(Event e, IUserInterface ui, Logger logger)
        {
            // When another pass holds the flag, this event is pushed back and null is returned
            // without touching any invoices.
            if (!ProceedWithInvoiceProcessing(e, logger))
                return null;

            TriggerResult[] sa = null;
            try
            {
                string sql = "SELECT invoices.PK_Index FROM invoices INNER JOIN invoice_plans ON invoices.FK_InvoicePlan=invoice_plans.PK_Index WHERE invoices.Status=@Status AND (invoice_plans.Options & @ProcessASAP) = 0";
                Query q = new Query(mConnMgr, sql, "invoices", false);
                q.AddInputParameter("@Status", (int)Invoice.EStatus.Ready);
                // The bitwise AND keeps only plans where the ProcessASAP bit is clear.
                q.AddInputParameter("@ProcessASAP", InvoicePlanSup.OptionValue(InvoicePlanSup.EOptions.ProcessASAP));
                DataTable dt = q.Run();
                q.Close();

                // The array is sized to the row count, but null results are skipped without moving
                // i. For example, three invoices with one null result leave the last slot null.
                sa = new TriggerResult[dt.Rows.Count];

                int i = 0;
                foreach (DataRow d in dt.Rows)
                {
                    // ProcessASAP is passed as the option here, unlike the ready path, which
                    // passes the plan's own options. No event is passed, and the third argument is
                    // false.
                    TriggerResult r = PrepareInvoice(new PrimaryKey(d), InvoicePlanSup.EOptions.ProcessASAP, false, null, ui, logger);
                    if (r != null)
                        sa[i++] = r;
                }
            }
            catch (Exception ex)
            {
                // The exception is caught and logged, so one bad batch does not propagate. If it
                // happens before the array is created, null is returned.
                logger.Error(ex, "Failed to check for ready invoices");
            }

            // The flag is cleared after both normal completion and a caught exception. Skipping
            // this call would leave every later batch postponed.
            InvoiceProcessingComplete();
            return sa;
        }

        /// <summary>
        /// Acts as a simple one-holder gate using the static sLockInvoicePrep flag. A true return
        /// sets the flag, and the caller must then call InvoiceProcessingComplete when done.
        /// </summary>
        private static bool ProceedWithInvoiceProcessing(Event e, Logger logger)
        {
            if (sLockInvoicePrep)
            {
                logger.Log("Postponing invoice processing due to contention");
                if (e != null)
                {
                    // Only FireTime is changed on the passed event, moving it five minutes ahead.
                    // The event is not saved in this method.
                    e.FireTime = System.DateTime.Now.AddMinutes(5.0);
                }

                return false;
            }
            sLockInvoicePrep = true;
            return true;
        }

        /// <summary>
        /// Releases the gate taken by ProceedWithInvoiceProcessing so the next batch can run.
        /// </summary>
        private static void InvoiceProcessingComplete()
        {
            sLockInvoicePrep = false;
        }
        #endregion
    }
}
