/*
 * Shows a topmost tool window for browsing external name lists, grouped into categories, against
 * the badge currently selected elsewhere. LoadCategories runs once at construction. It fills the
 * combo with a synthetic "Everyone" entry followed by the database categories. Choosing a category
 * loads its rows once into Category.Items, and FilterItems then copies the rows that match the
 * search text into the list view. SelectedBadgeChanged narrows the combo to the categories mapped
 * to the badge's type and colours the rows whose names resemble the badge holder's. The import
 * commands insert file rows into badge_external and then force a reload of the selected category.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using HQ.DevSupport;

namespace HQ.Badging
{
  public class ExternalData : Form
  {
    IContainer            components;
    ComboBox              cb_Category;
    ListView              lv_Data;
    ColumnHeader          ch_Name;
    ColumnHeader          ch_Company;
    ColumnHeader          ch_Info;
    ContextMenuStrip      contextMenuStrip1;
    ToolStripMenuItem     removeItemToolStripMenuItem;
    ToolStripMenuItem     addItemToolStripMenuItem;
    ToolStripSeparator    toolStripMenuItem1;
    ToolStripMenuItem     importFileToolStripMenuItem;
    ToolStripMenuItem     clearAllDataToolStripMenuItem;
    ToolStripSeparator    toolStripMenuItem2;
    ToolStripMenuItem     addCategoryToolStripMenuItem;
    ToolStripMenuItem     deleteCategoryToolStripMenuItem;
    TextBox               t_Search;
    OpenFileDialog        openFileDialog1;
    ToolStripMenuItem     editCategoryToolStripMenuItem;
    CheckBox              c_Follow;

    /// <summary>
    /// Last badge given to SelectedBadgeChanged. While it is set, changing the category re-runs the
    /// highlighting.
    /// </summary>
    ConnMgr mConnMgr;
    /// <summary>
    /// Badge type the combo was last filtered for. SelectCategories returns early when the type has
    /// not changed, so the current selection and list stay as they are.
    /// </summary>
    PrimaryKey            mBadgeKey;
    PrimaryKey            mBadgeTypeKey;
    /// <summary>
    /// Holds every category, with mEveryone first. The combo may show only a subset of it.
    /// </summary>
    List<Category>        mCats;
    BadgingWindow         mBadgingWindow;
    /// <summary>
    /// Built in memory rather than read from the database. LoadEveryone rebuilds its item list from
    /// copies of every other category's items each time it is loaded.
    /// </summary>
    Category              mEveryone;
    /// <summary>
    /// True while LoadCategories refills the combo, so the selection changes it causes do not
    /// trigger item loading.
    /// </summary>
    bool                  mLoadingCats;

    #region Private Classes
    /// <summary>
    /// A combo entry that also caches its list rows. Items is null until the rows are first
    /// fetched, except for the name-only constructor, which starts with an empty list.
    /// </summary>
    private class Category : PKListItem
    {
      public List<PrimaryKey> BadgeTypes { get; set; }
      public string           CatName    { get; set; }
      public List<ExternalItem> Items    { get; set; }

      public Category(string inName) : base(inName)
      {
        CatName = inName;
        BadgeTypes = new List<PrimaryKey>();
        Items = new List<ExternalItem>();
      }

      /// <summary>
      /// Keeps FK_BadgeType from each mapping row whose FK_BadgeExtCat equals this category's key.
      /// Items is left null, so LoadItems queries the rows on first use.
      /// </summary>
      public Category(DataRow inRow, DataTable dt) : base(inRow)
      {
        CatName = inRow["Name"] as string;
        BadgeTypes = new List<PrimaryKey>();
        foreach (DataRow row in dt.Rows)
          if (Key == (long)row["FK_BadgeExtCat"])
          {
            PrimaryKey key = new PrimaryKey(row, "FK_BadgeType", PrimaryKey.EOwner.eUnknown);
            BadgeTypes.Add(key);
          }
        UpdateItems();
      }

      public override void UpdateItems()
      {
        string[] items = { CatName };
        SetItems(items);
      }

      /// <summary>
      /// An empty or null type list means the category applies to any badge type. For example, a
      /// category with no mapping rows passes for every badge.
      /// </summary>
      public bool Test(PrimaryKey inBadgeTypeKey)
      {
        if (BadgeTypes == null || BadgeTypes.Count == 0)
          return true;
        foreach (PrimaryKey key in BadgeTypes)
          if (inBadgeTypeKey == key)
            return true;
        return false;
      }
    }

    /// <summary>
    /// One badge_external row, shown in the list view through the three columns set in UpdateItems.
    /// </summary>
    private class ExternalItem : PKListItem
    {
      public string FirstName { get; private set; }
      public string LastName { get; private set; }
      public string Company { get; private set; }
      public string Info { get; set; }
      public string RefCode { get; set; }

      public Category Category { get; set; }

      public ExternalItem(DataRow row, Category inCategory) : base(row)
      {
        FirstName = row["FirstName"] as string;
        LastName = row["LastName"] as string;
        Company = row["Company"] as string;
        Info = row["Info"] as string;
        RefCode = row["RefCode"] as string;
        Category = inCategory;
        UpdateItems();
      }

      /// <summary>
      /// Copy used by the Everyone list. It appends the source category in brackets: Info "VIP"
      /// from category "Staff" becomes "VIP  [Staff]". Because FilterItems searches Info, typing a
      /// category name filters the Everyone list by category.
      /// </summary>
      public ExternalItem(ExternalItem item, Category inCategory) : base(item)
      {
        FirstName = item.FirstName;
        LastName = item.LastName;
        Company = item.Company;
        Info = item.Info;
        RefCode = item.RefCode;
        Category = inCategory;
        if (Category != null)
          Info = string.Format("{0}  [{1}]", Info, Category.CatName);
        UpdateItems();
      }

      public override void UpdateItems()
      {
        // Column order must match ch_Name, ch_Company and ch_Info: "Last, First", then company,
        // then info.
        string[] items = { string.Format("{0}, {1}", LastName, FirstName),
                           Company,
                           Info
                         };
        SetItems(items);
      }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// LoadCategories selects Everyone while mLoadingCats is set, so the list starts empty until a
    /// category is chosen or a badge change selects one.
    /// </summary>
    public ExternalData(ConnMgr inConnMgr, BadgingWindow inBadgingWindow)
    {
      InitializeComponent();
      mConnMgr = inConnMgr;
      mBadgingWindow = inBadgingWindow;
      new StringSorter(lv_Data, 0, true);
      // Search text changes reach FilterItems through SearchHandler.
      new SearchManager(t_Search, 1).DoSearch += SearchHandler;
      mCats = new List<Category>();
      LoadCategories();
    }
    #endregion

    #region Properties
    /// <summary>
    /// The cast of a null selection yields null, which callers check for.
    /// </summary>
    Category SelectedCategory { get { return (Category)cb_Category.SelectedItem; } }
    #endregion

    #region Event Handlers
    void SearchHandler(object field, string inText)
    {
      FilterItems(inText);
    }
    #endregion

    #region Methods
    /// <summary>
    /// Rebuilds the visible rows from the selected category's cached items without touching the
    /// database. An empty search shows every item. Otherwise the search is a case-insensitive
    /// substring test on last name, first name, company and info.
    /// </summary>
    void FilterItems(string inText)
    {
      lv_Data.Items.Clear();
      Category cat = SelectedCategory;
      if (cat == null || cat.Items == null)
        return;
      if (inText == null || inText.Length == 0)
      {
        lv_Data.Items.AddRange(cat.Items.ToArray());
        return;
      }
      // Both sides are upper-cased, so "smi" matches LastName "Smith" through "SMI".
      string search = inText.ToUpper();
      lv_Data.BeginUpdate();
      foreach (ExternalItem item in cat.Items)
      {
        bool show = false;
        // Each test runs only while no earlier field has matched. The first hit decides the row.
        if (!show && item.LastName.ToUpper().Contains(search))
          show = true;
        if (!show && item.FirstName.ToUpper().Contains(search))
          show = true;
        if (!show && item.Company.ToUpper().Contains(search))
          show = true;
        if (!show && item.Info.ToUpper().Contains(search))
          show = true;
        if (show)
          lv_Data.Items.Add(item);
      }
      lv_Data.EndUpdate();
    }

    /// <summary>
    /// Rebuilds mCats and the combo from scratch. Categories not marked deprecated are read in name
    /// order, and the badge-type mappings for all of them are then fetched in a second query.
    /// </summary>
    void LoadCategories()
    {
      #region Queries

      // Load badge_extcat
      string queryCats = "SELECT * " +
                         "FROM   badge_extcat " +
                         "WHERE  Deprecated=@Deprecated " +
                         "ORDER BY Name";

      // Load badge_extcatmap
      string queryCatMap = "SELECT FK_BadgeExtCat, FK_BadgeType " +
                           "FROM   badge_extcatmap " +
                           "WHERE  FK_BadgeExtCat IN ";

      #endregion

      // Set before the combo is touched, because Clear, Add and SelectedIndex all raise the change
      // handler.
      mLoadingCats = true;
      mCats.Clear();
      cb_Category.Items.Clear();
      mEveryone = new Category("Everyone");
      mCats.Add(mEveryone);
      cb_Category.Items.Add(mEveryone);
      cb_Category.SelectedIndex = 0;

      Query catQ = new Query(mConnMgr, queryCats, "badge_extcat", false);
      catQ.AddInputParameter("@Deprecated", false);
      DataTable catDT = catQ.Run();
      // With no categories, only Everyone remains, and the mapping query is not built.
      if (catDT.Rows.Count == 0)
      {
        catQ.Close();
        mLoadingCats = false;
        return;
      }
      // Completes the IN clause from the PK_Index column of the loaded categories, so one query
      // returns the mappings for all of them.
      queryCatMap += PrimaryKey.BuildList("PK_Index", catDT);
      queryCatMap += " ORDER BY FK_BadgeExtCat";

      // Reuses the same Query object for the mapping query, and closes it once both queries are
      // done.
      catQ.Reset(queryCatMap);
      DataTable catMapDT = catQ.Run();
      catQ.Close();

      foreach (DataRow catRow in catDT.Rows)
      {
        Category cat = new Category(catRow, catMapDT);
        cat.CatName = catRow["Name"] as string;
        mCats.Add(cat);
        cb_Category.Items.Add(cat);
      }
      mLoadingCats = false;
    }

    /// <summary>
    /// Entry point for badge changes. A null key is ignored, so the previous badge stays in effect.
    /// Categories are chosen first so that the list holds the right rows before SelectMatches
    /// colours them.
    /// </summary>
    public void SelectedBadgeChanged(PrimaryKey inBadgeKey)
    {
      if (inBadgeKey == null)
        return;
      mBadgeKey = inBadgeKey;
      SelectCategories();
      SelectMatches();
    }

    /// <summary>
    /// Scores each row shown in the list against the badge holder's name, read from employees
    /// through the badge. Last and first name match scores 4 (green). Last name plus middle name
    /// scores 3 (blue). Last name alone scores 2 (yellow). First or middle name alone scores 1
    /// (gray). The item's first name stands in for its middle name.
    /// </summary>
    void SelectMatches()
    {
      #region Query
      string badgeQueryStr = "SELECT FirstName, " +
                             "       LastName, " +
                             "       MiddleName " +
                             "FROM   badges " +
                             "LEFT JOIN employees ON badges.FK_Employees=employees.PK_Index " +
                             "WHERE  badges.PK_Index=@BadgeKey";
      #endregion

      if (mBadgeKey == null)
      {
        foreach (ExternalItem item in lv_Data.Items)
          item.BackColor = Color.White;
        return;
      }

      Query badgeQ = new Query(mConnMgr, badgeQueryStr, "badges", false);
      badgeQ.AddInputParameter("@BadgeKey", mBadgeKey);
      DataTable badgeDT = badgeQ.Run();
      badgeQ.Close();
      if (badgeDT.Rows.Count == 0)
        return;

      DataRow badgeRow = badgeDT.Rows[0];
      string badgeLast = (badgeRow["LastName"] as string).ToUpper().Trim();
      string badgeFirst = (badgeRow["FirstName"] as string).ToUpper().Trim();
      // A database-null middle name becomes "". It then matches only rows whose first name is
      // empty.
      string badgeMid = badgeRow.IsNull("MiddleName") ? "" : (badgeRow["MiddleName"] as string).ToUpper().Trim();
      int bestMatchCount = 0;
      int bestIndex = -1;
      int lastVisibleItem = -1;
      foreach (ExternalItem item in lv_Data.Items)
      {
        #region Items Last Name
        string[] tokens = null;
        // A hyphenated badge surname is also tried as its separate parts. For example,
        // "SMITH-JONES" matches an item surnamed "Jones".
        if (badgeLast.Contains('-'))
          tokens = badgeLast.Split('-');
        string itemLast = item.LastName.ToUpper();
        string itemFirst = item.FirstName.ToUpper();
        string itemMid = itemFirst;

        bool lastMatch = (itemLast.CompareTo(badgeLast) == 0);
        if (!lastMatch && tokens != null)
          foreach (string sub in tokens)
          {
            lastMatch = (itemLast.CompareTo(sub) == 0);
            if (lastMatch)
              break;
          }

        // Spaces in an item surname become hyphens before retrying. For example, "DE LA CRUZ"
        // becomes "DE-LA-CRUZ" and is compared with the badge surname and its parts again.
        if (!lastMatch && itemLast.Contains(' '))
        {
          itemLast = itemLast.Replace(' ', '-');
          lastMatch = (itemLast.CompareTo(badgeLast) == 0);
          if (!lastMatch && tokens != null)
            foreach (string sub in tokens)
            {
              lastMatch = (itemLast.CompareTo(sub) == 0);
              if (lastMatch)
                break;
            }
        }
        #endregion

        // Example: badge holder Mary Ann Smith-Jones against item Jones, Ann. The surname matches
        // through a part, ANN differs from MARY, and ANN equals the middle name, so the row turns
        // blue and scores 3.
        bool firstMatch = (itemFirst.CompareTo(badgeFirst) == 0);
        bool midMatch = (itemMid.CompareTo(badgeMid) == 0);
        if (lastMatch && firstMatch)
        {
          item.BackColor = Color.LightGreen;
          // The strict comparison keeps the first row to reach the highest score. A later row with
          // an equal score does not replace it.
          if (bestIndex == -1 || bestMatchCount < 4)
          {
            bestIndex = item.Index;
            bestMatchCount = 4;
          }
        }
        else if (lastMatch && midMatch)
        {
          item.BackColor = Color.LightBlue;
          if (bestIndex == -1 || bestMatchCount < 3)
          {
            bestIndex = item.Index;
            bestMatchCount = 3;
          }
        }
        else if (lastMatch)
        {
          item.BackColor = Color.LightYellow;
          if (bestIndex == -1 || bestMatchCount < 2)
          {
            bestIndex = item.Index;
            bestMatchCount = 2;
          }
        }
        else if (firstMatch)
        {
          item.BackColor = Color.LightGray;
          if (bestIndex == -1 || bestMatchCount < 1)
          {
            bestIndex = item.Index;
            bestMatchCount = 1;
          }
        }
        else if (midMatch)
        {
          item.BackColor = Color.LightGray;
          if (bestIndex == -1 || bestMatchCount < 1)
          {
            bestIndex = item.Index;
            bestMatchCount = 1;
          }
        }
        else
          item.BackColor = Color.White;
        lastVisibleItem = item.Index;
      }

      // Scrolling to the last row and then to the best match leaves the best match in view. With
      // no match, the view rests on the last row.
      if (lastVisibleItem >= 0)
        lv_Data.EnsureVisible(lastVisibleItem);
      if (bestIndex >= 0)
        lv_Data.EnsureVisible(bestIndex);
    }

    /// <summary>
    /// Restores every category when following is off or there is no badge. The rebuild is skipped
    /// when the combo already holds as many entries as mCats. After a rebuild, the first entry,
    /// Everyone, is selected.
    /// </summary>
    void SelectAllCategories()
    {
      if (cb_Category.Items.Count == mCats.Count)
        return;
      cb_Category.Items.Clear();
      bool Match = false;
      Category old = (Category)cb_Category.SelectedItem;
      foreach (Category cat in mCats)
      {
        cb_Category.Items.Add(cat);
      }
      if (cb_Category.Items.Count > 0)
      {
        if (Match && old != null)
          cb_Category.SelectedItem = old;
        else
          cb_Category.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// With following on, asks for the badge's FK_BadgeTypes and keeps only the categories whose
    /// Test passes for that type. The previous choice is re-selected when it survives the filter.
    /// Changing the selection raises the combo handler, which loads the rows and runs the
    /// highlighting.
    /// </summary>
    void SelectCategories()
    {
      if (mBadgeKey == null || !c_Follow.Checked)
      {
        SelectAllCategories();
        return;
      }
      // See if anyone in the category has this badge type
      bool Match = false;
      Category old = (Category)cb_Category.SelectedItem;
      PrimaryKey thisBadgeType = Query.QuickQuery(mConnMgr, mBadgeKey, "badges", "FK_BadgeTypes", (PrimaryKey)null);
      // This check must come before the clears below. Otherwise an unchanged badge type would
      // empty the list for no reason.
      if (mBadgeTypeKey != null && mBadgeTypeKey == thisBadgeType)
        return;
      lv_Data.Items.Clear();
      cb_Category.Items.Clear();
      mBadgeTypeKey = thisBadgeType;
      // A badge with no type leaves both the combo and the list empty.
      if (thisBadgeType == null)
        return;
      foreach (Category cat in mCats)
      {
        if (cat.Test(thisBadgeType))
        {
          cb_Category.Items.Add(cat);
          if (cat == old)
            Match = true;
        }
      }
      if (cb_Category.Items.Count > 0)
      {
        if (Match && old != null)
          cb_Category.SelectedItem = old;
        else
        {
          // Prefers the first real category over Everyone. Entries [Everyone, Staff] select Staff,
          // while [Everyone] alone selects Everyone.
          int count = 0;
          if (cb_Category.Items[count] == mEveryone)
            if (cb_Category.Items.Count > 1)
              count = 1;
          cb_Category.SelectedIndex = count;
        }
      }
    }

    /// <summary>
    /// Loads the chosen category's rows, fetching them only if they are not cached, and then
    /// reapplies the highlighting for the current badge.
    /// </summary>
    private void cb_Category_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (mLoadingCats)
        return;
      LoadItems(false);
      if (mBadgeKey != null)
        SelectMatches();
    }

    private void c_Follow_CheckedChanged(object sender, EventArgs e)
    {
      SelectCategories();
    }

    /// <summary>
    /// Fetches any category that has not been loaded yet and copies each of its items, tagged with
    /// its category. It also merges the categories' badge types into Everyone's list, so afterwards
    /// Everyone passes Test only for types that some category maps. Duplicate keys may appear in
    /// that list.
    /// </summary>
    void LoadEveryone()
    {
      mEveryone.Items.Clear();
      mEveryone.BadgeTypes.Clear();
      foreach (Category cat in mCats)
      {
        if (cat == mEveryone)
          continue;
        if (cat.Items == null)
          LoadItems(cat, true);
        if (cat.Items != null)
        {
          mEveryone.BadgeTypes.AddRange(cat.BadgeTypes);
          foreach (ExternalItem item in cat.Items)
          {
            ExternalItem newItem = new ExternalItem(item, cat);

            mEveryone.Items.Add(newItem);
          }
        }
      }
      // The nested LoadItems calls redraw the list for their own categories. This final filter
      // therefore leaves the Everyone rows on screen.
      FilterItems(t_Search.Text);
    }

    void LoadItems(bool inForceLoad)
    {
      Category cat = SelectedCategory;
      if (cat == null)
        return;
      LoadItems(cat, inForceLoad);
    }

    /// <summary>
    /// Everyone is rebuilt on every call. A real category is queried only when its cache is null or
    /// a reload is forced, and either way the result is then filtered by the current search text.
    /// </summary>
    void LoadItems(Category cat, bool inForceLoad)
    {
      if (cat == mEveryone)
      {
        LoadEveryone();
        return;
      }
      if (inForceLoad)
        cat.Items = null;
      if (cat.Items == null)
      {
        cat.Items = new List<ExternalItem>();
        lv_Data.Items.Clear();
        // Returning here leaves an empty list that is not null. The category is then not queried
        // again until a forced reload.
        if (cb_Category.SelectedItem == null)
          return;
        PrimaryKey key = cat.Key;
        if (key == null)
          return;
        #region Load From DB
        // Load from the database
        string queryStr = "SELECT * " +
                          "FROM   badge_external " +
                          "WHERE  FK_BadgeExtCat=@FK_BadgeExtCat " +
                          "AND    Active=@Active " +
                          "ORDER BY LastName, FirstName, Company, Info";

        #endregion
        Query badgeQ = new Query(mConnMgr, queryStr, "badge_external", false);
        badgeQ.AddInputParameter("@FK_BadgeExtCat", key);
        badgeQ.AddInputParameter("@Active", true);
        DataTable badgeDT = badgeQ.Run();
        badgeQ.Close();

        foreach (DataRow badgeRow in badgeDT.Rows)
        {
          ExternalItem item = new ExternalItem(badgeRow, cat);
          cat.Items.Add(item);
        }
      }
      FilterItems(t_Search.Text);
    }

    private void removeItemToolStripMenuItem_Click(object sender, EventArgs e)
    {
      MessageBox.Show(this, "This feature is not yet implemented.  Let Sam know that you need it.",
                      "Not yet implemented");
    }

    private void addItemToolStripMenuItem_Click(object sender, EventArgs e)
    {
      MessageBox.Show(this, "This feature is not yet implemented.  Let Sam know that you need it.",
                      "Not yet implemented");
    }

    private void clearAllDataToolStripMenuItem_Click(object sender, EventArgs e)
    {
      MessageBox.Show(this, "This feature is not yet implemented.  Let Sam know that you need it.",
                      "Not yet implemented");
    }

    private void addCategoryToolStripMenuItem_Click(object sender, EventArgs e)
    {
      MessageBox.Show(this, "This feature is not yet implemented.  Let Sam know that you need it.",
                      "Not yet implemented");
    }

    private void editCategoryToolStripMenuItem_Click(object sender, EventArgs e)
    {
      MessageBox.Show(this, "This feature is not yet implemented.  Let Sam know that you need it.",
                      "Not yet implemented");
    }

    private void deleteCategoryToolStripMenuItem_Click(object sender, EventArgs e)
    {
      MessageBox.Show(this, "This feature is not yet implemented.  Let Sam know that you need it.",
                      "Not yet implemented");
    }

    private void ExternalData_FormClosed(object sender, FormClosedEventArgs e)
    {
      mBadgingWindow.CloseExternalData(this);
    }

    private void ExternalData_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Cancelling the close and hiding keeps the form and its cached rows alive for reuse.
      e.Cancel = true;
      Hide();
    }

    /// <summary>
    /// Needs a selected category that has a key. Cancelling either the format dialog or the file
    /// dialog stops before any file is read. After the import, the selected category is reloaded so
    /// the new rows appear.
    /// </summary>
    private void importFileToolStripMenuItem_Click(object sender, EventArgs e)
    {
      if (cb_Category.SelectedItem == null)
        return;

      PrimaryKey key = ((Category)cb_Category.SelectedItem).Key;
      if (key == null)
        return;

      PKListDialog dialog = new PKListDialog("Import Type", "Select file type to import:", false);
      dialog.AddColumn("File Type");
      dialog.AddRow(new PKListItem(new PrimaryKey(0, PrimaryKey.EOwner.eUnknown),
                    "General Import (CSV file, with headers)"));
      dialog.AddRow(new PKListItem(new PrimaryKey(1, PrimaryKey.EOwner.eUnknown),
                    "General Import (CSV file, without headers)"));
      dialog.AddRow(new PKListItem(new PrimaryKey(2, PrimaryKey.EOwner.eUnknown),
                    "DFW TRIP File"));
      DialogResult result = dialog.ShowDialog(this);
      if (result == DialogResult.Cancel)
        return;

      openFileDialog1.FileName = "";
      result = openFileDialog1.ShowDialog(this);
      if (result == DialogResult.Cancel)
        return;

      PKListItem item = dialog.LVI;
      // The rows were added in the same order as the cases below, so 0 means CSV with headers, 1
      // means CSV without headers and 2 means the TRIP format.
      long type = item.Index;
      switch (type)
      {
        case 0:
          DoGeneralImport(openFileDialog1.FileName, key, true);
          break;
        case 1:
          DoGeneralImport(openFileDialog1.FileName, key, false);
          break;
        case 2:
          DoDFWTRIPImport(openFileDialog1.FileName, key);
          break;
      }

      LoadItems(true);
    }

    /// <summary>
    /// Reads comma-separated lines. The fields used are 0 label, 1 reference code, 2 last name, 3
    /// first name and 5 company. Field 4 is not read, but a row needs at least six fields.
    /// </summary>
    void DoDFWTRIPImport(string inFilename, PrimaryKey inBadgeExtCat)
    {
      StreamReader reader = new StreamReader(inFilename);
      string TestQueryStr = "SELECT PK_Index " +
                            "FROM   badge_external " +
                            "WHERE  RefCode=@RefCode " +
                            "AND    FK_BadgeExtCat=@FK_BadgeExtCat";
      Query quickq = new Query(mConnMgr, TestQueryStr, "badge_external", false);
      string nonQueryStr = "INSERT badge_external " +
                           "SET    FirstName=@FirstName, " +
                           "       LastName=@Lastname, " +
                           "       Company=@Company, " +
                           "       Info=@Info, " +
                           "       RefCode=@RefCode, " +
                           "       FK_BadgeExtCat=@FK_BadgeExtCat, " +
                           "       Active=@Active";
      NonQuery writer = new NonQuery(mConnMgr);

      char[] token = { ',' };
      string badgeType = "";
      while (!reader.EndOfStream)
      {
        string line = reader.ReadLine();
        if (line.Length == 0)
          continue;
        // Commas inside a leading quoted field become spaces before splitting. For example, "IN,
        // A",B becomes IN  A,B. All remaining quotes are then removed.
        if (line.StartsWith("\""))
        {
          StringBuilder sb = new StringBuilder();
          int i = 1;
          while (true)
          {
            char c = line[i++];
            if (c == '"')
            {
              sb.Append(line.Substring(i));
              break;
            }
            sb.Append((c == ',') ? ' ' : c);
          }
          line = sb.ToString();
        }
        line = line.Replace("\"", "");
        string[] data = line.Split(token);
        if (data.Length < 6)
          continue;

        string inOut = data[0];
        if (inOut.CompareTo("Spanish") == 0)
          inOut = "";
        // An empty label, including one that was "Spanish", inherits the last non-empty label. So
        // a labelled row covers the rows after it, and rows before any label are skipped.
        if (inOut.Length == 0)
          inOut = badgeType; // Header row for subsequent rows
        else
          badgeType = inOut;
        if (inOut.Length == 0)
          continue; // Can't match any list

        string confCode = data[1].Trim();
        // Trim never returns null, so rows without a code are skipped here. The general import
        // keeps them instead.
        if (confCode != null && confCode.Length == 0)
          continue;
        string lastName = data[2].Trim();
        lastName = NameFilter.Format(lastName, false);
        if (lastName.Length == 0)
          continue;
        string firstName = data[3].Trim();
        firstName = NameFilter.Format(firstName, false);
        string agency = data[5].Trim();

        // An overlong surname is dropped when there is no first name, and cut to 30 characters
        // otherwise.
        if (lastName.Length > 30 && firstName.Length == 0)
          continue;
        if (lastName.Length > 30)
          lastName = lastName.Substring(0, 30);

        // Test to see if this is a dup
        if (confCode != null)
        {
          quickq.Reset(TestQueryStr);
          quickq.AddInputParameter("@RefCode", confCode);
          quickq.AddInputParameter("@FK_BadgeExtCat", inBadgeExtCat);
          DataTable test = quickq.Run();

          // If anything is there, it is a dup, so skip
          if (test.Rows.Count > 0)
            continue;
        }

        writer.Reset(nonQueryStr);
        writer.AddInputParameter("@RefCode", confCode);
        writer.AddInputParameter("@FirstName", firstName);
        writer.AddInputParameter("@LastName", lastName);
        writer.AddInputParameter("@Company", agency);
        writer.AddInputParameter("@Info", inOut);
        writer.AddInputParameter("@FK_BadgeExtCat", inBadgeExtCat);
        writer.AddInputParameter("@Active", true);
        writer.Run();
      }

      reader.Close();
      quickq.Close();
      writer.Close();
    }

    /// <summary>
    /// Expects at least five comma-separated fields: code, last name, first name, company and note.
    /// There is no quote handling, so a comma inside a value shifts the later columns.
    /// </summary>
    void DoGeneralImport(string inFilename, PrimaryKey inBadgeExtCat, bool inSkipHeaders)
    {
      StreamReader reader = new StreamReader(inFilename);
      string TestQueryStr = "SELECT PK_Index " +
                            "FROM   badge_external " +
                            "WHERE  RefCode=@RefCode " +
                            "AND    FK_BadgeExtCat=@FK_BadgeExtCat";
      Query quickq = new Query(mConnMgr, TestQueryStr, "badge_external", false);
      string nonQueryStr = "INSERT badge_external " +
                           "SET    FirstName=@FirstName, " +
                           "       LastName=@Lastname, " +
                           "       Company=@Company, " +
                           "       Info=@Info, " +
                           "       RefCode=@RefCode, " +
                           "       FK_BadgeExtCat=@FK_BadgeExtCat, " +
                           "       Active=@Active";
      NonQuery writer = new NonQuery(mConnMgr);

      // First line is headers, skip it.
      if (inSkipHeaders)
        reader.ReadLine();

      char[] token = { ',' };
      while (!reader.EndOfStream)
      {
        string line = reader.ReadLine();
        if (line.Length == 0)
          continue;
        string[] data = line.Split(token);
        if (data.Length < 5)
          continue;

        string confCode = data[0];
        // An empty code becomes null, which skips the duplicate check. Such rows are inserted
        // again each time the same file is imported.
        if (confCode != null && confCode.Length == 0)
          confCode = null;
        string lastName = data[1];
        lastName = NameFilter.Format(lastName, false);
        // Rows whose last name is empty after NameFilter.Format are not imported.
        if (lastName.Length == 0)
          continue;

        string firstName = data[2];
        firstName = NameFilter.Format(firstName, false);
        string agency = data[3];
        string note = data[4];

        // Test to see if this is a dup
        if (confCode != null)
        {
          quickq.Reset(TestQueryStr);
          quickq.AddInputParameter("@RefCode", confCode);
          quickq.AddInputParameter("@FK_BadgeExtCat", inBadgeExtCat);
          DataTable test = quickq.Run();

          // If anything is there, it is a dup, so skip
          if (test.Rows.Count > 0)
            continue;
        }

        writer.Reset(nonQueryStr);
        writer.AddInputParameter("@RefCode", confCode);
        writer.AddInputParameter("@FirstName", firstName);
        writer.AddInputParameter("@LastName", lastName);
        writer.AddInputParameter("@Company", agency);
        writer.AddInputParameter("@Info", note);
        writer.AddInputParameter("@FK_BadgeExtCat", inBadgeExtCat);
        writer.AddInputParameter("@Active", true);
        writer.Run();
      }

      reader.Close();
      quickq.Close();
      writer.Close();
    }

    #endregion

    #region Windows Forms Designer Code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// c_Follow starts checked, so category following is on from the start. The list view allows
    /// single selection only, and its context menu carries every item, import and category command.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExternalData));
      this.cb_Category = new System.Windows.Forms.ComboBox();
      this.lv_Data = new System.Windows.Forms.ListView();
      this.ch_Name = new System.Windows.Forms.ColumnHeader();
      this.ch_Company = new System.Windows.Forms.ColumnHeader();
      this.ch_Info = new System.Windows.Forms.ColumnHeader();
      this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.removeItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.addItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
      this.importFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.clearAllDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
      this.addCategoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.editCategoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.deleteCategoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.t_Search = new System.Windows.Forms.TextBox();
      this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
      this.c_Follow = new System.Windows.Forms.CheckBox();
      this.contextMenuStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // cb_Category
      // 
      resources.ApplyResources(this.cb_Category, "cb_Category");
      this.cb_Category.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Category.FormattingEnabled = true;
      this.cb_Category.Name = "cb_Category";
      this.cb_Category.SelectedIndexChanged += new System.EventHandler(this.cb_Category_SelectedIndexChanged);
      // 
      // lv_Data
      // 
      resources.ApplyResources(this.lv_Data, "lv_Data");
      this.lv_Data.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_Company,
            this.ch_Info});
      this.lv_Data.ContextMenuStrip = this.contextMenuStrip1;
      this.lv_Data.FullRowSelect = true;
      this.lv_Data.GridLines = true;
      this.lv_Data.MultiSelect = false;
      this.lv_Data.Name = "lv_Data";
      this.lv_Data.UseCompatibleStateImageBehavior = false;
      this.lv_Data.View = System.Windows.Forms.View.Details;
      // 
      // ch_Name
      // 
      resources.ApplyResources(this.ch_Name, "ch_Name");
      // 
      // ch_Company
      // 
      resources.ApplyResources(this.ch_Company, "ch_Company");
      // 
      // ch_Info
      // 
      resources.ApplyResources(this.ch_Info, "ch_Info");
      // 
      // contextMenuStrip1
      // 
      resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
      this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeItemToolStripMenuItem,
            this.addItemToolStripMenuItem,
            this.toolStripMenuItem1,
            this.importFileToolStripMenuItem,
            this.clearAllDataToolStripMenuItem,
            this.toolStripMenuItem2,
            this.addCategoryToolStripMenuItem,
            this.editCategoryToolStripMenuItem,
            this.deleteCategoryToolStripMenuItem});
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      // 
      // removeItemToolStripMenuItem
      // 
      resources.ApplyResources(this.removeItemToolStripMenuItem, "removeItemToolStripMenuItem");
      this.removeItemToolStripMenuItem.Name = "removeItemToolStripMenuItem";
      this.removeItemToolStripMenuItem.Click += new System.EventHandler(this.removeItemToolStripMenuItem_Click);
      // 
      // addItemToolStripMenuItem
      // 
      resources.ApplyResources(this.addItemToolStripMenuItem, "addItemToolStripMenuItem");
      this.addItemToolStripMenuItem.Name = "addItemToolStripMenuItem";
      this.addItemToolStripMenuItem.Click += new System.EventHandler(this.addItemToolStripMenuItem_Click);
      // 
      // toolStripMenuItem1
      // 
      resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";
      // 
      // importFileToolStripMenuItem
      // 
      resources.ApplyResources(this.importFileToolStripMenuItem, "importFileToolStripMenuItem");
      this.importFileToolStripMenuItem.Name = "importFileToolStripMenuItem";
      this.importFileToolStripMenuItem.Click += new System.EventHandler(this.importFileToolStripMenuItem_Click);
      // 
      // clearAllDataToolStripMenuItem
      // 
      resources.ApplyResources(this.clearAllDataToolStripMenuItem, "clearAllDataToolStripMenuItem");
      this.clearAllDataToolStripMenuItem.Name = "clearAllDataToolStripMenuItem";
      this.clearAllDataToolStripMenuItem.Click += new System.EventHandler(this.clearAllDataToolStripMenuItem_Click);
      // 
      // toolStripMenuItem2
      // 
      resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
      this.toolStripMenuItem2.Name = "toolStripMenuItem2";
      // 
      // addCategoryToolStripMenuItem
      // 
      resources.ApplyResources(this.addCategoryToolStripMenuItem, "addCategoryToolStripMenuItem");
      this.addCategoryToolStripMenuItem.Name = "addCategoryToolStripMenuItem";
      this.addCategoryToolStripMenuItem.Click += new System.EventHandler(this.addCategoryToolStripMenuItem_Click);
      // 
      // editCategoryToolStripMenuItem
      // 
      resources.ApplyResources(this.editCategoryToolStripMenuItem, "editCategoryToolStripMenuItem");
      this.editCategoryToolStripMenuItem.Name = "editCategoryToolStripMenuItem";
      this.editCategoryToolStripMenuItem.Click += new System.EventHandler(this.editCategoryToolStripMenuItem_Click);
      // 
      // deleteCategoryToolStripMenuItem
      // 
      resources.ApplyResources(this.deleteCategoryToolStripMenuItem, "deleteCategoryToolStripMenuItem");
      this.deleteCategoryToolStripMenuItem.Name = "deleteCategoryToolStripMenuItem";
      this.deleteCategoryToolStripMenuItem.Click += new System.EventHandler(this.deleteCategoryToolStripMenuItem_Click);
      // 
      // t_Search
      // 
      resources.ApplyResources(this.t_Search, "t_Search");
      this.t_Search.Name = "t_Search";
      // 
      // openFileDialog1
      // 
      this.openFileDialog1.DefaultExt = "csv";
      resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
      // 
      // c_Follow
      // 
      resources.ApplyResources(this.c_Follow, "c_Follow");
      this.c_Follow.Checked = true;
      this.c_Follow.CheckState = System.Windows.Forms.CheckState.Checked;
      this.c_Follow.Name = "c_Follow";
      this.c_Follow.UseVisualStyleBackColor = true;
      this.c_Follow.CheckedChanged += new System.EventHandler(this.c_Follow_CheckedChanged);
      // 
      // ExternalData
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.c_Follow);
      this.Controls.Add(this.lv_Data);
      this.Controls.Add(this.t_Search);
      this.Controls.Add(this.cb_Category);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Name = "ExternalData";
      this.TopMost = true;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExternalData_FormClosing);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ExternalData_FormClosed);
      this.contextMenuStrip1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
