 /*
  * Shows a dialog listing the database documents that belong to one owner category, and optionally
  * to one owner record and a secondary owner. From it the user can filter, add, edit, remove,
  * save, open, drag and pick documents. Each constructor builds the controls, attaches column
  * sorting, stores the connection and owner, restores the double-click preference, fills the type
  * combo box and loads the list; constructors given an owner also set the window title. LoadData
  * and DoSearch both rebuild the list view from a query shaped by mOwner, mOwnerKey, the Show All
  * box, and the current division and user. Each list item carries its document key and a
  * secondary-owner pair, which drive highlighting and the association menu. The static
  * ViewDocument and SaveDocument move file bytes between disk and the documents table without
  * needing a form.
  */
 using System.Data.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using HQ.ActionSys;
using HQ.DocumentSup;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;

namespace HQ
{
	/// <summary>
	/// Browser and picker for stored documents; most actions work only on the first selected list
	/// item.
	/// </summary>
	public class Documents : Form
	{
    // doctypes key of the documents a scheduled polygraph hands on to its examinee
    public enum EDocType { eSchPolygraph = 26, eResForm = 27, eResForSchEmail = 28 }
    // fields;
    private const string kUserWantsAltClick = "DOCUMENTS_ALTCLICK";
    
    private ListView lv_Docs;
    private System.ComponentModel.IContainer components;
    private ComboBox cb_DocTypes;
    private Label label1;
    private ColumnHeader ch_Name;
    private ColumnHeader ch_Descr;
    private ColumnHeader ch_Date;
    private ColumnHeader ch_User;
    private Button b_Add;
    private Button b_Edit;
    private Button b_Remove;
    private Button b_Save;
    private Button b_Open;
    private SaveFileDialog saveFileDialog1;
    private CheckBox c_ShowAll;
    private Label label2;
    private TextBox t_Search;
    private Button b_ClearSearch;
    private Button b_Select;
    private ColumnHeader ch_Exp;
    private Button b_Close;
    /// <summary>
    /// Connection used for every query, permission check, division, user key and local setting.
    /// </summary>
    private ConnMgr mConnMgr;
    
    /// <summary>
    /// Owner category of the listed documents; it is bound as documents.Owner, and LoadTypes also
    /// uses it as the doctypes Category.
    /// </summary>
    private PrimaryKey.EOwner mOwner;
    /// <summary>
    /// Specific owner record; when null, only documents whose OwnerKey is NULL are listed.
    /// </summary>
    private PrimaryKey mOwnerKey;
    
    private PrimaryKey.EOwner mOwner2;
    /// <summary>
    /// When non-null, the Owner2 columns are fetched, matching rows are drawn blue, new documents
    /// get this secondary owner, and the association menu writes this pair.
    /// </summary>
    private PrimaryKey mOwnerKey2;
    /// <summary>
    /// Delays the search so that DoSearch runs on a tick after typing, not on every keystroke.
    /// </summary>
    private System.Windows.Forms.Timer mSearchTimer;
    private bool mSetDefReceiveable;
    private ColumnHeader ch_Receivable;
    private CheckBox c_UseAltDoubleClick;
private ContextMenuStrip contextMenuStrip1;
private ToolStripMenuItem mi_UpdateAssociation;
    public delegate bool DocumentSelectedDelegate(PKListItem inDocument);
    /// <summary>
    /// Multicast callback run by b_Select_Click; because handlers are combined, only the last
    /// handler's return value decides whether the form closes.
    /// </summary>
    private DocumentSelectedDelegate mDocSelDelegate;
    
    
    // constructor;
    public Documents(ConnMgr inConnMgr)
    {
      // Constructor for general documents with no owner record: if the user lacks kDocs_General it
      // returns before any types or documents are loaded, and the form opens empty.
      this.InitializeComponent();
      
      // Sorting is attached to lv_Docs at construction, and the returned MultiSorter is not kept
      // in a field.
      new MultiSorter(this.lv_Docs, 2,
        new DateSorter(2, 3),
        0, new StringSorter(true));

      this.mConnMgr = inConnMgr;
      this.mOwnerKey = null;

      if (!this.mConnMgr.Allows(Permissions.kDocs_General))
        return;

      // With no stored setting, the default "False" parses to false.
      c_UseAltDoubleClick.Checked = bool.Parse(mConnMgr.ReadLocalSetting(kUserWantsAltClick, false.ToString()));
      // "General" is matched case-insensitively against the combo item texts by SetCategory; if no
      // type has that text, the selection stays where it was and SelectedDocType reports no type.
      this.LoadTypes("General");
      // Must run after LoadTypes, because LoadData reads the combo selection to choose the type
      // filter.
      this.LoadData();

      mSearchTimer = new System.Windows.Forms.Timer();
      mSearchTimer.Interval = 500;
      mSearchTimer.Tick += new EventHandler(this.mSearchTimer_Tick);
    }

    // constructor;
    public Documents(ConnMgr inConnMgr, string inDefaulCategory)
    {
      // Same as the general constructor, except the initial type is chosen by the caller's
      // category text.
      this.InitializeComponent();
      
      new MultiSorter(this.lv_Docs, 2,
        new DateSorter(2, 3),
        0, new StringSorter(true));

      this.mConnMgr = inConnMgr;
      this.mOwnerKey = null;

      if (!this.mConnMgr.Allows(Permissions.kDocs_General))
        return;

      c_UseAltDoubleClick.Checked = bool.Parse(mConnMgr.ReadLocalSetting(kUserWantsAltClick, false.ToString()));
      this.LoadTypes(inDefaulCategory);
      this.LoadData();

      mSearchTimer = new System.Windows.Forms.Timer();
      mSearchTimer.Interval = 500;
      mSearchTimer.Tick += new EventHandler(this.mSearchTimer_Tick);
    }


