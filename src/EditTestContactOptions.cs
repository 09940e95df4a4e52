/*
 * Dialog that edits the notes of one contact entry. The current notes are shown when it opens, and
 * the edited text is copied back into the given contact only when Save is pressed, which also
 * returns OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    public class EditTestContactOptions : System.Windows.Forms.Form
    {
        private TestContacts.SContact mContact;
        private System.ComponentModel.IContainer components;
        private Button b_Cancel;
        private Button b_Save;
        private Label label1;
        private TextBox t_Notes;
        
        public EditTestContactOptions(TestContacts.SContact inContact)
        {
            InitializeComponent();
            this.mContact = inContact;
            LoadData();
        }

        private void LoadData()
        {
            // The box starts with the contact's existing notes, so Save writes back an edit of
            // them rather than fresh text.
            this.t_Notes.Text = mContact.Notes;
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            // Cancel and Esc skip this assignment, leaving the contact's notes as they were.
            mContact.Notes = this.t_Notes.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #region Dispose/InitializeComponent
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditTestContactOptions));
            b_Cancel = new Button();
            b_Save = new Button();
            label1 = new Label();
            t_Notes = new TextBox();
            SuspendLayout();
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            b_Cancel.UseVisualStyleBackColor = true;
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.UseVisualStyleBackColor = true;
            b_Save.Click += new EventHandler(b_Save_Click);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // t_Notes
            // 
            resources.ApplyResources(t_Notes, "t_Notes");
            t_Notes.Name = "t_Notes";
            // 
            // EditTestContactOptions
            // 
            resources.ApplyResources(this, "$this");
            AcceptButton = this.b_Save;
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = this.b_Cancel;
            ControlBox = false;
            Controls.Add(t_Notes);
            Controls.Add(label1);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Name = "EditTestContactOptions";
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

    }
}
