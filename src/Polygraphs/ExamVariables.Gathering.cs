/*
 * Finds the variables that apply to a test item and its sub-tests, and writes their chosen values
 * into the item's question texts. The constructor builds one instance per item down the sub-test
 * tree, each loading its variable definitions, options and stored values in LoadVars. After
 * choices are gathered into the ExamVariable objects, Save stores them. ApplyVariables then
 * computes applied values and substitutes {Name} placeholders, either through a new replacement
 * question row or by rewriting an already replaced question from its source text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.Polygraphs;
using HQ.App;

namespace HQ.Polygraphs
{
	public class ExamVariables
	{
		/// <summary>
		/// Declared in rising order of need; Status(true) keeps the largest value found, so the
		/// order matters.
		/// </summary>
		public enum EVarStatus
		{
			eNoVars,
			eAutoOnly,
			eNeedsInput,
			eReadyToApply,
		}
		protected ExamVariables.EVarStatus _Status
		{
			get;
			private set;
		}
		protected PolygraphDetail.TestItem mTestItem;
		/// <summary>
		/// Stays null when LoadVars finds no contract row; otherwise a list, empty when no variable
		/// rows match.
		/// </summary>
		protected List<ExamVariable> mVars
		{
			get;
			set;
		}
		/// <summary>
		/// Recurses into every sub-test, so building the root runs the lookup queries for the whole
		/// tree.
		/// </summary>
		public ExamVariables(ConnMgr inConnMgr, PolygraphDetail.TestItem inTestItem)
		{
			mTestItem = inTestItem;
			LoadVars(inConnMgr);
			if(inTestItem.SubTests != null)
			{
				foreach(PolygraphDetail.TestItem subItem in inTestItem.SubTests)
				{
					subItem.ExamVariables = new ExamVariables(inConnMgr, subItem);
				}
			}
		}

		/// <summary>
		/// With false, returns this item's own list, possibly null. With true, returns a new list
		/// of this item's variables followed by those of its direct sub-tests only, because it
		/// reads their mVars instead of recursing.
		/// </summary>
		public List<ExamVariable> GetExamVariables(bool inAllExams)
		{
			if(inAllExams == false)
			{
				return mVars;
			}
			List<ExamVariable> retList = new List<ExamVariable>();
			if(mVars != null)
			{
				retList.AddRange(mVars);
			}
			if(mTestItem.SubTests != null)
			{
				foreach(PolygraphDetail.TestItem subItem in mTestItem.SubTests)
				{
					if(subItem.ExamVariables?.mVars != null)
					{
						retList.AddRange(subItem.ExamVariables.mVars);
					}
				}
			}
			return retList;
		}

		/// <summary>
		/// With true, walks the whole sub-test tree and returns the highest status found: an item
		/// at eAutoOnly with one sub-test at eNeedsInput reports eNeedsInput.
		/// </summary>
		public ExamVariables.EVarStatus Status(bool inAllExams)
		{
			if(inAllExams == false)
				return _Status;
			ExamVariables.EVarStatus status = _Status;
			if(mTestItem.SubTests != null)
			{
				foreach(PolygraphDetail.TestItem subItem in mTestItem.SubTests)
				{
					if(subItem.ExamVariables != null)
					{
						ExamVariables.EVarStatus other = subItem.ExamVariables.Status(true);
						if(other > status)
						{
							status = other;
						}
					}
				}
			}
			return status;
		}

		/// <summary>
		/// Saves this item's variables, then with inSaveAll repeats the save down every sub-test.
		/// </summary>
		public void Save(ConnMgr inConnMgr, bool inSaveAll)
		{
			if(mVars != null)
			{
				foreach(ExamVariable var in mVars)
				{
					var.Save(inConnMgr, mTestItem);
				}
			}
			if(inSaveAll && mTestItem.SubTests != null)
			{
				foreach(PolygraphDetail.TestItem subItem in mTestItem.SubTests)
				{
					subItem.ExamVariables.Save(inConnMgr, true);
				}
			}
		}
		/// <summary>
		/// True when any non-proxy question of the four variable-bearing types already names a
		/// question it replaces.
		/// </summary>
		public bool HasModifiedQuestions()
		{
			foreach(PolygraphDetail.IQuestion question in mTestItem.Questions)
			{
				if(question is PolygraphDetail.QuestionProxy)
					continue;
				switch(question.QuestionType)
				{
					case Tests.EQuestionTypes.eSaveQuestionInBarks:
					case Tests.EQuestionTypes.eSaveQuestionInBarksOnDrug:
					case Tests.EQuestionTypes.eSaveQuestionInBarksOnChart:
					case Tests.EQuestionTypes.eVariableQuestion:
						if(question.ReplaceQuestionKey != null)
							return true;
						break;
				}
			}
			return false;
		}
		/// <summary>
		/// Only this item's own questions are changed. A question with no ReplaceQuestionKey gets a
		/// replacement row, and one that already has a key is rewritten in place.
		/// </summary>
		public void ApplyVariables(ConnMgr inConnMgr)
		{
			if(Status(true) == EVarStatus.eNoVars)
				return;
			if(mVars == null)
			{
				return;
			}
			// ApplyVars reads AppliedValue, so values must be computed before any substitution.
			ComputeVars();
			List<PolygraphDetail.IQuestion> newReplaceQuestions = new List<PolygraphDetail.IQuestion>();
			
			foreach(PolygraphDetail.IQuestion question in mTestItem.Questions)
			{
				if(question is PolygraphDetail.QuestionProxy)
					continue;
				switch(question.QuestionType)
				{
					case Tests.EQuestionTypes.eSaveQuestionInBarks:
					case Tests.EQuestionTypes.eSaveQuestionInBarksOnDrug:
					case Tests.EQuestionTypes.eSaveQuestionInBarksOnChart:
					case Tests.EQuestionTypes.eVariableQuestion:
						if(question.ReplaceQuestionKey == null)
						{
							PolygraphDetail.IQuestion newQ = this.CreateReplacementQuestion(inConnMgr, question as PolygraphDetail.Question);
							if(newQ != null)
								newReplaceQuestions.Add(newQ);
						}
						else
						{
							ModifyInPlace(inConnMgr, question);
						}
						break;
					default:
						break;
				}
			}
			if(newReplaceQuestions.Count == 0)
				return ;
			// Puts each replacement in the slot of the question whose key equals its
			// ReplaceQuestionKey, which keeps the question order.
			for(int i = 0; i < mTestItem.Questions.Count; i++)
			{
				if(mTestItem.Questions[i] is not PolygraphDetail.Question askQuestion)
					continue;
				foreach(PolygraphDetail.IQuestion replaceQuestion in newReplaceQuestions)
				{
					if(replaceQuestion.ReplaceQuestionKey == askQuestion.QuestionKey)
					{
						mTestItem.Questions[i] = replaceQuestion;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Works on a copy and returns null without inserting anything when the text holds no known
		/// placeholder. The question row is inserted before the answers because SaveAnswers needs
		/// the key that SaveNewQuestion assigns.
		/// </summary>
		private PolygraphDetail.IQuestion CreateReplacementQuestion(ConnMgr inConnMgr, PolygraphDetail.Question q)
		{
			PolygraphDetail.Question newQ = new PolygraphDetail.Question(q);
			(bool found, string sNewQ) = ApplyVars(newQ.DefLangQuestion);
			if(found == false)
				return null;
			newQ.DefLangQuestion = sNewQ;
			SaveNewQuestion(inConnMgr, newQ);
			SaveAnswers(inConnMgr, newQ);
			return newQ;
		}

		private void SaveNewQuestion(ConnMgr inConnMgr, PolygraphDetail.Question q)
		{
			string sqlStr = "INSERT testquestions SET Question=@Question, Type=@Type, Charts=@Charts, ID=@ID, Ordinal=@Ordinal, Deprecated=@Deprecated,FK_TestSeries=@FK_TestSeries, FK_Replaces=@FK_Replaces, FK_RefQuestion=@FK_RefQuestion, FK_TestTypes=@FK_TestTypes,FK_TestResults=@FK_TestResults, Unit=@Unit, Units=@Units, UnitType=@UnitType";
			NonQuery ins = new NonQuery(inConnMgr, sqlStr);
			ins.AddInputParameter("@Question", q.DefLangQuestion);
			ins.AddInputParameter("@Type", q.QuestionType);
			ins.AddInputParameter("@Charts", q.Charts);
			ins.AddInputParameter("@ID", q.ID);
			ins.AddInputParameter("@Ordinal", q.Ordinal);
			ins.AddInputParameter("@Deprecated", false);
			ins.AddInputParameter("@FK_TestSeries", q.TestItem.Key);
			ins.AddInputParameter("@FK_TestTypes", q.TestItem.TestTypeKey);
			ins.AddInputParameter("@FK_Replaces", q.ReplaceQuestionKey);
			ins.AddInputParameter("@FK_RefQuestion", q.ReferenceQuestionKey);
			ins.AddInputParameter("@FK_TestResults", q.TestItem.TestResultKey);
			ins.AddInputParameter("@Unit", q.Unit);
			ins.AddInputParameter("@Units", q.Units);
			ins.AddInputParameter("@UnitType", q.UnitType);
			// The key returned by Run becomes the question's key, so the copy refers to its own
			// new row.
			q.QuestionKey = ins.Run(q.QuestionKey);
			ins.Close();
		}

		/// <summary>
		/// Inserts only answers flagged New and stores each returned key. The counter covers every
		/// answer, new or not, so with AnswerIndex 2 the third answer becomes the question's
		/// Answer.
		/// </summary>
		private void SaveAnswers(ConnMgr inConnMgr, PolygraphDetail.Question inQuestion)
		{
			if(inQuestion.Answers == null)
				return ;
			string sqlStr = "INSERT INTO testanswers SET Descr=@Descr, Failure=@Failure, `Default`=@Default, FK_TestQuestions=@FK_TestQuestions, Deprecated=@Deprecated";
			NonQuery ans = new NonQuery(inConnMgr, sqlStr);
			int i = 0;
			foreach(PolygraphDetail.Answer answer in inQuestion.Answers)
			{
				if(answer.New)
				{
					ans.Reset(sqlStr);
					ans.AddInputParameter("@Descr", answer.DefLangAnswer);
					ans.AddInputParameter("@Failure", (int)answer.FailureCode);
					ans.AddInputParameter("@Default", false);
					ans.AddInputParameter("@FK_TestQuestions", inQuestion.QuestionKey);
					ans.AddInputParameter("@Deprecated", false);
					answer.Key = ans.Run("testanswers");
				}
				if(i == inQuestion.AnswerIndex)
				{
					inQuestion.Answer = answer;
				}
				i++;
			}
			ans.Close();
		}
		/// <summary>
		/// Reads the text of the question named by ReplaceQuestionKey, which still holds the
		/// placeholders, and writes the substituted text over this question's own row. It does
		/// nothing unless exactly one source row is found and some placeholder is replaced.
		/// </summary>
		private void ModifyInPlace(ConnMgr inConnMgr, PolygraphDetail.IQuestion question)
		{
			string sqlStr = "SELECT Question FROM testquestions WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(inConnMgr, sqlStr, "testquestions", false);
			question.ReplaceQuestionKey.AddWhereParms(q);
			System.Data.DataTable dt = q.Run();
			q.Close();
			if(dt.Rows.Count != 1)//invalid
				return;
			string oldQuestion = dt.Rows[0]["Question"] as string;
			string newQuestion = ModifyQuestionText(oldQuestion);
			if(newQuestion != null)
			{
				question.DefLangQuestion = newQuestion;
				sqlStr = @" UPDATE testquestions SET Question=@Question WHERE " + PrimaryKey.WhereClause;
				NonQuery n = new NonQuery(inConnMgr, sqlStr);
				question.QuestionKey.AddWhereParms(n);
				n.AddInputParameter("@Question", newQuestion);
				n.Run();
				n.Close();
			}
		}

		/// <summary>
		/// Returns null unless the text has both braces and at least one substitution happened.
		/// Otherwise it repeats ApplyVars until a pass finds nothing, then returns the last text.
		/// </summary>
		private string ModifyQuestionText(string qt)
		{
			if(qt.Contains('{') == false)
				return null;
			if(qt.Contains('}') == false)
				return null;
			bool modified = false;
			string newQuestion = qt;
			while(true)
			{
				(bool found, string temp) = ApplyVars(newQuestion);
				if(found == false)
				{
					if(modified == false)
						return null;
					return newQuestion;
				}
				modified = true;
				newQuestion = temp;
			}
		}
		/// <summary>
		/// An option with a key gives its text, a keyless selection gives the custom value, and no
		/// selection gives the default.
		/// </summary>
		private void ComputeVars()
		{
			foreach(ExamVariable var in mVars)
			{
				if(var.SelectedValue != null)
				{
					var.AppliedValue = (var.SelectedValue.Key == null
						? var.CustomValue
						: var.SelectedValue.Text);
				}
				else
				{
					var.AppliedValue = var.DefaultValue;
				}
			}
		}

		/// <summary>
		/// Replaces each variable's {Name}, matched without regard to case, with its applied value
		/// and reports whether anything changed. A hit triggers another pass so that placeholders
		/// brought in by the substituted values are resolved too.
		/// </summary>
		private (bool, string) ApplyVars(string t, int depth=10)
		{
			if(depth == 0)
				return (false, null);
			bool found = false;
			foreach(ExamVariable var in mVars)
			{
				string varEncapsulated = "{" + var.Name + "}";
				while(t.IndexOf(varEncapsulated, StringComparison.OrdinalIgnoreCase) != -1)
				{
					found = true;
					t = t.Replace(varEncapsulated, var.AppliedValue, StringComparison.OrdinalIgnoreCase);
					// With Item set to cash, '{item} was taken' becomes 'Cash was taken'.
					if(t.Length > 1 && char.IsLower(t[0]))
						t = char.ToUpper(t[0]) + t[1..];
				}
			}
			if(found)
			{
				(bool found1, string temp) = ApplyVars(t, depth--);
				if(found1)
				{
					t = temp;
				}
			}
			return (found, t);
		}

		/// <summary>
		/// First reads the contract and authorization keys of the test series. Then it selects
		/// every variable type that matches the test type, contract, client or authorization within
		/// the allowed scopes, joined to its non-deprecated options and any value stored for this
		/// test result.
		/// </summary>
		private void LoadVars(ConnMgr inConnMgr)
		{
			string sqlStr =
@"SELECT FK_Contracts, FK_PolyAuths FROM testseries INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index WHERE " + PrimaryKey.WhereClauseForTable("testseries");
			Query q = new Query(inConnMgr, sqlStr, "testseries", false);
			mTestItem.Key.AddWhereParms(q);
			DataTable dt = q.Run();
			// Without a contract the status is eNoVars and mVars stays null.
			if(dt.Rows.Count == 0)//invalid
			{
				q.Close();
				HQ.App.Logger.gLogger.Error("Could not get contract key");
				this._Status = EVarStatus.eNoVars;
				return ;
			}
			mVars = new List<ExamVariable>();
			PrimaryKey contractKey = new PrimaryKey(dt.Rows[0], "FK_Contracts", PrimaryKey.EOwner.eUnknown);
			PrimaryKey polyauthKey = new PrimaryKey(dt.Rows[0], "FK_PolyAuths", PrimaryKey.EOwner.eUnknown);
			
			// Ordering by type key keeps each variable's rows together, which the grouping loop
			// below relies on.
			sqlStr =
@"SELECT testfringetypes.PK_Index, DefTextValue, Name, testfringetypes.Descr, testfringetypes.Options,testfringeopts.PK_Index AS OptKey, testfringeopts.Descr AS OptDescr,testfringe.PK_Index AS FringeKey, testfringe.TextValue, testfringe.FK_KeyValue, testfringe.FO_KeyValue
FROM testfringetypes LEFT JOIN testfringeopts ON testfringetypes.PK_Index=testfringeopts.FK_TestFringeTypes LEFT JOIN testfringe ON testfringe.FK_TestResults=@FK_TestResults AND testfringe.FK_TestFringeTypes=testfringetypes.PK_Index WHERE (testfringeopts.Deprecated IS NULL OR testfringeopts.Deprecated=@Deprecated) AND testfringetypes.Type=@Vars
  AND (testfringetypes.FK_TestTypes=@TestType
     OR testfringetypes.FK_Contracts=@ContractKey
     OR testfringetypes.FK_Clients=@ClientKey
     OR testfringetypes.FK_PolyAuths=@PolyauthKey
  )
  AND (FK_Scope IS NULL
    OR (FK_Scope=@SiteKey AND FO_Scope=@Site)
    OR (FK_Scope=@ContractKey AND FO_Scope=@Contract)
    OR (FK_Scope=@PolyauthKey AND FO_Scope=@PolyAuth)
    OR (FK_Scope=@ClientKey AND FO_Scope=@Client)
    OR (FK_Scope=@DivKey AND FO_Scope=@Division)
 )
ORDER BY testfringetypes.PK_Index, testfringeopts.Descr";
			q.Reset(sqlStr);
			q.AddInputParameter("@TestType", mTestItem.TestTypeKey);
			q.AddInputParameter("@FK_TestResults", mTestItem.TestResultKey);
			q.AddInputParameter("@Deprecated", false);
			q.AddInputParameter("@Vars", Tests.EFringeTypes.eVariable);
			q.AddInputParameter("@SiteKey", this.mTestItem.LocationKey);
			q.AddInputParameter("@Site", PrimaryKey.EOwner.eSite);
			q.AddInputParameter("@ContractKey", contractKey);
			q.AddInputParameter("@Contract", PrimaryKey.EOwner.eContract);
			q.AddInputParameter("@PolyAuthKey", polyauthKey);
			q.AddInputParameter("@PolyAuth", PrimaryKey.EOwner.ePolyAuth);
			q.AddInputParameter("@ClientKey", this.mTestItem.ClientKey);
			q.AddInputParameter("@Client", PrimaryKey.EOwner.eClient);
			q.AddInputParameter("@DivKey", mTestItem.Division);
			q.AddInputParameter("@Division", PrimaryKey.EOwner.eDivision);
			dt = q.Run();
			q.Close();
			if(dt.Rows.Count == 0)
			{
				this._Status = EVarStatus.eNoVars;
				return;
			}
			ExamVariable currentVar = null;
			// A new variable starts when the type key changes. MapValues runs on the previous
			// variable once its rows are done, and on the last variable after the loop.
			foreach(DataRow dr in dt.Rows)
			{
				long varTypeKey = (long)dr["PK_Index"];
				if(currentVar == null || currentVar.VarKey != varTypeKey)
				{
					if(currentVar != null)
					{
						currentVar.MapValues();
					}
					currentVar = new ExamVariable(dr);
					mVars.Add(currentVar);
				}
				// A variable with no options comes from one row whose option columns are null, so
				// it gets no values.
				if(dr.IsNull("OptKey") == false)
				{
					ExamVariable.ExamVarValue varValue = new ExamVariable.ExamVarValue(dr);
					currentVar.VarValues.Add(varValue);
				}
			}
			if(currentVar != null)
				currentVar.MapValues();
			// Input is needed if any variable has options or allows a custom value; otherwise
			// every value comes from defaults and the status is eAutoOnly.
			bool needsInput = false;
			foreach(ExamVariable var in mVars)
			{
				if(var.VarValues.Count != 0)
				{
					needsInput = true;
					break;
				}
				if(var.Options.HasFlag(Tests.EFringeOptions.eAllowCustomValue) == true)
				{
					needsInput = true;
					break;
				}
			}
			this._Status = needsInput ? EVarStatus.eNeedsInput : EVarStatus.eAutoOnly;
		}
	}
}
