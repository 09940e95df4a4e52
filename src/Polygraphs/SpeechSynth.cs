/*
 * Turns typed text into speech with the Speech SDK and translates it between languages through an
 * OpenAI chat completion. Each entry in cb_Lang1 is a TextLang that keeps its own text, synthesis
 * stats and audio, so switching languages swaps what the text box, status label and Play button
 * show. Load fetches the voice list once, and the voice box is then refiltered by the selected
 * language's code. Synth rebuilds the synthesizer with the chosen voice, and the
 * completed-synthesis event stores the audio on the selected language. Translate writes its result
 * into the target language's entry and then selects that language as the source.
 */
using Forge.OpenAI.Models.ChatCompletions;
using Microsoft.CognitiveServices.Speech;
using Microsoft.CognitiveServices.Speech.Audio;
using System.Collections.Generic;
using System.Media;
using System.Text;

namespace HQ.Polygraphs
{
    public class SpeechSynth : Form
    {
        #region Members

        private ConnMgr             mConnMgr;
        /// <summary>
        /// Created on the first InitSynth call and reused afterwards; only its language and voice
        /// name change later. b_Synth_Click does nothing while it is still null, that is, before
        /// Load has run Init.
        /// </summary>
        private SpeechConfig        mConfig;
        /// <summary>
        /// Replaced by a new instance with freshly attached handlers on every InitSynth call, so a
        /// voice picked in cb_Voices takes effect at the next Synth click.
        /// </summary>
        private SpeechSynthesizer   mSynth;
        /// <summary>
        /// Holds what StartSpeakingTextAsync returned when synthesis began; the finished audio is
        /// taken from the SynthesisCompleted event instead.
        /// </summary>
        private SpeechSynthesisResult mSpeech;
        /// <summary>
        /// Every voice the service reported, unfiltered and labelled by local name; PopulateVoices
        /// copies the ones matching the current language into cb_Voices.
        /// </summary>
        private List<PKListItem<VoiceInfo>>  mVoices;
        #endregion

        #region Local Class
        /// <summary>
        /// Per-language state kept as the items of cb_Lang1, while cb_Lang2 holds the plain
        /// LangItem objects in the same order.
        /// </summary>
        private class TextLang : LangItem
        {
            public string   BaseText { get; set; }
            public string   Stats    { get; set; }
            public byte[]   AudioData { get; set; }

            public TextLang(LangItem inLang) : base(inLang.Lang)
            {
            }
        }

        #endregion
        public SpeechSynth(ConnMgr inConnMgr)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;

            // Runs before the form is shown, so the language lists exist when Load calls Init and
            // PopulateVoices reads the selected language.
            LoadLanguages();
        }

        private async void SpeechSynth_Load(object sender, EventArgs e)
        {
            await Init(); 
        }

        private async Task Init()
        {
            InitSynth();
            // No locale is passed, so the full voice list comes back and filtering by language
            // happens locally in PopulateVoices.
            SynthesisVoicesResult voices = await mSynth.GetVoicesAsync();

            mVoices = new List<PKListItem<VoiceInfo>>();

            foreach (VoiceInfo voice in voices.Voices)
            {
                PKListItem<VoiceInfo> item = new PKListItem<VoiceInfo>(voice.LocalName);

                item.Data = voice;

                mVoices.Add(item);
            }

            PopulateVoices();
        }

        private void InitSynth()
        {
            if (mConfig == null)
            {
                mConfig = SpeechConfig.FromSubscription("YOUR_SPEECH_SUBSCRIPTION_KEY", "centralus");
            }

            // On the first call from Init no voice is selected yet, so the voice is applied only
            // once both a language and a voice are selected.
            var selectedLang = SelectedLang1;

            if (selectedLang != null && cb_Voices.SelectedItem != null)
            {
                var voice = ((PKListItem<VoiceInfo>)cb_Voices.SelectedItem).Data.Name;

                // Language and voice are written together, and only when the voice differs from
                // the current one, so the language code always moves with the voice.
                if (voice != mConfig.SpeechSynthesisVoiceName)
                {
                    mConfig.SpeechSynthesisLanguage = selectedLang.Lang.Code;
                    mConfig.SpeechSynthesisVoiceName = voice;
                }
            }

            mSynth = new SpeechSynthesizer(mConfig);

            // These events can be raised off the UI thread, which is why every handler goes
            // through UpdateStatus or UpdateSynthStatus with their Invoke checks.
            mSynth.SynthesisStarted += (s, e) =>
            {
                UpdateStatus("Synthesis started");
            };

            mSynth.Synthesizing += (s, e) =>
            {
                UpdateStatus("Synthesizing");
            };

            mSynth.SynthesisCompleted += (s, e) =>
            {
                UpdateSynthStatus(e.Result);
            };

            mSynth.SynthesisCanceled += (s, e) =>
            {
                UpdateStatus("Synthesis canceled");
            };
        }

