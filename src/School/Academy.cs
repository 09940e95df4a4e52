/*
 * Shows academy classes as tabs, one per class in the class dropdown, each holding a list view
 * with a bold header row for the class and a row per enrolled student laid out across one column
 * per calendar day. LoadClasses queries classes with status below 50, hides those the user's
 * divisions may not see, fills the class dropdown and then calls LoadStudents, which rebuilds
 * every tab through CreateTab. Toolbar, menu and context-menu handlers edit people and classes,
 * change student or class status with UPDATE statements, record an Event for each change, and then
 * reload through LoadStudents or LoadClasses. CreateTab shares mMinDate, mMaxDate, mDateColumns
 * and the mItems row buffer with the column setup methods, so these must be set in the order
 * CreateTab uses. The class picker used by several handlers keeps its dialog and date filter in
 * fields so its Set Date... button can refill it while it is open.
 */
using HQ.ActionSys;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace HQ.School;

public partial class Academy : Form
{
    /// <summary>
    /// Cell indexes shared by SetupStudentColumns and CreateTab. SetupStudentColumns adds the name,
    /// status and notes headers in this order, so the day columns begin right after them.
    /// </summary>
    private const int kNameColumn = 0;
    private const int kStatusColumn = 1;
    private const int kNotesColumn = 2;
    /// <summary>
    /// This is not itself a column index. The first day column is kDateColumns - 1, which is 3,
    /// just after the fixed columns at 0 to 2. Day n of the range (counting from 0) therefore lands
    /// at index 3 + n.
    /// </summary>
    private const int kDateColumns = 4;

    /// <summary>
    /// Every query, update and event save in this form goes through this connection. It also
    /// supplies the current user's key and divisions.
    /// </summary>
    private ConnMgr mConnMgr;
    private MainForm mMainForm;

    /// <summary>
    /// Only LoadInstructors sets these two fields. The first is the All Instructors entry, whose
    /// key is null. The second is the entry of the instructor linked to the logged-in user, if
    /// there is one. LoadClasses reads mCurInstructor to pre-check that instructor's classes.
    /// </summary>
    private NORDADEXMenuItem mAllInstructors;
    private NORDADEXMenuItem mCurInstructor;

    /// <summary>
    /// This is the Select Class... entry at the top of the class dropdown. ChooseClass compares the
    /// sender with it to tell the picker path from a plain toggle.
    /// </summary>
    private NORDADEXMenuItem mChooseClass;

    /// <summary>
    /// SetupSingleClassColumns sets this to eSingleClass when it builds the day columns. CreateTab
    /// writes dates into the class header row only in that view.
    /// </summary>
    private EViewStyle mCurrentView = EViewStyle.eNoView;

    /// <summary>
    /// These hold the date range of the tab being built. CreateTab sets both from the class before
    /// SetupStudentColumns reads them to add one column per day, so that call must come after the
    /// assignment.
    /// </summary>
    private DateTime mMinDate;
    private DateTime mMaxDate;
    /// <summary>
    /// SetupStudentColumns resets this to kDateColumns. The fill loops in CreateTab start writing
    /// at mDateColumns - 1.
    /// </summary>
    private int mDateColumns;

    /// <summary>
    /// LoadStudents rebuilds this list of class details for the open tabs from Classes. ChooseClass
    /// appends to it, and searches it to find a class's tab.
    /// </summary>
    private List<SClassInfo>? mClassInfo;

    /// <summary>
    /// The picker dialog is kept in a field only while SelectClass shows it, so that its Set
    /// Date... handler can refill the rows.
    /// </summary>
    private PKListDialog mSelClassDialog;
    /// <summary>
    /// This is the picker's date filter. When it is null, classes are listed by status; when it
    /// holds a date, classes running on that day are listed. It stays set for later pickers.
    /// </summary>
    private DateTime? mSelClassDate = null;

    /// <summary>
    /// Both fonts are created once in LoadStudents and reused on every tab, the regular one for
    /// list views and the bold one for class header rows. Dispose releases only mClassfont.
    /// </summary>
    private Font? mListfont = null;
    private Font? mClassfont = null;

    #region Setup
    /// <summary>
    /// The controls must exist before LoadData fills the class dropdown and tabs. The connection
    /// must also be stored first, because LoadData queries through it.
    /// </summary>
    public Academy(ConnMgr inConnMgr, MainForm inMainForm)
    {
        InitializeComponent();

        // Save our values.
        this.mConnMgr = inConnMgr;
        this.mMainForm = inMainForm;

        LoadData();

    }
    /// <summary>
    /// Rebuilds the class dropdown with no key to pre-check. LoadClasses ends by rebuilding every
    /// tab.
    /// </summary>
    private void LoadData()
    {
        LoadClasses(null);
    }
    #endregion  // Setup

    #region Helpers
    /// <summary>
    /// This is null when no tab is selected, so every caller of CurrentListView needs a selected
    /// tab.
    /// </summary>
    private TabPage CurrentTabPage
    {
        get
        {
            return tc_MainControl.SelectedTab;
        }
    }

    /// <summary>
    /// Relies on CreateTab adding the list view as the tab's only control.
    /// </summary>
    private ListView CurrentListView
    {
        get
        {
            return (ListView)CurrentTabPage.Controls[0];
        }
    }
    #endregion  // Helpers

    #region Instructor Droppdown List
    /// <summary>
    /// Rebuilds the instructor dropdown as the All Instructors entry, a separator, and then one
    /// entry per instructor ordered by last and first name. The instructor whose linked user key
    /// equals the logged-in user's key becomes mCurInstructor and is checked; if none matches, All
    /// Instructors is checked. It ends with LoadClasses, so the class dropdown and every tab are
    /// rebuilt as well.
    /// </summary>
    private void LoadInstructors()
    {
        b_Instructor.DropDownItems.Clear();

        this.mAllInstructors = new NORDADEXMenuItem(null, "All Instructors", this.ChooseInstructor);
        b_Instructor.DropDownItems.Add(this.mAllInstructors);
        b_Instructor.DropDownItems.Add(new ToolStripSeparator());

        // The LEFT JOINs keep instructors that have no employee or user row. For those, UserKey is
        // null and the row can never match the current user.
        string xQuery = "SELECT DISTINCT "
            + "aca_instructors.PK_Index, aca_instructors.FK_Employees, LastName, FirstName, users.PK_Index AS UserKey "
            + "FROM aca_instructors "
            + "LEFT JOIN employees ON aca_instructors.FK_Employees=employees.PK_Index "
            + "LEFT JOIN users ON users.FK_Employees=employees.PK_Index "
            + "ORDER BY LastName, FirstName";
        Query xQ = new Query(mConnMgr, xQuery, "aca_instructors", false);
        DataTable xTable = xQ.Run();
        xQ.Close();

        // Cleared before the scan. If several rows match the user, the last one wins.
        this.mCurInstructor = null;
        foreach (DataRow xRow in xTable.Rows)
        {
            string xName = string.Format("{0}, {1}", xRow["LastName"], xRow["FirstName"]);
            NORDADEXMenuItem xMenuItem = new NORDADEXMenuItem(new PrimaryKey(xRow), xName, this.ChooseInstructor);

            b_Instructor.DropDownItems.Add(xMenuItem);

            if (!xRow.IsNull("UserKey"))
            {
                // The user key is compared with mConnMgr.UserKey through PrimaryKey equality.
                PrimaryKey xUserKey = new PrimaryKey(xRow["UserKey"]);
                if (xUserKey == this.mConnMgr.UserKey)
                {
                    this.mCurInstructor = xMenuItem;
                }
            }
        }

        if (this.mCurInstructor == null)
        {
            this.mAllInstructors.Checked = true;
        }
        else
        {
            this.mCurInstructor.Checked = true;
        }

        LoadClasses(null);
    }

