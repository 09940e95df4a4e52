/*
 * User control for one section, with ID, name and description fields above a scrolling panel that
 * holds one QuestionPanel per question. The constructor fills the fields and then loads the
 * question panels. AddQuestion is public, so callers can append questions later.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using static HQ.EditMasterSuite;

namespace HQ
{
    public class SectionPanel : UserControl
    {
        private ConnMgr mConnMgr;
        private MSection mSection;

        private System.ComponentModel.IContainer components;
        private PictureBox pb_Expand;
        private Panel p_Questions;
        private TextBox t_ID;
        private TextBox t_Name;
        private TextBox t_Descr;
        private Button b_DeleteSection;
        private Button b_EditSection;

        public SectionPanel(ConnMgr inConnMgr, MSection inSection)
        {
            InitializeComponent();
            t_ID.Text = inSection.ID;
            t_Name.Text = inSection.Name;
            t_Descr.Text = inSection.Descr;
            mConnMgr = inConnMgr;
            mSection = inSection;

            LoadQuestions();
        }

        private void LoadQuestions()
        {
            // A null question list is replaced on the section itself, so later code sees an empty
            // list.
            if (mSection.QuestionList == null)
                mSection.QuestionList = new List<MQuestion>();
            
            foreach (var question in mSection.QuestionList)
                AddQuestion(question);
        }

        public void AddQuestion(MQuestion inQuestion)
        {
            // Each question gets its own QuestionPanel sharing this section's connection manager.
            PanelHelper.InsertNewControl(new QuestionPanel(mConnMgr, inQuestion), p_Questions, false, true);
        }

        public void UpdateQuestion(MQuestion inQuestion)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The questions panel is anchored on all sides with AutoScroll on, so it resizes with the
        /// control and scrolls when its question panels overflow.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SectionPanel));
            pb_Expand = new PictureBox();
            p_Questions = new Panel();
            t_ID = new TextBox();
            t_Name = new TextBox();
            t_Descr = new TextBox();
            b_DeleteSection = new Button();
            b_EditSection = new Button();
            ((System.ComponentModel.ISupportInitialize)pb_Expand).BeginInit();
            SuspendLayout();

            pb_Expand.Image = (System.Drawing.Image)resources.GetObject("pb_Expand.Image");
            pb_Expand.InitialImage = (System.Drawing.Image)resources.GetObject("pb_Expand.InitialImage");
            pb_Expand.Location = new System.Drawing.Point(15, 11);
            pb_Expand.Name = "pb_Expand";
            pb_Expand.Size = new System.Drawing.Size(16, 16);
            pb_Expand.TabIndex = 1;
            pb_Expand.TabStop = false;

            p_Questions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            p_Questions.AutoScroll = true;
            p_Questions.BackColor = System.Drawing.Color.FromArgb(192, 255, 255);
            p_Questions.Location = new System.Drawing.Point(16, 35);
            p_Questions.Name = "p_Questions";
            p_Questions.Size = new System.Drawing.Size(1216, 600);
            p_Questions.TabIndex = 2;

            t_ID.Location = new System.Drawing.Point(37, 6);
            t_ID.Name = "t_ID";
            t_ID.PlaceholderText = "ID";
            t_ID.Size = new System.Drawing.Size(52, 23);
            t_ID.TabIndex = 3;

            t_Name.Location = new System.Drawing.Point(95, 6);
            t_Name.Name = "t_Name";
            t_Name.PlaceholderText = "Name";
            t_Name.Size = new System.Drawing.Size(299, 23);
            t_Name.TabIndex = 4;

            t_Descr.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            t_Descr.Location = new System.Drawing.Point(400, 6);
            t_Descr.Name = "t_Descr";
            t_Descr.PlaceholderText = "Description";
            t_Descr.Size = new System.Drawing.Size(772, 23);
            t_Descr.TabIndex = 5;

            b_DeleteSection.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b_DeleteSection.Image = (System.Drawing.Image)resources.GetObject("b_DeleteSection.Image");
            b_DeleteSection.Location = new System.Drawing.Point(1178, 5);
            b_DeleteSection.Name = "b_DeleteSection";
            b_DeleteSection.Size = new System.Drawing.Size(30, 23);
            b_DeleteSection.TabIndex = 8;
            b_DeleteSection.UseVisualStyleBackColor = true;

            b_EditSection.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b_EditSection.Image = (System.Drawing.Image)resources.GetObject("b_EditSection.Image");
            b_EditSection.Location = new System.Drawing.Point(1214, 6);
            b_EditSection.Name = "b_EditSection";
            b_EditSection.Size = new System.Drawing.Size(30, 23);
            b_EditSection.TabIndex = 7;
            b_EditSection.UseVisualStyleBackColor = true;

            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(b_DeleteSection);
            Controls.Add(b_EditSection);
            Controls.Add(t_Descr);
            Controls.Add(t_Name);
            Controls.Add(t_ID);
            Controls.Add(p_Questions);
            Controls.Add(pb_Expand);
            Name = "SectionPanel";
            Size = new System.Drawing.Size(1256, 636);
            ((System.ComponentModel.ISupportInitialize)pb_Expand).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
