/*
 * Holds the polygraph window's command handlers that act on the selected test series or scheduled
 * exam. They cover AI summaries of a questionnaire, detail reports, documents, voiding, logout and
 * check-in undo, scheduling, date and search navigation, a tab-separated export and the exam log
 * viewer. Most handlers read SelectedTestItem or SelectedScheduledPoly, write changes through
 * mConnMgr with parameterized NonQuery updates, and then refresh lv_Tests or the assistant. The
 * flags mPreparingSearch, mBuildingList and mLoading stop change handlers from reloading while the
 * form is setting its own controls. Closing the form sets flags that stop the background update
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;

using HQ.ActionSys;
using HQ.Accounting;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using Forge.OpenAI.Models.ChatCompletions;
using Forge.OpenAI.Models.Shared;
using static HQ.Tests;

namespace HQ
{
    public partial class PolygraphWindow : System.Windows.Forms.Form
    {	
        /// <summary>
        /// Builds plain text from the selected test's active questions and answers, sends it with a
        /// summary instruction as one user message to the OpenAI chat completion service, and shows
        /// the reply in an RTFEditor dialog. It returns quietly when nothing is selected or no chat
        /// service exists after setup.
        /// </summary>
        protected async Task SummarizeTestQuestions()
        {
            if (SelectedTestItem == null)
                return;

            // The progress box is closed on both exit paths that follow it: when no chat service
            // is found, and after the response arrives.
            FloatingMessageBox? progress = new FloatingMessageBox("Summarizing Questionnaire", "Please wait while the summary is created.");
            progress?.Show(this);

            PolygraphDetail.TestItem poly = SelectedTestItem;

            // Questions are loaded on demand, so poly.Questions must be filled here before the
            // loop below reads it.
            if (!poly.QuestionsLoaded)
            {
                // Load the questions.
                LoadQuestions(poly, false);
            }

            // Setup is awaited before the static OpenAI instance is read. The pattern match then
            // binds chatService, and the method returns if OpenAI or its service is null.
            await HQ.ActionSys.ActionProcessor.SetupOpenAI(mConnMgr);

            if (HQ.ActionSys.ActionProcessor.OpenAI?.ChatCompletionService is not {} chatService)
            {
                progress?.Close();
                return;
            }

            StringBuilder sb = new StringBuilder();

            // Add the current question and it's response, if any, to the prompt.
            foreach (PolygraphDetail.IQuestion question in poly.Questions)
            {
                if (question.Inactive)
                    continue;

                // Only question types whose enum value is at or below eExamControl go into the
                // prompt. Each one adds its full text line and then an "Answer:" line, which reads
                // "Not answered" when Answer is null.
                if (question.QuestionType <= Tests.EQuestionTypes.eExamControl)
                {
                    sb.AppendLine(question.FullQuestionText(mConnMgr, CLang.Default, poly));

                    if (question.Answer == null)
                    {
                        sb.AppendLine($"Answer: Not answered");
                    }
                    else
                    {
                        sb.AppendLine($"Answer: {question.Answer.Text}");
                    }
                }
            }

            // The instruction is placed in front of the collected questions, so the model gets the
            // whole questionnaire in one message.
            const string initialPrompt = $"Create a summary of the following questionnaire while paying attention to any contradictions in the examinee's answers:\r\n\r\n";
            var chatRequest = new ChatCompletionRequest(Forge.OpenAI.Models.ChatCompletions.ChatMessage.CreateFromUser(initialPrompt + sb.ToString()))
            {
                // The model name is the server value CHATGPT_MODEL, and gpt-4o when that value is
                // not set.
                SetResponseFormatWithEnum = ResponseFormats.Text,
                Model = mConnMgr.GetServerValue("CHATGPT_MODEL", "gpt-4o", false)
            };

            var response = await chatService.GetAsync(chatRequest, CancellationToken.None);

            progress?.Close();

            // A null response or one not marked as a success is logged with its error text and
            // reported in a message box. No editor opens in that case.
            if (response is null || !response.IsSuccess)
            {
                HQ.App.Logger.gLogger.Error("Failed to summarize document: " + response?.ErrorMessage, null);
                MessageBox.Show("Failed to summarize document.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            // Only the first choice's content is used. An empty reply opens no editor.
            var responseString = response.Result!.Choices[0].Message.Content.ToString();

            if (!string.IsNullOrEmpty(responseString))
            {
                var editor = new RTFEditor(responseString, false);
                editor.ShowDialog(this);
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it. The report is printed in the test's own
        /// language.
        /// </summary>
        protected async void PrintDetailReport()
        {
            if (SelectedTestItem == null)
                return;

            PolygraphDetail.TestItem poly = SelectedTestItem;

            await PolygraphDetail.PrintDetailReport(mConnMgr, poly, poly.Language);
        }
        /// <summary>
        /// Stops background refreshing by pausing updates and setting the update thread's Cancel
        /// flag.
        /// </summary>
        private void PolygraphWindow_Closed(object sender, EventArgs e)
        {
            mPauseUpdate = true;
            mUpdateThread.Cancel = true;
        }
        /// <summary>
        /// Sets the same two flags as the Closed handler when the main form announces termination.
        /// </summary>
        private void MainForm_TerminationNotification()
        {
            mPauseUpdate = true;
            mUpdateThread.Cancel = true;
        }

        #region Edit Menu
        private void mi_Docs_Click(object sender, System.EventArgs e)
        {
            DoDocuments();
        }
        /// <summary>
        /// Opens a Documents window for the selected item. A selected test takes precedence over a
        /// selected scheduled exam. The owner is the employee when one is known, and the scheduled
        /// exam otherwise.
        /// </summary>
        private void DoDocuments()
        {
            PolygraphDetail.TestItem test = SelectedTestItem;
            ScheduledPolygraph poly = SelectedScheduledPoly;

            PrimaryKey emp_key = null;
            PrimaryKey sch_key = null;

            if (test != null)
            {
                emp_key = test.EmployeeKey;
            }
            else if (poly != null)
            {
                emp_key = poly.EmployeeKey;
                sch_key = poly.Key;
            }

            // sch_key stays null when a test was selected. In that case the documents are tied to
            // the test series; otherwise they are tied to the scheduled exam.
            if (emp_key != null)
            {
                Documents docs;
                if (sch_key == null)
                {
                    docs = new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, emp_key, (string)null, PrimaryKey.EOwner.eTestSeries, test.Key);
                }
                else
                {
                    docs = new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, emp_key, (string)null, PrimaryKey.EOwner.eSchPolygraph, sch_key);
                }

                // The default-receivable flag is set only when the documents belong to an
                // employee.
                docs.SetDefReceiveable = true;
                docs.Show(this);
            }
            else if ( sch_key != null )
            {
                // A scheduled exam without an employee is used both as the owner and as the link
                // of its documents.
                Documents docs = new Documents(mConnMgr, PrimaryKey.EOwner.eSchPolygraph, sch_key, (string)null, PrimaryKey.EOwner.eSchPolygraph, sch_key);
                docs.Show(this);
            }

            // The assistant is refreshed whether or not a documents window opened.
            UpdateAssistant(false);
        }
        private void b_EditPerson_Click(object sender, System.EventArgs e)
        {
            DoEditPerson();
        }
        private void b_EditSchedule_Click(object sender, System.EventArgs e)
        {
            DoEditSchedule();
        }
        private async void b_Checkin_Click(object sender, System.EventArgs e)
        {
            await DoCheckIn();
        }
        private void b_PrintAnswers_Click(object sender, System.EventArgs e)
        {
            PrintResponseReport();
        }
        /// <summary>
        /// Holding Shift while clicking Detail Report runs the AI questionnaire summary instead of
        /// the printed report.
        /// </summary>
        private async void b_DetailReport_Click(object sender, System.EventArgs e)
        {
            if (App.Utilities.IsShiftKeyDown())
            {
                await SummarizeTestQuestions();
            }
            else
            {
                PrintDetailReport();
            }
        }
        private async void b_Review_Click(object sender, System.EventArgs e)
        {
            await CompleteReview();
        }

        private void b_Prepare_Click(object sender, System.EventArgs e)
        {
            DoPrepare();
        }
        private void b_PreTest_Click(object sender, System.EventArgs e)
        {
            DoPretest();
        }
        private void b_BeginExam_Click(object sender, System.EventArgs e)
        {
            DoExam();
        }
        private void b_PostTest_Click(object sender, System.EventArgs e)
        {
            DoPosttest();
        }
        private void b_Finalize_Click(object sender, System.EventArgs e)
        {
            CompleteTest();
        }
        private void b_ManageExam_Click(object sender, System.EventArgs e)
        {
            ManageExam();
        }
        #endregion

        private void PolygraphWindow_Load(object sender, System.EventArgs e)
        {
		
        }

        private async void mi_VoidTest_Click(object sender, System.EventArgs e)
        {
            await DoVoidTest();
        }
        
        /// <summary>
        /// Voids the selected test series or, failing that, the selected scheduled exam. Each path
        /// asks for confirmation, turns the payment into a prepayment and clears the payment keys.
        /// It then writes the voided status to the database and logs the change before removing the
        /// entry from the list.
        /// </summary>
        private async Task DoVoidTest()
        {
	        PolygraphDetail.TestItem test = SelectedTestItem;
            ScheduledPolygraph poly = SelectedScheduledPoly;

	        if ( test != null )
	        {
                // Voiding a test needs the kVoidExams permission. A test whose Status already has
                // the eVoided bit is rejected.
                if (!mConnMgr.Allows(Permissions.kVoidExams))
                {
                    MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_PermErrVoid);
                    return;
                }

                if ((test.Status & Tests.ELockStatus.eVoided) != 0)
                {
                    MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_VoidVoid);
                    return;
                }

                string custom_message = "";

                // For VerifEye tests, an extra warning is placed in front of the localized
                // confirmation text.
                if (test.TestTypeFlags.HasFlag(ETestTypes.eVerifEye))
                {
                    // Add additional warning about verifeye.  We'll delete it.
                    custom_message = "This exam is a VerifEye test. If voided, any associated VerifEye data will be deleted and any links sent prevously will be invalid.  ";
                }

                // Button2 (No) is the default button, so pressing Enter does not void the test.
                if (MessageBox.Show(this, custom_message + HQ.Polygraphs.PolygraphsLocalization.s_VoidExam, HQ.Polygraphs.PolygraphsLocalization.s_VoidExamTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			        return;

		        // Test has been found, mark it voided
		        PaymentInfo.ChangeToPrepayment(mConnMgr, test.PaymentKey);
		        // After the payment is turned into a prepayment, the test drops its payment key. A
		        // linked schedule that still holds a payment key is cleared and saved too.
		        test.PaymentKey = null;

                if (test.ScheduledPolygraph?.PaymentKey != null)
                {
			        test.ScheduledPolygraph.PaymentKey = null;
			        ScheduleOnePolygraph.DoSave(mConnMgr, test.ScheduledPolygraph);
		        }

                // eVoided is OR-ed into Status so the other lock bits are kept. The combined value
                // is what goes into the Locked column.
                test.Status |= Tests.ELockStatus.eVoided;

		        // One UPDATE stores the new lock bits, marks the review complete and clears the
		        // payment reference. The row is matched through the where parameters that test.Key
		        // adds.
		        string query = "UPDATE testseries SET Locked=@Locked, ReviewComplete=@ReviewComplete, FK_Payments=@FK_Payments WHERE " + PrimaryKey.WhereClause;
                NonQuery  modify = new NonQuery(mConnMgr, query);

		        test.Key.AddWhereParms(modify);
		        modify.AddInputParameter("@Locked", (int)test.Status);
                modify.AddInputParameter("@ReviewComplete", true);
		        modify.AddInputParameter("@FK_Payments", (PrimaryKey)null);
		        await modify.RunAsync();
		        modify.Close();

                // VerifEye data is deleted only after the database update has been awaited.
                if (test.TestTypeFlags.HasFlag(ETestTypes.eVerifEye))
                {
                    await DeleteVerifEyeExam(test);
                }

	            // And add a history item
	            Employee.AddHistoryEntry(test.EmployeeKey, mConnMgr, Employee.EEvents.ePolygraphVoided, HQ.Polygraphs.PolygraphsLocalization.s_VoidHist, test.TestName);
		        // Badge charges tied to this test series are voided. Then the void is logged and
		        // an ePolygraphVoided event is saved.
		        Badges.VoidCharges(mConnMgr, test.ClientKey, null, test.Key, PrimaryKey.EOwner.eTestSeries );
                await Tests.Log(mConnMgr, Tests.ETestLogging.eVoided, test.Key);
		
		        Event voided = new Event(Tests.ETestEvents.ePolygraphVoided, test.Key);
                voided.Save(mConnMgr);

		        // Update the list NOTE: this assumes that non-voided tests are being shown
		        lv_Tests.Items.Remove(test);
            }
            else if ( poly != null )
	        {
                // Rescheduled entries are refused, and the user is told to void the exam entry
                // that replaced them.
                if (poly.CurStatus == Tests.ESchPolyStatus.eRescheduled)
                {
                    MessageBox.Show(this, "This exam was rescheduled. Please review the actual exam entry.", "Rescheduled Exam", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                if (MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_VoidExamSch, HQ.Polygraphs.PolygraphsLocalization.s_VoidExamTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
			        return;

		        // Like a test, the scheduled exam's payment becomes a prepayment. The UPDATE then
		        // sets eVoided, frees the station and clears the payment reference.
		        PaymentInfo.ChangeToPrepayment(mConnMgr, poly.PaymentKey);
		        poly.PaymentKey = null;

		        string query = "UPDATE sch_polygraph SET Status=@Status,Station=@Station, FK_Payments=@FK_Payments WHERE " + PrimaryKey.WhereClause;
                NonQuery  modify = new NonQuery(mConnMgr, query);

		        poly.Key.AddWhereParms(modify);
		        modify.AddInputParameter("@Status", (int)Tests.ESchPolyStatus.eVoided);
		        modify.AddInputParameter("@Station", (PrimaryKey)null);
		        modify.AddInputParameter("@FK_Payments", (PrimaryKey)null);
		        await modify.RunAsync();
		        modify.Close();

                await Tests.Log(mConnMgr, Tests.ESchLogging.eVoided, poly.Key);

                // The in-memory object is changed only after the database write, so that it
                // matches the stored row.
                poly.CurStatus = Tests.ESchPolyStatus.eVoided;
                poly.Station = null;

                // The entry stays visible only when both Inactive and Show Voids are checked;
                // otherwise it is removed from the list.
                if (!c_Inactive.Checked || !mi_ShowVoids.Checked)
                {
                    lv_Tests.Items.Remove(poly);
                }
	        }
        }

        /// <summary>
        /// Logs out the selected test by clearing the eLoggedIn bit, logging the event and storing
        /// the new Locked value. It then refreshes the list item and the assistant. A test that is
        /// not logged in only gets a message.
        /// </summary>
        private void mi_LogoutUser_Click(object sender, System.EventArgs e)
        {
            PolygraphDetail.TestItem test = SelectedTestItem;

	        if ( test == null )
		        return;

	        if ((test.Status & Tests.ELockStatus.eLoggedIn) == 0)
	        {
		        MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_NotLoggedIn);
                return;
	        }

	        if (MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_Logout, HQ.Polygraphs.PolygraphsLocalization.s_LogoutTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
		        return;
	
	        // Only the eLoggedIn bit is cleared. For example, a status holding eLoggedIn and
	        // eCheckedIn keeps eCheckedIn.
	        test.Status &= ~Tests.ELockStatus.eLoggedIn;

	        Tests.Log(mConnMgr, Tests.ETestLogging.eLogout, test.Key);

	        string query = "UPDATE testseries SET Locked=@Locked WHERE " + PrimaryKey.WhereClause;
            NonQuery  modify = new NonQuery(mConnMgr, query);

	        test.Key.AddWhereParms(modify);
	        modify.AddInputParameter("@Locked", (int)test.Status);
	        modify.Run();
	        modify.Close();

            test.UpdateItems( mALFlags, mConnMgr );
            UpdateAssistant(false);
        }

        /// <summary>
        /// Reverses a check-in by clearing the eCheckedIn bit, the examiner key and name, and the
        /// check-in time. The same null examiner and time are then written to the testseries row.
        /// </summary>
        private void mi_UndoCheckin_Click(object sender, System.EventArgs e)
        {
	        if ( SelectedTestItem == null )
		        return;

            PolygraphDetail.TestItem test = SelectedTestItem;

	        if ( (test.Status & Tests.ELockStatus.eCheckedIn) == 0)
	        {
		        MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_NotCheckedIn);
                return;
	        }

	        if ( MessageBox.Show(this, HQ.Polygraphs.PolygraphsLocalization.s_UndoCheckin, HQ.Polygraphs.PolygraphsLocalization.s_UndoCheckinTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No )
		        return;

	        test.Status   = test.Status & ~Tests.ELockStatus.eCheckedIn;
	        test.ExaminerKey   = null;
	        test.ExaminerName  = "";
	        test.CheckInTime   = null;

	        // The list item is refreshed from these in-memory fields before the database write
	        // runs.
	        test.UpdateItems( mALFlags, mConnMgr );

	        string query = "UPDATE testseries SET Locked=@Locked, FK_Examiner=@FK_Examiner, CheckInTime=@CheckInTime WHERE " + PrimaryKey.WhereClause;
            NonQuery  modify = new NonQuery(mConnMgr, query);

	        test.Key.AddWhereParms(modify);
	        modify.AddInputParameter("@Locked", (int)test.Status);
	        modify.AddInputParameter("@FK_Examiner", test.ExaminerKey);
	        modify.AddInputParameter("@CheckInTime", test.CheckInTime);
	        modify.Run();
	        modify.Close();

            UpdateAssistant(false);
        }
        /// <summary>
        /// The station dialog gets the list of known scheduled exams as well as the selected one.
        /// </summary>
        private void b_Assign_Click(object sender, System.EventArgs e)
        {
            ScheduledPolygraph poly = SelectedScheduledPoly;

	        if ( poly == null )
		        return;

            AssignStation station = new AssignStation(mConnMgr, poly, mKnownScheduledPolys);
            station.ShowDialog(this);
        }
        /// <summary>
        /// Schedules a single exam starting from the displayed date. The new exam is added to the
        /// list only if its date equals mCurDate, but it is logged as scheduled in every case where
        /// the dialog was not cancelled.
        /// </summary>
        private void mi_ScheduleOne_Click(object sender, System.EventArgs e)
        {
            ScheduleOnePolygraph schedule = new ScheduleOnePolygraph(this.mConnMgr, mCurDate, null);
 	        if ( schedule.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel )
		        return;

	        ScheduledPolygraph poly = schedule.Poly;

	        if ( poly.Date == mCurDate )
	        {
                poly.DisplayFormat = ScheduledPolygraph.EDisplayFormat.ePolygraphWindow;
                poly.UpdateItems(mALFlags, mConnMgr);

                // The addition happens under a lock on the list object itself, so any code that
                // locks the same list sees the addition as one step.
                lock (mKnownScheduledPolys)
                {
                    mKnownScheduledPolys.Add(poly);
                }

		        lv_Tests.Items.Add(poly);
	        }
	
	        Tests.Log(mConnMgr, Tests.ESchLogging.eScheduled, poly.Key);
        }
        /// <summary>
        /// The full scheduling dialog is built asynchronously. Any result other than Cancel reloads
        /// the current day.
        /// </summary>
        private async void mi_Schedule_Click(object sender, System.EventArgs e)
        {
            SchedulePolygraph schedule = await SchedulePolygraph.CreateSchedulePolygraph(mConnMgr);

	        if ( schedule.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel )
		        return;

            ShowTests(mCurDate, true);
        }
        /// <summary>
        /// The back and ahead buttons move the displayed day by one with AddDays(-1) and
        /// AddDays(1).
        /// </summary>
        private void b_BackDay_Click(object sender, System.EventArgs e)
        {
            ShowTests(mCurDate.AddDays(-1), true);
        }
        private void b_SetDate_Click(object sender, System.EventArgs e)
        {
            DoSetDate();
        }
        private void b_AheadDate_Click(object sender, System.EventArgs e)
        {
            ShowTests( mCurDate.AddDays(1), true);
        }

        /// <summary>
        /// Ignored while DoSearch sets the checkbox itself; otherwise the list is rebuilt.
        /// </summary>
        private void c_Inactive_CheckedChanged(object sender, System.EventArgs e)
        {
            if (mPreparingSearch)
                return;

            RebuildList();
        }

        private void l_CurDate_DoubleClick(object sender, System.EventArgs e)
        {
            DoSetDate();
        }
        /// <summary>
        /// Shift jumps straight to today. Without it, a date picker seeded with the current date is
        /// shown, and Cancel changes nothing.
        /// </summary>
        private void DoSetDate()
        {
            if (App.Utilities.IsShiftKeyDown())
            {
                ShowTests(DateTime.Today, true);
                return;
            }

            GetOneDate getdate = new GetOneDate( HQ.Polygraphs.PolygraphsLocalization.s_SetDate, mCurDate);
            if (getdate.ShowDialog(this) == DialogResult.Cancel)
                return;

            ShowTests(getdate.Date, true);
        }
        /// <summary>
        /// A double-click edits the schedule when a scheduled exam is selected, and the person
        /// otherwise.
        /// </summary>
        private void lv_Tests_DoubleClick(object sender, EventArgs e)
        {
            if (SelectedScheduledPoly != null)
            {
                DoEditSchedule();
                return;
            }

            DoEditPerson();
        }
        private void b_Search_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Switches between date mode and search mode, treating an empty string like null (no
        /// search). mPreparingSearch stays true while c_Inactive is changed, so its handler and the
        /// filter handler do not reload. LoadTests then runs once at the end.
        /// </summary>
        void DoSearch(object inSearchField, string inText)
        {
            mPreparingSearch = true;
            mSearchText = inText;

            if (mSearchText != null && mSearchText.Length == 0)
                mSearchText = null;

            if (mSearchText == null)
            {
                b_StopSearch.Enabled = false;

                // In date mode, Inactive is ticked only for past dates. Viewing yesterday ticks
                // it; viewing today clears it.
                c_Inactive.Checked = (mCurDate < DateTime.Today);
                b_BackDay.Enabled = true;
                b_AheadDate.Enabled = true;
                b_SetDate.Enabled = true;

                l_CurDate.Text = mCurDate.ToShortDateString();
            }
            else
            {
                // In search mode, inactive entries are always included, the date buttons are
                // disabled and the date label is blanked.
                b_StopSearch.Enabled = true;

                c_Inactive.Checked = true;
                b_BackDay.Enabled = false;
                b_AheadDate.Enabled = false;
                b_SetDate.Enabled = false;

                l_CurDate.Text = "";
            }


            mPreparingSearch = false;
            LoadTests();
        }
        private void b_StopSearch_Click(object sender, EventArgs e)
        {
            // Only empties the search box text.
            t_Search.Text = "";
        }

        /// <summary>
        /// A filter change reloads the tests unless a search is being prepared or the list is being
        /// built.
        /// </summary>
        private void cb_Filter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mPreparingSearch)
                return;

            if (mBuildingList)
                return;

            LoadTests();
        }
        
        /// <summary>
        /// The checked state is toggled before the reload, so LoadTests sees the new value.
        /// </summary>
        private void mi_SearchExaminer_Click(object sender, EventArgs e)
        {
            mi_SearchExaminer.Checked = !mi_SearchExaminer.Checked;
            LoadTests();
        }
        /// <summary>
        /// The cancel and void toggles call RebuildList rather than LoadTests.
        /// </summary>
        private void mi_ShowCancels_Click(object sender, EventArgs e)
        {
            mi_ShowCancels.Checked = !mi_ShowCancels.Checked;
            RebuildList();
        }
        private void mi_ShowVoids_Click(object sender, EventArgs e)
        {
            mi_ShowVoids.Checked = !mi_ShowVoids.Checked;
            RebuildList();
        }
        /// <summary>
        /// Ignored while the form is loading. The new state is saved locally as "True" or "False"
        /// through bool.ToString before the reload.
        /// </summary>
        private void mi_ShowAutomatedTests_Click(object sender, EventArgs e)
        {
            if (mLoading)
                return;

            mi_ShowAutomatedTests.Checked = !mi_ShowAutomatedTests.Checked;
            mConnMgr.SaveLocalSetting("SHOW_AUTOMATED_TESTS", mi_ShowAutomatedTests.Checked.ToString());

            LoadTests();
        }

        /// <summary>
        /// Exports polygraph results for a date range and a picked site, contract, client or
        /// division to a tab-separated file. Cancelling either picker ends the export.
        /// </summary>
        private void mi_ExportPolys_Click(object sender, EventArgs e)
        {
            if (!mConnMgr.Allows(Permissions.kPolygraphs))
                return;

	        GetTwoDates getdate = new GetTwoDates(HQ.Polygraphs.PolygraphsLocalization.s_ExportDateRange, HQ.Polygraphs.PolygraphsLocalization.s_StartDate, DateTime.Today, HQ.Polygraphs.PolygraphsLocalization.s_EndDate, DateTime.Today, "");
	        if ( getdate.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel )
		        return;

            PickContractSite site = new PickContractSite(mConnMgr, Contract.EContractType.ePolygraph, PrimaryKey.EOwner.eUnknown, false);
            if ( site.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel )
		        return;

            // The INNER JOINs require a test series, test type, employee and client for each
            // result. The LEFT JOINs keep results that lack a schedule, authorization, contract,
            // site, answer or examiner.
            const string inner_join_clause =
                " INNER JOIN testseries ON testresults.FK_TestSeries=testseries.PK_Index" +
                " INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index" +
                " LEFT JOIN sch_polygraph ON testseries.PK_Index=sch_polygraph.FK_TestSeries" +
                " INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index" +
                " INNER JOIN clients ON testseries.FK_Clients=clients.PK_Index" +
                " LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index" +
                " LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index" +
                " LEFT JOIN sites ON testseries.Location=sites.PK_Index" +
                " LEFT JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index" +
                " LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index" +
                " LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index" +
                " LEFT JOIN employees AS Examiner ON testexaminers.FK_Employees=Examiner.PK_Index";

            // Only top-level results (ParentTest IS NULL) of the polygraph test type are exported.
            const string base_where_clause =
                " WHERE testresults.ParentTest IS NULL AND testtypes.Type=@Type";

            string where_clause = "";
	        // The most specific selection wins, checked in the order site, contract, client,
	        // division. With no selection, no extra filter is added.
	        if ( site.SiteKey != null )
	        {
		        where_clause = " AND testseries.Location=" + site.SiteKey.Index.ToString();
	        }
	        else if ( site.ContractKey != null )
	        {
		        where_clause = " AND poly_auths.FK_Contracts=" + site.ContractKey.Index.ToString();
	        }
	        else if ( site.ClientKey != null )
	        {
		        where_clause = " AND clients.PK_Index=" + site.ClientKey.Index.ToString();
	        }
	        else if ( site.DivisionKey != null )
	        {
		        long div = site.DivisionKey.Index;
		        // A division matches when the client, the contract or the site belongs to it.
		        where_clause = " AND (clients.FK_Divisions=" + div.ToString() + " OR contracts.FK_Divisions=" + div.ToString() + " OR sites.FK_Divisions=" + div.ToString() + ")";
	        }

	        // Reviewed exams with a scheduled DateTime are filtered by that scheduled time. All
	        // other exams are filtered by the result's TestDate. Rows are sorted by examiner name
	        // and then by test date.
	        string query = 
		        "SELECT testseries.PK_Index, testseries.PK_Modified, testseries.Locked,testseries.FK_Examiner, testseries.ReviewComplete, testseries.CheckInTime, testseries.Comments" +
                ",employees.PK_Index AS EmployeeKey, employees.FirstName, employees.LastName" +
                ",testtypes.Name AS TestName, testtypes.PK_Index AS TestTypeKey" +
		        ",clients.Name AS ClientName, clients.PK_Index AS ClientKey" +
		        ",users.FullName AS ExaminerName, Examiner.FirstName AS ExaminerFName, Examiner.LastName AS ExaminerLName, testexaminers.License AS PELicense" +
		        ",sites.Name AS Location" +
		        ",testresults.TestDate, testanswers.Descr" +
		        " FROM testresults" +
		        inner_join_clause +
		        base_where_clause + where_clause +
                "    AND ((sch_polygraph.`DateTime` IS NOT NULL AND testseries.ReviewComplete<>0" +
                "     AND sch_polygraph.`DateTime`>=@StartDate AND sch_polygraph.`DateTime`<@EndDate) " +
                "    OR ((sch_polygraph.`DateTime` IS NULL OR testseries.ReviewComplete=0) AND testresults.TestDate>=@StartDate AND testresults.TestDate<@EndDate)) ORDER BY ExaminerName, TestDate";

            Query find = new Query(mConnMgr, query, "testresults");
            find.AddInputParameter("@Type", (int)Tests.ETestTypes.ePolygraph);
	        find.AddInputParameter("@StartDate", getdate.Date1);
            // The end bound is midnight after the chosen end day and is compared with <, so the
            // whole end day is included. For example, end day N gives N+1 at 00:00.
            find.AddInputParameter("@EndDate", getdate.Date2.Date.AddDays(1));
	        DataTable table = find.Run();
	        find.Close();
            // The user is told when nothing matches, before any file dialog is shown.
            if (table.Rows.Count == 0)
            {
                MessageBox.Show(HQ.Polygraphs.PolygraphsLocalization.s_ExportFail);
                return;
            }

	        if ( saveFileDialog1.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel )
		        return;

            // The writer is opened with append set to false, so an existing file is overwritten.
            StreamWriter writer = new StreamWriter(new FileInfo(saveFileDialog1.FileName).FullName, false);

            foreach (DataRow row in table.Rows)
            {
                string employee_name = String.Format("{0}, {1}", row["LastName"] as String, row["FirstName"] as String);
                // Locked is read as a long and cast to ELockStatus to get its status text.
                string status = Tests.Status((Tests.ELockStatus)(long)row["Locked"]);
                string examiner_name = row["ExaminerName"] as String;
                // When the user's full name is null or empty, the examiner's employee first and
                // last names are used instead.
                if (examiner_name == null || examiner_name.Length == 0)
                {
                    string examiner_fname = row["ExaminerFName"] as String;
                    string examiner_lname = row["ExaminerLName"] as String;
                    examiner_name = $"{examiner_fname} {examiner_lname}";
                }
                // Ten tab-separated fields: examiner, license, test date, "Last, First" employee
                // name, client, test, status, answer description, "Reviewed" or blank, and
                // location.
                string export = string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}",
                      examiner_name, row["PELicense"] as String, ((DateTime)row["TestDate"]).ToShortDateString(), employee_name, row["ClientName"] as String, row["TestName"] as String, status,
                      row["Descr"] as String, Query.ExtractBool(row, "ReviewComplete") ? "Reviewed" : "", row["Location"] as String);

                writer.WriteLine(export);
            }

            writer.Close();
        }

        private void PolygraphWindow_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Closing sets only the update thread's Cancel flag; the Closed handler also pauses
            // updates.
            mUpdateThread.Cancel = true;
        }

        /// <summary>
        /// Shows the log entries for the selected test and its schedule, or for the selected
        /// scheduled exam, in a list with the time between entries.
        /// </summary>
        private void mi_ExamLog_Click(object sender, EventArgs e)
        {
            PolygraphDetail.TestItem? test = SelectedTestItem;
            ScheduledPolygraph? scheduled = SelectedScheduledPoly;

            if (test == null && scheduled == null)
                return;

            // The schedule key comes from the test's linked schedule, or else from the selected
            // scheduled exam. The test-series key is present only when a test is selected. Rows
            // matching either key are returned.
            PrimaryKey? KeyToUse = test?.ScheduledPolygraph?.Key ?? scheduled?.Key;

            const string query =
                "SELECT testlog.*, users.FullName" +
                " FROM testlog LEFT JOIN users ON testlog.PK_User=users.PK_Index" +
                " WHERE (FK_TestSeries IS NOT NULL AND FK_TestSeries=@FK_TestSeries) OR (FK_Schedule IS NOT NULL AND FK_Schedule=@FK_Schedule)" +
                " ORDER BY LogDate";

            Query find = new Query(mConnMgr, query, "testlog");
            find.AddInputParameter("@FK_Schedule", KeyToUse);
            find.AddInputParameter("@FK_TestSeries", test?.Key);
            DataTable table = find.Run();
            find.Close();

            PKListDialog dialog;
	        // When the current user's key index is 1, the title also shows the index of the test
	        // key, or else the schedule key.
	        if (mConnMgr.UserKey.Index == 1)
            {
                PrimaryKey? KeyForDebugging = test?.Key ?? scheduled?.Key;
                dialog = new PKListDialog($"{HQ.Polygraphs.PolygraphsLocalization.s_TestLog}: {KeyForDebugging.Index}", HQ.Polygraphs.PolygraphsLocalization.s_ExamLog, false, false);
            }
            else
            {
                dialog = new PKListDialog(HQ.Polygraphs.PolygraphsLocalization.s_TestLog, HQ.Polygraphs.PolygraphsLocalization.s_ExamLog, false, false);
            }
            // The column widths of 100, 100, 140 and 40 match the four strings built for each row
            // below.
            dialog.AddColumn(HQ.Polygraphs.PolygraphsLocalization.s_ColUser, 100);
            dialog.AddColumn(HQ.Polygraphs.PolygraphsLocalization.s_ColEvent, 100);
            dialog.AddColumn(HQ.Polygraphs.PolygraphsLocalization.s_ColDateTime, 140);
            dialog.AddColumn(HQ.Polygraphs.PolygraphsLocalization.s_ColDelta, 40);

            DateTime LastEvent = DateTime.MinValue;
            bool FirstEvent = true;
            foreach (DataRow row in table.Rows)
            {
                // LogDate is converted to local time before it is displayed and before the gap to
                // the previous row is measured.
                DateTime added = ((DateTime)row["LogDate"]).ToLocalTime();
	            int change = (int) row["Type"];

	            string change_name;

	            // The Type code is read with the schedule logging enum when the row has
	            // FK_Schedule, and with the test logging enum otherwise.
	            if ( !row.IsNull("FK_Schedule") )
		            change_name = Tests.TestLogging((Tests.ESchLogging)change);
	            else
		            change_name = Tests.TestLogging((Tests.ETestLogging)change);

                // The last column is the gap in minutes since the previous row, with one decimal;
                // for example, 90 seconds gives "1.5". It is blank for the first row. Rows arrive
                // ordered by LogDate.
                string[] rowString = {
                    row.IsNull("FullName") ? "" : row["FullName"] as String,
                    change_name,
                    string.Format("{0} {1}", added.ToShortDateString(), added.ToShortTimeString()),
                    FirstEvent ? "" : string.Format("{0:N1}", (added - LastEvent).TotalMinutes)
                };
                dialog.AddRow(row, rowString);
                FirstEvent = false;
                LastEvent = added;
            }
            dialog.ShowDialog(this);
        }
    }
}
