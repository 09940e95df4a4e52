namespace HQ {
	partial class PretestInterview {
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PretestInterview));
			this.toolBar1 = new System.Windows.Forms.ToolStrip();
			this.tb_PretestQs = new System.Windows.Forms.ToolStripDropDownButton();
			this.tb_ExamQs = new System.Windows.Forms.ToolStripDropDownButton();
			this.tb_InactiveQ = new System.Windows.Forms.ToolStripButton();
			this.tb_NextQ = new System.Windows.Forms.ToolStripButton();
			this.tb_PrevQ = new System.Windows.Forms.ToolStripButton();
			this.tb_Complete = new System.Windows.Forms.ToolStripButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.label3 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.t_Comments = new System.Windows.Forms.TextBox();
			this.lv_Answer = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.imageList2 = new System.Windows.Forms.ImageList(this.components);
			this.t_Response = new System.Windows.Forms.TextBox();
			this.l_Question = new TheArtOfDev.HtmlRenderer.WinForms.HtmlPanel();
			this.tb_ModifyQ = new System.Windows.Forms.ToolStripButton();
			this.pb_Inactive = new System.Windows.Forms.PictureBox();
			this.tb_EnablePreQs = new System.Windows.Forms.ToolStripButton();
			this.tb_EnableExamQs = new System.Windows.Forms.ToolStripButton();
			this.label1 = new System.Windows.Forms.Label();
			this.t_ClientInterview = new System.Windows.Forms.TextBox();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.c_SmartSkip = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolBar1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pb_Inactive)).BeginInit();
			this.SuspendLayout();
			// 
			// toolBar1
			// 
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tb_EnablePreQs,
            this.tb_PretestQs,
            this.tb_EnableExamQs,
            this.tb_ExamQs,
            this.toolStripSeparator4,
            this.toolStripButton1,
            this.toolStripSeparator3,
            this.tb_ModifyQ,
            this.tb_InactiveQ,
            this.toolStripSeparator2,
            this.tb_PrevQ,
            this.tb_NextQ,
            this.c_SmartSkip,
            this.toolStripSeparator1,
            this.tb_Complete});
			resources.ApplyResources(this.toolBar1, "toolBar1");
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolBar1_ButtonClick);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			this.imageList1.Images.SetKeyName(3, "");
			this.imageList1.Images.SetKeyName(4, "");
			this.imageList1.Images.SetKeyName(5, "modify question.bmp");
			this.imageList1.Images.SetKeyName(6, "new badge.bmp");
			this.imageList1.Images.SetKeyName(7, "reactivate.bmp");
			this.imageList1.Images.SetKeyName(8, "suspend.bmp");
			// 
			// tb_EnablePreQs
			// 
			resources.ApplyResources(this.tb_EnablePreQs, "tb_EnablePreQs");
			this.tb_EnablePreQs.Name = "tb_EnablePreQs";
			this.tb_EnablePreQs.Click += new System.EventHandler(this.tb_EnablePreQs_Click);
			// 
			// tb_PretestQs
			// 
			resources.ApplyResources(this.tb_PretestQs, "tb_PretestQs");
			this.tb_PretestQs.Name = "tb_PretestQs";
			// 
			// tb_EnableExamQs
			// 
			resources.ApplyResources(this.tb_EnableExamQs, "tb_EnableExamQs");
			this.tb_EnableExamQs.Name = "tb_EnableExamQs";
			this.tb_EnableExamQs.Click += new System.EventHandler(this.tb_EnableExamQs_Click);
			// 
			// tb_ExamQs
			// 
			resources.ApplyResources(this.tb_ExamQs, "tb_ExamQs");
			this.tb_ExamQs.Name = "tb_ExamQs";
			this.tb_ExamQs.DropDownOpening += new System.EventHandler(this.tb_ExamQs_DropDownOpening);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// tb_ModifyQ
			// 
			resources.ApplyResources(this.tb_ModifyQ, "tb_ModifyQ");
			this.tb_ModifyQ.Name = "tb_ModifyQ";
			// 
			// tb_InactiveQ
			// 
			resources.ApplyResources(this.tb_InactiveQ, "tb_InactiveQ");
			this.tb_InactiveQ.Name = "tb_InactiveQ";
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// tb_PrevQ
			// 
			resources.ApplyResources(this.tb_PrevQ, "tb_PrevQ");
			this.tb_PrevQ.Name = "tb_PrevQ";
			// 
			// tb_NextQ
			// 
			resources.ApplyResources(this.tb_NextQ, "tb_NextQ");
			this.tb_NextQ.Name = "tb_NextQ";
			// 
			// c_SmartSkip
			// 
			this.c_SmartSkip.Name = "c_SmartSkip";
			resources.ApplyResources(this.c_SmartSkip, "c_SmartSkip");
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// tb_Complete
			// 
			resources.ApplyResources(this.tb_Complete, "tb_Complete");
			this.tb_Complete.Name = "tb_Complete";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// t_Comments
			// 
			this.t_Comments.AcceptsReturn = true;
			this.t_Comments.AcceptsTab = true;
			resources.ApplyResources(this.t_Comments, "t_Comments");
			this.t_Comments.Name = "t_Comments";
			// 
			// lv_Answer
			// 
			resources.ApplyResources(this.lv_Answer, "lv_Answer");
			this.lv_Answer.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lv_Answer.FullRowSelect = true;
			this.lv_Answer.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lv_Answer.MultiSelect = false;
			this.lv_Answer.Name = "lv_Answer";
			this.lv_Answer.SmallImageList = this.imageList2;
			this.lv_Answer.UseCompatibleStateImageBehavior = false;
			this.lv_Answer.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// imageList2
			// 
			this.imageList2.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
			this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList2.Images.SetKeyName(0, "arrow.png");
			// 
			// t_Response
			// 
			this.t_Response.AcceptsReturn = true;
			this.t_Response.AcceptsTab = true;
			resources.ApplyResources(this.t_Response, "t_Response");
			this.t_Response.Name = "t_Response";
			// 
			// l_Question
			// 
			resources.ApplyResources(this.l_Question, "l_Question");
			this.l_Question.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.l_Question.BackColor = System.Drawing.SystemColors.Control;
			this.l_Question.ForeColor = System.Drawing.SystemColors.ControlText;
			this.l_Question.Name = "l_Question";
			// 
			// pb_Inactive
			// 
			resources.ApplyResources(this.pb_Inactive, "pb_Inactive");
			this.pb_Inactive.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pb_Inactive.Image = global::HQ.Properties.Resources.alert;
			this.pb_Inactive.Name = "pb_Inactive";
			this.pb_Inactive.TabStop = false;
			this.pb_Inactive.Click += new System.EventHandler(this.pb_Inactive_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_ClientInterview
			// 
			this.t_ClientInterview.AcceptsReturn = true;
			this.t_ClientInterview.AcceptsTab = true;
			resources.ApplyResources(this.t_ClientInterview, "t_ClientInterview");
			this.t_ClientInterview.Name = "t_ClientInterview";
			this.t_ClientInterview.ReadOnly = true;
			// 
			// toolStripButton1
			// 
			resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Click += new System.EventHandler(this.tb_AIHelper_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// PretestInterview
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.t_ClientInterview);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.pb_Inactive);
			this.Controls.Add(this.l_Question);
			this.Controls.Add(this.lv_Answer);
			this.Controls.Add(this.t_Response);
			this.Controls.Add(this.t_Comments);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.toolBar1);
			this.Name = "PretestInterview";
			this.ShowInTaskbar = false;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PretestInterview_Closing);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PretestInterview_FormClosing);
			this.Load += new System.EventHandler(this.PretestInterview_Load);
			this.toolBar1.ResumeLayout(false);
			this.toolBar1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pb_Inactive)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.ToolStrip toolBar1;
		private System.Windows.Forms.ToolStripDropDownButton tb_PretestQs;
		private System.Windows.Forms.ToolStripDropDownButton tb_ExamQs;
		private System.Windows.Forms.ToolStripButton tb_InactiveQ;
		private System.Windows.Forms.ToolStripButton tb_NextQ;
		private System.Windows.Forms.ToolStripButton tb_PrevQ;
		private System.Windows.Forms.ToolStripButton tb_Complete;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.TextBox t_Comments;
		private System.Windows.Forms.TextBox t_Response;
		private System.Windows.Forms.ListView lv_Answer;
		private System.Windows.Forms.ToolStripButton tb_ModifyQ;
		private TheArtOfDev.HtmlRenderer.WinForms.HtmlPanel l_Question;
		private System.Windows.Forms.PictureBox pb_Inactive;
		private System.Windows.Forms.ToolStripButton tb_EnableExamQs;
		private System.Windows.Forms.ToolStripButton tb_EnablePreQs;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ImageList imageList2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_ClientInterview;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox c_SmartSkip;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton toolStripButton1;
	}
}
