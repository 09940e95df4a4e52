/*
 * Builds the form's vacancy tree, applicant list, option panels and toolbars, and wires their
 * events to handlers.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Security.Principal;


namespace HQ.HR
{
    public partial class AppProgress : Form
    {
        /// <summary>
        /// Layout stays suspended until every control is configured, so it is not redone for each
        /// change.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppProgress));
            toolStripContainer1 = new ToolStripContainer();
            tc_General = new TabControl();
            tabPage1 = new TabPage();
            p_Applicants = new Panel();
            l_VacComments = new Label();
            c_IgnoreReqs = new CheckBox();
            lv_Applicants = new ListView();
            ch_LastName = new ColumnHeader();
            ch_FirstName = new ColumnHeader();
            ch_Age = new ColumnHeader();
            ch_DOB = new ColumnHeader();
            ch_Distance = new ColumnHeader();
            ch_Zip = new ColumnHeader();
            ch_AppDate = new ColumnHeader();
            ch_LastNote = new ColumnHeader();
            ch_AssignedHours = new ColumnHeader();
            t_SearchApplicants = new TextBox();
            c_ShowDenied = new CheckBox();
            c_ShowExpired = new CheckBox();
            b_ShowAppMap = new Button();
            p_Vacancies = new Panel();
            tv_Vacancies = new TreeView();
            cm_Vacancies = new ContextMenuStrip(components);
            mi_EditVacancy = new ToolStripMenuItem();
            mi_SplitVacancy = new ToolStripMenuItem();
            mi_DeleteVacancy = new ToolStripMenuItem();
            il_Vacancies = new ImageList(components);
            b_MapAllSites = new Button();
            b_ShowSiteMap = new Button();
            p_Options = new Panel();
            p_Groups = new Panel();
            c_ShowGroups = new CheckBox();
            p_Receivables = new Panel();
            c_ShowReceivables = new CheckBox();
            p_Common = new Panel();
            c_ShowAssignedHours = new CheckBox();
            c_ShowLastNote = new CheckBox();
            c_ShowAppDate = new CheckBox();
            c_ShowZip = new CheckBox();
            c_ShowDistance = new CheckBox();
            c_ShowDOB = new CheckBox();
            c_ShowAge = new CheckBox();
            p_Auths = new Panel();
            c_ShowAuths = new CheckBox();
            p_Skills = new Panel();
            c_ShowSkills = new CheckBox();
            p_Licenses = new Panel();
            c_ShowLicenses = new CheckBox();
            p_Academy = new Panel();
            c_ShowAcademy = new CheckBox();
            p_Fringe = new Panel();
            c_ShowFringe = new CheckBox();
            p_SiteDetails = new Panel();
            groupBox2 = new GroupBox();
            c_OverideDiv = new CheckBox();
            b_OverrideDiv = new Button();
            lv_Reqs = new ListView();
            columnHeader1 = new ColumnHeader();
            groupBox3 = new GroupBox();
            l_Hours = new Label();
            label7 = new Label();
            l_EndDate = new Label();
            l_StartDate = new Label();
            l_End = new Label();
            l_Start = new Label();
            l_DOW = new Label();
            label10 = new Label();
            l_ShiftComments = new Label();
            label13 = new Label();
            l_ShiftUniform = new Label();
            label12 = new Label();
            label8 = new Label();
            label6 = new Label();
            groupBox1 = new GroupBox();
            label1 = new Label();
            l_SitePIN = new Label();
            l_SiteComments = new Label();
            l_PostLoc = new Label();
            l_PostPIN = new Label();
            l_Client = new Label();
            l_Contract = new Label();
            label5 = new Label();
            label4 = new Label();
            label3 = new Label();
            label2 = new Label();
            ts_Support = new ToolStrip();
            b_Edit = new ToolStripButton();
            b_CallNotes = new ToolStripButton();
            b_NotePad = new ToolStripButton();
            b_Documents = new ToolStripButton();
            toolStripSeparator4 = new ToolStripSeparator();
            b_DefineAltAuths = new ToolStripButton();
            b_Divisions = new ToolStripDropDownButton();
            ts_Group = new ToolStrip();
            tb_AddPeople = new ToolStripButton();
            b_AddPhantom = new ToolStripButton();
            tb_RemovePeople = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            tb_Edit = new ToolStripButton();
            b_PrintMenu = new ToolStripDropDownButton();
            mi_PrintGroup = new ToolStripMenuItem();
            mi_PrintLabels = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            toolStripDropDownButton1 = new ToolStripDropDownButton();
            customFieldsToolStripMenuItem = new ToolStripMenuItem();
            groupOPtionsToolStripMenuItem = new ToolStripMenuItem();
            selectGroupsToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            mi_LinkPhantoms = new ToolStripMenuItem();
            b_EditPerson = new ToolStripButton();
            b_Archive = new ToolStripButton();
            ts_HR = new ToolStrip();
            b_Assign = new ToolStripButton();
            b_Disqualify = new ToolStripButton();
            toolStripSeparator5 = new ToolStripSeparator();
            b_ReviewApp = new ToolStripButton();
            b_Tests = new ToolStripButton();
            b_Checklist = new ToolStripButton();
            b_HireRequest = new ToolStripButton();
            toolStripSeparator6 = new ToolStripSeparator();
            b_Hire = new ToolStripButton();
            b_Deny = new ToolStripButton();
            BottomToolStripPanel = new ToolStripPanel();
            TopToolStripPanel = new ToolStripPanel();
            RightToolStripPanel = new ToolStripPanel();
            LeftToolStripPanel = new ToolStripPanel();
            ContentPanel = new ToolStripContentPanel();
            editClassLicenseMapToolStripMenuItem = new ToolStripMenuItem();
            editAuthorizationProxiesToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripMenuItem();
            toolStripMenuItem3 = new ToolStripMenuItem();
            menuStrip1 = new MenuStrip();
            toolStripMenuItem1 = new ToolStripMenuItem();
            mi_Overrides = new ToolStripMenuItem();
            mi_SelectGroups = new ToolStripMenuItem();
            mi_VacancyList = new ToolStripMenuItem();
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.TopToolStripPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            tc_General.SuspendLayout();
            tabPage1.SuspendLayout();
            p_Applicants.SuspendLayout();
            p_Vacancies.SuspendLayout();
            cm_Vacancies.SuspendLayout();
            p_Options.SuspendLayout();
            p_Groups.SuspendLayout();
            p_Receivables.SuspendLayout();
            p_Common.SuspendLayout();
            p_Auths.SuspendLayout();
            p_Skills.SuspendLayout();
            p_Licenses.SuspendLayout();
            p_Academy.SuspendLayout();
            p_Fringe.SuspendLayout();
            p_SiteDetails.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox1.SuspendLayout();
            ts_Support.SuspendLayout();
            ts_Group.SuspendLayout();
            ts_HR.SuspendLayout();
            menuStrip1.SuspendLayout();
            SuspendLayout();
            
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            resources.ApplyResources(toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            // 
            // toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources(toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            toolStripContainer1.ContentPanel.Controls.Add(tc_General);
            // 
            // toolStripContainer1.LeftToolStripPanel
            // 
            resources.ApplyResources(toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.RightToolStripPanel
            // 
            resources.ApplyResources(toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            resources.ApplyResources(toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            toolStripContainer1.TopToolStripPanel.Controls.Add(ts_Support);
            toolStripContainer1.TopToolStripPanel.Controls.Add(ts_HR);
            toolStripContainer1.TopToolStripPanel.Controls.Add(ts_Group);
            // 
            // tc_General
            // 
            resources.ApplyResources(tc_General, "tc_General");
            tc_General.Controls.Add(tabPage1);
            tc_General.Name = "tc_General";
            tc_General.SelectedIndex = 0;
            tc_General.SelectedIndexChanged += new EventHandler(tc_General_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Controls.Add(p_Applicants);
            tabPage1.Controls.Add(p_Vacancies);
            tabPage1.Controls.Add(p_Options);
            tabPage1.Controls.Add(p_SiteDetails);
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // p_Applicants
            // 
            resources.ApplyResources(p_Applicants, "p_Applicants");
            p_Applicants.Controls.Add(l_VacComments);
            p_Applicants.Controls.Add(c_IgnoreReqs);
            p_Applicants.Controls.Add(lv_Applicants);
            p_Applicants.Controls.Add(t_SearchApplicants);
            p_Applicants.Controls.Add(c_ShowDenied);
            p_Applicants.Controls.Add(c_ShowExpired);
            p_Applicants.Controls.Add(b_ShowAppMap);
            p_Applicants.Name = "p_Applicants";
            // 
            // l_VacComments
            // 
            resources.ApplyResources(l_VacComments, "l_VacComments");
            l_VacComments.BorderStyle = BorderStyle.Fixed3D;
            l_VacComments.ForeColor = System.Drawing.Color.FromArgb(0, 192, 0);
            l_VacComments.Name = "l_VacComments";
            // 
            // c_IgnoreReqs
            // 
            resources.ApplyResources(c_IgnoreReqs, "c_IgnoreReqs");
            c_IgnoreReqs.Name = "c_IgnoreReqs";
            c_IgnoreReqs.UseVisualStyleBackColor = true;
            c_IgnoreReqs.CheckedChanged += new EventHandler(c_IgnoreReqs_CheckedChanged);
            // 
            // lv_Applicants
            // 
            resources.ApplyResources(lv_Applicants, "lv_Applicants");
            lv_Applicants.Columns.AddRange(new ColumnHeader[] {
            ch_LastName,
            ch_FirstName,
            ch_Age,
            ch_DOB,
            ch_Distance,
            ch_Zip,
            ch_AppDate,
            ch_LastNote,
            ch_AssignedHours});
            lv_Applicants.FullRowSelect = true;
            lv_Applicants.GridLines = true;
            lv_Applicants.MultiSelect = false;
            lv_Applicants.Name = "lv_Applicants";
            lv_Applicants.ShowItemToolTips = true;
            lv_Applicants.UseCompatibleStateImageBehavior = false;
            lv_Applicants.View = View.Details;
            lv_Applicants.SelectedIndexChanged += new EventHandler(lv_Applicants_SelectedIndexChanged);
            // 
            // ch_LastName
            // 
            resources.ApplyResources(ch_LastName, "ch_LastName");
            // 
            // ch_FirstName
            // 
            resources.ApplyResources(ch_FirstName, "ch_FirstName");
            // 
            // ch_Age
            // 
            resources.ApplyResources(ch_Age, "ch_Age");
            // 
            // ch_DOB
            // 
            resources.ApplyResources(ch_DOB, "ch_DOB");
            // 
            // ch_Distance
            // 
            resources.ApplyResources(ch_Distance, "ch_Distance");
            // 
            // ch_Zip
            // 
            resources.ApplyResources(ch_Zip, "ch_Zip");
            // 
            // ch_AppDate
            // 
            resources.ApplyResources(ch_AppDate, "ch_AppDate");
            // 
            // ch_LastNote
            // 
            resources.ApplyResources(ch_LastNote, "ch_LastNote");
            // 
            // ch_AssignedHours
            // 
            resources.ApplyResources(ch_AssignedHours, "ch_AssignedHours");
            // 
            // t_SearchApplicants
            // 
            resources.ApplyResources(t_SearchApplicants, "t_SearchApplicants");
            t_SearchApplicants.Name = "t_SearchApplicants";
            // 
            // c_ShowDenied
            // 
            resources.ApplyResources(c_ShowDenied, "c_ShowDenied");
            c_ShowDenied.Name = "c_ShowDenied";
            c_ShowDenied.UseVisualStyleBackColor = true;
            c_ShowDenied.CheckedChanged += new EventHandler(c_ShowDenied_CheckedChanged);
            // 
            // c_ShowExpired
            // 
            resources.ApplyResources(c_ShowExpired, "c_ShowExpired");
            c_ShowExpired.Name = "c_ShowExpired";
            c_ShowExpired.UseVisualStyleBackColor = true;
            c_ShowExpired.CheckedChanged += new EventHandler(c_ShowExpired_CheckedChanged);
            // 
            // b_ShowAppMap
            // 
            resources.ApplyResources(b_ShowAppMap, "b_ShowAppMap");
            b_ShowAppMap.Name = "b_ShowAppMap";
            b_ShowAppMap.UseVisualStyleBackColor = true;
            b_ShowAppMap.Click += new EventHandler(b_ShowAppMap_Click);
            // 
            // p_Vacancies
            // 
            resources.ApplyResources(p_Vacancies, "p_Vacancies");
            p_Vacancies.Controls.Add(tv_Vacancies);
            p_Vacancies.Controls.Add(b_MapAllSites);
            p_Vacancies.Controls.Add(b_ShowSiteMap);
            p_Vacancies.Name = "p_Vacancies";
            // 
            // tv_Vacancies
            // 
            resources.ApplyResources(tv_Vacancies, "tv_Vacancies");
            tv_Vacancies.ContextMenuStrip = cm_Vacancies;
            tv_Vacancies.FullRowSelect = true;
            tv_Vacancies.HideSelection = false;
            tv_Vacancies.ImageList = il_Vacancies;
            tv_Vacancies.Name = "tv_Vacancies";
            tv_Vacancies.Nodes.AddRange(new TreeNode[] {
            ((TreeNode)(resources.GetObject("tv_Vacancies.Nodes"))),
            ((TreeNode)(resources.GetObject("tv_Vacancies.Nodes1")))});
            tv_Vacancies.AfterSelect += new TreeViewEventHandler(tv_Vacancies_AfterSelect);
            // 
            // cm_Vacancies
            // 
            resources.ApplyResources(cm_Vacancies, "cm_Vacancies");
            cm_Vacancies.Items.AddRange(new ToolStripItem[] {
            mi_EditVacancy,
            mi_SplitVacancy,
            mi_DeleteVacancy});
            cm_Vacancies.Name = "cm_Vacancies";
            // 
            // mi_EditVacancy
            // 
            resources.ApplyResources(mi_EditVacancy, "mi_EditVacancy");
            mi_EditVacancy.Name = "mi_EditVacancy";
            mi_EditVacancy.Click += new EventHandler(mi_EditVacancy_Click);
            // 
            // mi_SplitVacancy
            // 
            resources.ApplyResources(mi_SplitVacancy, "mi_SplitVacancy");
            mi_SplitVacancy.Name = "mi_SplitVacancy";
            mi_SplitVacancy.Click += new EventHandler(mi_SplitVacancy_Click);
            // 
            // mi_DeleteVacancy
            // 
            resources.ApplyResources(mi_DeleteVacancy, "mi_DeleteVacancy");
            mi_DeleteVacancy.Name = "mi_DeleteVacancy";
            mi_DeleteVacancy.Click += new EventHandler(mi_DeleteVacancy_Click);
            // 
            // il_Vacancies
            // 
            il_Vacancies.ColorDepth = ColorDepth.Depth8Bit;
            il_Vacancies.ImageStream = ((ImageListStreamer)(resources.GetObject("il_Vacancies.ImageStream")));
            il_Vacancies.TransparentColor = Color.Transparent;
            il_Vacancies.Images.SetKeyName(0, "site.png");
            il_Vacancies.Images.SetKeyName(1, "report.png");
            il_Vacancies.Images.SetKeyName(2, "alert.png");
            il_Vacancies.Images.SetKeyName(3, "hotlist.png");
            il_Vacancies.Images.SetKeyName(4, "add.png");
            il_Vacancies.Images.SetKeyName(5, "user.png");
            il_Vacancies.Images.SetKeyName(6, "users.png");
            // 
            // b_MapAllSites
            // 
            resources.ApplyResources(b_MapAllSites, "b_MapAllSites");
            b_MapAllSites.Name = "b_MapAllSites";
            b_MapAllSites.UseVisualStyleBackColor = true;
            b_MapAllSites.Click += b_MapAllSites_Click;
            // 
            // b_ShowSiteMap
            // 
            resources.ApplyResources(b_ShowSiteMap, "b_ShowSiteMap");
            b_ShowSiteMap.Name = "b_ShowSiteMap";
            b_ShowSiteMap.UseVisualStyleBackColor = true;
            b_ShowSiteMap.Click += b_ShowSiteMap_Click;
            // 
            // p_Options
            // 
            resources.ApplyResources(p_Options, "p_Options");
            p_Options.Controls.Add(p_Groups);
            p_Options.Controls.Add(p_Receivables);
            p_Options.Controls.Add(p_Common);
            p_Options.Controls.Add(p_Auths);
            p_Options.Controls.Add(p_Skills);
            p_Options.Controls.Add(p_Licenses);
            p_Options.Controls.Add(p_Academy);
            p_Options.Controls.Add(p_Fringe);
            p_Options.Name = "p_Options";
            // 
            // p_Groups
            // 
            resources.ApplyResources(p_Groups, "p_Groups");
            p_Groups.BorderStyle = BorderStyle.FixedSingle;
            p_Groups.Controls.Add(c_ShowGroups);
            p_Groups.Name = "p_Groups";
            // 
            // c_ShowGroups
            // 
            resources.ApplyResources(c_ShowGroups, "c_ShowGroups");
            c_ShowGroups.Name = "c_ShowGroups";
            c_ShowGroups.UseVisualStyleBackColor = true;
            c_ShowGroups.CheckedChanged += new EventHandler(c_ShowGroups_CheckedChanged);
            // 
            // p_Receivables
            // 
            resources.ApplyResources(p_Receivables, "p_Receivables");
            p_Receivables.BorderStyle = BorderStyle.FixedSingle;
            p_Receivables.Controls.Add(c_ShowReceivables);
            p_Receivables.Name = "p_Receivables";
            // 
            // c_ShowReceivables
            // 
            resources.ApplyResources(c_ShowReceivables, "c_ShowReceivables");
            c_ShowReceivables.Name = "c_ShowReceivables";
            c_ShowReceivables.UseVisualStyleBackColor = true;
            c_ShowReceivables.CheckedChanged += new EventHandler(c_ShowReceivables_CheckedChanged);
            // 
            // p_Common
            // 
            resources.ApplyResources(p_Common, "p_Common");
            p_Common.BorderStyle = BorderStyle.FixedSingle;
            p_Common.Controls.Add(c_ShowAssignedHours);
            p_Common.Controls.Add(c_ShowLastNote);
            p_Common.Controls.Add(c_ShowAppDate);
            p_Common.Controls.Add(c_ShowZip);
            p_Common.Controls.Add(c_ShowDistance);
            p_Common.Controls.Add(c_ShowDOB);
            p_Common.Controls.Add(c_ShowAge);
            p_Common.Name = "p_Common";
            // 
            // c_ShowAssignedHours
            // 
            resources.ApplyResources(c_ShowAssignedHours, "c_ShowAssignedHours");
            c_ShowAssignedHours.Name = "c_ShowAssignedHours";
            c_ShowAssignedHours.UseVisualStyleBackColor = true;
            c_ShowAssignedHours.CheckedChanged += new EventHandler(c_ShowAssignedHours_CheckedChanged);
            // 
            // c_ShowLastNote
            // 
            resources.ApplyResources(c_ShowLastNote, "c_ShowLastNote");
            c_ShowLastNote.Name = "c_ShowLastNote";
            c_ShowLastNote.UseVisualStyleBackColor = true;
            c_ShowLastNote.CheckedChanged += new EventHandler(c_ShowLastNote_CheckedChanged);
            // 
            // c_ShowAppDate
            // 
            resources.ApplyResources(c_ShowAppDate, "c_ShowAppDate");
            c_ShowAppDate.Name = "c_ShowAppDate";
            c_ShowAppDate.UseVisualStyleBackColor = true;
            c_ShowAppDate.CheckedChanged += new EventHandler(c_AppDate_CheckedChanged);
            // 
            // c_ShowZip
            // 
            resources.ApplyResources(c_ShowZip, "c_ShowZip");
            c_ShowZip.Name = "c_ShowZip";
            c_ShowZip.UseVisualStyleBackColor = true;
            c_ShowZip.CheckedChanged += new EventHandler(c_ShowZip_CheckedChanged);
            // 
            // c_ShowDistance
            // 
            resources.ApplyResources(c_ShowDistance, "c_ShowDistance");
            c_ShowDistance.Name = "c_ShowDistance";
            c_ShowDistance.UseVisualStyleBackColor = true;
            c_ShowDistance.CheckedChanged += new EventHandler(c_ShowDistance_CheckedChanged);
            // 
            // c_ShowDOB
            // 
            resources.ApplyResources(c_ShowDOB, "c_ShowDOB");
            c_ShowDOB.Name = "c_ShowDOB";
            c_ShowDOB.UseVisualStyleBackColor = true;
            c_ShowDOB.CheckedChanged += new EventHandler(c_ShowDOB_CheckedChanged);
            // 
            // c_ShowAge
            // 
            resources.ApplyResources(c_ShowAge, "c_ShowAge");
            c_ShowAge.Name = "c_ShowAge";
            c_ShowAge.UseVisualStyleBackColor = true;
            c_ShowAge.CheckedChanged += new EventHandler(c_ShowAge_CheckedChanged);
            // 
            // p_Auths
            // 
            resources.ApplyResources(p_Auths, "p_Auths");
            p_Auths.BorderStyle = BorderStyle.FixedSingle;
            p_Auths.Controls.Add(c_ShowAuths);
            p_Auths.Name = "p_Auths";
            // 
            // c_ShowAuths
            // 
            resources.ApplyResources(c_ShowAuths, "c_ShowAuths");
            c_ShowAuths.Name = "c_ShowAuths";
            c_ShowAuths.UseVisualStyleBackColor = true;
            c_ShowAuths.CheckedChanged += new EventHandler(c_ShowAuths_CheckedChanged);
            // 
            // p_Skills
            // 
            resources.ApplyResources(p_Skills, "p_Skills");
            p_Skills.BorderStyle = BorderStyle.FixedSingle;
            p_Skills.Controls.Add(c_ShowSkills);
            p_Skills.Name = "p_Skills";
            // 
            // c_ShowSkills
            // 
            resources.ApplyResources(c_ShowSkills, "c_ShowSkills");
            c_ShowSkills.Name = "c_ShowSkills";
            c_ShowSkills.UseVisualStyleBackColor = true;
            c_ShowSkills.CheckedChanged += new EventHandler(c_ShowSkills_CheckedChanged);
            // 
            // p_Licenses
            // 
            resources.ApplyResources(p_Licenses, "p_Licenses");
            p_Licenses.BackColor = System.Drawing.Color.FromArgb(236, 255, 255);
            p_Licenses.BorderStyle = BorderStyle.FixedSingle;
            p_Licenses.Controls.Add(c_ShowLicenses);
            p_Licenses.Name = "p_Licenses";
            // 
            // c_ShowLicenses
            // 
            resources.ApplyResources(c_ShowLicenses, "c_ShowLicenses");
            c_ShowLicenses.Name = "c_ShowLicenses";
            c_ShowLicenses.UseVisualStyleBackColor = true;
            c_ShowLicenses.CheckedChanged += new EventHandler(c_ShowLicenses_CheckedChanged);
            // 
            // p_Academy
            // 
            resources.ApplyResources(p_Academy, "p_Academy");
            p_Academy.BorderStyle = BorderStyle.FixedSingle;
            p_Academy.Controls.Add(c_ShowAcademy);
            p_Academy.Name = "p_Academy";
            // 
            // c_ShowAcademy
            // 
            resources.ApplyResources(c_ShowAcademy, "c_ShowAcademy");
            c_ShowAcademy.Name = "c_ShowAcademy";
            c_ShowAcademy.UseVisualStyleBackColor = true;
            c_ShowAcademy.CheckedChanged += new EventHandler(c_ShowAcademy_CheckedChanged);
            // 
            // p_Fringe
            // 
            resources.ApplyResources(p_Fringe, "p_Fringe");
            p_Fringe.BackColor = System.Drawing.Color.FromArgb(236, 255, 255);
            p_Fringe.BorderStyle = BorderStyle.FixedSingle;
            p_Fringe.Controls.Add(c_ShowFringe);
            p_Fringe.Name = "p_Fringe";
            // 
            // c_ShowFringe
            // 
            resources.ApplyResources(c_ShowFringe, "c_ShowFringe");
            c_ShowFringe.Checked = true;
            c_ShowFringe.CheckState = CheckState.Checked;
            c_ShowFringe.Name = "c_ShowFringe";
            c_ShowFringe.UseVisualStyleBackColor = true;
            c_ShowFringe.CheckedChanged += new EventHandler(c_ShowFringe_CheckedChanged);
            // 
            // p_SiteDetails
            // 
            resources.ApplyResources(p_SiteDetails, "p_SiteDetails");
            p_SiteDetails.Controls.Add(groupBox2);
            p_SiteDetails.Controls.Add(groupBox3);
            p_SiteDetails.Controls.Add(groupBox1);
            p_SiteDetails.Name = "p_SiteDetails";
            // 
            // groupBox2
            // 
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.Controls.Add(c_OverideDiv);
            groupBox2.Controls.Add(b_OverrideDiv);
            groupBox2.Controls.Add(lv_Reqs);
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // c_OverideDiv
            // 
            resources.ApplyResources(c_OverideDiv, "c_OverideDiv");
            c_OverideDiv.Name = "c_OverideDiv";
            c_OverideDiv.UseVisualStyleBackColor = true;
            c_OverideDiv.CheckedChanged += new EventHandler(c_OverideDiv_CheckedChanged);
            // 
            // b_OverrideDiv
            // 
            resources.ApplyResources(b_OverrideDiv, "b_OverrideDiv");
            b_OverrideDiv.Name = "b_OverrideDiv";
            b_OverrideDiv.UseVisualStyleBackColor = true;
            b_OverrideDiv.Click += new EventHandler(b_OverrideDiv_Click);
            // 
            // lv_Reqs
            // 
            resources.ApplyResources(lv_Reqs, "lv_Reqs");
            lv_Reqs.Columns.AddRange(new ColumnHeader[] {
            columnHeader1});
            lv_Reqs.FullRowSelect = true;
            lv_Reqs.MultiSelect = false;
            lv_Reqs.Name = "lv_Reqs";
            lv_Reqs.UseCompatibleStateImageBehavior = false;
            lv_Reqs.View = View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // groupBox3
            // 
            resources.ApplyResources(groupBox3, "groupBox3");
            groupBox3.Controls.Add(l_Hours);
            groupBox3.Controls.Add(label7);
            groupBox3.Controls.Add(l_EndDate);
            groupBox3.Controls.Add(l_StartDate);
            groupBox3.Controls.Add(l_End);
            groupBox3.Controls.Add(l_Start);
            groupBox3.Controls.Add(l_DOW);
            groupBox3.Controls.Add(label10);
            groupBox3.Controls.Add(l_ShiftComments);
            groupBox3.Controls.Add(label13);
            groupBox3.Controls.Add(l_ShiftUniform);
            groupBox3.Controls.Add(label12);
            groupBox3.Controls.Add(label8);
            groupBox3.Controls.Add(label6);
            groupBox3.Name = "groupBox3";
            groupBox3.TabStop = false;
            // 
            // l_Hours
            // 
            resources.ApplyResources(l_Hours, "l_Hours");
            l_Hours.Name = "l_Hours";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // l_EndDate
            // 
            resources.ApplyResources(l_EndDate, "l_EndDate");
            l_EndDate.Name = "l_EndDate";
            // 
            // l_StartDate
            // 
            resources.ApplyResources(l_StartDate, "l_StartDate");
            l_StartDate.Name = "l_StartDate";
            // 
            // l_End
            // 
            resources.ApplyResources(l_End, "l_End");
            l_End.Name = "l_End";
            // 
            // l_Start
            // 
            resources.ApplyResources(l_Start, "l_Start");
            l_Start.Name = "l_Start";
            // 
            // l_DOW
            // 
            resources.ApplyResources(l_DOW, "l_DOW");
            l_DOW.Name = "l_DOW";
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // l_ShiftComments
            // 
            resources.ApplyResources(l_ShiftComments, "l_ShiftComments");
            l_ShiftComments.Name = "l_ShiftComments";
            // 
            // label13
            // 
            resources.ApplyResources(label13, "label13");
            label13.Name = "label13";
            // 
            // l_ShiftUniform
            // 
            resources.ApplyResources(l_ShiftUniform, "l_ShiftUniform");
            l_ShiftUniform.AutoEllipsis = true;
            l_ShiftUniform.Name = "l_ShiftUniform";
            // 
            // label12
            // 
            resources.ApplyResources(label12, "label12");
            label12.Name = "label12";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(l_SitePIN);
            groupBox1.Controls.Add(l_SiteComments);
            groupBox1.Controls.Add(l_PostLoc);
            groupBox1.Controls.Add(l_PostPIN);
            groupBox1.Controls.Add(l_Client);
            groupBox1.Controls.Add(l_Contract);
            groupBox1.Controls.Add(label5);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(label2);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // l_SitePIN
            // 
            resources.ApplyResources(l_SitePIN, "l_SitePIN");
            l_SitePIN.Name = "l_SitePIN";
            // 
            // l_SiteComments
            // 
            resources.ApplyResources(l_SiteComments, "l_SiteComments");
            l_SiteComments.Name = "l_SiteComments";
            // 
            // l_PostLoc
            // 
            resources.ApplyResources(l_PostLoc, "l_PostLoc");
            l_PostLoc.Name = "l_PostLoc";
            // 
            // l_PostPIN
            // 
            resources.ApplyResources(l_PostPIN, "l_PostPIN");
            l_PostPIN.Name = "l_PostPIN";
            // 
            // l_Client
            // 
            resources.ApplyResources(l_Client, "l_Client");
            l_Client.AutoEllipsis = true;
            l_Client.Name = "l_Client";
            // 
            // l_Contract
            // 
            resources.ApplyResources(l_Contract, "l_Contract");
            l_Contract.AutoEllipsis = true;
            l_Contract.Name = "l_Contract";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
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
            // ts_Support
            // 
            resources.ApplyResources(ts_Support, "ts_Support");
            ts_Support.Items.AddRange(new ToolStripItem[] {
            b_Edit,
            b_CallNotes,
            b_NotePad,
            b_Documents,
            toolStripSeparator4,
            b_DefineAltAuths,
            b_Divisions});
            ts_Support.Name = "ts_Support";
            // 
            // b_Edit
            // 
            resources.ApplyResources(b_Edit, "b_Edit");
            b_Edit.Name = "b_Edit";
            b_Edit.Click += new EventHandler(b_Edit_Click);
            // 
            // b_CallNotes
            // 
            resources.ApplyResources(b_CallNotes, "b_CallNotes");
            b_CallNotes.Name = "b_CallNotes";
            b_CallNotes.Click += new EventHandler(b_CallNotes_Click);
            // 
            // b_NotePad
            // 
            resources.ApplyResources(b_NotePad, "b_NotePad");
            b_NotePad.Name = "b_NotePad";
            b_NotePad.Click += new EventHandler(b_NotePad_Click);
            // 
            // b_Documents
            // 
            resources.ApplyResources(b_Documents, "b_Documents");
            b_Documents.Name = "b_Documents";
            b_Documents.Click += new EventHandler(b_Documents_Click);
            // 
            // toolStripSeparator4
            // 
            resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
            toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // b_DefineAltAuths
            // 
            resources.ApplyResources(b_DefineAltAuths, "b_DefineAltAuths");
            b_DefineAltAuths.Name = "b_DefineAltAuths";
            b_DefineAltAuths.Click += new EventHandler(b_DefineAltAuths_Click);
            // 
            // b_Divisions
            // 
            resources.ApplyResources(b_Divisions, "b_Divisions");
            b_Divisions.DisplayStyle = ToolStripItemDisplayStyle.Image;
            b_Divisions.Name = "b_Divisions";
            // 
            // ts_Group
            // 
            resources.ApplyResources(ts_Group, "ts_Group");
            ts_Group.Items.AddRange(new ToolStripItem[] {
            tb_AddPeople,
            b_AddPhantom,
            tb_RemovePeople,
            toolStripSeparator2,
            tb_Edit,
            b_PrintMenu,
            toolStripSeparator1,
            toolStripDropDownButton1,
            b_EditPerson,
            b_Archive});
            ts_Group.Name = "ts_Group";
            // 
            // tb_AddPeople
            // 
            resources.ApplyResources(tb_AddPeople, "tb_AddPeople");
            tb_AddPeople.Name = "tb_AddPeople";
            tb_AddPeople.Click += new EventHandler(tb_AddPeople_Click);
            // 
            // b_AddPhantom
            // 
            resources.ApplyResources(b_AddPhantom, "b_AddPhantom");
            b_AddPhantom.Name = "b_AddPhantom";
            b_AddPhantom.Click += new EventHandler(b_AddPhantom_Click);
            // 
            // tb_RemovePeople
            // 
            resources.ApplyResources(tb_RemovePeople, "tb_RemovePeople");
            tb_RemovePeople.Name = "tb_RemovePeople";
            tb_RemovePeople.Click += new EventHandler(tb_RemovePeople_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // tb_Edit
            // 
            resources.ApplyResources(tb_Edit, "tb_Edit");
            tb_Edit.Name = "tb_Edit";
            tb_Edit.Click += new EventHandler(tb_Edit_Click);
            // 
            // b_PrintMenu
            // 
            resources.ApplyResources(b_PrintMenu, "b_PrintMenu");
            b_PrintMenu.DropDownItems.AddRange(new ToolStripItem[] {
            mi_PrintGroup,
            mi_PrintLabels});
            b_PrintMenu.Name = "b_PrintMenu";
            // 
            // mi_PrintGroup
            // 
            resources.ApplyResources(mi_PrintGroup, "mi_PrintGroup");
            mi_PrintGroup.Name = "mi_PrintGroup";
            mi_PrintGroup.Click += new EventHandler(mi_PrintGroup_Click);
            // 
            // mi_PrintLabels
            // 
            resources.ApplyResources(mi_PrintLabels, "mi_PrintLabels");
            mi_PrintLabels.Name = "mi_PrintLabels";
            mi_PrintLabels.Click += new EventHandler(mi_PrintLabels_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // toolStripDropDownButton1
            // 
            resources.ApplyResources(toolStripDropDownButton1, "toolStripDropDownButton1");
            toolStripDropDownButton1.DropDownItems.AddRange(new ToolStripItem[] {
            customFieldsToolStripMenuItem,
            groupOPtionsToolStripMenuItem,
            selectGroupsToolStripMenuItem,
            toolStripSeparator3,
            mi_LinkPhantoms});
            toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            // 
            // customFieldsToolStripMenuItem
            // 
            resources.ApplyResources(customFieldsToolStripMenuItem, "customFieldsToolStripMenuItem");
            customFieldsToolStripMenuItem.Name = "customFieldsToolStripMenuItem";
            customFieldsToolStripMenuItem.Click += new EventHandler(customFieldsToolStripMenuItem_Click);
            // 
            // groupOPtionsToolStripMenuItem
            // 
            resources.ApplyResources(groupOPtionsToolStripMenuItem, "groupOPtionsToolStripMenuItem");
            groupOPtionsToolStripMenuItem.Name = "groupOPtionsToolStripMenuItem";
            groupOPtionsToolStripMenuItem.Click += new EventHandler(groupOPtionsToolStripMenuItem_Click);
            // 
            // selectGroupsToolStripMenuItem
            // 
            resources.ApplyResources(selectGroupsToolStripMenuItem, "selectGroupsToolStripMenuItem");
            selectGroupsToolStripMenuItem.Name = "selectGroupsToolStripMenuItem";
            selectGroupsToolStripMenuItem.Click += new EventHandler(selectGroupsToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // mi_LinkPhantoms
            // 
            resources.ApplyResources(mi_LinkPhantoms, "mi_LinkPhantoms");
            mi_LinkPhantoms.Name = "mi_LinkPhantoms";
            mi_LinkPhantoms.Click += new EventHandler(mi_LinkPhantoms_Click);
            // 
            // b_EditPerson
            // 
            resources.ApplyResources(b_EditPerson, "b_EditPerson");
            b_EditPerson.Name = "b_EditPerson";
            b_EditPerson.Click += new EventHandler(b_EditPerson_Click);
            // 
            // b_Archive
            // 
            resources.ApplyResources(b_Archive, "b_Archive");
            b_Archive.Name = "b_Archive";
            b_Archive.Click += new EventHandler(b_Archive_Click);
            // 
            // ts_HR
            // 
            resources.ApplyResources(ts_HR, "ts_HR");
            ts_HR.Items.AddRange(new ToolStripItem[] {
            b_Assign,
            b_Disqualify,
            toolStripSeparator5,
            b_ReviewApp,
            b_Tests,
            b_Checklist,
            b_HireRequest,
            toolStripSeparator6,
            b_Hire,
            b_Deny});
            ts_HR.Name = "ts_HR";
            // 
            // b_Assign
            // 
            resources.ApplyResources(b_Assign, "b_Assign");
            b_Assign.Name = "b_Assign";
            b_Assign.Click += new EventHandler(b_Assign_Click);
            // 
            // b_Disqualify
            // 
            resources.ApplyResources(b_Disqualify, "b_Disqualify");
            b_Disqualify.Name = "b_Disqualify";
            b_Disqualify.Click += new EventHandler(b_Disqualify_Click);
            // 
            // toolStripSeparator5
            // 
            resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");
            toolStripSeparator5.Name = "toolStripSeparator5";
            // 
            // b_ReviewApp
            // 
            resources.ApplyResources(b_ReviewApp, "b_ReviewApp");
            b_ReviewApp.Name = "b_ReviewApp";
            b_ReviewApp.Click += new EventHandler(b_ReviewApp_Click);
            // 
            // b_Tests
            // 
            resources.ApplyResources(b_Tests, "b_Tests");
            b_Tests.Name = "b_Tests";
            b_Tests.Click += new EventHandler(b_Tests_Click);
            // 
            // b_Checklist
            // 
            resources.ApplyResources(b_Checklist, "b_Checklist");
            b_Checklist.Name = "b_Checklist";
            b_Checklist.Click += new EventHandler(b_CheckList_Click);
            // 
            // b_HireRequest
            // 
            resources.ApplyResources(b_HireRequest, "b_HireRequest");
            b_HireRequest.Name = "b_HireRequest";
            b_HireRequest.Click += new EventHandler(b_HireRequest_Click);
            // 
            // toolStripSeparator6
            // 
            resources.ApplyResources(toolStripSeparator6, "toolStripSeparator6");
            toolStripSeparator6.Name = "toolStripSeparator6";
            // 
            // b_Hire
            // 
            resources.ApplyResources(b_Hire, "b_Hire");
            b_Hire.Name = "b_Hire";
            b_Hire.Click += new EventHandler(b_Hire_Click);
            // 
            // b_Deny
            // 
            resources.ApplyResources(b_Deny, "b_Deny");
            b_Deny.Name = "b_Deny";
            b_Deny.Click += new EventHandler(b_Deny_Click);
            // 
            // BottomToolStripPanel
            // 
            resources.ApplyResources(BottomToolStripPanel, "BottomToolStripPanel");
            BottomToolStripPanel.Name = "BottomToolStripPanel";
            BottomToolStripPanel.Orientation = Orientation.Horizontal;
            BottomToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            // 
            // TopToolStripPanel
            // 
            resources.ApplyResources(TopToolStripPanel, "TopToolStripPanel");
            TopToolStripPanel.Name = "TopToolStripPanel";
            TopToolStripPanel.Orientation = Orientation.Horizontal;
            TopToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            // 
            // RightToolStripPanel
            // 
            resources.ApplyResources(RightToolStripPanel, "RightToolStripPanel");
            RightToolStripPanel.Name = "RightToolStripPanel";
            RightToolStripPanel.Orientation = Orientation.Horizontal;
            RightToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            // 
            // LeftToolStripPanel
            // 
            resources.ApplyResources(LeftToolStripPanel, "LeftToolStripPanel");
            LeftToolStripPanel.Name = "LeftToolStripPanel";
            LeftToolStripPanel.Orientation = Orientation.Horizontal;
            LeftToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            // 
            // ContentPanel
            // 
            resources.ApplyResources(ContentPanel, "ContentPanel");
            // 
            // editClassLicenseMapToolStripMenuItem
            // 
            resources.ApplyResources(editClassLicenseMapToolStripMenuItem, "editClassLicenseMapToolStripMenuItem");
            editClassLicenseMapToolStripMenuItem.Name = "editClassLicenseMapToolStripMenuItem";
            // 
            // editAuthorizationProxiesToolStripMenuItem
            // 
            resources.ApplyResources(editAuthorizationProxiesToolStripMenuItem, "editAuthorizationProxiesToolStripMenuItem");
            editAuthorizationProxiesToolStripMenuItem.Name = "editAuthorizationProxiesToolStripMenuItem";
            // 
            // toolStripMenuItem2
            // 
            resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            // 
            // toolStripMenuItem3
            // 
            resources.ApplyResources(toolStripMenuItem3, "toolStripMenuItem3");
            toolStripMenuItem3.Name = "toolStripMenuItem3";
            // 
            // menuStrip1
            // 
            resources.ApplyResources(menuStrip1, "menuStrip1");
            menuStrip1.Items.AddRange(new ToolStripItem[] {
            toolStripMenuItem1});
            menuStrip1.Name = "menuStrip1";
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
            toolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] {
            mi_Overrides,
            mi_SelectGroups,
            mi_VacancyList});
            toolStripMenuItem1.MergeAction = MergeAction.Replace;
            toolStripMenuItem1.MergeIndex = 35;
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // mi_Overrides
            // 
            resources.ApplyResources(mi_Overrides, "mi_Overrides");
            mi_Overrides.Name = "mi_Overrides";
            mi_Overrides.Click += new EventHandler(mi_Overrides_Click);
            // 
            // mi_SelectGroups
            // 
            resources.ApplyResources(mi_SelectGroups, "mi_SelectGroups");
            mi_SelectGroups.Name = "mi_SelectGroups";
            mi_SelectGroups.Click += new EventHandler(mi_SelectGroups_Click);
            // 
            // mi_VacancyList
            // 
            resources.ApplyResources(mi_VacancyList, "mi_VacancyList");
            mi_VacancyList.Name = "mi_VacancyList";
            mi_VacancyList.Click += new EventHandler(mi_VacancyList_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(toolStripContainer1);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Name = "AppProgress";
            WindowState = FormWindowState.Maximized;
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.PerformLayout();
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            tc_General.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            p_Applicants.ResumeLayout(false);
            p_Applicants.PerformLayout();
            p_Vacancies.ResumeLayout(false);
            cm_Vacancies.ResumeLayout(false);
            p_Options.ResumeLayout(false);
            p_Groups.ResumeLayout(false);
            p_Groups.PerformLayout();
            p_Receivables.ResumeLayout(false);
            p_Receivables.PerformLayout();
            p_Common.ResumeLayout(false);
            p_Common.PerformLayout();
            p_Auths.ResumeLayout(false);
            p_Auths.PerformLayout();
            p_Skills.ResumeLayout(false);
            p_Skills.PerformLayout();
            p_Licenses.ResumeLayout(false);
            p_Licenses.PerformLayout();
            p_Academy.ResumeLayout(false);
            p_Academy.PerformLayout();
            p_Fringe.ResumeLayout(false);
            p_Fringe.PerformLayout();
            p_SiteDetails.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ts_Support.ResumeLayout(false);
            ts_Support.PerformLayout();
            ts_Group.ResumeLayout(false);
            ts_Group.PerformLayout();
            ts_HR.ResumeLayout(false);
            ts_HR.PerformLayout();
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
