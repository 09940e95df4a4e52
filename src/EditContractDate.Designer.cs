using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ {
    public partial class EditContractDate : Form {
        private DatesSupport.TDateInfo    mDateInfo;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_Name;
        private System.Windows.Forms.TextBox t_Descr;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.MonthCalendar dt_Date;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.DateTimePicker dt_Time;

        protected override void Dispose(bool disposing) {
            if ( disposing && components != null ) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditContractDate));
            this.label1 = new System.Windows.Forms.Label();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.t_Descr = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.dt_Date = new System.Windows.Forms.MonthCalendar();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.dt_Time = new System.Windows.Forms.DateTimePicker();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_Name
            // 
            resources.ApplyResources(this.t_Name, "t_Name");
            this.t_Name.Name = "t_Name";
            // 
            // t_Descr
            // 
            resources.ApplyResources(this.t_Descr, "t_Descr");
            this.t_Descr.Name = "t_Descr";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // dt_Date
            // 
            resources.ApplyResources(this.dt_Date, "dt_Date");
            this.dt_Date.Name = "dt_Date";
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // dt_Time
            // 
            resources.ApplyResources(this.dt_Time, "dt_Time");
            this.dt_Time.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dt_Time.Name = "dt_Time";
            // 
            // EditContractDate
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.dt_Time);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.dt_Date);
            this.Controls.Add(this.t_Descr);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.t_Name);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditContractDate";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
