/*
 * A modal Windows Forms dialog that creates or edits one test series for an employee: a top-level
 * test result with an overall answer, sub-test results shown as TestResultPanel controls in
 * p_SubTests, and extra "fringe" values edited through EditTestFringe. The static factory methods
 * find the employee, series, result and test-type keys from a badge, series or result key and hand
 * them to the protected constructor. The constructor either prepares a new series or loads the
 * stored one, then asks for an access reason when the stored series is locked. Edits mark the form
 * dirty, and b_Save_Click, b_CancelExam_Click and b_Images_Click call DoSave, which writes the
 * testseries row, the testresults row, each sub-test panel and the fringe values, then records
 * employee events. While controls are filled, mLoading is true so the change handlers neither mark
 * the form dirty nor recompute the overall result; mLocked makes the form read-only.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;


namespace HQ
{
	public class EditTest : Form
	{
		/// <summary>
		/// Connection used for every query, permission check and log write made by this form.
		/// </summary>
		private ConnMgr			mConnMgr;
		/// <summary>
		/// Null for a new series until the first DoSave; DoSave then replaces it with the key
		/// returned by Run, and that key is written as FK_TestSeries of the result rows.
		/// </summary>
		private PrimaryKey        mTestSeriesKey;
		/// <summary>
		/// Top-level result being edited, or null until DoSave inserts it; LoadSubTests finds
		/// existing sub-test results through ParentTest equal to this key.
		/// </summary>
		private PrimaryKey        mTestResultKey;
		/// <summary>
		/// Set by LoadData only when the loaded result has a ParentTest; while it is null DoSave
		/// treats the result as independent and also writes the series Locked column.
		/// </summary>
		private PrimaryKey        mParentTest;
        private PrimaryKey        mEmployeeKey;
        private PrimaryKey        mBadgeKey;
        /// <summary>
        /// Client used to pick client-specific fringe defaults; read from the series row, or from
        /// the badge when the series has none.
        /// </summary>
        private PrimaryKey        mClientKey;
		/// <summary>
		/// Answer rows for the selected test type, in the same order as the cb_Results items, so a
		/// combo index is also a row index here.
		/// </summary>
		private DataTable			mResultTable;
        /// <summary>
        /// Read in LoadEmployee; it decides whether the pool and reason controls are shown and
        /// whether b_Save_Click asks about an unset pool or reason.
        /// </summary>
        private Employee.EClassification mClassification;
        private Employee.EStatus  mStatus;
		/// <summary>
		/// When true, the editing controls are disabled and DoSave writes nothing. It is set from
		/// the series row, by the AccessControl check, or by DoSave when the test completes or is
		/// cancelled.
		/// </summary>
		private bool				mLocked = false;
        /// <summary>
        /// Set only by b_CancelExam_Click, just before its DoSave; DoSave then stores the cancelled
        /// lock status and records cancel events instead of pass or fail events.
        /// </summary>
        private bool              mCancelTest = false;
		private bool				mFailed = false;
		/// <summary>
		/// True while controls are filled from code; the combo handlers and VerifyOverallResult
		/// check it so that loading neither sets mDirty nor replaces a stored answer.
		/// </summary>
		private bool				mLoading = false;
		/// <summary>
		/// Only DoSave reads this; when it is false, DoSave still scans the panels and fringe
		/// values for changes before deciding to skip the save.
		/// </summary>
		private bool				mDirty = false;

		/// <summary>
		/// Editable properties
		/// </summary>
        private PrimaryKey        mTestRandTypes;
        /// <summary>
        /// Converted to and from cb_Reason.SelectedIndex by plain casts, so the five combo entries
        /// must stay in the enum's order.
        /// </summary>
        private RandomTests.EReasons mReason;

		///
		/// Fringe values for various characteristics
		/// 
		private List<Tests.TestFringeValue>	mFringe;


		#region Windows Form Designer generated code
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Panel p_SubTests;
		private System.Windows.Forms.Label l_Employee;
		private System.Windows.Forms.Label l_TestDate;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ComboBox cb_TestTypes;
		private System.Windows.Forms.ComboBox cb_Results;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Images;
		private System.Windows.Forms.Button b_PassAll;
		private System.Windows.Forms.TextBox t_Comments;
		private System.Windows.Forms.Button b_Unlock;
		private System.Windows.Forms.Button b_Pool;
		private System.Windows.Forms.ComboBox cb_Reason;
		private System.Windows.Forms.Button b_SetOR;
		private System.Windows.Forms.Button b_CancelExam;
		private System.Windows.Forms.Button b_Other;
		private System.ComponentModel.Container components = null;
		#endregion

        /// <summary>
        /// Passes null series, result, type and badge keys, so the constructor goes through
        /// PrepareForNew and lists every non-deprecated test type; any exception from the
        /// constructor turns into a null return.
        /// </summary>
        public static EditTest GetTestWindowForNewTest(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
        {
            try
            {
                EditTest retVal = new EditTest(inConnMgr, null, null, null, inEmployeeKey, null);
                return retVal;
            } catch
            {
                return null;
            }
        }

        public static EditTest GetEditTestWindowForBadge(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
        {
            // The LEFT JOIN plus "ParentTest IS NULL" still yields one row for a badge with no
            // series, because the missing result's ParentTest is null; TestSeries and TestResult
            // are then null. A series with top-level results yields one row per such result.
            string sql = "SELECT FK_Tests AS TestSeries, badges.FK_Employees, testresults.PK_Index AS TestResult,badgetypes.FK_TestTypes FROM badges LEFT JOIN testresults ON testresults.FK_TestSeries=badges.FK_Tests INNER JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index WHERE badges.PK_Index=@PK_Index AND testresults.ParentTest IS NULL";
            Query query = new Query(inConnMgr, sql, "badges");
            inBadgeKey.AddWhereParms(query);
            DataTable dt = query.Run();
            query.Close();
            // Exactly one row is required: an unknown badge gives zero rows and a series with two
            // top-level results gives two, and both return null without opening a window.
            if (dt.Rows.Count != 1) return null;

            PrimaryKey empKey = new PrimaryKey(dt.Rows[0], "FK_Employees", PrimaryKey.EOwner.eUnknown);
            PrimaryKey seriesKey = null;
            if (!dt.Rows[0].IsNull("TestSeries"))
                seriesKey = new PrimaryKey(dt.Rows[0], "TestSeries", PrimaryKey.EOwner.eUnknown);
            PrimaryKey typeKey = new PrimaryKey(dt.Rows[0], "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
            PrimaryKey resultKey = null;
            if(!dt.Rows[0].IsNull("TestResult"))
                resultKey = new PrimaryKey(dt.Rows[0], "TestResult", PrimaryKey.EOwner.eUnknown);
            // With seriesKey null the constructor prepares a new series limited to the badge
            // type's test type; the badge key is kept for the duplicate check in ValidateForSave
            // and for the client lookup in LoadData.
            try
            {
                EditTest retVal = new EditTest(inConnMgr, seriesKey, resultKey, typeKey, empKey, inBadgeKey);
                return retVal;
            } catch
            {
                return null;
            }
        }

        /// <summary>
        /// Opens an existing series through its top-level result; the test type comes from that
        /// result, and because the series key is not null the constructor goes through LoadData.
        /// </summary>
        public static EditTest GetEditTestWindowForTestSeries(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey)
        {
            string sql = "SELECT testseries.FK_Employees, testresults.PK_Index AS TestResult,testresults.FK_TestTypes FROM testseries LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index WHERE testseries.PK_Index=@PK_Index AND testresults.ParentTest IS NULL";
            Query query = new Query(inConnMgr, sql, "badges");
            inTestSeriesKey.AddWhereParms(query);
            DataTable dt = query.Run();
            query.Close();
            // Zero rows (unknown series) or several top-level results give null, as in the badge
            // factory.
            if (dt.Rows.Count != 1) return null;

            PrimaryKey empKey = new PrimaryKey(dt.Rows[0], "FK_Employees", PrimaryKey.EOwner.eUnknown);
            PrimaryKey resultKey = new PrimaryKey(dt.Rows[0], "TestResult", PrimaryKey.EOwner.eUnknown);
            PrimaryKey typeKey = new PrimaryKey(dt.Rows[0], "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
            try
            {
                EditTest retVal = new EditTest(inConnMgr, inTestSeriesKey, resultKey, typeKey, empKey, null);
                return retVal;
            } catch
            {
                return null;
            }
        }

        /// <summary>
        /// No ParentTest filter is applied here, so a sub-test result can be opened directly;
        /// LoadData then sets mParentTest from its ParentTest column.
        /// </summary>
        public static EditTest GetEditTestWindowForTestResults(ConnMgr inConnMgr, PrimaryKey inTestResultsKey)
        {
            string sql = "SELECT testseries.FK_Employees, testseries.PK_Index AS TestSeries, testresults.FK_TestTypes FROM testresults LEFT JOIN testseries ON testresults.FK_TestSeries=testseries.PK_Index WHERE testresults.PK_Index=@PK_Index";
            Query query = new Query(inConnMgr, sql, "badges");
            inTestResultsKey.AddWhereParms(query);
            DataTable dt = query.Run();
            query.Close();
            if (dt.Rows.Count != 1) return null;

            PrimaryKey empKey = new PrimaryKey(dt.Rows[0], "FK_Employees", PrimaryKey.EOwner.eUnknown);
            PrimaryKey seriesKey = new PrimaryKey(dt.Rows[0], "TestSeries", PrimaryKey.EOwner.eUnknown);
            PrimaryKey typeKey = new PrimaryKey(dt.Rows[0], "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
            try
            {
                EditTest retVal = new EditTest(inConnMgr, seriesKey, inTestResultsKey, typeKey, empKey, null);
                return retVal;
            } catch
            {
                return null;
            }
        }

		/// <summary>
		/// The order is needed: controls must exist before any field touches them, and LoadData
		/// must run before ValidateAccess because mLocked comes from the series row. Exceptions are
		/// not caught here; the factory methods catch them.
		/// </summary>
		protected EditTest(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, PrimaryKey inTestResultKey, PrimaryKey inTestTypeKey, PrimaryKey inEmployeeKey, PrimaryKey inBadgeKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr	      = inConnMgr;
			mTestSeriesKey    = inTestSeriesKey;
			mTestResultKey    = inTestResultKey;
            mEmployeeKey      = inEmployeeKey;
            mBadgeKey         = inBadgeKey;

            // Pass All is shown only to users with the matching permission; it is also disabled
            // below when the test is locked.
            b_PassAll.Visible = mConnMgr.Allows(Permissions.kTests_AllowPassAll);

			//
			// Load the employee's data
			//
			LoadEmployee();

			///
			///Check for new test series
			///
			if (mTestSeriesKey == null)
			{
				// Only a null series key leads here; the type key, when given, limits the type
				// list to that one type.
				PrepareForNew(inTestTypeKey);
			}
			else
			{
				///
				/// Load in data if editing
				///
				LoadData();
			}

            // ValidateAccess runs before the AccessControl check below, so the reason prompt
            // appears only when the series row itself is locked, not when the lock comes only from
            // AccessControl.
            if (!ValidateAccess())
            {
                this.DialogResult = DialogResult.Cancel;
                Close();
                // The form is closed first and the exception then makes the calling factory return
                // null.
                throw new Exception("Access Denied");
            }

            // A denied edit permission makes the form read-only without asking for a reason.
            if (AccessControl.Deny(mTestSeriesKey, PrimaryKey.EOwner.eTestSeries, AccessControl.EACLPerms.eEdit))
            {
                mLocked = true;
            }

			// Cancel, Images and Other stay usable, so documents and fringe values can still be
			// viewed; EditTestFringe is given mLocked itself.
			if (mLocked)
			{
				b_Save.Enabled = false;
				cb_TestTypes.Enabled = false;
				cb_Results.Enabled = false;
				p_SubTests.Enabled = false;
				b_PassAll.Enabled = false;
				b_CancelExam.Enabled = false;
				t_Comments.ReadOnly = true;
                b_Pool.Enabled = false;
                cb_Reason.Enabled = false;
                b_SetOR.Enabled = false;
			}

			// Unlock is only offered for a locked test, and only to users allowed to unlock tests.
			b_Unlock.Enabled = mLocked;
			if (!mConnMgr.Allows(Permissions.kTests_UnlockTest))
			{
				b_Unlock.Enabled = false;
			}
		}

        /// <summary>
        /// Read by the caller after the dialog closes; once DoSave has inserted rows, the series
        /// and result keys hold the new keys.
        /// </summary>
        public PrimaryKey EmployeeKey { get { return mEmployeeKey; } }
        public PrimaryKey BadgeKey { get { return mBadgeKey; } }
        public PrimaryKey TestSeriesKey { get { return mTestSeriesKey; } }
        public PrimaryKey TestResultKey { get { return mTestResultKey; } }
		public bool Locked { get { return mLocked; } }
		public bool Failed { get { return mFailed; } }
		private bool Dirty { get { return mDirty; } set { mDirty = value; } }

		/// <summary>
		/// Example: with the third entry selected (index 2), the key is built from PK_Index of row
		/// 2 of mResultTable; null when nothing is selected.
		/// </summary>
		public PrimaryKey AnswerKey
		{
			get
			{
				if (cb_Results.SelectedIndex == -1)
					return null;
				return new PrimaryKey(mResultTable.Rows[cb_Results.SelectedIndex]["PK_Index"], PrimaryKey.EOwner.eUnknown);
			}
		}

		/// <summary>
		/// With no employee row the method returns early, leaving the name label empty and
		/// classification and status at their defaults.
		/// </summary>
		protected void LoadEmployee()
		{
			string sql = "SELECT FirstName,LastName,Status,Classification FROM employees WHERE " + PrimaryKey.WhereClause;
			Query query = new Query(mConnMgr, sql, "employees");
			mEmployeeKey.AddWhereParms(query);
			DataTable dt = query.Run();
			query.Close();

			if (dt.Rows.Count == 0) return;
			DataRow dr = dt.Rows[0];
			l_Employee.Text = (dr["FirstName"] as string) + " " + (dr["LastName"] as string);

			// Both columns are unboxed as long before being cast to the enum types.
			mClassification = (Employee.EClassification)(long)dr["Classification"];
            mStatus = (Employee.EStatus)(long)dr["Status"];

            // The pool button and reason combo are shown only for employees and applicants; for
            // other classifications they stay hidden.
            b_Pool.Visible = (mClassification == Employee.EClassification.eEmployee) || (mClassification == Employee.EClassification.eApplicant);
            cb_Reason.Visible = (mClassification == Employee.EClassification.eEmployee) || (mClassification == Employee.EClassification.eApplicant);
		}

		/// <summary>
		/// Sets up an empty unlocked form dated today; no result or series exists yet, so nothing
		/// is read from testresults.
		/// </summary>
		protected void PrepareForNew(PrimaryKey inTestTypeKey)
		{
			mLocked = false;
			mFailed = false;
			mLoading = true;

			// Display only; the stored TestDate is set to DateTime.UtcNow when DoSave inserts the
			// result.
			l_TestDate.Text = DateTime.Today.ToShortDateString();

			///
			///Load in avail. Test types and if there is only one select it.
			///
			string sql = "SELECT * FROM testtypes WHERE Type=@Type ";
			// Without a preselected type every non-deprecated type is listed; with one, the WHERE
			// clause limits the list to that type even if it is deprecated.
			if (inTestTypeKey == null)
				sql += " AND Deprecated=@Deprecated";
			else
				sql += " AND " + PrimaryKey.WhereClause;
			sql += " ORDER BY Name";
            Query query = new Query(mConnMgr, sql, "testtypes");

			query.AddInputParameter("@Type", 1);
			if (inTestTypeKey == null)
			{
				query.AddInputParameter("@Deprecated", false);
			}
			else
			{
				inTestTypeKey.AddWhereParms(query);
			}

			DataTable dt = query.Run();
			query.Close();
			// Item order in cb_TestTypes follows the ORDER BY Name of the query.
			BuildTestTypesMenu(dt, "PK_Index");

			//
			// Load the answers for either the test type that we're creating
			// a new test series for, or if only one Test Type exists, use that one
			// by default
			//
			if (inTestTypeKey != null || dt.Rows.Count == 1)
			{
				// Setting SelectedIndex fires cb_TestTypes_SelectedIndexChanged, which returns
				// because mLoading is true, so TestTypeSelected is called here directly; its
				// VerifyOverallResult also returns while loading, so no overall answer is selected
				// yet.
				cb_TestTypes.SelectedIndex = 0;
				TestTypeSelected();
			}
            else
            {
                // Reached only when no type key was given and zero or several types were listed,
                // so the fringe types are queried with a null type key and no type is selected.
                LoadFringe(inTestTypeKey);
            }
			// From here on, a type chosen by the user goes through the combo handler and marks the
			// form dirty.
			mLoading = false;
		}

		/// <summary>
		/// Appends to cb_TestTypes without clearing it; the key column differs by caller: PK_Index
		/// for testtypes rows, FK_TestTypes for the testresults row in LoadData.
		/// </summary>
		protected void BuildTestTypesMenu(DataTable inDT, string inTTKeyField)
		{
			foreach (DataRow dr in inDT.Rows)
			{
				PKListItem item = new PKListItem(new PrimaryKey(dr, inTTKeyField, PrimaryKey.EOwner.eUnknown), dr["Name"] as string);
				cb_TestTypes.Items.Add(item);
			}
		}

		/// <summary>
		/// Returns true at once for an unlocked test; otherwise a reason of at least five
		/// characters is required, and that reason is logged against the series.
		/// </summary>
		protected bool ValidateAccess()
		{
			if (!mLocked)
			{
				return true;
			}

            if(mBadgeKey != null)
            {
                // A badge whose Status column is 0 skips the prompt; -1 is the fallback passed to
                // QuickQuery.
                int status = (int)Query.QuickQuery(mConnMgr, mBadgeKey, "badges", "Status", -1L);
                if (status == 0)
                    return true;
            }

			GetComment inAccessForm = new GetComment(
				GetComment.EButtonStyle.eYesNo,
				"Test Access",
				"The test you are accessing is locked and may contain sensitive " +
				"information.  For tracking purposes, you provide a reason for " +
				"accessing this test.  Do you wish to continue?", null, null);
			// Choosing No is logged as a cancelled access and makes the constructor throw.
			if (inAccessForm.ShowDialog(this) == DialogResult.No)
			{
                UsageLog.LogTestAccess(mConnMgr, mTestSeriesKey, "Access cancelled.");
				return false;
			}

			// Example: a reason of "ok" (two characters) is refused with a message and the
			// constructor then throws; nothing is logged in that case.
			if (inAccessForm.Comment.Length < 5)
			{
				MessageBox.Show(this, "You must provide a valid reason "
					+ "for accessing this test.", "Invalid Reason");
				return false;
			}
			UsageLog.LogTestAccess(mConnMgr, mTestSeriesKey, inAccessForm.Comment);
			return true;
		}

		/// <summary>
		/// Loads the stored series and top-level result into the form and fixes the test type so it
		/// cannot be changed.
		/// </summary>
		protected void LoadData()
		{
            string sql = "SELECT Locked,Reason,FK_TestRandTypes,FK_Clients FROM testseries WHERE " + PrimaryKey.WhereClause;
            Query query = new Query(mConnMgr, sql, "testseries");
            mTestSeriesKey.AddWhereParms(query);
            DataTable dt = query.Run();
            // With no series row, mLoading is never set and the form keeps its empty state.
            if (dt.Rows.Count == 0)
            {
                query.Close();
                return;
            }

            // Set before cb_Reason is changed, so cb_Reason_SelectedIndexChanged updates mReason
            // but does not mark the form dirty.
            mLoading = true;
            DataRow dr = dt.Rows[0];
            mLocked = ((long)dr["Locked"]) == 1;
            // Reason is stored as a byte, and its value becomes the cb_Reason index directly.
            mReason = (RandomTests.EReasons)(byte)dr["Reason"];
            cb_Reason.SelectedIndex = (int)mReason;
            if(!dr.IsNull("FK_TestRandTypes"))
                mTestRandTypes = new PrimaryKey(dr, "FK_TestRandTypes", PrimaryKey.EOwner.eUnknown);
            if (!dr.IsNull("FK_Clients"))
                mClientKey = new PrimaryKey(dr, "FK_Clients", PrimaryKey.EOwner.eUnknown);

            // Falls back to the badge's client only when the series has none and a badge key was
            // given.
            if (mClientKey == null && mBadgeKey != null)
            {
                query.Reset("SELECT FK_Clients FROM badges WHERE " + PrimaryKey.WhereClause);
                mBadgeKey.AddWhereParms(query);
                DataTable bt = query.Run();
                if (bt.Rows.Count == 1 && !bt.Rows[0].IsNull("FK_Clients"))
                    mClientKey = new PrimaryKey(bt.Rows[0], "FK_Clients", PrimaryKey.EOwner.eUnknown);
            }

			/*
			 Load in the data from the result that we're editing, failure it
			 happens to be a sub-test we ignore it here and just use it later
			 to properly place it and/or select the edited result
			 for the main test
			 */
            sql = "SELECT TestDate, FK_TestTypes, FK_TestAnswers, Comments, testtypes.Name, testresults.PK_Index, Failed, ParentTest FROM testresults INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index WHERE testresults." + PrimaryKey.WhereClause;
            // The same Query object is reused for the result row and is closed only after this
            // read.
            query.Reset(sql);
			mTestResultKey.AddWhereParms(query);
			dt = query.Run();
			query.Close();

			// Without a result row only the series fields are filled; answers, sub-tests and
			// fringe are not loaded.
			if (dt.Rows.Count == 0)
			{
				mLoading = false;
				return;
			}

			//
			// Grab the data and populate the form
			//


            dr = dt.Rows[0];
			// Keeping the parent key makes DoSave write this row back as a sub-test and leave the
			// series Locked column unchanged.
			if (!dr.IsNull("ParentTest"))
			{
				mParentTest = new PrimaryKey(dr, "ParentTest", PrimaryKey.EOwner.eUnknown);
			}

			if (!dr.IsNull("TestDate"))
			{
				l_TestDate.Text = ((DateTime)dr["TestDate"]).ToShortDateString();
			}

			t_Comments.Text = dr["Comments"] as string;
			mFailed = Query.ExtractBool(dr, "Failed", false);

			// The menu is built from the single result row, so it lists only that result's type,
			// and the combo is disabled.
			BuildTestTypesMenu(dt, "FK_TestTypes");
			cb_TestTypes.SelectedIndex = 0;
			cb_TestTypes.Enabled = false;
			PrimaryKey inTestType = new PrimaryKey(dr, "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
			// LoadAnswers is called directly instead of TestTypeSelected, so VerifyOverallResult
			// cannot replace the stored answer.
			LoadAnswers(inTestType);

			//
			// Select the answer for this test
			//
			if (!dr.IsNull("FK_TestAnswers"))
			{
				// Linear search for the stored answer; LoadAnswers leaves out deprecated answers,
				// so a stored deprecated answer finds no match and nothing is selected.
				int index = 0;
				long keyValue = (long)dr["FK_TestAnswers"];
				foreach (DataRow row in mResultTable.Rows)
				{
					if ((long)row["PK_Index"] == keyValue)
					{
						cb_Results.SelectedIndex = index;
						break;
					}
					++index;
				}
			}
			// Sub-test panels are built after the answers; the overall result is not recomputed
			// here.
			LoadSubTests(new PrimaryKey(dr, "FK_TestTypes", PrimaryKey.EOwner.eUnknown));

			// Runs after mLocked and mClientKey are set, since LoadFringe uses both.
			LoadFringe(inTestType);


			mLoading = false;
		}

		/// <summary>
		/// Standard designer dispose; only the designer container is disposed explicitly here.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTest));
            this.p_SubTests = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.l_Employee = new System.Windows.Forms.Label();
            this.l_TestDate = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cb_TestTypes = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cb_Results = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.b_Images = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.t_Comments = new System.Windows.Forms.TextBox();
            this.b_PassAll = new System.Windows.Forms.Button();
            this.b_Unlock = new System.Windows.Forms.Button();
            this.b_Pool = new System.Windows.Forms.Button();
            this.cb_Reason = new System.Windows.Forms.ComboBox();
            this.b_SetOR = new System.Windows.Forms.Button();
            this.b_CancelExam = new System.Windows.Forms.Button();
            this.b_Other = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // p_SubTests
            // 
            resources.ApplyResources(this.p_SubTests, "p_SubTests");
            this.p_SubTests.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.p_SubTests.Name = "p_SubTests";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // l_Employee
            // 
            resources.ApplyResources(this.l_Employee, "l_Employee");
            this.l_Employee.Name = "l_Employee";
            // 
            // l_TestDate
            // 
            resources.ApplyResources(this.l_TestDate, "l_TestDate");
            this.l_TestDate.Name = "l_TestDate";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cb_TestTypes
            // 
            this.cb_TestTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_TestTypes, "cb_TestTypes");
            this.cb_TestTypes.Name = "cb_TestTypes";
            this.cb_TestTypes.SelectedIndexChanged += new System.EventHandler(this.cb_TestTypes_SelectedIndexChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // cb_Results
            // 
            this.cb_Results.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_Results, "cb_Results");
            this.cb_Results.Name = "cb_Results";
            this.cb_Results.SelectedIndexChanged += new System.EventHandler(this.cb_Results_SelectedIndexChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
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
            this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
            // 
            // b_Images
            // 
            resources.ApplyResources(this.b_Images, "b_Images");
            this.b_Images.Name = "b_Images";
            this.b_Images.Click += new System.EventHandler(this.b_Images_Click);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // t_Comments
            // 
            this.t_Comments.AcceptsReturn = true;
            this.t_Comments.AcceptsTab = true;
            resources.ApplyResources(this.t_Comments, "t_Comments");
            this.t_Comments.Name = "t_Comments";
            // 
            // b_PassAll
            // 
            resources.ApplyResources(this.b_PassAll, "b_PassAll");
            this.b_PassAll.Name = "b_PassAll";
            this.b_PassAll.Click += new System.EventHandler(this.b_PassAll_Click);
            // 
            // b_Unlock
            // 
            resources.ApplyResources(this.b_Unlock, "b_Unlock");
            this.b_Unlock.Name = "b_Unlock";
            this.b_Unlock.Click += new System.EventHandler(this.b_Unlock_Click);
            // 
            // b_Pool
            // 
            resources.ApplyResources(this.b_Pool, "b_Pool");
            this.b_Pool.Name = "b_Pool";
            this.b_Pool.Click += new System.EventHandler(this.b_Pool_Click);
            // 
            // cb_Reason
            // 
            resources.ApplyResources(this.cb_Reason, "cb_Reason");
            this.cb_Reason.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Reason.FormattingEnabled = true;
            this.cb_Reason.Items.AddRange(new object[] {
            resources.GetString("cb_Reason.Items"),
            resources.GetString("cb_Reason.Items1"),
            resources.GetString("cb_Reason.Items2"),
            resources.GetString("cb_Reason.Items3"),
            resources.GetString("cb_Reason.Items4")});
            this.cb_Reason.Name = "cb_Reason";
            this.cb_Reason.SelectedIndexChanged += new System.EventHandler(this.cb_Reason_SelectedIndexChanged);
            // 
            // b_SetOR
            // 
            resources.ApplyResources(this.b_SetOR, "b_SetOR");
            this.b_SetOR.Name = "b_SetOR";
            this.b_SetOR.Click += new System.EventHandler(this.b_SetOR_Click);
            // 
            // b_CancelExam
            // 
            resources.ApplyResources(this.b_CancelExam, "b_CancelExam");
            this.b_CancelExam.Name = "b_CancelExam";
            this.b_CancelExam.Click += new System.EventHandler(this.b_CancelExam_Click);
            // 
            // b_Other
            // 
            resources.ApplyResources(this.b_Other, "b_Other");
            this.b_Other.Name = "b_Other";
            this.b_Other.Click += new System.EventHandler(this.b_Other_Click);
            // 
            // EditTest
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_Other);
            this.Controls.Add(this.b_CancelExam);
            this.Controls.Add(this.b_SetOR);
            this.Controls.Add(this.cb_Reason);
            this.Controls.Add(this.b_Pool);
            this.Controls.Add(this.b_Unlock);
            this.Controls.Add(this.b_PassAll);
            this.Controls.Add(this.t_Comments);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.b_Images);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.cb_Results);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cb_TestTypes);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.l_TestDate);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.l_Employee);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.p_SubTests);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "EditTest";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Replaces both mResultTable and the cb_Results items, keeping them in the same order;
		/// clearing the items also clears the selection.
		/// </summary>
		protected void LoadAnswers(PrimaryKey inTestType)
		{
			cb_Results.Items.Clear();

			// Only non-deprecated answers of the given type are loaded, sorted by Descr.
			string sql = "SELECT * FROM testanswers WHERE FK_TestTypes=@FK_TestTypes AND Deprecated=@Deprecated ORDER BY Descr";
			Query query = new Query(mConnMgr, sql, "testanswers");
			query.AddInputParameter("@FK_TestTypes", inTestType);
			query.AddInputParameter("@Deprecated", false);
			mResultTable = query.Run();
			query.Close();

			foreach (DataRow dr in mResultTable.Rows)
			{
				cb_Results.Items.Add(dr["Descr"] as string);
			}
		}

		/// <summary>
		/// Rebuilds p_SubTests with one TestResultPanel for each stored sub-test result and one
		/// empty panel for each dependent type that has no stored result.
		/// </summary>
		protected void LoadSubTests(PrimaryKey inTestType)
		{
			p_SubTests.Controls.Clear();

			// The panel is cleared before this check, so a null type leaves p_SubTests empty.
			if (inTestType == null) return;

			string sql = "SELECT testtypes.* FROM testdeps INNER JOIN testtypes ON testdeps.SubTest=testtypes.PK_Index WHERE testdeps.MainTest=@MainTest ORDER BY testtypes.Name";
			Query query = new Query(mConnMgr, sql, "testdeps");
			inTestType.AddWhereParms(query, "@MainTest");
			DataTable subTestsTable = query.Run();
			DataTable subTestAnswersTable = null;
            DataTable matchingSubTests = null;

            if (subTestsTable.Rows.Count > 0)
            {
                // Answers for every sub-test type come from one query built with
                // PrimaryKey.BuildList; the LEFT JOIN on testanswerdeps gives one row per
                // dependency, so an answer with two dependencies appears twice.
                sql = "SELECT FK_TestTypes, testanswers.PK_Index, Descr, Failure, Deprecated, `Default`, MinScore, MaxScore,FK_TargetAnswer, FK_RequiredAnswer FROM testanswers LEFT JOIN testanswerdeps ON testanswers.PK_Index=testanswerdeps.FK_SourceAnswer WHERE FK_TestTypes IN " + PrimaryKey.BuildList("PK_Index", subTestsTable) + " ORDER BY Descr";
                query.Reset(sql);
                subTestAnswersTable = query.Run();
            }

            /*
             * We need to make sure to pick up any subtests that may be dependent upon values
             * that do not exist in the Test Type's dependency lists.  So, we find any
             * test results whose ParentTest is our mTestResultKey.  For each of those rows
             * if it does not already exist in our subTestsTable then we need to add it in as well
             */
            sql = "SELECT PK_Index, TestDate, FK_TestAnswers, Comments, FK_TestTypes, false AS ResultLoaded FROM testresults WHERE ParentTest=@ParentTest";
            // The constant ResultLoaded column marks each stored result once it has been given a
            // panel, so no result is shown twice.
            query.Reset(sql);
            query.AddInputParameter("@ParentTest", mTestResultKey);
            matchingSubTests = query.Run();

            // Example: dependent types A and B, stored results r1 and r2 of type A and r3 of type
            // C give panels A+r1, A+r2, an empty B, then C+r3 from the leftover loop below.
            foreach(DataRow dr in subTestsTable.Rows)
            {
                bool lcv = true;

                foreach (DataRow result in matchingSubTests.Rows)
                {
                    // Results already placed are skipped, so each stored result fills at most one
                    // panel.
                    if (Query.ExtractBool(result, "ResultLoaded", false)) continue;
                    long masterPK = (long)dr["PK_Index"];
                    long slavePK = (long)result["FK_TestTypes"];
                    if (masterPK == slavePK)
                    {
                        PanelHelper.InsertNewControl(new TestResultPanel(mConnMgr, dr, subTestAnswersTable, result, mTestSeriesKey, this), p_SubTests, false, true);
                        lcv = false;
                        result["ResultLoaded"] = true;
                    }
                }
                // lcv stays true only when no stored result matched this type, and an empty panel
                // is then added.
                if (lcv)
                {
                    PanelHelper.InsertNewControl(new TestResultPanel(mConnMgr, dr, subTestAnswersTable, null, mTestSeriesKey, this), p_SubTests, false, true);
                }
            }

            // Results whose type is not among the dependencies still get a panel; each needs its
            // own type and answer queries.
            if (matchingSubTests != null) // add whatever is left over since there's no dependency
            {
                foreach (DataRow result2 in matchingSubTests.Rows)
                {
                    if (Query.ExtractBool(result2, "ResultLoaded", false)) continue;
                    long type = (long)result2["FK_TestTypes"];
                    sql = "SELECT testtypes.* FROM testtypes WHERE PK_Index=@PK_Index";
                    query.Reset(sql);
                    query.AddInputParameter("@PK_Index", type);
                    subTestsTable = query.Run();
                    // A result whose type row no longer exists is skipped and gets no panel.
                    if (subTestsTable.Rows.Count == 0) continue;
                    sql = "SELECT FK_TestTypes, testanswers.PK_Index, Descr, Failure, Deprecated, `Default`, MinScore, MaxScore,FK_TargetAnswer, FK_RequiredAnswer FROM testanswers LEFT JOIN testanswerdeps ON testanswers.PK_Index=testanswerdeps.FK_SourceAnswer WHERE FK_TestTypes=@FK_TestTypes";
                    query.Reset(sql);
                    query.AddInputParameter("@FK_TestTypes", type);
                    subTestAnswersTable = query.Run();
                    PanelHelper.InsertNewControl(new TestResultPanel(mConnMgr, subTestsTable.Rows[0], subTestAnswersTable, result2, mTestSeriesKey, this), p_SubTests, false, true);
                }
            }
			query.Close();
		}

		/// <summary>
		/// The order is needed: VerifyOverallResult reads both mResultTable and the panels, so
		/// answers and sub-tests load before it.
		/// </summary>
		protected void TestTypeSelected()
		{
			PKListItem item = cb_TestTypes.SelectedItem as PKListItem;
			if (item == null) return;
			LoadAnswers(item.Key);
			LoadSubTests(item.Key);
            LoadFringe(item.Key);
            VerifyOverallResult();
		}

		/// <summary>
		/// Ignored while loading, because the loading code calls TestTypeSelected itself when
		/// needed.
		/// </summary>
		private void cb_TestTypes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (mLoading)
				return;
			TestTypeSelected();
			mDirty = true;
		}

        /// <summary>
        /// Public entry for recomputing the overall result when a sub-test result changes; it does
        /// nothing while locked or loading.
        /// </summary>
        public void ChildResultChanged()
        {
            VerifyOverallResult();
        }

        /// <summary>
        /// Chooses the overall answer from the sub-test panels: any fail picks a failure answer,
        /// all pass picks a passing answer, anything unset clears it.
        /// </summary>
        private void VerifyOverallResult()
        {
            // No sense in doing anything if the test is locked
            if (mLocked || mLoading)
                return;

            bool passFound = false;
            bool failFound = false;
            bool notSetFound = false;
            // The loop casts every control in p_SubTests to TestResultPanel.
            foreach (TestResultPanel ch in p_SubTests.Controls)
            {
                switch (ch.ResultType)
                {
                    case TestResultPanel.EResultType.ePass: passFound = true; break;
                    case TestResultPanel.EResultType.eFail: failFound = true; break;
                    case TestResultPanel.EResultType.eNotSet: notSetFound = true; break;
                    case TestResultPanel.EResultType.eIndeterminate: notSetFound = true; break;
                }
            }

            // Any unset or indeterminate panel, or no panels at all, clears the overall answer.
            if (notSetFound || (!passFound && !failFound))
            {
                cb_Results.SelectedIndex = -1;
                return;
            }

            bool failure;
            // A current selection is kept when its Failure flag already agrees with the sub-tests,
            // so a user's choice among several passing answers survives.
            if (cb_Results.SelectedIndex != -1)
            {
                failure = Query.ExtractBool(mResultTable.Rows[cb_Results.SelectedIndex], "Failure", false);
                if (failure == failFound)
                    return;
            }

            // Takes the first answer whose Failure matches, and any later matching Default answer
            // overrides it. Example: rows [Fail, Pass, Pass(Default)] with no failures found:
            // index 1 is taken first, then index 2 wins.
            int rowIndex = 0;
            int defaultIndex = -1;
            foreach (DataRow row in mResultTable.Rows)
            {
                failure = Query.ExtractBool(row, "Failure", false);

                if ((Query.ExtractBool(row, "Default", false) || defaultIndex == -1)
                    && failFound == failure)
                {
                    defaultIndex = rowIndex;
                }

                ++rowIndex;
            }

            // If no answer has a matching Failure flag, defaultIndex stays -1 and the selection is
            // cleared.
            cb_Results.SelectedIndex = defaultIndex;
        }

		private void b_Cancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

        /// <summary>
        /// Stops at the first mandatory fringe value with an empty text, turns the Other button red
        /// and returns false; otherwise the button goes back to black.
        /// </summary>
        private bool ValidateFringe()
        {
            bool retVal = true;
            foreach (Tests.TestFringeValue tfv in mFringe)
            {
                if ((tfv.Options & Tests.EFringeOptions.eMandatory) != 0)
                {
                    if (tfv.TextValue == null || tfv.TextValue.Length == 0)
                    {
                        b_Other.ForeColor = Color.Red;
                        retVal = false;
                        break;
                    }
                }
            }
            if (retVal == true) b_Other.ForeColor = Color.Black;
            return retVal;
        }

		/// <summary>
		/// A locked form closes with OK without saving; otherwise the fringe and pool checks must
		/// pass before DoSave tries to lock the test.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
            if (mLocked)
            {
                this.DialogResult = DialogResult.OK;
                Close();
                return;
            }

            // Mandatory fringe values are enforced only when an overall answer is chosen and the
            // test is not being cancelled.
            if (!mCancelTest && mFringe != null && cb_Results.SelectedIndex != -1)
            {
                if (!ValidateFringe())
                {
                    MessageBox.Show(this, "One or more required items have not been entered.  Please click the Other button at the bottom of the window to set these items.", "Error");
                    return;
                }
            }

            // Uses the order of the EStatus values: every status below eTerminated asks the
            // question when the pool or reason is unset.
            if (mClassification == Employee.EClassification.eEmployee && mStatus < Employee.EStatus.eTerminated)
            {
                // mReason equal to the enum's zero value counts as "not set"; answering No keeps
                // the form open.
                if (mTestRandTypes == null || mReason == 0)
                {
                    if (MessageBox.Show(this, "The pool and/or reason have not been set.  Is this correct?\n\nYou must have a valid reason for not setting these items.", "Confirm Undefined Test", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        return;
                    }
                }
            }

			// DialogResult is set to OK whatever DoSave wrote.
			DoSave(true);
			this.DialogResult = DialogResult.OK;
			Close();
		}

        /*
         This function performs a small "canary" check for a new test series started from a badge:
         if another user has already created a test series for the badge, saving is refused so that
         a duplicate test series is not created.
         */
        private bool ValidateForSave()
        {
            // Only a new series started from a badge is checked; existing series and badge-less
            // new series always pass.
            if(mTestSeriesKey != null) return true;

            // we return true if there's no canary in the mine
            if (mBadgeKey == null) return true;

            string sql = "SELECT FK_Tests FROM badges WHERE FK_Tests IS NOT NULL AND "+PrimaryKey.WhereClause;
            Query query = new Query(mConnMgr, sql, "badges");
            mBadgeKey.AddWhereParms(query);
            DataTable dt = query.Run();
            query.Close();

            // Any row means the badge already points at a series, and the save is refused.
            bool retVal = dt.Rows.Count == 0;

            if (!retVal)
            {
                MessageBox.Show(this, "This test series has been created by another user.  You should cancel this operation and choose View/Edit tests again.  You will have to re-enter any changes.", "Concurrency Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            return retVal;
        }

		/// <summary>
		/// Writes the series, the top-level result, each sub-test panel and the fringe values, then
		/// records events. inAttemptLock is false only for the interim save from b_Images_Click.
		/// </summary>
		private void DoSave(bool inAttemptLock)
		{
			//
			// Not allowed to edit locked tests
			//
			if (mLocked)
			{
				return;
			}

            // No sense in doing anything if nothing changed...
            if (!mDirty)
            {
                // When the form itself is not dirty, a changed panel or a new or changed fringe
                // value still counts as a change; with none, nothing is written.
                foreach (TestResultPanel panel in p_SubTests.Controls)
                {
                    if (panel.Changed)
                        mDirty = true;
                }

                if (mFringe != null)
                {
                    foreach (Tests.TestFringeValue tfv in mFringe)
                    {
                        if (tfv.New || tfv.Changed)
                            mDirty = true;
                    }
                }

                if (!mDirty)
                    return;
            }

            // The duplicate-series check runs only after a change is found, so an unchanged form
            // never queries the badge.
            if (!ValidateForSave()) return;

			// Captured before Run replaces mTestSeriesKey, so the opened event below is recorded
			// only when this call inserted the series.
			bool bTestOpened = mTestSeriesKey == null;
			// Only an independent (top-level) result writes the series Locked column, which is why
			// two statement variants exist.
			bool bAsIndependent = mParentTest == null;

			string sql = "INSERT INTO testseries SET FK_Employees=@FK_Employees,Reason=@Reason,FK_TestRandTypes=@FK_TestRandTypes";
			string updSql = "UPDATE testseries SET FK_Employees=@FK_Employees,Reason=@Reason,FK_TestRandTypes=@FK_TestRandTypes WHERE " + PrimaryKey.WhereClause;

            string sql2 = "INSERT INTO testseries SET FK_Employees=@FK_Employees,Locked=@Locked,Reason=@Reason,FK_TestRandTypes=@FK_TestRandTypes";
            string updSql2 = "UPDATE testseries SET FK_Employees=@FK_Employees,Locked=@Locked,Reason=@Reason,FK_TestRandTypes=@FK_TestRandTypes WHERE " + PrimaryKey.WhereClause;

            NonQuery nonquery = null;

			if (mTestSeriesKey == null)
			{
				nonquery = new NonQuery(mConnMgr, bAsIndependent ? sql2 : sql);
			}
			else
			{
				nonquery = new NonQuery(mConnMgr, bAsIndependent ? updSql2 : updSql);
				mTestSeriesKey.AddWhereParms(nonquery);
			}
			// The employee key is bound under the name @FK_Employees instead of the default key
			// parameter.
			mEmployeeKey.AddWhereParms(nonquery, "@FK_Employees");

            Tests.ELockStatus lockStatus = Tests.ELockStatus.eOpen;

            // Lock status order: a cancel always locks; no overall answer always leaves the test
            // open; otherwise the test locks only when locking is attempted and every sub-test has
            // an answer.
            if (mCancelTest)
            {
                mLocked = true;
                lockStatus = Tests.ELockStatus.eCancelled;
            }
            else if (cb_Results.SelectedIndex == -1)
            {
                mLocked = false;
                lockStatus = Tests.ELockStatus.eOpen;
            }
			else if (inAttemptLock)
			{
				// Example: three panels with one unanswered gives mLocked false and lockStatus
				// eOpen, so the series stays editable.
				mLocked = true;

				foreach (TestResultPanel panel in p_SubTests.Controls)
				{
					if (!panel.AnswerSet)
					{
						mLocked = false;
						break;
					}
				}
                if (mLocked)
                    lockStatus = Tests.ELockStatus.eComplete;
			}
            nonquery.AddInputParameter("@FK_TestRandTypes", mTestRandTypes);
            nonquery.AddInputParameter("@Reason", (int)mReason);
            if (bAsIndependent)
                nonquery.AddInputParameter("@Locked", (int)lockStatus);

			// The returned key is kept; for a new series it is the key used as FK_TestSeries below
			// and by the sub-test panels.
			mTestSeriesKey = nonquery.Run(mTestSeriesKey);
			nonquery.Close();

            // TestDate is set only on insert, so editing a result keeps its original date.
            sql  = "INSERT INTO testresults SET ParentTest=@ParentTest,SubTest=@SubTest,FK_TestTypes=@FK_TestTypes,FK_TestAnswers=@FK_TestAnswers,Comments=@Comments,TestDate=@TestDate,Failed=@Failed,FK_TestSeries=@FK_TestSeries";
			updSql = "UPDATE testresults SET ParentTest=@ParentTest,SubTest=@SubTest,FK_TestTypes=@FK_TestTypes,FK_TestAnswers=@FK_TestAnswers,Comments=@Comments,Failed=@Failed,FK_TestSeries=@FK_TestSeries WHERE " + PrimaryKey.WhereClause;

			if (mTestResultKey == null)
			{
				nonquery = new NonQuery(mConnMgr, sql);
			}
			else
			{
				nonquery = new NonQuery(mConnMgr, updSql);
				mTestResultKey.AddWhereParms(nonquery);
			}


			PKListItem item = (PKListItem)cb_TestTypes.SelectedItem;
			if (item == null)
			{
                nonquery.AddInputParameter("@FK_TestTypes", (PrimaryKey)null);
			}
			else
			{
				nonquery.AddInputParameter("@FK_TestTypes", item.Key);
			}
            // SubTest is written as true only when the result has a parent.
            nonquery.AddInputParameter("@SubTest", mParentTest != null);
            nonquery.AddInputParameter("@ParentTest", mParentTest);

			// Without an overall answer, Failed is stored as null and mFailed is reset to false.
			if (cb_Results.SelectedIndex == -1)
			{
				nonquery.AddInputParameter("@FK_TestAnswers", (PrimaryKey)null);
				nonquery.AddInputParameter("@Failed", (PrimaryKey)null);
				mFailed = false;
			}
			else
			{
				nonquery.AddInputParameter("@FK_TestAnswers", mResultTable.Rows[cb_Results.SelectedIndex]["PK_Index"]);
				mFailed = Query.ExtractBool(mResultTable.Rows[cb_Results.SelectedIndex], "Failure", false);
				nonquery.AddInputParameter("@Failed", mFailed);
			}
			nonquery.AddInputParameter("@Comments", t_Comments.Text);
			if (mTestResultKey == null)
			{
				nonquery.AddInputParameter("@TestDate", DateTime.UtcNow);
			}
			nonquery.AddInputParameter("@FK_TestSeries", mTestSeriesKey);

			// The returned key becomes mTestResultKey, which the fringe save below uses.
			mTestResultKey = nonquery.Run(mTestResultKey);

			///
			///Save the children too
			///
			foreach (TestResultPanel autoResultPanel in p_SubTests.Controls)
			{
				// Each panel saves through the same NonQuery before it is closed, using the series
				// key set above.
				autoResultPanel.Save(mTestSeriesKey, nonquery);
			}
			nonquery.Close();

            // Fringe values are saved against the top-level result and the client.
            EditTestFringe.Save(mConnMgr, mFringe, mTestResultKey, mClientKey);

			///
			///When the test was opened
			///
			if (bTestOpened)
			{
				// The event text is the selected test type's name.
				Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eTestOpened, cb_TestTypes.Text, mTestSeriesKey, PrimaryKey.EOwner.eTestSeries);
			}

			///
			///When the test was closed
			///
			if (mLocked & inAttemptLock)
			{
                // Close events are recorded only when this call attempted the lock and the test
                // ended up locked, so DoSave(false) never records them.
                if (mCancelTest)
                {
                    Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eTestCancelled, cb_TestTypes.Text, mTestSeriesKey, PrimaryKey.EOwner.eTestSeries);
                    Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eTestCancelled, "Test Cancelled: " + cb_TestTypes.Text, t_Comments.Text);
                }
                else if (cb_Results.SelectedIndex != -1)
                {
                    if (Query.ExtractBool(mResultTable.Rows[cb_Results.SelectedIndex], "Failure", false))
                    {
                        Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eTestFailed, cb_TestTypes.Text, mTestSeriesKey, PrimaryKey.EOwner.eTestSeries);
                        Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eTestFailed, "Test Failed: " + cb_TestTypes.Text, t_Comments.Text);
                    }
                    else
                    {
                        Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eTestPassed, cb_TestTypes.Text, mTestSeriesKey, PrimaryKey.EOwner.eTestSeries);
                        Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eTestPassed, "Test Passed: " + cb_TestTypes.Text, t_Comments.Text);
                    }
                }

                // Random-test history is written for employees, and for any classification whose
                // reason is set.
                if (mClassification == Employee.EClassification.eEmployee || mReason != 0)
                {
                    RandomTests.RecordTestHistory(mConnMgr, mEmployeeKey, mTestSeriesKey, mReason, DateTime.UtcNow, mTestRandTypes);
                }

			}
		}

		/// <summary>
		/// After a confirmation that defaults to No, only panels still unset are marked Pass;
		/// indeterminate and answered panels are left as they are.
		/// </summary>
		private void b_PassAll_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show(this, "Are you sure that you want to mark all " +
				"of the unscored tests as Pass?", "Pass All?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				return;
			}
			foreach (TestResultPanel rp in p_SubTests.Controls)
			{
				if (rp.ResultType == TestResultPanel.EResultType.eNotSet)
				{
					rp.Pass = true;
				}
			}
		}

		/// <summary>
		/// A new series is saved first, without attempting a lock, so that the documents dialog has
		/// a series key to attach documents to.
		/// </summary>
		private void b_Images_Click(object sender, System.EventArgs e)
		{
			if (mTestSeriesKey == null)
			{
				DoSave(false);
			}

			PrimaryKey typeKey = null;
            // An empty or missing server value leaves typeKey null and no document type is passed.
            string activeIDs = mConnMgr.GetServerValue("TestResultsDocTypeKey", null);
            if (activeIDs != null && activeIDs.Length > 0)
				typeKey = new PrimaryKey(activeIDs, PrimaryKey.EOwner.eUnknown);

			Documents inDocs = new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, mEmployeeKey, typeKey, PrimaryKey.EOwner.eTestSeries, mTestSeriesKey);
			inDocs.SetDefReceiveable = true;
			inDocs.ShowDialog(this);
		}

		/// <summary>
		/// Needs a locked test, the unlock permission and a non-empty reason; the reason is logged
		/// and written to the employee history and events before editing is re-enabled.
		/// </summary>
		private void b_Unlock_Click(object sender, System.EventArgs e)
		{
			if (!mLocked)
			{
				return;
			}

			if (!mConnMgr.Allows(Permissions.kTests_UnlockTest))
			{
				return;
			}

			GetComment inUnlockForm = new GetComment(
				GetComment.EButtonStyle.eYesNo,
				"Unlock Test",
				"Are you sure that you want to unlock this test?  If so, you must " +
				"provide a reason why this test is being unlocked.", null, null);
			if (inUnlockForm.ShowDialog(this) == DialogResult.No)
			{
				return;
			}

			// An empty reason returns silently; unlike the access prompt there is no
			// five-character minimum.
			if (inUnlockForm.Comment.Length == 0)
			{
				return;
			}

			UsageLog.LogTestUnlock(mConnMgr, mTestSeriesKey, inUnlockForm.Comment);

			///
			///Tell the history
			///
			string unlockReason = cb_TestTypes.Text + "\n" + inUnlockForm.Comment;
			Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eTestUnlocked, "Test Unlocked", unlockReason);

			///
			///Write the Employee Event for this
			///
			Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eTestUnlocked, unlockReason);

			// The test type combo and Cancel Exam button are not re-enabled here. mDirty is set so
			// the next Save rewrites the series and can lock it again when all answers are set.
			mLocked = false;
			cb_Results.Enabled = true;
			p_SubTests.Enabled = true;
			b_PassAll.Enabled = true;
			t_Comments.ReadOnly = false;
            b_Pool.Enabled = true;
            cb_Reason.Enabled = true;
            b_SetOR.Enabled = true;
			b_Save.Enabled = true;
			mDirty = true;
		}

        /// <summary>
        /// Lists the active pools for the selected test type, pre-selects the current pool, and
        /// stores the user's choice.
        /// </summary>
        private void b_Pool_Click(object sender, EventArgs e)
        {
            if (cb_TestTypes.SelectedItem == null) return;
            PKListItem ttItem = (PKListItem)cb_TestTypes.SelectedItem;

            string sql = "SELECT testrandtypes.*,testtypes.Name AS TestName, divisions.Name AS DivName, clients.Name AS ClientName,"
                + "contracts.Name AS ContractName, sites.Name AS SiteName, posts.Name AS PostName,authtypes.Descr AS AuthName,"
                + " licensetypes.Descr AS LicName, skilltypes.Descr AS SkillName "

                + "FROM testrandtypes "

                + "LEFT JOIN testtypes ON testrandtypes.FK_TestTypes=testtypes.PK_Index "
                + "LEFT JOIN divisions ON testrandtypes.FK_Divisions=divisions.PK_Index "
                + "LEFT JOIN clients ON testrandtypes.FK_Clients=clients.PK_Index "
                + "LEFT JOIN contracts ON testrandtypes.FK_Contracts=contracts.PK_Index "
                + "LEFT JOIN sites ON testrandtypes.FK_Sites=Sites.PK_Index "
                + "LEFT JOIN posts ON testrandtypes.FK_Posts=posts.PK_Index "
                + "LEFT JOIN authtypes ON testrandtypes.FK_AuthTypes=authtypes.PK_Index "
                + "LEFT JOIN licensetypes ON testrandtypes.FK_LicenseTypes=licensetypes.PK_Index "
                + "LEFT JOIN skilltypes ON testrandtypes.FK_SkillTypes=skilltypes.PK_Index "

                + "WHERE testrandtypes.Active=@Active AND testrandtypes.FK_TestTypes=@FK_TestTypes ORDER BY TestName";

            Query query = new Query(mConnMgr, sql, "testrandtypes");
            query.AddInputParameter("@Active", true);
            query.AddInputParameter("@FK_TestTypes", ttItem.Key);
            DataTable dt = query.Run();
            query.Close();

            PKListDialog dlg = new PKListDialog("Select Employee Pool", "Select the pool for which this test should be recorded", false);
            dlg.AddColumn("Pool", 150);
            dlg.AddColumn("Test Type", 150);

            foreach (DataRow dr in dt.Rows)
            {
                string name = RandomTests.ComputePoolName(dr);
                string[] subs = {name, dr["TestName"] as string};
                // Pre-selects the row whose key equals the current pool, if one is set.
                bool defIt = mTestRandTypes != null && mTestRandTypes == (long)dr["PK_Index"];
                dlg.AddRow(dr, subs, defIt);
            }

            // Cancel leaves the pool and dirty flag unchanged.
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            mTestRandTypes = dlg.Selection;
            mDirty = true;
        }

        private void cb_Reason_SelectedIndexChanged(object sender, EventArgs e)
        {
            // mReason is updated even while loading; only the dirty flag waits until loading ends.
            mReason = (RandomTests.EReasons)cb_Reason.SelectedIndex;
            if (!mLoading)
                mDirty = true;
        }

        /// <summary>
        /// Toggles the overall result: clears it when one is set, otherwise derives it again from
        /// the sub-tests.
        /// </summary>
        private void b_SetOR_Click(object sender, EventArgs e)
        {
            if (mLocked) return;
            if (cb_Results.SelectedIndex != -1)
                cb_Results.SelectedIndex = -1;
            else
                VerifyOverallResult();
                
            mDirty = true;
        }

        private void cb_Results_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The button caption follows the selection, so it always shows the action
            // b_SetOR_Click will take next.
            b_SetOR.Text = (cb_Results.SelectedIndex == -1 ? "Set OR" : "Clear OR");
            if (!mLoading)
                mDirty = true;
        }

        /// <summary>
        /// A series that was never saved is just closed; otherwise a reason of at least five
        /// characters is logged and the series is saved as cancelled and locked.
        /// </summary>
        private void b_CancelExam_Click(object sender, EventArgs e)
        {
            if (mTestSeriesKey == null)
            {
                this.DialogResult = DialogResult.Cancel;
                Close();
                return;
            }
            GetComment comment = new GetComment(GetComment.EButtonStyle.eYesNo, "Cancel Test?", "Are you sure you want to cancel this test?  If yes, please enter a detailed explanation.", null, null);
            if (comment.ShowDialog(this) == DialogResult.No) return;
            // A reason shorter than five characters returns silently, leaving the test unchanged.
            if (comment.Comment.Length < 5) return;
            UsageLog.LogTestCancel(mConnMgr, mTestSeriesKey, comment.Comment);
            //to show comments we need to save it now so we don't get diff values in history and employee events.
            mDirty = true;
            // Set before DoSave so that it writes the cancelled status and cancel events even when
            // no overall answer is selected.
            mCancelTest = true;
            DoSave(true);
            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Rebuilds mFringe: stored values of the current result first, then, for an unlocked test,
        /// one empty value for each other non-deprecated fringe type of the test type.
        /// </summary>
        private void LoadFringe(PrimaryKey inTestTypeKey)
        {
            if (mFringe == null)
                mFringe = new List<Tests.TestFringeValue>();
            else
                mFringe.Clear();

            // If we have an existing Test result, look at all of those fringes first.
            if (mTestResultKey != null)
            {
                string getFringeSQL
                    = "SELECT testfringe.PK_Index, testfringe.TextValue, testfringe.FK_TestFringeTypes,testfringetypes.Name, testfringetypes.Options, testfringetypes.Type,testfringetypes.DefTextValue, testfringedefs.DefTextValue_Client, testfringedefs.PK_Index AS DefFringeKey FROM testfringe INNER JOIN testfringetypes ON testfringe.FK_TestFringeTypes=testfringetypes.PK_Index LEFT JOIN testfringedefs ON (testfringedefs.FK_TestFringeTypes=testfringetypes.PK_Index AND testfringedefs.FK_Clients=@ClientKey) WHERE FK_TestResults=@FK_TestResults";
                Query query = new Query(mConnMgr, getFringeSQL, "testfringe");
                query.AddInputParameter("@FK_TestResults", mTestResultKey);
                // Client-specific defaults join on mClientKey, so LoadData sets the client before
                // this runs.
                query.AddInputParameter("@ClientKey", mClientKey); ;

                DataTable dt = query.Run();
                query.Close();

                foreach (DataRow dr in dt.Rows)
                {
                    Tests.TestFringeValue tfv = new Tests.TestFringeValue(dr);
                    mFringe.Add(tfv);
                }
            }

            /*
             * We only supplement the mFringe with available fringe values (testfringetypes) if
             * the test is not locked.  For a locked (archived) test we show only those
             * fringe values that exist for the TestResult.
             */
            if (!mLocked)
            {
                // A locked test shows only stored values; an unlocked one also gets every fringe
                // type of the test type that has no value yet.
                string supplementFringeSQL = "SELECT testfringetypes.PK_Index, Name, Options, Type,DefTextValue, DefTextValue_Client, testfringedefs.PK_Index AS DefFringeKey FROM testfringetypes LEFT JOIN testfringedefs ON (testfringedefs.FK_TestFringeTypes=testfringetypes.PK_Index AND testfringedefs.FK_Clients=@ClientKey) WHERE FK_TestTypes=@FK_TestTypes";
                Query query = new Query(mConnMgr, supplementFringeSQL, "testfringetypes");
                query.AddInputParameter("@FK_TestTypes", inTestTypeKey);
                query.AddInputParameter("@ClientKey", mClientKey);
                DataTable dt = query.Run();
                query.Close();

                foreach (DataRow dr in dt.Rows)
                {
                    // The type key is compared with FringeTypeKey of the loaded values, so a type
                    // that already has a stored value is not added twice.
                    PrimaryKey fk = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
                    bool found = false;
                    foreach (Tests.TestFringeValue tfv in mFringe)
                    {
                        if (tfv.FringeTypeKey == fk)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        // New values for deprecated types are dropped, but stored values of
                        // deprecated types loaded above are kept.
                        Tests.TestFringeValue tfv = new Tests.TestFringeValue(dr, fk);
                        // Filter out deprecated fringe bits...
                        if ((tfv.Options & Tests.EFringeOptions.eDeprecated)==0)
                            mFringe.Add(tfv);
                    }
                }
            }

            // Other is enabled only when there is at least one fringe value, and its colour is
            // refreshed through ValidateFringe.
            b_Other.Enabled = (mFringe.Count > 0);
            ValidateFringe();

        }

        /// <summary>
        /// The editor works on mFringe itself; on OK the Other button colour is refreshed, and
        /// DoSave later finds edits through each value's New and Changed flags.
        /// </summary>
        private void b_Other_Click(object sender, EventArgs e)
        {
            EditTestFringe etf = new EditTestFringe(mFringe, mLocked);
            if (etf.ShowDialog(this) == DialogResult.OK)
                ValidateFringe();
        }

        /// <summary>
        /// Returns the sub-test panels that have the given answer; a panel is added once for each
        /// of its answers that matches, and other controls are skipped.
        /// </summary>
        internal List<TestResultPanel> FindTestResultPanelsForAnswer(PrimaryKey inAnswer)
        {
            List<TestResultPanel> retVal = new List<TestResultPanel>();
            foreach (Control panel in p_SubTests.Controls)
            {
                TestResultPanel trp = panel as TestResultPanel;
                if (trp == null) continue;
                foreach (TestResultPanel.Answer ans in trp.Answers)
                {
                    if (ans.Key == inAnswer)
                        retVal.Add(trp);
                }
            }
            return retVal;
        }
	}
}
