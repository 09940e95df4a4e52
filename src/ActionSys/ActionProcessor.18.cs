/*
 * Builds per-division trigger reports: open-ended leaves, actual shifts and permanent assignments
 * that fall outside the dates or status of their shift, post, site, contract or employee, and
 * client checks such as contracts with no wage rate and posts that start or end soon. Each report
 * method gets the division keys and names from GetDivisions and runs a parameterised Query for
 * each division. It then turns matching DataRows into TriggerResultRows whose last, empty field is
 * marked as the actions column. The shift and permanent-assignment reports also delete each
 * matched record with a NonQuery before reporting it. When the trigger has a CriteriaKey, a
 * Criteria filters rows per employee, and progress is reported to the IUserInterface through
 * StartTask, UpdateTask and StopTask.
 */
using HQ.App;
using HQ.CriteriaSys;
using Ionic.Zlib;
using Syncfusion.Windows.Forms.Tools.XPMenus;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Mail;

namespace HQ.ActionSys {
    public partial class ActionProcessor : IDisposable {
        /// <summary>
        /// Returns one slot per division, index-aligned with the keys from GetDivisions. A slot
        /// stays null when the division's query returns no rows or no row passes the criteria, so
        /// callers must expect null entries in the array.
        /// </summary>
        private ActionProcessor.TriggerResult[] ProcessIndefinteLeaveReport(IUserInterface ui, Event e, TriggerData trigger, Logger logger) {
            ui.ShowMessage("Checking Indefinite Leaves");
            logger.Log("Checking Indefinite Leaves");

            String[] divNames = null;
            // divNames is filled in parallel with divs, so divNames[i] is the display name for
            // divs[i] throughout the loop below.
            PrimaryKey[] divs = GetDivisions(out divNames);
            var results = new ActionProcessor.TriggerResult[divs.Length];
            var columns = new string[] { "Employee ID", "Name", "Start Date", "Type of Leave", "Reason", "Actions" };

            // criteria and log stay null when the trigger has no CriteriaKey. In that case every
            // selected employee row is reported, and the criteria-free wording is used for
            // EventDetails.
            Criteria criteria = null;
            EvalLog log = null;
            if (trigger.CriteriaKey != null) {
                criteria = new Criteria(mConnMgr, trigger.CriteriaKey);
                log = new EvalLog(EvalLog.ELogType.eNone);
            }

            // Only leaves whose EndDate is NULL are selected, one row per such leave joined to its
            // employee, so an employee with two open leaves appears twice. PrimaryKey.KeyFields is
            // qualified with "employees." so the key columns that PrimaryKey(r, ...) reads come
            // from the employee table.
            String str = "SELECT employees." + PrimaryKey.KeyFields + ",EmployeeID,SSN,LastName,FirstName,MiddleName," +
                    "leaves.StartDate, leaves.Comments, leaves.Type FROM employees " +
                    "INNER JOIN leaves ON leaves.FK_Employees=employees.PK_Index " +
                    "WHERE employees.Status<=@Status AND Classification=@Classification " +
                    "AND FK_Divisions=@FK_Divisions " +
                    "  AND leaves.EndDate IS NULL AND leaves.Status=@LeaveStatus ORDER BY LastName";

            // A single Query is created outside the loop and reused for every division; it is
            // closed once, after the loop.
            Query q = new Query(mConnMgr, str, "employees", false);
            for (int i = 0; i < divs.Length; i++) {
                var res = new ActionProcessor.TriggerResult();
                res.Columns = columns;
                res.Division = divs[i];
                if (criteria == null)
                    res.EventDetails = "This report is for people assigned to the " + divNames[i] + " division who are on indefinite leave.";
                else {
                    res.EventDetails = "This report is for people assigned to the " + divNames[i] + " division who meet the criteria '" + criteria.Name +
                            "' and are on indefinite leave.";
                }
                res.EventName = "Indefinite Leave Report";
                res.Rows = new List<ActionProcessor.TriggerResultRow>();
                // Reset is given the same SQL before each division's parameters are added, so each
                // pass runs the same statement bound to a different FK_Divisions value.
                q.Reset(str);
                // The status, classification and leave-status values are fixed literals; only
                // @FK_Divisions changes between iterations.
                q.AddInputParameter("@Status", (object)300);
                q.AddInputParameter("@Classification", (object)200);
                q.AddInputParameter("@LeaveStatus", (object)1);
                q.AddInputParameter("@FK_Divisions", divs[i]);

                DataTable dt = q.Run();
                // Skipping here happens before StartTask, so no progress task is opened and
                // results[i] stays null for this division.
                if (dt.Rows.Count == 0) continue;
                ui.StartTask("Processing Leaves for " + divNames[i], false);
                int rInd = 0;
                foreach (DataRow r in dt.Rows) {
                    // Progress is computed before the counter is incremented, so with 4 rows the
                    // task reports 0, 0.25, 0.5 and 0.75 and never reaches 1 inside the loop.
                    ui.UpdateTask((double)rInd / (double)dt.Rows.Count);
                    ++rInd;
                    PrimaryKey empKey = new PrimaryKey(r, PrimaryKey.EOwner.eUnknown);
                    if (criteria != null) {
                        // The same EvalLog is shared by all evaluations, so it is reset before
                        // each one.
                        log.Reset();
                        // Employees who fail the criteria are skipped before a result row is
                        // created, so they never appear in the report.
                        if (!criteria.Evaluate(mConnMgr, empKey, log)) continue;
                    }

                    // Type and StartDate are cast directly, so a NULL in either column would throw
                    // rather than be skipped.
                    Leave.EType type = (Leave.EType)r["Type"];
                    DateTime dt1 = (DateTime)r["StartDate"];
                    var row = new TriggerResultRow();
                    res.Rows.Add(row);
                    row.Key = empKey;
                    row.KeyOwner = PrimaryKey.EOwner.eEmployee;
                    // The start-date field shows the date plus the whole days elapsed up to today.
                    // For example, a leave that began 10 days ago renders as the date followed by
                    // "(10 days)". The final empty string is the placeholder for the actions
                    // column.
                    row.Fields = new string[] { r["EmployeeID"] as String, String.Format("{0}, {1} {2}", r["LastName"], r["FirstName"], r["MiddleName"]),
               String.Format("{0}<br />({1} days)", dt1.ToShortDateString(), DateTime.Today.Subtract(dt1).Days), 
               Leave.TypeName(type), r["Comments"] as string, "" };
                    // ActionsField points at the last field, the empty placeholder added above.
                    row.ActionsField = row.Fields.Length - 1;
                }
                // A division whose rows were all filtered out by the criteria still leaves its
                // slot null.
                if (res.Rows.Count > 0)
                    results[i] = res;

                ui.StopTask();
            }

            q.Close();
            return results;
        }

