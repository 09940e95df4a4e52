/*
 * Builds a prompt from a command line, the checked concerns and optional comments, sends it to an
 * OpenAI chat completion, and shows the reply for editing in a modal dialog. The constructor fills
 * the command and concern list and starts OpenAI setup without waiting for it to finish. The
 * Generate handler reads the shared ActionProcessor.OpenAI client at click time. After the dialog
 * closes, the caller reads Results, AIInput and GenResults.
 */
using HQ.App;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Forge.OpenAI.Interfaces.Services;
using Forge.OpenAI.Models.ChatCompletions;

namespace HQ.Polygraphs
{
    public class ExaminerAssistant : Form
    {
        private ConnMgr mConnMgr;
        private IContainer components;
        private Button b_Save;
        private Button b_Cancel;
        private Button b_Generate;
        private Label label2;
        private TextBox t_Command;
        private TextBox t_Comments;
        private Label label1;
        private ListView lv_Concerns;
        private ColumnHeader columnHeader1;
        private Label label3;
        private TextBox t_Results;
        private Label label4;
        private Button b_Unlock;

        public ExaminerAssistant(ConnMgr inConnMgr, string inCommand, List<PKListItem> inConcerns)
        {
            this.InitializeComponent();

            mConnMgr = inConnMgr;
            var openAIInit = HQ.ActionSys.ActionProcessor.SetupOpenAI(inConnMgr);

            this.t_Command.Text = inCommand;
            foreach (var item in inConcerns)
                this.lv_Concerns.Items.Add(item);
            // Waits at most 1 ms, so the dialog opens without waiting for the OpenAI setup.
            // HQ.ActionSys.ActionProcessor.OpenAI may still be null when Generate is first clicked, which the handler
            // reports.
            openAIInit.Wait(1);
        }

        /// <summary>
        /// Reads the text box, so it includes any edits the user made after generation, unlike
        /// GenResults.
        /// </summary>
        public string Results => this.t_Results.Text;

        /// <summary>
        /// Hidden keeps the designer from serializing this run-time value; it stays null until
        /// Generate builds a prompt.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string AIInput { get; private set; }

        /// <summary>
        /// Stays null unless a request succeeds; it keeps the reply as received.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string GenResults { get; private set; }

        private async void b_Generate_Click(object sender, EventArgs e)
        {
            var oai = HQ.ActionSys.ActionProcessor.OpenAI;
            if (oai == null)
            {
                MessageBox.Show("OpenAI is not available", "Error");
                return;
            }

            var chatCompletionService = oai.ChatCompletionService;
            if (chatCompletionService == null)
            {
                MessageBox.Show("OpenAI ChatCompletionService is not available", "Error");
                return;
            }

            // The command box is disabled unless unlocked, so an empty value usually means the
            // caller passed none.
            if (string.IsNullOrEmpty(this.t_Command.Text))
            {
                MessageBox.Show("Please enter the command text before clicking Generate.", "Error");
                return;
            }

            // Disabled while awaiting the request so a second click cannot start an overlapping
            // call.
            b_Generate.Enabled = false;

            // Only checked concerns are added, in list order; for example, command "Summarize"
            // with concerns A and B and comment "note" gives "Summarize:\r\n- A\r\n- B\r\nnote".
            var q = new StringBuilder($"{this.t_Command.Text}:");
            foreach (PKListItem item in this.lv_Concerns.CheckedItems)
            {
                q.Append($"\r\n- {item.Text}");
            }

            if (!string.IsNullOrEmpty(this.t_Comments.Text))
            {
                q.Append($"\r\n{this.t_Comments.Text}");
            }

            this.AIInput = q.ToString();

            // AI Section
            var oaiRequest = new ChatCompletionRequest(
                ChatMessage.CreateFromUser(this.AIInput))
            {
                SetResponseFormatWithEnum = Forge.OpenAI.Models.Shared.ResponseFormats.Text,
                Model = mConnMgr.GetServerValue("CHATGPT_MODEL", "gpt-4o"),
            };

            // Call the API.
            var result = await chatCompletionService.GetAsync(oaiRequest, CancellationToken.None);

            // Success!
            if (result != null && result.IsSuccess)
            {
                // Only the first choice is used, and one assignment sets both GenResults and the
                // visible text.
                t_Results.Text = (this.GenResults = result.Result.Choices[0].Message.Content.ToString());
            }
            else // Failure.
            {
                // The same message is written to the log and shown to the user.
                Logger.gLogger.Error("OpenAI request failed: " + result?.ErrorResponse?.Error.Message);
                MessageBox.Show("OpenAI request failed: " + result?.ErrorResponse?.Error.Message, "Error");
            }

            // Runs after either branch, so a failed request still allows another try.
            b_Generate.Enabled = true;
        }

