/*
 * Exercises the polygraph board's actions against the shared test database. PolygraphData.Make
 * sets up the client, examinee and test type, and NewExam creates exams or
 * ScheduleOnePolygraph.DoSave creates bookings. OnTheBoard opens a PolygraphWindow, waits for the
 * item to appear, selects it and hands the window to the test body. Each action then calls a
 * private handler, and PolygraphData.Answer or Confirm fills in the dialog or message box the
 * action raises. Results are checked in testseries, actions_events, notes, charges and related
 * tables.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// The board's actions on a selected exam whose question is a dialog the code lets a caller
    /// answer (J130 cancel, no-show, reopen, logout, permission; J127 review; J129 answers; ...).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class BoardActionTests
    {
        /// <summary>
        /// The collection fixture xUnit hands to every test instance; each test opens its ConnMgr
        /// from it.
        /// </summary>
        private readonly TestDatabase mDb;

        /// <summary>
        /// xUnit builds a new instance for each test and injects the shared fixture.
        /// </summary>
        public BoardActionTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Opens a board window, waits for inSeries to show as a TestItem in lv_Tests, selects it
        /// and runs inAct. The board's list fills after the window shows, so the wait comes first.
        /// The finally block pumps messages and closes the window even when the body fails.
        /// </summary>
        private static void OnTheBoard(ConnMgr inConnMgr, PrimaryKey inSeries, Action<PolygraphWindow, PolygraphDetail.TestItem> inAct)
        {
            PolygraphWindow board = new PolygraphWindow(inConnMgr, null);
            try
            {
                board.Show();
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                // A lambda rather than a saved item, so each call finds the item again in the list
                // as it is at that moment.
                Func<PolygraphDetail.TestItem> item = () => tests.Items.OfType<PolygraphDetail.TestItem>().FirstOrDefault(i => i.Key == inSeries);
                // PumpUntil keeps the board processing messages until the item appears or its
                // limit of 30 runs out; the assertion fails on a timeout.
                Assert.True(PolygraphData.PumpUntil(() => item() != null, 30, board));
                // The handlers called in inAct act on the board's selection, so the item must be
                // selected first.
                item().Selected = true;
                inAct(board, item());
            }
            finally
            {
                // Lets work the actions queued on the window finish before Close.
                Application.DoEvents();
                board.Close();
            }
        }

        /// <summary>
        /// J130: Cancel on an open exam, answered Yes with a comment, marks the exam cancelled and
        /// reviewed, keeps the comment and takes the exam off the board.
        /// </summary>
        [Fact]
        public void CancellingAnExamMarksItCancelledWithTheComment()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Cancel");
            PrimaryKey series = d.NewExam(connMgr);

            // Task.Wait with a timeout returns false rather than throwing, so a cancel that never
            // finishes is caught by the assertions that follow.
            OnTheBoard(connMgr, series, (board, item) =>
            {
                // Answers the GetComment dialog that the cancel action raises: it fills in the
                // comment and presses Save.
                using (PolygraphData.Answer<GetComment>(dlg =>
                {
                    PolygraphData.Find<TextBox>(dlg, "tb_Comments").Text = "Examinee called in sick";
                    PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                }))
                {
                    ((Task)PolygraphData.Call(board, "DoCancelTest")).Wait(30000);
                }
                // The cancelled exam's item must have left the board's list.
                Assert.DoesNotContain(item, PolygraphData.Find<ListView>(board, "lv_Tests").Items.Cast<ListViewItem>());
            });

            DataRow row = PolygraphData.Row(connMgr, "testseries", series);
            // Locked is a set of flags; the cancelled bit must be on, whatever other bits are set.
            Assert.NotEqual(0L, Convert.ToInt64(row["Locked"]) & PolygraphData.TestsEnum("ELockStatus", "eCancelled"));
            Assert.Equal("Examinee called in sick", row["Comments"]);
            // Cancelling also marks the exam reviewed.
            Assert.True(Convert.ToBoolean(row["ReviewComplete"]));
            // Single: the cancel action records its event exactly once.
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT * FROM actions_events WHERE Event=@E AND OwnerKey=@S",
                "@E", PolygraphData.TestsEnum("ETestEvents", "ePolygraphCancelled"), "@S", series));
        }
            /// <summary>
        /// J130: No Show on an open exam, answered Yes with a comment, marks it a no-show and
        /// reviewed, keeps the comment and takes it off the board; Reopen on a checked-in exam
        /// that was cancelled clears only the cancelled bit and the review mark.
        /// </summary>
        [Fact]
        public void ANoShowIsRecordedAndReopeningClearsOnlyTheCancel()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "NoShow");
            PrimaryKey noShow = d.NewExam(connMgr);
            // The second exam is passed true, as other exams in these tests are; its Locked value
            // is then overwritten directly below.
            PrimaryKey cancelled = d.NewExam(connMgr, true);
            long checkedIn = PolygraphData.TestsEnum("ELockStatus", "eCheckedIn");
            // Sets the exam to checked-in plus cancelled, the state Reopen is meant to undo.
            Update(connMgr, "UPDATE testseries SET Locked=@L WHERE PK_Index=@K", "@L", checkedIn | PolygraphData.TestsEnum("ELockStatus", "eCancelled"), "@K", cancelled);

            OnTheBoard(connMgr, noShow, (board, item) =>
            {
                using (PolygraphData.Answer<GetComment>(dlg =>
                {
                    PolygraphData.Find<TextBox>(dlg, "tb_Comments").Text = "Did not arrive";
                    PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                }))
                {
                    ((Task)PolygraphData.Call(board, "DoNoShowTest")).Wait(30000);
                }
                Assert.DoesNotContain(item, PolygraphData.Find<ListView>(board, "lv_Tests").Items.Cast<ListViewItem>());
            });
            // A second board window is opened, selecting the cancelled exam this time.
            OnTheBoard(connMgr, cancelled, (board, item) =>
            {
                using (PolygraphData.Confirm())
                {
                    // The menu handler is called directly with a null sender and empty args, as
                    // the menu would invoke it.
                    PolygraphData.Call(board, "mi_ReopenTest_Click", null, EventArgs.Empty);
                }
            });

            DataRow row = PolygraphData.Row(connMgr, "testseries", noShow);
            DataRow reopened = PolygraphData.Row(connMgr, "testseries", cancelled);
            // Locked must equal the no-show flag alone, not merely contain it.
            Assert.Equal(PolygraphData.TestsEnum("ELockStatus", "eNoShow"), Convert.ToInt64(row["Locked"]));
            Assert.True(Convert.ToBoolean(row["ReviewComplete"]));
            Assert.Equal("Did not arrive", row["Comments"]);
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT * FROM actions_events WHERE Event=@E AND OwnerKey=@S",
                "@E", PolygraphData.TestsEnum("ETestEvents", "ePolygraphNoShow"), "@S", noShow));
            // Only the checked-in bit is left, so Reopen removed just the cancelled bit.
            Assert.Equal(checkedIn, Convert.ToInt64(reopened["Locked"]));
            Assert.False(Convert.ToBoolean(reopened["ReviewComplete"]));
            // Reopening leaves CheckInTime null.
            Assert.True(reopened.IsNull("CheckInTime"));
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT * FROM actions_events WHERE Event=@E AND OwnerKey=@S",
                "@E", PolygraphData.TestsEnum("ETestEvents", "ePolygraphOpenedTest"), "@S", cancelled));
        }

        /// <summary>
        /// J130: Log Out User on a logged-in exam clears only the login and logs the logout; Enter
        /// Permission notes who allowed the reschedule and opens the booking to self-scheduling.
        /// </summary>
        [Fact]
        public void LogoutKeepsTheCheckInAndAPermissionReopensSelfScheduling()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Logout");
            PrimaryKey series = d.NewExam(connMgr, true);
            long checkedIn = PolygraphData.TestsEnum("ELockStatus", "eCheckedIn");
            // The exam starts both checked in and logged in; logout must take only the logged-in
            // bit away.
            Update(connMgr, "UPDATE testseries SET Locked=@L WHERE PK_Index=@K", "@L", checkedIn | PolygraphData.TestsEnum("ELockStatus", "eLoggedIn"), "@K", series);
            // The booking's SchOptions is this no-self-scheduling flag plus bit 1, so the
            // permission must clear one flag and keep the other.
            int noSelf = (int)HQ.Polygraphs.PolyScheduler.EOptions.eNoSelfScheduling;
            // The booking is linked to the exam through FK_TestSeries, so the board's permission
            // action on the exam finds it.
            PrimaryKey booking = PolygraphData.Insert(connMgr, "sch_polygraph", "FK_Clients", d.Client, "FK_Employees", d.Examinee,
                "FK_PolyAuths", d.PolyAuth, "FK_TestTypes", d.TestType, "FK_TestSeries", series, "DateTime", DateTime.Now,
                "FirstName", "Dana", "LastName", "Logout", "SchOptions", noSelf | 1, "Status", 1 /* eInUse */);

            OnTheBoard(connMgr, series, (board, item) =>
            {
                using (PolygraphData.Confirm())
                {
                    // Confirms the logout question.
                    PolygraphData.Call(board, "mi_LogoutUser_Click", null, EventArgs.Empty);
                }
                // ReschedulePerm's controls are reached through its fields, and OK is pressed once
                // both texts are filled in.
                using (PolygraphData.Answer<ReschedulePerm>(dlg =>
                {
                    ((TextBox)PolygraphData.Field(dlg, "t_GivenBy")).Text = "Ann Ames (HR)";
                    ((TextBox)PolygraphData.Field(dlg, "t_Comments")).Text = "Family emergency";
                    ((Button)PolygraphData.Field(dlg, "b_OK")).PerformClick();
                }))
                {
                    PolygraphData.Call(board, "mi_EnterPermission_Click", null, EventArgs.Empty);
                }
            });

            DataRow exam = PolygraphData.Row(connMgr, "testseries", series);
            // Locked is back to checked-in only: the login bit is gone and the check-in is kept.
            Assert.Equal(checkedIn, Convert.ToInt64(exam["Locked"]));
            // Single: exactly one logout entry is written to testlog.
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT * FROM testlog WHERE FK_TestSeries=@S AND Type=@T",
                "@S", series, "@T", PolygraphData.TestsEnum("ETestLogging", "eLogout")));
            // (noSelf | 1) becomes 1: the no-self-scheduling flag is cleared and the other bit
            // kept.
            Assert.Equal(1, Convert.ToInt32(PolygraphData.Row(connMgr, "sch_polygraph", booking)["SchOptions"]));
            // The permission writes one note on the exam, holding both who gave it and the
            // comment.
            string note = (string)PolygraphData.Rows(connMgr, "SELECT Note FROM notes WHERE Owner=@O AND OwnerKey=@K",
                "@O", (int)PrimaryKey.EOwner.eTestSeries, "@K", series).Single()["Note"];
            Assert.Contains("Ann Ames (HR)", note);
            Assert.Contains("Family emergency", note);
        }

        /// <summary>
        /// J127: Review refuses an exam carrying an error flag without asking; on a completed exam,
        /// answered Yes with a comment, it marks the exam reviewed, takes it off the board, bills
        /// the client the exam charge with the comment and records the reviewed event.
        /// </summary>
        [Fact]
        public void ReviewRefusesAnErrorFlagAndBillsACompletedExam()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Review");
            // This answer of the test type has no instrument code; the completed exam's results
            // are set to it below.
            PrimaryKey nsr = PolygraphData.Insert(connMgr, "testanswers", "FK_TestTypes", d.TestType, "Descr", "No Significant Response",
                "InstCode", PolygraphData.TestsEnum("EInstCode", "eNoInstCode"));
            // Both flags together mark an exam as completed for review.
            long complete = PolygraphData.TestsEnum("ELockStatus", "eComplete") | PolygraphData.TestsEnum("ELockStatus", "eCheckedIn");
            PrimaryKey flagged = d.NewExam(connMgr, true);
            PrimaryKey done = d.NewExam(connMgr, true);
            // flag 17 (Checklist Incomplete) is an error flag (db/11)
            Update(connMgr, "UPDATE testseries SET Locked=@L, ALFlags=@F WHERE PK_Index=@K", "@L", complete, "@F", 1L << 17, "@K", flagged);
            // The second exam is completed the same way but carries no flag.
            Update(connMgr, "UPDATE testseries SET Locked=@L WHERE PK_Index=@K", "@L", complete, "@K", done);
            // Every result of the clean exam gets the answer made above.
            Update(connMgr, "UPDATE testresults SET FK_TestAnswers=@A WHERE FK_TestSeries=@K", "@A", nsr, "@K", done);
            // Starts false and is set only if the comment dialog opens, so it also stays false if
            // review was never offered.
            bool asked = false;

            OnTheBoard(connMgr, flagged, (board, item) =>
            {
                // If the comment dialog opens for the flagged exam, the flag is set; Confirm with
                // OK closes the message box the refusal shows.
                using (PolygraphData.Answer<GetComment>(dlg => asked = true))
                using (PolygraphData.Confirm(DialogResult.OK))
                {
                    ((Task)PolygraphData.Call(board, "CompleteReview")).Wait(30000);
                }
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                // The flagged item is deselected so that only the clean exam is selected for the
                // second review.
                item.Selected = false;
                // Waits until the clean exam is on the board before selecting it.
                Assert.True(PolygraphData.PumpUntil(() => tests.Items.OfType<PolygraphDetail.TestItem>().Any(i => i.Key == done), 30, board));
                tests.Items.OfType<PolygraphDetail.TestItem>().Single(i => i.Key == done).Selected = true;
                using (PolygraphData.Answer<GetComment>(dlg =>
                {
                    PolygraphData.Find<TextBox>(dlg, "tb_Comments").Text = "Reviewed, no issues";
                    PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                }))
                {
                    ((Task)PolygraphData.Call(board, "CompleteReview")).Wait(30000);
                }
                // After review the clean exam has left the board.
                Assert.DoesNotContain(tests.Items.OfType<PolygraphDetail.TestItem>(), i => i.Key == done);
            });

            // Read once the board is closed, so the flagged exam's stored state is final.
            bool flaggedReviewed = Convert.ToBoolean(PolygraphData.Row(connMgr, "testseries", flagged)["ReviewComplete"]);
            Assert.False(asked, "an exam with an error flag was offered for review");
            Assert.False(flaggedReviewed);
            Assert.True(Convert.ToBoolean(PolygraphData.Row(connMgr, "testseries", done)["ReviewComplete"]));
            // Single: the review bills exactly one charge referencing the exam as a test series.
            DataRow charge = PolygraphData.Rows(connMgr, "SELECT * FROM charges WHERE Reference=@S AND RefOwner=@O",
                "@S", done, "@O", (int)PrimaryKey.EOwner.eTestSeries).Single();
            // The charge has the eTest_Min type.
            Assert.Equal((int)Badges.EChargeType.eTest_Min, Convert.ToInt32(charge["ChargeType"]));
            // The review comment is copied onto the charge's Comments2.
            Assert.Equal("Reviewed, no issues", charge["Comments2"]);
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT * FROM actions_events WHERE Event=@E AND OwnerKey=@S",
                "@E", PolygraphData.TestsEnum("ETestEvents", "ePolygraphReviewed"), "@S", done));
        }

        /// <summary>
        /// Runs one non-query with parameters given as alternating name and value. A PrimaryKey
        /// value goes through the PrimaryKey overload of AddInputParameter, and every other value
        /// through the object overload. An odd count of arguments runs past the end of the array.
        /// </summary>
        private static void Update(ConnMgr inConnMgr, string inSQL, params object[] inNamesAndValues)
        {
            NonQuery q = new NonQuery(inConnMgr, inSQL);
            for (int i = 0; i < inNamesAndValues.Length; i += 2)
            {
                if (inNamesAndValues[i + 1] is PrimaryKey key)
                    q.AddInputParameter((string)inNamesAndValues[i], key);
                else
                    q.AddInputParameter((string)inNamesAndValues[i], inNamesAndValues[i + 1]);
            }
            // Runs the statement and then closes it.
            q.Run();
            q.Close();
        }
            /// <summary>
        /// J133: Payment on an exam, the payment dialog filled (cash, the amount) and saved, stores
        /// the payment, links it to the exam and records the paid event.
        /// </summary>
        [Fact]
        public void APaymentIsStoredAndLinkedToTheExam()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Payment");
            PrimaryKey series = d.NewExam(connMgr, true);
            // Captured inside the dialog handler so the stored amount can be compared with
            // whatever the dialog held.
            string amount = null;

            OnTheBoard(connMgr, series, (board, item) =>
            {
                using (PolygraphData.Answer<HQ.Accounting.PaymentDetails>(dlg =>
                {
                    // If the dialog opens with no amount, 75.00 is typed in; otherwise the amount
                    // it offers is kept.
                    TextBox t = PolygraphData.Find<TextBox>(dlg, "t_Amount");
                    if (t.Text.Trim().Length == 0)
                        t.Text = "75.00";
                    amount = t.Text;
                    PolygraphData.Find<RadioButton>(dlg, "rb_Cash").Checked = true;
                    PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                }))
                {
                    // The Payment handler is called synchronously, unlike the cancel and review
                    // actions, which return a Task.
                    PolygraphData.Call(board, "Payment");
                }
            });

            DataRow row = PolygraphData.Row(connMgr, "testseries", series);
            // The payment must be linked to the exam before its row can be read.
            Assert.False(row.IsNull("FK_Payments"), "the exam has no payment");
            DataRow payment = PolygraphData.Row(connMgr, "payments", new PrimaryKey(row, "FK_Payments"));
            // The stored amount equals the amount taken from the dialog, parsed as decimal.
            Assert.Equal(decimal.Parse(amount), Convert.ToDecimal(payment["Amount"]));
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT * FROM actions_events WHERE Event=@E AND OwnerKey=@S",
                "@E", PolygraphData.TestsEnum("ETestEvents", "ePolygraphPaid"), "@S", series));
        }
            /// <summary>
        /// J138: Exam Dates on a booking, its approval expiry edited and the dates saved, stores
        /// the date under the booking.
        /// </summary>
        [Fact]
        public void AnExamsApprovalExpiryIsStored()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Dates");
            // A booking two days ahead at 9:00.
            ScheduledPolygraph p = new ScheduledPolygraph(connMgr, DateTime.Today.AddDays(2).AddHours(9), d.TestType, d.Client, d.PolyAuth, d.Examinee);
            p.ExaminerKey = d.Examiner;
            // DoSave gives the booking the Key that ExamDates and the query below use.
            ScheduleOnePolygraph.DoSave(connMgr, p);
            // A date six months ahead, used for both the calendar and the time picker.
            DateTime expires = DateTime.Today.AddMonths(6);

            // Both dialogs are answered before ExamDates runs. ContractDates opens first, and its
            // Edit Date handler opens EditContractDate, which these handlers fill and save.
            using (PolygraphData.Answer<EditContractDate>(edit =>
            {
                ((MonthCalendar)PolygraphData.Field(edit, "dt_Date")).SetDate(expires);
                ((DateTimePicker)PolygraphData.Field(edit, "dt_Time")).Value = expires;
                // Save on the edit dialog returns to ContractDates.
                PolygraphData.Find<Button>(edit, "b_Save").PerformClick();
            }))
            using (PolygraphData.Answer<ContractDates>(dates =>
            {
                // Edits the first date listed for the booking.
                PolygraphData.Find<ListView>(dates, "lv_Dates").Items[0].Selected = true;
                PolygraphData.Call(dates, "b_EditDate_Click", null, EventArgs.Empty);
                PolygraphData.Find<Button>(dates, "b_Save").PerformClick();
            }))
            {
                // The static ExamDates call opens the dates window for the booking, with a null
                // parent.
                PolygraphWindow.ExamDates(connMgr, p.Key, null);
            }

            // Single: the booking has exactly one stored date.
            DataRow date = PolygraphData.Rows(connMgr, "SELECT * FROM dates WHERE Owner=@O AND OwnerKey=@K",
                "@O", (int)PrimaryKey.EOwner.eSchPolygraph, "@K", p.Key).Single();
            Assert.Equal("APPROVAL_EXP", date["UsageCode"]);
            // The stored date equals the one picked, time part included.
            Assert.Equal(expires, (DateTime)date["CurrentDate"]);
        }
            /// <summary>
        /// J129: the detail report of an exam (what Detail Report builds before it hands the
        /// report to the Report Server) carries the examinee and the exam's questions.
        /// </summary>
        [Fact]
        public void TheDetailReportCarriesTheExamineeAndTheQuestions()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Detail");
            PrimaryKey series = d.NewExam(connMgr, true);

            // .Result blocks until the report task finishes.
            HQ.Reports.ReportProxy report = PolygraphDetail.GetDetailReport(connMgr, series, CLang.Default).Result;

            // The title carries the examinee's first name from the fixture.
            Assert.Contains("Dana", report.ReportTitle);
            // Serialising the whole proxy to JSON lets one Contains search every field at once.
            string sent = Newtonsoft.Json.JsonConvert.SerializeObject(report);
            Assert.Contains("Detail", sent);
            // The text of the test type's template question appears in the report.
            Assert.Contains("steal from a past employer", sent);
        }
            /// <summary>
        /// J129: Print Answers on an exam hands the report server the questionnaire's answers
        /// (questions below the exam's own, with the response and the picked answer) and the
        /// examinee's details.
        /// </summary>
        [Fact]
        public void PrintAnswersSendsTheQuestionnairesAnswers()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Answers");
            PrimaryKey series = d.NewExam(connMgr, true);
            // A questionnaire question Q1 of type 2 at ordinal 0, with one answer that is linked
            // to the exam's response below.
            PrimaryKey q1 = PolygraphData.Insert(connMgr, "testquestions", "FK_TestTypes", d.TestType, "ID", "Q1", "Question", "Where did you last work?",
                "Type", 2, "Ordinal", 0);
            PrimaryKey acme = PolygraphData.Insert(connMgr, "testanswers", "FK_TestQuestions", q1, "Descr", "Acme Stores");
            PolygraphData.Insert(connMgr, "testresponses", "FK_TestSeries", series, "FK_TestQuestions", q1, "FK_TestAnswers", acme, "Response", "Acme, 2019-2024");
            // R1 is the template question that already exists for the fixture's test type.
            PrimaryKey r1 = new PrimaryKey(PolygraphData.Rows(connMgr, "SELECT PK_Index FROM testquestions WHERE FK_TestTypes=@T AND ID='R1'", "@T", d.TestType).Single());
            // R1 is given a response too, with no picked answer.
            PolygraphData.Insert(connMgr, "testresponses", "FK_TestSeries", series, "FK_TestQuestions", r1, "Response", "No");
            Newtonsoft.Json.Linq.JObject report = null;

            OnTheBoard(connMgr, series, (board, item) =>
            {
                // CaptureReport returns, as JSON, the report that the Print Answers handler sends.
                report = HQ.Tests.Equipment.ReportJobTests.CaptureReport(connMgr,
                    () => PolygraphData.Call(board, "b_PrintAnswers_Click", null, EventArgs.Empty));
            });

            Assert.EndsWith(".Responses", (string)report["mReportName"]);
            // Only one answer row is sent: Q1's row, and not the R1 response stored beside it.
            Newtonsoft.Json.Linq.JToken answer = Assert.Single((Newtonsoft.Json.Linq.JArray)report["mDT"]);
            Assert.Equal("Q1", (string)answer["QuestionID"]);
            Assert.Equal("Acme, 2019-2024", (string)answer["Response"]);
            Assert.Equal("Acme Stores", (string)answer["Answer"]);
            // The name given to Make comes back as the examinee's LastName in the EmployeeInfo
            // subreport.
            Assert.Equal("Answers", (string)report["mSubReports"]["EmployeeInfo"]["mDT"][0]["LastName"]);
        }
            /// <summary>
        /// J128: a question rewritten for one exam (the wording the assistant suggests, as the
        /// modify dialog stores it) is kept for that exam beside the template question, with a
        /// response row; a second rewrite updates the same row.
        /// </summary>
        [Fact]
        public void ARewrittenQuestionIsKeptForTheExam()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Rewrite");
            PrimaryKey series = d.NewExam(connMgr, true);
            // EQuestionTypes is a type nested in HQ.Tests, and the + is the CLR's separator for
            // nested type names. It is looked up in the assembly that holds ScheduledPolygraph and
            // parsed by name.
            object relevant = Enum.Parse(typeof(ScheduledPolygraph).Assembly.GetType("HQ.Tests+EQuestionTypes"), "eExamRelevant");
            // GetMethod with no binding flags finds a public method, and the null target makes the
            // call static. The first text replaces R1 for this exam, and the second must reuse
            // that row.
            Func<string, PrimaryKey> modify = text => (PrimaryKey)typeof(PolygraphDetail).GetMethod("ModifyQuestion")
                .Invoke(null, new object[] { connMgr, series, d.TestType, "R1", relevant, text, null });

            PrimaryKey first = modify("Did you take money from a past employer?");
            // Rewriting a question also makes a response row for the new question on this exam.
            Assert.NotEmpty(PolygraphData.Rows(connMgr, "SELECT * FROM testresponses WHERE FK_TestQuestions=@Q AND FK_TestSeries=@S", "@Q", first, "@S", series));
            PrimaryKey second = modify("Did you ever take money from an employer?");

            // The second rewrite returns the same question key instead of adding another row.
            Assert.Equal(first, second);
            DataRow row = PolygraphData.Row(connMgr, "testquestions", first);
            Assert.Equal("Did you ever take money from an employer?", row["Question"]);
            DataRow original = PolygraphData.Rows(connMgr, "SELECT * FROM testquestions WHERE FK_TestTypes=@T AND ID='R1'", "@T", d.TestType).Single();
            // The rewritten row points back at the template through FK_Replaces.
            Assert.Equal((long)original["PK_Index"], (long)row["FK_Replaces"]);
            // The template question keeps its own wording.
            Assert.Contains("steal", (string)original["Question"]);
        }
            /// <summary>
        /// J132: Send Message on a booking sends the text to the booking's number through the SMS
        /// provider (its address is the server setting SMS_URL: here a listener on this machine)
        /// and notes the message on the booking.
        /// </summary>
        [Fact]
        public void AMessageGoesToTheBookingsNumberAndIsNoted()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Message");
            ScheduledPolygraph p = new ScheduledPolygraph(connMgr, DateTime.Today.AddDays(1).AddHours(9), d.TestType, d.Client, d.PolyAuth, d.Examinee);
            // A 10-digit number; the provider receives it with a leading 1.
            p.PhoneNum = "5125550142";
            p.ExaminerKey = d.Examiner;
            ScheduleOnePolygraph.DoSave(connMgr, p);

            // Binding to port 0 makes the OS pick a free port, which is read and released for
            // HttpListener to use.
            System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            System.Net.HttpListener provider = new System.Net.HttpListener();
            // HttpListener prefixes must end in a slash; the SMS URL below is a path under this
            // prefix.
            provider.Prefixes.Add("http://127.0.0.1:" + port + "/sms/");
            provider.Start();
            string posted = null;
            // Serves exactly one request, keeps its body and answers 201.
            Task serve = Task.Run(() =>
            {
                System.Net.HttpListenerContext c = provider.GetContext();
                posted = new System.IO.StreamReader(c.Request.InputStream).ReadToEnd();
                c.Response.StatusCode = 201;
                c.Response.Close();
            });
            // The current SMS_URL is saved so the finally block can restore it.
            string url = connMgr.GetServerValue("SMS_URL", null, true);
            connMgr.SetServerValue("SMS_URL", "http://127.0.0.1:" + port + "/sms/messages");
            // The message dialog for the booking, in the default language.
            SendMessage dlg = new SendMessage(connMgr, PrimaryKey.EOwner.eSchPolygraph, p.Key, CLang.Default);
            try
            {
                // (a failure box would be closed at once)
                using (PolygraphData.Answer<SendMessage>(f => { }))
                {
                    dlg.Show();
                    PolygraphData.Find<TextBox>(dlg, "t_Message").Text = "Please bring your ID tomorrow.";
                    PolygraphData.Find<Button>(dlg, "b_Send").PerformClick();
                }
                // Waits up to 10 seconds for the listener to get its one request.
                Assert.True(serve.Wait(10000), "the provider got no message");
            }
            finally
            {
                // The dialog is disposed and the server setting restored, whether or not the send
                // worked.
                dlg.Dispose();
                connMgr.SetServerValue("SMS_URL", url);
                provider.Close();
            }

            // The posted body has the number with a 1 in front of it.
            Assert.Contains("15125550142", posted);
            Assert.Contains("Please bring your ID tomorrow.", posted);
            Assert.Contains(PolygraphData.Rows(connMgr, "SELECT Note FROM notes WHERE Owner=@O AND OwnerKey=@K",
                "@O", (int)PrimaryKey.EOwner.eSchPolygraph, "@K", p.Key), r => ((string)r["Note"]).Contains("Please bring your ID tomorrow."));
        }
            /// <summary>
        /// J134: Add Document on an exam files the chosen file as a document of the examinee with
        /// the exam as its second owner.
        /// </summary>
        [Fact]
        public void ADocumentAddedToAnExamIsFiledWithThePersonAndTheExam()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Docs");
            PrimaryKey series = d.NewExam(connMgr, true);
            // A temp file with a GUID in its name, so runs cannot collide.
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "poly-release-" + Guid.NewGuid().ToString("N") + ".txt");
            System.IO.File.WriteAllText(path, "Release signed by the examinee.");

            try
            {
                PolygraphData.InLoop(() => OnTheBoard(connMgr, series, (board, item) =>
                {
                    using (PolygraphData.Answer<EditDocument>(dlg =>
                    {
                        // Loads the file, fills in its details and saves, as choosing a file in
                        // the dialog would.
                        PolygraphData.Call(dlg, "LoadFileIntoBrowser", path);
                        PolygraphData.Call(dlg, "SetupFileInfo", path);
                        PolygraphData.Find<TextBox>(dlg, "t_Descr").Text = "Exam release";
                        PolygraphData.Call(dlg, "b_Save_Click", null, EventArgs.Empty);
                    }))
                    {
                        PolygraphData.Call(board, "mi_AddDocument_Click", null, EventArgs.Empty);
                    }
                }));
            }
            finally
            {
                // The temp file is deleted whether or not the test passed.
                System.IO.File.Delete(path);
            }

            // Single: exactly one document with this description is filed under the examinee.
            DataRow doc = PolygraphData.Rows(connMgr, "SELECT * FROM documents WHERE Descr='Exam release' AND OwnerKey=@E", "@E", d.Examinee).Single();
            Assert.Equal((int)PrimaryKey.EOwner.eEmployee, Convert.ToInt32(doc["Owner"]));
            Assert.Equal((int)PrimaryKey.EOwner.eTestSeries, Convert.ToInt32(doc["Owner2"]));
            // Owner2Key holds the raw exam index.
            Assert.Equal(series.Index, Convert.ToInt64(doc["Owner2Key"]));
        }
            /// <summary>
        /// J124: Assign on a booking offers the stations no other open booking holds; the picked
        /// station is saved on the booking.
        /// </summary>
        [Fact]
        public void AssigningAStationSavesItAndSkipsTakenOnes()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Station");
            // Makes and saves a booking today at the given hour, with the fixture's examiner.
            Func<int, ScheduledPolygraph> booking = hour =>
            {
                ScheduledPolygraph b = new ScheduledPolygraph(connMgr, DateTime.Today.AddHours(hour), d.TestType, d.Client, d.PolyAuth, d.Examinee);
                b.ExaminerKey = d.Examiner;
                ScheduleOnePolygraph.DoSave(connMgr, b);
                return b;
            };
            // The 8:00 booking is given station 2 and saved again, so station 2 is held by another
            // open booking.
            ScheduledPolygraph taken = booking(8);
            taken.Station = "2";
            ScheduleOnePolygraph.DoSave(connMgr, taken);
            ScheduledPolygraph p = booking(9);
            // Starts true, so the assertion below also fails if the station dialog never opens.
            bool station2Offered = true;

            PolygraphWindow board = new PolygraphWindow(connMgr, null);
            try
            {
                board.Show();
                ListView tests = PolygraphData.Find<ListView>(board, "lv_Tests");
                Func<ScheduledPolygraph> shown = () => tests.Items.OfType<ScheduledPolygraph>().FirstOrDefault(i => i.Key == p.Key);
                // Waits until both bookings are on the board, so the taken station is known when
                // the dialog opens.
                Assert.True(PolygraphData.PumpUntil(() => shown() != null && tests.Items.OfType<ScheduledPolygraph>().Any(i => i.Key == taken.Key), 30, board));
                shown().Selected = true;
                using (PolygraphData.Answer<AssignStation>(dlg =>
                {
                    // Records whether station 2's button is enabled, then picks station 3.
                    station2Offered = PolygraphData.Find<Button>(dlg, "b_Station2").Enabled;
                    PolygraphData.Find<Button>(dlg, "b_Station3").PerformClick();
                }))
                {
                    // The Assign handler acts on the selected 9:00 booking.
                    PolygraphData.Call(board, "b_Assign_Click", null, EventArgs.Empty);
                }
            }
            finally
            {
                Application.DoEvents();
                board.Close();
            }

            Assert.False(station2Offered, "a station another open booking holds is offered");
            // The station is compared as text, since it is saved from the button's number.
            Assert.Equal("3", PolygraphData.Row(connMgr, "sch_polygraph", p.Key)["Station"].ToString());
        }
            /// <summary>
        /// J131: Send Report on an exam, one of its test contacts picked, records the report
        /// request event and notes the request for that contact.
        /// </summary>
        [Fact]
        public void AReportRequestIsRecordedForThePickedContact()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PolygraphData d = PolygraphData.Make(connMgr, "Report");
            PrimaryKey series = d.NewExam(connMgr, true);
            PrimaryKey ann = PolygraphData.Insert(connMgr, "contacts", "FK_Clients", d.Client, "FName", "Ann", "LName", "Ames", "Title", "HR", "Active", 1);
            PrimaryKey bob = PolygraphData.Insert(connMgr, "contacts", "FK_Clients", d.Client, "FName", "Bob", "LName", "Byrd", "Title", "Security", "Active", 1);
            foreach (PrimaryKey contact in new[] { ann, bob })
            {
                // Both contacts are made test contacts of the exam, so the picker offers both.
                PolygraphData.Insert(connMgr, "testcontacts", "Owner", (int)PrimaryKey.EOwner.eTestSeries, "OwnerKey", series, "FK_Contacts", contact);
            }

            OnTheBoard(connMgr, series, (board, item) =>
            {
                using (PolygraphData.Answer<PKListDialog>(dlg =>
                {
                    // Only the second contact is checked; every other row is unchecked.
                    foreach (PKListItem row in PolygraphData.Find<ListView>(dlg, "lv_Items").Items)
                    {
                        row.Checked = row.Key == bob;
                    }
                    PolygraphData.Find<Button>(dlg, "b_OK").PerformClick();
                }))
                {
                    PolygraphData.Call(board, "mi_SendReport_Click", null, EventArgs.Empty);
                }
            });

            // Single: the report request event is recorded once for the exam.
            Assert.Single(PolygraphData.Rows(connMgr, "SELECT * FROM actions_events WHERE Event=@E AND OwnerKey=@S",
                "@E", PolygraphData.TestsEnum("ETestEvents", "ePolygraphSendReport"), "@S", series));
            // The exam has exactly one note.
            string note = (string)PolygraphData.Rows(connMgr, "SELECT Note FROM notes WHERE Owner=@O AND OwnerKey=@K",
                "@O", (int)PrimaryKey.EOwner.eTestSeries, "@K", series).Single()["Note"];
            // The note names the picked contact in last name, first name form, and leaves out the
            // contact who was not picked.
            Assert.Contains("Byrd, Bob", note);
            Assert.DoesNotContain("Ames", note);
        }
    }
}
