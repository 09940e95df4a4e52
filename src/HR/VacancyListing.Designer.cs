namespace HQ.HR {
    partial class VacancyListing {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VacancyListing));
            this.lv_Vacancies = new System.Windows.Forms.ListView();
            this.ch_Icon = new System.Windows.Forms.ColumnHeader();
            this.ch_Site = new System.Windows.Forms.ColumnHeader();
            this.ch_Post = new System.Windows.Forms.ColumnHeader();
            this.ch_Shift = new System.Windows.Forms.ColumnHeader();
            this.ch_Assignment = new System.Windows.Forms.ColumnHeader();
            this.ch_DOW = new System.Windows.Forms.ColumnHeader();
            this.ch_StartDate = new System.Windows.Forms.ColumnHeader();
            this.ch_EndDate = new System.Windows.Forms.ColumnHeader();
            this.ch_Assigns = new System.Windows.Forms.ColumnHeader();
            this.il_Vacancies = new System.Windows.Forms.ImageList(this.components);
            this.b_Edit = new System.Windows.Forms.Button();
            this.b_Delete = new System.Windows.Forms.Button();
            this.b_Close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lv_Vacancies
            // 
            resources.ApplyResources(this.lv_Vacancies, "lv_Vacancies");
            this.lv_Vacancies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Icon,
            this.ch_Site,
            this.ch_Post,
            this.ch_Shift,
            this.ch_Assignment,
            this.ch_DOW,
            this.ch_StartDate,
            this.ch_EndDate,
            this.ch_Assigns});
            this.lv_Vacancies.FullRowSelect = true;
            this.lv_Vacancies.Name = "lv_Vacancies";
            this.lv_Vacancies.SmallImageList = this.il_Vacancies;
            this.lv_Vacancies.UseCompatibleStateImageBehavior = false;
            this.lv_Vacancies.View = System.Windows.Forms.View.Details;
            this.lv_Vacancies.DoubleClick += new System.EventHandler(this.lv_Vacancies_DoubleClick);
            // 
            // ch_Icon
            // 
            resources.ApplyResources(this.ch_Icon, "ch_Icon");
            // 
            // ch_Site
            // 
            resources.ApplyResources(this.ch_Site, "ch_Site");
            // 
            // ch_Post
            // 
            resources.ApplyResources(this.ch_Post, "ch_Post");
            // 
            // ch_Shift
            // 
            resources.ApplyResources(this.ch_Shift, "ch_Shift");
            // 
            // ch_Assignment
            // 
            resources.ApplyResources(this.ch_Assignment, "ch_Assignment");
            // 
            // ch_DOW
            // 
            resources.ApplyResources(this.ch_DOW, "ch_DOW");
            // 
            // ch_StartDate
            // 
            resources.ApplyResources(this.ch_StartDate, "ch_StartDate");
            // 
            // ch_EndDate
            // 
            resources.ApplyResources(this.ch_EndDate, "ch_EndDate");
            // 
            // ch_Assigns
            // 
            resources.ApplyResources(this.ch_Assigns, "ch_Assigns");
            // 
            // il_Vacancies
            // 
            this.il_Vacancies.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Vacancies.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Vacancies.ImageStream")));
            this.il_Vacancies.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Vacancies.Images.SetKeyName(0, "site.png");
            this.il_Vacancies.Images.SetKeyName(1, "report.png");
            this.il_Vacancies.Images.SetKeyName(2, "alert.png");
            this.il_Vacancies.Images.SetKeyName(3, "hotlist.png");
            this.il_Vacancies.Images.SetKeyName(4, "add.png");
            this.il_Vacancies.Images.SetKeyName(5, "user.png");
            this.il_Vacancies.Images.SetKeyName(6, "users.png");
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
            // b_Close
            // 
            resources.ApplyResources(this.b_Close, "b_Close");
            this.b_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Close.Name = "b_Close";
            this.b_Close.UseVisualStyleBackColor = true;
            this.b_Close.Click += new System.EventHandler(this.b_Close_Click);
            // 
            // VacancyListing
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Close;
            this.Controls.Add(this.b_Close);
            this.Controls.Add(this.b_Delete);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.lv_Vacancies);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VacancyListing";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView lv_Vacancies;
        private System.Windows.Forms.ColumnHeader ch_Site;
        private System.Windows.Forms.ColumnHeader ch_Post;
        private System.Windows.Forms.ColumnHeader ch_Shift;
        private System.Windows.Forms.ColumnHeader ch_Assignment;
        private System.Windows.Forms.ColumnHeader ch_DOW;
        private System.Windows.Forms.ColumnHeader ch_StartDate;
        private System.Windows.Forms.ColumnHeader ch_EndDate;
        private System.Windows.Forms.ColumnHeader ch_Assigns;
        private System.Windows.Forms.Button b_Edit;
        private System.Windows.Forms.Button b_Delete;
        private System.Windows.Forms.Button b_Close;
        private System.Windows.Forms.ColumnHeader ch_Icon;
        private System.Windows.Forms.ImageList il_Vacancies;
    }
}
