/*
 * Exports employee, time and uniform data from the application database into CSV files on the
 * current user's desktop, and converts a fixed-layout text payroll report into CSV. Each export
 * runs a main query into a DataTable, then fetches related rows for the same employees in one
 * query per table using a primary-key IN list, and picks one row per employee in memory with
 * DataTable.Select. Rows are written field by field through Utilities.WriteCSVField; a line ends
 * either with EndCSVRecord or with a field written with true and no EndCSVRecord after it. No
 * state is shared between the methods: each opens, fills and closes its own files.
 */
using Syncfusion.Pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net.Mail;
using System.IO;
using System.ComponentModel;
using System.Security.Cryptography;
using HtmlAgilityPack;

using NodaTime;

using Forge.OpenAI;

namespace HQ.App
{
   partial class Importers
   {
      /// <summary>
      /// Writes one CSV line per payroll account entry whose actual shift falls inside a hard-coded
      /// date window, with the employee, contract name and scheduled and actual times of that
      /// shift.
      /// </summary>
      private static void ExportTimeRecords_DOL(ConnMgr inConnMgr)
      {
         // The joins walk from each account entry to its employee through the payroll data, and to
         // its contract through actual shift, shift, post, site and contract. Both bounds are
         // checked against the actual times, so a shift that starts before the window or ends
         // after it is left out. Sorting by name and then scheduled start keeps each employee's
         // shifts together and in time order.
         string sql = "SELECT EmployeeID, FirstName, LastName,Rate, Hours, Start, End, sch_acctentry.Type,contracts.Name AS Contract,ScheduledStart, ScheduledEnd, ActualStart, ActualEnd FROM sch_acctentry INNER JOIN sch_payrolldata ON sch_acctentry.FK_PayrollData=sch_payrolldata.PK_Index INNER JOIN employees ON sch_payrolldata.FK_Employees=employees.PK_Index INNER JOIN sch_actualshifts ON sch_acctentry.FK_ActualShifts=sch_actualshifts.PK_Index INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index INNER JOIN sites ON posts.FK_Sites=sites.PK_Index INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE ActualStart>=@StartDate AND ActualEnd<=@EndDate ORDER BY LastName, FirstName, ScheduledStart";
         Query query = new Query(inConnMgr,sql,"sch_acctentry");
         query.AddInputParameter("@StartDate", new DateTime(2017, 2, 27));
         query.AddInputParameter("@EndDate", new DateTime(2019, 2, 26));
         DataTable table = query.Run();
         // FileMode.Create replaces any existing TimeData.csv on the desktop. The path is joined
         // by plain string concatenation with a backslash.
         StreamWriter file = new StreamWriter(new FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + @"\TimeData.csv", FileMode.Create));
         // The title lines are single-field records, followed by an empty record that leaves a
         // blank line before the column headers.
         Utilities.WriteCSVField(file, "Northgate Guard Company, Inc.", true);
         Utilities.WriteCSVField(file, "Time Records", true);
         Utilities.WriteCSVField(file, "", true);

         // The header order must match the order of the fields written for each row below.
         // Changing one without the other shifts every following column.
         Utilities.WriteCSVField(file, "EmployeeID", false);
         Utilities.WriteCSVField(file, "FirstName", false);
         Utilities.WriteCSVField(file, "LastName", false);
         Utilities.WriteCSVField(file, "Contract", false);
         Utilities.WriteCSVField(file, "Scheduled Start", false);
         Utilities.WriteCSVField(file, "Scheduled End", false);
         Utilities.WriteCSVField(file, "Actual Start", false);
         Utilities.WriteCSVField(file, "Actual End", false);
         Utilities.WriteCSVField(file, "Hours", false);
         Utilities.EndCSVRecord(file);

