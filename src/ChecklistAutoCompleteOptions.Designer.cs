namespace HQ
{
  partial class ChecklistAutoCompleteOptions
  {
    private System.ComponentModel.IContainer components = null;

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChecklistAutoCompleteOptions));
      this.cb_Target0 = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.cb_Event0 = new System.Windows.Forms.ComboBox();
      this.label4 = new System.Windows.Forms.Label();
      this.cb_Detail0 = new System.Windows.Forms.ComboBox();
      this.cb_NewStatus0 = new System.Windows.Forms.ComboBox();
      this.b_Cancel = new System.Windows.Forms.Button();
      this.b_Save = new System.Windows.Forms.Button();
      this.b_Clear0 = new System.Windows.Forms.Button();
      this.label5 = new System.Windows.Forms.Label();
      this.cb_DetailType0 = new System.Windows.Forms.ComboBox();
      this.cb_DetailType1 = new System.Windows.Forms.ComboBox();
      this.b_Clear1 = new System.Windows.Forms.Button();
      this.cb_NewStatus1 = new System.Windows.Forms.ComboBox();
      this.cb_Detail1 = new System.Windows.Forms.ComboBox();
      this.cb_Event1 = new System.Windows.Forms.ComboBox();
      this.cb_Target1 = new System.Windows.Forms.ComboBox();
      this.cb_DetailType2 = new System.Windows.Forms.ComboBox();
      this.b_Clear2 = new System.Windows.Forms.Button();
      this.cb_NewStatus2 = new System.Windows.Forms.ComboBox();
      this.cb_Detail2 = new System.Windows.Forms.ComboBox();
      this.cb_Event2 = new System.Windows.Forms.ComboBox();
      this.cb_Target2 = new System.Windows.Forms.ComboBox();
      this.SuspendLayout();
      // 
      // cb_Target0
      // 
      resources.ApplyResources(this.cb_Target0, "cb_Target0");
      this.cb_Target0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Target0.FormattingEnabled = true;
      this.cb_Target0.Name = "cb_Target0";
      this.cb_Target0.SelectedIndexChanged += new System.EventHandler(this.TargetSelectedIndexChanged);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // cb_Event0
      // 
      resources.ApplyResources(this.cb_Event0, "cb_Event0");
      this.cb_Event0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Event0.FormattingEnabled = true;
      this.cb_Event0.Name = "cb_Event0";
      this.cb_Event0.SelectedIndexChanged += new System.EventHandler(this.EventSelectedIndexChanged);
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // cb_Detail0
      // 
      resources.ApplyResources(this.cb_Detail0, "cb_Detail0");
      this.cb_Detail0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Detail0.FormattingEnabled = true;
      this.cb_Detail0.Name = "cb_Detail0";
      this.cb_Detail0.SelectedIndexChanged += new System.EventHandler(this.DetailSelectedIndexChanged);
      // 
      // cb_NewStatus0
      // 
      resources.ApplyResources(this.cb_NewStatus0, "cb_NewStatus0");
      this.cb_NewStatus0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_NewStatus0.FormattingEnabled = true;
      this.cb_NewStatus0.Items.AddRange(new object[] {
            resources.GetString("cb_NewStatus0.Items"),
            resources.GetString("cb_NewStatus0.Items1"),
            resources.GetString("cb_NewStatus0.Items2"),
            resources.GetString("cb_NewStatus0.Items3"),
            resources.GetString("cb_NewStatus0.Items4"),
            resources.GetString("cb_NewStatus0.Items5")});
      this.cb_NewStatus0.Name = "cb_NewStatus0";
      this.cb_NewStatus0.SelectedIndexChanged += new System.EventHandler(this.NewStatusSelectedIndexChanged);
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
      // b_Clear0
      // 
      resources.ApplyResources(this.b_Clear0, "b_Clear0");
      this.b_Clear0.Image = global::HQ.Properties.Resources.red_x;
      this.b_Clear0.Name = "b_Clear0";
      this.b_Clear0.UseVisualStyleBackColor = true;
      this.b_Clear0.Click += new System.EventHandler(this.ClearClick);
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // cb_DetailType0
      // 
      resources.ApplyResources(this.cb_DetailType0, "cb_DetailType0");
      this.cb_DetailType0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_DetailType0.FormattingEnabled = true;
      this.cb_DetailType0.Name = "cb_DetailType0";
      this.cb_DetailType0.SelectedIndexChanged += new System.EventHandler(this.DetailTypeSelectedIndexChanged);
      // 
      // cb_DetailType1
      // 
      resources.ApplyResources(this.cb_DetailType1, "cb_DetailType1");
      this.cb_DetailType1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_DetailType1.FormattingEnabled = true;
      this.cb_DetailType1.Name = "cb_DetailType1";
      this.cb_DetailType1.SelectedIndexChanged += new System.EventHandler(this.DetailTypeSelectedIndexChanged);
      // 
      // b_Clear1
      // 
      resources.ApplyResources(this.b_Clear1, "b_Clear1");
      this.b_Clear1.Image = global::HQ.Properties.Resources.red_x;
      this.b_Clear1.Name = "b_Clear1";
      this.b_Clear1.UseVisualStyleBackColor = true;
      this.b_Clear1.Click += new System.EventHandler(this.ClearClick);
      // 
      // cb_NewStatus1
      // 
      resources.ApplyResources(this.cb_NewStatus1, "cb_NewStatus1");
      this.cb_NewStatus1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_NewStatus1.FormattingEnabled = true;
      this.cb_NewStatus1.Items.AddRange(new object[] {
            resources.GetString("cb_NewStatus1.Items"),
            resources.GetString("cb_NewStatus1.Items1"),
            resources.GetString("cb_NewStatus1.Items2"),
            resources.GetString("cb_NewStatus1.Items3"),
            resources.GetString("cb_NewStatus1.Items4"),
            resources.GetString("cb_NewStatus1.Items5")});
      this.cb_NewStatus1.Name = "cb_NewStatus1";
      this.cb_NewStatus1.SelectedIndexChanged += new System.EventHandler(this.NewStatusSelectedIndexChanged);
      // 
      // cb_Detail1
      // 
      resources.ApplyResources(this.cb_Detail1, "cb_Detail1");
      this.cb_Detail1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Detail1.FormattingEnabled = true;
      this.cb_Detail1.Name = "cb_Detail1";
      this.cb_Detail1.SelectedIndexChanged += new System.EventHandler(this.DetailSelectedIndexChanged);
      // 
      // cb_Event1
      // 
      resources.ApplyResources(this.cb_Event1, "cb_Event1");
      this.cb_Event1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Event1.FormattingEnabled = true;
      this.cb_Event1.Name = "cb_Event1";
      this.cb_Event1.SelectedIndexChanged += new System.EventHandler(this.EventSelectedIndexChanged);
      // 
      // cb_Target1
      // 
      resources.ApplyResources(this.cb_Target1, "cb_Target1");
      this.cb_Target1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Target1.FormattingEnabled = true;
      this.cb_Target1.Name = "cb_Target1";
      this.cb_Target1.SelectedIndexChanged += new System.EventHandler(this.TargetSelectedIndexChanged);
      // 
      // cb_DetailType2
      // 
      resources.ApplyResources(this.cb_DetailType2, "cb_DetailType2");
      this.cb_DetailType2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_DetailType2.FormattingEnabled = true;
      this.cb_DetailType2.Name = "cb_DetailType2";
      this.cb_DetailType2.SelectedIndexChanged += new System.EventHandler(this.DetailTypeSelectedIndexChanged);
      // 
      // b_Clear2
      // 
      resources.ApplyResources(this.b_Clear2, "b_Clear2");
      this.b_Clear2.Image = global::HQ.Properties.Resources.red_x;
      this.b_Clear2.Name = "b_Clear2";
      this.b_Clear2.UseVisualStyleBackColor = true;
      this.b_Clear2.Click += new System.EventHandler(this.ClearClick);
      // 
      // cb_NewStatus2
      // 
      resources.ApplyResources(this.cb_NewStatus2, "cb_NewStatus2");
      this.cb_NewStatus2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_NewStatus2.FormattingEnabled = true;
      this.cb_NewStatus2.Items.AddRange(new object[] {
            resources.GetString("cb_NewStatus2.Items"),
            resources.GetString("cb_NewStatus2.Items1"),
            resources.GetString("cb_NewStatus2.Items2"),
            resources.GetString("cb_NewStatus2.Items3"),
            resources.GetString("cb_NewStatus2.Items4"),
            resources.GetString("cb_NewStatus2.Items5")});
      this.cb_NewStatus2.Name = "cb_NewStatus2";
      this.cb_NewStatus2.SelectedIndexChanged += new System.EventHandler(this.NewStatusSelectedIndexChanged);
      // 
      // cb_Detail2
      // 
      resources.ApplyResources(this.cb_Detail2, "cb_Detail2");
      this.cb_Detail2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Detail2.FormattingEnabled = true;
      this.cb_Detail2.Name = "cb_Detail2";
      this.cb_Detail2.SelectedIndexChanged += new System.EventHandler(this.DetailSelectedIndexChanged);
      // 
      // cb_Event2
      // 
      resources.ApplyResources(this.cb_Event2, "cb_Event2");
      this.cb_Event2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Event2.FormattingEnabled = true;
      this.cb_Event2.Name = "cb_Event2";
      this.cb_Event2.SelectedIndexChanged += new System.EventHandler(this.EventSelectedIndexChanged);
      // 
      // cb_Target2
      // 
      resources.ApplyResources(this.cb_Target2, "cb_Target2");
      this.cb_Target2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Target2.FormattingEnabled = true;
      this.cb_Target2.Name = "cb_Target2";
      this.cb_Target2.SelectedIndexChanged += new System.EventHandler(this.TargetSelectedIndexChanged);
      // 
      // ChecklistAutoCompleteOptions
      // 
      this.AcceptButton = this.b_Save;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.b_Cancel;
      this.ControlBox = false;
      this.Controls.Add(this.cb_DetailType2);
      this.Controls.Add(this.b_Clear2);
      this.Controls.Add(this.cb_NewStatus2);
      this.Controls.Add(this.cb_Detail2);
      this.Controls.Add(this.cb_Event2);
      this.Controls.Add(this.cb_Target2);
      this.Controls.Add(this.cb_DetailType1);
      this.Controls.Add(this.b_Clear1);
      this.Controls.Add(this.cb_NewStatus1);
      this.Controls.Add(this.cb_Detail1);
      this.Controls.Add(this.cb_Event1);
      this.Controls.Add(this.cb_Target1);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.cb_DetailType0);
      this.Controls.Add(this.b_Clear0);
      this.Controls.Add(this.b_Cancel);
      this.Controls.Add(this.b_Save);
      this.Controls.Add(this.cb_NewStatus0);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.cb_Detail0);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.cb_Event0);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.cb_Target0);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "ChecklistAutoCompleteOptions";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.ComboBox cb_Target0;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox cb_Event0;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.ComboBox cb_Detail0;
    private System.Windows.Forms.ComboBox cb_NewStatus0;
    private System.Windows.Forms.Button b_Cancel;
    private System.Windows.Forms.Button b_Save;
    private System.Windows.Forms.Button b_Clear0;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.ComboBox cb_DetailType0;
    private System.Windows.Forms.ComboBox cb_DetailType1;
    private System.Windows.Forms.Button b_Clear1;
    private System.Windows.Forms.ComboBox cb_NewStatus1;
    private System.Windows.Forms.ComboBox cb_Detail1;
    private System.Windows.Forms.ComboBox cb_Event1;
    private System.Windows.Forms.ComboBox cb_Target1;
    private System.Windows.Forms.ComboBox cb_DetailType2;
    private System.Windows.Forms.Button b_Clear2;
    private System.Windows.Forms.ComboBox cb_NewStatus2;
    private System.Windows.Forms.ComboBox cb_Detail2;
    private System.Windows.Forms.ComboBox cb_Event2;
    private System.Windows.Forms.ComboBox cb_Target2;
  }
}
