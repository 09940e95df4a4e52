/*
 * Shows one checklist item for an employee: a title checkbox, an optional N/A checkbox, comments
 * and a description that can be expanded. It is built from the item's definition row; SetupValues
 * then loads a stored answer if one exists. Save inserts or updates that answer in chk_values
 * itself, and the base class overrides GetSQLForSave and Setup throw instead. Value turns the two
 * checkboxes into one of three states.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
  public partial class CheckListControl : ItemBaseForm
  {
    /// <summary>
    /// Key of the stored chk_values row. It stays null until SetupValues loads a row or Save
    /// inserts one, and this decides whether Save inserts or updates.
    /// </summary>
    private PrimaryKey mValueKey;
    /// <summary>
    /// Set only when the item grants a license type; it makes the first completion open the license
    /// dialog.
    /// </summary>
    private PrimaryKey mLicenseTypeKey;
    private bool mExpanded;

    /// <summary>
    /// Stored as a byte, so the implicit values 0, 1 and 2 must keep this order.
    /// </summary>
    public enum EValue
    {
      eIncomplete,
      eComplete,
      eNotApplicable
    }

    public CheckListControl(DataRow inRow, ConnMgr inConnMgr) : base(inRow)
    {
      InitializeComponent();

      mValueKey = null;
      cb_Title.Text = inRow["Title"] as string;
      cb_Title.ForeColor = Color.Red;
      l_Descr.Text = inRow["Descr"] as string;
      tb_Comments.Text = "";
      if (inRow.IsNull("FK_LicenseTypes") == false)
        mLicenseTypeKey = new PrimaryKey(inRow, "FK_LicenseTypes");
      // The N/A box appears only for items whose Optional byte is nonzero.
      cb_NA.Visible = (byte)inRow["Optional"] != 0;
      // Starts collapsed, with the control cut off 5 pixels below the title.
      Height = cb_Title.Bottom + 5;

      SetupEvents();
      mDirty = false;
    }

    public bool Save(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
    {

      // An answer that is already stored and unchanged needs no write.
      if (!Dirty && mValueKey != null)
        return true;

      // Do some special checking if this is a license granting document
      if (mLicenseTypeKey != null && mValueKey == null && cb_Title.Checked)
      {
        UpdateLicense lDlg = new UpdateLicense(inConnMgr, inEmployeeKey, mLicenseTypeKey);
        if (lDlg.ShowDialog(this) == DialogResult.Cancel)
          return false;
      }

      if (mValueKey == null)
      { // Add new
        // Returns true without inserting a row, and mValueKey stays null, so the next save still
        // takes the insert path.
        if (!cb_Title.Checked && !cb_NA.Checked)
          return true;  // Don't save if nothing checked
        string lQuery = "INSERT INTO chk_values SET FK_Employees=@FK_Employees, Value=@Value, FK_ChkItems=@FK_ChkItems, " +
            "Comments=@Comments, FK_Users=@FK_Users";
        NonQuery lNonQuery = new NonQuery(inConnMgr, lQuery);
        inEmployeeKey.AddWhereParms(lNonQuery, "@FK_Employees");
        mKey.AddWhereParms(lNonQuery, "@FK_ChkItems");
        inConnMgr.UserKey.AddWhereParms(lNonQuery, "@FK_Users");
        lNonQuery.AddInputParameter("@Value", (byte)Value);
        lNonQuery.AddInputParameter("@Comments", tb_Comments.Text.Length == 0 ? null : tb_Comments.Text);
        // Keeps the new row's key, so later saves of this control update that row.
        mValueKey = lNonQuery.Run("chk_values");
        lNonQuery.Close();
      }
      else
      { // Already exists, just update
        string lQuery = "UPDATE chk_values SET FK_Employees=@FK_Employees, Value=@Value, " +
          "FK_ChkItems=@FK_ChkItems, Comments=@Comments, FK_Users=@FK_Users WHERE " + PrimaryKey.WhereClause;
        NonQuery lNonQuery = new NonQuery(inConnMgr, lQuery);
        mValueKey.AddWhereParms(lNonQuery);
        inEmployeeKey.AddWhereParms(lNonQuery, "@FK_Employees");
        this.mKey.AddWhereParms(lNonQuery, "@FK_ChkItems");
        inConnMgr.UserKey.AddWhereParms(lNonQuery, "@FK_Users");
        lNonQuery.AddInputParameter("@Value", (byte)Value);
        lNonQuery.AddInputParameter("@Comments", tb_Comments.Text.Length == 0 ? null : tb_Comments.Text);
        lNonQuery.Run();
        lNonQuery.Close();
      }

      return true;
    }

    public void SetupValues(DataRow inRow)
    {
      mValueKey = new PrimaryKey(inRow);
      if (!inRow.IsNull("Comments"))
      {
        tb_Comments.Text = inRow["Comments"] as string;
        if (tb_Comments.Text.Length > 0)
          b_Expand.BackColor = Color.Pink;
      }

      // Byte 0 is incomplete, 1 complete, 2 not applicable. Any other value matches no case and
      // leaves the boxes as they were.
      switch (((EValue)(byte)inRow["Value"]))
      {
        case EValue.eComplete:
          cb_Title.Checked = true;
          cb_NA.Checked = false;
          cb_Title.ForeColor = Color.Black;
          break;

        case EValue.eIncomplete:
          cb_Title.Checked = false;
          cb_NA.Checked = false;
          cb_Title.ForeColor = Color.Red;
          break;

        case EValue.eNotApplicable:
          cb_Title.Checked = false;
          cb_NA.Checked = true;
          cb_Title.ForeColor = Color.Black;
          break;
      }
      // Setting the checkboxes above fires SetDirtyFlag, so the flag is cleared after loading.
      Dirty = false;
    }

    public EValue Value
    {
      get
      {
        // N/A comes first, so a ticked title with N/A also ticked still counts as not applicable.
        if (cb_NA.Checked == true)
          return EValue.eNotApplicable;
        if (cb_Title.Checked == true)
          return EValue.eComplete;
        return EValue.eIncomplete;
      }
    }

    public override string HistoryName()
    {
      return "Checklist Item (" + cb_Title.Text + ")";
    }

    protected override string Table()
    {
      return "chk_values";
    }

    protected override string GetSQLForSave()
    {
      throw new Exception("Not supported");
    }

    protected override void Setup(NonQuery inQuery)
    {
      throw new Exception("Not supported");
    }

    protected void SetupEvents()
    {
      tb_Comments.TextChanged += new EventHandler(SetDirtyFlag);
      cb_Title.CheckedChanged += new EventHandler(SetDirtyFlag);
      cb_NA.CheckedChanged += new EventHandler(SetDirtyFlag);
    }

    protected override void RecordEvent(bool inDeleted, bool inUpdated, ConnMgr inConnMgr,
      PrimaryKey inLinkKey, ItemBaseForm.ELinkTable inLinkTable)
    {

      // Do nothing
    }

    private void cb_NA_CheckedChanged(object sender, EventArgs e)
    {
      // While N/A is ticked the title cannot be changed.
      cb_Title.Enabled = !cb_NA.Checked;
    }

    private void b_Expand_Click(object sender, EventArgs e)
    {
      if (mExpanded)
      {
        Height = cb_Title.Bottom + 5;
        l_Descr.Visible = false;
        mExpanded = false;
      }
      else
      {
        // The expanded height is a fixed 91 pixels, enough to show the description label.
        Height = 91;
        l_Descr.Visible = true;
        mExpanded = true;
      }

    }

    private void cb_Title_CheckedChanged(object sender, EventArgs e)
    {
      if (cb_NA.Checked == true)
      {
        cb_Title.ForeColor = Color.Black;
        return;
      }
      // The title turns red only when neither box is ticked, marking the item as still incomplete.
      cb_Title.ForeColor = cb_Title.Checked ? Color.Black : Color.Red;
    }
  }
}
