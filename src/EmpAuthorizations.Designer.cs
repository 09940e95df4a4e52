namespace HQ
{
    partial class EmpAuthorizations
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmpAuthorizations));
            this.lv_Auths = new System.Windows.Forms.ListView();
            this.ch_Descr = new System.Windows.Forms.ColumnHeader();
            this.ch_Status = new System.Windows.Forms.ColumnHeader();
            this.ch_Date = new System.Windows.Forms.ColumnHeader();
            this.ch_Exp = new System.Windows.Forms.ColumnHeader();
            this.ch_User = new System.Windows.Forms.ColumnHeader();
            this.ch_Comment = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_Verify = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Permission = new System.Windows.Forms.Button();
            this.b_Add = new System.Windows.Forms.Button();
            this.b_Remove = new System.Windows.Forms.Button();
            this.b_GMAuths = new System.Windows.Forms.Button();
            this.b_Suspend = new System.Windows.Forms.Button();
            this.cb_SchFilter = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.b_Exp = new System.Windows.Forms.Button();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lv_Auths
            // 
            this.lv_Auths.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Descr,
            this.ch_Status,
            this.ch_Date,
            this.ch_Exp,
            this.ch_User,
            this.ch_Comment});
            this.lv_Auths.ContextMenuStrip = this.contextMenuStrip1;
            this.lv_Auths.FullRowSelect = true;
            resources.ApplyResources(this.lv_Auths, "lv_Auths");
            this.lv_Auths.Name = "lv_Auths";
            this.lv_Auths.UseCompatibleStateImageBehavior = false;
            this.lv_Auths.View = System.Windows.Forms.View.Details;
            this.lv_Auths.SelectedIndexChanged += new System.EventHandler(this.lv_Auths_SelectedIndexChanged);
            // 
            // ch_Descr
            // 
            resources.ApplyResources(this.ch_Descr, "ch_Descr");
            // 
            // ch_Status
            // 
            resources.ApplyResources(this.ch_Status, "ch_Status");
            // 
            // ch_Date
            // 
            resources.ApplyResources(this.ch_Date, "ch_Date");
            // 
            // ch_Exp
            // 
            resources.ApplyResources(this.ch_Exp, "ch_Exp");
            // 
            // ch_User
            // 
            resources.ApplyResources(this.ch_User, "ch_User");
            // 
            // ch_Comment
            // 
            resources.ApplyResources(this.ch_Comment, "ch_Comment");
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_Verify});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // mi_Verify
            // 
            this.mi_Verify.Name = "mi_Verify";
            resources.ApplyResources(this.mi_Verify, "mi_Verify");
            this.mi_Verify.Click += new System.EventHandler(this.mi_Verify_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.Name = "b_Cancel";
            // 
            // b_Permission
            // 
            resources.ApplyResources(this.b_Permission, "b_Permission");
            this.b_Permission.Name = "b_Permission";
            this.b_Permission.Click += new System.EventHandler(this.b_Permission_Click);
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // b_Remove
            // 
            resources.ApplyResources(this.b_Remove, "b_Remove");
            this.b_Remove.Name = "b_Remove";
            this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
            // 
            // b_GMAuths
            // 
            resources.ApplyResources(this.b_GMAuths, "b_GMAuths");
            this.b_GMAuths.Name = "b_GMAuths";
            this.b_GMAuths.Click += new System.EventHandler(this.b_GMAuths_Click);
            // 
            // b_Suspend
            // 
            resources.ApplyResources(this.b_Suspend, "b_Suspend");
            this.b_Suspend.Name = "b_Suspend";
            this.b_Suspend.Click += new System.EventHandler(this.b_Suspend_Click);
            // 
            // cb_SchFilter
            // 
            this.cb_SchFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_SchFilter.FormattingEnabled = true;
            this.cb_SchFilter.Items.AddRange(new object[] {
            resources.GetString("cb_SchFilter.Items"),
            resources.GetString("cb_SchFilter.Items1"),
            resources.GetString("cb_SchFilter.Items2")});
            resources.ApplyResources(this.cb_SchFilter, "cb_SchFilter");
            this.cb_SchFilter.Name = "cb_SchFilter";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // b_Exp
            // 
            resources.ApplyResources(this.b_Exp, "b_Exp");
            this.b_Exp.Name = "b_Exp";
            this.b_Exp.Click += new System.EventHandler(this.b_Exp_Click);
            // 
            // EmpAuthorizations
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_Exp);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cb_SchFilter);
            this.Controls.Add(this.b_Suspend);
            this.Controls.Add(this.b_GMAuths);
            this.Controls.Add(this.b_Remove);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.b_Permission);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lv_Auths);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EmpAuthorizations";
            this.ShowInTaskbar = false;
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView lv_Auths;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ColumnHeader ch_Descr;
        private System.Windows.Forms.ColumnHeader ch_Status;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Button b_Permission;
        private System.Windows.Forms.Button b_Add;
        private System.Windows.Forms.Button b_Remove;
        private System.Windows.Forms.ColumnHeader ch_Date;
        private System.Windows.Forms.ColumnHeader ch_User;
        private System.Windows.Forms.Button b_GMAuths;
        private System.Windows.Forms.ColumnHeader ch_Comment;
        private System.Windows.Forms.Button b_Suspend;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mi_Verify;
        private System.Windows.Forms.ComboBox cb_SchFilter;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button b_Exp;
        private System.Windows.Forms.ColumnHeader ch_Exp;
    }
}
