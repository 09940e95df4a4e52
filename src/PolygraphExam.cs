/*
 * A form in which an examiner moves through a test item's inactive-excluded relevant questions,
 * and those of its subtests, to record the chosen answer, response text, comments, a result code
 * and, for verif-eye tests, a numeric value. Editing the controls sets mDirty through SetDirty.
 * LoadQuestion first calls SaveCurrentQuestion, so the outgoing question is written before the
 * next one is shown, and SaveQuestion issues an INSERT or UPDATE against testresponses. Next and
 * previous navigation walks the tree depth first: each item's own questions, then its subtests,
 * skipping items flagged eDontScore. Completing the exam writes the lock status and an event
 * before closing, and closing asks for confirmation while the exam is not complete.
 */
using HQ.Polygraphs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ
{
  /// <summary>
  /// Examination window for one test item; the test item, connection and language passed to the
  /// constructor are used by every load and save.
  /// </summary>
  public class PolygraphExam : Form
  {

    private System.Windows.Forms.ToolStrip toolBar1;
    private System.Windows.Forms.ToolStripButton tb_NextQ;
    private System.Windows.Forms.ToolStripButton tb_PrevQ;
    private System.Windows.Forms.ToolStripButton tb_Complete;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.ImageList imageList1;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Label l_Question;
    private System.Windows.Forms.TextBox t_Response;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.TextBox t_Comments;
    private System.Windows.Forms.ListView lv_Answer;
    private System.Windows.Forms.ListView lv_Result;
    private System.Windows.Forms.TextBox t_Pretest;
    private System.Windows.Forms.ToolStripButton tb_MarkTruthful;
    private System.Windows.Forms.ToolStripButton tb_MarkInconclusive;
    private System.Windows.Forms.TextBox t_Value;
    private System.Windows.Forms.Label l_Value;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Connection used by every query, log entry and localized lookup in this form.
    /// </summary>
    private ConnMgr mConnMgr;
    private CLang mLang;
    /// <summary>
    /// Root of the question tree; navigation and mark-all start their recursion here.
    /// </summary>
    private PolygraphDetail.TestItem mTestItem;
    /// <summary>
    /// Question currently shown, or null before the first load; the answer-selection handler reads
    /// its QuestionType.
    /// </summary>
    private PolygraphDetail.Question mCurQuestion;
    /// <summary>
    /// Test type whose result codes fill lv_Result; LoadResults compares against it to avoid
    /// rebuilding the list.
    /// </summary>
    private PrimaryKey mCurTestType;
    /// <summary>
    /// Set by any edit to the answer, result, comment or response controls; SaveCurrentQuestion
    /// writes nothing while it is false.
    /// </summary>
    private bool mDirty;
    private bool mReviewer;

    #region Construction and desctruction

    public PolygraphExam(ConnMgr inConnMgr, PolygraphDetail.TestItem inTestItem, CLang inLang, bool inReviewerMode = false)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      
      // Appends the examinee's first and last name to the caption set by the designer resources.
      Text += " - " + inTestItem.FirstName + " " + inTestItem.LastName;
      // Save the arguments
      mConnMgr = inConnMgr;
			mTestItem = inTestItem;
      mLang = inLang;
      mReviewer = inReviewerMode;

      // Start-of-exam log entry; the Closing handler writes the matching eEndExam entry when the
      // window actually closes.
      Tests.Log(mConnMgr, Tests.ETestLogging.eStartExam, mTestItem.Key);

      // These are attached after InitializeComponent, so lv_Answer has two SelectedIndexChanged
      // handlers: the designer's N/A handler and SetDirty. Programmatic changes fire them too,
      // which is why LoadQuestion clears mDirty at its end.
      this.lv_Answer.SelectedIndexChanged += new System.EventHandler(SetDirty);
      this.lv_Result.SelectedIndexChanged += new System.EventHandler(SetDirty);
      this.t_Comments.TextChanged += new System.EventHandler(SetDirty);
      this.t_Response.TextChanged += new System.EventHandler(SetDirty);
    }

    private void PolygraphExam_Load(object sender, EventArgs e)
    {
      // Fills lv_Result for the root test type before any question is loaded, because LoadQuestion
      // indexes into that list.
      LoadResults(mTestItem);
      // With mCurQuestion still null, DoNextQuestion loads the first relevant question. If there
      // is none, it shows the "last question" message.
      DoNextQuestion();

      // Template export goes through the managing window's current template when one is open;
      // otherwise the static re-export is used.
      if (mTestItem.ManageExamWindow != null && mTestItem.ManageExamWindow.mCurrentTemplate != null)
        mTestItem.ManageExamWindow.mCurrentTemplate.SaveTemplate(null, mTestItem);
      else
        PreparePolygraph.ReExportTemplate(mConnMgr, mTestItem);
    }
    #endregion

    #region Setup and Sync
    private void LoadResults(PolygraphDetail.TestItem inTestItem)
    {
      // Rebuilds only when the type changes, so moving between questions of the same test type
      // keeps the list and its items.
      if (mCurTestType != null && mCurTestType == inTestItem.TestTypeKey)
        return;

      // Remember the test type
      mCurTestType = inTestItem.TestTypeKey;

      // If this a verif-eye test, show the value field
      if (inTestItem.TestTypeFlags.HasFlag(Tests.ETestTypes.eVerifEye))
      {
        // The value field is only ever made visible here; nothing in this form hides it again.
        l_Value.Visible = t_Value.Visible = true;
      }

      // clear and load a new result list
      lv_Result.Items.Clear();
      // Position in this list is treated as the EInstCode value: LoadQuestion selects
      // Items[(int)code] and SaveCurrentQuestion casts the selected index back. The add order must
      // therefore follow the enum's numbering.
      lv_Result.Items.Add(Tests.InstCodeForTestType(mConnMgr, mCurTestType, Tests.EInstCode.eNoResponse, null));
      lv_Result.Items.Add(Tests.InstCodeForTestType(mConnMgr, mCurTestType, Tests.EInstCode.eTruthful, null));
      lv_Result.Items.Add(Tests.InstCodeForTestType(mConnMgr, mCurTestType, Tests.EInstCode.eInconclusive, null));
      lv_Result.Items.Add(Tests.InstCodeForTestType(mConnMgr, mCurTestType, Tests.EInstCode.eDeceptive, null));
      lv_Result.Items.Add(Tests.InstCodeForTestType(mConnMgr, mCurTestType, Tests.EInstCode.eNotApplicable, null));
      lv_Result.Items.Add(Tests.InstCodeForTestType(mConnMgr, mCurTestType, Tests.EInstCode.eNotTested, null));
	  }

    /// <summary>Called to indicate the exam page has changed
    /// </summary>
    protected void SetDirty(object inSender, EventArgs e)
    {
      mDirty = true;
    }

    /// <summary>
    /// Shows a question after saving the one being left. Passing null saves and clears the
    /// controls, but leaves mCurQuestion as it was.
    /// </summary>
    protected void LoadQuestion(PolygraphDetail.Question question)
    {
      // Reselecting the same question is a no-op, so nothing is saved and nothing is reloaded.
      if (mCurQuestion != null && mCurQuestion == question)
        return;

      // Save the current question
      SaveCurrentQuestion();

      // Clear out the data
      l_Question.Text = "";
      t_Comments.Text = "";
      t_Response.Text = "";
      t_Pretest.Text = "";
      lv_Answer.Items.Clear();
      t_Value.Text = "";
      // Clears the previous result selection; the stored code is selected again further down.
      for (int idxResult = 0; idxResult < lv_Result.Items.Count; idxResult++)
        lv_Result.Items[idxResult].Selected = false;

      // If no "last question", nothing to setup
      if (question == null)
        return;

      // Set the text differently, depending on control question or relevant question
      l_Question.ForeColor = Color.Black;
      // Control questions are drawn dark blue, relevant ones dark red, and all other types black.
      if (question.QuestionType == Tests.EQuestionTypes.eExamControl)
        l_Question.ForeColor = Color.DarkBlue;
      else if (question.QuestionType == Tests.EQuestionTypes.eExamRelevant)
        l_Question.ForeColor = Color.DarkRed;

      // Remember the question
      mCurQuestion = question;
      // mCurQuestion is assigned before the answers are added, because selecting an answer below
      // fires lv_Answer_SelectedIndexChanged, which reads mCurQuestion.
      l_Question.Text = question.FullQuestionText(mConnMgr, mLang, mTestItem, false);
      t_Pretest.Text = question.Pretest;
      t_Response.Text = question.Response;
      t_Comments.Text = question.Comments;
      // Select(0, 0) puts the caret at the start, so the loaded comment text is not shown as
      // selected.
      if (t_Comments.Text.Length > 0)
        t_Comments.Select(0, 0);

      // Load the answers
      t_Value.Text = question.Value.ToString();
      // Each answer becomes an AnswerItem. The one equal to question.Answer is selected after the
      // loop, which can auto-select N/A in lv_Result and disable it.
      lv_Answer.Items.Clear();
      if (question.Answers != null)
      {
        PKListItem aCurAnswer = null;
        foreach (PolygraphDetail.Answer aAnswer in question.Answers)
        {
          AnswerItem aNewItem = new AnswerItem(aAnswer, mConnMgr, mLang);
          lv_Answer.Items.Add(aNewItem);
          if (aAnswer == question.Answer)
            aCurAnswer = aNewItem;
        }
        if (aCurAnswer != null)
          aCurAnswer.Selected = true;
      }

      // The question may belong to a subtest of a different type, so the result list is rebuilt
      // for that item's type before indexing into it.
      LoadResults(mCurQuestion.TestItem);
      // If there was a previous answer, reselect it.
      if (lv_Result.Items.Count > 0)
      {
        // Selects the stored code by enum value, which overrides any N/A selection made by the
        // answer handler above.
        lv_Result.Items[(int)question.InstResponseCode].Selected = true;
        // The |= can only enable the list: a disabled list is re-enabled unless the stored code is
        // eNotApplicable, and an enabled list stays enabled.
        lv_Result.Enabled |= (question.InstResponseCode != Tests.EInstCode.eNotApplicable);
      }

      // The programmatic changes above fired SetDirty, so the flag is reset so that merely viewing
      // a question does not save it.
      mDirty = false;
    }

    /// <summary>
    /// Copies the controls back into mCurQuestion and writes it, blocking until the write finishes.
    /// It does nothing when no question is shown or nothing was edited.
    /// </summary>
    protected void SaveCurrentQuestion()
    {
      // If nothing to save, or no changes have been made, stop
      if (mCurQuestion == null || mDirty == false)
        return;

      // Collect questions selection
      PolygraphDetail.Answer inAnswer = null;
      if (lv_Answer.SelectedItems.Count > 0)
      {
        // The list item is matched back to the question's Answer objects by key; if nothing is
        // selected or no key matches, Answer becomes null.
        AnswerItem aItem = (AnswerItem)lv_Answer.SelectedItems[0];
        foreach (PolygraphDetail.Answer aAnswer in mCurQuestion.Answers)
        {
          // If this is the one, remember so we can display it later.
          if (aItem.Key == aAnswer.Key)
          {
            inAnswer = aAnswer;
            break;
          }
        }
			} 
      mCurQuestion.Answer = inAnswer;

      // Collect comments and response
      mCurQuestion.Response = t_Response.Text;
      mCurQuestion.Comments = t_Comments.Text;

      // Collect the outcome
      if (lv_Result.SelectedIndices.Count == 0)
        mCurQuestion.InstResponseCode = Tests.EInstCode.eNoResponse;
      else
        mCurQuestion.InstResponseCode = (Tests.EInstCode)lv_Result.SelectedIndices[0];

      if (mTestItem.TestTypeFlags.HasFlag(Tests.ETestTypes.eVerifEye))
      {
        // An empty box clears HasValue. Non-numeric text makes Int32.Parse throw a
        // FormatException, so that text is not saved.
        if (t_Value.TextLength == 0)
          mCurQuestion.HasValue = false;
        else
          mCurQuestion.Value = Int32.Parse(t_Value.Text);
      }

      // Save the question to the database
      SaveQuestion(mCurQuestion).Wait();
      mDirty = false;
    }


    /// <summary>Save a question with its comments and value</summary>
    protected async Task SaveQuestion(PolygraphDetail.Question inQuestion)
    {
      // If we have a resultkey, do an update, otherwise do an insert
			string aQueryString = inQuestion.HasResponse ? "UPDATE " : "INSERT INTO ";
      // One SET column list serves both statements; only the UPDATE form gets the WHERE clause
      // below, bound to ResponseKey.
      aQueryString += "testresponses SET InstComments=@InstComments, InstResponseCode=@InstResponseCode, Value=@Value,"
        + "FK_TestAnswers=@FK_TestAnswers, Response=@Response, FK_TestSeries=@FK_TestSeries, FK_TestResults=@FK_TestResults, FK_TestQuestions=@FK_TestQuestions";

      // If we have already stored this response, do an update
      if (inQuestion.HasResponse)
        aQueryString += " WHERE " + PrimaryKey.WhereClause;

      // Create the query
      NonQuery aQuery = new NonQuery(mConnMgr, aQueryString);
      if (inQuestion.HasResponse)
        inQuestion.ResponseKey.AddWhereParms(aQuery);

      // Add the inputs
      aQuery.AddInputParameter("@Response", inQuestion.Response);
      if (inQuestion.Answer == null)
        aQuery.AddInputParameter("@FK_TestAnswers", (PrimaryKey)null);
      else
        aQuery.AddInputParameter("@FK_TestAnswers", inQuestion.AnswerKey);
      aQuery.AddInputParameter("@InstComments", inQuestion.Comments);
      aQuery.AddInputParameter("@InstResponseCode", (int)inQuestion.InstResponseCode);
      aQuery.AddInputParameter("@FK_TestQuestions", inQuestion.QuestionKey);
      aQuery.AddInputParameter("@FK_TestSeries", inQuestion.TestItem.Key);
      aQuery.AddInputParameter("@FK_TestResults", inQuestion.TestItem.ResultKey);
      // When HasValue is false the Value column receives null rather than the stale number.
      aQuery.AddInputParameter("@Value", (inQuestion.HasValue ? (object)inQuestion.Value : null));

      // Get the key of the result
      inQuestion.ResponseKey = await aQuery.RunAsync(inQuestion.ResponseKey);
      aQuery.Close();
    }

    protected void DoNextQuestion()
    {
      // When nothing is loaded yet the flag starts true, so the first qualifying question is
      // taken. Otherwise the search turns it on only after passing the current question.
      bool aUseNext = (mCurQuestion == null);
      if (!FindNextQuestion(mTestItem, ref aUseNext))
        MessageBox.Show(this, "Last question reached.");
    }

    /// <summary>
    /// Depth-first walk: the item's own questions, then each subtest in order. A question qualifies
    /// when it is not inactive, is eExamRelevant and is a PolygraphDetail.Question. usenext is
    /// passed by ref, so finding the current question in one item carries over into later subtests.
    /// Example: current A at the root and B first in subtest 1 gives A sets the flag, then the
    /// recursion loads B. Returns false when nothing follows the current question.
    /// </summary>
    protected bool FindNextQuestion(PolygraphDetail.TestItem inTestItem, ref bool usenext)
    {
      // Search the current test for another question
      if (inTestItem.Questions != null && (inTestItem.TestDefOptions & Tests.ETestDefOptions.eDontScore) == 0)
      {
        foreach (PolygraphDetail.IQuestion aIQuestion in inTestItem.Questions)
        {
          // If this is a relevent question, we're done
          if ((aIQuestion.Inactive == false) && (aIQuestion.QuestionType == Tests.EQuestionTypes.eExamRelevant) && (aIQuestion is PolygraphDetail.Question))
          {
            if (usenext)
            {
              LoadQuestion(aIQuestion as PolygraphDetail.Question);
              return true;
            }
            else if (aIQuestion == mCurQuestion)
            {
              usenext = true;
            }
          }
        }
      }
      // Search down the chain of subtests
      if (inTestItem.SubTests != null)
      {
        // Subtests are searched even when the parent is eDontScore; only the parent's own
        // questions are skipped.
        foreach (PolygraphDetail.TestItem aChildTest in inTestItem.SubTests)
        {
          if (FindNextQuestion(aChildTest, ref usenext) == true)
            return true;
        }
      }
      // Didn't find anything
      return false;
    }

    /// <summary>
    /// The result of the search is ignored; when the current question is not found, nothing
    /// happens.
    /// </summary>
    protected void DoPreviousQuestion()
    {
      PolygraphDetail.Question aPrevious = null;
      FindPreviousQuestion(mTestItem, ref aPrevious);
    }

    /// <summary>
    /// Walks in the same order as FindNextQuestion. prev, passed by ref, holds the last qualifying
    /// question seen, so the previous question can sit in an earlier subtest or in the parent.
    /// Returning true stops the whole walk once the current question is reached.
    /// </summary>
    protected bool FindPreviousQuestion(PolygraphDetail.TestItem inTestItem, ref PolygraphDetail.Question prev)
    {
      // Search the current test for another question
      if (inTestItem.Questions != null && (inTestItem.TestDefOptions & Tests.ETestDefOptions.eDontScore) == 0)
      {
        foreach (PolygraphDetail.IQuestion aIQuestion in inTestItem.Questions)
        {
          // If this is a relevent question, we're done
          if ((aIQuestion.Inactive == false) && (aIQuestion.QuestionType == Tests.EQuestionTypes.eExamRelevant) && (aIQuestion is PolygraphDetail.Question))
          {
            if (aIQuestion == mCurQuestion)
            {
              if (prev == null)
              {
                // The current question is the first one in traversal order, so the user is told
                // and nothing is loaded.
                MessageBox.Show(this, PolygraphsLocalization.s_FirstQ);
                return true;
              }
              LoadQuestion(prev);
              return true;
            }
            prev = aIQuestion as PolygraphDetail.Question;
          }
        }
      }
      // Search down the chain of subtests
      if (inTestItem.SubTests != null)
      {
        foreach (PolygraphDetail.TestItem aChildTest in inTestItem.SubTests)
        {
          if (FindPreviousQuestion(aChildTest, ref prev) == true)
            return true;
        }
      }
      // Didn't find anything
      return false;
    }

    /// <summary>
    /// The current edits are saved before the confirmation, so they stay stored even if the user
    /// answers No.
    /// </summary>
    protected void DoComplete()
    {
      // Save the current question
      SaveCurrentQuestion();

      // Confirm completion
      if (MessageBox.Show(this, PolygraphsLocalization.s_CompleteExam, PolygraphsLocalization.s_CompleteExamTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
        return;

      // lock the polygraph
      mTestItem.Status |= Tests.ELockStatus.eExamComplete;
      // Locked receives the whole status as an int, with eExamComplete added to the bits it
      // already had.
      string aSqlString = "UPDATE testseries SET Locked=@Locked WHERE " + PrimaryKey.WhereClause;
      NonQuery aQuery = new NonQuery(mConnMgr, aSqlString);
      mTestItem.Key.AddWhereParms(aQuery);
      aQuery.AddInputParameter("@Locked", (int)mTestItem.Status);
      aQuery.Run();
      aQuery.Close();

      // Record the computation event
      HQ.ActionSys.Event aEvent = new HQ.ActionSys.Event(Tests.ETestEvents.eScoreComplete, mTestItem.Key);
      // Records the score-complete event after the lock has been written.
      aEvent.Save(mConnMgr);

      // We're Done
      this.Close();
    }
    #endregion

    #region Requied Methods

    /// <summary>
    /// Clean up any resources being used.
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolygraphExam));
      this.toolBar1 = new System.Windows.Forms.ToolStrip();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.tb_PrevQ = new System.Windows.Forms.ToolStripButton();
      this.tb_NextQ = new System.Windows.Forms.ToolStripButton();
      this.tb_MarkTruthful = new System.Windows.Forms.ToolStripButton();
      this.tb_MarkInconclusive = new System.Windows.Forms.ToolStripButton();
      this.tb_Complete = new System.Windows.Forms.ToolStripButton();
      this.l_Question = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.t_Comments = new System.Windows.Forms.TextBox();
      this.label9 = new System.Windows.Forms.Label();
      this.t_Response = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.lv_Result = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.lv_Answer = new System.Windows.Forms.ListView();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.t_Pretest = new System.Windows.Forms.TextBox();
      this.t_Value = new System.Windows.Forms.TextBox();
      this.l_Value = new System.Windows.Forms.Label();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.toolBar1.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolBar1
      // 
      this.toolBar1.ImageList = this.imageList1;
      this.toolBar1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tb_PrevQ,
            this.tb_NextQ,
            this.tb_MarkTruthful,
            this.tb_MarkInconclusive,
            this.toolStripSeparator1,
            this.tb_Complete});
      resources.ApplyResources(this.toolBar1, "toolBar1");
      this.toolBar1.Name = "toolBar1";
      this.toolBar1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolBar1_ButtonClick);
      // 
      // imageList1
      // 
      this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList1.Images.SetKeyName(0, "");
      this.imageList1.Images.SetKeyName(1, "");
      this.imageList1.Images.SetKeyName(2, "");
      this.imageList1.Images.SetKeyName(3, "mark all truth.bmp");
      this.imageList1.Images.SetKeyName(4, "mark all inconclusive.bmp");
      // 
      // tb_PrevQ
      // 
      resources.ApplyResources(this.tb_PrevQ, "tb_PrevQ");
      this.tb_PrevQ.Name = "tb_PrevQ";
      // 
      // tb_NextQ
      // 
      resources.ApplyResources(this.tb_NextQ, "tb_NextQ");
      this.tb_NextQ.Name = "tb_NextQ";
      // 
      // tb_MarkTruthful
      // 
      resources.ApplyResources(this.tb_MarkTruthful, "tb_MarkTruthful");
      this.tb_MarkTruthful.Name = "tb_MarkTruthful";
      // 
      // tb_MarkInconclusive
      // 
      resources.ApplyResources(this.tb_MarkInconclusive, "tb_MarkInconclusive");
      this.tb_MarkInconclusive.Name = "tb_MarkInconclusive";
      // 
      // tb_Complete
      // 
      resources.ApplyResources(this.tb_Complete, "tb_Complete");
      this.tb_Complete.Name = "tb_Complete";
      // 
      // l_Question
      // 
      resources.ApplyResources(this.l_Question, "l_Question");
      this.l_Question.Name = "l_Question";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
      // 
      // t_Comments
      // 
      resources.ApplyResources(this.t_Comments, "t_Comments");
      this.t_Comments.Name = "t_Comments";
      // 
      // label9
      // 
      resources.ApplyResources(this.label9, "label9");
      this.label9.Name = "label9";
      this.label9.Click += new System.EventHandler(this.label9_Click);
      // 
      // t_Response
      // 
      resources.ApplyResources(this.t_Response, "t_Response");
      this.t_Response.Name = "t_Response";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // lv_Result
      // 
      resources.ApplyResources(this.lv_Result, "lv_Result");
      this.lv_Result.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
      this.lv_Result.FullRowSelect = true;
      this.lv_Result.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.lv_Result.MultiSelect = false;
      this.lv_Result.Name = "lv_Result";
      this.lv_Result.UseCompatibleStateImageBehavior = false;
      this.lv_Result.View = System.Windows.Forms.View.Details;
      // 
      // columnHeader1
      // 
      resources.ApplyResources(this.columnHeader1, "columnHeader1");
      // 
      // lv_Answer
      // 
      resources.ApplyResources(this.lv_Answer, "lv_Answer");
      this.lv_Answer.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
      this.lv_Answer.FullRowSelect = true;
      this.lv_Answer.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this.lv_Answer.MultiSelect = false;
      this.lv_Answer.Name = "lv_Answer";
      this.lv_Answer.UseCompatibleStateImageBehavior = false;
      this.lv_Answer.View = System.Windows.Forms.View.Details;
      this.lv_Answer.SelectedIndexChanged += new System.EventHandler(this.lv_Answer_SelectedIndexChanged);
      // 
      // columnHeader2
      // 
      resources.ApplyResources(this.columnHeader2, "columnHeader2");
      // 
      // t_Pretest
      // 
      resources.ApplyResources(this.t_Pretest, "t_Pretest");
      this.t_Pretest.Name = "t_Pretest";
      this.t_Pretest.ReadOnly = true;
      // 
      // t_Value
      // 
      resources.ApplyResources(this.t_Value, "t_Value");
      this.t_Value.Name = "t_Value";
      // 
      // l_Value
      // 
      resources.ApplyResources(this.l_Value, "l_Value");
      this.l_Value.Name = "l_Value";
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // PolygraphExam
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.l_Value);
      this.Controls.Add(this.t_Value);
      this.Controls.Add(this.t_Pretest);
      this.Controls.Add(this.t_Response);
      this.Controls.Add(this.t_Comments);
      this.Controls.Add(this.lv_Answer);
      this.Controls.Add(this.lv_Result);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label9);
      this.Controls.Add(this.label7);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.l_Question);
      this.Controls.Add(this.toolBar1);
      this.Name = "PolygraphExam";
      this.ShowInTaskbar = false;
      this.Closing += new System.ComponentModel.CancelEventHandler(this.PolygraphExam_Closing);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PolygraphExam_FormClosing);
      this.Load += new System.EventHandler(this.PolygraphExam_Load);
      this.toolBar1.ResumeLayout(false);
      this.toolBar1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private void PolygraphExam_Closing(object sender, CancelEventArgs e)
    {
      // Save the current question
      SaveCurrentQuestion();

      // If the exam is not complete yet, confirm closing
      if ((mTestItem.Status & Tests.ELockStatus.eExamComplete) == 0)
        if (MessageBox.Show(this, PolygraphsLocalization.s_CloseExam, PolygraphsLocalization.s_CloseExamTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
        {
          // Cancelling keeps the window open; the current question has already been saved at this
          // point.
          e.Cancel = true;
          return;
        }

      // Close the testitem exam
      Tests.Log(mConnMgr, Tests.ETestLogging.eEndExam, mTestItem.Key);
      // Clears mTestItem.PolygraphExam once the window is really closing.
      mTestItem.PolygraphExam = null;
    }

    private void toolBar1_ButtonClick(object sender, ToolStripItemClickedEventArgs e)
    {
      // Buttons are told apart by reference, not by index.
      if (e.ClickedItem == tb_NextQ)
        DoNextQuestion();
      else if (e.ClickedItem == tb_PrevQ)
        DoPreviousQuestion();
      else if (e.ClickedItem == tb_Complete)
        DoComplete();
      else if (e.ClickedItem == tb_MarkTruthful)
				MarkAllQuestions(Tests.EInstCode.eTruthful);
			else if (e.ClickedItem == tb_MarkInconclusive)
				MarkAllQuestions(Tests.EInstCode.eInconclusive);
		}

    /// <summary>
    /// Sets one result code on every eExamRelevant question in the tree after a confirmation whose
    /// default button is No. The batch itself does not check Inactive.
    /// </summary>
    protected void MarkAllQuestions(Tests.EInstCode inInstCode)
		{
      if (mTestItem.Questions == null)
        return;
 			// Confirm marking
			if (MessageBox.Show(this, PolygraphsLocalization.s_MarkAllQuestions + " " + Tests.InstCodeForTestType(mConnMgr, mTestItem.TestTypeKey, inInstCode, null) + "?", 
					PolygraphsLocalization.s_MarkAllQuestionsTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;

			// Save the current question
			SaveCurrentQuestion();

			// Save the cur question and mark it so that we don't treat it in this batch.
			PolygraphDetail.Question aTemp = mCurQuestion;
			// With mCurQuestion null, the LoadQuestion call below neither short-circuits on
			// equality nor runs SaveCurrentQuestion. The stale control values therefore cannot
			// overwrite the batch result, and the controls are reloaded with the new code.
			mCurQuestion = null;

      MarkAllQuestions(inInstCode, mTestItem);

			// Do the current question last so that we always have a valid selected question.
			LoadQuestion(aTemp);
		}

    /// <summary>
    /// Questions already holding the target code are skipped. Those still at eNoResponse change
    /// without asking; any other code needs a Yes.
    /// </summary>
    private void MarkAllQuestions(Tests.EInstCode inInstCode, PolygraphDetail.TestItem inTestItem)
    {
			List<Task> aTaskList = new List<Task>();

      // Questions of an eDontScore item are left as they are, but its subtests are still processed
      // by the recursion below.
      if (inTestItem.Questions != null && (inTestItem.TestDefOptions & Tests.ETestDefOptions.eDontScore) == 0)
      {
        foreach (PolygraphDetail.IQuestion aIQuestion in inTestItem.Questions)
				{
          if (aIQuestion.QuestionType == Tests.EQuestionTypes.eExamRelevant && aIQuestion.InstResponseCode != inInstCode && aIQuestion is PolygraphDetail.Question)
					{
            if (aIQuestion.InstResponseCode != Tests.EInstCode.eNoResponse)
						{
              DialogResult aResult = MessageBox.Show(this, PolygraphsLocalization.s_MarkChange + " " + Tests.InstCodeForTestType(mConnMgr, mTestItem.TestTypeKey, aIQuestion.InstResponseCode, null) + 
								".  " + PolygraphsLocalization.s_MarkChangeTo + " " + Tests.InstCodeForTestType(mConnMgr, mTestItem.TestTypeKey, inInstCode, null) + "?\n\n" + aIQuestion.FullQuestionText(mConnMgr, mLang, mTestItem, true),
								PolygraphsLocalization.s_MarkChangeTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
              // Cancel ends the loop for this test item only; the recursion into its subtests
              // below still runs.
              if (aResult == DialogResult.Cancel)
                break;
              else if (aResult == DialogResult.No)
                continue;
            }
            // If there is no answer, use the default one
            if (aIQuestion.Answers != null && aIQuestion.Answer == null)
						{
              // A question without an answer gets the first answer flagged Default; if none is
              // flagged it stays without one.
              foreach (PolygraphDetail.Answer aAnswer in aIQuestion.Answers)
							{
                if (aAnswer.Default)
								{
                  aIQuestion.Answer = aAnswer;
                  break;
                }
              }
            }
						aIQuestion.InstResponseCode = inInstCode;
						// Saves for this level are started one by one and awaited together below.
						// Each recursive call waits for its own level's saves.
						aTaskList.Add(SaveQuestion(aIQuestion as PolygraphDetail.Question));
					}
				}
			}
			if (inTestItem.SubTests != null)
			{
				foreach (PolygraphDetail.TestItem aChildTest in inTestItem.SubTests)
					MarkAllQuestions(inInstCode, aChildTest);
  		}
			Task.WaitAll(aTaskList.ToArray());
		}

		/// <summary>
		/// List row for one answer: the key and the localized answer text go to PKListItem, and the
		/// Answer object is kept for the N/A check in the selection handler.
		/// </summary>
		private class AnswerItem : PKListItem
    {
      private PolygraphDetail.Answer mAnswer;

      public AnswerItem(PolygraphDetail.Answer inAnswer, ConnMgr inConnMgr, CLang inLang)
        : base(inAnswer.Key, inAnswer.AnswerForLang(inConnMgr, inLang))
      {
        mAnswer = inAnswer;
      }

      public PolygraphDetail.Answer Answer
      {
        get { return mAnswer; }
      }
    }

    /// <summary>Disables result entry when answer selected is N/A
    /// </summary>
    private void lv_Answer_SelectedIndexChanged(object sender, EventArgs e)
    {
      // With no answer selected, result entry is allowed again.
      if (lv_Answer.SelectedItems.Count == 0)
        lv_Result.Enabled = true;
      else
      {
        AnswerItem aItem = (AnswerItem)lv_Answer.SelectedItems[0];
        // An answer whose failure code is N/A, or any control question, forces the result to N/A
        // and locks the list.
        if (aItem.Answer.FailureCode == Tests.EFailureCode.eNotApplicable || mCurQuestion.QuestionType == Tests.EQuestionTypes.eExamControl)
				{
          // Autoselect N/A and lock the result
          if (lv_Result.Items.Count > 0)
					{
						// The existing selection is cleared first, then the N/A row is picked by
						// its enum value, in line with the position rule used by LoadResults.
						lv_Result.SelectedItems.Clear();
						lv_Result.Items[(int)Tests.EInstCode.eNotApplicable].Selected = true;
            lv_Result.Enabled = false;
          }
				}
        else
				{
          lv_Result.Enabled = true;
        }
      }
    }

		/// <summary>
		/// Refreshes the managing window's statistics so they show the responses saved in this
		/// session.
		/// </summary>
		private void PolygraphExam_FormClosing(object sender, FormClosingEventArgs e)
		{
      if (mTestItem.ManageExamWindow != null)
        mTestItem.ManageExamWindow.UpdateTestStats();
		}

		private void label9_Click(object sender, EventArgs e)
		{

		}
	}
}
