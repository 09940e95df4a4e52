/*
 * Lets the user build a master exam suite out of existing polygraph exam types and store it in the
 * database. Either constructor builds the form and a Default section, and the load constructor
 * then fills it from the stored master row. Adding a test type reads that type's questions and
 * answers and merges them into sections by exact question text, linking repeats to the first copy.
 * Save inserts only what the mSaved set does not already hold, so rows that were loaded or saved
 * earlier are not inserted twice. LoadAnswers reuses a Query that its caller opens and closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using static HQ.Tests;

namespace HQ
{
    public class EditMasterSuite : Form
    {
        // this class deals with editing the questions and answers and controlling details of a master exam suite - which consists of
        // joining other exams questions as well as setting specific treatments.
        ConnMgr mConnMgr;
        private ToolStripContainer toolStripContainer1;
        private ListView lv_TestTypes;
        private ColumnHeader ch_TestType;
        private ColumnHeader ch_TestDef;
        private ToolStrip toolStrip1;
        private ToolStripButton b_AddTestType;
        private Panel p_BaseStats;
        private Panel p_Sections;
        private ToolStripButton b_EditSuite;
        private ToolStripButton b_AddSection;
        private ToolStripButton b_AddQuestion;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton b_DeleteSection;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton b_Save;

        /// <summary>
        /// Made by PrepareForNew, which LoadData also calls (sections are not stored, so a saved
        /// suite's questions are shown here). LoadNewTestType places unmatched questions here.
        /// </summary>
        MSection mDefaultSection = null;
        /// <summary>
        /// Set by CreateSection to the section it most recently created.
        /// </summary>
        MSection mCurrentSection;
        /// <summary>
        /// Every section made by CreateSection, in creation order; Save walks all of them and
        /// LoadNewTestType searches them for matching question text.
        /// </summary>
        List<MSection> mSectionList;
        /// <summary>
        /// Exam types joined to the suite, whether read from testdeps or picked by the user; Save
        /// writes a testdeps row for each one not yet in mSaved.
        /// </summary>
        List<MExam> mExamList;
        // the master testtypes row, and the exams and questions already stored under it
        PrimaryKey mMasterSuiteKey = null;
        /// <summary>
        /// Membership is tested with HashSet.Add: false means the item is already stored, so Save
        /// skips it; true marks it stored just before its insert. MExam shown here does not
        /// override Equals, so exams match by reference.
        /// </summary>
        HashSet<object> mSaved = new HashSet<object>();

        /// <summary>
        /// checks if the file needs saving or not.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Dirty { get { return mDirty; } set { b_Save.Enabled = mDirty = value; } }

        bool mDirty = false;

        /// <summary>
        /// New suite: mMasterSuiteKey stays null, so the first Save inserts the master testtypes
        /// row. The lists must exist before PrepareForNew, because CreateSection adds to
        /// mSectionList, and InitializeComponent must run first because it inserts into p_Sections.
        /// </summary>
        public EditMasterSuite(ConnMgr inConnMgr)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mSectionList = new List<MSection>();
            mExamList = new List<MExam>();

            PrepareForNew();
        }

        /// <summary>
        /// Opens a stored suite; the same construction order applies, since LoadData calls
        /// PrepareForNew.
        /// </summary>
        public EditMasterSuite(ConnMgr inConnMgr, PrimaryKey inMasterSuiteKey)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mSectionList = new List<MSection>();
            mExamList = new List<MExam>();

            LoadData(inMasterSuiteKey);
        }

        /// <summary>
        /// Called exactly once on each constructor path, so mSectionList starts with the Default
        /// section only.
        /// </summary>
        private void PrepareForNew()
        {
            // create a new Master Suite and set some defaults.

            // Master suite properties - left as defaults

            // create a Base section - with no questions
            mDefaultSection = CreateSection("Default", "");
        }

        /// <summary>
        /// Loads a saved master suite: its own questions (testquestions of the master row) with
        /// their answers, and the exam types it joins (testdeps MainTest/SubTest). Each joined
        /// type's questions are linked to the master question of the same text, as
        /// LoadNewTestType matches them.
        /// </summary>
        private void LoadData(PrimaryKey inMasterSuiteKey)
        {
            // Set before anything is loaded, so a later Save adds to this row instead of inserting
            // a new master row.
            mMasterSuiteKey = inMasterSuiteKey;
            PrepareForNew();

            // One Query serves every answer load and the testdeps read below, and is closed only
            // after that read.
            Query q = new Query(mConnMgr, false);
            // Master questions go straight into the Default section and into mSaved, so Save never
            // reinserts them.
            foreach (LocalQuestionItem l in LoadQuestions(inMasterSuiteKey))
            {
                MQuestion mq = new MQuestion(l);
                mq.Answers = LoadAnswers(l.Key, q);
                mDefaultSection.QuestionList.Add(mq);
                mSaved.Add(mq);
            }

            string sql = "SELECT testtypes.PK_Index, testtypes.Name, testtypes.Version, testtypes.Descr, testtypesdef.Name AS DefName FROM testdeps "
                        + "INNER JOIN testtypes ON testdeps.SubTest=testtypes.PK_Index LEFT JOIN testtypesdef ON testtypes.FK_TestTypeDef=testtypesdef.PK_Index "
                        + "WHERE testdeps.MainTest=@MainTest";
            q.Reset(sql);
            q.AddInputParameter("@MainTest", inMasterSuiteKey);
            DataTable dt = q.Run();
            q.Close();

            foreach (DataRow dr in dt.Rows)
            {
                // Display name is the name plus the version in brackets, e.g. Name "Pre" and
                // Version "2" give "Pre (2)".
                string desc = (dr["Name"] as string) + " (" + dr["Version"] + ")";
                MExam me = new MExam(new PrimaryKey(dr["PK_Index"], PrimaryKey.EOwner.eUnknown), desc, dr["Version"] as string, dr["DefName"] as string, dr["Descr"] as string);
                // Each joined type's question is linked to the master question with exactly equal
                // text; one with no match is dropped, because the null-conditional skips the Add.
                foreach (LocalQuestionItem l in LoadQuestions(me.Key))
                    mDefaultSection.QuestionList.Find(m => m.Question == l.Question)?.LinkedQuestions.Add(l);

                mExamList.Add(me);
                // Marked as saved because its testdeps row already exists.
                mSaved.Add(me);
                PKListItem<MExam> si = new PKListItem<MExam>(me.Key, new string[] { me.Name, me.DefName });
                si.Data = me;
                lv_TestTypes.Items.Add(si);
            }

            // The display is filled last, with one panel entry per master question in the Default
            // section.
            foreach (MQuestion mq in mDefaultSection.QuestionList)
                mDefaultSection.SectionPanel.AddQuestion(mq);
        }

        /// <summary>
        /// Stores what is not stored yet: the master testtypes row (a polygraph suite flagged
        /// eMasterExam), a testdeps row per joined exam type, and per new question a testquestions
        /// row of the master (FK_RefQuestion: the source question it was copied from) with that
        /// source question's answers.
        /// </summary>
        private async Task Save() 
        {
            // One NonQuery is reset for every insert and closed once all are done.
            NonQuery upd = new NonQuery(mConnMgr);
            // First save of a new suite: the master row gets only its Type, the two flags combined
            // with bitwise OR, and RunAsync with the table name returns the key that later rows
            // point at.
            if (mMasterSuiteKey == null)
            {
                upd.Reset("INSERT INTO testtypes SET Type=@Type");
                upd.AddInputParameter("@Type", (long)(ETestTypes.ePolygraphQs | ETestTypes.eMasterExam));
                mMasterSuiteKey = await upd.RunAsync("testtypes");
            }

            foreach (MExam me in mExamList)
            {
                // Add returns false for an exam already stored, whether it was loaded in LoadData
                // or written by an earlier Save.
                if (!mSaved.Add(me))
                    continue;
                upd.Reset("INSERT INTO testdeps SET MainTest=@MainTest, SubTest=@SubTest");
                upd.AddInputParameter("@MainTest", mMasterSuiteKey);
                upd.AddInputParameter("@SubTest", me.Key);
                await upd.RunAsync();
            }

            foreach (MSection section in mSectionList)
            {
                foreach (MQuestion mq in section.QuestionList)
                {
                    // Same rule for questions: those loaded from the master row, or saved before,
                    // are skipped.
                    if (!mSaved.Add(mq))
                        continue;
                    upd.Reset("INSERT INTO testquestions SET FK_TestTypes=@FK_TestTypes, Question=@Question, Type=@Type, ID=@ID, "
                            + "Ordinal=@Ordinal, AltOrds=@AltOrds, FK_RefQuestion=@FK_RefQuestion, DepType=@DepType, AudioDoc=@AudioDoc, "
                            + "Charts=@Charts, Unit=@Unit, Units=@Units, UnitType=@UnitType");
                    upd.AddInputParameter("@FK_TestTypes", mMasterSuiteKey);
                    upd.AddInputParameter("@Question", mq.Question);
                    upd.AddInputParameter("@Type", (int)mq.QuestionType);
                    upd.AddInputParameter("@ID", mq.ID);
                    upd.AddInputParameter("@Ordinal", mq.Ordinal);
                    // Alternate ordinals are stored as comma-joined text, e.g. [2, 5] becomes
                    // "2,5"; null is stored as null.
                    upd.AddInputParameter("@AltOrds", mq.Ordinals == null ? null : string.Join(",", mq.Ordinals));
                    // For a question not yet saved, Key still holds what MQuestion took from the
                    // source question, so it is written here as the reference and is replaced by
                    // the new key only after the answers are stored.
                    upd.AddInputParameter("@FK_RefQuestion", mq.Key);
                    upd.AddInputParameter("@DepType", (int)mq.DepType);
                    upd.AddInputParameter("@AudioDoc", mq.AudioDoc);
                    upd.AddInputParameter("@Charts", mq.Charts);
                    upd.AddInputParameter("@Unit", mq.Unit);
                    upd.AddInputParameter("@Units", mq.Units);
                    upd.AddInputParameter("@UnitType", (int)mq.UnitType);
                    PrimaryKey questionKey = await upd.RunAsync("testquestions");

                    // the answers of the source question this one was copied from
                    mq.Answers = mq.LinkedQuestions[0].Answers;
                    // LinkedQuestions[0] is the question the MQuestion was built from in
                    // LoadNewTestType, so each new question has one; every answer is inserted
                    // under the new master question's key.
                    foreach (LocalAnswerItem a in mq.Answers)
                    {
                        upd.Reset("INSERT INTO testanswers SET Descr=@Descr, FK_TestQuestions=@FK_TestQuestions, Failure=@Failure, InstCode=@InstCode, "
                                + "`Default`=@Default, Internal=@Internal, AudioDoc=@AudioDoc, MinScore=@MinScore, MaxScore=@MaxScore");
                        upd.AddInputParameter("@Descr", a.Descr);
                        upd.AddInputParameter("@FK_TestQuestions", questionKey);
                        upd.AddInputParameter("@Failure", (int)a.Failure);
                        upd.AddInputParameter("@InstCode", (int)a.InstCode);
                        upd.AddInputParameter("@Default", a.Default);
                        upd.AddInputParameter("@Internal", a.Internal);
                        upd.AddInputParameter("@AudioDoc", a.AudioDoc);
                        upd.AddInputParameter("@MinScore", a.MinScore);
                        upd.AddInputParameter("@MaxScore", a.MaxScore);
                        await upd.RunAsync();
                    }
                    // From here on the question carries the master row's key.
                    mq.Key = questionKey;
                }
            }
            upd.Close();

            // Clearing Dirty disables Save; setting DialogResult closes the form if it was shown
            // with ShowDialog.
            Dirty = false;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Event handlers return void, so Save is awaited here.
        /// </summary>
        private async void b_Save_Click(object sender, EventArgs e)
        {
            await Save();
        }

        // controls / utility

        private MSection CreateSection(string inName, string inDescr)
        {
            // The section is registered and made current before its panel is built; the panel goes
            // into p_Sections and is linked back through SectionPanel so later question adds can
            // reach it.
            MSection section = new MSection(inName, inDescr);
            mSectionList.Add(section);
            mCurrentSection = section;

            SectionPanel sp = new SectionPanel(mConnMgr, section);
            PanelHelper.InsertNewControl(sp, p_Sections, true, true);
            section.SectionPanel = sp;

            return section;
        }

        /// <summary>
        /// Lets the user pick existing exam types and merges each one into the suite.
        /// </summary>
        private void b_AddTestType_Click(object sender, EventArgs e)
        {
            // fetch a list of active tests we are allowed to add
            string sql = "SELECT testtypes.PK_Index, testtypes.Name, testtypes.Version, testtypes.Descr, testtypes.Deprecated,"
                        + "testtypesdef.Name AS DefName FROM testtypes LEFT JOIN testtypesdef ON testtypes.FK_TestTypeDef=testtypesdef.PK_Index "
                        + "WHERE (Type & @Type <> 0) AND (Type & @Master = 0)";
            Query q = new Query(mConnMgr, sql, "testseries", false);
            // The WHERE clause keeps types with the polygraph bit set and the master bit clear, so
            // no master suite is offered for joining.
            q.AddInputParameter("@Type", ETestTypes.ePolygraphQs);
            q.AddInputParameter("@Master", ETestTypes.eMasterExam);
            DataTable dt = q.Run();
            q.Close();

            // present selection list
            PKListDialog ld = new PKListDialog("Add Test Type", "Select a Test Type to add", true);
            ld.AddColumn("Test Type", 200);
            ld.AddColumn("Descr", 200);
            ld.AddColumn("Type", 75);
            ld.AddColumn("Status", 75);

            // add results - create a new exam object that encompasses name / key / descr
            foreach (DataRow dr in dt.Rows)
            {
                string desc = (dr["Name"] as string) + " (" + dr["Version"] + ")";
                MExam ex = new MExam(new PrimaryKey(dr["PK_Index"], PrimaryKey.EOwner.eUnknown), desc, dr["Version"] as string, dr["DefName"] as string, dr["Descr"] as string);
                    
                // Deprecated types are still listed, greyed and labelled Deprecated; a missing
                // value reads as not deprecated.
                bool deprecated = Query.ExtractBool(dr, "Deprecated", false);
                string status = deprecated ? "Deprecated" : "Active";

                PKListItem<MExam> si = new PKListItem<MExam>(dr, new string[] { ex.Name, ex.Descr, ex.DefName, status });
                si.Data = ex;

                if (deprecated)
                    si.BackColor = Color.LightGray;

                ld.AddRow(si);
            }

            // Cancel leaves the suite unchanged.
            if (ld.ShowDialog(this) == DialogResult.Cancel)
                return;

            // then load it as a new test type
            // we never edit or change the master test type

            foreach (PKListItem pk in ld.GetSelection())
            {
                // Each selected row carries the MExam built above in its Data.
                MExam? me = ((PKListItem<MExam>)pk).Data;

                // load the sections
                // load the questions
                // load the answers - for the above q/a and then link and store.

                LoadNewTestType(me.Key);

                // name is the test type
                mExamList.Add(me);

                // Only the name and definition are shown, matching the two columns of
                // lv_TestTypes.
                string[] strs = { me.Name, me.DefName };
                PKListItem<MExam> si = new PKListItem<MExam>(me.Key, strs);
                si.Data = me;
                lv_TestTypes.Items.Add(si);
            }
        }

        private void LoadNewTestType(PrimaryKey inTestTypeKey)
        {
            // load into sl / ql
            LoadSections(inTestTypeKey);
            // LoadSections returns an empty list and its result is not kept, so a question goes to
            // the Default section unless a section with its section's name exists.
            List<LocalQuestionItem> ql = LoadQuestions(inTestTypeKey);

            // Shared by all the answer loads below and closed after merging.
            Query q = new Query(mConnMgr, false);
            foreach (LocalQuestionItem l in ql)
            {
                List<LocalAnswerItem> al = LoadAnswers(l.Key, q);
                l.Answers = al;
            }

            // go through the sections checking for the question - if its already in there we add it to the linked questions - and if it
            // has sections we then link to the right one.
            foreach (LocalQuestionItem question in ql)
            {
                // see if we have this already
                bool found = false;
                foreach (MSection section in mSectionList)
                {
                    // The match is exact, case-sensitive string equality across every section, and
                    // the first hit wins. Example: types A and B both contain "Q1"; adding A
                    // creates an MQuestion with A's copy linked first, and adding B only links B's
                    // copy, so Save uses A's answers and A's question as the reference.
                    MQuestion? lqi = section.QuestionList.Find(q => q.Question == question.Question);
                    if (lqi != null)
                    {
                        found = true;
                        lqi.LinkedQuestions.Add(question);
                        break;
                    }
                }
                if (!found)
                {
                    // okay - so we have the original question and its sections and answers
                    // so we just decide which section to use and then we need to refresh the question and answer display

                    MSection mySection = mDefaultSection; // default
                    // A question whose section name matches an existing section goes there;
                    // otherwise it stays in Default.
                    if (question.Section != null)
                    {
                        MSection? def = mSectionList.Find(s => s.SectionName == question.Section.SectionName);
                        if (def != null)
                            mySection = def;
                    }

                    MQuestion mq = new MQuestion(question);
                    // The source is linked to its own copy first, which Save relies on as
                    // LinkedQuestions[0].
                    mq.LinkedQuestions.Add(question);

                    mySection.QuestionList.Add(mq);

                    // add this question to the section list display
                    mySection.SectionPanel.AddQuestion(mq);
                }
            }

            q.Close();
            // Marks unsaved changes, which enables Save.
            Dirty = true;
        }

        /// <summary>
        /// Always returns a new empty list; the key is not used.
        /// </summary>
        private List<LocalSectionItem> LoadSections(PrimaryKey inTestTypeKey)
        {
            // can't load these as we don't have the database structures to support it
            return new List<LocalSectionItem>();
        }

        /// <summary>
        /// Reads a test type's non-deprecated questions that are not tied to a test series, each
        /// with its audio document's description as AudioDocName, and wraps each row in a
        /// LocalQuestionItem. It opens and closes its own Query.
        /// </summary>
        protected List<LocalQuestionItem> LoadQuestions(PrimaryKey inTestTypeKey)
        {
            string sql = "SELECT testquestions.*, documents.Descr AS AudioDocName FROM testquestions LEFT JOIN documents ON testquestions.AudioDoc=documents.PK_Index "
                        + "WHERE testquestions.FK_TestTypes=@FK_TestTypes AND testquestions.Deprecated=@Deprecated AND testquestions.FK_TestSeries IS NULL";
            Query q = new Query(mConnMgr, sql, "testquestions", false);
            q.AddInputParameter("@Deprecated", false);
            q.AddInputParameter("@FK_TestTypes", inTestTypeKey);

            DataTable dt = q.Run();
            q.Close();

            List<LocalQuestionItem> al = new List<LocalQuestionItem>();
            foreach (DataRow dr in dt.Rows)
            {
                LocalQuestionItem a = new LocalQuestionItem(dr);
                al.Add(a);
            }
            return al;
        }

        /// <summary>
        /// Reuses the caller's Query, resetting its SQL; the caller must close it. Returns the
        /// non-deprecated answers of one question.
        /// </summary>
        protected List<LocalAnswerItem> LoadAnswers(PrimaryKey inQuestionKey, Query q)
        {
            string sql = "SELECT testanswers.*, documents.Descr AS AudioDocName FROM testanswers LEFT JOIN documents ON testanswers.AudioDoc=documents.PK_Index WHERE testanswers.Deprecated=@Deprecated AND testanswers.FK_TestQuestions=@FK_TestQuestions";
            q.Reset(sql);

            q.AddInputParameter("@FK_TestQuestions", inQuestionKey);

            q.AddInputParameter("@Deprecated", false);

            DataTable dt = q.Run();

            List<LocalAnswerItem> al = new List<LocalAnswerItem>();
            foreach (DataRow dr in dt.Rows)
            {
                LocalAnswerItem a = new LocalAnswerItem(dr);
                al.Add(a);
            }
            return al;
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer's component container, then the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the toolbar along the top, the base stats panel and test type list below it,
        /// and the scrolling sections panel beneath them; Save starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditMasterSuite));
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.p_Sections = new System.Windows.Forms.Panel();
            this.p_BaseStats = new System.Windows.Forms.Panel();
            this.lv_TestTypes = new System.Windows.Forms.ListView();
            this.ch_TestType = new System.Windows.Forms.ColumnHeader();
            this.ch_TestDef = new System.Windows.Forms.ColumnHeader();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.b_AddTestType = new System.Windows.Forms.ToolStripButton();
            this.b_EditSuite = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.b_AddSection = new System.Windows.Forms.ToolStripButton();
            this.b_DeleteSection = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.b_AddQuestion = new System.Windows.Forms.ToolStripButton();
            this.b_Save = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer1
            // 
            this.toolStripContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Sections);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.p_BaseStats);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.lv_TestTypes);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(1285, 697);
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(1285, 722);
            this.toolStripContainer1.TabIndex = 0;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // p_Sections
            // 
            this.p_Sections.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.p_Sections.AutoScroll = true;
            this.p_Sections.Location = new System.Drawing.Point(1, 106);
            this.p_Sections.Name = "p_Sections";
            this.p_Sections.Size = new System.Drawing.Size(1280, 588);
            this.p_Sections.TabIndex = 2;
            // 
            // p_BaseStats
            // 
            this.p_BaseStats.Location = new System.Drawing.Point(3, 3);
            this.p_BaseStats.Name = "p_BaseStats";
            this.p_BaseStats.Size = new System.Drawing.Size(509, 97);
            this.p_BaseStats.TabIndex = 1;
            // 
            // lv_TestTypes
            // 
            this.lv_TestTypes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_TestType,
            this.ch_TestDef});
            this.lv_TestTypes.Location = new System.Drawing.Point(518, 3);
            this.lv_TestTypes.Name = "lv_TestTypes";
            this.lv_TestTypes.Size = new System.Drawing.Size(402, 97);
            this.lv_TestTypes.TabIndex = 0;
            this.lv_TestTypes.UseCompatibleStateImageBehavior = false;
            this.lv_TestTypes.View = System.Windows.Forms.View.Details;
            // 
            // ch_TestType
            // 
            this.ch_TestType.Text = "Test Type";
            this.ch_TestType.Width = 300;
            // 
            // ch_TestDef
            // 
            this.ch_TestDef.Text = "Definition";
            this.ch_TestDef.Width = 75;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_AddTestType,
            this.b_EditSuite,
            this.toolStripSeparator1,
            this.b_AddSection,
            this.b_DeleteSection,
            this.toolStripSeparator2,
            this.b_AddQuestion,
            this.b_Save});
            this.toolStrip1.Location = new System.Drawing.Point(3, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(610, 25);
            this.toolStrip1.TabIndex = 0;
            // 
            // b_AddTestType
            // 
            this.b_AddTestType.Image = ((System.Drawing.Image)(resources.GetObject("b_AddTestType.Image")));
            this.b_AddTestType.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.b_AddTestType.Name = "b_AddTestType";
            this.b_AddTestType.Size = new System.Drawing.Size(108, 22);
            this.b_AddTestType.Text = "Add Test Type...";
            this.b_AddTestType.Click += new System.EventHandler(this.b_AddTestType_Click);
            // 
            // b_EditSuite
            // 
            this.b_EditSuite.Image = ((System.Drawing.Image)(resources.GetObject("b_EditSuite.Image")));
            this.b_EditSuite.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.b_EditSuite.Name = "b_EditSuite";
            this.b_EditSuite.Size = new System.Drawing.Size(85, 22);
            this.b_EditSuite.Text = "Edit Suite...";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // b_AddSection
            // 
            this.b_AddSection.Image = ((System.Drawing.Image)(resources.GetObject("b_AddSection.Image")));
            this.b_AddSection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.b_AddSection.Name = "b_AddSection";
            this.b_AddSection.Size = new System.Drawing.Size(100, 22);
            this.b_AddSection.Text = "Add Section...";
            // 
            // b_DeleteSection
            // 
            this.b_DeleteSection.Image = ((System.Drawing.Image)(resources.GetObject("b_DeleteSection.Image")));
            this.b_DeleteSection.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.b_DeleteSection.Name = "b_DeleteSection";
            this.b_DeleteSection.Size = new System.Drawing.Size(102, 22);
            this.b_DeleteSection.Text = "Delete Section";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // b_AddQuestion
            // 
            this.b_AddQuestion.Image = ((System.Drawing.Image)(resources.GetObject("b_AddQuestion.Image")));
            this.b_AddQuestion.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.b_AddQuestion.Name = "b_AddQuestion";
            this.b_AddQuestion.Size = new System.Drawing.Size(109, 22);
            this.b_AddQuestion.Text = "Add Question...";
            // 
            // b_Save
            // 
            this.b_Save.Enabled = false;
            this.b_Save.Image = ((System.Drawing.Image)(resources.GetObject("b_Save.Image")));
            this.b_Save.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.b_Save.Name = "b_Save";
            this.b_Save.Size = new System.Drawing.Size(51, 22);
            this.b_Save.Text = "Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // EditMasterSuite
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1284, 721);
            this.Controls.Add(this.toolStripContainer1);
            this.Name = "EditMasterSuite";
            this.Text = "EditMasterSuite";
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #region Classes

        /// <summary>
        /// A section built from a data row or copied from a base section; QuestionList starts null.
        /// </summary>
        public class LocalSectionItem : EditTestSuite.SectionItem
        {
            public List<LocalQuestionItem> QuestionList = null;

            public LocalSectionItem(DataRow inRow) : base(inRow)
            {
            }

            /// <summary>
            /// Creates a local section from the base class.
            /// </summary>
            public LocalSectionItem(EditTestSuite.SectionItem inSection) : base(inSection) { }
        }

        /// <summary>
        /// Each instance owns its question list and the panel that shows it, which CreateSection
        /// sets.
        /// </summary>
        public class MSection : EditTestSuite.SectionItem
        {
            // display section, doesn't actually do anything, but needs to save any changes made in the ui.
            public List<MQuestion> QuestionList = null;
            public SectionPanel? SectionPanel = null;

            public MSection(string inName, string inDescr) : base(inName, inDescr)
            {
                QuestionList = new List<MQuestion>();
            }

            public MSection(LocalSectionItem inSection) : base(inSection)
            {
                QuestionList = new List<MQuestion>();
            }
        }

        /// <summary>
        /// A question together with its own answer list, which LoadNewTestType or LoadData fills.
        /// </summary>
        public class LocalQuestionItem : EditTestSuite.QuestionItem
        {
            public List<LocalAnswerItem> Answers = null; // local copy from source

            public LocalQuestionItem(DataRow inRow) : base(inRow)
            {
            }

            public LocalQuestionItem(EditTestSuite.QuestionItem inQuestion) : base(inQuestion) { }
        }

        // display question
        public class MQuestion : LocalQuestionItem
        {
            // list of common / unique questions in the original test suites that make up the overall question.
            public List<LocalQuestionItem> LinkedQuestions = null;

            /// <summary>
            /// LinkedQuestions starts empty, and the callers fill it.
            /// </summary>
            public MQuestion(LocalQuestionItem inQuestion) : base(inQuestion)
            {
                LinkedQuestions = new List<LocalQuestionItem>();
            }
        }

        public class LocalAnswerItem : EditTestSuite.AnswerItem
        {
            public LocalAnswerItem(DataRow inRow) : base(inRow)
            {
            }

            public LocalAnswerItem(EditTestSuite.AnswerItem inAnswer) : base(inAnswer) { }
        }

        /// <summary>
        /// LinkedAnswers is left null by the constructor.
        /// </summary>
        public class MAnswer : LocalAnswerItem
        {
            public List<LocalAnswerItem> LinkedAnswers = null;

            public MAnswer(LocalAnswerItem inAnswer) : base(inAnswer) { }
        }
        #endregion


        // display test type - non editable
        public class MExam
        {
            public PrimaryKey Key;
            public string Name;
            public string DefName;
            public string Version;
            public string Descr;

            /// <summary>
            /// Name arrives already in the "Name (Version)" form built by callers; Version is kept
            /// separately as well.
            /// </summary>
            public MExam(PrimaryKey inKey, string inName, string inVersion, string inDefName, string inDescr)
            {
                Key = inKey;
                Name = inName;
                Version = inVersion;
                DefName = inDefName;
                Descr = inDescr;
            }
        }
    }
}
