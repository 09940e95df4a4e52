namespace HQ.App
{
    partial class ViewLogs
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewLogs));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.lv_Log = new System.Windows.Forms.ListView();
            this.cd_Date = new System.Windows.Forms.ColumnHeader();
            this.ch_User = new System.Windows.Forms.ColumnHeader();
            this.ch_Reason = new System.Windows.Forms.ColumnHeader();
            this.ch_Detail = new System.Windows.Forms.ColumnHeader();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.cb_LogType = new System.Windows.Forms.ToolStripComboBox();
            this.cb_UsageLogOptions = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cb_User = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.b_SetDate = new System.Windows.Forms.ToolStripButton();
            this.l_DateRange = new System.Windows.Forms.ToolStripLabel();
            this.b_Logger = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            // 
            // toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Log);
            // 
            // toolStripContainer1.LeftToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.RightToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // lv_Log
            // 
            resources.ApplyResources(this.lv_Log, "lv_Log");
            this.lv_Log.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.cd_Date,
            this.ch_User,
            this.ch_Reason,
            this.ch_Detail});
            this.lv_Log.FullRowSelect = true;
            this.lv_Log.GridLines = true;
            this.lv_Log.Name = "lv_Log";
            this.lv_Log.UseCompatibleStateImageBehavior = false;
            this.lv_Log.View = System.Windows.Forms.View.Details;
            // 
            // cd_Date
            // 
            resources.ApplyResources(this.cd_Date, "cd_Date");
            // 
            // ch_User
            // 
            resources.ApplyResources(this.ch_User, "ch_User");
            // 
            // ch_Reason
            // 
            resources.ApplyResources(this.ch_Reason, "ch_Reason");
            // 
            // ch_Detail
            // 
            resources.ApplyResources(this.ch_Detail, "ch_Detail");
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cb_LogType,
            this.cb_UsageLogOptions,
            this.toolStripSeparator1,
            this.cb_User,
            this.toolStripSeparator2,
            this.b_SetDate,
            this.l_DateRange,
            this.b_Logger});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // cb_LogType
            // 
            resources.ApplyResources(this.cb_LogType, "cb_LogType");
            this.cb_LogType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_LogType.Items.AddRange(new object[] {
            resources.GetString("cb_LogType.Items"),
            resources.GetString("cb_LogType.Items1"),
            resources.GetString("cb_LogType.Items2"),
            resources.GetString("cb_LogType.Items3"),
            resources.GetString("cb_LogType.Items4")});
            this.cb_LogType.Name = "cb_LogType";
            this.cb_LogType.SelectedIndexChanged += new System.EventHandler(this.cb_LogType_Click);
            // 
            // cb_UsageLogOptions
            // 
            resources.ApplyResources(this.cb_UsageLogOptions, "cb_UsageLogOptions");
            this.cb_UsageLogOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_UsageLogOptions.Items.AddRange(new object[] {
            resources.GetString("cb_UsageLogOptions.Items"),
            resources.GetString("cb_UsageLogOptions.Items1"),
            resources.GetString("cb_UsageLogOptions.Items2"),
            resources.GetString("cb_UsageLogOptions.Items3"),
            resources.GetString("cb_UsageLogOptions.Items4"),
            resources.GetString("cb_UsageLogOptions.Items5")});
            this.cb_UsageLogOptions.Name = "cb_UsageLogOptions";
            this.cb_UsageLogOptions.SelectedIndexChanged += new System.EventHandler(this.cb_UsageLogOptions_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // cb_User
            // 
            resources.ApplyResources(this.cb_User, "cb_User");
            this.cb_User.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_User.Name = "cb_User";
            this.cb_User.SelectedIndexChanged += new System.EventHandler(this.cb_User_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // b_SetDate
            // 
            resources.ApplyResources(this.b_SetDate, "b_SetDate");
            this.b_SetDate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_SetDate.Name = "b_SetDate";
            this.b_SetDate.Click += new System.EventHandler(this.b_SetDate_Click);
            // 
            // l_DateRange
            // 
            resources.ApplyResources(this.l_DateRange, "l_DateRange");
            this.l_DateRange.Name = "l_DateRange";
            // 
            // b_Logger
            // 
            resources.ApplyResources(this.b_Logger, "b_Logger");
            this.b_Logger.CheckOnClick = true;
            this.b_Logger.Name = "b_Logger";
            this.b_Logger.Click += new System.EventHandler(this.b_Logger_Click);
            // 
            // ViewLogs
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ViewLogs";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ListView lv_Log;
        private System.Windows.Forms.ColumnHeader cd_Date;
        private System.Windows.Forms.ColumnHeader ch_User;
        private System.Windows.Forms.ColumnHeader ch_Reason;
        private System.Windows.Forms.ColumnHeader ch_Detail;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripComboBox cb_LogType;
        private System.Windows.Forms.ToolStripComboBox cb_UsageLogOptions;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripComboBox cb_User;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton b_SetDate;
        private System.Windows.Forms.ToolStripLabel l_DateRange;
        private System.Windows.Forms.ToolStripButton b_Logger;
    }
}
