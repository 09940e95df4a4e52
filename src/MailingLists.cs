/*
 * Lists the top-level mailing lists, the maillist rows without a ParentList, in a fixed dialog.
 * From there the user can add, edit, delete or immediately run one. Add, edit and delete end in
 * LoadData, which clears and refills the list view from the database. Add and edit go through the
 * EditMailingList dialog and reload only when it returns OK. Delete and run ask for confirmation
 * first and act on the first selected row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using HQ.App;

namespace HQ
{
  public class MailingLists : System.Windows.Forms.Form
  {
    /// <summary>
    /// Connection passed in by the caller and used for every query on this form.
    /// </summary>
    private ConnMgr mConnMgr;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ListView lv_Lists;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.Button b_Add;
    private System.Windows.Forms.Button b_Edit;
    private System.Windows.Forms.Button b_Del;
    private System.Windows.Forms.ColumnHeader columnHeader3;
    private System.Windows.Forms.Button b_RunNow;
    private System.Windows.Forms.ColumnHeader columnHeader4;

    public MailingLists( ConnMgr inConnMgr)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      mConnMgr = inConnMgr;

      LoadData();
    }

    /// <summary>
    /// Each row keeps its record key through PKListItem, and the handlers read that key back from
    /// the selection.
    /// </summary>
    private void LoadData()
    {
      lv_Lists.Items.Clear();

      string lSQL = "SELECT PK_Index, Name, Descr, Active, NextRun FROM maillist WHERE ParentList IS NULL ORDER BY Name";
      Query lQuery = new Query(mConnMgr, lSQL, "maillist");
      System.Data.DataTable lTable = lQuery.Run( );
      lQuery.Close( );
      foreach( System.Data.DataRow lRow in lTable.Rows )
      {
        // Columns in order: name, description, Active or Inactive from the flag (false is the
        // default given to ExtractBool), and the next run date, or blank when NextRun is null.
        string[] lItems = new string[] {
                                         lRow[ "Name" ] as string,
                                         lRow[ "Descr" ] as string,
                                         (Query.ExtractBool( lRow, "Active", false ) ? "Active" : "Inactive"),
                                         (lRow.IsNull( "NextRun" ) ? "" : ((DateTime) lRow[ "NextRun" ]).ToShortDateString( ))
                                       };
                                       
        PKListItem lItem = new PKListItem(lRow, lItems);
       
        lv_Lists.Items.Add( lItem );
      }
    }

    private void lv_Lists_DoubleClick(object sender, System.EventArgs e)
    {
      DoEditList( );
    }

    private void b_Edit_Click(object sender, System.EventArgs e)
    {
      DoEditList( );
    }

    /// <summary>
    /// Only the first selected row is used; lv_Lists allows several selected rows because
    /// MultiSelect is left at its default.
    /// </summary>
    private void DoEditList( )
    {
      if( lv_Lists.SelectedItems.Count == 0 )
        return ;
      PKListItem lItem = (PKListItem) lv_Lists.SelectedItems[ 0 ];

      EditMailingList lDlg = new EditMailingList( mConnMgr, lItem.Key );
      // Any result other than OK leaves the list untouched.
      if( lDlg.ShowDialog( this ) != DialogResult.OK )
        return ;

      LoadData( );
    }

    private void b_Add_Click(object sender, System.EventArgs e)
    {
      // A null key opens the dialog for a new list.
      EditMailingList lDlg = new EditMailingList( mConnMgr, null );
      if( lDlg.ShowDialog( this ) != DialogResult.OK )
        return ;

      LoadData( );
    }

    private void b_Del_Click(object sender, System.EventArgs e)
    {
      if( lv_Lists.SelectedItems.Count == 0 )
        return ;
      PKListItem lItem = (PKListItem) lv_Lists.SelectedItems[ 0 ];

      DialogResult lRes = MessageBox.Show( this, "Are you sure that you want to delete this mailing list?  This cannot be undone.", "Delete?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
      if( lRes == DialogResult.No )
        return ;

      // The delete runs at once after confirmation rather than waiting for a save, and the list is
      // then reloaded.
      string lSQL = "DELETE FROM maillist WHERE " + PrimaryKey.WhereClause;
      NonQuery lQuery = new NonQuery(mConnMgr, lSQL);
      lItem.Key.AddWhereParms( lQuery );
      lQuery.Run( );
      lQuery.Close( );

      LoadData( );
    }

    private void b_RunNow_Click(object sender, System.EventArgs e)
    {
      if( lv_Lists.SelectedItems.Count == 0 )
        return ;
      PKListItem lItem = (PKListItem) lv_Lists.SelectedItems[ 0 ];

      DialogResult lRes = MessageBox.Show( this, "Are you sure that you want to run this mailing list?", "Run Now?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2 );
      if( lRes == DialogResult.No )
        return ;

      // As with delete, No is the default button. This runs the list for its key right away, with
      // a null third argument, and the view is not reloaded afterwards.
      MailingList.Run(mConnMgr, lItem.Key, null);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MailingLists));
      this.lv_Lists = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
      this.b_Add = new System.Windows.Forms.Button();
      this.b_Edit = new System.Windows.Forms.Button();
      this.b_Del = new System.Windows.Forms.Button();
      this.b_RunNow = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lv_Lists
      // 
      resources.ApplyResources(this.lv_Lists, "lv_Lists");
      this.lv_Lists.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
      this.lv_Lists.FullRowSelect = true;
      this.lv_Lists.Name = "lv_Lists";
      this.lv_Lists.UseCompatibleStateImageBehavior = false;
      this.lv_Lists.View = System.Windows.Forms.View.Details;
      this.lv_Lists.DoubleClick += new System.EventHandler(this.lv_Lists_DoubleClick);
      // 
      // columnHeader1
      // 
      resources.ApplyResources(this.columnHeader1, "columnHeader1");
      // 
      // columnHeader2
      // 
      resources.ApplyResources(this.columnHeader2, "columnHeader2");
      // 
      // columnHeader3
      // 
      resources.ApplyResources(this.columnHeader3, "columnHeader3");
      // 
      // columnHeader4
      // 
      resources.ApplyResources(this.columnHeader4, "columnHeader4");
      // 
      // b_Add
      // 
      resources.ApplyResources(this.b_Add, "b_Add");
      this.b_Add.Name = "b_Add";
      this.b_Add.UseVisualStyleBackColor = true;
      this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
      // 
      // b_Edit
      // 
      resources.ApplyResources(this.b_Edit, "b_Edit");
      this.b_Edit.Name = "b_Edit";
      this.b_Edit.UseVisualStyleBackColor = true;
      this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
      // 
      // b_Del
      // 
      resources.ApplyResources(this.b_Del, "b_Del");
      this.b_Del.Name = "b_Del";
      this.b_Del.UseVisualStyleBackColor = true;
      this.b_Del.Click += new System.EventHandler(this.b_Del_Click);
      // 
      // b_RunNow
      // 
      resources.ApplyResources(this.b_RunNow, "b_RunNow");
      this.b_RunNow.Name = "b_RunNow";
      this.b_RunNow.UseVisualStyleBackColor = true;
      this.b_RunNow.Click += new System.EventHandler(this.b_RunNow_Click);
      // 
      // MailingLists
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.b_RunNow);
      this.Controls.Add(this.b_Del);
      this.Controls.Add(this.b_Edit);
      this.Controls.Add(this.b_Add);
      this.Controls.Add(this.lv_Lists);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MailingLists";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);

    }
    #endregion
  }
}
