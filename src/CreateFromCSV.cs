/*
 * Turns a chosen CSV file into a new group. The file is read into columns of cells, each column is
 * named and given a guessed field type, and one editor control per column is shown. A hidden link
 * column is put in front, and LinkEmployees fills it with employee keys. An optional, modeless
 * preview window is rebuilt after each change. Create then makes the group, its custom fields and
 * enum values, and one member per data row. Most members use mColumns[0] as that link column, so
 * they need a file to have been read first.
 */
using System.Data;
using Enum = System.Enum;

namespace HQ;

public partial class CreateFromCSV : Form
{
    private ConnMgr mConnMgr;
    /// <summary>
    /// After ReadCSVFile, index 0 holds the Employee link column and the CSV columns follow in file
    /// order.
    /// </summary>
    private List<CSVColumn.Column> mColumns;
    /// <summary>
    /// Null whenever no preview window is open; the window's FormClosing handler resets it.
    /// </summary>
    private PKListDialog mPreviewWindow;
    public CreateFromCSV(ConnMgr inConnMgr)
    {
        InitializeComponent();

        mConnMgr = inConnMgr;
    }

    private void b_SelFile_Click(object sender, EventArgs e)
    {
        if (ofd_Browser.ShowDialog() == DialogResult.Cancel)
            return;

        l_Filename.Text = ofd_Browser.SafeFileName;

        try
        {
            // Drops the text from the last dot on, so "staff.list.csv" gives "staff.list". With no
            // dot, LastIndexOf returns -1, Substring throws, and the catch keeps the whole name.
            t_Name.Text = l_Filename.Text.Substring(0, l_Filename.Text.LastIndexOf('.'));
        }
        catch
        {
            t_Name.Text = l_Filename.Text;
        }

        ReadCSVFile(ofd_Browser.FileName);
        UpdatePreviewWindow();
    }

    private void ReadCSVFile(string inFileName)
    {
        // Each read starts from an empty list, so data from a previously chosen file is discarded.
        mColumns = [];

        StreamReader lReader = new StreamReader(inFileName);

        while (!lReader.EndOfStream)
        {
            string lLine = lReader.ReadLine();
            string[] lData = HQ.App.Utilities.ParseCSVLine(lLine);

            // Rows may be ragged. When a line has more fields than there are columns, the new
            // columns are back-filled with blank cells for earlier rows. For example, after "a,b"
            // and then "c,d,e", the third column gets one blank cell before this row's cells are
            // added. Shorter lines are padded with "" below, so every column keeps the same cell
            // count.
            if (lData.Length > mColumns.Count)
            {
                //  We don't know the type of these columns, we will determine them later.
                int lCurrentCellCount = mColumns.Count == 0 ? 0 : mColumns[0].Cells.Count;

                for (int i = mColumns.Count; i < lData.Length; i++)
                {
                    CSVColumn.Column lCol = new CSVColumn.Column();
                    lCol.FieldType = Groups.EFieldType.eText;

                    for (int j = 0; j < lCurrentCellCount; j++)
                    {
                        lCol.Cells.Add(new CSVColumn.Cell());
                    }
                    mColumns.Add(lCol);
                }
            }

            //  Read the values.
            for (int i = 0; i < mColumns.Count; i++)
            {
                CSVColumn.Cell lCell = new CSVColumn.Cell();
                lCell.TextData = i < lData.Length ? lData[i].Trim() : "";
                mColumns[i].Cells.Add(lCell);
            }
        }

        lReader.Close();

        GenerateColumnNames();

        CalculateColumnTypes();

        foreach (CSVColumn.Column lCol in mColumns)
        {
            // Panel controls are created before the Employee column is inserted, so that column
            // never gets an editor control.
            PanelHelper.InsertNewControl(new CSVColumn(this, lCol), p_Columns, false, true);
        }

        int lRows = mColumns.Count > 0 ? mColumns[0].Cells.Count : 0;
        b_Create.Enabled = true;
        b_Options.Enabled = true;
        b_OtherFields.Enabled = true;
        b_Preview.Enabled = true;

        // The Employee link column holds one cell per row, including any header row. Its Options
        // value has the do-not-export flag only, so Create skips it while the preview still shows
        // it.
        CSVColumn.Column lEmployeeCol = new CSVColumn.Column()
        {
            Name = "Employee",
            Options = CSVColumn.Column.EOptions.eDoNotExport
        };
        lEmployeeCol.Cells = new List<CSVColumn.Cell>(lRows);
        for (int i = 0; i < lRows; i++)
        {
            lEmployeeCol.Cells.Add(new CSVColumn.Cell());
        }
        mColumns.Insert(0, lEmployeeCol);
    }