        private void b_Unlock_Click(object sender, EventArgs e)
        {
            // Each click flips the lock, so the command box starts disabled and alternates from
            // there.
            this.t_Command.Enabled = !this.t_Command.Enabled;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Save and Cancel carry DialogResult values, so either button closes the modal dialog with
        /// OK or Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExaminerAssistant));
            this.b_Save = new Button();
            this.b_Cancel = new Button();
            this.b_Generate = new Button();
            this.label2 = new Label();
            this.t_Command = new TextBox();
            this.t_Comments = new TextBox();
            this.label1 = new Label();
            this.lv_Concerns = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.label3 = new Label();
            this.t_Results = new TextBox();
            this.label4 = new Label();
            this.b_Unlock = new Button();
            this.SuspendLayout();
            // 
            // b_Save
            // 
            this.b_Save.DialogResult = DialogResult.OK;
            this.b_Save.ImeMode = ImeMode.NoControl;
            this.b_Save.Location = new Point(711, 410);
            this.b_Save.Name = "b_Save";
            this.b_Save.Size = new Size(77, 28);
            this.b_Save.TabIndex = 11;
            this.b_Save.Text = "Save";
            // 
            // b_Cancel
            // 
            this.b_Cancel.DialogResult = DialogResult.Cancel;
            this.b_Cancel.ImeMode = ImeMode.NoControl;
            this.b_Cancel.Location = new Point(628, 410);
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.Size = new Size(77, 28);
            this.b_Cancel.TabIndex = 12;
            this.b_Cancel.Text = "Cancel";
            // 
            // b_Generate
            // 
            this.b_Generate.BackColor = Color.Aquamarine;
            this.b_Generate.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            this.b_Generate.Image = (Image)resources.GetObject("b_Generate.Image");
            this.b_Generate.ImageAlign = ContentAlignment.MiddleLeft;
            this.b_Generate.ImeMode = ImeMode.NoControl;
            this.b_Generate.Location = new Point(345, 259);
            this.b_Generate.Name = "b_Generate";
            this.b_Generate.Size = new Size(125, 28);
            this.b_Generate.TabIndex = 13;
            this.b_Generate.Text = "Generate";
            this.b_Generate.UseVisualStyleBackColor = false;
            this.b_Generate.Click += new EventHandler(this.b_Generate_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point);
            this.label2.ImeMode = ImeMode.NoControl;
            this.label2.Location = new Point(12, 16);
            this.label2.Name = "label2";
            this.label2.Size = new Size(61, 13);
            this.label2.TabIndex = 15;
            this.label2.Text = "Command";
            this.label2.TextAlign = ContentAlignment.BottomLeft;
            // 
            // t_Command
            // 
            this.t_Command.AcceptsReturn = true;
            this.t_Command.AcceptsTab = true;
            this.t_Command.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.t_Command.Enabled = false;
            this.t_Command.Location = new Point(79, 12);
            this.t_Command.MaxLength = 250;
            this.t_Command.Name = "t_Command";
            this.t_Command.Size = new Size(668, 23);
            this.t_Command.TabIndex = 16;
            // 
            // t_Comments
            // 
            this.t_Comments.AcceptsReturn = true;
            this.t_Comments.AcceptsTab = true;
            this.t_Comments.Location = new Point(79, 180);
            this.t_Comments.Multiline = true;
            this.t_Comments.Name = "t_Comments";
            this.t_Comments.ScrollBars = ScrollBars.Vertical;
            this.t_Comments.Size = new Size(709, 64);
            this.t_Comments.TabIndex = 17;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point);
            this.label1.ImeMode = ImeMode.NoControl;
            this.label1.Location = new Point(12, 79);
            this.label1.Name = "label1";
            this.label1.Size = new Size(60, 13);
            this.label1.TabIndex = 18;
            this.label1.Text = "Concerns";
            this.label1.TextAlign = ContentAlignment.BottomLeft;
            // 
            // lv_Concerns
            // 
            this.lv_Concerns.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lv_Concerns.CheckBoxes = true;
            this.lv_Concerns.Columns.AddRange(new ColumnHeader[] { this.columnHeader1 });
            this.lv_Concerns.FullRowSelect = true;
            this.lv_Concerns.HeaderStyle = ColumnHeaderStyle.None;
            this.lv_Concerns.Location = new Point(79, 41);
            this.lv_Concerns.MultiSelect = false;
            this.lv_Concerns.Name = "lv_Concerns";
            this.lv_Concerns.Size = new Size(709, 133);
            this.lv_Concerns.TabIndex = 19;
            this.lv_Concerns.UseCompatibleStateImageBehavior = false;
            this.lv_Concerns.View = View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 700;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point);
            this.label3.ImeMode = ImeMode.NoControl;
            this.label3.Location = new Point(12, 206);
            this.label3.Name = "label3";
            this.label3.Size = new Size(64, 13);
            this.label3.TabIndex = 20;
            this.label3.Text = "Comments";
            this.label3.TextAlign = ContentAlignment.BottomLeft;
            // 
            // t_Results
            // 
            this.t_Results.AcceptsReturn = true;
            this.t_Results.AcceptsTab = true;
            this.t_Results.HideSelection = false;
            this.t_Results.Location = new Point(79, 293);
            this.t_Results.Multiline = true;
            this.t_Results.Name = "t_Results";
            this.t_Results.PlaceholderText = "Click Generate for an AI generated summary of the above data";
            this.t_Results.ScrollBars = ScrollBars.Vertical;
            this.t_Results.Size = new Size(709, 99);
            this.t_Results.TabIndex = 21;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point);
            this.label4.ImeMode = ImeMode.NoControl;
            this.label4.Location = new Point(12, 335);
            this.label4.Name = "label4";
            this.label4.Size = new Size(49, 13);
            this.label4.TabIndex = 22;
            this.label4.Text = "Results";
            this.label4.TextAlign = ContentAlignment.BottomLeft;
            // 
            // b_Unlock
            // 
            this.b_Unlock.BackColor = SystemColors.Control;
            this.b_Unlock.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            this.b_Unlock.Image = (Image)resources.GetObject("b_Unlock.Image");
            this.b_Unlock.ImeMode = ImeMode.NoControl;
            this.b_Unlock.Location = new Point(754, 7);
            this.b_Unlock.Name = "b_Unlock";
            this.b_Unlock.Size = new Size(34, 28);
            this.b_Unlock.TabIndex = 23;
            this.b_Unlock.UseVisualStyleBackColor = false;
            this.b_Unlock.Click += new EventHandler(this.b_Unlock_Click);
            // 
            // ExaminerAssistant
            // 
            this.AcceptButton = this.b_Save;
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ClientSize = new Size(800, 450);
            this.ControlBox = false;
            this.Controls.Add(this.b_Unlock);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.t_Results);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lv_Concerns);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.t_Comments);
            this.Controls.Add(this.t_Command);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.b_Generate);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "ExaminerAssistant";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Examiner Assistant";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
