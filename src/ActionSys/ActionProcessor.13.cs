/*
 * Turns queued employee and general events into report results and side effects such as new-hire
 * records and outgoing message emails. ProcessEmployeeEvents is the router for employee events: it
 * drops notifications for hidden incident reports, runs random-test selection, and hands
 * everything else to the old-style or default builder. The default builder loads the employee,
 * filters by the trigger's category, criteria and conditions, and then fills a TriggerResult whose
 * Fields and FieldUsage arrays line up index for index with its Columns. General events pass
 * through a pre-processing switch that can mail a message to its recipients, and then through a
 * processing switch that returns a single result.
 */
using System.Data;
using System.Diagnostics;
using HQ.App;
using HQ.CriteriaSys;
using HQ.Data_Access;
using static HQ.ActionSys.ActionSys;
using System.Text.RegularExpressions;
using System.Net.Mail;
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Collections.Generic;
using NodaTime;
namespace HQ.ActionSys
{
    /// <summary>
    /// ActionProcsessor: this class is used to execute
    /// actions registered for a particular event.
    /// </summary>
    public partial class ActionProcessor : IDisposable
    {
        /// <summary>
        /// action that records a divisions new hires
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="e"></param>
        /// <param name="logger"></param>
        private void RecordNewHire(IUserInterface ui, Event e, Logger logger)
        {
            string sql = null;

            // When the event itself points at a division, that division is used directly and no
            // database lookup is needed.
            PrimaryKey divKey = null;
            if (e.ForeignOwner == PrimaryKey.EOwner.eDivision)
                divKey = e.ForeignKey;
            // With no division on the event, the employee's home division is read through the
            // owner key; anything other than exactly one matching row is logged, and nothing is
            // recorded.
            if (divKey == null)
            {
                sql = "SELECT FK_Divisions FROM employees WHERE " + PrimaryKey.WhereClause;
                Query q = new Query(mConnMgr, sql, "employees", false);
                e.OwnerKey.AddWhereParms(q);
                DataTable dt = q.Run();
                q.Close();
                if (dt.Rows.Count != 1)
                {
                    logger.Error("Could not find employee to record new hire.", null);
                    return;
                }
                divKey = new PrimaryKey(dt.Rows[0], "FK_Divisions", PrimaryKey.EOwner.eUnknown);
            }
            // MySQL's REPLACE removes any existing row that clashes on a primary or unique key
            // before inserting, so recording the same hire twice does not raise a duplicate-key
            // error.
            sql = "REPLACE actions_newhires SET FK_Employees=@FK_Employees, FK_Divisions=@FK_Divisions";
            NonQuery nq = new NonQuery(mConnMgr, sql);
            nq.AddInputParameter("@FK_Employees", e.OwnerKey);
            nq.AddInputParameter("@FK_Divisions", divKey);
            nq.Run();
            nq.Close();
        }

        /// <summary>
        /// Routes an employee event by its code, returning null when nothing should be reported.
        /// Event codes that have no case here go straight to the owner-key check below.
        /// </summary>
        private TriggerResult[] ProcessEmployeeEvents(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            Employee.EEvents evCode = (Employee.EEvents)e.EventCode;
            switch (evCode)
            {
                case Employee.EEvents.eIncidentReport:
                    // A false result means the incident report is hidden, so the event produces no
                    // result at all.
                    if (!SendIRNotification(ui, e, trigger, logger))
                        return null;
                    break;
                case Employee.EEvents.eRandomTestSelection:
                    // Random-test selection is handled here only when the event carries no foreign
                    // key; otherwise it falls through to the normal employee handling below.
                    if (e.ForeignKey == null)
                        return ProcessEmployeeEvent_RandomTests(ui, e, trigger, logger);
                    break;
            }
            // Events without an owner key cannot be joined to an employee row, so they get the
            // comment-only layout.
            if (e.OwnerKey == null)
                return ProcessEmployeeEvent_OldStyle(ui, e, trigger, logger);
            return ProcessEmployeeEvent_Default(ui, e, trigger, logger);
        }

        /// <summary>
        /// Returns whether an incident-report notification may go out. Events not tied to an
        /// incident report, and incidents that cannot be found, are allowed through.
        /// </summary>
        private bool SendIRNotification(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            if (e.ForeignOwner != PrimaryKey.EOwner.eIncidentReport)
                return true;
            // The LEFT JOIN keeps the incident even when it has no offense row, in which case
            // Hidden reads as null.
            string sql = "SELECT Hidden FROM incidents LEFT JOIN ir_offenses ON incidents.FK_IROffense=ir_offenses.PK_Index WHERE incidents.PK_Index=@PK_Index";
            Query q = new Query(mConnMgr, sql, "incidents", false);
            q.AddInputParameter("@PK_Index", e.ForeignKey);
            DataTable dt = q.Run();
            q.Close();
            if (dt.Rows.Count == 0)
                return true;
            // Hidden is read with false as the fallback passed to ExtractBool, and the result is
            // inverted, so a hidden offense returns false and suppresses the event.
            return !Query.ExtractBool(dt.Rows[0], "Hidden", false);
        }

