/*
 * Builds and sends the e-mail notifications for MyTest exam requests, and links schedule entries,
 * test series and payments back to their MyTest rows. SendMyTestNotification loads the request
 * named by the event's owner key, gathers the examinee and requestor e-mail tables into an
 * SMyTestData, and switches on the event code to one SendMyTest_*_Notification method. Each of
 * those methods builds HTML with {examinee}-style placeholders, passes it with the data to
 * BuildMyTestHTML, and sends the result through the SendMyTestNotification overload that takes an
 * address table. ProcessMyTestEvent turns a MyTest event into a TriggerResult row after its
 * criteria and conditions pass. The matching methods update foreign keys on mytests, and some of
 * them save a new event.
 */
using HQ.App;
using HQ.CriteriaSys;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using static HQ.Tests;
using static HQ.SelfTests;

namespace HQ.ActionSys
{
    public partial class ActionProcessor : IDisposable
    {
        // ----------------------------------------------------------------
        /// <summary>
        /// Process a Created notification. 
        /// Send email to examinee, send email to requestor.
        /// </summary>
        private void SendMyTest_Created_Notification(SMyTestData data, IUserInterface ui, Event e, Logger logger)
        {
            // Both e-mails in this method use the same subject. Only the body is rebuilt for the
            // requestor.
            string subject = "AllaNor - Test Created";

            string html = "{examinee},<br/><br/>{requestor} has requested that you participate in an {scope} exam from AllaNor.";
            // The payment warning is added only while no payment is linked to the request.
            if (!data.paid)
                html += "  You will need to pay for the exam at least 24-hours before the scheduled date. You may pay for it online or at the HGA office.  <b>Failure to pay for the exam at least 24-hours in advance will cause the exam to be cancelled.</b>";
            // Login details are always included, because the examinee uses the website for the
            // questionnaire and for scheduling.
            html += "<br/><br/>Your next step is to visit the following website and complete the pre-test questionnaire. You will also use this website to schedule your exam.<br/><br/>" +
                        MyTestLoginInfo(data) +
                        "<br/> ";

            // The text still holds the {examinee}, {requestor} and {scope} placeholders. It goes
            // to BuildMyTestHTML together with data and the event.
            string body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.examinee} (examinee)");
            // The examinee is sent the message first. The html variable is then overwritten, so
            // the examinee text must be built and sent before this reassignment.
            SendMyTestNotification(data.examinee_dt, subject, body, e, logger);

