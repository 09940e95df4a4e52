namespace HQ.BackgroundChecks {
    partial class BCViewer {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BCViewer));
            this.wb_Viewer = new System.Windows.Forms.WebBrowser();
            this.label1 = new System.Windows.Forms.Label();
            this.cb_Result = new System.Windows.Forms.ComboBox();
            this.b_Clear = new System.Windows.Forms.Button();
            this.t_Comments = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // wb_Viewer
            // 
            resources.ApplyResources(this.wb_Viewer, "wb_Viewer");
            this.wb_Viewer.Name = "wb_Viewer";
            this.wb_Viewer.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.wb_Viewer_DocumentCompleted);
            this.wb_Viewer.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.wb_Viewer_Navigated);
            this.wb_Viewer.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.wb_Viewer_Navigating);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cb_Result
            // 
            resources.ApplyResources(this.cb_Result, "cb_Result");
            this.cb_Result.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Result.FormattingEnabled = true;
            this.cb_Result.Name = "cb_Result";
            this.cb_Result.SelectedIndexChanged += new System.EventHandler(this.cb_Result_SelectedIndexChanged);
            // 
            // b_Clear
            // 
            resources.ApplyResources(this.b_Clear, "b_Clear");
            this.b_Clear.Name = "b_Clear";
            this.b_Clear.UseVisualStyleBackColor = true;
            this.b_Clear.Click += new System.EventHandler(this.b_Clear_Click);
            // 
            // t_Comments
            // 
            resources.ApplyResources(this.t_Comments, "t_Comments");
            this.t_Comments.Name = "t_Comments";
            // 
            // BCViewer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.t_Comments);
            this.Controls.Add(this.b_Clear);
            this.Controls.Add(this.cb_Result);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.wb_Viewer);
            this.Name = "BCViewer";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.WebBrowser wb_Viewer;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cb_Result;
        private System.Windows.Forms.Button b_Clear;
        private System.Windows.Forms.TextBox t_Comments;
    }
}
