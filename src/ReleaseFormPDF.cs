/*
 * Builds a PDF release form for a test series, reloads a saved one, and stores signed copies in
 * the documents table. For a new form, the inherited form text has its {SigLine;...},
 * {field_text;...} and {field_date;...} placeholders turned into angle-bracket tags, and the
 * result is drawn onto page one of a base PDF; as each tag is drawn, the position of its field is
 * recorded. Field positions are kept in mFieldLocations. EmbedFieldData writes unfilled fields
 * into the page as hidden annotations whose Subject names the field type, and GetFieldLocations
 * reads them back when a saved form is reopened. DrawSignature places an image at a recorded
 * field, and SavePDF inserts the result as a new document row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Data.SqlTypes;
using System.IO;

#pragma warning disable SYSLIB0011 // Type or member is obsolete - not applicable to .NET 9 upgrade


#pragma warning disable CA1416 // Validate platform compatibility

#pragma warning disable CA1305 // Specify IFormatProvider

#pragma warning disable CA1860 // Avoid using 'Enumerable.Any()' extension method

namespace HQ
{   
  /// <summary>
  /// Release form drawn and kept as a Syncfusion PDF, adding field tracking and signature placement
  /// to the inherited form text handling.
  /// </summary>
  public class ReleaseFormPDF : ReleaseForm
  {
    /// <summary>
    /// One signature, text or date field on page one; X and Y stay -1 until the markup drawer
    /// positions it, and Annotation is set only once the field is read from or embedded into the
    /// PDF.
    /// </summary>
    public class FieldData
    {
      public enum EType
      {
        Unknown,
        TextField,
        DateField,
        SigLine
      }

      public EType                Type { get; set; }
      public string               Name { get; set; }
      public string               ID { get; set; }
      public float                X { get; set; }
      public float                Y { get; set; }
      /// <summary>
      /// Set by MarkFieldUsed and DrawSignature; EmbedFieldData removes the annotation of a used
      /// field and adds one only for unused fields that lack it.
      /// </summary>
      public bool                 Used { get; set; }

      public Syncfusion.Pdf.Interactive.PdfAnnotation     Annotation { get; set; }

      public FieldData(EType inType, Syncfusion.Pdf.Interactive.PdfAnnotation inAnnotation)
      {
        Type = inType;
        Annotation = inAnnotation;
      }
    }

    /// <summary>
    /// Filled by the Build methods while the text is prepared, or read lazily from PDF annotations;
    /// SavePDF clears it so it is rebuilt from the saved page.
    /// </summary>
    protected List<FieldData>     mFieldLocations = new();
    /// <summary>
    /// Page area inside the MARGIN setting, in points.
    /// </summary>
    protected RectangleF          mClientRect = new();
    /// <summary>
    /// Area still free for drawing; each section drawn from the top moves Y down by the height it
    /// used and shrinks Height to match.
    /// </summary>
    protected RectangleF          mActiveRect = new();
    protected static Syncfusion.Pdf.Graphics.PdfBrush Brush = Syncfusion.Pdf.Graphics.PdfBrushes.Black;
    protected static Syncfusion.Pdf.Graphics.PdfPen Pen = new(Color.Black);
    /// <summary>
    /// Shared by all instances and created on the first CreateFonts call only, so the size given on
    /// that first call sticks for the process.
    /// </summary>
    protected static Syncfusion.Pdf.Graphics.PdfFont sFont;
    protected static Syncfusion.Pdf.Graphics.PdfStringFormat Format = new();
    protected static Syncfusion.Pdf.Graphics.PdfStringFormat CFormat = new(Syncfusion.Pdf.Graphics.PdfTextAlignment.Center);
    protected static Syncfusion.Pdf.Graphics.PdfStringFormat RFormat = new(Syncfusion.Pdf.Graphics.PdfTextAlignment.Right);
    protected static Syncfusion.Pdf.Graphics.PdfFont sTitleFont;
    protected static Syncfusion.Pdf.Graphics.PdfFont sSmallFont;
    protected static Syncfusion.Pdf.Graphics.PdfFont sUnderlineFont;
    protected Syncfusion.Pdf.Graphics.PdfFont   Font;
    protected Syncfusion.Pdf.Graphics.PdfFont   TitleFont;
    protected Syncfusion.Pdf.Graphics.PdfFont   SmallFont;
    protected Syncfusion.Pdf.Graphics.PdfFont   UnderlineFont;
    /// <summary>
    /// Height of the last run drawn without a forced wrap; DrawLine uses it as the underline
    /// offset, and the section wrapper adds it after the drawn height. Reset for each section.
    /// </summary>
    protected float             endHeightAdjust = 0;

    public string               Filename { get; protected set; }
    public PrimaryKey           PersonKey { get; protected set; }
    public string               PDFFooter { get; set; }
    public Syncfusion.Pdf.Parsing.PdfLoadedDocument PDF { get; protected set; }
    public bool                 Preexisting { get; protected set; }
    public Dictionary<string, string> FieldValues { get; set; }

    /// <summary>
    /// Returns null unless exactly one documents row matches, its receivable passes
    /// IsReleaseFormReceivable, and an owner resolves to a test series.
    /// </summary>
    static public ReleaseFormPDF DocumentAsReleaseForm(ConnMgr inConnMgr, PrimaryKey inDocKey)
    {
      string sql = "SELECT Owner, OwnerKey, Owner2, Owner2Key, FK_Receivables FROM documents WHERE " + PrimaryKey.WhereClause;
      Query q = new(inConnMgr, sql, "documents");
      inDocKey.AddWhereParms(q);
      DataTable tbl = q.Run();
      q.Close();
      if(tbl.Rows.Count != 1)
        return null;

      DataRow r = tbl.Rows[0];
      if(!IsReleaseFormReceivable(r.IsNull("FK_Receivables") ? null : new PrimaryKey(r, "FK_Receivables")))
        return null;

      PrimaryKey.EOwner owner = (PrimaryKey.EOwner)(int)r["Owner"];
      PrimaryKey ownerKey = new(r, "OwnerKey");
      // When the primary owner is not a test series, the second owner is tried. For example, an
      // employee owner with a test series second owner yields Owner2Key.
      if(owner != PrimaryKey.EOwner.eTestSeries && !r.IsNull("Owner2Key"))
      {
        owner = (PrimaryKey.EOwner)(int)r["Owner2"];
        ownerKey = new PrimaryKey(r, "Owner2Key");
      }
      if(owner != PrimaryKey.EOwner.eTestSeries)
        return null;

      return new ReleaseFormPDF(inConnMgr, ownerKey, inDocKey);
    }

    /// <summary>
    /// Called when the the existing release form data is needed.
    /// </summary>
    private ReleaseFormPDF(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, PrimaryKey inDocKey)
      : base(inConnMgr, inTestSeriesKey, null)
    {
      // The PDF must be loaded before GetFieldLocations, because with an empty list that method
      // reads the fields from the PDF's annotations and returns null without a PDF.
      DocKey = inDocKey;
      Preexisting = true;
      GetPersonKey();
      PDF = LoadPDF(DocKey);
      GetFieldLocations();
    }

    /// <summary>
    /// Builds a new form; the optional values fill matching text, date and signature-date fields
    /// with their text instead of leaving placeholders.
    /// </summary>
    public ReleaseFormPDF(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, ActionSys.ActionProcessor.CompanyInfo companyInfo, Dictionary<string, string> inFieldValues = null)
      : base(inConnMgr, inTestSeriesKey, companyInfo)
    {
      FieldValues = inFieldValues;
      Prepare();
    }

    public ReleaseFormPDF(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
      : base(inConnMgr, inTestSeriesKey, null)
    {
      // Loads the completed form that ExistingReleaseForm finds for the series and fails when
      // there is none.
      DocKey = ExistingReleaseForm(inConnMgr, inTestSeriesKey);
      if(DocKey == null)
        throw new Exception("No completed release form found.");

      Preexisting = true;
      GetPersonKey();
      PDF = LoadPDF(DocKey);
      GetFieldLocations();
    }

    /// <summary>
    /// Order matters: signature lines run before CreateFields because each one emits a
    /// {field_date;id} placeholder that CreateFields then turns into a date field; CreatePDF runs
    /// last so every tag is already in place. IsValid stays false when PrepareText fails.
    /// </summary>
    public void Prepare()
    {
      GetPersonKey();
      if(PrepareText())
      {
        PDFFooter = ExtractSection("FOOTER_PDF", Text);
        PDFFooter = CreateSigLines(PDFFooter, false);
        PDFFooter = CreateFields(PDFFooter);
        PDFFooter = FillInForm(PDFFooter);
        CreatePDF();
      }

      IsValid = PDF != null;
    }

    /// <summary>
    /// Reads the employee key from the test series row; the row must exist, since Rows[0] is read
    /// without a count check.
    /// </summary>
    protected void GetPersonKey()
    {
      string sql = "SELECT FK_Employees FROM testseries WHERE " + PrimaryKey.WhereClause;
      Query q = new(mConnMgr, sql, "testseries");
      TestSeriesKey.AddWhereParms(q);
      DataTable tbl = q.Run();
      q.Close();

      PersonKey = new PrimaryKey(tbl.Rows[0], "FK_Employees");
    }


    /// <summary>
    /// Any file whose name ends in .pdf becomes the PDF directly and returns false; other files go
    /// to the base handling.
    /// </summary>
    protected override bool ProcessReportFile(string fn, MemoryStream ms)
    {
      // On save we generate the binary for the file, so we short circuit the Report part of ProcessReportFile and so the .ToPDF stuff is pretty fast.
      if(fn.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
      {
        PDF = new Syncfusion.Pdf.Parsing.PdfLoadedDocument(ms);
        return false;
      }
      return base.ProcessReportFile(fn, ms);
    }

    /// <summary>
    /// Scans for "{field_": the type is the text between '{' and the first ';', and the name runs
    /// from that ';' to the matching '}', with nested braces counted. For example, "{field_text;
    /// Phone }" gives type "field_text" and name "Phone". The whole placeholder is then replaced by
    /// the built field everywhere it appears.
    /// </summary>
    protected override string CreateFields(string inText)
    {
      int idx = 0;
      while(true)
      {
        idx = inText.IndexOf("{field_", idx);
        if(idx < 0)
          break;

        int end = inText.IndexOf(";", idx);
        int typeEnd = end;
        // Depth of nested '{' seen since the ';'; a '}' closes the placeholder only at depth zero.
        int count = 0;
        while(end < inText.Length)
        {
          if(inText[end] == '{')
            count++;
          else if(inText[end] == '}')
          {
            if(count <= 0)
              break;
            count--;
          }
          end++;
        }

        string full = inText.Substring(idx, end - idx + 1);
        int semi = full.IndexOf(';');
        string name = full[(semi + 1)..^1].Trim();
        string type = inText.Substring(idx + 1, typeEnd - idx - 1);
        if(type == "field_text")
          inText = inText.Replace(full, BuildTextField(name));

        if(type == "field_date")
          inText = inText.Replace(full, BuildDateField(name));
      }

      return inText;
    }


    /// <summary>
    /// The ID comes from CreateIDFromName("text", name). A supplied value under the ID, or else
    /// under the plain name, is returned as literal text. Otherwise a &lt;field_text:id&gt; tag is
    /// emitted, and an unplaced field is registered for DrawWithMarkup to position.
    /// </summary>
    protected string BuildTextField(string inName)
    {
      string id = CreateIDFromName("text", inName);
      if(FieldValues != null && (FieldValues.ContainsKey(inName) || FieldValues.ContainsKey(id)))
      {
        string value = null;
        if(!FieldValues.TryGetValue(id, out value))
          FieldValues.TryGetValue(inName, out value);

        // A key present with a null value falls through to the placeholder.
        if(value != null)
          return value;
      }

      string str = $"<field_text:{id}>";
      FieldData f = new(FieldData.EType.TextField, null)
      {
        Name = inName,
        ID = id,
        X = -1,
        Y = -1,
        Used = false
      };
      mFieldLocations.Add(f);
      return str;
    }

    /// <summary>
    /// Like BuildTextField, but the supplied value must parse as a DateTime; it is returned as a
    /// short date in the current culture. An unparseable value leaves the placeholder.
    /// </summary>
    protected string BuildDateField(string inName)
    {
      string id = CreateIDFromName("date", inName);
      if(FieldValues != null && (FieldValues.ContainsKey(inName) || FieldValues.ContainsKey(id)))
      {
        string value = null;
        if(!FieldValues.TryGetValue(id, out value))
          FieldValues.TryGetValue(inName, out value);

        if(value != null && DateTime.TryParse(value, out DateTime d))
          return d.ToShortDateString();
      }

      string str = $"<field_date:{id}>";
      FieldData f = new(FieldData.EType.DateField, null)
      {
        Name = inName,
        ID = id,
        X = -1,
        Y = -1,
        Used = false
      };
      mFieldLocations.Add(f);
      return str;
    }

    /// <summary>
    /// The ID is made unique against fields already registered, so two lines with the same name get
    /// distinct IDs. The returned markup puts the signature tag and a 2-inch rule on the left, the
    /// date placeholder and a 1.5-inch rule on the right, and captions on the line below.
    /// </summary>
    protected string BuildSigLine(string inName, string row)
    {
      string id = CreateUniqueIDFromName("sig", inName, (id) =>
      {
        return GetField(id) != null;
      });

      // The date field ID is later built as CreateIDFromName("date", sig id), which is what
      // GetDateFieldForSig recomputes.
      string dateS = $"{{field_date;{id}}}";
      if(FieldValues != null)
      {
        // A prefilled date is looked up under "date_sig" plus the signature ID and drawn as a
        // short date in place of the field.
        string dateField = $"date_sig{id}";
        if(FieldValues.ContainsKey(dateField) && DateTime.TryParse(FieldValues[dateField], out DateTime d))
          dateS = d.ToShortDateString();
      }

      string str = "\n<left><sig:" + id + "><line:2></left><right>" + dateS + "<line:1.5></right>\n" +
        "<left>" + inName + " signature<right>Date</right></left>\n";

      FieldData f = new(FieldData.EType.SigLine, null)
      {
        Name = inName,
        ID = id,
        X = -1,
        Y = -1,
        Used = false
      };
      mFieldLocations.Add(f);

      return str;
    }

    /// <summary>
    /// Uses the same brace walk as CreateFields, starting just past the 9 characters of
    /// "{SigLine;". Identical placeholders are all replaced by one block with one ID.
    /// </summary>
    protected override string CreateSigLines(string inText, bool inInline)
    {
      int idx = 0;
      while(true)
      {
        idx = inText.IndexOf("{SigLine;", idx);
        if(idx < 0)
          break;
        int end = idx + 9;
        int count = 0;
        while(end < inText.Length)
        {
          if(inText[end] == '{')
            count++;
          else if(inText[end] == '}')
          {
            if(count <= 0)
              break;
            count--;
          }
          end++;
        }

        string full = inText.Substring(idx, end - idx + 1);
        int semi = full.IndexOf(';');
        string name = full[(semi + 1)..^1].Trim();
        inText = inText.Replace(full, BuildSigLine(name, null));
      }

      return inText;
    }

    protected override string CorrectLineBreaks(string inText)
    {
      // Syncfusion does not properly handle html breaks, so convert them into something it will.
      inText = System.Text.RegularExpressions.Regex.Replace(inText, "<br/>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
      // Both spellings are converted, matched regardless of case.
      inText = System.Text.RegularExpressions.Regex.Replace(inText, "<br />", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
      return inText;
    }


    /// <summary>
    /// Title text is two points larger than body text, and small text is a fixed 8 points.
    /// </summary>
    protected void CreateFonts(int inSize = 11)
    {
      if(sFont == null)
      {
        sFont = new Syncfusion.Pdf.Graphics.PdfStandardFont(Syncfusion.Pdf.Graphics.PdfFontFamily.Helvetica, inSize);
        sTitleFont = new Syncfusion.Pdf.Graphics.PdfStandardFont(Syncfusion.Pdf.Graphics.PdfFontFamily.Helvetica, inSize + 2);
        sSmallFont = new Syncfusion.Pdf.Graphics.PdfStandardFont(Syncfusion.Pdf.Graphics.PdfFontFamily.Helvetica, 8);
        sUnderlineFont = new Syncfusion.Pdf.Graphics.PdfStandardFont(Syncfusion.Pdf.Graphics.PdfFontFamily.Helvetica, inSize, Syncfusion.Pdf.Graphics.PdfFontStyle.Underline);
      }
      // Instance fonts copy the shared ones so callers can fall back to them with ??=.
      Font = sFont;
      TitleFont = sTitleFont;
      SmallFont = sSmallFont;
      UnderlineFont = sUnderlineFont;
    }


    /// <summary>
    /// Draws every section onto page one of the base PDF. It throws when no base PDF is configured.
    /// </summary>
    protected void CreatePDF()
    {
      CreateFonts();
      Syncfusion.Pdf.Parsing.PdfLoadedDocument doc = GetBasePDF();
      if(doc == null)
        throw new Exception("No base document");
      Syncfusion.Pdf.Graphics.PdfGraphics g = doc.Pages[0].Graphics;

      SizeF size = g.ClientSize;
      RectangleF clientRect = new(0, 0, size.Width, size.Height);

      // MARGIN holds left, top, right and bottom in inches, times 72 points per inch. For example,
      // "1,1,1,1" on a 612 by 792 page gives a rectangle of (72, 72, 468, 648); any other count of
      // values keeps the full page.
      string[] marg = GetDocInfo("MARGIN", ',');
      if(marg.Length == 4)
      {
        clientRect.X = float.Parse(marg[0]) * 72;
        clientRect.Y = float.Parse(marg[1]) * 72;
        clientRect.Width = size.Width - clientRect.X - float.Parse(marg[2]) * 72;
        clientRect.Height = size.Height - clientRect.Y - float.Parse(marg[3]) * 72;
      }
      mClientRect = clientRect;
      mActiveRect = new(clientRect.X, clientRect.Y, clientRect.Width, clientRect.Height);

      // Sections drawn from the top stack down through mActiveRect in this order; the page footer
      // is drawn against the bottom instead.
      DrawWithMarkup(g, PageHeader, true, CFormat, TitleFont);
      DrawWithMarkup(g, Header, true);

      // Records where the body began, and the Y reached after it.
      BodyStart = new PointF(mActiveRect.X, mActiveRect.Y);
      DrawWithMarkup(g, Body, true);
      BodyEnd = new PointF(mActiveRect.Width - mActiveRect.X, mActiveRect.Y);

      DrawWithMarkup(g, Footer, true);
      DrawWithMarkup(g, PDFFooter, true);

      DrawWithMarkup(g, PageFooter, false, null, SmallFont);

      PDF = doc;
    }

    public PointF? BodyStart { get; protected set; }

    public PointF? BodyEnd { get; protected set; }

    /// <summary>
    /// Unknown IDs are ignored.
    /// </summary>
    public void MarkFieldUsed(string inID)
    {
      FieldData f = GetField(inID);
      if(f == null)
        return;

      f.Used = true;
    }

    /// <summary>
    /// These strings must match the Subject checks in GetFieldLocations, or embedded fields will
    /// not load back.
    /// </summary>
    protected string SubjectForType(FieldData.EType inType)
    {
      return inType switch
      {
        FieldData.EType.SigLine => "Signature",
        FieldData.EType.TextField => "TextField",
        FieldData.EType.DateField => "DateField",
        _ => "UnknownFieldType",
      };
    }

    /// <summary>
    /// Fields that already have an annotation lose it once used; removal failures are logged and
    /// skipped. Unused fields without one get a hidden strike-out annotation at their position,
    /// holding the field name as text and the type as Subject. Used fields without an annotation
    /// are left alone.
    /// </summary>
    public void EmbedFieldData()
    {
      if(mFieldLocations == null || mFieldLocations.Count == 0)
        return;

      if(PDF == null)
        return;

      Syncfusion.Pdf.PdfPageBase l = PDF.Pages[0];

      // On a reloaded form CreatePDF never ran, so the fonts may not exist yet.
      if(Font == null)
        CreateFonts();

      foreach(FieldData f in mFieldLocations)
      {
        if(f.Annotation != null)
        {
          if(f.Used)
          {
            try
            {
              l.Annotations.Remove(f.Annotation);
            }
            catch(Exception ex)
            {
              App.Logger.gLogger.Error(ex, $"Could not remove annotation {f.Name}/{f.Type} from ReleaseForm");
            }
          }
        }
        else if(!f.Used)
        {
          Syncfusion.Pdf.Interactive.PdfTextMarkupAnnotation a = new("", f.Name, "", new PointF(f.X, f.Y), Font);

          a.Subject = SubjectForType(f.Type);
          a.AnnotationFlags = Syncfusion.Pdf.Interactive.PdfAnnotationFlags.Hidden;
          a.TextMarkupColor = new Syncfusion.Pdf.Graphics.PdfColor(Color.Black);
          a.TextMarkupAnnotationType = Syncfusion.Pdf.Interactive.PdfTextMarkupAnnotationType.StrikeOut;
          l.Annotations.Add(a);
          f.Annotation = a;
        }
      }
    }

    /// <summary>
    /// Takes a signature ID and builds the date ID the same way BuildSigLine's date placeholder
    /// does.
    /// </summary>
    public FieldData GetDateFieldForSig(string inID)
    {
      List<FieldData> dataList = GetFieldLocations();
      if(dataList == null)
        return null;

      string thisId = CreateIDFromName("date", inID);
      foreach(FieldData data in dataList)
      {
        if(data.Type == FieldData.EType.DateField && data.ID == thisId)
          return data;
      }

      return null;
    }

    /// <summary>
    /// Returns the cached list when it is non-empty. Otherwise it scans page one for text markup
    /// annotations with a known Subject, taking the name from the annotation text and the position
    /// from its location. It returns null when there is no PDF or no annotation collection.
    /// </summary>
    public List<FieldData> GetFieldLocations()
    {
      if(mFieldLocations != null && mFieldLocations.Count > 0)
        return mFieldLocations;

      if(PDF == null)
        return null;

      List<FieldData> l = new();
      Syncfusion.Pdf.PdfPageBase p = PDF.Pages[0];
      if(p.Annotations == null)
        return null;

      foreach(object o in p.Annotations)
      {
        Syncfusion.Pdf.Interactive.PdfLoadedTextMarkupAnnotation a = o as Syncfusion.Pdf.Interactive.PdfLoadedTextMarkupAnnotation;
        if(a == null)
          continue;

        FieldData.EType type = FieldData.EType.Unknown;
        string prefix = "";
        if(a.Subject == "Signature")
        {
          type = FieldData.EType.SigLine;
          prefix = "sig";
        }
        else if(a.Subject == "TextField")
        {
          type = FieldData.EType.TextField;
          prefix = "text";
        }
        else if(a.Subject == "DateField")
        {
          type = FieldData.EType.DateField;
          prefix = "date";
        }

        if(type == FieldData.EType.Unknown)
          continue;

        FieldData data = new(type, a)
        {
          Name = a.Text,
          ID = CreateIDFromName(prefix, a.Text),
          X = a.Location.X,
          Y = a.Location.Y
        };
        l.Add(data);
      }

      mFieldLocations = l;
      return l;
    }

    public int FieldCount()
    {
      List<FieldData> l = GetFieldLocations();
      if(l != null)
        return l.Count;
      return 0;
    }

    /// <summary>
    /// Linear search, compared regardless of case.
    /// </summary>
    public FieldData GetField(string inID)
    {
      List<FieldData> l = GetFieldLocations();
      if(l == null)
        return null;

      foreach(FieldData f in l)
      {
        if(f.ID.Equals(inID, StringComparison.OrdinalIgnoreCase))
          return f;
      }

      return null;
    }

    /// <summary>
    /// True when a '&lt;' is followed somewhere later by a '&gt;'. For example, "a &lt; b" is false
    /// and "&lt;u&gt;x" is true.
    /// </summary>
    protected bool HasMarkup(string inText)
    {
      int start = inText.IndexOf("<");
      if(start == -1)
        return false;
      start = inText.IndexOf(">", start);
      if(start == -1)
        return false;

      return true;
    }

    /// <summary>
    /// Draws a section on a copy of mActiveRect, then advances it by the wrapped height plus the
    /// last line's height. For example, two wrapped 12-point lines plus a final 12-point run give Y
    /// += 36 and Height -= 24.
    /// </summary>
    protected void DrawWithMarkup(Syncfusion.Pdf.Graphics.PdfGraphics g, string inText, bool atTop, Syncfusion.Pdf.Graphics.PdfStringFormat format = null, Syncfusion.Pdf.Graphics.PdfFont font = null)
    {
      endHeightAdjust = 0;

      RectangleF r = new(mActiveRect.X, mActiveRect.Y, mActiveRect.Width, mActiveRect.Height);
      DrawWithMarkup(g, inText, atTop, ref r, format, font);

      float height = (r.Y - mActiveRect.Y);
      mActiveRect.Y += height + endHeightAdjust;
      mActiveRect.Height -= height;
    }

    /// <summary>
    /// Plain text is drawn directly. Otherwise tags are parsed: text before a tag is drawn in the
    /// current style, and style or unknown tags apply to the text up to their closing tag, which is
    /// drawn recursively. Line, signature and field tags act in place and need no closing tag.
    /// </summary>
    protected void DrawWithMarkup(Syncfusion.Pdf.Graphics.PdfGraphics g, string inText, bool atTop, ref RectangleF lineRect, Syncfusion.Pdf.Graphics.PdfStringFormat format, Syncfusion.Pdf.Graphics.PdfFont font)
    {
      if(string.IsNullOrEmpty(inText))
        return;

      if(!HasMarkup(inText))
      {
        if(atTop)
          DrawString(g, inText, ref lineRect, format, font);
        else
          DrawStringBottom(g, inText, ref lineRect, format, font);
        return;
      }

      format ??= Format;
      font ??= Font;

      string markup = "";
      int last = 0;
      int idx = 0;

      bool inMarkup = false;
      int beginMarkup = -1;
      while(idx < inText.Length && last >= 0)
      {
        char ch = inText[idx];
        if(ch == '<')
        {
          inMarkup = true;
          beginMarkup = idx++;
        }
        else if(inMarkup && ch == ' ')  // tag characters must be contiguous, i.e., <tag>, not < tag> (ignores extra info)
        {
          inMarkup = false;
          beginMarkup = -1;
          idx++;
        }
        else if(inMarkup && ch == '>')
        {
          if(last < beginMarkup)
          {
            DrawWithMarkup(g, inText[last..beginMarkup], atTop, ref lineRect, format, font);
            last = idx + 1;
          }

          markup = inText[(beginMarkup + 1)..idx].ToLower();
          inMarkup = false;
          beginMarkup = -1;

          switch(markup)
          {
            case "u":
              font = UnderlineFont;
              break;
            case "small":
              font = SmallFont;
              break;
            case "center":
              format = CFormat;
              break;
            case "right":
              format = RFormat;
              break;
            case "left":
              format = Format;
              break;
            default:
            {
              bool needNext = false;
              float extra = 0;
              if(markup.StartsWith("line:"))  // <line:0.5>
              {
                string[] parts = markup.Split(':');
                if(parts.Length == 2)
                {
                  // Inches to points; for example, <line:2> draws a 144-point rule.
                  float inches = float.Parse(parts[1]) * 72;
                  DrawLine(g, ref lineRect, format, inches);
                  // Self-contained tag: continue skips the closing-tag search, and the loop's else
                  // branch then steps past the '>'.
                  continue;
                }
              }
              else if(markup.StartsWith("sig:"))  // <sig:id>
                needNext = true;
              else if(markup.StartsWith("field_text:"))  // <field_text:id>  extra is estimate of field size
              {
                needNext = true;
                extra = 144;  // 2 inches
              }
              else if(markup.StartsWith("field_date:"))
              {
                needNext = true;
                extra = 90;  // 1.25 inches
              }
              if(needNext)
              {
                string[] parts = markup.Split(':');
                if(parts.Length == 2)
                {
                  string id = parts[1];
                  FieldData field = GetField(id);
                  // A tag naming an unregistered field is skipped without drawing.
                  if(field == null)
                    continue;

                  // Right-aligned fields sit the estimated field width before the right edge.
                  // Centered fields take the rectangle's left edge. Left-aligned fields take the
                  // current X and reserve the estimated width.
                  if(format.Alignment == Syncfusion.Pdf.Graphics.PdfTextAlignment.Right)
                  {
                    field.X = lineRect.Width + lineRect.X - extra;
                    field.Y = lineRect.Y;
                  }
                  else if(format.Alignment == Syncfusion.Pdf.Graphics.PdfTextAlignment.Center)
                  {
                    field.X = lineRect.X;
                    field.Y = lineRect.Y;
                  }
                  else
                  {
                    field.X = lineRect.X;
                    field.Y = lineRect.Y;

                    lineRect.X += extra;
                    lineRect.Width -= extra;

                    // If this field will cross the right margin (mActive.Right), increment the Y and start at the beginning
                    if(lineRect.X > (mActiveRect.X + mActiveRect.Width))
                    {
                      lineRect.X = mActiveRect.X;
                      lineRect.Width = mActiveRect.Width;
                      lineRect.Y += 12;
                      lineRect.Height -= 12;
                    }
                  }

                  continue;
                }
              }


              break;
            }
          }

          // The closing tag is searched from the end of the last drawn text and matched regardless
          // of case; without one, the style runs to the end of the string.
          int end = inText.IndexOf("</" + markup + ">", last, StringComparison.OrdinalIgnoreCase);
          if(end == -1)
            end = inText.Length;
          DrawWithMarkup(g, inText[(idx + 1)..end], atTop, ref lineRect, format, font);
          // After a styled span, the style returns to the instance defaults, not to the font and
          // format passed in.
          font = Font;
          format = Format;

          // Resumes after the closing tag's '>'; if there is none, last becomes -1, which ends the
          // loop and skips the tail draw.
          idx = inText.IndexOf('>', end);
          if(idx == -1)
            last = -1;
          else
            last = idx + 1;

        }
        else
          idx++;
      }

      // Draws any plain text left after the last tag.
      if(last > 0 && inText.Length > last)
        DrawWithMarkup(g, inText[last..], atTop, ref lineRect, format, font);
    }

    /// <summary>
    /// Throws when no PDF exists. An unknown ID does nothing. A known field is marked used even
    /// when it was never positioned (X below zero), in which case nothing is drawn. The image is
    /// centered on the field's Y: a 60-high image at Y 500 has its top at 470.
    /// </summary>
    public void DrawSignature(Stream inStream, string inID)
    {
      if(PDF == null)
        throw new Exception("PDF not created.");

      Syncfusion.Pdf.Graphics.PdfGraphics g = PDF.Pages[0].Graphics;
      FieldData f = GetField(inID);
      if(f == null)
        return;
      f.Used = true;
      if(f.X < 0)
        return;

      Syncfusion.Pdf.Graphics.PdfImage s = Syncfusion.Pdf.Graphics.PdfImage.FromStream(inStream);
      g.DrawImage(s, f.X, f.Y - (s.Height / 2));
    }
    /// <summary>
    /// Rescales to 300 pixels wide, keeping the aspect ratio (600 by 200 becomes 300 by 100), then
    /// draws the result as a PNG.
    /// </summary>
    public void DrawSignature(System.Drawing.Image inSig, string inID)
    {
      float ratio = (float)inSig.Height / inSig.Width;
      int newW = 300;
      int newH = (int)(newW * ratio);

      Bitmap b = new(inSig, new Size(newW, newH));

      MemoryStream ms = new();
      b.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
      ms.Position = 0;

      DrawSignature(ms, inID);
      ms.Close();
    }

    /// <summary>
    /// A right-aligned rule ends at the rectangle's right edge; every other alignment starts at the
    /// current X. The rule sits one line height below Y, using 12 points when no run height is
    /// recorded. Only left and justified text advance past the rule.
    /// </summary>
    protected void DrawLine(Syncfusion.Pdf.Graphics.PdfGraphics g, ref RectangleF lineRect, Syncfusion.Pdf.Graphics.PdfStringFormat format, float size)
    {
      float x = format.Alignment == Syncfusion.Pdf.Graphics.PdfTextAlignment.Right ? lineRect.X + lineRect.Width - size : lineRect.X;
      float y = lineRect.Y + (endHeightAdjust == 0 ? 12 : endHeightAdjust);
      g.DrawLine(Pen, x, y, x + size, y);
      if(format.Alignment == Syncfusion.Pdf.Graphics.PdfTextAlignment.Left || format.Alignment == Syncfusion.Pdf.Graphics.PdfTextAlignment.Justify)
      {
        lineRect.X += size;
        lineRect.Width -= size;
      }
    }

    /// <summary>
    /// Draws line by line on '\n'. Each line is cut back to its last space until it fits on one
    /// line of the remaining width. A run that had to be cut forces a move to the next line at
    /// baseRect's X and width. A run that fit advances X by its width (4 more after a trailing
    /// space) and records endHeightAdjust.
    /// </summary>
    protected void DrawString(Syncfusion.Pdf.Graphics.PdfGraphics g, string inText, ref RectangleF lineRect, RectangleF baseRect, Syncfusion.Pdf.Graphics.PdfStringFormat format, Syncfusion.Pdf.Graphics.PdfFont font)
    {
      if(string.IsNullOrEmpty(inText))
        return;

      format ??= Format;
      font ??= Font;
      SizeF factual = new();

      while(inText.Length > 0)
      {
        int nl = inText.IndexOf("\n");
        bool cr = nl != -1;
        string thisText = inText;
        if(cr)
        {
          nl++;
          thisText = inText[0..(nl - 1)];
          inText = inText[nl..];
        }
        else
        {
          nl = inText.Length;
          inText = "";
        }

        // Split the text into pieces by looking for spaces that fit in the lineRect.  Break at the final space that fits.
        string thisRun = thisText;
        int allIdx = 0;
        while(thisRun.Length > 0)
        {
          bool forceNl = false;

          while(true)
          {
            int charsFit = 0;
            int linesFit = 0;
            factual = font.MeasureString(thisRun, lineRect.Width, format, out charsFit, out linesFit);
            if(linesFit <= 1)
              break;
            forceNl = true;

            int lastSpace = thisRun.LastIndexOf(' ');
            // A single word wider than the remaining width draws nothing for that run, and 12
            // points are used as the height of the move to the next line.
            if(lastSpace == -1)
            {
              // Hard Break
              thisRun = "";
              factual.Height = 12;
              break;
            }
            thisRun = thisRun[0..lastSpace];
          }

          g.DrawString(thisRun, font, Brush, lineRect, format);
          if(forceNl)
          {
            forceNl = false;

            lineRect.Y += factual.Height;
            lineRect.Width = baseRect.Width;
            lineRect.X = baseRect.X;
          }
          else
          {
            endHeightAdjust = factual.Height;
            if(thisRun.EndsWith(" "))
              factual.Width += 4;
            lineRect.X += factual.Width;
            lineRect.Width -= factual.Width;
          }

          // If there is a remainder, start there, but skip any spaces
          allIdx += thisRun.Length;
          if(allIdx >= thisText.Length)
            break;
          // Skips the character at the break, then any further spaces, so the next line does not
          // start with blanks.
          thisRun = thisText[(allIdx + (thisRun.Length != 0 ? 1 : 0))..];
          if(thisRun.Length > 0)
          {
            while(thisRun[0] == ' ')
            {
              thisRun = thisRun[1..];
              allIdx++;
            }
            if(allIdx >= thisText.Length)
              break;
          }
        }

        // An explicit newline moves down by the last measured height, falling back to
        // endHeightAdjust and then 12 points, and returns to the base left edge.
        if(cr)
        {
          if(factual.Height == 0)
            factual.Height = endHeightAdjust;
          if(factual.Height == 0)
            factual.Height = 12;
          lineRect.Y += factual.Height;
          lineRect.X = baseRect.X;
          lineRect.Width = baseRect.Width;
        }
      }
    }

    /// <summary>
    /// Wrapped lines return to the left edge and width of the active area.
    /// </summary>
    protected void DrawString(Syncfusion.Pdf.Graphics.PdfGraphics g, string inText, ref RectangleF lineRect, Syncfusion.Pdf.Graphics.PdfStringFormat format = null, Syncfusion.Pdf.Graphics.PdfFont font = null)
    {
      if(string.IsNullOrEmpty(inText))
        return;

      format ??= Format;
      font ??= Font;

      DrawString(g, inText, ref lineRect, mActiveRect, format, font);
    }

    /// <summary>
    /// Measures the whole text at full width and places its box so its bottom meets the active
    /// area's bottom. It draws into its own rectangle, so the caller's lineRect is not moved.
    /// </summary>
    protected void DrawStringBottom(Syncfusion.Pdf.Graphics.PdfGraphics g, string inText, ref RectangleF lineRect, Syncfusion.Pdf.Graphics.PdfStringFormat format = null, Syncfusion.Pdf.Graphics.PdfFont font = null)
    {
      if(string.IsNullOrEmpty(inText))
        return;

      format ??= Format;
      font ??= Font;

      SizeF size = font.MeasureString(inText, mActiveRect.Width, format);
      RectangleF r = new(mActiveRect.X, mActiveRect.Bottom - size.Height, mActiveRect.Width, size.Height);

      DrawString(g, inText, ref r, r, format, font);
    }

    /// <summary>
    /// Tries the setting "BASE_PDF_" plus the company prefix first, then the general "BASE_PDF"
    /// setting; a key of 0 means none and returns null. Both values must parse as long integers.
    /// </summary>
    protected Syncfusion.Pdf.Parsing.PdfLoadedDocument GetBasePDF()
    {
      PrimaryKey basePdfKey = new(long.Parse(mConnMgr.GetServerValue("BASE_PDF_" + CompanyInfo.Prefix, "0", false)));
      if(basePdfKey.Index == 0)
        basePdfKey = new PrimaryKey(long.Parse(mConnMgr.GetServerValue("BASE_PDF", "324483", false)));

      if(basePdfKey.Index == 0)
        return null;

      return LoadPDF(basePdfKey);
    }

    /// <summary>
    /// Also sets Filename to the loaded row's file name, so after CreatePDF it holds the base PDF's
    /// name, which SavePDF stores. Returns null when no row matches.
    /// </summary>
    protected Syncfusion.Pdf.Parsing.PdfLoadedDocument LoadPDF(PrimaryKey rfkey)
    {
      string sql = "SELECT FileName, FileData FROM documents WHERE PK_Index=@PK_Index";
      Query q = new(mConnMgr, sql, "documents");
      q.AddInputParameter("@PK_Index", rfkey);
      DataTable tbl = q.Run();
      q.Close();
      if(tbl.Rows.Count == 0)
        return null;

      Filename = tbl.Rows[0]["FileName"].ToString();
      MemoryStream ms = new((byte[])tbl.Rows[0]["FileData"]);
      return new Syncfusion.Pdf.Parsing.PdfLoadedDocument(ms);
    }

    /// <summary>
    /// Returns false without a PDF or test series. The fields are embedded first, and the list is
    /// then rebuilt from the page's annotations so it matches what is saved. The saved bytes go
    /// into a new documents row owned by the employee, with the test series as second owner and
    /// BaseDocKey set to DocKey.
    /// </summary>
    public bool SavePDF()
    {
      if(PDF == null)
        return false;

      if(TestSeriesKey == null)
        return false;

      EmbedFieldData();
      mFieldLocations = null;
      GetFieldLocations();

      MemoryStream ms = new();
      PDF.Save(ms);
      ms.Position = 0;
      byte[] buffer = new byte[ms.Length];
      ms.Read(buffer, 0, (int)ms.Length);
      ms.Close();

      string sql = "INSERT documents SET Filename=@Filename, Descr=@Descr, FileDate=@FileDate, FileData=@FileData," +
        "FK_DocTypes=@FK_DocTypes, Owner=@Owner, OwnerKey=@OwnerKey, Owner2=@Owner2, Owner2Key=@Owner2Key," +
        "FK_Receivables=@FK_Receivables, BaseDocKey=@BaseDocKey";

      NonQuery nq = new(mConnMgr, sql);
      nq.AddInputParameter("@Filename", Filename);
      nq.AddInputParameter("@Descr", "Signed Release Form");
      nq.AddInputParameter("@FileDate", DateTime.Now);
      nq.AddInputParameter("@FileData", buffer);
      nq.AddInputParameter("@FK_DocTypes", 26);
      nq.AddInputParameter("@FK_Receivables", 127);
      nq.AddInputParameter("@BaseDocKey", DocKey);
      nq.AddInputParameter("@Owner", PrimaryKey.EOwner.eEmployee);
      nq.AddInputParameter("@OwnerKey", PersonKey);
      nq.AddInputParameter("@Owner2", PrimaryKey.EOwner.eTestSeries);
      nq.AddInputParameter("@Owner2Key", TestSeriesKey);
      nq.Run();
      nq.Close();

      return true;
    }
  }
}
#pragma warning restore CA1305 // Specify IFormatProvider

#pragma warning restore CA1416 // Validate platform compatibility
#pragma warning restore CA1860 // Avoid using 'Enumerable.Any()' extension method
#pragma warning restore SYSLIB0011 // Type or member is obsolete