        private void UpdateSynthStatus(SpeechSynthesisResult result)
        {
            var sb = new StringBuilder();

            sb.AppendLine($"Duration: {result.AudioDuration}");
            sb.AppendLine($"Result ID: {result.ResultId}");
            sb.AppendLine($"Reason: {result.Reason}");

            // Results go to whichever language is selected when synthesis completes, not when it
            // started; SelectedLang1 marshals this read to the UI thread.
            var sel = SelectedLang1;

            sel.Stats = sb.ToString();
            sel.AudioData = result.AudioData;

            UpdateStatus(sel.Stats);

            if (b_Play.InvokeRequired)
            {
                b_Play.Invoke(new Action(() => 
                {
                    // Play is enabled only for a fully completed synthesis that returned audio
                    // bytes.
                    b_Play.Enabled = result.Reason == ResultReason.SynthesizingAudioCompleted && sel.AudioData != null;
                }));
            }
            else
                b_Play.Enabled = result.Reason == ResultReason.SynthesizingAudioCompleted && sel.AudioData != null;
        }

        private void UpdateStatus(string inStatus)
        {
            // Checking t_Text rather than l_Status works because both are created on the form's
            // thread in InitializeComponent.
            if (t_Text.InvokeRequired)
            {
                t_Text.Invoke(new Action(() => 
                { 
                    l_Status.Text = inStatus; 
                }));
            }
            else
                l_Status.Text = inStatus;
        }
        private TextLang? SelectedLang1
        {
            get
            {
                // Also called from synthesizer event handlers, so off the UI thread the read goes
                // through Invoke and its boxed result is cast back.
                if (cb_Lang1.InvokeRequired)
                {
                    return (TextLang?)cb_Lang1.Invoke(new Func<TextLang?>(() => 
                    { 
                        return cb_Lang1.SelectedItem as TextLang; 
                    }));
                }
                else
                    return cb_Lang1.SelectedItem as TextLang;
            }
        }

        private TextLang? SelectedLang2
        {
            get
            {
                // Maps the target language in cb_Lang2 to its TextLang in cb_Lang1 by comparing
                // Lang with ==, giving null when none matches; the TextLang is needed so a
                // translation can be stored on it.
                var theSelectedItem = (LangItem)cb_Lang2.SelectedItem;

                foreach (var item in cb_Lang1.Items)
                {
                    if (((TextLang)item).Lang == theSelectedItem.Lang)
                    {
                        return (TextLang)item;
                    }
                }

                return null;
            }
        }


        private void LoadLanguages()
        {
            var langs = LangItem.GetLanguages(mConnMgr);

            if (langs == null ||langs.Count == 0)
            {
                return;
            }

            // Both lists are filled from the same collection in the same order, so an index means
            // the same language in each; b_Translate_Click relies on this.
            cb_Lang1.Items.Clear();
            cb_Lang2.Items.Clear();

            foreach (var lang in langs)
            {
                var textLang = new TextLang(lang);
                cb_Lang1.Items.Add(textLang);
                cb_Lang2.Items.Add(lang);
            }

            // Setting the index raises cb_Lang1_SelectedIndexChanged while mSelLang is still -1,
            // so the handler returns early and mSelLang is set right after. Index 1 on cb_Lang2
            // assumes at least two languages.
            cb_Lang1.SelectedIndex = 0;
            mSelLang = 0;
            cb_Lang2.SelectedIndex = 1;

        }

        private int mSelLang = -1;

        private async void b_Synth_Click(object sender, EventArgs e)
        {
            if (mConfig == null)
            {
                return;
            }

            if (t_Text.Text.Length == 0)
            {
                return;
            }

            var sel = SelectedLang1;

            // Saved on the selected language so the text reappears whenever that language is
            // selected again.
            sel.BaseText = t_Text.Text;

            // Rebuilding the synthesizer here applies the voice chosen in cb_Voices since the last
            // run.
            InitSynth();

            UpdateStatus("Starting Synth");

            // Returns once synthesis has started; the audio arrives later through
            // SynthesisCompleted and UpdateSynthStatus.
            mSpeech = await mSynth.StartSpeakingTextAsync(sel.BaseText);
        }

