namespace HQ
{
    partial class BadgeSchEditElement
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing ) {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BadgeSchEditElement));
            label4 = new System.Windows.Forms.Label();
            dt_EndTime = new System.Windows.Forms.DateTimePicker();
            dt_StartTime = new System.Windows.Forms.DateTimePicker();
            label3 = new System.Windows.Forms.Label();
            dt_StartDate = new System.Windows.Forms.DateTimePicker();
            label1 = new System.Windows.Forms.Label();
            b_Cancel = new System.Windows.Forms.Button();
            b_Save = new System.Windows.Forms.Button();
            label2 = new System.Windows.Forms.Label();
            t_Task = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            cb_Status = new System.Windows.Forms.ComboBox();
            t_Client = new System.Windows.Forms.TextBox();
            label6 = new System.Windows.Forms.Label();
            l_Client = new System.Windows.Forms.Label();
            t_Badges = new System.Windows.Forms.TextBox();
            label7 = new System.Windows.Forms.Label();
            cb_Division = new System.Windows.Forms.ComboBox();
            label8 = new System.Windows.Forms.Label();
            cb_Contract = new System.Windows.Forms.ComboBox();
            label9 = new System.Windows.Forms.Label();
            t_CompBadges = new System.Windows.Forms.TextBox();
            label10 = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // dt_EndTime
            // 
            resources.ApplyResources(dt_EndTime, "dt_EndTime");
            dt_EndTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            dt_EndTime.Name = "dt_EndTime";
            dt_EndTime.ShowUpDown = true;
            // 
            // dt_StartTime
            // 
            resources.ApplyResources(dt_StartTime, "dt_StartTime");
            dt_StartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            dt_StartTime.Name = "dt_StartTime";
            dt_StartTime.ShowUpDown = true;
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // dt_StartDate
            // 
            resources.ApplyResources(dt_StartDate, "dt_StartDate");
            dt_StartDate.Name = "dt_StartDate";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            b_Cancel.UseVisualStyleBackColor = true;
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.UseVisualStyleBackColor = true;
            b_Save.Click += b_Save_Click;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // t_Task
            // 
            resources.ApplyResources(t_Task, "t_Task");
            t_Task.Name = "t_Task";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // cb_Status
            // 
            resources.ApplyResources(cb_Status, "cb_Status");
            cb_Status.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Status.FormattingEnabled = true;
            cb_Status.Items.AddRange(new object[] { resources.GetString("cb_Status.Items"), resources.GetString("cb_Status.Items1"), resources.GetString("cb_Status.Items2"), resources.GetString("cb_Status.Items3"), resources.GetString("cb_Status.Items4"), resources.GetString("cb_Status.Items5") });
            cb_Status.Name = "cb_Status";
            // 
            // t_Client
            // 
            resources.ApplyResources(t_Client, "t_Client");
            t_Client.Name = "t_Client";
            t_Client.TextChanged += t_Client_TextChanged;
            t_Client.Leave += t_Client_Leave;
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            label6.Click += label6_Click;
            // 
            // l_Client
            // 
            resources.ApplyResources(l_Client, "l_Client");
            l_Client.Name = "l_Client";
            l_Client.UseMnemonic = false;
            // 
            // t_Badges
            // 
            resources.ApplyResources(t_Badges, "t_Badges");
            t_Badges.Name = "t_Badges";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // cb_Division
            // 
            resources.ApplyResources(cb_Division, "cb_Division");
            cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Division.FormattingEnabled = true;
            cb_Division.Name = "cb_Division";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // cb_Contract
            // 
            resources.ApplyResources(cb_Contract, "cb_Contract");
            cb_Contract.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Contract.FormattingEnabled = true;
            cb_Contract.Items.AddRange(new object[] { resources.GetString("cb_Contract.Items"), resources.GetString("cb_Contract.Items1"), resources.GetString("cb_Contract.Items2"), resources.GetString("cb_Contract.Items3"), resources.GetString("cb_Contract.Items4") });
            cb_Contract.Name = "cb_Contract";
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // t_CompBadges
            // 
            resources.ApplyResources(t_CompBadges, "t_CompBadges");
            t_CompBadges.Name = "t_CompBadges";
            t_CompBadges.TextChanged += t_CompBadges_TextChanged;
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // BadgeSchEditElement
            // 
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(t_CompBadges);
            Controls.Add(label10);
            Controls.Add(cb_Contract);
            Controls.Add(label9);
            Controls.Add(cb_Division);
            Controls.Add(label8);
            Controls.Add(t_Badges);
            Controls.Add(label7);
            Controls.Add(l_Client);
            Controls.Add(t_Client);
            Controls.Add(label6);
            Controls.Add(cb_Status);
            Controls.Add(label5);
            Controls.Add(t_Task);
            Controls.Add(label2);
            Controls.Add(label4);
            Controls.Add(dt_EndTime);
            Controls.Add(dt_StartTime);
            Controls.Add(label3);
            Controls.Add(dt_StartDate);
            Controls.Add(label1);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Name = "BadgeSchEditElement";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.DateTimePicker dt_EndTime;
        private System.Windows.Forms.DateTimePicker dt_StartTime;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DateTimePicker dt_StartDate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_Task;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cb_Status;
        private System.Windows.Forms.TextBox t_Client;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label l_Client;
        private System.Windows.Forms.TextBox t_Badges;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cb_Division;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox cb_Contract;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox t_CompBadges;
        private System.Windows.Forms.Label label10;
    }
}
