/*
 * Edits one row of the skills table as a WinForms control on ItemBaseForm. The new-record
 * constructor fills an enabled combo with every skill type and starts dirty. The edit constructor
 * copies a row into the controls, looks up its type's name and badge code, locks the combo and
 * starts clean. Both then hook change events to the dirty flag, and Table, GetSQLForSave and Setup
 * give the table, column assignments and parameters used to save.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
  public class SkillListControl : ItemBaseForm
  {
    /// <summary>
    /// Boxed skill type key, set from the row or by cb_Type_SelectedValueChanged; SkillType casts
    /// it to long, so it must hold a boxed long before a save.
    /// </summary>
    private object mSkillType = null;
    private Button b_Delete;
    private Label label11;
    private Label label10;
    private Label label8;
    private CheckBox c_Valid;
    private ComboBox cb_Type;
    private DateTimePicker dt_Exp;
    private Button b_Image;
    private Panel panel1;
    private PictureBox pb_EmpIcon5;
    private PictureBox pb_EmpIcon4;
    private PictureBox pb_EmpIcon2;
    private TextBox tb_Comments;

    #region Constructor and destructor

    public SkillListControl(ConnMgr inConnMgr)
    : base()
    {
      InitializeComponent();
      MainForm.SetupEditMenu(this);

      Query lQuery = new Query( inConnMgr, "SELECT * FROM skilltypes ORDER BY Descr ASC", "skilltypes", false);
      DataTable lTable = lQuery.Run();
      lQuery.Close();

      cb_Type.DataSource = lTable;
      cb_Type.DisplayMember = "Descr";
      // The key field is the value member, so SelectedValue yields the key that
      // cb_Type_SelectedValueChanged stores.
      cb_Type.ValueMember = PrimaryKey.KeyFields;
      cb_Type.Enabled = true;

      SetupEvents();

      mDirty = true;
    }

    public SkillListControl(DataRow inRow, ConnMgr inConnMgr)
    : base( inRow )
    {
      InitializeComponent();
      MainForm.SetupEditMenu(this);

      tb_Comments.Text = Query.ExtractString(inRow, "Comments");
      bool lExpOk;
      // When lExpOk is false, dt_Exp stays unchecked and Setup saves a null Exp.
      DateTime lExp = Query.ExtractDateTime(inRow, "Exp", DateTime.MinValue, out lExpOk);
      try
      {
        // Try statement is here to avoid occasional exceptions
        if (lExpOk)
        {
          // dt_Exp.MinDate is 1 January 1900, so an earlier date throws here and is treated as no
          // date.
          dt_Exp.Value = lExp;
        }
      }
      catch
      {
        // Presumably the date is out of range
        lExpOk = false;
      }
      dt_Exp.Checked = lExpOk;

      // Go get the skill type name
      Query lQuery = new Query( inConnMgr, "SELECT * FROM skilltypes WHERE " + PrimaryKey.WhereClause, "skilltypes", false);
      mSkillType = inRow["FK_SkillTypes"];
      lQuery.AddInputParameter("@PK_Index", mSkillType );
      DataTable lTable = lQuery.Run();
      lQuery.Close();

      // Only this row's type name is listed, and the combo is disabled so the type cannot change;
      // Rows[0] needs the lookup to return a row.
      cb_Type.Items.Add(lTable.Rows[0]["Descr"]);
      cb_Type.SelectedIndex = 0;
      cb_Type.Enabled = false;
      if (!lTable.Rows[0].IsNull("BadgeCode"))
      {
        long lBadgeValue = (long)lTable.Rows[0]["BadgeCode"];

        // Codes 2, 4 and 5 show the matching icon, and any other code shows none; the cast above
        // needs a 64-bit integer column.
        switch (lBadgeValue)
        {
          case 2:
          {
            pb_EmpIcon2.Visible = true;
            break;
          }
          case 4:
          {
            pb_EmpIcon4.Visible = true;
            break;
          }
          case 5:
          {
            pb_EmpIcon5.Visible = true;
            break;
          }
        }
      }

      // Hooked after the controls are filled, so loading does not set the dirty flag.
      SetupEvents();

      mDirty = false;
	  }

    public DateTime Exp
    {
      get
      {
        return dt_Exp.Value;
      }
    }
    public long SkillType
    {
      get
      {
        return (long) mSkillType;
      }
    }

    public override string HistoryName()
    {
      return "Skill (" + cb_Type.Text + ")";
    }

    #endregion

    #region Class implementations

    protected override string Table()
    {
      return ("skills");
    }

    /// <summary>
    /// Each parameter named here must be added in Setup.
    /// </summary>
    protected override string GetSQLForSave()
    {
      // Build the query string
      return ("FK_SkillTypes=@FK_SkillTypes, Exp=@Exp, Valid=@Valid, Comments=@Comments");
    }

    protected override void Setup(NonQuery inQuery)
    {
      // Setup the query parameters
      inQuery.AddInputParameter("@FK_SkillTypes", SkillType);
      inQuery.AddInputParameter("@Valid", c_Valid.Checked);
      // Empty comments and an unchecked expiry are written as null through the QueryBase overload.
      if (tb_Comments.Text.Length == 0 )
      {
        ((QueryBase)inQuery).AddInputParameter("@Comments", (PrimaryKey)null);
      }
      else
      {
        inQuery.AddInputParameter("@Comments", tb_Comments.Text);
      }
      if (dt_Exp.Checked)
      {
        inQuery.AddInputParameter("@Exp", dt_Exp.Value );
      }
      else
      {
        ((QueryBase)inQuery).AddInputParameter("@Exp", (PrimaryKey)null);
      }
    }

    protected void SetupEvents()
    {
      // Setup events
      tb_Comments.TextChanged += new EventHandler(SetDirtyFlag);
      cb_Type.SelectedIndexChanged += new EventHandler(SetDirtyFlag);
      c_Valid.CheckedChanged += new EventHandler(SetDirtyFlag);
      dt_Exp.ValueChanged += new EventHandler(SetDirtyFlag);

      // Each call adds another handler, so this runs once per instance.
      b_Delete.Click += new EventHandler(HandleDelete);
    }

    /// <summary>
    /// Records nothing for skills.
    /// </summary>
    protected override void RecordEvent(bool inDeleted, bool inUpdated, ConnMgr inConnMgr, PrimaryKey inLinkKey, ELinkTable inLinkTable)
    {
    }
    #endregion

    #region Windows components stuff

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SkillListControl));
      b_Delete = new Button();
      c_Valid = new CheckBox();
      label11 = new Label();
      cb_Type = new ComboBox();
      dt_Exp = new DateTimePicker();
      label10 = new Label();
      tb_Comments = new TextBox();
      label8 = new Label();
      b_Image = new Button();
      panel1 = new Panel();
      pb_EmpIcon5 = new PictureBox();
      pb_EmpIcon4 = new PictureBox();
      pb_EmpIcon2 = new PictureBox();
      ((ISupportInitialize)pb_EmpIcon5).BeginInit();
      ((ISupportInitialize)pb_EmpIcon4).BeginInit();
      ((ISupportInitialize)pb_EmpIcon2).BeginInit();
      SuspendLayout();
      // 
      // b_Delete
      // 
      resources.ApplyResources(b_Delete, "b_Delete");
      b_Delete.Name = "b_Delete";
      // 
      // c_Valid
      // 
      resources.ApplyResources(c_Valid, "c_Valid");
      c_Valid.Checked = true;
      c_Valid.CheckState = CheckState.Checked;
      c_Valid.Name = "c_Valid";
      // 
      // label11
      // 
      resources.ApplyResources(label11, "label11");
      label11.Name = "label11";
      // 
      // cb_Type
      // 
      resources.ApplyResources(cb_Type, "cb_Type");
      cb_Type.DropDownStyle = ComboBoxStyle.DropDownList;
      cb_Type.Name = "cb_Type";
      cb_Type.SelectedValueChanged += new EventHandler(cb_Type_SelectedValueChanged);
      // 
      // dt_Exp
      // 
      resources.ApplyResources(dt_Exp, "dt_Exp");
      dt_Exp.Checked = false;
      dt_Exp.Format = DateTimePickerFormat.Short;
      dt_Exp.MinDate = new DateTime(1900, 1, 1, 0, 0, 0, 0);
      dt_Exp.Name = "dt_Exp";
      dt_Exp.ShowCheckBox = true;
      // 
      // label10
      // 
      resources.ApplyResources(label10, "label10");
      label10.Name = "label10";
      // 
      // tb_Comments
      // 
      resources.ApplyResources(tb_Comments, "tb_Comments");
      tb_Comments.Name = "tb_Comments";
      // 
      // label8
      // 
      resources.ApplyResources(label8, "label8");
      label8.Name = "label8";
      // 
      // b_Image
      // 
      resources.ApplyResources(b_Image, "b_Image");
      b_Image.Name = "b_Image";
      // 
      // panel1
      // 
      resources.ApplyResources(panel1, "panel1");
      panel1.BorderStyle = BorderStyle.Fixed3D;
      panel1.Name = "panel1";
      // 
      // pb_EmpIcon5
      // 
      resources.ApplyResources(pb_EmpIcon5, "pb_EmpIcon5");
      pb_EmpIcon5.Name = "pb_EmpIcon5";
      pb_EmpIcon5.TabStop = false;
      // 
      // pb_EmpIcon4
      // 
      resources.ApplyResources(pb_EmpIcon4, "pb_EmpIcon4");
      pb_EmpIcon4.Name = "pb_EmpIcon4";
      pb_EmpIcon4.TabStop = false;
      // 
      // pb_EmpIcon2
      // 
      resources.ApplyResources(pb_EmpIcon2, "pb_EmpIcon2");
      pb_EmpIcon2.Name = "pb_EmpIcon2";
      pb_EmpIcon2.TabStop = false;
      // 
      // SkillListControl
      // 
      resources.ApplyResources(this, "$this");
      Controls.Add(pb_EmpIcon5);
      Controls.Add(pb_EmpIcon4);
      Controls.Add(pb_EmpIcon2);
      Controls.Add(panel1);
      Controls.Add(b_Image);
      Controls.Add(c_Valid);
      Controls.Add(label11);
      Controls.Add(cb_Type);
      Controls.Add(dt_Exp);
      Controls.Add(label10);
      Controls.Add(tb_Comments);
      Controls.Add(label8);
      Controls.Add(b_Delete);
      Name = "SkillListControl";
      ((ISupportInitialize)pb_EmpIcon5).EndInit();
      ((ISupportInitialize)pb_EmpIcon4).EndInit();
      ((ISupportInitialize)pb_EmpIcon2).EndInit();
      ResumeLayout(false);
      PerformLayout();

    }
    #endregion

    private void cb_Type_SelectedValueChanged(object sender, EventArgs e)
    {
      try
      {
        if (cb_Type.SelectedValue == null)
        {
          return;
        }
        // A failed cast leaves mSkillType at its previous value.
        mSkillType = (long)cb_Type.SelectedValue;
      }
      catch
      {
        // The selected value is not always a long; ignore it
      }
    }
  }
}