        /// <summary>
        /// default employee event processor -- all Employee events pass through here
        /// </summary>
        /// <param name="ui"></param>
        /// <param name="e"></param>
        /// <param name="trigger"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        private TriggerResult[] ProcessEmployeeEvent_Default(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            string evMsg = Employee.EventMessage((Employee.EEvents)e.EventCode);
            logger.Debug("Processing Employee Event: " + evMsg);
            ui.ShowMessage("Processing Employee Event: " + evMsg);
            // The correlated subquery counts the employee's alternate divisions in the same round
            // trip, which lets the code skip the altdivisions query when the count is zero.
            string sql = "SELECT EmployeeID, SSN, Classification, Status, FirstName, MiddleName, LastName, FK_Divisions, "
                + "(SELECT COUNT(*) FROM altdivisions WHERE FK_Employees=employees.PK_Index) AS CountAltDivs "
                + "FROM employees WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(this.mConnMgr, sql, "employees", false);
            e.OwnerKey.AddWhereParms(q);
            DataTable dt = q.Run();
            q.Close();
            // Zero rows or more than one row for the owner key both abort processing, and the
            // count is logged to tell the two cases apart.
            if (dt.Rows.Count != 1)
            {
                // somehow the user was deleted before the action was processed
                logger.Error("ProcessEmployeeEvent_Default: Could not process employee " + e.OwnerKey.Index + ": count=" + dt.Rows.Count + " for event " + e.EventCode, null);
                ui.ShowMessage("Error Processing event");
                return null;
            }
            DataRow r = dt.Rows[0];
            // test classifications
            Employee.EClassification cl = r.IsNull("Classification") ? Employee.EClassification.eUnknown : (Employee.EClassification)(long)r["Classification"];
            // Only the worker, applicant and employee categories filter by classification; every
            // other category skips this test.
            switch (trigger.Category)
            {
                case ECategories.eWorker:
                    // The worker category accepts both employees and applicants, while the two
                    // cases below each accept only their own classification.
                    if (cl != Employee.EClassification.eEmployee && cl != Employee.EClassification.eApplicant)
                    {
                        logger.Debug("Worker classification test failed");
                        ui.ClearMessage();
                        return null;
                    }
                    break;
                case ECategories.eApplicant:
                    if (cl != Employee.EClassification.eApplicant)
                    {
                        logger.Debug("Applicant classification test failed");
                        ui.ClearMessage();
                        return null;
                    }
                    break;
                case ECategories.eEmployee:
                    if (cl != Employee.EClassification.eEmployee)
                    {
                        logger.Debug("Employee classification test failed");
                        ui.ClearMessage();
                        return null;
                    }
                    break;
            }
            if (trigger.CriteriaKey != null)
            {
                ui.ShowMessage("Checking Criteria");
                // The debug evaluation log is written to the logger only when the criteria fail,
                // to explain why the event was dropped.
                EvalLog log = new EvalLog(EvalLog.ELogType.eDebug);
                Criteria c = new Criteria(mConnMgr, trigger.CriteriaKey);
                bool ret = c.Evaluate(mConnMgr, e.OwnerKey, log, null);
                ui.ClearMessage();
                if (!ret)
                {
                    logger.Debug("Criteria Failed: " + log.Data);
                    return null;
                }
            }
            // Trigger conditions are checked after the criteria, using the event code, the
            // employee key, up to two condition keys with their owners, and the event's foreign
            // key.
            if (!TriggerConditions.MeetsConditions(mConnMgr,
                (Employee.EEvents)e.EventCode,
                e.OwnerKey,
                trigger.Cond1Key, trigger.Cond1Owner,
                trigger.Cond2Key, trigger.Cond2Owner,
                e.ForeignKey, e.ForeignOwner))
            {
                ui.ClearMessage();
                logger.Debug("Conditions test failed");
                return null;
            }
            // This is the default five-column layout. fields and fu stay null unless an event case
            // below builds its own layout, and they are then filled together further down.
            string[] cols = new string[] { "Employee ID", "Employee Name", "Division", "Comments", "Actions" };
            string[] fields = null;
            EFieldUsage[] fu = null;
            // FixString is applied to the event comments here, but examiner-location events
            // overwrite this value with the unmodified comments.
            string comments = FixString(e.Comments);
            string eventDetails = null;
            PrimaryKey divKey = null;
            PrimaryKey[] divs = null;

