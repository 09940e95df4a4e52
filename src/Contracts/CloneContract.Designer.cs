namespace HQ.Contracts
{
    partial class CloneContract
    {
        System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CloneContract));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.dt_StartDate = new System.Windows.Forms.DateTimePicker();
            this.dt_EndDate = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.t_ContractNo = new System.Windows.Forms.TextBox();
            this.t_BillingID = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cb_Division = new System.Windows.Forms.ComboBox();
            this.cb_Status = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.c_InvoicePlans = new System.Windows.Forms.CheckBox();
            this.c_Fringe = new System.Windows.Forms.CheckBox();
            this.c_FutureLocs = new System.Windows.Forms.CheckBox();
            this.c_PrevLocs = new System.Windows.Forms.CheckBox();
            this.c_ReuseEACs = new System.Windows.Forms.CheckBox();
            this.c_PolyAuths = new System.Windows.Forms.CheckBox();
            this.c_CID = new System.Windows.Forms.CheckBox();
            this.c_DefShifts = new System.Windows.Forms.CheckBox();
            this.c_Documents = new System.Windows.Forms.CheckBox();
            this.c_Requirements = new System.Windows.Forms.CheckBox();
            this.c_Contacts = new System.Windows.Forms.CheckBox();
            this.c_PayRates = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.c_Equipment = new System.Windows.Forms.CheckBox();
            this.c_PAs = new System.Windows.Forms.CheckBox();
            this.c_Shifts = new System.Windows.Forms.CheckBox();
            this.c_Posts = new System.Windows.Forms.CheckBox();
            this.c_InactiveSites = new System.Windows.Forms.CheckBox();
            this.c_ActiveSites = new System.Windows.Forms.CheckBox();
            this.b_Clone = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.pb_Clone = new System.Windows.Forms.ProgressBar();
            this.l_Status = new System.Windows.Forms.Label();
            this.t_Descr = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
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
            // dt_StartDate
            // 
            resources.ApplyResources(this.dt_StartDate, "dt_StartDate");
            this.dt_StartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dt_StartDate.Name = "dt_StartDate";
            // 
            // dt_EndDate
            // 
            resources.ApplyResources(this.dt_EndDate, "dt_EndDate");
            this.dt_EndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dt_EndDate.Name = "dt_EndDate";
            this.dt_EndDate.ShowCheckBox = true;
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
            // t_ContractNo
            // 
            resources.ApplyResources(this.t_ContractNo, "t_ContractNo");
            this.t_ContractNo.Name = "t_ContractNo";
            // 
            // t_BillingID
            // 
            resources.ApplyResources(this.t_BillingID, "t_BillingID");
            this.t_BillingID.Name = "t_BillingID";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cb_Division
            // 
            resources.ApplyResources(this.cb_Division, "cb_Division");
            this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Division.FormattingEnabled = true;
            this.cb_Division.Name = "cb_Division";
            // 
            // cb_Status
            // 
            resources.ApplyResources(this.cb_Status, "cb_Status");
            this.cb_Status.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Status.FormattingEnabled = true;
            this.cb_Status.Items.AddRange(new object[] {
            resources.GetString("cb_Status.Items"),
            resources.GetString("cb_Status.Items1"),
            resources.GetString("cb_Status.Items2")});
            this.cb_Status.Name = "cb_Status";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.c_InvoicePlans);
            this.groupBox1.Controls.Add(this.c_Fringe);
            this.groupBox1.Controls.Add(this.c_FutureLocs);
            this.groupBox1.Controls.Add(this.c_PrevLocs);
            this.groupBox1.Controls.Add(this.c_ReuseEACs);
            this.groupBox1.Controls.Add(this.c_PolyAuths);
            this.groupBox1.Controls.Add(this.c_CID);
            this.groupBox1.Controls.Add(this.c_DefShifts);
            this.groupBox1.Controls.Add(this.c_Documents);
            this.groupBox1.Controls.Add(this.c_Requirements);
            this.groupBox1.Controls.Add(this.c_Contacts);
            this.groupBox1.Controls.Add(this.c_PayRates);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.c_Equipment);
            this.groupBox1.Controls.Add(this.c_PAs);
            this.groupBox1.Controls.Add(this.c_Shifts);
            this.groupBox1.Controls.Add(this.c_Posts);
            this.groupBox1.Controls.Add(this.c_InactiveSites);
            this.groupBox1.Controls.Add(this.c_ActiveSites);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // c_InvoicePlans
            // 
            resources.ApplyResources(this.c_InvoicePlans, "c_InvoicePlans");
            this.c_InvoicePlans.Checked = true;
            this.c_InvoicePlans.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_InvoicePlans.Name = "c_InvoicePlans";
            this.c_InvoicePlans.UseVisualStyleBackColor = true;
            // 
            // c_Fringe
            // 
            resources.ApplyResources(this.c_Fringe, "c_Fringe");
            this.c_Fringe.Checked = true;
            this.c_Fringe.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Fringe.Name = "c_Fringe";
            this.c_Fringe.UseVisualStyleBackColor = true;
            // 
            // c_FutureLocs
            // 
            resources.ApplyResources(this.c_FutureLocs, "c_FutureLocs");
            this.c_FutureLocs.Checked = true;
            this.c_FutureLocs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_FutureLocs.Name = "c_FutureLocs";
            this.c_FutureLocs.UseVisualStyleBackColor = true;
            // 
            // c_PrevLocs
            // 
            resources.ApplyResources(this.c_PrevLocs, "c_PrevLocs");
            this.c_PrevLocs.Checked = true;
            this.c_PrevLocs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_PrevLocs.Name = "c_PrevLocs";
            this.c_PrevLocs.UseVisualStyleBackColor = true;
            // 
            // c_ReuseEACs
            // 
            resources.ApplyResources(this.c_ReuseEACs, "c_ReuseEACs");
            this.c_ReuseEACs.Checked = true;
            this.c_ReuseEACs.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            this.c_ReuseEACs.Name = "c_ReuseEACs";
            this.c_ReuseEACs.UseVisualStyleBackColor = true;
            // 
            // c_PolyAuths
            // 
            resources.ApplyResources(this.c_PolyAuths, "c_PolyAuths");
            this.c_PolyAuths.Checked = true;
            this.c_PolyAuths.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_PolyAuths.Name = "c_PolyAuths";
            this.c_PolyAuths.UseVisualStyleBackColor = true;
            // 
            // c_CID
            // 
            resources.ApplyResources(this.c_CID, "c_CID");
            this.c_CID.Checked = true;
            this.c_CID.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_CID.Name = "c_CID";
            this.c_CID.UseVisualStyleBackColor = true;
            // 
            // c_DefShifts
            // 
            resources.ApplyResources(this.c_DefShifts, "c_DefShifts");
            this.c_DefShifts.Checked = true;
            this.c_DefShifts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_DefShifts.Name = "c_DefShifts";
            this.c_DefShifts.UseVisualStyleBackColor = true;
            // 
            // c_Documents
            // 
            resources.ApplyResources(this.c_Documents, "c_Documents");
            this.c_Documents.Checked = true;
            this.c_Documents.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Documents.Name = "c_Documents";
            this.c_Documents.UseVisualStyleBackColor = true;
            // 
            // c_Requirements
            // 
            resources.ApplyResources(this.c_Requirements, "c_Requirements");
            this.c_Requirements.Checked = true;
            this.c_Requirements.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Requirements.Name = "c_Requirements";
            this.c_Requirements.UseVisualStyleBackColor = true;
            // 
            // c_Contacts
            // 
            resources.ApplyResources(this.c_Contacts, "c_Contacts");
            this.c_Contacts.Checked = true;
            this.c_Contacts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Contacts.Name = "c_Contacts";
            this.c_Contacts.UseVisualStyleBackColor = true;
            // 
            // c_PayRates
            // 
            resources.ApplyResources(this.c_PayRates, "c_PayRates");
            this.c_PayRates.Checked = true;
            this.c_PayRates.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_PayRates.Name = "c_PayRates";
            this.c_PayRates.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // c_Equipment
            // 
            resources.ApplyResources(this.c_Equipment, "c_Equipment");
            this.c_Equipment.Name = "c_Equipment";
            this.c_Equipment.UseVisualStyleBackColor = true;
            // 
            // c_PAs
            // 
            resources.ApplyResources(this.c_PAs, "c_PAs");
            this.c_PAs.Checked = true;
            this.c_PAs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_PAs.Name = "c_PAs";
            this.c_PAs.UseVisualStyleBackColor = true;
            // 
            // c_Shifts
            // 
            resources.ApplyResources(this.c_Shifts, "c_Shifts");
            this.c_Shifts.Checked = true;
            this.c_Shifts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Shifts.Name = "c_Shifts";
            this.c_Shifts.UseVisualStyleBackColor = true;
            this.c_Shifts.CheckedChanged += new System.EventHandler(this.c_Shifts_CheckedChanged);
            // 
            // c_Posts
            // 
            resources.ApplyResources(this.c_Posts, "c_Posts");
            this.c_Posts.Checked = true;
            this.c_Posts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Posts.Name = "c_Posts";
            this.c_Posts.UseVisualStyleBackColor = true;
            this.c_Posts.CheckedChanged += new System.EventHandler(this.c_Posts_CheckedChanged);
            // 
            // c_InactiveSites
            // 
            resources.ApplyResources(this.c_InactiveSites, "c_InactiveSites");
            this.c_InactiveSites.Name = "c_InactiveSites";
            this.c_InactiveSites.UseVisualStyleBackColor = true;
            // 
            // c_ActiveSites
            // 
            resources.ApplyResources(this.c_ActiveSites, "c_ActiveSites");
            this.c_ActiveSites.Checked = true;
            this.c_ActiveSites.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_ActiveSites.Name = "c_ActiveSites";
            this.c_ActiveSites.UseVisualStyleBackColor = true;
            this.c_ActiveSites.CheckedChanged += new System.EventHandler(this.c_ActiveSites_CheckedChanged);
            // 
            // b_Clone
            // 
            resources.ApplyResources(this.b_Clone, "b_Clone");
            this.b_Clone.Name = "b_Clone";
            this.b_Clone.UseVisualStyleBackColor = true;
            this.b_Clone.Click += new System.EventHandler(this.b_Clone_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // pb_Clone
            // 
            resources.ApplyResources(this.pb_Clone, "pb_Clone");
            this.pb_Clone.Name = "pb_Clone";
            this.pb_Clone.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // l_Status
            // 
            resources.ApplyResources(this.l_Status, "l_Status");
            this.l_Status.Name = "l_Status";
            // 
            // t_Descr
            // 
            resources.ApplyResources(this.t_Descr, "t_Descr");
            this.t_Descr.Name = "t_Descr";
            // 
            // CloneContract
            // 
            this.AcceptButton = this.b_Clone;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.t_Descr);
            this.Controls.Add(this.l_Status);
            this.Controls.Add(this.pb_Clone);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Clone);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cb_Status);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cb_Division);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.t_BillingID);
            this.Controls.Add(this.t_ContractNo);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.dt_EndDate);
            this.Controls.Add(this.dt_StartDate);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CloneContract";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker dt_StartDate;
        private System.Windows.Forms.DateTimePicker dt_EndDate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox t_ContractNo;
        private System.Windows.Forms.TextBox t_BillingID;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cb_Division;
        private System.Windows.Forms.ComboBox cb_Status;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox c_Equipment;
        private System.Windows.Forms.CheckBox c_PAs;
        private System.Windows.Forms.CheckBox c_Shifts;
        private System.Windows.Forms.CheckBox c_Posts;
        private System.Windows.Forms.CheckBox c_InactiveSites;
        private System.Windows.Forms.CheckBox c_ActiveSites;
        private System.Windows.Forms.Button b_Clone;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox c_PayRates;
        private System.Windows.Forms.CheckBox c_Contacts;
        private System.Windows.Forms.CheckBox c_Documents;
        private System.Windows.Forms.CheckBox c_Requirements;
        private System.Windows.Forms.CheckBox c_DefShifts;
        private System.Windows.Forms.CheckBox c_CID;
        private System.Windows.Forms.ProgressBar pb_Clone;
        private System.Windows.Forms.Label l_Status;
        private System.Windows.Forms.CheckBox c_PolyAuths;
        private System.Windows.Forms.CheckBox c_ReuseEACs;
        private System.Windows.Forms.TextBox t_Descr;
        private System.Windows.Forms.CheckBox c_FutureLocs;
        private System.Windows.Forms.CheckBox c_PrevLocs;
        private System.Windows.Forms.CheckBox c_Fringe;
        private System.Windows.Forms.CheckBox c_InvoicePlans;
    }
}
