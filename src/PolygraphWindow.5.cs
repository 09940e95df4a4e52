/*
 * Drives the polygraph window's toolbar and menu state and carries out cancel, no-show and reopen
 * actions on the selected row, which is either a test series item or a scheduled polygraph.
 * UpdateToolbar first resets every control to a base state and then enables actions from the
 * selected row's status bits and the user's permissions, checking a test item before a scheduled
 * polygraph. The cancel and no-show paths ask for confirmation and a comment, can hand off to
 * SelectFlags, and then write the database row, adjust payments, record charges, history, logs and
 * events, and drop the row from the list. Each action finishes by calling UpdateAssistant(false).
 */
#define EYEDETECT

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;
using HQ.Accounting;
using HQ.Polygraphs;
using Rectangle = System.Drawing.Rectangle;
using HQ.ActionSys;
using System.Web;
using System.Runtime.Versioning;

namespace HQ
{
    public partial class PolygraphWindow : Form
    {
		#region Update Toolbar

        /// <summary>
        /// Every control is first set to a base state: schedule, search and show items on, and
        /// item-specific actions off. The branches below then enable only what the selection and
        /// permissions allow, so it must be called again whenever the selection or the user's
        /// rights change.
        /// </summary>
        private void UpdateToolbar()
        {
            mi_ScheduleOne.Enabled = true;
            mi_Schedule.Enabled = true;
            mi_SearchExaminer.Enabled = true;
            mi_ShowCancels.Enabled = true;
            mi_ShowVoids.Enabled = true;
			mi_ShowAutomatedTests.Enabled = true;
            // Examiner permission is read once and used both for selection-independent items and
            // inside the branches below.
            bool isExaminer = mConnMgr.Allows(Permissions.kPolygraphExaminer);
            bool isEyeDetectClerk = mIsEyeDetectClerk;
			mi_CreateOfflineSettingsDB.Enabled = isExaminer;
            mi_OfflineImport.Enabled = false;
            mi_OfflineExport.Enabled = false;
            mi_OfflineCancel.Enabled = false;
            b_PrintAnswers.Enabled = false;
            b_DetailReport.Enabled = false;
            b_Review.Enabled = false;
            b_EditComments.Enabled = false;
            b_EditPerson.Enabled = false;
            b_EditSchedule.Enabled = false;
            b_Checkin.Enabled = false;
            b_ManageExam.Enabled = false;
            b_Assign.Enabled = false;
			mi_ReopenTest.Enabled = false;
			mi_CancelTest.Enabled = false;
			mi_VoidTest.Enabled = false;
			mi_NoShowTest.Enabled = false;
			mi_CNoShowTest.Enabled = false;
			mi_UndoCheckIn.Enabled = false;
			mi_LogoutUser.Enabled = false;
			mi_Docs.Enabled = false;
			b_OfficeNotes.Enabled = false;
            mi_ReviewExam.Enabled = false;
            mi_ReviewPostTest.Enabled = false;
            mi_ReviewPreTest.Enabled = false;
            mi_ReviewFinalize.Enabled = false;
            // Here isEyeDetectClerk still holds the unadjusted field value, so an EyeDetect clerk
            // gets the exam mapper whatever is selected.
            b_ExamMapper.Enabled = isExaminer || isEyeDetectClerk;

            // A selected test item is checked before a scheduled polygraph, so if both were
            // present only the test item rules would apply.
            if(SelectedTestItem != null)
            {
                PolygraphDetail.TestItem lvi = SelectedTestItem;

                // EyeDetect clerk rights only apply to EyeDetect tests
                if((lvi.TestTypeFlags & Tests.ETestTypes.eEyeDetect) == 0)
                    isEyeDetectClerk = false;

                // Reviewer and clerk rights are widened by the clerk flag only after the test-type
                // check above, so on a non-EyeDetect test an EyeDetect clerk gets only their real
                // permissions.
                bool isReviewer = mConnMgr.Allows(Permissions.kPolygraphReviewer) || isEyeDetectClerk;
                bool isClerk = mConnMgr.Allows(Permissions.kPolygraphClerk) || isEyeDetectClerk;
                b_PrintAnswers.Enabled = isReviewer || isClerk;
                b_DetailReport.Enabled = isReviewer || isExaminer || isClerk;
                b_EditComments.Enabled = isReviewer;
                b_Review.Enabled = isReviewer;
                b_EditPerson.Enabled = true;
                b_EditSchedule.Enabled = true;
                mi_ReopenTest.Enabled = isReviewer || isExaminer || isClerk;
				// The context-menu mirror copies the state just computed for the main menu item,
				// so the two always agree after this branch.
				mi_COpenTest.Enabled = mi_ReopenTest.Enabled;
                // Status is a bit set, so cancel is offered unless the eCancelled bit is already
                // present, whatever other bits are set.
                mi_CancelTest.Enabled = isReviewer && (lvi.Status & Tests.ELockStatus.eCancelled) == 0;
				mi_CCancelTest.Enabled = mi_CancelTest.Enabled;
                // Voiding uses its own kVoidExams permission rather than the reviewer right.
                mi_VoidTest.Enabled = mConnMgr.Allows(Permissions.kVoidExams) && (lvi.Status & Tests.ELockStatus.eVoided) == 0;
				mi_CVoidTest.Enabled = mi_VoidTest.Enabled;
                mi_NoShowTest.Enabled = isReviewer && (lvi.Status & Tests.ELockStatus.eNoShow) == 0;
				mi_CNoShowTest.Enabled = mi_NoShowTest.Enabled;
                // Undo check-in and logout depend only on the status bits, with no permission
                // check.
                mi_UndoCheckIn.Enabled = (lvi.Status & Tests.ELockStatus.eCheckedIn) != 0;
				mi_LogoutUser.Enabled = (lvi.Status & Tests.ELockStatus.eLoggedIn) != 0;
				mi_Docs.Enabled = true;
			    b_OfficeNotes.Enabled = true;
                // The eOffline bit splits the offline actions: export only when it is clear, and
                // cancel and import only when it is set, so at most one side is enabled at a time.
                mi_OfflineExport.Enabled = ( isReviewer || isExaminer ) && 
                    ( lvi.Status & Tests.ELockStatus.eOffline ) == 0;
                mi_OfflineCancel.Enabled = ( isReviewer || isExaminer ) &&
                    ( lvi.Status & Tests.ELockStatus.eOffline ) != 0;
                mi_OfflineImport.Enabled = ( isReviewer || isExaminer ) && 
                    ( lvi.Status & Tests.ELockStatus.eOffline ) != 0;
                b_Checkin.Enabled = true;
                // This uses the adjusted clerk flag, so an EyeDetect clerk can manage only
                // EyeDetect tests.
                b_ManageExam.Enabled = isExaminer || isEyeDetectClerk;
				mi_CManageExam.Enabled = b_ManageExam.Enabled;
                mi_ReviewPreTest.Enabled = isReviewer;
                mi_ReviewPostTest.Enabled = isReviewer;
                mi_ReviewExam.Enabled = isReviewer;
                mi_ReviewFinalize.Enabled = isReviewer;
            }
            else if(SelectedScheduledPoly != null)
            {
                // The scheduled branch uses the plain reviewer permission without the EyeDetect
                // clerk extension and reads the ESchPolyStatus bits from CurStatus.
                ScheduledPolygraph lvi = SelectedScheduledPoly;
                bool isReviewer = mConnMgr.Allows(Permissions.kPolygraphReviewer);

                // A person can be edited only when the scheduled entry is linked to an employee.
                b_EditPerson.Enabled = lvi.EmployeeKey != null;
                b_EditSchedule.Enabled = true;
                b_Assign.Enabled = true;
                mi_CancelTest.Enabled = isReviewer && (lvi.CurStatus & Tests.ESchPolyStatus.eCancelled) == 0;
				mi_CCancelTest.Enabled = mi_CancelTest.Enabled;
                mi_VoidTest.Enabled = mConnMgr.Allows(Permissions.kVoidExams) && (lvi.CurStatus & Tests.ESchPolyStatus.eVoided) == 0;
				mi_CVoidTest.Enabled = mi_VoidTest.Enabled;
                mi_NoShowTest.Enabled = isReviewer && (lvi.CurStatus & Tests.ESchPolyStatus.eNoShow) == 0;
				mi_CNoShowTest.Enabled = mi_NoShowTest.Enabled;
				mi_Docs.Enabled = true;
			    b_OfficeNotes.Enabled = true;
                // No test-type check happens in this branch, so isEyeDetectClerk is the raw field
                // value here.
                b_ManageExam.Enabled = isExaminer || isEyeDetectClerk;
            }
        }
        /// <summary>
        /// The click handlers only forward to the awaited task methods, which hold all of the
        /// logic.
        /// </summary>
        private async void mi_CancelTest_Click(object sender, EventArgs e)
        {
            await DoCancelTest();
        }

