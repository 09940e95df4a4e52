/*
 * Static one-off jobs that read rows through Query, write CSV files with Utilities.WriteCSVField,
 * or update badge rows through NonQuery. Every job takes a ConnMgr and a processed counter by
 * reference; only ExportDORLEVIAClientList and CollectBadgePickUpDates increment it. Each report
 * runs one bulk query into a DataTable, writes a header line, then one line per source row;
 * CreateHireReport also runs a payroll query per employee. FixModDates copies PickUpDate into
 * PK_Modified, so running it after CollectBadgePickUpDates also carries the dates that job fills
 * in.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data;

using HQ.Data_Access;

namespace HQ.App
{
    partial class Importers
    {
        /// <summary>
        /// Writes one CSV line per distinct contact/address/phone/email combination and adds one to
        /// processed for each line written.
        /// </summary>
        private static void ExportDORLEVIAClientList(ConnMgr inConnMgr, ref int processed)
        {
            // The three left joins multiply rows, so a contact with two phones and two emails
            // yields four rows. DISTINCT collapses the copies that the badge_clientauth join
            // creates when a client holds several of the listed badge types.
            string sql = @"select distinct clients.Name AS Client, Title, FName, LName,
addresses.Address, addresses.City, addresses.State, addresses.Zip,
phonenums.Descr AS PhoneType, phonenums.Number AS Phone,
emails.Descr AS EmailType, emails.Address AS Email from contacts
left join addresses on addresses.FK_Contacts=contacts.PK_Index
left join phonenums on phonenums.FK_Contacts=contacts.PK_Index
left join emails on emails.FK_Contacts=contacts.PK_Index
inner join clients on contacts.FK_Clients=clients.PK_Index
inner join badge_clientauth on badge_clientauth.FK_Clients=clients.PK_Index
where contacts.Active=1
    AND clients.Status<=200 AND clients.PK_Index<>240
    AND badge_clientauth.FK_BadgeTypes IN (34, 35, 36, 37, 38, 39, 40, 42, 43, 44)
order by clients.Name, LName, FName";
            // The query is run once and closed before any file work, so the connection is not held
            // while the CSV is written.
            Query query = new Query(inConnMgr, sql, "contacts", false);

            DataTable dtSource = query.Run();
            query.Close();

            // The file name is relative, so the file lands in the current working directory, and
            // StreamWriter(string) overwrites any earlier file.
            StreamWriter writer = new StreamWriter("DORLEVIA Client List.csv");

            // Only the last header field is passed true, and each data line below follows the same
            // pattern, so true closes the CSV line.
            Utilities.WriteCSVField(writer, "Client", false);
            Utilities.WriteCSVField(writer, "Title", false);
            Utilities.WriteCSVField(writer, "First Name", false);
            Utilities.WriteCSVField(writer, "Last Name", false);
            Utilities.WriteCSVField(writer, "Address", false);
            Utilities.WriteCSVField(writer, "Address 2", false);
            Utilities.WriteCSVField(writer, "Address 3", false);
            Utilities.WriteCSVField(writer, "City", false);
            Utilities.WriteCSVField(writer, "State", false);
            Utilities.WriteCSVField(writer, "Zip Code", false);
            Utilities.WriteCSVField(writer, "Phone Type", false);
            Utilities.WriteCSVField(writer, "Phone Number", false);
            Utilities.WriteCSVField(writer, "Email Type", false);
            Utilities.WriteCSVField(writer, "Email Address", true);

            // A null column read with "as string" gives null, and that null is passed on to
            // WriteCSVField.
            foreach (DataRow row in dtSource.Rows)
            {
                string address1 = "";
                string address2 = "";
                string address3 = "";

                // The stored Address is multi-line text, so it is spread across the three address
                // columns; a null Address leaves all three empty.
                if (!row.IsNull("Address"))
                {
                    // RemoveEmptyEntries drops blank lines, so "12 Main St\r\n\r\nSuite 5" gives
                    // address1 "12 Main St", address2 "Suite 5" and address3 "". At most four
                    // pieces are made and only three are read, so a fourth line and anything after
                    // it are not exported.
                    string[] splitAddress = (row["Address"] as string).Split(new string[] { "\r\n" }, 4, StringSplitOptions.RemoveEmptyEntries);

                    if (splitAddress.Length > 0)
                        address1 = splitAddress[0].Trim();
                    if (splitAddress.Length > 1)
                        address2 = splitAddress[1].Trim();
                    if (splitAddress.Length > 2)
                        address3 = splitAddress[2].Trim();
                }

                Utilities.WriteCSVField(writer, row["Client"] as string, false);
                Utilities.WriteCSVField(writer, row["Title"] as string, false);
                Utilities.WriteCSVField(writer, row["FName"] as string, false);
                Utilities.WriteCSVField(writer, row["LName"] as string, false);
                Utilities.WriteCSVField(writer, address1, false);
                Utilities.WriteCSVField(writer, address2, false);
                Utilities.WriteCSVField(writer, address3, false);
                Utilities.WriteCSVField(writer, row["City"] as string, false);
                Utilities.WriteCSVField(writer, row["State"] as string, false);
                Utilities.WriteCSVField(writer, row["Zip"] as string, false);
                Utilities.WriteCSVField(writer, row["PhoneType"] as string, false);
                // The raw phone text is passed through PhoneNumFilter.Format before it is written.
                Utilities.WriteCSVField(writer, PhoneNumFilter.Format(row["Phone"] as string, null, false), false);
                Utilities.WriteCSVField(writer, row["EmailType"] as string, false);
                Utilities.WriteCSVField(writer, row["Email"] as string, true);

                ++processed;
            }

            // The writer is closed only after the loop, so an exception during the loop leaves the
            // file unflushed.
            writer.Close();
        }

        /// <summary>
        /// Sets PK_Modified to PickUpDate for every badge whose PickUpDate is set, one UPDATE per
        /// badge.
        /// </summary>
        private static void FixModDates(ConnMgr inConnMgr, ref int processed)
        {
            string sql = @"SELECT PK_Index, PickUpDate FROM badges WHERE PickUpDate IS NOT NULL";
            Query query = new Query(inConnMgr, sql, "notes", false);

            DataTable dtSource = query.Run();
            query.Close();

            // With no rows, the method returns before a NonQuery is created.
            if (dtSource.Rows.Count == 0)
                return;

            sql = "UPDATE badges SET PK_Modified=@PK_Modified WHERE PK_Index=@PK_Index";
            NonQuery qUpdate = new NonQuery(inConnMgr, false);

            // Reset is called with the same SQL before each row so that each Run uses only that
            // row's two parameters.
            foreach (DataRow row in dtSource.Rows)
            {
                qUpdate.Reset(sql);
                qUpdate.AddInputParameter("@PK_Modified", row["PickUpDate"]);
                qUpdate.AddInputParameter("@PK_Index", row["PK_Index"]);
                qUpdate.Run();
            }

            qUpdate.Close();
        }

        /// <summary>
        /// Fills a missing badge PickUpDate from the DateAdded of a matching note, and counts each
        /// update in processed.
        /// </summary>
        private static void CollectBadgePickUpDates(ConnMgr inConnMgr, ref int processed)
        {
            // Only badges that still have no PickUpDate are picked up, so a second run skips
            // badges the first run filled.
            string sql = @"SELECT OwnerKey, DateAdded FROM notes INNER JOIN badges ON notes.OwnerKey=badges.PK_Index WHERE PickUpDate IS NULL AND Owner=@Owner AND Note LIKE 'Badge collected by %'";
            Query query = new Query(inConnMgr, sql, "notes", false);

            // The Owner value selects which kind of note owner is matched, so OwnerKey is read as
            // a badge key.
            query.AddInputParameter("@Owner", 78);
            DataTable dtSource = query.Run();
            query.Close();

            if (dtSource.Rows.Count == 0)
                return;

            sql = "UPDATE badges SET PickUpDate=@PickUpDate WHERE PK_Index=@PK_Index";
            NonQuery qUpdate = new NonQuery(inConnMgr, false);

            // There is no ORDER BY, so if one badge has several matching notes, each runs its own
            // UPDATE and the last row returned decides the stored date. processed then counts that
            // badge more than once.
            foreach (DataRow row in dtSource.Rows)
            {
                qUpdate.Reset(sql);
                qUpdate.AddInputParameter("@PickUpDate", row["DateAdded"]);
                qUpdate.AddInputParameter("@PK_Index", row["OwnerKey"]);
                qUpdate.Run();

                ++processed;
            }

            qUpdate.Close();
        }

        /// <summary>
        /// Writes a hire file and a term file from one pass over employees. An employee can appear
        /// in one of them or in both.
        /// </summary>
        private static void CreateHireReport(ConnMgr inConnMgr, ref int processed)
        {
            DateTime startDate = new DateTime(2009, 6, 1);

            // An employee is selected when either the hire date or the termination date is on or
            // after the start date.
            string sqlEmployees = @"SELECT employees.PK_Index, EmployeeID, FirstName, MiddleName, LastName, Suffix,
race.Descr AS Race, Gender, HireDate, TermDate, SSN, divisions.Name AS Division,
titles.Descr AS Title FROM employees
INNER JOIN divisions ON employees.FK_Divisions=divisions.PK_Index
INNER JOIN race ON employees.Race=race.PK_Index
INNER JOIN titles ON employees.FK_Titles=titles.PK_Index
WHERE HireDate>=@startDate OR TermDate>=@startDate";
            Query queryEmployees = new Query(inConnMgr, sqlEmployees, "employees", false);
            queryEmployees.AddInputParameter("@StartDate", startDate);
            DataTable dtEmployees = queryEmployees.Run();


            // All AAP rows are loaded at once and matched to employees in memory, so no query per
            // employee is needed for them.
            string sqlAAP = @"SELECT FK_Employees, Descr FROM aap_employees
INNER JOIN aaptypes ON aap_employees.FK_AAPTypes=aaptypes.PK_Index";
            queryEmployees.Reset(sqlAAP);
            DataTable dtAAP = queryEmployees.Run();


            // Both file names embed the start date as MMddyyyy.
            StreamWriter writerHire = new StreamWriter(string.Format("Hire Report {0:MMddyyyy}.csv", startDate));
            StreamWriter writerTerm = new StreamWriter(string.Format("Term Report {0:MMddyyyy}.csv", startDate));

            Utilities.WriteCSVField(writerHire, "Employee ID", false);
            Utilities.WriteCSVField(writerHire, "SSN", false);
            Utilities.WriteCSVField(writerHire, "Last Name", false);
            Utilities.WriteCSVField(writerHire, "First Name", false);
            Utilities.WriteCSVField(writerHire, "Middle Name", false);
            Utilities.WriteCSVField(writerHire, "Suffix", false);
            Utilities.WriteCSVField(writerHire, "Division", false);
            Utilities.WriteCSVField(writerHire, "Title", false);
            Utilities.WriteCSVField(writerHire, "Race", false);
            Utilities.WriteCSVField(writerHire, "Gender", false);
            Utilities.WriteCSVField(writerHire, "Hire Date", false);
            Utilities.WriteCSVField(writerHire, "Wage Rate", false);
            Utilities.WriteCSVField(writerHire, "Initial Assignment", false);
            Utilities.WriteCSVField(writerHire, "Veteran/Disability Status", false);
            // The header ends with an empty field that closes the line, because hire lines carry a
            // variable number of AAP fields before their own closing empty field.
            Utilities.WriteCSVField(writerHire, "", true);

            Utilities.WriteCSVField(writerTerm, "Employee ID", false);
            Utilities.WriteCSVField(writerTerm, "SSN", false);
            Utilities.WriteCSVField(writerTerm, "Last Name", false);
            Utilities.WriteCSVField(writerTerm, "First Name", false);
            Utilities.WriteCSVField(writerTerm, "Middle Name", false);
            Utilities.WriteCSVField(writerTerm, "Suffix", false);
            Utilities.WriteCSVField(writerTerm, "Division", false);
            Utilities.WriteCSVField(writerTerm, "Title", false);
            Utilities.WriteCSVField(writerTerm, "Race", false);
            Utilities.WriteCSVField(writerTerm, "Gender", false);
            Utilities.WriteCSVField(writerTerm, "Hire Date", false);
            Utilities.WriteCSVField(writerTerm, "Term Date", false);
            Utilities.WriteCSVField(writerTerm, "Last Assignment", false);
            Utilities.WriteCSVField(writerTerm, "", true);

            // Ordering by ActualStart ascending puts the earliest shift's payroll row first and
            // the latest last. The code below relies on this to pick the first rate and the last
            // assignment.
            string sqlPayroll = @"SELECT Rate, clients.Name AS Client, contracts.Name AS Contract
    FROM sch_payrolldata
    INNER JOIN sch_acctentry ON sch_acctentry.FK_PayrollData=sch_payrolldata.PK_Index
    INNER JOIN sch_actualshifts ON sch_acctentry.FK_ActualShifts=sch_actualshifts.PK_Index
    INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index
    INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index
    INNER JOIN sites ON posts.FK_Sites=sites.PK_Index
    INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index
    INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index
    WHERE sch_payrolldata.FK_Employees=@FK_Employees
    ORDER BY ActualStart ASC";

            foreach (DataRow row in dtEmployees.Rows)
            {
                // The cast unboxes, so it succeeds only if PK_Index is stored as a 64-bit integer;
                // the AAP and payroll matches compare against this value.
                long employeePK = (long)row["PK_Index"];
                // The comparison is strict, so an employee hired exactly on the start date is
                // selected by the query but gets no hire line.
                bool hired = (DateTime)row["HireDate"] > startDate;
                // TermDate is checked for null before the cast, so employees still employed never
                // reach the term file.
                bool termed = !row.IsNull("TermDate") && (DateTime)row["TermDate"] > startDate;

                if (hired)
                {
                    Utilities.WriteCSVField(writerHire, row["EmployeeID"] as string, false);
                    Utilities.WriteCSVField(writerHire, SSNFilter.Format(row["SSN"] as string), false);
                    Utilities.WriteCSVField(writerHire, row["LastName"] as string, false);
                    Utilities.WriteCSVField(writerHire, row["FirstName"] as string, false);
                    Utilities.WriteCSVField(writerHire, row["MiddleName"] as string, false);
                    Utilities.WriteCSVField(writerHire, row["Suffix"] as string, false);
                    Utilities.WriteCSVField(writerHire, row["Division"] as string, false);
                    Utilities.WriteCSVField(writerHire, row["Title"] as string, false);
                    Utilities.WriteCSVField(writerHire, row["Race"] as string, false);
                    Utilities.WriteCSVField(writerHire, row["Gender"] as string, false);
                    Utilities.WriteCSVField(writerHire, (DateTime)row["HireDate"], false);
                }

                // The term line repeats the hire columns and adds Term Date; its last column is
                // added after the payroll lookup.
                if (termed)
                {
                    Utilities.WriteCSVField(writerTerm, row["EmployeeID"] as string, false);
                    Utilities.WriteCSVField(writerTerm, SSNFilter.Format(row["SSN"] as string), false);
                    Utilities.WriteCSVField(writerTerm, row["LastName"] as string, false);
                    Utilities.WriteCSVField(writerTerm, row["FirstName"] as string, false);
                    Utilities.WriteCSVField(writerTerm, row["MiddleName"] as string, false);
                    Utilities.WriteCSVField(writerTerm, row["Suffix"] as string, false);
                    Utilities.WriteCSVField(writerTerm, row["Division"] as string, false);
                    Utilities.WriteCSVField(writerTerm, row["Title"] as string, false);
                    Utilities.WriteCSVField(writerTerm, row["Race"] as string, false);
                    Utilities.WriteCSVField(writerTerm, row["Gender"] as string, false);
                    Utilities.WriteCSVField(writerTerm, (DateTime)row["HireDate"], false);
                    Utilities.WriteCSVField(writerTerm, (DateTime)row["TermDate"], false);
                }

                // These defaults are written when the employee has no payroll rows: a wage rate of
                // 0 and an empty assignment.
                decimal wageRate = 0;
                string lastAssignment = "";

                // The same Query object is reused for every employee by resetting its SQL. That is
                // why it stays open until after the loop.
                queryEmployees.Reset(sqlPayroll);
                queryEmployees.AddInputParameter("@FK_Employees", employeePK);
                DataTable dtRates = queryEmployees.Run();

                if (dtRates.Rows.Count > 0)
                {
                    if (hired)
                    {
                        // The first row by ActualStart gives the hire file its rate and initial
                        // Client/Contract.
                        DataRow rateRow = dtRates.Rows[0];

                        // Rate is unboxed as float first, since unboxing must match the stored
                        // type, and then converted to decimal.
                        wageRate = (decimal)(float)rateRow["Rate"];
                        lastAssignment = string.Format("{0}/{1}", rateRow["Client"], rateRow["Contract"]);
                    }

                    if (termed)
                    {
                        // The last row by ActualStart gives the term file its final
                        // Client/Contract, written as "Client/Contract".
                        DataRow rateRow = dtRates.Rows[dtRates.Rows.Count - 1];

                        lastAssignment = string.Format("{0}/{1}", rateRow["Client"], rateRow["Contract"]);
                    }
                }

                if (hired)
                {
                    Utilities.WriteCSVField(writerHire, wageRate, false);
                    Utilities.WriteCSVField(writerHire, lastAssignment, false);

                    // Every AAP description for this employee becomes one extra field, so an
                    // employee with two AAP rows gets two more columns than one with none.
                    foreach (DataRow aapRow in dtAAP.Rows)
                    {
                        if (employeePK == (long)aapRow["FK_Employees"])
                            Utilities.WriteCSVField(writerHire, aapRow["Descr"] as string, false);
                    }
                }

                if (termed)
                    Utilities.WriteCSVField(writerTerm, lastAssignment, false);

                // Each line closes only after all variable fields are written. Hire and term lines
                // are closed separately because an employee may have only one of them.
                if (hired)
                    Utilities.WriteCSVField(writerHire, "", true);
                if (termed)
                    Utilities.WriteCSVField(writerTerm, "", true);
            }

            // The query is closed only after the loop, because the per-employee payroll lookups
            // reuse it.
            queryEmployees.Close();

            writerHire.Close();
            writerTerm.Close();
        }

        /// <summary>
        /// Writes one CSV line per main test result, followed by that test series' sub-test results
        /// as extra fields.
        /// </summary>
        private static void CreatePETestHistory(ConnMgr inConnMgr, ref int processed)
        {
            DateTime startDate = new DateTime(2009, 6, 1);

            // A result is kept when its test date falls from three months before to seven days
            // after either the application date or the hire date.
            string sqlEmployees = @"SELECT employees.FirstName, employees.LastName, employees.MiddleName,
employees.AppDate, divisions.Name AS Division,
testresults.TestDate, testresults.Failed, testresults.FK_TestSeries,
testtypes.Name AS TestType, testanswers.Descr AS Answer FROM employees
INNER JOIN divisions ON employees.FK_Divisions=divisions.PK_Index
INNER JOIN testseries ON testseries.FK_Employees=employees.PK_Index
INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index
INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index
INNER JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index
WHERE (testtypes.Type & @Type)=@Type AND AppDate>=@StartDate
    AND ((testresults.TestDate<=DATE_ADD(employees.AppDate, INTERVAL 7 DAY)
AND testresults.TestDate>=DATE_SUB(employees.AppDate, INTERVAL 3 MONTH))
      OR (testresults.TestDate<=DATE_ADD(employees.HireDate, INTERVAL 7 DAY)
AND testresults.TestDate>=DATE_SUB(employees.HireDate, INTERVAL 3 MONTH)))
    AND testresults.SubTest=@SubTest
ORDER BY LastName, FirstName, MiddleName";
            Query queryEmployees = new Query(inConnMgr, sqlEmployees, "employees", false);
            // The bitwise test keeps test types whose Type has this bit set, whatever other bits
            // they carry.
            queryEmployees.AddInputParameter("@Type", 1);
            queryEmployees.AddInputParameter("@StartDate", startDate);
            // The first query takes only main results (SubTest false); sub-tests come from the
            // second query.
            queryEmployees.AddInputParameter("@SubTest", false);
            DataTable dtEmployees = queryEmployees.Run();


            // PrimaryKey.BuildList produces the IN list from the FK_TestSeries values of the main
            // rows, so sub-tests are fetched only for series already in the report. The list is
            // placed in the SQL text, and @SubTest is the only parameter.
            string sqlSubTests = @"SELECT testresults.FK_TestSeries, testanswers.Descr AS Answer,
testtypes.Name AS TestType FROM testresults
INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index
INNER JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index
WHERE testresults.SubTest=@SubTest AND testresults.FK_TestSeries IN " +
    PrimaryKey.BuildList("FK_TestSeries", dtEmployees) +
@" ORDER BY TestType";
            queryEmployees.Reset(sqlSubTests);
            queryEmployees.AddInputParameter("@SubTest", true);
            DataTable dtSubTest = queryEmployees.Run();

            // Both result sets are in memory at this point, so the connection is closed before
            // writing.
            queryEmployees.Close();

            StreamWriter writer = new StreamWriter(string.Format("PE Test Report {0:MMddyyyy}.csv",
                startDate));

            Utilities.WriteCSVField(writer, "Last Name", false);
            Utilities.WriteCSVField(writer, "First Name", false);
            Utilities.WriteCSVField(writer, "Middle Name", false);
            Utilities.WriteCSVField(writer, "Division", false);
            Utilities.WriteCSVField(writer, "App Date", false);
            Utilities.WriteCSVField(writer, "Test Date", false);
            Utilities.WriteCSVField(writer, "Test Type", false);
            Utilities.WriteCSVField(writer, "Result", false);
            Utilities.WriteCSVField(writer, "Details", true);

            foreach (DataRow rowEmployees in dtEmployees.Rows)
            {
                Utilities.WriteCSVField(writer, rowEmployees["LastName"] as string, false);
                Utilities.WriteCSVField(writer, rowEmployees["FirstName"] as string, false);
                Utilities.WriteCSVField(writer, rowEmployees["MiddleName"] as string, false);
                Utilities.WriteCSVField(writer, rowEmployees["Division"] as string, false);
                // Both dates are written with ToShortDateString, so their format follows the
                // current culture.
                Utilities.WriteCSVField(writer, ((DateTime)rowEmployees["AppDate"]).ToShortDateString(), false);
                Utilities.WriteCSVField(writer, ((DateTime)rowEmployees["TestDate"]).ToShortDateString(), false);
                Utilities.WriteCSVField(writer, rowEmployees["TestType"] as string, false);
                Utilities.WriteCSVField(writer, rowEmployees["Answer"] as string, false);
                
                // The series key links this main result to its sub-test rows below. Two main rows
                // in the same series therefore get the same detail fields.
                long testParent = (long)rowEmployees["FK_TestSeries"];

                // Matching sub-tests are appended in TestType order, for example a row with
                // TestType "Vision" and Answer "Pass" becomes the field "Vision: Pass".
                foreach (DataRow subTestRow in dtSubTest.Rows)
                {
                    if (testParent == (long)subTestRow["FK_TestSeries"])
                    {
                        Utilities.WriteCSVField(writer,
                            string.Format("{0}: {1}", subTestRow["TestType"], subTestRow["Answer"]),
                            false);
                    }
                }

                // An empty closing field ends the line after a variable number of detail fields,
                // matching the Details header.
                Utilities.WriteCSVField(writer, "", true);
            }

            writer.Close();
        }

        /// <summary>
        /// Writes every payroll row for a fixed set of employee keys whose pay period overlaps a
        /// fixed date range.
        /// </summary>
        private static void CreatePayHistory(ConnMgr inConnMgr, ref int processed)
        {
            DateTime startDate = new DateTime(2010, 5, 3);
            DateTime endDate = new DateTime(2012, 4, 30);

            // The key list is placed in the SQL text as written, so it must keep its
            // parenthesised, comma-separated form.
            string listEmployees = @"(24777, 26743, 19344, 35211)";

            // A period is included if it starts on or before endDate and ends on or after
            // startDate. A period that begins before startDate but ends inside the range is still
            // included.
            string sql = @"SELECT employees.FirstName, employees.LastName,
acct_payroll.StartDate, acct_payroll.EndDate, sch_payrolldata.Week,
sch_payrolldata.RegularHours, sch_payrolldata.RegularRate, sch_payrolldata.RegularWages,
sch_payrolldata.OTHours, sch_payrolldata.OTRate, sch_payrolldata.OTWages
FROM sch_payrolldata
INNER JOIN employees ON sch_payrolldata.FK_Employees=employees.PK_Index
INNER JOIN acct_prbatches ON sch_payrolldata.FK_Batch=acct_prbatches.PK_Index
INNER JOIN acct_payroll ON acct_prbatches.FK_Payroll=acct_payroll.PK_Index
WHERE acct_payroll.StartDate<=@EndDate AND acct_payroll.EndDate>=@StartDate
    AND FK_Employees IN " + listEmployees + 
@" ORDER BY LastName, acct_payroll.StartDate";
            Query query = new Query(inConnMgr, sql, "sch_payrolldata", false);
            query.AddInputParameter("@StartDate", startDate);
            query.AddInputParameter("@EndDate", endDate);
            DataTable dtSource = query.Run();
            // All rows are loaded before the file is opened, so the connection is already closed
            // while writing.
            query.Close();

            // Both range ends appear in the file name as MMddyyyy.
            StreamWriter writer = new StreamWriter(string.Format("Payroll Report {0:MMddyyyy}-{1:MMddyyyy}.csv",
                startDate, endDate));

            Utilities.WriteCSVField(writer, "Last Name", false);
            Utilities.WriteCSVField(writer, "First Name", false);
            Utilities.WriteCSVField(writer, "Start Date", false);
            Utilities.WriteCSVField(writer, "End Date", false);
            Utilities.WriteCSVField(writer, "Week", false);
            Utilities.WriteCSVField(writer, "Hours", false);
            Utilities.WriteCSVField(writer, "Rate", false);
            Utilities.WriteCSVField(writer, "Wages", false);
            Utilities.WriteCSVField(writer, "OT Hours", false);
            Utilities.WriteCSVField(writer, "OT Rate", false);
            Utilities.WriteCSVField(writer, "OT Wages", true);

            foreach (DataRow row in dtSource.Rows)
            {
                Utilities.WriteCSVField(writer, row["LastName"] as string, false);
                Utilities.WriteCSVField(writer, row["FirstName"] as string, false);
                Utilities.WriteCSVField(writer, ((DateTime)row["StartDate"]).ToShortDateString(), false);
                Utilities.WriteCSVField(writer, ((DateTime)row["EndDate"]).ToShortDateString(), false);
                // These casts unbox, so Week must be stored as int and the hour, rate and wage
                // columns as float, or the cast throws.
                Utilities.WriteCSVField(writer, (int)row["Week"], false);
                Utilities.WriteCSVField(writer, (float)row["RegularHours"], false);
                Utilities.WriteCSVField(writer, (float)row["RegularRate"], false);
                Utilities.WriteCSVField(writer, (float)row["RegularWages"], false);
                Utilities.WriteCSVField(writer, (float)row["OTHours"], false);
                Utilities.WriteCSVField(writer, (float)row["OTRate"], false);
                Utilities.WriteCSVField(writer, (float)row["OTWages"], true);
            }

            // Closing the writer flushes the buffered lines to the file.
            writer.Close();
        }
    }
}
