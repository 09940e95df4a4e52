/*
 * A dialog for building or editing one CriteriaDeps and handing it to the owning Criteria on save.
 * The user works down a cascade of combo boxes, each driven by the previous one's
 * SelectedIndexChanged handler: a type, then a field, a test, an operator and finally a value
 * widget. Picking a type makes SelectDep prompt for a lookup row and build a new dependency.
 * Changes go only to mDep, which in the editing constructor is the result of inDep.Clone().
 * b_Save_Click copies the visible widget's value into mDep and passes mOrigDep and mDep to
 * mCriteria.Swap. The mLoading flag lets LoadData replay the cascade for an existing dependency
 * without prompting.
 */
using HQ.CriteriaSys;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace HQ.CriteriaSys
{
  public class DefineCriteria : Form
  {
    /// <summary>
    /// Connection passed to every Query and dependency constructor and to mDep.Fields.
    /// </summary>
    ConnMgr mConnMgr;
    /// <summary>
    /// Target of the Swap call in b_Save_Click; not read anywhere else.
    /// </summary>
    Criteria mCriteria;
    /// <summary>
    /// Working dependency that every combo handler reads and changes; null until a type is chosen
    /// when the form opens through the two-argument constructor.
    /// </summary>
    CriteriaDeps mDep;
    /// <summary>
    /// Dependency as passed in, kept only so Swap knows what to replace; null in the two-argument
    /// constructor.
    /// </summary>
    CriteriaDeps mOrigDep;
    /// <summary>
    /// True while LoadData selects a type in code, so cb_Type_SelectedIndexChanged reuses mDep
    /// instead of calling SelectDep.
    /// </summary>
    bool mLoading = false;

    /// <summary>
    /// Opens with no dependency: LoadData is not called, so nothing is selected until the user
    /// picks a type, and Swap later receives a null mOrigDep.
    /// </summary>
    public DefineCriteria(ConnMgr inConnMgr, Criteria inCriteria)
    {
      InitializeComponent();
      mConnMgr = inConnMgr;
      mCriteria = inCriteria;
      PositionValueWidgets();
      LoadTypes();
    }

    /// <summary>
    /// Opens on an existing dependency after an edit-permission check on the criteria key. If the
    /// check fails, the constructor returns before any field is set or the type list is loaded.
    /// </summary>
    public DefineCriteria(ConnMgr inConnMgr, Criteria inCriteria, CriteriaDeps inDep)
    {
      InitializeComponent();

      if (!AccessControl.Allow(inCriteria.Key, PrimaryKey.EOwner.eCriteria, AccessControl.EACLPerms.eEdit))
      {
        MessageBox.Show(this, "You do not permisison to edit this criteria.", "ACL Violation");
        DialogResult = System.Windows.Forms.DialogResult.Cancel;
        Close();
        return;
      }


      mConnMgr = inConnMgr;
      mCriteria = inCriteria;
      mOrigDep = inDep;
      // Edits go to the clone, so Cancel leaves inDep as it was; inDep only reaches Swap on save.
      mDep = inDep.Clone();
      PositionValueWidgets();
      LoadTypes();
      LoadData();
    }

    /// <summary>
    /// Only Top is aligned; left positions stay as InitializeComponent set them. This is how
    /// dt_Value and dt_ValueTime can both be visible in the eDateTime case.
    /// </summary>
    private void PositionValueWidgets()
    {
      // one of these is visible at any time in ShowValues
      rb_ValueTrue.Top = t_Value.Top;
      rb_ValueFalse.Top = t_Value.Top;
      cb_Value.Top = t_Value.Top;
      dt_Value.Top = t_Value.Top;
      dt_ValueTime.Top = t_Value.Top;
      n_Value.Top = t_Value.Top;
      b_Value.Top = t_Value.Top;
    }

    /// <summary>
    /// Clearing first removes the placeholder strings InitializeComponent added, which the typed
    /// foreach in LoadData could not cast. Each Type listed here needs a branch in both chains of
    /// SelectDep, or that method throws.
    /// </summary>
    private void LoadTypes()
    {
      // Add all of the types
      cb_Type.Items.Clear();
      PKListItem<Type> item = null;

      item = new PKListItem<Type>((PrimaryKey)null, "Criteria");
      item.Data = typeof(Dep_Criteria);
      cb_Type.Items.Add(item);

      item = new PKListItem<Type>((PrimaryKey)null, "Authorization");
      item.Data = typeof(Dep_Auth);
      cb_Type.Items.Add(item);

      item = new PKListItem<Type>((PrimaryKey)null, "License");
      item.Data = typeof(Dep_License);
      cb_Type.Items.Add(item);

      item = new PKListItem<Type>((PrimaryKey)null, "Skill");
      item.Data = typeof(Dep_Skill);
      cb_Type.Items.Add(item);

      item = new PKListItem<Type>((PrimaryKey)null, "Receivable");
      item.Data = typeof(Dep_Receivable);
      cb_Type.Items.Add(item);

      item = new PKListItem<Type>((PrimaryKey)null, "Person");
      item.Data = typeof(Dep_Person);
      cb_Type.Items.Add(item);

      item = new PKListItem<Type>((PrimaryKey)null, "Employee");
      item.Data = typeof(Dep_Employee);
      cb_Type.Items.Add(item);

      item = new PKListItem<Type>((PrimaryKey)null, "Applicant");
      item.Data = typeof(Dep_Applicant);
      cb_Type.Items.Add(item);

      item = new PKListItem<Type>((PrimaryKey)null, "Group");
      item.Data = typeof(Dep_Group);
      cb_Type.Items.Add(item);

      item = new PKListItem<Type>((PrimaryKey)null, "Fringe");
      item.Data = typeof(Dep_Fringe);
      cb_Type.Items.Add(item);

      item = new PKListItem<Type>((PrimaryKey)null, "Class");
      item.Data = typeof(Dep_Class);
      cb_Type.Items.Add(item);

      item = new PKListItem<Type>((PrimaryKey)null, "Test");
      item.Data = typeof(Dep_Test);
      cb_Type.Items.Add(item);

      item = new PKListItem<Type>((PrimaryKey)null, "Schedule");
      item.Data = typeof(Dep_Schedule);
      cb_Type.Items.Add(item);
    }

    /// <summary>
    /// Clears every dependent combo, then selects the item whose Type exactly equals mDep's runtime
    /// type. That selection fires cb_Type_SelectedIndexChanged with mLoading set, which rebuilds
    /// the rest of the cascade from mDep. If no item matches, the type combo stays empty.
    /// </summary>
    private void LoadData()
    {
      mLoading = true;
      // Clearing the selection first means that re-selecting the same type still raises
      // SelectedIndexChanged.
      cb_Type.SelectedItem = null;
      cb_Field.Enabled = false;
      cb_Field.Items.Clear();
      cb_Test.Enabled = false;
      cb_Test.Items.Clear();
      cb_Op.Enabled = false;
      cb_Op.Items.Clear();
      HideValues();

      if (mDep == null)
      {
        mLoading = false;
        return;
      }

      foreach (PKListItem<Type> item in cb_Type.Items)
      {
        if (item.Data == mDep.GetType())
        {
          // Found it.
          cb_Type.SelectedItem = item;
          break;
        }
      }

      mLoading = false;
    }

    /// <summary>
    /// Fires both on user picks and when LoadData selects a type in code. When it is not loading,
    /// it replaces mDep with a freshly chosen dependency. A dependency whose Fields returns null
    /// skips the field combo and goes straight to the tests menu.
    /// </summary>
    private void cb_Type_SelectedIndexChanged(object sender, EventArgs e)
    {
      cb_Field.Enabled = false;
      cb_Field.Items.Clear();
      cb_Test.Enabled = false;
      cb_Test.Items.Clear();
      cb_Op.Enabled = false;
      cb_Op.Items.Clear();
      HideValues();

      if (cb_Type.SelectedItem == null)
      {
        return;
      }

      // Need to select a criteria, so that this works with fields that target 
      // tables that are not criteria items themselves.
      if (!mLoading)
      {
        CriteriaDeps tmp = mDep;

        // If the prompt is cancelled, the previous dependency is restored and LoadData re-selects
        // its type (or nothing, when it was null). Its nested event runs with mLoading set, so it
        // does not prompt again.
        mDep = SelectDep();

        if (mDep == null)
        {
          mDep = tmp;
          LoadData();
          return;
        }
      }

      l_Type.Text = mDep.Name;
      List<TestField> fields = mDep.Fields(mConnMgr);

      if (fields == null)
      {
        // Clearing Field keeps a stale field from a previous dependency from being carried over.
        mDep.Field = null;
        cb_Field.Items.Clear();
        SetupTestsMenu();
      }
      else
      {
        SetupFieldsMenu(fields);
      }
    }

    /// <summary>
    /// Selecting an item here raises cb_Field_SelectedIndexChanged, which stores the field and
    /// builds the tests menu. If mDep already has a field that is not in the list, nothing is
    /// selected and the tests menu is not built.
    /// </summary>
    private void SetupFieldsMenu(List<TestField> fields)
    {
      cb_Field.Items.Clear();

      foreach (TestField field in fields)
      {
        // Add the item itself
        PKListItem<TestField> item = new PKListItem<TestField>(field.Name);

        item.Data = field;
        cb_Field.Items.Add(item);

        if (field == mDep.Field)
        {
          cb_Field.SelectedItem = item;
        }
      }

      if (mDep.Field == null)
      {
        // With no stored field, the first entry is chosen so the cascade continues without user
        // input.
        cb_Field.SelectedIndex = 0;
      }

      cb_Field.Enabled = true;
    }

    /// <summary>
    /// Works in two passes over the same type tests: the first picks a lookup table and prompts for
    /// a key, and the second constructs the matching dependency with it. Person, Employee,
    /// Applicant and Schedule skip the prompt. Schedule still receives the null key.
    /// </summary>
    CriteriaDeps SelectDep()
    {
      PKListItem<System.Type> type = (PKListItem<System.Type>)cb_Type.SelectedItem;

      PrimaryKey key = null;
      bool checkKey = true;

      if (type.Data == typeof(Dep_Auth))
      {
        key = SelectDep("authtypes", "Authorization", "Descr", true);
      }
      else if (type.Data == typeof(Dep_License))
      {
        key = SelectDep("licensetypes", "License", "Descr", true);
      }
      else if (type.Data == typeof(Dep_Skill))
      {
        key = SelectDep("skilltypes", "Skill", "Descr", true);
      }
      else if (type.Data == typeof(Dep_Receivable))
      {
        key = SelectDep("receivables", "Receivable", "Descr", true);
      }
      else if (type.Data == typeof(Dep_Criteria))
      {
        key = SelectCriteria();
      }
      else if (type.Data == typeof(Dep_Person))
      {
        checkKey = false;
      }
      else if (type.Data == typeof(Dep_Employee))
      {
        checkKey = false;
      }
      else if (type.Data == typeof(Dep_Applicant))
      {
        checkKey = false;
      }
      else if (type.Data == typeof(Dep_Fringe))
      {
        key = SelectDep("empfringetypes", "Fringe", "Descr", true);
      }
      else if (type.Data == typeof(Dep_Group))
      {
        // The group table is read by Name and without the Deprecated filter, unlike the others.
        key = SelectDep("empgroups", "Group", "Name", false);
      }
      else if (type.Data == typeof(Dep_Class))
      {
        key = SelectDep("aca_classtypes", "Class", "Name", true);
      }
      else if (type.Data == typeof(Dep_Test))
      {
        key = SelectDep("testtypes", "Test", "Name", true);
      }
      else if (type.Data == typeof(Dep_Schedule))
      {
        checkKey = false;
      }
      else
      {
        throw new Exception("Invalid criteria type");
      }

      // A null key from a prompting type means the user cancelled, and the caller then restores
      // the old dependency.
      if (checkKey && key == null)
      {
        return null;
      }

      CriteriaDeps ret = null;

      if (type.Data == typeof(Dep_Auth))
      {
        ret = new Dep_Auth(mConnMgr, key);
      }
      else if (type.Data == typeof(Dep_License))
      {
        ret = new Dep_License(mConnMgr, key);
      }
      else if (type.Data == typeof(Dep_Skill))
      {
        ret = new Dep_Skill(mConnMgr, key);
      }
      else if (type.Data == typeof(Dep_Receivable))
      {
        ret = new Dep_Receivable(mConnMgr, key);
      }
      else if (type.Data == typeof(Dep_Criteria))
      {
        ret = new Dep_Criteria(mConnMgr, key);
      }
      else if (type.Data == typeof(Dep_Person))
      {
        ret = new Dep_Person(mConnMgr);
      }
      else if (type.Data == typeof(Dep_Employee))
      {
        ret = new Dep_Employee(mConnMgr);
      }
      else if (type.Data == typeof(Dep_Applicant))
      {
        ret = new Dep_Applicant(mConnMgr);
      }
      else if (type.Data == typeof(Dep_Fringe))
      {
        ret = new Dep_Fringe(mConnMgr, key);
      }
      else if (type.Data == typeof(Dep_Group))
      {
        ret = new Dep_Group(mConnMgr, key);
      }
      else if (type.Data == typeof(Dep_Class))
      {
        ret = new Dep_Class(mConnMgr, key);
      }
      else if (type.Data == typeof(Dep_Test))
      {
        ret = new Dep_Test(mConnMgr, key);
      }
      else if (type.Data == typeof(Dep_Schedule))
      {
        ret = new Dep_Schedule(mConnMgr, key);
      }
      return ret;
    }

    /// <summary>
    /// Lists non-deprecated criteria under an extra first row for creating one. The code treats a
    /// null Selection as that create choice and opens EditCriteria. A cancelled EditCriteria leaves
    /// ret null, which SelectDep treats as a cancel.
    /// </summary>
    PrimaryKey SelectCriteria()
    {
      string table = "criteria";
      string descrTable = "Criteria";
      string descrField = "Name";
      // Set to 1, so the WHERE clause and its parameter are always added.
      int deprecated = 1;

      string query = "SELECT PK_Index, " + descrField + " FROM " + table;

      if (deprecated != 0)
      {
        query += " WHERE Deprecated=@Deprecated";
      }

      query += " ORDER BY " + descrField;
      Query t = new Query(mConnMgr, query, table, false);

      if (deprecated != 0)
      {
        // Binding false keeps only rows whose Deprecated flag is false.
        t.AddInputParameter("@Deprecated", false);
      }

      DataTable criterias = t.Run();
      t.Close();

      PKListDialog dialog = new PKListDialog("Select " + descrTable, "Select a(n)" + descrTable + " to add to this criteria:", false);
      dialog.AddColumn(descrTable);
      dialog.AddRow("<Create New Criteria>");

      foreach (DataRow row in criterias.Rows)
      {
        dialog.AddRow(row, row[descrField] as string, false);
      }

      DialogResult res = dialog.ShowDialog(this);

      if (res == DialogResult.Cancel)
      {
        return null;
      }

      PrimaryKey ret = dialog.Selection;

      if (ret == null)
      {
        EditCriteria ec = new EditCriteria(mConnMgr, false, "SUBS");

        if (ec.ShowDialog(this) == DialogResult.OK && ec.Criteria != null)
        {
          ret = ec.Criteria.Key;
        }
      }

      return ret;
    }

    /// <summary>
    /// Shared picker for the lookup tables: it queries PK_Index and the description column, ordered
    /// by description, optionally without deprecated rows. It returns the chosen row's key, or null
    /// on Cancel.
    /// </summary>
    PrimaryKey SelectDep(string inTable, string inItemName, string inDescrField, bool inCheckDeprecated)
    {
      string table = inTable;
      string descrField = inDescrField;

      string query = "SELECT PK_Index, " + descrField + " FROM " + table;

      if (inCheckDeprecated)
      {
        query += " WHERE Deprecated=@Deprecated";
      }

      query += " ORDER BY " + descrField;
      Query t = new Query(mConnMgr, query, table, false);

      if (inCheckDeprecated)
      {
        t.AddInputParameter("@Deprecated", false);
      }
      DataTable criterias = t.Run();
      t.Close();

      PKListDialog dialog = new PKListDialog("Select " + inItemName, "Select a(n)" + inItemName + " to add to this criteria:", false);
      dialog.AddColumn(inItemName);

      foreach (DataRow row in criterias.Rows)
      {
        dialog.AddRow(row, row[descrField] as string, false);
      }

      DialogResult res = dialog.ShowDialog(this);

      if (res == DialogResult.Cancel)
      {
        return null;
      }

      return dialog.Selection;
    }

    /// <summary>
    /// Lists the dependency's test options and re-selects the one whose Value equals mDep.Test.
    /// That selection raises cb_Test_SelectedIndexChanged to fill the operators. With no match, the
    /// operator combo stays cleared and disabled.
    /// </summary>
    void SetupTestsMenu()
    {
      cb_Test.Items.Clear();
      HideValues();

      foreach (TestOptions test in mDep.GetTestOptions())
      {
        PKListItem<TestOptions> item = new PKListItem<TestOptions>((PrimaryKey)null, test.Name);
        item.Data = test;
        cb_Test.Items.Add(item);

        if (test.Value == mDep.Test)
        {
          cb_Test.SelectedItem = item;
        }
      }

      cb_Test.Enabled = true;
    }

    /// <summary>
    /// Reached both by user picks and by the SelectedItem or SelectedIndex assignments in
    /// SetupFieldsMenu. Any field change rebuilds the tests menu.
    /// </summary>
    private void cb_Field_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (cb_Field.SelectedItem == null)
      {
        mDep.Field = null;
      }
      else
      {
        PKListItem<TestField> item = (PKListItem<TestField>)cb_Field.SelectedItem;

        mDep.Field = item.Data;
      }

      SetupTestsMenu();
    }

    /// <summary>
    /// The test is applied before the operator list is read, because AllowedOpsList is read from
    /// mDep after SetTest.
    /// </summary>
    private void cb_Test_SelectedIndexChanged(object sender, EventArgs e)
    {
      PKListItem<TestOptions> item = (PKListItem<TestOptions>)cb_Test.SelectedItem;

      mDep.SetTest(item.Data.Value);

      cb_Op.Items.Clear();

      // Setup all of the operators that are possible with this test
      foreach (CriteriaDeps.EOperations value in mDep.AllowedOpsList)
      {
        PKListItem<CriteriaDeps.EOperations> ops = new PKListItem<CriteriaDeps.EOperations>((PrimaryKey)null, mDep.OpString(value));
        ops.Data = value;
        cb_Op.Items.Add(ops);

        if (value == mDep.SelectedOp)
        {
          cb_Op.SelectedItem = ops;
        }
      }

      // If none have been selected, select the first one;
      if (cb_Op.SelectedIndex < 0)
      {
        // Choosing the first operator raises cb_Op_SelectedIndexChanged, which overwrites
        // mDep.SelectedOp with it and shows the value widget.
        cb_Op.SelectedIndex = 0;
      }

      cb_Op.Enabled = true;
    }

    /// <summary>
    /// l_Value is not hidden here, so its text persists until ShowValues or b_Value_Click replace
    /// it.
    /// </summary>
    private void HideValues()
    {
      t_Value.Visible = false;
      rb_ValueTrue.Visible = false;
      rb_ValueFalse.Visible = false;
      dt_Value.Visible = false;
      dt_ValueTime.Visible = false;
      n_Value.Visible = false;
      cb_Value.Visible = false;
      b_Value.Visible = false;
    }

    /// <summary>
    /// Shows only the widget for the current value type and loads the stored value into it.
    /// TableRef and Period values are edited through b_Value instead, with l_Value showing their
    /// DisplayValue.
    /// </summary>
    private void ShowValues()
    {
      HideValues();

      TestValue value = mDep.Value;

      switch (value.ValueType)
      {
        case TestValue.EValueTypes.eBool:
          rb_ValueFalse.Visible = true;
          rb_ValueTrue.Visible = true;
          rb_ValueTrue.Checked = ((TestValue<bool>)value).Value;
          rb_ValueFalse.Checked = !rb_ValueTrue.Checked;
          break;
        case TestValue.EValueTypes.eDate:
          dt_Value.Visible = true;
          dt_ValueTime.Visible = false;
          dt_Value.Value = ((TestValue<DateTime>)value).Value;
          break;
        case TestValue.EValueTypes.eDateTime:
          dt_Value.Visible = true;
          dt_ValueTime.Visible = true;
          dt_Value.Value = ((TestValue<DateTime>)value).Value;
          dt_ValueTime.Value = ((TestValue<DateTime>)value).Value;
          break;
        case TestValue.EValueTypes.eNumeric:
          n_Value.Visible = true;
          n_Value.Value = ((TestValue<decimal>)value).Value;
          break;
        case TestValue.EValueTypes.eString:
          t_Value.Visible = true;
          t_Value.Text = ((TestValue<string>)value).Value;
          break;
        case TestValue.EValueTypes.eEnum:
          cb_Value.Items.Clear();

          // With no Enums, the empty cb_Value is still made visible.
          if (mDep.Enums != null)
          {
            foreach (TestEnumValue e in mDep.Enums)
            {
              PKListItem<TestEnumValue> item = new PKListItem<TestEnumValue>(e.Name);

              item.Data = e;
              cb_Value.Items.Add(item);

              // When no enum matches the stored value, the block below falls back to the first
              // entry.
              if (((TestValue_Enum)mDep.Value).Value == e)
              {
                cb_Value.SelectedItem = item;
              }
            }

            if (cb_Value.SelectedIndex == -1)
            {
              cb_Value.SelectedIndex = 0;
            }
          }

          cb_Value.Visible = true;
          break;
        case TestValue.EValueTypes.eTableRef:
          {
            TestValue_TableRef tr = (TestValue_TableRef)value;

            b_Value.Visible = true;
            l_Value.Text = (tr).DisplayValue;
            break;
          }
        case TestValue.EValueTypes.ePeriod:
          {
            TestValue_Period tp = (TestValue_Period)value;

            b_Value.Visible = true;
            l_Value.Text = (tp).DisplayValue;
            break;
          }
      }
    }

    /// <summary>
    /// ShowValues runs after the operator is stored, so it reads mDep.Value as it stands with the
    /// new operator.
    /// </summary>
    private void cb_Op_SelectedIndexChanged(object sender, EventArgs e)
    {
      PKListItem<CriteriaDeps.EOperations> item = (PKListItem<CriteriaDeps.EOperations>)cb_Op.SelectedItem;

      mDep.SelectedOp = item.Data;

      ShowValues();
    }

    /// <summary>
    /// The value controls' change handlers do nothing, so this is the only place a typed value
    /// reaches mDep.Value. TableRef and Period have no case because b_Value_Click already set them
    /// through DoSelect.
    /// </summary>
    private void b_Save_Click(object sender, EventArgs e)
    {
      // Only reachable through the two-argument constructor before any type has been chosen.
      if (mDep == null)
      {
        MessageBox.Show(this, "You must select a dependency type before you can save this criteria.");
        return;
      }

      switch (mDep.Value.ValueType)
      {
        case TestValue.EValueTypes.eString:
          {
            ((TestValue<string>)mDep.Value).Value = t_Value.Text;
            break;
          }
        case TestValue.EValueTypes.eNumeric:
          {
            ((TestValue<decimal>)mDep.Value).Value = n_Value.Value;
            break;
          }
        case TestValue.EValueTypes.eBool:
          {
            ((TestValue<bool>)mDep.Value).Value = rb_ValueTrue.Checked;
            break;
          }
        case TestValue.EValueTypes.eDate:
          {
            ((TestValue<DateTime>)mDep.Value).Value = dt_Value.Value;
            break;
          }
        case TestValue.EValueTypes.eDateTime:
          {
            // Combines the date part of dt_Value with the time of day of dt_ValueTime. For
            // example, a date picker on day D at any hour plus a time picker showing 09:30 gives D
            // at 09:30.
            DateTime dt = dt_Value.Value.Date;
            DateTime tm = dt.Add(dt_ValueTime.Value.TimeOfDay);

            ((TestValue<DateTime>)mDep.Value).Value = tm;
            break;
          }
        case TestValue.EValueTypes.eEnum:
          {
            PKListItem<TestEnumValue> item = (PKListItem<TestEnumValue>)cb_Value.SelectedItem;

            ((TestValue_Enum)mDep.Value).Value = item.Data;
            break;
          }
      }

      // The clone replaces the original inside the criteria only here; closing by Cancel skips
      // this call.
      mCriteria.Swap(mOrigDep, mDep);

      DialogResult = System.Windows.Forms.DialogResult.OK;
      Close();
    }

    /// <summary>
    /// All the value controls' change handlers below are empty; their values are only read in
    /// b_Save_Click.
    /// </summary>
    private void t_Value_TextChanged(object sender, EventArgs e)
    {

    }

    private void dt_Value_ValueChanged(object sender, EventArgs e)
    {

    }

    private void dt_ValueTime_ValueChanged(object sender, EventArgs e)
    {

    }

    private void cb_Value_SelectedIndexChanged(object sender, EventArgs e)
    {

    }

    private void rb_ValueTrue_CheckedChanged(object sender, EventArgs e)
    {

    }

    private void rb_ValueFalse_CheckedChanged(object sender, EventArgs e)
    {

    }

    private void n_Value_ValueChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Lets the dependency run its own selection for composite values, then refreshes the label.
    /// The label is cleared when the new value is not a TestValue_Composite, and left unchanged
    /// when Value is null.
    /// </summary>
    private void b_Value_Click(object sender, EventArgs e)
    {
      mDep.DoSelect();

      if (mDep.Value != null)
      {
        TestValue_Composite p = mDep.Value as TestValue_Composite;

        if (p == null)
        {
          l_Value.Text = "";
        }
        else
        {
          l_Value.Text = p.DisplayValue;
        }
      }
    }

    /// <summary>
    /// Designer container, disposed in Dispose when present.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private Label label1;
    private ComboBox cb_Type;
    private Label label2;
    private ComboBox cb_Field;
    private Label l_Type;
    private Label label3;
    private ComboBox cb_Test;
    private TextBox t_Value;
    private Label label4;
    private Button b_Save;
    private Button b_Cancel;
    private RadioButton rb_ValueTrue;
    private RadioButton rb_ValueFalse;
    private Label label5;
    private ComboBox cb_Op;
    private NumericUpDown n_Value;
    private DateTimePicker dt_Value;
    private DateTimePicker dt_ValueTime;
    private ComboBox cb_Value;
    private Button b_Value;
    private Label l_Value;

    /// <summary>
    /// Standard form disposal: the designer container is released on an explicit dispose before the
    /// base form cleans up.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls and layout from the form's resources. The placeholder items it adds to
    /// the combos are replaced by LoadTypes and the cascade handlers before use.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineCriteria));
      label1 = new Label();
      cb_Type = new ComboBox();
      label2 = new Label();
      cb_Field = new ComboBox();
      l_Type = new Label();
      label3 = new Label();
      cb_Test = new ComboBox();
      t_Value = new TextBox();
      label4 = new Label();
      b_Save = new Button();
      b_Cancel = new Button();
      rb_ValueTrue = new RadioButton();
      rb_ValueFalse = new RadioButton();
      label5 = new Label();
      cb_Op = new ComboBox();
      n_Value = new NumericUpDown();
      dt_Value = new DateTimePicker();
      dt_ValueTime = new DateTimePicker();
      cb_Value = new ComboBox();
      b_Value = new Button();
      l_Value = new Label();
      ((System.ComponentModel.ISupportInitialize)n_Value).BeginInit();
      SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      // 
      // cb_Type
      // 
      resources.ApplyResources(cb_Type, "cb_Type");
      cb_Type.DropDownStyle = ComboBoxStyle.DropDownList;
      cb_Type.FormattingEnabled = true;
      cb_Type.Items.AddRange(new object[] {
        resources.GetString("cb_Type.Items"),
        resources.GetString("cb_Type.Items1"),
        resources.GetString("cb_Type.Items2"),
        resources.GetString("cb_Type.Items3"),
        resources.GetString("cb_Type.Items4"),
        resources.GetString("cb_Type.Items5"),
        resources.GetString("cb_Type.Items6")});
      cb_Type.Name = "cb_Type";
      cb_Type.SelectedIndexChanged += new EventHandler(cb_Type_SelectedIndexChanged);
      // 
      // label2
      // 
      resources.ApplyResources(label2, "label2");
      label2.Name = "label2";
      // 
      // cb_Field
      // 
      resources.ApplyResources(cb_Field, "cb_Field");
      cb_Field.DropDownStyle = ComboBoxStyle.DropDownList;
      cb_Field.FormattingEnabled = true;
      cb_Field.Items.AddRange(new object[] {
        resources.GetString("cb_Field.Items")});
      cb_Field.Name = "cb_Field";
      cb_Field.SelectedIndexChanged += new EventHandler(cb_Field_SelectedIndexChanged);
      // 
      // l_Type
      // 
      resources.ApplyResources(l_Type, "l_Type");
      l_Type.Name = "l_Type";
      // 
      // label3
      // 
      resources.ApplyResources(label3, "label3");
      label3.Name = "label3";
      // 
      // cb_Test
      // 
      resources.ApplyResources(cb_Test, "cb_Test");
      cb_Test.DropDownStyle = ComboBoxStyle.DropDownList;
      cb_Test.FormattingEnabled = true;
      cb_Test.Items.AddRange(new object[] {
        resources.GetString("cb_Test.Items")});
      cb_Test.Name = "cb_Test";
      cb_Test.SelectedIndexChanged += new EventHandler(cb_Test_SelectedIndexChanged);
      // 
      // t_Value
      // 
      resources.ApplyResources(t_Value, "t_Value");
      t_Value.Name = "t_Value";
      t_Value.TextChanged += new EventHandler(t_Value_TextChanged);
      // 
      // label4
      // 
      resources.ApplyResources(label4, "label4");
      label4.Name = "label4";
      // 
      // b_Save
      // 
      resources.ApplyResources(b_Save, "b_Save");
      b_Save.Name = "b_Save";
      b_Save.UseVisualStyleBackColor = true;
      b_Save.Click += new EventHandler(b_Save_Click);
      // 
      // b_Cancel
      // 
      resources.ApplyResources(b_Cancel, "b_Cancel");
      b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      b_Cancel.Name = "b_Cancel";
      b_Cancel.UseVisualStyleBackColor = true;
      // 
      // rb_ValueTrue
      // 
      resources.ApplyResources(rb_ValueTrue, "rb_ValueTrue");
      rb_ValueTrue.Name = "rb_ValueTrue";
      rb_ValueTrue.TabStop = true;
      rb_ValueTrue.UseVisualStyleBackColor = true;
      rb_ValueTrue.CheckedChanged += new EventHandler(rb_ValueTrue_CheckedChanged);
      // 
      // rb_ValueFalse
      // 
      resources.ApplyResources(rb_ValueFalse, "rb_ValueFalse");
      rb_ValueFalse.Name = "rb_ValueFalse";
      rb_ValueFalse.TabStop = true;
      rb_ValueFalse.UseVisualStyleBackColor = true;
      rb_ValueFalse.CheckedChanged += new EventHandler(rb_ValueFalse_CheckedChanged);
      // 
      // label5
      // 
      resources.ApplyResources(label5, "label5");
      label5.Name = "label5";
      // 
      // cb_Op
      // 
      resources.ApplyResources(cb_Op, "cb_Op");
      cb_Op.DropDownStyle = ComboBoxStyle.DropDownList;
      cb_Op.FormattingEnabled = true;
      cb_Op.Items.AddRange(new object[] {
        resources.GetString("cb_Op.Items"),
        resources.GetString("cb_Op.Items1"),
        resources.GetString("cb_Op.Items2"),
        resources.GetString("cb_Op.Items3"),
        resources.GetString("cb_Op.Items4"),
        resources.GetString("cb_Op.Items5")});
      cb_Op.Name = "cb_Op";
      cb_Op.SelectedIndexChanged += new EventHandler(cb_Op_SelectedIndexChanged);
      // 
      // n_Value
      // 
      resources.ApplyResources(n_Value, "n_Value");
      n_Value.Name = "n_Value";
      n_Value.ValueChanged += new EventHandler(n_Value_ValueChanged);
      // 
      // dt_Value
      // 
      resources.ApplyResources(dt_Value, "dt_Value");
      dt_Value.Format = DateTimePickerFormat.Short;
      dt_Value.Name = "dt_Value";
      dt_Value.ValueChanged += new EventHandler(dt_Value_ValueChanged);
      // 
      // dt_ValueTime
      // 
      resources.ApplyResources(dt_ValueTime, "dt_ValueTime");
      dt_ValueTime.Format = DateTimePickerFormat.Custom;
      dt_ValueTime.Name = "dt_ValueTime";
      dt_ValueTime.ValueChanged += new EventHandler(dt_ValueTime_ValueChanged);
      // 
      // cb_Value
      // 
      resources.ApplyResources(cb_Value, "cb_Value");
      cb_Value.DropDownStyle = ComboBoxStyle.DropDownList;
      cb_Value.FormattingEnabled = true;
      cb_Value.Name = "cb_Value";
      cb_Value.SelectedIndexChanged += new EventHandler(cb_Value_SelectedIndexChanged);
      // 
      // b_Value
      // 
      resources.ApplyResources(b_Value, "b_Value");
      b_Value.Name = "b_Value";
      b_Value.UseVisualStyleBackColor = true;
      b_Value.Click += new EventHandler(b_Value_Click);
      // 
      // l_Value
      // 
      resources.ApplyResources(l_Value, "l_Value");
      l_Value.AutoEllipsis = true;
      l_Value.Name = "l_Value";
      l_Value.UseMnemonic = false;
      // 
      // DefineCriteria
      // 
      AcceptButton = b_Save;
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      CancelButton = b_Cancel;
      ControlBox = false;
      Controls.Add(l_Value);
      Controls.Add(b_Value);
      Controls.Add(cb_Value);
      Controls.Add(dt_ValueTime);
      Controls.Add(dt_Value);
      Controls.Add(n_Value);
      Controls.Add(cb_Op);
      Controls.Add(label5);
      Controls.Add(rb_ValueFalse);
      Controls.Add(rb_ValueTrue);
      Controls.Add(b_Cancel);
      Controls.Add(b_Save);
      Controls.Add(label4);
      Controls.Add(t_Value);
      Controls.Add(cb_Test);
      Controls.Add(label3);
      Controls.Add(l_Type);
      Controls.Add(cb_Field);
      Controls.Add(label2);
      Controls.Add(cb_Type);
      Controls.Add(label1);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      Name = "DefineCriteria";
      ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)n_Value).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
