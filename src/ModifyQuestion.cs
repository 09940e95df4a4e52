/*
 * A dialog for writing a modified version of a test question beside the original, one language at
 * a time. The constructor resolves the original and modified rows from either key, loads their
 * translations into two in-memory lists, and then fills the language list. Switching language
 * stores the text box into the modified list before showing the next language. Saving writes the
 * default-language text to the testquestions row, inserting a copy of the original if none exists,
 * then saves the other translations under that row's key. The translate button asks the chat
 * completion service to translate the modified default-language text into the selected language.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Forge.OpenAI.Interfaces.Services;
using Forge.OpenAI.Models.ChatCompletions;

namespace HQ {
	public partial class ModifyQuestion : Form {
		#region  Attributes
		private ConnMgr mConnMgr;
		/// <summary>
		/// The language currently shown in both text boxes. It starts at the default language and
		/// changes on each combo selection.
		/// </summary>
		private CLang mLang;

		private PrimaryKey mTestResultKey;
		private PrimaryKey mTestSeriesKey;

		/// <summary>
		/// Original question. Its translation list also gets a default-language entry built from
		/// the row's Question column.
		/// </summary>
		private PrimaryKey mOrigKey;
		private DataRow mOrigRow;
		private List<CTranslation> mOrigTrans;

		/// <summary>
		/// Stays null until a modification row exists. DoSave sets it from the insert.
		/// </summary>
		private PrimaryKey mModKey;
		private DataRow mModRow;
		private List<CTranslation> mModTrans;

		/// <summary>
		/// While true, the combo handler skips SaveCurrentTranslation, so filling the list cannot
		/// copy the still-empty text box into a translation.
		/// </summary>
		private bool mLoadingLangs = false;
		#endregion

		#region  Construction and Initialization

		/// <summary>
		/// LoadData must run before LoadLanguages, because selecting a combo item fires the
		/// handler, which reads both translation lists. LoadData throws if the question cannot be
		/// found.
		/// </summary>
		public ModifyQuestion(ConnMgr inConnMgr, PrimaryKey inQuestionKey, PrimaryKey inTestResultKey, PrimaryKey inTestSeriesKey) {
			InitializeComponent();
			mConnMgr = inConnMgr;
			mLang = CLang.Default;
			mTestResultKey = inTestResultKey;
			mTestSeriesKey = inTestSeriesKey;

			var t = HQ.ActionSys.ActionProcessor.SetupOpenAI (mConnMgr);
			LoadData(inQuestionKey);
			LoadLanguages();

			// Waits at most one millisecond for the OpenAI setup task, so construction is not held
			// up by it.
			t.Wait(1);
		}

		public PrimaryKey OriginalQuestion {
			get { return mOrigKey; }
		}

		public PrimaryKey ModifiedQuestion {
			get { return mModKey; }
		}

		/// <summary>
		/// If no languages are returned, the designer's items are left unchanged. Setting
		/// SelectedItem on the matching language fires cb_Lang_SelectedIndexChanged, which fills
		/// the text boxes.
		/// </summary>
		private void LoadLanguages() {
			List<LangItem> langs = LangItem.GetLanguages(mConnMgr);
			if ((langs == null) || (langs.Count == 0)) {
				return;
			}

			mLoadingLangs = true;
			cb_Lang.Items.Clear();
			foreach (LangItem item in langs) {
				cb_Lang.Items.Add(item);
				if (item.Lang == mLang) {
					cb_Lang.SelectedItem = item;
				}
			}
			mLoadingLangs = false;
		}


		/// <summary>
		/// If the given row has FK_Replaces, it is itself the modification and the original is
		/// loaded through that key. Otherwise the given row is the original, and a modification is
		/// looked up within the current test series.
		/// </summary>
		private void LoadData(PrimaryKey inQuestionKey) {
			DataRow row = LoadQuestion(inQuestionKey);
			if (row == null) {
				throw new Exception("Could not load question to modify.  question=" + (inQuestionKey == null ? "null" : inQuestionKey.Index.ToString()) + "  series=" + mTestSeriesKey.Index + "  result=" + mTestResultKey.Index);
			}

			if (! row.IsNull("FK_Replaces")) {
				mOrigKey = new PrimaryKey(row, "FK_Replaces");
				mModKey = inQuestionKey;
				mOrigRow = LoadQuestion(mOrigKey);
				mModRow = row;
			} else {
				mOrigKey = inQuestionKey;
				mModKey = FindModQuestion(mOrigKey);
				mOrigRow = row;
				mModRow = LoadQuestion(mModKey);
			}


			mOrigTrans = CTranslator.LoadTranslations(mConnMgr, PrimaryKey.EOwner.eTestQuestion, mOrigKey);
			if (mOrigTrans == null) {
				mOrigTrans = new List<CTranslation>();
			}
			// Appended so the default language appears in the list with the row's Question text.
			CTranslation origTrans = new CNewTranslation(CLang.Default, mOrigRow["Question"] as string, PrimaryKey.EOwner.eTestQuestion, null, null);
			mOrigTrans.Add(origTrans);

			if (mModKey != null) {
				mModTrans = CTranslator.LoadTranslations(mConnMgr, PrimaryKey.EOwner.eTestQuestion, mModKey);
				if (mModTrans == null) {
					mModTrans = new List<CTranslation>();
				}
				CTranslation modTrans = new CNewTranslation(CLang.Default, mModRow["Question"] as string, PrimaryKey.EOwner.eTestQuestion, null, null);
				mModTrans.Add(modTrans);
			} else {
				//	Default and/or create the translations
				mModTrans = new List<CTranslation>();
				// With no modification yet, each language is seeded with a translated prefix plus
				// the original text, lowering its first character. For example, "Is it red?"
				// becomes prefix + "is it red?". Empty translations stay empty.
				foreach (CTranslation orig in mOrigTrans) {
					string modText = "";
					if (orig.Translation.Length > 0) {
						string prefixText = CTranslator.Translate(mConnMgr, PrimaryKey.EOwner.eTestQuestion, "Poly_ModQuestionPrefix", orig.Language, "Besides what you stated, ");
						modText = (prefixText + Char.ToLower(orig.Translation[0]) + orig.Translation.Substring(1));
					}

					CTranslation t = new CNewTranslation(orig.Language, modText, PrimaryKey.EOwner.eTestQuestion, null, null);
					mModTrans.Add(t);
				}
			}

			SetupTranslateButton();
		}

		/// <summary>
		/// Pairs the modified default-language translation, as the source, with the selected
		/// language, as the target. Returns (null, null) if the list has no default entry.
		/// </summary>
		private (CTranslation, CLang) GetTranslation {
			get {
				foreach (CTranslation trans in mModTrans) {
					if (trans.Language == CLang.Default) {
						return (trans, mLang);
					}
				}
				return (null, null);
			}
		}

		private void SetupTranslateButton() {
			(CTranslation from, CLang to) = GetTranslation;
			// Enabled only when the selected language differs from the default. The default text
			// has therefore already been saved into the list when the user switched away from it.
			b_Translate.Enabled = (from != null) && (to != null) && (from.Language != to);
			if (b_Translate.Enabled) {
				b_Translate.Text = "Translate from " + from.Language.Name + " to " + to.Name;
			} else {
				b_Translate.Text = "Modify the " + CLang.Default.Name + " text then select the new language";
			}
		}
		#region  Question Loading, etc.

		/// <summary>
		/// Only the first matching row is used if several modifications exist for the series.
		/// </summary>
		private PrimaryKey FindModQuestion(PrimaryKey inOrigKey) {
			string sel = "SELECT PK_Index FROM testquestions WHERE FK_Replaces=@FK_Replaces AND FK_TestSeries=@FK_TestSeries";
			Query q = new Query(mConnMgr, sel, "testquestions");
			q.AddInputParameter("@FK_Replaces", inOrigKey);
			q.AddInputParameter("@FK_TestSeries", mTestSeriesKey);
			DataTable tbl = q.Run();
			q.Close();
			if (tbl.Rows.Count == 0) {
				return null;
			} else {
				return new PrimaryKey(tbl.Rows[0]);
			}
		}

		/// <summary>
		/// Returns null for a null key or when neither the main nor the archive lookup finds the
		/// row.
		/// </summary>
		private DataRow LoadQuestion(PrimaryKey inQuestionKey) {
			if (inQuestionKey == null) {
				return null;
			}

			string sel = "SELECT * FROM testquestions WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, sel, "testquestions");
			inQuestionKey.AddWhereParms(q);
			DataTable tbl = q.Run();
			q.Close();

			// Try again with Archive
			if (tbl.Rows.Count == 0) {
				// The fourth argument repeats the query against the archive.
				q = new Query(mConnMgr, sel, "testquestions", true);
				inQuestionKey.AddWhereParms(q);
				tbl = q.Run();
				q.Close();
			}

			if (tbl.Rows.Count == 0) {
				return null;
			}

			return tbl.Rows[0];
		}
		#endregion
		#endregion


		#region  Event Handlers
		/// <summary>
		/// Saves the text box into the outgoing language before mLang changes, then shows the
		/// incoming language's original and modified text.
		/// </summary>
		private void cb_Lang_SelectedIndexChanged(object sender, EventArgs e) {
			if (! mLoadingLangs) {
				SaveCurrentTranslation();
			}

			LangItem item = cb_Lang.SelectedItem as LangItem;
			mLang = item.Lang;

			CTranslation trans = CTranslation.FindOrCreateTranslation(mOrigTrans, mLang, PrimaryKey.EOwner.eTestQuestion, mOrigKey);
			t_OrigText.Text = trans.Translation;

			trans = CTranslation.FindOrCreateTranslation(mModTrans, mLang, PrimaryKey.EOwner.eTestQuestion, mModKey);
			t_ModText.Text = trans.Translation;

			SetupTranslateButton();
		}

		/// <summary>
		/// Does nothing if no modified translation matches mLang.
		/// </summary>
		private void SaveCurrentTranslation() {
			foreach (CTranslation trans in mModTrans) {
				if (trans.Language == mLang) {
					trans.Translation = t_ModText.Text;
					break;
				}
			}
		}

		/// <summary>
		/// The dialog closes with OK only when DoSave returns true. A declined warning keeps it
		/// open.
		/// </summary>
		private void b_Save_Click(object sender, EventArgs e) {
			if (! DoSave()) {
				return;
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		private void b_Copy_Click(object sender, EventArgs e) {
			t_ModText.Text = t_OrigText.Text;
		}

		/// <summary>
		/// Returns "ERROR" when the list has no default-language entry. That string would then be
		/// written as the Question text.
		/// </summary>
		public string EnglishModification {
			get {
				foreach (CTranslation t in mModTrans) {
					if (t.Language == CLang.Default) {
						return t.Translation;
					}
				}

				return "ERROR";
			}
		}

		/// <summary>
		/// Flushes the text box first, so the visible edit is included in the save.
		/// </summary>
		private bool DoSave() {
			SaveCurrentTranslation();

			bool allTrans = true;
			// Only checks that each original language has a modified entry, not that its text was
			// changed.
			foreach (CTranslation origTrans in mOrigTrans) {
				CTranslation modTrans = CTranslation.FindTranslation(mModTrans, origTrans.Language);
				if (modTrans == null) {
					allTrans = false;
				}
			}

			if (! allTrans) {
				if (MessageBox.Show(this, "This modification is incomplete. One or more translations have not been modified.  Are you sure that you want to save this question?", "Incomplete Modification", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No) {
					return false;
				}
			}

			// The new row copies the original's columns. It links FK_Replaces to the original and
			// takes the current result and series keys. Run returns the new row's key.
			if (mModKey == null) {
				string ins = "INSERT testquestions SET FK_TestTypes=@FK_TestTypes, Question=@Question, FK_TestResults=@FK_TestResults,Type=@Type, Charts=@Charts, ID=@ID, Ordinal=@Ordinal, Deprecated=@Deprecated, FK_TestSeries=@FK_TestSeries,FK_Replaces=@FK_Replaces, FK_RefQuestion=@FK_RefQuestion, AudioDoc=@AudioDoc, DepType=@DepType, AltOrds=@AltOrds";
				NonQuery i = new NonQuery(mConnMgr, ins);
				i.AddInputParameter("@FK_TestTypes", mOrigRow["FK_TestTypes"]);
				i.AddInputParameter("@Question", EnglishModification);
				i.AddInputParameter("@FK_TestResults", mTestResultKey);
				i.AddInputParameter("@Type", mOrigRow["Type"]);
				i.AddInputParameter("@Charts", mOrigRow["Charts"]);
				i.AddInputParameter("@ID", mOrigRow["ID"]);
				i.AddInputParameter("@Ordinal", mOrigRow["Ordinal"]);
				i.AddInputParameter("@Deprecated", mOrigRow["Deprecated"]);
				i.AddInputParameter("@FK_TestSeries", mTestSeriesKey);
				i.AddInputParameter("@FK_Replaces", mOrigKey);
				i.AddInputParameter("@FK_RefQuestion", mOrigRow["FK_RefQuestion"]);
				i.AddInputParameter("@AudioDoc", mOrigRow["AudioDoc"]);
				i.AddInputParameter("@DepType", mOrigRow["DepType"]);
				i.AddInputParameter("@AltOrds", mOrigRow["AltOrds"]);
				mModKey = i.Run(mModKey);
				i.Close();
			} else {
				string updStmt = "UPDATE testquestions SET Question=@Question WHERE " + PrimaryKey.WhereClause;
				NonQuery u = new NonQuery(mConnMgr, updStmt);
				mModKey.AddWhereParms(u);
				u.AddInputParameter("@Question", EnglishModification);
				u.Run();
				u.Close();
			}

			// The default language is skipped because its text lives in the Question column. New
			// translations get the modified key first so they attach to the right row.
			foreach (CTranslation trans in mModTrans) {
				if (trans.Language == CLang.Default) {
					continue;
				}

				if (trans.New) {
					((CNewTranslation)trans).OwnerKey = mModKey;
				}
				trans.Save(mConnMgr);
			}

			return true;
		}

		/// <summary>
		/// The button stays disabled while the request is awaited, so repeated clicks cannot
		/// overlap.
		/// </summary>
		private async void b_Translate_Click(object sender, EventArgs e) {
			IOpenAIService service = HQ.ActionSys.ActionProcessor.OpenAI;
			if (service?.ChatCompletionService == null) {
				return;
			}

			(CTranslation from, CLang to) = GetTranslation;
			if( (from == null) || (to == null)) {
				return;
			}
			b_Translate.Enabled = false;

			ChatCompletionRequest request = new(ChatMessage.CreateFromUser($"Translate the following text from {from.Language.Name} to {to.Name}: {from.Translation}"));
			request.SetResponseFormatWithEnum = Forge.OpenAI.Models.Shared.ResponseFormats.Text;
			// The model name comes from a server setting, falling back to the given default.
			request.Model = mConnMgr.GetServerValue("CHATGPT_MODEL", "gpt-4o");
			var chatResult = await service.ChatCompletionService.GetAsync(request);
			if ((chatResult != null) && chatResult.IsSuccess) {
				foreach (CTranslation trans in mModTrans) {
					if (trans.Language == to) {
						// Takes the first choice. Prefixing "" turns null content into an empty
						// string.
						trans.Translation = "" + chatResult.Result.Choices[0].Message.Content;
						t_ModText.Text = trans.Translation;
						break;
					}
				}
			} else {
				// The button is re-enabled whether the request succeeded or failed.
				MessageBox.Show("OpenAI request failed: " + chatResult?.ErrorResponse.Error.Message, "Error");
			}
			b_Translate.Enabled = true;
		}
		#endregion
	}
}