            // The unboxing cast assumes COUNT(*) comes back as a 64-bit integer. When the count is
            // above zero, divs lists every alternate division and is passed on to the result.
            if ((long)r["CountAltDivs"] > 0)
            {
                sql = "SELECT FK_Divisions FROM altdivisions WHERE FK_Employees=@FK_Employees";
                q = new Query(this.mConnMgr, sql, "altdivisions", false);
                q.AddInputParameter("@FK_Employees", e.OwnerKey);
                dt = q.Run();
                q.Close(); ;
                divs = new PrimaryKey[dt.Rows.Count];
                for (int i = 0; i < dt.Rows.Count; ++i)
                    divs[i] = new PrimaryKey(dt.Rows[i], "FK_Divisions", PrimaryKey.EOwner.eUnknown);
            }
            switch ((Employee.EEvents)e.EventCode)
            {
                // Division assignment events report against the division named in the event, not
                // the employee's home division.
                case Employee.EEvents.eAssignedDivision:
                case Employee.EEvents.eUnassignedDivision:
                    if (e.ForeignOwner == PrimaryKey.EOwner.eDivision)
                        divKey = e.ForeignKey;
                    break;
                case Employee.EEvents.eLMCheckRequest:
                case Employee.EEvents.eLMEmployeeAdded:
                case Employee.EEvents.eLMEmployeeRemoved:
                    if (e.ForeignOwner == PrimaryKey.EOwner.eLMEmp)
                        divKey = Query.QuickQuery(mConnMgr, e.ForeignKey, "lm_emps", "FK_Divisions", divKey);
                    break;
                case Employee.EEvents.eDeductionAdded:
                    // Deduction checks use the home division. When the employee has no alternate
                    // divisions, divs becomes a one-element array, so every division the employee
                    // belongs to is checked.
                    divKey = new PrimaryKey(r, "FK_Divisions", PrimaryKey.EOwner.eUnknown);
                    if (divs == null)
                    {
                        divs = new PrimaryKey[1];
                        divs[0] = divKey;
                    }
                    // The returned text, which may be null, becomes the result's EventDetails and
                    // reports any deduction code missing from the external database.
                    eventDetails = ValidateDeductionAdded(e, divs, r["EmployeeID"] as string, logger);
                    break;
                case Employee.EEvents.eAuthorizationGranted:
                case Employee.EEvents.eAuthorizationDenied:
                case Employee.EEvents.eAuthorizationSuspended:
                case Employee.EEvents.eAuthorizationRemoved:
                case Employee.EEvents.eAuthorizationAutoSuspended:
                case Employee.EEvents.eAuthorizationExpiration:
                case Employee.EEvents.eAuthorizationExpired:
                    // Authorization events with a matching authorization row switch to a
                    // six-column layout. If no single row is found, the default layout is used
                    // instead.
                    if (e.ForeignKey != null && e.ForeignOwner == PrimaryKey.EOwner.eAuthorization)
                    {
                        sql = "SELECT Descr, Comment, Exp FROM authorizations INNER JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index WHERE authorizations.PK_Index=@PK_Index";
                        q = new Query(mConnMgr, sql, "authorizations", false);
                        q.AddInputParameter("@PK_Index", e.ForeignKey);
                        dt = q.Run();
                        q.Close();
                        if (dt.Rows.Count == 1)
                        {
                            // This layout has no eDivision column, so the division-name pass below
                            // leaves every field untouched.
                            cols = new String[] { "Employee ID", "Employee Name", "Authorization", "Comments", "Expiration", "Actions" };
                            comments = string.Format("{0}<br />{1}", dt.Rows[0]["Descr"], dt.Rows[0]["Comment"]);
                            fields = new String[] {
                                r["EmployeeID"] as string,
                                string.Format("{2}, {0} {1}", r["FirstName"], r["MiddleName"], r["LastName"]),
                                dt.Rows[0]["Descr"] as string,
                                dt.Rows[0]["Comment"] as string,
                                dt.Rows[0].IsNull("Exp") ? "none" : ((DateTime)dt.Rows[0]["Exp"]).ToShortDateString(),
                                ""
                            };
                            fu = new EFieldUsage[] {
                                EFieldUsage.eEmployeeID,
                                EFieldUsage.eName,
                                EFieldUsage.eUnknown,
                                EFieldUsage.eComments,
                                EFieldUsage.eUnknown,
                                EFieldUsage.eActions
                            };
                        }
                    }
                    break;
                case Employee.EEvents.eExaminerLocationAdded:
                case Employee.EEvents.eExaminerLocationChanged:
                case Employee.EEvents.eExaminerLocationDeleted:
                    // Examiner-location events keep their comments as stored, without the
                    // FixString processing.
                    comments = e.Comments;
                    break;
            }
            // Any event that did not choose a division falls back to the employee's home division
            // from the first query.
            if (divKey == null)
                divKey = new PrimaryKey(r, "FK_Divisions", PrimaryKey.EOwner.eUnknown);
            if (fields == null)
            {
                // Index 2 is left empty here and filled with the division name below, because its
                // usage entry is eDivision.
                fields = new string[] {
                    r["EmployeeID"] as string,
                    string.Format("{2}, {0} {1}", r["FirstName"], r["MiddleName"], r["LastName"]),
                    "",
                    comments,
                    ""
                };
                fu = new EFieldUsage[] {
                    EFieldUsage.eEmployeeID,
                    EFieldUsage.eName,
                    EFieldUsage.eDivision,
                    EFieldUsage.eComments,
                    EFieldUsage.eActions
                };
            }

