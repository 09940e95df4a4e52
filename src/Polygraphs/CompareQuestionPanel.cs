/*
 * A bordered read-only card showing one question's test date, answer, response, interview and
 * pre-test and post-test texts. The constructor builds the controls, then Setup fills them from
 * the question and trims the card's height when there is no post-test text.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ.Polygraphs
{
    public class CompareQuestionPanel : UserControl
    {
        PolygraphDetail.Question mQuestion = null;

        private IContainer components = null;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label l_Answer;
        private TextBox l_Response;
        private TextBox l_Interview;
        private TextBox l_PreTest;
        private Label l_Date;
        private TextBox l_PostTest;
        private Label label5;

        public CompareQuestionPanel(PolygraphDetail.Question inQuestion)
        {
            InitializeComponent();

            mQuestion = inQuestion;

            Setup();
        }

        void Setup()
        {
            // Anchoring left and right lets the card stretch with the width of the host panel.
            Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;

            l_Date.Text = mQuestion.TestItem.TestDate.ToShortDateString();
            // Null values become empty strings, so a missing answer or text shows as blank instead
            // of failing.
            l_Answer.Text = mQuestion.Answer?.Text ?? "";
            l_Interview.Text = mQuestion.ClientInterview ?? "";
            l_Response.Text = mQuestion.Response ?? "";

            l_PreTest.Text = mQuestion.Pretest ?? "";
            l_PostTest.Text = mQuestion.Posttest ?? "";

            // Because nulls were already turned into "", this also covers a missing post-test. At
            // design size the height drops from 429 to 336.
            if (string.IsNullOrEmpty(l_PostTest.Text) )
            {
                Height = Height - l_PostTest.Height;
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
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            l_Answer = new Label();
            l_Response = new TextBox();
            l_Interview = new TextBox();
            l_PreTest = new TextBox();
            l_Date = new Label();
            l_PostTest = new TextBox();
            label5 = new Label();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            label1.Location = new System.Drawing.Point(3, 5);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(49, 15);
            label1.TabIndex = 0;
            label1.Text = "Answer";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            label2.Location = new System.Drawing.Point(3, 29);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(60, 15);
            label2.TabIndex = 1;
            label2.Text = "Response";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            label3.Location = new System.Drawing.Point(3, 125);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(62, 15);
            label3.TabIndex = 2;
            label3.Text = "Interview";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            label4.Location = new System.Drawing.Point(10, 238);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(53, 15);
            label4.TabIndex = 3;
            label4.Text = "Pre-test";
            // 
            // l_Answer
            // 
            l_Answer.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            l_Answer.Location = new System.Drawing.Point(89, 5);
            l_Answer.Name = "l_Answer";
            l_Answer.Size = new System.Drawing.Size(339, 15);
            l_Answer.TabIndex = 4;
            l_Answer.Text = "label5";
            // 
            // l_Response
            // 
            l_Response.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            l_Response.Location = new System.Drawing.Point(89, 29);
            l_Response.Multiline = true;
            l_Response.Name = "l_Response";
            l_Response.ReadOnly = true;
            l_Response.ScrollBars = ScrollBars.Vertical;
            l_Response.Size = new System.Drawing.Size(454, 93);
            l_Response.TabIndex = 8;
            // 
            // l_Interview
            // 
            l_Interview.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            l_Interview.Location = new System.Drawing.Point(89, 128);
            l_Interview.Multiline = true;
            l_Interview.Name = "l_Interview";
            l_Interview.ReadOnly = true;
            l_Interview.ScrollBars = ScrollBars.Vertical;
            l_Interview.Size = new System.Drawing.Size(454, 93);
            l_Interview.TabIndex = 9;
            // 
            // l_PreTest
            // 
            l_PreTest.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            l_PreTest.Location = new System.Drawing.Point(89, 228);
            l_PreTest.Multiline = true;
            l_PreTest.Name = "l_PreTest";
            l_PreTest.ReadOnly = true;
            l_PreTest.ScrollBars = ScrollBars.Vertical;
            l_PreTest.Size = new System.Drawing.Size(454, 93);
            l_PreTest.TabIndex = 10;
            // 
            // l_Date
            // 
            l_Date.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            l_Date.Location = new System.Drawing.Point(473, 5);
            l_Date.Name = "l_Date";
            l_Date.Size = new System.Drawing.Size(70, 15);
            l_Date.TabIndex = 11;
            l_Date.Text = "label5";
            l_Date.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // l_PostTest
            // 
            l_PostTest.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            l_PostTest.Location = new System.Drawing.Point(89, 327);
            l_PostTest.Multiline = true;
            l_PostTest.Name = "l_PostTest";
            l_PostTest.ReadOnly = true;
            l_PostTest.ScrollBars = ScrollBars.Vertical;
            l_PostTest.Size = new System.Drawing.Size(454, 93);
            l_PostTest.TabIndex = 13;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            label5.Location = new System.Drawing.Point(10, 337);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(57, 15);
            label5.TabIndex = 12;
            label5.Text = "Post-test";
            // 
            // CompareQuestionPanel
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(l_PostTest);
            Controls.Add(label5);
            Controls.Add(l_Date);
            Controls.Add(l_PreTest);
            Controls.Add(l_Interview);
            Controls.Add(l_Response);
            Controls.Add(l_Answer);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(label2);
            Controls.Add(label1);
            Name = "CompareQuestionPanel";
            Size = new System.Drawing.Size(559, 429);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
