/*
 * Runs a step-by-step exam checklist on a toolstrip during a polygraph test. ExamAssistant builds
 * an ordered list of ExamAssistantItem subclasses according to the user's permissions and whether
 * a test item exists. CheckItems then walks that list and shows the first unfinished item's text
 * and help in the l_AsstText label. The b_AsstComplete button marks that item done by hand, and
 * b_AsstList opens a dialog of every item's state. The active flag is static, so it carries over
 * to the next assistant created, and items read the test and schedule through their owning
 * assistant.
 */
using System;
using System.Data;
using Syncfusion.Windows.Forms.Tools;
using System.Collections.Generic;
using System.Windows.Forms;
using HQ.Polygraphs;

namespace HQ
{
	public class ExamAssistant : IDisposable
	{
		//	Exam assistant from v2.4.4
		static protected bool sAssistantActive;

		protected ConnMgr mConnMgr;
		protected ToolStrip mToolStrip;
		protected ExamAssistantItem mActiveItem;
		protected List<ExamAssistantItem> mItems;
		protected PrimaryKey mExaminerKey;

		public ConnMgr ConnMgr
		{
			get { return mConnMgr; }
		}

		public PolygraphDetail.TestItem TestItem { get; private set; }
		public ScheduledPolygraph SchPoly { get; private set; }
		public DynamicChecklistMgr ChecklistMgr { get; private set; }


		public ExamAssistant(ConnMgr inConnMgr, PolygraphDetail.TestItem inTestItem, ScheduledPolygraph inSchPoly, ToolStrip inToolStrip, PrimaryKey inExaminerKey)
		{
			mConnMgr = inConnMgr;
			mExaminerKey = inExaminerKey;
			mToolStrip = inToolStrip;

			TestItem = inTestItem;
			SchPoly = inSchPoly ?? inTestItem.ScheduledPolygraph; // NOTE: particularly for checklist items. TestItem doesn't actually have FK or reference to ScheduledPolygraph.

			// The toolstrip must hold items named b_AsstComplete, b_AsstList and l_AsstText; a
			// missing name makes the string indexer return null, and these lines then throw.
			mToolStrip.Items["b_AsstComplete"].Enabled = true;

			// Dispose removes these handlers; until then, this assistant keeps answering clicks
			// alongside any later assistant on the same toolstrip.
			mToolStrip.Items["b_AsstList"].Click += ShowList;
			mToolStrip.Items["b_AsstComplete"].Click += CompleteItem;

			if (sAssistantActive)
			{
				ActivateAssistant();
			}
			else
			{
				DeactivateAssistant();
			}
		}

		/// <summary>
		/// Rebuilds the item list from scratch on every call, so earlier manual completions are
		/// discarded.
		/// </summary>
		public void ActivateAssistant()
		{
			sAssistantActive = true;

			mToolStrip.Items["b_AsstList"].Enabled = true;

			CreateItems();
			CheckItems();
		}

		public void DeactivateAssistant()
		{
			sAssistantActive = false;

			mToolStrip.Items["b_AsstList"].Enabled = false;

			// The item list is left in place; only the list button and the label show the inactive
			// state.
			mToolStrip.Items["l_AsstText"].Text = "<<Inactive>>";
		}

		public void SetChecklist(DynamicChecklistMgr cm)
		{
			ChecklistMgr = cm;
		}

		void ShowList(object sender, EventArgs e)
		{
			PKListDialog form = new PKListDialog("Exam Assistant", "", false, false);
			form.AddColumn("Item", 300);
			form.AddColumn("Time", 100);

			foreach (ExamAssistantItem item in mItems)
			{
				// Complete items show their HH:mm time; the rest show the state name, such as
				// "Incomplete" or "Manual".
				string texttime = item.State.ToString();
				if (item.State == ExamAssistantItem.EState.Complete)
				{
					if (item.CompletionDate.HasValue)
						texttime = item.CompletionDate.Value.ToString("HH:mm");
				}
				string[] row = new string[] { item.Text, texttime };
				form.AddRow(new PKListItem(row));
			}
			form.ShowDialog();
			form.Dispose();
		}

		void CompleteItem(object sender, EventArgs e)
		{
			// While inactive, the first press only activates the assistant; a later press
			// completes the current item.
			if (!sAssistantActive)
			{
				ActivateAssistant();
				return;
			}

			if (mActiveItem == null)
				return;
			// ForceComplete sets the Manual state, so the next Complete() call returns true
			// without consulting the item's own check.
			mActiveItem.ForceComplete(true);
			CheckItems();

		}

