/*
 * A modal dialog that edits one test answer: its name (with translations per language), its
 * pass/fail outcome, default and internal flags, an optional instrument code, an optional audio
 * document and a min/max score. The three-argument constructor copies an EditTestSuite.AnswerItem
 * into the controls and builds a working list of translations. Switching cb_Lang stores the edited
 * name in the current translation before showing the next one. On Save, b_Save_Click merges those
 * translations and the other fields back into the answer and closes with OK. With the one-argument
 * constructor there is no answer, so Save only sets the result and callers read the public
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace HQ
{
    /// <summary>
    /// Summary description for Define_TestResult.
    /// </summary>
    public class Define_TestResult : System.Windows.Forms.Form
    {
        private ConnMgr				mConnMgr;
        private EditTestSuite.AnswerItem	mAnswer;
        /// <summary>
        /// Key of the picked audio document. It is kept while c_Audio is unchecked, but AudioDoc
        /// then reports null.
        /// </summary>
        private PrimaryKey				mAudioDocumentKey;
        /// <summary>
        /// True only while the constructor fills the controls, so the audio and language handlers
        /// ignore the events raised by those assignments.
        /// </summary>
        private bool						mLoading;
        /// <summary>
        /// Working set of translations that the dialog edits. mAnswer is only changed from it in
        /// b_Save_Click.
        /// </summary>
        private List<CTranslation>			mTranslations;
        /// <summary>
        /// The translation whose text t_Name currently shows.
        /// </summary>
        private CTranslation				mCurrentTranslation;

        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_Name;
        private System.Windows.Forms.RadioButton rb_Pass;
        private System.Windows.Forms.RadioButton rb_Fail;
        private System.Windows.Forms.CheckBox c_Default;
        private System.Windows.Forms.RadioButton rb_NA;
        private System.Windows.Forms.ComboBox cb_InstCode;
        private System.Windows.Forms.CheckBox c_InstCode;
        private System.Windows.Forms.Label l_Audio;
        private System.Windows.Forms.CheckBox c_Audio;
        private System.Windows.Forms.ComboBox cb_Lang;
        private System.Windows.Forms.RadioButton rb_Ready;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_ScoreMin;
        private System.Windows.Forms.TextBox t_ScoreMax;
        private System.Windows.Forms.Label label3;
        private CheckBox c_Internal;
        private System.ComponentModel.Container components = null;

        public Define_TestResult(ConnMgr inConnMgr)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;

            BuildInstCodeMenu();
            // Position 0 is the eNoResponse entry, which is the first one added by
            // BuildInstCodeMenu.
            cb_InstCode.SelectedIndex = 0;
        }

        public Define_TestResult(ConnMgr inConnMgr, EditTestSuite.AnswerItem inAnswer, CLang inDefLang)
        {
            InitializeComponent();

            mConnMgr	= inConnMgr;
            mAnswer		= inAnswer;
            // Set before any control is touched so that the assignments below do not open the
            // document picker or switch language.
            mLoading	= true;

            mAudioDocumentKey	= mAnswer.AudioDoc;
            // This raises c_Audio_CheckedChanged, which returns at once because mLoading is true.
            c_Audio.Checked		= mAudioDocumentKey != null;
            l_Audio.Text		= mAnswer.AudioDocName;
            // A null default language falls back to CLang.Default, and only for choosing the
            // preselected combo entry.
            if (inDefLang == null)
                inDefLang = CLang.Default;

            BuildInstCodeMenu();
            LoadLanguages(inDefLang);

            t_Name.Text				= mAnswer.Descr;

            // An unmatched failure code leaves every radio button unchecked, and FailureCode then
            // reads as ePass.
            switch(mAnswer.Failure)
            {
                case Tests.EFailureCode.eFail:					rb_Fail.Checked		= true;		break;
                case Tests.EFailureCode.ePass:					rb_Pass.Checked		= true;		break;
                case Tests.EFailureCode.eNotApplicable:			rb_NA.Checked		= true;		break;
                case Tests.EFailureCode.eCanProcess:			rb_Ready.Checked	= true;		break;

            }

            c_Default.Checked		= mAnswer.Default;
            c_Internal.Checked      = mAnswer.Internal;

            // Not guarded by mLoading: this fires c_InstCode_CheckedChanged, which enables
            // cb_InstCode and selects position 0 if nothing is selected.
            c_InstCode.Checked = (mAnswer.InstCode != Tests.EInstCode.eNoInstCode);
            // The numeric enum value is used as the combo position, mirroring the cast in the
            // InstCode property.
            cb_InstCode.SelectedIndex = (int)mAnswer.InstCode;

            if (mAnswer.MinScore != null)
                t_ScoreMin.Text = mAnswer.MinScore.ToString();

            if (mAnswer.MaxScore != null)
                t_ScoreMax.Text = mAnswer.MaxScore.ToString();

            // A null Key means the answer is not stored yet, so it gets only a default-language
            // entry. cb_Lang_SelectedIndexChanged would ignore language changes anyway.
            if (mAnswer.Key == null)
            {
                // this branch is for new test answers
                cb_Lang.Enabled = false;		// allow user to enter name only in the default language
                mTranslations = new List<CTranslation>();
                mCurrentTranslation = new CNewTranslation(CLang.DefaultDB, mAnswer.Descr, PrimaryKey.EOwner.eTestAnswers, null, null);
                mTranslations.Add(mCurrentTranslation);
            }
            else
            {
                // this branch is for existing test answers
                if (mAnswer.HasTranslations(mConnMgr))
                {
                    cb_Lang.ForeColor = Color.Blue;
                    // Edits go to the list returned by CTranslation.Clone rather than to
                    // mAnswer.Translations; b_Save_Click merges them back.
                    mTranslations = CTranslation.Clone(mAnswer.Translations);
                }
                else
                {
                    mTranslations = new List<CTranslation>();
                }

                // The default-language entry is found or created, then its text is overwritten
                // with Descr so that it agrees with what t_Name shows.
                mCurrentTranslation = CTranslation.FindOrCreateTranslation(
                    mTranslations,
                    CLang.DefaultDB,
                    PrimaryKey.EOwner.eTestAnswers,
                    mAnswer.Key);

                mCurrentTranslation.Translation = mAnswer.Descr;
            }

            mLoading				= false;
        }
        private void LoadLanguages(CLang inDefLang)
        {

            // If no languages come back, the combo keeps the items loaded from resources. If no
            // item's Lang equals inDefLang, nothing is selected.
            List<LangItem> list = LangItem.GetLanguages(mConnMgr);
            if (list == null || list.Count == 0)
                return;
            cb_Lang.Items.Clear();
            foreach (LangItem item in list)
            {

                cb_Lang.Items.Add(item);
                if (item.Lang == inDefLang)
                    cb_Lang.SelectedItem = item;

            }
        }

        /// <summary>
        /// The order of these seven entries fixes the position-to-code mapping used by the switch
        /// in b_Save_Click.
        /// </summary>
        private void BuildInstCodeMenu()
        {
			cb_InstCode.Items.Add(Tests.DefInstCode(Tests.EInstCode.eNoResponse));
			cb_InstCode.Items.Add(Tests.DefInstCode(Tests.EInstCode.eTruthful));
			cb_InstCode.Items.Add(Tests.DefInstCode(Tests.EInstCode.eInconclusive));
			cb_InstCode.Items.Add(Tests.DefInstCode(Tests.EInstCode.eDeceptive));
			cb_InstCode.Items.Add(Tests.DefInstCode(Tests.EInstCode.eNotApplicable));
			cb_InstCode.Items.Add(Tests.DefInstCode(Tests.EInstCode.eNotTested));
			cb_InstCode.Items.Add(Tests.DefInstCode(Tests.EInstCode.eNoShow));
        }
        public string Descr
        {
            get
            {
                return t_Name.Text;
            }
        }

        public bool Default
        {
            get 
            { 
                return c_Default.Checked;
            }
        }
        public bool Internal
        {
            get
            {
                return c_Internal.Checked;
            }
        }

        public PrimaryKey AudioDoc
        {
            get
            {
                // Unchecking hides the document without forgetting its key, so checking again
                // reopens the picker with that key preselected.
                if (!c_Audio.Checked)
                    return null;
                
                return mAudioDocumentKey;
            }
        }

        public string AudioDocName
        {
            get
            {
                return l_Audio.Text;
            }
        }

        public Tests.EFailureCode FailureCode
        {
            get
            {
                // Reports the first checked button in this order; with none checked it falls back
                // to ePass.
                if (rb_Fail.Checked)
                    return Tests.EFailureCode.eFail;
                if (rb_Pass.Checked)
                    return Tests.EFailureCode.ePass;
                if (rb_NA.Checked)
                    return Tests.EFailureCode.eNotApplicable;
                if (rb_Ready.Checked)
                    return Tests.EFailureCode.eCanProcess;
                
                return Tests.EFailureCode.ePass;
            }
        }

        public Tests.EInstCode InstCode
        {
            get
            {
                // Casts the selected position straight to the enum, unlike the explicit mapping in
                // b_Save_Click.
                return (Tests.EInstCode)cb_InstCode.SelectedIndex;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Define_TestResult));
            b_Save = new System.Windows.Forms.Button();
            b_Cancel = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            t_Name = new System.Windows.Forms.TextBox();
            rb_Pass = new System.Windows.Forms.RadioButton();
            rb_Fail = new System.Windows.Forms.RadioButton();
            c_Default = new System.Windows.Forms.CheckBox();
            rb_NA = new System.Windows.Forms.RadioButton();
            cb_InstCode = new System.Windows.Forms.ComboBox();
            c_InstCode = new System.Windows.Forms.CheckBox();
            l_Audio = new System.Windows.Forms.Label();
            c_Audio = new System.Windows.Forms.CheckBox();
            cb_Lang = new System.Windows.Forms.ComboBox();
            rb_Ready = new System.Windows.Forms.RadioButton();
            label2 = new System.Windows.Forms.Label();
            t_ScoreMin = new System.Windows.Forms.TextBox();
            t_ScoreMax = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            c_Internal = new System.Windows.Forms.CheckBox();
            SuspendLayout();
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.Click += b_Save_Click;
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // t_Name
            // 
            resources.ApplyResources(t_Name, "t_Name");
            t_Name.Name = "t_Name";
            // 
            // rb_Pass
            // 
            resources.ApplyResources(rb_Pass, "rb_Pass");
            rb_Pass.Name = "rb_Pass";
            rb_Pass.TabStop = true;
            // 
            // rb_Fail
            // 
            resources.ApplyResources(rb_Fail, "rb_Fail");
            rb_Fail.Name = "rb_Fail";
            rb_Fail.TabStop = true;
            // 
            // c_Default
            // 
            resources.ApplyResources(c_Default, "c_Default");
            c_Default.Name = "c_Default";
            // 
            // rb_NA
            // 
            resources.ApplyResources(rb_NA, "rb_NA");
            rb_NA.Name = "rb_NA";
            rb_NA.TabStop = true;
            // 
            // cb_InstCode
            // 
            resources.ApplyResources(cb_InstCode, "cb_InstCode");
            cb_InstCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_InstCode.FormattingEnabled = true;
            cb_InstCode.Name = "cb_InstCode";
            // 
            // c_InstCode
            // 
            resources.ApplyResources(c_InstCode, "c_InstCode");
            c_InstCode.Name = "c_InstCode";
            c_InstCode.CheckedChanged += c_InstCode_CheckedChanged;
            // 
            // l_Audio
            // 
            resources.ApplyResources(l_Audio, "l_Audio");
            l_Audio.Name = "l_Audio";
            // 
            // c_Audio
            // 
            resources.ApplyResources(c_Audio, "c_Audio");
            c_Audio.Name = "c_Audio";
            c_Audio.UseVisualStyleBackColor = true;
            c_Audio.CheckedChanged += c_Audio_CheckedChanged;
            // 
            // cb_Lang
            // 
            resources.ApplyResources(cb_Lang, "cb_Lang");
            cb_Lang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_Lang.FormattingEnabled = true;
            cb_Lang.Items.AddRange(new object[]
            {
                resources.GetString("cb_Lang.Items"),
                resources.GetString("cb_Lang.Items1")
            });
            cb_Lang.Name = "cb_Lang";
            cb_Lang.SelectedIndexChanged += cb_Lang_SelectedIndexChanged;
            // 
            // rb_Ready
            // 
            resources.ApplyResources(rb_Ready, "rb_Ready");
            rb_Ready.Name = "rb_Ready";
            rb_Ready.TabStop = true;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // t_ScoreMin
            // 
            resources.ApplyResources(t_ScoreMin, "t_ScoreMin");
            t_ScoreMin.Name = "t_ScoreMin";
            // 
            // t_ScoreMax
            // 
            resources.ApplyResources(t_ScoreMax, "t_ScoreMax");
            t_ScoreMax.Name = "t_ScoreMax";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // c_Internal
            // 
            resources.ApplyResources(c_Internal, "c_Internal");
            c_Internal.Name = "c_Internal";
            c_Internal.UseVisualStyleBackColor = true;
            // 
            // Define_TestResult
            // 
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(c_Internal);
            Controls.Add(label3);
            Controls.Add(t_ScoreMax);
            Controls.Add(t_ScoreMin);
            Controls.Add(label2);
            Controls.Add(rb_Ready);
            Controls.Add(cb_Lang);
            Controls.Add(l_Audio);
            Controls.Add(c_Audio);
            Controls.Add(c_InstCode);
            Controls.Add(cb_InstCode);
            Controls.Add(rb_NA);
            Controls.Add(c_Default);
            Controls.Add(rb_Fail);
            Controls.Add(rb_Pass);
            Controls.Add(t_Name);
            Controls.Add(label1);
            Controls.Add(b_Save);
            Controls.Add(b_Cancel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Name = "Define_TestResult";
            ShowInTaskbar = false;
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion

        private void b_Save_Click(object sender, System.EventArgs e)
        {
            // mTranslations stays null only with the one-argument constructor.
            if (mTranslations != null)
            {
                // Flushes the text still in t_Name into the current translation, otherwise the
                // last edit would be lost.
                UpdateTranslation();

                foreach (CTranslation item in mTranslations)
                {
                    if (item.Changed || item.New)
                    {
                        // The default-language text becomes the answer's Descr rather than a
                        // translation entry. For a new answer, the CNewTranslation built in the
                        // constructor is New, so the typed name lands here.
                        if (item.Language == CLang.DefaultDB)
                        {
                            mAnswer.Descr = item.Translation;
                        }
                        else
                        {
                            // The other languages are merged as follows. Absent with text is
                            // added. Present and now empty is marked Deleted. Present with text is
                            // updated. Absent and empty is ignored.
                            CTranslation oldTrans = CTranslation.FindTranslation(
                                mAnswer.Translations,
                                item.Language);
                            if (oldTrans == null)
                            {
                                if (item.Translation.Length > 0)
                                    mAnswer.Translations.Add(item);
                            }
                            else if (item.Translation.Length == 0)
                            {
                                oldTrans.Deleted = true;
                            }
                            else
                            {
                                oldTrans.Translation = item.Translation;
                            }
                        }
                    }
                }
            }

            if (mAnswer != null)
            {
                mAnswer.AudioDoc = this.AudioDoc;
                mAnswer.AudioDocName = this.AudioDocName;
                mAnswer.Default = this.Default;
                mAnswer.Internal = this.Internal;
                mAnswer.Failure = this.FailureCode;
                // An empty box clears the score; otherwise the text is parsed with float.Parse
                // using the current culture.
                if (t_ScoreMin.Text.Length == 0)
                    mAnswer.MinScore = null;
                else
                    mAnswer.MinScore = float.Parse(t_ScoreMin.Text);
                if (t_ScoreMax.Text.Length == 0)
                    mAnswer.MaxScore = null;
                else
                    mAnswer.MaxScore = float.Parse(t_ScoreMax.Text);

                mAnswer.UpdateItems();  // ensure that the listview items match the other settings

                // The combo positions map back to codes in BuildInstCodeMenu order, e.g. position
                // 3 gives eDeceptive. An unchecked box or no selection stores eNoInstCode.
                if (c_InstCode.Checked && cb_InstCode.SelectedIndex >= 0)
                {
					switch (cb_InstCode.SelectedIndex)
					{
						case 0:		mAnswer.InstCode = Tests.EInstCode.eNoResponse;		break;
						case 1:		mAnswer.InstCode = Tests.EInstCode.eTruthful;		break;
						case 2:		mAnswer.InstCode = Tests.EInstCode.eInconclusive;	break;
						case 3:		mAnswer.InstCode = Tests.EInstCode.eDeceptive;		break;
						case 4:		mAnswer.InstCode = Tests.EInstCode.eNotApplicable;	break;
						case 5:		mAnswer.InstCode = Tests.EInstCode.eNotTested;		break;
						case 6:		mAnswer.InstCode = Tests.EInstCode.eNoShow;			break;
					}
                }
                else
                {
                    mAnswer.InstCode = Tests.EInstCode.eNoInstCode;
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void c_InstCode_CheckedChanged(object sender, System.EventArgs e)
        {
            // If nothing is selected when the combo is enabled, position 0 is chosen so that
            // InstCode never reads from an empty selection.
            cb_InstCode.Enabled = c_InstCode.Checked;
            if (cb_InstCode.Enabled && cb_InstCode.SelectedIndex == -1)
            {
                cb_InstCode.SelectedIndex = 0;		// nothing selected, so select the default
            }
        }

        private void c_Audio_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            // Unchecking only hides the name label. mAudioDocumentKey is kept.
            if (!c_Audio.Checked)
            {
                l_Audio.Visible = false;
                return;
            }

            l_Audio.Visible = true;


            Documents Dialog = new Documents(mConnMgr, PrimaryKey.EOwner.eTestAnswers, "Audio Files");

            Dialog.AllowSelect = true;
            // The picker opens with the current document preselected.
            Dialog.SelectedDocumentKey = mAudioDocumentKey;

            if (Dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
            {
                // Unchecking here re-enters this handler with Checked false, which hides the
                // label.
                c_Audio.Checked = false;
                return;
            }

            PKListItem item = Dialog.SelectedDocument;
            // OK with nothing selected clears both the key and the shown name.
            if (item == null)
            {
                c_Audio.Checked = false;
                mAudioDocumentKey = null;
                l_Audio.Text = "";
                return;
            }

            // The box is already checked, so CheckBox raises no CheckedChanged here and the picker
            // is not reopened.
            c_Audio.Checked = true;
            mAudioDocumentKey = item.Key;
            // The name shown is the second column of the picked list item.
            l_Audio.Text = item.SubItems[1].Text;
        }

        private void UpdateTranslation()
        {
            if (mCurrentTranslation == null)
                return;

            // Assigns only when the text differs, so unchanged entries are left as they were.
            if (mCurrentTranslation.Translation.CompareTo(t_Name.Text) != 0)
            {
                mCurrentTranslation.Translation = t_Name.Text;
            }
        }

        private void cb_Lang_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mLoading)
            {
                return;
            }

            // With no answer, or an answer not yet stored, changing language does nothing beyond
            // the combo's own selection.
            if (mAnswer == null || mAnswer.Key == null)
            {
                return;
            }

            CLang Language = (cb_Lang.SelectedItem as LangItem).Lang;
            if (Language == mCurrentTranslation.Language)
            {
                return;
            }

            // Saves the old language's text before switching, so each language keeps its own
            // edits.
            UpdateTranslation();

            // For example, when switching to a language with no entry, one is created for this
            // answer's key and t_Name shows its text. At Save it is added only if text was
            // entered.
            mCurrentTranslation = CTranslation.FindOrCreateTranslation(
                mTranslations,
                Language,
                PrimaryKey.EOwner.eTestAnswers,
                mAnswer.Key);

            t_Name.Text		        = mCurrentTranslation.Translation;
            // Blue marks that translations are in play, as the constructor does for answers that
            // already have them.
            cb_Lang.ForeColor		= Color.Blue;
        }
    }
}
