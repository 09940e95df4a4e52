using System.Runtime.Versioning;

namespace HQ
{
    partial class GeneralContract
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
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralContract));
            splitContainer1 = new System.Windows.Forms.SplitContainer();
            splitContainer2 = new System.Windows.Forms.SplitContainer();
            lv_Contacts_Locs = new System.Windows.Forms.TreeView();
            tabControl2 = new System.Windows.Forms.TabControl();
            tabPage1 = new System.Windows.Forms.TabPage();
            label7 = new System.Windows.Forms.Label();
            lv_Contacts_Phones = new System.Windows.Forms.ListView();
            columnHeader8 = new System.Windows.Forms.ColumnHeader();
            columnHeader9 = new System.Windows.Forms.ColumnHeader();
            columnHeader10 = new System.Windows.Forms.ColumnHeader();
            tabPage2 = new System.Windows.Forms.TabPage();
            label9 = new System.Windows.Forms.Label();
            lv_Contacts_Addrs = new System.Windows.Forms.ListView();
            columnHeader11 = new System.Windows.Forms.ColumnHeader();
            columnHeader12 = new System.Windows.Forms.ColumnHeader();
            columnHeader13 = new System.Windows.Forms.ColumnHeader();
            columnHeader16 = new System.Windows.Forms.ColumnHeader();
            columnHeader17 = new System.Windows.Forms.ColumnHeader();
            tabPage3 = new System.Windows.Forms.TabPage();
            label11 = new System.Windows.Forms.Label();
            lv_Contacts_Emails = new System.Windows.Forms.ListView();
            columnHeader14 = new System.Windows.Forms.ColumnHeader();
            columnHeader15 = new System.Windows.Forms.ColumnHeader();
            il_Contacts = new System.Windows.Forms.ImageList(components);
            lv_Contacts = new System.Windows.Forms.ListView();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            columnHeader5 = new System.Windows.Forms.ColumnHeader();
            columnHeader6 = new System.Windows.Forms.ColumnHeader();
            columnHeader7 = new System.Windows.Forms.ColumnHeader();
            b_AddContact = new System.Windows.Forms.Button();
            b_Save = new System.Windows.Forms.Button();
            b_Cancel = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            t_Name = new System.Windows.Forms.TextBox();
            t_ContractNum = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            t_BillingNum = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            t_Descr = new System.Windows.Forms.TextBox();
            label4 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            dt_StartDate = new System.Windows.Forms.DateTimePicker();
            dt_EndDate = new System.Windows.Forms.DateTimePicker();
            label6 = new System.Windows.Forms.Label();
            cb_Status = new System.Windows.Forms.ComboBox();
            label8 = new System.Windows.Forms.Label();
            ms_Main = new System.Windows.Forms.MenuStrip();
            mi_Main = new System.Windows.Forms.ToolStripMenuItem();
            ms_CheckInEq = new System.Windows.Forms.ToolStripMenuItem();
            ms_CheckOutEq = new System.Windows.Forms.ToolStripMenuItem();
            ms_PhoneList = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            ms_IncidentReports = new System.Windows.Forms.ToolStripMenuItem();
            ms_Docs = new System.Windows.Forms.ToolStripMenuItem();
            ms_ChecklistEditor = new System.Windows.Forms.ToolStripMenuItem();
            mi_Dates = new System.Windows.Forms.ToolStripMenuItem();
            label10 = new System.Windows.Forms.Label();
            cb_Division = new System.Windows.Forms.ComboBox();
            c_PrePay = new System.Windows.Forms.CheckBox();
            tc_Contract = new System.Windows.Forms.TabControl();
            tp_General = new System.Windows.Forms.TabPage();
            p_CustomContent = new System.Windows.Forms.Panel();
            tp_Details = new System.Windows.Forms.TabPage();
            tp_Contacts = new System.Windows.Forms.TabPage();
            il_ContractTabs = new System.Windows.Forms.ImageList(components);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer2).BeginInit();
            splitContainer2.Panel1.SuspendLayout();
            splitContainer2.Panel2.SuspendLayout();
            splitContainer2.SuspendLayout();
            tabControl2.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage2.SuspendLayout();
            tabPage3.SuspendLayout();
            ms_Main.SuspendLayout();
            tc_Contract.SuspendLayout();
            tp_General.SuspendLayout();
            tp_Details.SuspendLayout();
            tp_Contacts.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(splitContainer1, "splitContainer1");
            splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            splitContainer1.Panel1.Controls.Add(splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            splitContainer1.Panel2.Controls.Add(lv_Contacts);
            splitContainer1.Panel2.Controls.Add(b_AddContact);
            // 
            // splitContainer2
            // 
            resources.ApplyResources(splitContainer2, "splitContainer2");
            splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            splitContainer2.Panel1.Controls.Add(lv_Contacts_Locs);
            // 
            // splitContainer2.Panel2
            // 
            splitContainer2.Panel2.Controls.Add(tabControl2);
            // 
            // lv_Contacts_Locs
            // 
            resources.ApplyResources(lv_Contacts_Locs, "lv_Contacts_Locs");
            lv_Contacts_Locs.HideSelection = false;
            lv_Contacts_Locs.Name = "lv_Contacts_Locs";
            lv_Contacts_Locs.AfterSelect += lv_Contacts_Locs_AfterSelect;
            // 
            // tabControl2
            // 
            resources.ApplyResources(tabControl2, "tabControl2");
            tabControl2.Controls.Add(tabPage1);
            tabControl2.Controls.Add(tabPage2);
            tabControl2.Controls.Add(tabPage3);
            tabControl2.ImageList = il_Contacts;
            tabControl2.Name = "tabControl2";
            tabControl2.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(label7);
            tabPage1.Controls.Add(lv_Contacts_Phones);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // lv_Contacts_Phones
            // 
            resources.ApplyResources(lv_Contacts_Phones, "lv_Contacts_Phones");
            lv_Contacts_Phones.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnHeader8, columnHeader9, columnHeader10 });
            lv_Contacts_Phones.FullRowSelect = true;
            lv_Contacts_Phones.Name = "lv_Contacts_Phones";
            lv_Contacts_Phones.UseCompatibleStateImageBehavior = false;
            lv_Contacts_Phones.View = System.Windows.Forms.View.Details;
            lv_Contacts_Phones.DoubleClick += lv_Contacts_Phones_DoubleClick;
            // 
            // columnHeader8
            // 
            resources.ApplyResources(columnHeader8, "columnHeader8");
            // 
            // columnHeader9
            // 
            resources.ApplyResources(columnHeader9, "columnHeader9");
            // 
            // columnHeader10
            // 
            resources.ApplyResources(columnHeader10, "columnHeader10");
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(label9);
            tabPage2.Controls.Add(lv_Contacts_Addrs);
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name = "tabPage2";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // lv_Contacts_Addrs
            // 
            resources.ApplyResources(lv_Contacts_Addrs, "lv_Contacts_Addrs");
            lv_Contacts_Addrs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnHeader11, columnHeader12, columnHeader13, columnHeader16, columnHeader17 });
            lv_Contacts_Addrs.FullRowSelect = true;
            lv_Contacts_Addrs.Name = "lv_Contacts_Addrs";
            lv_Contacts_Addrs.UseCompatibleStateImageBehavior = false;
            lv_Contacts_Addrs.View = System.Windows.Forms.View.Details;
            lv_Contacts_Addrs.DoubleClick += lv_Contacts_Addrs_DoubleClick;
            // 
            // columnHeader11
            // 
            resources.ApplyResources(columnHeader11, "columnHeader11");
            // 
            // columnHeader12
            // 
            resources.ApplyResources(columnHeader12, "columnHeader12");
            // 
            // columnHeader13
            // 
            resources.ApplyResources(columnHeader13, "columnHeader13");
            // 
            // columnHeader16
            // 
            resources.ApplyResources(columnHeader16, "columnHeader16");
            // 
            // columnHeader17
            // 
            resources.ApplyResources(columnHeader17, "columnHeader17");
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(label11);
            tabPage3.Controls.Add(lv_Contacts_Emails);
            resources.ApplyResources(tabPage3, "tabPage3");
            tabPage3.Name = "tabPage3";
            tabPage3.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // 
            // lv_Contacts_Emails
            // 
            resources.ApplyResources(lv_Contacts_Emails, "lv_Contacts_Emails");
            lv_Contacts_Emails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnHeader14, columnHeader15 });
            lv_Contacts_Emails.FullRowSelect = true;
            lv_Contacts_Emails.Name = "lv_Contacts_Emails";
            lv_Contacts_Emails.UseCompatibleStateImageBehavior = false;
            lv_Contacts_Emails.View = System.Windows.Forms.View.Details;
            lv_Contacts_Emails.DoubleClick += lv_Contacts_Emails_DoubleClick;
            // 
            // columnHeader14
            // 
            resources.ApplyResources(columnHeader14, "columnHeader14");
            // 
            // columnHeader15
            // 
            resources.ApplyResources(columnHeader15, "columnHeader15");
            // 
            // il_Contacts
            // 
            il_Contacts.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            il_Contacts.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("il_Contacts.ImageStream");
            il_Contacts.TransparentColor = System.Drawing.Color.Transparent;
            il_Contacts.Images.SetKeyName(0, "call.png");
            il_Contacts.Images.SetKeyName(1, "home.png");
            il_Contacts.Images.SetKeyName(2, "mail.png");
            il_Contacts.Images.SetKeyName(3, "addcontact.png");
            il_Contacts.Images.SetKeyName(4, "arrow.png");
            il_Contacts.Images.SetKeyName(5, "back.png");
            // 
            // lv_Contacts
            // 
            resources.ApplyResources(lv_Contacts, "lv_Contacts");
            lv_Contacts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnHeader1, columnHeader5, columnHeader6, columnHeader7 });
            lv_Contacts.FullRowSelect = true;
            lv_Contacts.Name = "lv_Contacts";
            lv_Contacts.SmallImageList = il_Contacts;
            lv_Contacts.UseCompatibleStateImageBehavior = false;
            lv_Contacts.View = System.Windows.Forms.View.Details;
            lv_Contacts.SelectedIndexChanged += lv_Contacts_SelectedIndexChanged;
            lv_Contacts.DoubleClick += lv_Contacts_DoubleClick;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // columnHeader5
            // 
            resources.ApplyResources(columnHeader5, "columnHeader5");
            // 
            // columnHeader6
            // 
            resources.ApplyResources(columnHeader6, "columnHeader6");
            // 
            // columnHeader7
            // 
            resources.ApplyResources(columnHeader7, "columnHeader7");
            // 
            // b_AddContact
            // 
            resources.ApplyResources(b_AddContact, "b_AddContact");
            b_AddContact.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            b_AddContact.Name = "b_AddContact";
            b_AddContact.Click += b_AddContact_Click;
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.Click += b_Save_Click;
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            b_Cancel.Click += b_Cancel_Click;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // t_Name
            // 
            resources.ApplyResources(t_Name, "t_Name");
            t_Name.Name = "t_Name";
            // 
            // t_ContractNum
            // 
            resources.ApplyResources(t_ContractNum, "t_ContractNum");
            t_ContractNum.Name = "t_ContractNum";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // t_BillingNum
            // 
            resources.ApplyResources(t_BillingNum, "t_BillingNum");
            t_BillingNum.Name = "t_BillingNum";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // t_Descr
            // 
            t_Descr.AcceptsReturn = true;
            t_Descr.AcceptsTab = true;
            resources.ApplyResources(t_Descr, "t_Descr");
            t_Descr.Name = "t_Descr";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // dt_StartDate
            // 
            dt_StartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(dt_StartDate, "dt_StartDate");
            dt_StartDate.Name = "dt_StartDate";
            dt_StartDate.ShowCheckBox = true;
            // 
            // dt_EndDate
            // 
            dt_EndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(dt_EndDate, "dt_EndDate");
            dt_EndDate.Name = "dt_EndDate";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // cb_Status
            // 
            cb_Status.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Status.Items.AddRange(new object[] { resources.GetString("cb_Status.Items"), resources.GetString("cb_Status.Items1"), resources.GetString("cb_Status.Items2"), resources.GetString("cb_Status.Items3"), resources.GetString("cb_Status.Items4") });
            resources.ApplyResources(cb_Status, "cb_Status");
            cb_Status.Name = "cb_Status";
            cb_Status.SelectedIndexChanged += cb_Status_SelectedIndexChanged;
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // ms_Main
            // 
            ms_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { mi_Main });
            resources.ApplyResources(ms_Main, "ms_Main");
            ms_Main.Name = "ms_Main";
            ms_Main.ItemClicked += ms_Main_ItemClicked;
            // 
            // mi_Main
            // 
            mi_Main.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { ms_CheckInEq, ms_CheckOutEq, ms_PhoneList, toolStripSeparator1, ms_IncidentReports, ms_Docs, ms_ChecklistEditor, mi_Dates });
            mi_Main.MergeAction = System.Windows.Forms.MergeAction.Replace;
            mi_Main.MergeIndex = 42;
            mi_Main.Name = "mi_Main";
            resources.ApplyResources(mi_Main, "mi_Main");
            // 
            // ms_CheckInEq
            // 
            ms_CheckInEq.Name = "ms_CheckInEq";
            resources.ApplyResources(ms_CheckInEq, "ms_CheckInEq");
            ms_CheckInEq.Click += mi_EqCheckIn_Click;
            // 
            // ms_CheckOutEq
            // 
            ms_CheckOutEq.Name = "ms_CheckOutEq";
            resources.ApplyResources(ms_CheckOutEq, "ms_CheckOutEq");
            ms_CheckOutEq.Click += mi_EqCheckOut_Click;
            // 
            // ms_PhoneList
            // 
            ms_PhoneList.Name = "ms_PhoneList";
            resources.ApplyResources(ms_PhoneList, "ms_PhoneList");
            ms_PhoneList.Click += ms_PhoneList_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // ms_IncidentReports
            // 
            ms_IncidentReports.Name = "ms_IncidentReports";
            resources.ApplyResources(ms_IncidentReports, "ms_IncidentReports");
            ms_IncidentReports.Click += mi_IncidentReports_Click;
            // 
            // ms_Docs
            // 
            ms_Docs.Name = "ms_Docs";
            resources.ApplyResources(ms_Docs, "ms_Docs");
            ms_Docs.Click += mi_Documents_Click;
            // 
            // ms_ChecklistEditor
            // 
            ms_ChecklistEditor.Name = "ms_ChecklistEditor";
            resources.ApplyResources(ms_ChecklistEditor, "ms_ChecklistEditor");
            ms_ChecklistEditor.Click += mi_ChecklistEditor_Click;
            // 
            // mi_Dates
            // 
            mi_Dates.Name = "mi_Dates";
            resources.ApplyResources(mi_Dates, "mi_Dates");
            mi_Dates.Click += mi_Dates_Click;
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // cb_Division
            // 
            cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(cb_Division, "cb_Division");
            cb_Division.Name = "cb_Division";
            // 
            // c_PrePay
            // 
            resources.ApplyResources(c_PrePay, "c_PrePay");
            c_PrePay.Name = "c_PrePay";
            c_PrePay.UseVisualStyleBackColor = true;
            // 
            // tc_Contract
            // 
            resources.ApplyResources(tc_Contract, "tc_Contract");
            tc_Contract.Controls.Add(tp_General);
            tc_Contract.Controls.Add(tp_Details);
            tc_Contract.Controls.Add(tp_Contacts);
            tc_Contract.ImageList = il_ContractTabs;
            tc_Contract.Name = "tc_Contract";
            tc_Contract.SelectedIndex = 0;
            // 
            // tp_General
            // 
            tp_General.Controls.Add(p_CustomContent);
            tp_General.Controls.Add(t_Name);
            tp_General.Controls.Add(label1);
            tp_General.Controls.Add(label4);
            tp_General.Controls.Add(t_Descr);
            resources.ApplyResources(tp_General, "tp_General");
            tp_General.Name = "tp_General";
            tp_General.UseVisualStyleBackColor = true;
            // 
            // p_CustomContent
            // 
            resources.ApplyResources(p_CustomContent, "p_CustomContent");
            p_CustomContent.Name = "p_CustomContent";
            // 
            // tp_Details
            // 
            tp_Details.Controls.Add(cb_Status);
            tp_Details.Controls.Add(label10);
            tp_Details.Controls.Add(c_PrePay);
            tp_Details.Controls.Add(cb_Division);
            tp_Details.Controls.Add(label2);
            tp_Details.Controls.Add(label3);
            tp_Details.Controls.Add(t_ContractNum);
            tp_Details.Controls.Add(label8);
            tp_Details.Controls.Add(t_BillingNum);
            tp_Details.Controls.Add(label5);
            tp_Details.Controls.Add(dt_EndDate);
            tp_Details.Controls.Add(dt_StartDate);
            tp_Details.Controls.Add(label6);
            resources.ApplyResources(tp_Details, "tp_Details");
            tp_Details.Name = "tp_Details";
            tp_Details.UseVisualStyleBackColor = true;
            // 
            // tp_Contacts
            // 
            tp_Contacts.Controls.Add(splitContainer1);
            resources.ApplyResources(tp_Contacts, "tp_Contacts");
            tp_Contacts.Name = "tp_Contacts";
            tp_Contacts.UseVisualStyleBackColor = true;
            // 
            // il_ContractTabs
            // 
            il_ContractTabs.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            il_ContractTabs.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("il_ContractTabs.ImageStream");
            il_ContractTabs.TransparentColor = System.Drawing.Color.Transparent;
            il_ContractTabs.Images.SetKeyName(0, "report.png");
            il_ContractTabs.Images.SetKeyName(1, "stargrey.png");
            il_ContractTabs.Images.SetKeyName(2, "contact.png");
            // 
            // GeneralContract
            // 
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            CancelButton = b_Cancel;
            Controls.Add(tc_Contract);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Controls.Add(ms_Main);
            MainMenuStrip = ms_Main;
            Name = "GeneralContract";
            ShowInTaskbar = false;
            Closed += EditContract_Closed;
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            splitContainer2.Panel1.ResumeLayout(false);
            splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)splitContainer2).EndInit();
            splitContainer2.ResumeLayout(false);
            tabControl2.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage1.PerformLayout();
            tabPage2.ResumeLayout(false);
            tabPage2.PerformLayout();
            tabPage3.ResumeLayout(false);
            tabPage3.PerformLayout();
            ms_Main.ResumeLayout(false);
            ms_Main.PerformLayout();
            tc_Contract.ResumeLayout(false);
            tp_General.ResumeLayout(false);
            tp_General.PerformLayout();
            tp_Details.ResumeLayout(false);
            tp_Details.PerformLayout();
            tp_Contacts.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.DateTimePicker dt_StartDate;
        private System.Windows.Forms.DateTimePicker dt_EndDate;
        private System.Windows.Forms.TextBox t_ContractNum;
        private System.Windows.Forms.TextBox t_BillingNum;
        private System.Windows.Forms.TextBox t_Name;
        private System.Windows.Forms.TextBox t_Descr;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox cb_Status;
        protected System.Windows.Forms.MenuStrip ms_Main;
        protected System.Windows.Forms.ToolStripMenuItem mi_Main;
        private System.Windows.Forms.ToolStripMenuItem ms_CheckInEq;
        private System.Windows.Forms.ToolStripMenuItem ms_CheckOutEq;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem ms_IncidentReports;
        private System.Windows.Forms.ToolStripMenuItem ms_Docs;
        private System.Windows.Forms.ToolStripMenuItem ms_ChecklistEditor;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox c_PrePay;
        private System.Windows.Forms.ToolStripMenuItem mi_Dates;
        private System.Windows.Forms.TabControl tc_Contract;
        protected System.Windows.Forms.TabPage tp_General;
        protected System.Windows.Forms.Panel p_CustomContent;
        protected System.Windows.Forms.TabPage tp_Details;
        protected System.Windows.Forms.TabPage tp_Contacts;
        private System.Windows.Forms.ImageList il_ContractTabs;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TreeView lv_Contacts_Locs;
        private System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ListView lv_Contacts_Phones;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ListView lv_Contacts_Addrs;
        private System.Windows.Forms.ColumnHeader columnHeader11;
        private System.Windows.Forms.ColumnHeader columnHeader12;
        private System.Windows.Forms.ColumnHeader columnHeader13;
        private System.Windows.Forms.ColumnHeader columnHeader16;
        private System.Windows.Forms.ColumnHeader columnHeader17;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ListView lv_Contacts_Emails;
        private System.Windows.Forms.ColumnHeader columnHeader14;
        private System.Windows.Forms.ColumnHeader columnHeader15;
        private System.Windows.Forms.ListView lv_Contacts;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.Button b_AddContact;
        private System.Windows.Forms.ImageList il_Contacts;
        private System.Windows.Forms.ToolStripMenuItem ms_PhoneList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ComboBox cb_Division;
    }
}
