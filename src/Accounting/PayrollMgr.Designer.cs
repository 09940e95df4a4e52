namespace HQ.Accounting {
  partial class PayrollMgr {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PayrollMgr));
      this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.lv_Employees = new System.Windows.Forms.ListView();
      this.ch_Status = new System.Windows.Forms.ColumnHeader();
      this.ch_Name = new System.Windows.Forms.ColumnHeader();
      this.ch_Pay = new System.Windows.Forms.ColumnHeader();
      this.cm_Employee = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.mi_EditEmployee = new System.Windows.Forms.ToolStripMenuItem();
      this.mi_PayrollSettings = new System.Windows.Forms.ToolStripMenuItem();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.p_LIDetail = new System.Windows.Forms.Panel();
      this.l_LIDetail = new System.Windows.Forms.Label();
      this.p_LICorrections = new System.Windows.Forms.Panel();
      this.lv_Corrections = new System.Windows.Forms.ListView();
      this.ch_CorDate = new System.Windows.Forms.ColumnHeader();
      this.ch_CorPay = new System.Windows.Forms.ColumnHeader();
      this.ch_CorNotes = new System.Windows.Forms.ColumnHeader();
      this.label3 = new System.Windows.Forms.Label();
      this.t_LINotes = new System.Windows.Forms.TextBox();
      this.b_LISave = new System.Windows.Forms.Button();
      this.b_AddLineItem = new System.Windows.Forms.Button();
      this.b_Dispute = new System.Windows.Forms.Button();
      this.b_EditLineItem = new System.Windows.Forms.Button();
      this.lv_LineItems = new System.Windows.Forms.ListView();
      this.ch_LIIcon = new System.Windows.Forms.ColumnHeader();
      this.ch_LIDate = new System.Windows.Forms.ColumnHeader();
      this.ch_LIType = new System.Windows.Forms.ColumnHeader();
      this.ch_LIDetail = new System.Windows.Forms.ColumnHeader();
      this.ch_LIValue = new System.Windows.Forms.ColumnHeader();
      this.ch_LIPay = new System.Windows.Forms.ColumnHeader();
      this.ch_LIStatus = new System.Windows.Forms.ColumnHeader();
      this.ch_LINotes = new System.Windows.Forms.ColumnHeader();
      this.p_Detail = new System.Windows.Forms.Panel();
      this.label8 = new System.Windows.Forms.Label();
      this.l_ExamGross = new System.Windows.Forms.Label();
      this.b_ExportOne = new System.Windows.Forms.Button();
      this.l_TotalPay = new System.Windows.Forms.Label();
      this.l_ExamHold = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.l_ExamReserve = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.l_ExamRate = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.l_HourlyRate = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.b_OpenOnePayroll = new System.Windows.Forms.Button();
      this.b_AcceptOnePayroll = new System.Windows.Forms.Button();
      this.l_ExamPay = new System.Windows.Forms.Label();
      this.l_HourPay = new System.Windows.Forms.Label();
      this.l_Exams = new System.Windows.Forms.Label();
      this.l_Hours = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.l_Name = new System.Windows.Forms.Label();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.cb_Payrolls = new System.Windows.Forms.ToolStripComboBox();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.b_CreateDeposit = new System.Windows.Forms.ToolStripButton();
      this.b_Reconcile = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.b_AcceptAllPayrolls = new System.Windows.Forms.ToolStripButton();
      this.b_CreatePayroll = new System.Windows.Forms.ToolStripButton();
      this.cm_LineItems = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.mi_MoveTo = new System.Windows.Forms.ToolStripMenuItem();
      this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
      this.ch_Week1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.ch_Week2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
      this.toolStripContainer1.ContentPanel.SuspendLayout();
      this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
      this.toolStripContainer1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.cm_Employee.SuspendLayout();
      this.p_LIDetail.SuspendLayout();
      this.p_LICorrections.SuspendLayout();
      this.p_Detail.SuspendLayout();
      this.toolStrip1.SuspendLayout();
      this.cm_LineItems.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStripContainer1
      // 
      resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
      // 
      // toolStripContainer1.ContentPanel
      // 
      this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainer1);
      resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
      this.toolStripContainer1.Name = "toolStripContainer1";
      // 
      // toolStripContainer1.TopToolStripPanel
      // 
      this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
      // 
      // splitContainer1
      // 
      resources.ApplyResources(this.splitContainer1, "splitContainer1");
      this.splitContainer1.Cursor = System.Windows.Forms.Cursors.VSplit;
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.lv_Employees);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.p_LIDetail);
      this.splitContainer1.Panel2.Controls.Add(this.lv_LineItems);
      this.splitContainer1.Panel2.Controls.Add(this.p_Detail);
      // 
      // lv_Employees
      // 
      resources.ApplyResources(this.lv_Employees, "lv_Employees");
      this.lv_Employees.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Status,
            this.ch_Name,
            this.ch_Pay,
            this.ch_Week1,
            this.ch_Week2});
      this.lv_Employees.ContextMenuStrip = this.cm_Employee;
      this.lv_Employees.FullRowSelect = true;
      this.lv_Employees.MultiSelect = false;
      this.lv_Employees.Name = "lv_Employees";
      this.lv_Employees.SmallImageList = this.imageList1;
      this.lv_Employees.UseCompatibleStateImageBehavior = false;
      this.lv_Employees.View = System.Windows.Forms.View.Details;
      this.lv_Employees.SelectedIndexChanged += new System.EventHandler(this.lv_Employees_SelectedIndexChanged);
      // 
      // ch_Status
      // 
      resources.ApplyResources(this.ch_Status, "ch_Status");
      // 
      // ch_Name
      // 
      resources.ApplyResources(this.ch_Name, "ch_Name");
      // 
      // ch_Pay
      // 
      resources.ApplyResources(this.ch_Pay, "ch_Pay");
      // 
      // cm_Employee
      // 
      this.cm_Employee.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_EditEmployee,
            this.mi_PayrollSettings});
      this.cm_Employee.Name = "cm_Employee";
      resources.ApplyResources(this.cm_Employee, "cm_Employee");
      // 
      // mi_EditEmployee
      // 
      this.mi_EditEmployee.Name = "mi_EditEmployee";
      resources.ApplyResources(this.mi_EditEmployee, "mi_EditEmployee");
      this.mi_EditEmployee.Click += new System.EventHandler(this.mi_EditEmployee_Click);
      // 
      // mi_PayrollSettings
      // 
      this.mi_PayrollSettings.Name = "mi_PayrollSettings";
      resources.ApplyResources(this.mi_PayrollSettings, "mi_PayrollSettings");
      this.mi_PayrollSettings.Click += new System.EventHandler(this.mi_PayrollSettings_Click);
      // 
      // imageList1
      // 
      this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList1.Images.SetKeyName(0, "alert.png");
      this.imageList1.Images.SetKeyName(1, "confirm.png");
      this.imageList1.Images.SetKeyName(2, "Cash32.png");
      // 
      // p_LIDetail
      // 
      resources.ApplyResources(this.p_LIDetail, "p_LIDetail");
      this.p_LIDetail.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(251)))), ((int)(((byte)(253)))));
      this.p_LIDetail.Controls.Add(this.l_LIDetail);
      this.p_LIDetail.Controls.Add(this.p_LICorrections);
      this.p_LIDetail.Controls.Add(this.t_LINotes);
      this.p_LIDetail.Controls.Add(this.b_LISave);
      this.p_LIDetail.Controls.Add(this.b_AddLineItem);
      this.p_LIDetail.Controls.Add(this.b_Dispute);
      this.p_LIDetail.Controls.Add(this.b_EditLineItem);
      this.p_LIDetail.Name = "p_LIDetail";
      // 
      // l_LIDetail
      // 
      resources.ApplyResources(this.l_LIDetail, "l_LIDetail");
      this.l_LIDetail.Name = "l_LIDetail";
      // 
      // p_LICorrections
      // 
      resources.ApplyResources(this.p_LICorrections, "p_LICorrections");
      this.p_LICorrections.Controls.Add(this.lv_Corrections);
      this.p_LICorrections.Controls.Add(this.label3);
      this.p_LICorrections.Name = "p_LICorrections";
      // 
      // lv_Corrections
      // 
      resources.ApplyResources(this.lv_Corrections, "lv_Corrections");
      this.lv_Corrections.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_CorDate,
            this.ch_CorPay,
            this.ch_CorNotes});
      this.lv_Corrections.FullRowSelect = true;
      this.lv_Corrections.MultiSelect = false;
      this.lv_Corrections.Name = "lv_Corrections";
      this.lv_Corrections.UseCompatibleStateImageBehavior = false;
      this.lv_Corrections.View = System.Windows.Forms.View.Details;
      // 
      // ch_CorDate
      // 
      resources.ApplyResources(this.ch_CorDate, "ch_CorDate");
      // 
      // ch_CorPay
      // 
      resources.ApplyResources(this.ch_CorPay, "ch_CorPay");
      // 
      // ch_CorNotes
      // 
      resources.ApplyResources(this.ch_CorNotes, "ch_CorNotes");
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // t_LINotes
      // 
      resources.ApplyResources(this.t_LINotes, "t_LINotes");
      this.t_LINotes.Name = "t_LINotes";
      // 
      // b_LISave
      // 
      resources.ApplyResources(this.b_LISave, "b_LISave");
      this.b_LISave.Name = "b_LISave";
      this.b_LISave.UseVisualStyleBackColor = true;
      this.b_LISave.Click += new System.EventHandler(this.b_LISave_Click);
      // 
      // b_AddLineItem
      // 
      resources.ApplyResources(this.b_AddLineItem, "b_AddLineItem");
      this.b_AddLineItem.Name = "b_AddLineItem";
      this.b_AddLineItem.UseVisualStyleBackColor = true;
      this.b_AddLineItem.Click += new System.EventHandler(this.b_AddLineItem_Click);
      // 
      // b_Dispute
      // 
      resources.ApplyResources(this.b_Dispute, "b_Dispute");
      this.b_Dispute.Name = "b_Dispute";
      this.b_Dispute.UseVisualStyleBackColor = true;
      this.b_Dispute.Click += new System.EventHandler(this.b_Dispute_Click);
      // 
      // b_EditLineItem
      // 
      resources.ApplyResources(this.b_EditLineItem, "b_EditLineItem");
      this.b_EditLineItem.Name = "b_EditLineItem";
      this.b_EditLineItem.UseVisualStyleBackColor = true;
      this.b_EditLineItem.Click += new System.EventHandler(this.b_EditLineItem_Click);
      // 
      // lv_LineItems
      // 
      resources.ApplyResources(this.lv_LineItems, "lv_LineItems");
      this.lv_LineItems.CheckBoxes = true;
      this.lv_LineItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_LIIcon,
            this.ch_LIDate,
            this.ch_LIType,
            this.ch_LIDetail,
            this.ch_LIValue,
            this.ch_LIPay,
            this.ch_LIStatus,
            this.ch_LINotes});
      this.lv_LineItems.FullRowSelect = true;
      this.lv_LineItems.MultiSelect = false;
      this.lv_LineItems.Name = "lv_LineItems";
      this.lv_LineItems.SmallImageList = this.imageList1;
      this.lv_LineItems.UseCompatibleStateImageBehavior = false;
      this.lv_LineItems.View = System.Windows.Forms.View.Details;
      this.lv_LineItems.SelectedIndexChanged += new System.EventHandler(this.lv_LineItems_SelectedIndexChanged);
      // 
      // ch_LIIcon
      // 
      resources.ApplyResources(this.ch_LIIcon, "ch_LIIcon");
      // 
      // ch_LIDate
      // 
      resources.ApplyResources(this.ch_LIDate, "ch_LIDate");
      // 
      // ch_LIType
      // 
      resources.ApplyResources(this.ch_LIType, "ch_LIType");
      // 
      // ch_LIDetail
      // 
      resources.ApplyResources(this.ch_LIDetail, "ch_LIDetail");
      // 
      // ch_LIValue
      // 
      resources.ApplyResources(this.ch_LIValue, "ch_LIValue");
      // 
      // ch_LIPay
      // 
      resources.ApplyResources(this.ch_LIPay, "ch_LIPay");
      // 
      // ch_LIStatus
      // 
      resources.ApplyResources(this.ch_LIStatus, "ch_LIStatus");
      // 
      // ch_LINotes
      // 
      resources.ApplyResources(this.ch_LINotes, "ch_LINotes");
      // 
      // p_Detail
      // 
      resources.ApplyResources(this.p_Detail, "p_Detail");
      this.p_Detail.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(245)))), ((int)(((byte)(235)))));
      this.p_Detail.Controls.Add(this.label8);
      this.p_Detail.Controls.Add(this.l_ExamGross);
      this.p_Detail.Controls.Add(this.b_ExportOne);
      this.p_Detail.Controls.Add(this.l_TotalPay);
      this.p_Detail.Controls.Add(this.l_ExamHold);
      this.p_Detail.Controls.Add(this.label7);
      this.p_Detail.Controls.Add(this.l_ExamReserve);
      this.p_Detail.Controls.Add(this.label6);
      this.p_Detail.Controls.Add(this.l_ExamRate);
      this.p_Detail.Controls.Add(this.label5);
      this.p_Detail.Controls.Add(this.l_HourlyRate);
      this.p_Detail.Controls.Add(this.label4);
      this.p_Detail.Controls.Add(this.b_OpenOnePayroll);
      this.p_Detail.Controls.Add(this.b_AcceptOnePayroll);
      this.p_Detail.Controls.Add(this.l_ExamPay);
      this.p_Detail.Controls.Add(this.l_HourPay);
      this.p_Detail.Controls.Add(this.l_Exams);
      this.p_Detail.Controls.Add(this.l_Hours);
      this.p_Detail.Controls.Add(this.label2);
      this.p_Detail.Controls.Add(this.label1);
      this.p_Detail.Controls.Add(this.l_Name);
      this.p_Detail.Name = "p_Detail";
      // 
      // label8
      // 
      resources.ApplyResources(this.label8, "label8");
      this.label8.Name = "label8";
      // 
      // l_ExamGross
      // 
      resources.ApplyResources(this.l_ExamGross, "l_ExamGross");
      this.l_ExamGross.Name = "l_ExamGross";
      // 
      // b_ExportOne
      // 
      resources.ApplyResources(this.b_ExportOne, "b_ExportOne");
      this.b_ExportOne.Name = "b_ExportOne";
      this.b_ExportOne.UseVisualStyleBackColor = true;
      this.b_ExportOne.Click += new System.EventHandler(this.b_ExportOne_Click);
      // 
      // l_TotalPay
      // 
      resources.ApplyResources(this.l_TotalPay, "l_TotalPay");
      this.l_TotalPay.ForeColor = System.Drawing.Color.Green;
      this.l_TotalPay.Name = "l_TotalPay";
      // 
      // l_ExamHold
      // 
      resources.ApplyResources(this.l_ExamHold, "l_ExamHold");
      this.l_ExamHold.Name = "l_ExamHold";
      // 
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
      // 
      // l_ExamReserve
      // 
      resources.ApplyResources(this.l_ExamReserve, "l_ExamReserve");
      this.l_ExamReserve.Name = "l_ExamReserve";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // l_ExamRate
      // 
      resources.ApplyResources(this.l_ExamRate, "l_ExamRate");
      this.l_ExamRate.Name = "l_ExamRate";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // l_HourlyRate
      // 
      resources.ApplyResources(this.l_HourlyRate, "l_HourlyRate");
      this.l_HourlyRate.Name = "l_HourlyRate";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // b_OpenOnePayroll
      // 
      resources.ApplyResources(this.b_OpenOnePayroll, "b_OpenOnePayroll");
      this.b_OpenOnePayroll.Name = "b_OpenOnePayroll";
      this.b_OpenOnePayroll.UseVisualStyleBackColor = true;
      this.b_OpenOnePayroll.Click += new System.EventHandler(this.b_OpenOnePayroll_Click);
      // 
      // b_AcceptOnePayroll
      // 
      resources.ApplyResources(this.b_AcceptOnePayroll, "b_AcceptOnePayroll");
      this.b_AcceptOnePayroll.Name = "b_AcceptOnePayroll";
      this.b_AcceptOnePayroll.UseVisualStyleBackColor = true;
      this.b_AcceptOnePayroll.Click += new System.EventHandler(this.b_AcceptOnePayroll_Click);
      // 
      // l_ExamPay
      // 
      resources.ApplyResources(this.l_ExamPay, "l_ExamPay");
      this.l_ExamPay.Name = "l_ExamPay";
      // 
      // l_HourPay
      // 
      resources.ApplyResources(this.l_HourPay, "l_HourPay");
      this.l_HourPay.Name = "l_HourPay";
      // 
      // l_Exams
      // 
      resources.ApplyResources(this.l_Exams, "l_Exams");
      this.l_Exams.Name = "l_Exams";
      // 
      // l_Hours
      // 
      resources.ApplyResources(this.l_Hours, "l_Hours");
      this.l_Hours.Name = "l_Hours";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // l_Name
      // 
      resources.ApplyResources(this.l_Name, "l_Name");
      this.l_Name.Name = "l_Name";
      // 
      // toolStrip1
      // 
      resources.ApplyResources(this.toolStrip1, "toolStrip1");
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cb_Payrolls,
            this.toolStripSeparator1,
            this.b_CreateDeposit,
            this.b_Reconcile,
            this.toolStripSeparator2,
            this.b_AcceptAllPayrolls,
            this.b_CreatePayroll});
      this.toolStrip1.Name = "toolStrip1";
      // 
      // cb_Payrolls
      // 
      this.cb_Payrolls.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cb_Payrolls.Name = "cb_Payrolls";
      resources.ApplyResources(this.cb_Payrolls, "cb_Payrolls");
      this.cb_Payrolls.SelectedIndexChanged += new System.EventHandler(this.cb_Payrolls_SelectedIndexChanged);
      this.cb_Payrolls.Click += new System.EventHandler(this.cb_Payrolls_Click);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // b_CreateDeposit
      // 
      resources.ApplyResources(this.b_CreateDeposit, "b_CreateDeposit");
      this.b_CreateDeposit.Name = "b_CreateDeposit";
      this.b_CreateDeposit.Click += new System.EventHandler(this.b_CreateDeposit_Click);
      // 
      // b_Reconcile
      // 
      resources.ApplyResources(this.b_Reconcile, "b_Reconcile");
      this.b_Reconcile.Name = "b_Reconcile";
      this.b_Reconcile.Click += new System.EventHandler(this.b_Reconcile_Click);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      // 
      // b_AcceptAllPayrolls
      // 
      resources.ApplyResources(this.b_AcceptAllPayrolls, "b_AcceptAllPayrolls");
      this.b_AcceptAllPayrolls.Name = "b_AcceptAllPayrolls";
      this.b_AcceptAllPayrolls.Click += new System.EventHandler(this.b_AcceptAllPayrolls_Click);
      // 
      // b_CreatePayroll
      // 
      resources.ApplyResources(this.b_CreatePayroll, "b_CreatePayroll");
      this.b_CreatePayroll.Name = "b_CreatePayroll";
      this.b_CreatePayroll.Click += new System.EventHandler(this.b_CreatePayroll_Click);
      // 
      // cm_LineItems
      // 
      this.cm_LineItems.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_MoveTo});
      this.cm_LineItems.Name = "cm_LineItems";
      resources.ApplyResources(this.cm_LineItems, "cm_LineItems");
      // 
      // mi_MoveTo
      // 
      this.mi_MoveTo.Name = "mi_MoveTo";
      resources.ApplyResources(this.mi_MoveTo, "mi_MoveTo");
      // 
      // saveFileDialog1
      // 
      resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
      // 
      // ch_Week1
      // 
      resources.ApplyResources(this.ch_Week1, "ch_Week1");
      // 
      // ch_Week2
      // 
      resources.ApplyResources(this.ch_Week2, "ch_Week2");
      // 
      // PayrollMgr
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.toolStripContainer1);
      this.Name = "PayrollMgr";
      this.toolStripContainer1.ContentPanel.ResumeLayout(false);
      this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
      this.toolStripContainer1.TopToolStripPanel.PerformLayout();
      this.toolStripContainer1.ResumeLayout(false);
      this.toolStripContainer1.PerformLayout();
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.cm_Employee.ResumeLayout(false);
      this.p_LIDetail.ResumeLayout(false);
      this.p_LIDetail.PerformLayout();
      this.p_LICorrections.ResumeLayout(false);
      this.p_LICorrections.PerformLayout();
      this.p_Detail.ResumeLayout(false);
      this.p_Detail.PerformLayout();
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.cm_LineItems.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.ToolStripContainer toolStripContainer1;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.ListView lv_Employees;
    private System.Windows.Forms.ColumnHeader ch_Name;
    private System.Windows.Forms.ColumnHeader ch_Pay;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ListView lv_LineItems;
    private System.Windows.Forms.ColumnHeader ch_LIDate;
    private System.Windows.Forms.ColumnHeader ch_LIType;
    private System.Windows.Forms.ColumnHeader ch_LIDetail;
    private System.Windows.Forms.ColumnHeader ch_LIValue;
    private System.Windows.Forms.ColumnHeader ch_LIPay;
    private System.Windows.Forms.Panel p_Detail;
    private System.Windows.Forms.Label l_ExamPay;
    private System.Windows.Forms.Label l_HourPay;
    private System.Windows.Forms.Label l_Exams;
    private System.Windows.Forms.Label l_Hours;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label l_Name;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton b_CreateDeposit;
    private System.Windows.Forms.ToolStripButton b_Reconcile;
    private System.Windows.Forms.Button b_AcceptOnePayroll;
    private System.Windows.Forms.ToolStripButton b_AcceptAllPayrolls;
    private System.Windows.Forms.ToolStripButton b_CreatePayroll;
    private System.Windows.Forms.ColumnHeader ch_Status;
    private System.Windows.Forms.ColumnHeader ch_LINotes;
    private System.Windows.Forms.Button b_OpenOnePayroll;
    private System.Windows.Forms.ColumnHeader ch_LIIcon;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.Panel p_LIDetail;
    private System.Windows.Forms.Button b_EditLineItem;
    private System.Windows.Forms.ContextMenuStrip cm_Employee;
    private System.Windows.Forms.ToolStripMenuItem mi_EditEmployee;
    private System.Windows.Forms.ToolStripMenuItem mi_PayrollSettings;
    private System.Windows.Forms.Label l_ExamHold;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label l_ExamReserve;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label l_ExamRate;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label l_HourlyRate;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.ColumnHeader ch_LIStatus;
    private System.Windows.Forms.Button b_AddLineItem;
    private System.Windows.Forms.TextBox t_LINotes;
    private System.Windows.Forms.Panel p_LICorrections;
    private System.Windows.Forms.Button b_LISave;
    private System.Windows.Forms.Label l_TotalPay;
    private System.Windows.Forms.Button b_Dispute;
    private System.Windows.Forms.ToolStripComboBox cb_Payrolls;
    private System.Windows.Forms.ListView lv_Corrections;
    private System.Windows.Forms.ColumnHeader ch_CorDate;
    private System.Windows.Forms.ColumnHeader ch_CorPay;
    private System.Windows.Forms.ColumnHeader ch_CorNotes;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ContextMenuStrip cm_LineItems;
    private System.Windows.Forms.ToolStripMenuItem mi_MoveTo;
    private System.Windows.Forms.Button b_ExportOne;
    private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label l_ExamGross;
      private System.Windows.Forms.Label l_LIDetail;
      private System.Windows.Forms.ColumnHeader ch_Week1;
      private System.Windows.Forms.ColumnHeader ch_Week2;
    }
}
