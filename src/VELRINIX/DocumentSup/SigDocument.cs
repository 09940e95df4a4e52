#region Headers

// Code to handle electronic signatures and data within signed documents

#endregion Headers

#region Import Directives


using HQ;

using Syncfusion.Windows.Forms;

using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;

#endregion Import Directives

namespace HQ.DocumentSup;

/// <summary>
/// Abstract signature document that joins a template and its sections with an optional saved
/// signature record and the bytes of the underlying file. Drawing goes onto a copy of those bytes,
/// and Save writes the result back. Concrete creation goes through the static LoadDocument
/// overloads, which construct SigDocumentSF.
/// </summary>
public abstract class SigDocument
{
     #region Abstract Properties

     /// <summary>
     /// Page count of the loaded file, supplied by the concrete subclass. The Grid setter iterates
     /// section pages instead, not this value.
     /// </summary>
     public abstract int Pages
          { get; }

     #endregion Abstract Properties

     #region Abstract Methods

     /// <summary>
     /// Drawing primitives that the concrete subclass applies to the display copy of the file,
     /// addressed by page index and a rectangle on that page.
     /// </summary>
     public abstract void Line(Color inColor, RectangleF inLocation, int inPage);
     public abstract void Fill(Color inColor, RectangleF inLocation, int inPage);
     public abstract void Outline(Color inColor, RectangleF inLocation, int inPage);
     public abstract void Draw(string inString, RectangleF inLocation, int inTextHeight, Color inColor, int inPage);
     public abstract void Draw(Image inImage, RectangleF inLocation, int inPage);
     /// <summary>
     /// Output of the document is left entirely to the subclass.
     /// </summary>
     public abstract void Print();

     #endregion Abstract Methods

     #region Static Methods

     /// <summary>
     /// Builds one document per applicable template for a given owner, ordered with required
     /// templates first and then by name. A template row that already has a qualifying sig_docs
     /// record loads that saved document. A template row without one produces a fresh, unsaved
     /// document bound to the owner. Each result then gets the template owner set and its template
     /// data and sections loaded.
     /// </summary>
     public static List<SigDocument> GetDocuments(ConnMgr inConnMgr,
          PrimaryKey.EOwner inCategory, PrimaryKey.EOwner inTemplateOwner, PrimaryKey inTemplateOwnerKey,
          PrimaryKey.EOwner inDocOwner, PrimaryKey inDocOwnerKey,
          DateTime? inEarliestDate = null, bool inEditable = true)
     {
          List<SigDocument> documents = [];

          // With no date given, only signatures completed today or later count as existing, so
          // older ones are ignored and the template is offered again.
          if (inEarliestDate == null)
               inEarliestDate = DateTime.Today;

          // Templates qualify when they are not deprecated and match one of three cases: global
          // (in the category with no owner), specific to this template owner and key, or
          // owner-wide (owner type with a null key). The last two also accept a null Category. The
          // LEFT JOIN keeps templates with no matching signed document, leaving SigDocKey null. A
          // template with several qualifying sig_docs rows yields one row, and so one document,
          // per match.
          string sql = "SELECT sig_templates.PK_Index AS TemplateKey, sig_docs.PK_Index AS SigDocKey " +
               "FROM sig_templates LEFT JOIN sig_docs ON sig_docs.FK_SigTemplate=sig_templates.PK_Index " +
                    "AND sig_docs.Owner=@DocOwner AND sig_docs.OwnerKey=@DocOwnerKey " +
                    "AND sig_docs.DateCompleted>=@EarliestDate " +
               "WHERE sig_templates.Deprecated=@Deprecated " +
                    "AND ((Category=@Category AND sig_templates.Owner IS NULL AND sig_templates.OwnerKey IS NULL) " +
                    "OR ((Category=@Category OR Category IS NULL) AND sig_templates.Owner=@TemplateOwner AND sig_templates.OwnerKey=@TemplateOwnerKey) " +
                    "OR ((Category=@Category OR Category IS NULL) AND sig_templates.Owner=@TemplateOwner AND sig_templates.OwnerKey IS NULL)) " +
               "ORDER BY Required DESC, TemplateName";
          Query query = new(inConnMgr, sql, "sig_templates", false);
          query.AddInputParameter("@Deprecated", false);
          query.AddInputParameter("@Category", (int)inCategory);
          query.AddInputParameter("@TemplateOwner", (int)inTemplateOwner);
          query.AddInputParameter("@TemplateOwnerKey", inTemplateOwnerKey);
          query.AddInputParameter("@DocOwner", (int)inDocOwner);
          query.AddInputParameter("@DocOwnerKey", inDocOwnerKey);
          query.AddInputParameter("@EarliestDate", inEarliestDate.Value);
          // The query is closed right after Run, so the returned DataTable is worked on
          // disconnected.
          DataTable template = query.Run();
          query.Close();

          foreach (DataRow row in template.Rows)
          {
               SigDocument document = null;
               // A non-null SigDocKey means a completed record exists, so the saved document is
               // reopened with the caller's editability. Otherwise a new document is created from
               // the template for the document owner, and it is always editable.
               if (!row.IsNull("SigDocKey"))
                    document = LoadDocument(inConnMgr, new PrimaryKey(row, "SigDocKey"), inEditable);
               else
                    document = LoadDocument(inConnMgr, new PrimaryKey(row, "TemplateKey"), inDocOwnerKey, inDocOwner);
               // SetTemplateOwner must run before LoadDocumentTemplate, because the template row
               // can overwrite the owner fields when its own Owner or OwnerKey columns are not
               // null.
               document.SetTemplateOwner(inTemplateOwner, inTemplateOwnerKey);
               document.LoadDocumentTemplate();
               documents.Add(document);
          }

          return documents;
     }

