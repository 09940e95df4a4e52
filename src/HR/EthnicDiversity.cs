/*
 * Builds an on-screen worksheet that counts employees, applicants, hires and terminations by EEO
 * category (row blocks) and by race and gender (column groups), and can compare each share with
 * census percentages entered per division. CreateTable lays out the TableLayoutPanel grid from the
 * race and eeocategories tables and records in ColMap and RowMap which grid cells belong to which
 * race and category. LoadData pulls every employee and applicant row once, Compute tallies them
 * into mData and mPeople by grid row and column, and ReportData writes the tallies into labels and
 * census text boxes. Date, division and option changes rerun only Compute, while the two layout
 * options rebuild the grid and reload the data. Census figures are read from and written to
 * eeocensusdata.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using HQ.App;
using HQ.Reports;

namespace HQ.HR;

public class EthnicDiversity : Form
{
    /// <summary>
    /// How Compute decides who counts on the Employees rows. eAtEnd is listed first, so the field's
    /// default value matches the menu item the designer marks as checked.
    /// </summary>
    enum EEmpOptions
    {
        eAtEnd,
        eAtStart,
        eDuring
    }

    /// <summary>
    /// The explicit values are written to and matched against the ColumnType column of
    /// eeocensusdata, so they must not be renumbered.
    /// </summary>
    enum EColumnType
    {
        eTotal=0,
        eMale=1,
        eFemale=2
    }

    /// <summary>
    /// Three consecutive grid columns (Total, Male, Female) for one race group. Key is null only
    /// for the leading Totals group, and Compute and ReportData find that group by its null key.
    /// </summary>
    class ColMap
    {
        public PrimaryKey  Key      { get; set; }
        public int         TotalColumn    { get; set; }
        public int         MaleColumn    { get; set; }
        public int         FemaleColumn    { get; set; }
    }

    /// <summary>
    /// Grid rows of one EEO category block. Key is null only for the closing Totals block. The
    /// census-related rows stay 0 when census mode is off, and since row 0 is a header row,
    /// ReportData treats 0 as "no such row".
    /// </summary>
    class RowMap
    {
        public PrimaryKey  Key      { get; set; }
        public int         EmpRow   { get; set; }
        public int         AppRow   { get; set; }
        public int         HireRow  { get; set; }
        public int         TermRow  { get; set; }
        public int         CensusRow  { get; set; }
        public int         EmpDeltaRow  { get; set; }
        public int         AppDeltaRow  { get; set; }
        public int         HiresDeltaRow  { get; set; }
    }

    /// <summary>
    /// One employees row kept in a grid cell's list so that ShowPeople can list the people behind a
    /// count.
    /// </summary>
    class SPerson
    {
        public PrimaryKey    Key { get; set; }
        public string       EmployeeID { get; set; }
        public string       FirstName { get; set; }
        public string       LastName { get; set; }

        public SPerson(DataRow row)
        {
            Key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
            EmployeeID = row["EmployeeID"] as string;
            FirstName = row["FirstName"] as string;
            LastName = row["LastName"] as string;
        }
    }

    /// <summary>
    /// Database connection passed to every Query and NonQuery this form runs.
    /// </summary>
    ConnMgr                             mConnMgr;
    EEmpOptions                         mEmpOptions;
    /// <summary>
    /// When true, the Applicants rows count applicants whose Classification is 100 and whose status
    /// is active, instead of those who applied within the period.
    /// </summary>
    bool                                mShowCurApplicants;
    /// <summary>
    /// One RowMap per shown category, in display order, with the Totals block last.
    /// </summary>
    List<RowMap>                        mEEOCats;
    /// <summary>
    /// One ColMap per column group, with Totals first and then the races in SortOrder. Rebuilt by
    /// LoadHeaderData and filled by the first CreateHeaderRows call.
    /// </summary>
    List<ColMap>                        mRaces;
    /// <summary>
    /// Selected division. Null means all divisions: Compute then keeps every row, census boxes are
    /// disabled and the printout says "All Divisions".
    /// </summary>
    PrimaryKey                          mDivision;
    string                              mDivisionName;
    DateTime                            mEndDate;
    DateTime                            mStartDate;

    /// <summary>
    /// Employee and applicant rows for every division, loaded once. Division, date and option
    /// changes filter this cached table again rather than querying.
    /// </summary>
    DataTable                           mDataTable;
    /// <summary>
    /// Census values for every division. FindOneCensus filters them by mDivision and column type.
    /// </summary>
    DataTable                           mCensusData;
    /// <summary>
    /// Tally per grid cell, indexed [row, column] of tl_Data, so its size must follow the grid
    /// built before Compute runs.
    /// </summary>
    int[,]                              mData;
    /// <summary>
    /// People behind each tally in mData, with the same indexes. A cell stays null until AddPerson
    /// first adds to it.
    /// </summary>
    List<SPerson> [,]                   mPeople;

    private System.ComponentModel.IContainer components;
    private ToolStripContainer toolStripContainer1;
    private TableLayoutPanel tl_Data;
    private ToolStrip toolStrip1;
    private ToolStripButton b_Dates;
    private ToolStripLabel l_Dates;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripDropDownButton cb_Division;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripButton b_OrigReport;
    private ToolStripDropDownButton cb_Options;
    private ToolStripMenuItem employeesAtStartOfPeriodToolStripMenuItem;
    private ToolStripMenuItem employeesAtEndOfPeriodToolStripMenuItem;
    private ToolStripMenuItem employeesDuringPeriodToolStripMenuItem;
    private ToolStripSeparator toolStripMenuItem1;
    private ToolStripMenuItem applicantsDuringPeriodToolStripMenuItem;
    private ToolStripMenuItem currentApplicantPoolToolStripMenuItem;
    private ToolStripButton b_SaveCensus;
    private Label l_Col2Label;
    private Label l_Col1Label;
    private ToolStripButton b_Print;
    private ToolStripSeparator toolStripMenuItem2;
    private ToolStripMenuItem mi_ShowAllEEOCats;
    private ToolStripMenuItem mi_UseCensus;
    private ToolStripSeparator toolStripSeparator3;

    /// <summary>
    /// Sets the default period to the year ending today. SetDates calls Compute before any data is
    /// loaded, and Compute returns at once because mDataTable is still null; the real first tally
    /// happens inside CreateTable(true).
    /// </summary>
    public EthnicDiversity(ConnMgr inConnMgr)
    {
        InitializeComponent();
        mConnMgr = inConnMgr;
        LoadDivisions();
        mEndDate = DateTime.Today;
        mStartDate = mEndDate.AddYears(-1);
        SetDates(mStartDate, mEndDate);
        CreateTable(true);
    }

    private void LoadDivisions()
    {
        // Fills the division drop-down, hooks HandleDivision to its items and receives the
        // initially selected division into mDivision.
        Division.LoadDivisions(mConnMgr, cb_Division, true, HandleDivision, out mDivision);
    }

    /// <summary>
    /// Makes the division menu act like a radio group: every item is unchecked and then the clicked
    /// one is checked. It then recounts from the cached data, because mDataTable already holds all
    /// divisions.
    /// </summary>
    protected void HandleDivision(object sender, EventArgs e)
    {
        var i = sender as NORDADEXMenuItem;
        if (i == null) 
            return;

        foreach (var obj in cb_Division.DropDownItems)
        {
            var di = obj as NORDADEXMenuItem;
            if (di != null) 
                di.Checked = false;
        }
        i.Checked = true;
        mDivision = i.Key;
        mDivisionName = i.Text;

        Compute();
    }

    private void CreateTable(bool inForceLoad)
    {
        //
        //  Create a new control because we want the sizes to shrink if there are fewer races
        //  and we want them to grow in size if there are more - this does both if we have
        //  a fresh control
        //
        if (tl_Data.Controls.Count > 2)
        {
            // The replacement copies the old panel's look and GrowStyle. Its first two columns are
            // 100 pixels wide for the category and row labels, and FixUpStyles later overwrites
            // the styles from index 2 on.
            var tl_new = new TableLayoutPanel
                         {
                             Anchor = tl_Data.Anchor,
                             AutoScroll = true,
                             BackColor = tl_Data.BackColor,
                             CellBorderStyle = tl_Data.CellBorderStyle,
                             ColumnCount = 10, 
                             GrowStyle = tl_Data.GrowStyle, 
                             Location = tl_Data.Location,
                             Name = "tl_Data", 
                             Size = tl_Data.Size, 
                             TabIndex = 0
                         };
            tl_new.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            tl_new.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            tl_new.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            tl_new.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            tl_new.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            tl_new.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            tl_new.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            tl_new.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            tl_new.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            tl_new.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 363F));

            // The new panel is added before the old one is removed, and the field is pointed at it
            // so that every later method draws into the new grid.
            tl_Data.Parent.Controls.Add(tl_new);
            tl_Data.Parent.Controls.Remove(tl_Data);

            tl_Data = tl_new;
        }
        // The grid is hidden and its layout suspended while hundreds of labels are added, and
        // shown again only after ReportData has filled it.
        tl_Data.Visible = false;
        tl_Data.SuspendLayout();
        var dt = LoadHeaderData();
        CreateHeaderRows(dt);
        // LoadHeaderData cleared every control, including these two designer labels, so they are
        // put back in the top-left corner cells.
        tl_Data.Controls.Add(l_Col1Label, 0, 0);
        tl_Data.Controls.Add(l_Col2Label, 1, 0);
        FixUpStyles();
        // Category blocks are built after FixUpStyles, because each block after the first repeats
        // the header rows and needs the columns that the first header pass created.
        LoadEEOCCats(dt);
        // Census data must be loaded before ReportData, which reads it through FindOneCensus.
        // LoadData is told not to report so that ReportData below runs only once.
        LoadCensus(inForceLoad);
        
        LoadData(false, inForceLoad);

        ReportData();
        tl_Data.ResumeLayout();
        tl_Data.Visible = true;
    }

    /// <summary>
    /// Resets the grid to two label columns and no rows and starts a new mRaces list, so that the
    /// next CreateHeaderRows call creates every column group afresh. Returns the non-deprecated
    /// races in display order.
    /// </summary>
    private DataTable LoadHeaderData()
    {
        tl_Data.Controls.Clear();
        tl_Data.RowCount = 0;
        tl_Data.ColumnCount = 2;

        mRaces = new List<ColMap>();
        string query = "SELECT PK_Index, Descr FROM race " +
            "WHERE Deprecated=@Deprecated " +
            "ORDER BY SortOrder, Descr";
        Query sql = new Query(mConnMgr, query, "race", false);
        sql.AddInputParameter("@Deprecated", false);
        DataTable table = sql.Run();
        sql.Close();

        return table;
    }

    /// <summary>
    /// Adds two header rows: group names above Total/Male/Female captions. The Totals group always
    /// comes first, followed by one group per race. With three races the groups take columns 2–4,
    /// 5–7, 8–10 and 11–13.
    /// </summary>
    private void CreateHeaderRows(DataTable dt)
    {
        int     nextCol = 2;
        int     nextRow = tl_Data.RowCount;

        tl_Data.RowCount = tl_Data.RowCount + 2;
        SetupColumns("Totals", null, nextRow, ref nextCol);
        foreach (DataRow row in dt.Rows)
            SetupColumns(row["Descr"] as string, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), nextRow, ref nextCol);
    }

    /// <summary>
    /// Sets every data column to 75 pixels and then appends one extra 1-pixel column. For three
    /// races, columns 2–13 become 75 pixels and column 14 is added, giving ColumnCount 15.
    /// </summary>
    private void FixUpStyles()
    {
        for (int i = 2; i < tl_Data.ColumnCount; i++)
        {
            var c = new ColumnStyle(SizeType.Absolute, 75f);
            if (tl_Data.ColumnStyles.Count <= i)
            {
                tl_Data.ColumnStyles.Add(c);
            }
            else
            {
                tl_Data.ColumnStyles[i] = c;
            }
        }

        tl_Data.ColumnCount = tl_Data.ColumnCount + 1;
        tl_Data.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 1f));
    }

    /// <summary>
    /// A group is created only when ioNextCol has reached ColumnCount, which is true only on the
    /// first header pass. Later passes for the next category blocks find the existing ColMap by key
    /// and throw if none matches, so every pass must get the same race list.
    /// </summary>
    private void SetupColumns(string inName, PrimaryKey inKey, int inNextRow, ref int ioNextCol)
    {
        var     row = inNextRow;
        var     startCol = ioNextCol;
        bool    create = ioNextCol == tl_Data.ColumnCount;

        // tl_Data uses a FixedSize GrowStyle, so columns must exist before labels are placed in
        // them.
        if (create)
            tl_Data.ColumnCount = tl_Data.ColumnCount + 3;
        Label l = new Label();
        l.Text = inName;
        l.TextAlign = ContentAlignment.MiddleCenter;
        l.Font = l_Col1Label.Font;
        l.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
        tl_Data.Controls.Add(l, startCol, row);
        // The group name spans its three columns, so only the cell at startCol holds it; the other
        // two cells in that row stay empty.
        tl_Data.SetColumnSpan(l, 3);
        row++;
        ColMap col = null;
        if (create)
        {
            col = new ColMap();
            col.Key = inKey;
            mRaces.Add(col);
        }
        else
        {
            foreach (ColMap map in mRaces)
            {
                if (map.Key == inKey)
                {
                    col = map;
                    break;
                }
            }
            if (col == null)
                throw new Exception("Could not map column!");
        }
        // Column indexes are assigned again on every pass, but they come out the same because each
        // pass starts at column 2 with the same race order.
        col.TotalColumn = startCol;
        l = new Label();
        l.Text = "Total";
        l.TextAlign = ContentAlignment.MiddleCenter;
        l.Font = l_Col1Label.Font;
        tl_Data.Controls.Add(l, startCol++, row);
        col.MaleColumn = startCol;
        l = new Label();
        l.Text = "Male";
        l.TextAlign = ContentAlignment.MiddleCenter;
        l.Font = l_Col1Label.Font;
        tl_Data.Controls.Add(l, startCol++, row);
        col.FemaleColumn = startCol;
        l = new Label();
        l.Text = "Female";
        l.TextAlign = ContentAlignment.MiddleCenter;
        l.Font = l_Col1Label.Font;
        tl_Data.Controls.Add(l, startCol++, row);
        ioNextCol = startCol;
    }

    /// <summary>
    /// Shows a category only if at least one title refers to it, unless "show all" is checked.
    /// Every block after the first is preceded by its own copy of the header rows, and a Totals
    /// block without census rows closes the grid.
    /// </summary>
    private void LoadEEOCCats(DataTable headerDT)
    {

        mEEOCats = new List<RowMap>();
        string query = "SELECT eeocategories.PK_Index, eeocategories.Descr," +
            "(SELECT COUNT(*) FROM titles WHERE titles.FK_EEOCategory=eeocategories.PK_Index) AS TitleCount " +
            "FROM eeocategories " +
            "ORDER BY eeocategories.SortOrder, eeocategories.Descr";
        Query sql = new Query(mConnMgr, query, "eeocategories", false);
        DataTable table = sql.Run();
        sql.Close();

        bool    first = true;
        foreach (DataRow row in table.Rows)
        {
            if (mi_ShowAllEEOCats.Checked || Query.ExtractInt64(row, "TitleCount") != 0)
            {
                if (first)
                    first = false;
                else
                    CreateHeaderRows(headerDT);
                SetupRows(row["Descr"] as string, new PrimaryKey(row, PrimaryKey.EOwner.eUnknown), mi_UseCensus.Checked);
            }
        }

        CreateHeaderRows(headerDT);
        SetupRows("Totals", null, false);
        // One spare row is added at the bottom after the Totals block.
        tl_Data.RowCount = tl_Data.RowCount + 1;
    }

    /// <summary>
    /// Adds four rows (Employees, Applicants, Hires, Terminations), or eight when census is used
    /// (Census and three delta rows). The category name shares the first row's cell in column 0.
    /// For example, the first block after the header starts at row 2: Employees 2, Applicants 3,
    /// Hires 4, Terminations 5, and then Census 6 through Hires Delta 9.
    /// </summary>
    private void SetupRows(string inName, PrimaryKey inKey, bool inUseCensus)
    {
        var     row = tl_Data.RowCount;
        var     col = 0;

        // All four rows are reserved before any label is placed, because the grid does not grow by
        // itself.
        tl_Data.RowCount = tl_Data.RowCount + 4;
        Label l = new Label();
        l.Text = inName;
        l.TextAlign = ContentAlignment.MiddleLeft;
        l.Font = l_Col1Label.Font;
        tl_Data.Controls.Add(l, col, row);
        col++;
        RowMap map = new RowMap();
        map.Key = inKey;
        mEEOCats.Add(map);
        map.EmpRow = row;
        l = new Label();
        l.Text = "Employees";
        l.TextAlign = ContentAlignment.MiddleLeft;
        l.Font = l_Col1Label.Font;
        tl_Data.Controls.Add(l, col, row++);
        map.AppRow = row;
        l = new Label();
        l.Text = "Applicants";
        l.TextAlign = ContentAlignment.MiddleLeft;
        l.Font = l_Col1Label.Font;
        tl_Data.Controls.Add(l, col, row++);
        map.HireRow = row;
        l = new Label();
        l.Text = "Hires";
        l.TextAlign = ContentAlignment.MiddleLeft;
        l.Font = l_Col1Label.Font;
        tl_Data.Controls.Add(l, col, row++);
        map.TermRow = row;
        l = new Label();
        l.Text = "Terminations";
        l.TextAlign = ContentAlignment.MiddleLeft;
        l.Font = l_Col1Label.Font;
        tl_Data.Controls.Add(l, col, row++);
        if (!inUseCensus) 
            return;

        tl_Data.RowCount = tl_Data.RowCount + 4;
        map.CensusRow = row;
        l = new Label();
        l.Text = "Census";
        l.TextAlign = ContentAlignment.MiddleLeft;
        l.Font = l_Col1Label.Font;
        tl_Data.Controls.Add(l, col, row++);
        map.EmpDeltaRow = row;
        l = new Label();
        l.Text = "Emps Delta";
        l.TextAlign = ContentAlignment.MiddleLeft;
        l.Font = l_Col1Label.Font;
        tl_Data.Controls.Add(l, col, row++);
        map.AppDeltaRow = row;
        l = new Label();
        l.Text = "Apps Delta";
        l.TextAlign = ContentAlignment.MiddleLeft;
        l.Font = l_Col1Label.Font;
        tl_Data.Controls.Add(l, col, row++);
        map.HiresDeltaRow = row;
        l = new Label();
        l.Text = "Hires Delta";
        l.TextAlign = ContentAlignment.MiddleLeft;
        l.Font = l_Col1Label.Font;
        tl_Data.Controls.Add(l, col, row++);
    }

    /// <summary>
    /// Creates a cell's list on first use so that only cells that have people carry a list.
    /// </summary>
    private void AddPerson(SPerson person, int inRow, int inColumn)
    {
        if (mPeople[inRow, inColumn] == null)
            mPeople[inRow, inColumn] = new List<SPerson>();
        mPeople[inRow, inColumn].Add(person);
    }

    private void LoadData(bool inShowReport, bool inForceLoad = false)
    {
        // Queries only on the first call or when forced; otherwise the cached table and the tally
        // already on screen stay as they are.
        if ((mDataTable != null ) && (! inForceLoad))
            return;

        // The LEFT JOIN keeps people without a title; their FK_EEOCategory comes back null and
        // Compute maps it to a fixed fallback key.
        string query = "SELECT AppDate, HireDate, TermDate, Classification, Status, Race, Gender, FK_EEOCategory," +
            "EmployeeID, FirstName, LastName, employees.PK_Index, employees.FK_Divisions " +
            "FROM employees LEFT JOIN titles ON employees.FK_Titles=titles.PK_Index " +
            "WHERE Classification=@Employee OR Classification=@Applicant";
        Query sql = new Query(mConnMgr, query, "employees", false);
        sql.AddInputParameter("@Employee", 200);
        sql.AddInputParameter("@Applicant", 100);
        mDataTable = sql.Run();
        sql.Close();

        Compute(inShowReport);
    }

    /// <summary>
    /// Tallies the cached rows into fresh arrays sized to the current grid. It relies on the grid
    /// already being built, because it locates the Totals column group and the Totals row block
    /// through their null keys.
    /// </summary>
    private void Compute(bool inShowReport = true)
    {
        if (mDataTable == null)
            return;

        mData = new int[tl_Data.RowCount,tl_Data.ColumnCount];
        mPeople = new List<SPerson>[tl_Data.RowCount,tl_Data.ColumnCount];

        PrimaryKey  eeo_null = new PrimaryKey(9, PrimaryKey.EOwner.eUnknown);
        PrimaryKey  race_null = new PrimaryKey(1, PrimaryKey.EOwner.eUnknown);
        ColMap tcol = null;
        RowMap trow = null;

        foreach (ColMap map in mRaces)
        {
            if (map.Key == null)
            {
                tcol = map;
                break;
            }
        }
        foreach (RowMap map in mEEOCats)
        {
            if (map.Key == null)
            {
                trow = map;
                break;
            }
        }

        foreach (DataRow row in mDataTable.Rows)
        {
            // Keeps every row when no division is selected, and otherwise only rows whose
            // FK_Divisions matches mDivision.
            if (mDivision == null || !(mDivision != (long) row["FK_Divisions"]))
            {
	            ColMap  col = null;
	            // A null race or category is replaced by a fixed key. A row whose race or category
	            // matches no group or block on screen, such as a hidden category, is skipped
	            // entirely.
	            PrimaryKey  colKey = row.IsNull("Race") ? race_null : new PrimaryKey(Convert.ToInt64(row["Race"]),PrimaryKey.EOwner.eUnknown);
	            RowMap  foundRow = null;
	            PrimaryKey  rowKey = row.IsNull("FK_EEOCategory") ? eeo_null : new PrimaryKey(row, "FK_EEOCategory", PrimaryKey.EOwner.eUnknown);
	            foreach (ColMap map in mRaces)
	            {
	                if (map.Key == colKey)
	                {
	                    col = map;
	                    break;
	                }
	            }
	            foreach (RowMap map in mEEOCats)
	            {
	                if (map.Key == rowKey)
	                {
	                    foundRow = map;
	                    break;
	                }
	            }
	
	            if ((foundRow != null) && (col != null))
	            {
	                SPerson person = new SPerson(row);
	                // Only the first character of Gender is checked; any value other than 'M' is
	                // counted as female.
	                bool    isMale = (row["Gender"] as string)[0] == 'M';
	                // A hire within the period, both ends inclusive, is counted in four cells,
	                // each in its Total column and its gender column: its category and race, its
	                // category under Totals, the Totals block under Totals, and the Totals block
	                // under its race. One person therefore adds 1 to each of eight cells.
	                if (!row.IsNull("HireDate"))
	                {
	                    DateTime dt = (DateTime) row["HireDate"];
	
	                    if ((dt >= mStartDate) && (dt <= mEndDate))
	                    {
	                        AddPerson(person, foundRow.HireRow, col.TotalColumn);
	                        AddPerson(person, foundRow.HireRow, isMale ? col.MaleColumn : col.FemaleColumn);
	                        mData[foundRow.HireRow, col.TotalColumn]++;
	                        mData[foundRow.HireRow, isMale ? col.MaleColumn : col.FemaleColumn]++;
	                        AddPerson(person, foundRow.HireRow, tcol.TotalColumn);
	                        AddPerson(person, foundRow.HireRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn);
	                        mData[foundRow.HireRow, tcol.TotalColumn]++;
	                        mData[foundRow.HireRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn]++;
	                        AddPerson(person, trow.HireRow, tcol.TotalColumn);
	                        AddPerson(person, trow.HireRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn);
	                        mData[trow.HireRow, tcol.TotalColumn]++;
	                        mData[trow.HireRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn]++;
	                        AddPerson(person, trow.HireRow, col.TotalColumn);
	                        AddPerson(person, trow.HireRow, isMale ? col.MaleColumn : col.FemaleColumn);
	                        mData[trow.HireRow, col.TotalColumn]++;
	                        mData[trow.HireRow, isMale ? col.MaleColumn : col.FemaleColumn]++;
	                    }
	                }
	                if (!row.IsNull("TermDate"))
	                {
	                    DateTime dt = (DateTime) row["TermDate"];
	
	                    if ((dt >= mStartDate) && (dt <= mEndDate))
	                    {
	                        AddPerson(person, foundRow.TermRow, col.TotalColumn);
	                        AddPerson(person, foundRow.TermRow, isMale ? col.MaleColumn : col.FemaleColumn);
	                        mData[foundRow.TermRow, col.TotalColumn]++;
	                        mData[foundRow.TermRow, isMale ? col.MaleColumn : col.FemaleColumn]++;
	                        AddPerson(person, foundRow.TermRow, tcol.TotalColumn);
	                        AddPerson(person, foundRow.TermRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn);
	                        mData[foundRow.TermRow, tcol.TotalColumn]++;
	                        mData[foundRow.TermRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn]++;
	                        AddPerson(person, trow.TermRow, tcol.TotalColumn);
	                        AddPerson(person, trow.TermRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn);
	                        mData[trow.TermRow, tcol.TotalColumn]++;
	                        mData[trow.TermRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn]++;
	                        AddPerson(person, trow.TermRow, col.TotalColumn);
	                        AddPerson(person, trow.TermRow, isMale ? col.MaleColumn : col.FemaleColumn);
	                        mData[trow.TermRow, col.TotalColumn]++;
	                        mData[trow.TermRow, isMale ? col.MaleColumn : col.FemaleColumn]++;
	                    }
	                }
	                // In current-pool mode the AppDate is ignored except that it must be present,
	                // and the Classification and Status columns decide instead.
	                if (!row.IsNull("AppDate"))
	                {
	                    bool    keeper = false;
	                    DateTime dt = (DateTime) row["AppDate"];
	                    if (mShowCurApplicants)
	                    {
	                        int     classification = (int) (long) row["Classification"];
	                        Employee.EStatus status = (Employee.EStatus) (int) (long) row["Status"];
	                        keeper = (classification == 100) &&
	                            (status == Employee.EStatus.eActive);
	                    }
	                    else
	                        keeper = (dt >= mStartDate) && (dt <= mEndDate);
	                    if (keeper)
	                    {
                            AddPerson(person, foundRow.AppRow, col.TotalColumn);
                            AddPerson(person, foundRow.AppRow, isMale ? col.MaleColumn : col.FemaleColumn);
                            mData[foundRow.AppRow, col.TotalColumn]++;
                            mData[foundRow.AppRow, isMale ? col.MaleColumn : col.FemaleColumn]++;
                            AddPerson(person, foundRow.AppRow, tcol.TotalColumn);
                            AddPerson(person, foundRow.AppRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn);
                            mData[foundRow.AppRow, tcol.TotalColumn]++;
                            mData[foundRow.AppRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn]++;
                            AddPerson(person, trow.AppRow, tcol.TotalColumn);
                            AddPerson(person, trow.AppRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn);
                            mData[trow.AppRow, tcol.TotalColumn]++;
                            mData[trow.AppRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn]++;
                            AddPerson(person, trow.AppRow, col.TotalColumn);
                            AddPerson(person, trow.AppRow, isMale ? col.MaleColumn : col.FemaleColumn);
                            mData[trow.AppRow, col.TotalColumn]++;
                            mData[trow.AppRow, isMale ? col.MaleColumn : col.FemaleColumn]++;
	                    }
	                }
	                // Any row with a HireDate is tested for the Employees rows, whatever its
	                // Classification.
	                if (!row.IsNull("HireDate"))
	                {
	                    bool    keeper = false;
	                    DateTime hireDT = (DateTime) row["HireDate"];
	                    DateTime? termDT = row.IsNull("TermDate") ? null : (DateTime?) row["TermDate"];
	
	                    // A termination earlier than the hire is treated as no termination. A null
	                    // termDT compares false here, so it stays null.
	                    if (termDT < hireDT)
	                        termDT = null;
	                    // For example, take someone hired two months before the start and
	                    // terminated one month after it. eAtStart counts them (hired before the
	                    // start, still there at the start), eDuring counts them (their span
	                    // overlaps the period), and eAtEnd does not (terminated before the end).
	                    switch (mEmpOptions)
	                    {
	                        case EEmpOptions.eAtStart:
	                            keeper = (hireDT < mStartDate) && ((termDT == null) || (termDT >= mStartDate));
	                            break;
	                        case EEmpOptions.eAtEnd:
	                            keeper = (hireDT <= mEndDate) && ((termDT == null) || (termDT >= mEndDate));
	                            break;
	                        case EEmpOptions.eDuring:
	                            keeper = (hireDT <= mEndDate) && ((termDT == null) || (termDT >= mStartDate));
	                            break;
	                    }
	                    if (keeper)
	                    {
	                        AddPerson(person, foundRow.EmpRow, col.TotalColumn);
	                        AddPerson(person, foundRow.EmpRow, isMale ? col.MaleColumn : col.FemaleColumn);
	                        mData[foundRow.EmpRow, col.TotalColumn]++;
	                        mData[foundRow.EmpRow, isMale ? col.MaleColumn : col.FemaleColumn]++;
	                        AddPerson(person, foundRow.EmpRow, tcol.TotalColumn);
	                        AddPerson(person, foundRow.EmpRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn);
	                        mData[foundRow.EmpRow, tcol.TotalColumn]++;
	                        mData[foundRow.EmpRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn]++;
	                        AddPerson(person, trow.EmpRow, tcol.TotalColumn);
	                        AddPerson(person, trow.EmpRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn);
	                        mData[trow.EmpRow, tcol.TotalColumn]++;
	                        mData[trow.EmpRow, isMale ? tcol.MaleColumn : tcol.FemaleColumn]++;
	                        AddPerson(person, trow.EmpRow, col.TotalColumn);
	                        AddPerson(person, trow.EmpRow, isMale ? col.MaleColumn : col.FemaleColumn);
	                        mData[trow.EmpRow, col.TotalColumn]++;
	                        mData[trow.EmpRow, isMale ? col.MaleColumn : col.FemaleColumn]++;
	                    }
	                }
	            }
	        }
        }

        if (inShowReport)
            ReportData();
    }

    /// <summary>
    /// Looks up the double-clicked label's grid cell and lists the people tallied there. Empty
    /// cells open no dialog.
    /// </summary>
    private void ShowPeople(object sender, EventArgs e)
    {
        var l = sender as Control;
        if (l == null) 
            return;

        TableLayoutPanelCellPosition pos = tl_Data.GetPositionFromControl(l);
        List<SPerson> list = mPeople[pos.Row,pos.Column];
        if ((list == null) || (list.Count == 0))
            return;

        var dlg = new PKListDialog("Reported People",
                                     "These people make up the reported section");
        dlg.AddColumn("Last Name",150);
        dlg.AddColumn("First Name",100);
        dlg.AddColumn("Employee ID",75);
        foreach (var p in list)
        {
            var     items = new string[] {p.LastName, p.FirstName, p.EmployeeID};
            var     item = new PKListItem(p.Key, items);
            dlg.AddRow(item);
        }
        dlg.ShowDialog(this);
    }
    
    /// <summary>
    /// Writes the current tally into the grid, reusing controls already placed in a cell and
    /// creating missing ones. This lets Compute refresh the grid after date or option changes
    /// without rebuilding the layout.
    /// </summary>
    private void ReportData()
    {
        // Only labels created here get the double-click handler, so header and caption labels
        // never open the people list.
        Func<int,int,string,bool> CreateLabel = (r,c,v) =>
                                                {
                                                    Label l = (Label) tl_Data.GetControlFromPosition(c,r);
                                                    if (l == null)
                                                    {
                                                        l = new Label();
                                                        l.TextAlign = ContentAlignment.MiddleCenter;
                                                        l.DoubleClick += ShowPeople;
                                                        tl_Data.Controls.Add(l,c,r);
                                                    }
                                                    l.Text = v;
                                                    return true;
                                                };
        // Census boxes can be edited only when one division is selected, because census values are
        // stored per division.
        Func<int,int,string,TextBox> CreateTextBox = (r,c,v) =>
                                                {
                                                    TextBox tb = (TextBox) tl_Data.GetControlFromPosition(c,r);
                                                    if (tb == null)
                                                    {
                                                        tb = new TextBox();
                                                        tb.Enter += TextBoxEnter;
                                                        tb.Leave += CensusChanged;
                                                        tl_Data.Controls.Add(tb,c,r);
                                                    }
                                                    tb.Text = v;
                                                    tb.Enabled = (mDivision != null);
                                                    return tb;
                                                };
        // Formats one group's three cells in row r. Without a grand-total group the cells show
        // plain counts; otherwise each count also shows its share of the row's Totals count with
        // the P0 format. For example, 6 of a row total of 40 shows as 6 with 15 percent, and a
        // zero count shows as an empty string.
        Func<int,ColMap,ColMap,bool,bool> DoOne = (r,curcol,gtcol,inUseTotal) =>
                                                  {
                                                      if (r == 0)
                                                          return false;
                                                      int tot = gtcol == null ? 0 : mData[r,gtcol.TotalColumn];
                                                      int c = curcol.TotalColumn;
                                                      int val = mData[r,c];
                                                      string txt = (val == 0) ?
                                                          "" : (tot == 0) ? val.ToString() : $"{val} ({(double) val/tot:P0})";
                                                      if (inUseTotal)
                                                        CreateLabel(r,c,txt);
                                                      c = curcol.MaleColumn;
                                                      val = mData[r,c];
                                                      txt = (val == 0) ?
                                                          "" : (tot == 0) ? val.ToString() : $"{val} ({(double) val/tot:P0})";
                                                      CreateLabel(r,c,txt);
                                                      c = curcol.FemaleColumn;
                                                      val = mData[r,c];
                                                      txt = (val == 0) ?
                                                          "" : (tot == 0) ? val.ToString() : $"{val} ({(double) val/tot:P0})";
                                                      CreateLabel(r,c,txt);
                                                      return true;
                                                  };
        tl_Data.Visible = false;
        FloatingMessageBox dlg = new FloatingMessageBox("Ethnic Diversity", "Preparing Data...");

        dlg.Show(this);
        // Totals is the first entry in mRaces, so `last` is still null while the Totals group is
        // drawn (plain counts) and is that group for every race after it (counts with shares).
        foreach (RowMap row in mEEOCats)
        {
            ColMap last = null;
            foreach (ColMap col in mRaces)
            {
                DoOne(row.EmpRow,col,last,true);
                DoOne(row.AppRow,col,last,true);
                DoOne(row.HireRow,col,last,true);
                DoOne(row.TermRow,col,last,true);
                // Compute never adds anything to the delta rows, so these calls only ensure that
                // empty labels exist for ComputeCensus to fill. The Totals group gets no delta
                // label in its Total column.
                DoOne(row.EmpDeltaRow,col,last,(col.Key != null));
                DoOne(row.AppDeltaRow,col,last,(col.Key != null));
                DoOne(row.HiresDeltaRow,col,last,(col.Key != null));
                // CensusRow stays 0 when census mode is off, so this part is skipped.
                int r = row.CensusRow;
                if (r > 0)
                {
                    double val = 0;
                    // The Totals group has no census box in its Total column; its Male and Female
                    // shares are measured against the Totals group itself.
                    if (col.Key != null)
                    {
                        val = FindOneCensus(row,col,EColumnType.eTotal);
                        CreateTextBox(r,col.TotalColumn,val.ToString());
                        // Census entries are percentages, so 20 becomes 0.20 before the
                        // comparison.
                        ComputeCensus(val/100,col.TotalColumn,row,last);
                    }
                    val = FindOneCensus(row,col,EColumnType.eMale);
                    CreateTextBox(r,col.MaleColumn,val.ToString());
                    ComputeCensus(val/100,col.MaleColumn,row,last == null ? col : last);
                    val = FindOneCensus(row,col,EColumnType.eFemale);
                    CreateTextBox(r,col.FemaleColumn,val.ToString());
                    ComputeCensus(val/100,col.FemaleColumn,row,last == null ? col : last);
                }
                if (col.Key == null)
                    last = col;
            }
        }
        dlg.Close();
        tl_Data.Visible = true;

        //
        //  Set buttons
        //
        b_SaveCensus.Enabled = (mDivision != null) && (mi_UseCensus.Checked);
    }

    /// <summary>
    /// Selects the whole entry when a census box gains focus, so typing replaces the old value.
    /// </summary>
    private void TextBoxEnter(object sender, EventArgs e)
    {
        var tb = sender as TextBox;
        if (tb == null) 
            return;

        tb.SelectAll();
    }

    /// <summary>
    /// Runs when a census box loses focus. It finds the category whose census row holds the box and
    /// measures against the Totals group. Text that is not a number leaves the delta labels as they
    /// were.
    /// </summary>
    private void CensusChanged(object sender, EventArgs e)
    {
        var tb = sender as TextBox;
        if (tb == null) 
            return;
        RowMap  foundRow = null;
        ColMap  col = null;
        TableLayoutPanelCellPosition    pos = tl_Data.GetPositionFromControl(tb);
        foreach (RowMap map in mEEOCats)
        {
            if (map.CensusRow == pos.Row)
            {
                foundRow = map;
                break;
            }
        }
        foreach (ColMap map in mRaces)
        {
            if (map.Key == null)
            {
                col = map;
                break;
            }
        }
        if (foundRow == null)
            return;
        double census = 0;
        try
        {
            census = double.Parse(tb.Text)/100;
        }
        catch
        {
            return;
        }

        ComputeCensus(census,pos.Column, foundRow, col);
    }

    /// <summary>
    /// Fills the three delta labels below the census row in column c. For each of Employees,
    /// Applicants and Hires it compares the column's share of totalCol's total with the census
    /// share. For example, a total of 40, a count of 6 and a census of 0.20 give a share of 0.15, a
    /// delta of -5.0 percent and an expected count of round(8.0) = 8. Since 6 is below 8, the label
    /// shows the delta with (8) in dark red.
    /// </summary>
    private void ComputeCensus(double census, int c, RowMap censusRow, ColMap totalCol)
    {
        tl_Data.SuspendLayout();

        Label empL = tl_Data.GetControlFromPosition(c,censusRow.EmpDeltaRow) as Label;
        Label appL = tl_Data.GetControlFromPosition(c,censusRow.AppDeltaRow) as Label;
        Label hireL = tl_Data.GetControlFromPosition(c,censusRow.HiresDeltaRow) as Label;
        // A census value of zero, including a box left at 0, clears the deltas instead of showing
        // each share as a delta.
        if (census == 0)
        {
            if (empL != null) empL.Text = "";
            if (appL != null) appL.Text = "";
            if (hireL != null) hireL.Text = "";
        }
        else
        {
            try
            {
                double  tot = mData[censusRow.EmpRow,totalCol.TotalColumn];
                double  val = mData[censusRow.EmpRow,c];
                double  delta = ((tot == 0) ? 0.0 : val/tot) - census;
                double  count = Math.Round(tot*census);
                // Only shortfalls against an expected count of at least one are flagged, so a tiny
                // group whose expected count rounds to 0 is never shown in red.
                bool    isMinority = (val < count) && (count >= 1);
                empL.Text = isMinority ? $"{delta:P1} ({count:N0})" : $"{delta:P1}";
                Color   c2 = isMinority ? Color.DarkRed : Color.Black;
                if (empL.ForeColor != c2)
                    empL.ForeColor = c2;

                tot = mData[censusRow.AppRow,totalCol.TotalColumn];
                val = mData[censusRow.AppRow,c];
                delta = ((tot == 0) ? 0.0 : val/tot) - census;
                count = Math.Round(tot*census);
                isMinority = (val < count) && (count >= 1);
                appL.Text = isMinority ? $"{delta:P1} ({count:N0})" : $"{delta:P1}";
                c2 = isMinority ? Color.DarkRed : Color.Black;
                if (appL.ForeColor != c2)
                    appL.ForeColor = c2;

                tot = mData[censusRow.HireRow,totalCol.TotalColumn];
                val = mData[censusRow.HireRow,c];
                delta = ((tot == 0) ? 0.0 : val/tot) - census;
                count = Math.Round(tot*census);
                isMinority = (val < count) && (count >= 1);
                hireL.Text = isMinority ? $"{delta:P1} ({count:N0})" : $"{delta:P1}";
                c2 = isMinority ? Color.DarkRed : Color.Black;
                if (hireL.ForeColor != c2)
                    hireL.ForeColor = c2;
            }
            catch
            {
                empL.Text = "Err";
                appL.Text = "Err";
                hireL.Text = "Err";
            }
        }

        tl_Data.ResumeLayout();
    }

    private void b_Dates_Click(object sender, EventArgs e)
    {
        var     dlg = new GetTwoDates("Select the start and end dates:", "Start Date", mStartDate, "End Date:",mEndDate);

        if (dlg.ShowDialog(this) == DialogResult.Cancel)
            return;
        SetDates(dlg.Date1,dlg.Date2);
    }

    /// <summary>
    /// Changing the period recounts from the cached rows, because the date filters are applied in
    /// Compute, not in the query.
    /// </summary>
    private void SetDates(DateTime inStartDate, DateTime inEndDate)
    {
        mStartDate = inStartDate;
        mEndDate = inEndDate;
        l_Dates.Text = $"{mStartDate.ToShortDateString()}-{mEndDate.ToShortDateString()}";
        Compute();
    }

    private void b_OrigReport_Click(object sender, EventArgs e)
    {
        Employee.PrintEthnicDiversityReport(mConnMgr);
    }

    /// <summary>
    /// These three handlers make the employee options act as a radio group: each sets the mode,
    /// unchecks the other two and recounts.
    /// </summary>
    private void employeesAtStartOfPeriodToolStripMenuItem_Click(object sender, EventArgs e)
    {
        mEmpOptions = EEmpOptions.eAtStart;
        employeesAtEndOfPeriodToolStripMenuItem.Checked = false;
        employeesDuringPeriodToolStripMenuItem.Checked = false;
        Compute();
    }

    private void employeesAtEndOfPeriodToolStripMenuItem_Click(object sender, EventArgs e)
    {
        mEmpOptions = EEmpOptions.eAtEnd;
        employeesAtStartOfPeriodToolStripMenuItem.Checked = false;
        employeesDuringPeriodToolStripMenuItem.Checked = false;
        Compute();
    }

    private void employeesDuringPeriodToolStripMenuItem_Click(object sender, EventArgs e)
    {
        mEmpOptions = EEmpOptions.eDuring;
        employeesAtStartOfPeriodToolStripMenuItem.Checked = false;
        employeesAtEndOfPeriodToolStripMenuItem.Checked = false;
        Compute();
    }

    /// <summary>
    /// These two handlers switch the applicant rule between applications within the period and the
    /// current active pool, unchecking the other item.
    /// </summary>
    private void applicantsDuringPeriodToolStripMenuItem_Click(object sender, EventArgs e)
    {
        mShowCurApplicants = false;
        currentApplicantPoolToolStripMenuItem.Checked = false;
        Compute();
    }

    private void currentApplicantPoolToolStripMenuItem_Click(object sender, EventArgs e)
    {
        mShowCurApplicants = true;
        applicantsDuringPeriodToolStripMenuItem.Checked = false;
        Compute();
    }

    /// <summary>
    /// Saves one census box. A cell without a TextBox is skipped, which covers the Totals group's
    /// Total column and the Totals block, whose CensusRow of 0 points at a header row. An empty box
    /// saves 0; text that is not a number saves nothing.
    /// </summary>
    private void SaveOneCensus(NonQuery q, string sql, RowMap row, ColMap col, EColumnType colType)
    {
        int     c = 0;
        switch (colType)
        {
            case EColumnType.eTotal: c = col.TotalColumn; break;
            case EColumnType.eMale: c = col.MaleColumn; break;
            case EColumnType.eFemale: c = col.FemaleColumn; break;
        }
        TextBox tb = tl_Data.GetControlFromPosition(c,row.CensusRow) as TextBox;
        if (tb == null)
            return;
        double  val = 0;
        if (tb.Text.Length > 0)
        {
            try
            {
                 val = double.Parse(tb.Text);
            }
            catch
            {
                return;
            }
        }

        //
        //  Save census values
        //
        q.Reset(sql);
        q.AddInputParameter("@FK_Divisions", mDivision);
        // @RaceKey is filled from the RowMap key and @EEOCatKey from the ColMap key. FindOneCensus
        // matches the two columns the same way, so the pairing must stay the same in both methods.
        // A null key is stored as 0.
        q.AddInputParameter("@RaceKey", (row.Key == null) ? 0 : row.Key.Index);
        q.AddInputParameter("@EEOCatKey", (col.Key == null) ? 0 : col.Key.Index);
        q.AddInputParameter("@ColumnType", (int) colType);
        q.AddInputParameter("@Value", val);
        q.Run();        
    }

    /// <summary>
    /// Returns the stored census percentage for one cell of the selected division, or 0 when there
    /// is no division or no matching row. A stored key of 0 matches a null map key.
    /// </summary>
    private double FindOneCensus(RowMap row, ColMap col, EColumnType colType)
    {
        if (mDivision == null)
            return 0;

        foreach (DataRow dataRow in mCensusData.Rows)
        {
            if (!(mDivision != (long) dataRow["FK_Divisions"]) && ((byte) dataRow["ColumnType"] == (int) colType))
            {
                long    key = (long) dataRow["EEOCatKey"];
                if (((key == 0) && (col.Key == null)) || !(col.Key != key))
                {
                    key = (long) dataRow["RaceKey"];
                    if (((key == 0) && (row.Key == null)) || !(row.Key != key))
                        return (double) dataRow["Value"];
                }
            }
        }
        return 0;
    }

    private void b_SaveCensus_Click(object sender, EventArgs e)
    {
        if (MessageBox.Show(this,"Are you sure that you want to save the Census values?  This cannot be undone.",
            "Save Census Data",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2) == DialogResult.No)
            return;
        SaveCensus();        
    }

    /// <summary>
    /// Writes every box in every category and group through one reused NonQuery. REPLACE overwrites
    /// a row with the same unique key instead of adding a duplicate. mCensusData is not refreshed
    /// here; FindOneCensus sees the saved values only after the next forced LoadCensus.
    /// </summary>
    private void SaveCensus()
    {
        string  sql = "REPLACE eeocensusdata SET FK_Divisions=@FK_Divisions,RaceKey=@RaceKey, EEOCatKey=@EEOCatKey, ColumnType=@ColumnType, Value=@Value";
        NonQuery    q = new NonQuery(mConnMgr,sql);

        foreach (RowMap row in mEEOCats)
        {
            foreach (ColMap col in mRaces)
            {
                SaveOneCensus(q,sql,row,col,EColumnType.eTotal);
                SaveOneCensus(q,sql,row,col,EColumnType.eMale);
                SaveOneCensus(q,sql,row,col,EColumnType.eFemale);
            }
        }

        q.Close();
    }

    /// <summary>
    /// Loads census rows for all divisions; division filtering happens later in FindOneCensus.
    /// </summary>
    private void LoadCensus(bool inForceLoad = false)
    {
        if ((mCensusData == null) || inForceLoad)
        {
            string sql = "SELECT * FROM eeocensusdata";
            Query q = new Query(mConnMgr,sql,"eeocensusdata", false);
            mCensusData = q.Run();
            q.Close();
        }
    }

    private void b_Print_Click(object sender, EventArgs e)
    {
        //
        //  Snap shot the data
        //
        Rectangle r = tl_Data.DisplayRectangle;
        // DisplayRectangle of a scrolled panel has a negative origin; moving it to 0,0 gives a
        // bitmap of the whole scrollable grid.
        r.Offset(-1*r.X,-1*r.Y);
        Bitmap img = new Bitmap(r.Width,r.Height);

        //
        //  Set to a consistent width on the graphic
        //
        Rectangle r2 = tl_Data.Bounds;
        // The panel is enlarged to its full content size and given a white background for the
        // capture, then its bounds and color are restored.
        Color oldColor = tl_Data.BackColor;
        tl_Data.BackColor = Color.White;
        tl_Data.Bounds = tl_Data.DisplayRectangle;

        tl_Data.PerformLayout();
        tl_Data.DrawToBitmap(img,r);
        tl_Data.Bounds = r2;
        tl_Data.BackColor = oldColor;

        //
        //  Convert to a TIFF image
        //
        MemoryStream    stream = new MemoryStream();
        img.Save(stream,ImageFormat.Tiff);
        // The TIFF bytes become the Chart field of a one-row table, which the EthnicDiversityChart
        // report prints together with the division and the period.
        var     graph = stream.GetBuffer();
        stream.Close();
        img.Dispose();

        //
        //  Put it in a data table
        //
        DataTable dt = new DataTable("diversity");
        dt.Columns.Add("Division");
        dt.Columns.Add("StartDate",typeof(DateTime));
        dt.Columns.Add("EndDate",typeof(DateTime));
        dt.Columns.Add("Chart",typeof(byte[]));
        DataRow row = dt.NewRow();
        row["Division"] = (mDivision == null) ? "All Divisions" : mDivisionName;
        row["StartDate"] = mStartDate;
        row["EndDate"] = mEndDate;
        row["Chart"] = graph;
        dt.Rows.Add(row);
        ReportProxy report = new ReportProxy("EthnicDiversityChart",dt,mConnMgr,true,null);
        report.DisplayReport("Ethnic Diversity Worksheet");
    }

    /// <summary>
    /// Both layout options change which rows exist, so the whole grid is rebuilt and the employee
    /// and census data are reloaded.
    /// </summary>
    private void mi_ShowAllEEOCats_Click(object sender, EventArgs e)
    {
        CreateTable(true);
    }

    private void mi_UseCensus_Click(object sender, EventArgs e)
    {
        CreateTable(true);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// tl_Data starts out holding only the two corner labels, which is why CreateTable treats a
    /// panel with more than two controls as already built. Its FixedSize GrowStyle is why the row
    /// and column counts are raised before every add.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EthnicDiversity));
        this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
        this.tl_Data = new System.Windows.Forms.TableLayoutPanel();
        this.l_Col2Label = new System.Windows.Forms.Label();
        this.l_Col1Label = new System.Windows.Forms.Label();
        this.toolStrip1 = new System.Windows.Forms.ToolStrip();
        this.b_Dates = new System.Windows.Forms.ToolStripButton();
        this.l_Dates = new System.Windows.Forms.ToolStripLabel();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.cb_Division = new System.Windows.Forms.ToolStripDropDownButton();
        this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.cb_Options = new System.Windows.Forms.ToolStripDropDownButton();
        this.employeesAtEndOfPeriodToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.employeesAtStartOfPeriodToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.employeesDuringPeriodToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
        this.applicantsDuringPeriodToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.currentApplicantPoolToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
        this.mi_ShowAllEEOCats = new System.Windows.Forms.ToolStripMenuItem();
        this.mi_UseCensus = new System.Windows.Forms.ToolStripMenuItem();
        this.b_SaveCensus = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
        this.b_OrigReport = new System.Windows.Forms.ToolStripButton();
        this.b_Print = new System.Windows.Forms.ToolStripButton();
        this.toolStripContainer1.ContentPanel.SuspendLayout();
        this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
        this.toolStripContainer1.SuspendLayout();
        this.tl_Data.SuspendLayout();
        this.toolStrip1.SuspendLayout();
        this.SuspendLayout();
        // 
        // toolStripContainer1
        // 
        resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
        // 
        // toolStripContainer1.BottomToolStripPanel
        // 
        resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
        // 
        // toolStripContainer1.ContentPanel
        // 
        resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
        this.toolStripContainer1.ContentPanel.Controls.Add(this.tl_Data);
        // 
        // toolStripContainer1.LeftToolStripPanel
        // 
        resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
        this.toolStripContainer1.Name = "toolStripContainer1";
        // 
        // toolStripContainer1.RightToolStripPanel
        // 
        resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
        // 
        // toolStripContainer1.TopToolStripPanel
        // 
        resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
        this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
        // 
        // tl_Data
        // 
        resources.ApplyResources(this.tl_Data, "tl_Data");
        this.tl_Data.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(253)))), ((int)(((byte)(255)))));
        this.tl_Data.Controls.Add(this.l_Col2Label, 1, 0);
        this.tl_Data.Controls.Add(this.l_Col1Label, 0, 0);
        this.tl_Data.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
        this.tl_Data.Name = "tl_Data";
        // 
        // l_Col2Label
        // 
        resources.ApplyResources(this.l_Col2Label, "l_Col2Label");
        this.l_Col2Label.Name = "l_Col2Label";
        // 
        // l_Col1Label
        // 
        resources.ApplyResources(this.l_Col1Label, "l_Col1Label");
        this.l_Col1Label.Name = "l_Col1Label";
        // 
        // toolStrip1
        // 
        resources.ApplyResources(this.toolStrip1, "toolStrip1");
        this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_Dates,
            this.l_Dates,
            this.toolStripSeparator1,
            this.cb_Division,
            this.toolStripSeparator2,
            this.cb_Options,
            this.b_SaveCensus,
            this.toolStripSeparator3,
            this.b_OrigReport,
            this.b_Print});
        this.toolStrip1.Name = "toolStrip1";
        // 
        // b_Dates
        // 
        resources.ApplyResources(this.b_Dates, "b_Dates");
        this.b_Dates.Name = "b_Dates";
        this.b_Dates.Click += new System.EventHandler(this.b_Dates_Click);
        // 
        // l_Dates
        // 
        resources.ApplyResources(this.l_Dates, "l_Dates");
        this.l_Dates.Name = "l_Dates";
        // 
        // toolStripSeparator1
        // 
        resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        // 
        // cb_Division
        // 
        resources.ApplyResources(this.cb_Division, "cb_Division");
        this.cb_Division.Name = "cb_Division";
        // 
        // toolStripSeparator2
        // 
        resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        // 
        // cb_Options
        // 
        resources.ApplyResources(this.cb_Options, "cb_Options");
        this.cb_Options.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.employeesAtEndOfPeriodToolStripMenuItem,
            this.employeesAtStartOfPeriodToolStripMenuItem,
            this.employeesDuringPeriodToolStripMenuItem,
            this.toolStripMenuItem1,
            this.applicantsDuringPeriodToolStripMenuItem,
            this.currentApplicantPoolToolStripMenuItem,
            this.toolStripMenuItem2,
            this.mi_ShowAllEEOCats,
            this.mi_UseCensus});
        this.cb_Options.Name = "cb_Options";
        // 
        // employeesAtEndOfPeriodToolStripMenuItem
        // 
        resources.ApplyResources(this.employeesAtEndOfPeriodToolStripMenuItem, "employeesAtEndOfPeriodToolStripMenuItem");
        this.employeesAtEndOfPeriodToolStripMenuItem.Checked = true;
        this.employeesAtEndOfPeriodToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
        this.employeesAtEndOfPeriodToolStripMenuItem.Name = "employeesAtEndOfPeriodToolStripMenuItem";
        this.employeesAtEndOfPeriodToolStripMenuItem.Click += new System.EventHandler(this.employeesAtEndOfPeriodToolStripMenuItem_Click);
        // 
        // employeesAtStartOfPeriodToolStripMenuItem
        // 
        resources.ApplyResources(this.employeesAtStartOfPeriodToolStripMenuItem, "employeesAtStartOfPeriodToolStripMenuItem");
        this.employeesAtStartOfPeriodToolStripMenuItem.CheckOnClick = true;
        this.employeesAtStartOfPeriodToolStripMenuItem.Name = "employeesAtStartOfPeriodToolStripMenuItem";
        this.employeesAtStartOfPeriodToolStripMenuItem.Click += new System.EventHandler(this.employeesAtStartOfPeriodToolStripMenuItem_Click);
        // 
        // employeesDuringPeriodToolStripMenuItem
        // 
        resources.ApplyResources(this.employeesDuringPeriodToolStripMenuItem, "employeesDuringPeriodToolStripMenuItem");
        this.employeesDuringPeriodToolStripMenuItem.Name = "employeesDuringPeriodToolStripMenuItem";
        this.employeesDuringPeriodToolStripMenuItem.Click += new System.EventHandler(this.employeesDuringPeriodToolStripMenuItem_Click);
        // 
        // toolStripMenuItem1
        // 
        resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
        this.toolStripMenuItem1.Name = "toolStripMenuItem1";
        // 
        // applicantsDuringPeriodToolStripMenuItem
        // 
        resources.ApplyResources(this.applicantsDuringPeriodToolStripMenuItem, "applicantsDuringPeriodToolStripMenuItem");
        this.applicantsDuringPeriodToolStripMenuItem.Checked = true;
        this.applicantsDuringPeriodToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
        this.applicantsDuringPeriodToolStripMenuItem.Name = "applicantsDuringPeriodToolStripMenuItem";
        this.applicantsDuringPeriodToolStripMenuItem.Click += new System.EventHandler(this.applicantsDuringPeriodToolStripMenuItem_Click);
        // 
        // currentApplicantPoolToolStripMenuItem
        // 
        resources.ApplyResources(this.currentApplicantPoolToolStripMenuItem, "currentApplicantPoolToolStripMenuItem");
        this.currentApplicantPoolToolStripMenuItem.Name = "currentApplicantPoolToolStripMenuItem";
        this.currentApplicantPoolToolStripMenuItem.Click += new System.EventHandler(this.currentApplicantPoolToolStripMenuItem_Click);
        // 
        // toolStripMenuItem2
        // 
        resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
        this.toolStripMenuItem2.Name = "toolStripMenuItem2";
        // 
        // mi_ShowAllEEOCats
        // 
        resources.ApplyResources(this.mi_ShowAllEEOCats, "mi_ShowAllEEOCats");
        this.mi_ShowAllEEOCats.CheckOnClick = true;
        this.mi_ShowAllEEOCats.Name = "mi_ShowAllEEOCats";
        this.mi_ShowAllEEOCats.Click += new System.EventHandler(this.mi_ShowAllEEOCats_Click);
        // 
        // mi_UseCensus
        // 
        resources.ApplyResources(this.mi_UseCensus, "mi_UseCensus");
        this.mi_UseCensus.CheckOnClick = true;
        this.mi_UseCensus.Name = "mi_UseCensus";
        this.mi_UseCensus.Click += new System.EventHandler(this.mi_UseCensus_Click);
        // 
        // b_SaveCensus
        // 
        resources.ApplyResources(this.b_SaveCensus, "b_SaveCensus");
        this.b_SaveCensus.Name = "b_SaveCensus";
        this.b_SaveCensus.Click += new System.EventHandler(this.b_SaveCensus_Click);
        // 
        // toolStripSeparator3
        // 
        resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
        this.toolStripSeparator3.Name = "toolStripSeparator3";
        // 
        // b_OrigReport
        // 
        resources.ApplyResources(this.b_OrigReport, "b_OrigReport");
        this.b_OrigReport.Name = "b_OrigReport";
        this.b_OrigReport.Click += new System.EventHandler(this.b_OrigReport_Click);
        // 
        // b_Print
        // 
        resources.ApplyResources(this.b_Print, "b_Print");
        this.b_Print.Name = "b_Print";
        this.b_Print.Click += new System.EventHandler(this.b_Print_Click);
        // 
        // EthnicDiversity
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        this.Controls.Add(this.toolStripContainer1);
        this.Name = "EthnicDiversity";
        this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
        this.toolStripContainer1.ContentPanel.ResumeLayout(false);
        this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
        this.toolStripContainer1.TopToolStripPanel.PerformLayout();
        this.toolStripContainer1.ResumeLayout(false);
        this.toolStripContainer1.PerformLayout();
        this.tl_Data.ResumeLayout(false);
        this.tl_Data.PerformLayout();
        this.toolStrip1.ResumeLayout(false);
        this.toolStrip1.PerformLayout();
        this.ResumeLayout(false);

    }
}
