using System.Windows.Forms;

namespace HQ.School;

public partial class Academy
{
    private enum EViewStyle
    {
        eNoView = 0,
        eSingleClass = 1,
        eOverview = 2
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }

            if (mClassfont != null)
            {
                mClassfont.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            var xResources = new System.ComponentModel.ComponentResourceManager(typeof(Academy));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.tc_MainControl = new System.Windows.Forms.TabControl();
            this.tp_MainPage = new System.Windows.Forms.TabPage();
            this.lv_Students = new System.Windows.Forms.ListView();
            this.ch_Name = new System.Windows.Forms.ColumnHeader();
            this.ch_StudentStatus = new System.Windows.Forms.ColumnHeader();
            this.ch_SCMonday = new System.Windows.Forms.ColumnHeader();
            this.ch_SCTuesday = new System.Windows.Forms.ColumnHeader();
            this.ch_SCWednesday = new System.Windows.Forms.ColumnHeader();
            this.ch_SCThursday = new System.Windows.Forms.ColumnHeader();
            this.ch_SCFriday = new System.Windows.Forms.ColumnHeader();
            this.ch_SCSaturday = new System.Windows.Forms.ColumnHeader();
            this.ch_SCSunday = new System.Windows.Forms.ColumnHeader();
            this.ch_Notes = new System.Windows.Forms.ColumnHeader();
            this.cm_StudentList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_CMEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CMNotes = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CMPass = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CMFail = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CMDrop = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CMUnDrop = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CMOpenClass = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CMCloseClass = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CMCompleteClass = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CMCancelClass = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_PrintRoster = new System.Windows.Forms.ToolStripMenuItem();
            this.im_StudentIcons = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_Enroll = new System.Windows.Forms.ToolStripButton();
            this.b_NewStudent = new System.Windows.Forms.ToolStripButton();
            this.b_EditStudent = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.b_Present = new System.Windows.Forms.ToolStripButton();
            this.b_Absent = new System.Windows.Forms.ToolStripButton();
            this.b_Notes = new System.Windows.Forms.ToolStripButton();
            this.b_Drop = new System.Windows.Forms.ToolStripButton();
            this.cb_ShowDrops = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.b_Pass = new System.Windows.Forms.ToolStripButton();
            this.Reprobar = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.b_Instructor = new System.Windows.Forms.ToolStripDropDownButton();
            this.allInstructorsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.b_Class = new System.Windows.Forms.ToolStripDropDownButton();
            this.allClassesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.tb_StartClass = new System.Windows.Forms.ToolStripButton();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.academyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DefineClasses = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_ScheduleClass = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_EditClass = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_OpenClass = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CloseClass = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CompleteClass = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CancelClass = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            ((System.Windows.Forms.Control)this.tc_MainControl).SuspendLayout();
            ((System.Windows.Forms.Control)this.tp_MainPage).SuspendLayout();
            ((System.Windows.Forms.Control)this.cm_StudentList).SuspendLayout();
            ((System.Windows.Forms.Control)this.toolStrip1).SuspendLayout();
            ((System.Windows.Forms.Control)this.menuStrip1).SuspendLayout();
            base.SuspendLayout();
            xResources.ApplyResources((System.Object)this.toolStripContainer1, "toolStripContainer1");
            xResources.ApplyResources((System.Object)this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            xResources.ApplyResources((System.Object)this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add(this.tc_MainControl);
            xResources.ApplyResources((System.Object)this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            ((System.Windows.Forms.Control)this.toolStripContainer1).Name = "toolStripContainer1";
            xResources.ApplyResources((System.Object)this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            xResources.ApplyResources((System.Object)this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
            xResources.ApplyResources((System.Object)this.tc_MainControl, "tc_MainControl");
            ((System.Windows.Forms.Control)this.tc_MainControl).Controls.Add(this.tp_MainPage);
            ((System.Windows.Forms.Control)this.tc_MainControl).Name = "tc_MainControl";
            this.tc_MainControl.SelectedIndex = 0;
            xResources.ApplyResources((System.Object)this.tp_MainPage, "tp_MainPage");
            ((System.Windows.Forms.Control)this.tp_MainPage).Controls.Add(this.lv_Students);
            ((System.Windows.Forms.Control)this.tp_MainPage).Name = "tp_MainPage";
            this.tp_MainPage.UseVisualStyleBackColor = true;
            xResources.ApplyResources((System.Object)this.lv_Students, "lv_Students");
            this.lv_Students.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_StudentStatus,
            this.ch_SCMonday,
            this.ch_SCTuesday,
            this.ch_SCWednesday,
            this.ch_SCThursday,
            this.ch_SCFriday,
            this.ch_SCSaturday,
            this.ch_SCSunday,
            this.ch_Notes});
            ((System.Windows.Forms.Control)this.lv_Students).ContextMenuStrip = this.cm_StudentList;
            this.lv_Students.FullRowSelect = true;
            this.lv_Students.GridLines = true;
            this.lv_Students.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            ((System.Windows.Forms.Control)this.lv_Students).Name = "lv_Students";
            this.lv_Students.SmallImageList = this.im_StudentIcons;
            this.lv_Students.UseCompatibleStateImageBehavior = false;
            this.lv_Students.View = System.Windows.Forms.View.Details;
            xResources.ApplyResources((System.Object)this.ch_Name, "ch_Name");
            xResources.ApplyResources((System.Object)this.ch_StudentStatus, "ch_StudentStatus");
            xResources.ApplyResources((System.Object)this.ch_SCMonday, "ch_SCMonday");
            xResources.ApplyResources((System.Object)this.ch_SCTuesday, "ch_SCTuesday");
            xResources.ApplyResources((System.Object)this.ch_SCWednesday, "ch_SCWednesday");
            xResources.ApplyResources((System.Object)this.ch_SCThursday, "ch_SCThursday");
            xResources.ApplyResources((System.Object)this.ch_SCFriday, "ch_SCFriday");
            xResources.ApplyResources((System.Object)this.ch_SCSaturday, "ch_SCSaturday");
            xResources.ApplyResources((System.Object)this.ch_SCSunday, "ch_SCSunday");
            xResources.ApplyResources((System.Object)this.ch_Notes, "ch_Notes");
            xResources.ApplyResources((System.Object)this.cm_StudentList, "cm_StudentList");
            ((System.Windows.Forms.ToolStrip)this.cm_StudentList).Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_CMEdit,
            this.mi_CMNotes,
            this.toolStripMenuItem4,
            this.mi_CMPass,
            this.mi_CMFail,
            this.mi_CMDrop,
            this.mi_CMUnDrop,
            this.toolStripMenuItem6,
            this.mi_CMOpenClass,
            this.mi_CMCloseClass,
            this.mi_CMCompleteClass,
            this.mi_CMCancelClass,
            this.toolStripMenuItem7,
            this.mi_PrintRoster});
            ((System.Windows.Forms.Control)this.cm_StudentList).Name = "cm_StudentList";
            xResources.ApplyResources((System.Object)this.mi_CMEdit, "mi_CMEdit");
            this.mi_CMEdit.Name = "mi_CMEdit";
            this.mi_CMEdit.Click += new System.EventHandler(this.mi_CMEdit_Click);
            xResources.ApplyResources((System.Object)this.mi_CMNotes, "mi_CMNotes");
            this.mi_CMNotes.Name = "mi_CMNotes";
            this.mi_CMNotes.Click += new System.EventHandler(this.mi_CMNotes_Click);
            xResources.ApplyResources((System.Object)this.toolStripMenuItem4, "toolStripMenuItem4");
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            xResources.ApplyResources((System.Object)this.mi_CMPass, "mi_CMPass");
            this.mi_CMPass.Name = "mi_CMPass";
            this.mi_CMPass.Click += new System.EventHandler(this.mi_CMPass_Click);
            xResources.ApplyResources((System.Object)this.mi_CMFail, "mi_CMFail");
            this.mi_CMFail.Name = "mi_CMFail";
            this.mi_CMFail.Click += new System.EventHandler(this.mi_CMFail_Click);
            xResources.ApplyResources((System.Object)this.mi_CMDrop, "mi_CMDrop");
            this.mi_CMDrop.Name = "mi_CMDrop";
            this.mi_CMDrop.Click += new System.EventHandler(this.mi_CMDrop_Click);
            xResources.ApplyResources((System.Object)this.mi_CMUnDrop, "mi_CMUnDrop");
            this.mi_CMUnDrop.Name = "mi_CMUnDrop";
            this.mi_CMUnDrop.Click += new System.EventHandler(this.mi_CMUnDrop_Click);
            xResources.ApplyResources((System.Object)this.toolStripMenuItem6, "toolStripMenuItem6");
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            xResources.ApplyResources((System.Object)this.mi_CMOpenClass, "mi_CMOpenClass");
            this.mi_CMOpenClass.Name = "mi_CMOpenClass";
            this.mi_CMOpenClass.Click += new System.EventHandler(this.mi_CMOpenClass_Click);
            xResources.ApplyResources((System.Object)this.mi_CMCloseClass, "mi_CMCloseClass");
            this.mi_CMCloseClass.Name = "mi_CMCloseClass";
            this.mi_CMCloseClass.Click += new System.EventHandler(this.mi_CMCloseClass_Click);
            xResources.ApplyResources((System.Object)this.mi_CMCompleteClass, "mi_CMCompleteClass");
            this.mi_CMCompleteClass.Name = "mi_CMCompleteClass";
            this.mi_CMCompleteClass.Click += new System.EventHandler(this.mi_CMCompleteClass_Click);
            xResources.ApplyResources((System.Object)this.mi_CMCancelClass, "mi_CMCancelClass");
            this.mi_CMCancelClass.Name = "mi_CMCancelClass";
            this.mi_CMCancelClass.Click += new System.EventHandler(this.mi_CMCancelClass_Click);
            xResources.ApplyResources((System.Object)this.toolStripMenuItem7, "toolStripMenuItem7");
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            xResources.ApplyResources((System.Object)this.mi_PrintRoster, "mi_PrintRoster");
            this.mi_PrintRoster.Name = "mi_PrintRoster";
            this.mi_PrintRoster.Click += new System.EventHandler(this.mi_PrintRoster_Click);
            this.im_StudentIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.im_StudentIcons.ImageStream = (System.Windows.Forms.ImageListStreamer)xResources.GetObject("im_StudentIcons.ImageStream");
            this.im_StudentIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.im_StudentIcons.Images.SetKeyName(0, "employee.png");
            this.im_StudentIcons.Images.SetKeyName(1, "client.png");
            xResources.ApplyResources((System.Object)this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_Enroll,
            this.b_NewStudent,
            this.b_EditStudent,
            this.toolStripSeparator1,
            this.b_Present,
            this.b_Absent,
            this.b_Notes,
            this.b_Drop,
            this.cb_ShowDrops,
            this.toolStripSeparator3,
            this.b_Pass,
            this.Reprobar,
            this.toolStripSeparator2,
            this.b_Instructor,
            this.b_Class,
            this.tb_StartClass});
            ((System.Windows.Forms.Control)this.toolStrip1).Name = "toolStrip1";
            xResources.ApplyResources((System.Object)this.b_Enroll, "b_Enroll");
            this.b_Enroll.Name = "b_Enroll";
            this.b_Enroll.Click += new System.EventHandler(this.b_Enroll_Click);
            xResources.ApplyResources((System.Object)this.b_NewStudent, "b_NewStudent");
            this.b_NewStudent.Name = "b_NewStudent";
            this.b_NewStudent.Click += new System.EventHandler(this.b_NewStudent_Click);
            xResources.ApplyResources((System.Object)this.b_EditStudent, "b_EditStudent");
            this.b_EditStudent.Name = "b_EditStudent";
            this.b_EditStudent.Click += new System.EventHandler(this.b_EditStudent_Click);
            xResources.ApplyResources((System.Object)this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            xResources.ApplyResources((System.Object)this.b_Present, "b_Present");
            this.b_Present.Name = "b_Present";
            xResources.ApplyResources((System.Object)this.b_Absent, "b_Absent");
            this.b_Absent.Name = "b_Absent";
            xResources.ApplyResources((System.Object)this.b_Notes, "b_Notes");
            this.b_Notes.Name = "b_Notes";
            this.b_Notes.Click += new System.EventHandler(this.b_Notes_Click);
            xResources.ApplyResources((System.Object)this.b_Drop, "b_Drop");
            this.b_Drop.Name = "b_Drop";
            this.b_Drop.Click += new System.EventHandler(this.b_Drop_Click);
            xResources.ApplyResources((System.Object)this.cb_ShowDrops, "cb_ShowDrops");
            this.cb_ShowDrops.Checked = true;
            this.cb_ShowDrops.CheckOnClick = true;
            this.cb_ShowDrops.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_ShowDrops.Name = "cb_ShowDrops";
            this.cb_ShowDrops.Click += new System.EventHandler(this.toolStripButton1_Click);
            xResources.ApplyResources((System.Object)this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            xResources.ApplyResources((System.Object)this.b_Pass, "b_Pass");
            this.b_Pass.Name = "b_Pass";
            this.b_Pass.Click += new System.EventHandler(this.b_Pass_Click);
            xResources.ApplyResources((System.Object)this.Reprobar, "Reprobar");
            this.Reprobar.Name = "Reprobar";
            this.Reprobar.Click += new System.EventHandler(this.b_Fail_Click);
            xResources.ApplyResources((System.Object)this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            xResources.ApplyResources((System.Object)this.b_Instructor, "b_Instructor");
            this.b_Instructor.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.allInstructorsToolStripMenuItem,
            this.toolStripMenuItem2});
            this.b_Instructor.Name = "b_Instructor";
            this.b_Instructor.Click += new System.EventHandler(this.b_Instructor_Click);
            xResources.ApplyResources((System.Object)this.allInstructorsToolStripMenuItem, "allInstructorsToolStripMenuItem");
            this.allInstructorsToolStripMenuItem.Name = "allInstructorsToolStripMenuItem";
            xResources.ApplyResources((System.Object)this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            xResources.ApplyResources((System.Object)this.b_Class, "b_Class");
            this.b_Class.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.allClassesToolStripMenuItem,
            this.toolStripMenuItem1});
            this.b_Class.Name = "b_Class";
            this.b_Class.Click += new System.EventHandler(this.b_Class_Click);
            xResources.ApplyResources((System.Object)this.allClassesToolStripMenuItem, "allClassesToolStripMenuItem");
            this.allClassesToolStripMenuItem.Name = "allClassesToolStripMenuItem";
            xResources.ApplyResources((System.Object)this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            xResources.ApplyResources((System.Object)this.tb_StartClass, "tb_StartClass");
            this.tb_StartClass.Name = "tb_StartClass";
            this.tb_StartClass.Click += new System.EventHandler(this.tb_StartClass_Click);
            xResources.ApplyResources((System.Object)this.menuStrip1, "menuStrip1");
            ((System.Windows.Forms.ToolStrip)this.menuStrip1).Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.academyToolStripMenuItem});
            ((System.Windows.Forms.Control)this.menuStrip1).Name = "menuStrip1";
            this.menuStrip1.Stretch = false;
            xResources.ApplyResources((System.Object)this.academyToolStripMenuItem, "academyToolStripMenuItem");
            this.academyToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_DefineClasses,
            this.toolStripMenuItem3,
            this.mi_ScheduleClass,
            this.mi_EditClass,
            this.toolStripMenuItem5,
            this.mi_OpenClass,
            this.mi_CloseClass,
            this.mi_CompleteClass,
            this.mi_CancelClass});
            this.academyToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Replace;
            this.academyToolStripMenuItem.MergeIndex = 47;
            this.academyToolStripMenuItem.Name = "academyToolStripMenuItem";
            xResources.ApplyResources((System.Object)this.mi_DefineClasses, "mi_DefineClasses");
            this.mi_DefineClasses.Name = "mi_DefineClasses";
            this.mi_DefineClasses.Click += new System.EventHandler(this.mi_DefineClassTypes_Click);
            xResources.ApplyResources((System.Object)this.toolStripMenuItem3, "toolStripMenuItem3");
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            xResources.ApplyResources((System.Object)this.mi_ScheduleClass, "mi_ScheduleClass");
            this.mi_ScheduleClass.Name = "mi_ScheduleClass";
            this.mi_ScheduleClass.Click += new System.EventHandler(this.mi_ScheduleClass_Click);
            xResources.ApplyResources((System.Object)this.mi_EditClass, "mi_EditClass");
            this.mi_EditClass.Name = "mi_EditClass";
            this.mi_EditClass.Click += new System.EventHandler(this.mi_EditClass_Click);
            xResources.ApplyResources((System.Object)this.toolStripMenuItem5, "toolStripMenuItem5");
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            xResources.ApplyResources((System.Object)this.mi_OpenClass, "mi_OpenClass");
            this.mi_OpenClass.Name = "mi_OpenClass";
            this.mi_OpenClass.Click += new System.EventHandler(this.mi_OpenClass_Click);
            xResources.ApplyResources((System.Object)this.mi_CloseClass, "mi_CloseClass");
            this.mi_CloseClass.Name = "mi_CloseClass";
            this.mi_CloseClass.Click += new System.EventHandler(this.mi_CloseClass_Click);
            xResources.ApplyResources((System.Object)this.mi_CompleteClass, "mi_CompleteClass");
            this.mi_CompleteClass.Name = "mi_CompleteClass";
            this.mi_CompleteClass.Click += new System.EventHandler(this.mi_CompleteClass_Click);
            xResources.ApplyResources((System.Object)this.mi_CancelClass, "mi_CancelClass");
            this.mi_CancelClass.Name = "mi_CancelClass";
            this.mi_CancelClass.Click += new System.EventHandler(this.mi_CancelClass_Click);
            xResources.ApplyResources((System.Object)this, "$this");
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.Controls.Add(this.toolStripContainer1);
            this.MainMenuStrip = this.menuStrip1;
            base.Name = "Academy";
            base.ShowInTaskbar = false;
            base.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            ((System.Windows.Forms.Control)this.tc_MainControl).ResumeLayout(false);
            ((System.Windows.Forms.Control)this.tp_MainPage).ResumeLayout(false);
            ((System.Windows.Forms.Control)this.cm_StudentList).ResumeLayout(false);
            ((System.Windows.Forms.Control)this.toolStrip1).ResumeLayout(false);
            ((System.Windows.Forms.Control)this.toolStrip1).PerformLayout();
            ((System.Windows.Forms.Control)this.menuStrip1).ResumeLayout(false);
            ((System.Windows.Forms.Control)this.menuStrip1).PerformLayout();
            base.ResumeLayout(false);
        }

    #region Windows Form Designer generated code

    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.ToolStripContainer toolStripContainer1;
    private System.Windows.Forms.MenuStrip menuStrip1;
    private System.Windows.Forms.ToolStripMenuItem academyToolStripMenuItem;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private ToolStripButton b_Enroll;
    private ToolStripButton b_Drop;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripDropDownButton b_Class;
    private ToolStripButton b_EditStudent;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripButton b_Present;
    private ToolStripButton b_Notes;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripDropDownButton b_Instructor;
    private ToolStripMenuItem allInstructorsToolStripMenuItem;
    private ToolStripSeparator toolStripMenuItem2;
    private ToolStripMenuItem allClassesToolStripMenuItem;
    private ToolStripSeparator toolStripMenuItem1;
    private ToolStripButton b_Pass;
    private ToolStripButton Reprobar;
    private ToolStripMenuItem mi_DefineClasses;
    private ToolStripMenuItem mi_ScheduleClass;
    private ToolStripMenuItem mi_EditClass;
    private ToolStripButton b_NewStudent;
    private ToolStripSeparator toolStripMenuItem3;
    private ToolStripButton b_Absent;

    private System.Windows.Forms.ImageList im_StudentIcons;

    #region Student Context Menu
    private ContextMenuStrip cm_StudentList;
    private ToolStripMenuItem mi_CMEdit;
    private ToolStripMenuItem mi_CMNotes;
    private ToolStripSeparator toolStripMenuItem4;
    private ToolStripMenuItem mi_CMPass;
    private ToolStripMenuItem mi_CMFail;
    private ToolStripMenuItem mi_CMDrop;
    private ToolStripSeparator toolStripMenuItem5;
    private ToolStripMenuItem mi_CloseClass;
    private ToolStripMenuItem mi_CompleteClass;
    private ToolStripMenuItem mi_CancelClass;
    private ToolStripSeparator toolStripMenuItem6;
    private ToolStripMenuItem mi_CMCloseClass;
    private ToolStripMenuItem mi_CMCompleteClass;
    private ToolStripMenuItem mi_CMCancelClass;
    private ToolStripMenuItem mi_CMUnDrop;
    private ToolStripMenuItem mi_OpenClass;
    private ToolStripMenuItem mi_CMOpenClass;
    private ToolStripMenuItem mi_PrintRoster;
    private ToolStripSeparator toolStripMenuItem7;
    #endregion  // Student Context Menu

    #region Main Page
    private TabControl tc_MainControl;
    private TabPage tp_MainPage;
    private ListView lv_Students;
    private ColumnHeader ch_Name;
    private ColumnHeader ch_StudentStatus;
    private ColumnHeader ch_SCMonday;
    private ColumnHeader ch_SCTuesday;
    private ColumnHeader ch_SCWednesday;
    private ColumnHeader ch_SCThursday;
    private ColumnHeader ch_SCFriday;
    private ColumnHeader ch_SCSaturday;
    private ColumnHeader ch_SCSunday;
    private ColumnHeader ch_Notes;
    private ToolStripButton cb_ShowDrops;
    #endregion  // Main Page
    private ToolStripButton tb_StartClass;
    #endregion
}