     /// <summary>
     /// Creates an unsaved document from a template. mSigDocKey stays null, so the first
     /// DocumentForDisplay marks it as a template and Save performs an insert.
     /// </summary>
     public static SigDocument LoadDocument(ConnMgr inConnMgr, PrimaryKey inSigTemplateKey, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner)
          => (new SigDocumentSF(inConnMgr, inSigTemplateKey, inOwnerKey, inOwner));

     /// <summary>
     /// Reopens a saved signature document by its sig_docs key. The template key, base file key and
     /// owner all come from that row.
     /// </summary>
     public static SigDocument LoadDocument(ConnMgr inConnMgr, PrimaryKey inSigDocKey, bool inEditable)
          => (new SigDocumentSF(inConnMgr, inSigDocKey, inEditable));

     #endregion Static Methods

     #region Constructors

     /// <summary>
     /// Template-based construction stores keys only and queries nothing. The template itself is
     /// loaded later through LoadDocumentTemplate.
     /// </summary>
     protected SigDocument(ConnMgr inConnMgr,
          PrimaryKey inSigTemplateKey, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner)
          : base()
     {
          mConnMgr = inConnMgr;
          mTemplateKey = inSigTemplateKey;
          mDocOwner = inOwner;
          mDocOwnerKey = inOwnerKey;
          mEditable = true;
     }

     /// <summary>
     /// Saved-document construction reads the sig_docs row immediately. It fills mTemplateKey and
     /// mBaseDocumentKey before any template loading happens.
     /// </summary>
     protected SigDocument(ConnMgr inConnMgr, PrimaryKey inSigDocKey, bool inEditable)
          : base()
     {
          mConnMgr = inConnMgr;
          mSigDocKey = inSigDocKey;
          mEditable = inEditable;

          LoadSignatureDocument();
     }

