/*
 * Edits the pay and billing settings kept in sch_payrates for one owner in a contract, site, post,
 * shift and assignment hierarchy, and shows the values and list items inherited from higher
 * levels. The constructor seeds the key of the given owner. LoadData then runs the loaders from
 * assignment up to contract; each one fetches the row in effect on mEffDate, finds the next higher
 * owner's key and links the PayRate objects through mHigher and mLower. Controls carry ValueTag
 * objects in their Tag, and the shared handlers record user edits into those tags. Gather pushes
 * changed tags into the current PayRate, and DoSave writes each loaded level under an effective
 * date the user picks.
 */
#pragma warning disable CS0649

using HQ.Accounting;
using HQ.Scheduling;
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
  public class PayRates : Form
  {
    /// <summary>
    /// Connection manager used for every query, for saving list items and for the permission check
    /// that enables Save.
    /// </summary>
    private ConnMgr mConnMgr;
    /// <summary>
    /// Raised while code rather than the user sets control values; every shared handler and
    /// cb_Level_SelectedIndexChanged return early while it is true, so programmatic updates are not
    /// recorded as edits.
    /// </summary>
    private bool mLoading;
    /// <summary>
    /// Date the form is viewing: loaders fetch the newest row whose EffDate is on or before it,
    /// LoadPayrate replaces it with the displayed rate's own EffDate, and DoSave replaces it with
    /// the chosen save date.
    /// </summary>
    private DateTime mEffDate;
    /// <summary>
    /// Owner keys, one per level. The constructor sets only the one for the given owner; each
    /// loader fills the key of the level above it, so levels below the given owner stay null and
    /// are never loaded.
    /// </summary>
    private PrimaryKey mAssignmentKey;
    private PrimaryKey mShiftKey;
    private PrimaryKey mPostKey;
    private PrimaryKey mSiteKey;
    private PrimaryKey mContractKey;
    /// <summary>
    /// PayRate whose values are bound to the controls; null until LoadPayrate receives a non-null
    /// rate.
    /// </summary>
    private PayRate mCurrentPayRate;
    /// <summary>
    /// One PayRate per level, or null when that level is not in the chain; each loaded one is
    /// linked to its neighbours through mHigher (toward contract) and mLower (toward assignment).
    /// </summary>
    private PayRate mAssignmentPayRate;
    private PayRate mShiftPayRate;
    private PayRate mPostPayRate;
    private PayRate mSitePayRate;
    private PayRate mContractPayRate;
    private Button b_Cancel;
    private Button b_Save;
    private Label label3;
    private Label label7;
    private Label label12;
    private Label label13;
    private Label label14;
    private Label label15;
    private ColumnHeader ch_StartTime;
    private ColumnHeader ch_EndTime;
    private ColumnHeader ch_SDRate;
    private ColumnHeader ch_Holiday;
    private ColumnHeader ch_Name;
    private ColumnHeader ch_Rate;
    private ColumnHeader ch_OnPaycheck;
    private ColumnHeader ch_MinHours;
    private ColumnHeader ch_MaxHours;
    private Label label4;
    private Label label19;
    private ColumnHeader ch_VacHours;
    private ColumnHeader ch_VacYears;
    private GroupBox gb_Wages;
    private GroupBox gb_Billing;
    private GroupBox gb_Breaks;
    private GroupBox gb_ShiftDiffs;
    private GroupBox gb_Holidays;
    private GroupBox gb_Benefits;
    private GroupBox gb_Vacation;
    private CheckBox c_WHolidays;
    private TextBox t_WHolidayRate;
    private TextBox t_WBaseRate;
    private CheckBox c_BHolidays;
    private CheckBox c_BOvertime;
    private TextBox t_BHolidayRate;
    private TextBox t_BOTRate;
    private TextBox t_BBaseRate;
    private TextBox t_BreaksMealDur;
    private TextBox t_BreaksMealQty;
    private TextBox t_BreaksGeneralDur;
    private TextBox t_BreaksGeneralQty;
    private Button b_BenefitRemove;
    private Button b_BenefitEdit;
    private Button b_BenefitAdd;
    private ListView lv_Benefits;
    private TextBox t_WOTRate;
    private CheckBox c_BreaksMealBill;
    private CheckBox c_BreaksGeneralBill;
    private CheckBox c_BreaksMealPay;
    private CheckBox c_BreaksGeneralPay;
    private Button b_SDAdd;
    private ListView lv_ShiftDiffs;
    private ComboBox cb_SickPeriod;
    private TextBox t_SickHours;
    private ListView lv_Vacations;
    private Button b_VacRemove;
    private Button b_VacEdit;
    private Button b_VacAdd;
    private Button b_SDRemove;
    private Button b_SDEdit;
    private CheckBox c_HolWorkBefore;
    private Button b_HolRemove;
    private Button b_HolAdd;
    private ListView lv_Holidays;
    private CheckBox c_HolWorkAfter;
    private ContextMenuStrip cm_Multiplier;
    private ToolStripMenuItem mi_Mult15x;
    private ToolStripMenuItem mi_Mul20x;
    private GroupBox gb_SickLeave;
    private CheckBox c_UseGenBreaks;
    private CheckBox c_UseMealBreaks;
    private CheckBox c_WOvertime;
    private Label label1;
    private ComboBox cb_Level;
    private CheckBox c_UsePTO;
    private Button b_Billing;
    private LinkLabel l_EffDate;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Builds the controls, enables Save only when the connection allows Permissions.kPayrates, and
    /// stores inOwnerKey in the field for its level. Any other owner value throws before anything
    /// is loaded. cb_Level's handler is attached here rather than in InitializeComponent. The view
    /// date starts at today, so the first load shows the rows currently in effect.
    /// </summary>
    public PayRates(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
    {
      this.InitializeComponent();
      this.mConnMgr = inConnMgr;
      this.b_Save.Enabled = this.mConnMgr.Allows(Permissions.kPayrates);
      this.cb_Level.SelectedIndexChanged += new System.EventHandler(this.cb_Level_SelectedIndexChanged);
      switch (inOwner)
      {
        case PrimaryKey.EOwner.eAssignment:
          this.mAssignmentKey = inOwnerKey;
          break;
        case PrimaryKey.EOwner.eShift:
          this.mShiftKey = inOwnerKey;
          break;
        case PrimaryKey.EOwner.ePost:
          this.mPostKey = inOwnerKey;
          break;
        case PrimaryKey.EOwner.eSite:
          this.mSiteKey = inOwnerKey;
          break;
        case PrimaryKey.EOwner.eContract:
          this.mContractKey = inOwnerKey;
          break;
        default:
          throw new Exception("PayRates - Unsupported owner type");
      }
      this.mEffDate = DateTime.Today;
      this.LoadData();
    }

    /// <summary>
    /// The loaders must run in this order: each needs the key that the previous one sets, and each
    /// links its PayRate to the one loaded just before it. BuildMenu runs after all five so it can
    /// see which levels exist, and the lowest existing level is then displayed.
    /// </summary>
    protected void LoadData()
    {
      this.LoadAssignment();
      this.LoadShift();
      this.LoadPost();
      this.LoadSite();
      this.LoadContract();
      this.BuildMenu();
      // cb_SickPeriod is filled with one item by InitializeComponent, so index 0 is its only
      // entry.
      this.cb_SickPeriod.SelectedIndex = 0;
      this.Setup((Control) this.c_WOvertime);
      this.Setup((Control) this.c_WHolidays);
      this.Setup((Control) this.t_WHolidayRate);
      this.Setup((Control) this.t_WBaseRate);
      this.Setup((Control) this.c_BHolidays);
      this.Setup((Control) this.c_BOvertime);
      this.Setup((Control) this.t_BHolidayRate);
      this.Setup((Control) this.t_BOTRate);
      this.Setup((Control) this.t_BBaseRate);
      this.Setup((Control) this.t_BreaksMealDur);
      this.Setup((Control) this.t_BreaksMealQty);
      this.Setup((Control) this.t_BreaksGeneralDur);
      this.Setup((Control) this.t_BreaksGeneralQty);
      this.Setup((Control) this.t_WOTRate);
      this.Setup((Control) this.c_BreaksMealBill);
      this.Setup((Control) this.c_BreaksGeneralBill);
      this.Setup((Control) this.c_BreaksMealPay);
      this.Setup((Control) this.c_BreaksGeneralPay);
      this.Setup((Control) this.cb_SickPeriod);
      this.Setup((Control) this.t_SickHours);
      this.Setup((Control) this.c_UsePTO);
      this.Setup((Control) this.c_HolWorkBefore);
      this.Setup((Control) this.c_HolWorkAfter);
      this.Setup((Control) this.c_UseGenBreaks);
      this.Setup((Control) this.c_UseMealBreaks);
      // Shows the most specific level that was loaded. If no level was loaded, the method returns
      // with no rate bound and the controls keep their designer defaults.
      if (this.mAssignmentPayRate != null)
      {
        this.LoadPayrate(this.mAssignmentPayRate);
      }
      else if (this.mShiftPayRate != null)
      {
        this.LoadPayrate(this.mShiftPayRate);
      }
      else if (this.mPostPayRate != null)
      {
        this.LoadPayrate(this.mPostPayRate);
      }
      else if (this.mSitePayRate != null)
      {
        this.LoadPayrate(this.mSitePayRate);
      }
      else
      {
        if (this.mContractPayRate == null)
          return;
        this.LoadPayrate(this.mContractPayRate);
      }
    }

    /// <summary>
    /// Focus handlers go on every control. Text boxes also get TextChanged, check boxes
    /// CheckStateChanged and combo boxes SelectedIndexChanged; any other control type gets only the
    /// focus handlers.
    /// </summary>
    private void Setup(Control inControl)
    {
      inControl.GotFocus += new EventHandler(this.HandleGotFocus);
      inControl.LostFocus += new EventHandler(this.HandleLostFocus);
      if (inControl is TextBox)
      {
        (inControl as TextBox).TextChanged += new EventHandler(this.HandleTextChanged);
      }
      else
      {
        if (!(inControl is CheckBox))
        {
          if (!(inControl is ComboBox))
            return;
          (inControl as ComboBox).SelectedIndexChanged += new EventHandler(this.HandleComboChanged);
          return;
        }
        (inControl as CheckBox).CheckStateChanged += new EventHandler(this.HandleCheckChanged);
      }
    }

    /// <summary>
    /// Records a user change of a three-state box into its tag. Indeterminate clears UseCurValue
    /// and greys the box. Checked or Unchecked sets UseCurValue and turns the box black. For a
    /// bool? tag, CurValue becomes null, true or false to match the state.
    /// </summary>
    private void HandleCheckChanged(object sender, EventArgs e)
    {
      if (this.mLoading)
        return;
      CheckBox checkBox = sender as CheckBox;
      if (checkBox == null)
        return;
      ValueTag tag = checkBox.Tag as ValueTag;
      if (tag == null)
        return;
      if (checkBox.CheckState == CheckState.Indeterminate)
      {
        tag.UseCurValue = false;
        checkBox.ForeColor = Color.Gray;
      }
      else if (!tag.UseCurValue)
      {
        tag.UseCurValue = true;
        checkBox.ForeColor = Color.Black;
      }
      if (!(tag is ValueTag<bool?> valueTag))
        return;
      if (checkBox.CheckState == CheckState.Indeterminate)
        valueTag.CurValue = new bool?();
      else
        valueTag.CurValue = new bool?(checkBox.CheckState == CheckState.Checked);
    }

    /// <summary>
    /// Any user selection marks the tag as holding this level's own value and turns the box black;
    /// for an int? tag, the selected index is stored, and -1 (no selection) is stored as null.
    /// </summary>
    private void HandleComboChanged(object sender, EventArgs e)
    {
      if (this.mLoading)
        return;
      ComboBox comboBox = sender as ComboBox;
      if (comboBox == null)
        return;
      ValueTag tag = comboBox.Tag as ValueTag;
      if (tag == null)
        return;
      if (!tag.UseCurValue)
      {
        tag.UseCurValue = true;
        comboBox.ForeColor = Color.Black;
      }
      if (!(tag is ValueTag<int?> valueTag))
        return;
      if (comboBox.SelectedIndex == -1)
      {
        valueTag.CurValue = new int?();
      }
      else
      {
        valueTag.CurValue = new int?(comboBox.SelectedIndex);
      }
    }

    /// <summary>
    /// Clearing the box drops this level's value (CurValue null, UseCurValue false). Otherwise the
    /// text is parsed with the tag's type, for example "12.5" into a decimal? tag gives CurValue
    /// 12.5 and UseCurValue true. Text that fails to parse leaves the tag exactly as it was,
    /// because the exception is swallowed before UseCurValue is set.
    /// </summary>
    private void HandleTextChanged(object sender, EventArgs e)
    {
      if (this.mLoading)
        return;
      TextBox textBox = sender as TextBox;
      if (textBox == null)
        return;
      ValueTag tag = textBox.Tag as ValueTag;
      if (tag == null)
        return;
      if (textBox.TextLength == 0)
      {
        tag.CurValue = null;
        tag.UseCurValue = false;
      }
      else
      {
        try
        {
          if (tag is ValueTag<decimal?> valueTag1)
          {
            valueTag1.CurValue = new decimal?(decimal.Parse(textBox.Text));
          }
          else if (tag is ValueTag<float?> valueTag2)
          {
            valueTag2.CurValue = new float?(float.Parse(textBox.Text));
          }
          else if (tag is ValueTag<int?> valueTag3)
          {
            valueTag3.CurValue = new int?(int.Parse(textBox.Text));
          }
          tag.UseCurValue = true;
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// When focus leaves a control, it is redrawn from its tag, which normalises the text and sets
    /// black or grey.
    /// </summary>
    private void HandleLostFocus(object sender, EventArgs e)
    {
      if (this.mLoading)
        return;
      this.Format(sender as Control);
    }

    /// <summary>
    /// Selects all text on entry, so typing replaces the shown value.
    /// </summary>
    private void HandleGotFocus(object sender, EventArgs e)
    {
      if (this.mLoading || !(sender is TextBox))
        return;
      (sender as TextBox).SelectAll();
    }

    /// <summary>
    /// Index order matches BuildMenu: 0 contract, 1 site, 2 post, 3 shift, 4 assignment.
    /// LoadPayrate first gathers and validates the edits of the level being left.
    /// </summary>
    private void cb_Level_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.mLoading)
        return;
      switch (this.cb_Level.SelectedIndex)
      {
        case 0:
          this.LoadPayrate(this.mContractPayRate);
          break;
        case 1:
          this.LoadPayrate(this.mSitePayRate);
          break;
        case 2:
          this.LoadPayrate(this.mPostPayRate);
          break;
        case 3:
          this.LoadPayrate(this.mShiftPayRate);
          break;
        case 4:
          this.LoadPayrate(this.mAssignmentPayRate);
          break;
      }
    }

    /// <summary>
    /// Fills cb_Level from contract downward and stops at the first missing level, leaving the
    /// deepest added entry selected. A shift with no post, and so no levels above it, instead gets
    /// three blank entries and a disabled box. This keeps "Default Shift" at index 3, the index the
    /// change handler maps to the shift rate. mLoading keeps each SelectedIndex assignment from
    /// reloading a rate.
    /// </summary>
    protected void BuildMenu()
    {
      this.mLoading = true;
      this.cb_Level.Items.Clear();
      if (this.mShiftPayRate != null && this.mPostPayRate == null)
      {
        this.cb_Level.Items.Add((object) "");
        this.cb_Level.Items.Add((object) "");
        this.cb_Level.Items.Add((object) "");
        this.cb_Level.Items.Add((object) ("Default Shift: " + this.mShiftPayRate.mName));
        this.cb_Level.SelectedIndex = 3;
        this.cb_Level.Enabled = false;
        this.mLoading = false;
      }
      else
      {
        // With no contract rate (and not the lone-shift case), the box stays empty.
        if (this.mContractPayRate == null)
        {
          this.mLoading = false;
        }
        else
        {
          this.cb_Level.Items.Add((object) ("Contract: " + this.mContractPayRate.mName));
          this.cb_Level.SelectedIndex = 0;
          if (this.mSitePayRate == null)
          {
            this.mLoading = false;
          }
          else
          {
            this.cb_Level.Items.Add((object) ("Site: " + this.mSitePayRate.mName));
            this.cb_Level.SelectedIndex = 1;
            if (this.mPostPayRate == null)
            {
              this.mLoading = false;
            }
            else
            {
              this.cb_Level.Items.Add((object) ("Post: " + this.mPostPayRate.mName));
              this.cb_Level.SelectedIndex = 2;
              if (this.mShiftPayRate == null)
              {
                this.mLoading = false;
              }
              else
              {
                this.cb_Level.Items.Add((object) ("Shift: " + this.mShiftPayRate.mName));
                this.cb_Level.SelectedIndex = 3;
                if (this.mAssignmentPayRate == null)
                {
                  this.mLoading = false;
                }
                else
                {
                  this.cb_Level.Items.Add((object) ("Assignment: " + this.mAssignmentPayRate.mName));
                  this.cb_Level.SelectedIndex = 4;
                  this.mLoading = false;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Loads the assignment's newest row effective on mEffDate, taking row 0 of the date-descending
    /// result. Because of the inner join, a row is found only when the assignment has a shift, and
    /// that shift's key becomes mShiftKey. When no row exists, the assignment's own name and
    /// FK_Shifts are read instead, and an unsaved PayRate dated mEffDate is created. That rate has
    /// no mPayRatesKey, so it counts as changed and is inserted on save.
    /// </summary>
    protected void LoadAssignment()
    {
      if (this.mAssignmentKey == (PrimaryKey) null)
        return;
      string inText1 = "SELECT sch_payrates.*, sch_assignments.Name AS OwnerName, sch_shifts.PK_Index AS HigherKey FROM sch_payrates INNER JOIN sch_assignments ON sch_payrates.FK_Assignments=sch_assignments.PK_Index INNER JOIN sch_shifts ON sch_assignments.FK_Shifts=sch_shifts.PK_Index WHERE sch_payrates.FK_Assignments=@FK_Owner AND EffDate<=@EffDate ORDER BY EffDate DESC";
      Query query = new Query(this.mConnMgr, inText1, "sch_payrates", false);
      query.AddInputParameter("@FK_Owner", this.mAssignmentKey);
      query.AddInputParameter("@EffDate", (object) this.mEffDate);
      DataTable table = query.Run();
      query.Close();
      if (table.Rows.Count != 0)
      {
        this.mAssignmentPayRate = new PayRate(this.mConnMgr, table.Rows[0], PrimaryKey.EOwner.eAssignment, this.mAssignmentKey);
        this.mShiftKey = new PrimaryKey(table.Rows[0], "HigherKey", PrimaryKey.EOwner.eUnknown);
      }
      else
      {
        string inText2 = "SELECT Name, FK_Shifts FROM sch_assignments WHERE " + PrimaryKey.WhereClause;
        query = new Query(this.mConnMgr, inText2, "sch_assignments", false);
        this.mAssignmentKey.AddWhereParms((QueryBase) query);
        DataTable dataTable = query.Run();
        query.Close();
        // Used as the owner name when the assignment row itself is not found; mShiftKey is then
        // left unchanged.
        string inName = "<unknown>";
        if (dataTable.Rows.Count != 0)
        {
          this.mShiftKey = new PrimaryKey(dataTable.Rows[0], "FK_Shifts", PrimaryKey.EOwner.eUnknown);
          inName = dataTable.Rows[0]["Name"] as string;
        }
        this.mAssignmentPayRate = new PayRate(PrimaryKey.EOwner.eAssignment, this.mAssignmentKey, inName, this.mEffDate);
      }
    }

    /// <summary>
    /// Same pattern one level up. Posts are left-joined, so a shift without a post still yields its
    /// pay rate; mPostKey is set only when the post key is not null. In that case LoadPost and
    /// everything above it return early.
    /// </summary>
    protected void LoadShift()
    {
      if (this.mShiftKey == (PrimaryKey) null)
        return;
      string inText1 = "SELECT sch_payrates.*, sch_shifts.Name AS OwnerName, posts.PK_Index AS HigherKey FROM sch_payrates INNER JOIN sch_shifts ON sch_payrates.FK_Shifts=sch_shifts.PK_Index LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index WHERE sch_payrates.FK_Shifts=@FK_Owner AND EffDate<=@EffDate ORDER BY EffDate DESC";
      Query query = new Query(this.mConnMgr, inText1, "sch_payrates", false);
      query.AddInputParameter("@FK_Owner", this.mShiftKey);
      query.AddInputParameter("@EffDate", (object) this.mEffDate);
      DataTable table = query.Run();
      query.Close();
      if (table.Rows.Count != 0)
      {
        this.mShiftPayRate = new PayRate(this.mConnMgr, table.Rows[0], PrimaryKey.EOwner.eShift, this.mShiftKey);
        if (!table.Rows[0].IsNull("HigherKey"))
          this.mPostKey = new PrimaryKey(table.Rows[0], "HigherKey", PrimaryKey.EOwner.eUnknown);
      }
      else
      {
        string inText2 = "SELECT Name, FK_Posts FROM sch_shifts WHERE " + PrimaryKey.WhereClause;
        query = new Query(this.mConnMgr, inText2, "sch_shifts", false);
        this.mShiftKey.AddWhereParms((QueryBase) query);
        DataTable dataTable = query.Run();
        query.Close();
        string inName = "<unknown>";
        if (dataTable.Rows.Count != 0)
        {
          if (!dataTable.Rows[0].IsNull("FK_Posts"))
            this.mPostKey = new PrimaryKey(dataTable.Rows[0], "FK_Posts", PrimaryKey.EOwner.eUnknown);
          inName = dataTable.Rows[0]["Name"] as string;
        }
        this.mShiftPayRate = new PayRate(PrimaryKey.EOwner.eShift, this.mShiftKey, inName, this.mEffDate);
      }
      // Links this level to the one below it. mLower is set even when there is no assignment rate,
      // in which case it is null.
      if (this.mAssignmentPayRate != null)
        this.mAssignmentPayRate.mHigher = (PayRate) this.mShiftPayRate;
      this.mShiftPayRate.mLower = (PayRate) this.mAssignmentPayRate;
    }

    /// <summary>
    /// Post level: finds the post's newest effective row, or its name and FK_Sites when there is
    /// none, records the site key for LoadSite, and links the post rate below to the shift rate.
    /// </summary>
    protected void LoadPost()
    {
      if (this.mPostKey == (PrimaryKey) null)
        return;
      string inText1 = "SELECT sch_payrates.*, posts.Name AS OwnerName, sites.PK_Index AS HigherKey FROM sch_payrates INNER JOIN posts ON sch_payrates.FK_Posts=posts.PK_Index INNER JOIN sites ON posts.FK_Sites=sites.PK_Index WHERE sch_payrates.FK_Posts=@FK_Owner AND EffDate<=@EffDate ORDER BY EffDate DESC";
      Query query = new Query(this.mConnMgr, inText1, "sch_payrates", false);
      query.AddInputParameter("@FK_Owner", this.mPostKey);
      query.AddInputParameter("@EffDate", (object) this.mEffDate);
      DataTable table = query.Run();
      query.Close();
      if (table.Rows.Count != 0)
      {
        this.mPostPayRate = new PayRate(this.mConnMgr, table.Rows[0], PrimaryKey.EOwner.ePost, this.mPostKey);
        this.mSiteKey = new PrimaryKey(table.Rows[0], "HigherKey", PrimaryKey.EOwner.eUnknown);
      }
      else
      {
        string inText2 = "SELECT Name, FK_Sites FROM posts WHERE " + PrimaryKey.WhereClause;
        query = new Query(this.mConnMgr, inText2, "posts", false);
        this.mPostKey.AddWhereParms((QueryBase) query);
        DataTable dataTable = query.Run();
        query.Close();
        string inName = "<unknown>";
        if (dataTable.Rows.Count != 0)
        {
          this.mSiteKey = new PrimaryKey(dataTable.Rows[0], "FK_Sites", PrimaryKey.EOwner.eUnknown);
          inName = dataTable.Rows[0]["Name"] as string;
        }
        this.mPostPayRate = new PayRate(PrimaryKey.EOwner.ePost, this.mPostKey, inName, this.mEffDate);
      }
      if (this.mShiftPayRate != null)
        this.mShiftPayRate.mHigher = (PayRate) this.mPostPayRate;
      this.mPostPayRate.mLower = (PayRate) this.mShiftPayRate;
    }

    /// <summary>
    /// Site level: finds the site's newest effective row, or its name and FK_Contracts, records the
    /// contract key for LoadContract, and links the result to the post rate.
    /// </summary>
    protected void LoadSite()
    {
      if (this.mSiteKey == (PrimaryKey) null)
        return;
      string inText1 = "SELECT sch_payrates.*, sites.Name AS OwnerName, contracts.PK_Index AS HigherKey FROM sch_payrates INNER JOIN sites ON sch_payrates.FK_Sites=sites.PK_Index INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index WHERE sch_payrates.FK_Sites=@FK_Owner AND EffDate<=@EffDate ORDER BY EffDate DESC";
      Query query = new Query(this.mConnMgr, inText1, "sch_payrates", false);
      query.AddInputParameter("@FK_Owner", this.mSiteKey);
      query.AddInputParameter("@EffDate", (object) this.mEffDate);
      DataTable table = query.Run();
      query.Close();
      if (table.Rows.Count != 0)
      {
        this.mSitePayRate = new PayRate(this.mConnMgr, table.Rows[0], PrimaryKey.EOwner.eSite, this.mSiteKey);
        this.mContractKey = new PrimaryKey(table.Rows[0], "HigherKey", PrimaryKey.EOwner.eUnknown);
      }
      else
      {
        string inText2 = "SELECT Name, FK_Contracts FROM sites WHERE " + PrimaryKey.WhereClause;
        query = new Query(this.mConnMgr, inText2, "sites", false);
        this.mSiteKey.AddWhereParms((QueryBase) query);
        DataTable dataTable = query.Run();
        query.Close();
        string inName = "<unknown>";
        if (dataTable.Rows.Count != 0)
        {
          this.mContractKey = new PrimaryKey(dataTable.Rows[0], "FK_Contracts", PrimaryKey.EOwner.eUnknown);
          inName = dataTable.Rows[0]["Name"] as string;
        }
        this.mSitePayRate = new PayRate(PrimaryKey.EOwner.eSite, this.mSiteKey, inName, this.mEffDate);
      }
      if (this.mPostPayRate != null)
        this.mPostPayRate.mHigher = (PayRate) this.mSitePayRate;
      this.mSitePayRate.mLower = (PayRate) this.mPostPayRate;
    }

    /// <summary>
    /// Top level: the query has no HigherKey because nothing sits above a contract, so this method
    /// only builds the contract rate and links it to the site rate.
    /// </summary>
    protected void LoadContract()
    {
      if (this.mContractKey == (PrimaryKey) null)
        return;
      string inText1 = "SELECT sch_payrates.*, contracts.Name AS OwnerName FROM sch_payrates INNER JOIN contracts ON sch_payrates.FK_Contracts=contracts.PK_Index WHERE sch_payrates.FK_Contracts=@FK_Owner AND EffDate<=@EffDate ORDER BY EffDate DESC";
      Query query = new Query(this.mConnMgr, inText1, "sch_payrates", false);
      query.AddInputParameter("@FK_Owner", this.mContractKey);
      query.AddInputParameter("@EffDate", (object) this.mEffDate);
      DataTable table = query.Run();
      query.Close();
      if (table.Rows.Count != 0)
      {
        this.mContractPayRate = new PayRate(this.mConnMgr, table.Rows[0], PrimaryKey.EOwner.eContract, this.mContractKey);
      }
      else
      {
        string inText2 = "SELECT Name FROM contracts WHERE " + PrimaryKey.WhereClause;
        query = new Query(this.mConnMgr, inText2, "contracts", false);
        this.mContractKey.AddWhereParms((QueryBase) query);
        DataTable dataTable = query.Run();
        query.Close();
        string inName = "<unknown>";
        if (dataTable.Rows.Count != 0)
          inName = dataTable.Rows[0]["Name"] as string;
        this.mContractPayRate = new PayRate(PrimaryKey.EOwner.eContract, this.mContractKey, inName, this.mEffDate);
      }
      if (this.mSitePayRate != null)
        this.mSitePayRate.mHigher = (PayRate) this.mContractPayRate;
      this.mContractPayRate.mLower = (PayRate) this.mSitePayRate;
    }

    /// <summary>
    /// Unchecks the holiday, billing overtime and break-use boxes. If tags are bound and mLoading
    /// is false, the CheckStateChanged handler records each one as this level's own false value.
    /// </summary>
    protected void PrepareForNew()
    {
      this.c_WHolidays.Checked = false;
      this.c_BOvertime.Checked = false;
      this.c_BHolidays.Checked = false;
      this.c_UseGenBreaks.Checked = false;
      this.c_UseMealBreaks.Checked = false;
    }

    /// <summary>
    /// Each Gather overload calls the PayRate setter only when the control's tag has the expected
    /// nullable type and reports CurValueChanged, so untouched fields keep the PayRate's existing
    /// state.
    /// </summary>
    protected void Gather(TextBox inControl, PayRates.SetDecimal inDelegate)
    {
      if (!(inControl.Tag is ValueTag<decimal?> tag) || !tag.CurValueChanged)
        return;
      inDelegate(tag.CurValue);
    }

    protected void Gather(TextBox inControl, PayRates.SetFloat inDelegate)
    {
      if (!(inControl.Tag is ValueTag<float?> tag) || !tag.CurValueChanged)
        return;
      inDelegate(tag.CurValue);
    }

    protected void Gather(TextBox inControl, PayRates.SetInt inDelegate)
    {
      if (!(inControl.Tag is ValueTag<int?> tag) || !tag.CurValueChanged)
        return;
      inDelegate(tag.CurValue);
    }

    protected void Gather(ComboBox inControl, PayRates.SetInt inDelegate)
    {
      if (!(inControl.Tag is ValueTag<int?> tag) || !tag.CurValueChanged)
        return;
      inDelegate(tag.CurValue);
    }

    protected void Gather(CheckBox inControl, PayRates.SetBool inDelegate)
    {
      if (!(inControl.Tag is ValueTag<bool?> tag) || !tag.CurValueChanged)
        return;
      inDelegate(tag.CurValue);
    }

    /// <summary>
    /// Validates the bound controls, then copies changed tag values into mCurrentPayRate. It
    /// returns false, leaving the rate untouched, when a check fails, and returns true when no rate
    /// is bound. Each failing check overwrites the message, so with several failures only the last
    /// one is shown.
    /// </summary>
    protected bool GatherChanges()
    {
      if (this.mCurrentPayRate == null)
        return true;
      string empty = string.Empty;
      if (this.c_WHolidays.Checked && this.t_WHolidayRate.Text.Length == 0)
        empty = "You must specify the holiday rate for wages.";
      if (this.c_WOvertime.Checked && this.t_WOTRate.Text.Length == 0)
        empty = "You must specify the overtime rate for wages.";
      if (this.c_BHolidays.Checked && this.t_BHolidayRate.Text.Length == 0)
        empty = "You must set the billing holiday rate.";
      if (this.c_BOvertime.Checked && this.t_BOTRate.Text.Length == 0)
        empty = "You must set the billing overtime rate.";
      // Break counts must be at most 2 and durations 10 to 90. For example, quantity 3 or duration
      // 95 fails, while quantity 2 with duration 15 passes. Both boxes must hold integer text
      // here, because int.Parse throws on anything else.
      if (this.c_UseGenBreaks.Checked)
      {
        if (this.t_BreaksGeneralDur.Text.Length == 0 || this.t_BreaksGeneralQty.Text.Length == 0)
        {
          empty = "You must specify the quantity and duration of the break.";
        }
        else
        {
          int num1 = int.Parse(this.t_BreaksGeneralQty.Text);
          int num2 = int.Parse(this.t_BreaksGeneralDur.Text);
          if (num1 > 2)
            empty = "You have entered an invalid quantity of general breaks.";
          if (num2 < 10 || num2 > 90)
            empty = "You have entered an invalid duration for general breaks;";
        }
      }
      if (this.c_UseMealBreaks.Checked)
      {
        if (this.t_BreaksMealDur.Text.Length == 0 || this.t_BreaksMealQty.Text.Length == 0)
        {
          empty = "You must specify the quantity and duration of the meal break.";
        }
        else
        {
          int num3 = int.Parse(this.t_BreaksMealQty.Text);
          int num4 = int.Parse(this.t_BreaksMealDur.Text);
          if (num3 > 2)
            empty = "You have entered an invalid quantity of meal breaks.";
          if (num4 < 10 || num4 > 90)
            empty = "You have entered an invalid duration for meal breaks;";
        }
      }
      if (!empty.Equals(string.Empty))
      {
        MessageBox.Show((IWin32Window) this, empty, "Error");
        return false;
      }
      // The handlers return early while mLoading is set, so nothing raised during the copy is
      // recorded as a new edit.
      this.mLoading = true;
      this.Gather(this.c_WHolidays, new PayRates.SetBool(this.mCurrentPayRate.WUseHolRate_));
      this.Gather(this.c_WOvertime, new PayRates.SetBool(this.mCurrentPayRate.WUseOTRate_));
      this.Gather(this.t_WBaseRate, new PayRates.SetDecimal(this.mCurrentPayRate.WBaseRate_));
      this.Gather(this.t_WOTRate, new PayRates.SetDecimal(this.mCurrentPayRate.WOTRate_));
      this.Gather(this.t_WHolidayRate, new PayRates.SetDecimal(this.mCurrentPayRate.WHolRate_));
      this.Gather(this.c_BHolidays, new PayRates.SetBool(this.mCurrentPayRate.BUseHolRate_));
      this.Gather(this.c_BOvertime, new PayRates.SetBool(this.mCurrentPayRate.BUseOTRate_));
      this.Gather(this.t_BBaseRate, new PayRates.SetDecimal(this.mCurrentPayRate.BBaseRate_));
      this.Gather(this.t_BOTRate, new PayRates.SetDecimal(this.mCurrentPayRate.BOTRate_));
      this.Gather(this.t_BHolidayRate, new PayRates.SetDecimal(this.mCurrentPayRate.BHolRate_));
      this.Gather(this.c_UsePTO, new PayRates.SetBool(this.mCurrentPayRate.UsePTO_));
      this.Gather(this.cb_SickPeriod, new PayRates.SetInt(this.mCurrentPayRate.SickPeriod_));
      this.Gather(this.t_SickHours, new PayRates.SetFloat(this.mCurrentPayRate.SickHours_));
      this.Gather(this.c_UseGenBreaks, new PayRates.SetBool(this.mCurrentPayRate.UseGenBreaks_));
      this.Gather(this.c_BreaksGeneralBill, new PayRates.SetBool(this.mCurrentPayRate.GenBreaksBill_));
      this.Gather(this.c_BreaksGeneralPay, new PayRates.SetBool(this.mCurrentPayRate.GenBreaksPay_));
      this.Gather(this.t_BreaksGeneralDur, new PayRates.SetInt(this.mCurrentPayRate.GenBreaksDur_));
      this.Gather(this.t_BreaksGeneralQty, new PayRates.SetInt(this.mCurrentPayRate.GenBreaksQty_));
      this.Gather(this.c_UseMealBreaks, new PayRates.SetBool(this.mCurrentPayRate.UseMealBreaks_));
      this.Gather(this.c_BreaksMealBill, new PayRates.SetBool(this.mCurrentPayRate.MealBreaksBill_));
      this.Gather(this.c_BreaksMealPay, new PayRates.SetBool(this.mCurrentPayRate.MealBreaksPay_));
      this.Gather(this.t_BreaksMealDur, new PayRates.SetInt(this.mCurrentPayRate.MealBreaksDur_));
      this.Gather(this.t_BreaksMealQty, new PayRates.SetInt(this.mCurrentPayRate.MealBreaksQty_));
      this.Gather(this.c_HolWorkBefore, new PayRates.SetBool(this.mCurrentPayRate.HolWorkBefore_));
      this.Gather(this.c_HolWorkAfter, new PayRates.SetBool(this.mCurrentPayRate.HolWorkAfter_));
      this.mLoading = false;
      return true;
    }

    /// <summary>
    /// Gathers the edits of the rate being left before switching; if validation fails, or the same
    /// rate is requested, nothing changes. After binding, mEffDate and the link label take the
    /// rate's own EffDate, which can be earlier than the date that was asked for.
    /// </summary>
    protected void LoadPayrate(PayRate inPayRate)
    {
      if (!this.GatherChanges() || inPayRate == this.mCurrentPayRate)
        return;
      this.mCurrentPayRate = inPayRate;
      if (this.mCurrentPayRate == null)
        return;
      this.LoadGeneral();
      this.LoadBenefits();
      this.LoadVacations();
      this.LoadShiftDiffs();
      this.LoadHolidays();
      this.mEffDate = inPayRate.EffDate;
      this.l_EffDate.Text = this.mEffDate.ToShortDateString();
    }

    /// <summary>
    /// Redraws a tagged control: black when the tag holds this level's own value, grey otherwise.
    /// mLoading is raised so the Text or CheckState assignment does not feed back into the change
    /// handlers.
    /// </summary>
    private void Format(Control inControl)
    {
      if (inControl.Tag == null || !(inControl.Tag is ValueTag inTag))
        return;
      this.mLoading = true;
      if (inTag.UseCurValue)
        inControl.ForeColor = Color.Black;
      else
        inControl.ForeColor = Color.Gray;
      if (inControl is TextBox)
        this.Format((TextBox) inControl, inTag);
      else if (inControl is CheckBox)
        this.Format((CheckBox) inControl, inTag);
      else if (inControl is ComboBox)
        this.Format((ComboBox) inControl, inTag);
      this.mLoading = false;
    }

    /// <summary>
    /// A null or false Value shows Unchecked. A true Value shows Checked when it is this level's
    /// own value and Indeterminate when it is not, which is how a grey inherited "yes" appears.
    /// </summary>
    private void Format(CheckBox inControl, ValueTag inTag)
    {
      if (!(inTag is ValueTag<bool?> valueTag))
        return;
      if (!valueTag.Value.HasValue || !valueTag.Value.GetValueOrDefault(false))
        inControl.CheckState = CheckState.Unchecked;
      else
        inControl.CheckState = inTag.UseCurValue ? CheckState.Checked : CheckState.Indeterminate;
    }

    /// <summary>
    /// Renders the tag's Value: null gives an empty box; decimal and float use two decimals (12.5
    /// shows as "12.50"); int shows plain digits. Tags of other types leave the text unchanged.
    /// </summary>
    private void Format(TextBox inControl, ValueTag inTag)
    {
      if (inTag.Value == null)
      {
        inControl.Text = "";
      }
      else
      {
        if (inTag is ValueTag<decimal?> valueTag1)
        {
          inControl.Text = string.Format("{0:F2}", (object) valueTag1.Value.GetValueOrDefault());
        }
        else
        {
          if (inTag is ValueTag<int?> valueTag3)
          {
            inControl.Text = string.Format("{0}", (object) valueTag3.Value.GetValueOrDefault());
            return;
          }
          if (!(inTag is ValueTag<float?> valueTag2))
            return;
          inControl.Text = string.Format("{0:F2}", (object) valueTag2.Value.GetValueOrDefault());
        }
      }
    }

    /// <summary>
    /// A null Value gives index -1, which clears the selection.
    /// </summary>
    private void Format(ComboBox inControl, ValueTag inTag)
    {
      if (!(inTag is ValueTag<int?> valueTag))
        return;
      inControl.SelectedIndex = valueTag.Value.GetValueOrDefault(-1);
    }

    /// <summary>
    /// Binds a control to a tag and draws it at once; the tag object is shared with the PayRate, so
    /// later handler writes go straight into it.
    /// </summary>
    protected void Set(Control inControl, ValueTag inTag)
    {
      inControl.Tag = (object) inTag;
      this.Format(inControl);
    }

    /// <summary>
    /// Binds each settings control to the matching tag of mCurrentPayRate. It must run with a
    /// non-null current rate, which LoadPayrate ensures.
    /// </summary>
    protected void LoadGeneral()
    {
      this.mLoading = true;
      this.Set((Control) this.c_WHolidays, (ValueTag) this.mCurrentPayRate._WUseHolRate);
      this.Set((Control) this.c_WOvertime, (ValueTag) this.mCurrentPayRate._WUseOTRate);
      this.Set((Control) this.t_WBaseRate, (ValueTag) this.mCurrentPayRate._WBaseRate);
      this.Set((Control) this.t_WOTRate, (ValueTag) this.mCurrentPayRate._WOTRate);
      this.Set((Control) this.t_WHolidayRate, (ValueTag) this.mCurrentPayRate._WHolRate);
      this.Set((Control) this.c_BHolidays, (ValueTag) this.mCurrentPayRate._BUseHolRate);
      this.Set((Control) this.c_BOvertime, (ValueTag) this.mCurrentPayRate._BUseOTRate);
      this.Set((Control) this.t_BBaseRate, (ValueTag) this.mCurrentPayRate._BBaseRate);
      this.Set((Control) this.t_BOTRate, (ValueTag) this.mCurrentPayRate._BOTRate);
      this.Set((Control) this.t_BHolidayRate, (ValueTag) this.mCurrentPayRate._BHolRate);
      this.Set((Control) this.c_UsePTO, (ValueTag) this.mCurrentPayRate._UsePTO);
      this.Set((Control) this.cb_SickPeriod, (ValueTag) this.mCurrentPayRate._SickPeriod);
      this.Set((Control) this.t_SickHours, (ValueTag) this.mCurrentPayRate._SickHours);
      this.Set((Control) this.c_UseGenBreaks, (ValueTag) this.mCurrentPayRate._UseGenBreaks);
      this.Set((Control) this.c_BreaksGeneralBill, (ValueTag) this.mCurrentPayRate._GenBreaksBill);
      this.Set((Control) this.c_BreaksGeneralPay, (ValueTag) this.mCurrentPayRate._GenBreaksPay);
      this.Set((Control) this.t_BreaksGeneralDur, (ValueTag) this.mCurrentPayRate._GenBreaksDur);
      this.Set((Control) this.t_BreaksGeneralQty, (ValueTag) this.mCurrentPayRate._GenBreaksQty);
      this.Set((Control) this.c_UseMealBreaks, (ValueTag) this.mCurrentPayRate._UseMealBreaks);
      this.Set((Control) this.c_BreaksMealBill, (ValueTag) this.mCurrentPayRate._MealBreaksBill);
      this.Set((Control) this.c_BreaksMealPay, (ValueTag) this.mCurrentPayRate._MealBreaksPay);
      this.Set((Control) this.t_BreaksMealDur, (ValueTag) this.mCurrentPayRate._MealBreaksDur);
      this.Set((Control) this.t_BreaksMealQty, (ValueTag) this.mCurrentPayRate._MealBreaksQty);
      this.Set((Control) this.c_HolWorkBefore, (ValueTag) this.mCurrentPayRate._HolWorkBefore);
      this.Set((Control) this.c_HolWorkAfter, (ValueTag) this.mCurrentPayRate._HolWorkAfter);
      this.mLoading = false;
    }

    /// <summary>
    /// Walks from the current rate up through mHigher, so a level's list shows its own benefits in
    /// black followed by inherited ones in grey. For a shift under a post, site and contract, up to
    /// four levels contribute. LoadVacations, LoadShiftDiffs and LoadHolidays repeat this pattern
    /// for their lists.
    /// </summary>
    protected void LoadBenefits()
    {
      this.lv_Benefits.Items.Clear();
      for (PayRate mHigher = this.mCurrentPayRate; mHigher != null; mHigher = mHigher.mHigher)
      {
        foreach (LVI_Benefits mBenefit in mHigher.mBenefits)
        {
          this.lv_Benefits.Items.Add((ListViewItem) mBenefit);
          mBenefit.ForeColor = mHigher == this.mCurrentPayRate ? Color.Black : Color.Gray;
        }
      }
    }

    protected void LoadVacations()
    {
      this.lv_Vacations.Items.Clear();
      for (PayRate mHigher = this.mCurrentPayRate; mHigher != null; mHigher = mHigher.mHigher)
      {
        foreach (LVI_Vacations mVacation in mHigher.mVacations)
        {
          this.lv_Vacations.Items.Add((ListViewItem) mVacation);
          mVacation.ForeColor = mHigher == this.mCurrentPayRate ? Color.Black : Color.Gray;
        }
      }
    }

    protected void LoadShiftDiffs()
    {
      this.lv_ShiftDiffs.Items.Clear();
      for (PayRate mHigher = this.mCurrentPayRate; mHigher != null; mHigher = mHigher.mHigher)
      {
        foreach (LVI_ShiftDiffs mShiftDiff in mHigher.mShiftDiffs)
        {
          this.lv_ShiftDiffs.Items.Add((ListViewItem) mShiftDiff);
          mShiftDiff.ForeColor = mHigher == this.mCurrentPayRate ? Color.Black : Color.Gray;
        }
      }
    }

    protected void LoadHolidays()
    {
      this.lv_Holidays.Items.Clear();
      for (PayRate mHigher = this.mCurrentPayRate; mHigher != null; mHigher = mHigher.mHigher)
      {
        foreach (LVI_Holidays mHoliday in mHigher.mHolidays)
        {
          this.lv_Holidays.Items.Add((ListViewItem) mHoliday);
          mHoliday.ForeColor = mHigher == this.mCurrentPayRate ? Color.Black : Color.Gray;
        }
      }
    }

    /// <summary>
    /// A rate needs saving when its own fields changed, when it was never stored (no mPayRatesKey,
    /// as for rates created when no row existed), or when any of its benefits, holidays, vacations
    /// or shift differentials changed. A null rate never needs saving.
    /// </summary>
    protected bool PayRateChanged(PayRate inPayrate)
    {
      if (inPayrate == null)
        return false;
      if (inPayrate.Changed)
        return true;
      if (inPayrate.mPayRatesKey == (PrimaryKey) null)
        return true;
      foreach (LVI_Benefits mBenefit in inPayrate.Benefits)
      {
        if (mBenefit.Changed)
          return true;
      }
      foreach (LVI_Holidays mHoliday in inPayrate.Holidays)
      {
        if (mHoliday.Changed)
          return true;
      }
      foreach (LVI_Vacations mVacation in inPayrate.Vacations)
      {
        if (mVacation.Changed)
          return true;
      }
      foreach (LVI_ShiftDiffs mShiftDiff in inPayrate.ShiftDiffs)
      {
        if (mShiftDiff.Changed)
          return true;
      }
      return false;
    }

    /// <summary>
    /// True when any of the five levels needs saving, not just the displayed one.
    /// </summary>
    protected bool HasChanges
    {
      get
      {
        if (this.PayRateChanged(this.mAssignmentPayRate))
          return true;
        if (this.PayRateChanged(this.mShiftPayRate))
          return true;
        if (this.PayRateChanged(this.mPostPayRate))
          return true;
        return this.PayRateChanged(this.mSitePayRate) || this.PayRateChanged(this.mContractPayRate);
      }
    }

    /// <summary>
    /// Gathers the displayed level's edits, then returns true without a prompt when nothing needs
    /// saving. Otherwise it asks for an effective date no earlier than mEffDate and writes every
    /// loaded level, assignment first. For each level SaveGeneral runs before the child lists,
    /// because the children are saved against the mPayRatesKey that SaveGeneral may have just
    /// assigned.
    /// </summary>
    protected bool DoSave()
    {
      if (!this.GatherChanges())
        return false;
      if (!this.HasChanges)
        return true;
      GetOneDate getOneDate = new GetOneDate("Please select the effective date for your changes:", this.mEffDate);
      // Cancelling the date prompt returns false, so the form stays open with its edits intact.
      if (getOneDate.ShowDialog((IWin32Window) this) == DialogResult.Cancel)
        return false;
      if (getOneDate.Date < this.mEffDate)
      {
        MessageBox.Show((IWin32Window) this, "The new effective date cannot be prior to the current effective date.", "Cannot Save");
        return false;
      }
      this.mEffDate = getOneDate.Date;
      if (this.mAssignmentPayRate != null)
      {
        this.SaveGeneral(this.mAssignmentPayRate);
        this.SaveBenefits(this.mAssignmentPayRate);
        this.SaveVacations(this.mAssignmentPayRate);
        this.SaveShiftDiffs(this.mAssignmentPayRate);
        this.SaveHolidays(this.mAssignmentPayRate);
      }
      if (this.mShiftPayRate != null)
      {
        this.SaveGeneral(this.mShiftPayRate);
        this.SaveBenefits(this.mShiftPayRate);
        this.SaveVacations(this.mShiftPayRate);
        this.SaveShiftDiffs(this.mShiftPayRate);
        this.SaveHolidays(this.mShiftPayRate);
      }
      if (this.mPostPayRate != null)
      {
        this.SaveGeneral(this.mPostPayRate);
        this.SaveBenefits(this.mPostPayRate);
        this.SaveVacations(this.mPostPayRate);
        this.SaveShiftDiffs(this.mPostPayRate);
        this.SaveHolidays(this.mPostPayRate);
      }
      if (this.mSitePayRate != null)
      {
        this.SaveGeneral(this.mSitePayRate);
        this.SaveBenefits(this.mSitePayRate);
        this.SaveVacations(this.mSitePayRate);
        this.SaveShiftDiffs(this.mSitePayRate);
        this.SaveHolidays(this.mSitePayRate);
      }
      if (this.mContractPayRate != null)
      {
        this.SaveGeneral(this.mContractPayRate);
        this.SaveBenefits(this.mContractPayRate);
        this.SaveVacations(this.mContractPayRate);
        this.SaveShiftDiffs(this.mContractPayRate);
        this.SaveHolidays(this.mContractPayRate);
      }
      return true;
    }

    /// <summary>
    /// A tag whose Value is null is written as a database null; the PrimaryKey cast only selects
    /// that parameter overload. Otherwise the tag's CurValue is sent, typed by the tag's generic
    /// argument, and any other tag type sends CurValue's string form. A null tag adds no parameter.
    /// </summary>
    private void AddParm(QueryBase inQuery, string inField, ValueTag tag)
    {
      if (tag == null)
        return;
      if (tag.Value == null)
        inQuery.AddInputParameter(inField, (PrimaryKey) null);
      else if (tag is ValueTag<decimal?> valueTag1)
        inQuery.AddInputParameter(inField, (object) valueTag1.CurValue);
      else if (tag is ValueTag<float?> valueTag2)
        inQuery.AddInputParameter(inField, (object) valueTag2.CurValue);
      else if (tag is ValueTag<int?> valueTag3)
        inQuery.AddInputParameter(inField, (object) valueTag3.CurValue);
      else if (tag is ValueTag<bool?> valueTag4)
        inQuery.AddInputParameter(inField, (object) valueTag4.CurValue);
      else
        inQuery.AddInputParameter(inField, (object) tag.CurValue?.ToString());
    }

    /// <summary>
    /// Skips rates that are stored and unchanged. It inserts a new row when the rate was never
    /// stored or its EffDate differs from the save date, so the earlier-dated row stays in place,
    /// and it updates the row in place when the dates match. For example, a rate effective on an
    /// earlier date saved under a later one gets a new row.
    /// </summary>
    protected void SaveGeneral(PayRate inPayRate)
    {
      if (inPayRate == null || !inPayRate.Changed && inPayRate.mPayRatesKey != (PrimaryKey) null)
        return;
      bool flag = inPayRate.mPayRatesKey == (PrimaryKey) null || inPayRate.EffDate != this.mEffDate;
      // Both INSERT and UPDATE use the SET column list. Only the owner's foreign key column gets a
      // value, and the other four are written as null.
      string inText = (flag ? "INSERT INTO " : "UPDATE ") + "sch_payrates SET FK_Contracts=@FK_Contracts, FK_Sites=@FK_Sites, FK_Posts=@FK_Posts, FK_Shifts=@FK_Shifts, FK_Assignments=@FK_Assignments,WUseOvertimeRate=@WUseOvertimeRate, WUseHolidayRate=@WUseHolidayRate, WBaseRate=@WBaseRate,WOTRate=@WOTRate, WHolRate=@WHolRate, BUseOvertimeRate=@BUseOvertimeRate, BUseHolidayRate=@BUseHolidayRate,BBaseRate=@BBaseRate, BOTRate=@BOTRate, BHolRate=@BHolRate, UseGeneralBreaks=@UseGeneralBreaks,GenBreaksQty=@GenBreaksQty, GenBreaksDur=@GenBreaksDur,GenBreaksPay=@GenBreaksPay, GenBreaksBill=@GenBreaksBill, UseMealBreaks=@UseMealBreaks,MealBreaksQty=@MealBreaksQty, MealBreaksDur=@MealBreaksDur, MealBreaksPay=@MealBreaksPay, MealBreaksBill=@MealBreaksBill,SickHours=@SickHours, SickPeriod=@SickPeriod, UsePTO=@UsePTO, UseVacation=@UseVacation,HolWorkBefore=@HolWorkBefore, HolWorkAfter=@HolWorkAfter, BillingOptions=@BillingOptions,EffDate=@EffDate";
      if (!flag)
        inText = inText + " WHERE " + PrimaryKey.WhereClause;
      NonQuery nonQuery = new NonQuery(this.mConnMgr, inText);
      if (!flag)
        inPayRate.mPayRatesKey.AddWhereParms((QueryBase) nonQuery);
      nonQuery.AddInputParameter("@EffDate", (object) this.mEffDate);
      nonQuery.AddInputParameter("@FK_Contracts", inPayRate.mOwner == PrimaryKey.EOwner.eContract ? inPayRate.mOwnerKey : null);
      nonQuery.AddInputParameter("@FK_Sites", inPayRate.mOwner == PrimaryKey.EOwner.eSite ? inPayRate.mOwnerKey : null);
      nonQuery.AddInputParameter("@FK_Posts", inPayRate.mOwner == PrimaryKey.EOwner.ePost ? inPayRate.mOwnerKey : null);
      nonQuery.AddInputParameter("@FK_Shifts", inPayRate.mOwner == PrimaryKey.EOwner.eShift ? inPayRate.mOwnerKey : null);
      nonQuery.AddInputParameter("@FK_Assignments", inPayRate.mOwner == PrimaryKey.EOwner.eAssignment ? inPayRate.mOwnerKey : null);
      this.AddParm((QueryBase) nonQuery, "@WUseOvertimeRate", inPayRate._WUseOTRate);
      this.AddParm((QueryBase) nonQuery, "@WUseHolidayRate", inPayRate._WUseHolRate);
      this.AddParm((QueryBase) nonQuery, "@WBaseRate", inPayRate._WBaseRate);
      this.AddParm((QueryBase) nonQuery, "@WOTRate", inPayRate._WOTRate);
      this.AddParm((QueryBase) nonQuery, "@WHolRate", inPayRate._WHolRate);
      this.AddParm((QueryBase) nonQuery, "@BUseOvertimeRate", inPayRate._BUseOTRate);
      this.AddParm((QueryBase) nonQuery, "@BUseHolidayRate", inPayRate._BUseHolRate);
      this.AddParm((QueryBase) nonQuery, "@BBaseRate", inPayRate._BBaseRate);
      this.AddParm((QueryBase) nonQuery, "@BOTRate", inPayRate._BOTRate);
      this.AddParm((QueryBase) nonQuery, "@BHolRate", inPayRate._BHolRate);
      nonQuery.AddInputParameter("@BillingOptions", (object) (int) inPayRate.BillingOptions);
      this.AddParm((QueryBase) nonQuery, "@UseGeneralBreaks", inPayRate._UseGenBreaks);
      this.AddParm((QueryBase) nonQuery, "@GenBreaksPay", inPayRate._GenBreaksPay);
      this.AddParm((QueryBase) nonQuery, "@GenBreaksBill", inPayRate._GenBreaksBill);
      this.AddParm((QueryBase) nonQuery, "@GenBreaksQty", inPayRate._GenBreaksQty);
      this.AddParm((QueryBase) nonQuery, "@GenBreaksDur", inPayRate._GenBreaksDur);
      this.AddParm((QueryBase) nonQuery, "@UseMealBreaks", inPayRate._UseMealBreaks);
      this.AddParm((QueryBase) nonQuery, "@MealBreaksPay", inPayRate._MealBreaksPay);
      this.AddParm((QueryBase) nonQuery, "@MealBreaksBill", inPayRate._MealBreaksBill);
      this.AddParm((QueryBase) nonQuery, "@MealBreaksQty", inPayRate._MealBreaksQty);
      this.AddParm((QueryBase) nonQuery, "@MealBreaksDur", inPayRate._MealBreaksDur);
      this.AddParm((QueryBase) nonQuery, "@UsePTO", inPayRate._UsePTO);
      // UseVacation is derived from whether the rate has any vacation items rather than from a
      // control.
      nonQuery.AddInputParameter("@UseVacation", inPayRate.Vacations != null && inPayRate.Vacations.Count > 0);
      this.AddParm((QueryBase) nonQuery, "@SickPeriod", inPayRate._SickPeriod);
      this.AddParm((QueryBase) nonQuery, "@SickHours", inPayRate._SickHours);
      this.AddParm((QueryBase) nonQuery, "@HolWorkBefore", inPayRate._HolWorkBefore);
      this.AddParm((QueryBase) nonQuery, "@HolWorkAfter", inPayRate._HolWorkAfter);
      // Run receives null for an insert and the existing key for an update, and the key it returns
      // becomes the rate's key for the child saves that follow.
      inPayRate.mPayRatesKey = nonQuery.Run(flag ? (PrimaryKey) null : inPayRate.mPayRatesKey);
      nonQuery.Close();
      // After an insert, every child item is flagged New so it is written under the new row's key
      // rather than updated under the old one.
      if (!flag)
        return;
      foreach (LVI_Benefits mBenefit in inPayRate.Benefits)
        mBenefit.New = true;
      foreach (LVI_Vacations mVacation in inPayRate.Vacations)
        mVacation.New = true;
      foreach (LVI_ShiftDiffs mShiftDiff in inPayRate.ShiftDiffs)
        mShiftDiff.New = true;
      foreach (LVI_Holidays mHoliday in inPayRate.Holidays)
        mHoliday.New = true;
    }

    /// <summary>
    /// Each item saves itself against the rate's current key. SaveVacations, SaveShiftDiffs and
    /// SaveHolidays follow the same pattern.
    /// </summary>
    protected void SaveBenefits(PayRate inPayRate)
    {
      foreach (LVI_Benefits mBenefit in inPayRate.Benefits)
        mBenefit.Save(this.mConnMgr, inPayRate.mPayRatesKey);
    }

    protected void SaveVacations(PayRate inPayRate)
    {
      foreach (LVI_Vacations mVacation in inPayRate.Vacations)
        mVacation.Save(this.mConnMgr, inPayRate.mPayRatesKey);
    }

    protected void SaveShiftDiffs(PayRate inPayRate)
    {
      foreach (LVI_ShiftDiffs mShiftDiff in inPayRate.ShiftDiffs)
        mShiftDiff.Save(this.mConnMgr, inPayRate.mPayRatesKey);
    }

    protected void SaveHolidays(PayRate inPayRate)
    {
      foreach (LVI_Holidays mHoliday in inPayRate.Holidays)
        mHoliday.Save(this.mConnMgr, inPayRate.mPayRatesKey);
    }

    /// <summary>
    /// Disposes designer components such as the context menu along with the form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout, with texts and positions read from the form's resources. The settings check
    /// boxes are three-state, so they can show an Indeterminate inherited value, and four of them
    /// start checked before any tag is bound. The overtime and holiday rate boxes share the
    /// multiplier menu. Enter triggers Save and Escape triggers Cancel, which closes with
    /// DialogResult.Cancel and writes nothing.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = (System.ComponentModel.IContainer) new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof (PayRates));
      this.b_Cancel = new Button();
      this.b_Save = new Button();
      this.gb_Wages = new GroupBox();
      this.c_WOvertime = new CheckBox();
      this.t_WOTRate = new TextBox();
      this.cm_Multiplier = new ContextMenuStrip(this.components);
      this.mi_Mult15x = new ToolStripMenuItem();
      this.mi_Mul20x = new ToolStripMenuItem();
      this.c_WHolidays = new CheckBox();
      this.t_WHolidayRate = new TextBox();
      this.t_WBaseRate = new TextBox();
      this.label3 = new Label();
      this.gb_Billing = new GroupBox();
      this.c_BHolidays = new CheckBox();
      this.c_BOvertime = new CheckBox();
      this.t_BHolidayRate = new TextBox();
      this.t_BOTRate = new TextBox();
      this.t_BBaseRate = new TextBox();
      this.label7 = new Label();
      this.gb_Breaks = new GroupBox();
      this.c_UseMealBreaks = new CheckBox();
      this.c_UseGenBreaks = new CheckBox();
      this.c_BreaksMealBill = new CheckBox();
      this.c_BreaksGeneralBill = new CheckBox();
      this.c_BreaksMealPay = new CheckBox();
      this.c_BreaksGeneralPay = new CheckBox();
      this.label15 = new Label();
      this.label14 = new Label();
      this.label13 = new Label();
      this.label12 = new Label();
      this.t_BreaksMealDur = new TextBox();
      this.t_BreaksMealQty = new TextBox();
      this.t_BreaksGeneralDur = new TextBox();
      this.t_BreaksGeneralQty = new TextBox();
      this.gb_ShiftDiffs = new GroupBox();
      this.b_SDRemove = new Button();
      this.b_SDEdit = new Button();
      this.b_SDAdd = new Button();
      this.lv_ShiftDiffs = new ListView();
      this.ch_StartTime = new ColumnHeader();
      this.ch_EndTime = new ColumnHeader();
      this.ch_SDRate = new ColumnHeader();
      this.gb_Holidays = new GroupBox();
      this.label19 = new Label();
      this.c_HolWorkAfter = new CheckBox();
      this.c_HolWorkBefore = new CheckBox();
      this.b_HolRemove = new Button();
      this.b_HolAdd = new Button();
      this.lv_Holidays = new ListView();
      this.ch_Holiday = new ColumnHeader();
      this.gb_Benefits = new GroupBox();
      this.b_BenefitRemove = new Button();
      this.b_BenefitEdit = new Button();
      this.b_BenefitAdd = new Button();
      this.lv_Benefits = new ListView();
      this.ch_Name = new ColumnHeader();
      this.ch_Rate = new ColumnHeader();
      this.ch_OnPaycheck = new ColumnHeader();
      this.ch_MinHours = new ColumnHeader();
      this.ch_MaxHours = new ColumnHeader();
      this.gb_SickLeave = new GroupBox();
      this.cb_SickPeriod = new ComboBox();
      this.label4 = new Label();
      this.t_SickHours = new TextBox();
      this.gb_Vacation = new GroupBox();
      this.c_UsePTO = new CheckBox();
      this.b_VacRemove = new Button();
      this.b_VacEdit = new Button();
      this.b_VacAdd = new Button();
      this.lv_Vacations = new ListView();
      this.ch_VacYears = new ColumnHeader();
      this.ch_VacHours = new ColumnHeader();
      this.label1 = new Label();
      this.cb_Level = new ComboBox();
      this.b_Billing = new Button();
      this.l_EffDate = new LinkLabel();
      this.gb_Wages.SuspendLayout();
      this.cm_Multiplier.SuspendLayout();
      this.gb_Billing.SuspendLayout();
      this.gb_Breaks.SuspendLayout();
      this.gb_ShiftDiffs.SuspendLayout();
      this.gb_Holidays.SuspendLayout();
      this.gb_Benefits.SuspendLayout();
      this.gb_SickLeave.SuspendLayout();
      this.gb_Vacation.SuspendLayout();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.b_Cancel, "b_Cancel");
      this.b_Cancel.DialogResult = DialogResult.Cancel;
      this.b_Cancel.Name = "b_Cancel";
      componentResourceManager.ApplyResources((object) this.b_Save, "b_Save");
      this.b_Save.Name = "b_Save";
      this.b_Save.Click += new EventHandler(this.b_Save_Click);
      componentResourceManager.ApplyResources((object) this.gb_Wages, "gb_Wages");
      this.gb_Wages.Controls.Add((Control) this.c_WOvertime);
      this.gb_Wages.Controls.Add((Control) this.t_WOTRate);
      this.gb_Wages.Controls.Add((Control) this.c_WHolidays);
      this.gb_Wages.Controls.Add((Control) this.t_WHolidayRate);
      this.gb_Wages.Controls.Add((Control) this.t_WBaseRate);
      this.gb_Wages.Controls.Add((Control) this.label3);
      this.gb_Wages.Name = "gb_Wages";
      this.gb_Wages.TabStop = false;
      componentResourceManager.ApplyResources((object) this.c_WOvertime, "c_WOvertime");
      this.c_WOvertime.Name = "c_WOvertime";
      this.c_WOvertime.ThreeState = true;
      this.c_WOvertime.CheckStateChanged += new EventHandler(this.c_WOvertime_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.t_WOTRate, "t_WOTRate");
      this.t_WOTRate.ContextMenuStrip = this.cm_Multiplier;
      this.t_WOTRate.Name = "t_WOTRate";
      componentResourceManager.ApplyResources((object) this.cm_Multiplier, "cm_Multiplier");
      this.cm_Multiplier.Items.AddRange(new ToolStripItem[2]{ (ToolStripItem) this.mi_Mult15x, (ToolStripItem) this.mi_Mul20x });
      this.cm_Multiplier.Name = "cm_Multiplier";
      componentResourceManager.ApplyResources((object) this.mi_Mult15x, "mi_Mult15x");
      this.mi_Mult15x.Name = "mi_Mult15x";
      this.mi_Mult15x.Click += new EventHandler(this.mi_Mult15x_Click);
      componentResourceManager.ApplyResources((object) this.mi_Mul20x, "mi_Mul20x");
      this.mi_Mul20x.Name = "mi_Mul20x";
      this.mi_Mul20x.Click += new EventHandler(this.mi_Mul20x_Click);
      componentResourceManager.ApplyResources((object) this.c_WHolidays, "c_WHolidays");
      this.c_WHolidays.Name = "c_WHolidays";
      this.c_WHolidays.ThreeState = true;
      this.c_WHolidays.CheckStateChanged += new EventHandler(this.c_WHolidays_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.t_WHolidayRate, "t_WHolidayRate");
      this.t_WHolidayRate.ContextMenuStrip = this.cm_Multiplier;
      this.t_WHolidayRate.Name = "t_WHolidayRate";
      componentResourceManager.ApplyResources((object) this.t_WBaseRate, "t_WBaseRate");
      this.t_WBaseRate.Name = "t_WBaseRate";
      componentResourceManager.ApplyResources((object) this.label3, "label3");
      this.label3.Name = "label3";
      componentResourceManager.ApplyResources((object) this.gb_Billing, "gb_Billing");
      this.gb_Billing.Controls.Add((Control) this.c_BHolidays);
      this.gb_Billing.Controls.Add((Control) this.c_BOvertime);
      this.gb_Billing.Controls.Add((Control) this.t_BHolidayRate);
      this.gb_Billing.Controls.Add((Control) this.t_BOTRate);
      this.gb_Billing.Controls.Add((Control) this.t_BBaseRate);
      this.gb_Billing.Controls.Add((Control) this.label7);
      this.gb_Billing.Name = "gb_Billing";
      this.gb_Billing.TabStop = false;
      componentResourceManager.ApplyResources((object) this.c_BHolidays, "c_BHolidays");
      this.c_BHolidays.Name = "c_BHolidays";
      this.c_BHolidays.ThreeState = true;
      this.c_BHolidays.CheckStateChanged += new EventHandler(this.c_BHolidays_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.c_BOvertime, "c_BOvertime");
      this.c_BOvertime.Name = "c_BOvertime";
      this.c_BOvertime.ThreeState = true;
      this.c_BOvertime.CheckStateChanged += new EventHandler(this.c_BOvertime_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.t_BHolidayRate, "t_BHolidayRate");
      this.t_BHolidayRate.ContextMenuStrip = this.cm_Multiplier;
      this.t_BHolidayRate.Name = "t_BHolidayRate";
      componentResourceManager.ApplyResources((object) this.t_BOTRate, "t_BOTRate");
      this.t_BOTRate.ContextMenuStrip = this.cm_Multiplier;
      this.t_BOTRate.Name = "t_BOTRate";
      componentResourceManager.ApplyResources((object) this.t_BBaseRate, "t_BBaseRate");
      this.t_BBaseRate.Name = "t_BBaseRate";
      componentResourceManager.ApplyResources((object) this.label7, "label7");
      this.label7.Name = "label7";
      componentResourceManager.ApplyResources((object) this.gb_Breaks, "gb_Breaks");
      this.gb_Breaks.Controls.Add((Control) this.c_UseMealBreaks);
      this.gb_Breaks.Controls.Add((Control) this.c_UseGenBreaks);
      this.gb_Breaks.Controls.Add((Control) this.c_BreaksMealBill);
      this.gb_Breaks.Controls.Add((Control) this.c_BreaksGeneralBill);
      this.gb_Breaks.Controls.Add((Control) this.c_BreaksMealPay);
      this.gb_Breaks.Controls.Add((Control) this.c_BreaksGeneralPay);
      this.gb_Breaks.Controls.Add((Control) this.label15);
      this.gb_Breaks.Controls.Add((Control) this.label14);
      this.gb_Breaks.Controls.Add((Control) this.label13);
      this.gb_Breaks.Controls.Add((Control) this.label12);
      this.gb_Breaks.Controls.Add((Control) this.t_BreaksMealDur);
      this.gb_Breaks.Controls.Add((Control) this.t_BreaksMealQty);
      this.gb_Breaks.Controls.Add((Control) this.t_BreaksGeneralDur);
      this.gb_Breaks.Controls.Add((Control) this.t_BreaksGeneralQty);
      this.gb_Breaks.Name = "gb_Breaks";
      this.gb_Breaks.TabStop = false;
      componentResourceManager.ApplyResources((object) this.c_UseMealBreaks, "c_UseMealBreaks");
      this.c_UseMealBreaks.Name = "c_UseMealBreaks";
      this.c_UseMealBreaks.ThreeState = true;
      this.c_UseMealBreaks.CheckStateChanged += new EventHandler(this.c_UseMealBreaks_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.c_UseGenBreaks, "c_UseGenBreaks");
      this.c_UseGenBreaks.Name = "c_UseGenBreaks";
      this.c_UseGenBreaks.ThreeState = true;
      this.c_UseGenBreaks.CheckStateChanged += new EventHandler(this.c_UseGenBreaks_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.c_BreaksMealBill, "c_BreaksMealBill");
      this.c_BreaksMealBill.Name = "c_BreaksMealBill";
      this.c_BreaksMealBill.ThreeState = true;
      componentResourceManager.ApplyResources((object) this.c_BreaksGeneralBill, "c_BreaksGeneralBill");
      this.c_BreaksGeneralBill.Checked = true;
      this.c_BreaksGeneralBill.CheckState = CheckState.Checked;
      this.c_BreaksGeneralBill.Name = "c_BreaksGeneralBill";
      this.c_BreaksGeneralBill.ThreeState = true;
      componentResourceManager.ApplyResources((object) this.c_BreaksMealPay, "c_BreaksMealPay");
      this.c_BreaksMealPay.Name = "c_BreaksMealPay";
      this.c_BreaksMealPay.ThreeState = true;
      componentResourceManager.ApplyResources((object) this.c_BreaksGeneralPay, "c_BreaksGeneralPay");
      this.c_BreaksGeneralPay.Checked = true;
      this.c_BreaksGeneralPay.CheckState = CheckState.Checked;
      this.c_BreaksGeneralPay.Name = "c_BreaksGeneralPay";
      this.c_BreaksGeneralPay.ThreeState = true;
      componentResourceManager.ApplyResources((object) this.label15, "label15");
      this.label15.Name = "label15";
      componentResourceManager.ApplyResources((object) this.label14, "label14");
      this.label14.Name = "label14";
      componentResourceManager.ApplyResources((object) this.label13, "label13");
      this.label13.Name = "label13";
      componentResourceManager.ApplyResources((object) this.label12, "label12");
      this.label12.Name = "label12";
      componentResourceManager.ApplyResources((object) this.t_BreaksMealDur, "t_BreaksMealDur");
      this.t_BreaksMealDur.Name = "t_BreaksMealDur";
      componentResourceManager.ApplyResources((object) this.t_BreaksMealQty, "t_BreaksMealQty");
      this.t_BreaksMealQty.Name = "t_BreaksMealQty";
      componentResourceManager.ApplyResources((object) this.t_BreaksGeneralDur, "t_BreaksGeneralDur");
      this.t_BreaksGeneralDur.Name = "t_BreaksGeneralDur";
      componentResourceManager.ApplyResources((object) this.t_BreaksGeneralQty, "t_BreaksGeneralQty");
      this.t_BreaksGeneralQty.Name = "t_BreaksGeneralQty";
      componentResourceManager.ApplyResources((object) this.gb_ShiftDiffs, "gb_ShiftDiffs");
      this.gb_ShiftDiffs.Controls.Add((Control) this.b_SDRemove);
      this.gb_ShiftDiffs.Controls.Add((Control) this.b_SDEdit);
      this.gb_ShiftDiffs.Controls.Add((Control) this.b_SDAdd);
      this.gb_ShiftDiffs.Controls.Add((Control) this.lv_ShiftDiffs);
      this.gb_ShiftDiffs.Name = "gb_ShiftDiffs";
      this.gb_ShiftDiffs.TabStop = false;
      componentResourceManager.ApplyResources((object) this.b_SDRemove, "b_SDRemove");
      this.b_SDRemove.Name = "b_SDRemove";
      this.b_SDRemove.Click += new EventHandler(this.b_SDRemove_Click);
      componentResourceManager.ApplyResources((object) this.b_SDEdit, "b_SDEdit");
      this.b_SDEdit.Name = "b_SDEdit";
      this.b_SDEdit.Click += new EventHandler(this.b_SDEdit_Click);
      componentResourceManager.ApplyResources((object) this.b_SDAdd, "b_SDAdd");
      this.b_SDAdd.Name = "b_SDAdd";
      this.b_SDAdd.Click += new EventHandler(this.b_SDAdd_Click);
      componentResourceManager.ApplyResources((object) this.lv_ShiftDiffs, "lv_ShiftDiffs");
      this.lv_ShiftDiffs.Columns.AddRange(new ColumnHeader[3]{ this.ch_StartTime, this.ch_EndTime, this.ch_SDRate });
      this.lv_ShiftDiffs.FullRowSelect = true;
      this.lv_ShiftDiffs.Name = "lv_ShiftDiffs";
      this.lv_ShiftDiffs.UseCompatibleStateImageBehavior = false;
      this.lv_ShiftDiffs.View = View.Details;
      this.lv_ShiftDiffs.DoubleClick += new EventHandler(this.lv_ShiftDiffs_DoubleClick);
      componentResourceManager.ApplyResources((object) this.ch_StartTime, "ch_StartTime");
      componentResourceManager.ApplyResources((object) this.ch_EndTime, "ch_EndTime");
      componentResourceManager.ApplyResources((object) this.ch_SDRate, "ch_SDRate");
      componentResourceManager.ApplyResources((object) this.gb_Holidays, "gb_Holidays");
      this.gb_Holidays.Controls.Add((Control) this.label19);
      this.gb_Holidays.Controls.Add((Control) this.c_HolWorkAfter);
      this.gb_Holidays.Controls.Add((Control) this.c_HolWorkBefore);
      this.gb_Holidays.Controls.Add((Control) this.b_HolRemove);
      this.gb_Holidays.Controls.Add((Control) this.b_HolAdd);
      this.gb_Holidays.Controls.Add((Control) this.lv_Holidays);
      this.gb_Holidays.Name = "gb_Holidays";
      this.gb_Holidays.TabStop = false;
      componentResourceManager.ApplyResources((object) this.label19, "label19");
      this.label19.Name = "label19";
      componentResourceManager.ApplyResources((object) this.c_HolWorkAfter, "c_HolWorkAfter");
      this.c_HolWorkAfter.Checked = true;
      this.c_HolWorkAfter.CheckState = CheckState.Checked;
      this.c_HolWorkAfter.Name = "c_HolWorkAfter";
      this.c_HolWorkAfter.ThreeState = true;
      componentResourceManager.ApplyResources((object) this.c_HolWorkBefore, "c_HolWorkBefore");
      this.c_HolWorkBefore.Checked = true;
      this.c_HolWorkBefore.CheckState = CheckState.Checked;
      this.c_HolWorkBefore.Name = "c_HolWorkBefore";
      this.c_HolWorkBefore.ThreeState = true;
      componentResourceManager.ApplyResources((object) this.b_HolRemove, "b_HolRemove");
      this.b_HolRemove.Name = "b_HolRemove";
      this.b_HolRemove.Click += new EventHandler(this.b_HolRemove_Click);
      componentResourceManager.ApplyResources((object) this.b_HolAdd, "b_HolAdd");
      this.b_HolAdd.Name = "b_HolAdd";
      this.b_HolAdd.Click += new EventHandler(this.b_HolAdd_Click);
      componentResourceManager.ApplyResources((object) this.lv_Holidays, "lv_Holidays");
      this.lv_Holidays.Columns.AddRange(new ColumnHeader[1]{ this.ch_Holiday });
      this.lv_Holidays.FullRowSelect = true;
      this.lv_Holidays.Name = "lv_Holidays";
      this.lv_Holidays.UseCompatibleStateImageBehavior = false;
      this.lv_Holidays.View = View.Details;
      componentResourceManager.ApplyResources((object) this.ch_Holiday, "ch_Holiday");
      componentResourceManager.ApplyResources((object) this.gb_Benefits, "gb_Benefits");
      this.gb_Benefits.Controls.Add((Control) this.b_BenefitRemove);
      this.gb_Benefits.Controls.Add((Control) this.b_BenefitEdit);
      this.gb_Benefits.Controls.Add((Control) this.b_BenefitAdd);
      this.gb_Benefits.Controls.Add((Control) this.lv_Benefits);
      this.gb_Benefits.Name = "gb_Benefits";
      this.gb_Benefits.TabStop = false;
      componentResourceManager.ApplyResources((object) this.b_BenefitRemove, "b_BenefitRemove");
      this.b_BenefitRemove.Name = "b_BenefitRemove";
      this.b_BenefitRemove.Click += new EventHandler(this.b_BenefitRemove_Click);
      componentResourceManager.ApplyResources((object) this.b_BenefitEdit, "b_BenefitEdit");
      this.b_BenefitEdit.Name = "b_BenefitEdit";
      this.b_BenefitEdit.Click += new EventHandler(this.b_BenefitEdit_Click);
      componentResourceManager.ApplyResources((object) this.b_BenefitAdd, "b_BenefitAdd");
      this.b_BenefitAdd.Name = "b_BenefitAdd";
      this.b_BenefitAdd.Click += new EventHandler(this.b_BenefitAdd_Click);
      componentResourceManager.ApplyResources((object) this.lv_Benefits, "lv_Benefits");
      this.lv_Benefits.Columns.AddRange(new ColumnHeader[5]{ this.ch_Name, this.ch_Rate, this.ch_OnPaycheck, this.ch_MinHours, this.ch_MaxHours });
      this.lv_Benefits.FullRowSelect = true;
      this.lv_Benefits.MultiSelect = false;
      this.lv_Benefits.Name = "lv_Benefits";
      this.lv_Benefits.UseCompatibleStateImageBehavior = false;
      this.lv_Benefits.View = View.Details;
      this.lv_Benefits.DoubleClick += new EventHandler(this.lv_Benefits_DoubleClick);
      componentResourceManager.ApplyResources((object) this.ch_Name, "ch_Name");
      componentResourceManager.ApplyResources((object) this.ch_Rate, "ch_Rate");
      componentResourceManager.ApplyResources((object) this.ch_OnPaycheck, "ch_OnPaycheck");
      componentResourceManager.ApplyResources((object) this.ch_MinHours, "ch_MinHours");
      componentResourceManager.ApplyResources((object) this.ch_MaxHours, "ch_MaxHours");
      componentResourceManager.ApplyResources((object) this.gb_SickLeave, "gb_SickLeave");
      this.gb_SickLeave.Controls.Add((Control) this.cb_SickPeriod);
      this.gb_SickLeave.Controls.Add((Control) this.label4);
      this.gb_SickLeave.Controls.Add((Control) this.t_SickHours);
      this.gb_SickLeave.Name = "gb_SickLeave";
      this.gb_SickLeave.TabStop = false;
      componentResourceManager.ApplyResources((object) this.cb_SickPeriod, "cb_SickPeriod");
      this.cb_SickPeriod.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cb_SickPeriod.Items.AddRange(new object[1]{ componentResourceManager.GetString("cb_SickPeriod.Items") });
      this.cb_SickPeriod.Name = "cb_SickPeriod";
      componentResourceManager.ApplyResources((object) this.label4, "label4");
      this.label4.Name = "label4";
      componentResourceManager.ApplyResources((object) this.t_SickHours, "t_SickHours");
      this.t_SickHours.Name = "t_SickHours";
      componentResourceManager.ApplyResources((object) this.gb_Vacation, "gb_Vacation");
      this.gb_Vacation.Controls.Add((Control) this.c_UsePTO);
      this.gb_Vacation.Controls.Add((Control) this.b_VacRemove);
      this.gb_Vacation.Controls.Add((Control) this.b_VacEdit);
      this.gb_Vacation.Controls.Add((Control) this.b_VacAdd);
      this.gb_Vacation.Controls.Add((Control) this.lv_Vacations);
      this.gb_Vacation.Name = "gb_Vacation";
      this.gb_Vacation.TabStop = false;
      componentResourceManager.ApplyResources((object) this.c_UsePTO, "c_UsePTO");
      this.c_UsePTO.Name = "c_UsePTO";
      this.c_UsePTO.ThreeState = true;
      this.c_UsePTO.CheckedChanged += new EventHandler(this.c_UsePTO_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.b_VacRemove, "b_VacRemove");
      this.b_VacRemove.Name = "b_VacRemove";
      this.b_VacRemove.Click += new EventHandler(this.b_VacRemove_Click);
      componentResourceManager.ApplyResources((object) this.b_VacEdit, "b_VacEdit");
      this.b_VacEdit.Name = "b_VacEdit";
      this.b_VacEdit.Click += new EventHandler(this.b_VacEdit_Click);
      componentResourceManager.ApplyResources((object) this.b_VacAdd, "b_VacAdd");
      this.b_VacAdd.Name = "b_VacAdd";
      this.b_VacAdd.Click += new EventHandler(this.b_VacAdd_Click);
      componentResourceManager.ApplyResources((object) this.lv_Vacations, "lv_Vacations");
      this.lv_Vacations.Columns.AddRange(new ColumnHeader[2]{ this.ch_VacYears, this.ch_VacHours });
      this.lv_Vacations.FullRowSelect = true;
      this.lv_Vacations.Name = "lv_Vacations";
      this.lv_Vacations.UseCompatibleStateImageBehavior = false;
      this.lv_Vacations.View = View.Details;
      this.lv_Vacations.DoubleClick += new EventHandler(this.lv_Vacations_DoubleClick);
      componentResourceManager.ApplyResources((object) this.ch_VacYears, "ch_VacYears");
      componentResourceManager.ApplyResources((object) this.ch_VacHours, "ch_VacHours");
      componentResourceManager.ApplyResources((object) this.label1, "label1");
      this.label1.Name = "label1";
      componentResourceManager.ApplyResources((object) this.cb_Level, "cb_Level");
      this.cb_Level.DropDownStyle = ComboBoxStyle.DropDownList;
      this.cb_Level.FormattingEnabled = true;
      this.cb_Level.Name = "cb_Level";
      componentResourceManager.ApplyResources((object) this.b_Billing, "b_Billing");
      this.b_Billing.Name = "b_Billing";
      this.b_Billing.UseVisualStyleBackColor = true;
      this.b_Billing.Click += new EventHandler(this.b_Billing_Click);
      componentResourceManager.ApplyResources((object) this.l_EffDate, "l_EffDate");
      this.l_EffDate.Name = "l_EffDate";
      this.l_EffDate.TabStop = true;
      this.l_EffDate.LinkClicked += new LinkLabelLinkClickedEventHandler(this.l_EffDate_LinkClicked);
      this.AcceptButton = (IButtonControl) this.b_Save;
      componentResourceManager.ApplyResources((object) this, "$this");
      this.CancelButton = (IButtonControl) this.b_Cancel;
      this.ControlBox = false;
      this.Controls.Add((Control) this.l_EffDate);
      this.Controls.Add((Control) this.b_Billing);
      this.Controls.Add((Control) this.cb_Level);
      this.Controls.Add((Control) this.label1);
      this.Controls.Add((Control) this.gb_Vacation);
      this.Controls.Add((Control) this.gb_SickLeave);
      this.Controls.Add((Control) this.gb_Benefits);
      this.Controls.Add((Control) this.gb_Holidays);
      this.Controls.Add((Control) this.gb_ShiftDiffs);
      this.Controls.Add((Control) this.gb_Breaks);
      this.Controls.Add((Control) this.gb_Billing);
      this.Controls.Add((Control) this.gb_Wages);
      this.Controls.Add((Control) this.b_Cancel);
      this.Controls.Add((Control) this.b_Save);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.Name = nameof (PayRates);
      this.ShowInTaskbar = false;
      this.gb_Wages.ResumeLayout(false);
      this.gb_Wages.PerformLayout();
      this.cm_Multiplier.ResumeLayout(false);
      this.gb_Billing.ResumeLayout(false);
      this.gb_Billing.PerformLayout();
      this.gb_Breaks.ResumeLayout(false);
      this.gb_Breaks.PerformLayout();
      this.gb_ShiftDiffs.ResumeLayout(false);
      this.gb_Holidays.ResumeLayout(false);
      this.gb_Benefits.ResumeLayout(false);
      this.gb_SickLeave.ResumeLayout(false);
      this.gb_SickLeave.PerformLayout();
      this.gb_Vacation.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// CheckBox.Checked is true for both Checked and Indeterminate, so the rate box stays enabled
    /// for an inherited value. The wage overtime handler below compares CheckState instead, and
    /// disables its box when the value is inherited.
    /// </summary>
    private void c_WHolidays_CheckedChanged(object sender, EventArgs e)
    {
      this.t_WHolidayRate.Enabled = this.c_WHolidays.Checked;
    }

    private void c_WOvertime_CheckedChanged(object sender, EventArgs e)
    {
      this.t_WOTRate.Enabled = this.c_WOvertime.CheckState == CheckState.Checked;
    }

    private void c_BOvertime_CheckedChanged(object sender, EventArgs e)
    {
      this.t_BOTRate.Enabled = this.c_BOvertime.Checked;
    }

    private void c_BHolidays_CheckedChanged(object sender, EventArgs e)
    {
      this.t_BHolidayRate.Enabled = this.c_BHolidays.Checked;
    }

    /// <summary>
    /// Writes source × multiplier rounded to two places into the sink, for example 12.40 × 1.5
    /// gives "18.60". Source text that does not parse leaves the sink unchanged.
    /// </summary>
    private void DoMult(TextBox inSource, TextBox inSink, decimal inMult)
    {
      try
      {
        decimal num1 = decimal.Parse(inSource.Text);
        decimal num2 = inMult * num1;
        inSink.Text = string.Format("{0:F2}", (object) Math.Round(num2, 2));
      }
      catch
      {
      }
    }

    private void mi_Mult15x_Click(object sender, EventArgs e)
    {
    }

    private void mi_Mul20x_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Enables the general-break fields while the box is Checked or Indeterminate; the meal-break
    /// handler below does the same for its fields.
    /// </summary>
    private void c_UseGenBreaks_CheckedChanged(object sender, EventArgs e)
    {
      this.t_BreaksGeneralDur.Enabled = this.c_UseGenBreaks.Checked;
      this.t_BreaksGeneralQty.Enabled = this.c_UseGenBreaks.Checked;
      this.c_BreaksGeneralPay.Enabled = this.c_UseGenBreaks.Checked;
      this.c_BreaksGeneralBill.Enabled = this.c_UseGenBreaks.Checked;
    }

    private void c_UseMealBreaks_CheckedChanged(object sender, EventArgs e)
    {
      this.t_BreaksMealDur.Enabled = this.c_UseMealBreaks.Checked;
      this.t_BreaksMealQty.Enabled = this.c_UseMealBreaks.Checked;
      this.c_BreaksMealBill.Enabled = this.c_UseMealBreaks.Checked;
      this.c_BreaksMealPay.Enabled = this.c_UseMealBreaks.Checked;
    }

    /// <summary>
    /// The form closes with OK only when DoSave succeeded or had nothing to save; a failed
    /// validation or a cancelled date prompt keeps it open.
    /// </summary>
    private void b_Save_Click(object sender, EventArgs e)
    {
      if (!this.DoSave())
        return;
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    /// <summary>
    /// The new item goes into both the current PayRate and the list. It shows in the list's default
    /// colour until the next reload, which draws it black as an item of the current level.
    /// </summary>
    private void b_BenefitAdd_Click(object sender, EventArgs e)
    {
      if (this.mCurrentPayRate == null)
        return;
      EditBenefit editBenefit = new EditBenefit(this.mConnMgr, null);
      if (editBenefit.ShowDialog((IWin32Window) this) == DialogResult.Cancel)
        return;
      LVI_Benefits lvi = editBenefit.LVI;
      this.mCurrentPayRate.Add(lvi);
      this.lv_Benefits.Items.Add((ListViewItem) lvi);
    }

    /// <summary>
    /// Opens the editor on the first selected item, which can be an inherited item owned by a
    /// higher level, and calls UpdateItems on it only when the dialog is accepted.
    /// </summary>
    protected void DoEditBenefit()
    {
      if (this.lv_Benefits.SelectedItems.Count == 0)
        return;
      LVI_Benefits selectedItem = (LVI_Benefits) this.lv_Benefits.SelectedItems[0];
      EditBenefit editBenefit = new EditBenefit(this.mConnMgr, selectedItem);
      if (editBenefit.ShowDialog((IWin32Window) this) == DialogResult.Cancel)
        return;
      selectedItem.UpdateItems();
    }

    private void b_BenefitEdit_Click(object sender, EventArgs e)
    {
      this.DoEditBenefit();
    }

    /// <summary>
    /// lv_Benefits does not allow multiple selection, so only the one selected item is removed,
    /// from both the current PayRate and the list.
    /// </summary>
    private void b_BenefitRemove_Click(object sender, EventArgs e)
    {
      if (this.lv_Benefits.SelectedItems.Count == 0 || MessageBox.Show((IWin32Window) this, "Are you sure that you want to remove this benefit?", "Remove Benefit?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
        return;
      LVI_Benefits selectedItem = (LVI_Benefits) this.lv_Benefits.SelectedItems[0];
      this.mCurrentPayRate.Remove(selectedItem);
      this.lv_Benefits.Items.Remove((ListViewItem) selectedItem);
    }

    private void lv_Benefits_DoubleClick(object sender, EventArgs e)
    {
      this.DoEditBenefit();
    }

    private void b_VacAdd_Click(object sender, EventArgs e)
    {
      if (this.mCurrentPayRate == null)
        return;
      EditVacation editVacation = new EditVacation(null);
      if (editVacation.ShowDialog((IWin32Window) this) == DialogResult.Cancel)
        return;
      LVI_Vacations lvi = editVacation.LVI;
      this.mCurrentPayRate.Add(lvi);
      this.lv_Vacations.Items.Add((ListViewItem) lvi);
    }

    protected void DoEditVacation()
    {
      if (this.lv_Vacations.SelectedItems.Count == 0)
        return;
      LVI_Vacations selectedItem = (LVI_Vacations) this.lv_Vacations.SelectedItems[0];
      EditVacation editVacation = new EditVacation(selectedItem);
      if (editVacation.ShowDialog((IWin32Window) this) == DialogResult.Cancel)
        return;
      selectedItem.UpdateItems();
    }

    private void b_VacEdit_Click(object sender, EventArgs e)
    {
      this.DoEditVacation();
    }

    /// <summary>
    /// Every selected vacation is removed from the current PayRate and from the list; the shift
    /// differential and holiday removals below work the same way.
    /// </summary>
    private void b_VacRemove_Click(object sender, EventArgs e)
    {
      if (this.lv_Vacations.SelectedItems.Count == 0 || MessageBox.Show((IWin32Window) this, "Are you sure that you want to remove this vacation?", "Remove Vacation?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
        return;
      foreach (LVI_Vacations selectedItem in this.lv_Vacations.SelectedItems)
      {
        this.mCurrentPayRate.Remove(selectedItem);
        this.lv_Vacations.Items.Remove((ListViewItem) selectedItem);
      }
    }

    private void lv_Vacations_DoubleClick(object sender, EventArgs e)
    {
      this.DoEditVacation();
    }

    private void b_SDAdd_Click(object sender, EventArgs e)
    {
      if (this.mCurrentPayRate == null)
        return;
      EditShiftDiff editShiftDiff = new EditShiftDiff(null);
      if (editShiftDiff.ShowDialog((IWin32Window) this) == DialogResult.Cancel)
        return;
      LVI_ShiftDiffs lvi = editShiftDiff.LVI;
      this.mCurrentPayRate.Add(lvi);
      this.lv_ShiftDiffs.Items.Add((ListViewItem) lvi);
    }

    protected void DoEditShiftDiff()
    {
      if (this.lv_ShiftDiffs.SelectedItems.Count == 0)
        return;
      LVI_ShiftDiffs selectedItem = (LVI_ShiftDiffs) this.lv_ShiftDiffs.SelectedItems[0];
      EditShiftDiff editShiftDiff = new EditShiftDiff(selectedItem);
      if (editShiftDiff.ShowDialog((IWin32Window) this) == DialogResult.Cancel)
        return;
      selectedItem.UpdateItems();
    }

    private void b_SDEdit_Click(object sender, EventArgs e)
    {
      this.DoEditShiftDiff();
    }

    private void b_SDRemove_Click(object sender, EventArgs e)
    {
      if (this.lv_ShiftDiffs.SelectedItems.Count == 0 || MessageBox.Show((IWin32Window) this, "Are you sure that you want to remove this shift differential?", "Remove Shift Differential?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
        return;
      foreach (LVI_ShiftDiffs selectedItem in this.lv_ShiftDiffs.SelectedItems)
      {
        this.mCurrentPayRate.Remove(selectedItem);
        this.lv_ShiftDiffs.Items.Remove((ListViewItem) selectedItem);
      }
    }

    private void lv_ShiftDiffs_DoubleClick(object sender, EventArgs e)
    {
      this.DoEditShiftDiff();
    }

    /// <summary>
    /// Offers only holidays not marked Deprecated and not already in the list. Because the list
    /// also holds inherited items, holidays from higher levels are excluded too, while items marked
    /// Deleted do not block a holiday. Each chosen holiday becomes a new item of the current level.
    /// </summary>
    private void b_HolAdd_Click(object sender, EventArgs e)
    {
      if (this.mCurrentPayRate == null)
        return;
      PKListDialog pkListDialog = new PKListDialog("Select a Holiday", "Select a holiday to pay", true);
      pkListDialog.AddColumn("Name", 400);
      string inText = "SELECT PK_Index, Name FROM holidays WHERE Deprecated=@Deprecated";
      Query query = new Query(this.mConnMgr, inText, "holidays", false);
      query.AddInputParameter("@Deprecated", false);
      DataTable table = query.Run();
      query.Close();
      foreach (DataRow row in table.Rows)
      {
        PKListItem inItem = new PKListItem(row, row["Name"] as string);
        bool flag = false;
        if (this.lv_Holidays.Items.Count > 0)
        {
          foreach (LVI_Holidays holiday in this.lv_Holidays.Items)
          {
            if (!holiday.Deleted && holiday.HolidayKey == inItem.Key)
            {
              flag = true;
              break;
            }
          }
        }
        if (!flag)
          pkListDialog.AddRow(inItem);
      }
      if (pkListDialog.ShowDialog((IWin32Window) this) == DialogResult.Cancel)
        return;
      foreach (PKListItem pkListItem in pkListDialog.GetSelection())
      {
        LVI_Holidays lvi = new LVI_Holidays(pkListItem.Text, pkListItem.Key);
        this.mCurrentPayRate.Add(lvi);
        this.lv_Holidays.Items.Add((ListViewItem) lvi);
      }
    }

    private void b_HolRemove_Click(object sender, EventArgs e)
    {
      if (this.lv_Holidays.SelectedItems.Count == 0 || MessageBox.Show((IWin32Window) this, "Are you sure that you want to remove this holiday?", "Remove Holiday?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
        return;
      foreach (LVI_Holidays selectedItem in this.lv_Holidays.SelectedItems)
      {
        this.mCurrentPayRate.Remove(selectedItem);
        this.lv_Holidays.Items.Remove((ListViewItem) selectedItem);
      }
    }

    /// <summary>
    /// Uses CheckedChanged rather than CheckStateChanged, so a move between Checked and
    /// Indeterminate does not fire it. Sick hours and period are enabled only while the box is
    /// fully Unchecked.
    /// </summary>
    private void c_UsePTO_CheckedChanged(object sender, EventArgs e)
    {
      this.t_SickHours.Enabled = !this.c_UsePTO.Checked;
      this.cb_SickPeriod.Enabled = this.t_SickHours.Enabled;
    }

    /// <summary>
    /// Edits the displayed rate's billing options in a dialog that is also given the owner type,
    /// and keeps the result only when the dialog is accepted.
    /// </summary>
    private void b_Billing_Click(object sender, EventArgs e)
    {
      HQ.Accounting.BillingOptions billingOptions = new HQ.Accounting.BillingOptions(this.mCurrentPayRate.BillingOptions, this.mCurrentPayRate.mOwner);
      if (billingOptions.ShowDialog((IWin32Window) this) == DialogResult.Cancel)
        return;
      this.mCurrentPayRate.BillingOptions = billingOptions.Options;
    }

    /// <summary>
    /// Reloads every level as of another date. Choosing the date already shown does nothing. After
    /// the reload the label shows the loaded rate's own EffDate, which may be earlier than the date
    /// picked.
    /// </summary>
    private void l_EffDate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      GetOneDate getOneDate = new GetOneDate("Please select the effective date you wish to view:", this.mEffDate);
      if (getOneDate.ShowDialog((IWin32Window) this) == DialogResult.Cancel || getOneDate.Date == this.mEffDate)
        return;
      this.mEffDate = getOneDate.Date;
      this.LoadData();
    }

    /// <summary>
    /// Setter signatures that Gather binds to PayRate methods; the nullable argument lets a cleared
    /// control pass null through to the rate.
    /// </summary>
    protected delegate void SetBool(bool? inValue);

    protected delegate void SetDecimal(decimal? inValue);

    protected delegate void SetFloat(float? inValue);

    protected delegate void SetInt(int? inValue);
  }
}
