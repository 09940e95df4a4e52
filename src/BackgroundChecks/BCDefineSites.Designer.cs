namespace HQ.BackgroundChecks
{
	partial class BCDefineSites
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BCDefineSites));
			this.lv_Sites = new System.Windows.Forms.ListView();
			this.ch_Site = new System.Windows.Forms.ColumnHeader();
			this.ch_Test = new System.Windows.Forms.ColumnHeader();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.b_Delete = new System.Windows.Forms.Button();
			this.c_ShowAll = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lv_Sites
			// 
			resources.ApplyResources(this.lv_Sites, "lv_Sites");
			this.lv_Sites.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.ch_Site,
			this.ch_Test});
			this.lv_Sites.FullRowSelect = true;
			this.lv_Sites.Name = "lv_Sites";
			this.lv_Sites.UseCompatibleStateImageBehavior = false;
			this.lv_Sites.View = System.Windows.Forms.View.Details;
			this.lv_Sites.DoubleClick += new System.EventHandler(this.lv_Sites_DoubleClick);
			// 
			// ch_Site
			// 
			resources.ApplyResources(this.ch_Site, "ch_Site");
			// 
			// ch_Test
			// 
			resources.ApplyResources(this.ch_Test, "ch_Test");
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.UseVisualStyleBackColor = true;
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.UseVisualStyleBackColor = true;
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// b_Delete
			// 
			resources.ApplyResources(this.b_Delete, "b_Delete");
			this.b_Delete.Name = "b_Delete";
			this.b_Delete.UseVisualStyleBackColor = true;
			this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
			// 
			// c_ShowAll
			// 
			resources.ApplyResources(this.c_ShowAll, "c_ShowAll");
			this.c_ShowAll.Name = "c_ShowAll";
			this.c_ShowAll.UseVisualStyleBackColor = true;
			this.c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
			// 
			// BCDefineSites
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.c_ShowAll);
			this.Controls.Add(this.b_Delete);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.lv_Sites);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BCDefineSites";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.ListView lv_Sites;
		private System.Windows.Forms.ColumnHeader ch_Site;
		private System.Windows.Forms.ColumnHeader ch_Test;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Button b_Delete;
		private System.Windows.Forms.CheckBox c_ShowAll;
	}
}
