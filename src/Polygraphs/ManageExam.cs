/*
 * Drives one polygraph test series from check-in to completion. The constructor fills the tests
 * combo box, the question lists, prior tests, the photo and the document menus. Toolbar handlers
 * then open the check-in, prepare, pretest, exam, post-test and review windows. Lock-status bits
 * are kept in the Locked column of testseries, and UpdateLockStatus rewrites them inside a
 * transaction while a 5-second timer polls them. During an exam a FileSystemWatcher collects the
 * chart files in the template's folder, and finalizing zips those files into a documents row.
 * UpdateAssistant runs after most state changes so the assistant strip stays in step.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading.Tasks;
using HQ.Reports;
using HQ.Polygraphs;
using static HQ.Badges;
using HQ.Sales;

namespace HQ.Polygraphs
{
	/// <summary>
	/// Summary description for ManageExam.
	/// </summary>
	public partial class ManageExam : Form
	{
		/// <summary>
		/// Connection manager used for every query, permission check and local setting read in this
		/// form.
		/// </summary>
		private ConnMgr						mConnMgr;
		/// <summary>
		/// The test series being managed. Its Status bit flags drive the enabled state of the
		/// buttons and the checklist icons, and sub-tests hang off its SubTests.
		/// </summary>
		private PolygraphDetail.TestItem	mTestItem				= null;
		/// <summary>
		/// Cache for the ExaminerKey property. A null lookup result is not cached, so the
		/// testexaminers query runs again on each read until a key is found.
		/// </summary>
		private PrimaryKey					mExaminerKey			= null;
		/// <summary>
		/// Read once in the constructor. If this flag or the VerifEye one is set, UpdateUI gives
		/// the camera button the image at index 2, whatever the recording state.
		/// </summary>
		private bool						mIsEyeDetectClerk		= false;
		private bool						mIsVerifEyeClerk		= false;
		private CLang						mLang;
		/// <summary>
		/// Either passed in or built in the constructor on the bottom tool strip. UpdateAssistant
		/// calls its CheckItems after most state changes.
		/// </summary>
		private ExamAssistant				mAssistant;
		/// <summary>
		/// Calls CheckStatus every 5000 ms. It starts only while the eInProgress bit is clear,
		/// CheckStatus stops it once that bit is set, and the website button restarts it.
		/// </summary>
		private System.Windows.Forms.Timer	mStateWatcher;
		/// <summary>
		/// Watches the current template's chart folder. It exists only after SetupChartWatcher has
		/// seen a template on a test that uses neither VerifEye nor EyeDetect.
		/// </summary>
		private System.IO.FileSystemWatcher mChartsWatcher			= null;
		/// <summary>
		/// Full paths of chart files created since the watcher was last pointed at a folder, with
		/// renames and deletes applied. Null means no file has been created since then.
		/// </summary>
		private System.Collections.Generic.List<string> mChartFilePaths		= null;
		
		/// <summary>
		/// Set from PolyTemplate.CurrentTemplate only after the PreparePolygraph dialog returns OK.
		/// While it is null, no charts are watched and SaveChartFiles has no product name to use.
		/// </summary>
		public PolyTemplate					mCurrentTemplate = null;
		/// <summary>
		/// Kept as fields so that DoCloseWindow can unsubscribe the same delegate instances that
		/// SetupVideoManagement subscribed.
		/// </summary>
		public VideoFormVF.RecordingStoppedDelegate mVideoStoppedDelegate;
		public VideoFormVF.RecordingStartedDelegate mVideoStartedDelegate;

		/// <summary>
		/// Key of the first mytests row linked to this series, found by FindAllaNor. It is null
		/// when there is none, and the toolbar button is hidden.
		/// </summary>
		private PrimaryKey					mMLDKey			= null;
		/// <summary>
		/// The single detail window opened from tb_AllaNor. MMLDDetail_FormClosed clears it, and
		/// ManageExam_FormClosing closes it.
		/// </summary>
		private AllaNor_Detail			mMLDDetail		= null;
		/// <summary>
		/// Reentrancy guard for the async CheckStatus. A timer tick that arrives while a previous
		/// query is still awaited returns at once.
		/// </summary>
		private bool						mCheckingStatus	= false;
		/// <summary>
		/// Loaded lazily by LoadFlags, only when a language change has to be written to the test
		/// and its schedule.
		/// </summary>
		private List<ALFlags>				mALFlags		= null;
		private Photo						mPhoto			= null;
		/// <summary>
		/// Callback that paints a refreshed photo into pb_Photo. ManageExam_FormClosing
		/// unsubscribes it from mPhoto.
		/// </summary>
		private Photo.PhotoNotification		mPhotoUpdated	= null;
		
		/// <summary>
		/// Static, so all ManageExam instances share it. The first constructor creates it from key
		/// 17, and its Index picks the bit in mTestItem.Flags that marks an incomplete checklist.
		/// </summary>
		static private ALFlags				kChecklistIncompleteFlag	= null;
		/// <summary>
		/// Guard in ChecklistWindow, so that a second load started during the awaited load returns
		/// at once.
		/// </summary>
		private bool						mLoadingChecklist			= false;

		/// <summary>
		/// The single compare window. Its FormClosing clears this field, and a second click brings
		/// the open window to the front instead of creating another.
		/// </summary>
		private CompareExams				mCompareExams	= null;
		/// <summary>
		/// Refreshed by CheckForMandatoryDocuments. While it is true, UpdateUI disables the
		/// BeginExam and PreTest buttons.
		/// </summary>
		private bool						HasMandatoryDocs = false;

		#region Constructor and Destructor Methods
		/// <summary>
		/// The order of the steps matters. The assistant must exist before LoadPhoto and
		/// UpdateTestStats call UpdateAssistant. ExamVariables must be set before UpdateTestStats,
		/// because UpdateUI reads its Status. The language menu must be built before SetLanguage
		/// sets its check marks.
		/// </summary>
		public ManageExam(ConnMgr inConnMgr, PolygraphDetail.TestItem inTestItem, ExamAssistant inAssistant)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Anchors are set after InitializeComponent, so they override whatever ApplyResources
			// assigned from the resource file.
			b_CompExams.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			pb_CheckIn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			l_CheckIn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			b_Checklist.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			cb_Tests.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			l_Notes.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lv_PriorTests.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			l_PriorTests.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			c_ShowAllConcerns.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			l_Reviewed.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pb_Reviewed.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pb_Finalized.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pb_PostTest.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pb_Scored.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pb_Pretest.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			l_Finalized.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			l_PostTest.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			l_Scored.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			l_PreTest.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pb_Prepared.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			l_Prepared.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			lv_Relevants.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lv_Concerns.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			ts_Reviewer.Anchor = AnchorStyles.Top | AnchorStyles.Right;

			// Update checks stay paused while this form is open. ManageExam_FormClosing turns them
			// back on.
			MainForm.sMainForm.PauseUpdateChecks = true;
			lv_PriorTests.DoubleClick += Lv_PriorTests_DoubleClick;

			//
			// Set members
			//
			mConnMgr						= inConnMgr;
			mTestItem						= inTestItem;
			mAssistant						= inAssistant;

			if (mAssistant == null)
			{
				// Reading ExaminerKey here runs the testexaminers lookup during construction and
				// fills the cache for later UI rules.
				mAssistant = new ExamAssistant(mConnMgr, mTestItem, null, ts_Assistant, ExaminerKey);
			}

			mIsEyeDetectClerk				= mConnMgr.CheckPermission(Permissions.kEyeDetectClerk, null);
			mIsVerifEyeClerk				= mConnMgr.CheckPermission(Permissions.kVerifEyeClerk, null);

			// Created only by the first form in the process. Later forms reuse the same static
			// instance.
			if (kChecklistIncompleteFlag == null)
			{
				kChecklistIncompleteFlag	= new ALFlags(mConnMgr, new PrimaryKey(17, PrimaryKey.EOwner.eUnknown));
			}
		
			// Set language
			LoadLanguages();
			// Passing false only redraws the lists and the menu check marks. Nothing is written to
			// the database. Because mLang starts null, the equality guard in SetLanguage lets this
			// first call through unless the item's language is itself null.
			SetLanguage(inTestItem.Language, false);

			l_Examinee.Text					= string.Format("{0} {1}", mTestItem.FirstName, mTestItem.LastName);
			l_Notes.Text					= mTestItem.OfficeComments;
			// Must be set before UpdateTestStats, because UpdateUI compares
			// ExamVariables.Status(true) against 2 to enable b_Vars.
			mTestItem.ExamVariables			= new ExamVariables(mConnMgr, mTestItem);

			// The top-level call selects index 0 after the whole tree is added. That fires
			// cb_Tests_SelectedIndexChanged, which fills the relevant-questions list.
			LoadTestItems(mTestItem);

			LoadPhoto();

			LoadPriorTests();
			UpdateTestStats();

			LoadDocumentMenu();
			FindAllaNor();

			// Runs after the schedule-related state is loaded. It may show a warning box before
			// the form is even shown.
			CheckDates();

			Tests.Log(mConnMgr, Tests.ETestLogging.eStartManageExam, mTestItem.Key);

			mStateWatcher					= new System.Windows.Forms.Timer();
			mStateWatcher.Tick				+= this.MStateWatcher_Tick;
			mStateWatcher.Interval			= 5000;
			// Polling is only needed until the exam is in progress. An exam that is already in
			// progress never starts the timer here.
			if ((mTestItem.Status & Tests.ELockStatus.eInProgress) == 0)
			{
				mStateWatcher.Start();
			}
			
			// A disabled camera button also suppresses the start-recording prompt in
			// ManageExam_Shown.
			if (!CameraForm.CanCreateVideoForm())
			{
				b_Camera.Enabled = false;
			}
		}

		/// <summary>
		/// Each row built by LoadPriorTests carries its test-type flags in Data. Its Key is the
		/// series key, or the badge key for non-polygraph rows that have a badge.
		/// </summary>
		private async void Lv_PriorTests_DoubleClick(object? sender, EventArgs e)
		{
			if (lv_PriorTests.SelectedItems.Count == 0)
			{
				return;
			}
 
			if (lv_PriorTests.SelectedItems[0] is not PKListItem<Tests.ETestTypes> item)
			{
				return;
			}

			Reports.ReportProxy? rp		= null;
			FloatingMessageBox fb;

			// Any of these three type bits selects the async polygraph detail report. Every other
			// type falls through to the badge report.
			if (( item.Data & Tests.ETestTypes.ePolygraphQs) != 0
				|| (item.Data & Tests.ETestTypes.eEyeDetect) != 0
				|| (item.Data & Tests.ETestTypes.eVerifEye) != 0)
			{
				fb							= new FloatingMessageBox(PolygraphsLocalization.s_PolyDetailRptTitle, PolygraphsLocalization.s_LoadingRptMessage);

				fb.Show();

				// Awaited, so the UI stays responsive behind the floating box. A null proxy simply
				// shows nothing after the box closes.
				rp							= await PolygraphDetail.GetDetailReport(mConnMgr, item.Key, mLang);

				fb.Close();

				rp?.DisplayReport(PolygraphsLocalization.s_PolyDetailRptTitle);

				return;
			}

			fb								= new FloatingMessageBox("Loading Report", "Loading badging report");

			fb.Show();
			// For non-polygraph rows that have a badge, item.Key is the badge key substituted in
			// LoadPriorTests. Otherwise it is the series key.
			Badges.PrintBadgeReport(mConnMgr, item.Key);
			fb.Close();
		}

		/// <summary>
		/// Warns only when the scheduled polygraph has an APPROVAL_EXP date strictly before today.
		/// A date equal to today, a missing date or no schedule gives no warning. Without a
		/// schedule the dates button is also hidden.
		/// </summary>
		private void CheckDates()
		{
			if (mTestItem.ScheduledPolygraph?.Key == null)
			{
				tb_ExamDates.Visible					= false;
				
				return;
			}

			DatesSupport.CDateInfo? dateInfo				= DatesSupport.GetDate(mConnMgr, PrimaryKey.EOwner.eSchPolygraph, mTestItem.ScheduledPolygraph.Key, "APPROVAL_EXP");

			if (dateInfo == null)
			{
				return;
			}

			// Example: with today's date, an expiry date of today returns here, while yesterday's
			// date falls through to the warning.
			if (dateInfo.CurrentDate >= System.DateTime.Today)
			{
				return;
			}

			MessageBox.Show(this, PolygraphsLocalization.s_ApprovalExpired, PolygraphsLocalization.s_ApprovalExpiredTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Looks up mytests rows for this series and keeps the key of the first row returned. The
		/// toolbar button is shown only when a key was found.
		/// </summary>
		private void FindAllaNor()
		{
			string							sql						= "SELECT PK_Index FROM mytests WHERE FK_TestSeries=@FK_TestSeries";
			Query							q						= new Query(mConnMgr, sql, "mytests", false);
			q.AddInputParameter("@FK_TestSeries", mTestItem.Key);

			DataTable						dt						= q.Run();

			q.Close();

			if (dt.Rows.Count > 0)
			{
				mMLDKey = new PrimaryKey(dt.Rows[0], PrimaryKey.EOwner.eUnknown);
			}
			tb_AllaNor.Visible	= mMLDKey != null;
		}

		private void UpdateAssistant()
		{
			mAssistant.CheckItems();
		}
		#endregion Constructor and Destructor Methods

		#region Checklist Support
		/// <summary>
		/// Timer ticks run on the UI thread, so the async CheckStatus can update controls directly
		/// after its await.
		/// </summary>
		private void MStateWatcher_Tick(object? sender, EventArgs e)
		{
			CheckStatus();
		}

		/// <summary>
		/// Polls the Locked column of testseries. It stops the timer once the in-memory status is
		/// in progress, and it loads or unloads questions according to bit 64 of the polled value.
		/// The guard is cleared on both exit paths.
		/// </summary>
		private async void CheckStatus()
		{
			if (mCheckingStatus)
			{
				return;
			}

			mCheckingStatus					= true;

			string? sql						= "SELECT Locked FROM testseries WHERE " + PrimaryKey.WhereClause;
			Query q							= new Query(mConnMgr, sql, "testseries", false);

			mTestItem.Key.AddWhereParms(q);

			// Other ticks can arrive during this await, and mCheckingStatus makes them return
			// without querying.
			DataTable dt 					= await q.RunAsync();

			q.Close();
			if (dt.Rows.Count == 0)
			{
				mCheckingStatus				= false;
				
				return;
			}

			// The column comes back as a 64-bit value, so it is unboxed as long before narrowing
			// to int.
			int inStatus					= (int)(long)dt.Rows[0]["Locked"];

			// Stop watching once the exam is in progress
			if ((mTestItem.Status & Tests.ELockStatus.eInProgress) != 0)
			{
				mStateWatcher.Stop();

				// Clears the eExaminerWeb bit that B_Website_Click set, through the transactional
				// read-modify-write in UpdateLockStatus.
				UpdateLockStatus(Tests.ELockStatus.eExaminerWeb, false);
			}

			// Reload limits when they change
			if ((inStatus & 64) != 0)
			{
				if (mTestItem.QuestionsLoaded)
				{
					mTestItem.UnloadQuestions();
					UpdateTestStats();
				}
			}
			else if (!mTestItem.QuestionsLoaded)
			{
				// While bit 64 is clear and questions are not loaded, each tick calls
				// LoadQuestions. That shows the loading box and refreshes all the lists.
				LoadQuestions();
			}

			mCheckingStatus					= false;
		}
		#endregion Checklist Support

		#region UI

		/// <summary>
		/// Replaces the designer's menu items with one item per language from CLang.GetLanguages.
		/// If there are none, the menu stays empty.
		/// </summary>
		private void LoadLanguages()
		{
			b_Language.DropDownItems.Clear();

			List<CLang>? langs				= CLang.GetLanguages(mConnMgr);

			if (langs == null || langs.Count == 0)
			{
				return;
			}

			foreach (CLang language in langs)
			{
				// The foreach variable is a fresh variable on each pass, so each item's handler
				// sets its own language. Passing true makes that choice persist to the test.
				NORDADEXMenuItem<CLang> mi		= new NORDADEXMenuItem<CLang>(null, language.Name, delegate(object? sender, EventArgs e)
																							{
																								SetLanguage(language, true);
																							});

				mi.Data						= language;
				b_Language.DropDownItems.Add(mi);
			}
		}

		/// <summary>
		/// Loads the flags with Scope 0 or 2, sorted by name, with Name translated to the default
		/// language. UpdateItems receives the resulting list when a language change is saved.
		/// </summary>
		private void LoadFlags()
		{
			string sql						= "SELECT * FROM badge_alflags WHERE Scope IN (0,2) ORDER BY Name";
			Query q							= new Query(mConnMgr, sql, "badge_alflags", false);
			DataTable dt 					= q.Run();

			q.Close();
			CTranslator.TranslateTable(mConnMgr, dt, new List<string>{"Name"}, PrimaryKey.EOwner.eFlag, CLang.Default);
			mALFlags						= new List<ALFlags>(dt.Rows.Count);

			foreach (DataRow dr in dt.Rows)
			{
				ALFlags flag				= new ALFlags(dr);
		
				mALFlags.Add(flag);
			}
		}

		/// <summary>
		/// Returns early when the language is unchanged. Otherwise it updates the menu check marks
		/// and rebuilds both question lists, whose text depends on the language. Only with
		/// inUpdateTest, and only when the test's language differs, does it save the schedule
		/// first, then the test item and the Lang column.
		/// </summary>
		private void SetLanguage(CLang inLang, bool inUpdateTest)
		{
			if (mLang == inLang)
			{
				return;
			}

			mLang							= inLang;
			// The cast is valid for every item, because LoadLanguages cleared the designer items
			// and added only NORDADEXMenuItem<CLang> entries.
			foreach (NORDADEXMenuItem<CLang> mi in b_Language.DropDownItems)
			{
				mi.Checked					= mLang == mi.Data;
			}
			ShowConcerns();
			ShowRelevantQuestions();

			if (!inUpdateTest)
			{
				return;
			}

			if (mTestItem.Language != inLang)
			{
				// The flags are loaded on first need only. UpdateItems on both the schedule and
				// the test receive the same list.
				if (mALFlags == null)
				{
					LoadFlags();
				}

				if (mTestItem.ScheduledPolygraph != null)
				{
					mTestItem.ScheduledPolygraph.Language	=  inLang;
					mTestItem.ScheduledPolygraph.UpdateItems(mALFlags, mConnMgr);
					ScheduleOnePolygraph.DoSave(mConnMgr, mTestItem.ScheduledPolygraph);
				}

				mTestItem.Language				=  inLang;
				mTestItem.UpdateItems(mALFlags, mConnMgr);
				string sql						= "UPDATE testseries SET Lang=@Lang WHERE PK_Index=@PK_Index";
				NonQuery q						= new NonQuery(mConnMgr, sql);
				// The language enum is stored as its integer value.
				q.AddInputParameter("@Lang", (int)inLang.Lang);
				q.AddInputParameter("@PK_Index", mTestItem.Key);
				q.Run();
				q.Close();
			}
		}

		/// <summary>
		/// Lazy accessor for the current user's examiner key for this test, computed once by
		/// GetExaminerKey when it finds a key.
		/// </summary>
		private PrimaryKey? ExaminerKey
		{
			get
			{
				if (mExaminerKey != null)
				{
					return mExaminerKey;
				}

				mExaminerKey					= GetExaminerKey(mConnMgr, mTestItem);
				return mExaminerKey;
			}
		}

		/// <summary>
		/// Returns null when the user has no active examiner rows. A row equal to the test's
		/// assigned examiner wins at once. Otherwise the last row whose exam type fits the test is
		/// kept, and the first row is the fallback. Example: rows A (eEyeDetect) then B (another
		/// type) for a test that uses neither method gives B.
		/// </summary>
		public static PrimaryKey? GetExaminerKey(ConnMgr inConnMgr, PolygraphDetail.TestItem inTestItem)
		{
			string sql						= "SELECT PK_Index, ExamType FROM testexaminers WHERE FK_Users=@FK_Users AND Active=@Active";
			Query q							= new Query(inConnMgr, sql, "testexaminers", false);
			q.AddInputParameter("@FK_Users", inConnMgr.UserKey);
			q.AddInputParameter("@Active", true);

			DataTable dt 					= q.Run();

			q.Close();
			if (dt.Rows.Count == 0)
			{
				return null;
			}

			PrimaryKey? key					= null;

			foreach (DataRow dr in dt.Rows)
			{
				PrimaryKey tempKey			= new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
				Tests.ETestTypes examType	= (Tests.ETestTypes)(int)dr["ExamType"];

				// The match check comes before the type switch, so the assigned examiner is
				// returned even when that row's exam type does not fit the test.
				if (inTestItem.ExaminerKey == tempKey)
				{
					return tempKey;
				}

				switch (examType)
				{
					case Tests.ETestTypes.eEyeDetect:
					{
						if (inTestItem.UsesEyeDetect)
						{
							key		= tempKey;
						}

						break;
					}

					case Tests.ETestTypes.eVerifEye:
					{
						if (inTestItem.UsesVerifEye)
						{
							key		= tempKey;
						}

						break;
					}

					// Rows of any other exam type qualify only for tests that use neither
					// EyeDetect nor VerifEye.
					default:
					{
						if (!inTestItem.UsesEyeDetect && !inTestItem.UsesVerifEye)
						{
							key		= tempKey;
						}

						break;
					}
				}
			}

			if (key == null)
			{
				// No row fitted the test, so the first active row is used rather than returning
				// null.
				key = new PrimaryKey(dt.Rows[0], PrimaryKey.EOwner.eUnknown);
			}

			return key;
		}

		/// <summary>
		/// Adds the item and then recurses into its sub-tests, so the combo lists the tree in
		/// pre-order, each parent just before its children. EyeDetect entries show a user code, and
		/// children show the parent's code plus a hex offset.
		/// </summary>
		private void LoadTestItems(PolygraphDetail.TestItem inTestItem, PolygraphDetail.TestItem? inParent = null)
		{
			string? text					= inTestItem.TestName;
			
			if (inTestItem.UsesEyeDetect)
			{
				if (inParent == null)
				{
					text					= $"{text} | {PolygraphsLocalization.s_UserCode}: {inTestItem.TestResultKey}";

				}
				else
				{
					// The suffix is the absolute difference of the two result indexes in hex.
					// Example: parent index 1000 and child index 1026 give a suffix of -1A.
					text					= $"{text} | {PolygraphsLocalization.s_UserCode}: {inParent.TestResultKey}-{Math.Abs(inTestItem.TestResultKey.Index - inParent.TestResultKey.Index):X}";

				}
			}


			if (!string.IsNullOrEmpty(inTestItem.ExternalTestID))
			{
				text					+= " | Test ID: " + inTestItem.ExternalTestID;
			}

			PKListItem<PolygraphDetail.TestItem> lvi = new PKListItem<PolygraphDetail.TestItem>(text);

			lvi.Data						= inTestItem;
			cb_Tests.Items.Add(lvi);

			if (inTestItem.SubTests != null)
			{
				foreach (PolygraphDetail.TestItem subitem in inTestItem.SubTests)
				{
					LoadTestItems(subitem, inTestItem);
				}
			}

			// Only the top-level call selects an entry, after the whole tree is in the combo, so
			// SelectedIndexChanged fires once and not for each child.
			if ((inParent == null) && (cb_Tests.Items.Count > 0))
			{
				cb_Tests.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// CheckForMandatoryDocuments must run before UpdateUI, because UpdateUI reads
		/// HasMandatoryDocs to enable the exam buttons.
		/// </summary>
		public void UpdateTestStats()
		{
			ShowRelevantQuestions();
			ShowConcerns();
			CheckForMandatoryDocuments();
			UpdateChecklist();

			UpdateUI();
		}

		private void UpdateUI()
		{
			// UpdateUI is called in the frequency "sweet-spot" for updating the assistant
			UpdateAssistant();

			// Update UI for Camera, based on test status
			bool						checkedIn					= (mTestItem.Status & Tests.ELockStatus.eCheckedIn) != 0;
			// Own-test mode needs the item to be checked in and its assigned examiner to equal the
			// current user's examiner key. The begin, finalize, post-test and pretest rules depend
			// on it.
			bool						useOwnTest					= checkedIn && mTestItem.ExaminerKey != null && mTestItem.ExaminerKey == ExaminerKey;
			bool						bypassCheckIn				= mConnMgr.CheckPermission(Permissions.kBypassCheckIn, null);

			b_CheckIn.Enabled										= !checkedIn;
			// Preparation is allowed after check-in, or with the bypass permission, until the
			// eComplete bit is set.
			b_Prepare.Enabled										= (checkedIn || bypassCheckIn) && ((mTestItem.Status & Tests.ELockStatus.eComplete) == 0);
			b_BeginExam.Enabled										= useOwnTest && !HasMandatoryDocs;
			b_Finalize.Enabled										= useOwnTest;
			b_PostTest.Enabled										= useOwnTest;
			b_PreTest.Enabled										= (useOwnTest || bypassCheckIn) && !HasMandatoryDocs;
			// The enum is compared as an integer, so any ExamVariables status of 2 or above
			// enables the variables button.
			b_Vars.Enabled											= (useOwnTest || bypassCheckIn) && (int)mTestItem.ExamVariables.Status(true) >= 2;

			// The camera image is chosen by index from il_Camera. Clerks always get index 2.
			// Everyone else gets index 0 while the current video form records, and index 1
			// otherwise.
			if (mIsEyeDetectClerk || mIsVerifEyeClerk)
			{
				b_Camera.Image										= il_Camera.Images[2];
			}
			else if (CameraForm.CurrentVideoForm()?.IsRecording == true)
			{
				b_Camera.Image										= il_Camera.Images[0];
			}
			else
			{
				b_Camera.Image										= il_Camera.Images[1];
			}
		}

		/// <summary>
		/// Lists the employee's other series, top-level results only, newest first. Voided series
		/// are skipped, and each row carries its test type and a key for the double-click report.
		/// </summary>
		private void LoadPriorTests()
		{
			string? sql						= "SELECT testseries.PK_Index, testseries.Locked, testresults.TestDate, testresults.Failed, testtypes.Name AS TestType,users.FullName AS Examiner, testanswers.Descr AS Result, testanswers.InstCode, testtypes.Type, badges.PK_Index AS BadgeKey FROM testseries INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index LEFT JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index LEFT JOIN badges ON badges.FK_Tests=testseries.PK_Index WHERE testseries.FK_Employees=@FK_Employees AND testseries.PK_Index<>@CurSeries \n  AND testresults.ParentTest IS NULL ORDER BY TestDate DESC";
			Query q							= new Query(mConnMgr, sql, "testseries", false);

			q.AddInputParameter("@FK_Employees", mTestItem.EmployeeKey);
			q.AddInputParameter("@CurSeries", mTestItem.Key);

			DataTable dt 					= q.Run();
			q.Close();
			foreach (DataRow dr in dt.Rows)
			{
				string? status				= "";
				// Locked arrives as a 64-bit value, so it is unboxed as long and then cast to the
				// flags enum.
				Tests.ELockStatus inStatus	= (Tests.ELockStatus)(int)(long)dr["Locked"];

				if ((inStatus & Tests.ELockStatus.eVoided) != 0)
				{
					continue;
				}

				// Status text follows this priority: cancelled, then complete, then in progress,
				// then open only when no bit is set. Any other bit mix leaves the text empty.
				// Example: complete and in-progress both set shows Complete.
				if ((inStatus & Tests.ELockStatus.eCancelled) != 0)
				{
					status					= CTranslator.TranslateInternal(Tests.ELockStatus.eCancelled, "Cancelled");
				}
				else if ((inStatus & Tests.ELockStatus.eComplete) != 0)
				{
					status					= CTranslator.TranslateInternal(Tests.ELockStatus.eComplete, "Complete");
				}
				else if ((inStatus & Tests.ELockStatus.eInProgress) != 0)
				{
					status					= CTranslator.TranslateInternal(Tests.ELockStatus.eInProgress, "In Progress");
				}
				else if (inStatus == 0)
				{
					status					= CTranslator.TranslateInternal(Tests.ELockStatus.eOpen, "Open");
				}

				string?[] lvData			=
				{
						((DateTime)dr["TestDate"]).ToShortDateString(),
						dr["TestType"] as string,
						dr["Examiner"] as string,
						dr["Result"] as string,
						status
				};

				PKListItem<Tests.ETestTypes> lvi = new PKListItem<Tests.ETestTypes>(dr, lvData);

				lvi.Data					= (Tests.ETestTypes)(int)(long)dr["Type"];
				
				// Non-polygraph results with a badge row get the badge key, so that
				// double-clicking prints the badge report for that badge.
				if ((lvi.Data & Tests.ETestTypes.ePolygraphQs) == 0 && !dr.IsNull("BadgeKey"))
				{
					lvi.Key					= new PrimaryKey(dr, "BadgeKey", PrimaryKey.EOwner.eBadge);
				}

				lv_PriorTests.Items.Add(lvi);
			}
		}

		/// <summary>
		/// Shown once, from ManageExam_Shown, when the test already has an examiner different from
		/// the current user's examiner key.
		/// </summary>
		private void CheckExaminer()
		{
			if (mTestItem.ExaminerKey != null && mTestItem.ExaminerKey != ExaminerKey)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_OwnerConflict, PolygraphsLocalization.s_OwnerConflictTitle);
			}
		}

		/// <summary>
		/// Each picture box mirrors one status bit. The reviewed label and icon follow
		/// ReviewComplete instead of a bit.
		/// </summary>
		private void UpdateChecklist()
		{
			// UpdateUI is called in the frequency "sweet-spot" for updating the assistant
			UpdateAssistant();

			// Update checklist UI
			pb_CheckIn.Visible												= (mTestItem.Status & Tests.ELockStatus.eCheckedIn) != 0;
			pb_Prepared.Visible												= (mTestItem.Status & Tests.ELockStatus.eInProgress) != 0;
			pb_Pretest.Visible												= (mTestItem.Status & Tests.ELockStatus.ePretestComplete) != 0;
			pb_Scored.Visible												= (mTestItem.Status & Tests.ELockStatus.eExamComplete) != 0;
			pb_PostTest.Visible												= (mTestItem.Status & Tests.ELockStatus.ePostTestComplete) != 0;
			pb_Finalized.Visible											= (mTestItem.Status & Tests.ELockStatus.eComplete) != 0;
			l_Reviewed.Visible												= mTestItem.ReviewComplete;
			pb_Reviewed.Visible												= mTestItem.ReviewComplete;
		}

		/// <summary>
		/// Runs once per form, because later calls return while mPhoto is set. Any failure is
		/// swallowed, which leaves the photo box empty.
		/// </summary>
		protected async void LoadPhoto()
		{
			if (mPhoto != null)
			{
				return;
			}

			try
			{
				mPhotoUpdated												= delegate (Photo? newPhoto) 
																			{
																				newPhoto?.Update(pb_Photo);
																			};

				// PhotoCache calls mPhotoUpdated when a newer photo arrives, which repaints
				// pb_Photo.
				mPhoto														= await PhotoCache.Photo(mTestItem.EmployeeKey, mPhotoUpdated);
				UpdateAssistant();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Rebuilds the concerns list from the loaded questions. It shows non-polygraph questions
		/// that have no answer, a failing answer or any response text. Unless Show All is checked,
		/// questions tied to a pretest or post-test are also hidden.
		/// </summary>
		private void ShowConcerns()
		{
			lv_Concerns.Items.Clear();

			if (mTestItem.Questions == null)
			{
				return;
			}

			foreach (PolygraphDetail.IQuestion question in mTestItem.Questions)
			{
				// Because && binds tighter than ||, a question is skipped when it is a polygraph
				// question, or when its answer is not a failure and its response is empty.
				if (Tests.IsPolygraphQuestion(question.QuestionType) ||
					question.Answer != null &&
					question.Answer.FailureCode != Tests.EFailureCode.eFail && string.IsNullOrEmpty(question.Response))
				{
					continue;
				}

				if (!c_ShowAllConcerns.Checked)
				{
					if (question.Pretest != null || question.Posttest != null)
					{
						continue;
					}
				}

				string? text				= question.FullQuestionText(mConnMgr, mLang, mTestItem, true);
				string? value				= question.QuestionType == Tests.EQuestionTypes.eNumeric ? Tests.Display(question.UnitType, question.Value, question.Unit, question.Units) : question.Answer?.AnswerForLang(mConnMgr, mLang);
				// Answered rows show the value, then a colon only if a response exists, then the
				// response. Example: Yes with response "details" gives "Yes: details", and Yes
				// with no response gives "Yes " with a trailing space.
				string?[]	lvData			= { text, question.Answer != null ? $"{value ?? ""}{(question.Response == null ? "" : ":")} {question.Response}": question.Response ?? "" };
				PKListItem<PolygraphDetail.Question> lvi = new PKListItem<PolygraphDetail.Question>(question.QuestionKey, lvData);

				lv_Concerns.Items.Add(lvi);
			}
		}

		/// <summary>
		/// Lists relevant questions for the test chosen in the combo and all of its sub-tests. It
		/// starts the band counter at 0 so colours alternate per test.
		/// </summary>
		private void ShowRelevantQuestions()
		{
			lv_Relevants.Items.Clear();

			if (cb_Tests.SelectedItem is not PKListItem<PolygraphDetail.TestItem> item)
			{
				return;
			}

			PolygraphDetail.TestItem test	= item.Data;
			int qset						= 0;

			GatherRelevantQuestions(test, ref qset);
		}

		/// <summary>
		/// Tests with eDontScore add no rows, but their sub-tests are still walked. Each test that
		/// has questions takes the next band number, whether or not any row is added for it.
		/// </summary>
		private void GatherRelevantQuestions(PolygraphDetail.TestItem inTestItem, ref int qset)
		{
			if ((inTestItem.TestDefOptions & Tests.ETestDefOptions.eDontScore) == 0)
			{
				if (inTestItem.Questions != null)
				{
					Color color				= Color.White;

					// Even band numbers get light cyan and odd ones white. Example: the parent (0)
					// is cyan, its first child (1) white and its second child (2) cyan.
					if ((qset++ % 2) == 0)
					{
						color				= Color.FromArgb(235, 255, 255);
					}

					foreach (PolygraphDetail.IQuestion question in inTestItem.Questions)
					{
						// Only concrete Question objects of the eExamRelevant type are listed.
						// Other IQuestion implementations are skipped.
						if (question is not PolygraphDetail.Question)
						{
							continue;
						}

						if (question.QuestionType != Tests.EQuestionTypes.eExamRelevant )
						{
							continue;
						}

						string? text		= question.QuestionForLang(mConnMgr, mLang, true);
						string?[]? lvData =
						{
								$"{inTestItem.Hint}{(string.IsNullOrEmpty(inTestItem.Hint) ? "" : ": ")}{question.ID} {text}",
								Tests.InstCodeForTestType(mConnMgr, question.TestItem.TestTypeKey, question.InstResponseCode)
						};

						PKListItem<PolygraphDetail.Question> lvi = new PKListItem<PolygraphDetail.Question>(question.QuestionKey, lvData)
						{
							BackColor = color
						};

						// Inactive questions stay listed but are greyed. AllQuestionsAnswered
						// ignores them as well.
						if (question.Inactive)
						{
							lvi.ForeColor	= Color.Gray;
						}

						lv_Relevants.Items.Add(lvi);
					}
				}
			}

			if (inTestItem.SubTests != null)
			{
				foreach (PolygraphDetail.TestItem subitem in inTestItem.SubTests)
				{
					GatherRelevantQuestions(subitem, ref qset);
				}
			}
		}
		#endregion UI

		#region Event Handlers

		private void B_CheckIn_Click(object? sender, EventArgs e)
		{
			DoCheckIn();
		}

		private async void b_Prepare_Click(object? sender, EventArgs e)
		{
			await DoPrepare();
		}

		private void b_PreTest_Click(object? sender, EventArgs e)
		{
			DoPretest();
		}

		private void b_Vars_Click(object? sender, EventArgs e)
		{
			DoEditVars();
		}

		private void b_BeginExam_Click(object? sender, EventArgs e)
		{
			DoExam();
		}

		private void b_PostTest_Click(object? sender, EventArgs e)
		{
			DoPosttest();
		}

		private async void b_Finalize_Click(object? sender, EventArgs e)
		{
			await CompleteTest();
		}

		private void b_EditPerson_Click(object? sender, EventArgs e)
		{
			DoEditPerson();
		}

		private async void b_DetailReport_Click(object? sender, EventArgs e)
		{
			await PolygraphDetail.PrintDetailReport(mConnMgr, mTestItem, mLang);
		}

		private void b_PrintAnswers_Click(object? sender, EventArgs e)
		{
			PrintResponseReport();
		}

		private void b_CloseWindow_Click(object? sender, EventArgs e)
		{
			DoCloseWindow();
		}

		/// <summary>
		/// Stops any recording and detaches this form's video handlers. It unlinks the test from
		/// this window and stops chart events before closing, which raises ManageExam_FormClosing.
		/// </summary>
		private void DoCloseWindow()
		{
			IVideoForm? inVideo				= CameraForm.CurrentVideoForm();
			if (inVideo?.IsRecording == true)
			{
				inVideo.StopRecording();
			}

			// The handlers are only detached from a VideoFormVF when this form subscribed them.
			// The lock bit is cleared directly here, because the stop notification will no longer
			// reach this form.
			if (inVideo is VideoFormVF && mVideoStoppedDelegate != null)
			{
				UpdateLockStatus(Tests.ELockStatus.eVideoRecording, false);
				((VideoFormVF)inVideo).NotifyRecordingStopped	-= mVideoStoppedDelegate;
				((VideoFormVF)inVideo).NotifyRecordingStarted	-= mVideoStartedDelegate;
			}

			mTestItem.ManageExamWindow		= null;

			if (mChartsWatcher != null)
			{
				mChartsWatcher.EnableRaisingEvents	= false;
			}

			UpdateAssistant();

			this.DialogResult				= DialogResult.Cancel;
			Close();
		}

		#region Schedule Support
		/// <summary>
		/// Counts a test as answered when none of its active exam-relevant questions has a response
		/// code of 0. Unloaded questions count as not answered, and an empty list counts as
		/// answered.
		/// </summary>
		private bool AllQuestionsAnswered(PolygraphDetail.TestItem lvi)
		{
			// If questions have not been loaded, we don't know whether all questions are answered,
			// so error on the issuing a warning
			if (lvi == null || lvi.Questions == null)
			{
				return false;
			}

			foreach (PolygraphDetail.IQuestion question in lvi.Questions)
			{
				if (question.QuestionType == Tests.EQuestionTypes.eExamRelevant &&
					(int)question.InstResponseCode == 0
					&& !question.Inactive)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// An incomplete checklist only warns. The real gates are two Yes/No prompts, each
		/// defaulting to No: one when eExamComplete is clear, and one when questions are
		/// unanswered. After the review dialog returns OK, the charts are saved and the window
		/// closes.
		/// </summary>
		protected async Task CompleteTest()
		{
			// Check Checklist
			(bool complete, bool failed)	= await IsChecklistComplete();
			if (!complete)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_IncompleteChecklist, PolygraphsLocalization.s_IncompleteChecklistTitle);
			}

			// Determine if all required tests have been completed
			PolygraphDetail.TestItem lvi		= mTestItem;
			bool missingAnswers					= (lvi.Status & Tests.ELockStatus.eExamComplete) == 0;

			if (missingAnswers)
			{
				if (MessageBox.Show(this, PolygraphsLocalization.s_CompleteExamNotReady, PolygraphsLocalization.s_CompleteErrorTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				{
					return;
				}
			}

			// The per-question check runs only when eExamComplete is set. It covers the main test
			// and its direct sub-tests, skipping those marked eDontReport.
			if (!missingAnswers)
			{
				missingAnswers				= !AllQuestionsAnswered(lvi);
				foreach (PolygraphDetail.TestItem subitem in lvi.SubTests)
				{
					if ((subitem.TestDefOptions & Tests.ETestDefOptions.eDontReport) != 0)
					{
						continue;
					}

					if (!AllQuestionsAnswered(subitem))
					{
						missingAnswers		= true;
					}
				}

				if (missingAnswers)
				{
					if (MessageBox.Show(this, PolygraphsLocalization.s_CompleteQuestionsNotReady, PolygraphsLocalization.s_CompleteErrorTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
					{
						return;
					}
				}
			}

			// Cancelling the review leaves the exam open, with charts unsaved and the watcher
			// still running.
			PolygraphReview monitor				= new PolygraphReview(mConnMgr, lvi);
			if (monitor.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			// Save charts
			SaveChartFiles();

			DoCloseWindow();
			UpdateAssistant();
		}

		protected void PrintResponseReport()
		{
			PrintResponseReport(mConnMgr, mTestItem.Key);
		}

		/// <summary>
		/// Builds the responses report for a series. It takes questions whose Type is from 0 to 19
		/// inclusive, in Ordinal then ID order. The same employee table feeds both subreports.
		/// </summary>
		internal static void PrintResponseReport(ConnMgr mConnMgr, PrimaryKey? testSeriesKey)
		{
			if (testSeriesKey == null)
			{
				return;
			}

			string? sql					= "SELECT " +
											"	testquestions.ID AS QuestionID, " +
											"	testquestions.Question, " +
											"	testresponses.Response, " +
											"	testanswers.Descr AS Answer " +
											"FROM testquestions " +
											"LEFT JOIN testresponses ON testresponses.FK_TestQuestions = testquestions.PK_Index " +
											"LEFT JOIN testanswers ON testresponses.FK_TestAnswers = testanswers.PK_Index " +
											"WHERE testresponses.FK_TestSeries = @FK_TestSeries " +
											"	AND (testquestions.Type>=@MinType AND testquestions.Type<=@MaxType) " +
											"ORDER BY testquestions.Ordinal, testquestions.ID";

			Query q						= new Query(mConnMgr, sql, "testquestions", false);

			q.AddInputParameter("@FK_TestSeries", testSeriesKey);
			q.AddInputParameter("@MinType", 0);
			q.AddInputParameter("@MaxType", 19);

			DataTable dt 				= q.Run();

			q.Close();

			sql							= "SELECT " +
											"	LastName, FirstName, MiddleName, SSN " +
											"FROM employees " +
											"INNER JOIN testseries ON testseries.FK_Employees=employees.PK_Index " +
											"WHERE testseries.PK_Index=@FK_TestSeries";

			Query q2					= new Query(mConnMgr, sql, "employees", false);

			q2.AddInputParameter("@FK_TestSeries", testSeriesKey);

			DataTable dt2 				= q2.Run();

			q2.Close();

			HQ.Reports.ReportProxy rp	= new ReportProxy("Responses", dt, mConnMgr, true, null);

			rp.Subreports["EmployeeInfo"].SetDataSource(dt2);
			rp.Subreports["EmployeeDetails"].SetDataSource(dt2);

			rp.DisplayReport(PolygraphsLocalization.s_ResponseReportTitle);
		}
		#endregion Schedule Support

		/// <summary>
		/// Only the first and last names are copied back from the dialog to the item before
		/// UpdateItems.
		/// </summary>
		protected void DoEditPerson()
		{
			PolygraphDetail.TestItem lvi	= mTestItem;
			EditPerson edit					= new EditPerson(mConnMgr, lvi.EmployeeKey);

			if (edit.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			lvi.LastName					= edit.LastName;
			lvi.FirstName					= edit.FirstName;
			lvi.UpdateItems();
			
			UpdateAssistant();
		}

		/// <summary>
		/// Runs a read-modify-write of the Locked bits inside BEGIN and COMMIT on one connection,
		/// so bits set elsewhere are kept. The examiner is also written only when asked, when the
		/// user has an examiner key and when that key differs from the test's.
		/// </summary>
		private void UpdateLockStatus(Tests.ELockStatus inStatus, bool inSet, bool inSetExaminer = false)
		{
			inSetExaminer					= inSetExaminer && ExaminerKey != null && mTestItem.ExaminerKey != ExaminerKey ;

			string? extra					= inSetExaminer ? ", FK_Examiner=@Examiner" : "";

			string? sql						= "BEGIN";
			NonQuery q						= new NonQuery(mConnMgr, sql);

			q.Exec();

			// Going to recreate the lock status from the db, in case
			// another thread has set another bit while we are setting this one
			sql								= "SELECT Locked FROM testseries INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index WHERE testresults.ParentTest IS NULL AND testseries.PK_Index=@PK_Index";
			// Built on the connection of the open transaction, so the read belongs to the same
			// transaction as the update.
			Query readStatus				= new Query(q.GetConnection(), sql, "testseries");

			readStatus.AddInputParameter("@PK_Index", mTestItem.Key);

			// Needs at least one top-level result row for the series, because Rows[0] throws on an
			// empty table.
			Tests.ELockStatus dbStatus		= (Tests.ELockStatus)(int)Query.ExtractForEnum(readStatus.Run().Rows[0], "Locked");

			// Example: a database value of 0101 with a set of 0010 gives 0111, and a clear of 0100
			// from 0101 gives 0001.
			if (inSet)
			{
				dbStatus					|= inStatus;
			}
			else
			{
				dbStatus					&= ~inStatus;
			}

			sql								= "UPDATE testseries SET Locked=@Locked" + extra + " WHERE " + PrimaryKey.WhereClause;

			q.Reset(sql);
			mTestItem.Key.AddWhereParms(q);
		
			if (inSetExaminer)
			{
				q.AddInputParameter("@Examiner", ExaminerKey);
			}

			q.AddInputParameter("@Locked", (int)dbStatus);

			q.Run();

			sql								= "COMMIT";
			q.Reset(sql);

			q.Exec();
			q.Close();

			// The in-memory status is replaced with the merged database value, so bits changed by
			// other clients are picked up here.
			mTestItem.Status				= dbStatus;
			UpdateAssistant();
		}

		/// <summary>
		/// Bit Index of the 32-bit flags. For a uint, C# uses only the low five bits of the shift
		/// count, so an Index of 32 would test bit 0.
		/// </summary>
		private bool IsFlagSet(ALFlags inNewFlag)
		{
			return (mTestItem.Flags & (1u << inNewFlag.Index)) != 0;
		}

		/// <summary>
		/// Writes to the database only when the bit actually changes.
		/// </summary>
		private void SetFlag(ALFlags inNewFlag)
		{
			if (IsFlagSet(inNewFlag))
			{
				return;
			}

			mTestItem.Flags					|= (1u << inNewFlag.Index);
			SaveFlags();
		}

		private void UnSetFlag(ALFlags inNewFlag)
		{
			if (!IsFlagSet(inNewFlag))
			{
				return;
			}

			mTestItem.Flags					&= ~(1u << inNewFlag.Index);
			SaveFlags();
		}
		
		/// <summary>
		/// Writes the whole flags word, not just the changed bit.
		/// </summary>
		private void SaveFlags()
		{
			string? sql						= "UPDATE testseries SET ALFlags=@ALFlags WHERE " + PrimaryKey.WhereClause;
			NonQuery q						= new NonQuery(mConnMgr, sql);
			mTestItem.Key.AddWhereParms(q);
			q.AddInputParameter("@ALFlags", mTestItem.Flags);

			q.Run();
			q.Close();
		}

		/// <summary>
		/// Loads the checklist without showing it and mirrors its completeness into the
		/// checklist-incomplete flag bit. It returns both the completeness and the failure state.
		/// </summary>
		private async Task<(bool complete, bool failed)> IsChecklistComplete()
		{
			ChecklistForm cf				= await ChecklistForm.GetChecklist(mConnMgr, this, PrimaryKey.EOwner.eTestSeries, mTestItem.Key, false);

			bool checklistFailed			= false;
			bool checklistComplete			= cf.ChecklistMgr.ChecklistComplete(out checklistFailed);

			if (checklistComplete)
			{
				UnSetFlag(kChecklistIncompleteFlag);
			}
			else
			{
				SetFlag(kChecklistIncompleteFlag);
			}

			return (checklistComplete, checklistFailed);
		}

		#region Checklist Windows support
		protected async Task DoCheckIn()
		{
			CheckInForTest inForm			= new CheckInForTest(mConnMgr, mTestItem.Key, mTestItem.EmployeeKey, ExaminerKey, mTestItem);

			if (inForm.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			// The bit is set on the in-memory item only after the check-in dialog returns OK. The
			// checklist icons and buttons are then refreshed.
			mTestItem.Status				|= Tests.ELockStatus.eCheckedIn;
			mTestItem.UpdateItems();
			UpdateChecklist();
			UpdateUI();
		}

		/// <summary>
		/// Checklist problems warn but do not block preparation. After the prepare dialog returns
		/// OK, the current template is captured and chart watching and video hooks are set up. Exam
		/// variables are handled next, then any checklist problems are emailed.
		/// </summary>
		protected async Task DoPrepare()
		{
			PolygraphDetail.TestItem lvi	= mTestItem;

			// b_Checklist.Visible is set by ShowChecklist from HasChecklist, so it doubles as the
			// test for whether this series has a checklist.
			if (b_Checklist.Visible)
			{
				(bool complete, bool failed) 	= await IsChecklistComplete();

				if (!complete)
				{
					MessageBox.Show(this, PolygraphsLocalization.s_PrepareChecklistIncomplete, PolygraphsLocalization.s_ChecklistTitle);
				}
				else if (failed)
				{
					MessageBox.Show(this, PolygraphsLocalization.s_PrepareChecklistErorrs, PolygraphsLocalization.s_ChecklistTitle);
				}
			}
			
			PreparePolygraph inForm			= new PreparePolygraph(mConnMgr, lvi);

			if (inForm.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			// Must be set before SetupChartWatcher, which uses this template's ChartsPath or turns
			// watching off when it is null.
			mCurrentTemplate				= PolyTemplate.CurrentTemplate;

			SetupChartWatcher();

			// Setup Video Management
			SetupVideoManagement();

			UpdateUI();

			// Edit Exam Variables, if Necessary
			if (mTestItem.ExamVariables.Status(true) == ExamVariables.EVarStatus.eNeedsInput)
			{
				DoEditVars();
			}
			else if (mTestItem.ExamVariables.Status(true) == ExamVariables.EVarStatus.eAutoOnly)
			{
				if (!mTestItem.ExamVariables.HasModifiedQuestions())
				{
					mTestItem.ExamVariables.ApplyVariables(mConnMgr);
					ShowRelevantQuestions();
				}
			}

			// Update FYI checklist
			if (b_Checklist.Visible)
			{
				ChecklistForm cf			= await ChecklistForm.GetChecklist(mConnMgr, this, PrimaryKey.EOwner.eTestSeries, lvi.Key, false);

				(bool complete, bool failed) = (cf.ChecklistMgr.ChecklistComplete(out bool cfailed), cfailed);
				string? errors				= "";

				// send email regarding problems?
				if (!complete || failed)
				{
					// The exported checklist text is appended to the email body, after the
					// formatted examinee name and user name.
					errors					= cf.ChecklistMgr.Export();

					if (!complete)
					{
						SendErrorEmail(PolygraphsLocalization.s_EmailChecklistIncompleteTitle, $"{string.Format(PolygraphsLocalization.s_EmailChecklistIncomplete, l_Examinee.Text, mConnMgr.UserName)}\r\n\r\n{errors}", null);
					}
					else
					{
						SendErrorEmail(PolygraphsLocalization.s_EmailChecklistFailuresTitle, $"{string.Format(PolygraphsLocalization.s_EmailChecklistFailures, l_Examinee.Text, mConnMgr.UserName)}\r\n\r\n{errors}", null);
					}
				}
			}
		}
		#endregion Checklist Windows support

		#region Video support
		/// <summary>
		/// Brings the eVideoRecording bit in line with the actual state of the current VideoFormVF.
		/// It creates the two notification delegates once and subscribes them to that video form.
		/// </summary>
		private void SetupVideoManagement()
		{
			VideoFormVF? tempVideo			= CameraForm.CurrentVideoForm() as VideoFormVF;

			if (tempVideo == null)
			{
				return;
			}
			
			if (tempVideo.IsRecording)
			{
				if ((mTestItem.Status & Tests.ELockStatus.eVideoRecording) == 0)
				{
					UpdateLockStatus(Tests.ELockStatus.eVideoRecording, true);
				}
			}
			else if ((mTestItem.Status & Tests.ELockStatus.eVideoRecording) != 0)
			{
				UpdateLockStatus(Tests.ELockStatus.eVideoRecording, false);
			}

			if (mVideoStoppedDelegate == null)
			{
				mVideoStoppedDelegate		= new VideoFormVF.RecordingStoppedDelegate(ManageExam_NotifyRecordingStopped);
			}
			
			if (mVideoStartedDelegate == null)
			{
				mVideoStartedDelegate		= new VideoFormVF.RecordingStartedDelegate(ManageExam_NotifyRecordingStarted);
			}

			// Subscribes on every call. The handlers check the bit before acting, so repeated
			// notifications do not log twice.
			tempVideo.NotifyRecordingStopped	+= mVideoStoppedDelegate;
			tempVideo.NotifyRecordingStarted	+= mVideoStartedDelegate;
		}

		/// <summary>
		/// Builds a body from the message plus any exception's message, source, stack, Data entries
		/// and inner exception, then sends it. Every failure is swallowed, so a send error never
		/// reaches the caller.
		/// </summary>
		private void SendErrorEmail(string inTitle, string inMessage, Exception? err)
		{
			try
			{
				string? description	= inMessage;

				if (err != null)
				{
					try
					{
						description		+= "\n\n" + err.Message + "\n" + err.Source + "\n\n" + err.StackTrace;

						foreach (System.Collections.DictionaryEntry entry in err.Data)
						{
							description	+= "\n" + entry.Key + ": " + entry.Value;
						}

						if (err.InnerException != null)
						{
							description	+= "\n\n\nInner Exception: " + err.InnerException.Message + "\n\n" + err.InnerException.StackTrace;
						}
					}
					catch { }
				}

				System.Net.Mail.SmtpClient mailClient = new System.Net.Mail.SmtpClient("smtp.mailhost.example")
                {
					UseDefaultCredentials	= false,
					Credentials				= new System.Net.NetworkCredential("it@mailhost.example", "<SMTP_PASSWORD>")
				};
				mailClient.Send("it@mailhost.example", "polychecklist@mailhost.example", inTitle, description);
			}
			catch { }
		}

		/// <summary>
		/// Keeps the collected path list in step with renames inside the watched folder. Nothing
		/// happens when no file has been created yet.
		/// </summary>
		private void mChartsWatcher_Renamed(object? sender, RenamedEventArgs e)
		{
			if (mChartFilePaths == null)
			{
				return;
			}

			mChartFilePaths.Remove(e.OldFullPath);
			mChartFilePaths.Add(e.FullPath);
		}
		private void mChartsWatcher_Deleted(object? sender, FileSystemEventArgs e)
		{
			if (mChartFilePaths == null)
			{
				return;
			}

			mChartFilePaths.Remove(e.FullPath);
		}
		/// <summary>
		/// The list is created on the first created file. A null list therefore means no new chart
		/// files.
		/// </summary>
		private void mChartsWatcher_Created(object? sender, FileSystemEventArgs e)
		{
			if (mChartFilePaths == null)
			{
				mChartFilePaths	= new List<string>();
			}

			mChartFilePaths.Add(e.FullPath);
		}

		/// <summary>
		/// Not used for VerifEye or EyeDetect tests. Without a template, watching stops and the
		/// list is cleared. Otherwise the watcher is created or repointed, and the list is reset so
		/// that only files appearing after this call are archived.
		/// </summary>
		private void SetupChartWatcher()
		{
			if (mTestItem.UsesVerifEye || mTestItem.UsesEyeDetect)
			{
				return;
			}

			if (mCurrentTemplate == null)
			{
				if (mChartsWatcher != null)
				{
					mChartsWatcher.EnableRaisingEvents	= false;
				}

				mChartFilePaths						= null;
				
				return;
			}

			try
			{
				if (mChartsWatcher == null)
				{
					mChartFilePaths					= null;
					mChartsWatcher					= new System.IO.FileSystemWatcher(mCurrentTemplate.ChartsPath);
					mChartsWatcher.Created			+= this.mChartsWatcher_Created;
					mChartsWatcher.Deleted			+= this.mChartsWatcher_Deleted;
					mChartsWatcher.Renamed			+= this.mChartsWatcher_Renamed;
					mChartsWatcher.EnableRaisingEvents = true;
				}
				else
				{
					// Events are disabled while the path changes, so no event lands between the
					// list reset and the new folder taking effect.
					mChartsWatcher.EnableRaisingEvents = false;
					mChartFilePaths					= null;
					mChartsWatcher.Path				= mCurrentTemplate.ChartsPath;
					mChartsWatcher.EnableRaisingEvents = true;
				}
			}
			catch (Exception err)
			{
				// For example, FileSystemWatcher throws when the chart folder does not exist. The
				// error is shown, and the exam goes on without chart collection.
				MessageBox.Show(this, PolygraphsLocalization.s_ChartWatcherError + "\r\n" + err.Message, PolygraphsLocalization.s_ChartWatcherTitle);
			}
		}

		// Save charts in memory to a zip file in the database
		private void SaveChartFiles()
		{
			// Events are switched off first, so the path list cannot change while it is archived.
			if (mChartsWatcher == null)
			{
				return;
			}

			mChartsWatcher.EnableRaisingEvents			= false;

			if (mChartFilePaths == null || mChartFilePaths.Count == 0)
			{
				return;
			}

			long polyChartDocTypeKey					= 0;

			try
			{
				// The document type key is read from a server setting. If it is missing or not a
				// number, the parse error is swallowed and the key stays 0.
				polyChartDocTypeKey						= long.Parse(mConnMgr.GetServerValue(EditPerson.kTestResultsDocTypeKey, null));
			}
			catch {}

			// We have a shot at saving to a zip file and putting it in the database
			if (!bool.TryParse(mConnMgr.ReadLocalSetting("CHARTS_USEIONIC", "TRUE"), out bool inUseIonic))
			{
				inUseIonic = true;
			}

			bool saved									= false;
			Stream? targetStream						= null;

			// The Ionic library is tried first. If it is turned off or throws, the
			// System.IO.Compression path below builds the archive instead.
			if (inUseIonic)
			{
				try
				{
					targetStream						= new MemoryStream();

					using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
					{
						zip.CompressionLevel			= Ionic.Zlib.CompressionLevel.BestCompression;

						zip.Comment						= "Compressed by HQ; User: " + mConnMgr.UserName + "; Date: " + DateTime.Now;

						foreach (String file in mChartFilePaths)
						{
							try
							{
								// A file that cannot be added is logged and skipped, so one locked
								// chart does not stop the archive.
								zip.AddItem(file);		// Ionic
							}
							catch (Exception err)
							{
								HQ.App.Logger.gLogger.Warning(err, "Error while archiving (Ionic)");
							}
						}

						zip.Save(targetStream);			// Ionic

						saved						= true;
					}
				}
				catch (Exception err)
				{
					HQ.App.Logger.gLogger.Error(err, "Failed to archive with Ionic");
				}
			}

			if (!saved)
			{
				try
				{
					targetStream						= new MemoryStream();

					// leaveOpen is true, so the MemoryStream stays usable after the archive is
					// disposed and can be read back below.
					using (ZipArchive zipArc = new ZipArchive(targetStream, ZipArchiveMode.Create, true))
					{ 
						foreach (string? file in mChartFilePaths)
						{
							try
							{
								// The entry name is the file's full path as collected by the
								// watcher.
								zipArc.CreateEntryFromFile(file, file, CompressionLevel.Optimal);	// .NET
							}
							catch (Exception err)
							{
								HQ.App.Logger.gLogger.Warning(err, "Error while archiving (System)");
							}
						}

						// Disposing the archive writes its central directory into the stream
						// before the bytes are read.
						zipArc.Dispose();

						saved					= true;
					}
				}
				catch (Exception err)
				{
					HQ.App.Logger.gLogger.Error(err, "Failed to archive with System.IO.Compression");
				}
			}

			if (saved)
			{
				try
				{
					// The stream is rewound before reading. The int cast limits the archive to 2
					// GB, and a MemoryStream read returns all the requested bytes.
					targetStream.Seek(0L, SeekOrigin.Begin);
					int bufsize							= (int)targetStream.Length;
					byte[] fileBytes					= new byte[bufsize];
					targetStream.Read(fileBytes, 0, bufsize);
					targetStream.Close();

					// The zip is stored as one documents row, owned by the employee (Owner 1) and
					// secondarily by this test series, under the doc type key read above.
					string? sql							= @"INSERT INTO documents SET FileName=@FileName, Descr=@Descr, Deprecated=@Deprecated,FileDate=@FileDate, FileData=@FileData, FK_Employees=@FK_Employees, FK_TestSeries=@FK_TestSeries,FK_DocTypes=@FK_DocTypes, Owner=@Owner, OwnerKey=@OwnerKey, Owner2=@Owner2, Owner2Key=@Owner2Key";
					NonQuery q							= new NonQuery(mConnMgr, sql);

					q.AddInputParameter("@FileName", "Polygraph Charts.zip");
					q.AddInputParameter("@Descr", mCurrentTemplate.ProductName + " polygraph charts");
					q.AddInputParameter("@Deprecated", false);
					q.AddInputParameter("@FileDate", DateTime.Now);
					q.AddInputParameter("@FileData", fileBytes);
					q.AddInputParameter("@FK_Employees", mTestItem.EmployeeKey);
					q.AddInputParameter("@FK_TestSeries", mTestItem.Key);
					q.AddInputParameter("@FK_DocTypes", polyChartDocTypeKey);
					q.AddInputParameter("@Owner", 1);
					q.AddInputParameter("@OwnerKey", mTestItem.EmployeeKey);
					q.AddInputParameter("@Owner2", (int)PrimaryKey.EOwner.eTestSeries);
					q.AddInputParameter("@Owner2Key", mTestItem.Key);

					q.Run();
					q.Close();
				}
				catch (Exception err)
				{
					string msg							= string.Format(PolygraphsLocalization.s_ChartSaveError, err.Message);
					MessageBox.Show(this, msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				string msg								= PolygraphsLocalization.s_ChartSaveErrorOther;
				MessageBox.Show(this, msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Acts only while the recording bit is set, so duplicate stop notifications are ignored.
		/// It warns the examiner when recording stops during an exam in progress.
		/// </summary>
		private void ManageExam_NotifyRecordingStopped()
		{
			if ((mTestItem.Status & Tests.ELockStatus.eVideoRecording) == 0)
			{
				return;
			}

			Tests.Log(mConnMgr, Tests.ETestLogging.eStopVideoRec, mTestItem.Key);

			UpdateLockStatus(Tests.ELockStatus.eVideoRecording, false);
			b_Camera.Image					= il_Camera.Images[1];
			if ((mTestItem.Status & Tests.ELockStatus.eInProgress) != 0)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_RecorderStopped, PolygraphsLocalization.s_RecorderStoppedTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Mirrors the stop handler. Duplicate start notifications are ignored while the bit is
		/// already set.
		/// </summary>
		private void ManageExam_NotifyRecordingStarted()
		{
			if ((mTestItem.Status & Tests.ELockStatus.eVideoRecording) != 0)
			{
				return;
			}

			Tests.Log(mConnMgr, Tests.ETestLogging.eStartVideoRec, mTestItem.Key);

			b_Camera.Image					= il_Camera.Images[0];
			UpdateLockStatus(Tests.ELockStatus.eVideoRecording, true);
		}

		#endregion Video support

		/// <summary>
		/// Returns true only when variables were applied. It returns false with no variables, on
		/// dialog cancel, or when the user declines to overwrite modified questions.
		/// </summary>
		protected bool DoEditVars()
		{
			if ((int)mTestItem.ExamVariables.Status(true) == 0)
			{
				MessageBox.Show(this, "There are no exam variables for this exam.", "Exam Variables");
				return false;
			}

			ExamVars inForm					= new ExamVars(mConnMgr, mTestItem);

			if (inForm.ShowDialog(this) == DialogResult.Cancel)
			{
				return false;
			}

			if (mTestItem.ExamVariables.HasModifiedQuestions())
			{
				if (MessageBox.Show(this, "This exam has modified questions that may be replaced when variables are applied. If this happens, you will be responsible for re-applying any required modifications. Do you want to apply the variables?", "Warning: Question Modification", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
				{
					return false;
				}
			}

			// Applying can replace questions, so the relevant list is rebuilt right after.
			mTestItem.ExamVariables.ApplyVariables(mConnMgr);
			ShowRelevantQuestions();

			return true;
		}

		/// <summary>
		/// Only one of the pretest, exam and post-test windows may be open per test, so a refusal
		/// is shown when another is open. An existing pretest window is reused and brought forward
		/// instead of being created again.
		/// </summary>
		protected void DoPretest()
		{
			PolygraphDetail.TestItem lvi	= mTestItem;
			if ((lvi.Status & Tests.ELockStatus.eCancelled) != 0)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_CheckInCancelledExam, "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			if (lvi.PolygraphExam != null)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamExamWindow);
				return;
			}

			if (lvi.PosttestInterview != null)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamPostTestWindow);
				return;		
			}

			if (lvi.PretestInterview == null)
			{
				// The pretest window receives this form, and ManageExamWindow links the test back
				// to it. DoCloseWindow and FormClosing clear that link.
				lvi.PretestInterview		= new PretestInterview(mConnMgr, this, lvi, mLang);
				MainForm.SetupEditMenu(lvi.PretestInterview);
				lvi.PretestInterview.MdiParent	= this.MdiParent;
				lvi.PretestInterview.Show();
			}
			lvi.ManageExamWindow			= this;
			lvi.PretestInterview.BringToFront();
		}

		/// <summary>
		/// Same pattern as DoPretest for the exam window. It refuses while a pretest or post-test
		/// window is open.
		/// </summary>
		protected void DoExam()
		{
			PolygraphDetail.TestItem lvi	= mTestItem;
			if ((lvi.Status & Tests.ELockStatus.eCancelled) != 0)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_CheckInCancelledExam, PolygraphsLocalization.s_CancelledExamTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			if (lvi.PretestInterview != null)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamPretestWindow);
				return;
			}

			if (lvi.PosttestInterview != null)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamPostTestWindow);
				return;
			}

			if (lvi.PolygraphExam == null)
			{
				lvi.PolygraphExam			= new PolygraphExam(mConnMgr, lvi, mLang);
				MainForm.SetupEditMenu(lvi.PolygraphExam);
				lvi.PolygraphExam.MdiParent	= this.MdiParent;
				lvi.PolygraphExam.Show();
			}
			lvi.ManageExamWindow			= this;
			lvi.PolygraphExam.BringToFront();
		}

		/// <summary>
		/// Same pattern for the post-test window. It refuses while a pretest or exam window is
		/// open.
		/// </summary>
		protected void DoPosttest()
		{
			PolygraphDetail.TestItem lvi	= mTestItem;
			if ((lvi.Status & Tests.ELockStatus.eCancelled) != 0)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamCancelled, "Cancelled", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			if (lvi.PretestInterview != null)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamPretestWindow);
				return;
			}

			if (lvi.PolygraphExam != null)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamPostTestWindow);
				return;
			}

			if (lvi.PosttestInterview == null)
			{
				lvi.PosttestInterview		= new PosttestInterview(mConnMgr, lvi, mLang);
				MainForm.SetupEditMenu(lvi.PosttestInterview);
				lvi.PosttestInterview.MdiParent	= this.MdiParent;
				lvi.PosttestInterview.Show();
			}
			lvi.ManageExamWindow			= this;
			lvi.PosttestInterview.BringToFront();
		}

		private void b_ReloadQuestions_Click(object? sender, EventArgs e)
		{
			// The timer is stopped so a tick cannot also trigger a question load while this manual
			// reload runs.
			mStateWatcher.Stop();
			LoadQuestions();
			UpdateAssistant();
		}

		/// <summary>
		/// Loads the questions synchronously behind a floating box, then refreshes all lists, the
		/// checklist icons and the buttons.
		/// </summary>
		private void LoadQuestions()
		{
			FloatingMessageBox fbox			= new FloatingMessageBox(PolygraphsLocalization.s_LoadingQuestionsTitle, PolygraphsLocalization.s_LoadingQuestions);

			fbox.Show();
			PolygraphDetail.LoadQuestions(mConnMgr, mTestItem, true);
			UpdateTestStats();
			UpdateAssistant();
			fbox.Close();
		}

		private void b_Documents_Click(object? sender, EventArgs e)
		{
			Documents inForm				= new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, mTestItem.EmployeeKey);
			inForm.SetDefReceiveable		= true;
			inForm.Show(this);
		}
		#endregion Event Handlers

		private void c_ShowAllConcerns_CheckedChanged(object? sender, EventArgs e)
		{
			ShowConcerns();
		}

		/// <summary>
		/// Runs on every close path. It logs, closes the child windows, resumes update checks,
		/// unsubscribes the photo callback, unlinks the test and stops the timer.
		/// </summary>
		private void ManageExam_FormClosing(object? sender, FormClosingEventArgs e)
		{
			Tests.Log(mConnMgr, Tests.ETestLogging.eStopManageExam, mTestItem?.Key);

			if (mMLDDetail != null)
			{
				mMLDDetail.Close();
				mMLDDetail = null;
			}

			if (mCompareExams != null)
			{
				mCompareExams.Close();
				mCompareExams	= null;
			}

			MainForm.sMainForm.PauseUpdateChecks = false;

			if (mPhoto?.NotifyPhotoUpdated != null)
			{
				mPhoto.NotifyPhotoUpdated	-= mPhotoUpdated;
			}

			if (mTestItem != null)
			{
				mTestItem.ManageExamWindow		= null;
			}

			mStateWatcher?.Stop();
		}

		/// <summary>
		/// Edits the office notes. Cancel, or text equal to the existing notes, changes nothing.
		/// Non-empty notes also create a normal-priority note on the polygraph before the
		/// testseries column is updated.
		/// </summary>
		private void l_Notes_DoubleClick(object? sender, EventArgs e)
		{
			GetComment getComment			= new GetComment(GetComment.EButtonStyle.eOKCancel, PolygraphsLocalization.s_ExamNotesTitle, PolygraphsLocalization.s_ExamNotes, mTestItem.OfficeComments, null);

			if (getComment.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			if (mTestItem.OfficeComments != null && mTestItem.OfficeComments.CompareTo(getComment.Comment) == 0)
			{
				return;
			}

			mTestItem.OfficeComments		= getComment.Comment;
			l_Notes.Text					= mTestItem.OfficeComments;

			if (mTestItem.OfficeComments.Length > 0)
			{
				Notes.CreateNote(mConnMgr, mTestItem.OfficeComments, Notes.EPriority.eNormal, Notes.EFlags.eNone, null, PrimaryKey.EOwner.ePolygraph, mTestItem.Key);
			}

			string? sql						= "UPDATE testseries SET OfficeComments=@OfficeComments WHERE " + PrimaryKey.WhereClause;
			NonQuery nq						= new NonQuery(mConnMgr, sql);
			mTestItem.Key.AddWhereParms(nq);
			nq.AddInputParameter("@OfficeComments", mTestItem.OfficeComments);
			nq.Exec();
			nq.Close();
		}

		private void b_Language_Click(object? sender, EventArgs e)
		{
		}

		private void mi_English_Click(object? sender, EventArgs e)
		{
		}

		private void mi_Spanish_Click(object? sender, EventArgs e)
		{
		}

		/// <summary>
		/// Starts loading the checklist before asking about recording, so the prompt and the
		/// checklist load overlap. The checklist window opens only for exams that are not complete.
		/// </summary>
		private async void ManageExam_Shown(object? sender, EventArgs e)
		{
			CheckExaminer();

			Task t							= ChecklistWindow((mTestItem.Status & Tests.ELockStatus.eComplete) == 0);

			// Ask about recording
			if (b_Camera.Enabled && (mTestItem.Status & Tests.ELockStatus.eComplete) == 0)
			{
				if (MessageBox.Show(this, PolygraphsLocalization.s_AskStartRecording, PolygraphsLocalization.s_AskStartRecordingTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					StartRecording();
				}
			}

			await t;
		}

		private void b_NotePad_Click(object? sender, EventArgs e)
		{
			NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eEmployee, mTestItem.EmployeeKey, Notes.EPerms.eFullControl, true);
		}

		private void cb_Tests_SelectedIndexChanged(object? sender, EventArgs e)
		{
			ShowRelevantQuestions();
		}

		private async void b_Checklist_Click(object? sender, EventArgs e)
		{
			await ChecklistWindow(true);
		}
#nullable disable
		/// <summary>
		/// Guards against overlapping loads and disables the button while loading. ShowChecklist
		/// turns it back on based on whether a checklist exists.
		/// </summary>
		private async Task ChecklistWindow(bool inShow)
		{
			if (mLoadingChecklist)
			{
				return;
			}

			mLoadingChecklist				= true;
			b_Checklist.Enabled				= false;

			// The flag is boxed to fit the object state parameter that DoShowChecklist and
			// ShowChecklist pass along.
			object inState					= inShow;

			await DoShowChecklist(inState);

			mLoadingChecklist				= false;
		}

		private async Task DoShowChecklist(object inState)
		{
			ChecklistForm cf	= await ChecklistForm.GetChecklist(mConnMgr, this, PrimaryKey.EOwner.eTestSeries, mTestItem.Key, false, null, $"{mTestItem.LastName}, {mTestItem.FirstName}");

			ShowChecklist(inState, cf);
		}

		private delegate void ShowChecklistDelegate(object state, ChecklistForm cf);
		/// <summary>
		/// Marshals to the UI thread when needed. The form is shown only when requested and when a
		/// checklist exists. The button's visibility mirrors HasChecklist, and the assistant
		/// receives the manager.
		/// </summary>
		private void ShowChecklist(object state, ChecklistForm cf)
		{
			if (cf == null)
			{
				return;
			}

			if (base.InvokeRequired)
			{
				ShowChecklistDelegate invoked = new ShowChecklistDelegate(ShowChecklist);
				object[] args = new object[] { state, cf };
				this.Invoke(invoked, args);
				return;
			}

			if ((bool)state && cf.ChecklistMgr.HasChecklist)
			{
				cf.Show();
				cf.BringToFront();
			}

			b_Checklist.Visible				= cf.ChecklistMgr.HasChecklist;
			b_Checklist.Enabled				= b_Checklist.Visible;
			mAssistant.SetChecklist(cf.ChecklistMgr);
			UpdateAssistant();
		}
#nullable restore
		/// <summary>
		/// Refuses once the exam is in progress. Otherwise it sets eExaminerWeb and records the
		/// examiner, builds the portal URL from the series' access data, opens it with the shell,
		/// and restarts polling so CheckStatus can clear the bit later.
		/// </summary>
		private void B_Website_Click(object? sender, EventArgs e)
		{
			if ((mTestItem.Status & Tests.ELockStatus.eInProgress) != 0)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_WebExamStarted, PolygraphsLocalization.s_RestrictedAccess, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			string? sql						= "SELECT EAC, Code AS PTSC, SSN, PIN, Hashed FROM testseries INNER JOIN employees ON employees.PK_Index=testseries.FK_Employees LEFT JOIN testcodes ON testcodes.FK_Employees=employees.PK_Index INNER JOIN poly_auths ON poly_auths.PK_Index=testseries.FK_PolyAuths WHERE " + PrimaryKey.WhereClauseForTable("testseries");
			Query q							= new Query(mConnMgr, sql, "testseries", false);
			mTestItem.Key.AddWhereParms(q);
			DataTable dt 					= q.Run();
			q.Close();
			// Exactly one joined row is required. Zero rows or duplicate rows, for example from
			// several testcodes, leave the status untouched.
			if (dt.Rows.Count != 1)
			{
				return;
			}

			UpdateLockStatus(Tests.ELockStatus.eExaminerWeb, true, true);

			DataRow dr						= dt.Rows[0];
			bool hashed						= Query.ExtractBool(dr, "Hashed");
			// A hashed PIN is left out unless Shift is held. Only a non-empty hashed PIN adds the
			// Hashed marker.
			string? pin						= hashed && !App.Utilities.IsShiftKeyDown() ? "" : dr["PIN"] as string;
			string? url						= $"https://polygraph.exam-portal.example/?EAC={dr["EAC"]}&PWD={pin}";

			if (hashed && pin.Length > 0)
			{
				url							+= "&Hashed=true";
			}

			if (string.IsNullOrEmpty(dr["PTSC"] as string))				// No PTSC code, use SSN
			{
				url							+= $"&SSN={dr["SSN"]}";
			}
			else														// Else use PTSC code
			{
				url							+= $"&PTSC={dr["PTSC"]}";
			}

			System.Diagnostics.Process p	= new System.Diagnostics.Process();
			p.StartInfo						= new System.Diagnostics.ProcessStartInfo(url)
			{
				UseShellExecute = true
			};

			p.Start();

			// Polling resumes, so CheckStatus sees the in-progress bit and clears eExaminerWeb
			// when the exam starts.
			if (!mStateWatcher.Enabled)
			{
				mStateWatcher.Start();
			}
		}

		/// <summary>
		/// Starts a new recording when there is no video form or it is idle. Otherwise it restores
		/// the recording window and brings it to the front.
		/// </summary>
		private void B_Camera_Click(object? sender, EventArgs e)
		{
			IVideoForm? tempVideo			= CameraForm.CurrentVideoForm();

			if (tempVideo == null || !tempVideo.IsRecording)
			{
				StartRecording();
			}
			else 
			{
				tempVideo.Form.WindowState  = System.Windows.Forms.FormWindowState.Normal;
				tempVideo.Form.BringToFront();
			}
		}

		/// <summary>
		/// Returns true only when recording actually starts. The file is named "LastName,
		/// FirstName". The storage folder comes from a local setting and is asked for, then saved,
		/// when the setting is empty or Shift is held. A folder that no longer exists falls back to
		/// the video form's default path.
		/// </summary>
		private bool StartRecording()
		{
			IVideoForm? tempVideo			= CameraForm.CreateVideo(mConnMgr, "Polygraph");

			if (tempVideo == null)
			{
				return false;
			}

			tempVideo.FileName				= string.Format("{1}, {0}", mTestItem.FirstName, mTestItem.LastName);

			string? storage							= null;
			storage									= mConnMgr.ReadLocalSetting("PolygraphVideoStorage", storage);
			if (storage == null || storage.Length == 0 || App.Utilities.IsShiftKeyDown())
			{
				if (folderBrowserDialog1.ShowDialog(this) == DialogResult.Cancel)
				{
					return false;
				}

				storage = folderBrowserDialog1.SelectedPath;
				mConnMgr.SaveLocalSetting("PolygraphVideoStorage", storage);
			}

			if (storage != null)
			{
				try
				{
					// Subscribed before StartRecording, so the started notification reaches this
					// form and sets the recording bit.
					SetupVideoManagement();
					
					DirectoryInfo folder			 = new DirectoryInfo(storage);

					if (!folder.Exists)
					{
						tempVideo.SetDefaultPath();
					}
					else
					{
						tempVideo.FileSavePath			= storage;
					}

					if (!tempVideo.StartRecording())
					{
						return false;
					}

					tempVideo.SetMonitorMode();

					return true;
				}
				catch (Exception err)
				{
					MessageBox.Show(this, PolygraphsLocalization.s_RecordingError + "\r\n\r\n" + err.Message, PolygraphsLocalization.s_ErrorTitle);
				}
			}

			return false;
		}

		/// <summary>
		/// Modal, so once it closes the document menus and the mandatory-documents state are
		/// rebuilt from the database.
		/// </summary>
		private void Mi_Documents_Click(object? sender, EventArgs e)
		{
			Documents inForm					= new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, mTestItem.EmployeeKey, "Test Results", PrimaryKey.EOwner.eTestSeries, mTestItem.Key);
			inForm.SetDefReceiveable			= true;
			inForm.ShowDialog(this);
			LoadDocumentMenu();
			CheckForMandatoryDocuments();
		}

		/// <summary>
		/// Fills two submenus. The Add submenu lists the current user's document templates from
		/// docsql. The Open submenu lists documents owned by both the employee and this series,
		/// with fringe details and an edit icon for those modified today. Each submenu is disabled
		/// when empty.
		/// </summary>
		private void LoadDocumentMenu()
		{
			mi_AddDocument.DropDownItems.Clear();

			string? sql							=
				"SELECT " +
				"	Filename, " +
				"	documents.PK_Index, " +
				"	docsql.FK_Receivables " +
				"FROM docsql " +
				"INNER JOIN documents ON docsql.FK_Documents=documents.PK_Index " +
				"WHERE docsql.FK_Users=@FK_Users";

			Query q								= new Query(mConnMgr, sql, "docsql", false);

			q.AddInputParameter("@FK_Users", mConnMgr.UserKey);

			DataTable dt 						= q.Run();

			foreach (DataRow dr in dt.Rows)
			{
				NORDADEXMenuItem<PrimaryKey> mi		= new NORDADEXMenuItem<PrimaryKey>(new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown), dr["Filename"] as string, AddDocument);

				// Items whose receivable is 127 carry 128 instead.
				if (!dr.IsNull("FK_Receivables") && (long)dr["FK_Receivables"] == 127L)
				{
					mi.Data						= new PrimaryKey(128L, PrimaryKey.EOwner.eUnknown);		// Forcing all releases to new release receivables
				}

				mi.ImageScaling					= ToolStripItemImageScaling.None;
				mi_AddDocument.DropDownItems.Add(mi);
			}

			mi_AddDocument.Enabled				= mi_AddDocument.HasDropDownItems;

			// Edit
			mi_OpenDocument.DropDownItems.Clear();

			sql									=
				"SELECT " +
				"	Filename, " +
				"	documents.PK_Index, " +
				"	documents.PK_Modified, " +
				"	FK_Receivables, " +
				"	Name, " +
				"	DocFirstPage, " +
				"	DocLastPage " +
				"FROM documents " +
				"LEFT JOIN testfringe ON testfringe.FK_Documents=documents.PK_Index " +
				"LEFT JOIN testfringetypes ON testfringe.FK_TestFringeTypes=testfringetypes.PK_Index " +
				"WHERE Owner=@Owner AND OwnerKey=@OwnerKey AND Owner2=@Owner2 AND Owner2Key=@Owner2Key";

			// The same query object is reused through Reset for the second select and closed only
			// after it.
			q.Reset(sql);
			q.AddInputParameter("@Owner", PrimaryKey.EOwner.eEmployee);
			q.AddInputParameter("@OwnerKey", mTestItem.EmployeeKey);
			q.AddInputParameter("@Owner2", PrimaryKey.EOwner.eTestSeries);
			q.AddInputParameter("@Owner2Key", mTestItem.Key);

			dt 									= q.Run();
			q.Close();

			foreach (DataRow dr in dt.Rows)
			{
				String? fName					= dr["Filename"] as string;

				if (!dr.IsNull("Name"))
				{
					// Page numbers are stored zero-based and shown one-based. Example:
					// DocFirstPage 0 and DocLastPage 2 show pages 1-3, and a null last page shows
					// end.
					string fpage				= dr.IsNull("DocFirstPage") ? "1" : ((int)dr["DocFirstPage"] + 1).ToString();
					string lpage				= dr.IsNull("DocLastPage") ? "end" : ((int)dr["DocLastPage"] + 1).ToString();

					fName						= $"[{dr["Name"]}: pages {fpage}-{lpage}] - {fName}";
				}

				NORDADEXMenuItem<PrimaryKey> mi		= new NORDADEXMenuItem<PrimaryKey>(new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown), fName, OpenDocument);
				
				if (!dr.IsNull("FK_Receivables"))
				{
					mi.Data						= new PrimaryKey(dr, "FK_Receivables", PrimaryKey.EOwner.eUnknown);
				}

				mi.ImageScaling					= ToolStripItemImageScaling.None;

				DateTime modified				= (DateTime)dr["PK_Modified"];
				if (modified.Date == DateTime.Today)
				{
					mi.Image					= il_Menus.Images[0];
				}

				mi_OpenDocument.DropDownItems.Add(mi);
			}

			mi_OpenDocument.Enabled				= mi_OpenDocument.HasDropDownItems;
		}

		/// <summary>
		/// Opens the document editor on the chosen template, owned by the employee and this series,
		/// with the item's receivable if it has one. After OK, the saved document is added at the
		/// top of the Open submenu with the edit icon.
		/// </summary>
		private void AddDocument(object? sender, EventArgs e)
		{
			if (sender is not NORDADEXMenuItem<PrimaryKey> mi)
			{
				return;
			}

			EditDocument edit					= new EditDocument(mConnMgr, mi.Key, new PrimaryKey(26L, PrimaryKey.EOwner.eUnknown), PrimaryKey.EOwner.eEmployee, mTestItem.EmployeeKey, true, true, true);

			edit.SetSecondaryOwner(PrimaryKey.EOwner.eTestSeries, mTestItem.Key);

			if (mi.Data != null)
			{
				edit.SetReceivable(mi.Data, true);
			}

			if (edit.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			string? sql							=
				"SELECT " +
				"	Filename, " +
				"	PK_Index, " +
				"	FK_Receivables " +
				"FROM documents " +
				"WHERE " + PrimaryKey.WhereClause;

			Query q								= new Query(mConnMgr, sql, "documents", false);
			edit.DocKey.AddWhereParms(q);
			DataTable dt 						= q.Run();
			q.Close();

			foreach (DataRow dr in dt.Rows)
			{
				NORDADEXMenuItem<PrimaryKey> menuItem = new NORDADEXMenuItem<PrimaryKey>(new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown), dr["Filename"] as string, OpenDocument);

				if (!dr.IsNull("FK_Receivables"))
				{
					menuItem.Data				= new PrimaryKey(dr, "FK_Receivables", PrimaryKey.EOwner.eUnknown);
				}

				menuItem.ImageScaling			= ToolStripItemImageScaling.None;
				menuItem.Image					= il_Menus.Images[0];

				mi_OpenDocument.DropDownItems.Insert(0, menuItem);
			}

			mi_OpenDocument.Enabled				= mi_OpenDocument.HasDropDownItems;

			UpdateAssistant();
		}

		/// <summary>
		/// A document whose key matches the series' existing release form opens in the release PDF
		/// editor. Any other document opens in the regular editor. When the item has a receivable,
		/// ReleaseForm.NextReceivable picks the one passed to the editor.
		/// </summary>
		private void OpenDocument(object? sender, EventArgs e)
		{
			if (sender is not NORDADEXMenuItem<PrimaryKey> mi)
			{
				return;
			}

			bool bNewDoc						= false;
			EditDocument edit					= null;

			PrimaryKey? releaseKey				= ReleaseForm.ExistingReleaseForm(mConnMgr, mTestItem.Key);

			if (releaseKey != null && releaseKey == mi.Key)
			{
				bNewDoc							= false;
				ReleaseFormPDF rf				= new ReleaseFormPDF(mConnMgr, mTestItem.Key);
				edit							= new EditDocument(mConnMgr, rf, PrimaryKey.EOwner.eEmployee, mTestItem.EmployeeKey, PrimaryKey.EOwner.eTestSeries, mTestItem.Key, false);

			}
			else
			{
				bNewDoc							= true;
				edit							= new EditDocument(mConnMgr, mi.Key, new PrimaryKey(26L, PrimaryKey.EOwner.eUnknown), PrimaryKey.EOwner.eEmployee, mTestItem.EmployeeKey, true, false, true);

				edit.SetSecondaryOwner(PrimaryKey.EOwner.eTestSeries, mTestItem.Key);
			}

			if (mi.Data != null)
			{
				PrimaryKey? nextReceivable		= ReleaseForm.NextReceivable(mi.Data);

				if (nextReceivable != null)
				{
					edit.SetReceivable(nextReceivable, bNewDoc);
				}
			}

			if (edit.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			UpdateAssistant();
		}

		/// <summary>
		/// Single-instance window: it is created on the first click and afterwards brought to the
		/// front until it closes.
		/// </summary>
		private void tb_AllaNor_Click(object? sender, EventArgs e)
		{
			if (mMLDDetail == null)
			{
				mMLDDetail						= new AllaNor_Detail(mConnMgr, mMLDKey);
				mMLDDetail.FormClosed			+= this.MMLDDetail_FormClosed;
				mMLDDetail.Show();
			}

			mMLDDetail.BringToFront();
		}

		private void MMLDDetail_FormClosed(object? sender, FormClosedEventArgs e)
		{
			mMLDDetail	= null;
		}

		private void tb_ExamDates_Click(object? sender, EventArgs e)
		{
			if (mTestItem.ScheduledPolygraph?.Key != null)
			{
				PolygraphWindow.ExamDates(mConnMgr, mTestItem.ScheduledPolygraph.Key, this);
			}
		}

		private void lv_Concerns_SelectedIndexChanged(object? sender, EventArgs e)
		{

		}

		private void ts_Assistant_ItemClicked(object? sender, ToolStripItemClickedEventArgs e)
		{

		}

		/// <summary>
		/// Same single-instance pattern for the comparison window. Its FormClosing clears the
		/// field.
		/// </summary>
		private void b_CompExams_Click(object? sender, EventArgs e)
		{
			if (mCompareExams != null)
			{
				mCompareExams.BringToFront();
				return;
			}

			mCompareExams						= new CompareExams(mConnMgr, mTestItem);
			mCompareExams.FormClosing += MCompareExams_FormClosing;
			mCompareExams.Show();
		}

		private void MCompareExams_FormClosing(object? sender, FormClosingEventArgs e)
		{
			mCompareExams						= null;
		}

		/// <summary>
		/// The dialog returns only when it is valid and accepted. The chosen override ID is then
		/// written to the item, to the schedule if there is one, and to the testseries row.
		/// </summary>
		private async void tb_VerifEye_Click(object? sender, EventArgs e)
		{
			SelectVETestID idDlg				= new SelectVETestID(mConnMgr, mTestItem.Key, mTestItem.ScheduledPolygraph?.Key, mTestItem.TestTypeKey, mTestItem.ExternalTestID, true);

			if (!await idDlg.ShowIfValid(this, false))
			{
				return;
			}

			mTestItem.OverrideExternalTestID	= idDlg.OverrideTemplateId;

			if (mTestItem.ScheduledPolygraph != null)
			{
				mTestItem.ScheduledPolygraph.OverrideExternalTestID	= mTestItem.OverrideExternalTestID;
				ScheduleOnePolygraph.DoSave(mConnMgr, mTestItem.ScheduledPolygraph);
			}

			string? sql							= "UPDATE testseries SET OverrideExternalTestID=@OverrideExternalTestID WHERE " + PrimaryKey.WhereClause;
			NonQuery nq							= new NonQuery(mConnMgr, sql);
			mTestItem.Key.AddWhereParms(nq);
			nq.AddInputParameter("@OverrideExternalTestID", mTestItem.OverrideExternalTestID);

			nq.Run();
			nq.Close();
		}

		/// <summary>
		/// Colours the review button light coral while mandatory documents are pending. The same
		/// flag keeps the pretest and begin-exam buttons disabled through UpdateUI.
		/// </summary>
		private void CheckForMandatoryDocuments()
		{
			HasMandatoryDocs					= HQ.DocumentSup.MandatoryDocuments.HasMandatoryDocuments(mConnMgr, mTestItem.Key);

			tb_MandatoryReview.BackColor		= HasMandatoryDocs ? Color.LightCoral : SystemColors.Control;
		}

		/// <summary>
		/// Rechecks after the dialog closes, so the button colour and the pending-documents flag
		/// reflect any documents reviewed in it.
		/// </summary>
		private void tb_MandatoryReview_Click(object? sender, EventArgs? e)
		{
			DocumentSup.MandatoryDocuments dlg	= new DocumentSup.MandatoryDocuments(mConnMgr, mTestItem.Key);
			dlg.ShowDialog(this);
			CheckForMandatoryDocuments();
		}
	}
}
