/*
 * Exports payroll, equipment, employee and client contract data from the database into CSV files
 * on the current user's desktop, overwriting any file of the same name. Each export runs its
 * queries through Query and writes fields with Utilities.WriteCSVField and Utilities.EndCSVRecord.
 * The client export is the most involved. ExportSitesToCSV builds one ContractLineItem per client,
 * and GetLineItemDataForExport recursively hangs contracts, sites, posts, shifts and assignments
 * beneath it. Each node gets rates from GetRates, weekly hours from GetLineItemScheduleForExport,
 * and its dates, address and requirements. ExportData then walks the finished tree and writes one
 * line per qualifying node.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;

namespace HQ.App
{
  partial class Importers
  {
    /// <summary>
    /// Writes the payroll rows of every batch whose payroll starts on inPayPeriodStart, splitting
    /// them by their Week column into PayrollData1.csv and PayrollData2.csv. Nothing is written,
    /// and no file is created, when no batch matches.
    /// </summary>
    static void ExportPayrollData(ConnMgr inConnMgr, DateTime inPayPeriodStart)
    {
      // Get the list of pays periods for the given start
      string sql = "SELECT acct_prbatches.PK_Index"
      + " FROM acct_payroll INNER JOIN acct_prbatches"
      +" ON acct_payroll.PK_Index=acct_prbatches.FK_Payroll"
      + " WHERE StartDate=@StartDate";

      // The same Query object is reused for the second query through Reset, so it is closed only
      // after both queries have run.
      Query q = new Query(inConnMgr, sql, "acct_payroll", false);
      q.AddInputParameter("@StartDate", inPayPeriodStart);
      DataTable table = q.Run();
      // The batch keys become a list string that is pasted straight into the IN clause of the next
      // query.
      string list = PrimaryKey.BuildList(table);

      // A list shorter than three characters is treated as holding no batch keys, and the method
      // returns before any file is touched.
      if(list.Length<3) return;

      // The following query produces a set of rows that will be split
      // into two weeks
      sql = "SELECT sch_payrolldata.*, employees.*, divisions.Prefix"
      + " FROM sch_payrolldata INNER JOIN employees ON employees.PK_Index=sch_payrolldata.FK_Employees"
      + " INNER JOIN acct_prbatches ON acct_prbatches.PK_Index=sch_payrolldata.FK_Batch"
      + " INNER JOIN divisions ON acct_prbatches.FK_Divisions=divisions.PK_Index"
      + " WHERE sch_payrolldata.FK_Batch IN " + list
      + " ORDER BY employees.EmployeeID, Week";

      // Get the data
      q.Reset(sql);
      // Rows come back ordered by employee ID and then week, so each output file lists employees
      // in ID order.
      table = q.Run();
      q.Close();

      // Create the output files
      string[] filenames = new string[2];
      // Both paths are built from the desktop folder plus a fixed file name.
      filenames[0] = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\PayrollData1.csv";
      filenames[1] = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\PayrollData2.csv";

      // FileMode.Create truncates an existing file, so each run replaces the previous export.
      FileStream[] fstreams = 
      {
          new FileStream( filenames[0], FileMode.Create ),
          new FileStream( filenames[1], FileMode.Create )
      };

      StreamWriter[] fouts = 
      { 
          new StreamWriter( fstreams[0] ),
          new StreamWriter( fstreams[1] )
      };

      // Both files get the same fourteen-column header, and the data loop below must write the
      // columns in this same order.
      Utilities.WriteCSVField(fouts[0], "Division", false);
      Utilities.WriteCSVField(fouts[0], "Employee ID", false);
      Utilities.WriteCSVField(fouts[0], "Last Name", false);
      Utilities.WriteCSVField(fouts[0], "First Name", false);
      Utilities.WriteCSVField(fouts[0], "Middle Name", false);
      Utilities.WriteCSVField(fouts[0], "Regular Hours", false);
      Utilities.WriteCSVField(fouts[0], "Regular Rate", false);
      Utilities.WriteCSVField(fouts[0], "Regular Wages", false);
      Utilities.WriteCSVField(fouts[0], "OT Hours", false);
      Utilities.WriteCSVField(fouts[0], "OT Rate", false);
      Utilities.WriteCSVField(fouts[0], "OT Wages", false);
      Utilities.WriteCSVField(fouts[0], "Benefit Hours", false);
      Utilities.WriteCSVField(fouts[0], "Benefit Rate", false);
      Utilities.WriteCSVField(fouts[0], "Benefits", false);
      Utilities.EndCSVRecord(fouts[0]);

      // Header for the second file, identical to the first.
      Utilities.WriteCSVField(fouts[1], "Division", false);
      Utilities.WriteCSVField(fouts[1], "Employee ID", false);
      Utilities.WriteCSVField(fouts[1], "Last Name", false);
      Utilities.WriteCSVField(fouts[1], "First Name", false);
      Utilities.WriteCSVField(fouts[1], "Middle Name", false);
      Utilities.WriteCSVField(fouts[1], "Regular Hours", false);
      Utilities.WriteCSVField(fouts[1], "Regular Rate", false);
      Utilities.WriteCSVField(fouts[1], "Regular Wages", false);
      Utilities.WriteCSVField(fouts[1], "OT Hours", false);
      Utilities.WriteCSVField(fouts[1], "OT Rate", false);
      Utilities.WriteCSVField(fouts[1], "OT Wages", false);
      Utilities.WriteCSVField(fouts[1], "Benefit Hours", false);
      Utilities.WriteCSVField(fouts[1], "Benefit Rate", false);
      Utilities.WriteCSVField(fouts[1], "Benefits", false);
      Utilities.EndCSVRecord(fouts[1]);
      // Each data row has exactly fourteen fields, matching the header.
      foreach(DataRow row in table.Rows)
      {
        // Week picks the output file, so it must be 0 or 1. A row with Week 0 goes to
        // PayrollData1.csv and Week 1 to PayrollData2.csv. Any other value throws when indexing
        // fouts.
        int index = (int)row["Week"];
        Utilities.WriteCSVField(fouts[index], row["Prefix"] as string, false);
        Utilities.WriteCSVField(fouts[index], row["EmployeeID"] as string, false);
        Utilities.WriteCSVField(fouts[index], row["LastName"] as string, false);
        Utilities.WriteCSVField(fouts[index], row["FirstName"] as string, false);
        Utilities.WriteCSVField(fouts[index], row["MiddleName"] as string, false);
        // The numeric columns are read as float and formatted with ToString, so the decimal
        // separator follows the current culture.
        Utilities.WriteCSVField(fouts[index], ((float)row["RegularHours"]).ToString(), false);
        Utilities.WriteCSVField(fouts[index], ((float)row["RegularRate"]).ToString(), false);
        Utilities.WriteCSVField(fouts[index], ((float)row["RegularWages"]).ToString(), false);
        Utilities.WriteCSVField(fouts[index], ((float)row["OTHours"]).ToString(), false);
        Utilities.WriteCSVField(fouts[index], ((float)row["OTRate"]).ToString(), false);
        Utilities.WriteCSVField(fouts[index], ((float)row["OTWages"]).ToString(), false);
        Utilities.WriteCSVField(fouts[index], ((float)row["BenefitHours"]).ToString(), false);
        Utilities.WriteCSVField(fouts[index], ((float)row["BenefitRate"]).ToString(), false);
        Utilities.WriteCSVField(fouts[index], ((float)row["Benefits"]).ToString(), false);
        Utilities.EndCSVRecord(fouts[index]);
      }
      // Closing each StreamWriter flushes it and also closes the FileStream beneath it.
      fouts[0].Close();
      fouts[1].Close();
    }

    /// <summary>
    /// Writes one CSV line per equipment serial number to EquipmentData.csv on the desktop, with no
    /// header row.
    /// </summary>
    static void ExportEquipmentToCSV(ConnMgr inConnMgr)
    {
      // The LEFT JOINs bring in the current checkout holder and any vehicle or phone details. The
      // WHERE clause then also filters on the employee's division.
      string sql
        = "SELECT equipment.PK_Index, equipment.BaseType, SerialNumber, WeeklyRate, equipment.Descr,"
        + " divisions.Prefix,employees.EmployeeID, employees.LastName, employees.FirstName,clients.Name AS Client,"
        + " contracts.Name AS Contract, sites.Name AS Site,eq_vehicles.Odometer,eq_phones.PhoneNumber"
        + " FROM serialnumbers INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index"
        + " INNER JOIN divisions ON equipment.FK_Divisions=divisions.PK_Index"
        + " LEFT JOIN eq_checkout ON eq_checkout.FK_SerialNumbers=serialnumbers.PK_Index"
        + " LEFT JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index"
        + " LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index"
        + " LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index"
        + " LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index"
        + " LEFT JOIN eq_vehicles ON eq_vehicles.FK_SerialNumbers=serialnumbers.PK_Index"
        + " LEFT JOIN eq_phones ON eq_phones.FK_SerialNumbers=serialnumbers.PK_Index"
        + " WHERE Disposed=0 AND equipment.Deprecated=0 AND employees.FK_Divisions IN (9)"
        + " ORDER BY BaseType, SerialNumber";

      // The two parameters are added, but the SQL text does not refer to them.
      Query q = new Query(inConnMgr, sql, "employees", false);
      q.AddInputParameter("@Status", (int)Employee.EStatus.eActive);
      q.AddInputParameter("@Classification", (int)Employee.EClassification.eEmployee);
      DataTable table = q.Run();

      // Create the output file
      string filename = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\EquipmentData.csv";

      FileStream fstream = new FileStream( filename, FileMode.Create );

      StreamWriter fout = new StreamWriter( fstream );

      // The column layout varies from row to row. Odometer, phone and holder fields are written
      // only when present, so later fields move left in rows that lack them.
      foreach(DataRow row in table.Rows)
      {
        // A NULL BaseType becomes enum value 0. Its ToString gives the member name for zero if one
        // exists, otherwise "0". The stored value is read as long before the cast.
        Equipment.EBaseTypes bt = row.IsNull("BaseType") ? 0 : (Equipment.EBaseTypes)(long)row["BaseType"];
        Utilities.WriteCSVField(fout, bt.ToString(), false);
        Utilities.WriteCSVField(fout, row["Prefix"] as string, false);
        Utilities.WriteCSVField(fout, row["Descr"] as string, false);
        // A missing weekly rate is written as an empty field so the serial number stays in the
        // fifth column.
        if(row.IsNull("WeeklyRate"))
          Utilities.WriteCSVField(fout, "", false);
        else
          Utilities.WriteCSVField(fout, (float)row["WeeklyRate"], false);
        Utilities.WriteCSVField(fout, row["SerialNumber"] as string, false);
        if (!row.IsNull("Odometer"))
          Utilities.WriteCSVField(fout, (int)row["Odometer"], false);
        if (!row.IsNull("PhoneNumber"))
          Utilities.WriteCSVField(fout, row["PhoneNumber"] as string, false);
        // The holder is exactly one of these, checked in order: an employee (ID, last and first
        // name), else a client, else a contract, else a site. When all are NULL, nothing is
        // written here.
        if (!row.IsNull("EmployeeID"))
        {
          Utilities.WriteCSVField(fout, row["EmployeeID"] as string, false);
          Utilities.WriteCSVField(fout, row["LastName"] as string, false);
          Utilities.WriteCSVField(fout, row["FirstName"] as string, false);
        }
        else if (!row.IsNull("Client"))
          Utilities.WriteCSVField(fout, row["Client"] as string, false);
        else if (!row.IsNull("Contract"))
          Utilities.WriteCSVField(fout, row["Contract"] as string, false);
        else if (!row.IsNull("Site"))
          Utilities.WriteCSVField(fout, row["Site"] as string, false);
        // The trailing empty field is passed true. That is the only end-of-record marker this loop
        // writes.
        Utilities.WriteCSVField(fout, "", true);
      }
      fout.Close();
    }

    /// <summary>
    /// Writes ID, last name, first name and employee type for each employee matched by the Status
    /// and Classification parameters and by title. Only employees with no title or title key 1 are
    /// included. The result goes to EmployeeData.csv on the desktop, with no header row.
    /// </summary>
    static void ExportEmployeeTypeToCSV(ConnMgr inConnMgr)
    {
      string sql = "SELECT employees.*"
        + " FROM employees"
        + " WHERE Status<@Status AND Classification=@Classification AND (FK_Titles IS NULL OR FK_Titles=1)"
        + " ORDER BY EmployeeID";
      Query q = new Query(inConnMgr, sql, "employees", false);
      q.AddInputParameter("@Status", (int)Employee.EStatus.eActive);
      q.AddInputParameter("@Classification", (int)Employee.EClassification.eEmployee);
      DataTable empTable = q.Run();
      // The list returned here is not kept.
      PrimaryKey.BuildList(empTable);

      // Create the output file
      string filename = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\EmployeeData.csv";

      FileStream fstream = new FileStream( filename, FileMode.Create );

      StreamWriter fout = new StreamWriter( fstream );

      foreach(DataRow row in empTable.Rows)
      {
        Utilities.WriteCSVField(fout, row["EmployeeID"] as string, false);
        Utilities.WriteCSVField(fout, row["LastName"] as string, false);
        Utilities.WriteCSVField(fout, row["FirstName"] as string, false);
        // EmployeeType is cast to Employee.EEmpType and its member name is written without its
        // first character. Passing true marks this as the record's last field.
        Utilities.WriteCSVField(fout, ((Employee.EEmpType)(int)row["EmployeeType"]).ToString().Substring(1), true);
      }
      fout.Close();
    }

    #region Export Sites
    /// <summary>
    /// Builds a tree per client from the security contracts query and writes it to ClientData.csv
    /// on the desktop. Only post-level lines, plus deeper lines carrying their own rates or
    /// requirements, reach the file, as decided by ExportData.
    /// </summary>
    static void ExportSitesToCSV(ConnMgr inConnMgr)
    {
      string query = "SELECT clients.Name AS ClientName, clients.PK_Index AS ClientKey, clients.BillingID, divisions.Prefix AS DivPrefix"
          + " FROM contracts INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index"
          + " INNER JOIN divisions ON clients.FK_Divisions=divisions.PK_Index"
          + " WHERE contracts.Status<@Status AND ContractType=@SecContract"
          + " ORDER BY clients.Name";

      Query q = new Query(inConnMgr, query, "contracts", false);
      q.AddInputParameter("@Status", (int)Contract.EStatus.eNormal);
      q.AddInputParameter("@SecContract", (int)Contract.EContractType.eSecurity); // prevent showing the division protection contract
      DataTable ctable = q.Run();
      q.Close();

      // Clients are matched by name with a linear search. Two contract rows for the same client
      // name therefore produce a single client item, and its subtree is loaded once.
      List<ContractLineItem> data = new List<ContractLineItem>();
      foreach(DataRow row in ctable.Rows)
      {
        string clientname = row["ClientName"] as string;
        ContractLineItem item = data.Find(delegate(ContractLineItem c) { return c.Name == clientname; });
        if(item==null)
        {
          // The client node has no parent and sits at the eClient level. Its key comes from the
          // ClientKey column.
          item = new ContractLineItem(null, PrimaryKey.EOwner.eClient);
          item.Name = row["ClientName"] as string;
          item.BillingID = row["BillingID"] as string;
          item.Division = row["DivPrefix"] as string;
          item.Key = new PrimaryKey(row, "ClientKey", PrimaryKey.EOwner.eUnknown);
          item.Active = true;
          data.Add(item);
          // Loads all of this client's contracts and everything under them. The child query
          // selects contracts by FK_Clients and end date only, not by ContractType or Status.
          GetLineItemDataForExport(inConnMgr, item, PrimaryKey.EOwner.eContract);
        }
      }

      // Create the output file
      string filename = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "\\ClientData.csv";
      FileStream fstream = new FileStream( filename, FileMode.Create );
      StreamWriter fout = new StreamWriter( fstream );

      // Twenty-one header columns. ExportData writes its fields in the same order.
      Utilities.WriteCSVField(fout, "Billing ID", false);
      Utilities.WriteCSVField(fout, "Division", false);
      Utilities.WriteCSVField(fout, "Client Name", false);
      Utilities.WriteCSVField(fout, "Contract Name", false);
      Utilities.WriteCSVField(fout, "Site-Post-Shift-Assignment", false);
      Utilities.WriteCSVField(fout, "Address", false);
      Utilities.WriteCSVField(fout, "City", false);
      Utilities.WriteCSVField(fout, "State", false);
      Utilities.WriteCSVField(fout, "Zipcode", false);
      Utilities.WriteCSVField(fout, "Active", false);
      Utilities.WriteCSVField(fout, "Start Date", false);
      Utilities.WriteCSVField(fout, "End Date", false);
      Utilities.WriteCSVField(fout, "Other Dates", false);
      Utilities.WriteCSVField(fout, "Weekly Hours", false);
      Utilities.WriteCSVField(fout, "Bill Rate", false);
      Utilities.WriteCSVField(fout, "Base Pay", false);
      Utilities.WriteCSVField(fout, "Max Benefits", false);
      Utilities.WriteCSVField(fout, "Max Pay Rate", false);
      Utilities.WriteCSVField(fout, "Requirements", false);
      Utilities.WriteCSVField(fout, "Billing Options", false);
      Utilities.WriteCSVField(fout, "Billing Period", false);
      Utilities.EndCSVRecord(fout);
      foreach(ContractLineItem item in data)
      {
        // Passing ePost as both the minimum and maximum level makes every post a line. Shifts and
        // assignments become lines only when they carry their own rates, options or requirements.
        ExportData(fout, item, PrimaryKey.EOwner.ePost, PrimaryKey.EOwner.ePost);
      }
      fout.Close();
    }

    /// <summary>
    /// Writes the line for data when its level qualifies, then recurses into all its children,
    /// whether or not data itself was written.
    /// </summary>
    private static void ExportData(StreamWriter output, ContractLineItem data,
                                                         PrimaryKey.EOwner inMinLevel,
                                                         PrimaryKey.EOwner inMaxLevel)
    {
      // Levels from the top of the hierarchy down
      PrimaryKey.EOwner[] levels =
      {
        PrimaryKey.EOwner.eClient,
        PrimaryKey.EOwner.eContract,
        PrimaryKey.EOwner.eSite,
        PrimaryKey.EOwner.ePost,
        PrimaryKey.EOwner.eShift,
        PrimaryKey.EOwner.eAssignment
      };
      // The index is the depth in the hierarchy: client 0 up to assignment 5. It is -1 for a level
      // not in the array.
      int level = Array.IndexOf(levels, data.Level);

      // Rows at or above the maximum level are wanted
      bool outputrow = level >= 0 && Array.IndexOf(levels, inMaxLevel) >= level;

      // Any node with its own pay rate, bill rate, billing options or non-empty requirements is
      // wanted regardless of the maximum level.
      if(data.BasePayRate!=null || data.BillRate!=null || data.BillOptions!=0 || (data.Requirements!=null && data.Requirements.Length>0))
      {
        outputrow = true;
      }

      if (outputrow)
      {
        // ...as long as they are at or below the minimum level
        int minlevel = Array.IndexOf(levels, inMinLevel);
        // Clears the row when it is above the minimum level. With ePost as the minimum (index 3),
        // clients, contracts and sites (0–2) are never written. Shifts (4) and assignments (5)
        // still pass if set by the rates check. A level of -1 always fails here.
        outputrow = minlevel >= 0 && minlevel <= level;
      }
    
      // The field order must stay in step with the header written in ExportSitesToCSV.
      if (outputrow)
      {
        (string addr,string city,string state,string zip) addrdata = data.Address;
        Billing.EBillingOptions billingoptions = data.EffBillOptions;
        Utilities.WriteCSVField(output, data.GetBillingID(), false);
        Utilities.WriteCSVField(output, data.GetDivision(), false);
        Utilities.WriteCSVField(output, data.GetClientName(), false);
        Utilities.WriteCSVField(output, data.GetContractName(), false);
        Utilities.WriteCSVField(output, data.GetPostName(), false);
        Utilities.WriteCSVField(output, addrdata.addr, false);
        Utilities.WriteCSVField(output, addrdata.city, false);
        Utilities.WriteCSVField(output, addrdata.state, false);
        Utilities.WriteCSVField(output, addrdata.zip, false);
        Utilities.WriteCSVField(output, data.Active, false);
        Utilities.WriteCSVField(output, data.GetStartDate(), false);
        Utilities.WriteCSVField(output, data.GetEndDate(), false);
        Utilities.WriteCSVField(output, data.GetOtherDates(), false);
        Utilities.WriteCSVField(output, data.WeeklyHours, false);
        Utilities.WriteCSVField(output, data.EffectiveBillRate, false);
        Utilities.WriteCSVField(output, data.EffectiveBasePayRate, false);
        Utilities.WriteCSVField(output, data.EffectiveMaxBenefits, false);
        Utilities.WriteCSVField(output, data.EffectiveTotalPayRate, false);
        Utilities.WriteCSVField(output, data.GetEffectiveRequirements(), false);
        // An options value of zero is written as an empty field rather than as the enum's zero
        // name.
        Utilities.WriteCSVField(output, (billingoptions==0) ?  "" : billingoptions.ToString(), false);
        // The billing period is "monthly" when the eInvoiceMonthly flag is set in the effective
        // options, otherwise "weekly".
        Utilities.WriteCSVField(output, (billingoptions & Billing.EBillingOptions.eInvoiceMonthly) != 0 ? "monthly" : "weekly", false);
        Utilities.EndCSVRecord(output);
      }

      if (data.Items != null)
      {
        foreach (ContractLineItem item in data.Items)
        {
          ExportData(output, item, inMinLevel, inMaxLevel);
        }
      }
    }

    /// <summary>
    /// Reads the newest pay rate row for item from sch_payrates, using the FK column for inTable,
    /// and sums its benefit rates. Levels with no FK column, and items with no pay rate row, return
    /// three nulls and eNone.
    /// </summary>
    static (decimal?wrate, decimal? brate,decimal? benefits, Billing.EBillingOptions options)
                GetRates(ConnMgr inConnMgr, ContractLineItem item, PrimaryKey.EOwner inTable)
    {
      string keyname=null;
      // Build the pay rate query
      switch (inTable)
      {
        // The FK column named here picks the pay rate rows that belong to this level. Any level
        // not listed, such as eClient, leaves keyname null.
        case PrimaryKey.EOwner.eContract : keyname = "FK_Contracts"; break;
        case PrimaryKey.EOwner.eSite     : keyname = "FK_Sites"; break;
        case PrimaryKey.EOwner.ePost     : keyname = "FK_Posts"; break;
        case PrimaryKey.EOwner.eShift    : keyname = "FK_Shifts"; break;
        case PrimaryKey.EOwner.eAssignment    : keyname = "FK_Assignments"; break;
      }
      if (keyname == null) return (null,null,null,Billing.EBillingOptions.eNone);

      // Get the pay rates;
      string query = "SELECT PK_Index, BBaseRate, WBaseRate, BillingOptions"
        + " FROM sch_payrates"
        + " WHERE " + keyname + "=@itemkey"
        + " ORDER BY EffDate DESC";
      Query q = new Query(inConnMgr, query, "sch_payrates", false);
      q.AddInputParameter("@itemkey", item.Key);
      DataTable payratetable = q.Run();
      if (payratetable.Rows.Count == 0)
      {
        q.Close();
        return (null,null,null,Billing.EBillingOptions.eNone);
      }
      // Rows are ordered by EffDate descending, so row 0 is the most recent rate.
      DataRow row = payratetable.Rows[0];
      // BillingOptions is read as long, narrowed to int, and then cast to the enum.
      Billing.EBillingOptions bopts = (Billing.EBillingOptions)(int)(long)row["BillingOptions"];
      decimal? wrate = row.IsNull("WBaseRate") ? null : (decimal)(float)row["WBaseRate"];
      decimal? brate = row.IsNull("BBaseRate") ? null : (decimal)(float)row["BBaseRate"];

      // Get the benefits
      query = "SELECT Rate FROM sch_benefits WHERE FK_PayRates=@FK_PayRates";
      q.Reset(query);
      q.AddInputParameter("@FK_PayRates", row["PK_Index"]);
      payratetable = q.Run();
      q.Close();
      // Benefits start at zero, so a rate with no benefit rows yields 0 rather than null. NULL
      // Rate values are skipped.
      decimal benefits = 0;
      foreach(DataRow benefitrow in payratetable.Rows)
      {
        if (!benefitrow.IsNull("Rate"))
        {
          benefits = benefits + (decimal)(float)benefitrow["Rate"];
        }
      }
      // The tuple is returned in this order: W base rate, benefit total, B base rate, options.
      // Callers read it by position.
      return (wrate, benefits, brate, bopts);
    }

    /// <summary>
    /// Loads the children of parent from the table for inTable and attaches them as
    /// ContractLineItems. It then recurses into each child with the next level down until
    /// eAssignment, whose next level is eUnknown, stops the chain.
    /// </summary>
    static void GetLineItemDataForExport(ConnMgr inConnMgr, ContractLineItem parent, PrimaryKey.EOwner inTable)
    {
      if (inTable==PrimaryKey.EOwner.eUnknown) 
        return;

      string tablename=null;
      string keyname = null;
      string namefield = "Name";
      string datefield = "StartDate";
      string enddatefield = "EndDate";
      string billingidfield = null;
      string divisionfield = null;
      PrimaryKey.EOwner nexttable = PrimaryKey.EOwner.eUnknown;
      // Only contracts, posts and shifts filter out rows whose end date has passed. Sites set this
      // false, and assignments have no end date column.
      bool dochecklocation = true;

      // Build the query
      switch (inTable)
      {
        case PrimaryKey.EOwner.eContract : 
          tablename = "contracts"; 
          keyname = "FK_Clients";
          billingidfield = "BillingID";
          divisionfield = "FK_Divisions";
          datefield = "StartDate";
          enddatefield = "EndDate";
          dochecklocation = true;
          nexttable = PrimaryKey.EOwner.eSite; 
          break;
        case PrimaryKey.EOwner.eSite     : 
          tablename = "sites"; 
          keyname = "FK_Contracts";
          billingidfield = "BillingID";
          divisionfield = "FK_Divisions";
          datefield = "StartDate_";
          enddatefield = "EndDate_";
          dochecklocation = false;
          nexttable = PrimaryKey.EOwner.ePost; 
          break;
        case PrimaryKey.EOwner.ePost     : 
          tablename = "posts"; 
          keyname ="FK_Sites";
          nexttable = PrimaryKey.EOwner.eShift; 
          break;
        case PrimaryKey.EOwner.eShift     : 
          tablename = "sch_shifts"; 
          keyname = "FK_Posts";
          nexttable = PrimaryKey.EOwner.eAssignment; 
          break;
        case PrimaryKey.EOwner.eAssignment     :
          tablename = "sch_assignments";
          keyname = "FK_Shifts";
          enddatefield = null;
          datefield = null;
          nexttable = PrimaryKey.EOwner.eUnknown;
          break;
      }
      // For posts this builds "SELECT posts.Name, posts.PK_Index,StartDate,EndDate FROM posts
      // WHERE FK_Sites=@ParentKey AND (EndDate IS NULL OR EndDate>NOW()) ORDER BY Name". Contracts
      // and sites also select their billing ID and the joined division prefix.
      string query = "SELECT " + tablename + ".Name, " + tablename + ".PK_Index"
          + (datefield == null ? "" : "," + datefield)
          + (enddatefield == null ? "" : "," + enddatefield)
          + (billingidfield == null ? "" : $",{billingidfield}")
          + (divisionfield==null ? "" : ",divisions.Prefix AS DivPrefix")
          + " FROM " +  tablename 
          + (divisionfield == null ? "" : $" LEFT JOIN divisions ON divisions.PK_Index={tablename}.{divisionfield}")
          + " WHERE " + keyname + "=@ParentKey "
          + ((dochecklocation && enddatefield != null) ? "AND (" + enddatefield + " IS NULL OR " + enddatefield + ">NOW())" : "")
          + " ORDER BY Name";

      // This q is reused inside the loop for the dates, address and requirement queries. The
      // foreach keeps enumerating the first result's rows even though table is reassigned.
      Query q = new Query(inConnMgr,query, tablename, false);
      q.AddInputParameter("@ParentKey", parent.Key);
      DataTable table = q.Run();
      foreach (DataRow row in table.Rows)
      {
        ContractLineItem item = new ContractLineItem(parent,inTable);
        item.Name = row["Name"] as string;
        // The key is built from the row's primary key column, which every query here selects.
        item.Key = new PrimaryKey(row,PrimaryKey.EOwner.eUnknown);
        if (billingidfield != null && !row.IsNull(billingidfield))
          item.BillingID = row[billingidfield] as string;
        if (divisionfield != null && !row.IsNull("DivPrefix"))
          item.Division = row["DivPrefix"] as string;
        if (datefield!=null && !row.IsNull(datefield))
          item.StartDate = (DateTime)row[datefield];
        if (enddatefield!=null && !row.IsNull(enddatefield))
          item.EndDate = (DateTime)row[enddatefield];
        // A node with no end date, or one after today, is active. For example, an end date of
        // yesterday makes it inactive.
        item.Active = item.EndDate==null || item.EndDate>DateTime.Today;
        (decimal? baserate, decimal? benefits, decimal? bbaserate, Billing.EBillingOptions bopts) rates = GetRates(inConnMgr, item, inTable);
        item.BasePayRate = rates.baserate;
        item.MaxBenefits = rates.benefits;
        item.BillRate = rates.bbaserate;
        item.BillOptions = rates.bopts;
  
        // Children are loaded before the schedule, so a shift's assignments already exist when its
        // weekly hours are computed.
        GetLineItemDataForExport(inConnMgr, item, nexttable);
        GetLineItemScheduleForExport(inConnMgr, item, inTable);

        // Named dates are joined as Name:short date with commas, such as
        // "Renewal:1/2/2024,Audit:3/4/2024". The format of the short date follows the current
        // culture.
        query = "SELECT Name, CurrentDate FROM dates WHERE Owner=@Owner AND OwnerKey=@OwnerKey";
        q.Reset(query);
        q.AddInputParameter("@Owner", item.Level);
        q.AddInputParameter("@OwnerKey", item.Key);
        table = q.Run();
        if (table.Rows.Count > 0)
        {
          StringBuilder sb = new StringBuilder();
          bool firstone = true;
          foreach (DataRow date in table.Rows)
          {
            if (firstone)
              firstone = false;
            else
              sb.Append(',');
            sb.Append($"{date["Name"] as string}:{((DateTime)date["CurrentDate"]).ToShortDateString()}");
          }
          item.OtherDates = sb.ToString();
        }

        // Addresses are looked up only for sites. Only the first address row is used, with line
        // breaks in the street address turned into spaces so the CSV field stays on one line.
        if (item.Level == PrimaryKey.EOwner.eSite)
        {
          query = "SELECT * FROM addresses WHERE FK_Sites=@Key";
          q.Reset(query);
          q.AddInputParameter("@Key", item.Key);
          table = q.Run();
          if (table.Rows.Count > 0)
          {
            DataRow addressrow = table.Rows[0];
            item.Addr = addressrow["Address"] as string;
            item.Addr = item.Addr.Trim();
            item.Addr = item.Addr.Replace('\r',' ');
            item.Addr = item.Addr.Replace('\n',' ');
            item.City = addressrow["City"] as string;
            item.City = item.City.Trim();
            item.State = addressrow["State"] as string;
            item.State = item.State.Trim();
            item.Zip = addressrow["Zip"] as string;
            item.Zip = item.Zip.Trim();
          }
        }
        // Assignments get no requirements, because no key column is set for them.
        string requirementkey = null;
        switch (item.Level)
        {
          case PrimaryKey.EOwner.eContract : requirementkey = "FK_Contracts"; break;
          case PrimaryKey.EOwner.eSite     : requirementkey = "FK_Sites"; break;
          case PrimaryKey.EOwner.ePost     : requirementkey = "FK_Posts"; break;
          case PrimaryKey.EOwner.eShift    : requirementkey = "FK_Shifts"; break;
        }
        if (requirementkey != null)
        {
          query = "SELECT licensetypes.Descr AS License, skilltypes.Descr AS Skill, authtypes.Descr AS Auth, empgroups.Name AS GroupName,criteria.Name AS CriteriaName, testtypes.Name AS TestType"
            + " FROM sch_requirements"
            + " LEFT JOIN licensetypes ON sch_requirements.FK_Licenses=licensetypes.PK_Index"
            + " LEFT JOIN authtypes ON sch_requirements.FK_Authorizations=authtypes.PK_Index"
            + " LEFT JOIN skilltypes ON sch_requirements.FK_Skills=skilltypes.PK_Index"
            + " LEFT JOIN empgroups ON sch_requirements.FK_Groups=empgroups.PK_Index"
            + " LEFT JOIN criteria ON sch_requirements.FK_Criteria=criteria.PK_Index"
            + " LEFT JOIN testtypes ON sch_requirements.FK_TestTypes=testtypes.PK_Index"
            + " WHERE sch_requirements." + requirementkey + "=@Key";
          q.Reset(query);
          q.AddInputParameter("@Key", item.Key);
          table = q.Run();
          bool firstone = true;
          StringBuilder sb = new StringBuilder();
          // Each requirement contributes the first non-null of license, skill, authorization,
          // group, criteria and test type, or "OTHER" when all are NULL. Names are joined with
          // commas.
          foreach (DataRow requirement in table.Rows)
          {
            if (!firstone)
              sb.Append(',');
            else
              firstone = false;
            string requirementdata = "OTHER";
            if (!requirement.IsNull("License"))
              requirementdata = requirement["License"] as string;
            else if (!requirement.IsNull("Skill"))
              requirementdata = requirement["Skill"] as string;
            else if (!requirement.IsNull("Auth"))
              requirementdata = requirement["Auth"] as string;
            else if (!requirement.IsNull("GroupName"))
              requirementdata = requirement["GroupName"] as string;
            else if (!requirement.IsNull("CriteriaName"))
              requirementdata = requirement["CriteriaName"] as string;
            else if (!requirement.IsNull("TestType"))
              requirementdata = requirement["TestType"] as string;
            sb.Append(requirementdata);
          }
          // An empty result gives an empty string, which ExportData treats as having no
          // requirements.
          item.Requirements = sb.ToString();
        }
      }
      q.Close();
    }
    
    /// <summary>
    /// Adds weekly hours for a shift node only. The hours are days per week times shift length
    /// times the number of assignments on the shift.
    /// </summary>
    private static void GetLineItemScheduleForExport(ConnMgr inConnMgr, ContractLineItem lineitem, PrimaryKey.EOwner inTable)
    {
      if (inTable != PrimaryKey.EOwner.eShift)
        return;
      string query = "SELECT StartTime, EndTime, DOW, (SELECT COUNT(*) FROM sch_assignments WHERE FK_Shifts=sch_shifts.PK_Index) AS Assignments"
        + " FROM sch_shifts WHERE " + PrimaryKey.WhereClause;
      Query q = new Query(inConnMgr, query, "sch_shifts", false);
      lineitem.Key.AddWhereParms(q);
      DataTable table = q.Run();
      q.Close();
      // A shift with no matching row adds no hours.
      if (table.Rows.Count == 0)
        return;
      DataRow row= table.Rows[0];
      TimeSpan start = (TimeSpan)row["StartTime"];
      TimeSpan end = (TimeSpan)row["EndTime"];
      long assignments = (long)row["Assignments"];
      int dowcount = (int)row["DOW"];
      decimal shiftHours;
      shiftHours = 0;
      // A shift that crosses midnight wraps around. Start 22:00 and end 06:00 give (24 − 22) + 6 =
      // 8 hours. Equal start and end give 0.
      if (end >= start)
        shiftHours = (decimal)((end - start).TotalHours);
      else
        shiftHours = (decimal)(new TimeSpan(24, 0, 0) - start).TotalHours + (decimal)end.TotalHours;
      int dayswithshift = 0;
      // DOW is a bitmask over its lowest seven bits, each set bit counting one day. DOW 31 (binary
      // 11111) gives 5 days.
      for (int i = 0; i < 7; ++i)
      {
        if ((dowcount & 1) != 0)
          ++dayswithshift;
        dowcount >>= 1;
      }
      // With 5 days, 8-hour shifts and 2 assignments, 80 hours are added.
      lineitem.AddWeeklyHours(dayswithshift * shiftHours * assignments);
    }
    #endregion
  }
}
