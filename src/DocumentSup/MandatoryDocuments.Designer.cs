using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.DocumentSup
{
  partial class MandatoryDocuments
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.lv_Docs = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
      this.SuspendLayout();
      // 
      // lv_Docs
      // 
      this.lv_Docs.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.lv_Docs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
      this.lv_Docs.FullRowSelect = true;
      this.lv_Docs.GridLines = true;
      this.lv_Docs.Location = new System.Drawing.Point(-2, 0);
      this.lv_Docs.Name = "lv_Docs";
      this.lv_Docs.Size = new System.Drawing.Size(566, 453);
      this.lv_Docs.TabIndex = 0;
      this.lv_Docs.UseCompatibleStateImageBehavior = false;
      this.lv_Docs.View = System.Windows.Forms.View.Details;
      this.lv_Docs.DoubleClick += new System.EventHandler(this.lv_Docs_DoubleClick);
      // 
      // columnHeader1
      // 
      this.columnHeader1.Text = "Description";
      this.columnHeader1.Width = 250;
      // 
      // columnHeader2
      // 
      this.columnHeader2.Text = "Filename";
      this.columnHeader2.Width = 150;
      // 
      // columnHeader3
      // 
      this.columnHeader3.Text = "Review Date";
      this.columnHeader3.Width = 120;

      // 
      // MandatoryDocuments
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(564, 450);
      this.Controls.Add(this.lv_Docs);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "MandatoryDocuments";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Mandatory Documents";
      this.ResumeLayout(false);
    }
    #endregion

    //--------------------------------------------------------------------------
    private ConnMgr mConnMgr;
    private PrimaryKey mTestSeriesKey;

    //- UI ---------------------------------------------------------------------
    private System.Windows.Forms.ListView lv_Docs;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.ColumnHeader columnHeader3;
  }
}
