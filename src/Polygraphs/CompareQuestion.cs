/*
 * A dialog that shows one question's full text in a box at the top, then a scrolling stack of
 * panels: the question itself first, followed by one panel per comparison question. The
 * constructor stores its four inputs and then calls LoadData, which needs both those fields and
 * the designer-created controls.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ.Polygraphs
{
    public class CompareQuestion : Form
    {
        ConnMgr mConnMgr = null;
        PolygraphDetail.TestItem mTestItem = null;
        PolygraphDetail.Question mQuestion = null;
        List<PolygraphDetail.Question> mCompQuestions = null;

        private IContainer components = null;
        private Panel p_Questions;
        private TextBox l_Question;

        /// <summary>
        /// InitializeComponent must run first, because LoadData writes into l_Question and
        /// p_Questions.
        /// </summary>
        public CompareQuestion(ConnMgr inConnMgr, PolygraphDetail.TestItem inTestItem, PolygraphDetail.Question inQuestion, List<PolygraphDetail.Question> inCompQuestions)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mTestItem = inTestItem;
            mQuestion = inQuestion;
            mCompQuestions = inCompQuestions;

            LoadData();
        }

        void LoadData()
        {
            // The text comes from the question itself, using the test item's language.
            l_Question.Text = mQuestion.FullQuestionText(mConnMgr, mTestItem.Language, mTestItem, false);

            // This panel keeps the white background set in the panel's designer code, so it stands
            // apart from the coloured comparison panels.
            CompareQuestionPanel firstPanel = new CompareQuestionPanel(mQuestion);

            PanelHelper.InsertNewControl(firstPanel, p_Questions, false, true);

            // Colours alternate, starting with LightSkyBlue for the first comparison, then
            // LightGreen, and so on. An empty list leaves only the first panel.
            bool darkBlue = true;
            foreach (PolygraphDetail.Question q in mCompQuestions)
            {
                CompareQuestionPanel panel = new CompareQuestionPanel(q);
                panel.BackColor = darkBlue ? System.Drawing.Color.LightSkyBlue : System.Drawing.Color.LightGreen;
                darkBlue = !darkBlue;

                PanelHelper.InsertNewControlAfter(panel, p_Questions, firstPanel, false, true);
                // Moving the reference forward means each insert is given the panel added just
                // before it.
                firstPanel = panel;
            }
        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CompareQuestion));
            p_Questions = new Panel();
            l_Question = new TextBox();
            SuspendLayout();
            // 
            // p_Questions
            // 
            p_Questions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            p_Questions.AutoScroll = true;
            p_Questions.Location = new System.Drawing.Point(0, 72);
            p_Questions.Name = "p_Questions";
            p_Questions.Size = new System.Drawing.Size(798, 617);
            p_Questions.TabIndex = 0;
            // 
            // l_Question
            // 
            l_Question.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            l_Question.Location = new System.Drawing.Point(0, -1);
            l_Question.Multiline = true;
            l_Question.Name = "l_Question";
            l_Question.ScrollBars = ScrollBars.Vertical;
            l_Question.Size = new System.Drawing.Size(798, 67);
            l_Question.TabIndex = 1;
            // 
            // CompareQuestion
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 689);
            Controls.Add(l_Question);
            Controls.Add(p_Questions);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "CompareQuestion";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Compare Question";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