            // The requestor text leaves out the login details and the payment warning.
            html = "{requestor},<br/><br/>Your request for an {scope} exam for {examinee} has been processed.  {examinee} has been notified.";
            body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.requestor} (requestor)");
            SendMyTestNotification(data.requestor_dt, subject, body, e, logger);
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Process a Ready notification. 
        /// Send email to examinee, send email to requestor.
        /// </summary>
        private void SendMyTest_Ready_Notification(SMyTestData data, IUserInterface ui, Event e, Logger logger)
        {
            // Ready reuses the same two-recipient pattern as Created, with a different subject.
            string subject = "AllaNor - Test Ready";

            string html = "{examinee},<br/><br/>Thank you for completing the pretest questionairre for AllaNor.";
            // With no schedule date the examinee is sent login and contact details so they can
            // schedule. With a date, only the {schDate} sentence is added.
            if (!data.scheduleDate.HasValue)
                html += "  You will need to schedule your exam either via the website or by contacting HGA.<br/><br/>" +
                        MyTestLoginInfo(data) +
                        "<br/>" +
                        MyTestContactInfo(data) +
                        "<br/>";
            else
                html += "  Your exam {schDate}.";
            // The payment warning comes after the scheduling paragraph, so an unscheduled and
            // unpaid examinee gets both.
            if (!data.paid)
                html += "  You will need to pay for the exam at least 24-hours before the scheduled date. You may pay for it online or at the HGA office.  <b>Failure to pay for the exam at least 24-hours in advance will cause the exam to be cancelled.</b>";

            string body = BuildMyTestHTML(e, subject, data, html);
            logger.Log($"Sending {subject} to {data.examinee} (examinee)");
            SendMyTestNotification(data.examinee_dt, subject, body, e, logger);

            // This notification only needs to go to the examinee, but we'll send it to the requestor
            // to let them know the employee has completed the exam.
            html = "{requestor},<br/><br/>{examinee} has completed the pre-test questionnaire.   The exam {schDate}.";
           
            // The requestor text uses {schDate} whether or not a schedule date exists.
            body = BuildMyTestHTML(e, subject, data, html);
            logger.Log($"Sending {subject} to {data.requestor} (requestor)");
            SendMyTestNotification(data.requestor_dt, subject, body, e, logger);
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Process a Holding notification. 
        /// Send email to requestor.
        /// </summary>
        private void SendMyTest_Holding_Notification(SMyTestData data, IUserInterface ui, Event e, Logger logger)
        {
            // Holding is the only notification that goes to the requestor alone. The examinee
            // table in data is not used here.
            string subject = "AllaNor - Test Processing";

            string html = "{requestor},<br/><br/>The exam you requested for {examinee} is being processed. You will be notified if additional information is required and when the exam is ready to proceed.";

            string body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.requestor} (requestor)");
            SendMyTestNotification(data.requestor_dt, subject, body, e, logger);
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Process a Paid notification. 
        /// Send email to examinee, send email to requestor.
        /// </summary>
        private void SendMyTest_Paid_Notification(SMyTestData data, IUserInterface ui, Event e, Logger logger)
        {
            string subject = "AllaNor - Test Paid";

            string html = "{examinee},<br/><br/>Thank you for your payment. ";
            // The branch is the same as in Ready: unscheduled examinees get login and contact
            // details.
            if (!data.scheduleDate.HasValue)
                html += "  You will need to schedule your exam either via the website or by contacting HGA.<br/><br/>" +
                        MyTestLoginInfo(data) +
                        "<br />" +
                        MyTestContactInfo(data) +
                        "<br/>";
            else
                html += "  Your exam {schDate}.";

            string body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.examinee} (examinee)");
            SendMyTestNotification(data.examinee_dt, subject, body, e, logger);

            // The requestor gets a single fixed text. It depends on neither the schedule date nor
            // the paid flag.
            html = "{requestor},<br/><br/>Payment has been received for the exam you requested.  The exam {schDate}.";
            body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.requestor} (requestor)");
            SendMyTestNotification(data.requestor_dt, subject, body, e, logger);
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Process a Scheduled notification. 
        /// Send email to examinee, send email to requestor.
        /// </summary>
        private void SendMyTest_Scheduled_Notification(SMyTestData data, IUserInterface ui, Event e, Logger logger)
        {
            string subject = "AllaNor - Test Scheduled";

            string html = "{examinee},<br/><br/>Thank you for scheduling your exam.  The exam {schDate}.";
            // When the Scheduled event arrives before payment, the examinee is reminded of the
            // payment deadline.
            if (!data.paid)
                html += "  You will need to pay for the exam at least 24-hours before the scheduled date. You may pay for it online or at the HGA office.  <b>Failure to pay for the exam at least 24-hours in advance will cause the exam to be cancelled.</b>";
            
            string body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.examinee} (examinee)");
            SendMyTestNotification(data.examinee_dt, subject, body, e, logger);