        /// <summary>
        /// Unlike the leave report, matching results are packed at the front of the array in
        /// division order, with any unused slots left null at the end. The method returns null
        /// rather than an array when no division produced rows.
        /// </summary>
        private TriggerResult[] ProcessActualShiftReports(IUserInterface ui, Event e, TriggerData trigger, Logger logger) {
            // Walks back one day at a time to the most recent Sunday, or stays on today if today
            // is Sunday. On a Wednesday it steps back three days. Only shifts scheduled on or
            // after this date are considered by both helpers.
            DateTime mindate = DateTime.Today;
            for (; ;) {
                if (mindate.DayOfWeek == DayOfWeek.Sunday) break;
                mindate = mindate.AddDays(-1);
            }
            logger.Debug("ProcessActualShiftReports");

            String[] divNames;
            PrimaryKey[] divKeys = GetDivisions(out divNames);
            var results = new ActionProcessor.TriggerResult[divKeys.Length];
            int nresults = 0;
            for (int divIndex = 0; divIndex < divKeys.Length; ++divIndex) {
                var res = new ActionProcessor.TriggerResult();
                res.Division = divKeys[divIndex];
                res.Columns = new string[] { "Employee ID", "Name", "Date", "Location", "Actions" };
                res.EventDetails = "This report lists the actual shifts that were deleted for " + divNames[divIndex];
                res.EventName = "Deleted Actual Shifts";

                // Both helpers append to the same res. Because res.Rows is only created when a row
                // is added, it can still be null after both calls, which the check below handles.
                RemoveTerminatedActualShifts(trigger, res, divKeys[divIndex], mindate, ui);
                RemoveEarlyActualShifts(trigger, res, divKeys[divIndex], mindate, ui);

                // nresults advances only for divisions that produced rows, which is what packs the
                // array.
                if (res.Rows != null && res.Rows.Count > 0) results[nresults++] = res;
            }
            ui.ClearMessage();
            if(nresults <= 0) return null;
            return results;
        }

