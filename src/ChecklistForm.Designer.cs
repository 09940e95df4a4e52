namespace HQ
{
    partial class ChecklistForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChecklistForm));
            this.ts_Checklist = new System.Windows.Forms.ToolStripContainer();
            this.sc_Checklist = new System.Windows.Forms.SplitContainer();
            this.b_ListFormat = new System.Windows.Forms.Button();
            this.b_ClearNote = new System.Windows.Forms.Button();
            this.b_AddNote = new System.Windows.Forms.Button();
            this.t_Notes = new System.Windows.Forms.RichTextBox();
            this.ts_Checklist.ContentPanel.SuspendLayout();
            this.ts_Checklist.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sc_Checklist)).BeginInit();
            this.sc_Checklist.Panel2.SuspendLayout();
            this.sc_Checklist.SuspendLayout();
            this.SuspendLayout();
            // 
            // ts_Checklist
            // 
            resources.ApplyResources(this.ts_Checklist, "ts_Checklist");
            // 
            // ts_Checklist.ContentPanel
            // 
            this.ts_Checklist.ContentPanel.Controls.Add(this.sc_Checklist);
            resources.ApplyResources(this.ts_Checklist.ContentPanel, "ts_Checklist.ContentPanel");
            this.ts_Checklist.Name = "ts_Checklist";
            // 
            // sc_Checklist
            // 
            resources.ApplyResources(this.sc_Checklist, "sc_Checklist");
            this.sc_Checklist.Name = "sc_Checklist";
            // 
            // sc_Checklist.Panel2
            // 
            this.sc_Checklist.Panel2.Controls.Add(this.b_ListFormat);
            this.sc_Checklist.Panel2.Controls.Add(this.b_ClearNote);
            this.sc_Checklist.Panel2.Controls.Add(this.b_AddNote);
            this.sc_Checklist.Panel2.Controls.Add(this.t_Notes);
            // 
            // b_ListFormat
            // 
            resources.ApplyResources(this.b_ListFormat, "b_ListFormat");
            this.b_ListFormat.Name = "b_ListFormat";
            this.b_ListFormat.UseVisualStyleBackColor = true;
            // 
            // b_ClearNote
            // 
            resources.ApplyResources(this.b_ClearNote, "b_ClearNote");
            this.b_ClearNote.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_ClearNote.Name = "b_ClearNote";
            this.b_ClearNote.UseVisualStyleBackColor = true;
            // 
            // b_AddNote
            // 
            resources.ApplyResources(this.b_AddNote, "b_AddNote");
            this.b_AddNote.Name = "b_AddNote";
            this.b_AddNote.UseVisualStyleBackColor = true;
            // 
            // t_Notes
            // 
            this.t_Notes.AcceptsTab = true;
            resources.ApplyResources(this.t_Notes, "t_Notes");
            this.t_Notes.AutoWordSelection = true;
            this.t_Notes.EnableAutoDragDrop = true;
            this.t_Notes.HideSelection = false;
            this.t_Notes.Name = "t_Notes";
            // 
            // ChecklistForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ts_Checklist);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "ChecklistForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ChecklistForm_FormClosed);
            this.ts_Checklist.ContentPanel.ResumeLayout(false);
            this.ts_Checklist.ResumeLayout(false);
            this.ts_Checklist.PerformLayout();
            this.sc_Checklist.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sc_Checklist)).EndInit();
            this.sc_Checklist.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ToolStripContainer ts_Checklist;
        private System.Windows.Forms.SplitContainer sc_Checklist;
        private System.Windows.Forms.Button b_ListFormat;
        private System.Windows.Forms.Button b_ClearNote;
        private System.Windows.Forms.Button b_AddNote;
        private System.Windows.Forms.RichTextBox t_Notes;
    }
}