            TriggerResult tr = new TriggerResult();
            tr.EventName = evMsg;
            tr.EventDetails = eventDetails;
            tr.Division = divKey;
            tr.Divisions = divs;
            tr.Row = new TriggerResultRow();
            tr.Row.Key = e.OwnerKey;
            tr.Row.KeyOwner = e.Owner;
            tr.Columns = cols;
            tr.Row.Fields = fields;
            tr.Row.FieldUsage = fu;
            // The actions column is taken to be the last field: 4 for the five-column layout and 5
            // for the authorization layout.
            tr.Row.ActionsField = tr.Row.Fields.Length - 1;

            if (divKey != null) // set the division name in there
            {
                int i = 0;
                // fields and fu are built in step, so the index of each eDivision usage entry also
                // locates its text field; for example, index 2 of the default layout receives the
                // division's Name, or "" when no row is found.
                foreach (EFieldUsage f in fu)
                {
                    if (f == EFieldUsage.eDivision)
                        tr.Row.Fields[i] = Query.QuickQuery(mConnMgr, divKey, "divisions", "Name", "");
                    ++i;
                }
            }
            ui.ClearMessage();
            logger.Debug("Completed processing event");
            return new TriggerResult[] { tr };
        }

        /// <summary>
        /// Returns a message when the deduction code cannot be verified, or null when there is
        /// nothing to report. Each listed division is checked against an external SQL Server
        /// database.
        /// </summary>
        string ValidateDeductionAdded(Event e, PrimaryKey[] divs, string inEmployeeID, Logger logger)
        {
            // Events that do not point at an employee deduction record cannot be verified, so a
            // fixed notice is returned in place of a check.
            if (e.ForeignKey == null || e.ForeignOwner != PrimaryKey.EOwner.eDeduction)
                return "Deduction recorded using old version of HQ.  Denali cannot be verified.";
            // The WHERE clause is qualified with empdeductions because both joined tables have key
            // columns.
            string sql = "SELECT Name, DedCode, Deduction FROM empdeductions LEFT JOIN deductiontypes ON empdeductions.FK_DeductionTypes=deductiontypes.PK_Index "
                + "WHERE empdeductions." + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, sql, "deductiontypes", false);
            e.ForeignKey.AddWhereParms(q);
            DataTable dt = q.Run();
            if (dt.Rows.Count == 0)
                return "Cannot retrieve deduction code";
            // Deduction types whose Deduction flag is not set are skipped without any external
            // lookup.
            if (!Query.ExtractBool(dt.Rows[0], "Deduction", false))
                return null;
            string dedCode = dt.Rows[0]["DedCode"] as string;
            // A missing or empty DedCode is logged as a warning and reported as no problem.
            if (dedCode == null || dedCode.Length < 1)
            {
                logger.Warning($"Deduction type {dt.Rows[0]["Name"]} does not have a valid dedcode", null);
                return null;
            }

