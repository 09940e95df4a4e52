namespace HQ.Sales
{
    partial class AppHistoryAnal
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppHistoryAnal));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.l_Clearance = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.l_Duties = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.l_BizAddr = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.l_WorkAddr = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.l_BizType = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.l_JobType = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.l_ReasonLeaving = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.l_Title = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.l_EndDate = new System.Windows.Forms.Label();
            this.l_StartDate = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.l_Employer = new System.Windows.Forms.Label();
            this.lv_Companies = new System.Windows.Forms.ListView();
            this.ch_Company = new System.Windows.Forms.ColumnHeader();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_LastDate = new System.Windows.Forms.ToolStripButton();
            this.l_Date = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.c_SecurityOnly = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.cb_Divisions = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.b_Application = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // toolStripContainer1
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            // toolStripContainer1.BottomToolStripPanel
            resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            // toolStripContainer1.ContentPanel
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add(this.panel1);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Companies);
            // toolStripContainer1.LeftToolStripPanel
            resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // toolStripContainer1.RightToolStripPanel
            resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            // toolStripContainer1.TopToolStripPanel
            resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // panel1
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.l_Clearance);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.l_Duties);
            this.panel1.Controls.Add(this.label10);
            this.panel1.Controls.Add(this.l_BizAddr);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.l_WorkAddr);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.l_BizType);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.l_JobType);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.l_ReasonLeaving);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.l_Title);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.l_EndDate);
            this.panel1.Controls.Add(this.l_StartDate);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.l_Employer);
            this.panel1.Name = "panel1";
            // l_Clearance
            resources.ApplyResources(this.l_Clearance, "l_Clearance");
            this.l_Clearance.Name = "l_Clearance";
            // label8
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // l_Duties
            resources.ApplyResources(this.l_Duties, "l_Duties");
            this.l_Duties.Name = "l_Duties";
            // label10
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // l_BizAddr
            resources.ApplyResources(this.l_BizAddr, "l_BizAddr");
            this.l_BizAddr.Name = "l_BizAddr";
            // label9
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // l_WorkAddr
            resources.ApplyResources(this.l_WorkAddr, "l_WorkAddr");
            this.l_WorkAddr.Name = "l_WorkAddr";
            // label3
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // l_BizType
            resources.ApplyResources(this.l_BizType, "l_BizType");
            this.l_BizType.Name = "l_BizType";
            // label7
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // l_JobType
            resources.ApplyResources(this.l_JobType, "l_JobType");
            this.l_JobType.Name = "l_JobType";
            // label6
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // l_ReasonLeaving
            resources.ApplyResources(this.l_ReasonLeaving, "l_ReasonLeaving");
            this.l_ReasonLeaving.Name = "l_ReasonLeaving";
            // label5
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // l_Title
            resources.ApplyResources(this.l_Title, "l_Title");
            this.l_Title.Name = "l_Title";
            // label4
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // l_EndDate
            resources.ApplyResources(this.l_EndDate, "l_EndDate");
            this.l_EndDate.Name = "l_EndDate";
            // l_StartDate
            resources.ApplyResources(this.l_StartDate, "l_StartDate");
            this.l_StartDate.Name = "l_StartDate";
            // label2
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // l_Employer
            resources.ApplyResources(this.l_Employer, "l_Employer");
            this.l_Employer.Name = "l_Employer";
            // lv_Companies
            resources.ApplyResources(this.lv_Companies, "lv_Companies");
            this.lv_Companies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Company});
            this.lv_Companies.FullRowSelect = true;
            this.lv_Companies.Name = "lv_Companies";
            this.lv_Companies.UseCompatibleStateImageBehavior = false;
            this.lv_Companies.View = System.Windows.Forms.View.Details;
            this.lv_Companies.SelectedIndexChanged += new System.EventHandler(this.lv_Companies_SelectedIndexChanged);
            // ch_Company
            resources.ApplyResources(this.ch_Company, "ch_Company");
            // toolStrip1
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_LastDate,
            this.l_Date,
            this.toolStripSeparator1,
            this.c_SecurityOnly,
            this.toolStripSeparator2,
            this.cb_Divisions,
            this.toolStripSeparator3,
            this.b_Application});
            this.toolStrip1.Name = "toolStrip1";
            // b_LastDate
            resources.ApplyResources(this.b_LastDate, "b_LastDate");
            this.b_LastDate.Name = "b_LastDate";
            this.b_LastDate.Click += new System.EventHandler(this.b_LastDate_Click);
            // l_Date
            resources.ApplyResources(this.l_Date, "l_Date");
            this.l_Date.Name = "l_Date";
            // toolStripSeparator1
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // c_SecurityOnly
            resources.ApplyResources(this.c_SecurityOnly, "c_SecurityOnly");
            this.c_SecurityOnly.Checked = true;
            this.c_SecurityOnly.CheckOnClick = true;
            this.c_SecurityOnly.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_SecurityOnly.Name = "c_SecurityOnly";
            this.c_SecurityOnly.Click += new System.EventHandler(this.c_SecurityOnly_Click);
            // toolStripSeparator2
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // cb_Divisions
            resources.ApplyResources(this.cb_Divisions, "cb_Divisions");
            this.cb_Divisions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Divisions.Name = "cb_Divisions";
            this.cb_Divisions.SelectedIndexChanged += new System.EventHandler(this.cb_Divisions_SelectedIndexChanged);
            // toolStripSeparator3
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // b_Application
            resources.ApplyResources(this.b_Application, "b_Application");
            this.b_Application.Name = "b_Application";
            this.b_Application.Click += new System.EventHandler(this.b_Application_Click);
            // AppHistoryAnal
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "AppHistoryAnal";
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ListView lv_Companies;
        private System.Windows.Forms.ColumnHeader ch_Company;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton b_LastDate;
        private System.Windows.Forms.ToolStripLabel l_Date;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton c_SecurityOnly;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripComboBox cb_Divisions;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton b_Application;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label l_ReasonLeaving;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label l_Title;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label l_EndDate;
        private System.Windows.Forms.Label l_StartDate;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label l_Employer;
        private System.Windows.Forms.Label l_BizType;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label l_JobType;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label l_BizAddr;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label l_WorkAddr;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label l_Duties;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label l_Clearance;
        private System.Windows.Forms.Label label8;
    }
}
