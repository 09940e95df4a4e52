namespace HQ
{
    partial class ChecklistUserControl
    {
        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChecklistUserControl));
            this.lv_Checklist = new System.Windows.Forms.ListView();
            this.ch_Icon = new System.Windows.Forms.ColumnHeader();
            this.ch_Item = new System.Windows.Forms.ColumnHeader();
            this.ch_DueDate = new System.Windows.Forms.ColumnHeader();
            this.ch_Comments = new System.Windows.Forms.ColumnHeader();
            this.cm_Checklist = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_CLComments = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CLChangeDueDate = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CLComplete = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CLFailed = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CLCancel = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CLHold = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CLUnused = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CLOpenItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showUnusedItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CLAssign = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_CLUnassign = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
            this.mi_CLAddItem = new System.Windows.Forms.ToolStripMenuItem();
            this.il_Checklist = new System.Windows.Forms.ImageList(this.components);
            this.cm_Checklist.SuspendLayout();
            this.SuspendLayout();
            // 
            // lv_Checklist
            // 
            resources.ApplyResources(this.lv_Checklist, "lv_Checklist");
            this.lv_Checklist.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.lv_Checklist.CheckBoxes = true;
            this.lv_Checklist.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Icon,
            this.ch_Item,
            this.ch_DueDate,
            this.ch_Comments});
            this.lv_Checklist.ContextMenuStrip = this.cm_Checklist;
            this.lv_Checklist.FullRowSelect = true;
            this.lv_Checklist.GridLines = true;
            this.lv_Checklist.Name = "lv_Checklist";
            this.lv_Checklist.ShowItemToolTips = true;
            this.lv_Checklist.SmallImageList = this.il_Checklist;
            this.lv_Checklist.UseCompatibleStateImageBehavior = false;
            this.lv_Checklist.View = System.Windows.Forms.View.Details;
            this.lv_Checklist.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lv_Checklist_ItemCheck);
            // 
            // ch_Icon
            // 
            resources.ApplyResources(this.ch_Icon, "ch_Icon");
            // 
            // ch_Item
            // 
            resources.ApplyResources(this.ch_Item, "ch_Item");
            // 
            // ch_DueDate
            // 
            resources.ApplyResources(this.ch_DueDate, "ch_DueDate");
            // 
            // ch_Comments
            // 
            resources.ApplyResources(this.ch_Comments, "ch_Comments");
            // 
            // cm_Checklist
            // 
            resources.ApplyResources(this.cm_Checklist, "cm_Checklist");
            this.cm_Checklist.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_CLComments,
            this.mi_CLChangeDueDate,
            this.toolStripSeparator1,
            this.mi_CLComplete,
            this.mi_CLFailed,
            this.mi_CLCancel,
            this.mi_CLHold,
            this.mi_CLUnused,
            this.mi_CLOpenItem,
            this.showUnusedItemsToolStripMenuItem,
            this.toolStripMenuItem2,
            this.mi_CLAssign,
            this.mi_CLUnassign,
            this.toolStripMenuItem7,
            this.mi_CLAddItem});
            this.cm_Checklist.Name = "cm_Checklist";
            // 
            // mi_CLComments
            // 
            resources.ApplyResources(this.mi_CLComments, "mi_CLComments");
            this.mi_CLComments.Name = "mi_CLComments";
            this.mi_CLComments.Click += new System.EventHandler(this.mi_CLComments_Click);
            // 
            // mi_CLChangeDueDate
            // 
            resources.ApplyResources(this.mi_CLChangeDueDate, "mi_CLChangeDueDate");
            this.mi_CLChangeDueDate.Name = "mi_CLChangeDueDate";
            this.mi_CLChangeDueDate.Click += new System.EventHandler(this.mi_CLChangeDueDate_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // mi_CLComplete
            // 
            resources.ApplyResources(this.mi_CLComplete, "mi_CLComplete");
            this.mi_CLComplete.Name = "mi_CLComplete";
            this.mi_CLComplete.Click += new System.EventHandler(this.mi_CLComplete_Click);
            // 
            // mi_CLFailed
            // 
            resources.ApplyResources(this.mi_CLFailed, "mi_CLFailed");
            this.mi_CLFailed.Name = "mi_CLFailed";
            this.mi_CLFailed.Click += new System.EventHandler(this.mi_CLFailed_Click);
            // 
            // mi_CLCancel
            // 
            resources.ApplyResources(this.mi_CLCancel, "mi_CLCancel");
            this.mi_CLCancel.Name = "mi_CLCancel";
            this.mi_CLCancel.Click += new System.EventHandler(this.mi_CLCancel_Click);
            // 
            // mi_CLHold
            // 
            resources.ApplyResources(this.mi_CLHold, "mi_CLHold");
            this.mi_CLHold.Name = "mi_CLHold";
            this.mi_CLHold.Click += new System.EventHandler(this.mi_CLHold_Click);
            // 
            // mi_CLUnused
            // 
            resources.ApplyResources(this.mi_CLUnused, "mi_CLUnused");
            this.mi_CLUnused.Name = "mi_CLUnused";
            this.mi_CLUnused.Click += new System.EventHandler(this.mi_CLUnused_Click);
            // 
            // mi_CLOpenItem
            // 
            resources.ApplyResources(this.mi_CLOpenItem, "mi_CLOpenItem");
            this.mi_CLOpenItem.Name = "mi_CLOpenItem";
            this.mi_CLOpenItem.Click += new System.EventHandler(this.mi_CLOpenItem_Click);
            // 
            // showUnusedItemsToolStripMenuItem
            // 
            resources.ApplyResources(this.showUnusedItemsToolStripMenuItem, "showUnusedItemsToolStripMenuItem");
            this.showUnusedItemsToolStripMenuItem.CheckOnClick = true;
            this.showUnusedItemsToolStripMenuItem.Name = "showUnusedItemsToolStripMenuItem";
            this.showUnusedItemsToolStripMenuItem.Click += new System.EventHandler(this.showUnusedItemsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            // 
            // mi_CLAssign
            // 
            resources.ApplyResources(this.mi_CLAssign, "mi_CLAssign");
            this.mi_CLAssign.Name = "mi_CLAssign";
            this.mi_CLAssign.Click += new System.EventHandler(this.mi_CLAssign_Click);
            // 
            // mi_CLUnassign
            // 
            resources.ApplyResources(this.mi_CLUnassign, "mi_CLUnassign");
            this.mi_CLUnassign.Name = "mi_CLUnassign";
            this.mi_CLUnassign.Click += new System.EventHandler(this.mi_CLUnassign_Click);
            // 
            // toolStripMenuItem7
            // 
            resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            // 
            // mi_CLAddItem
            // 
            resources.ApplyResources(this.mi_CLAddItem, "mi_CLAddItem");
            this.mi_CLAddItem.Name = "mi_CLAddItem";
            this.mi_CLAddItem.Click += new System.EventHandler(this.mi_CLAddItem_Click);
            // 
            // il_Checklist
            // 
            this.il_Checklist.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.il_Checklist.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Checklist.ImageStream")));
            this.il_Checklist.TransparentColor = System.Drawing.Color.Transparent;
            this.il_Checklist.Images.SetKeyName(0, "user.png");
            this.il_Checklist.Images.SetKeyName(1, "confirm.png");
            this.il_Checklist.Images.SetKeyName(2, "delete.png");
            this.il_Checklist.Images.SetKeyName(3, "subtract.png");
            this.il_Checklist.Images.SetKeyName(4, "checklist.png");
            this.il_Checklist.Images.SetKeyName(5, "task.png");
            this.il_Checklist.Images.SetKeyName(6, "date.png");
            this.il_Checklist.Images.SetKeyName(7, "alert.png");
            this.il_Checklist.Images.SetKeyName(8, "inconclusive.bmp");
            // 
            // ChecklistUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lv_Checklist);
            this.Name = "ChecklistUserControl";
            this.cm_Checklist.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ListView lv_Checklist;
        private System.Windows.Forms.ColumnHeader ch_Icon;
        private System.Windows.Forms.ColumnHeader ch_Item;
        private System.Windows.Forms.ColumnHeader ch_DueDate;
        private System.Windows.Forms.ColumnHeader ch_Comments;
        private System.Windows.Forms.ImageList il_Checklist;
        private System.Windows.Forms.ContextMenuStrip cm_Checklist;
        private System.Windows.Forms.ToolStripMenuItem mi_CLComments;
        private System.Windows.Forms.ToolStripMenuItem mi_CLChangeDueDate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mi_CLComplete;
        private System.Windows.Forms.ToolStripMenuItem mi_CLFailed;
        private System.Windows.Forms.ToolStripMenuItem mi_CLCancel;
        private System.Windows.Forms.ToolStripMenuItem mi_CLHold;
        private System.Windows.Forms.ToolStripMenuItem mi_CLUnused;
        private System.Windows.Forms.ToolStripMenuItem mi_CLOpenItem;
        private System.Windows.Forms.ToolStripMenuItem showUnusedItemsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem mi_CLAssign;
        private System.Windows.Forms.ToolStripMenuItem mi_CLUnassign;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem mi_CLAddItem;
    }
}
