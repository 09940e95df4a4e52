/*
 * A WinForms user control shows and edits one test type's result row: a label, an answer picker, a
 * comments box and several buttons. The constructor builds the Answer list from passed-in or
 * queried answer rows, picks an initial answer (saved result, criteria evaluation, or a default
 * can-process answer), fills the picker and locks the row when that answer is found. Every
 * selection change goes through SelectAnswer, which recolours the row and may push a dependent
 * answer into another panel found through the parent EditTest. mLoading suppresses change tracking
 * and dependency processing during setup. Save then writes an insert or update to testresults
 * through the caller's NonQuery.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace HQ
{
	public class TestResultPanel : UserControl
	{
		/// <summary>
		/// One selectable answer, built from a testanswers row left-joined with its dependency.
		/// When this answer is selected, ProcessAnswerDeps selects TargetAnswer in another panel,
		/// but only if that panel already shows RequiredAnswer when RequiredAnswer is set.
		/// </summary>
		public class Answer
		{
			public PrimaryKey Key { get; set; }
			public string Descr { get; set; }
			public Tests.EFailureCode? Failure { get; set; }
			public bool Default { get; set; }
			public bool Deprecated { get; set; }
			public float? MinScore { get; set; }
			public float? MaxScore { get; set; }
			public PrimaryKey TargetAnswer { get; set; }
			public PrimaryKey RequiredAnswer { get; set; }
		}

		/// <summary>
		/// Derived from the selected answer's Failure code by ResultType.
		/// </summary>
		public enum EResultType
		{
			eNotSet,
			ePass,
			eFail,
			eNA,
			eIndeterminate
		}

		private ConnMgr mConnMgr = null;
		private PrimaryKey mKey = null;
		/// <summary>
		/// While true, the Changed setter ignores writes, ProcessAnswerDeps returns early and the
		/// event handlers do not mark the row changed.
		/// </summary>
		private bool mLoading = false;
		/// <summary>
		/// Save skips an already stored row unless this is set; the constructor sets it directly
		/// when it picks an answer automatically, so that pick gets written.
		/// </summary>
		private bool mChanged = false;
		private PrimaryKey mTestTypeKey = null;

		/// <summary>
		/// True only with exactly two answers and no SDN. mAnswers[0] and [1] then map to
		/// rb_Option1 and rb_Option2; otherwise the combo index equals the mAnswers index.
		/// </summary>
		private bool mUsingRadioButtons = false;

		private EditTest mParent = null;
		private bool mUseSDN = false;

		/// <summary>
		/// While locked, the answer controls are disabled and the first b_Clear click only unlocks.
		/// </summary>
		private bool mLocked = false;
		/// <summary>
		/// Read from the saved result; ProcessAnswerDeps uses it to prefer the newest of several
		/// panels.
		/// </summary>
		DateTime? mTestDate = null;

		private List<Answer> mAnswers = null;
		private System.Windows.Forms.Label l_TestType;
		private System.Windows.Forms.ComboBox cb_Result;
		private System.Windows.Forms.TextBox tb_Comments;
		private System.Windows.Forms.RadioButton rb_Option1;
		private System.Windows.Forms.RadioButton rb_Option2;
		private System.Windows.Forms.Button b_Clear;
		private System.Windows.Forms.LinkLabel ll_More;
		private Button b_SDN;
		private Button b_Detail;
		private System.Windows.Forms.ImageList imageList1;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// inAnswers may be null, in which case the answers are queried here. inResults supplies
		/// the key, answer and comments only when inTestSeriesKey is non-null, but its TestDate is
		/// read regardless.
		/// </summary>
		public TestResultPanel(ConnMgr inConnMgr, DataRow inRow, DataTable inAnswers, DataRow inResults, PrimaryKey inTestSeriesKey, EditTest inParent)
		{
			InitializeComponent();

			cb_Result.DropDown += new EventHandler(cb_Result_DropDown);
			cb_Result.DropDownClosed += new EventHandler(cb_Result_DropDownClosed);

			mConnMgr = inConnMgr;
			mParent = inParent;
			l_TestType.Text = inRow["Name"] as string;
			mTestTypeKey = new PrimaryKey(inRow);
			mUseSDN = Query.ExtractBool(inRow, "UseSDN", false);
			if ((inResults != null) && (!inResults.IsNull("TestDate")))
				mTestDate = (DateTime)inResults["TestDate"];
			b_SDN.Visible = mUseSDN;

			// Queried answers come back sorted by Descr, which fixes the picker order.
			if (inAnswers == null) 
			{
				string sql = @"SELECT testanswers.*,FK_TargetAnswer, FK_RequiredAnswer FROM testanswers LEFT JOIN testanswerdeps ON testanswers.PK_Index=testanswerdeps.FK_SourceAnswer WHERE FK_TestTypes=@FK_TestTypes ORDER BY Descr";
				Query inAnswersQuery = new Query(mConnMgr, sql, "testanswers", false);
				mTestTypeKey.AddWhereParms(inAnswersQuery, "@FK_TestTypes");
				inAnswers = inAnswersQuery.Run();
				inAnswersQuery.Close();
			}

			mAnswers = new List<Answer>(inAnswers.Rows.Count);
			foreach(DataRow row in inAnswers.Rows)
			{
				// Rows for other test types are skipped, so one answers table can be shared by
				// several panels.
				if (mTestTypeKey == (long)row["FK_TestTypes"])
				{
					Answer ans = new Answer();
					ans.Key = new PrimaryKey(row);
					ans.Descr = row["Descr"] as string;
					ans.Default = Query.ExtractBool(row, "Default", false);
					ans.Deprecated = Query.ExtractBool(row, "Deprecated", false);
					// Failure is stored as a byte and cast to the enum.
					if (row.IsNull("Failure") == false)
						ans.Failure = (Tests.EFailureCode?)((byte)row["Failure"]);
					if (row.IsNull("MinScore") == false)
						ans.MinScore = (float)row["MinScore"];
					if (row.IsNull("MaxScore") == false)
						ans.MaxScore = (float)row["MaxScore"];
					if (row.IsNull("FK_TargetAnswer") == false)
						ans.TargetAnswer = new PrimaryKey(row, "FK_TargetAnswer");
					if (row.IsNull("FK_RequiredAnswer") == false)
						ans.RequiredAnswer = new PrimaryKey(row, "FK_RequiredAnswer");
					mAnswers.Add(ans);
				}
			}

			PrimaryKey previouslySelectedAnswer = null;
			if (inTestSeriesKey != null)
			{
				if (inResults != null)
				{
					// A non-null mKey marks an existing stored result; while it stays null, Save
					// inserts.
					mKey = new PrimaryKey(inResults);
					if (inResults.IsNull("FK_TestAnswers") == false)
						previouslySelectedAnswer = new PrimaryKey(inResults, "FK_TestAnswers");
					// Guarded so the TextChanged handler does not mark the row changed.
					mLoading = true;
					tb_Comments.Text = inResults["Comments"] as string;
					mLoading = false;
				}
			}

			// Detail is shown only without SDN and with a nonzero Type, and stays disabled until
			// the result has a stored key.
			b_Detail.Visible = ((b_SDN.Visible == false) && ((long)inRow["Type"] != 0));
			if (mKey == null)
				b_Detail.Enabled = false;

			// Load previously selected result
			mLoading = true;
			mChanged = false;

			PrimaryKey criteriaKey = inRow.IsNull("FK_Criteria") == true ? null : new PrimaryKey(inRow, "FK_Criteria");
			
			// Criteria are evaluated only when there is no saved answer and a criteria key, a
			// parent and a parent employee all exist.
			if ((previouslySelectedAnswer == null)
				&& (criteriaKey != null)
				&& (mParent != null)
				&& (mParent.EmployeeKey != null)
			) {
				bool evaltest = HQ.CriteriaSys.Criteria.Evaluate(inConnMgr, criteriaKey, mParent.EmployeeKey, new HQ.CriteriaSys.EvalLog(HQ.CriteriaSys.EvalLog.ELogType.eNone));

				foreach (Answer a in mAnswers) {
					// A passing evaluation picks non-failure answers, a failing one picks failure
					// answers. The first match is taken, and any later matching Default answer
					// replaces it. Example: evaltest true with [A pass, B fail default, C pass
					// default] gives A first, skips B, then C replaces A.
					if (IsFailure(a.Failure) != evaltest) {
						if ((previouslySelectedAnswer == null)
							|| (a.Default == true)
						) {
							previouslySelectedAnswer = a.Key;
							mChanged = true;
						}
					}
				}
			}

			// Fallback: the first Default answer whose code is eCanProcess.
			if (previouslySelectedAnswer == null) {
				foreach (Answer a in mAnswers) {
					if (a.Default == true) {
						if (a.Failure != null) {
							if (a.Failure == Tests.EFailureCode.eCanProcess) {
								previouslySelectedAnswer = a.Key;
								mChanged = true;
								break; // Found it.
							}
						}
					}
				}
			}

			// SDN rows always use the combo, which EditSDN relies on.
			mUsingRadioButtons = ((this.mAnswers.Count == 2) && (!mUseSDN));
			
			// Must follow the mUsingRadioButtons decision, since PopulateAnswers fills only the
			// chosen control.
			PopulateAnswers();

			// Any found initial answer locks the row; image 2 is the "lock.png" entry. Because
			// mLoading is still true here, no dependencies are processed.
			if (SelectAnswer(previouslySelectedAnswer)) {
				mLocked = true;
				b_Clear.ImageIndex = 2;
				rb_Option1.Enabled = !mLocked;
				rb_Option2.Enabled = !mLocked;
				cb_Result.Enabled = !mLocked;
				ll_More.Enabled = !mLocked;
			}

			mLoading = false;
		}

		/// <summary>
		/// Radio mode hides the combo and colours failure answers red. Combo mode appends the score
		/// range: max only 5 gives "Descr (&lt;=5)", min only 5 gives "Descr (&gt;5)", min 5 and
		/// max 10 give "Descr (5-10)". Items are added in mAnswers order, so combo indexes match
		/// list indexes.
		/// </summary>
		private void PopulateAnswers()
		{
			if (mUsingRadioButtons)
			{
				Answer ans = mAnswers[0];
				cb_Result.Visible = false;
				rb_Option1.Text = ans.Descr;
				rb_Option1.ForeColor = (IsFailure(ans.Failure) == true) ? Color.Red : Color.Black;

				ans = mAnswers[1];
				rb_Option2.Text = ans.Descr;
				rb_Option2.ForeColor = (IsFailure(ans.Failure) == true) ? Color.Red : Color.Black;
			}
			else
			{
				rb_Option1.Visible = false;
				rb_Option2.Visible = false;

				int index = 0;
				foreach (Answer ans in mAnswers) 
				{
					string descr = ans.Descr;
					float? min = ans.MinScore;
					float? max = ans.MaxScore;
					if ((min == null) && (max != null))
						descr = String.Format("{0} (<={1})",descr,max.Value);
					else if ((min != null) && (max == null))
						descr = String.Format("{0} (>{1})",descr,min.Value);
					else if ((min != null) && (max != null))
						descr = String.Format("{0} ({1}-{2})",descr,min.Value,max.Value);
					
					PKListItem item = new PKListItem(ans.Key, descr);
					cb_Result.Items.Add(item);
					++index;
				}
			}
		}

		public DateTime? TestDate
		{
			get
			{
				return mTestDate;
			}
		}

		public List<Answer> Answers
		{
			get{return mAnswers;}
		}

		/// <summary>
		/// Returns whether the key matched an answer. A null key clears both radios, but in combo
		/// mode it matches nothing and leaves the current selection as it was. The row is always
		/// recoloured, and a matched answer with a TargetAnswer is passed on to ProcessAnswerDeps.
		/// </summary>
		public bool SelectAnswer(PrimaryKey answerkey)
		{
			bool found = false;
			Answer found_ans = null;

			if (mUsingRadioButtons)
			{
				if (answerkey == null)
				{
					rb_Option1.Checked = rb_Option2.Checked = false;
				}
				else
				{
					Answer ans = this.mAnswers[0];
					if (answerkey == ans.Key)
					{
						found_ans = ans;
						found = true;
						rb_Option1.Checked = true;
					}
				
					ans = mAnswers[1];
					if (answerkey == ans.Key)
					{
						found_ans = ans;
						found = true;
						rb_Option2.Checked = true;
					}
				}
			}
			else
			{
				int index = 0;
				foreach (Answer ans in mAnswers) 
				{
					if ((answerkey != null) && (answerkey == ans.Key))
					{
						found_ans = ans;
						found = true;
						cb_Result.SelectedIndex = index;
						break;
					}
					++index;
				}
			}

			SetupResultColor();

			if ((found == true) && (found_ans != null) && (found_ans.TargetAnswer != null)) { // Process answer dep
				ProcessAnswerDeps(found_ans);
			}
			return found;
		}

		/// <summary>
		/// Null when nothing is chosen; otherwise read from the active control by position.
		/// </summary>
		public Answer SelectedAnswer
		{
			get
			{
				if (mUsingRadioButtons)
				{
					if (rb_Option1.Checked)
					{
						return mAnswers[0];
					}
					else if (rb_Option2.Checked)
					{
						return mAnswers[1];
					}
					return null;
				}

				if (cb_Result.SelectedIndex == -1)
					return null;
				else
					return mAnswers[cb_Result.SelectedIndex];
			}
		}

		/// <summary>
		/// Finds the panels holding the target answer through the parent and keeps the one with the
		/// latest TestDate. Comparisons involving a null date are false, so a null-dated panel
		/// never replaces the current pick, and a null-dated current pick is never replaced.
		/// </summary>
		private void ProcessAnswerDeps(Answer inAnswer)
		{
			if (mLoading)
				return;
			if (inAnswer.TargetAnswer == null)
				return;
			if (mParent == null)
				return;

			List<TestResultPanel> results = mParent.FindTestResultPanelsForAnswer(inAnswer.TargetAnswer);
			if (results.Count == 0)
				return;

			TestResultPanel result = results[0];
			for (int i = 1; i < results.Count; ++i) 
			{
				TestResultPanel r = results[i];
				if ((r.TestDate > result.TestDate) == true)
					result = r;

			}

			// The gate checks what the target panel currently shows, so earlier dependency
			// selections can enable later ones.
			if (inAnswer.RequiredAnswer != null)
			{
				// Do not select answer unless the required answer was selected in the dependency resolution process
				if ((result.SelectedAnswer == null) || (result.SelectedAnswer.Key != inAnswer.RequiredAnswer))
					return;
			}

			// This can cascade: the target panel runs its own dependency processing.
			result.SelectAnswer(inAnswer.TargetAnswer);
		}

		/// <summary>
		/// Only eFail counts as failure; null and every other code return false.
		/// </summary>
		private bool IsFailure(Tests.EFailureCode? inCode)
		{
			if (inCode == null)
				return false;
			switch (inCode.Value) 
			{
				case Tests.EFailureCode.eCanProcess:
				case Tests.EFailureCode.ePass:
				case Tests.EFailureCode.eNotApplicable:
					return false;
				case Tests.EFailureCode.eFail:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Writes are ignored while loading. Otherwise the parent is notified through
		/// mParent.ChildResultChanged, so a parent must be set whenever this setter runs outside
		/// loading.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Changed
		{
			get
			{
				return mChanged;
			}
			set
			{
				if (mLoading)
					return;
				mChanged = value;
				mParent.ChildResultChanged();
			}
		}

		/// <summary>
		/// Null until the row is stored; Save assigns the value returned by nq.Run.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PrimaryKey Key
		{
			get{return mKey;}
			set{mKey = value;}
		}

		public bool Passed
		{
			get
			{
				if (this.ResultType == TestResultPanel.EResultType.ePass) return true;
				return false;
			}
		}

		public bool Failed
		{
			get
			{
				if (this.ResultType == TestResultPanel.EResultType.eFail) return true;
				return false;
			}
		}

		/// <summary>
		/// False both when nothing is chosen and when the chosen answer has a null or unmapped
		/// Failure code.
		/// </summary>
		public bool AnswerSet
		{
			get
			{
				if (ResultType == EResultType.eNotSet) return false;
				return true;
			}
		}

		/// <summary>
		/// In radio mode, if both radios were checked, the later test makes option 2 win.
		/// </summary>
		public EResultType ResultType
		{
			get
			{
				int ind = -1;
				if (this.mUsingRadioButtons)
				{
					if (this.rb_Option1.Checked) ind = 0;
					if (this.rb_Option2.Checked) ind = 1;
				}
				else
				{
					ind = this.cb_Result.SelectedIndex;
				}

				if (ind < 0) 
					return EResultType.eNotSet;
				
				if (mAnswers[ind].Failure == null) 
					return EResultType.eNotSet;

				switch (mAnswers[ind].Failure.Value)
				{
					case Tests.EFailureCode.ePass : return EResultType.ePass;
					case Tests.EFailureCode.eFail : return EResultType.eFail;
					case Tests.EFailureCode.eNotApplicable : return EResultType.eNA;
					case Tests.EFailureCode.eCanProcess : return EResultType.eIndeterminate;
					default: return EResultType.eNotSet;
				}

			}
		}

		/// <summary>
		/// Passing means any non-failure code, so N/A and can-process answers also qualify. The
		/// first qualifying answer is selected, and a later qualifying Default answer replaces it
		/// and ends the search. Example: Pass = true with [A pass, B fail, C pass default] selects
		/// A, skips B, then selects C and returns.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Pass
		{
			get
			{
				return (ResultType == EResultType.ePass);
			}
			set
			{
				if (mUsingRadioButtons) 
				{
					rb_Option1.Checked = false;
					rb_Option2.Checked = false;
				} 
				else 
					cb_Result.SelectedItem = -1;
				int index = 0;
				bool set = false;
				foreach (Answer ans in mAnswers) 
				{
					if (IsFailure(ans.Failure) == (value==false))
					{
						bool selectMe = ans.Default;
						if ((set == true) && (selectMe == false))
						{ // Once we have a working pass or fail, don't change it if the next entry is not default
							++index;
							continue; // Move to the next entry.
						}
						if (mUsingRadioButtons) 
						{
							if (index == 0) rb_Option1.Checked = true;
							if (index == 1) rb_Option2.Checked = true;
						} 
						else 
							cb_Result.SelectedIndex = index;
						if (selectMe)
							return ;
						set = true;
					}
					++index;
				}
			}
		}

		/// <summary>
		/// Implemented through Pass, so the same first-or-default rule applies to failure answers.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Fail
		{
			get
			{
				return (ResultType == EResultType.eFail);
				
			}
			set
			{
				Pass = !value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestResultPanel));
			l_TestType = new System.Windows.Forms.Label();
			cb_Result = new System.Windows.Forms.ComboBox();
			tb_Comments = new System.Windows.Forms.TextBox();
			rb_Option1 = new System.Windows.Forms.RadioButton();
			rb_Option2 = new System.Windows.Forms.RadioButton();
			b_Clear = new System.Windows.Forms.Button();
			imageList1 = new System.Windows.Forms.ImageList(components);
			ll_More = new System.Windows.Forms.LinkLabel();
			b_SDN = new System.Windows.Forms.Button();
			b_Detail = new System.Windows.Forms.Button();
			SuspendLayout();
			// 
			// l_TestType
			// 
			l_TestType.Location = new System.Drawing.Point(8, 0);
			l_TestType.Name = "l_TestType";
			l_TestType.Size = new System.Drawing.Size(184, 23);
			l_TestType.TabIndex = 3;
			l_TestType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			l_TestType.DoubleClick += new System.EventHandler(this.l_TestType_DoubleClick);
			// 
			// cb_Result
			// 
			cb_Result.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cb_Result.Location = new System.Drawing.Point(192, 0);
			cb_Result.MaxDropDownItems = 20;
			cb_Result.Name = "cb_Result";
			cb_Result.Size = new System.Drawing.Size(168, 21);
			cb_Result.TabIndex = 4;
			cb_Result.SelectedIndexChanged += new System.EventHandler(this.cb_Result_SelectedIndexChanged);
			// 
			// tb_Comments
			// 
			tb_Comments.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			tb_Comments.Location = new System.Drawing.Point(400, 2);
			tb_Comments.Name = "tb_Comments";
			tb_Comments.Size = new System.Drawing.Size(145, 20);
			tb_Comments.TabIndex = 6;
			tb_Comments.TextChanged += new System.EventHandler(this.tb_Comments_TextChanged);
			// 
			// rb_Option1
			// 
			rb_Option1.Location = new System.Drawing.Point(192, 0);
			rb_Option1.Name = "rb_Option1";
			rb_Option1.Size = new System.Drawing.Size(96, 24);
			rb_Option1.TabIndex = 7;
			rb_Option1.Text = "radioButton1";
			rb_Option1.CheckedChanged += new System.EventHandler(this.rb_Option1_CheckedChanged);
			// 
			// rb_Option2
			// 
			rb_Option2.Location = new System.Drawing.Point(288, 0);
			rb_Option2.Name = "rb_Option2";
			rb_Option2.Size = new System.Drawing.Size(96, 24);
			rb_Option2.TabIndex = 8;
			rb_Option2.Text = "radioButton2";
			rb_Option2.CheckedChanged += new System.EventHandler(this.rb_Option2_CheckedChanged);
			// 
			// b_Clear
			// 
			b_Clear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			b_Clear.ImageIndex = 0;
			b_Clear.ImageList = imageList1;
			b_Clear.Location = new System.Drawing.Point(377, 3);
			b_Clear.Name = "b_Clear";
			b_Clear.Size = new System.Drawing.Size(19, 19);
			b_Clear.TabIndex = 9;
			b_Clear.UseVisualStyleBackColor = true;
			b_Clear.Click += new System.EventHandler(this.b_Clear_Click);
			// 
			// imageList1
			// 
			imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			imageList1.TransparentColor = System.Drawing.Color.Transparent;
			imageList1.Images.SetKeyName(0, "delete.png");
			imageList1.Images.SetKeyName(1, "unlock.png");
			imageList1.Images.SetKeyName(2, "lock.png");
			// 
			// ll_More
			// 
			ll_More.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			ll_More.AutoSize = true;
			ll_More.Location = new System.Drawing.Point(547, 4);
			ll_More.Name = "ll_More";
			ll_More.Size = new System.Drawing.Size(13, 13);
			ll_More.TabIndex = 10;
			ll_More.TabStop = true;
			ll_More.Text = "?";
			ll_More.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ll_More_LinkClicked);
			// 
			// b_SDN
			// 
			b_SDN.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			b_SDN.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			b_SDN.Location = new System.Drawing.Point(154, 3);
			b_SDN.Name = "b_SDN";
			b_SDN.Size = new System.Drawing.Size(32, 19);
			b_SDN.TabIndex = 11;
			b_SDN.Text = "SDN";
			b_SDN.UseVisualStyleBackColor = true;
			b_SDN.Click += new System.EventHandler(this.b_SDN_Click);
			// 
			// b_Detail
			// 
			b_Detail.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			b_Detail.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			b_Detail.Location = new System.Drawing.Point(145, 3);
			b_Detail.Name = "b_Detail";
			b_Detail.Size = new System.Drawing.Size(41, 19);
			b_Detail.TabIndex = 12;
			b_Detail.Text = "Detail";
			b_Detail.UseVisualStyleBackColor = true;
			b_Detail.Click += new System.EventHandler(this.b_Detail_Click);
			// 
			// TestResultPanel
			// 
			Controls.Add(b_Detail);
			Controls.Add(b_SDN);
			Controls.Add(ll_More);
			Controls.Add(b_Clear);
			Controls.Add(rb_Option2);
			Controls.Add(rb_Option1);
			Controls.Add(tb_Comments);
			Controls.Add(cb_Result);
			Controls.Add(l_TestType);
			Name = "TestResultPanel";
			Size = new System.Drawing.Size(560, 24);
			ResumeLayout(false);
			PerformLayout();

		}
		#endregion

		/// <summary>
		/// The list is shown in black while open; DropDownClosed restores the colour of the
		/// selection.
		/// </summary>
		private void cb_Result_DropDown(object sender, EventArgs e)
		{
			this.cb_Result.ForeColor = Color.Black;
		}

		private void cb_Result_DropDownClosed(object sender, EventArgs e)
		{
			SetupResultColor();
		}

		/// <summary>
		/// An index of -1 passes a null key.
		/// </summary>
		private void cb_Result_SelectedIndexChanged(object sender, EventArgs e)
		{
			SelectAnswer((cb_Result.SelectedIndex < 0) ? null : mAnswers[cb_Result.SelectedIndex].Key);
			if (mLoading == false)
				Changed = true;
		}

		/// <summary>
		/// eCanProcess is blue, N/A dark grey, fail red, pass green, and anything else, or no
		/// selection, black. The colour applies to both the combo and the label.
		/// </summary>
		private void SetupResultColor()
		{
			Answer ans = SelectedAnswer;
			Color col = Color.Black;
			if (ans != null)
			{
				if (ans.Failure != null)
				{
					switch (ans.Failure.Value)
					{
						case Tests.EFailureCode.eCanProcess : 
							col = Color.Blue;
							break;
						case Tests.EFailureCode.eNotApplicable :
							col = Color.DarkGray;
							break;
						case Tests.EFailureCode.eFail :
							col = Color.Red;
							break;
						case Tests.EFailureCode.ePass :
							col = Color.Green;
							break;
					}
				}
			}
			cb_Result.ForeColor = col;
			l_TestType.ForeColor = col;
		}

		/// <summary>
		/// Unchecking passes a null key, so the handlers for both radios run whenever one radio
		/// replaces the other.
		/// </summary>
		private void rb_Option1_CheckedChanged(object sender, EventArgs e)
		{
			SelectAnswer(rb_Option1.Checked ? mAnswers[0].Key : null);
			if (mLoading == false)
				Changed = true;
		}

		private void rb_Option2_CheckedChanged(object sender, EventArgs e)
		{
			SelectAnswer(rb_Option2.Checked ? mAnswers[1].Key : null);
			if (mLoading == false)
				Changed = true;
		}

		/// <summary>
		/// An existing row that is unchanged is skipped; a row without a Key is always inserted,
		/// even when unchanged.
		/// </summary>
		public void Save(PrimaryKey inTestSeriesKey, NonQuery nq)
		{
			if ((Changed == false) 
			&& (Key != null)
			)
				return;

			string q;

			if (Key == null)
			{
				q = @"INSERT INTO testresults SET ParentTest=@ParentTest,SubTest=@SubTest,FK_TestTypes=@FK_TestTypes,FK_TestAnswers=@FK_TestAnswers,Comments=@Comments,TestDate=@TestDate,Failed=@Failed,FK_TestSeries=@FK_TestSeries";
				nq.Reset(q);
				if (!AnswerSet)
				{
					nq.UserKey = null;
				}
			}
			else
			{
				q = "UPDATE testresults SET ParentTest=@ParentTest,SubTest=@SubTest,FK_TestTypes=@FK_TestTypes,FK_TestAnswers=@FK_TestAnswers,Comments=@Comments,TestDate=@TestDate,Failed=@Failed,FK_TestSeries=@FK_TestSeries WHERE " + PrimaryKey.WhereClause;
				nq.Reset(q);
				Key.AddWhereParms(nq);
			}			

			// A missing selection writes a null FK_TestAnswers, calling the overload chosen
			// through the QueryBase cast.
			nq.AddInputParameter("@FK_TestTypes",mTestTypeKey);

			if (this.mUsingRadioButtons) 
			{
				if (rb_Option1.Checked) nq.AddInputParameter("@FK_TestAnswers", this.mAnswers[0].Key); 
				else if (rb_Option2.Checked) nq.AddInputParameter("@FK_TestAnswers", this.mAnswers[1].Key);
				else ((QueryBase)nq).AddInputParameter("@FK_TestAnswers", (PrimaryKey)null);
			} 
			else
			{
				if (this.cb_Result.SelectedIndex == -1)
					((QueryBase)nq).AddInputParameter("@FK_TestAnswers", (PrimaryKey)null);
				else 
					nq.AddInputParameter("@FK_TestAnswers",mAnswers[cb_Result.SelectedIndex].Key);
			}

			// SubTest is true only when the parent has a TestResultKey.
			PrimaryKey parentTestKey = (mParent == null) ? null : mParent.TestResultKey;

			nq.AddInputParameter("@Comments",(object)(this.tb_Comments.Text.Length == 0 ? null : this.tb_Comments.Text));
			nq.AddInputParameter("@SubTest",parentTestKey != null);
			nq.AddInputParameter("@ParentTest",parentTestKey);
			// Every save stamps the current UTC time rather than the loaded mTestDate.
			nq.AddInputParameter("@TestDate",(object)DateTime.UtcNow);
			nq.AddInputParameter("@Failed",this.Failed);
			nq.AddInputParameter("@FK_TestSeries",inTestSeriesKey);

			// The returned key switches later saves of this panel to the update path.
			Key = nq.Run(Key);
		}

		/// <summary>
		/// Sets mChanged directly, so the parent is not notified of comment-only edits.
		/// </summary>
		private void tb_Comments_TextChanged(object sender, EventArgs e)
		{
			if (mLoading == false)
				mChanged = true;
		}

		/// <summary>
		/// Unlocked: the click clears the selection. Locked: the click only unlocks, showing image
		/// 0 and re-enabling the controls.
		/// </summary>
		private void b_Clear_Click(object sender, EventArgs e)
		{
			if (mLocked == false)
			{
				DoClear();
			}
			else
			{
				mLocked = false;
				b_Clear.ImageIndex = 0;
				rb_Option1.Enabled = !mLocked;
				rb_Option2.Enabled = !mLocked;
				cb_Result.Enabled = !mLocked;
				ll_More.Enabled = !mLocked;
			}
		}

		/// <summary>
		/// Changed is set even when nothing was selected, so a stored row is rewritten with a null
		/// answer.
		/// </summary>
		private void DoClear()
		{
			if (mUsingRadioButtons)
			{
				rb_Option1.Checked = false;
				rb_Option2.Checked = false;
			}
			else
			{
				cb_Result.SelectedIndex = -1;
			}

			// Delete the selection from the database
			Changed = true;
		}

		/// <summary>
		/// Cancel leaves the comments unchanged; setting the text fires TextChanged, which marks
		/// the row changed.
		/// </summary>
		private void ll_More_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			GetComment comment = new GetComment(GetComment.EButtonStyle.eOKCancel,"Comments for Test Entry", "Enter you comments here", this.tb_Comments.Text, null);
			if (comment.ShowDialog() == DialogResult.Cancel) return;
			tb_Comments.Text = comment.Comment;
		}

		private void l_TestType_DoubleClick(object sender, EventArgs e)
		{
			EditSDN();
		}

		/// <summary>
		/// Runs only for SDN rows that have a stored key. A null result from the dialog clears the
		/// combo. Otherwise the matching item is selected and the comments are replaced with the
		/// score, plus TopName when that answer is a failure. The dialog is disposed afterwards.
		/// </summary>
		private void EditSDN()
		{
			if (mUseSDN)
			{
				if (mKey == null)
					return;
				HQ.Badging.SDNAnalysis SA = new HQ.Badging.SDNAnalysis(mConnMgr, mKey, PrimaryKey.EOwner.eTestResult, false);
				SA.ShowDialog();
				PrimaryKey answer = SA.SelectedAnswer;
				if (answer == null)
				{
					cb_Result.SelectedItem = null;
				} 
				else 
				{
					foreach (PKListItem pki in cb_Result.Items) 
					{
						if (pki.Key == answer)
						{
							cb_Result.SelectedItem = pki;
							Tests.EFailureCode failure = mAnswers[cb_Result.SelectedIndex].Failure.Value;
							tb_Comments.Text = string.Format("Score: {0}  {1}",SA.Score,(failure == Tests.EFailureCode.eFail ? SA.TopName : ""));
							Changed = true;
							break;
						}
					}
				}
				SA.Dispose();
			}
		}

		private void b_SDN_Click(object sender, EventArgs e)
		{
			EditSDN();
		}

		/// <summary>
		/// Opens the detail editor for the stored result. Cancel changes nothing; a null answer
		/// clears the row, and any other answer is selected here.
		/// </summary>
		private void b_Detail_Click(object sender, EventArgs e)
		{
			EditTest detail = EditTest.GetEditTestWindowForTestResults(mConnMgr, mKey);
			
			if (detail.ShowDialog(mParent) == DialogResult.Cancel) return;
			PrimaryKey answer = detail.AnswerKey;
			if (answer == null) 
				DoClear();
			else 
				SelectAnswer(answer);
		}
	}
}
