/*
 * Builds a comma-separated OFCCP report, runs one-off data repairs and imports CSV data into the
 * database, each as a static member of Importers that takes a ConnMgr and a processed counter
 * passed by reference. The report reads payroll rows for one division and folds them into one
 * EmpData per employee. It then fills each EmpData from license, history and address selects, and
 * writes one CSV line plus a detail report per employee. The two repair methods select rows 1000
 * at a time until a select comes back empty, so each relies on its update removing the row from
 * the select's WHERE clause. The two CSV readers skip a header line, split each line on commas,
 * and per line either correct one matching employee or insert a chain of linked records whose
 * returned keys feed later inserts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace HQ.App
{
	partial class Importers
    {
		// Report for OFCCP
        private static void CreateOFCCPReport(ConnMgr inConnMgr, ref int processed)
        {
            // Builds the report by running six selects in a fixed order, each filling the same
            // EmpData list. Later selects reuse the batch list or employee list built from earlier
            // results, so the query order matters. The processed counter is not changed by this
            // method.
            divkeys divKey = divkeys.FtWorth;
            PrimaryKey divPruKey = new PrimaryKey((int)divKey);
            // Start and end begin equal, so the first select matches only payroll periods that
            // contain this single day; the loop below then widens both values to the outermost
            // period bounds.
            DateTime endDate = new DateTime(2012, 8, 19);
            DateTime startDate = endDate;
            
            EmpDetailRptOptions options = new EmpDetailRptOptions();
            // Cancelling the options dialog stops the method before any folder or query work; the
            // chosen options are reused for every per-employee detail report.
            if (options.ShowDialog() == DialogResult.Cancel)
                return;

            // Output goes to a Detail Reports folder on the desktop; CreateSubdirectory returns
            // the existing folder when it already exists, so reruns write into the same place.
            DirectoryInfo di = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            di = di.CreateSubdirectory("Detail Reports");

            // A period qualifies when it starts on or before the end date and ends strictly after
            // the start date, so a period ending exactly on the day is not selected.
            string sql = "SELECT PK_Index, StartDate, EndDate FROM acct_payroll WHERE EndDate>@StartDate AND StartDate<=@EndDate";
            Query query = new Query(inConnMgr, sql, "acct_payroll");
            query.AddInputParameter("@StartDate", startDate);
            query.AddInputParameter("@EndDate", endDate);
            DataTable dt = query.Run();
            // Widens the range to cover every selected period, so the file name shows the full
            // span paid. Example: if one period starts six days before the day and another ends
            // eight days after it, startDate moves back six days and endDate moves forward eight.
            foreach (DataRow dr in dt.Rows)
            {
                DateTime date = (DateTime)dr["StartDate"];
                if (startDate > date) 
                    startDate = date;
                date = (DateTime)dr["EndDate"];
                if (endDate < date) 
                    endDate = date;
            }

            // Keeps only the batches of the selected payrolls that belong to the division; the
            // resulting batch key list is reused by both payroll-data selects below.
            sql = "SELECT PK_Index FROM acct_prbatches WHERE FK_Payroll IN " + PrimaryKey.BuildList("PK_Index", dt) + "   AND FK_Divisions=@DivKey";
            query.Reset(sql);
            query.AddInputParameter("@DivKey", divPruKey);
            dt = query.Run();
            string list = PrimaryKey.BuildList("PK_Index", dt);

            // Race is an inner join, so an employee whose Race has no match in race is left out of
            // the report, while a missing title only leaves Title null.
            sql = "SELECT sch_payrolldata.*, employees.PK_Index AS EmpKey, employees.FirstName, employees.MiddleName, employees.LastName," +
                                     "employees.EmployeeID, employees.Gender, employees.Salary, employees.EmployeeType, employees.HireDate," +
                                     "race.Descr AS Race, titles.Descr AS Title " +
                                     "FROM sch_payrolldata " +
                                     "INNER JOIN employees ON sch_payrolldata.FK_Employees=employees.PK_Index " +
                                     "INNER JOIN race ON employees.Race=race.PK_Index " +
                                     "LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index " +
                                     "WHERE sch_payrolldata.FK_Batch IN " + list;
            query.Reset(sql);
            dt = query.Run();

            // Payroll data can have one row per employee per batch, so rows are folded into one
            // EmpData per employee by a linear search of the list. List order follows each
            // employee's first appearance, and it is also the order of the CSV lines.
            List<EmpData> empDataList = new List<EmpData>(dt.Rows.Count);
            foreach (DataRow dr in dt.Rows)
            {
                PrimaryKey empKey = new PrimaryKey(dr, "EmpKey");
                EmpData empData = null;
                foreach (EmpData curData in empDataList)
                {
                    if (curData.empKey == empKey)
                    {
                        empData = curData;
                        break;
                    }
                }

                if (empData == null)
                {
                    // Fields are taken from the first row seen for the employee. Grade stays "na"
                    // for everyone. fullTime is true only when EmployeeType is 0, and exempt is
                    // true only when Salary is 10. Starting location and contractNum as empty
                    // strings lets the Length checks below run without null tests.
                    empData = new EmpData()
                    {
                        empKey = empKey,
                        employeeID = dr["EmployeeID"] as string,
                        firstname = dr["FirstName"] as string,
                        middlename = dr["MiddleName"] as string,
                        lastname = dr["LastName"] as string,
                        gender = dr["Gender"] as string,
                        race = dr["Race"] as string,
                        title = dr["Title"] as string,
                        grade = "na",
                        hireDate = (DateTime)dr["HireDate"],
                        promotionDate = null,
                        commissioned = false,
                        location = "",
                        contractNum = "",
                        fullTime = (int)dr["EmployeeType"] == 0,
                        exempt = (byte)dr["Salary"] == 10,
                        wages = 0.0M,
                        hours = 0.0M,
                        otwages = 0.0M,
                        othours = 0.0M,
                        benefits = 0.0M
                    };
                    empDataList.Add(empData);
                }

                // Amounts are summed across batches. Each column is unboxed as float before the
                // decimal conversion, so the cast throws InvalidCastException if the column
                // arrives as any other type.
                empData.wages += (decimal)(float)dr["RegularWages"];
                empData.hours += (decimal)(float)dr["RegularHours"];
                empData.otwages += (decimal)(float)dr["OTWages"];
                empData.othours += (decimal)(float)dr["OTHours"];
                empData.benefits += (decimal)(float)dr["Benefits"];
            }

            // Maps each payroll row to the site, post and contract of the shifts it paid for,
            // through accounting entries and actual shifts; one employee can appear on many rows.
            sql = " SELECT sch_payrolldata.FK_Employees, contracts.Number, sites.Name AS SiteName, posts.Name AS PostName " +
                " FROM sch_payrolldata " +
                " INNER JOIN sch_acctentry ON sch_acctentry.FK_PayrollData=sch_payrolldata.PK_Index " +
                " INNER JOIN sch_actualshifts ON sch_acctentry.FK_ActualShifts=sch_actualshifts.PK_Index " +
                " INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index " +
                " INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
                " INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
                " INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
                " WHERE sch_payrolldata.FK_Batch IN " + list;
            query.Reset(sql);
            dt = query.Run();
            foreach (DataRow dr in dt.Rows)
            {
                EmpData empData = null;
                foreach (EmpData curData in empDataList)
                {
                    // FK_Employees is unboxed as long and compared through PrimaryKey's == with a
                    // long; rows whose employee is not in the list are ignored.
                    if (curData.empKey == (long)dr["FK_Employees"])
                    {
                        empData = curData;
                        break;
                    }
                }
                if (empData != null)
                {
                    // Locations build up as a comma-separated list of "site - post" pairs, and a
                    // pair is appended only when its text is not already contained in the list.
                    string val = string.Format("{0} - {1}", dr["SiteName"], dr["PostName"]);
                    if (empData.location.Length == 0)
                    {
                        empData.location = val;
                    }
                    else if (!empData.location.Contains(val))
                    {
                        empData.location = empData.location + ", " + val;
                    }

                    // Contract numbers build up the same way as locations, using the same
                    // containment check.
                    val = dr["Number"] as string;
                    if (empData.contractNum.Length == 0)
                    {
                        empData.contractNum = val;
                    }
                    else if (!empData.contractNum.Contains(val))
                    {
                        empData.contractNum = empData.contractNum + ", " + val;
                    }
                }
            }

            // The IN list is built from the collected employees' keys and is reused by the
            // license, history and address selects.
            string empList = PrimaryKey.BuildList(empDataList, (object e) =>
            {
                return ((EmpData)e).empKey;
            });
            // Only licenses of type 20 count. If an employee has several, commissioned takes the
            // Valid value of whichever row comes last; ExtractBool is given false as its default.
            sql = "SELECT FK_Employees, Valid, Exp FROM licenses WHERE FK_LicenseTypes=@FK_LicenseTypes AND FK_Employees IN " + empList;
            query.Reset(sql);
            query.AddInputParameter("@FK_LicenseTypes", 20);
            dt = query.Run();
            foreach (DataRow dr in dt.Rows)
            {
                EmpData empData = null;
                foreach (EmpData curData in empDataList)
                {
                    if (curData.empKey == (long)dr["FK_Employees"])
                    {
                        empData = curData;
                        break;
                    }
                }
                if (empData != null)
                {
                    bool valid = Query.ExtractBool(dr, "Valid", false);
                    empData.commissioned = valid;
                }
            }

            // Events 510 and 511 both count as a job change, and the latest date among them
            // becomes promotionDate. Example: rows dated three months ago and one month ago leave
            // the one-month-ago date. With no rows it stays null, and the CSV cell is written
            // empty.
            sql = "SELECT FK_Employees, Date FROM history WHERE (Event=@EventRank OR Event=@EventTitle) AND FK_Employees IN " + empList;
            query.Reset(sql);
            query.AddInputParameter("@EventRank", 510);
            query.AddInputParameter("@EventTitle", 511);
            dt = query.Run();
            foreach (DataRow dr in dt.Rows)
            {
                EmpData empData = null;
                foreach (EmpData curData in empDataList)
                {
                    if (curData.empKey == (long)dr["FK_Employees"])
                    {
                        empData = curData;
                        break;
                    }
                }
                if (empData != null)
                {
                    DateTime date = (DateTime)dr["Date"];
                    if (empData.promotionDate == null || empData.promotionDate.Value < date)
                    {
                        empData.promotionDate = date;
                    }
                }                
            }

			// Each address is joined from five columns with commas and kept in row order; an
			// employee may have several addresses or none, in which case the list stays null.
			sql = "SELECT FK_Employees, Descr, Address, City, State, Zip FROM addresses WHERE FK_Employees IN " + empList;
			query.Reset(sql);
			dt = query.Run();
			foreach (DataRow dr in dt.Rows)
			{
                EmpData empData = null;
                foreach (EmpData curData in empDataList)
                {
                    if (curData.empKey == (long)dr["FK_Employees"])
                    {
                        empData = curData;
                        break;
                    }
                }
				if (empData != null)
				{
					if (empData.addresses == null)
					{
						empData.addresses = new List<string>();
					}
					string address = string.Format("{0},{1},{2},{3},{4}", dr["Descr"], dr["Address"], dr["City"], dr["State"], dr["Zip"]);
					empData.addresses.Add(address);
				}
			}

			// All selects are finished at this point, so the query is closed before the file is
			// written.
			query.Close();

            // Placeholder 3 is the folder, 0 is the division enum name, and 1 and 2 are the
            // widened start and end dates formatted as MMddyyyy.
            string fileName = string.Format("{3}\\OFCCP Report {0} {1:MMddyyyy}-{2:MMddyyyy}.csv", divKey, startDate, endDate, di);
            StreamWriter outFile = new StreamWriter(fileName);
            // Header names follow the column order of the data rows written below and must be kept
            // in step with them. Every call passes false, except the trailing empty field, which
            // passes true as the last call of each line.
            Utilities.WriteCSVField(outFile, "Employee ID", false);
            Utilities.WriteCSVField(outFile, "First Name", false);
            Utilities.WriteCSVField(outFile, "Middle Name", false);
            Utilities.WriteCSVField(outFile, "Last Name", false);
            Utilities.WriteCSVField(outFile, "Gender", false);
            Utilities.WriteCSVField(outFile, "Race/Ethnicity", false);
            Utilities.WriteCSVField(outFile, "Job Title", false);
            Utilities.WriteCSVField(outFile, "Grade/Salary Band", false);
            Utilities.WriteCSVField(outFile, "Date of Hire", false);
            Utilities.WriteCSVField(outFile, "Date of Last Job Change", false);
            Utilities.WriteCSVField(outFile, "Commissioned", false);
            Utilities.WriteCSVField(outFile, "Locations", false);
            Utilities.WriteCSVField(outFile, "Contract Numbers", false);
            Utilities.WriteCSVField(outFile, "Full Time", false);
            Utilities.WriteCSVField(outFile, "Exempt", false);
            Utilities.WriteCSVField(outFile, "Hourly Wage", false);
            Utilities.WriteCSVField(outFile, "Hours", false);
            Utilities.WriteCSVField(outFile, "Overtime Pay", false);
            Utilities.WriteCSVField(outFile, "Bonus Pay", false);
            Utilities.WriteCSVField(outFile, "Address", false);
            Utilities.WriteCSVField(outFile, "", true);
            foreach (EmpData empData in empDataList)
            {
				Utilities.WriteCSVField(outFile, empData.employeeID, false);
				Utilities.WriteCSVField(outFile, empData.firstname, false);
				Utilities.WriteCSVField(outFile, empData.middlename, false);
				Utilities.WriteCSVField(outFile, empData.lastname, false);
				// Gender is written as 0 when its first character is M and as 1 for any other
				// value; an empty or null gender throws here.
				Utilities.WriteCSVField(outFile, empData.gender[0] == 'M' ? 0 : 1, false);
				Utilities.WriteCSVField(outFile, empData.race, false);
				Utilities.WriteCSVField(outFile, empData.title, false);
				Utilities.WriteCSVField(outFile, empData.grade, false);
				Utilities.WriteCSVField(outFile, empData.hireDate.ToShortDateString(), false);
				Utilities.WriteCSVField(outFile, empData.promotionDate == null ? "" : empData.promotionDate.Value.ToShortDateString(), false);
				Utilities.WriteCSVField(outFile, empData.commissioned, false);
				Utilities.WriteCSVField(outFile, empData.location, false);
				Utilities.WriteCSVField(outFile, empData.contractNum, false);
				Utilities.WriteCSVField(outFile, empData.fullTime, false);
				Utilities.WriteCSVField(outFile, empData.exempt, false);
				// Hourly wage is regular wages divided by regular hours, with 0 when no hours were
				// recorded. Example: 600 in wages over 40 hours writes 15.
				Utilities.WriteCSVField(outFile, empData.hours == 0.0M ? 0.0M : empData.wages / empData.hours, false);
				Utilities.WriteCSVField(outFile, empData.hours, false);
				Utilities.WriteCSVField(outFile, empData.otwages, false);
				Utilities.WriteCSVField(outFile, empData.benefits, false);
				// Addresses are written after the last headed column, one field per address,
				// through WriteCSVFieldRaw rather than WriteCSVField; an employee with no address
				// ends the line after Bonus Pay.
				if (empData.addresses != null)
				{
					foreach (string address in empData.addresses)
					{
						Utilities.WriteCSVFieldRaw(outFile, address, false);
					}
				}
                Utilities.WriteCSVField(outFile, "", true);

                // Each employee also gets a detail report, written into the same folder with the
                // dialog's options.
                if (options != null)
                {
                    Employee.DetailReport(inConnMgr, empData.empKey, di, options, null, false);
                }
            }
            outFile.Close();
        }

        /// <summary>
        /// Fills Owner, OwnerKey and a secondary Owner2 pair on documents that have no Owner,
        /// taking them from whichever foreign-key column is set. Rows are read 1000 at a time, and
        /// the loop ends only when the select returns nothing, which relies on each update writing
        /// a non-null Owner so the row leaves the IS NULL filter.
        /// </summary>
        private static void UpdateDocumentOwners(ConnMgr inConnMgr, ref int processed)
        {
            string sql = "SELECT PK_Index, PK_Modified, FK_Employees, FK_Clients, FK_Contracts, FK_Sites, FK_Posts, FK_Shifts, FK_Assignments, FK_Divisions, FK_Users, FK_Bids, FK_Proposals, FK_BugReports, FK_TestSeries " +
					"FROM documents WHERE `Owner` IS NULL LIMIT 1000";
            Query query = new Query(inConnMgr, sql, "documents");
			// PK_Modified is written back with the value just read for the row, rather than a new
			// one.
			string sql2 = "UPDATE documents SET PK_Modified=@PK_Modified,Owner=@Owner, OwnerKey=@OwnerKey, Owner2=@Owner2, Owner2Key=@Owner2Key WHERE PK_Index=@PK_Index";
			NonQuery nonQuery = new NonQuery(inConnMgr, sql2);
			nonQuery.SetUser = false;
            for (; ; )
            {
                query.Reset(sql);
                DataTable dt = query.Run();
                if (dt.Rows.Count == 0)
                    break;
                foreach (DataRow dr in dt.Rows)
                {
					// Owner defaults to eUnknown with a null key, and a row with none of the
					// tested columns set is still updated with those values.
					PrimaryKey.EOwner owner = PrimaryKey.EOwner.eUnknown;
					PrimaryKey ownerKey = null;
					PrimaryKey.EOwner owner2 = PrimaryKey.EOwner.eUnknown;
					PrimaryKey owner2Key = null;

					// Columns are tested in a fixed priority, and an employee wins over every
					// other key. Only alongside an employee can a test series become the secondary
					// owner. Example: a document with FK_Employees and FK_TestSeries gets the
					// employee as owner and the test series as Owner2; one with only FK_Clients
					// and FK_Sites gets the client.
					if (!dr.IsNull("FK_Employees"))
					{
						owner = PrimaryKey.EOwner.eEmployee;
						ownerKey = new PrimaryKey(dr, "FK_Employees");
						if (!dr.IsNull("FK_TestSeries"))
						{
							owner2 = PrimaryKey.EOwner.eTestSeries;
							owner2Key = new PrimaryKey(dr, "FK_TestSeries");
						}
					}
					else if (!dr.IsNull("FK_Clients"))
					{
						owner = PrimaryKey.EOwner.eClient;
						ownerKey = new PrimaryKey(dr, "FK_Clients");
					}
					else if (!dr.IsNull("FK_Contracts"))
					{
						owner = PrimaryKey.EOwner.eContract;
						ownerKey = new PrimaryKey(dr, "FK_Contracts");
					}
					else if (!dr.IsNull("FK_Sites"))
					{
						owner = PrimaryKey.EOwner.eSite;
						ownerKey = new PrimaryKey(dr, "FK_Sites");
					}
					else if (!dr.IsNull("FK_Posts"))
					{
						owner = PrimaryKey.EOwner.ePost;
						ownerKey = new PrimaryKey(dr, "FK_Posts");
					}
					else if (!dr.IsNull("FK_Shifts"))
					{
						owner = PrimaryKey.EOwner.eShift;
						ownerKey = new PrimaryKey(dr, "FK_Shifts");
					}
					else if (!dr.IsNull("FK_Assignments"))
					{
						owner = PrimaryKey.EOwner.eAssignment;
						ownerKey = new PrimaryKey(dr, "FK_Assignments");
					}
					else if (!dr.IsNull("FK_Bids"))
					{
						owner = PrimaryKey.EOwner.eBid;
						ownerKey = new PrimaryKey(dr, "FK_Bids");
					}
					else if (!dr.IsNull("FK_Proposals"))
					{
						owner = PrimaryKey.EOwner.eProposal;
						ownerKey = new PrimaryKey(dr, "FK_Proposals");
					}
					else if (!dr.IsNull("FK_BugReports"))
					{
						owner = PrimaryKey.EOwner.eBugReport;
						ownerKey = new PrimaryKey(dr, "FK_BugReports");
					}
					else if (!dr.IsNull("FK_TestSeries"))
					{
						// Without an employee, a test series becomes the primary owner only when
						// no other tested key is set.
						owner = PrimaryKey.EOwner.eTestSeries;
						ownerKey = new PrimaryKey(dr, "FK_TestSeries");
					}

					nonQuery.Reset(sql2);
					nonQuery.AddInputParameter("@PK_Index", dr["PK_Index"]);
					nonQuery.AddInputParameter("@PK_Modified", dr["PK_Modified"]);
					nonQuery.AddInputParameter("@Owner", (int)owner);
					nonQuery.AddInputParameter("@OwnerKey", ownerKey);
					// With no secondary owner, Owner2 is stored as 0 and Owner2Key as a null key.
					if (owner2Key == null)
					{
						nonQuery.AddInputParameter("@Owner2", 0);
						nonQuery.AddInputParameter("@Owner2Key", (PrimaryKey)null);
					}
					else
					{
						nonQuery.AddInputParameter("@Owner2", (int)owner2);
						nonQuery.AddInputParameter("@Owner2Key", owner2Key);
					}
					nonQuery.Run();

					processed++;
                }
            }
			query.Close();
			nonQuery.Close();
        }

        /// <summary>
        /// Links test responses, then test questions, that have no FK_TestResults to a top-level
        /// result (ParentTest null) of the same test series. Each pass repeats 1000-row selects
        /// until one comes back empty, and an updated row drops out because FK_TestResults is no
        /// longer null. When a series has several top-level results, the join returns one row per
        /// result for each response, and the update run last for that response is the one that
        /// stays.
        /// </summary>
        private static void CorrectPolygraphQuestionReferences(ConnMgr inConnMgr, ref int processed)
        {
            string sql = "SELECT testresponses.PK_Index, testresults.PK_Index AS TestResult, testresponses.PK_Modified FROM testresponses " +
                            "INNER JOIN testresults ON testresults.fk_testseries=testresponses.fk_testseries " +
                            "WHERE FK_TestResults IS NULL AND testresults.ParentTest IS NULL LIMIT 1000";
            Query query = new Query(inConnMgr, sql, "testresponses");
			string sql2 = "UPDATE testresponses SET FK_TestResults=@FK_TestResults, PK_Modified=@PK_Modified WHERE PK_Index=@PK_Index";
			// This NonQuery is created without SQL and reset before each use; both passes share
			// it, as they share the select Query.
			NonQuery nonQuery = new NonQuery(inConnMgr, false);
			nonQuery.SetUser = false;
            for (; ; )
            {
                query.Reset(sql);
                DataTable dt = query.Run();
                if (dt.Rows.Count == 0)
                    break;
                foreach (DataRow dr in dt.Rows)
                {
                    nonQuery.Reset(sql2);
					nonQuery.AddInputParameter("@FK_TestResults", dr["TestResult"]);
					nonQuery.AddInputParameter("@PK_Index", dr["PK_Index"]);
					nonQuery.AddInputParameter("@PK_Modified", dr["PK_Modified"]);
					nonQuery.Exec();
                    // processed counts every update issued, so a row repeated by the join is
                    // counted once per repeat.
                    processed++;
                }
            }
			// Questions without a test series are excluded; otherwise the second pass mirrors the
			// first, reusing the same query objects.
			sql = "SELECT testquestions.PK_Index, testresults.PK_Index AS TestResult, testquestions.PK_Modified FROM testquestions " +
							"INNER JOIN testresults ON testresults.fk_testseries=testquestions.fk_testseries " +
							"WHERE testquestions.FK_TestSeries IS NOT NULL AND testquestions.FK_TestResults IS NULL AND testresults.ParentTest IS NULL LIMIT 1000";
			sql2 = "UPDATE testquestions SET FK_TestResults=@FK_TestResults, PK_Modified=@PK_Modified WHERE PK_Index=@PK_Index";
			for (; ; )
			{
				query.Reset(sql);
				DataTable dt = query.Run();
				if (dt.Rows.Count == 0)
					break;
				foreach (DataRow dr in dt.Rows)
				{
					nonQuery.Reset(sql2);
					nonQuery.AddInputParameter("@FK_TestResults", dr["TestResult"]);
					nonQuery.AddInputParameter("@PK_Index", dr["PK_Index"]);
					nonQuery.AddInputParameter("@PK_Modified", dr["PK_Modified"]);
					nonQuery.Exec();
					processed++;
				}
			}
			query.Close();
			nonQuery.Close();
        }

        /// <summary>
        /// Reads a CSV of employees with full SSNs and birth dates. For each line, it looks for an
        /// employee under the same last name whose stored SSN is the first five characters followed
        /// by xxxx. Only when exactly one employee matches are the full SSN and birth date written;
        /// zero or several matches skip the line.
        /// </summary>
        private static void CorrectDFWSSNs(ConnMgr inConnMgr, ref int processed)
        {
            string fileName = "DORLEVIAScreens.csv";
            StreamReader inFile = new StreamReader(fileName);
            string sql = "SELECT PK_Index, FirstName, LastName, DOB FROM employees WHERE SSN=@SSN AND LastName=@LastName";
            Query query = new Query(inConnMgr, sql, "employees");
			string sql2 = "UPDATE employees SET SSN=@SSN, DOB=@DOB WHERE PK_Index=@PK_Index";
			NonQuery nonQuery = new NonQuery(inConnMgr);
			// The first line is a header and is discarded.
			inFile.ReadLine();
            char[] delim = new char[] { ',' };
            while (!inFile.EndOfStream)
            {
                // processed counts every data line read, whether or not it leads to an update.
                ++processed;
                // Columns are split on every comma with no quote handling, so a field containing a
                // comma shifts the columns after it; a line with fewer than seven fields throws on
                // indexing.
                string[] fields = inFile.ReadLine().Split(delim);
                string lastname = fields[2];
                lastname = NameFilter.Format(lastname, false);
                string firstname = NameFilter.Format(fields[3], false);
                string middlename = NameFilter.Format(fields[4], false);
                string ssn = SSNFilter.Strip(fields[5]);
                // An unparsable birth date leaves null, and that null is then written to DOB for a
                // matched employee.
                DateTime? birthdate = null;
                try
                {
                    birthdate = DateTime.Parse(fields[6]);
                }
                catch
                {
                }

                // Example: a stripped SSN of 123456789 is looked up as 12345xxxx. A value shorter
                // than five characters throws from Substring.
                string newssn = ssn.Substring(0, 5) + "xxxx";
                query.Reset(sql);
                query.AddInputParameter("@SSN", newssn);
                query.AddInputParameter("@LastName", lastname);
                DataTable dt = query.Run();
                if (dt.Rows.Count == 0)
                    continue;
                else if (dt.Rows.Count > 1)
                    continue;
                {
                    nonQuery.Reset(sql2);
                    nonQuery.AddInputParameter("@PK_Index", dt.Rows[0]["PK_Index"]);
                    nonQuery.AddInputParameter("@SSN", ssn);
                    nonQuery.AddInputParameter("@DOB", birthdate);
                    nonQuery.Run();
                }
            }
            inFile.Close();
			query.Close();
			nonQuery.Close();
        }

        /// <summary>
        /// Creates, for each CSV line, a new employee with a home address and phone, an optional
        /// photo, a test series holding two results and one fringe value, a badge, and an
        /// active-list entry for that badge. The inserts run in this order because each later one
        /// needs a key returned by an earlier Run. The series key feeds the results and the badge,
        /// the first result's key feeds the fringe row, and the badge key feeds the active list.
        /// </summary>
        private static void ImportDORLEVIABadges(ConnMgr inConnMgr, ref int processed)
        {
            string fileName = "DORLEVIA Screens.csv";
            StreamReader inFile = new StreamReader(fileName);
			NonQuery nonQuery = new NonQuery(inConnMgr);
            // The first line is a header and is discarded.
            inFile.ReadLine();
            char[] delim = new char[] { ',' };
            string sql = null;
            // Both division keys are the same key 8: divKeyRed goes on the employee and
            // divKeyBrown on the active-list entry.
            PrimaryKey divKeyRed = new PrimaryKey(8);
            PrimaryKey divKeyBrown = divKeyRed;
            // Fixed test answer keys used by the two result rows, and the alternate client key
            // stored on every badge.
            PrimaryKey answerPassed = new PrimaryKey(19150);
            PrimaryKey answerFailed = new PrimaryKey(17412);
            PrimaryKey answerRevoked = new PrimaryKey(19151);
            PrimaryKey altClientKey = new PrimaryKey(218);
            while (!inFile.EndOfStream)
            {
                // processed counts every data line read.
                ++processed;
                string[] fields = inFile.ReadLine().Split(delim);
                // Column 0 is the client approval date, 1 to 3 the name, 4 the SSN, 5 to 9 the
                // address and phone, 11 the file's own badge number, 12 the status, 13 the client
                // key, 14 comments, 15 the badge type and 16 a deny date; column 10 is not read.
                string clientApproved = fields[0];
                string lastname = fields[1];
                lastname = NameFilter.Format(lastname, false);
                string firstname = fields[2];
                firstname = NameFilter.Format(firstname, false);
                string middlename = fields[3];
                middlename = NameFilter.Format(middlename, false);
                string suffix = null;
                string ssn = fields[4];
                string address = fields[5];
                string city = fields[6];
                string state = fields[7];
                string zip = fields[8];
                string phone = fields[9];
                string badgeNum = fields[11];
                // Only a status equal to Active under the culture-sensitive CompareTo starts as
                // accepted.
                bool accepted = (fields[12].CompareTo("Active") == 0);
                PrimaryKey clientKey = new PrimaryKey(fields[13]);
                string comments = fields[14];
                PrimaryKey badgeType = new PrimaryKey(fields[15]);
                DateTime? denyDate = null;
                // Column 16 is kept only if it parses as a date; otherwise denyReason becomes
                // null. The parsed value itself is discarded, and denyDate stays null.
                string denyReason = fields[16];
                try
                {
                    DateTime.Parse(denyReason);
                }
                catch
                {
                    denyReason = null;
                }
                // After this, accepted is true only for Active rows whose column 16 held a
                // parsable date.
                accepted = accepted && denyReason != null;
                // Expiration is one year after the approval date, or one year from now when column
                // 0 does not parse. Example: an approval date on the first of a month gives an
                // expiration on the first of that month a year later.
                DateTime expDate = DateTime.Now;
                try
                {
                    expDate = DateTime.Parse(clientApproved);
                }
                catch
                {
                }
                expDate = expDate.AddYears(1);

                // The stored badge number is a new one from Badges.GetNextBadgeNum for the client;
                // the file's own number and the SSN survive only in the comment text.
                string somebadgenum = Badges.GetNextBadgeNum(inConnMgr, clientKey);
                string empcomments = String.Format("Imported from FC; SSN={0}; FC badge={1} issued {2}",
                    ssn, badgeNum, clientApproved);
                // The employee is added as an active badging person in the fixed division, and the
                // returned key ties every following insert to this person.
                PrimaryKey empKey = AddEmployee(nonQuery, firstname, middlename, lastname, suffix, null, divKeyRed, denyDate,
                    ssn, Employee.EClassification.eBadgingPerson, Employee.EStatus.eActive, true);
                AddEmpAddress(nonQuery, "Home", address, city, state, zip, empKey);
                AddEmpPhoneNumber(nonQuery, "Home", phone, null, empKey);
                // The photo is looked up as the upper-cased last name followed by the file's badge
                // number, in the "DORLEVIA Screens" folder.
                FileInfo picFileInfo = new FileInfo(string.Format(@"DORLEVIA Screens\{0}{1}.jpg", lastname.ToUpper(), badgeNum));
                // The whole photo file is read into one buffer of its length and stored as JPG,
                // with the file's creation time as the photo date; a missing file skips only this
                // insert.
                if (picFileInfo.Exists)
                {
                    int picLen = (int)picFileInfo.Length;
                    FileStream pic = picFileInfo.OpenRead();
                    byte[] picBytes = new byte[picLen];
                    pic.Read(picBytes, 0, picLen);
                    pic.Close();
                    sql = "INSERT empphotos SET FK_Employees=@FK_Employees, Photo=@Photo, PhotoType=@PhotoType, `Date`=@Date";
                    nonQuery.Reset(sql);
                    nonQuery.AddInputParameter("@FK_Employees", empKey);
                    nonQuery.AddInputParameter("@Photo", picBytes);
                    nonQuery.AddInputParameter("@PhotoType", "JPG");
                    nonQuery.AddInputParameter("@Date", picFileInfo.CreationTime);
                    nonQuery.Run();
                }

                // testseries
                sql = "INSERT testseries SET FK_Employees=@FK_Employees, Locked=@Locked, Comments=@Comments, FK_Clients=@FK_Clients";
                // The series is locked only when the row counts as accepted, and its returned key
                // links the results and the badge.
                nonQuery.Reset(sql);
                nonQuery.AddInputParameter("@FK_Employees", empKey);
                nonQuery.AddInputParameter("@Locked", accepted ? 1 : 0);
                nonQuery.AddInputParameter("@Comments", empcomments);
                nonQuery.AddInputParameter("@FK_Clients", clientKey);
                PrimaryKey seriesKey = nonQuery.Run("testseries");

                // testresult
                sql = "INSERT testresults SET FK_TestTypes=@FK_TestTypes, FK_TestAnswers=@FK_TestAnswers, Comments=@Comments, TestDate=@TestDate, Failed=@Failed, FK_TestSeries=@FK_TestSeries, SubTest=@SubTest";
                // The first result, of test type 106, records passed or revoked and sets Failed
                // from accepted; its key is kept for the fringe row.
                nonQuery.Reset(sql);
                nonQuery.AddInputParameter("@FK_TestTypes", 106);
                nonQuery.AddInputParameter("@FK_TestAnswers", accepted ? answerPassed : answerRevoked);
                nonQuery.AddInputParameter("@Comments", empcomments);
                nonQuery.AddInputParameter("@TestDate", DateTime.Now);
                nonQuery.AddInputParameter("@Failed", !accepted);
                nonQuery.AddInputParameter("@FK_TestSeries", seriesKey);
                nonQuery.AddInputParameter("@SubTest", false);
                PrimaryKey resultKey = nonQuery.Run("testresults");
                sql = "INSERT testresults SET FK_TestTypes=@FK_TestTypes, FK_TestAnswers=@FK_TestAnswers, Comments=@Comments, TestDate=@TestDate, Failed=@Failed, FK_TestSeries=@FK_TestSeries, SubTest=@SubTest";
                // A second result of type 99, marked SubTest in the same series, carries the deny
                // text as its comments. Its answer is answerFailed when that text is present and
                // null otherwise, and Failed is set when the text is absent.
                nonQuery.Reset(sql);
                nonQuery.AddInputParameter("@FK_TestTypes", 99);
                nonQuery.AddInputParameter("@FK_TestAnswers", denyReason == null ? null : answerFailed);
                nonQuery.AddInputParameter("@Comments", denyReason);
                nonQuery.AddInputParameter("@TestDate", DateTime.Now);
                nonQuery.AddInputParameter("@Failed", denyReason == null);
                nonQuery.AddInputParameter("@FK_TestSeries", seriesKey);
                nonQuery.AddInputParameter("@SubTest", true);
                nonQuery.Run();

                // testfringe
                sql = "INSERT testfringe SET FK_TestFringeTypes=@FK_TestFringeTypes, TextValue=@TextValue, FK_TestResults=@FK_TestResults";
                // The file's comments column is stored as fringe type 13 on the first result.
                nonQuery.Reset(sql);
                nonQuery.AddInputParameter("@FK_TestFringeTypes", 13);
                nonQuery.AddInputParameter("@TextValue", comments);
                nonQuery.AddInputParameter("@FK_TestResults", resultKey);
                nonQuery.Run();

                // badge
                sql = "INSERT badges SET FK_Employees=@FK_Employees, FK_Tests=@FK_Tests, FK_Clients=@FK_Clients, FK_BadgeTypes=@FK_BadgeTypes," +
                    "Status=@Status, BadgeNum=@BadgeNum, Expiration=@Expiration, Comments=@Comments, FK_AltClient=@FK_AltClient";
                // The badge starts with Status 0 and the generated badge number, and its returned
                // key is needed for the active-list insert.
                nonQuery.Reset(sql);
                nonQuery.AddInputParameter("@FK_Employees", empKey);
                nonQuery.AddInputParameter("@FK_Tests", seriesKey);
                nonQuery.AddInputParameter("@FK_Clients", clientKey);
                nonQuery.AddInputParameter("@FK_BadgeTypes", badgeType);
                nonQuery.AddInputParameter("@Status", 0);
                nonQuery.AddInputParameter("@BadgeNum", somebadgenum);
                nonQuery.AddInputParameter("@Expiration", expDate);
                nonQuery.AddInputParameter("@Comments", empcomments);
                nonQuery.AddInputParameter("@FK_AltClient", altClientKey);
                PrimaryKey badgeKey = nonQuery.Run("badges");

                // badge_activelist
                sql = "INSERT badge_activelist SET FK_Badges=@FK_Badges, FK_Employees=@FK_Employees, FK_Divisions=@FK_Divisions";
                nonQuery.Reset(sql);
                // The active-list entry ties the badge and employee to divKeyBrown, which is the
                // same key as the employee's division.
                nonQuery.AddInputParameter("@FK_Badges", badgeKey);
                nonQuery.AddInputParameter("@FK_Employees", empKey);
                nonQuery.AddInputParameter("@FK_Divisions", divKeyBrown);
                nonQuery.Run();
            }
            inFile.Close();
			nonQuery.Close();
		}

    }
}
