/*
 * Handles several kinds of processor events and turns each into TriggerResult objects: a column
 * list, one keyed row, and optional named sections of rows. Invoice work runs ProcessInvoice or an
 * InvoiceBuilder and copies charges, errors and billed/unbilled counts into Summary, results and
 * errors sections. Payroll events open the next period after the latest open one, or close an open
 * payroll whose period has ended. Deposit events list a deposit's payments and total them by
 * payment type. Test events are passed to notification, matching and exam-status helpers. Most
 * paths show a message on the UI first and clear it before returning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using HQ.App;
using HQ.Accounting;
using Bitmap = System.Drawing.Bitmap;
using HQ.CriteriaSys;
using Devart.Data.MySql;
using System.Text.Json;
using System.Resources;

namespace HQ.ActionSys;

public partial class ActionProcessor : IDisposable
{
    /// <summary>
    /// Returns null at once when inCheckProcessingFlag is set and ProceedWithInvoiceProcessing
    /// declines. Any exception inside the try block is logged and swallowed, so the method still
    /// clears the UI message, calls InvoiceProcessingComplete and returns tr, which is partly
    /// filled if ProcessInvoice threw. The early return on a bad row count skips those closing
    /// steps.
    /// </summary>
    TriggerResult PrepareInvoice(PrimaryKey inInvoiceKey, InvoicePlanSup.EOptions inOptions, bool inCheckProcessingFlag, Event e, IUserInterface ui, Logger logger)
    {
        if (inCheckProcessingFlag && !ProceedWithInvoiceProcessing(e, logger))
            return null;

        logger.Debug("Preparing invoice");
        ui.ShowMessage("Preparing invoice");
        TriggerResult tr = null;

        try
        {
            // Joins the invoice to its plan, to the client on the invoice, to its contract and to
            // the contract's client (aliased bclients), so a client name is available even when
            // the invoice has no direct client. inInvoiceKey.AddWhereParms binds the parameters
            // for the WHERE clause built here.
            string sql = "SELECT InvoiceDate, invoices.Number, clients.Name AS ClientName, bclients.Name AS BClientName,"
                + "contracts.Number AS ContractNum, invoice_plans.Options, invoice_plans.Options AS PlanOptions,clients.PK_Index AS ClientKey "
                + "FROM invoices INNER JOIN invoice_plans ON "
                + "invoices.FK_InvoicePlan=invoice_plans.PK_Index "
                + "LEFT JOIN clients ON clients.PK_Index=invoices.FK_Clients "
                + "LEFT JOIN contracts ON contracts.PK_Index=invoices.FK_Contracts "
                + "LEFT JOIN clients AS bclients ON contracts.FK_Clients=bclients.PK_Index "
                + "WHERE " + PrimaryKey.WhereClauseForTable("invoices");

            Query invoiceQ = new Query(mConnMgr, sql, "invoices", false);
            inInvoiceKey.AddWhereParms(invoiceQ);
            System.Data.DataTable invoices = invoiceQ.Run();
            invoiceQ.Close();
            // Exactly one matching invoice is required. Zero or several rows log the count and
            // return null before any TriggerResult exists.
            if (invoices.Rows.Count != 1)
            {
                logger.Error("Could not prepare invoice " + inInvoiceKey.Index + ": count=" + invoices.Rows.Count, null);
                ui.ShowMessage("Error Processing event");
                return null;
            }

            System.Data.DataRow invoice = invoices.Rows[0];

            string[] columns = new string[]
            {
                "Invoice Date", "Invoice Number", "Client","Contract", "Status", "Actions"
            };
            TriggerResultRow row;

            // A null ClientKey means the invoice has no client of its own, so the contract's
            // client name is used instead. A null contract number or invoice number becomes an
            // empty string for display.
            string cname = invoice.IsNull("ClientKey") ? invoice["BClientName"] as string : invoice["ClientName"] as string;
            string ctnum = invoice.IsNull("ContractNum") ? "" : invoice["ContractNum"] as string;
            string innum = invoice.IsNull("Number") ? "" : invoice["Number"] as string;

            // tr and its empty Sections list must exist before ProcessInvoice, because
            // ProcessInvoice receives tr and fills in the sections.
            tr = new TriggerResult();
            tr.EventName = "Preparing Invoice";
            tr.Division = null;
            tr.Divisions = null;
            tr.Row = new TriggerResultRow();
            tr.Row.Key = inInvoiceKey;
            tr.Row.KeyOwner = PrimaryKey.EOwner.eInvoice;
            tr.Columns = columns;
            tr.Sections = new List<TriggerResultSection>();

            ProcessInvoice(inInvoiceKey, inOptions, tr, logger);

            // First throws when no section is named Summary. The catch below then logs it, and tr
            // is returned without these header rows.
            TriggerResultSection summary = tr.Sections.First(s => s.SectionName == "Summary");
            if (summary != null)
            {
                // add headers
                row = new TriggerResultRow();
                // Header rows have four fields, with the label second and the value third. They
                // are appended after whatever rows ProcessInvoice already put in Summary.
                row.Fields = new string[] { "", "Client", cname, "" };
                summary.Rows.Add(row);
                row = new TriggerResultRow();
                row.Fields = new string[] { "", "Contract", ctnum, "" };
                summary.Rows.Add(row);
                row = new TriggerResultRow();
                row.Fields = new string[] { "", "Invoice", innum, "" };
                summary.Rows.Add(row);
            }
        }
        catch (Exception exc)
        {
            // The exception is swallowed. tr keeps whatever sections had been filled before the
            // failure.
            logger.Error(exc, "Failed to prepare invoice");
        }

        ui.ClearMessage();
        logger.Debug("Completed processing event");

        // Reached after both a normal run and a caught exception.
        InvoiceProcessingComplete();

        return tr;
    }

    /// <summary>
    /// Builds an InvoiceBuilder for the invoice and runs PreFlight without creating anything.
    /// Builder errors go to errors, one row per charge goes to results, and two count rows are
    /// appended to summary. The PreFlight result is returned. summary and results must be non-null,
    /// while errors may be null.
    /// </summary>
    async Task<bool> PreflightInvoice(PrimaryKey inInvoiceKey, TriggerResultSection summary, TriggerResultSection results, TriggerResultSection errors, Logger logger)
    {
        InvoiceBuilder ib = await InvoiceBuilder.Create(mConnMgr, inInvoiceKey,logger);

        bool pass = await ib.PreFlight();
        // When errors is null, builder errors are simply not reported. Each error row is a blank
        // field, the charge comments (empty when the error has no charge) and the description.
        if (ib.Errors != null && ib.Errors.Count> 0 && errors != null)
        {
            foreach (InvoiceBuilder.InvoiceError error in ib.Errors)
            {
                TriggerResultRow row = new TriggerResultRow();
                row.Fields = new string[] { "", error.Charge == null ? "" : error.Charge.Comments, error.Descr };
                errors.Rows.Add(row);
            }
        }
        // Charges with an amount count as billed, and their sum builds up in the variable
        // unbilled, which is printed on the Billed row. Charges without an amount are only
        // counted. Example: amounts 100, none and 25.50 give Billed 2 $125.50 and Unbilled 1.
        decimal  unbilled = 0;
        int billedCount = 0, unBilledCount = 0;
        foreach (Charge charge in ib.Charges)
        {
            TriggerResultRow row = new TriggerResultRow();
            // Five fields per charge: blank, short date, charge-type badge, comments, and the
            // amount in currency format, left empty when there is no amount.
            row.Fields = new string[] { "",  charge.ChargeDate.ToShortDateString(), Badges.Charge(charge.ChargeType), charge.Comments, !charge.Amount.HasValue? "": charge.Amount.Value.ToString("C2"), };
            results.Rows.Add(row);

            if (charge.Amount.HasValue)
            {
                billedCount++;
                unbilled += charge.Amount.Value;
            }
            else
            {
                unBilledCount++;
            }
        }

        summary.Rows.Add(new TriggerResultRow { Fields = ["", "Billed", billedCount.ToString(), unbilled.ToString("C2")] });
        summary.Rows.Add(new TriggerResultRow { Fields = ["", "Unbilled", unBilledCount.ToString(), ""] });

        ib.Dispose();
        return pass;
    }

     /// <summary>
     /// Same reporting as PreflightInvoice, but calls CreateInvoice(false) instead of PreFlight and
     /// returns that call's success flag.
     /// </summary>
     async Task<bool> PrepareInvoice(PrimaryKey inInvoiceKey, TriggerResultSection summary, TriggerResultSection results, TriggerResultSection errors, Logger logger)
    {
        InvoiceBuilder ib = await InvoiceBuilder.Create(mConnMgr, inInvoiceKey, logger);

        bool success = await ib.CreateInvoice(false);
        if (ib.Errors != null && ib.Errors.Count > 0 && errors != null)
        {
            foreach (InvoiceBuilder.InvoiceError error in ib.Errors)
            {
                TriggerResultRow row = new TriggerResultRow();
                row.Fields = new string[] { "", error.Charge == null? "" : error.Charge.Comments, error.Descr };
                errors.Rows.Add(row);
            }
        }
        decimal unbilled = 0;
        int billedCount = 0, unBilledCount = 0;
        foreach (Charge charge in ib.Charges)
        {
            TriggerResultRow row = new TriggerResultRow();
            row.Fields = new string[] { "", charge.ChargeDate.ToShortDateString(), Badges.Charge(charge.ChargeType), charge.Comments, !charge.Amount.HasValue ? "" : charge.Amount.Value.ToString("C2"), };
            results.Rows.Add(row);

            if (charge.Amount.HasValue)
            {
                billedCount++;
                unbilled += charge.Amount.Value;
            }
            else
            {
                unBilledCount++;
            }
        }

        summary.Rows.Add(new TriggerResultRow { Fields = ["", "Billed", billedCount.ToString(), unbilled.ToString("C2")] });
        summary.Rows.Add(new TriggerResultRow { Fields = ["", "Unbilled", unBilledCount.ToString(), ""] });

        ib.Dispose();
        return success;
    }

    /// <summary>
    /// Does no work and returns true for every payroll event.
    /// </summary>
    bool PreProcessNewPayrollEvent(IUserInterface ui, Event e, Logger logger)
    {
        return true;
    }
     /// <summary>
     /// Dispatches on the event code cast to EPayrollEvents. Create yields a single result that is
     /// wrapped into an array, and close already returns an array. Any other code returns null.
     /// </summary>
     TriggerResult[] ProcessNewPayrollEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
    {
        TriggerResult tr = null;
        TriggerResult[] trs = null;
        switch ((NewPayroll.EPayrollEvents)e.EventCode)
        {
            case NewPayroll.EPayrollEvents.eCreatePayroll:
                tr = ProcessCreatePayroll(ui, e, trigger, logger);
                break;

            case NewPayroll.EPayrollEvents.eClosePayroll:
                trs = ProcessClosePayroll(ui, e, trigger, logger);
                break;
        }


        // Wraps a single result. If the create path returned null, trs stays null.
        if (tr != null) { trs = [tr]; }

        return trs;
    }

    bool PreProcessDepositEvent(IUserInterface ui, Event e, Logger logger)
    {
        return true;
    }
    /// <summary>
    /// Only eCreateDeposit produces a result. Partial, reconciled and unlisted deposit codes all
    /// return null.
    /// </summary>
    TriggerResult[] ProcessDepositEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
    {
        TriggerResult tr = null;
        TriggerResult[] trs = null;
        switch ((NewPayroll.EDepositEvents)e.EventCode)
        {
            case NewPayroll.EDepositEvents.eCreateDeposit:
                tr = ProcessCreateDeposit(ui, e, trigger, logger);
                break;
            case NewPayroll.EDepositEvents.ePartialDeposit:
                break;
            case NewPayroll.EDepositEvents.eReconciledDeposit:
                break;
        }

        if (tr != null) { trs = [tr]; }

        return trs;
    }

    /// <summary>
    /// Opens a new payroll period starting the day after the latest PeriodEnd among open payrolls,
    /// and returns one row showing the new period's start and end dates.
    /// </summary>
    TriggerResult ProcessCreatePayroll(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
    {
        string eventname = NewPayroll.EventMessage((NewPayroll.EPayrollEvents)e.EventCode);
        logger.Debug("Processing Create Payroll Event: " + eventname);
        ui.ShowMessage("Processing Create Payroll Event: " + eventname);

        string sql = "SELECT MAX(PeriodEnd) FROM payrolls WHERE Status=@Status";
        Query query = new Query(mConnMgr, sql, "payrolls", false);
        query.AddInputParameter("@Status", NewPayroll.EStatus.Open);
        System.Data.DataTable dt = query.Run();
        query.Close();
        if (dt.Rows.Count != 1)
        {
            logger.Error("Could not process create payroll " + e.OwnerKey.Index + ": count=" + dt.Rows.Count, null);
            ui.ShowMessage("Error Processing event");
            return null;
        }

        // The cast needs a non-null MAX value. AddDays(1) starts the new period the day after the
        // last open one ends, so a period ending on the 15th gives a start on the 16th.
        DateTime maxend = (DateTime)dt.Rows[0][0];
        DateTime newstart = maxend.AddDays(1);

        // The dates shown in the row come from the returned payroll, not from newstart.
        NewPayroll payroll = PRSupport.CreatePayroll(mConnMgr, newstart, true);

        string[] columns = new string[] { "Start Date", "End Date", "Actions" };
        string[] fields = null;
        string comments = e.Comments;

        string eventdetails = null;
        PrimaryKey division = null;
        PrimaryKey[] divisions = null;

        TriggerResult tr = new TriggerResult();

        tr.EventName = eventname;
        tr.EventDetails = eventdetails;
        tr.Division = division;
        tr.Divisions = divisions;
        tr.Row = new TriggerResultRow();
        tr.Row.Key = payroll.Key;
        tr.Row.KeyOwner = PrimaryKey.EOwner.ePayroll;
        tr.Columns = columns;
        // fields is null at this point, so the row is built as start date, end date and an empty
        // actions column.
        if (fields == null)
        {
            tr.Row.Fields = new string[]
            {
                payroll.PeriodStart.ToShortDateString(), payroll.PeriodEnd.ToShortDateString()
                , ""
            };
        }
        else
        {
            tr.Row.Fields = fields;
        }
        // ActionsField marks the last field, the empty placeholder, as the actions column. Here
        // that is index 2 of three fields.
        tr.Row.ActionsField = tr.Row.Fields.Length - 1;


        ui.ClearMessage();
        logger.Debug("Completed processing event");
        return tr;
    }

    /// <summary>
    /// Looks for open payrolls whose period ended before today, closes each one through
    /// PRSupport.ClosePayroll, and returns one TriggerResult per payroll with the status Accepted
    /// or Error.
    /// </summary>
    TriggerResult[] ProcessClosePayroll(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
    {
        string eventname = NewPayroll.EventMessage((NewPayroll.EPayrollEvents)e.EventCode);
        logger.Debug("Processing close Payroll Event: " + eventname);
        ui.ShowMessage("Processing close Payroll Event: " + eventname);

        string sql = "SELECT PK_Index, PeriodStart, PeriodEnd FROM payrolls WHERE Status=@Status AND PeriodEnd<@Today";
        Query query = new Query(mConnMgr, sql, "payrolls", false);
        query.AddInputParameter("@Status", NewPayroll.EStatus.Open);
        query.AddInputParameter("@Today", DateTime.Today);
        System.Data.DataTable dt = query.Run();
        query.Close();
        // Continues only when exactly one such payroll matches. Zero or several log the count and
        // return null, so the loop below handles a single row.
        if (dt.Rows.Count != 1)
        {
            logger.Error("Could not process create payroll " + e.OwnerKey.Index + ": count=" + dt.Rows.Count, null);
            ui.ShowMessage("Error Processing event");
            return null;
        }
        List<TriggerResult> results = new List<TriggerResult>();
        string[] columns = new string[] { "Start Date", "End Date", "Status", "Actions" };
        string[] fields = null;
        string comments = e.Comments;

        string eventdetails = null;
        PrimaryKey division = null;
        PrimaryKey[] divisions = null;


        foreach (System.Data.DataRow dr in dt.Rows)
        {
            // The key is read from the row with owner eUnknown, but the result row labels it as
            // ePayroll.
            PrimaryKey key = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
            DateTime start = (DateTime)dr["PeriodStart"];
            DateTime end = (DateTime)dr["PeriodEnd"];
            // The boolean outcome of ClosePayroll becomes the status text. The row is added
            // whether or not the close succeeded.
            string status = PRSupport.ClosePayroll(mConnMgr, key) ? "Accepted" : "Error";

            TriggerResult tr = new TriggerResult();

            tr.EventName = eventname;
            tr.EventDetails = eventdetails;
            tr.Division = division;
            tr.Divisions = divisions;
            tr.Row = new TriggerResultRow();
            tr.Row.Key = key;
            tr.Row.KeyOwner = PrimaryKey.EOwner.ePayroll;
            tr.Columns = columns;
            if (fields == null)
            {
                tr.Row.Fields = new string[]
                {
                start.ToShortDateString(), end.ToShortDateString(), status
                , ""
                };
            }
            else
            {
                tr.Row.Fields = fields;
            }
            // With four fields, ActionsField is 3, which is the empty trailing field.
            tr.Row.ActionsField = tr.Row.Fields.Length - 1;

            results.Add(tr);
        }

        ui.ClearMessage();
        logger.Debug("Completed processing event");
        return results.ToArray();
    }

    /// <summary>
    /// Reports one deposit. It loads every nonzero payment in the deposit with payer names, totals
    /// the amounts by payment type, and returns a result with three sections in order: Deposit
    /// Information, Deposit Summary and Deposit Detail.
    /// </summary>
    TriggerResult ProcessCreateDeposit(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
    {
        string eventname = NewPayroll.EventMessage((NewPayroll.EDepositEvents)e.EventCode);
        logger.Debug("Processing Create Deposit Event: " + eventname);
        ui.ShowMessage("Processing Create Deposit Event: " + eventname);

        // Test series and scheduled polygraph rows are joined either through the payment itself
        // or, when the payment is a split child, through its parent payment. Rescheduled polygraph
        // entries are excluded. Because Amount<>0 is not true for NULL, deposits with no linked
        // payment yield no rows.
        string sql = "SELECT payments.PK_Index, DatePaid, Payments.Type, payments.Amount, payroll_deposits.Comments,testseries.PK_Index AS TSKey, sch_polygraph.PK_Index AS SPKey, payments_splits.ParentPayment,"
            + "DBUsers.FullName AS DBUserName, DBUsers.PK_Index AS DBDepositByKey, DefUsers.FullName AS DefUserName, DefUsers.PK_Index AS DefDepositByKey,"
            + "TSEmployees.FirstName AS TSFirstName, TSEmployees.LastName AS TSLastName, TSClients.Name AS TSClient,"
            + "SPEmployees.FirstName AS SPFirstName, SPEmployees.LastName AS SPLastName, SPClients.Name AS SPClient,"
            + "Examinees.FirstName AS EmpFirstName, Examinees.LastName AS EmpLastName"
            + " FROM payroll_deposits "
            + "LEFT JOIN payroll_deposititems ON payroll_deposititems.FK_Deposits=payroll_deposits.PK_Index "
            + "LEFT JOIN payments ON payroll_deposititems.FK_Payments=payments.PK_Index "
            + "LEFT JOIN users AS DBUsers ON payroll_deposits.FK_User=DBUsers.PK_Index "
            + "LEFT JOIN users AS DefUsers ON payments.PK_User=DefUsers.PK_Index "
            + "LEFT JOIN payments_splits ON payments_splits.ChildPayment=payments.PK_Index "
            + "LEFT JOIN testseries ON testseries.FK_Payments=payments.PK_Index OR testseries.FK_Payments=payments_splits.ParentPayment "
            + "LEFT JOIN employees AS TSEmployees ON testseries.FK_Employees=TSEmployees.PK_Index "
            + "LEFT JOIN poly_auths AS TSPolyAuths ON TSPolyAuths.PK_Index=testseries.FK_PolyAuths "
            + "LEFT JOIN contracts AS TSContracts ON TSContracts.PK_Index=TSPolyAuths.FK_Contracts "
            + "LEFT JOIN clients AS TSClients ON TSContracts.FK_Clients=TSClients.PK_Index "
            + "LEFT JOIN sch_polygraph ON (sch_polygraph.FK_Payments=payments.PK_Index OR sch_polygraph.FK_Payments=payments_splits.ParentPayment) AND sch_polygraph.Status<>@Rescheduled "
            + "LEFT JOIN employees AS SPEmployees ON sch_polygraph.FK_Employees=SPEmployees.PK_Index "
            + "LEFT JOIN poly_auths AS SPPolyAuths ON SPPolyAuths.PK_Index=sch_polygraph.FK_PolyAuths "
            + "LEFT JOIN contracts AS SPContracts ON SPContracts.PK_Index=SPPolyAuths.FK_Contracts "
            + "LEFT JOIN clients AS SPClients ON SPContracts.FK_Clients=SPClients.PK_Index "
            + "LEFT JOIN employees AS Examinees ON payments.FO_PaymentBy=@Employee AND payments.FK_PaymentBy=Examinees.PK_Index "
            + "WHERE payments.Amount<>0 AND "
            + PrimaryKey.WhereClauseForTable("payroll_deposits") ;


        Query q = new Query(mConnMgr, sql, "payroll_deposits", false);
        e.OwnerKey.AddWhereParms(q);
        q.AddInputParameter("@Rescheduled", Tests.ESchPolyStatus.eRescheduled);

        System.Data.DataTable dt = q.Run();
        q.Close();

        // A deposit with no qualifying payments produces no result.
        if (dt.Rows.Count == 0)
        {
            ui.ClearMessage();
            logger.Debug("Completed processing event");
            return null;
        }


        string comments = e.Comments;

        string eventdetails = null;
        PrimaryKey division = null;
        PrimaryKey[] divisions = null;
        // The criteria check runs only when the trigger has a criteria key and the event's foreign
        // owner is an employee. A failed evaluation logs the evaluation trace and returns null.
        if (trigger.CriteriaKey != null)
        {
            if (e.ForeignOwner == PrimaryKey.EOwner.eEmployee)
            {
                HQ.CriteriaSys.EvalLog log = new EvalLog(EvalLog.ELogType.eDebug);
                HQ.CriteriaSys.Criteria criteria = new HQ.CriteriaSys.Criteria(mConnMgr, trigger.CriteriaKey);
                if(!criteria.Evaluate(mConnMgr, e.ForeignKey, log))
                {
                    logger.Debug($"Criteria eval failed:\r\n\r\n{log}");
                    return null;
                }
            }
        }

        // amount holds the total of all payments. Each payment is also added to one bucket, cash,
        // check or voucher, and any other type goes to unknown.
        decimal amount = 0,unknown = 0, cash = 0, check = 0, voucher = 0;


        TriggerResult tr = new TriggerResult();
        tr.Sections = new List<TriggerResultSection>();

        tr.EventName = eventname;
        tr.EventDetails = eventdetails;
        tr.Division = division;
        tr.Divisions = divisions;

        // Three-column section whose Deposit By and Comments values are read from the first result
        // row.
        TriggerResultSection section0 = new TriggerResultSection();
        tr.Sections.Add(section0);
        section0.SectionName = CTranslator.TranslateInternal("s_DepositInfo", "Deposit Information");
        section0.Columns = new string[] {
            "",""
            ,""
        };
        section0.Rows = new List<TriggerResultRow>();
        TriggerResultRow row = new TriggerResultRow();
        row.Fields = new string[]
        {
            CTranslator.TranslateInternal("s_DepositBy","Deposit By"),dt.Rows[0]["DBUserName"] as string
            ,""
        };
        row.ActionsField =row.Fields.Length - 1;
        section0.Rows.Add(row);
        row = new TriggerResultRow();
        row.Fields = new string[]
        {
            CTranslator.TranslateInternal("s_Comments","Comments"),dt.Rows[0]["Comments"] as string
            ,""
        };
        row.ActionsField = row.Fields.Length - 1;
        section0.Rows.Add(row);

        TriggerResultSection section = new TriggerResultSection();
        tr.Sections.Add(section);
        section.SectionName = "Deposit Detail";
        section.Columns = new string[] {
            CTranslator.TranslateInternal("s_DatePaid", "Date Paid")
            , CTranslator.TranslateInternal("s_PaymentType", "Payment Type")
            , CTranslator.TranslateInternal("s_Amount", "Amount")
            , CTranslator.TranslateInternal("s_Payee", "Payee")
            , CTranslator.TranslateInternal("s_Actions", "Actions")
        };
        section.Rows = new List<TriggerResultRow>();
        foreach (DataRow dr in dt.Rows)
        {
            // A null DatePaid shows as an empty field. Type is unboxed as long before the enum
            // cast, and Amount as decimal, so the columns must come back with exactly those types
            // or the cast throws.
            DateTime? paid = dr.IsNull("DatePaid")? null: (DateTime?)dr["DatePaid"];
            PaymentInfo.EPaymentType pmttype = (PaymentInfo.EPaymentType)(long)dr["Type"];
            decimal amt = (decimal)dr["Amount"];
            amount += amt;
            string paymentBy = "";
            // The payee comes from the linked test series employee and client if present,
            // otherwise from the scheduled polygraph employee and client, otherwise from the
            // examinee's name alone.
            if (!dr.IsNull("TSKey")) { paymentBy = $"{dr["TSLastName"]}, {dr["TSFirstName"]} - {dr["TSClient"]}"; }
            else if (!dr.IsNull("SPKey")) { paymentBy = $"{dr["SPLastName"]}, {dr["SPFirstName"]} - {dr["SPClient"]}"; }
            else { paymentBy = $"{dr["EmpLastName"]}, {dr["EmpFirstName"]}"; }

            switch (pmttype)
            {
                case PaymentInfo.EPaymentType.eCash: cash += amt; break;
                case PaymentInfo.EPaymentType.eCheck: check += amt; break;
                case PaymentInfo.EPaymentType.eVoucher: voucher+= amt; break;
                default: unknown += amt; break;
            }

            row = new TriggerResultRow();
            row = new TriggerResultRow();
            // The key is taken from the payment row and labelled with owner ePayroll.
            row.Key = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
            row.KeyOwner = PrimaryKey.EOwner.ePayroll;
            row.Fields = new string[]
            {
                paid.HasValue? paid.Value.ToShortDateString(): ""
                ,PaymentInfo.PaymentType(pmttype)
                ,$"{amt:C2}"
                ,paymentBy
                ,""
            };
            row.ActionsField = row.Fields.Length - 1;
            section.Rows.Add(row);
        }

        // Inserting at Count - 1 places the summary before the detail section, giving the order
        // info, summary, detail.
        section = new TriggerResultSection();
        tr.Sections.Insert(tr.Sections.Count - 1, section);
        section.SectionName = CTranslator.TranslateInternal("s_DepositSummary", "Deposit Summary");
        section.Rows = new List<TriggerResultRow>();
        section.Columns = new string[]
        {
            CTranslator.TranslateInternal("s_PaymentType","Payment Type")
            ,CTranslator.TranslateInternal("s_Amount", "Amount")
            ,CTranslator.TranslateInternal("s_Actions", "Actions")
        };

        // Deposit comments go into EventDetails. Because eventdetails was null, the first branch
        // sets them directly.
        comments =dt.Rows[0]["Comments"] as string;
        if (!string.IsNullOrEmpty(comments))
        {
            if (string.IsNullOrEmpty(tr.EventDetails)) { tr.EventDetails = comments; }
            else { tr.EventDetails = tr.EventDetails + $"\r\nComments: "  + comments; }
        }
        {
            
            // The total row is always added, and each per-type row only when its bucket is
            // nonzero. Example: cash 50 and checks 120 give the rows Total Deposit $170.00, Cash
            // $50.00 and Checks $120.00.
            row = new TriggerResultRow();
            row.Fields = new string[]
            {
                CTranslator.TranslateInternal("EPaymentType.TotalDeposit","Total Deposit"),$"{amount:C2}"
                ,""
            };
            row.ActionsField = row.Fields.Length - 1;
            section.Rows.Add(row);

            if (cash != 0)
            {
                row = new TriggerResultRow();
                row.Fields = new string[]
                {
                    CTranslator.TranslateInternal("EPaymentType.eCash","Cash"),$"{cash:C2}"
                    ,""
                };
                row.ActionsField = row.Fields.Length - 1;
                section.Rows.Add(row);
            }
            if (check != 0)
            {
                row = new TriggerResultRow();
                row.Fields = new string[]
                {
                    CTranslator.TranslateInternal("EPaymentType.eChecks","Checks"),$"{check:C2}"
                    ,""
                };
                row.ActionsField = row.Fields.Length - 1;
                section.Rows.Add(row);
            }
            if (voucher != 0)
            {
                row = new TriggerResultRow();
                row.Fields = new string[]
                {
                    CTranslator.TranslateInternal("EPaymentType.eVouchers","Vouchers"),$"{voucher:C2}"
                    ,""
                };
                row.ActionsField = row.Fields.Length - 1;
                section.Rows.Add(row);
            }
            if (unknown != 0)
            {
                row = new TriggerResultRow();
                row.Fields = new string[]
                {
                    "Unknown",$"{unknown:C2}"
                    ,""
                };
                row.ActionsField = row.Fields.Length - 1;
                section.Rows.Add(row);
            }
        }

        ui.ClearMessage();
        logger.Debug("Completed processing event");
        return tr;

    }

    /// <summary>
    /// Returns null for every week and event.
    /// </summary>
    TriggerResult[] ProcessScheduleAnalysisEvent(int inWeek, IUserInterface ui, Event e, TriggerData trigger, Logger logger)
    {
        return null;
    }

    /// <summary>
    /// Sends each test event to the helper for its code and always returns true. Codes not listed
    /// here do nothing.
    /// </summary>
    bool PreProcessTestEvent(IUserInterface ui, Event e, Logger logger)
    {
        logger.Debug("Preprocessing Test Event");

        switch ((Tests.ETestEvents)e.EventCode)
        {
            case Tests.ETestEvents.ePolygraphVideoRequest:
                PrepareVideoRequest(ui, e, logger);
                break;

            case Tests.ETestEvents.ePolygraphVideoProcess:
                ProcessVideoRequest(ui, e, logger);
                break;

            // Report sending and questionnaire submission call SendPolygraphReports with true,
            // while the completed and reviewed paths below pass false.
            case Tests.ETestEvents.ePolygraphSendReport:
            case Tests.ETestEvents.eQuestionnaireSubmitted:
                SendPolygraphReports(ui, e, logger, true);
                break;

            // Both events send reports and complete the test. A reviewed event first records the
            // review through PRSupport.ExamReviewed.
            case Tests.ETestEvents.ePolygraphCompleted:
            case Tests.ETestEvents.ePolygraphReviewed:
                if(e.EventCode == (uint)Tests.ETestEvents.ePolygraphReviewed)
                    PRSupport.ExamReviewed(mConnMgr, e.OwnerKey, logger);

                SendPolygraphReports(ui, e, logger, false);
                CompleteMyTest(ui, e, logger);
                break;

            case Tests.ETestEvents.ePolygraphOpenedTest:
                PRSupport.ExamOpened(mConnMgr, e.OwnerKey, logger);
                break;

            case Tests.ETestEvents.ePolygraphVoided:
                PRSupport.ExamVoided(mConnMgr, e.OwnerKey, logger);
                break;

            case Tests.ETestEvents.ePolygraphPaid:
                MatchMyTestPayment(ui, e, logger);
                break;

            case Tests.ETestEvents.ePolygraphCreated:
                MatchMyTestRecords(ui, e, logger);
                break;

            // After matching records, goto moves control into the rescheduled case, so a scheduled
            // exam also gets the scheduled notification.
            case Tests.ETestEvents.ePolygraphScheduled:
                MatchMyTestRecords(ui, e, logger);
                goto case Tests.ETestEvents.ePolygraphReScheduled;

            case Tests.ETestEvents.ePretestComplete:
                // Wait blocks this thread until ProcessVerifEye finishes. A failure in it surfaces
                // here as an AggregateException.
                ProcessVerifEye(ui, e, logger).Wait();
                break;

            case Tests.ETestEvents.ePolygraphReScheduled:
            case Tests.ETestEvents.ePolygraphNoShow:
            case Tests.ETestEvents.ePolygraphScheduledContact:
                SendPolygraphScheduledNotification(ui, e, logger);
                break;
      
            case Tests.ETestEvents.eMyTestCreated:
            case Tests.ETestEvents.eMyTestPaid:
            case Tests.ETestEvents.eMyTestScheduled:
            case Tests.ETestEvents.eMyTestReady:
            case Tests.ETestEvents.eMyTestHolding:
            case Tests.ETestEvents.eMyTestCancelled:
            case Tests.ETestEvents.eMyTestReminder:
                SendMyTestNotification(ui, e, logger);
                break;
            case Tests.ETestEvents.eBadgeScheduled:
            case Tests.ETestEvents.eBadgeScheduleUpdated:
                SendBadgeScheduledNotification(ui, e, logger);
                break;
            // Score and post-test completion are listed explicitly but take no action.
            case Tests.ETestEvents.eScoreComplete:
            case Tests.ETestEvents.ePosttestComplete:
                break;
        }

        logger.Debug("Preprocessing Complete");
        return true;
    }   
}
