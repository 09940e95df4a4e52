namespace HQ
{
    partial class CheckInOptions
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckInOptions));
            this.fb_IDPath = new System.Windows.Forms.FolderBrowserDialog();
            this.label1 = new System.Windows.Forms.Label();
            this.t_IDPath = new System.Windows.Forms.TextBox();
            this.b_Browse = new System.Windows.Forms.Button();
            this.l_Category = new System.Windows.Forms.Label();
            this.cb_Category = new System.Windows.Forms.ComboBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // fb_IDPath
            // 
            resources.ApplyResources(this.fb_IDPath, "fb_IDPath");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_IDPath
            // 
            resources.ApplyResources(this.t_IDPath, "t_IDPath");
            this.t_IDPath.Name = "t_IDPath";
            // 
            // b_Browse
            // 
            resources.ApplyResources(this.b_Browse, "b_Browse");
            this.b_Browse.Name = "b_Browse";
            this.b_Browse.UseVisualStyleBackColor = true;
            this.b_Browse.Click += new System.EventHandler(this.b_Browse_Click);
            // 
            // l_Category
            // 
            resources.ApplyResources(this.l_Category, "l_Category");
            this.l_Category.Name = "l_Category";
            // 
            // cb_Category
            // 
            resources.ApplyResources(this.cb_Category, "cb_Category");
            this.cb_Category.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Category.FormattingEnabled = true;
            this.cb_Category.Name = "cb_Category";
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
            // CheckInOptions
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.cb_Category);
            this.Controls.Add(this.l_Category);
            this.Controls.Add(this.b_Browse);
            this.Controls.Add(this.t_IDPath);
            this.Controls.Add(this.label1);
            this.Name = "CheckInOptions";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.FolderBrowserDialog fb_IDPath;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_IDPath;
        private System.Windows.Forms.Button b_Browse;
        private System.Windows.Forms.Label l_Category;
        private System.Windows.Forms.ComboBox cb_Category;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
    }
}
