/*
 * Lets the user edit the licensetypes table: a description, two number descriptions, a ReportExp
 * flag and an optional link to another type that supersedes it. One load query fills both the item
 * list and the combo box used to pick the superseding type. Update copies every editor field onto
 * the selected item, and Add builds a new item from the same fields. As in the email dialog,
 * Delete only marks items. Before marking a stored type, Delete warns if any licenses rows
 * reference it. Save removes those referencing rows, writing a history entry for each employee,
 * before deleting the type itself, then inserts new items and updates edited ones.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;


namespace HQ
{
  /// <summary>
  /// Dialog for maintaining the list of license types.
  /// </summary>
  public class Define_Licenses : System.Windows.Forms.Form
  {
    private ConnMgr mConnMgr;
    private System.Windows.Forms.ListView lv_Items;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.Button b_Save;
    private System.Windows.Forms.Button b_Cancel;
    private System.Windows.Forms.TextBox tb_Descr;
    private System.Windows.Forms.Button b_Add;
    private System.Windows.Forms.Button b_Delete;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    private System.Windows.Forms.TextBox tb_Num1Descr;
    private System.Windows.Forms.TextBox tb_Num2Descr;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Button b_Update;
    private System.Windows.Forms.CheckBox cb_ReportExp;
    /// <summary>
    /// Choices for the superseding type, bound to the same DataTable as the list. Types added in
    /// this session are not among the choices until the dialog is reopened.
    /// </summary>
    private System.Windows.Forms.ComboBox cb_SupercededBy;
    /// <summary>
    /// Turns the superseding link on or off, and enables the combo box to match.
    /// </summary>
    private System.Windows.Forms.CheckBox c_SupercededBy;

    public Define_Licenses(ConnMgr inConnMgr)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      mConnMgr = inConnMgr;



      // Runs after mConnMgr is assigned, because the query needs that connection.
      LoadLicenseTypes();
      
    }

    #region Load Functions

    protected void LoadLicenseTypes()
    {
      // ORDER BY Descr sets the combo box order. The list view sorts its own items regardless.
      string sql = "SELECT * from licensetypes ORDER BY Descr";
      Query q = new Query(mConnMgr, sql, "licensetypes", false);
      DataTable dt = q.Run();
      q.Close();
      cb_SupercededBy.DataSource=dt;
      // The selected value is later cast to long in b_Update_Click and b_Add_Click, so the key
      // column named here must hold a long.
      cb_SupercededBy.ValueMember=PrimaryKey.KeyFields;
      cb_SupercededBy.DisplayMember="Descr";

      foreach (DataRow dr in dt.Rows)
      {     
        // Each stored row becomes a black item holding its key and the optional fields read from
        // the row.
        ListViewItem lvi=new LicenseListViewItem(dr);
        lv_Items.Items.Add(lvi);
      }
    }
    

    #endregion    
      

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Define_Licenses));
      this.lv_Items = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.b_Save = new System.Windows.Forms.Button();
      this.b_Cancel = new System.Windows.Forms.Button();
      this.tb_Descr = new System.Windows.Forms.TextBox();
      this.b_Add = new System.Windows.Forms.Button();
      this.b_Delete = new System.Windows.Forms.Button();
      this.tb_Num1Descr = new System.Windows.Forms.TextBox();
      this.tb_Num2Descr = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.b_Update = new System.Windows.Forms.Button();
      this.cb_ReportExp = new System.Windows.Forms.CheckBox();
      this.cb_SupercededBy = new System.Windows.Forms.ComboBox();
      this.c_SupercededBy = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      resources.ApplyResources(this.lv_Items, "lv_Items");
      this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
      this.columnHeader1});
      this.lv_Items.FullRowSelect = true;
      this.lv_Items.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.lv_Items.LabelEdit = true;
      this.lv_Items.MultiSelect = false;
      this.lv_Items.Name = "lv_Items";
      this.lv_Items.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.lv_Items.UseCompatibleStateImageBehavior = false;
      this.lv_Items.View = System.Windows.Forms.View.Details;
      this.lv_Items.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lv_Items_AfterLabelEdit);
      this.lv_Items.SelectedIndexChanged += new System.EventHandler(this.lv_Items_SelectedIndexChanged);
      this.lv_Items.DoubleClick += new System.EventHandler(this.lv_Items_DoubleClick);
      resources.ApplyResources(this.columnHeader1, "columnHeader1");
      resources.ApplyResources(this.b_Save, "b_Save");
      this.b_Save.Name = "b_Save";
      this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
      resources.ApplyResources(this.b_Cancel, "b_Cancel");
      this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.b_Cancel.Name = "b_Cancel";
      resources.ApplyResources(this.tb_Descr, "tb_Descr");
      this.tb_Descr.Name = "tb_Descr";
      resources.ApplyResources(this.b_Add, "b_Add");
      this.b_Add.Name = "b_Add";
      this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
      resources.ApplyResources(this.b_Delete, "b_Delete");
      this.b_Delete.Name = "b_Delete";
      this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
      resources.ApplyResources(this.tb_Num1Descr, "tb_Num1Descr");
      this.tb_Num1Descr.Name = "tb_Num1Descr";
      resources.ApplyResources(this.tb_Num2Descr, "tb_Num2Descr");
      this.tb_Num2Descr.Name = "tb_Num2Descr";
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      resources.ApplyResources(this.b_Update, "b_Update");
      this.b_Update.Name = "b_Update";
      this.b_Update.Click += new System.EventHandler(this.b_Update_Click);
      resources.ApplyResources(this.cb_ReportExp, "cb_ReportExp");
      this.cb_ReportExp.Name = "cb_ReportExp";
      resources.ApplyResources(this.cb_SupercededBy, "cb_SupercededBy");
      this.cb_SupercededBy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_SupercededBy.Name = "cb_SupercededBy";
      resources.ApplyResources(this.c_SupercededBy, "c_SupercededBy");
      this.c_SupercededBy.Name = "c_SupercededBy";
      this.c_SupercededBy.CheckedChanged += new System.EventHandler(this.c_SupercededBy_CheckedChanged);
      this.AcceptButton = this.b_Save;
      resources.ApplyResources(this, "$this");
      this.CancelButton = this.b_Cancel;
      this.ControlBox = false;
      this.Controls.Add(this.c_SupercededBy);
      this.Controls.Add(this.cb_SupercededBy);
      this.Controls.Add(this.cb_ReportExp);
      this.Controls.Add(this.b_Update);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.tb_Num2Descr);
      this.Controls.Add(this.tb_Num1Descr);
      this.Controls.Add(this.b_Delete);
      this.Controls.Add(this.b_Add);
      this.Controls.Add(this.tb_Descr);
      this.Controls.Add(this.b_Cancel);
      this.Controls.Add(this.b_Save);
      this.Controls.Add(this.lv_Items);
      this.Name = "Define_Licenses";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    private void b_Delete_Click(object sender, System.EventArgs e)
    {
      if (tb_Descr.Text.Length == 0)
        return;
      if (lv_Items.SelectedItems.Count == 0)
        return;
      LicenseListViewItem lvi=(lv_Items.SelectedItems[0]) as LicenseListViewItem;
      // Only stored types can have licenses pointing at them, so new items skip the query and the
      // warning.
      if (lvi.Key != null)
      {
        string sql = "SELECT PK_Index FROM licenses WHERE FK_LicenseTypes=@FK_LicenseTypes";
        Query q = new Query(mConnMgr, sql, "licenses", false);
        q.AddInputParameter("@FK_LicenseTypes", lvi.Key.Index);
        DataTable dt = q.Run();
        q.Close();
        // Each returned row is one held license, so that row count is the number shown in the
        // message. Answering No leaves the mark unchanged.
        if (dt.Rows.Count > 0)
          if (MessageBox.Show(this, "There are " + dt.Rows.Count.ToString() + " people registered with this license.  Deleting the license type will remove that information from those records.  Are you sure you want to delete this license?",
            "Delete License", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            return;
      }
      LicenseListViewItem li = (lv_Items.SelectedItems[0]) as LicenseListViewItem;

      // Toggles the mark, so a second press unmarks the item.
      li.Delete=!li.Delete;


    }

    private void b_Update_Click(object sender, System.EventArgs e)
    {
      if (tb_Descr.Text.Length == 0)
        return;
      if (lv_Items.SelectedItems.Count == 0)
        return;

      LicenseListViewItem lvi=(lv_Items.SelectedItems[0]) as LicenseListViewItem;

      lvi.Descr=tb_Descr.Text;
      // Each setter sets Update and colours the item dark blue, even when the value is unchanged.
      lvi.ReportExp=cb_ReportExp.Checked;
      lvi.Num1Descr=tb_Num1Descr.Text;
      lvi.Num2Descr=tb_Num2Descr.Text;
      // An unchecked box clears the link to null. A checked box builds a key from the combo box's
      // selected value.
      lvi.SupercededBy = c_SupercededBy.Checked ? new PrimaryKey((long)cb_SupercededBy.SelectedValue, PrimaryKey.EOwner.eUnknown) : null;
    }

    private void b_Add_Click(object sender, System.EventArgs e)
    {
      if (tb_Descr.Text.Length == 0)
        return;

      LicenseListViewItem lvi=new LicenseListViewItem(tb_Descr.Text);
      // These setters also set Update on the new item. Save checks New first, so the item is still
      // inserted.
      lvi.ReportExp=cb_ReportExp.Checked;
      lvi.Num1Descr=tb_Num1Descr.Text;
      lvi.Num2Descr=tb_Num2Descr.Text;
      lv_Items.Items.Add(lvi);
      // Set after the item joins the list, using the same rule as b_Update_Click.
      lvi.SupercededBy = c_SupercededBy.Checked ? new PrimaryKey((long)cb_SupercededBy.SelectedValue, PrimaryKey.EOwner.eUnknown) : null;

    }

    private void b_Save_Click(object sender, System.EventArgs e)
    {
      try
      {
        foreach(ListViewItem lvi in lv_Items.Items)
        {
          LicenseListViewItem li=(LicenseListViewItem)lvi;

          // Delete is tested before New, so an item that was added and then marked is skipped and
          // never inserted.
          if (li.Delete)
          {
            if (!li.New)
            {
              // First, remove the licenses people hold of this type
              string sql="SELECT PK_Index, FK_Employees FROM licenses WHERE FK_LicenseTypes=@FK_LicenseTypes";
              Query q=new Query(mConnMgr,sql,"licenses",false);
              q.AddInputParameter("@FK_LicenseTypes",li.Key.Index);
              DataTable dt=q.Run();
              q.Close();
              // Each license row is deleted by its own key, then a history entry is written
              // against the employee in its FK_Employees column.
              foreach(DataRow dr in dt.Rows)
              {
                string deleteLicenseSQL="DELETE FROM licenses WHERE "+
                  PrimaryKey.WhereClause; 

                NonQuery nonQuery1=new NonQuery(mConnMgr,deleteLicenseSQL);

                (new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown)).AddWhereParms(nonQuery1);
                nonQuery1.Run();
                nonQuery1.Close();
                // The entry uses the item's current text, which may include an unsaved edit.
                Employee.AddHistoryEntry(new PrimaryKey(dr,"FK_Employees",PrimaryKey.EOwner.eUnknown),mConnMgr,
                  Employee.EEvents.eOther,"Deleted license - "+li.Descr, "License Type removed from database");

              }

              // Then delete the license type itself

              string deleteSQL="DELETE FROM licensetypes WHERE "+
                PrimaryKey.WhereClause; 

              NonQuery nonQuery=new NonQuery(mConnMgr,deleteSQL);

              // Runs only after the loop has removed every license that referenced this type.
              li.Key.AddWhereParms(nonQuery);
              nonQuery.Run();
              nonQuery.Close();
            }

          }      
          else if (li.New)
          {
            string insertSQL = "INSERT licensetypes SET Descr=@Descr,Num1Descr=@Num1Descr,Num2Descr=@Num2Descr,ReportExp=@ReportExp,SupercededBy=@SupercededBy, "+
              PrimaryKey.SetMod;
            
            NonQuery nonQuery=new NonQuery(mConnMgr, insertSQL);

            nonQuery.AddInputParameter("@Descr",li.Descr);
            nonQuery.AddInputParameter("@ReportExp",li.ReportExp);
            nonQuery.AddInputParameter("@Num1Descr",li.Num1Descr);
            nonQuery.AddInputParameter("@Num2Descr",li.Num2Descr);
            // Null when the item has no superseding type.
            nonQuery.AddInputParameter("@SupercededBy", li.SupercededBy);
            nonQuery.Run();
            nonQuery.Close();

          }
          else if (li.Update)
          {

            string updateSQL="UPDATE licensetypes SET "+
              "Descr=@Descr,Num1Descr=@Num1Descr,Num2Descr=@Num2Descr,"+
              "ReportExp=@ReportExp, "+
              "SupercededBy=@SupercededBy, "+
              PrimaryKey.SetMod+" "+
              "WHERE "+PrimaryKey.WhereClause;
            NonQuery nonQuery=new NonQuery(mConnMgr,updateSQL);
            nonQuery.AddInputParameter("@Descr",li.Descr);
            nonQuery.AddInputParameter("@ReportExp",li.ReportExp);
            nonQuery.AddInputParameter("@Num1Descr",li.Num1Descr);
            nonQuery.AddInputParameter("@Num2Descr",li.Num2Descr);
            nonQuery.AddInputParameter("@SupercededBy", li.SupercededBy);
            // Binds the item's own key to the parameters in PrimaryKey.WhereClause.
            li.Key.AddWhereParms(nonQuery);
            nonQuery.Run();
            nonQuery.Close();
          }

          

        }

        // Reached only if no statement threw. Each statement runs on its own, so after a failure
        // the ones before it stay applied.
        this.DialogResult=DialogResult.OK;
        this.Close();
      }
      catch(Exception ex)
      {
        // The dialog stays open and the items keep their flags.
        MessageBox.Show(this,"An error occurred while saving the license types.  Some changes may not have been saved.\n\n"+
          ex.Message, "Error",
          MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void lv_Items_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (lv_Items.SelectedItems.Count>0)
      {
        LicenseListViewItem li = (lv_Items.SelectedItems[0]) as LicenseListViewItem;
        tb_Descr.Text=li.Text;
        // Filling the editors here is what Update reads back. Setting ReportExp or the text boxes
        // does not touch the item.
        cb_ReportExp.Checked=li.ReportExp;
        tb_Num1Descr.Text=li.Num1Descr;
        tb_Num2Descr.Text=li.Num2Descr;
        c_SupercededBy.Checked = li.SupercededBy != null;
        // Without a link the combo box keeps its previous selection but is disabled by the next
        // line.
        if (li.SupercededBy != null)
          cb_SupercededBy.SelectedValue=li.SupercededBy.Index;
        cb_SupercededBy.Enabled = (c_SupercededBy.Checked);
      }
      else
      {
        // With nothing selected the editors are reset, so b_Delete_Click and b_Update_Click stop
        // at the empty description.
        tb_Descr.Text="";
        cb_ReportExp.Checked=false;
        tb_Num1Descr.Text="";
        tb_Num2Descr.Text="";
        c_SupercededBy.Checked = false;
        cb_SupercededBy.Enabled = false;
      }
    }

    private void lv_Items_DoubleClick(object sender, System.EventArgs e)
    {
      lv_Items.SelectedItems[0].BeginEdit();      
    }

    private void lv_Items_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
    {
      // Label is null when the edit is cancelled. Setting Descr marks the item updated.
      if (e.Label != null)
        (lv_Items.Items[e.Item] as LicenseListViewItem).Descr=e.Label;
    }

    private void c_SupercededBy_CheckedChanged(object sender, System.EventArgs e)
    {
      cb_SupercededBy.Enabled = c_SupercededBy.Checked;
    }

    #region LicenseListViewItem
    /// <summary>
    /// One list row plus every field Save writes, the key (null for new items) and the delete and
    /// update flags.
    /// </summary>
    protected class LicenseListViewItem : ListViewItem
    {
      private PrimaryKey mKey;
      private string mNum1Descr;
      private string mNum2Descr;
      private bool mReportExp;
      /// <summary>
      /// Key of the superseding type, or null when there is none.
      /// </summary>
      private PrimaryKey mSupercededBy;
      private bool mDelete;
      private bool mUpdate;

      public LicenseListViewItem(DataRow inRow):base(inRow["Descr"]as string)
      {
        base.ForeColor=Color.Black;
        mKey=new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
        // Falls back to false when the row has no usable value.
        mReportExp=Query.ExtractBool(inRow,"ReportExp",false);
        // Null columns leave the matching field null.
        if (!inRow.IsNull("Num1Descr"))
          mNum1Descr=inRow["Num1Descr"] as string;
        if (!inRow.IsNull("Num2Descr"))
          mNum2Descr=inRow["Num2Descr"] as string;
        if (!inRow.IsNull("SupercededBy"))
          mSupercededBy = new PrimaryKey(inRow, "SupercededBy", PrimaryKey.EOwner.eUnknown);

      }
     
      public LicenseListViewItem(string inDescr) : base(inDescr)
      {
        mKey=null;
        base.ForeColor=Color.Blue;
      }

      public PrimaryKey Key {get {return mKey;}}

      public string Descr {get{return base.Text;} 
                           set
                              {
                               base.Text=value;
                               mUpdate=true;
                               base.ForeColor=Color.DarkBlue;
                              }
                          }
      public string Num1Descr {get {return mNum1Descr;} 
                               set
                                  {
                                  mNum1Descr=value;
                                  mUpdate=true;
                                  base.ForeColor=Color.DarkBlue;
                                  }
                              }
      public string Num2Descr {get {return mNum2Descr;} 
                               set
                                {
                                  mNum2Descr=value;
                                  mUpdate=true;
                                  base.ForeColor=Color.DarkBlue;
                                }
                              }
      public bool ReportExp {get {return mReportExp;}
                             set
                                {
                                  mReportExp=value;
                                  mUpdate=true;
                                  base.ForeColor=Color.DarkBlue;
                                }
                            }
      public PrimaryKey SupercededBy { get{return mSupercededBy;}
                                       set
                                        {mSupercededBy=value;
                                        mUpdate=true;
                                        base.ForeColor=Color.DarkBlue;
                                        } 
                                     }
      /// <summary>
      /// New is derived only from the missing key.
      /// </summary>
      public bool New
      {get
      {
        return (mKey == null);
      }
      }

      public bool Update 
      {
        get
        {
          return mUpdate;
        }
        set
        {
          mUpdate=value;
        }
      }

      public bool Delete
      {
        get
        {
          return mDelete;
        }
        set
        {
          mDelete=value;
          // Unmarking always resets the colour to black, even for new or edited items, whose flags
          // stay set.
          if (mDelete)
            base.ForeColor=Color.Red;
          else
            base.ForeColor=Color.Black;
          
          // The item must already be in a ListView, since the ListView property is used to
          // repaint.
          this.ListView.Invalidate();

        }
      }
    }

    #endregion LicenseListViewItem
  }

}
