namespace HQ
{
    public partial class Schedules : System.Windows.Forms.Form
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Schedules));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.statusBar1 = new System.Windows.Forms.StatusStrip();
            this.pb_Status = new System.Windows.Forms.ToolStripProgressBar();
            this.l_Status = new System.Windows.Forms.ToolStripStatusLabel();
            this.p_ShiftDetails = new System.Windows.Forms.Panel();
            this.cb_Assignment = new System.Windows.Forms.ComboBox();
            this.l_ShiftActEnd = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.l_ShiftActStart = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.l_ShiftSchEnd = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.l_ShiftSchStart = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.l_ShiftTimes = new System.Windows.Forms.Label();
            this.lv_ShiftHistory = new System.Windows.Forms.ListView();
            this.ch_Reason = new System.Windows.Forms.ColumnHeader();
            this.ch_User = new System.Windows.Forms.ColumnHeader();
            this.ch_Date = new System.Windows.Forms.ColumnHeader();
            this.label6 = new System.Windows.Forms.Label();
            this.p_Employees = new System.Windows.Forms.Panel();
            this.lv_Employees = new System.Windows.Forms.ListView();
            this.ch_Employee = new System.Windows.Forms.ColumnHeader();
            this.ch_EmpType = new System.Windows.Forms.ColumnHeader();
            this.cm_EmpFilter = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_ShowStandIns = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ShowOthers = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Filter_Auths = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Filter_Licenses = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Filter_Skills = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Filter_Groups = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Filter_Criteria = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Filter_Gender = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Filter_OT = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Filter_Avail = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Filter_Conflicts = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CheckDivision = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Filter_Employee = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Filter_Company = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Filter_Client = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EmpPermSchedules = new System.Windows.Forms.ToolStripMenuItem();
            this.p_EmpDetails = new System.Windows.Forms.Panel();
            this.b_PrintSchedule = new System.Windows.Forms.Button();
            this.pb_EmpIcon5 = new System.Windows.Forms.PictureBox();
            this.pb_EmpIcon4 = new System.Windows.Forms.PictureBox();
            this.pb_EmpIcon3 = new System.Windows.Forms.PictureBox();
            this.pb_EmpIcon2 = new System.Windows.Forms.PictureBox();
            this.pb_EmpIcon1 = new System.Windows.Forms.PictureBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.l_EmpHours = new System.Windows.Forms.Label();
            this.l_EmpRating = new System.Windows.Forms.Label();
            this.l_EmpDOB = new System.Windows.Forms.Label();
            this.l_EmpDisquals = new System.Windows.Forms.Label();
            this.l_EmpName = new System.Windows.Forms.Label();
            this.l_EmpAddress = new System.Windows.Forms.Label();
            this.b_EmpDial = new System.Windows.Forms.Button();
            this.b_EmpEdit = new System.Windows.Forms.Button();
            this.pb_Employee = new System.Windows.Forms.PictureBox();
            this.b_EmpMap = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tc_Schedule = new System.Windows.Forms.TabControl();
            this.tp_SiteSchedule = new System.Windows.Forms.TabPage();
            this.p_SiteSchedule = new System.Windows.Forms.Panel();
            this.cm_Posts = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tp_EmployeeSchedule = new System.Windows.Forms.TabPage();
            this.p_EmpSchedule = new System.Windows.Forms.Panel();
            this.lv_EmpSchedule = new System.Windows.Forms.ListView();
            this.ch_EmpLoc = new System.Windows.Forms.ColumnHeader();
            this.ch_Sunday = new System.Windows.Forms.ColumnHeader();
            this.ch_Monday = new System.Windows.Forms.ColumnHeader();
            this.ch_Tuesday = new System.Windows.Forms.ColumnHeader();
            this.ch_Wednesday = new System.Windows.Forms.ColumnHeader();
            this.ch_Thursday = new System.Windows.Forms.ColumnHeader();
            this.ch_Friday = new System.Windows.Forms.ColumnHeader();
            this.ch_Saturday = new System.Windows.Forms.ColumnHeader();
            this.cm_Shifts = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_Shifts_ShowPost = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem35 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem36 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Shifts_AddPost = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem39 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Shifts_AddShift = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Shifts_SplitShift = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ShiftPermSchedules = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem42 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Ahead1Week = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_SetDate = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Back1Week = new System.Windows.Forms.ToolStripMenuItem();
            this.img_Schedules = new System.Windows.Forms.ImageList(this.components);
            this.p_Sites = new System.Windows.Forms.Panel();
            this.lv_Sites = new System.Windows.Forms.ListView();
            this.ch_PIN = new System.Windows.Forms.ColumnHeader();
            this.ch_Site = new System.Windows.Forms.ColumnHeader();
            this.ch_Contract = new System.Windows.Forms.ColumnHeader();
            this.ch_Client = new System.Windows.Forms.ColumnHeader();
            this.cm_Sites = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_EditSite = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EditContract = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EditClient = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_SitePermSchedules = new System.Windows.Forms.ToolStripMenuItem();
            this.p_SiteDetails = new System.Windows.Forms.Panel();
            this.l_SiteComments = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.l_Requirements = new System.Windows.Forms.Label();
            this.l_SiteAddress = new System.Windows.Forms.Label();
            this.b_SiteEdit = new System.Windows.Forms.Button();
            this.b_SiteMap = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_Division = new System.Windows.Forms.ToolStripDropDownButton();
            this.b_Client = new System.Windows.Forms.ToolStripDropDownButton();
            this.b_Contract = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.b_BackWeek = new System.Windows.Forms.ToolStripButton();
            this.b_SetDate = new System.Windows.Forms.ToolStripButton();
            this.b_AheadWeek = new System.Windows.Forms.ToolStripButton();
            this.b_SelDate = new System.Windows.Forms.ToolStripButton();
            this.l_SelDate = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.b_Assign = new System.Windows.Forms.ToolStripButton();
            this.b_Clear = new System.Windows.Forms.ToolStripButton();
            this.b_Cancel = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.cb_Posts = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.b_Reload = new System.Windows.Forms.ToolStripButton();
            this.t_EmpNameFilter = new System.Windows.Forms.ToolStripTextBox();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.schedulingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AddPost2 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AddShift2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_PermAssignments = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_StandIns = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AddVacancy = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_ViewVacancies = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_SelectApplicant = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_BackWeek2 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_SetDate2 = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_AheadWeek2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_View2Weeks = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_View2WeeksDown = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_ProcSchedules2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_PrintSchedules = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DispatchLog = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_PrintSignInSheets = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_PrintPostSchedules = new System.Windows.Forms.ToolStripMenuItem();
            this.ch_ShiftHistory = new System.Windows.Forms.ColumnHeader();
            this.mToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.statusBar1.SuspendLayout();
            this.p_ShiftDetails.SuspendLayout();
            this.p_Employees.SuspendLayout();
            this.cm_EmpFilter.SuspendLayout();
            this.p_EmpDetails.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_EmpIcon5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_EmpIcon4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_EmpIcon3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_EmpIcon2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_EmpIcon1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Employee)).BeginInit();
            this.tc_Schedule.SuspendLayout();
            this.tp_SiteSchedule.SuspendLayout();
            this.tp_EmployeeSchedule.SuspendLayout();
            this.p_EmpSchedule.SuspendLayout();
            this.cm_Shifts.SuspendLayout();
            this.p_Sites.SuspendLayout();
            this.cm_Sites.SuspendLayout();
            this.p_SiteDetails.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.statusBar1);
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.p_ShiftDetails);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Employees);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.tc_Schedule);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Sites);
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
            // 
            // statusBar1
            // 
            this.statusBar1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(217)))), ((int)(((byte)(207)))));
            resources.ApplyResources(this.statusBar1, "statusBar1");
            this.statusBar1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pb_Status,
            this.l_Status});
            this.statusBar1.Name = "statusBar1";
            // 
            // pb_Status
            // 
            this.pb_Status.Name = "pb_Status";
            resources.ApplyResources(this.pb_Status, "pb_Status");
            this.pb_Status.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // l_Status
            // 
            this.l_Status.Name = "l_Status";
            resources.ApplyResources(this.l_Status, "l_Status");
            // 
            // p_ShiftDetails
            // 
            this.p_ShiftDetails.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.p_ShiftDetails.Controls.Add(this.cb_Assignment);
            this.p_ShiftDetails.Controls.Add(this.l_ShiftActEnd);
            this.p_ShiftDetails.Controls.Add(this.label10);
            this.p_ShiftDetails.Controls.Add(this.l_ShiftActStart);
            this.p_ShiftDetails.Controls.Add(this.label16);
            this.p_ShiftDetails.Controls.Add(this.label17);
            this.p_ShiftDetails.Controls.Add(this.l_ShiftSchEnd);
            this.p_ShiftDetails.Controls.Add(this.label14);
            this.p_ShiftDetails.Controls.Add(this.l_ShiftSchStart);
            this.p_ShiftDetails.Controls.Add(this.label8);
            this.p_ShiftDetails.Controls.Add(this.l_ShiftTimes);
            this.p_ShiftDetails.Controls.Add(this.lv_ShiftHistory);
            this.p_ShiftDetails.Controls.Add(this.label6);
            resources.ApplyResources(this.p_ShiftDetails, "p_ShiftDetails");
            this.p_ShiftDetails.Name = "p_ShiftDetails";
            // 
            // cb_Assignment
            // 
            this.cb_Assignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_Assignment, "cb_Assignment");
            this.cb_Assignment.Name = "cb_Assignment";
            this.cb_Assignment.SelectedIndexChanged += new System.EventHandler(this.cb_Assignment_SelectedIndexChanged);
            // 
            // l_ShiftActEnd
            // 
            resources.ApplyResources(this.l_ShiftActEnd, "l_ShiftActEnd");
            this.l_ShiftActEnd.Name = "l_ShiftActEnd";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // l_ShiftActStart
            // 
            resources.ApplyResources(this.l_ShiftActStart, "l_ShiftActStart");
            this.l_ShiftActStart.Name = "l_ShiftActStart";
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // l_ShiftSchEnd
            // 
            resources.ApplyResources(this.l_ShiftSchEnd, "l_ShiftSchEnd");
            this.l_ShiftSchEnd.Name = "l_ShiftSchEnd";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // l_ShiftSchStart
            // 
            resources.ApplyResources(this.l_ShiftSchStart, "l_ShiftSchStart");
            this.l_ShiftSchStart.Name = "l_ShiftSchStart";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // l_ShiftTimes
            // 
            resources.ApplyResources(this.l_ShiftTimes, "l_ShiftTimes");
            this.l_ShiftTimes.Name = "l_ShiftTimes";
            // 
            // lv_ShiftHistory
            // 
            resources.ApplyResources(this.lv_ShiftHistory, "lv_ShiftHistory");
            this.lv_ShiftHistory.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Reason,
            this.ch_User,
            this.ch_Date});
            this.lv_ShiftHistory.FullRowSelect = true;
            this.lv_ShiftHistory.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lv_ShiftHistory.MultiSelect = false;
            this.lv_ShiftHistory.Name = "lv_ShiftHistory";
            this.lv_ShiftHistory.UseCompatibleStateImageBehavior = false;
            this.lv_ShiftHistory.View = System.Windows.Forms.View.Details;
            this.lv_ShiftHistory.DoubleClick += new System.EventHandler(this.lv_ShiftHistory_DoubleClick);
            // 
            // ch_Reason
            // 
            resources.ApplyResources(this.ch_Reason, "ch_Reason");
            // 
            // ch_User
            // 
            resources.ApplyResources(this.ch_User, "ch_User");
            // 
            // ch_Date
            // 
            resources.ApplyResources(this.ch_Date, "ch_Date");
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.label6.ForeColor = System.Drawing.Color.White;
            this.label6.Name = "label6";
            // 
            // p_Employees
            // 
            this.p_Employees.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.p_Employees.Controls.Add(this.lv_Employees);
            this.p_Employees.Controls.Add(this.p_EmpDetails);
            this.p_Employees.Controls.Add(this.label2);
            resources.ApplyResources(this.p_Employees, "p_Employees");
            this.p_Employees.Name = "p_Employees";
            // 
            // lv_Employees
            // 
            resources.ApplyResources(this.lv_Employees, "lv_Employees");
            this.lv_Employees.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Employee,
            this.ch_EmpType});
            this.lv_Employees.ContextMenuStrip = this.cm_EmpFilter;
            this.lv_Employees.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lv_Employees.FullRowSelect = true;
            this.lv_Employees.MultiSelect = false;
            this.lv_Employees.Name = "lv_Employees";
            this.lv_Employees.UseCompatibleStateImageBehavior = false;
            this.lv_Employees.View = System.Windows.Forms.View.Details;
            this.lv_Employees.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lv_Employees_ItemDrag);
            this.lv_Employees.SelectedIndexChanged += new System.EventHandler(this.lv_Employees_SelectedIndexChanged);
            // 
            // ch_Employee
            // 
            resources.ApplyResources(this.ch_Employee, "ch_Employee");
            // 
            // ch_EmpType
            // 
            resources.ApplyResources(this.ch_EmpType, "ch_EmpType");
            // 
            // cm_EmpFilter
            // 
            this.cm_EmpFilter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_ShowStandIns,
            this.mi_ShowOthers,
            this.menuItem3,
            this.mi_Filter_Auths,
            this.mi_Filter_Licenses,
            this.mi_Filter_Skills,
            this.mi_Filter_Groups,
            this.mi_Filter_Criteria,
            this.menuItem7,
            this.mi_Filter_Gender,
            this.mi_Filter_OT,
            this.mi_Filter_Avail,
            this.mi_Filter_Conflicts,
            this.mi_CheckDivision,
            this.menuItem5,
            this.menuItem6,
            this.menuItem1,
            this.mi_EmpPermSchedules});
            this.cm_EmpFilter.Name = "cm_EmpFilter";
            resources.ApplyResources(this.cm_EmpFilter, "cm_EmpFilter");
            // 
            // mi_ShowStandIns
            // 
            this.mi_ShowStandIns.Name = "mi_ShowStandIns";
            resources.ApplyResources(this.mi_ShowStandIns, "mi_ShowStandIns");
            this.mi_ShowStandIns.Click += new System.EventHandler(this.mi_ShowStandIns_Click);
            // 
            // mi_ShowOthers
            // 
            this.mi_ShowOthers.Name = "mi_ShowOthers";
            resources.ApplyResources(this.mi_ShowOthers, "mi_ShowOthers");
            this.mi_ShowOthers.Click += new System.EventHandler(this.mi_ShowOthers_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Name = "menuItem3";
            resources.ApplyResources(this.menuItem3, "menuItem3");
            // 
            // mi_Filter_Auths
            // 
            this.mi_Filter_Auths.Checked = true;
            this.mi_Filter_Auths.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_Filter_Auths.Name = "mi_Filter_Auths";
            resources.ApplyResources(this.mi_Filter_Auths, "mi_Filter_Auths");
            this.mi_Filter_Auths.Click += new System.EventHandler(this.mi_Filter_Auths_Click);
            // 
            // mi_Filter_Licenses
            // 
            this.mi_Filter_Licenses.Checked = true;
            this.mi_Filter_Licenses.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_Filter_Licenses.Name = "mi_Filter_Licenses";
            resources.ApplyResources(this.mi_Filter_Licenses, "mi_Filter_Licenses");
            this.mi_Filter_Licenses.Click += new System.EventHandler(this.mi_Filter_Licenses_Click);
            // 
            // mi_Filter_Skills
            // 
            this.mi_Filter_Skills.Checked = true;
            this.mi_Filter_Skills.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_Filter_Skills.Name = "mi_Filter_Skills";
            resources.ApplyResources(this.mi_Filter_Skills, "mi_Filter_Skills");
            this.mi_Filter_Skills.Click += new System.EventHandler(this.mi_Filter_Skills_Click);
            // 
            // mi_Filter_Groups
            // 
            this.mi_Filter_Groups.Checked = true;
            this.mi_Filter_Groups.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_Filter_Groups.Name = "mi_Filter_Groups";
            resources.ApplyResources(this.mi_Filter_Groups, "mi_Filter_Groups");
            this.mi_Filter_Groups.Click += new System.EventHandler(this.mi_Filter_Groups_Click);
            // 
            // mi_Filter_Criteria
            // 
            this.mi_Filter_Criteria.Checked = true;
            this.mi_Filter_Criteria.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_Filter_Criteria.Name = "mi_Filter_Criteria";
            resources.ApplyResources(this.mi_Filter_Criteria, "mi_Filter_Criteria");
            this.mi_Filter_Criteria.Click += new System.EventHandler(this.mi_Filter_Criteria_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Name = "menuItem7";
            resources.ApplyResources(this.menuItem7, "menuItem7");
            // 
            // mi_Filter_Gender
            // 
            this.mi_Filter_Gender.Checked = true;
            this.mi_Filter_Gender.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_Filter_Gender.Name = "mi_Filter_Gender";
            resources.ApplyResources(this.mi_Filter_Gender, "mi_Filter_Gender");
            this.mi_Filter_Gender.Click += new System.EventHandler(this.mi_Filter_Gender_Click);
            // 
            // mi_Filter_OT
            // 
            this.mi_Filter_OT.Checked = true;
            this.mi_Filter_OT.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_Filter_OT.Name = "mi_Filter_OT";
            resources.ApplyResources(this.mi_Filter_OT, "mi_Filter_OT");
            this.mi_Filter_OT.Click += new System.EventHandler(this.mi_Filter_OT_Click_1);
            // 
            // mi_Filter_Avail
            // 
            this.mi_Filter_Avail.Checked = true;
            this.mi_Filter_Avail.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_Filter_Avail.Name = "mi_Filter_Avail";
            resources.ApplyResources(this.mi_Filter_Avail, "mi_Filter_Avail");
            this.mi_Filter_Avail.Click += new System.EventHandler(this.mi_Filter_Avail_Click);
            // 
            // mi_Filter_Conflicts
            // 
            this.mi_Filter_Conflicts.Checked = true;
            this.mi_Filter_Conflicts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_Filter_Conflicts.Name = "mi_Filter_Conflicts";
            resources.ApplyResources(this.mi_Filter_Conflicts, "mi_Filter_Conflicts");
            this.mi_Filter_Conflicts.Click += new System.EventHandler(this.mi_Filter_Conflicts_Click);
            // 
            // mi_CheckDivision
            // 
            this.mi_CheckDivision.Checked = true;
            this.mi_CheckDivision.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_CheckDivision.Name = "mi_CheckDivision";
            resources.ApplyResources(this.mi_CheckDivision, "mi_CheckDivision");
            this.mi_CheckDivision.Click += new System.EventHandler(this.mi_Filter_Division_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Name = "menuItem5";
            resources.ApplyResources(this.menuItem5, "menuItem5");
            // 
            // menuItem6
            // 
            this.menuItem6.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_Filter_Employee,
            this.mi_Filter_Company,
            this.mi_Filter_Client});
            this.menuItem6.Name = "menuItem6";
            resources.ApplyResources(this.menuItem6, "menuItem6");
            // 
            // mi_Filter_Employee
            // 
            this.mi_Filter_Employee.Checked = true;
            this.mi_Filter_Employee.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_Filter_Employee.Name = "mi_Filter_Employee";
            resources.ApplyResources(this.mi_Filter_Employee, "mi_Filter_Employee");
            this.mi_Filter_Employee.Click += new System.EventHandler(this.mi_Filter_Employee_Click);
            // 
            // mi_Filter_Company
            // 
            this.mi_Filter_Company.Checked = true;
            this.mi_Filter_Company.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_Filter_Company.Name = "mi_Filter_Company";
            resources.ApplyResources(this.mi_Filter_Company, "mi_Filter_Company");
            this.mi_Filter_Company.Click += new System.EventHandler(this.mi_Filter_Company_Click);
            // 
            // mi_Filter_Client
            // 
            this.mi_Filter_Client.Checked = true;
            this.mi_Filter_Client.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mi_Filter_Client.Name = "mi_Filter_Client";
            resources.ApplyResources(this.mi_Filter_Client, "mi_Filter_Client");
            this.mi_Filter_Client.Click += new System.EventHandler(this.mi_Filter_Client_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Name = "menuItem1";
            resources.ApplyResources(this.menuItem1, "menuItem1");
            // 
            // mi_EmpPermSchedules
            // 
            this.mi_EmpPermSchedules.Name = "mi_EmpPermSchedules";
            resources.ApplyResources(this.mi_EmpPermSchedules, "mi_EmpPermSchedules");
            this.mi_EmpPermSchedules.Click += new System.EventHandler(this.mi_EmpPermSchedules_Click);
            // 
            // p_EmpDetails
            // 
            resources.ApplyResources(this.p_EmpDetails, "p_EmpDetails");
            this.p_EmpDetails.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.p_EmpDetails.Controls.Add(this.b_PrintSchedule);
            this.p_EmpDetails.Controls.Add(this.pb_EmpIcon5);
            this.p_EmpDetails.Controls.Add(this.pb_EmpIcon4);
            this.p_EmpDetails.Controls.Add(this.pb_EmpIcon3);
            this.p_EmpDetails.Controls.Add(this.pb_EmpIcon2);
            this.p_EmpDetails.Controls.Add(this.pb_EmpIcon1);
            this.p_EmpDetails.Controls.Add(this.label13);
            this.p_EmpDetails.Controls.Add(this.label12);
            this.p_EmpDetails.Controls.Add(this.label11);
            this.p_EmpDetails.Controls.Add(this.l_EmpHours);
            this.p_EmpDetails.Controls.Add(this.l_EmpRating);
            this.p_EmpDetails.Controls.Add(this.l_EmpDOB);
            this.p_EmpDetails.Controls.Add(this.l_EmpDisquals);
            this.p_EmpDetails.Controls.Add(this.l_EmpName);
            this.p_EmpDetails.Controls.Add(this.l_EmpAddress);
            this.p_EmpDetails.Controls.Add(this.b_EmpDial);
            this.p_EmpDetails.Controls.Add(this.b_EmpEdit);
            this.p_EmpDetails.Controls.Add(this.pb_Employee);
            this.p_EmpDetails.Controls.Add(this.b_EmpMap);
            this.p_EmpDetails.Controls.Add(this.label4);
            this.p_EmpDetails.Name = "p_EmpDetails";
            // 
            // b_PrintSchedule
            // 
            resources.ApplyResources(this.b_PrintSchedule, "b_PrintSchedule");
            this.b_PrintSchedule.Name = "b_PrintSchedule";
            this.b_PrintSchedule.UseVisualStyleBackColor = true;
            this.b_PrintSchedule.Click += new System.EventHandler(this.b_PrintSchedule_Click);
            // 
            // pb_EmpIcon5
            // 
            resources.ApplyResources(this.pb_EmpIcon5, "pb_EmpIcon5");
            this.pb_EmpIcon5.Name = "pb_EmpIcon5";
            this.pb_EmpIcon5.TabStop = false;
            // 
            // pb_EmpIcon4
            // 
            resources.ApplyResources(this.pb_EmpIcon4, "pb_EmpIcon4");
            this.pb_EmpIcon4.Name = "pb_EmpIcon4";
            this.pb_EmpIcon4.TabStop = false;
            // 
            // pb_EmpIcon3
            // 
            resources.ApplyResources(this.pb_EmpIcon3, "pb_EmpIcon3");
            this.pb_EmpIcon3.Name = "pb_EmpIcon3";
            this.pb_EmpIcon3.TabStop = false;
            // 
            // pb_EmpIcon2
            // 
            resources.ApplyResources(this.pb_EmpIcon2, "pb_EmpIcon2");
            this.pb_EmpIcon2.Name = "pb_EmpIcon2";
            this.pb_EmpIcon2.TabStop = false;
            // 
            // pb_EmpIcon1
            // 
            resources.ApplyResources(this.pb_EmpIcon1, "pb_EmpIcon1");
            this.pb_EmpIcon1.Name = "pb_EmpIcon1";
            this.pb_EmpIcon1.TabStop = false;
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // l_EmpHours
            // 
            resources.ApplyResources(this.l_EmpHours, "l_EmpHours");
            this.l_EmpHours.Name = "l_EmpHours";
            // 
            // l_EmpRating
            // 
            resources.ApplyResources(this.l_EmpRating, "l_EmpRating");
            this.l_EmpRating.Name = "l_EmpRating";
            // 
            // l_EmpDOB
            // 
            resources.ApplyResources(this.l_EmpDOB, "l_EmpDOB");
            this.l_EmpDOB.Name = "l_EmpDOB";
            // 
            // l_EmpDisquals
            // 
            this.l_EmpDisquals.AutoEllipsis = true;
            this.l_EmpDisquals.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.l_EmpDisquals, "l_EmpDisquals");
            this.l_EmpDisquals.Name = "l_EmpDisquals";
            this.l_EmpDisquals.UseMnemonic = false;
            // 
            // l_EmpName
            // 
            resources.ApplyResources(this.l_EmpName, "l_EmpName");
            this.l_EmpName.Name = "l_EmpName";
            // 
            // l_EmpAddress
            // 
            resources.ApplyResources(this.l_EmpAddress, "l_EmpAddress");
            this.l_EmpAddress.Name = "l_EmpAddress";
            // 
            // b_EmpDial
            // 
            resources.ApplyResources(this.b_EmpDial, "b_EmpDial");
            this.b_EmpDial.Name = "b_EmpDial";
            this.b_EmpDial.Click += new System.EventHandler(this.b_EmpDial_Click);
            // 
            // b_EmpEdit
            // 
            resources.ApplyResources(this.b_EmpEdit, "b_EmpEdit");
            this.b_EmpEdit.Name = "b_EmpEdit";
            this.b_EmpEdit.Click += new System.EventHandler(this.b_EmpEdit_Click);
            // 
            // pb_Employee
            // 
            this.pb_Employee.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.pb_Employee, "pb_Employee");
            this.pb_Employee.Name = "pb_Employee";
            this.pb_Employee.TabStop = false;
            // 
            // b_EmpMap
            // 
            resources.ApplyResources(this.b_EmpMap, "b_EmpMap");
            this.b_EmpMap.Name = "b_EmpMap";
            this.b_EmpMap.Click += new System.EventHandler(this.b_EmpMap_Click);
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Name = "label4";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Name = "label2";
            // 
            // tc_Schedule
            // 
            resources.ApplyResources(this.tc_Schedule, "tc_Schedule");
            this.tc_Schedule.Controls.Add(this.tp_SiteSchedule);
            this.tc_Schedule.Controls.Add(this.tp_EmployeeSchedule);
            this.tc_Schedule.HotTrack = true;
            this.tc_Schedule.ImageList = this.img_Schedules;
            this.tc_Schedule.Name = "tc_Schedule";
            this.tc_Schedule.SelectedIndex = 0;
            // 
            // tp_SiteSchedule
            // 
            this.tp_SiteSchedule.Controls.Add(this.p_SiteSchedule);
            resources.ApplyResources(this.tp_SiteSchedule, "tp_SiteSchedule");
            this.tp_SiteSchedule.Name = "tp_SiteSchedule";
            // 
            // p_SiteSchedule
            // 
            resources.ApplyResources(this.p_SiteSchedule, "p_SiteSchedule");
            this.p_SiteSchedule.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(239)))), ((int)(((byte)(239)))));
            this.p_SiteSchedule.CausesValidation = false;
            this.p_SiteSchedule.ContextMenuStrip = this.cm_Posts;
            this.p_SiteSchedule.Cursor = System.Windows.Forms.Cursors.Hand;
            this.p_SiteSchedule.Name = "p_SiteSchedule";
            this.p_SiteSchedule.Scroll += new System.Windows.Forms.ScrollEventHandler(this.p_SiteSchedule_Scroll);
            // 
            // cm_Posts
            // 
            this.cm_Posts.Name = "cm_Posts";
            resources.ApplyResources(this.cm_Posts, "cm_Posts");
            // 
            // tp_EmployeeSchedule
            // 
            this.tp_EmployeeSchedule.Controls.Add(this.p_EmpSchedule);
            resources.ApplyResources(this.tp_EmployeeSchedule, "tp_EmployeeSchedule");
            this.tp_EmployeeSchedule.Name = "tp_EmployeeSchedule";
            // 
            // p_EmpSchedule
            // 
            resources.ApplyResources(this.p_EmpSchedule, "p_EmpSchedule");
            this.p_EmpSchedule.Controls.Add(this.lv_EmpSchedule);
            this.p_EmpSchedule.Name = "p_EmpSchedule";
            // 
            // lv_EmpSchedule
            // 
            resources.ApplyResources(this.lv_EmpSchedule, "lv_EmpSchedule");
            this.lv_EmpSchedule.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_EmpLoc,
            this.ch_Sunday,
            this.ch_Monday,
            this.ch_Tuesday,
            this.ch_Wednesday,
            this.ch_Thursday,
            this.ch_Friday,
            this.ch_Saturday});
            this.lv_EmpSchedule.ContextMenuStrip = this.cm_Shifts;
            this.lv_EmpSchedule.FullRowSelect = true;
            this.lv_EmpSchedule.Name = "lv_EmpSchedule";
            this.lv_EmpSchedule.UseCompatibleStateImageBehavior = false;
            this.lv_EmpSchedule.View = System.Windows.Forms.View.Details;
            // 
            // ch_EmpLoc
            // 
            resources.ApplyResources(this.ch_EmpLoc, "ch_EmpLoc");
            // 
            // ch_Sunday
            // 
            resources.ApplyResources(this.ch_Sunday, "ch_Sunday");
            // 
            // ch_Monday
            // 
            resources.ApplyResources(this.ch_Monday, "ch_Monday");
            // 
            // ch_Tuesday
            // 
            resources.ApplyResources(this.ch_Tuesday, "ch_Tuesday");
            // 
            // ch_Wednesday
            // 
            resources.ApplyResources(this.ch_Wednesday, "ch_Wednesday");
            // 
            // ch_Thursday
            // 
            resources.ApplyResources(this.ch_Thursday, "ch_Thursday");
            // 
            // ch_Friday
            // 
            resources.ApplyResources(this.ch_Friday, "ch_Friday");
            // 
            // ch_Saturday
            // 
            resources.ApplyResources(this.ch_Saturday, "ch_Saturday");
            // 
            // cm_Shifts
            // 
            this.cm_Shifts.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_Shifts_ShowPost,
            this.mi_Shifts_AddPost,
            this.menuItem39,
            this.mi_Shifts_AddShift,
            this.mi_Shifts_SplitShift,
            this.mi_ShiftPermSchedules,
            this.menuItem42,
            this.mi_Ahead1Week,
            this.mi_SetDate,
            this.mi_Back1Week});
            this.cm_Shifts.Name = "cm_Shifts";
            resources.ApplyResources(this.cm_Shifts, "cm_Shifts");
            // 
            // mi_Shifts_ShowPost
            // 
            this.mi_Shifts_ShowPost.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem35,
            this.menuItem36});
            this.mi_Shifts_ShowPost.Name = "mi_Shifts_ShowPost";
            resources.ApplyResources(this.mi_Shifts_ShowPost, "mi_Shifts_ShowPost");
            // 
            // menuItem35
            // 
            this.menuItem35.Name = "menuItem35";
            resources.ApplyResources(this.menuItem35, "menuItem35");
            // 
            // menuItem36
            // 
            this.menuItem36.Name = "menuItem36";
            resources.ApplyResources(this.menuItem36, "menuItem36");
            // 
            // mi_Shifts_AddPost
            // 
            this.mi_Shifts_AddPost.Name = "mi_Shifts_AddPost";
            resources.ApplyResources(this.mi_Shifts_AddPost, "mi_Shifts_AddPost");
            // 
            // menuItem39
            // 
            this.menuItem39.Name = "menuItem39";
            resources.ApplyResources(this.menuItem39, "menuItem39");
            // 
            // mi_Shifts_AddShift
            // 
            this.mi_Shifts_AddShift.Name = "mi_Shifts_AddShift";
            resources.ApplyResources(this.mi_Shifts_AddShift, "mi_Shifts_AddShift");
            // 
            // mi_Shifts_SplitShift
            // 
            this.mi_Shifts_SplitShift.Name = "mi_Shifts_SplitShift";
            resources.ApplyResources(this.mi_Shifts_SplitShift, "mi_Shifts_SplitShift");
            // 
            // mi_ShiftPermSchedules
            // 
            this.mi_ShiftPermSchedules.Name = "mi_ShiftPermSchedules";
            resources.ApplyResources(this.mi_ShiftPermSchedules, "mi_ShiftPermSchedules");
            this.mi_ShiftPermSchedules.Click += new System.EventHandler(this.mi_ShiftPermSchedules_Click);
            // 
            // menuItem42
            // 
            this.menuItem42.Name = "menuItem42";
            resources.ApplyResources(this.menuItem42, "menuItem42");
            // 
            // mi_Ahead1Week
            // 
            this.mi_Ahead1Week.Name = "mi_Ahead1Week";
            resources.ApplyResources(this.mi_Ahead1Week, "mi_Ahead1Week");
            // 
            // mi_SetDate
            // 
            this.mi_SetDate.Name = "mi_SetDate";
            resources.ApplyResources(this.mi_SetDate, "mi_SetDate");
            // 
            // mi_Back1Week
            // 
            this.mi_Back1Week.Name = "mi_Back1Week";
            resources.ApplyResources(this.mi_Back1Week, "mi_Back1Week");
            // 
            // img_Schedules
            // 
            this.img_Schedules.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.img_Schedules.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("img_Schedules.ImageStream")));
            this.img_Schedules.TransparentColor = System.Drawing.Color.Transparent;
            this.img_Schedules.Images.SetKeyName(0, "");
            this.img_Schedules.Images.SetKeyName(1, "");
            // 
            // p_Sites
            // 
            this.p_Sites.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.p_Sites.Controls.Add(this.lv_Sites);
            this.p_Sites.Controls.Add(this.p_SiteDetails);
            this.p_Sites.Controls.Add(this.label1);
            resources.ApplyResources(this.p_Sites, "p_Sites");
            this.p_Sites.Name = "p_Sites";
            // 
            // lv_Sites
            // 
            resources.ApplyResources(this.lv_Sites, "lv_Sites");
            this.lv_Sites.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_PIN,
            this.ch_Site,
            this.ch_Contract,
            this.ch_Client});
            this.lv_Sites.ContextMenuStrip = this.cm_Sites;
            this.lv_Sites.FullRowSelect = true;
            this.lv_Sites.MultiSelect = false;
            this.lv_Sites.Name = "lv_Sites";
            this.lv_Sites.UseCompatibleStateImageBehavior = false;
            this.lv_Sites.View = System.Windows.Forms.View.Details;
            this.lv_Sites.SelectedIndexChanged += new System.EventHandler(this.lv_Sites_SelectedIndexChanged);
            // 
            // ch_PIN
            // 
            resources.ApplyResources(this.ch_PIN, "ch_PIN");
            // 
            // ch_Site
            // 
            resources.ApplyResources(this.ch_Site, "ch_Site");
            // 
            // ch_Contract
            // 
            resources.ApplyResources(this.ch_Contract, "ch_Contract");
            // 
            // ch_Client
            // 
            resources.ApplyResources(this.ch_Client, "ch_Client");
            // 
            // cm_Sites
            // 
            this.cm_Sites.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_EditSite,
            this.mi_EditContract,
            this.mi_EditClient,
            this.toolStripMenuItem1,
            this.mi_SitePermSchedules});
            this.cm_Sites.Name = "cm_Sites";
            resources.ApplyResources(this.cm_Sites, "cm_Sites");
            // 
            // mi_EditSite
            // 
            this.mi_EditSite.Name = "mi_EditSite";
            resources.ApplyResources(this.mi_EditSite, "mi_EditSite");
            this.mi_EditSite.Click += new System.EventHandler(this.mi_EditSite_Click);
            // 
            // mi_EditContract
            // 
            this.mi_EditContract.Name = "mi_EditContract";
            resources.ApplyResources(this.mi_EditContract, "mi_EditContract");
            this.mi_EditContract.Click += new System.EventHandler(this.mi_EditContract_Click);
            // 
            // mi_EditClient
            // 
            this.mi_EditClient.Name = "mi_EditClient";
            resources.ApplyResources(this.mi_EditClient, "mi_EditClient");
            this.mi_EditClient.Click += new System.EventHandler(this.mi_EditClient_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // mi_SitePermSchedules
            // 
            this.mi_SitePermSchedules.Name = "mi_SitePermSchedules";
            resources.ApplyResources(this.mi_SitePermSchedules, "mi_SitePermSchedules");
            this.mi_SitePermSchedules.Click += new System.EventHandler(this.mi_SitePermSchedules_Click);
            // 
            // p_SiteDetails
            // 
            resources.ApplyResources(this.p_SiteDetails, "p_SiteDetails");
            this.p_SiteDetails.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.p_SiteDetails.Controls.Add(this.l_SiteComments);
            this.p_SiteDetails.Controls.Add(this.label7);
            this.p_SiteDetails.Controls.Add(this.label5);
            this.p_SiteDetails.Controls.Add(this.l_Requirements);
            this.p_SiteDetails.Controls.Add(this.l_SiteAddress);
            this.p_SiteDetails.Controls.Add(this.b_SiteEdit);
            this.p_SiteDetails.Controls.Add(this.b_SiteMap);
            this.p_SiteDetails.Controls.Add(this.label3);
            this.p_SiteDetails.Name = "p_SiteDetails";
            // 
            // l_SiteComments
            // 
            resources.ApplyResources(this.l_SiteComments, "l_SiteComments");
            this.l_SiteComments.Name = "l_SiteComments";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // l_Requirements
            // 
            resources.ApplyResources(this.l_Requirements, "l_Requirements");
            this.l_Requirements.Name = "l_Requirements";
            // 
            // l_SiteAddress
            // 
            resources.ApplyResources(this.l_SiteAddress, "l_SiteAddress");
            this.l_SiteAddress.Name = "l_SiteAddress";
            // 
            // b_SiteEdit
            // 
            resources.ApplyResources(this.b_SiteEdit, "b_SiteEdit");
            this.b_SiteEdit.Name = "b_SiteEdit";
            this.b_SiteEdit.Click += new System.EventHandler(this.b_SiteEdit_Click);
            // 
            // b_SiteMap
            // 
            resources.ApplyResources(this.b_SiteMap, "b_SiteMap");
            this.b_SiteMap.Name = "b_SiteMap";
            this.b_SiteMap.Click += new System.EventHandler(this.b_SiteMap_Click);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            resources.ApplyResources(this.label3, "label3");
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Name = "label3";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Name = "label1";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_Division,
            this.b_Client,
            this.b_Contract,
            this.toolStripSeparator1,
            this.b_BackWeek,
            this.b_SetDate,
            this.b_AheadWeek,
            this.b_SelDate,
            this.l_SelDate,
            this.toolStripSeparator2,
            this.b_Assign,
            this.b_Clear,
            this.b_Cancel,
            this.toolStripSeparator5,
            this.cb_Posts,
            this.toolStripSeparator6,
            this.b_Reload,
            this.t_EmpNameFilter});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // b_Division
            // 
            resources.ApplyResources(this.b_Division, "b_Division");
            this.b_Division.Name = "b_Division";
            this.b_Division.DoubleClick += new System.EventHandler(this.b_Division_Click);
            // 
            // b_Client
            // 
            resources.ApplyResources(this.b_Client, "b_Client");
            this.b_Client.Name = "b_Client";
            this.b_Client.DoubleClick += new System.EventHandler(this.b_Client_Click);
            // 
            // b_Contract
            // 
            resources.ApplyResources(this.b_Contract, "b_Contract");
            this.b_Contract.Name = "b_Contract";
            this.b_Contract.DoubleClick += new System.EventHandler(this.b_Contract_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // b_BackWeek
            // 
            resources.ApplyResources(this.b_BackWeek, "b_BackWeek");
            this.b_BackWeek.Name = "b_BackWeek";
            this.b_BackWeek.Click += new System.EventHandler(this.b_BackWeek_Click);
            // 
            // b_SetDate
            // 
            resources.ApplyResources(this.b_SetDate, "b_SetDate");
            this.b_SetDate.Name = "b_SetDate";
            this.b_SetDate.Click += new System.EventHandler(this.b_SetDate_Click);
            // 
            // b_AheadWeek
            // 
            resources.ApplyResources(this.b_AheadWeek, "b_AheadWeek");
            this.b_AheadWeek.Name = "b_AheadWeek";
            this.b_AheadWeek.Click += new System.EventHandler(this.b_AheadWeek_Click);
            // 
            // b_SelDate
            // 
            this.b_SelDate.BackColor = System.Drawing.SystemColors.Control;
            this.b_SelDate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.b_SelDate, "b_SelDate");
            this.b_SelDate.Name = "b_SelDate";
            this.b_SelDate.Click += new System.EventHandler(this.l_SelDate_DoubleClick);
            // 
            // l_SelDate
            // 
            this.l_SelDate.DoubleClickEnabled = true;
            this.l_SelDate.Name = "l_SelDate";
            resources.ApplyResources(this.l_SelDate, "l_SelDate");
            this.l_SelDate.DoubleClick += new System.EventHandler(this.l_SelDate_DoubleClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // b_Assign
            // 
            resources.ApplyResources(this.b_Assign, "b_Assign");
            this.b_Assign.Name = "b_Assign";
            this.b_Assign.Click += new System.EventHandler(this.b_Assign_Click);
            // 
            // b_Clear
            // 
            resources.ApplyResources(this.b_Clear, "b_Clear");
            this.b_Clear.Name = "b_Clear";
            this.b_Clear.Click += new System.EventHandler(this.b_Clear_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // cb_Posts
            // 
            this.cb_Posts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Posts.Name = "cb_Posts";
            resources.ApplyResources(this.cb_Posts, "cb_Posts");
            this.cb_Posts.Sorted = true;
            this.cb_Posts.SelectedIndexChanged += new System.EventHandler(this.cb_Posts_SelectedIndexChanged);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // b_Reload
            // 
            resources.ApplyResources(this.b_Reload, "b_Reload");
            this.b_Reload.Name = "b_Reload";
            this.b_Reload.Click += new System.EventHandler(this.b_Reload_Click);
            // 
            // t_EmpNameFilter
            // 
            this.t_EmpNameFilter.Name = "t_EmpNameFilter";
            resources.ApplyResources(this.t_EmpNameFilter, "t_EmpNameFilter");
            this.t_EmpNameFilter.TextChanged += new System.EventHandler(this.t_EmpNameFilter_TextChanged);
            // 
            // menuStrip1
            // 
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.schedulingToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            // 
            // schedulingToolStripMenuItem
            // 
            this.schedulingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_AddPost2,
            this.mi_AddShift2,
            this.toolStripMenuItem3,
            this.mi_PermAssignments,
            this.mi_StandIns,
            this.mi_AddVacancy,
            this.mi_ViewVacancies,
            this.mi_SelectApplicant,
            this.toolStripSeparator3,
            this.mi_BackWeek2,
            this.mi_SetDate2,
            this.mi_AheadWeek2,
            this.toolStripMenuItem2,
            this.mi_View2Weeks,
            this.mi_View2WeeksDown,
            this.toolStripSeparator4,
            this.mi_ProcSchedules2,
            this.toolStripMenuItem4,
            this.mi_PrintSchedules,
            this.mi_DispatchLog,
            this.mi_PrintSignInSheets,
            this.mi_PrintPostSchedules});
            this.schedulingToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Replace;
            this.schedulingToolStripMenuItem.MergeIndex = 35;
            this.schedulingToolStripMenuItem.Name = "schedulingToolStripMenuItem";
            resources.ApplyResources(this.schedulingToolStripMenuItem, "schedulingToolStripMenuItem");
            // 
            // mi_AddPost2
            // 
            this.mi_AddPost2.Name = "mi_AddPost2";
            resources.ApplyResources(this.mi_AddPost2, "mi_AddPost2");
            this.mi_AddPost2.Click += new System.EventHandler(this.mi_AddPost_Click);
            // 
            // mi_AddShift2
            // 
            this.mi_AddShift2.Name = "mi_AddShift2";
            resources.ApplyResources(this.mi_AddShift2, "mi_AddShift2");
            this.mi_AddShift2.Click += new System.EventHandler(this.mi_AddShift_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // mi_PermAssignments
            // 
            this.mi_PermAssignments.Name = "mi_PermAssignments";
            resources.ApplyResources(this.mi_PermAssignments, "mi_PermAssignments");
            this.mi_PermAssignments.Click += new System.EventHandler(this.mi_PermAssignments_Click);
            // 
            // mi_StandIns
            // 
            this.mi_StandIns.Name = "mi_StandIns";
            resources.ApplyResources(this.mi_StandIns, "mi_StandIns");
            this.mi_StandIns.Click += new System.EventHandler(this.mi_StandIns_Click);
            // 
            // mi_AddVacancy
            // 
            this.mi_AddVacancy.Name = "mi_AddVacancy";
            resources.ApplyResources(this.mi_AddVacancy, "mi_AddVacancy");
            this.mi_AddVacancy.Click += new System.EventHandler(this.mi_AddVacancy_Click);
            // 
            // mi_ViewVacancies
            // 
            this.mi_ViewVacancies.Name = "mi_ViewVacancies";
            resources.ApplyResources(this.mi_ViewVacancies, "mi_ViewVacancies");
            this.mi_ViewVacancies.Click += new System.EventHandler(this.mi_ViewVacancies_Click);
            // 
            // mi_SelectApplicant
            // 
            this.mi_SelectApplicant.Name = "mi_SelectApplicant";
            resources.ApplyResources(this.mi_SelectApplicant, "mi_SelectApplicant");
            this.mi_SelectApplicant.Click += new System.EventHandler(this.mi_SelectApplicant_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // mi_BackWeek2
            // 
            this.mi_BackWeek2.Name = "mi_BackWeek2";
            resources.ApplyResources(this.mi_BackWeek2, "mi_BackWeek2");
            this.mi_BackWeek2.Click += new System.EventHandler(this.mi_BackWeek_Click);
            // 
            // mi_SetDate2
            // 
            this.mi_SetDate2.Name = "mi_SetDate2";
            resources.ApplyResources(this.mi_SetDate2, "mi_SetDate2");
            this.mi_SetDate2.Click += new System.EventHandler(this.b_SetDate_Click);
            // 
            // mi_AheadWeek2
            // 
            this.mi_AheadWeek2.Name = "mi_AheadWeek2";
            resources.ApplyResources(this.mi_AheadWeek2, "mi_AheadWeek2");
            this.mi_AheadWeek2.Click += new System.EventHandler(this.mi_AheadWeek_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // mi_View2Weeks
            // 
            this.mi_View2Weeks.Name = "mi_View2Weeks";
            resources.ApplyResources(this.mi_View2Weeks, "mi_View2Weeks");
            this.mi_View2Weeks.Click += new System.EventHandler(this.mi_View2Weeks_Click);
            // 
            // mi_View2WeeksDown
            // 
            this.mi_View2WeeksDown.Name = "mi_View2WeeksDown";
            resources.ApplyResources(this.mi_View2WeeksDown, "mi_View2WeeksDown");
            this.mi_View2WeeksDown.Click += new System.EventHandler(this.mi_View2WeeksDown_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // mi_ProcSchedules2
            // 
            this.mi_ProcSchedules2.Name = "mi_ProcSchedules2";
            resources.ApplyResources(this.mi_ProcSchedules2, "mi_ProcSchedules2");
            this.mi_ProcSchedules2.Click += new System.EventHandler(this.mi_ProcSchedules_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // mi_PrintSchedules
            // 
            this.mi_PrintSchedules.Name = "mi_PrintSchedules";
            resources.ApplyResources(this.mi_PrintSchedules, "mi_PrintSchedules");
            this.mi_PrintSchedules.Click += new System.EventHandler(this.mi_PrintSchedules_Click);
            // 
            // mi_DispatchLog
            // 
            this.mi_DispatchLog.Name = "mi_DispatchLog";
            resources.ApplyResources(this.mi_DispatchLog, "mi_DispatchLog");
            this.mi_DispatchLog.Click += new System.EventHandler(this.mi_DispatchLog_Click);
            // 
            // mi_PrintSignInSheets
            // 
            this.mi_PrintSignInSheets.Name = "mi_PrintSignInSheets";
            resources.ApplyResources(this.mi_PrintSignInSheets, "mi_PrintSignInSheets");
            this.mi_PrintSignInSheets.Click += new System.EventHandler(this.mi_PrintSignInSheets_Click);
            // 
            // mi_PrintPostSchedules
            // 
            this.mi_PrintPostSchedules.Name = "mi_PrintPostSchedules";
            resources.ApplyResources(this.mi_PrintPostSchedules, "mi_PrintPostSchedules");
            this.mi_PrintPostSchedules.Click += new System.EventHandler(this.mi_PrintPostSchedules_Click);
            // 
            // ch_ShiftHistory
            // 
            resources.ApplyResources(this.ch_ShiftHistory, "ch_ShiftHistory");
            // 
            // mToolTip
            // 
            this.mToolTip.IsBalloon = true;
            // 
            // Schedules
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.toolStripContainer1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Schedules";
            this.ShowInTaskbar = false;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Schedules_Closing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Schedules_FormClosed);
            this.Load += new System.EventHandler(this.Schedules_Load);
            this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.statusBar1.ResumeLayout(false);
            this.statusBar1.PerformLayout();
            this.p_ShiftDetails.ResumeLayout(false);
            this.p_Employees.ResumeLayout(false);
            this.cm_EmpFilter.ResumeLayout(false);
            this.p_EmpDetails.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_EmpIcon5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_EmpIcon4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_EmpIcon3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_EmpIcon2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_EmpIcon1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Employee)).EndInit();
            this.tc_Schedule.ResumeLayout(false);
            this.tp_SiteSchedule.ResumeLayout(false);
            this.tp_EmployeeSchedule.ResumeLayout(false);
            this.p_EmpSchedule.ResumeLayout(false);
            this.cm_Shifts.ResumeLayout(false);
            this.p_Sites.ResumeLayout(false);
            this.cm_Sites.ResumeLayout(false);
            this.p_SiteDetails.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
