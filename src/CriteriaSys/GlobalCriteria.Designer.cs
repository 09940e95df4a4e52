namespace HQ.CriteriaSys
{
    partial class GlobalCriteria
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GlobalCriteria));
            this.lv_Criteria = new System.Windows.Forms.ListView();
            this.ch_Name = new System.Windows.Forms.ColumnHeader();
            this.ch_Area = new System.Windows.Forms.ColumnHeader();
            this.b_Add = new System.Windows.Forms.Button();
            this.c_ShowAll = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.b_ACLs = new System.Windows.Forms.Button();
            this.b_Select = new System.Windows.Forms.Button();
            this.c_ShowOthers = new System.Windows.Forms.CheckBox();
            this.b_Delete = new System.Windows.Forms.Button();
            this.b_None = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lv_Criteria
            // 
            resources.ApplyResources(this.lv_Criteria, "lv_Criteria");
            this.lv_Criteria.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_Area});
            this.lv_Criteria.FullRowSelect = true;
            this.lv_Criteria.Name = "lv_Criteria";
            this.lv_Criteria.UseCompatibleStateImageBehavior = false;
            this.lv_Criteria.View = System.Windows.Forms.View.Details;
            this.lv_Criteria.DoubleClick += new System.EventHandler(this.lv_Criteria_DoubleClick);
            // 
            // ch_Name
            // 
            resources.ApplyResources(this.ch_Name, "ch_Name");
            // 
            // ch_Area
            // 
            resources.ApplyResources(this.ch_Area, "ch_Area");
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.UseVisualStyleBackColor = true;
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // c_ShowAll
            // 
            resources.ApplyResources(this.c_ShowAll, "c_ShowAll");
            this.c_ShowAll.Name = "c_ShowAll";
            this.c_ShowAll.UseVisualStyleBackColor = true;
            this.c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // b_ACLs
            // 
            resources.ApplyResources(this.b_ACLs, "b_ACLs");
            this.b_ACLs.Name = "b_ACLs";
            this.b_ACLs.UseVisualStyleBackColor = true;
            this.b_ACLs.Click += new System.EventHandler(this.b_ACLs_Click);
            // 
            // b_Select
            // 
            resources.ApplyResources(this.b_Select, "b_Select");
            this.b_Select.Name = "b_Select";
            this.b_Select.UseVisualStyleBackColor = true;
            this.b_Select.Click += new System.EventHandler(this.b_Select_Click);
            // 
            // c_ShowOthers
            // 
            resources.ApplyResources(this.c_ShowOthers, "c_ShowOthers");
            this.c_ShowOthers.Name = "c_ShowOthers";
            this.c_ShowOthers.UseVisualStyleBackColor = true;
            this.c_ShowOthers.CheckedChanged += new System.EventHandler(this.c_ShowGlobal_CheckedChanged);
            // 
            // b_Delete
            // 
            resources.ApplyResources(this.b_Delete, "b_Delete");
            this.b_Delete.Name = "b_Delete";
            this.b_Delete.UseVisualStyleBackColor = true;
            this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
            // 
            // b_None
            // 
            resources.ApplyResources(this.b_None, "b_None");
            this.b_None.Name = "b_None";
            this.b_None.UseVisualStyleBackColor = true;
            this.b_None.Click += new System.EventHandler(this.b_None_Click);
            // 
            // GlobalCriteria
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.b_None);
            this.Controls.Add(this.b_Delete);
            this.Controls.Add(this.c_ShowOthers);
            this.Controls.Add(this.b_Select);
            this.Controls.Add(this.b_ACLs);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.c_ShowAll);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.lv_Criteria);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GlobalCriteria";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ListView lv_Criteria;
        private System.Windows.Forms.ColumnHeader ch_Name;
        private System.Windows.Forms.Button b_Add;
        private System.Windows.Forms.CheckBox c_ShowAll;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button b_ACLs;
        private System.Windows.Forms.Button b_Select;
        private System.Windows.Forms.CheckBox c_ShowOthers;
        private System.Windows.Forms.ColumnHeader ch_Area;
        private System.Windows.Forms.Button b_Delete;
        private System.Windows.Forms.Button b_None;
    }
}
