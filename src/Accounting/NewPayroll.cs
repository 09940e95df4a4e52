/*
 * Represents one payroll period with its status, and gives static helpers to load payrolls, create
 * one, and turn payroll and deposit event codes into display text. Instances come either from a
 * start date, with a fourteen-day period, or from a payrolls row. Employees are loaded once per
 * instance on first request, together with their examiner records and line items for the period.
 * Open and Accept change the status in memory and write it back to the payrolls row.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace HQ.Accounting;

public class NewPayroll
{
    public enum EStatus
    {
        Open = 0,
        Accepted = 10,
        Voided = 99,
    }

    /// <summary>
    /// Event codes in the 200 range; only the first two have translated messages.
    /// </summary>
    public enum EPayrollEvents
    {
        eCreatePayroll = 200,
        eClosePayroll = 201,
        // Timer events of the event server (ActionSys.UsesTimer).
        eProcessNachaReports = 202,
        eProcessCompleteButHeldPayrolls = 203,
    }

    public enum EDepositEvents
    {
        eCreateDeposit = 300,       // Added payroll user deposit
        ePartialDeposit = 310,      // Some of the deposits are reconciled
        eReconciledDeposit = 320,    // all deposits are reconciled
    }

    /// <summary>
    /// Returns translated text for create and close; any other value, including the timer events,
    /// falls back to the enum name.
    /// </summary>
    public static string EventMessage(EPayrollEvents inEvent)
    {
        switch (inEvent)
        {
            case EPayrollEvents.eCreatePayroll:
                return CTranslator.TranslateInternal(EPayrollEvents.eCreatePayroll, "Create Payroll", AccountingLocalization.ResourceManager);
            case EPayrollEvents.eClosePayroll:
                return CTranslator.TranslateInternal(EPayrollEvents.eClosePayroll, "Close Payroll", AccountingLocalization.ResourceManager);
        }

        return inEvent.ToString();
    }

    /// <summary>
    /// All three defined deposit events are translated; an undefined value falls back to its number
    /// as text.
    /// </summary>
    public static string EventMessage(EDepositEvents inEvent)
    {
        switch (inEvent)
        {
            case EDepositEvents.eCreateDeposit:
                return CTranslator.TranslateInternal(EDepositEvents.eCreateDeposit, "Create Deposit", AccountingLocalization.ResourceManager);
            case EDepositEvents.ePartialDeposit:
                return CTranslator.TranslateInternal(EDepositEvents.ePartialDeposit, "Partial Deposit", AccountingLocalization.ResourceManager);
            case EDepositEvents.eReconciledDeposit:
                return CTranslator.TranslateInternal(EDepositEvents.eReconciledDeposit, "Reconciled Deposit", AccountingLocalization.ResourceManager);
        }

        return inEvent.ToString();
    }

    #region Construction

    /// <summary>
    /// Returns null unless exactly one row matches the key.
    /// </summary>
    public static NewPayroll LoadPayroll(ConnMgr inConnMgr, PrimaryKey inPayrollKey)
    {
        string sqlCmd = $"SELECT * FROM payrolls WHERE {PrimaryKey.WhereClause}";
        Query query = new Query(inConnMgr, sqlCmd, "payrolls");
        inPayrollKey.AddWhereParms(query);

        DataTable dt = query.Run();

        query.Close();

        if (dt.Rows.Count != 1)
            return null;

        return new NewPayroll(dt.Rows[0]);
    }

    /// <summary>
    /// Loads every payroll whose period starts on or after the given date, newest first; returns an
    /// empty list when none match.
    /// </summary>
    public static List<NewPayroll> LoadPayrolls(ConnMgr inConnMgr, DateTime inStartDate)
    {
        string sqlCmd = "SELECT * FROM payrolls WHERE PeriodStart>=@StartDate ORDER BY PeriodStart DESC";
        Query query = new Query(inConnMgr, sqlCmd, "payrolls");
        query.AddInputParameter("@StartDate", inStartDate);

        DataTable dt = query.Run();

        query.Close();

        List<NewPayroll> payrolls = new List<NewPayroll>();

        foreach (DataRow dr in dt.Rows)
        {
            NewPayroll pr = new NewPayroll(dr);
            payrolls.Add(pr);
        }

        return payrolls;
    }

    public static NewPayroll CreatePayroll(ConnMgr inConnMgr, DateTime inStartDate, bool inMakeCurrent)
    {
        return PRSupport.CreatePayroll(inConnMgr, inStartDate, inMakeCurrent);
    }

    #endregion

    /// <summary>
    /// Cached employee list; null until Employees is first called.
    /// </summary>
    private List<PREmployee> mEmployees;

    public PrimaryKey Key { get; set; }

    public DateTime PeriodStart { get; private set; }

    public DateTime PeriodEnd { get; private set; }

    public EStatus Status { get; private set; }

    #region Construction

    /// <summary>
    /// A new payroll starts open with no key, and its end is thirteen days after the start, so the
    /// period covers fourteen days counting both ends.
    /// </summary>
    public NewPayroll(DateTime inStartDate)
    {
        Status = EStatus.Open;
        Key = null;

        PeriodStart = inStartDate;
        PeriodEnd = PeriodStart.AddDays(13);
    }

    public NewPayroll(DataRow inRow)
    {
        Key = new PrimaryKey(inRow);

        PeriodStart = (DateTime)inRow["PeriodStart"];
        PeriodEnd = (DateTime)inRow["PeriodEnd"];
        // Status is stored as an integer and cast through int to the enum.
        Status = (EStatus)(int)inRow["Status"];
    }

    #endregion

    public bool EmployeesLoaded => mEmployees != null;

    /// <summary>
    /// Only the first call queries; later calls return the cached list whatever inSingleUser is
    /// passed, so the first caller decides whether it holds all employees or just the current user.
    /// </summary>
    public List<PREmployee> Employees(ConnMgr inConnMgr, bool inSingleUser)
    {
        if (mEmployees != null)
            return mEmployees;

        mEmployees = new List<PREmployee>();

        string sqlCmd = "SELECT payroll_users.PK_Index AS PRUserKey, users.PK_Index, FullName,FK_Employees, FirstName, LastName, " + "Salary, SalaryRate, SalaryType,ExamReserve, ExamFloor, ExamRate, ExamHold, TotalPay, payroll_users.Status " + "FROM payroll_users " + "LEFT JOIN users ON payroll_users.FK_Users=users.PK_Index " + "LEFT JOIN employees ON employees.PK_Index=users.FK_Employees " + "WHERE payroll_users.FK_Payrolls=@FK_Payrolls";

        if (inSingleUser)
        {
            // Restricts the list to the user behind the connection, whose key is added as a
            // parameter below.
            sqlCmd += " AND users.PK_Index=@UserKey";
        }

        Query query = new Query(inConnMgr, sqlCmd, "users");
        query.AddInputParameter("@FK_Payrolls", Key);

        if (inSingleUser)
        {
            query.AddInputParameter("@UserKey", inConnMgr.UserKey);
        }

        DataTable dt = query.Run();

        query.Close();

        foreach (DataRow dr in dt.Rows)
        {
            PREmployee pr = new PREmployee(dr);

            mEmployees.Add(pr);

            // Each employee triggers further loads for examiner records and for line items bounded
            // by this payroll's key and period.
            pr.LoadExaminerRecords(inConnMgr);
            pr.LoadLineItems(inConnMgr, Key, PeriodStart, PeriodEnd);
        }

        return mEmployees;
    }

    public void Open(ConnMgr inConnMgr)
    {
        // Already open payrolls are left untouched, with no database write.
        if (Status == EStatus.Open)
            return;

        Status = EStatus.Open;

        string sqlCmd = $"UPDATE payrolls SET Status=@Status WHERE {PrimaryKey.WhereClause}";
        NonQuery query = new NonQuery(inConnMgr, sqlCmd);
        Key.AddWhereParms(query);
        query.AddInputParameter("@Status", Status);
        query.Run();
        query.Close();
    }

    public void Accept(ConnMgr inConnMgr)
    {
        // Only an open payroll can be accepted; accepted or voided payrolls are left as they are.
        if (Status != EStatus.Open)
            return;

        Status = EStatus.Accepted;

        string sqlCmd = $"UPDATE payrolls SET Status=@Status WHERE {PrimaryKey.WhereClause}";
        NonQuery query = new NonQuery(inConnMgr, sqlCmd);
        Key.AddWhereParms(query);
        query.AddInputParameter("@Status", Status);
        query.Run();
        query.Close();
    }
} //END CLASS DEFINITION NewPayroll