    /// <summary>
    /// Keeps the All entry and the single-instructor entries consistent. Choosing All unchecks
    /// every entry and then checks All. Choosing an instructor unchecks All and toggles that
    /// instructor; if that leaves nothing checked, All is checked again. In either case the class
    /// dropdown and tabs are rebuilt.
    /// </summary>
    protected void ChooseInstructor(object sender, EventArgs e)
        {
            if (!(sender is NORDADEXMenuItem))
            {
                return;
            }

            NORDADEXMenuItem xItem = (NORDADEXMenuItem)sender;

            // Check to see if is the All Instructors item.
            if (xItem == this.mAllInstructors)
            {
                // The type test skips separators. The All entry is unchecked here along with the
                // rest and is rechecked just below.
                foreach (object xMenuItem in b_Instructor.DropDownItems)
                {
                    if (xMenuItem is NORDADEXMenuItem)
                    {
                        ((NORDADEXMenuItem)xMenuItem).Checked = false;
                    }
                }

                this.mAllInstructors.Checked = true;
            }
            else
            {
                // Must be a non-all item.
                this.mAllInstructors.Checked = false;

                // Toggle the check mark.
                xItem.Checked = !xItem.Checked;
            
                bool has_checked_instructor = false;
                // Separators are not NORDADEXMenuItems and are skipped by the type filter.
                foreach (object obj_item in b_Instructor.DropDownItems.Cast<object>().Where(item => item is NORDADEXMenuItem))
                {
                    if (((NORDADEXMenuItem)obj_item).Checked)
                    {
                        has_checked_instructor = true;
                    }
                }
                // For example, with only one instructor checked, clicking that instructor again
                // unchecks it. Nothing is then checked, so All is restored.
                if (!has_checked_instructor)
                {
                    this.mAllInstructors.Checked = true;
                }
            }

            LoadClasses(null);
        }

        /// <summary>
        /// Returns the keys of the checked instructors, or of every instructor when All is checked.
        /// The All entry has a null key and is never included.
        /// </summary>
        protected List<PrimaryKey> Instructors
        {
            get
            {
                bool xAllInstructors = this.mAllInstructors.Checked;
                List<PrimaryKey> xInstructorKeys = new List<PrimaryKey>();

                foreach (object obj in b_Instructor.DropDownItems)
                {
                    if (!(obj is NORDADEXMenuItem))
                    {
                        continue;
                    }

                    NORDADEXMenuItem xMenuItem = (NORDADEXMenuItem)obj;
                    if ((xMenuItem.Checked | xAllInstructors) && (xMenuItem.Key != null))
                    {
                        xInstructorKeys.Add(xMenuItem.Key);
                    }
                }

                return xInstructorKeys;
            }
        }
        #endregion

        #region Classes Dropdown List
        /* ------------------------------------------------------------ */
        /// <summary>
        /// LoadClasses
        /// </summary>
        /// <param name="inSelClassKey"></param>
        private void LoadClasses(PrimaryKey inSelClassKey)
        {
            // Clear list.
            b_Class.DropDownItems.Clear();
                    
            // Rebuilds the class dropdown from scratch: the Select Class... entry, a separator,
            // then one entry per class the user may see, ordered by start date and instructor
            // name. An entry is checked when its key equals inSelClassKey or its instructor is
            // mCurInstructor. LoadStudents then rebuilds the tabs from the resulting entries.
            this.mChooseClass = new NORDADEXMenuItem(null, "Select Class...", this.ChooseClass);
            b_Class.DropDownItems.Add(this.mChooseClass);

            b_Class.DropDownItems.Add(new ToolStripSeparator());

            string xQuery = "SELECT aca_classes.PK_Index, aca_classes.Name, aca_classes.StartDate, aca_classes.EndDate,"
                + "LastName, FirstName, aca_classes.FK_Instructors, employees.FK_Divisions, employees.PK_Index AS InstEmpKey,"
                + "aca_offerings.Abbrev AS OfferingAbbrev,"
                + "divisions.CorpHQ "
                + "FROM aca_classes "
                + "LEFT JOIN aca_instructors ON aca_classes.FK_Instructors=aca_instructors.PK_Index "
                + "LEFT JOIN employees ON aca_instructors.FK_Employees=employees.PK_Index "
                + "LEFT JOIN divisions ON employees.FK_Divisions=divisions.PK_Index "
                + "LEFT JOIN aca_offerings ON aca_classes.FK_Offerings=aca_offerings.PK_Index "
                + "WHERE aca_classes.Status<@Status "
                + "ORDER BY StartDate, LastName, FirstName";
            Query xQ = new Query(mConnMgr, xQuery, "aca_classes", false);
            xQ.AddInputParameter("@Status", 50);   // Load all non-completed classes.
            DataTable xTable = xQ.Run();
            xQ.Close();

            // When the user's division has CorpHQ set, xMyDivKey becomes null. The per-row
            // division test below is then skipped, so every class is listed.
            PrimaryKey xMyDivKey = mConnMgr.GetDivision();
            if (Query.QuickQuery(mConnMgr,xMyDivKey,"divisions","CorpHQ",false))
            {
                // Set to null if this is a division for all.
                xMyDivKey = null;
            }

            // These are the divisions the user may view. Each instructor's divisions are compared
            // against them below.
            List<PrimaryKey> xMyDivisionKeys = this.mConnMgr.GetAllDivisionsForCurrentUser();

            List<PrimaryKey> xAllowedDivs = null;
            // Rows are ordered by start date, not by instructor. This one-entry cache therefore
            // saves a lookup only when consecutive rows share an instructor.
            PrimaryKey? xLastEmpKey = null;
            
            // Create menu items for the classes.
            foreach (DataRow xRow in xTable.Rows)
            {
                // The entry text is the class name (with the offering abbreviation in parentheses
                // when there is one), the start and end as MM/dd, and then the instructor's last
                // and first name.
                string xName = string.Format("{0} {1} - {2}:  {3}, {4}", 
                    xRow.IsNull("OfferingAbbrev") ? xRow["Name"] as string : $"{xRow["Name"]} ({xRow["OfferingAbbrev"]})",
                    ((DateTime)xRow["StartDate"]).ToString("MM/dd"), ((DateTime)xRow["EndDate"]).ToString("MM/dd"), xRow["LastName"], xRow["FirstName"]);
                // ToolStrip items treat a single & as a mnemonic marker, so doubling it shows a
                // literal ampersand.
                xName = xName.Replace("&", "&&");

                //
                // Now check to see if this is an instructor within the division of
                // the currently logged in user.
                //
                if (xMyDivKey != null && !xRow.IsNull("FK_Divisions") && xMyDivKey != ((long)xRow["FK_Divisions"]))
                {
                    // Must have employee keys.
                    PrimaryKey? xCurEmpKey = new PrimaryKey(xRow, "InstEmpKey");

                    // Get all the allowed divisions.
                    if (xCurEmpKey != xLastEmpKey)
                    {
                        xLastEmpKey = xCurEmpKey;

                        // The division test runs only for classes whose instructor has a division
                        // that differs from the user's. Such a class is kept when one of its
                        // instructor's divisions equals the user's division or appears among the
                        // user's divisions.
                        xAllowedDivs = this.mConnMgr.GetAllDivisionsForEmployee(xLastEmpKey);
                    }

                    // Assume false, see if true below.
                    bool xAllowed = false;

                    if (xAllowedDivs != null)
                    {
                        foreach (PrimaryKey xKey in xAllowedDivs)
                        {
                            if (xKey == xMyDivKey)
                            {
                                xAllowed = true;
                            }
                            //
                            // Check to see if the logged in user is allowed to view
                            // the class instructor's division info.
                            //
                            else if (xMyDivisionKeys != null)
                            {
                                foreach (PrimaryKey xMyKey in xMyDivisionKeys)
                                {
                                    if (xKey == xMyKey)
                                    {
                                        xAllowed = true;
                                    }
                                }
                            }

                            if (xAllowed)
                            {
                                break;
                            }
                        }
                    }

                    // When xAllowedDivs is null, xAllowed stays false and the class is left out of
                    // the dropdown.
                    if (!xAllowed)
                    {
                        // Do not fall through.
                        continue;
                    }
                }

                // The entry's key is built from the row. Classes and ChooseClass read it back
                // later.
                NORDADEXMenuItem xMenuItem = new NORDADEXMenuItem(new PrimaryKey(xRow), xName, this.ChooseClass);

                b_Class.DropDownItems.Add(xMenuItem);

                // If the key doesn't match set it.
                if (inSelClassKey != null)
                {
                    if (xMenuItem.Key == inSelClassKey)
                    {
                        xMenuItem.Checked = true;
                    }
                }

                // We only want to check this if the selected class is not set.
                if (this.mCurInstructor != null)
                {
                    // Is this the one we want to check?
                    if (new PrimaryKey(xRow["FK_Instructors"]) == this.mCurInstructor.Key)
                    {
                        xMenuItem.Checked = true;
                    }
                }
            }

            // This runs even when the dropdown holds no class entries, in which case the tab
            // control is left empty.
            this.LoadStudents();
        }

