/*
 * Edits one test type record and the data hanging off it: general fields, links to sub-tests,
 * answers, questions with their own answers, fringe types and requirements. The constructors
 * either load an existing record through LoadData or set up an empty form through PrepareForNew,
 * leaving mTestTypeKey null. Edits are kept in memory on the list view rows, the nested PKListItem
 * subclasses, through their New, Deleted and Changed flags, and nothing is written until
 * b_Save_Click. Saving runs SaveGeneral first so that a new record gets its key, and every later
 * step uses that key as its foreign key. Removed answers and questions are marked Deprecated
 * rather than deleted, while removed sub-test links are deleted outright.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// Dialog form whose fields hold the keys being edited. mTestTypeKey is null for a new record
    /// until SaveGeneral assigns it. mLoading keeps the checkbox handlers quiet while LoadGeneral
    /// fills the controls.
    /// </summary>
    public class EditTestSuite : System.Windows.Forms.Form
    {
        #region SubClasses
        /// <summary>
        /// One row of lv_SubTests standing for a testdeps link. SaveSubTests uses Key to address
        /// the testdeps row and TestType as the SubTest value it inserts. The row shows the linked
        /// test's name, description and type name.
        /// </summary>
        private class SubTestItem : PKListItem
        {
            private string                      mName;
            private string                      mDescr;
            private Tests.ETestTypes            mTestType;
            private PrimaryKey                  mTestTypeKey;
            private bool                        mUseCBSV;
            private bool                        mUseSDN;


            /// <summary>
            /// Builds the row from one result row of LoadSubTests' join, so the "SubTest" column
            /// supplies the linked testtypes key.
            /// </summary>
            public SubTestItem(DataRow inRow) : base(inRow)
            {
                mName = inRow["Name"] as string;
                mDescr = inRow["Descr"] as string;
                // A null description becomes "" so the description column shows blank.
                if (mDescr == null)
                    mDescr = "";
                // The column comes back boxed as a long, and unboxing needs that exact type, so it
                // is unboxed to long, narrowed to int, then cast to the enum.
                mTestType = (Tests.ETestTypes)(int)(long)inRow["Type"];
                // The "SubTest" column of the join holds the key of the linked testtypes row,
                // which becomes TestType.
                mTestTypeKey = new PrimaryKey(inRow, "SubTest", PrimaryKey.EOwner.eUnknown);
                // UseCBSV and UseSDN fall back to false when the row lacks a usable value.
                mUseCBSV = Query.ExtractBool(inRow, "UseCBSV", false);
                mUseSDN = Query.ExtractBool(inRow, "UseSDN", false);
                UpdateItems();
            }

            /// <summary>
            /// Builds a row for a test picked or created in this session by reading its testtypes
            /// row by key. The item gets a null key of its own, so it has no testdeps row until
            /// SaveSubTests inserts one.
            /// </summary>
            public SubTestItem(ConnMgr inConnMgr, PrimaryKey inTestTypeKey) : base((PrimaryKey)null)
            {
                string theSQL = "SELECT Name,Descr,Type,UseCBSV,UseSDN FROM testtypes WHERE " + PrimaryKey.WhereClause;
                Query sel = new Query(inConnMgr, theSQL, "testtypes", false);
                // Binds inTestTypeKey to the parameters that PrimaryKey.WhereClause names.
                inTestTypeKey.AddWhereParms(sel);
                DataTable table = sel.Run();
                sel.Close();
                // An empty result makes Rows[0] throw, so the key must name an existing testtypes
                // row.
                DataRow row = table.Rows[0];
                mName = row["Name"] as string;
                mDescr = row["Descr"] as string;
                mTestType = (Tests.ETestTypes)(int)(long)row["Type"];
                mUseCBSV = Query.ExtractBool(row, "UseCBSV", false);
                mUseSDN = Query.ExtractBool(row, "UseSDN", false);
                // TestType is taken from the argument itself rather than from the row just read.
                mTestTypeKey = inTestTypeKey;
                UpdateItems();
            }

            public PrimaryKey TestType
                                                    { get { return mTestTypeKey; } }

            /// <summary>
            /// Puts the name in the main text, then the description and the type name in the two
            /// subitems, matching the Descr and Type columns of lv_SubTests.
            /// </summary>
            public override void UpdateItems()
            {
                string[] s = new string[2];
                s[0] = mDescr;
                s[1] = Tests.TypeName(mTestType);
                SetItems(mName, s);
            }
        }

        /// <summary>
        /// One possible result of the whole test, or of a single question when held in
        /// QuestionItem.Results. Most setters set Changed so that SaveOneAnswer issues an UPDATE.
        /// The InstCode and AudioDocName setters do not set it.
        /// </summary>
        public class AnswerItem : PKListItem
        {
            private string                      mDescr;
            private Tests.EFailureCode          mFailure;
            /// <summary>
            /// Defaults to eNoInstCode, so answers built without an inst code show only the failure
            /// code.
            /// </summary>
            private Tests.EInstCode             mInstCode = Tests.EInstCode.eNoInstCode;
            private bool                        mDefault;
            private bool                        mInternal;
            /// <summary>
            /// A null score means that bound is absent. UpdateItems shows whichever bounds are set.
            /// </summary>
            private float?                      mMinScore;
            private float?                      mMaxScore;
            private PrimaryKey                  mAudioDoc;
            private string                      mAudioDocName;
            /// <summary>
            /// Null until loaded, or until Translations creates an empty list on first access.
            /// </summary>
            private List<CTranslation>          mTranslations;
            /// <summary>
            /// Records that a load was tried, so HasTranslations queries at most once even when the
            /// load returned null or an empty list.
            /// </summary>
            private bool                        mLoadedTranslations;

            /// <summary>
            /// Builds from a row of LoadAnswers, where Failure is a byte and InstCode an int.
            /// Unboxing needs those exact types.
            /// </summary>
            public AnswerItem(DataRow inRow) : base(inRow)
            {
                mDescr = inRow["Descr"] as string;
                // When Failure is null, mFailure keeps the enum's zero value.
                if (!inRow.IsNull("Failure"))
                    mFailure = (Tests.EFailureCode)(byte)inRow["Failure"];
                mDefault = Query.ExtractBool(inRow, "Default", false);
                mInternal = Query.ExtractBool(inRow, "Internal", false);
                mInstCode = (Tests.EInstCode)(int)inRow["InstCode"];
                // AudioDocName is only read when a document is linked. Otherwise mAudioDocName
                // stays null.
                if (!inRow.IsNull("AudioDoc"))
                {
                    mAudioDoc = new PrimaryKey(inRow, "AudioDoc", PrimaryKey.EOwner.eUnknown);
                    mAudioDocName = inRow["AudioDocName"] as string;
                }
                // MinScore and MaxScore must come back as single-precision floats for these
                // unboxing casts to work.
                if (!inRow.IsNull("MinScore"))
                    mMinScore = (float)inRow["MinScore"];
                if (!inRow.IsNull("MaxScore"))
                    mMaxScore = (float)inRow["MaxScore"];
                UpdateItems();
            }

            /// <summary>
            /// Copies the fields and shares the same Key, so both objects address the same
            /// testanswers row. Translations are not copied, and because the load flag starts
            /// false, the copy loads them again on demand.
            /// </summary>
            public AnswerItem(AnswerItem inAnswer) : base(inAnswer.Key)
            {
                mDescr = inAnswer.mDescr;
                mFailure = inAnswer.mFailure;
                mDefault = inAnswer.mDefault;
                mInternal = inAnswer.mInternal;
                mInstCode = inAnswer.mInstCode;
                mAudioDoc = inAnswer.mAudioDoc;
                mAudioDocName = inAnswer.mAudioDocName;
                mMinScore = inAnswer.mMinScore;
                mMaxScore = inAnswer.mMaxScore;
                UpdateItems();
            }

            /// <summary>
            /// New, unsaved answer with no audio document and no inst code. The document name is
            /// set to "" instead of null.
            /// </summary>
            public AnswerItem(
                string                  inDescr,
                Tests.EFailureCode      inFailure,
                bool                    inDefault,
                bool                    inInternal = false) : base((PrimaryKey)null)
            {
                mDescr = inDescr;
                mFailure = inFailure;
                mDefault = inDefault;
                mInternal = inInternal;
                mAudioDoc = null;
                mAudioDocName = "";
                UpdateItems();
            }

            /// <summary>
            /// New, unsaved answer linked to an audio document, with the default inst code.
            /// </summary>
            public AnswerItem(
                string                  inDescr,
                Tests.EFailureCode      inFailure,
                bool                    inDefault,
                PrimaryKey              inAudioDoc,
                string                  inAudioDocName,
                bool                    inInternal = false) : base((PrimaryKey)null)
            {
                mDescr = inDescr;
                mFailure = inFailure;
                mDefault = inDefault;
                mInternal = inInternal;
                mAudioDoc = inAudioDoc;
                mAudioDocName = inAudioDocName;
                UpdateItems();
            }

            /// <summary>
            /// New, unsaved answer with an inst code. The preset "Standard Deception Analysis" set
            /// in cb_AddDefAns_SelectedIndexChanged uses this overload.
            /// </summary>
            public AnswerItem(
                string                  inDescr, 
                Tests.EFailureCode      inFailure,
                bool                    inDefault,
                Tests.EInstCode         inInstCode,
                bool                    inInternal = false) : base((PrimaryKey)null)
            {
                mDescr = inDescr;
                mFailure = inFailure;
                mDefault = inDefault;
                mInternal = inInternal;
                mInstCode = inInstCode;
                mAudioDoc = null;
                mAudioDocName = "";
                UpdateItems();
            }

            /// <summary>
            /// New, unsaved answer with both an inst code and an audio document.
            /// </summary>
            public AnswerItem(
                string                  inDescr, 
                Tests.EFailureCode      inFailure,
                bool                    inDefault,
                Tests.EInstCode         inInstCode,
                PrimaryKey              inAudioDoc,
                string                  inAudioDocName,
                bool                    inInternal = false) : base((PrimaryKey)null)
            {
                mDescr = inDescr;
                mFailure = inFailure;
                mDefault = inDefault;
                mInternal = inInternal;
                mInstCode = inInstCode;
                mAudioDoc = inAudioDoc;
                mAudioDocName = inAudioDocName;
                UpdateItems();
            }

            /// <summary>
            /// Each of these setters sets Changed so that a saved row gets rewritten.
            /// </summary>
            public string Descr                 { get { return mDescr; } set { mDescr = value; Changed = true; } }
            public Tests.EFailureCode Failure   { get { return mFailure; } set { mFailure = value; Changed = true; } }
            public bool Default                 { get { return mDefault; } set { mDefault = value; Changed = true; } }
            public bool Internal                { get { return mInternal; } set { mInternal = value; Changed = true; } }
            /// <summary>
            /// Unlike its neighbours, this setter leaves Changed alone.
            /// </summary>
            public Tests.EInstCode InstCode     { get { return mInstCode; } set { mInstCode = value; } }
            public PrimaryKey AudioDoc          { get { return mAudioDoc; } set { mAudioDoc = value; Changed = true; } }
            public string AudioDocName         { get { return mAudioDocName; } set { mAudioDocName = value; } }
            public float? MinScore              { get { return mMinScore; } set { mMinScore = value; Changed = true; } }
            public float? MaxScore              { get { return mMaxScore; } set { mMaxScore = value; Changed = true; } }

            /// <summary>
            /// Returns false at once for an answer without a key, with no query. Otherwise it loads
            /// the translations on the first call and reports true only for a non-null, non-empty
            /// list.
            /// </summary>
            public bool HasTranslations(ConnMgr inConnMgr)
            {
                if (Key == (PrimaryKey)null)
                    return false;
                if (!mLoadedTranslations)
                    LoadTranslations(inConnMgr);
                if (mTranslations != null && mTranslations.Count > 0)
                    return true;
                return false;
            }

            /// <summary>
            /// Replaces whatever list is held with the translations stored for this answer's key
            /// under the eTestAnswers owner.
            /// </summary>
            public void LoadTranslations(ConnMgr inConnMgr)
            {
                mTranslations = CTranslator.LoadTranslations(inConnMgr, PrimaryKey.EOwner.eTestAnswers, Key);
                mLoadedTranslations = true;
            }

            /// <summary>
            /// Never returns null: it creates an empty list on first access. It does not set the
            /// load flag, so a later first HasTranslations call replaces this list with the one
            /// loaded from the database.
            /// </summary>
            public List<CTranslation> Translations
            {
                get
                {
                    if (mTranslations == null)
                        mTranslations = new List<CTranslation>();
                    return mTranslations;
                }
            }

            /// <summary>
            /// Builds the main text from the description plus any score bounds. With Descr "Score",
            /// for example: bounds 10 and 20 give "Score (10 - 20)", only MinScore 10 gives "Score
            /// (&lt;=10)", and only MaxScore 20 gives "Score (&gt;=20)".
            /// </summary>
            public override void UpdateItems()
            {
                string[] s = new string[2];
                string  theDescr = mDescr;
                if (mMinScore != null && mMaxScore != null)
                    theDescr = string.Format("{0} ({1} - {2})", theDescr, mMinScore.Value, mMaxScore.Value);
                else if (mMinScore != null && mMaxScore == null)
                    theDescr = string.Format("{0} (<={1})", theDescr, mMinScore.Value);
                else if (mMinScore == null && mMaxScore != null)
                    theDescr = string.Format("{0} (>={1})", theDescr, mMaxScore.Value);

                // The failure column shows the failure code text, followed by ":  " and the inst
                // code text when an inst code is set.
                s[0] = mInstCode == Tests.EInstCode.eNoInstCode ?
                                    Tests.FailureCode(mFailure) :
                                    Tests.FailureCode(mFailure) + ":  " + Tests.DefInstCode(mInstCode);
                // The flags column reads "Default Internal", "Default ", "Internal" or an empty
                // string.
                s[1] = (mDefault ? "Default " : "") + (mInternal ? "Internal" : "");

                SetItems(theDescr, s);
            }
        }

        /// <summary>
        /// One row of lv_Questions for a testquestions record. Results holds answers that belong to
        /// this question alone. RefQuestion can point at another QuestionItem that has no key yet,
        /// and SaveQuestions resolves that link after all questions have been inserted.
        /// </summary>
        public class QuestionItem : PKListItem
        {
            private string                      mDescr;
            private Tests.EQuestionTypes        mType;
            private string                      mID;
            /// <summary>
            /// The ordinal shown in the Ordinal column.
            /// </summary>
            private int                         mOrdinal;
            private int[]                       mOrdinals;             // when >1 answer, these are other answers
            /// <summary>
            /// Count of charts, written to the Charts column.
            /// </summary>
            private int                         mCharts;
            /// <summary>
            /// Created by the first Add call and null until then. Loaded questions start with no
            /// answers here.
            /// </summary>
            private ArrayList                   mResults;
            /// <summary>
            /// The section fields are neither read from the row nor written by the save code in
            /// this form.
            /// </summary>
            private PrimaryKey                  mSectionKey;
            private SectionItem                 mSection;
            /// <summary>
            /// Key of the referenced question. It is null both when there is no reference and when
            /// the referenced question is still unsaved.
            /// </summary>
            private PrimaryKey                  mRefQuestionKey;
            private QuestionItem                mRefQuestion;
            private Tests.EQuestionUnitType     mUnitType;
            private string                      mUnit;
            private string                      mUnits;
            private PrimaryKey                  mAudioDoc;
            private string                      mAudioDocName;
            private Tests.ETestDepTypes         mDepType;
            private List<CTranslation>          mTranslations;
            private bool                        mLoadedTranslations;

            /// <summary>
            /// Builds from a row of LoadQuestions. Type and DepType are unboxed as bytes, and
            /// UnitType, Charts and Ordinal as ints, so the columns must hold those exact types.
            /// </summary>
            public QuestionItem(DataRow inRow) : base(inRow)
            {
                mDescr = inRow["Question"] as string;
                mType = (Tests.EQuestionTypes)(byte)inRow["Type"];
                mID = inRow["ID"] as string;
                mUnit = inRow["Unit"] as string;
                mUnits = inRow["Units"] as string;
                mUnitType = (Tests.EQuestionUnitType)(int)inRow["UnitType"];
                mCharts = (int)inRow["Charts"];
                // A null FK_RefQuestion leaves mRefQuestionKey null. The RefQuestion object itself
                // is not resolved here.
                if (!inRow.IsNull("FK_RefQuestion"))
                    mRefQuestionKey = new PrimaryKey(inRow, "FK_RefQuestion", PrimaryKey.EOwner.eUnknown);
                if (!inRow.IsNull("AudioDoc"))
                    mAudioDoc = new PrimaryKey(inRow, "AudioDoc", PrimaryKey.EOwner.eUnknown);
                // Read unconditionally: null when the LEFT JOIN found no document.
                mAudioDocName = inRow["AudioDocName"] as string;
                mDepType = (Tests.ETestDepTypes)(byte)inRow["DepType"];
                mOrdinal = (int)inRow["Ordinal"];
                // AltOrds is a comma-separated list, e.g. "3,5" becomes { 3, 5 }. A non-numeric
                // entry, including an empty one, makes int.Parse throw. ComputeAltOrdsForSave
                // builds the same format when saving.
                if (!inRow.IsNull("AltOrds"))
                {
                    char[]      sep = new char[] { ',' };
                    string[]    ords = (inRow["AltOrds"] as string).Split(sep);
                    mOrdinals = new int[ords.Length];
                    for (int i = 0; i < ords.Length; ++i)
                        mOrdinals[i] = int.Parse(ords[i]);
                }

                UpdateItems();
            }

            /// <summary>
            /// Copies fields and Key, so both objects address the same row. The RefQuestion object
            /// and the Ordinals array are shared, not duplicated. Results, section and translations
            /// are not copied.
            /// </summary>
            public QuestionItem(QuestionItem inQuestion) : base(inQuestion.Key)
            {
                mDescr = inQuestion.mDescr;
                mType = inQuestion.mType;
                mID = inQuestion.mID;
                mUnit = inQuestion.mUnit;
                mUnits = inQuestion.mUnits;
                mUnitType = inQuestion.mUnitType;
                mCharts = inQuestion.mCharts;
                mRefQuestionKey = inQuestion.mRefQuestionKey;
                mRefQuestion = inQuestion.mRefQuestion;
                mAudioDoc = inQuestion.mAudioDoc;
                mAudioDocName = inQuestion.mAudioDocName;
                mDepType = inQuestion.mDepType;
                mOrdinal = inQuestion.mOrdinal;
                mOrdinals = inQuestion.mOrdinals;
                mUnits = inQuestion.mUnits;
                UpdateItems();
            }

            /// <summary>
            /// New, unsaved question that depends on any answer (eAny). It does not call
            /// UpdateItems, so its list text stays empty until a caller does.
            /// </summary>
            public QuestionItem(
                string                  inDescr,
                Tests.EQuestionTypes    inType) : base((PrimaryKey)null)
            {
                mDescr = inDescr;
                mType = inType;
                mDepType = Tests.ETestDepTypes.eAny;
            }


            /// <summary>
            /// These setters set Changed so an existing row is rewritten on save.
            /// </summary>
            public string Question                      { get { return mDescr; } set { mDescr = value; Changed = true; } }
            public Tests.EQuestionTypes QuestionType    { get { return mType; } set { mType = value; Changed = true; } }
            public string ID                            { get { return mID; } set { mID = value; Changed = true; } }
            public PrimaryKey SectionKey                { get { return mSectionKey; } set { mSectionKey = value; Changed = true; } }
            /// <summary>
            /// Stores the section and copies its key through SectionKey, which also sets Changed. A
            /// null value is dereferenced here, so callers must pass a section.
            /// </summary>
            public SectionItem Section                  { get { return mSection; } set { mSection = value; SectionKey = mSection.Key; } }
            public string Unit                          { get { return mUnit; } set { mUnit = value; Changed = true; } }
            public string Units                         { get { return mUnits; } set { mUnits = value; Changed = true; } }
            /// <summary>
            /// UnitType and DepType, unlike most setters here, do not set Changed.
            /// </summary>
            public Tests.EQuestionUnitType UnitType     { get { return mUnitType; } set { mUnitType = value; } }
            public int Ordinal                          { get { return mOrdinal; } set { mOrdinal = value; Changed = true; } }
            public int[] Ordinals                       { get { return mOrdinals; } set { mOrdinals = value; Changed = true; } }
            public int Charts                           { get { return mCharts; } set { mCharts = value; Changed = true; } }
            public Tests.ETestDepTypes DepType          { get { return mDepType; } set { mDepType = value; } }
            /// <summary>
            /// Read-only list of answers owned by this question. It may be null, and Add fills it.
            /// </summary>
            public ArrayList Results                    { get { return mResults; } }
            public PrimaryKey RefQuestionKey            { get { return mRefQuestionKey; } set { mRefQuestionKey = value; Changed = true; } }
            public PrimaryKey AudioDoc                  { get { return mAudioDoc; } set { mAudioDoc = value; Changed = true; } }
            public string AudioDocName                  { get { return mAudioDocName; } set { mAudioDocName = value; } }

            /// <summary>
            /// Keeps RefQuestion and RefQuestionKey consistent: the key always follows the assigned
            /// object, and is null for a null or unsaved question.
            /// </summary>
            public QuestionItem RefQuestion
            { 
                get { return mRefQuestion; } 
                set 
                {
                    // This next bit of nonsense is so that we have changed=true properly
                    if (!Changed)
                    {
                        // Changed is raised only on a real change. Either the old and new objects
                        // are both set but the stored key differs from the new one, or an existing
                        // object is replaced by another object or by null, or an object is set
                        // where none was. Example: a question loaded with FK_RefQuestion but no
                        // object counts as changed when its reference is first assigned.
                        if (value != null && mRefQuestion != null && mRefQuestionKey != value.Key)
                            Changed = true;
                        else if (mRefQuestion != null && mRefQuestion != value)
                            Changed = true;
                        else if (mRefQuestion == null && value != null)
                            Changed = true;
                    }
                    mRefQuestion = value;

                    // An unsaved target has a null Key, so the key stays null here. SaveQuestions'
                    // closing loop looks for exactly that state.
                    if (mRefQuestion != null)
                        mRefQuestionKey = mRefQuestion.Key;
                    else
                        mRefQuestionKey = null;
                }
            }

            /// <summary>
            /// Appends an answer owned by this question, creating the list on first use. No
            /// duplicate check is made.
            /// </summary>
            public void Add(AnswerItem inResult)
            {
                if (mResults == null)
                    mResults = new ArrayList();
                mResults.Add(inResult);
            }

            /// <summary>
            /// Same logic as AnswerItem.HasTranslations: false without a key, otherwise at most one
            /// load followed by a non-empty check.
            /// </summary>
            public bool HasTranslations(ConnMgr inConnMgr)
            {
                if (Key == (PrimaryKey)null)
                    return false;
                if (!mLoadedTranslations)
                    LoadTranslations(inConnMgr);
                if (mTranslations != null && mTranslations.Count > 0)
                    return true;
                return false;
            }

            /// <summary>
            /// Loads translations stored for this question's key under the eTestQuestion owner.
            /// </summary>
            public void LoadTranslations(ConnMgr inConnMgr)
            {
                mTranslations = CTranslator.LoadTranslations(inConnMgr, PrimaryKey.EOwner.eTestQuestion, Key);
                mLoadedTranslations = true;
            }

            /// <summary>
            /// Never returns null. Like the answer version it does not set the load flag, so a
            /// first HasTranslations call later replaces this list.
            /// </summary>
            public List<CTranslation> Translations
            {
                get
                {
                    if (mTranslations == null)
                        mTranslations = new List<CTranslation>();
                    return mTranslations;
                }
            }

            /// <summary>
            /// The main text, shown in the Segment column, is "Polygraph" for the listed poly types
            /// and "Normal" for every other type. The subitems are ID, ordinal, question text and
            /// type name, matching the QID, Ordinal, QQuestion and QType columns.
            /// </summary>
            public override void UpdateItems()
            {
                string      t = "Normal";
                switch (mType)
                {
                    // Poly questions
                    case Tests.EQuestionTypes.ePolyNormal:                   
                    case Tests.EQuestionTypes.ePolyRelevant:                 
                    case Tests.EQuestionTypes.ePolyControl:                  
                    case Tests.EQuestionTypes.ePolyIncident:                 
                    case Tests.EQuestionTypes.ePolyRecord:
                    case Tests.EQuestionTypes.ePolyBehaviorAnalysis:
                    case Tests.EQuestionTypes.ePolySingleControl:
                    case Tests.EQuestionTypes.ePolyMultiControl:                   
                        t = "Polygraph";
                        break;
                }
                string[] s = new string[] { 
                    mID, 
                    mOrdinal.ToString(),
                    mDescr, 
                    Tests.QuestionTypeName(mType)
                };
                SetItems(t, s);
            }
        }

        /// <summary>
        /// Plain holder for a section. The row constructor sets only what the base class sets, and
        /// the other constructors fill the auto-properties.
        /// </summary>
        public class SectionItem : PKListItem
        {
            public string SectionName           { get; set; }
            public string Descr                 { get; set; }
            public string ID                    { get; set; }
            public int Ordinal                  { get; set; }

            public SectionItem(DataRow inRow) : base(inRow) { }
            /// <summary>
            /// Copy passes key and Name to the base, then copies the other properties.
            /// </summary>
            public SectionItem(SectionItem inSection) : base(inSection.Key, inSection.Name)
            {
                SectionName = inSection.SectionName;
                Descr = inSection.Descr;
                ID = inSection.ID;
                Ordinal = inSection.Ordinal;
            }

            public SectionItem(
                string                      inName, 
                string                      inDescr) : base((PrimaryKey)null)
            {
                // The given name goes to the base Name, not to SectionName, which stays null.
                Name = inName;
                Descr = inDescr; 
            }
        }
        #endregion


        /// <summary>
        /// Database connection passed to every query, nested dialog and translation save.
        /// </summary>
        private ConnMgr                     mConnMgr;
        /// <summary>
        /// Key of the test type being edited. It is null until SaveGeneral inserts a new record.
        /// </summary>
        private PrimaryKey                  mTestTypeKey;
        /// <summary>
        /// Maps each cb_Type index to its test type, since the combo holds only display names.
        /// SaveGeneral and cb_Type_SelectedIndexChanged both read it through SelectedIndex.
        /// </summary>
        private Tests.ETestTypes[]          mTypeMap;
        /// <summary>
        /// Contract key from a constructor or from the loaded row. SaveGeneral writes it back as
        /// FK_Contracts.
        /// </summary>
        private PrimaryKey                  mContractKey;
        /// <summary>
        /// Intro audio document key. It is kept even while the checkbox is cleared, but SaveGeneral
        /// writes it only when the checkbox is ticked.
        /// </summary>
        private PrimaryKey                  mAudioDocumentKey;
        /// <summary>
        /// Criteria chosen through b_Criteria_Click or loaded from FK_Criteria, and written by
        /// SaveGeneral.
        /// </summary>
        private PrimaryKey                  mCriteriaKey;
        /// <summary>
        /// Requirements list. It stays null when none were loaded or edited, in which case SaveReqs
        /// does nothing.
        /// </summary>
        private ArrayList                   mReqs;
        /// <summary>
        /// True while LoadGeneral sets controls, so CheckedChanged handlers skip their prompts and
        /// dialogs.
        /// </summary>
        private bool                        mLoading;

        #region Form Controls
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tp_General;
        private System.Windows.Forms.TabPage tp_SubTests;
        private System.Windows.Forms.TabPage tp_Answers;
        private System.Windows.Forms.TabPage tp_Questions;
        private System.Windows.Forms.ComboBox cb_Type;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox c_Deprecated;
        private System.Windows.Forms.TextBox t_Descr;
        private System.Windows.Forms.TextBox t_Name;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button b_STRemove;
        private System.Windows.Forms.Button b_STEdit;
        private System.Windows.Forms.Button b_STAdd;
        private System.Windows.Forms.ListView lv_SubTests;
        private System.Windows.Forms.ColumnHeader ch_Name;
        private System.Windows.Forms.ColumnHeader ch_Descr;
        private System.Windows.Forms.ColumnHeader ch_Type;
        private System.Windows.Forms.Button b_AnsRemove;
        private System.Windows.Forms.Button b_AnsEdit;
        private System.Windows.Forms.Button b_AnsAdd;
        private System.Windows.Forms.ListView lv_Answers;
        private System.Windows.Forms.ColumnHeader ch_AnsName;
        private System.Windows.Forms.ColumnHeader ch_AnsFailure;
        private System.Windows.Forms.ColumnHeader ch_AnsDefault;
        private System.Windows.Forms.Button b_QRemove;
        private System.Windows.Forms.Button b_QEdit;
        private System.Windows.Forms.Button b_QAdd;
        private System.Windows.Forms.ListView lv_Questions;
        private System.Windows.Forms.ColumnHeader ch_QQuestion;
        private System.Windows.Forms.ColumnHeader ch_QType;
        private System.Windows.Forms.Button b_STNew;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cb_AddDefAns;
        private System.Windows.Forms.ColumnHeader ch_QID;
        private System.Windows.Forms.CheckBox c_UseCBSV;
        private System.Windows.Forms.TabPage tp_Fringe;
        private System.Windows.Forms.Button b_EditFringe;
        private System.Windows.Forms.Button b_AddFringe;
        private System.Windows.Forms.ListView lv_FringeTypes;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.TextBox t_WebVideo;
        private System.Windows.Forms.Label l_IntroFile;
        private System.Windows.Forms.Label l_TeleTester;
        private System.Windows.Forms.CheckBox c_TTAudioIntro;
        private System.Windows.Forms.Label l_TTAudioDoc;
        private System.Windows.Forms.Button d_EditQuestionDeps;
        private System.Windows.Forms.ColumnHeader ch_Segment;
        private System.Windows.Forms.CheckBox c_UseSDN;
        private System.Windows.Forms.ColumnHeader ch_Ordinal;
        private System.Windows.Forms.Label l_Criteria;
        private System.Windows.Forms.Button b_Criteria;
        private System.Windows.Forms.TextBox t_Hint;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cb_TestDef;
        private System.Windows.Forms.Button    b_EditReqs;
        private System.Windows.Forms.TextBox t_DurExaminer;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox t_DurComputer;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button b_ChecklistEditor;
        private System.Windows.Forms.TextBox t_WebVideo1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox t_Version;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox t_ExternalTestID;
        private System.Windows.Forms.Label label11;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion


        /// <summary>
        /// Opens an existing test type. InitializeComponent must run before LoadData, because the
        /// load methods fill its controls.
        /// </summary>
        public EditTestSuite(ConnMgr inConnMgr, PrimaryKey inTestTypeKey)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mTestTypeKey = inTestTypeKey;

            new MultiSorter(lv_Questions, 1, new NumberSorter(new int[] { 1, 2 }, true), 0, new StringSorter(true));
            LoadData();
        }

        /// <summary>
        /// Opens an empty form for a new test of the given type. mTestTypeKey stays null, so
        /// SaveGeneral inserts. The test-definition combo is filled later by
        /// cb_Type_SelectedIndexChanged when the chosen type needs it.
        /// </summary>
        public EditTestSuite(ConnMgr inConnMgr, Tests.ETestTypes inNewType)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            new MultiSorter(lv_Questions, 1, new NumberSorter(new int[] { 1, 2 }, true), 0, new StringSorter(true));
            PrepareForNew(inNewType);
        }

        /// <summary>
        /// As the previous constructor, but also keeps a contract key that SaveGeneral writes as
        /// FK_Contracts.
        /// </summary>
        public EditTestSuite(ConnMgr inConnMgr, Tests.ETestTypes inNewType, PrimaryKey inContractKey)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mContractKey = inContractKey;
            new MultiSorter(lv_Questions, 1, new NumberSorter(new int[] { 1, 2 }, true), 0, new StringSorter(true));
            PrepareForNew(inNewType);
        }

        /// <summary>
        /// Null until this dialog saves a new record. b_STNew_Click reads it after a nested dialog
        /// closes with OK.
        /// </summary>
        public PrimaryKey TestTypeKey           { get { return mTestTypeKey; } }
        public string TestTypeName              { get { return t_Name.Text; } }
        public string Version                   { get { return t_Version.Text; } }

        #region Load DB Data
        /// <summary>
        /// LoadTestDefs must come before LoadGeneral, which selects the matching definition in
        /// cb_TestDef. LoadGeneral's SetupTypeMenu also raises cb_Type_SelectedIndexChanged, which
        /// reloads the definitions only when the combo is empty.
        /// </summary>
        protected void LoadData()
        {
            LoadTestDefs();
            LoadGeneral();
            LoadSubTests();
            LoadAnswers();
            LoadQuestions();
            LoadFringe();
            LoadReqs();
        }

        /// <summary>
        /// Loads the scheduling requirements tied to this test type, joining the names of the
        /// related authorization, license, group, skill and criteria.
        /// </summary>
        protected void LoadReqs()
        {
            // A new record has no requirements to read.
            if (mTestTypeKey == null)
                return;

            const string theSQL =
                "SELECT sch_requirements.*, authtypes.Descr AS AuthName, licensetypes.Descr AS LicenseName," +
                    "empgroups.Name AS GroupName, skilltypes.Descr AS SkillName, criteria.Name AS CriteriaName FROM sch_requirements " +
                    "LEFT JOIN authtypes ON sch_requirements.FK_Authorizations=authtypes.PK_Index " +
                    "LEFT JOIN licensetypes ON sch_requirements.FK_Licenses=licensetypes.PK_Index " +
                    "LEFT JOIN skilltypes ON sch_requirements.FK_Skills=skilltypes.PK_Index " +
                    "LEFT JOIN empgroups ON sch_requirements.FK_Groups=empgroups.PK_Index " +
                    "LEFT JOIN criteria ON sch_requirements.FK_Criteria=criteria.PK_Index " + 
                "WHERE FK_TestTypes=@FK_TestTypes";
            Query sel = new Query(mConnMgr, theSQL, "sch_requirements", false);
            mTestTypeKey.AddWhereParms(sel, "@FK_TestTypes");
            DataTable table = sel.Run();
            sel.Close();

            // With no rows, mReqs stays null and SaveReqs later skips the requirement save.
            if (table.Rows.Count == 0)
                return;

            mReqs = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                Scheduling.LVI_Requirement r = new Scheduling.LVI_Requirement(row);
                mReqs.Add(r);
            }
        }

        /// <summary>
        /// Refills cb_TestDef: first an "Undefined" item built with a null key, selected by
        /// default, then every non-deprecated definition ordered by name. SaveGeneral writes the
        /// null key when "Undefined" stays selected.
        /// </summary>
        protected void LoadTestDefs()
        {
            const string theSQL = "SELECT PK_Index, Name FROM testtypesdef WHERE Deprecated=@Deprecated ORDER BY Name";
            Query sel = new Query(mConnMgr, theSQL, "testtypesdef", false);
            sel.AddInputParameter("@Deprecated", false);
            DataTable table = sel.Run();
            sel.Close();
            cb_TestDef.Items.Clear();
            cb_TestDef.Items.Add(new PKListItem((PrimaryKey)null, "Undefined"));
            cb_TestDef.SelectedIndex = 0;
            foreach (DataRow r in table.Rows)
            {
                PKListItem i = new PKListItem(r, r["Name"] as string);
                cb_TestDef.Items.Add(i);
            }
        }

        /// <summary>
        /// Copies the testtypes row, joined with its audio document and criteria names, into the
        /// General tab's controls and fields. mLoading is held true throughout.
        /// </summary>
        protected void LoadGeneral()
        {
            mLoading = true;

            string theSQL =
@"SELECT 
testtypes.*, 
documents.Descr AS AudioDocDescr,
criteria.Name AS CriteriaName
FROM 
testtypes 
LEFT JOIN documents ON testtypes.AudioDoc=documents.PK_Index
LEFT JOIN criteria ON testtypes.FK_Criteria=criteria.PK_Index
WHERE testtypes." + PrimaryKey.WhereClause;
            Query sel = new Query(mConnMgr, theSQL, "testtypes", false);
            mTestTypeKey.AddWhereParms(sel);
            DataTable table = sel.Run();
            sel.Close();

            // If no row matches, the method returns before mLoading is reset.
            if (table.Rows.Count == 0)
            {
                // Should never happen.
                return;
            }

            DataRow row = table.Rows[0];
            t_Name.Text = row["Name"] as string;
            t_Version.Text = row["Version"] as string;
            t_ExternalTestID.Text = row["ExternalTestID"] as string;
            t_Hint.Text = row["Hint"] as string;
            t_Descr.Text = row["Descr"] as string;
            t_WebVideo.Text = row["WebVideo"] as string;
            t_WebVideo1.Text = row["WebVideo1"] as string;
            c_Deprecated.Checked = Query.ExtractBool(row, "Deprecated", false);

            // Keeps the stored contract so that SaveGeneral writes it back unchanged.
            if (!row.IsNull("FK_Contracts"))
                mContractKey = new PrimaryKey(row, "FK_Contracts", PrimaryKey.EOwner.eUnknown);

            if (!row.IsNull("AudioDoc"))
                mAudioDocumentKey = new PrimaryKey(row, "AudioDoc", PrimaryKey.EOwner.eUnknown);

            // Ticking the box raises c_TTAudioIntro_CheckedChanged, which returns at once because
            // mLoading is true, so no document picker opens.
            if (mAudioDocumentKey != null)
                c_TTAudioIntro.Checked = true;

            // Unboxed as long then narrowed, as in SubTestItem.
            Tests.ETestTypes theType = (Tests.ETestTypes)(int)(long)row["Type"];
            // Sets the selected index, which raises cb_Type_SelectedIndexChanged and sets the
            // visibility of the TeleTester and test-definition controls.
            SetupTypeMenu(theType);
            // A bit test rather than an equality test: any stored type sharing a bit with
            // ePolygraphQs shows the definition combo.
            if ((theType & Tests.ETestTypes.ePolygraphQs) != 0)
                cb_TestDef.Visible = true;

            c_UseCBSV.Checked = Query.ExtractBool(row, "UseCBSV", false);
            c_UseSDN.Checked = Query.ExtractBool(row, "UseSDN", false);

            // l_Criteria shows the joined criteria name only when a criteria key is present.
            if (!row.IsNull("FK_Criteria"))
            {
                mCriteriaKey = new PrimaryKey(row, "FK_Criteria", PrimaryKey.EOwner.eUnknown);
                l_Criteria.Text = row["CriteriaName"] as string;
            }

            // Selects the combo item whose key equals FK_TestTypeDef. With no match the selection
            // stays on "Undefined" from LoadTestDefs.
            if (!row.IsNull("FK_TestTypeDef"))
            {
                PrimaryKey  testKey = new PrimaryKey(row, "FK_TestTypeDef", PrimaryKey.EOwner.eUnknown);
                foreach (PKListItem it in cb_TestDef.Items)
                {
                    if (testKey == it.Key)
                    {
                        cb_TestDef.SelectedItem = it;
                        break;
                    }
                }
            }

            // The durations come back as long and are shown as plain integers. A null leaves the
            // box empty, which SaveGeneral writes back as null.
            if (!row.IsNull("Dur_Computer"))
            {
                int dur = (int)(long)row["Dur_Computer"];
                t_DurComputer.Text = dur.ToString();
            }
            if (!row.IsNull("Dur_Examiner"))
            {
                int dur = (int)(long)row["Dur_Examiner"];
                t_DurExaminer.Text = dur.ToString();
            }

            mLoading = false;
        }

        /// <summary>
        /// Adds one SubTestItem per testdeps row whose MainTest is this test, joined to the linked
        /// test's name, description and type.
        /// </summary>
        protected void LoadSubTests()
        {
            const string theSQL =
                "SELECT testdeps.PK_Index, testdeps.SubTest, testtypes.Name, " +
                    "testtypes.Descr, testtypes.Type, testtypes.UseCBSV, testtypes.UseSDN FROM testdeps " +
                    "INNER JOIN testtypes ON testdeps.SubTest=testtypes.PK_Index " +
                    "WHERE MainTest=@MainTest";

            Query sel = new Query(mConnMgr, theSQL, "testdeps", false);
            sel.AddInputParameter("@MainTest", mTestTypeKey);
            DataTable table = sel.Run();
            sel.Close();

            foreach (DataRow row in table.Rows)
            {
                SubTestItem  i = new SubTestItem(row);
                lv_SubTests.Items.Add(i);
            }
        }

        /// <summary>
        /// Loads only answers whose FK_TestTypes is this test and which are not deprecated. Answers
        /// saved for a single question carry a null FK_TestTypes, so they do not appear here.
        /// </summary>
        protected void LoadAnswers()
        {
            string theSQL = "SELECT testanswers.*, documents.Descr AS AudioDocName FROM testanswers " +
                            "LEFT JOIN documents ON testanswers.AudioDoc=documents.PK_Index " +
                            "WHERE testanswers.FK_TestTypes=@FK_TestTypes " +
                            "AND testanswers.Deprecated=@Deprecated";
            Query sel = new Query(mConnMgr, theSQL, "testanswers", false);
            sel.AddInputParameter("@FK_TestTypes", mTestTypeKey);
            sel.AddInputParameter("@Deprecated", false);
            DataTable table = sel.Run();
            sel.Close();

            foreach (DataRow row in table.Rows)
            {
                AnswerItem i = new AnswerItem(row);
                lv_Answers.Items.Add(i);
            }
        }

        /// <summary>
        /// Loads the non-deprecated questions of this test that have no FK_TestSeries. Their
        /// per-question answers are not loaded, so Results starts null.
        /// </summary>
        protected void LoadQuestions()
        {
            const string theSQL =
                "SELECT testquestions.*, documents.Descr AS AudioDocName FROM testquestions " +
                    "LEFT JOIN documents ON testquestions.AudioDoc=documents.PK_Index " +
                    "WHERE testquestions.FK_TestTypes=@FK_TestTypes " +
                    "AND testquestions.Deprecated=@Deprecated " +
                    "AND testquestions.FK_TestSeries IS NULL";
            Query sel = new Query(mConnMgr, theSQL, "testquestions", false);
            sel.AddInputParameter("@Deprecated", false);
            sel.AddInputParameter("@FK_TestTypes", mTestTypeKey);
            DataTable table = sel.Run();
            sel.Close();

            foreach (DataRow row in table.Rows)
            {
                QuestionItem i = new QuestionItem(row);
                lv_Questions.Items.Add(i);
            }
        }

        /// <summary>
        /// Fills cb_Type and mTypeMap in step. It is called once per form and appends items without
        /// clearing them first.
        /// </summary>
        protected void SetupTypeMenu(Tests.ETestTypes inType)
        {
            mTypeMap = new Tests.ETestTypes[8];

            // An unknown type offers only the sub-test entry, at index 0. The other seven map
            // slots keep the enum's zero value.
            if (inType == Tests.ETestTypes.eUnknown)
            {
                cb_Type.Items.Add(Tests.TypeName(Tests.ETestTypes.eSubTest));
                mTypeMap[0] = Tests.ETestTypes.eSubTest;
                cb_Type.SelectedIndex = 0;
                return;
            }

            // Otherwise all eight types are listed in this fixed order, so a combo index is also
            // an index into mTypeMap.
            cb_Type.Items.Add(Tests.TypeName(Tests.ETestTypes.eTopLevel));
            mTypeMap[0] = Tests.ETestTypes.eTopLevel;

            cb_Type.Items.Add(Tests.TypeName(Tests.ETestTypes.ePolygraphQs));
            mTypeMap[1] = Tests.ETestTypes.ePolygraphQs;
            cb_Type.Items.Add(Tests.TypeName(Tests.ETestTypes.eTeleTester));
            mTypeMap[2] = Tests.ETestTypes.eTeleTester;
            cb_Type.Items.Add(Tests.TypeName(Tests.ETestTypes.eTTPolygraph));
            mTypeMap[3] = Tests.ETestTypes.eTTPolygraph;
            cb_Type.Items.Add(Tests.TypeName(Tests.ETestTypes.eQuestionnaire));
            mTypeMap[4] = Tests.ETestTypes.eQuestionnaire;
            cb_Type.Items.Add(Tests.TypeName(Tests.ETestTypes.eContEd));
            mTypeMap[5] = Tests.ETestTypes.eContEd;
            cb_Type.Items.Add(Tests.TypeName(Tests.ETestTypes.eEyeDetect));
            mTypeMap[6] = Tests.ETestTypes.eEyeDetect;
            cb_Type.Items.Add(Tests.TypeName(Tests.ETestTypes.eVerifEye));
            mTypeMap[7] = Tests.ETestTypes.eVerifEye;

            // Selects the entry equal to inType, e.g. eTeleTester selects index 2. If nothing
            // matches, no entry is selected.
            for (int i = 0; i < mTypeMap.Length; ++i)
            {
                if (inType == mTypeMap[i])
                {
                    cb_Type.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// For eUnknown, the type is fixed and the sub-test list and its add, edit and remove
        /// buttons are disabled. The new sub-test stays selectable from b_STNew.
        /// </summary>
        protected void PrepareForNew(Tests.ETestTypes inNewType)
        {
            SetupTypeMenu(inNewType);
            if (inNewType == Tests.ETestTypes.eUnknown)
            {
                cb_Type.Enabled = false;
                lv_SubTests.Enabled = false;
                b_STAdd.Enabled = false;
                b_STEdit.Enabled = false;
                b_STRemove.Enabled = false;
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTestSuite));
            b_Save = new System.Windows.Forms.Button();
            b_Cancel = new System.Windows.Forms.Button();
            tabControl1 = new System.Windows.Forms.TabControl();
            tp_General = new System.Windows.Forms.TabPage();
            t_ExternalTestID = new System.Windows.Forms.TextBox();
            label11 = new System.Windows.Forms.Label();
            t_Version = new System.Windows.Forms.TextBox();
            label10 = new System.Windows.Forms.Label();
            t_WebVideo1 = new System.Windows.Forms.TextBox();
            label9 = new System.Windows.Forms.Label();
            b_ChecklistEditor = new System.Windows.Forms.Button();
            t_DurExaminer = new System.Windows.Forms.TextBox();
            label8 = new System.Windows.Forms.Label();
            t_DurComputer = new System.Windows.Forms.TextBox();
            label7 = new System.Windows.Forms.Label();
            label6 = new System.Windows.Forms.Label();
            b_EditReqs = new System.Windows.Forms.Button();
            cb_TestDef = new System.Windows.Forms.ComboBox();
            t_Hint = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            c_UseSDN = new System.Windows.Forms.CheckBox();
            l_TTAudioDoc = new System.Windows.Forms.Label();
            l_TeleTester = new System.Windows.Forms.Label();
            c_TTAudioIntro = new System.Windows.Forms.CheckBox();
            t_WebVideo = new System.Windows.Forms.TextBox();
            l_IntroFile = new System.Windows.Forms.Label();
            c_UseCBSV = new System.Windows.Forms.CheckBox();
            cb_Type = new System.Windows.Forms.ComboBox();
            label3 = new System.Windows.Forms.Label();
            c_Deprecated = new System.Windows.Forms.CheckBox();
            t_Descr = new System.Windows.Forms.TextBox();
            t_Name = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            tp_SubTests = new System.Windows.Forms.TabPage();
            b_STNew = new System.Windows.Forms.Button();
            b_STRemove = new System.Windows.Forms.Button();
            b_STEdit = new System.Windows.Forms.Button();
            b_STAdd = new System.Windows.Forms.Button();
            lv_SubTests = new System.Windows.Forms.ListView();
            ch_Name = new System.Windows.Forms.ColumnHeader();
            ch_Descr = new System.Windows.Forms.ColumnHeader();
            ch_Type = new System.Windows.Forms.ColumnHeader();
            tp_Answers = new System.Windows.Forms.TabPage();
            l_Criteria = new System.Windows.Forms.Label();
            b_Criteria = new System.Windows.Forms.Button();
            label4 = new System.Windows.Forms.Label();
            cb_AddDefAns = new System.Windows.Forms.ComboBox();
            b_AnsRemove = new System.Windows.Forms.Button();
            b_AnsEdit = new System.Windows.Forms.Button();
            b_AnsAdd = new System.Windows.Forms.Button();
            lv_Answers = new System.Windows.Forms.ListView();
            ch_AnsName = new System.Windows.Forms.ColumnHeader();
            ch_AnsFailure = new System.Windows.Forms.ColumnHeader();
            ch_AnsDefault = new System.Windows.Forms.ColumnHeader();
            tp_Questions = new System.Windows.Forms.TabPage();
            d_EditQuestionDeps = new System.Windows.Forms.Button();
            b_QRemove = new System.Windows.Forms.Button();
            b_QEdit = new System.Windows.Forms.Button();
            b_QAdd = new System.Windows.Forms.Button();
            lv_Questions = new System.Windows.Forms.ListView();
            ch_Segment = new System.Windows.Forms.ColumnHeader();
            ch_QID = new System.Windows.Forms.ColumnHeader();
            ch_Ordinal = new System.Windows.Forms.ColumnHeader();
            ch_QQuestion = new System.Windows.Forms.ColumnHeader();
            ch_QType = new System.Windows.Forms.ColumnHeader();
            tp_Fringe = new System.Windows.Forms.TabPage();
            b_EditFringe = new System.Windows.Forms.Button();
            b_AddFringe = new System.Windows.Forms.Button();
            lv_FringeTypes = new System.Windows.Forms.ListView();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            columnHeader2 = new System.Windows.Forms.ColumnHeader();
            columnHeader3 = new System.Windows.Forms.ColumnHeader();
            tabControl1.SuspendLayout();
            tp_General.SuspendLayout();
            tp_SubTests.SuspendLayout();
            tp_Answers.SuspendLayout();
            tp_Questions.SuspendLayout();
            tp_Fringe.SuspendLayout();
            SuspendLayout();
            // 
            // b_Save
            // 
            resources.ApplyResources(b_Save, "b_Save");
            b_Save.Name = "b_Save";
            b_Save.Click += new System.EventHandler(b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(b_Cancel, "b_Cancel");
            b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            b_Cancel.Name = "b_Cancel";
            // 
            // tabControl1
            // 
            resources.ApplyResources(tabControl1, "tabControl1");
            tabControl1.Controls.Add(tp_General);
            tabControl1.Controls.Add(tp_SubTests);
            tabControl1.Controls.Add(tp_Answers);
            tabControl1.Controls.Add(tp_Questions);
            tabControl1.Controls.Add(tp_Fringe);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            // 
            // tp_General
            // 
            tp_General.Controls.Add(t_ExternalTestID);
            tp_General.Controls.Add(label11);
            tp_General.Controls.Add(t_Version);
            tp_General.Controls.Add(label10);
            tp_General.Controls.Add(t_WebVideo1);
            tp_General.Controls.Add(label9);
            tp_General.Controls.Add(b_ChecklistEditor);
            tp_General.Controls.Add(t_DurExaminer);
            tp_General.Controls.Add(label8);
            tp_General.Controls.Add(t_DurComputer);
            tp_General.Controls.Add(label7);
            tp_General.Controls.Add(label6);
            tp_General.Controls.Add(b_EditReqs);
            tp_General.Controls.Add(cb_TestDef);
            tp_General.Controls.Add(t_Hint);
            tp_General.Controls.Add(label5);
            tp_General.Controls.Add(c_UseSDN);
            tp_General.Controls.Add(l_TTAudioDoc);
            tp_General.Controls.Add(l_TeleTester);
            tp_General.Controls.Add(c_TTAudioIntro);
            tp_General.Controls.Add(t_WebVideo);
            tp_General.Controls.Add(l_IntroFile);
            tp_General.Controls.Add(c_UseCBSV);
            tp_General.Controls.Add(cb_Type);
            tp_General.Controls.Add(label3);
            tp_General.Controls.Add(c_Deprecated);
            tp_General.Controls.Add(t_Descr);
            tp_General.Controls.Add(t_Name);
            tp_General.Controls.Add(label2);
            tp_General.Controls.Add(label1);
            resources.ApplyResources(tp_General, "tp_General");
            tp_General.Name = "tp_General";
            tp_General.UseVisualStyleBackColor = true;
            tp_General.Click += new System.EventHandler(tp_General_Click);
            // 
            // t_ExternalTestID
            // 
            resources.ApplyResources(t_ExternalTestID, "t_ExternalTestID");
            t_ExternalTestID.Name = "t_ExternalTestID";
            // 
            // label11
            // 
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // 
            // t_Version
            // 
            resources.ApplyResources(t_Version, "t_Version");
            t_Version.Name = "t_Version";
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // t_WebVideo1
            // 
            resources.ApplyResources(t_WebVideo1, "t_WebVideo1");
            t_WebVideo1.Name = "t_WebVideo1";
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // b_ChecklistEditor
            // 
            resources.ApplyResources(b_ChecklistEditor, "b_ChecklistEditor");
            b_ChecklistEditor.Name = "b_ChecklistEditor";
            b_ChecklistEditor.UseVisualStyleBackColor = true;
            b_ChecklistEditor.Click += new System.EventHandler(b_ChecklistEditor_Click);
            // 
            // t_DurExaminer
            // 
            resources.ApplyResources(t_DurExaminer, "t_DurExaminer");
            t_DurExaminer.Name = "t_DurExaminer";
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // t_DurComputer
            // 
            resources.ApplyResources(t_DurComputer, "t_DurComputer");
            t_DurComputer.Name = "t_DurComputer";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // b_EditReqs
            // 
            resources.ApplyResources(b_EditReqs, "b_EditReqs");
            b_EditReqs.Name = "b_EditReqs";
            b_EditReqs.UseVisualStyleBackColor = true;
            b_EditReqs.Click += new System.EventHandler(this.b_EditReqs_Click);
            // 
            // cb_TestDef
            // 
            cb_TestDef.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(cb_TestDef, "cb_TestDef");
            cb_TestDef.Name = "cb_TestDef";
            // 
            // t_Hint
            // 
            resources.ApplyResources(t_Hint, "t_Hint");
            t_Hint.Name = "t_Hint";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // c_UseSDN
            // 
            resources.ApplyResources(c_UseSDN, "c_UseSDN");
            c_UseSDN.Name = "c_UseSDN";
            c_UseSDN.CheckedChanged += new System.EventHandler(c_UseSDN_CheckedChanged);
            // 
            // l_TTAudioDoc
            // 
            resources.ApplyResources(l_TTAudioDoc, "l_TTAudioDoc");
            l_TTAudioDoc.Name = "l_TTAudioDoc";
            // 
            // l_TeleTester
            // 
            resources.ApplyResources(l_TeleTester, "l_TeleTester");
            l_TeleTester.Name = "l_TeleTester";
            // 
            // c_TTAudioIntro
            // 
            resources.ApplyResources(c_TTAudioIntro, "c_TTAudioIntro");
            c_TTAudioIntro.Name = "c_TTAudioIntro";
            c_TTAudioIntro.UseVisualStyleBackColor = true;
            c_TTAudioIntro.CheckedChanged += new System.EventHandler(c_TTAudioIntro_CheckedChanged);
            // 
            // t_WebVideo
            // 
            resources.ApplyResources(t_WebVideo, "t_WebVideo");
            t_WebVideo.Name = "t_WebVideo";
            // 
            // l_IntroFile
            // 
            resources.ApplyResources(l_IntroFile, "l_IntroFile");
            l_IntroFile.Name = "l_IntroFile";
            // 
            // c_UseCBSV
            // 
            resources.ApplyResources(c_UseCBSV, "c_UseCBSV");
            c_UseCBSV.Name = "c_UseCBSV";
            c_UseCBSV.CheckedChanged += new System.EventHandler(c_UseCBSV_CheckedChanged);
            // 
            // cb_Type
            // 
            cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(cb_Type, "cb_Type");
            cb_Type.Name = "cb_Type";
            cb_Type.SelectedIndexChanged += new System.EventHandler(cb_Type_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // c_Deprecated
            // 
            resources.ApplyResources(c_Deprecated, "c_Deprecated");
            c_Deprecated.Name = "c_Deprecated";
            // 
            // t_Descr
            // 
            resources.ApplyResources(t_Descr, "t_Descr");
            t_Descr.Name = "t_Descr";
            // 
            // t_Name
            // 
            resources.ApplyResources(t_Name, "t_Name");
            t_Name.Name = "t_Name";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // tp_SubTests
            // 
            tp_SubTests.Controls.Add(b_STNew);
            tp_SubTests.Controls.Add(b_STRemove);
            tp_SubTests.Controls.Add(b_STEdit);
            tp_SubTests.Controls.Add(b_STAdd);
            tp_SubTests.Controls.Add(lv_SubTests);
            resources.ApplyResources(tp_SubTests, "tp_SubTests");
            tp_SubTests.Name = "tp_SubTests";
            tp_SubTests.UseVisualStyleBackColor = true;
            // 
            // b_STNew
            // 
            resources.ApplyResources(b_STNew, "b_STNew");
            b_STNew.Name = "b_STNew";
            b_STNew.Click += new System.EventHandler(b_STNew_Click);
            // 
            // b_STRemove
            // 
            resources.ApplyResources(b_STRemove, "b_STRemove");
            b_STRemove.Name = "b_STRemove";
            b_STRemove.Click += new System.EventHandler(b_STRemove_Click);
            // 
            // b_STEdit
            // 
            resources.ApplyResources(b_STEdit, "b_STEdit");
            b_STEdit.Name = "b_STEdit";
            b_STEdit.Click += new System.EventHandler(b_STEdit_Click);
            // 
            // b_STAdd
            // 
            resources.ApplyResources(b_STAdd, "b_STAdd");
            b_STAdd.Name = "b_STAdd";
            b_STAdd.Click += new System.EventHandler(b_STAdd_Click);
            // 
            // lv_SubTests
            // 
            resources.ApplyResources(lv_SubTests, "lv_SubTests");
            lv_SubTests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_Name, ch_Descr, ch_Type });
            lv_SubTests.FullRowSelect = true;
            lv_SubTests.Name = "lv_SubTests";
            lv_SubTests.UseCompatibleStateImageBehavior = false;
            lv_SubTests.View = System.Windows.Forms.View.Details;
            lv_SubTests.DoubleClick += new System.EventHandler(lv_SubTests_DoubleClick);
            // 
            // ch_Name
            // 
            resources.ApplyResources(ch_Name, "ch_Name");
            // 
            // ch_Descr
            // 
            resources.ApplyResources(ch_Descr, "ch_Descr");
            // 
            // ch_Type
            // 
            resources.ApplyResources(ch_Type, "ch_Type");
            // 
            // tp_Answers
            // 
            tp_Answers.Controls.Add(l_Criteria);
            tp_Answers.Controls.Add(b_Criteria);
            tp_Answers.Controls.Add(label4);
            tp_Answers.Controls.Add(cb_AddDefAns);
            tp_Answers.Controls.Add(b_AnsRemove);
            tp_Answers.Controls.Add(b_AnsEdit);
            tp_Answers.Controls.Add(b_AnsAdd);
            tp_Answers.Controls.Add(lv_Answers);
            resources.ApplyResources(tp_Answers, "tp_Answers");
            tp_Answers.Name = "tp_Answers";
            tp_Answers.UseVisualStyleBackColor = true;
            // 
            // l_Criteria
            // 
            resources.ApplyResources(l_Criteria, "l_Criteria");
            l_Criteria.Name = "l_Criteria";
            // 
            // b_Criteria
            // 
            resources.ApplyResources(b_Criteria, "b_Criteria");
            b_Criteria.Name = "b_Criteria";
            b_Criteria.Click += new System.EventHandler(b_Criteria_Click);
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // cb_AddDefAns
            // 
            resources.ApplyResources(cb_AddDefAns, "cb_AddDefAns");
            cb_AddDefAns.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cb_AddDefAns.Items.AddRange(new object[] { resources.GetString("cb_AddDefAns.Items"), resources.GetString("cb_AddDefAns.Items1"), resources.GetString("cb_AddDefAns.Items2"), resources.GetString("cb_AddDefAns.Items3"), resources.GetString("cb_AddDefAns.Items4") });
            cb_AddDefAns.Name = "cb_AddDefAns";
            cb_AddDefAns.SelectedIndexChanged += new System.EventHandler(cb_AddDefAns_SelectedIndexChanged);
            // 
            // b_AnsRemove
            // 
            resources.ApplyResources(b_AnsRemove, "b_AnsRemove");
            b_AnsRemove.Name = "b_AnsRemove";
            b_AnsRemove.Click += new System.EventHandler(b_AnsRemove_Click);
            // 
            // b_AnsEdit
            // 
            resources.ApplyResources(b_AnsEdit, "b_AnsEdit");
            b_AnsEdit.Name = "b_AnsEdit";
            b_AnsEdit.Click += new System.EventHandler(b_AnsEdit_Click);
            // 
            // b_AnsAdd
            // 
            resources.ApplyResources(b_AnsAdd, "b_AnsAdd");
            b_AnsAdd.Name = "b_AnsAdd";
            b_AnsAdd.Click += new System.EventHandler(b_AnsAdd_Click);
            // 
            // lv_Answers
            // 
            resources.ApplyResources(lv_Answers, "lv_Answers");
            lv_Answers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_AnsName, ch_AnsFailure, ch_AnsDefault });
            lv_Answers.FullRowSelect = true;
            lv_Answers.Name = "lv_Answers";
            lv_Answers.UseCompatibleStateImageBehavior = false;
            lv_Answers.View = System.Windows.Forms.View.Details;
            lv_Answers.DoubleClick += new System.EventHandler(lv_Answers_DoubleClick);
            // 
            // ch_AnsName
            // 
            resources.ApplyResources(ch_AnsName, "ch_AnsName");
            // 
            // ch_AnsFailure
            // 
            resources.ApplyResources(ch_AnsFailure, "ch_AnsFailure");
            // 
            // ch_AnsDefault
            // 
            resources.ApplyResources(ch_AnsDefault, "ch_AnsDefault");
            // 
            // tp_Questions
            // 
            tp_Questions.Controls.Add(d_EditQuestionDeps);
            tp_Questions.Controls.Add(b_QRemove);
            tp_Questions.Controls.Add(b_QEdit);
            tp_Questions.Controls.Add(b_QAdd);
            tp_Questions.Controls.Add(lv_Questions);
            resources.ApplyResources(tp_Questions, "tp_Questions");
            tp_Questions.Name = "tp_Questions";
            tp_Questions.UseVisualStyleBackColor = true;
            // 
            // d_EditQuestionDeps
            // 
            resources.ApplyResources(d_EditQuestionDeps, "d_EditQuestionDeps");
            d_EditQuestionDeps.Name = "d_EditQuestionDeps";
            d_EditQuestionDeps.Click += new System.EventHandler(d_EditQuestionDeps_Click);
            // 
            // b_QRemove
            // 
            resources.ApplyResources(b_QRemove, "b_QRemove");
            b_QRemove.Name = "b_QRemove";
            b_QRemove.Click += new System.EventHandler(b_QRemove_Click);
            // 
            // b_QEdit
            // 
            resources.ApplyResources(b_QEdit, "b_QEdit");
            b_QEdit.Name = "b_QEdit";
            b_QEdit.Click += new System.EventHandler(b_QEdit_Click);
            // 
            // b_QAdd
            // 
            resources.ApplyResources(b_QAdd, "b_QAdd");
            b_QAdd.Name = "b_QAdd";
            b_QAdd.Click += new System.EventHandler(b_QAdd_Click);
            // 
            // lv_Questions
            // 
            resources.ApplyResources(lv_Questions, "lv_Questions");
            lv_Questions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_Segment, ch_QID, ch_Ordinal, ch_QQuestion, ch_QType });
            lv_Questions.FullRowSelect = true;
            lv_Questions.Name = "lv_Questions";
            lv_Questions.UseCompatibleStateImageBehavior = false;
            lv_Questions.View = System.Windows.Forms.View.Details;
            lv_Questions.DoubleClick += new System.EventHandler(lv_Questions_DoubleClick);
            // 
            // ch_Segment
            // 
            resources.ApplyResources(ch_Segment, "ch_Segment");
            // 
            // ch_QID
            // 
            resources.ApplyResources(ch_QID, "ch_QID");
            // 
            // ch_Ordinal
            // 
            resources.ApplyResources(ch_Ordinal, "ch_Ordinal");
            // 
            // ch_QQuestion
            // 
            resources.ApplyResources(ch_QQuestion, "ch_QQuestion");
            // 
            // ch_QType
            // 
            resources.ApplyResources(ch_QType, "ch_QType");
            // 
            // tp_Fringe
            // 
            tp_Fringe.Controls.Add(b_EditFringe);
            tp_Fringe.Controls.Add(b_AddFringe);
            tp_Fringe.Controls.Add(lv_FringeTypes);
            resources.ApplyResources(tp_Fringe, "tp_Fringe");
            tp_Fringe.Name = "tp_Fringe";
            tp_Fringe.UseVisualStyleBackColor = true;
            // 
            // b_EditFringe
            // 
            resources.ApplyResources(b_EditFringe, "b_EditFringe");
            b_EditFringe.Name = "b_EditFringe";
            b_EditFringe.UseVisualStyleBackColor = true;
            b_EditFringe.Click += new System.EventHandler(b_EditFringe_Click);
            // 
            // b_AddFringe
            // 
            resources.ApplyResources(b_AddFringe, "b_AddFringe");
            b_AddFringe.Name = "b_AddFringe";
            b_AddFringe.UseVisualStyleBackColor = true;
            b_AddFringe.Click += new System.EventHandler(b_AddFringe_Click);
            // 
            // lv_FringeTypes
            // 
            resources.ApplyResources(lv_FringeTypes, "lv_FringeTypes");
            lv_FringeTypes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnHeader1, columnHeader2, columnHeader3 });
            lv_FringeTypes.FullRowSelect = true;
            lv_FringeTypes.Name = "lv_FringeTypes";
            lv_FringeTypes.UseCompatibleStateImageBehavior = false;
            lv_FringeTypes.View = System.Windows.Forms.View.Details;
            lv_FringeTypes.DoubleClick += new System.EventHandler(lv_FringeTypes_DoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(columnHeader3, "columnHeader3");
            // 
            // EditTestSuite
            // 
            AcceptButton = b_Save;
            resources.ApplyResources(this, "$this");
            CancelButton = b_Cancel;
            ControlBox = false;
            Controls.Add(tabControl1);
            Controls.Add(b_Cancel);
            Controls.Add(b_Save);
            Name = "EditTestSuite";
            ShowInTaskbar = false;
            tabControl1.ResumeLayout(false);
            tp_General.ResumeLayout(false);
            tp_General.PerformLayout();
            tp_SubTests.ResumeLayout(false);
            tp_Answers.ResumeLayout(false);
            tp_Answers.PerformLayout();
            tp_Questions.ResumeLayout(false);
            tp_Fringe.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion

        #region Save Data
        /// <summary>
        /// Writes the General tab to testtypes. The "INSERT INTO ... SET" form takes the same
        /// column list as UPDATE, so a null key yields an insert and an existing key an update with
        /// a WHERE clause. What Run returns becomes mTestTypeKey, which every later save step uses.
        /// </summary>
        protected void SaveGeneral()
        {
            string      theSQL = (mTestTypeKey == null) ? "INSERT INTO " : "UPDATE ";
            theSQL = theSQL +
                "testtypes SET Name=@Name, Version=@Version, Hint=@Hint, Descr=@Descr, Type=@Type, " +
                    "UseCBSV=@UseCBSV, UseSDN=@UseSDN, FK_Criteria=@FK_Criteria," +
                    "Deprecated=@Deprecated, FK_Contracts=@FK_Contracts, WebVideo=@WebVideo, " +
                    "WebVideo1=@WebVideo1, AudioDoc=@AudioDoc, FK_TestTypeDEf=@FK_TestTypeDef" +
                    ",Dur_Computer=@Dur_Computer, Dur_Examiner=@Dur_Examiner" +
                    ", ExternalTestID=@ExternalTestID";
            if (mTestTypeKey != null)
                theSQL = theSQL + " WHERE " + PrimaryKey.WhereClause;

            NonQuery        upd = new NonQuery(mConnMgr, theSQL);
            if (mTestTypeKey != null)
                mTestTypeKey.AddWhereParms(upd);
            upd.AddInputParameter("@Name", t_Name.Text);
            // A blank or whitespace-only version is stored as null. The other text boxes are
            // stored as typed, including empty strings.
            upd.AddInputParameter("@Version", string.IsNullOrWhiteSpace(t_Version.Text) ? (object)null : t_Version.Text);
            upd.AddInputParameter("@ExternalTestID", t_ExternalTestID.Text);
            upd.AddInputParameter("@Hint", t_Hint.Text);
            upd.AddInputParameter("@WebVideo", t_WebVideo.Text);
            upd.AddInputParameter("@WebVideo1", t_WebVideo1.Text);
            // Reads the type through mTypeMap, so cb_Type must have a selected entry.
            upd.AddInputParameter("@Type", (int)mTypeMap[cb_Type.SelectedIndex]);
            upd.AddInputParameter("@Descr", t_Descr.Text);
            upd.AddInputParameter("@UseCBSV", c_UseCBSV.Checked);
            upd.AddInputParameter("@UseSDN", c_UseSDN.Checked);
            upd.AddInputParameter("@FK_Criteria", mCriteriaKey);
            upd.AddInputParameter("@Deprecated", c_Deprecated.Checked);
            upd.AddInputParameter("@FK_Contracts", mContractKey);
            // Clearing the checkbox writes null but keeps mAudioDocumentKey in memory.
            upd.AddInputParameter(
                "@AudioDoc",
                c_TTAudioIntro.Checked ? mAudioDocumentKey : (PrimaryKey)null);
            // Stores the selected definition's key, which is null for "Undefined".
            upd.AddInputParameter(
                "@FK_TestTypeDef",
                (cb_TestDef.SelectedItem == null) ? (PrimaryKey)null : (cb_TestDef.SelectedItem as PKListItem).Key);
            // An empty box writes null. Otherwise the text must parse as an int: "45" becomes 45,
            // while "abc" or "1.5" makes int.Parse throw before anything is written.
            if (t_DurComputer.Text.Length == 0)
            {
                upd.AddInputParameter("@Dur_Computer", (PrimaryKey)null);
            }
            else
            {
                int dur = int.Parse(t_DurComputer.Text);
                upd.AddInputParameter("@Dur_Computer", dur);
            }
            if (t_DurExaminer.Text.Length == 0)
            {
                upd.AddInputParameter("@Dur_Examiner", (PrimaryKey)null);
            }
            else
            {
                int dur2 = int.Parse(t_DurExaminer.Text);
                upd.AddInputParameter("@Dur_Examiner", dur2);
            }

            mTestTypeKey = upd.Run(mTestTypeKey);
            upd.Close();
        }

        /// <summary>
        /// Walks lv_SubTests with one NonQuery, resetting its SQL for each statement. Rows that are
        /// deleted and never saved are skipped, and rows with no flag set are left alone.
        /// </summary>
        protected void SaveSubTests()
        {
            NonQuery    upd = new NonQuery(mConnMgr);
            foreach (SubTestItem i in lv_SubTests.Items)
            {
                if (i.Deleted)
                {
                    // Doesn't need to save if item was deleted and new (i.e., never saved)
                    if (!i.New)
                    {
                        // Removing a link deletes its testdeps row, unlike answers and questions,
                        // which are only deprecated.
                        string  theSQL = "DELETE FROM testdeps WHERE " + PrimaryKey.WhereClause;
                        upd.Reset(theSQL);
                        i.Key.AddWhereParms(upd);
                        upd.Run();
                    }
                }
                else if (i.New)
                {
                    // Needs mTestTypeKey, so it must run after SaveGeneral. TestType supplies the
                    // linked test.
                    string  theSQL = "INSERT INTO testdeps SET MainTest=@MainTest, SubTest=@SubTest";
                    upd.Reset(theSQL);
                    upd.AddInputParameter("@MainTest", mTestTypeKey);
                    upd.AddInputParameter("@SubTest", i.TestType);
                    upd.Run();
                }
                else if (i.Changed)
                {
                    // Rewrites the existing link row addressed by the item's Key.
                    string  theSQL = "UPDATE testdeps SET MainTest=@MainTest, SubTest=@SubTest WHERE " + 
                                        PrimaryKey.WhereClause;
                    upd.Reset(theSQL);
                    i.Key.AddWhereParms(upd);
                    upd.AddInputParameter("@MainTest", mTestTypeKey);
                    upd.AddInputParameter("@SubTest", i.Key);
                    upd.Run();
                }
            }
            upd.Close();
        }

        /// <summary>
        /// Writes one answer for either the whole test (question key null) or one question (test
        /// key null). Deleting an existing answer rewrites every column and sets Deprecated, so
        /// LoadAnswers no longer returns it. `Default` is backquoted because DEFAULT is a reserved
        /// word in SQL.
        /// </summary>
        protected void SaveOneAnswer(NonQuery q, AnswerItem s, PrimaryKey inTestTypeKey, PrimaryKey inQuestionKey)
        {
            if (s.Deleted)
            {
                // Doesn't need to save if item was deleted and new (i.e., never saved)
                if (!s.New)
                {
                    string theSQL =
                        "UPDATE testanswers SET Deprecated=@Deprecated, " +
                            "Descr=@Descr, FK_TestTypes=@FK_TestTypes, " +
                            "Failure=@Failure, InstCode=@InstCode, `Default`=@Default, " +
                            "FK_TestQuestions=@FK_TestQuestions, AudioDoc=@AudioDoc," +
                            "MinScore=@MinScore, MaxScore=@MaxScore, Internal=@Internal " +
                            "WHERE " +
                            PrimaryKey.WhereClause;
                    q.Reset(theSQL);
                    s.Key.AddWhereParms(q);
                    q.AddInputParameter("@Deprecated", true);
                    q.AddInputParameter("@Descr", s.Descr);
                    q.AddInputParameter("@FK_TestTypes", inTestTypeKey);
                    q.AddInputParameter("@Failure", (int)s.Failure);
                    q.AddInputParameter("@InstCode", (int)s.InstCode);
                    q.AddInputParameter("@Default", s.Default);
                    q.AddInputParameter("@Internal", s.Internal);
                    q.AddInputParameter("@FK_TestQuestions", inQuestionKey);
                    q.AddInputParameter("@AudioDoc", s.AudioDoc);
                    q.AddInputParameter("@MinScore", s.MinScore);
                    q.AddInputParameter("@MaxScore", s.MaxScore);
                    q.Run();
                }
            }
            else if (s.New)
            {
                // A new answer is inserted but its Key is not updated from the insert, so the
                // translation check below still sees no key.
                string theSQL =
                    "INSERT INTO testanswers SET Descr=@Descr, FK_TestTypes=@FK_TestTypes, " +
                        "Failure=@Failure, InstCode=@InstCode, `Default`=@Default, " +
                        "FK_TestQuestions=@FK_TestQuestions, AudioDoc=@AudioDoc," +
                        "MinScore=@MinScore, MaxScore=@MaxScore, Internal=@Internal";
                q.Reset(theSQL);
                q.AddInputParameter("@Descr", s.Descr);
                q.AddInputParameter("@FK_TestTypes", inTestTypeKey);
                q.AddInputParameter("@Failure", (int)s.Failure);
                q.AddInputParameter("@InstCode", (int)s.InstCode);
                q.AddInputParameter("@Default", s.Default);
                q.AddInputParameter("@Internal", s.Internal);
                q.AddInputParameter("@FK_TestQuestions", inQuestionKey);
                q.AddInputParameter("@AudioDoc", s.AudioDoc);
                q.AddInputParameter("@MinScore", s.MinScore);
                q.AddInputParameter("@MaxScore", s.MaxScore);
                q.Run();
            }
            else if (s.Changed)
            {
                string theSQL =
                    "UPDATE testanswers SET Descr=@Descr, FK_TestTypes=@FK_TestTypes, " +
                        "Failure=@Failure, InstCode=@InstCode, `Default`=@Default, " +
                        "FK_TestQuestions=@FK_TestQuestions, AudioDoc=@AudioDoc," +
                        " MinScore=@MinScore, MaxScore=@MaxScore, Internal=@Internal WHERE " +
                        PrimaryKey.WhereClause;
                q.Reset(theSQL);
                s.Key.AddWhereParms(q);
                q.AddInputParameter("@Descr", s.Descr);
                q.AddInputParameter("@FK_TestTypes", inTestTypeKey);
                q.AddInputParameter("@Failure", (int)s.Failure);
                q.AddInputParameter("@InstCode", (int)s.InstCode);
                q.AddInputParameter("@Default", s.Default);
                q.AddInputParameter("@Internal", s.Internal);
                q.AddInputParameter("@FK_TestQuestions", inQuestionKey);
                q.AddInputParameter("@AudioDoc", s.AudioDoc);
                q.AddInputParameter("@MinScore", s.MinScore);
                q.AddInputParameter("@MaxScore", s.MaxScore);
                q.Run();
            }

            // Translations are saved after the row in every branch. For an answer without a key,
            // HasTranslations returns false and nothing is saved.
            if (s.HasTranslations(mConnMgr))
            {
                foreach (CTranslation t in s.Translations)
                {
                    t.Save(mConnMgr);
                }
            }
        }

        /// <summary>
        /// Test-level answers, so the question key passed is null.
        /// </summary>
        protected void SaveAnswers()
        {
            NonQuery    upd = new NonQuery(mConnMgr);
            foreach (AnswerItem s in lv_Answers.Items)
            {
                SaveOneAnswer(upd, s, mTestTypeKey, null);
            }
            upd.Close();
        }

        /// <summary>
        /// Builds AltOrds text from Ordinals, the reverse of QuestionItem's parse: { 3, 5, 7 }
        /// becomes "3,5,7" and null stays null. An empty array is not handled: Ordinals[0] throws.
        /// </summary>
        protected string ComputeAltOrdsForSave(QuestionItem inQuestion)
        {
            if (inQuestion.Ordinals == null)
                return null;
            string      res = inQuestion.Ordinals[0].ToString();
            for (int i = 1; i < inQuestion.Ordinals.Length; ++i)
                res = res + "," + inQuestion.Ordinals[i].ToString();
            return res;
        }

        /// <summary>
        /// For each question it writes the row (deprecate, insert or update), then its
        /// translations, then its own answers. A closing pass then stores references to questions
        /// that had no key when they were linked.
        /// </summary>
        protected void SaveQuestions()
        {
            NonQuery    upd = new NonQuery(mConnMgr);
            foreach (QuestionItem i in lv_Questions.Items)
            {
                if (i.Deleted)
                {
                    // Doesn't need to save if item was deleted and new (i.e., never saved)
                    if (!i.New)
                    {
                        // A removed question that already exists is deprecated with all its
                        // columns rewritten, so LoadQuestions skips it.
                        string theSQL = 
                                "UPDATE testquestions SET Deprecated=@Deprecated,FK_TestTypes=@FK_TestTypes,Question=@Question, Type=@Type, ID=@ID, "+
                                "Ordinal=@Ordinal, AltOrds=@AltOrds, FK_RefQuestion=@FK_RefQuestion,DepType=@DepType, AudioDoc=@AudioDoc, "+
                                "Charts=@Charts, Unit=@Unit, Units=@Units, UnitType=@UnitType WHERE " + PrimaryKey.WhereClause;
                        upd.Reset(theSQL);
                        i.Key.AddWhereParms(upd);
                        upd.AddInputParameter("@Deprecated", true);
                        upd.AddInputParameter("@FK_TestTypes", mTestTypeKey);
                        upd.AddInputParameter("@Question", i.Question);
                        upd.AddInputParameter("@Type", (int)i.QuestionType);
                        upd.AddInputParameter("@ID", i.ID);
                        upd.AddInputParameter("@Ordinal", i.Ordinal);
                        upd.AddInputParameter("@AltOrds", ComputeAltOrdsForSave(i));
                        upd.AddInputParameter("@FK_RefQuestion", i.RefQuestionKey);
                        upd.AddInputParameter("@DepType", (int)i.DepType);
                        upd.AddInputParameter("@AudioDoc", i.AudioDoc);
                        upd.AddInputParameter("@Charts", i.Charts);
                        upd.AddInputParameter("@Unit", i.Unit);
                        upd.AddInputParameter("@Units", i.Units);
                        upd.AddInputParameter("@UnitType", (int)i.UnitType);
                        upd.Run();
                    }
                }
                else if (i.New)
                {
                    string theSQL =
                        "INSERT INTO testquestions SET FK_TestTypes=@FK_TestTypes,Question=@Question, Type=@Type, ID=@ID, " +
                            "Ordinal=@Ordinal, AltOrds=@AltOrds, FK_RefQuestion=@FK_RefQuestion,DepType=@DepType, AudioDoc=@AudioDoc, " +
                            "Charts=@Charts, Unit=@Unit, Units=@Units, UnitType=@UnitType";
                    upd.Reset(theSQL);
                    upd.AddInputParameter("@FK_TestTypes", mTestTypeKey);
                    upd.AddInputParameter("@Question", i.Question);
                    upd.AddInputParameter("@Type", (int)i.QuestionType);
                    upd.AddInputParameter("@ID", i.ID);
                    upd.AddInputParameter("@Ordinal", i.Ordinal);
                    upd.AddInputParameter("@AltOrds", ComputeAltOrdsForSave(i));
                    upd.AddInputParameter("@FK_RefQuestion", i.RefQuestionKey);
                    upd.AddInputParameter("@DepType", (int)i.DepType);
                    upd.AddInputParameter("@AudioDoc", i.AudioDoc);
                    upd.AddInputParameter("@Charts", i.Charts);
                    upd.AddInputParameter("@Unit", i.Unit);
                    upd.AddInputParameter("@Units", i.Units);
                    upd.AddInputParameter("@UnitType", (int)i.UnitType);
                    // The inserted key is stored on the item at once, so its translations, its
                    // answers and the reference pass below can use it.
                    i.Key = upd.Run("testquestions");
                }
                else if (i.Changed)
                {
                    string theSQL =
                        "UPDATE testquestions SET FK_TestTypes=@FK_TestTypes,Question=@Question, Type=@Type, ID=@ID, " +
                            "Ordinal=@Ordinal, AltOrds=@AltOrds, FK_RefQuestion=@FK_RefQuestion,DepType=@DepType, AudioDoc=@AudioDoc, " +
                            "Charts=@Charts, Unit=@Unit, Units=@Units, UnitType=@UnitType WHERE " + PrimaryKey.WhereClause;
                    upd.Reset(theSQL);
                    i.Key.AddWhereParms(upd);
                    upd.AddInputParameter("@FK_TestTypes", mTestTypeKey);
                    upd.AddInputParameter("@Question", i.Question);
                    upd.AddInputParameter("@Type", (int)i.QuestionType);
                    upd.AddInputParameter("@ID", i.ID);
                    upd.AddInputParameter("@Ordinal", i.Ordinal);
                    upd.AddInputParameter("@AltOrds", ComputeAltOrdsForSave(i));
                    upd.AddInputParameter("@FK_RefQuestion", i.RefQuestionKey);
                    upd.AddInputParameter("@DepType", (int)i.DepType);
                    upd.AddInputParameter("@AudioDoc", i.AudioDoc);
                    upd.AddInputParameter("@Charts", i.Charts);
                    upd.AddInputParameter("@Unit", i.Unit);
                    upd.AddInputParameter("@Units", i.Units);
                    upd.AddInputParameter("@UnitType", (int)i.UnitType);
                    upd.Run();
                }

                // Don't refactor this out, because we need i.Key set before saving it
                if (i.HasTranslations(mConnMgr))
                {
                    foreach (CTranslation t in i.Translations)
                    {
                        t.Save(mConnMgr);
                    }
                }

                // Each answer gets this question's key and a null test key, so LoadAnswers does
                // not list it. Answers of a deleted question are still processed by their own
                // flags.
                if (i.Results != null)
                {
                    foreach (AnswerItem s in i.Results)
                    {
                        SaveOneAnswer(upd, s, null, i.Key);
                    }
                }
            }

            // Once everything has been saved, the reference Question stuff needs to be fixed up.
            foreach (QuestionItem i in lv_Questions.Items)
            {
                // A set RefQuestion with a null key means the target was unsaved when linked.
                // After the first loop it has a key. Example: new question B refers to new
                // question A; B is written with a null FK_RefQuestion, then fixed here.
                if (i.RefQuestion != null && i.RefQuestionKey == null)
                {
                    i.RefQuestionKey = i.RefQuestion.Key;
                    string  theSQL = "UPDATE testquestions SET FK_RefQuestion=@FK_RefQuestion WHERE " +
                                     PrimaryKey.WhereClause;
                    upd.Reset(theSQL);
                    i.Key.AddWhereParms(upd);
                    upd.AddInputParameter("@FK_RefQuestion", i.RefQuestionKey);
                    upd.Run();
                }
            }

            upd.Close();
        }

        /// <summary>
        /// Each requirement saves itself under the eTestType owner with this test's key, which
        /// SaveGeneral has already assigned.
        /// </summary>
        private void SaveReqs()
        {
            if (mReqs == null)
                return;

            foreach (Scheduling.LVI_Requirement r in mReqs)
            {
                r.Save(mConnMgr, PrimaryKey.EOwner.eTestType, mTestTypeKey);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// SaveGeneral must run first so a new test has a key before the dependent rows are
        /// written. An exception in any step escapes the handler before DialogResult and Close, so
        /// the dialog stays open.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            SaveGeneral();
            SaveReqs();
            SaveSubTests();
            SaveAnswers();
            SaveQuestions();
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        #region SubTests
        /// <summary>
        /// Offers every non-deprecated test except this one and those already listed. The user's
        /// pick is added as a new link, written on save.
        /// </summary>
        private void b_STAdd_Click(object sender, System.EventArgs e)
        {
            // Load items
            PKListDialog            d = new PKListDialog("Add Sub Test", "Select an existing test to add to this test:", false);
            d.AddColumn("Test", 140);
            d.AddColumn("Description", 200);
            d.AddColumn("Type", 60);
            string                  theSQL = "SELECT * FROM testtypes WHERE Deprecated=@Deprecated ORDER BY Name";
            Query                   sel = new Query(mConnMgr, theSQL, "testtypes", false);
            sel.AddInputParameter("@Deprecated", false);
            DataTable               table = sel.Run();
            sel.Close();
            foreach (DataRow r in table.Rows)
            {
                // The test's own row is skipped by comparing its key with the raw PK_Index value.
                long                key = (long)r["PK_Index"];
                // skip itself
                if (mTestTypeKey != null && mTestTypeKey == key)
                    continue;

                // This skips the items that are already in the list
                bool                found = false;
                // Rows marked Deleted still count as listed, so a removed link cannot be added
                // again before saving.
                foreach (SubTestItem i in lv_SubTests.Items)
                {
                    if (i.TestType == key)
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                    continue;
                    
                Tests.ETestTypes    t = (Tests.ETestTypes)(int)(long)r["Type"];
                string[]            s = new string[]{ r["Name"] as string, r["Descr"] as string, Tests.TypeName(t) };
                d.AddRow(r, s);
            }

            if (d.ShowDialog(this) == DialogResult.Cancel)
                return;

            // Rereads the chosen test from testtypes to fill the row.
            SubTestItem     newItem = new SubTestItem(mConnMgr, d.Selection);
            lv_SubTests.Items.Add(newItem);
        }

        /// <summary>
        /// Opens a nested editor on the linked test, which saves its own changes. On OK this row is
        /// only redrawn from the values it already holds; the edited test is not reread.
        /// </summary>
        private void DoEditSubtest()
        {
            if (lv_SubTests.SelectedItems.Count == 0)
                return;

            SubTestItem     i = (SubTestItem)lv_SubTests.SelectedItems[0];
            EditTestSuite   d = new EditTestSuite(mConnMgr, i.TestType);
            if (d.ShowDialog(this) == DialogResult.Cancel)
                return;
            i.UpdateItems();
        }

        private void b_STEdit_Click(object sender, System.EventArgs e)
        {
            DoEditSubtest();
        }

        private void lv_SubTests_DoubleClick(object sender, System.EventArgs e)
        {
            DoEditSubtest();
        }

        /// <summary>
        /// Marks the selected link for deletion and shows it in red. The row stays in the list
        /// until save, and nothing here clears the mark.
        /// </summary>
        private void b_STRemove_Click(object sender, System.EventArgs e)
        {
            if (lv_SubTests.SelectedItems.Count == 0)
                return;

            SubTestItem     i = (SubTestItem)lv_SubTests.SelectedItems[0];
            i.ForeColor = System.Drawing.Color.Red;
            i.Deleted = true;
        }

        /// <summary>
        /// Creates a test in a nested editor in sub-test mode, which inserts it on its own save.
        /// The key it returns is then used to add a new link row here.
        /// </summary>
        private void b_STNew_Click(object sender, System.EventArgs e)
        {
            EditTestSuite   d = new EditTestSuite(mConnMgr, Tests.ETestTypes.eSubTest);
            if (d.ShowDialog(this) == DialogResult.Cancel)
                return;
            SubTestItem     i = new SubTestItem(mConnMgr, d.TestTypeKey);
            lv_SubTests.Items.Add(i);
        }
        #endregion

        #region Answers
        /// <summary>
        /// Starts from a blank, non-default "pass" answer, which the result dialog edits in place.
        /// It is added to the list only on OK.
        /// </summary>
        private void b_AnsAdd_Click(object sender, System.EventArgs e)
        {
            AnswerItem          i = new AnswerItem("", Tests.EFailureCode.ePass, false);
            Define_TestResult   d = new Define_TestResult(mConnMgr, i, null);
            if (d.ShowDialog(this) == DialogResult.Cancel)
                return;
            lv_Answers.Items.Add(i);
        }

        /// <summary>
        /// The dialog result is ignored, because the dialog edits the item directly.
        /// </summary>
        private void DoEditAnswer()
        {
            if (lv_Answers.SelectedItems.Count == 0)
                return;

            AnswerItem          i = (AnswerItem)lv_Answers.SelectedItems[0];
            Define_TestResult   d = new Define_TestResult(mConnMgr, i, null);
            d.ShowDialog(this);
            // Doesn't really need to do anything here since we update fields in place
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
        /// Marks the answer for deprecation on save and shows it in red.
        /// </summary>
        private void b_AnsRemove_Click(object sender, System.EventArgs e)
        {
            if (lv_Answers.SelectedItems.Count == 0)
                return;

            AnswerItem      i = (AnswerItem)lv_Answers.SelectedItems[0];
            i.Deleted = true;
            i.ForeColor = System.Drawing.Color.Red;
        }
        #endregion

        #region Questions
        /// <summary>
        /// Lists the exam-relevant and exam-S-relevant questions a question may refer to, excluding
        /// the question itself. Rows marked Deleted are included. Passing null excludes nothing.
        /// </summary>
        private ArrayList GetReferenceQuestions(QuestionItem inQuestion)
        {
            ArrayList       refs = new ArrayList();

            foreach (QuestionItem q in lv_Questions.Items)
            {
                if (inQuestion == q)
                    continue;
                if (q.QuestionType == Tests.EQuestionTypes.eExamRelevant || 
                    q.QuestionType == Tests.EQuestionTypes.eExamSRelevant)
                    refs.Add(q);
            }

            return refs;
        }

        /// <summary>
        /// The question dialog receives every reference candidate. On OK the question it built is
        /// appended.
        /// </summary>
        private void b_QAdd_Click(object sender, System.EventArgs e)
        {
            Define_TestQuestion d = new Define_TestQuestion(mConnMgr, null, GetReferenceQuestions(null), null);
            if (d.ShowDialog(this) == DialogResult.Cancel)
                return;

            lv_Questions.Items.Add(d.QuestionItem);
        }

        /// <summary>
        /// Edits the selected question in place. On OK its row text is rebuilt from the item.
        /// </summary>
        private void DoEditQuestion()
        {
            if (lv_Questions.SelectedItems.Count == 0)
                return;

            QuestionItem    i = (QuestionItem)lv_Questions.SelectedItems[0];
            Define_TestQuestion d = new Define_TestQuestion(mConnMgr, i, GetReferenceQuestions(i), null);
            if (d.ShowDialog(this) == DialogResult.Cancel)
                return;
            i.UpdateItems();
        }

        private void b_QEdit_Click(object sender, System.EventArgs e)
        {
            DoEditQuestion();
        }

        private void lv_Questions_DoubleClick(object sender, System.EventArgs e)
        {
            DoEditQuestion();
        }

        /// <summary>
        /// Marks the question for deprecation on save and shows it in red. Its answers are still
        /// passed to SaveOneAnswer with their own flags.
        /// </summary>
        private void b_QRemove_Click(object sender, System.EventArgs e)
        {
            if (lv_Questions.SelectedItems.Count == 0)
                return;

            QuestionItem    i = (QuestionItem)lv_Questions.SelectedItems[0];
            i.Deleted = true;
            i.ForeColor = System.Drawing.Color.Red;
        }
        #endregion
        #endregion

        /// <summary>
        /// Appends a preset set of answers, marking one as default each time. Nothing checks for
        /// existing answers, so presets accumulate, and WinForms raises this event only when the
        /// index changes, so the same preset cannot be chosen twice in a row.
        /// </summary>
        private void cb_AddDefAns_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            switch (cb_AddDefAns.SelectedIndex)
            {
                case 0: // Pass/Fail
                    lv_Answers.Items.Add(new AnswerItem("Pass", Tests.EFailureCode.ePass, true));
                    lv_Answers.Items.Add(new AnswerItem("Fail", Tests.EFailureCode.eFail, false));
                    break;
                case 1: // Yes/No
                    lv_Answers.Items.Add(new AnswerItem("Yes", Tests.EFailureCode.ePass, true));
                    lv_Answers.Items.Add(new AnswerItem("No", Tests.EFailureCode.eFail, false));
                    break;
                case 2: // Yes/No Inverted
                    lv_Answers.Items.Add(new AnswerItem("Yes", Tests.EFailureCode.eFail, false));
                    lv_Answers.Items.Add(new AnswerItem("No", Tests.EFailureCode.ePass, true));
                    break;
                case 3: // Positive/Negative
                    lv_Answers.Items.Add(new AnswerItem("Negative", Tests.EFailureCode.ePass, true));
                    lv_Answers.Items.Add(new AnswerItem("Positive", Tests.EFailureCode.eFail, false));
                    break;
                case 4: // Standard Deception Analysis
                    // The five deception-analysis answers carry inst codes, which UpdateItems
                    // shows after the failure code.
                    lv_Answers.Items.Add(new AnswerItem("No Deception Indicated", Tests.EFailureCode.ePass, true, Tests.EInstCode.eTruthful));
                    lv_Answers.Items.Add(new AnswerItem("Inconclusive", Tests.EFailureCode.ePass, false, Tests.EInstCode.eInconclusive));
                    lv_Answers.Items.Add(new AnswerItem("Deception Indicated", Tests.EFailureCode.eFail, false, Tests.EInstCode.eDeceptive));
                    lv_Answers.Items.Add(new AnswerItem("Not Tested", Tests.EFailureCode.eFail, false, Tests.EInstCode.eNotTested));
                    lv_Answers.Items.Add(new AnswerItem("No Show", Tests.EFailureCode.eFail, false, Tests.EInstCode.eNoShow));
                    break;
            }
        }

        #region Checkbox Event Handlers
        /// <summary>
        /// Asks for confirmation only when the box becomes checked outside a load. Answering No
        /// clears it, which raises this handler again with Checked false, and that call does
        /// nothing.
        /// </summary>
        private void c_UseCBSV_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            if (c_UseCBSV.Checked)
            {
                if (MessageBox.Show(
                    this,
                    "Are you sure that you want to specify automatic SSN verification for this test type?  Normally, you should add a sub-test that specifies this attribute.  It should not be added to a top-level test unless you know what you are doing.",
                    "Automatic SSN Verification?",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    c_UseCBSV.Checked = false;
                }
            }
        }

        /// <summary>
        /// Same confirm-or-clear pattern as UseCBSV, for the SDN flag.
        /// </summary>
        private void c_UseSDN_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            if (c_UseSDN.Checked)
            {
                if (MessageBox.Show(
                    this,
                    "Are you sure that you want to specify automatic SDN (Terroist Watch List) verification for this test type?  Normally, you should add a sub-test that specifies this attribute.  It should not be added to a top-level test unless you know what you are doing.",
                    "Automatic SDN Verification?",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    c_UseSDN.Checked = false;
                }
            }
        }
        #endregion

        #region Fringe Types (Stimulation)
        /// <summary>
        /// Clears lv_FringeTypes, then adds one fringe row per testfringetypes record of this test.
        /// </summary>
        private void LoadFringe()
        {
            lv_FringeTypes.Items.Clear();
            const string theSQL = "SELECT * FROM testfringetypes WHERE FK_TestTypes=@FK_TestTypes";
            Query sel = new Query(mConnMgr, theSQL, "testfringetypes", false);
            sel.AddInputParameter("@FK_TestTypes", mTestTypeKey);
            DataTable table = sel.Run();
            sel.Close();

            foreach (DataRow row in table.Rows)
            {
                Tests.TestFringe f = new Tests.TestFringe(row);
                lv_FringeTypes.Items.Add(f);
            }
        }

        /// <summary>
        /// The fringe dialog receives this test's key and returns the new fringe on OK.
        /// </summary>
        private void b_AddFringe_Click(object sender, System.EventArgs e)
        {
            EditTestFringeType  d = new EditTestFringeType(mConnMgr, PrimaryKey.EOwner.eTestType, mTestTypeKey, null);
            if (d.ShowDialog(this) == DialogResult.Cancel)
                return;

            lv_FringeTypes.Items.Add(d.Fringe);
        }

        private void b_EditFringe_Click(object sender, System.EventArgs e)
        {
            DoEditFringe();
        }

        private void lv_FringeTypes_DoubleClick(object sender, System.EventArgs e)
        {
            DoEditFringe();
        }

        /// <summary>
        /// Edits the selected fringe in place and redraws its row on OK.
        /// </summary>
        private void DoEditFringe()
        {
            if (lv_FringeTypes.SelectedItems.Count == 0)
                return;

            Tests.TestFringe f = (Tests.TestFringe)lv_FringeTypes.SelectedItems[0];
            EditTestFringeType  d = new EditTestFringeType(mConnMgr, PrimaryKey.EOwner.eTestType, mTestTypeKey, f);
            if (d.ShowDialog(this) == DialogResult.Cancel)
                return;

            f.UpdateItems();
        }
        #endregion

        private void tp_General_Click(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Shows the TeleTester controls for eTeleTester and eTTPolygraph. The definition combo is
        /// shown for eTTPolygraph and ePolygraphQs and filled on first need. Runs when
        /// SetupTypeMenu selects an entry as well as when the user picks one.
        /// </summary>
        private void cb_Type_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            bool    tt = (mTypeMap[cb_Type.SelectedIndex] == Tests.ETestTypes.eTeleTester ||
                mTypeMap[cb_Type.SelectedIndex] == Tests.ETestTypes.eTTPolygraph);
            l_TeleTester.Visible = tt;
            l_TTAudioDoc.Visible = tt;
            c_TTAudioIntro.Visible = tt;
            if (mTypeMap[cb_Type.SelectedIndex] == Tests.ETestTypes.eTTPolygraph ||
                mTypeMap[cb_Type.SelectedIndex] == Tests.ETestTypes.ePolygraphQs)
            {
                if (cb_TestDef.Items.Count == 0)
                    LoadTestDefs();
                cb_TestDef.Visible = true;
            }
            else
                cb_TestDef.Visible = false;
        }

        /// <summary>
        /// Outside a load, clearing the box just hides the document label and keeps the key.
        /// Checking it opens the document picker on the current key. Cancel or an empty choice
        /// clears the box again, which re-enters this handler on its unchecked path.
        /// </summary>
        private void c_TTAudioIntro_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mLoading)
                return;

            if (c_TTAudioIntro.Checked == false) 
            {
                l_TTAudioDoc.Visible = false;
                return;
            }
            l_TTAudioDoc.Visible = true;

            Documents   d = new Documents(
                mConnMgr, 
                PrimaryKey.EOwner.eTestType, 
                "Intro Files");
            d.AllowSelect = true;
            d.SelectedDocumentKey = mAudioDocumentKey;
            if (d.ShowDialog(this) == DialogResult.Cancel)
            {
                c_TTAudioIntro.Checked = false;
                return;
            }

            PKListItem  i = d.SelectedDocument;
            // An empty choice clears the key and label, so SaveGeneral writes null.
            if (i == null)
            {
                c_TTAudioIntro.Checked = false;
                mAudioDocumentKey = null;
                l_TTAudioDoc.Text = "";
                return;
            }
            // The box is already checked here, so this assignment raises no event.
            c_TTAudioIntro.Checked = true;
            mAudioDocumentKey = i.Key;
            // The label shows the selected document's second column text.
            l_TTAudioDoc.Text = i.SubItems[1].Text;
        }

        /// <summary>
        /// The dependency editor works directly on the stored test key, so for a new test it
        /// receives null.
        /// </summary>
        private void d_EditQuestionDeps_Click(object sender, System.EventArgs e)
        {
            EditQuestionDeps    d = new EditQuestionDeps(mConnMgr, mTestTypeKey, null);
            // don't need a result...we just edit the question dependencies
            d.ShowDialog(this);
        }

        /// <summary>
        /// The chosen criteria stays in memory until SaveGeneral writes it.
        /// </summary>
        private void b_Criteria_Click(object sender, EventArgs e)
        {
            CriteriaSys.GlobalCriteria      d = new CriteriaSys.GlobalCriteria(mConnMgr, "TESTS", true);
            if (d.ShowDialog(this) == DialogResult.Cancel)
                return;
            mCriteriaKey = d.Selection;
            l_Criteria.Text = d.SelectionName;
        }
        /// <summary>
        /// The requirements dialog receives the current list, which may be null. On OK its result
        /// replaces mReqs for SaveReqs to write.
        /// </summary>
        private void b_EditReqs_Click(object sender, System.EventArgs e)
        {
            SiteAuths   d = new SiteAuths(mConnMgr, mReqs, null);
            if (d.ShowDialog(this) == DialogResult.Cancel)
                return;

            mReqs = d.Requirements;
        }

        /// <summary>
        /// Opens the checklist editor for this test key. Its result is not used.
        /// </summary>
        private void b_ChecklistEditor_Click(object sender, EventArgs e)
        {
            ChecklistEditor     d = new ChecklistEditor(mConnMgr, PrimaryKey.EOwner.eTestType, mTestTypeKey);
            d.ShowDialog(this);
        }
    }
}
