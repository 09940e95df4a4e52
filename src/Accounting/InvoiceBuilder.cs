/*
 * Builds an invoice's PDF from database records and delivers it to printers, users and contacts.
 * Create loads the invoice header, its charges and the plan's ordered charge options. PreFlight
 * finds each charge's test result, attaches one document entry per option to the charge, and
 * records errors for mandatory fringe documents that are absent. CreateInvoice runs PreFlight when
 * it has not passed, loads the plan's destinations, and writes an optional charge report plus each
 * charge's pages into part files under an Invoices folder. On a non-review run it then stores,
 * emails and marks the invoice Prepared. Every PDF it opens is tracked so Dispose can close it,
 * and printing shares page-cursor fields between Print and its page handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Net.Mail;
using System.Threading.Tasks;

using HQ;
using HQ.ActionSys;
using MsgReader;
using Syncfusion.HtmlConverter;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Parsing;

namespace HQ.Accounting
{
  /// <summary>
  /// Holds the loaded invoice data, the per-charge document plan and every PDF opened along the
  /// way, which is why it is disposable.
  /// </summary>
  public class InvoiceBuilder : IDisposable
  {

    #region Embedded Types

    /// <summary>
    /// Pairs one invoice charge with the option documents PreFlight attaches to it; CreateCharge
    /// walks Docs in order to build that charge's pages.
    /// </summary>
    private class BuiltCharge
    {

      public BuiltCharge(Charge inCharge)
      {
        Charge = inCharge;
        // Docs stays empty until PreFlight fills it, so a charge that was never checked yields no
        // pages in CreateCharge.
        Docs = new List<ChargeOptionDoc>();
      }

      public Charge Charge { get; private set; }
      public List<ChargeOptionDoc> Docs { get; private set; }

    }

    /// <summary>
    /// Charge is null for errors not tied to a single charge, such as a failed charge report, a bad
    /// invoice state or a page that failed to print.
    /// </summary>
    public class InvoiceError
    {
      public InvoiceError(string inDescr, Charge inCharge)
      {
        Charge = inCharge;
        Descr = inDescr;
      }
      public Charge Charge { get; private set; }
      public string Descr { get; private set; }
    }

    /// <summary>
    /// One row of invoice_plandests. Owner decides how it is used: Print acts only on Printer
    /// destinations, and Send acts only on User and Contact ones.
    /// </summary>
    private class Destination
    {

      public Destination(HQ.Accounting.ChargeOption.EDestinationOptions inOwner, PrimaryKey inOwnerKey)
      {
        Owner = inOwner;
        OwnerKey = inOwnerKey;
      }

      public HQ.Accounting.ChargeOption.EDestinationOptions Owner { get; private set; }
      public PrimaryKey OwnerKey { get; private set; }

      /// <summary>
      /// Loads the printer on first use and caches it. Non-printer destinations return null. If
      /// LoadPrinter returns null, mPrinter stays null and the next call tries the load again.
      /// </summary>
      public Printer Printer(ConnMgr inConnMgr)
      {
        if (Owner != HQ.Accounting.ChargeOption.EDestinationOptions.Printer) return null;
        if (mPrinter == null) mPrinter = HQ.Printer.LoadPrinter(inConnMgr, OwnerKey);
        return mPrinter;
      }

      private Printer mPrinter;
    }

    /// <summary>
    /// This nested class hides HQ.Accounting.ChargeOption inside InvoiceBuilder, which is why the
    /// enums of that type are written with the full namespace throughout.
    /// </summary>
    private class ChargeOption
    {
      public ChargeOption(string name, HQ.Accounting.ChargeOption.EChargeOptionType type)
      {
        Name = name;
        Type = type;
      }

      public string Name { get; private set; }
      public HQ.Accounting.ChargeOption.EChargeOptionType Type { get; private set; }

      /// <summary>
      /// Null when the plan row names no fringe type, as for a detail report. PreFlight then
      /// attaches the option to every charge without looking for a document.
      /// </summary>
      public PrimaryKey TestFringeTypeKey { get; set; }
      public HQ.Accounting.ChargeOption.EChargeOptions Options { get; set; }
      public Tests.EFringeOptions FringeTypeOptions { get; set; }

      /// <summary>
      /// Level and LevelKey narrow where a mandatory fringe type applies. When Level is none of the
      /// four owners PreFlight checks, the mandatory flag alone decides.
      /// </summary>
      public PrimaryKey.EOwner Level { get; set; }
      public PrimaryKey LevelKey { get; set; }
    }

    private class ChargeOptionDoc
    {
      /// <summary>
      /// DocumentKey is null for options that do not come from a stored document. StartPage and
      /// EndPage are zero-based page indices, where null means the first or the last page.
      /// </summary>
      public ChargeOptionDoc(ChargeOption inChargeOption, PrimaryKey inDocKey, int? inStartPage, int? inEndPage)
      {
        ChargeOption = inChargeOption;
        DocumentKey = inDocKey;
        StartPage = inStartPage;
        EndPage = inEndPage;
      }
      public ChargeOption ChargeOption { get; private set; }
      public PrimaryKey DocumentKey { get; private set; }
      public int? StartPage { get; private set; }
      public int? EndPage { get; private set; }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Set by CreateInvoice to the finished document. It is also added to mOpenPDFs, so Dispose
    /// closes it.
    /// </summary>
    public PdfDocument PDF { get; private set; }

    public string Number { get; private set; }
    public DateTime InvoiceDate { get; private set; }
    public DateTime PeriodStart { get; private set; }
    public DateTime PeriodEnd { get; private set; }
    public Invoice.EStatus Status { get; private set; }
    public InvoicePlanSup.EOptions Options { get; private set; }

    public PrimaryKey PlanKey { get; private set; }
    public string ClientName { get; private set; }
    public PrimaryKey ClientKey { get; private set; }
    public PrimaryKey ContractKey { get; private set; }
    public string ContractNumber { get; private set; }
    public PrimaryKey DivisionKey { get; private set; }
    /// <summary>
    /// Stays null until PreFlight or a failed CreateInvoice state check creates it.
    /// </summary>
    public List<InvoiceError> Errors { get; private set; }
    
    /// <summary>
    /// Returns a new list on every call, so changing it does not change the charges being built. It
    /// relies on mCharges, which LoadData leaves null when it finds no single invoice row.
    /// </summary>
    public List<Charge> Charges
    {
      get
      {
        var result = new List<Charge>();
        foreach (var bc in mCharges)
        {
          result.Add(bc.Charge);
        }
        return result;
      }
    }

    #endregion

    /// <summary>
    /// Every PDF document opened by the builder is added here so Dispose can close it.
    /// </summary>
    private List<PdfDocumentBase> mOpenPDFs = new List<PdfDocumentBase>();
    private List<Stream> mOpenStreams = new List<Stream>();

    /// <summary>
    /// Construction happens in a static async factory because a constructor cannot await LoadData;
    /// the builder is only returned after its data has loaded.
    /// </summary>
    public static async Task<InvoiceBuilder> Create(ConnMgr inConnMgr, PrimaryKey inInvoiceKey, App.Logger inLogger)
    {
      var result = new InvoiceBuilder(inConnMgr, inInvoiceKey, inLogger);
      await result.LoadData();
      return result;
    }

    //-------------------------------------------------------------------------

    private ConnMgr mConnMgr;
    private PrimaryKey mInvoiceKey;
    private List<BuiltCharge> mCharges;
    private ChargeOption[] mChargeOptions;
    private bool mPassedPreFlight;
    private List<Destination> mDestinations;
    private App.Logger mLogger;

    private InvoiceBuilder(ConnMgr inConnMgr, PrimaryKey inInvoiceKey, App.Logger inLogger)
    {
      mConnMgr = inConnMgr;
      mInvoiceKey = inInvoiceKey;
      // The NullLogger fallback lets every mLogger call run without a null check.
      mLogger = inLogger ?? new App.NullLogger();
    }

    private async Task LoadData()
    {
      mLogger.Log("InvoiceBuilder: Loading Invoice Data");
      // Invoice plans and clients are inner joins, so an invoice missing either returns no row.
      // Contracts is a left join, so an invoice without a contract still loads, with a null
      // contract key and number.
      string sql = "SELECT invoices.Status, FK_InvoicePlan, invoices.Number, invoices.FK_Clients, invoices.FK_Contracts, invoice_plans.Options," +
        "InvoiceDate, invoices.StartDate, invoices.EndDate, clients.Name AS ClientName, contracts.Number AS ContractNumber, clients.FK_Divisions " +
        "FROM invoices " +
        "INNER JOIN invoice_plans ON invoices.FK_InvoicePlan=invoice_plans.PK_Index " +
        "INNER JOIN clients ON clients.PK_Index=invoices.FK_Clients " +
        "LEFT JOIN contracts ON contracts.PK_Index=invoices.FK_Contracts WHERE " + PrimaryKey.WhereClauseForTable("invoices");
      var q = new Query(mConnMgr, sql, "invoices", false);
      mInvoiceKey.AddWhereParms(q);
      var dt = await q.RunAsync();
      q.Close();
      // Anything other than exactly one row leaves every property at its default and leaves
      // mCharges and mChargeOptions null.
      if (dt.Rows.Count != 1) return;

      var row = dt.Rows[0];
      Number = row["Number"] as string;
      Status = (Invoice.EStatus)(int)row["Status"];
      Options = (InvoicePlanSup.EOptions)(int)row["Options"];
      PlanKey = new PrimaryKey(row, "FK_InvoicePlan", PrimaryKey.EOwner.eUnknown);
      ClientName = row["ClientName"] as string;

      InvoiceDate = (DateTime)row["InvoiceDate"];
      PeriodStart = (DateTime)row["StartDate"];
      PeriodEnd = (DateTime)row["EndDate"];

      if (!row.IsNull("FK_Divisions")) DivisionKey = new PrimaryKey(row, "FK_Divisions", PrimaryKey.EOwner.eUnknown);
      if (!row.IsNull("FK_Clients")) ClientKey = new PrimaryKey(row, "FK_Clients", PrimaryKey.EOwner.eUnknown);
      if (!row.IsNull("FK_Contracts")) ContractKey = new PrimaryKey(row, "FK_Contracts", PrimaryKey.EOwner.eUnknown);
      if (!row.IsNull("ContractNumber")) ContractNumber = row["ContractNumber"] as string;

      // Each charge is wrapped in a BuiltCharge with an empty document list that PreFlight fills
      // later.
      var realCharges = await Charge.LoadChargesForInvoice(mConnMgr, mInvoiceKey);
      mCharges = new List<BuiltCharge>(realCharges.Count);
      foreach (var realCharge in realCharges)
      {
        var bc = new BuiltCharge(realCharge);
        mCharges.Add(bc);
      }

      // Loaded after the header because the query filters on PlanKey.
      await LoadChargeOptions();

      mLogger.Log("Load complete");
    }

    private async Task LoadChargeOptions()
    {
      mLogger.Log("Loading Charge Options");
      // ORDER BY Ordinal keeps the options, and therefore each charge's documents and pages, in
      // plan order.
      string sql = "SELECT invoice_plancharges.Type, Name, FK_TestFringeTypes, invoice_plancharges.Options, testfringetypes.Options AS FringeOptions, testfringetypes.FK_TestTypes, testfringetypes.FK_Clients, testfringetypes.FK_Contracts, testfringetypes.FK_PolyAuths " +
        "FROM invoice_plancharges " +
        "LEFT JOIN testfringetypes ON testfringetypes.PK_Index=invoice_plancharges.FK_TestFringeTypes " +
        "WHERE FK_InvoicePlans=@FK_InvoicePlans " +
        "ORDER BY Ordinal";
      var q = new Query(mConnMgr, sql, "invoice_plancharges", false);
      q.AddInputParameter("@FK_InvoicePlans", PlanKey);

      var dt = await q.RunAsync();
      q.Close();
      mChargeOptions = new ChargeOption[dt.Rows.Count];
      int co = 0;
      foreach (DataRow row in dt.Rows)
      {
        string name = "";
        var type = (HQ.Accounting.ChargeOption.EChargeOptionType)(int)row["Type"];
        // Only detail reports and fringe documents get a name. Any other type keeps an empty name,
        // which then shows up in a "Missing" error message.
        switch (type)
        {
          case HQ.Accounting.ChargeOption.EChargeOptionType.DetailReport:
            name = "Detail Report";
            break;
          case HQ.Accounting.ChargeOption.EChargeOptionType.DocumentFromFringe:
            name = row["Name"] as string;
            break;
        }

        #region Check Level

        var result = new ChargeOption(name, type)
        {
          TestFringeTypeKey = (row.IsNull("FK_TestFringeTypes")) ? null : new PrimaryKey(row, "FK_TestFringeTypes", PrimaryKey.EOwner.eUnknown),
          Options = (HQ.Accounting.ChargeOption.EChargeOptions)(int)row["Options"],
          FringeTypeOptions = (Tests.EFringeOptions)(row.IsNull("FringeOptions") ? 0 : (int)(long)row["FringeOptions"])
        };

        // The first non-null owner in this order wins: poly auth, contract, client, then test
        // type. For example, a fringe type with both FK_Contracts and FK_TestTypes set gets Level
        // eContract.
        if (!row.IsNull("FK_PolyAuths"))
        {
          result.Level = PrimaryKey.EOwner.ePolyAuth;
          result.LevelKey = new PrimaryKey(row, "FK_PolyAuths", PrimaryKey.EOwner.eUnknown);
        }
        else if (!row.IsNull("FK_Contracts"))
        {
          result.Level = PrimaryKey.EOwner.eContract;
          result.LevelKey = new PrimaryKey(row, "FK_Contracts", PrimaryKey.EOwner.eUnknown);
        }
        else if (!row.IsNull("FK_Clients"))
        {
          result.Level = PrimaryKey.EOwner.eClient;
          result.LevelKey = new PrimaryKey(row, "FK_Clients", PrimaryKey.EOwner.eUnknown);
        }
        else if (!row.IsNull("FK_TestTypes"))
        {
          result.Level = PrimaryKey.EOwner.eTestType;
          result.LevelKey = new PrimaryKey(row, "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
        }
        #endregion

        mChargeOptions[co++] = result;
      }
      mLogger.Log($"Found {co} Charge Options");
    }

    //-------------------------------------------------------------------------

    public async Task<bool> PreFlight()
    {
      // A passed result is cached, so a second call returns at once without rechecking and keeps
      // the existing Errors list. A failed result runs the whole check again.
      if (mPassedPreFlight) return mPassedPreFlight;
      mLogger.Log("Starting Preflight");
      Errors = new List<InvoiceError>();
      // With no charge options there is nothing to verify. This passes without attaching any
      // documents, so every charge later produces no pages.
      if (mChargeOptions == null || mChargeOptions.Length == 0)
      {
        mPassedPreFlight = true;
        return true;
      }
      string sql = "SELECT FK_TestFringeTypes, FK_Documents, DocFirstPage, DocLastPage FROM testfringe WHERE FK_TestResults=@FK_TestResults";
      // One Query object is reset and reused for every lookup in the loop and is closed once after
      // it.
      var q = new Query(mConnMgr, false);

      foreach (var bc in mCharges)
      {
        mLogger.Log("Verifying Charge: " + bc.Charge.Comments);

        // A null amount is recorded as an error, but checking of the charge's documents continues.
        if (bc.Charge.Amount == null)
        {
          var err = new InvoiceError("Invalid Amount", bc.Charge);
          Errors.Add(err);
          mLogger.Debug($"Error: {err.Descr}");
        }

        #region Get the Test Result Key for this Charge

        var charge = bc.Charge;
        PrimaryKey polyauth = null;
        PrimaryKey testtype = null;
        PrimaryKey testresultKey = null;
        // The charge's reference is resolved to a test result key. A test series maps to its
        // top-level result (ParentTest IS NULL) and must match exactly one row. A badge maps
        // through its FK_TestSeries to a testresults row. Only the test-series path fills polyauth
        // and testtype.
        switch (charge.ReferenceOwner)
        {
          case PrimaryKey.EOwner.eTestSeries:
            {
              string sql2 = "SELECT testresults.PK_Index, FK_TestTypes, FK_PolyAuths FROM testseries INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index AND ParentTest IS NULL WHERE " + PrimaryKey.WhereClauseForTable("testseries");
              q.Reset(sql2);
              charge.ReferenceKey.AddWhereParms(q);
              var dt2 = q.Run();
              if (dt2.Rows.Count == 1)
              {
                var row = dt2.Rows[0];
                testresultKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                polyauth = new PrimaryKey(row, "FK_PolyAuths", PrimaryKey.EOwner.eUnknown);
                testtype = new PrimaryKey(row, "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
              }
            }
            break;
          case PrimaryKey.EOwner.eBadge:
            {
              var testSeriesKey = Query.QuickQuery(mConnMgr, charge.ReferenceKey, "badges", "FK_TestSeries", testresultKey);
              if (testSeriesKey != null) testresultKey = Query.QuickQuery(mConnMgr, "FK_TestSeries", testSeriesKey, "testresults", "PK_Index", testresultKey);
            }
            break;
        }
        #endregion

        // Charges with any other owner, or whose test result was not found, are skipped with only
        // a warning. Their Docs list stays empty and they add no pages.
        if (testresultKey == null)
        {
          mLogger.Warning("Charge has no testseries reference");
          continue;
        }

        q.Reset(sql);
        q.AddInputParameter("@FK_TestResults", testresultKey);
        // Fetches every fringe row recorded for this test result, with its document key and
        // optional page range.
        System.Data.DataTable dataTable = await q.RunAsync();
        mLogger.Log("Validating charge options");
        foreach (var option in mChargeOptions)
        {
          // Options without a fringe type, such as the detail report, are attached to every charge
          // with no document or page range.
          if (option.TestFringeTypeKey == null)
          {
            //-------------------------------------------------------------------------
            var doc = new ChargeOptionDoc(option, null, null, null);
            bc.Docs.Add(doc);
            //-------------------------------------------------------------------------
            continue;
          }
          var found = false;
          // The first fringe row whose type matches the option supplies the document and its page
          // range, and the rest are ignored.
          foreach (DataRow row in dataTable.Rows)
          {
            var testFringeTypeKey = new PrimaryKey(row, "FK_TestFringeTypes", PrimaryKey.EOwner.eUnknown);
            if (option.TestFringeTypeKey == testFringeTypeKey)
            {
              found = true;
              //-------------------------------------------------------------------------
              var doc = new ChargeOptionDoc(option, new PrimaryKey(row, "FK_Documents", PrimaryKey.EOwner.eUnknown), row.IsNull("DocFirstPage") ? null : (int?)((int)row["DocFirstPage"]), row.IsNull("DocLastPage") ? null : (int?)((int)row["DocLastPage"]));
              bc.Docs.Add(doc);
              //-------------------------------------------------------------------------
              break;
            }
          }

          if (!found)
          {
            // A missing document is an error only when its fringe type carries eMandatory and the
            // option's level matches this charge. For example, with Level eClient, LevelKey 5 and
            // ClientKey 7, required becomes false and no error is added.
            bool required = ((option.FringeTypeOptions & Tests.EFringeOptions.eMandatory) != 0);
            if (required)
            {
              switch (option.Level)
              {
                case PrimaryKey.EOwner.eTestType:
                  required = (testtype == option.LevelKey);
                  break;
                case PrimaryKey.EOwner.eClient:
                  required = (ClientKey == option.LevelKey);
                  break;
                case PrimaryKey.EOwner.eContract:
                  required = (ContractKey == option.LevelKey);
                  break;
                case PrimaryKey.EOwner.ePolyAuth:
                  required = (polyauth == option.LevelKey);
                  break;
              }
            }
            if (required)
            {
              var err = new InvoiceError("Missing " + option.Name, charge);
              Errors.Add(err);
              mLogger.Log($"Error: {err.Descr}");
            }
          }
        }
        polyauth = null;
        testtype = null;
      }
      q.Close();

      // Passes when there were no errors, or when the plan sets IgnoreErrors. In both cases the
      // errors stay in Errors for the caller.
      mPassedPreFlight = (Errors.Count == 0) || ((this.Options & InvoicePlanSup.EOptions.IgnoreErrors) != 0);
      string passed = (mPassedPreFlight) ? "Passed" : "Failed";
      mLogger.Log("Preflight complete: " + passed);

      return mPassedPreFlight;
    }

    //-------------------------------------------------------------------------

    private async Task<List<Destination>> LoadDestinations()
    {
      // Rebuilds mDestinations from scratch on every call, in whatever order the query returns the
      // rows.
      mLogger.Log("Loading Destinations");
      mDestinations = new List<Destination>();
      string sql = "SELECT Owner, OwnerKey FROM invoice_plandests WHERE FK_InvoicePlans=@FK_InvoicePlans";
      var q = new Query(mConnMgr, sql, "invoice_plandests", false);
      q.AddInputParameter("@FK_InvoicePlans", PlanKey);
      var dt = await q.RunAsync();
      q.Close();

      foreach (DataRow row in dt.Rows)
      {
        var dest = new Destination((HQ.Accounting.ChargeOption.EDestinationOptions)(int)row["Owner"], new PrimaryKey(row, "OwnerKey", PrimaryKey.EOwner.eUnknown));
        mDestinations.Add(dest);
      }
      mLogger.Log($"Loaded {mDestinations.Count} destinations");
      return mDestinations;
    }

    //-------------------------------------------------------------------------

    public async Task<bool> CreateInvoice(bool forReview)
    {
      mLogger.Log($"Creating invoice: {mInvoiceKey}");
      // The status is read fresh from the database rather than from the Status property loaded
      // earlier, so a change since Create is seen. Only Open and Ready invoices are built; every
      // other status falls through to the invalid-state error at the end.
      var checkState = Invoice.CurrentStatus(mConnMgr, mInvoiceKey);
      switch (checkState)
      {
        case Invoice.EStatus.Open:
        case Invoice.EStatus.Ready:
          if (!mPassedPreFlight)
          {
            await PreFlight();
            if (!mPassedPreFlight)
            {
              mLogger.Log("Preflight failed; Re-opening invoice");
              // A Ready invoice that fails preflight is set back to Open before returning false.
              if (checkState != Invoice.EStatus.Open) Invoice.MarkOpen(mConnMgr, mInvoiceKey);
              return false;
            }
          }

          await LoadDestinations();
          bool shouldPrint = false;
          // Review runs never print; they also skip storing, emailing and marking Prepared further
          // down.
          if (!forReview)
          {
            foreach (var dest in mDestinations)
            {
              if (dest.Owner == HQ.Accounting.ChargeOption.EDestinationOptions.Printer)
              {
                shouldPrint = true; // We need to know about printing before processing the charge report
                break;
              }
            }
          }
          if (shouldPrint) mLogger.Log("Printing is activated");

          var pdf = new PdfDocument();
          // The folder is relative to the current directory. Each invoice's folder is deleted and
          // recreated, so part files from an earlier run are removed.
          var invoicesDir = new DirectoryInfo("Invoices");
          if (!invoicesDir.Exists) invoicesDir.Create();
          invoicesDir = new DirectoryInfo(invoicesDir.FullName + "\\" + Number);
          if (!invoicesDir.Exists)
            invoicesDir.Create();
          else
          {
            invoicesDir.Delete(true);
            invoicesDir.Create();
          }
          // Parts are named Part_1.pdf, Part_2.pdf and so on, and a merged result is named
          // Part_FULL.pdf.
          string fnb = invoicesDir.FullName + "\\Part_";
          int part = 1;
          string fn = $"{fnb}{part}.pdf";
          mLogger.Debug("Temp location: " + fn);

          // When the plan asks for it, the charge report goes first, ahead of every charge's
          // pages.
          bool chargereport = ((Options & InvoicePlanSup.EOptions.PrintChargeReport) != 0);

          if (chargereport)
          {
            try
            {
              var charges = CreateChargeReport();
              pdf.Append(charges);
              if (shouldPrint)
              {
                mLogger.Log("Printing Charge Report");
                // A stand-alone option is built for the report so Print can read Duplex and find
                // no page range, which prints the whole report. It prints two copies to each
                // destination, and Print ignores destinations that are not printers.
                var d = new ChargeOptionDoc(new ChargeOption("Charge Report", HQ.Accounting.ChargeOption.EChargeOptionType.ChargeReport)
                {
                  Options = HQ.Accounting.ChargeOption.EChargeOptions.Duplex
                }, null, null, null);
                foreach (var dest in mDestinations)
                {
                  Print($"{AccountingLocalization.s_Invoice} {Number} - {AccountingLocalization.s_ChargeReport}", charges, dest, d, null, 2);
                }
              }

              pdf.Save(fn);
              this.Dispose();
            }
            catch(Exception ex)
            {
              // A failed charge report is logged and recorded as an error, and the charges are
              // still built.
              mLogger.Error(ex, "Could not print Charge Report for " + Number);
              Errors.Add(new InvoiceError(AccountingLocalization.s_FailedCR, null));
            }
          }
          foreach (var charge in mCharges)
          {
            try
            {
              // CreateCharge returns null when none of the charge's documents produced a page;
              // such a charge adds nothing.
              var p = await CreateCharge(charge, shouldPrint);
              if (p != null)
              {
                pdf.Append(p);

                // The part is saved after every charge so its size on disk can be checked.
                pdf.Save(fn);
                this.Dispose();
                var fi = new FileInfo(fn);
                // The limit is 2 × 1024 × 1024 × 10 = 20,971,520 bytes (20 MiB). Once the current
                // part reaches it, the part is closed and the next charge starts Part_2, Part_3
                // and so on.
                if (fi.Length >= (2 * 1024 * 1024 * 10))
                {
                  pdf.Close();
                  pdf = new PdfDocument();
                  part++;
                  fn = $"{fnb}{part}.pdf";
                  mLogger.Debug("Temp location: " + fn);
                }
              }
            }
            catch(Exception ex)
            {
              mLogger.Error(ex, $"Could not create charge {charge.Charge.Key}");
              Errors.Add(new InvoiceError(AccountingLocalization.s_ChargeError, charge.Charge));
            }
          }

          // Several parts are merged from their saved files into Part_FULL.pdf. With a single
          // part, pdf is still the document last saved as Part_1.pdf.
          if (part > 1)
          {
            pdf.Close();
            string[] names = new string[part];
            // Parts are numbered from 1 and the array from 0; with part = 3 the array holds Part_1
            // through Part_3.
            for (int p = 1; p <= part; p++)
            {
              names[p - 1] = $"{fnb}{p}.pdf";
            }
            pdf = PdfDocument.Merge(names);
            pdf.Save(fnb + "FULL.pdf");
          }
          
          PDF = pdf;
          mOpenPDFs.Add(pdf);

          if (!forReview)
          {
            mLogger.Log("Creation Complete; Sending invoice to additional destinations");
            // The finished PDF is turned into a byte array once, and the same bytes are stored and
            // attached to every email.
            var ms = new MemoryStream();
            pdf.Save(ms);
            byte[] data = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(data, 0, (int)ms.Length);
            ms.Close();
            string invoiceName = $"Invoice {InvoiceDate.ToShortDateString()} {ClientName}.pdf";
            PrimaryKey dockey = null;
            if (part == 1)
            {
              // Do not save compound documents to the documents DB
              try
              {
                mLogger.Log("Saving invoice to documents: " + invoiceName);
                // A storage failure is only logged. dockey then stays null and the invoice is
                // still sent and marked Prepared.
                dockey = await SaveToDocuments(invoiceName, data);
              }
              catch(Exception ex)
              {
                mLogger.Error(ex, "Could not save invoice to documents");
              }
            }

            // Send handles only user and contact destinations; printers were already served while
            // the parts were built.
            foreach (var dest in mDestinations)
            {
              Send(data, invoiceName, dest);
            }
            // The stored document key is recorded with the status change. It is null for a
            // multi-part invoice or after a failed save.
            Invoice.MarkPrepared(mConnMgr, mInvoiceKey, dockey);
            mLogger.Log("Creation complete; invoice has been marked Prepared");
          }
          else
          {
            mLogger.Log("Creation complete");
          }

          return true;
      }

      // Errors can still be null here because PreFlight runs only for Open or Ready invoices.
      if (Errors == null) Errors = new List<InvoiceError>();
      var err = new InvoiceError($"{AccountingLocalization.s_InvalidState}: {checkState}", null);
      Errors.Add(err);
      mLogger.Log($"Error: {err.Descr}");
      return false;
    }

    private PdfLoadedDocument CreateChargeReport()
    {
      mLogger.Log("Creating Charge Report");
      // The report range starts as the invoice period and widens to cover every charge. An earlier
      // charge moves start back to that charge's midnight. A later charge moves end to the
      // midnight after it, so a charge at 14:00 the day after the period end pushes end to
      // midnight two days after the period end.
      DateTime start = PeriodStart;
      DateTime end = PeriodEnd;
      foreach (var charge in mCharges)
      {
        var chargeDate = charge.Charge.ChargeDate;
        if (chargeDate < start) start = chargeDate.Date;
        if (chargeDate > end) end = chargeDate.Date.AddDays(1);
      }
      var options = new Badges.SChargeReportOptions()
      {
        mStartDate = start,
        mEndDate = end,
        mIncludeBillingRates = false,
        mIncudePaidEntries = false,
        mChargeEntries = new List<PrimaryKey>()
      };
      // The report is limited to exactly this invoice's charges by their keys, with billing rates
      // and paid entries left out.
      foreach (var charge in mCharges)
      {
        options.mChargeEntries.Add(charge.Charge.Key);
      }

      var stream = Badges.SaveChargeReport(mConnMgr, options, DivisionKey);
      var doc = new PdfLoadedDocument(stream);
      doc.DocumentInformation.Title = AccountingLocalization.s_ChargeReport;
      // The report stream is closed with the document, and the document is tracked so Dispose
      // closes it.
      doc.DisposeOnClose(stream);
      mOpenPDFs.Add(doc);
      mLogger.Log("Charge Report complete");
      return doc;
    }

    private void Send(byte[] data, string inName, Destination dest)
    {

      // Printer destinations, and any other owner, do nothing here.
      switch (dest.Owner)
      {
        case HQ.Accounting.ChargeOption.EDestinationOptions.User:
          SendToUser(data, inName, dest.OwnerKey);
          break;
        case HQ.Accounting.ChargeOption.EDestinationOptions.Contact:
          SendToContact(data, inName, dest.OwnerKey);
          break;
      }
    }

    private void SendToUser(byte[] data, string inName, PrimaryKey key)
    {
      mLogger.Log("Looking up user");
      // A user with no email gives a null or empty address, which SendEmail skips.
      var addr = Query.QuickQuery(mConnMgr, key, "users", "Email", (string)null);
      SendEmail(data, inName, addr);
    }

    private void SendToContact(byte[] data, string inName, PrimaryKey key)
    {
      mLogger.Log("Looking up contact");
      // A contact can have several email rows, and each address gets its own copy of the invoice.
      var sql = "SELECT Address FROM contacts INNER JOIN emails ON contacts.PK_Index=emails.FK_Contacts WHERE " + PrimaryKey.WhereClauseForTable("contacts");
      var q = new Query(mConnMgr, sql, "contacts", false);
      key.AddWhereParms(q);
      var dt = q.Run();
      q.Close();
      foreach (System.Data.DataRow row in dt.Rows)
        SendEmail(data, inName, row["Address"] as string);
    }

    private void SendEmail(byte[] data, string inName, string addr)
    {
      // An empty address is skipped silently, with no error recorded.
      if (string.IsNullOrEmpty(addr))
      {
        return;
      }
      mLogger.Log($"Sending invoice to {addr}: {inName}");
      // The HTML body shows the invoice date with full default formatting and the period with
      // short dates. ContractNumber is blank for invoices without a contract.
      string body = "<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Transitional//EN' 'http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd'>" +
  "<html xmlns='http://www.w3.org/1999/xhtml' >" +
  "<style>table { border: 1px solid black; border-collapse: collapse; }td { border: 1px solid grey; }</style>" +
      "<head>" +
          "    <title>Invoice</title>" +
      "</head>" +
      "<body>" +
          "    <form id='headerimage' action=''>" +
              "        <table cellpadding='0' cellspacing='0' background='https://portal.example/images/hback.gif' style='width: 100%; height: 100px'>" +
                  "            <tr>" +
                      "                <td width='100' style='border:none;'> <img src='https://portal.example/images/hleft.gif' width='411px' alt='' style='height:100px' />  </td>" +
                      "                <td width='90%'> </td>" +
                  "            </tr>" +
              "        </table>" +
          "    </form>" +
          "<p>Thank you for choosing Harbor Point Testing, Inc. The invoice is attached</p>" +
          "<p>For more information or to be removed from this list, please reply to this email.</p>" +
          "<table>" +
             $"  <tr><td><b>Invoice Date</b></td><td>{InvoiceDate}</td></tr>" +
             "  <tr><td><b>Invoice Number</b></td><td>" + Number + "</td></tr>" +
             $"  <tr><td><b>Invoice Period</b></td><td>{PeriodStart.ToShortDateString()} - {PeriodEnd.ToShortDateString()}</td></tr>" +
             "  <tr><td><b>Client</b></td><td>" + ClientName + "</td></tr>" +
             "  <tr><td><b>Contract</b></td><td>" + ContractNumber + "</td></tr>" +
          "</table></body></html>";
      var message = new MailMessage("accounting@portal.example", addr, $"Invoice {Number} - {ClientName} [{ContractNumber}]", body);
      message.IsBodyHtml = true;
      // Each email wraps the shared bytes in its own MemoryStream at position 0, so attachments do
      // not share a read position.
      var att = new Attachment(new MemoryStream(data) { Position = 0 }, inName);
      att.ContentType = new System.Net.Mime.ContentType("application/pdf");
      message.Attachments.Add(att);
      EmailManager.Send(mConnMgr, mLogger, message);
      mLogger.Log("Invoice sent");
    }

    /// <summary>
    /// Prints one loaded PDF to a printer destination in grayscale, using the option's duplex flag
    /// and page range. The page range and document are held in the mPrint_ fields, which
    /// Pd_PrintPage reads while prndoc.Print() runs, so only one print job can be in progress at a
    /// time.
    /// </summary>
    private void Print(string inName, PdfLoadedDocument pdf, Destination dest, ChargeOptionDoc d, Charge inCharge, short inCopies = 1)
    {
      if (dest.Owner != HQ.Accounting.ChargeOption.EDestinationOptions.Printer) return;
      bool duplex = (d.ChargeOption.Options & HQ.Accounting.ChargeOption.EChargeOptions.Duplex) != 0;
      var q = dest.Printer(mConnMgr);
      if (q == null)
      {
        mLogger.Error("Could not load printer");
        return;
      }
      mLogger.Debug("Printing '" + inName + $"' to {q.Name}");
      PrintDocument prndoc = new PrintDocument();
      prndoc.DocumentName = inName;
      prndoc.BeginPrint += new PrintEventHandler(Pd_BeginPrint);
      prndoc.PrintPage += new PrintPageEventHandler(Pd_PrintPage);
      prndoc.EndPrint += new PrintEventHandler(Pd_EndPrint);
      prndoc.PrinterSettings = q.PageSettings.PrinterSettings;
      prndoc.PrinterSettings.Copies = inCopies;
      prndoc.DefaultPageSettings = q.PageSettings;
      prndoc.DefaultPageSettings.Color = false;
      prndoc.PrinterSettings.Duplex = (duplex) ? Duplex.Vertical : Duplex.Simplex;
      mPrint_PDF = pdf;
      // The range is clamped to the document: with StartPage 2, EndPage 10 and a 5-page PDF, pages
      // 2 through 4 are printed.
      mPrint_CurPage = d.StartPage ?? 0;
      mPrint_LastPage = d.EndPage ?? (pdf.Pages.Count - 1);
      if (mPrint_LastPage >= pdf.Pages.Count) mPrint_LastPage = pdf.Pages.Count - 1;
      try
      {
        prndoc.Print();
      }
      catch (Exception e)
      {
        mLogger.Error(e, "Error printing document: " + inName);
        // A failed job is logged and added to Errors under the charge being printed, and the
        // invoice carries on.
        Errors.Add(new InvoiceError($"{AccountingLocalization.s_ErrPrinting} {inName}", inCharge));
      }
      // Cleared so the page handler cannot reach this document after the job ends.
      mPrint_PDF = null;
      prndoc.Dispose();
    }

    /// <summary>
    /// A no-op handler; all setup happens in Print before the job starts.
    /// </summary>
    private void Pd_BeginPrint(object sender, PrintEventArgs e)
    {
      return;
    }

    /// <summary>
    /// A no-op handler; cleanup happens in Print after prndoc.Print() returns.
    /// </summary>
    private void Pd_EndPrint(object sender, PrintEventArgs e)
    {
      return;
    }

    /// <summary>
    /// The shared print cursor: the next zero-based page to render, the last page to render, and
    /// the document being printed.
    /// </summary>
    int mPrint_CurPage;
    int mPrint_LastPage;
    PdfLoadedDocument mPrint_PDF;

    /// <summary>
    /// Renders the current page as an image at the printer's resolution and stretches it over the
    /// printable area. The cursor is advanced before the compare: with CurPage 4 and LastPage 4 it
    /// becomes 5 and HasMorePages turns false.
    /// </summary>
    private void Pd_PrintPage(object sender, PrintPageEventArgs e)
    {
      try
      {
        var printbmap = mPrint_PDF.ExportAsImage(mPrint_CurPage, e.Graphics.DpiX, e.Graphics.DpiY);
        e.Graphics.PageUnit = GraphicsUnit.Pixel;
        var rect = e.Graphics.VisibleClipBounds;
        e.Graphics.DrawImage(printbmap, rect);

        printbmap.Dispose();
        e.HasMorePages = (++mPrint_CurPage <= mPrint_LastPage);
      }
      catch (Exception ex)
      {
        mLogger.Error(ex, $"Error printing page {mPrint_CurPage}");
        // A page failure ends the job at that page and records an error with no charge attached.
        Errors.Add(new InvoiceError($"{AccountingLocalization.s_ErrPrintingPage} {mPrint_CurPage} of {mPrint_PDF.DocumentInformation.Title}", null));
        e.HasMorePages = false;
      }
    }

    /// <summary>
    /// Stores the invoice bytes as a document owned by the invoice, with no user or division.
    /// </summary>
    private async Task<PrimaryKey> SaveToDocuments(string inName, byte[] data)
    {
      mLogger.Log("Saving to documents: " + inName);
      var sql = "INSERT INTO documents SET Descr=@Descr, FK_DocTypes=@FK_DocTypes, FK_Users=@FK_Users, FK_Divisions=@FK_Divisions," +
        "Filename=@Filename, FileDate=@FileDate, FileData=@FileData, Owner=@Owner, OwnerKey=@OwnerKey";
      var q = new NonQuery(mConnMgr, sql);
      // The document type comes from the "InvoiceDocType" server setting. A null or empty value
      // stores a null type instead.
      var str = mConnMgr.GetServerValue("InvoiceDocType", "39", false);
      if (str != null && str.Length > 0)
        q.AddInputParameter("@FK_DocTypes", str);
      else
        q.AddInputParameter("@FK_DocTypes", (PrimaryKey)null);
      q.AddInputParameter("@Descr", $"Invoice generated {DateTime.Now}");
      q.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eInvoice);
      q.AddInputParameter("@OwnerKey", mInvoiceKey);
      q.AddInputParameter("@FK_Users", (PrimaryKey)null);
      q.AddInputParameter("@FK_Divisions", (PrimaryKey)null);
      q.AddInputParameter("@Filename", inName);
      q.AddInputParameter("@FileDate", DateTime.Now);
      q.AddInputParameter("@FileData", data);
      // The value returned by the insert becomes the new document's key, which CreateInvoice
      // passes to MarkPrepared.
      var result = await q.RunAsync("documents");
      q.Close();
      return result;
    }

    //-------------------------------------------------------------------------

    private async Task<PdfLoadedDocument> CreateCharge(BuiltCharge inCharge, bool inPrint)
    {
      mLogger.Log("Creating Charge: " + inCharge.Charge.Comments);
      var result = new PdfDocument();
      mOpenPDFs.Add(result);
      // One Query is reset for each document lookup and is closed after the loop.
      string sql = "SELECT FileName, FileData FROM documents WHERE " + PrimaryKey.WhereClause;
      var q = new Query(mConnMgr, false);

      foreach (var d in inCharge.Docs)
      {
        if (d.ChargeOption.Type == HQ.Accounting.ChargeOption.EChargeOptionType.DetailReport)
        {
          switch (inCharge.Charge.ReferenceOwner)
          {
            case PrimaryKey.EOwner.eTestSeries:
              {
                mLogger.Log("Creating detail report for polygraph");
                var fileStream = await PolygraphDetail.SaveDetailReport(mConnMgr, inCharge.Charge.ReferenceKey, CLang.Default);
                var loadedDoc = new PdfLoadedDocument(fileStream);
                loadedDoc.DocumentInformation.Title = inCharge.Charge.Comments;
                // The whole detail report is appended; the option's page range is not applied
                // here. Because a detail-report option has no page range, Print also prints every
                // page.
                result.Append(loadedDoc);
                mOpenPDFs.Add(loadedDoc);
                loadedDoc.DisposeOnClose(fileStream);
                // This break leaves the switch, skipping printing for review runs or when no
                // printer is configured.
                if (!inPrint) break;
                foreach (var dest in mDestinations)
                {
                  Print($"Invoice {Number} - {inCharge.Charge.Comments}", loadedDoc, dest, d, inCharge.Charge);
                }
              }
              break;

            case PrimaryKey.EOwner.eBadge:
              {
                // Badge charges get no detail report; only an error is logged and no pages are
                // added.
                mLogger.Error("TODO - Creating detail report for badge");
              }
              break;
          }
          // Detail-report options never reach the fringe-document branch below.
          continue;
        }

        if (d.ChargeOption.Type == HQ.Accounting.ChargeOption.EChargeOptionType.DocumentFromFringe)
        {
          mLogger.Log($"Creating document: {d.DocumentKey.Index}");
          q.Reset(sql);
          d.DocumentKey.AddWhereParms(q);
          var lookup = await q.RunAsync();
          // A missing or duplicated document row is logged and skipped, with no InvoiceError, so
          // preflight can pass while pages are still missing.
          if (lookup.Rows.Count != 1)
          {
            mLogger.Error($"Failed to load document: {d.DocumentKey.Index}");
            continue;
          }

          var lookupRow = lookup.Rows[0];
          if (lookupRow.IsNull("FileData"))
          {
            mLogger.Error("No data found");
            continue;
          }

          mLogger.Debug("Document query succeeded");

          string filename = lookupRow["FileName"] as string;
          mLogger.Log("Filename: " + filename);
          // The extension is lowercased so that ".PDF" and ".pdf" choose the same loader.
          string filetype = Path.GetExtension(filename).ToLower();
          byte[] fileData = (byte[])lookupRow["FileData"];
          mLogger.Debug($"FileData: {fileData.Length} bytes");
          PdfLoadedDocument loadedPDF = null;
          try
          {
            switch (filetype)
            {
              case ".pdf":
                loadedPDF = LoadPDF(fileData, d, filename);
                break;

              case ".eml":
              case ".msg":
                loadedPDF = LoadEML(fileData, d, filetype, filename);
                break;

              default:
                mLogger.Error("Unsupported document format: " + filetype);
                break;
            }

            if (loadedPDF != null)
            {
              // Page bounds are zero-based and clamped to the document: with StartPage null,
              // EndPage 7 and a 3-page file, pages 0 to 2 are imported.
              int pageNo = d.StartPage ?? 0;
              int lastPage = loadedPDF.Pages.Count - 1;
              int endPage = d.EndPage ?? lastPage;
              if (endPage > lastPage) endPage = lastPage;
              mLogger.Debug($"Pages: {pageNo}-{endPage}");
              // A page that fails to import stops the rest of the range, but the pages already
              // imported stay in the result.
              try
              {
                while (pageNo <= endPage) result.ImportPage(loadedPDF, pageNo++);
              }
              catch (Exception error)
              {
                mLogger.Error(error, $"Failed to load page {pageNo} of {loadedPDF.Pages.Count} for document {filename}:{d.DocumentKey.Index}");
              }
            }
          }
          catch (Exception error)
          {
            mLogger.Error(error, "Failed to load document");
            // A document that fails to load or convert is skipped, and it is not printed.
            continue;
          }
          mLogger.Log("Document load complete");

          // Printing uses the same loaded document and page range as the import, so the printed
          // pages match the invoice pages.
          if (inPrint && loadedPDF != null)
          {
            mLogger.Log("Printing document");
            foreach (var dest in mDestinations)
            {
              Print($"Invoice {Number} - {inCharge.Charge.Comments}", loadedPDF, dest, d, inCharge.Charge);
            }
          }
        }
      }

      q.Close();

      // An empty result is closed at once, and null tells CreateInvoice to add nothing for this
      // charge.
      if (result.Pages.Count == 0)
      {
        mLogger.Log("Charge creation complete; no document created");
        result.Close();
        return null;
      }

      var resultMemStream = new System.IO.MemoryStream();
      result.Save(resultMemStream);
      resultMemStream.Position = 0;

      var loadedResult = new PdfLoadedDocument(resultMemStream);
      loadedResult.DocumentInformation.Title = $"Invoice {Number}";
      mOpenPDFs.Add(loadedResult);
      // The memory stream closes with the reloaded document, which is tracked so Dispose closes
      // it.
      loadedResult.DisposeOnClose(resultMemStream);
      mLogger.Log("Charge creation complete");
      return loadedResult;
    }

    /// <summary>
    /// Loads a stored PDF from its bytes, titles it with its filename and tracks it for Dispose.
    /// </summary>
    private PdfLoadedDocument LoadPDF(byte[] data, ChargeOptionDoc d, string inName)
    {
      mLogger.Log($"Loading PDF: {d.DocumentKey.Index}");
      var loadedPDF = new PdfLoadedDocument(data);
      loadedPDF.DocumentInformation.Title = inName;
      mOpenPDFs.Add(loadedPDF);
      return loadedPDF;
    }

    private PdfLoadedDocument LoadEML(byte[] data, ChargeOptionDoc d, string inExt, string inName)
    {
      mLogger.Log($"Loading EML: {d.DocumentKey.Index}");
      // Email files are turned into HTML by MsgReader and then rendered to a Letter-size PDF by
      // the Blink engine.
      HtmlToPdfConverter htmlConverter = new HtmlToPdfConverter(HtmlRenderingEngine.Blink);
      BlinkConverterSettings settings = new BlinkConverterSettings();
      settings.PdfPageSize = PdfPageSize.Letter;
      // Sets the viewport width to the page width (cast to int) and keeps the default viewport
      // height.
      settings.ViewPortSize = new Size((int)settings.PdfPageSize.Width, settings.ViewPortSize.Height);
      // The Blink binaries are looked up under runtimes\win-x64\native below the current
      // directory.
      settings.BlinkPath = Path.Combine(Environment.CurrentDirectory, @"runtimes\win-x64\native");
      htmlConverter.ConverterSettings = settings;
      var msgPath = Path.Combine(settings.TempPath, "msg");
      var msgDir = new DirectoryInfo(msgPath);
      if (!msgDir.Exists) msgDir.Create();
      MsgReader.Reader reader = new MsgReader.Reader();
      // The bytes are written to msg.eml or msg.msg, matching the extension, in a "msg" folder
      // under the converter's temp path.
      var inputMSGPath = Path.Combine(msgPath, "msg" + inExt);
      FileStream inputMSGStream = new FileStream(inputMSGPath, FileMode.Create);
      inputMSGStream.Write(data, 0, data.Length);
      inputMSGStream.Close();
      // Reads the first file MsgReader reports from the extraction as the HTML to convert.
      StreamReader streamReader = new StreamReader(reader.ExtractToFolder(inputMSGPath, msgPath)[0]);
      string htmlData = streamReader.ReadToEnd();
      streamReader.Close();
      // The extraction folder is the base URL, so files extracted next to the HTML can be resolved
      // during rendering.
      var pdf = htmlConverter.Convert(htmlData, "file://" + msgPath);
      var pdfStream = new MemoryStream();
      pdf.Save(pdfStream);
      pdfStream.Position = 0;
      // The PDF is reloaded from memory, so the temp folder can be deleted right after.
      var loadedPDF = new PdfLoadedDocument(pdfStream);
      loadedPDF.DisposeOnClose(pdfStream);
      loadedPDF.DocumentInformation.Title = inName;
      msgDir.Delete(true);
      mOpenPDFs.Add(loadedPDF);
      mLogger.Log("EML conversion complete");
      return loadedPDF;
    }

    //-------------------------------------------------------------------------

    public void Dispose()
    {
      // Each tracked document is closed and any exception is ignored, so one failing close does
      // not stop the rest.
      foreach (var p in mOpenPDFs)
      {
        try { p?.Close(); }
        catch { }
      }

      foreach (var st in mOpenStreams)
      {
        try { st?.Close(); }
        catch { }
      }
      // The lists are cleared, so a later call only closes documents opened since this one.
      mOpenPDFs.Clear();
      mOpenStreams.Clear();
    }
  }

}