        private async void mi_NoShowTest_Click(object sender, EventArgs e)
        {
            await DoNoShowTest();
        }
		#endregion // Update Toolbar

		#region Cancel, Void, NoShow, Reopen

        /// <summary>
        /// Shows a checklist of every flag in mALFlags, pre-checked from the row's current Flags.
        /// On OK, the row's flags are replaced by exactly the checked set, saved and redrawn. It
        /// returns false when neither row is given or the dialog is cancelled, and callers then
        /// abort their whole action. If both rows are given, the test item's flags decide the
        /// pre-checks and both rows receive the same selection.
        /// </summary>
        private bool SelectFlags(PolygraphDetail.TestItem lvi = null, ScheduledPolygraph poly = null)
        {
            if(lvi == null && poly == null)
                return false;

            PKListDialog dlg = 
                new PKListDialog(PolygraphsLocalization.s_SelectFlagsTitle, PolygraphsLocalization.s_SelectFlags, true, true);
            dlg.Checkboxes = true;
            dlg.AddColumn("Flag");
            // Flags start at 0 and the test item's value overrides the scheduled polygraph's, so
            // with neither row set every box starts unchecked.
            uint flags = 0;
            if(poly != null)
                flags = poly.Flags;
            if(lvi != null)
                flags = lvi.Flags;

            foreach(Badges.ALFlags f in mALFlags)
            {
                PKListItem<Badges.ALFlags> item = 
                    new PKListItem<Badges.ALFlags>(f.Key, f.Name);
                item.Data = f;
                // Flags marked client-visible are shown with a pink background so they stand out
                // in the list.
                if(f.ClientVisible)
                    item.BackColor = Color.Pink;
                dlg.AddRow(item, IsFlagSet(flags, f));
            }
            // Cancelling the dialog returns before any flag is changed or saved.
            if(dlg.ShowDialog(this) == DialogResult.Cancel)
                return false;

            if(lvi != null)
            {
                // Clearing to 0 before rebuilding means an unchecked flag is removed. For example,
                // a row holding flags A and B where only A stays checked ends with just A.
                lvi.Flags = 0;
                foreach(PKListItem<Badges.ALFlags> item in dlg.GetSelection())
                {
                    lvi.Flags = SetFlag(lvi.Flags, item.Data);
                }
                SaveFlags(lvi);
                lvi.UpdateItems(mALFlags, mConnMgr);
            }
            if(poly != null)
            {
                poly.Flags = 0;
                foreach(PKListItem<Badges.ALFlags> item in dlg.GetSelection())
                {
                    poly.Flags = SetFlag(poly.Flags, item.Data);
                }
                SaveFlags(poly);
                poly.UpdateItems(mALFlags, mConnMgr);
            }

            return true;
        }

