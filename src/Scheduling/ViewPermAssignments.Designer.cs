namespace HQ.Scheduling
{
    partial class ViewPermAssignments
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewPermAssignments));
            this.lv_Assignments = new System.Windows.Forms.ListView();
            this.ch_Employee = new System.Windows.Forms.ColumnHeader();
            this.ch_Start = new System.Windows.Forms.ColumnHeader();
            this.ch_End = new System.Windows.Forms.ColumnHeader();
            this.ch_DOW = new System.Windows.Forms.ColumnHeader();
            this.ch_Assignment = new System.Windows.Forms.ColumnHeader();
            this.ch_Shift = new System.Windows.Forms.ColumnHeader();
            this.ch_Post = new System.Windows.Forms.ColumnHeader();
            this.ch_Site = new System.Windows.Forms.ColumnHeader();
            this.ch_Contract = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_Delete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_Start = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_End = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_DOW = new System.Windows.Forms.ToolStripMenuItem();
            this.b_Delete = new System.Windows.Forms.Button();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lv_Assignments
            // 
            resources.ApplyResources(this.lv_Assignments, "lv_Assignments");
            this.lv_Assignments.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Employee,
            this.ch_Start,
            this.ch_End,
            this.ch_DOW,
            this.ch_Assignment,
            this.ch_Shift,
            this.ch_Post,
            this.ch_Site,
            this.ch_Contract});
            this.lv_Assignments.ContextMenuStrip = this.contextMenuStrip1;
            this.lv_Assignments.FullRowSelect = true;
            this.lv_Assignments.GridLines = true;
            this.lv_Assignments.Name = "lv_Assignments";
            this.lv_Assignments.UseCompatibleStateImageBehavior = false;
            this.lv_Assignments.View = System.Windows.Forms.View.Details;
            // 
            // ch_Employee
            // 
            resources.ApplyResources(this.ch_Employee, "ch_Employee");
            // 
            // ch_Start
            // 
            resources.ApplyResources(this.ch_Start, "ch_Start");
            // 
            // ch_End
            // 
            resources.ApplyResources(this.ch_End, "ch_End");
            // 
            // ch_DOW
            // 
            resources.ApplyResources(this.ch_DOW, "ch_DOW");
            // 
            // ch_Assignment
            // 
            resources.ApplyResources(this.ch_Assignment, "ch_Assignment");
            // 
            // ch_Shift
            // 
            resources.ApplyResources(this.ch_Shift, "ch_Shift");
            // 
            // ch_Post
            // 
            resources.ApplyResources(this.ch_Post, "ch_Post");
            // 
            // ch_Site
            // 
            resources.ApplyResources(this.ch_Site, "ch_Site");
            // 
            // ch_Contract
            // 
            resources.ApplyResources(this.ch_Contract, "ch_Contract");
            // 
            // contextMenuStrip1
            // 
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_Delete,
            this.toolStripMenuItem1,
            this.mi_Start,
            this.mi_End,
            this.mi_DOW});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            // 
            // mi_Delete
            // 
            resources.ApplyResources(this.mi_Delete, "mi_Delete");
            this.mi_Delete.Name = "mi_Delete";
            this.mi_Delete.Click += new System.EventHandler(this.mi_Delete_Click);
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // mi_Start
            // 
            resources.ApplyResources(this.mi_Start, "mi_Start");
            this.mi_Start.Name = "mi_Start";
            this.mi_Start.Click += new System.EventHandler(this.mi_Start_Click);
            // 
            // mi_End
            // 
            resources.ApplyResources(this.mi_End, "mi_End");
            this.mi_End.Name = "mi_End";
            this.mi_End.Click += new System.EventHandler(this.mi_End_Click);
            // 
            // mi_DOW
            // 
            resources.ApplyResources(this.mi_DOW, "mi_DOW");
            this.mi_DOW.Name = "mi_DOW";
            this.mi_DOW.Click += new System.EventHandler(this.mi_DOW_Click);
            // 
            // b_Delete
            // 
            resources.ApplyResources(this.b_Delete, "b_Delete");
            this.b_Delete.Name = "b_Delete";
            this.b_Delete.UseVisualStyleBackColor = true;
            this.b_Delete.Click += new System.EventHandler(this.b_Delete_Click);
            // 
            // ViewPermAssignments
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.b_Delete);
            this.Controls.Add(this.lv_Assignments);
            this.Name = "ViewPermAssignments";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView lv_Assignments;
        private System.Windows.Forms.ColumnHeader ch_Employee;
        private System.Windows.Forms.ColumnHeader ch_Start;
        private System.Windows.Forms.ColumnHeader ch_End;
        private System.Windows.Forms.ColumnHeader ch_Shift;
        private System.Windows.Forms.ColumnHeader ch_Post;
        private System.Windows.Forms.ColumnHeader ch_Site;
        private System.Windows.Forms.ColumnHeader ch_Contract;
        private System.Windows.Forms.ColumnHeader ch_DOW;
        private System.Windows.Forms.ColumnHeader ch_Assignment;
        private System.Windows.Forms.Button b_Delete;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mi_Delete;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mi_Start;
        private System.Windows.Forms.ToolStripMenuItem mi_End;
        private System.Windows.Forms.ToolStripMenuItem mi_DOW;
    }
}
