namespace HQ.Scheduling
{
    partial class ShiftHistoryDetail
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShiftHistoryDetail));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.l_User = new System.Windows.Forms.Label();
            this.l_Employee = new System.Windows.Forms.Label();
            this.l_Date = new System.Windows.Forms.Label();
            this.l_Shift = new System.Windows.Forms.Label();
            this.l_Assignment = new System.Windows.Forms.Label();
            this.l_Reason = new System.Windows.Forms.Label();
            this.t_Comment = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // l_User
            // 
            resources.ApplyResources(this.l_User, "l_User");
            this.l_User.Name = "l_User";
            // 
            // l_Employee
            // 
            resources.ApplyResources(this.l_Employee, "l_Employee");
            this.l_Employee.Name = "l_Employee";
            // 
            // l_Date
            // 
            resources.ApplyResources(this.l_Date, "l_Date");
            this.l_Date.Name = "l_Date";
            // 
            // l_Shift
            // 
            resources.ApplyResources(this.l_Shift, "l_Shift");
            this.l_Shift.Name = "l_Shift";
            // 
            // l_Assignment
            // 
            resources.ApplyResources(this.l_Assignment, "l_Assignment");
            this.l_Assignment.Name = "l_Assignment";
            // 
            // l_Reason
            // 
            resources.ApplyResources(this.l_Reason, "l_Reason");
            this.l_Reason.Name = "l_Reason";
            // 
            // t_Comment
            // 
            resources.ApplyResources(this.t_Comment, "t_Comment");
            this.t_Comment.Name = "t_Comment";
            this.t_Comment.ReadOnly = true;
            // 
            // ShiftHistoryDetail
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.t_Comment);
            this.Controls.Add(this.l_Reason);
            this.Controls.Add(this.l_Assignment);
            this.Controls.Add(this.l_Shift);
            this.Controls.Add(this.l_Date);
            this.Controls.Add(this.l_Employee);
            this.Controls.Add(this.l_User);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShiftHistoryDetail";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label l_User;
        private System.Windows.Forms.Label l_Employee;
        private System.Windows.Forms.Label l_Date;
        private System.Windows.Forms.Label l_Shift;
        private System.Windows.Forms.Label l_Assignment;
        private System.Windows.Forms.Label l_Reason;
        private System.Windows.Forms.TextBox t_Comment;
    }
}