		/// <summary>
		/// Acts on the selected test item first, otherwise on the selected scheduled polygraph.
		/// Every confirmation and flag prompt comes before the first write, so declining at any
		/// prompt leaves the records unchanged. The test path then updates status and comments,
		/// moves the payment to prepayment, writes the row, removes VerifEye data, bills if the
		/// contract requires it, and records the cancellation and a review.
		/// </summary>
		private async Task DoCancelTest()
        {
            string strCmd;
            NonQuery q;
            PolygraphDetail.TestItem lvi = SelectedTestItem;
            ScheduledPolygraph poly = SelectedScheduledPoly;
            if(lvi != null)
            {
                if((lvi.Status & Tests.ELockStatus.eComplete) != 0)
                {
                    MessageBox.Show(this, PolygraphsLocalization.s_ExamCompleteNoCancel);
                    return;
                }
                else if((lvi.Status & Tests.ELockStatus.eCancelled) != 0)
                {
                    MessageBox.Show(this, PolygraphsLocalization.s_ExamAlreadyCancelled);
                    return;
                }

                // Some special language for VerifEye Exams
                string strVerifEye = "";
                // This warning is put in front of the normal confirmation text in both dialog
                // variants.
                if(lvi.TestTypeFlags.HasFlag(Tests.ETestTypes.eVerifEye))
                {
                    strVerifEye = "This exam is a VerifEye test. If cancelled, any " +
                        "associated VerifEye data will be deleted and any links sent prevously " +
                        "will be invalid.  ";
                }

                string comments = "";
                Tests.ELockStatus status = lvi.Status;
                bool setFlags = false;
                // Only a status of exactly eOpen, with no other bits, gets the simple yes/no
                // prompt. Any other status gets a three-button prompt that can also reopen the
                // exam.
                if(lvi.Status == Tests.ELockStatus.eOpen)
                {
                    GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo,
                        PolygraphsLocalization.s_ExamCancelTitle, strVerifEye + PolygraphsLocalization.s_ExamCancel);
                    dlg.SetupCheckbox1(PolygraphsLocalization.s_BtnSetFlags, false);
                    if(dlg.ShowDialog(this) == DialogResult.No)
                        return;
                    comments = dlg.Comment;
                    setFlags = dlg.CheckBox1;
                    status = lvi.Status | Tests.ELockStatus.eCancelled;
                }
                else
                {
                    GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNoCancel,
                        PolygraphsLocalization.s_ExamCancelTitle, strVerifEye + PolygraphsLocalization.s_ExamCancelNotOpen);
                    dlg.Button1 = PolygraphsLocalization.s_BtnCancelExam;
                    dlg.Button2 = PolygraphsLocalization.s_BtnOpenExam;
                    dlg.Button3 = PolygraphsLocalization.s_BtnNo;
                    dlg.SetupCheckbox1(PolygraphsLocalization.s_BtnSetFlags, false);
                    DialogResult dr = dlg.ShowDialog(this);
                    if(dr == DialogResult.Cancel)
                        return;
                    comments = dlg.Comment;
                    setFlags = dlg.CheckBox1;
                    // A Yes result adds eCancelled to the existing bits. Any other result that is
                    // not Cancel replaces the whole status with eOpen, dropping every other bit.
                    if(dr == DialogResult.Yes)
                        status = lvi.Status | Tests.ELockStatus.eCancelled;
                    else
                        status = Tests.ELockStatus.eOpen;
                }