    private void ClearEmployeeLinks()
    {
        // Resets every row's employee link so LinkEmployees matches from scratch.
        foreach (CSVColumn.Cell lC in mColumns[0].Cells)
        {
            lC.TextData = "";
            lC.ComputedData = null;
        }
    }

    /// <summary>
    /// Fills column 0 with employee keys taken from text columns flagged for linking. A row is only
    /// looked up while it is still unlinked, so an earlier flagged column wins over later ones.
    /// </summary>
    public void LinkEmployees()
    {
        ClearEmployeeLinks();

        string lSql = "SELECT * FROM employees WHERE ";
        Query lQuery = new Query(mConnMgr, lSql, "employees", false);

        foreach (CSVColumn.Column lCol in mColumns)
        {
            if ((lCol.Options & CSVColumn.Column.EOptions.eLinkToEmployee) != 0 &&
                lCol.FieldType == Groups.EFieldType.eText)
            {
                for (int i = 0; i < lCol.Cells.Count; i++)
                {
                    if (mColumns[0].Cells[i].ComputedData == null)
                    {
                        string lData = lCol.Cells[i].TextData;

                        if (!String.IsNullOrEmpty(lData))
                        {
                            // A value is first matched exactly against EmployeeID. Only a single
                            // matching row counts; zero or several matches fall through to the SSN
                            // lookup, which runs on the SSNFilter-stripped value.
                            lSql = "SELECT PK_Index FROM employees WHERE EmployeeID=@EmployeeID";
                            lQuery.Reset(lSql);
                            lQuery.AddInputParameter("@EmployeeID", lData);

                            DataTable lTable = lQuery.Run();

                            if (lTable.Rows.Count == 1)
                            {
                                mColumns[0].Cells[i].ComputedData = new PrimaryKey(lTable.Rows[0], PrimaryKey.EOwner.eUnknown);
                            }
                            else
                            {
                                lSql = "SELECT PK_Index FROM employees WHERE SSN=@SSN";
                                lQuery.Reset(lSql);
                                lQuery.AddInputParameter("@SSN", SSNFilter.Strip(lData));

                                lTable = lQuery.Run();

                                if (lTable.Rows.Count == 1)
                                {
                                    mColumns[0].Cells[i].ComputedData = new PrimaryKey(lTable.Rows[0], PrimaryKey.EOwner.eUnknown);
                                }
                            }
                        }
                    }
                }
            }

        }

        lQuery.Close();

        UpdatePreviewWindow();
    }

    private void CalculateColumnTypes()
    {
        foreach (CSVColumn.Column lCol in mColumns)
        {
            foreach (CSVColumn.Cell lC in lCol.Cells)
            {
                // Empty cells are ignored. The first cell that parses as a boolean or a date sets
                // the type and stops the scan; cells that parse as neither are skipped. A date
                // with a time of day of exactly zero gives eDate, and any other time gives
                // eDateTime.
                if (!String.IsNullOrEmpty(lC.TextData))
                {
                    //  Text is correct, we are just looking for columns that should not be text.
                    //  So, we check from most restrictive to least.
                    if (Boolean.TryParse(lC.TextData, out _))
                    {
                        lCol.FieldType = Groups.EFieldType.eBoolean;
                        break;
                    }
                    else if (DateTime.TryParse(lC.TextData, out DateTime lDate))
                    {
                        lCol.FieldType = (lDate.TimeOfDay.TotalMilliseconds == 0 ? Groups.EFieldType.eDate : Groups.EFieldType.eDateTime);
                        break;
                    }
                }
            }

            lCol.EnumOptions.Clear();
            // Collects the column's distinct cell texts in row order, including "" and any header
            // text.
            foreach (CSVColumn.Cell lC in lCol.Cells)
            {
                if (lCol.EnumOptions.Count(eo => eo.Value == lC.TextData) == 0)
                {
                    lCol.EnumOptions.Add(new CSVColumn.EnumValue()
                    {
                        Value = lC.TextData
                    });
                }
            }

            // A text column becomes an enum when it has more than 4 distinct values and at most
            // one tenth as many as cells. With 100 cells and 6 distinct values, 6 <= 10, so it
            // becomes an enum; with 40 cells the limit is 4 and it stays text.
            if (lCol.FieldType == Groups.EFieldType.eText &&
                lCol.EnumOptions.Count > 4 && lCol.EnumOptions.Count <= lCol.Cells.Count / 10)
            {
                lCol.FieldType = Groups.EFieldType.eEnum;
            }
        }
    }

