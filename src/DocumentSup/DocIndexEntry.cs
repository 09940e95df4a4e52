/*
 * A WinForms control that shows one fringe type with its linked document, page range and optional
 * linked date, and writes changes to the testfringe table. The constructor fills it through
 * LoadData, which turns stored zero-based page indices into one-based text and works out who owns
 * the date. Buttons and edits set mChanged or mDateChanged, with ChangeDoc and the page buttons
 * reading the displayed document's key, name and current page from mFuncs. Save then inserts,
 * deletes or updates the testfringe row, depending on whether a fringe key and a document key
 * exist, tells invoicing, and finally runs SaveDate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ.DocumentSup
{
	/// <summary>
	/// Summary description for DocIndexEntry.
	/// </summary>
	public class DocIndexEntry : UserControl
	{
		private System.ComponentModel.IContainer components;
		private Label l_FringeName;
		private Button b_AllPages;
		private Label l_DocName;
		private Label label1;
		private Button b_FirstPage;
		private TextBox t_FirstPage;
		private Label label2;
		private Label label3;
		private TextBox t_LastPage;
		private Button b_LastPage;
		PictureBox pb_IsSet;
		private Button b_PrevPage;
		private Button b_NextPage;
		private Button b_Clear;
		private DateTimePicker dt_LinkedDate;

		/// <summary>
		/// Built from the row's own primary key, and matched against the key lists passed to
		/// ShouldSetDocument and SetDocument.
		/// </summary>
		PrimaryKey mFringeType;
		PrimaryKey.EOwner mOwner;
		PrimaryKey mOwnerKey;
		/// <summary>
		/// Start equal to the entry owner, but LoadData can redirect them to a sch_polygraph row.
		/// </summary>
		PrimaryKey.EOwner mDateOwner;
		PrimaryKey mDateOwnerKey;
		/// <summary>
		/// Null until a testfringe row exists; Save inserts when it is null and sets it back to
		/// null after a delete.
		/// </summary>
		PrimaryKey mFringeKey;
		/// <summary>
		/// Null means no document is linked; Save and ChangeDoc branch on it.
		/// </summary>
		PrimaryKey mDocKey = null;

		bool mChanged = false;
		bool mDateChanged = false;
		DocIndex.SDocInterface mFuncs;
		DatesSupport.CDateInfo mDocLinkedDate;

		public DocIndexEntry(ConnMgr inConnMgr, DataRow row, DocIndex.SDocInterface funcs, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			var Validator = new DigitFilter(t_FirstPage);
			Validator = new DigitFilter(t_LastPage);

			mOwner = mDateOwner = inOwner;
			mOwnerKey = mDateOwnerKey = inOwnerKey;
			mFuncs = funcs;

			// Must follow the field assignments, because LoadData reads mDateOwner, mOwnerKey and
			// mFuncs.
			LoadData(inConnMgr, row);
		}

		public PrimaryKey FringeTypeKey { get { return mFringeType; } }


		/// <summary>
		/// True only when the fringe type is in the list and no document is linked yet;
		/// inDocumentKey is not read.
		/// </summary>
		public bool ShouldSetDocument(List<PrimaryKey> inFringeKeys, PrimaryKey inDocumentKey)
		{
			if (!inFringeKeys.Contains(mFringeType))
				return false;

			if (mDocKey != null)
				return false;

			return true;
		}

		/// <summary>
		/// If ChangeDoc finds the displayed document already linked, it returns false and the page
		/// boxes stay as they are. The pages are taken as one-based: an inFirstPage of 3 is saved
		/// as index 2, and a null last page is saved as null.
		/// </summary>
		public bool SetDocument(List<PrimaryKey> inFringeKeys, PrimaryKey inDocumentKey, int inFirstPage, int? inLastPage)
		{
			if (!inFringeKeys.Contains(mFringeType))
				return false;

			if (!ChangeDoc())
				return false;

			t_FirstPage.Text = inFirstPage.ToString();
			t_LastPage.Text = inLastPage == null ? "" : inLastPage.ToString();

			return true;
		}

		/// <summary>
		/// Applies only when this entry has a linked date whose usage code matches; a null date
		/// unchecks the picker.
		/// </summary>
		public bool SetDate(string inDateCode, DateTime? inDate)
		{
			if (mDocLinkedDate == null)
				return false;

			if (mDocLinkedDate.UsageCode != inDateCode)
				return false;

			if (inDate == null)
				dt_LinkedDate.Checked = false;
			else
			{
				dt_LinkedDate.Value = (DateTime)inDate;
				dt_LinkedDate.Checked = true;
			}

			return true;
		}

		void LoadData(ConnMgr inConnMgr, DataRow row)
		{
			mFringeType = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);

			l_FringeName.Text = row["Name"] as string;
			l_DocName.Text = row["FileName"] as string;

			if (!row.IsNull("FringeKey"))
				mFringeKey = new PrimaryKey(row, "FringeKey", PrimaryKey.EOwner.eUnknown);

			if (!row.IsNull("DocKey"))
				mDocKey = new PrimaryKey(row, "DocKey", PrimaryKey.EOwner.eUnknown);

			// Stored indices are zero-based, so a DocFirstPage of 0 shows as "1".
			if (!row.IsNull("DocFirstPage"))
				t_FirstPage.Text = ((int)row["DocFirstPage"] + 1).ToString();

			if (!row.IsNull("DocLastPage"))
				t_LastPage.Text = ((int)row["DocLastPage"] + 1).ToString();

			// The boxed value is a long and must be unboxed as long before it is narrowed to int
			// for the enum.
			Tests.EFringeOptions Options = (Tests.EFringeOptions)(int)(long)row["Options"];

			// Green means a document is linked, and red means the fringe is mandatory but
			// unlinked; otherwise the designer's blue stays.
			if (mDocKey != null)
				l_FringeName.BackColor = Color.DarkGreen;
			else if ((Options & Tests.EFringeOptions.eMandatory) != 0)
				l_FringeName.BackColor = Color.DarkRed;

			if (!row.IsNull("DocLinkedDateUsageCode"))
			{
				// For a test series, the date belongs to the sch_polygraph row whose FK_TestSeries
				// matches, and a null from QuickQuery keeps the picker hidden. Other owners keep
				// the owner key.
				switch (mDateOwner)
				{
					case PrimaryKey.EOwner.eTestSeries:
						{
							mDateOwner = PrimaryKey.EOwner.eSchPolygraph;
							mDateOwnerKey = Query.QuickQuery(
												inConnMgr,
												"FK_TestSeries",
												mDateOwnerKey,
												"sch_polygraph",
												"PK_Index",
												(PrimaryKey)null);
						}
						break;
					case PrimaryKey.EOwner.eSchPolygraph:
						mDateOwnerKey = mOwnerKey;
						break;
				}

				if (mDateOwnerKey != null)
				{
					string UsageCode = row["DocLinkedDateUsageCode"] as string;

					dt_LinkedDate.Visible = true;

					mDocLinkedDate = DatesSupport.GetDate(inConnMgr, mDateOwner, mDateOwnerKey, UsageCode);

					// With no stored date, a placeholder dated today is built from the row's name
					// and description; SaveDate uses DateKey to choose between UpdateDate and
					// AddDate.
					if (mDocLinkedDate == null)
						mDocLinkedDate = new DatesSupport.CDateInfo(
												row["DocLinkedDateName"] as string,
												DateTime.Today,
												row["DocLinkedDateDescr"] as string,
												UsageCode);
					else
					{
						if (mDocLinkedDate.CurrentDate != null)
						{
							dt_LinkedDate.Value = (DateTime)mDocLinkedDate.CurrentDate;
							dt_LinkedDate.Checked = true;
						}
					}
				}
			}

			// The page step buttons appear only when the linked document is the one on display.
			if (mDocKey != null && mDocKey == mFuncs.GetDocKey())
			{
				b_PrevPage.Visible = true;
				b_NextPage.Visible = true;
			}

			// Reset last, because the text and picker assignments above raise TextChanged and
			// ValueChanged.
			mChanged = false;
			mDateChanged = false;
		}

		public async Task Save(ConnMgr inConnMgr)
		{
			// With no page or document change, only the date is saved.
			if (!mChanged)
			{
				SaveDate(inConnMgr);
				return;
			}

			PrimaryKey DisplayDocKey = mFuncs.GetDocKey();

			// Neither branch below runs, and the date is not saved, when no document is displayed
			// or the entry is linked to a different one.
			if (DisplayDocKey == null)
				return;

			if (mDocKey != null && mDocKey != DisplayDocKey)
				return;

			// Connect To Doc (displayed)
			if (mDocKey == null && pb_IsSet.Visible)
				mDocKey = DisplayDocKey;

			// With nothing linked and no existing row, there is nothing to insert or delete.
			if (mDocKey == null && mFringeKey == null)
				return;

			// One-based text becomes a zero-based index, and empty becomes null: "5" is saved as
			// 4.
			int? FirstPageNdx = t_FirstPage.Text.Length == 0 ? null as int? : int.Parse(t_FirstPage.Text) - 1;
			int? LastPageNdx = t_LastPage.Text.Length == 0 ? null as int? : int.Parse(t_LastPage.Text) - 1;

			if (mFringeKey == null)
			{
				PrimaryKey PolyKey = null;
				PrimaryKey TestKey = null;

				// The owner decides which foreign key is filled. A test series uses its first
				// top-level test result (ParentTest IS NULL) and saves nothing if there is none;
				// other owners leave both keys null.
				switch (mOwner)
				{
					case PrimaryKey.EOwner.eSchPolygraph:
						PolyKey = mOwnerKey;
						break;
					case PrimaryKey.EOwner.eTestResult:
						TestKey = mOwnerKey;
						break;
					case PrimaryKey.EOwner.eTestSeries:
						{
							var Qry = new Query(inConnMgr,
												"SELECT PK_Index FROM testresults WHERE FK_TestSeries=@FK_TestSeries AND ParentTest IS NULL",
												"testresults",
												false
												);
							Qry.AddInputParameter("@FK_TestSeries", mOwnerKey);
							DataTable Table = Qry.Run();
							Qry.Close();

							if (Table.Rows.Count == 0)
								return;

							TestKey = new PrimaryKey(Table.Rows[0], PrimaryKey.EOwner.eUnknown);
						}
						break;
				}

				string Insert = "INSERT testfringe SET " +
								"FK_TestFringeTypes=@FK_TestFringeTypes " +
								",TextValue=@TextValue" +
								", FK_TestResults=@FK_TestResults" +
								", FK_SchPolygraph=@FK_SchPolygraph" +
								",FK_Documents=@FK_Documents" +
								", DocFirstPage=@DocFirstPage" +
								", DocLastPage=@DocLastPage";
				NonQuery InsertCmd = new NonQuery(inConnMgr, Insert);
				InsertCmd.AddInputParameter("@FK_TestFringeTypes", mFringeType);
				InsertCmd.AddInputParameter("@TextValue", mFuncs.GetDocName());
				InsertCmd.AddInputParameter("@FK_TestResults", TestKey);
				InsertCmd.AddInputParameter("@FK_SchPolygraph", PolyKey);
				InsertCmd.AddInputParameter("@FK_Documents", mDocKey);
				InsertCmd.AddInputParameter("@DocFirstPage", FirstPageNdx);
				InsertCmd.AddInputParameter("@DocLastPage", LastPageNdx);

				// The returned key becomes mFringeKey, so the next Save updates or deletes this
				// row instead of inserting again.
				mFringeKey = InsertCmd.Run(mFringeKey);
				InsertCmd.Close();
			}
			else if (mDocKey == null)
			{
				// Reached after Clear: the row exists but no document is linked, so the row is
				// deleted.
				string DeleteStr = "DELETE FROM testfringe WHERE " + PrimaryKey.WhereClause;
				NonQuery DeleteCmd = new NonQuery(inConnMgr, DeleteStr);

				mFringeKey.AddWhereParms(DeleteCmd);
				DeleteCmd.Run();
				DeleteCmd.Close();

				mFringeKey = null;
			}
			else
			{
				// Changes only the text, document and pages; the fringe type and owner keys stay
				// as inserted.
				string UpdateStr = "UPDATE testfringe SET " +
									"TextValue=@TextValue" +
									", FK_Documents=@FK_Documents" +
									", DocFirstPage=@DocFirstPage" +
									", DocLastPage=@DocLastPage " +
									"WHERE " + PrimaryKey.WhereClause;
				NonQuery UpdateCmd = new NonQuery(inConnMgr, UpdateStr);

				mFringeKey.AddWhereParms(UpdateCmd);

				UpdateCmd.AddInputParameter("@TextValue", mFuncs.GetDocName());
				UpdateCmd.AddInputParameter("@FK_Documents", mDocKey);
				UpdateCmd.AddInputParameter("@DocFirstPage", FirstPageNdx);
				UpdateCmd.AddInputParameter("@DocLastPage", LastPageNdx);

				UpdateCmd.Run();
				UpdateCmd.Close();
			}

			// Runs after any of the three branches, including a delete where mDocKey is null.
			await Accounting.InvoiceMgr.DocumentIndexChanged(inConnMgr, mFringeType, mDocKey);
			SaveDate(inConnMgr);
		}

		/// <summary>
		/// If checked with an existing DateKey, it updates only when the value differs; if checked
		/// without one, it adds a built-in date. If unchecked, it nulls an existing date and does
		/// nothing otherwise.
		/// </summary>
		void SaveDate(ConnMgr inConnMgr)
		{
			if (!mDateChanged)
				return;

			if (mDocLinkedDate == null)      // Doc Fringe doesn't support date
				return;

			if (dt_LinkedDate.Checked)
			{
				if (mDocLinkedDate.DateKey != null)
				{
					if (dt_LinkedDate.Value != mDocLinkedDate.CurrentDate)
					{
						mDocLinkedDate.CurrentDate = dt_LinkedDate.Value;
						DatesSupport.UpdateDate(inConnMgr, mDocLinkedDate);
					}
				}
				else
					DatesSupport.AddDate(inConnMgr,
										dt_LinkedDate.Value, mDateOwner, mDateOwnerKey,
										mDocLinkedDate.Name, mDocLinkedDate.Descr,
										DatesSupport.EFlags.eBuiltIn, mDocLinkedDate.UsageCode);
			}
			else
			{
				if (mDocLinkedDate.DateKey != null)
				{
					mDocLinkedDate.CurrentDate = null;
					DatesSupport.UpdateDate(inConnMgr, mDocLinkedDate);
				}
			}
		}


		/// <summary>
		/// Links the entry to the displayed document and shows the tick and page buttons; returns
		/// false if it is already linked to it.
		/// </summary>
		bool ChangeDoc()
		{
			PrimaryKey DisplayedDoc = mFuncs.GetDocKey();

			if (mDocKey != null && DisplayedDoc == mDocKey)  // To prevent multiple page updates
				return false;

			mDocKey = DisplayedDoc;

			l_DocName.Text = mFuncs.GetDocName();

			pb_IsSet.Visible = true;
			b_PrevPage.Visible = true;
			b_NextPage.Visible = true;

			mChanged = true;
			return true;
		}

		/// <summary>
		/// mChanged is set even when ChangeDoc refuses. The range becomes 1 to the page count, or 1
		/// to empty when the count is zero.
		/// </summary>
		void b_AllPages_Click(object sender, EventArgs e)
		{
			ChangeDoc();
			mChanged = true;

			t_FirstPage.Text = "1";

			int PageCount = mFuncs.GetPageCount();

			if (PageCount > 0)
				t_LastPage.Text = PageCount.ToString();
			else
				t_LastPage.Text = "";
		}

		/// <summary>
		/// mChanged comes only from the TextChanged handlers, so it is set only if a page box held
		/// text; Save then takes the delete branch.
		/// </summary>
		void b_Clear_Click(object sender, EventArgs e)
		{
			mDocKey = null;

			l_DocName.Text = "";
			t_LastPage.Text = "";
			t_FirstPage.Text = "";

			pb_IsSet.Visible = false;
			b_PrevPage.Visible = false;
			b_NextPage.Visible = false;
		}

		/// <summary>
		/// GetCurPage is zero-based, so index 2 shows "3" and -1 gives an empty box.
		/// </summary>
		private void b_FirstPage_Click(object sender, EventArgs e)
		{
			ChangeDoc();
			mChanged = true;

			int CurPage = mFuncs.GetCurPage() + 1;

			if (CurPage > 0)
				t_FirstPage.Text = CurPage.ToString();
			else
				t_FirstPage.Text = "";
		}

		private void b_LastPage_Click(object sender, EventArgs e)
		{
			ChangeDoc();
			mChanged = true;

			int CurPage = mFuncs.GetCurPage() + 1;

			if (CurPage > 0)
				t_LastPage.Text = CurPage.ToString();
			else
				t_LastPage.Text = "";
		}

		private void b_PrevPage_Click(object sender, EventArgs e)
		{
			mFuncs.PrevPage();
		}

		private void b_NextPage_Click(object sender, EventArgs e)
		{
			mFuncs.NextPage();
		}

		/// <summary>
		/// Any edit, including one made in code, marks the page data for Save.
		/// </summary>
		private void t_FirstPage_TextChanged(object sender, EventArgs e)
		{
			mChanged = true;
		}

		private void t_LastPage_TextChanged(object sender, EventArgs e)
		{
			mChanged = true;
		}

		/// <summary>
		/// Marks only the date, so SaveDate can run even when Save skips the page data.
		/// </summary>
		private void dt_LinkedDate_ValueChanged(object sender, EventArgs e)
		{
			mDateChanged = true;
		}

		#region Windows Form Designer generated code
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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DocIndexEntry));
			this.l_FringeName = new Label();
			this.b_AllPages = new Button();
			this.l_DocName = new Label();
			this.label1 = new Label();
			this.b_FirstPage = new Button();
			this.t_FirstPage = new TextBox();
			this.label2 = new Label();
			this.label3 = new Label();
			this.t_LastPage = new TextBox();
			this.b_LastPage = new Button();
			this.pb_IsSet = new PictureBox();
			this.b_PrevPage = new Button();
			this.b_NextPage = new Button();
			this.b_Clear = new Button();
			this.dt_LinkedDate = new DateTimePicker();
			((System.ComponentModel.ISupportInitialize)(this.pb_IsSet)).BeginInit();
			this.SuspendLayout();
			// 
			// l_FringeName
			// 
			resources.ApplyResources(this.l_FringeName, "l_FringeName");
			this.l_FringeName.BackColor = Color.Blue;
			this.l_FringeName.ForeColor = Color.White;
			this.l_FringeName.Name = "l_FringeName";
			// 
			// b_AllPages
			// 
			resources.ApplyResources(this.b_AllPages, "b_AllPages");
			this.b_AllPages.Name = "b_AllPages";
			this.b_AllPages.UseVisualStyleBackColor = true;
			this.b_AllPages.Click += new EventHandler(this.b_AllPages_Click);
			// 
			// l_DocName
			// 
			resources.ApplyResources(this.l_DocName, "l_DocName");
			this.l_DocName.Name = "l_DocName";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// b_FirstPage
			// 
			resources.ApplyResources(this.b_FirstPage, "b_FirstPage");
			this.b_FirstPage.Name = "b_FirstPage";
			this.b_FirstPage.UseVisualStyleBackColor = true;
			this.b_FirstPage.Click += new EventHandler(this.b_FirstPage_Click);
			// 
			// t_FirstPage
			// 
			resources.ApplyResources(this.t_FirstPage, "t_FirstPage");
			this.t_FirstPage.Name = "t_FirstPage";
			this.t_FirstPage.TextChanged += new EventHandler(this.t_FirstPage_TextChanged);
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
			// t_LastPage
			// 
			resources.ApplyResources(this.t_LastPage, "t_LastPage");
			this.t_LastPage.Name = "t_LastPage";
			this.t_LastPage.TextChanged += new EventHandler(this.t_LastPage_TextChanged);
			// 
			// b_LastPage
			// 
			resources.ApplyResources(this.b_LastPage, "b_LastPage");
			this.b_LastPage.Name = "b_LastPage";
			this.b_LastPage.UseVisualStyleBackColor = true;
			this.b_LastPage.Click += new EventHandler(this.b_LastPage_Click);
			// 
			// pb_IsSet
			// 
			resources.ApplyResources(this.pb_IsSet, "pb_IsSet");
			this.pb_IsSet.Image = HQ.Properties.Resources.confirm;
			this.pb_IsSet.Name = "pb_IsSet";
			this.pb_IsSet.TabStop = false;
			// 
			// b_PrevPage
			// 
			resources.ApplyResources(this.b_PrevPage, "b_PrevPage");
			this.b_PrevPage.Image = HQ.Properties.Resources.back;
			this.b_PrevPage.Name = "b_PrevPage";
			this.b_PrevPage.UseVisualStyleBackColor = true;
			this.b_PrevPage.Click += new EventHandler(this.b_PrevPage_Click);
			// 
			// b_NextPage
			// 
			resources.ApplyResources(this.b_NextPage, "b_NextPage");
			this.b_NextPage.Image = HQ.Properties.Resources.forward;
			this.b_NextPage.Name = "b_NextPage";
			this.b_NextPage.UseVisualStyleBackColor = true;
			this.b_NextPage.Click += new EventHandler(this.b_NextPage_Click);
			// 
			// b_Clear
			// 
			resources.ApplyResources(this.b_Clear, "b_Clear");
			this.b_Clear.Name = "b_Clear";
			this.b_Clear.UseVisualStyleBackColor = true;
			this.b_Clear.Click += new EventHandler(this.b_Clear_Click);
			// 
			// dt_LinkedDate
			// 
			resources.ApplyResources(this.dt_LinkedDate, "dt_LinkedDate");
			this.dt_LinkedDate.Checked = false;
			this.dt_LinkedDate.Format = DateTimePickerFormat.Short;
			this.dt_LinkedDate.Name = "dt_LinkedDate";
			this.dt_LinkedDate.ShowCheckBox = true;
			this.dt_LinkedDate.ValueChanged += new EventHandler(this.dt_LinkedDate_ValueChanged);
			// 
			// DocIndexEntry
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.dt_LinkedDate);
			this.Controls.Add(this.b_Clear);
			this.Controls.Add(this.b_NextPage);
			this.Controls.Add(this.b_PrevPage);
			this.Controls.Add(this.pb_IsSet);
			this.Controls.Add(this.t_LastPage);
			this.Controls.Add(this.b_LastPage);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.t_FirstPage);
			this.Controls.Add(this.b_FirstPage);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.l_DocName);
			this.Controls.Add(this.b_AllPages);
			this.Controls.Add(this.l_FringeName);
			this.Name = "DocIndexEntry";
			((System.ComponentModel.ISupportInitialize)(this.pb_IsSet)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
