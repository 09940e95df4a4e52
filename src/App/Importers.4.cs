/*
 * Holds one-off maintenance routines for the Importers class. Each routine opens its own queries
 * on the supplied ConnMgr, writes a CSV file or changes the database, and closes what it opened.
 * One routine joins enrolled employees to their address, phone and email rows and writes an
 * enrollee record per employee, followed by spouse and child rows. Another classifies scheduled
 * shifts as commissioned through licenses, authorizations and criteria, then totals payroll hours,
 * pay and headcounts per class; IsShiftComm, IsAuthComm and IsCriteriaComm share one SCaches
 * instance for the whole run. A week-at-a-time archiver copies gm_history rows into CSV files and
 * deletes them in batches, and the rest are small test and group-import routines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using HQ;
using HQ.ActionSys;
using HQ.Data_Access;
using HQ.CriteriaSys;

namespace HQ.App
{
    partial class Importers
    {
        /// <summary>
        /// Writes one employee record, then spouse and child rows, for each group member whose
        /// election field holds one of four values. Each run creates the output file anew in the
        /// working directory. The method owns its Query and StreamWriter and closes both only after
        /// every employee is written.
        /// </summary>
        static void ExportWellnessPlanEnrollees(ConnMgr inConnMgr)
        {
            StreamWriter theWriter = new StreamWriter("MEC Enrollemnt.csv");

            // The header has 22 columns, and each data row below also writes exactly 22 fields.
            // Only the last field of a row passes true, so adding or removing a column means
            // changing every row block in the same way.
            Utilities.WriteCSVField(theWriter, "Group Number", false);
            Utilities.WriteCSVField(theWriter, "Division", false);
            Utilities.WriteCSVField(theWriter, "Last Name", false);
            Utilities.WriteCSVField(theWriter, "First Name", false);
            Utilities.WriteCSVField(theWriter, "Middle Initial", false);
            Utilities.WriteCSVField(theWriter, "Suffix", false);
            Utilities.WriteCSVField(theWriter, "Sex", false);
            Utilities.WriteCSVField(theWriter, "Mar Status", false);
            Utilities.WriteCSVField(theWriter, "EE SS", false);
            Utilities.WriteCSVField(theWriter, "DEP SS", false);
            Utilities.WriteCSVField(theWriter, "Relationship", false);
            Utilities.WriteCSVField(theWriter, "Date of Birth", false);
            Utilities.WriteCSVField(theWriter, "Fulltime Employment Date", false);
            Utilities.WriteCSVField(theWriter, "Medical Coverage Elected", false);
            Utilities.WriteCSVField(theWriter, "Address1", false);
            Utilities.WriteCSVField(theWriter, "Address2", false);
            Utilities.WriteCSVField(theWriter, "City", false);
            Utilities.WriteCSVField(theWriter, "State", false);
            Utilities.WriteCSVField(theWriter, "Zip", false);
            Utilities.WriteCSVField(theWriter, "Home Telephone", false);
            Utilities.WriteCSVField(theWriter, "Work Telephone", false);
            Utilities.WriteCSVField(theWriter, "Email Address", true);

            //Get the employees
            string theSQL = "SELECT employees.PK_Index, FirstName, LastName, MiddleName, Suffix, Gender, divisions.Prefix, SSN, DOB, HireDate,empgroupmemfields.KeyValue";
            // Because every join is an inner join, employees lacking a division, a membership in
            // the group or a matching field row are left out.
            theSQL += " FROM employees INNER JOIN divisions ON employees.FK_Divisions=divisions.PK_Index";
            theSQL += " INNER JOIN empgroupmems ON empgroupmems.FK_Employees=employees.PK_Index";
            theSQL += " INNER JOIN empgroupmemfields ON empgroupmemfields.FK_EmpGroupMems=empgroupmems.PK_Index";
            // The KeyValue list must match the cases of the switch below; a value added here
            // without a case would leave coverage and marital status empty.
            theSQL += " WHERE empgroupmems.FK_Groups=407 AND empgroupmemfields.FK_EmpGroupFields=3110 AND empgroupmemfields.KeyValue IN (3054, 3055, 3056, 3057)";
            theSQL += " ORDER BY LastName, FirstName, MiddleName";
            // This Query is reused through Reset for the address, phone and email lookups of each
            // employee.
            Query theQuery = new Query(inConnMgr, theSQL, "employees", false);
            DataTable theTable = theQuery.Run();
            // foreach reads theTable.Rows once at the start, so reassigning theTable inside the
            // loop for the lookups does not change which employee rows are visited.
            foreach (DataRow theRow in theTable.Rows)
            {
                // The key is kept as object and bound as-is to @EmpKey in each of the three
                // lookups.
                object theEmployeeKey = theRow["PK_Index"];

                //Get DOB
                string theDOB = "";
                // A null date leaves the field empty instead of failing the DateTime cast;
                // ToShortDateString formats with the current culture.
                if (!theRow.IsNull("DOB"))
                {
                    DateTime theTmp = (DateTime)theRow["DOB"];
                    theDOB = theTmp.ToShortDateString();
                }
                //Get Employment Date
                string theEmpDate = "";
                if (!theRow.IsNull("HireDate"))
                {
                    DateTime theTmp = (DateTime)theRow["HireDate"];
                    theEmpDate = theTmp.ToShortDateString();
                }

                //Get the address
                DataRow theAddress = null;
                DataRow theEmail = null;
                DataRow thePhoneNum = null;
                #region Address
                // Picks the first address whose Descr contains "home" in any case, otherwise the
                // first row returned, otherwise null. For example, rows described "Work" and "Home
                // Office" give the "Home Office" row.
                theSQL = "SELECT * from addresses WHERE FK_Employees=@EmpKey";
                theQuery.Reset(theSQL);
                theQuery.AddInputParameter("@EmpKey", theEmployeeKey);
                theTable = theQuery.Run();
                foreach (DataRow theRow2 in theTable.Rows)
                {
                    // With `as string` a null description becomes null, so such a row is skipped
                    // in the search but can still be chosen as the fallback below.
                    string theDesc = theRow2["Descr"] as string;
                    if (theDesc != null)
                    {
                        theDesc = theDesc.ToLower();
                        if (theDesc.Contains("home"))
                        {
                            theAddress = theRow2;
                            break;
                        }
                    }
                }
                if (theAddress == null && theTable.Rows.Count > 0)
                    theAddress = theTable.Rows[0];
                #endregion Address

                #region Phone
                // The loop stops at the first row mentioning either "home" or "cell", so row order
                // decides between them. Rows "Cell" then "Home" give the cell number, not the home
                // one.
                theSQL = "SELECT * from phonenums WHERE FK_Employees=@EmpKey";
                theQuery.Reset(theSQL);
                theQuery.AddInputParameter("@EmpKey", theEmployeeKey);
                theTable = theQuery.Run();
                foreach (DataRow theRow2 in theTable.Rows)
                {
                    string theDesc = theRow2["Descr"] as string;
                    if (theDesc != null)
                    {
                        theDesc = theDesc.ToLower();
                        if (theDesc.Contains("home"))
                        {
                            thePhoneNum = theRow2;
                            break;
                        }
                        if (theDesc.Contains("cell"))
                        {
                            thePhoneNum = theRow2;
                            break;
                        }
                    }
                }
                // If no description matches, the first phone row is used; with no rows at all the
                // column is written empty.
                if (thePhoneNum == null && theTable.Rows.Count > 0)
                    thePhoneNum = theTable.Rows[0];
                #endregion Phone

                #region Email
                // The email lookup follows the same rule as the address lookup: first "home"
                // match, else first row, else empty.
                theSQL = "SELECT * from emails WHERE FK_Employees=@EmpKey";
                theQuery.Reset(theSQL);
                theQuery.AddInputParameter("@EmpKey", theEmployeeKey);
                theTable = theQuery.Run();
                foreach (DataRow theRow2 in theTable.Rows)
                {
                    string theDesc = theRow2["Descr"] as string;
                    if (theDesc != null)
                    {
                        theDesc = theDesc.ToLower();
                        if (theDesc.Contains("home"))
                        {
                            theEmail = theRow2;
                            break;
                        }
                    }
                }
                if (theEmail == null && theTable.Rows.Count > 0)
                    theEmail = theTable.Rows[0];
                #endregion Email

                //Mem, Mem&Child, Mem&Sp, Family
                int theElection = (int)(long)theRow["KeyValue"];
                // KeyValue arrives as a boxed long, so it was unboxed as long before narrowing,
                // because unboxing it straight to int would throw. The switch then maps it as in
                // this example: 3056 gives coverage "ES" and marital status "M". A value outside
                // the four cases leaves both empty.
                string theCoverage = "";
                string theMarStatus = "";
                switch (theElection)
                {
                    case 3054:
                        theCoverage = "EE";
                        theMarStatus = "";
                        break;
                    case 3055:
                        theCoverage = "EC";
                        theMarStatus = "";
                        break;
                    case 3056:
                        theCoverage = "ES";
                        theMarStatus = "M";
                        break;
                    case 3057:
                        theCoverage = "EF";
                        theMarStatus = "M";
                        break;
                }

                //Process the employee record
                string theMI = theRow["MiddleName"] as string;
                // Shortens the middle name to its first letter, so "Anne" becomes "A"; null and
                // one-letter names pass through unchanged.
                if (theMI != null && theMI.Length > 1)
                    theMI = theMI.Substring(0, 1);

                // Every row starts with the same fixed group number. The employee's own row leaves
                // DEP SS empty and writes "EE" as its relationship.
                Utilities.WriteCSVField(theWriter, "H870720", false);
                Utilities.WriteCSVField(theWriter, theRow["Prefix"] as string, false);
                Utilities.WriteCSVField(theWriter, theRow["LastName"] as string, false);
                Utilities.WriteCSVField(theWriter, theRow["FirstName"] as string, false);
                Utilities.WriteCSVField(theWriter, theMI, false);
                Utilities.WriteCSVField(theWriter, theRow["Suffix"] as string, false);
                Utilities.WriteCSVField(theWriter, theRow["Gender"] as string, false);
                Utilities.WriteCSVField(theWriter, theMarStatus, false);
                Utilities.WriteCSVField(theWriter, SSNFilter.Format(theRow["SSN"] as string), false);
                Utilities.WriteCSVField(theWriter, "", false);
                Utilities.WriteCSVField(theWriter, "EE", false);
                Utilities.WriteCSVField(theWriter, theDOB, false);
                Utilities.WriteCSVField(theWriter, theEmpDate, false);
                Utilities.WriteCSVField(theWriter, theCoverage, false);
                // With no address row, five empty fields keep the row at 22 columns.
                if (theAddress == null)
                {
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                }
                else
                {
                    // Splits the stored address on CR and LF, dropping empty pieces. "12 Main
                    // St\r\n\r\nApt 4" becomes Address1 "12 Main St" and Address2 "Apt 4"; any
                    // third line is not written.
                    string[] theLines = (theAddress["Address"] as string).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    Utilities.WriteCSVField(theWriter, theLines.Length > 0 ? theLines[0] : "", false);
                    Utilities.WriteCSVField(theWriter, theLines.Length > 1 ? theLines[1] : "", false);
                    Utilities.WriteCSVField(theWriter, theAddress["City"] as string, false);
                    Utilities.WriteCSVField(theWriter, theAddress["State"] as string, false);
                    Utilities.WriteCSVField(theWriter, theAddress["Zip"] as string, false);
                }
                // The chosen phone goes in Home Telephone after PhoneNumFilter formatting, and
                // Work Telephone is written empty.
                Utilities.WriteCSVField(theWriter, thePhoneNum == null ? "" : PhoneNumFilter.Format(thePhoneNum["Number"] as string), false);
                Utilities.WriteCSVField(theWriter, "", false);
                Utilities.WriteCSVField(theWriter, theEmail == null ? "" : theEmail["Address"] as string, true);

                //Process any dependents
                if (theElection == 3056 || theElection == 3057)
                {
                    //Add a row for the spouse
                    Utilities.WriteCSVField(theWriter, "H870720", false);
                    // The spouse row fills only division, last name, gender, marital status, the
                    // employee's SSN, "SP" and the coverage; all other fields are empty. Gender is
                    // flipped: a value starting with "M" gives "F", and any other value gives "M".
                    Utilities.WriteCSVField(theWriter, theRow["Prefix"] as string, false);
                    Utilities.WriteCSVField(theWriter, theRow["LastName"] as string, false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, (theRow["Gender"] as string).StartsWith("M") ? "F" : "M", false);
                    Utilities.WriteCSVField(theWriter, theMarStatus, false);
                    Utilities.WriteCSVField(theWriter, SSNFilter.Format(theRow["SSN"] as string), false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "SP", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, theCoverage, false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", false);
                    Utilities.WriteCSVField(theWriter, "", true);
                }

                //Process any dependents
                if (theElection == 3055 || theElection == 3057)
                {
                    //Add a row for each child
                    for (int i = 0; i < 4; i++)
                    {
                        // Each employee electing 3055 or 3057 gets four identical child rows. Each
                        // row carries the employee's division, last name and SSN, a fixed
                        // relationship text and the coverage code, with names and dates left
                        // blank.
                        Utilities.WriteCSVField(theWriter, "H870720", false);
                        Utilities.WriteCSVField(theWriter, theRow["Prefix"] as string, false);
                        Utilities.WriteCSVField(theWriter, theRow["LastName"] as string, false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, SSNFilter.Format(theRow["SSN"] as string), false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "CH/SC/GC/HC/OC", false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, theCoverage, false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "", false);
                        Utilities.WriteCSVField(theWriter, "", true);
                    }
                }
            }
            // The shared query is closed only here, after all per-employee lookups are done.
            theQuery.Close();
            theWriter.Close();
        }

        /// <summary>
        /// Loads the criteria with a fixed key and evaluates it for one fixed key, passing owner
        /// data that holds a single post entry and a log of type eNone. The result is discarded, so
        /// the method only exercises the evaluation path.
        /// </summary>
        static void TestPayrollCriteria(ConnMgr inConnMgr)
        {
            Criteria theCriteria = Criteria.Load(inConnMgr, new PrimaryKey(28L));

            //Setup some test owner data
            OwnerData theOwners = new OwnerData();
            theOwners.Add(PrimaryKey.EOwner.ePost, new PrimaryKey(2898L));

            EvalLog theLog = new EvalLog(EvalLog.ELogType.eNone);
            theCriteria.Evaluate(inConnMgr, new PrimaryKey(50611L, PrimaryKey.EOwner.eUnknown), theLog, theOwners);
        }



        /// <summary>
        /// Builds a CSV summary in the working directory of commissioned and non-commissioned
        /// payroll for a fixed one-year window. It loads the shifts active in the window,
        /// classifies each with IsShiftComm, and reads the payroll entries for the window. Each
        /// entry is matched to a classified shift, and security-contract entries are totalled per
        /// employee and overall. It then counts active employees by class and writes totals, rate
        /// ranges and both shift lists.
        /// </summary>
        static void GatherInsuranceStats(ConnMgr inConnMgr, ref int processed)
        {
            //Setup the date range
            DateTime theStart = new DateTime(2012, 11, 1);
            // The window is half-open: it starts on the fixed start date and stops short of the
            // same date a year later.
            DateTime theEnd = theStart.AddYears(1);

            //Get all the shifts for the dates involved
            SCaches theCaches = new SCaches();
            // One SCaches instance serves every IsShiftComm call in this run, so each
            // authorization key is looked up in authdeps at most once.
            string theSQL = null;
            // The three LEFT JOINs multiply rows. A shift whose post, site and contract have 2, 1
            // and 3 requirement rows yields 6 rows, and one with none yields a single row of
            // nulls. Ordering by PK_Index first keeps all rows of a shift adjacent, which
            // IsShiftComm relies on.
            theSQL = "SELECT sch_shifts.PK_Index, sch_shifts.Name AS ShiftName,";
            theSQL += "posts.Name AS PostName, sites.Name AS SiteName, contracts.Name AS ContractName, clients.Name AS ClientName,";
            theSQL += "sites.FK_Divisions AS SiteDiv, contracts.FK_Divisions AS ContractDiv, clients.FK_Divisions AS ClientDiv,";
            theSQL += "PostReqs.FK_Licenses AS PRLic, PostReqs.FK_Authorizations AS PRAuth, PostReqs.FK_Criteria AS PRCrit,";
            theSQL += "SiteReqs.FK_Licenses AS SRLic, SiteReqs.FK_Authorizations AS SRAuth, SiteReqs.FK_Criteria AS SRCrit,";
            theSQL += "ContractReqs.FK_Licenses AS CRLic, ContractReqs.FK_Authorizations AS CRAuth, ContractReqs.FK_Criteria AS CRCrit,";
            theSQL += "contracts.ContractType ";
            theSQL += "FROM sch_shifts INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index ";
            theSQL += "INNER JOIN sites ON posts.FK_Sites=sites.PK_Index ";
            theSQL += "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index ";
            theSQL += "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index ";
            theSQL += "LEFT JOIN sch_requirements AS PostReqs ON posts.PK_Index=PostReqs.FK_Posts ";
            theSQL += "LEFT JOIN sch_requirements AS SiteReqs ON sites.PK_Index=SiteReqs.FK_Sites ";
            theSQL += "LEFT JOIN sch_requirements AS ContractReqs ON contracts.PK_Index=ContractReqs.FK_Contracts ";
            // A record counts as active when it starts before the window's end and either has no
            // end date or ends after the window's start. The site columns carry a trailing
            // underscore in their names.
            theSQL += "WHERE (sch_shifts.StartDate<@End AND (sch_shifts.EndDate IS NULL OR sch_shifts.EndDate>@Start))   ";
            theSQL += "AND (posts.StartDate<@End AND (posts.EndDate IS NULL OR posts.EndDate>@Start))   ";
            theSQL += "AND (sites.StartDate_<@End AND (sites.EndDate_ IS NULL OR sites.EndDate_>@Start))   ";
            theSQL += "AND (contracts.StartDate<@End AND (contracts.EndDate IS NULL OR contracts.EndDate>@Start)) ";
            theSQL += "ORDER BY sch_shifts.PK_Index, clients.Name, contracts.Name, sites.Name, posts.Name, sch_shifts.Name";
            Query theQuery = new Query(inConnMgr, theSQL, "sch_shifts", false);
            theQuery.AddInputParameter("@End", theEnd);
            theQuery.AddInputParameter("@Start", theStart);
            DataTable theTable = theQuery.Run();

            //Classify the shifts into commissioned and non-commissioned based on their Licenses, Authorizations, & Criteria
            List<SShift> theCommShifts = new List<SShift>(theTable.Rows.Count);
            List<SShift> theNonCommShifts = new List<SShift>(theTable.Rows.Count);
            // The for has no increment, because IsShiftComm moves i past every row of the current
            // shift. For example, rows 0 to 2 for one shift and row 3 for the next leave i at 3
            // after the first call.
            for (int i = 0; i < theTable.Rows.Count; )
            {
                // The row is captured before the call because IsShiftComm advances i, so each
                // SShift is built from the first row of its shift.
                DataRow theRow = theTable.Rows[i];
                bool theComm = IsShiftComm(inConnMgr, theTable, ref i, theCaches);
                SShift theShift = new SShift(theRow);
                if (theComm)
                    theCommShifts.Add(theShift);
                else
                    theNonCommShifts.Add(theShift);
                //IsShiftComm is responisble for incrementing i for us
            }

            //Gather up all the payroll data for the time period with commissioned filters
            theSQL = "SELECT Hours, Rate, Type, sch_actualshifts.FK_Shifts, sch_actualshifts.FK_Employees,employees.FirstName, employees.LastName, employees.EmployeeID, Employees.TermDate,employees.HireDate, employees.FK_Ranks, employees.EmployeeType ";
            // Only payroll-type entries that have payroll data and were scheduled to start inside
            // the window are read. Ordering by employee lets the aggregation below detect when the
            // employee changes.
            theSQL += "FROM sch_acctentry INNER JOIN sch_actualshifts ON sch_acctentry.FK_ActualShifts=sch_actualshifts.PK_Index ";
            theSQL += "INNER JOIN employees ON sch_actualshifts.FK_Employees=employees.PK_Index ";
            theSQL += "WHERE Type=@Type AND FK_PayrollData IS NOT NULL AND sch_actualshifts.ScheduledStart>=@Start AND sch_actualshifts.ScheduledStart<@End ";
            theSQL += "ORDER BY sch_actualshifts.FK_Employees";
            theQuery.Reset(theSQL);
            theQuery.AddInputParameter("@Start", theStart);
            theQuery.AddInputParameter("@End", theEnd);
            theQuery.AddInputParameter("@Type", (int)Payroll.EAcctEntryType.ePayroll);
            theTable = theQuery.Run();

            //Aggregate it by employee
            List<SEmployee> theEmployees = new List<SEmployee>(theTable.Rows.Count);
            // theCurEmployee tracks the employee of the current run of rows, and the decimals and
            // counters hold the grand totals written at the end.
            SEmployee theCurEmployee = null;
            decimal theCommHours = 0, theCommPay = 0;
            decimal theNonCommHours = 0, theNonCommPay = 0;
            int theCommFTEmps = 0, theNonCommFTEmps = 0, theCommPTEmps = 0, theNonCommPTEmps = 0, theCommFTSupes = 0, theNonCommFTSupes = 0, theCommPTSupes = 0, theNonCommPTSupes = 0;

            // 9999 and 0 are starting values for the rate ranges. If no positive rate lands in a
            // bucket, those values are what gets written as its range.
            decimal theMinCommPay = 9999;
            decimal theMaxCommPay = 0;
            decimal theMinNonCommPay = 9999;
            decimal theMaxNonCommPay = 0;
            decimal theMinSupePay = 9999;
            decimal theMaxSupePay = 0;

            foreach (DataRow theRow in theTable.Rows)
            {
                //Get the shift
                SShift theShift = null;
                // The commissioned list is searched first and then the non-commissioned one, so
                // each payroll row costs a linear scan over the shifts.
                long theShiftKey = (long)theRow["FK_Shifts"];
                bool theIsComm = false;
                foreach (SShift theCand in theCommShifts)
                {
                    if (theCand.ShiftKey == theShiftKey)
                    {
                        theShift = theCand;
                        theIsComm = true;
                        break;
                    }
                }
                if (!theIsComm)
                {
                    foreach (SShift theCand in theNonCommShifts)
                    {
                        if (theCand.ShiftKey == theShiftKey)
                        {
                            theShift = theCand;
                            theIsComm = false;
                            break;
                        }
                    }
                }
                // A shift key missing from both lists becomes a new SShift in the non-commissioned
                // list. Later entries for that shift then find it, and it appears in the
                // non-commissioned shift listing.
                if (theShift == null)
                {
                    theShift = new SShift(theShiftKey);
                    theNonCommShifts.Add(theShift);
                }

                //We only care about regular employees, so filter out contractors, security, police, etc.
                if (theShift.ContractType == Contract.EContractType.eSecurity)
                {
                    //Get the employee
                    long theEmployeeKey = (long)theRow["FK_Employees"];
                    // This relies on the ORDER BY FK_Employees: a new SEmployee is created only
                    // when the key changes. Rows of other contract types are skipped without
                    // resetting theCurEmployee, so an employee's security rows still merge across
                    // them.
                    if (theCurEmployee == null || theCurEmployee.Key != theEmployeeKey)
                    {
                        theCurEmployee = new SEmployee(theRow, theStart, theEnd);
                        theEmployees.Add(theCurEmployee);
                    }

                    // Hours and Rate arrive as boxed float, so each is unboxed as float before
                    // converting to decimal; unboxing straight to decimal would throw
                    // InvalidCastException.
                    decimal theHours = (decimal)(float)theRow["Hours"];
                    decimal theRate = (decimal)(float)theRow["Rate"];
                    decimal thePay = theHours * theRate;

                    // Rates of zero or below are kept out of the ranges but still add to hours and
                    // pay. Supervisors are checked first, so their rates never enter the
                    // commissioned or non-commissioned ranges.
                    if (theRate > 0)
                    {
                        if (theCurEmployee.isSupervisor)
                        {
                            if (theMaxSupePay < theRate)
                                theMaxSupePay = theRate;
                            if (theMinSupePay > theRate)
                                theMinSupePay = theRate;
                        }
                        else if (theIsComm)
                        {
                            if (theMaxCommPay < theRate)
                                theMaxCommPay = theRate;
                            if (theMinCommPay > theRate)
                                theMinCommPay = theRate;
                        }
                        else
                        {
                            if (theMaxNonCommPay < theRate)
                                theMaxNonCommPay = theRate;
                            if (theMinNonCommPay > theRate)
                                theMinNonCommPay = theRate;
                        }
                    }

                    // An employee can have both hasComm and hasNonComm set when they worked both
                    // kinds of shift.
                    if (theIsComm)
                    {
                        theCurEmployee.hasComm = true;
                        theCurEmployee.CommHours += theHours;
                        theCurEmployee.CommPay += thePay;

                        theCommHours += theHours;
                        theCommPay += thePay;
                    }
                    else
                    {
                        theCurEmployee.hasNonComm = true;
                        theCurEmployee.NonCommHours += theHours;
                        theCurEmployee.NonCommPay += thePay;

                        theNonCommHours += theHours;
                        theNonCommPay += thePay;
                    }
                }
            }

            //Process the employee counts
            foreach (SEmployee theCand in theEmployees)
            {
                // Only active employees are counted. Supervisors land in the full-time supervisor
                // counters regardless of their part-time flag. Any commissioned hours put an
                // employee in a commissioned counter, even if they also have non-commissioned
                // hours.
                if (theCand.isActive)
                {
                    if (theCand.isSupervisor)
                    {
                        if (theCand.hasComm)
                            theCommFTSupes++;
                        else
                            theNonCommFTSupes++;
                    }
                    else
                    {
                        if (theCand.isPartTime)
                        {
                            if (theCand.hasComm)
                                theCommPTEmps++;
                            else
                                theNonCommPTEmps++;
                        }
                        else
                        {
                            if (theCand.hasComm)
                                theCommFTEmps++;
                            else
                                theNonCommFTEmps++;
                        }
                    }
                }
            }
            theQuery.Close();

            //Write everything out
            StreamWriter theWriter = new StreamWriter("Insurance Data.csv");
            // Each section starts with a blank line and a title, followed by label/value pairs on
            // their own lines.
            theWriter.WriteLine();
            theWriter.WriteLine("Commissioned Employees", true);
            Utilities.WriteCSVField(theWriter, "FullTime", false);
            Utilities.WriteCSVField(theWriter, theCommFTEmps, true);
            Utilities.WriteCSVField(theWriter, "Part-Time", false);
            Utilities.WriteCSVField(theWriter, theCommPTEmps, true);
            Utilities.WriteCSVField(theWriter, "Hours", false);
            Utilities.WriteCSVField(theWriter, theCommHours, true);
            Utilities.WriteCSVField(theWriter, "Pay", false);
            Utilities.WriteCSVField(theWriter, theCommPay, true);

            theWriter.WriteLine();
            theWriter.WriteLine("Non-Commissioned Employees", true);
            Utilities.WriteCSVField(theWriter, "FullTime", false);
            Utilities.WriteCSVField(theWriter, theNonCommFTEmps, true);
            Utilities.WriteCSVField(theWriter, "Part-Time", false);
            Utilities.WriteCSVField(theWriter, theNonCommPTEmps, true);
            Utilities.WriteCSVField(theWriter, "Hours", false);
            Utilities.WriteCSVField(theWriter, theNonCommHours, true);
            Utilities.WriteCSVField(theWriter, "Pay", false);
            Utilities.WriteCSVField(theWriter, theNonCommPay, true);

            theWriter.WriteLine();
            theWriter.WriteLine("Commissioned Supervisors", true);
            Utilities.WriteCSVField(theWriter, "FullTime", false);
            Utilities.WriteCSVField(theWriter, theCommFTSupes, true);
            Utilities.WriteCSVField(theWriter, "Part-Time", false);
            Utilities.WriteCSVField(theWriter, theCommPTSupes, true);

            theWriter.WriteLine();
            theWriter.WriteLine("Non-Commissioned Supervisors", true);
            Utilities.WriteCSVField(theWriter, "FullTime", false);
            Utilities.WriteCSVField(theWriter, theNonCommFTSupes, true);
            Utilities.WriteCSVField(theWriter, "Part-Time", false);
            Utilities.WriteCSVField(theWriter, theNonCommPTSupes, true);

            theWriter.WriteLine();
            theWriter.WriteLine("Pay Ranges", true);
            Utilities.WriteCSVField(theWriter, "Commissioned", false);
            Utilities.WriteCSVField(theWriter, theMinCommPay, false);
            Utilities.WriteCSVField(theWriter, theMaxCommPay, true);
            Utilities.WriteCSVField(theWriter, "Non-Comm", false);
            Utilities.WriteCSVField(theWriter, theMinNonCommPay, false);
            Utilities.WriteCSVField(theWriter, theMaxNonCommPay, true);

            theWriter.WriteLine();
            theWriter.WriteLine("Commissioned Shifts", true);
            Utilities.WriteCSVField(theWriter, "Client", false);
            Utilities.WriteCSVField(theWriter, "Contract", false);
            Utilities.WriteCSVField(theWriter, "Site", false);
            Utilities.WriteCSVField(theWriter, "Post", false);
            Utilities.WriteCSVField(theWriter, "Shift", true);
            // Shift listings include shifts with no payroll in the window, as well as any shifts
            // created during payroll matching.
            foreach (SShift theCand in theCommShifts)
            {
                Utilities.WriteCSVField(theWriter, theCand.ClientName, false);
                Utilities.WriteCSVField(theWriter, theCand.ContractName, false);
                Utilities.WriteCSVField(theWriter, theCand.SiteName, false);
                Utilities.WriteCSVField(theWriter, theCand.PostName, false);
                Utilities.WriteCSVField(theWriter, theCand.ShiftName, true);
            }

            theWriter.WriteLine();
            theWriter.WriteLine("Non-Commissioned Shifts", true);
            Utilities.WriteCSVField(theWriter, "Client", false);
            Utilities.WriteCSVField(theWriter, "Contract", false);
            Utilities.WriteCSVField(theWriter, "Site", false);
            Utilities.WriteCSVField(theWriter, "Post", false);
            Utilities.WriteCSVField(theWriter, "Shift", true);
            foreach (SShift theCand in theNonCommShifts)
            {
                Utilities.WriteCSVField(theWriter, theCand.ClientName, false);
                Utilities.WriteCSVField(theWriter, theCand.ContractName, false);
                Utilities.WriteCSVField(theWriter, theCand.SiteName, false);
                Utilities.WriteCSVField(theWriter, theCand.PostName, false);
                Utilities.WriteCSVField(theWriter, theCand.ShiftName, true);
            }


            theWriter.Close();
        }

        /// <summary>
        /// Decides whether the shift whose rows start at index i is commissioned. It checks each
        /// row's post, site and contract requirements for the commissioned license, a commissioned
        /// authorization or commissioned criteria. Rows must be sorted so that all rows of one
        /// shift are adjacent. On return, i always points at the next shift's first row or at
        /// Rows.Count, whether the result is true or false.
        /// </summary>
        static bool IsShiftComm(ConnMgr inConnMgr, DataTable dt, ref int i, SCaches caches)
        {
            //Get the shift
            DataRow theRow = dt.Rows[i];
            // thePK is the key of the shift being examined; reaching a row with a different key
            // means every row of this shift has been checked.
            long thePK = (long)theRow["PK_Index"];

            //Check all the rows for a shift with the same PK to see if it should be counted as commissioned
            bool theComm = false;
            // Each pass consumes one row and stops as soon as any check succeeds; a shift with no
            // matching row returns false from inside the loop.
            while (!theComm)
            {
                //Check to see if we're done
                if (i >= dt.Rows.Count || (long)dt.Rows[i]["PK_Index"] != thePK)
                    return false;

                // The post-increment moves i past this row before it is checked, so the early
                // return above leaves i on the next shift's first row.
                theRow = dt.Rows[i++];

                //Check the various licenses
                if (!theComm && !theRow.IsNull("PRLic") && (long)theRow["PRLic"] == kCommLicense)
                    theComm = true;
                // Direct license comparisons come first because they need no query; the
                // authorization and criteria checks may hit the database or the cache.
                if (!theComm && !theRow.IsNull("SRLic") && (long)theRow["SRLic"] == kCommLicense)
                    theComm = true;
                if (!theComm && !theRow.IsNull("CRLic") && (long)theRow["CRLic"] == kCommLicense)
                    theComm = true;

                //Check the authorizations
                if (!theComm && !theRow.IsNull("PRAuth") && IsAuthComm(inConnMgr, (long)theRow["PRAuth"], caches))
                    theComm = true;
                if (!theComm && !theRow.IsNull("SRAuth") && IsAuthComm(inConnMgr, (long)theRow["SRAuth"], caches))
                    theComm = true;
                if (!theComm && !theRow.IsNull("CRAuth") && IsAuthComm(inConnMgr, (long)theRow["CRAuth"], caches))
                    theComm = true;

                //Check the criteria
                if (!theComm && !theRow.IsNull("PRCrit") && IsCriteriaComm(inConnMgr, (long)theRow["PRCrit"], caches))
                    theComm = true;
                if (!theComm && !theRow.IsNull("SRCrit") && IsCriteriaComm(inConnMgr, (long)theRow["SRCrit"], caches))
                    theComm = true;
                if (!theComm && !theRow.IsNull("CRCrit") && IsCriteriaComm(inConnMgr, (long)theRow["CRCrit"], caches))
                    theComm = true;
            }

            //Make sure we didn't miss any rows with the same PK (probably would miss some if we shortcutted out of the above loop)
            int I = dt.Rows.Count;
            // After an early match, the remaining rows of the same shift are skipped so that the
            // caller's next iteration starts on a new shift.
            while (i < I && (long)dt.Rows[i]["PK_Index"] == thePK)
                i++;

            return theComm;
        }


        /// <summary>
        /// Decides recursively, through authdeps, whether an authorization type counts as
        /// commissioned. It counts if any returned dependency row has a license type, depends on a
        /// commissioned authorization, or depends on commissioned criteria. Results are kept in
        /// caches.auths, which is searched linearly.
        /// </summary>
        static bool IsAuthComm(ConnMgr inConnMgr, long inAuthKey, SCaches caches)
        {
            //Use a cache to avoid excessive recursion for broken data
            foreach (SCacheValue theCand in caches.auths)
            {
                if (theCand.Key == inAuthKey)
                    return theCand.Comm;
            }

            //We have to avoid looping forever if the Authorization is circular like 7 needs 7
            SCacheValue theValue = new SCacheValue();
            // A placeholder entry set to false is added before any query is run. If the chain of
            // dependencies leads back to this key, the nested call finds the placeholder and
            // returns false instead of recursing. For example, 5 needs 6 and 6 needs 5: the inner
            // lookup for 5 stops at the placeholder.
            theValue.Key = inAuthKey;
            theValue.Comm = false;
            caches.auths.Add(theValue);

            // The query returns only dependency rows that name the commissioned license or that
            // name some dependent authorization type.
            string theSQL = "SELECT FK_LicenseTypes, FK_AuthTypes, FK_Criteria FROM authdeps WHERE FK_AuthType_Base=@AuthType AND (FK_LicenseTypes=@CommLic OR FK_AuthTypes IS NOT NULL)";
            Query theQuery = new Query(inConnMgr, theSQL, "authdeps", false);
            theQuery.AddInputParameter("@AuthType", inAuthKey);
            theQuery.AddInputParameter("@CommLic", kCommLicense);
            DataTable theTable = theQuery.Run();
            // The query is closed before the loop, so each recursive call below opens and closes
            // its own Query while none from this call is open.
            theQuery.Close();

            bool theComm = false;
            // The checks run in order: license, then authorization, then criteria. The loop stops
            // at the first row that qualifies.
            foreach (DataRow theRow in theTable.Rows)
            {
                if (!theComm)
                    theComm = !theRow.IsNull("FK_LicenseTypes");

                if (!theComm)
                    theComm = !theRow.IsNull("FK_AuthTypes") && IsAuthComm(inConnMgr, (long)theRow["FK_AuthTypes"], caches);

                if (!theComm)
                    theComm = !theRow.IsNull("FK_Criteria") && IsCriteriaComm(inConnMgr, (long)theRow["FK_Criteria"], caches);

                if (theComm)
                    break;
            }

            //Store the result in the cache
            theValue.Comm = theComm;

            return theComm;
        }


        /// <summary>
        /// In the shown code this always returns false and ignores its arguments, so criteria never
        /// make a shift or authorization commissioned.
        /// </summary>
        static bool IsCriteriaComm(ConnMgr inConnMgr, long inCriteriaKey, SCaches caches)
        {
            return false;
        }


        /// <summary>
        /// Starts an EmailManager and stops it at once. It then builds a message to two recipients
        /// with one file attachment and passes it to Send on that instance with eNormal priority
        /// and true. Finally it starts another manager and discards the returned instance.
        /// </summary>
        static void TestEmailManager(ConnMgr inConnMgr)
        {
            EmailManager theEM = EmailManager.Start(inConnMgr, Logger.gLogger);
            theEM.Stop();

            System.Net.Mail.MailMessage theMessage = new System.Net.Mail.MailMessage("it@northwind.example", "test@northwind.example",
                "Testing Email Manager", "This is a test");
            theMessage.To.Add("Test2@northwind.example");

            System.Net.Mail.Attachment theAttachment = new System.Net.Mail.Attachment(@"E:\NAICS.csv");
            theMessage.Attachments.Add(theAttachment);

            theEM.Send(theMessage, EmailManager.EMsgPriority.eNormal, true);

            EmailManager.Start(inConnMgr, Logger.gLogger);
        }

        /// <summary>
        /// Archives gm_history one seven-day span at a time, from a fixed start up to one month
        /// before today. Each call returns the end of the span it handled, and that value becomes
        /// the next start. When a full week would pass theEnd, the helper returns theEnd and the
        /// loop stops, so rows in that last partial week stay in the table.
        /// </summary>
        static void ArchiveGMHistoryData(ConnMgr inConnMgr, ref int processed)
        {
            //Hardcode the first and adjust the second later
            DateTime theStart = new DateTime(2013, 10, 1);
            DateTime theEnd = DateTime.Today.AddMonths(-1);
            DateTime theCurEnd = theStart;
            while (theCurEnd < theEnd)
            {
                theCurEnd = ArchiveGMHistoryData(inConnMgr, theStart, theEnd, ref processed);
                theStart = theCurEnd;
            }
        }

        //Returns the actual end date used. Caller should continue calling until theMaxEnd is reached
        static DateTime ArchiveGMHistoryData(ConnMgr inConnMgr, DateTime inStart, DateTime inMaxEnd, ref int processed)
        {
            // Handles the half-open span from inStart up to seven days later. The server value
            // GMArchiveFilename is used as a format string, with the span's start as {0} and its
            // end as {1}.
            DateTime theStart = inStart;
            DateTime theEnd = theStart.AddDays(7);
            if (theEnd > inMaxEnd)
                return inMaxEnd;
            string theFilename = string.Format(inConnMgr.GetServerValue("GMArchiveFilename"), theStart, theEnd);

            // Each pass reads up to 500000 rows from the span. The rows written in one pass are
            // deleted before the next pass, so the next SELECT returns only rows not yet archived.
            // A batch of exactly 500000 forces one more pass, which may find nothing and return
            // theEnd.
            bool theFinished = false;
            while (!theFinished)
            {
                //Find everything in the range
                string theSQL = "SELECT * FROM gm_history WHERE `DateTime`>=@Start AND `DateTime`<@End LIMIT 500000";
                Query theQuery = new Query(inConnMgr, theSQL, "gm_history", false);
                theQuery.AddInputParameter("@Start", theStart);
                theQuery.AddInputParameter("@End", theEnd);
                DataTable theTable = theQuery.Run();
                theQuery.Close();
                // An empty span returns at once and creates no file.
                if (theTable.Rows.Count == 0)
                    return theEnd;
                theFinished = theTable.Rows.Count < 500000;

                //Stream the data to a CSV file
                bool theFirst = true;
                int curCount = 0;
                StringBuilder theSB = new StringBuilder();
                NonQuery theNQ = new NonQuery(inConnMgr);
                bool needHeader = false;
                // The header is written only when the file does not yet exist, so later batches
                // and reruns for the same span append rows without repeating it. Appends assume
                // that SELECT * keeps the same column order.
                if (!new FileInfo(theFilename).Exists)
                    needHeader = true;
                StreamWriter theWriter = new StreamWriter(theFilename, true);
                if (needHeader)
                {
                    for (int i = 0; i < theTable.Columns.Count; i++)
                    {
                        DataColumn theColumn = theTable.Columns[i];
                        Utilities.WriteCSVField(theWriter, theColumn.ColumnName, i == theTable.Columns.Count - 1);
                    }
                }
                foreach (DataRow theRow in theTable.Rows)
                {
                    processed++;
                    curCount++;
                    for (int i = 0; i < theTable.Columns.Count; i++)
                    {
                        // The runtime type of each value picks the matching WriteCSVField
                        // overload, and DateTime values also pass their time of day. Anything else
                        // goes through `as string`, so DBNull and non-string types such as decimal
                        // are written as null.
                        if (theRow[i].GetType() == typeof(int))
                            Utilities.WriteCSVField(theWriter, (int)theRow[i], i == theTable.Columns.Count - 1);
                        else if (theRow[i].GetType() == typeof(long))
                            Utilities.WriteCSVField(theWriter, (long)theRow[i], i == theTable.Columns.Count - 1);
                        else if (theRow[i].GetType() == typeof(double))
                            Utilities.WriteCSVField(theWriter, (double)theRow[i], i == theTable.Columns.Count - 1);
                        else if (theRow[i].GetType() == typeof(float))
                            Utilities.WriteCSVField(theWriter, (float)theRow[i], i == theTable.Columns.Count - 1);
                        else if (theRow[i].GetType() == typeof(DateTime))
                            Utilities.WriteCSVField(theWriter, (DateTime)theRow[i], ((DateTime)theRow[i]).TimeOfDay, i == theTable.Columns.Count - 1);
                        else
                            Utilities.WriteCSVField(theWriter, theRow[i] as string, i == theTable.Columns.Count - 1);
                    }
                    // Collects the PK_Index of every written row into a comma-separated list for
                    // the DELETE below; the column must hold a long for the cast to succeed.
                    if (theFirst)
                        theFirst = false;
                    else
                        theSB.Append(',');
                    theSB.Append((long)theRow["PK_Index"]);

                    //Purge stuff periodically to avoid big transactions
                    if (curCount >= 10000)
                    {
                        // The writer is flushed before each DELETE, so every 10000 rows reach the
                        // file before they are removed from the table.
                        theWriter.Flush();
                        theSQL = "DELETE FROM gm_history WHERE PK_Index IN (" + theSB.ToString() + ")";
                        theNQ.Reset(theSQL);
                        theNQ.Run();
                        theSB.Clear();
                        curCount = 0;
                        theFirst = true;
                    }
                }
                theWriter.Close();

                //Purge the rest of the data
                if (curCount > 0)
                {
                    // Deletes the leftover IDs (fewer than 10000) once the writer is closed; when
                    // a batch divides evenly, nothing remains and no statement runs.
                    theSQL = "DELETE FROM gm_history WHERE PK_Index IN (" + theSB.ToString() + ")";
                    theNQ.Reset(theSQL);
                    theNQ.Run();
                }
                theNQ.Close();
            }

            return theEnd;
        }

        /// <summary>
        /// Reads a CSV file line by line, takes the first comma-separated field as an EmployeeID,
        /// and adds the matching employee to a fixed group. The split is on a plain comma with no
        /// handling of quotes. processed counts every line read, including a header line and lines
        /// with no matching employee.
        /// </summary>
        static void ImportGroupMembers(ConnMgr inConnMgr, ref int processed)
        {
            string theFilename = @"C:\Sun Metro List.csv";

            //Get the group
            PrimaryKey theGroup = new PrimaryKey(368L);

            char[] theComma = new char[] { ',' };
            StreamReader theFile = new StreamReader(theFilename);
            string theSQL = "SELECT PK_Index FROM employees WHERE EmployeeID=@EmployeeID";
            Query theQuery = new Query(inConnMgr, theSQL, "employees", false);
            while (!theFile.EndOfStream)
            {
                processed++;

                //Get the employee
                string[] theFields = theFile.ReadLine().Split(theComma);
                if (theFields.Length > 0)
                {
                    //Find the employee
                    string theEmpID = theFields[0];
                    theQuery.Reset(theSQL);
                    theQuery.AddInputParameter("@EmployeeID", theEmpID);
                    DataTable theTable = theQuery.Run();
                    // A member is added only when exactly one employee has the ID; zero or several
                    // matches skip the line without any message.
                    if (theTable.Rows.Count == 1)
                    {
                        //Add the employee to the group
                        PrimaryKey theEmployee = new PrimaryKey(theTable.Rows[0][0]);
                        // The employee key is taken from the first column of the matching row, and
                        // null is passed as the last argument to AddGroupMem.
                        Groups.AddGroupMem(inConnMgr, theGroup, theEmployee, null);
                    }
                }
            }
            theQuery.Close();
            theFile.Close();
        }
    }
}