		public void CheckItems()
		{
			if (mItems == null)
				return;
			try
			{
				// Complete() is called on every item, even after the active one is found, so each
				// item refreshes its state and date. The active item is the first one not done;
				// with items [done, not done, not done], the second is shown.
				mActiveItem = null;
				foreach (ExamAssistantItem item in mItems)
				{
					if (!item.Complete())
					{
						if (mActiveItem == null)
							mActiveItem = item;
					}
				}

				if (mActiveItem == null)
				{
					// Find UI element and disable it
					var element = mToolStrip.Items["b_AsstComplete"];
					if (element != null)
						element.Enabled = false;
					// Find UI element and set its text
					element = mToolStrip.Items["l_AsstText"];
					if (element != null)
					{
						element.Text = PolygraphsLocalization.s_EAComplete;
						element.ToolTipText = PolygraphsLocalization.s_EATTComplete;
					}
				}
				else
				{
					// Find UI element and enable it
					var element = mToolStrip.Items["b_AsstComplete"];
					if (element != null)
						element.Enabled = true;
					// Find UI element and set its text
					element = mToolStrip.Items["l_AsstText"];
					if (element != null)
						element.Text = mActiveItem.Text;
					// Find UI element and set its tooltip
					element = mToolStrip.Items["l_AsstText"];
					if (element != null)
						element.ToolTipText = mActiveItem.Help;
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed, and the toolstrip keeps whatever it showed
				// before.
				MainForm.AppLogger?.Error(ex, "Error while checking Exam Assistant items", null);
				return;
			}

		}

		private PrimaryKey ExaminerKey
		{
			get
			{
				// Cached after the first successful lookup. Zero or several active examiner rows
				// for the current user give null, which isn't cached, so the query runs again on
				// the next read.
				if (mExaminerKey != null)
					return mExaminerKey;

				string query = "SELECT PK_Index FROM testexaminers WHERE FK_Users=@FK_Users AND Active=@Active";
				Query q = new Query(mConnMgr, query, "testexaminers", false); //4.0.5 false parameter
				q.AddInputParameter("@FK_Users", mConnMgr.UserKey);
				q.AddInputParameter("@Active", true);
				DataTable table = q.Run();
				q.Close();

				if (table.Rows.Count != 1)
					return null;

				mExaminerKey = new PrimaryKey(table.Rows[0], PrimaryKey.EOwner.eUnknown);
				return mExaminerKey;
			}
		}

		private void CreateItems()
		{
			mItems = new List<ExamAssistantItem>();

			ExamAssistantItem t;
			string l;
			string h;
			// True when the user lacks the examiner permission, or when the test has an examiner
			// key that differs from this user's. A user holding the permission who is the test's
			// own examiner gets false.
			bool is_examiner = (!mConnMgr.CheckPermission(Permissions.kPolygraphExaminer)) ||
				((TestItem?.ExaminerKey != null) && (TestItem.ExaminerKey != ExaminerKey));

			l = PolygraphsLocalization.s_EAVerifyLoc;
			h = PolygraphsLocalization.s_EATTVerifyLoc;
			t = new ExamAssistantItem_Location(this, l, h);
			mItems.Add(t);

			l = PolygraphsLocalization.s_EAPerson;
			h = PolygraphsLocalization.s_EATTPerson;
			t = new ExamAssistantItem_Person(this, l, h);
			mItems.Add(t);

			//Reloaded questionnaire scenario
			if (is_examiner || TestItem == null)
			{
				l = PolygraphsLocalization.s_EAKiosk;
				h = PolygraphsLocalization.s_EATTKiosk;
				t = new ExamAssistantItem_Questionnaire(this, l, h, Tests.ELockStatus.eLoggedIn);
				mItems.Add(t);
				var t_kioskverify = t;

				l = PolygraphsLocalization.s_EAQInProgress;
				h = PolygraphsLocalization.s_EATTQInProgress;
				t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.eLoggedIn, false);
				mItems.Add(t);
				// The in-progress check can't finish until the kiosk questionnaire item has
				// finished.
				t.AddDepItem(t_kioskverify);

				l = PolygraphsLocalization.s_EACreateExam;
				h = PolygraphsLocalization.s_EATTCreateExam;
				t = new ExamAssistantItem_RealExam(this, l, h);
				mItems.Add(t);
			}

			// Without a test item the list ends here, before even the reviewer steps are appended.
			if (TestItem == null)
				return;

			l = PolygraphsLocalization.s_EAVerifyLogout; ;
			h = PolygraphsLocalization.s_EATTVerifyLogout;
			t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.eLoggedIn, false);
			mItems.Add(t);

