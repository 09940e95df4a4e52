/*
 * Handlers on the polygraph window that keep the tests list in step with the checked locations and
 * drive each test through its stages: scheduling, editing the person, check-in, preparation,
 * pretest, exam and posttest windows, finalizing and completing review. Most actions start from
 * SelectedTestItem or SelectedScheduledPoly, which read the first selected row. They end by
 * refreshing that row through UpdateItems and then the assistant panel through UpdateAssistant.
 * Writes to testseries go through NonQuery, with the row's key bound to PK.WhereClause. The
 * pretest, exam and posttest windows are stored on the test item, and none of the three opens here
 * while another of them is set.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using static HQ.Badges;
using HQ.Accounting;
using HQ.ActionSys;
using HQ.Polygraphs;
using static HQ.Tests;
using PK = HQ.PrimaryKey;

namespace HQ
{
	public partial class PolygraphWindow : Form
	{
		/// <summary>
		/// Checking a location adds its known test items and scheduled polygraphs to lv_Tests,
		/// subject to the void and inactive filters; unchecking removes every row at that location.
		/// BeginUpdate is called lazily on the first change, and frozen records that EndUpdate is
		/// then owed at the end, so a click that changes nothing never freezes the list.
		/// </summary>
		private void lv_Locations_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			bool			frozen = false;

			if (e.Item.Checked)
			{
				foreach (PolygraphDetail.TestItem lvi in mKnownTestItems)
				{
					if (lvi.LocationKey == ((LocStats) e.Item).Key)
					{
						bool	inc = true;

						// Voided tests show only with mi_ShowVoids checked, and review-complete
						// tests only with c_Inactive checked; because of the else-if, an item
						// already hidden as voided is not tested again.
						if (!mi_ShowVoids.Checked && lvi.Status.HasFlag(ELockStatus.eVoided))
						{
							inc = false;
						}
						else if (!c_Inactive.Checked && lvi.ReviewComplete)
						{
							inc = false;
						}
						if (inc)
						{
							if (!frozen)
							{
								lv_Tests.BeginUpdate();
								frozen = true;
							}
							// The Contains check keeps an item that is already listed from being
							// added twice.
							if (!lv_Tests.Items.Contains(lvi))
							{
								lv_Tests.Items.Add(lvi);
							}
						}
					}
				}
				foreach (ScheduledPolygraph lvi in mKnownScheduledPolys)
				{
					if (lvi.LocationKey == ((LocStats)e.Item).Key)
					{
						// In-use schedules are skipped whatever the filters say; DoEditSchedule
						// gives a schedule this status when it attaches it to a test item.
						if (lvi.CurStatus == ESchPolyStatus.eInUse)
						{
							continue;
						}

						bool	inc = true;

						if (!mi_ShowVoids.Checked && lvi.CurStatus.HasFlag(ESchPolyStatus.eVoided))
						{
							inc = false;
						}
						else if (!c_Inactive.Checked && lvi.CurStatus != ESchPolyStatus.eOpen)
						{
							inc = false;
						}
						if (inc)
						{
							if (!frozen)
							{
								lv_Tests.BeginUpdate();
								frozen = true;
							}
							if (!lv_Tests.Items.Contains(lvi))
							{
								lv_Tests.Items.Add(lvi);
							}
						}
					}
				}
			}
			else
			{
				foreach (ListViewItem lvi in lv_Tests.Items)
				{
					PolygraphDetail.TestItem	pdi = lvi as PolygraphDetail.TestItem;
					ScheduledPolygraph			sp = lvi as ScheduledPolygraph;
					// A row is either a test item or a scheduled polygraph, so the key comes from
					// whichever cast succeeds; a row of neither type gets a null key.
					PK							key = pdi?.LocationKey ?? sp?.LocationKey;

					if (key == ((LocStats) e.Item).Key)
					{
						if (!frozen)
						{
							lv_Tests.BeginUpdate();
							frozen = true;
						}
						lv_Tests.Items.Remove(lvi);
					}
				}
			}
			if (frozen)
			{
				lv_Tests.EndUpdate();
			}
		}

		/// <summary>
		/// Re-runs the current search so the results use the toggled naming, but only for three or
		/// more characters: "ab" leaves the list as it is.
		/// </summary>
		private void mi_UseAlternateNames_Click(object sender, EventArgs e)
		{
			if (t_Search.Text.Length >= 3)
			{
				DoSearch(t_Search, t_Search.Text);
			}
		}
		/// <summary>
		/// Both read only the first selected row and give null when nothing is selected or the row
		/// is of the other type, so at most one of them is non-null.
		/// </summary>
		protected PolygraphDetail.TestItem		SelectedTestItem =>
				lv_Tests.SelectedItems.Count == 0 ? null : lv_Tests.SelectedItems[0] as PolygraphDetail.TestItem;
		protected ScheduledPolygraph			SelectedScheduledPoly =>
				lv_Tests.SelectedItems.Count == 0 ? null : lv_Tests.SelectedItems[0] as ScheduledPolygraph;

		/// <summary>
		/// Three cases: a test item with a schedule has that schedule edited; a test item without
		/// one gets a new schedule built from its details, marked in use and linked; a bare
		/// scheduled polygraph is just edited and saved. In both test-item cases the test then
		/// takes examiner, location and payment back from the schedule.
		/// </summary>
		protected void DoEditSchedule()
		{
			PolygraphDetail.TestItem	lvi = SelectedTestItem;
			ScheduledPolygraph			sp = SelectedScheduledPoly;

			if (lvi != null)
			{
				if (lvi.ScheduledPolygraph != null)
				{
					sp = lvi.ScheduledPolygraph;

					// The test's examiner is copied onto the schedule first, so the dialog opens
					// showing who is actually assigned to the test.
					if (sp.ExaminerKey != lvi.ExaminerKey)
					{
						sp.ExaminerKey = lvi.ExaminerKey;
						sp.ExaminerName = lvi.ExaminerName;
					}

					ScheduleOnePolygraph	sop = new ScheduleOnePolygraph(mConnMgr, sp);

					if (sop.ShowDialog(this) == DialogResult.Cancel)
					{
						return;
					}
					ScheduleOnePolygraph.DoSave(mConnMgr, sp);
					sp.UpdateItems(mALFlags, mConnMgr);
					// A changed override ID is copied onto the test item and written straight to
					// its testseries row.
					if (sp.OverrideExternalTestID != lvi.OverrideExternalTestID)
					{
						lvi.OverrideExternalTestID = sp.OverrideExternalTestID;
						string			cmd = "UPDATE testseries SET OverrideExternalTestID=@OverrideExternalTestID WHERE " + PK.WhereClause;
						NonQuery		nq = new NonQuery(mConnMgr, cmd);

						lvi.Key.AddWhereParms(nq);
						nq.AddInputParameter("@OverrideExternalTestID", lvi.OverrideExternalTestID);
						nq.Run();
						nq.Close();
					}
				}
				else
				{
					// The dialog is built from the test's date, type, client, language and
					// location. Its Poly is then filled with person, examiner and payment fields
					// before SetupPoly, so the dialog shows them.
					ScheduleOnePolygraph	sop = new ScheduleOnePolygraph(mConnMgr, lvi.TestDate, lvi.TestTypeKey, lvi.ClientKey, null,
																		   lvi.Language, lvi.LocationKey, null);

					sp = sop.Poly;
					sp.TestSeriesKey = lvi.Key;
					sp.EmployeeKey = lvi.EmployeeKey;
					sp.FirstName = lvi.FirstName;
					sp.LastName = lvi.LastName;
					sp.ExaminerKey = lvi.ExaminerKey;
					sp.ExaminerName = lvi.ExaminerName;
					sp.LocationKey = lvi.LocationKey;
					sp.LocationName = lvi.LocationName;
					// The schedule time starts at the current moment, not at TestDate.
					sp.DateTime = DateTime.Now;
					sp.PaymentBy = lvi.PaymentBy;
					sp.PaymentKey = lvi.PaymentKey;
					sp.Language = lvi.Language;
					sp.OverrideExternalTestID = lvi.OverrideExternalTestID;
					// PTSC is read from the Code column of this employee's testcodes row.
					sp.PTSC = Query.QuickQuery(mConnMgr, "FK_Employees", lvi.EmployeeKey, "testcodes", "Code", (string)null);
					sop.SetupPoly(sp);
					if (sop.ShowDialog(this) == DialogResult.Cancel)
					{
						return;
					}
					// The status is set and the schedule saved and linked only after the user
					// confirms, so cancelling stores and links nothing.
					sp.CurStatus = ESchPolyStatus.eInUse;
					ScheduleOnePolygraph.DoSave(mConnMgr, sp);
					sp.UpdateItems(mALFlags, mConnMgr);
					lvi.ScheduledPolygraph = sp;
				}
				// The row is refreshed, then the schedule's examiner, location and payment are
				// pushed back onto the test and its database row.
				lvi.UpdateItems(mALFlags, mConnMgr);
				UpdateTestFromSchedule(lvi, sp);
			}
			else if (sp != null)
			{
				ScheduleOnePolygraph	sop = new ScheduleOnePolygraph(mConnMgr, sp);

				if (sop.ShowDialog(this) == DialogResult.Cancel)
				{
					return;
				}
				ScheduleOnePolygraph.DoSave(mConnMgr, sp);
				sp.UpdateItems(mALFlags, mConnMgr);
			}
			UpdateAssistant();
		}
		/// <summary>
		/// Location is read from lvi.ScheduledPolygraph rather than p, so the item must already
		/// have a schedule linked; in DoEditSchedule both refer to the same object. The row is
		/// refreshed before the database write.
		/// </summary>
		protected void UpdateTestFromSchedule(PolygraphDetail.TestItem lvi, ScheduledPolygraph p)
		{
			if (p.ExaminerKey != lvi.ExaminerKey)
			{
				lvi.ExaminerKey = p.ExaminerKey;
				lvi.ExaminerName = p.ExaminerName;
			}
			lvi.LocationKey = lvi.ScheduledPolygraph.LocationKey;
			lvi.LocationName = lvi.ScheduledPolygraph.LocationName;
			lvi.PaymentBy = p.PaymentBy;
			lvi.UpdateItems(mALFlags, mConnMgr);


			string		cmd = "UPDATE testseries SET FK_Examiner=@FK_Examiner, Location=@Location, PaymentBy=@PaymentBy WHERE " + PK.WhereClause;
			NonQuery	nq = new NonQuery(mConnMgr, cmd);

			lvi.Key.AddWhereParms(nq);
			nq.AddInputParameter("@FK_Examiner", lvi.ExaminerKey);
			nq.AddInputParameter("@Location", lvi.LocationKey);
			nq.AddInputParameter("@PaymentBy", (int) lvi.PaymentBy);
			nq.Run();
			nq.Close();
		}

		/// <summary>
		/// Test items and scheduled polygraphs tied to an employee open the person editor and copy
		/// the new names onto the row. A schedule with no employee has no person record to edit, so
		/// its schedule dialog opens instead.
		/// </summary>
		protected void DoEditPerson()
		{
			if (lv_Tests.SelectedItems.Count == 0)
			{
				return;
			}

			if (SelectedTestItem != null)
			{
				PolygraphDetail.TestItem	lvi = SelectedTestItem;
				EditPerson					ep = new EditPerson(mConnMgr, lvi.EmployeeKey);

				if (ep.ShowDialog(this) == DialogResult.Cancel)
				{
					return;
				}
				lvi.LastName = ep.LastName;
				lvi.FirstName = ep.FirstName;
				lvi.UpdateItems(mALFlags, mConnMgr);
			}
			else if (SelectedScheduledPoly != null)
			{
				ScheduledPolygraph			lvi = SelectedScheduledPoly;

				if (lvi.EmployeeKey != null)
				{
					EditPerson		ep = new EditPerson(mConnMgr, lvi.EmployeeKey);

					if (ep.ShowDialog(this) == DialogResult.Cancel)
					{
						return;
					}
					lvi.LastName = ep.LastName;
					lvi.FirstName = ep.FirstName;
					lvi.UpdateItems(mALFlags, mConnMgr);
				}
				else
				{
					ScheduleOnePolygraph	sop = new ScheduleOnePolygraph(mConnMgr, lvi);

					if (sop.ShowDialog(this) == DialogResult.Cancel)
					{
						return;
					}
					ScheduleOnePolygraph.DoSave(mConnMgr, lvi);
					lvi.UpdateItems(mALFlags, mConnMgr);
				}
			}
			UpdateAssistant();
		}

		/// <summary>
		/// Refused for review-complete or cancelled exams. If the examinee is already checked in
		/// and a release form exists, Yes only edits that form, Cancel aborts, and No goes on to
		/// check-in with doReleaseForm set.
		/// </summary>
		protected async Task DoCheckIn()
		{
			if (SelectedTestItem == null)
			{
				return;
			}

			PolygraphDetail.TestItem	lvi = SelectedTestItem;

			if (lvi.ReviewComplete)
			{
				MessageBox.Show(this, "This exam is complete. Check-in cannot be used.", "Check-In Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// The bitwise test matches whenever eCancelled is among the status flags, the same as
			// HasFlag.
			if ((lvi.Status & ELockStatus.eCancelled) != 0)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_CheckInCancelledExam, PolygraphsLocalization.s_CancelledExamTitle,
							   MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			bool		doReleaseForm = false;

			if (lvi.Status.HasFlag(ELockStatus.eCheckedIn) && ReleaseForm.HasReleaseForm(mConnMgr, lvi.Key))
			{
				DialogResult	answer;

				doReleaseForm = true;
				answer = MessageBox.Show(this, "This examinee has already been checked-in. Do you want to edit the Release Form instead?",
										 "Check-In?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if (answer == DialogResult.Yes)
				{
					ReleaseFormPDF	rf = new ReleaseFormPDF(mConnMgr, lvi.Key);
					EditDocument	ed = new EditDocument(mConnMgr, rf, PrimaryKey.EOwner.eEmployee, lvi.EmployeeKey,
														  PrimaryKey.EOwner.eTestSeries, lvi.Key, false);

					ed.ShowDialog(this);
					return;
				}
				else if (answer == DialogResult.Cancel)
				{
					return;
				}
			}

			CheckInForTest	ci = new CheckInForTest(mConnMgr, lvi.Key, lvi.EmployeeKey, null, lvi, doReleaseForm);

			if (ci.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			// Examiner and status come back from the check-in dialog. UpdateAssistant(true) forces
			// a new assistant even though the selection is unchanged, so it is rebuilt against the
			// updated item.
			lvi.ExaminerKey = ci.ExaminerKey;
			lvi.ExaminerName = ci.ExaminerName;
			lvi.Status = ci.Status;
			lvi.UpdateItems(mALFlags, mConnMgr);
			UpdateToolbar();
			UpdateAssistant(true);
		}

		/// <summary>
		/// Questions are loaded before the modal preparation dialog opens.
		/// </summary>
		protected void DoPrepare()
		{
			if (SelectedTestItem == null)
			{
				return;
			}

			PolygraphDetail.TestItem	lvi = SelectedTestItem;

			LoadQuestions(lvi, false);

			PreparePolygraph			pp = new PreparePolygraph(mConnMgr, lvi);

			pp.ShowDialog(this);
		}

		/// <summary>
		/// The pretest window is a modeless MDI child kept on the test item, so a second call only
		/// brings it to the front. It is refused while the exam or posttest window is set, or when
		/// the test is cancelled.
		/// </summary>
		protected void DoPretest()
		{
			if (SelectedTestItem == null)
			{
				return;
			}

			PolygraphDetail.TestItem	lvi = SelectedTestItem;

			if ((lvi.Status & ELockStatus.eCancelled) != 0)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamCancelled, PolygraphsLocalization.s_CancelledExamTitle,
							   MessageBoxButtons.OK, MessageBoxIcon.Error);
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
				LoadQuestions(lvi, false);
				lvi.PretestInterview = new PretestInterview(mConnMgr, null, lvi, lvi.Language);
				MainForm.SetupEditMenu(lvi.PretestInterview);
				lvi.PretestInterview.MdiParent = MdiParent;
				lvi.PretestInterview.Show();
			}
			lvi.PretestInterview.BringToFront();
		}

		/// <summary>
		/// Same pattern as DoPretest, for the exam window; it is blocked while the pretest or
		/// posttest window is set.
		/// </summary>
		protected void DoExam()
		{
			if (SelectedTestItem == null)
			{
				return;
			}

			PolygraphDetail.TestItem	lvi = SelectedTestItem;

			if ((lvi.Status & ELockStatus.eCancelled) != 0)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamCancelled, PolygraphsLocalization.s_CancelledExamTitle,
							   MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (lvi.PretestInterview != null)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamPretestopen);
				return;
			}
			if (lvi.PosttestInterview != null)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamPostTestWindow);
				return;
			}
			if (lvi.PolygraphExam == null)
			{
				LoadQuestions(lvi, false);
				lvi.PolygraphExam = new PolygraphExam(mConnMgr, lvi, lvi.Language);
				MainForm.SetupEditMenu(lvi.PolygraphExam);
				lvi.PolygraphExam.MdiParent = MdiParent;
				lvi.PolygraphExam.Show();
			}
			lvi.PolygraphExam.BringToFront();
		}

		/// <summary>
		/// Same pattern for the posttest window; it is blocked while the pretest or exam window is
		/// set.
		/// </summary>
		protected void DoPosttest()
		{
			if (SelectedTestItem == null)
			{
				return;
			}

			PolygraphDetail.TestItem	lvi = SelectedTestItem;

			if ((lvi.Status & ELockStatus.eCancelled) != 0)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamCancelled, PolygraphsLocalization.s_CancelledExamTitle,
							   MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (lvi.PretestInterview != null)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamPretestopen);
				return;
			}
			if (lvi.PolygraphExam != null)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamExamWindow);
				return;
			}
			if (lvi.PosttestInterview == null)
			{
				LoadQuestions(lvi, false);
				lvi.PosttestInterview = new PosttestInterview(mConnMgr, lvi, lvi.Language);
				MainForm.SetupEditMenu(lvi.PosttestInterview);
				lvi.PosttestInterview.MdiParent = MdiParent;
				lvi.PosttestInterview.Show();
			}
			lvi.PosttestInterview.BringToFront();
		}

		/// <summary>
		/// Questions are loaded before the modal review dialog opens.
		/// </summary>
		protected void DoFinalize()
		{
			if (SelectedTestItem == null)
			{
				return;
			}

			PolygraphDetail.TestItem	lvi = SelectedTestItem;

			LoadQuestions(lvi, false);

			PolygraphReview				pr = new PolygraphReview(mConnMgr, lvi);

			pr.ShowDialog(this);
		}

		/// <summary>
		/// Blocked by a flag error or a completed review. noExam means none of the complete,
		/// cancelled and no-show flags is set. The confirmation uses icon 0, icon 1 when the
		/// examinee pays, and icon 2 when noExam holds, which wins over icon 1. On Yes it writes
		/// ReviewComplete, removes the row, records a client charge when ShouldBill says so, and
		/// logs the review events.
		/// </summary>
		protected async Task CompleteReview()
		{
			PolygraphDetail.TestItem	lvi = SelectedTestItem;

			if (lvi == null)
			{
				return;
			}

			bool	hasError = false;
			string	qText = ALFlags.ComputeFlagText(lvi.Flags, mALFlags, ref hasError);

			if (hasError)
			{
				MessageBox.Show(this, $"{PolygraphsLocalization.s_ExamHasError}\r\n\r\n{PolygraphsLocalization.s_ExamHasErrorFlag} {qText}",
								PolygraphsLocalization.s_ExamHasErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (lvi.ReviewComplete)
			{
				MessageBox.Show(this, PolygraphsLocalization.s_ExamNoReview);
				return;
			}

			bool	noExam = false;

			if ((lvi.Status & ELockStatus.eComplete) == 0 &&
				(lvi.Status & ELockStatus.eCancelled) == 0 &&
				(lvi.Status & ELockStatus.eNoShow) == 0)
			{
				noExam = true;
			}

			Image	img = il_Comments.Images[0];

			string	msg = PolygraphsLocalization.s_ExamDoReview;

			if (lvi.PaymentBy == Contract.EPaymentBy.eExaminee)
			{
				msg += "  " + PolygraphsLocalization.s_PaymentRequired;
 				img = il_Comments.Images[1];
			}
			if (noExam)
			{
				msg = PolygraphsLocalization.s_QuestonnaireOnly + "\r\n" + msg;
				img = il_Comments.Images[2];
			}

			GetComment		comment = new GetComment(GetComment.EButtonStyle.eYesNo, PolygraphsLocalization.s_ExamCompleteTitle, msg);

			// The Paid box starts checked when the test already has a payment key, and toggling it
			// runs PaidHandler.
			comment.SetupCheckbox1(PolygraphsLocalization.s_Paid, lvi.PaymentKey != null, PaidHandler);
			comment.OpIcon = img;
			if (comment.ShowDialog(this) == DialogResult.No)
			{
				return;
			}

			string		cmd = "UPDATE testseries SET ReviewComplete=@ReviewComplete WHERE " + PK.WhereClause;
			NonQuery	nq = new NonQuery(mConnMgr, cmd);

			lvi.Key.AddWhereParms(nq);
			nq.AddInputParameter("@ReviewComplete", true);
			await nq.RunAsync();
			nq.Close();

			lv_Tests.Items.Remove(lvi);

			if (PolygraphContract.ShouldBill(mConnMgr, lvi.Key, PK.EOwner.eTestSeries))
			{
				string	str = "";
				string	name = lvi.LastName + ", " + lvi.FirstName + " - " + lvi.TestName;

				// str stays empty, so msg reduces to the comment text: a comment of "late" gives
				// "late".
				msg = $"{comment.Comment}{(comment.Comment.Length > 0 && str.Length > 0 ? "\n" : "")}{str}";
				// Charge type in order of precedence: cancelled, then no-show, then noExam, then
				// whatever the exam result's InstCode indicates.
				if ((lvi.Status & ELockStatus.eCancelled) != 0)
				{
					Badges.RecordCharge_Client(mConnMgr, EChargeType.eTest_Cancelled, lvi.ClientKey, lvi.Key, PK.EOwner.eTestSeries,
											   name, msg, lvi.GetPayment(mConnMgr), lvi.TestDate);
				}
				else if ((lvi.Status & ELockStatus.eNoShow) != 0)
				{
					EChargeType		ct = EChargeType.eTest_NoShow;

					Badges.RecordCharge_Client(mConnMgr, ct, lvi.ClientKey, lvi.Key, PK.EOwner.eTestSeries,
											   name, msg, lvi.GetPayment(mConnMgr), lvi.TestDate);
				}
				else if (noExam)
				{
					EChargeType		ct = EChargeType.eTest_NoExam;

					Badges.RecordCharge_Client(mConnMgr, ct, lvi.ClientKey, lvi.Key, PK.EOwner.eTestSeries,
											   name, msg, lvi.GetPayment(mConnMgr), lvi.TestDate);
				}
				else
				{
					EInstCode	ic = EInstCode.eNoInstCode;

					// Only the first non-subtest result row is read. With no rows, ic stays
					// eNoInstCode and the default eTest_Min applies; eNotTested maps to
					// eTest_NotTested.
					cmd = "SELECT testanswers.InstCode FROM testresults LEFT JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index WHERE FK_TestSeries=@FK_TestSeries AND SubTest=@SubTest";
					Query		qq = new Query(mConnMgr, cmd, "testresults", false);

					qq.AddInputParameter("@FK_TestSeries", lvi.Key);
					qq.AddInputParameter("@SubTest", false);
					DataTable	dt = await qq.RunAsync();
					qq.Close();
					if (dt.Rows.Count > 0)
					{
						DataRow		dr = dt.Rows[0];

						ic = (EInstCode) (int) dr["InstCode"];
					}

					EChargeType	ct = EChargeType.eTest_Min;

					switch (ic)
					{
					case EInstCode.eNotTested:
						ct = EChargeType.eTest_NotTested;
						break;
					case EInstCode.eNoShow:
						ct = EChargeType.eTest_NoShow;
						break;
					default:
						ct = EChargeType.eTest_Min;
						break;
					}
					Badges.RecordCharge_Client(mConnMgr, ct, lvi.ClientKey, lvi.Key, PK.EOwner.eTestSeries,
											   name, msg, lvi.GetPayment(mConnMgr), lvi.TestDate);
				}
			}
			// Employee, client, test-log and event records are written whether or not a charge was
			// made.
			Employee.RecordEvent(lvi.EmployeeKey, mConnMgr, Employee.EEvents.ePolygraphReviewed);
			Client.RecordEvent(lvi.ClientKey, mConnMgr, Client.EEvents.ePolygraphReviewed, lvi.Key);
			await Tests.Log(mConnMgr, ETestLogging.eReviewed, lvi.Key);

			Event		evt = new Event(ETestEvents.ePolygraphReviewed, lvi.Key);

			evt.Save(mConnMgr);
			UpdateAssistant();
		}
		/// <summary>
		/// Acts only when the box is being checked; unchecking does nothing. It edits the existing
		/// payment, or starts one from the examinee fee with the client-pays flag set when
		/// PaymentBy is eClient, and stores it unless cancelled.
		/// </summary>
		private void PaidHandler(GetComment inDialog, ref bool ioChecked)
		{
			if (!ioChecked)
			{
				return;
			}

			PolygraphDetail.TestItem	lvi = SelectedTestItem;
			PaymentInfo					pi = lvi.GetPayment(mConnMgr);
			PaymentDetails				pd = pi == null
						? new PaymentDetails(mConnMgr, (PK.EOwner.eEmployee, lvi.EmployeeKey), lvi.Text, lvi.Division, lvi.ExamineeFee,
											 lvi.PaymentBy == Contract.EPaymentBy.eClient, false)
						: new PaymentDetails(mConnMgr, pi, false);

			if (pd.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			lvi.SetPayment(mConnMgr, pd.Payment);
		}

		/// <summary>
		/// With nothing selected, the assistant is disposed and cleared. It is rebuilt when forced,
		/// missing, or tied to a different row; otherwise CheckItems refreshes the current one.
		/// Comparing both references works because at most one selection is non-null.
		/// </summary>
		private void UpdateAssistant(bool inForceReplaceAssistant=false)
		{
			PolygraphDetail.TestItem	lvi = SelectedTestItem;
			ScheduledPolygraph			sp = SelectedScheduledPoly;

			if (lvi == null && sp == null)
			{
				if (mAssistant != null)
				{
					mAssistant.Dispose();
				}
				mAssistant = null;
				return;
			}

			if (inForceReplaceAssistant || mAssistant == null || mAssistant.TestItem != lvi || mAssistant.SchPoly != sp)
			{
				if (mAssistant != null)
				{
					mAssistant.Dispose();
				}
				mAssistant = new ExamAssistant(mConnMgr, lvi, sp, ts_Assistant, ExaminerKey);
			}
			else
			{
				mAssistant.CheckItems();
			}
		}

		/// <summary>
		/// The assistant is updated before the toolbar on every selection change.
		/// </summary>
		private void lv_Tests_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateAssistant();
			UpdateToolbar();
		}
	}
}