         foreach (DataRow row in table.Rows)
         {
            // The column is selected as EmployeeID, but DataRow lookup falls back to a
            // case-insensitive match, so "EmployeeId" finds it. StartsWith is called on the value
            // directly, so the value must be a non-null string. Rows whose ID begins with ELP are
            // skipped.
            string empId = row["EmployeeId"] as string;
            if (!empId.StartsWith("ELP"))
            {
               // The unboxing cast requires Type to be stored as a 32-bit integer. Only payroll
               // entries are written, so other entry types for the same shift produce no line.
               int type = (int)row["Type"];
               if (type == (int)Payroll.EAcctEntryType.ePayroll)
               {
                  Utilities.WriteCSVField(file, row["EmployeeID"], false);
                  Utilities.WriteCSVField(file, row["FirstName"], false);
                  Utilities.WriteCSVField(file, row["LastName"], false);
                  Utilities.WriteCSVField(file, row["Contract"], false);
                  // DateTime.ToString() formats with the current culture, so the date layout in
                  // the file depends on the machine's regional settings.
                  Utilities.WriteCSVField(file, ((DateTime)row["ScheduledStart"]).ToString(), false);
                  Utilities.WriteCSVField(file, ((DateTime)row["ScheduledEnd"]).ToString(), false);
                  Utilities.WriteCSVField(file, ((DateTime)row["ActualStart"]).ToString(), false);
                  Utilities.WriteCSVField(file, ((DateTime)row["ActualEnd"]).ToString(), false);
                  Utilities.WriteCSVField(file, row["Hours"], false);
                  Utilities.EndCSVRecord(file);
               }
            }
         }

         file.Close();
      }

      /// <summary>
      /// Writes employees who were on staff at any point in a hard-coded window. An employee
      /// qualifies when hired on or before the end date and either never terminated or terminated
      /// on or after the start date. Each line carries identity, one chosen address, the title and
      /// the payroll type.
      /// </summary>
      private static void ExportEmployeesToCSV_DOL(ConnMgr inConnMgr)
      {
         // The INNER JOIN keeps only employees whose FK_Titles matches a titles row. An employee
         // without a title row is dropped from the export rather than given the default title
         // written further down.
         string sql = "SELECT employees.*, titles.Descr AS Title FROM employees INNER JOIN titles ON employees.FK_Titles=titles.PK_Index WHERE EmployeeID IS NOT NULL AND HireDate<=@EndDate AND (TermDate IS NULL OR TermDate>=@StartDate) ORDER BY LastName, FirstName, MiddleName";
         Query query = new Query(inConnMgr,sql,"employees");
         query.AddInputParameter("@StartDate", new DateTime(2017, 2, 27));
         query.AddInputParameter("@EndDate", new DateTime(2019, 2, 26));
         DataTable table = query.Run();

         // A single query loads the addresses of every selected employee. The matching rows for
         // each employee are then picked out in memory, which avoids one database round trip per
         // employee.
         string pkeys = PrimaryKey.BuildList(table);
         sql = "SELECT * FROM addresses WHERE FK_Employees IN " + pkeys;
         query.Reset(sql);
         DataTable addrTable = query.Run();

         StreamWriter file = new StreamWriter(new FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + @"\EmployeeData.csv", FileMode.Create));
         // The stored Address text is split on carriage returns, so its first two lines become
         // Address 1 and Address 2.
         char[] delimiters = ['\r'];
         Utilities.WriteCSVField(file, "Northgate Guard Company, Inc.", true);
         Utilities.WriteCSVField(file, "Employee Records", true);
         Utilities.WriteCSVField(file, "", true);

         // The notes block explains the literal "varies" and "n/a" values written in the Pay Rate
         // and Shifts columns.
         Utilities.WriteCSVField(file, "Notes", true);
         Utilities.WriteCSVField(file, "Pay Rates: Pay rates are dependent on contract worked unless otherwise specified", true);
         Utilities.WriteCSVField(file, "Shifts: NGC does not use set shifts", true);
         Utilities.WriteCSVField(file, "", true);

         Utilities.WriteCSVField(file, "EmployeeID", false);
         Utilities.WriteCSVField(file, "SSN", false);
         Utilities.WriteCSVField(file, "FirstName", false);
         Utilities.WriteCSVField(file, "MiddleName", false);
         Utilities.WriteCSVField(file, "LastName", false);
         Utilities.WriteCSVField(file, "Address 1", false);
         Utilities.WriteCSVField(file, "Address 2", false);
         Utilities.WriteCSVField(file, "City", false);
         Utilities.WriteCSVField(file, "State", false);
         Utilities.WriteCSVField(file, "Zipcode", false);
         Utilities.WriteCSVField(file, "Pay Rate", false);
         Utilities.WriteCSVField(file, "Job Description", false);
         Utilities.WriteCSVField(file, "Shifts", false);
         Utilities.WriteCSVField(file, "Payroll Type", false);
         Utilities.EndCSVRecord(file);