            string eventDetails = null;
            // The database path, server name and credentials are read from server values, with the
            // second argument of each call passed as its fallback.
            string path = mConnMgr.GetServerValue("DenaliDatabase", "RPSDAT", false);
            Server s = new Server("CMSDENALIDB", mConnMgr.GetServerValue("DenaliServer", "CMSDENALIDB", false), (int?)null, false);
            // A count of zero means the employee has no row for this code in the external benefit
            // and deduction table.
            string countSql = "SELECT COUNT(*) FROM PR_EmployeeBenDed WHERE strEmployee=@strEmployee AND strCode=@strCode";
            // Without a division list, a single check runs against the server-wide database path.
            if (divs == null)
            {
                logger.Log("Accessing Denali DB " + path, null);
                Connection conn = Connection.Create(Connection.EConnProtocol.eSQLServer, s, mConnMgr.GetServerValue("DenaliUsername", "sa", false),
                    mConnMgr.GetServerValue("DenaliPassword", "<DENALI_PASSWORD>", false), path, false, null);
                Query qq = new Query(conn, countSql, "PR_EmployeeBenDed");
                qq.AddInputParameter("@strEmployee", inEmployeeID);
                qq.AddInputParameter("@strCode", dedCode);
                DataTable dds = qq.Run();
                qq.Close();
                if ((int)dds.Rows[0][0] == 0)
                    eventDetails = "Unassigned deduction code '" + dedCode + "'";
            }
            else
            {
                // Each division can name its own external database through PRBatchPath, and q is
                // reused with Reset for each division's lookup.
                sql = "SELECT PRBatchPath FROM divisions WHERE " + PrimaryKey.WhereClause;
                foreach (PrimaryKey d in divs)
                {
                    q.Reset(sql);
                    d.AddWhereParms(q);
                    dt = q.Run();
                    if (dt.Rows.Count == 0)
                        continue;
                    string dpath = dt.Rows[0]["PRBatchPath"] as string;
                    // The server-wide path is handed out only once. For divisions A and B with no
                    // PRBatchPath and C with path X, A is checked against the server-wide path, B
                    // is skipped because path is now null, and C is checked against X.
                    if (dpath == null)
                    {
                        dpath = path;
                        path = null;
                    }
                    if (dpath != null)
                    {
                        logger.Log("Accessing Denali DB " + dpath, null);
                        Connection conn = Connection.Create(Connection.EConnProtocol.eSQLServer, s, mConnMgr.GetServerValue("DenaliUsername", "sa", false),
                            mConnMgr.GetServerValue("DenaliPassword", "<DENALI_PASSWORD>", false), dpath, false, null);
                        Query qq = new Query(conn, countSql, "PR_EmployeeBenDed");
                        qq.AddInputParameter("@strEmployee", inEmployeeID);
                        qq.AddInputParameter("@strCode", dedCode);
                        DataTable dds = qq.Run();
                        qq.Close();
                        if ((int)dds.Rows[0][0] == 0)
                            eventDetails = $"Unassigned deduction code '{dedCode}' in {dpath}; {eventDetails ?? ""}";
                    }
                }
            }
            // The deductions query object is closed here, after it has also been reused for the
            // division lookups.
            q.Close();
            return eventDetails;
        }

        /// <summary>
        /// Builds a comment-only result with no key, division or details, for events that have no
        /// owner key.
        /// </summary>
        TriggerResult[] ProcessEmployeeEvent_OldStyle(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            string evMsg = Employee.EventMessage((Employee.EEvents)e.EventCode);
            logger.Debug("Processing Old Style Employee Event: " + evMsg);
            ui.ShowMessage("Processing Old Style Employee Event: " + evMsg);
            string[] cols = new string[] { "Comments", "Actions" };
            TriggerResult tr = new TriggerResult();
            tr.EventName = evMsg;
            tr.EventDetails = null;
            tr.Division = null;
            tr.Divisions = null;
            tr.Row = new TriggerResultRow();
            tr.Columns = cols;
            tr.Row.Fields = new string[] {
                    e.Comments,
                    ""};
            // The actions column is the second and last field.
            tr.Row.ActionsField = tr.Row.Fields.Length - 1;
            ui.ClearMessage();
            logger.Debug("Completed processing event");
            return new TriggerResult[] { tr };
        }

        /// <summary>
        /// Runs random-test selection and returns one result for each pool selection, or null when
        /// nothing was selected.
        /// </summary>
        TriggerResult[] ProcessEmployeeEvent_RandomTests(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            ui.ShowMessage("Checking for random tests");
            logger.Log("Checking for random tests", null);
            // StartSection is paired with StopSection on both exit paths below.
            logger.StartSection();
            List<RandomTests.TestSelection> selections = new List<RandomTests.TestSelection>();
            // An event owned by a random test type runs that single type; any other event runs the
            // scheduled selections.
            if (e.OwnerKey != null && e.Owner == PrimaryKey.EOwner.eRandomTestType)
            {
                logger.Debug("Running specific random test");
                RandomTests.RunRandomSelector(mConnMgr, e.OwnerKey, null, selections);
            }
            else
            {
                logger.Debug("Running scheduled random tests");
                RandomTests.RunAutoRandomSelector(mConnMgr, selections);
            }
            if (selections.Count == 0)
            {
                logger.Debug("No random tests found");
                logger.StopSection();
                return null;
            }
            logger.Debug("Found " + selections.Count + " random tests");


            string[] cols = new string[] { "Employee ID", "Employee Name", "Date Selected", "Actions" };
            // Every pool selection becomes its own result, so a run that selects from three pools
            // returns three results.
            TriggerResult[] res = new TriggerResult[selections.Count];
            int i = 0;
            foreach (RandomTests.TestSelection s in selections)
            {
                logger.Debug("Reporting on Pool " + s.Pool);
                TriggerResult tr = new TriggerResult();
                res[i++] = tr;
                // These results use the Rows list rather than the single Row used by the employee
                // builders, with one row per selected employee.
                tr.Rows = new List<TriggerResultRow>(s.Entries.Count);
                tr.Columns = cols;
                tr.EventName = "Random Testing Selection - " + s.Pool;
                // The details text carries today's date from the local clock, not the date stored
                // on each entry.
                tr.EventDetails = "This report lists the employees that have been selected for a random test in the pool '" + s.Pool + "' on " + System.DateTime.Now.ToShortDateString() + ".  Please complete these tests as quickly as possible.";
                tr.Division = s.Division;
                foreach (RandomTests.TestSelectionEntry ent in s.Entries)
                {
                    TriggerResultRow row = new TriggerResultRow();
                    tr.Rows.Add(row);
                    row.Key = ent.EmployeeKey;
                    row.KeyOwner = PrimaryKey.EOwner.eEmployee;
                    // The name is shown as "Last, First"; for example, FirstName Ann and LastName
                    // Lee gives "Lee, Ann".
                    row.Fields = new string[] {
                        ent.EmployeeID,
                        string.Format("{1}, {0}", ent.FirstName, ent.LastName),
                        ent.DateSelected.ToShortDateString(),
                        "" };
                    row.ActionsField = row.Fields.Length - 1;
                }

            }
            ui.ClearMessage();
            logger.StopSection();
            return res;
        }

        /// <summary>
        /// process the pre-processing events that are system related
        /// </summary>
        /// <param name="e"></param>
        /// <param name="logger"></param>
        private Boolean PreProcessGeneralEvent(IUserInterface ui, Event e, Logger logger)
        {
            ui.ShowMessage("PreProcessing General Event");
            Boolean res = true;
            switch ((EGeneralEvents)e.EventCode)
            {
                case EGeneralEvents.ePasswordResetRequest:
                    ProcessPwdResetEvent(ui, e, logger);
                    break;
                case EGeneralEvents.eTempPasswordRequest:
                    ProcessTempPwdEvent(ui, e, logger);
                    break;
                case EGeneralEvents.ePPTNewMessage:
                    PreProcessPPTNewMessage(ui, e, logger);
                    break;
            }
            ui.ClearMessage();
            return res;
        }

        /// <summary>
        /// process the events that are system related
        /// </summary>
        /// <param name="e"></param>
        /// <param name="logger"></param>
        private TriggerResult ProcessGeneralEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            ui.ShowMessage("Processing General Event");
            TriggerResult ret = null;
            switch ((EGeneralEvents)e.EventCode)
            {
                case EGeneralEvents.eArchiveGM:
                    ret = ProcessArchiveGMEvent(ui, e, trigger, logger);
                    break;
                case EGeneralEvents.ePPTNewMessage:
                    ret = ProcessPPTNewMessage(ui, e, trigger, logger);
                    break;
            }
            ui.ClearMessage();
            return ret;
        }

        /// <summary>
        /// Emails a new message, with its attachments, to each recipient who accepts forwarding,
        /// skipping the sender. Returns false only when the event has no owner key.
        /// </summary>
        private async Task<Boolean> PreProcessPPTNewMessage(IUserInterface ui, Event e, Logger logger)
        {
            PrimaryKey msgkey = e.OwnerKey;
            if (msgkey == null)
                return false;
            // Reads the message through its owner key and takes the first row returned.
            string sql = $"SELECT MessageText, Subject, `From`, Priority, ppt_messages.Status FROM ppt_messages WHERE {PrimaryKey.WhereClauseForTable("ppt_messages")}";
            Query q = new Query(mConnMgr, sql, "ppt_messages", false);
            msgkey.AddWhereParms(q);
            DataRow dr = (await q.RunAsync()).Rows[0];
            string subject = dr["Subject"] as string;
            string messagetext = dr["MessageText"] as string;
            // HTML encoding comes before the line-break replacement, so the inserted <br/> tags
            // are not escaped along with the text.
            messagetext = System.Net.WebUtility.HtmlEncode(messagetext);
            // CRLF is replaced first so that it becomes one break and not two; "a\r\nb" becomes
            // "a<br/>b".
            messagetext = messagetext.Replace("\r\n", "<br/>").Replace("\n", "<br/>").Replace("\r", "<br/>");
            // Priority is unboxed as a byte and Status as an int, so the column types must match
            // these casts exactly.
            MailPriority priority = (MailPriority)(byte)dr["Priority"];
            EStatus_APIMessage msgStatus = (EStatus_APIMessage)(int)dr["Status"];
            // From holds the key of a recipient row, and the sender's display name is found by
            // matching that key against the recipient list loaded below.
            PrimaryKey fromKey = new PrimaryKey(dr, "From", PrimaryKey.EOwner.eUnknown);
            string from = "";
            sql = $"SELECT ppt_recips.*, ppt_clientopts.Options AS ClientOptions FROM ppt_recips LEFT JOIN ppt_clientopts ON ppt_recips.FK_Person=ppt_clientopts.FK_Person AND ppt_recips.FO_Person=ppt_clientopts.FO_Person WHERE FK_PPTMessages=@FK_PPTMessages";
            q.Reset(sql);
            q.AddInputParameter("@FK_PPTMessages", msgkey);
            DataTable recipdt = await q.RunAsync();
            // Only the recipient whose row key equals From supplies the name. With no match, from
            // stays "" and the address below gets an empty display name.
            foreach (DataRow r in recipdt.Rows)
            {
                PrimaryKey pk = new PrimaryKey(r, PrimaryKey.EOwner.eUnknown);
                if (fromKey != pk)
                    continue;
                from = await GetName(new PrimaryKey(r, "FK_Person", PrimaryKey.EOwner.eUnknown), (PrimaryKey.EOwner)(int)r["FO_Person"]);
            }

            // The body embeds the message key in a MessageID line, which replies are expected to
            // keep unchanged.
            string body = "<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Transitional//EN' " +
                "'http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd'>" +
                "<html xmlns='http://www.w3.org/1999/xhtml' >" +
                "<head>" +
                "    <title>PPT Message</title>" +
                "</head>" +
                "<body>" +
                $"<p><b>From: {System.Net.WebUtility.HtmlEncode(from)}</b></p>" +
                $"<p>{messagetext}</p>" +
                $"<br/><br/>" +
                $"<small>MessageID:[{msgkey.Index}]</small> - <b>be sure to reply above this line</b><br/><br/>" +
                "<footer>" +
                "    <form id='headerimage' action=''>" +
                "        <table cellpadding='0' cellspacing='0' style='width: 400px; height: 55px'>" +
                "            <tr>" +
                "                <td width='100' style='border:none;'> <img src='https://portal.company.example/images/pptlogo.png' width='200px' alt='' style='height:55px'/> </td>" +
                "                <td width='100' style='border:none;'> <a href='https://www.company.example/'><img src='https://portal.company.example/images/companylogo.jpg' width='200px' alt='' style='height:53px'/></a> </td>" +
                "            </tr>" +
                "        </table>" +
                "    </form>" +
                $"<p>Thank you for choosing <a href='https://www.company.example/'>Sample Security Group, Inc.</a> " +
                $"This message is from the Probation Parole Tracker system.</p>" +
                $"<p>You may reply to this thread by replying to this email. Please be sure that the MessageID line above is included unchanged in any reply.</p>" +
                "</footer>" +
                "</body>" +
                "</html>";
            // Attachments are the documents owned by this message. They are loaded once and
            // attached to every email sent.
            sql = $"SELECT Filename, FileData FROM documents " +
                $"WHERE Owner=@Owner AND OwnerKey=@OWnerKey";
            q.Reset(sql);
            q.AddInputParameter("@Owner", (object)PrimaryKey.EOwner.ePPTMessage);
            q.AddInputParameter("@OWnerKey", msgkey);
            DataTable docdt = await q.RunAsync();
            // A single SMTP client and sender address are shared by every email sent for this
            // message.
            SmtpClient smtp = EmailManager.GetSMTPServer(mConnMgr);
            MailAddress fromAddr = new MailAddress("ppt@company.example", from);
            foreach (DataRow r in recipdt.Rows) //skip any PPT clients that have disabled forwarding
            {
                // A recipient is skipped when its own options carry OnlyForwardMessages, when its
                // client options lack ForwardMessages, when it is the sender, or when either
                // status is set.
                if ((((int)r["Options"]) & (int)(EPPTRecipOptions.OnlyForwardMessages)) != 0)
                    continue;
                // A recipient with no client options row is treated as having OnlyForwardMessages.
                EAccountOptions clientOptions = r.IsNull("ClientOptions") ? EAccountOptions.OnlyForwardMessages : (EAccountOptions)(int)r["ClientOptions"];
                if (!clientOptions.HasFlag(EAccountOptions.ForwardMessages))
                    continue;
                PrimaryKey pk = new PrimaryKey(r, PrimaryKey.EOwner.eUnknown);
                if (fromKey == pk)//we dont need to email sender.
                    continue;
                // Bitwise OR means an email goes out only when both the recipient's Status and the
                // message's Status are zero.
                if ((((int)r["Status"]) | ((int)msgStatus)) != 0//we dont need to email deleted messages
                )
                    continue;
                PrimaryKey recipkey = new PrimaryKey(r, "FK_Person", PrimaryKey.EOwner.eUnknown);
                PrimaryKey.EOwner recipowner = (PrimaryKey.EOwner)(int)r["FO_Person"];
                // A recipient with no email addresses is skipped, and one email is sent to each
                // address that is returned.
                var emails = await GetEmails(recipkey, recipowner);
                if (emails == null || emails.Count == 0)
                    continue;
                foreach (var em in emails)
                {
                    string name = em.Item1;
                    MailAddress toAddr = new MailAddress(em.Item2, name);
                    MailMessage email = new MailMessage(fromAddr, toAddr)
                    {
                        Subject = subject,
                        Body = body,
                        IsBodyHtml = true,
                        Priority = priority
                    };
                    foreach (DataRow doc in docdt.Rows)
                    {
                        // Each email gets new Attachment objects over new streams, so no
                        // attachment is shared between messages.
                        System.Net.Mail.Attachment a = new System.Net.Mail.Attachment(new MemoryStream((byte[])doc["FileData"]), doc["Filename"] as string);
                        email.Attachments.Add(a);
                    }
                    smtp.Send(email);
                }
            }
            // The query object is closed only after all three of its reused queries have run.
            q.Close();
            return true;
        }

        /// <summary>
        /// Returns a display name for a person of the given owner type, or null for any other owner
        /// type.
        /// </summary>
        private async Task<string> GetName(PrimaryKey personKey, PrimaryKey.EOwner personOwner)
        {
            switch (personOwner)
            {
                case PrimaryKey.EOwner.eContact:
                    return await GetNameForContact(personKey);
                case PrimaryKey.EOwner.eEmployee:
                    return await GetNameForEmployee(personKey);
                case PrimaryKey.EOwner.eUser:
                    return await GetNameForUser(personKey);
                case PrimaryKey.EOwner.ePPTAddress:
                    return await GetNameForPPTAddress(personKey);
            }
            return null;
        }

        /// <summary>
        /// Contact names are "FName LName", and null is returned when no contact matches.
        /// </summary>
        private async Task<string> GetNameForContact(PrimaryKey recipkey)
        {
            string sql = $"SELECT FName, LName FROM contacts WHERE {PrimaryKey.WhereClause}";
            Query q = new Query(mConnMgr, sql, "contacts", false);
            recipkey.AddWhereParms(q);
            DataTable dt = await q.RunAsync();
            q.Close();
            if (dt.Rows.Count == 0)
                return null;
            else
                return $"{dt.Rows[0]["FName"]} {dt.Rows[0]["LName"]}";
        }

        /// <summary>
        /// Employee names are "FirstName LastName", and null is returned when no employee matches.
        /// </summary>
        private async Task<string> GetNameForEmployee(PrimaryKey recipkey)
        {
            string sql = $"SELECT FirstName, LastName FROM employees WHERE {PrimaryKey.WhereClause}";
            Query q = new Query(mConnMgr, sql, "employees", false);
            recipkey.AddWhereParms(q);
            DataTable dt = await q.RunAsync();
            q.Close();
            if (dt.Rows.Count == 0)
                return null;
            else
                return $"{dt.Rows[0]["FirstName"]} {dt.Rows[0]["LastName"]}";
        }

        /// <summary>
        /// Returns the stored FullName, or null when no user matches.
        /// </summary>
        private async Task<string> GetNameForUser(PrimaryKey recipkey)
        {
            string sql = $"SELECT FullName FROM users WHERE {PrimaryKey.WhereClause}";
            Query q = new Query(mConnMgr, sql, "users", false);
            recipkey.AddWhereParms(q);
            DataTable dt = await q.RunAsync();
            q.Close();
            if (dt.Rows.Count == 0)
                return null;
            else
                return dt.Rows[0]["FullName"] as string;
        }

        /// <summary>
        /// Returns the address's FriendlyName, or null when no row matches.
        /// </summary>
        private async Task<string> GetNameForPPTAddress(PrimaryKey recipkey)
        {
            string sql = $"SELECT FriendlyName FROM ppt_addrs WHERE {PrimaryKey.WhereClause}";
            Query q = new Query(mConnMgr, sql, "ppt_addrs", false);
            recipkey.AddWhereParms(q);
            DataTable dt = await q.RunAsync();
            q.Close();
            if (dt.Rows.Count == 0)
                return null;
            else
                return dt.Rows[0]["FriendlyName"] as string;
        }

        /// <summary>
        /// Returns phone numbers for employees and scheduled polygraph records; any other owner
        /// type yields null rather than an empty list.
        /// </summary>
        private async Task<List<(string Name, string PhoneNum, string Tag, CountryCode cc)>> GetPhoneNums(PrimaryKey personkey, PrimaryKey.EOwner owner)
        {
            switch (owner)
            {
                case PrimaryKey.EOwner.eEmployee:
                    return await GetPhoneNumsForEmployee(personkey);
                case PrimaryKey.EOwner.eSchPolygraph:
                    return await GetPhoneNumsForSchPolygraph(personkey);
            }
            return null;
        }

        /// <summary>
        /// Builds one entry for each matching scheduled polygraph row, and an empty list when none
        /// match.
        /// </summary>
        private async Task<List<(string Name, string PhoneNum, string Tag, CountryCode cc)>> GetPhoneNumsForSchPolygraph(PrimaryKey schkey)
        {
            List<(string Name, string PhoneNum, string Tag, CountryCode cc)> res = new List<(string Name, string PhoneNum, string Tag, CountryCode cc)>();
            string sql = $"SELECT FirstName, LastName, PhoneNum, FK_CountryCode FROM sch_polygraph WHERE {PrimaryKey.WhereClause}";
            Query q = new Query(mConnMgr, sql, "sch_polygraph", false);
            schkey.AddWhereParms(q);
            DataTable dt = await q.RunAsync();
            q.Close();
            foreach (DataRow r in dt.Rows)
            {
                // Every number is tagged "cell", and a CountryCode is loaded from each row's
                // FK_CountryCode.
                var B = (name: $"{r["FirstName"]} {r["LastName"]}", PhoneNum: r["PhoneNum"] as string, Tag: "cell", cc: new CountryCode(mConnMgr, new PrimaryKey(r, "FK_CountryCode", PrimaryKey.EOwner.eUnknown), false));
                res.Add(B);
            }
            return res;
        }
    }
}
