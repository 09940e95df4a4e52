/*
 * Builds a fillable release form for a test series from a stored text template. The static helpers
 * map the three release-form receivable keys to steps and find any existing form document.
 * Preparing a form first picks a template document key and, where one exists, its translation for
 * the series language. It then loads the exam details and reads the template text, splits it into
 * brace-delimited sections and substitutes placeholders. ReleaseFormHTML turns that text into HTML
 * with signature pads and text inputs, and its constructor runs the whole sequence.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using System.Web;

namespace HQ
{
  /// <summary>
  /// Subclasses supply signature-line and field rendering; PrepareText fills the section
  /// properties, and most of the fields it uses are set by LoadExamInformation and LoadReportFile
  /// along the way.
  /// </summary>
  public abstract class ReleaseForm
  {
    protected ConnMgr mConnMgr;
    public Boolean IsValid { get; protected set; }
    public String Text     { get; protected set; }
    public PrimaryKey TestSeriesKey { get; protected set; }
    public PrimaryKey DocKey        { get; protected set; }
    public CLang Lang               { get; protected set; }
    public HQ.ActionSys.ActionProcessor.CompanyInfo CompanyInfo { get; protected set; }
    public Dictionary<String, String> DocInfo { get; set; }
    public String PageHeader { get; set; }
    public String Header     { get; set; }
    public String Body       { get; set; }
    public String Footer     { get; set; }
    public String PageFooter { get; set; }

    //============================
    public ReleaseForm(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, HQ.ActionSys.ActionProcessor.CompanyInfo companyInfo)
    {
      mConnMgr = inConnMgr;
      TestSeriesKey = inTestSeriesKey;
      CompanyInfo = companyInfo;
    }

    //============================
    protected abstract String CreateSigLines(String inText, Boolean inInline);

    //============================
    protected abstract String CreateFields(String inText);

    //============================
    public static int RFStep(PrimaryKey inReceivableKey)
    {
      // Maps the three release-form receivable indexes to steps 1 to 3 in order, e.g. 128 gives 2;
      // any other index gives -1.
      switch (inReceivableKey.Index)
      {
        case 127L: return 1;
        case 128L: return 2;
        case 129L: return 3;
        default  : return -1;
      }
    }

    //============================
    public static PrimaryKey RFReceivableKey(int inStep)
    {
      // Inverse of RFStep: steps 1 to 3 give keys 127 to 129 with an unknown owner, and any other
      // step gives null.
      switch (inStep)
      {
        case 1 : return new PrimaryKey(127L, PrimaryKey.EOwner.eUnknown);
        case 2 : return new PrimaryKey(128L, PrimaryKey.EOwner.eUnknown);
        case 3 : return new PrimaryKey(129L, PrimaryKey.EOwner.eUnknown);
        default: return null;
      }
    }

    //============================
    public static PrimaryKey NextReceivable(PrimaryKey inCurrentReceivable)
    {
      // Example: 127 gives step 1 and returns the key for 128, while 129 gives step 3 and
      // RFReceivableKey(4) returns null, so the last step has no successor.
      var rfStep = RFStep(inCurrentReceivable);
      // A key outside the release-form set has no next step.
      if (rfStep <= 0) return null;
      
      return RFReceivableKey(rfStep+1);
    }

    //============================
    public static Boolean IsReleaseFormReceivable(PrimaryKey inReceivableKey)
    {
      // Null is handled here because RFStep reads Index without a check.
      if (inReceivableKey == null) return false;

      return RFStep(inReceivableKey) > 0;
    }


    //============================
    // Returns true if the provided test series has a release form.
    public static Boolean HasReleaseForm(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
    {
      // Runs the async query on the thread pool and blocks for the result, so a failure surfaces
      // wrapped in an AggregateException.
      return Task.Run(() => HasReleaseFormAsync(inConnMgr, inTestSeriesKey)).Result;
    }

    //============================
    // Returns true if the provided test series has a release form.
    public static async Task<Boolean> HasReleaseFormAsync(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
    {
      var key = await ExistingReleaseFormAsync(inConnMgr, inTestSeriesKey);

      return key != null;
    }

    //============================
    // Returns the primary key of an existing released form.
    public static PrimaryKey ExistingReleaseForm(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
    {
      return Task.Run(() => ExistingReleaseFormAsync(inConnMgr, inTestSeriesKey)).Result;
    }

    //============================
    // Returns the primary key of an existing released form.
    public static async Task<PrimaryKey> ExistingReleaseFormAsync(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
    {
      // Any document owned by the test series and filed under one of the three release-form
      // receivables counts, whichever step it belongs to.
      var queryText = "SELECT documents.PK_Index FROM documents WHERE Owner2=@Owner2 AND Owner2Key=@Owner2Key AND FK_Receivables IN (127,128,129)";
      var q         = new Query(inConnMgr, queryText, "documents");

      q.AddInputParameter("@Owner2",    PrimaryKey.EOwner.eTestSeries);
      q.AddInputParameter("@Owner2Key", inTestSeriesKey);

      var data = await q.RunAsync();
      q.Close();

      // With several matching documents, only the first row returned is used.
      if (data.Rows.Count == 0) return null;

      return new PrimaryKey(data.Rows[0], PrimaryKey.EOwner.eUnknown);
    }

    //============================
    public static Boolean UseGenRFs(ConnMgr inConnMgr)
    {
      // The setting defaults to "False", and only a case-insensitive "True" turns generated forms
      // on.
      return inConnMgr.GetServerValue("USE_GENERATED_RELEASEFORM", Boolean.FalseString, false).Equals(Boolean.TrueString, StringComparison.OrdinalIgnoreCase);
    }

    //============================
    public static Boolean NeedsReleaseForm(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, HQ.ActionSys.ActionProcessor.CompanyInfo inCompanyInfo, Boolean inAllowPDF)
    {
      // All three conditions must hold: generated forms on, no stored form yet, and a template key
      // that resolves to a non-zero index.
      if (!UseGenRFs(inConnMgr)) return false;

      if (HasReleaseForm(inConnMgr, inTestSeriesKey)) return false;

      return GetDocKey(inConnMgr, inTestSeriesKey, inCompanyInfo, inAllowPDF) != null;
    }

    //============================
    protected virtual void GetDocKey(Boolean inAllowPDF)
    {
      // Stores the resolved template key on the instance; the result may be null when nothing
      // resolves.
      DocKey = GetDocKey(mConnMgr, TestSeriesKey, CompanyInfo, inAllowPDF);
    }

    //============================
    protected static PrimaryKey GetDocKey(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, HQ.ActionSys.ActionProcessor.CompanyInfo inCompanyInfo, Boolean inAllowPDF)
    {
      PrimaryKey      result = null;

      // Unused below.
      var defaultDB  = CLang.DefaultDB;
      var useGenRFs = UseGenRFs(inConnMgr);

      var queryText = "";
      // The column pair depends on the generated-forms setting: NewReleaseForm when it is on,
      // ReleaseForm otherwise.
      if (useGenRFs)
        queryText = "SELECT poly_auths.NewReleaseForm AS ReleaseForm1, contracts.NewReleaseForm AS ReleaseForm2 FROM testseries INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index INNER JOIN contracts ON contracts.PK_Index=poly_auths.FK_Contracts WHERE "+PrimaryKey.WhereClauseForTable("testseries");
      else
        queryText = "SELECT poly_auths.ReleaseForm AS ReleaseForm1, contracts.ReleaseForm AS ReleaseForm2 FROM testseries INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index INNER JOIN contracts ON contracts.PK_Index=poly_auths.FK_Contracts WHERE "+PrimaryKey.WhereClauseForTable("testseries");

      var q = new Query(inConnMgr, queryText, "contracts");

      inTestSeriesKey.AddWhereParms(q);

      var data = q.Run();
      q.Close();

      // Only a single joined row is used; with no row the fallbacks below decide the key.
      if (data.Rows.Count == 1)
      {
        var row = data.Rows[0];

        // The authorisation's form takes precedence over the contract's, and the contract's is
        // used only when the authorisation column is null.
        if (!row.IsNull("ReleaseForm1"))
          result = new PrimaryKey(row, "ReleaseForm1");
        else if (!row.IsNull("ReleaseForm2"))
          result = new PrimaryKey(row, "ReleaseForm2");
      }

      // With generated forms on, a missing key falls back to the company-prefixed setting, then to
      // the global one. Example: the prefixed setting is unset, so it reads "0", giving index 0,
      // and the global setting or its built-in default replaces it.
      if (useGenRFs)
      {
        if (result == null && inCompanyInfo != null)
          result = new PrimaryKey(long.Parse(inConnMgr.GetServerValue($"DEFAULT_RELEASE_FORM_{inCompanyInfo.Prefix}", "0", false)));

        if (result == null || result.Index == 0L)
          result = new PrimaryKey(long.Parse(inConnMgr.GetServerValue("DEFAULT_RELEASE_FORM", "324470", false)));
      }

      // The PDF defaults are tried only when the caller allows them and no non-zero key has been
      // found, again company-prefixed first and global second.
      if ((result == null || result.Index == 0L) && inAllowPDF)
      {
        if (inCompanyInfo != null)
          result = new PrimaryKey(long.Parse(inConnMgr.GetServerValue($"DEFAULT_POLY_RELEASE_FORM_{inCompanyInfo.Prefix}", "0", false)));
        if (result == null || result.Index == 0L)
          result = new PrimaryKey(long.Parse(inConnMgr.GetServerValue("DEFAULT_POLY_RELEASE_FORM", "252651", false)));
      }

      // Index 0 from any setting means no form, so the caller sees null.
      if (result.Index == 0L)
        result = null;

      return result;
    }

    //============================
    protected void GetLangDocKey()
    {
      // The language is read from the test series only once and cached in Lang, so later calls
      // reuse it.
      if (Lang == null)
      {
        var queryText = "SELECT Lang FROM testseries WHERE "+PrimaryKey.WhereClauseForTable("testseries");

        var q = new Query(mConnMgr, queryText, "testseries");
        TestSeriesKey.AddWhereParms(q);
        var data = q.Run();
        q.Close();
        // The stored Lang column is cast through byte to the language enum.
        Lang = CLang.GetLanguage((CLang.ELang)(byte)data.Rows[0]["Lang"]);
      }

      var newDocKey = GetLangDocKey(mConnMgr, DocKey, Lang);
      // Without a translation the untranslated DocKey stays in place.
      if (newDocKey == null) return;

      DocKey = newDocKey;
    }

    //============================
    protected static PrimaryKey GetLangDocKey(ConnMgr inConnMgr, PrimaryKey inDocKey, CLang inLang)
    {
      // The default database language needs no translation, so null here means keep the original
      // key.
      if (inLang == null || inLang == CLang.DefaultDB) return null;

      var result = CTranslator.Translate(inConnMgr, PrimaryKey.EOwner.eReport, inDocKey, inLang);
      if (result != null) return new PrimaryKey(result.Translation);

      return null;
    }

    //============================
    protected String GetDocInfo(String inKey)
    {
      // Case-insensitive linear lookup; DocInfo must already be filled by PrepareText. A missing
      // key gives an empty string rather than null.
      foreach (var kvp in DocInfo)
      {
        if (kvp.Key.Equals(inKey, StringComparison.OrdinalIgnoreCase ))
          return kvp.Value;
      }

      return "";
    }

    //============================
    protected String[] GetDocInfo(String inKey, char inSep=',')
    {
      var info = GetDocInfo(inKey);
      // A missing or empty entry yields an empty array instead of one empty element.
      if (String.IsNullOrEmpty(info)) return Array.Empty<String>();

      return info.Split(inSep);
    }

    //============================
    protected virtual Boolean PrepareText()
    {
      // Exam details must be loaded before any FillInForm call below, because the placeholders
      // read the fields it sets.
      LoadExamInformation();
      var success = LoadReportFile();
      if (success == false) return false;

      // DOCINFO holds "key: value" pairs separated by semicolons; a pair that does not split into
      // exactly two parts on ':' is skipped, and a repeated key makes Dictionary.Add throw.
      var docInfo = ExtractSection("DOCINFO", Text);
      DocInfo = new Dictionary<string, string>();
      foreach (var field in docInfo.Split(';'))
      {
        var fieldData = field.Split(':');
        if (fieldData.Length == 2)
          DocInfo.Add(fieldData[0].Trim(), fieldData[1].Trim());
      }

      // "{HEADER}" cannot match inside "{PAGE_HEADER}" because the search includes the opening
      // brace, so the two sections stay separate.
      PageHeader = ExtractSection("PAGE_HEADER" , Text);
      Header     = ExtractSection("HEADER"      , Text);
      Body       = ExtractSection("BODY"        , Text);
      Footer     = ExtractSection("FOOTER"      , Text);
      PageFooter = ExtractSection("PAGE_FOOTER" , Text);

      PageHeader = FillInForm(PageHeader);
      Header     = FillInForm(Header);
      // Signature lines and fields are expanded before FillInForm, so their tags are gone before
      // placeholder substitution; body signatures are inline, footer ones are gathered into rows.
      Body       = CreateSigLines(Body, true);
      Body       = CreateFields(Body);
      Body       = FillInForm(Body);
      Footer     = CreateSigLines(Footer, false);
      Footer     = CreateFields(Footer);
      Footer     = FillInForm(Footer);

      return true;
    }

    //============================
    protected virtual Boolean LoadReportFile()
    {
      // Resolution here always allows the PDF defaults, so a template is found whenever any
      // configured default exists.
      if (DocKey == null) GetDocKey(true);
      if (DocKey == null) return false;

      // May swap DocKey for the translated document before the file is read.
      GetLangDocKey();

      var fn = "";
      var  ms = LoadFileData(out fn);

      return ProcessReportFile(fn, ms);
    }

    //============================
    protected virtual Boolean ProcessReportFile(String fn, MemoryStream ms)
    {
      // Only .txt templates are accepted by the base class; any other file makes preparation fail.
      if (!fn.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
        return false;

      Text = new StreamReader(ms).ReadToEnd();

      return true;
    }

    //============================
    virtual protected MemoryStream LoadFileData(out String outFileName)
    {
      var queryText = "SELECT FileName, FileData FROM documents WHERE PK_Index=@PK_Index";

      var q = new Query(mConnMgr, queryText, "documents");
      q.AddInputParameter("@PK_Index", DocKey);

      var data = q.Run();
      q.Close();

      // A key that resolves but has no document row throws instead of returning false.
      if (data.Rows.Count == 0)
        throw new Exception("Document not found.");

      outFileName = data.Rows[0]["FileName"].ToString();
      // The blob is wrapped in a stream rewound to the start so the reader gets the whole file.
      var ms      = new MemoryStream((Byte[])data.Rows[0]["FileData"]);
      ms.Position = 0;

      return ms;
    }

    //============================
    protected String CreateIDFromName(String inPrefix, String inName)
    {
      // Strips spaces and braces so the result can serve as an element id, e.g. "sig" plus
      // "Witness {1}" gives "sigWitness1".
      return inPrefix + inName.Replace(" ", "").Replace("{", "").Replace("}", "");
    }

    //============================
    protected String CreateUniqueIDFromName(String inPrefix, String inName, Func<String, Boolean> inLookupName)
    {
      var regName = CreateIDFromName(inPrefix, inName);

      return CreateUniqueID(regName, inLookupName);
    }

    //============================
    protected String CreateUniqueID(String inID, Func<String, Boolean> inLookupName)
    {
      // The lookup returns true when an id is taken; a free id is returned unchanged.
      if (!inLookupName(inID))
        return inID;

      var iteration = 1;
      // A trailing digit is used as the starting counter. Example: "sigA" is taken, so it becomes
      // "sigA1" with base "sigA", and if that is taken too the loop tries "sigA2", "sigA3" and so
      // on.
      if (!char.IsDigit(inID[inID.Length-1]))
        inID = $"{inID}1";
      else
        iteration = int.Parse(inID[inID.Length-1].ToString());;

      var baseID = inID.Substring(0, inID.Length-1);
      while (inLookupName(inID))
      {
        iteration++;
        inID = $"{baseID}{iteration.ToString()}";
      }

      return inID;
    }

    //============================
    protected String ExtractSection(String inSection, String inDoc)
    {
      inSection = "{" + inSection + "}";
      // Sections are written as {NAME}...{/NAME}; a missing start gives an empty section.
      var beg = inDoc.IndexOf(inSection);
      if (beg < 0)
        return "";

      beg += inSection.Length;

      var endToken = inSection.Replace("{", "{/");
      var end      = inDoc.IndexOf(endToken, beg);
      // A missing end tag lets the section run to the end of the document.
      if (end < 0)
        end = inDoc.Length;

      var len = end - beg;

      var section = inDoc.Substring(beg, len);

      section = CorrectLineBreaks(section);

      return section;
    }

    //============================
    protected virtual String CorrectLineBreaks(String inText)
    {
      // Normalises Windows line endings to '\n'; the HTML override converts newlines to <br/>
      // instead.
      inText = inText.Replace("\r\n", "\n");
      
      return inText;
    }

    //============================
    protected void LoadExamInformation()
    {
      // With no test series the exam fields stay null and placeholders fill with empty text.
      if (TestSeriesKey == null) return;
      // The left joins to contacts return one row per test contact; the exam subject's fields
      // repeat on every row, so the first row suffices.
      var queryText = "SELECT employees.FirstName, employees.MiddleName, employees.LastName, employees.Suffix," +
                      "contacts.FName, contacts.LName, contacts.Title," +
                      "testtypes.Type, sch_polygraph.DateTime, testresults.TestDate," +
                      "clients.FK_Divisions, clients.Name" +
                      " FROM testseries" +
                      " INNER JOIN poly_auths ON poly_auths.PK_Index=testseries.FK_PolyAuths" +
                      " INNER JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index" +
                      " INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index" +
                      " INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
                      " INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index" +
                      " INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index AND testresults.ParentTest IS NULL" +
                      " LEFT JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index" +
                      " LEFT JOIN testcontacts ON testcontacts.OwnerKey=testseries.PK_Index AND testcontacts.Owner=@Owner" +
                      " LEFT JOIN contacts ON testcontacts.FK_Contacts=contacts.PK_Index" +
                      " WHERE "
                      +PrimaryKey.WhereClauseForTable("testseries");
      var q = new Query(mConnMgr, queryText, "testseries");

      TestSeriesKey.AddWhereParms(q);
      q.AddInputParameter("@Owner", PrimaryKey.EOwner.eTestSeries);

      var data = q.Run();
      q.Close();

      // Throws when the series has no matching row, for example when no top-level test result
      // exists for the inner join.
      var row = data.Rows[0];
      FName = row["FirstName"].ToString();
      MName = row["MiddleName"].ToString();
      // Middle name and suffix carry their own leading space so "{fullname}" composes cleanly,
      // e.g. "Ann", "", "Lee", "" gives "Ann Lee".
      MName = string.IsNullOrEmpty(MName) ? "" : " "+MName;
      LName = row["LastName"].ToString();
      Suffix = row["Suffix"].ToString();
      Suffix = string.IsNullOrEmpty(Suffix) ? "" : " "+Suffix;
      Client = row["Name"].ToString();
      var type = (Tests.ETestTypes)(Int64)row["Type"];
      TestType = Tests.TypeName(type);

      Contacts = new List<(String fName, String lName, String title)>();
      foreach (DataRow drow in data.Rows)
      {
        // A series without contacts still yields one row with null contact columns, which must not
        // become an empty contact.
        if (drow.IsNull("FName")) continue;
        
        Contacts.Add((drow["FName"].ToString(), drow["LName"].ToString(), drow["Title"].ToString()));
      }


      // Falls back to "<unknown>" when no company info was given or its name is null.
      Company = CompanyInfo?.Name ?? "<unknown>";
    }

    /// <summary>
    /// Exam details set by LoadExamInformation and read by FillInForm and FillInContacts.
    /// </summary>
    private String FName;
    private String LName;
    private String MName;
    private String Suffix;
    private String Client;
    private String TestType;
    private String Company;
    private String ExamDate;
    private List<(String fName, String lName, String title)> Contacts;
    
    //============================
    protected virtual String FillInForm(String inText)
    {
      // Contact blocks are resolved first, so their {title} and {contact} tokens are settled
      // before the general placeholders.
      inText = FillInContacts(inText);

      // Each value passes through FormValue, so it is HTML-encoded only when rendering HTML.
      if (inText.Contains("{fullname}")) inText = inText.Replace("{fullname}", FormValue($"{FName}{MName} {LName}{Suffix}"));
      if (inText.Contains("{name_f}"))   inText = inText.Replace("{name_f}", FormValue(FName??""));
      if (inText.Contains("{name_m}"))   inText = inText.Replace("{name_m}", FormValue(MName??""));
      if (inText.Contains("{name_l}"))   inText = inText.Replace("{name_l}", FormValue(LName??""));
      if (inText.Contains("{name_s}"))   inText = inText.Replace("{name_s}", FormValue(Suffix??""));
      if (inText.Contains("{name_fl}"))  inText = inText.Replace("{name_fl}", FormValue($"{FName} {LName}"));
      if (inText.Contains("{name_lf}"))  inText = inText.Replace("{name_lf}", FormValue($"{LName}, {FName}"));
      if (inText.Contains("{type}"))     inText = inText.Replace("{type}", FormValue(TestType));
      if (inText.Contains("{client}"))   inText = inText.Replace("{client}", FormValue(Client));
      if (inText.Contains("{company}"))  inText = inText.Replace("{company}", FormValue(Company));
      if (inText.Contains("{examdate}"))  inText = inText.Replace("{examdate}", FormValue(ExamDate));

      return inText;
    }

    //============================
    private String FormValue(String inValue)
    {
      // HTML output gets values encoded so names containing markup characters display as text.
      return this is ReleaseFormHTML ? HttpUtility.HtmlEncode(inValue) : inValue;
    }

    //============================
    private String FillInContacts(String inText)
    {
      // Each pass either removes the first {if_contact:Title}...{/if_contact} block or truncates
      // the text, so the loop ends when no opening tag remains.
      while (true)
      {
        var start = inText.IndexOf("{if_contact:", 0);
        if (start < 0) return inText;

        // 12 is the length of "{if_contact:", so truePos points at the first character of the
        // title.
        var truePos = start + 12;
        var end     = inText.IndexOf("}", truePos);
        if (end < 0)
        {
          // An unterminated tag drops everything from the tag onward.
          inText = inText.Remove(start);
          return inText;
        }
        var title = inText[truePos..end].Trim();

        truePos = end + 1;
        var contactEnd = inText.IndexOf("{/if_contact}", truePos);
        if (contactEnd < 0)
        {
          inText = inText.Remove(start);
          return inText;
        }
        // blockEnd is the closing brace of "{/if_contact}", the last character removed.
        var blockEnd = inText.IndexOf("}", contactEnd);

        var titles = title.Split(' ');
        // A contact matches if its title contains the whole requested title or, for multi-word
        // requests, any single word of it, compared case-insensitively; the first match in load
        // order wins.
        var t      = Contacts.Find(c => 
          {
            if (c.title.Contains(title, StringComparison.OrdinalIgnoreCase))
              return true;
            if (titles.Length == 1)
              return false;

            foreach (var subTitle in titles)
            {
              if (c.title.Contains(subTitle, StringComparison.OrdinalIgnoreCase))
                return true;
            }

            return false;
          }
        );
        // Find returns the default tuple when nothing matches, so all-null fields mean no contact,
        // and the block is removed entirely.
        if (t.fName == null && t.lName == null && t.title == null)
        {
          inText = inText.Remove(start, blockEnd-start+1);
        }
        else
        {
          // The block's inner text, between the opening tag's brace and the closing tag, replaces
          // the whole block with the contact's title and name filled in.
          var newBlock = inText[(end+1)..contactEnd];
          newBlock = newBlock.Replace("{title}", FormValue(t.title));
          newBlock = newBlock.Replace("{contact}", FormValue($"{t.fName} {t.lName}"));

          inText = inText.Remove(start, blockEnd-start+1);
          inText = inText.Insert(start, newBlock);
        }
      }
    }
  }

  //########################################################################
  public class ReleaseFormHTML : ReleaseForm
  {
    /// <summary>
    /// Header and body joined for display; the page header and footer are kept separately.
    /// </summary>
    public String FormText
    { 
      get
      {
        return $"{Header}<br/>"+
               $"<p>{Body}</p>";
      }
    }
    

    public String FormFooter
    {
      get
      {
        if (!String.IsNullOrEmpty(Footer))
          return $"<hr/>{Footer}";

        return "";
      }
    }

    /// <summary>
    /// SigLines holds each generated signature canvas id, used both to keep ids unique and to count
    /// signatures.
    /// </summary>
    public int                SigCount { get {return SigLines.Count; } }
    public List<String>       SigLines { get; set; } = new ();

    //============================
    public ReleaseFormHTML(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, HQ.ActionSys.ActionProcessor.CompanyInfo companyInfo) : base(inConnMgr, inTestSeriesKey, companyInfo)
    {
      // Construction does all database and template work and throws if the form cannot be
      // prepared.
      Prepare();
    }

    //============================
    public void Prepare()
    {
      var success = PrepareText();
      if (!success) throw new Exception("Failed to prepare release form.");

      // The page header and footer are filled again here and wrapped in their HTML framing;
      // IsValid is set only after this succeeds.
      PageHeader = $"<h2 style=\"text-align:center\">{FillInForm(PageHeader)}</h2>";
      PageFooter = $"<br/><hr/>{FillInForm(PageFooter)}";

      IsValid = true;
    }

    //============================
    protected override String CorrectLineBreaks(String inText)
    {
      // Runs on every extracted section, so template line breaks show up as HTML breaks.
      inText = inText.Replace("\n", "<br/>");
      return inText;
    }

    //============================
    protected override String FillInForm(String inText)
    {
      inText = base.FillInForm(inText);

      // Rewrites the <center> element as a flex div with centered content.
      if (inText.Contains("<center>"))
      {
        inText = inText.Replace("<center>", "<div style=\"text-align:center; justify-content:center; display:flex\">");
        inText = inText.Replace("</center>", "</div>");
      }

      return inText;
    }

    //============================
    protected String CreateFooterRow()
    {
      // Placeholders are numbered from the current signature count, e.g. with 2 signatures so far
      // the cells hold "{sig2}" and "{sig3}".
      var sig      = SigLines.Count;
      var footer = $"<div class=\"row\">"+
                      $"<div class=\"col-lg-6\" style=\"height:275px;\">{{sig{sig}}}</div>"+
                      $"<div class=\"col-lg-6\" style=\"height:275px;\">{{sig{sig+1}}}</div>"+
                    $"</div>";
      // A break is inserted only when earlier signatures exist above this row.
      if (SigCount > 0)
        footer = "<br/>"+footer;

      return footer;
    }

    //============================
    protected override String CreateFields(String inText)
    {
      int beg = 0;
      while (true)
      {
        // Searching restarts at beg because the replaced tag no longer contains "{field_text;".
        beg = inText.IndexOf("{field_text;", beg);
        if (beg < 0) break;

        var truePosition = beg + "{field_text;".Length;
        var endPos       = truePosition;
        var nesting      = 0;
        // Tracks nested braces so a name containing {...} does not end the tag early; endPos stops
        // on the tag's own closing brace.
        while (endPos < inText.Length)
        {
          if (inText[endPos] == '{')
            nesting++;
          else if (inText[endPos] == '}')
          {
            if (nesting > 0) nesting--;
            else break;
          }

          endPos++;
        }

        var tag  = inText.Substring(beg, endPos-beg+1);
        var midX = tag.IndexOf(';');
        // Example: "{field_text;First Name}" gives midX 11 and name "First Name".
        var name = tag.Substring(midX+1, tag.Length-midX-2).Trim();     // -2 trims off opening ; and final }
        // Replace substitutes every identical tag at once, so repeated fields share one input.
        inText = inText.Replace(tag, BuildTextField(name));
      }

      return inText;
    }

    //============================
    protected String BuildTextField(String inName)
    {
      // The id drops spaces while the placeholder shows the original name, e.g. "First Name" gives
      // id "FirstName".
      String text = $"<input type='text' style='display: inline; width: auto;' name='rf_field' id='{inName.Replace(" ", "")}' placeholder='{inName}'>";

      return text;
    }

    //============================
    protected String BuildSigLine(String inName, String row)
    {
      // Uniqueness is checked against ids already built, so two lines with the same name get
      // distinct canvas ids.
      var regName  = CreateUniqueIDFromName("sig", inName, id => SigLines.Contains(id));
      var dateName = CreateIDFromName("date", regName);
      
      // A standalone inline pad takes half the width; inside a footer row cell it takes the full
      // cell.
      String t = $"<div id=\"signature-pad\" class=\"signature-pad\" style=\"height:275px;width:{(row == null ? "50%" : "100%")}\">"+
                   $"  <div id=\"canvas-wrapper\" class=\"signature-pad--body\">"+
                    $"    <canvas id=\"{regName}\"></canvas>"+
                   $"  </div>"+      
                   $"  <div class=\"signature-pad--footer\">"+
                    $"    <b>---- {inName} sign above ----</b>"+
                    $"<hr />"+
                    $"    <div class=\"signature-pad--actions\">"+
                      $"      <div class=\"column\">"+
                          $"          <button type=\"button\" class=\"btn btn-info\" data-action=\"clear\" onclick=\"doClearForm('{regName}');\">Clear Signature</button>"+
                          $"          <input type='text' style='display: none; width: auto;' name='rf_field' id='{dateName}' value='{DateTime.Today.ToShortDateString()}'>"+
                      $"      </div>"+
                    $"    </div>"+
                  $"  </div>"+  
                $"</div>";

      // Inside a footer row, the pad replaces the placeholder named after the generated id, and
      // the updated row is returned.
      if (row != null)
        row = row.Replace("{"+regName+"}", t);

      // Registered after building, so the next call's uniqueness check and CreateFooterRow
      // numbering see this id.
      SigLines.Add(regName);

      return row??t;
    }

    //============================
    protected override String CreateSigLines(String inText, Boolean inInline)
    {
      int beg = 0, per = 0;
      String row = null;
      while (true)
      {
        // Search restarts at beg because each tag is replaced or removed before the next pass.
        beg = inText.IndexOf("{SigLine;", beg);
        if (beg < 0) break;

        var truePosition = beg + "{SigLine;".Length;
        var endPos       = truePosition;
        var nesting      = 0;
        while (endPos < inText.Length)
        {
          if (inText[endPos] == '{')
            nesting++;
          else if (inText[endPos] == '}')
          {
            if (nesting > 0) nesting--;
            else break;
          }

          endPos++;
        }

        var tag  = inText.Substring(beg, endPos-beg+1);
        var midX = tag.IndexOf(';');
        var name = tag.Substring(midX+1, tag.Length-midX-2).Trim();     // -2 trims off opening ; and final }

        // Footer signatures are taken out of the text and gathered two per row, while inline ones
        // replace their tag in place.
        if (!inInline)
        {
          inText = inText.Replace(tag, "");

          if (row == null)
            row = CreateFooterRow();

          row = BuildSigLine(name, row);
        }
        else
        {
          inText = inText.Replace(tag, BuildSigLine(name, null));
        }

        // per alternates between 1 and 0, so every second footer signature completes a row and
        // appends it to the end of the text.
        per = (per + 1) % 2;
        if (per == 0)
        {
          if (!inInline)
          {
            inText += row;
            row     = null;
          }
        }
      }

      // An odd number of footer signatures leaves a half-filled row; its placeholder for the
      // current count is blanked and the row appended.
      if (row != null)
      {
        row = row.Replace($"{{sig{SigLines.Count}}}", "");
        inText += row;
      }

      return inText;
    }
  }
}