        /// <summary>
        /// Finds actual shifts in the division scheduled at or after the end of their shift, post
        /// or contract, then deletes and reports them through ProcessActualShiftRows.
        /// </summary>
        private void RemoveTerminatedActualShifts(TriggerData trigger, ActionProcessor.TriggerResult res, PrimaryKey inDivKey, DateTime mindate, IUserInterface ui) {
            ui.ShowMessage("Searching for terminated actual shifts");

            // A shift is selected when its scheduled start is at or after the shift's end date
            // plus end time, the post's end date plus end time, or the day after the contract's
            // end date. Division ownership is resolved from the site first, then the contract,
            // then the client. The employee join is a LEFT JOIN so unassigned shifts are still
            // returned with NULL employee columns.
            String str = "SELECT sch_actualshifts.PK_Index, sch_actualshifts.ScheduledStart, sch_actualshifts.Status, employees.EmployeeID, employees.FirstName, employees.LastName, employees.MiddleName, employees.PK_Index AS EmpKey, contracts.Name AS ContractName, sites.Name AS SiteName, posts.Name AS PostName, sch_shifts.Name AS ShiftName," +
                     "sch_shifts.EndDate AS ShiftEnd, ADDTIME(posts.EndDate, posts.EndTime) AS PostEnd, sites.EndDate_ AS SiteEnd, contracts.EndDate AS ConEnd " +
                     "FROM sch_actualshifts INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index " +
                     "INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
                     "INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
                     "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
                     "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                     "LEFT JOIN employees ON sch_actualshifts.FK_Employees=employees.PK_Index " +
                     "WHERE ((sch_shifts.EndDate IS NOT NULL AND sch_actualshifts.ScheduledStart>=ADDTIME(sch_shifts.EndDate, sch_shifts.EndTime)) " +
                     "   OR (posts.EndDate IS NOT NULL AND sch_actualshifts.ScheduledStart>=ADDTIME(posts.EndDate, posts.EndTime)) " +
                     "   OR (contracts.EndDate IS NOT NULL AND sch_actualshifts.ScheduledStart>=ADDDATE(contracts.EndDate,1))) " +
                     "  AND ((clients.FK_Divisions=@DivKey AND contracts.FK_Divisions IS NULL AND sites.FK_Divisions IS NULL) " +
                     "       OR (contracts.FK_Divisions=@DivKey AND sites.FK_Divisions IS NULL) " +
                     "       OR (sites.FK_Divisions=@DivKey)) " +
                     "  AND sch_actualshifts.ScheduledStart>=@MinDate";

            Query q = new Query(mConnMgr, str, "sch_permassignments", false);
            q.AddInputParameter("@DivKey", inDivKey);
            q.AddInputParameter("@MinDate", (object)mindate);
            DataTable dt = q.Run();
            // The Query is closed before rows are processed; the DataTable returned by Run is used
            // after that.
            q.Close();
            ProcessActualShiftRows(trigger, res, dt, ui);
        }

