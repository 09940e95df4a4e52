/*
 * Edits one test question in a modal dialog: its text in each language, ID and ordinals, type,
 * chart mask, reference question, dependency type, audio document, units and answers. The
 * constructor fills the language list, then LoadData copies the question into the controls,
 * reading answers from the database when the question has a key but no cached results. Working
 * state stays in form fields (mResults, mTranslations, the audio key) until b_Save_Click writes it
 * back into the question and closes with OK. Answer items themselves are edited and marked deleted
 * in place. While mLoading is set, the audio and language handlers ignore the change events that
 * filling the controls raises.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;


namespace HQ
{
	public class Define_TestQuestion : System.Windows.Forms.Form
	{
        /// <summary>
        /// Connection handed to the answer query, the language lookup, the translator and every
        /// sub-dialog this form opens.
        /// </summary>
        private ConnMgr mConnMgr;
        /// <summary>
        /// True from just before LoadLanguages until the end of LoadData; c_Audio_CheckedChanged
        /// and cb_Lang_SelectedIndexChanged return at once while it is set.
        /// </summary>
        private bool mLoading;
        /// <summary>
        /// The question being edited; LoadData creates a blank normal question when null was
        /// passed, so it is never null after construction.
        /// </summary>
        private EditTestSuite.QuestionItem mQuestion;
        /// <summary>
        /// Every answer item shown in lv_Answers, plus items that came in already marked deleted;
        /// b_Save_Click rebuilds the question's answer list from this list.
        /// </summary>
        private ArrayList mResults;
        /// <summary>
        /// Candidate reference questions in the same order as cb_Reference's items, so a combo
        /// index doubles as an index into this list.
        /// </summary>
        private ArrayList mReferenceQuestions;
        /// <summary>
        /// Audio document chosen in the picker; it reaches mQuestion only in b_Save_Click, and only
        /// while c_Audio is checked.
        /// </summary>
        private PrimaryKey mAudioDocumentKey;
        private string mAudioDocumentName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cb_Type;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cb_AddDefAns;
		private System.Windows.Forms.Button b_AnsRemove;
		private System.Windows.Forms.Button b_AnsEdit;
		private System.Windows.Forms.Button b_AnsAdd;
		private System.Windows.Forms.ListView lv_Answers;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.TextBox t_Question;
		private System.Windows.Forms.ColumnHeader ch_AnsName;
		private System.Windows.Forms.ColumnHeader ch_AnsFailure;
		private System.Windows.Forms.ColumnHeader ch_AnsDefault;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox t_ID;
		private System.Windows.Forms.TextBox t_Ordinal;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox cb_Reference;
		private System.Windows.Forms.CheckBox c_Reference;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ComboBox cb_DepType;
		private System.Windows.Forms.Button b_EditDeps;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.CheckBox c_Audio;
		private System.Windows.Forms.Label l_Audio;
		private System.Windows.Forms.ComboBox cb_Lang;
		private System.Windows.Forms.Label label10;
        /// <summary>
        /// Working copies of the question text per language; mCurrentTranslation is the entry whose
        /// text is currently shown in t_Question.
        /// </summary>
        private List<CTranslation> mTranslations;
        private CTranslation mCurrentTranslation;
        /// <summary>
        /// The four chart boxes map to bits 1, 2, 4 and 8 of the question's Charts mask; a mask of
        /// 0 is shown as c_ChartsAll.
        /// </summary>
        private CheckBox c_ChartsAll;
        private CheckBox c_Charts1;
        private CheckBox c_Charts2;
        private CheckBox c_Charts3;
        private CheckBox c_Charts4;
        private LinkLabel lnk_EditOrds;
		private Label label11;
		private Label label12;
		private TextBox t_Unit;
		private TextBox t_Units;
		private Label label13;
		private ComboBox cb_Units;
		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.Container components = null;

        #region constructors

        /// <summary>
        /// inReferenceQuestions may be null, which disables the reference option; a null inDefLang
        /// falls back to CLang.Default.
        /// </summary>
        public Define_TestQuestion(ConnMgr inConnMgr, EditTestSuite.QuestionItem inQuestion, ArrayList inReferenceQuestions, CLang inDefLang = null)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Gives the units combo a valid index even when LoadData's switch finds no matching
			// unit type.
			cb_Units.SelectedIndex = 0;

			// Cb_Type_SelectedIndexChanged sets AcceptsReturn again once LoadData selects a type,
			// so the later selection decides the final value.
			if (null != inQuestion)
			{
				// yes/no questions cannot have a multi-line return
				if ((int)inQuestion.QuestionType > 19)
					t_Question.AcceptsReturn = false;
			}

			mConnMgr = inConnMgr;
            mQuestion = inQuestion;
            mReferenceQuestions = inReferenceQuestions;
            mResults = new ArrayList();

			if (null == inDefLang)
				inDefLang = CLang.Default;

			// Mono raises SelectedIndexChanged while LoadLanguages picks the language, before
			// LoadData has the translations: the handler must see the form as loading
			mLoading = true;
			// Languages must be loaded first because LoadData reads cb_Lang.SelectedItem to choose
			// the translation to edit.
			LoadLanguages(inDefLang);
			LoadData();
        }

        /// <summary>
        /// Replaces the designer's placeholder entries with LangItems; when the lookup returns null
        /// or nothing, the combo is left as it is. The entry equal to inDefLang is selected.
        /// </summary>
        private void LoadLanguages(CLang inDefLang)
        {
			List<LangItem> langs = LangItem.GetLanguages(mConnMgr);
			if ((null == langs) || (0 == langs.Count))
				return;
			cb_Lang.Items.Clear();
			foreach (LangItem li in langs)
			{
				cb_Lang.Items.Add(li);
				if (li.Lang == inDefLang)
					cb_Lang.SelectedItem = li;
			}
        }

        /// <summary>
        /// Copies mQuestion into the controls, the answer list and the translation list; the order
        /// of steps matters because later steps read combos filled earlier.
        /// </summary>
        private void LoadData()
        {
            mLoading = true;

            //create this if it was not supplied
            if (null == mQuestion)
                mQuestion = new EditTestSuite.QuestionItem("", Tests.EQuestionTypes.eNormal);

            if (null != mQuestion)
            {
                mAudioDocumentKey = mQuestion.AudioDoc;
                mAudioDocumentName = mQuestion.AudioDocName;
            }


            // A question with an audio key shows the checkbox ticked and the document name;
            // c_Audio_CheckedChanged does not open the picker here because mLoading is set.
            if (null != mAudioDocumentKey)  //reference audio document exists
            {
                c_Audio.Checked = true;
                l_Audio.Text = mAudioDocumentName;
            }

            t_Question.Text = mQuestion.Question;

            // Setting t_ID raises t_ID_TextChanged, which may overwrite t_Ordinal; the next line
            // then restores the stored ordinal.
            t_ID.Text = mQuestion.ID;
            t_Ordinal.Text = mQuestion.Ordinal.ToString();
            t_Unit.Text = mQuestion.Unit;
            t_Units.Text = mQuestion.Units;

            // Combo index order is undefined, custom, days, months, years, and b_Save_Click maps
            // it back the same way; any other value keeps the index set in the constructor.
            switch (mQuestion.UnitType)
            {
                case Tests.EQuestionUnitType.eUndefined:
                    cb_Units.SelectedIndex = 0;
                    break;
                case Tests.EQuestionUnitType.eCustom:
                    cb_Units.SelectedIndex = 1;
                    break;
                case Tests.EQuestionUnitType.eDays:
                    cb_Units.SelectedIndex = 2;
                    break;
                case Tests.EQuestionUnitType.eMonths:
                    cb_Units.SelectedIndex = 3;
                    break;
                case Tests.EQuestionUnitType.eYears:
                    cb_Units.SelectedIndex = 4;
                    break;

                default:
                    break;
            }

			// The primary ordinal comes first, then the extra ones, all comma-joined: Ordinal 5
			// with Ordinals {7, 9} shows "5,7,9", which b_Save_Click splits back.
			if (null != mQuestion.Ordinals)
			{
				string os = t_Ordinal.Text;
				foreach (int i in mQuestion.Ordinals)
				{
					os += "," + i.ToString();
				}
				t_Ordinal.Text = os;
			}

			// Example: Charts = 5 (binary 0101) ticks chart boxes 1 and 3, and 0 ticks only the
			// "all" box.
			int charts = mQuestion.Charts;
            c_ChartsAll.Checked = 0 == charts;
			c_Charts1.Checked = 0 != (charts & 1);
			c_Charts2.Checked = 0 != (charts & 2);
			c_Charts3.Checked = 0 != (charts & 4);
			c_Charts4.Checked = 0 != (charts & 8);

			//add all the questions that are able to serve as a reference
            if (null != mReferenceQuestions)
            {
                // The last candidate matching either by object identity or by database key is
                // selected; with no match the reference stays off.
                int refIdx = -1;
                foreach (EditTestSuite.QuestionItem qi in mReferenceQuestions)
                {
                    cb_Reference.Items.Add(qi.ID + " " + qi.Question);
                    if ((mQuestion.RefQuestion == qi) ||
						(null != mQuestion.RefQuestionKey) && (mQuestion.RefQuestionKey == qi.Key))
                    {
                        refIdx = cb_Reference.Items.Count - 1;
                    }
                }
                if (-1 != refIdx)
                {
                    c_Reference.Checked = true;
                    cb_Reference.Enabled = true;
                    cb_Reference.SelectedIndex = refIdx;
                }
                else
                {
                    c_Reference.Checked = false;
                    cb_Reference.Enabled = false;
                }
            }
            else
            {
                // With no candidate list, the reference checkbox is disabled and b_Save_Click
                // always clears RefQuestion.
                c_Reference.Checked = false;
                c_Reference.Enabled = false;
                cb_Reference.Enabled = cb_Reference.Items.Count > 0;
            }

            // The order of these Add calls defines the index-to-type mapping that b_Save_Click's
            // switch and Cb_Type_SelectedIndexChanged rely on.
            cb_Type.Items.Clear();
            Add(Tests.EQuestionTypes.eNormal);
            Add(Tests.EQuestionTypes.eNumeric);
            Add(Tests.EQuestionTypes.eFringeVar);
            Add(Tests.EQuestionTypes.eDisqualifier);
            Add(Tests.EQuestionTypes.eExamControl);
            Add(Tests.EQuestionTypes.eExamSDampening);
            Add(Tests.EQuestionTypes.eExamRelevant);
            Add(Tests.EQuestionTypes.eExamSRelevant);
            Add(Tests.EQuestionTypes.eInformational);
            Add(Tests.EQuestionTypes.eIrrelevant);

            // Cached answers are all kept in mResults, but only those not marked deleted are
            // shown. A ListViewItem can belong to just one ListView, so an item is detached from
            // any list it still sits in before it is added here.
            if (null != mQuestion.Results)
            {
                foreach (EditTestSuite.AnswerItem r in mQuestion.Results)
                {
                    mResults.Add(r);
                    if (!r.Deleted)
                    {
                        if (null != r.ListView)
                            r.ListView.Items.Remove(r);
                        lv_Answers.Items.Add(r);
                    }
                }
            }
            else if (null != mQuestion.Key)
            {
                // Only answers not marked deprecated are loaded for an already saved question,
                // each with its audio document's description joined in as AudioDocName.
                string q = "SELECT testanswers.*, documents.Descr AS AudioDocName FROM testanswers LEFT JOIN documents ON testanswers.AudioDoc=documents.PK_Index WHERE testanswers.FK_TestQuestions=@FK_TestQuestions AND testanswers.Deprecated=@Deprecated";
                Query sql = new Query(mConnMgr, q, "testanswers", false);
                sql.AddInputParameter("@FK_TestQuestions", mQuestion.Key);
                sql.AddInputParameter("@Deprecated", false);

                System.Data.DataTable dt = sql.Run();
                sql.Close();
                foreach (DataRow dr in dt.Rows)
                {
                    EditTestSuite.AnswerItem r = new EditTestSuite.AnswerItem(dr);
                    mResults.Add(r);
                    lv_Answers.Items.Add(r);
                }
            }

            // The dependency-type enum value is used directly as the combo index, and b_Save_Click
            // casts the index back.
            cb_DepType.SelectedIndex = (int)(mQuestion.DepType);
            // Selects the first language entry; the handler returns early because mLoading is
            // still true, and the translation set up below is for this entry.
            cb_Lang.SelectedIndex = 0;

			// A question without a key gets a single new translation in the default database
			// language, and switching language stays disabled.
			if (null == mQuestion.Key)
			{
                cb_Lang.Enabled = false;
                mTranslations = new List<CTranslation>();
                mCurrentTranslation = new CNewTranslation(CLang.DefaultDB, t_Question.Text, PrimaryKey.EOwner.eTestQuestion, null, null);
                mTranslations.Add(mCurrentTranslation);
            }
            else
            {
                // Blue text marks a question that already has translations; b_Save_Click later
                // merges this working list into mQuestion.Translations.
                if (mQuestion.HasTranslations(mConnMgr))
                {
                    cb_Lang.ForeColor = Color.Blue;
                    mTranslations = CTranslation.Clone(mQuestion.Translations);
                }
                else
                {
                    mTranslations = new List<CTranslation>();
                }

                LangItem li = cb_Lang.SelectedItem as LangItem;

				// Finds or creates the entry for the selected language and seeds it with the
				// question text now in the text box.
				mCurrentTranslation = CTranslation.FindOrCreateTranslation(mTranslations, li.Lang, PrimaryKey.EOwner.eTestQuestion, mQuestion.Key);
                mCurrentTranslation.Translation = t_Question.Text;
            }

            mLoading = false;
        }

        #endregion

        #region properties

        /// <summary>
        /// The edited question; callers read it after the dialog returns OK.
        /// </summary>
        public EditTestSuite.QuestionItem QuestionItem
        {
            get
            {
                return mQuestion;
            }
        }

        #endregion

        /// <summary>
        /// Appends the display name of one question type and selects it when it matches the
        /// question's own type; a type not offered here leaves no selection.
        /// </summary>
        private void Add(Tests.EQuestionTypes inQType)
        {
            cb_Type.Items.Add(Tests.QuestionTypeName(inQType));
            if (mQuestion.QuestionType == inQType)
                cb_Type.SelectedIndex = cb_Type.Items.Count - 1;
        }

        #region Disposal
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Define_TestQuestion));
			this.label1 = new System.Windows.Forms.Label();
			this.t_Question = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cb_Type = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cb_AddDefAns = new System.Windows.Forms.ComboBox();
			this.b_AnsRemove = new System.Windows.Forms.Button();
			this.b_AnsEdit = new System.Windows.Forms.Button();
			this.b_AnsAdd = new System.Windows.Forms.Button();
			this.lv_Answers = new System.Windows.Forms.ListView();
			this.ch_AnsName = new System.Windows.Forms.ColumnHeader();
			this.ch_AnsFailure = new System.Windows.Forms.ColumnHeader();
			this.ch_AnsDefault = new System.Windows.Forms.ColumnHeader();
			this.label3 = new System.Windows.Forms.Label();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.t_ID = new System.Windows.Forms.TextBox();
			this.t_Ordinal = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.cb_Reference = new System.Windows.Forms.ComboBox();
			this.c_Reference = new System.Windows.Forms.CheckBox();
			this.label8 = new System.Windows.Forms.Label();
			this.cb_DepType = new System.Windows.Forms.ComboBox();
			this.b_EditDeps = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.c_Audio = new System.Windows.Forms.CheckBox();
			this.l_Audio = new System.Windows.Forms.Label();
			this.cb_Lang = new System.Windows.Forms.ComboBox();
			this.label10 = new System.Windows.Forms.Label();
			this.c_ChartsAll = new System.Windows.Forms.CheckBox();
			this.c_Charts1 = new System.Windows.Forms.CheckBox();
			this.c_Charts2 = new System.Windows.Forms.CheckBox();
			this.c_Charts3 = new System.Windows.Forms.CheckBox();
			this.c_Charts4 = new System.Windows.Forms.CheckBox();
			this.lnk_EditOrds = new System.Windows.Forms.LinkLabel();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.t_Unit = new System.Windows.Forms.TextBox();
			this.t_Units = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.cb_Units = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_Question
			// 
			this.t_Question.AcceptsReturn = true;
			resources.ApplyResources(this.t_Question, "t_Question");
			this.t_Question.Name = "t_Question";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cb_Type
			// 
			this.cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Type.Items.AddRange(new object[] {
			resources.GetString("cb_Type.Items"),
			resources.GetString("cb_Type.Items1"),
			resources.GetString("cb_Type.Items2"),
			resources.GetString("cb_Type.Items3"),
			resources.GetString("cb_Type.Items4")});
			resources.ApplyResources(this.cb_Type, "cb_Type");
			this.cb_Type.Name = "cb_Type";
			this.cb_Type.SelectedIndexChanged += new System.EventHandler(this.Cb_Type_SelectedIndexChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// cb_AddDefAns
			// 
			this.cb_AddDefAns.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_AddDefAns.Items.AddRange(new object[] {
			resources.GetString("cb_AddDefAns.Items"),
			resources.GetString("cb_AddDefAns.Items1"),
			resources.GetString("cb_AddDefAns.Items2"),
			resources.GetString("cb_AddDefAns.Items3"),
			resources.GetString("cb_AddDefAns.Items4"),
			resources.GetString("cb_AddDefAns.Items5"),
			resources.GetString("cb_AddDefAns.Items6"),
			resources.GetString("cb_AddDefAns.Items7"),
			resources.GetString("cb_AddDefAns.Items8")});
			resources.ApplyResources(this.cb_AddDefAns, "cb_AddDefAns");
			this.cb_AddDefAns.Name = "cb_AddDefAns";
			this.cb_AddDefAns.SelectedIndexChanged += new System.EventHandler(this.cb_AddDefAns_SelectedIndexChanged);
			// 
			// b_AnsRemove
			// 
			resources.ApplyResources(this.b_AnsRemove, "b_AnsRemove");
			this.b_AnsRemove.Name = "b_AnsRemove";
			this.b_AnsRemove.Click += new System.EventHandler(this.b_AnsRemove_Click);
			// 
			// b_AnsEdit
			// 
			resources.ApplyResources(this.b_AnsEdit, "b_AnsEdit");
			this.b_AnsEdit.Name = "b_AnsEdit";
			this.b_AnsEdit.Click += new System.EventHandler(this.b_AnsEdit_Click);
			// 
			// b_AnsAdd
			// 
			resources.ApplyResources(this.b_AnsAdd, "b_AnsAdd");
			this.b_AnsAdd.Name = "b_AnsAdd";
			this.b_AnsAdd.Click += new System.EventHandler(this.b_AnsAdd_Click);
			// 
			// lv_Answers
			// 
			resources.ApplyResources(this.lv_Answers, "lv_Answers");
			this.lv_Answers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.ch_AnsName,
			this.ch_AnsFailure,
			this.ch_AnsDefault});
			this.lv_Answers.FullRowSelect = true;
			this.lv_Answers.MultiSelect = false;
			this.lv_Answers.Name = "lv_Answers";
			this.lv_Answers.UseCompatibleStateImageBehavior = false;
			this.lv_Answers.View = System.Windows.Forms.View.Details;
			this.lv_Answers.DoubleClick += new System.EventHandler(this.lv_Answers_DoubleClick);
			// 
			// ch_AnsName
			// 
			resources.ApplyResources(this.ch_AnsName, "ch_AnsName");
			// 
			// ch_AnsFailure
			// 
			resources.ApplyResources(this.ch_AnsFailure, "ch_AnsFailure");
			// 
			// ch_AnsDefault
			// 
			resources.ApplyResources(this.ch_AnsDefault, "ch_AnsDefault");
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// t_ID
			// 
			resources.ApplyResources(this.t_ID, "t_ID");
			this.t_ID.Name = "t_ID";
			this.t_ID.TextChanged += new System.EventHandler(this.t_ID_TextChanged);
			// 
			// t_Ordinal
			// 
			resources.ApplyResources(this.t_Ordinal, "t_Ordinal");
			this.t_Ordinal.Name = "t_Ordinal";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// cb_Reference
			// 
			this.cb_Reference.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cb_Reference, "cb_Reference");
			this.cb_Reference.Name = "cb_Reference";
			// 
			// c_Reference
			// 
			resources.ApplyResources(this.c_Reference, "c_Reference");
			this.c_Reference.Name = "c_Reference";
			this.c_Reference.UseVisualStyleBackColor = true;
			this.c_Reference.CheckedChanged += new System.EventHandler(this.c_Reference_CheckedChanged);
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// cb_DepType
			// 
			this.cb_DepType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_DepType.Items.AddRange(new object[] {
			resources.GetString("cb_DepType.Items"),
			resources.GetString("cb_DepType.Items1"),
			resources.GetString("cb_DepType.Items2")});
			resources.ApplyResources(this.cb_DepType, "cb_DepType");
			this.cb_DepType.Name = "cb_DepType";
			// 
			// b_EditDeps
			// 
			resources.ApplyResources(this.b_EditDeps, "b_EditDeps");
			this.b_EditDeps.Name = "b_EditDeps";
			this.b_EditDeps.Click += new System.EventHandler(this.b_EditDeps_Click);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// c_Audio
			// 
			resources.ApplyResources(this.c_Audio, "c_Audio");
			this.c_Audio.Name = "c_Audio";
			this.c_Audio.UseVisualStyleBackColor = true;
			this.c_Audio.CheckedChanged += new System.EventHandler(this.c_Audio_CheckedChanged);
			// 
			// l_Audio
			// 
			resources.ApplyResources(this.l_Audio, "l_Audio");
			this.l_Audio.Name = "l_Audio";
			// 
			// cb_Lang
			// 
			this.cb_Lang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Lang.Items.AddRange(new object[] {
			resources.GetString("cb_Lang.Items"),
			resources.GetString("cb_Lang.Items1")});
			resources.ApplyResources(this.cb_Lang, "cb_Lang");
			this.cb_Lang.Name = "cb_Lang";
			this.cb_Lang.SelectedIndexChanged += new System.EventHandler(this.cb_Lang_SelectedIndexChanged);
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// c_ChartsAll
			// 
			resources.ApplyResources(this.c_ChartsAll, "c_ChartsAll");
			this.c_ChartsAll.Name = "c_ChartsAll";
			this.c_ChartsAll.UseVisualStyleBackColor = true;
			this.c_ChartsAll.CheckedChanged += new System.EventHandler(this.c_ChartsAll_CheckedChanged);
			// 
			// c_Charts1
			// 
			resources.ApplyResources(this.c_Charts1, "c_Charts1");
			this.c_Charts1.Name = "c_Charts1";
			this.c_Charts1.UseVisualStyleBackColor = true;
			this.c_Charts1.CheckedChanged += new System.EventHandler(this.c_Charts1_CheckedChanged);
			// 
			// c_Charts2
			// 
			resources.ApplyResources(this.c_Charts2, "c_Charts2");
			this.c_Charts2.Name = "c_Charts2";
			this.c_Charts2.UseVisualStyleBackColor = true;
			this.c_Charts2.CheckedChanged += new System.EventHandler(this.c_Charts2_CheckedChanged);
			// 
			// c_Charts3
			// 
			resources.ApplyResources(this.c_Charts3, "c_Charts3");
			this.c_Charts3.Name = "c_Charts3";
			this.c_Charts3.UseVisualStyleBackColor = true;
			this.c_Charts3.CheckedChanged += new System.EventHandler(this.c_Charts3_CheckedChanged);
			// 
			// c_Charts4
			// 
			resources.ApplyResources(this.c_Charts4, "c_Charts4");
			this.c_Charts4.Name = "c_Charts4";
			this.c_Charts4.UseVisualStyleBackColor = true;
			this.c_Charts4.CheckedChanged += new System.EventHandler(this.c_Charts4_CheckedChanged);
			// 
			// lnk_EditOrds
			// 
			resources.ApplyResources(this.lnk_EditOrds, "lnk_EditOrds");
			this.lnk_EditOrds.Name = "lnk_EditOrds";
			this.lnk_EditOrds.TabStop = true;
			this.lnk_EditOrds.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnk_EditOrds_LinkClicked);
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// t_Unit
			// 
			resources.ApplyResources(this.t_Unit, "t_Unit");
			this.t_Unit.Name = "t_Unit";
			// 
			// t_Units
			// 
			resources.ApplyResources(this.t_Units, "t_Units");
			this.t_Units.Name = "t_Units";
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// cb_Units
			// 
			this.cb_Units.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Units.Items.AddRange(new object[] {
			resources.GetString("cb_Units.Items"),
			resources.GetString("cb_Units.Items1"),
			resources.GetString("cb_Units.Items2"),
			resources.GetString("cb_Units.Items3"),
			resources.GetString("cb_Units.Items4")});
			resources.ApplyResources(this.cb_Units, "cb_Units");
			this.cb_Units.Name = "cb_Units";
			this.cb_Units.SelectedIndexChanged += new System.EventHandler(this.Cb_Units_SelectedIndexChanged);
			// 
			// Define_TestQuestion
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.cb_Units);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.t_Units);
			this.Controls.Add(this.t_Unit);
			this.Controls.Add(this.label12);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.lnk_EditOrds);
			this.Controls.Add(this.c_Charts4);
			this.Controls.Add(this.c_Charts3);
			this.Controls.Add(this.c_Charts2);
			this.Controls.Add(this.c_Charts1);
			this.Controls.Add(this.c_ChartsAll);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.cb_Lang);
			this.Controls.Add(this.l_Audio);
			this.Controls.Add(this.c_Audio);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.b_EditDeps);
			this.Controls.Add(this.cb_DepType);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.c_Reference);
			this.Controls.Add(this.cb_Reference);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.t_Ordinal);
			this.Controls.Add(this.t_ID);
			this.Controls.Add(this.t_Question);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cb_AddDefAns);
			this.Controls.Add(this.b_AnsRemove);
			this.Controls.Add(this.b_AnsEdit);
			this.Controls.Add(this.b_AnsAdd);
			this.Controls.Add(this.lv_Answers);
			this.Controls.Add(this.cb_Type);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Define_TestQuestion";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
        #endregion

        #region properties

        /// <summary>
        /// Language of the selected LangItem, used for answer dialogs and for translating preset
        /// answers.
        /// </summary>
        private CLang CurrentLang
        {
            get
            {
                return (cb_Lang.SelectedItem as LangItem).Lang;
            }
        }
        #endregion

        #region event handling

        #region Answeres management

        /// <summary>
        /// Starts from a blank passing answer; it is added to the list and to mResults only when
        /// Define_TestResult is not cancelled.
        /// </summary>
        private void b_AnsAdd_Click(object sender, System.EventArgs e)
        {
			DialogResult dr;
			EditTestSuite.AnswerItem ai = new EditTestSuite.AnswerItem(
                "", Tests.EFailureCode.ePass, false, null, "", false);

			Define_TestResult dtr = new Define_TestResult(mConnMgr, ai, CurrentLang);
			dr = dtr.ShowDialog(this);
			if (dr == DialogResult.Cancel)
				return;

			lv_Answers.Items.Add(ai);
			mResults.Add(ai);
        }

        /// <summary>
        /// The selected AnswerItem object itself is passed to Define_TestResult and the dialog
        /// result is not examined, so the list keeps the same item whether or not the dialog
        /// changed it.
        /// </summary>
        private void DoEditAnswer()
        {
            if (0 == lv_Answers.SelectedItems.Count)
                return;

			DialogResult dr;
			EditTestSuite.AnswerItem ai = (EditTestSuite.AnswerItem)(lv_Answers.SelectedItems[0]);

            Define_TestResult dtr = new Define_TestResult(mConnMgr, ai, CurrentLang);
            dr = dtr.ShowDialog(this);
        }


        private void b_AnsEdit_Click(object sender, System.EventArgs e)
        {
            DoEditAnswer();
		}

        private void lv_Answers_DoubleClick(object sender, System.EventArgs e)
        {
            DoEditAnswer();
        }

        /// <summary>
        /// Removal only flags the item and paints it red; it stays in the list and in mResults, and
        /// b_Save_Click drops only items that are both new and deleted.
        /// </summary>
        private void b_AnsRemove_Click(object sender, System.EventArgs e)
        {
            if (0 == lv_Answers.SelectedItems.Count)
                return;

			EditTestSuite.AnswerItem ai = (EditTestSuite.AnswerItem)(lv_Answers.SelectedItems[0]);

			ai.Deleted = true;
			ai.ForeColor = Color.Red;
		}

        /// <summary>
        /// Detaches the item from any other ListView before adding it, since a ListViewItem can
        /// belong to only one list.
        /// </summary>
        private void Add(EditTestSuite.AnswerItem inItem)
        {
            if (null != inItem.ListView)
                inItem.ListView.Items.Remove(inItem);
            lv_Answers.Items.Add(inItem);
            mResults.Add(inItem);
        }

        /// <summary>
        /// The answer text is first translated into the default database language when that differs
        /// from CLang.DefaultCode. When inTranslate is set, a translation into inLang is attached
        /// as well; a null translator result is simply skipped.
        /// </summary>
        private void Add(string inText, Tests.EFailureCode inFC, bool inDefault, bool inTranslate, CLang inLang, bool inInternal = false)
        {
			// always save these to the default lang first.
			if (CLang.DefaultCode != CLang.DefaultDB)
			{
                CTranslation ct = CTranslator.Translate(mConnMgr, PrimaryKey.EOwner.eTestAnswers, inText, CLang.DefaultDB, null);
                if (null != ct)
                    inText = ct.Translation;
			}

            var a = new EditTestSuite.AnswerItem(
                inText, inFC, inDefault, inInternal);

			if (inTranslate)
            {
                CTranslation ct = CTranslator.Translate(mConnMgr, PrimaryKey.EOwner.eTestAnswers, inText, inLang, null);
                if (null != ct)
                    a.Translations.Add(ct);
			}

            Add(a);
		}

        /// <summary>
        /// Each choice appends a preset set of answers without removing existing ones, translating
        /// them when the current language is not the default code. Example: index 2 adds "Yes" as a
        /// failure and "No" as the passing default. Index 8 matches index 7 but also sets the
        /// internal flag.
        /// </summary>
        private void cb_AddDefAns_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            var l = CurrentLang;
            bool translate = CLang.DefaultCode != l;

            switch (cb_AddDefAns.SelectedIndex)
            {
                case 0:
                    Add("Pass", Tests.EFailureCode.ePass, true, translate, l);
                    Add("Fail", Tests.EFailureCode.eFail, false, translate, l);
                    break;
                case 1:
                    Add("Yes", Tests.EFailureCode.ePass, true, translate, l);
                    Add("No", Tests.EFailureCode.eFail, false, translate, l);
                    break;
                case 2:
                    Add("Yes", Tests.EFailureCode.eFail, false, translate, l);
                    Add("No", Tests.EFailureCode.ePass, true, translate, l);
                    break;

                case 3:
                    Add("No", Tests.EFailureCode.ePass, false, translate, l);
                    Add("Yes, today", Tests.EFailureCode.eFail, false, translate, l);
                    Add("Yes, within the last week", Tests.EFailureCode.eFail, false, translate, l);
                    Add("Yes, within the last 12 months", Tests.EFailureCode.eFail, false, translate, l);
                    Add("Yes, more than 12 months ago", Tests.EFailureCode.eFail, false, translate, l);
                    break;

                case 4:
                    Add("No", Tests.EFailureCode.ePass, false, translate, l);
                    Add("Yes, today", Tests.EFailureCode.eFail, false, translate, l);
                    Add("Yes, within the last week", Tests.EFailureCode.eFail, false, translate, l);
                    Add("Yes, within the last 6 months", Tests.EFailureCode.eFail, false, translate, l);
                    Add("Yes, within the last 6-12 months", Tests.EFailureCode.eFail, false, translate, l);
                    break;

                case 5:
                    Add("No", Tests.EFailureCode.ePass, false, translate, l);
                    Add("Yes, within the last week", Tests.EFailureCode.eFail, false, translate, l);
                    Add("Yes, within the last month", Tests.EFailureCode.eFail, false, translate, l);
                    Add("Yes, within the last 12 months", Tests.EFailureCode.eFail, false, translate, l);
                    Add("Yes, more than 12 months ago", Tests.EFailureCode.eFail, false, translate, l);
                    break;

                case 6:
                    Add("None", Tests.EFailureCode.ePass, true, translate, l);
                    Add("One", Tests.EFailureCode.eFail, false, translate, l);
                    Add("Two", Tests.EFailureCode.eFail, false, translate, l);
                    Add("Three", Tests.EFailureCode.eFail, false, translate, l);
                    Add("More than three (list total number below)", Tests.EFailureCode.eFail, false, translate, l);
                    break;

                case 7:
                    Add("Not Applicable", Tests.EFailureCode.eNotApplicable, true, translate, l);
                    break;

                case 8:
                    Add("Not Applicable", Tests.EFailureCode.eNotApplicable, true, translate, l, true);
                    break;
            }
        }

        #endregion

        #region OK, Cancel
        private void b_Save_Click(object sender, System.EventArgs e)
        {
			try
			{
                // Spaces are removed before splitting on commas: "5, 7,9" gives Ordinal 5 and
                // Ordinals {7, 9}, and "5" alone sets Ordinals to null. Any part that is not an
                // integer, including empty text, throws and shows the message below.
                char[] delims = { ',' };
                string[] oa = t_Ordinal.Text.Replace(" ", "").Split(delims);
                if (1 == oa.Length)
                    mQuestion.Ordinals = null;
                else
                    mQuestion.Ordinals = new int[oa.Length - 1];
                for (int i = 0; i < oa.Length; i++)
                {
                    if (0 == i)
                        mQuestion.Ordinal = Int32.Parse(oa[i]);
                    else
                        mQuestion.Ordinals[i-1] = Int32.Parse(oa[i]);
                }
            }
			catch
			{
                MessageBox.Show(this, "The Ordinal value must be a valid integer.  Please correct and try saving again.");
				return;
			}

            // Flushes the text box into the current translation so the loop below sees the latest
            // edit.
            UpdateTranslation();
            // Only changed or new entries are merged. Text in the default database language
            // becomes the question text. For other languages, a missing entry with text is added,
            // an existing entry emptied to "" is marked deleted, and otherwise the existing text
            // is updated.
            foreach (CTranslation t in mTranslations)
            {
                if (t.Changed || t.New)
                {
                    if (t.Language == CLang.DefaultDB)
                    {
                        mQuestion.Question = t.Translation;
                    }
					else
					{
                        var etrans = CTranslation.FindTranslation(mQuestion.Translations, t.Language);
                        if (null == etrans)
                        {
                            if (t.Translation.Length > 0)
                                mQuestion.Translations.Add(t);
                        }
                        else
                        {
                            if (0 == t.Translation.Length)
                                etrans.Deleted = true;
                            else
                                etrans.Translation = t.Translation;
                        }
					}
                }
			}

			mQuestion.ID = t_ID.Text;

			// reference this to the db, not to the underlying menu ...
			switch (cb_Type.SelectedIndex)
			{
				case 0:
					mQuestion.QuestionType = Tests.EQuestionTypes.eNormal;
					break;
				case 1:
					mQuestion.QuestionType = Tests.EQuestionTypes.eNumeric;
					break;
				case 2:
					mQuestion.QuestionType = Tests.EQuestionTypes.eFringeVar;
					break;
				case 3:
					mQuestion.QuestionType = Tests.EQuestionTypes.eDisqualifier;
					break;
				case 4:
					mQuestion.QuestionType = Tests.EQuestionTypes.eExamControl;
					break;
				case 5:
					mQuestion.QuestionType = Tests.EQuestionTypes.eExamSDampening;
					break;
				case 6:
					mQuestion.QuestionType = Tests.EQuestionTypes.eExamRelevant;
					break;
                case 7:
                    mQuestion.QuestionType = Tests.EQuestionTypes.eExamSRelevant;
                    break;
				case 8:
					mQuestion.QuestionType = Tests.EQuestionTypes.eInformational;
					break;
                case 9:
                    mQuestion.QuestionType = Tests.EQuestionTypes.eIrrelevant;
                    break;
            }

            // With only "all" ticked, no bit is set, so 0 is stored; for example, ticking boxes 2
            // and 4 stores 2 | 8 = 10.
            int charts = 0;
			if (c_Charts1.Checked) charts |= 1;
			if (c_Charts2.Checked) charts |= 2;
			if (c_Charts3.Checked) charts |= 4;
			if (c_Charts4.Checked) charts |= 8;
			mQuestion.Charts = charts;

            mQuestion.DepType = (Tests.ETestDepTypes)(cb_DepType.SelectedIndex);

            // The audio key is kept only while the box is checked, but the document name is stored
            // either way.
            mQuestion.AudioDoc = c_Audio.Checked ? mAudioDocumentKey : null;
            mQuestion.AudioDocName = mAudioDocumentName;
            // Empty unit texts are stored as null rather than as empty strings.
            mQuestion.Unit = t_Unit.Text.Length == 0 ? null : t_Unit.Text;
            mQuestion.Units = t_Units.Text.Length == 0 ? null : t_Units.Text;

            switch (cb_Units.SelectedIndex)
            {
                case 0:
                    mQuestion.UnitType = Tests.EQuestionUnitType.eUndefined;
                    break;
                case 1:
                    mQuestion.UnitType = Tests.EQuestionUnitType.eCustom;
                    break;
                case 2:
                    mQuestion.UnitType = Tests.EQuestionUnitType.eDays;
                    break;
                case 3:
                    mQuestion.UnitType = Tests.EQuestionUnitType.eMonths;
                    break;
                case 4:
                    mQuestion.UnitType = Tests.EQuestionUnitType.eYears;
                    break;

                default:
                    break;
            }

            mQuestion.UpdateItems();

            // The combo index selects from mReferenceQuestions, which relies on the two having the
            // same order as filled in LoadData.
            if (!c_Reference.Checked || -1 == cb_Reference.SelectedIndex || null == mReferenceQuestions)
                mQuestion.RefQuestion = null;
            else
                mQuestion.RefQuestion = (EditTestSuite.QuestionItem)mReferenceQuestions[cb_Reference.SelectedIndex];

            // Clearing the list view releases every item, so a later LoadData can add the same
            // items to a new dialog's list. The question's answers are then rebuilt from mResults,
            // keeping deleted existing answers with their Deleted flag set.
            lv_Answers.Items.Clear();
            if (null != mQuestion.Results)
                mQuestion.Results.Clear();
            foreach (EditTestSuite.AnswerItem ai in mResults)
            {
                if (!ai.New || !ai.Deleted) // if it is new and deleted it is just going into the trash, not adding it.
                    mQuestion.Add(ai);
            }
            DialogResult = DialogResult.OK;
			Close();
		}

        /// <summary>
        /// A numeric ID is copied to the ordinal: "12" sets t_Ordinal to "12", which also drops any
        /// extra ordinals. Text like "12a" fails Int32.Parse, and empty text makes Char.IsDigit
        /// throw; both exceptions are swallowed, so t_Ordinal stays unchanged.
        /// </summary>
        private void t_ID_TextChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (!Char.IsDigit(t_ID.Text, 0))
                    return;
                int i = Int32.Parse(t_ID.Text);
                t_Ordinal.Text = i.ToString();
            }
            catch
            {
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// The reference combo is usable only while the checkbox is ticked; b_Save_Click also
        /// ignores the combo when the box is clear.
        /// </summary>
        private void c_Reference_CheckedChanged(object sender, System.EventArgs e)
        {
            cb_Reference.Enabled = c_Reference.Checked;
        }

        #region Audio reference
        /// <summary>
        /// Unchecking only hides the label and keeps the key, which b_Save_Click then drops.
        /// Checking opens the document picker; cancelling unticks the box, which re-enters this
        /// handler and hides the label. Closing without a selection clears the key and name.
        /// </summary>
        private void c_Audio_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            if (!c_Audio.Checked)
            {
                l_Audio.Visible = false;
                return;
            }

            l_Audio.Visible = true;

            Documents dlg = new Documents(mConnMgr, PrimaryKey.EOwner.eTestQuestion, "Audio Files");
            dlg.AllowSelect = true;

            dlg.SelectedDocumentKey = mAudioDocumentKey;
            if (DialogResult.Cancel == dlg.ShowDialog(this))
            {
                c_Audio.Checked = false;
                return;
            }

            PKListItem pki = dlg.SelectedDocument;
            if (null == pki)
            {
                c_Audio.Checked = false;
                mAudioDocumentKey = null;
                l_Audio.Text = "";
            }
            else
            {
                c_Audio.Checked = true;

                mAudioDocumentKey = pki.Key;
                l_Audio.Text = pki.SubItems[1].Text;
            }
        }
        #endregion

        /// <summary>
        /// Dependencies refer to the question's database key, so they can be edited only for a
        /// question that has already been saved.
        /// </summary>
        private void b_EditDeps_Click(object sender, System.EventArgs e)
        {
            if (mQuestion.Key == null)
            {
                MessageBox.Show(this, "This question has not yet been saved.  Please finish entering all questions, save the exam, and then open the exam and select the dependencies.", "Question not saved");
                return;

            }
            EditQuestionDeps dlg = new EditQuestionDeps(mConnMgr, mQuestion.Key);
            dlg.ShowDialog(this);
        }

        /// <summary>
        /// Writes the text box into the current translation only when the two strings compare
        /// unequal; when there is no current translation it does nothing.
        /// </summary>
        private void UpdateTranslation()
        {
            if (null == mCurrentTranslation)
                return;

            if (mCurrentTranslation.Translation.CompareTo(t_Question.Text) != 0)
            {
                mCurrentTranslation.Translation = t_Question.Text;
            }
        }

        /// <summary>
        /// Switching language first stores the shown text in the old entry, then finds or creates
        /// the entry for the new language and shows its text. Picking the language already shown
        /// does nothing.
        /// </summary>
        private void cb_Lang_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mLoading)
                return;

            LangItem li = cb_Lang.SelectedItem as LangItem;
            if (null == li)
                return;

            CLang l = li.Lang;
            if (null != mCurrentTranslation)
            {
                if (l == mCurrentTranslation.Language)
                    return;
            }

            UpdateTranslation();

            if (null != mQuestion)
            {
                mCurrentTranslation = CTranslation.FindOrCreateTranslation(mTranslations, l, PrimaryKey.EOwner.eTestQuestion, mQuestion.Key);
                t_Question.Text = mCurrentTranslation.Translation;
            }

            cb_Lang.ForeColor = Color.Blue;
        }

        /// <summary>
        /// Ticking "all" clears the four individual boxes, and ticking any individual box clears
        /// "all"; an unticked set still saves as mask 0.
        /// </summary>
        private void c_ChartsAll_CheckedChanged(object sender, EventArgs e)
        {
			if (c_ChartsAll.Checked)
			{
				c_Charts4.Checked = c_Charts3.Checked = c_Charts2.Checked = c_Charts1.Checked = false;
			}
		}

        private void c_Charts1_CheckedChanged(object sender, EventArgs e)
        {
            c_ChartsAll.Checked = false;
		}

        private void c_Charts2_CheckedChanged(object sender, EventArgs e)
        {
            c_ChartsAll.Checked = false;
        }

        private void c_Charts3_CheckedChanged(object sender, EventArgs e)
        {
            c_ChartsAll.Checked = false;
        }

        private void c_Charts4_CheckedChanged(object sender, EventArgs e)
        {
            c_ChartsAll.Checked = false;
        }

        /// <summary>
        /// Lets the user edit the full comma-separated ordinal list in a larger prompt;
        /// b_Save_Click parses the result.
        /// </summary>
        private void lnk_EditOrds_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
			GetString dlg = new GetString(GetString.EButtonStyle.eOKCancel, "Edit Ordinals", "Enter the comma separated list of ordinals:", t_Ordinal.Text);
			if (DialogResult.Cancel == dlg.ShowDialog(this))
				return;

			t_Ordinal.Text = dlg.String;
		}

		/// <summary>
		/// Index 1 is eNumeric by LoadData's Add order, and only that type enables the unit boxes.
		/// Indexes 0 to 3 allow multi-line question text. Cb_Units_SelectedIndexChanged also
		/// toggles the unit boxes, so the last handler to run decides their state.
		/// </summary>
		private void Cb_Type_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ((1 == cb_Type.SelectedIndex))
            {
				t_Unit.Enabled = true;
				t_Units.Enabled = true;
            }
			else
            {
				t_Unit.Enabled = false;
				t_Units.Enabled = false;
            }
			t_Question.AcceptsReturn = 3 >= cb_Type.SelectedIndex;
		}

        /// <summary>
        /// Index 1 is the custom unit type, the only choice that enables free-text unit names.
        /// </summary>
        private void Cb_Units_SelectedIndexChanged(object sender, EventArgs e)
        {
            var b = (1 == cb_Units.SelectedIndex);
            t_Unit.Enabled = b;
            t_Units.Enabled = b;
        }
    }
}