        /// <summary>
        /// xAllInstructors is fixed at true, so every entry that has a key is included, checked or
        /// not. The Select Class... entry (null key) and separators are left out. The result
        /// decides which tabs LoadStudents builds and whether SelectClass preselects a class.
        /// </summary>
        protected List<PrimaryKey> Classes
        {
            get
            {
                bool xAllInstructors = true;
                List<PrimaryKey> xClassKeys = new List<PrimaryKey>();

                foreach (object obj in this.b_Class.DropDownItems)
                {
                    if (!(obj is NORDADEXMenuItem))
                    {
                        continue;
                    }

                    NORDADEXMenuItem xMenuItem = (NORDADEXMenuItem)obj;
                    if ((xMenuItem.Checked | xAllInstructors) && (xMenuItem.Key != null))
                    {
                        xClassKeys.Add(xMenuItem.Key);
                    }
                }

                return xClassKeys;
            }
        }


        /// <summary>
        /// The Select Class... entry opens the picker and appends the chosen class as a new checked
        /// entry with its own tab, which becomes the selected tab. Any other entry just toggles its
        /// check and switches to that class's tab, without reloading.
        /// </summary>
        protected void ChooseClass(object sender, EventArgs e)
        {
            if (!(sender is NORDADEXMenuItem))
            {
                return;
            }

            NORDADEXMenuItem xItem = (NORDADEXMenuItem)sender;

            if (xItem == this.mChooseClass)
            {
                PrimaryKey xClassKey = this.SelectClass();
                if (xClassKey == null)
                {
                    return;
                }

                // Checks are cleared before the class row is read, so they stay cleared even if
                // the read below returns early.
                foreach (object obj in this.b_Class.DropDownItems)
                {
                    if (obj is NORDADEXMenuItem)
                    {
                        ((NORDADEXMenuItem)obj).Checked = false;
                    }
                }

                string xQuery = "SELECT aca_classes.PK_Index, aca_classes.Name, aca_classes.StartDate, aca_classes.EndDate,LastName, FirstName, FK_Instructors, employees.FK_Divisions,aca_offerings.Abbrev AS OfferingAbbrev"
                        + " FROM aca_classes LEFT JOIN aca_instructors ON aca_classes.FK_Instructors=aca_instructors.PK_Index"
                        + " LEFT JOIN employees ON aca_instructors.FK_Employees=employees.PK_Index"
                        + " LEFT JOIN aca_offerings ON aca_classes.FK_Offerings=aca_offerings.PK_Index"
                        + " WHERE aca_classes.PK_Index=@ClassKey";
                Query xQ = new Query(mConnMgr, xQuery, "aca_classes", false);
                xQ.AddInputParameter("@ClassKey", xClassKey);
                DataTable xTable = xQ.Run();
                xQ.Close();

                // Make sure we have a row.
                if (xTable.Rows.Count != 1)
                {
                    // If the key matches no row, or more than one, no entry is added and no tab is
                    // made.
                    return;
                }

                DataRow xRow = xTable.Rows[0];

                string xName = string.Format("{0} {1} - {2}:  {3}, {4}",
                    xRow["Name"],
                    ((DateTime)xRow["StartDate"]).ToString("MM/dd"), ((DateTime)xRow["EndDate"]).ToString("MM/dd"), xRow["LastName"], xRow["FirstName"]);
                NORDADEXMenuItem xMenuItem = new NORDADEXMenuItem(new PrimaryKey(xRow), xName, ChooseClass)
                {
                    Checked = true
                };

                this.b_Class.DropDownItems.Add(xMenuItem);

                // The class is added to mClassInfo before CreateTab runs, because CreateTab's
                // column setup returns early when that list is empty.
                SClassInfo xInfo = GetClassInformation(xMenuItem.Key);
                this.mClassInfo.Add(xInfo);

                tc_MainControl.SelectedTab = CreateTab(xInfo);
            }
            else
            {
                // Toggle the check mark.
                xItem.Checked = !xItem.Checked;

                // 
                // Select the tab that belongs to this class.
                // 
                foreach (SClassInfo xInfo in mClassInfo)
                {
                    // The tab is found by class key. An entry whose class has no tab leaves the
                    // selection unchanged.
                    if (xInfo.ClassKey == xItem.Key)
                    {
                        tc_MainControl.SelectedTab = xInfo.TabPage;
                        break;
                    }
                }
            }
        }

    #endregion // Classes Dropdown List

    #region Student List

    /// <summary>
    /// Scratch cell buffer reused for every row that CreateTab builds. It starts with 14 slots and
    /// is replaced with a larger one when a tab has more columns.
    /// </summary>
    private string[] mItems = new string[14];

    /// <summary>
    /// Blanks every slot so that cells from the previous row do not carry over into the next one.
    /// </summary>
    private void ClearItems(string[] inItems)
    {
        for (int xIdx = 0; xIdx < inItems.Length; xIdx++)
        {
            inItems[xIdx] = "";
        }
    }

    /// <summary>
    /// Rebuilds all tabs. It loads details for every key in Classes, removes every existing tab
    /// page (including the designer's main page), and creates one tab per class in dropdown order.
    /// </summary>
    private void LoadStudents()
    {
        // Classes whose details cannot be read are dropped here, so there can be fewer tabs than
        // dropdown entries.
        mClassInfo = GetClassInformation(Classes);

        if (mClassfont == null)
        {
            mClassfont = new Font("Microsoft Sans Serif", 10, FontStyle.Bold, GraphicsUnit.Point, 0);
        }

        if (mListfont == null)
        {
            mListfont = new Font("Microsoft Sans Serif", 10, FontStyle.Regular, GraphicsUnit.Point, 0);
        }

        // Mono's Clear keeps the selected index, and painting an emptied tab control with it throws
        tc_MainControl.SelectedIndex = -1;
        tc_MainControl.TabPages.Clear();

        foreach (SClassInfo xInfo in mClassInfo)
        {
            CreateTab(xInfo);
        }
    }