        private void PopulateVoices()
        {
            var sel = SelectedLang1;

            cb_Voices.Items.Clear();

            foreach (PKListItem<VoiceInfo> voice in mVoices)
            {
                // Prefix match on locale: a code of "en" keeps voices with locales "en-US" and
                // "en-GB". The full list is scanned each time, so switching languages never loses
                // voices.
                if (voice.Data.Locale.StartsWith(sel.Lang.Code))
                {
                    cb_Voices.Items.Add(voice);
                }
            }

            if (cb_Voices.Items.Count > 0)
                cb_Voices.SelectedIndex = 0;
        }

        private void b_Play_Click(object sender, EventArgs e)
        {
            var sel = SelectedLang1;

            if (sel?.AudioData == null)
            {
                MessageBox.Show("No audio data available", "Error");
                return;
            }
            
            // SoundPlayer reads the stream as WAV data, and Play returns without waiting for
            // playback to end.
            var memoryStream = new MemoryStream(sel.AudioData);
            memoryStream.Position = 0; // Important!
            var playerSimple = new SoundPlayer(memoryStream);

            playerSimple.Play();
        }

        private async void b_Translate_Click(object sender, EventArgs e)
        {
            var setupSuccessful = await HQ.ActionSys.ActionProcessor.SetupOpenAI(mConnMgr);

            var openai = HQ.ActionSys.ActionProcessor.OpenAI;   

            if (openai == null || openai.ChatCompletionService == null)
            {
                return;
            }

            var chatService = openai.ChatCompletionService;

            var sel = SelectedLang1;
            var sel2 = SelectedLang2;
            
            // Source and target must differ; cb_Lang1_SelectedIndexChanged moves the target away
            // whenever the two would match.
            if (sel.Lang == sel2.Lang)
            {
                return;
            }

            sel.BaseText = t_Text.Text;

            // Disabled while the request runs so a second click cannot start another one;
            // re-enabled at the end after either success or failure.
            b_Translate.Enabled = false;

            var request = new ChatCompletionRequest(
                ChatMessage.CreateFromUser($"Translate the following text from {sel.Lang.Name} to {sel2.Lang.Name}: {sel.BaseText}"));

            // With the JSON-object response format, Content is JSON text, and it is stored as
            // returned without parsing.
            request.SetResponseFormatWithEnum = Forge.OpenAI.Models.Shared.ResponseFormats.JsonObject;

            // The model name comes from the server value CHATGPT_MODEL, with the literal given
            // here passed as the default.
            request.Model = mConnMgr.GetServerValue("CHATGPT_MODEL", "gpt-4o", false);

            var chatResponse = await chatService.GetAsync(request, CancellationToken.None);

            if (chatResponse != null && chatResponse.IsSuccess)
            {
                sel2.BaseText = $"{chatResponse!.Result.Choices[0].Message.Content}";
                // Works because both lists share an order. This fires
                // cb_Lang1_SelectedIndexChanged, which loads the translation into t_Text and,
                // since the target now equals the source, moves cb_Lang2 to the old source:
                // translating English to French ends with French as source and English as target.
                cb_Lang1.SelectedIndex = cb_Lang2.SelectedIndex;
            }
            else
            {
                MessageBox.Show($"OpenAI request failed: {chatResponse?.ErrorResponse.Error.Message}", "Error");
            }

           b_Translate.Enabled = true;
        }

        private void cb_Lang1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // -1 means LoadLanguages has not finished, so selection changes made while the lists
            // are being filled are ignored.
            if (mSelLang == -1)
            {
                return;
            }

            TextLang? sel = SelectedLang1;

            if (sel == null)
            {
                return;
            }

            t_Text.Text = sel.BaseText;
            l_Status.Text = sel.Stats;
            // Swaps the pair when the new source equals the target: with source 0 and target 1,
            // picking index 1 here sets cb_Lang2 to the previous source, 0.
            if (SelectedLang2.Lang == sel.Lang)
            {
                cb_Lang2.SelectedIndex = mSelLang;
            }
            // Recorded after the swap so the next swap uses this as the previous source.
            mSelLang = cb_Lang1.SelectedIndex;

            b_Play.Enabled = sel.AudioData != null;

