/*
 * Builds, stores and reloads a printer choice together with its page setup, so that each named
 * print operation can reuse the printer the user last picked. A Printer wraps one PageSettings
 * object, and most of its properties read or write straight through to it or to its
 * PrinterSettings. New printers come from the standard print and page-setup dialogs. The choice is
 * kept as JSON, either in a per-user registry subkey named after the operation or in a database
 * row tracked by Key. GetPrinter and PrepareToPrint sit on top, falling back to the dialogs
 * whenever nothing usable is stored or the user asks to switch printers.
 */
using System;
using System.Data;
using HQ.Reports;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace HQ
{
  ////////////////////////////////////////////////////////////////////////////
  // Encapsulation of PageSettings to handle saving/loading
  ////////////////////////////////////////////////////////////////////////////
  //
  public class Printer
  {
		/// <summary>
		/// Registry and database saving, and all loading through GetPrinter or LoadPrinter(string),
		/// only happen when this returns true; on any other platform those paths return null or
		/// false.
		/// </summary>
		static private bool IsWindows()
		{
			return Environment.OSVersion.Platform == PlatformID.Win32NT;
		}

    /// <summary>
    /// Asks the user again and again until they answer Yes or Cancel. Yes returns the current
    /// printer, and Cancel returns null. No opens the dialogs seeded from the current printer and
    /// then asks once more, naming whichever printer is now current.
    /// </summary>
    public Printer PrepareToPrint(string inOperation,
    							  string inDocumentName,
    							  string inDialogTitle)
    {
    	Printer p = this;
    	while(true)
    	{
	    	DialogResult r = MessageBox.Show(inDocumentName + " " + ReportsLocalization.s_ReadyToPrint + " " +
	    									  p.Name + ".\n" + ReportsLocalization.s_CheckPrinterReady +
	    									  "\n" + ReportsLocalization.s_ChangePrinters +
	    									  "\n\n" + ReportsLocalization.s_AskReadyToPrint + " " +
	    									  inDocumentName + "?",
	    									  inDialogTitle,
	    									  MessageBoxButtons.YesNoCancel,
	    							  		  MessageBoxIcon.Question);
	    	if (r == DialogResult.Cancel)
	    		return null;
	    	if (r == DialogResult.Yes)
	    		break;
	    	// A null result means the user cancelled a dialog, so the previous printer stays
	    	// current for the next prompt. A non-null result has already been saved under
	    	// inOperation.
	    	Printer newer = CreatePrinter(inOperation, p);
	    	if (newer != null)
	    		p = newer;
    	}
    	return p;
    }
    
		/// <summary>
		/// Loads the registry choice for inOperation. When nothing is stored or it cannot be read,
		/// the user is warned and the dialogs run. The result can still be null if they are
		/// cancelled.
		/// </summary>
		static public Printer GetPrinter(string inOperation, string inNoPrinterMsg)
		{
			if (IsWindows())
			{
				Printer p = LoadPrinter(inOperation);
      	if (p == null)
      	{
        	MessageBox.Show(inNoPrinterMsg + "  " +
        	                ReportsLocalization.s_NoPrinterMsg,
        	                ReportsLocalization.s_NoPrinterTitle,
        	                MessageBoxButtons.OK,
        	                MessageBoxIcon.Warning);
        	return CreatePrinter(inOperation);
      	}
				return p;
			}
			else
				return null;  // no printing
		}

    /// <summary>
    /// Same dialog sequence as CreatePrinter(string), but the result is saved through the database
    /// overload instead of the registry.
    /// </summary>
    static public Printer CreatePrinter(ConnMgr inConnMgr, string inOperation)
    {
    	PrintDialog pd = new PrintDialog();
      // Print-to-file, selection and page ranges are turned off, so the dialog only picks a
      // printer and its properties.
      pd.AllowPrintToFile           = false;
      pd.AllowSelection             = false;
      pd.AllowSomePages             = false;
      pd.UseEXDialog                = true;
      pd.PrinterSettings            = new PrinterSettings();

      if (pd.ShowDialog() == DialogResult.Cancel)
        return null;

      PageSetupDialog psd = new PageSetupDialog();
      // The page setup starts from the printer just chosen, so the paper sizes and sources offered
      // belong to that printer.
      psd.PageSettings = new PageSettings(pd.PrinterSettings);
      if (psd.ShowDialog() == DialogResult.Cancel)
        return null;

      // Reached only when both dialogs returned OK. Cancelling either one returns null and saves
      // nothing.
      Printer p = new Printer(psd.PageSettings);
			if (IsWindows())
      	p.SavePrinter(inConnMgr, inOperation);
      return p;
    }

    static public Printer CreatePrinter(string inOperation)
    {
      PrintDialog pd                = new PrintDialog();
      pd.AllowPrintToFile           = false;
      pd.AllowSelection             = false;
      pd.AllowSomePages             = false;
      pd.UseEXDialog                = true;
      pd.PrinterSettings            = new PrinterSettings();

      if (pd.ShowDialog() == DialogResult.Cancel)
        return null;

      PageSetupDialog psd           = new PageSetupDialog();
      psd.PageSettings              = new PageSettings(pd.PrinterSettings);
      if (psd.ShowDialog() == DialogResult.Cancel)
        return null;

      Printer p                     = new Printer(psd.PageSettings);
			if (IsWindows())
      	p.SavePrinter(inOperation);
      return p;
    }
    
    /// <summary>
    /// Same as CreatePrinter(string), except that the dialogs start from an existing printer. With
    /// a null default it falls back to fresh settings.
    /// </summary>
    static public Printer CreatePrinter(string inOperation, Printer inDefaultPrinter)
    {
    	if (inDefaultPrinter == null)
    		return CreatePrinter(inOperation);
      // A copy of the default's PageSettings seeds both dialogs. Its PrinterSettings is what the
      // print dialog edits.
      PageSettings ps               = (PageSettings) inDefaultPrinter.mPageSettings.Clone();
      PrintDialog pd                = new PrintDialog();
      pd.AllowPrintToFile           = false;
      pd.AllowSelection             = false;
      pd.AllowSomePages             = false;
      pd.UseEXDialog                = true;
      pd.PrinterSettings            = ps.PrinterSettings;

      if (pd.ShowDialog() == DialogResult.Cancel)
        return null;

      PageSetupDialog psd           = new PageSetupDialog();
      psd.PageSettings              = ps;
      if (psd.ShowDialog() == DialogResult.Cancel)
        return null;

      Printer p                     = new Printer(psd.PageSettings);
			if (IsWindows())
      	p.SavePrinter(inOperation);
      return p;
    }

    /// <summary>
    /// Wraps the given settings with that printer's default page settings. No dialog is shown and
    /// nothing is saved.
    /// </summary>
    static public Printer CreatePrinter(PrinterSettings ps)
    {
      return new Printer(new PageSettings(ps));
    }

    /// <summary>
    /// Looks up one row of the printers table by key. Zero or several matches yield null. Only the
    /// SerializedPrinter column feeds the result.
    /// </summary>
    static public Printer LoadPrinter(ConnMgr inConnMgr, PrimaryKey inKey)
    {
      string sql = "SELECT PrinterName, SerializedPrinter FROM printers WHERE " +
                   PrimaryKey.WhereClause;
      Query qPrint = new Query(inConnMgr, sql, "printers");
      inKey.AddWhereParms(qPrint);
      DataTable dtPrint = qPrint.Run();
      // The query is closed once Run has returned the DataTable, which is read afterwards.
      qPrint.Close();
      if (dtPrint.Rows.Count != 1)
        return null;

      string serializedPrint   = dtPrint.Rows[0]["SerializedPrinter"] as string;
      return Deserialize(serializedPrint);
    }

    /// <summary>
    /// Reads the per-user registry subkey for the operation. A missing subkey, a missing or empty
    /// value, or any exception gives null.
    /// </summary>
    static public Printer LoadPrinter(string inOperation)
    {
			if (IsWindows())
			{
      	try
      	{
        	RegistryKey hPrintKey      = Registry.CurrentUser.OpenSubKey(
                                 "Software\\Ixvarel Protective Services" +
                                 "\\HQ\\Printers\\" + inOperation);
        	if (hPrintKey == null)
          	return null;
        
        	hPrintKey.GetValue("PrinterName");
        	// The JSON written by SavePrinter(string) is stored under the value name PageSettings.
        	string serializedPrint     = hPrintKey.GetValue("PageSettings") as string;
        	hPrintKey.Close();
        	return Deserialize(serializedPrint);
      	}
      	catch 
      	{
        	return null;
      	}
			}
			else
				return null;	// no printing
    }

    /// <summary>
    /// Converts the whole object to JSON with the project's serializer settings. Any failure gives
    /// null, which both SavePrinter overloads treat as a failed save.
    /// </summary>
    protected string Serialize()
    {
			try
			{
				Newtonsoft.Json.JsonSerializer serializer = HQ.DevSupport.JsonConverters.CreateSerializer();
				return JObject.FromObject(this, serializer).ToString();
			}
			catch
			{
				return null;
			}
    }

    /// <summary>
    /// Reverses Serialize. Null, empty or unparsable text yields null instead of an exception.
    /// </summary>
    static protected Printer Deserialize(string s)
    {
    	if (string.IsNullOrEmpty(s))
    		return null;
			try
			{
				Newtonsoft.Json.JsonSerializer serializer = HQ.DevSupport.JsonConverters.CreateSerializer();
				return JObject.Parse(s).ToObject<Printer>(serializer);
			}
			catch
			{
				return null;
			}
    }

    /// <summary>
    /// With no Key yet this inserts a new row; otherwise it updates the row the Key identifies. It
    /// returns false only when serialization fails.
    /// </summary>
    protected bool SavePrinter(ConnMgr inConnMgr, string inOperation)
    {
      string serializedPrinter   = Serialize();
      if (serializedPrinter == null)
        return false;
      string sql  = (Key == null) ? "INSERT" : "UPDATE";
      sql        += " printers SET PrinterName=@PrinterName, SerializedPrinter=@SerializedPrinter";
      if (Key != null)
        sql      += " WHERE " + PrimaryKey.WhereClause;
      NonQuery nq = new NonQuery(inConnMgr, sql);
      nq.AddInputParameter("@PrinterName", Name);
      nq.AddInputParameter("@SerializedPrinter", serializedPrinter);
      // Storing the key returned by Run means the next save of this instance takes the UPDATE
      // branch.
      Key         = nq.Run(Key);
      nq.Close();
      return true;
    }

    /// <summary>
    /// Opens the operation's subkey for writing, creating it if needed, then writes the printer
    /// name and the JSON. It returns true only after both values are written.
    /// </summary>
    protected bool SavePrinter(string inOperation)
    {
			if (IsWindows())
			{
      	RegistryKey hPrintKey;
      	try
      	{
        	hPrintKey = Registry.CurrentUser.OpenSubKey(
                             "Software\\Ixvarel Protective Services\\HQ\\Printers\\" +
                             inOperation, true);
      	}
      	catch 
      	{
        	hPrintKey = null;
      	}
      	if (hPrintKey == null)
      	{
        	try
        	{
          	hPrintKey = Registry.CurrentUser.CreateSubKey(
                              "Software\\Ixvarel Protective Services\\HQ\\Printers\\" +
                              inOperation);
          	if (hPrintKey == null)
          	 	return false;
        	}
        	catch 
        	{
        	}
      	}
      	try
      	{
        	string serializedPrinter = Serialize();
        	if (serializedPrinter == null)
        	 	return false;
        
        	hPrintKey.SetValue("PrinterName", Name);
        	hPrintKey.SetValue("PageSettings", serializedPrinter);
        	return true;
      	}
      	catch
      	{
      	}
			}
      return false;
    }

    /// <summary>
    /// Stays null until a database save assigns it.
    /// </summary>
    public PrimaryKey       Key                   { get; private set; }

    protected Printer(PageSettings inPageSettings)
    {
      mPageSettings = inPageSettings;
    }

    public PageSettings     PageSettings          { get {return mPageSettings;}
                                                    set {mPageSettings = value;}}
    /// <summary>
    /// Reads and renames the printer itself through the wrapped PrinterSettings, not a page-level
    /// value.
    /// </summary>
    public string           Name                  { get {return mPageSettings.PrinterSettings.PrinterName;}
                                                    set {mPageSettings.PrinterSettings.PrinterName = value;}}
    public PaperSource      PaperSource           { get {return mPageSettings.PaperSource;}
                                                    set {mPageSettings.PaperSource = value;}}
    public PaperSourceKind  PaperSourceKind       { get {return mPageSettings.PaperSource.Kind;}}
    public PaperSize        PaperSize             { get {return mPageSettings.PaperSize;}
                                                    set {mPageSettings.PaperSize = value;}}
    public PaperKind        PaperSizeKind         { get {return mPageSettings.PaperSize.Kind;}}
    public bool             CanDuplex             { get {return mPageSettings.PrinterSettings.CanDuplex;}}
    public Duplex           Duplex                { get {return mPageSettings.PrinterSettings.Duplex;}
                                                    set {mPageSettings.PrinterSettings.Duplex = value;}}
    public bool             Landscape             { get {return mPageSettings.Landscape;}
                                                    set {mPageSettings.Landscape = value;}}
    /// <summary>
    /// Always the inverse of Landscape; setting either one flips the same flag.
    /// </summary>
    public bool             Portrait              { get {return !mPageSettings.Landscape;}
                                                    set {mPageSettings.Landscape = !value;}}

    /// <summary>
    /// Hands this printer to the report, which does the setup and supplies the result.
    /// </summary>
    public bool             SetupReport(ReportProxy inReport)
    {
      return inReport.SetupPrinter(this);
    }

    private PageSettings mPageSettings;
  }
}