                if(setFlags)
                {
                    // Flag selection runs before the status changes, so backing out of it aborts
                    // the cancel with nothing written.
                    if(SelectFlags(lvi) == false)
                        return;
                }

                // The new status is stored on the item first because the UPDATE below reads it
                // back for @Locked.
                lvi.Status = status;
                string newComments = "";
                // A new comment goes in front of the existing office comments with a " - "
                // separator. For example, "late" over "called twice" gives "late - called twice".
                // An empty new comment keeps the old text, and an empty result is stored as NULL
                // below.
                if(comments.Length == 0)
                    newComments = (lvi.OfficeComments);
                else if(lvi.OfficeComments == null || lvi.OfficeComments.Length == 0)
                    newComments = (comments);
                else
                    newComments = (comments + " - " + lvi.OfficeComments);

                // The payment is turned into a prepayment and then detached from the series. A
                // linked scheduled polygraph's payment is also cleared and saved, so neither
                // record still points at it.
                PaymentInfo.ChangeToPrepayment(mConnMgr, lvi.PaymentKey);
                lvi.PaymentKey = null;
                if(lvi.ScheduledPolygraph?.PaymentKey != null)
                {
                    lvi.ScheduledPolygraph.PaymentKey = null;
                    ScheduleOnePolygraph.DoSave(mConnMgr, lvi.ScheduledPolygraph);
                }

                // ReviewComplete is set to true so the cancelled exam counts as reviewed, and
                // FK_Payments is nulled to match the cleared PaymentKey.
                strCmd = "UPDATE testseries SET Locked=@Locked,Comments=@Comments, " +
                        "FK_Payments=@FK_Payments, ReviewComplete=@ReviewComplete WHERE " + PrimaryKey.WhereClause;
                q = new NonQuery(mConnMgr, strCmd);
                lvi.Key.AddWhereParms(q);
                q.AddInputParameter("@Locked", (int)lvi.Status);
                q.AddInputParameter("@Comments", string.IsNullOrEmpty(newComments) ? null : newComments);
                q.AddInputParameter("@FK_Payments", (PrimaryKey)null);
                q.AddInputParameter("@ReviewComplete", true);
                await q.RunAsync();
                q.Close();