			if (is_examiner)
			{
				l = PolygraphsLocalization.s_EACheckIn;
				h = PolygraphsLocalization.s_EATTCheckIn;
				t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.eCheckedIn, true);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EAReadRF;
				h = PolygraphsLocalization.s_EATTReadRF;
				t = new ExamAssistantItem_Manual(this, l, h, Tests.ELockStatus.eInProgress);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EASignRF;
				h = PolygraphsLocalization.s_EATTSignRF;
				t = new ExamAssistantItem_Receivable(this, l, h, new PrimaryKey[] { new PrimaryKey(127), new PrimaryKey(128), new PrimaryKey(129) });
				mItems.Add(t);

				l = PolygraphsLocalization.s_EAReady;
				h = PolygraphsLocalization.s_EATTReady;
				t = new ExamAssistantItem_Manual(this, l, h, Tests.ELockStatus.eInProgress);
				mItems.Add(t);
			}
			else
			{
				// The lobby step is added only when the test has no examiner or one other than
				// this user.
				if (TestItem.ExaminerKey == null || TestItem.ExaminerKey != ExaminerKey)
				{
					l = PolygraphsLocalization.s_EALobby;
					h = PolygraphsLocalization.s_EATTLobby;
					t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.eCheckedIn, true);
					mItems.Add(t);
				}