        /// <summary>
        /// Shared by both actual-shift helpers. It deletes every row in dt from sch_actualshifts
        /// and appends a report row for it to res, creating res.Rows on first use.
        /// </summary>
        private void ProcessActualShiftRows(TriggerData trigger, ActionProcessor.TriggerResult res, DataTable dt, IUserInterface ui) {
            // An empty table returns before a task is started, so res.Rows is left untouched.
            if (dt.Rows.Count == 0) return;

            ui.StartTask("Deleting invalid actual shifts", false);

            String str = "DELETE FROM sch_actualshifts WHERE PK_Index=@PK_Index";
            var d = new NonQuery(mConnMgr);

            int i = 0;
            Criteria criteria = null;
            EvalLog log = null;
            // The Criteria is rebuilt on each call, so ProcessActualShifts builds it twice per
            // division, once for each helper.
            if (trigger.CriteriaKey != null) {
                criteria = new Criteria(mConnMgr, trigger.CriteriaKey);
                log = new EvalLog(EvalLog.ELogType.eNone);
            }
            foreach (DataRow r in dt.Rows) {
                ui.UpdateTask((double)i / (double)dt.Rows.Count);
                ++i;

                // The delete runs before the criteria check below. Criteria therefore only decides
                // whether an assigned shift is reported, not whether it is deleted.
                d.Reset(str);
                d.AddInputParameter("@PK_Index", r["PK_Index"]);
                d.Run();

                ActionProcessor.TriggerResultRow row = null;

                // The placeholders are out of order so that each name is followed by its own end
                // value. Contract takes {7} for ConEnd, site takes {6}, post takes {5} and shift
                // takes {4}. End values are shown even for rows found by the early-shift query.
                var locStr = String.Format("Contract: {0} ({7})<br>Site: {1} ({6})<br>Post: {2} ({5})<br>Shift:{3} ({4})", 
                    r["ContractName"], r["SiteName"], r["PostName"], r["ShiftName"], r["ShiftEnd"],
                        r["PostEnd"], r["SiteEnd"], r["ConEnd"]);

                // Status comes back as a byte and is treated as a flag set, so the cast goes
                // through byte before the enum.
                ActualShift.EStatus status = (ActualShift.EStatus)(byte)r["Status"];
                var dt1 = (DateTime)r["ScheduledStart"];
                // The assigned flag is tested first, so a status with both the assigned and
                // cancelled bits set is reported as an assigned employee row.
                if ((status & ActualShift.EStatus.eAssigned) != 0) {
                    var empKey = new PrimaryKey(r, "EmpKey", PrimaryKey.EOwner.eUnknown);
                    if (criteria != null) {
                        // This is the only branch that consults the criteria, because only
                        // assigned shifts have an employee key to evaluate.
                        if (!criteria.Evaluate(mConnMgr, empKey, log)) continue;
                    }

                    row = new TriggerResultRow();
                    row.Key = empKey;
                    row.KeyOwner = PrimaryKey.EOwner.eEmployee;
                    row.Fields = new string[] { r["EmployeeID"] as String, String.Format("{0}, {1} {2}", r["LastName"], r["FirstName"], r["MiddleName"]),
                        dt1.ToShortDateString()+" @ "+dt1.ToShortTimeString(), locStr, ""};
                } else if ((status & ActualShift.EStatus.eCancelled) != 0) {
                    // Cancelled shifts have no employee, so the row has no Key or KeyOwner, and
                    // the name column carries the word "Cancelled" instead.
                    row = new TriggerResultRow();
                    row.Fields = new string[] { "", "Cancelled",
                       dt1.ToShortDateString()+" @ "+dt1.ToShortTimeString(), locStr, "" };
                } else {
                    // Any status with neither the assigned nor the cancelled flag set is reported
                    // as unassigned, again without a key.
                    row = new TriggerResultRow();
                    row.Fields = new string[] { "", "Unassigned",
                       dt1.ToShortDateString()+" @ "+dt1.ToShortTimeString(), locStr, "" };
                }
                if (row != null) {
                    // Rows are created lazily so that ProcessActualShiftReports can tell from a
                    // null list that nothing was found.
                    if (res.Rows == null) res.Rows = new List<ActionProcessor.TriggerResultRow>();
                    res.Rows.Add(row);
                    row.ActionsField = row.Fields.Length - 1;
                }
            }

            // The NonQuery is reused for every delete and closed only after the loop.
            d.Close();

            ui.StopTask();
        }
       
        /// <summary>
        /// Finds actual shifts in the division that are scheduled to end before their shift, post
        /// or contract starts, then deletes and reports them through ProcessActualShiftRows.
        /// </summary>
        private void RemoveEarlyActualShifts(TriggerData trigger,  ActionProcessor.TriggerResult res, PrimaryKey inDivKey, DateTime mindate, IUserInterface ui) {
            ui.ShowMessage("Searching for early actual shifts");

            // Selected when ScheduledEnd is before the shift's start date, the post's start date
            // plus start time, or the contract's start date. The division and MinDate filters are
            // the same as in the terminated-shift query. The start and end columns are both
            // selected, but ProcessActualShiftRows only formats the end columns.
            String str = "SELECT sch_actualshifts.PK_Index, sch_actualshifts.ScheduledStart, sch_actualshifts.Status, employees.EmployeeID, " +
                    "employees.FirstName, employees.LastName, employees.MiddleName, employees.PK_Index as EmpKey, contracts.Name AS ContractName, " +
                    "sites.Name AS SiteName, posts.Name AS PostName, sch_shifts.Name AS ShiftName," +
                    "sch_shifts.StartDate AS ShiftStart, ADDTIME(posts.StartDate, posts.StartTime) AS PostStart, " +
                    "sites.StartDate_ AS SiteStart, contracts.StartDate AS ConStart," +
                    "sch_shifts.EndDate AS ShiftEnd, ADDTIME(posts.EndDate, posts.EndTime) AS PostEnd, " +
                    "sites.EndDate_ AS SiteEnd, contracts.EndDate AS ConEnd " +
                    "FROM sch_actualshifts INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index " +
                    "INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
                    "INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
                    "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
                    "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                    "LEFT JOIN employees ON sch_actualshifts.FK_Employees=employees.PK_Index " +
                    "WHERE ((sch_actualshifts.ScheduledEnd<sch_shifts.StartDate) " +
                    "   OR (sch_actualshifts.ScheduledEnd<ADDTIME(posts.StartDate, posts.StartTime)) " +
                    "   OR (sch_actualshifts.ScheduledEnd<contracts.StartDate)) " +
                    "  AND ((clients.FK_Divisions=@DivKey AND contracts.FK_Divisions IS NULL AND sites.FK_Divisions IS NULL) " +
                    "       OR (contracts.FK_Divisions=@DivKey AND sites.FK_Divisions IS NULL) " +
                    "       OR (sites.FK_Divisions=@DivKey)) " +
                     "  AND sch_actualshifts.ScheduledStart>=@MinDate";

            Query q = new Query(mConnMgr, str, "sch_actualshifts", false);
            q.AddInputParameter("@DivKey", inDivKey);
            q.AddInputParameter("@MinDate", (object)mindate);
            DataTable dt = q.Run();
            q.Close();
            ProcessActualShiftRows(trigger, res, dt, ui);
        }