    // constructor
    public Documents(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner)
		{
      // Constructor for a whole owner category with no record key; unlike the general constructors
      // it does no permission check, and it starts on "<All Document Types>".
      this.InitializeComponent();

      new MultiSorter(this.lv_Docs, 2,
        new DateSorter(2, 3),
        0, new StringSorter(true));

      this.mConnMgr          = inConnMgr;
      this.mOwner            = inOwner;

      this.mOwnerKey = null;

      c_UseAltDoubleClick.Checked = bool.Parse(mConnMgr.ReadLocalSetting(kUserWantsAltClick, false.ToString()));   
      this.LoadTypes(null);
      this.LoadData();

      // Sets the window title from the owner; this must come after mOwner and mOwnerKey are
      // assigned.
      this.LoadOwnerName();

      mSearchTimer = new System.Windows.Forms.Timer();
      mSearchTimer.Interval = 500;
      mSearchTimer.Tick += new EventHandler(this.mSearchTimer_Tick);
    }

    // constructor
    public Documents(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, string inDefaultCategory)
    {
      // Owner category with no record key, starting on the caller's type text.
      this.InitializeComponent();

      new MultiSorter(this.lv_Docs, 2,
        new DateSorter(2, 3),
        0, new StringSorter(true));

      this.mConnMgr = inConnMgr;
      this.mOwner = inOwner;

      this.mOwnerKey = null;

      c_UseAltDoubleClick.Checked = bool.Parse(mConnMgr.ReadLocalSetting(kUserWantsAltClick, false.ToString()));
      this.LoadTypes(inDefaultCategory);
      this.LoadData();

      this.LoadOwnerName();

      mSearchTimer = new System.Windows.Forms.Timer();
      mSearchTimer.Interval = 500;
      mSearchTimer.Tick += new EventHandler(this.mSearchTimer_Tick);
    }

