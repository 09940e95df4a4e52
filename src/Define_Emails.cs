/*
 * Lets the user edit the emailtypes table through a list view and then write the pending changes
 * in one pass. Loading turns every row into an EmailsListViewItem that carries the row's
 * PrimaryKey. Add, Delete and in-place label edits only change flags and colours on those items,
 * so nothing reaches the database until Save walks the list. For each item, Save deletes, inserts
 * or updates depending on its Delete, New and Update flags, checked in that order. Cancel closes
 * the dialog, and any edits still held only in the items are dropped.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;


namespace HQ
{
  /// <summary>
  /// Dialog for maintaining the list of email types.
  /// </summary>
  public class Define_Emails : System.Windows.Forms.Form
  {
    /// <summary>
    /// Connection passed in by the caller and used by the load query and by every statement Save
    /// runs.
    /// </summary>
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

    public Define_Emails(ConnMgr inConnMgr)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      mConnMgr = inConnMgr;

      

      // Runs after mConnMgr is assigned, because the query needs that connection.
      LoadTypes();
    }

    #region Load Functions

    protected void LoadTypes()
    {
      string sql="SELECT * from emailtypes";
      Query q=new Query(mConnMgr,sql,"emailtypes",false);
      DataTable dt=q.Run();
      q.Close();

      foreach(DataRow dr in dt.Rows)
      {     
        // Each stored row becomes a black item with a key. The list sorts ascending by text, so
        // the displayed order follows Descr rather than row order.
        ListViewItem lvi=new EmailsListViewItem(dr);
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Define_Emails));
      this.lv_Items = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.b_Save = new System.Windows.Forms.Button();
      this.b_Cancel = new System.Windows.Forms.Button();
      this.tb_Descr = new System.Windows.Forms.TextBox();
      this.b_Add = new System.Windows.Forms.Button();
      this.b_Delete = new System.Windows.Forms.Button();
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
      this.AcceptButton = this.b_Save;
      resources.ApplyResources(this, "$this");
      this.CancelButton = this.b_Cancel;
      this.ControlBox = false;
      this.Controls.Add(this.b_Delete);
      this.Controls.Add(this.b_Add);
      this.Controls.Add(this.tb_Descr);
      this.Controls.Add(this.b_Cancel);
      this.Controls.Add(this.b_Save);
      this.Controls.Add(this.lv_Items);
      this.Name = "Define_Emails";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
    private void b_Delete_Click(object sender, System.EventArgs e)
    {
      // The text box mirrors the selection through lv_Items_SelectedIndexChanged, so both checks
      // must pass before an item is marked.
      if (tb_Descr.Text.Length == 0)
        return;
      if (lv_Items.SelectedItems.Count == 0)
        return;
      EmailsListViewItem lvi=(lv_Items.SelectedItems[0]) as EmailsListViewItem;

      // Toggles the mark, so pressing Delete twice leaves the item unmarked.
      lvi.Delete=!lvi.Delete;


    }

    private void b_Update_Click(object sender, System.EventArgs e)
    {
      if (tb_Descr.Text.Length == 0)
        return;
      if (lv_Items.SelectedItems.Count == 0)
        return;
      EmailsListViewItem lvi=(lv_Items.SelectedItems[0]) as EmailsListViewItem;

      // The Descr setter also sets the item's Update flag.
      lvi.Descr=tb_Descr.Text;
    }

    private void b_Add_Click(object sender, System.EventArgs e)
    {
      if (tb_Descr.Text.Length == 0)
        return;

      // A new item has no key, which makes New true and colours it blue. The text is not compared
      // with existing items, so the same description can be added more than once.
      EmailsListViewItem lvi=new EmailsListViewItem(tb_Descr.Text);
      lv_Items.Items.Add(lvi);


    }

    private void b_Save_Click(object sender, System.EventArgs e)
    {
      try
      {
        foreach(ListViewItem lvi in lv_Items.Items)
        {
          EmailsListViewItem li=(EmailsListViewItem)lvi;

          // Delete is tested first, so an item that was added and then marked for deletion is
          // skipped entirely and never inserted.
          if (li.Delete)
          {
            if (!li.New)
            {       
              string deleteSQL="DELETE FROM emailtypes WHERE "+
                PrimaryKey.WhereClause; 

              NonQuery nonQuery1=new NonQuery(mConnMgr,deleteSQL);

              // Binds the key values to the parameters named in PrimaryKey.WhereClause.
              li.Key.AddWhereParms(nonQuery1);
              nonQuery1.Run();        
            }

          }      
          else if (li.New)
          {
            string insertSQL = "INSERT emailtypes SET Descr=@Descr, "+
              PrimaryKey.SetMod;
            NonQuery nonQuery=new NonQuery(mConnMgr, insertSQL);

            nonQuery.AddInputParameter("@Descr",li.Descr);
            nonQuery.Run();

          }
          else if (li.Update)
          {

            string updateSQL="UPDATE emailtypes SET "+
              "Descr=@Descr, "+
              PrimaryKey.SetMod+" "+
              "WHERE "+PrimaryKey.WhereClause;
            NonQuery nonQuery=new NonQuery(mConnMgr,updateSQL);
            nonQuery.AddInputParameter("@Descr",li.Descr);
            li.Key.AddWhereParms(nonQuery);
            nonQuery.Run();
          }

          

        }

        // Reached only if no statement threw. Each statement runs on its own, so after a failure
        // the ones before it stay applied.
        this.DialogResult=DialogResult.OK;
        this.Close();
      }
      catch(Exception ex)
      {
        // The dialog stays open and the list keeps its flags and colours.
        MessageBox.Show(this,"An error occurred while saving the email types.  Some changes may not have been saved.\n\n"+
          ex.Message, "Error",
          MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void lv_Items_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      if (lv_Items.SelectedItems.Count>0)
      {
        // Copying the text here is what lets b_Delete_Click treat an empty box as no selection.
        tb_Descr.Text=lv_Items.SelectedItems[0].Text;
      }
      else
        tb_Descr.Text="";
    }

    private void lv_Items_DoubleClick(object sender, System.EventArgs e)
    {
      lv_Items.SelectedItems[0].BeginEdit();      
    }

    private void lv_Items_AfterLabelEdit(object sender, System.Windows.Forms.LabelEditEventArgs e)
    {
      // Label is null when the user cancels the edit, and then the item is left as it was.
      if (e.Label != null)
        (lv_Items.Items[e.Item] as EmailsListViewItem).Descr=e.Label;
    }

    #region EmailsListViewItem
    /// <summary>
    /// One list row plus the pending-change state Save acts on: the key (null when new), a delete
    /// mark and an update flag.
    /// </summary>
    protected class EmailsListViewItem : ListViewItem
    {
      private PrimaryKey mKey;
      private bool mDelete;
      private bool mUpdate;

 
      /// <summary>
      /// A DBNull Descr becomes null text, because "as string" yields null.
      /// </summary>
      public EmailsListViewItem(DataRow inRow) : base(inRow["Descr"] as string)
      {
        mKey=new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
        base.ForeColor=Color.Black;
      }
     
      public EmailsListViewItem(string inDescr) : base(inDescr)
      {
        mKey=null;
        base.ForeColor=Color.Blue;
      }

      public PrimaryKey Key {get {return mKey;}}

      /// <summary>
      /// The setter marks the item updated even when it is new. Save checks New before Update, so
      /// such an item is still inserted.
      /// </summary>
      public string Descr {get{return base.Text;} 
                           set
                              {
                               base.Text=value;
                               mUpdate=true;
                               base.ForeColor=Color.DarkBlue;
                              }

                            }  
      public bool New
      {get
      {
        // New is derived only from the missing key; no separate flag exists.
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
    #endregion
  }
}
