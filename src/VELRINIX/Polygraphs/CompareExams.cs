/*
 * Lines up the pretest questions of one polygraph exam against the answers given in other exams of
 * the same person, or of people found by a similar name, and colours each question by how far the
 * answers agree. The constructor builds one QuestionEntry row per base question in lv_Results,
 * then lists the other exams in lv_Exams. Checking or unchecking an exam runs SelectionChanged,
 * which drops the columns of unchecked exams, adds a column per newly checked exam through
 * AddCompExam and BuildCompResults, and rescores every row. mCurComps, the column Tags and each
 * row's CompQuestions must stay in step. A separate button asks an OpenAI chat model for a
 * questionnaire summary, cached per exam in mSummaries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Threading.Tasks;
using Forge.OpenAI.Models.Common;
using Forge.OpenAI.Models.ChatCompletions;
using HQ.App;

namespace HQ.Polygraphs
{
	public class CompareExams : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		/// <summary>
		/// Exam whose questions form the rows of lv_Results; its series key is left out of every
		/// exam query.
		/// </summary>
		private PolygraphDetail.TestItem mBaseExam;
		private List<PolygraphDetail.TestItem> mPriorExams;
		/// <summary>
		/// Exams currently shown as comparison columns; SelectionChanged keeps it equal to the
		/// checked items of lv_Exams.
		/// </summary>
		private List<PolygraphDetail.TestItem> mCurComps;
		/// <summary>
		/// The report license type is looked up only once, on the first Add Others click;
		/// mLicenseKey stays null if that lookup finds no row.
		/// </summary>
		private bool mHasLIcenseKey = false;
		private PrimaryKey mLicenseKey = null;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lv_Exams;
		private System.Windows.Forms.ListView lv_Results;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ColumnHeader ch_ExamDate;
		private System.Windows.Forms.ColumnHeader ch_ExamType;
		private System.Windows.Forms.ColumnHeader ch_ExamOpinion;
		private System.Windows.Forms.ColumnHeader ch_CompQuestion;
		private System.Windows.Forms.ColumnHeader ch_CompAnswer;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ColumnHeader ch_ExamStatus;
		private System.Windows.Forms.ColumnHeader ch_Examiner;
        private Button b_AddOtherPerson;
        private Button b_Summarize;
		/// <summary>
		/// One entry per summarized exam, so a second request for the same exam reopens the stored
		/// text instead of calling the chat service again.
		/// </summary>
		private List<TISummary> mSummaries = new List<TISummary>();


		/// <summary>
		/// A result row for one base question. Sub-item 0 is the question text, sub-item 1 the base
		/// answer, and each comparison column adds one more sub-item at that column's index.
		/// </summary>
		private class QuestionEntry : PKListItem
		{
			/// <summary>
			/// Set by ScoreComparison and mapped there to the row image and background colour.
			/// </summary>
			public enum EScore
			{
				NotScored,
				Identical,
				Similar,
				Different
			}

			public EScore Score { get; set; }
			public PolygraphDetail.Question Question { get; set; }
			public List<PolygraphDetail.Question> CompQuestions { get; set; }
			/// <summary>
			/// Open detail window for this row, or null; the FormClosed handler set in
			/// lv_Results_DoubleClick resets it.
			/// </summary>
			public CompareQuestion CompareWindow { get; set; }

            /// <summary>
            /// The base question's key becomes the row key, which the first matching pass of
            /// BuildCompResults compares against each comparison question's key.
            /// </summary>
            public QuestionEntry (PolygraphDetail.Question inQuestion, string[] inItems) : base(inQuestion.QuestionKey, inItems)
            {
                Question = inQuestion;
                CompQuestions = new List<PolygraphDetail.Question>();
            }
        }

        /// <summary>
        /// Cached chat summary for one exam, together with the editor showing it, which is null
        /// once that editor is closed.
        /// </summary>
        private class TISummary
        {
            public PolygraphDetail.TestItem TestItem { get; set; }
            public string Summary { get; set; }
            public RTFEditor Editor { get; set; }

            public TISummary()
            {}
        }

		/// <summary>
		/// CreateQuestionList runs first so the result rows exist before LoadExams checks a default
		/// exam, whose comparison is then built against those rows through lv_Exams_ItemChecked.
		/// </summary>
		public CompareExams(ConnMgr inConnMgr, PolygraphDetail.TestItem inBaseExam)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mBaseExam = inBaseExam;

			mPriorExams = new List<PolygraphDetail.TestItem>();
			mCurComps = new List<PolygraphDetail.TestItem>();
			Text = "Comparing exams for " + mBaseExam.FirstName + " " + mBaseExam.LastName;

			CreateQuestionList();
			LoadExams();
		}

		/// <summary>
		/// Shows a floating message while the questions load on the UI thread, then closes it.
		/// </summary>
		private void LoadQuestions (PolygraphDetail.TestItem ti)
		{
			// this may take a moment...
			FloatingMessageBox fmb = new FloatingMessageBox(
                PolygraphsLocalization.s_LoadingQuestionsTitle, 
                PolygraphsLocalization.s_LoadingQuestions);
			fmb.Show();
			PolygraphDetail.LoadQuestions (mConnMgr, ti, true);
			fmb.Close();
		}

		/// <summary>
		/// Fills lv_Results from the base exam, loading its questions first if needed. Proxies and
		/// any question type above eMaxPretest are skipped, and an unanswered question shows
		/// "&lt;not answered&gt;".
		/// </summary>
		private void CreateQuestionList()
		{
			lv_Results.Items.Clear();

			if (!mBaseExam.QuestionsLoaded)
				LoadQuestions (mBaseExam);

			foreach (PolygraphDetail.IQuestion iq in mBaseExam.Questions)
			{
				if (iq is PolygraphDetail.QuestionProxy)
					continue;

				if (iq.QuestionType > Tests.EQuestionTypes.eMaxPretest)
					continue;

				Debug.Assert (iq is PolygraphDetail.Question);
				string ansText = (iq.Answer == null) ? "<not answered>" : iq.Answer.AnswerForLang(mConnMgr, mBaseExam.Language);
				string[] items = { iq.FullQuestionText(mConnMgr, mBaseExam.Language, mBaseExam, true), ansText };
				QuestionEntry item = new QuestionEntry(iq as PolygraphDetail.Question, items);

				lv_Results.Items.Add (item);
			}
		}

		/// <summary>
		/// Clearing happens only here; the Add Others path calls the overload directly, so another
		/// person's exams are appended to the list.
		/// </summary>
		private void LoadExams()
		{
			lv_Exams.Items.Clear();

			LoadExams (mBaseExam.EmployeeKey);
		}

		/// <summary>
		/// Adds to lv_Exams the top-level results (ParentTest IS NULL) of the given employee,
		/// newest first, leaving out the base series, and returns how many rows were added. A row
		/// whose test item is null, is not a polygraph or is voided is skipped without counting.
		/// Any exception on a row is logged and only that row is lost.
		/// </summary>
		private int LoadExams (PrimaryKey inEmployeeKey)
		{
			int found = 0;
			string sql = "SELECT testseries.PK_Index, testseries.Locked, testresults.TestDate, testresults.Failed, " +
                "testtypes.Name AS TestType,users.FullName AS Examiner, " +
                "testanswers.Descr AS Result, testanswers.InstCode " +
				"FROM testseries " +
				"INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index " +
				"INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index " +
                "LEFT JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index " +
                "LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index " +
                "LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index " +
                " WHERE testseries.FK_Employees=@FK_Employees AND testseries.PK_Index<>@CurSeries " +
                "  AND testresults.ParentTest IS NULL ORDER BY TestDate DESC";
			Query q = new Query(mConnMgr, sql, "testseries");
			q.AddInputParameter("@FK_Employees", inEmployeeKey);
			q.AddInputParameter("@CurSeries", mBaseExam.Key);

			DataTable dt = q.Run();
			q.Close();

            // Because rows come newest first, this ends up as the most recent exam of the base
            // exam's test type; it is checked only after the loop, so each call checks at most one
            // exam.
            PKListItem itemToCheck = null;

			foreach (DataRow dr in dt.Rows) {
                try
                {
                    PolygraphDetail.TestItem pti = PolygraphDetail.TestItem.CreateTestItem(mConnMgr, new PrimaryKey(dr["PK_Index"], PrimaryKey.EOwner.eUnknown));

					// only keep polys...
					if (pti == null || (pti.TestTypeFlags & Tests.ETestTypes.ePolygraphQs) == 0)
						continue;
	
					mPriorExams.Add (pti);
					string opinion = "";
					Tests.ELockStatus stat = pti.Status;
					// The flags are tested in order, so a status carrying both Cancelled and
					// Complete shows as Cancelled; a status matching none of the branches leaves
					// the text empty.
					if ((stat & Tests.ELockStatus.eVoided) != 0)
						continue;
                    else if ((stat & Tests.ELockStatus.eCancelled) != 0)
                        opinion = Tests.Status(Tests.ELockStatus.eCancelled);
                    else if ((stat & Tests.ELockStatus.eComplete) != 0)
                        opinion = Tests.Status(Tests.ELockStatus.eComplete);
                    else if ((stat & Tests.ELockStatus.eInProgress) != 0)
                        opinion = Tests.Status(Tests.ELockStatus.eInProgress);
                    else if (stat == Tests.ELockStatus.eOpen)
                        opinion = Tests.Status(Tests.ELockStatus.eOpen);

					// The answer description lands under the Opinion header and the status text
					// under Status, because the columns run Date, Type, Examiner, Opinion, Status.
					string[] items = { 
						((DateTime)dr["TestDate"]).ToShortDateString(), 
						dr["TestType"] as string, 
						dr["Examiner"] as string,
						dr["Result"] as string,
						opinion};

					PKListItem<PolygraphDetail.TestItem> item = new PKListItem<PolygraphDetail.TestItem>(dr, items);
                    // SelectionChanged and the summarize button read the test item back from Data.
                    item.Data = pti;

                    // if this is not the same type of test, it'll be de-emphasized...
                    // otherwise the latest exam of the same type is checked by default
					if (mBaseExam.TestTypeKey != pti.TestTypeKey)
						item.BackColor = System.Drawing.Color.LightGray;
					else if (itemToCheck == null)
						itemToCheck = item;

					lv_Exams.Items.Add(item);
					found++;
                }
                catch (Exception e)
                {
                    Logger.gLogger.Error(e, $"Error loading exam {dr["PK_Index"]}");
                }
			}
            if (itemToCheck != null)
                itemToCheck.Checked = true;

			return found;
		}

		private void lv_Exams_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Every check or uncheck, including the default check set in LoadExams, rebuilds the
		/// comparison.
		/// </summary>
		private void lv_Exams_ItemChecked (object sender, ItemCheckedEventArgs e)
		{
			SelectionChanged();
		}

		/// <summary>
		/// Runs in three phases: remove exams that are no longer checked, add newly checked ones,
		/// then rescore all rows. Removing first keeps the remaining columns and sub-item positions
		/// in step before new ones are appended at the end.
		/// </summary>
		private void SelectionChanged()
		{
			// remove columns 
			List<PolygraphDetail.TestItem> remove = new List<PolygraphDetail.TestItem>();
			foreach (PolygraphDetail.TestItem ti in mCurComps)
			{
				bool found = false;
				foreach (PKListItem<PolygraphDetail.TestItem> pli in lv_Exams.CheckedItems)
				{
					PolygraphDetail.TestItem ptemp = pli.Data;
					if (ti.Key == ptemp.Key)
					{
						found = true;
						break;
					}
				}

				if (!found) remove.Add (ti);
			}

			foreach (PolygraphDetail.TestItem ti in remove)
			{
				mCurComps.Remove (ti);

				// delete the results column
				int index = -1;
				foreach (var col in lv_Results.Columns)
				{
					ColumnHeader ch = col as ColumnHeader;
					// The cast makes this a reference comparison with the exact test item stored
					// in the Tag by AddCompExam.
					if (ch != null && (object)ti == ch.Tag)
					{
						// The index is read before the column is removed, since the sub-items to
						// drop sit at that same position in each row.
						index = ch.Index;
						lv_Results.Columns.Remove (ch);
						break;
					}
				}

				foreach (QuestionEntry ie in lv_Results.Items)
				{
					foreach (var x in ie.CompQuestions)
					{
						if (x.TestItem.Key == ti.Key)
						{
							ie.CompQuestions.Remove (x);
							ie.SubItems.RemoveAt (index);
							// Leaving the loop right after removing from CompQuestions is what
							// keeps the enumeration from continuing over a changed list.
							break;
						}
					}
				}
			}

			foreach (PKListItem<PolygraphDetail.TestItem> pli in lv_Exams.CheckedItems)
			{
				var ti = pli.Data;
				// Exams that already have a column are skipped, so a check event never duplicates
				// a column.
				if (!mCurComps.Contains (ti))
					AddCompExam (ti);
			}

			ScoreComparison();
		}

		// add the comparison exam 
		private void AddCompExam (PolygraphDetail.TestItem ti)
		{
			if (!ti.QuestionsLoaded)
				LoadQuestions (ti);

			mCurComps.Add (ti);

			ColumnHeader ch = ch_CompAnswer.Clone () as ColumnHeader;
			ch.Text = ti.TestDate.ToShortDateString();
			ch.Tag = ti;
			lv_Results.Columns.Add (ch);

			BuildCompResults (ti, ch.Index);
		}

		// combine by key...
		private void BuildCompResults (PolygraphDetail.TestItem ti, int index)
		{
			List<PolygraphDetail.Question> questions = new List<PolygraphDetail.Question>();
			if (ti.QuestionsLoaded)
				foreach (PolygraphDetail.IQuestion iq in ti.Questions)
				{
					if (iq is PolygraphDetail.QuestionProxy)
						continue;

					Debug.Assert (iq is PolygraphDetail.Question);

					// only include poly qs
					if (iq.QuestionType <= Tests.EQuestionTypes.eMaxPretest)
						questions.Add (iq as PolygraphDetail.Question);
				}

			// the first pass matches by key...
			List <QuestionEntry> keeps = new List<QuestionEntry>();
			foreach (QuestionEntry ie in lv_Results.Items)
			{
				bool found = false;
				foreach (PolygraphDetail.Question pq in questions)
				{
					// keyed question
					if (pq.QuestionKey == ie.Key)
					{
						// Removing from the list being enumerated is allowed here only because the
						// loop breaks right after.
						questions.Remove (pq);
						ie.CompQuestions.Add (pq);

						string ansText = (pq.Answer == null) ? "<not answered>" : pq.Answer.AnswerForLang(mConnMgr, ti.Language);
						var subItem = new ListViewItem.ListViewSubItem (ie, ansText);
						ie.SubItems.Insert (index, subItem);
						found = true;
						break;
					}
				}

				if (!found) 
					keeps.Add (ie);
			}

			// the second pass matches by question text...
			foreach (QuestionEntry ie in keeps)
			{
				bool found = false;
				foreach (PolygraphDetail.Question pq in questions)
				{
					if (String.Compare (pq.DefLangQuestion, ie.Question.DefLangQuestion, true) == 0)
					{
						questions.Remove (pq);
						ie.CompQuestions.Add (pq);

						string ansText = (pq.Answer == null) ? "<not answered>" : pq.Answer.AnswerForLang(mConnMgr, ti.Language);
						var subItem = new ListViewItem.ListViewSubItem (ie, ansText);
						ie.SubItems.Insert (index, subItem);
						found = true;
						break;
					}
				}

				if (!found)
				{
					string ansText = "<no match>";
					var subItem = new ListViewItem.ListViewSubItem (ie, ansText);
					ie.SubItems.Insert (index, subItem);
				}
			}
		}

		/// <summary>
		/// Each comparison question is judged against the base answer, and any difference outranks
		/// identical, which outranks similar. For example, one comparison with the same answer key
		/// and another left unanswered gives Different. Pairs where both are unanswered are
		/// ignored, so a row with only such pairs, or with no comparisons at all, stays NotScored.
		/// </summary>
		private void ScoreComparison()
		{
			// now score the comparison...
			foreach (QuestionEntry ie in lv_Results.Items)
			{
				PolygraphDetail.Question pqBase = ie.Question;
				ie.Score = QuestionEntry.EScore.NotScored;

				bool identical = false;
				bool similar = false;
				bool different = false;

				foreach (PolygraphDetail.Question pqComp in ie.CompQuestions)
				{
					// both unanswered...
					if (pqBase.Answer == null && pqComp.Answer == null)
						continue;

					// one unanswered...
					if (pqBase.Answer == null || pqComp.Answer == null)
						different = true;

					// true identity...
					else if (pqBase.Answer.Key == pqComp.Answer.Key)
						identical = true;

					// same answer, maybe failure code
					else if (String.Compare (pqBase.Answer.Text, pqComp.Answer.Text, true) == 0)
					{
						// Answers with different keys but the same text (ignoring case) count as
						// Similar only if their failure codes also agree.
						if (pqBase.Answer.FailureCode == pqComp.Answer.FailureCode)
							similar = true;
						else
							different = true;
					}
					else
						different = true;
				}

				if (different)
					ie.Score = QuestionEntry.EScore.Different;
				else if (identical)
					ie.Score = QuestionEntry.EScore.Identical;
				else if (similar)
					ie.Score = QuestionEntry.EScore.Similar;

				// The image indices refer to imageList1, where 0 is confirm.png and 2 is
				// delete.png; Similar shares the confirm image and is told apart only by colour.
				switch (ie.Score)
				{
					case QuestionEntry.EScore.NotScored:
						ie.ImageIndex = -1;
						ie.BackColor = System.Drawing.Color.White;
						break;
					case QuestionEntry.EScore.Identical:
						ie.ImageIndex = 0;
						ie.BackColor = System.Drawing.Color.LightGreen;
						break;
					case QuestionEntry.EScore.Similar:
						ie.ImageIndex = 0;
						ie.BackColor = System.Drawing.Color.LightBlue;
						break;
					case QuestionEntry.EScore.Different:
						ie.ImageIndex = 2;
						ie.BackColor = System.Drawing.Color.LightPink;
						break;
				}
			}
		}

		/// <summary>
		/// Opens at most one CompareQuestion window per row, built from the base question and its
		/// matched comparison questions, and brings an already open one to the front.
		/// </summary>
		private void lv_Results_DoubleClick(object sender, System.EventArgs e)
		{
			if (lv_Results.SelectedItems.Count == 0) return;
			var lvi = lv_Results.SelectedItems[0] as QuestionEntry;
			if (lvi.CompareWindow == null)
			{
				lvi.CompareWindow = new CompareQuestion(mConnMgr, mBaseExam, lvi.Question, lvi.CompQuestions);
				lvi.CompareWindow.FormClosed += (s,ea) => { lvi.CompareWindow = null; };
				lvi.CompareWindow.Show();
			}
			lvi.CompareWindow.BringToFront();
		}

		/// <summary>
		/// Closes every comparison window still open for a row when this form closes.
		/// </summary>
		private void CompareExams_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			foreach (var x in lv_Results.Items)
			{
				var qe = x as QuestionEntry;
				if (qe != null)
				if (qe.CompareWindow != null)
				{
					qe.CompareWindow.Close();
					qe.CompareWindow = null;
				}
			}
		}

		/// <summary>
		/// Searches employees whose first and last names contain the base exam's names, excluding
		/// the base employee. For example, "Ann" also matches "Joann". The chosen person's exams
		/// are appended to lv_Exams through LoadExams.
		/// </summary>
		private void b_AddOtherPerson_Click(object sender, System.EventArgs e)
		{
			// we identify a person based on query parameters --- LastName, FirstName
			// Ask which person this is...
			if (!mHasLIcenseKey)
			{
				// The flag is set before the query runs, so the lookup is not repeated even when
				// it returns no row.
				mHasLIcenseKey = true;
				// might have multiple report licenses....
				string sql ="SELECT ReportLicenseType FROM testseries " +
					"INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index " +
					"INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
					"WHERE testseries.PK_Index=@FK_TestSeries";
				Query q1 = new Query (mConnMgr, sql, "contracts");
				q1.AddInputParameter ("@FK_TestSeries", mBaseExam.Key);
				DataTable dt1 = q1.Run();
				q1.Close();
				if (dt1.Rows.Count > 0)
				{
					// Only the first row is used when the series has more than one license type.
					mLicenseKey = new PrimaryKey (dt1.Rows[0]["ReportLicenseType"], PrimaryKey.EOwner.eUnknown);
				}
			}

			// The license join is used only to show each person's license number in the License
			// column.
			string sqlPersons = "SELECT employees.PK_Index,LastName,FirstName,MiddleName,Suffix,EmployeeID,SSN,DOB,licenses.Num1 FROM employees " +
				"LEFT JOIN licenses ON licenses.FK_LicenseTypes=@FK_LicenseTypes AND licenses.FK_Employees=employees.PK_Index " +
				"WHERE ((FirstName LIKE @FirstName) AND (LastName LIKE @LastName)  " +
				"  AND employees.PK_Index != @FK_Employee) ORDER BY LastName, FirstName, MiddleName, DOB";

			Query q = new Query (mConnMgr, sqlPersons, "employees");
			q.AddInputParameter ("@FK_LicenseTypes", mLicenseKey);
			q.AddInputParameter ("@LastName", "%" + mBaseExam.LastName + "%");
			q.AddInputParameter ("@FirstName", "%" + mBaseExam.FirstName + "%");	
			mBaseExam.EmployeeKey.AddWhereParms (q, "@FK_Employee");

			DataTable dt = q.Run();
			q.Close();

			// With no candidates the dialog is never shown.
			if (dt.Rows.Count == 0)
			{
				MessageBox.Show (this, "No matches for this person by name similar to: " + mBaseExam.FirstName + " " + mBaseExam.LastName, 
					"Add Exams", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			PKListDialog selDlg = new PKListDialog ("Add Exams", "Select one of the people listed below to add that person's exams to the list of prior exams.", false);
			selDlg.Width = 700;
			selDlg.AddColumn ("Last Name", 100);
			selDlg.AddColumn ("First Name", 100);
			selDlg.AddColumn ("Middle Name", 100);
			selDlg.AddColumn ("Suffix", 50);
			selDlg.AddColumn ("SSN", 100);
			selDlg.AddColumn ("DOB", 75);
			selDlg.AddColumn ("License", 75);
			foreach (DataRow dr in dt.Rows)
			{
				// Null columns become empty strings, and the SSN is formatted by SSNFilter before
				// display.
				string[] items = {
					dr.IsNull ("LastName")    ? "" : dr["LastName"] as string,
					dr.IsNull ("FirstName")   ? "" : dr["FirstName"] as string,
					dr.IsNull ("MiddleName")  ? "" : dr["MiddleName"] as string,
					dr.IsNull ("Suffix")      ? "" : dr["Suffix"] as string,
					dr.IsNull ("SSN")         ? "" : SSNFilter.Format(dr["SSN"] as string),
					dr.IsNull ("DOB")         ? "" : ((DateTime)dr["DOB"]).ToShortDateString(),
					dr.IsNull ("Num1")        ? "" : dr["Num1"] as string };
				selDlg.AddRow (dr, items);
			}

			if (selDlg.ShowDialog (this) == DialogResult.Cancel) return;

			// The count covers only exams that passed the filters in LoadExams, so a person with
			// only voided or non-polygraph exams gets the "no exams" message.
			int count = LoadExams (selDlg.Selection);
			if (count == 0)
				MessageBox.Show (this, "No exams were found for this person.",
					"Add Exams", MessageBoxButtons.OK, MessageBoxIcon.Information);
			else
				MessageBox.Show (this, $"{count} exams were found for this person and added to the list.", 
					"Add Exams", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Reopens a cached summary when one exists for this exam. Otherwise it loads the questions
		/// and sets up the OpenAI client, then sends one user prompt listing each active question
		/// up to eMaxPretest in the default language with its answer and any pretest and posttest
		/// notes. A null client or chat service ends the call silently after closing the progress
		/// box.
		/// </summary>
		protected async Task SummarizeTestQuestions(PolygraphDetail.TestItem lvi)
		{
            if (lvi == null)
                return;

			foreach (var summary in mSummaries)
			{
				if (summary.TestItem.Key == lvi.Key)
				{
					if (summary.Editor == null)
					{
						summary.Editor = new RTFEditor(summary.Summary, false);
						summary.Editor.Show();
					}
					summary.Editor.BringToFront();
					return;
				}
			}

			FloatingMessageBox progress = new FloatingMessageBox("Summarizing Questionnaire",
				"Please wait while the summary is created.");
			progress?.Show(this);

			if (!lvi.QuestionsLoaded)
				LoadQuestions(lvi);

			await HQ.ActionSys.ActionProcessor.SetupOpenAI(mConnMgr);
			var ai = HQ.ActionSys.ActionProcessor.OpenAI;
			if (ai == null)
			{
				progress?.Close();
				return;
			}
			var chat = ai.ChatCompletionService;
			if (chat == null)
			{
				progress?.Close();
				return;
			}

			StringBuilder sb = new StringBuilder();
			foreach (PolygraphDetail.IQuestion q in lvi.Questions)
			{
				if (!q.Inactive && q.QuestionType <= Tests.EQuestionTypes.eMaxPretest)
				{
					sb.AppendLine(q.FullQuestionText(mConnMgr, CLang.Default, lvi, true));

					if (q.Answer == null)
						sb.AppendLine("Answer: Not answered");
					else
						sb.AppendLine($"Answer: {q.Answer.Text}");

					if (!String.IsNullOrEmpty(q.Pretest))
					{
						sb.AppendLine("Pretest Response:");
						sb.AppendLine(q.Pretest);
					}

					if (!String.IsNullOrEmpty(q.Posttest))
					{
						sb.AppendLine("Posttest Interview:");
						sb.AppendLine(q.Posttest);
					}
				}
			}

			var request = new ChatCompletionRequest(ChatMessage.CreateFromUser($"Create a summary of the following questionnaire:\r\n\r\n{sb}"));
			request.SetResponseFormatWithEnum = Forge.OpenAI.Models.Shared.ResponseFormats.Text;
			// The model name comes from the server setting CHATGPT_MODEL, with "gpt-4o" used when
			// it has no value.
			request.Model = mConnMgr.GetServerValue("CHATGPT_MODEL", "gpt-4o", false);
			HttpOperationResult<ChatCompletionResponse> response = await chat.GetAsync(request);
			progress?.Close();
			// On failure the error is logged and shown, and nothing is cached, so the next click
			// sends a new request.
			if (response == null || !response.IsSuccess)
			{
				Logger.gLogger.Error("Failed to summarize document: " + response?.ErrorMessage);
				MessageBox.Show("Failed to summarize document.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Only the first choice is used; empty text is neither shown nor cached.
			var text = response.Result.Choices[0].Message.Content.ToString();
			if (!String.IsNullOrEmpty(text))
			{
				var summary = new TISummary() { TestItem = lvi, Summary = text };

				summary.Editor = new RTFEditor(text, false);
				// Clearing Editor on close lets the cached branch above create a fresh editor for
				// the same text.
				summary.Editor.FormClosed += (ss, ea) => { summary.Editor = null; };

				var editor = summary.Editor;
				mSummaries.Add(summary);
				editor.Show(this);
				editor.BringToFront();
			}
		}

		/// <summary>
		/// Summarizes the exam selected (highlighted, not checked) in lv_Exams, or the base exam
		/// when nothing is selected.
		/// </summary>
		private async void b_Summarize_Click(object sender, EventArgs e)
		{
			var item = mBaseExam;

			if (lv_Exams.SelectedItems.Count > 0)
			{
				if (!(lv_Exams.SelectedItems[0] is PKListItem<PolygraphDetail.TestItem> lvi))
					return;

				item = lvi.Data;
				if (item == null)
					return;
			}

			await SummarizeTestQuestions(item);
		}

		#region Windows Form Designer generated code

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

		/// <summary>
		/// lv_Exams has check boxes wired to lv_Exams_ItemChecked; lv_Results uses imageList1 for
		/// the score icons, and ch_CompAnswer also serves as the template cloned for each
		/// comparison column.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompareExams));
			this.lv_Exams = new System.Windows.Forms.ListView();
			this.ch_ExamDate = new System.Windows.Forms.ColumnHeader();
			this.ch_ExamType = new System.Windows.Forms.ColumnHeader();
			this.ch_Examiner = new System.Windows.Forms.ColumnHeader();
			this.ch_ExamOpinion = new System.Windows.Forms.ColumnHeader();
			this.ch_ExamStatus = new System.Windows.Forms.ColumnHeader();
			this.lv_Results = new System.Windows.Forms.ListView();
			this.ch_CompQuestion = new System.Windows.Forms.ColumnHeader();
			this.ch_CompAnswer = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.b_AddOtherPerson = new System.Windows.Forms.Button();
			this.b_Summarize = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Exams
			// 
			this.lv_Exams.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lv_Exams.CheckBoxes = true;
			this.lv_Exams.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_ExamDate,
            this.ch_ExamType,
            this.ch_Examiner,
            this.ch_ExamOpinion,
            this.ch_ExamStatus});
			this.lv_Exams.FullRowSelect = true;
			this.lv_Exams.GridLines = true;
			this.lv_Exams.Location = new System.Drawing.Point(-3, -1);
			this.lv_Exams.Name = "lv_Exams";
			this.lv_Exams.Size = new System.Drawing.Size(1362, 107);
			this.lv_Exams.TabIndex = 0;
			this.lv_Exams.UseCompatibleStateImageBehavior = false;
			this.lv_Exams.View = System.Windows.Forms.View.Details;
			this.lv_Exams.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lv_Exams_ItemChecked);
			this.lv_Exams.SelectedIndexChanged += new System.EventHandler(this.lv_Exams_SelectedIndexChanged);
			// 
			// ch_ExamDate
			// 
			this.ch_ExamDate.Text = "Exam Date";
			this.ch_ExamDate.Width = 90;
			// 
			// ch_ExamType
			// 
			this.ch_ExamType.Text = "Exam Type";
			this.ch_ExamType.Width = 200;
			// 
			// ch_Examiner
			// 
			this.ch_Examiner.Text = "Examiner";
			this.ch_Examiner.Width = 150;
			// 
			// ch_ExamOpinion
			// 
			this.ch_ExamOpinion.Text = "Opinion";
			this.ch_ExamOpinion.Width = 150;
			// 
			// ch_ExamStatus
			// 
			this.ch_ExamStatus.Text = "Status";
			this.ch_ExamStatus.Width = 100;
			// 
			// lv_Results
			// 
			this.lv_Results.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lv_Results.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_CompQuestion,
            this.ch_CompAnswer});
			this.lv_Results.FullRowSelect = true;
			this.lv_Results.GridLines = true;
			this.lv_Results.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lv_Results.Location = new System.Drawing.Point(-3, 145);
			this.lv_Results.Name = "lv_Results";
			this.lv_Results.Size = new System.Drawing.Size(1362, 602);
			this.lv_Results.SmallImageList = this.imageList1;
			this.lv_Results.TabIndex = 1;
			this.lv_Results.UseCompatibleStateImageBehavior = false;
			this.lv_Results.View = System.Windows.Forms.View.Details;
			this.lv_Results.DoubleClick += new System.EventHandler(this.lv_Results_DoubleClick);
			// 
			// ch_CompQuestion
			// 
			this.ch_CompQuestion.Text = "Question";
			this.ch_CompQuestion.Width = 500;
			// 
			// ch_CompAnswer
			// 
			this.ch_CompAnswer.Text = "Current Answer";
			this.ch_CompAnswer.Width = 300;
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "confirm.png");
			this.imageList1.Images.SetKeyName(1, "alert.png");
			this.imageList1.Images.SetKeyName(2, "delete.png");
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			this.label1.Location = new System.Drawing.Point(2, 119);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(270, 15);
			this.label1.TabIndex = 2;
			this.label1.Text = "Comparison of Current Exam to selected exams";
			// 
			// b_AddOtherPerson
			// 
			this.b_AddOtherPerson.Location = new System.Drawing.Point(1250, 111);
			this.b_AddOtherPerson.Name = "b_AddOtherPerson";
			this.b_AddOtherPerson.Size = new System.Drawing.Size(97, 23);
			this.b_AddOtherPerson.TabIndex = 3;
			this.b_AddOtherPerson.Text = "Add Others...";
			this.b_AddOtherPerson.UseVisualStyleBackColor = true;
			this.b_AddOtherPerson.Click += new System.EventHandler(this.b_AddOtherPerson_Click);
			// 
			// b_Summarize
			// 
			this.b_Summarize.Location = new System.Drawing.Point(1134, 111);
			this.b_Summarize.Name = "b_Summarize";
			this.b_Summarize.Size = new System.Drawing.Size(97, 23);
			this.b_Summarize.TabIndex = 4;
			this.b_Summarize.Text = "Summarize...";
			this.b_Summarize.UseVisualStyleBackColor = true;
			this.b_Summarize.Click += new System.EventHandler(this.b_Summarize_Click);
			// 
			// CompareExams
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1359, 749);
			this.Controls.Add(this.b_Summarize);
			this.Controls.Add(this.b_AddOtherPerson);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lv_Results);
			this.Controls.Add(this.lv_Exams);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "CompareExams";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Compare Exams";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CompareExams_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