				l = PolygraphsLocalization.s_EAStartRec;
				h = PolygraphsLocalization.s_EATTStartRec;
				t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.eVideoRecording, true);
				mItems.Add(t);


				l = PolygraphsLocalization.s_EAVerifyExaminee;
				h = PolygraphsLocalization.s_EATTVerifyExaminee;
				t = new ExamAssistantItem_Manual(this, l, h, Tests.ELockStatus.eInProgress);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EAQOnly;
				h = PolygraphsLocalization.s_EAQOnly;
				t = new ExamAssistantItem_Questionnaire(this, l, h, Tests.ELockStatus.eInProgress);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EACheckIn;
				h = PolygraphsLocalization.s_EATTCheckIn;
				t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.eCheckedIn, true);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EAReadRF;
				h = PolygraphsLocalization.s_EATTReadRF;
				t = new ExamAssistantItem_Manual(this, l, h, Tests.ELockStatus.eInProgress);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EAChecklist;
				h = PolygraphsLocalization.s_EATTChecklist;
				t = new ExamAssistantItem_Checklist(this, l, h);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EASignRF1;
				h = PolygraphsLocalization.s_EATTSignRF1;
				t = new ExamAssistantItem_Receivable(this, l, h, new PrimaryKey[] { new PrimaryKey(128), new PrimaryKey(129) });// only examinee and witness
				mItems.Add(t);
				var t_receivables = t;

				l = PolygraphsLocalization.s_EAQExaminer;
				h = PolygraphsLocalization.s_EATTQExaminer;
				t = new ExamAssistantItem_Questionnaire(this, l, h, Tests.ELockStatus.eInProgress);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EAPrepare;
				h = PolygraphsLocalization.s_EATTPrepare;
				t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.eInProgress, true);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EAPretest;
				h = PolygraphsLocalization.s_EATTPretest;
				t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.ePretestComplete, true);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EAEquip;
				h = PolygraphsLocalization.s_EATTEquip;
				t = new ExamAssistantItem_Manual(this, l, h, Tests.ELockStatus.eExamStarted);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EARunExam;
				h = PolygraphsLocalization.s_EATTRunExam;
				t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.eExamComplete, true);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EAPostTest;
				h = PolygraphsLocalization.s_EATTPostTest;
				t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.ePostTestComplete, true);
				mItems.Add(t);

				l = PolygraphsLocalization.s_EASignRF2;
				h = PolygraphsLocalization.s_EATTSignRF2;
				t = new ExamAssistantItem_Receivable(this, l, h, new PrimaryKey[] { new PrimaryKey(128) }); // only examinee
				mItems.Add(t);
				// This signing step can't finish until the earlier receivable step has finished.
				t.AddDepItem(t_receivables);

				l = PolygraphsLocalization.s_EAExit;
				h = PolygraphsLocalization.s_EATTExit;
				t = new ExamAssistantItem_Manual(this, l, h, Tests.ELockStatus.eComplete);
				mItems.Add(t);
				var t_complete = t;

				l = PolygraphsLocalization.s_EAStopRec;
				h = PolygraphsLocalization.s_EATTStopRec;
				t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.eVideoRecording, false);
				mItems.Add(t);
				// Stopping the recording waits on the exit step.
				t.AddDepItem(t_complete);

				l = PolygraphsLocalization.s_EAFinalize;
				h = PolygraphsLocalization.s_EATTFinalize;
				t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.eComplete, true);
				mItems.Add(t);
			}

			// Reviewer steps are appended after either branch, and the wait step gates the review
			// step.
			if (mConnMgr.CheckPermission(Permissions.kPolygraphReviewer))
			{
				l = PolygraphsLocalization.s_EAWait;
				h = PolygraphsLocalization.s_EATTWait;
				t = new ExamAssistantItem_LockStatus(this, l, h, Tests.ELockStatus.eComplete, true);
				mItems.Add(t);
				var t_complete = t;

				l = PolygraphsLocalization.s_EAQC;
				h = PolygraphsLocalization.s_EATTQC;
				t = new ExamAssistantItem_Reviewed(this, l, h);
				mItems.Add(t);
				t.AddDepItem(t_complete);
			}
		}

		public void Dispose()
		{
			// The static active flag isn't touched, so the next assistant inherits it. The label
			// goes back to its default text and tooltip.
			if (mToolStrip == null || mToolStrip.IsDisposed)
				return;

			var element = mToolStrip.Items["b_AsstList"];
			if (element != null)
				element.Click -= ShowList;

			element = mToolStrip.Items["b_AsstComplete"];
			if (element != null)
				element.Click -= CompleteItem;

			element.Enabled = false;

			element = mToolStrip.Items["l_AsstText"];
			if (element != null)
			{
				element.Text = PolygraphsLocalization.s_EA;
				element.ToolTipText = PolygraphsLocalization.s_EATT;
			}
		}
	}

	/// <summary>
	/// Base for checklist steps. Subclasses supply CheckCompletion, and Complete() combines it with
	/// manual overrides and dependency gating.
	/// </summary>
	public abstract class ExamAssistantItem
	{
		//-----------------------------------------
		//	Public Definitions
		//-----------------------------------------

		public enum EState
		{
			/// <summary>
			/// Order matters: Complete() uses &lt; and &gt;= against Complete, so Complete, Manual
			/// and NotApplicable all count as done.
			/// </summary>
			Incomplete,
			Complete,
			Manual,
			NotApplicable
		}

		//-----------------------------------------
		//	Private Members
		//-----------------------------------------

		protected ExamAssistant mAssistant;
		public EState State { get; private set; }
		public DateTime? CompletionDate { get; protected set; }
		public string Text { get; private set; }
		public string Help { get; private set; }

		//-----------------------------------------
		//	Constructor
		//-----------------------------------------

		protected ExamAssistantItem(ExamAssistant inAssistant, string inText, string inHelp)
		{
			mAssistant = inAssistant;
			Text = inText;
			Help = inHelp;
		}

		//-----------------------------------------
		//	Accessors
		//-----------------------------------------

		protected PolygraphDetail.TestItem TestItem
		{
			get { return mAssistant.TestItem; }
		}

		protected ScheduledPolygraph SchPoly
		{
			get { return mAssistant.SchPoly; }
		}

		//----------------------------------
		//	Dependent Items
		//----------------------------------

		private List<ExamAssistantItem> mDepItems;

		public void AddDepItem(ExamAssistantItem inItem)
		{
			if (mDepItems == null)
				mDepItems = new List<ExamAssistantItem>();

			mDepItems.Add(inItem);
		}

		//-----------------------------------------
		//	Completion
		//-----------------------------------------

		public virtual void ForceComplete(bool inComplete)
		{
			// true sets Manual and stamps the current time; false resets to Incomplete and clears
			// the date.
			State = inComplete ? EState.Manual : EState.Incomplete;
			CompletionDate = (State == EState.Incomplete) ? null : (DateTime?)System.DateTime.Now;
		}

		public virtual bool Complete()
		{
			// Manual is sticky: CheckCompletion isn't consulted until ForceComplete(false) resets
			// the item.
			if (State != EState.Manual)
			{
				if (mDepItems != null)
				{
					// An unfinished dependency makes this item report incomplete without calling
					// CheckCompletion and without changing its stored state. Dependencies use
					// their last evaluated state; in CheckItems they sit earlier in the list, so
					// they are already fresh.
					foreach (ExamAssistantItem d in mDepItems)
						if (d.State < EState.Complete)
							return false;
				}

				EState oldstate = CheckCompletion();
				// oldstate holds the newly computed state. The date changes only when the state
				// changes: a move to Incomplete clears it, and a move to any other state stamps
				// the current time. If Incomplete becomes Complete, the date is set; if it is
				// Complete again next time, that date is kept.
				CompletionDate = (oldstate != State) ? ((oldstate == EState.Incomplete) ? null : (DateTime?)System.DateTime.Now) : CompletionDate;
				State = oldstate;
			}

			return State >= EState.Complete;
		}

		/// <summary>
		/// Each subclass decides its own state from the test and schedule data.
		/// </summary>
		protected abstract EState CheckCompletion();
	}
}