         foreach (DataRow row in table.Rows)
         {
            string empId = row["EmployeeId"] as string;
            if (!empId.StartsWith("ELP"))
            {
               // Classification is unboxed as a 64-bit integer and then narrowed to int before the
               // enum cast. Any other type stored there throws InvalidCastException. Only
               // applicants and employees are written.
               Employee.EClassification classification = (Employee.EClassification)(int)(long)row["Classification"];
               if (classification == Employee.EClassification.eApplicant || classification == Employee.EClassification.eEmployee)
               {
                  string type = null;
                  string address1 = null;
                  string address2 = null;
                  string city = null;
                  string state = null;
                  string zip = null;
                  // Picks one address. The first address that is not an emergency address is
                  // taken. A later address replaces it only if its Descr is exactly "Home". The
                  // search stops at the first chosen address flagged as mailing, or at a Home
                  // address in TX. For example, given Work, then Home in OK, then Home in TX, all
                  // without the mailing flag: Work is taken, then replaced by Home OK, then
                  // replaced by Home TX, where the loop stops. If Work had the mailing flag, the
                  // loop would stop at once and keep Work.
                  foreach (DataRow aRow in addrTable.Select("FK_Employees=" + (long)row["PK_Index"]))
                  {
                     if (type == null || ((aRow["Descr"] as string) == "Home"))
                     {
                        // Ignore any address that is for Emergency
                        string thisType = aRow["Descr"] as string;
                        // A leading emergency address is skipped while type is still null, so the
                        // next address is still considered. The Contains check is case-sensitive.
                        if (thisType.Contains("Emergency"))
                           continue;

                        type = thisType;
                        // Both lines are cleared before the split. Without this, a replacement
                        // address with a single line would keep the second line of the address it
                        // replaced.
                        address2 = address1 = null;
                        string[] lines = (aRow["Address"] as string).Trim().Split(delimiters);
                        if (lines.Length>0)
                           address1 = lines[0].Trim();
                        if (lines.Length>1)
                           address2 = lines[1].Trim();
                        if (lines.Length>2)
                           lines[2].Trim();
                        // City, State and Zip are trimmed directly, so each must be a non-null
                        // string.
                        city = (aRow["City"] as string).Trim();
                        state = (aRow["State"] as string).Trim();
                        zip = (aRow["Zip"] as string).Trim();

                        // Options is unboxed as int and tested for the mailing bit. The TX test
                        // compares the trimmed state text exactly.
                        if (((int)aRow["Options"] & (int)AddressSup.EOptions.eMailing) != 0 || (type == "Home" && state == "TX"))
                           break;
                     }
                  }

                  string middleInitial = row["MiddleName"] as string;
                  if (middleInitial != null && middleInitial.Length>1)
                     middleInitial = middleInitial.Substring(0, 1);

                  byte payRate = (byte)row["Salary"];
                  Utilities.WriteCSVField(file, row["EmployeeID"], false);
                  Utilities.WriteCSVField(file, row["SSN"], false);
                  Utilities.WriteCSVField(file, row["FirstName"], false);
                  Utilities.WriteCSVField(file, row["MiddleName"], false);
                  Utilities.WriteCSVField(file, row["LastName"], false);
                  Utilities.WriteCSVField(file, address1, false);
                  Utilities.WriteCSVField(file, address2, false);
                  Utilities.WriteCSVField(file, city, false);
                  Utilities.WriteCSVField(file, state, false);
                  Utilities.WriteCSVField(file, zip, false);
                  // The pay rate is always written as the literal "varies", as the note at the top
                  // of the file states.
                  Utilities.WriteCSVField(file, "varies", false);
                  // When the joined title description is null, the title falls back to "Security
                  // Officer".
                  Utilities.WriteCSVField(file, row.IsNull("Title") ? "Security Officer" : row["Title"] as string, false);
                  Utilities.WriteCSVField(file, "n/a", false);
                  // SalaryType is stored as a byte and cast to the enum. The written value is the
                  // member name with its first character dropped, so a member named eX prints as
                  // X. A value that has no named member prints as a number, which also loses its
                  // first digit.
                  Employee.EPayrollType payrollType = (Employee.EPayrollType)(byte)row["SalaryType"];
                  Utilities.WriteCSVField(file, payrollType.ToString().Substring(1), false);
                  Utilities.EndCSVRecord(file);
               }
            }
         }