    private void b_Options_Click(object sender, EventArgs e)
    {

    }

    private void b_OtherFields_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Only one preview window exists at a time; a second click brings the open one to the front.
    /// </summary>
    private void b_Preview_Click(object sender, EventArgs e)
    {
        if (mPreviewWindow != null)
        {
            mPreviewWindow.BringToFront();
        }
        else
        {
            BuildPreviewWindow();
        }
    }

    /// <summary>
    /// Does nothing while no preview is open, so edits only rebuild a window that is showing.
    /// </summary>
    public void UpdatePreviewWindow()
    {
        if (mPreviewWindow != null)
        {
            BuildPreviewWindow();
        }
    }

    /// <summary>
    /// Gives the column width used for the preview and for new custom fields; text and enum use the
    /// default of 100.
    /// </summary>
    private int FieldWidth(Groups.EFieldType inFieldTpe)
    {
        switch (inFieldTpe)
        {
            case Groups.EFieldType.eBoolean: return 65;
            case Groups.EFieldType.eDate: return 75;
            case Groups.EFieldType.eDateTime: return 100;
            default: return 100;
        }
    }

    private void BuildPreviewWindow()
    {
        // An open window is cleared and refilled in place. Otherwise a new window is shown owned
        // by this form but modeless, and its closing handler nulls mPreviewWindow.
        if (mPreviewWindow != null)
        {
            mPreviewWindow.ResetList();
        }
        else
        {
            mPreviewWindow = new PKListDialog("Preview of " + t_Name.Text, "", false);
            mPreviewWindow.FormClosing += MPreviewWindow_FormClosing;
            mPreviewWindow.Show(this);
        }

        int lVisibleCols = 0;
        foreach (CSVColumn.Column lCol in mColumns)
        {
            if ((lCol.Options & CSVColumn.Column.EOptions.eDoNotDisplay) == 0)
            {
                mPreviewWindow.AddColumn(lCol.Name, FieldWidth(lCol.FieldType));
                lVisibleCols++;
            }
        }

        // Skips row 0 when it is a header. Each row shows only the non-hidden columns, and a cell
        // with no ComputedData shows as null.
        for (int i = c_HeaderRow.Checked ? 1 : 0; i < mColumns[0].Cells.Count; i++)
        {
            string[] lValues = new string[lVisibleCols];
            int k = 0;

            for (int j = 0; j < mColumns.Count; j++)
            {
                CSVColumn.Column lCol = mColumns[j];
                if ((lCol.Options & CSVColumn.Column.EOptions.eDoNotDisplay) == 0)
                {
                    lValues[k++] = lCol.Cells[i].ComputedData?.ToString();
                }
            }

            PKListItem lItem = new PKListItem(lValues);
            mPreviewWindow.AddRow(lItem);
        }
    }

    private void MPreviewWindow_FormClosing(object sender, FormClosingEventArgs e)
    {
        mPreviewWindow = null;
    }

    private void GenerateColumnNames()
    {
        int lNextName = 1;

        // With a header row, names come from row 0, and a blank header cell falls back to "Column
        // n" for its position. For example, headers "ID,,Dept" give ID, Column 2, Dept.
        if (c_HeaderRow.Checked == true && mColumns.Count > 0 && mColumns[0].Cells.Count > 0)
        {
            foreach (CSVColumn.Column lColumn in mColumns)
            {
                string lName = lColumn.Cells[0].TextData;
                if (String.IsNullOrEmpty(lName))
                    lColumn.Name = "Column " + lNextName;
                else
                    lColumn.Name = lName;
                lNextName++;
            }
        }
        else
        {
            foreach (CSVColumn.Column lColumn in mColumns)
            {
                lColumn.Name = "Column " + lNextName++;
            }
        }

        // Refreshes the editor control that shows each renamed column. Columns without a control,
        // such as the Employee column, are passed over.
        foreach (CSVColumn.Column lColumn in mColumns)
        {
            foreach (CSVColumn lControl in p_Columns.Controls)
            {
                if (lControl.GetColumn() == lColumn)
                {
                    lControl.UpdateColumn();
                    break;
                }
            }
        }
    }

