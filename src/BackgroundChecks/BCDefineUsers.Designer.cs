namespace HQ.BackgroundChecks
{
	partial class BCDefineUsers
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BCDefineUsers));
			this.lv_Users = new System.Windows.Forms.ListView();
			this.ch_User = new System.Windows.Forms.ColumnHeader();
			this.ch_Site = new System.Windows.Forms.ColumnHeader();
			this.ch_UserName = new System.Windows.Forms.ColumnHeader();
			this.b_Delete = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Dup = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Users
			// 
			resources.ApplyResources(this.lv_Users, "lv_Users");
			this.lv_Users.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.ch_User,
			this.ch_Site,
			this.ch_UserName});
			this.lv_Users.FullRowSelect = true;
			this.lv_Users.Name = "lv_Users";
			this.lv_Users.UseCompatibleStateImageBehavior = false;
			this.lv_Users.View = System.Windows.Forms.View.Details;
			this.lv_Users.DoubleClick += new System.EventHandler(this.lv_Users_DoubleClick);
			// 
			// ch_User
			// 
			resources.ApplyResources(this.ch_User, "ch_User");
			// 
			// ch_Site
			// 
			resources.ApplyResources(this.ch_Site, "ch_Site");
			// 
			// ch_UserName
			// 
			resources.ApplyResources(this.ch_UserName, "ch_UserName");
			// 
			// b_Delete
			// 
			resources.ApplyResources(this.b_Delete, "b_Delete");
			this.b_Delete.Name = "b_Delete";
			this.b_Delete.UseVisualStyleBackColor = true;
			this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.UseVisualStyleBackColor = true;
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.UseVisualStyleBackColor = true;
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// b_Dup
			// 
			resources.ApplyResources(this.b_Dup, "b_Dup");
			this.b_Dup.Name = "b_Dup";
			this.b_Dup.UseVisualStyleBackColor = true;
			this.b_Dup.Click += new System.EventHandler(this.b_Dup_Click);
			// 
			// BCDefineUsers
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.b_Dup);
			this.Controls.Add(this.b_Delete);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.lv_Users);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BCDefineUsers";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.ListView lv_Users;
		private System.Windows.Forms.ColumnHeader ch_User;
		private System.Windows.Forms.ColumnHeader ch_Site;
		private System.Windows.Forms.Button b_Delete;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.ColumnHeader ch_UserName;
		private System.Windows.Forms.Button b_Dup;
	}
}