    /// <summary>
    /// Builds one class's tab. The list view holds a bold header row for the class, a &lt;No
    /// Students&gt; row when nobody is enrolled, and then one row per student with a cell for each
    /// day from start to end. Dropped students appear only while Show Drops is checked. The tab is
    /// returned so that ChooseClass can select it.
    /// </summary>
    private TabPage CreateTab(SClassInfo ci)
    {
        // A class that already has a tab gets that tab back unchanged, so the same SClassInfo
        // never gets a second tab.
        if (ci.TabPage != null)
        {
            return ci.TabPage;
        }

        // The tab text is the class type abbreviation, the start as month/day without zero
        // padding, and the offering abbreviation. It is prefixed with * once the end date is
        // before today.
        TabPage xTp = new TabPage
        {
            Text = $"{(ci.EndDate < DateTime.Today ? "*" : "")}{ci.Abbrev} {ci.StartDate.Month}/{ci.StartDate.Day} {ci.OffAbbrev}"
        };

        // Save the tabpage in the class info.
        tc_MainControl.TabPages.Add(xTp);
        // Both links are needed. ChooseClass finds the tab through ci.TabPage, and
        // UpdateStudentStatus and tb_StartClass find the class through the tab's Tag.
        ci.TabPage = xTp;
        xTp.Tag = ci;

        // 
        // Put together a List view with the students in it.
        // 
        ListView xLV = new ListView
        {
            Width = xTp.Width,
            Height = xTp.Height,
            Anchor = AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Top,
            FullRowSelect = true,
            GridLines = true,
            HeaderStyle = ColumnHeaderStyle.Nonclickable,
            HideSelection = false,
            HoverSelection = false,
            Scrollable = true,
            View = View.Details,
            Font = mListfont,
            ContextMenuStrip = cm_StudentList
        };

        // Save this listview in the class info.
        ci.ListView = xLV;

        // The list view starts at the tab's size and is anchored on all four sides, so it resizes
        // with the tab.
        xTp.Controls.Add(xLV);

        // Set the date ranges.
        mMinDate = ci.StartDate;
        mMaxDate = ci.EndDate;

        // Column headers are rebuilt for this list view only, and mItems grows to match the column
        // count so every cell has a slot. For example, a class spanning 20 days gives 3 fixed
        // columns plus 20 day columns, 23 in all, so the 14-slot buffer is replaced with one of
        // 23.
        SetupStudentColumns(mClassInfo, xLV);
        if (mItems.Length < xLV.Columns.Count)
        {
            mItems = new string[xLV.Columns.Count];
        }

        // Students must be loaded before the count checks below. A class with no students gets
        // grey tab text.
        LoadStudentsForClass(ci);

        if (ci.mSudents.Count == 0)
        {
            xTp.ForeColor = Color.Gray;
        }

        ClearItems(mItems);
        mItems[0] = ci.Name;

        // For status 0 the status cell adds the enrolled count over the maximum; for example, 12
        // students with a maximum of 20 gives "(12/20)". It shows "?" for the maximum when
        // MaxEnrollment has no value.
        if ((int)ci.Status == 0)
        {
            mItems[1] = $"{School.Status(ci.Status)} ({ci.mSudents.Count}/{(!ci.MaxEnrollment.HasValue ? "?" : ci.MaxEnrollment.Value.ToString())})";
        }
        else
        {
            mItems[1] = School.Status(ci.Status);
        }


        // Index 2 is kNotesColumn.
        mItems[2] = ci.Notes;

        // In this view the header row shows MM/dd under each day the class meets, which labels the
        // weekday columns with their dates.
        if (mCurrentView == EViewStyle.eSingleClass)
        {
            // Fill in the valid days.
            DateTime xCurDate = mMinDate;
            // For example, a class of 10 days starting on a Monday puts that Monday in column 3
            // and its last day in column 12. A day whose bit is clear in ci.DOW stays blank.
            int xColumn = mDateColumns - 1;
            while (xCurDate <= mMaxDate)
            {
                // This is always true here, because mMinDate and mMaxDate were taken from this
                // same class.
                if ((xCurDate >= ci.StartDate) && (xCurDate <= ci.EndDate))
                {
                    if ((ci.DOW & Shift.Convert(xCurDate.DayOfWeek)) != 0)
                    {
                        mItems[xColumn] = xCurDate.ToString("MM/dd");
                    }
                }

                xCurDate = xCurDate.AddDays(1);
                xColumn++;
            }
        }

        // A null key and SClassInfo data mark the header row. DoEdit, DoNotes and the context
        // handlers tell it apart from student rows by casting to PKListItem<SClassInfo>.
        PKListItem<SClassInfo> xLI = new PKListItem<SClassInfo>((PrimaryKey)null, mItems)
        {
            BackColor = ci.UIBackColor,
            ForeColor = Color.White,
            Font = mClassfont,
            Data = ci
        };

        xLV.Items.Add(xLI);
        
        if (ci.mSudents.Count == 0)
        {
            ClearItems(mItems);
            mItems[kNameColumn] = "   <No Students>";
            // This row is a non-generic PKListItem with a null key. Both casts in DoEdit and
            // DoNotes fail on it, so selecting it does nothing.
            PKListItem xNoStud = new PKListItem((PrimaryKey)null, mItems);
            xLV.Items.Add(xNoStud);
        }

        foreach (SStudentInfo xInfo in ci.mSudents)
        {
            // Show Drops starts checked. Unchecking it hides dropped students, although they still
            // count in the header row's enrollment figure.
            if (cb_ShowDrops.Checked || (xInfo.StudentStatus != School.EStudentStatus.eDropped))
            {
                // Last Name, First Name
                string xName = string.Format("{0}, {1}", xInfo.LastName, xInfo.FirstName);
                ClearItems(mItems);
                mItems[kNameColumn] = xName;
                mItems[kStatusColumn] = School.Status(xInfo.StudentStatus);

                mItems[kNotesColumn] = xInfo.Comments;

                // Get Date Attendance
                DateTime xCurDate = mMinDate;
                // Each meeting day gets a mark. For a dropped student it is X before the drop
                // date, Drop on that date, and blank after it. For anyone else it is - from today
                // onward and X for past days.
                int xColumn = mDateColumns - 1;
                while (xCurDate <= mMaxDate)
                {
                    if ((xCurDate >= ci.StartDate) && (xCurDate <= ci.EndDate))
                    {
                        if ((ci.DOW & Shift.Convert(xCurDate.DayOfWeek)) != 0)
                        {
                            string xAttendance = "";

                            if (xInfo.StudentStatus == School.EStudentStatus.eDropped)
                            {
                                if (xCurDate < xInfo.DroppedDate)
                                {
                                    xAttendance = "X";
                                }
                                else if (xCurDate == xInfo.DroppedDate)
                                {
                                    xAttendance = "Drop";
                                }
                            }
                            else if (xCurDate >= DateTime.Today)
                            {
                                // Not done yet
                                xAttendance = "-";
                            }
                            else
                            {
                                xAttendance = "X";
                            }

                            mItems[xColumn] = xAttendance;
                        }
                    }

                    xCurDate = xCurDate.AddDays(1);
                    xColumn++;
                }

                PKListItem<SStudentInfo> xItem = new PKListItem<SStudentInfo>(xInfo.StudentKey, mItems);
                // Image 0 of im_StudentIcons goes to employees whose Status is below 300; image 1
                // goes to everyone else.
                if ((xInfo.Classification == Employee.EClassification.eEmployee) && ((int)xInfo.Status < 300))
                {
                    xItem.ImageIndex = 0;
                }
                else
                {
                    xItem.ImageIndex = 1;
                }

                // Data holds the SStudentInfo that the edit, notes, status and class context
                // handlers read back from the selected row.
                xItem.Data = xInfo;

                if (xInfo.StudentStatus == School.EStudentStatus.eDropped)
                {
                    xItem.ForeColor = Color.Gray;
                }

                xLV.Items.Add(xItem);
            }
        }

        return xTp;
    }

    /* ------------------------------------------------------------ */
    /// <summary>
    /// LoadStudentsForClass
    /// </summary>
    /// <param name="ci"></param>
    private void LoadStudentsForClass(SClassInfo ci)
    {
        // Reads the class's enrollment rows ordered by name. The LEFT JOIN keeps enrollments that
        // have no employee row, and the EmpKey test below drops them.
        string xQuery = "SELECT employees.LastName, employees.FirstName, employees.Status, employees.Classification, DroppedDate, aca_students.Status AS StudentStatus, aca_students.Comments,"
            + " aca_students.PK_Index AS StudentKey, employees.PK_Index AS EmpKey "
            + "FROM aca_students LEFT JOIN employees ON aca_students.FK_Employees=employees.PK_Index "
            + "WHERE aca_students.FK_Classes=@ClassKey ORDER BY LastName, FirstName";
        Query xQ = new Query(mConnMgr, xQuery, "aca_students", false);
        xQ.AddInputParameter("@ClassKey", ci.ClassKey);
        DataTable xTable = xQ.Run();
        xQ.Close();

        foreach (DataRow xRow in xTable.Rows)
        {
            if (!xRow.IsNull("EmpKey"))
            {
                SStudentInfo xInfo = new SStudentInfo(xRow);
                ci.mSudents.Add(xInfo);
                // This back-link lets the class context-menu handlers find the class from a
                // selected student row.
                xInfo.ClassInfo = ci;
            }
        }
    }

    #endregion  // Student List

    #region Column Management
    /// <summary>
    /// Clears the list view, adds copies of the designer's name, status and notes headers, and then
    /// adds the day columns. xColumnView is fixed at eSingleClass, so the single-class branch is
    /// the one taken.
    /// </summary>
    private void SetupStudentColumns(List<SClassInfo> cl, ListView inLV)
    {
        EViewStyle xColumnView = EViewStyle.eSingleClass;

        inLV.Columns.Clear();
        // Cloning keeps the designer headers as templates that each tab copies from.
        inLV.Columns.Add((ColumnHeader)ch_Name.Clone());                    // kNameColumn == 0
        inLV.Columns.Add((ColumnHeader)ch_StudentStatus.Clone());           // kStatusColumn == 1
        inLV.Columns.Add((ColumnHeader)ch_Notes.Clone());                   // kNotesColumn == 2
        mDateColumns = kDateColumns;

        switch (xColumnView)
        {
            case EViewStyle.eSingleClass:
                SetupSingleClassColumns(cl, inLV);
                break;
            case EViewStyle.eOverview:
                SetupOverviewColumns(cl, inLV);
                break;
        }
    }

    /// <summary>
    /// Only records the view style; it adds no columns.
    /// </summary>
    private void SetupOverviewColumns(List<SClassInfo> cl, ListView inLV)
    {
        mCurrentView = EViewStyle.eOverview;
    }