    // constructor
    public Documents(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
    {
      // Lists the documents of one owner record under all types.
      this.InitializeComponent();

      new MultiSorter(this.lv_Docs, 2,
        new DateSorter(2, 3),
        0, new StringSorter(true));

      this.mConnMgr = inConnMgr;
      this.mOwner = inOwner;
      this.mOwnerKey = inOwnerKey;

      c_UseAltDoubleClick.Checked = bool.Parse(mConnMgr.ReadLocalSetting(kUserWantsAltClick, false.ToString()));
      this.LoadTypes(null);
      this.LoadData();

      this.LoadOwnerName();
      
      mSearchTimer = new System.Windows.Forms.Timer();
      mSearchTimer.Interval = 500;
      mSearchTimer.Tick += new EventHandler(this.mSearchTimer_Tick);
    }

    // constructor
    public Documents(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, 
      PrimaryKey inOwnerKey, string inDefaultCategory)
    {
      // Lists the documents of one owner record, starting on the caller's type text.
      this.InitializeComponent();

      new MultiSorter(this.lv_Docs, 2,
        new DateSorter(2, 3),
        0, new StringSorter(true));

      this.mConnMgr = inConnMgr;
      this.mOwner = inOwner;
      this.mOwnerKey = inOwnerKey;

      c_UseAltDoubleClick.Checked = bool.Parse(mConnMgr.ReadLocalSetting(kUserWantsAltClick, false.ToString()));
      this.LoadTypes(inDefaultCategory);
      this.LoadData();

      this.LoadOwnerName();

      mSearchTimer = new System.Windows.Forms.Timer();
      mSearchTimer.Interval = 500;
      mSearchTimer.Tick += new EventHandler(this.mSearchTimer_Tick);
    }

    // constructor
    public Documents(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, 
      PrimaryKey inOwnerKey, string inDefaultCategory, 
      PrimaryKey.EOwner inOwner2, PrimaryKey inOwnerKey2)
    {
      // Adds a secondary owner, so documents already associated with it are drawn blue and new
      // documents get it.
      this.InitializeComponent();

      new MultiSorter(this.lv_Docs, 2,
        new DateSorter(2, 3),
        0, new StringSorter(true));

      this.mConnMgr = inConnMgr;
      this.mOwner = inOwner;
      this.mOwnerKey = inOwnerKey;

      this.mOwner2 = inOwner2;
      this.mOwnerKey2 = inOwnerKey2;

      c_UseAltDoubleClick.Checked = bool.Parse(mConnMgr.ReadLocalSetting(kUserWantsAltClick, false.ToString()));
      this.LoadTypes(inDefaultCategory);
      this.LoadData();

      this.LoadOwnerName();

      mSearchTimer = new System.Windows.Forms.Timer();
      mSearchTimer.Interval = 500;
      mSearchTimer.Tick += new EventHandler(this.mSearchTimer_Tick);
    }

    // constructor
    public Documents(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, 
      PrimaryKey inOwnerKey, PrimaryKey inDefaultCategory,
      PrimaryKey.EOwner inOwner2, PrimaryKey inOwnerKey2)
    {
      // Same as the previous constructor, but the starting type is given as a doctypes key;
      // LoadTypes(null) first selects the placeholder, then SetCategory moves to the key. Each
      // selection change fires SelectedIndexChanged, so LoadData runs more than once here.
      this.InitializeComponent();

      new MultiSorter(this.lv_Docs, 2,
        new DateSorter(2, 3),
        0, new StringSorter(true));

      this.mConnMgr = inConnMgr;
      this.mOwner = inOwner;
      this.mOwnerKey = inOwnerKey;

      this.mOwner2 = inOwner2;
      this.mOwnerKey2 = inOwnerKey2;

      c_UseAltDoubleClick.Checked = bool.Parse(mConnMgr.ReadLocalSetting(kUserWantsAltClick, false.ToString()));
      this.LoadTypes(null);
      this.SetCategory(inDefaultCategory);
      this.LoadData();

      this.LoadOwnerName();

      mSearchTimer = new System.Windows.Forms.Timer();
      mSearchTimer.Interval = 500;
      mSearchTimer.Tick += new EventHandler(this.mSearchTimer_Tick);
    }
    
    /// <summary>
    /// Passed to EditDocument when adding, and when editing a document that is not a release form.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool SetDefReceiveable
    {
      get { return this.mSetDefReceiveable; }
      set { this.mSetDefReceiveable = value; } 
    }
    
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool AllowSelect
    {
			get { return this.b_Select.Visible; }
      set { this.b_Select.Visible = value; }
    }
    
    
    // method
    public void SetDocumentSelectedDelegate(DocumentSelectedDelegate inDelegate)
    {
      // Combines with any handler already set, and shows the Select button so the form acts as a
      // picker.
      this.mDocSelDelegate += inDelegate;
      this.b_Select.Visible = true;
    }
    
    
    /// <summary>
    /// The getter returns null when nothing is selected. The setter clears the selection and then
    /// selects the first item whose key matches under the != operator; a null value just clears the
    /// selection.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PrimaryKey SelectedDocumentKey
    {
      get
      { 
        PKListItem doc = this.SelectedDocument;
        if (doc == null)
          return null;
        return doc.Key;
      }
      set
      {
        this.lv_Docs.SelectedItems.Clear();
        if (value == null)
          return;
        foreach (PKListItem item in this.lv_Docs.Items)
        {
          if (item.Key != value)
            continue;
          item.Selected = true;
          break;
        };
      }
    }
    
    /// <summary>
    /// The getter casts the first selected item to the tuple-typed item that LoadData and DoSearch
    /// create. The setter matches by object reference, so only that exact item instance is
    /// selected, not a different item with the same key.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PKListItem<(PrimaryKey.EOwner, PrimaryKey)> SelectedDocument
    {
      get
      {
        if (this.lv_Docs.SelectedItems.Count == 0)
          return null;
        
        return (PKListItem<(PrimaryKey.EOwner, PrimaryKey)>)this.lv_Docs.SelectedItems[0];
      }
      set
      {
        this.lv_Docs.SelectedItems.Clear();
        if (value == null)
          return;
        foreach (PKListItem item in this.lv_Docs.Items)
        {
          if ((object)item != (object)value)
            continue;
          item.Selected = true;
          break;
        };
      }
    }

    /// <summary>
    /// The getter copies the selected items into a new list. The setter clears the selection, then
    /// selects, for each given item, the first list item with the same key; a null or empty list
    /// only clears.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<PKListItem> SelectedDocuments
    {
      get
      {
        List<PKListItem> aList = new List<PKListItem>();
        foreach (PKListItem item in this.lv_Docs.SelectedItems)
          aList.Add(item);
        return aList;
      }
      set
      {
        this.lv_Docs.SelectedItems.Clear();
        if (value == null || value.Count == 0)
          return;
        foreach (PKListItem item in value)
        {
          foreach (PKListItem item2 in this.lv_Docs.Items)
          {
            if (item.Key != item2.Key)
              continue;
            item2.Selected = true;
            break;
          };
        };
      }
    }
    
    private void mSearchTimer_Tick(object sender, EventArgs e)
    {
      this.DoSearch();
    }
    
        
    /// <summary>
    /// Stopping the timer first makes each tick run one search. This query ignores the type combo
    /// and always applies the text filter; it also uses INNER JOINs on users and doctypes, so
    /// documents without a matching user or type row are left out.
    /// </summary>
    private void DoSearch()
    {
      this.mSearchTimer.Stop();
      this.lv_Docs.Items.Clear();
      
      string q = "SELECT documents.PK_Index, documents.FileName, documents.Descr,documents.FileDate, documents.Expiration, users.FullName, receivables.Descr AS Receivable," +
                                 "documents.Owner2Key, documents.Owner2" +
                // join with users table to get user record that is linked to doc
                " FROM documents" +
                " INNER JOIN users ON users.PK_Index=documents.PK_User" +
                // left join with receivables table to get receivable record (if any) that is linked to doc
                " LEFT JOIN receivables ON receivables.PK_Index=documents.FK_Receivables" +
                // join with doctypes table to ensure honing in on category correctly
                " INNER JOIN doctypes ON documents.FK_DocTypes=doctypes.PK_Index" +
                /// this is search related filtering:
                " WHERE ((documents.FileName LIKE @Filter)" +
                   " OR (documents.Descr LIKE @Filter)" +
                   " OR (receivables.Descr LIKE @Filter))" +
                   "   AND doctypes.Category=@DocType" +

                /// this is divisional and user privileges related filtering:
                // only show the doc if one of the following is true:
                //    the doc is not divisionalized, or matching division enabled, or doc part of owner division.
                "   AND (documents.FK_Divisions IS NULL OR documents.FK_Divisions=@FK_Divisions)" +
                //    the doc is not personalized, or belongs to logged on user
                "   AND (FK_Users IS NULL OR FK_Users=@FK_Users)";
      // With no owner record, only documents with no OwnerKey are listed; otherwise only those
      // with that exact key. Owner must match in both cases.
      if (this.mOwnerKey == null)
      {
        q += "   AND (documents.OwnerKey IS NULL AND documents.Owner=@Owner)";
      }
      else
      {
        q += "   AND (documents.OwnerKey=@OwnerKey AND documents.Owner=@Owner)";
      }

      // Deprecated documents are hidden unless Show All is checked.
      if (this.c_ShowAll.Checked == false)
        q = q + " AND documents.Deprecated=@Deprecated";
      q += " ORDER BY FileName";

      Query query = new Query(this.mConnMgr, q, "documents", false);
      // The text is wrapped in %, so "inv" matches "Invoice.pdf"; any % or _ the user types still
      // acts as a LIKE wildcard.
      query.AddInputParameter("@Filter", "%" + t_Search.Text + "%");
      query.AddInputParameter("@DocType", (int)this.mOwner);
      query.AddInputParameter("@FK_Divisions", this.mConnMgr.GetDivision());
      query.AddInputParameter("@FK_Users", this.mConnMgr.UserKey);
      
      if (this.c_ShowAll.Checked == false)
        query.AddInputParameter("@Deprecated", false);

      query.AddInputParameter("@Owner", (int)this.mOwner);
      if (this.mOwnerKey != null)
        query.AddInputParameter("@OwnerKey", this.mOwnerKey);
      DataTable result = query.Run();
      query.Close();
      
      // Builds six columns in the list's column order. The file date is read as a DateTime, and a
      // NULL expiration becomes an empty cell.
      foreach (DataRow row in result.Rows)
      {
        string[] cols = new string[6];
        cols[0] = row["FileName"] as string;
        cols[1] = row["Descr"] as string;
        cols[2] = ((DateTime)row["FileDate"]).ToShortDateString();
        cols[3] = (row.IsNull("Expiration") ? "" : ((DateTime)row["Expiration"]).ToShortDateString());
        cols[4] = row["FullName"] as string;
        cols[5] = row["Receivable"] as string;

        PKListItem<(PrimaryKey.EOwner, PrimaryKey)> li = new PKListItem<(PrimaryKey.EOwner, PrimaryKey)>(row, cols);
        // The pair is (eUnknown, null) unless a secondary owner is set and the row has one; search
        // results are not colored blue.
        if (this.mOwnerKey2 == null || row.IsNull("Owner2"))
          li.Data = (PrimaryKey.EOwner.eUnknown, null);
        else
          li.Data = ((PrimaryKey.EOwner)(int)row["Owner2"], new PrimaryKey(row["Owner2Key"], PrimaryKey.EOwner.eUnknown));
        this.lv_Docs.Items.Add(li);
      };
    }
    
    
    /// <summary>
    /// Returns "First Last" for the employee matching mOwnerKey, or an empty string when no row is
    /// found.
    /// </summary>
    private string LoadOwnerName_Employee()
    {
      string q = "SELECT LastName, FirstName FROM employees" +
        " WHERE " + PrimaryKey.WhereClause;
      Query query = new Query(this.mConnMgr, q, "employees", false);
      mOwnerKey.AddWhereParms(query);
      DataTable result = query.Run();
      query.Close();
      
      if (result.Rows.Count == 0)
        return "";
        
      DataRow row = result.Rows[0];
      return (row["FirstName"] as string) + " " + (row["LastName"] as string);
    }
    
    /// <summary>
    /// Same as the employee lookup, but reads the sch_polygraph row.
    /// </summary>
    private string LoadOwnerName_SchPoly()
    {
      string q = "SELECT LastName, FirstName FROM sch_polygraph" +
        " WHERE " + PrimaryKey.WhereClause;
      Query query = new Query(this.mConnMgr, q, "sch_polygraph", false);
      mOwnerKey.AddWhereParms(query);
      DataTable result = query.Run();
      query.Close();
      
      if (result.Rows.Count == 0)
        return "";
        
      DataRow row = result.Rows[0];
      return (row["FirstName"] as string) + " " + (row["LastName"] as string);
    }
    
    /// <summary>
    /// Reads one field of the owner row through Query.QuickQuery, passing an empty string as the
    /// last argument.
    /// </summary>
    private string LoadOwnerName(string inTable, string inField)
    {
      return Query.QuickQuery(this.mConnMgr, this.mOwnerKey, inTable, inField, "");
    }
    
    
    /// <summary>
    /// Builds the window title from the localized prefix plus a name from the owner row; categories
    /// without a table here fall back to PrimaryKey.OwnerName of the category.
    /// </summary>
    private void LoadOwnerName()
    {
      string stitle = "<unknown>";
      switch (this.mOwner)
      {
        case PrimaryKey.EOwner.eEmployee:
          stitle = this.LoadOwnerName_Employee();
          break;
				case PrimaryKey.EOwner.eSchPolygraph:
          stitle = this.LoadOwnerName_SchPoly();
          break;
        case PrimaryKey.EOwner.eClient:
          stitle = this.LoadOwnerName("clients", "Name");
          break;
        case PrimaryKey.EOwner.eContract:
          stitle = this.LoadOwnerName("contracts", "Name");
          break;
        case PrimaryKey.EOwner.eSite:
          stitle = this.LoadOwnerName("sites", "Name");
          break;
        case PrimaryKey.EOwner.ePost:
          stitle = this.LoadOwnerName("posts", "Name");
          break;
        case PrimaryKey.EOwner.eShift:
          stitle = this.LoadOwnerName("sch_shifts", "Name");
          break;
        case PrimaryKey.EOwner.eAssignment:
          stitle = this.LoadOwnerName("sch_assignments", "Name");
          break;
				case PrimaryKey.EOwner.eBid:
	        stitle = this.LoadOwnerName("bids", "Name");
	        break;
	      case PrimaryKey.EOwner.eBugReport:
	        stitle = this.LoadOwnerName("bugreports", "Descr");
	        break;
        default:
          stitle = PrimaryKey.OwnerName(this.mOwner);
          break;
      }

      this.Text = DocumentLocalization.s_DocsAndForms + " " + stitle;
    }
    
    /// <summary>
    /// Index 0 is the "&lt;All Document Types&gt;" placeholder and -1 means no selection, so both
    /// count as no type. With inForceDefault the first real type at index 1 is returned instead,
    /// which requires that at least one type was loaded.
    /// </summary>
    protected PrimaryKey SelectedDocType(bool inForceDefault)
    {
      if (this.cb_DocTypes.SelectedIndex <= 0)
      {
        if (inForceDefault)
          return ((PKListItem)this.cb_DocTypes.Items[1]).Key;
        return null;
      }
      
      return ((PKListItem)this.cb_DocTypes.SelectedItem).Key;
    }
    
    
    /// <summary>
    /// Fills the combo with non-deprecated types whose Category equals the owner category, sorted
    /// by description, after a placeholder at index 0 that SelectedDocType relies on. Items are
    /// appended without clearing, so this is meant to run once per form.
    /// </summary>
    protected void LoadTypes(string inDefaultCategory)
    {
      string q = "SELECT * FROM doctypes" +
        " WHERE Category=@Category AND Deprecated=@Deprecated" +
        " ORDER BY Descr";
      Query query = new Query(this.mConnMgr, q, "doctypes", false);
      query.AddInputParameter("@Category", (int)this.mOwner);
      query.AddInputParameter("@Deprecated", false);
      DataTable types = query.Run();
      query.Close();
      
      this.cb_DocTypes.Items.Add(new PKListItem("<All Document Types>"));
      foreach (DataRow row in types.Rows)
      {
        PKListItem li = new PKListItem(row, row["Descr"] as string);
        this.cb_DocTypes.Items.Add(li);
      };
      
      // Selecting an item fires SelectedIndexChanged, which reloads the list.
      this.SetCategory(inDefaultCategory);
    }
    
    /// <summary>
    /// Null selects the placeholder. Otherwise the first item whose text matches case-insensitively
    /// is selected; the placeholder text can match too, and an unknown text leaves the selection
    /// unchanged.
    /// </summary>
    public void SetCategory(string inCategory)
    {
      if (inCategory == null)
      {
        this.cb_DocTypes.SelectedIndex = 0;
        return;
      }
      
      foreach (PKListItem item in this.cb_DocTypes.Items)
      {
        if (string.Compare(inCategory, item.Text, true) != 0)
          continue;
        this.cb_DocTypes.SelectedItem = item;
        break;
      };
    }

    /// <summary>
    /// Same rule as the text overload, but matched by key; null selects the placeholder.
    /// </summary>
    public void SetCategory(PrimaryKey inCategory)
    {
      if (inCategory == null)
      {
        this.cb_DocTypes.SelectedIndex = 0;
        return;
      };

      foreach (PKListItem item in this.cb_DocTypes.Items)
      {
        if (item.Key != inCategory)
          continue;
        this.cb_DocTypes.SelectedItem = item;
        break;
      };
    }
    
    /// <summary>
    /// Reloads the list. While search text is present it defers to DoSearch, so changing the type
    /// or Show All keeps the text filter in place.
    /// </summary>
    protected void LoadData()
    {
      if (t_Search.Text.Length != 0)
      {
        this.DoSearch();
        return;
      }

      this.lv_Docs.Items.Clear();
      
      // A null key means no type filter; the WHERE clause below leaves out FK_DocTypes in that
      // case.
      PrimaryKey key = this.SelectedDocType(false);
      
      string q = "SELECT documents.PK_Index, documents.FileName, documents.Descr,documents.FileDate, documents.Expiration, users.FullName, receivables.Descr AS Receivable";
      // Owner2 columns are selected only when a secondary owner is set; the short-circuit checks
      // below never read these columns otherwise.
      if (this.mOwnerKey2 != null)
        q += ",documents.Owner2Key, documents.Owner2";
      // LEFT JOINs keep documents with no user or receivable; their User and Receivable cells end
      // up null.
      q += " FROM documents" +
        " LEFT JOIN users ON users.PK_Index=documents.PK_User" +
        " LEFT JOIN receivables ON receivables.PK_Index=documents.FK_Receivables";
      
      if (key != null)
      {
        q += " WHERE FK_DocTypes=@FK_DocTypes" +
                "   AND (documents.FK_Divisions IS NULL OR documents.FK_Divisions=@FK_Divisions)" +
                "   AND (FK_Users IS NULL OR FK_Users=@FK_Users)";
      }
      else
      {
        q += " WHERE    (documents.FK_Divisions IS NULL OR documents.FK_Divisions=@FK_Divisions)" +
                "   AND (FK_Users IS NULL OR FK_Users=@FK_Users)";
      }
      if (this.mOwnerKey == null)
      {
        q += "   AND (documents.OwnerKey IS NULL AND documents.Owner=@Owner)";
      }
      else
      {
        q += "   AND (documents.OwnerKey=@OwnerKey AND documents.Owner=@Owner)";
      }
      
      if (this.c_ShowAll.Checked == false)
        q = q + " AND documents.Deprecated=@Deprecated";
      q += " ORDER BY FileName";
      
      Query query = new Query(this.mConnMgr, q, "documents", false);
      // Bound even when the key is null and the SQL has no @FK_DocTypes.
      query.AddInputParameter("@FK_DocTypes", key);
      query.AddInputParameter("@FK_Divisions", this.mConnMgr.GetDivision());
      query.AddInputParameter("@FK_Users", this.mConnMgr.UserKey);

      if (this.c_ShowAll.Checked == false)
        query.AddInputParameter("@Deprecated", false);

      query.AddInputParameter("@Owner", (int)this.mOwner);
      if (this.mOwnerKey != null)
        query.AddInputParameter("@OwnerKey", this.mOwnerKey);
      DataTable result = query.Run();
      query.Close();
      
      foreach (DataRow row in result.Rows)
      {
        string[] cols = new string[6];
        cols[0] = row["FileName"] as string;
        cols[1] = row["Descr"] as string;
        cols[2] = ((DateTime)row["FileDate"]).ToShortDateString();
        cols[3] = (row.IsNull("Expiration") ? "" : ((DateTime)row["Expiration"]).ToShortDateString());
        cols[4] = row["FullName"] as string;
        cols[5] = row["Receivable"] as string;
        
        PKListItem<(PrimaryKey.EOwner,PrimaryKey)> li = new PKListItem<(PrimaryKey.EOwner, PrimaryKey)>(row, cols);
        if (this.mOwnerKey2 == null || row.IsNull("Owner2"))
          li.Data = (PrimaryKey.EOwner.eUnknown, null);
        else
          li.Data = ((PrimaryKey.EOwner)(int)row["Owner2"], new PrimaryKey(row["Owner2Key"], PrimaryKey.EOwner.eUnknown));

        // Example: with mOwner2 eClient and mOwnerKey2 42, a row with Owner2 equal to (int)eClient
        // and Owner2Key 42 is drawn blue; a row with a NULL key or any other pair is drawn black.
        if (this.mOwnerKey2 != null)
        {
          if (row.IsNull("Owner2Key") == false && this.mOwnerKey2 == (long)row["Owner2Key"] && 
            (int)this.mOwner2 == (int)row["Owner2"])
            li.ForeColor = Color.Blue;
          else
            li.ForeColor = Color.Black;
        }
        this.lv_Docs.Items.Add(li);
      };
    }
    
    // dispose method;
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}
		
