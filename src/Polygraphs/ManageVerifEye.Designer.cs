using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Polygraphs
{
    partial class ManageVerifEye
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageVerifEye));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tp_Exams = new System.Windows.Forms.TabPage();
            this.lv_VEExams = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.lv_HQExams = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader31 = new System.Windows.Forms.ColumnHeader();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.b_SetID = new System.Windows.Forms.Button();
            this.tp_People = new System.Windows.Forms.TabPage();
            this.lv_People = new System.Windows.Forms.ListView();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.ms_People = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_EditPerson = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AddSubject = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CreateLink = new System.Windows.Forms.ToolStripMenuItem();
            this.label3 = new System.Windows.Forms.Label();
            this.tp_Tests = new System.Windows.Forms.TabPage();
            this.lv_Tests = new System.Windows.Forms.ListView();
            this.columnHeader16 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader15 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
            this.label4 = new System.Windows.Forms.Label();
            this.tp_CompTests = new System.Windows.Forms.TabPage();
            this.b_MoreCTests = new System.Windows.Forms.Button();
            this.lv_CTests = new System.Windows.Forms.ListView();
            this.columnHeader17 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader18 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader19 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader20 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader21 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader22 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader23 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader24 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader25 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader26 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader27 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader28 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader29 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader30 = new System.Windows.Forms.ColumnHeader();
            this.label5 = new System.Windows.Forms.Label();
            this.tp_Options = new System.Windows.Forms.TabPage();
            this.cb_Database = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tabControl1.SuspendLayout();
            this.tp_Exams.SuspendLayout();
            this.tp_People.SuspendLayout();
            this.ms_People.SuspendLayout();
            this.tp_Tests.SuspendLayout();
            this.tp_CompTests.SuspendLayout();
            this.tp_Options.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tp_Exams);
            this.tabControl1.Controls.Add(this.tp_People);
            this.tabControl1.Controls.Add(this.tp_Tests);
            this.tabControl1.Controls.Add(this.tp_CompTests);
            this.tabControl1.Controls.Add(this.tp_Options);
            this.tabControl1.Location = new System.Drawing.Point(-2, -2);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(946, 538);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tp_Exams
            // 
            this.tp_Exams.Controls.Add(this.lv_VEExams);
            this.tp_Exams.Controls.Add(this.lv_HQExams);
            this.tp_Exams.Controls.Add(this.label2);
            this.tp_Exams.Controls.Add(this.label1);
            this.tp_Exams.Controls.Add(this.b_SetID);
            this.tp_Exams.Location = new System.Drawing.Point(4, 24);
            this.tp_Exams.Name = "tp_Exams";
            this.tp_Exams.Padding = new System.Windows.Forms.Padding(3);
            this.tp_Exams.Size = new System.Drawing.Size(938, 510);
            this.tp_Exams.TabIndex = 0;
            this.tp_Exams.Text = "Exams";
            this.tp_Exams.UseVisualStyleBackColor = true;
            // 
            // lv_VEExams
            // 
            this.lv_VEExams.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lv_VEExams.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lv_VEExams.FullRowSelect = true;
            this.lv_VEExams.Location = new System.Drawing.Point(1, 26);
            this.lv_VEExams.MultiSelect = false;
            this.lv_VEExams.Name = "lv_VEExams";
            this.lv_VEExams.Size = new System.Drawing.Size(936, 285);
            this.lv_VEExams.TabIndex = 5;
            this.lv_VEExams.UseCompatibleStateImageBehavior = false;
            this.lv_VEExams.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Test Name";
            this.columnHeader1.Width = 400;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Test ID";
            this.columnHeader2.Width = 300;
            // 
            // lv_HQExams
            // 
            this.lv_HQExams.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lv_HQExams.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader5,
            this.columnHeader4,
            this.columnHeader31});
            this.lv_HQExams.FullRowSelect = true;
            this.lv_HQExams.Location = new System.Drawing.Point(1, 355);
            this.lv_HQExams.MultiSelect = false;
            this.lv_HQExams.Name = "lv_HQExams";
            this.lv_HQExams.Size = new System.Drawing.Size(936, 153);
            this.lv_HQExams.TabIndex = 8;
            this.lv_HQExams.UseCompatibleStateImageBehavior = false;
            this.lv_HQExams.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Test Type";
            this.columnHeader3.Width = 200;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "VerifEye Test Name";
            this.columnHeader5.Width = 250;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "VerifEye Test ID";
            this.columnHeader4.Width = 300;
            // 
            // columnHeader31
            // 
            this.columnHeader31.Text = "Langauge";
            this.columnHeader31.Width = 75;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(1, 337);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(141, 15);
            this.label2.TabIndex = 7;
            this.label2.Text = "HQ VerifEye Exam Types";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(1, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 15);
            this.label1.TabIndex = 6;
            this.label1.Text = "VerifEye Exam Types";
            // 
            // b_SetID
            // 
            this.b_SetID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.b_SetID.Image = ((System.Drawing.Image)(resources.GetObject("b_SetID.Image")));
            this.b_SetID.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.b_SetID.Location = new System.Drawing.Point(862, 315);
            this.b_SetID.Name = "b_SetID";
            this.b_SetID.Size = new System.Drawing.Size(75, 23);
            this.b_SetID.TabIndex = 9;
            this.b_SetID.Text = "Set ID";
            this.b_SetID.UseVisualStyleBackColor = true;
            this.b_SetID.Click += new System.EventHandler(this.b_SetID_Click);
            // 
            // tp_People
            // 
            this.tp_People.Controls.Add(this.lv_People);
            this.tp_People.Controls.Add(this.label3);
            this.tp_People.Location = new System.Drawing.Point(4, 24);
            this.tp_People.Name = "tp_People";
            this.tp_People.Padding = new System.Windows.Forms.Padding(3);
            this.tp_People.Size = new System.Drawing.Size(938, 510);
            this.tp_People.TabIndex = 1;
            this.tp_People.Text = "People";
            this.tp_People.UseVisualStyleBackColor = true;
            // 
            // lv_People
            // 
            this.lv_People.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lv_People.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader7,
            this.columnHeader8});
            this.lv_People.ContextMenuStrip = this.ms_People;
            this.lv_People.FullRowSelect = true;
            this.lv_People.Location = new System.Drawing.Point(0, 24);
            this.lv_People.MultiSelect = false;
            this.lv_People.Name = "lv_People";
            this.lv_People.Size = new System.Drawing.Size(936, 486);
            this.lv_People.TabIndex = 7;
            this.lv_People.UseCompatibleStateImageBehavior = false;
            this.lv_People.View = System.Windows.Forms.View.Details;
            this.lv_People.DoubleClick += new System.EventHandler(this.lv_People_DoubleClick);
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Name";
            this.columnHeader7.Width = 250;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Subject ID";
            this.columnHeader8.Width = 250;
            // 
            // ms_People
            // 
            this.ms_People.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_EditPerson,
            this.mi_AddSubject,
            this.mi_CreateLink});
            this.ms_People.Name = "ms_People";
            this.ms_People.Size = new System.Drawing.Size(157, 70);
            // 
            // mi_EditPerson
            // 
            this.mi_EditPerson.Name = "mi_EditPerson";
            this.mi_EditPerson.Size = new System.Drawing.Size(156, 22);
            this.mi_EditPerson.Text = "Edit Person...";
            this.mi_EditPerson.Click += new System.EventHandler(this.mi_EditPerson_Click);
            // 
            // mi_AddSubject
            // 
            this.mi_AddSubject.Name = "mi_AddSubject";
            this.mi_AddSubject.Size = new System.Drawing.Size(156, 22);
            this.mi_AddSubject.Text = "Add Subject...";
            this.mi_AddSubject.Click += new System.EventHandler(this.mi_AddSubject_Click);
            // 
            // mi_CreateLink
            // 
            this.mi_CreateLink.Name = "mi_CreateLink";
            this.mi_CreateLink.Size = new System.Drawing.Size(156, 22);
            this.mi_CreateLink.Text = "Create Test Link";
            this.mi_CreateLink.Click += new System.EventHandler(this.mi_CreateLink_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(0, 6);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 15);
            this.label3.TabIndex = 8;
            this.label3.Text = "Subjects";
            // 
            // tp_Tests
            // 
            this.tp_Tests.Controls.Add(this.lv_Tests);
            this.tp_Tests.Controls.Add(this.label4);
            this.tp_Tests.Location = new System.Drawing.Point(4, 24);
            this.tp_Tests.Name = "tp_Tests";
            this.tp_Tests.Padding = new System.Windows.Forms.Padding(3);
            this.tp_Tests.Size = new System.Drawing.Size(938, 510);
            this.tp_Tests.TabIndex = 2;
            this.tp_Tests.Text = "Queued Tests";
            this.tp_Tests.UseVisualStyleBackColor = true;
            // 
            // lv_Tests
            // 
            this.lv_Tests.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lv_Tests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader16,
            this.columnHeader6,
            this.columnHeader9,
            this.columnHeader15,
            this.columnHeader10,
            this.columnHeader11,
            this.columnHeader12,
            this.columnHeader13,
            this.columnHeader14});
            this.lv_Tests.FullRowSelect = true;
            this.lv_Tests.Location = new System.Drawing.Point(1, 21);
            this.lv_Tests.MultiSelect = false;
            this.lv_Tests.Name = "lv_Tests";
            this.lv_Tests.Size = new System.Drawing.Size(936, 486);
            this.lv_Tests.TabIndex = 9;
            this.lv_Tests.UseCompatibleStateImageBehavior = false;
            this.lv_Tests.View = System.Windows.Forms.View.Details;
            this.lv_Tests.DoubleClick += new System.EventHandler(this.lv_Tests_DoubleClick);
            // 
            // columnHeader16
            // 
            this.columnHeader16.Text = "Date";
            this.columnHeader16.Width = 75;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Name";
            this.columnHeader6.Width = 250;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "Subject ID";
            this.columnHeader9.Width = 250;
            // 
            // columnHeader15
            // 
            this.columnHeader15.Text = "Exam Name";
            this.columnHeader15.Width = 200;
            // 
            // columnHeader10
            // 
            this.columnHeader10.Text = "Exam ID";
            // 
            // columnHeader11
            // 
            this.columnHeader11.Text = "Template ID";
            // 
            // columnHeader12
            // 
            this.columnHeader12.Text = "URL";
            // 
            // columnHeader13
            // 
            this.columnHeader13.Text = "Status";
            // 
            // columnHeader14
            // 
            this.columnHeader14.Text = "Step";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label4.Location = new System.Drawing.Point(1, 3);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(131, 15);
            this.label4.TabIndex = 10;
            this.label4.Text = "VerifEye Queued Tests";
            // 
            // tp_CompTests
            // 
            this.tp_CompTests.Controls.Add(this.b_MoreCTests);
            this.tp_CompTests.Controls.Add(this.lv_CTests);
            this.tp_CompTests.Controls.Add(this.label5);
            this.tp_CompTests.Location = new System.Drawing.Point(4, 24);
            this.tp_CompTests.Name = "tp_CompTests";
            this.tp_CompTests.Padding = new System.Windows.Forms.Padding(3);
            this.tp_CompTests.Size = new System.Drawing.Size(938, 510);
            this.tp_CompTests.TabIndex = 3;
            this.tp_CompTests.Text = "Completed Tests";
            this.tp_CompTests.UseVisualStyleBackColor = true;
            // 
            // b_MoreCTests
            // 
            this.b_MoreCTests.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.b_MoreCTests.Enabled = false;
            this.b_MoreCTests.Location = new System.Drawing.Point(3, 484);
            this.b_MoreCTests.Name = "b_MoreCTests";
            this.b_MoreCTests.Size = new System.Drawing.Size(75, 23);
            this.b_MoreCTests.TabIndex = 13;
            this.b_MoreCTests.Text = "More...";
            this.b_MoreCTests.UseVisualStyleBackColor = true;
            this.b_MoreCTests.Click += new System.EventHandler(this.b_MoreCTests_Click);
            // 
            // lv_CTests
            // 
            this.lv_CTests.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lv_CTests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader17,
            this.columnHeader18,
            this.columnHeader19,
            this.columnHeader20,
            this.columnHeader21,
            this.columnHeader22,
            this.columnHeader23,
            this.columnHeader24,
            this.columnHeader25,
            this.columnHeader26,
            this.columnHeader27,
            this.columnHeader28,
            this.columnHeader29,
            this.columnHeader30});
            this.lv_CTests.FullRowSelect = true;
            this.lv_CTests.Location = new System.Drawing.Point(1, 21);
            this.lv_CTests.MultiSelect = false;
            this.lv_CTests.Name = "lv_CTests";
            this.lv_CTests.Size = new System.Drawing.Size(936, 457);
            this.lv_CTests.TabIndex = 11;
            this.lv_CTests.UseCompatibleStateImageBehavior = false;
            this.lv_CTests.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader17
            // 
            this.columnHeader17.Text = "Date";
            this.columnHeader17.Width = 75;
            // 
            // columnHeader18
            // 
            this.columnHeader18.Text = "Name";
            this.columnHeader18.Width = 250;
            // 
            // columnHeader19
            // 
            this.columnHeader19.Text = "Subject ID";
            this.columnHeader19.Width = 250;
            // 
            // columnHeader20
            // 
            this.columnHeader20.Text = "Exam Name";
            this.columnHeader20.Width = 200;
            // 
            // columnHeader21
            // 
            this.columnHeader21.Text = "Exam ID";
            // 
            // columnHeader22
            // 
            this.columnHeader22.Text = "Template ID";
            // 
            // columnHeader23
            // 
            this.columnHeader23.Text = "R1";
            // 
            // columnHeader24
            // 
            this.columnHeader24.Text = "R2";
            // 
            // columnHeader25
            // 
            this.columnHeader25.Text = "R3";
            // 
            // columnHeader26
            // 
            this.columnHeader26.Text = "R4";
            // 
            // columnHeader27
            // 
            this.columnHeader27.Text = "Score R1";
            // 
            // columnHeader28
            // 
            this.columnHeader28.Text = "Score R2";
            // 
            // columnHeader29
            // 
            this.columnHeader29.Text = "Score R3";
            // 
            // columnHeader30
            // 
            this.columnHeader30.Text = "Score R4";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label5.Location = new System.Drawing.Point(1, 3);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(131, 15);
            this.label5.TabIndex = 12;
            this.label5.Text = "VerifEye Queued Tests";
            // 
            // tp_Options
            // 
            this.tp_Options.Controls.Add(this.cb_Database);
            this.tp_Options.Controls.Add(this.label6);
            this.tp_Options.Location = new System.Drawing.Point(4, 24);
            this.tp_Options.Name = "tp_Options";
            this.tp_Options.Padding = new System.Windows.Forms.Padding(3);
            this.tp_Options.Size = new System.Drawing.Size(938, 510);
            this.tp_Options.TabIndex = 4;
            this.tp_Options.Text = "Options";
            this.tp_Options.UseVisualStyleBackColor = true;
            // 
            // cb_Database
            // 
            this.cb_Database.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Database.FormattingEnabled = true;
            this.cb_Database.Items.AddRange(new object[] {
            "Production",
            "Development"});
            this.cb_Database.Location = new System.Drawing.Point(134, 15);
            this.cb_Database.Name = "cb_Database";
            this.cb_Database.Size = new System.Drawing.Size(181, 23);
            this.cb_Database.TabIndex = 1;
            this.cb_Database.SelectedIndexChanged += new System.EventHandler(this.cb_Database_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.label6.Location = new System.Drawing.Point(6, 18);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(113, 15);
            this.label6.TabIndex = 0;
            this.label6.Text = "Converus Database";
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Down.png");
            // 
            // ManageVerifEye
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(943, 533);
            this.Controls.Add(this.tabControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManageVerifEye";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Manage VerifEye";
            this.tabControl1.ResumeLayout(false);
            this.tp_Exams.ResumeLayout(false);
            this.tp_Exams.PerformLayout();
            this.tp_People.ResumeLayout(false);
            this.tp_People.PerformLayout();
            this.ms_People.ResumeLayout(false);
            this.tp_Tests.ResumeLayout(false);
            this.tp_Tests.PerformLayout();
            this.tp_CompTests.ResumeLayout(false);
            this.tp_CompTests.PerformLayout();
            this.tp_Options.ResumeLayout(false);
            this.tp_Options.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private TabControl tabControl1;
        private TabPage tp_Exams;
        private ListView lv_VEExams;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ListView lv_HQExams;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader4;
        private Label label2;
        private Label label1;
        private Button b_SetID;
        private TabPage tp_People;
        private ImageList imageList1;
        private ListView lv_People;
        private ColumnHeader columnHeader7;
        private ColumnHeader columnHeader8;
        private Label label3;
        private ContextMenuStrip ms_People;
        private ToolStripMenuItem mi_EditPerson;
        private ToolStripMenuItem mi_AddSubject;
        private TabPage tp_Tests;
        private ListView lv_Tests;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader9;
        private Label label4;
        private ColumnHeader columnHeader15;
        private ColumnHeader columnHeader10;
        private ColumnHeader columnHeader11;
        private ColumnHeader columnHeader12;
        private ColumnHeader columnHeader13;
        private ColumnHeader columnHeader14;
        private ColumnHeader columnHeader16;
        private TabPage tp_CompTests;
        private ListView lv_CTests;
        private ColumnHeader columnHeader17;
        private ColumnHeader columnHeader18;
        private ColumnHeader columnHeader19;
        private ColumnHeader columnHeader20;
        private ColumnHeader columnHeader21;
        private ColumnHeader columnHeader22;
        private ColumnHeader columnHeader23;
        private ColumnHeader columnHeader24;
        private ColumnHeader columnHeader25;
        private Label label5;
        private Button b_MoreCTests;
        private ColumnHeader columnHeader26;
        private ColumnHeader columnHeader27;
        private ColumnHeader columnHeader28;
        private ColumnHeader columnHeader29;
        private ColumnHeader columnHeader30;
        private ToolStripMenuItem mi_CreateLink;
        private TabPage tp_Options;
        private ComboBox cb_Database;
        private Label label6;
        private ColumnHeader columnHeader31;
    }
}
