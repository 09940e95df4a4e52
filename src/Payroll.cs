/*
 * Declares the payroll enumerations and display-text helpers, and exports quarterly employee hours
 * and wages to a CSV file. PrepareTWCSubmission asks the user for an output file and picks a
 * quarter number from today's month. It then passes its writer to PrepareTWCSubmission_File, which
 * asks for an input CSV and keeps only rows for that quarter. For each kept row, that method sums
 * the hour and wage columns, finds the employee through GetEmployeeData and RetrieveEmployeeData,
 * and writes one line. The caller owns the writer and closes it after the file step returns.
 */
using System;
using System.IO;

namespace HQ;

public class Payroll
{
    public enum EAcctEntryType
    {
        ePayroll = 0,
        eOvertime = 1,
        ePayrollCorrection = 2,
        eOvertimeCorrection = 3,
        eShiftDiff = 4,
        eBenefit_OnCheck = 5,
        eBenefit_Indirect = 6,
        eBenefit_Failure = 7,
        eBenefit_Overtime = 8,
        eHoliday = 10,
        eSickLeave = 11,
        eVacation = 12,
        ePTO = 13,
        eDeduction = 20
    }
    public enum EMasterLockStatus
    {
        eOpen = 0,
        eSchReady = 1,
        eProcessed = 4
    }
    public enum EPRBatchDepType
    {
        eSupervisor = -1,
        eSubordinate = 0,
        eCoupledPeer = 1
    }
    public enum EPRBatchStatus
    {
        eOpen = 0,
        eReady = 1,
        eStarted = 2,
        eComplete = 3
    }
    public enum EPayrollEvents
    {
        eNone = 0,
        eReady = 1,
        eNotReady = 2,
        eBatchReady = 10,
        eBatchNotReady = 11,
        eProcess = 20
    }
    public enum EPayrollStatus
    {
        eOpen = 0,
        eReady = 1,
        eStarted = 2,
        eComplete = 3,
        eCancelled = 4
    }
    public static string EventMessage(EPayrollEvents inEvent)
    {
        switch (inEvent)
        {
            case EPayrollEvents.eNone: return "None";
            case EPayrollEvents.eNotReady: return "Payroll Not Ready";
            case EPayrollEvents.eReady: return "Payroll Ready";
            case EPayrollEvents.eBatchNotReady: return "Payroll Batch Not Ready";
            case EPayrollEvents.eBatchReady: return "Payroll Batch Ready";
            case EPayrollEvents.eProcess: return "Process Payroll";
            default: return "<Unknown>";
        }
    }
    /// <summary>
    /// Integers with no named member, such as 9, reach the default branch and return "&lt;Unknown
    /// Type&gt;".
    /// </summary>
    public static string TypeName(EAcctEntryType inType)
    {
        switch (inType)
        {
            case EAcctEntryType.ePayroll: return "Payroll";
            case EAcctEntryType.eOvertime: return "Overtime";
            case EAcctEntryType.ePayrollCorrection: return "Correction";
            case EAcctEntryType.eOvertimeCorrection: return "OT Correction";
            case EAcctEntryType.eShiftDiff: return "Shift Diff";
            case EAcctEntryType.eBenefit_OnCheck: return "Benefit (on check)";
            case EAcctEntryType.eBenefit_Indirect: return "Benefit";
            case EAcctEntryType.eBenefit_Failure: return "Benefit (not paid)";
            case EAcctEntryType.eBenefit_Overtime: return "Bonus";
            case EAcctEntryType.eHoliday: return "Holiday";
            case EAcctEntryType.eSickLeave: return "Sick Leave";
            case EAcctEntryType.eVacation: return "Vacation";
            case EAcctEntryType.ePTO: return "PTO";
            case EAcctEntryType.eDeduction: return "Deduction";
            default: return "<Unknown Type>";
        }
    }
    /// <summary>
    /// Values 2 and 3 have no member here, so they fall out of the switch and return "Unknown".
    /// </summary>
    public static string Status(EMasterLockStatus inStatus)
    {
        switch (inStatus)
        {
            case EMasterLockStatus.eOpen: return "Open";
            case EMasterLockStatus.eSchReady: return "Ready";
            case EMasterLockStatus.eProcessed: return "Processed";
        }
        return "Unknown";
    }
    public static string Status(EPayrollStatus inStatus)
    {
        switch (inStatus)
        {
            case EPayrollStatus.eOpen: return "Open";
            case EPayrollStatus.eReady: return "Ready";
            case EPayrollStatus.eStarted: return "Started";
            case EPayrollStatus.eComplete: return "Complete";
            case EPayrollStatus.eCancelled: return "Cancelled";
        }
        return "Unknown";
    }

