/*
 * Runs scheduled checks for each division and builds report data, and some checks also change
 * records: sites whose end date has passed are made inactive, overdue normal contracts are
 * completed, lapsed authorizations are marked expired and zero-balance deductions are marked
 * complete. Each check queries through the shared mConnMgr, turns matching rows into
 * TriggerResultRow objects whose last field is an empty Actions cell indexed by ActionsField, and
 * adds a TriggerResultSection or TriggerResult only when it has rows. Progress is shown with
 * StartTask, then UpdateTask per row, then StopTask; methods that return early on an empty query
 * do so before StartTask, so no StopTask is owed. Several methods reuse one Query by calling Reset
 * before binding new parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Ionic.Zip;
using HQ;

namespace HQ.ActionSys
{
    //**********************************************************************
    /// <include file='DocActionProcessor.xml' path='docs/constructor[@name="Constructor"]/doc/*'/>
    //**********************************************************************
    public partial class ActionProcessor : IDisposable
    {
        //******************************************************************
        private void VerifySiteExpirations(PrimaryKey inDiv, TriggerResult res, IUserInterface ui, Event e,
                        TriggerData trigger, HQ.App.Logger logger)
        //******************************************************************
        {
            // Reports sites of one division that start within the next 30 days or end within the
            // next 30 days, and retires active sites whose end date has already passed, adding a
            // "Site Start-Up" and a "Site Ending" section to res.
            ui.ShowMessage("Verifying Site Expirations");

            // The look-ahead limit shared by the query and the end-date test below; it is 30 days
            // after today, and the query compares against it with a strict less-than.
            DateTime when = DateTime.Today.AddDays(30);

            // The first OR branch finds sites starting after today but before the limit; the
            // second finds active sites whose end date is before the limit, including ones already
            // past, which is how overdue sites reach the retire step.
            string cmd = "SELECT sites.PK_Index, sites.Name, sites.StartDate_, sites.EndDate_,"   // 0,1,2,3
            + "contracts.Name AS ContractName, clients.Name AS ClientName "                  // 4,5
            + "FROM sites INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index "
            + "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE clients.FK_Divisions=@FK_Divisions "
            + "   AND ((sites.StartDate_ IS NOT NULL AND sites.StartDate_>@Today AND sites.StartDate_<@SD) "
            + "      OR (sites.EndDate_ IS NOT NULL AND sites.EndDate_<@SD AND sites.Status=@Status)) "
            + "ORDER BY sites.StartDate_ DESC, sites.EndDate_ DESC";

            Query q = new Query(mConnMgr, cmd, "sites", false);
            q.AddInputParameter("@FK_Divisions", inDiv);
            q.AddInputParameter("@Today", DateTime.Today);
            q.AddInputParameter("@SD", when);
            // Status is bound only to the end-date branch, so a site retired below stops matching
            // that branch on later runs and is reported as ending just once after it lapses.
            q.AddInputParameter("@Status", Site.EStatus.eActive);
            DataTable table = q.Run();
            q.Close();

            // Returning here, before StartTask, leaves no progress task open.
            if (table.Rows.Count == 0)
                return;     // no rows...

            ui.StartTask("Verifying Site Expirations", false);
            TriggerResultSection crSec = new TriggerResultSection {
                Rows = new List<TriggerResultRow>(),
                Columns = new string[] { "Date", "Site", "Contract", "Client", "Actions" },
                SectionName = "Site Start-Up",
                SectionDetails = "This section details sites that are about to begin." };
            TriggerResultSection erSec = new TriggerResultSection {
                Rows = new List<TriggerResultRow>(),
                Columns = new string[] { "Date", "Site", "Contract", "Client", "Actions" },
                SectionName = "Site Ending",
                SectionDetails = "This section details sites that are about to end." };
            int i = 0;

            foreach (DataRow row in table.Rows)
            {
                // i is post-incremented, so with 4 rows the reported fractions are 0, 0.25, 0.5
                // and 0.75; the bar never reaches 1 before StopTask.
                ui.UpdateTask(((double)(i++)) / table.Rows.Count);
                string msg = string.Format("Site: {0}  Contract: {1}  Client: {2}",
                                row["Name"], row["ContractName"], row["ClientName"]);

                // A null start date skips straight to the end-date checks, so sites matched only
                // by the end branch still get reported.
                if (!row.IsNull("StartDate_"))
                {
                    DateTime sD = (DateTime)row["StartDate_"];

                    // Only "after today" is tested here because the query already bounded the
                    // start date; the continue below means a site with a future start is listed
                    // once as start-up and is never retired in the same pass, even if its end date
                    // is also near.
                    if (sD > DateTime.Today)
                    {
                        TriggerResultRow r = new TriggerResultRow
                        {
                            Fields = [
                                				sD.ToShortDateString(),
                				row["Name"] as string,
                				row["ContractName"] as string,
                				row["ClientName"] as string,
                				""
                			],
                            Key = new PrimaryKey(row),
                            KeyOwner = PrimaryKey.EOwner.eContract
                        };
                        // Points at the trailing empty field, index 4 for these five-column rows,
                        // where actions are shown.
                        r.ActionsField = r.Fields.Length - 1;
                        crSec.Rows.Add(r);
                        continue;       // skip the rest
                    }
                }

                // End-date handling applies to rows with no start date or with a start date that
                // is today or earlier.
                if (!row.IsNull("EndDate_"))
                {
                    var eD = (DateTime)row["EndDate_"];
                    // A site ending 10 days from now (or 5 days ago) is listed under "Site
                    // Ending"; the query's bound was strict, so every non-null end date here
                    // already satisfies this test.
                    if (eD <= when)
                    {
                        TriggerResultRow r = new TriggerResultRow
                        {
                            Fields = [
                                				eD.ToShortDateString(),
                				row["Name"] as string,
                				row["ContractName"] as string,
                				row["ClientName"] as string,
                				""
                			],
                            Key = new PrimaryKey(row),
                            KeyOwner = PrimaryKey.EOwner.eContract
                        };
                        r.ActionsField = r.Fields.Length - 1;
                        erSec.Rows.Add(r);
                    }

                    // An end date 3 days in the past both lists the site above and sets it
                    // inactive here in the same pass; a site ending today is listed but not yet
                    // retired.
                    if (eD < DateTime.Today)
                    {
                        // retired
                        cmd = "UPDATE sites SET Status=@Status WHERE PK_Index=@PK_Index";
                        // A separate NonQuery is opened and closed for every retired site.
                        var nq = new NonQuery(mConnMgr, cmd);
                        nq.AddInputParameter("@Status", Site.EStatus.eInactive);
                        nq.AddInputParameter("@PK_Index", row["PK_Index"]);
                        nq.Run();
                        nq.Close();
                    }
                }
            }

            // Sections are added only when non-empty, start-up before ending, so res may gain
            // zero, one or two sections.
            if (crSec.Rows.Count > 0)
                res.Sections.Add(crSec);
            if (erSec.Rows.Count > 0)
                res.Sections.Add(erSec);

            ui.StopTask();
        }
        //******************************************************************
        private void VerifyContractExpirations(PrimaryKey inDiv, TriggerResult res, IUserInterface ui, Event e,
                        TriggerData trigger, HQ.App.Logger logger)
        //******************************************************************
        {
            // Reports contracts of one division whose status lies strictly between pending and
            // completed, sorting them into start-up, ending-soon and expired sections, and marks
            // overdue normal contracts as completed.
            ui.ShowMessage("Verifying Contract Expirations");

            DateTime when = DateTime.Today.AddDays(30);

            // Same 30-day window as for sites: a start date after today and before the limit, or
            // an end date before the limit, with the status range applied to both branches.
            string cmd = "SELECT contracts.PK_Index, contracts.Name, StartDate, EndDate, contracts.Status, clients.Name AS ClientName " +
            "FROM contracts INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE clients.FK_Divisions=@FK_Divisions " +
            "   AND (contracts.Status>@Pending AND contracts.Status<=@Status) " +
            "   AND ((StartDate>@Today AND StartDate<@SD) " +
            "      OR (EndDate<@SD)) ORDER BY StartDate DESC, EndDate DESC";

            Query q = new Query(mConnMgr, cmd, "contracts", false);
            q.AddInputParameter("@FK_Divisions", inDiv);
            q.AddInputParameter("@Pending", (int)Contract.EStatus.ePending); // redundant but precise
            // One below eCompleted, so together with the >@Pending test only statuses strictly
            // between pending and complete are selected; this is why an expired contract is closed
            // once and never reported again.
            q.AddInputParameter("@Status", (int)Contract.EStatus.eCompleted - 1);
            q.AddInputParameter("@Today", DateTime.Today);
            q.AddInputParameter("@SD", when);
            DataTable table = q.Run();
            q.Close();

            // Returning before StartTask leaves no open progress task.
            if (table.Rows.Count == 0)
                return;     // no rows...

            ui.StartTask("Verifying Contract Expirations", false);
            TriggerResultSection crSec = new TriggerResultSection {
                Rows = new List<TriggerResultRow>(),
                Columns = new string[] { "Date", "Contract", "Client", "Actions" },
                SectionName = "Contract Start-Up",
                SectionDetails = "This section details contracts that are about to begin." };
            TriggerResultSection erSec = new TriggerResultSection {
                Rows = new List<TriggerResultRow>(),
                Columns = new string[] { "Date", "Contract", "Client", "Actions" },
                SectionName = "Contract Ending Expirations",
                SectionDetails = "This section details contracts that are about to end." };
            TriggerResultSection pSec = new TriggerResultSection {
                Rows = new List<TriggerResultRow>(),
                Columns = new string[] { "Date", "Contract", "Client", "Actions" },
                SectionName = "Contract Expirations",
                SectionDetails = "This section details contracts that have been marked completed." };
            int i = 0;

            foreach (DataRow row in table.Rows)
            {
                // Post-increment progress as in the site check: fractions start at 0 and stay
                // below 1.
                ui.UpdateTask(((double)(i++)) / table.Rows.Count);

                // A null start date becomes DateTime.MinValue, which is never after today, so such
                // contracts always fall to the status test.
                var sD = row.IsNull("StartDate") ? DateTime.MinValue : (DateTime)row["StartDate"];
                if (sD > DateTime.Today)
                {
                    TriggerResultRow r = new TriggerResultRow
                    {
                        Fields = [
                            				sD.ToShortDateString(),
                			row["Name"] as string,
                			row["ClientName"] as string,
                			""
                		],
                        Key = new PrimaryKey(row),
                        KeyOwner = PrimaryKey.EOwner.eContract
                    };
                    r.ActionsField = r.Fields.Length - 1;
                    crSec.Rows.Add(r);
                }
                else if ((int)row["Status"] == (int)Contract.EStatus.eNormal)
                {
                    // Reached only when the start date is not in the future, which means the row
                    // was selected by the EndDate<@SD branch; under SQL comparison rules that
                    // branch excludes a null end date, so this cast has a value.
                    var eD = (DateTime)row["EndDate"];
                    // A normal contract whose end date has passed goes to the "Contract
                    // Expirations" section and is set to completed, so it falls outside the
                    // query's status range next time.
                    if (eD < DateTime.Today)
                    {
                        // retired
                        TriggerResultRow r = new TriggerResultRow
                        {
                            Fields = [
				eD.ToShortDateString(),
				row["Name"] as string,
				row["ClientName"] as string,
				""
			],
                            Key = new PrimaryKey(row),
                            KeyOwner = PrimaryKey.EOwner.eContract
                        };
                        r.ActionsField = r.Fields.Length - 1;
                        pSec.Rows.Add(r);

                        // The WHERE text comes from PrimaryKey.WhereClause, and the row's PK_Index
                        // is bound as @PK_Index to match it.
                        cmd = "UPDATE contracts SET Status=@Status WHERE " + PrimaryKey.WhereClause;
                        var nq = new NonQuery(mConnMgr, cmd);
                        nq.AddInputParameter("@Status", Contract.EStatus.eCompleted);
                        nq.AddInputParameter("@PK_Index", row["PK_Index"]);
                        nq.Run();
                        nq.Close();
                    }
                    else if (eD <= when)
                    {
                        // A normal contract ending between today and the 30-day limit, inclusive
                        // of both, is listed as ending soon but left unchanged.
                        TriggerResultRow r = new TriggerResultRow
                        {
                            Fields = [
				eD.ToShortDateString(),
				row["Name"] as string,
				row["ClientName"] as string,
				""
			],
                            Key = new PrimaryKey(row),
                            KeyOwner = PrimaryKey.EOwner.eContract
                        };
                        r.ActionsField = r.Fields.Length - 1;
                        erSec.Rows.Add(r);
                    }
                }
            }

            // Up to three sections are appended in a fixed order: start-up, ending, then
            // expirations; empty ones are omitted.
            if (crSec.Rows.Count > 0)
                res.Sections.Add(crSec);
            if (erSec.Rows.Count > 0)
                res.Sections.Add(erSec);
            if (pSec.Rows.Count > 0)
                res.Sections.Add(pSec);

            ui.StopTask();
        }
        //******************************************************************
        private void VerifyPendingContracts(PrimaryKey inDiv, TriggerResult res, IUserInterface ui, Event e,
                        TriggerData trigger, HQ.App.Logger logger)
        //******************************************************************
        {
            // Lists every pending contract of the division, whatever its dates, in a single
            // "Pending Contracts" section.
            ui.ShowMessage("Verifying Pending Contracts");

            DateTime when = DateTime.Today.AddDays(30);

            string cmd = "SELECT contracts.PK_Index, contracts.Name, StartDate, EndDate, contracts.Status, clients.Name AS ClientName " +
            "FROM contracts INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE clients.FK_Divisions=@FK_Divisions " +
            "AND contracts.Status=@Status ORDER BY StartDate DESC, EndDate DESC";

            Query q = new Query(mConnMgr, cmd, "contracts", false);
            q.AddInputParameter("@FK_Divisions", inDiv);
            q.AddInputParameter("@Status", Contract.EStatus.ePending);  // redundant but precise
            DataTable table = q.Run();
            q.Close();

            if (table.Rows.Count == 0)
                return;     // no rows...

            // The section is built only after the empty check, so a division without pending
            // contracts adds nothing to res.
            TriggerResultSection prSec = new TriggerResultSection {
                Rows = new List<TriggerResultRow>(),
                Columns = new string[] { "Start Date", "Contract", "Client", "Actions" },
                SectionName = "Pending Contracts",
                SectionDetails = "This section details pending contracts." };

            ui.StartTask("Verifying Pending Contracts", false);
            int j = 0;
            foreach (DataRow row in table.Rows)
            {
                ui.UpdateTask(((double)(j++)) / table.Rows.Count);

                // A contract with no start date shows "n/a" in the date column instead of a
                // formatted date.
                TriggerResultRow r = new TriggerResultRow
                {
                    Fields = [
                        row.IsNull("StartDate") ? "n/a" : ((DateTime)row["StartDate"]).ToShortDateString(),
                	row["Name"] as string,
                	row["ClientName"] as string,
                	""
                ],
                    Key = new PrimaryKey(row),
                    KeyOwner = PrimaryKey.EOwner.eContract
                };
                r.ActionsField = r.Fields.Length - 1;
                prSec.Rows.Add(r);
            }

            if (prSec.Rows.Count > 0)
                res.Sections.Add(prSec);

            ui.StopTask();
        }
        //******************************************************************
        private void ValidateBillingIDs(PrimaryKey inDiv, TriggerResult res, IUserInterface ui, Event e,
                        TriggerData trigger, HQ.App.Logger logger)
        //******************************************************************
        {
            // Walks active clients lacking a billing ID, then their contracts lacking one, then
            // their active sites lacking one, emitting one row per site found at the deepest
            // level.
            ui.ShowMessage("Validating Billing IDs");

            // Locate all clients with missing billing IDs
            string cmd = "SELECT PK_Index, Name FROM clients WHERE FK_Divisions=@FK_Divisions " +
            "AND Status=@Status AND (BillingID IS NULL OR BillingID=@BillingID)";

            // This one Query object is reused for all three nested levels and is closed either on
            // the early return or after the loops.
            Query q = new Query(mConnMgr, cmd, "clients", false);
            // Binding an empty string lets the query treat a blank billing ID the same as a null
            // one.
            q.AddInputParameter("@BillingID", "");
            q.AddInputParameter("@FK_Divisions", inDiv);
            q.AddInputParameter("@Status", Client.EStatus.eActive);  // redundant but precise
            DataTable table = q.Run();

            if (table.Rows.Count == 0)
            {
                q.Close();
                return;         // no rows...
            }

            TriggerResultSection bidSec = new TriggerResultSection {
                Rows = new List<TriggerResultRow>(),
                Columns = new string[] { "Client", "Contract", "Site", "Actions" },
                SectionName = "Invalid Billing IDs",
                SectionDetails = "This section details invalid billing IDs." };

            ui.StartTask("Validating Billing IDs", false);
            int j = 0;
            foreach (DataRow row in table.Rows)
            {
                ui.UpdateTask(((double)(j++)) / table.Rows.Count);

                // Locate all contracts with missing billing IDs for this client
                cmd = "SELECT Name,PK_Index FROM contracts WHERE FK_Clients=@FK_Clients " +
                "AND Status<@Status AND (BillingID IS NULL OR BillingID=@BillingID)";

                // Reset replaces the command and parameters, so every parameter is bound again for
                // each client.
                q.Reset(cmd);
                q.AddInputParameter("@BillingID", "");
                q.AddInputParameter("@FK_Clients", row["PK_Index"]);
                // Contract statuses below eCompleted are included, which covers pending contracts
                // as well.
                q.AddInputParameter("@Status", Contract.EStatus.eCompleted);  // redundant but precise
                DataTable ctab = q.Run();
                // A client whose contracts all have billing IDs produces no rows, even though the
                // client itself lacks one.
                if (ctab.Rows.Count == 0)
                    continue;

                foreach (DataRow crow in ctab.Rows)
                {
                    // Locate all sites with missing billing IDs for this contract
                    cmd = "SELECT Name,PK_Index FROM sites WHERE FK_Contracts=@FK_Contracts " +
                    "AND Status=@Status AND (BillingID IS NULL OR BillingID=@BillingID)";

                    // Reset again for the site level, per contract.
                    q.Reset(cmd);
                    q.AddInputParameter("@BillingID", "");
                    q.AddInputParameter("@FK_Contracts", crow["PK_Index"]);
                    // Site status is compared with true here to mean active.
                    q.AddInputParameter("@Status", true);    // ACTIVE
                    DataTable stab = q.Run();
                    if (stab.Rows.Count == 0)
                        continue;

                    // Each site missing an ID becomes one row; a client with three such sites
                    // under one contract appears on three rows repeating the client and contract
                    // names.
                    foreach (DataRow srow in stab.Rows)
                    {
                        TriggerResultRow r = new TriggerResultRow
                        {
                            Fields = [
                                						row["Name"] as string,
				crow["Name"] as string,
				srow["Name"] as string,
				""
			],
                            Key = new PrimaryKey(row),
                            KeyOwner = PrimaryKey.EOwner.eContract
                        };
                        r.ActionsField = r.Fields.Length - 1;
                        bidSec.Rows.Add(r);
                    }
                }
            }

            // Closed once all nested queries are finished.
            q.Close();

            if (bidSec.Rows.Count > 0)
                res.Sections.Add(bidSec);   // more results

            ui.StopTask();
        }
        //******************************************************************
        private void VerifyContractHours(PrimaryKey inDiv, TriggerResult res, IUserInterface ui, Event e,
                        TriggerData trigger, HQ.App.Logger logger)
        //******************************************************************
        {
            // For every not-yet-completed contract with a MaxHours limit, totals the hours of its
            // completed shifts before today plus those in the rest of this week, and reports them
            // against the limit.
            ui.ShowMessage("Verifying Contract Hours");

            // MaxHours IS NOT NULL keeps the later cast of MaxHours from meeting a null.
            string cmd = "SELECT contracts.PK_Index, contracts.Name, contracts.MaxHours, StartDate, EndDate, contracts.Status, clients.Name AS ClientName " +
            "FROM contracts INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE contracts.MaxHours IS NOT NULL AND clients.FK_Divisions=@FK_Divisions " +
            "AND contracts.Status<@Status " +
            "ORDER BY StartDate DESC, EndDate DESC";

            Query q = new Query(mConnMgr, cmd, "contracts", false);
            q.AddInputParameter("@FK_Divisions", inDiv);

            q.AddInputParameter("@Status", Contract.EStatus.eCompleted);
            DataTable table = q.Run();

            if (table.Rows.Count == 0)
            {
                q.Close();
                return;         // no rows...
            }

            TriggerResultSection crSec = new TriggerResultSection {
                Rows = new List<TriggerResultRow>(),
                Columns = new string[] {
                				"Start Date", "Contract", "Client", "Completed Hours", "Cur Week", "Total",
                "Max Hours", "Remaining", "Actions"
            },
                SectionName = "Contract Hour Limits",
                SectionDetails = "This section details contracts that have maximum hour limits." };

            // StartTask follows the empty check, so the early return above needs no StopTask.
            ui.StartTask("Verifying Contract Hours", false);

            DateTime nextWeek = DateTime.Today;
            // Advances at least one day until Sunday: from a Wednesday this lands 4 days later,
            // and from a Sunday it lands 7 days later.
            do nextWeek = nextWeek.AddDays(1); while (nextWeek.DayOfWeek != DayOfWeek.Sunday);      // end of this week

            int i = 0;
            foreach (DataRow crow in table.Rows)
            {
                ui.UpdateTask(((double)(i++)) / table.Rows.Count);

                // Both totals restart for each contract.
                decimal completeHours = 0.0m, thisWeek = 0.0m;

                // select all action shifts in the contract sites
                cmd = "SELECT sch_actualshifts.Status, sch_actualshifts.ScheduledStart, sch_actualshifts.ScheduledEnd,"
                + "sch_actualshifts.ActualStart, sch_actualshifts.ActualEnd "
                        + "FROM sch_actualshifts INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index "
                + "INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index INNER JOIN sites ON posts.FK_Sites=sites.PK_Index "
                        + "WHERE sites.FK_Contracts=@FK_Contracts";

                // Reset reuses q for the shift query, joining shifts to posts and sites so that
                // all shifts of all sites under the contract are read.
                q.Reset(cmd);
                q.AddInputParameter("@FK_Contracts", crow["PK_Index"]);
                DataTable arTable = q.Run();

                foreach (DataRow arow in arTable.Rows)
                {
                    // Any shift row that throws, for example on a cast of an unexpected value,
                    // adds nothing to either total and the loop moves on.
                    try
                    {
                        // Only shifts with the lowest status bit set are counted; a status of 2 is
                        // skipped while 3 is counted.
                        byte status = (byte)arow["Status"];
                        if ((status & 1) == 0)
                            continue;       // not completed yet

                        // Actual times are used when recorded, otherwise the scheduled times stand
                        // in for each end independently.
                        DateTime aStart = arow.IsNull("ActualStart") ? (DateTime)arow["ScheduledStart"]
                                            : (DateTime)arow["ActualStart"];
                        DateTime aEnd = arow.IsNull("ActualEnd") ? (DateTime)arow["ScheduledEnd"]
                                        : (DateTime)arow["ActualEnd"];

                        // A shift from 22:00 to 06:00 the next day gives 8 hours; fractional hours
                        // are kept, so 7 h 45 min gives 7.75.
                        decimal hours = (decimal)aEnd.Subtract(aStart).TotalHours;

                        // Shifts starting before today add to completed hours, shifts from today
                        // up to but not including nextWeek add to this week, and later shifts are
                        // ignored.
                        if (aStart < DateTime.Today)
                            completeHours += hours;

                        else if (aStart < nextWeek)
                            thisWeek += hours;
                    }
                    catch { }
                }

                decimal totalHours = completeHours + thisWeek;
                // MaxHours is read as an int and widened to decimal for the arithmetic.
                decimal maxHours = (int)crow["MaxHours"];

                // Remaining is max minus total and may be negative: with 100 max, 80 completed and
                // 12.5 this week, the row shows total 92.50 and remaining 7.50.
                TriggerResultRow r = new TriggerResultRow
                {
                    Fields = [
                        crow.IsNull("StartDate") ? "n/a" : ((DateTime)crow["StartDate"]).ToShortDateString(),
                		crow["Name"] as string,
                		crow["ClientName"] as string,
                		completeHours.ToString("F2"),
                		thisWeek.ToString("F2"),
                		totalHours.ToString("F2"),
                		maxHours.ToString("F2"),
                		(maxHours - totalHours).ToString("F2"),
                		""
                	],
                    Key = new PrimaryKey(crow),
                    KeyOwner = PrimaryKey.EOwner.eContract
                };
                r.ActionsField = r.Fields.Length - 1;
                crSec.Rows.Add(r);
            }

            if (crSec.Rows.Count > 0)
                res.Sections.Add(crSec);

            // q stays open through the per-contract queries and is closed only here.
            q.Close();
            ui.StopTask();
        }

        //******************************************************************
        private TriggerResult[] CheckAuthorizationExpirations(IUserInterface ui, Event e,
            TriggerData trigger, HQ.App.Logger logger, bool inCheckFuture)
        //******************************************************************
        {
            // Builds one report per division of granted authorizations already expired or, when
            // inCheckFuture is set, expiring within 30 days, and marks those whose date has
            // arrived as expired, saving an event for each.
            ui.ShowMessage("Checking Expired Authorizations");
            logger.Log("Checking Expired Authorizations");

            // get each division
            var divs = GetDivisions(out string[] divNames);
            var result = new TriggerResult[divs.Length];
            var cols = new string[] { "Employee ID", "Name", "Authorization", "Expiration", "Actions" };

            HQ.CriteriaSys.Criteria crit = null;
            HQ.CriteriaSys.EvalLog log = null;
            // Without a criteria key every employee is reported; with one, each employee is
            // evaluated against it.
            if (trigger.CriteriaKey != null)
            {
                crit = new HQ.CriteriaSys.Criteria(mConnMgr, trigger.CriteriaKey);
                log = new HQ.CriteriaSys.EvalLog(HQ.CriteriaSys.EvalLog.ELogType.eNone);
            }

            // First report all people with authorizations that have expired
            string cmd = "SELECT FK_Employees, employees.FirstName, employees.LastName, " +
            "employees.MiddleName, employees.EmployeeID, authorizations.PK_Index, authorizations.Exp, " +
            "authtypes.Descr FROM authorizations LEFT JOIN employees ON authorizations.FK_Employees=employees.PK_Index " +
            "LEFT JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index WHERE Exp IS NOT NULL " +
            "AND Exp<=@ExpDate AND FK_Divisions=@FK_Divisions AND authorizations.Permission=@Permission";

            // 0 FK_Employees,1 FirstName,2 LastName,3 MiddleName,4 EmployeeID,5 PK_Index,6 Exp,7 Descr

            Query q = new Query(mConnMgr, cmd, "authorizations", false);

            // The update's WHERE text comes from PrimaryKey.WhereClause, and the authorization key
            // supplies its parameters.
            string cmdUpd = "UPDATE authorizations SET Permission=@Permission WHERE " + PrimaryKey.WhereClause;
            // Created only once some division has rows, and closed at the end only if it was
            // created.
            NonQuery q2 = null;

            // With inCheckFuture, an authorization expiring 20 days from now is listed but not
            // changed; without it only those expiring today or earlier are selected.
            DateTime asOf = DateTime.Today;
            if (inCheckFuture)
                asOf = asOf.AddDays(30);

            for (int i = 0; i < divs.Length; i++)
            {
                q.Reset(cmd);
                q.AddInputParameter("@ExpDate", asOf);
                q.AddInputParameter("@FK_Divisions", divs[i]);
                // Only granted authorizations are selected, so one marked expired below is not
                // selected again on later runs.
                q.AddInputParameter("@Permission", (int)Authorizations.EPermission.eGranted);
                DataTable rows = q.Run();

                if (rows.Rows.Count == 0)
                    continue;       // no employees

                // create secondary query
                if (q2 == null)
                    q2 = new NonQuery(mConnMgr, cmdUpd);

                // create the result
                TriggerResult r = new TriggerResult();
                // The result is stored before criteria filtering, so a division can return a
                // result with zero rows when criteria exclude everyone.
                result[i] = r;
                r.Rows = new List<TriggerResultRow>();
                r.Columns = cols;
                r.Division = divs[i];

                // Event name and details depend on inCheckFuture and on whether criteria apply,
                // naming the division and the criteria.
                if (inCheckFuture)
                {
                    if (crit == null)
                        r.EventDetails = "This report is for people assigned to the " + divNames[i] +
                        " division who have expired authorizations or authorizations that are about to expire.";
                    else
                        r.EventDetails = "This report is for people assigned to the " + divNames[i] +
                        " division who meet the criteria '" + crit.Name + "' and have expired authorizations or authorizations that are about to expire.";
                    r.EventName = "Expiring Authorizations Report";
                }
                else
                {
                    if (crit == null)
                        r.EventDetails = "This report is for people assigned to the " + divNames[i] +
                        " division who have expired authorizations.";
                    else
                        r.EventDetails = "This report is for people assigned to the " + divNames[i] +
                        " division who meet the criteria '" + crit.Name + "' and have expired authorizations.";
                    r.EventName = "Expired Authorizations Report";
                }

                // For each row
                foreach (DataRow row in rows.Rows)
                {
                    // Apply criteria
                    PrimaryKey empKey = new PrimaryKey(row, "FK_Employees");
                    // log is reset before each evaluation so entries do not build up across
                    // employees.
                    if (crit != null)
                    {
                        log.Reset();
                        if (!crit.Evaluate(mConnMgr, empKey, log))
                            continue;       // doesn't fit criteria, skip it
                    }

                    // create a row
                    TriggerResultRow rr = new TriggerResultRow();
                    // The row is added to the list before its fields are set; the list holds the
                    // same object, so the later assignments show in the report.
                    r.Rows.Add(rr);
                    rr.Key = empKey;
                    rr.KeyOwner = PrimaryKey.EOwner.eEmployee;
                    // Name is formatted as "Last, First Middle".
                    rr.Fields = [
                                row["EmployeeID"] as string,
                		string.Format("{0}, {1} {2}", row["LastName"], row["FirstName"], row["MiddleName"]),
                		row["Descr"] as string,
                		((DateTime)row["Exp"]).ToShortDateString(),
                		""
                	];
                    rr.ActionsField = rr.Fields.Length - 1;

                    // expired if before today
                    if ((DateTime)row["Exp"] <= DateTime.Today)
                    {
                        // The authorization's key, built from the row with an unknown owner,
                        // drives both the update and the event's foreign key.
                        PrimaryKey authKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);

                        // change status to expired
                        q2.Reset(cmdUpd);
                        // Sets the permission to expired for just this authorization.
                        q2.AddInputParameter("@Permission", (int)Authorizations.EPermission.eExpired);
                        authKey.AddWhereParms(q2);
                        q2.Run();

                        // Create and save event
                        var e2 = new Event(Employee.EEvents.eAuthorizationExpired, empKey) { Comments = row["Descr"] as string };
                        // Links the saved employee event to the authorization that lapsed.
                        e2.SetForeignKey(authKey, PrimaryKey.EOwner.eAuthorization);
                        e2.Save(mConnMgr);

                        // The action appears in the row's Actions cell.
                        rr.AddAction("Marked as expired");
                    }
                }
            }

            q.Close();
            if (q2 != null) q2.Close();

            return result;
        }

        //**************************************************************
        private void CheckDocumentExpirations(IUserInterface ui, Event e,
            TriggerData trigger, HQ.App.Logger logger)
        //**************************************************************
        {
            // Saves a document event for every document whose expiration is strictly between 30
            // days ago and 30 days from now, with no report result.
            DateTime asOf = DateTime.Today.AddDays(30);
            DateTime earliest = DateTime.Today.AddDays(-30);
            // Both bounds are exclusive, so a document expiring exactly 30 days from now is not
            // included.
            string cmd = "SELECT PK_Index, Expiration FROM documents WHERE Expiration IS NOT NULL AND Expiration<@ExpDate " +
            "AND Expiration>@Early";

            Query q = new Query(mConnMgr, cmd, "documents", false);
            q.AddInputParameter("@ExpDate", asOf);
            q.AddInputParameter("@Early", earliest);
            DataTable rows = q.Run();
            q.Close();

            foreach (DataRow row in rows.Rows)
            {
                // Expirations before today raise eExpired; today or later within the window raise
                // eWillExpire.
                if ((DateTime)row["Expiration"] < DateTime.Today)
                {
                    // already expired
                    Event ee = new Event(HQ.ActionSys.ActionSys.EDocumentEvents.eExpired, new PrimaryKey(row));
                    ee.Save(mConnMgr);
                }
                else
                {
                    // about to expire
                    Event ee = new Event(HQ.ActionSys.ActionSys.EDocumentEvents.eWillExpire, new PrimaryKey(row));
                    ee.Save(mConnMgr);
                }
            }
        }

        //**************************************************************
        private TriggerResult[] ProcessCompletedDeductions(IUserInterface ui, Event e,
            TriggerData trigger, HQ.App.Logger logger)
        //**************************************************************
        {
            // Get divisions
            var divs = GetDivisions(out string[] divNames);
            // Builds one report per division of active employee deductions with a balance of zero
            // or below, and marks those at exactly zero that are not open-ended as complete.
            var result = new TriggerResult[divs.Length];
            var cols = new string[] { "Employee ID", "Employee", "Deduction", "Status", "Actions" };

            HQ.CriteriaSys.Criteria crit = null;
            HQ.CriteriaSys.EvalLog log = null;
            if (trigger.CriteriaKey != null)
            {
                crit = new HQ.CriteriaSys.Criteria(mConnMgr, trigger.CriteriaKey);
                log = new HQ.CriteriaSys.EvalLog(HQ.CriteriaSys.EvalLog.ELogType.eNone);
            }

            // One NonQuery serves every completion update, reset before each use.
            string cmdUpd = "UPDATE empdeductions SET Status=@Status WHERE PK_Index=@DedKey";
            var upd = new NonQuery(mConnMgr, cmdUpd);

            // A deduction is included when either the employee or the deduction itself belongs to
            // the division; the inner join drops deductions with no matching employee.
            string cmd = "SELECT employees.PK_Index, FirstName, LastName, MiddleName, EmployeeID," // 0-4
                + "deductiontypes.Name, Descr, Balance, NoBalance, OnHold, empdeductions.PK_Index AS DedKey " // 5-10
            + "FROM empdeductions LEFT JOIN deductiontypes ON empdeductions.FK_DeductionTypes=deductiontypes.PK_Index "
            + "INNER JOIN employees ON empdeductions.FK_Employees=employees.PK_Index "
            + "WHERE empdeductions.Status=@Status AND (employees.FK_Divisions=@FK_Divisions OR empdeductions.FK_Divisions=@FK_Divisions) "
            + "   AND Balance<=@Balance ORDER BY LastName, FirstName";
            var q = new Query(mConnMgr, cmd, "employees", false);

            for (int i = 0; i < divs.Length; i++)
            {
                string eventName = "Completed Deductions";

                // get the data and run the rule
                q.Reset(cmd);
                q.AddInputParameter("@Status", (int)Employee.EDedStatus.eActive);
                q.AddInputParameter("@FK_Divisions", divs[i]);
                // Balance is compared with 0.0, so negative balances are selected too and reported
                // as invalid below.
                q.AddInputParameter("@Balance", 0.0);

                ui.ShowMessage("Gathering data for " + eventName);
                System.Data.DataTable rows = q.Run();

                // Unlike the authorization check, every division gets a non-null result, possibly
                // with no rows.
                var res = new TriggerResult();     // create result even if nothing decomposes
                result[i] = res;
                res.Columns = cols;
                res.Division = divs[i];
                if (crit == null)
                    res.EventDetails = "This report is for people assigned to the " + divNames[i] + " division.";
                else
                    res.EventDetails = "This report is for people assigned to the " + divNames[i] +
                    " division who meet the criteria '" + crit.Name + "'.";
                res.EventName = eventName;
                res.Rows = new List<TriggerResultRow>(rows.Rows.Count);

                ui.StartTask("Processing data for " + eventName + "  [" + divNames[i] + "]", false);
                int j = 0;

                foreach (DataRow row in rows.Rows)
                {
                    ui.UpdateTask(((double)(j++)) / rows.Rows.Count);

                    // Apply criteria
                    var k = new PrimaryKey(row);
                    if (crit != null)
                    {
                        log.Reset();
                        if (!crit.Evaluate(mConnMgr, k, log))
                            continue;       // doesn't fit criteria, skip it
                    }

                    string act = null;
                    // Balance is read as a float and converted to decimal for the exact zero test.
                    decimal bal = (decimal)(float)row["Balance"];
                    bool nobal = Query.ExtractBool(row, "NoBalance", false);
                    // Only an exact zero balance on a deduction without NoBalance is completed; a
                    // negative balance or an open-ended deduction is listed but left active.
                    if (bal == decimal.Zero && !nobal)
                    {
                        // completed
                        upd.Reset(cmdUpd);
                        upd.AddInputParameter("@Status", (int)Employee.EDedStatus.eComplete);
                        upd.AddInputParameter("@DedKey", row["DedKey"]);
                        upd.Exec();
                        act = "Marked as completed";
                    }

                    // The first matching condition wins: on hold, then indefinite, then invalid
                    // negative balance; a zero balance not on hold leaves the status empty.
                    string status = "";
                    if (Query.ExtractBool(row, "OnHold", false))
                        status = string.Format("On hold  {0:C2}", row["Balance"]);
                    else if (Query.ExtractBool(row, "NoBalance", false))
                        status = "Indefinite";
                    else if (bal < decimal.Zero)
                        status = string.Format("Invalid balance  {0:C2}", row["Balance"]);

                    // Rows are built for every selected deduction that passes the criteria,
                    // whether or not it was completed.
                    var r = new TriggerResultRow();
                    res.Rows.Add(r);
                    r.Key = k;
                    r.KeyOwner = PrimaryKey.EOwner.eEmployee;
                    r.Fields = [
                                row["EmployeeID"] as string,
                		string.Format("{0}, {1} {2}", row["LastName"], row["FirstName"], row["MiddleName"]),
                		string.Format("{0} ({1})", row["Descr"], row["Name"]),
                		status,
                		""
                	];
                    r.ActionsField = r.Fields.Length - 1;
                    // Only completed deductions carry an action in the Actions cell.
                    if (act != null)
                        r.AddAction(act);
                }

                ui.StopTask();
            }

            // Both the select and the update are closed after all divisions are done.
            q.Close();
            upd.Close();

            return result;
        }

	}
}
