namespace HQ
{
    partial class TestExportMoreOptions_Badge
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestExportMoreOptions_Badge));
            this.c_BIPickUpDate = new System.Windows.Forms.CheckBox();
            this.c_BIClientName = new System.Windows.Forms.CheckBox();
            this.c_BIType = new System.Windows.Forms.CheckBox();
            this.c_BIComments = new System.Windows.Forms.CheckBox();
            this.c_BIStatus = new System.Windows.Forms.CheckBox();
            this.c_BIExpDate = new System.Windows.Forms.CheckBox();
            this.c_BIIssueDate = new System.Windows.Forms.CheckBox();
            this.c_BINumber = new System.Windows.Forms.CheckBox();
            this.c_BINotificationDate = new System.Windows.Forms.CheckBox();
            this.c_BIReturnedDate = new System.Windows.Forms.CheckBox();
            this.c_BIDestructionDate = new System.Windows.Forms.CheckBox();
            this.c_BISuspensionDate = new System.Windows.Forms.CheckBox();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.c_BICreatedDate = new System.Windows.Forms.CheckBox();
            this.c_SearchOnIssueDate = new System.Windows.Forms.CheckBox();
            this.c_SearchOnTestDate = new System.Windows.Forms.CheckBox();
            this.c_FilterActive = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // c_BIPickUpDate
            // 
            resources.ApplyResources(this.c_BIPickUpDate, "c_BIPickUpDate");
            this.c_BIPickUpDate.Name = "c_BIPickUpDate";
            this.c_BIPickUpDate.UseVisualStyleBackColor = true;
            // 
            // c_BIClientName
            // 
            resources.ApplyResources(this.c_BIClientName, "c_BIClientName");
            this.c_BIClientName.Name = "c_BIClientName";
            this.c_BIClientName.UseVisualStyleBackColor = true;
            // 
            // c_BIType
            // 
            resources.ApplyResources(this.c_BIType, "c_BIType");
            this.c_BIType.Name = "c_BIType";
            this.c_BIType.UseVisualStyleBackColor = true;
            // 
            // c_BIComments
            // 
            resources.ApplyResources(this.c_BIComments, "c_BIComments");
            this.c_BIComments.Name = "c_BIComments";
            this.c_BIComments.UseVisualStyleBackColor = true;
            // 
            // c_BIStatus
            // 
            resources.ApplyResources(this.c_BIStatus, "c_BIStatus");
            this.c_BIStatus.Name = "c_BIStatus";
            this.c_BIStatus.UseVisualStyleBackColor = true;
            // 
            // c_BIExpDate
            // 
            resources.ApplyResources(this.c_BIExpDate, "c_BIExpDate");
            this.c_BIExpDate.Name = "c_BIExpDate";
            this.c_BIExpDate.UseVisualStyleBackColor = true;
            // 
            // c_BIIssueDate
            // 
            resources.ApplyResources(this.c_BIIssueDate, "c_BIIssueDate");
            this.c_BIIssueDate.Name = "c_BIIssueDate";
            this.c_BIIssueDate.UseVisualStyleBackColor = true;
            // 
            // c_BINumber
            // 
            resources.ApplyResources(this.c_BINumber, "c_BINumber");
            this.c_BINumber.Name = "c_BINumber";
            this.c_BINumber.UseVisualStyleBackColor = true;
            // 
            // c_BINotificationDate
            // 
            resources.ApplyResources(this.c_BINotificationDate, "c_BINotificationDate");
            this.c_BINotificationDate.Name = "c_BINotificationDate";
            this.c_BINotificationDate.UseVisualStyleBackColor = true;
            // 
            // c_BIReturnedDate
            // 
            resources.ApplyResources(this.c_BIReturnedDate, "c_BIReturnedDate");
            this.c_BIReturnedDate.Name = "c_BIReturnedDate";
            this.c_BIReturnedDate.UseVisualStyleBackColor = true;
            // 
            // c_BIDestructionDate
            // 
            resources.ApplyResources(this.c_BIDestructionDate, "c_BIDestructionDate");
            this.c_BIDestructionDate.Name = "c_BIDestructionDate";
            this.c_BIDestructionDate.UseVisualStyleBackColor = true;
            // 
            // c_BISuspensionDate
            // 
            resources.ApplyResources(this.c_BISuspensionDate, "c_BISuspensionDate");
            this.c_BISuspensionDate.Name = "c_BISuspensionDate";
            this.c_BISuspensionDate.UseVisualStyleBackColor = true;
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
            // c_BICreatedDate
            // 
            resources.ApplyResources(this.c_BICreatedDate, "c_BICreatedDate");
            this.c_BICreatedDate.Name = "c_BICreatedDate";
            this.c_BICreatedDate.UseVisualStyleBackColor = true;
            // 
            // c_SearchOnIssueDate
            // 
            resources.ApplyResources(this.c_SearchOnIssueDate, "c_SearchOnIssueDate");
            this.c_SearchOnIssueDate.Name = "c_SearchOnIssueDate";
            this.c_SearchOnIssueDate.UseVisualStyleBackColor = true;
            // 
            // c_SearchOnTestDate
            // 
            resources.ApplyResources(this.c_SearchOnTestDate, "c_SearchOnTestDate");
            this.c_SearchOnTestDate.Name = "c_SearchOnTestDate";
            this.c_SearchOnTestDate.UseVisualStyleBackColor = true;
            // 
            // c_FilterActive
            // 
            resources.ApplyResources(this.c_FilterActive, "c_FilterActive");
            this.c_FilterActive.Name = "c_FilterActive";
            this.c_FilterActive.UseVisualStyleBackColor = true;
            // 
            // TestExportMoreOptions_Badge
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.c_FilterActive);
            this.Controls.Add(this.c_SearchOnTestDate);
            this.Controls.Add(this.c_SearchOnIssueDate);
            this.Controls.Add(this.c_BICreatedDate);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.c_BISuspensionDate);
            this.Controls.Add(this.c_BIDestructionDate);
            this.Controls.Add(this.c_BIReturnedDate);
            this.Controls.Add(this.c_BINotificationDate);
            this.Controls.Add(this.c_BIPickUpDate);
            this.Controls.Add(this.c_BIClientName);
            this.Controls.Add(this.c_BINumber);
            this.Controls.Add(this.c_BIType);
            this.Controls.Add(this.c_BIIssueDate);
            this.Controls.Add(this.c_BIComments);
            this.Controls.Add(this.c_BIExpDate);
            this.Controls.Add(this.c_BIStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "TestExportMoreOptions_Badge";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.CheckBox c_BIPickUpDate;
        private System.Windows.Forms.CheckBox c_BIClientName;
        private System.Windows.Forms.CheckBox c_BIType;
        private System.Windows.Forms.CheckBox c_BIComments;
        private System.Windows.Forms.CheckBox c_BIStatus;
        private System.Windows.Forms.CheckBox c_BIExpDate;
        private System.Windows.Forms.CheckBox c_BIIssueDate;
        private System.Windows.Forms.CheckBox c_BINumber;
        private System.Windows.Forms.CheckBox c_BINotificationDate;
        private System.Windows.Forms.CheckBox c_BIReturnedDate;
        private System.Windows.Forms.CheckBox c_BIDestructionDate;
        private System.Windows.Forms.CheckBox c_BISuspensionDate;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.CheckBox c_BICreatedDate;
        private System.Windows.Forms.CheckBox c_SearchOnIssueDate;
        private System.Windows.Forms.CheckBox c_SearchOnTestDate;
        private System.Windows.Forms.CheckBox c_FilterActive;
    }
}
