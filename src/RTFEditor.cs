/*
 * A modal text editor built on a RichTextBox. The caller passes starting text and whether it is
 * RTF, shows the dialog, and then reads RichText or PlainText after Save returns OK. Cancel closes
 * the dialog through its DialogResult.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace HQ
{
    public class RTFEditor : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private RichTextBox t_Text;
        private Button b_Cancel;
        private Button b_Save;

        public RTFEditor()
        {
            InitializeComponent();
        }
        public RTFEditor(string inText, bool inIsRTF)
        {
            InitializeComponent();

            // Only this constructor sets up the edit menu, so the parameterless one used by the
            // designer skips it.
            MainForm.SetupEditMenu(this);

            // With null or empty text the box simply stays blank.
            if (inText != null && inText.Length > 0) {
                if (inIsRTF) {
                    try {
                        t_Text.Rtf = inText;
                    } catch  {
                        // If the text is not valid RTF, setting Rtf throws, and the raw string is
                        // shown as plain text instead.
                        t_Text.Text = inText;
                    }

                } else {
                    t_Text.Text = inText;
                }
            }
        }

        /// <summary>
        /// Hidden keeps the designer from writing this runtime value into InitializeComponent.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string RichText
        {
            get 
            {
                return t_Text.Rtf;
            }
            set
            {
                // Unlike the constructor, this setter has no plain-text fallback, so a string that
                // is not valid RTF makes it throw.
                t_Text.Rtf = value;
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string PlainText
        {
            get
            {
                return t_Text.Text;
            }
            set {
                t_Text.Text = value;
            }
        }

        private void b_Save_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RTFEditor));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Save = new System.Windows.Forms.Button();
            this.t_Text = new System.Windows.Forms.RichTextBox();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_Cancel);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.b_Save);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.t_Text);
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            this.toolStripContainer1.Name = "toolStripContainer1";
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
            // t_Text
            // 
            this.t_Text.AcceptsTab = true;
            resources.ApplyResources(this.t_Text, "t_Text");
            this.t_Text.AutoWordSelection = true;
            this.t_Text.EnableAutoDragDrop = true;
            this.t_Text.HideSelection = false;
            this.t_Text.Name = "t_Text";
            // 
            // RTFEditor
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.toolStripContainer1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RTFEditor";
            this.ShowInTaskbar = false;
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
