namespace HQ.Polygraphs
{
    partial class AllaNor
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AllaNor));
            this.lv_Tests = new System.Windows.Forms.ListView();
            this.ch_Icon = new System.Windows.Forms.ColumnHeader();
            this.ch_Status = new System.Windows.Forms.ColumnHeader();
            this.ch_Examinee = new System.Windows.Forms.ColumnHeader();
            this.ch_Requestor = new System.Windows.Forms.ColumnHeader();
            this.ch_Scope = new System.Windows.Forms.ColumnHeader();
            this.ch_TestType = new System.Windows.Forms.ColumnHeader();
            this.ch_SchDate = new System.Windows.Forms.ColumnHeader();
            this.ch_ModDate = new System.Windows.Forms.ColumnHeader();
            this.ch_Payment = new System.Windows.Forms.ColumnHeader();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.b_ViewDetails = new System.Windows.Forms.Button();
            this.b_DefExams = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lv_Tests
            // 
            resources.ApplyResources(this.lv_Tests, "lv_Tests");
            this.lv_Tests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Icon,
            this.ch_Status,
            this.ch_Examinee,
            this.ch_Requestor,
            this.ch_Scope,
            this.ch_TestType,
            this.ch_SchDate,
            this.ch_ModDate,
            this.ch_Payment});
            this.lv_Tests.FullRowSelect = true;
            this.lv_Tests.HideSelection = false;
            this.lv_Tests.MultiSelect = false;
            this.lv_Tests.Name = "lv_Tests";
            this.lv_Tests.SmallImageList = this.imageList1;
            this.lv_Tests.UseCompatibleStateImageBehavior = false;
            this.lv_Tests.View = System.Windows.Forms.View.Details;
            this.lv_Tests.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lv_Tests_MouseDoubleClick);
            // 
            // ch_Icon
            // 
            resources.ApplyResources(this.ch_Icon, "ch_Icon");
            // 
            // ch_Status
            // 
            resources.ApplyResources(this.ch_Status, "ch_Status");
            // 
            // ch_Examinee
            // 
            resources.ApplyResources(this.ch_Examinee, "ch_Examinee");
            // 
            // ch_Requestor
            // 
            resources.ApplyResources(this.ch_Requestor, "ch_Requestor");
            // 
            // ch_Scope
            // 
            resources.ApplyResources(this.ch_Scope, "ch_Scope");
            // 
            // ch_TestType
            // 
            resources.ApplyResources(this.ch_TestType, "ch_TestType");
            // 
            // ch_SchDate
            // 
            resources.ApplyResources(this.ch_SchDate, "ch_SchDate");
            // 
            // ch_ModDate
            // 
            resources.ApplyResources(this.ch_ModDate, "ch_ModDate");
            // 
            // ch_Payment
            // 
            resources.ApplyResources(this.ch_Payment, "ch_Payment");
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "confirm.png");
            this.imageList1.Images.SetKeyName(1, "subtract.png");
            this.imageList1.Images.SetKeyName(2, "date.ico");
            this.imageList1.Images.SetKeyName(3, "Cash32.png");
            // 
            // b_ViewDetails
            // 
            resources.ApplyResources(this.b_ViewDetails, "b_ViewDetails");
            this.b_ViewDetails.Name = "b_ViewDetails";
            this.b_ViewDetails.UseVisualStyleBackColor = true;
            this.b_ViewDetails.Click += new System.EventHandler(this.b_ViewDetails_Click);
            // 
            // b_DefExams
            // 
            resources.ApplyResources(this.b_DefExams, "b_DefExams");
            this.b_DefExams.Name = "b_DefExams";
            this.b_DefExams.UseVisualStyleBackColor = true;
            this.b_DefExams.Click += new System.EventHandler(this.b_DefExams_Click);
            // 
            // AllaNor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.b_DefExams);
            this.Controls.Add(this.b_ViewDetails);
            this.Controls.Add(this.lv_Tests);
            this.Name = "AllaNor";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView lv_Tests;
        private System.Windows.Forms.ColumnHeader ch_Status;
        private System.Windows.Forms.ColumnHeader ch_Examinee;
        private System.Windows.Forms.ColumnHeader ch_Requestor;
        private System.Windows.Forms.ColumnHeader ch_Scope;
        private System.Windows.Forms.ColumnHeader ch_TestType;
        private System.Windows.Forms.ColumnHeader ch_SchDate;
        private System.Windows.Forms.ColumnHeader ch_ModDate;
        private System.Windows.Forms.ColumnHeader ch_Payment;
        private System.Windows.Forms.Button b_ViewDetails;
        private System.Windows.Forms.ColumnHeader ch_Icon;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button b_DefExams;
    }
}
