/*
 * Dialog for a BadgeSchedule's date range and daily time window. LoadData fills the pickers from
 * the schedule; Save applies the values to the schedule and stores the period length and the times
 * as local settings, while Cancel closes through its DialogResult without saving anything.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    public class BadgeSchOptions : Form
    {
        private ConnMgr mConnMgr;
        private BadgeSchedule mSchedule;
        private System.ComponentModel.IContainer components;
        private Button b_Save;
        private Button b_Cancel;
        private Label label1;
        private DateTimePicker dt_StartDate;
        private DateTimePicker dt_EndDate;
        private Label label2;
        private DateTimePicker dt_StartTime;
        private Label label3;
        private DateTimePicker dt_EndTime;
        private Label label4;

        public BadgeSchOptions(ConnMgr inConnMgr, BadgeSchedule inSchedule)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mSchedule = inSchedule;
            LoadData();
        }

        private void LoadData()
        {
            dt_StartDate.Value = mSchedule.StartDate;
            dt_EndDate.Value = mSchedule.EndDate;
            // Time pickers need a full DateTime, so the TimeSpan is added to today and only its
            // time part is read back.
            dt_StartTime.Value = DateTime.Today.Add(mSchedule.StartTime);
            dt_EndTime.Value = DateTime.Today.Add(mSchedule.EndTime);
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            mSchedule.Set(dt_StartDate.Value, dt_EndDate.Value, dt_StartTime.Value.TimeOfDay, dt_EndTime.Value.TimeOfDay);
            // Only the length in whole days is stored, not the start date; the 1st to the 8th
            // gives 7, and an end date before the start date gives a negative number.
            int period = (int)(dt_EndDate.Value.Date - dt_StartDate.Value.Date).TotalDays;
            mConnMgr.SaveLocalSetting("BadgeSch_Period", period.ToString());
            // TimeSpan.ToString writes "hh:mm:ss", for example "08:30:00".
            mConnMgr.SaveLocalSetting("BadgeSch_StartTime", dt_StartTime.Value.TimeOfDay.ToString());
            mConnMgr.SaveLocalSetting("BadgeSch_EndTime", dt_EndTime.Value.TimeOfDay.ToString());
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BadgeSchOptions));
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.dt_StartDate = new System.Windows.Forms.DateTimePicker();
            this.dt_EndDate = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.dt_StartTime = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.dt_EndTime = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // dt_StartDate
            // 
            resources.ApplyResources(this.dt_StartDate, "dt_StartDate");
            this.dt_StartDate.Name = "dt_StartDate";
            // 
            // dt_EndDate
            // 
            resources.ApplyResources(this.dt_EndDate, "dt_EndDate");
            this.dt_EndDate.Name = "dt_EndDate";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // dt_StartTime
            // 
            resources.ApplyResources(this.dt_StartTime, "dt_StartTime");
            this.dt_StartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dt_StartTime.Name = "dt_StartTime";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // dt_EndTime
            // 
            resources.ApplyResources(this.dt_EndTime, "dt_EndTime");
            this.dt_EndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dt_EndTime.Name = "dt_EndTime";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // BadgeSchOptions
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.dt_EndTime);
            this.Controls.Add(this.dt_StartTime);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.dt_EndDate);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dt_StartDate);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "BadgeSchOptions";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