    /// <summary>
    /// Runs a parameterized lookup and closes the query before the table is read. It returns null
    /// unless exactly one row matches, so both no match and duplicate matches count as not found.
    /// </summary>
    private static System.Data.DataRow RetrieveEmployeeData(ConnMgr inConnMgr, string inID)
    {
        const string sql = "SELECT SSN, FirstName, LastName FROM employees WHERE EmployeeID=@EmployeeID";
        Query theQuery = new(inConnMgr, sql, "employees", false);
        theQuery.AddInputParameter("@EmployeeID", inID);
        System.Data.DataTable theTable = theQuery.Run();
        theQuery.Close();
        if (theTable.Rows.Count != 1)
            return null;

        return theTable.Rows[0];
    }
    /// <summary>
    /// Looks up a nine-character ID exactly as given. A six-character ID is tried under each prefix
    /// in turn, and the search stops at the first match. Any other length returns null without
    /// querying, and inID must not be null because its Length is read first.
    /// </summary>
    private static System.Data.DataRow GetEmployeeData(ConnMgr inConnMgr, string inID)
    {
        if (inID.Length == 9)
        {
            return RetrieveEmployeeData(inConnMgr, inID);
        }
        if (inID.Length == 6)
        {
            // The prefixes are tried in a fixed order, so if the same digits exist under two
            // prefixes, the earlier prefix wins; for example, "123456" is tried as "DAL123456"
            // first.
            string id = "DAL" + inID;
            System.Data.DataRow row = RetrieveEmployeeData(inConnMgr, id);
            if (row == null)
            {
                id = "ELP" + inID;
                row = RetrieveEmployeeData(inConnMgr, id);
            }
            if (row == null)
            {
                id = "VALMEMEX" + inID;
                row = RetrieveEmployeeData(inConnMgr, id);
            }
            if (row == null)
            {
                id = "FTW" + inID;
                row = RetrieveEmployeeData(inConnMgr, id);
            }
            return row;
        }
        return null;
    }
    public static void PrepareTWCSubmission(ConnMgr inConnMgr)
    {
        System.Windows.Forms.SaveFileDialog fd = new();
        fd.Title = "Select the location to save the TWC data:";
        fd.AddExtension = true;
        fd.CheckFileExists = false;
        fd.CheckPathExists = true;
        fd.DefaultExt = ".csv";
        fd.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
        // Cancelling here returns before any output stream is opened.
        if (fd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            return;

        StreamWriter writer = new(fd.OpenFile());
        int quarter = 0;
        // Maps each month to the quarter before it, so a run in May exports quarter 1 and a run in
        // February exports quarter 4. Only the quarter number is passed on, with no year.
        switch (DateTime.Today.Month)
        {
            case 1:
            case 2:
            case 3:
                quarter = 4;
                break;
            case 4:
            case 5:
            case 6:
                quarter = 1;
                break;
            case 7:
            case 8:
            case 9:
                quarter = 2;
                break;
            case 10:
            case 11:
            case 12:
                quarter = 3;
                break;
        }
        // Closing the writer afterwards also closes the stream from the dialog and flushes the
        // buffered lines.
        PrepareTWCSubmission_File(inConnMgr, quarter, writer);
        writer.Close();
        System.Windows.Forms.MessageBox.Show("Export complete.  You may now submit the file to the TWC.", "Export Complete");
    }
    /// <summary>
    /// Input rows need at least 14 comma-separated fields: column 0 is the ID, column 1 the
    /// quarter, columns 2–6 hours and columns 7–13 wages.
    /// </summary>
    private static bool PrepareTWCSubmission_File(ConnMgr inConnMgr, int quarter, StreamWriter writer)
    {
        System.Windows.Forms.OpenFileDialog fd = new();
        fd.CheckFileExists = true;
        fd.CheckPathExists = true;
        fd.DefaultExt = ".csv";
        fd.Filter = "CSV files (*.csv)|*.csv|All files (*.*)|*.*";
        fd.Title = "Select CMS export file:";
        if (fd.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            return true;

        StreamReader reader = new(fd.OpenFile());
        reader.ReadLine(); // First line contains the headers
        while (!reader.EndOfStream)
        {
            // A plain comma split is used, so a field holding a comma or quotes shifts every later
            // column.
            string[] data = reader.ReadLine().Split(',');
            // The quarter is parsed as decimal and truncated to int, so "2.0" matches quarter 2; a
            // non-numeric field throws FormatException and ends the export.
            if ((int)decimal.Parse(data[1]) != quarter)
                continue;

            // Total all hour totals.
            decimal hours = decimal.Parse(data[2]) + decimal.Parse(data[3]) + decimal.Parse(data[4]) + decimal.Parse(data[5]) + decimal.Parse(data[6]);

            // Total all wage totals.
            decimal wages = decimal.Parse(data[7]) + decimal.Parse(data[8]) + decimal.Parse(data[9]) + decimal.Parse(data[10]) + decimal.Parse(data[11]) + decimal.Parse(data[12]) + decimal.Parse(data[13]);
            string id = data[0];
            System.Data.DataRow row = GetEmployeeData(inConnMgr, id);
            // Unmatched IDs are shown with their computed totals so they can be handled by hand,
            // and then left out of the output.
            if (row == null)
            {
                System.Windows.Forms.MessageBox.Show("The following employee could not be found in the HQ database and will be skipped:\r\n" +
                    "ID = " + id + "\r\n" +
                    "Hours = " + hours.ToString() + "\r\n" +
                    "Wages = " + wages.ToString(),
                    "Error");
                continue;
            }
            // Each output line holds SSN, last name, first name, hours and wages, with the two
            // totals at two decimals; for example, 480 hours and 7200.5 wages become
            // "480.00,7200.50".
            string value = string.Format("{0},{1},{2},{3:F2},{4:F2}", row["SSN"], row["LastName"], row["FirstName"], hours, wages);
            writer.WriteLine(value);
        }
        reader.Close();
        // This return is reached only after the loop ends, so the caller gets true in every path
        // that does not throw.
        return true;
    }
}
