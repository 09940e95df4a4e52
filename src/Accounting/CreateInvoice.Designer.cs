using System.ComponentModel;
using System.Windows.Forms;

namespace HQ.Accounting
{
    partial class CreateInvoice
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateInvoice));
            this.label1 = new System.Windows.Forms.Label();
            this.ll_Period = new System.Windows.Forms.LinkLabel();
            this.lv_Charges = new System.Windows.Forms.ListView();
            this.ch_Icon = new System.Windows.Forms.ColumnHeader();
            this.ch_Date = new System.Windows.Forms.ColumnHeader();
            this.ch_ChargeType = new System.Windows.Forms.ColumnHeader();
            this.ch_Charge = new System.Windows.Forms.ColumnHeader();
            this.ch_Status = new System.Windows.Forms.ColumnHeader();
            this.ch_Amount = new System.Windows.Forms.ColumnHeader();
            this.il_Charges = new System.Windows.Forms.ImageList(this.components);
            this.label2 = new System.Windows.Forms.Label();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.l_Period = new System.Windows.Forms.Label();
            this.t_InvoiceNum = new System.Windows.Forms.TextBox();
            this.b_InvEditCharge = new System.Windows.Forms.Button();
            this.b_InvRemoveCharge = new System.Windows.Forms.Button();
            this.l_InvoiceDate = new System.Windows.Forms.Label();
            this.ll_InvoiceDate = new System.Windows.Forms.LinkLabel();
            this.cb_InvoicePlan = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.b_AddPlan = new System.Windows.Forms.Button();
            this.b_EditPlan = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ll_Period
            // 
            resources.ApplyResources(this.ll_Period, "ll_Period");
            this.ll_Period.Name = "ll_Period";
            this.ll_Period.TabStop = true;
            this.ll_Period.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ll_Period_LinkClicked);
            // 
            // lv_Charges
            // 
            this.lv_Charges.CheckBoxes = true;
            this.lv_Charges.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Icon,
            this.ch_Date,
            this.ch_ChargeType,
            this.ch_Charge,
            this.ch_Status,
            this.ch_Amount});
            this.lv_Charges.FullRowSelect = true;
            resources.ApplyResources(this.lv_Charges, "lv_Charges");
            this.lv_Charges.Name = "lv_Charges";
            this.lv_Charges.SmallImageList = this.il_Charges;
            this.lv_Charges.UseCompatibleStateImageBehavior = false;
            this.lv_Charges.View = System.Windows.Forms.View.Details;
            // 
            // ch_Icon
            // 
            resources.ApplyResources(this.ch_Icon, "ch_Icon");
            // 
            // ch_Date
            // 
            resources.ApplyResources(this.ch_Date, "ch_Date");
            // 
            // ch_ChargeType
            // 
            resources.ApplyResources(this.ch_ChargeType, "ch_ChargeType");
            // 
            // ch_Charge
            // 
            resources.ApplyResources(this.ch_Charge, "ch_Charge");
            // 
            // ch_Status
            // 
            resources.ApplyResources(this.ch_Status, "ch_Status");
            // 
            // ch_Amount
            // 
            resources.ApplyResources(this.ch_Amount, "ch_Amount");
            // 
            // il_Charges
            // 
            this.il_Charges.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Charges.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Charges.ImageStream")));
            this.il_Charges.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Charges.Images.SetKeyName(0, "Cash32.png");
            this.il_Charges.Images.SetKeyName(1, "proposal.png");
            this.il_Charges.Images.SetKeyName(2, "lock.png");
            this.il_Charges.Images.SetKeyName(3, "delete.png");
            this.il_Charges.Images.SetKeyName(4, "task.png");
            this.il_Charges.Images.SetKeyName(5, "alert.png");
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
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
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // l_Period
            // 
            resources.ApplyResources(this.l_Period, "l_Period");
            this.l_Period.Name = "l_Period";
            // 
            // t_InvoiceNum
            // 
            resources.ApplyResources(this.t_InvoiceNum, "t_InvoiceNum");
            this.t_InvoiceNum.Name = "t_InvoiceNum";
            // 
            // b_InvEditCharge
            // 
            this.b_InvEditCharge.Image = global::HQ.Properties.Resources.edit;
            resources.ApplyResources(this.b_InvEditCharge, "b_InvEditCharge");
            this.b_InvEditCharge.Name = "b_InvEditCharge";
            this.b_InvEditCharge.UseVisualStyleBackColor = true;
            this.b_InvEditCharge.Click += new System.EventHandler(this.b_InvEditCharge_Click);
            // 
            // b_InvRemoveCharge
            // 
            this.b_InvRemoveCharge.Image = global::HQ.Properties.Resources.delete;
            resources.ApplyResources(this.b_InvRemoveCharge, "b_InvRemoveCharge");
            this.b_InvRemoveCharge.Name = "b_InvRemoveCharge";
            this.b_InvRemoveCharge.UseVisualStyleBackColor = true;
            this.b_InvRemoveCharge.Click += new System.EventHandler(this.b_InvRemoveCharge_Click);
            // 
            // l_InvoiceDate
            // 
            resources.ApplyResources(this.l_InvoiceDate, "l_InvoiceDate");
            this.l_InvoiceDate.Name = "l_InvoiceDate";
            // 
            // ll_InvoiceDate
            // 
            resources.ApplyResources(this.ll_InvoiceDate, "ll_InvoiceDate");
            this.ll_InvoiceDate.Name = "ll_InvoiceDate";
            this.ll_InvoiceDate.TabStop = true;
            this.ll_InvoiceDate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ll_InvoiceDate_LinkClicked);
            // 
            // cb_InvoicePlan
            // 
            this.cb_InvoicePlan.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_InvoicePlan.FormattingEnabled = true;
            resources.ApplyResources(this.cb_InvoicePlan, "cb_InvoicePlan");
            this.cb_InvoicePlan.Name = "cb_InvoicePlan";
            this.cb_InvoicePlan.SelectedIndexChanged += new System.EventHandler(this.cb_InvoicePlan_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // b_AddPlan
            // 
            this.b_AddPlan.Image = global::HQ.Properties.Resources.add;
            resources.ApplyResources(this.b_AddPlan, "b_AddPlan");
            this.b_AddPlan.Name = "b_AddPlan";
            this.b_AddPlan.UseVisualStyleBackColor = true;
            this.b_AddPlan.Click += new System.EventHandler(this.b_AddPlan_Click);
            // 
            // b_EditPlan
            // 
            resources.ApplyResources(this.b_EditPlan, "b_EditPlan");
            this.b_EditPlan.Image = global::HQ.Properties.Resources.edit;
            this.b_EditPlan.Name = "b_EditPlan";
            this.b_EditPlan.UseVisualStyleBackColor = true;
            this.b_EditPlan.Click += new System.EventHandler(this.b_EditPlan_Click);
            // 
            // CreateInvoice
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_EditPlan);
            this.Controls.Add(this.b_AddPlan);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cb_InvoicePlan);
            this.Controls.Add(this.l_InvoiceDate);
            this.Controls.Add(this.ll_InvoiceDate);
            this.Controls.Add(this.b_InvEditCharge);
            this.Controls.Add(this.b_InvRemoveCharge);
            this.Controls.Add(this.t_InvoiceNum);
            this.Controls.Add(this.l_Period);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lv_Charges);
            this.Controls.Add(this.ll_Period);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CreateInvoice";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label label1;
        private LinkLabel ll_Period;
        private ListView lv_Charges;
        private ColumnHeader ch_Icon;
        private Label label2;
        private Button b_Save;
        private Button b_Cancel;
        private Label l_Period;
        private ColumnHeader ch_Date;
        private ColumnHeader ch_ChargeType;
        private ColumnHeader ch_Charge;
        private ColumnHeader ch_Amount;
        private TextBox t_InvoiceNum;
        private Button b_InvEditCharge;
        private Button b_InvRemoveCharge;
        private ImageList il_Charges;
        private Label l_InvoiceDate;
        private LinkLabel ll_InvoiceDate;
        private ComboBox cb_InvoicePlan;
        private Label label3;
        private ColumnHeader ch_Status;
        private Button b_AddPlan;
        private Button b_EditPlan;
    }
}
