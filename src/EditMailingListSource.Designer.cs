namespace HQ {
    partial class EditMailingListSource {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (EditMailingListSource));
            this.rb_Ending = new System.Windows.Forms.RadioButton();
            this.rb_Starting = new System.Windows.Forms.RadioButton();
            this.t_Search = new System.Windows.Forms.TextBox();
            this.b_SelTests = new System.Windows.Forms.Button();
            this.rb_Search = new System.Windows.Forms.RadioButton();
            this.b_Specify = new System.Windows.Forms.Button();
            this.rb_TestTypes = new System.Windows.Forms.RadioButton();
            this.rb_Inactive = new System.Windows.Forms.RadioButton();
            this.rb_Pending = new System.Windows.Forms.RadioButton();
            this.rb_Specific = new System.Windows.Forms.RadioButton();
            this.rb_Active = new System.Windows.Forms.RadioButton();
            this.label9 = new System.Windows.Forms.Label();
            this.rb_All = new System.Windows.Forms.RadioButton();
            this.b_Divisions = new System.Windows.Forms.Button();
            this.cb_Source = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_EditAll = new System.Windows.Forms.Button();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.t_Descr = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.b_ViewContacts = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rb_Ending
            // 
            resources.ApplyResources(this.rb_Ending, "rb_Ending");
            this.rb_Ending.Name = "rb_Ending";
            this.rb_Ending.UseVisualStyleBackColor = true;
            // 
            // rb_Starting
            // 
            resources.ApplyResources(this.rb_Starting, "rb_Starting");
            this.rb_Starting.Name = "rb_Starting";
            this.rb_Starting.UseVisualStyleBackColor = true;
            // 
            // t_Search
            // 
            resources.ApplyResources(this.t_Search, "t_Search");
            this.t_Search.Name = "t_Search";
            // 
            // b_SelTests
            // 
            resources.ApplyResources(this.b_SelTests, "b_SelTests");
            this.b_SelTests.Name = "b_SelTests";
            this.b_SelTests.UseVisualStyleBackColor = true;
            this.b_SelTests.Click += new System.EventHandler(this.b_SelTests_Click);
            // 
            // rb_Search
            // 
            resources.ApplyResources(this.rb_Search, "rb_Search");
            this.rb_Search.Name = "rb_Search";
            this.rb_Search.UseVisualStyleBackColor = true;
            this.rb_Search.CheckedChanged += new System.EventHandler(this.rb_Search_CheckedChanged);
            // 
            // b_Specify
            // 
            resources.ApplyResources(this.b_Specify, "b_Specify");
            this.b_Specify.Name = "b_Specify";
            this.b_Specify.UseVisualStyleBackColor = true;
            this.b_Specify.Click += new System.EventHandler(this.b_Specify_Click);
            // 
            // rb_TestTypes
            // 
            resources.ApplyResources(this.rb_TestTypes, "rb_TestTypes");
            this.rb_TestTypes.Name = "rb_TestTypes";
            this.rb_TestTypes.UseVisualStyleBackColor = true;
            this.rb_TestTypes.CheckedChanged += new System.EventHandler(this.rb_TestTypes_CheckedChanged);
            // 
            // rb_Inactive
            // 
            resources.ApplyResources(this.rb_Inactive, "rb_Inactive");
            this.rb_Inactive.Name = "rb_Inactive";
            this.rb_Inactive.UseVisualStyleBackColor = true;
            // 
            // rb_Pending
            // 
            resources.ApplyResources(this.rb_Pending, "rb_Pending");
            this.rb_Pending.Name = "rb_Pending";
            this.rb_Pending.UseVisualStyleBackColor = true;
            // 
            // rb_Specific
            // 
            resources.ApplyResources(this.rb_Specific, "rb_Specific");
            this.rb_Specific.Name = "rb_Specific";
            this.rb_Specific.UseVisualStyleBackColor = true;
            this.rb_Specific.Click += new System.EventHandler(this.rb_Specific_CheckedChanged);
            // 
            // rb_Active
            // 
            resources.ApplyResources(this.rb_Active, "rb_Active");
            this.rb_Active.Name = "rb_Active";
            this.rb_Active.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // rb_All
            // 
            resources.ApplyResources(this.rb_All, "rb_All");
            this.rb_All.Name = "rb_All";
            this.rb_All.UseVisualStyleBackColor = true;
            // 
            // b_Divisions
            // 
            resources.ApplyResources(this.b_Divisions, "b_Divisions");
            this.b_Divisions.Name = "b_Divisions";
            this.b_Divisions.UseVisualStyleBackColor = true;
            this.b_Divisions.Click += new System.EventHandler(this.b_Divisions_Click);
            // 
            // cb_Source
            // 
            resources.ApplyResources(this.cb_Source, "cb_Source");
            this.cb_Source.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Source.FormattingEnabled = true;
            this.cb_Source.Items.AddRange(new object[] {
            resources.GetString("cb_Source.Items"),
            resources.GetString("cb_Source.Items1"),
            resources.GetString("cb_Source.Items2"),
            resources.GetString("cb_Source.Items3"),
            resources.GetString("cb_Source.Items4"),
            resources.GetString("cb_Source.Items5"),
            resources.GetString("cb_Source.Items6"),
            resources.GetString("cb_Source.Items7")});
            this.cb_Source.Name = "cb_Source";
            this.cb_Source.SelectedIndexChanged += new System.EventHandler(this.cb_Source_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            // b_EditAll
            // 
            resources.ApplyResources(this.b_EditAll, "b_EditAll");
            this.b_EditAll.Name = "b_EditAll";
            this.b_EditAll.UseVisualStyleBackColor = true;
            this.b_EditAll.Click += new System.EventHandler(this.b_EditAll_Click);
            // 
            // t_Name
            // 
            resources.ApplyResources(this.t_Name, "t_Name");
            this.t_Name.Name = "t_Name";
            // 
            // t_Descr
            // 
            resources.ApplyResources(this.t_Descr, "t_Descr");
            this.t_Descr.Name = "t_Descr";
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
            // b_ViewContacts
            // 
            resources.ApplyResources(this.b_ViewContacts, "b_ViewContacts");
            this.b_ViewContacts.Name = "b_ViewContacts";
            this.b_ViewContacts.UseVisualStyleBackColor = true;
            this.b_ViewContacts.Click += new System.EventHandler(this.b_ViewContacts_Click);
            // 
            // EditMailingListSource
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_ViewContacts);
            this.Controls.Add(this.t_Name);
            this.Controls.Add(this.t_Descr);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.b_EditAll);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.rb_Ending);
            this.Controls.Add(this.rb_Starting);
            this.Controls.Add(this.t_Search);
            this.Controls.Add(this.b_SelTests);
            this.Controls.Add(this.rb_Search);
            this.Controls.Add(this.b_Specify);
            this.Controls.Add(this.rb_TestTypes);
            this.Controls.Add(this.rb_Inactive);
            this.Controls.Add(this.rb_Pending);
            this.Controls.Add(this.rb_Specific);
            this.Controls.Add(this.rb_Active);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.rb_All);
            this.Controls.Add(this.b_Divisions);
            this.Controls.Add(this.cb_Source);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditMailingListSource";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton rb_Ending;
        private System.Windows.Forms.RadioButton rb_Starting;
        private System.Windows.Forms.TextBox t_Search;
        private System.Windows.Forms.Button b_SelTests;
        private System.Windows.Forms.RadioButton rb_Search;
        private System.Windows.Forms.Button b_Specify;
        private System.Windows.Forms.RadioButton rb_TestTypes;
        private System.Windows.Forms.RadioButton rb_Inactive;
        private System.Windows.Forms.RadioButton rb_Pending;
        private System.Windows.Forms.RadioButton rb_Specific;
        private System.Windows.Forms.RadioButton rb_Active;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.RadioButton rb_All;
        private System.Windows.Forms.Button b_Divisions;
        private System.Windows.Forms.ComboBox cb_Source;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_EditAll;
        private System.Windows.Forms.TextBox t_Name;
        private System.Windows.Forms.TextBox t_Descr;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button b_ViewContacts;
    }
}