    /// <summary>
    /// Appends a copy of the weekday template. Its text comes from the designer resources, so the
    /// header names the weekday while the date itself appears in the class header row.
    /// </summary>
    private void SetupDOWColumn(DateTime inCurDate, ColumnHeader inCH, ListView inLV)
    {
        ColumnHeader xCH = (ColumnHeader)inCH.Clone();
        inLV.Columns.Add(xCH);
    }

    /// <summary>
    /// Adds one column per calendar day from mMinDate to mMaxDate, including days the class does
    /// not meet, so that cell positions in CreateTab stay in step with the dates. It returns before
    /// setting mCurrentView when the class list is empty.
    /// </summary>
    private void SetupSingleClassColumns(List<SClassInfo> cl, ListView inLV)
    {
        if (cl.Count == 0)
        {
            return;
        }

        for (DateTime xDate = mMinDate; xDate <= mMaxDate; xDate = xDate.AddDays(1))
        {
            switch (xDate.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    SetupDOWColumn(xDate, ch_SCMonday, inLV);
                    break;
                case DayOfWeek.Tuesday:
                    SetupDOWColumn(xDate, ch_SCTuesday, inLV);
                    break;
                case DayOfWeek.Wednesday:
                    SetupDOWColumn(xDate, ch_SCWednesday, inLV);
                    break;
                case DayOfWeek.Thursday:
                    SetupDOWColumn(xDate, ch_SCThursday, inLV);
                    break;
                case DayOfWeek.Friday:
                    SetupDOWColumn(xDate, ch_SCFriday, inLV);
                    break;
                case DayOfWeek.Saturday:
                    SetupDOWColumn(xDate, ch_SCSaturday, inLV);
                    break;
                case DayOfWeek.Sunday:
                    SetupDOWColumn(xDate, ch_SCSunday, inLV);
                    break;
            }
        }

        mCurrentView = EViewStyle.eSingleClass;
    }
    #endregion  // Column Management

    #region Toolbar Handlers
    /// <summary>
    /// Opens the class-type editor modally. Nothing is reloaded afterwards.
    /// </summary>
    private void mi_DefineClassTypes_Click(object sender, EventArgs e)
    {
        DefineClasses xDlg = new DefineClasses(mConnMgr);
        xDlg.ShowDialog(this);
    }

    private void b_Instructor_Click(object sender, EventArgs e)
    {
    }

    private void b_Class_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Returns null unless exactly one class row matches. The row carries the aca_classes columns
    /// plus the class-type and offering abbreviations that CreateTab shows on the tab.
    /// </summary>
    private SClassInfo? GetClassInformation(PrimaryKey inClassKey)
    {
        string xQuery = "SELECT aca_classes.*,aca_classtypes.Abbrev,aca_offerings.Abbrev AS OfferingAbbrev"
            + " FROM aca_classes LEFT JOIN aca_classtypes ON aca_classes.FK_ClassTypes=aca_classtypes.PK_Index"
            + " LEFT JOIN aca_offerings ON aca_classes.FK_Offerings=aca_offerings.PK_Index"
            + " WHERE aca_classes.PK_Index=@ClassKey";
        Query xQ = new Query(mConnMgr, xQuery, "aca_classes", false);
        xQ.AddInputParameter("@ClassKey", inClassKey);
        DataTable xTable = xQ.Run();
        xQ.Close();

        if (xTable.Rows.Count != 1)
        {
            return null;
        }

        return new SClassInfo(xTable.Rows[0]);
    }

    /// <summary>
    /// Keys without a readable row are skipped, so the result can be shorter than the input. Its
    /// order follows the input.
    /// </summary>
    private List<SClassInfo> GetClassInformation(List<PrimaryKey> inClassKeys)
    {
        List<SClassInfo> xClassInfo = new List<SClassInfo>(inClassKeys.Count);

        foreach (PrimaryKey xKey in inClassKeys)
        {
            SClassInfo xInfo = this.GetClassInformation(xKey);
            if (xInfo != null)
            {
                xClassInfo.Add(xInfo);
            }
        }

        return xClassInfo;
    }