                // We have to kill VerifEye exams. We are going from an eyedetect test to
                // a normal test.
                if(lvi.TestTypeFlags.HasFlag(Tests.ETestTypes.eVerifEye))
                {
                    // VerifEye data is deleted only after the series row has been updated.
                    await DeleteVerifEyeExam(lvi);
                }
            
                // A charge is recorded only when the contract says to bill. Because credit is
                // empty here, the charge note is just the comment text with no newline.
                if(PolygraphContract.ShouldBill(mConnMgr, lvi.Key, PrimaryKey.EOwner.eTestSeries))
                {
                    string credit = "";
                    string strCustom = lvi.LastName + ", " + lvi.FirstName + " - " + lvi.TestName;

                    Badges.RecordCharge_Client(mConnMgr, Badges.EChargeType.eTest_Cancelled,
                        lvi.ClientKey, lvi.Key, PrimaryKey.EOwner.eTestSeries, strCustom,
                        $"{comments}{(comments.Length > 0 && credit.Length > 0 ? "\n" : "")}{credit}",
                        lvi.GetPayment(mConnMgr), lvi.TestDate);
                }
                Employee.AddHistoryEntry(lvi.EmployeeKey, mConnMgr, Employee.EEvents.ePolygraphCancelled,
                    $"{PolygraphsLocalization.s_ExamCancelledHist} - {comments}", lvi.TestName);

                await Tests.Log(mConnMgr, Tests.ETestLogging.eCancelled, lvi.Key);
                Event ev = new Event(Tests.ETestEvents.ePolygraphCancelled, lvi.Key);
                ev.Save(mConnMgr);

                // The cancellation is also recorded as a review for the employee and client, with
                // a reviewed log and event, matching ReviewComplete being set above.
                Employee.RecordEvent( lvi.EmployeeKey, mConnMgr, Employee.EEvents.ePolygraphReviewed );
                Client.RecordEvent( lvi.ClientKey, mConnMgr, Client.EEvents.ePolygraphReviewed, lvi.Key );
                await Tests.Log(mConnMgr, Tests.ETestLogging.eReviewed, lvi.Key);
                Event ev2 = new Event(Tests.ETestEvents.ePolygraphReviewed, lvi.Key);
                ev2.Save(mConnMgr);