    /// <summary>
    /// Designer layout: most text, sizes and positions come from the form's resources. b_Close is
    /// both the CancelButton and returns Cancel, so Esc closes the dialog with a Cancel result.
    /// </summary>
    private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
      global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(Documents));
			this.lv_Docs = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_Descr = new System.Windows.Forms.ColumnHeader();
			this.ch_Date = new System.Windows.Forms.ColumnHeader();
			this.ch_Exp = new System.Windows.Forms.ColumnHeader();
			this.ch_User = new System.Windows.Forms.ColumnHeader();
			this.ch_Receivable = new System.Windows.Forms.ColumnHeader();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mi_UpdateAssociation = new System.Windows.Forms.ToolStripMenuItem();
			this.cb_DocTypes = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.b_Remove = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Open = new System.Windows.Forms.Button();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.c_ShowAll = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.t_Search = new System.Windows.Forms.TextBox();
			this.b_ClearSearch = new System.Windows.Forms.Button();
			this.b_Select = new System.Windows.Forms.Button();
			this.b_Close = new System.Windows.Forms.Button();
			this.c_UseAltDoubleClick = new System.Windows.Forms.CheckBox();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lv_Docs
			// 
			resources.ApplyResources(this.lv_Docs, "lv_Docs");
			this.lv_Docs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_Descr,
            this.ch_Date,
            this.ch_Exp,
            this.ch_User,
            this.ch_Receivable});
			this.lv_Docs.ContextMenuStrip = this.contextMenuStrip1;
			this.lv_Docs.FullRowSelect = true;
			this.lv_Docs.Name = "lv_Docs";
			this.lv_Docs.UseCompatibleStateImageBehavior = false;
			this.lv_Docs.View = System.Windows.Forms.View.Details;
			this.lv_Docs.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lv_Docs_ItemDrag);
			this.lv_Docs.DoubleClick += new System.EventHandler(this.lv_Docs_DoubleClick);
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// ch_Descr
			// 
			resources.ApplyResources(this.ch_Descr, "ch_Descr");
			// 
			// ch_Date
			// 
			resources.ApplyResources(this.ch_Date, "ch_Date");
			// 
			// ch_Exp
			// 
			resources.ApplyResources(this.ch_Exp, "ch_Exp");
			// 
			// ch_User
			// 
			resources.ApplyResources(this.ch_User, "ch_User");
			// 
			// ch_Receivable
			// 
			resources.ApplyResources(this.ch_Receivable, "ch_Receivable");
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_UpdateAssociation});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			// 
			// mi_UpdateAssociation
			// 
			this.mi_UpdateAssociation.Name = "mi_UpdateAssociation";
			resources.ApplyResources(this.mi_UpdateAssociation, "mi_UpdateAssociation");
			this.mi_UpdateAssociation.Click += new System.EventHandler(this.mi_UpdateAssociation_Click);
			// 
			// cb_DocTypes
			// 
			this.cb_DocTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cb_DocTypes, "cb_DocTypes");
			this.cb_DocTypes.Name = "cb_DocTypes";
			this.cb_DocTypes.SelectedIndexChanged += new System.EventHandler(this.cb_DocTypes_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// b_Remove
			// 
			resources.ApplyResources(this.b_Remove, "b_Remove");
			this.b_Remove.Name = "b_Remove";
			this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Open
			// 
			resources.ApplyResources(this.b_Open, "b_Open");
			this.b_Open.Name = "b_Open";
			this.b_Open.Click += new System.EventHandler(this.b_Open_Click);
			// 
			// c_ShowAll
			// 
			resources.ApplyResources(this.c_ShowAll, "c_ShowAll");
			this.c_ShowAll.Name = "c_ShowAll";
			this.c_ShowAll.UseVisualStyleBackColor = true;
			this.c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// t_Search
			// 
			resources.ApplyResources(this.t_Search, "t_Search");
			this.t_Search.Name = "t_Search";
			this.t_Search.TextChanged += new System.EventHandler(this.t_Search_TextChanged);
			// 
			// b_ClearSearch
			// 
			resources.ApplyResources(this.b_ClearSearch, "b_ClearSearch");
			this.b_ClearSearch.Name = "b_ClearSearch";
			this.b_ClearSearch.UseVisualStyleBackColor = true;
			this.b_ClearSearch.Click += new System.EventHandler(this.b_ClearSearch_Click);
			// 
			// b_Select
			// 
			resources.ApplyResources(this.b_Select, "b_Select");
			this.b_Select.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
			this.b_Select.Image = global::HQ.Properties.Resources.assign;
			this.b_Select.Name = "b_Select";
			this.b_Select.UseVisualStyleBackColor = false;
			this.b_Select.Click += new System.EventHandler(this.b_Select_Click);
			// 
			// b_Close
			// 
			resources.ApplyResources(this.b_Close, "b_Close");
			this.b_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Close.Name = "b_Close";
			this.b_Close.Click += new System.EventHandler(this.b_Close_Click);
			// 
			// c_UseAltDoubleClick
			// 
			resources.ApplyResources(this.c_UseAltDoubleClick, "c_UseAltDoubleClick");
			this.c_UseAltDoubleClick.Name = "c_UseAltDoubleClick";
			this.c_UseAltDoubleClick.UseVisualStyleBackColor = true;
			this.c_UseAltDoubleClick.CheckedChanged += new System.EventHandler(this.c_UseAltDoubleClick_CheckedChanged);
			// 
			// Documents
			// 
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Close;
			this.Controls.Add(this.c_UseAltDoubleClick);
			this.Controls.Add(this.b_Close);
			this.Controls.Add(this.b_Select);
			this.Controls.Add(this.b_ClearSearch);
			this.Controls.Add(this.t_Search);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.c_ShowAll);
			this.Controls.Add(this.b_Open);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Remove);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cb_DocTypes);
			this.Controls.Add(this.lv_Docs);
			this.Name = "Documents";
			this.ShowInTaskbar = false;
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
    }

    /// <summary>
    /// Also fires when LoadTypes or SetCategory changes the selection from code.
    /// </summary>
    private void cb_DocTypes_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.LoadData();
    }
    
    /// <summary>
    /// "All types" falls back to the first real type through SelectedDocType(true). The list
    /// reloads only when the editor is not cancelled.
    /// </summary>
    private void b_Add_Click(object sender, EventArgs e)
    {
      PrimaryKey type = this.SelectedDocType(true);
      EditDocument ed = new EditDocument(this.mConnMgr, null, type, this.mOwner, this.mOwnerKey, this.mSetDefReceiveable, null, true);
      if (this.mOwnerKey2 != null)
        ed.SetSecondaryOwner(this.mOwner2, this.mOwnerKey2);
      
      if (ed.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
        return;
      this.LoadData();
    }
    
    private void b_Edit_Click(object sender, EventArgs e)
    {
      this.DoEditDocument(false);
    }
    
    /// <summary>
    /// The confirmation in picker mode defaults to No. For release forms the editor is built from
    /// the release form with both owners; otherwise the generic editor gets the combo's current
    /// type, and inAutoLoad also loads the document content.
    /// </summary>
    private void DoEditDocument(bool inAutoLoad)
    {
      if (this.b_Select.Visible)
      {
        if (MessageBox.Show(this, DocumentLocalization.s_EditDoc, DocumentLocalization.s_EditDocTitle,
            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
          return;
      }
      
      if (this.lv_Docs.SelectedItems.Count == 0)
        return;
        
      PKListItem<(PrimaryKey.EOwner, PrimaryKey)> li = (PKListItem<(PrimaryKey.EOwner, PrimaryKey)>)this.lv_Docs.SelectedItems[0];
      EditDocument ed;

      ReleaseFormPDF newRelForm = ReleaseFormPDF.DocumentAsReleaseForm(this.mConnMgr, li.Key);
      if (newRelForm != null)
      {
        ed = new EditDocument(mConnMgr, newRelForm, this.mOwner, this.mOwnerKey, this.mOwner2, this.mOwnerKey2, false);
        // Moves the release form editor on to the next receivable when ReleaseForm.NextReceivable
        // returns one.
        PrimaryKey nextRcv = ReleaseForm.NextReceivable(ed.Receivable);
        if (nextRcv != null)
          ed.SetReceivable(nextRcv, false);
      }
      else
      {
        PrimaryKey type = this.SelectedDocType(true);
        ed = new EditDocument(this.mConnMgr, li.Key, type, this.mOwner, this.mOwnerKey, this.mSetDefReceiveable, null, true);
        if (inAutoLoad)
          ed.LoadDocument(li.Key);
        
      }      
      if (ed.ShowDialog(this) == DialogResult.Cancel)
        return;
      this.LoadData();
    }

    /// <summary>
    /// Deletes the first selected document after a confirmation that names its file and defaults to
    /// No. It then saves an eRemoved event with the key and reloads the list.
    /// </summary>
    private void b_Remove_Click(object sender, EventArgs e)
    {
      if (this.lv_Docs.SelectedItems.Count == 0)
        return;
        
      PKListItem li = (PKListItem)this.lv_Docs.SelectedItems[0];
      if (MessageBox.Show(this, DocumentLocalization.s_RemoveConf + " " + li.SubItems[0].Text + "?  " + DocumentLocalization.s_NoUndo,
          DocumentLocalization.s_RemoveConfTitle,
          MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
        return;
        
      string q = "DELETE FROM documents WHERE " + PrimaryKey.WhereClause;
      NonQuery query = new NonQuery(this.mConnMgr, q);
      li.Key.AddWhereParms(query);
      query.Run();
      query.Close();
      
      HQ.ActionSys.Event dEvent = new HQ.ActionSys.Event(ActionSys.ActionSys.EDocumentEvents.eRemoved, li.Key);
      dEvent.Save(this.mConnMgr);
      
      this.LoadData();
    }
    
    /// <summary>
    /// Prefills the dialog with the stored file name and writes the FileData bytes to the chosen
    /// file. It returns without a message when the row is missing, duplicated or has no data, and
    /// the empty catch swallows any exception.
    /// </summary>
    private void b_Save_Click(object sender, EventArgs e)
    {
      if (this.lv_Docs.SelectedItems.Count == 0)
        return;
        
      PKListItem li = (PKListItem)this.lv_Docs.SelectedItems[0];
      this.saveFileDialog1.FileName = li.SubItems[0].Text;
      if (this.saveFileDialog1.ShowDialog(this) == DialogResult.Cancel)
        return;
        
      try
      {
        string q = "SELECT FileData FROM documents WHERE " + PrimaryKey.WhereClause;
        Query query = new Query(this.mConnMgr, q, "documents", false);
        li.Key.AddWhereParms(query);
        DataTable result = query.Run();
        query.Close();
      
        if (result.Rows.Count != 1)
          return;
          
        DataRow row = result.Rows[0];
        if (row.IsNull("FileData"))
          return;
          
        byte[] data = (byte[])row["FileData"];
        System.IO.Stream S = this.saveFileDialog1.OpenFile();
        S.Write(data, 0, data.Length);
        S.Seek(0, System.IO.SeekOrigin.Begin);
        S.Close();
      }
      catch {}
    }
    
    /// <summary>
    /// inAutoLoad sends the first selected document to the editor with its content loaded;
    /// otherwise the document is viewed through ViewDocument.
    /// </summary>
    protected void DoOpen(bool inAutoLoad = false)
    {
      if (this.lv_Docs.SelectedItems.Count == 0)
        return;
        
      PKListItem li = (PKListItem)this.lv_Docs.SelectedItems[0];
      if (inAutoLoad)
      {
        DoEditDocument(true);
        return;
      }
      Documents.ViewDocument(this.mConnMgr, li.Key);
    }
    
    private void lv_Docs_DoubleClick(object sender, EventArgs e)
    {
      // The "alternate double-click" box chooses between editing and viewing.
      this.DoOpen(c_UseAltDoubleClick.Checked);
    }
        
    private void b_Open_Click(object sender, EventArgs e)
    {
      this.DoOpen();
    }

    private void c_ShowAll_CheckedChanged(object sender, EventArgs e)
    {
      this.LoadData();
    }
    
    private void lv_Docs_ItemDrag(object sender, ItemDragEventArgs e)
    {
      if (this.lv_Docs.SelectedItems.Count == 0)
        return;
      PKListItem li = (PKListItem)this.lv_Docs.SelectedItems[0];
      // The drag data is the list item object itself, with its key and columns.
      this.lv_Docs.DoDragDrop(li, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll);
    }

    /// <summary>
    /// Non-empty text starts the timer so DoSearch runs on its next tick, about 500 ms later. The
    /// type combo is disabled because the search ignores it; clearing the text stops the timer,
    /// re-enables the combo and reloads the list normally.
    /// </summary>
    private void t_Search_TextChanged(object sender, EventArgs e)
    {
      if (t_Search.Text.Length > 0)
      {
        mSearchTimer.Start();
        cb_DocTypes.Enabled = false;
      }
      else
      {
        mSearchTimer.Stop();
        cb_DocTypes.Enabled = true;
        LoadData();
      }
    }

    /// <summary>
    /// When the box held text, setting it to "" also raises TextChanged, which reloads as well.
    /// </summary>
    private void b_ClearSearch_Click(object sender, EventArgs e)
    {
      mSearchTimer.Stop();
      t_Search.Text = "";
      cb_DocTypes.Enabled = true;
      LoadData();
    }

    /// <summary>
    /// Writes the stored bytes to the temp folder under the stored file name, so "a.pdf" becomes
    /// the temp path plus "a.pdf". It clears the read-only flag on an existing copy so it can be
    /// overwritten, marks the new copy read-only and opens it through the shell. Missing rows, NULL
    /// data and exceptions all end silently.
    /// </summary>
    public static void ViewDocument(ConnMgr inConnMgr, PrimaryKey inDocKey)
    {
      try
      {
        string q = "SELECT FileName,FileData FROM documents WHERE " + PrimaryKey.WhereClause;
        Query query = new Query(inConnMgr, q, "documents", false);
        inDocKey.AddWhereParms(query);
        DataTable result = query.Run();
        query.Close();
        
        if (result.Rows.Count != 1)
          return;
          
        DataRow row = result.Rows[0];
        if (row.IsNull("FileData"))
          return;
          
        byte[] data = (byte[])row["FileData"];
        string path = System.IO.Path.GetTempPath() + (row["FileName"] as string);
        System.IO.FileInfo fi = new System.IO.FileInfo(path);
        if (fi.Exists)
          fi.Attributes = System.IO.FileAttributes.Normal;

        System.IO.FileStream S = new System.IO.FileStream(path, FileMode.Create);
        S.Write(data, 0, data.Length);
        S.Seek(0, System.IO.SeekOrigin.Begin);
        S.Close();
        
        fi.Attributes = System.IO.FileAttributes.ReadOnly;
        // open path in default editor
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fi.FullName)
        {
          UseShellExecute = true
        });
      }
      catch {}
    }
    
    /// <summary>
    /// Does nothing when the file is missing. Otherwise it reads the whole file into memory and
    /// inserts it as a new document, with the file's UTC last-write time as FileDate and the
    /// secondary owner defaulting to eUnknown with a null key.
    /// </summary>
    public static void SaveDocument(ConnMgr inConnMgr, string inPath, string inDescr,
      PrimaryKey inDocType, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey,
      PrimaryKey.EOwner inOwner2 = PrimaryKey.EOwner.eUnknown, PrimaryKey inOwner2Key = null)
    {
      System.IO.FileInfo fi = new System.IO.FileInfo(inPath);
      if (fi.Exists == false)
        return;
        
      System.IO.FileStream S = fi.OpenRead();
      byte[] data = new byte[fi.Length];
      S.Read(data, 0, (int)fi.Length);
      
      string q = "INSERT INTO documents SET FileName=@FileName, Descr=@Descr, FileDate=@FileDate, FileData=@FileData,FK_DocTypes=@FK_DocTypes, Owner=@Owner, OwnerKey=@OwnerKey, Owner2=@Owner2, Owner2Key=@Owner2Key";
      NonQuery query = new NonQuery(inConnMgr, q);
      query.AddInputParameter("@FileName", fi.Name);
      query.AddInputParameter("@Descr", inDescr);
      query.AddInputParameter("@FileDate", fi.LastWriteTimeUtc);
      query.AddInputParameter("@FileData", data);
      query.AddInputParameter("@FK_DocTypes", inDocType);
      query.AddInputParameter("@Owner", (int)inOwner);
      query.AddInputParameter("@OwnerKey", inOwnerKey);
      query.AddInputParameter("@Owner2", (int)inOwner2);
      query.AddInputParameter("@Owner2Key", inOwner2Key);
      query.Run();
      query.Close();
    }

    /// <summary>
    /// With no delegate the form closes with OK. A delegate returning false keeps it open; the
    /// delegate receives null when nothing is selected.
    /// </summary>
    private void b_Select_Click(object sender, EventArgs e)
    {
      PKListItem item = this.SelectedDocument;
      bool allow = true;
      if (this.mDocSelDelegate != null)
        allow = this.mDocSelDelegate(item);
      
      if (allow) 
      {
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
    }

    private void b_Close_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }

    private void c_UseAltDoubleClick_CheckedChanged(object sender, EventArgs e)
    {
      // Saves the preference on every toggle, including when a constructor sets Checked to a
      // different value.
      this.mConnMgr.SaveLocalSetting(kUserWantsAltClick, this.c_UseAltDoubleClick.Checked.ToString());
    }

    /// <summary>
    /// Links the selected document to this form's secondary owner. If it already has that pair, the
    /// user is told and nothing changes; otherwise, after confirmation, the row is updated and the
    /// item is recolored and its Data replaced, so a repeat click shows the prior-association
    /// message.
    /// </summary>
    private void mi_UpdateAssociation_Click(object sender, EventArgs e)
    {
      PKListItem<(PrimaryKey.EOwner, PrimaryKey)> item = this.SelectedDocument;
      if (item == null)
        return;
      if (item.Data.Item1 == this.mOwner2 && item.Data.Item2 == this.mOwnerKey2)
      {
        MessageBox.Show(this, DocumentLocalization.s_PriorAssoc, 
          DocumentLocalization.s_Association, MessageBoxButtons.OK, 
          MessageBoxIcon.Information);
        return;
      }

      if (MessageBox.Show(this, DocumentLocalization.s_AssocConf, DocumentLocalization.s_AssocConfTitle,
              MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
        return;

      string q = "UPDATE documents SET Owner2=@Owner2, Owner2Key=@Owner2Key WHERE " + PrimaryKey.WhereClause;
      NonQuery query = new NonQuery(this.mConnMgr, q);
      item.Key.AddWhereParms(query);
      query.AddInputParameter("@Owner2", this.mOwner2);
      query.AddInputParameter("@Owner2Key", this.mOwnerKey2);
      query.Run();
      query.Close();
      item.ForeColor = Color.Blue;
      item.Data = (this.mOwner2, this.mOwnerKey2);
    }
	}
}
