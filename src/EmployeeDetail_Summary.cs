/*
 * Builds employee reports from the database: a detail report for one employee that is shown on
 * screen, saved as a PDF or written as a CSV record; a day-by-day count of hires, terminations and
 * headcount; a license report with optional missing-license and superseding-license checks; and
 * several summaries shown in a list dialog or message box. Each method opens Query objects on the
 * given ConnMgr, binds parameters, runs them into DataTables and closes them. The tables are then
 * handed to a ReportProxy or a PKListDialog. VerifySSNs uses SSNProblem to classify each stripped
 * number before it looks for duplicates. No state is kept between calls, so each method prompts,
 * queries and displays on its own.
 */
using HQ.App;
using Syncfusion.Pdf;
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace HQ
{
    public partial class Employee
    {
        /// <summary>
        /// Produces the detail report for one employee, and inSaveToPath and output choose where it
        /// goes. With no path, the report is shown on screen. With a path and no writer, it is
        /// saved as a PDF. With both, a CSV record goes to the writer. Callers that loop over many
        /// employees pass options so the dialog is not shown for each one, and they set inFirstRow
        /// only on the first call so the CSV header is written once.
        /// </summary>
        public static void DetailReport(ConnMgr inConnMgr, PrimaryKey inEmployeeKey,
            DirectoryInfo inSaveToPath = null, EmpDetailRptOptions options = null, StreamWriter output = null, bool inFirstRow = false)
        {
            // A null options makes the method ask the user, and Cancel ends it before any query
            // runs or any report is created.
            if (options == null)
            {
                options = new EmpDetailRptOptions();
                if (options.ShowDialog() == DialogResult.Cancel)
                    return;
            }

            // The main row joins the photo, rank, title, race and division lookups with LEFT JOIN,
            // so an employee missing any of them still returns a row with nulls in those columns.
            // PrimaryKey.WhereClause is appended right after "employees." and must be filled by
            // AddWhereParms before Run.
            string sql = "SELECT employees.PK_Index,employees.FirstName,employees.LastName,employees.MiddleName,employees.Suffix,employees.EmployeeID,employees.PIN,employees.Comments,employees.DOB,employees.SSN,employees.POB,employees.AppDate,employees.HireDate,employees.TermDate,employees.Gender,empphotos.Photo,empphotos.Date as PhotoDate,race.Descr as Race,ranks.Descr as `Rank`,titles.Descr as Title, divisions.Name as Division FROM employees LEFT JOIN empphotos ON empphotos.FK_Employees=employees.PK_Index LEFT JOIN ranks ON employees.FK_Ranks=ranks.PK_Index LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index LEFT JOIN race ON employees.Race=race.PK_Index LEFT JOIN divisions ON employees.FK_Divisions=divisions.PK_Index WHERE employees." + PrimaryKey.WhereClause;
            // When a last photo key is found, the query is narrowed to the row joined with that
            // photo. When the key is null, the LEFT JOIN to empphotos is left unfiltered.
            PrimaryKey lastPhotoKey = GetLastPictureKey(inConnMgr, inEmployeeKey);
            if (lastPhotoKey != null)
            {
                sql += " AND empphotos.PK_Index=@EmpPhoto";
            }
            // The employee key parameters must be added after the Query is built and before Run,
            // and the photo parameter is bound under the @EmpPhoto name that the SQL text uses.
            Query qry = new Query(inConnMgr,sql, "employees", false);
            inEmployeeKey.AddWhereParms(qry);
            if (lastPhotoKey != null)
            {
                lastPhotoKey.AddWhereParms(qry, "@EmpPhoto");
            }
            DataTable main = qry.Run();
            qry.Close();

            // With no matching employee the method returns before a ReportProxy exists, so there
            // is nothing to close or dispose.
            if (main.Rows.Count == 0)
                return;

            // From here on, the section and object names passed to Sections and ReportObjects must
            // match the layout of HQ.Reports.EmployeeDetail. Each hidden option suppresses both
            // the field and its label so that no empty caption is left behind.
            HQ.Reports.ReportProxy rpt = new Reports.ReportProxy("HQ.Reports.EmployeeDetail", main, inConnMgr, true, null, null);
            rpt.UseHeader = true;
            if (!options.ShowSSN)
            {
                rpt.Sections["Section3"].ReportObjects["FieldSSN"].ObjectFormat.EnableSuppress = true;
                rpt.Sections["Section3"].ReportObjects["LabelSSN"].ObjectFormat.EnableSuppress = true;
            }
            if (!options.ShowPIN)
            {
                rpt.Sections["Section3"].ReportObjects["FieldPIN"].ObjectFormat.EnableSuppress = true;
                rpt.Sections["Section3"].ReportObjects["LabelPIN"].ObjectFormat.EnableSuppress = true;
            }
            if (!options.ShowPOB)
            {
                rpt.Sections["Section3"].ReportObjects["FieldPOB"].ObjectFormat.EnableSuppress = true;
                rpt.Sections["Section3"].ReportObjects["LabelPOB"].ObjectFormat.EnableSuppress = true;
            }

            // Every child table below follows the same steps: select by FK_Employees, bind the
            // employee key as @FK_Employees, run, close, attach the table to its named subreport,
            // and then suppress that subreport's object if the option is off. The data is loaded
            // even when the subreport will be hidden.
            sql = "SELECT * FROM addresses WHERE FK_Employees=@FK_Employees";
            qry = new Query(inConnMgr, sql, "addresses", false);
            inEmployeeKey.AddWhereParms(qry, "@FK_Employees");
            DataTable addrs = qry.Run();
            qry.Close();
            // origAddrs refers to the same DataTable that was given to the subreport. The CSV
            // branch reads it again to join each employee's addresses into one field, and
            // origPhoneNums and origEmails serve the same purpose.
            DataTable origAddrs = addrs;
            rpt.OpenSubreport("Addresses", addrs);
            if (!options.ShowAddresses)
                rpt.Sections["Section3"].ReportObjects["SRAddrs"].ObjectFormat.EnableSuppress = true;

            sql = "SELECT * FROM phonenums WHERE FK_Employees=@FK_Employees";
            qry = new Query(inConnMgr, sql, "phonenums", false);
            inEmployeeKey.AddWhereParms(qry, "@FK_Employees");
            DataTable phoneNums = qry.Run();
            qry.Close();
            DataTable origPhoneNums = phoneNums;
            rpt.OpenSubreport("PhoneNumbersSub", phoneNums);
            if (!options.ShowPhoneNumbers)
                rpt.Sections["Section6"].ReportObjects["Subreport6"].ObjectFormat.EnableSuppress = true;

            sql = "SELECT * FROM emails WHERE FK_Employees=@FK_Employees";
            qry = new Query(inConnMgr, sql, "emails", false);
            inEmployeeKey.AddWhereParms(qry, "@FK_Employees");
            DataTable emails = qry.Run();
            qry.Close();
            DataTable origEmails = emails;
            rpt.OpenSubreport("EmailsSub", emails);
            if (!options.ShowEmailAddresses)
                rpt.Sections["Section7"].ReportObjects["Subreport7"].ObjectFormat.EnableSuppress = true;

            sql = "SELECT Date,Permission,authtypes.Descr FROM authorizations INNER JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index WHERE FK_Employees=@FK_Employees ORDER BY authtypes.Descr ASC";
            qry = new Query(inConnMgr, sql, "authorizations", false);
            inEmployeeKey.AddWhereParms(qry, "@FK_Employees");
            DataTable auths = qry.Run();
            qry.Close();
            rpt.OpenSubreport("EmpAuthsSub", auths);
            if (!options.ShowAuthorizations)
                rpt.Sections["Section8"].ReportObjects["Subreport8"].ObjectFormat.EnableSuppress = true;

            // When invalid licenses are not wanted, the filter is added to the SQL text before
            // ORDER BY, so those rows never reach the report. The skills query below handles
            // invalid skills in the same way.
            sql = "SELECT Exp,Num1,Num2,Valid,licensetypes.Descr,licensetypes.Num1Descr,licensetypes.Num2Descr FROM licenses INNER JOIN licensetypes ON licenses.FK_LicenseTypes=licensetypes.PK_Index WHERE FK_Employees=@FK_Employees";
            if (!options.ShowInvalidLicenses)
                sql += " AND Valid != 0";
            sql += " ORDER BY licensetypes.Descr ASC";
            qry = new Query(inConnMgr, sql, "licenses", false);
            inEmployeeKey.AddWhereParms(qry, "@FK_Employees");
            DataTable licenses = qry.Run();
            qry.Close();
            rpt.OpenSubreport("EmpLicensesSub", licenses);
            if (!options.ShowLicenses)
                rpt.Sections["Section9"].ReportObjects["Subreport9"].ObjectFormat.EnableSuppress = true;

            sql = "SELECT Exp,Valid,Comments,skilltypes.Descr FROM skills INNER JOIN skilltypes ON skills.FK_SkillTypes=skilltypes.PK_Index WHERE FK_Employees=@FK_Employees";
            if (!options.ShowInvalidSkills)
                sql += " AND Valid != 0";
            sql += " ORDER BY skilltypes.Descr ASC";
            qry = new Query(inConnMgr, sql, "skills", false);
            inEmployeeKey.AddWhereParms(qry, "@FK_Employees");
            DataTable skills = qry.Run();
            qry.Close();
            rpt.OpenSubreport("SkillsSub", skills);
            if (!options.ShowSkills)
                rpt.Sections["Section10"].ReportObjects["Subreport10"].ObjectFormat.EnableSuppress = true;

            // The serial number comes through a LEFT JOIN, so a checkout without a serial number
            // still appears with a null SerialNumber. Equipment uses an INNER JOIN, so a checkout
            // whose equipment row is missing is dropped.
            sql = "SELECT eq_checkout.Exp,eq_checkout.Quantity,eq_checkout.Date,equipment.Descr,serialnumbers.SerialNumber FROM eq_checkout INNER JOIN equipment ON eq_checkout.FK_Equipment=equipment.PK_Index LEFT JOIN serialnumbers ON serialnumbers.PK_Index=eq_checkout.FK_SerialNumbers WHERE FK_Employees=@FK_Employees ORDER BY equipment.Descr ASC";
            qry = new Query(inConnMgr, sql, "eq_checkout", false);
            inEmployeeKey.AddWhereParms(qry, "@FK_Employees");
            DataTable equip = qry.Run();
            qry.Close();
            rpt.OpenSubreport("Equipment", equip);
            if (!options.ShowEquipment)
                rpt.Sections["Section11"].ReportObjects["Subreport11"].ObjectFormat.EnableSuppress = true;

            // Both the type and the caliber are INNER JOINs, so a firearm lacking either lookup
            // row is left out of the subreport.
            sql = "SELECT firearms.Descr,firearms.SerialNum,firearmtypes.Descr AS Type,firearmcalibers.Descr AS Caliber FROM firearms INNER JOIN firearmtypes ON firearms.FK_FirearmTypes=firearmtypes.PK_Index INNER JOIN firearmcalibers ON firearms.FK_FirearmCalibers=firearmcalibers.PK_Index WHERE FK_Employees=@FK_Employees ORDER BY firearms.Descr ASC";
            qry = new Query(inConnMgr, sql, "firearms", false);
            inEmployeeKey.AddWhereParms(qry, "@FK_Employees");
            DataTable guns = qry.Run();
            qry.Close();
            rpt.OpenSubreport("FirearmsSub", guns);
            if (!options.ShowPersonalFirearms)
                rpt.Sections["Section12"].ReportObjects["Subreport12"].ObjectFormat.EnableSuppress = true;

            // Each fringe stores its value in one of several typed columns, chosen by FringeType.
            // An enumeration value is read through Value_Ref from empfringeenums, and the LEFT
            // JOIN keeps fringes that have no enum match.
            sql = "SELECT Descr, FringeGroup, empfringes.FK_EmpFringeTypes, FringeType, Value_String, Value_Bool, Value_Number, Value_DateTime,empfringeenums.Value AS Value_Enum FROM empfringes INNER JOIN empfringetypes ON empfringes.FK_EmpFringeTypes=empfringetypes.PK_Index LEFT JOIN empfringeenums ON empfringes.Value_Ref=empfringeenums.PK_Index WHERE FK_Employees=@FK_Employees";
            qry = new Query(inConnMgr, sql, "empfringes", false);
            inEmployeeKey.AddWhereParms(qry, "@FK_Employees");
            DataTable fringes = qry.Run();
            qry.Close();
            // The loop fills the added Value column with one display string per row, so the
            // subreport can bind a single column whatever the fringe type.
            fringes.Columns.Add("Value");
            foreach (DataRow row in fringes.Rows)
            {
                // The cast expects FringeType to come back as a boxed int. Unboxing to int fails
                // if the provider returns any other numeric type.
                switch ((EmpFringe.EFringeTypes)((int)row["FringeType"]))
                {
                    case EmpFringe.EFringeTypes.eBoolean:
                        // For every type, a null source column becomes an empty string. For
                        // non-null values, booleans, dates and numbers are turned into text using
                        // the current culture's formats.
                        row["Value"] = row.IsNull("Value_Bool") ? "" : Query.ExtractBool(row, "Value_Bool", false).ToString();
                        break;
                    case EmpFringe.EFringeTypes.eDate:
                        row["Value"] = row.IsNull("Value_DateTime") ? "" : ((DateTime)row["Value_DateTime"]).ToShortDateString();
                        break;
                    case EmpFringe.EFringeTypes.eDateTime:
                        // A date-and-time value is shown as the short date, two spaces, and then
                        // the short time.
                        row["Value"] = row.IsNull("Value_DateTime") ? "" : ((DateTime)row["Value_DateTime"]).ToShortDateString()
                            + "  " + ((DateTime)row["Value_DateTime"]).ToShortTimeString();
                        break;
                    case EmpFringe.EFringeTypes.eEnumeration:
                        row["Value"] = row.IsNull("Value_Enum") ? "" : row["Value_Enum"] as string;
                        break;
                    case EmpFringe.EFringeTypes.eNumber:
                        row["Value"] = row.IsNull("Value_Number") ? "" : ((decimal)row["Value_Number"]).ToString();
                        break;
                    case EmpFringe.EFringeTypes.eString:
                        row["Value"] = row.IsNull("Value_String") ? "" : row["Value_String"] as string;
                        break;
                    case EmpFringe.EFringeTypes.eURL:
                        row["Value"] = row.IsNull("Value_String") ? "" : row["Value_String"] as string;
                        break;
                    // Fringe groups carry no value, and any type not listed also gets an empty
                    // string, so every row has a non-null Value.
                    case EmpFringe.EFringeTypes.eFringeGroup:
                        row["Value"] = "";
                        break;
                    default:
                        row["Value"] = "";
                        break;
                }
            }
            rpt.OpenSubreport("FringeSub", fringes);
            // The fringe subreport sits in Section13 and is hidden by the same ShowHistory option
            // as the two history subreports that follow.
            if (!options.ShowHistory)
                rpt.Sections["Section13"].ReportObjects["Subreport2"].ObjectFormat.EnableSuppress = true;

            // History rows whose Event is one of the three listed codes are left out, and the rest
            // are shown oldest first.
            sql = "SELECT Descr,Comment,Date FROM history WHERE FK_Employees=@FK_Employees AND Event NOT IN (1003, 1050, 1051) ORDER BY Date ASC";
            qry = new Query(inConnMgr, sql, "history", false);
            inEmployeeKey.AddWhereParms(qry, "@FK_Employees");
            DataTable history = qry.Run();
            qry.Close();
            rpt.OpenSubreport("HistorySub", history);
            if (!options.ShowHistory)
                rpt.Sections["Section13"].ReportObjects["Subreport13"].ObjectFormat.EnableSuppress = true;

            sql = "SELECT Employer,Title,StartDate,EndDate FROM app_jobhistory WHERE FK_Employees=@FK_Employees ORDER BY StartDate ASC";
            qry = new Query(inConnMgr, sql, "app_jobhistory", false);
            inEmployeeKey.AddWhereParms(qry, "@FK_Employees");
            DataTable jobHistory = qry.Run();
            qry.Close();
            rpt.OpenSubreport("JobHistorySub", jobHistory);
            if (!options.ShowHistory)
                rpt.Sections["Section13"].ReportObjects["Subreport3"].ObjectFormat.EnableSuppress = true;

            // Once all subreports are attached, exactly one output is produced: on-screen display,
            // a PDF file, or CSV text. Both later branches need inSaveToPath to be non-null.
            if (inSaveToPath == null)
                rpt.DisplayReport(EmployeeLocalization.s_RptEmpDetail);
            else if (output == null)
            {
                // The file is named "Last, First Middle.pdf" inside the chosen folder, taken from
                // the first main row. With LastName Smith, FirstName Ann and MiddleName Lee, the
                // name is "Smith, Ann Lee.pdf". A null middle name formats as empty, which leaves
                // a trailing space before ".pdf".
                string filePath = string.Format("{0}\\{1}, {2} {3}.pdf",
                    [inSaveToPath.FullName, main.Rows[0]["LastName"], main.Rows[0]["FirstName"], main.Rows[0]["MiddleName"]]);
                // Any exception from the export is caught and dropped, so a failed file shows no
                // message and the method still closes the report.
                try
                {
                    rpt.ExportToDisk(Reports.ReportProxy.EFormat.ePDF, filePath);
                }
                catch
                {
                }
            }
            else
            {
                // The header columns must stay in the same order, and under the same ShowSSN,
                // ShowPOB and ShowPIN conditions, as the value fields written for each row below.
                // Otherwise the columns shift. Only the final column passes true.
                if (inFirstRow)
                {
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailEmpID, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailFName, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailMName, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailLName, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailSuffix, false);
                    if (options.ShowSSN)
                        Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailSSN, false);
                    if (options.ShowPOB)
                        Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailPOB, false);
                    if (options.ShowPIN)
                        Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailPIN, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailAddr, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailPhone, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailEmail, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailRace, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailGender, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailDiv, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailAppDate, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailHireDate, false);
                    Utilities.WriteCSVField(output, EmployeeLocalization.s_DetailTermDate, true);
                }
                StringBuilder concat = new StringBuilder();
                // Each main row produces one CSV record. Its addresses, phone numbers and emails
                // are each folded into a single field by matching FK_Employees against the row's
                // PK_Index. The StringBuilder is cleared and first is reset before each field so
                // that no separator leads the text.
                foreach (DataRow row in main.Rows)
                {
                    long key = (long)row["PK_Index"];
                    string address = "";
                    string phone = "";
                    string email = "";
                    bool first = true;

                    // Address
                    concat.Clear();
                    foreach (DataRow addrRow in origAddrs.Rows)
                    {
                        if (key == (long)addrRow["FK_Employees"])
                        {
                            // Addresses are separated by "; " and their parts by ", ". For
                            // example, two addresses become "Home, 1 Main St, Springfield, IL,
                            // 62701; Work, …".
                            concat.AppendFormat("{0}{1}, {2}, {3}, {4}, {5}", [first ? "" : "; ", addrRow["Descr"], addrRow["Address"], addrRow["City"], addrRow["State"], addrRow["Zip"]]);
                            first = false;
                        }
                    }
                    address = concat.ToString();

                    // Phone Numbers
                    first = true;
                    concat.Clear();
                    foreach (DataRow numRow in origPhoneNums.Rows)
                    {
                        if (key == (long)numRow["FK_Employees"])
                        {
                            // Phone numbers are joined with ", ", each as its description, a
                            // space, and the number formatted by PhoneNumFilter. The cast to
                            // string fails if Number is null.
                            concat.AppendFormat("{0}{1} {2}", first ? "" : ", ", numRow["Descr"], PhoneNumFilter.Format((string)(numRow["Number"]), null, false));
                            first = false;
                        }
                    }
                    phone = concat.ToString();

                    // Emails
                    first = true;
                    concat.Clear();
                    foreach (DataRow mailRow in origEmails.Rows)
                    {
                        if (key == (long)mailRow["FK_Employees"])
                        {
                            concat.AppendFormat("{0}{1} {2}", first ? "" : ", ", mailRow["Descr"], mailRow["Address"]);
                            first = false;
                        }
                    }
                    email = concat.ToString();

                    // The fields are written in the header's order. The "as string" casts turn a
                    // null database value into null, and the three date columns become an empty
                    // string when null or a short date otherwise.
                    Utilities.WriteCSVField(output, row["EmployeeID"] as string, false);
                    Utilities.WriteCSVField(output, row["FirstName"] as string, false);
                    Utilities.WriteCSVField(output, row["MiddleName"] as string, false);
                    Utilities.WriteCSVField(output, row["LastName"] as string, false);
                    Utilities.WriteCSVField(output, row["Suffix"] as string, false);
                    if (options.ShowSSN)
                        Utilities.WriteCSVField(output, row["SSN"] as string, false);
                    if (options.ShowPOB)
                        Utilities.WriteCSVField(output, row["POB"] as string, false);
                    if (options.ShowPIN)
                        Utilities.WriteCSVField(output, row["PIN"] as string, false);
                    Utilities.WriteCSVField(output, address, false);
                    Utilities.WriteCSVField(output, phone, false);
                    Utilities.WriteCSVField(output, email, false);
                    Utilities.WriteCSVField(output, row["Race"] as string, false);
                    Utilities.WriteCSVField(output, row["Gender"] as string, false);
                    Utilities.WriteCSVField(output, row["Division"] as string, false);
                    Utilities.WriteCSVField(output, row.IsNull("AppDate") ? "" : ((DateTime)row["AppDate"]).ToShortDateString(), false);
                    Utilities.WriteCSVField(output, row.IsNull("HireDate") ? "" : ((DateTime)row["HireDate"]).ToShortDateString(), false);
                    Utilities.WriteCSVField(output, row.IsNull("TermDate") ? "" : ((DateTime)row["TermDate"]).ToShortDateString(), true);
                }
            }
            // The report is closed and disposed on every path that created it, whichever output
            // was chosen.
            rpt.Close();
            rpt.Dispose();
        }
        /// <summary>
        /// Builds a table with one row per day, from a chosen start date to an end date, both
        /// included. Each row holds the day's hires, terminations and headcount for the chosen
        /// divisions. The result is shown in the EmpStats report.
        /// </summary>
        public static void EmploymentTrendsReport(ConnMgr inConnMgr)
        {
            // Prompt for start and end dates
            DateTime endDate = DateTime.Today.AddDays(-1);
            DateTime startDate = endDate.AddYears(-1);
            GetTwoDates gtd = new GetTwoDates(EmployeeLocalization.s_RptBeginEnd, EmployeeLocalization.s_StartDate, startDate, EmployeeLocalization.s_EndDate, endDate, null);
            if (gtd.ShowDialog() == DialogResult.Cancel)
                return;
            SelectDivision division = new SelectDivision(inConnMgr, PrimaryKey.EOwner.eUser, null, false);
            if (division.ShowDialog() == DialogResult.Cancel)
                return;
            ArrayList divSelections = division.SelectedDivisions;
            // Build query
            string condition = " (";
            bool first = true;
            int divParm = 0;
            // Builds an OR list with one numbered parameter per selected division. With two
            // divisions the result is " (FK_Divisions=@Div0 OR FK_Divisions=@Div1)". The numbering
            // order must match the binding loops inside the day loop.
            foreach (PrimaryKey key in divSelections)
            {
                if (!first)
                    condition += " OR ";
                else
                    first = false;
                condition += "FK_Divisions=@Div" + divParm++;
            }
            condition += ")";
            startDate = gtd.Date1;
            endDate = gtd.Date2;
            DateTime curDate = startDate;
            DataTable emptrends = new DataTable("EmpStats");
            emptrends.Columns.Add("Date", Type.GetType("System.DateTime"));
            emptrends.Columns.Add("Hires", Type.GetType("System.Int32"));
            emptrends.Columns.Add("Terminations", Type.GetType("System.Int32"));
            emptrends.Columns.Add("Employees", Type.GetType("System.Int32"));
            // The three queries are built once and reused each day. Each query has its own copy of
            // the division condition, so all three need the @Div parameters bound.
            string hireSQL = "SELECT COUNT(*) FROM employees WHERE HireDate=@CurDate AND Classification=@Classification AND " + condition;
            Query hireQuery = new Query(inConnMgr, hireSQL, "employees", false);
            string termSQL = "SELECT COUNT(*) FROM employees WHERE TermDate=@CurDate AND Classification=@Classification AND " + condition;
            Query termQuery = new Query(inConnMgr, termSQL, "employees", false);
            // An employee counts on a day when hired on or before it and either still employed
            // (TermDate on or after the day, or null) or with Status below @Status.
            string empSQL = "SELECT COUNT(*) FROM employees WHERE Classification=@Classification AND ((HireDate<=@CurDate AND (TermDate>=@CurDate OR TermDate IS NULL)) " +
                "  OR (HireDate<=@CurDate AND Status < @Status)) AND " + condition;
            Query empQuery = new Query(inConnMgr, empSQL, "employees", false);
            int minEmps = 9999999;
            int maxEmps = 0;
            // The loop moves one day at a time, and both ends are included. A range from the 1st
            // to the 3rd of a month gives three rows.
            while (curDate <= endDate)
            {
                int hires = 0;
                int terms = 0;
                int emps = 0;
                // Reset clears the previous day's parameters, so the division keys, classification
                // and date must be bound again on each pass, in the same numbering as the SQL
                // text.
                hireQuery.Reset(hireSQL);
                termQuery.Reset(termSQL);
                empQuery.Reset(empSQL);
                int divParm1 = 0;
                foreach (PrimaryKey key in divSelections)
                    hireQuery.AddInputParameter("@Div" + divParm1++, key);
                divParm1 = 0;
                foreach (PrimaryKey key in divSelections)
                    termQuery.AddInputParameter("@Div" + divParm1++, key);
                divParm1 = 0;
                foreach (PrimaryKey key in divSelections)
                    empQuery.AddInputParameter("@Div" + divParm1++, key);
                // Classification is bound to the literal 200 on all three queries, and the
                // headcount query also binds Status to 300.
                hireQuery.AddInputParameter("@Classification", 200);
                hireQuery.AddInputParameter("@CurDate", curDate);
                // COUNT(*) comes back as a boxed 64-bit integer. Unboxing needs that exact type,
                // so it is unboxed to long first and then narrowed to int.
                hires = (int)(long)hireQuery.Run().Rows[0][0];
                termQuery.AddInputParameter("@Classification", 200);
                termQuery.AddInputParameter("@CurDate", curDate);
                terms = (int)(long)termQuery.Run().Rows[0][0];
                empQuery.AddInputParameter("@Classification", 200);
                empQuery.AddInputParameter("@CurDate", curDate);
                empQuery.AddInputParameter("@Status", 300);
                emps = (int)(long)empQuery.Run().Rows[0][0];
                // LoadDataRow with true accepts the row at once. The AcceptChanges call after the
                // loop then finds no pending changes in the table.
                emptrends.LoadDataRow([curDate, hires, terms, emps], true);
                if (minEmps > emps)
                    minEmps = emps;
                if (maxEmps < emps)
                    maxEmps = emps;
                curDate = curDate.AddDays(1);
            }
            hireQuery.Close();
            termQuery.Close();
            empQuery.Close();
            emptrends.AcceptChanges();
            // The three queries are closed only after the last day has run, because each one is
            // reused across every pass of the loop.
            HQ.Reports.ReportProxy rpt = new Reports.ReportProxy("HQ.Reports.EmpStats", emptrends, inConnMgr, true, null, null);
            rpt.DisplayReport(EmployeeLocalization.s_RptEmpTrends);
        }
        /// <summary>
        /// Shows the licenses for the selected license types, using the filters from the
        /// RptLicenses dialog. It can instead list current people who hold none of those types.
        /// Closing the dialog with Cancel, or selecting no types, ends the method without a report.
        /// </summary>
        public static void PrintLicenseReport(ConnMgr inConnMgr)
        {
            RptLicenses dlg = new RptLicenses(inConnMgr);
            if (dlg.ShowDialog() == DialogResult.Cancel)
                return;
            ArrayList keys = dlg.SelectedLicenses;
            if (keys == null || keys.Count == 0)
                return; // Nothing to do
            // Builds the shared WHERE text. With ValidLicensesOnly set and two types whose Index
            // is 5 and 7, it reads " WHERE  licenses.Valid!=0 AND (licenses.FK_LicenseTypes=5 OR
            // licenses.FK_LicenseTypes=7)". The type indexes are written straight into the SQL
            // text rather than bound as parameters.
            string condition = " WHERE ";
            if (dlg.ValidLicensesOnly)
                condition += " licenses.Valid!=0 AND";
            bool useExp = false;
            bool useToday = false;
            bool first = true;
            condition += " (";
            foreach (PrimaryKey key in keys)
            {
                if (first)
                    first = !first;
                else
                    condition += " OR ";
                condition += "licenses.FK_LicenseTypes=" + key.Index;
            }
            condition += ")";
            // The missing-license mode runs before the expiry limits are added. It selects people
            // with classification 200 and status 200 who have no licenses row matching the
            // condition. It returns constant or null license columns so the same Licenses report
            // layout can show them.
            if (dlg.MissingLicenseReport)
            {
                string missingSQL = "SELECT employees.LastName,employees.FirstName,employees.EmployeeID,1 as Valid,'' as Descr,null as EXP, null as Num1, null as Num2 FROM employees WHERE PK_Index NOT IN (SELECT FK_Employees FROM licenses" + condition + ") AND employees.Status=@Status AND employees.Classification=@Classification ORDER BY LastName";
                Query missingQual = new Query(inConnMgr, missingSQL, "licenses", false);
                missingQual.AddInputParameter("@Classification", 200);
                missingQual.AddInputParameter("@Status", 200);
                DataTable missingInfo = missingQual.Run();
                missingQual.Close();
                HQ.Reports.ReportProxy rpt1 = new Reports.ReportProxy("HQ.Reports.Licenses", missingInfo, inConnMgr, true, null, null);
                rpt1.DisplayReport("License Report");
                return;
            }
            // Limit choices use @Today and @Exp, where @Exp is 90 days from today. Choice 0 keeps
            // licenses expiring within that window. Choice 1 keeps those expiring after it or
            // already expired. Choice 2 keeps expired licenses, and choice 3 keeps unexpired ones.
            // Any other value adds no limit.
            if (dlg.LimitLicenses)
                switch (dlg.LimitLicensesTo)
                {
                    case 0:
                        condition += " AND (Exp<=@Exp AND Exp>=@Today)";
                        useExp = true;
                        useToday = true;
                        break;
                    case 1:
                        condition += " AND (Exp>=@Exp OR Exp<@Today)";
                        useExp = true;
                        useToday = true;
                        break;
                    case 2:
                        condition += " AND (Exp<@Today)";
                        useToday = true;
                        break;
                    case 3:
                        condition += " AND (Exp>=@Today)";
                        useToday = true;
                        break;
                }
            string sql = "SELECT licensetypes.Descr, licensetypes.SupercededBy, licensetypes.PK_Index AS LicTypeKey,licenses.Exp, licenses.Num1, licenses.Num2, licenses.Valid,employees.LastName, employees.FirstName, employees.EmployeeID, employees.PK_Index AS EmpKey,employees.HireDate, employees.FK_Divisions,divisions.Name AS DivName, divisions.Prefix AS DivPrefix FROM licenses INNER JOIN employees ON licenses.FK_Employees=employees.PK_Index INNER JOIN licensetypes ON licenses.FK_LicenseTypes=licensetypes.PK_Index LEFT JOIN divisions ON employees.FK_Divisions=divisions.PK_Index";
            condition += " AND employees.Status=@Status AND employees.Classification=@Classification";
            sql += condition;
            // Ordering by license type, then by name and then by employee key places all rows for
            // one employee and one type next to each other. The extended verification below
            // depends on that grouping.
            sql += " ORDER BY LicTypeKey, LastName, FirstName, EmpKey";
            Query qual = new Query(inConnMgr,sql, "licenses", false);
            qual.AddInputParameter("@Classification", 200);
            qual.AddInputParameter("@Status", 200);
            // Each parameter is bound only when the chosen limit put it in the SQL text.
            if (useToday)
                qual.AddInputParameter("@Today", DateTime.Today);
            if (useExp)
                qual.AddInputParameter("@Exp", DateTime.Today.AddDays(90));
            DataTable initialInfo = qual.Run();
            qual.Close();
            DataTable licenseInfo = initialInfo;
            // Extended verification keeps only employee and type pairs that lack a current valid
            // license. The current license may be of the same type or of the type named in
            // SupercededBy, and it must have Exp on or after today and Valid true. Clone copies
            // the columns but no rows.
            if (dlg.ExtendedVerification)
            {
                licenseInfo = initialInfo.Clone();
                string replacementSQL = "SELECT PK_Index FROM licenses WHERE FK_Employees=@FK_Employees AND FK_LicenseTypes=@FK_LicenseTypes" +
                    "   AND Exp>=@Exp AND Valid=@Valid";
                Query replacementQry = new Query(inConnMgr, replacementSQL, "licenses", false);
                PrimaryKey prevEmpKey = null;
                PrimaryKey prevLicTypeKey = null;
                foreach (DataRow row in initialInfo.Rows)
                {
                    bool possibleInvalid = true;
                    PrimaryKey empKey = new PrimaryKey(row["EmpKey"], PrimaryKey.EOwner.eUnknown);
                    PrimaryKey licTypeKey = new PrimaryKey(row["LicTypeKey"], PrimaryKey.EOwner.eUnknown);
                    // Only the first row of each run with the same employee and license type is
                    // checked and possibly kept. The later rows in that run are skipped, relying
                    // on the ORDER BY above.
                    if (!(empKey == prevEmpKey) || !(licTypeKey == prevLicTypeKey))
                    {
                        prevEmpKey = empKey;
                        prevLicTypeKey = licTypeKey;
                        // The superseding type is checked first. When it has a valid, unexpired
                        // license, the second query for the license's own type is skipped.
                        if (possibleInvalid && !row.IsNull("SupercededBy"))
                        {
                            replacementQry.Reset(replacementSQL);
                            replacementQry.AddInputParameter("@FK_Employees", empKey);
                            replacementQry.AddInputParameter("@FK_LicenseTypes", row["SupercededBy"]);
                            replacementQry.AddInputParameter("@Exp", DateTime.Today);
                            replacementQry.AddInputParameter("@Valid", true);
                            if (replacementQry.Run().Rows.Count > 0)
                                possibleInvalid = false;
                        }
                        if (possibleInvalid)
                        {
                            replacementQry.Reset(replacementSQL);
                            replacementQry.AddInputParameter("@FK_Employees", empKey);
                            replacementQry.AddInputParameter("@FK_LicenseTypes", licTypeKey);
                            replacementQry.AddInputParameter("@Exp", DateTime.Today);
                            replacementQry.AddInputParameter("@Valid", true);
                            if (replacementQry.Run().Rows.Count > 0)
                                possibleInvalid = false;
                        }
                        // ImportRow copies the row into licenseInfo, which is the clone that goes
                        // to the report. Rows that were not imported never appear.
                        if (possibleInvalid)
                            licenseInfo.ImportRow(row);
                    }
                }
                replacementQry.Close();
            }
            HQ.Reports.ReportProxy rpt = new Reports.ReportProxy("HQ.Reports.Licenses", licenseInfo, inConnMgr, true, null, null);
            rpt.DisplayReport(EmployeeLocalization.s_RptLicense);
        }

        /// <summary>
        /// Per division: current employees, of them on leave, contractors and applicants in
        /// process (everyone not inactive).
        /// </summary>
        public static void ShowCurrentEmployeeStats(ConnMgr inConnMgr)
        {
            // Comparisons evaluate to 1 or 0 here, so each SUM counts the rows matching its test
            // within a division. People with no division fall into one group with a null name.
            // Only rows with Status below @Inactive are counted.
            string sql = "SELECT divisions.Name AS Division," +
                " SUM(Classification=@Employee) AS Employees," +
                " SUM(Classification=@Employee AND Status=@OnLeave) AS OnLeave," +
                " SUM(Classification=@Contractor) AS Contractors," +
                " SUM(Classification=@Applicant) AS Applicants" +
                " FROM employees LEFT JOIN divisions ON employees.FK_Divisions=divisions.PK_Index" +
                " WHERE Status<@Inactive GROUP BY divisions.Name ORDER BY divisions.Name";
            Query query = new Query(inConnMgr, sql, "employees", false);
            query.AddInputParameter("@Employee", (int)EClassification.eEmployee);
            query.AddInputParameter("@Contractor", (int)EClassification.eContractor);
            query.AddInputParameter("@Applicant", (int)EClassification.eApplicant);
            query.AddInputParameter("@OnLeave", (int)EStatus.eOnLeave);
            query.AddInputParameter("@Inactive", (int)EStatus.eInactive);
            DataTable table = query.Run();
            query.Close();

            PKListDialog dlg = new PKListDialog("Current Employee Statistics", "People not inactive, by division.", false);
            // columns holds the data column names and the literal array below holds the visible
            // headers, which differ only at "On Leave". The two must stay in the same order.
            // Convert.ToString turns a null from DBNull into an empty string.
            string[] columns = { "Division", "Employees", "OnLeave", "Contractors", "Applicants" };
            foreach (string column in new[] { "Division", "Employees", "On Leave", "Contractors", "Applicants" })
                dlg.AddColumn(column, column == "Division" ? 200 : 80);
            foreach (DataRow row in table.Rows)
                dlg.AddRow(new PKListItem(Array.ConvertAll(columns, c => Convert.ToString(row[c]))));
            dlg.ShowDialog();
        }

        /// <summary>
        /// Current employees counted by the ZIP code (first five digits) of their addresses.
        /// </summary>
        public static void ShowCountsByZipcode(ConnMgr inConnMgr)
        {
            // Grouping on the first five characters of Zip puts "62701" and "62701-1234" together.
            // COUNT DISTINCT counts an employee with two addresses in one ZIP only once. An
            // employee with addresses in two ZIPs appears in both.
            string sql = "SELECT LEFT(addresses.Zip,5) AS Zip, COUNT(DISTINCT employees.PK_Index) AS Employees" +
                " FROM employees INNER JOIN addresses ON addresses.FK_Employees=employees.PK_Index" +
                " WHERE Classification=@Classification AND Status<@Inactive" +
                " GROUP BY LEFT(addresses.Zip,5) ORDER BY Employees DESC, Zip";
            Query query = new Query(inConnMgr, sql, "employees", false);
            query.AddInputParameter("@Classification", (int)EClassification.eEmployee);
            query.AddInputParameter("@Inactive", (int)EStatus.eInactive);
            DataTable table = query.Run();
            query.Close();

            PKListDialog dlg = new PKListDialog("Employees by ZIP Code", "Current employees by the ZIP code of their addresses.", false);
            dlg.AddColumn("ZIP", 80);
            dlg.AddColumn("Employees", 80);
            foreach (DataRow row in table.Rows)
                dlg.AddRow(new PKListItem(new string[] { row["Zip"] as string, Convert.ToString(row["Employees"]) }));
            dlg.ShowDialog();
        }

        /// <summary>
        /// The share of current employees who live in a HUBZone (an address the HUBZone check of
        /// the event server marked), against the 35 % the program asks for. Addresses not yet
        /// checked are counted apart.
        /// </summary>
        public static void ShowHUBZoneStats(ConnMgr inConnMgr)
        {
            // Each EXISTS is 1 or 0 for each employee, so InZone counts employees with at least
            // one marked address and Unchecked counts those with at least one null HUBZone. One
            // person can be counted in both.
            string sql = "SELECT COUNT(*) AS Total," +
                " SUM(EXISTS(SELECT * FROM addresses WHERE addresses.FK_Employees=employees.PK_Index AND addresses.HUBZone<>0)) AS InZone," +
                " SUM(EXISTS(SELECT * FROM addresses WHERE addresses.FK_Employees=employees.PK_Index AND addresses.HUBZone IS NULL)) AS Unchecked" +
                " FROM employees WHERE Classification=@Classification AND Status<@Inactive";
            Query query = new Query(inConnMgr, sql, "employees", false);
            query.AddInputParameter("@Classification", (int)EClassification.eEmployee);
            query.AddInputParameter("@Inactive", (int)EStatus.eInactive);
            DataRow row = query.Run().Rows[0];
            query.Close();

            long total = Convert.ToInt64(row["Total"]);
            // With no matching employees, SUM returns null while COUNT(*) returns 0. This is why
            // only the two sums are tested for null.
            long inZone = row.IsNull("InZone") ? 0 : Convert.ToInt64(row["InZone"]);
            long notChecked = row.IsNull("Unchecked") ? 0 : Convert.ToInt64(row["Unchecked"]);
            // The zero check avoids dividing by zero. With 40 employees and 15 in a zone, the
            // share is 37.5 %.
            double pct = total == 0 ? 0 : 100.0 * inZone / total;
            MessageBox.Show(string.Format("Current employees: {0}\nLiving in a HUBZone: {1} ({2:F1} %)\nWith addresses not yet checked: {3}\n\nThe HUBZone program asks for at least 35 %.",
                total, inZone, pct, notChecked), "HUBZone Statistics");
        }

        /// <summary>
        /// Lists current employees and applicants whose SSN is missing, not a possible number (nine
        /// digits; area not 000, 666 or 9xx; group not 00; serial not 0000) or shared with another
        /// person.
        /// </summary>
        public static void VerifySSNs(ConnMgr inConnMgr)
        {
            string sql = "SELECT PK_Index, LastName, FirstName, EmployeeID, SSN FROM employees" +
                " WHERE (Classification=@Employee OR Classification=@Applicant) AND Status<@Inactive ORDER BY LastName, FirstName";
            Query query = new Query(inConnMgr, sql, "employees", false);
            query.AddInputParameter("@Employee", (int)EClassification.eEmployee);
            query.AddInputParameter("@Applicant", (int)EClassification.eApplicant);
            query.AddInputParameter("@Inactive", (int)EStatus.eInactive);
            DataTable table = query.Run();
            query.Close();

            // The first pass counts each stripped, non-empty SSN, so duplicates can be found in
            // the second pass. Empty SSNs are never added as keys.
            var counts = new System.Collections.Generic.Dictionary<string, int>();
            foreach (DataRow row in table.Rows)
            {
                string ssn = SSNFilter.Strip(row["SSN"] as string ?? "");
                if (ssn.Length > 0)
                    counts[ssn] = counts.TryGetValue(ssn, out int n) ? n + 1 : 1;
            }

            PKListDialog dlg = new PKListDialog("Verify SSNs", "Current employees and applicants whose SSN needs attention.", false);
            dlg.AddColumn("Name", 200);
            dlg.AddColumn("Employee ID", 90);
            dlg.AddColumn("SSN", 90);
            dlg.AddColumn("Problem", 150);
            foreach (DataRow row in table.Rows)
            {
                string ssn = SSNFilter.Strip(row["SSN"] as string ?? "");
                // The sharing check runs only when SSNProblem returns null, which needs a
                // nine-digit value. Because of that, the dictionary lookup never sees the empty
                // string, which was never counted. A malformed SSN reports its form problem rather
                // than sharing.
                string problem = SSNProblem(ssn);
                if (problem == null && counts[ssn] > 1)
                    problem = "Shared with another person";
                // Only people with a problem are added. The DataRow goes with the display strings
                // in the same AddRow call.
                if (problem != null)
                    dlg.AddRow(row, new string[] { row["LastName"] + ", " + row["FirstName"], row["EmployeeID"] as string, ssn, problem });
            }
            dlg.ShowDialog();
        }

        /// <summary>
        /// Why the (stripped) SSN cannot be a real one, or null when it can.
        /// </summary>
        public static string SSNProblem(string inSSN)
        {
            if (inSSN.Length == 0)
                return "Missing";
            // Length is checked first. long.TryParse then rejects any nine characters that do not
            // parse as a number.
            if (inSSN.Length != 9 || !long.TryParse(inSSN, out _))
                return "Not nine digits";
            // The number is split as area (3 digits), group (2) and serial (4). For example,
            // "123456789" has area 123, group 45 and serial 6789, and passes every check.
            string area = inSSN.Substring(0, 3);
            // A leading '9' covers every area from 900 to 999 with one test.
            if (area == "000" || area == "666" || area[0] == '9')
                return "Invalid area number";
            if (inSSN.Substring(3, 2) == "00")
                return "Invalid group number";
            if (inSSN.Substring(5, 4) == "0000")
                return "Invalid serial number";
            return null;
        }
    }
}
