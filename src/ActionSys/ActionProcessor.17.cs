/*
 * Builds per-division report results for triggers and, in ValidateLeaves, also corrects leave and
 * employee statuses in the database. GetDivisions loads the active divisions as parallel key and
 * name arrays. Each report method walks those divisions in order, runs one parameterized query per
 * division through mConnMgr, and can filter employees through a saved Criteria. It returns a
 * TriggerResult array whose index i always belongs to division i. Slots can stay null when a
 * division has nothing to report, and ValidateLeaves returns null outright when no division needed
 * any change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Microsoft.Extensions.Localization;
using NodaTime;
using NodaTime.Text;
using HQ.App;
using HQ.CriteriaSys;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using static HQ.ActionSys.ActionSys;

namespace HQ.ActionSys
{
    //---------------------------------------------
    //
    // ActionProcessor Class
    //
    //---------------------------------------------
    public partial class ActionProcessor : IDisposable
    {
        /// <summary>
        /// Returns the keys of all active divisions, ordered by Name, and hands back their names
        /// through outNames. Both arrays are filled at the same index, which every report method
        /// relies on to pair tKeys[i] with tNames[i]. With no active divisions both arrays are
        /// empty, so the callers loop zero times and return empty result arrays.
        /// </summary>
        PrimaryKey[] GetDivisions(out string[] outNames)
        {
            string tSql = "SELECT PK_Index, Name FROM divisions WHERE Active=@Active ORDER BY Name";
            Query tQuery = new Query(mConnMgr, tSql, "divisions");
            tQuery.AddInputParameter("@Active", true);
            // The rows come back as an in-memory DataTable, so the loop below reads them after the
            // query has already been closed.
            DataTable tTable = tQuery.Run();
            tQuery.Close();

            int i = 0;
            PrimaryKey[] tkeys = new PrimaryKey[tTable.Rows.Count];
            outNames = new string[tTable.Rows.Count];
            foreach (DataRow tRow in tTable.Rows)
            {
                // Key and name for a row go into the same index i. The arrays were sized to
                // Rows.Count, so i never runs past their ends.
                tkeys[i] = new PrimaryKey(tRow);
                outNames[i] = tRow["Name"] as string;
                i++;
            }

            return tkeys;
        }


        //////////////////////////////////////////////////////////////////////
        // Simple Report
        //////////////////////////////////////////////////////////////////////

        TriggerResult[] Process_SimpleReport(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            // Lists every non-terminated person of the trigger's category for each division,
            // optionally narrowed by the trigger's criteria. Unlike the other reports, it creates
            // a result for every division even when no one qualifies, so the returned array has no
            // null slots.
            string[] tNames;
            PrimaryKey[] tKeys = GetDivisions(out tNames);
            TriggerResult[] tResults = new TriggerResult[tKeys.Length];
            string[] tColumns = { "Employee ID", "Name", "Status", "Actions" };
            string tSql;
            DataTable tTable;
            TriggerResult tRes;
            string tEventName = "SimpleReport";

            Criteria tCriteria = null;
            EvalLog tLog = null;

            // The criteria are loaded once and reused for every division. tLog is created only
            // together with tCriteria, so later code checks tCriteria before it touches tLog.
            if (trigger.CriteriaKey != null)
            {
                tCriteria = new Criteria(mConnMgr, trigger.CriteriaKey);
                tLog = new EvalLog(EvalLog.ELogType.eNone);
            }

            for (int i = 0; i < tKeys.Length; i++)
            {
                // DISTINCT is needed because the LEFT JOIN to altdivisions can produce several
                // rows for one employee, for example one row per alternate division. Status below
                // eTerminated keeps only statuses that sort before terminated. The trailing AND is
                // completed by the classification clause appended in the switch below.
                tSql = "SELECT DISTINCT employees.PK_Index, FirstName, LastName, MiddleName, EmployeeID, Classification, Status " +
                       "FROM employees LEFT JOIN altdivisions ON altdivisions.FK_Employees=employees.PK_Index " +
                       "WHERE Status<@Status AND " +
                       "(employees.FK_Divisions=@FK_Divisions OR altdivisions.FK_Divisions=@FK_Divisions) AND ";

                // eWorker accepts both applicants and employees, while the other two categories
                // each accept one classification.
                switch (trigger.Category)
                {
                    case ECategories.eWorker:
                        tSql += "(Classification=@Applicant OR Classification=@Employee)";
                        break;
                    case ECategories.eApplicant:
                        tSql += "Classification=@Applicant";
                        break;
                    case ECategories.eEmployee:
                        tSql += "Classification=@Employee";
                        break;
                }

                tSql += " ORDER BY LastName, FirstName";

                // The SQL text differs per category, so a new Query is built on every division
                // pass instead of being reused.
                Query tQuery = new Query(mConnMgr, tSql, "employees");
                tQuery.AddInputParameter("@Status", (int) Employee.EStatus.eTerminated);
                tQuery.AddInputParameter("@FK_Divisions", tKeys[i]);

                // This switch must cover the same categories as the one that built the SQL, so
                // that every placeholder added there gets a parameter here. The eEmployee category
                // binds @Employee to EClassification.eWorker, matching the eWorker branch.
                switch (trigger.Category)
                {
                    case ECategories.eWorker:
                        tQuery.AddInputParameter("@Applicant", (int) Employee.EClassification.eApplicant);
                        tQuery.AddInputParameter("@Employee", (int) Employee.EClassification.eWorker);
                        if (tCriteria == null)
                        {
                            tEventName = "Worker Report";
                        }
                        else
                        {
                            tEventName = "Worker Report for " + tCriteria.Name;
                        }
                        break;
                    case ECategories.eApplicant:
                        tQuery.AddInputParameter("@Applicant", (int) Employee.EClassification.eApplicant);
                        if (tCriteria == null)
                        {
                            tEventName = "Applicant Report";
                        }
                        else
                        {
                            tEventName = "Applicant Report for " + tCriteria.Name;
                        }
                        break;
                    case ECategories.eEmployee:
                        tQuery.AddInputParameter("@Employee", (int) Employee.EClassification.eWorker);
                        if (tCriteria == null)
                        {
                            tEventName = "Employee Report";
                        }
                        else
                        {
                            tEventName = "Employee Report for " + tCriteria.Name;
                        }
                        break;
                }

                // The event name is the same for every division, so this message repeats once per
                // division pass.
                ui.ShowMessage("Gathering data for " + tEventName);
                tTable = tQuery.Run();
                tQuery.Close();

                // The result is stored before any rows are added, so a division with no matching
                // people still returns a result with an empty row list.
                tRes = new TriggerResult();
                tResults[i] = tRes;
                tRes.Columns = tColumns;
                tRes.Division = tKeys[i];

                if (tCriteria == null)
                {
                    tRes.EventDetails = "This report is for people assigned to the " + tNames[i] + " division.";
                }
                else
                {
                    tRes.EventDetails = "This report is for people assigned to the " + tNames[i] + " division who meet the criteria '" + tCriteria.Name + "'.";
                }

                tRes.EventName = tEventName;
                // Rows.Count is only a capacity hint, because rows that fail the criteria are
                // skipped and the final list can be shorter.
                tRes.Rows = new List<TriggerResultRow>(tTable.Rows.Count);

                ui.StartTask("Processing data for " + tEventName + "  [" + tNames[i] + "]", false);
                int j = 0;
                foreach (DataRow tRow in tTable.Rows)
                {
                    // The fraction is taken before j is incremented, so with 4 rows the progress
                    // reads 0, 0.25, 0.5 and 0.75 and never reaches 1 inside the loop. The loop
                    // body runs only when Count is above zero, so there is no division by zero.
                    ui.UpdateTask((double) j / tTable.Rows.Count);
                    j++;

                    PrimaryKey tKey = new PrimaryKey(tRow);
                    if (tCriteria != null)
                    {
                        // The log is reset before each evaluation so entries from the previous
                        // employee do not carry over.
                        tLog.Reset();
                        // People who fail the criteria are still counted in the progress bar but
                        // produce no row.
                        if (!tCriteria.Evaluate(mConnMgr, tKey, tLog, null))
                        {
                            continue;
                        }
                    }

                    TriggerResultRow tResRow = new TriggerResultRow();
                    tRes.Rows.Add(tResRow);
                    tResRow.Key = tKey;
                    tResRow.KeyOwner = PrimaryKey.EOwner.eEmployee;
                    // The field order matches tColumns. The name is formatted as "Last, First
                    // Middle", and a null MiddleName formats as empty, leaving a trailing space.
                    // The (long) unboxing cast requires Classification to arrive as a 64-bit
                    // integer; any other boxed type throws InvalidCastException.
                    tResRow.Fields = new string[]
                                         {
                                             tRow["EmployeeID"] as string,
                                             String.Format("{0}, {1} {2}", tRow["LastName"], tRow["FirstName"], tRow["MiddleName"]),
                                             Employee.Classification((Employee.EClassification) (long) tRow["Classification"]),
                                             ""
                                         };

                    // ActionsField points at the empty last field, index 3 here, which sits under
                    // the "Actions" column.
                    tResRow.ActionsField = tResRow.Fields.Length - 1;
                }
                // Ends the progress task started for this division, so every StartTask is paired
                // with a StopTask on each pass.
                ui.StopTask();
            }

            return tResults;
        }

        //////////////////////////////////////////////////////////////////////
        // CSReport
        //////////////////////////////////////////////////////////////////////

        TriggerResult[] Process_CSReport(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            // Reports open counseling statements (Closed false or null) of non-terminated
            // employees, one result per division. A division gets a result only if at least one
            // statement survives the criteria filter; otherwise its slot stays null.
            ui.ShowMessage("Checking Open Counseling Statements");
            logger.Log("Checking Open Counseling Statements");

            string[] tNames;
            PrimaryKey[] tKeys = GetDivisions(out tNames);
            TriggerResult[] tResults = new TriggerResult[tKeys.Length];
            string[] tColumns = { "Employee ID", "Name", "Summary", "Incident Date", "Actions" };

            // The same criteria and log pairing is used as in the simple report: the log exists
            // only when a criteria key is set.
            Criteria tCriteria = null;
            EvalLog tLog = null;

            if (trigger.CriteriaKey != null)
            {
                tCriteria = new Criteria(mConnMgr, trigger.CriteriaKey);
                tLog = new EvalLog(EvalLog.ELogType.eNone);
            }

            // The WHERE test on employees.Status also drops statements with no matching employee.
            // For those rows the LEFT JOIN leaves Status NULL, and a NULL comparison is never true
            // in SQL.
            string tSql = "SELECT FK_Employees, employees.FirstName, employees.LastName, employees.MiddleName, employees.EmployeeID, counselstmts.PK_Index, counselstmts.Summary, counselstmts.IncidentDate " +
                          "FROM counselstmts LEFT JOIN employees ON counselstmts.FK_Employees=employees.PK_Index WHERE FK_Divisions=@FK_Divisions AND (counselstmts.Closed=@Closed OR counselstmts.Closed IS NULL)" +
                          "   AND employees.Status<@Status";

            // One Query object serves all divisions. Each pass calls Reset with the same text
            // before re-adding the three parameters.
            Query tQuery = new Query(mConnMgr, tSql, "counselstmts");
             for (int i = 0; i < tKeys.Length; i++)
            {
                tQuery.Reset(tSql);
                tQuery.AddInputParameter("@Closed", false);
                tQuery.AddInputParameter("@FK_Divisions", tKeys[i]);
                tQuery.AddInputParameter("@Status", (int) Employee.EStatus.eTerminated);

                DataTable tTable = tQuery.Run();
                // With no rows, no result is created and tResults[i] keeps its default null.
                if (tTable.Rows.Count > 0)
                {
                    TriggerResult tRes = new TriggerResult();
                    tRes.Rows = new List<TriggerResultRow>();
                    tRes.Columns = tColumns;
                    tRes.Division = tKeys[i];
                    if (tCriteria == null)
                    {
                        tRes.EventDetails = "This report is for people assigned to the " + tNames[i] + " division who have open counseling statements.";
                    }
                    else
                    {
                        tRes.EventDetails = "This report is for people assigned to the " + tNames[i] + " division who meet the criteria '" + tCriteria.Name + "' and have open counseling statements.";
                    }
                    tRes.EventName = "Open Counseling Statements Report";

                    foreach (DataRow tRow in tTable.Rows)
                    {
                        // The employee key comes from FK_Employees. An employee with several open
                        // statements yields several rows, and the criteria are evaluated again for
                        // each of them.
                        PrimaryKey tKey = new PrimaryKey(tRow, "FK_Employees");
                        if (tCriteria != null)
                        {
                            tLog.Reset();
                            if (!tCriteria.Evaluate(mConnMgr, tKey, tLog, null))
                            {
                                continue;
                            }
                        }

                        TriggerResultRow tResRow = new TriggerResultRow();
                        tRes.Rows.Add(tResRow);
                        tResRow.Key = tKey;
                        tResRow.KeyOwner = PrimaryKey.EOwner.eEmployee;
                        // A null IncidentDate shows as "Unknown"; otherwise the date is formatted
                        // in the current culture's short date pattern.
                        tResRow.Fields = new string[]
                                             {
                                                 tRow["EmployeeID"] as string,
                                                 String.Format("{0}, {1} {2}", tRow["LastName"], tRow["FirstName"], tRow["MiddleName"]),
                                                 tRow["Summary"] as string,
                                                 tRow.IsNull("IncidentDate") ? "Unknown" : ((DateTime) tRow["IncidentDate"]).ToShortDateString(),
                                                 ""
                                             };
                        tResRow.ActionsField = tResRow.Fields.Length - 1;
                    }

                    // Storing only non-empty results means that a division whose statements all
                    // fail the criteria also leaves a null slot.
                    if (tRes.Rows.Count > 0)
                    {
                        tResults[i] = tRes;
                    }
                }
            }
            // Closed once after all divisions, because the same Query was reused across the loop.
            tQuery.Close();

            return tResults;
        }

        //////////////////////////////////////////////////////////////////////
        // IRReport
        //////////////////////////////////////////////////////////////////////

        TriggerResult[] Process_IRReport(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            // Same flow as the counseling statement report, but over open incident records. It
            // returns one result per division that has at least one open incident surviving the
            // criteria, and null slots elsewhere.
            ui.ShowMessage("Checking Open Incident Reports");
            logger.Log("Checking Open Incident Reports");

            string[] tNames;
            PrimaryKey[] tKeys = GetDivisions(out tNames);
            TriggerResult[] tResults = new TriggerResult[tKeys.Length];
            string[] tColumns = { "Employee ID", "Name", "Summary", "Incident Date", "Actions" };

            Criteria tCriteria = null;
            EvalLog tLog = null;

            if (trigger.CriteriaKey != null)
            {
                tCriteria = new Criteria(mConnMgr, trigger.CriteriaKey);
                tLog = new EvalLog(EvalLog.ELogType.eNone);
            }

            // Open means Closed is false or NULL. Incidents with no matching employee drop out
            // through the NULL comparison on employees.Status.
            string tSql = "SELECT FK_Employees, employees.FirstName, employees.LastName, employees.MiddleName, employees.EmployeeID, incidents.PK_Index, incidents.Summary, incidents.IncidentDate " +
                          "FROM incidents LEFT JOIN employees ON incidents.FK_Employees=employees.PK_Index WHERE FK_Divisions=@FK_Divisions AND (incidents.Closed=@Closed OR incidents.Closed IS NULL)" +
                          "   AND employees.Status<@Status";

            Query tQuery = new Query(mConnMgr, tSql, "counselstmts");
            for (int i = 0; i < tKeys.Length; i++)
            {
                tQuery.Reset(tSql);
                tQuery.AddInputParameter("@Closed", false);
                tQuery.AddInputParameter("@FK_Divisions", tKeys[i]);
                tQuery.AddInputParameter("@Status", (int) Employee.EStatus.eTerminated);

                DataTable tTable = tQuery.Run();
                // A division with no open incidents gets no result object at all.
                if (tTable.Rows.Count > 0)
                {
                    TriggerResult tRes = new TriggerResult();
                    tRes.Rows = new List<TriggerResultRow>();
                    tRes.Columns = tColumns;
                    tRes.Division = tKeys[i];
                    if (tCriteria == null)
                    {
                        tRes.EventDetails = "This report is for people assigned to the " + tNames[i] + " division who have open incident reports.";
                    }
                    else
                    {
                        tRes.EventDetails = "This report is for people assigned to the " + tNames[i] + " division who meet the criteria '" + tCriteria.Name + "' and have open incident reports.";
                    }
                    tRes.EventName = "Open Incident Reports";

                    foreach (DataRow tRow in tTable.Rows)
                    {
                        // Each incident row is filtered separately, so one employee can contribute
                        // several rows.
                        PrimaryKey tKey = new PrimaryKey(tRow, "FK_Employees");
                        if (tCriteria != null)
                        {
                            tLog.Reset();
                            if (!tCriteria.Evaluate(mConnMgr, tKey, tLog, null))
                            {
                                continue;
                            }
                        }

                        TriggerResultRow tResRow = new TriggerResultRow();
                        tRes.Rows.Add(tResRow);
                        tResRow.Key = tKey;
                        tResRow.KeyOwner = PrimaryKey.EOwner.eEmployee;
                        tResRow.Fields = new string[]
                                             {
                                                 tRow["EmployeeID"] as string,
                                                 String.Format("{0}, {1} {2}", tRow["LastName"], tRow["FirstName"], tRow["MiddleName"]),                                                 
                                                 tRow["Summary"] as string,
                                                 tRow.IsNull("IncidentDate") ? "Unknown" : ((DateTime) tRow["IncidentDate"]).ToShortDateString(),
                                                 ""
                                             };
                        tResRow.ActionsField = tResRow.Fields.Length - 1;
                    }

                    // A result whose rows were all removed by the criteria is discarded, leaving
                    // the slot null.
                    if (tRes.Rows.Count > 0)
                    {
                        tResults[i] = tRes;
                    }
                }
            }
            tQuery.Close();

            return tResults;
        }

        //////////////////////////////////////////////////////////////////////
        // OverdueInventoryReport
        //////////////////////////////////////////////////////////////////////
        TriggerResult[] ProcessOverdueInventoryReport(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            // Finds equipment checkouts that are past their expiry date or held by terminated
            // employees and groups consecutive rows per holder into one result row listing all
            // their items. A result is stored for every division with any matching checkout, even
            // if the criteria later filter out all of its groups.
            ui.ShowMessage("Processing overdue inventory");
            logger.Log("Processing overdue inventory");

            string[] tNames;
            PrimaryKey[] tKeys = GetDivisions(out tNames);
            TriggerResult[] tResults = new TriggerResult[tKeys.Length];
            // The escaped backslash gives the column header the literal text Name\ID, matching the
            // name-plus-ID cell built below.
            string[] tColumns = { "Name\\ID", "Status", "Term Date", "Equipment", "Actions" };

            Criteria tCriteria = null;
            EvalLog tLog = null;

            if (trigger.CriteriaKey != null)
            {
                tCriteria = new Criteria(mConnMgr, trigger.CriteriaKey);
                tLog = new EvalLog(EvalLog.ELogType.eNone);
            }

            // A checkout qualifies when it expired before today or its employee is terminated,
            // whatever its expiry date. The INNER JOIN drops checkouts whose equipment row is
            // missing. The ORDER BY keeps all rows for one holder adjacent, which the grouping
            // loop below depends on.
            string tSql = "SELECT eq_checkout.Quantity, eq_checkout.Date, eq_checkout.Exp,equipment.Descr, employees.LastName, employees.FirstName, employees.EmployeeID, employees.PK_Index AS EmployeeKey," +
                          "employees.Status, employees.Classification, employees.TermDate," +
                          "clients.Name AS ClientName, clients.PK_Index AS ClientKey," +
                          "contracts.Name AS ContractName, contracts.PK_Index AS ContractKey," +
                          "sites.Name AS SiteName, sites.PK_Index AS SiteKey " +
                          "FROM eq_checkout " +
                          "INNER JOIN equipment ON eq_checkout.FK_Equipment=equipment.PK_Index " +
                          "LEFT JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index " +
                          "LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index " +
                          "LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index " +
                          "LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index " +
                          "WHERE (eq_checkout.Exp<@CurDate OR employees.Status=@Status) AND employees.FK_Divisions=@FK_Divisions " +
                          "ORDER BY Employees.Status, LastName, FirstName, ClientName, ContractName, SiteName";

            Query tQuery = new Query(mConnMgr, tSql, "eq_checkout");
            for (int i = 0; i < tKeys.Length; i++)
            {
                tQuery.Reset(tSql);
                // DateTime.Today is local midnight, so a checkout expiring today is not yet
                // overdue.
                tQuery.AddInputParameter("@CurDate", DateTime.Today);
                tQuery.AddInputParameter("@Status", (int) Employee.EStatus.eTerminated);
                tQuery.AddInputParameter("@FK_Divisions", tKeys[i]);

                DataTable tTable = tQuery.Run();
                if (tTable.Rows.Count > 0)
                {
                    TriggerResult tRes = new TriggerResult();
                    // The slot is filled before grouping, so this division's result exists even if
                    // every group is later rejected by the criteria.
                    tResults[i] = tRes;
                    tRes.Columns = tColumns;
                    tRes.Division = tKeys[i];
                    if (tCriteria == null)
                    {
                        tRes.EventDetails = "This report is for people assigned to the " + tNames[i] + " division.";
                    }
                    else
                    {
                        tRes.EventDetails = "This report is for people assigned to the " + tNames[i] + " division who meet the criteria '" + tCriteria.Name + "'.";
                    }

                    tRes.EventName = "Overdue Inventory Report";
                    tRes.Rows = new List<TriggerResultRow>();

                    // tViolations only drives the progress fraction. It counts raw checkout rows,
                    // not the grouped result rows.
                    int tViolations = 0;
                    // Grouping state: the display name and source row of the group being built,
                    // and tSB, which holds that group's item lines.
                    string tLastEntityName = null;
                    DataRow tLastRow = null;
                    StringBuilder tSB = new StringBuilder();

                    ui.StartTask("Processing overdue inventory for " + tNames[i], false);
                    foreach (DataRow tRow in tTable.Rows)
                    {
                        ui.UpdateTask((double) tViolations / tTable.Rows.Count);
                        tViolations++;

                        // Display name priority is employee, then client, contract, site, and
                        // finally "unknown". An employee shows as, for example, "Smith, Jane<br
                        // />E12", with the HTML break placing the ID on a second line.
                        string tEntityName = "unknown";
                        if (!tRow.IsNull("LastName"))
                        {
                            tEntityName = String.Format("{0}, {1}<br />{2}", tRow["LastName"] as string, tRow["FirstName"] as string, tRow["EmployeeID"] as string);
                        }
                        else if (!tRow.IsNull("ClientName"))
                        {
                            tEntityName = tRow["ClientName"] as string;
                        }
                        else if (!tRow.IsNull("ContractName"))
                        {
                            tEntityName = tRow["ContractName"] as string;
                        }
                        else if (!tRow.IsNull("SiteName"))
                        {
                            tEntityName = tRow["SiteName"] as string;
                        }

                        // The first row seeds the group, so the comparison below does not flush an
                        // empty group.
                        if (tLastEntityName == null)
                        {
                            tLastEntityName = tEntityName;
                            tLastRow = tRow;
                        }

                        // A name change closes the previous group. It is written out using the
                        // previous group's first row for key, status and term date, and then a
                        // fresh builder starts. Grouping is by display text only, so two adjacent
                        // holders with identical text merge into one row.
                        if (String.Compare(tLastEntityName, tEntityName) != 0)
                        {
                            ProcessOneEmployeeEquipment(tLastEntityName, tLastRow, tCriteria, tLog, tSB, tRes);
                            tSB = new StringBuilder();

                            tLastEntityName = tEntityName;
                            tLastRow = tRow;
                        }

                        // Each checkout appends one line, for example "2 - Radio  Exp: <short
                        // date><br />", or "2 - Radio<br />" when Exp is null.
                        DateTime? tExp = tRow.IsNull("Exp") ? null : (DateTime?) tRow["Exp"];
                        tSB.AppendFormat("{0} - {1}{2}{3}<br />", tRow["Quantity"], tRow["Descr"], (!tExp.HasValue ? "" : "  Exp: "), (!tExp.HasValue ? "" : tExp.Value.ToShortDateString()));
                    }

                    // Flushes the last group, which the loop never closes. The surrounding check
                    // guarantees at least one row, so tLastEntityName is set by now.
                    ProcessOneEmployeeEquipment(tLastEntityName, tLastRow, tCriteria, tLog, tSB, tRes);

                    ui.StopTask();
                }
            }
            tQuery.Close();

            return tResults;
        }

        /// <summary>
        /// Adds one result row for a grouped holder. lastname carries the display text built by the
        /// caller, not just a last name. With no EmployeeKey the key stays null and the criteria
        /// are not applied, so client, contract and site groups are never filtered. KeyOwner is
        /// still set to eEmployee in that case.
        /// </summary>
        void ProcessOneEmployeeEquipment(string lastname, DataRow row, Criteria criteria, EvalLog evallog, StringBuilder items, TriggerResult res)
        {
            PrimaryKey tKey = null;
            if (!row.IsNull("EmployeeKey"))
            {
                tKey = new PrimaryKey(row, "EmployeeKey");
            }

            if (criteria != null && tKey != null)
            {
                evallog.Reset();
                // A holder who fails the criteria is dropped by returning before any row is added
                // to res.
                if (!criteria.Evaluate(mConnMgr, tKey, evallog, null))
                {
                    return;
                }
            }

            DateTime? tTermDate = null;

            // The term date is shown only for terminated employees with a non-null TermDate. The
            // (long) cast requires Status to arrive as a 64-bit integer.
            if (!row.IsNull("TermDate") && (Employee.EStatus) (long) row["Status"] == Employee.EStatus.eTerminated)
            {
                tTermDate = (DateTime) row["TermDate"];
            }

            TriggerResultRow tResRow = new TriggerResultRow();
            res.Rows.Add(tResRow);
            tResRow.Key = tKey;
            tResRow.KeyOwner = PrimaryKey.EOwner.eEmployee;
            // Fields follow the report's five columns. The equipment cell holds the HTML lines
            // accumulated by the caller.
            tResRow.Fields = new string[]
                                 {
                                     lastname,
                                     Employee.Status((Employee.EClassification) (long) row["Classification"], (Employee.EStatus) (long) row["Status"]),
                                     !tTermDate.HasValue ? "" : tTermDate.Value.ToShortDateString(),
                                     items.ToString(),
                                     ""
                                 };
            tResRow.ActionsField = tResRow.Fields.Length - 1;
        }

        //////////////////////////////////////////////////////////////////////
        // ValidateLeaves
        //////////////////////////////////////////////////////////////////////
        void CompleteLeave(NonQuery nq, PrimaryKey leaveKey, PrimaryKey empKey, bool inNotify)
        {
            // Marks one leave as completed using the key's generic WHERE clause. The shared
            // NonQuery is reset first so that text and parameters from an earlier statement are
            // not reused. When inNotify is true, it also saves an eLeaveEnded event against the
            // employee.
            string tSql = String.Format("UPDATE leaves SET Status=@Status WHERE {0}", PrimaryKey.WhereClause);
            nq.Reset(tSql);
            leaveKey.AddWhereParms(nq);
            nq.AddInputParameter("@Status", (int) Leave.EStatus.eCompleted);
            nq.Exec();

            if (inNotify)
            {
                Event tCommitEvent = new Event(Employee.EEvents.eLeaveEnded, empKey);
                tCommitEvent.Save(mConnMgr);
            }
        }

        /// <summary>
        /// Runs leave consistency rules per division and applies the fixes directly to the database
        /// while recording each change as a report row. Every update executes as soon as it is
        /// found, so the report describes changes already made rather than proposed ones. The rules
        /// run in a fixed order, and each later query sees the earlier rules' updates.
        /// </summary>
        TriggerResult[] ValidateLeaves(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            ui.ShowMessage("Checking Leaves");
            logger.Log("Checking Leaves");
            // StartSection is paired with the StopSection after the divisions loop, so the log
            // lines in between are grouped together.
            logger.StartSection();

            bool tFound = false;
            string[] tNames;
            PrimaryKey[] tKeys = GetDivisions(out tNames);
            TriggerResult[] tResults = new TriggerResult[tKeys.Length];

            // One NonQuery and one Query are shared by every rule and division. Each is reset
            // before use and closed once at the end.
            NonQuery tNonQuery = new NonQuery(mConnMgr);
            Query tQuery = new Query(mConnMgr, "", "leaves");

            for (int i = 0; i < tKeys.Length; i++)
            {
                bool tFoundDivision = false;

                // The result is built for every division but kept only if some rule changed
                // something (see tFoundDivision).
                TriggerResult tRes = new TriggerResult();
                tRes.Columns = new string[] { "Employee ID", "Employee", "Comments", "Actions" };
                tRes.Division = tKeys[i];
                tRes.EventDetails = "This report shows changes made to various leaves for employees assigned to " + tNames[i];
                tRes.EventName = "Leave Exception Report";
                // The capacity is 4. Only four sections are created; rows from the waiting-leave
                // rule join the fourth section.
                tRes.Sections = new List<TriggerResultSection>(4);

                PrimaryKey tNewKey;
                string tSql;
                TriggerResultSection tSec;

                //////////////////////////////////////////////////////////////////////
                // Rule: Cancelled leaves for terminated employees
                //////////////////////////////////////////////////////////////////////
                ui.ShowMessage("Checking leaves for terminated employees");
                logger.Log("Checking leaves for terminated employees");
                tSec = new TriggerResultSection();
                tRes.Sections.Add(tSec);
                tSec.Columns = tRes.Columns;
                tSec.Rows = new List<TriggerResultRow>();
                tSec.SectionDetails = "This section shows leaves that were cancelled for terminated employees, denied applicants, etc.";
                tSec.SectionName = "Leaves Cancelled for Terminated Employees";

                // Picks leaves whose status is at or below eActive in enum order and that belong
                // to terminated employees in this division.
                tSql = "SELECT leaves.PK_Index, leaves.FK_Employees, leaves.Comments, EndDate, LastName, FirstName, EmployeeID " +
                       "FROM leaves LEFT JOIN employees ON leaves.FK_Employees=employees.PK_Index WHERE leaves.Status<=@Status AND employees.Status=@EmpStatus" +
                       "   AND employees.FK_Divisions=@FK_Divisions";

                tQuery.Reset(tSql);
                tQuery.AddInputParameter("@Status", (int) Leave.EStatus.eActive);
                tQuery.AddInputParameter("@EmpStatus", (int) Employee.EStatus.eTerminated);
                tQuery.AddInputParameter("@FK_Divisions", tKeys[i]);
                DataTable tTable = tQuery.Run();

                foreach (DataRow tRow in tTable.Rows)
                {
                    PrimaryKey tEmpKey = new PrimaryKey(tRow, "FK_Employees");
                    // These leaves are completed without an event (inNotify is false). The rows
                    // were already read into tTable, so updating leaves does not disturb the loop.
                    CompleteLeave(tNonQuery, new PrimaryKey(tRow), tEmpKey, false);

                    TriggerResultRow tNewRow = new TriggerResultRow();
                    tSec.Rows.Add(tNewRow);
                    tNewRow.Fields = new string[] { tRow["EmployeeID"] as string, String.Format("{0}, {1}", tRow["LastName"], tRow["FirstName"]), tRow["Comments"] as string, "" };
                    tNewRow.ActionsField = tNewRow.Fields.Length - 1;
                    tNewRow.AddAction("Marked leave as complete");
                    tNewRow.Key = tEmpKey;
                    tNewRow.KeyOwner = PrimaryKey.EOwner.eEmployee;

                    tFoundDivision = true;
                }

                //////////////////////////////////////////////////////////////////////
                // Rule: Expired Leaves
                //////////////////////////////////////////////////////////////////////
                ui.ShowMessage("Checking for expired leaves");
                logger.Log("Checking for expired leaves");
                tSec = new TriggerResultSection();
                tRes.Sections.Add(tSec);
                tSec.Columns = tRes.Columns;
                tSec.Rows = new List<TriggerResultRow>();
                tSec.SectionDetails = "This section lists current leaves that have expired.";
                tSec.SectionName = "Expired Leaves";

                // Picks current leaves with a non-null EndDate before today, for any employee
                // status. Rule 1 ran first, so leaves it just completed are seen here with their
                // new status.
                tSql = "SELECT leaves.PK_Index, leaves.Comments, FK_Employees, EndDate, LastName, FirstName, EmployeeID " +
                       "FROM leaves LEFT JOIN employees ON leaves.FK_Employees=employees.PK_Index WHERE leaves.Status<=@Status AND EndDate IS NOT NULL AND EndDate<@Today" +
                       "   AND employees.FK_Divisions=@FK_Divisions";

                tQuery.Reset(tSql);
                tQuery.AddInputParameter("@Status", (int) Leave.EStatus.eActive);
                tQuery.AddInputParameter("@Today", DateTime.Today);
                tQuery.AddInputParameter("@FK_Divisions", tKeys[i]);
                tTable = tQuery.Run();

                foreach (DataRow tRow in tTable.Rows)
                {
                    PrimaryKey tEmpKey = new PrimaryKey(tRow, "FK_Employees");
                    // Expired leaves are completed with inNotify true, so each one also records an
                    // eLeaveEnded event.
                    CompleteLeave(tNonQuery, new PrimaryKey(tRow), tEmpKey, true);

                    TriggerResultRow tNewRow = new TriggerResultRow();
                    tSec.Rows.Add(tNewRow);
                    tNewRow.Fields = new string[] { tRow["EmployeeID"] as string, String.Format("{0}, {1}", tRow["LastName"], tRow["FirstName"]), tRow["Comments"] as string, "" };
                    tNewRow.ActionsField = tNewRow.Fields.Length - 1;
                    tNewRow.AddAction("Marked leave as complete");
                    tNewRow.Key = tEmpKey;
                    tNewRow.KeyOwner = PrimaryKey.EOwner.eEmployee;

                    tFoundDivision = true;
                }

                //////////////////////////////////////////////////////////////////////
                // Rule: Active employees with no leaves
                //////////////////////////////////////////////////////////////////////
                ui.ShowMessage("Reset Active Employees");
                logger.Log("Reset Active Employees");
                tSec = new TriggerResultSection();
                tRes.Sections.Add(tSec);
                tSec.Columns = tRes.Columns;
                tSec.Rows = new List<TriggerResultRow>();
                tSec.SectionDetails = "This section lists employees who were showing to be on leave but should no longer be on leave.";
                tSec.SectionName = "Reset Active Employees";

                // The correlated subquery counts, per on-leave worker, the leaves at or below
                // eActive. The count reflects any leaves completed by the two rules above.
                tSql = "SELECT employees.PK_Index, LastName, FirstName, EmployeeID," +
                       "(SELECT COUNT(*) FROM leaves WHERE leaves.FK_Employees=employees.PK_Index AND leaves.Status<=@Status) AS LeaveCount " +
                       "FROM employees WHERE Classification=@Classification AND employees.Status=@EmpStatus" +
                       "   AND employees.FK_Divisions=@FK_Divisions";

                tQuery.Reset(tSql);
                tQuery.AddInputParameter("@Status", (int) Leave.EStatus.eActive);
                tQuery.AddInputParameter("@EmpStatus", (int) Employee.EStatus.eOnLeave);
                tQuery.AddInputParameter("@Classification", (int) Employee.EClassification.eWorker);
                tQuery.AddInputParameter("@FK_Divisions", tKeys[i]);
                tTable = tQuery.Run();

                foreach (DataRow tRow in tTable.Rows)
                {
                    // COUNT is read through a (long) unboxing cast, so the provider must return it
                    // as a 64-bit integer. Only workers with zero such leaves are reset.
                    if ((long) tRow["LeaveCount"] == 0)
                    {
                        // The employee's own PK_Index row supplies the key used for both the
                        // update and the event.
                        tNewKey = new PrimaryKey(tRow);
                        tSql = String.Format("UPDATE employees SET Status=@Status WHERE {0}", PrimaryKey.WhereClause);
                        tNonQuery.Reset(tSql);
                        tNewKey.AddWhereParms(tNonQuery);
                        tNonQuery.AddInputParameter("@Status", (int) Employee.EStatus.eActive);
                        tNonQuery.Exec();

                        // We fake Active as "Ending Leave" simply because there isn't an event for active employees
                        Event tCommitEvent = new Event(Employee.EEvents.eLeaveEnded, tNewKey);
                        tCommitEvent.Save(mConnMgr);

                        TriggerResultRow tNewRow = new TriggerResultRow();
                        tSec.Rows.Add(tNewRow);
                        tNewRow.Fields = new string[] { tRow["EmployeeID"] as string, String.Format("{0}, {1}", tRow["LastName"], tRow["FirstName"]), "", "" };
                        tNewRow.ActionsField = tNewRow.Fields.Length - 1;
                        tNewRow.AddAction("Changed employee status to Active");
                        tNewRow.Key = tNewKey;
                        tNewRow.KeyOwner = PrimaryKey.EOwner.eEmployee;
                        tFoundDivision = true;
                    }
                }

                //////////////////////////////////////////////////////////////////////
                // Rule: On Leave employees without active leaves
                //////////////////////////////////////////////////////////////////////
                ui.ShowMessage("Reset On Leave Employees");
                logger.Log("Reset On Leave Employees");
                tSec = new TriggerResultSection();
                tRes.Sections.Add(tSec);
                tSec.Columns = tRes.Columns;
                tSec.Rows = new List<TriggerResultRow>();
                tSec.SectionDetails = "This section lists employees with active leaves who are not classified as on leave.";
                tSec.SectionName = "Reset On Leave Employees";


                // Picks leaves exactly at eActive whose worker's status sorts below eOnLeave. A
                // worker with two such leaves appears twice, gets updated twice, and receives two
                // events.
                tSql = "SELECT leaves.PK_Index, leaves.Comments, EndDate, FK_Employees, FirstName, LastName, EmployeeID" +
                       "   FROM leaves LEFT JOIN employees ON leaves.FK_Employees=employees.PK_Index WHERE leaves.Status=@Status AND employees.Status<@EmpStatus AND employees.Classification=@Classification" +
                       "   AND employees.FK_Divisions=@FK_Divisions";

                tQuery.Reset(tSql);
                tQuery.AddInputParameter("@Status", (int) Leave.EStatus.eActive);
                tQuery.AddInputParameter("@EmpStatus", (int) Employee.EStatus.eOnLeave);
                tQuery.AddInputParameter("@Classification", (int) Employee.EClassification.eWorker);
                tQuery.AddInputParameter("@FK_Divisions", tKeys[i]);
                tTable = tQuery.Run();

                foreach (DataRow tRow in tTable.Rows)
                {
                    PrimaryKey tEmpKey = new PrimaryKey(tRow, "FK_Employees");
                    tSql = String.Format("UPDATE employees SET Status=@Status WHERE {0}", PrimaryKey.WhereClause);
                    tNonQuery.Reset(tSql);
                    tEmpKey.AddWhereParms(tNonQuery);
                    tNonQuery.AddInputParameter("@Status", (int) Employee.EStatus.eOnLeave);
                    tNonQuery.Exec();

                    Event tCommitEvent = new Event(Employee.EEvents.eLeaveStarted, tEmpKey);
                    tCommitEvent.StartDate = DateTime.Today;
                    // The leave's EndDate is carried onto the event, and a missing EndDate becomes
                    // null.
                    tCommitEvent.EndDate = tRow.IsNull("EndDate") ? (DateTime?) null : (DateTime) tRow["EndDate"];
                    tCommitEvent.Save(mConnMgr);

                    TriggerResultRow tNewRow = new TriggerResultRow();
                    tSec.Rows.Add(tNewRow);
                    tNewRow.Fields = new string[] { tRow["EmployeeID"] as string, String.Format("{0}, {1}", tRow["LastName"], tRow["FirstName"]), tRow["Comments"] as string, "" };
                    tNewRow.ActionsField = tNewRow.Fields.Length - 1;
                    tNewRow.AddAction("Marked employee as On Leave");
                    tNewRow.Key = tEmpKey;
                    tNewRow.KeyOwner = PrimaryKey.EOwner.eEmployee;

                    tFoundDivision = true;
                }

                //////////////////////////////////////////////////////////////////////
                // Rule: Leaves in Waiting that should be activated
                //////////////////////////////////////////////////////////////////////
                tSql = "SELECT leaves.PK_Index, leaves.Comments, EndDate, FK_Employees, FirstName, LastName, EmployeeID" +
                       "   FROM leaves LEFT JOIN employees ON leaves.FK_Employees=employees.PK_Index WHERE leaves.Status=@Status AND employees.Status<@EmpStatus AND employees.Classification=@Classification" +
                       "   AND employees.FK_Divisions=@FK_Divisions AND leaves.StartDate<=@Today AND leaves.EndDate>@Today";

                tQuery.Reset(tSql);
                tQuery.AddInputParameter("@Status", (int) Leave.EStatus.eWaiting);
                tQuery.AddInputParameter("@EmpStatus", (int) Employee.EStatus.eOnLeave);
                tQuery.AddInputParameter("@Classification", (int) Employee.EClassification.eWorker);
                tQuery.AddInputParameter("@FK_Divisions", tKeys[i]);
                tQuery.AddInputParameter("@Today", DateTime.Today);
                tTable = tQuery.Run();

                foreach (DataRow tRow in tTable.Rows)
                {
                    PrimaryKey tEmpKey = new PrimaryKey(tRow, "FK_Employees");
                    // The employee is set on leave first, then the leave itself is moved from
                    // waiting to active.
                    tSql = String.Format("UPDATE employees SET Status=@Status WHERE {0}", PrimaryKey.WhereClause);
                    tNonQuery.Reset(tSql);
                    tEmpKey.AddWhereParms(tNonQuery);
                    tNonQuery.AddInputParameter("@Status", (int) Employee.EStatus.eOnLeave);
                    tNonQuery.Exec();

                    PrimaryKey tLeaveKey = new PrimaryKey(tRow);
                    tSql = String.Format("UPDATE leaves SET Status=@Status WHERE {0}", PrimaryKey.WhereClause);
                    tNonQuery.Reset(tSql);
                    tLeaveKey.AddWhereParms(tNonQuery);
                    tNonQuery.AddInputParameter("@Status", (int) Leave.EStatus.eActive);
                    tNonQuery.Exec();

                    // The event starts today rather than at the leave's StartDate, and its end
                    // copies the leave's EndDate.
                    Event tCommitEvent = new Event(Employee.EEvents.eLeaveStarted, tEmpKey);
                    tCommitEvent.StartDate = DateTime.Today;
                    tCommitEvent.EndDate = (DateTime) tRow["EndDate"];
                    tCommitEvent.Save(mConnMgr);

                    TriggerResultRow tNewRow = new TriggerResultRow();
                    tSec.Rows.Add(tNewRow);
                    tNewRow.Fields = new string[] { tRow["EmployeeID"] as string, String.Format("{0}, {1}", tRow["LastName"], tRow["FirstName"]), tRow["Comments"] as string, "" };
                    tNewRow.ActionsField = tNewRow.Fields.Length - 1;
                    tNewRow.AddAction("Marked employee as On Leave");
                    tNewRow.AddAction("Marked leave as processing");
                    tNewRow.Key = tEmpKey;
                    tNewRow.KeyOwner = PrimaryKey.EOwner.eEmployee;
                    tFoundDivision = true;
                }


                // tFound records whether any division at all had changes and decides between
                // returning the array and returning null.
                if (tFoundDivision)
                {
                    tFound = true;
                    tResults[i] = tRes;
                }
            }

            // Both shared commands are closed only after every division and rule has run.
            tNonQuery.Close();
            tQuery.Close();

            logger.Log("Leave Checks complete");
            logger.StopSection();

            ui.ClearMessage();

            // When nothing changed anywhere, null is returned instead of an array of null slots.
            if (!tFound)
            {
                return null;
            }

            return tResults;
        }
    }
}
