namespace HQ.Accounting
{
    partial class InvoiceMgr
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InvoiceMgr));
            toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            ts_Invoices = new System.Windows.Forms.ToolStrip();
            b_Log = new System.Windows.Forms.ToolStripButton();
            tb_InvDocs = new System.Windows.Forms.ToolStripButton();
            b_CreateInvoice = new System.Windows.Forms.ToolStripButton();
            b_EditInvoice = new System.Windows.Forms.ToolStripButton();
            b_SelectInvoice = new System.Windows.Forms.ToolStripButton();
            b_ShowInvoiceItems = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            b_AddCharges = new System.Windows.Forms.ToolStripButton();
            b_CheckAll = new System.Windows.Forms.ToolStripButton();
            b_ExportInvoice = new System.Windows.Forms.ToolStripButton();
            b_InvChargeReport = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            b_MarkOpen = new System.Windows.Forms.ToolStripButton();
            b_MarkReady = new System.Windows.Forms.ToolStripButton();
            b_MarkInvoiceSent = new System.Windows.Forms.ToolStripButton();
            b_MarkInvoicePaid = new System.Windows.Forms.ToolStripButton();
            b_VoidInvoice = new System.Windows.Forms.ToolStripButton();
            p_Charge = new System.Windows.Forms.Panel();
            tabControl1 = new System.Windows.Forms.TabControl();
            tp_Charge = new System.Windows.Forms.TabPage();
            l_ChargeAmt = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            lv_Docs = new System.Windows.Forms.ListView();
            ch_DocIcon = new System.Windows.Forms.ColumnHeader();
            ch_DocFringe = new System.Windows.Forms.ColumnHeader();
            ch_DocName = new System.Windows.Forms.ColumnHeader();
            cm_ChargeDocs = new System.Windows.Forms.ContextMenuStrip(components);
            mi_CreateCheclistForChargeDoc = new System.Windows.Forms.ToolStripMenuItem();
            il_Docs = new System.Windows.Forms.ImageList(components);
            l_ChargeType = new System.Windows.Forms.Label();
            l_Title = new System.Windows.Forms.Label();
            b_PrintDocuments = new System.Windows.Forms.Button();
            b_Documents = new System.Windows.Forms.Button();
            l_Detail = new System.Windows.Forms.Label();
            l_Comments = new System.Windows.Forms.Label();
            l_InvoiceNum = new System.Windows.Forms.Label();
            l_ChargeDate = new System.Windows.Forms.Label();
            label10 = new System.Windows.Forms.Label();
            b_EmailContacts = new System.Windows.Forms.Button();
            b_EmailExaminer = new System.Windows.Forms.Button();
            b_EditPayment = new System.Windows.Forms.Button();
            label4 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            b_EditCharge = new System.Windows.Forms.Button();
            l_Checklist = new System.Windows.Forms.Label();
            b_ClearNoteText = new System.Windows.Forms.Button();
            p_Notes = new System.Windows.Forms.Panel();
            b_NotePad = new System.Windows.Forms.Button();
            b_AddNote = new System.Windows.Forms.Button();
            t_Note = new System.Windows.Forms.RichTextBox();
            label7 = new System.Windows.Forms.Label();
            tp_Invoice = new System.Windows.Forms.TabPage();
            b_InvSelectCharge = new System.Windows.Forms.Button();
            b_InvEditCharge = new System.Windows.Forms.Button();
            l_InvTotal = new System.Windows.Forms.Label();
            b_InvRemoveCharge = new System.Windows.Forms.Button();
            lv_InvoiceCharges = new System.Windows.Forms.ListView();
            ch_InvDate = new System.Windows.Forms.ColumnHeader();
            ch_InvChargeType = new System.Windows.Forms.ColumnHeader();
            ch_InvCharge = new System.Windows.Forms.ColumnHeader();
            ch_InvAmount = new System.Windows.Forms.ColumnHeader();
            ch_InvPaid = new System.Windows.Forms.ColumnHeader();
            label9 = new System.Windows.Forms.Label();
            l_InvChecklist = new System.Windows.Forms.Label();
            b_ClearInvoiceNoteText = new System.Windows.Forms.Button();
            p_InvoiceNotes = new System.Windows.Forms.Panel();
            b_InvoiceNotePad = new System.Windows.Forms.Button();
            b_AddInvoiceNote = new System.Windows.Forms.Button();
            t_InvoiceNote = new System.Windows.Forms.RichTextBox();
            label8 = new System.Windows.Forms.Label();
            tp_Contacts = new System.Windows.Forms.TabPage();
            b_EmailContactGroup = new System.Windows.Forms.Button();
            b_SelectContact = new System.Windows.Forms.Button();
            b_NewContact = new System.Windows.Forms.Button();
            p_Contacts = new System.Windows.Forms.Panel();
            p_ContactNotes = new System.Windows.Forms.Panel();
            label6 = new System.Windows.Forms.Label();
            b_ContactsNotesClear = new System.Windows.Forms.Button();
            b_ContactsNotePad = new System.Windows.Forms.Button();
            b_ContactsAddNotes = new System.Windows.Forms.Button();
            t_ContactNotes = new System.Windows.Forms.RichTextBox();
            label11 = new System.Windows.Forms.Label();
            tabPage1 = new System.Windows.Forms.TabPage();
            p_ContractNotes = new System.Windows.Forms.Panel();
            b_ContractClearNote = new System.Windows.Forms.Button();
            b_ContractNotePad = new System.Windows.Forms.Button();
            b_ContractAddNote = new System.Windows.Forms.Button();
            t_ContractNotes = new System.Windows.Forms.RichTextBox();
            label12 = new System.Windows.Forms.Label();
            il_Tabs = new System.Windows.Forms.ImageList(components);
            lv_Charges = new System.Windows.Forms.ListView();
            ch_Icon = new System.Windows.Forms.ColumnHeader();
            ch_ChargeDate = new System.Windows.Forms.ColumnHeader();
            ch_ChargeType = new System.Windows.Forms.ColumnHeader();
            ch_Charge = new System.Windows.Forms.ColumnHeader();
            ch_Invoice = new System.Windows.Forms.ColumnHeader();
            ch_Status = new System.Windows.Forms.ColumnHeader();
            ch_Comments = new System.Windows.Forms.ColumnHeader();
            ch_Location = new System.Windows.Forms.ColumnHeader();
            cm_Charges = new System.Windows.Forms.ContextMenuStrip(components);
            mi_EditPayment = new System.Windows.Forms.ToolStripMenuItem();
            mi_EditCharge = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            mi_Unbillable = new System.Windows.Forms.ToolStripMenuItem();
            il_Charges = new System.Windows.Forms.ImageList(components);
            ts_Charges = new System.Windows.Forms.ToolStrip();
            b_Clients = new System.Windows.Forms.ToolStripButton();
            cb_Clients = new System.Windows.Forms.ToolStripComboBox();
            cb_Contracts = new System.Windows.Forms.ToolStripComboBox();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            tb_DateRange = new System.Windows.Forms.ToolStripDropDownButton();
            mi_CustomRange = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            mi_CurrentRange = new System.Windows.Forms.ToolStripMenuItem();
            mi_PriorMonth = new System.Windows.Forms.ToolStripMenuItem();
            mi_TwoMonthsAgoRange = new System.Windows.Forms.ToolStripMenuItem();
            mi_ThreeMonthsAgoRange = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            mi_InvoiceRange = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            b_AddCharge = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            b_Search = new System.Windows.Forms.ToolStripButton();
            t_Search = new System.Windows.Forms.ToolStripTextBox();
            toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            b_ShowUnbillable = new System.Windows.Forms.ToolStripButton();
            b_ShowVoids = new System.Windows.Forms.ToolStripButton();
            b_ShowPaid = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            b_ChargeReport = new System.Windows.Forms.ToolStripButton();
            il_ContactButtons = new System.Windows.Forms.ImageList(components);
            saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.TopToolStripPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            ts_Invoices.SuspendLayout();
            p_Charge.SuspendLayout();
            tabControl1.SuspendLayout();
            tp_Charge.SuspendLayout();
            cm_ChargeDocs.SuspendLayout();
            tp_Invoice.SuspendLayout();
            tp_Contacts.SuspendLayout();
            tabPage1.SuspendLayout();
            cm_Charges.SuspendLayout();
            ts_Charges.SuspendLayout();
            SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            toolStripContainer1.BottomToolStripPanel.Controls.Add(ts_Invoices);
            // 
            // toolStripContainer1.ContentPanel
            // 
            toolStripContainer1.ContentPanel.Controls.Add(p_Charge);
            toolStripContainer1.ContentPanel.Controls.Add(lv_Charges);
            resources.ApplyResources(toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            toolStripContainer1.TopToolStripPanel.Controls.Add(ts_Charges);
            // 
            // ts_Invoices
            // 
            resources.ApplyResources(ts_Invoices, "ts_Invoices");
            ts_Invoices.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
            b_Log,
            tb_InvDocs,
            b_CreateInvoice,
            b_EditInvoice,
            b_SelectInvoice,
            b_ShowInvoiceItems,
            toolStripSeparator5,
            b_AddCharges,
            b_CheckAll,
            b_ExportInvoice,
            b_InvChargeReport,
            toolStripSeparator6,
            b_MarkOpen,
            b_MarkReady,
            b_MarkInvoiceSent,
            b_MarkInvoicePaid,
            b_VoidInvoice
            });
            ts_Invoices.Name = "ts_Invoices";
            ts_Invoices.ParentChanged += new System.EventHandler(ts_Invoices_ParentChanged);
            // 
            // b_Log
            // 
            b_Log.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(b_Log, "b_Log");
            b_Log.Name = "b_Log";
            b_Log.Click += new System.EventHandler(b_Log_Click);
            // 
            // tb_InvDocs
            // 
            tb_InvDocs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            tb_InvDocs.Image = HQ.Properties.Resources.openfolder;
            resources.ApplyResources(tb_InvDocs, "tb_InvDocs");
            tb_InvDocs.Name = "tb_InvDocs";
            tb_InvDocs.Click += new System.EventHandler(tb_InvDocs_Click);
            // 
            // b_CreateInvoice
            // 
            resources.ApplyResources(b_CreateInvoice, "b_CreateInvoice");
            b_CreateInvoice.Name = "b_CreateInvoice";
            b_CreateInvoice.Click += new System.EventHandler(b_CreateInvoice_Click);
            // 
            // b_EditInvoice
            // 
            b_EditInvoice.Image = HQ.Properties.Resources.edit;
            resources.ApplyResources(b_EditInvoice, "b_EditInvoice");
            b_EditInvoice.Name = "b_EditInvoice";
            b_EditInvoice.Click += new System.EventHandler(b_EditInvoice_Click);
            // 
            // b_SelectInvoice
            // 
            resources.ApplyResources(b_SelectInvoice, "b_SelectInvoice");
            b_SelectInvoice.Name = "b_SelectInvoice";
            b_SelectInvoice.Click += new System.EventHandler(b_SelectInvoice_Click);
            // 
            // b_ShowInvoiceItems
            // 
            b_ShowInvoiceItems.CheckOnClick = true;
            b_ShowInvoiceItems.Image = HQ.Properties.Resources.back;
            resources.ApplyResources(b_ShowInvoiceItems, "b_ShowInvoiceItems");
            b_ShowInvoiceItems.Name = "b_ShowInvoiceItems";
            b_ShowInvoiceItems.Click += new System.EventHandler(b_ShowInvoiceItems_Click);
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");
            // 
            // b_AddCharges
            // 
            b_AddCharges.Image = HQ.Properties.Resources.add;
            resources.ApplyResources(b_AddCharges, "b_AddCharges");
            b_AddCharges.Name = "b_AddCharges";
            b_AddCharges.Click += new System.EventHandler(b_AddCharges_Click);
            // 
            // b_CheckAll
            // 
            b_CheckAll.Image = HQ.Properties.Resources.checklist;
            resources.ApplyResources(b_CheckAll, "b_CheckAll");
            b_CheckAll.Name = "b_CheckAll";
            b_CheckAll.Click += new System.EventHandler(b_CheckAll_Click);
            // 
            // b_ExportInvoice
            // 
            resources.ApplyResources(b_ExportInvoice, "b_ExportInvoice");
            b_ExportInvoice.Name = "b_ExportInvoice";
            b_ExportInvoice.Click += new System.EventHandler(b_ExportInvoice_Click);
            // 
            // b_InvChargeReport
            // 
            b_InvChargeReport.Image = HQ.Properties.Resources.proposal;
            resources.ApplyResources(b_InvChargeReport, "b_InvChargeReport");
            b_InvChargeReport.Name = "b_InvChargeReport";
            b_InvChargeReport.Click += new System.EventHandler(b_InvChargeReport_Click);
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(toolStripSeparator6, "toolStripSeparator6");
            // 
            // b_MarkOpen
            // 
            resources.ApplyResources(b_MarkOpen, "b_MarkOpen");
            b_MarkOpen.Name = "b_MarkOpen";
            b_MarkOpen.Click += new System.EventHandler(b_MarkOpen_Click);
            // 
            // b_MarkReady
            // 
            b_MarkReady.Image = HQ.Properties.Resources.seal;
            resources.ApplyResources(b_MarkReady, "b_MarkReady");
            b_MarkReady.Name = "b_MarkReady";
            b_MarkReady.Click += new System.EventHandler(b_MarkReady_Click);
            // 
            // b_MarkInvoiceSent
            // 
            b_MarkInvoiceSent.Image = HQ.Properties.Resources.forward;
            resources.ApplyResources(b_MarkInvoiceSent, "b_MarkInvoiceSent");
            b_MarkInvoiceSent.Name = "b_MarkInvoiceSent";
            b_MarkInvoiceSent.Click += new System.EventHandler(b_MarkInvoiceSent_Click);
            // 
            // b_MarkInvoicePaid
            // 
            b_MarkInvoicePaid.Image = HQ.Properties.Resources.assign;
            resources.ApplyResources(b_MarkInvoicePaid, "b_MarkInvoicePaid");
            b_MarkInvoicePaid.Name = "b_MarkInvoicePaid";
            b_MarkInvoicePaid.Click += new System.EventHandler(b_MarkInvoicePaid_Click);
            // 
            // b_VoidInvoice
            // 
            b_VoidInvoice.Image = HQ.Properties.Resources.delete;
            resources.ApplyResources(b_VoidInvoice, "b_VoidInvoice");
            b_VoidInvoice.Name = "b_VoidInvoice";
            b_VoidInvoice.Click += new System.EventHandler(b_VoidInvoice_Click);
            // 
            // p_Charge
            // 
            resources.ApplyResources(p_Charge, "p_Charge");
            p_Charge.Controls.Add(tabControl1);
            p_Charge.Name = "p_Charge";
            // 
            // tabControl1
            // 
            resources.ApplyResources(tabControl1, "tabControl1");
            tabControl1.Controls.Add(tp_Charge);
            tabControl1.Controls.Add(tp_Invoice);
            tabControl1.Controls.Add(tp_Contacts);
            tabControl1.Controls.Add(tabPage1);
            tabControl1.ImageList = il_Tabs;
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            // 
            // tp_Charge
            // 
            tp_Charge.Controls.Add(l_ChargeAmt);
            tp_Charge.Controls.Add(label5);
            tp_Charge.Controls.Add(lv_Docs);
            tp_Charge.Controls.Add(l_ChargeType);
            tp_Charge.Controls.Add(l_Title);
            tp_Charge.Controls.Add(b_PrintDocuments);
            tp_Charge.Controls.Add(b_Documents);
            tp_Charge.Controls.Add(l_Detail);
            tp_Charge.Controls.Add(l_Comments);
            tp_Charge.Controls.Add(l_InvoiceNum);
            tp_Charge.Controls.Add(l_ChargeDate);
            tp_Charge.Controls.Add(label10);
            tp_Charge.Controls.Add(b_EmailContacts);
            tp_Charge.Controls.Add(b_EmailExaminer);
            tp_Charge.Controls.Add(b_EditPayment);
            tp_Charge.Controls.Add(label4);
            tp_Charge.Controls.Add(label3);
            tp_Charge.Controls.Add(label2);
            tp_Charge.Controls.Add(label1);
            tp_Charge.Controls.Add(b_EditCharge);
            tp_Charge.Controls.Add(l_Checklist);
            tp_Charge.Controls.Add(b_ClearNoteText);
            tp_Charge.Controls.Add(p_Notes);
            tp_Charge.Controls.Add(b_NotePad);
            tp_Charge.Controls.Add(b_AddNote);
            tp_Charge.Controls.Add(t_Note);
            tp_Charge.Controls.Add(label7);
            resources.ApplyResources(tp_Charge, "tp_Charge");
            tp_Charge.Name = "tp_Charge";
            tp_Charge.UseVisualStyleBackColor = true;
            // 
            // l_ChargeAmt
            // 
            l_ChargeAmt.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(l_ChargeAmt, "l_ChargeAmt");
            l_ChargeAmt.Name = "l_ChargeAmt";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // lv_Docs
            // 
            lv_Docs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]
            {
            ch_DocIcon,
            ch_DocFringe,
            ch_DocName
            });
            lv_Docs.ContextMenuStrip = cm_ChargeDocs;
            lv_Docs.FullRowSelect = true;
            resources.ApplyResources(lv_Docs, "lv_Docs");
            lv_Docs.MultiSelect = false;
            lv_Docs.Name = "lv_Docs";
            lv_Docs.SmallImageList = il_Docs;
            lv_Docs.UseCompatibleStateImageBehavior = false;
            lv_Docs.View = System.Windows.Forms.View.Details;
            lv_Docs.SelectedIndexChanged += new System.EventHandler(lv_Docs_SelectedIndexChanged);
            lv_Docs.DoubleClick += new System.EventHandler(lv_Docs_DoubleClick);
            // 
            // ch_DocIcon
            // 
            resources.ApplyResources(ch_DocIcon, "ch_DocIcon");
            // 
            // ch_DocFringe
            // 
            resources.ApplyResources(ch_DocFringe, "ch_DocFringe");
            // 
            // ch_DocName
            // 
            resources.ApplyResources(ch_DocName, "ch_DocName");
            // 
            // cm_ChargeDocs
            // 
            cm_ChargeDocs.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
            mi_CreateCheclistForChargeDoc
            });
            cm_ChargeDocs.Name = "cm_ChargeDocs";
            resources.ApplyResources(cm_ChargeDocs, "cm_ChargeDocs");
            // 
            // mi_CreateCheclistForChargeDoc
            // 
            mi_CreateCheclistForChargeDoc.Name = "mi_CreateCheclistForChargeDoc";
            resources.ApplyResources(mi_CreateCheclistForChargeDoc, "mi_CreateCheclistForChargeDoc");
            mi_CreateCheclistForChargeDoc.Click += new System.EventHandler(mi_CreateCheclistForChargeDoc_Click);
            // 
            // il_Docs
            // 
            il_Docs.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(il_Docs, "il_Docs");
            il_Docs.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // l_ChargeType
            // 
            l_ChargeType.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(l_ChargeType, "l_ChargeType");
            l_ChargeType.Name = "l_ChargeType";
            // 
            // l_Title
            // 
            l_Title.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(l_Title, "l_Title");
            l_Title.Name = "l_Title";
            // 
            // b_PrintDocuments
            // 
            resources.ApplyResources(b_PrintDocuments, "b_PrintDocuments");
            b_PrintDocuments.Name = "b_PrintDocuments";
            b_PrintDocuments.UseVisualStyleBackColor = true;
            b_PrintDocuments.Click += new System.EventHandler(b_PrintDocuments_Click);
            // 
            // b_Documents
            // 
            b_Documents.Image = HQ.Properties.Resources.openfolder;
            resources.ApplyResources(b_Documents, "b_Documents");
            b_Documents.Name = "b_Documents";
            b_Documents.UseVisualStyleBackColor = true;
            b_Documents.Click += new System.EventHandler(b_Documents_Click);
            // 
            // l_Detail
            // 
            l_Detail.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(l_Detail, "l_Detail");
            l_Detail.Name = "l_Detail";
            // 
            // l_Comments
            // 
            l_Comments.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(l_Comments, "l_Comments");
            l_Comments.Name = "l_Comments";
            // 
            // l_InvoiceNum
            // 
            l_InvoiceNum.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(l_InvoiceNum, "l_InvoiceNum");
            l_InvoiceNum.Name = "l_InvoiceNum";
            // 
            // l_ChargeDate
            // 
            l_ChargeDate.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(l_ChargeDate, "l_ChargeDate");
            l_ChargeDate.Name = "l_ChargeDate";
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // b_EmailContacts
            // 
            b_EmailContacts.Image = HQ.Properties.Resources.mail;
            resources.ApplyResources(b_EmailContacts, "b_EmailContacts");
            b_EmailContacts.Name = "b_EmailContacts";
            b_EmailContacts.UseVisualStyleBackColor = true;
            b_EmailContacts.Click += new System.EventHandler(b_EmailContacts_Click);
            // 
            // b_EmailExaminer
            // 
            b_EmailExaminer.Image = HQ.Properties.Resources.mail;
            resources.ApplyResources(b_EmailExaminer, "b_EmailExaminer");
            b_EmailExaminer.Name = "b_EmailExaminer";
            b_EmailExaminer.UseVisualStyleBackColor = true;
            b_EmailExaminer.Click += new System.EventHandler(b_EmailExaminer_Click);
            // 
            // b_EditPayment
            // 
            b_EditPayment.Image = HQ.Properties.Resources.contact;
            resources.ApplyResources(b_EditPayment, "b_EditPayment");
            b_EditPayment.Name = "b_EditPayment";
            b_EditPayment.UseVisualStyleBackColor = true;
            b_EditPayment.Click += new System.EventHandler(b_EditPayment_Click);
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // b_EditCharge
            // 
            b_EditCharge.Image = HQ.Properties.Resources.edit;
            resources.ApplyResources(b_EditCharge, "b_EditCharge");
            b_EditCharge.Name = "b_EditCharge";
            b_EditCharge.UseVisualStyleBackColor = true;
            b_EditCharge.Click += new System.EventHandler(b_EditCharge_Click);
            // 
            // l_Checklist
            // 
            resources.ApplyResources(l_Checklist, "l_Checklist");
            l_Checklist.BackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            l_Checklist.ForeColor = System.Drawing.Color.White;
            l_Checklist.Name = "l_Checklist";
            l_Checklist.DoubleClick += new System.EventHandler(l_Checklist_DoubleClick);
            // 
            // b_ClearNoteText
            // 
            resources.ApplyResources(b_ClearNoteText, "b_ClearNoteText");
            b_ClearNoteText.Name = "b_ClearNoteText";
            b_ClearNoteText.UseVisualStyleBackColor = true;
            // 
            // p_Notes
            // 
            resources.ApplyResources(p_Notes, "p_Notes");
            p_Notes.Name = "p_Notes";
            // 
            // b_NotePad
            // 
            resources.ApplyResources(b_NotePad, "b_NotePad");
            b_NotePad.Name = "b_NotePad";
            b_NotePad.UseVisualStyleBackColor = true;
            b_NotePad.Click += new System.EventHandler(b_NotePad_Click);
            // 
            // b_AddNote
            // 
            resources.ApplyResources(b_AddNote, "b_AddNote");
            b_AddNote.Name = "b_AddNote";
            b_AddNote.UseVisualStyleBackColor = true;
            // 
            // t_Note
            // 
            t_Note.AcceptsTab = true;
            resources.ApplyResources(t_Note, "t_Note");
            t_Note.Name = "t_Note";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.BackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            label7.ForeColor = System.Drawing.Color.White;
            label7.Name = "label7";
            // 
            // tp_Invoice
            // 
            tp_Invoice.Controls.Add(b_InvSelectCharge);
            tp_Invoice.Controls.Add(b_InvEditCharge);
            tp_Invoice.Controls.Add(l_InvTotal);
            tp_Invoice.Controls.Add(b_InvRemoveCharge);
            tp_Invoice.Controls.Add(lv_InvoiceCharges);
            tp_Invoice.Controls.Add(label9);
            tp_Invoice.Controls.Add(l_InvChecklist);
            tp_Invoice.Controls.Add(b_ClearInvoiceNoteText);
            tp_Invoice.Controls.Add(p_InvoiceNotes);
            tp_Invoice.Controls.Add(b_InvoiceNotePad);
            tp_Invoice.Controls.Add(b_AddInvoiceNote);
            tp_Invoice.Controls.Add(t_InvoiceNote);
            tp_Invoice.Controls.Add(label8);
            resources.ApplyResources(tp_Invoice, "tp_Invoice");
            tp_Invoice.Name = "tp_Invoice";
            tp_Invoice.UseVisualStyleBackColor = true;
            // 
            // b_InvSelectCharge
            // 
            resources.ApplyResources(b_InvSelectCharge, "b_InvSelectCharge");
            b_InvSelectCharge.Image = HQ.Properties.Resources.back;
            b_InvSelectCharge.Name = "b_InvSelectCharge";
            b_InvSelectCharge.UseVisualStyleBackColor = true;
            b_InvSelectCharge.Click += new System.EventHandler(b_InvSelectCharge_Click);
            // 
            // b_InvEditCharge
            // 
            resources.ApplyResources(b_InvEditCharge, "b_InvEditCharge");
            b_InvEditCharge.Image = HQ.Properties.Resources.edit;
            b_InvEditCharge.Name = "b_InvEditCharge";
            b_InvEditCharge.UseVisualStyleBackColor = true;
            b_InvEditCharge.Click += new System.EventHandler(b_InvEditCharge_Click);
            // 
            // l_InvTotal
            // 
            resources.ApplyResources(l_InvTotal, "l_InvTotal");
            l_InvTotal.BackColor = System.Drawing.SystemColors.Window;
            l_InvTotal.Name = "l_InvTotal";
            // 
            // b_InvRemoveCharge
            // 
            resources.ApplyResources(b_InvRemoveCharge, "b_InvRemoveCharge");
            b_InvRemoveCharge.Image = HQ.Properties.Resources.delete;
            b_InvRemoveCharge.Name = "b_InvRemoveCharge";
            b_InvRemoveCharge.UseVisualStyleBackColor = true;
            b_InvRemoveCharge.Click += new System.EventHandler(b_InvRemoveCharge_Click);
            // 
            // lv_InvoiceCharges
            // 
            resources.ApplyResources(lv_InvoiceCharges, "lv_InvoiceCharges");
            lv_InvoiceCharges.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]
            {
            ch_InvDate,
            ch_InvChargeType,
            ch_InvCharge,
            ch_InvAmount,
            ch_InvPaid
            });
            lv_InvoiceCharges.FullRowSelect = true;
            lv_InvoiceCharges.Name = "lv_InvoiceCharges";
            lv_InvoiceCharges.UseCompatibleStateImageBehavior = false;
            lv_InvoiceCharges.View = System.Windows.Forms.View.Details;
            // 
            // ch_InvDate
            // 
            resources.ApplyResources(ch_InvDate, "ch_InvDate");
            // 
            // ch_InvChargeType
            // 
            resources.ApplyResources(ch_InvChargeType, "ch_InvChargeType");
            // 
            // ch_InvCharge
            // 
            resources.ApplyResources(ch_InvCharge, "ch_InvCharge");
            // 
            // ch_InvAmount
            // 
            resources.ApplyResources(ch_InvAmount, "ch_InvAmount");
            // 
            // ch_InvPaid
            // 
            resources.ApplyResources(ch_InvPaid, "ch_InvPaid");
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.BackColor = System.Drawing.Color.Teal;
            label9.ForeColor = System.Drawing.Color.White;
            label9.Name = "label9";
            // 
            // l_InvChecklist
            // 
            resources.ApplyResources(l_InvChecklist, "l_InvChecklist");
            l_InvChecklist.BackColor = System.Drawing.Color.Teal;
            l_InvChecklist.ForeColor = System.Drawing.Color.White;
            l_InvChecklist.Name = "l_InvChecklist";
            l_InvChecklist.DoubleClick += new System.EventHandler(l_InvChecklist_DoubleClick);
            // 
            // b_ClearInvoiceNoteText
            // 
            resources.ApplyResources(b_ClearInvoiceNoteText, "b_ClearInvoiceNoteText");
            b_ClearInvoiceNoteText.Name = "b_ClearInvoiceNoteText";
            b_ClearInvoiceNoteText.UseVisualStyleBackColor = true;
            // 
            // p_InvoiceNotes
            // 
            resources.ApplyResources(p_InvoiceNotes, "p_InvoiceNotes");
            p_InvoiceNotes.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            p_InvoiceNotes.Name = "p_InvoiceNotes";
            // 
            // b_InvoiceNotePad
            // 
            resources.ApplyResources(b_InvoiceNotePad, "b_InvoiceNotePad");
            b_InvoiceNotePad.Name = "b_InvoiceNotePad";
            b_InvoiceNotePad.UseVisualStyleBackColor = true;
            b_InvoiceNotePad.Click += new System.EventHandler(b_InvoiceNotePad_Click);
            // 
            // b_AddInvoiceNote
            // 
            resources.ApplyResources(b_AddInvoiceNote, "b_AddInvoiceNote");
            b_AddInvoiceNote.Name = "b_AddInvoiceNote";
            b_AddInvoiceNote.UseVisualStyleBackColor = true;
            // 
            // t_InvoiceNote
            // 
            t_InvoiceNote.AcceptsTab = true;
            resources.ApplyResources(t_InvoiceNote, "t_InvoiceNote");
            t_InvoiceNote.Name = "t_InvoiceNote";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.BackColor = System.Drawing.Color.Teal;
            label8.ForeColor = System.Drawing.Color.White;
            label8.Name = "label8";
            // 
            // tp_Contacts
            // 
            tp_Contacts.Controls.Add(b_EmailContactGroup);
            tp_Contacts.Controls.Add(b_SelectContact);
            tp_Contacts.Controls.Add(b_NewContact);
            tp_Contacts.Controls.Add(p_Contacts);
            tp_Contacts.Controls.Add(p_ContactNotes);
            tp_Contacts.Controls.Add(label6);
            tp_Contacts.Controls.Add(b_ContactsNotesClear);
            tp_Contacts.Controls.Add(b_ContactsNotePad);
            tp_Contacts.Controls.Add(b_ContactsAddNotes);
            tp_Contacts.Controls.Add(t_ContactNotes);
            tp_Contacts.Controls.Add(label11);
            resources.ApplyResources(tp_Contacts, "tp_Contacts");
            tp_Contacts.Name = "tp_Contacts";
            tp_Contacts.UseVisualStyleBackColor = true;
            // 
            // b_EmailContactGroup
            // 
            resources.ApplyResources(b_EmailContactGroup, "b_EmailContactGroup");
            b_EmailContactGroup.Name = "b_EmailContactGroup";
            b_EmailContactGroup.UseVisualStyleBackColor = true;
            b_EmailContactGroup.Click += new System.EventHandler(b_EmailContactGroup_Click);
            // 
            // b_SelectContact
            // 
            resources.ApplyResources(b_SelectContact, "b_SelectContact");
            b_SelectContact.Name = "b_SelectContact";
            b_SelectContact.UseVisualStyleBackColor = true;
            b_SelectContact.Click += new System.EventHandler(b_SelectContact_Click);
            // 
            // b_NewContact
            // 
            resources.ApplyResources(b_NewContact, "b_NewContact");
            b_NewContact.Name = "b_NewContact";
            b_NewContact.UseVisualStyleBackColor = true;
            b_NewContact.Click += new System.EventHandler(b_NewContact_Click);
            // 
            // p_Contacts
            // 
            resources.ApplyResources(p_Contacts, "p_Contacts");
            p_Contacts.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            p_Contacts.Name = "p_Contacts";
            // 
            // p_ContactNotes
            // 
            resources.ApplyResources(p_ContactNotes, "p_ContactNotes");
            p_ContactNotes.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            p_ContactNotes.Name = "p_ContactNotes";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.BackColor = System.Drawing.Color.DarkGoldenrod;
            label6.ForeColor = System.Drawing.Color.White;
            label6.Name = "label6";
            // 
            // b_ContactsNotesClear
            // 
            resources.ApplyResources(b_ContactsNotesClear, "b_ContactsNotesClear");
            b_ContactsNotesClear.Name = "b_ContactsNotesClear";
            b_ContactsNotesClear.UseVisualStyleBackColor = true;
            // 
            // b_ContactsNotePad
            // 
            resources.ApplyResources(b_ContactsNotePad, "b_ContactsNotePad");
            b_ContactsNotePad.Name = "b_ContactsNotePad";
            b_ContactsNotePad.UseVisualStyleBackColor = true;
            b_ContactsNotePad.Click += new System.EventHandler(b_ContactsNotePad_Click);
            // 
            // b_ContactsAddNotes
            // 
            resources.ApplyResources(b_ContactsAddNotes, "b_ContactsAddNotes");
            b_ContactsAddNotes.Name = "b_ContactsAddNotes";
            b_ContactsAddNotes.UseVisualStyleBackColor = true;
            // 
            // t_ContactNotes
            // 
            t_ContactNotes.AcceptsTab = true;
            resources.ApplyResources(t_ContactNotes, "t_ContactNotes");
            t_ContactNotes.Name = "t_ContactNotes";
            // 
            // label11
            // 
            resources.ApplyResources(label11, "label11");
            label11.BackColor = System.Drawing.Color.DarkGoldenrod;
            label11.ForeColor = System.Drawing.Color.White;
            label11.Name = "label11";
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(p_ContractNotes);
            tabPage1.Controls.Add(b_ContractClearNote);
            tabPage1.Controls.Add(b_ContractNotePad);
            tabPage1.Controls.Add(b_ContractAddNote);
            tabPage1.Controls.Add(t_ContractNotes);
            tabPage1.Controls.Add(label12);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // p_ContractNotes
            // 
            resources.ApplyResources(p_ContractNotes, "p_ContractNotes");
            p_ContractNotes.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            p_ContractNotes.Name = "p_ContractNotes";
            // 
            // b_ContractClearNote
            // 
            resources.ApplyResources(b_ContractClearNote, "b_ContractClearNote");
            b_ContractClearNote.Name = "b_ContractClearNote";
            b_ContractClearNote.UseVisualStyleBackColor = true;
            // 
            // b_ContractNotePad
            // 
            resources.ApplyResources(b_ContractNotePad, "b_ContractNotePad");
            b_ContractNotePad.Name = "b_ContractNotePad";
            b_ContractNotePad.UseVisualStyleBackColor = true;
            b_ContractNotePad.Click += new System.EventHandler(b_ContractNotePad_Click);
            // 
            // b_ContractAddNote
            // 
            resources.ApplyResources(b_ContractAddNote, "b_ContractAddNote");
            b_ContractAddNote.Name = "b_ContractAddNote";
            b_ContractAddNote.UseVisualStyleBackColor = true;
            // 
            // t_ContractNotes
            // 
            t_ContractNotes.AcceptsTab = true;
            resources.ApplyResources(t_ContractNotes, "t_ContractNotes");
            t_ContractNotes.Name = "t_ContractNotes";
            // 
            // label12
            // 
            resources.ApplyResources(label12, "label12");
            label12.BackColor = System.Drawing.Color.Coral;
            label12.ForeColor = System.Drawing.Color.White;
            label12.Name = "label12";
            // 
            // il_Tabs
            // 
            il_Tabs.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(il_Tabs, "il_Tabs");
            il_Tabs.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // lv_Charges
            // 
            resources.ApplyResources(lv_Charges, "lv_Charges");
            lv_Charges.CheckBoxes = true;
            lv_Charges.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]
            {
            ch_Icon,
            ch_ChargeDate,
            ch_ChargeType,
            ch_Charge,
            ch_Invoice,
            ch_Status,
            ch_Comments,
            ch_Location
            });
            lv_Charges.ContextMenuStrip = cm_Charges;
            lv_Charges.FullRowSelect = true;
            lv_Charges.GridLines = true;
            lv_Charges.MultiSelect = false;
            lv_Charges.Name = "lv_Charges";
            lv_Charges.ShowItemToolTips = true;
            lv_Charges.SmallImageList = il_Charges;
            lv_Charges.UseCompatibleStateImageBehavior = false;
            lv_Charges.View = System.Windows.Forms.View.Details;
            lv_Charges.SelectedIndexChanged += new System.EventHandler(lv_Charges_SelectedIndexChanged);
            // 
            // ch_Icon
            // 
            resources.ApplyResources(ch_Icon, "ch_Icon");
            // 
            // ch_ChargeDate
            // 
            resources.ApplyResources(ch_ChargeDate, "ch_ChargeDate");
            // 
            // ch_ChargeType
            // 
            resources.ApplyResources(ch_ChargeType, "ch_ChargeType");
            // 
            // ch_Charge
            // 
            resources.ApplyResources(ch_Charge, "ch_Charge");
            // 
            // ch_Invoice
            // 
            resources.ApplyResources(ch_Invoice, "ch_Invoice");
            // 
            // ch_Status
            // 
            resources.ApplyResources(ch_Status, "ch_Status");
            // 
            // ch_Comments
            // 
            resources.ApplyResources(ch_Comments, "ch_Comments");
            // 
            // ch_Location
            // 
            resources.ApplyResources(ch_Location, "ch_Location");
            // 
            // cm_Charges
            // 
            cm_Charges.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
            mi_EditPayment,
            mi_EditCharge,
            toolStripMenuItem2,
            mi_Unbillable
            });
            cm_Charges.Name = "cm_Charges";
            resources.ApplyResources(cm_Charges, "cm_Charges");
            cm_Charges.Opening += new System.ComponentModel.CancelEventHandler(cm_Charges_Opening);
            // 
            // mi_EditPayment
            // 
            mi_EditPayment.Name = "mi_EditPayment";
            resources.ApplyResources(mi_EditPayment, "mi_EditPayment");
            mi_EditPayment.Click += new System.EventHandler(mi_EditPayment_Click);
            // 
            // mi_EditCharge
            // 
            mi_EditCharge.Name = "mi_EditCharge";
            resources.ApplyResources(mi_EditCharge, "mi_EditCharge");
            mi_EditCharge.Click += new System.EventHandler(mi_EditCharge_Click);
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // mi_Unbillable
            // 
            mi_Unbillable.Name = "mi_Unbillable";
            resources.ApplyResources(mi_Unbillable, "mi_Unbillable");
            mi_Unbillable.Click += new System.EventHandler(mi_Unbillable_Click);
            // 
            // il_Charges
            // 
            il_Charges.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(il_Charges, "il_Charges");
            il_Charges.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ts_Charges
            // 
            resources.ApplyResources(ts_Charges, "ts_Charges");
            ts_Charges.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
            b_Clients,
            cb_Clients,
            cb_Contracts,
            toolStripSeparator1,
            tb_DateRange,
            toolStripSeparator2,
            b_AddCharge,
            toolStripSeparator3,
            b_Search,
            t_Search,
            toolStripSeparator7,
            b_ShowUnbillable,
            b_ShowVoids,
            b_ShowPaid,
            toolStripSeparator4,
            b_ChargeReport
            });
            ts_Charges.Name = "ts_Charges";
            ts_Charges.ParentChanged += new System.EventHandler(ts_Charges_ParentChanged);
            // 
            // b_Clients
            // 
            resources.ApplyResources(b_Clients, "b_Clients");
            b_Clients.Name = "b_Clients";
            b_Clients.Click += new System.EventHandler(b_Clients_Click);
            // 
            // cb_Clients
            // 
            cb_Clients.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Clients.Name = "cb_Clients";
            resources.ApplyResources(cb_Clients, "cb_Clients");
            cb_Clients.SelectedIndexChanged += new System.EventHandler(cb_Clients_Click);
            // 
            // cb_Contracts
            // 
            cb_Contracts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Contracts.Name = "cb_Contracts";
            resources.ApplyResources(cb_Contracts, "cb_Contracts");
            cb_Contracts.SelectedIndexChanged += new System.EventHandler(cb_Contracts_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // tb_DateRange
            // 
            tb_DateRange.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
            mi_CustomRange,
            toolStripSeparator8,
            mi_CurrentRange,
            mi_PriorMonth,
            mi_TwoMonthsAgoRange,
            mi_ThreeMonthsAgoRange,
            toolStripMenuItem1,
            mi_InvoiceRange
            });
            resources.ApplyResources(tb_DateRange, "tb_DateRange");
            tb_DateRange.Name = "tb_DateRange";
            // 
            // mi_CustomRange
            // 
            mi_CustomRange.Name = "mi_CustomRange";
            resources.ApplyResources(mi_CustomRange, "mi_CustomRange");
            mi_CustomRange.Click += new System.EventHandler(mi_CustomRange_Click);
            // 
            // toolStripSeparator8
            // 
            toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(toolStripSeparator8, "toolStripSeparator8");
            // 
            // mi_CurrentRange
            // 
            mi_CurrentRange.Name = "mi_CurrentRange";
            resources.ApplyResources(mi_CurrentRange, "mi_CurrentRange");
            mi_CurrentRange.Click += new System.EventHandler(mi_CurrentRange_Click);
            // 
            // mi_PriorMonth
            // 
            mi_PriorMonth.Name = "mi_PriorMonth";
            resources.ApplyResources(mi_PriorMonth, "mi_PriorMonth");
            mi_PriorMonth.Click += new System.EventHandler(mi_PriorMonth_Click);
            // 
            // mi_TwoMonthsAgoRange
            // 
            mi_TwoMonthsAgoRange.Name = "mi_TwoMonthsAgoRange";
            resources.ApplyResources(mi_TwoMonthsAgoRange, "mi_TwoMonthsAgoRange");
            mi_TwoMonthsAgoRange.Click += new System.EventHandler(mi_TwoMonthsAgoRange_Click);
            // 
            // mi_ThreeMonthsAgoRange
            // 
            mi_ThreeMonthsAgoRange.Name = "mi_ThreeMonthsAgoRange";
            resources.ApplyResources(mi_ThreeMonthsAgoRange, "mi_ThreeMonthsAgoRange");
            mi_ThreeMonthsAgoRange.Click += new System.EventHandler(mi_ThreeMonthsAgoRange_Click);
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // mi_InvoiceRange
            // 
            mi_InvoiceRange.Name = "mi_InvoiceRange";
            resources.ApplyResources(mi_InvoiceRange, "mi_InvoiceRange");
            mi_InvoiceRange.Click += new System.EventHandler(mi_InvoiceRange_Click);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // b_AddCharge
            // 
            b_AddCharge.Image = HQ.Properties.Resources.add;
            resources.ApplyResources(b_AddCharge, "b_AddCharge");
            b_AddCharge.Name = "b_AddCharge";
            b_AddCharge.Click += new System.EventHandler(b_AddCharge_Click);
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // 
            // b_Search
            // 
            b_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(b_Search, "b_Search");
            b_Search.Name = "b_Search";
            // 
            // t_Search
            // 
            t_Search.Name = "t_Search";
            resources.ApplyResources(t_Search, "t_Search");
            // 
            // toolStripSeparator7
            // 
            toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(toolStripSeparator7, "toolStripSeparator7");
            // 
            // b_ShowUnbillable
            // 
            b_ShowUnbillable.CheckOnClick = true;
            resources.ApplyResources(b_ShowUnbillable, "b_ShowUnbillable");
            b_ShowUnbillable.Name = "b_ShowUnbillable";
            b_ShowUnbillable.Click += new System.EventHandler(b_ShowUnbillable_Click);
            // 
            // b_ShowVoids
            // 
            b_ShowVoids.CheckOnClick = true;
            resources.ApplyResources(b_ShowVoids, "b_ShowVoids");
            b_ShowVoids.Name = "b_ShowVoids";
            b_ShowVoids.Click += new System.EventHandler(b_ShowVoids_Click);
            // 
            // b_ShowPaid
            // 
            b_ShowPaid.CheckOnClick = true;
            b_ShowPaid.Image = HQ.Properties.Resources.checklist;
            resources.ApplyResources(b_ShowPaid, "b_ShowPaid");
            b_ShowPaid.Name = "b_ShowPaid";
            b_ShowPaid.Click += new System.EventHandler(b_ShowPaid_Click);
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
            // 
            // b_ChargeReport
            // 
            b_ChargeReport.Image = HQ.Properties.Resources.proposal;
            resources.ApplyResources(b_ChargeReport, "b_ChargeReport");
            b_ChargeReport.Name = "b_ChargeReport";
            b_ChargeReport.Click += new System.EventHandler(b_ChargeReport_Click);
            // 
            // il_ContactButtons
            // 
            il_ContactButtons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            il_ContactButtons.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("il_ContactButtons.ImageStream");
            il_ContactButtons.TransparentColor = System.Drawing.Color.Transparent;
            il_ContactButtons.Images.SetKeyName(0, "delete.png");
            il_ContactButtons.Images.SetKeyName(1, "add.png");
            il_ContactButtons.Images.SetKeyName(2, "edit.png");
            // 
            // InvoiceMgr
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(toolStripContainer1);
            Name = "InvoiceMgr";
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(InvoiceMgr_FormClosing);
            toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            toolStripContainer1.BottomToolStripPanel.PerformLayout();
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.PerformLayout();
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            ts_Invoices.ResumeLayout(false);
            ts_Invoices.PerformLayout();
            p_Charge.ResumeLayout(false);
            tabControl1.ResumeLayout(false);
            tp_Charge.ResumeLayout(false);
            tp_Charge.PerformLayout();
            cm_ChargeDocs.ResumeLayout(false);
            tp_Invoice.ResumeLayout(false);
            tp_Contacts.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            cm_Charges.ResumeLayout(false);
            ts_Charges.ResumeLayout(false);
            ts_Charges.PerformLayout();
            ResumeLayout(false);
        }
    }
}