    /// <summary>
    /// Takes the user through class type, then base offering, then the schedule dialog. Cancel at
    /// any step ends with nothing changed here. On success the dropdown is rebuilt with the new
    /// class checked.
    /// </summary>
    private void ScheduleClass()
    {
        PKListDialog xDlg = new PKListDialog("Class Type", "Please select which class type you would like to schedule:", false);
        xDlg.AddColumn("Class Type");

        // Only class types whose Deprecated flag is false are offered.
        string xQuery = "SELECT PK_Index, Name FROM aca_classtypes WHERE Deprecated=@Deprecated";
        Query xQ = new Query(mConnMgr, xQuery, "aca_classtypes", false);
        xQ.AddInputParameter("@Deprecated", false);
        DataTable xTable = xQ.Run();
        xQ.Close();

        foreach (DataRow xRow in xTable.Rows)
        {
            string[] xAR = new string[] { xRow["Name"] as string };
            xDlg.AddRow(xRow, xAR);
        }

        if (xDlg.ShowDialog(this) == DialogResult.Cancel)
        {
            return;
        }

        PrimaryKey xType = xDlg.Selection;

        PrimaryKey xOfferingKey = null;

        xDlg = new PKListDialog("Base Offering", "Please select which class offering on which you would like to base this class:", false);
        xDlg.AddColumn("Offering");

        xQuery = "SELECT PK_Index, Name FROM aca_offerings WHERE FK_ClassTypes=@FK_ClassTypes";
        xQ = new Query(mConnMgr, xQuery, "aca_offerings", false);
        xQ.AddInputParameter("@FK_ClassTypes", xType);
        xTable = xQ.Run();
        xQ.Close();

        foreach (DataRow xRow in xTable.Rows)
        {
            string[] xAR = new string[] { xRow["Name"] as string };
            xDlg.AddRow(xRow, xAR);
        }

        DialogResult xResult;
        // An OK with a selection moves on. Otherwise the user is asked: Yes goes on with no
        // offering, No shows the offering list again, and Cancel abandons scheduling.
        do
        {
            if (xDlg.ShowDialog(this) == DialogResult.OK)
            {
                xOfferingKey = xDlg.Selection;
            }

            if (xOfferingKey != null)
            {
                // We have a selection, move on.
                break;
            }

            xResult = MessageBox.Show(this, "You have not selected an offering.  Would you like to continue without a predefined offering?  If you select Yes, you must setup the course completely.",
                "No Offering?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (xResult == DialogResult.Cancel)
            {
                // Just forget about it.
                return;
            }
        } while (xResult != DialogResult.Yes);

        // xOfferingKey is null here when the user chose Yes to go on without an offering.
        ScheduleClass xSchedule = new ScheduleClass(this.mConnMgr, xType, xOfferingKey);
        if (xSchedule.ShowDialog(this) == DialogResult.Cancel)
        {
            return;
        }

        // Passing the new key makes LoadClasses check that class's entry.
        LoadClasses(xSchedule.ClassKey);
    }

    private void mi_ScheduleClass_Click(object sender, EventArgs e)
    {
        this.ScheduleClass();
    }

    /// <summary>
    /// Picks a class through SelectClass and opens the schedule dialog for it. The dropdown and
    /// tabs are rebuilt unless the dialog was cancelled.
    /// </summary>
    private void mi_EditClass_Click(object sender, EventArgs e)
    {
        PrimaryKey? xClassKey = this.SelectClass();
        if (xClassKey == null)
        {
            return;
        }

        ScheduleClass xSchedule = new ScheduleClass(this.mConnMgr, xClassKey);
        if (xSchedule.ShowDialog(this) == DialogResult.Cancel)
        {
            return;
        }

        this.LoadClasses(null);
    }

    /// <summary>
    /// Shows the class picker and returns the chosen key, or null on Cancel. When Classes holds
    /// exactly one key, that class is preselected.
    /// </summary>
    private PrimaryKey? SelectClass()
    {
        // Create the selection dialog.
        List<PrimaryKey?> xClassKeys = this.Classes;
        PrimaryKey xSelected = null;
        if (xClassKeys.Count == 1)
        {
            xSelected = xClassKeys[0] as PrimaryKey;
        }

        // Stored in the field for SelectClassDateHandler, which refills the rows while this dialog
        // is open.
        this.mSelClassDialog = new PKListDialog("Select Class", "Select class for this operation:", false);
        mSelClassDialog.AddColumn("Class");
        mSelClassDialog.SetOtherButton("Set Date...", this.SelectClassDateHandler);

        this.LoadRowsForSelectClassDialog(xSelected);

        if (mSelClassDialog.ShowDialog(this) == DialogResult.Cancel)
        {
            return null;
        }

        xSelected = mSelClassDialog.Selection;
        mSelClassDialog = null;

        return xSelected;
    }

    /// <summary>
    /// Handler for the picker's Set Date... button. It stores the chosen date and refills the rows
    /// with classes running on that date, with nothing preselected. The stored date also seeds the
    /// next GetOneDate and keeps filtering later pickers.
    /// </summary>
    private void SelectClassDateHandler(object sender, EventArgs e)
    {
        GetOneDate xGOD = new GetOneDate("Select the date for the class:", mSelClassDate);
        if (xGOD.ShowDialog(this) == DialogResult.Cancel)
        {
            return;
        }

        this.mSelClassDate = xGOD.Date;
        this.LoadRowsForSelectClassDialog(null);
    }

    /// <summary>
    /// Refills the open picker. Without a date it lists classes whose status is below 50. With a
    /// date it lists classes that start on or before it and end on or after it, whatever their
    /// status. Rows are ordered by instructor name and then start date.
    /// </summary>
    private void LoadRowsForSelectClassDialog(PrimaryKey? inDefClassKey)
    {
        // Clear the rows.
        mSelClassDialog.ClearRows();

        // Create a query.
        string xQuery = "SELECT aca_classes.PK_Index, Name, StartDate, EndDate, LastName, FirstName, FK_Instructors FROM aca_classes"
            + " LEFT JOIN aca_instructors ON aca_classes.FK_Instructors=aca_instructors.PK_Index"
            + " LEFT JOIN employees ON aca_instructors.FK_Employees=employees.PK_Index";

        if (this.mSelClassDate == null)
        {
            xQuery += " WHERE aca_classes.Status<@Status";
        }
        else
        {
            xQuery += " WHERE StartDate<=@SelDate AND EndDate>=@SelDate";
        }

        xQuery += " ORDER BY LastName, FirstName, StartDate";

        Query xQ = new Query(mConnMgr, xQuery, "aca_classes", false);
        if (this.mSelClassDate == null)
        {
            xQ.AddInputParameter("@Status", 50);
        }
        else
        {
            xQ.AddInputParameter("@SelDate", this.mSelClassDate);
        }

        DataTable xTable = xQ.Run();
        xQ.Close();

        foreach (DataRow xRow in xTable.Rows)
        {
            string xName = string.Format("{0} {1} - {2}:  {3}, {4}", xRow["Name"], ((DateTime)xRow["StartDate"]).ToString("MM/dd"), ((DateTime)xRow["EndDate"]).ToString("MM/dd"), xRow["LastName"], xRow["FirstName"]);
            string[] xAR = new string[] { xName };

            bool xSelected = false;

            if (inDefClassKey != null)
            {
                PrimaryKey xRowKey = new PrimaryKey(xRow);
                if (inDefClassKey == xRowKey)    // inDefClassKey will never be null here so don't worry about it.
                {
                    xSelected = true;
                }
            }

            // A row is marked selected only when its key equals inDefClassKey.
            this.mSelClassDialog.AddRow(xRow, xAR, xSelected);
        }
    }

    /// <summary>
    /// Picks an existing employee and then opens the enrollment dialog for them. Cancel in either
    /// dialog stops before the reload.
    /// </summary>
    private void b_Enroll_Click(object sender, EventArgs e)
    {
        PickEmployee xDlg1 = new PickEmployee(mConnMgr, true, (PrimaryKey)null);
        if (xDlg1.ShowDialog(this) == DialogResult.Cancel)
        {
            return;
        }

        // We now have the key as the download.
        EnrollStudent xDlg2 = new EnrollStudent(mConnMgr, xDlg1.Selection, true);
        if (xDlg2.ShowDialog(this) == DialogResult.Cancel)
        {
            return;
        }

        // LoadStudents re-reads every tab's students from the database.
        LoadStudents();
    }

    /// <summary>
    /// Creates a new person through EditPerson with no key, and then enrolls the key that dialog
    /// reports.
    /// </summary>
    private void b_NewStudent_Click(object sender, EventArgs e)
    {
        EditPerson xDlg1 = new EditPerson(mConnMgr, null);
        if (xDlg1.ShowDialog(this) == DialogResult.Cancel)
        {
            return;
        }

        // We now have the key as the download.
        EnrollStudent xDlg2 = new EnrollStudent(mConnMgr, xDlg1.EmployeeKey, true);
        if (xDlg2.ShowDialog(this) == DialogResult.Cancel)
        {
            return;
        }

        this.LoadStudents();
    }

    /// <summary>
    /// Returns silently when the user lacks the employee-edit permission. When GetWindow returns a
    /// form, that form is brought to the front.
    /// </summary>
    protected void EditEmployee(PrimaryKey inKey)
    {
        // Make sure we have permissions to change data.
        if (!mConnMgr.Allows(Permissions.kEmployee_Edit))
        {
            return;
        }

        // First check to see if the edit window is already open.
        Form xFm = HQ.EditEmployee.GetWindow(inKey, mConnMgr, this.mMainForm);
        if (xFm != null)
        {
            xFm.BringToFront();
        }
    }

    private void b_EditStudent_Click(object sender, EventArgs e)
    {
        this.DoEdit();
    }

    /// <summary>
    /// Acts on the first selected row. An employee student goes to EditEmployee, any other student
    /// goes to EditPerson (tabs are rebuilt on OK), and the class header row goes to the schedule
    /// dialog (the dropdown is rebuilt unless it is cancelled). The &lt;No Students&gt; row matches
    /// neither cast and is ignored.
    /// </summary>
    private void DoEdit()
    {
        if (CurrentListView.SelectedItems.Count == 0)
        {
            return;
        }

        PKListItem<SStudentInfo> xStudent = CurrentListView.SelectedItems[0] as PKListItem<SStudentInfo>;
        if ((xStudent != null) && (xStudent.Data != null))
        {
            if (xStudent.Data.Classification == Employee.EClassification.eEmployee)
            {
                EditEmployee(xStudent.Data.EmployeeKey);
                return;
            }

            EditPerson xDlg = new EditPerson(this.mConnMgr, xStudent.Data.EmployeeKey);
            if (xDlg.ShowDialog(this) == DialogResult.OK)
            {
                // Reload if OK was selected.
                this.LoadStudents();
            }

            return;
        }

        PKListItem<SClassInfo> xClass = CurrentListView.SelectedItems[0] as PKListItem<SClassInfo>;
        if ((xClass != null) && (xClass.Data != null))
        {
            ScheduleClass xSchedule = new ScheduleClass(mConnMgr, xClass.Data.ClassKey);
            if (xSchedule.ShowDialog(this) != DialogResult.Cancel)
            {
                this.LoadClasses(null);
            }

            return;
        }
    }

    private void b_Pass_Click(object sender, EventArgs e)
    {
        this.UpdateStudentStatus(School.EStudentStatus.ePassed);
    }

    private void b_Fail_Click(object sender, EventArgs e)
    {
        this.UpdateStudentStatus(School.EStudentStatus.eFailed);
    }

    /// <summary>
    /// Writes inStatus to each selected student row in the current tab, adds an event for each one
    /// tied to the tab's class, and then rebuilds the tabs. Header and placeholder rows are skipped
    /// by the type test. Dropping also stamps today as DroppedDate; other statuses leave
    /// DroppedDate as it is.
    /// </summary>
    private void UpdateStudentStatus(School.EStudentStatus inStatus)
    {
        // First get our event type to create.
        School.EStudentEvents xEvent = School.EStudentEvents.eNone;
        // Statuses without a case keep eNone as the event type.
        switch (inStatus)
        {
            case School.EStudentStatus.eActive:
                xEvent = School.EStudentEvents.eStudentActivated;
                break;
            case School.EStudentStatus.eDropped:
                xEvent = School.EStudentEvents.eStudentDropped;
                break;
            case School.EStudentStatus.eFailed:
                xEvent = School.EStudentEvents.eStudentFailed;
                break;
            case School.EStudentStatus.ePassed:
                xEvent = School.EStudentEvents.eStudentPassed;
                break;
        }

        // Update the record(s) in the DB
        string xNQ = "UPDATE aca_students SET Status=@Status";
        if (inStatus == School.EStudentStatus.eDropped)
        {
            xNQ += ", DroppedDate=@DroppedDate";
        }

        // PrimaryKey supplies the WHERE text, and AddWhereParms supplies its parameters for each
        // row.
        xNQ += " WHERE " + PrimaryKey.WhereClause;

        NonQuery xNP = new NonQuery(mConnMgr);

        // Needs a selected tab whose Tag is an SClassInfo, which CreateTab sets.
        PrimaryKey xClassKey = ((SClassInfo)CurrentTabPage.Tag).ClassKey;

        foreach (object xObj in CurrentListView.SelectedItems)
        {
            PKListItem<SStudentInfo> xItem = xObj as PKListItem<SStudentInfo>;
            if (xItem != null)
            {
                // Reset reuses one NonQuery for every row, with the parameters added again each
                // time.
                xNP.Reset(xNQ);
                xItem.Key.AddWhereParms(xNP);
                xNP.AddInputParameter("@Status", (int)inStatus);
                if (inStatus == School.EStudentStatus.eDropped)
                {
                    xNP.AddInputParameter("@DroppedDate", DateTime.Today);
                }

                xNP.Run();

                // Create a change event.
                Event xEv = new Event(xEvent, xItem.Key);
                xEv.SetForeignKey(xClassKey, PrimaryKey.EOwner.eClass);
                xEv.Save(mConnMgr);
            }
        }

        xNP.Close();

        // reload
        this.LoadStudents();
    }

    private void b_Drop_Click(object sender, EventArgs e)
    {
        this.UpdateStudentStatus(School.EStudentStatus.eDropped);
    }

    private void b_Notes_Click(object sender, EventArgs e)
    {
        this.DoNotes();
    }

    /// <summary>
    /// Works only when exactly one row is selected. A student row edits that student's comment, and
    /// the class header row edits the class notes. Each path stores the text in memory, updates the
    /// database, records an event carrying the new text, and reloads.
    /// </summary>
    private void DoNotes()
    {
        if (CurrentListView.SelectedItems.Count != 1)
        {
            return;
        }

        // First check student.
        PKListItem<SStudentInfo> xStudentItem = CurrentListView.SelectedItems[0] as PKListItem<SStudentInfo>;
        if ((xStudentItem != null) && (xStudentItem.Data != null))
        {
            GetComment xDlg1 = new GetComment(GetComment.EButtonStyle.eOKCancel, "Student Comment", "Enter any comments on this student",
                xStudentItem.Data.Comments);

            if (xDlg1.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            // Update the comment in the Student class.
            xStudentItem.Data.Comments = xDlg1.Comment;

            // Update the comment in the database.
            string xQuery = "UPDATE aca_students SET Comments=@Comments WHERE " + PrimaryKey.WhereClause;
            NonQuery xNQ = new NonQuery(mConnMgr, xQuery);
            xStudentItem.Data.StudentKey.AddWhereParms(xNQ);
            xNQ.AddInputParameter("@Comments", xStudentItem.Data.Comments);
            xNQ.Run();
            xNQ.Close();

            Event xEvent = new Event(School.EStudentEvents.eStudentComment, xStudentItem.Key)
            {
                Comments = xStudentItem.Data.Comments
            };
            xEvent.Save(mConnMgr);

            // Reload the student list.
            this.LoadStudents();

            return;
        }

        PKListItem<SClassInfo> xClassItem = CurrentListView.SelectedItems[0] as PKListItem<SClassInfo>;
        if ((xClassItem != null) && (xClassItem.Data != null))
        {
            GetComment xDlg1 = new GetComment(GetComment.EButtonStyle.eOKCancel, "Class Notes", "Enter notes for this class",
                xClassItem.Data.Notes);
            if (xDlg1.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            // Update the notes in the class info.
            xClassItem.Data.Notes = xDlg1.Comment;

            // Update the comment in the database.
            string xQuery = "UPDATE aca_classes SET Notes=@Notes WHERE " + PrimaryKey.WhereClause;
            NonQuery xNQ = new NonQuery(mConnMgr, xQuery);
            xClassItem.Data.ClassKey.AddWhereParms(xNQ);
            xNQ.AddInputParameter("@Notes", xClassItem.Data.Notes);
            xNQ.Run();
            xNQ.Close();

            Event xEvent = new Event(School.EAcademyEvents.eClassComment, xClassItem.Key)
            {
                Comments = xClassItem.Data.Notes
            };
            // LoadClasses is used here because it rebuilds the dropdown and then calls
            // LoadStudents, so the header row shows the new notes.
            xEvent.Save(mConnMgr);

            // Reload the class list.
            this.LoadClasses(null);

            return;
        }
    }

    /// <summary>
    /// The context-menu items mirror the toolbar buttons and share DoEdit, DoNotes and
    /// UpdateStudentStatus with them.
    /// </summary>
    private void mi_CMEdit_Click(object sender, EventArgs e)
    {
        this.DoEdit();
    }

    private void mi_CMNotes_Click(object sender, EventArgs e)
    {
        this.DoNotes();
    }

    private void mi_CMPass_Click(object sender, EventArgs e)
    {
        this.UpdateStudentStatus(School.EStudentStatus.ePassed);
    }

    private void mi_CMFail_Click(object sender, EventArgs e)
    {
        this.UpdateStudentStatus(School.EStudentStatus.eFailed);
    }

    private void mi_CMDrop_Click(object sender, EventArgs e)
    {
        this.UpdateStudentStatus(School.EStudentStatus.eDropped);
    }
    /// <summary>
    /// Un-drop sets the student back to active. The stored DroppedDate is not cleared.
    /// </summary>
    private void mi_CMUnDrop_Click(object sender, EventArgs e)
    {
        this.UpdateStudentStatus(School.EStudentStatus.eActive);
    }

    /// <summary>
    /// Menu-bar path: the class comes from SelectClass, and the keyed overload does the work.
    /// </summary>
    private void UpdateClass(School.EClassStatus inStatus)
    {
        // Select the class.
        PrimaryKey xClassKey = this.SelectClass();
        if (xClassKey == null)
        {
            return;
        }

        this.UpdateClass(inStatus, xClassKey);
    }

    /// <summary>
    /// Asks for confirmation, writes the class status, records the matching event, and rebuilds the
    /// dropdown and tabs. Answering No changes nothing.
    /// </summary>
    private void UpdateClass(School.EClassStatus inStatus, PrimaryKey inKey)
    {
        // Just to make sure.
        if (MessageBox.Show(this, "Are you sure you want to change this class' status?", "Change Status?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
        {
            return;
        }

        string xQuery = "UPDATE aca_classes SET Status=@Status WHERE " + PrimaryKey.WhereClause;

        NonQuery xNQ = new NonQuery(mConnMgr, xQuery);
        inKey.AddWhereParms(xNQ);
        xNQ.AddInputParameter("@Status", (int)inStatus);
        xNQ.Run();
        xNQ.Close();

        // First get our event type to create.
        School.EAcademyEvents xEvent = School.EAcademyEvents.eNone;
        // Statuses without a case leave eNone as the event type.
        switch (inStatus)
        {
            case School.EClassStatus.eCancelled:
                xEvent = School.EAcademyEvents.eClassCancelled;
                break;
            case School.EClassStatus.eCompleted:
                xEvent = School.EAcademyEvents.eClassCompleted;
                break;
            case School.EClassStatus.eEnrollmentClosed:
                xEvent = School.EAcademyEvents.eClassClosed;
                break;
            case School.EClassStatus.eInProgress:
                xEvent = School.EAcademyEvents.eClassInProgress;
                break;
            case School.EClassStatus.eOpen:
                xEvent = School.EAcademyEvents.eClassOpened;
                break;
        }

        Event xEv = new Event(xEvent, inKey);
        xEv.Save(this.mConnMgr);

        LoadClasses(null);
    }

    private void mi_CloseClass_Click(object sender, EventArgs e)
    {
        this.UpdateClass(School.EClassStatus.eEnrollmentClosed);
    }

    private void mi_CompleteClass_Click(object sender, EventArgs e)
    {
        this.UpdateClass(School.EClassStatus.eCompleted);
    }

    private void mi_CancelClass_Click(object sender, EventArgs e)
    {
        this.UpdateClass(School.EClassStatus.eCancelled);
    }
    /// <summary>
    /// Context-menu path, used only when exactly one row is selected. The class is the header row's
    /// class, or for a student row the class linked through ClassInfo.
    /// </summary>
    private void mi_CMCloseClass_Click(object sender, EventArgs e)
    {
        if (CurrentListView.SelectedItems.Count != 1)
        {
            return;
        }

        PKListItem<SClassInfo> xClassItem = CurrentListView.SelectedItems[0] as PKListItem<SClassInfo>;
        if ((xClassItem != null) && (xClassItem.Data != null))
        {
            this.UpdateClass(School.EClassStatus.eEnrollmentClosed, xClassItem.Data.ClassKey);
            return;
        }

        PKListItem<SStudentInfo> xStudentInfo = CurrentListView.SelectedItems[0] as PKListItem<SStudentInfo>;
        if ((xStudentInfo != null) && (xStudentInfo.Data != null))
        {
            this.UpdateClass(School.EClassStatus.eEnrollmentClosed, xStudentInfo.Data.ClassInfo.ClassKey);
            return;
        }
    }
    /// <summary>
    /// Uses the same single-row rule as closing, applied to marking the class completed.
    /// </summary>
    private void mi_CMCompleteClass_Click(object sender, EventArgs e)
    {
        if (CurrentListView.SelectedItems.Count != 1)
        {
            return;
        }

        PKListItem<SClassInfo> xClassItem = CurrentListView.SelectedItems[0] as PKListItem<SClassInfo>;
        if ((xClassItem != null) && (xClassItem.Data != null))
        {
            this.UpdateClass(School.EClassStatus.eCompleted, xClassItem.Data.ClassKey);
            return;
        }

        PKListItem<SStudentInfo> xStudentInfo = CurrentListView.SelectedItems[0] as PKListItem<SStudentInfo>;
        if ((xStudentInfo != null) && (xStudentInfo.Data != null))
        {
            this.UpdateClass(School.EClassStatus.eCompleted, xStudentInfo.Data.ClassInfo.ClassKey);
            return;
        }
    }
    /// <summary>
    /// Uses the same single-row rule, marking the class cancelled.
    /// </summary>
    private void mi_CMCancelClass_Click(object sender, EventArgs e)
    {
        if (CurrentListView.SelectedItems.Count != 1)
        {
            return;
        }

        PKListItem<SClassInfo> xClassItem = CurrentListView.SelectedItems[0] as PKListItem<SClassInfo>;
        if ((xClassItem != null) && (xClassItem.Data != null))
        {
            this.UpdateClass(School.EClassStatus.eCancelled, xClassItem.Data.ClassKey);
            return;
        }

        PKListItem<SStudentInfo> xStudentInfo = CurrentListView.SelectedItems[0] as PKListItem<SStudentInfo>;
        if ((xStudentInfo != null) && (xStudentInfo.Data != null))
        {
            this.UpdateClass(School.EClassStatus.eCancelled, xStudentInfo.Data.ClassInfo.ClassKey);
            return;
        }
    }

    /// <summary>
    /// Menu-bar open: the class is picked with SelectClass.
    /// </summary>
    private void mi_OpenClass_Click(object sender, EventArgs e)
    {
        this.UpdateClass(School.EClassStatus.eOpen);
    }
    /// <summary>
    /// Uses the same single-row rule as the other context handlers, reopening the class.
    /// </summary>
    private void mi_CMOpenClass_Click(object sender, EventArgs e)
    {
        if (CurrentListView.SelectedItems.Count != 1)
        {
            return;
        }

        PKListItem<SClassInfo> xClassItem = CurrentListView.SelectedItems[0] as PKListItem<SClassInfo>;
        if ((xClassItem != null) && (xClassItem.Data != null))
        {
            this.UpdateClass(School.EClassStatus.eOpen, xClassItem.Data.ClassKey);
            return;
        }

        PKListItem<SStudentInfo> xStudentInfo = CurrentListView.SelectedItems[0] as PKListItem<SStudentInfo>;
        if ((xStudentInfo != null) && (xStudentInfo.Data != null))
        {
            this.UpdateClass(School.EClassStatus.eOpen, xStudentInfo.Data.ClassInfo.ClassKey);
            return;
        }
    }
    /// <summary>
    /// Prints a roster for the class whose header row is the single selected row; a selected
    /// student row makes it return at once. Two Yes/No/Cancel prompts decide whether comments and
    /// dropped students are included, and Cancel on either one stops.
    /// </summary>
    private void mi_PrintRoster_Click(object sender, EventArgs e)
    {
        if (CurrentListView.SelectedItems.Count != 1)
        {
            return;
        }

        PKListItem<SClassInfo> xClassItem = CurrentListView.SelectedItems[0] as PKListItem<SClassInfo>;
        if (xClassItem == null)
        {
            return;
        }

        // See whether to include comments or not.
        DialogResult xResult = MessageBox.Show(this, "Do you want to include the comments for each student on this roster?", "Roster Options", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        if (xResult == DialogResult.Cancel)
        {
            return;
        }

        // Without comments the column is still selected, as NULL AS Comments, so the report
        // receives the same columns either way.
        string xCommentsReport = xResult == DialogResult.Yes ? "aca_students.Comments" : "NULL AS Comments";

        // See whether to include dropped students
        xResult = MessageBox.Show(this, "Do you want to include dropped students on this roster?", "Roster Options", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
        if (xResult == DialogResult.Cancel)
        {
            return;
        }

        // No adds a filter that excludes enrollment rows with Status 20; Yes adds nothing.
        string xDroppedStudents = xResult == DialogResult.Yes ? "" : " AND aca_students.Status!=20";

        string xQuery = "SELECT employees.LastName, employees.FirstName, " + xCommentsReport + ", aca_students.Status,aca_classes.Name AS ClassName, aca_classes.StartDate, aca_classes.EndDate, Instructor.FirstName AS InstFName, Instructor.LastName AS InstLName"
            + " FROM aca_students LEFT JOIN employees ON aca_students.FK_Employees=employees.PK_Index"
            + " LEFT JOIN aca_classes ON aca_classes.PK_Index=aca_students.FK_Classes"
            + " LEFT JOIN aca_instructors ON aca_classes.FK_Instructors=aca_instructors.PK_Index"
            + " LEFT JOIN employees AS Instructor ON aca_instructors.FK_Employees=Instructor.PK_Index"
            + " WHERE aca_students.FK_Classes=@FK_Classes" + xDroppedStudents + " ORDER BY LastName, FirstName";
        Query xQ = new Query(mConnMgr, xQuery, "aca_students", false);
        xQ.AddInputParameter("@FK_Classes", xClassItem.Data.ClassKey);
        DataTable xTable = xQ.Run();
        xQ.Close();

        // Create a report proxy for the data provided.
        HQ.Reports.ReportProxy xRP = new HQ.Reports.ReportProxy("Roster", xTable, mConnMgr, true, null, null);
        
        // Get the printer to print to.
        Printer? xPrinter = Printer.GetPrinter("ClassRosterPrinter", "You have not selected a printer for printing class rosters.");
        
        // Make sure we have one, and then call the funciton that prepares everythign to print.
        if (xPrinter == null) { return; }
        // If either printer lookup returns null, the method ends before anything prints or any
        // event is saved.
        xPrinter = xPrinter.PrepareToPrint("ClassRosterPrinter", "Class Roster", "Print Class Roster");
        
        if (xPrinter == null) { return; }
        xPrinter.SetupReport(xRP);
        
        xRP.PrintToPrinter(1, true, 1, 999);
        
        // Record the event.
        Event xEvent = new Event(School.EAcademyEvents.eRosterPrinted, xClassItem.Data.ClassKey);
        // The roster event is saved only after PrintToPrinter returns.
        xEvent.Save(mConnMgr);

        xRP.Dispose();
    }
    /// <summary>
    /// Handler for Show Drops, whose CheckOnClick toggles Checked. The full reload lets CreateTab
    /// apply the new state. LoadData rebuilds the dropdown with no class to pre-check, so checks
    /// come back only for mCurInstructor's classes.
    /// </summary>
    private void toolStripButton1_Click(object sender, EventArgs e)
    {
        LoadData();
    }

    #endregion  // Toolbar Handlers

    private void tb_StartClass_Click(object sender, EventArgs e)
    {
        TabPage xTP = tc_MainControl.SelectedTab;
        if (xTP == null)
        {
            return;
        }

        SClassInfo tp;
        // CreateTab stores each tab's SClassInfo in Tag. The as cast yields null for any tab
        // without one.
        tp = xTP.Tag as SClassInfo;
    }
}