        /// <summary>
        /// Returns the packed, non-null results for divisions where permanent assignments were
        /// removed, or null when none were.
        /// </summary>
        private TriggerResult[] ProcessPAReports(IUserInterface ui, Event e, TriggerData trigger, Logger logger) {
            logger.Debug("ProcessPAReports");

            String[] divNames;
            PrimaryKey[] divKeys = GetDivisions(out divNames);
            var results = new ActionProcessor.TriggerResult[divKeys.Length];
            int nresults = 0;
            for (int divIndex = 0; divIndex < divKeys.Length; ++divIndex) {
                // RemoveTerminatedPermanentAssignments returns null for divisions with nothing to
                // report, and those divisions take no slot.
                var res = RemoveTerminatedPermanentAssignments(trigger, divKeys[divIndex], divNames[divIndex], ui);
                if(res != null) results[nresults++] = res;
            }
            ui.ClearMessage();
            if(nresults <= 0) return null;
            return results;
        }

        /// <summary>
        /// Deletes permanent assignments that are no longer valid for the division and returns a
        /// report of them, or null when the query finds nothing.
        /// </summary>
        private TriggerResult RemoveTerminatedPermanentAssignments(TriggerData trigger, PrimaryKey inDivKey, string inDivName, IUserInterface ui) {
            ui.ShowMessage("Searching for terminated PAs");

            // The OR branches select assignments whose contract status is at or above @ConStatus,
            // whose site status equals @SiteStatus, or whose post or shift ended before today.
            // They also select assignments whose employee status equals @EmpStatus in this
            // division, or whose own EndDate is before today. The contract branch resolves the
            // division from the contract or client only. The other location branches check the
            // site, then the contract, then the client. The employee branch uses the employee's
            // own division.
            String str = "SELECT sch_permassignments.PK_Index, employees.FirstName, employees.LastName, employees.MiddleName, " +
                     "employees.PK_Index AS EmpKey, employees.EmployeeID, contracts.Name AS ContractName, " +
                     "sites.Name AS SiteName, posts.Name AS PostName, sch_shifts.Name AS ShiftName " +
                     "FROM sch_permassignments INNER JOIN sch_shifts ON sch_permassignments.FK_Shifts=sch_shifts.PK_Index " +
                     "INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
                     "INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
                     "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
                     "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                     "INNER JOIN employees ON sch_permassignments.FK_Employees=employees.PK_Index " +
                     "WHERE (contracts.Status>=@ConStatus AND (Contracts.FK_Divisions=@DivKey " +
                     "  OR (Contracts.FK_Divisions IS NULL AND clients.FK_Divisions=@DivKey))) " +
                     "   OR (sites.Status=@SiteStatus AND (sites.FK_Divisions=@DivKey " +
                     "  OR (sites.FK_Divisions IS NULL AND (contracts.FK_Divisions=@DivKey " +
                     "  OR (contracts.FK_Divisions IS NULL AND clients.FK_Divisions=@DivKey))))) " +
                     "   OR (posts.EndDate IS NOT NULL AND posts.EndDate<@Today AND (sites.FK_Divisions=@DivKey " +
                     "  OR (sites.FK_Divisions IS NULL AND (contracts.FK_Divisions=@DivKey " +
                     "  OR (contracts.FK_Divisions IS NULL AND clients.FK_Divisions=@DivKey))))) " +
                     "   OR (sch_shifts.EndDate IS NOT NULL AND sch_shifts.EndDate<@Today AND (sites.FK_Divisions=@DivKey " +
                     "  OR (sites.FK_Divisions IS NULL AND (contracts.FK_Divisions=@DivKey " +
                     "  OR (contracts.FK_Divisions IS NULL AND clients.FK_Divisions=@DivKey))))) " +
                     "   OR (employees.Status=@EmpStatus AND employees.FK_Divisions=@DivKey) " +
                     "   OR (sch_permassignments.EndDate IS NOT NULL AND sch_permassignments.EndDate<@Today " +
                       "          AND (sites.FK_Divisions=@DivKey OR " +
                       "               (sites.FK_Divisions IS NULL AND (contracts.FK_Divisions=@DivKey" +
                       "                 OR (contracts.FK_Divisions IS NULL AND clients.FK_Divisions=@DivKey)))))";

            Query q = new Query(mConnMgr, str, "sch_permassignments", false);
            q.AddInputParameter("@DivKey", inDivKey);
            q.AddInputParameter("@ConStatus", (object)2);
            // @SiteStatus is bound as a boolean false, while the other status parameters are
            // integer literals.
            q.AddInputParameter("@SiteStatus", false);
            q.AddInputParameter("@Today", (object)DateTime.Today);
            q.AddInputParameter("@EmpStatus", (object)300);
            DataTable dt = q.Run();
            q.Close();
            // With no rows, neither a Criteria nor the result and NonQuery objects are created.
            if (dt.Rows.Count == 0)
                return null;

            Criteria criteria = null;
            EvalLog log = null;
            if (trigger.CriteriaKey != null) {
                criteria = new Criteria(mConnMgr, trigger.CriteriaKey);
                log = new EvalLog(EvalLog.ELogType.eNone);
            }

            var res = new ActionProcessor.TriggerResult();
            res.Rows = new List<ActionProcessor.TriggerResultRow>();
            res.Division = inDivKey;
            res.Columns = new string[] { "Employee ID", "Name", "Location", "Actions" };
            res.EventDetails = "This report lists the PAs that were deleted for " + inDivName;
            res.EventName = "Deleted Permanent Assignments";

            str = "DELETE FROM sch_permassignments WHERE PK_Index=@PK_Index";
            var d = new NonQuery(mConnMgr);
            ui.StartTask("Removing invalid PAs", false);
            int i = 0;
            foreach (DataRow r in dt.Rows) {
                // The counter only advances for rows that pass the criteria, so progress can stall
                // below 1 when rows are filtered out.
                ui.UpdateTask((double)i / (double)dt.Rows.Count);
                var empKey = new PrimaryKey(r, "EmpKey", PrimaryKey.EOwner.eUnknown);
                if (criteria != null) {
                    // Here the criteria check comes before the delete, so assignments of employees
                    // who fail the criteria are neither deleted nor reported.
                    if (!criteria.Evaluate(mConnMgr, empKey, log)) continue;
                }

                ++i;

                d.Reset(str);
                d.AddInputParameter("@PK_Index", r["PK_Index"]);
                d.Run();

                // Only the location names are shown; no end dates are included, unlike the
                // actual-shift report.
                var locStr = String.Format("Contract: {0}<br>Site: {1}<br>Post: {2}<br>Shift:{3}", r["ContractName"],
                    r["SiteName"], r["PostName"], r["ShiftName"]);
                var row = new TriggerResultRow();
                res.Rows.Add(row);
                row.Key = empKey;
                row.KeyOwner = PrimaryKey.EOwner.eEmployee;
                row.Fields = new string[] { r["EmployeeID"] as String, String.Format("{0}, {1} {2}", r["LastName"], r["FirstName"], r["MiddleName"]), locStr,  "" };
                row.ActionsField = row.Fields.Length - 1;
            }
            // If every row is filtered out, res is still returned with an empty Rows list rather
            // than null.
            d.Close();

            ui.StopTask();

            return res;
        }

