/*
 * Builds two reports from scheduling and payroll data. The payroll statistics path picks the
 * highest acct_payroll key with status 3 and loads that payroll's batches and every account entry
 * in them. It sums rate-times-hours amounts and distinct employees into Stats buckets per batch,
 * per shift requirement, per gender and per employee type, then writes percent-of-total rows for a
 * ReportProxy. The turnover path loads non-cancelled actual shifts for a window padded one month
 * back and splits them into Sunday-to-Sunday TO_Week trees of client, contract and site TO_Element
 * nodes. It chains each employee's weekly TO_Employee records, marks idle employees as turned over
 * or absent, drops the lead-in weeks that only supplied history, and merges the remaining weeks
 * into one TO_Period.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace HQ.Scheduling
{
    public class SchedulingReports
    {
        /// <summary>
        /// Runs its queries through one Query object that is reset between uses and closed only
        /// after the per-row requirement lookups finish. A single pass over the entry rows fills
        /// the batch list, the requirement list and the fixed totals through ApplyStats.
        /// Percentages are computed afterwards against totalAll.
        /// </summary>
        public static void SchedulingStatisticsReport(ConnMgr inConnMgr)
        {
            // MAX yields a single row, and its PK_Index is the payroll whose batches are reported.
            string sql = "SELECT MAX(PK_Index) AS PK_Index FROM acct_payroll WHERE Status=@Status";
            Query query = new Query(inConnMgr, sql, "acct_payroll", false);
            query.AddInputParameter("@Status", 3);
            DataTable dt = query.Run();

            sql = "SELECT PK_Index, Name FROM acct_prbatches WHERE FK_Payroll=@FK_Payroll ORDER BY PK_Index";
            query.Reset(sql);
            query.AddInputParameter("@FK_Payroll", dt.Rows[0]["PK_Index"]);
            dt = query.Run();

            // BatchStats objects are stored as Stats so the list can go to ApplyPercents and
            // CreateReportRows; the entry loop casts them back to reach BatchKey.
            List<Stats> batches = new List<Stats>(dt.Rows.Count);
            foreach (DataRow row in dt.Rows)
            {
                BatchStats batch = new BatchStats();
                batch.Name = row["Name"] as string;
                batch.BatchKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                batches.Add(batch);
            }

            // dt still holds the batch rows here, so BuildList over PK_Index limits the entries to
            // this payroll's batches. Sorting by FK_Batch lets the later loop change the current
            // batch only when the key changes. The INNER JOIN to employees drops entries that have
            // no matching employee.
            sql = "SELECT sch_acctentry.*, sch_actualshifts.FK_Shifts, sch_payrolldata.FK_Batch, sch_payrolldata.FK_Employees," +
                  "employees.Gender, employees.EmployeeType, employees.FK_Ranks," +
                  "sch_actualshifts.FK_Assignments AS AssignmentKey, sch_actualshifts.FK_Shifts AS ShiftKey," +
                  "sch_shifts.FK_Posts AS PostKey, posts.FK_Sites AS SiteKey, sites.FK_Contracts AS ContractKey " +
                  "FROM sch_acctentry " +
                  "LEFT JOIN sch_actualshifts ON sch_acctentry.FK_ActualShifts=sch_actualshifts.PK_Index " +
                  "LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index " +
                  "LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
                  "LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index " +
                  "LEFT JOIN sch_payrolldata ON sch_acctentry.FK_PayrollData=sch_payrolldata.PK_Index " +
                  "INNER JOIN employees ON sch_payrolldata.FK_Employees=employees.PK_Index " +
                  "WHERE sch_payrolldata.FK_Batch IN " + PrimaryKey.BuildList("PK_Index", dt) +
                  " ORDER BY sch_payrolldata.FK_Batch, sch_actualshifts.FK_Shifts";
            query.Reset(sql);
            // From here on dt holds the entry rows, and the next query builds its key lists from
            // their ShiftKey, PostKey, SiteKey and ContractKey columns.
            dt = query.Run();

            // DISTINCT collects each requirement attached to any shift, post, site or contract
            // seen in the entries, and each one becomes a ReqStats line sorted by its name
            // columns.
            sql = "SELECT DISTINCT FK_Authorizations, FK_Licenses, FK_Skills, FK_Groups, FK_Criteria," +
                  "authtypes.Descr AS AuthName, licensetypes.Descr AS LicenseName," +
                  "skilltypes.Descr AS SkillName, empgroups.Name AS GroupName," +
                  "criteria.Name AS CriteriaName " +
                  "FROM sch_requirements " +
                  "LEFT JOIN authtypes ON sch_requirements.FK_Authorizations=authtypes.PK_Index " +
                  "LEFT JOIN licensetypes ON sch_requirements.FK_Licenses=licensetypes.PK_Index " +
                  "LEFT JOIN skilltypes ON sch_requirements.FK_Skills=skilltypes.PK_Index " +
                  "LEFT JOIN empgroups ON sch_requirements.FK_Groups=empgroups.PK_Index " +
                  "LEFT JOIN criteria ON sch_requirements.FK_Criteria=criteria.PK_Index " +
                  "WHERE FK_Shifts IN " + PrimaryKey.BuildList("ShiftKey", dt) +
                  "   OR FK_Posts IN " + PrimaryKey.BuildList("PostKey", dt) +
                  "   OR FK_Sites IN " + PrimaryKey.BuildList("SiteKey", dt) +
                  "   OR FK_Contracts IN " + PrimaryKey.BuildList("ContractKey", dt) +
                  " ORDER BY AuthName, LicenseName, SkillName, GroupName, CriteriaName";
            query.Reset(sql);
            DataTable reqTable = query.Run();

            List<Stats> requirements = new List<Stats>(reqTable.Rows.Count);
            foreach (DataRow reqRow in reqTable.Rows)
            {
                requirements.Add(new ReqStats(reqRow));
            }

            // Starts at the first batch. Because entries are sorted by FK_Batch, the search below
            // runs only when an entry's batch key differs from the current one.
            BatchStats curBatch = (BatchStats)batches[0];
            // The fixed totals use BatchStats only as a plain Stats, and their BatchKey stays
            // unset.
            Stats totalAll = new BatchStats();
            totalAll.Name = SchedulingLocalization.s_StatsTotalAll;
            Stats noReqs = new BatchStats();
            noReqs.Name = SchedulingLocalization.s_StatsNoReqs;
            Stats totalMale = new BatchStats();
            totalMale.Name = SchedulingLocalization.s_StatsTotalMale;
            Stats totalFemale = new BatchStats();
            totalFemale.Name = SchedulingLocalization.s_StatsTotalFemale;
            Stats totalFT = new BatchStats();
            totalFT.Name = SchedulingLocalization.s_StatsTotalFT;
            Stats totalPT = new BatchStats();
            totalPT.Name = SchedulingLocalization.s_StatsTotalPT;
            Stats totalOC = new BatchStats();
            totalOC.Name = SchedulingLocalization.s_StatsTotalOC;

            foreach (DataRow row in dt.Rows)
            {
                long batchKey = (long)row["FK_Batch"];
                if (curBatch.BatchKey != batchKey)
                {
                    foreach (BatchStats batch in batches)
                    {
                        if (batch.BatchKey == batchKey)
                        {
                            curBatch = batch;
                            break;
                        }
                    }
                }

                curBatch.ApplyStats(row);
                totalAll.ApplyStats(row);

                // Any Gender value other than exactly "M" is counted in the female total.
                if ((string)row["Gender"] == "M")
                    totalMale.ApplyStats(row);
                else
                    totalFemale.ApplyStats(row);

                // Entries whose EmployeeType is none of the three cases reach totalAll but no type
                // total, so the type rows need not add up to the overall row.
                switch ((Employee.EEmpType)(int)row["EmployeeType"])
                {
                    case Employee.EEmpType.eFullTime:
                        totalFT.ApplyStats(row);
                        break;
                    case Employee.EEmpType.ePartTime:
                        totalPT.ApplyStats(row);
                        break;
                    case Employee.EEmpType.eOnCall:
                        totalOC.ApplyStats(row);
                        break;
                }

                // Entries without a shift get no requirement attribution, not even in noReqs, but
                // they still count in the batch, gender and type totals.
                if (!row.IsNull("FK_Shifts"))
                {
                    // Runs once per entry that has a shift and fetches the requirements set on
                    // that entry's own shift, post, site or contract. For example, an entry whose
                    // site requires one license and one skill gets two requirement rows and adds
                    // to both matching ReqStats.
                    sql = "SELECT FK_Authorizations, FK_Licenses, FK_Skills, FK_Groups, FK_Criteria FROM sch_requirements " +
                          "WHERE FK_Shifts=@FK_Shifts OR FK_Posts=@FK_Posts OR FK_Sites=@FK_Sites OR FK_Contracts=@FK_Contracts";
                    query.Reset(sql);
                    query.AddInputParameter("@FK_Shifts", row["ShiftKey"]);
                    query.AddInputParameter("@FK_Posts", row["PostKey"]);
                    query.AddInputParameter("@FK_Sites", row["SiteKey"]);
                    query.AddInputParameter("@FK_Contracts", row["ContractKey"]);
                    DataTable shiftReqs = query.Run();

                    bool matched = false;
                    foreach (DataRow reqRow in shiftReqs.Rows)
                    {
                        // The owner comes from the first non-null key in the order authorization,
                        // license, skill, group, criteria. ReqStats' constructor uses the same
                        // order, so a requirement row here finds the ReqStats built from the same
                        // requirement.
                        PrimaryKey.EOwner owner = PrimaryKey.EOwner.eUnknown;
                        PrimaryKey ownerKey = null;
                        if (!reqRow.IsNull("FK_Authorizations"))
                        {
                            owner = PrimaryKey.EOwner.eAuthorization;
                            ownerKey = new PrimaryKey(reqRow, "FK_Authorizations", PrimaryKey.EOwner.eUnknown);
                        }
                        else if (!reqRow.IsNull("FK_Licenses"))
                        {
                            owner = PrimaryKey.EOwner.eLicenseType;
                            ownerKey = new PrimaryKey(reqRow, "FK_Licenses", PrimaryKey.EOwner.eUnknown);
                        }
                        else if (!reqRow.IsNull("FK_Skills"))
                        {
                            owner = PrimaryKey.EOwner.eSkillType;
                            ownerKey = new PrimaryKey(reqRow, "FK_Skills", PrimaryKey.EOwner.eUnknown);
                        }
                        else if (!reqRow.IsNull("FK_Groups"))
                        {
                            owner = PrimaryKey.EOwner.eGroup;
                            ownerKey = new PrimaryKey(reqRow, "FK_Groups", PrimaryKey.EOwner.eUnknown);
                        }
                        else if (!reqRow.IsNull("FK_Criteria"))
                        {
                            owner = PrimaryKey.EOwner.eCriteria;
                            ownerKey = new PrimaryKey(reqRow, "FK_Criteria", PrimaryKey.EOwner.eUnknown);
                        }

                        // For each requirement row, only the first ReqStats with the same owner
                        // type and key receives the entry. One entry can still add to several
                        // ReqStats, one for each requirement it meets.
                        foreach (ReqStats req in requirements)
                        {
                            if (req.Owner == owner && !(req.OwnerKey != ownerKey))
                            {
                                req.ApplyStats(row);
                                matched = true;
                                break;
                            }
                        }
                    }

                    // noReqs gets the shift entries for which no requirement row matched any
                    // ReqStats.
                    if (!matched)
                        noReqs.ApplyStats(row);
                }
            }
            // Closing must wait until the loop ends because the per-row requirement query reuses
            // this Query.
            query.Close();

            // Each call sets the listed Stats' shares of totalAll's buckets and sets totalAll's
            // own shares to 1.0, so total rows show 100 percent. Requirement shares can sum past
            // 100 percent because one entry may count under several requirements.
            totalAll.ApplyPercents(batches);
            totalAll.ApplyPercents(requirements);

            List<Stats> genders = new List<Stats>(2);
            genders.Add(totalMale);
            genders.Add(totalFemale);
            totalAll.ApplyPercents(genders);

            List<Stats> empTypes = new List<Stats>(3);
            empTypes.Add(totalFT);
            empTypes.Add(totalPT);
            empTypes.Add(totalOC);
            totalAll.ApplyPercents(empTypes);

            // Of the ten Value buckets, only Wages and OT reach this table, each as amount, hours
            // and both percentages.
            dt = new DataTable("reports");
            dt.Columns.Add("Group");
            dt.Columns.Add("Name");
            dt.Columns.Add("Employees", typeof(int));
            dt.Columns.Add("Employees_FT", typeof(int));
            dt.Columns.Add("Employees_PT", typeof(int));
            dt.Columns.Add("Employees_OC", typeof(int));
            dt.Columns.Add("Wages", typeof(decimal));
            dt.Columns.Add("Hours", typeof(decimal));
            dt.Columns.Add("OT", typeof(decimal));
            dt.Columns.Add("OTHours", typeof(decimal));
            dt.Columns.Add("WagesPCT", typeof(decimal));
            dt.Columns.Add("HoursPCT", typeof(decimal));
            dt.Columns.Add("OTPCT", typeof(decimal));
            dt.Columns.Add("OTHoursPCT", typeof(decimal));

            CreateReportRows("Batch Totals", dt, totalAll, batches);
            CreateReportRows("Requirements", dt, totalAll, requirements);
            // noReqs comes after the requirement lines and never goes through ApplyPercents, so
            // its percent columns stay at zero.
            CreateReportRow("Requirements", dt, noReqs);
            CreateReportRows("Gender", dt, totalAll, genders);
            CreateReportRows("Employee Type", dt, totalAll, empTypes);

            new HQ.Reports.ReportProxy("PRStats", dt, inConnMgr, true, null, null) { UseHeader = true }
                .DisplayReport(SchedulingLocalization.s_RptPayrollStats);
        }

        /// <summary>
        /// Writes the group's total row first, then one row per Stats, all under the same group
        /// label.
        /// </summary>
        private static void CreateReportRows(string inGroup, DataTable dt, Stats inTotal, List<Stats> inStats)
        {
            CreateReportRow(inGroup, dt, inTotal);
            foreach (Stats stat in inStats)
            {
                CreateReportRow(inGroup, dt, stat);
            }
        }

        /// <summary>
        /// The employee columns hold counts of distinct employees collected by RecordEmp, not
        /// counts of entries.
        /// </summary>
        private static void CreateReportRow(string inGroup, DataTable dt, Stats inStat)
        {
            DataRow row = dt.NewRow();
            row["Group"] = inGroup;
            row["Name"] = inStat.Name;
            row["Employees"] = inStat.Employees.Count;
            row["Employees_FT"] = inStat.Employees_FT.Count;
            row["Employees_PT"] = inStat.Employees_PT.Count;
            row["Employees_OC"] = inStat.Employees_OC.Count;
            row["Wages"] = inStat.Wages.Amount;
            row["Hours"] = inStat.Wages.Hours;
            row["OT"] = inStat.OT.Amount;
            row["OTHours"] = inStat.OT.Hours;
            row["WagesPCT"] = inStat.Wages.AmountPct;
            row["HoursPCT"] = inStat.Wages.HoursPct;
            row["OTPCT"] = inStat.OT.AmountPct;
            row["OTHoursPCT"] = inStat.OT.HoursPct;
            dt.Rows.Add(row);
        }

        /// <summary>
        /// Gives the current week's element a record for the row's employee and counts one more
        /// shift on it. The lookup tries a record already in this element, then one in the prior
        /// week's element, copied so the weekly chain links up. Otherwise it creates a record with
        /// no prior link, which Analyze counts as a new employee.
        /// </summary>
        private static void TO_GatherEmployees(DataRow row, int inFieldIndex, TO_Element inCurElement, TO_Element inPriorElement)
        {
            PrimaryKey empKey = new PrimaryKey(row, "FK_Employees", PrimaryKey.EOwner.eUnknown);
            TO_Employee employee = null;

            foreach (TO_Employee emp in inCurElement.Employees)
            {
                if (empKey == emp.Key)
                {
                    employee = emp;
                    break;
                }
            }

            if (employee == null && inPriorElement != null)
            {
                foreach (TO_Employee emp in inPriorElement.Employees)
                {
                    if (empKey == emp.Key)
                    {
                        employee = new TO_Employee(emp);
                        inCurElement.Employees.Add(employee);
                        break;
                    }
                }
            }

            if (employee == null)
            {
                employee = new TO_Employee(row, null, inCurElement, inPriorElement);
                inCurElement.Employees.Add(employee);
            }

            // One row adds one shift. A record that gets no row this week keeps ShiftCount at
            // zero, so IsActive is false.
            employee.ShiftCount++;
        }

        /// <summary>
        /// Recurses one level per entry of TO_Element.Fields (client, contract, site) and stops
        /// once the index passes the last field. At each level it finds or creates the node for
        /// this row's key in the current week and looks up the same key in the prior week. Passing
        /// the prior node's children down keeps every comparison on the same branch one week
        /// earlier.
        /// </summary>
        private static void TO_GatherElement(DataRow row, int inFieldIndex, List<TO_Element> curElements, List<TO_Element> priorElements)
        {
            if (inFieldIndex >= TO_Element.Fields.Length)
                return;

            PrimaryKey key = new PrimaryKey(row, TO_Element.Fields[inFieldIndex], PrimaryKey.EOwner.eUnknown);
            TO_Element curElement = null;
            TO_Element priorElement = null;

            foreach (TO_Element element in curElements)
            {
                if (key == element.Key)
                {
                    curElement = element;
                    break;
                }
            }

            if (priorElements != null)
            {
                foreach (TO_Element element in priorElements)
                {
                    if (key == element.Key)
                    {
                        priorElement = element;
                        break;
                    }
                }
            }

            if (curElement == null)
            {
                // The prior-week node goes in as the constructor's parent, which copies its
                // employees as zero-shift records and takes over its name.
                curElement = new TO_Element(key, priorElement, row, inFieldIndex);
                curElements.Add(curElement);
            }

            // The employee is recorded at every level, so a shift at a site also counts at that
            // site's contract and client.
            TO_GatherEmployees(row, inFieldIndex, curElement, priorElement);
            TO_GatherElement(row, inFieldIndex + 1, curElement.Children, priorElement == null ? null : priorElement.Children);
        }

        /// <summary>
        /// Scans the table from its first row on every call. Rows are sorted by ScheduledStart, so
        /// rows before the week are skipped and the first row at or after EndDate ends the scan. A
        /// shift starting exactly on the next Sunday at midnight belongs to the following week.
        /// </summary>
        private static void TO_GatherWeek(DataTable dt, TO_Week inCurWeek, TO_Week inPriorWeek)
        {
            foreach (DataRow row in dt.Rows)
            {
                DateTime scheduledStart = (DateTime)row["ScheduledStart"];
                if (scheduledStart < inCurWeek.StartDate)
                    continue;
                if (scheduledStart >= inCurWeek.EndDate)
                    return;
                TO_GatherElement(row, 0, inCurWeek.Clients, inPriorWeek.Clients);
            }
        }

        /// <summary>
        /// Adds consecutive seven-day weeks from start until start reaches end, gathering each
        /// against the week before it. It returns the last week so a later call can continue the
        /// chain. start is passed by reference and is left at the first seven-day step at or past
        /// end. Without a prior week, an empty week ending at start stands in, so every employee in
        /// the first week counts as new.
        /// </summary>
        private static TO_Week TO_GatherWeeks(DataTable dt, List<TO_Week> weeks, ref DateTime start, DateTime end, TO_Week priorWeek)
        {
            if (priorWeek == null)
                priorWeek = new TO_Week(start.AddDays(-7), start);

            while (start < end)
            {
                TO_Week week = new TO_Week(start, start.AddDays(7));
                weeks.Add(week);
                TO_GatherWeek(dt, week, priorWeek);
                start = start.AddDays(7);
                priorWeek = week;
            }
            return priorWeek;
        }

        /// <summary>
        /// Counts each employee record once in TotalEmployees and counts a record as new when it
        /// has no prior-week link. Only idle records are then split into inactive and extended
        /// absence.
        /// </summary>
        private static void Analyze(TO_Element element, int inTOThreshhold)
        {
            foreach (TO_Employee employee in element.Employees)
            {
                element.TotalEmployees++;
                if (employee.PriorWeekRecord == null)
                    element.NewEmployees++;

                if (!employee.IsActive)
                {
                    // Counts this week plus each following week in which the chained record exists
                    // and is still idle. With threshold 2, idle this week and next gives 2, so the
                    // record is flagged and counted inactive. Idle this week but working next
                    // gives 1, which counts as extended absence. The count stops where the chain
                    // ends.
                    int inactiveWeeks = 1;
                    for (TO_Employee next = employee.NextWeekRecord; next != null && !next.IsActive; next = next.NextWeekRecord)
                    {
                        inactiveWeeks++;
                    }

                    if (inactiveWeeks >= inTOThreshhold)
                    {
                        employee.ExceedsThreshold = true;
                        element.InactiveEmployees++;
                    }
                    else
                    {
                        employee.ExtAbsence = true;
                        element.ExtendedAbsence++;
                    }
                }
            }

            // For example, 3 inactive out of 12 employees gives 0.25, and an element with no
            // employees gets zero instead of a division by zero.
            if (element.TotalEmployees == 0)
                element.Turnover = 0m;
            else
                element.Turnover = (decimal)element.InactiveEmployees / element.TotalEmployees;

            // Children are analyzed after their parent with the same threshold. The list overload
            // returns on null, which a merged copy with no children can hold.
            Analyze(element.Children, inTOThreshhold);
        }

        private static void Analyze(List<TO_Element> elements, int inTOThreshhold)
        {
            if (elements == null)
                return;
            foreach (TO_Element element in elements)
            {
                Analyze(element, inTOThreshhold);
            }
        }

        /// <summary>
        /// Analyzes each week's client trees, reaching contracts and sites through the recursion.
        /// </summary>
        private static void Analyze(List<TO_Week> weeks, int inTOThreshhold)
        {
            foreach (TO_Week week in weeks)
            {
                Analyze(week.Clients, inTOThreshhold);
            }
        }

        /// <summary>
        /// Merges one week's element tree into the period tree, matching by key at each level. A
        /// match adds that week's counts and one more week of service. A miss adds a copy that
        /// starts at one week. Employee records are not carried into the merged tree, only their
        /// counts.
        /// </summary>
        private static void TO_Collapse(List<TO_Element> combined, List<TO_Element> partialElements)
        {
            foreach (TO_Element element in partialElements)
            {
                TO_Element target = null;
                foreach (TO_Element existing in combined)
                {
                    if (element.Key == existing.Key)
                    {
                        target = existing;
                        existing.TotalEmployees += element.TotalEmployees;
                        existing.NewEmployees += element.NewEmployees;
                        existing.InactiveEmployees += element.InactiveEmployees;
                        existing.ExtendedAbsence += element.ExtendedAbsence;
                        existing.WeeksInService++;
                        break;
                    }
                }

                if (target == null)
                {
                    target = new TO_Element(element);
                    combined.Add(target);
                }

                if (element.Children != null)
                    TO_Collapse(target.Children, element.Children);
            }
        }

        /// <summary>
        /// Collapses each reported week into period.Clients and then reruns Analyze. The merged
        /// nodes have empty employee lists, so that pass only recomputes Turnover from the summed
        /// counts: for example, 6 inactive over 40 summed weekly employees gives 0.15. The period
        /// totals sum only the top-level client nodes, and Turnover stays at zero when their total
        /// is zero.
        /// </summary>
        private static void TO_Overall(TO_Period period, int inTOThreshhold)
        {
            foreach (TO_Week week in period.Weeks)
            {
                TO_Collapse(period.Clients, week.Clients);
            }

            Analyze(period.Clients, inTOThreshhold);

            foreach (TO_Element client in period.Clients)
            {
                period.TotalEmployees += client.TotalEmployees;
                period.NewEmployees += client.NewEmployees;
                period.InactiveEmployees += client.InactiveEmployees;
                period.ExtendedAbsence += client.ExtendedAbsence;
            }

            if (period.TotalEmployees != 0)
                period.Turnover = (decimal)period.InactiveEmployees / period.TotalEmployees;
        }

        /// <summary>
        /// Returns the analyzed period, or null if any step throws. The threshold is the number of
        /// consecutive idle weeks, this one included, that counts as turnover. When no divisions
        /// are given, those of the current user are used.
        /// </summary>
        public static TO_Period TurnoverReport(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, DateTime inStartDate, DateTime inEndDate, int inTOThreshhold = 2, List<PrimaryKey> inDivs = null)
        {
            try
            {
                if (inDivs == null)
                    inDivs = inConnMgr.GetAllDivisionsForCurrentUser();
                string divList = PrimaryKey.BuildList(inDivs, false);

                // Moves the start back to the Sunday on or before it; for example, a Wednesday
                // moves back three days. Every week then runs Sunday to Sunday.
                while (inStartDate.DayOfWeek != DayOfWeek.Sunday)
                    inStartDate = inStartDate.AddDays(-1);

                // One month before the start, moved back to a Sunday, gives lead-in weeks that
                // build employee chains and new-hire history before the first reported week.
                DateTime queryStart = inStartDate.AddMonths(-1);
                DateTime queryEnd = inEndDate;
                while (queryStart.DayOfWeek != DayOfWeek.Sunday)
                    queryStart = queryStart.AddDays(-1);
                // Moves the end forward to the Sunday on or after it so the last week is whole.
                // Shifts must end strictly before this day.
                while (queryEnd.DayOfWeek != DayOfWeek.Sunday)
                    queryEnd = queryEnd.AddDays(1);

                // Only client, contract and site owners narrow the query. Any other owner leaves
                // the filter empty, and @OwnerKey is then never added.
                string ownerFilter = "";
                switch (inOwner)
                {
                    case PrimaryKey.EOwner.eClient:
                        ownerFilter = " AND contracts.FK_Clients=@OwnerKey";
                        break;
                    case PrimaryKey.EOwner.eContract:
                        ownerFilter = " AND sites.FK_Contracts=@OwnerKey";
                        break;
                    case PrimaryKey.EOwner.eSite:
                        ownerFilter = " AND posts.FK_Sites=@OwnerKey";
                        break;
                }

                string sql = "SELECT sch_actualshifts.FK_Shifts, sch_actualshifts.FK_Employees," +
                             "sch_actualshifts.ScheduledStart, sch_actualshifts.ScheduledEnd," +
                             "employees.FirstName, employees.LastName, employees.Race," +
                             "employees.Gender, employees.EmployeeType, employees.FK_Ranks, employees.FK_Titles," +
                             "sch_shifts.FK_Posts, posts.FK_Sites, sites.FK_Contracts, contracts.FK_Clients," +
                             "posts.Name AS PostName, sites.Name As SiteName, contracts.Name AS ContractName, clients.Name AS ClientName " +
                             "FROM sch_actualshifts " +
                             "LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index " +
                             "LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
                             "LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index " +
                             "LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
                             "LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                             "INNER JOIN employees ON sch_actualshifts.FK_Employees=employees.PK_Index " +
                             "WHERE sch_actualshifts.ScheduledStart>=@StartDate AND sch_actualshifts.ScheduledEnd<@EndDate " +
                             "  AND employees.Classification<>@Classification AND (sch_actualshifts.Status & @Cancelled) = 0";
                // A shift passes the division check when its site, its contract or its client is
                // in one of the listed divisions.
                sql = sql + " AND (sites.FK_Divisions IN " + divList + " OR contracts.FK_Divisions IN " + divList + " OR clients.FK_Divisions IN " + divList + ")";
                sql = sql + ownerFilter + " ORDER BY sch_actualshifts.ScheduledStart";

                Query query = new Query(inConnMgr, sql, "sch_actualshifts", false);
                query.AddInputParameter("@StartDate", queryStart);
                query.AddInputParameter("@EndDate", queryEnd);
                // Rows with employee Classification 1000 are excluded, and the Status test drops
                // shifts whose Status has the 4 bit set.
                query.AddInputParameter("@Classification", 1000);
                query.AddInputParameter("@Cancelled", 4);
                if (ownerFilter.Length > 0)
                    query.AddInputParameter("@OwnerKey", inOwnerKey);
                DataTable dt = query.Run();
                query.Close();

                // The period runs from the Sunday-aligned start to queryEnd.
                TO_Period period = new TO_Period(inStartDate, queryEnd);
                List<TO_Week> weeks = period.Weeks;
                // The first pass fills lead-in weeks from queryStart up to inStartDate and leaves
                // queryStart exactly on inStartDate, since both are Sundays. Its last week becomes
                // the prior week of the first reported week, so chains run unbroken across the
                // boundary.
                TO_Week lastLeadWeek = TO_GatherWeeks(dt, weeks, ref queryStart, inStartDate, null);
                int leadWeekCount = weeks.Count;
                TO_GatherWeeks(dt, weeks, ref queryStart, queryEnd, lastLeadWeek);
                // Analyze runs before the lead-in weeks are removed. The reported weeks' links
                // into lead-in records are already in place, so removing those weeks afterwards
                // does not change the results.
                Analyze(weeks, inTOThreshhold);
                // After this, period.Weeks holds only the weeks from inStartDate to queryEnd,
                // which TO_Overall then merges.
                weeks.RemoveRange(0, leadWeekCount);
                TO_Overall(period, inTOThreshhold);
                return period;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Holds a running amount and hours total plus their shares of a matching total.
        /// </summary>
        private class Value
        {
            public decimal Amount { get; set; }
            public decimal AmountPct { get; set; }
            public decimal Hours { get; set; }
            public decimal HoursPct { get; set; }

            public void Add(decimal amt, decimal hours)
            {
                Amount += amt;
                Hours += hours;
            }

            /// <summary>
            /// Sets this value's shares of inTotal and marks inTotal itself as 100 percent. For
            /// example, 250 of 1000 gives AmountPct 0.25, and 12 of 48 hours gives HoursPct 0.25. A
            /// zero total gives a zero share rather than dividing.
            /// </summary>
            public void CalcPct(Value inTotal)
            {
                inTotal.AmountPct = 1.0m;
                inTotal.HoursPct = 1.0m;

                if (inTotal.Amount == 0m)
                    AmountPct = 0m;
                else
                    AmountPct = Amount / inTotal.Amount;

                if (inTotal.Hours == 0m)
                {
                    HoursPct = 0m;
                    return;
                }
                HoursPct = Hours / inTotal.Hours;
            }
        }

        /// <summary>
        /// Accumulates money and hours per entry type, plus the distinct employees seen, for one
        /// report line.
        /// </summary>
        private class Stats
        {
            public string Name { get; set; }
            /// <summary>
            /// Holds the most recently added employee so that consecutive entries for that employee
            /// skip the list search.
            /// </summary>
            private PrimaryKey LastEmp { get; set; }
            public List<PrimaryKey> Employees { get; set; }
            public List<PrimaryKey> Employees_FT { get; set; }
            public List<PrimaryKey> Employees_PT { get; set; }
            public List<PrimaryKey> Employees_OC { get; set; }

            public Value Wages = new Value();
            public Value OT = new Value();
            public Value Benefits = new Value();
            public Value BenefitOT = new Value();
            public Value Deductions = new Value();
            public Value SickLeave = new Value();
            public Value Holiday = new Value();
            public Value Vacation = new Value();
            public Value PTO = new Value();
            public Value ShiftDiff = new Value();

            public Stats()
            {
                Employees = new List<PrimaryKey>();
                Employees_FT = new List<PrimaryKey>();
                Employees_PT = new List<PrimaryKey>();
                Employees_OC = new List<PrimaryKey>();
            }

            /// <summary>
            /// Adds the row's employee once to Employees and to the list for its type. LastEmp
            /// changes only when a new employee is added, so the shortcut covers runs of entries
            /// for the latest new employee; any other employee goes through the linear search.
            /// </summary>
            public void RecordEmp(DataRow row)
            {
                long empKey = (long)row["FK_Employees"];
                if (LastEmp != null && LastEmp == empKey)
                    return;

                bool found = false;
                foreach (PrimaryKey emp in Employees)
                {
                    if (emp == empKey)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    LastEmp = new PrimaryKey(empKey, PrimaryKey.EOwner.eUnknown);
                    Employees.Add(LastEmp);
                    switch ((Employee.EEmpType)(int)row["EmployeeType"])
                    {
                        case Employee.EEmpType.eFullTime:
                            Employees_FT.Add(LastEmp);
                            break;
                        case Employee.EEmpType.ePartTime:
                            Employees_PT.Add(LastEmp);
                            break;
                        case Employee.EEmpType.eOnCall:
                            Employees_OC.Add(LastEmp);
                            break;
                    }
                }
            }

            public void ApplyStats(DataRow row)
            {
                // Rate and Hours are read as float and converted to decimal; for example, a rate
                // of 15.5 times 8 hours gives 124.
                decimal rate = (decimal)(float)row["Rate"];
                decimal hours = (decimal)(float)row["Hours"];
                decimal amount = rate * hours;

                // Entry types not listed add no money or hours, but RecordEmp still counts the
                // employee.
                switch ((Payroll.EAcctEntryType)(int)row["Type"])
                {
                    case Payroll.EAcctEntryType.eBenefit_OnCheck:
                    case Payroll.EAcctEntryType.eBenefit_Indirect:
                        Benefits.Add(amount, hours);
                        break;
                    case Payroll.EAcctEntryType.eBenefit_Overtime:
                        BenefitOT.Add(amount, hours);
                        break;
                    case Payroll.EAcctEntryType.eDeduction:
                        Deductions.Add(amount, hours);
                        break;
                    case Payroll.EAcctEntryType.eHoliday:
                        Holiday.Add(amount, hours);
                        break;
                    case Payroll.EAcctEntryType.eOvertime:
                        OT.Add(amount, hours);
                        break;
                    case Payroll.EAcctEntryType.ePayroll:
                        Wages.Add(amount, hours);
                        break;
                    case Payroll.EAcctEntryType.ePTO:
                        PTO.Add(amount, hours);
                        break;
                    case Payroll.EAcctEntryType.eShiftDiff:
                        ShiftDiff.Add(amount, hours);
                        break;
                    case Payroll.EAcctEntryType.eSickLeave:
                        SickLeave.Add(amount, hours);
                        break;
                    case Payroll.EAcctEntryType.eVacation:
                        Vacation.Add(amount, hours);
                        break;
                }
                RecordEmp(row);
            }

            /// <summary>
            /// Called on a total Stats: each listed Stats takes its shares of the matching bucket
            /// here.
            /// </summary>
            public void ApplyPercents(List<Stats> inStats)
            {
                foreach (Stats stat in inStats)
                {
                    stat.BenefitOT.CalcPct(BenefitOT);
                    stat.Benefits.CalcPct(Benefits);
                    stat.Deductions.CalcPct(Deductions);
                    stat.Holiday.CalcPct(Holiday);
                    stat.OT.CalcPct(OT);
                    stat.PTO.CalcPct(PTO);
                    stat.ShiftDiff.CalcPct(ShiftDiff);
                    stat.SickLeave.CalcPct(SickLeave);
                    stat.Vacation.CalcPct(Vacation);
                    stat.Wages.CalcPct(Wages);
                }
            }
        }

        private class BatchStats : Stats
        {
            /// <summary>
            /// Key of the payroll batch, compared against each entry's FK_Batch.
            /// </summary>
            public PrimaryKey BatchKey { get; set; }
        }

        /// <summary>
        /// Identifies a requirement by its first non-null key, with the owner type taken from that
        /// key's column and the name from the matching description column. A row with all five keys
        /// null leaves Owner at its default and OwnerKey and Name null.
        /// </summary>
        private class ReqStats : Stats
        {
            public PrimaryKey.EOwner Owner { get; set; }
            public PrimaryKey OwnerKey { get; set; }

            public ReqStats(DataRow inRow)
            {
                if (!inRow.IsNull("FK_Authorizations"))
                {
                    Owner = PrimaryKey.EOwner.eAuthorization;
                    OwnerKey = new PrimaryKey(inRow, "FK_Authorizations", PrimaryKey.EOwner.eUnknown);
                    Name = inRow["AuthName"] as string;
                    return;
                }
                if (!inRow.IsNull("FK_Licenses"))
                {
                    Owner = PrimaryKey.EOwner.eLicenseType;
                    OwnerKey = new PrimaryKey(inRow, "FK_Licenses", PrimaryKey.EOwner.eUnknown);
                    Name = inRow["LicenseName"] as string;
                    return;
                }
                if (!inRow.IsNull("FK_Skills"))
                {
                    Owner = PrimaryKey.EOwner.eSkillType;
                    OwnerKey = new PrimaryKey(inRow, "FK_Skills", PrimaryKey.EOwner.eUnknown);
                    Name = inRow["SkillName"] as string;
                    return;
                }
                if (!inRow.IsNull("FK_Groups"))
                {
                    Owner = PrimaryKey.EOwner.eGroup;
                    OwnerKey = new PrimaryKey(inRow, "FK_Groups", PrimaryKey.EOwner.eUnknown);
                    Name = inRow["GroupName"] as string;
                    return;
                }
                if (!inRow.IsNull("FK_Criteria"))
                {
                    Owner = PrimaryKey.EOwner.eCriteria;
                    OwnerKey = new PrimaryKey(inRow, "FK_Criteria", PrimaryKey.EOwner.eUnknown);
                    Name = inRow["CriteriaName"] as string;
                }
            }
        }

        /// <summary>
        /// Result of TurnoverReport: Weeks holds only the reported weeks, and Clients holds their
        /// merged tree with period-wide counts.
        /// </summary>
        public class TO_Period
        {
            public DateTime StartDate;
            public DateTime EndDate;
            public List<TO_Week> Weeks;
            public List<TO_Element> Clients;
            public int TotalEmployees;
            public int NewEmployees;
            public int InactiveEmployees;
            public int ExtendedAbsence;
            public decimal Turnover;

            public TO_Period(DateTime inStartDate, DateTime inEndDate)
            {
                StartDate = inStartDate;
                EndDate = inEndDate;
                Weeks = new List<TO_Week>();
                Clients = new List<TO_Element>();
            }
        }

        /// <summary>
        /// One employee's record in one element for one week. PriorWeekRecord and NextWeekRecord
        /// link the same employee's records in consecutive weeks of the same branch.
        /// </summary>
        public class TO_Employee
        {
            public bool LoadedPhoto;
            private Image mPhoto;
            public int ShiftCount;

            public PrimaryKey Key { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public bool Male { get; set; }
            public PrimaryKey Race { get; set; }
            public PrimaryKey Rank { get; set; }
            public PrimaryKey Title { get; set; }
            public TO_Employee PriorWeekRecord { get; set; }
            public TO_Employee NextWeekRecord { get; set; }

            public bool IsActive
            {
                get { return ShiftCount > 0; }
            }

            /// <summary>
            /// Set by Analyze when an idle streak is shorter than the threshold.
            /// </summary>
            public bool ExtAbsence { get; set; }
            /// <summary>
            /// Set by Analyze when an idle streak reaches the threshold.
            /// </summary>
            public bool ExceedsThreshold { get; set; }

            /// <summary>
            /// Links this record after the given prior-week record when one is given. Rank and
            /// Title stay null when their columns are null.
            /// </summary>
            public TO_Employee(DataRow row, TO_Employee inPriorWeekEmp, TO_Element inOwner, TO_Element inPriorWeek)
            {
                Key = new PrimaryKey(row, "FK_Employees", PrimaryKey.EOwner.eUnknown);
                PriorWeekRecord = inPriorWeekEmp;
                if (PriorWeekRecord != null)
                    PriorWeekRecord.NextWeekRecord = this;

                FirstName = row["FirstName"] as string;
                LastName = row["LastName"] as string;
                string gender = row["Gender"] as string;
                // Male is true only when Gender starts with 'M'; a null or empty gender gives
                // false.
                Male = !string.IsNullOrEmpty(gender) && gender[0] == 'M';
                Race = new PrimaryKey(row, "Race", PrimaryKey.EOwner.eUnknown);
                if (!row.IsNull("FK_Ranks"))
                    Rank = new PrimaryKey(row, "FK_Ranks", PrimaryKey.EOwner.eUnknown);
                if (!row.IsNull("FK_Titles"))
                    Title = new PrimaryKey(row, "FK_Titles", PrimaryKey.EOwner.eUnknown);
            }

            /// <summary>
            /// Carries an employee into the next week with zero shifts and links the two records in
            /// both directions. The new record stays inactive unless a row for this week adds a
            /// shift.
            /// </summary>
            public TO_Employee(TO_Employee inEmp)
            {
                Key = inEmp.Key;
                FirstName = inEmp.FirstName;
                LastName = inEmp.LastName;
                Male = inEmp.Male;
                Race = inEmp.Race;
                Title = inEmp.Title;
                Rank = inEmp.Rank;
                PriorWeekRecord = inEmp;
                ShiftCount = 0;
                if (PriorWeekRecord != null)
                    PriorWeekRecord.NextWeekRecord = this;
            }

            public override string ToString()
            {
                return string.Format("{0}, {1}", LastName, FirstName);
            }

            public Image Photo
            {
                get { return mPhoto; }
                // Setting the photo also sets it on every later record in the chain, so all weeks
                // share one image.
                set
                {
                    mPhoto = value;
                    if (NextWeekRecord != null)
                        NextWeekRecord.Photo = value;
                }
            }
        }

        /// <summary>
        /// One client, contract or site node, in either a week's tree or the merged period tree,
        /// with its turnover counts.
        /// </summary>
        public class TO_Element
        {
            public int WeeksInService;
            public int TotalEmployees;
            public int NewEmployees;
            public int InactiveEmployees;
            public int ExtendedAbsence;
            public decimal Turnover;

            public PrimaryKey Key { get; set; }
            public string Name { get; set; }
            public TO_Element Parent { get; private set; }
            public List<TO_Element> Children { get; private set; }
            public List<TO_Employee> Employees { get; private set; }

            /// <summary>
            /// Index 0 is clients, 1 contracts and 2 sites. TO_GatherElement's recursion depth and
            /// the name switch below depend on this order.
            /// </summary>
            public static string[] Fields = new string[] { "FK_Clients", "FK_Contracts", "FK_Sites" };

            /// <summary>
            /// TO_GatherElement passes the prior week's node as inParent. Its employees are copied
            /// here as linked zero-shift records, so anyone seen last week is listed this week and
            /// turns inactive if no row adds a shift. With a parent, the name is copied and the
            /// row's name column is not read.
            /// </summary>
            public TO_Element(PrimaryKey inKey, TO_Element inParent, DataRow row, int inFieldIndex)
            {
                Key = inKey;
                Parent = inParent;
                Children = new List<TO_Element>();
                Employees = new List<TO_Employee>();

                if (inParent != null)
                {
                    foreach (TO_Employee emp in inParent.Employees)
                    {
                        Employees.Add(new TO_Employee(emp));
                    }
                }

                if (Parent != null)
                {
                    Name = Parent.Name;
                    return;
                }

                switch (inFieldIndex)
                {
                    case 0:
                        Name = row["ClientName"] as string;
                        break;
                    case 1:
                        Name = row["ContractName"] as string;
                        break;
                    case 2:
                        Name = row["SiteName"] as string;
                        break;
                }
            }

            /// <summary>
            /// Copies the key, name and counts into the merged tree, with one week of service and
            /// an empty employee list.
            /// </summary>
            public TO_Element(TO_Element e)
            {
                Key = e.Key;
                Name = e.Name;
                Employees = new List<TO_Employee>();
                TotalEmployees = e.TotalEmployees;
                NewEmployees = e.NewEmployees;
                InactiveEmployees = e.InactiveEmployees;
                ExtendedAbsence = e.ExtendedAbsence;
                Turnover = e.Turnover;
                WeeksInService = 1;
                if (e.Children != null)
                    Children = new List<TO_Element>();
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// A seven-day week; TO_GatherWeek includes shifts starting at StartDate and excludes those
        /// starting at EndDate.
        /// </summary>
        public class TO_Week
        {
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            public List<TO_Element> Clients { get; private set; }

            public TO_Week(DateTime inStartDate, DateTime inEndDate)
            {
                StartDate = inStartDate;
                EndDate = inEndDate;
                Clients = new List<TO_Element>();
            }
        }
    }
}
