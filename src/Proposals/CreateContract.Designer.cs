namespace HQ.Proposals
{
    partial class CreateContract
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateContract));
            this.b_Create = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.b_Preview = new System.Windows.Forms.Button();
            this.t_Services = new System.Windows.Forms.RichTextBox();
            this.c_UseOT = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.t_OTApplication = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.t_OTFactor = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.t_ServiceZip = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.t_ServiceState = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.t_ServiceCity = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.t_ServiceAddr = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // b_Create
            // 
            resources.ApplyResources(this.b_Create, "b_Create");
            this.b_Create.Name = "b_Create";
            this.b_Create.UseVisualStyleBackColor = true;
            this.b_Create.Click += new System.EventHandler(this.b_Create_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // b_Preview
            // 
            resources.ApplyResources(this.b_Preview, "b_Preview");
            this.b_Preview.Name = "b_Preview";
            this.b_Preview.UseVisualStyleBackColor = true;
            this.b_Preview.Click += new System.EventHandler(this.b_Preview_Click);
            // 
            // t_Services
            // 
            resources.ApplyResources(this.t_Services, "t_Services");
            this.t_Services.Name = "t_Services";
            // 
            // c_UseOT
            // 
            resources.ApplyResources(this.c_UseOT, "c_UseOT");
            this.c_UseOT.Checked = true;
            this.c_UseOT.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_UseOT.Name = "c_UseOT";
            this.c_UseOT.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.t_OTApplication);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.t_OTFactor);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.c_UseOT);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // t_OTApplication
            // 
            resources.ApplyResources(this.t_OTApplication, "t_OTApplication");
            this.t_OTApplication.Name = "t_OTApplication";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // t_OTFactor
            // 
            resources.ApplyResources(this.t_OTFactor, "t_OTFactor");
            this.t_OTFactor.Name = "t_OTFactor";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.t_ServiceZip);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.t_ServiceState);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.t_ServiceCity);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.t_ServiceAddr);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // t_ServiceZip
            // 
            resources.ApplyResources(this.t_ServiceZip, "t_ServiceZip");
            this.t_ServiceZip.Name = "t_ServiceZip";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // t_ServiceState
            // 
            resources.ApplyResources(this.t_ServiceState, "t_ServiceState");
            this.t_ServiceState.Name = "t_ServiceState";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // t_ServiceCity
            // 
            resources.ApplyResources(this.t_ServiceCity, "t_ServiceCity");
            this.t_ServiceCity.Name = "t_ServiceCity";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // t_ServiceAddr
            // 
            resources.ApplyResources(this.t_ServiceAddr, "t_ServiceAddr");
            this.t_ServiceAddr.Name = "t_ServiceAddr";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "*.pdf";
            resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
            // 
            // CreateContract
            // 
            this.AcceptButton = this.b_Create;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.t_Services);
            this.Controls.Add(this.b_Preview);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Create);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "CreateContract";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button b_Create;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button b_Preview;
        private System.Windows.Forms.RichTextBox t_Services;
        private System.Windows.Forms.CheckBox c_UseOT;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox t_OTApplication;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox t_OTFactor;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox t_ServiceZip;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox t_ServiceState;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox t_ServiceCity;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox t_ServiceAddr;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
    }
}