        /// <summary>
        /// Produces an index-aligned array with one slot per division. A slot is null when none of
        /// the checks added a section for that division.
        /// </summary>
        private TriggerResult[] ValidateClients(IUserInterface ui, Event e, TriggerData trigger, Logger logger) {

            ui.ShowMessage("Validating Clients");
            logger.Log("Validating Clients");

            String[] divNames = null;
            PrimaryKey[] divs = GetDivisions(out divNames);
            var results = new ActionProcessor.TriggerResult[divs.Length];
            for (int divIndex = 0; divIndex < divs.Length; ++divIndex) {
                var res = new ActionProcessor.TriggerResult();
                res.Division = divs[divIndex];
                res.EventDetails = "This report is for clients assigned to the " + divNames[divIndex] + " division.";
                res.EventName = "Client Report";
                res.Sections = new List<ActionProcessor.TriggerResultSection>();
                // The checks run in a fixed order, and each one may append its own section to
                // res.Sections. The sections therefore appear in this order whenever they are
                // present.
                VerifyPayrates(divs[divIndex], res, ui, e, trigger, logger);
                VerifyPostExpirations(divs[divIndex], res, ui, e, trigger, logger);
                VerifySiteExpirations(divs[divIndex], res, ui, e, trigger, logger);
                VerifyContractExpirations(divs[divIndex], res, ui, e, trigger, logger);
                VerifyPendingContracts(divs[divIndex], res, ui, e, trigger, logger);
                ValidateBillingIDs(divs[divIndex], res, ui, e, trigger, logger);
                VerifyContractHours(divs[divIndex], res, ui, e, trigger, logger);

                if(res.Sections.Count > 0) results[divIndex] = res;
                
            }

            return results;
        }