    private void c_HeaderRow_CheckedChanged(object sender, EventArgs e)
    {
        GenerateColumnNames();
        UpdatePreviewWindow();
    }

    private void b_Create_Click(object sender, EventArgs e)
    {
        // The preview is closed first because its rows go stale once the group is created.
        if (mPreviewWindow != null)
        {
            mPreviewWindow.Close();
            mPreviewWindow = null;
        }

        PrimaryKey lGroupKey = Groups.CreateGroup(mConnMgr, t_Name.Text, t_Comments.Text, t_Cats.Text);
        if (lGroupKey == null)
        {
            MessageBox.Show(this, "Could not create group.", "Error");
            return;
        }

        int lOrder = 0;
        foreach (CSVColumn.Column lColumn in mColumns)
        {
            if ((lColumn.Options & CSVColumn.Column.EOptions.eDoNotExport) == 0)
            {
                // Field order only counts exported columns. With A exported, B not and C exported,
                // A gets 0 and C gets 1.
                lColumn.FieldKey = Groups.CreateCustomField(mConnMgr, lColumn .Name, lColumn .FieldType, lOrder++, FieldWidth(lColumn.FieldType), lGroupKey, null);

                if (lColumn.FieldType == Groups.EFieldType.eEnum)
                {
                    bool lIsFirstEnum = true;
                    foreach (CSVColumn.EnumValue lValue in lColumn.EnumOptions)
                    {
                        // When row 0 is a header, the first distinct value is that header's text,
                        // so it is the one left without an enum record.
                        if (lIsFirstEnum == true && c_HeaderRow.Checked)
                        {
                            lIsFirstEnum = false;
                        }
                        else
                        {
                            lValue.Key = Groups.CreateEnum(mConnMgr, lValue.Value, lColumn.FieldKey);
                        }
                    }
                }
            }
        }

        // Adds one member per data row, using the employee key linked for that row, and writes
        // each exported column's value according to its field type.
        for (int i = (c_HeaderRow.Checked ? 1 : 0); i < mColumns[0].Cells.Count; i++)
        {
            PrimaryKey lEmployeeKey = Groups.AddGroupMem(mConnMgr, lGroupKey, (PrimaryKey)mColumns[0].Cells[i].ComputedData, null);
            foreach (CSVColumn.Column lCol in mColumns)
            {
                if ((lCol.Options & CSVColumn.Column.EOptions.eDoNotExport) == 0)
                {
                    switch (lCol.FieldType)
                    {
                        case Groups.EFieldType.eBoolean:
                            Groups.SetCustomField(mConnMgr, lCol.FieldKey, lEmployeeKey, (bool)lCol.Cells[i].ComputedData);
                            break;

                        case Groups.EFieldType.eDate:
                        case Groups.EFieldType.eDateTime:
                            Groups.SetCustomField(mConnMgr, lCol.FieldKey, lEmployeeKey, (DateTime)lCol.Cells[i].ComputedData);
                            break;

                        case Groups.EFieldType.eEnum:
                            // Maps the cell text to the enum key created above for the same value.
                            CSVColumn.EnumValue lEO = lCol.EnumOptions.Find(teo => teo.Value == lCol.Cells[i].TextData);
                            Groups.SetCustomField(mConnMgr, lCol.FieldKey, lEmployeeKey, lEO.Key);
                            break;

                        default:
                            Groups.SetCustomField(mConnMgr, lCol.FieldKey, lEmployeeKey, lCol.Cells[i].TextData);
                            break;
                    }
                }
            }
        }

        ManageGroup lManageGroup = new ManageGroup(mConnMgr, lGroupKey, MainForm.sMainForm);
        lManageGroup?.Show();

        // Marks the dialog as accepted and closes it once the new group has been opened in
        // ManageGroup.
        DialogResult = DialogResult.OK;
        Close();
    }

    private void b_Cancel_Click(object sender, EventArgs e)
    {
        // Only the preview needs closing here; the button's DialogResult of Cancel, set in the
        // designer, closes the dialog itself.
        if (mPreviewWindow != null)
        {
            mPreviewWindow.Close();
            mPreviewWindow = null;
        }
    }
}