         file.Close();
      }

      /// <summary>
      /// Writes currently working employees to EmployeeData.csv in a wide, fixed-column layout with
      /// no header row. It adds federal tax settings read per employee from a second SQL Server
      /// database. It then totals checked-out uniform items for the same employees into
      /// UniformData.csv.
      /// </summary>
      private static void ExportEmployeesToCSV(ConnMgr inConnMgr)
      {
         // Includes only working employees (status up to active) with the employee
         // classification and no title or title 1. IsUSCitizen counts valid skills of type 9.
         string sql = "SELECT employees.*,(SELECT COUNT(*) FROM skills WHERE FK_SkillTypes=9 AND Valid<>0 AND FK_Employees=employees.PK_Index) AS IsUSCitizen FROM employees WHERE Status<=@Status AND Classification=@Classification AND (FK_Titles IS NULL OR FK_Titles=1) ORDER BY EmployeeID";
         Query query = new Query(inConnMgr,sql,"employees");
         query.AddInputParameter("@Status", (int)Employee.EStatus.eActive);  // Only People who currently work
         query.AddInputParameter("@Classification", (int)Employee.EClassification.eEmployee); // No Applicants
         DataTable table = query.Run();

         // The same IN list drives the address, phone, email and affirmative-action lookups, so
         // every related table covers exactly the employees in the main query.
         string pkeys = PrimaryKey.BuildList(table);
         sql = "SELECT * FROM addresses WHERE FK_Employees IN " + pkeys;
         query.Reset(sql);
         DataTable addrTable = query.Run();

         sql = "SELECT * FROM phonenums WHERE FK_Employees IN " + pkeys + " AND Valid=@Valid";
         query.Reset(sql);
         // Each Reset is followed by adding only the parameters the new SQL needs. Here only the
         // phone query binds @Valid, so invalid numbers are filtered out in the database.
         query.AddInputParameter("@Valid", true);
         DataTable phoneTable = query.Run();

         sql = "SELECT * FROM emails WHERE FK_Employees IN " + pkeys;
         query.Reset(sql);
         DataTable emailTable = query.Run();

         sql = "SELECT * FROM aap_employees WHERE FK_Employees IN " + pkeys;
         query.Reset(sql);
         DataTable aapTable = query.Run();

         // The tax lookup joins the master record to its tax-info row whose strTaxType is 'F'.
         // Only the first returned row is used.
         string payrollSql = "SELECT bytMaritalStatus, bytNumberOfExemptions, curAdditionalTaxWithheld FROM PR_Master INNER JOIN PR_EmployeeTaxInfo ON PR_Master.strEmployee = PR_EmployeeTaxInfo.strEmployee AND PR_EmployeeTaxInfo.strTaxType = 'F' WHERE PR_Master.strEmployee=@strEmployee";

         // The server, database and credentials for the second connection are read as named
         // settings through inConnMgr.GetServerValue. The connection stays open for the whole
         // employee loop and is closed after the file is written.
         Server DServer = new Server("CMSDENALIDB", inConnMgr.GetServerValue("DenaliServer", "CMSDENALIDB"), (string)null);
         string DDatabase = inConnMgr.GetServerValue("DenaliDatabase", "NGCDAT");
         Connection DConnection = Connection.Create(Connection.EConnProtocol.eSQLServer, DServer, inConnMgr.GetServerValue("DenaliUsername", "sa"), inConnMgr.GetServerValue("DenaliPassword", "<DENALI_PASSWORD>"), DDatabase, false, null);
         Query PRQuery = new Query(DConnection);

         // The file name is the same one the earlier employee export uses, so running either
         // export replaces the other's file.
         StreamWriter file = new StreamWriter(new FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + @"\EmployeeData.csv", FileMode.Create));
         char[] delimiters = ['\r'];
         foreach (DataRow row in table.Rows)
         {
            // One tax query runs per employee. Resetting before each run binds @strEmployee to the
            // current EmployeeID alone.
            PRQuery.Reset(payrollSql);
            PRQuery.AddInputParameter("@strEmployee",row["EmployeeID"]);
            DataTable payRow = PRQuery.Run();
            DataRow thisPay = payRow.Rows.Count > 0 ? payRow.Rows[0] : null;

            // These are the values written when an employee has no tax record: marital code 1,
            // zero exemptions and no extra federal withholding.
            int maritalStatus = 1;
            int numExemptions = 0;
            decimal additionalWithheldFed = 0;
            if (thisPay != null)
            {
               // Any nonzero stored marital status is mapped to the married code, and zero is
               // mapped to single. The casts require byte columns for status and exemptions and a
               // decimal column for withholding.
               maritalStatus = (byte)thisPay["bytMaritalStatus"] > 0 ? (int)ECMS_MaritalStatus.eMarried : (int)ECMS_MaritalStatus.eSingle;
               numExemptions = (byte)thisPay["bytNumberOfExemptions"];
               additionalWithheldFed = (decimal)thisPay["curAdditionalTaxWithheld"];
            }

            string type = null;
            string address1 = null;
            string address2 = null;
            string city = null;
            string state = null;
            string zip = null;
            // This is the same address choice as in the earlier employee export: the first
            // non-emergency address, replaced by a Home address, stopping at a mailing address or
            // a Home address in TX.
            foreach (DataRow aRow in addrTable.Select("FK_Employees=" + (long)row["PK_Index"]))
            {
               if (type == null || ((aRow["Descr"] as string) == "Home"))
               {
                  // Ignore any address that is for Emergency
                  string thisType = aRow["Descr"] as string;
                  if (thisType.Contains("Emergency"))
                     continue;

                  type = thisType;
                  address2 = address1 = null;
                  string[] lines = (aRow["Address"] as string).Trim().Split(delimiters);
                  if (lines.Length > 0)
                     address1 = lines[0].Trim();
                  if (lines.Length > 1)
                     address2 = lines[1].Trim();
                  if (lines.Length > 2)
                     lines[2].Trim();
                  city = (aRow["City"] as string).Trim();
                  state = (aRow["State"] as string).Trim();
                  zip = (aRow["Zip"] as string).Trim();

                  if (((int)aRow["Options"] & (int)AddressSup.EOptions.eMailing) != 0 || (type == "Home" && state == "TX"))
                     break;
               }
            }

            string phonetype1 = null;
            string phonetype2 = null;
            string phone1 = null;
            string phone2 = null;
            // Picks one phone. phonetype1 is set before the emergency check, so after any row has
            // been seen, only types exactly "Home" or lowercase "cell" can be taken. For example,
            // given Emergency, Work, cell: Emergency sets the type and is skipped, Work is
            // skipped, and cell is taken, ending the loop. Given Work, Home: Work is taken, then
            // Home replaces it and ends the loop.
            foreach (DataRow pRow in phoneTable.Select("FK_Employees=" + (long)row["PK_Index"]))
            {
               if (phonetype1 != null)
               {
                  string t = pRow["Descr"] as string;
                  if (t != "Home" && t != "cell")
                     continue;
               }

               phonetype1 = pRow["Descr"] as string;
               // Ignore any phone that is for Emergency
               if (phonetype1.Contains("Emergency"))
                  continue;
               phone1 = pRow["Number"] as string;
               if (phonetype1 == "Home" || phonetype1 == "cell")
                  break;
            }

            string etype = null;
            string email = null;
            // Picks one email. etype is assigned before the emergency check, so a leading
            // emergency email makes etype non-null, and after that only an exactly "Home" email
            // can still be taken. A Home email ends the search.
            foreach (DataRow eRow in emailTable.Select("FK_Employees=" + (long)row["PK_Index"]))
            {
               if (etype == null || ((eRow["Descr"] as string) == "Home"))
               {
                  // Ignore any address that is for Emergency
                  etype = eRow["Descr"] as string;
                  if (etype.Contains("Emergency"))
                     continue;
                  email = eRow["Address"] as string;
                  if (etype == "Home")
                     break;
               }
            }

            bool isVetranDisA = false;
            bool isVetranDisB = false;
            bool isVetranRecent = false;
            // FK_AAPTypes is compared after subtracting 1, which lines the stored key up with the
            // ECMS_AAPType values. Either disabled type sets its own flag and also the recent
            // flag. Recent and vet set only the recent flag. Flags from several rows combine and
            // are never cleared.
            foreach (DataRow aapRow in aapTable.Select("FK_Employees=" + (long)row["PK_Index"]))
            {
               if (!aapRow.IsNull("FK_AAPTypes"))
               {
                  long eqClass = (long)aapRow["FK_AAPTypes"];
                  switch (eqClass - 1)
                  {
                     case (int)ECMS_AAPType.eDisabledA:
                        isVetranDisA = isVetranRecent = true;
                        break;
                     case (int)ECMS_AAPType.eDisabledB:
                        isVetranDisB = isVetranRecent = true;
                        break;
                     case (int)ECMS_AAPType.eRecent:
                        isVetranRecent = true;
                        break;
                     case (int)ECMS_AAPType.eVet:
                        isVetranRecent = true;
                        break;
                  }
               }
            }

            string middleInitial = row["MiddleName"] as string;
            if (middleInitial != null && middleInitial.Length > 1)
               middleInitial = middleInitial.Substring(0, 1);

            // A null Race starts as the ECMS white code. Each listed Employee.ERace value is
            // translated to its ECMS_Race code, and both Hawaiian and Alaskan map to the native
            // American code. A value matching no case is written unchanged. Race must be stored as
            // a 32-bit integer.
            int race = row.IsNull("Race") ? (int)ECMS_Race.eWhite : (int)row["Race"];
            switch (race) { 
               case (int)Employee.ERace.eWhite:
                  race = (int)ECMS_Race.eWhite;
                  break;
               case (int)Employee.ERace.eAfricanAmerican:
                  race = (int)ECMS_Race.eBlack;
                  break;
               case (int)Employee.ERace.eAsian:
                  race = (int)ECMS_Race.eAsian;
                  break;
               case (int)Employee.ERace.eHawaiian:
                  race = (int)ECMS_Race.eNativeAmerican;
                  break;
               case (int)Employee.ERace.eMixed:
                  race = (int)ECMS_Race.eTwoorMore;
                  break;
               case (int)Employee.ERace.eAlaskan:
                  race = (int)ECMS_Race.eNativeAmerican;
                  break;
               case (int)Employee.ERace.ePacIslander:
                  race = (int)ECMS_Race.ePacIslander;
                  break;
               case (int)Employee.ERace.eHispanic:
                  race = (int)ECMS_Race.eHispanic;
                  break;
            }

            // The initial division is always replaced, because the switch has a default. Houston
            // and any unlisted division get the DFW code. state2 stays Texas except for St. Louis
            // (Missouri) and KC (Kansas).
            long divID = (long)row["FK_Divisions"];
            int division = (int)ECMS_Division.eTeamDenali;
            int state2 = (int)ECMS_State.eTexas;
            switch (divID)
            {
               case DBMgr.kSyncDivisionDFW:
                  division = (int)ECMS_Division.e1_DFW;
                  break;
               case DBMgr.kSyncDivisionHouston:
                  division = (int)ECMS_Division.e1_DFW;
                  break;
               case DBMgr.kSyncDivisionStLouis:
                  division = (int)ECMS_Division.eSTL;
                  state2 = (int)ECMS_State.eMissouri;
                  break;
               case DBMgr.kSyncDivisionKC:
                  division = (int)ECMS_Division.eKC;
                  state2 = (int)ECMS_State.eKansas;
                  break;
               default:
                  division = (int)ECMS_Division.e1_DFW;
                  break;
            }

            // Full-time maps to 1, part-time and on-call map to 0, and any other employee type
            // keeps the initial 1.
            Employee.EEmpType empType = (Employee.EEmpType)(int)row["EmployeeType"];
            byte payRate = (byte)row["Salary"];
            int eeoFunctionalClass = 1;
            switch (empType)
            {
               case Employee.EEmpType.eFullTime:
                  eeoFunctionalClass = 1;
                  break;
               case Employee.EEmpType.ePartTime:
                  eeoFunctionalClass = 0;
                  break;
               case Employee.EEmpType.eOnCall:
                  eeoFunctionalClass = 0;
                  break;
            }

            // Employee # 1
            Utilities.WriteCSVField(file, row["EmployeeID"], false);
            // Column positions are fixed. Every row writes the same number of fields, and empty
            // strings hold the unused positions. Adding or removing any call shifts every later
            // column for the program reading the file.
            Utilities.WriteCSVField(file, row["SSN"], false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, row["FirstName"], false);
            Utilities.WriteCSVField(file, row["MiddleName"], false);
            Utilities.WriteCSVField(file, row["LastName"], false);
            Utilities.WriteCSVField(file, address1, false);
            Utilities.WriteCSVField(file, address2, false);
            Utilities.WriteCSVField(file, city, false);
            Utilities.WriteCSVField(file, state, false);
            Utilities.WriteCSVField(file, zip, false);
            Utilities.WriteCSVField(file, "1", false);
            Utilities.WriteCSVField(file, phone1, false);
            Utilities.WriteCSVField(file, phonetype1, false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, email, false);
            Utilities.WriteCSVField(file, row["DOB"], false);
            // The first character of Gender decides the code: 'M' writes 1 and anything else
            // writes 2. Gender must be a non-empty string.
            Utilities.WriteCSVField(file, ((string)row["Gender"])[0] == 'M' ? 1 : 2, false);
            Utilities.WriteCSVField(file, race, false);
            Utilities.WriteCSVField(file, "1", false);
            Utilities.WriteCSVField(file, division, false);
            Utilities.WriteCSVField(file, "1", false);
            // ExtractBool writes false when the rehire flag cannot be read as a value.
            Utilities.WriteCSVField(file, Query.ExtractBool(row, "EligibleForRehire",false), false);
            Utilities.WriteCSVField(file, row["HireDate"], false);
            Utilities.WriteCSVField(file, "1", false);
            Utilities.WriteCSVField(file, eeoFunctionalClass, false);
            // The division code is written a second time here, in a later column.
            Utilities.WriteCSVField(file, division, false);
            Utilities.WriteCSVField(file, "99", false);
            Utilities.WriteCSVField(file, "3", false);
            Utilities.WriteCSVField(file, "0", false);
            Utilities.WriteCSVField(file, state2, false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "TX", false);
            // The federal block writes marital status, exemptions and additional withholding. The
            // TX block after it reuses the same marital status and exemptions but writes no
            // withholding.
            Utilities.WriteCSVField(file, maritalStatus, false);
            Utilities.WriteCSVField(file, numExemptions, false);
            Utilities.WriteCSVField(file, additionalWithheldFed, false);
            Utilities.WriteCSVField(file, "TX", false);
            Utilities.WriteCSVField(file, maritalStatus, false);
            Utilities.WriteCSVField(file, numExemptions, false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            Utilities.WriteCSVField(file, "", false);
            // The veteran flags are written as 1 or 0, in the order disabled B, disabled A,
            // recent.
            Utilities.WriteCSVField(file, isVetranDisB ? "1" : "0", false);
            Utilities.WriteCSVField(file, isVetranDisA ? "1" : "0", false);
            Utilities.WriteCSVField(file, isVetranRecent ? "1" : "0", false);
            Utilities.WriteCSVField(file, "", false);
            // Passing true on the last field ends the line, so no EndCSVRecord call follows.
            Utilities.WriteCSVField(file, "", true);
         }

         // The employee file and the second database connection are closed before the uniform
         // query, which reuses the original query object.
         file.Close();
         DConnection.Close();

         // Equipment
         sql = "SELECT eq_checkout.Quantity, equipment.Descr FROM eq_checkout INNER JOIN equipment ON eq_checkout.FK_Equipment=equipment.PK_Index WHERE FK_Employees IN " + pkeys + "   AND equipment.BaseType=@EqType ORDER BY equipment.Descr";
         query.Reset(sql);
         query.AddInputParameter("@EqType", (int)Equipment.EBaseTypes.eUniform);
         DataTable equip = query.Run();
         // The query is closed here because this is its last use in the method.
         query.Close();

         // Quantities are totalled per exact description, using a linear search of the list. Rows
         // arrive ordered by description, so the list keeps that order. For example, Pants 1,
         // Shirt 2, Shirt 3 become Pants 1 and Shirt 5. Quantity must be stored as a 32-bit
         // integer.
         List<UniformEntry> list = new List<UniformEntry>();
         foreach (DataRow row in equip.Rows) { 
            string descr = row["Descr"] as string;
            UniformEntry entry = list.Find(delegate(UniformEntry u) { return u.name.Equals(descr); });
            if (entry == null) { 
               entry = new UniformEntry(); 
               entry.name = descr; 
               entry.qty = 0;
               list.Add(entry);
            }
            entry.qty += (int)row["Quantity"];
         }

         // UniformData.csv has two columns, description and total quantity, with no header row.
         file = new StreamWriter(new FileStream(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + @"\UniformData.csv", FileMode.Create));
         foreach (UniformEntry entry in list)
         {
            Utilities.WriteCSVField(file, entry.name, false);
            Utilities.WriteCSVField(file, entry.qty, true);
         }
         file.Close();
      }

      /// <summary>
      /// Converts a fixed-layout text payroll report into a CSV written next to it, at path plus
      /// ".csv" (for example, report.txt becomes report.txt.csv). A marker line arms a state, and
      /// the next non-blank line is parsed under that state. Every line ends by resetting the state
      /// to eReading, so each marker applies to one line only. A CSV record is written when the
      /// line after "Reg Pay" is parsed, and the accumulated values are then cleared for the next
      /// employee.
      /// </summary>
      private static void ConvertCMSPayrollReportToCSV(string path)
      {
         ECMSReadState state = ECMSReadState.eReading;
         FileStream file1 = new FileStream(path, FileMode.Open);
         StreamReader inFile = new StreamReader(file1);
         FileStream file2 = new FileStream(path + ".csv", FileMode.Create);
         StreamWriter outFile = new StreamWriter(file2);
         string empId = null;
         decimal add = 0, regHours = 0, overHours = 0, reg = 0;
         // Blank lines are skipped before the switch, so they do not use up a pending marker.
         while (!inFile.EndOfStream)
         {
            string line = inFile.ReadLine();
            line = line.Trim();
            if (line.Length == 0)
               continue;

            switch (state)
            {
               case ECMSReadState.eReading:
                  {
                     if (line.StartsWith("Employee Number"))
                     {
                        state = ECMSReadState.eLookingForNumber;
                        continue;
                     }
                     if (line.StartsWith("Reg Units"))
                     {
                        state = ECMSReadState.eLookingForTotals1;
                        continue;
                     }
                     if (line.StartsWith("Reg Pay"))
                     {
                        state = ECMSReadState.eLookingForTotals2;
                        continue;
                     }
                     break;
                  }
               case ECMSReadState.eLookingForNumber:
                  // The employee number is the text before the first space. A line with no space
                  // makes IndexOf return -1, and Substring then throws.
                  empId = line.Substring(0, line.IndexOf(' '));
                  break;
               case ECMSReadState.eLookingForTotals1:
                  {
                     int index = line.IndexOf(' ');
                     // The first number ends at the first space. The second number is read from
                     // the 12 characters that start at that space. For example, from "40.00
                     // 5.50" it takes "      5.50" and parses 5.50, provided the line is long
                     // enough. A shorter line makes Substring throw. decimal.Parse uses the
                     // current culture.
                     regHours = decimal.Parse(line.Substring(0, index).Trim());
                     overHours = decimal.Parse(line.Substring(index, 12).Trim());
                     break;
                  }
               case ECMSReadState.eLookingForTotals2:
                  {
                     // This is the same fixed-width split as for the hours line: the regular pay
                     // comes before the first space, and the additional pay comes from the next 12
                     // characters.
                     int index = line.IndexOf(' ');
                     reg = decimal.Parse(line.Substring(0, index).Trim());
                     add = decimal.Parse(line.Substring(index, 12).Trim());
                     state = ECMSReadState.eWriting;
                     break;
                  }
            }
            // The record is written in the order employee, regular hours, regular pay, overtime
            // hours, additional pay, which differs from the order the values are parsed. Hours
            // left from a Reg Units line stay in place until the next write.
            if (state == ECMSReadState.eWriting)
            {
               Utilities.WriteCSVField(outFile, empId, false);
               Utilities.WriteCSVField(outFile, regHours, false);
               Utilities.WriteCSVField(outFile, reg, false);
               Utilities.WriteCSVField(outFile, overHours, false);
               Utilities.WriteCSVField(outFile, add, true);
               empId = null;
               add = overHours = regHours = reg = 0;
            }
            state = ECMSReadState.eReading;
         }
         // Each writer and reader is closed before its underlying stream.
         outFile.Close();
         file2.Close();
         inFile.Close();
         file1.Close();
      }
   }
}
