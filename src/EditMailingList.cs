/*
 * Shows and edits one mailing list row and writes it back to the maillist table with its division,
 * attachment and child-list rows. The constructor either sets defaults for a new list (null key)
 * or calls LoadData, which fills the controls and the in-memory mHTML, mDivisons and
 * mDocsToAttach, then reads the child lists. The buttons open sub-dialogs that change only those
 * in-memory fields, and nothing reaches the database until DoSave runs. DoSave writes the maillist
 * row first, because every later write uses the key it returns.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	public class EditMailingList : Form
	{
		private ConnMgr mConnMgr;
		/// <summary>
		/// Null while the list is unsaved. Set from the database key after the first DoSave.
		/// </summary>
		private PrimaryKey mListKey;
		/// <summary>
		/// Null for a top-level list. Sent as the ParentList parameter on save.
		/// </summary>
		private PrimaryKey mParentListKey;
		/// <summary>
		/// A null value means all divisions. DoSave then deletes the list's maillist_divs rows
		/// instead of writing any.
		/// </summary>
		private List<PrimaryKey> mDivisons;
		/// <summary>
		/// Each item's Key is its maillist_attachments row and its Data is the document key. DoSave
		/// uses the item's New and Deleted flags to decide whether to insert or delete it. Stays
		/// null until there is at least one attachment.
		/// </summary>
		private List<PKListItem<PrimaryKey>> mDocsToAttach;
		/// <summary>
		/// Mail body saved to the HTML column. Only b_HTML_Click changes it.
		/// </summary>
		private string mHTML;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Read by callers after the dialog closes to get the key of a newly inserted list.
		/// </summary>
		public PrimaryKey	ListKey		{  get { return mListKey; }		}

		public EditMailingList(ConnMgr inConnMgr, PrimaryKey inListKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr = inConnMgr;
			mListKey = inListKey;

			if (mListKey == null)
				PrepareForNew();
			else
				LoadData();

			// Runs after LoadData because it depends on the mParentListKey that LoadData sets.
			SetupUI();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		void SetupUI()
		{
			// Inheriting the repeat setting needs a parent, so the option is disabled without one.
			// With a parent, the date picker is left with its checkbox cleared.
			if (mParentListKey == null)
			{
				rb_Inherit.Enabled = false;
			}
			else
			{
				dt_NextDate.ShowCheckBox = true;
				dt_NextDate.Checked = false;
			}
		}

		void PrepareForNew()
		{
			if (mParentListKey == null)
			{
				rb_RepNo.Checked = true;
				// A new top-level list defaults to a single run tomorrow.
				dt_NextDate.Value = DateTime.Today.AddDays(1);
			}
			else
				rb_Inherit.Checked = true;

			c_Active.Checked = true;
		}

		void LoadData()
		{
			// WhereClause holds placeholders that AddWhereParms fills from the key.
			string sql = "SELECT * FROM maillist WHERE " + PrimaryKey.WhereClause;
			Query query = new Query(mConnMgr, sql, "maillist", false);
			mListKey.AddWhereParms(query);
			DataTable data = query.Run();
			// If the row is missing, the designer defaults stay on the form.
			if (data.Rows.Count == 0)
			{
				query.Close();
				return;
			}

			DataRow row = data.Rows[0];
			if (!row.IsNull("ParentList"))
				mParentListKey = new PrimaryKey(row, "ParentList", PrimaryKey.EOwner.eUnknown);
			t_Name.Text = row["Name"] as string;
			t_Descr.Text = row["Descr"] as string;
			t_Subject.Text = row["Subject"] as string;
			t_From.Text = row["From"] as string;

			c_Active.Checked = Query.ExtractBool(row, "Active", false);

			mHTML = row["HTML"] as string;

			if (row.IsNull("NextRun"))
				dt_NextDate.Checked = false;
			else
			{
				dt_NextDate.Checked = true;
				dt_NextDate.Value = (DateTime) row["NextRun"];
			}

			// The unboxing casts require the stored types to be exactly int, long and byte. Any
			// other column type throws InvalidCastException.
			MailingList.ERepeat repeat = (MailingList.ERepeat) (int) row["Repeat"];

			// A count of 0 leaves the box empty. DoSave writes an empty box back as 0.
			long reps = (long) row["RepeatCount"];
			if (reps > 0)
				t_Reps.Text = reps.ToString();

			// A flag field, so both boxes can be checked at once.
			MailingList.EAttachmentOptions attachOption = (MailingList.EAttachmentOptions) (int) row["AttachmentOptions"];
			c_AttachDARs.Checked = (attachOption & MailingList.EAttachmentOptions.eAttachDARs) != 0;
			c_AttachIRs.Checked = (attachOption & MailingList.EAttachmentOptions.eAttachIRs) != 0;

			// The "New" variants share a radio button with their plain form and differ only by
			// c_RepeatCheckForNew. DoSave rebuilds the enum from that same pair. Any other value
			// leaves every radio button unchecked.
			switch (repeat)
			{
				case MailingList.ERepeat.eInherit:
					rb_Inherit.Checked = true;
					break;

				case MailingList.ERepeat.eOneTime:
				case MailingList.ERepeat.eOneTimeNew:
					rb_RepNo.Checked = true;
					c_RepeatCheckForNew.Checked = (repeat == MailingList.ERepeat.eOneTimeNew);
					break;

				case MailingList.ERepeat.ePeriod:
				case MailingList.ERepeat.ePeriodNew:
					rb_RepPeriod.Checked = true;
					// The stored value is an index into the five designer items of cb_RepPeriod.
					cb_RepPeriod.SelectedIndex = (byte) row["RepeatPeriod"];
					c_RepeatCheckForNew.Checked = (repeat == MailingList.ERepeat.ePeriodNew);
					break;
			}

			// The same Query is reused through Reset for the next two reads.
			sql = "SELECT maillist_attachments.PK_Index, FK_Documents, Filename FROM maillist_attachments INNER JOIN documents ON maillist_attachments.FK_Documents=documents.PK_Index WHERE FK_MailList=@FK_MailList";
			query.Reset(sql);
			query.AddInputParameter("@FK_MailList", mListKey);
			data = query.Run();
			if (data.Rows.Count > 0)
			{
				mDocsToAttach = new List<PKListItem<PrimaryKey>>(data.Rows.Count);
				foreach (DataRow mailAttRow in data.Rows)
				{
					PKListItem<PrimaryKey> doc = new PKListItem<PrimaryKey>(mailAttRow, mailAttRow["Filename"] as string);
					doc.Data = new PrimaryKey(mailAttRow, "FK_Documents", PrimaryKey.EOwner.eUnknown);
					mDocsToAttach.Add(doc);
				}
			}

			// If no rows come back, mDivisons stays null, which means all divisions.
			sql = "SELECT FK_Divisions FROM maillist_divs WHERE FK_MailList=@FK_MailList";
			query.Reset(sql);
			query.AddInputParameter("@FK_MailList", mListKey);
			data = query.Run();
			if (data.Rows.Count > 0)
			{
				mDivisons = new List<PrimaryKey>(data.Rows.Count);
				foreach (DataRow divRow in data.Rows)
					mDivisons.Add(new PrimaryKey(divRow, "FK_Divisions", PrimaryKey.EOwner.eUnknown));
			}

			query.Close();

			LoadChildLists();
		}

		/// <summary>
		/// Refills lv_Children with the lists whose ParentList is this list. Each item's Data keeps
		/// the Active value as loaded, so DoSave can tell which checkboxes the user changed. Called
		/// again after any child is added or edited.
		/// </summary>
		void LoadChildLists()
		{
			lv_Children.Items.Clear();
			string sql = "SELECT PK_Index, Name, Descr, Active FROM maillist WHERE ParentList=@ParentList ORDER BY Name";
			Query query = new Query(mConnMgr, sql, "maillist", false);
			query.AddInputParameter("@ParentList", mListKey);
			DataTable data = query.Run();
			// Closed before the loop, because the DataTable is already filled.
			query.Close();
			foreach (DataRow row in data.Rows)
			{
				string[] cols = new string[2];
				cols[0] = row["Name"] as string;
				cols[1] = row["Descr"] as string;
				PKListItem<bool> item = new PKListItem<bool>(row, cols);
				item.Data = Query.ExtractBool(row, "Active", false);
				item.Checked = item.Data;
				lv_Children.Items.Add(item);
			}
		}

		private void rb_RepPeriod_CheckedChanged(object sender, EventArgs e)
		{
			// The period and repeat count apply only to periodic repeats.
			cb_RepPeriod.Enabled = rb_RepPeriod.Checked;
			t_Reps.Enabled = cb_RepPeriod.Enabled;
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			if (!DoSave())
				return;

			DialogResult = DialogResult.OK;
			Close();
		}

		bool DoSave()
		{
			// With no period selected, 0 is stored.
			int period = cb_RepPeriod.SelectedIndex;
			if (period < 0)
				period = 0;

			// Falls back to one-time if no radio button is checked.
			MailingList.ERepeat repeat = MailingList.ERepeat.eOneTime;
			if (rb_Inherit.Checked)
				repeat = MailingList.ERepeat.eInherit;
			else if (rb_RepNo.Checked)
				repeat = c_RepeatCheckForNew.Checked ? MailingList.ERepeat.eOneTimeNew : MailingList.ERepeat.eOneTime;
			else if (rb_RepPeriod.Checked)
				repeat = c_RepeatCheckForNew.Checked ? MailingList.ERepeat.ePeriodNew : MailingList.ERepeat.ePeriod;

			MailingList.EAttachmentOptions attachOption = MailingList.EAttachmentOptions.eNone;
			if (c_AttachDARs.Checked)
				attachOption |= MailingList.EAttachmentOptions.eAttachDARs;
			if (c_AttachIRs.Checked)
				attachOption |= MailingList.EAttachmentOptions.eAttachIRs;

			// MySQL INSERT/UPDATE ... SET form. The backticks quote Repeat and From, which are
			// reserved words.
			string sql = (mListKey == null ? "INSERT " : "UPDATE ");
			sql += " maillist SET ParentList=@ParentList, Name=@Name, Descr=@Descr, Active=@Active, NextRun=@NextRun, `Repeat`=@Repeat, RepeatCount=@RepeatCount, AttachmentOptions=@AttachmentOptions,RepeatPeriod=@RepeatPeriod, HTML=@HTML, Subject=@Subject, `From`=@From";
			if (mListKey != null)
				sql += " WHERE " + PrimaryKey.WhereClause;

			NonQuery nonQuery = new NonQuery(mConnMgr, sql);
			if (mListKey != null)
				mListKey.AddWhereParms(nonQuery);

			nonQuery.AddInputParameter("@ParentList", mParentListKey);
			nonQuery.AddInputParameter("@Name", t_Name.Text);
			nonQuery.AddInputParameter("@Descr", t_Descr.Text);
			nonQuery.AddInputParameter("@HTML", mHTML);
			nonQuery.AddInputParameter("@Subject", t_Subject.Text);
			nonQuery.AddInputParameter("@From", t_From.Text);
			nonQuery.AddInputParameter("@Active", c_Active.Checked);
			nonQuery.AddInputParameter("@Repeat", (int) repeat);
			// An empty box stores 0. Non-numeric text makes int.Parse throw FormatException out of
			// DoSave.
			nonQuery.AddInputParameter("@RepeatCount", (t_Reps.TextLength == 0) ? 0 : int.Parse(t_Reps.Text));
			nonQuery.AddInputParameter("@RepeatPeriod", period);
			nonQuery.AddInputParameter("@AttachmentOptions", (int) attachOption);
			if (dt_NextDate.Checked)
				nonQuery.AddInputParameter("@NextRun", dt_NextDate.Value.Date);
			else
				nonQuery.AddInputParameter("@NextRun", (PrimaryKey) null);

			// For an insert this returns the new key. The division, attachment and child writes
			// below depend on it.
			mListKey = nonQuery.Run(mListKey);

			if (mDivisons != null)
			{
				// REPLACE inserts or overwrites one row for each selected division.
				sql = "REPLACE maillist_divs SET FK_MailList=@FK_MailList, FK_Divisions=@FK_Divisions";
				foreach (PrimaryKey divKey in mDivisons)
				{
					nonQuery.Reset(sql);
					nonQuery.AddInputParameter("@FK_MailList", mListKey);
					nonQuery.AddInputParameter("@FK_Divisions", divKey);
					nonQuery.Run();
				}
			}
			else
			{
				sql = "DELETE FROM maillist_divs WHERE FK_MailList=@FK_MailList";
				nonQuery.Reset(sql);
				nonQuery.AddInputParameter("@FK_MailList", mListKey);
				nonQuery.Run();
			}

			// Items that are neither New nor Deleted are already stored and are skipped.
			if (mDocsToAttach != null)
			{
				foreach (PKListItem<PrimaryKey> item in mDocsToAttach)
				{
					if (item.Deleted)
					{
						sql = "DELETE FROM maillist_attachments WHERE " + PrimaryKey.WhereClause;
						nonQuery.Reset(sql);
						item.Key.AddWhereParms(nonQuery);
						nonQuery.Run();
					}
					else if (item.New)
					{
						sql = "INSERT maillist_attachments SET FK_MailList=@FK_MailList, FK_Documents=@FK_Documents";
						nonQuery.Reset(sql);
						nonQuery.AddInputParameter("@FK_MailList", mListKey);
						nonQuery.AddInputParameter("@FK_Documents", item.Data);
						// The item keeps its new row key, so a later delete can find it.
						item.Key = nonQuery.Run(item.Key);
					}
				}
			}

			// Only children whose checkbox differs from the loaded Active value are updated.
			sql = "UPDATE maillist SET Active=@Active WHERE " + PrimaryKey.WhereClause;
			foreach (PKListItem<bool> item in lv_Children.Items)
			{
				if (item.Checked != item.Data)
				{
					nonQuery.Reset(sql);
					nonQuery.AddInputParameter("@Active", item.Checked);
					item.Key.AddWhereParms(nonQuery);
					nonQuery.Run();
				}
			}

			nonQuery.Close();
			return true;
		}

		private void b_HTML_Click(object sender, EventArgs e)
		{
			RTFEditor editor = new RTFEditor(mHTML, false);
			DialogResult result = editor.ShowDialog(this);
			if (result == DialogResult.Cancel)
				return;

			// Only the editor's PlainText is kept, and it is stored as the HTML column.
			mHTML = editor.PlainText;
		}

		private void b_Divisions_Click(object sender, EventArgs e)
		{
			// The dialog opens with the current selection, which is null for all divisions.
			SelectDivision dialog = new SelectDivision(mConnMgr, mDivisons, PrimaryKey.EOwner.eUser, null, false);
			DialogResult result = dialog.ShowDialog(this);
			if (result == DialogResult.Cancel)
				return;

			if (dialog.AllDivisions)
			{
				mDivisons = null;
				return;
			}

			mDivisons = new List<PrimaryKey>();
			foreach (PrimaryKey divKey in dialog.SelectedDivisions)
				mDivisons.Add(divKey);
		}

		private void b_AddMailList_Click(object sender, EventArgs e)
		{
			// A null child key asks EditMailingListSource for a new child under this list. A Retry
			// result opens the property editor for the list it created.
			EditMailingListSource editor = new EditMailingListSource(mConnMgr, mListKey, null, mDivisons, true);
			DialogResult result = editor.ShowDialog(this);
			if (result == DialogResult.Cancel)
				return;

			if (result == DialogResult.Retry)
			{
				EditMailingList propEditor = new EditMailingList(mConnMgr, editor.ListKey);
				result = propEditor.ShowDialog(this);
				if (result == DialogResult.Cancel)
					return;
			}

			LoadChildLists();
		}

		private void b_EditMailList_Click(object sender, EventArgs e)
		{
			DoEditChild();
		}

		private void lv_Children_DoubleClick(object sender, EventArgs e)
		{
			DoEditChild();
		}

		private void DoEditChild()
		{
			// MultiSelect is off, so index 0 is the only possible selection.
			if (lv_Children.SelectedItems.Count == 0)
				return;

			PKListItem item = (PKListItem) lv_Children.SelectedItems[0];
			EditMailingListSource editor = new EditMailingListSource(mConnMgr, mListKey, item.Key, mDivisons, true);
			DialogResult result = editor.ShowDialog(this);
			if (result == DialogResult.Cancel)
				return;
			if (result == DialogResult.Retry)
			{
				EditMailingList propEditor = new EditMailingList(mConnMgr, item.Key);
				result = propEditor.ShowDialog(this);
				if (result == DialogResult.Cancel)
					return;
			}

			LoadChildLists();
		}

		private void b_EditSelfSource_Click(object sender, EventArgs e)
		{
			// A new list is saved first so the source editor gets a real key. If the save fails,
			// the editor is not opened.
			if (mListKey == null)
			{
				if (!DoSave())
					return;
			}

			EditMailingListSource editor = new EditMailingListSource(mConnMgr, mParentListKey, mListKey, mDivisons, false);
			editor.ShowDialog(this);
		}

		/// <summary>
		/// Kept as a field so DocSelected can add rows while the dialog is open. Null at other
		/// times.
		/// </summary>
		PKListDialog mAttachmentDialog;
		private void b_AttachDocuments_Click(object sender, EventArgs e)
		{
			mAttachmentDialog = new PKListDialog("Attachments", "Documents to be attached to mailings", true);
			mAttachmentDialog.Checkboxes = true;
			mAttachmentDialog.AddColumn("Document");
			mAttachmentDialog.SetOtherButton("Add...", AddDocHandler);
			if (mDocsToAttach != null)
			{
				foreach (PKListItem<PrimaryKey> doc in mDocsToAttach)
					mAttachmentDialog.AddRow(doc, !doc.Deleted);
			}

			DialogResult result = mAttachmentDialog.ShowDialog(this);
			// On Cancel, mDocsToAttach is left untouched.
			if (result == DialogResult.Cancel)
			{
				mAttachmentDialog.ClearAllItems();
				mAttachmentDialog = null;
				return;
			}

			if (mDocsToAttach == null)
				mDocsToAttach = new List<PKListItem<PrimaryKey>>();

			//Go through the changes.
			System.Collections.Generic.List<PKListItem> items = mAttachmentDialog.GetAllItems();
			mAttachmentDialog.ClearAllItems();
			// Merges the dialog's rows into mDocsToAttach by Key. Example: an unchecked stored
			// attachment is flagged Deleted, while an unchecked unsaved one is removed outright.
			// An unmatched checked row, such as one just added, is appended as new.
			foreach (PKListItem<PrimaryKey> item in items)
			{
				bool newMail = false;

				foreach (PKListItem<PrimaryKey> savedAttachment in mDocsToAttach)
				{
					if (item.Key == savedAttachment.Key)
					{
						newMail = true;

						if (item.Checked)
							break;

						// Removing inside the foreach is allowed only because the loop breaks
						// right after.
						if (savedAttachment.New)
							mDocsToAttach.Remove(savedAttachment);
						else
							savedAttachment.Deleted = true;

						break;
					}
				}

				if (!newMail && item.Checked)
					mDocsToAttach.Add(item);
			}

			mAttachmentDialog = null;
		}

		/// <summary>
		/// The Documents dialog calls DocSelected for each document the user picks.
		/// </summary>
		private void AddDocHandler(object sender, EventArgs e)
		{
			Documents documents = new Documents(mConnMgr);
			documents.AllowSelect = true;
			documents.SetDocumentSelectedDelegate(DocSelected);
			documents.ShowDialog(this);
		}

		/// <summary>
		/// Wraps the picked document as a checked row whose Data is the document key. The merge in
		/// b_AttachDocuments_Click then treats it as new.
		/// </summary>
		private bool DocSelected(PKListItem inDoc)
		{
			PKListItem<PrimaryKey> doc = new PKListItem<PrimaryKey>(inDoc.Text);
			doc.Data = inDoc.Key;
			doc.Checked = true;
			mAttachmentDialog.AddRow(doc);
			return true;
		}



		#region Windows Form Designer generated code
		/// <summary>
		/// cb_RepPeriod gets five items here, and their indexes are what is stored as RepeatPeriod.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditMailingList));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.t_Descr = new System.Windows.Forms.TextBox();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.rb_RepNo = new System.Windows.Forms.RadioButton();
			this.rb_RepPeriod = new System.Windows.Forms.RadioButton();
			this.cb_RepPeriod = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.t_Reps = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.dt_NextDate = new System.Windows.Forms.DateTimePicker();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.c_Active = new System.Windows.Forms.CheckBox();
			this.b_HTML = new System.Windows.Forms.Button();
			this.t_Subject = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.b_Variables = new System.Windows.Forms.Button();
			this.rb_Inherit = new System.Windows.Forms.RadioButton();
			this.b_AddMailList = new System.Windows.Forms.Button();
			this.lv_Children = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.b_EditSelfSource = new System.Windows.Forms.Button();
			this.b_EditMailList = new System.Windows.Forms.Button();
			this.b_Divisions = new System.Windows.Forms.Button();
			this.c_RepeatCheckForNew = new System.Windows.Forms.CheckBox();
			this.t_From = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.b_AttachDocuments = new System.Windows.Forms.Button();
			this.c_AttachDARs = new System.Windows.Forms.CheckBox();
			this.c_AttachIRs = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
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
			// t_Descr
			// 
			resources.ApplyResources(this.t_Descr, "t_Descr");
			this.t_Descr.Name = "t_Descr";
			// 
			// t_Name
			// 
			resources.ApplyResources(this.t_Name, "t_Name");
			this.t_Name.Name = "t_Name";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// rb_RepNo
			// 
			resources.ApplyResources(this.rb_RepNo, "rb_RepNo");
			this.rb_RepNo.Name = "rb_RepNo";
			this.rb_RepNo.UseVisualStyleBackColor = true;
			// 
			// rb_RepPeriod
			// 
			resources.ApplyResources(this.rb_RepPeriod, "rb_RepPeriod");
			this.rb_RepPeriod.Name = "rb_RepPeriod";
			this.rb_RepPeriod.UseVisualStyleBackColor = true;
			this.rb_RepPeriod.CheckedChanged += new System.EventHandler(this.rb_RepPeriod_CheckedChanged);
			// 
			// cb_RepPeriod
			// 
			resources.ApplyResources(this.cb_RepPeriod, "cb_RepPeriod");
			this.cb_RepPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_RepPeriod.FormattingEnabled = true;
			this.cb_RepPeriod.Items.AddRange(new object[] {
            resources.GetString("cb_RepPeriod.Items"),
            resources.GetString("cb_RepPeriod.Items1"),
            resources.GetString("cb_RepPeriod.Items2"),
            resources.GetString("cb_RepPeriod.Items3"),
            resources.GetString("cb_RepPeriod.Items4")});
			this.cb_RepPeriod.Name = "cb_RepPeriod";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// t_Reps
			// 
			resources.ApplyResources(this.t_Reps, "t_Reps");
			this.t_Reps.Name = "t_Reps";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// dt_NextDate
			// 
			resources.ApplyResources(this.dt_NextDate, "dt_NextDate");
			this.dt_NextDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_NextDate.Name = "dt_NextDate";
			this.dt_NextDate.ShowCheckBox = true;
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// c_Active
			// 
			resources.ApplyResources(this.c_Active, "c_Active");
			this.c_Active.Checked = true;
			this.c_Active.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_Active.Name = "c_Active";
			this.c_Active.UseVisualStyleBackColor = true;
			// 
			// b_HTML
			// 
			resources.ApplyResources(this.b_HTML, "b_HTML");
			this.b_HTML.Name = "b_HTML";
			this.b_HTML.UseVisualStyleBackColor = true;
			this.b_HTML.Click += new System.EventHandler(this.b_HTML_Click);
			// 
			// t_Subject
			// 
			resources.ApplyResources(this.t_Subject, "t_Subject");
			this.t_Subject.Name = "t_Subject";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// b_Variables
			// 
			resources.ApplyResources(this.b_Variables, "b_Variables");
			this.b_Variables.Name = "b_Variables";
			this.b_Variables.UseVisualStyleBackColor = true;
			// 
			// rb_Inherit
			// 
			resources.ApplyResources(this.rb_Inherit, "rb_Inherit");
			this.rb_Inherit.Name = "rb_Inherit";
			this.rb_Inherit.UseVisualStyleBackColor = true;
			// 
			// b_AddMailList
			// 
			resources.ApplyResources(this.b_AddMailList, "b_AddMailList");
			this.b_AddMailList.Name = "b_AddMailList";
			this.b_AddMailList.UseVisualStyleBackColor = true;
			this.b_AddMailList.Click += new System.EventHandler(this.b_AddMailList_Click);
			// 
			// lv_Children
			// 
			resources.ApplyResources(this.lv_Children, "lv_Children");
			this.lv_Children.CheckBoxes = true;
			this.lv_Children.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.lv_Children.FullRowSelect = true;
			this.lv_Children.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lv_Children.MultiSelect = false;
			this.lv_Children.Name = "lv_Children";
			this.lv_Children.UseCompatibleStateImageBehavior = false;
			this.lv_Children.View = System.Windows.Forms.View.Details;
			this.lv_Children.DoubleClick += new System.EventHandler(this.lv_Children_DoubleClick);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// b_EditSelfSource
			// 
			resources.ApplyResources(this.b_EditSelfSource, "b_EditSelfSource");
			this.b_EditSelfSource.Name = "b_EditSelfSource";
			this.b_EditSelfSource.UseVisualStyleBackColor = true;
			this.b_EditSelfSource.Click += new System.EventHandler(this.b_EditSelfSource_Click);
			// 
			// b_EditMailList
			// 
			resources.ApplyResources(this.b_EditMailList, "b_EditMailList");
			this.b_EditMailList.Name = "b_EditMailList";
			this.b_EditMailList.UseVisualStyleBackColor = true;
			this.b_EditMailList.Click += new System.EventHandler(this.b_EditMailList_Click);
			// 
			// b_Divisions
			// 
			resources.ApplyResources(this.b_Divisions, "b_Divisions");
			this.b_Divisions.Name = "b_Divisions";
			this.b_Divisions.UseVisualStyleBackColor = true;
			this.b_Divisions.Click += new System.EventHandler(this.b_Divisions_Click);
			// 
			// c_RepeatCheckForNew
			// 
			resources.ApplyResources(this.c_RepeatCheckForNew, "c_RepeatCheckForNew");
			this.c_RepeatCheckForNew.Name = "c_RepeatCheckForNew";
			this.c_RepeatCheckForNew.UseVisualStyleBackColor = true;
			// 
			// t_From
			// 
			resources.ApplyResources(this.t_From, "t_From");
			this.t_From.Name = "t_From";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.b_AttachDocuments);
			this.groupBox1.Controls.Add(this.c_AttachDARs);
			this.groupBox1.Controls.Add(this.c_AttachIRs);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// b_AttachDocuments
			// 
			resources.ApplyResources(this.b_AttachDocuments, "b_AttachDocuments");
			this.b_AttachDocuments.Name = "b_AttachDocuments";
			this.b_AttachDocuments.UseVisualStyleBackColor = true;
			this.b_AttachDocuments.Click += new System.EventHandler(this.b_AttachDocuments_Click);
			// 
			// c_AttachDARs
			// 
			resources.ApplyResources(this.c_AttachDARs, "c_AttachDARs");
			this.c_AttachDARs.Name = "c_AttachDARs";
			this.c_AttachDARs.UseVisualStyleBackColor = true;
			// 
			// c_AttachIRs
			// 
			resources.ApplyResources(this.c_AttachIRs, "c_AttachIRs");
			this.c_AttachIRs.Name = "c_AttachIRs";
			this.c_AttachIRs.UseVisualStyleBackColor = true;
			// 
			// EditMailingList
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.t_From);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.c_RepeatCheckForNew);
			this.Controls.Add(this.b_Divisions);
			this.Controls.Add(this.b_EditMailList);
			this.Controls.Add(this.b_EditSelfSource);
			this.Controls.Add(this.lv_Children);
			this.Controls.Add(this.rb_Inherit);
			this.Controls.Add(this.b_Variables);
			this.Controls.Add(this.b_AddMailList);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.t_Subject);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.b_HTML);
			this.Controls.Add(this.c_Active);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.dt_NextDate);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.t_Reps);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.cb_RepPeriod);
			this.Controls.Add(this.rb_RepPeriod);
			this.Controls.Add(this.rb_RepNo);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.t_Name);
			this.Controls.Add(this.t_Descr);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditMailingList";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_Descr;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.RadioButton rb_RepNo;
		private System.Windows.Forms.RadioButton rb_RepPeriod;
		private System.Windows.Forms.ComboBox cb_RepPeriod;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox t_Reps;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.DateTimePicker dt_NextDate;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.CheckBox c_Active;
		private System.Windows.Forms.Button b_HTML;
		private System.Windows.Forms.TextBox t_Subject;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Button b_AddMailList;
		private System.Windows.Forms.Button b_Variables;
		private System.Windows.Forms.RadioButton rb_Inherit;
		private System.Windows.Forms.ListView lv_Children;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button b_EditSelfSource;
		private System.Windows.Forms.Button b_EditMailList;
		private System.Windows.Forms.Button b_Divisions;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.CheckBox c_RepeatCheckForNew;
		private System.Windows.Forms.TextBox t_From;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button b_AttachDocuments;
		private System.Windows.Forms.CheckBox c_AttachDARs;
		private System.Windows.Forms.CheckBox c_AttachIRs;
	}
}
