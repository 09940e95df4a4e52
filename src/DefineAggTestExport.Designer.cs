using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HQ
{
  public class DefineAggTestExport : Form
  {
    private ConnMgr mConnMgr;
    private PrimaryKey mExportKey;
    private PrimaryKey mAggExportKey;
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox t_Name;
    private System.Windows.Forms.ListView lv_Tests;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox t_Pass;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox t_Fail;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Button b_Cancel;
    private System.Windows.Forms.Button b_Save;
    private System.Windows.Forms.Button b_Del;
    private System.Windows.Forms.Button b_Add;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.CheckBox c_IncFringe;
    private System.Windows.Forms.CheckBox c_IncComments;
    private System.Windows.Forms.CheckBox c_IncResult;
    private System.Windows.Forms.CheckBox c_FoldFringe;
    private System.Windows.Forms.CheckBox c_IncDate;
    
    public DefineAggTestExport(ConnMgr inConnMgr, PrimaryKey inExportKey, PrimaryKey inAggExportKey)
    {
      InitializeComponent();
      
      StringSorter sorter = new StringSorter(lv_Tests, 0, true);
      
      mConnMgr = inConnMgr;
      mExportKey = inExportKey;
      mAggExportKey = inAggExportKey;
      if (mAggExportKey != null)
      {
        LoadData();
      }
    }
    
    private void LoadData()
    {
      string sql = "SELECT testexports_agg.* FROM testexports_agg WHERE testexports_agg." + PrimaryKey.WhereClause;
      Query query = new Query(mConnMgr, sql, "testexports_agg");
      mAggExportKey.AddWhereParms(query);
      System.Data.DataTable table = query.Run();
      query.Close();
      
      if (table.Rows.Count != 1)
      {
        return;
      }

      System.Data.DataRow row = table.Rows[0];
      t_Name.Text = row["Name"] as string;
      t_Pass.Text = row["Pass"] as string;
      t_Fail.Text = row["Fail"] as string;
      
      Tests.ETestOptions options = (Tests.ETestOptions)(int)row["Options"];
      c_IncComments.Checked = (options & Tests.ETestOptions.eComments) != 0;
      c_IncFringe.Checked = (options & Tests.ETestOptions.eFringe) != 0;
      c_IncResult.Checked = (options & Tests.ETestOptions.eResult) != 0;
      c_FoldFringe.Checked = (options & Tests.ETestOptions.eFoldFringe) != 0;
      c_IncDate.Checked = (options & Tests.ETestOptions.eDate) != 0;
      
      LoadAggregates();
    }

    private void LoadAggregates()
    {
      string sql = "SELECT testexports_aggmem.PK_Index, testexports_aggmem.FK_TestTypes, testtypes.Name FROM testexports_aggmem INNER JOIN testtypes ON testexports_aggmem.FK_TestTypes=testtypes.PK_Index WHERE testexports_aggmem.FK_TestExportsAgg=@FK_TestExportsAgg ORDER BY testtypes.Name";
      Query query = new Query(mConnMgr, sql, "testexports_aggmem");
      query.AddInputParameter("@FK_TestExportsAgg", mAggExportKey);
      System.Data.DataTable table = query.Run();
      query.Close();

      foreach (System.Data.DataRow row in table.Rows)
      {
        PKListItem<PrimaryKey> aggItem = new PKListItem<PrimaryKey>(row, row["Name"] as string);
        aggItem.Data = new PrimaryKey(row, "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
        lv_Tests.Items.Add(aggItem);
      }
    }

    private void b_Save_Click(object sender, EventArgs e)
    {
      Tests.ETestOptions options = Tests.ETestOptions.eNone;
      if (c_IncComments.Checked)
      {
        options |= Tests.ETestOptions.eComments;
      }
      if (c_IncFringe.Checked)
      {
        options |= Tests.ETestOptions.eFringe;
      }
      if (c_IncResult.Checked)
      {
        options |= Tests.ETestOptions.eResult;
      }
      if (c_FoldFringe.Checked)
      {
        options |= Tests.ETestOptions.eFoldFringe;
      }
      if (c_IncDate.Checked)
      {
        options |= Tests.ETestOptions.eDate;
      }
      
      string sql = mAggExportKey == null ? "INSERT " : "UPDATE ";
      sql += "testexports_agg SET Name=@Name, FK_TestExports=@FK_TestExports, Options=@Options,Pass=@Pass, Fail=@Fail";
      if (mAggExportKey != null)
      {
        sql += " WHERE " + PrimaryKey.WhereClause;
      }
      
      NonQuery nonQuery = new NonQuery(mConnMgr, sql);
      if (mAggExportKey != null)
      {
        mAggExportKey.AddWhereParms(nonQuery);
      }
      
      nonQuery.AddInputParameter("@Name", t_Name.Text);
      nonQuery.AddInputParameter("@FK_TestExports", mExportKey);
      nonQuery.AddInputParameter("@Pass", t_Pass.Text.Length == 0 ? null : t_Pass.Text);
      nonQuery.AddInputParameter("@Fail", t_Fail.Text.Length == 0 ? null : t_Fail.Text);
      nonQuery.AddInputParameter("@Options", (int)options);
      mAggExportKey = nonQuery.Run(mAggExportKey);
      nonQuery.Close();
      
      SaveAggregates();
      
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    private void SaveAggregates()
    {
      NonQuery nonQuery = new NonQuery(mConnMgr);

      foreach (PKListItem<PrimaryKey> item in lv_Tests.Items)
      {
        if (item.Deleted)
        {
          if (!item.New)
          {
            string sql = "DELETE FROM testexports_aggmem WHERE " + PrimaryKey.WhereClause;
            nonQuery.Reset(sql);
            item.Key.AddWhereParms(nonQuery);
            nonQuery.Run();
          }
        }
        else if (item.New || item.Changed)
        {
          string sql = item.New ? "INSERT " : "UPDATE ";
          sql += " testexports_aggmem SET FK_TestExportsAgg=@FK_TestExportsAgg, FK_TestTypes=@FK_TestTypes";
          if (!item.New)
          {
            sql += " WHERE " + PrimaryKey.WhereClause;
          }

          nonQuery.Reset(sql);
          if (!item.New)
          {
            item.Key.AddWhereParms(nonQuery);
          }

          nonQuery.AddInputParameter("@FK_TestExportsAgg", mAggExportKey);
          nonQuery.AddInputParameter("@FK_TestTypes", item.Data);
          item.Key = nonQuery.Run(item.Key);
        }
      }
      
      nonQuery.Close();
    }

    private void b_Add_Click(object sender, EventArgs e)
    {
      string sql = "SELECT PK_Index, Name, Type FROM testtypes WHERE Deprecated=@Deprecated ORDER BY Name";
      Query query = new Query(mConnMgr, sql, "testtypes");
      query.AddInputParameter("@Deprecated", false);
      System.Data.DataTable table = query.Run();
      query.Close();

      PKListDialog pkDialog = new PKListDialog("Add Test Type", "Select the test types to add:", true);
      pkDialog.AddColumn("Test Name", 200);
      pkDialog.AddColumn("Test Type", 150);
      
      foreach (System.Data.DataRow row in table.Rows)
      {
        string[] names = { row["Name"] as string, Tests.TypeName((Tests.ETestTypes)(int)(long)row["Type"]) };
        PKListItem item = new PKListItem(row, names);
        pkDialog.AddRow(item);
      }
      
      if (pkDialog.ShowDialog(this) == DialogResult.Cancel)
      {
        return;
      }
      
      List<PKListItem> selection = pkDialog.GetSelection();
      foreach (PKListItem item in selection)
      {
        PKListItem<PrimaryKey> aggItem = new PKListItem<PrimaryKey>((PrimaryKey)null, item.Text);
        aggItem.Data = item.Key;
        lv_Tests.Items.Add(aggItem);
      }
    }

    private void b_Del_Click(object sender, EventArgs e)
    {
      if (lv_Tests.SelectedItems.Count == 0)
      {
        return;
      }
      
      PKListItem item = (PKListItem)lv_Tests.SelectedItems[0];
      item.Deleted = true;
      item.ForeColor = System.Drawing.Color.Red;
      lv_Tests.SelectedItems.Clear();
    }

    private void c_IncFringe_CheckedChanged(object sender, EventArgs e)
    {
      c_FoldFringe.Enabled = c_IncFringe.Checked;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineAggTestExport));
      this.label1 = new System.Windows.Forms.Label();
      this.t_Name = new System.Windows.Forms.TextBox();
      this.lv_Tests = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.label2 = new System.Windows.Forms.Label();
      this.t_Pass = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.t_Fail = new System.Windows.Forms.TextBox();
      this.label4 = new System.Windows.Forms.Label();
      this.b_Cancel = new System.Windows.Forms.Button();
      this.b_Save = new System.Windows.Forms.Button();
      this.b_Del = new System.Windows.Forms.Button();
      this.b_Add = new System.Windows.Forms.Button();
      this.c_IncFringe = new System.Windows.Forms.CheckBox();
      this.c_IncComments = new System.Windows.Forms.CheckBox();
      this.c_IncResult = new System.Windows.Forms.CheckBox();
      this.c_FoldFringe = new System.Windows.Forms.CheckBox();
      this.c_IncDate = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // t_Name
      // 
      resources.ApplyResources(this.t_Name, "t_Name");
      this.t_Name.Name = "t_Name";
      // 
      // lv_Tests
      // 
      resources.ApplyResources(this.lv_Tests, "lv_Tests");
      this.lv_Tests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
      this.lv_Tests.FullRowSelect = true;
      this.lv_Tests.MultiSelect = false;
      this.lv_Tests.Name = "lv_Tests";
      this.lv_Tests.UseCompatibleStateImageBehavior = false;
      this.lv_Tests.View = System.Windows.Forms.View.Details;
      // 
      // columnHeader1
      // 
      resources.ApplyResources(this.columnHeader1, "columnHeader1");
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // t_Pass
      // 
      resources.ApplyResources(this.t_Pass, "t_Pass");
      this.t_Pass.Name = "t_Pass";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // t_Fail
      // 
      resources.ApplyResources(this.t_Fail, "t_Fail");
      this.t_Fail.Name = "t_Fail";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // b_Cancel
      // 
      resources.ApplyResources(this.b_Cancel, "b_Cancel");
      this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.b_Cancel.Name = "b_Cancel";
      this.b_Cancel.UseVisualStyleBackColor = true;
      // 
      // b_Save
      // 
      resources.ApplyResources(this.b_Save, "b_Save");
      this.b_Save.Name = "b_Save";
      this.b_Save.UseVisualStyleBackColor = true;
      this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
      // 
      // b_Del
      // 
      resources.ApplyResources(this.b_Del, "b_Del");
      this.b_Del.Name = "b_Del";
      this.b_Del.UseVisualStyleBackColor = true;
      this.b_Del.Click += new System.EventHandler(this.b_Del_Click);
      // 
      // b_Add
      // 
      resources.ApplyResources(this.b_Add, "b_Add");
      this.b_Add.Name = "b_Add";
      this.b_Add.UseVisualStyleBackColor = true;
      this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
      // 
      // c_IncFringe
      // 
      resources.ApplyResources(this.c_IncFringe, "c_IncFringe");
      this.c_IncFringe.Name = "c_IncFringe";
      this.c_IncFringe.UseVisualStyleBackColor = true;
      this.c_IncFringe.CheckedChanged += new System.EventHandler(this.c_IncFringe_CheckedChanged);
      // 
      // c_IncComments
      // 
      resources.ApplyResources(this.c_IncComments, "c_IncComments");
      this.c_IncComments.Name = "c_IncComments";
      this.c_IncComments.UseVisualStyleBackColor = true;
      // 
      // c_IncResult
      // 
      resources.ApplyResources(this.c_IncResult, "c_IncResult");
      this.c_IncResult.Name = "c_IncResult";
      this.c_IncResult.UseVisualStyleBackColor = true;
      // 
      // c_FoldFringe
      // 
      resources.ApplyResources(this.c_FoldFringe, "c_FoldFringe");
      this.c_FoldFringe.Name = "c_FoldFringe";
      this.c_FoldFringe.UseVisualStyleBackColor = true;
      // 
      // c_IncDate
      // 
      resources.ApplyResources(this.c_IncDate, "c_IncDate");
      this.c_IncDate.Name = "c_IncDate";
      this.c_IncDate.UseVisualStyleBackColor = true;
      // 
      // DefineAggTestExport
      // 
      this.AcceptButton = this.b_Save;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.b_Cancel;
      this.ControlBox = false;
      this.Controls.Add(this.c_IncDate);
      this.Controls.Add(this.c_FoldFringe);
      this.Controls.Add(this.c_IncResult);
      this.Controls.Add(this.c_IncFringe);
      this.Controls.Add(this.c_IncComments);
      this.Controls.Add(this.b_Del);
      this.Controls.Add(this.b_Add);
      this.Controls.Add(this.b_Cancel);
      this.Controls.Add(this.b_Save);
      this.Controls.Add(this.t_Fail);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.t_Pass);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.lv_Tests);
      this.Controls.Add(this.t_Name);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "DefineAggTestExport";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }

	public class DefineIndTestExport : System.Windows.Forms.Form
	{
    private ConnMgr mConnMgr;
    private PrimaryKey mExportKey;
    private PrimaryKey mIndExportKey;
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.ComboBox cb_TestType;
    private System.Windows.Forms.Button b_Save;
    private System.Windows.Forms.Button b_Cancel;
    private System.Windows.Forms.CheckBox c_IncAns;
    private System.Windows.Forms.CheckBox c_UsePF;
    private System.Windows.Forms.CheckBox c_IncComments;
    private System.Windows.Forms.CheckBox c_IncFringe;
    private System.Windows.Forms.CheckBox c_IncDate;
    private System.Windows.Forms.CheckBox c_IncType;
    private System.Windows.Forms.CheckBox c_TAStart;
    private System.Windows.Forms.CheckBox c_TAEnd;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.CheckBox c_TAStatus;
    private System.Windows.Forms.CheckBox c_TAClassType;
    private System.Windows.Forms.CheckBox c_UseYN;
    private System.Windows.Forms.CheckBox c_ShowExists;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox t_AltName;
    
		public DefineIndTestExport(ConnMgr inConnMgr, PrimaryKey inExportKey, PrimaryKey inIndExportKey)
		{
      InitializeComponent();
			
      mConnMgr = inConnMgr;
      mExportKey = inExportKey;
      mIndExportKey = inIndExportKey;
      if (mIndExportKey != null)
      {
        LoadData();
      }
      else
      {
        LoadTestTypes();
      }
    }
    
    private void LoadTestTypes()
    {
      string sql = "SELECT PK_Index, Name FROM testtypes WHERE Deprecated=@Deprecated ORDER BY Name";
      Query query = new Query(mConnMgr, sql, "testtypes");
      query.AddInputParameter("@Deprecated", false);
      System.Data.DataTable table = query.Run();
      query.Close();
      
      foreach (System.Data.DataRow row in table.Rows)
      {
        PKListItem item = new PKListItem(row, row["Name"] as string);
        cb_TestType.Items.Add(item);
      }      
    }
    
    private void LoadData()
    {
      string sql = "SELECT testexports_ind.*, testtypes.Name AS TestTypeName FROM testexports_ind INNER JOIN testtypes ON testexports_ind.FK_TestTypes=testtypes.PK_Index WHERE testexports_ind." + PrimaryKey.WhereClause;
      Query query = new Query(mConnMgr, sql, "testexports_ind");
      mIndExportKey.AddWhereParms(query);
      System.Data.DataTable table = query.Run();
      query.Close();
      
      if (table.Rows.Count != 1)
      {
        return;
      }

      System.Data.DataRow row = table.Rows[0];
      PKListItem item = new PKListItem(new PrimaryKey(row, "FK_TestTypes", PrimaryKey.EOwner.eUnknown), row["TestTypeName"] as string);
      cb_TestType.Items.Add(item);
      cb_TestType.Enabled = false;
      cb_TestType.SelectedItem = item;
      t_AltName.Text = row["AltName"] as string;
      
      Tests.ETestOptions options = (Tests.ETestOptions)(int)row["Options"];
      c_IncAns.Checked = (options & Tests.ETestOptions.eResult) != 0;
      c_UsePF.Checked = (options & Tests.ETestOptions.eUsePF) != 0;
      c_IncComments.Checked = (options & Tests.ETestOptions.eComments) != 0;
      c_IncFringe.Checked = (options & Tests.ETestOptions.eFringe) != 0;
      c_IncDate.Checked = (options & Tests.ETestOptions.eDate) != 0;
      c_IncType.Checked = (options & Tests.ETestOptions.eType) != 0;
      c_TAStart.Checked = (options & Tests.ETestOptions.eTAStart) != 0;
      c_TAEnd.Checked = (options & Tests.ETestOptions.eTAEnd) != 0;
      c_TAStatus.Checked = (options & Tests.ETestOptions.eTAStatus) != 0;
      c_TAClassType.Checked = (options & Tests.ETestOptions.eTAClassType) != 0;
      c_ShowExists.Checked = (options & Tests.ETestOptions.eExists) != 0;
      c_UseYN.Checked = (options & Tests.ETestOptions.eUseYN) != 0;
    }

    private void b_Save_Click(object sender, EventArgs e)
    {
      DoSave();
      
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    private void DoSave()
    {
      if (cb_TestType.SelectedItem == null)
      {
        return;
      }
      
      string AltName = t_AltName.Text.Length == 0 ? null : t_AltName.Text;
      Tests.ETestOptions options = Tests.ETestOptions.eNone;
      if (c_IncAns.Checked)
      {
        options |= Tests.ETestOptions.eResult;
      }
      if (c_UsePF.Checked)
      {
        options |= Tests.ETestOptions.eUsePF;
      }
      if (c_IncComments.Checked)
      {
        options |= Tests.ETestOptions.eComments;
      }
      if (c_IncFringe.Checked)
      {
        options |= Tests.ETestOptions.eFringe;
      }
      if (c_IncDate.Checked)
      {
        options |= Tests.ETestOptions.eDate;
      }
      if (c_IncType.Checked)
      {
        options |= Tests.ETestOptions.eType;
      }
      if (c_TAStart.Checked)
      {
        options |= Tests.ETestOptions.eTAStart;
      }
      if (c_TAEnd.Checked)
      {
        options |= Tests.ETestOptions.eTAEnd;
      }
      if (c_TAStatus.Checked)
      {
        options |= Tests.ETestOptions.eTAStatus;
      }
      if (c_TAClassType.Checked)
      {
        options |= Tests.ETestOptions.eTAClassType;
      }
      if (c_ShowExists.Checked)
      {
        options |= Tests.ETestOptions.eExists;
      }
      if (c_UseYN.Checked)
      {
        options |= Tests.ETestOptions.eUseYN;
      }
      
      string sql = mIndExportKey == null ? "INSERT " : "UPDATE ";
      sql += "testexports_ind SET FK_TestTypes=@FK_TestTypes, FK_TestExports=@FK_TestExports, Options=@Options, AltName=@AltName";
      if (mIndExportKey != null)
      {
        sql += " WHERE " + PrimaryKey.WhereClause;
      }
      
      NonQuery nonQuery = new NonQuery(mConnMgr, sql);
      if (mIndExportKey != null)
      {
        mIndExportKey.AddWhereParms(nonQuery);
      }
      
      nonQuery.AddInputParameter("@FK_TestTypes", (cb_TestType.SelectedItem as PKListItem).Key);
      nonQuery.AddInputParameter("@FK_TestExports", mExportKey);
      nonQuery.AddInputParameter("@Options", (int)options);
      nonQuery.AddInputParameter("@AltName", AltName);
      nonQuery.Run();
      nonQuery.Close();
    }

    private void c_IncAns_CheckedChanged(object sender, EventArgs e)
    {
      c_UsePF.Enabled = c_IncAns.Checked;
    }

    private void c_ShowExists_CheckedChanged(object sender, EventArgs e)
    {
      c_UseYN.Enabled = c_ShowExists.Checked;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineIndTestExport));
      this.cb_TestType = new System.Windows.Forms.ComboBox();
      this.b_Save = new System.Windows.Forms.Button();
      this.b_Cancel = new System.Windows.Forms.Button();
      this.c_IncAns = new System.Windows.Forms.CheckBox();
      this.c_UsePF = new System.Windows.Forms.CheckBox();
      this.c_IncComments = new System.Windows.Forms.CheckBox();
      this.c_IncFringe = new System.Windows.Forms.CheckBox();
      this.c_IncDate = new System.Windows.Forms.CheckBox();
      this.c_IncType = new System.Windows.Forms.CheckBox();
      this.c_TAStart = new System.Windows.Forms.CheckBox();
      this.c_TAEnd = new System.Windows.Forms.CheckBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.c_TAClassType = new System.Windows.Forms.CheckBox();
      this.c_TAStatus = new System.Windows.Forms.CheckBox();
      this.c_UseYN = new System.Windows.Forms.CheckBox();
      this.c_ShowExists = new System.Windows.Forms.CheckBox();
      this.label1 = new System.Windows.Forms.Label();
      this.t_AltName = new System.Windows.Forms.TextBox();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // cb_TestType
      // 
      resources.ApplyResources(this.cb_TestType, "cb_TestType");
      this.cb_TestType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_TestType.FormattingEnabled = true;
      this.cb_TestType.Name = "cb_TestType";
      // 
      // b_Save
      // 
      resources.ApplyResources(this.b_Save, "b_Save");
      this.b_Save.Name = "b_Save";
      this.b_Save.UseVisualStyleBackColor = true;
      this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
      // 
      // b_Cancel
      // 
      resources.ApplyResources(this.b_Cancel, "b_Cancel");
      this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.b_Cancel.Name = "b_Cancel";
      this.b_Cancel.UseVisualStyleBackColor = true;
      // 
      // c_IncAns
      // 
      resources.ApplyResources(this.c_IncAns, "c_IncAns");
      this.c_IncAns.Name = "c_IncAns";
      this.c_IncAns.UseVisualStyleBackColor = true;
      this.c_IncAns.CheckedChanged += new System.EventHandler(this.c_IncAns_CheckedChanged);
      // 
      // c_UsePF
      // 
      resources.ApplyResources(this.c_UsePF, "c_UsePF");
      this.c_UsePF.Name = "c_UsePF";
      this.c_UsePF.UseVisualStyleBackColor = true;
      // 
      // c_IncComments
      // 
      resources.ApplyResources(this.c_IncComments, "c_IncComments");
      this.c_IncComments.Name = "c_IncComments";
      this.c_IncComments.UseVisualStyleBackColor = true;
      // 
      // c_IncFringe
      // 
      resources.ApplyResources(this.c_IncFringe, "c_IncFringe");
      this.c_IncFringe.Name = "c_IncFringe";
      this.c_IncFringe.UseVisualStyleBackColor = true;
      // 
      // c_IncDate
      // 
      resources.ApplyResources(this.c_IncDate, "c_IncDate");
      this.c_IncDate.Name = "c_IncDate";
      this.c_IncDate.UseVisualStyleBackColor = true;
      // 
      // c_IncType
      // 
      resources.ApplyResources(this.c_IncType, "c_IncType");
      this.c_IncType.Name = "c_IncType";
      this.c_IncType.UseVisualStyleBackColor = true;
      // 
      // c_TAStart
      // 
      resources.ApplyResources(this.c_TAStart, "c_TAStart");
      this.c_TAStart.Name = "c_TAStart";
      this.c_TAStart.UseVisualStyleBackColor = true;
      // 
      // c_TAEnd
      // 
      resources.ApplyResources(this.c_TAEnd, "c_TAEnd");
      this.c_TAEnd.Name = "c_TAEnd";
      this.c_TAEnd.UseVisualStyleBackColor = true;
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.c_TAClassType);
      this.groupBox1.Controls.Add(this.c_TAStatus);
      this.groupBox1.Controls.Add(this.c_TAStart);
      this.groupBox1.Controls.Add(this.c_TAEnd);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // c_TAClassType
      // 
      resources.ApplyResources(this.c_TAClassType, "c_TAClassType");
      this.c_TAClassType.Name = "c_TAClassType";
      this.c_TAClassType.UseVisualStyleBackColor = true;
      // 
      // c_TAStatus
      // 
      resources.ApplyResources(this.c_TAStatus, "c_TAStatus");
      this.c_TAStatus.Name = "c_TAStatus";
      this.c_TAStatus.UseVisualStyleBackColor = true;
      // 
      // c_UseYN
      // 
      resources.ApplyResources(this.c_UseYN, "c_UseYN");
      this.c_UseYN.Name = "c_UseYN";
      this.c_UseYN.UseVisualStyleBackColor = true;
      // 
      // c_ShowExists
      // 
      resources.ApplyResources(this.c_ShowExists, "c_ShowExists");
      this.c_ShowExists.Name = "c_ShowExists";
      this.c_ShowExists.UseVisualStyleBackColor = true;
      this.c_ShowExists.CheckedChanged += new System.EventHandler(this.c_ShowExists_CheckedChanged);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // t_AltName
      // 
      resources.ApplyResources(this.t_AltName, "t_AltName");
      this.t_AltName.Name = "t_AltName";
      // 
      // DefineIndTestExport
      // 
      this.AcceptButton = this.b_Save;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.b_Cancel;
      this.ControlBox = false;
      this.Controls.Add(this.t_AltName);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.c_UseYN);
      this.Controls.Add(this.c_ShowExists);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.c_IncType);
      this.Controls.Add(this.c_IncDate);
      this.Controls.Add(this.c_IncFringe);
      this.Controls.Add(this.c_IncComments);
      this.Controls.Add(this.c_UsePF);
      this.Controls.Add(this.c_IncAns);
      this.Controls.Add(this.b_Cancel);
      this.Controls.Add(this.b_Save);
      this.Controls.Add(this.cb_TestType);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "DefineIndTestExport";
      this.ShowInTaskbar = false;
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
	}
 }
