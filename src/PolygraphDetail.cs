/*
 * Loads polygraph test series, their questions, answer choices and recorded responses from the
 * database, shows each series as a list-view row, builds a multi-section detail report from it,
 * and writes new series and per-series question overrides. TestItem is filled from one BaseTestSQL
 * row; LoadQuestionsAsync then gives it sub-test TestItems and an ordinal-sorted list of Question
 * objects, plus QuestionProxy entries for alternate ordinals. GetDetailReport forces that load,
 * then fills the main, pretest, exam and posttest subreports in that order from the same question
 * list. CreateTestSeries writes the series, root result and sub-test results and moves
 * schedule-owned contacts and documents onto the new series.
 */
using HQ.Accounting;
using HQ.Polygraphs;
using HQ.Reports;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace HQ
{
    /// <summary>
    /// Groups the nested test, question and answer types with static loaders, report builders and
    /// record creators; it has no instance fields, and each static member works only through the
    /// ConnMgr passed to it.
    /// </summary>
    public class PolygraphDetail
    {
        /// <summary>
        /// One answer choice of a question, built from a testanswers row or copied from another
        /// Answer; its list text is the default-language description, and other languages are
        /// fetched on demand through AnswerForLang.
        /// </summary>
        public class Answer : PKListItem
        {
            private string mDescr = null;
            /// <summary>
            /// Stays 0 when the row's Failure column is null; the constructor unboxes the column as
            /// a byte, so the stored type must match for the cast to succeed.
            /// </summary>
            private Tests.EFailureCode mFailureCode = 0;
            private bool mDefault = false;
            /// <summary>
            /// Holds the translation fetched by the first AnswerForLang call that reaches the
            /// database, so later calls skip the lookup.
            /// </summary>
            private CTranslation mTranslation = null;
            private Tests.EInstCode mInstCode = Tests.EInstCode.eNoInstCode;

            /// <summary>
            /// Reads Descr, Default, Failure and InstCode from a testanswers row. InstCode is
            /// unboxed straight to int, so a null or differently typed column throws an
            /// InvalidCastException, while a null Failure just leaves the failure code at 0.
            /// </summary>
            public Answer(DataRow inRow)
                : base(inRow)
            {
                mDescr = inRow["Descr"] as string;
                mDefault = Query.ExtractBool(inRow, "Default", false);
                if (!inRow.IsNull("Failure"))
                    mFailureCode = (Tests.EFailureCode)((byte)inRow["Failure"]);
                mInstCode = (Tests.EInstCode)((int)inRow["InstCode"]);
                // Runs after mDescr is assigned because the list text is taken from it.
                UpdateItems();
            }

            /// <summary>
            /// Copies description, default flag, failure code and instrument code but passes a null
            /// key to the base, so the copy has no database identity and its translation cache
            /// starts empty; Question's copy constructor uses this so a copied question never
            /// shares answer objects with its source.
            /// </summary>
            public Answer(Answer inAnswer)
                : base((PrimaryKey)null)
            {
                mDescr = inAnswer.mDescr;
                mDefault = inAnswer.mDefault;
                mFailureCode = inAnswer.mFailureCode;
                mInstCode = inAnswer.mInstCode;
                UpdateItems();
            }

            public override void UpdateItems()
            {
                SetItems(mDescr, null);
            }

            public string DefLangAnswer { get { return mDescr; } }

            public bool Default
            {
                get { return mDefault; }
            }

            public Tests.EFailureCode FailureCode
            {
                get { return mFailureCode; }
            }

            public Tests.EInstCode InstCode
            {
                get { return mInstCode; }
            }

            /// <summary>
            /// Returns the default-language description without touching the database when the
            /// language is null, the default, or unknown. Otherwise it asks CTranslator once,
            /// passing this answer's key and description, keeps the result in mTranslation, and
            /// falls back to the description when no connection was given, nothing was found, or
            /// the translation text is null.
            /// </summary>
            public string AnswerForLang(ConnMgr inConnMgr, CLang inLang)
            {
                if (inLang == null || inLang == CLang.Default ||
                    inLang.Lang == CLang.ELang.eUnknown)
                    return mDescr;
                if (mTranslation == null && inConnMgr != null)
                    mTranslation = CTranslator.Translate(inConnMgr, PrimaryKey.EOwner.eTestAnswers, Key, inLang, mDescr);
                if (mTranslation == null)
                    return mDescr;
                return (mTranslation.Translation == null) ? mDescr : mTranslation.Translation;
            }
        }

        /// <summary>
        /// One question of a test, optionally paired with the examinee's recorded response:
        /// selected answer, free-text response, pretest and posttest notes, client interview,
        /// instrument comments and code. LoadQuestionsAsync and the report builders handle it
        /// through IQuestion so QuestionProxy entries can sit in the same list.
        /// </summary>
        public class Question : IQuestion
        {
            private TestItem mTestItem;

            private PrimaryKey mQuestionKey = null;
            /// <summary>
            /// Points at another question; PrepareExamQuestions lists every question whose
            /// reference matches an exam-relevant question, or the question it replaces, in that
            /// question's References column.
            /// </summary>
            private PrimaryKey mReferenceQuestionKey = null;
            /// <summary>
            /// Set for a per-result override made by ModifyQuestion and for copies made by the copy
            /// constructor; LoadQuestionsAsync removes the question this key names from the list.
            /// </summary>
            private PrimaryKey mReplaceQuestionKey = null;
            private string mQuestion = null;
            private Tests.EQuestionTypes mQuestionType;
            private string mID = null;
            private int mOrdinal = 0;
            /// <summary>
            /// Alternate positions parsed from the comma-separated AltOrds column, null when that
            /// column is null; LoadQuestionsAsync inserts one QuestionProxy per entry.
            /// </summary>
            private int[] mOrdinals = null;
            private int mCharts = 0;
            /// <summary>
            /// Translation fetched by the first QuestionForLang call that reaches the database;
            /// ModifyQuestion clears it when the default-language text changes.
            /// </summary>
            private CTranslation mTranslation = null;

            private PrimaryKey mAnswerKey = null;
            private ArrayList mAnswers = null;
            /// <summary>
            /// Stays -1 until an answer whose key matches mAnswerKey is added; the Answer getter
            /// returns null while it is -1.
            /// </summary>
            private int mAnswerIndex = -1;

            /// <summary>
            /// Set only by the response branch of the constructor, the copy constructor or the
            /// ResponseKey setter; HasResponse is true whenever it is non-null.
            /// </summary>
            private PrimaryKey mResponseKey = null;
            private string mResponse = null;
            private string mPretest = null;
            private string mPostTest = null;
            private string mClientInterview = null;
            private string mComments = null;
            private Tests.EInstCode mInstCode;

            public string GUID { get; set; }
            /// <summary>
            /// Set by LoadQuestionsAsync once proxies for every alternate ordinal have been
            /// inserted, so its repeat-until-stable loop expands each question only once.
            /// </summary>
            public bool CopiesInserted { get; set; }

            /// <summary>
            /// Builds a question from a row whose column names match the queries in
            /// LoadQuestionsAsync. inHasResponse must be true only when the row also carries the
            /// testresponses columns (AnswerKey, ResponseKey, Response and the interview fields);
            /// rows read straight from testquestions lack them and pass false. Charts, Ordinal and
            /// UnitType are unboxed as int and QuestionType as byte, so those columns must be
            /// non-null with those types.
            /// </summary>
            public Question(TestItem inTestItem, DataRow inRow, bool inHasResponse)
            {
                mTestItem = inTestItem;

                mQuestionKey = new PrimaryKey(inRow, "QuestionKey", PrimaryKey.EOwner.eUnknown);

                if (!inRow.IsNull("FK_RefQuestion"))
                    mReferenceQuestionKey = new PrimaryKey(inRow, "FK_RefQuestion", PrimaryKey.EOwner.eUnknown);

                if (!inRow.IsNull("FK_Replaces"))
                    mReplaceQuestionKey = new PrimaryKey(inRow, "FK_Replaces", PrimaryKey.EOwner.eUnknown);

                mQuestion = inRow["Question"] as string;
                mID = inRow["ID"] as string;
                mCharts = (int)inRow["Charts"];
                mQuestionType = (Tests.EQuestionTypes)((byte)inRow["QuestionType"]);
                // A null Value column leaves the backing value null, so HasValue is false and
                // Value reads 0; a stored 12 gives Value 12 and HasValue true.
                if (!inRow.IsNull("Value"))
                {
                    Value = (int)inRow["Value"];
                    HasValue = true;
                }

                UnitType = (Tests.EQuestionUnitType)(int)inRow["UnitType"];
                Unit = inRow["Unit"] as string;
                Units = inRow["Units"] as string;

                mOrdinal = (int)inRow["Ordinal"];
                // AltOrds is split on commas and each piece parsed with int.Parse, e.g. "15,40"
                // gives {15, 40}; a blank piece, such as the one a trailing comma leaves, throws a
                // FormatException.
                if (!inRow.IsNull("AltOrds"))
                {
                    char[] separators = { ',' };
                    string[] strs = ((string)inRow["AltOrds"]).Split(separators);
                    mOrdinals = new int[strs.Length];
                    for (int i = 0; i < strs.Length; i++)
                    {
                        mOrdinals[i] = int.Parse(strs[i]);
                    }
                }
                // Response-side fields are read only for rows joined to testresponses; for plain
                // definition rows they stay null, Inactive stays false and HasResponse is false.
                if (inHasResponse)
                {
                    if (!inRow.IsNull("AnswerKey"))
                        mAnswerKey = new PrimaryKey(inRow, "AnswerKey", PrimaryKey.EOwner.eUnknown);

                    Inactive = Query.ExtractBool(inRow, "InactiveQuestion", false);

                    mResponseKey = new PrimaryKey(inRow, "ResponseKey", PrimaryKey.EOwner.eUnknown);
                    mResponse = inRow["Response"] as string;
                    mPretest = inRow["Pretest"] as string;
                    mPostTest = inRow["Posttest"] as string;
                    mClientInterview = inRow["ClientInterview"] as string;
                    mComments = inRow["InstComments"] as string;
                    // A null InstResponseCode leaves mInstCode at the enum's zero value.
                    if (!inRow.IsNull("InstResponseCode"))
                        mInstCode = (Tests.EInstCode)Query.ExtractForEnum(inRow, "InstResponseCode");
                }
            }

            /// <summary>
            /// Makes an editable copy of another question: the copy has no QuestionKey of its own
            /// and its ReplaceQuestionKey is the source's key, so it stands as a replacement for
            /// the source. Answers are duplicated through Answer's copy constructor, while the
            /// alternate ordinal array is the same array instance as the source's.
            /// </summary>
            public Question(Question inQuestion)
            {
                mTestItem = inQuestion.mTestItem;

                mReplaceQuestionKey = inQuestion.mQuestionKey;
                mReferenceQuestionKey = inQuestion.mReferenceQuestionKey;
                mQuestion = inQuestion.mQuestion;
                mQuestionType = inQuestion.mQuestionType;
                mID = inQuestion.mID;
                mCharts = inQuestion.mCharts;
                mOrdinal = inQuestion.mOrdinal;
                mOrdinals = inQuestion.mOrdinals;
                _Value = inQuestion._Value;
                UnitType = inQuestion.UnitType;
                Unit = inQuestion.Unit;
                Units = inQuestion.Units;

                if (inQuestion.Answers != null)
                {
                    foreach (Answer answer in inQuestion.mAnswers)
                    {
                        Answer newAnswer = new Answer(answer);
                        Add(newAnswer);
                    }
                }

                // Assigned after the answers are added, so the source's selection index wins over
                // whatever Add chose; it still points at the right answer because the copies were
                // added in the source's order.
                mAnswerIndex = inQuestion.mAnswerIndex;

                mResponseKey = inQuestion.mResponseKey;
                mResponse = inQuestion.mResponse;
                mPretest = inQuestion.mPretest;
                mPostTest = inQuestion.mPostTest;
                mComments = inQuestion.mComments;
                mInstCode = inQuestion.mInstCode;
            }

            public TestItem TestItem
            {
                get { return mTestItem; }
            }

            public string DefLangQuestion
            {
                get { return mQuestion; }
                set { mQuestion = value; }
            }

            public Tests.EQuestionTypes QuestionType
            {
                get { return mQuestionType; }
                set { mQuestionType = value; }
            }

            public string ID
            {
                get { return mID; }
                set { mID = value; }
            }

            public int Charts
            {
                get { return mCharts; }
                set { mCharts = value; }
            }

            public bool HasValue
            {
                get { return _Value.HasValue; }
                // Setting true keeps an existing value or starts at 0; setting false clears it,
                // after which Value reads 0. Example: Value=7 then HasValue=false leaves HasValue
                // false and Value 0.
                set { _Value = value ? (_Value ?? 0) : (int?)null; }
            }
            /// <summary>
            /// Single nullable store behind both HasValue and Value, so the two can never disagree.
            /// </summary>
            private int? _Value { get; set; }

            public int Value
            {
                get { return _Value ?? 0; }
                set { _Value = value; }
            }

            public Tests.EQuestionUnitType UnitType { get; set; }
            public string Unit { get; set; }
            public string Units { get; set; }

            public PrimaryKey QuestionKey
            {
                get { return mQuestionKey; }
                set { mQuestionKey = value; }
            }

            public PrimaryKey ReplaceQuestionKey
            {
                get { return mReplaceQuestionKey; }
                set { mReplaceQuestionKey = value; }
            }

            public PrimaryKey ReferenceQuestionKey
            {
                get { return mReferenceQuestionKey; }
                set { mReferenceQuestionKey = value; }
            }

            public int Ordinal
            {
                get { return mOrdinal; }
                set { mOrdinal = value; }
            }

            public int[] Ordinals
            {
                get { return mOrdinals; }
                set { mOrdinals = value; }
            }

            /// <summary>
            /// Returns the default-language text directly when the language is null, default or
            /// unknown; otherwise one translation keyed by the question key is fetched and cached.
            /// With inUseFallback false the method returns null instead of the default text when no
            /// translation exists, which the report builders use to leave the translation column
            /// empty.
            /// </summary>
            public string QuestionForLang(ConnMgr inConnMgr, CLang inLang, bool inUseFallback = true)
            {
                if (inLang == null || inLang == CLang.Default ||
                    inLang.Lang == CLang.ELang.eUnknown)
                    return mQuestion;
                if (mTranslation == null && inConnMgr != null)
                    mTranslation = CTranslator.Translate(inConnMgr, PrimaryKey.EOwner.eTestQuestion, QuestionKey, inLang);

                string fallback = inUseFallback ? mQuestion : null;

                if (mTranslation == null)
                    return fallback;
                return (mTranslation.Translation == null) ? fallback : mTranslation.Translation;
            }

            /// <summary>
            /// Only default-language edits change anything: the stored text is replaced and the
            /// cached translation dropped so the next QuestionForLang call looks it up again. Calls
            /// for any other language are ignored.
            /// </summary>
            public void ModifyQuestion(string inNewText, CLang inLang)
            {
                if (inLang == CLang.Default)
                {
                    DefLangQuestion = inNewText;
                    mTranslation = null;
                }
            }

            /// <summary>
            /// Resolves the text for the language, fills the examinee placeholders through
            /// inTestItem, and prefixes the ID with a period and two spaces, e.g. ID "4" and text
            /// "Q" give "4.  Q"; an empty ID adds nothing. Returns null when no text is available,
            /// such as fallback off with no translation. ID must be non-null because its Length is
            /// read.
            /// </summary>
            public string FullQuestionText(ConnMgr inConnMgr, CLang inLang, TestItem inTestItem, bool inUseFallback = false)
            {
                string q = inTestItem.PrepareQuestion(QuestionForLang(inConnMgr, inLang, inUseFallback));

                if (q == null)
                    return null;

                return (ID.Length > 0) ? ID + ".  " + q : q;
            }

            public PrimaryKey AnswerKey { get { return mAnswerKey; } }

            public ArrayList Answers
            {
                get { return mAnswers; }
            }

            public int AnswerIndex
            {
                get { return mAnswerIndex; }
            }

            /// <summary>
            /// The getter returns null until an answer is selected. Setting null clears both the
            /// stored key and the index; setting an answer stores its key and scans the loaded
            /// answers for the first key match, so the answer list must already be filled.
            /// </summary>
            public Answer Answer
            {
                get
                {
                    if (mAnswerIndex < 0)
                        return null;
                    return mAnswers[mAnswerIndex] as Answer;
                }
                set
                {
                    if (value == null)
                    {
                        mAnswerKey = null;
                        mAnswerIndex = -1;
                    }
                    else
                    {
                        mAnswerKey = value.Key;
                        for (int i = 0; i < mAnswers.Count; i++)
                        {
                            if ((mAnswers[i] as Answer).Key == mAnswerKey)
                            {
                                mAnswerIndex = i;
                                break;
                            }
                        }
                    }
                }
            }

            public bool Inactive { get; set; }
            /// <summary>
            /// True whenever a response key is held, whether loaded from a response row or assigned
            /// later.
            /// </summary>
            public bool HasResponse
            {
                get { return mResponseKey != null; }
            }

            public PrimaryKey ResponseKey
            {
                get { return mResponseKey; }
                set { mResponseKey = value; }
            }

            public string Response
            {
                get { return mResponse; }
                set { mResponse = value; }
            }

            public string Pretest
            {
                get { return mPretest; }
                set { mPretest = value; }
            }

            public string Posttest
            {
                get { return mPostTest; }
                set { mPostTest = value; }
            }

            public string ClientInterview
            {
                get { return mClientInterview; }
                set { mClientInterview = value; }
            }

            public string Comments
            {
                get { return mComments; }
                set { mComments = value; }
            }

            public Tests.EInstCode InstResponseCode
            {
                get { return mInstCode; }
                set { mInstCode = value; }
            }

            /// <summary>
            /// Creates the answer list on first use. The first added answer whose key equals the
            /// recorded AnswerKey becomes the selection, so answers may arrive in any order and the
            /// selection still resolves; later matches leave the index alone.
            /// </summary>
            public void Add(Answer inAnswer)
            {
                if (mAnswers == null)
                    mAnswers = new ArrayList();
                mAnswers.Add(inAnswer);
                if (mAnswerIndex < 0 && inAnswer.Key == mAnswerKey)
                    mAnswerIndex = mAnswers.Count - 1;
            }

            /// <summary>
            /// Passes no connection, so list displays show default-language text without a database
            /// call.
            /// </summary>
            public override string ToString()
            {
                return QuestionForLang(null, CLang.Default);
            }
        }

        /// <summary>
        /// Stands for an existing Question shown a second time at another ordinal. Almost every
        /// member forwards to the wrapped question, so text, answer or response edits made through
        /// a proxy change the wrapped question; only Ordinal, GUID, Inactive and Value are kept by
        /// the proxy itself.
        /// </summary>
        public class QuestionProxy : IQuestion
        {
            private Question mQuestion;
            private int mOrdinal;
            private string mGUID;

            public QuestionProxy(Question inQuestion, int inOrdinal)
            {
                mQuestion = inQuestion;
                mOrdinal = inOrdinal;
            }

            public Question OriginalQuestion
            {
                get { return mQuestion; }
                set { mQuestion = value; }
            }

            public string GUID
            {
                get { return mGUID; }
                set { mGUID = value; }
            }
            /// <summary>
            /// Always reports true and ignores writes; together with Ordinals returning null this
            /// keeps LoadQuestionsAsync from expanding a proxy, which lets its insertion loop end.
            /// </summary>
            public bool CopiesInserted
            {
                get { return true; }
                set { }
            }

            public TestItem TestItem
            {
                get { return mQuestion.TestItem; }
            }

            public string DefLangQuestion
            {
                get { return mQuestion.DefLangQuestion; }
                set { mQuestion.DefLangQuestion = value; }
            }

            public Tests.EQuestionTypes QuestionType
            {
                get { return mQuestion.QuestionType; }
                set { mQuestion.QuestionType = value; }
            }

            public string ID
            {
                get { return mQuestion.ID; }
                set { mQuestion.ID = value; }
            }

            public int Charts
            {
                get { return mQuestion.Charts; }
                set { mQuestion.Charts = value; }
            }

            public bool HasValue
            {
                get { return mQuestion.HasValue; }
                set { mQuestion.HasValue = value; }
            }

            /// <summary>
            /// Held by the proxy itself and starting at 0, whereas HasValue forwards to the wrapped
            /// question.
            /// </summary>
            public int Value { get; set; }

            public Tests.EQuestionUnitType UnitType
            {
                get { return mQuestion.UnitType; }
                set { mQuestion.UnitType = value; }
            }
            public string Unit
            {
                get { return mQuestion.Unit; }
                set { mQuestion.Unit = value; }
            }
            public string Units
            {
                get { return mQuestion.Units; }
                set { mQuestion.Units = value; }
            }

            public PrimaryKey QuestionKey
            {
                get { return mQuestion.QuestionKey; }
                set { mQuestion.QuestionKey = value; }
            }

            public PrimaryKey ReplaceQuestionKey
            {
                get { return mQuestion.ReplaceQuestionKey; }
                set { mQuestion.ReplaceQuestionKey = value; }
            }

            public PrimaryKey ReferenceQuestionKey
            {
                get { return mQuestion.ReferenceQuestionKey; }
                set { mQuestion.ReferenceQuestionKey = value; }
            }

            public int Ordinal
            {
                get { return mOrdinal; }
                set { mOrdinal = value; }
            }

            /// <summary>
            /// Always null, so a proxy never contributes alternate ordinals of its own.
            /// </summary>
            public int[] Ordinals
            {
                get { return null; }
                set { }
            }

            public string FullQuestionText(ConnMgr inConnMgr, CLang inLang, TestItem inTestItem, bool inUseFallback)
            {
                return mQuestion.FullQuestionText(inConnMgr, inLang, inTestItem, inUseFallback);
            }

            public string QuestionForLang(ConnMgr inConnMgr, CLang inLang, bool inUseFallback)
            {
                return mQuestion.QuestionForLang(inConnMgr, inLang, inUseFallback);
            }
            public PrimaryKey AnswerKey { get { return mQuestion.AnswerKey; } }

            public ArrayList Answers
            {
                get { return mQuestion.Answers; }
            }

            public int AnswerIndex
            {
                get { return mQuestion.AnswerIndex; }
            }

            public Answer Answer
            {
                get { return mQuestion.Answer; }
                set { mQuestion.Answer = value; }
            }

            /// <summary>
            /// Kept per proxy; the wrapped question's Inactive flag is not consulted.
            /// </summary>
            public bool Inactive { get; set; }
            public bool HasResponse
            {
                get { return mQuestion.HasResponse; }
            }

            public PrimaryKey ResponseKey
            {
                get { return mQuestion.ResponseKey; }
                set { mQuestion.ResponseKey = value; }
            }

            public string Response
            {
                get { return mQuestion.Response; }
                set { mQuestion.Response = value; }
            }

            public string Pretest
            {
                get { return mQuestion.Pretest; }
                set { mQuestion.Pretest = value; }
            }

            public string Posttest
            {
                get { return mQuestion.Posttest; }
                set { mQuestion.Posttest = value; }
            }

            public string ClientInterview
            {
                get { return mQuestion.ClientInterview; }
                set { mQuestion.ClientInterview = value; }
            }

            public string Comments
            {
                get { return mQuestion.Comments; }
                set { mQuestion.Comments = value; }
            }

            public Tests.EInstCode InstResponseCode
            {
                get { return mQuestion.InstResponseCode; }
                set { mQuestion.InstResponseCode = value; }
            }

            public void Add(Answer inAnswer)
            {
                mQuestion.Add(inAnswer);
            }

            /// <summary>
            /// The "&gt;&gt;" prefix marks list entries that repeat another question.
            /// </summary>
            public override string ToString()
            {
                return ">>" + mQuestion.ToString();
            }
        }

        /// <summary>
        /// Plain key, ID and name holder with no behavior.
        /// </summary>
        public class TestSection
        {
            public PrimaryKey Key { get; set; }
            public string ID { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// One test series, represented by its root test result and shown as a list-view row. The
        /// constructor fills it from a BaseTestSQL row; questions and sub-tests are added later by
        /// LoadQuestionsAsync, and the report builders read everything from it.
        /// </summary>
        public class TestItem : PKListItem
        {
            public ExamVariables ExamVariables { get; set; }

            private PrimaryKey mTestResultKey;
            private PrimaryKey mTestTypeKey;

            private string mTestName;
            private string mDefExternalTestID;
            private string mOverrideExternalTestID;
            private string mHint;
            private DateTime mTestDate;
            private string mSeriesComments;
            private string mOfficeComments;

            private PrimaryKey mEmployeeKey;
            private string mFirstName;
            private string mLastName;
            private bool mHasPhoto;
            private DateTime? mDOB;

            private PrimaryKey mClientKey = null;
            private string mClientName;

            private PrimaryKey mExaminerKey = null;
            private string mExaminerName = null;
            private string mPELicense = null;
            /// <summary>
            /// Current user's key captured at construction; UpdateItems compares it with the
            /// examiner key to color tests this user examines.
            /// </summary>
            private PrimaryKey mCurUserKey;
            private string mContractor = null;
            private PrimaryKey mDivision;
            /// <summary>
            /// Bit flags: UpdateItems tests single bits with &amp; except for the Open, Movie and
            /// VideoRecording cases, which compare the whole value.
            /// </summary>
            private Tests.ELockStatus mStatus = Tests.ELockStatus.eOpen;
            private bool mReviewComplete = false;
            private DateTime? mCheckInTime = null;
            /// <summary>
            /// Set through OpenProgress by callers; UpdateItems shows it only for logged-in tests
            /// when positive.
            /// </summary>
            private int mOpenProgress = 0;
            /// <summary>
            /// Local clock minus the database's NOW() at load time; UpdateItems adds it to the time
            /// elapsed since check-in.
            /// </summary>
            private TimeSpan mCheckinDelta;

            private CLang mLang;

            /// <summary>
            /// Null until LoadQuestionsAsync runs and again after UnloadQuestions; QuestionsLoaded
            /// tests exactly this.
            /// </summary>
            private ArrayList mQuestions = null;

            private List<TestSection> mSections = null;

            private bool mHasDocs = false;

            /// <summary>
            /// Starts at 1; Update overwrites it from the test definition when that column is
            /// non-null, and LoadQuestionsAsync sets 0 when no exam-relevant question is found.
            /// </summary>
            private int mCharts = 1;

            private PrimaryKey mLocationKey = null;
            private string mLocationName;

            private string mTestContacts;
            /// <summary>
            /// Raw flag bits turned into display text, colors and the tester mark by
            /// Badges.ALFlags.ComputeFlagText.
            /// </summary>
            private uint mFlags;
            private Tests.ETestTypes mTestTypeFlags;
            private PrimaryKey mEyeDetectKey;

            /// <summary>
            /// Null until CreateSubTests runs, so sub-test-aware properties such as UsesEyeDetect
            /// see only this test's own flags before questions are loaded.
            /// </summary>
            private List<TestItem> mSubTests = null;

            private Tests.ETestDefOptions mTestDefOptions;

            private ScheduledPolygraph mScheduledPolygraph;

            private PretestInterview mPretestInterview;
            private PolygraphExam mPolygraphExam;
            private PosttestInterview mPosttestInterview;
            private HQ.Polygraphs.ManageExam mManageExamWindow = null;

            private PrimaryKey mPaymentKey = null;
            private Contract.EPaymentBy mPaymentBy;
            private decimal? mClientFee = null;
            private decimal? mExamineeFee = null;
            /// <summary>
            /// Cache for GetPayment, filled on first request or by SetPayment.
            /// </summary>
            private PaymentInfo mPayment = null;

            /// <summary>
            /// Schedule data is read before Update so that Update can refresh the
            /// ScheduledPolygraph and UpdateItems can use its date and status. The contacts table
            /// and flag list may be null, as sub-tests and CreateTestItem pass them.
            /// </summary>
            public TestItem(ConnMgr inConnMgr, System.Data.DataRow inRow, System.Data.DataTable inTestContactsDT,
                List<Badges.ALFlags> inFlags)
                : base(inRow)
            {
                mCurUserKey = inConnMgr.UserKey;
                mPaymentBy = Contract.EPaymentBy.eUnknown;
                GetScheduleData(inConnMgr, inRow, inTestContactsDT);
                Update(inConnMgr, inRow, inTestContactsDT, inFlags);
            }

            /// <summary>
            /// Rows without a schedule leave mScheduledPolygraph null; each later use checks for
            /// null.
            /// </summary>
            private void GetScheduleData(ConnMgr inConnMgr, DataRow inRow, DataTable inTestContactsDT)
            {
                if (inRow.IsNull("SchPolyKey"))
                    return;

                mScheduledPolygraph = new ScheduledPolygraph(inConnMgr, inRow, inTestContactsDT, null,
                    ScheduledPolygraph.EDisplayFormat.ePolygraphWindow);
            }



            private static string BaseTestSQL
            {
                get
                {
                    return "SELECT testseries.PK_Index, "
                        + "testseries.PK_Modified, "
                        + "testseries.Locked, "
                        + "testseries.Lang, "
                        + "testseries.ALFlags,"
                        + "testseries.FK_Examiner, "
                        + "testseries.ReviewComplete, "
                        + "testseries.CheckInTime, "
                        + "testseries.Comments,"
                        + "employees.PK_Index AS EmployeeKey, "
                        + "employees.FirstName, "
                        + "employees.LastName, "
                        + "employees.DOB,"
                        + "testtypes.Name AS TestName, "
                        + "testtypes.Version AS TestVersion, "
                        + "testtypes.PK_Index AS TestTypeKey, "
                        + "testtypes.Hint, "
                        + "testtypes.Type AS TestTypeFlags,"
                        + "testeyedetect.PK_Index AS FK_EyeDetect, "
                        + "testtypes.ExternalTestID, "
                        + "testseries.OverrideExternalTestID,"
                        + "testtypesdef.Charts, "
                        + "testtypesdef.Options AS TestDefOptions,"
                        + "(SELECT COUNT(*) FROM testdeps WHERE testdeps.MainTest=testtypes.PK_Index) AS SubTestCount,"
                        + "clients.Name AS ClientName, "
                        + "clients.PK_Index AS ClientKey,"
                        + "testexaminers.License AS PELicense, "
                        + "divisions.Subcontractor, "
                        + "divisions.Prefix,"
                        + "HQExaminer.FullName AS HQExaminerName, "
                        + "EmpExaminer.FirstName AS EmpExaminerFName, "
                        + "EmpExaminer.LastName AS EmpExaminerLName,"
                        + "testresults.PK_Index AS TestResultKey, "
                        + "testresults.TestDate, "
                        + "NOW() AS CurTime,"
                        + "testseries.FK_Payments, "
                        + "testseries.PaymentBy, "
                        + "testseries.OfficeComments, "
                        + "testseries.Location, "
                        + "sites.Name AS LocationName,"
                        + "sch_polygraph.PK_Index AS SchPolyKey, "
                        + "sch_polygraph.DateTime, "
                        + "sch_polygraph.PhoneNum, "
                        + "sch_polygraph.FK_CountryCode, "
                        + "sch_polygraph.Station, "
                        + "sch_polygraph.Examiner,"
                        + "sch_polygraph.Status AS SchPolyStatus, "
                        + "sch_polygraph.FK_TestSeries, "
                        + "sch_polygraph.FK_TestTypes, "
                        + "sch_polygraph.FK_Clients, "
                        + "sch_polygraph.Comments AS SchPolyComments,"
                        + "sch_polygraph.FK_PolyAuths, "
                        + "sch_polygraph.FK_Employees, "
                        + "sch_polygraph.SchOptions, "
                        + "sch_polygraph.SchByOwner, "
                        + "sch_polygraph.SchByOwnerKey,"
                        + "sch_polygraph.Fee_Override, "
                        + "sch_polygraph.EmailAddr,"
                        + "poly_auths.EAC, "
                        + "testcodes.Code AS PTSC, "
                        + "poly_auths.Fee_ClientPay, "
                        + "poly_auths.Fee_Copay, "
                        + "poly_auths.Fee_SelfPay,"
                        + "poly_auths.Options, "
                        + "contracts.ContractOptions, "
                        + "clients.FK_Divisions,"
                        + "(SELECT COUNT(*) FROM empphotos WHERE empphotos.FK_Employees=testseries.FK_Employees) AS HasPhoto,"
                        + "(SELECT COUNT(*) FROM documents WHERE documents.Owner=@DocOwner AND documents.OwnerKey=EmployeeKey AND documents.FK_DocTypes=@DocType) AS DocCount "
                        + "FROM testresults "
                        + "LEFT JOIN testeyedetect ON testeyedetect.FK_TestResults=testresults.PK_Index "
                        + "INNER JOIN testseries ON testresults.FK_TestSeries=testseries.PK_Index "
                        + "INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index "
                        + "LEFT JOIN testtypesdef ON testtypes.FK_TestTypeDef=testtypesdef.PK_Index "
                        + "LEFT JOIN sch_polygraph ON testseries.PK_Index=sch_polygraph.FK_TestSeries "
                        + "LEFT JOIN testcodes ON sch_polygraph.FK_Employees=testcodes.FK_Employees "
                        + "LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index "
                        + "LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index "
                        + "INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index "
                        + "INNER JOIN clients ON testseries.FK_Clients=clients.PK_Index "
                        + "INNER JOIN divisions ON clients.FK_Divisions=divisions.PK_Index "
                        + "LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index "
                        + "LEFT JOIN users AS HQExaminer ON testexaminers.FK_Users=HQExaminer.PK_Index "
                        + "LEFT JOIN employees AS EmpExaminer ON EmpExaminer.PK_Index=testexaminers.FK_Employees "
                        + "LEFT JOIN sites ON testseries.Location=sites.PK_Index";
                }
            }

            /// <summary>
            /// Replaces any earlier sub-test list with one TestItem per result of this series whose
            /// ParentTest is this test's result key; the list is empty, not null, when there are
            /// none. Each child goes through the full constructor with no contacts table and no
            /// flag list.
            /// </summary>
            internal void CreateSubTests(ConnMgr inConnMgr)
            {
                mSubTests = new List<TestItem>();
                string q = BaseTestSQL +
                    " WHERE testseries.PK_Index=@TestSeriesKey AND testresults.ParentTest=@ParentTest";
                Query subq = new Query(inConnMgr, q, "testresults");
                subq.AddInputParameter("@TestSeriesKey", Key);
                subq.AddInputParameter("@ParentTest", mTestResultKey);

                DataTable dt = subq.Run();
                subq.Close();

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    TestItem subTest = new TestItem(inConnMgr, row, null, null);
                    mSubTests.Add(subTest);
                }
            }

            /// <summary>
            /// Loads the root result of a series (ParentTest IS NULL) and throws when the series
            /// has none; if the joins return several rows only the first is used.
            /// </summary>
            public static TestItem CreateTestItem(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
            {
                string q = BaseTestSQL +
                    " WHERE testseries.PK_Index=@TestSeriesKey AND testresults.ParentTest IS NULL";
                Query tq = new Query(inConnMgr, q, "testresults");
                tq.AddInputParameter("@TestSeriesKey", inTestSeriesKey);

                DataTable dt = tq.Run();
                tq.Close();
                if (dt.Rows.Count == 0)
                {
                    throw new Exception($"CreateTestItem: Could not load report item for test series {inTestSeriesKey.Index}");
                }

                return new TestItem(inConnMgr, dt.Rows[0], null, null);
            }

            /// <summary>
            /// Overwrites all displayed fields from a BaseTestSQL row and finally refreshes the
            /// list row. COUNT results and the flag columns come back as long and are unboxed as
            /// long before narrowing; Lang, PaymentBy and others are unboxed as byte or int, so
            /// column types must match those casts.
            /// </summary>
            public virtual void Update(ConnMgr inConnMgr, DataRow inRow, DataTable inTestContactsDT,
                List<Badges.ALFlags> inFlags)
            {
                mTestName = inRow["TestName"] as string;
                // A non-null version is appended, e.g. name "Standard" with version 3 gives
                // "Standard (v3)".
                if (!inRow.IsNull("TestVersion"))
                    mTestName += $" (v{inRow["TestVersion"]})";
                mDefExternalTestID = inRow["ExternalTestID"] as string;
                mOverrideExternalTestID = inRow["OverrideExternalTestID"] as string;
                mHint = inRow["Hint"] as string;
                mTestResultKey = new PrimaryKey(inRow, "TestResultKey", PrimaryKey.EOwner.eUnknown);
                mTestTypeKey = new PrimaryKey(inRow, "TestTypeKey", PrimaryKey.EOwner.eUnknown);
                mTestDate = (DateTime)inRow["TestDate"];

                mFirstName = inRow["FirstName"] as string;
                mLastName = inRow["LastName"] as string;
                mHasPhoto = ((long)inRow["HasPhoto"]) > 0;
                if (!inRow.IsNull("DOB"))
                    mDOB = (DateTime?)inRow["DOB"];

                mSeriesComments = inRow["Comments"] as string;
                mOfficeComments = inRow["OfficeComments"] as string;

                mLang = CLang.GetLanguage((CLang.ELang)((byte)inRow["Lang"]));

                mEmployeeKey = new PrimaryKey(inRow, "EmployeeKey", PrimaryKey.EOwner.eUnknown);

                mClientName = inRow["ClientName"] as string;
                mClientKey = new PrimaryKey(inRow, "ClientKey", PrimaryKey.EOwner.eUnknown);

                mStatus = (Tests.ELockStatus)Query.ExtractForEnum(inRow, "Locked");
                mReviewComplete = Query.ExtractBool(inRow, "ReviewComplete", false);
                mDivision = new PrimaryKey(inRow, "FK_Divisions", PrimaryKey.EOwner.eUnknown);
                if (!inRow.IsNull("CheckInTime"))
                    mCheckInTime = (DateTime?)inRow["CheckInTime"];

                if (!inRow.IsNull("FK_Examiner"))
                    mExaminerKey = new PrimaryKey(inRow, "FK_Examiner", PrimaryKey.EOwner.eUnknown);

                mPELicense = inRow["PELicense"] as string;
                // Only subcontractor divisions set the contractor label, to the division prefix;
                // for other divisions the previous value stays.
                if (Query.ExtractBool(inRow, "Subcontractor", false))
                    mContractor = inRow["Prefix"] as string;
                // Examiner key precedence: the series examiner, then the schedule's examiner, else
                // null.
                if (!inRow.IsNull("FK_Examiner"))
                    mExaminerKey = new PrimaryKey(inRow, "FK_Examiner", PrimaryKey.EOwner.eUnknown);
                else if (!inRow.IsNull("Examiner"))
                    mExaminerKey = new PrimaryKey(inRow, "Examiner", PrimaryKey.EOwner.eUnknown);
                else
                    mExaminerKey = null;

                // Name comes from the HQ user account when present, otherwise from the examiner
                // employee's first and last name, otherwise empty.
                mExaminerName = "";
                if (!inRow.IsNull("HQExaminerName"))
                    mExaminerName = inRow["HQExaminerName"] as string;
                else if (!inRow.IsNull("EmpExaminerFName"))
                    mExaminerName = $"{inRow["EmpExaminerFName"]} {inRow["EmpExaminerLName"]}";

                if (!inRow.IsNull("Location"))
                    mLocationKey = new PrimaryKey(inRow, "Location", PrimaryKey.EOwner.eUnknown);
                mLocationName = inRow["LocationName"] as string;

                // The DocCount column may be absent from the row; mHasDocs then keeps its previous
                // value.
                if (inRow.Table.Columns.Contains("DocCount"))
                    mHasDocs = ((long)inRow["DocCount"] != 0);

                mFlags = (uint)(long)inRow["ALFlags"];
                mTestTypeFlags = (Tests.ETestTypes)((int)((long)inRow["TestTypeFlags"]));
                if (inRow.IsNull("FK_EyeDetect"))
                    mEyeDetectKey = null;
                else
                    mEyeDetectKey = new PrimaryKey(inRow, "FK_EyeDetect", PrimaryKey.EOwner.eUnknown);

                mPaymentKey = null;
                if (!inRow.IsNull("FK_Payments"))
                    mPaymentKey = new PrimaryKey(inRow, "FK_Payments", PrimaryKey.EOwner.eUnknown);
                // A null PaymentBy keeps the previous value, which is eUnknown for a freshly
                // constructed item.
                if (!inRow.IsNull("PaymentBy"))
                    mPaymentBy = (Contract.EPaymentBy)((byte)inRow["PaymentBy"]);
                // A null schedule options column counts as no options, so neither the override fee
                // nor the copay waiver applies.
                HQ.Polygraphs.PolyScheduler.EOptions schOpts = inRow.IsNull("SchOptions") ?
                    (HQ.Polygraphs.PolyScheduler.EOptions)0 :
                    (HQ.Polygraphs.PolyScheduler.EOptions)((int)inRow["SchOptions"]);

                mClientFee = null;
                mExamineeFee = null;
                // Fees are stored as float and converted to decimal. Client billing: the client
                // fee is the schedule override when the override option is set and a value exists,
                // else the authorization's client fee, and the examinee owes the copay unless the
                // schedule waives it. Example: Fee_ClientPay 150, Fee_Copay 25, no options gives
                // ClientFee 150 and ExamineeFee 25. Examinee billing uses the override or the
                // self-pay fee. Any other mode leaves both fees null.
                switch (mPaymentBy)
                {
                    case Contract.EPaymentBy.eClient:

                        // get client fee, setting override if specified in Schedule
                        if (!inRow.IsNull("Fee_Override") &&
                            (schOpts & HQ.Polygraphs.PolyScheduler.EOptions.eOverrideFee) != 0)
                            mClientFee = (decimal)(float)inRow["Fee_Override"];
                        else if (!inRow.IsNull("Fee_ClientPay"))
                            mClientFee = (decimal)(float)inRow["Fee_ClientPay"];

                        // get examinee fee, unless the Schedule says to waive it
                        if (!inRow.IsNull("Fee_Copay"))
                        {
                            bool addCopay = true;
                            if ((schOpts & HQ.Polygraphs.PolyScheduler.EOptions.eWaiveCopay) != 0)
                                addCopay = false;
                            if (addCopay)
                                mExamineeFee = (decimal)(float)inRow["Fee_Copay"];
                        }
                        break;

                    case Contract.EPaymentBy.eExaminee:

                        // get fee, setting override if specified in Schedule
                        if (!inRow.IsNull("Fee_Override") &&
                            (schOpts & HQ.Polygraphs.PolyScheduler.EOptions.eOverrideFee) != 0)
                            mExamineeFee = (decimal)(float)inRow["Fee_Override"];
                        else if (!inRow.IsNull("Fee_SelfPay"))
                            mExamineeFee = (decimal)(float)inRow["Fee_SelfPay"];
                        break;
                }

                // Charts and definition options come from the LEFT-joined test definition and keep
                // their previous values when it is absent.
                if (!inRow.IsNull("Charts"))
                    mCharts = (int)inRow["Charts"];

                if (!inRow.IsNull("TestDefOptions"))
                    mTestDefOptions = (Tests.ETestDefOptions)((int)inRow["TestDefOptions"]);

                // CurTime is NOW() from the same query, so the delta reflects both clocks at load
                // time.
                DateTime curTime = (DateTime)inRow["CurTime"];
                mCheckinDelta = DateTime.Now - curTime;

                // An existing schedule is refreshed from the same row the constructor built it
                // from.
                if (mScheduledPolygraph != null)
                    mScheduledPolygraph.Update(inConnMgr, inRow, null, null);

                // Builds the contacts column from rows whose OwnerKey equals this series key,
                // formatted "Last, First (Title)" and joined with ", ". Example: FName F, LName L,
                // Title T gives "L, F (T)"; with one name only that name is used, with neither the
                // title alone, and an empty title adds nothing. The column stays empty when no
                // table is given or no row matches.
                mTestContacts = "";
                if (inTestContactsDT != null)
                {
                    StringBuilder contacts = null;
                    foreach (System.Data.DataRow row in inTestContactsDT.Rows)
                    {
                        if (Key != (long)row["OwnerKey"])
                            continue;
                        string fName = row["FName"] as string;
                        string lName = row["LName"] as string;
                        string title = row["Title"] as string;

                        string cname = "";
                        if (fName != null && lName != null)
                            cname = $"{lName}, {fName}";
                        else if (fName != null)
                            cname = fName;
                        else
                            cname = lName;

                        if (cname == null)
                            cname = title;
                        else if (title != null && title.Length > 0)
                            cname = $"{cname} ({title})";

                        if (contacts == null)
                            contacts = new StringBuilder();
                        else
                            contacts.Append(", ");

                        contacts.Append(cname);
                    }

                    if (contacts != null)
                        mTestContacts = contacts.ToString();
                }
                // Runs last so the row reflects every field set above.
                UpdateItems(inFlags, inConnMgr);
            }

            public int OpenProgress
            {
                get { return mOpenProgress; }
                set { mOpenProgress = value; }
            }

            public string LastName
            {
                get { return mLastName; }
                set { mLastName = value; }
            }

            public string FirstName
            {
                get { return mFirstName; }
                set { mFirstName = value; }
            }

            public bool HasPhoto
            {
                get { return mHasPhoto; }
                set { mHasPhoto = value; }
            }

            public DateTime? DOB
            {
                get { return mDOB; }
                set { mDOB = value; }
            }

            public string TestName
            {
                get { return mTestName; }
            }

            /// <summary>
            /// An override ID wins whenever it is non-null, even if empty; only a null override
            /// falls back to the test type's ID.
            /// </summary>
            public string ExternalTestID
            {
                get { return mOverrideExternalTestID ?? mDefExternalTestID; }
            }

            public string OverrideExternalTestID
            {
                get { return mOverrideExternalTestID; }
                set { mOverrideExternalTestID = value; }
            }

            public string Hint
            {
                get { return mHint; }
            }

            public string ClientName
            {
                get { return mClientName; }
            }

            public PrimaryKey ClientKey
            {
                get { return mClientKey; }
            }

            public string ExaminerName
            {
                get
                {
                    return mExaminerName;
                }
                set
                {
                    mExaminerName = value;
                    // Calls the parameterless UpdateItems so the list row picks up the change; the
                    // other display-field setters below do the same.
                    UpdateItems();
                }
            }
            public string PELicense
            {
                get { return mPELicense; }
                set
                {
                    mPELicense = value;
                    UpdateItems();
                }
            }

            public PrimaryKey ExaminerKey
            {
                get { return mExaminerKey; }
                set { mExaminerKey = value; }
            }

            public PrimaryKey EmployeeKey
            {
                get { return mEmployeeKey; }
            }

            public PrimaryKey TestResultKey
            {
                get { return mTestResultKey; }
            }

            public PrimaryKey TestTypeKey
            {
                get { return mTestTypeKey; }
            }

            /// <summary>
            /// Same key as TestResultKey.
            /// </summary>
            public PrimaryKey ResultKey
            {
                get { return mTestResultKey; }
            }

            public string OfficeComments
            {
                get { return mOfficeComments; }
                set
                {
                    mOfficeComments = value;
                    UpdateItems();
                }
            }

            public string SeriesComments
            {
                get { return mSeriesComments; }
                set
                {
                    mSeriesComments = value;
                    UpdateItems();
                }
            }

            public CLang Language
            {
                get { return mLang; }
                set { mLang = value; }
            }

            public PrimaryKey Division
            {
                get { return mDivision; }
                set { mDivision = value; }
            }

            public PrimaryKey LocationKey
            {
                get { return mLocationKey; }
                set { mLocationKey = value; }
            }

            public string LocationName
            {
                get { return mLocationName; }
                set
                {
                    mLocationName = value;
                    UpdateItems();
                }
            }

            public string Contractor
            {
                get { return mContractor; }
                set
                {
                    mContractor = value;
                    UpdateItems();
                }
            }

            public string TestContacts
            {
                get { return mTestContacts; }
                set
                {
                    mTestContacts = value;
                    UpdateItems();
                }
            }

            public uint Flags
            {
                get { return mFlags; }
                set { mFlags = value; }
            }

            public Tests.ETestTypes TestTypeFlags
            {
                get { return mTestTypeFlags; }
            }

            public decimal? ClientFee
            {
                get { return mClientFee; }
            }

            public decimal? ExamineeFee
            {
                get { return mExamineeFee; }
            }


            /// <summary>
            /// True when this test type or any loaded sub-test, at any depth, has the eye-detect
            /// flag.
            /// </summary>
            public bool UsesEyeDetect
            {
                get
                {
                    if ((mTestTypeFlags & Tests.ETestTypes.eEyeDetect) != 0)
                        return true;
                    if (mSubTests != null)
                        foreach (TestItem subTest in mSubTests)
                        {
                            if (subTest.UsesEyeDetect)
                                return true;
                        }
                    return false;
                }
            }

            /// <summary>
            /// This test's own eye-detect key when its type has the flag; otherwise the key of the
            /// first sub-test, in list order, that uses eye-detect. Null when no test uses it or
            /// the flagged test has no eye-detect row.
            /// </summary>
            public PrimaryKey EyeDetectKey
            {
                get
                {
                    if ((mTestTypeFlags & Tests.ETestTypes.eEyeDetect) != 0)
                        return mEyeDetectKey;

                    if (mSubTests != null)
                        foreach (TestItem subTest in mSubTests)
                            if (subTest.UsesEyeDetect)
                                return subTest.EyeDetectKey;

                    return null;
                }
            }

            /// <summary>
            /// Same recursive rule as UsesEyeDetect, for the VerifEye flag.
            /// </summary>
            public bool UsesVerifEye
            {
                get
                {
                    if ((mTestTypeFlags & Tests.ETestTypes.eVerifEye) != 0)
                        return true;
                    if (mSubTests != null)
                        foreach (TestItem subTest in mSubTests)
                        {
                            if (subTest.UsesVerifEye)
                                return true;
                        }
                    return false;
                }
            }

            public DateTime TestDate
            {
                get { return mTestDate; }
                set
                {
                    mTestDate = value;
                    UpdateItems();
                }
            }

            public Tests.ELockStatus Status
            {
                get { return mStatus; }
                set
                {
                    mStatus = value;
                    UpdateItems();
                }
            }

            public bool ReviewComplete
            {
                get { return mReviewComplete; }
            }

            public DateTime? CheckInTime
            {
                get { return mCheckInTime; }
                set { mCheckInTime = value; }
            }

            public bool QuestionsLoaded
            {
                get { return mQuestions != null; }
            }

            public ArrayList Questions
            {
                get { return mQuestions; }
            }

            /// <summary>
            /// Clears and drops the list so QuestionsLoaded turns false and the next
            /// LoadQuestionsAsync call reloads.
            /// </summary>
            public void UnloadQuestions()
            {
                if (mQuestions != null)
                    mQuestions.Clear();
                mQuestions = null;
            }

            public int Charts
            {
                get { return mCharts; }
                set { mCharts = value; }
            }

            public List<TestItem> SubTests
            {
                get { return mSubTests; }
            }

            public Tests.ETestDefOptions TestDefOptions
            {
                get { return mTestDefOptions; }
            }

            public ScheduledPolygraph ScheduledPolygraph
            {
                get { return mScheduledPolygraph; }
                set { mScheduledPolygraph = value; }
            }

            public PretestInterview PretestInterview
            {
                get { return mPretestInterview; }
                set { mPretestInterview = value; }
            }

            public PolygraphExam PolygraphExam
            {
                get { return mPolygraphExam; }
                set { mPolygraphExam = value; }
            }

            public PosttestInterview PosttestInterview
            {
                get { return mPosttestInterview; }
                set { mPosttestInterview = value; }
            }

            public HQ.Polygraphs.ManageExam ManageExamWindow
            {
                get { return mManageExamWindow; }
                set { mManageExamWindow = value; }
            }

            public PrimaryKey PaymentKey
            {
                get { return mPaymentKey; }
                set { mPaymentKey = value; }
            }

            public Contract.EPaymentBy PaymentBy
            {
                get { return mPaymentBy; }
                set { mPaymentBy = value; }
            }

            /// <summary>
            /// Loads the payment once and reuses it; returns null without a query when the series
            /// has no payment key.
            /// </summary>
            public HQ.Accounting.PaymentInfo GetPayment(ConnMgr inConnMgr)
            {
                if (mPayment != null)
                    return mPayment;

                if (mPaymentKey == null)
                    return null;

                mPayment = new HQ.Accounting.PaymentInfo(inConnMgr, mPaymentKey);
                return mPayment;
            }

            /// <summary>
            /// Saves the payment first so a new payment has its key, logs the change, and only when
            /// that key differs from the stored one writes it into the series row, skipping the
            /// write for an item without a key. inPayment must be non-null.
            /// </summary>
            public void SetPayment(ConnMgr inConnMgr, HQ.Accounting.PaymentInfo inPayment)
            {
                mPayment = inPayment;
                mPayment.Save(inConnMgr);
                Tests.Log(inConnMgr, Tests.ETestLogging.ePayment, Key);

                if (mPayment.PaymentKey != mPaymentKey)
                {
                    mPaymentKey = mPayment.PaymentKey;
                    if (Key != null)
                    {
                        string q = "UPDATE testseries"
                            + " SET FK_Payments=@FK_Payments"
                            + " WHERE " + PrimaryKey.WhereClause;

                        NonQuery nq = new NonQuery(inConnMgr, q);
                        nq.AddInputParameter("@FK_Payments", mPaymentKey);
                        Key.AddWhereParms(nq);
                        nq.Run();
                        nq.Close();
                    }
                }
            }

            /// <summary>
            /// Matches UpdateItems' signature so the call can be marshaled to the list view's
            /// thread.
            /// </summary>
            private delegate void UpdateItemsDelegate(List<Badges.ALFlags> inFlags, ConnMgr inConnMgr);

            /// <summary>
            /// Rebuilds this row's cells, tooltip, image and colors. When called off the list
            /// view's thread it re-runs itself on that thread through the blocking Invoke and
            /// returns. The strings in items must stay in the list view's column order.
            /// </summary>
            public void UpdateItems(List<Badges.ALFlags> inFlags, ConnMgr inConnMgr)
            {
                if (ListView != null && ListView.InvokeRequired)
                {
                    object[] _params = new object[] { inFlags, inConnMgr };
                    UpdateItemsDelegate d = new UpdateItemsDelegate(this.UpdateItems);
                    ListView.Invoke(d, _params);
                    return;
                }
                string testDate = mTestDate.ToShortDateString();
                string name = mLastName + ", " + mFirstName;

                string status = HQ.Tests.Status(mStatus);
                string comments = "";
                bool setBackground = false;

                StringBuilder toolTipText = new StringBuilder();

                // With a schedule, a scheduled date that differs from the exam date is shown with
                // a trailing "*" and the exam date moves to the tooltip. Logged-in or checked-in
                // tests put the scheduled HH:mm time before the status text; tests not yet in
                // progress, complete or cancelled show the localized scheduled text with that
                // time.
                if (mScheduledPolygraph != null)
                {
                    if (mTestDate.Date != mScheduledPolygraph.Date)
                    {
                        toolTipText.Append($"{PolygraphsLocalization.s_ExamDate}: {testDate}");
                        testDate = mScheduledPolygraph.Date.ToShortDateString() + "*";
                    }

                    if ((mStatus & (Tests.ELockStatus.eLoggedIn)) != 0 || (mStatus & (Tests.ELockStatus.eCheckedIn)) != 0)
                    {
                        status = String.Format("{1} {0}", status, mScheduledPolygraph.DateTime.ToString("HH:mm"));
                    }
                    else if ((mStatus & Tests.ELockStatus.eInProgress) == 0 &&
                    (mStatus & Tests.ELockStatus.eComplete) == 0 &&
                    (mStatus & Tests.ELockStatus.eCancelled) == 0)
                    {
                        status = string.Format(PolygraphsLocalization.s_ScheduledDet, mScheduledPolygraph.DateTime.ToString("HH:mm"));
                    }
                }

                // The tooltip stays empty unless the scheduled and exam dates differ.
                ToolTipText = toolTipText.ToString();

                // The comment column takes the first matching case: voided, ReviewComplete set,
                // waiting since check-in, or question progress; the first two add the series
                // comment after " - ".
                if ((mStatus & Tests.ELockStatus.eVoided) != 0)
                {
                    comments = "Voided";
                    if (mSeriesComments != null && mSeriesComments.Length > 0)
                        comments += " - " + mSeriesComments;
                }
                else if (mReviewComplete)
                {
                    comments = PolygraphsLocalization.s_Reviewed;
                    if (mSeriesComments != null && mSeriesComments.Length > 0)
                        comments += " - " + mSeriesComments;
                }
                else if (mCheckInTime != null && (mStatus & Tests.ELockStatus.eInProgress) == 0 &&
                    (mStatus & Tests.ELockStatus.eComplete) == 0 &&
                    (mStatus & Tests.ELockStatus.eCancelled) == 0)
                {
                    // Elapsed time is time since check-in plus the stored clock delta, clamped at
                    // zero. A checked-in test not yet in progress gets the waiting flag after more
                    // than an hour. A check-in from an earlier day older than 8 hours shows its
                    // date; otherwise hours and minutes show, e.g. 1 hour 5 minutes gives "01:05".
                    DateTime checkInTime = (DateTime)mCheckInTime;
                    TimeSpan ts = (DateTime.Now - checkInTime) + mCheckinDelta;
                    if (ts.TotalSeconds < 0.0)
                        ts = TimeSpan.Zero;

                    if ((mStatus & Tests.ELockStatus.eCheckedIn) != 0 && (mStatus & Tests.ELockStatus.eInProgress) == 0)
                    {
                        if (ts.TotalHours > 1)
                            setBackground = true;
                    }

                    if (checkInTime.Date != DateTime.Today && ts.TotalHours > 8)
                        comments = ((DateTime)mCheckInTime).ToShortDateString();
                    else
                        comments = String.Format("{0:D2}:{1:D2}", ts.Hours, ts.Minutes);
                }
                else if (mOpenProgress > 0 && (mStatus & Tests.ELockStatus.eLoggedIn) != 0)
                {
                    // Example: progress 12 gives the localized Q label followed by ": 12".
                    comments = PolygraphsLocalization.s_Q + ": " + mOpenProgress.ToString();
                }

                // Appends one payment tag: paid when a payment is linked; for examinee billing,
                // payment due with the examinee fee in C0 format; for client billing, bill when
                // there is no positive examinee fee, otherwise copay due with that fee; unknown
                // when the billing mode is unknown.
                if (mPaymentKey != null)
                {
                    comments = comments + " [" + PolygraphsLocalization.s_Paid + "]";
                }
                else if (mPaymentBy == Contract.EPaymentBy.eExaminee)
                {
                    if (mPaymentKey == null)
                        comments += $" [{PolygraphsLocalization.s_PaymentDue} {mExamineeFee:C0}]";
                    else
                        comments += " [" + PolygraphsLocalization.s_Paid + "]";
                }
                else if (mPaymentBy == Contract.EPaymentBy.eClient)
                {
                    if (ExamineeFee == null || ExamineeFee <= 0.0M)
                    {
                        comments = comments + " [" + PolygraphsLocalization.s_Bill + "]";
                    }
                    else
                    {
                        if (mPaymentKey == null)
                            comments += $" [{PolygraphsLocalization.s_CopayDue} {mExamineeFee:C0}]";
                        else
                            comments += " [" + PolygraphsLocalization.s_PaidCopay + "]";
                    }
                }
                else if (mPaymentBy == Contract.EPaymentBy.eUnknown)
                {
                    comments = comments + " [" + PolygraphsLocalization.s_Unknown + "]";
                }

                // Marks tests awaiting quality control: both the in-progress and complete bits
                // set, and not ReviewComplete, cancelled, voided or marked as video recording.
                bool qualityControl = false;
                if (!mReviewComplete &&
                    (mStatus & Tests.ELockStatus.eCancelled) == 0 &&
                    (mStatus & Tests.ELockStatus.eVoided) == 0 &&
                    (mStatus & Tests.ELockStatus.eInProgress) != 0 &&
                    (mStatus & Tests.ELockStatus.eComplete) != 0 &&
                    (mStatus & Tests.ELockStatus.eVideoRecording) == 0
                    )
                {
                    qualityControl = true;
                }

                string officeComments = this.mOfficeComments ?? "";

                // A leading "# " marks series with documents.
                if (mHasDocs)
                    officeComments = "# " + officeComments;

                Color? cellcolor = null;
                Color? forecolor = null;
                // For schedules restricted against prior examiners, their names are joined with ",
                // " and appended to the comments. The cell turns IndianRed when the current user
                // is one of those examiners, or Orange when the assigned examiner is.
                if (mScheduledPolygraph != null && mScheduledPolygraph.RestrictPriorExaminer &&
                    mScheduledPolygraph.PriorExaminer != null)
                {
                    string names = "";
                    int index = 0;
                    mScheduledPolygraph.PriorExaminerName.ForEach((n) => names += (index++ == 0 ? "" : ", ") + n);

                    comments = comments.Length == 0 ? PolygraphsLocalization.s_Restricted + " (" + names + ")" : $"{comments}, {PolygraphsLocalization.s_Restricted} ({names})";

                    if (mScheduledPolygraph.PriorExaminerUserKey.Contains(inConnMgr.UserKey))
                        cellcolor = Color.IndianRed;
                    else if (mScheduledPolygraph.PriorExaminer.Contains(mExaminerKey))
                        cellcolor = Color.Orange;
                }
                // For users with the examiner permission, an English or Spanish test the user
                // lacks the language permission for gets an IndianRed cell and the language name
                // in the comments, replacing any color chosen above.
                if (inConnMgr.CheckPermission(Permissions.kPolygraphExaminer))
                {
                    if (mLang.Lang == CLang.ELang.eEnglish)
                    {
                        if (!inConnMgr.CheckPermission(Permissions.kPolygraphEnglish, inConnMgr.UserKey))
                        {
                            cellcolor = Color.IndianRed;
                            comments = comments.Length == 0 ? "English" : comments + ", English";
                        }
                    }
                    else if (mLang.Lang == CLang.ELang.eSpanish)
                    {
                        if (!inConnMgr.CheckPermission(Permissions.kPolygraphSpanish, inConnMgr.UserKey))
                        {
                            cellcolor = Color.IndianRed;
                            comments = comments.Length == 0 ? "Spanish" : comments + ", Spanish";
                        }
                    }
                }

                // ComputeFlagText receives the cell and text colors by reference and may change
                // them and set tester, so it runs after the restriction and language checks.
                bool tester = false;
                string[] items = new string[] { testDate, name, mTestName, mClientName,
					status, comments, mExaminerName??"", mLang.Name, officeComments,
					mLocationName??"", mTestContacts??"",
                    Badges.ALFlags.ComputeFlagText(mFlags, inFlags, ref tester, ref cellcolor, ref forecolor),
                    mScheduledPolygraph == null ? "" : mScheduledPolygraph.ScheduledBy,
                    mContractor??""};

                // Passes an empty main text together with the fourteen cell strings built above.
                SetItems("", items);

                // Picks the image from the first matching case: tester, offline, quality control,
                // no photo, ReviewComplete, waiting over an hour, unpaid examinee fee, eye-detect
                // test without a result, VerifEye test; -1 when none match. Any exception from
                // setting the index is swallowed so the colors below are still applied.
                try
                {
                    if (tester)
                    {
                        ImageIndex = 0;
                    }
                    else
                    {
                        if ((mStatus & Tests.ELockStatus.eOffline) != 0)
                        {
                            ImageIndex = 8;
                        }
                        else if (qualityControl)
                        {
                            ImageIndex = 7;
                        }
                        else if (!mHasPhoto)
                        {
                            ImageIndex = 1;
                        }
                        else if (mReviewComplete)
                        {
                            ImageIndex = 2;
                        }
                        else if (setBackground)
                        {
                            ImageIndex = 3;
                        }
                        else if (mPaymentBy == Contract.EPaymentBy.eExaminee && mPaymentKey == null)
                        {
                            ImageIndex = 4;
                        }
                        else if (UsesEyeDetect && EyeDetectKey == null)
                        {
                            ImageIndex = 9;
                        }
                        else if (UsesVerifEye)
                        {
                            ImageIndex = 10;
                        }
                        else
                        {
                            ImageIndex = -1;
                        }
                    }
                }
                catch
                {
                }

                // ReviewComplete tests get a white background and return at once, so the
                // restriction and flag colors are skipped. Otherwise the first match wins: not
                // complete with this user's key as examiner key, voided, complete, cancelled,
                // offline, logged in, in progress or pretest complete, web examiner, exactly Open,
                // Movie or VideoRecording, then checked in. A test both complete and voided
                // therefore shows the voided color.
                if (mReviewComplete)
                {
                    BackColor = Color.White;
                    return;
                }
                else if ((mStatus & Tests.ELockStatus.eComplete) == 0 && (mExaminerKey == mCurUserKey))
                {
                    BackColor = Color.FromArgb(255, 224, 224);
                }
                else if ((mStatus & Tests.ELockStatus.eVoided) != 0)
                {
                    BackColor = Color.Red;
                }
                else if ((mStatus & Tests.ELockStatus.eComplete) != 0)
                {
                    BackColor = Color.FromArgb(200, 255, 200);
                }
                else if ((mStatus & Tests.ELockStatus.eCancelled) != 0)
                {
                    BackColor = Color.LightGray;
                }
                else if ((mStatus & Tests.ELockStatus.eOffline) != 0)
                {
                    BackColor = Color.LightPink;
                }
                else if ((mStatus & Tests.ELockStatus.eLoggedIn) != 0)
                {
                    BackColor = Color.FromArgb(224, 255, 255);
                }
                else if ((mStatus & Tests.ELockStatus.eInProgress) != 0 ||
                    (mStatus & Tests.ELockStatus.ePretestComplete) != 0)
                {
                    BackColor = Color.LightSalmon;
                }
                else if ((mStatus & Tests.ELockStatus.eExaminerWeb) != 0)
                {
                    BackColor = Color.LightSalmon;
                }
                else if (mStatus == Tests.ELockStatus.eOpen || mStatus == Tests.ELockStatus.eMovie ||
                    mStatus == Tests.ELockStatus.eVideoRecording)
                {
                    BackColor = Color.LightYellow;
                }
                else if ((mStatus & Tests.ELockStatus.eCheckedIn) != 0)
                {
                    BackColor = Color.FromArgb(224, 224, 255);
                }

                // Colors from the restriction, language and flag checks override the status
                // background.
                if (cellcolor != null)
                    BackColor = (Color)cellcolor;

                if (forecolor != null)
                    ForeColor = (Color)forecolor;
            }

            /// <summary>
            /// Keeps the list sorted by Ordinal, inserting before the first item with a larger
            /// ordinal so equal ordinals keep arrival order; adding 20 to [10, 20, 30] gives [10,
            /// 20, 20(new), 30]. Every existing item is cast to Question, so this must run before
            /// any QuestionProxy is inserted.
            /// </summary>
            public void Add(Question inQuestion)
            {
                if (mQuestions == null)
                    mQuestions = new ArrayList();

                bool inserted = false;
                for (int i = 0; i < mQuestions.Count; i++)
                {
                    if (((Question)mQuestions[i]).Ordinal > inQuestion.Ordinal)
                    {
                        inserted = true;
                        mQuestions.Insert(i, inQuestion);
                        break;
                    }
                }
                if (!inserted)
                    mQuestions.Add(inQuestion);
            }

            public string PrepareQuestion(string inQuestion)
            {
                return PrepareQuestion(this, inQuestion);
            }

            /// <summary>
            /// Fills examinee placeholders {NAME}, {FNAME}, {LNAME}, {DOB} and {CLIENT}. {DOB}
            /// stays as written when no birth date is known; a null first or last name removes
            /// {FNAME} or {LNAME}, since String.Replace with a null replacement deletes matches,
            /// and leaves a leading or trailing space in {NAME}. Returns null for null input.
            /// </summary>
            public static string PrepareQuestion(TestItem inTestItem, string inQuestion)
            {
                if (inQuestion == null)
                    return null;

                string q = inQuestion;
                q = q.Replace("{NAME}", inTestItem.FirstName + " " + inTestItem.LastName);
                q = q.Replace("{FNAME}", inTestItem.FirstName);
                q = q.Replace("{LNAME}", inTestItem.LastName);
                if (inTestItem.DOB is DateTime dob)
                    q = q.Replace("{DOB}", dob.ToShortDateString());
                q = q.Replace("{CLIENT}", inTestItem.ClientName);

                return q;
            }
        }

        /// <summary>
        /// Common surface of Question and QuestionProxy so one question list can hold both.
        /// Optional parameters take their defaults from the declared type, so FullQuestionText
        /// called through this interface falls back to default-language text unless told otherwise,
        /// while a direct call on Question defaults to no fallback.
        /// </summary>
        public interface IQuestion
        {
            string GUID { get; set; }
            bool CopiesInserted { get; set; }

            TestItem TestItem { get; }

            string DefLangQuestion { get; set; }

            Tests.EQuestionTypes QuestionType { get; set; }

            string ID { get; set; }

            int Charts { get; set; }

            bool HasValue { get; set; }
            int Value { get; set; }

            Tests.EQuestionUnitType UnitType { get; set; }
            string Unit { get; set; }
            string Units { get; set; }

            PrimaryKey QuestionKey { get; set; }

            PrimaryKey ReplaceQuestionKey { get; set; }
            PrimaryKey ReferenceQuestionKey { get; set; }

            int Ordinal { get; set; }

            int[] Ordinals { get; set; }

            string FullQuestionText(ConnMgr inConnMgr, CLang inLang, TestItem inTestItem, bool inUseFallback = true);

            string QuestionForLang(ConnMgr inConnMgr, CLang inLang, bool inUseFallback = true);

            PrimaryKey AnswerKey { get; }
            ArrayList Answers { get; }
            int AnswerIndex { get; }

            Answer Answer { get; set; }

            bool Inactive { get; set; }
            bool HasResponse { get; }

            PrimaryKey ResponseKey { get; set; }
            string Response { get; set; }
            string Pretest { get; set; }
            string Posttest { get; set; }
            string ClientInterview { get; set; }
            string Comments { get; set; }
            Tests.EInstCode InstResponseCode { get; set; }

            void Add(Answer inAnswer);
        }

        /// <summary>
        /// Blocks the caller until the async load finishes. Running it through Task.Run lets its
        /// awaits continue on pool threads instead of needing the blocked caller's synchronization
        /// context; failures reach the caller wrapped in an AggregateException.
        /// </summary>
        public static void LoadQuestions(ConnMgr mConnMgr, TestItem inTestItem, bool inForceLoad)
        {
            Task.Run(()=> LoadQuestionsAsync(mConnMgr, inTestItem, inForceLoad)).Wait();
        }

        /// <summary>
        /// Rebuilds a test's question list unless it is already loaded and no reload is forced.
        /// Steps in order: drop the old list, reload sub-tests, read the response limit, add
        /// answered questions, add unanswered definitions unless ReviewComplete is set, remove
        /// replaced questions, load answer choices, insert proxies for alternate ordinals, then
        /// recurse into sub-tests.
        /// </summary>
        public static async Task LoadQuestionsAsync(ConnMgr mConnMgr, TestItem inTestItem, bool inForceLoad)
        {
            if (inTestItem.QuestionsLoaded && !inForceLoad)
                return;

            // Clearing first makes a forced reload start from an empty list, and sub-tests are
            // rebuilt before the recursion at the end walks them.
            inTestItem.UnloadQuestions();
            inTestItem.CreateSubTests(mConnMgr);

            // Created without SQL; each step resets this one Query with its own statement, and it
            // is closed after the answer load.
            Query q = new Query(mConnMgr);
            bool processReplacements = false;
            ArrayList loadedqs = new ArrayList();
            bool hasCharts = false;

            // The smallest non-null RLimit among contacts attached to this series caps how many
            // exam-relevant questions stay active, e.g. limits 5 and 3 give 3; 99 when none sets
            // one. ReviewComplete tests skip the lookup.
            int rlimit = 99;
            if (!inTestItem.ReviewComplete)
            {
                string rlq = "SELECT RLimit FROM testcontacts"
                    + " INNER JOIN gm_contacts ON testcontacts.FK_Contacts=gm_contacts.FK_Contacts"
                    + " WHERE testcontacts.OwnerKey=@OwnerKey AND Owner=@Owner"
                    + " AND RLimit IS NOT NULL";
                q.Reset(rlq);
                q.AddInputParameter("@OwnerKey", inTestItem.Key);
                q.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eTestSeries);
                var contacts = await q.RunAsync();
                foreach (DataRow row in contacts.Rows)
                {
                    int c = (int)row["RLimit"];
                    if (c < rlimit)
                        rlimit = c;
                }
            }

            // Counts exam-relevant questions across both loads; answered ones are counted but
            // never deactivated, so the limit marks only later unanswered ones inactive.
            int rcount = 0;

            string sql;
            // A series without a key has no responses to load, so only the definitions below are
            // used.
            if (inTestItem.Key != null)
            {
                sql = "SELECT testresponses.Response, "
                    + "testresponses.InstComments, "
                    + "testresponses.InstResponseCode,"
                    + "testresponses.Pretest, "
                    + "testresponses.Posttest, "
                    + "testresponses.InactiveQuestion,"
                    + "testresponses.FK_TestQuestions AS QuestionKey, "
                    + "testresponses.FK_TestAnswers AS AnswerKey,"
                    + "testresponses.PK_Index AS ResponseKey, "
                    + "testresponses.ClientInterview,"
                    + "testquestions.Question, "
                    + "testquestions.Type AS QuestionType, "
                    + "testquestions.ID,"
                    + "testquestions.Ordinal, "
                    + "testquestions.AltOrds, "
                    + "testquestions.FK_Replaces, "
                    + "testquestions.FK_RefQuestion, "
                    + "testquestions.Charts,"
                    + "testresponses.Value, "
                    + "testquestions.UnitType, "
                    + "testquestions.Unit, "
                    + "testquestions.Units "
                    + "FROM testresponses INNER JOIN testquestions ON testresponses.FK_TestQuestions=testquestions.PK_Index "
                    + "WHERE testresponses.FK_TestResults=@FK_TestResults "
                    + "ORDER BY Ordinal";

                q.Reset(sql);
                q.AddInputParameter("@FK_TestResults", inTestItem.ResultKey);

                DataTable dt = await q.RunAsync();

                // Rows arrive in ordinal order and Add also sorts. Only these answered questions
                // go into loadedqs, which the next step checks so a definition is not loaded
                // twice.
                foreach (DataRow row in dt.Rows)
                {
                    Question qu = new Question(inTestItem, row, true);
                    inTestItem.Add(qu);
                    loadedqs.Add(qu);

                    if (qu.ReplaceQuestionKey != null)
                        processReplacements = true;

                    if (qu.QuestionType == Tests.EQuestionTypes.eExamRelevant)
                    {
                        hasCharts = true;
                        rcount++;
                    }
                }
            }

            // Adds current (non-deprecated) definitions of this test type that are shared or
            // belong to this result, skipping any already loaded with a response; ReviewComplete
            // tests keep only their answered questions.
            if (!inTestItem.ReviewComplete)
            {
                sql = "SELECT Question,"
                    + "Type AS QuestionType,"
                    + "PK_Index AS QuestionKey,"
                    + "ID,"
                    + "Ordinal,"
                    + "AltOrds,"
                    + "FK_Replaces,"
                    + "FK_RefQuestion,"
                    + "Charts,"
                    + "NULL AS Value,"
                    + "UnitType,"
                    + "Unit,"
                    + "Units,"
                    + "0 AS InactiveQuestion "
                    + "FROM testquestions WHERE FK_TestTypes=@FK_TestTypes AND Deprecated=@Deprecated"
                    + " AND (FK_TestSeries IS NULL OR FK_TestResults=@FK_TestResults)"
                    + " ORDER BY Ordinal";

                if (q == null)
                    q = new Query(mConnMgr, sql, "testquestions");
                else
                    q.Reset(sql);

                q.AddInputParameter("@FK_TestTypes", inTestItem.TestTypeKey);
                q.AddInputParameter("@FK_TestResults", inTestItem.TestResultKey);
                q.AddInputParameter("@Deprecated", false);

                DataTable dt = await q.RunAsync();
                foreach (DataRow row in dt.Rows)
                {
                    PrimaryKey qkey = new PrimaryKey(row, "QuestionKey", PrimaryKey.EOwner.eUnknown);
                    bool already = false;
                    foreach (IQuestion q2 in loadedqs)
                    {
                        if (qkey == q2.QuestionKey)
                        {
                            already = true;
                            break;
                        }
                    }
                    if (!already)
                    {
                        Question qu = new Question(inTestItem, row, false);
                        inTestItem.Add(qu);

                        if (qu.ReplaceQuestionKey != null)
                            processReplacements = true;

                        // Example with limit 3 and two answered exam-relevant questions: the next
                        // new relevant one raises the count to 3 and stays active, the one after
                        // reaches 4 and becomes inactive with a not-applicable code. Control
                        // questions are deactivated by the count reached so far in ordinal order,
                        // without raising it.
                        if (qu.QuestionType == Tests.EQuestionTypes.eExamRelevant)
                        {
                            hasCharts = true;
                            rcount++;
                            qu.Inactive = (rcount > rlimit);
                            if (qu.Inactive)
                                qu.InstResponseCode = Tests.EInstCode.eNotApplicable;
                        }
                        if (qu.QuestionType == Tests.EQuestionTypes.eExamControl)
                        {
                            qu.Inactive = (rcount > rlimit);
                            if (qu.Inactive)
                                qu.InstResponseCode = Tests.EInstCode.eNotApplicable;
                        }
                    }
                }
            }

            // Each question that names a ReplaceQuestionKey drops the first question with that
            // key, e.g. an override replacing question 42 removes 42 and keeps the override.
            // Targets are collected first because removing from the ArrayList while enumerating it
            // would throw.
            if (processReplacements)
            {
                // remove replaced questions
                ArrayList removal = new ArrayList();
                foreach (IQuestion replacer in inTestItem.Questions)
                {
                    if (replacer.ReplaceQuestionKey != null)
                    {
                        foreach (IQuestion replacee in inTestItem.Questions)
                        {
                            if (replacee.QuestionKey == replacer.ReplaceQuestionKey)
                            {
                                removal.Add(replacee);
                                break;
                            }
                        }
                    }
                }
                foreach (IQuestion replacee in removal)
                    inTestItem.Questions.Remove(replacee);
            }

            // Builds one OR clause per question with numbered parameters, e.g. two questions give
            // "(FK_TestQuestions=@FK_TestQuestions0 AND (Deprecated=@Deprecated OR
            // PK_Index=@SelectedAnswer0)) OR (... 1 ...)", fetching current answers plus the
            // recorded answer even if it is now deprecated. Parameters are added in the same
            // enumeration order, and the cast to Question holds because proxies are inserted only
            // later.
            if (inTestItem.Questions != null)
            {
                sql = "SELECT * FROM testanswers WHERE ";
                int index = 0;
                for (index = 0; index < inTestItem.Questions.Count; index++)
                {
                    if (index > 0)
                        sql += " OR ";
                    sql += "(FK_TestQuestions=@FK_TestQuestions" + index
                        + " AND (Deprecated=@Deprecated OR PK_Index=@SelectedAnswer" + index + "))";
                }

                if (q == null)
                    q = new Query(mConnMgr, sql, "testanswers");
                else
                    q.Reset(sql);

                q.AddInputParameter("@Deprecated", false);

                index = 0;
                foreach (Question qu in inTestItem.Questions)
                {
                    q.AddInputParameter("@FK_TestQuestions" + index.ToString(), qu.QuestionKey);
                    q.AddInputParameter("@SelectedAnswer" + index.ToString(), qu.AnswerKey);
                    index++;
                }

                DataTable dt = await q.RunAsync();

                // Each answer row goes to the first question with a matching key; Question.Add
                // also resolves the recorded selection.
                foreach (DataRow row in dt.Rows)
                {
                    PrimaryKey qukey = new PrimaryKey(row, "FK_TestQuestions", PrimaryKey.EOwner.eUnknown);
                    Answer an = new Answer(row);
                    foreach (Question qu in inTestItem.Questions)
                    {
                        if (qu.QuestionKey == qukey)
                        {
                            qu.Add(an);
                            break;
                        }
                    }
                }
            }

            if (q != null)
                q.Close();

            // A test without exam-relevant questions reports zero charts.
            if (!hasCharts)
                inTestItem.Charts = 0;

            // Inserts a QuestionProxy for each alternate ordinal before the first item whose
            // ordinal is larger; an alternate ordinal beyond the last item gets no proxy. Each
            // pass expands one question and restarts, since inserting invalidates the enumerator,
            // until none is left; proxies never expand, so this ends. Example: ordinals [5, 10,
            // 20] and a question at 5 with AltOrds "15" give [5, 10, 15(proxy), 20].
            if (inTestItem.Questions != null)
            {
                bool stable = false;
                while (!stable)
                {
                    stable = true;
                    foreach (IQuestion question in inTestItem.Questions)
                    {
                        if ((question.Ordinals != null) && !question.CopiesInserted)
                        {
                            stable = false;
                            question.CopiesInserted = true;
                            for (int index = 0; index < question.Ordinals.Length; index++)
                            {
                                int ord = question.Ordinals[index];
                                for (int c = 0; c < inTestItem.Questions.Count; c++)
                                {
                                    if (((IQuestion)inTestItem.Questions[c]).Ordinal > ord)
                                    {
                                        // The as-cast yields a Question here because only Question
                                        // entries can still have unexpanded ordinals.
                                        QuestionProxy qp = new QuestionProxy(question as Question, ord);
                                        inTestItem.Questions.Insert(c, qp);
                                        break;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }

            // Sub-tests load one after another through the blocking wrapper with the same force
            // flag.
            if (inTestItem.SubTests != null)
            {
                foreach (TestItem subTest in inTestItem.SubTests)
                {
                    LoadQuestions(mConnMgr, subTest, inForceLoad);
                }
            }
        }

        /// <summary>
        /// Fills the "Pretest Report" subreport: first every active question not of an exam,
        /// irrelevant or informational type, then every active exam-relevant question appended
        /// after them. With no question list the subreport gets an empty table.
        /// </summary>
        protected static void PreparePretestSection(ConnMgr inConnMgr, TestItem inTestItem,
                ReportProxy rpt, CLang inLang, CLang reportLang)
        {
            DataTable dt = new DataTable("testresponses");
            dt.Columns.Add("Question");
            dt.Columns.Add("Answer");
            dt.Columns.Add("Response");
            dt.Columns.Add("Interview");
            dt.Columns.Add("ClientInterview");
            dt.Columns.Add("exam");
            dt.Columns.Add("FailureCode", Type.GetType("System.Int32"));
            dt.Columns.Add("Disqualifer", typeof(bool));
            dt.Columns.Add("QuestionTrans");

            if (inTestItem.Questions == null)
            {
                rpt.OpenSubreport("Pretest Report", dt);
                return;
            }

            foreach (IQuestion q in inTestItem.Questions)
            {
                if (!q.Inactive && (
                        q.QuestionType != Tests.EQuestionTypes.eExamControl &&
                        q.QuestionType != Tests.EQuestionTypes.eExamRelevant &&
                        q.QuestionType != Tests.EQuestionTypes.eExamSDampening &&
                        q.QuestionType != Tests.EQuestionTypes.eExamSRelevant &&
                        q.QuestionType != Tests.EQuestionTypes.eIrrelevant &&
                        q.QuestionType != Tests.EQuestionTypes.eInformational))
                {
                    bool isExam = (q.QuestionType == Tests.EQuestionTypes.eExamControl) ||
                        (q.QuestionType == Tests.EQuestionTypes.eExamRelevant);

                    string answer = "";
                    // A numeric question with a selected answer shows its value with units;
                    // otherwise the report-language answer, followed by the examinee-language
                    // answer in parentheses when the languages differ, e.g. "Yes (Sí)". No
                    // selected answer leaves the text empty and records a pass failure code.
                    if (q.Answer != null)
                    {
                        if (q.QuestionType == Tests.EQuestionTypes.eNumeric)
                            answer = Tests.Display(q.UnitType, q.Value, q.Unit, q.Units);
                        else if (inLang != reportLang)
                            answer = string.Format("{0} ({1})", q.Answer.AnswerForLang(inConnMgr, reportLang),
                                q.Answer.AnswerForLang(inConnMgr, inLang));
                        else
                            answer = q.Answer.AnswerForLang(inConnMgr, inLang);
                    }
                    // Line breaks in the question text become "<br>"; the translation column holds
                    // examinee-language text without fallback only when the two languages differ.
                    object[] objs = new object[] {
                        q.FullQuestionText(inConnMgr, reportLang, inTestItem, true).Replace("\r\n", "<br>"),
                        answer,
                        q.Response,
                        q.Pretest,
                        q.ClientInterview,
                        isExam,
                        ((q.Answer != null)?(int)(q.Answer.FailureCode):(int)Tests.EFailureCode.ePass),
                        q.QuestionType == Tests.EQuestionTypes.eDisqualifier,
                        inLang != reportLang ? q.FullQuestionText(inConnMgr, inLang, inTestItem, false) : null};

                    dt.Rows.Add(objs);
                }
            }

            // Exam-relevant questions follow without line-break conversion and with an empty
            // client interview column.
            foreach (IQuestion q in inTestItem.Questions)
            {
                if ((q.QuestionType == Tests.EQuestionTypes.eExamRelevant) && !q.Inactive)
                {
                    bool isExam = (q.QuestionType == Tests.EQuestionTypes.eExamControl) ||
                        (q.QuestionType == Tests.EQuestionTypes.eExamRelevant);

                    string answer = "";
                    if (q.Answer != null)
                    {
                        if (inLang != reportLang)
                            answer = string.Format("{0} ({1})", q.Answer.AnswerForLang(inConnMgr, reportLang),
                                q.Answer.AnswerForLang(inConnMgr, inLang));
                        else
                            answer = q.Answer.AnswerForLang(inConnMgr, inLang);
                    }
                    object[] objs = new object[] {
                        q.FullQuestionText(inConnMgr, reportLang, inTestItem, true),
                        answer,
                        q.Response,
                        q.Pretest,
                        "",
                        isExam,
                        ((q.Answer != null)?(int)(q.Answer.FailureCode):(int)Tests.EFailureCode.ePass),
                        q.QuestionType == Tests.EQuestionTypes.eDisqualifier,
                        inLang != reportLang ? q.FullQuestionText(inConnMgr, inLang, inTestItem, false) : null};

                    dt.Rows.Add(objs);
                }
            }

            rpt.OpenSubreport("Pretest Report", dt);
        }

        /// <summary>
        /// Adds one row per active exam-relevant Question (proxies skipped) unless the test
        /// definition is marked not to report, then recurses into sub-tests with the same table and
        /// notes. outTestTypeKey ends as the type of the last test to contribute rows in recursion
        /// order; since a test sets it after its sub-tests, a parent with rows overrides its
        /// children.
        /// </summary>
        protected static void PrepareExamQuestions(ConnMgr inConnMgr, TestItem inTestItem, DataTable dt,
            ref PrimaryKey outTestTypeKey, CLang inLang, CLang reportLang, string scoringNotes = null)
        {
            bool found = false;
            // VerifEye tests replace any given notes with a fixed English scoring note, which is
            // translated when the report language is not the default and a translation exists.
            if (inTestItem.UsesVerifEye)
                scoringNotes = "VerifEye exams are scored on a 100 point scale. Scores below 50 are indicative of deception.";

            if (scoringNotes != null && CLang.DefaultCode != reportLang)
            {
                CTranslation tr = CTranslator.Translate(inConnMgr, PrimaryKey.EOwner.eTestSeries, scoringNotes, reportLang, null);
                if (tr?.Translation != null)
                    scoringNotes = tr.Translation;
            }

            if ((inTestItem.TestDefOptions & Tests.ETestDefOptions.eDontReport) == 0 && inTestItem.Questions != null)
                foreach (IQuestion q in inTestItem.Questions)
                {
                    if (!q.Inactive && q.QuestionType == Tests.EQuestionTypes.eExamRelevant && q is Question)
                    {
                        // Collects the text of every Question that references this question or the
                        // one it replaces, one per line; the call goes through IQuestion, so it
                        // falls back to default-language text.
                        string questions = null;
                        foreach (IQuestion q2 in inTestItem.Questions)
                        {
                            if (q2 is Question && q2.ReferenceQuestionKey != null)
                            {
                                if (q2.ReferenceQuestionKey == q.QuestionKey || q2.ReferenceQuestionKey == q.ReplaceQuestionKey)
                                {
                                    if (questions != null)
                                        questions += "\n";
                                    questions += q2.FullQuestionText(inConnMgr, reportLang, inTestItem);
                                }
                            }
                        }

                        string answer = "";
                        if (q.Answer != null)
                        {
                            if (inLang != reportLang)
                                answer = string.Format("{0} ({1})", q.Answer.AnswerForLang(inConnMgr, reportLang),
                                    q.Answer.AnswerForLang(inConnMgr, inLang));
                            else
                                answer = q.Answer.AnswerForLang(inConnMgr, inLang);
                        }

                        // Values follow PrepareExamSection's column order: conclusion wording for
                        // the instrument code in this test type's terms, the raw code, whether the
                        // question is an override, the references, the translation, the numeric
                        // value and the notes.
                        object[] objs = new object[] {
                        q.FullQuestionText(inConnMgr, reportLang, inTestItem, true).Replace("\r\n", " "),
                        answer,
                        q.Response,
                        q.Comments,
                        Tests.InstCodeForTestType(inConnMgr, inTestItem.TestTypeKey, q.InstResponseCode, reportLang),
                        (int)q.InstResponseCode,
                        q.ReplaceQuestionKey != null,
                        questions,
                        inLang != reportLang ? q.FullQuestionText(inConnMgr, inLang, inTestItem, false) : null,
                        q.Value,
                        scoringNotes
                    };

                        dt.Rows.Add(objs);
                        found = true;
                    }
                }

            if (inTestItem.SubTests != null)
            {
                foreach (TestItem subtest in inTestItem.SubTests)
                {
                    PrepareExamQuestions(inConnMgr, subtest, dt, ref outTestTypeKey, inLang, reportLang, scoringNotes);
                }
            }

            if (found)
                outTestTypeKey = inTestItem.TestTypeKey;
        }

        /// <summary>
        /// Fills the exam table once and binds it to both the "Exam Report" and "ExamSummary"
        /// subreports, then labels the summary header with the type's wording for the deceptive,
        /// truthful and inconclusive codes, using the type of the test that supplied the rows, or
        /// the root's type when none did.
        /// </summary>
        protected static void PrepareExamSection(ConnMgr inConnMgr, TestItem inTestItem, ReportProxy rpt,
            CLang inLang, CLang reportLang)
        {
            DataTable dt = new DataTable("testresponses");
            dt.Columns.Add("Question");
            dt.Columns.Add("Answer");
            dt.Columns.Add("Response");
            dt.Columns.Add("Comments");
            dt.Columns.Add("Conclusion");
            dt.Columns.Add("InstCode", typeof(int));
            dt.Columns.Add("Modified", typeof(bool));
            dt.Columns.Add("References");
            dt.Columns.Add("QuestionTrans");
            dt.Columns.Add("Value", typeof(int));
            dt.Columns.Add("ScoringNotes");

            PrimaryKey testTypeKey = inTestItem.TestTypeKey;
            PrepareExamQuestions(inConnMgr, inTestItem, dt, ref testTypeKey, inLang, reportLang);

            rpt.OpenSubreport("Exam Report", dt);

            // The proxy returned for the summary subreport is what gives access to its header
            // labels.
            ReportProxy rpt2 = rpt.OpenSubreport("ExamSummary", dt);
            rpt2.ReportDefinition.Sections["ReportHeaderSection2"].ReportObjects["l_DI"].Text =
                Tests.InstCodeForTestType(inConnMgr, testTypeKey, Tests.EInstCode.eDeceptive, reportLang);
            rpt2.ReportDefinition.Sections["ReportHeaderSection2"].ReportObjects["l_NDI"].Text =
                Tests.InstCodeForTestType(inConnMgr, testTypeKey, Tests.EInstCode.eTruthful, reportLang);
            rpt2.ReportDefinition.Sections["ReportHeaderSection2"].ReportObjects["l_Inc"].Text =
                Tests.InstCodeForTestType(inConnMgr, testTypeKey, Tests.EInstCode.eInconclusive, reportLang);
        }

        /// <summary>
        /// Collects posttest rows from the root test and all sub-tests into one table, then opens a
        /// single "Posttest Report" subreport.
        /// </summary>
        protected static void PreparePostTestSection(ConnMgr inConnMgr, TestItem inTestItem, ReportProxy rpt, CLang inLang, CLang reportLang)
        {
            DataTable dt = new DataTable("testresponses");
            dt.Columns.Add("Question");
            dt.Columns.Add("Response");
            dt.Columns.Add("QuestionTrans");

            PreparePostTestSection(inConnMgr, inTestItem, rpt, inLang, dt, reportLang);

            rpt.OpenSubreport("Posttest Report", dt);
        }

        protected static void PreparePostTestSection(ConnMgr inConnMgr, TestItem inTestItem, ReportProxy rpt,
            CLang inLang, DataTable dt, CLang reportLang)
        {
            // Includes active Question entries (no proxies) with non-empty posttest notes, except
            // control, informational and irrelevant types, unless the definition is marked not to
            // report; then recurses into sub-tests.
            if ((inTestItem.TestDefOptions & Tests.ETestDefOptions.eDontReport) == 0 && inTestItem.Questions != null)
                foreach (IQuestion q in inTestItem.Questions)
                {
                    if (q is Question && !q.Inactive && q.QuestionType != Tests.EQuestionTypes.eExamControl &&
                        q.QuestionType != Tests.EQuestionTypes.eInformational &&
                        q.QuestionType != Tests.EQuestionTypes.eIrrelevant &&
                        q.Posttest != null && q.Posttest.Length != 0)
                    {
                        object[] objs = new object[] {q.FullQuestionText(inConnMgr, reportLang, inTestItem, true).Replace("\r\n", "<br>"),
                            q.Posttest,
                            inLang != reportLang ? q.FullQuestionText(inConnMgr, inLang, inTestItem, false) : null};
                        dt.Rows.Add(objs);
                    }
                }

            if (inTestItem.SubTests != null)
            {
                foreach (TestItem subtest in inTestItem.SubTests)
                {
                    PreparePostTestSection(inConnMgr, subtest, rpt, inLang, dt, reportLang);
                }
            }
        }

        /// <summary>
        /// Fills the main report section with examinee, exam, result and location data. The photo
        /// lookup, duration and SSN-hiding server setting start at once and are awaited later,
        /// overlapping the queries here. Returns false after logging and showing a message when the
        /// contract query finds no row, which makes GetDetailReport return null.
        /// </summary>
        protected static async Task<bool> PrepareMainSection(ConnMgr mConnMgr, TestItem inTestItem, ReportProxy rpt,
                CLang inLang, CLang reportLang)
        {
            var photokeyTask = Employee.GetPictureKeyAsync(mConnMgr, inTestItem.EmployeeKey, inTestItem.TestDate);
            var durTask = ComputeDuration(mConnMgr, inTestItem.Key);
            var hideSSNTask = mConnMgr.GetServerValueAsync("HideSSNsOnPolyReports", "NO");

            // Inner joins to the authorization and contract mean a series without them returns no
            // row.
            string q = "SELECT ContractOptions, addresses.Address, addresses.City, addresses.State, addresses.Zip,"
                + $"ReportLicenseType, licensetypes.Descr AS LicenseType, licenses.Num1 AS LicenseNum1,"
                + "contracts.Number AS ContractNumber FROM testseries"
                + " INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index"
                + " INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index"
                + " LEFT JOIN sites ON testseries.Location=sites.PK_Index"
                + " LEFT JOIN addresses ON sites.PK_Index=addresses.FK_Sites"
                + " LEFT JOIN licensetypes ON contracts.ReportLicenseType=licensetypes.PK_Index"
                + " LEFT JOIN licenses ON licenses.FK_LicenseTypes=licensetypes.PK_Index"
                + " AND licenses.FK_Employees=testseries.FK_Employees"
                + " WHERE testseries.PK_Index=@TestSeries";

            Query tq = new Query(mConnMgr, q, "testseries");
            inTestItem.Key.AddWhereParms(tq, "@TestSeries");
            DataTable codt = await tq.RunAsync();
            if (codt.Rows.Count < 1)
            {
                tq.Close();

                HQ.App.Logger.gLogger.Error($"Could not load report {inTestItem.Key.Index}");
                System.Windows.Forms.MessageBox.Show("The report could not be loaded.  Please notify Alex and include the specific report you are trying to load.");
                return false;
            }

            DataRow rowco = codt.Rows[0];

            // The location block is the trimmed street, a line break, then "City, State Zip";
            // empty when the site has no address.
            string loc = "";
            if (!rowco.IsNull("Address"))
            {
                loc = string.Format("{0}\r\n{1}, {2} {3}",
                    (rowco["Address"] as string).Trim(), rowco["City"], rowco["State"], rowco["Zip"]);
            }

            DataTable dt = new DataTable("testseries");
            dt.Columns.Add("Status");
            dt.Columns.Add("Comments");
            dt.Columns.Add("TestType");
            dt.Columns.Add("Name");
            dt.Columns.Add("SSN");
            dt.Columns.Add("ExamDate");
            dt.Columns.Add("Examiner");
            dt.Columns.Add("PELicense");
            dt.Columns.Add("Result");
            dt.Columns.Add("Failure", Type.GetType("System.Boolean"));
            dt.Columns.Add("Duration");
            dt.Columns.Add("ClientName");
            dt.Columns.Add("PhoneNum");
            dt.Columns.Add("Address");
            dt.Columns.Add("City");
            dt.Columns.Add("State");
            dt.Columns.Add("Zip");
            dt.Columns.Add("DOB");
            dt.Columns.Add("Photo", Type.GetType("System.Byte[]"));
            dt.Columns.Add("Location");
            dt.Columns.Add("ExamineeLicenses");
            dt.Columns.Add("ContractName");

            string status = HQ.Tests.Status(mConnMgr, inTestItem.Status, reportLang);
            string comments = "";
            string result = "";
            bool failure = false;
            DateTime examdate = DateTime.MinValue;
            string ssn = "";
            DateTime dob = DateTime.MinValue;
            string addr = "";
            string city = "";
            string state = "";
            string zip = "";
            string phone = "";
            string licenses = "";

            // Prefers the photo valid on the test date and falls back to the employee's latest
            // photo.
            PrimaryKey photokey = await photokeyTask;
            if (photokey == null)
                photokey = await Employee.GetLastPictureKeyAsync(mConnMgr, inTestItem.EmployeeKey);
            object photo = null;

            // ContractOptions is the first selected column and comes back as long.
            Contract.EContractOptions contractOptions = codt.Rows.Count == 0 ? 0 :
                (Contract.EContractOptions)(long)codt.Rows[0][0];


            // The server setting turns SSN hiding on for every report when it equals "YES",
            // ignoring case.
            if (string.Compare(await hideSSNTask, "YES", true) == 0)
                contractOptions |= Contract.EContractOptions.eHideSSNs;

            // Joins to addresses, phone numbers and photos can return several rows, so LIMIT 1
            // keeps one; a found photo key narrows the photo join to that photo.
            q = "SELECT employees.SSN, employees.dob, empphotos.Photo,addresses.Address, addresses.City, Addresses.State, Addresses.Zip,phonenums.Number, phonenums.Ext, phonenums.FK_CountryCode FROM employees LEFT JOIN addresses ON addresses.FK_Employees=employees.PK_Index LEFT JOIN phonenums ON phonenums.FK_Employees=employees.PK_Index LEFT JOIN empphotos ON empphotos.FK_Employees=employees.PK_Index WHERE employees.PK_Index=@PK_Index";

            if (photokey != null)
                q += " AND empphotos.PK_Index=@PhotoKey";

            q += " LIMIT 1";

            tq.Reset(q);
            inTestItem.EmployeeKey.AddWhereParms(tq);

            if (photokey != null)
                tq.AddInputParameter("@PhotoKey", photokey);

            DataTable dt2 = await tq.RunAsync();
            if (dt2.Rows.Count > 0)
            {
                DataRow row = dt2.Rows[0];
                // The SSN is shown unless hiding is on, and questionnaire tests always show it;
                // that check compares the whole flag value, not a bit.
                if ((contractOptions & Contract.EContractOptions.eHideSSNs) == 0 ||
                        inTestItem.TestTypeFlags == Tests.ETestTypes.eQuestionnaire)
                    ssn = SSNFilter.Format(row["SSN"] as string);
                if (!row.IsNull("DOB"))
                    dob = (DateTime)row["DOB"];

                addr = row["Address"] as string;
                city = row["City"] as string;
                state = row["State"] as string;
                zip = row["Zip"] as string;
                if (!row.IsNull("Number"))
                {
                    // Phone numbers are formatted with their country code when one is linked.
                    Data_Access.CountryCode code = (row.IsNull("FK_CountryCode")) ? null :
                        new Data_Access.CountryCode(mConnMgr, new PrimaryKey(row, "FK_CountryCode"));

                    phone = PhoneNumFilter.Format(row["Number"] as string, code, true);
                }

                if (!row.IsNull("Photo"))
                    photo = row["Photo"];
            }

            // Added only when the contract names a report license type, e.g. type "T" and number
            // "N" give "T: N" and a line break.
            if (!rowco.IsNull("ReportLicenseType"))
            {
                licenses = string.Format("{0}: {1}\r\n", rowco["LicenseType"], rowco["LicenseNum1"]);
            }

            // Result date, comments and answer come from the root test result only.
            q = "SELECT Comments, TestDate, testanswers.Descr, testanswers.Failure,"
                + "FK_TestAnswers, InstCode FROM testresults"
                + " LEFT JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index"
                + " WHERE FK_TestSeries=@FK_TestSeries AND ParentTest IS NULL";

            tq.Reset(q);
            tq.AddInputParameter("@FK_TestSeries", inTestItem.Key);

            dt2 = await tq.RunAsync();
            tq.Close();
            if (dt2.Rows.Count > 0)
            {
                DataRow row = dt2.Rows[0];

                if (!row.IsNull("TestDate"))
                    examdate = (DateTime)row["TestDate"];

                if (!row.IsNull("Comments"))
                    comments = row["Comments"] as string;

                // The result text is the answer's translation for the report language; when none
                // exists a translation looked up by the result's instrument code, passing the
                // description, is tried; the description stays only when both return null.
                if (!row.IsNull("Descr"))
                {
                    result = row["Descr"] as string;

                    CTranslator tr = new CTranslator(mConnMgr, PrimaryKey.EOwner.eTestAnswers,
                        new PrimaryKey(row, "FK_TestAnswers"));
                    CTranslation trans = tr.Translate(reportLang);
                    if (trans == null)
                    {
                        Tests.EInstCode instCode = (Tests.EInstCode)((int)row["InstCode"]);
                        trans = CTranslator.Translate(mConnMgr, instCode, reportLang, result);
                    }
                    if (trans != null)
                        result = trans.Translation;
                }

                // Only the fail code marks a failure; other codes and null leave it false.
                if (!row.IsNull("Failure"))
                {
                    Tests.EFailureCode fc = (Tests.EFailureCode)((byte)row["Failure"]);
                    failure = (fc == Tests.EFailureCode.eFail);
                }
            }

            TimeSpan ts = await durTask;

            // Whole minutes, truncated, e.g. 95.7 minutes gives "95 minutes"; a zero duration
            // shows "not available".
            string duration = (ts != TimeSpan.Zero) ? $"{(int)ts.TotalMinutes} minutes" : "not available";

            // Values must follow the column order declared above.
            object[] rowobjs = new object[] {status, comments, inTestItem.TestName,
                inTestItem.LastName+", "+inTestItem.FirstName, ssn,
                examdate, inTestItem.ExaminerName, (inTestItem.PELicense ?? ""), result, failure,
                duration, inTestItem.ClientName, phone, addr, city, state, zip, dob, photo, loc, licenses,
                 rowco["ContractNumber"] as string ?? ""};
            dt.LoadDataRow(rowobjs, true);

            // Exactly one icon shows: the eye-detect icon for eye-detect or VerifEye tests, the
            // polygraph icon otherwise. Each object is looked up by name and skipped when the
            // layout lacks it.
            ReportProxy.ReportObject ro = rpt.Sections["DetailSection1"].ReportObjects["Icon_Polygraph"];
            if (ro != null)
                ro.ObjectFormat.EnableSuppress = inTestItem.UsesEyeDetect || inTestItem.UsesVerifEye;
            ro = rpt.Sections["DetailSection1"].ReportObjects["Icon_EyeDetect"];
            if (ro != null)
                ro.ObjectFormat.EnableSuppress = !inTestItem.UsesEyeDetect && !inTestItem.UsesVerifEye;

            // The exam address field is hidden when the site has no address.
            ro = rpt.Sections["DetailSection1"].ReportObjects["t_ExamAddr"];
            if (ro != null)
            {
                ro.ObjectFormat.EnableSuppress = rowco.IsNull("Address");
            }
            rpt.SetDataSource(dt);

            return true;
        }

        /// <summary>
        /// Estimates time spent from the series log read in date order. Login-to-logout sessions
        /// add to online time; each pretest, exam or posttest start paired with its own end adds to
        /// that phase. firstTime is the earliest phase start and lastTime the latest phase end. The
        /// result is online time plus the start-to-end span when it is at most 120 minutes, else
        /// plus the sum of phase times.
        /// </summary>
        private static async Task<TimeSpan> ComputeDuration(ConnMgr mConnMgr, PrimaryKey inTestSeriesKey)
        {
            string q = "SELECT Type,LogDate FROM testlog"
                + " WHERE FK_TestSeries=@FK_TestSeries"
                + " ORDER BY LogDate";

            Query tq = new Query(mConnMgr, q, "testlog");
            tq.AddInputParameter("@FK_TestSeries", inTestSeriesKey);
            DataTable dt = await tq.RunAsync();
            tq.Close();

            DateTime logTime = DateTime.MaxValue;
            Tests.ETestLogging priorEvent = Tests.ETestLogging.eOpen;
            TimeSpan onlineTime = TimeSpan.Zero;
            DateTime firstTime = DateTime.MaxValue;
            DateTime lastTime = DateTime.MinValue;
            TimeSpan pretestTime = TimeSpan.Zero;
            TimeSpan examTime = TimeSpan.Zero;
            TimeSpan posttestTime = TimeSpan.Zero;

            foreach (DataRow row in dt.Rows)
            {
                DateTime currentTime = (DateTime)row["LogDate"];
                Tests.ETestLogging curEvent = (Tests.ETestLogging)row["Type"];
                // A start or login records its time and expects its own end; a second start, or a
                // login, before that end replaces the pending start, and an end of another kind
                // leaves it pending. Other event types are ignored.
                switch (curEvent)
                {
                    case Tests.ETestLogging.eLogin:
                        logTime = currentTime;
                        priorEvent = curEvent;
                        break;

                    case Tests.ETestLogging.eLogout:
                        if (priorEvent == Tests.ETestLogging.eLogin)
                        {
                            onlineTime += currentTime - logTime;
                            priorEvent = Tests.ETestLogging.eOpen;
                        }
                        break;

                    case Tests.ETestLogging.eStartPreTest:
                        logTime = currentTime;
                        priorEvent = curEvent;
                        if (firstTime > currentTime)
                            firstTime = currentTime;
                        break;

                    case Tests.ETestLogging.eEndPretest:
                        if (priorEvent == Tests.ETestLogging.eStartPreTest)
                        {
                            pretestTime += currentTime - logTime;
                            priorEvent = Tests.ETestLogging.eOpen;
                        }
                        if (lastTime < currentTime)
                            lastTime = currentTime;
                        break;

                    case Tests.ETestLogging.eStartExam:
                        logTime = currentTime;
                        priorEvent = curEvent;
                        if (firstTime > currentTime)
                            firstTime = currentTime;
                        break;

                    case Tests.ETestLogging.eEndExam:
                        if (priorEvent == Tests.ETestLogging.eStartExam)
                        {
                            examTime += currentTime - logTime;
                            priorEvent = Tests.ETestLogging.eOpen;
                        }
                        if (lastTime < currentTime)
                            lastTime = currentTime;
                        break;

                    case Tests.ETestLogging.eStartPosttest:
                        logTime = currentTime;
                        priorEvent = curEvent;
                        if (firstTime > currentTime)
                            firstTime = currentTime;
                        break;

                    case Tests.ETestLogging.eEndPostTest:
                        if (priorEvent == Tests.ETestLogging.eStartPosttest)
                        {
                            posttestTime += currentTime - logTime;
                            priorEvent = Tests.ETestLogging.eOpen;
                        }
                        if (lastTime < currentTime)
                            lastTime = currentTime;
                        break;
                }
            }

            // Example: pretest 9:00-9:40 and exam 9:50-10:20 give an 80-minute span, which is used
            // including the 10-minute gap; a 3-hour span would use 40 + 30 = 70 minutes instead.
            // With no phase events firstTime stays later than lastTime and the zero phase sums are
            // added.
            TimeSpan duration = TimeSpan.Zero;
            duration += onlineTime;

            if (firstTime > lastTime || (lastTime - firstTime).TotalMinutes > 120)
            {
                duration += pretestTime + examTime + posttestTime;
            }
            else
            {
                duration += lastTime - firstTime;
            }

            return duration;
        }

        /// <summary>
        /// Builds the report for a series key and exports it as a PDF stream.
        /// </summary>
        public static async Task<System.IO.Stream> SaveDetailReport(ConnMgr mConnMgr, PrimaryKey inTestSeriesKey,
            CLang inLang)
        {
            TestItem lvi = TestItem.CreateTestItem(mConnMgr, inTestSeriesKey);
            var rpt = await GetDetailReport(mConnMgr, lvi, inLang);
            return rpt.ExportToStream(ReportProxy.EFormat.ePDF);
        }

        public static async Task<ReportProxy> GetDetailReport(ConnMgr mConnMgr,
            PrimaryKey inTestSeriesKey, CLang inLang)
        {
            TestItem lvi = TestItem.CreateTestItem(mConnMgr, inTestSeriesKey);
            return await GetDetailReport(mConnMgr, lvi, inLang);
        }

        /// <summary>
        /// Forces a fresh, blocking question load, then reads the report language, division and
        /// authorized test type, throwing when no row is found. The report language is used only
        /// when exactly one row returns; the contract's division wins over the client's. A
        /// questionnaire type, compared as a whole value, selects the questionnaire layout. The
        /// main section must succeed, else null is returned, before the pretest, exam and posttest
        /// sections are added.
        /// </summary>
        public static async Task<ReportProxy> GetDetailReport(ConnMgr mConnMgr, TestItem lvi,
            CLang inLang)
        {
            LoadQuestions(mConnMgr, lvi, true);

            string q = "SELECT ReportLang, clients.FK_Divisions AS ClientDiv, contracts.FK_Divisions AS ContractDiv,"
                    + " testtypes.Type FROM testseries"
                    + " INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index"
                    + " INNER JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index"
                    + " INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index"
                    + " INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index"
                    + " WHERE testseries.PK_Index=@TestSeries";

            Query tq = new Query(mConnMgr, q, "testseries");
            lvi.Key.AddWhereParms(tq, "@TestSeries");
            DataTable codt = await tq.RunAsync();
            tq.Close();

            if (codt.Rows.Count == 0)
                throw new Exception($"GetDetailReport - could not load report {lvi.Key.Index}");

            CLang reportLang = CLang.Default;
            Tests.ETestTypes type = (Tests.ETestTypes)((long)codt.Rows[0]["Type"]);

            if (codt.Rows.Count == 1)
                reportLang = CLang.GetLanguage((CLang.ELang)((int)codt.Rows[0]["ReportLang"]));

            PrimaryKey rptdiv = null;
            if (!codt.Rows[0].IsNull("ContractDiv"))
                rptdiv = new PrimaryKey(codt.Rows[0], "ContractDiv");
            if (rptdiv == null && !codt.Rows[0].IsNull("ClientDiv"))
                rptdiv = new PrimaryKey(codt.Rows[0], "ClientDiv");

            ReportProxy rpt = type == Tests.ETestTypes.eQuestionnaire ?
                new ReportProxy("HQReports.Polygraphs.QuestionnaireReport", mConnMgr, true, reportLang, rptdiv) :
                new ReportProxy("HQReports.Polygraphs.DetailReport", mConnMgr, true, reportLang, rptdiv);
            rpt.ReportTitle = "Detail Report: " + lvi.FirstName + " " + lvi.LastName;

            if (!await PrepareMainSection(mConnMgr, lvi, rpt, inLang, reportLang))
                return null;

            PreparePretestSection(mConnMgr, lvi, rpt, inLang, reportLang);
            PrepareExamSection(mConnMgr, lvi, rpt, inLang, reportLang);
            PreparePostTestSection(mConnMgr, lvi, rpt, inLang, reportLang);

            return rpt;
        }

        /// <summary>
        /// Displays the report and logs the view; does nothing when building returned null.
        /// </summary>
        public static async Task PrintDetailReport(ConnMgr mConnMgr, TestItem lvi, CLang inLang)
        {
            ReportProxy rpt = await GetDetailReport(mConnMgr, lvi, inLang);
            if (rpt == null)
                return;

            rpt.DisplayReport(PolygraphsLocalization.s_PolyDetailRptTitle);
            Tests.Log(mConnMgr, Tests.ETestLogging.eDetailReport, lvi.Key);
        }

        /// <summary>
        /// Starts building the report before choosing a printer so both overlap. Without a supplied
        /// printer it takes the configured one and prepares it; a null result from either step, or
        /// a failed report setup, returns false. After printing the report is closed and disposed,
        /// then the print is logged.
        /// </summary>
        public static async Task<bool> PrintDetailReport(ConnMgr mConnMgr, TestItem lvi,
            CLang inLang, Printer inPrinter)
        {
            var rptTask = GetDetailReport(mConnMgr, lvi, inLang);
            bool printerSupplied = (inPrinter != null);
            if (inPrinter == null)
                inPrinter = Printer.GetPrinter("PrintPolyDetailReports", PolygraphsLocalization.s_PrinterDetailRpts);
            if (inPrinter == null)
                return false;
            if (!printerSupplied)
                inPrinter = inPrinter.PrepareToPrint("PrintPolyDetailReports", PolygraphsLocalization.s_DetailReport,
                    PolygraphsLocalization.s_DetailReportTitle);
            if (inPrinter == null)
                return false;

            ReportProxy rpt = await rptTask;
            if (!inPrinter.SetupReport(rpt))
                return false;

            rpt.PrintToPrinter(1, true, 0, 999);
            rpt.Close();
            rpt.Dispose();

            await Tests.Log(mConnMgr, Tests.ETestLogging.eDetailReport, lvi.Key);

            return true;
        }

        /// <summary>
        /// Creates or updates a per-result override of the question with the given ID and type and
        /// returns its key. It finds the series' result for the test type, then matching questions
        /// ordered by FK_TestResults, so in MySQL's ascending order the shared definition with a
        /// null result key comes first. Returns null when the series key, result or question cannot
        /// be found.
        /// </summary>
        public static PrimaryKey ModifyQuestion(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, PrimaryKey inTestTypeKey,
            string inQuestionID, Tests.EQuestionTypes inQuestionType, string inNewQuestion, CLang inLang = null)
        {
            if (inTestSeriesKey == null)
                return null;

            if (inLang == null)
                inLang = CLang.Default;

            string q = "SELECT testresults.PK_Index FROM testseries"
                   + " LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index"
                   + " WHERE FK_TestTypes=@FK_TestTypes AND " + PrimaryKey.WhereClauseForTable("testseries");

            Query tq = new Query(inConnMgr, q, "testseries");
            inTestSeriesKey.AddWhereParms(tq);
            tq.AddInputParameter("@FK_TestTypes", inTestTypeKey);
            System.Data.DataTable dt = tq.Run();
            if (dt.Rows.Count == 0)
                return null;

            PrimaryKey resultkey = new PrimaryKey(dt.Rows[0], PrimaryKey.EOwner.eUnknown);

            q = "SELECT * FROM testquestions WHERE ID=@ID AND Type=@Type"
                + " AND (FK_TestResults=@FK_TestResults OR (FK_TestTypes=@FK_TestTypes AND FK_TestResults IS NULL)) ORDER BY FK_TestResults";

            tq.Reset(q);
            resultkey.AddWhereParms(tq);
            tq.AddInputParameter("@ID", inQuestionID);
            tq.AddInputParameter("@Type", (int)inQuestionType);
            tq.AddInputParameter("@FK_TestTypes", inTestTypeKey);
            tq.AddInputParameter("@FK_TestResults", resultkey);
            dt = tq.Run();


            // The first row gives the replaced question; a later row bound to this result is an
            // existing override, whose FK_Replaces becomes the replaced question and whose own key
            // is updated instead of inserting. Example: a first call for ID "R3" sees only the
            // shared definition and inserts; a second call sees both rows and updates.
            PrimaryKey questionkey = null;
            PrimaryKey modifier = null;
            int ord = 0;
            foreach (DataRow row in dt.Rows)
            {
                if (questionkey == null)
                {
                    questionkey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                    ord = (int)row["Ordinal"];
                }
                else if (!row.IsNull("FK_TestResults"))
                {
                    questionkey = new PrimaryKey(row, "FK_Replaces", PrimaryKey.EOwner.eUnknown);
                    modifier = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                    ord = (int)row["Ordinal"];
                    break;
                }
            }

            if (questionkey == null)
                return null;

            q = "SELECT PK_Index FROM testresponses"
                + " WHERE FK_TestSeries=@FK_TestSeries AND FK_TestResults=@FK_TestResults AND FK_TestQuestions=@OrigQuestion";

            tq.Reset(q);
            tq.AddInputParameter("@FK_TestSeries", inTestSeriesKey);
            tq.AddInputParameter("@FK_TestResults", resultkey);
            tq.AddInputParameter("@OrigQuestion", questionkey);
            dt = tq.Run();

            // When the replaced question has no response row for this result, an empty response
            // row is inserted for the override after it is written.
            bool insertResponse = (dt.Rows.Count == 0);

            bool isNew = (modifier == null);

            q = (isNew) ? "INSERT INTO " : "UPDATE ";

            // Insert and update both use MySQL's SET form, keeping the replaced question's ordinal
            // and pointing FK_Replaces at it, so LoadQuestionsAsync later drops that question in
            // favour of this row.
            q += "testquestions SET Question=@Question,Ordinal=@Ordinal,Type=@Type,"
                + "ID=@ID,Deprecated=@Deprecated,"
                + "FK_TestSeries=@FK_TestSeries, FK_TestResults=@FK_TestResults,FK_Replaces=@FK_Replaces";

            if (!isNew)
                q = q + " WHERE " + PrimaryKey.WhereClause;

            NonQuery nq = new NonQuery(inConnMgr, q);
            if (!isNew)
                modifier.AddWhereParms(nq);

            nq.AddInputParameter("@Question", inNewQuestion);
            nq.AddInputParameter("@Ordinal", ord);
            nq.AddInputParameter("@Type", (int)inQuestionType);
            nq.AddInputParameter("@ID", inQuestionID);
            nq.AddInputParameter("@Deprecated", false);
            nq.AddInputParameter("@FK_TestSeries", inTestSeriesKey);
            nq.AddInputParameter("@FK_TestResults", resultkey);
            nq.AddInputParameter("@FK_Replaces", questionkey);

            // The key returned by Run becomes the override's key for the response and answer rows
            // below.
            modifier = nq.Run(modifier);

            if (insertResponse)
            {
                q = "INSERT INTO testresponses SET FK_TestQuestions=@FK_TestQuestions,"
                  + " FK_TestSeries=@FK_TestSeries, FK_TestResults=@FK_TestResults";

                nq.Reset(q);
                nq.AddInputParameter("@FK_TestQuestions", modifier);
                nq.AddInputParameter("@FK_TestSeries", inTestSeriesKey);
                nq.AddInputParameter("@FK_TestResults", resultkey);
                nq.Run();
            }

            // A new override gets a copy of each answer row of the replaced question, one insert
            // per row.
            if (isNew)
            {
                q = "SELECT * FROM testanswers WHERE FK_TestQuestions=@FK_TestQuestions";
                tq.Reset(q);
                tq.AddInputParameter("@FK_TestQuestions", (isNew) ? questionkey : modifier);
                DataTable dt2 = tq.Run();

                q = "INSERT INTO testanswers SET Descr=@Descr, Failure=@Failure,"
                  + " `Default`=@Default, InstCode=@InstCode,"
                  + "MinScore=@MinScore, MaxScore=@MaxScore,"
                  + " Internal=@Internal, AudioDoc=@AudioDoc";
                foreach (DataRow row in dt2.Rows)
                {
                    nq.Reset(q);
                    nq.AddInputParameter("@FK_TestQuestions", modifier);
                    nq.AddInputParameter("@Descr", row["Descr"]);
                    nq.AddInputParameter("@Failure", row["Failure"]);
                    nq.AddInputParameter("@Default", row["Default"]);
                    nq.AddInputParameter("@Deprecated", false);
                    nq.AddInputParameter("@InstCode", row["InstCode"]);
                    nq.AddInputParameter("@MinScore", row["MinScore"]);
                    nq.AddInputParameter("@MaxScore", row["MaxScore"]);
                    nq.AddInputParameter("@Internal", row["Internal"]);
                    nq.AddInputParameter("@AudioDoc", row["AudioDoc"]);
                    nq.Run();
                }
            }

            tq.Close();
            nq.Close();

            return modifier;
        }

        /// <summary>
        /// Returns the schedule's existing series when one is linked, so repeated calls create no
        /// second series. Otherwise the employee, test type and authorization keys are read; a key
        /// whose construction throws stays null, and CreateTestSeries rejects a null one. The
        /// schedule row must exist, since the first row is read directly.
        /// </summary>
        public static PrimaryKey CreateTestSeriesFromSchedule(ConnMgr inConnMgr, PrimaryKey inScheduleKey, string inComments = null)
        {
            string q = @"SELECT * FROM sch_polygraph WHERE " + PrimaryKey.WhereClause;

            Query tq = new Query(inConnMgr, q, "sch_polygraph");
            inScheduleKey.AddWhereParms(tq);

            DataTable dt = tq.Run();
            tq.Close();

            DataRow row = dt.Rows[0];

            if (!row.IsNull("FK_TestSeries"))
                return new PrimaryKey(row, "FK_TestSeries", PrimaryKey.EOwner.eUnknown);

            PrimaryKey employee = null;
            try
            {
                employee = new PrimaryKey(row["FK_Employees"], PrimaryKey.EOwner.eUnknown);
            }
            catch
            {
                //Employee may not be set if scheduled poly is done for contacts
                //exam. We must be able to continue to create and return Key for testseries.
            }

            PrimaryKey testType = null;
            try
            {
                testType = new PrimaryKey(row["FK_TestTypes"], PrimaryKey.EOwner.eUnknown);
            }
            catch
            {
            }

            PrimaryKey polyAuth = null;
            try
            {
                polyAuth = new PrimaryKey(row["FK_PolyAuths"], PrimaryKey.EOwner.eUnknown);
            }
            catch
            {
            }

            string overrideTestID = row["OverrideExternalTestID"] as string;

            return CreateTestSeries(inConnMgr, employee, testType, polyAuth, inScheduleKey, inComments, overrideTestID);
        }

        /// <summary>
        /// Creates an open series for an employee, test type and authorization, with its root
        /// result dated today and any absent sub-test results, and returns the series key. Null
        /// inputs, a failed series insert or an absent schedule throw; the schedule check runs
        /// after the series rows are written. The client comes from the authorization's contract.
        /// </summary>
        public static PrimaryKey CreateTestSeries(ConnMgr inConnMgr, PrimaryKey inEmployee, PrimaryKey inTestType, PrimaryKey inPolyAuth, PrimaryKey inScheduleKey = null, string inComments = null, string inOverrideExternalTestID = null)
        {
            if (inEmployee == null)
                throw new Exception("Internal Error - invalid person record");
            if (inTestType == null)
                throw new Exception("Internal Error - invalid test type");
            if (inPolyAuth == null)
                throw new Exception("Internal Error - invalid polyauth record");

            string q = "SELECT FK_Clients FROM poly_auths INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index"
                + " WHERE poly_auths.PK_Index=@PK_Index";

            Query tq = new Query(inConnMgr, q, "poly_auths");
            tq.AddInputParameter("@PK_Index", inPolyAuth);
            DataTable dt = tq.Run();
            tq.Close();

            // The authorization must exist, since the first row is read without a check.
            PrimaryKey client = new PrimaryKey(dt.Rows[0], "FK_Clients", PrimaryKey.EOwner.eUnknown);

            q = "INSERT INTO testseries SET FK_Employees=@FK_Employees, Locked=@Locked,"
                + " OverrideExternalTestID=@OverrideExternalTestID, Comments=@Comments, FK_Clients=@FK_Clients,"
                + " FK_PolyAuths=@FK_PolyAuths";

            NonQuery nq = new NonQuery(inConnMgr, q);
            nq.AddInputParameter("@FK_Employees", inEmployee);
            nq.AddInputParameter("@FK_Clients", client);
            nq.AddInputParameter("@FK_PolyAuths", inPolyAuth);
            nq.AddInputParameter("@Locked", (int)Tests.ELockStatus.eOpen);
            nq.AddInputParameter("@Comments", inComments);
            nq.AddInputParameter("@OverrideExternalTestID", inOverrideExternalTestID);

            // Run with a table name returns the new row's key; null is treated as failure just
            // below.
            PrimaryKey ckey = nq.Run("testseries");
            nq.Close();

            if (ckey == null)
                throw new Exception("Internal Error - could not create test series");

            q = "INSERT INTO testresults SET FK_TestTypes=@FK_TestTypes, TestDate=@TestDate,"
                + " FK_TestSeries=@FK_TestSeries, SubTest=@SubTest, ParentTest=@ParentTest";

            nq = new NonQuery(inConnMgr, q);
            nq.AddInputParameter("@FK_TestTypes", inTestType);
            nq.AddInputParameter("@TestDate", DateTime.Today);
            nq.AddInputParameter("@FK_TestSeries", ckey);
            nq.AddInputParameter("@SubTest", false);
            nq.AddInputParameter("@ParentTest", (PrimaryKey)null);

            PrimaryKey resultkey = nq.Run("testresults");
            nq.Close();

            CreateNewSubTests(inConnMgr, ckey, resultkey, inTestType);

            bool setPaymentBy = (inPolyAuth != null);

            // A scheduled series copies examiner, language, location, payment, flags and comments
            // from the schedule, and the contract-based payment lookup below is then skipped.
            if (inScheduleKey != null)
            {
                // get examiner and station info from schedule, so we can auto
                // log into the test
                q = "SELECT PK_Index, Examiner, Lang, Location, PaymentBy, FK_Payments, ALFlags, Comments"
                    + " FROM sch_polygraph WHERE " + PrimaryKey.WhereClause;

                tq = new Query(inConnMgr, q, "sch_polygraph");
                inScheduleKey.AddWhereParms(tq);

                dt = tq.Run();
                tq.Close();
                if (dt.Rows.Count == 0)
                    throw new Exception("Cannot find scheduled poly!");

                DataRow srow = dt.Rows[0];

                // Marks the schedule in use, links it to the new series and employee, and clears
                // its station.
                q = "UPDATE sch_polygraph SET Status=@Status, FK_TestSeries=@FK_TestSeries,"
                  + " Station=@ResetStation, FK_Employees=@FK_Employees WHERE " + PrimaryKey.WhereClause;
                nq = new NonQuery(inConnMgr, q);
                inScheduleKey.AddWhereParms(nq);
                nq.AddInputParameter("@ResetStation", (PrimaryKey)null);
                nq.AddInputParameter("@Status", (int)Tests.ESchPolyStatus.eInUse);
                nq.AddInputParameter("@FK_TestSeries", ckey);
                nq.AddInputParameter("@FK_Employees", inEmployee);
                nq.Exec();

                q = "UPDATE testseries SET FK_Examiner=@Examiner, Lang=@Lang, Location=@Location,"
                  + " PaymentBy=@PaymentBy, FK_Payments=@FK_Payments, ALFlags=@ALFLags,"
                  + " OfficeComments=@Comments WHERE " + PrimaryKey.WhereClause;

                nq.Reset(q);
                ckey.AddWhereParms(nq);
                nq.AddInputParameter("@Examiner", srow["Examiner"]);
                nq.AddInputParameter("@Lang", srow["Lang"]);
                nq.AddInputParameter("@Location", srow["Location"]);
                nq.AddInputParameter("@PaymentBy", srow["PaymentBy"]);
                nq.AddInputParameter("@FK_Payments", srow["FK_Payments"]);
                nq.AddInputParameter("@ALFlags", srow["ALFlags"]);
                nq.AddInputParameter("@Comments", srow["Comments"]);
                nq.Exec();
                setPaymentBy = false;

                // take the contacts linked with the scheduled poly and share with the testseries
                q = "UPDATE testcontacts SET Owner=@Owner, OwnerKey=@OwnerKey"
                    + " WHERE Owner=@SchOwner AND OwnerKey=@SchOwnerKey";

                // Contacts move rather than copy: their owner switches from the schedule to the
                // series.
                nq.Reset(q);
                nq.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eTestSeries);
                nq.AddInputParameter("@OwnerKey", ckey);
                nq.AddInputParameter("@SchOwner", (int)PrimaryKey.EOwner.eSchPolygraph);
                nq.AddInputParameter("@SchOwnerKey", inScheduleKey);
                nq.Exec();

                // for any documents from the scheduled poly, share with the employee and testseries
                q = "UPDATE documents SET OwnerKey=@OwnerKey, Owner=@Owner, Owner2Key=@Owner2Key, Owner2=@Owner2,"
                    + "FK_DocTypes=@FK_DocTypes WHERE Owner=@CurOwner AND OwnerKey=@CurOwnerKey";

                // Two passes: documents owned by the schedule, then documents whose second owner
                // is the schedule; both end owned by the employee, second-owned by the series, and
                // typed as schedule documents.
                nq.Reset(q);
                nq.AddInputParameter("@CurOwner", (int)PrimaryKey.EOwner.eSchPolygraph);
                nq.AddInputParameter("@CurOwnerKey", inScheduleKey);
                nq.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);
                nq.AddInputParameter("@OwnerKey", inEmployee);
                nq.AddInputParameter("@Owner2", (int)PrimaryKey.EOwner.eTestSeries);
                nq.AddInputParameter("@Owner2Key", ckey);
                nq.AddInputParameter("@FK_DocTypes", (int)Documents.EDocType.eSchPolygraph);
                nq.Exec();

                q = "UPDATE documents SET OwnerKey=@OwnerKey, Owner=@Owner, Owner2Key=@Owner2Key, Owner2=@Owner2,"
                    + "FK_DocTypes=@FK_DocTypes WHERE Owner2=@CurOwner AND Owner2Key=@CurOwnerKey";

                nq.Reset(q);
                nq.AddInputParameter("@CurOwner", (int)PrimaryKey.EOwner.eSchPolygraph);
                nq.AddInputParameter("@CurOwnerKey", inScheduleKey);
                nq.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);
                nq.AddInputParameter("@OwnerKey", inEmployee);
                nq.AddInputParameter("@Owner2", (int)PrimaryKey.EOwner.eTestSeries);
                nq.AddInputParameter("@Owner2Key", ckey);
                nq.AddInputParameter("@FK_DocTypes", (int)Documents.EDocType.eSchPolygraph);
                nq.Exec();
                nq.Close();
            }

            // Without a schedule the payment mode comes from the contract: no prepay option means
            // client billing, prepay plus must-prepay means examinee billing, and prepay alone
            // stays unknown. Nothing is written unless exactly one contract row is found.
            if (setPaymentBy)
            {
                q = "SELECT ContractOptions FROM poly_auths INNER JOIN contracts "
                  + "ON poly_auths.FK_Contracts=contracts.PK_Index WHERE poly_auths.PK_Index=@PK_Index";

                tq = new Query(inConnMgr, q, "poly_auths");
                tq.AddInputParameter("@PK_Index", inPolyAuth);
                dt = tq.Run();
                tq.Close();

                if (dt.Rows.Count == 1)
                {
                    Contract.EPaymentBy paymentBy = Contract.EPaymentBy.eUnknown;
                    Contract.EContractOptions contractOptions =
                        (Contract.EContractOptions)((int)((long)dt.Rows[0]["ContractOptions"]));
                    if ((contractOptions & Contract.EContractOptions.ePrePay) == 0)
                        paymentBy = Contract.EPaymentBy.eClient;
                    else if ((contractOptions & Contract.EContractOptions.eMustPrepay) != 0)
                        paymentBy = Contract.EPaymentBy.eExaminee;

                    q = "UPDATE testseries SET PaymentBy=@PaymentBy WHERE " + PrimaryKey.WhereClause;
                    nq = new NonQuery(inConnMgr, q);
                    ckey.AddWhereParms(nq);
                    nq.AddInputParameter("@PaymentBy", (int)paymentBy);
                    nq.Exec();
                    nq.Close();
                }
            }

            return ckey;
        }

        /// <summary>
        /// For each sub-test type the main type depends on, inserts a child result under the root
        /// result, dated today, only when the series has no result of that type yet, so repeated
        /// calls add nothing. One NonQuery is created on first need and reset for each insert.
        /// </summary>
        private static void CreateNewSubTests(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, PrimaryKey inTestResultKey, PrimaryKey inTestType)
        {
            string q = "SELECT SubTest,(SELECT COUNT(*) FROM testresults WHERE FK_TestTypes=testdeps.SubTest"
                +" AND FK_TestSeries=@FK_TestSeries) AS SubExists FROM testdeps WHERE MainTest=@TestTypeKey";

            Query tq = new Query(inConnMgr, q, "testresults");
            tq.AddInputParameter("@TestTypeKey", inTestType);
            tq.AddInputParameter("@FK_TestSeries", inTestSeriesKey);
            DataTable dt = tq.Run();
            tq.Close();

            NonQuery nq = null;
            foreach (DataRow row in dt.Rows)
            {
                // SubExists counts results of this sub-test type already in the series.
                if ((long)row["SubExists"] <= 0)
                {
                    q = "INSERT testresults SET FK_TestTypes=@FK_TestTypes, FK_TestAnswers=@FK_TestAnswers,"
                      + " Comments=@Comments, TestDate=@TestDate,Failed=@Failed,"
                      + " FK_TestSeries=@FK_TestSeries, SubTest=@SubTest, ParentTest=@ParentTest";
                    if (nq == null)
                        nq = new NonQuery(inConnMgr, q);
                    else
                        nq.Reset(q);
                    nq.AddInputParameter("@FK_TestTypes", row["SubTest"]);
                    nq.AddInputParameter("@FK_TestAnswers", (PrimaryKey)null);
                    nq.AddInputParameter("@Comments", (PrimaryKey)null);
                    nq.AddInputParameter("@TestDate", DateTime.Today);
                    nq.AddInputParameter("@Failed", (PrimaryKey)null);
                    nq.AddInputParameter("@FK_TestSeries", inTestSeriesKey);
                    nq.AddInputParameter("@SubTest", true);
                    nq.AddInputParameter("@ParentTest", inTestResultKey);
                    nq.Run();
                }
            }
            if (nq != null)
                nq.Close();
        }
    }
}