        /// <summary>
        /// Adds an "Invalid Payrates" section listing contracts in the division that have no wage
        /// rate row.
        /// </summary>
        private void VerifyPayrates(PrimaryKey inDiv, ActionProcessor.TriggerResult res, IUserInterface ui, Event e, TriggerData trigger, Logger logger) {
            ui.ShowMessage("Verifying Payrates");
            // The LEFT JOIN gives a NULL WBaseRate for contracts with no sch_payrates row. A
            // contract with several payrate rows appears once per row.
            String str = "SELECT contracts.PK_Index, contracts.Name AS ContractName, clients.Name AS ClientName," +
                    "sch_payrates.WBaseRate FROM contracts INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                    "LEFT JOIN sch_payrates ON sch_payrates.FK_Contracts=contracts.PK_Index " +
                    "WHERE clients.FK_Divisions=@FK_Divisions AND clients.Status=@ClientStatus " +
                    "   AND contracts.Status<=@ContractStatus AND contracts.ContractType=@ContractType ORDER BY ContractName";
            Query q = new Query(mConnMgr, str, "clients", false);
            q.AddInputParameter("@FK_Divisions", inDiv);
            q.AddInputParameter("@ContractStatus", (object)1);
            q.AddInputParameter("@ClientStatus", (object)200);
            q.AddInputParameter("@ContractType", (object)0);
            DataTable dt = q.Run();
            q.Close();
            
            // Returns before StartTask when nothing is selected, so the task is only opened when
            // there are rows to scan.
            if(dt.Rows.Count == 0) return;
            var res2 = new ActionProcessor.TriggerResultSection();
            res2.Rows = new List<ActionProcessor.TriggerResultRow>();
            res2.Columns = new string[] {"Contract", "Client","Actions"};
            res2.SectionName = "Invalid Payrates";
            res2.SectionDetails = "This section details payrates that may be invalid.  The tests for this section are incomplete as only the contract wage rate is checked.";
            ui.StartTask("Verifying Payrates", false);
            int rowIndex = 0;
            foreach(DataRow r in dt.Rows) {
                ui.UpdateTask((double)rowIndex++ / (double)dt.Rows.Count);
                // Only rows with a NULL rate are reported; contracts with any payrate row are
                // treated as valid here.
                if (r.IsNull("WBaseRate")) {
                    ActionProcessor.TriggerResultRow rr = new ActionProcessor.TriggerResultRow();
                    rr.Fields = new String[] { r["ContractName"] as String, r["ClientName"] as String, "" };
                    // The key is built from contracts.PK_Index, the first column selected, and is
                    // tagged as a contract key.
                    rr.Key = new PrimaryKey(r, PrimaryKey.EOwner.eUnknown);
                    rr.KeyOwner = PrimaryKey.EOwner.eContract;
                    rr.ActionsField = rr.Fields.Length - 1;
                    res2.Rows.Add(rr);
                }
            }

            // The section is added only if at least one contract lacked a rate.
            if (res2.Rows.Count > 0)
                res.Sections.Add(res2);

            ui.StopTask();
        }

