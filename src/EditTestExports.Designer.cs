namespace HQ
{
	partial class EditTestExports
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTestExports));
			this.lv_Exports = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.b_RunNow = new System.Windows.Forms.Button();
			this.c_ShowAll = new System.Windows.Forms.CheckBox();
			this.b_ACL = new System.Windows.Forms.Button();
			this.b_Dup = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lv_Exports
			//
			resources.ApplyResources(this.lv_Exports, "lv_Exports");
			this.lv_Exports.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.lv_Exports.FullRowSelect = true;
			this.lv_Exports.MultiSelect = false;
			this.lv_Exports.Name = "lv_Exports";
			this.lv_Exports.UseCompatibleStateImageBehavior = false;
			this.lv_Exports.View = System.Windows.Forms.View.Details;
			this.lv_Exports.DoubleClick += new System.EventHandler(this.lv_Exports_DoubleClick);
			//
			// columnHeader1
			//
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			//
			// columnHeader2
			//
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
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
			// b_RunNow
			//
			resources.ApplyResources(this.b_RunNow, "b_RunNow");
			this.b_RunNow.Name = "b_RunNow";
			this.b_RunNow.UseVisualStyleBackColor = true;
			this.b_RunNow.Click += new System.EventHandler(this.b_RunNow_Click);
			//
			// c_ShowAll
			//
			resources.ApplyResources(this.c_ShowAll, "c_ShowAll");
			this.c_ShowAll.Name = "c_ShowAll";
			this.c_ShowAll.UseVisualStyleBackColor = true;
			this.c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
			//
			// b_ACL
			//
			resources.ApplyResources(this.b_ACL, "b_ACL");
			this.b_ACL.Name = "b_ACL";
			this.b_ACL.UseVisualStyleBackColor = true;
			this.b_ACL.Click += new System.EventHandler(this.b_ACL_Click);
			//
			// b_Dup
			//
			resources.ApplyResources(this.b_Dup, "b_Dup");
			this.b_Dup.Name = "b_Dup";
			this.b_Dup.UseVisualStyleBackColor = true;
			this.b_Dup.Click += new System.EventHandler(this.b_Dup_Click);
			//
			// EditTestExports
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.b_Dup);
			this.Controls.Add(this.b_ACL);
			this.Controls.Add(this.c_ShowAll);
			this.Controls.Add(this.b_RunNow);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.lv_Exports);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditTestExports";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.ListView lv_Exports;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Button b_RunNow;
		private System.Windows.Forms.CheckBox c_ShowAll;
		private System.Windows.Forms.Button b_ACL;
		private System.Windows.Forms.Button b_Dup;
	}
}
