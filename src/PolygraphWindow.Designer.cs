namespace HQ
{
    partial class PolygraphWindow
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolygraphWindow));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.ts_Assistant = new System.Windows.Forms.ToolStrip();
            this.b_AsstComplete = new System.Windows.Forms.ToolStripButton();
            this.b_AsstList = new System.Windows.Forms.ToolStripButton();
            this.l_AsstText = new System.Windows.Forms.ToolStripLabel();
            this.ts_Search = new System.Windows.Forms.ToolStrip();
            this.b_Search = new System.Windows.Forms.ToolStripSplitButton();
            this.mi_UseAlternateNames = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_NoSearchLimit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_LimitSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.t_SearchLimit = new System.Windows.Forms.ToolStripTextBox();
            this.t_Search = new System.Windows.Forms.ToolStripTextBox();
            this.b_StopSearch = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.cb_Filter = new System.Windows.Forms.ToolStripComboBox();
            this.c_InvertFilter = new System.Windows.Forms.ToolStripButton();
            this.c_Inactive = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.b_BackDay = new System.Windows.Forms.ToolStripButton();
            this.b_SetDate = new System.Windows.Forms.ToolStripButton();
            this.b_AheadDate = new System.Windows.Forms.ToolStripButton();
            this.l_CurDate = new System.Windows.Forms.ToolStripLabel();
            this.l_ScheduleSummary = new System.Windows.Forms.ToolStripLabel();
            this.cb_SelDateOnly = new System.Windows.Forms.ToolStripButton();
            this.tb_MyExams = new System.Windows.Forms.ToolStripButton();
            this.lv_Locations = new System.Windows.Forms.ListView();
            this.ch_LocName = new System.Windows.Forms.ColumnHeader();
            this.ch_LocScheduled = new System.Windows.Forms.ColumnHeader();
            this.ch_LocReady = new System.Windows.Forms.ColumnHeader();
            this.ch_LocInProgress = new System.Windows.Forms.ColumnHeader();
            this.ch_LocCompleted = new System.Windows.Forms.ColumnHeader();
            this.lv_ExaminerStats = new System.Windows.Forms.ListView();
            this.ch_Examiner2 = new System.Windows.Forms.ColumnHeader();
            this.ch_ExaminerStatus = new System.Windows.Forms.ColumnHeader();
            this.ch_Assigned = new System.Windows.Forms.ColumnHeader();
            this.ch_InProgress = new System.Windows.Forms.ColumnHeader();
            this.ch_Completed = new System.Windows.Forms.ColumnHeader();
            this.lv_Tests = new System.Windows.Forms.ListView();
            this.ch_Icon = new System.Windows.Forms.ColumnHeader();
            this.ch_ExamDate = new System.Windows.Forms.ColumnHeader();
            this.ch_Name = new System.Windows.Forms.ColumnHeader();
            this.ch_TestType = new System.Windows.Forms.ColumnHeader();
            this.ch_Client = new System.Windows.Forms.ColumnHeader();
            this.ch_Status = new System.Windows.Forms.ColumnHeader();
            this.ch_Status2 = new System.Windows.Forms.ColumnHeader();
            this.ch_Examiner = new System.Windows.Forms.ColumnHeader();
            this.ch_Language = new System.Windows.Forms.ColumnHeader();
            this.ch_Comments = new System.Windows.Forms.ColumnHeader();
            this.ch_Location = new System.Windows.Forms.ColumnHeader();
            this.ch_TestContacts = new System.Windows.Forms.ColumnHeader();
            this.ch_Flags = new System.Windows.Forms.ColumnHeader();
            this.ch_ScheduledBy = new System.Windows.Forms.ColumnHeader();
            this.ch_Contractor = new System.Windows.Forms.ColumnHeader();
            this.mi_ListMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_CCheckIn = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CManageExam = new System.Windows.Forms.ToolStripMenuItem();
            this.cm_EnterPayment = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CContacts = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CDocuments = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CWatchVerifEye = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AddDocument = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AssignDocument = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CNotePad = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_SendMessage = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DVDRequest = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EnterPermission = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AddSubpoena = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_SendReport = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_FlagsMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CEditPerson = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CEditSchedule = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CCancelTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CVoidTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CNoShowTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_COpenTest = new System.Windows.Forms.ToolStripMenuItem();
            this.listImages = new System.Windows.Forms.ImageList(this.components);
            this.ts_Clerk = new System.Windows.Forms.ToolStrip();
            this.b_Location = new System.Windows.Forms.ToolStripButton();
            this.b_ManageExam = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.b_EditPerson = new System.Windows.Forms.ToolStripButton();
            this.b_EditSchedule = new System.Windows.Forms.ToolStripButton();
            this.b_Assign = new System.Windows.Forms.ToolStripButton();
            this.b_Checklist = new System.Windows.Forms.ToolStripButton();
            this.b_Checkin = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.l_Status = new System.Windows.Forms.ToolStripLabel();
            this.b_PolyStatus = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.b_PrintAnswers = new System.Windows.Forms.ToolStripButton();
            this.b_OfficeNotes = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.b_DetailReport = new System.Windows.Forms.ToolStripButton();
            this.b_EditComments = new System.Windows.Forms.ToolStripButton();
            this.b_Review = new System.Windows.Forms.ToolStripButton();
            this.b_ExamMapper = new System.Windows.Forms.ToolStripButton();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.polygraphsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolbarsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_SearchExaminer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_ShowCancels = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ShowVoids = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ShowAutomatedTests = new System.Windows.Forms.ToolStripMenuItem();
            this.offlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_OfflineExport = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_OfflineCancel = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_OfflineImport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CreateOfflineSettingsDB = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AllaNor = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ExaminerLocation = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_ScheduleOne = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Schedule = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CreateTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_MergeItems = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CancelTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_NoShowTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_VoidTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ReopenTest = new System.Windows.Forms.ToolStripMenuItem();
            this.reviewerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ReviewPreTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ReviewExam = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ReviewPostTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ReviewFinalize = new System.Windows.Forms.ToolStripMenuItem();
            this.setLanguageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_SetEnglish = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_SetSpanish = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_SetLocation = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_TestContacts = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ExamDates = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_UndoCheckIn = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_LogoutUser = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_Docs = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Payment = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_GetSignatures = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_PolyNotePad = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_PrintTTCard = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ExamLog = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_ExportPolys = new System.Windows.Forms.ToolStripMenuItem();
            this.defineExportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportTestsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_PrintDetailReports = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_TestAnalyzer = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ChartRunner = new System.Windows.Forms.ToolStripMenuItem();
            this.toolbarImages = new System.Windows.Forms.ImageList(this.components);
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.sfd_Offline = new System.Windows.Forms.SaveFileDialog();
            this.ofd_Offline = new System.Windows.Forms.OpenFileDialog();
            this.flagsImages = new System.Windows.Forms.ImageList(this.components);
            this.il_Comments = new System.Windows.Forms.ImageList(this.components);
            this.mi_COAddToSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.ts_Assistant.SuspendLayout();
            this.ts_Search.SuspendLayout();
            this.mi_ListMenu.SuspendLayout();
            this.ts_Clerk.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.ts_Assistant);
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.ts_Search);
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Locations);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_ExaminerStats);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_Tests);
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.ts_Clerk);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
            // 
            // ts_Assistant
            // 
            this.ts_Assistant.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(240)))), ((int)(((byte)(255)))));
            resources.ApplyResources(this.ts_Assistant, "ts_Assistant");
            this.ts_Assistant.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_AsstComplete,
            this.b_AsstList,
            this.l_AsstText});
            this.ts_Assistant.Name = "ts_Assistant";
            // 
            // b_AsstComplete
            // 
            this.b_AsstComplete.AutoToolTip = false;
            this.b_AsstComplete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.b_AsstComplete, "b_AsstComplete");
            this.b_AsstComplete.Image = global::HQ.Properties.Resources.confirm;
            this.b_AsstComplete.Name = "b_AsstComplete";
            // 
            // b_AsstList
            // 
            this.b_AsstList.AutoToolTip = false;
            this.b_AsstList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.b_AsstList, "b_AsstList");
            this.b_AsstList.Image = global::HQ.Properties.Resources.checklist;
            this.b_AsstList.Name = "b_AsstList";
            // 
            // l_AsstText
            // 
            this.l_AsstText.Name = "l_AsstText";
            resources.ApplyResources(this.l_AsstText, "l_AsstText");
            // 
            // ts_Search
            // 
            resources.ApplyResources(this.ts_Search, "ts_Search");
            this.ts_Search.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_Search,
            this.t_Search,
            this.b_StopSearch,
            this.toolStripSeparator3,
            this.toolStripLabel1,
            this.cb_Filter,
            this.c_InvertFilter,
            this.c_Inactive,
            this.toolStripSeparator9,
            this.b_BackDay,
            this.b_SetDate,
            this.b_AheadDate,
            this.l_CurDate,
            this.l_ScheduleSummary,
            this.cb_SelDateOnly,
            this.tb_MyExams});
            this.ts_Search.Name = "ts_Search";
            this.ts_Search.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ts_Search_ItemClicked);
            // 
            // b_Search
            // 
            this.b_Search.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_Search.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_UseAlternateNames,
            this.mi_NoSearchLimit,
            this.toolStripSeparator4,
            this.mi_LimitSearch,
            this.t_SearchLimit});
            resources.ApplyResources(this.b_Search, "b_Search");
            this.b_Search.Name = "b_Search";
            // 
            // mi_UseAlternateNames
            // 
            this.mi_UseAlternateNames.Checked = true;
            this.mi_UseAlternateNames.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_UseAlternateNames.CheckOnClick = true;
            this.mi_UseAlternateNames.Name = "mi_UseAlternateNames";
            resources.ApplyResources(this.mi_UseAlternateNames, "mi_UseAlternateNames");
            this.mi_UseAlternateNames.Click += new System.EventHandler(this.mi_UseAlternateNames_Click);
            // 
            // mi_NoSearchLimit
            // 
            this.mi_NoSearchLimit.Checked = true;
            this.mi_NoSearchLimit.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_NoSearchLimit.Name = "mi_NoSearchLimit";
            resources.ApplyResources(this.mi_NoSearchLimit, "mi_NoSearchLimit");
            this.mi_NoSearchLimit.Click += new System.EventHandler(this.mi_NoSearchLimit_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // mi_LimitSearch
            // 
            this.mi_LimitSearch.Name = "mi_LimitSearch";
            resources.ApplyResources(this.mi_LimitSearch, "mi_LimitSearch");
            this.mi_LimitSearch.Click += new System.EventHandler(this.mi_LimitSearch_Click);
            // 
            // t_SearchLimit
            // 
            this.t_SearchLimit.Name = "t_SearchLimit";
            resources.ApplyResources(this.t_SearchLimit, "t_SearchLimit");
            this.t_SearchLimit.TextChanged += new System.EventHandler(this.t_SearchLimit_TextChanged);
            // 
            // t_Search
            // 
            this.t_Search.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.t_Search.Name = "t_Search";
            resources.ApplyResources(this.t_Search, "t_Search");
            // 
            // b_StopSearch
            // 
            this.b_StopSearch.AutoToolTip = false;
            this.b_StopSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.b_StopSearch, "b_StopSearch");
            this.b_StopSearch.Name = "b_StopSearch";
            this.b_StopSearch.Click += new System.EventHandler(this.b_StopSearch_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            // 
            // cb_Filter
            // 
            this.cb_Filter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Filter.Name = "cb_Filter";
            resources.ApplyResources(this.cb_Filter, "cb_Filter");
            this.cb_Filter.Sorted = true;
            this.cb_Filter.SelectedIndexChanged += new System.EventHandler(this.cb_Filter_SelectedIndexChanged);
            // 
            // c_InvertFilter
            // 
            this.c_InvertFilter.AutoToolTip = false;
            this.c_InvertFilter.CheckOnClick = true;
            this.c_InvertFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.c_InvertFilter, "c_InvertFilter");
            this.c_InvertFilter.Name = "c_InvertFilter";
            this.c_InvertFilter.CheckedChanged += new System.EventHandler(this.c_InvertFilter_CheckedChanged);
            // 
            // c_Inactive
            // 
            this.c_Inactive.AutoToolTip = false;
            this.c_Inactive.CheckOnClick = true;
            resources.ApplyResources(this.c_Inactive, "c_Inactive");
            this.c_Inactive.Name = "c_Inactive";
            this.c_Inactive.CheckedChanged += new System.EventHandler(this.c_Inactive_CheckedChanged);
            this.c_Inactive.Click += new System.EventHandler(this.c_Inactive_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            // 
            // b_BackDay
            // 
            this.b_BackDay.AutoToolTip = false;
            this.b_BackDay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.b_BackDay, "b_BackDay");
            this.b_BackDay.Name = "b_BackDay";
            this.b_BackDay.Click += new System.EventHandler(this.b_BackDay_Click);
            // 
            // b_SetDate
            // 
            this.b_SetDate.AutoToolTip = false;
            this.b_SetDate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.b_SetDate, "b_SetDate");
            this.b_SetDate.Name = "b_SetDate";
            this.b_SetDate.Click += new System.EventHandler(this.b_SetDate_Click);
            // 
            // b_AheadDate
            // 
            this.b_AheadDate.AutoToolTip = false;
            this.b_AheadDate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.b_AheadDate, "b_AheadDate");
            this.b_AheadDate.Name = "b_AheadDate";
            this.b_AheadDate.Click += new System.EventHandler(this.b_AheadDate_Click);
            // 
            // l_CurDate
            // 
            this.l_CurDate.Name = "l_CurDate";
            resources.ApplyResources(this.l_CurDate, "l_CurDate");
            this.l_CurDate.DoubleClick += new System.EventHandler(this.l_CurDate_DoubleClick);
            // 
            // l_ScheduleSummary
            // 
            this.l_ScheduleSummary.Name = "l_ScheduleSummary";
            resources.ApplyResources(this.l_ScheduleSummary, "l_ScheduleSummary");
            // 
            // cb_SelDateOnly
            // 
            this.cb_SelDateOnly.AutoToolTip = false;
            this.cb_SelDateOnly.CheckOnClick = true;
            resources.ApplyResources(this.cb_SelDateOnly, "cb_SelDateOnly");
            this.cb_SelDateOnly.Name = "cb_SelDateOnly";
            this.cb_SelDateOnly.Click += new System.EventHandler(this.cb_SelDateOnly_Click);
            // 
            // tb_MyExams
            // 
            this.tb_MyExams.AutoToolTip = false;
            this.tb_MyExams.CheckOnClick = true;
            resources.ApplyResources(this.tb_MyExams, "tb_MyExams");
            this.tb_MyExams.Name = "tb_MyExams";
            this.tb_MyExams.Click += new System.EventHandler(this.tb_MyExams_Click);
            // 
            // lv_Locations
            // 
            resources.ApplyResources(this.lv_Locations, "lv_Locations");
            this.lv_Locations.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_LocName,
            this.ch_LocScheduled,
            this.ch_LocReady,
            this.ch_LocInProgress,
            this.ch_LocCompleted});
            this.lv_Locations.FullRowSelect = true;
            this.lv_Locations.GridLines = true;
            this.lv_Locations.Name = "lv_Locations";
            this.lv_Locations.UseCompatibleStateImageBehavior = false;
            this.lv_Locations.View = System.Windows.Forms.View.Details;
            this.lv_Locations.CheckBoxes = true;
            this.lv_Locations.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lv_Locations_ItemChecked);
            // 
            // ch_LocName
            // 
            resources.ApplyResources(this.ch_LocName, "ch_LocName");
            // 
            // ch_LocScheduled
            // 
            resources.ApplyResources(this.ch_LocScheduled, "ch_LocScheduled");
            // 
            // ch_LocReady
            // 
            resources.ApplyResources(this.ch_LocReady, "ch_LocReady");
            // 
            // ch_LocInProgress
            // 
            resources.ApplyResources(this.ch_LocInProgress, "ch_LocInProgress");
            // 
            // ch_LocCompleted
            // 
            resources.ApplyResources(this.ch_LocCompleted, "ch_LocCompleted");
            // 
            // lv_ExaminerStats
            // 
            resources.ApplyResources(this.lv_ExaminerStats, "lv_ExaminerStats");
            this.lv_ExaminerStats.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Examiner2,
            this.ch_ExaminerStatus,
            this.ch_Assigned,
            this.ch_InProgress,
            this.ch_Completed});
            this.lv_ExaminerStats.FullRowSelect = true;
            this.lv_ExaminerStats.GridLines = true;
            this.lv_ExaminerStats.Name = "lv_ExaminerStats";
            this.lv_ExaminerStats.UseCompatibleStateImageBehavior = false;
            this.lv_ExaminerStats.View = System.Windows.Forms.View.Details;
            // 
            // ch_Examiner2
            // 
            resources.ApplyResources(this.ch_Examiner2, "ch_Examiner2");
            // 
            // ch_ExaminerStatus
            // 
            resources.ApplyResources(this.ch_ExaminerStatus, "ch_ExaminerStatus");
            // 
            // ch_Assigned
            // 
            resources.ApplyResources(this.ch_Assigned, "ch_Assigned");
            // 
            // ch_InProgress
            // 
            resources.ApplyResources(this.ch_InProgress, "ch_InProgress");
            // 
            // ch_Completed
            // 
            resources.ApplyResources(this.ch_Completed, "ch_Completed");
            // 
            // lv_Tests
            // 
            resources.ApplyResources(this.lv_Tests, "lv_Tests");
            this.lv_Tests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Icon,
            this.ch_ExamDate,
            this.ch_Name,
            this.ch_TestType,
            this.ch_Client,
            this.ch_Status,
            this.ch_Status2,
            this.ch_Examiner,
            this.ch_Language,
            this.ch_Comments,
            this.ch_Location,
            this.ch_TestContacts,
            this.ch_Flags,
            this.ch_ScheduledBy,
            this.ch_Contractor});
            this.lv_Tests.ContextMenuStrip = this.mi_ListMenu;
            this.lv_Tests.FullRowSelect = true;
            this.lv_Tests.GridLines = true;
            this.lv_Tests.Name = "lv_Tests";
            this.lv_Tests.ShowItemToolTips = true;
            this.lv_Tests.SmallImageList = this.listImages;
            this.lv_Tests.UseCompatibleStateImageBehavior = false;
            this.lv_Tests.View = System.Windows.Forms.View.Details;
            this.lv_Tests.SelectedIndexChanged += new System.EventHandler(this.lv_Tests_SelectedIndexChanged);
            this.lv_Tests.DoubleClick += new System.EventHandler(this.lv_Tests_DoubleClick);
            // 
            // ch_Icon
            // 
            resources.ApplyResources(this.ch_Icon, "ch_Icon");
            // 
            // ch_ExamDate
            // 
            resources.ApplyResources(this.ch_ExamDate, "ch_ExamDate");
            // 
            // ch_Name
            // 
            resources.ApplyResources(this.ch_Name, "ch_Name");
            // 
            // ch_TestType
            // 
            resources.ApplyResources(this.ch_TestType, "ch_TestType");
            // 
            // ch_Client
            // 
            resources.ApplyResources(this.ch_Client, "ch_Client");
            // 
            // ch_Status
            // 
            resources.ApplyResources(this.ch_Status, "ch_Status");
            // 
            // ch_Status2
            // 
            resources.ApplyResources(this.ch_Status2, "ch_Status2");
            // 
            // ch_Examiner
            // 
            resources.ApplyResources(this.ch_Examiner, "ch_Examiner");
            // 
            // ch_Language
            // 
            resources.ApplyResources(this.ch_Language, "ch_Language");
            // 
            // ch_Comments
            // 
            resources.ApplyResources(this.ch_Comments, "ch_Comments");
            // 
            // ch_Location
            // 
            resources.ApplyResources(this.ch_Location, "ch_Location");
            // 
            // ch_TestContacts
            // 
            resources.ApplyResources(this.ch_TestContacts, "ch_TestContacts");
            // 
            // ch_Flags
            // 
            resources.ApplyResources(this.ch_Flags, "ch_Flags");
            // 
            // ch_ScheduledBy
            // 
            resources.ApplyResources(this.ch_ScheduledBy, "ch_ScheduledBy");
            // 
            // ch_Contractor
            // 
            resources.ApplyResources(this.ch_Contractor, "ch_Contractor");
            // 
            // mi_ListMenu
            // 
            this.mi_ListMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_CCheckIn,
            this.mi_CManageExam,
            this.cm_EnterPayment,
            this.mi_CWatchVerifEye,
            this.toolStripMenuItem5,
            this.mi_CContacts,
            this.mi_CDocuments,
            this.mi_AddDocument,
            this.mi_AssignDocument,
            this.mi_CNotePad,
            this.mi_SendMessage,
            this.mi_DVDRequest,
            this.mi_AddSubpoena,
            this.mi_EnterPermission,
            this.mi_SendReport,
            this.mi_FlagsMenu,
            this.toolStripMenuItem4,
            this.mi_CEditPerson,
            this.mi_COAddToSearch,
            this.mi_CEditSchedule,
            this.toolStripMenuItem3,
            this.mi_CCancelTest,
            this.mi_CVoidTest,
            this.mi_CNoShowTest,
            this.mi_COpenTest});
            this.mi_ListMenu.Name = "contextMenuStrip1";
            resources.ApplyResources(this.mi_ListMenu, "mi_ListMenu");
            this.mi_ListMenu.Opening += new System.ComponentModel.CancelEventHandler(this.mi_ListMenu_Opening);
            // 
            // mi_CCheckIn
            // 
            this.mi_CCheckIn.Image = global::HQ.Properties.Resources.addtask;
            this.mi_CCheckIn.Name = "mi_CCheckIn";
            resources.ApplyResources(this.mi_CCheckIn, "mi_CCheckIn");
            this.mi_CCheckIn.Click += new System.EventHandler(this.mi_CCheckIn_Click);
            // 
            // mi_CManageExam
            // 
            this.mi_CManageExam.Name = "mi_CManageExam";
            resources.ApplyResources(this.mi_CManageExam, "mi_CManageExam");
            this.mi_CManageExam.Click += new System.EventHandler(this.mi_CManageExam_Click);
            // 
            // cm_EnterPayment
            // 
            this.cm_EnterPayment.Image = global::HQ.Properties.Resources.Cash32;
            this.cm_EnterPayment.Name = "cm_EnterPayment";
            resources.ApplyResources(this.cm_EnterPayment, "cm_EnterPayment");
            this.cm_EnterPayment.Click += new System.EventHandler(this.cm_EnterPayment_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
            // 
            // mi_CContacts
            // 
            this.mi_CContacts.Name = "mi_CContacts";
            resources.ApplyResources(this.mi_CContacts, "mi_CContacts");
            this.mi_CContacts.Click += new System.EventHandler(this.mi_CContacts_Click);
            // 
            // mi_CDocuments
            // 
            this.mi_CDocuments.Image = global::HQ.Properties.Resources.openfolder;
            this.mi_CDocuments.Name = "mi_CDocuments";
            resources.ApplyResources(this.mi_CDocuments, "mi_CDocuments");
            this.mi_CDocuments.Click += new System.EventHandler(this.mi_CDocuments_Click);
            // 
            // mi_CWatchVerifEye
            // 
            this.mi_CWatchVerifEye.Name = "mi_CWatchVerifEye";
            resources.ApplyResources(this.mi_CWatchVerifEye, "mi_CWatchVerifEye");
            this.mi_CWatchVerifEye.Click += new System.EventHandler(this.mi_CWatchVerifEye_Click);
            // 
            // mi_AddDocument
            // 
            this.mi_AddDocument.Image = global::HQ.Properties.Resources.proposal;
            this.mi_AddDocument.Name = "mi_AddDocument";
            resources.ApplyResources(this.mi_AddDocument, "mi_AddDocument");
            this.mi_AddDocument.Click += new System.EventHandler(this.mi_AddDocument_Click);
            // 
            // mi_AssignDocument
            // 
            this.mi_AssignDocument.Image = global::HQ.Properties.Resources.proposal;
            this.mi_AssignDocument.Name = "mi_AssignDocument";
            resources.ApplyResources(this.mi_AssignDocument, "mi_AssignDocument");
            this.mi_AssignDocument.Click += new System.EventHandler(this.mi_AssignDocument_Click);
            // 
            // mi_CNotePad
            // 
            this.mi_CNotePad.Image = global::HQ.Properties.Resources.note;
            this.mi_CNotePad.Name = "mi_CNotePad";
            resources.ApplyResources(this.mi_CNotePad, "mi_CNotePad");
            this.mi_CNotePad.Click += new System.EventHandler(this.mi_CNotePad_Click);
            // 
            // mi_SendMessage
            // 
            this.mi_SendMessage.Image = global::HQ.Properties.Resources.mail;
            this.mi_SendMessage.Name = "mi_SendMessage";
            resources.ApplyResources(this.mi_SendMessage, "mi_SendMessage");
            this.mi_SendMessage.Click += new System.EventHandler(this.mi_SendMessage_Click);
            // 
            // mi_DVDRequest
            // 
            this.mi_DVDRequest.Image = global::HQ.Properties.Resources.add;
            this.mi_DVDRequest.Name = "mi_DVDRequest";
            resources.ApplyResources(this.mi_DVDRequest, "mi_DVDRequest");
            this.mi_DVDRequest.Click += new System.EventHandler(this.mi_DVDRequest_Click);
            // 
            // mi_EnterPermission
            // 
            this.mi_EnterPermission.Image = global::HQ.Properties.Resources.add;
            this.mi_EnterPermission.Name = "mi_EnterPermission";
            resources.ApplyResources(this.mi_EnterPermission, "mi_EnterPermission");
            this.mi_EnterPermission.Click += new System.EventHandler(this.mi_EnterPermission_Click);
            // 
            // mi_AddSubpoena
            // 
            resources.ApplyResources(this.mi_AddSubpoena, "mi_AddSubpoena");
            this.mi_AddSubpoena.Name = "mi_AddSubpoena";
            this.mi_AddSubpoena.Click += new System.EventHandler(this.mi_AddSubpoena_Click);
            // 
            // mi_SendReport
            // 
            this.mi_SendReport.Image = global::HQ.Properties.Resources.proposal;
            this.mi_SendReport.Name = "mi_SendReport";
            resources.ApplyResources(this.mi_SendReport, "mi_SendReport");
            this.mi_SendReport.Click += new System.EventHandler(this.mi_SendReport_Click);
            // 
            // mi_FlagsMenu
            // 
            this.mi_FlagsMenu.Name = "mi_FlagsMenu";
            resources.ApplyResources(this.mi_FlagsMenu, "mi_FlagsMenu");
            this.mi_FlagsMenu.Click += new System.EventHandler(this.mi_FlagsMenu_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // mi_CEditPerson
            // 
            this.mi_CEditPerson.Image = global::HQ.Properties.Resources.client;
            this.mi_CEditPerson.Name = "mi_CEditPerson";
            resources.ApplyResources(this.mi_CEditPerson, "mi_CEditPerson");
            this.mi_CEditPerson.Click += new System.EventHandler(this.mi_CEditPerson_Click);
            // 
            // mi_CEditSchedule
            // 
            this.mi_CEditSchedule.Image = global::HQ.Properties.Resources.date;
            this.mi_CEditSchedule.Name = "mi_CEditSchedule";
            resources.ApplyResources(this.mi_CEditSchedule, "mi_CEditSchedule");
            this.mi_CEditSchedule.Click += new System.EventHandler(this.mi_CEditSchedule_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            this.toolStripMenuItem3.Click += new System.EventHandler(this.toolStripMenuItem3_Click);
            // 
            // mi_CCancelTest
            // 
            this.mi_CCancelTest.Name = "mi_CCancelTest";
            resources.ApplyResources(this.mi_CCancelTest, "mi_CCancelTest");
            this.mi_CCancelTest.Click += new System.EventHandler(this.mi_CCancelTest_Click);
            // 
            // mi_CVoidTest
            // 
            this.mi_CVoidTest.Name = "mi_CVoidTest";
            resources.ApplyResources(this.mi_CVoidTest, "mi_CVoidTest");
            this.mi_CVoidTest.Click += new System.EventHandler(this.mi_CVoidTest_Click);
            // 
            // mi_CNoShowTest
            // 
            this.mi_CNoShowTest.Name = "mi_CNoShowTest";
            resources.ApplyResources(this.mi_CNoShowTest, "mi_CNoShowTest");
            this.mi_CNoShowTest.Click += new System.EventHandler(this.mi_NoShowTest_Click);
            // 
            // mi_COpenTest
            // 
            this.mi_COpenTest.Name = "mi_COpenTest";
            resources.ApplyResources(this.mi_COpenTest, "mi_COpenTest");
            this.mi_COpenTest.Click += new System.EventHandler(this.mi_COpenTest_Click);
            // 
            // listImages
            // 
            this.listImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.listImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("listImages.ImageStream")));
            this.listImages.TransparentColor = System.Drawing.Color.Transparent;
            this.listImages.Images.SetKeyName(0, "alert.png");
            this.listImages.Images.SetKeyName(1, "RedCamera.bmp");
            this.listImages.Images.SetKeyName(2, "lock.png");
            this.listImages.Images.SetKeyName(3, "task.png");
            this.listImages.Images.SetKeyName(4, "payroll.png");
            this.listImages.Images.SetKeyName(5, "Video_open.png");
            this.listImages.Images.SetKeyName(6, "Video_closed.png");
            this.listImages.Images.SetKeyName(7, "Video_red.png");
            this.listImages.Images.SetKeyName(8, "WalkAbout.ico");
            this.listImages.Images.SetKeyName(9, "icon-eye-open16.png");
            this.listImages.Images.SetKeyName(10, "verifeye16.png");
            // 
            // ts_Clerk
            // 
            resources.ApplyResources(this.ts_Clerk, "ts_Clerk");
            this.ts_Clerk.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.ts_Clerk.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_Location,
            this.b_ManageExam,
            this.toolStripSeparator11,
            this.b_EditPerson,
            this.b_EditSchedule,
            this.b_Assign,
            this.b_Checklist,
            this.b_Checkin,
            this.toolStripSeparator1,
            this.l_Status,
            this.b_PolyStatus,
            this.toolStripSeparator2,
            this.b_PrintAnswers,
            this.b_OfficeNotes,
            this.toolStripSeparator12,
            this.b_DetailReport,
            this.b_EditComments,
            this.b_Review,
            this.b_ExamMapper});
            this.ts_Clerk.Name = "ts_Clerk";
            this.ts_Clerk.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ts_Clerk_ItemClicked);
            // 
            // b_Location
            // 
            resources.ApplyResources(this.b_Location, "b_Location");
            this.b_Location.Name = "b_Location";
            this.b_Location.Click += new System.EventHandler(this.B_Location_Click);
            // 
            // b_ManageExam
            // 
            resources.ApplyResources(this.b_ManageExam, "b_ManageExam");
            this.b_ManageExam.Name = "b_ManageExam";
            this.b_ManageExam.Click += new System.EventHandler(this.b_ManageExam_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            resources.ApplyResources(this.toolStripSeparator11, "toolStripSeparator11");
            // 
            // b_EditPerson
            // 
            resources.ApplyResources(this.b_EditPerson, "b_EditPerson");
            this.b_EditPerson.Name = "b_EditPerson";
            this.b_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
            // 
            // b_EditSchedule
            // 
            resources.ApplyResources(this.b_EditSchedule, "b_EditSchedule");
            this.b_EditSchedule.Name = "b_EditSchedule";
            this.b_EditSchedule.Click += new System.EventHandler(this.b_EditSchedule_Click);
            // 
            // b_Assign
            // 
            resources.ApplyResources(this.b_Assign, "b_Assign");
            this.b_Assign.Name = "b_Assign";
            this.b_Assign.Click += new System.EventHandler(this.b_Assign_Click);
            // 
            // b_Checklist
            // 
            resources.ApplyResources(this.b_Checklist, "b_Checklist");
            this.b_Checklist.Name = "b_Checklist";
            this.b_Checklist.Click += new System.EventHandler(this.b_Checklist_Click);
            // 
            // b_Checkin
            // 
            resources.ApplyResources(this.b_Checkin, "b_Checkin");
            this.b_Checkin.Name = "b_Checkin";
            this.b_Checkin.Click += new System.EventHandler(this.b_Checkin_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // l_Status
            // 
            this.l_Status.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.l_Status.Name = "l_Status";
            resources.ApplyResources(this.l_Status, "l_Status");
            this.l_Status.Click += new System.EventHandler(this.l_Status_Click);
            // 
            // b_PolyStatus
            // 
            this.b_PolyStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.b_PolyStatus, "b_PolyStatus");
            this.b_PolyStatus.Name = "b_PolyStatus";
            this.b_PolyStatus.Click += new System.EventHandler(this.b_PolyStatus_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // b_PrintAnswers
            // 
            resources.ApplyResources(this.b_PrintAnswers, "b_PrintAnswers");
            this.b_PrintAnswers.Name = "b_PrintAnswers";
            this.b_PrintAnswers.Click += new System.EventHandler(this.b_PrintAnswers_Click);
            // 
            // b_OfficeNotes
            // 
            resources.ApplyResources(this.b_OfficeNotes, "b_OfficeNotes");
            this.b_OfficeNotes.Name = "b_OfficeNotes";
            this.b_OfficeNotes.Click += new System.EventHandler(this.b_OfficeNotes_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            resources.ApplyResources(this.toolStripSeparator12, "toolStripSeparator12");
            // 
            // b_DetailReport
            // 
            resources.ApplyResources(this.b_DetailReport, "b_DetailReport");
            this.b_DetailReport.Name = "b_DetailReport";
            this.b_DetailReport.Click += new System.EventHandler(this.b_DetailReport_Click);
            // 
            // b_EditComments
            // 
            resources.ApplyResources(this.b_EditComments, "b_EditComments");
            this.b_EditComments.Name = "b_EditComments";
            this.b_EditComments.Click += new System.EventHandler(this.b_EditComments_Click);
            // 
            // b_Review
            // 
            resources.ApplyResources(this.b_Review, "b_Review");
            this.b_Review.Name = "b_Review";
            this.b_Review.Click += new System.EventHandler(this.b_Review_Click);
            // 
            // b_ExamMapper
            // 
            resources.ApplyResources(this.b_ExamMapper, "b_ExamMapper");
            this.b_ExamMapper.Name = "b_ExamMapper";
            this.b_ExamMapper.Click += new System.EventHandler(this.b_ExamMapper_Click);
            // 
            // menuStrip1
            // 
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.polygraphsToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
            // 
            // polygraphsToolStripMenuItem
            // 
            this.polygraphsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolbarsToolStripMenuItem,
            this.offlineToolStripMenuItem,
            this.mi_AllaNor,
            this.mi_ExaminerLocation,
            this.toolStripMenuItem2,
            this.mi_ScheduleOne,
            this.mi_Schedule,
            this.mi_CreateTest,
            this.mi_MergeItems,
            this.toolStripSeparator8,
            this.mi_CancelTest,
            this.mi_NoShowTest,
            this.mi_VoidTest,
            this.mi_ReopenTest,
            this.reviewerToolStripMenuItem,
            this.setLanguageToolStripMenuItem,
            this.mi_SetLocation,
            this.mi_TestContacts,
            this.mi_ExamDates,
            this.toolStripSeparator5,
            this.mi_UndoCheckIn,
            this.mi_LogoutUser,
            this.toolStripSeparator6,
            this.mi_Docs,
            this.mi_Payment,
            this.mi_GetSignatures,
            this.toolStripMenuItem6,
            this.mi_PolyNotePad,
            this.mi_PrintTTCard,
            this.mi_ExamLog,
            this.toolStripSeparator7,
            this.mi_ExportPolys,
            this.defineExportsToolStripMenuItem,
            this.exportTestsToolStripMenuItem,
            this.mi_PrintDetailReports,
            this.mi_TestAnalyzer,
            this.mi_ChartRunner});
            this.polygraphsToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Replace;
            this.polygraphsToolStripMenuItem.MergeIndex = 47;
            this.polygraphsToolStripMenuItem.Name = "polygraphsToolStripMenuItem";
            resources.ApplyResources(this.polygraphsToolStripMenuItem, "polygraphsToolStripMenuItem");
            this.polygraphsToolStripMenuItem.Click += new System.EventHandler(this.polygraphsToolStripMenuItem_Click);
            // 
            // toolbarsToolStripMenuItem
            // 
            this.toolbarsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_SearchExaminer,
            this.toolStripSeparator10,
            this.mi_ShowCancels,
            this.mi_ShowVoids,
            this.mi_ShowAutomatedTests});
            this.toolbarsToolStripMenuItem.Name = "toolbarsToolStripMenuItem";
            resources.ApplyResources(this.toolbarsToolStripMenuItem, "toolbarsToolStripMenuItem");
            // 
            // mi_SearchExaminer
            // 
            this.mi_SearchExaminer.Name = "mi_SearchExaminer";
            resources.ApplyResources(this.mi_SearchExaminer, "mi_SearchExaminer");
            this.mi_SearchExaminer.Click += new System.EventHandler(this.mi_SearchExaminer_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
            // 
            // mi_ShowCancels
            // 
            this.mi_ShowCancels.Checked = true;
            this.mi_ShowCancels.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_ShowCancels.Name = "mi_ShowCancels";
            resources.ApplyResources(this.mi_ShowCancels, "mi_ShowCancels");
            this.mi_ShowCancels.Click += new System.EventHandler(this.mi_ShowCancels_Click);
            // 
            // mi_ShowVoids
            // 
            this.mi_ShowVoids.Name = "mi_ShowVoids";
            resources.ApplyResources(this.mi_ShowVoids, "mi_ShowVoids");
            this.mi_ShowVoids.Click += new System.EventHandler(this.mi_ShowVoids_Click);
            // 
            // mi_ShowAutomatedTests
            // 
            this.mi_ShowAutomatedTests.Checked = false;
            this.mi_ShowAutomatedTests.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.mi_ShowAutomatedTests.Name = "mi_ShowAutomatedTests";
            resources.ApplyResources(this.mi_ShowAutomatedTests, "mi_ShowAutomatedTests");
            this.mi_ShowAutomatedTests.Click += new System.EventHandler(this.mi_ShowAutomatedTests_Click);
            // 
            // offlineToolStripMenuItem
            // 
            this.offlineToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_OfflineExport,
            this.mi_OfflineCancel,
            this.mi_OfflineImport,
            this.toolStripMenuItem1,
            this.mi_CreateOfflineSettingsDB});
            resources.ApplyResources(this.offlineToolStripMenuItem, "offlineToolStripMenuItem");
            this.offlineToolStripMenuItem.Name = "offlineToolStripMenuItem";
            // 
            // mi_OfflineExport
            // 
            this.mi_OfflineExport.Name = "mi_OfflineExport";
            resources.ApplyResources(this.mi_OfflineExport, "mi_OfflineExport");
            this.mi_OfflineExport.Click += new System.EventHandler(this.mi_OfflineExport_Click);
            // 
            // mi_OfflineCancel
            // 
            this.mi_OfflineCancel.Name = "mi_OfflineCancel";
            resources.ApplyResources(this.mi_OfflineCancel, "mi_OfflineCancel");
            this.mi_OfflineCancel.Click += new System.EventHandler(this.mi_OfflineCancel_Click);
            // 
            // mi_OfflineImport
            // 
            this.mi_OfflineImport.Name = "mi_OfflineImport";
            resources.ApplyResources(this.mi_OfflineImport, "mi_OfflineImport");
            this.mi_OfflineImport.Click += new System.EventHandler(this.mi_OfflineImport_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // mi_CreateOfflineSettingsDB
            // 
            this.mi_CreateOfflineSettingsDB.Name = "mi_CreateOfflineSettingsDB";
            resources.ApplyResources(this.mi_CreateOfflineSettingsDB, "mi_CreateOfflineSettingsDB");
            this.mi_CreateOfflineSettingsDB.Click += new System.EventHandler(this.mi_CreateOfflineSettingsDB_Click);
            // 
            // mi_AllaNor
            // 
            resources.ApplyResources(this.mi_AllaNor, "mi_AllaNor");
            this.mi_AllaNor.Name = "mi_AllaNor";
            this.mi_AllaNor.Click += new System.EventHandler(this.mi_AllaNor_Click);
            // 
            // mi_ExaminerLocation
            // 
            resources.ApplyResources(this.mi_ExaminerLocation, "mi_ExaminerLocation");
            this.mi_ExaminerLocation.Name = "mi_ExaminerLocation";
            this.mi_ExaminerLocation.Click += new System.EventHandler(this.mi_ExaminerLocation_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // mi_ScheduleOne
            // 
            this.mi_ScheduleOne.Image = global::HQ.Properties.Resources.date;
            this.mi_ScheduleOne.Name = "mi_ScheduleOne";
            resources.ApplyResources(this.mi_ScheduleOne, "mi_ScheduleOne");
            this.mi_ScheduleOne.Click += new System.EventHandler(this.mi_ScheduleOne_Click);
            // 
            // mi_Schedule
            // 
            this.mi_Schedule.Name = "mi_Schedule";
            resources.ApplyResources(this.mi_Schedule, "mi_Schedule");
            this.mi_Schedule.Click += new System.EventHandler(this.mi_Schedule_Click);
            // 
            // mi_CreateTest
            // 
            this.mi_CreateTest.Image = global::HQ.Properties.Resources.addhotlist;
            this.mi_CreateTest.Name = "mi_CreateTest";
            resources.ApplyResources(this.mi_CreateTest, "mi_CreateTest");
            this.mi_CreateTest.Click += new System.EventHandler(this.mi_CreateTest_Click);
            // 
            // mi_MergeItems
            // 
            this.mi_MergeItems.Name = "mi_MergeItems";
            resources.ApplyResources(this.mi_MergeItems, "mi_MergeItems");
            this.mi_MergeItems.Click += new System.EventHandler(this.mi_MergeItems_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            // 
            // mi_CancelTest
            // 
            this.mi_CancelTest.Name = "mi_CancelTest";
            resources.ApplyResources(this.mi_CancelTest, "mi_CancelTest");
            this.mi_CancelTest.Click += new System.EventHandler(this.mi_CancelTest_Click);
            // 
            // mi_NoShowTest
            // 
            this.mi_NoShowTest.Name = "mi_NoShowTest";
            resources.ApplyResources(this.mi_NoShowTest, "mi_NoShowTest");
            this.mi_NoShowTest.Click += new System.EventHandler(this.mi_NoShowTest_Click);
            // 
            // mi_VoidTest
            // 
            this.mi_VoidTest.Name = "mi_VoidTest";
            resources.ApplyResources(this.mi_VoidTest, "mi_VoidTest");
            this.mi_VoidTest.Click += new System.EventHandler(this.mi_VoidTest_Click);
            // 
            // mi_ReopenTest
            // 
            this.mi_ReopenTest.Name = "mi_ReopenTest";
            resources.ApplyResources(this.mi_ReopenTest, "mi_ReopenTest");
            this.mi_ReopenTest.Click += new System.EventHandler(this.mi_ReopenTest_Click);
            // 
            // reviewerToolStripMenuItem
            // 
            this.reviewerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_ReviewPreTest,
            this.mi_ReviewExam,
            this.mi_ReviewPostTest,
            this.mi_ReviewFinalize});
            this.reviewerToolStripMenuItem.Name = "reviewerToolStripMenuItem";
            resources.ApplyResources(this.reviewerToolStripMenuItem, "reviewerToolStripMenuItem");
            // 
            // mi_ReviewPreTest
            // 
            this.mi_ReviewPreTest.Name = "mi_ReviewPreTest";
            resources.ApplyResources(this.mi_ReviewPreTest, "mi_ReviewPreTest");
            this.mi_ReviewPreTest.Click += new System.EventHandler(this.mi_ReviewPreTest_Click);
            // 
            // mi_ReviewExam
            // 
            this.mi_ReviewExam.Name = "mi_ReviewExam";
            resources.ApplyResources(this.mi_ReviewExam, "mi_ReviewExam");
            this.mi_ReviewExam.Click += new System.EventHandler(this.mi_ReviewExam_Click);
            // 
            // mi_ReviewPostTest
            // 
            this.mi_ReviewPostTest.Name = "mi_ReviewPostTest";
            resources.ApplyResources(this.mi_ReviewPostTest, "mi_ReviewPostTest");
            this.mi_ReviewPostTest.Click += new System.EventHandler(this.mi_ReviewPostTest_Click);
            // 
            // mi_ReviewFinalize
            // 
            this.mi_ReviewFinalize.Name = "mi_ReviewFinalize";
            resources.ApplyResources(this.mi_ReviewFinalize, "mi_ReviewFinalize");
            this.mi_ReviewFinalize.Click += new System.EventHandler(this.mi_ReviewFinalize_Click);
            // 
            // setLanguageToolStripMenuItem
            // 
            this.setLanguageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_SetEnglish,
            this.mi_SetSpanish});
            this.setLanguageToolStripMenuItem.Name = "setLanguageToolStripMenuItem";
            resources.ApplyResources(this.setLanguageToolStripMenuItem, "setLanguageToolStripMenuItem");
            // 
            // mi_SetEnglish
            // 
            this.mi_SetEnglish.Name = "mi_SetEnglish";
            resources.ApplyResources(this.mi_SetEnglish, "mi_SetEnglish");
            this.mi_SetEnglish.Click += new System.EventHandler(this.mi_SetEnglish_Click);
            // 
            // mi_SetSpanish
            // 
            this.mi_SetSpanish.Name = "mi_SetSpanish";
            resources.ApplyResources(this.mi_SetSpanish, "mi_SetSpanish");
            this.mi_SetSpanish.Click += new System.EventHandler(this.mi_SetSpanish_Click);
            // 
            // mi_SetLocation
            // 
            this.mi_SetLocation.Name = "mi_SetLocation";
            resources.ApplyResources(this.mi_SetLocation, "mi_SetLocation");
            this.mi_SetLocation.Click += new System.EventHandler(this.mi_SetLocation_Click);
            // 
            // mi_TestContacts
            // 
            this.mi_TestContacts.Name = "mi_TestContacts";
            resources.ApplyResources(this.mi_TestContacts, "mi_TestContacts");
            this.mi_TestContacts.Click += new System.EventHandler(this.mi_TestContacts_Click);
            // 
            // mi_ExamDates
            // 
            this.mi_ExamDates.Name = "mi_ExamDates";
            resources.ApplyResources(this.mi_ExamDates, "mi_ExamDates");
            this.mi_ExamDates.Click += new System.EventHandler(this.mi_ExamDates_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            this.toolStripSeparator5.Click += new System.EventHandler(this.toolStripSeparator5_Click);
            // 
            // mi_UndoCheckIn
            // 
            this.mi_UndoCheckIn.Name = "mi_UndoCheckIn";
            resources.ApplyResources(this.mi_UndoCheckIn, "mi_UndoCheckIn");
            this.mi_UndoCheckIn.Click += new System.EventHandler(this.mi_UndoCheckin_Click);
            // 
            // mi_LogoutUser
            // 
            this.mi_LogoutUser.Name = "mi_LogoutUser";
            resources.ApplyResources(this.mi_LogoutUser, "mi_LogoutUser");
            this.mi_LogoutUser.Click += new System.EventHandler(this.mi_LogoutUser_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // mi_Docs
            // 
            this.mi_Docs.Image = global::HQ.Properties.Resources.folder;
            this.mi_Docs.Name = "mi_Docs";
            resources.ApplyResources(this.mi_Docs, "mi_Docs");
            this.mi_Docs.Click += new System.EventHandler(this.mi_Docs_Click);
            // 
            // mi_Payment
            // 
            this.mi_Payment.Image = global::HQ.Properties.Resources.Cash32;
            this.mi_Payment.Name = "mi_Payment";
            resources.ApplyResources(this.mi_Payment, "mi_Payment");
            this.mi_Payment.Click += new System.EventHandler(this.mi_Payment_Click);
            // 
            // mi_GetSignatures
            // 
            this.mi_GetSignatures.Name = "mi_GetSignatures";
            resources.ApplyResources(this.mi_GetSignatures, "mi_GetSignatures");
            this.mi_GetSignatures.Click += new System.EventHandler(this.mi_GetSignatures_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
            // 
            // mi_PolyNotePad
            // 
            this.mi_PolyNotePad.Image = global::HQ.Properties.Resources.note;
            this.mi_PolyNotePad.Name = "mi_PolyNotePad";
            resources.ApplyResources(this.mi_PolyNotePad, "mi_PolyNotePad");
            this.mi_PolyNotePad.Click += new System.EventHandler(this.mi_PolyNotePad_Click);
            // 
            // mi_PrintTTCard
            // 
            this.mi_PrintTTCard.Name = "mi_PrintTTCard";
            resources.ApplyResources(this.mi_PrintTTCard, "mi_PrintTTCard");
            this.mi_PrintTTCard.Click += new System.EventHandler(this.mi_PrintTTCard_Click);
            // 
            // mi_ExamLog
            // 
            this.mi_ExamLog.Name = "mi_ExamLog";
            resources.ApplyResources(this.mi_ExamLog, "mi_ExamLog");
            this.mi_ExamLog.Click += new System.EventHandler(this.mi_ExamLog_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // mi_ExportPolys
            // 
            this.mi_ExportPolys.Name = "mi_ExportPolys";
            resources.ApplyResources(this.mi_ExportPolys, "mi_ExportPolys");
            this.mi_ExportPolys.Click += new System.EventHandler(this.mi_ExportPolys_Click);
            // 
            // defineExportsToolStripMenuItem
            // 
            this.defineExportsToolStripMenuItem.Name = "defineExportsToolStripMenuItem";
            resources.ApplyResources(this.defineExportsToolStripMenuItem, "defineExportsToolStripMenuItem");
            this.defineExportsToolStripMenuItem.Click += new System.EventHandler(this.defineExportsToolStripMenuItem_Click);
            // 
            // exportTestsToolStripMenuItem
            // 
            this.exportTestsToolStripMenuItem.Name = "exportTestsToolStripMenuItem";
            resources.ApplyResources(this.exportTestsToolStripMenuItem, "exportTestsToolStripMenuItem");
            this.exportTestsToolStripMenuItem.Click += new System.EventHandler(this.exportTestsToolStripMenuItem_Click);
            // 
            // mi_PrintDetailReports
            // 
            resources.ApplyResources(this.mi_PrintDetailReports, "mi_PrintDetailReports");
            this.mi_PrintDetailReports.Name = "mi_PrintDetailReports";
            this.mi_PrintDetailReports.Click += new System.EventHandler(this.mi_PrintDetailReports_Click);
            // 
            // mi_TestAnalyzer
            // 
            this.mi_TestAnalyzer.Name = "mi_TestAnalyzer";
            resources.ApplyResources(this.mi_TestAnalyzer, "mi_TestAnalyzer");
            this.mi_TestAnalyzer.Click += new System.EventHandler(this.mi_TestAnalyzer_Click);
            // 
            // mi_ChartRunner
            // 
            resources.ApplyResources(this.mi_ChartRunner, "mi_ChartRunner");
            this.mi_ChartRunner.Name = "mi_ChartRunner";
            this.mi_ChartRunner.Click += new System.EventHandler(this.mi_ChartRunner_Click);
            // 
            // toolbarImages
            // 
            this.toolbarImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.toolbarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("toolbarImages.ImageStream")));
            this.toolbarImages.TransparentColor = System.Drawing.Color.Transparent;
            this.toolbarImages.Images.SetKeyName(0, "");
            this.toolbarImages.Images.SetKeyName(1, "");
            this.toolbarImages.Images.SetKeyName(2, "");
            this.toolbarImages.Images.SetKeyName(3, "");
            this.toolbarImages.Images.SetKeyName(4, "");
            this.toolbarImages.Images.SetKeyName(5, "");
            this.toolbarImages.Images.SetKeyName(6, "");
            this.toolbarImages.Images.SetKeyName(7, "");
            this.toolbarImages.Images.SetKeyName(8, "");
            this.toolbarImages.Images.SetKeyName(9, "");
            this.toolbarImages.Images.SetKeyName(10, "");
            this.toolbarImages.Images.SetKeyName(11, "");
            this.toolbarImages.Images.SetKeyName(12, "");
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "txt";
            this.saveFileDialog1.FileName = "Polygraph List.txt";
            resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
            this.saveFileDialog1.RestoreDirectory = true;
            this.saveFileDialog1.FileOk += new System.ComponentModel.CancelEventHandler(this.saveFileDialog1_FileOk);
            // 
            // sfd_Offline
            // 
            this.sfd_Offline.DefaultExt = "hqpea";
            resources.ApplyResources(this.sfd_Offline, "sfd_Offline");
            // 
            // ofd_Offline
            // 
            this.ofd_Offline.DefaultExt = "hqpea";
            resources.ApplyResources(this.ofd_Offline, "ofd_Offline");
            // 
            // flagsImages
            // 
            this.flagsImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.flagsImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("flagsImages.ImageStream")));
            this.flagsImages.TransparentColor = System.Drawing.Color.Transparent;
            this.flagsImages.Images.SetKeyName(0, "confirm.png");
            // 
            // il_Comments
            // 
            this.il_Comments.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Comments.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Comments.ImageStream")));
            this.il_Comments.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Comments.Images.SetKeyName(0, "polymain.bmp");
            this.il_Comments.Images.SetKeyName(1, "Cash48.png");
            this.il_Comments.Images.SetKeyName(2, "polyactive.bmp");
            // 
            // mi_COAddToSearch
            // 
            this.mi_COAddToSearch.Name = "mi_COAddToSearch";
            resources.ApplyResources(this.mi_COAddToSearch, "mi_COAddToSearch");
            this.mi_COAddToSearch.Click += new System.EventHandler(this.mi_COAddToSearch_Click);
            // 
            // PolygraphWindow
            //
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.toolStripContainer1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "PolygraphWindow";
            this.ShowInTaskbar = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closed += new System.EventHandler(this.PolygraphWindow_Closed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PolygraphWindow_FormClosing);
            this.Load += new System.EventHandler(this.PolygraphWindow_Load);
            this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ts_Assistant.ResumeLayout(false);
            this.ts_Assistant.PerformLayout();
            this.ts_Search.ResumeLayout(false);
            this.ts_Search.PerformLayout();
            this.mi_ListMenu.ResumeLayout(false);
            this.ts_Clerk.ResumeLayout(false);
            this.ts_Clerk.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