        /// <summary>
        /// Splits posts starting or ending within the next 30 days into a start-up section and an
        /// ending section. Each section is added only when it has rows.
        /// </summary>
        private void VerifyPostExpirations(PrimaryKey inDiv, ActionProcessor.TriggerResult res, IUserInterface ui, Event e, TriggerData trigger, Logger logger) {
            ui.ShowMessage("Verifying Post Expirations");
            // The window is strictly between today and 30 days from today, both ends excluded by
            // the query's > and < comparisons.
            DateTime sd = DateTime.Today.AddDays(30);
            // Rows are ordered by start date descending, then end date descending, and the rows
            // keep that order in both sections.
            String str = "SELECT posts.PK_Index, posts.Name, posts.StartDate, posts.EndDate,sites.Name AS SiteName, " +
                    "contracts.Name AS ContractName, clients.Name AS ClientName FROM posts " +
                    "INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
                    "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                    "WHERE clients.FK_Divisions=@FK_Divisions " +
                        "   AND ((posts.StartDate>@Today AND posts.StartDate<@SD) " +
                            "   OR (posts.EndDate>@Today AND posts.EndDate<@SD)) ORDER BY posts.StartDate DESC, posts.EndDate DESC";
            Query q = new Query(mConnMgr, str, "posts", false);
            q.AddInputParameter("@FK_Divisions", inDiv);
            q.AddInputParameter("@Today", (object)DateTime.Today);
            q.AddInputParameter("@SD", (object)sd);
            DataTable dt = q.Run();
            q.Close();

            if(dt.Rows.Count == 0)
                return;

            ui.StartTask("Verifying Post Expirations", false);
            var res2 = new ActionProcessor.TriggerResultSection();
            res2.Rows = new List<ActionProcessor.TriggerResultRow>();
            res2.Columns = new string[] { "Date", "Post", "Site", "Contract", "Client", "Actions" };
            res2.SectionName = "Post Start-Up";
            res2.SectionDetails = "This section details posts that are about to begin.";

            var res3 = new ActionProcessor.TriggerResultSection();
            res3.Rows = new List<ActionProcessor.TriggerResultRow>();
            res3.Columns = new string[] { "Date", "Post", "Site", "Contract", "Client", "Actions" };
            res3.SectionName = "Post Ending";
            res3.SectionDetails = "This section details posts that are about to end.";

            int rowIndex = 0;
            foreach (DataRow r in dt.Rows) {
                ui.UpdateTask((double)rowIndex++ / (double)dt.Rows.Count);
                // StartDate is cast without a null check, so every selected post must have a start
                // date.
                DateTime d1 = (DateTime)r["StartDate"];
                // A post whose start lies in the future always goes to the start-up section, even
                // if it also ends within the window, so it is never listed twice.
                if (d1 > DateTime.Today) {
                    var rr = new ActionProcessor.TriggerResultRow();
                    rr.Fields = new String[] { d1.ToShortDateString(), r["Name"] as String, r["SiteName"] as String, r["ContractName"] as String, r["ClientName"] as String, "" };
                    rr.Key = new PrimaryKey(r, PrimaryKey.EOwner.eUnknown);
                    rr.KeyOwner = PrimaryKey.EOwner.eContract;
                    rr.ActionsField = rr.Fields.Length - 1;
                    res2.Rows.Add(rr);
                } else if (!r.IsNull("EndDate")) {
                    // This branch is reached only for posts whose start is today or earlier, which
                    // the query admits only through the end-date condition. For example, a post
                    // that started last month and ends in 10 days lands in "Post Ending".
                    DateTime d2 = (DateTime)r["EndDate"];
                    // This comparison uses <=, while the query used a strict <. Since the query
                    // already excludes an end exactly at sd, the check passes for every row that
                    // gets here.
                    if (d2 <= sd) {
                        var rr = new ActionProcessor.TriggerResultRow();
                        rr.Fields = new String[] { d2.ToShortDateString(), r["Name"] as String, r["SiteName"] as String, r["ContractName"] as String, r["ClientName"] as String, "" };
                        rr.Key = new PrimaryKey(r, PrimaryKey.EOwner.eUnknown);
                        rr.KeyOwner = PrimaryKey.EOwner.eContract;
                        rr.ActionsField = rr.Fields.Length - 1;
                        res3.Rows.Add(rr);
                    }
                }
            }
            // Start-up is added before ending, so when both have rows the start-up section comes
            // first in res.Sections.
            if(res2.Rows.Count > 0)
                res.Sections.Add(res2);
            if (res3.Rows.Count > 0)
                res.Sections.Add(res3);
            ui.StopTask();
        }
    }
}
