namespace HQ
{
    partial class QuickGroup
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QuickGroup));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.tb_Groups = new System.Windows.Forms.TabControl();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tb_AddPeople = new System.Windows.Forms.ToolStripButton();
            this.b_AddPhantom = new System.Windows.Forms.ToolStripButton();
            this.tb_RemovePeople = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tb_Edit = new System.Windows.Forms.ToolStripButton();
            this.b_PrintMenu = new System.Windows.Forms.ToolStripDropDownButton();
            this.mi_PrintGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_PrintLabels = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.customFieldsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupOPtionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectGroupsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_LinkPhantoms = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_Export = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DupGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_SaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.b_EditPerson = new System.Windows.Forms.ToolStripButton();
            this.b_Checklist = new System.Windows.Forms.ToolStripButton();
            this.b_Archive = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.t_EntryCount = new System.Windows.Forms.ToolStripLabel();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            // 
            // toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add(this.tb_Groups);
            // 
            // toolStripContainer1.LeftToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.RightToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // tb_Groups
            // 
            resources.ApplyResources(this.tb_Groups, "tb_Groups");
            this.tb_Groups.Name = "tb_Groups";
            this.tb_Groups.SelectedIndex = 0;
            this.tb_Groups.Selected += new System.Windows.Forms.TabControlEventHandler(this.tb_Groups_Selected);
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tb_AddPeople,
            this.b_AddPhantom,
            this.tb_RemovePeople,
            this.toolStripSeparator2,
            this.tb_Edit,
            this.b_PrintMenu,
            this.toolStripSeparator1,
            this.toolStripDropDownButton1,
            this.b_EditPerson,
            this.b_Checklist,
            this.b_Archive,
            this.toolStripSeparator3,
            this.t_EntryCount});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // tb_AddPeople
            // 
            resources.ApplyResources(this.tb_AddPeople, "tb_AddPeople");
            this.tb_AddPeople.Name = "tb_AddPeople";
            this.tb_AddPeople.Click += new System.EventHandler(this.tb_AddPeople_Click);
            // 
            // b_AddPhantom
            // 
            resources.ApplyResources(this.b_AddPhantom, "b_AddPhantom");
            this.b_AddPhantom.Name = "b_AddPhantom";
            this.b_AddPhantom.Click += new System.EventHandler(this.b_AddPhantom_Click);
            // 
            // tb_RemovePeople
            // 
            resources.ApplyResources(this.tb_RemovePeople, "tb_RemovePeople");
            this.tb_RemovePeople.Name = "tb_RemovePeople";
            this.tb_RemovePeople.Click += new System.EventHandler(this.tb_RemovePeople_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // tb_Edit
            // 
            resources.ApplyResources(this.tb_Edit, "tb_Edit");
            this.tb_Edit.Name = "tb_Edit";
            this.tb_Edit.Click += new System.EventHandler(this.tb_Edit_Click);
            // 
            // b_PrintMenu
            // 
            this.b_PrintMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_PrintGroup,
            this.mi_PrintLabels});
            resources.ApplyResources(this.b_PrintMenu, "b_PrintMenu");
            this.b_PrintMenu.Name = "b_PrintMenu";
            // 
            // mi_PrintGroup
            // 
            this.mi_PrintGroup.Name = "mi_PrintGroup";
            resources.ApplyResources(this.mi_PrintGroup, "mi_PrintGroup");
            this.mi_PrintGroup.Click += new System.EventHandler(this.mi_PrintGroup_Click);
            // 
            // mi_PrintLabels
            // 
            this.mi_PrintLabels.Name = "mi_PrintLabels";
            resources.ApplyResources(this.mi_PrintLabels, "mi_PrintLabels");
            this.mi_PrintLabels.Click += new System.EventHandler(this.mi_PrintLabels_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.customFieldsToolStripMenuItem,
            this.groupOPtionsToolStripMenuItem,
            this.selectGroupsToolStripMenuItem,
            this.toolStripMenuItem1,
            this.mi_LinkPhantoms,
            this.mi_Export,
            this.mi_DupGroup,
            this.mi_SaveAs});
            resources.ApplyResources(this.toolStripDropDownButton1, "toolStripDropDownButton1");
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            // 
            // customFieldsToolStripMenuItem
            // 
            this.customFieldsToolStripMenuItem.Name = "customFieldsToolStripMenuItem";
            resources.ApplyResources(this.customFieldsToolStripMenuItem, "customFieldsToolStripMenuItem");
            this.customFieldsToolStripMenuItem.Click += new System.EventHandler(this.customFieldsToolStripMenuItem_Click);
            // 
            // groupOPtionsToolStripMenuItem
            // 
            this.groupOPtionsToolStripMenuItem.Name = "groupOPtionsToolStripMenuItem";
            resources.ApplyResources(this.groupOPtionsToolStripMenuItem, "groupOPtionsToolStripMenuItem");
            this.groupOPtionsToolStripMenuItem.Click += new System.EventHandler(this.groupOPtionsToolStripMenuItem_Click);
            // 
            // selectGroupsToolStripMenuItem
            // 
            this.selectGroupsToolStripMenuItem.Name = "selectGroupsToolStripMenuItem";
            resources.ApplyResources(this.selectGroupsToolStripMenuItem, "selectGroupsToolStripMenuItem");
            this.selectGroupsToolStripMenuItem.Click += new System.EventHandler(this.selectGroupsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // mi_LinkPhantoms
            // 
            this.mi_LinkPhantoms.Name = "mi_LinkPhantoms";
            resources.ApplyResources(this.mi_LinkPhantoms, "mi_LinkPhantoms");
            this.mi_LinkPhantoms.Click += new System.EventHandler(this.mi_LinkPhantoms_Click);
            // 
            // mi_Export
            // 
            this.mi_Export.Name = "mi_Export";
            resources.ApplyResources(this.mi_Export, "mi_Export");
            this.mi_Export.Click += new System.EventHandler(this.mi_Export_Click);
            // 
            // mi_DupGroup
            // 
            this.mi_DupGroup.Name = "mi_DupGroup";
            resources.ApplyResources(this.mi_DupGroup, "mi_DupGroup");
            this.mi_DupGroup.Click += new System.EventHandler(this.mi_DupGroup_Click);
            // 
            // mi_SaveAs
            // 
            this.mi_SaveAs.Name = "mi_SaveAs";
            resources.ApplyResources(this.mi_SaveAs, "mi_SaveAs");
            this.mi_SaveAs.Click += new System.EventHandler(this.mi_SaveAs_Click);
            // 
            // b_EditPerson
            // 
            resources.ApplyResources(this.b_EditPerson, "b_EditPerson");
            this.b_EditPerson.Name = "b_EditPerson";
            this.b_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
            // 
            // b_Checklist
            // 
            resources.ApplyResources(this.b_Checklist, "b_Checklist");
            this.b_Checklist.Name = "b_Checklist";
            this.b_Checklist.Click += new System.EventHandler(this.b_Checklist_Click);
            // 
            // b_Archive
            // 
            resources.ApplyResources(this.b_Archive, "b_Archive");
            this.b_Archive.Name = "b_Archive";
            this.b_Archive.Click += new System.EventHandler(this.b_Archive_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // t_EntryCount
            // 
            this.t_EntryCount.Name = "t_EntryCount";
            resources.ApplyResources(this.t_EntryCount, "t_EntryCount");
            // 
            // QuickGroup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "QuickGroup";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QuickGroup_FormClosing);
            this.Load += new System.EventHandler(this.QuickGroup_Load);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tb_AddPeople;
        private System.Windows.Forms.ToolStripButton b_AddPhantom;
        private System.Windows.Forms.ToolStripButton tb_RemovePeople;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton tb_Edit;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton b_EditPerson;
        private System.Windows.Forms.ToolStripButton b_Archive;
        private System.Windows.Forms.TabControl tb_Groups;
        private System.Windows.Forms.ToolStripDropDownButton b_PrintMenu;
        private System.Windows.Forms.ToolStripMenuItem mi_PrintGroup;
        private System.Windows.Forms.ToolStripMenuItem mi_PrintLabels;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem customFieldsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem groupOPtionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectGroupsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mi_LinkPhantoms;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripLabel t_EntryCount;
        private System.Windows.Forms.ToolStripMenuItem mi_DupGroup;
        private System.Windows.Forms.ToolStripMenuItem mi_SaveAs;
        private System.Windows.Forms.ToolStripMenuItem mi_Export;
        private System.Windows.Forms.ToolStripButton b_Checklist;
    }
}