                // The row stays visible only when both Inactive and Show Cancels are checked.
                // Otherwise it is removed from the list.
                if ( !c_Inactive.Checked || !mi_ShowCancels.Checked )
                    lv_Tests.Items.Remove( lvi );
            }
            else if(poly != null)
            {
                // Rescheduled entries are refused, and the user is pointed to the actual exam row
                // instead.
                if(poly.CurStatus == Tests.ESchPolyStatus.eRescheduled) {
                    MessageBox.Show(this, "This exam was rescheduled. Please review the actual exam entry.", 
                        "Rescheduled Exam", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Scheduled entries always get the yes/no prompt, and their status becomes
                // eCancelled outright rather than having a bit added.
                GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo,
                    PolygraphsLocalization.s_ExamCancelTitle, PolygraphsLocalization.s_ExamCancel);
                dlg.SetupCheckbox1(PolygraphsLocalization.s_BtnSetFlags, false);
                if(dlg.ShowDialog(this) == DialogResult.No)
                    return;
                if(dlg.CheckBox1)
                {
                    if(SelectFlags(null, poly) == false)
                        return;
                }
                string comments = dlg.Comment;
                string newComments = "";
                if(comments.Length == 0)
                    newComments = poly.Comments;
                else if(poly.Comments == null || poly.Comments.Length == 0)
                    newComments = comments;
                else
                    newComments = comments + " - " + poly.Comments;

                // The payment is converted to a prepayment, and the UPDATE below also clears the
                // assigned Station and the payment link.
                PaymentInfo.ChangeToPrepayment(mConnMgr, poly.PaymentKey);
                poly.PaymentKey = null;

                strCmd = "UPDATE sch_polygraph SET Status=@Status,Station=@Station,Comments=@Comments, " +
                        "FK_Payments=@FK_Payments WHERE " + PrimaryKey.WhereClause;
                q = new NonQuery(mConnMgr, strCmd);
                poly.Key.AddWhereParms(q);
                q.AddInputParameter("@Status", (int)Tests.ESchPolyStatus.eCancelled);
                q.AddInputParameter("@Station", (PrimaryKey)null);
                q.AddInputParameter("@Comments", string.IsNullOrEmpty(newComments) ? null : newComments);
                q.AddInputParameter("@FK_Payments", (PrimaryKey)null);
                await q.RunAsync();
                q.Close();

                await Tests.Log(mConnMgr, Tests.ESchLogging.eCancelled, poly.Key);
                Event cb = new Event(Tests.ETestEvents.ePolygraphCancelled, poly.Key, PrimaryKey.EOwner.eSchPolygraph);
                cb.Save(mConnMgr);

                // The scheduled-entry charge uses only the name as its label and the raw dialog
                // comment as its note, passes no payment, and uses the scheduled date.
                if(PolygraphContract.ShouldBill(mConnMgr, poly.Key, PrimaryKey.EOwner.eSchPolygraph))
                {
                    Badges.RecordCharge_Client(mConnMgr, Badges.EChargeType.eTest_Cancelled,
                        poly.ClientKey, poly.Key, PrimaryKey.EOwner.eSchPolygraph, 
                        poly.LastName + ", " + poly.FirstName, dlg.Comment, 
                        null, poly.Date);
                }
                // In-memory fields are changed after the database write so the row matches what
                // was saved.
                poly.CurStatus = Tests.ESchPolyStatus.eCancelled;
                poly.Station = null;
                if ( !c_Inactive.Checked || !mi_ShowCancels.Checked )
                    lv_Tests.Items.Remove( poly );
            }
            UpdateAssistant( false );
        }

