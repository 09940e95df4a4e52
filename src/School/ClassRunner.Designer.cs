using System.ComponentModel;
using System.Windows.Forms;

namespace HQ.School {
    /// <summary>
    /// Form for controlling all classes that are running at once.
    /// </summary>
    public class ClassRunner: Form {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes instance.
        /// </summary>
        public ClassRunner() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Cleans up resources used.
        /// </summary>
        /// <param name="disposing">whether to clean up managed resources</param>
        protected override void Dispose( bool disposing) {
            if( disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose( disposing);
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.Panel p_Classes;
        private System.Windows.Forms.Panel p_Curriculum;
        private System.Windows.Forms.TreeView tv_Curriculum;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton b_Prev;
        private System.Windows.Forms.ToolStripButton b_Next;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton b_Break;
        private System.Windows.Forms.ToolStripProgressBar pb_Break;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton b_MuteAll;
        private System.Windows.Forms.ToolStripButton b_HideVideoAll;
        private System.Windows.Forms.ToolStripButton b_DisconnectAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton b_ExaminerCamera;
        
        /// <summary>
        /// Sets up the UI widgets.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( HQ.School.ClassRunner));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.p_Classes = new System.Windows.Forms.Panel();
            this.p_Curriculum = new System.Windows.Forms.Panel();
            this.tv_Curriculum = new System.Windows.Forms.TreeView();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_Prev = new System.Windows.Forms.ToolStripButton();
            this.b_Next = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.b_Break = new System.Windows.Forms.ToolStripButton();
            this.pb_Break = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.b_MuteAll = new System.Windows.Forms.ToolStripButton();
            this.b_HideVideoAll = new System.Windows.Forms.ToolStripButton();
            this.b_DisconnectAll = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.b_ExaminerCamera = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.p_Curriculum.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources( this.toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            resources.ApplyResources( this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
            // 
            // toolStripContainer1.ContentPanel
            // 
            resources.ApplyResources( this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.ContentPanel.Controls.Add( this.p_Classes);
            this.toolStripContainer1.ContentPanel.Controls.Add( this.p_Curriculum);
            // 
            // toolStripContainer1.LeftToolStripPanel
            // 
            resources.ApplyResources( this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.RightToolStripPanel
            // 
            resources.ApplyResources( this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            resources.ApplyResources( this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
            this.toolStripContainer1.TopToolStripPanel.Controls.Add( this.toolStrip1);
            // 
            // p_Classes
            // 
            resources.ApplyResources( this.p_Classes, "p_Classes");
            this.p_Classes.Name = "p_Classes";
            // 
            // p_Curriculum
            // 
            resources.ApplyResources( this.p_Curriculum, "p_Curriculum");
            this.p_Curriculum.Controls.Add( this.tv_Curriculum);
            this.p_Curriculum.Name = "p_Curriculum";
            // 
            // tv_Curriculum
            // 
            resources.ApplyResources( this.tv_Curriculum, "tv_Curriculum");
            this.tv_Curriculum.Name = "tv_Curriculum";
            // 
            // toolStrip1
            // 
            resources.ApplyResources( this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.b_Prev,
            this.b_Next,
            this.toolStripSeparator1,
            this.b_Break,
            this.pb_Break,
            this.toolStripSeparator2,
            this.b_MuteAll,
            this.b_HideVideoAll,
            this.b_DisconnectAll,
            this.toolStripSeparator3,
            this.b_ExaminerCamera});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // b_Prev
            // 
            resources.ApplyResources( this.b_Prev, "b_Prev");
            this.b_Prev.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_Prev.Name = "b_Prev";
            // 
            // b_Next
            // 
            resources.ApplyResources( this.b_Next, "b_Next");
            this.b_Next.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_Next.Name = "b_Next";
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources( this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // b_Break
            // 
            resources.ApplyResources( this.b_Break, "b_Break");
            this.b_Break.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_Break.Name = "b_Break";
            // 
            // pb_Break
            // 
            resources.ApplyResources( this.pb_Break, "pb_Break");
            this.pb_Break.Name = "pb_Break";
            this.pb_Break.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources( this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // b_MuteAll
            // 
            resources.ApplyResources( this.b_MuteAll, "b_MuteAll");
            this.b_MuteAll.CheckOnClick = true;
            this.b_MuteAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_MuteAll.Name = "b_MuteAll";
            // 
            // b_HideVideoAll
            // 
            resources.ApplyResources( this.b_HideVideoAll, "b_HideVideoAll");
            this.b_HideVideoAll.CheckOnClick = true;
            this.b_HideVideoAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_HideVideoAll.Name = "b_HideVideoAll";
            // 
            // b_DisconnectAll
            // 
            resources.ApplyResources( this.b_DisconnectAll, "b_DisconnectAll");
            this.b_DisconnectAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_DisconnectAll.Name = "b_DisconnectAll";
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources( this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // b_ExaminerCamera
            // 
            resources.ApplyResources( this.b_ExaminerCamera, "b_ExaminerCamera");
            this.b_ExaminerCamera.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.b_ExaminerCamera.Name = "b_ExaminerCamera";
            // 
            // ClassRunner
            // 
            resources.ApplyResources( this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.toolStripContainer1);
            this.Name = "ClassRunner";
            this.toolStripContainer1.ContentPanel.ResumeLayout( false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout( false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout( false);
            this.toolStripContainer1.PerformLayout();
            this.p_Curriculum.ResumeLayout( false);
            this.toolStrip1.ResumeLayout( false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout( false);
        }

        #endregion
    }
}