            PopulateVoices();
        }

#region Designer Generated Code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            t_Text = new System.Windows.Forms.TextBox();
            b_Synth = new System.Windows.Forms.Button();
            b_Play = new System.Windows.Forms.Button();
            l_Status = new System.Windows.Forms.Label();
            cb_Voices = new System.Windows.Forms.ComboBox();
            cb_Lang1 = new System.Windows.Forms.ComboBox();
            cb_Lang2 = new System.Windows.Forms.ComboBox();
            b_Translate = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // t_Text
            // 
            t_Text.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            t_Text.Location = new System.Drawing.Point(12, 37);
            t_Text.Multiline = true;
            t_Text.Name = "t_Text";
            t_Text.Size = new System.Drawing.Size(776, 106);
            t_Text.TabIndex = 0;
            // 
            // b_Synth
            // 
            b_Synth.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            b_Synth.Location = new System.Drawing.Point(505, 9);
            b_Synth.Name = "b_Synth";
            b_Synth.Size = new System.Drawing.Size(75, 23);
            b_Synth.TabIndex = 1;
            b_Synth.Text = "Synth";
            b_Synth.UseVisualStyleBackColor = true;
            b_Synth.Click += b_Synth_Click;
            // 
            // b_Play
            // 
            b_Play.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            b_Play.Enabled = false;
            b_Play.Location = new System.Drawing.Point(586, 8);
            b_Play.Name = "b_Play";
            b_Play.Size = new System.Drawing.Size(75, 23);
            b_Play.TabIndex = 2;
            b_Play.Text = "Play";
            b_Play.UseVisualStyleBackColor = true;
            b_Play.Click += b_Play_Click;
            // 
            // l_Status
            // 
            l_Status.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            l_Status.Location = new System.Drawing.Point(12, 267);
            l_Status.Name = "l_Status";
            l_Status.Size = new System.Drawing.Size(776, 103);
            l_Status.TabIndex = 3;
            // 
            // cb_Voices
            // 
            cb_Voices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Voices.FormattingEnabled = true;
            cb_Voices.Location = new System.Drawing.Point(221, 8);
            cb_Voices.Name = "cb_Voices";
            cb_Voices.Size = new System.Drawing.Size(278, 23);
            cb_Voices.TabIndex = 4;
            // 
            // cb_Lang1
            // 
            cb_Lang1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Lang1.FormattingEnabled = true;
            cb_Lang1.Location = new System.Drawing.Point(12, 9);
            cb_Lang1.Name = "cb_Lang1";
            cb_Lang1.Size = new System.Drawing.Size(203, 23);
            cb_Lang1.TabIndex = 5;
            cb_Lang1.SelectedIndexChanged += cb_Lang1_SelectedIndexChanged;
            // 
            // cb_Lang2
            // 
            cb_Lang2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Lang2.FormattingEnabled = true;
            cb_Lang2.Location = new System.Drawing.Point(12, 149);
            cb_Lang2.Name = "cb_Lang2";
            cb_Lang2.Size = new System.Drawing.Size(203, 23);
            cb_Lang2.TabIndex = 8;
            // 
            // b_Translate
            // 
            b_Translate.Location = new System.Drawing.Point(221, 149);
            b_Translate.Name = "b_Translate";
            b_Translate.Size = new System.Drawing.Size(75, 23);
            b_Translate.TabIndex = 9;
            b_Translate.Text = "Translate";
            b_Translate.UseVisualStyleBackColor = true;
            b_Translate.Click += b_Translate_Click;
            // 
            // SpeechSynth
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 378);
            Controls.Add(b_Translate);
            Controls.Add(cb_Lang2);
            Controls.Add(cb_Lang1);
            Controls.Add(cb_Voices);
            Controls.Add(l_Status);
            Controls.Add(b_Play);
            Controls.Add(b_Synth);
            Controls.Add(t_Text);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SpeechSynth";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Speech Synthesizer";
            Load += SpeechSynth_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox t_Text;
        private System.Windows.Forms.Button b_Synth;
        private System.Windows.Forms.Button b_Play;
        private System.Windows.Forms.Label l_Status;
        private System.Windows.Forms.ComboBox cb_Voices;
        private System.Windows.Forms.ComboBox cb_Lang1;
        private System.Windows.Forms.ComboBox cb_Lang2;
        private System.Windows.Forms.Button b_Translate;

#endregion
    }
}
