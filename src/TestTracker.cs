/*
 * Shows the tracked tests stored in tracker_tests in a list view, keeps that list current by
 * polling, and lets the user act on the selected test. Two VALMEMEXThread loops are started once
 * the window is shown. LoadData merges changed tracker_tests rows into mTests and hands them to
 * the UI thread through UpdateTests. MonitorNotes pulls the latest notes for the same tests. Both
 * loops share mTests under its lock and sleep up to 10 seconds between passes; ForceUpdate and
 * ForceUpdateNotes cut that wait short. Selecting a row sets mSelectedTest, which drives UpdateUI,
 * the checklist manager and the notes manager; the menu handlers write straight to the database,
 * then log a note and usually call ForceUpdate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Data;
using System.Diagnostics;
using System.Threading;

using HQ.App;
using HQ.DevSupport;
using HQ.Polygraphs;
using HQ.Sales;
using HQ.ExaminerLocation;


namespace HQ
{
	/// <summary>
	/// Form for tracked tests. It owns the two polling loops, the in-memory list of loaded tests
	/// and the helpers for notes and checklists bound to its controls.
	/// </summary>
	public class TestTracker : Form
	{
		/// <summary>
		/// Static, so every open TestTracker shares it. The constructor creates it only while it is
		/// null, and FormClosing sets it back to null.
		/// </summary>
		public static RichTextBox sRTFConverter;

		private ConnMgr mConnMgr;

		/// <summary>
		/// Every test loaded so far, in the same TrackedTest objects that sit in lv_Tests as list
		/// view items. It is also the lock object that LoadData, MonitorNotes and ForceReload use
		/// to keep their reads and rewrites of the list apart.
		/// </summary>
		private List<TrackedTest> mTests;
		/// <summary>
		/// Fills and edits lv_Checklist for whichever test is selected. It is built once in the
		/// constructor, and later code calls it without a null check.
		/// </summary>
		private DynamicChecklistMgr mChecklistMgr;
		/// <summary>
		/// Mirrors the checked state of the show-unused checklist menu item; it is set in its
		/// CheckStateChanged handler.
		/// </summary>
		private bool mShowUnused;
		/// <summary>
		/// Flag definitions read by LoadFlags. They are passed to each new TrackedTest and searched
		/// by GetFlag.
		/// </summary>
		private List<Badges.ALFlags> mALFlags;

		/// <summary>
		/// Signature of UpdateTests, so the loader thread can Invoke that same method on the UI
		/// thread.
		/// </summary>
		private delegate void AddTestsDelegate(List<TrackedTest> inTests, List<TrackedTest> inUpdatedTests);

		#region General variables
		/// <summary>
		/// Runs LoadData. It is null until TestTracker_Shown creates it, so ForceUpdate and
		/// ForceReload cannot be used before the form is shown.
		/// </summary>
		private VALMEMEXThread mThread;
		private System.Windows.Forms.ImageList il_Tests;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.ToolStrip toolStrip2;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem trackerToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem mi_NewTest;
		private System.Windows.Forms.ListView lv_Tests;
		private System.Windows.Forms.ColumnHeader ch_Icon;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.ColumnHeader ch_TestType;
		private System.Windows.Forms.ColumnHeader ch_Client;
		private System.Windows.Forms.ColumnHeader ch_Status;
		private System.Windows.Forms.ColumnHeader ch_Notes;
		private System.Windows.Forms.ListView lv_Checklist;
		private System.Windows.Forms.ColumnHeader ch_CLItem;
		private System.Windows.Forms.ColumnHeader ch_CLDueDate;
		private System.Windows.Forms.ColumnHeader ch_Examiner;
		private System.Windows.Forms.ColumnHeader ch_Location;
		private System.Windows.Forms.ColumnHeader ch_Flags;
		/// <summary>
		/// High-water mark of tracker_tests.PK_Modified already merged. DateTime.MinValue makes the
		/// next LoadData pass fetch every row that matches the filters.
		/// </summary>
		private DateTime mTestModDate;
		private ContextMenuStrip cm_Tests;
		private ToolStripMenuItem mi_EditPerson;
		private ToolStripMenuItem mi_ScheduleExam;
		private ToolStripMenuItem mi_SendEmail;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem mi_ViewReport;
		private ToolStripMenuItem mi_NotePad;
		private ColumnHeader ch_NextDueDate;
		private ToolStripMenuItem mi_Divisions;
		private ToolStripSeparator toolStripMenuItem3;
		private ToolStripMenuItem mi_DefineChecklist;
		private ColumnHeader ch_CLIcon;
		private ContextMenuStrip cm_Checklist;
		private ToolStripMenuItem mi_CLComments;
		private ToolStripSeparator toolStripMenuItem4;
		private ToolStripMenuItem mi_AssignToUser;
		private ToolStripMenuItem mi_Unassign;
		private ToolStripMenuItem mi_Dial;
		private ToolStripButton b_ClearSearch;
		private ToolStripTextBox t_Search;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem mi_CLComplete;
		private ToolStripMenuItem mi_CLFailed;
		private ToolStripMenuItem mi_CLCancel;
		private ToolStripMenuItem mi_AssignToMe;
		private ColumnHeader ch_User;
		private ToolStripLabel toolStripLabel1;
		private Panel p_Operations;
		private PictureBox pb_Notepad;
		private Label l_Notes;
		private Button b_NoteListFormat;
		private Button b_ClearNote;
		private Button b_AddNote;
		private RichTextBox t_NewNote;
		private Panel p_NoteHist;
		private Button b_Schedule;
		private Label label2;
		private ToolStripSeparator toolStripMenuItem6;
		private ToolStripMenuItem mi_EmailExaminer;
		private ToolStripMenuItem mi_DialExaminer;
		private ToolStripMenuItem mi_EmailUser;
		private ToolStripMenuItem mi_DialUser;
		private ToolStripMenuItem mi_AssignExaminer;
		private Label l_Schedule;
		private ImageList il_Checklist;
		private ToolStripButton b_LimitToUser;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem mi_CLAddItem;
		private ToolStripSeparator toolStripMenuItem7;
		private ToolStripMenuItem mi_CLAssign;
		private Button b_EmailPerson;
		private Button b_DialPerson;
		private ToolStripMenuItem mi_CancelSchedule;
		private Label l_EmailAddr;
		private Label l_PhoneNum;
		private ComboBox cb_Email;
		private ComboBox cb_PhoneNum;
		private ToolStripMenuItem mi_CLUnassign;
		private ToolStripMenuItem mi_UnassignExaminer;
		private ToolStripMenuItem mi_CLHold;
		private ToolStripMenuItem mi_CLChangeDueDate;
		private SplitContainer splitContainer1;
		private ToolStripMenuItem mi_CLOpenItem;
		private ColumnHeader ch_CLComments;
		private Button b_EditPerson;
		private ToolStripSeparator toolStripMenuItem5;
		private ToolStripMenuItem mi_EditTest;
		private ToolStripMenuItem mi_TestDetail;
		private ToolStripSeparator toolStripMenuItem8;
		private Button b_ExaminerSchedules;
		private ColumnHeader ch_Language;
		private ToolStripMenuItem mi_FlagsMenu;
		private ColumnHeader ch_Ref;
		private ToolStripMenuItem editRefererenceToolStripMenuItem;
		private ToolStripMenuItem completeExamToolStripMenuItem;
		private ToolStripMenuItem mi_ExamComplete;
		private ToolStripMenuItem mi_ExamNoShow;
		private ToolStripMenuItem mi_ExamRefused;
		private ToolStripMenuItem trackedTestToolStripMenuItem;
		private ToolStripMenuItem mi_CloseTest;
		private ToolStripMenuItem mi_ReopenTest;
		private ToolStripMenuItem mi_CancelTest;
		private ToolStripMenuItem mi_VoidTest;
		private ColumnHeader ch_ScheduleDate;
		private ToolStripMenuItem mi_CLUnused;
		private ToolStripMenuItem mi_CreateExam;
        private ToolStripMenuItem showUnusedItemsToolStripMenuItem;
        /// <summary>
        /// Division filter for the loader and for new tests. Null means no division clause is added
        /// to the query. It starts from LoadDivisions' out value and is changed by HandleDivision.
        /// </summary>
        private PrimaryKey mDivision;
		#endregion

		#region Notes variables
		/// <summary>
		/// Test whose details, notes and checklist are shown. Only lv_Tests_SelectedIndexChanged
		/// sets it; the handlers read it through Selection.
		/// </summary>
		private TrackedTest mSelectedTest;

		/// <summary>
		/// Runs MonitorNotes and, like mThread, is created in TestTracker_Shown.
		/// </summary>
		private VALMEMEXThread mNotesThread;
		/// <summary>
		/// High-water mark of notes.PK_Modified already applied to the tests. DateTime.MinValue
		/// selects the first-pass query that limits the result to one note per test.
		/// </summary>
		private DateTime mNotesModDate;
		/// <summary>
		/// Current search text, or null when the box is empty; both LoadData's WHERE clause and its
		/// status limit depend on it.
		/// </summary>
		private string mSearchText;
		private NotesManager mNotesMgr;
		/// <summary>
		/// Open ExaminerScheduler window, or null. The FormClosed handler resets it, so the next
		/// click opens a new one.
		/// </summary>
		private ExaminerScheduler mScheduler;


		#endregion

		/// <summary>
		/// Order matters here: the controls must exist before the helpers bind to them, and
		/// mALFlags must be loaded before any TrackedTest is built. The polling threads are not
		/// started here; TestTracker_Shown starts them.
		/// </summary>
		public TestTracker( ConnMgr inConnMgr )
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			mConnMgr = inConnMgr;

			// Only creates the shared converter if no earlier TestTracker instance left one in
			// place.
			if (sRTFConverter == null)
				sRTFConverter = new RichTextBox();

			// Routes the search box through SearchManager, which calls DoSearch with the text; the
			// instance is kept alive only by this event subscription.
			new SearchManager(t_Search, 3).DoSearch += new SearchManager.SearchManagerDelegate(DoSearch);

			// Sets up column sorting for lv_Tests. Column 1 (next due date) gets a DateSorter and
			// column 2 (name) gets a string sorter with an alternate column set.
			StringSorter paramSorter = new StringSorter(true);
			paramSorter.SetAltColumn(2);
			new MultiSorter(lv_Tests,1,
					new DateSorter(1, 4),
					2, paramSorter);

			// Must run before any TrackedTest is created, because each one is given mALFlags.
			LoadFlags();
			// With nothing selected yet, this only disables the selection-dependent menus and
			// buttons and clears the schedule label.
			UpdateUI();

			// The notes manager starts with no owner key. lv_Tests_SelectedIndexChanged later
			// points it at the selected test through LoadDataAsync.
			mNotesMgr = new NotesManager(mConnMgr, PrimaryKey.EOwner.eTrackedTest, null, Notes.EPerms.eNone, this,
				t_NewNote, p_NoteHist, b_AddNote, b_ClearNote, true);
			mNotesMgr.NoteFormat = NotesManager.ENoteFormat.eSimple;
			// Each note added through the manager wakes MonitorNotes, so the notes column of the
			// list catches up without waiting 10 seconds.
			mNotesMgr.NotifyNoteAdded+=new NotesManager.NoteAddedDelegate(NotifyNoteAdded);

			// Created before LoadDivisions, since any reload path locks and clears this list.
			mTests = new List<TrackedTest>();

			// Blocks the constructor until the checklist manager is built, since later code uses
			// mChecklistMgr without a null check. It is built on a pool thread: its queries'
			// continuations would otherwise wait for this (blocked) UI thread.
			mChecklistMgr = System.Threading.Tasks.Task.Run(() => DynamicChecklistMgr.CreateDynamicChecklistMgr(
				mConnMgr, lv_Checklist, this, mNotesMgr, PrimaryKey.EOwner.eTrackedTest, null)).GetAwaiter().GetResult();

			// Fills the Divisions menu for the current user, wires each item to HandleDivision,
			// and returns the starting filter in mDivision.
			Division.LoadDivisions(
				mConnMgr,
				Division.LoadDivisionsForCurrentUser(mConnMgr),
				mi_Divisions, true,
				new EventHandler(HandleDivision), out mDivision, true);
		}
		
		/// <summary>
		/// An empty search becomes null, which drops the search clause and the wider status limit
		/// in LoadData. The reload is full because rows that stop matching would not be removed by
		/// the incremental query.
		/// </summary>
		private void DoSearch(object inSearchField, string inText)
		{
			mSearchText = (inText == null || inText.Length == 0) ? null : inText;
			ForceReload();
		}

		/// <summary>
		/// Makes the Divisions menu act like radio buttons: all items are unchecked, then the
		/// clicked one is checked and its Key becomes the filter for a full reload.
		/// </summary>
		private void HandleDivision(object sender, EventArgs e)
		{
			NORDADEXMenuItem miClicked = sender as NORDADEXMenuItem;

			foreach(object o in mi_Divisions.DropDownItems)
			{
				NORDADEXMenuItem mi = o as NORDADEXMenuItem;

				if (mi != null)
					mi.Checked = false;
			}

			miClicked.Checked = true;

			if (miClicked == null)
				mDivision = null;
			else
				mDivision = miClicked.Key;

			ForceReload();
		}

		/// <summary>
		/// Discards everything loaded, both the list view rows and mTests, and resets the
		/// high-water mark so the next LoadData pass fetches the whole filtered set again. The
		/// notes mark and the checklist are reset too, so nothing stale survives a filter change.
		/// Since this runs on the UI thread while holding the lock, and LoadData calls UpdateTests
		/// only after releasing the lock, the two cannot block each other.
		/// </summary>
		private void ForceReload()
		{
			lock(mTests)
			{
				lv_Tests.Items.Clear();
				mTests.Clear();
				mTestModDate = DateTime.MinValue;

				ForceReloadNotes();

				mChecklistMgr.ForceReloadCL();

				ForceUpdate();
			}
		}

		/// <summary>
		/// Called after edits so that LoadData runs a pass at once instead of sitting out the rest
		/// of its 10-second Wait.
		/// </summary>
		private void ForceUpdate()
		{
			mThread.CancelWait();
		}

		#region Threaded tests loading
		/// <summary>
		/// Polling loop for mThread. The first pass runs at once; later passes wait 10 seconds or
		/// until CancelWait. Each pass asks only for rows whose PK_Modified is newer than
		/// mTestModDate, updates matching tests in place and creates the rest. Cancel is checked
		/// after every wait, query and row so that closing the form ends the loop quickly.
		/// </summary>
		private void LoadData()
		{
			bool firstTime = true;

			while (!mThread.Cancel)
			{
				if (!firstTime)
					mThread.Wait(10000);

				// The wait can also end because FormClosing set Cancel, so this check comes before
				// any query is built.
				if (mThread.Cancel)
					return;
				
				// LEFT JOINs keep tests that have no examiner, schedule, person, client or site.
				// TestTypeOwnerKey is joined to both badge_clientauth and poly_auths;
				// TestTypeOwner, returned as AuthOwner, tells which of the two applies to a row.
				// CLDueDate is returned as NULL.
				string query =
					"SELECT tracker_tests.PK_Modified, tracker_tests.PK_Index, tracker_tests.Status, tracker_tests.Lang, tracker_tests.ALFlags," +
						"tracker_tests.TestTypeOwner AS AuthOwner, sch_polygraph.FK_TestSeries, tracker_tests.FK_Schedule, tracker_tests.FK_Divisions," +
                        "tracker_tests.UserRef, " +
						"AssignedUser.PK_Index AS AssignedUserKey, AssignedUser.FullName AS AssignedUserName," +
						"tracker_tests.FK_Examiners," +
                        "HQExaminer.PK_Index AS HQExaminerKey, HQExaminer.FullName AS HQExaminerName," +
						"EmpExaminer.PK_Index AS EmpExaminerKey, EmpExaminer.FirstName AS EmpExaminerFName, EmpExaminer.LastName AS EmpExaminerLName," +
						"employees.PK_Index AS PersonKey, employees.FirstName, employees.LastName," +
						"badge_clientauth.PK_Index AS BadgeAuthKey, badgetypes.FK_TestTypes AS BadgeTypeKey, badgetypes.Descr AS BadgeType," +
						"poly_auths.PK_Index AS PolyAuthKey, testtypes.PK_Index AS PolyTypeKey, testtypes.Name AS PolyType, sch_polygraph.DateTime AS PolySchedule," +
						"clients.PK_Index AS ClientKey, clients.Name AS ClientName, clients.Prefix AS ClientPrefix," +
						"sites.PK_Index AS LocationKey, sites.Name AS LocationName," +
                        "NULL AS CLDueDate " +
					"FROM tracker_tests " +
					"LEFT JOIN testexaminers ON tracker_tests.FK_Examiners=testexaminers.PK_Index " +
                    "LEFT JOIN users AS HQExaminer ON testexaminers.FK_Users=HQExaminer.PK_Index " +
					"LEFT JOIN employees AS EmpExaminer ON EmpExaminer.PK_Index=testexaminers.FK_Employees " +
					"LEFT JOIN badge_clientauth ON tracker_tests.TestTypeOwnerKey=badge_clientauth.PK_Index " +
					"LEFT JOIN badgetypes ON badge_clientauth.FK_BadgeTypes=badgetypes.PK_Index " +
					"LEFT JOIN poly_auths ON tracker_tests.TestTypeOwnerKey=poly_auths.PK_Index " +
					"LEFT JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index " +
					"LEFT JOIN sch_polygraph ON tracker_tests.FK_Schedule=sch_polygraph.PK_Index " +
                    "LEFT JOIN employees ON tracker_tests.FK_Employees=employees.PK_Index " +
					"LEFT JOIN clients ON tracker_tests.FK_Clients=clients.PK_Index " +
                    "LEFT JOIN sites ON tracker_tests.FK_Sites=sites.PK_Index " +
                    "LEFT JOIN users AS AssignedUser ON tracker_tests.AssignedUser=AssignedUser.PK_Index " +
					"WHERE tracker_tests.Status<=@TTStatus "+
						"AND tracker_tests.PK_Modified>@ThreadModDate";

                // Limits the list to tests that are unassigned or assigned to the logged-in user.
                // Clicking the button causes a full reload through b_LimitToUser_Click.
                if (b_LimitToUser.Checked)
                {
                    query += " AND (AssignedUser.PK_Index IS NULL OR AssignedUser.PK_Index=@CurUser)";
                }

				if (mDivision != null)
					query += " AND tracker_tests.FK_Divisions=@FK_Divisions";

				// Substring match on first name, last name or user reference. For example, "smi"
				// is sent as "%smi%" and matches "Smith".
				if (mSearchText != null)
					query += " AND ((employees.FirstName LIKE @Search) OR (employees.LastName LIKE @Search) OR (UserRef LIKE @Search))";

				Query q = new Query(mConnMgr, query, "tracker_tests", false);
				q.AddInputParameter("@ThreadModDate", mTestModDate);
				// Without a search, only tests with Status at most 0 are listed; with a search,
				// the limit rises to 99 so that tests in higher statuses can also be found.
				q.AddInputParameter("@TTStatus", (mSearchText == null ? 0 : 99));
				if (mSearchText != null)
					q.AddInputParameter("@Search", string.Format("%{0}%", mSearchText));

				q.AddInputParameter("@CurCLStatus", 0);
                if (b_LimitToUser.Checked)
                {
                    q.AddInputParameter("@CurUser", mConnMgr.UserKey);
                }
				if (mDivision != null)
					q.AddInputParameter("@FK_Divisions", mDivision);

                DataTable resultsTable = q.Run();
				q.Close();

				// The query may have run for a while, so a close requested in the meantime is
				// honoured before the results are merged.
				if (mThread.Cancel)
					return;

				// A pass with no rows still clears firstTime, so the notes loop is not woken early
				// after an empty start.
				if (resultsTable.Rows.Count > 0)
				{
					List<TrackedTest> newTests = null;
					List<TrackedTest> updatedTests = null;

					// Walk this list and slurp up the new items.
					lock (mTests)
					{
						// Linear match of each returned row against mTests by PK_Index. A match is
						// refreshed in place with UpdateGeneral; a row with no match becomes a new
						// TrackedTest. The cost grows as rows times loaded tests.
						foreach (DataRow dr in resultsTable.Rows)
						{
							if (mThread.Cancel)
								return;

							bool isNew = true;
							// PK_Index must come back as a 64-bit integer; any other type throws
							// an InvalidCastException here.
							long key = (long)dr["PK_Index"];

							foreach (TrackedTest test in mTests)
							{
								if (test.Key == key)
								{
									if (updatedTests == null)
										updatedTests = new List<TrackedTest>();

									isNew = false;
									test.UpdateGeneral(dr);

									updatedTests.Add(test);
								}
							}

							if (isNew)
							{
								if (newTests == null)
									newTests = new List<TrackedTest>();

								// The new test goes into mTests now, under the lock, but reaches
								// the list view only later, when UpdateTests runs on the UI
								// thread.
								TrackedTest newTest = new TrackedTest(mConnMgr, dr, mALFlags);
								mTests.Add(newTest);
								newTests.Add(newTest);
							}

							// Moves the high-water mark to the newest modification seen. If rows
							// modified at 10:00 and 10:05 arrive, the next pass asks only for
							// PK_Modified > 10:05.
							DateTime tempDT = (DateTime)dr["PK_Modified"];
							if (tempDT > mTestModDate)
								mTestModDate = tempDT;
						}
					}

					if (mThread.Cancel)
						return;

					// Called after the lock is released. UpdateTests blocks on Invoke until the UI
					// thread runs it, and the UI thread may itself be waiting for this lock inside
					// ForceReload.
					UpdateTests(newTests, updatedTests);
					newTests = null;
					updatedTests = null;

					// After the first pass that loads tests, the notes loop is woken at once,
					// since MonitorNotes skips its work while mTests is empty.
					if (firstTime)
					{
						ForceUpdateNotes();
						firstTime = false;
					}
				}
				else
					firstTime = false;
			}
		}

		/// <summary>
		/// Works on either thread. Called from a worker, it re-invokes itself on the UI thread with
		/// the same lists; on the UI thread, it adds the new tests to lv_Tests and refreshes the
		/// text of the updated ones. Either list may be null.
		/// </summary>
		private void UpdateTests(List<TrackedTest> inNewTests, List<TrackedTest> inUpdatedTests)
		{
			if (lv_Tests.InvokeRequired)
			{
				// Skips the cross-thread Invoke entirely when there is nothing to apply.
				if ((inNewTests == null) && (inUpdatedTests == null)) // If nothing, just skip it
					return;

				object []args = new object[] { inNewTests, inUpdatedTests };

				AddTestsDelegate callback = new AddTestsDelegate(UpdateTests);
				// Invoke is synchronous, so the worker does not go on until the UI thread has
				// finished with these lists.
				lv_Tests.Invoke( callback, args );
			}
			else
			{
				// anything involving a listview should be in a BeginUpdate/EndUpdate block
				lv_Tests.BeginUpdate();

				if (inNewTests != null)
				{
					foreach (TrackedTest test in inNewTests)
					{
						// Fills the item's columns before it is added, so it never appears blank.
						test.UpdateItems();
						lv_Tests.Items.Add(test);
					}
				}

				if (inUpdatedTests != null)
				{
					foreach (TrackedTest test in inUpdatedTests)
					{
						test.UpdateItems();
					}
				}

				// and we're done.
				lv_Tests.EndUpdate();
			}
		}
		#endregion

		/// <summary>
		/// Has no effect while no test is selected, because the checklist then has no owner to
		/// refresh.
		/// </summary>
		public void ForceUpdateCL()
		{
			if (mSelectedTest == null)
				return;

			mChecklistMgr.ForceUpdateCL();
		}

		#region Notes
		/// <summary>
		/// Resetting the mark makes the next MonitorNotes pass use the query that returns only the
		/// latest note of each test.
		/// </summary>
		private void ForceReloadNotes()
		{
			mNotesModDate = DateTime.MinValue;
			ForceUpdateNotes();
		}

		private void ForceUpdateNotes()
		{
			mNotesThread.CancelWait();
		}

		/// <summary>
		/// Callback from NotesManager after a note is saved; waking the notes loop updates the
		/// notes column of the list.
		/// </summary>
		private void NotifyNoteAdded(NotesManager inNotesManager, OneNoteBase inNote)
		{
			ForceUpdateNotes();
		}

		/// <summary>
		/// Polling loop for mNotesThread. Unlike LoadData, it waits before every pass, including
		/// the first. Each pass snapshots the keys of the loaded tests under the lock, queries
		/// notes owned by those tests that were modified after mNotesModDate, and hands the touched
		/// tests to UpdateTests.
		/// </summary>
		private void MonitorNotes()
		{
			while (!mNotesThread.Cancel)
			{
				mNotesThread.Wait(10000);

				if (mNotesThread.Cancel)
					return;

				string list = null;

				// The keys are captured under the lock, but the queries below run outside it, so
				// LoadData and ForceReload are not held up by database time.
				lock(mTests)
				{
					// With no tests loaded there is nothing to ask about; continue leaves the lock
					// and goes back to waiting.
					if (mTests.Count == 0)
						continue;

					list = PrimaryKey.BuildList(mTests);
				}

				if (list != null)
				{
					string initialNotes = null;

					// First pass after a reset: for each test, find only the highest note
					// PK_Index. For example, a test with notes 3, 9 and 12 contributes only 12, so
					// the initial load does not pull whole note histories.
					if (mNotesModDate == DateTime.MinValue)
					{
						string query = "SELECT DISTINCT (SELECT MAX(PK_Index) FROM notes AS BigN WHERE BigN.Owner=notes.Owner AND BigN.OwnerKey=notes.OwnerKey) AS PK_Index" +
							" FROM notes WHERE Owner=@Owner AND OwnerKey IN " + list;
						Query iq = new Query(mConnMgr, query, "notes", false);
						iq.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eTrackedTest);

						DataTable iDt = iq.Run();
						iq.Close();
						if (iDt.Rows.Count > 0)
							initialNotes = PrimaryKey.BuildList("PK_Index", iDt);
					}

					// Notes modified after the mark for the current tests. On the first pass it is
					// further limited to the latest-note ids found above, if there were any.
					string finalQuery = "SELECT PK_Modified, Note, DateAdded, Priority, OwnerKey FROM notes WHERE PK_Modified>@PK_Modified AND Owner=@Owner AND OwnerKey IN " + list;
					if (initialNotes != null)
						finalQuery += " AND notes.PK_Index IN " + initialNotes;

					Query nq = new Query(mConnMgr, finalQuery, "notes", false);
					nq.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eTrackedTest);
					nq.AddInputParameter("@PK_Modified", mNotesModDate);

					DataTable iNotesDt = nq.Run();
					nq.Close();

					if (iNotesDt.Rows.Count != 0)
					{
						if (mNotesThread.Cancel)
							return;

						List<TrackedTest> updatedTests = new List<TrackedTest>(iNotesDt.Rows.Count);

						lock(mTests)
						{
							foreach (DataRow dr in iNotesDt.Rows)
							{
								// Matches each note row to its test by OwnerKey and stops at the
								// first hit. A test with several returned notes is added to
								// updatedTests once per note; UpdateTests then calls UpdateItems
								// again, which is harmless.
								foreach (TrackedTest i in mTests)
								{
									if (i.Key == (long)dr["OwnerKey"])
									{
										updatedTests.Add(i);

										i.UpdateNotes(dr);
										break;
									}
								}
							}
						}

						if (mNotesThread.Cancel)
							return;

						// The tests are refreshed on the UI thread before the mark moves, and
						// updatedTests is dropped afterwards because Invoke has already finished
						// with it.
						UpdateTests(null,updatedTests);
						updatedTests = null;

						// Advances the notes high-water mark to the newest PK_Modified in this
						// batch, so that the next pass asks only for newer notes.
						foreach (DataRow dr in iNotesDt.Rows)
						{
							DateTime tempDT = (DateTime)dr["PK_Modified"];
							if (tempDT > mNotesModDate)
								mNotesModDate = tempDT;
						}
					}
				}
			}
		}
		#endregion

		#region Interface code

		/// <summary>
		/// The handlers read the selection through this property rather than
		/// lv_Tests.SelectedItems, so they see the test that was last committed by the selection
		/// handler.
		/// </summary>
		private TrackedTest Selection
		{
			get { return mSelectedTest; }
		}

		private void b_NewTest_Click(object sender, System.EventArgs e)
		{
			DoNewTest();
		}
		
		/// <summary>
		/// Opens the test editor with no key, which creates a new test in the current division
		/// filter. Unless the dialog is cancelled, ForceUpdate lets the new row appear on the next
		/// pass.
		/// </summary>
		private void DoNewTest()
		{
			EditTrackedTest ett = new EditTrackedTest(mConnMgr, null, mDivision);
			if (ett.ShowDialog(this) == DialogResult.Cancel)
				return;

			ForceUpdate();
		}

		private void mi_NewTest_Click(object sender, System.EventArgs e)
		{
			DoNewTest();
		}

		private void b_EditTests_Click(object sender, System.EventArgs e)
		{
			DoTestDetail();
		}

		/// <summary>
		/// Needs a test series; tests that have none yet are ignored. The editing window is chosen
		/// by GetEditTestWindowForTestSeries from the series key and shown modally.
		/// </summary>
		private void DoTestDetail()
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.TestSeriesKey == null)
				return;

			PrimaryKey.EOwner authOwner = lvi.AuthOwner;
            Form temp = HQ.EditTest.GetEditTestWindowForTestSeries(mConnMgr, lvi.TestSeriesKey);

			temp.ShowDialog(this);
		}

		private void mi_TestDetail_Click(object sender, EventArgs e)
		{
			DoTestDetail();
		}

		private void b_EditPerson_Click(object sender, System.EventArgs e)
		{
			DoEditPerson();
		}

		/// <summary>
		/// Does nothing for tests with no person. After OK, a poll is forced so the changed name
		/// shows in the list.
		/// </summary>
		private void DoEditPerson()
		{
			TrackedTest lvi = Selection;

			if (lvi == null)
				return;

			if (lvi.PersonKey == null)
				return;

			EditPerson ep = new EditPerson(mConnMgr, lvi.PersonKey);
			if (ep.ShowDialog(this) == DialogResult.OK)
				ForceUpdate();
		}

		/// <summary>
		/// Creates an exam only for a polygraph test that has a schedule and no series yet. After a
		/// No/Yes confirmation, the series is built from the schedule with the entered comment, its
		/// key is stored on the test, and a low-priority note records the event.
		/// </summary>
		private void mi_CreateTest_Click(object sender, System.EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.ScheduleKey == null)
				return;

			if (lvi.TestSeriesKey != null)
				return;

			if (lvi.AuthOwner == PrimaryKey.EOwner.ePolyAuth)
			{
				GetComment gc = new GetComment(GetComment.EButtonStyle.eNoYes,
					"Create Exam?", "Are you sure that you want to create an exam for this schedule?",
					null, null);
				if (gc.ShowDialog(this) == DialogResult.No)
					return;

				lvi.TestSeriesKey = PolygraphDetail.CreateTestSeriesFromSchedule(mConnMgr, lvi.ScheduleKey, gc.Comment);

				PrimaryKey inKey = Notes.CreateNote(mConnMgr, "Created exam", Notes.EPriority.eLow,
					Notes.EFlags.eNone, DateTime.Now, PrimaryKey.EOwner.eTrackedTest, lvi.Key);
				mNotesMgr.NoteAdded(inKey);
            }
		}

		/// <summary>
		/// Badge tests return at once. Polygraph tests open ScheduleOnePolygraph, either prefilled
		/// for a new schedule (14 days from today, with the test's type, client, language,
		/// location, examiner and person) or loaded from the existing schedule. After the schedule
		/// is saved, the tracker_tests row is updated, and notes are written for examiner and date
		/// changes.
		/// </summary>
		private void b_EditSchedule_Click(object sender, System.EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			// Kept so that the note at the end can tell a first schedule from a reschedule.
			DateTime? priorScheduleDateTime = lvi.ScheduleDateTime;

			switch(lvi.AuthOwner)
			{
				case PrimaryKey.EOwner.eBadgeAuth:
					return;
				case PrimaryKey.EOwner.ePolyAuth:
					ScheduleOnePolygraph sop = null;
					if (lvi.ScheduleKey == null)
					{
						PKListItem pointLVI = new PKListItem(lvi.ExaminerKey, lvi.ExaminerName);
						// Looks up poly_auths.FK_TestTypes for the row keyed by the test's
						// TestTypeKey, with null as the default.
						PrimaryKey types = Query.QuickQuery(mConnMgr, lvi.TestTypeKey, "poly_auths", "FK_TestTypes", (PrimaryKey)null);
						sop = new ScheduleOnePolygraph(mConnMgr, DateTime.Today.AddDays(14),
							lvi.TestTypeKey, lvi.ClientKey, types, lvi.Lang, lvi.LocationKey,
							pointLVI, lvi.PersonKey);
					}
					else
						sop = new ScheduleOnePolygraph(mConnMgr, lvi.ScheduleKey);

					if (sop.ShowDialog(this) == DialogResult.Cancel)
						return;

					ScheduledPolygraph op = sop.Poly;

					// Saves the schedule, then copies its key, time and location back onto the
					// test object, because the UPDATE below writes from those fields.
					ScheduleOnePolygraph.DoSave(mConnMgr, op);
					lvi.ScheduleKey = op.Key;
					lvi.ScheduleDateTime = op.DateTime;
					lvi.LocationKey = op.LocationKey;
					lvi.LocationName = op.LocationName;

					// Create note here
					if (lvi.ExaminerKey != op.ExaminerKey)
					{
						if (op.ExaminerKey == null)
						{
							PrimaryKey note = Notes.CreateNote(mConnMgr,
								"Unassigned examiner " + lvi.ExaminerName,
								Notes.EPriority.eNormal,
								Notes.EFlags.eNone, DateTime.Now,
								PrimaryKey.EOwner.eTrackedTest,
								lvi.Key);
							mNotesMgr.NoteAdded(note);
						}
						else
						{
							PrimaryKey note = Notes.CreateNote(mConnMgr, "Assigned examiner " + op.ExaminerName,
								Notes.EPriority.eNormal,
								Notes.EFlags.eNone, DateTime.Now,
								PrimaryKey.EOwner.eTrackedTest,
								lvi.Key);
							mNotesMgr.NoteAdded(note);
						}
						lvi.ExaminerKey = op.ExaminerKey;
						lvi.ExaminerName = op.ExaminerName;
					}

					// Writes the schedule, examiner and site back to this test's tracker_tests
					// row, then refreshes the panel and forces a poll.
					string update = "UPDATE tracker_tests SET FK_Schedule=@FK_Schedule, FK_Examiners=@FK_Examiners, FK_Sites=@Location WHERE " + PrimaryKey.WhereClause;
					NonQuery nq = new NonQuery(mConnMgr, update);
					lvi.Key.AddWhereParms(nq);
					nq.AddInputParameter("@FK_Schedule", lvi.ScheduleKey);
					nq.AddInputParameter("@FK_Examiners", lvi.ExaminerKey);
					nq.AddInputParameter("@Location", lvi.LocationKey);
					nq.Run();
					nq.Close();

					UpdateUI();
					ForceUpdate();

					break;
			}

			// With no earlier date, the note reads "Test scheduled for"; with a changed date, it
			// reads "rescheduled from … to …", for example from 3/1 10:00 to 3/2 10:00. An
			// unchanged date adds no note.
			string noteText = null;
			if (priorScheduleDateTime == null)
			{
				noteText = "Test scheduled for " + lvi.ScheduleDateTime.Value.ToString();
			}
			else if ((lvi.ScheduleDateTime != null) && (lvi.ScheduleDateTime.Value != priorScheduleDateTime.Value))
				noteText = "Test rescheduled from " + priorScheduleDateTime.Value.ToString() + " to " + lvi.ScheduleDateTime.Value.ToString();

			if (noteText != null)
			{
				PrimaryKey note = Notes.CreateNote(mConnMgr, noteText,
					Notes.EPriority.eNormal,
					Notes.EFlags.eNone, null,
					PrimaryKey.EOwner.eTrackedTest,
					lvi.Key);
				mNotesMgr.NoteAdded(note);
			}
		}

		/// <summary>
		/// Needs an existing schedule. The prompt wording changes when an exam series already
		/// exists, because cancelling the schedule then also cancels the exam. Only polygraph
		/// schedules are changed in the database.
		/// </summary>
		private void mi_CancelSchedule_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.ScheduleKey == null)
				return;

			string reason = lvi.TestSeriesKey == null ? "Are you sure that you want to cancel this schedule? Please provide an explanation for the cancellation."
				: "Are you sure that you want to cancel this schedule?  The test has already begun; cancelling the schedule will void the exam!\r\n\r\nPlease provide an explanation for the cancellation.";
			GetComment gc = new GetComment(GetComment.EButtonStyle.eNoYes,
				"Cancel Schedule?", reason,
				null, null);
			if (gc.ShowDialog(this) == DialogResult.No)
				return;
			
			PrimaryKey.EOwner authOwner = lvi.AuthOwner;
			switch(authOwner)
			{
				case PrimaryKey.EOwner.eBadgeAuth:
					break;
				case PrimaryKey.EOwner.ePolyAuth:
					// Marks the sch_polygraph row cancelled, then clears the schedule time,
					// schedule key and examiner on the test object so that the panel reflects it
					// straight away.
					string update = "UPDATE sch_polygraph SET Status=@Status WHERE " + PrimaryKey.WhereClause;
					NonQuery nq = new NonQuery(mConnMgr, update);
					lvi.ScheduleKey.AddWhereParms(nq);
					nq.AddInputParameter("@Status",  (int)Tests.ESchPolyStatus.eCancelled);
					nq.Run();
					nq.Close();

					lvi.ScheduleDateTime = null;
					lvi.ScheduleKey = null;
					lvi.ExaminerKey = null;
					UpdateUI();

					// create a note here...
					PrimaryKey note = Notes.CreateNote(mConnMgr, "Cancelled schedule: "+gc.Comment,
						Notes.EPriority.eHigh,
						Notes.EFlags.eNone, DateTime.Now,
						PrimaryKey.EOwner.eTrackedTest,
						lvi.Key);
					mNotesMgr.NoteAdded(note);

					// An exam that has started is also marked cancelled through MarkExamComplete,
					// which ORs the cancelled bit into its Locked value and logs a second
					// high-priority note.
					if (lvi.TestSeriesKey != null)
					{
						MarkExamComplete(lvi, Tests.ELockStatus.eCancelled, null);
						note = Notes.CreateNote(mConnMgr, "Cancelled exam due to schedule cancel",
							Notes.EPriority.eHigh,
							Notes.EFlags.eNone, DateTime.Now,
							PrimaryKey.EOwner.eTrackedTest,
							lvi.Key);

						mNotesMgr.NoteAdded(note);
					}

					break;
			}
		}

		private void b_EditTest_Click(object sender, System.EventArgs e)
		{
			DoEditTest();
		}

		private void mi_EditTest_Click(object sender, System.EventArgs e)
		{
			DoEditTest();
		}

		/// <summary>
		/// On double-click, a test with a person opens the person editor; a test without one opens
		/// the test editor.
		/// </summary>
		private void lv_Tests_DoubleClick(object sender, System.EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.PersonKey == null)
				DoEditTest();
			else
				DoEditPerson();
		}

		/// <summary>
		/// Opens the test editor on the selected key in the current division. On OK, it wakes the
		/// loader in the same way as ForceUpdate.
		/// </summary>
		private void DoEditTest()
		{
			TrackedTest lvi = Selection;

			if (lvi == null)
				return;

			EditTrackedTest ett = new EditTrackedTest(mConnMgr, lvi.Key, mDivision);
			if (ett.ShowDialog(this) == DialogResult.OK)
			{
				mThread.CancelWait();
			}
		}

		/// <summary>
		/// Any text typed in the note box is first saved, as RTF, as a note on the previously
		/// selected test and then cleared, so switching rows does not lose it. After that, the
		/// selection is taken from lv_Tests, and the checklist, panel, notes and any open scheduler
		/// window are pointed at it.
		/// </summary>
		private async void lv_Tests_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ((mSelectedTest != null) && (t_NewNote.Text.Length > 0))
			{
				PrimaryKey inKey = Notes.CreateNote(mConnMgr, t_NewNote.Rtf, Notes.EPriority.eNormal, Notes.EFlags.eNone, null,
					PrimaryKey.EOwner.eTrackedTest, mSelectedTest.Key);
				t_NewNote.Text = "";
			}

			if (lv_Tests.SelectedItems.Count == 0)
				mSelectedTest = null;
			else
				mSelectedTest = (TrackedTest)lv_Tests.SelectedItems[0];

			// Passes a null key when nothing is selected, which leaves the checklist with no
			// owner.
			await mChecklistMgr.ChangeOwner(PrimaryKey.EOwner.eTrackedTest, mSelectedTest?.Key, null);

			UpdateUI();
			mNotesMgr.LoadDataAsync(PrimaryKey.EOwner.eTrackedTest,mSelectedTest?.Key);

			if (mScheduler != null)
            {
				if (mSelectedTest != null)
				{
					mScheduler.SetTrackedTest(mSelectedTest);
				}
            }
		}

		/// <summary>
		/// Enables or disables every selection-dependent control based on the selected test. It
		/// also queries the person's valid phone numbers and email addresses on the UI thread to
		/// fill the contact area. It is called after most edits and on every selection change in
		/// either list.
		/// </summary>
		private void UpdateUI()
		{
			TrackedTest lvi = Selection;

			if (lvi == null)
			{
				l_Schedule.Text = "";
				b_EditPerson.Enabled = false;
				mi_AssignToMe.Enabled = false;
				mi_AssignToUser.Enabled = false;
				mi_Dial.Enabled = false;
				mi_EditPerson.Enabled = false;
				mi_NotePad.Enabled = false;
				mi_ScheduleExam.Enabled = false;
				mi_CancelSchedule.Enabled = false;
				mi_SendEmail.Enabled = false;
				mi_Unassign.Enabled = false;
				mi_ViewReport.Enabled = false;
				mi_VoidTest.Enabled = false;
				mi_ReopenTest.Enabled = false;
				mi_CloseTest.Enabled = false;
				mi_CancelTest.Enabled = false;
				mi_AssignExaminer.Enabled = false;
				mi_UnassignExaminer.Enabled = false;
				mi_DialExaminer.Enabled = false;
				mi_EmailExaminer.Enabled = false;
				mi_EmailUser.Enabled = false;
				mi_DialUser.Enabled = false;
				mi_ExamComplete.Enabled = false;
				mi_ExamNoShow.Enabled = false;
				mi_ExamRefused.Enabled = false;

				t_NewNote.Enabled = false;
				b_AddNote.Enabled = false;
				b_ClearNote.Enabled = false;
				p_NoteHist.Enabled = false;

				b_Schedule.Enabled = false;
				b_ExaminerSchedules.Enabled = false;
				b_DialPerson.Enabled = false;
				b_EmailPerson.Enabled = false;
				cb_PhoneNum.Visible = false;
				l_PhoneNum.Visible = false;
				cb_Email.Visible = false;
				l_EmailAddr.Visible = false;
			}
			else
			{
				l_Schedule.Text = lvi.ScheduleDateTime == null ? "" : lvi.ScheduleDateTime.Value.ToString();
				mi_NotePad.Enabled = true;

				// Person actions need a linked employee record.
				bool canDoIt = lvi.PersonKey != null;
				b_EditPerson.Enabled = canDoIt;
				mi_EditPerson.Enabled = canDoIt;
				mi_Dial.Enabled = canDoIt;
				mi_SendEmail.Enabled = canDoIt;

				// Only polygraph tests can be scheduled from here, which matches
				// b_EditSchedule_Click returning at once for badge tests.
				mi_ScheduleExam.Enabled = (lvi.AuthOwner == PrimaryKey.EOwner.ePolyAuth);
				mi_CancelSchedule.Enabled = (lvi.ScheduleKey != null);

				canDoIt = (lvi.AssignedUserKey != null);
				// "Assign to me" is available when nobody holds the test or someone else does.
				mi_AssignToMe.Enabled = (lvi.AssignedUserKey == null || lvi.AssignedUserKey != mConnMgr.UserKey);
				mi_AssignToUser.Enabled = true;
				mi_Unassign.Enabled = canDoIt;
				mi_EmailUser.Enabled = canDoIt;
				mi_DialUser.Enabled = canDoIt;

				canDoIt = (lvi.TestSeriesKey != null);
				mi_ViewReport.Enabled = canDoIt;
				mi_ExamComplete.Enabled = canDoIt;
				mi_ExamNoShow.Enabled = canDoIt;
				mi_ExamRefused.Enabled = canDoIt;

				// Void and cancel are blocked once a test is complete or failed. Re-open is
				// offered whenever the test is not open or reopened, and close only when it is
				// open or reopened.
				mi_VoidTest.Enabled = (lvi.Status != Tests.ETrackedTestStatus.eComplete) && (lvi.Status != Tests.ETrackedTestStatus.eFailed);
				mi_ReopenTest.Enabled = (lvi.Status != Tests.ETrackedTestStatus.eOpen) && (lvi.Status != Tests.ETrackedTestStatus.eReopened);
				mi_CloseTest.Enabled = (lvi.Status == Tests.ETrackedTestStatus.eOpen) || (lvi.Status == Tests.ETrackedTestStatus.eReopened);
				mi_CancelTest.Enabled = (lvi.Status != Tests.ETrackedTestStatus.eComplete) && (lvi.Status != Tests.ETrackedTestStatus.eFailed);

				t_NewNote.Enabled = true;
				b_AddNote.Enabled = true;
				b_ClearNote.Enabled = true;
				p_NoteHist.Enabled = true;

				b_Schedule.Enabled = true;
				b_ExaminerSchedules.Enabled = true;

				canDoIt = (lvi.ExaminerKey != null);
				mi_AssignExaminer.Enabled = true;
				mi_UnassignExaminer.Enabled = canDoIt;
				mi_DialExaminer.Enabled = canDoIt;
				mi_EmailExaminer.Enabled = canDoIt;

				if (lvi.PersonKey == null)
				{
					b_DialPerson.Enabled = false;
					b_EmailPerson.Enabled = false;
					cb_PhoneNum.Visible = false;
					l_PhoneNum.Visible = false;
					cb_Email.Visible = false;
					l_EmailAddr.Visible = false;
				}
				else
				{
					// With no valid numbers, the dial button is disabled and both controls are
					// hidden. With one, the label shows the formatted number and its Tag holds the
					// raw one. With several, the combo lists "Descr - formatted number" with the
					// raw number in each Tag, and the first entry is selected. b_DialPerson_Click
					// reads whichever control is visible.
					string query = "SELECT Descr, Number FROM phonenums WHERE FK_Employees=@FK_Employees AND Valid=@Valid ORDER BY Descr";
					Query pq = new Query(mConnMgr, query, "phonenums", false);
					pq.AddInputParameter("@FK_Employees", lvi.PersonKey);
					pq.AddInputParameter("@Valid", true);
					DataTable dt = pq.Run();

					b_DialPerson.Enabled = dt.Rows.Count > 0;

					cb_PhoneNum.Items.Clear();
					if (dt.Rows.Count == 0)
					{
						l_PhoneNum.Visible = false;
						cb_PhoneNum.Visible = false;
					}
					else if (dt.Rows.Count == 1)
					{
						l_PhoneNum.Text = PhoneNumFilter.Format(dt.Rows[0]["Number"] as string);
						l_PhoneNum.Tag = dt.Rows[0]["Number"] as string;
						l_PhoneNum.Visible = true;
						cb_PhoneNum.Visible = false;
					}
					else
					{
						l_PhoneNum.Visible = false;
						cb_PhoneNum.Visible = true;

						foreach (DataRow dr in dt.Rows)
						{
							PKListItem li = new PKListItem(string.Format("{0} - {1}", dr["Descr"], PhoneNumFilter.Format(dr["Number"] as string)));
							li.Tag = dr["Number"] as string;
							cb_PhoneNum.Items.Add(li);
						}

						cb_PhoneNum.SelectedIndex = 0;
					}

					// Same one-label or many-combo layout for email addresses, reusing the query
					// object through Reset. Unlike phone numbers, addresses are not filtered on
					// Valid.
					query = "SELECT Descr, Address FROM emails WHERE FK_Employees=@FK_Employees ORDER BY Descr";
					pq.Reset(query);
					pq.AddInputParameter("@FK_Employees", lvi.PersonKey);
					dt = pq.Run();

					b_EmailPerson.Enabled = dt.Rows.Count > 0;

					cb_Email.Items.Clear();
					if (dt.Rows.Count == 0)
					{
						l_EmailAddr.Visible = false;
						cb_Email.Visible = false;
					}
					else if (dt.Rows.Count == 1)
					{
						l_EmailAddr.Text = dt.Rows[0]["Address"] as string;
						l_EmailAddr.Tag = dt.Rows[0]["Address"] as string;
						l_EmailAddr.Visible = true;
						cb_Email.Visible = false;
					}
					else
					{
						l_EmailAddr.Visible = false;
						cb_Email.Visible = true;

						foreach (DataRow dr in dt.Rows)
						{
							PKListItem li = new PKListItem(string.Format("{0} - {1}", dr["Descr"], dr["Address"]));
							li.Tag = dr["Address"] as string;
							cb_Email.Items.Add(li);
						}

						cb_Email.SelectedIndex = 0;
					}

					pq.Close();
				}
			}

			// Checklist commands follow the selected checklist item. Complete, cancelled and
			// failed items reject status changes, but comments and assignment stay available.
			// Adding an item only needs a selected test.
			DynamicChecklistItem cllvi = lv_Checklist.SelectedItems.Count == 0 ?
				null : (DynamicChecklistItem)lv_Checklist.SelectedItems[0];

			mi_CLAddItem.Enabled = mSelectedTest != null;
			if (cllvi == null)
			{
				mi_CLCancel.Enabled = false;
				mi_CLComments.Enabled = false;
				mi_CLComplete.Enabled = false;
				mi_CLFailed.Enabled = false;
				mi_CLHold.Enabled = false;
				mi_CLUnused.Enabled = false;
				mi_CLChangeDueDate.Enabled = false;
				mi_CLAssign.Enabled = false;
				mi_CLUnassign.Enabled = false;
			}
			else
			{
				bool inComplete = (cllvi.Checklist.Status == DynamicChecklist.EStatus.eComplete) ||
					(cllvi.Checklist.Status == DynamicChecklist.EStatus.eCancelled) ||
					(cllvi.Checklist.Status == DynamicChecklist.EStatus.eFailed);
				mi_CLCancel.Enabled = !inComplete;
				mi_CLComments.Enabled = true;
				mi_CLComplete.Enabled = !inComplete;
				mi_CLFailed.Enabled = !inComplete;
				mi_CLHold.Enabled = !inComplete;
				mi_CLUnused.Enabled = !inComplete;
                mi_CLChangeDueDate.Enabled = !inComplete;
				mi_CLAssign.Enabled = true;
				mi_CLUnassign.Enabled = cllvi.Checklist.AssignedUser != null;
			}
		}

		private void b_NotePad_Click(object sender, EventArgs e)
		{
			ShowNotePad();
		}

		private void ShowNotePad()
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			NotePad np = NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eTrackedTest, lvi.Key, Notes.EPerms.eFullControl, true );
			if (np != null)
				np.Show();
		}

		#endregion

	

		#region New Notes UI
		/// <summary>
		/// Switches the note history between the simple and normal layouts; any other format value
		/// is left alone.
		/// </summary>
		private void b_NoteListFormat_Click(object sender, EventArgs e)
		{
			switch(mNotesMgr.NoteFormat)
			{
				case NotesManager.ENoteFormat.eNormal:
					mNotesMgr.NoteFormat = NotesManager.ENoteFormat.eSimple;
					break;
				case NotesManager.ENoteFormat.eSimple:
					mNotesMgr.NoteFormat = NotesManager.ENoteFormat.eNormal;
					break;
			}

		}

		private void pb_Notepad_DoubleClick(object sender, EventArgs e)
		{
			ShowNotePad();
		}

		#endregion

		/// <summary>
		/// Asks before taking over a test held by anyone, even though the menu item is disabled
		/// when the test is already the current user's. The note uses the assigned name as it reads
		/// after Assign.
		/// </summary>
		private void mi_AssignToMe_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.AssignedUserKey != null)
			{
				if (MessageBox.Show(this, "Are you sure that you want to change the assignment of this test? It is currently assigned to " + lvi.AssignedUserName + ".",
					"Change Test Assignment", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
					return;
			}

			lvi.Assign(mConnMgr.UserKey, mConnMgr.UserName);

			ForceUpdate();

			PrimaryKey note = Notes.CreateNote(mConnMgr, "Assigned user " + lvi.AssignedUserName,
				Notes.EPriority.eNormal,
				Notes.EFlags.eNone, DateTime.Now,
				PrimaryKey.EOwner.eTrackedTest,
				lvi.Key);
			mNotesMgr.NoteAdded(note);
        }

		/// <summary>
		/// Picks a user through SelectUser, based on the test's owner type and division, assigns
		/// the test, and logs the change as a note.
		/// </summary>
		private void mi_AssignToUser_Click(object sender, EventArgs e)
		{
            TrackedTest lvi = Selection;
			if (lvi == null)
				return;

            PKListItem user = SelectUser(lvi.AuthOwner, lvi.Division);
			if (user == null)
				return;

			lvi.Assign(user.Key, user.Text);

			ForceUpdate();
			UpdateUI();

			PrimaryKey note = Notes.CreateNote(mConnMgr, "Assigned user " + lvi.AssignedUserName,
				Notes.EPriority.eNormal,
				Notes.EFlags.eNone, DateTime.Now,
				PrimaryKey.EOwner.eTrackedTest,
				lvi.Key);
			mNotesMgr.NoteAdded(note);
		}

        /// <summary>
        /// Lists active users who have an employee record, together with their user and employee
        /// divisions and a count of altdivisions rows for the requested division. Users who lack
        /// the background-check permission are dropped for badge tests, and users who lack the
        /// polygraph permission are dropped for polygraph tests. Returns null on Cancel, otherwise
        /// the chosen list item.
        /// </summary>
        private PKListItem SelectUser( PrimaryKey.EOwner inTestTypeOwner, PrimaryKey inDivKey )
        {
			string query = "SELECT users.PK_Index, FullName, users.FK_Divisions AS UserDiv, employees.FK_Divisions AS EmpDiv,"+
				"(SELECT COUNT(*) FROM altdivisions WHERE altdivisions.FK_Employees=users.FK_Employees AND altdivisions.FK_Divisions=@FK_Divisions) AS HasAltDiv"+
					" FROM users INNER JOIN employees ON users.FK_Employees=employees.PK_Index WHERE Active=@Active ORDER BY FullName";
			Query uq = new Query(mConnMgr, query, "users", false);
			uq.AddInputParameter("@Active", true);
			uq.AddInputParameter("@FK_Divisions", inDivKey);
			DataTable dt = uq.Run();
			uq.Close();

			PKListDialog pkld = new PKListDialog("Assign User", "Select a user to assign to this exam:", false );
			pkld.AddColumn("User");
			foreach(DataRow dr in dt.Rows)
			{
				bool show = (inDivKey == (long)dr["UserDiv"]);
				if (!show)
					show = (inDivKey == (long)dr["EmpDiv"]);
				if (!show)
					show = ((long)dr["HasAltDiv"] > 0);

				PKListItem pkli = new PKListItem(dr, dr["FullName"] as string);
                switch( inTestTypeOwner )
                {
                    case PrimaryKey.EOwner.eBadgeAuth:
						if (!mConnMgr.CheckPermission(Permissions.kBackgroundChecks, pkli.Key))
                            continue;

                        break;
                    case PrimaryKey.EOwner.ePolyAuth:
						if (!mConnMgr.CheckPermission(Permissions.kPolygraphs, pkli.Key))
                            continue;

                        break;
                }

				pkld.AddRow(pkli);
			}

			if (pkld.ShowDialog(this) == DialogResult.Cancel)
				return null;

            return pkld.LVI;
        }

		/// <summary>
		/// Clears the assignment by passing a null key and an empty name, after a confirmation that
		/// defaults to No.
		/// </summary>
		private void mi_Unassign_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (MessageBox.Show(this, "Are you sure that you want to unassign this test? It is currently assigned to " + lvi.AssignedUserName + ".",
				"Unassign Test", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;

			lvi.Assign(null, "");

			ForceUpdate();
			UpdateUI();

			PrimaryKey note = Notes.CreateNote(mConnMgr, "Unassigned user",
				Notes.EPriority.eNormal,
				Notes.EFlags.eNone, DateTime.Now,
				PrimaryKey.EOwner.eTrackedTest,
				lvi.Key);
			mNotesMgr.NoteAdded(note);
		}

		/// <summary>
		/// CheckOnClick has already flipped the button when Click fires, so LoadData sees the new
		/// state. A full reload is needed because the incremental query never removes rows that no
		/// longer match.
		/// </summary>
		private void b_LimitToUser_Click(object sender, EventArgs e)
		{
			ForceReload();
		}

		/// <summary>
		/// Dials the number chosen in the contact area; a Tag holds the unformatted number. The
		/// note is written only if the dial dialog is not cancelled.
		/// </summary>
		private void b_DialPerson_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;

			if (lvi == null)
				return;

			string number = null;
			if (l_PhoneNum.Visible)
			{
				number = l_PhoneNum.Tag as string;
			}
			else if (cb_PhoneNum.Visible)
			{
				PKListItem pkli = cb_PhoneNum.SelectedItem as PKListItem;
				if (pkli != null)
					number = pkli.Tag as string;
			}

			if (number == null)
				return;

			VOIPDial d = new VOIPDial(mConnMgr, number, false, PrimaryKey.EOwner.eUnknown, null);
			if (d.ShowDialog(this) == DialogResult.Cancel)
				return;

			PrimaryKey note = Notes.CreateNote(mConnMgr, "Dialed " + number,
				Notes.EPriority.eLow,
				Notes.EFlags.eNone, DateTime.Now,
				PrimaryKey.EOwner.eTrackedTest,
				lvi.Key);
			mNotesMgr.NoteAdded(note);
		}

		/// <summary>
		/// Opens the default mail program with a mailto: URI through the shell; UseShellExecute
		/// must be true for a URI to be started this way. If the start throws, an error is shown
		/// and no note is logged.
		/// </summary>
		private void b_EmailPerson_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;

			if (lvi == null)
				return;

			string emailAddr = null;
			if (l_EmailAddr.Visible)
			{
				emailAddr = l_EmailAddr.Tag as string;
			}
			else if (cb_Email.Visible)
			{
				PKListItem pkli = cb_Email.SelectedItem as PKListItem;
				if (pkli != null)
					emailAddr = pkli.Tag as string;
			}

			if (emailAddr == null)
				return;

			try
			{
				ProcessStartInfo pinfo = new ProcessStartInfo( "mailto:" + emailAddr );
				pinfo.UseShellExecute = true;
				System.Diagnostics.Process.Start( pinfo );
			}
			catch (Exception e1)
			{
				MessageBox.Show("An error occurred while trying to process the mailto: URL." +
					"\r\n\r\n" + e1.Message, "Error");
				return;
			}

			PrimaryKey note = Notes.CreateNote(mConnMgr, "Sent email to " + emailAddr,
				Notes.EPriority.eLow,
				Notes.EFlags.eNone, DateTime.Now,
				PrimaryKey.EOwner.eTrackedTest,
				lvi.Key);
			mNotesMgr.NoteAdded(note);
		}

		/// <summary>
		/// Needs a test type and a client. Offers the examiners from GetExaminersForTest and does
		/// nothing on Cancel, on an empty list or on picking the current examiner. For a scheduled
		/// polygraph test, the same NonQuery is reset to copy the examiner onto the sch_polygraph
		/// row as well.
		/// </summary>
		private void mi_AssignExaminer_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.TestTypeKey == null)
				return;

			if (lvi.ClientKey == null)
				return;

			PKListDialog pkld = new PKListDialog("Select Examiner", "Select the examiner to assign to this test:", false);
			pkld.AddColumn("Examiner");

			List<PKListItem<Examiner>> examiners = GetExaminersForTest(mConnMgr, lvi);
			if (examiners == null || examiners.Count == 0)
				return;
			examiners.ForEach(ex => pkld.AddRow(ex));

			if (pkld.ShowDialog(this) == DialogResult.Cancel)
				return;

			if (pkld.Selection == null)
				return;

			if (pkld.Selection == lvi.ExaminerKey)
				return;

			lvi.ExaminerKey = pkld.Selection;
			lvi.ExaminerName = pkld.LVI.Text;
			string update = "UPDATE tracker_tests SET FK_Examiners=@FK_Examiners WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, update);
			lvi.Key.AddWhereParms(nq);
			nq.AddInputParameter("@FK_Examiners", lvi.ExaminerKey);
			nq.Run();
			if (lvi.ScheduleKey != null)
			{
				PrimaryKey.EOwner authOwner = lvi.AuthOwner;
				switch(authOwner)
				{
					case PrimaryKey.EOwner.eBadgeAuth:
						// Don't need to do anything since the examkey was set from the testExaminers table
						break;
					case PrimaryKey.EOwner.ePolyAuth:
						update = "UPDATE sch_polygraph SET Examiner=@Examiner WHERE " + PrimaryKey.WhereClause;
						nq.Reset(update);
						lvi.ScheduleKey.AddWhereParms(nq);
						nq.AddInputParameter("@Examiner", lvi.ExaminerKey);
						nq.Exec();
						break;
				}
			}

			nq.Close();
			
			ForceUpdate();
			UpdateUI();

			PrimaryKey note = Notes.CreateNote(mConnMgr, "Assigned examiner " + pkld.LVI.Text,
				Notes.EPriority.eNormal,
				Notes.EFlags.eNone, DateTime.Now,
				PrimaryKey.EOwner.eTrackedTest,
				lvi.Key);
			mNotesMgr.NoteAdded(note);
		}

		/// <summary>
		/// Returns the examiners eligible for a test: active testexaminers entries whose linked
		/// employee has not ended, or whose linked user is active, filtered by the test's division
		/// and the test type's requirements. Each item carries the row and a display name; items
		/// without a name are left out.
		/// </summary>
		public static List<PKListItem<Examiner>> GetExaminersForTest(ConnMgr inConnMgr, TrackedTest inTest)
		{
			string query = "SELECT testexaminers.PK_Index,users.PK_index AS UserKey, users.FullName, users.FK_Divisions AS UserDiv, users.FK_Employees AS UserEmpKey,"+
				"(SELECT COUNT(*) FROM altdivisions WHERE altdivisions.FK_Employees=users.FK_Employees AND altdivisions.FK_Divisions=@FK_Divisions) AS HasUserAltDiv,"+
				"employees.PK_Index AS EmpKey, FirstName, LastName, employees.FK_Divisions AS EmpDiv,"+
				"(SELECT COUNT(*) FROM altdivisions WHERE altdivisions.FK_Employees=employees.PK_Index AND altdivisions.FK_Divisions=@FK_Divisions) AS HasEmpAltDiv" +
                " FROM testexaminers"+
                " LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index"+
                " LEFT JOIN employees ON testexaminers.FK_Employees=employees.PK_Index"+
                " WHERE testexaminers.Active=@Active AND testexaminers.ExamType=@ExamType"+
                    " AND ((employees.PK_Index IS NOT NULL AND employees.Status<@EmpStatus)"+
                    " OR (users.PK_index IS NOT NULL AND users.Active=@Active))";

			query += " ORDER BY users.PK_Index, employees.PK_Index";
			Query eq = new Query(inConnMgr, query, "testexaminers", false);
			eq.AddInputParameter("@Active", true);
			eq.AddInputParameter("@EmpStatus", 300); // "Ended"
			eq.AddInputParameter("@FK_Divisions", inTest.Division);
			eq.AddInputParameter("@ExamType", 2); // polygraph
			DataTable allExaminers = eq.Run();

			// Check for prereqs
			DataTable examinerPrereqs = null;
			// The test type's sch_requirements rows. An empty result is turned into null so the
			// checks below can tell whether any requirements exist.
			if (inTest.TestTypeKey != null)
			{
				query = "SELECT * FROM sch_requirements WHERE FK_TestTypes=@FK_TestTypes";
				eq.Reset(query);
				eq.AddInputParameter("@FK_TestTypes", inTest.TestTypeKey);
				examinerPrereqs = eq.Run();

				if (examinerPrereqs.Rows.Count == 0)
					examinerPrereqs = null;
			}

			eq.Close();

			List<PKListItem<Examiner>> retVal = new List<PKListItem<Examiner>>(allExaminers.Rows.Count);

			foreach(DataRow dr in allExaminers.Rows)
			{
                PrimaryKey empKey = null;
				PrimaryKey divKey = null;
				bool hasAltDiv = false;
				// When the linked user has an employee record, that user's division and
				// alternate-division count are used; otherwise the directly linked employee's
				// values are used.
				if (!dr.IsNull("UserEmpKey"))
				{
					empKey = new PrimaryKey(dr, "UserEmpKey", PrimaryKey.EOwner.eUnknown);
					divKey = new PrimaryKey(dr, "UserDiv", PrimaryKey.EOwner.eUnknown);
					hasAltDiv = Query.ExtractBool(dr, "HasUserAltDiv", false);
				}
				else if (!dr.IsNull("EmpKey"))
				{
					empKey = new PrimaryKey(dr, "EmpKey", PrimaryKey.EOwner.eUnknown);
					divKey = new PrimaryKey(dr, "EmpDiv", PrimaryKey.EOwner.eUnknown);
					hasAltDiv = Query.ExtractBool(dr, "HasEmpAltDiv", false);
				}

				Examiner newEx = null;
				string name = null;

				if (empKey != null)
				{
					// A division mismatch excludes the examiner unless they hold the test's
					// division as an alternate. For example, a test in division 5 keeps an
					// examiner in division 3 whose alternate-division count is 1, but drops one
					// whose count is 0. A test with no division skips this check.
					if (!hasAltDiv && (inTest.Division != null) && (inTest.Division != divKey))
						continue;

					if (!PolyScheduler.MeetsRequirements(inConnMgr, newEx, examinerPrereqs))
						continue;

					if (!dr.IsNull("UserEmpKey"))
					{
						name = dr["FullName"] as string;
					}
					else if (!dr.IsNull("EmpKey"))
					{
						name = string.Format("{0} {1}", dr["FirstName"], dr["LastName"]);
					}
				}
				else if (!dr.IsNull("UserKey"))
				{
					// An examiner linked only to a user has no employee to check requirements
					// against, so they are excluded whenever the test type has requirements or the
					// user's division differs from the test's.
					if ((examinerPrereqs != null) || ((inTest.Division != null) && (inTest.Division != (long)dr["UserDiv"])))
						continue;

					name=dr["FullName"] as string;
				}

				if (!string.IsNullOrEmpty(name))
				{
					PKListItem<Examiner> pkli = new PKListItem<Examiner>(dr, name);
					pkli.Data = newEx;
					retVal.Add(pkli);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Clears FK_Examiners on the tracker_tests row by sending the null key, after a
		/// confirmation that defaults to No, then logs a note.
		/// </summary>
		private void mi_UnassignExaminer_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.ExaminerKey == null)
				return;

			if (MessageBox.Show(this, "Are you sure that you want to unassign this examiner from the selected test?",
				"Unassign Examiner", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;

			lvi.ExaminerKey = null;
			lvi.ExaminerName = "";
			string update = "UPDATE tracker_tests SET FK_Examiners=@FK_Examiners WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, update);
			lvi.Key.AddWhereParms(nq);
			nq.AddInputParameter("@FK_Examiners", lvi.ExaminerKey);
			nq.Run();
			nq.Close();
			
			ForceUpdate();
			UpdateUI();

			PrimaryKey note = Notes.CreateNote(mConnMgr, "Unassigned examiner",
				Notes.EPriority.eNormal,
				Notes.EFlags.eNone, DateTime.Now,
				PrimaryKey.EOwner.eTrackedTest,
				lvi.Key);
			mNotesMgr.NoteAdded(note);
		}

		/// <summary>
		/// Collects every email address of the examiner's employee along with the linked user's
		/// Email column. With one row, Address is used, falling back to Email. With several rows, a
		/// dialog lists address and description, and the first column of the chosen row becomes the
		/// recipient. The note is logged only if starting the mailto: URI succeeds.
		/// </summary>
		private void mi_EmailExaminer_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.ExaminerKey == null)
				return;

			string query = "SELECT emails.Descr, emails.Address, users.Email FROM testexaminers" +
				" LEFT JOIN emails ON emails.FK_Employees=testexaminers.FK_Employees" +
				" LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index" +
				" WHERE testexaminers." + PrimaryKey.WhereClause +
				" ORDER BY Descr";
			Query q = new Query(mConnMgr, query, "testexaminers", false);
			lvi.ExaminerKey.AddWhereParms(q);

			DataTable dt = q.Run();
			q.Close();
			if (dt.Rows.Count == 0)
			{
				MessageBox.Show(this, lvi.ExaminerName + " does not have any email addresses defined or does not have an associated employee record.", "Error");
				return;
			}

			string url = null;
			if (dt.Rows.Count == 1)
			{
				url = dt.Rows[0]["Address"] as string;
				if (url == null)
					url = dt.Rows[0]["Email"] as string; // probably could have gotten rid of the emails table join and just use this but we can keep it like this
				if (url == null && dt.Columns.Contains("ContactAddress"))
					url = dt.Rows[0]["ContactAddress"] as string;
			}
			else
			{
				PKListDialog pkli = new PKListDialog("Email " + lvi.ExaminerName, "Select the address to send to:", false);
				pkli.AddColumn("Address", 200);
				pkli.AddColumn("Location", 200);

				foreach (DataRow dr in dt.Rows)
				{
					string addr = dr["Address"] as string;
					if (addr == null)
						addr = dr["Email"] as string; // in the theoretical case that an examiner is a user, and has no explicit email address

					string descr = dr["Descr"] as string;
					if (descr == null)
						descr = "";
					PKListItem inPkli = new PKListItem( new string[]
					{
						addr,
						descr
					} );

					pkli.AddRow(inPkli);
				}
				if (pkli.ShowDialog(this) == DialogResult.Cancel)
					return;

				url = pkli.LVI.Text;
			}

			if (url == null)
				return;

			try
			{
				ProcessStartInfo pinfo = new ProcessStartInfo( "mailto:" + url );
				pinfo.UseShellExecute = true;
				System.Diagnostics.Process.Start( pinfo );

				PrimaryKey note = Notes.CreateNote(mConnMgr, "Emailed " + lvi.ExaminerName + ": " + url,
					Notes.EPriority.eLow,
					Notes.EFlags.eNone, DateTime.Now,
					PrimaryKey.EOwner.eTrackedTest,
					lvi.Key);
				mNotesMgr.NoteAdded(note);
			}
			catch (Exception e1)
			{
				MessageBox.Show("An error occurred while trying to process the mailto: URL." +
					"\r\n\r\n" + e1.Message, "Error");
			}
		}

		/// <summary>
		/// INNER JOIN on phonenums, so an examiner with no employee record or no valid number gets
		/// the error message. With one number, it is formatted and dialled; with several, the
		/// formatted number in the chosen row's first column is used.
		/// </summary>
		private void mi_DialExaminer_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.ExaminerKey == null)
				return;
			
			string query = "SELECT phonenums.Descr, phonenums.Number FROM testexaminers "+
				"INNER JOIN phonenums ON phonenums.FK_Employees=testexaminers.FK_Employees " +
				"WHERE phonenums.Valid=@Valid AND testexaminers." + PrimaryKey.WhereClause +
				" ORDER BY Descr";
			Query q = new Query(mConnMgr, query, "testexaminers", false);
			lvi.ExaminerKey.AddWhereParms(q);
			q.AddInputParameter("@Valid", true);

			DataTable dt = q.Run();
			q.Close();
			if (dt.Rows.Count == 0)
			{
				MessageBox.Show(this, lvi.ExaminerName + " does not have any phone numbers defined or does not have an associated employee record.", "Error");
				return;
			}

			string number = null;
			if (dt.Rows.Count == 1)
			{
				number = PhoneNumFilter.Format(dt.Rows[0]["Number"] as string);
				if (number == null)
				{
					// Keep in case we ever attach phone numbers directly to the examiner table.
					number = PhoneNumFilter.Format(dt.Rows[0]["ContactNumber"] as string);
				}
			}
			else
			{
				PKListDialog pkli = new PKListDialog("Dial " + lvi.ExaminerName, "Select the number to dial:", false);
				pkli.AddColumn("Number", 100);
				pkli.AddColumn("Location", 200);

				foreach (DataRow dr in dt.Rows)
				{
					string num = PhoneNumFilter.Format(dr["Number"] as string);
					string descr = dr["Descr"] as string;
					PKListItem inPkli = new PKListItem( new string[]
					{
						num,
						descr
					} );

					pkli.AddRow(inPkli);
				}
				if (pkli.ShowDialog(this) == DialogResult.Cancel)
					return;

				number = pkli.LVI.Text;
			}

			if (number == null)
				return;

			VOIPDial d = new VOIPDial(mConnMgr, number, false, PrimaryKey.EOwner.eUnknown, null);
			if (d.ShowDialog(this) == DialogResult.Cancel)
				return;

			PrimaryKey note = Notes.CreateNote(mConnMgr, "Dialed " + lvi.ExaminerName + ": " + number,
				Notes.EPriority.eLow,
				Notes.EFlags.eNone, DateTime.Now,
				PrimaryKey.EOwner.eTrackedTest,
				lvi.Key);
			mNotesMgr.NoteAdded(note);
		}

		/// <summary>
		/// Only polygraph exams produce a report; it is built from the series and printed in the
		/// test's language.
		/// </summary>
		private async void mi_ViewReport_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.TestSeriesKey == null)
				return;

			PrimaryKey.EOwner authOwner = lvi.AuthOwner;
			switch(authOwner)
			{
				case PrimaryKey.EOwner.eBadgeAuth:
					break;
				case PrimaryKey.EOwner.ePolyAuth:
					PolygraphDetail.TestItem test = PolygraphDetail.TestItem.CreateTestItem(mConnMgr, lvi.TestSeriesKey);
					await PolygraphDetail.PrintDetailReport(mConnMgr, test, lvi.Lang);
					break;
			}
		}

		private void mi_NotePad_Click(object sender, EventArgs e)
		{
			ShowNotePad();
		}

		/// <summary>
		/// Marks the exam's series as finished. The current Locked value (0 when none is found) is
		/// read and the new status is ORed into it, so earlier bits survive; for example, a series
		/// already locked eComplete that is then cancelled keeps both bits. ReviewComplete is set
		/// to true and Comments is overwritten with the given text, which may be null.
		/// </summary>
		private void MarkExamComplete(TrackedTest lvi, Tests.ELockStatus inStatus, string inComments)
		{
			if (lvi == null)
				return;

			if (lvi.TestSeriesKey == null)
				return;

			Tests.ELockStatus priorLockStatus = (Tests.ELockStatus)(long)Query.QuickQuery(mConnMgr, lvi.TestSeriesKey, "testseries", "Locked", 0L);

			string update = "UPDATE testseries SET Locked=@Locked, ReviewComplete=@ReviewComplete, Comments=@Comments WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, update);
			lvi.TestSeriesKey.AddWhereParms(nq);
			nq.AddInputParameter("@Locked", (long)priorLockStatus | (long)inStatus);
			nq.AddInputParameter("@ReviewComplete", true);
			nq.AddInputParameter("@Comments", inComments);
			nq.Exec();
			
			// When a schedule time exists, every testresults row of the series is stamped with
			// that time as its TestDate.
			if (lvi.ScheduleDateTime != null)
			{
				// Update the test date to the scheduled date - may not be the same as the creation date
				update = "UPDATE testresults SET TestDate=@TestDate WHERE FK_TestSeries=@FK_TestSeries";
				nq.Reset(update);
				nq.AddInputParameter("@FK_TestSeries", lvi.TestSeriesKey);
				nq.AddInputParameter("@TestDate", lvi.ScheduleDateTime.Value);
				nq.Exec();
			}
			nq.Close();
		}

		/// <summary>
		/// Only polygraph tests are handled. The series is marked eComplete with no comment, a note
		/// reads "Completed Exam" with " - comment" appended when one was given, and a client
		/// charge of type eTest_Min is recorded under "Last, First", dated at the schedule time or
		/// today.
		/// </summary>
		private void mi_ExamComplete_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.TestSeriesKey == null)
				return;

			string question = "Are you sure that you want to complete this exam?";

			GetComment gc = new GetComment(GetComment.EButtonStyle.eNoYes,
				"Complete Test?", question,
				null, null);
			if (gc.ShowDialog(this) == DialogResult.No)
				return;

			question = "Completed Exam" + (gc.Comment.Length > 0 ? " - " + gc.Comment : "");
			PrimaryKey inKey;
			switch(lvi.AuthOwner)
			{
				case PrimaryKey.EOwner.ePolyAuth:
					MarkExamComplete(lvi, Tests.ELockStatus.eComplete, null);
					inKey = Notes.CreateNote( mConnMgr, question, Notes.EPriority.eNormal,
						Notes.EFlags.eNone, DateTime.Now, PrimaryKey.EOwner.eTrackedTest, lvi.Key);
					mNotesMgr.NoteAdded(inKey);

					Badges.RecordCharge_Client(mConnMgr, Badges.EChargeType.eTest_Min, lvi.ClientKey, lvi.TestSeriesKey, PrimaryKey.EOwner.eTestSeries,
						string.Format("{0}, {1}", lvi.PersonLN, lvi.PersonFN), gc.Comment, null, lvi.ScheduleDateTime ?? DateTime.Today);
					break;
			}
		}

		/// <summary>
		/// Same as completing, except that the note text also goes into the series Comments and the
		/// charge type is eTest_NoShow. For example, the comment "late" gives "No Show - late".
		/// </summary>
		private void mi_ExamNoShow_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.TestSeriesKey == null)
				return;

			string question = "Are you sure that you want to mark this exam as a No Show?";

			GetComment gc = new GetComment(GetComment.EButtonStyle.eNoYes,
				"Complete Test as No Show?", question,
				null, null);
			if (gc.ShowDialog(this) == DialogResult.No)
				return;

			question = "No Show" + (gc.Comment.Length > 0 ? " - " + gc.Comment : "");
			PrimaryKey inKey;
			switch(lvi.AuthOwner)
			{
				case PrimaryKey.EOwner.ePolyAuth:
					MarkExamComplete(lvi, Tests.ELockStatus.eComplete, question);
					inKey = Notes.CreateNote( mConnMgr, question, Notes.EPriority.eNormal,
						Notes.EFlags.eNone, DateTime.Now, PrimaryKey.EOwner.eTrackedTest, lvi.Key);
					mNotesMgr.NoteAdded(inKey);

					Badges.RecordCharge_Client(mConnMgr, Badges.EChargeType.eTest_NoShow, lvi.ClientKey, lvi.TestSeriesKey, PrimaryKey.EOwner.eTestSeries,
						string.Format("{0}, {1}", lvi.PersonLN, lvi.PersonFN), gc.Comment, null, lvi.ScheduleDateTime ?? DateTime.Today);
					break;
			}
		}

		/// <summary>
		/// Same pattern as No Show, with "Refused" as the text and eTest_Refused as the charge
		/// type.
		/// </summary>
		private void mi_ExamRefused_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.TestSeriesKey == null)
				return;

			string question = "Are you sure that you want to mark this exam as Refused?";

			GetComment gc = new GetComment(GetComment.EButtonStyle.eNoYes,
				"Complete Test as Refused?", question,
				null, null);
			if (gc.ShowDialog(this) == DialogResult.No)
				return;

			question = "Refused" + (gc.Comment.Length > 0 ? " - " + gc.Comment : "");
			PrimaryKey inKey;
			switch(lvi.AuthOwner)
			{
				case PrimaryKey.EOwner.ePolyAuth:
					MarkExamComplete(lvi, Tests.ELockStatus.eComplete, question);
					inKey = Notes.CreateNote( mConnMgr, question, Notes.EPriority.eNormal,
						Notes.EFlags.eNone, DateTime.Now, PrimaryKey.EOwner.eTrackedTest, lvi.Key);
					mNotesMgr.NoteAdded(inKey);

					Badges.RecordCharge_Client(mConnMgr, Badges.EChargeType.eTest_Refused, lvi.ClientKey, lvi.TestSeriesKey, PrimaryKey.EOwner.eTestSeries,
						string.Format("{0}, {1}", lvi.PersonLN, lvi.PersonFN), gc.Comment, null, lvi.ScheduleDateTime ?? DateTime.Today);
					break;
			}
		}

		/// <summary>
		/// Wraps the changes in BEGIN/COMMIT issued through one NonQuery. The test is set to
		/// cancelled, its incomplete checklists are cancelled, a polygraph schedule is cancelled,
		/// and a started exam is marked cancelled, each with its own note. After the commit, a
		/// final note and an eTest_Cancelled charge are written and the checklist and panel are
		/// refreshed. Any exception sends ROLLBACK and shows the message.
		/// </summary>
		private async void mi_CancelTest_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			string question = lvi.TestSeriesKey == null ? "Are you sure that you want to cancel this test? Please provide an explanation for the cancellation."
				: "Are you sure that you want to cancel this test?  The exam has been started.  Cancelling this test will void the exam!\r\n\r\nPlease provide an explanation for the cancellation.";

			GetComment gc = new GetComment(GetComment.EButtonStyle.eNoYes,
				"Cancel Test?", question,
				null, null);
			if (gc.ShowDialog(this) == DialogResult.No)
				return;

			NonQuery nq = null;
			try
			{
				nq = new NonQuery(mConnMgr, "BEGIN");
				nq.Exec();

				string update = "UPDATE tracker_tests SET Status=@Status WHERE " + PrimaryKey.WhereClause;
				nq.Reset(update);
				lvi.Key.AddWhereParms(nq);
				nq.AddInputParameter("@Status", (long)Tests.ETrackedTestStatus.eCancelled);
				await nq.RunAsync();

				List<DynamicChecklist> checklists = await DynamicChecklist.GetChecklist(mConnMgr, PrimaryKey.EOwner.eTrackedTest, lvi.Key, true);
				if (checklists != null)
				{
					foreach (DynamicChecklist dcl in checklists)
					{
						if (dcl.Status == DynamicChecklist.EStatus.eIncomplete)
						{
							await dcl.SetStatus(mConnMgr, DynamicChecklist.EStatus.eCancelled, "Exam cancelled");
						}
					}
				}

				if (lvi.ScheduleKey != null)
				{
					PrimaryKey.EOwner authOwner = lvi.AuthOwner;
					switch(authOwner)
					{
						case PrimaryKey.EOwner.eBadgeAuth:
							break;
						case PrimaryKey.EOwner.ePolyAuth:
							update = "UPDATE sch_polygraph SET Status=@Status WHERE " + PrimaryKey.WhereClause;
							nq.Reset(update);
							lvi.ScheduleKey.AddWhereParms(nq);
							nq.AddInputParameter("@Status", (long)Tests.ESchPolyStatus.eCancelled);
							nq.Exec();

							PrimaryKey note = Notes.CreateNote(mConnMgr, "Cancelled schedule due to cancelled exam",
								Notes.EPriority.eHigh,
								Notes.EFlags.eNone, DateTime.Now,
								PrimaryKey.EOwner.eTrackedTest,
								lvi.Key);
							mNotesMgr.NoteAdded(note);
							break;
					}
				}

				if (lvi.TestSeriesKey != null)
				{
					PrimaryKey.EOwner authOwner = lvi.AuthOwner;
					switch(authOwner)
					{
						case PrimaryKey.EOwner.eBadgeAuth:
							break;
						case PrimaryKey.EOwner.ePolyAuth:
							MarkExamComplete(lvi, Tests.ELockStatus.eCancelled, null);
							PrimaryKey note = Notes.CreateNote(mConnMgr, "Cancelled test due to cancelled exam",
								Notes.EPriority.eHigh,
								Notes.EFlags.eNone, DateTime.Now,
								PrimaryKey.EOwner.eTrackedTest,
								lvi.Key);
							mNotesMgr.NoteAdded(note);
							break;
					}
				}

				nq.Reset("COMMIT");
				nq.Exec();

				// note that the cancellation happened
				PrimaryKey inKey = Notes.CreateNote( mConnMgr,
					"Cancelled exam: " + gc.Comment,
					Notes.EPriority.eHigh, Notes.EFlags.eNone,
					DateTime.Now, PrimaryKey.EOwner.eTrackedTest, lvi.Key);
				mNotesMgr.NoteAdded(inKey);

				// Record a charge
				Badges.RecordCharge_Client(mConnMgr, Badges.EChargeType.eTest_Cancelled, lvi.ClientKey, lvi.TestSeriesKey, PrimaryKey.EOwner.eTestSeries,
					string.Format("{0}, {1}", lvi.PersonLN, lvi.PersonFN), gc.Comment, null, lvi.ScheduleDateTime ?? DateTime.Today);

				// update the checklist display
				ForceUpdateCL();

				UpdateUI();
			}
			catch (Exception e1)
			{
				if (nq != null)
				{
					nq.Reset("ROLLBACK");
					nq.Exec();
				}
				MessageBox.Show(this, "An error occurred while cancelling the exam:" +
					"\r\n\r\n" + e1.Message, "Error");
			}
			finally
			{
				if (nq != null)
					nq.Close();
			}
		}

		/// <summary>
		/// Same transaction pattern as cancelling, but the test, schedule and exam are voided,
		/// incomplete checklists are cancelled with the text "Exam voided", and no charge is
		/// recorded. A single high-priority note carries the reason.
		/// </summary>
		private async void mi_VoidTest_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			GetComment gc = new GetComment(GetComment.EButtonStyle.eYesNo,
				"Void Test?", "Are you sure that you want to void this test? Please provide an explanation for the void.",
				null, null);
			if (gc.ShowDialog(this) == DialogResult.No)
				return;

			NonQuery nq = null;
			try
			{
				nq = new NonQuery(mConnMgr, "BEGIN");
				nq.Exec();


				string update = "UPDATE tracker_tests SET Status=@Status WHERE "+PrimaryKey.WhereClause;
				nq.Reset(update);
				lvi.Key.AddWhereParms(nq);
				nq.AddInputParameter("@Status", (long)Tests.ETrackedTestStatus.eVoided);
				nq.Run();

				List<DynamicChecklist> checklists = await DynamicChecklist.GetChecklist(mConnMgr, PrimaryKey.EOwner.eTrackedTest, lvi.Key, true);
				if (checklists != null)
				{
					foreach (DynamicChecklist dcl in checklists)
					{
						if (dcl.Status == DynamicChecklist.EStatus.eIncomplete)
						{
							await dcl.SetStatus(mConnMgr, DynamicChecklist.EStatus.eCancelled, "Exam voided");
						}
					}
				}

				if (lvi.ScheduleKey != null)
				{
					PrimaryKey.EOwner authOwner = lvi.AuthOwner;
					switch(authOwner)
					{
						case PrimaryKey.EOwner.eBadgeAuth:
							break;
						case PrimaryKey.EOwner.ePolyAuth:
							update = "UPDATE sch_polygraph SET Status=@Status WHERE " + PrimaryKey.WhereClause;
							nq.Reset(update);
							lvi.ScheduleKey.AddWhereParms(nq);
							nq.AddInputParameter("@Status", (long)Tests.ESchPolyStatus.eVoided);
							nq.Exec();

							break;
					}
				}

				if (lvi.TestSeriesKey != null)
				{
					PrimaryKey.EOwner authOwner = lvi.AuthOwner;
					switch(authOwner)
					{
						case PrimaryKey.EOwner.eBadgeAuth:
							break;
						case PrimaryKey.EOwner.ePolyAuth:
							MarkExamComplete(lvi, Tests.ELockStatus.eVoided, null);
							break;
					}
				}

				nq.Reset("COMMIT");
				nq.Exec();

				// note that the void happened
				PrimaryKey inKey = Notes.CreateNote( mConnMgr,
					"Voided exam: " + gc.Comment,
					Notes.EPriority.eHigh, Notes.EFlags.eNone,
					DateTime.Now, PrimaryKey.EOwner.eTrackedTest, lvi.Key);
				mNotesMgr.NoteAdded(inKey);
			}
			catch (Exception e1)
			{
				if (nq != null)
				{
					nq.Reset("ROLLBACK");
					nq.Exec();
				}
				MessageBox.Show(this, "An error occurred while voiding the exam:" +
					"\r\n\r\n" + e1.Message, "Error");
			}
			finally
			{
				if (nq != null)
					nq.Close();
			}
		}

		/// <summary>
		/// Reverses a cancel or void inside one transaction. The test is set to open, cancelled
		/// checklists go back to incomplete, and a polygraph schedule returns to eOpen, or to
		/// eInUse when an exam series exists. After the commit, the client charges recorded for the
		/// series are voided and a note is written.
		/// </summary>
		private async void mi_ReopenTest_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			GetComment gc = new GetComment(GetComment.EButtonStyle.eYesNo,
				"Re-open Test?", "Are you sure that you want to re-open this test? Please provide an explanation.",
				null, null);
			if (gc.ShowDialog(this) == DialogResult.No)
				return;

			NonQuery nq = null;
			try
			{
				nq = new NonQuery(mConnMgr, "BEGIN");
				nq.Exec();

				string update = "UPDATE tracker_tests SET Status=@Status WHERE " + PrimaryKey.WhereClause;
				nq.Reset(update);
				lvi.Key.AddWhereParms(nq);
				nq.AddInputParameter("@Status", (long)Tests.ETrackedTestStatus.eOpen);
				nq.Run();

				List<DynamicChecklist> checklists = await DynamicChecklist.GetChecklist(mConnMgr, PrimaryKey.EOwner.eTrackedTest, lvi.Key, true);
				if (checklists != null)
				{
					foreach (DynamicChecklist dcl in checklists)
					{
						if (dcl.Status == DynamicChecklist.EStatus.eCancelled)
						{
							await dcl.SetStatus(mConnMgr, DynamicChecklist.EStatus.eIncomplete, "Exam re-opened");
						}
					}
				}

				if (lvi.ScheduleKey != null)
				{
					PrimaryKey.EOwner authOwner = lvi.AuthOwner;
					switch(authOwner)
					{
						case PrimaryKey.EOwner.eBadgeAuth:
							break;
						case PrimaryKey.EOwner.ePolyAuth:
							update = "UPDATE sch_polygraph SET Status=@Status WHERE " + PrimaryKey.WhereClause;
							nq.Reset(update);
							lvi.ScheduleKey.AddWhereParms(nq);
							nq.AddInputParameter("@Status", (lvi.TestSeriesKey == null ? (long)Tests.ESchPolyStatus.eOpen : (long)Tests.ESchPolyStatus.eInUse));
							nq.Exec();
							break;
					}
				}

				if (lvi.TestSeriesKey != null)
				{
					PrimaryKey.EOwner authOwner = lvi.AuthOwner;
					switch(authOwner)
					{
						case PrimaryKey.EOwner.eBadgeAuth:
							break;
						case PrimaryKey.EOwner.ePolyAuth:
							// Clears only the completion, cancellation and void bits of Locked and
							// keeps any others, then resets ReviewComplete to false so the exam
							// counts as open again.
							Tests.ELockStatus lockStatus = (Tests.ELockStatus)(long)Query.QuickQuery(mConnMgr, lvi.TestSeriesKey, "testseries", "Locked", 0L);

							update = "UPDATE testseries SET Locked=@Locked, ReviewComplete=@ReviewComplete WHERE " + PrimaryKey.WhereClause;
							nq.Reset(update);
							lvi.TestSeriesKey.AddWhereParms(nq);
							nq.AddInputParameter("@Locked", lockStatus & ~(Tests.ELockStatus.eCompleteINC | Tests.ELockStatus.eCompleteNS | Tests.ELockStatus.eComplete | Tests.ELockStatus.eCancelled | Tests.ELockStatus.eVoided));
							nq.AddInputParameter("@ReviewComplete", false);
							nq.Exec();
							
							break;
					}
				}

				nq.Reset("COMMIT");
				nq.Exec();

				// Remove any existing charges
				Badges.VoidCharges(mConnMgr, lvi.ClientKey, null, lvi.TestSeriesKey, PrimaryKey.EOwner.eTestSeries);

				// note that the reopening happened
				PrimaryKey inKey = Notes.CreateNote( mConnMgr,
					"Re-opened exam: " + gc.Comment,
					Notes.EPriority.eHigh, Notes.EFlags.eNone,
					DateTime.Now, PrimaryKey.EOwner.eTrackedTest, lvi.Key);
				mNotesMgr.NoteAdded(inKey);
			}
			catch (Exception e1)
			{
				if (nq != null)
				{
					nq.Reset("ROLLBACK");
					nq.Exec();
				}
				MessageBox.Show(this, "An error occurred while re-opening the exam:" +
					"\r\n\r\n" + e1.Message, "Error");
			}
			finally
			{
				if (nq != null)
					nq.Close();
			}
		}

		/// <summary>
		/// Only polygraph tests with an exam series can be closed. The series must be found exactly
		/// once, its Locked value masked by kOpenMask must be something other than eNotLocked, and
		/// its review must be complete; otherwise the handler stops, in most cases with a message.
		/// The tracker_tests status and the list item are then updated directly, without a poll.
		/// </summary>
		private void mi_CloseTest_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			switch(lvi.AuthOwner)
			{
				case PrimaryKey.EOwner.ePolyAuth:
					if (lvi.TestSeriesKey == null)
					{
						MessageBox.Show(this, "No exam has been conducted for this test.  You may need to cancel this exam instead of closing it.", "Close Tracked Test");
						return;
					}

					string query = "SELECT Locked, ReviewComplete FROM testseries WHERE " + PrimaryKey.WhereClause;
					Query q = new Query(mConnMgr, query, "testseries", false);
					lvi.TestSeriesKey.AddWhereParms(q);
					DataTable dt = q.Run();
					q.Close();

					if (dt.Rows.Count != 1)
						return;

					DataRow dr = dt.Rows[0];

					if (((Tests.ELockStatus)(long)dr["Locked"] & Tests.ELockStatus.kOpenMask) == Tests.ELockStatus.eNotLocked)
					{
						MessageBox.Show(this, "This test has an open polygraph exam.  Please complete the polygraph exam before closing this tracked test.", "Close Tracked Test");
						return;
					}

					if (!Query.ExtractBool(dr, "ReviewComplete", false))
					{
						MessageBox.Show(this, "This test has an open polygraph exam.  Please wait until the polygraph exam has been reviewed before closing this tracked test.", "Close Tracked Test");
						return;
					}

					break;
				default:
					return;
			}

			string update = "UPDATE tracker_tests SET Status=@Status WHERE " + PrimaryKey.WhereClause;
			NonQuery nq = new NonQuery(mConnMgr, update);
			lvi.Key.AddWhereParms(nq);
			nq.AddInputParameter("@Status", (long)Tests.ETrackedTestStatus.eComplete);
			nq.Run();
			nq.Close();

			lvi.Status = Tests.ETrackedTestStatus.eComplete;
			lvi.UpdateItems();
		}

		/// <summary>
		/// Emails the user assigned to the test through their employee's addresses. The INNER JOIN
		/// means a user with no employee record or no addresses gets the error message, and with
		/// several addresses the chosen row's first column is used.
		/// </summary>
		private void mi_EmailUser_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.AssignedUserKey == null)
				return;

			string query = "SELECT Descr, Address FROM users INNER JOIN emails ON emails.FK_Employees=users.FK_Employees WHERE users." + PrimaryKey.WhereClause + " ORDER BY Descr";
			Query q = new Query(mConnMgr, query, "users", false);
			lvi.AssignedUserKey.AddWhereParms(q);

			DataTable dt = q.Run();
			q.Close();
			if (dt.Rows.Count == 0)
			{
				MessageBox.Show(this, lvi.AssignedUserName + " does not have any email addresses defined or does not have an associated employee record.", "Error");
				return;
			}

			string url = null;
			if (dt.Rows.Count == 1)
			{
				url = dt.Rows[0]["Address"] as string;
			}
			else
			{
				PKListDialog pkli = new PKListDialog("Email " + lvi.AssignedUserName, "Select the address to email:", false);
				pkli.AddColumn("Address", 200);
				pkli.AddColumn("Location", 200);

				foreach (DataRow dr in dt.Rows)
				{
					PKListItem inPkli = new PKListItem( new string[]
					{
						dr["Address"] as string,
						dr["Descr"] as string
					} );

					pkli.AddRow(inPkli);
				}
				if (pkli.ShowDialog(this) == DialogResult.Cancel)
					return;

				url = pkli.LVI.Text;
			}

			if (url == null)
				return;

			try
			{
				ProcessStartInfo pinfo = new ProcessStartInfo( "mailto:" + url );
				pinfo.UseShellExecute = true;
				System.Diagnostics.Process.Start( pinfo );

				PrimaryKey note = Notes.CreateNote(mConnMgr, "Emailed " + lvi.AssignedUserName + ": " + url,
					Notes.EPriority.eLow,
					Notes.EFlags.eNone, DateTime.Now,
					PrimaryKey.EOwner.eTrackedTest,
					lvi.Key);
				mNotesMgr.NoteAdded(note);
			}
			catch (Exception e1)
			{
				MessageBox.Show("An error occurred while trying to process the mailto: URL." +
					"\r\n\r\n" + e1.Message, "Error");
			}

		}

		/// <summary>
		/// Same lookup as emailing the assigned user, but over valid phone numbers. Numbers are
		/// formatted before they are dialled, and the note is logged unless the dial dialog is
		/// cancelled.
		/// </summary>
		private void mi_DialUser_Click(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			if (lvi.AssignedUserKey == null)
				return;

			string query = "SELECT Descr, Number FROM users INNER JOIN phonenums ON phonenums.FK_Employees=users.FK_Employees WHERE phonenums.Valid=@Valid AND users." + PrimaryKey.WhereClause + " ORDER BY Descr";
			Query q = new Query(mConnMgr, query, "users", false);
			lvi.AssignedUserKey.AddWhereParms(q);
			q.AddInputParameter("@Valid", true);

			DataTable dt = q.Run();
			q.Close();
			if (dt.Rows.Count == 0)
			{
				MessageBox.Show(this, lvi.AssignedUserName + " does not have any phone numbers defined or does not have an associated employee record.", "Error");
				return;
			}

			string number = null;
			if (dt.Rows.Count == 1)
			{
				number = PhoneNumFilter.Format(dt.Rows[0]["Number"] as string);
			}
			else
			{
				PKListDialog pkli = new PKListDialog("Dial " + lvi.AssignedUserName, "Select the number to dial:", false);
				pkli.AddColumn("Number", 100);
				pkli.AddColumn("Location", 200);

				foreach (DataRow dr in dt.Rows)
				{
					PKListItem inPkli = new PKListItem( new string[]
					{
						PhoneNumFilter.Format(dr["Number"] as string),
						dr["Descr"] as string
					} );

					pkli.AddRow(inPkli);
				}
				if (pkli.ShowDialog(this) == DialogResult.Cancel)
					return;

				number = pkli.LVI.Text;
			}

			if (number == null)
				return;

			VOIPDial d = new VOIPDial(mConnMgr, number, false, PrimaryKey.EOwner.eUnknown, null);
			if (d.ShowDialog(this) == DialogResult.Cancel)
				return;

			PrimaryKey note = Notes.CreateNote(mConnMgr, "Dialed " + lvi.AssignedUserName + ": " + number,
				Notes.EPriority.eLow,
				Notes.EFlags.eNone, DateTime.Now,
				PrimaryKey.EOwner.eTrackedTest,
				lvi.Key);
			mNotesMgr.NoteAdded(note);
		}

		/// <summary>
		/// Reruns UpdateUI so the checklist menu follows the newly selected item's status.
		/// </summary>
		private void lv_Checklist_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// The checklist handlers below hand the work to mChecklistMgr, which acts on its own
		/// current selection; most of them first return when no test is selected.
		/// </summary>
		private async void mi_CLComments_Click(object sender, EventArgs e)
		{
			if (Selection == null)
				return;

			await mChecklistMgr.AddComment();
		}

		private async void mi_CLComplete_Click(object sender, EventArgs e)
		{
			// Passes null to MarkComplete, as the sibling handlers do to their own calls;
			// DynamicChecklistMgr decides what null means.
			await mChecklistMgr.MarkComplete(null);
		}

		private async void mi_CLFailed_Click(object sender, EventArgs e)
		{
			if (Selection == null)
				return;

			await mChecklistMgr.MarkFailed(null);
		}

		private async void mi_CLCancel_Click(object sender, EventArgs e)
		{
			if (Selection == null)
				return;

			await mChecklistMgr.Cancel(null);
		}

		private async void mi_CLHold_Click(object sender, EventArgs e)
		{
			if (Selection == null)
				return;

			await mChecklistMgr.Hold(null);
		}

		private async void mi_CLUnused_Click(object sender, EventArgs e)
		{
			if (Selection == null)
				return;

			await mChecklistMgr.MarkUnused(null);
		}

		private async void mi_CLOpenItem_Click(object sender, EventArgs e)
		{
			if (Selection == null)
				return;

			await mChecklistMgr.MarkOpen(null);
		}

		private async void mi_CLAddItem_Click(object sender, EventArgs e)
		{
			if (Selection == null)
				return;

			await mChecklistMgr.AddItem(null);
		}

		private async void mi_CLAssign_Click(object sender, EventArgs e)
		{
			if (Selection == null)
				return;

			await mChecklistMgr.Assign(null);
		}

		private async void mi_CLUnassign_Click(object sender, EventArgs e)
		{
			if (Selection == null)
				return;

			await mChecklistMgr.Unassign(null);
		}

        private async void mi_CLChangeDueDate_Click(object sender, EventArgs e)
        {
			if (Selection == null)
				return;

			await mChecklistMgr.ChangeDueDate(null);
		}

		/// <summary>
		/// Both loops are flagged before either is waited on, so they wind down together. A pass
		/// that is in the middle of a query completes it and then sees Cancel. Any open scheduler
		/// window is closed before the joins.
		/// </summary>
		private void TestTracker_FormClosing(object sender, FormClosingEventArgs e)
		{
			mThread.Cancel = true;
			mNotesThread.Cancel = true;

			if (mScheduler != null)
			{
				mScheduler.Close();
			}

			mThread.WaitForTermination();
			mNotesThread.WaitForTermination();

			sRTFConverter = null;
		}

		/// <summary>
		/// The loops start here rather than in the constructor, so the window handle that Invoke in
		/// UpdateTests relies on already exists. LoadData runs its first pass at once; MonitorNotes
		/// waits first.
		/// </summary>
		private void TestTracker_Shown(object sender, EventArgs e)
		{
			mThread = new VALMEMEXThread(new ThreadStart(LoadData), "TestTracker", mConnMgr, this);
			mThread.Start();

			mNotesThread = new VALMEMEXThread(new ThreadStart(MonitorNotes), "TestTrackerNotes", mConnMgr, this);
			mNotesThread.Start();
		}

		/// <summary>
		/// Only empties the search box; the search itself runs through the SearchManager attached
		/// to t_Search in the constructor.
		/// </summary>
		private void b_ClearSearch_Click(object sender, EventArgs e)
		{
			t_Search.Text = "";
		}

		/// <summary>
		/// Keeps a single scheduler window, creating it on first use and then pointing it at the
		/// selected test and bringing it to the front.
		/// </summary>
		private void b_ExaminerSchedules_Click(object sender, EventArgs e)
		{
			if (mScheduler == null)
			{
				mScheduler = new ExaminerScheduler(mConnMgr, null);
				mScheduler.FormClosed+=new FormClosedEventHandler(mScheduler_FormClosed);
				mScheduler.Show();
			}

			TrackedTest t = Selection;
			if (t != null)
				mScheduler.SetTrackedTest(t);

			mScheduler.BringToFront();
		}

		private void mScheduler_FormClosed(object sender, FormClosedEventArgs e)
		{
			mScheduler = null;
		}

		#region Flags support
		/// <summary>
		/// Loads the flag definitions whose Scope is 0 or 3, sorted by name. For each one, it
		/// builds a "Flag &lt;name&gt;" submenu with Set and Clear items that carry the flag's key
		/// for the two handlers below.
		/// </summary>
		private void LoadFlags()
		{
			string query = "SELECT * FROM badge_alflags WHERE Scope IN (0,3) ORDER BY Name";
			Query q = new Query(mConnMgr, query, "badge_alflags", false);
			DataTable dt = q.Run();
			q.Close();

			mALFlags = new System.Collections.Generic.List<Badges.ALFlags>(dt.Rows.Count);

			foreach(DataRow dr in dt.Rows)
			{
				Badges.ALFlags newFlag = new HQ.Badges.ALFlags(dr);
				mALFlags.Add(newFlag);

				ToolStripMenuItem miFlag = new ToolStripMenuItem("Flag " + newFlag.Name);
				mi_FlagsMenu.DropDownItems.Add(miFlag);

				NORDADEXMenuItem mi = new NORDADEXMenuItem(newFlag.Key, "Set " + newFlag.Name, FlagSetEventHandler);
				miFlag.DropDownItems.Add(mi);

				mi = new NORDADEXMenuItem(newFlag.Key, "Clear " + newFlag.Name, FlagClearEventHandler);
				miFlag.DropDownItems.Add(mi);
			}
		}

		/// <summary>
		/// Linear search of mALFlags by key; returns null when the flags are not loaded or no flag
		/// matches.
		/// </summary>
		private Badges.ALFlags GetFlag(PrimaryKey inKey)
		{
			if (mALFlags == null)
				return null;

			foreach(Badges.ALFlags flag in mALFlags)
			{
				if (inKey == flag.Key)
					return flag;
			}

			return null;
		}

		/// <summary>
		/// A flag's Index is its bit position in the 32-bit mask. For example, Index 3 tests bit 8
		/// (binary 1000). In C#, an int shift uses only the low 5 bits of the count, so Index
		/// should be between 0 and 31.
		/// </summary>
		private bool IsFlagSet(uint inFlags, Badges.ALFlags inNewFlag)
		{
			return ((inFlags & (1 << (int)inNewFlag.Index)) != 0);
		}

		/// <summary>
		/// ORs in the flag's bit. For example, mask 0001 with Index 3 becomes 1001.
		/// </summary>
		private uint SetFlag(uint inFlags, Badges.ALFlags inNewFlag)
		{
			return (inFlags | (uint)(1 << (int)inNewFlag.Index));
		}

		/// <summary>
		/// Clears the flag's bit and leaves the others. For example, 1001 with Index 3 becomes
		/// 0001.
		/// </summary>
		private uint UnSetFlag(uint inFlags, Badges.ALFlags inNewFlag)
		{
			return (inFlags & ~(uint)(1 << (int)inNewFlag.Index));
		}

		/// <summary>
		/// Asks for a reason, stores the mask with this flag's bit added through UpdateFlags, and
		/// logs a note. The note is high priority when the flag is marked as an error.
		/// </summary>
		private void FlagSetEventHandler(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			NORDADEXMenuItem pktsmi = sender as NORDADEXMenuItem;
			if (pktsmi == null)
				return;

			Badges.ALFlags flag = GetFlag(pktsmi.Key);
			if (flag == null)
				return;

			HQ.GetComment gc = new HQ.GetComment(HQ.GetComment.EButtonStyle.eOKCancel, flag.Name,
				"Please indicate the reason you are setting this flag.",
				null, null);
			if (gc.ShowDialog(this) == DialogResult.Cancel)
				return;

			string note = string.Format("Flag {0} set: {1}", flag.Name, gc.Comment);

			lvi.UpdateFlags(SetFlag(lvi.Flags, flag));

			PrimaryKey inKey = Notes.CreateNote(mConnMgr, note,
				flag.IsError ? Notes.EPriority.eHigh : Notes.EPriority.eNormal,
				Notes.EFlags.eNone, null,
				PrimaryKey.EOwner.eTrackedTest, lvi.Key);
			mNotesMgr.NoteAdded(inKey);
		}

		/// <summary>
		/// Mirror of the set handler: the bit is cleared, and the note is always normal priority.
		/// </summary>
		private void FlagClearEventHandler(object sender, EventArgs e)
		{
			TrackedTest lvi = Selection;
			if (lvi == null)
				return;

			NORDADEXMenuItem pktsmi = sender as NORDADEXMenuItem;
			if (pktsmi == null)
				return;

			Badges.ALFlags flag = GetFlag(pktsmi.Key);
			if (flag == null)
				return;

			HQ.GetComment gc = new HQ.GetComment(HQ.GetComment.EButtonStyle.eOKCancel, flag.Name,
				"Please indicate the reason you are clearing this flag.",
				null, null);
			if (gc.ShowDialog(this) == DialogResult.Cancel)
				return;

			string note = string.Format("Flag {0} clear: {1}", flag.Name, gc.Comment);

			lvi.UpdateFlags(UnSetFlag(lvi.Flags, flag));

			PrimaryKey inKey = Notes.CreateNote(mConnMgr, note,
				Notes.EPriority.eNormal,
				Notes.EFlags.eNone, null,
				PrimaryKey.EOwner.eTrackedTest, lvi.Key);
			mNotesMgr.NoteAdded(inKey);
		}
		#endregion

		/// <summary>
		/// Edits the free-text reference, prefilled with the current value; the new value is passed
		/// to UpdateRef only on OK.
		/// </summary>
		private void editRefererenceToolStripMenuItem_Click(object sender, EventArgs e)
		{
			TrackedTest test = Selection;

			// shouldn't happen.
			if (test == null)
				return;

			GetString gs = new GetString(GetString.EButtonStyle.eOKCancel,
				"Edit Test Reference",
				"Enter the reference for this exam:",
				test.UserRef);
			if (gs.ShowDialog() == DialogResult.Cancel)
				return;

			test.UpdateRef(gs.String);
		}
        /// <summary>
        /// Records the new show-unused state and reloads the checklist so that the list can reflect
        /// it.
        /// </summary>
        private void showUnusedItemsToolStripMenuItem_CheckStateChanged(object sender, EventArgs e)
        {
			mShowUnused = showUnusedItemsToolStripMenuItem.Checked;
			mChecklistMgr.ForceReloadCL();
        }

        /// <summary>
        /// Edits the checklist definitions for tracked tests in general (no specific owner key) and
        /// reloads the current checklist unless the editor is cancelled.
        /// </summary>
        private void mi_DefineChecklist_Click(object sender, EventArgs e)
        {
			ChecklistEditor cle = new ChecklistEditor(mConnMgr, PrimaryKey.EOwner.eTrackedTest, null);
			if (cle.ShowDialog(this) == DialogResult.Cancel)
				return;

			mChecklistMgr.ForceReloadCL();
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// components holds the image lists and context menus created with it in
			// InitializeComponent, so disposing it releases them.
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
		/// Builds the layout from the form's resources and wires the events. Several menu items
		/// share a button's handler: Edit Person, Send Email and Dial reuse the person-panel
		/// handlers, both Schedule Exam and the schedule button call b_EditSchedule_Click, and
		/// Create Exam calls mi_CreateTest_Click. Shown and FormClosing, which start and stop the
		/// polling loops, are also hooked up here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestTracker));
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.toolStrip2 = new System.Windows.Forms.ToolStrip();
			this.b_ClearSearch = new System.Windows.Forms.ToolStripButton();
			this.t_Search = new System.Windows.Forms.ToolStripTextBox();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			this.b_LimitToUser = new System.Windows.Forms.ToolStripButton();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.lv_Tests = new System.Windows.Forms.ListView();
			this.ch_Icon = new System.Windows.Forms.ColumnHeader();
			this.ch_NextDueDate = new System.Windows.Forms.ColumnHeader();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_Ref = new System.Windows.Forms.ColumnHeader();
			this.ch_ScheduleDate = new System.Windows.Forms.ColumnHeader();
			this.ch_Examiner = new System.Windows.Forms.ColumnHeader();
			this.ch_Location = new System.Windows.Forms.ColumnHeader();
			this.ch_Notes = new System.Windows.Forms.ColumnHeader();
			this.ch_Flags = new System.Windows.Forms.ColumnHeader();
			this.ch_User = new System.Windows.Forms.ColumnHeader();
			this.ch_TestType = new System.Windows.Forms.ColumnHeader();
			this.ch_Client = new System.Windows.Forms.ColumnHeader();
			this.ch_Language = new System.Windows.Forms.ColumnHeader();
			this.ch_Status = new System.Windows.Forms.ColumnHeader();
			this.cm_Tests = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mi_EditPerson = new System.Windows.Forms.ToolStripMenuItem();
			this.editRefererenceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_SendEmail = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_Dial = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_ScheduleExam = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_CancelSchedule = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_NotePad = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_FlagsMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_AssignExaminer = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_UnassignExaminer = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_EmailExaminer = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_DialExaminer = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_ViewReport = new System.Windows.Forms.ToolStripMenuItem();
			this.completeExamToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_CreateExam = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_ExamComplete = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_ExamNoShow = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_ExamRefused = new System.Windows.Forms.ToolStripMenuItem();
			this.trackedTestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_CloseTest = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_ReopenTest = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_CancelTest = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_VoidTest = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_AssignToMe = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_AssignToUser = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_Unassign = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_EmailUser = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_DialUser = new System.Windows.Forms.ToolStripMenuItem();
			this.il_Tests = new System.Windows.Forms.ImageList(this.components);
			this.lv_Checklist = new System.Windows.Forms.ListView();
			this.ch_CLIcon = new System.Windows.Forms.ColumnHeader();
			this.ch_CLItem = new System.Windows.Forms.ColumnHeader();
			this.ch_CLDueDate = new System.Windows.Forms.ColumnHeader();
			this.ch_CLComments = new System.Windows.Forms.ColumnHeader();
			this.cm_Checklist = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mi_CLComments = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_CLChangeDueDate = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_CLComplete = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_CLFailed = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_CLCancel = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_CLHold = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_CLUnused = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_CLOpenItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showUnusedItemsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_CLAssign = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_CLUnassign = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_CLAddItem = new System.Windows.Forms.ToolStripMenuItem();
			this.il_Checklist = new System.Windows.Forms.ImageList(this.components);
			this.p_Operations = new System.Windows.Forms.Panel();
			this.b_ExaminerSchedules = new System.Windows.Forms.Button();
			this.b_EditPerson = new System.Windows.Forms.Button();
			this.cb_Email = new System.Windows.Forms.ComboBox();
			this.cb_PhoneNum = new System.Windows.Forms.ComboBox();
			this.l_EmailAddr = new System.Windows.Forms.Label();
			this.l_PhoneNum = new System.Windows.Forms.Label();
			this.b_EmailPerson = new System.Windows.Forms.Button();
			this.b_DialPerson = new System.Windows.Forms.Button();
			this.l_Schedule = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.b_Schedule = new System.Windows.Forms.Button();
			this.p_NoteHist = new System.Windows.Forms.Panel();
			this.b_NoteListFormat = new System.Windows.Forms.Button();
			this.b_ClearNote = new System.Windows.Forms.Button();
			this.b_AddNote = new System.Windows.Forms.Button();
			this.t_NewNote = new System.Windows.Forms.RichTextBox();
			this.pb_Notepad = new System.Windows.Forms.PictureBox();
			this.l_Notes = new System.Windows.Forms.Label();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.trackerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_NewTest = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_EditTest = new System.Windows.Forms.ToolStripMenuItem();
			this.mi_TestDetail = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_Divisions = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			this.mi_DefineChecklist = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.toolStrip2.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.SuspendLayout();
			this.cm_Tests.SuspendLayout();
			this.cm_Checklist.SuspendLayout();
			this.p_Operations.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pb_Notepad)).BeginInit();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
			// 
			// toolStripContainer1.BottomToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.BottomToolStripPanel, "toolStripContainer1.BottomToolStripPanel");
			this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.toolStrip2);
			// 
			// toolStripContainer1.ContentPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainer1);
			this.toolStripContainer1.ContentPanel.Controls.Add(this.p_Operations);
			// 
			// toolStripContainer1.LeftToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.LeftToolStripPanel, "toolStripContainer1.LeftToolStripPanel");
			this.toolStripContainer1.Name = "toolStripContainer1";
			// 
			// toolStripContainer1.RightToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.RightToolStripPanel, "toolStripContainer1.RightToolStripPanel");
			// 
			// toolStripContainer1.TopToolStripPanel
			// 
			resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
			// 
			// toolStrip2
			// 
			resources.ApplyResources(this.toolStrip2, "toolStrip2");
			this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.b_ClearSearch,
            this.t_Search,
            this.toolStripSeparator5,
            this.toolStripLabel1,
            this.b_LimitToUser});
			this.toolStrip2.Name = "toolStrip2";
			// 
			// b_ClearSearch
			// 
			resources.ApplyResources(this.b_ClearSearch, "b_ClearSearch");
			this.b_ClearSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.b_ClearSearch.Name = "b_ClearSearch";
			this.b_ClearSearch.Click += new System.EventHandler(this.b_ClearSearch_Click);
			// 
			// t_Search
			// 
			resources.ApplyResources(this.t_Search, "t_Search");
			this.t_Search.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.t_Search.Name = "t_Search";
			// 
			// toolStripSeparator5
			// 
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			// 
			// toolStripLabel1
			// 
			resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
			this.toolStripLabel1.Name = "toolStripLabel1";
			// 
			// b_LimitToUser
			// 
			resources.ApplyResources(this.b_LimitToUser, "b_LimitToUser");
			this.b_LimitToUser.CheckOnClick = true;
			this.b_LimitToUser.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.b_LimitToUser.Name = "b_LimitToUser";
			this.b_LimitToUser.Click += new System.EventHandler(this.b_LimitToUser_Click);
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
			this.splitContainer1.Panel1.Controls.Add(this.lv_Tests);
			// 
			// splitContainer1.Panel2
			// 
			resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
			this.splitContainer1.Panel2.Controls.Add(this.lv_Checklist);
			// 
			// lv_Tests
			// 
			this.lv_Tests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Icon,
            this.ch_NextDueDate,
            this.ch_Name,
            this.ch_Ref,
            this.ch_ScheduleDate,
            this.ch_Examiner,
            this.ch_Location,
            this.ch_Notes,
            this.ch_Flags,
            this.ch_User,
            this.ch_TestType,
            this.ch_Client,
            this.ch_Language,
            this.ch_Status});
			this.lv_Tests.ContextMenuStrip = this.cm_Tests;
			resources.ApplyResources(this.lv_Tests, "lv_Tests");
			this.lv_Tests.FullRowSelect = true;
			this.lv_Tests.GridLines = true;
			this.lv_Tests.MultiSelect = false;
			this.lv_Tests.Name = "lv_Tests";
			this.lv_Tests.SmallImageList = this.il_Tests;
			this.lv_Tests.UseCompatibleStateImageBehavior = false;
			this.lv_Tests.View = System.Windows.Forms.View.Details;
			this.lv_Tests.SelectedIndexChanged += new System.EventHandler(this.lv_Tests_SelectedIndexChanged);
			this.lv_Tests.DoubleClick += new System.EventHandler(this.lv_Tests_DoubleClick);
			// 
			// ch_Icon
			// 
			resources.ApplyResources(this.ch_Icon, "ch_Icon");
			// 
			// ch_NextDueDate
			// 
			resources.ApplyResources(this.ch_NextDueDate, "ch_NextDueDate");
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// ch_Ref
			// 
			resources.ApplyResources(this.ch_Ref, "ch_Ref");
			// 
			// ch_ScheduleDate
			// 
			resources.ApplyResources(this.ch_ScheduleDate, "ch_ScheduleDate");
			// 
			// ch_Examiner
			// 
			resources.ApplyResources(this.ch_Examiner, "ch_Examiner");
			// 
			// ch_Location
			// 
			resources.ApplyResources(this.ch_Location, "ch_Location");
			// 
			// ch_Notes
			// 
			resources.ApplyResources(this.ch_Notes, "ch_Notes");
			// 
			// ch_Flags
			// 
			resources.ApplyResources(this.ch_Flags, "ch_Flags");
			// 
			// ch_User
			// 
			resources.ApplyResources(this.ch_User, "ch_User");
			// 
			// ch_TestType
			// 
			resources.ApplyResources(this.ch_TestType, "ch_TestType");
			// 
			// ch_Client
			// 
			resources.ApplyResources(this.ch_Client, "ch_Client");
			// 
			// ch_Language
			// 
			resources.ApplyResources(this.ch_Language, "ch_Language");
			// 
			// ch_Status
			// 
			resources.ApplyResources(this.ch_Status, "ch_Status");
			// 
			// cm_Tests
			// 
			this.cm_Tests.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_EditPerson,
            this.editRefererenceToolStripMenuItem,
            this.mi_SendEmail,
            this.mi_Dial,
            this.toolStripMenuItem6,
            this.mi_ScheduleExam,
            this.mi_CancelSchedule,
            this.mi_NotePad,
            this.mi_FlagsMenu,
            this.toolStripMenuItem1,
            this.mi_AssignExaminer,
            this.mi_UnassignExaminer,
            this.mi_EmailExaminer,
            this.mi_DialExaminer,
            this.toolStripMenuItem3,
            this.mi_ViewReport,
            this.completeExamToolStripMenuItem,
            this.trackedTestToolStripMenuItem,
            this.toolStripMenuItem4,
            this.mi_AssignToMe,
            this.mi_AssignToUser,
            this.mi_Unassign,
            this.mi_EmailUser,
            this.mi_DialUser});
			this.cm_Tests.Name = "cm_Tests";
			resources.ApplyResources(this.cm_Tests, "cm_Tests");
			// 
			// mi_EditPerson
			// 
			this.mi_EditPerson.Name = "mi_EditPerson";
			resources.ApplyResources(this.mi_EditPerson, "mi_EditPerson");
			this.mi_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
			// 
			// editRefererenceToolStripMenuItem
			// 
			this.editRefererenceToolStripMenuItem.Name = "editRefererenceToolStripMenuItem";
			resources.ApplyResources(this.editRefererenceToolStripMenuItem, "editRefererenceToolStripMenuItem");
			this.editRefererenceToolStripMenuItem.Click += new System.EventHandler(this.editRefererenceToolStripMenuItem_Click);
			// 
			// mi_SendEmail
			// 
			this.mi_SendEmail.Name = "mi_SendEmail";
			resources.ApplyResources(this.mi_SendEmail, "mi_SendEmail");
			this.mi_SendEmail.Click += new System.EventHandler(this.b_EmailPerson_Click);
			// 
			// mi_Dial
			// 
			this.mi_Dial.Name = "mi_Dial";
			resources.ApplyResources(this.mi_Dial, "mi_Dial");
			this.mi_Dial.Click += new System.EventHandler(this.b_DialPerson_Click);
			// 
			// toolStripMenuItem6
			// 
			this.toolStripMenuItem6.Name = "toolStripMenuItem6";
			resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
			// 
			// mi_ScheduleExam
			// 
			this.mi_ScheduleExam.Name = "mi_ScheduleExam";
			resources.ApplyResources(this.mi_ScheduleExam, "mi_ScheduleExam");
			this.mi_ScheduleExam.Click += new System.EventHandler(this.b_EditSchedule_Click);
			// 
			// mi_CancelSchedule
			// 
			this.mi_CancelSchedule.Name = "mi_CancelSchedule";
			resources.ApplyResources(this.mi_CancelSchedule, "mi_CancelSchedule");
			this.mi_CancelSchedule.Click += new System.EventHandler(this.mi_CancelSchedule_Click);
			// 
			// mi_NotePad
			// 
			this.mi_NotePad.Name = "mi_NotePad";
			resources.ApplyResources(this.mi_NotePad, "mi_NotePad");
			this.mi_NotePad.Click += new System.EventHandler(this.mi_NotePad_Click);
			// 
			// mi_FlagsMenu
			// 
			this.mi_FlagsMenu.Name = "mi_FlagsMenu";
			resources.ApplyResources(this.mi_FlagsMenu, "mi_FlagsMenu");
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// mi_AssignExaminer
			// 
			this.mi_AssignExaminer.Name = "mi_AssignExaminer";
			resources.ApplyResources(this.mi_AssignExaminer, "mi_AssignExaminer");
			this.mi_AssignExaminer.Click += new System.EventHandler(this.mi_AssignExaminer_Click);
			// 
			// mi_UnassignExaminer
			// 
			this.mi_UnassignExaminer.Name = "mi_UnassignExaminer";
			resources.ApplyResources(this.mi_UnassignExaminer, "mi_UnassignExaminer");
			this.mi_UnassignExaminer.Click += new System.EventHandler(this.mi_UnassignExaminer_Click);
			// 
			// mi_EmailExaminer
			// 
			this.mi_EmailExaminer.Name = "mi_EmailExaminer";
			resources.ApplyResources(this.mi_EmailExaminer, "mi_EmailExaminer");
			this.mi_EmailExaminer.Click += new System.EventHandler(this.mi_EmailExaminer_Click);
			// 
			// mi_DialExaminer
			// 
			this.mi_DialExaminer.Name = "mi_DialExaminer";
			resources.ApplyResources(this.mi_DialExaminer, "mi_DialExaminer");
			this.mi_DialExaminer.Click += new System.EventHandler(this.mi_DialExaminer_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			// 
			// mi_ViewReport
			// 
			this.mi_ViewReport.Name = "mi_ViewReport";
			resources.ApplyResources(this.mi_ViewReport, "mi_ViewReport");
			this.mi_ViewReport.Click += new System.EventHandler(this.mi_ViewReport_Click);
			// 
			// completeExamToolStripMenuItem
			// 
			this.completeExamToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_CreateExam,
            this.mi_ExamComplete,
            this.mi_ExamNoShow,
            this.mi_ExamRefused});
			this.completeExamToolStripMenuItem.Name = "completeExamToolStripMenuItem";
			resources.ApplyResources(this.completeExamToolStripMenuItem, "completeExamToolStripMenuItem");
			// 
			// mi_CreateExam
			// 
			this.mi_CreateExam.Name = "mi_CreateExam";
			resources.ApplyResources(this.mi_CreateExam, "mi_CreateExam");
			this.mi_CreateExam.Click += new System.EventHandler(this.mi_CreateTest_Click);
			// 
			// mi_ExamComplete
			// 
			this.mi_ExamComplete.Name = "mi_ExamComplete";
			resources.ApplyResources(this.mi_ExamComplete, "mi_ExamComplete");
			this.mi_ExamComplete.Click += new System.EventHandler(this.mi_ExamComplete_Click);
			// 
			// mi_ExamNoShow
			// 
			this.mi_ExamNoShow.Name = "mi_ExamNoShow";
			resources.ApplyResources(this.mi_ExamNoShow, "mi_ExamNoShow");
			this.mi_ExamNoShow.Click += new System.EventHandler(this.mi_ExamNoShow_Click);
			// 
			// mi_ExamRefused
			// 
			this.mi_ExamRefused.Name = "mi_ExamRefused";
			resources.ApplyResources(this.mi_ExamRefused, "mi_ExamRefused");
			this.mi_ExamRefused.Click += new System.EventHandler(this.mi_ExamRefused_Click);
			// 
			// trackedTestToolStripMenuItem
			// 
			this.trackedTestToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_CloseTest,
            this.mi_ReopenTest,
            this.mi_CancelTest,
            this.mi_VoidTest});
			this.trackedTestToolStripMenuItem.Name = "trackedTestToolStripMenuItem";
			resources.ApplyResources(this.trackedTestToolStripMenuItem, "trackedTestToolStripMenuItem");
			// 
			// mi_CloseTest
			// 
			this.mi_CloseTest.Name = "mi_CloseTest";
			resources.ApplyResources(this.mi_CloseTest, "mi_CloseTest");
			this.mi_CloseTest.Click += new System.EventHandler(this.mi_CloseTest_Click);
			// 
			// mi_ReopenTest
			// 
			this.mi_ReopenTest.Name = "mi_ReopenTest";
			resources.ApplyResources(this.mi_ReopenTest, "mi_ReopenTest");
			this.mi_ReopenTest.Click += new System.EventHandler(this.mi_ReopenTest_Click);
			// 
			// mi_CancelTest
			// 
			this.mi_CancelTest.Name = "mi_CancelTest";
			resources.ApplyResources(this.mi_CancelTest, "mi_CancelTest");
			this.mi_CancelTest.Click += new System.EventHandler(this.mi_CancelTest_Click);
			// 
			// mi_VoidTest
			// 
			this.mi_VoidTest.Name = "mi_VoidTest";
			resources.ApplyResources(this.mi_VoidTest, "mi_VoidTest");
			this.mi_VoidTest.Click += new System.EventHandler(this.mi_VoidTest_Click);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
			// 
			// mi_AssignToMe
			// 
			this.mi_AssignToMe.Name = "mi_AssignToMe";
			resources.ApplyResources(this.mi_AssignToMe, "mi_AssignToMe");
			this.mi_AssignToMe.Click += new System.EventHandler(this.mi_AssignToMe_Click);
			// 
			// mi_AssignToUser
			// 
			this.mi_AssignToUser.Name = "mi_AssignToUser";
			resources.ApplyResources(this.mi_AssignToUser, "mi_AssignToUser");
			this.mi_AssignToUser.Click += new System.EventHandler(this.mi_AssignToUser_Click);
			// 
			// mi_Unassign
			// 
			this.mi_Unassign.Name = "mi_Unassign";
			resources.ApplyResources(this.mi_Unassign, "mi_Unassign");
			this.mi_Unassign.Click += new System.EventHandler(this.mi_Unassign_Click);
			// 
			// mi_EmailUser
			// 
			this.mi_EmailUser.Name = "mi_EmailUser";
			resources.ApplyResources(this.mi_EmailUser, "mi_EmailUser");
			this.mi_EmailUser.Click += new System.EventHandler(this.mi_EmailUser_Click);
			// 
			// mi_DialUser
			// 
			this.mi_DialUser.Name = "mi_DialUser";
			resources.ApplyResources(this.mi_DialUser, "mi_DialUser");
			this.mi_DialUser.Click += new System.EventHandler(this.mi_DialUser_Click);
			// 
			// il_Tests
			// 
			this.il_Tests.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.il_Tests.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Tests.ImageStream")));
			this.il_Tests.TransparentColor = System.Drawing.Color.Transparent;
			this.il_Tests.Images.SetKeyName(0, "alert.png");
			this.il_Tests.Images.SetKeyName(1, "user.png");
			this.il_Tests.Images.SetKeyName(2, "client.png");
			this.il_Tests.Images.SetKeyName(3, "date.png");
			this.il_Tests.Images.SetKeyName(4, "task.png");
			this.il_Tests.Images.SetKeyName(5, "lock.png");
			this.il_Tests.Images.SetKeyName(6, "badging.bmp");
			this.il_Tests.Images.SetKeyName(7, "polygraph16.ico");
			this.il_Tests.Images.SetKeyName(8, "contract16.bmp");
			this.il_Tests.Images.SetKeyName(9, "checklist.png");
			this.il_Tests.Images.SetKeyName(10, "hotlist.png");
			this.il_Tests.Images.SetKeyName(11, "star.png");
			this.il_Tests.Images.SetKeyName(12, "subtract.png");
			this.il_Tests.Images.SetKeyName(13, "polymain-grey.JPG");
			// 
			// lv_Checklist
			// 
			this.lv_Checklist.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_CLIcon,
            this.ch_CLItem,
            this.ch_CLDueDate,
            this.ch_CLComments});
			this.lv_Checklist.ContextMenuStrip = this.cm_Checklist;
			resources.ApplyResources(this.lv_Checklist, "lv_Checklist");
			this.lv_Checklist.FullRowSelect = true;
			this.lv_Checklist.MultiSelect = false;
			this.lv_Checklist.Name = "lv_Checklist";
			this.lv_Checklist.ShowItemToolTips = true;
			this.lv_Checklist.SmallImageList = this.il_Checklist;
			this.lv_Checklist.UseCompatibleStateImageBehavior = false;
			this.lv_Checklist.View = System.Windows.Forms.View.Details;
			this.lv_Checklist.SelectedIndexChanged += new System.EventHandler(this.lv_Checklist_SelectedIndexChanged);
			// 
			// ch_CLIcon
			// 
			resources.ApplyResources(this.ch_CLIcon, "ch_CLIcon");
			// 
			// ch_CLItem
			// 
			resources.ApplyResources(this.ch_CLItem, "ch_CLItem");
			// 
			// ch_CLDueDate
			// 
			resources.ApplyResources(this.ch_CLDueDate, "ch_CLDueDate");
			// 
			// ch_CLComments
			// 
			resources.ApplyResources(this.ch_CLComments, "ch_CLComments");
			// 
			// cm_Checklist
			// 
			this.cm_Checklist.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_CLComments,
            this.mi_CLChangeDueDate,
            this.toolStripSeparator1,
            this.mi_CLComplete,
            this.mi_CLFailed,
            this.mi_CLCancel,
            this.mi_CLHold,
            this.mi_CLUnused,
            this.mi_CLOpenItem,
            this.showUnusedItemsToolStripMenuItem,
            this.toolStripMenuItem2,
            this.mi_CLAssign,
            this.mi_CLUnassign,
            this.toolStripMenuItem7,
            this.mi_CLAddItem});
			this.cm_Checklist.Name = "cm_Checklist";
			resources.ApplyResources(this.cm_Checklist, "cm_Checklist");
			// 
			// mi_CLComments
			// 
			this.mi_CLComments.Name = "mi_CLComments";
			resources.ApplyResources(this.mi_CLComments, "mi_CLComments");
			this.mi_CLComments.Click += new System.EventHandler(this.mi_CLComments_Click);
			// 
			// mi_CLChangeDueDate
			// 
			this.mi_CLChangeDueDate.Name = "mi_CLChangeDueDate";
			resources.ApplyResources(this.mi_CLChangeDueDate, "mi_CLChangeDueDate");
			this.mi_CLChangeDueDate.Click += new System.EventHandler(this.mi_CLChangeDueDate_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// mi_CLComplete
			// 
			this.mi_CLComplete.Name = "mi_CLComplete";
			resources.ApplyResources(this.mi_CLComplete, "mi_CLComplete");
			this.mi_CLComplete.Click += new System.EventHandler(this.mi_CLComplete_Click);
			// 
			// mi_CLFailed
			// 
			this.mi_CLFailed.Name = "mi_CLFailed";
			resources.ApplyResources(this.mi_CLFailed, "mi_CLFailed");
			this.mi_CLFailed.Click += new System.EventHandler(this.mi_CLFailed_Click);
			// 
			// mi_CLCancel
			// 
			this.mi_CLCancel.Name = "mi_CLCancel";
			resources.ApplyResources(this.mi_CLCancel, "mi_CLCancel");
			this.mi_CLCancel.Click += new System.EventHandler(this.mi_CLCancel_Click);
			// 
			// mi_CLHold
			// 
			this.mi_CLHold.Name = "mi_CLHold";
			resources.ApplyResources(this.mi_CLHold, "mi_CLHold");
			this.mi_CLHold.Click += new System.EventHandler(this.mi_CLHold_Click);
			// 
			// mi_CLUnused
			// 
			this.mi_CLUnused.Name = "mi_CLUnused";
			resources.ApplyResources(this.mi_CLUnused, "mi_CLUnused");
			this.mi_CLUnused.Click += new System.EventHandler(this.mi_CLUnused_Click);
			// 
			// mi_CLOpenItem
			// 
			this.mi_CLOpenItem.Name = "mi_CLOpenItem";
			resources.ApplyResources(this.mi_CLOpenItem, "mi_CLOpenItem");
			this.mi_CLOpenItem.Click += new System.EventHandler(this.mi_CLOpenItem_Click);
			// 
			// showUnusedItemsToolStripMenuItem
			// 
			this.showUnusedItemsToolStripMenuItem.CheckOnClick = true;
			this.showUnusedItemsToolStripMenuItem.Name = "showUnusedItemsToolStripMenuItem";
			resources.ApplyResources(this.showUnusedItemsToolStripMenuItem, "showUnusedItemsToolStripMenuItem");
			this.showUnusedItemsToolStripMenuItem.CheckStateChanged += new System.EventHandler(this.showUnusedItemsToolStripMenuItem_CheckStateChanged);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// mi_CLAssign
			// 
			this.mi_CLAssign.Name = "mi_CLAssign";
			resources.ApplyResources(this.mi_CLAssign, "mi_CLAssign");
			this.mi_CLAssign.Click += new System.EventHandler(this.mi_CLAssign_Click);
			// 
			// mi_CLUnassign
			// 
			this.mi_CLUnassign.Name = "mi_CLUnassign";
			resources.ApplyResources(this.mi_CLUnassign, "mi_CLUnassign");
			this.mi_CLUnassign.Click += new System.EventHandler(this.mi_CLUnassign_Click);
			// 
			// toolStripMenuItem7
			// 
			this.toolStripMenuItem7.Name = "toolStripMenuItem7";
			resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
			// 
			// mi_CLAddItem
			// 
			this.mi_CLAddItem.Name = "mi_CLAddItem";
			resources.ApplyResources(this.mi_CLAddItem, "mi_CLAddItem");
			this.mi_CLAddItem.Click += new System.EventHandler(this.mi_CLAddItem_Click);
			// 
			// il_Checklist
			// 
			this.il_Checklist.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.il_Checklist.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("il_Checklist.ImageStream")));
			this.il_Checklist.TransparentColor = System.Drawing.Color.Transparent;
			this.il_Checklist.Images.SetKeyName(0, "user.png");
			this.il_Checklist.Images.SetKeyName(1, "confirm.png");
			this.il_Checklist.Images.SetKeyName(2, "delete.png");
			this.il_Checklist.Images.SetKeyName(3, "subtract.png");
			this.il_Checklist.Images.SetKeyName(4, "checklist.png");
			this.il_Checklist.Images.SetKeyName(5, "task.png");
			this.il_Checklist.Images.SetKeyName(6, "date.png");
			this.il_Checklist.Images.SetKeyName(7, "alert.png");
			this.il_Checklist.Images.SetKeyName(8, "inconclusive.bmp");
			// 
			// p_Operations
			// 
			resources.ApplyResources(this.p_Operations, "p_Operations");
			this.p_Operations.Controls.Add(this.b_ExaminerSchedules);
			this.p_Operations.Controls.Add(this.b_EditPerson);
			this.p_Operations.Controls.Add(this.cb_Email);
			this.p_Operations.Controls.Add(this.cb_PhoneNum);
			this.p_Operations.Controls.Add(this.l_EmailAddr);
			this.p_Operations.Controls.Add(this.l_PhoneNum);
			this.p_Operations.Controls.Add(this.b_EmailPerson);
			this.p_Operations.Controls.Add(this.b_DialPerson);
			this.p_Operations.Controls.Add(this.l_Schedule);
			this.p_Operations.Controls.Add(this.label2);
			this.p_Operations.Controls.Add(this.b_Schedule);
			this.p_Operations.Controls.Add(this.p_NoteHist);
			this.p_Operations.Controls.Add(this.b_NoteListFormat);
			this.p_Operations.Controls.Add(this.b_ClearNote);
			this.p_Operations.Controls.Add(this.b_AddNote);
			this.p_Operations.Controls.Add(this.t_NewNote);
			this.p_Operations.Controls.Add(this.pb_Notepad);
			this.p_Operations.Controls.Add(this.l_Notes);
			this.p_Operations.Name = "p_Operations";
			// 
			// b_ExaminerSchedules
			// 
			resources.ApplyResources(this.b_ExaminerSchedules, "b_ExaminerSchedules");
			this.b_ExaminerSchedules.Name = "b_ExaminerSchedules";
			this.b_ExaminerSchedules.UseVisualStyleBackColor = true;
			this.b_ExaminerSchedules.Click += new System.EventHandler(this.b_ExaminerSchedules_Click);
			// 
			// b_EditPerson
			// 
			resources.ApplyResources(this.b_EditPerson, "b_EditPerson");
			this.b_EditPerson.Name = "b_EditPerson";
			this.b_EditPerson.UseVisualStyleBackColor = true;
			this.b_EditPerson.Click += new System.EventHandler(this.b_EditPerson_Click);
			// 
			// cb_Email
			// 
			resources.ApplyResources(this.cb_Email, "cb_Email");
			this.cb_Email.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Email.FormattingEnabled = true;
			this.cb_Email.Name = "cb_Email";
			// 
			// cb_PhoneNum
			// 
			resources.ApplyResources(this.cb_PhoneNum, "cb_PhoneNum");
			this.cb_PhoneNum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_PhoneNum.FormattingEnabled = true;
			this.cb_PhoneNum.Name = "cb_PhoneNum";
			// 
			// l_EmailAddr
			// 
			resources.ApplyResources(this.l_EmailAddr, "l_EmailAddr");
			this.l_EmailAddr.Name = "l_EmailAddr";
			// 
			// l_PhoneNum
			// 
			resources.ApplyResources(this.l_PhoneNum, "l_PhoneNum");
			this.l_PhoneNum.Name = "l_PhoneNum";
			// 
			// b_EmailPerson
			// 
			resources.ApplyResources(this.b_EmailPerson, "b_EmailPerson");
			this.b_EmailPerson.Name = "b_EmailPerson";
			this.b_EmailPerson.UseVisualStyleBackColor = true;
			this.b_EmailPerson.Click += new System.EventHandler(this.b_EmailPerson_Click);
			// 
			// b_DialPerson
			// 
			resources.ApplyResources(this.b_DialPerson, "b_DialPerson");
			this.b_DialPerson.Name = "b_DialPerson";
			this.b_DialPerson.UseVisualStyleBackColor = true;
			this.b_DialPerson.Click += new System.EventHandler(this.b_DialPerson_Click);
			// 
			// l_Schedule
			// 
			resources.ApplyResources(this.l_Schedule, "l_Schedule");
			this.l_Schedule.Name = "l_Schedule";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BackColor = System.Drawing.Color.FromArgb(0, 64, 64);
			this.label2.ForeColor = System.Drawing.Color.White;
			this.label2.Name = "label2";
			// 
			// b_Schedule
			// 
			resources.ApplyResources(this.b_Schedule, "b_Schedule");
			this.b_Schedule.Name = "b_Schedule";
			this.b_Schedule.UseVisualStyleBackColor = true;
			this.b_Schedule.Click += new System.EventHandler(this.b_EditSchedule_Click);
			// 
			// p_NoteHist
			// 
			resources.ApplyResources(this.p_NoteHist, "p_NoteHist");
			this.p_NoteHist.BackColor = System.Drawing.Color.FromArgb(232, 248, 255);
			this.p_NoteHist.Name = "p_NoteHist";
			// 
			// b_NoteListFormat
			// 
			resources.ApplyResources(this.b_NoteListFormat, "b_NoteListFormat");
			this.b_NoteListFormat.Name = "b_NoteListFormat";
			this.b_NoteListFormat.UseVisualStyleBackColor = true;
			this.b_NoteListFormat.Click += new System.EventHandler(this.b_NoteListFormat_Click);
			// 
			// b_ClearNote
			// 
			resources.ApplyResources(this.b_ClearNote, "b_ClearNote");
			this.b_ClearNote.Name = "b_ClearNote";
			this.b_ClearNote.UseVisualStyleBackColor = true;
			// 
			// b_AddNote
			// 
			resources.ApplyResources(this.b_AddNote, "b_AddNote");
			this.b_AddNote.Name = "b_AddNote";
			this.b_AddNote.UseVisualStyleBackColor = true;
			// 
			// t_NewNote
			// 
			resources.ApplyResources(this.t_NewNote, "t_NewNote");
			this.t_NewNote.AcceptsTab = true;
			this.t_NewNote.Name = "t_NewNote";
			// 
			// pb_Notepad
			// 
			resources.ApplyResources(this.pb_Notepad, "pb_Notepad");
			this.pb_Notepad.BackColor = System.Drawing.Color.Navy;
			this.pb_Notepad.Name = "pb_Notepad";
			this.pb_Notepad.TabStop = false;
			this.pb_Notepad.DoubleClick += new System.EventHandler(this.pb_Notepad_DoubleClick);
			// 
			// l_Notes
			// 
			resources.ApplyResources(this.l_Notes, "l_Notes");
			this.l_Notes.BackColor = System.Drawing.Color.Navy;
			this.l_Notes.ForeColor = System.Drawing.Color.White;
			this.l_Notes.Name = "l_Notes";
			// 
			// menuStrip1
			// 
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.trackerToolStripMenuItem});
			this.menuStrip1.Name = "menuStrip1";
			// 
			// trackerToolStripMenuItem
			// 
			this.trackerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_NewTest,
            this.mi_EditTest,
            this.mi_TestDetail,
            this.toolStripMenuItem8,
            this.mi_Divisions,
            this.toolStripMenuItem5,
            this.mi_DefineChecklist});
			resources.ApplyResources(this.trackerToolStripMenuItem, "trackerToolStripMenuItem");
			this.trackerToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Replace;
			this.trackerToolStripMenuItem.MergeIndex = 47;
			this.trackerToolStripMenuItem.Name = "trackerToolStripMenuItem";
			// 
			// mi_NewTest
			// 
			this.mi_NewTest.Name = "mi_NewTest";
			resources.ApplyResources(this.mi_NewTest, "mi_NewTest");
			this.mi_NewTest.Click += new System.EventHandler(this.mi_NewTest_Click);
			// 
			// mi_EditTest
			// 
			this.mi_EditTest.Name = "mi_EditTest";
			resources.ApplyResources(this.mi_EditTest, "mi_EditTest");
			this.mi_EditTest.Click += new System.EventHandler(this.mi_EditTest_Click);
			// 
			// mi_TestDetail
			// 
			this.mi_TestDetail.Name = "mi_TestDetail";
			resources.ApplyResources(this.mi_TestDetail, "mi_TestDetail");
			this.mi_TestDetail.Click += new System.EventHandler(this.mi_TestDetail_Click);
			// 
			// toolStripMenuItem8
			// 
			this.toolStripMenuItem8.Name = "toolStripMenuItem8";
			resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");
			// 
			// mi_Divisions
			// 
			this.mi_Divisions.Name = "mi_Divisions";
			resources.ApplyResources(this.mi_Divisions, "mi_Divisions");
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
			// 
			// mi_DefineChecklist
			// 
			this.mi_DefineChecklist.Name = "mi_DefineChecklist";
			resources.ApplyResources(this.mi_DefineChecklist, "mi_DefineChecklist");
			this.mi_DefineChecklist.Click += new System.EventHandler(this.mi_DefineChecklist_Click);
			// 
			// TestTracker
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.toolStripContainer1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "TestTracker";
			this.ShowInTaskbar = false;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TestTracker_FormClosing);
			this.Shown += new System.EventHandler(this.TestTracker_Shown);
			this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.cm_Tests.ResumeLayout(false);
			this.cm_Checklist.ResumeLayout(false);
			this.p_Operations.ResumeLayout(false);
			this.p_Operations.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pb_Notepad)).EndInit();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
