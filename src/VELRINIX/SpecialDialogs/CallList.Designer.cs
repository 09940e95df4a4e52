namespace HQ.SpecialDialogs {
    partial class CallList {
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
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CallList));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.tc_Categories = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
            this.tp_All = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.p_All = new System.Windows.Forms.Panel();
            this.tp_Internal = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.tp_Custom = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.il_Tabs = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_CreateGroup = new System.Windows.Forms.ToolStripButton();
            this.b_DeleteGroup = new System.Windows.Forms.ToolStripButton();
            this.b_ShowGroups = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.b_AddAddress = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.t_Search = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tc_Categories)).BeginInit();
            this.tc_Categories.SuspendLayout();
            this.tp_All.SuspendLayout();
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
            this.toolStripContainer1.ContentPanel.Controls.Add(this.tc_Categories);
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
            // tc_Categories
            // 
            resources.ApplyResources(this.tc_Categories, "tc_Categories");
            this.tc_Categories.BeforeTouchSize = new System.Drawing.Size(1093, 1453);
            this.tc_Categories.Controls.Add(this.tp_All);
            this.tc_Categories.Controls.Add(this.tp_Internal);
            this.tc_Categories.Controls.Add(this.tp_Custom);
            this.tc_Categories.FocusOnTabClick = false;
            this.tc_Categories.ImageList = this.il_Tabs;
            this.tc_Categories.Name = "tc_Categories";
            // 
            // tp_All
            // 
            resources.ApplyResources(this.tp_All, "tp_All");
            this.tp_All.Controls.Add(this.p_All);
            this.tp_All.Image = null;
            this.tp_All.ImageSize = new System.Drawing.Size(16, 16);
            this.tp_All.Name = "tp_All";
            this.tp_All.ShowCloseButton = true;
            this.tp_All.ThemesEnabled = false;
            // 
            // p_All
            // 
            resources.ApplyResources(this.p_All, "p_All");
            this.p_All.Name = "p_All";
            // 
            // tp_Internal
            // 
            resources.ApplyResources(this.tp_Internal, "tp_Internal");
            this.tp_Internal.Image = null;
            this.tp_Internal.ImageSize = new System.Drawing.Size(16, 16);
            this.tp_Internal.Name = "tp_Internal";
            this.tp_Internal.ShowCloseButton = true;
            this.tp_Internal.ThemesEnabled = false;
            // 
            // tp_Custom
            // 
            resources.ApplyResources(this.tp_Custom, "tp_Custom");
            this.tp_Custom.Image = null;
            this.tp_Custom.ImageSize = new System.Drawing.Size(16, 16);
            this.tp_Custom.Name = "tp_Custom";
            this.tp_Custom.ShowCloseButton = true;
            this.tp_Custom.ThemesEnabled = false;
            // 
            // il_Tabs
            // 
            this.il_Tabs.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Tabs.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Tabs.ImageStream")));
            this.il_Tabs.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Tabs.Images.SetKeyName(0, "home.png");
            this.il_Tabs.Images.SetKeyName(1, "proposal.png");
            this.il_Tabs.Images.SetKeyName(2, "client.png");
            this.il_Tabs.Images.SetKeyName(3, "star.png");
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_CreateGroup,
            this.b_DeleteGroup,
            this.b_ShowGroups,
            this.toolStripSeparator1,
            this.b_AddAddress,
            this.toolStripSeparator2,
            this.t_Search});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // b_CreateGroup
            // 
            resources.ApplyResources(this.b_CreateGroup, "b_CreateGroup");
            this.b_CreateGroup.Name = "b_CreateGroup";
            this.b_CreateGroup.Click += new System.EventHandler(this.b_CreateGroup_Click);
            // 
            // b_DeleteGroup
            // 
            resources.ApplyResources(this.b_DeleteGroup, "b_DeleteGroup");
            this.b_DeleteGroup.Name = "b_DeleteGroup";
            // 
            // b_ShowGroups
            // 
            resources.ApplyResources(this.b_ShowGroups, "b_ShowGroups");
            this.b_ShowGroups.Name = "b_ShowGroups";
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // b_AddAddress
            // 
            resources.ApplyResources(this.b_AddAddress, "b_AddAddress");
            this.b_AddAddress.Name = "b_AddAddress";
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // t_Search
            // 
            resources.ApplyResources(this.t_Search, "t_Search");
            this.t_Search.Name = "t_Search";
            // 
            // CallList
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.MaximizeBox = false;
            this.Name = "CallList";
            this.Load += new System.EventHandler(this.CallList_Load);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tc_Categories)).EndInit();
            this.tc_Categories.ResumeLayout(false);
            this.tp_All.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton b_CreateGroup;
        private System.Windows.Forms.ToolStripButton b_DeleteGroup;
        private System.Windows.Forms.ImageList il_Tabs;
        private Syncfusion.Windows.Forms.Tools.TabControlAdv tc_Categories;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv tp_Internal;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv tp_Custom;
        private System.Windows.Forms.ToolStripButton b_AddAddress;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv tp_All;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripTextBox t_Search;
        private System.Windows.Forms.ToolStripButton b_ShowGroups;
        private System.Windows.Forms.Panel p_All;
        }
    }
