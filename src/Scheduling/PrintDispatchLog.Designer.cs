namespace HQ.Scheduling
{
	partial class PrintDispatchLog
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintDispatchLog));
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Select = new System.Windows.Forms.Button();
			this.cb_Post = new System.Windows.Forms.ComboBox();
			this.cb_Site = new System.Windows.Forms.ComboBox();
			this.cb_Contract = new System.Windows.Forms.ComboBox();
			this.cb_Client = new System.Windows.Forms.ComboBox();
			this.cb_Division = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.rb_Post = new System.Windows.Forms.RadioButton();
			this.label7 = new System.Windows.Forms.Label();
			this.rb_Site = new System.Windows.Forms.RadioButton();
			this.label6 = new System.Windows.Forms.Label();
			this.rb_Contract = new System.Windows.Forms.RadioButton();
			this.label5 = new System.Windows.Forms.Label();
			this.rb_Client = new System.Windows.Forms.RadioButton();
			this.label4 = new System.Windows.Forms.Label();
			this.rb_Division = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			this.rb_Perms = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.dt_Start = new System.Windows.Forms.MonthCalendar();
			this.dt_End = new System.Windows.Forms.MonthCalendar();
			this.label2 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.c_IgnoreStart = new System.Windows.Forms.CheckBox();
			this.c_IgnoreEnd = new System.Windows.Forms.CheckBox();
			this.c_UsePhones = new System.Windows.Forms.CheckBox();
			this.c_IncludeCancels = new System.Windows.Forms.CheckBox();
			this.c_IncludeActualTimes = new System.Windows.Forms.CheckBox();
			this.c_BreakAtPost = new System.Windows.Forms.CheckBox();
			this.c_GroupPost = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox5
			// 
			resources.ApplyResources(this.pictureBox5, "pictureBox5");
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.TabStop = false;
			// 
			// pictureBox4
			// 
			resources.ApplyResources(this.pictureBox4, "pictureBox4");
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.TabStop = false;
			// 
			// pictureBox3
			// 
			resources.ApplyResources(this.pictureBox3, "pictureBox3");
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.TabStop = false;
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// b_Select
			// 
			resources.ApplyResources(this.b_Select, "b_Select");
			this.b_Select.Name = "b_Select";
			this.b_Select.UseVisualStyleBackColor = true;
			this.b_Select.Click += new System.EventHandler(this.b_Select_Click);
			// 
			// cb_Post
			// 
			resources.ApplyResources(this.cb_Post, "cb_Post");
			this.cb_Post.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Post.FormattingEnabled = true;
			this.cb_Post.Name = "cb_Post";
			this.cb_Post.SelectedIndexChanged += new System.EventHandler(this.cb_Post_SelectedIndexChanged);
			// 
			// cb_Site
			// 
			resources.ApplyResources(this.cb_Site, "cb_Site");
			this.cb_Site.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Site.FormattingEnabled = true;
			this.cb_Site.Name = "cb_Site";
			this.cb_Site.SelectedIndexChanged += new System.EventHandler(this.cb_Site_SelectedIndexChanged);
			// 
			// cb_Contract
			// 
			resources.ApplyResources(this.cb_Contract, "cb_Contract");
			this.cb_Contract.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Contract.FormattingEnabled = true;
			this.cb_Contract.Name = "cb_Contract";
			this.cb_Contract.SelectedIndexChanged += new System.EventHandler(this.cb_Contract_SelectedIndexChanged);
			// 
			// cb_Client
			// 
			resources.ApplyResources(this.cb_Client, "cb_Client");
			this.cb_Client.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Client.FormattingEnabled = true;
			this.cb_Client.Name = "cb_Client";
			this.cb_Client.SelectedIndexChanged += new System.EventHandler(this.cb_Client_SelectedIndexChanged);
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Division.FormattingEnabled = true;
			this.cb_Division.Name = "cb_Division";
			this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// rb_Post
			// 
			resources.ApplyResources(this.rb_Post, "rb_Post");
			this.rb_Post.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_Post.Name = "rb_Post";
			this.rb_Post.UseVisualStyleBackColor = false;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// rb_Site
			// 
			resources.ApplyResources(this.rb_Site, "rb_Site");
			this.rb_Site.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_Site.Name = "rb_Site";
			this.rb_Site.UseVisualStyleBackColor = false;
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// rb_Contract
			// 
			resources.ApplyResources(this.rb_Contract, "rb_Contract");
			this.rb_Contract.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_Contract.Name = "rb_Contract";
			this.rb_Contract.UseVisualStyleBackColor = false;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// rb_Client
			// 
			resources.ApplyResources(this.rb_Client, "rb_Client");
			this.rb_Client.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_Client.Name = "rb_Client";
			this.rb_Client.UseVisualStyleBackColor = false;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// rb_Division
			// 
			resources.ApplyResources(this.rb_Division, "rb_Division");
			this.rb_Division.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_Division.Name = "rb_Division";
			this.rb_Division.UseVisualStyleBackColor = false;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// rb_Perms
			// 
			resources.ApplyResources(this.rb_Perms, "rb_Perms");
			this.rb_Perms.BackColor = System.Drawing.Color.GhostWhite;
			this.rb_Perms.Checked = true;
			this.rb_Perms.Name = "rb_Perms";
			this.rb_Perms.TabStop = true;
			this.rb_Perms.UseVisualStyleBackColor = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// dt_Start
			// 
			resources.ApplyResources(this.dt_Start, "dt_Start");
			this.dt_Start.MaxSelectionCount = 1;
			this.dt_Start.Name = "dt_Start";
			// 
			// dt_End
			// 
			resources.ApplyResources(this.dt_End, "dt_End");
			this.dt_End.MaxSelectionCount = 1;
			this.dt_End.Name = "dt_End";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// c_IgnoreStart
			// 
			resources.ApplyResources(this.c_IgnoreStart, "c_IgnoreStart");
			this.c_IgnoreStart.Name = "c_IgnoreStart";
			this.c_IgnoreStart.UseVisualStyleBackColor = true;
			// 
			// c_IgnoreEnd
			// 
			resources.ApplyResources(this.c_IgnoreEnd, "c_IgnoreEnd");
			this.c_IgnoreEnd.Checked = true;
			this.c_IgnoreEnd.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_IgnoreEnd.Name = "c_IgnoreEnd";
			this.c_IgnoreEnd.UseVisualStyleBackColor = true;
			// 
			// c_UsePhones
			// 
			resources.ApplyResources(this.c_UsePhones, "c_UsePhones");
			this.c_UsePhones.Checked = true;
			this.c_UsePhones.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_UsePhones.Name = "c_UsePhones";
			this.c_UsePhones.UseVisualStyleBackColor = true;
			// 
			// c_IncludeCancels
			// 
			resources.ApplyResources(this.c_IncludeCancels, "c_IncludeCancels");
			this.c_IncludeCancels.Name = "c_IncludeCancels";
			this.c_IncludeCancels.UseVisualStyleBackColor = true;
			// 
			// c_IncludeActualTimes
			// 
			resources.ApplyResources(this.c_IncludeActualTimes, "c_IncludeActualTimes");
			this.c_IncludeActualTimes.Name = "c_IncludeActualTimes";
			this.c_IncludeActualTimes.UseVisualStyleBackColor = true;
			// 
			// c_BreakAtPost
			// 
			resources.ApplyResources(this.c_BreakAtPost, "c_BreakAtPost");
			this.c_BreakAtPost.Name = "c_BreakAtPost";
			this.c_BreakAtPost.UseVisualStyleBackColor = true;
			// 
			// c_GroupPost
			// 
			resources.ApplyResources(this.c_GroupPost, "c_GroupPost");
			this.c_GroupPost.Checked = true;
			this.c_GroupPost.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_GroupPost.Name = "c_GroupPost";
			this.c_GroupPost.UseVisualStyleBackColor = true;
			// 
			// PrintDispatchLog
			// 
			this.AcceptButton = this.b_Select;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_GroupPost);
			this.Controls.Add(this.c_BreakAtPost);
			this.Controls.Add(this.c_IncludeActualTimes);
			this.Controls.Add(this.c_IncludeCancels);
			this.Controls.Add(this.c_UsePhones);
			this.Controls.Add(this.c_IgnoreEnd);
			this.Controls.Add(this.c_IgnoreStart);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.dt_End);
			this.Controls.Add(this.dt_Start);
			this.Controls.Add(this.pictureBox5);
			this.Controls.Add(this.pictureBox4);
			this.Controls.Add(this.pictureBox3);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Select);
			this.Controls.Add(this.cb_Post);
			this.Controls.Add(this.cb_Site);
			this.Controls.Add(this.cb_Contract);
			this.Controls.Add(this.cb_Client);
			this.Controls.Add(this.cb_Division);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.rb_Post);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.rb_Site);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.rb_Contract);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.rb_Client);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.rb_Division);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.rb_Perms);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "PrintDispatchLog";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Select;
		private System.Windows.Forms.ComboBox cb_Post;
		private System.Windows.Forms.ComboBox cb_Site;
		private System.Windows.Forms.ComboBox cb_Contract;
		private System.Windows.Forms.ComboBox cb_Client;
		private System.Windows.Forms.ComboBox cb_Division;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.RadioButton rb_Post;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.RadioButton rb_Site;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.RadioButton rb_Contract;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.RadioButton rb_Client;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.RadioButton rb_Division;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.RadioButton rb_Perms;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.MonthCalendar dt_Start;
		private System.Windows.Forms.MonthCalendar dt_End;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.CheckBox c_IgnoreStart;
		private System.Windows.Forms.CheckBox c_IgnoreEnd;
		private System.Windows.Forms.CheckBox c_UsePhones;
		private System.Windows.Forms.CheckBox c_IncludeCancels;
		private System.Windows.Forms.CheckBox c_IncludeActualTimes;
		private System.Windows.Forms.CheckBox c_BreakAtPost;
		private System.Windows.Forms.CheckBox c_GroupPost;
	}
}