        /// <summary>
        /// Follows the same shape as DoCancelTest, but adds the eNoShow bit instead. Completed,
        /// cancelled and existing no-show exams are rejected in that order, and the first match
        /// shows its message. Scheduled entries keep their payment.
        /// </summary>
        private async Task DoNoShowTest()
        {
            PolygraphDetail.TestItem lvi = SelectedTestItem;
            ScheduledPolygraph poly = SelectedScheduledPoly;
            if(lvi != null)
            {
                if((lvi.Status & Tests.ELockStatus.eComplete) != 0)
                {
                    MessageBox.Show(this, PolygraphsLocalization.s_NoShowCompleted);
                    return;
                }
                else if((lvi.Status & Tests.ELockStatus.eCancelled) != 0)
                {
                    MessageBox.Show(this, PolygraphsLocalization.s_NoShowCancelled);
                    return;
                }
                else if((lvi.Status & Tests.ELockStatus.eNoShow) != 0)
                {
                    MessageBox.Show(this, PolygraphsLocalization.s_NoShowNoShow);
                    return;
                }
                else
                {
                    GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo,
                        PolygraphsLocalization.s_NoShowTitle, PolygraphsLocalization.s_NoShow);
                    dlg.SetupCheckbox1(PolygraphsLocalization.s_BtnSetFlags, false);
                    if(dlg.ShowDialog(this) == DialogResult.No)
                        return;
                    string comments = dlg.Comment;
                    if(dlg.CheckBox1)
                    {
                        if(SelectFlags(lvi) == false)
                            return;
                    }

                    // The no-show bit is added to the existing status rather than replacing it.
                    lvi.Status |= Tests.ELockStatus.eNoShow;
                    string newComments = "";
                    if(comments.Length == 0)
                        newComments = lvi.OfficeComments ?? "";
                    else if(lvi.OfficeComments == null || lvi.OfficeComments.Length == 0)
                        newComments = (comments);
                    else
                        newComments = (comments + " - " + lvi.OfficeComments);
                    // The test date is reset to now. It is written to every testresults row of the
                    // series and also becomes the charge date.
                    lvi.TestDate = DateTime.Now;
                    string strCmd = "UPDATE testseries SET Locked=@Locked, ReviewComplete=@ReviewComplete, Comments=@Comments WHERE " + PrimaryKey.WhereClause;
                    NonQuery q = new NonQuery(mConnMgr, strCmd);
                    lvi.Key.AddWhereParms(q);
                    q.AddInputParameter("@Locked", (int)lvi.Status);
                    q.AddInputParameter("@ReviewComplete", true);
                    q.AddInputParameter("@Comments", newComments.Length == 0 ? null : newComments);
                    // The same NonQuery runs the series update, is reset with the second statement
                    // for testresults, and is closed once after both.
                    q.Run();
                    strCmd = "UPDATE testresults SET TestDate=@TestDate WHERE FK_TestSeries=@FK_TestSeries";
                    q.Reset(strCmd);
                    q.AddInputParameter("@TestDate", lvi.TestDate);
                    q.AddInputParameter("@FK_TestSeries", lvi.Key);
                    q.Run();
                    q.Close();
                    if(PolygraphContract.ShouldBill(mConnMgr, lvi.Key, PrimaryKey.EOwner.eTestSeries))
                    {
                        string credit = "";
                        string strCustom = lvi.LastName + ", " + lvi.FirstName + " - " + lvi.TestName;

                        Badges.RecordCharge_Client(mConnMgr, Badges.EChargeType.eTest_NoShow,
                            lvi.ClientKey, lvi.Key, PrimaryKey.EOwner.eTestSeries, strCustom,
                            $"{comments}{(comments.Length > 0 && credit.Length > 0 ? "\n" : "")}{credit}",
                            lvi.GetPayment(mConnMgr), lvi.TestDate);
                    }
                    // Unlike cancel, removal here depends only on the Inactive checkbox.
                    if ( !c_Inactive.Checked )
                        lv_Tests.Items.Remove( lvi );
                    Employee.AddHistoryEntry(lvi.EmployeeKey, mConnMgr, Employee.EEvents.ePolygraphNoShow,
                        "No Show polygraph test - " + comments, lvi.TestName);

                    await Tests.Log(mConnMgr, Tests.ETestLogging.eNoShow, lvi.Key);
                    Event ev = new Event(Tests.ETestEvents.ePolygraphNoShow, lvi.Key);
                    ev.Save(mConnMgr);

                    Employee.RecordEvent( lvi.EmployeeKey, mConnMgr, Employee.EEvents.ePolygraphReviewed );
                    Client.RecordEvent( lvi.ClientKey, mConnMgr, Client.EEvents.ePolygraphReviewed, lvi.Key );
                    await Tests.Log(mConnMgr, Tests.ETestLogging.eReviewed, lvi.Key);
                    Event ev2 = new Event(Tests.ETestEvents.ePolygraphReviewed, lvi.Key);
                    ev2.Save(mConnMgr);
                }
            }
            else if(poly != null)
            {
                if(poly.CurStatus == Tests.ESchPolyStatus.eRescheduled) {
                    MessageBox.Show(this, "This exam was rescheduled. Please review the actual exam entry.", 
                        "Rescheduled Exam", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                GetComment dlg = new GetComment(GetComment.EButtonStyle.eYesNo,
                    PolygraphsLocalization.s_NoShowTitle, PolygraphsLocalization.s_NoShow);
                dlg.SetupCheckbox1(PolygraphsLocalization.s_BtnSetFlags, false);
                if(dlg.ShowDialog(this) == DialogResult.No)
                    return;
                if(dlg.CheckBox1)
                {
                    if(SelectFlags(null, poly) == false)
                        return;
                }
                string comments = dlg.Comment;
                string newComments = "";
                if(comments.Length == 0)
   					newComments = poly.Comments ?? "";
				else if(poly.Comments == null || poly.Comments.Length == 0)
					newComments = comments;
                else
					newComments = comments + " - " + poly.Comments;
                // The scheduled no-show clears the Station and merges comments but does not touch
                // the payment.
                string strCmd = "UPDATE sch_polygraph SET Status=@Status,Station=@Station,Comments=@Comments WHERE " + PrimaryKey.WhereClause;
                NonQuery q = new NonQuery(mConnMgr, strCmd);
                poly.Key.AddWhereParms(q);
                q.AddInputParameter("@Status", (int)Tests.ESchPolyStatus.eNoShow);
                q.AddInputParameter("@Station", (PrimaryKey)null);
                q.AddInputParameter("@Comments", newComments.Length == 0 ? null : newComments);
                q.Run();
                q.Close();

                await Tests.Log(mConnMgr, Tests.ESchLogging.eNoShow, poly.Key);
                Event endsEvent = new Event(Tests.ETestEvents.ePolygraphNoShow, poly.Key, PrimaryKey.EOwner.eSchPolygraph);
                endsEvent.Save(mConnMgr);

                if(PolygraphContract.ShouldBill(mConnMgr, poly.Key, PrimaryKey.EOwner.eSchPolygraph))
                {
                    // The charge label here adds the test type name after the person's name.
                    string strCustom = poly.LastName + ", " + poly.FirstName + " - " + poly.TestTypeName;
                    Badges.RecordCharge_Client(mConnMgr, Badges.EChargeType.eTest_NoShow,
                        poly.ClientKey, poly.Key, PrimaryKey.EOwner.eSchPolygraph, strCustom,
                        dlg.Comment, null, poly.Date);
                }
                poly.CurStatus = Tests.ESchPolyStatus.eNoShow;
                poly.Station = null;
                if ( !c_Inactive.Checked )
                    lv_Tests.Items.Remove( poly );
            }
            UpdateAssistant( false );
        }

        private void mi_ReopenTest_Click(object sender, EventArgs e)
        {
            DoOpenTest();
        }

        /// <summary>
        /// Reopens only test items, and refuses ones that are offline. If the cancelled or voided
        /// bits are set, only those bits are cleared; for example, eComplete with eCancelled
        /// becomes eComplete. Otherwise the status is reset to eOpen. The row's review flag is
        /// cleared and its check-in time is set to NULL.
        /// </summary>
        private void DoOpenTest()
        {
            if(SelectedTestItem == null)
                return;
            PolygraphDetail.TestItem lvi = SelectedTestItem;
            if((lvi.Status & Tests.ELockStatus.eOffline) != 0)
            {
                MessageBox.Show(this, PolygraphsLocalization.s_OpenOffline);
                return;
            }
            if(MessageBox.Show(this, PolygraphsLocalization.s_OpenExam, 
                PolygraphsLocalization.s_OpenExamTitle, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.No)
            {
                return;
            }
            if((lvi.Status & Tests.ELockStatus.eCancelled) != 0 || (lvi.Status & Tests.ELockStatus.eVoided) != 0)
            {
                lvi.Status &= ~(Tests.ELockStatus.eCancelled | Tests.ELockStatus.eVoided);
            }
            else
            {
                lvi.Status = Tests.ELockStatus.eOpen;
            }
            string strCmd = "UPDATE testseries SET Locked=@Locked, ReviewComplete=@ReviewComplete, CheckInTime=NULL WHERE " + PrimaryKey.WhereClause;
            NonQuery q = new NonQuery(mConnMgr, strCmd);
            lvi.Key.AddWhereParms(q);
            q.AddInputParameter("@Locked", (int)lvi.Status);
            q.AddInputParameter("@ReviewComplete", false);
            q.Run();
            q.Close();
            // The reopen is logged and an event saved only after the row update has run.
            Tests.Log(mConnMgr, Tests.ETestLogging.eReOpen, lvi.Key);
            Event ev = new Event(Tests.ETestEvents.ePolygraphOpenedTest, lvi.Key);
            ev.Save(mConnMgr);
            UpdateAssistant( false );
        }

        /// <summary>
        /// Shows a floating notice, loads the questions for the item, refreshes the assistant and
        /// then closes the notice, so the notice stays up for the whole load.
        /// </summary>
        private void LoadQuestions(PolygraphDetail.TestItem inTestItem, bool inForceLoad)
        {
            FloatingMessageBox dlg = new FloatingMessageBox(PolygraphsLocalization.s_LoadingQuestionsTitle,
                PolygraphsLocalization.s_LoadingQuestions);
            dlg.Show(this);
            PolygraphDetail.LoadQuestions(mConnMgr, inTestItem, inForceLoad);
            UpdateAssistant( false );
            dlg.Close();
        }
        #endregion // Cancel, Void, NoShow, Reopen
    }
}
