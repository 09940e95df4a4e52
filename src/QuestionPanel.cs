/*
 * User control showing one question: its ID and text, a list of linked questions and a list of
 * answers. The constructor stores the connection manager and the question, then fills both lists
 * from the question object. Each list row is a PKListItem keyed by the item's Key, with the source
 * object kept in Data.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using static HQ.EditMasterSuite;

namespace HQ
{
    public class QuestionPanel : UserControl
    {
        private ConnMgr mConnMgr;
        private MQuestion mQuestion;

        private System.ComponentModel.IContainer components;
        private TextBox t_ID;
        private TextBox t_Question;
        private Button b_EditQuestion;
        private ListView lv_LinkedQuestions;
        private ListView lv_Answers;
        private ColumnHeader ch_Answer;
        private ColumnHeader ch_LinkedAns;
        private ColumnHeader ch_LinkedTestType;
        private ColumnHeader ch_LinkedQuestion;
        private PictureBox pb_Move;
        private Button b_DeleteQuestion;

        public QuestionPanel(ConnMgr inConnMgr, MQuestion inQuestion)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mQuestion = inQuestion;

            t_ID.Text = inQuestion.ID;
            t_Question.Text = inQuestion.Question;
            LoadLinkedQuestions();
            LoadAnswers();
        }

        // Helper Methods ================================================================ //

        private void LoadLinkedQuestions()
        {
            foreach (var pk in mQuestion.LinkedQuestions)
            {
                // The second column, under the Question header, shows the linked question's text.
                var item = new PKListItem<LocalQuestionItem>(pk.Key, new[] { "TODO", pk.Question });
                // Keeping the object in Data lets a selected row lead back to its linked question.
                item.Data = pk;
                lv_LinkedQuestions.Items.Add(item);
            }
        }

        private void LoadAnswers()
        {
            // Nothing is listed when the question's Results is null.
            if (mQuestion.Results == null)
                return;

            foreach (var pk in mQuestion.Answers)
            {
                var item = new PKListItem<LocalAnswerItem>(pk.Key, new[] { pk.Text, "TODO" });
                item.Data = pk;
                lv_Answers.Items.Add(item);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The question box and answer list stretch with the control's width, the edit and delete
        /// buttons stay on the right, and the button images come from this type's resources.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(QuestionPanel));
            t_ID = new TextBox();
            t_Question = new TextBox();
            b_EditQuestion = new Button();
            lv_LinkedQuestions = new ListView();
            ch_LinkedTestType = new ColumnHeader();
            ch_LinkedQuestion = new ColumnHeader();
            lv_Answers = new ListView();
            ch_Answer = new ColumnHeader();
            ch_LinkedAns = new ColumnHeader();
            pb_Move = new PictureBox();
            b_DeleteQuestion = new Button();
            ((System.ComponentModel.ISupportInitialize)pb_Move).BeginInit();
            SuspendLayout();

            t_ID.Location = new System.Drawing.Point(46, 3);
            t_ID.Name = "t_ID";
            t_ID.PlaceholderText = "ID";
            t_ID.Size = new System.Drawing.Size(58, 23);
            t_ID.TabIndex = 0;

            t_Question.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            t_Question.Location = new System.Drawing.Point(113, 3);
            t_Question.Name = "t_Question";
            t_Question.PlaceholderText = "Question";
            t_Question.Size = new System.Drawing.Size(1031, 23);
            t_Question.TabIndex = 1;

            b_EditQuestion.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b_EditQuestion.Image = (System.Drawing.Image)resources.GetObject("b_EditQuestion.Image");
            b_EditQuestion.Location = new System.Drawing.Point(1184, 3);
            b_EditQuestion.Name = "b_EditQuestion";
            b_EditQuestion.Size = new System.Drawing.Size(30, 23);
            b_EditQuestion.TabIndex = 2;
            b_EditQuestion.UseVisualStyleBackColor = true;

            lv_LinkedQuestions.Columns.AddRange(new[] { ch_LinkedTestType, ch_LinkedQuestion });
            lv_LinkedQuestions.FullRowSelect = true;
            lv_LinkedQuestions.Location = new System.Drawing.Point(46, 32);
            lv_LinkedQuestions.MultiSelect = false;
            lv_LinkedQuestions.Name = "lv_LinkedQuestions";
            lv_LinkedQuestions.Size = new System.Drawing.Size(717, 97);
            lv_LinkedQuestions.TabIndex = 3;
            lv_LinkedQuestions.UseCompatibleStateImageBehavior = false;
            lv_LinkedQuestions.View = View.Details;

            ch_LinkedTestType.Text = "Test Type";
            ch_LinkedTestType.Width = 200;

            ch_LinkedQuestion.Text = "Question";
            ch_LinkedQuestion.Width = 500;

            lv_Answers.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lv_Answers.Columns.AddRange(new[] { ch_Answer, ch_LinkedAns });
            lv_Answers.FullRowSelect = true;
            lv_Answers.Location = new System.Drawing.Point(769, 32);
            lv_Answers.MultiSelect = false;
            lv_Answers.Name = "lv_Answers";
            lv_Answers.Size = new System.Drawing.Size(445, 97);
            lv_Answers.TabIndex = 4;
            lv_Answers.UseCompatibleStateImageBehavior = false;
            lv_Answers.View = View.Details;

            ch_Answer.Text = "Answer";
            ch_Answer.Width = 200;

            ch_LinkedAns.Text = "Linked Answers";
            ch_LinkedAns.Width = 220;

            pb_Move.Image = (System.Drawing.Image)resources.GetObject("pb_Move.Image");
            pb_Move.Location = new System.Drawing.Point(14, 10);
            pb_Move.Name = "pb_Move";
            pb_Move.Size = new System.Drawing.Size(16, 16);
            pb_Move.TabIndex = 5;
            pb_Move.TabStop = false;

            b_DeleteQuestion.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            b_DeleteQuestion.Image = (System.Drawing.Image)resources.GetObject("b_DeleteQuestion.Image");
            b_DeleteQuestion.Location = new System.Drawing.Point(1148, 2);
            b_DeleteQuestion.Name = "b_DeleteQuestion";
            b_DeleteQuestion.Size = new System.Drawing.Size(30, 23);
            b_DeleteQuestion.TabIndex = 6;
            b_DeleteQuestion.UseVisualStyleBackColor = true;

            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(b_DeleteQuestion);
            Controls.Add(pb_Move);
            Controls.Add(lv_Answers);
            Controls.Add(lv_LinkedQuestions);
            Controls.Add(b_EditQuestion);
            Controls.Add(t_Question);
            Controls.Add(t_ID);
            Name = "QuestionPanel";
            Size = new System.Drawing.Size(1220, 135);
            ((System.ComponentModel.ISupportInitialize)pb_Move).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
