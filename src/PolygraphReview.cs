/*
 * Records the outcome of one polygraph test series. The dialog reads the series' top-level result
 * row, lists the possible conclusions for the test type and the confirmation types, then validates
 * the chosen conclusion, exam date, comments and confirmation and writes them back. LoadData runs
 * from the constructor while mLoading is true, so selection changes during filling raise no
 * message boxes; the Load event clears the flag. The SanityCheck overloads form a chain: the
 * form-level check covers selection and dates, the middle one walks the test and its direct
 * subtests, and the innermost compares each test's question responses with the chosen conclusion.
 * Saving updates the result row, then the series row, then records completion events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using HQ.ActionSys;
using HQ.Polygraphs;

namespace HQ
{
    public class PolygraphReview : Form
    {
        private ConnMgr mConnMgr = null;
        private PolygraphDetail.TestItem mTestItem = null;
        /// <summary>
        /// Key of the top-level testresults row found by LoadData; b_Save_Click uses it to target
        /// its UPDATE. It stays null when the series has no such row.
        /// </summary>
        private PrimaryKey mResultKey = null;
        /// <summary>
        /// Examiner picked through b_Examiner_Click but not yet saved. b_Save_Click copies it, with
        /// mExaminerName, onto mTestItem only after the result row is written; while it is null,
        /// the item's existing examiner is kept.
        /// </summary>
        private PrimaryKey mExaminerKey = null;
        private string mExaminerName = null;
        /// <summary>
        /// True from the start of LoadData until the form's Load event, so
        /// lv_Results_SelectedIndexChanged runs its check silently while the lists are being
        /// filled.
        /// </summary>
        private bool mLoading = false;

        /// <summary>
        /// Takes the connection used for every query and the series item that this dialog reads and
        /// updates. The item's name and examiner label the window, and LoadData runs before the
        /// form is shown.
        /// </summary>
        public PolygraphReview(ConnMgr inConnMgr, PolygraphDetail.TestItem inTestItem)
        {
            InitializeComponent();
      
            mConnMgr = inConnMgr;
            mTestItem = inTestItem;

            // The assistant button only appears for users who hold the examiner-assistant
            // permission.
            b_Assistant.Visible = mConnMgr.Allows(Permissions.kAccessExaminerAsst);

            this.Text += " - " + mTestItem.FirstName + " " + mTestItem.LastName;
            l_Examiner.Text = mTestItem.ExaminerName;

            LoadData();
        }

        public void LoadData()
        {
            mLoading = true;

            // Only the top-level result is read (ParentTest IS NULL), and only its first row is
            // used below.
            string query = "SELECT * FROM testresults WHERE FK_TestSeries=@FK_TestSeries AND ParentTest IS NULL";
            Query lQry = new Query(mConnMgr, query, "testresults", false);
            lQry.AddInputParameter("@FK_TestSeries", mTestItem.Key);
            DataTable lTable = lQry.Run();
            lQry.Close();

            // Without a result row the method stops here, leaving the conclusion list and
            // confirmation box empty and mResultKey null.
            if (lTable.Rows.Count == 0)
            {
                return;
            }

            DataRow lRow = lTable.Rows[0];

            mResultKey = new PrimaryKey(lRow, PrimaryKey.EOwner.eUnknown);

            // The calendar is reduced to a single selected day; later checks and the save read
            // only SelectionStart.Date.
            dt_ExamDate.SelectionStart = (DateTime)lRow["TestDate"];
            dt_ExamDate.SelectionEnd = dt_ExamDate.SelectionStart;

            // A DBNull comment gives null through the 'as' cast, which leaves the text box empty.
            t_Comments.Text = lRow["Comments"] as string;

            // The saved confirmation key, or null; it is used below to select the matching entry
            // and to keep a deprecated entry in the list.
            PrimaryKey lConfKey = lRow.IsNull("FK_PolyConf") ? null : new PrimaryKey(lRow, "FK_PolyConf", PrimaryKey.EOwner.eUnknown);

            PrimaryKey lAnswerKey = null;
            if (!lRow.IsNull("FK_TestAnswers"))
            {
                lAnswerKey = new PrimaryKey(lRow, "FK_TestAnswers", PrimaryKey.EOwner.eUnknown);
            }

            // Every answer defined for this test type becomes a row in lv_Results, whether or not
            // it fits the recorded responses.
            query = "SELECT * FROM testanswers WHERE FK_TestTypes=@FK_TestTypes";
            Query lQry1 = new Query(mConnMgr, query, "testanswers", false);
            lQry1.AddInputParameter("@FK_TestTypes", mTestItem.TestTypeKey);
            lTable = lQry1.Run();
            lQry1.Close();

            PolygraphDetail.Answer lSaveAnswer = null;

            foreach (DataRow lAnswerRow in lTable.Rows)
            {
                PolygraphDetail.Answer lAnswer = new PolygraphDetail.Answer(lAnswerRow);


                // Each candidate conclusion is tested now, in non-final mode. One that conflicts
                // with the responses stays selectable but is grayed, and its tooltip carries the
                // reason; the final check later reads that tooltip to ask for confirmation.
                string error = "";
                if (!SanityCheck(mTestItem, lAnswer, ref error, false))
                {
                    lAnswer.ForeColor = Color.Gray;
                    lAnswer.ToolTipText = error;
                }


                lv_Results.Items.Add(lAnswer);
                // Remembers the row matching the stored answer so that it can be selected once
                // every row has been added.
                if (lAnswer.Key == lAnswerKey)
                {
                    lSaveAnswer = lAnswer;
                }
            }

            if (lSaveAnswer != null)
            {
                lSaveAnswer.Selected = true;
            }

            // Non-deprecated types, plus the one already saved even if it is deprecated. For
            // example, a result saved with a type that was later deprecated still shows and keeps
            // that type selected.
            query = "SELECT PK_Index, Descr FROM poly_conftypes WHERE Deprecated=@Deprecated OR PK_Index=@FK_PolyConf ORDER BY Descr";
            Query lQry2 = new Query(mConnMgr, query, "poly_conftypes", false);
            lQry2.AddInputParameter("@Deprecated", false);
            lQry2.AddInputParameter("@FK_PolyConf", lConfKey);
            lTable = lQry2.Run();
            lQry2.Close();

            int lConfIndex = -1;

            foreach (DataRow lConfRow in lTable.Rows)
            {
                PKListItem lItem = new PKListItem(lConfRow, lConfRow["Descr"] as string);
                cb_Confirmation.Items.Add(lItem);

                // Only the first matching entry is selected; if the saved key is null or absent,
                // the combo box stays at index -1.
                if (lConfIndex < 0 && lConfKey != null && lConfKey == lItem.Key)
                {
                    lConfIndex = cb_Confirmation.Items.Count - 1;
                }
            }

            if (lConfIndex >= 0)
            {
                cb_Confirmation.SelectedIndex = lConfIndex;
            }
        }

        /// <summary> Clean up any resources being used. </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> Required method for Designer support - do not modify
        /// the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolygraphReview));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.dt_ExamDate = new System.Windows.Forms.MonthCalendar();
            this.lv_Results = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.t_Comments = new System.Windows.Forms.TextBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.l_Examiner = new System.Windows.Forms.Label();
            this.b_Examiner = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cb_Confirmation = new System.Windows.Forms.ComboBox();
            this.b_Assistant = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // dt_ExamDate
            // 
            resources.ApplyResources(this.dt_ExamDate, "dt_ExamDate");
            this.dt_ExamDate.Name = "dt_ExamDate";
            // 
            // lv_Results
            // 
            this.lv_Results.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lv_Results.FullRowSelect = true;
            this.lv_Results.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            resources.ApplyResources(this.lv_Results, "lv_Results");
            this.lv_Results.MultiSelect = false;
            this.lv_Results.Name = "lv_Results";
            this.lv_Results.UseCompatibleStateImageBehavior = false;
            this.lv_Results.View = System.Windows.Forms.View.Details;
            this.lv_Results.SelectedIndexChanged += new System.EventHandler(this.lv_Results_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // t_Comments
            // 
            this.t_Comments.AcceptsReturn = true;
            this.t_Comments.AcceptsTab = true;
            resources.ApplyResources(this.t_Comments, "t_Comments");
            this.t_Comments.Name = "t_Comments";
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
            // l_Examiner
            // 
            resources.ApplyResources(this.l_Examiner, "l_Examiner");
            this.l_Examiner.Name = "l_Examiner";
            // 
            // b_Examiner
            // 
            resources.ApplyResources(this.b_Examiner, "b_Examiner");
            this.b_Examiner.Name = "b_Examiner";
            this.b_Examiner.Click += new System.EventHandler(this.b_Examiner_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.Color.Red;
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cb_Confirmation
            // 
            this.cb_Confirmation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Confirmation.FormattingEnabled = true;
            resources.ApplyResources(this.cb_Confirmation, "cb_Confirmation");
            this.cb_Confirmation.Name = "cb_Confirmation";
            // 
            // b_Assistant
            // 
            this.b_Assistant.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            resources.ApplyResources(this.b_Assistant, "b_Assistant");
            this.b_Assistant.Name = "b_Assistant";
            this.b_Assistant.UseVisualStyleBackColor = false;
            this.b_Assistant.Click += new System.EventHandler(this.b_Assistant_Click);
            // 
            // PolygraphReview
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_Assistant);
            this.Controls.Add(this.cb_Confirmation);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.b_Examiner);
            this.Controls.Add(this.l_Examiner);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.t_Comments);
            this.Controls.Add(this.lv_Results);
            this.Controls.Add(this.dt_ExamDate);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "PolygraphReview";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.PolygraphReview_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private Label label1;
        private Label label2;
        private Label label3;
        private ColumnHeader columnHeader1;
        private Button b_Save;
        private Button b_Cancel;
        private ListView lv_Results;
        private TextBox t_Comments;
        private MonthCalendar dt_ExamDate;
        private Label l_Examiner;
        private Button b_Examiner;
        private Label label4;
        private Label label5;
        private ComboBox cb_Confirmation;
        private Button b_Assistant;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Form-level validation of the current choices. inFinalCheck adds the save-time rules and
        /// Yes/No prompts; inShowError controls whether failures are shown. Returns true only when
        /// every step passes or the user confirms with Yes.
        /// </summary>
        protected bool SanityCheck(bool inFinalCheck, bool inShowError)
        {
            string error = "";

            // With no conclusion selected the method always fails, but the message appears only
            // when both flags are set. A live selection change therefore quietly disables Save.
            if (lv_Results.SelectedItems.Count == 0)
            {
                error = PolygraphsLocalization.s_SanityNoConclusion;

                if (inFinalCheck & inShowError)
                {
                    MessageBox.Show(this, error, PolygraphsLocalization.s_SanityTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return false;
            }

            PolygraphDetail.Answer lAnswer = lv_Results.SelectedItems[0] as PolygraphDetail.Answer;

            // Runs the per-test rules over the test and its subtests; error receives the first
            // failure's text.
            bool lOK = SanityCheck(mTestItem, lAnswer, ref error, inFinalCheck);

            if (lOK)
            {
                // An exam date after today is rejected in both modes, but only when the conclusion
                // rules passed.
                if (dt_ExamDate.SelectionStart.Date > DateTime.Today)
                {
                    error = PolygraphsLocalization.s_SanityFuture;
                    lOK = false;
                }
            }

            if (!lOK & inShowError)
            {
                MessageBox.Show(this, error, PolygraphsLocalization.s_SanityTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            if (lOK & inFinalCheck)
            {
                DateTime lTestOrCurrentDate = dt_ExamDate.SelectionStart.Date;
                string lDateMsg = null;

                // Asks for confirmation when a scheduled date exists and the exam date matches
                // neither it nor today. Example: scheduled on the 10th, exam on the 8th, today the
                // 12th gives the variance prompt. Otherwise any date before today, even the
                // scheduled one, gives the past-date prompt.
                if (mTestItem.ScheduledPolygraph != null && 
                    lTestOrCurrentDate != mTestItem.ScheduledPolygraph.Date &&
                    lTestOrCurrentDate != DateTime.Today)
                {
                    lDateMsg = PolygraphsLocalization.s_SanityDateVariance;
                }
                else if (lTestOrCurrentDate < DateTime.Today)
                {
                    lDateMsg = PolygraphsLocalization.s_SanityDatePast;
                }

                if (lDateMsg != null)
                {
                    // The prompt defaults to No, so accepting it by keyboard cancels the save.
                    lOK = MessageBox.Show(this, lDateMsg, PolygraphsLocalization.s_SanityDateTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
                }
            }

            // The remaining save-time rules are skipped for tests that use EyeDetect.
            if (lOK & inFinalCheck && !mTestItem.UsesEyeDetect)
            {
                PolygraphDetail.Answer lSelAnswer = lv_Results.SelectedItems[0] as PolygraphDetail.Answer; 
                
                // An inconclusive result needs an explanation in the comments; the box is tinted
                // to point the user there.
                if (lSelAnswer.InstCode == Tests.EInstCode.eInconclusive && String.IsNullOrWhiteSpace(t_Comments.Text))
                {
                    lOK = false;
                    t_Comments.BackColor = Color.LightPink;
                    string lMsg = PolygraphsLocalization.s_SanityInconclusive;
                    MessageBox.Show(this, lMsg, PolygraphsLocalization.s_SanityCommentTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }

                // A non-empty tooltip means LoadData found this conclusion inconsistent with the
                // responses. Saving it anyway requires an explicit Yes, which again is not the
                // default.
                if (lOK && !string.IsNullOrEmpty(lSelAnswer.ToolTipText))
                {
                    string lMsg = $"{PolygraphsLocalization.s_SanityIncorrectStmt}:\r\n\r\n{lSelAnswer.ToolTipText}\r\n\r\n{PolygraphsLocalization.s_SanityIncorrectConf} {lSelAnswer.Text}?";
                    lOK = MessageBox.Show(this, lMsg, PolygraphsLocalization.s_SanityIncorrectTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
                }
            }

            return lOK;
        }

        /// <summary>
        /// Checks the given test and then each of its direct subtests in order, stopping at the
        /// first failure. The flags and the list of unexplained question IDs are shared by
        /// reference, so the list prefix is built once for the whole tree.
        /// </summary>
        protected bool SanityCheck(PolygraphDetail.TestItem inTestItem, PolygraphDetail.Answer answer, ref string error, bool inFinalCheck)
        {
            bool nonans = false;
            bool noexplanation = false;
            string nonexpstr = PolygraphsLocalization.s_SanityQuestionsPrefix + ": ";

            if (!SanityCheck(inTestItem, answer, ref error, ref nonans, ref noexplanation, ref nonexpstr, inFinalCheck))
            {
                return false;
            }

            if (inTestItem.SubTests != null)
            {
                foreach (PolygraphDetail.TestItem subItem in inTestItem.SubTests)
                {
                    if (!SanityCheck(subItem, answer, ref error, ref nonans, ref noexplanation, ref nonexpstr, inFinalCheck))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares one test's active questions with the chosen answer. On failure it sets error
        /// and returns false. nonans, noexplanation and nonexpstr build up across calls from the
        /// middle overload.
        /// </summary>
        protected bool SanityCheck(PolygraphDetail.TestItem inTestItem, PolygraphDetail.Answer answer, ref string error, ref bool nonans, ref bool noexplanation, ref string nonexpstr, bool inFinalCheck)
        {
            // Tests marked as unscored or unreported always pass.
            if ((inTestItem.TestDefOptions & Tests.ETestDefOptions.eDontScore) != 0)
            {
                return true;
            }

            if ((inTestItem.TestDefOptions & Tests.ETestDefOptions.eDontReport) != 0)
            {
                return true;
            }

            // Questions must already be loaded on the item; otherwise the check throws instead of
            // returning a result.
            if (!inTestItem.QuestionsLoaded)
            {
                throw new Exception(PolygraphsLocalization.s_SanityQuestionsLoadedReq);
            }

            // Not-tested, no-code and EyeDetect cases pass before any question is read.
            if (answer.InstCode == Tests.EInstCode.eNotTested)
            {
                return true;
            }

            if (answer.InstCode == Tests.EInstCode.eNoInstCode)
            {
                return true;
            }

            if (inTestItem.UsesEyeDetect)
            {
                return true;
            }

            // Summary of the relevant questions: which response codes occur, whether any relevant
            // question has post-test text, and whether any deceptive one lacks it, which clears
            // lOnlyOnePretest.
            bool lDecepAnswers = false;
            bool lTruthAnswers = false;
            bool lOnlyOnePretest = true;
            bool lInc = false;
            bool lPosttests = false;

            foreach (object lObj in inTestItem.Questions)
            {
                PolygraphDetail.Question lQuestion = lObj as PolygraphDetail.Question;

                if (lQuestion == null)
                {
                    continue;
                }

                if (lQuestion.Inactive)
                {
                    continue;
                }

                // Exam-relevant questions only update the summary flags and then skip the failure
                // check through 'continue'. Normal and disqualifier questions fall through to that
                // check, and every other type is skipped.
                switch (lQuestion.QuestionType)
                {
                    case Tests.EQuestionTypes.eNormal:
                    case Tests.EQuestionTypes.eDisqualifier:
                        break;

                    case Tests.EQuestionTypes.eExamRelevant:
                        if (!String.IsNullOrEmpty(lQuestion.Posttest))
                        {
                            lPosttests = true;
                        }

                        switch (lQuestion.InstResponseCode)
                        {
                            case Tests.EInstCode.eTruthful:
                                lTruthAnswers = true;
                                break;

                            case Tests.EInstCode.eDeceptive:
                                lDecepAnswers = true;
                                if (string.IsNullOrEmpty(lQuestion.Posttest))
                                {
                                    lOnlyOnePretest = false;
                                }
                                break;

                            case Tests.EInstCode.eInconclusive:
                                lInc = true;
                                break;

                            case Tests.EInstCode.eNoResponse:
                                nonans = true;
                                break;
                        }

                        continue;

                    default:
                        continue;
                }

                // A failed normal or disqualifier question with no response, pretest or posttest
                // text is listed as unexplained. Example: IDs 3 and 7 give the prefix followed by
                // "3, 7".
                if (lQuestion.Answer != null && lQuestion.Answer.FailureCode == Tests.EFailureCode.eFail)
                {
                    bool lNoAdmitNoPreT = (lQuestion.Response == null || lQuestion.Response.Length == 0);
                    bool lNoPreT = (lQuestion.Pretest == null || lQuestion.Pretest.Length == 0);
                    bool lNoPostT = (lQuestion.Posttest == null || lQuestion.Posttest.Length == 0);

                    if (lNoAdmitNoPreT & lNoPreT & lNoPostT)
                    {
                        if (noexplanation)
                        {
                            nonexpstr += ", ";
                        }

                        nonexpstr += lQuestion.ID;
                        noexplanation = true;
                    }
                }
            }

            // The failure checks run in a fixed order: unexplained failures first, then relevant
            // questions with no response, then the response mixes.
            if (noexplanation)
            {
                error = PolygraphsLocalization.s_SanityNoExpYes + " (" + nonexpstr + ")";
                return false;
            }

            if (nonans)
            {
                error = PolygraphsLocalization.s_SanityRelevants;
                return false;
            }

            // Inconclusive relevant responses may not appear together with truthful or deceptive
            // ones. Example: one truthful and one inconclusive response fail here for any chosen
            // answer.
            if ((lInc) & (lDecepAnswers | lTruthAnswers))
            {
                error = PolygraphsLocalization.s_SanityMixedInc;
                return false;
            }

            // When every relevant response is inconclusive, only a truthful or deceptive
            // conclusion is rejected; any other conclusion passes.
            if (lInc)
            {
                switch (answer.InstCode)
                {
                    case Tests.EInstCode.eTruthful:
                        error = PolygraphsLocalization.s_SanityNDIIncMix;
                        return false;

                    case Tests.EInstCode.eDeceptive:
                        error = PolygraphsLocalization.s_SanityDIIncMix;
                        return false;

                    case Tests.EInstCode.eInconclusive:
                        return true;
                }

                return true;
            }

            // When deceptive responses exist, a truthful or inconclusive conclusion is rejected. A
            // deceptive one needs a confirmation type at save time, and it passes only if every
            // deceptive relevant question has post-test text.
            if (lDecepAnswers)
            {
                switch (answer.InstCode)
                {
                    case Tests.EInstCode.eTruthful:
                        error = PolygraphsLocalization.s_SanityDINDIMix;
                        return false;

                    case Tests.EInstCode.eDeceptive:
                        if (inFinalCheck && cb_Confirmation.SelectedIndex < 0)
                        {
                            error = PolygraphsLocalization.s_SanityDIError;
                            return false;
                        }

                        if (lOnlyOnePretest)
                        {
                            return true;
                        }

                        error = PolygraphsLocalization.s_SanityDIComments;
                        return false;

                    case Tests.EInstCode.eInconclusive:
                        error = PolygraphsLocalization.s_SanityIncDIMix;
                        return false;
                }

                return true;
            }

            // When all relevant responses are truthful, the conclusion must be truthful, and no
            // relevant question may carry post-test text.
            if (lTruthAnswers & !lDecepAnswers & !lInc)
            {
                switch (answer.InstCode)
                {
                    case Tests.EInstCode.eTruthful:
                        if (lPosttests)
                        {
                            error = "Post test admissions or other data is not permitted with truthful results";
                            return false;
                        }
                        return true;

                    case Tests.EInstCode.eDeceptive:
                        error = PolygraphsLocalization.s_SanityDIMissing;
                        return false;

                    case Tests.EInstCode.eInconclusive:
                        error = PolygraphsLocalization.s_SanityIncMissing;
                        return false;
                }
            }

            // Reached when no relevant question has a coded response, or when the conclusion code
            // matches none of the cases above.
            return true;
        }

        /// <summary>
        /// Full validation with messages comes first. Then an examiner is required, from the item
        /// or from a pending choice, before anything is written.
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e)
        {
            if (!SanityCheck(true, true))
            {
                return;
            }

            PrimaryKey lComfKey = cb_Confirmation.SelectedItem == null ? null : (cb_Confirmation.SelectedItem as PKListItem).Key;
            PolygraphDetail.Answer lAnswer = lv_Results.SelectedItems[0] as PolygraphDetail.Answer;

            if (mTestItem.ExaminerKey == null && mExaminerKey == null)
            {
                MessageBox.Show(this, PolygraphsLocalization.s_MissingExaminer);
                return;
            }

            // The result row is written first, then the series row. Failed stores the chosen
            // answer's failure code as an int.
            string query = "UPDATE testresults SET FK_TestAnswers=@FK_TestAnswers, TestDate=@TestDate, Comments=@Comments, Failed=@Failed,FK_PolyConf=@FK_PolyConf WHERE " + PrimaryKey.WhereClause;
            NonQuery lQry = new NonQuery(mConnMgr, query);
            mResultKey.AddWhereParms(lQry);
            
            if (lAnswer == null)
            {
                lQry.AddInputParameter("@FK_TestAnswers", (PrimaryKey)null);
                lQry.AddInputParameter("@Failed", (PrimaryKey)null);
            }
            else
            {
                lQry.AddInputParameter("@FK_TestAnswers", lAnswer.Key);
                lQry.AddInputParameter("@Failed", (int)lAnswer.FailureCode);
            }

            lQry.AddInputParameter("@TestDate", dt_ExamDate.SelectionStart.Date);
            lQry.AddInputParameter("@Comments", t_Comments.Text);
            lQry.AddInputParameter("@FK_PolyConf", lComfKey);
            lQry.Run();
            lQry.Close();

            if (mExaminerKey != null)
            {
                mTestItem.ExaminerKey = mExaminerKey;
                mTestItem.ExaminerName = mExaminerName;
            }
            // The status is changed in memory before the series update, because @Locked is written
            // from it: the complete bit is set and the voided bit is cleared.
            mTestItem.Status |= Tests.ELockStatus.eComplete;
            mTestItem.Status &= ~Tests.ELockStatus.eVoided;

            query = "UPDATE testseries SET FK_Examiner=@FK_Examiner, Locked=@Locked WHERE " + PrimaryKey.WhereClause;
            lQry = new NonQuery(mConnMgr, query);
            mTestItem.Key.AddWhereParms(lQry);
            // Writes the item's examiner, which at this point holds the newly picked one if the
            // user changed it.
            lQry.AddInputParameter("@FK_Examiner", mTestItem.ExaminerKey);
            lQry.AddInputParameter("@Locked", (int)mTestItem.Status);
            lQry.Run();
            lQry.Close();

            // After both updates, completion is recorded for the client, the employee history, the
            // test log and an action event.
            Client.RecordEvent(mTestItem.ClientKey, mConnMgr, Client.EEvents.ePolygraphCompleted, mTestItem.Key);
            Employee.AddHistoryEntry(mTestItem.EmployeeKey, mConnMgr, Employee.EEvents.ePolygraphCompleted, "Completed polygraph test", mTestItem.TestName);
            Tests.Log(mConnMgr, Tests.ETestLogging.eComplete, mTestItem.Key);
            HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event(Tests.ETestEvents.ePolygraphCompleted, mTestItem.Key);

            lEvent.Save(mConnMgr);

            
            // Refreshes the owning management window, if one is attached, before this dialog
            // closes with OK.
            if (mTestItem.ManageExamWindow != null)
            {
                mTestItem.ManageExamWindow.UpdateTestStats();
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Picks the examiner list for the test's technique, with EyeDetect taking precedence over
        /// VerifEye and the plain question format as the fallback. A null list or a cancelled
        /// dialog leaves the current choice unchanged.
        /// </summary>
        private void b_Examiner_Click(object sender, EventArgs e)
        {
            Tests.ETestTypes testType = Tests.ETestTypes.ePolygraphQs;

            if (mTestItem.UsesEyeDetect)
            {
                testType = Tests.ETestTypes.eEyeDetect;
            }
            else if (mTestItem.UsesVerifEye)
            {
                testType = Tests.ETestTypes.eVerifEye;
            }

            PKListItem[] lExaminers = Tests.GetExaminerList(mConnMgr, testType);

            if (lExaminers == null)
            {
                return;
            }

            PKListDialog lDlg = new PKListDialog(PolygraphsLocalization.s_SelectExaminerTitle, PolygraphsLocalization.s_SelectExaminerMsg, false);
            lDlg.AddColumn(PolygraphsLocalization.s_ColExaminer, 400);

            foreach (PKListItem lItem in lExaminers)
            {
                lDlg.AddRow(lItem);
            }

            if (lDlg.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            // The choice is only shown and held here; it reaches the database when Save succeeds.
            mExaminerKey = lDlg.Selection;
            mExaminerName = lDlg.LVI.Text;
            l_Examiner.Text = mExaminerName;
        }

        /// <summary>
        /// Save is enabled only when the non-final rules pass. Messages appear for live changes but
        /// not during loading, and a missing selection never shows one here.
        /// </summary>
        private void lv_Results_SelectedIndexChanged(object sender, EventArgs e)
        {
            b_Save.Enabled = SanityCheck(false, !mLoading);
        }

        /// <summary>
        /// Raised when the form is first shown, after the constructor's LoadData, so message boxes
        /// from selection changes are enabled only from then on.
        /// </summary>
        private void PolygraphReview_Load(object sender, EventArgs e)
        {
            mLoading = false;
        }

        /// <summary>
        /// Builds a list of fact strings, each with a Checked flag, from the selected conclusion,
        /// the relevant questions, the confirmation type and the configured concerns. If the user
        /// accepts the assistant dialog, its result replaces the comments.
        /// </summary>
        private void b_Assistant_Click(object sender, EventArgs e)
        {
            List<PKListItem> facts = new List<PKListItem>();

            if (lv_Results.SelectedItems.Count > 0)
            {
                ListViewItem lviSelConclusion = lv_Results.SelectedItems[0];
                PKListItem overall = new PKListItem($"The overall result for this exam is {lviSelConclusion.Text}.");
                overall.Checked = true;
                facts.Add(overall);
            }

            foreach (PolygraphDetail.Question question in mTestItem.Questions)
            {
                // Each truthful or deceptive relevant question adds two versions of its fact, with
                // and without the question text. The short form is checked for truthful responses,
                // the long form for deceptive ones.
                if (question.QuestionType == Tests.EQuestionTypes.eExamRelevant)
                {
                    if (question.InstResponseCode == Tests.EInstCode.eTruthful)
                    {
                        PKListItem lItem = new PKListItem($"Results showed no significant response to {question.ID}: '{question.DefLangQuestion}'");
                        facts.Add(lItem);

                        lItem = new PKListItem($"Results showed no significant response to {question.ID}.");
                        lItem.Checked = true;
                        facts.Add(lItem);
                    }
                    else if (question.InstResponseCode == Tests.EInstCode.eDeceptive)
                    {
                        PKListItem lItem = new PKListItem($"Results showed significant response to {question.ID}: '{question.DefLangQuestion}'");
                        lItem.Checked = true;
                        facts.Add(lItem);

                        lItem = new PKListItem($"Results showed significant response to {question.ID}.");
                        lItem.Checked = false;
                        facts.Add(lItem);
                    }
                }
            }

            PKListItem otherConcerns = new PKListItem($"No specific concerns identified.");
            facts.Add(otherConcerns);

            if (cb_Confirmation.SelectedItem != null)
            {
                PKListItem lItem = cb_Confirmation.SelectedItem as PKListItem;
                lItem = new PKListItem($"During the post-test interview, results were validated by '{lItem.Text}'");
                lItem.Checked = true;
                facts.Add(lItem);
            }

            // Concerns come from a pipe-separated server value, with the shown list passed as the
            // default. A leading "+" marks an entry as checked: "+Examinee was uncooperative.|"
            // gives one checked entry, and empty segments are dropped.
            string lValue = mConnMgr.GetServerValue("EXAMINER_ASST_CONCERNS", $"Examinee had difficulty understanding the questions.|Examinee was uncooperative.|Examinee used countermeasures.|Examinee may have attempted to use countermeasures.", false);
            if (lValue != null)
            {
                string[] lConcerns = lValue.Split('|');

                foreach (string lConcern in lConcerns)
                {
                    string lConcernTrim = lConcern.Trim();
                    bool lConcernChecked = false;

                    if (lConcernTrim.StartsWith("+"))
                    {
                        lConcernChecked = true;
                        lConcernTrim = lConcernTrim.Substring(1).Trim();
                    }


                    if (!string.IsNullOrEmpty(lConcernTrim))
                    {
                        otherConcerns = new PKListItem(lConcernTrim);
                        otherConcerns.Checked = lConcernChecked;
                        facts.Add(otherConcerns);
                    }
                }
            }

            ExaminerAssistant exAssistantDialog = new ExaminerAssistant(mConnMgr, $"Create a summary of a polygraph examination", facts);

            if (exAssistantDialog.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            t_Comments.Text = exAssistantDialog.Results;

            // When the server flag parses as true, the assistant's input, its generated text and
            // the accepted text are logged, together with whether the user edited the generated
            // text.
            if (bool.Parse(mConnMgr.GetServerValue("REPORT_AIEXAMINERDATA", bool.FalseString, false)))
            {
                var modifyText = exAssistantDialog.GenResults == exAssistantDialog.Results ? "Not modified" : "Modified";

                HQ.App.Logger.gLogger.Error($"AI Results\r\n\r\nInput:\r\n\r\n{exAssistantDialog.AIInput}\r\n\r\nGenerated Results:\r\n\r\n{exAssistantDialog.GenResults}\r\n\r\nAccepted Value ({modifyText}):\r\n\r\n{exAssistantDialog.Results}", null);
            }
        }
    }
}