            html = "{requestor},<br/><br/>The exam you requested for {examinee} {schDate}.";
            // The requestor's unpaid note is a shorter wording of the examinee's warning.
            if (!data.paid)
                html += "  Payment has not yet been received. Payment must be made at least 24-hours in advance of the exam date.";
            body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.requestor} (requestor)");
            SendMyTestNotification(data.requestor_dt, subject, body, e, logger);
        }


        // ----------------------------------------------------------------
        /// <summary>
        /// Process a Cancelled notification. 
        /// Send email to examinee, send email to requestor.
        /// </summary>
        private void SendMyTest_Cancelled_Notification(SMyTestData data, IUserInterface ui, Event e, Logger logger)
        {
            string subject = "AllaNor - Exam Cancelled";

            string html = "{examinee},<br/><br/>Your exam has been cancelled.";
            // The refund sentence is the reverse of the other methods. It appears only when a
            // payment is linked.
            if (data.paid)
                html += "  The person who paid for the exam needs to contact HGA for a refund or to re-activate the exam.";
            string body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.examinee} (examinee)");
            SendMyTestNotification(data.examinee_dt, subject, body, e, logger);

            html = "{requestor},<br/><br/>The exam you requested for {examinee} has been cancelled.";
            // The requestor text repeats the same paid-only refund sentence.
            if (data.paid)
                html += "  The person who paid for the exam needs to contact HGA for a refund or to re-activate the exam.";
            body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.requestor} (requestor)");
            SendMyTestNotification(data.requestor_dt, subject, body, e, logger);
        }


        // ----------------------------------------------------------------
        /// <summary>
        /// Process a Completed notification. 
        /// Send email to examinee, send email to requestor.
        /// </summary>
        private void SendMyTest_Completed_Notification(SMyTestData data, IUserInterface ui, Event e, Logger logger)
        {
            string subject = "AllaNor - Exam Completed";

            // The Completed text has no conditions and is sent as-is to both recipients.
            string html = "{examinee},<br/><br/>Your exam has been completed. Thank you for using Harbor Guard Agency, Inc.";
            string body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.examinee} (examinee)");
            SendMyTestNotification(data.examinee_dt, subject, body, e, logger);

            html = "{requestor},<br/><br/>The exam you requested for {examinee} has been completed. Thank you for using Harbor Guard Agency, Inc.";
            body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.requestor} (requestor)");
            SendMyTestNotification(data.requestor_dt, subject, body, e, logger);
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Process a Reminder notification. 
        /// Send email to examinee, send email to requestor.
        /// </summary>
        private void SendMyTest_Reminder_Notification(SMyTestData data, IUserInterface ui, Event e, Logger logger)
        {
            string subject = "AllaNor - Reminder";

            // The Reminder body starts with only the salutation. Every sentence after it comes
            // from the branches below.
            string html = "{examinee},<br/><br/>";
            // Unscheduled examinees are told to schedule and given login details. Scheduled ones
            // are given the {schDate} sentence.
            if (!data.scheduleDate.HasValue)
                html += "Please schedule your {scope} exam. If the exam is not scheduled within 30 days of the request date, the exam will be cancelled.<br/><br/>" +
                    MyTestLoginInfo(data);
            else
                html += "Your exam {schDate}. Please arrive a few minutes early.";
            // Unlike Ready and Paid, contact details are added in both branches here.
            html += "<br />" +
                    MyTestContactInfo(data) +
                    "<br />";
            // The leading break keeps the payment warning apart from the contact block.
            if (!data.paid)
                html += "<br />You will need to pay for the exam at least 24-hours before the scheduled date. You may pay for it online or at the HGA office.  <b>Failure to pay for the exam at least 24-hours in advance will cause the exam to be cancelled.</b>";

            string body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.examinee} (examinee)");
            SendMyTestNotification(data.examinee_dt, subject, body, e, logger);

            // The requestor text matches the one built in SendMyTest_Scheduled_Notification.
            html = "{requestor},<br/><br/>The exam you requested for {examinee} {schDate}.";
            if (!data.paid)
                html += "  Payment has not yet been received. Payment must be made at least 24-hours in advance of the exam date.";
            body = BuildMyTestHTML(e, subject, data, html);

            logger.Log($"Sending {subject} to {data.requestor} (requestor)");
            SendMyTestNotification(data.requestor_dt, subject, body, e, logger);
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Build and send email to the examinee and requestor.
        /// </summary>
        private void SendMyTestNotification(IUserInterface ui, Event e, Logger logger)
        {
            // The inner joins drop any request that lacks an examinee, a test code, a requestor
            // contact, a first poly auth, its test type or its contract. Such a request yields no
            // row, so no mail is sent. The second poly auth and the schedule entry are
            // left-joined, so their columns may be null.
            string select = "SELECT Examinee, Requestor, sch_polygraph.DateTime, mytests.FK_Payment," +
                            "employees.FirstName, employees.LastName, FName, LName, PIN, Code, Scope," +
                            "poly_auths0.EAC AS EAC0, poly_auths1.EAC AS EAC1, PolyAuthIndex," +
                            "testtypes0.Name AS TestType0, testtypes1.Name AS TestType1,mytests.Status " +
                            "FROM mytests " +
                            "INNER JOIN mytest_types ON mytest_types.PK_Index=mytests.FK_MyTestTypes " +
                            "INNER JOIN employees ON mytests.Examinee=employees.PK_Index " +
                            "INNER JOIN testcodes ON testcodes.FK_Employees=employees.PK_Index " +
                            "INNER JOIN contacts ON mytests.Requestor=contacts.PK_Index " +
                            "INNER JOIN poly_auths AS poly_auths0 ON mytest_types.FK_PolyAuths0=poly_auths0.PK_Index " +
                            "INNER JOIN testtypes AS testtypes0 ON testtypes0.PK_Index=poly_auths0.FK_TestTypes " +
                            "LEFT JOIN poly_auths AS poly_auths1 ON mytest_types.FK_PolyAuths1=poly_auths1.PK_Index " +
                            "LEFT JOIN testtypes AS testtypes1 ON testtypes1.PK_Index=poly_auths1.FK_TestTypes " +
                            "INNER JOIN contracts ON poly_auths0.FK_Contracts=contracts.PK_Index " +
                            "LEFT JOIN sch_polygraph ON sch_polygraph.PK_Index=mytests.FK_SchPolygraph " +
                            $"WHERE {PrimaryKey.WhereClauseForTable("mytests")}";

            // The where clause comes from WhereClauseForTable("mytests"), and the owner key is
            // bound to it as @PK_Index.
            Query query = new Query(mConnMgr, select, "mytests", false);
            query.AddInputParameter("@PK_Index", e.OwnerKey);
            DataTable table = query.Run();
            // When no request matches, the method stops without logging.
            if ( table.Rows.Count==0 )
            {
                query.Close();
                return;
            }

            // Only the first row is read. If the joins produce several rows, the rest are ignored.
            DataRow row = table.Rows[0];

            // PolyAuthIndex chooses which authorization's columns to read. For example, 1 reads
            // "EAC1" and "TestType1", while 0 reads "EAC0" and "TestType0".
            int polyAuthIndex = (int)row["PolyAuthIndex"];
            PrimaryKey examinee_key = new PrimaryKey(row, "Examinee");
            PrimaryKey requestor_key = new PrimaryKey(row, "Requestor");
            string requestorName = $"{row["FName"]} {row["LName"]}";
            string examineeName = $"{row["FirstName"]} {row["LastName"]}";
            // Paid means only that FK_Payment is not null. The payment itself is not inspected.
            bool payment = !row.IsNull("FK_Payment");
            string password = row["PIN"] as string;
            string ptsc = row["Code"] as string;
            string eac = row["EAC" + polyAuthIndex.ToString()] as string;
            string testtype = row["TestType" + polyAuthIndex.ToString()] as string;
            // A null DateTime from the left-joined schedule entry becomes a null scheduleDate. The
            // notification methods test it with HasValue.
            DateTime? schDate = !row.IsNull("DateTime") ? (DateTime)row["DateTime"] : null;
            // The Scope column is cast through int into SelfTests.EScope.
            SelfTests.EScope scope = (SelfTests.EScope)(int)row["Scope"];

            // This check comes after the row is read, so it applies to every event code. A status
            // of 10 stops all notifications for the request.
            if ( (byte)row["Status"]==10 )
            {
                logger.Log("SendMyTestNotification - exam is on hold; notifications not sent");
                return;
            }

            // The same Query object is reused. Reset replaces the SQL before the new @Key
            // parameter is added.
            select = "SELECT Address FROM emails WHERE FK_Contacts=@Key";
            query.Reset(select);
            query.AddInputParameter("@Key", requestor_key);

            DataTable requestor_dt = query.Run();
            // The requestor's addresses are looked up before the examinee's. When the requestor
            // has none, the examinee lookup is never run.
            if (requestor_dt.Rows.Count == 0)
            {
                logger.Log("SendMyTestNotification - requestor not found");
                return;
            }

            select = "SELECT Address FROM emails WHERE FK_Employees=@Key";
            query.Reset(select);
            query.AddInputParameter("@Key", examinee_key);

            DataTable examinee_dt = query.Run();
            // The query is closed after the last lookup and before the examinee check.
            query.Close();
            if (examinee_dt.Rows.Count == 0)
            {
                logger.Log("SendMyTestNotification - examinee not found");
                return;
            }

            // Both address tables are carried in data. Each notification method then picks
            // examinee_dt or requestor_dt for each send.
            SMyTestData data = new SMyTestData()
            {
                examinee = examineeName,
                requestor = requestorName,

                examinee_dt = examinee_dt,
                requestor_dt = requestor_dt,

                scope = scope,
                scheduleDate = schDate,
                paid = payment,

                password = password,
                ptsc = ptsc,
                eac = eac,
                testtype = testtype
            };

            // update_next is set only by the Created, Scheduled, Paid and Ready cases.
            bool update_next = false;

            // The event code selects the message. Any code not listed returns without sending mail
            // or updating the reminder.
            switch ((Tests.ETestEvents)e.EventCode)
            {
                case ETestEvents.eMyTestCreated:
                    SendMyTest_Created_Notification(data, ui, e, logger);
                    update_next = true;
                    break;

                case ETestEvents.eMyTestScheduled:
                    SendMyTest_Scheduled_Notification(data, ui, e, logger);
                    update_next = true;
                    break;

                case ETestEvents.eMyTestPaid:
                    SendMyTest_Paid_Notification(data, ui, e, logger);
                    update_next = true;
                    break;

                case ETestEvents.eMyTestReady:
                    SendMyTest_Ready_Notification(data, ui, e, logger);
                    update_next = true;
                    
                    break;
                // Holding, Cancelled, Completed and Reminder send mail but leave NextReminder as
                // it is.
                case ETestEvents.eMyTestHolding:
                    SendMyTest_Holding_Notification(data, ui, e, logger);
                    update_next = false;
                    break;

                case ETestEvents.eMyTestCancelled:
                    SendMyTest_Cancelled_Notification(data, ui, e, logger);
                    update_next = false;
                    break;

                case ETestEvents.eMyTestCompleted:
                    SendMyTest_Completed_Notification(data, ui, e, logger);
                    update_next = false;
                    break;

                case ETestEvents.eMyTestReminder:
                    SendMyTest_Reminder_Notification(data, ui, e, logger);
                    update_next = false;
                    break;
                // An unknown event code returns here, after the address lookups, without sending
                // anything.
                default:
                    return;
            }

            if ( update_next)
            {
                // The next reminder is pushed forward from the current time. For example, an event
                // handled at 09:00 sets NextReminder to 09:00 three days later.
                select = $"UPDATE mytests SET NextReminder=@NextReminder WHERE {PrimaryKey.WhereClause}";
                NonQuery update = new NonQuery(mConnMgr, select);
                // The owner key supplies the where parameters, so only the request that raised the
                // event is updated.
                e.OwnerKey.AddWhereParms(update);
                update.AddInputParameter("@NextReminder", DateTime.Now.AddDays(3));
                update.Run();
                update.Close();
            }
        }

        // ----------------------------------------------------------------
        /// <summary>  
        /// Callback from TriggerActions.ProcessEvent (see email template forms)
        /// </summary>
        private TriggerResult ProcessMyTestEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            // The event code is turned into a readable message. That message is used in the logs,
            // on the UI and as the result's EventName.
            string eventMsg = Tests.EventMessage((Tests.ETestEvents)e.EventCode);
            logger.Debug("Processing MyTest Event: " + eventMsg);
            ui.ShowMessage("Processing MyTest Event: " + eventMsg);

            // Every join is a LEFT JOIN, so a request with missing related rows still returns its
            // mytests row with nulls in those columns.
            string select = "SELECT employees.FirstName, employees.LastName, Examinee, contacts.FName, contacts.LName, Requestor," +
                            "misconductTable.Name AS Misconduct, relationshipTable.Name AS Relationship, mytests.Status," +
                            "testtypes0.Name AS TestType0, testtypes1.Name AS TestType1, PolyAuthIndex," +
                            "sch_polygraph.DateTime, contracts.Name AS ContractName, clients.Name AS ClientName " +
                            "FROM mytests " +
                            "LEFT JOIN employees ON mytests.Examinee=employees.PK_Index " +
                            "LEFT JOIN contacts ON mytests.Requestor=contacts.PK_Index " +
                            "LEFT JOIN mytest_elements AS misconductTable ON mytests.Misconduct=mytest_elements.PK_Index " +
                            "LEFT JOIN mytest_elements AS relationshipTable ON mytests.Relationship=mytest_elements.PK_Index " +
                            "LEFT JOIN mytest_types ON mytests.FK_MyTestTypes=mytest_types.PK_Index " +
                            "LEFT JOIN poly_auths AS poly_auths0 ON mytests.FK_PolyAuths0=poly_auths0.PK_Index " +
                            "LEFT JOIN testtypes AS testtypes0 ON poly_auths0.FK_TestTypes=testtypes.PK_Index " +
                            "LEFT JOIN poly_auths AS poly_auths1 ON mytests.FK_PolyAuths1=poly_auths0.PK_Index " +
                            "LEFT JOIN testtypes AS testtypes1 ON poly_auths1.FK_TestTypes=testtypes.PK_Index " +
                            "LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
                            "LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                            "LEFT JOIN sch_polygraph ON mytests.FK_SchPolygraph=sch_polygraph.PK_Index " +
                            "LEFT JOIN testseries ON sch_polygraph.FK_TestSeries=testseries.PK_Index " +
                            "LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index " +
                            "LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index " +
                            "WHERE " + PrimaryKey.WhereClauseForTable("mytests");

            Query query = new Query(mConnMgr, select, "mytests", false);
            // AddWhereParms binds the owner key to the where clause built by WhereClauseForTable.
            e.OwnerKey.AddWhereParms(query);
            DataTable row_results = query.Run();
            query.Close();

            // Exactly one row is required. Both zero rows and several rows are logged as an error,
            // and the method returns null.
            if (row_results.Rows.Count != 1)
            {
                logger.Error("Could not process MyTest event " + e.OwnerKey.Index.ToString() + ": count=" + row_results.Rows.Count.ToString()); ;
                ui.ShowMessage("Error Processing event");
                return null;
            }

            DataRow results_data = row_results.Rows[0];

            // Check the criteria if any                 
            PrimaryKey me = null;
            // A request with no examinee leaves me null, and null is then passed to the criteria
            // evaluation.
            if (!results_data.IsNull("Examinee"))
                me = new PrimaryKey(results_data, "Examinee");

            // Criteria are checked only when the trigger names a criteria key. A failure returns
            // null and logs the evaluation text.
            if (trigger.CriteriaKey != null)
            {
                ui.ShowMessage("Checking Criteria");
                EvalLog criteriaLog = new EvalLog(EvalLog.ELogType.eDebug);

                // The Criteria object is loaded from the database by the trigger's criteria key.
                Criteria criteria = new Criteria(mConnMgr, trigger.CriteriaKey);

                bool pass = criteria.Evaluate(mConnMgr, me, criteriaLog);
                ui.ClearMessage();

                if (!pass)
                {
                    logger.Debug("Criteria Failed: " + criteriaLog.Data);
                    return null;
                }
            }

            // The trigger's two condition key/owner pairs and the event's foreign key are checked
            // after the criteria. A failure also returns null.
            if (!TriggerConditions.MeetsConditions(mConnMgr, (Tests.ETestEvents)e.EventCode, e.OwnerKey,
                                                   trigger.Cond1Key, trigger.Cond1Owner,
                                                   trigger.Cond2Key, trigger.Cond2Owner,
                                                   e.ForeignKey, e.ForeignOwner))
            {
                ui.ClearMessage();
                logger.Debug("Conditions test failed");
                return null;
            }

            // These eleven headings line up one-to-one with the eleven fields built below.
            string[] resultColumns =
            {
                "Test Date",
                "Status",
                "Requestor",
                "Examinee",
                "Relationship",
                "Misconduct",
                "Test Type",
                "Client",
                "Contract",
                "Examiner",
                "Actions"
            };

            // resultFields is never assigned after this, so the default field list below is used.
            string[] resultFields = null;

            string comments = e.Comments;

            // details and the division keys stay null. They are copied into the result as null.
            string details = null;

            PrimaryKey divKey = null;
            PrimaryKey[] divKeys = null;

            Tests.ETestEvents etype = (Tests.ETestEvents)e.EventCode;

            // As in SendMyTestNotification, this index chooses TestType0 or TestType1 for the
            // "Test Type" column.
            int polyAuthIndex = (int)results_data["PolyAuthIndex"];

            TriggerResult result = new TriggerResult();
            result.EventName = eventMsg;
            result.EventDetails = details;
            result.Division = divKey;
            result.Divisions = divKeys;
            result.Row = new TriggerResultRow();
            result.Row.Key = e.OwnerKey;
            result.Row.KeyOwner = e.Owner;
            result.Columns = resultColumns;
            if (resultFields == null)
            {
                // The DateTime column is cast directly to DateTime. The Status value is converted
                // to int and shown as its ETestStatus name.
                result.Row.Fields = new string[]
                {
                    ((DateTime)results_data["DateTime"]).ToShortDateString(),
                    ((ETestStatus)Convert.ToInt32(results_data["Status"])).ToString(),
                    $"{results_data["FName"]} {results_data["LName"]}",
                    $"{results_data["FirstName"]} {results_data["LastName"]}",
                    results_data["Relationship"] as string,
                    results_data["Misconduct"] as string,
                    results_data["TestType" + polyAuthIndex.ToString()] as string,
                    results_data["ClientName"] as string,
                    results_data["ContractName"] as string,
                    results_data.IsNull("Examiner")?"": results_data["Examiner"] as string,
                    ""
                };
            }
            else
            {
                result.Row.Fields = resultFields;
            }
            // The last field is the Actions column. With eleven fields this gives index 10, which
            // holds the empty string.
            result.Row.ActionsField = result.Row.Fields.Length - 1;
            ui.ClearMessage();

            logger.Debug("Completed processing event");

            return result;
        }

        // -------------------------------------------------------------
        /// <summary>
        /// Called when a payment is either added or cleared.  It may be sensitive to the insertion
        /// time of payments - if the matching is being done automarically then it may be possible
        /// to match payment before the exam is scheduled or even before the request is made.
        /// </summary>
        private void MatchMyTestPayment(IUserInterface ui, Event e, Logger logger)
        {
            // The owner is the schedule entry or test series, and the payment arrives as the
            // event's foreign key.
            logger.Log($"MatchMyTestPayment - checking {e.Owner}:{e.OwnerKey}");

            // A null foreign key, index 0, or a foreign owner other than a payment is logged and
            // ignored.
            if ( e.ForeignKey == null || e.ForeignKey.Index == 0 || e.ForeignOwner != PrimaryKey.EOwner.ePayment )
            {
                logger.Error($"MatchMyTestPayment - invalid payment: {e.Owner}:{e.OwnerKey}:{e.ForeignOwner}:{e.ForeignKey}");
                return;
            }

            try
            {
                string select;
                PrimaryKey test_key = null;

                // For a schedule entry, the request is found through mytests.FK_SchPolygraph.
                if (e.Owner == PrimaryKey.EOwner.eSchPolygraph)
                {
                    select = "SELECT PK_Index FROM mytests WHERE FK_SchPolygraph=@FK_SchPolygraph";

                    Query query = new Query(mConnMgr, select, "mytests", false);
                    query.AddInputParameter("@FK_SchPolygraph", e.OwnerKey);
                    DataTable data = query.Run();
                    query.Close();

                    // Exactly one linked request is required. Zero matches or several matches are
                    // logged and nothing is updated.
                    if ( data.Rows.Count != 1)
                    {
                        logger.Log("No records found");
                        return;
                    }
                    test_key = new PrimaryKey(data.Rows[0]);
                }
                else if (e.Owner == PrimaryKey.EOwner.eTestSeries)
                {
                    // For a test series, the request is found through mytests.FK_TestSeries.
                    select = "SELECT PK_Index FROM mytests WHERE FK_TestSeries=@FK_TestSeries";

                    Query query = new Query(mConnMgr, select, "mytests", false);
                    query.AddInputParameter("@FK_TestSeries", e.OwnerKey);
                    DataTable data = query.Run();
                    query.Close();

                    if (data.Rows.Count != 1)
                    {
                        logger.Log("No records found");
                        return;
                    }
                    test_key = new PrimaryKey(data.Rows[0]);
                }
                else
                {
                    logger.Error($"MatchMyTestPayment - invalid owner: {e.Owner}");
                    return;
                }

                // Any payment already linked to the request is overwritten with this one.
                select = $"UPDATE mytests SET FK_Payment=@FK_Payment WHERE {PrimaryKey.WhereClause}";
                NonQuery update = new NonQuery(mConnMgr, select);
                test_key.AddWhereParms(update);
                update.AddInputParameter("@FK_Payment", e.ForeignKey);
                update.Run();
                update.Close();

                // The saved event carries eMyTestPaid. SendMyTestNotification maps that code to
                // the Paid notification.
                Event update_event = new Event(ETestEvents.eMyTestPaid, test_key);
                update_event.Comments = "auto-detect payment";
                update_event.Save(mConnMgr);
            }
            catch ( Exception ex)
            {
                logger.Error(ex, $"MatchMyTestPayment failed for {e.Owner}:{e.OwnerKey}");
            }
        }

        /// <summary>
        /// Finds the single request linked to the test series in the event's owner key. It saves an
        /// eMyTestCompleted event unless the request's status is already 90 or higher; a status of
        /// 95, for example, returns without saving. Zero or several linked requests are logged as
        /// "No records found", and any exception is logged without being rethrown.
        /// </summary>
        private void CompleteMyTest(IUserInterface ui, Event e, Logger logger)
        {
            logger.Log($"CompleteMyTest - checking {e.Owner}:{e.OwnerKey}");

            try
            {
                string select = "SELECT PK_Index, Status FROM mytests WHERE FK_TestSeries=@FK_TestSeries";

                Query query = new Query(mConnMgr, select, "mytests", false);
                query.AddInputParameter("@FK_TestSeries", e.OwnerKey);
                DataTable data = query.Run();
                query.Close();

                if (data.Rows.Count != 1)
                {
                    logger.Log("No records found");
                    return;
                }
                PrimaryKey test_key = new PrimaryKey(data.Rows[0]);

                int status = Convert.ToInt32(data.Rows[0]["Status"]);
                // Events don't have the authority to modify state backwards
                if (status >= 90)
                    return;

                Event update_event = new Event(ETestEvents.eMyTestCompleted, test_key);
                update_event.Comments = "auto-detect exam completion";
                update_event.Save(mConnMgr);
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"CompleteMyTest failed for {e.Owner}:{e.OwnerKey}");
            }
        }

        // -------------------------------------------------------------
        /// <summary>
        /// Called when a schedule entry or test series is recorded; links it to the
        /// matching MyTest request that has not yet been linked.
        /// </summary>
        private void MatchMyTestRecords(IUserInterface ui, Event e, Logger logger)
        {
            // The event owner decides which foreign key on mytests gets linked. Owners other than
            // a schedule entry or a test series do nothing.
            logger.Log($"MatchMyTestRecords - checking {e.Owner}:{e.OwnerKey}");

            try
            {
                if (e.Owner == PrimaryKey.EOwner.eSchPolygraph)
                {
                    // The schedule entry supplies the employee and poly auth that are used to find
                    // the matching request.
                    string select = "SELECT FK_Employees, FK_PolyAuths FROM sch_polygraph WHERE " + PrimaryKey.WhereClause;

                    Query query = new Query(mConnMgr, select, "sch_polygraph", false);
                    e.OwnerKey.AddWhereParms(query);
                    DataTable data = query.Run();

                    // A missing schedule entry stops the method before any request is searched.
                    if (data.Rows.Count != 1)
                    {
                        logger.Log("No schedule found");
                        return;
                    }
                    DataRow row = data.Rows[0];

                    // Only requests without a schedule link are candidates. The request's
                    // PolyAuthIndex chooses which of its type's two authorizations must equal the
                    // scheduled one.
                    select = "SELECT mytests.PK_Index FROM mytests"
                            + " INNER JOIN mytest_types ON mytest_types.PK_Index=mytests.FK_MyTestTypes"
                            + " WHERE mytests.Examinee=@Examinee AND FK_SchPolygraph IS NULL"
                            + "   AND ((PolyAuthIndex=0 AND FK_PolyAuths0=@FK_PolyAuths) OR (PolyAuthIndex=1 AND FK_PolyAuths1=@FK_PolyAuths))";

                    query.Reset(select);
                    query.AddInputParameter("@Examinee", row["FK_Employees"]);
                    query.AddInputParameter("@FK_PolyAuths", row["FK_PolyAuths"]);
                    data = query.Run();
                    query.Close();

                    // An ambiguous match is treated like no match. Nothing is linked when several
                    // requests fit.
                    if (data.Rows.Count != 1)
                    {
                        logger.Log("No records found");
                        return;
                    }

                    row = data.Rows[0];

                    // The matched row's PK_Index is bound by name for the where clause, because no
                    // PrimaryKey object is used here.
                    select = $"UPDATE mytests SET FK_SchPolygraph=@FK_SchPolygraph WHERE " + PrimaryKey.WhereClause;
                    NonQuery update = new NonQuery(mConnMgr, select);
                    update.AddInputParameter("@PK_Index", row["PK_Index"]);
                    update.AddInputParameter("@FK_SchPolygraph", e.OwnerKey);
                    update.Run();
                    update.Close();

                    // Saving eMyTestScheduled for the matched request leads SendMyTestNotification
                    // to send the Scheduled notification.
                    Event update_event = new Event(ETestEvents.eMyTestScheduled, new PrimaryKey(row));
                    update_event.Comments = "auto-detect scheduled entry";
                    update_event.Save(mConnMgr);
                }
                else if (e.Owner == PrimaryKey.EOwner.eTestSeries)
                {
                    // The left join picks up the schedule entry that points at this series, if one
                    // exists. Otherwise FK_SchPolygraph is null.
                    string select = "SELECT testseries.FK_Employees, testseries.FK_PolyAuths, sch_polygraph.PK_Index AS FK_SchPolygraph" +
                                    " FROM testseries"+
                                    " LEFT JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index" +
                                    " WHERE " + PrimaryKey.WhereClauseForTable("testseries");

                    Query query = new Query(mConnMgr, select, "testseries", false);
                    e.OwnerKey.AddWhereParms(query);
                    DataTable data = query.Run();

                    if (data.Rows.Count != 1)
                    {
                        logger.Log("No test found");
                        return;
                    }
                    DataRow row = data.Rows[0];

                    // A request without a series link matches either through that schedule entry,
                    // or through examinee and authorization as in the schedule branch.
                    select = "SELECT mytests.PK_Index FROM mytests"
                            + " INNER JOIN mytest_types ON mytest_types.PK_Index=mytests.FK_MyTestTypes"
                            + " WHERE FK_TestSeries IS NULL AND"
                            + "    (FK_SchPolygraph=@FK_SchPolygraph"
                            + "    OR (mytests.Examinee=@Examinee AND mytests.PolyAuthIndex=0 AND mytest_types.FK_PolyAuths0=@FK_PolyAuths)"
                            + "    OR (mytests.Examinee=@Examinee AND mytests.PolyAuthIndex=1 AND mytest_types.FK_PolyAuths1=@FK_PolyAuths))";

                    query.Reset(select);
                    query.AddInputParameter("@FK_SchPolygraph", row["FK_SchPolygraph"]);
                    query.AddInputParameter("@Examinee", row["FK_Employees"]);
                    query.AddInputParameter("@FK_PolyAuths", row["FK_PolyAuths"]);
                    data = query.Run();
                    query.Close();

                    // Again exactly one candidate is required before anything is linked.
                    if (data.Rows.Count != 1)
                    {
                        logger.Log("No records found");
                        return;
                    }

                    row = data.Rows[0];

                    // Unlike the schedule branch, linking a test series saves no follow-up event.
                    select = $"UPDATE mytests SET FK_TestSeries=@FK_TestSeries WHERE " + PrimaryKey.WhereClause;
                    NonQuery update = new NonQuery(mConnMgr, select);
                    update.AddInputParameter("@PK_Index", row["PK_Index"]);
                    update.AddInputParameter("@FK_TestSeries", e.OwnerKey);
                    update.Run();
                    update.Close();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"MatchMyTestRecords failed for {e.Owner}:{e.OwnerKey}");
            }
        }

    }
}
