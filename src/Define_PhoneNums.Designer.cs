namespace HQ
{
	partial class Define_PhoneNums
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose (bool disposing)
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
		private void InitializeComponent ( )
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HQ.Define_PhoneNums));
			this.lv_Items = new System.Windows.Forms.ListView();
			this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.tb_Descr = new System.Windows.Forms.TextBox();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Delete = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Items
			// 
			resources.ApplyResources(this.lv_Items, "lv_Items");
			this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnHeader1 });
			this.lv_Items.FullRowSelect = true;
			this.lv_Items.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lv_Items.LabelEdit = true;
			this.lv_Items.MultiSelect = false;
			this.lv_Items.Name = "lv_Items";
			this.lv_Items.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lv_Items.UseCompatibleStateImageBehavior = false;
			this.lv_Items.View = System.Windows.Forms.View.Details;
			this.lv_Items.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lv_Items_AfterLabelEdit);
			this.lv_Items.SelectedIndexChanged += new System.EventHandler(this.lv_Items_SelectedIndexChanged);
			this.lv_Items.DoubleClick += new System.EventHandler(this.lv_Items_DoubleClick);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// tb_Descr
			// 
			resources.ApplyResources(this.tb_Descr, "tb_Descr");
			this.tb_Descr.Name = "tb_Descr";
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// b_Delete
			// 
			resources.ApplyResources(this.b_Delete, "b_Delete");
			this.b_Delete.Name = "b_Delete";
			this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
			// 
			// Define_PhoneNums
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Delete);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.tb_Descr);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.lv_Items);
			this.Name = "Define_PhoneNums";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.ListView lv_Items;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.TextBox tb_Descr;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Delete;
	}
}