     /// <summary>
     /// Records who owns the template context. The Client property falls back to this owner when
     /// the document owner is not a client.
     /// </summary>
     protected void SetTemplateOwner(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
     {
          mTemplateOwner = inOwner;
          mTemplateOwnerKey = inOwnerKey;
     }

     #endregion Constructors

     #region Properties

     public string DocumentName => mName;
     /// <summary>
     /// Editability is a plain flag with no checks here. Subclasses or callers decide what it
     /// gates.
     /// </summary>
     public bool IsEditable { get => mEditable; set => mEditable = value; }
     public List<SigDocumentSection> Sections => mSections;
     public DateTime? DateCompleted => mDateCompleted;

     /// <summary>
     /// Lazily loads employee details only when the document owner is an employee. For any other
     /// owner it returns null on every call.
     /// </summary>
     public EmployeeData Employee
     {
          get
          {
               if (mEmployeeData == null && mDocOwner == PrimaryKey.EOwner.eEmployee)
                    mEmployeeData = new EmployeeData(mConnMgr, mDocOwnerKey);

               return mEmployeeData;
          }
     }

     /// <summary>
     /// Lazily resolves a client, preferring the document owner when it is a client and otherwise
     /// the template owner. If neither is a client, the value stays null and the check is repeated
     /// on each access.
     /// </summary>
     public ClientData Client
     {
          get
          {
               if (mClientData == null)
               {
                    if (mDocOwner == PrimaryKey.EOwner.eClient)
                         mClientData = new ClientData(mConnMgr, mDocOwnerKey);
                    else
                         if (mTemplateOwner == PrimaryKey.EOwner.eClient)
                         mClientData = new ClientData(mConnMgr, mTemplateOwnerKey);
               }

               return mClientData;
          }
     }

     /// <summary>
     /// Lazily loads the base file, produces the working display copy and commits any pending
     /// drawing before returning it. This getter is also what first sets mLoadedDocIsTemplate,
     /// which Save relies on.
     /// </summary>
     public virtual byte[] DocumentForDisplay
     {
          get
          {
               if (!IsDocumentLoaded)
               {
                    LoadDocumentData(mBaseDocumentKey);
                    // The loaded bytes count as the template's file when no sig_docs record exists
                    // yet. This choice decides whether Save inserts or updates.
                    mLoadedDocIsTemplate = (mSigDocKey == null);
                    // Clearing the display copy after a new load forces it to be rebuilt from the
                    // freshly loaded bytes below.
                    mDisplayData = null;
               }

               // Pending changes are committed before the bytes are returned, so callers never
               // receive a half-drawn buffer.
               if (DisplayIsDirty)
                    CommitDisplayChanges();

               if (mDisplayData == null)
                    ResetDisplayDocument();

               return mDisplayData;
          }
     }

     /// <summary>
     /// Replaces the display buffer with a byte-for-byte copy of mDocData. Drawing on the display
     /// copy therefore leaves the loaded file untouched until it is saved.
     /// </summary>
     protected virtual void ResetDisplayDocument()
     {
          mDisplayData = new byte[mDocData.Length];
          mDocData.CopyTo(mDisplayData, 0);
     }

     /// <summary>
     /// Load state is inferred from mDocData alone. Subclasses can override this if they hold the
     /// file in another form.
     /// </summary>
     protected virtual bool IsDocumentLoaded => (mDocData != null);

     /// <summary>
     /// Returns true when this template's Supercedes column names the other document's template
     /// key. A null mSupercedes is always false.
     /// </summary>
     public bool Supercedes(SigDocument inDocument)
          => (mSupercedes != null && mSupercedes == inDocument.mTemplateKey);

     #endregion Properties

     #region Data Members

     /// <summary>
     /// Connection used for every query in this class, shared with the nested data classes it
     /// creates.
     /// </summary>
     protected ConnMgr mConnMgr = null;

     #region Document Members

     /// <summary>
     /// File name read with the base file and reused as the file name when the first save inserts a
     /// new documents row.
     /// </summary>
     protected string mDocFilename = null;
     /// <summary>
     /// Bytes of the base file as loaded, or as last saved. This is the source from which the
     /// display copy is reset.
     /// </summary>
     protected byte[] mDocData = null;
     /// <summary>
     /// Working copy that drawing calls modify. It is rebuilt from mDocData whenever it is null or
     /// when items are committed.
     /// </summary>
     protected byte[] mDisplayData = null;

     #endregion Document Members

     #region User Candidate Data Members

     /// <summary>
     /// Lazily created caches behind the Employee and Client properties.
     /// </summary>
     protected EmployeeData mEmployeeData = null;
     protected ClientData mClientData = null;

     #endregion User Candidate Data Members

     #region Database Id Members

     /// <summary>
     /// Null until the document has been saved or was loaded from sig_docs. Save and
     /// DocumentForDisplay branch on it.
     /// </summary>
     protected PrimaryKey mSigDocKey = null; // Document that contains the status and data for a document presented to an owner
     protected PrimaryKey mDocOwnerKey = null; // Candidate key if mDocOwner is eCandidate
     /// <summary>
     /// Owner type of the signed document. DoFirstSave uses it to pick the "General" doc type for
     /// that category.
     /// </summary>
     protected PrimaryKey.EOwner mDocOwner = PrimaryKey.EOwner.eUnknown;     // eg Candidate, client, etc
     /// <summary>
     /// For a new document this is the template's file, and after the first save it is the newly
     /// inserted file. LoadDocumentTemplate sets it only when it is still null.
     /// </summary>
     protected PrimaryKey mBaseDocumentKey = null;    // Document that represents the signed document
     /// <summary>
     /// Null until DocumentForDisplay loads the file. While it is null, Save returns false.
     /// </summary>
     protected bool? mLoadedDocIsTemplate = null; // Document currently loaded is the Template, not the SigDocument

     #endregion Database Id Members

     #region Template Data Members

     // Template properties loaded from the Templates table in the signature database
     protected string mName = null;
     /// <summary>
     /// mEditable defaults to true but is overwritten by the saved-document constructor's argument.
     /// </summary>
     protected bool mEditable = true, mDeprecated = false, mRequired = false;
     /// <summary>
     /// Category read from the template row, cast directly to the owner enumeration.
     /// </summary>
     protected PrimaryKey.EOwner mCategory = PrimaryKey.EOwner.eUnknown;        // eg eClient, eCandidate, eEmployee
     protected PrimaryKey mTemplateKey = null;         // SigDocument's base template
     protected PrimaryKey mTemplateOwnerKey = null; // Owner's Key
     protected PrimaryKey.EOwner mTemplateOwner = PrimaryKey.EOwner.eUnknown;     // eg Candidate, client, etc
     /// <summary>
     /// Key of the template this one replaces, compared by Supercedes.
     /// </summary>
     protected PrimaryKey mSupercedes = null;          // Template that this template supercedes

     // Sections within the template
     protected List<SigDocumentSection> mSections = null;
     /// <summary>
     /// Section currently running. Start swaps it and SigSectionComplete clears it.
     /// </summary>
     protected SigDocumentSection mCurSection = null;

     // Status for a signature document
     protected int mCompletedSections = 0;
     /// <summary>
     /// Set from sig_docs on load, or to the current time on the first save. Later updates do not
     /// change it.
     /// </summary>
     protected DateTime? mDateCompleted = null;

     #endregion Template Data Members

     #region Management Data Members

     /// <summary>
     /// Records whether grids were added, so the Grid setter adds them at most once.
     /// </summary>
     private bool mHasGrid = false;

     #endregion Management Data Members

     #endregion Data Members

     #region Structures and Classes

     /// <summary>
     /// Address row split into parts usable as form fields. All values are read-only after
     /// construction.
     /// </summary>
     public class Address
     {
          #region Properties

          public string Descr { get; private set; } = null;
          public string AddressFull { get; private set; } = null;
          public string Address1 { get; private set; } = null;
          public string Address2 { get; private set; } = null;
          public string Street { get; private set; } = null;
          public string AptNum { get; private set; } = null;
          public string City { get; private set; } = null;
          public string State { get; private set; } = null;
          public string Zip { get; private set; } = null;
          public AddressSup.EOptions Options { get; private set; } = 0;

          #endregion Properties

          #region Constructor

          /// <summary>
          /// Expects Descr, Address, City, State, Zip and Options columns. The constructor derives
          /// Address1/Address2 and Street/AptNum from the multi-line Address text.
          /// </summary>
          public Address(DataRow row) : base()
          {
               Descr = row["Descr"] as string;
               AddressFull = row["Address"] as string;
               City = row["City"] as string;
               State = row["State"] as string;
               Zip = row["Zip"] as string;
               // The Options column is unboxed as int before the enum cast, so it must hold an
               // integer value.
               Options = (AddressSup.EOptions)(int)row["Options"];

               // Lines are split on newline only. A third or later line is read but not kept in
               // any field.
               char[] delim = { '\n' };
               // Split always returns at least one element, so Address1 is set whenever the
               // Address column is not null.
               string[] lines = AddressFull.Split(delim);
               if (lines.Length >= 1)
                    Address1 = lines[0];
               if (lines.Length >= 2)
                    Address2 = lines[1];

               // A '#' at index 0 falls through to the else branch and is treated as having no
               // apartment.
               int aptIndex = Address1.IndexOf('#');
               if (aptIndex > 0)
               {
                    // Street drops the character just before '#' as well. For example, "123 Main
                    // St #4" gives aptIndex 12, Street "123 Main St" and AptNum "4".
                    Street = Address1.Substring(0, aptIndex - 1);
                    AptNum = Address1.Substring(aptIndex + 1);
               }
               else
               {
                    Street = Address1;
                    AptNum = null;
               }
          }
          #endregion Constructor
     }

     /// <summary>
     /// Phone row with description, number and extension taken as strings. A null column gives a
     /// null value.
     /// </summary>
     public class PhoneNumber
     {
          public string Descr { get; private set; } = null;
          public string Number { get; private set; } = null;
          public string Ext { get; private set; } = null;
          public PhoneNumber(DataRow row) : base()
          {
               Descr = row["Descr"] as string;
               Number = row["Number"] as string;
               Ext = row["Ext"] as string;
          }
     }

     /// <summary>
     /// Email row with description and address taken as strings.
     /// </summary>
     public class EmailAddress
     {
          public string Descr { get; private set; } = null;
          public string Address { get; private set; } = null;

          public EmailAddress(DataRow row) : base()
          {
               Descr = row["Descr"] as string;
               Address = row["Address"] as string;
          }
     }

     /// <summary>
     /// Employee record with lazily loaded photo, addresses, phones, emails and aliases. Each list
     /// is queried by the employee key on first access and cached afterwards.
     /// </summary>
     public class EmployeeData
     {
          #region Constructor

          /// <summary>
          /// Reads the employees row at once. If the key does not match exactly one row, every
          /// field stays null, but the key is kept so the lazy lists still query by it.
          /// </summary>
          public EmployeeData(ConnMgr inConnMgr, PrimaryKey inEmployeeKey) : base()
          {
               mConnMgr = inConnMgr;
               mEmployeeKey = inEmployeeKey;

               string sql = "SELECT * FROM employees WHERE " + PrimaryKey.WhereClause;
               Query query = new(mConnMgr, sql, "employees", false);
               mEmployeeKey.AddWhereParms(query);
               DataTable empTable = query.Run();
               query.Close();

               if (empTable.Rows.Count != 1)
                    return;

               DataRow row = empTable.Rows[0];
               FirstName = row["FirstName"] as string;
               MiddleName = row["MiddleName"] as string;
               LastName = row["LastName"] as string;
               Suffix = row["Suffix"] as string;
               EmployeeID = row["EmployeeID"] as string;
               PIN = row["PIN"] as string;
               SSN = row["SSN"] as string;
               Gender = row["Gender"] as string;
               // Date columns are only read when not DBNull, so a missing date stays null instead
               // of failing the cast.
               if (!row.IsNull("DOB"))
                    DOB = (DateTime?)row["DOB"];
               if (!row.IsNull("AppDate"))
                    AppDate = (DateTime?)row["AppDate"];
               if (!row.IsNull("HireDate"))
                    HireDate = (DateTime?)row["HireDate"];
               if (!row.IsNull("TermDate"))
                    TermDate = (DateTime?)row["TermDate"];
          }
          #endregion Constructor

          #region Properties

          /// <summary>
          /// Loads the employee's latest picture as a Bitmap and caches it. A lookup that does not
          /// find exactly one row returns null without caching, so it is retried on the next
          /// access.
          /// </summary>
          public Image Photo
          {
               get
               {
                    if (mPhoto != null)
                         return mPhoto;

                    if (mEmployeeKey == null)
                         return null;

                    // The picture key comes from HQ.Employee.GetLastPictureKey, and the photo
                    // bytes are then fetched by that key.
                    PrimaryKey picKey = HQ.Employee.GetLastPictureKey(mConnMgr, mEmployeeKey);

                    string sql = "SELECT Photo FROM empphotos WHERE " + PrimaryKey.WhereClause;
                    Query query = new(mConnMgr, sql, "empphotos", false);
                    picKey.AddWhereParms(query);
                    DataTable table = query.Run();
                    query.Close();

                    if (table.Rows.Count != 1)
                         return null;

                    MemoryStream ms = new((byte[])table.Rows[0]["Photo"]);
                    mPhoto = new Bitmap(ms);

                    return mPhoto;
               }
          }

          /// <summary>
          /// All addresses for the employee, loaded once. The list is never null after the first
          /// access but may be empty.
          /// </summary>
          public List<Address> Addresses
          {
               get
               {
                    if (mAddresses != null)
                         return mAddresses;

                    string sql = "SELECT Descr, Address, City, State, Zip, Options FROM addresses WHERE FK_Employees=@FK_Employees";
                    Query query = new(mConnMgr, sql, "addresses", false);
                    query.AddInputParameter("@FK_Employees", mEmployeeKey);
                    DataTable table = query.Run();
                    query.Close();

                    mAddresses = new List<Address>(table.Rows.Count);
                    foreach (DataRow row in table.Rows)
                    {
                         mAddresses.Add(new Address(row));
                    }

                    return mAddresses;
               }
          }

          /// <summary>
          /// Picks one address in this order: the only address if there is exactly one, then the
          /// first whose Descr contains "home" in any case, then the first flagged ePrimary, and
          /// finally the first address. An empty list reaches addresses[0], which throws, and a
          /// null Descr throws at ToLower when there are several entries.
          /// </summary>
          public Address HomeAddress
          {
               get
               {
                    List<Address> addresses = Addresses;

                    if (addresses == null)
                         return null;

                    if (addresses.Count == 1)
                         return addresses[0];

                    foreach (Address a in addresses)
                    {
                         if (a.Descr.ToLower().Contains("home"))
                              return a;
                    }

                    foreach (Address a in addresses)
                    {
                         if ((a.Options & AddressSup.EOptions.ePrimary) != 0)
                              return a;
                    }

                    return addresses[0];
               }
          }

          /// <summary>
          /// All phone numbers for the employee, loaded once and cached, in the same way as
          /// Addresses.
          /// </summary>
          public List<PhoneNumber> PhoneNumbers
          {
               get
               {
                    if (mPhoneNumbers != null)
                         return mPhoneNumbers;

                    // Get phone numbers from the database by searching for a matching object
                    string sql = "SELECT Descr, Number, Ext FROM phonenums WHERE FK_Employees=@FK_Employees";
                    Query query = new(mConnMgr, sql, "phonenums", false);
                    query.AddInputParameter("@FK_Employees", mEmployeeKey);
                    DataTable table = query.Run();
                    query.Close();

                    mPhoneNumbers = new List<PhoneNumber>(table.Rows.Count);
                    foreach (DataRow row in table.Rows)
                    {
                         mPhoneNumbers.Add(new PhoneNumber(row));
                    }

                    return mPhoneNumbers;
               }
          }

          /// <summary>
          /// Same selection as HomeAddress without the primary-flag step: the only phone, else the
          /// first described as home, else the first.
          /// </summary>
          public PhoneNumber HomePhone
          {
               get
               {
                    List<PhoneNumber> phones = PhoneNumbers;

                    if (phones == null)
                         return null;

                    if (phones.Count == 1)
                         return phones[0];

                    foreach (PhoneNumber p in phones)
                    {
                         if (p.Descr.ToLower().Contains("home"))
                              return p;
                    }

                    return phones[0];
               }
          }

          /// <summary>
          /// All email addresses for the employee, loaded once and cached.
          /// </summary>
          public List<EmailAddress> EmailAddresses
          {
               get
               {
                    if (mEmailAddresses != null)
                         return mEmailAddresses;

                    // Get email addresses from the database by searching for a matching object
                    string sql = "SELECT Descr, Address FROM emails WHERE FK_Employees=@FK_Employees";
                    Query query = new(mConnMgr, sql, "phonenumbers", false);
                    query.AddInputParameter("@FK_Employees", mEmployeeKey);
                    DataTable table = query.Run();
                    query.Close();

                    mEmailAddresses = new List<EmailAddress>(table.Rows.Count);
                    foreach (DataRow row in table.Rows)
                    {
                         mEmailAddresses.Add(new EmailAddress(row));
                    }

                    return mEmailAddresses;
               }
          }

          /// <summary>
          /// Chooses the only email, else the first whose description contains "home", else the
          /// first.
          /// </summary>
          public EmailAddress HomeEmail
          {
               get
               {
                    List<EmailAddress> emails = EmailAddresses;

                    if (emails == null)
                         return null;

                    if (emails.Count == 1)
                         return emails[0];

                    foreach (EmailAddress m in emails)
                    {
                         if (m.Descr.ToLower().Contains("home"))
                              return m;
                    }

                    return emails[0];
               }
          }

          /// <summary>
          /// Alias names for the employee, loaded once. Null Name values are added to the list as
          /// null.
          /// </summary>
          public List<String> Aliases
          {
               get
               {
                    if (mAliases != null)
                         return mAliases;

                    string sql = "SELECT Name FROM empaliases WHERE FK_Employees=@FK_Employees";
                    Query query = new(mConnMgr, sql, "empaliases", false);
                    query.AddInputParameter("@FK_Employees", mEmployeeKey);
                    DataTable table = query.Run();
                    query.Close();

                    mAliases = new List<string>(table.Rows.Count);
                    foreach (DataRow row in table.Rows)
                    {
                         mAliases.Add(row["Name"] as string);
                    }

                    return mAliases;
               }
          }

          /// <summary>
          /// Joins aliases with the separator between entries only. For example, aliases "A" and
          /// "B" with ',' give "A,B", and no aliases give an empty string.
          /// </summary>
          public string AliasesCombined(char inSeperator)
          {
               StringBuilder sb = new();
               bool first = true;
               foreach (string a in Aliases)
               {
                    if (!first)
                         sb.Append(inSeperator);
                    else
                         first = false;

                    sb.Append(a);
               }

               return (sb.ToString());
          }

          #endregion Properties

          #region Data Members

          #region Database Id Members

          private ConnMgr mConnMgr = null;
          private PrimaryKey mEmployeeKey = null; // Key to the Employees table in the VELRINIX database

          #endregion Database Id Members

          #region Data Members

          public string FirstName { get; private set; } = null;
          public string MiddleName { get; private set; } = null;
          public string LastName { get; private set; } = null;
          public string Suffix { get; private set; } = null;
          public string EmployeeID { get; private set; } = null;
          public string PIN { get; private set; } = null;
          public string SSN { get; private set; } = null;
          /// <summary>
          /// SSN1 to SSN3 slice SSN by fixed positions 0–3, 3–5 and 5–9, so a nine-character value
          /// splits into parts of 3, 2 and 4. The slices assume SSN holds at least nine characters
          /// with no separators.
          /// </summary>
          public string SSN1
          {
               get
               {
                    if (SSN == null)
                         return (null);
                    return (SSN.Substring(0, 3));
               }
          }
          public string SSN2
          {
               get
               {
                    if (SSN == null)
                         return (null);
                    return (SSN.Substring(3, 2));
               }
          }
          public string SSN3
          {
               get
               {
                    if (SSN == null)
                         return (null);
                    return (SSN.Substring(5, 4));
               }
          }
          public string Gender { get; private set; } = null;
          public DateTime? DOB { get; private set; } = null;
          public DateTime? AppDate { get; private set; } = null;
          public DateTime? HireDate { get; private set; } = null;
          public DateTime? TermDate { get; private set; } = null;

          #endregion Data Members

          #region Elements

          /// <summary>
          /// Caches behind the lazy properties. Null means not yet loaded.
          /// </summary>
          private Image mPhoto = null;
          private List<Address> mAddresses = null;
          private List<PhoneNumber> mPhoneNumbers = null;
          private List<EmailAddress> mEmailAddresses = null;
          private List<string> mAliases = null;

          #endregion Elements

          #endregion Data Members
     }

     /// <summary>
     /// Client name, prefix and billing ID, read once from the clients row.
     /// </summary>
     public class ClientData
     {
          #region Constructor

          public ClientData(ConnMgr inConnMgr, PrimaryKey inClientKey) : base()
          {
               mConnMgr = inConnMgr;
               mClientKey = inClientKey;

               string sql = "SELECT * FROM clients WHERE " + PrimaryKey.WhereClause;
               Query query = new(mConnMgr, sql, "clients", false);
               mClientKey.AddWhereParms(query);
               DataTable table = query.Run();
               query.Close();

               // A key that does not match exactly one row leaves all three properties null.
               if (table.Rows.Count != 1)
                    return;

               DataRow row = table.Rows[0];
               Name = row["Name"] as string;
               Prefix = row["Prefix"] as string;
               BillingID = row["BillingID"] as string;
          }

          #endregion Constructor

          #region Properties

          public string Name { get; private set; } = null;
          public string Prefix { get; private set; } = null;
          public string BillingID { get; private set; } = null;

          #endregion Properties

          #region Data Members

          #region Database Id Members

          private ConnMgr mConnMgr = null;
          private PrimaryKey mClientKey = null; // Key to the Clients table in the VELRINIX database

          #endregion Database Id Members

          #endregion Data Members
     }

     #endregion Structures and Classes

     #region Operations

     #region Loading and Saving

     /// <summary>
     /// Reads the template row, then loads its sections. Nothing happens without a template key, or
     /// when the key does not match exactly one row, and in those cases mSections stays null.
     /// </summary>
     protected virtual void LoadDocumentTemplate()
     {
          if (mTemplateKey == null)
               return;

          string sql = "SELECT * FROM sig_templates WHERE " + PrimaryKey.WhereClause;
          Query query = new(mConnMgr, sql, "sig_template", false);
          mTemplateKey.AddWhereParms(query);
          DataTable table = query.Run();
          query.Close();

          if (table.Rows.Count != 1)
               return;

          DataRow row = table.Rows[0];
          mName = row["TemplateName"] as string;
          // For a reopened signed document the base key already points at the signed file, so the
          // template's blank file must not replace it.
          if (mBaseDocumentKey == null)
               mBaseDocumentKey = new PrimaryKey(row, "FK_Documents");
          mRequired = Query.ExtractBool(row, "Required");
          mDeprecated = Query.ExtractBool(row, "Deprecated");
          mCategory = (PrimaryKey.EOwner)row["Category"];
          // Template ownership from the row overrides what SetTemplateOwner stored, but only when
          // the columns are not null.
          if (!row.IsNull("Owner"))
               mTemplateOwner = (PrimaryKey.EOwner)row["Owner"];
          if (!row.IsNull("OwnerKey"))
               mTemplateOwnerKey = new PrimaryKey(row, "OwnerKey");
          if (!row.IsNull("Supercedes"))
               mSupercedes = new PrimaryKey(row, "Supercedes");

          // Sections load only after the template row has been found.
          LoadTemplateSections();
     }

     /// <summary>
     /// Creates one SigDocumentSection for each section row of the template, passing this document
     /// as parent. No ordering is requested from the database.
     /// </summary>
     protected virtual void LoadTemplateSections()
     {
          if (mTemplateKey == null)
               return;

          // The list is replaced rather than appended to, so calling this again does not duplicate
          // sections.
          mSections = [];
          string sql = "SELECT PK_Index FROM sig_templatesections WHERE FK_SigTemplate=@FK_SigTemplate";
          Query query = new(mConnMgr, sql, "sig_templatesections", false);
          query.AddInputParameter("@FK_SigTemplate", mTemplateKey);
          DataTable table = query.Run();
          query.Close();

          foreach (DataRow row in table.Rows)
          {
               SigDocumentSection section = new(mConnMgr, new PrimaryKey(row), this);
               mSections.Add(section);
          }
     }

     /// <summary>
     /// Adding overlay grids is one-way. The setter ignores false, does nothing before sections are
     /// loaded, and never adds a second set.
     /// </summary>
     public bool Grid
     {
          get => mHasGrid;

          set
          {
               if (mHasGrid)
                    return;

               if (mSections == null)
                    return;

               if (!value)
                    return;

               // Associate a grid with each page of every section
               foreach (SigDocumentSection section in mSections)
               {
                    for (int page = 0; page < section.Pages; page++)
                    {
                         // One SigGrid is added for every page of every section, drawn in
                         // half-transparent magenta and passed to AddItem with true.
                         section.AddItem(new SigGrid(0, 0, 8F * 100, 7F * 100, 25F, Color.FromArgb(128, Color.Magenta), section, page), true);
                    }
               }

               mHasGrid = true;
          }
     }

     /// <summary>
     /// Reads the saved sig_docs row and fills the template key, base file key, owner,
     /// completed-section mask and completion date. If the row is not found, those fields keep
     /// their defaults.
     /// </summary>
     protected virtual void LoadSignatureDocument()
     {
          if (mSigDocKey == null)
               return;

          string sql = "SELECT * FROM sig_docs WHERE " + PrimaryKey.WhereClause;
          Query query = new(mConnMgr, sql, "sig_docs", false);
          mSigDocKey.AddWhereParms(query);
          DataTable table = query.Run();
          query.Close();

          if (table.Rows.Count != 1)
               return;

          DataRow row = table.Rows[0];
          mTemplateKey = new PrimaryKey(row, "FK_SigTemplate");
          mBaseDocumentKey = new PrimaryKey(row, "FK_Documents");
          mDocOwner = (PrimaryKey.EOwner)row["Owner"];
          mDocOwnerKey = new PrimaryKey(row, "OwnerKey");
          // SectionMask is unboxed as int, so the column must be a non-null integer.
          mCompletedSections = (int)row["SectionMask"];
          if (!row.IsNull("DateCompleted"))
               mDateCompleted = (DateTime)row["DateCompleted"];
     }

     /// <summary>
     /// Reads the file name and bytes from documents into mDocFilename and mDocData. It returns
     /// false, leaving both unchanged, for a null key or when the key does not match exactly one
     /// row.
     /// </summary>
     protected virtual bool LoadDocumentData(PrimaryKey inDocumentKey)
     {
          if (inDocumentKey == null)
               return (false);

          string sql = "SELECT FileName, FileData FROM documents WHERE " + PrimaryKey.WhereClause;
          Query query = new(mConnMgr, sql, "documents", false);
          inDocumentKey.AddWhereParms(query);
          DataTable table = query.Run();
          query.Close();

          if (table.Rows.Count != 1)
               return (false);

          DataRow row = table.Rows[0];
          mDocFilename = row["FileName"] as string;
          mDocData = (byte[])row["FileData"];

          return (true);
     }

     /// <summary>
     /// Saves by inserting when the loaded file came from the template and by updating otherwise.
     /// It returns false if the file has never been loaded through DocumentForDisplay.
     /// </summary>
     public bool Save()
     {
          if (mLoadedDocIsTemplate == null)
               return (false);

          if (mLoadedDocIsTemplate.Value)
               return DoFirstSave();
          else
               return UpdateDocument();
     }

     /// <summary>
     /// Inserts a new documents row holding the drawn bytes, then a sig_docs row that links it to
     /// the owner and template. Afterwards the document counts as saved, so the next Save updates
     /// it.
     /// </summary>
     protected bool DoFirstSave()
     {
          // Create a record of this document
          if (mSigDocKey != null)
               throw new Exception("Performing first save with existing sigdoc");

          // The new file is filed under the "General" doc type for the owner's category. If no
          // such type exists, nothing is written and false is returned.
          string sql = "SELECT PK_Index FROM doctypes WHERE Category=@Owner AND Descr=@General";
          Query query = new(mConnMgr, sql, "doctypes", false);
          query.AddInputParameter("@Owner", (int)mDocOwner);
          query.AddInputParameter("@General", "General");
          DataTable table = query.Run();
          query.Close();

          if (table.Rows.Count == 0)
               return (false);

          PrimaryKey docType = new(table.Rows[0]);

          // Pending drawing is committed by the getter, and the result becomes the stored file
          // bytes.
          mDocData = DocumentForDisplay;
          // Flipping the flag before the inserts routes the next Save to UpdateDocument.
          mLoadedDocIsTemplate = false;
          mDateCompleted = DateTime.Now;

          // The file name is the one from the template's file, and the description is the template
          // name.
          sql = "INSERT documents SET Filename=@Filename, Descr=@Descr, Deprecated=@Deprecated, FileDate=@FileDate, FileData=@FileData,Owner=@Owner, OwnerKey=@OwnerKey, FK_DocTypes=@FK_DocTypes";
          NonQuery nquery = new(mConnMgr, sql);
          nquery.AddInputParameter("@Filename", mDocFilename);
          nquery.AddInputParameter("@Descr", mName);
          nquery.AddInputParameter("@Deprecated", false);
          nquery.AddInputParameter("@FileDate", DateTime.Now);
          nquery.AddInputParameter("@FileData", mDocData);
          nquery.AddInputParameter("@Owner", (int)mDocOwner);
          nquery.AddInputParameter("@OwnerKey", mDocOwnerKey);
          nquery.AddInputParameter("@FK_DocTypes", docType);
          // The key returned by Run becomes the base document key. The sig_docs insert below
          // references it and later updates target it.
          mBaseDocumentKey = nquery.Run((PrimaryKey)null);

          sql = "INSERT sig_docs SET FK_Documents=@FK_Documents, Owner=@Owner, OwnerKey=@OwnerKey,FK_SigTemplate=@FK_SigTemplate, SectionMask=@SectionMask, DateCompleted=@DateCompleted";
          nquery.Reset(sql);
          nquery.AddInputParameter("@FK_Documents", mBaseDocumentKey);
          nquery.AddInputParameter("@Owner", (int)mDocOwner);
          nquery.AddInputParameter("@OwnerKey", mDocOwnerKey);
          nquery.AddInputParameter("@FK_SigTemplate", mTemplateKey);
          nquery.AddInputParameter("@SectionMask", mCompletedSections);
          nquery.AddInputParameter("@DateCompleted", mDateCompleted);
          // Storing the returned sig_docs key makes mSigDocKey non-null, which UpdateDocument
          // requires.
          mSigDocKey = nquery.Run(mSigDocKey);

          nquery.Close();
          return (true);
     }

     /// <summary>
     /// Overwrites the stored file bytes and date and the completed-section mask. Owner, template
     /// and DateCompleted are left as they were.
     /// </summary>
     protected bool UpdateDocument()
     {
          if (mSigDocKey == null)
               throw new Exception("Trying to update sigdoc without being saved first");

          // The getter commits any dirty drawing first, so the saved bytes include the latest
          // items.
          mDocData = DocumentForDisplay;

          string sql = "UPDATE documents SET Deprecated=@Deprecated, FileDate=@FileDate, FileData=@FileData WHERE PK_Index=@DocKey";
          NonQuery nquery = new(mConnMgr, sql);
          nquery.AddInputParameter("@Deprecated", false);
          nquery.AddInputParameter("@FileDate", DateTime.Now);
          nquery.AddInputParameter("@FileData", mDocData);
          nquery.AddInputParameter("@DocKey", mBaseDocumentKey);
          nquery.Run();

          sql = "UPDATE sig_docs SET SectionMask=@SectionMask WHERE PK_Index=@SigDocKey";
          nquery.Reset(sql);
          nquery.AddInputParameter("@SectionMask", mCompletedSections);
          nquery.AddInputParameter("@SigDocKey", mSigDocKey);
          nquery.Run();
          nquery.Close();
          return (true);
     }

     public bool Delete()
     {
          return (false);
     }
     #endregion Loading and Saving

     #region Event Listeners

     // Outgoing Delegates - for container listeners

     public delegate void DocumentNotification(SigDocument inDocument);

     /// <summary>
     /// Raised to listeners: Started when a section begins, Updated when the display changes, and
     /// Complete when a section finishes.
     /// </summary>
     public event DocumentNotification SigDocumentStarted;
     public event DocumentNotification SigDocumentUpdated;
     public event DocumentNotification SigDocumentComplete;

     /// <summary>
     /// Makes the given section current. It detaches this document from the previous section,
     /// subscribes to the new one, raises SigDocumentStarted and then starts the section. Passing
     /// null just stops the current section's notifications.
     /// </summary>
     public void Start(SigDocumentSection inSection)
     {
          // Unsubscribing first keeps an abandoned section from calling back into this document.
          if (mCurSection != null)
          {
               mCurSection.StopListeningToEvents(this);
               mCurSection = null;
          }

          mCurSection = inSection;
          if (mCurSection == null)
               return;

          mCurSection.ListenToEvents(this);
          SigDocumentStarted?.Invoke(this);

          // The section is started only after subscription, so its own start and completion
          // notifications reach this document.
          mCurSection.Start();
     }

     // Manage event notifications

     public void ListenToEvents(object listener)
     {
          // Subscribes any object that has public methods named SigDocumentStarted,
          // SigDocumentUpdated or SigDocumentComplete taking one SigDocument argument. Missing
          // methods are skipped, and calling this twice subscribes twice.
          Type mt = listener.GetType();
          Type[] types = { typeof(SigDocument) };

          DocumentNotification meth = GetListener(listener, mt, types, "SigDocumentStarted");
          if (meth != null)
               SigDocumentStarted += meth;

          meth = GetListener(listener, mt, types, "SigDocumentUpdated");
          if (meth != null)
               SigDocumentUpdated += meth;

          meth = GetListener(listener, mt, types, "SigDocumentComplete");
          if (meth != null)
               SigDocumentComplete += meth;
     }

     /// <summary>
     /// Mirrors ListenToEvents. Newly created delegates compare equal when they share target and
     /// method, so removal detaches the earlier subscription.
     /// </summary>
     public void StopListeningToEvents(object listener)
     {
          Type mt = listener.GetType();
          Type[] types = { typeof(SigDocument) };

          DocumentNotification meth = GetListener(listener, mt, types, "SigDocumentStarted");
          if (meth != null)
               SigDocumentStarted -= meth;

          meth = GetListener(listener, mt, types, "SigDocumentUpdated");
          if (meth != null)
               SigDocumentUpdated -= meth;

          meth = GetListener(listener, mt, types, "SigDocumentComplete");
          if (meth != null)
               SigDocumentComplete -= meth;
     }

     /// <summary>
     /// Looks up a method by name and exact parameter types and binds it to the listener object. It
     /// returns null when there is no such method.
     /// </summary>
     private DocumentNotification GetListener(object listener, Type inManagedListenerType, Type[] inMethodParms, string inDelegateName)
     {
          MethodInfo mi = inManagedListenerType.GetMethod(inDelegateName, inMethodParms);
          if (mi == null)
               return null;
          return ((DocumentNotification)mi.CreateDelegate(typeof(DocumentNotification), listener));
     }

     // Incoming notifications from listened to Section objects

     public void SigSectionStarted(SigDocumentSection inSection)
     {
          // Ignore this notification. We know that the section has started because we started it
     }

     /// <summary>
     /// Folds the section's mask into the completion bits and commits its items to the display. It
     /// then raises Updated, clears the current section and raises Complete. Updated is raised once
     /// inside CommitItems and once here.
     /// </summary>
     public void SigSectionComplete(SigDocumentSection inSection)
     {
          mCompletedSections |= inSection.SectionMask;
          CommitItems(inSection);
          SigDocumentUpdated?.Invoke(this);
          // The current section is cleared before Complete fires, so a handler can call Start for
          // the next section.
          mCurSection = null;
          SigDocumentComplete?.Invoke(this);
     }

     /// <summary>
     /// Called when a section item is ready. It commits and notifies only when something was drawn
     /// since the last commit.
     /// </summary>
     public void SigItemReady(SigItem inItem)
     {
          if (DisplayIsDirty)
          {
               CommitDisplayChanges();
               SigDocumentUpdated?.Invoke(this);
          }
     }
     #endregion Event Listeners
     #endregion Operations

     #region Display Logic

     /// <summary>
     /// Set by drawing code in subclasses and cleared by CommitDisplayChanges.
     /// </summary>
     public bool DisplayIsDirty { get; protected set; }

     /// <summary>
     /// The base implementation only clears the dirty flag. Subclasses can override it to flush
     /// their drawing into mDisplayData first.
     /// </summary>
     protected virtual void CommitDisplayChanges()
     {
          DisplayIsDirty = false;
     }

     /// <summary>
     /// Rebuilds the display from mDocData, lets the section draw its items onto it and commits.
     /// Resetting first discards earlier uncommitted drawing, so items are not drawn twice.
     /// </summary>
     protected virtual void CommitItems(SigDocumentSection inSection)
     {
          ResetDisplayDocument();
          inSection.CommitItems();
          CommitDisplayChanges();
          SigDocumentUpdated?.Invoke(this);
     }

     /// <summary>
     /// Convenience overload that draws text at height 12 in black.
     /// </summary>
     public virtual void Draw(string inString, RectangleF inLocation, int inPage)
     {
          Draw(inString, inLocation, 12, Color.Black, inPage);
     }

     /// <summary>
     /// The base version draws the image normally. Subclasses can override it to handle
     /// transparency.
     /// </summary>
     public virtual void DrawTransparent(System.Drawing.Image inImage, RectangleF inLocation, int inPage)
     {
          Draw(inImage, inLocation, inPage);
     }
     #endregion Display Logic
}
