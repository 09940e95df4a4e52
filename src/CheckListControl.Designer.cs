namespace HQ
{
  partial class CheckListControl
  {
    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckListControl));
      this.tb_Comments = new System.Windows.Forms.TextBox();
      this.label8 = new System.Windows.Forms.Label();
      this.panel1 = new System.Windows.Forms.Panel();
      this.l_Descr = new System.Windows.Forms.Label();
      this.cb_Title = new System.Windows.Forms.CheckBox();
      this.cb_NA = new System.Windows.Forms.CheckBox();
      this.b_Expand = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // tb_Comments
      // 
      resources.ApplyResources(this.tb_Comments, "tb_Comments");
      this.tb_Comments.Name = "tb_Comments";
      // 
      // label8
      // 
      resources.ApplyResources(this.label8, "label8");
      this.label8.Name = "label8";
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panel1.Name = "panel1";
      // 
      // l_Descr
      // 
      resources.ApplyResources(this.l_Descr, "l_Descr");
      this.l_Descr.Name = "l_Descr";
      // 
      // cb_Title
      // 
      resources.ApplyResources(this.cb_Title, "cb_Title");
      this.cb_Title.Name = "cb_Title";
      this.cb_Title.CheckedChanged += new System.EventHandler(this.cb_Title_CheckedChanged);
      // 
      // cb_NA
      // 
      resources.ApplyResources(this.cb_NA, "cb_NA");
      this.cb_NA.Name = "cb_NA";
      this.cb_NA.CheckedChanged += new System.EventHandler(this.cb_NA_CheckedChanged);
      // 
      // b_Expand
      // 
      resources.ApplyResources(this.b_Expand, "b_Expand");
      this.b_Expand.Name = "b_Expand";
      this.b_Expand.UseVisualStyleBackColor = true;
      this.b_Expand.Click += new System.EventHandler(this.b_Expand_Click);
      // 
      // CheckListControl
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.b_Expand);
      this.Controls.Add(this.cb_NA);
      this.Controls.Add(this.cb_Title);
      this.Controls.Add(this.l_Descr);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.tb_Comments);
      this.Controls.Add(this.label8);
      this.Name = "CheckListControl";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label l_Descr;
    private System.Windows.Forms.CheckBox cb_Title;
    private System.Windows.Forms.CheckBox cb_NA;
    private System.Windows.Forms.Button b_Expand;
    private System.Windows.Forms.TextBox tb_Comments;
  }
}
