using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ {
    public partial class ContractDates : Form {
        private ConnMgr    mConnMgr;
        private PrimaryKey.EOwner    mOwner;
        private PrimaryKey    mOwnerKey;
        private List<DatesSupport.TDateInfo>    mDates;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label l_Msg;
        private System.Windows.Forms.ListView lv_Dates;
        private System.Windows.Forms.ColumnHeader ch_Date;
        private System.Windows.Forms.ColumnHeader ch_Name;
        private System.Windows.Forms.ColumnHeader ch_Descr;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_NewDate;
        private System.Windows.Forms.Button b_EditDate;
        private System.Windows.Forms.Button b_DelDate;
        private System.Windows.Forms.Button b_Save;

        protected override void Dispose(bool disposing) {
            if ( disposing && components != null ) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContractDates));
            this.l_Msg = new System.Windows.Forms.Label();
            this.lv_Dates = new System.Windows.Forms.ListView();
            this.ch_Date = new System.Windows.Forms.ColumnHeader();
            this.ch_Name = new System.Windows.Forms.ColumnHeader();
            this.ch_Descr = new System.Windows.Forms.ColumnHeader();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_NewDate = new System.Windows.Forms.Button();
            this.b_EditDate = new System.Windows.Forms.Button();
            this.b_DelDate = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // l_Msg
            // 
            resources.ApplyResources(this.l_Msg, "l_Msg");
            this.l_Msg.Name = "l_Msg";
            // 
            // lv_Dates
            // 
            resources.ApplyResources(this.lv_Dates, "lv_Dates");
            this.lv_Dates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.ch_Date,
                this.ch_Name,
                this.ch_Descr});
            this.lv_Dates.FullRowSelect = true;
            this.lv_Dates.MultiSelect = false;
            this.lv_Dates.Name = "lv_Dates";
            this.lv_Dates.UseCompatibleStateImageBehavior = false;
            this.lv_Dates.View = System.Windows.Forms.View.Details;
            this.lv_Dates.SelectedIndexChanged += new System.EventHandler(this.lv_Dates_SelectedIndexChanged);
            this.lv_Dates.DoubleClick += new System.EventHandler(this.lv_Dates_DoubleClick);
            // 
            // ch_Date
            // 
            resources.ApplyResources(this.ch_Date, "ch_Date");
            // 
            // ch_Name
            // 
            resources.ApplyResources(this.ch_Name, "ch_Name");
            // 
            // ch_Descr
            // 
            resources.ApplyResources(this.ch_Descr, "ch_Descr");
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // b_NewDate
            // 
            resources.ApplyResources(this.b_NewDate, "b_NewDate");
            this.b_NewDate.Name = "b_NewDate";
            this.b_NewDate.UseVisualStyleBackColor = true;
            this.b_NewDate.Click += new System.EventHandler(this.b_NewDate_Click);
            // 
            // b_EditDate
            // 
            resources.ApplyResources(this.b_EditDate, "b_EditDate");
            this.b_EditDate.Name = "b_EditDate";
            this.b_EditDate.UseVisualStyleBackColor = true;
            this.b_EditDate.Click += new System.EventHandler(this.b_EditDate_Click);
            // 
            // b_DelDate
            // 
            resources.ApplyResources(this.b_DelDate, "b_DelDate");
            this.b_DelDate.Name = "b_DelDate";
            this.b_DelDate.UseVisualStyleBackColor = true;
            this.b_DelDate.Click += new System.EventHandler(this.b_DelDate_Click);
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // ContractDates
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.b_DelDate);
            this.Controls.Add(this.b_EditDate);
            this.Controls.Add(this.b_NewDate);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.lv_Dates);
            this.Controls.Add(this.l_Msg);
            this.Name = "ContractDates";
            this.ResumeLayout(false);
        }
    }
}
