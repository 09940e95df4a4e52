namespace HQ.PolyChartRunner
{
    partial class ChartRunner
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartRunner));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.t_Notes = new System.Windows.Forms.TextBox();
            this.p_Controls = new System.Windows.Forms.Panel();
            this.p_Chart = new System.Windows.Forms.Panel();
            this.p_Active = new System.Windows.Forms.Panel();
            this.b_Mark = new System.Windows.Forms.Button();
            this.b_Next = new System.Windows.Forms.Button();
            this.b_No = new System.Windows.Forms.Button();
            this.b_Yes = new System.Windows.Forms.Button();
            this.l_CurQuestion = new System.Windows.Forms.Label();
            this.p_Questions = new System.Windows.Forms.Panel();
            this.b_DisableQuestion = new System.Windows.Forms.Button();
            this.b_EditQuestion = new System.Windows.Forms.Button();
            this.lv_Questions = new System.Windows.Forms.ListView();
            this.ch_ID = new System.Windows.Forms.ColumnHeader();
            this.ch_Text = new System.Windows.Forms.ColumnHeader();
            this.ch_Status = new System.Windows.Forms.ColumnHeader();
            this.il_Questions = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_Options = new System.Windows.Forms.ToolStripButton();
            this.dd_Source = new System.Windows.Forms.ToolStripDropDownButton();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.demoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dd_ScoringMethod = new System.Windows.Forms.ToolStripDropDownButton();
            this.noScoringToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defaultScoringMethodToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.b_EditPerson = new System.Windows.Forms.ToolStripButton();
            this.cb_Chart = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.b_Start = new System.Windows.Forms.ToolStripButton();
            this.b_Stop = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.b_Close = new System.Windows.Forms.ToolStripButton();
            this.ofd_FileSource = new System.Windows.Forms.OpenFileDialog();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.p_Active.SuspendLayout();
            this.p_Questions.SuspendLayout();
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
            this.toolStripContainer1.ContentPanel.Controls.Add(this.t_Notes);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Controls);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Chart);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Active);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Questions);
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
            // t_Notes
            // 
            resources.ApplyResources(this.t_Notes, "t_Notes");
            this.t_Notes.Name = "t_Notes";
            // 
            // p_Controls
            // 
            resources.ApplyResources(this.p_Controls, "p_Controls");
            this.p_Controls.Name = "p_Controls";
            // 
            // p_Chart
            // 
            resources.ApplyResources(this.p_Chart, "p_Chart");
            this.p_Chart.Name = "p_Chart";
            // 
            // p_Active
            // 
            resources.ApplyResources(this.p_Active, "p_Active");
            this.p_Active.Controls.Add(this.b_Mark);
            this.p_Active.Controls.Add(this.b_Next);
            this.p_Active.Controls.Add(this.b_No);
            this.p_Active.Controls.Add(this.b_Yes);
            this.p_Active.Controls.Add(this.l_CurQuestion);
            this.p_Active.Name = "p_Active";
            // 
            // b_Mark
            // 
            resources.ApplyResources(this.b_Mark, "b_Mark");
            this.b_Mark.Name = "b_Mark";
            this.b_Mark.UseVisualStyleBackColor = true;
            this.b_Mark.Click += new System.EventHandler(this.b_Mark_Click);
            // 
            // b_Next
            // 
            resources.ApplyResources(this.b_Next, "b_Next");
            this.b_Next.Name = "b_Next";
            this.b_Next.UseVisualStyleBackColor = true;
            this.b_Next.Click += new System.EventHandler(this.b_Next_Click);
            // 
            // b_No
            // 
            resources.ApplyResources(this.b_No, "b_No");
            this.b_No.Name = "b_No";
            this.b_No.UseVisualStyleBackColor = true;
            this.b_No.Click += new System.EventHandler(this.b_No_Click);
            // 
            // b_Yes
            // 
            resources.ApplyResources(this.b_Yes, "b_Yes");
            this.b_Yes.Name = "b_Yes";
            this.b_Yes.UseVisualStyleBackColor = true;
            this.b_Yes.Click += new System.EventHandler(this.b_Yes_Click);
            // 
            // l_CurQuestion
            // 
            resources.ApplyResources(this.l_CurQuestion, "l_CurQuestion");
            this.l_CurQuestion.Name = "l_CurQuestion";
            // 
            // p_Questions
            // 
            resources.ApplyResources(this.p_Questions, "p_Questions");
            this.p_Questions.Controls.Add(this.b_DisableQuestion);
            this.p_Questions.Controls.Add(this.b_EditQuestion);
            this.p_Questions.Controls.Add(this.lv_Questions);
            this.p_Questions.Name = "p_Questions";
            // 
            // b_DisableQuestion
            // 
            resources.ApplyResources(this.b_DisableQuestion, "b_DisableQuestion");
            this.b_DisableQuestion.Name = "b_DisableQuestion";
            this.b_DisableQuestion.UseVisualStyleBackColor = true;
            this.b_DisableQuestion.Click += new System.EventHandler(this.b_DisableQuestion_Click);
            // 
            // b_EditQuestion
            // 
            resources.ApplyResources(this.b_EditQuestion, "b_EditQuestion");
            this.b_EditQuestion.Name = "b_EditQuestion";
            this.b_EditQuestion.UseVisualStyleBackColor = true;
            this.b_EditQuestion.Click += new System.EventHandler(this.b_EditQuestion_Click);
            // 
            // lv_Questions
            // 
            resources.ApplyResources(this.lv_Questions, "lv_Questions");
            this.lv_Questions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_ID,
            this.ch_Text,
            this.ch_Status});
            this.lv_Questions.FullRowSelect = true;
            this.lv_Questions.Name = "lv_Questions";
            this.lv_Questions.SmallImageList = this.il_Questions;
            this.lv_Questions.UseCompatibleStateImageBehavior = false;
            this.lv_Questions.View = System.Windows.Forms.View.Details;
            this.lv_Questions.SelectedIndexChanged += new System.EventHandler(this.lv_Questions_SelectedIndexChanged);
            this.lv_Questions.DoubleClick += new System.EventHandler(this.lv_Questions_DoubleClick);
            // 
            // ch_ID
            // 
            resources.ApplyResources(this.ch_ID, "ch_ID");
            // 
            // ch_Text
            // 
            resources.ApplyResources(this.ch_Text, "ch_Text");
            // 
            // ch_Status
            // 
            resources.ApplyResources(this.ch_Status, "ch_Status");
            // 
            // il_Questions
            // 
            this.il_Questions.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Questions.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Questions.ImageStream")));
            this.il_Questions.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Questions.Images.SetKeyName(0, "arrow.png");
            this.il_Questions.Images.SetKeyName(1, "confirm.png");
            this.il_Questions.Images.SetKeyName(2, "subtract.png");
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_Options,
            this.dd_Source,
            this.dd_ScoringMethod,
            this.toolStripSeparator3,
            this.b_EditPerson,
            this.cb_Chart,
            this.toolStripSeparator1,
            this.b_Start,
            this.b_Stop,
            this.toolStripSeparator2,
            this.b_Close});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // b_Options
            // 
            resources.ApplyResources(this.b_Options, "b_Options");
            this.b_Options.Name = "b_Options";
            this.b_Options.Click += new System.EventHandler(this.b_Options_Click);
            // 
            // dd_Source
            // 
            resources.ApplyResources(this.dd_Source, "dd_Source");
            this.dd_Source.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.demoToolStripMenuItem});
            this.dd_Source.Name = "dd_Source";
            // 
            // fileToolStripMenuItem
            // 
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Click += new System.EventHandler(this.fileToolStripMenuItem_Click);
            // 
            // demoToolStripMenuItem
            // 
            resources.ApplyResources(this.demoToolStripMenuItem, "demoToolStripMenuItem");
            this.demoToolStripMenuItem.Name = "demoToolStripMenuItem";
            this.demoToolStripMenuItem.Click += new System.EventHandler(this.demoToolStripMenuItem_Click);
            // 
            // dd_ScoringMethod
            // 
            resources.ApplyResources(this.dd_ScoringMethod, "dd_ScoringMethod");
            this.dd_ScoringMethod.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.noScoringToolStripMenuItem,
            this.defaultScoringMethodToolStripMenuItem});
            this.dd_ScoringMethod.Name = "dd_ScoringMethod";
            // 
            // noScoringToolStripMenuItem
            // 
            resources.ApplyResources(this.noScoringToolStripMenuItem, "noScoringToolStripMenuItem");
            this.noScoringToolStripMenuItem.Name = "noScoringToolStripMenuItem";
            this.noScoringToolStripMenuItem.Click += new System.EventHandler(this.noScoringToolStripMenuItem_Click);
            // 
            // defaultScoringMethodToolStripMenuItem
            // 
            resources.ApplyResources(this.defaultScoringMethodToolStripMenuItem, "defaultScoringMethodToolStripMenuItem");
            this.defaultScoringMethodToolStripMenuItem.Name = "defaultScoringMethodToolStripMenuItem";
            this.defaultScoringMethodToolStripMenuItem.Click += new System.EventHandler(this.defaultScoringMethodToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // b_EditPerson
            // 
            resources.ApplyResources(this.b_EditPerson, "b_EditPerson");
            this.b_EditPerson.Name = "b_EditPerson";
            this.b_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
            // 
            // cb_Chart
            // 
            resources.ApplyResources(this.cb_Chart, "cb_Chart");
            this.cb_Chart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Chart.Name = "cb_Chart";
            this.cb_Chart.SelectedIndexChanged += new System.EventHandler(this.cb_Chart_SelectedIndexChanged);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // b_Start
            // 
            resources.ApplyResources(this.b_Start, "b_Start");
            this.b_Start.Name = "b_Start";
            this.b_Start.Click += new System.EventHandler(this.b_Start_Click);
            // 
            // b_Stop
            // 
            resources.ApplyResources(this.b_Stop, "b_Stop");
            this.b_Stop.Name = "b_Stop";
            this.b_Stop.Click += new System.EventHandler(this.b_Stop_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // b_Close
            // 
            resources.ApplyResources(this.b_Close, "b_Close");
            this.b_Close.Name = "b_Close";
            this.b_Close.Click += new System.EventHandler(this.b_Close_Click);
            // 
            // ofd_FileSource
            // 
            resources.ApplyResources(this.ofd_FileSource, "ofd_FileSource");
            // 
            // ChartRunner
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "ChartRunner";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ChartRunner_KeyDown);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.ContentPanel.PerformLayout();
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.p_Active.ResumeLayout(false);
            this.p_Active.PerformLayout();
            this.p_Questions.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.Panel p_Controls;
        private System.Windows.Forms.Panel p_Chart;
        private System.Windows.Forms.Panel p_Active;
        private System.Windows.Forms.Panel p_Questions;
        private System.Windows.Forms.ListView lv_Questions;
        private System.Windows.Forms.ColumnHeader ch_ID;
        private System.Windows.Forms.ColumnHeader ch_Text;
        private System.Windows.Forms.ColumnHeader ch_Status;
        private System.Windows.Forms.Button b_Next;
        private System.Windows.Forms.Button b_No;
        private System.Windows.Forms.Button b_Yes;
        private System.Windows.Forms.Label l_CurQuestion;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripDropDownButton dd_ScoringMethod;
        private System.Windows.Forms.ToolStripMenuItem noScoringToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem defaultScoringMethodToolStripMenuItem;
        private System.Windows.Forms.ToolStripComboBox cb_Chart;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton b_Start;
        private System.Windows.Forms.ToolStripButton b_Stop;
        private System.Windows.Forms.Button b_Mark;
        private System.Windows.Forms.ToolStripButton b_Options;
        private System.Windows.Forms.ToolStripButton b_Close;
        private System.Windows.Forms.ToolStripDropDownButton dd_Source;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton b_EditPerson;
        private System.Windows.Forms.OpenFileDialog ofd_FileSource;
        private System.Windows.Forms.Button b_DisableQuestion;
        private System.Windows.Forms.Button b_EditQuestion;
        private System.Windows.Forms.ToolStripMenuItem demoToolStripMenuItem;
        private System.Windows.Forms.ImageList il_Questions;
        private System.Windows.Forms.TextBox t_Notes;
    }
}
