/*
 * Runs a post-test interview form for a test item. It fills two drop-down menus with questions
 * from the item and its nested sub-tests: pretest questions, and exam questions of four polygraph
 * types. It then shows one question at a time, with its stored pretest text, response, exam
 * comments and answers, next to an editable post-test comment box. Editing marks the question
 * dirty, and switching questions, completing or closing starts an async save of the comment and
 * waits for it. Completing adds a lock-status flag, writes it to testseries and saves an event. A
 * follow-up window can also be opened, and its result is kept for when it is reopened.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ {
	//======================================================================================
	public class PosttestInterview : Form {
		/// <summary>
		/// Which question menu is active. The default eSetup matches neither set, so the first call
		/// to either Show method always goes ahead.
		/// </summary>
		private enum EQuestionSet {
			eSetup,
			ePreTest,
			eExam
		};

		private ConnMgr				mConnMgr;
		private CLang				mLang;
		private PolygraphDetail.TestItem	mTestItem;
		private PolygraphDetail.Question	mCurQuestion;
		/// <summary>
		/// Set by SetDirty when the comment text or the answer selection changes.
		/// SaveCurrentQuestion does nothing while it is false.
		/// </summary>
		private bool				mDirty;
		private bool				mReviewer;
		private EQuestionSet		mActiveSet;
		private System.Windows.Forms.ToolStrip toolBar1;
        private System.Windows.Forms.ToolStripDropDownButton tb_PretestQs;
        private System.Windows.Forms.ToolStripDropDownButton tb_ExamQs;
        private System.Windows.Forms.ToolStripButton tb_NextQ;
        private System.Windows.Forms.ToolStripButton tb_PrevQ;
        private System.Windows.Forms.ToolStripButton tb_Complete;
        private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.TextBox t_Comments;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.TextBox t_Response;
        private System.Windows.Forms.ListView lv_Answer;
        private System.Windows.Forms.Label l_PretestAnswerWarning;
        private System.Windows.Forms.TextBox t_Pretest;
		private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox t_ExamComments;
        private System.Windows.Forms.Label label4;
        private TheArtOfDev.HtmlRenderer.WinForms.HtmlPanel l_Question;
        private System.Windows.Forms.ToolStripButton tb_EnablePreQs;
        private System.Windows.Forms.ToolStripButton tb_EnableExamQs;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private ToolStripButton tb_AIHelper;
        private System.ComponentModel.IContainer components = null;
        private HQ.Polygraphs.PostTestFollowUp mFollowUpForm;
        /// <summary>
        /// Result of the last follow-up window, kept after that window closes so that reopening it
        /// shows this text instead of running the prompt again.
        /// </summary>
        private string mFollowupText;

        //------------------------------------------------------------------
        public PosttestInterview(ConnMgr inConnMgr, PolygraphDetail.TestItem inTestItem, CLang inLang, bool inReviewerMode = false)
		{
			InitializeComponent();

			this.Text += " - " + inTestItem.FirstName + " " + inTestItem.LastName;

			mConnMgr	= inConnMgr;
			mTestItem	= inTestItem;
			mLang		= inLang;
			mReviewer	= inReviewerMode;

			Tests.Log(mConnMgr, Tests.ETestLogging.eStartPosttest, mTestItem.Key);
        
			// Menus must be built first, because the Enabled checks below depend on them.
			// ShowPretestQuestions(null) and ShowExamQuestions(null) index item 0, so each is only
			// reached when its menu has items.
			LoadMenus();
			if (tb_PretestQs.Enabled)
				ShowPretestQuestions(null);
			else if (tb_ExamQs.Enabled)
				ShowExamQuestions(null);

			// In reviewer mode the form can be browsed, but the post-test can't be completed from
			// it.
			tb_Complete.Enabled = !mReviewer;
        }
		//------------------------------------------------------------------
		private void PosttestInterview_Load(object sender, EventArgs e)
		{
			// These handlers are attached after the constructor has already filled the controls
			// for the first question, so that first fill doesn't mark it dirty.
			lv_Answer.SelectedIndexChanged += new EventHandler(SetDirty);
			t_Comments.TextChanged += new EventHandler(SetDirty);
		}
		//------------------------------------------------------------------
		protected void SetDirty(Object inSender, EventArgs e)
		{
			mDirty = true;
        }
        //------------------------------------------------------------------
        protected void PretestHandler(Object o, EventArgs e)
		{
			// The item's key is a question key. If the pretest set wasn't active,
			// ShowPretestQuestions loads the question and the LoadQuestion call after it returns
			// early because that question is now current. If the set was already active, only
			// LoadQuestion does the work.
			PKMenuItem item = (PKMenuItem)o;
			ShowPretestQuestions(item.Key);
			LoadQuestion(item.Key);
        }
        //------------------------------------------------------------------
        protected void ExamHandler(Object o, EventArgs e)
		{
			PKMenuItem item = (PKMenuItem)o;
			ShowExamQuestions(item.Key);
			LoadQuestion(item.Key);
		}
		//------------------------------------------------------------------
		protected void LoadMenus()
		{
			// The same two delegates are shared by every menu item of every sub-test.
			EventHandler pt_handler   = new EventHandler(PretestHandler);
			EventHandler exam_handler = new EventHandler(ExamHandler);

			LoadMenus(mTestItem, pt_handler, exam_handler);
			// An empty menu is disabled, and the constructor reads that to decide which set to
			// show first.
			if (tb_PretestQs.DropDownItems.Count == 0)
				tb_PretestQs.Enabled = false;
			if (tb_ExamQs.DropDownItems.Count == 0)
				tb_ExamQs.Enabled = false;
        }
        //----------------------------------------------------------------------
        protected void LoadMenus(PolygraphDetail.TestItem inTestItem, EventHandler pt_handler, EventHandler exam_handler)
		{
			// Test items flagged eDontPostTest add none of their own questions, but their
			// sub-tests are still visited below.
			if((inTestItem.TestDefOptions & Tests.ETestDefOptions.eDontPostTest) == 0)
			{
				if (inTestItem.Questions != null)
				{
					foreach (PolygraphDetail.IQuestion iquest in inTestItem.Questions)
					{
						PolygraphDetail.Question quest = iquest as PolygraphDetail.Question;
						if ((quest != null) && !quest.Inactive)
						{
                            // A polygraph question goes into the exam menu only if it is one of
                            // the four types listed; other polygraph types appear in neither menu.
                            // Every non-polygraph question goes into the pretest menu.
                            if (Tests.IsPolygraphQuestion(quest.QuestionType))
							{
                                switch (quest.QuestionType)
								{
                                case Tests.EQuestionTypes.eExamSRelevant:
                                case Tests.EQuestionTypes.eExamRelevant:
                                case Tests.EQuestionTypes.eIrrelevant:
                                case Tests.EQuestionTypes.eExamControl:
                                    tb_ExamQs.DropDownItems.Add(new PKMenuItem(quest.QuestionKey, quest.FullQuestionText(mConnMgr, mLang, mTestItem, true), exam_handler));
									break;
								}
							}
							else
							{
                                tb_PretestQs.DropDownItems.Add(new PKMenuItem(quest.QuestionKey, quest.FullQuestionText(mConnMgr, mLang, mTestItem, true), pt_handler));
							}
						}
					}
				}
			}
			// Depth-first order: a test's own questions come first, then each sub-test in turn.
			// This menu order is the order that Next and Previous follow.
			if (inTestItem.SubTests != null)
			{
				foreach(PolygraphDetail.TestItem item in inTestItem.SubTests)
				{
					LoadMenus(item, pt_handler, exam_handler);
				}
			}
		}
		//------------------------------------------------------------------
		protected void SelectMenuItem(PrimaryKey inKey, ToolStripDropDownButton inMenu)
		{
			// Checks the item whose key matches inKey and unchecks all others. The checked item
			// marks the current question for DoNextQuestion and DoPreviousQuestion.
			foreach(PKMenuItem item in inMenu.DropDownItems)
			{
				item.Checked = item.Key == inKey;
			}
		}
		//------------------------------------------------------------------
		/// <summary>
		/// Load the specified question, saving any changes to the current question first
		/// </summary>
		protected void LoadQuestion(PrimaryKey inKey)
		{
			if ((mCurQuestion != null) && (mCurQuestion.QuestionKey == inKey))
			{
				// New question is the same as the old one
				return;
			}

			// The async save reads t_Comments before its first await, so it has the text before
			// the box is cleared below.
			Task t = SaveCurrentQuestion();

			l_Question.Text = "";
			t_Comments.Text = "";
			t_Response.Text = "";
			t_Pretest.Text  = "";
			t_ExamComments.Text	= "";
			lv_Answer.Items.Clear();

			SelectMenuItem(inKey, tb_PretestQs);
			SelectMenuItem(inKey, tb_ExamQs);

			// Waiting here keeps mCurQuestion unchanged until the save has assigned its
			// ResponseKey. Otherwise the key could land on the next question.
			t.Wait();

			LoadQuestion(inKey, mTestItem);
			// Filling the controls raises TextChanged and SelectedIndexChanged. Clearing the flag
			// afterward keeps a freshly loaded question from counting as edited.
			mDirty = false;
		}
		//------------------------------------------------------------------
		/// <returns>True if the question was found</returns>
		protected bool LoadQuestion(PrimaryKey inKey, PolygraphDetail.TestItem inTestItem)
		{
			// Walks the tree in the same order as the menu builder, and the first question with a
			// matching key wins.
			if ((inTestItem.TestDefOptions & Tests.ETestDefOptions.eDontPostTest) == 0)
			{
				if (inTestItem.Questions != null)
				{
					foreach(PolygraphDetail.IQuestion iquest in inTestItem.Questions)
					{
						PolygraphDetail.Question quest = iquest as PolygraphDetail.Question;
						if ((quest != null) && quest.QuestionKey == inKey)
						{
							mCurQuestion = quest as PolygraphDetail.Question;
                            // l_Question renders HTML, so CRLF line breaks become <br /> tags.
                            l_Question.Text = quest.FullQuestionText(mConnMgr, mLang, mTestItem, true).Replace("\r\n", "<br />");
							t_Comments.Text = quest.Posttest;
							// Puts the caret at the start with nothing selected.
							if (t_Comments.Text.Length > 0)
							{
								t_Comments.Select(0, 0);
							}
							t_Response.Text = quest.Response;
							t_Pretest.Text  = quest.Pretest;
							t_ExamComments.Text	= quest.Comments;
							lv_Answer.Items.Clear();
							if (quest.Answers != null)
							{
								PKListItem selItem = null;
								foreach(PolygraphDetail.Answer answer in quest.Answers)
								{
									string ansText = answer.AnswerForLang(mConnMgr, mLang);
									// For a numeric question, the chosen answer's label gets the
									// recorded value appended, e.g. "Yes [value shown by
									// Tests.Display]".
									if ((answer == quest.Answer) && (quest.QuestionType == Tests.EQuestionTypes.eNumeric))
									{
										ansText += " [" + Tests.Display(quest.UnitType, quest.Value, quest.Unit, quest.Units) + "]";
									}
									PKListItem item = new PKListItem(answer.Key, ansText);
									lv_Answer.Items.Add(item);
									if (answer == quest.Answer)
									{
										selItem = item;
									}
								}
								// The chosen answer is selected only after all items are added.
								if (selItem != null)
								{
									selItem.Selected = true;
								}
							}
							return true;
						}
					}
				}
			}
			// Returns on the first sub-test that holds the key, and false if no test in the tree
			// has it.
			if (inTestItem.SubTests != null)
			{
				foreach(PolygraphDetail.TestItem item in inTestItem.SubTests)
				{
					if(LoadQuestion(inKey, item))
						return true;
				}
			}
			return false;
		}
		//------------------------------------------------------------------
		/// <summary>
		/// If the question was changed, save the question
		/// </summary>
		protected async Task SaveCurrentQuestion()
		{
			if ((mCurQuestion == null) || !mDirty)
			{
				// No changes were made
				return;
			}

			mCurQuestion.Posttest = t_Comments.Text;
			// Cleared before the await, so edits made while the query runs count as a new change.
			mDirty = false;

			// With an existing response row, the statement is an UPDATE matched on the response
			// key. Otherwise it is an INSERT written in INSERT ... SET form.
			string statement = mCurQuestion.HasResponse ? "UPDATE " : "INSERT INTO ";
			statement += "testresponses SET Posttest=@Posttest, FK_TestSeries=@FK_TestSeries, FK_TestResults=@FK_TestResults, FK_TestQuestions=@FK_TestQuestions";
			if (mCurQuestion.HasResponse)
			{
				statement += " WHERE " + PrimaryKey.WhereClause;
			}
			NonQuery q = new NonQuery(mConnMgr, statement);
			if (mCurQuestion.HasResponse)
			{
				mCurQuestion.ResponseKey.AddWhereParms(q);
			}
			q.AddInputParameter("@FK_TestQuestions", mCurQuestion.QuestionKey);
			q.AddInputParameter("@FK_TestSeries", mCurQuestion.TestItem.Key);
			q.AddInputParameter("@FK_TestResults", mCurQuestion.TestItem.ResultKey);
			q.AddInputParameter("@PostTest", mCurQuestion.Posttest);
			// The existing response key is passed in, and the result becomes the question's
			// ResponseKey, so the next save of this question takes the UPDATE branch.
			mCurQuestion.ResponseKey = await q.RunAsync(mCurQuestion.ResponseKey);
			q.Close();
		}
		//------------------------------------------------------------------
		protected void ShowPretestQuestions(PrimaryKey inKey)
		{
			// Returns early when the set is already active, so clicking the active drop-down
			// doesn't jump back to its first question.
			if (mActiveSet == EQuestionSet.ePreTest)
			{
				return;
			}
			mActiveSet = EQuestionSet.ePreTest;
			if (inKey == null)
			{
				// A null key means the first item in the menu, so the menu must not be empty.
				inKey = ((PKMenuItem)tb_PretestQs.DropDownItems[0]).Key;
			}
			LoadQuestion(inKey);
		}
		//------------------------------------------------------------------
		protected void ShowExamQuestions(PrimaryKey inKey)
		{
			if (mActiveSet == EQuestionSet.eExam)
			{
				return;
			}
			mActiveSet = EQuestionSet.eExam;
			if (inKey == null)
			{
				inKey = ((PKMenuItem)tb_ExamQs.DropDownItems[0]).Key;
			}
			LoadQuestion(inKey);
		}
		//------------------------------------------------------------------
		/// <returns>The toolbar button corresponding to the current question set</returns>
		private ToolStripDropDownButton CurMenuButton()
		{
			// Returns null while the form is still in eSetup.
			if (mActiveSet == EQuestionSet.ePreTest)
			{
				return	tb_PretestQs;
			}
			else if (mActiveSet == EQuestionSet.eExam)
			{
				return	tb_ExamQs;
			}
			return	null;
		}
		//------------------------------------------------------------------
		protected void DoNextQuestion()
		{
			// Walks the items in menu order and loads the first item after the checked one. With
			// items A, B and C: if B is checked, C is loaded. If C is checked, or nothing is, the
			// loop ends and the last-question message is shown.
			ToolStripDropDownButton button = CurMenuButton();
			bool getNext = false;
			foreach(PKMenuItem item in button.DropDownItems)
			{
				if (item.Checked)
				{
					getNext = true;
				}
				else if (getNext)
				{
					LoadQuestion(item.Key);
					return;
				}
			}
			MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_LastQ);
		}
		//------------------------------------------------------------------
		protected void DoPreviousQuestion()
		{
			// With items A, B and C: if B is checked, A is loaded. If A is checked, the
			// first-question message is shown. If nothing is checked, nothing happens.
			ToolStripDropDownButton button = CurMenuButton();
			PKMenuItem prev = null;
			foreach(PKMenuItem item in button.DropDownItems)
			{
				if (item.Checked)
				{
					if (prev == null)
					{
						MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_FirstQ);
						return;
					}
					LoadQuestion(prev.Key);
					return;
				}
				prev = item;
			}
		}
		//------------------------------------------------------------------
		protected void DoComplete()
		{
			// The save starts before the confirmation prompt. Answering No returns without waiting
			// for it.
			Task t = SaveCurrentQuestion();

			if (MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_CompletePostTest, HQ.Polygraphs.PolygraphsLocalization.s_CompletePostTestTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			{
				return;
			}
			t.Wait();

			// The flag is ORed into the existing lock status, and the whole status is written to
			// testseries.Locked as an int.
			mTestItem.Status |= Tests.ELockStatus.ePostTestComplete;
			string statement = "UPDATE testseries SET Locked=@Locked WHERE " + PrimaryKey.WhereClause;
			NonQuery q = new NonQuery(mConnMgr, statement);
			mTestItem.Key.AddWhereParms(q);
			q.AddInputParameter("@Locked", (int)mTestItem.Status);
			q.Run();
			q.Close();

			HQ.ActionSys.Event e = new HQ.ActionSys.Event(Tests.ETestEvents.ePosttestComplete, mTestItem.Key);
			e.Save(mConnMgr);

			// Closing runs PretestInterview_Closing, which skips its confirmation because the
			// complete flag is now set.
			this.Close();
		}

        //----------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //----------------------------------------------------------------------
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PosttestInterview));
            this.toolBar1 = new System.Windows.Forms.ToolStrip();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tb_EnablePreQs = new System.Windows.Forms.ToolStripButton();
            this.tb_PretestQs = new System.Windows.Forms.ToolStripDropDownButton();
            this.tb_EnableExamQs = new System.Windows.Forms.ToolStripButton();
            this.tb_ExamQs = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tb_PrevQ = new System.Windows.Forms.ToolStripButton();
            this.tb_NextQ = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tb_Complete = new System.Windows.Forms.ToolStripButton();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.t_Comments = new System.Windows.Forms.TextBox();
            this.lv_Answer = new System.Windows.Forms.ListView();
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.t_Response = new System.Windows.Forms.TextBox();
            this.l_PretestAnswerWarning = new System.Windows.Forms.Label();
            this.t_Pretest = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.t_ExamComments = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.l_Question = new TheArtOfDev.HtmlRenderer.WinForms.HtmlPanel();
            this.tb_AIHelper = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolBar1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolBar1
            // 
            this.toolBar1.ImageList = this.imageList1;
            this.toolBar1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tb_EnablePreQs,
            this.tb_PretestQs,
            this.tb_EnableExamQs,
            this.tb_ExamQs,
            this.toolStripSeparator2,
            this.tb_PrevQ,
            this.tb_NextQ,
            this.toolStripSeparator3,
            this.tb_AIHelper,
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
            this.imageList1.Images.SetKeyName(3, "");
            this.imageList1.Images.SetKeyName(4, "");
            // 
            // tb_EnablePreQs
            // 
            resources.ApplyResources(this.tb_EnablePreQs, "tb_EnablePreQs");
            this.tb_EnablePreQs.Name = "tb_EnablePreQs";
            this.tb_EnablePreQs.Click += new System.EventHandler(this.tb_EnablePreQs_Click);
            // 
            // tb_PretestQs
            // 
            resources.ApplyResources(this.tb_PretestQs, "tb_PretestQs");
            this.tb_PretestQs.Name = "tb_PretestQs";
            // 
            // tb_EnableExamQs
            // 
            resources.ApplyResources(this.tb_EnableExamQs, "tb_EnableExamQs");
            this.tb_EnableExamQs.Name = "tb_EnableExamQs";
            this.tb_EnableExamQs.Click += new System.EventHandler(this.tb_EnableExamQs_Click);
            // 
            // tb_ExamQs
            // 
            resources.ApplyResources(this.tb_ExamQs, "tb_ExamQs");
            this.tb_ExamQs.Name = "tb_ExamQs";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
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
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // tb_Complete
            // 
            resources.ApplyResources(this.tb_Complete, "tb_Complete");
            this.tb_Complete.Name = "tb_Complete";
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
            this.t_Comments.AcceptsReturn = true;
            this.t_Comments.AcceptsTab = true;
            resources.ApplyResources(this.t_Comments, "t_Comments");
            this.t_Comments.Name = "t_Comments";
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
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // t_Response
            // 
            this.t_Response.AcceptsReturn = true;
            this.t_Response.AcceptsTab = true;
            resources.ApplyResources(this.t_Response, "t_Response");
            this.t_Response.Name = "t_Response";
            this.t_Response.ReadOnly = true;
            // 
            // l_PretestAnswerWarning
            // 
            resources.ApplyResources(this.l_PretestAnswerWarning, "l_PretestAnswerWarning");
            this.l_PretestAnswerWarning.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.l_PretestAnswerWarning.Name = "l_PretestAnswerWarning";
            // 
            // t_Pretest
            // 
            this.t_Pretest.AcceptsReturn = true;
            this.t_Pretest.AcceptsTab = true;
            resources.ApplyResources(this.t_Pretest, "t_Pretest");
            this.t_Pretest.Name = "t_Pretest";
            this.t_Pretest.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // t_ExamComments
            // 
            this.t_ExamComments.AcceptsReturn = true;
            this.t_ExamComments.AcceptsTab = true;
            resources.ApplyResources(this.t_ExamComments, "t_ExamComments");
            this.t_ExamComments.Name = "t_ExamComments";
            this.t_ExamComments.ReadOnly = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // l_Question
            // 
            resources.ApplyResources(this.l_Question, "l_Question");
            this.l_Question.BackColor = System.Drawing.SystemColors.Control;
            this.l_Question.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.l_Question.ForeColor = System.Drawing.SystemColors.ControlText;
            this.l_Question.Name = "l_Question";
            // 
            // tb_AIHelper
            // 
            resources.ApplyResources(this.tb_AIHelper, "tb_AIHelper");
            this.tb_AIHelper.Name = "tb_AIHelper";
            this.tb_AIHelper.Click += new System.EventHandler(this.tb_AIHelper_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // PosttestInterview
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.t_ExamComments);
            this.Controls.Add(this.t_Pretest);
            this.Controls.Add(this.t_Response);
            this.Controls.Add(this.t_Comments);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.l_PretestAnswerWarning);
            this.Controls.Add(this.lv_Answer);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.l_Question);
            this.Name = "PosttestInterview";
            this.ShowInTaskbar = false;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.PretestInterview_Closing);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PosttestInterview_FormClosing);
            this.Load += new System.EventHandler(this.PosttestInterview_Load);
            this.toolBar1.ResumeLayout(false);
            this.toolBar1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        //----------------------------------------------------------------------
        #endregion

        //----------------------------------------------------------------------
        private void PretestInterview_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Answering No cancels the close and returns without waiting for the save that has
			// already started.
			Task t = SaveCurrentQuestion();

			if ((mTestItem.Status & Tests.ELockStatus.ePostTestComplete) == 0)
			{
				if (MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_ClosePostTest, HQ.Polygraphs.PolygraphsLocalization.s_ClosePostTestTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					e.Cancel = true;
					return;
				}
			}
			t.Wait();

			Tests.Log(mConnMgr, Tests.ETestLogging.eEndPostTest, mTestItem.Key);

			// Clears the test item's reference to this form.
			mTestItem.PosttestInterview	 = null;
        }
		//----------------------------------------------------------------------
		private void toolBar1_ButtonClick(object sender, ToolStripItemClickedEventArgs e)
		{
			if (e.ClickedItem == tb_PretestQs)
			{
				ShowPretestQuestions(null);
			}
			else if (e.ClickedItem == tb_ExamQs)
			{
				ShowExamQuestions(null);
			}
			else if (e.ClickedItem == tb_NextQ)
			{
				DoNextQuestion();
			}
			else if (e.ClickedItem == tb_PrevQ)
			{
				DoPreviousQuestion();
			}
			else if (e.ClickedItem == tb_Complete)
			{
				DoComplete();
			}
		}
		//----------------------------------------------------------------------
		private void PosttestInterview_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Refreshes the managing window's statistics and closes any open follow-up window
			// along with this form.
			if (mTestItem.ManageExamWindow != null)
			{
				mTestItem.ManageExamWindow.UpdateTestStats();
			}

			if (mFollowUpForm != null && !mFollowUpForm.IsDisposed)
			{
				mFollowUpForm.Close();
				mFollowUpForm = null;
			}
		}

        //----------------------------------------------------------------------
        private void tb_EnableExamQs_Click(object sender, EventArgs e)
        {
			// Only one question drop-down is visible at a time, paired with the enable button for
			// the other set.
			if (mActiveSet == EQuestionSet.eExam)
			{
				return;
			}
			tb_EnableExamQs.Visible = false;
			tb_ExamQs.Visible = true;
			tb_PretestQs.Visible = false;
			tb_EnablePreQs.Visible = true;
			ShowExamQuestions(null);
        }

		//----------------------------------------------------------------------
		private void tb_EnablePreQs_Click(object sender, EventArgs e)
		{
			if (mActiveSet == EQuestionSet.ePreTest)
			{
				return;
			}
			tb_ExamQs.Visible = false;
			tb_EnableExamQs.Visible = true;
			tb_EnablePreQs.Visible = false;
			tb_PretestQs.Visible = true;
			ShowPretestQuestions(null);
		}
		//----------------------------------------------------------------------
		private async void tb_AIHelper_Click(object sender, EventArgs e)
		{
			// A follow-up window that is still open is brought to the front instead of being
			// created again.
			if (mFollowUpForm != null && !mFollowUpForm.IsDisposed)
			{
				mFollowUpForm.BringToFront();
				return;
			}
			mFollowUpForm = new Polygraphs.PostTestFollowUp(mConnMgr, mTestItem, "Post-test Follow-up");
			// When the window closes, its Result is kept in mFollowupText for the next time it
			// opens.
			mFollowUpForm.FormClosed += (s, args) =>
			{
				mFollowupText = mFollowUpForm.Result;
				mFollowUpForm = null;
			};
			mFollowUpForm.Show();
			// If a previous result exists, it is shown in the new window and the prompt is not
			// processed again.
			if (mFollowupText != null)
			{
				mFollowUpForm.Result = mFollowupText;
				return;
			}
			var prompt = "An examinee was tested using a polygraph based on the below pre-test questionnaire." +
						 "The examinee was found to be deceptive on the listed relevant questions." +
						 "Generate a list of follow-up questions for the examiner to ask during the post-test interview.";
			// Process receives the eExamRelevant question type together with the fixed prompt
			// text.
			await mFollowUpForm.Process(Tests.EQuestionTypes.eExamRelevant, prompt);
		}
	}
}
