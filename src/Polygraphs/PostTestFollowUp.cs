using System;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Forge.OpenAI.Models.ChatCompletions;
using Forge.OpenAI.Models.Shared;

namespace HQ.Polygraphs
{
    /// <summary>
    /// Shows what the chat model makes of an exam's questions and answers (a pretest analysis or
    /// post-test follow-up questions). Without a chat service the window says so.
    /// </summary>
    public class PostTestFollowUp : Form
    {
        private ConnMgr mConnMgr;
        private PolygraphDetail.TestItem mTestItem;
        private TextBox t_Result;
        private string mResult;

        public PostTestFollowUp(ConnMgr inConnMgr, PolygraphDetail.TestItem inTestItem, string inTitle)
        {
            mConnMgr = inConnMgr;
            mTestItem = inTestItem;

            t_Result = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            Controls.Add(t_Result);
            ClientSize = new Size(600, 450);
            Text = inTitle + " - " + inTestItem.FirstName + " " + inTestItem.LastName;
        }

        public string Result
        {
            get { return mResult; }
            set { mResult = value; t_Result.Text = value ?? ""; }
        }

        /// <summary>
        /// Sends inPrompt with the exam's active questions up to inMaxType: pretest questions with
        /// their answers and notes, exam questions with their result.
        /// </summary>
        public async Task Process(Tests.EQuestionTypes inMaxType, string inPrompt)
        {
            t_Result.Text = "Please wait...";
            if (!mTestItem.QuestionsLoaded)
            {
                await PolygraphDetail.LoadQuestionsAsync(mConnMgr, mTestItem, false);
            }

            StringBuilder sb = new StringBuilder();
            foreach (PolygraphDetail.IQuestion question in mTestItem.Questions)
            {
                if (question.Inactive || question.QuestionType > inMaxType || question is PolygraphDetail.QuestionProxy)
                {
                    continue;
                }

                sb.AppendLine(question.FullQuestionText(mConnMgr, CLang.Default, mTestItem, true));
                if (Tests.IsPolygraphQuestion(question.QuestionType))
                {
                    sb.AppendLine("Result: " + question.InstResponseCode);
                }
                else
                {
                    sb.AppendLine(question.Answer == null ? "Answer: Not answered" : "Answer: " + question.Answer.Text);
                }
                if (!string.IsNullOrEmpty(question.Pretest))
                {
                    sb.AppendLine("Pretest Response: " + question.Pretest);
                }
                if (!string.IsNullOrEmpty(question.Posttest))
                {
                    sb.AppendLine("Posttest Interview: " + question.Posttest);
                }
            }

            await ActionSys.ActionProcessor.SetupOpenAI(mConnMgr);
            if (ActionSys.ActionProcessor.OpenAI?.ChatCompletionService is not { } chatService)
            {
                t_Result.Text = "The AI service is not available.";
                return;
            }

            ChatCompletionRequest request = new ChatCompletionRequest(ChatMessage.CreateFromUser(inPrompt + "\r\n\r\n" + sb))
            {
                SetResponseFormatWithEnum = ResponseFormats.Text,
                Model = mConnMgr.GetServerValue("CHATGPT_MODEL", "gpt-4o", false)
            };
            var response = await chatService.GetAsync(request, CancellationToken.None);
            if (response is null || !response.IsSuccess)
            {
                HQ.App.Logger.gLogger?.Error("AI follow-up failed: " + response?.ErrorMessage, null);
                t_Result.Text = "The AI service gave no answer.";
                return;
            }
            Result = response.Result.Choices[0].Message.Content.ToString();
        }
    }
}
