/*
 * Builds the badging form's controls from resources and wires their event handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	public partial class BadgingWindow : System.Windows.Forms.Form
	{
		#region Windows form designer generated code

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BadgingWindow));
			toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			tabControl1 = new System.Windows.Forms.TabControl();
			tp_Active = new System.Windows.Forms.TabPage();
			l_Status2 = new System.Windows.Forms.Label();
			l_Status3 = new System.Windows.Forms.Label();
			l_Status = new System.Windows.Forms.Label();
			b_PrintAL = new System.Windows.Forms.Button();
			il_Buttons = new System.Windows.Forms.ImageList(components);
			b_ReprintBadge = new System.Windows.Forms.Button();
			lv_ActiveList = new System.Windows.Forms.ListView();
			ch_Icon = new System.Windows.Forms.ColumnHeader();
			ch_BadgeNum = new System.Windows.Forms.ColumnHeader();
			ch_LastName = new System.Windows.Forms.ColumnHeader();
			ch_FirstName = new System.Windows.Forms.ColumnHeader();
			ch_Status = new System.Windows.Forms.ColumnHeader();
			ch_TestDate = new System.Windows.Forms.ColumnHeader();
			ch_IssueDate = new System.Windows.Forms.ColumnHeader();
			ch_Comments = new System.Windows.Forms.ColumnHeader();
			ch_BadgeType = new System.Windows.Forms.ColumnHeader();
			ch_Flags = new System.Windows.Forms.ColumnHeader();
			ch_Division = new System.Windows.Forms.ColumnHeader();
			contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(components);
			documentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			cm_AddDocument = new System.Windows.Forms.ToolStripMenuItem();
			mi_ALNotePad = new System.Windows.Forms.ToolStripMenuItem();
			mi_CScanID = new System.Windows.Forms.ToolStripMenuItem();
			mi_AddTestResult = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			mi_SetDivision = new System.Windows.Forms.ToolStripMenuItem();
			noDivisionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			mi_FlagMenu = new System.Windows.Forms.ToolStripMenuItem();
			hideLocallyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
			clearFlagsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			mi_Annotations = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			mi_ClaimBadge = new System.Windows.Forms.ToolStripMenuItem();
			mi_ReleaseBadge = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem12 = new System.Windows.Forms.ToolStripSeparator();
			mi_ContextBCs = new System.Windows.Forms.ToolStripMenuItem();
			il_BadgeList = new System.Windows.Forms.ImageList(components);
			tp_Search = new System.Windows.Forms.TabPage();
			l_SearchDateRange = new System.Windows.Forms.Label();
			c_SearchAll = new System.Windows.Forms.CheckBox();
			t_Search = new System.Windows.Forms.TextBox();
			b_SetSearchDateRange = new System.Windows.Forms.Button();
			b_ReprintBadge2 = new System.Windows.Forms.Button();
			b_AddToAL = new System.Windows.Forms.Button();
			b_Search = new System.Windows.Forms.Button();
			lv_SearchList = new System.Windows.Forms.ListView();
			ch_SIcon = new System.Windows.Forms.ColumnHeader();
			ch_Date = new System.Windows.Forms.ColumnHeader();
			ch_SLastName = new System.Windows.Forms.ColumnHeader();
			ch_SFirstName = new System.Windows.Forms.ColumnHeader();
			ch_SBadgeNum = new System.Windows.Forms.ColumnHeader();
			ch_Client = new System.Windows.Forms.ColumnHeader();
			ch_SStatus = new System.Windows.Forms.ColumnHeader();
			ch_SBadgeType = new System.Windows.Forms.ColumnHeader();
			ch_SAltClient = new System.Windows.Forms.ColumnHeader();
			ch_SComments = new System.Windows.Forms.ColumnHeader();
			tabPage1 = new System.Windows.Forms.TabPage();
			b_AheadWeek = new System.Windows.Forms.Button();
			b_CurrentWeek = new System.Windows.Forms.Button();
			b_BackWeek = new System.Windows.Forms.Button();
			l_SchDates = new System.Windows.Forms.Label();
			b_SchDates = new System.Windows.Forms.Button();
			b_SchAdd = new System.Windows.Forms.Button();
			p_Schedule = new BadgeSchedule();
			il_Tabs = new System.Windows.Forms.ImageList(components);
			toolStrip1 = new System.Windows.Forms.ToolStrip();
			b_NewBadge = new System.Windows.Forms.ToolStripButton();
			b_EditBadge = new System.Windows.Forms.ToolStripButton();
			toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			b_EditPerson = new System.Windows.Forms.ToolStripButton();
			toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			b_Issue = new System.Windows.Forms.ToolStripButton();
			b_Deny = new System.Windows.Forms.ToolStripButton();
			b_Suspend = new System.Windows.Forms.ToolStripButton();
			b_Reactivate = new System.Windows.Forms.ToolStripButton();
			b_Reissue = new System.Windows.Forms.ToolStripButton();
			toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			b_PrintReport = new System.Windows.Forms.ToolStripButton();
			b_ViewTests = new System.Windows.Forms.ToolStripButton();
			b_BackgroundChecks = new System.Windows.Forms.ToolStripButton();
			b_ExternalData = new System.Windows.Forms.ToolStripButton();
			b_Pickup = new System.Windows.Forms.ToolStripButton();
			toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			cb_Divisions = new System.Windows.Forms.ToolStripDropDownButton();
			toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			l_SearchAL = new System.Windows.Forms.ToolStripLabel();
			t_ALSearch = new System.Windows.Forms.ToolStripTextBox();
			menuStrip1 = new System.Windows.Forms.MenuStrip();
			badgingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			mi_Documents = new System.Windows.Forms.ToolStripMenuItem();
			mi_NotePad = new System.Windows.Forms.ToolStripMenuItem();
			mi_Dates = new System.Windows.Forms.ToolStripMenuItem();
			mi_AddID = new System.Windows.Forms.ToolStripMenuItem();
			mi_MAddTestResults = new System.Windows.Forms.ToolStripMenuItem();
			mi_GatherResults = new System.Windows.Forms.ToolStripMenuItem();
			mi_BackgroundChecks = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			mi_ReOpenBadge = new System.Windows.Forms.ToolStripMenuItem();
			renewBadgeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			mi_PreIssue = new System.Windows.Forms.ToolStripMenuItem();
			mi_CancelBadge = new System.Windows.Forms.ToolStripMenuItem();
			mi_DestroyBadge = new System.Windows.Forms.ToolStripMenuItem();
			mi_VoidBadge = new System.Windows.Forms.ToolStripMenuItem();
			mi_BadgeReturned = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			mi_ExportLexis = new System.Windows.Forms.ToolStripMenuItem();
			matchImagesToBadgesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
			mi_ResendReport = new System.Windows.Forms.ToolStripMenuItem();
			mi_CollReceipt = new System.Windows.Forms.ToolStripMenuItem();
			mi_DFWTRIPSTForm = new System.Windows.Forms.ToolStripMenuItem();
			mi_DFWTRIPSTAckEN = new System.Windows.Forms.ToolStripMenuItem();
			mi_DFWTRIPAckSP = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem10 = new System.Windows.Forms.ToolStripSeparator();
			defineExportTestsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			exportTestsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
			mi_PrintActiveList = new System.Windows.Forms.ToolStripMenuItem();
			mi_PrintLabels = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem11 = new System.Windows.Forms.ToolStripSeparator();
			mi_RemoveFromActiveList = new System.Windows.Forms.ToolStripMenuItem();
			mi_ClearActiveList = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem9 = new System.Windows.Forms.ToolStripSeparator();
			showHiddenItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			toolbarIcons = new System.Windows.Forms.ImageList(components);
			folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			toolStripContainer1.ContentPanel.SuspendLayout();
			toolStripContainer1.TopToolStripPanel.SuspendLayout();
			toolStripContainer1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tp_Active.SuspendLayout();
			contextMenuStrip1.SuspendLayout();
			this.tp_Search.SuspendLayout();
			tabPage1.SuspendLayout();
			toolStrip1.SuspendLayout();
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
			toolStripContainer1.ContentPanel.Controls.Add(this.tabControl1);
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
			toolStripContainer1.TopToolStripPanel.Controls.Add(toolStrip1);
			toolStripContainer1.TopToolStripPanel.Controls.Add(menuStrip1);
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tp_Active);
			this.tabControl1.Controls.Add(this.tp_Search);
			this.tabControl1.Controls.Add(tabPage1);
			this.tabControl1.ImageList = this.il_Tabs;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tp_Active
			// 
			resources.ApplyResources(this.tp_Active, "tp_Active");
			this.tp_Active.Controls.Add(this.l_Status2);
			this.tp_Active.Controls.Add(this.l_Status3);
			this.tp_Active.Controls.Add(this.l_Status);
			this.tp_Active.Controls.Add(this.b_PrintAL);
			this.tp_Active.Controls.Add(this.b_ReprintBadge);
			this.tp_Active.Controls.Add(this.lv_ActiveList);
			this.tp_Active.Name = "tp_Active";
			// 
			// l_Status2
			// 
			resources.ApplyResources(this.l_Status2, "l_Status2");
			this.l_Status2.Name = "l_Status2";
			// 
			// l_Status3
			// 
			resources.ApplyResources(this.l_Status3, "l_Status3");
			this.l_Status3.Name = "l_Status3";
			// 
			// l_Status
			// 
			resources.ApplyResources(this.l_Status, "l_Status");
			this.l_Status.Name = "l_Status";
			// 
			// b_PrintAL
			// 
			resources.ApplyResources(this.b_PrintAL, "b_PrintAL");
			this.b_PrintAL.ImageList = this.il_Buttons;
			this.b_PrintAL.Name = "b_PrintAL";
			this.b_PrintAL.Click += new System.EventHandler(this.b_PrintAL_Click);
			// 
			// il_Buttons
			// 
			this.il_Buttons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.il_Buttons.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("il_Buttons.ImageStream");
			this.il_Buttons.TransparentColor = System.Drawing.Color.Transparent;
			this.il_Buttons.Images.SetKeyName(0, "addhotlist.png");
			this.il_Buttons.Images.SetKeyName(1, "print.png");
			this.il_Buttons.Images.SetKeyName(2, "checklist.png");
			this.il_Buttons.Images.SetKeyName(3, "reprint badge.bmp");
			// 
			// b_ReprintBadge
			// 
			resources.ApplyResources(this.b_ReprintBadge, "b_ReprintBadge");
			this.b_ReprintBadge.ImageList = this.il_Buttons;
			this.b_ReprintBadge.Name = "b_ReprintBadge";
			this.b_ReprintBadge.Click += new System.EventHandler(this.b_ReprintBadge_Click);
			// 
			// lv_ActiveList
			// 
			resources.ApplyResources(this.lv_ActiveList, "lv_ActiveList");
			this.lv_ActiveList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			ch_Icon,
			ch_BadgeNum,
			ch_LastName,
			ch_FirstName,
			ch_Status,
			ch_TestDate,
			ch_IssueDate,
			ch_Comments,
			ch_BadgeType,
			ch_Flags,
			ch_Division});
			this.lv_ActiveList.ContextMenuStrip = contextMenuStrip1;
			this.lv_ActiveList.FullRowSelect = true;
			this.lv_ActiveList.GridLines = true;
			this.lv_ActiveList.Name = "lv_ActiveList";
			this.lv_ActiveList.SmallImageList = this.il_BadgeList;
			this.lv_ActiveList.UseCompatibleStateImageBehavior = false;
			this.lv_ActiveList.View = System.Windows.Forms.View.Details;
			this.lv_ActiveList.SelectedIndexChanged += new System.EventHandler(this.lv_ActiveList_SelectedIndexChanged);
			this.lv_ActiveList.DoubleClick += new System.EventHandler(this.lv_ActiveList_DoubleClick);
			// 
			// ch_Icon
			// 
			resources.ApplyResources(ch_Icon, "ch_Icon");
			// 
			// ch_BadgeNum
			// 
			resources.ApplyResources(ch_BadgeNum, "ch_BadgeNum");
			// 
			// ch_LastName
			// 
			resources.ApplyResources(ch_LastName, "ch_LastName");
			// 
			// ch_FirstName
			// 
			resources.ApplyResources(ch_FirstName, "ch_FirstName");
			// 
			// ch_Status
			// 
			resources.ApplyResources(ch_Status, "ch_Status");
			// 
			// ch_TestDate
			// 
			resources.ApplyResources(ch_TestDate, "ch_TestDate");
			// 
			// ch_IssueDate
			// 
			resources.ApplyResources(ch_IssueDate, "ch_IssueDate");
			// 
			// ch_Comments
			// 
			resources.ApplyResources(ch_Comments, "ch_Comments");
			// 
			// ch_BadgeType
			// 
			resources.ApplyResources(ch_BadgeType, "ch_BadgeType");
			// 
			// ch_Flags
			// 
			resources.ApplyResources(ch_Flags, "ch_Flags");
			// 
			// ch_Division
			// 
			resources.ApplyResources(ch_Division, "ch_Division");
			// 
			// contextMenuStrip1
			// 
			resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
			contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			documentsToolStripMenuItem,
			cm_AddDocument,
			mi_ALNotePad,
			mi_CScanID,
			mi_AddTestResult,
			toolStripMenuItem5,
			mi_SetDivision,
			mi_FlagMenu,
			mi_Annotations,
			toolStripMenuItem4,
			mi_ClaimBadge,
			mi_ReleaseBadge,
			toolStripMenuItem12,
			mi_ContextBCs});
			contextMenuStrip1.Name = "contextMenuStrip1";
			// 
			// documentsToolStripMenuItem
			// 
			resources.ApplyResources(documentsToolStripMenuItem, "documentsToolStripMenuItem");
			documentsToolStripMenuItem.Name = "documentsToolStripMenuItem";
			documentsToolStripMenuItem.Click += new System.EventHandler(this.documentsToolStripMenuItem_Click);
			// 
			// cm_AddDocument
			// 
			resources.ApplyResources(cm_AddDocument, "cm_AddDocument");
			cm_AddDocument.Name = "cm_AddDocument";
			cm_AddDocument.Click += new System.EventHandler(this.cm_AddDocument_Click);
			// 
			// mi_ALNotePad
			// 
			resources.ApplyResources(mi_ALNotePad, "mi_ALNotePad");
			mi_ALNotePad.Name = "mi_ALNotePad";
			mi_ALNotePad.Click += new System.EventHandler(this.mi_ALNotePad_Click);
			// 
			// mi_CScanID
			// 
			resources.ApplyResources(mi_CScanID, "mi_CScanID");
			mi_CScanID.Name = "mi_CScanID";
			mi_CScanID.Click += new System.EventHandler(this.mi_CScanID_Click);
			// 
			// mi_AddTestResult
			// 
			resources.ApplyResources(mi_AddTestResult, "mi_AddTestResult");
			mi_AddTestResult.Name = "mi_AddTestResult";
			mi_AddTestResult.Click += new System.EventHandler(this.mi_AddTestResult_Click);
			// 
			// toolStripMenuItem5
			// 
			resources.ApplyResources(toolStripMenuItem5, "toolStripMenuItem5");
			toolStripMenuItem5.Name = "toolStripMenuItem5";
			// 
			// mi_SetDivision
			// 
			resources.ApplyResources(mi_SetDivision, "mi_SetDivision");
			mi_SetDivision.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			noDivisionToolStripMenuItem,
			toolStripMenuItem2});
			mi_SetDivision.Name = "mi_SetDivision";
			// 
			// noDivisionToolStripMenuItem
			// 
			resources.ApplyResources(noDivisionToolStripMenuItem, "noDivisionToolStripMenuItem");
			noDivisionToolStripMenuItem.Name = "noDivisionToolStripMenuItem";
			noDivisionToolStripMenuItem.Click += new System.EventHandler(this.noDivisionToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");
			toolStripMenuItem2.Name = "toolStripMenuItem2";
			// 
			// mi_FlagMenu
			// 
			resources.ApplyResources(mi_FlagMenu, "mi_FlagMenu");
			mi_FlagMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			hideLocallyToolStripMenuItem,
			toolStripMenuItem8,
			clearFlagsToolStripMenuItem});
			mi_FlagMenu.Name = "mi_FlagMenu";
			// 
			// hideLocallyToolStripMenuItem
			// 
			resources.ApplyResources(hideLocallyToolStripMenuItem, "hideLocallyToolStripMenuItem");
			hideLocallyToolStripMenuItem.Name = "hideLocallyToolStripMenuItem";
			hideLocallyToolStripMenuItem.Click += new System.EventHandler(this.hideLocallyToolStripMenuItem_Click);
			// 
			// toolStripMenuItem8
			// 
			resources.ApplyResources(toolStripMenuItem8, "toolStripMenuItem8");
			toolStripMenuItem8.Name = "toolStripMenuItem8";
			// 
			// clearFlagsToolStripMenuItem
			// 
			resources.ApplyResources(clearFlagsToolStripMenuItem, "clearFlagsToolStripMenuItem");
			clearFlagsToolStripMenuItem.Name = "clearFlagsToolStripMenuItem";
			clearFlagsToolStripMenuItem.Click += new System.EventHandler(this.clearFlagsToolStripMenuItem_Click);
			// 
			// mi_Annotations
			// 
			resources.ApplyResources(mi_Annotations, "mi_Annotations");
			mi_Annotations.Name = "mi_Annotations";
			mi_Annotations.Click += new System.EventHandler(this.mi_Annotations_Click);
			// 
			// toolStripMenuItem4
			// 
			resources.ApplyResources(toolStripMenuItem4, "toolStripMenuItem4");
			toolStripMenuItem4.Name = "toolStripMenuItem4";
			// 
			// mi_ClaimBadge
			// 
			resources.ApplyResources(mi_ClaimBadge, "mi_ClaimBadge");
			mi_ClaimBadge.Name = "mi_ClaimBadge";
			mi_ClaimBadge.Click += new System.EventHandler(this.mi_ClaimBadge_Click);
			// 
			// mi_ReleaseBadge
			// 
			resources.ApplyResources(mi_ReleaseBadge, "mi_ReleaseBadge");
			mi_ReleaseBadge.Name = "mi_ReleaseBadge";
			mi_ReleaseBadge.Click += new System.EventHandler(this.mi_ReleaseBadge_Click);
			// 
			// toolStripMenuItem12
			// 
			resources.ApplyResources(toolStripMenuItem12, "toolStripMenuItem12");
			toolStripMenuItem12.Name = "toolStripMenuItem12";
			// 
			// mi_ContextBCs
			// 
			resources.ApplyResources(mi_ContextBCs, "mi_ContextBCs");
			mi_ContextBCs.Name = "mi_ContextBCs";
			mi_ContextBCs.Click += new System.EventHandler(this.mi_BackgroundChecks_Click);
			// 
			// il_BadgeList
			// 
			this.il_BadgeList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.il_BadgeList.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("il_BadgeList.ImageStream");
			this.il_BadgeList.TransparentColor = System.Drawing.Color.Transparent;
			this.il_BadgeList.Images.SetKeyName(0, "reprint badge.bmp");
			this.il_BadgeList.Images.SetKeyName(1, "RedCamera.bmp");
			this.il_BadgeList.Images.SetKeyName(2, "alert.png");
			// 
			// tp_Search
			// 
			resources.ApplyResources(this.tp_Search, "tp_Search");
			this.tp_Search.Controls.Add(this.l_SearchDateRange);
			this.tp_Search.Controls.Add(this.c_SearchAll);
			this.tp_Search.Controls.Add(this.t_Search);
			this.tp_Search.Controls.Add(this.b_SetSearchDateRange);
			this.tp_Search.Controls.Add(this.b_ReprintBadge2);
			this.tp_Search.Controls.Add(this.b_AddToAL);
			this.tp_Search.Controls.Add(this.b_Search);
			this.tp_Search.Controls.Add(this.lv_SearchList);
			this.tp_Search.Name = "tp_Search";
			// 
			// l_SearchDateRange
			// 
			resources.ApplyResources(this.l_SearchDateRange, "l_SearchDateRange");
			this.l_SearchDateRange.Name = "l_SearchDateRange";
			// 
			// c_SearchAll
			// 
			resources.ApplyResources(this.c_SearchAll, "c_SearchAll");
			this.c_SearchAll.Name = "c_SearchAll";
			// 
			// t_Search
			// 
			resources.ApplyResources(this.t_Search, "t_Search");
			this.t_Search.Name = "t_Search";
			this.t_Search.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.t_Search_KeyPress);
			// 
			// b_SetSearchDateRange
			// 
			resources.ApplyResources(this.b_SetSearchDateRange, "b_SetSearchDateRange");
			this.b_SetSearchDateRange.Name = "b_SetSearchDateRange";
			this.b_SetSearchDateRange.UseVisualStyleBackColor = true;
			this.b_SetSearchDateRange.Click += new System.EventHandler(this.b_SetSearchDateRange_Click);
			// 
			// b_ReprintBadge2
			// 
			resources.ApplyResources(this.b_ReprintBadge2, "b_ReprintBadge2");
			this.b_ReprintBadge2.ImageList = this.il_Buttons;
			this.b_ReprintBadge2.Name = "b_ReprintBadge2";
			this.b_ReprintBadge2.Click += new System.EventHandler(this.b_ReprintBadge2_Click);
			// 
			// b_AddToAL
			// 
			resources.ApplyResources(this.b_AddToAL, "b_AddToAL");
			this.b_AddToAL.ImageList = this.il_Buttons;
			this.b_AddToAL.Name = "b_AddToAL";
			this.b_AddToAL.Click += new System.EventHandler(this.b_AddToAL_Click);
			// 
			// b_Search
			// 
			resources.ApplyResources(this.b_Search, "b_Search");
			this.b_Search.Name = "b_Search";
			this.b_Search.Click += new System.EventHandler(this.b_Search_Click);
			// 
			// lv_SearchList
			// 
			resources.ApplyResources(this.lv_SearchList, "lv_SearchList");
			this.lv_SearchList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			ch_SIcon,
			ch_Date,
			ch_SLastName,
			ch_SFirstName,
			ch_SBadgeNum,
			ch_Client,
			ch_SStatus,
			ch_SBadgeType,
			ch_SAltClient,
			ch_SComments});
			this.lv_SearchList.ContextMenuStrip = contextMenuStrip1;
			this.lv_SearchList.FullRowSelect = true;
			this.lv_SearchList.GridLines = true;
			this.lv_SearchList.MultiSelect = false;
			this.lv_SearchList.Name = "lv_SearchList";
			this.lv_SearchList.SmallImageList = this.il_BadgeList;
			this.lv_SearchList.UseCompatibleStateImageBehavior = false;
			this.lv_SearchList.View = System.Windows.Forms.View.Details;
			this.lv_SearchList.SelectedIndexChanged += new System.EventHandler(this.lv_SearchList_SelectedIndexChanged);
			this.lv_SearchList.DoubleClick += new System.EventHandler(this.lv_SearchList_DoubleClick);
			// 
			// ch_SIcon
			// 
			resources.ApplyResources(ch_SIcon, "ch_SIcon");
			// 
			// ch_Date
			// 
			resources.ApplyResources(ch_Date, "ch_Date");
			// 
			// ch_SLastName
			// 
			resources.ApplyResources(ch_SLastName, "ch_SLastName");
			// 
			// ch_SFirstName
			// 
			resources.ApplyResources(ch_SFirstName, "ch_SFirstName");
			// 
			// ch_SBadgeNum
			// 
			resources.ApplyResources(ch_SBadgeNum, "ch_SBadgeNum");
			// 
			// ch_Client
			// 
			resources.ApplyResources(ch_Client, "ch_Client");
			// 
			// ch_SStatus
			// 
			resources.ApplyResources(ch_SStatus, "ch_SStatus");
			// 
			// ch_SBadgeType
			// 
			resources.ApplyResources(ch_SBadgeType, "ch_SBadgeType");
			// 
			// ch_SAltClient
			// 
			resources.ApplyResources(ch_SAltClient, "ch_SAltClient");
			// 
			// ch_SComments
			// 
			resources.ApplyResources(ch_SComments, "ch_SComments");
			// 
			// tabPage1
			// 
			resources.ApplyResources(tabPage1, "tabPage1");
			tabPage1.Controls.Add(this.b_AheadWeek);
			tabPage1.Controls.Add(this.b_CurrentWeek);
			tabPage1.Controls.Add(this.b_BackWeek);
			tabPage1.Controls.Add(this.l_SchDates);
			tabPage1.Controls.Add(this.b_SchDates);
			tabPage1.Controls.Add(this.b_SchAdd);
			tabPage1.Controls.Add(this.p_Schedule);
			tabPage1.Name = "tabPage1";
			tabPage1.UseVisualStyleBackColor = true;
			// 
			// b_AheadWeek
			// 
			resources.ApplyResources(this.b_AheadWeek, "b_AheadWeek");
			this.b_AheadWeek.Name = "b_AheadWeek";
			this.b_AheadWeek.UseVisualStyleBackColor = true;
			this.b_AheadWeek.Click += new System.EventHandler(this.b_AheadWeek_Click);
			// 
			// b_CurrentWeek
			// 
			resources.ApplyResources(this.b_CurrentWeek, "b_CurrentWeek");
			this.b_CurrentWeek.Name = "b_CurrentWeek";
			this.b_CurrentWeek.UseVisualStyleBackColor = true;
			this.b_CurrentWeek.Click += new System.EventHandler(this.b_CurrentWeek_Click);
			// 
			// b_BackWeek
			// 
			resources.ApplyResources(this.b_BackWeek, "b_BackWeek");
			this.b_BackWeek.Name = "b_BackWeek";
			this.b_BackWeek.UseVisualStyleBackColor = true;
			this.b_BackWeek.Click += new System.EventHandler(this.b_BackWeek_Click);
			// 
			// l_SchDates
			// 
			resources.ApplyResources(this.l_SchDates, "l_SchDates");
			this.l_SchDates.Name = "l_SchDates";
			// 
			// b_SchDates
			// 
			resources.ApplyResources(this.b_SchDates, "b_SchDates");
			this.b_SchDates.Name = "b_SchDates";
			this.b_SchDates.UseVisualStyleBackColor = true;
			this.b_SchDates.Click += new System.EventHandler(this.b_SchDates_Click);
			// 
			// b_SchAdd
			// 
			resources.ApplyResources(this.b_SchAdd, "b_SchAdd");
			this.b_SchAdd.Name = "b_SchAdd";
			this.b_SchAdd.UseVisualStyleBackColor = true;
			this.b_SchAdd.Click += new System.EventHandler(this.b_SchAdd_Click);
			// 
			// p_Schedule
			// 
			resources.ApplyResources(p_Schedule, "p_Schedule");
			p_Schedule.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(255)))), ((int)(((byte)(249)))));
			p_Schedule.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			p_Schedule.Division = null;
			p_Schedule.Name = "p_Schedule";
			// 
			// il_Tabs
			// 
			this.il_Tabs.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.il_Tabs.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("il_Tabs.ImageStream");
			this.il_Tabs.TransparentColor = System.Drawing.Color.Transparent;
			this.il_Tabs.Images.SetKeyName(0, "hotlist.png");
			this.il_Tabs.Images.SetKeyName(1, "search.png");
			this.il_Tabs.Images.SetKeyName(2, "task.png");
			// 
			// toolStrip1
			// 
			resources.ApplyResources(toolStrip1, "toolStrip1");
			toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			b_NewBadge,
			b_EditBadge,
			toolStripSeparator1,
			b_EditPerson,
			toolStripSeparator2,
			b_Issue,
			b_Deny,
			b_Suspend,
			b_Reactivate,
			b_Reissue,
			toolStripSeparator3,
			b_PrintReport,
			b_ViewTests,
			b_BackgroundChecks,
			b_ExternalData,
			b_Pickup,
			toolStripSeparator4,
			cb_Divisions,
			toolStripSeparator5,
			l_SearchAL,
			t_ALSearch});
			toolStrip1.Name = "toolStrip1";
			// 
			// b_NewBadge
			// 
			resources.ApplyResources(b_NewBadge, "b_NewBadge");
			b_NewBadge.Name = "b_NewBadge";
			b_NewBadge.Click += new System.EventHandler(this.b_NewBadge_Click);
			// 
			// b_EditBadge
			// 
			resources.ApplyResources(b_EditBadge, "b_EditBadge");
			b_EditBadge.Name = "b_EditBadge";
			b_EditBadge.Click += new System.EventHandler(this.b_EditBadge_Click);
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
			toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// b_EditPerson
			// 
			resources.ApplyResources(b_EditPerson, "b_EditPerson");
			b_EditPerson.Name = "b_EditPerson";
			b_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
			// 
			// toolStripSeparator2
			// 
			resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
			toolStripSeparator2.Name = "toolStripSeparator2";
			// 
			// b_Issue
			// 
			resources.ApplyResources(b_Issue, "b_Issue");
			b_Issue.Name = "b_Issue";
			b_Issue.Click += new System.EventHandler(this.b_Issue_Click);
			// 
			// b_Deny
			// 
			resources.ApplyResources(b_Deny, "b_Deny");
			b_Deny.Name = "b_Deny";
			b_Deny.Click += new System.EventHandler(this.b_Deny_Click);
			// 
			// b_Suspend
			// 
			resources.ApplyResources(b_Suspend, "b_Suspend");
			b_Suspend.Name = "b_Suspend";
			b_Suspend.Click += new System.EventHandler(this.b_Suspend_Click);
			// 
			// b_Reactivate
			// 
			resources.ApplyResources(b_Reactivate, "b_Reactivate");
			b_Reactivate.Name = "b_Reactivate";
			b_Reactivate.Click += new System.EventHandler(this.b_Reactivate_Click);
			// 
			// b_Reissue
			// 
			resources.ApplyResources(b_Reissue, "b_Reissue");
			b_Reissue.Name = "b_Reissue";
			b_Reissue.Click += new System.EventHandler(this.b_Reissue_Click);
			// 
			// toolStripSeparator3
			// 
			resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
			toolStripSeparator3.Name = "toolStripSeparator3";
			// 
			// b_PrintReport
			// 
			resources.ApplyResources(b_PrintReport, "b_PrintReport");
			b_PrintReport.Name = "b_PrintReport";
			b_PrintReport.Click += new System.EventHandler(this.b_PrintReport_Click);
			// 
			// b_ViewTests
			// 
			resources.ApplyResources(b_ViewTests, "b_ViewTests");
			b_ViewTests.Name = "b_ViewTests";
			b_ViewTests.Click += new System.EventHandler(this.b_ViewTests_Click);
			// 
			// b_BackgroundChecks
			// 
			resources.ApplyResources(b_BackgroundChecks, "b_BackgroundChecks");
			b_BackgroundChecks.Name = "b_BackgroundChecks";
			b_BackgroundChecks.Click += new System.EventHandler(this.b_BackgroundChecks_Click);
			// 
			// b_ExternalData
			// 
			resources.ApplyResources(b_ExternalData, "b_ExternalData");
			b_ExternalData.Name = "b_ExternalData";
			b_ExternalData.Click += new System.EventHandler(this.b_ExternalData_Click);
			// 
			// b_Pickup
			// 
			resources.ApplyResources(b_Pickup, "b_Pickup");
			b_Pickup.Name = "b_Pickup";
			b_Pickup.Click += new System.EventHandler(this.b_Pickup_Click);
			// 
			// toolStripSeparator4
			// 
			resources.ApplyResources(toolStripSeparator4, "toolStripSeparator4");
			toolStripSeparator4.Name = "toolStripSeparator4";
			// 
			// cb_Divisions
			// 
			resources.ApplyResources(cb_Divisions, "cb_Divisions");
			cb_Divisions.Name = "cb_Divisions";
			// 
			// toolStripSeparator5
			// 
			resources.ApplyResources(toolStripSeparator5, "toolStripSeparator5");
			toolStripSeparator5.Name = "toolStripSeparator5";
			// 
			// l_SearchAL
			// 
			resources.ApplyResources(l_SearchAL, "l_SearchAL");
			l_SearchAL.Name = "l_SearchAL";
			l_SearchAL.Click += new System.EventHandler(this.toolStripLabel1_Click);
			// 
			// t_ALSearch
			// 
			resources.ApplyResources(t_ALSearch, "t_ALSearch");
			t_ALSearch.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			t_ALSearch.Name = "t_ALSearch";
			// 
			// menuStrip1
			// 
			resources.ApplyResources(menuStrip1, "menuStrip1");
			menuStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
			menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			badgingToolStripMenuItem});
			menuStrip1.Name = "menuStrip1";
			menuStrip1.Stretch = true;  // Mono gives a menu strip that does not stretch no width in a tool strip panel
			// 
			// badgingToolStripMenuItem
			// 
			resources.ApplyResources(badgingToolStripMenuItem, "badgingToolStripMenuItem");
			badgingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			mi_Documents,
			mi_NotePad,
			mi_Dates,
			mi_AddID,
			mi_MAddTestResults,
			mi_GatherResults,
			mi_BackgroundChecks,
			toolStripMenuItem1,
			mi_ReOpenBadge,
			renewBadgeToolStripMenuItem,
			mi_PreIssue,
			mi_CancelBadge,
			mi_DestroyBadge,
			mi_VoidBadge,
			mi_BadgeReturned,
			toolStripMenuItem3,
			mi_ExportLexis,
			matchImagesToBadgesToolStripMenuItem,
			toolStripMenuItem7,
			mi_ResendReport,
			mi_CollReceipt,
			mi_DFWTRIPSTForm,
			toolStripMenuItem10,
			defineExportTestsToolStripMenuItem,
			exportTestsToolStripMenuItem,
			toolStripMenuItem6,
			mi_PrintActiveList,
			mi_PrintLabels,
			toolStripMenuItem11,
			mi_RemoveFromActiveList,
			mi_ClearActiveList,
			toolStripMenuItem9,
			showHiddenItemsToolStripMenuItem});
			badgingToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Replace;
			badgingToolStripMenuItem.MergeIndex = 47;
			badgingToolStripMenuItem.Name = "badgingToolStripMenuItem";
			// 
			// mi_Documents
			// 
			resources.ApplyResources(mi_Documents, "mi_Documents");
			mi_Documents.Name = "mi_Documents";
			mi_Documents.Click += new System.EventHandler(this.mi_Documents_Click);
			// 
			// mi_NotePad
			// 
			resources.ApplyResources(mi_NotePad, "mi_NotePad");
			mi_NotePad.Name = "mi_NotePad";
			mi_NotePad.Click += new System.EventHandler(this.mi_NotePad_Click);
			// 
			// mi_Dates
			// 
			resources.ApplyResources(mi_Dates, "mi_Dates");
			mi_Dates.Name = "mi_Dates";
			mi_Dates.Click += new System.EventHandler(this.mi_Dates_Click);
			// 
			// mi_AddID
			// 
			resources.ApplyResources(mi_AddID, "mi_AddID");
			mi_AddID.Name = "mi_AddID";
			mi_AddID.Click += new System.EventHandler(this.mi_AddID_Click);
			// 
			// mi_MAddTestResults
			// 
			resources.ApplyResources(mi_MAddTestResults, "mi_MAddTestResults");
			mi_MAddTestResults.Name = "mi_MAddTestResults";
			mi_MAddTestResults.Click += new System.EventHandler(this.mi_MAddTestResults_Click);
			// 
			// mi_GatherResults
			// 
			resources.ApplyResources(mi_GatherResults, "mi_GatherResults");
			mi_GatherResults.Name = "mi_GatherResults";
			mi_GatherResults.Click += new System.EventHandler(this.mi_GatherResults_Click);
			// 
			// mi_BackgroundChecks
			// 
			resources.ApplyResources(mi_BackgroundChecks, "mi_BackgroundChecks");
			mi_BackgroundChecks.Name = "mi_BackgroundChecks";
			mi_BackgroundChecks.Click += new System.EventHandler(this.mi_BackgroundChecks_Click);
			// 
			// toolStripMenuItem1
			// 
			resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
			toolStripMenuItem1.Name = "toolStripMenuItem1";
			// 
			// mi_ReOpenBadge
			// 
			resources.ApplyResources(mi_ReOpenBadge, "mi_ReOpenBadge");
			mi_ReOpenBadge.Name = "mi_ReOpenBadge";
			mi_ReOpenBadge.Click += new System.EventHandler(this.mi_ReOpenBadge_Click);
			// 
			// renewBadgeToolStripMenuItem
			// 
			resources.ApplyResources(renewBadgeToolStripMenuItem, "renewBadgeToolStripMenuItem");
			renewBadgeToolStripMenuItem.Name = "renewBadgeToolStripMenuItem";
			renewBadgeToolStripMenuItem.Click += new System.EventHandler(this.renewBadgeToolStripMenuItem_Click);
			// 
			// mi_PreIssue
			// 
			resources.ApplyResources(mi_PreIssue, "mi_PreIssue");
			mi_PreIssue.Name = "mi_PreIssue";
			mi_PreIssue.Click += new System.EventHandler(this.mi_PreIssue_Click);
			// 
			// mi_CancelBadge
			// 
			resources.ApplyResources(mi_CancelBadge, "mi_CancelBadge");
			mi_CancelBadge.Name = "mi_CancelBadge";
			mi_CancelBadge.Click += new System.EventHandler(this.mi_CancelBadge_Click);
			// 
			// mi_DestroyBadge
			// 
			resources.ApplyResources(mi_DestroyBadge, "mi_DestroyBadge");
			mi_DestroyBadge.Name = "mi_DestroyBadge";
			mi_DestroyBadge.Click += new System.EventHandler(this.mi_DestroyBadge_Click);
			// 
			// mi_VoidBadge
			// 
			resources.ApplyResources(mi_VoidBadge, "mi_VoidBadge");
			mi_VoidBadge.Name = "mi_VoidBadge";
			mi_VoidBadge.Click += new System.EventHandler(this.mi_VoidBadge_Click);
			// 
			// mi_BadgeReturned
			// 
			resources.ApplyResources(mi_BadgeReturned, "mi_BadgeReturned");
			mi_BadgeReturned.Name = "mi_BadgeReturned";
			mi_BadgeReturned.Click += new System.EventHandler(this.mi_BadgeReturned_Click);
			// 
			// toolStripMenuItem3
			// 
			resources.ApplyResources(toolStripMenuItem3, "toolStripMenuItem3");
			toolStripMenuItem3.Name = "toolStripMenuItem3";
			// 
			// mi_ExportLexis
			// 
			resources.ApplyResources(mi_ExportLexis, "mi_ExportLexis");
			mi_ExportLexis.Name = "mi_ExportLexis";
			mi_ExportLexis.Click += new System.EventHandler(this.mi_ExportLexis_Click);
			// 
			// matchImagesToBadgesToolStripMenuItem
			// 
			resources.ApplyResources(matchImagesToBadgesToolStripMenuItem, "matchImagesToBadgesToolStripMenuItem");
			matchImagesToBadgesToolStripMenuItem.Name = "matchImagesToBadgesToolStripMenuItem";
			matchImagesToBadgesToolStripMenuItem.Click += new System.EventHandler(this.matchImagesToBadgesToolStripMenuItem_Click);
			// 
			// toolStripMenuItem7
			// 
			resources.ApplyResources(toolStripMenuItem7, "toolStripMenuItem7");
			toolStripMenuItem7.Name = "toolStripMenuItem7";
			// 
			// mi_ResendReport
			// 
			resources.ApplyResources(mi_ResendReport, "mi_ResendReport");
			mi_ResendReport.Name = "mi_ResendReport";
			mi_ResendReport.Click += new System.EventHandler(this.mi_ResendReport_Click);
			// 
			// mi_CollReceipt
			// 
			resources.ApplyResources(mi_CollReceipt, "mi_CollReceipt");
			mi_CollReceipt.Name = "mi_CollReceipt";
			mi_CollReceipt.Click += new System.EventHandler(this.mi_CollReceipt_Click);
			// 
			// mi_DFWTRIPSTForm
			// 
			resources.ApplyResources(mi_DFWTRIPSTForm, "mi_DFWTRIPSTForm");
			mi_DFWTRIPSTForm.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			mi_DFWTRIPSTAckEN,
			mi_DFWTRIPAckSP});
			mi_DFWTRIPSTForm.Name = "mi_DFWTRIPSTForm";
			// 
			// mi_DFWTRIPSTAckEN
			// 
			resources.ApplyResources(mi_DFWTRIPSTAckEN, "mi_DFWTRIPSTAckEN");
			mi_DFWTRIPSTAckEN.Name = "mi_DFWTRIPSTAckEN";
			mi_DFWTRIPSTAckEN.Click += new System.EventHandler(this.mi_DFWTRIPSTForm_Click);
			// 
			// mi_DFWTRIPAckSP
			// 
			resources.ApplyResources(mi_DFWTRIPAckSP, "mi_DFWTRIPAckSP");
			mi_DFWTRIPAckSP.Name = "mi_DFWTRIPAckSP";
			mi_DFWTRIPAckSP.Click += new System.EventHandler(this.mi_DFWTRIPAckSP_Click);
			// 
			// toolStripMenuItem10
			// 
			resources.ApplyResources(toolStripMenuItem10, "toolStripMenuItem10");
			toolStripMenuItem10.Name = "toolStripMenuItem10";
			// 
			// defineExportTestsToolStripMenuItem
			// 
			resources.ApplyResources(defineExportTestsToolStripMenuItem, "defineExportTestsToolStripMenuItem");
			defineExportTestsToolStripMenuItem.Name = "defineExportTestsToolStripMenuItem";
			defineExportTestsToolStripMenuItem.Click += new System.EventHandler(this.defineExportTestsToolStripMenuItem_Click);
			// 
			// exportTestsToolStripMenuItem
			// 
			resources.ApplyResources(exportTestsToolStripMenuItem, "exportTestsToolStripMenuItem");
			exportTestsToolStripMenuItem.Name = "exportTestsToolStripMenuItem";
			exportTestsToolStripMenuItem.Click += new System.EventHandler(this.exportTestsToolStripMenuItem_Click);
			// 
			// toolStripMenuItem6
			// 
			resources.ApplyResources(toolStripMenuItem6, "toolStripMenuItem6");
			toolStripMenuItem6.Name = "toolStripMenuItem6";
			// 
			// mi_PrintActiveList
			// 
			resources.ApplyResources(mi_PrintActiveList, "mi_PrintActiveList");
			mi_PrintActiveList.Name = "mi_PrintActiveList";
			mi_PrintActiveList.Click += new System.EventHandler(this.mi_PrintActiveList_Click);
			// 
			// mi_PrintLabels
			// 
			resources.ApplyResources(mi_PrintLabels, "mi_PrintLabels");
			mi_PrintLabels.Name = "mi_PrintLabels";
			mi_PrintLabels.Click += new System.EventHandler(this.mi_PrintLabels_Click);
			// 
			// toolStripMenuItem11
			// 
			resources.ApplyResources(toolStripMenuItem11, "toolStripMenuItem11");
			toolStripMenuItem11.Name = "toolStripMenuItem11";
			// 
			// mi_RemoveFromActiveList
			// 
			resources.ApplyResources(mi_RemoveFromActiveList, "mi_RemoveFromActiveList");
			mi_RemoveFromActiveList.Name = "mi_RemoveFromActiveList";
			mi_RemoveFromActiveList.Click += new System.EventHandler(this.mi_RemoveFromActiveList_Click);
			// 
			// mi_ClearActiveList
			// 
			resources.ApplyResources(mi_ClearActiveList, "mi_ClearActiveList");
			mi_ClearActiveList.Name = "mi_ClearActiveList";
			mi_ClearActiveList.Click += new System.EventHandler(this.mi_ClearActiveList_Click);
			// 
			// toolStripMenuItem9
			// 
			resources.ApplyResources(toolStripMenuItem9, "toolStripMenuItem9");
			toolStripMenuItem9.Name = "toolStripMenuItem9";
			// 
			// showHiddenItemsToolStripMenuItem
			// 
			resources.ApplyResources(showHiddenItemsToolStripMenuItem, "showHiddenItemsToolStripMenuItem");
			showHiddenItemsToolStripMenuItem.CheckOnClick = true;
			showHiddenItemsToolStripMenuItem.Name = "showHiddenItemsToolStripMenuItem";
			showHiddenItemsToolStripMenuItem.Click += new System.EventHandler(this.showHiddenItemsToolStripMenuItem_Click);
			// 
			// toolbarIcons
			// 
			this.toolbarIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.toolbarIcons.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("toolbarIcons.ImageStream");
			this.toolbarIcons.TransparentColor = System.Drawing.Color.Transparent;
			this.toolbarIcons.Images.SetKeyName(0, "");
			this.toolbarIcons.Images.SetKeyName(1, "");
			this.toolbarIcons.Images.SetKeyName(2, "");
			this.toolbarIcons.Images.SetKeyName(3, "");
			this.toolbarIcons.Images.SetKeyName(4, "");
			this.toolbarIcons.Images.SetKeyName(5, "");
			this.toolbarIcons.Images.SetKeyName(6, "");
			this.toolbarIcons.Images.SetKeyName(7, "");
			this.toolbarIcons.Images.SetKeyName(8, "");
			this.toolbarIcons.Images.SetKeyName(9, "");
			this.toolbarIcons.Images.SetKeyName(10, "");
			this.toolbarIcons.Images.SetKeyName(11, "");
			this.toolbarIcons.Images.SetKeyName(12, "");
			// 
			// folderBrowserDialog1
			// 
			resources.ApplyResources(folderBrowserDialog1, "folderBrowserDialog1");
			folderBrowserDialog1.ShowNewFolderButton = false;
			// 
			// saveFileDialog1
			// 
			saveFileDialog1.DefaultExt = "csv";
			saveFileDialog1.FileName = "Badging History Report";
			resources.ApplyResources(saveFileDialog1, "saveFileDialog1");
			// 
			// BadgingWindow
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(toolStripContainer1);
			this.MainMenuStrip = menuStrip1;
			this.Name = "BadgingWindow";
			this.ShowInTaskbar = false;
			this.WindowState = FormWindowState.Maximized;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BadgingWindow_FormClosed);
			toolStripContainer1.ContentPanel.ResumeLayout(false);
			toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			toolStripContainer1.TopToolStripPanel.PerformLayout();
			toolStripContainer1.ResumeLayout(false);
			toolStripContainer1.PerformLayout();
			this.tabControl1.ResumeLayout(false);
			this.tp_Active.ResumeLayout(false);
			this.tp_Active.PerformLayout();
			contextMenuStrip1.ResumeLayout(false);
			this.tp_Search.ResumeLayout(false);
			this.tp_Search.PerformLayout();
			tabPage1.ResumeLayout(false);
			tabPage1.PerformLayout();
			toolStrip1.ResumeLayout(false);
			toolStrip1.PerformLayout();
			menuStrip1.ResumeLayout(false);
			menuStrip1.PerformLayout();
			ResumeLayout(false);
		}
		#endregion
	}
}
