namespace HQ.HR {
partial class InsuranceMgr {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    private void InitializeComponent() {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsuranceMgr));
        this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
        this.lv_Enrollments = new System.Windows.Forms.ListView();
        this.ch_Icon = new System.Windows.Forms.ColumnHeader();
        this.ch_Employee = new System.Windows.Forms.ColumnHeader();
        this.ch_Div = new System.Windows.Forms.ColumnHeader();
        this.ch_Plan = new System.Windows.Forms.ColumnHeader();
        this.ch_StartDate = new System.Windows.Forms.ColumnHeader();
        this.ch_Status = new System.Windows.Forms.ColumnHeader();
        this.ch_StatusEnd = new System.Windows.Forms.ColumnHeader();
        this.ch_Comments = new System.Windows.Forms.ColumnHeader();
        this.cm_Enrollments = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.mi_Enroll = new System.Windows.Forms.ToolStripMenuItem();
        this.mi_Waive = new System.Windows.Forms.ToolStripMenuItem();
        this.mi_Drop = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
        this.mi_EditPerson = new System.Windows.Forms.ToolStripMenuItem();
        this.il_Enrollments = new System.Windows.Forms.ImageList(this.components);
        this.toolStrip1 = new System.Windows.Forms.ToolStrip();
        this.b_Enroll = new System.Windows.Forms.ToolStripButton();
        this.b_Waive = new System.Windows.Forms.ToolStripButton();
        this.b_Drop = new System.Windows.Forms.ToolStripButton();
        this.b_EditPerson = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
        this.cb_Plan = new System.Windows.Forms.ToolStripComboBox();
        this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
        this.tb_Search = new System.Windows.Forms.ToolStripTextBox();
        this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
        this.cb_Division = new System.Windows.Forms.ToolStripDropDownButton();
        this.toolStripContainer1.ContentPanel.SuspendLayout();
        this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
        this.toolStripContainer1.SuspendLayout();
        this.cm_Enrollments.SuspendLayout();
        this.toolStrip1.SuspendLayout();
        this.SuspendLayout();
        // 
        // toolStripContainer1
        // 
        resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
        resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
        resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
        this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Enrollments);
        resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
        this.toolStripContainer1.Name = "toolStripContainer1";
        resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
        resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
        this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
        // 
        // lv_Enrollments
        // 
        resources.ApplyResources(this.lv_Enrollments, "lv_Enrollments");
        this.lv_Enrollments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Icon,
            this.ch_Employee,
            this.ch_Div,
            this.ch_Plan,
            this.ch_StartDate,
            this.ch_Status,
            this.ch_StatusEnd,
            this.ch_Comments});
        this.lv_Enrollments.ContextMenuStrip = this.cm_Enrollments;
        this.lv_Enrollments.FullRowSelect = true;
        this.lv_Enrollments.GridLines = true;
        this.lv_Enrollments.Name = "lv_Enrollments";
        this.lv_Enrollments.SmallImageList = this.il_Enrollments;
        this.lv_Enrollments.UseCompatibleStateImageBehavior = false;
        this.lv_Enrollments.View = System.Windows.Forms.View.Details;
        // 
        // column headers
        // 
        resources.ApplyResources(this.ch_Icon, "ch_Icon");
        resources.ApplyResources(this.ch_Employee, "ch_Employee");
        resources.ApplyResources(this.ch_Div, "ch_Div");
        resources.ApplyResources(this.ch_Plan, "ch_Plan");
        resources.ApplyResources(this.ch_StartDate, "ch_StartDate");
        resources.ApplyResources(this.ch_Status, "ch_Status");
        resources.ApplyResources(this.ch_StatusEnd, "ch_StatusEnd");
        resources.ApplyResources(this.ch_Comments, "ch_Comments");
        // 
        // cm_Enrollments
        // 
        resources.ApplyResources(this.cm_Enrollments, "cm_Enrollments");
        this.cm_Enrollments.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_Enroll,
            this.mi_Waive,
            this.mi_Drop,
            this.toolStripSeparator3,
            this.mi_EditPerson});
        this.cm_Enrollments.Name = "cm_Enrollments";
        // 
        // mi_Enroll
        // 
        resources.ApplyResources(this.mi_Enroll, "mi_Enroll");
        this.mi_Enroll.Name = "mi_Enroll";
        this.mi_Enroll.Click += new System.EventHandler(this.b_Enroll_Click);
        // 
        // mi_Waive
        // 
        resources.ApplyResources(this.mi_Waive, "mi_Waive");
        this.mi_Waive.Name = "mi_Waive";
        this.mi_Waive.Click += new System.EventHandler(this.b_Waive_Click);
        // 
        // mi_Drop
        // 
        resources.ApplyResources(this.mi_Drop, "mi_Drop");
        this.mi_Drop.Name = "mi_Drop";
        this.mi_Drop.Click += new System.EventHandler(this.b_Drop_Click);
        // 
        // toolStripSeparator3
        // 
        resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
        this.toolStripSeparator3.Name = "toolStripSeparator3";
        // 
        // mi_EditPerson
        // 
        resources.ApplyResources(this.mi_EditPerson, "mi_EditPerson");
        this.mi_EditPerson.Name = "mi_EditPerson";
        this.mi_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
        // 
        // il_Enrollments
        // 
        this.il_Enrollments.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
        this.il_Enrollments.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Enrollments.ImageStream")));
        this.il_Enrollments.TransparentColor = System.Drawing.Color.Transparent;
        this.il_Enrollments.Images.SetKeyName(0, "user.png");
        this.il_Enrollments.Images.SetKeyName(1, "client.png");
        this.il_Enrollments.Images.SetKeyName(2, "alert.png");
        this.il_Enrollments.Images.SetKeyName(3, "hotlist.png");
        // 
        // toolStrip1
        // 
        resources.ApplyResources(this.toolStrip1, "toolStrip1");
        this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_Enroll,
            this.b_Waive,
            this.b_Drop,
            this.b_EditPerson,
            this.toolStripSeparator1,
            this.toolStripLabel1,
            this.cb_Plan,
            this.toolStripSeparator2,
            this.toolStripLabel2,
            this.tb_Search,
            this.toolStripSeparator4,
            this.cb_Division});
        this.toolStrip1.Name = "toolStrip1";
        // 
        // b_Enroll
        // 
        resources.ApplyResources(this.b_Enroll, "b_Enroll");
        this.b_Enroll.Name = "b_Enroll";
        this.b_Enroll.Click += new System.EventHandler(this.b_Enroll_Click);
        // 
        // b_Waive
        // 
        resources.ApplyResources(this.b_Waive, "b_Waive");
        this.b_Waive.Name = "b_Waive";
        this.b_Waive.Click += new System.EventHandler(this.b_Waive_Click);
        // 
        // b_Drop
        // 
        resources.ApplyResources(this.b_Drop, "b_Drop");
        this.b_Drop.Name = "b_Drop";
        this.b_Drop.Click += new System.EventHandler(this.b_Drop_Click);
        // 
        // b_EditPerson
        // 
        resources.ApplyResources(this.b_EditPerson, "b_EditPerson");
        this.b_EditPerson.Name = "b_EditPerson";
        this.b_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
        // 
        // toolStripSeparator1
        // 
        resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        // 
        // toolStripLabel1
        // 
        resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
        this.toolStripLabel1.Name = "toolStripLabel1";
        // 
        // cb_Plan
        // 
        resources.ApplyResources(this.cb_Plan, "cb_Plan");
        this.cb_Plan.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cb_Plan.Name = "cb_Plan";
        this.cb_Plan.SelectedIndexChanged += new System.EventHandler(this.cb_Plan_SelectedIndexChanged);
        // 
        // toolStripSeparator2
        // 
        resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        // 
        // toolStripLabel2
        // 
        resources.ApplyResources(this.toolStripLabel2, "toolStripLabel2");
        this.toolStripLabel2.Name = "toolStripLabel2";
        // 
        // tb_Search
        // 
        resources.ApplyResources(this.tb_Search, "tb_Search");
        this.tb_Search.Name = "tb_Search";
        // 
        // toolStripSeparator4
        // 
        resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
        this.toolStripSeparator4.Name = "toolStripSeparator4";
        // 
        // cb_Division
        // 
        resources.ApplyResources(this.cb_Division, "cb_Division");
        this.cb_Division.Name = "cb_Division";
        // 
        // InsuranceMgr
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        this.Controls.Add(this.toolStripContainer1);
        this.Name = "InsuranceMgr";
        this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
        this.toolStripContainer1.ContentPanel.ResumeLayout(false);
        this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
        this.toolStripContainer1.TopToolStripPanel.PerformLayout();
        this.toolStripContainer1.ResumeLayout(false);
        this.toolStripContainer1.PerformLayout();
        this.cm_Enrollments.ResumeLayout(false);
        this.toolStrip1.ResumeLayout(false);
        this.toolStrip1.PerformLayout();
        this.ResumeLayout(false);
    }
    #endregion

    private System.Windows.Forms.ToolStripContainer toolStripContainer1;
    private System.Windows.Forms.ListView lv_Enrollments;
    private System.Windows.Forms.ColumnHeader ch_Icon;
    private System.Windows.Forms.ColumnHeader ch_Employee;
    private System.Windows.Forms.ColumnHeader ch_Plan;
    private System.Windows.Forms.ColumnHeader ch_StartDate;
    private System.Windows.Forms.ColumnHeader ch_Status;
    private System.Windows.Forms.ColumnHeader ch_StatusEnd;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton b_Enroll;
    private System.Windows.Forms.ToolStripButton b_Drop;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripLabel toolStripLabel1;
    private System.Windows.Forms.ToolStripComboBox cb_Plan;
    private System.Windows.Forms.ImageList il_Enrollments;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripLabel toolStripLabel2;
    private System.Windows.Forms.ToolStripTextBox tb_Search;
    private System.Windows.Forms.ToolStripButton b_Waive;
    private System.Windows.Forms.ToolStripButton b_EditPerson;
    private System.Windows.Forms.ContextMenuStrip cm_Enrollments;
    private System.Windows.Forms.ToolStripMenuItem mi_Enroll;
    private System.Windows.Forms.ToolStripMenuItem mi_Waive;
    private System.Windows.Forms.ToolStripMenuItem mi_Drop;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripMenuItem mi_EditPerson;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ToolStripDropDownButton cb_Division;
    private System.Windows.Forms.ColumnHeader ch_Div;
    private System.Windows.Forms.ColumnHeader ch_Comments;
}
}
