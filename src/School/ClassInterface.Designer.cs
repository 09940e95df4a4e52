namespace HQ.School {
    /// <summary>
    /// Control for one class shown in the Class Runner.
    /// </summary>
    public class ClassInterface: System.Windows.Forms.UserControl {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes instance.
        /// </summary>
        public ClassInterface() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Cleans up resources used.
        /// </summary>
        /// <param name="disposing">whether to clean up managed resources</param>
        protected override void Dispose( bool disposing) {
            if( disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose( disposing);
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.Label l_Notes;
        private System.Windows.Forms.ListView lv_Students;
        private System.Windows.Forms.ColumnHeader ch_Name;
        private System.Windows.Forms.ColumnHeader ch_Comments;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label l_ClassName;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton b_Connect;
        private System.Windows.Forms.ToolStripButton b_Mute;
        private System.Windows.Forms.ToolStripButton b_HideVideo;
        private System.Windows.Forms.ToolStripButton b_SendMsg;
        private System.Windows.Forms.ToolStripLabel l_Warning;
        
        /// <summary>
        /// Sets up the UI widgets.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( HQ.School.ClassInterface));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.l_Notes = new System.Windows.Forms.Label();
            this.lv_Students = new System.Windows.Forms.ListView();
            this.ch_Name = new System.Windows.Forms.ColumnHeader();
            this.ch_Comments = new System.Windows.Forms.ColumnHeader();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.l_ClassName = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_Connect = new System.Windows.Forms.ToolStripButton();
            this.b_Mute = new System.Windows.Forms.ToolStripButton();
            this.b_HideVideo = new System.Windows.Forms.ToolStripButton();
            this.b_SendMsg = new System.Windows.Forms.ToolStripButton();
            this.l_Warning = new System.Windows.Forms.ToolStripLabel();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // toolStripContainer1
            // 
            resources.ApplyResources( this.toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            resources.ApplyResources( this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            // 
            // toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources( this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add( this.l_Notes);
            this.toolStripContainer1.ContentPanel.Controls.Add( this.lv_Students);
            this.toolStripContainer1.ContentPanel.Controls.Add( this.pictureBox1);
            this.toolStripContainer1.ContentPanel.Controls.Add( this.l_ClassName);
            // 
            // toolStripContainer1.LeftToolStripPanel
            // 
            resources.ApplyResources( this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.RightToolStripPanel
            // 
            resources.ApplyResources( this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            resources.ApplyResources( this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            this.toolStripContainer1.TopToolStripPanel.Controls.Add( this.toolStrip1);
            // 
            // l_Notes
            // 
            resources.ApplyResources( this.l_Notes, "l_Notes");
            this.l_Notes.Name = "l_Notes";
            // 
            // lv_Students
            // 
            resources.ApplyResources( this.lv_Students, "lv_Students");
            this.lv_Students.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_Comments});
            this.lv_Students.Name = "lv_Students";
            this.lv_Students.UseCompatibleStateImageBehavior = false;
            this.lv_Students.View = System.Windows.Forms.View.Details;
            // 
            // ch_Name
            // 
            resources.ApplyResources( this.ch_Name, "ch_Name");
            // 
            // ch_Comments
            // 
            resources.ApplyResources( this.ch_Comments, "ch_Comments");
            // 
            // pictureBox1
            // 
            resources.ApplyResources( this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // l_ClassName
            // 
            resources.ApplyResources( this.l_ClassName, "l_ClassName");
            this.l_ClassName.BackColor = System.Drawing.Color.FromArgb( ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.l_ClassName.Name = "l_ClassName";
            // 
            // toolStrip1
            // 
            resources.ApplyResources( this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.b_Connect,
            this.b_Mute,
            this.b_HideVideo,
            this.b_SendMsg,
            this.l_Warning});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // b_Connect
            // 
            resources.ApplyResources( this.b_Connect, "b_Connect");
            this.b_Connect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_Connect.Name = "b_Connect";
            // 
            // b_Mute
            // 
            resources.ApplyResources( this.b_Mute, "b_Mute");
            this.b_Mute.CheckOnClick = true;
            this.b_Mute.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_Mute.Name = "b_Mute";
            // 
            // b_HideVideo
            // 
            resources.ApplyResources( this.b_HideVideo, "b_HideVideo");
            this.b_HideVideo.CheckOnClick = true;
            this.b_HideVideo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_HideVideo.Name = "b_HideVideo";
            // 
            // b_SendMsg
            // 
            resources.ApplyResources( this.b_SendMsg, "b_SendMsg");
            this.b_SendMsg.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_SendMsg.Name = "b_SendMsg";
            // 
            // l_Warning
            // 
            resources.ApplyResources( this.l_Warning, "l_Warning");
            this.l_Warning.BackColor = System.Drawing.Color.FromArgb( ((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.l_Warning.ForeColor = System.Drawing.Color.Red;
            this.l_Warning.Name = "l_Warning";
            // 
            // ClassInterface
            // 
            resources.ApplyResources( this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add( this.toolStripContainer1);
            this.Name = "ClassInterface";
            this.toolStripContainer1.ContentPanel.ResumeLayout( false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout( false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout( false);
            this.toolStripContainer1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.toolStrip1.ResumeLayout( false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout( false);
        }

        #endregion
    }
}
