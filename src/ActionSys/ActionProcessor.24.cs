using System;
using System.Collections.Generic;
using System.Data;

using HQ.Data_Access;
using HQ.Sales;
using HQ.RalleVia;

namespace HQ.ActionSys
{
	public partial class ActionProcessor : IDisposable
	{
		private void ClearPPTEmails(IUserInterface ui, HQ.App.Logger logger)
		{
			string server = mConnMgr.GetServerValue("MAIL_SMTPServer", "mail.company.example");
			string emailAddr = mConnMgr.GetServerValue("MAIL_PPTUsername", "ppt@company.example");
			string password = mConnMgr.GetServerValue("MAIL_PPTPassword", "<PPT_MAIL_PASSWORD>");
			ui.StartTask("Checking PPT emails", false);
			logger.StartSection();
			logger.Log("Checking PPT emails", null);
			try
			{
				this.ClearPPTEmails(server, emailAddr, password, ui, logger);
			}
			catch (Exception e)
			{
				logger.Error(e, "");
			}
			logger.StopSection();
			ui.StopTask();
		}

		private void ClearPPTEmails(string server, string emailAddr, string password, IUserInterface ui, HQ.App.Logger logger)
		{
			DateTime expirationDate = DateTime.Today.AddDays(-7);
			logger.Debug("Will expire emails older than " + expirationDate.ToShortDateString());
			using (var imap = new Limilabs.Client.IMAP.Imap())
			{
				var crit = Limilabs.Client.IMAP.Expression.And(
					Limilabs.Client.IMAP.Expression.SentBefore(expirationDate),
					Limilabs.Client.IMAP.Expression.Not(
						Limilabs.Client.IMAP.Expression.HasFlag(Limilabs.Client.IMAP.Flag.New)
					)
				);
				imap.Connect(server);
				imap.Login(emailAddr, password);
				ui.StartTask("Clearing emails from inbox", false);
				logger.Log("Clearing inbox", null);
				imap.SelectInbox();
				this.ClearPPTEmails(imap, crit, ui, logger);
				ui.StopTask();
			}
		}

		private void ClearPPTEmails(Limilabs.Client.IMAP.Imap imap, Limilabs.Client.IMAP.ICriterion crit, IUserInterface ui, HQ.App.Logger logger)
		{
			List<long> uids = imap.Search(crit);
			int progress = 0;
			foreach (long uid in uids)
			{
				ui.UpdateTask(((double)progress) / uids.Count);
				++progress;
				imap.DeleteMessageByUID(uid);
			}
		}


		private void SendExamReminders(IUserInterface ui, HQ.App.Logger logger)
		{
			DateTime now = DateTime.Now;
			//	avoid running this at odd hours
			if (now.Hour < 7 || now.Hour > 21)
				return;

			//	ability to turn it off:
			if (bool.Parse(mConnMgr.GetServerValue("PauseExamNotifications", bool.FalseString)))
			{
				logger.Log(ActionSysLocalization.s_ExamRemindersPaused, null);
				return;
			}
			logger.StartSection();
			logger.Log(ActionSysLocalization.s_SendingExamReminders, null);
			ui.StartTask(ActionSysLocalization.s_SendingExamReminders);
			DateTime startOfPeriod = now.AddHours(4);
			DateTime endOfPeriod = startOfPeriod.AddDays(1);
			//	skip exams whose notifications were sent within the last 72 hours
			DateTime maxDateSent = now.AddHours(-72);
			string queryText = "SELECT sch_polygraph.PK_Index, DateTime, PhoneNum, " +
				"FK_CountryCode, DateSent," +
				"sch_polygraph.Lang, sch_polygraph_notifications.PK_Index AS LastSentKey " +
				"FROM sch_polygraph " +
				"INNER JOIN poly_auths ON sch_polygraph.FK_PolyAuths=poly_auths.PK_Index " +
				"INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
				"LEFT JOIN sch_polygraph_notifications ON sch_polygraph_notifications.FK_SchPolygraph=sch_polygraph.PK_Index " +
				"WHERE " +
				"DateTime>=@Start AND DateTime<=@End " +
				"  AND (ContractOptions & @ContractOptions) = 0 " +
				"AND LENGTH(PhoneNum)>0 " +
				"AND sch_polygraph.Status<@Status " +
				"ORDER BY FK_SchPolygraph";
			Query q = new Query(mConnMgr, queryText, "sch_polygraph");
			q.AddInputParameter("@Start", startOfPeriod);
			q.AddInputParameter("@End", endOfPeriod);
			q.AddInputParameter("@MaxSent", maxDateSent);
			q.AddInputParameter("@ContractOptions", Contract.EContractOptions.eRestrictSMSNotifications);
			q.AddInputParameter("@Status", Tests.ESchPolyStatus.eCancelled);
			DataTable tbl = q.Run();
			q.Close();
			string sqlInsert = "INSERT sch_polygraph_notifications SET FK_SchPolygraph=@FK_SchPolygraph, DateSent=@DateSent";
			string sqlUpdate = "UPDATE sch_polygraph_notifications SET FK_SchPolygraph=@FK_SchPolygraph, DateSent=@DateSent WHERE " + PrimaryKey.WhereClause;
			if (tbl.Rows.Count > 0)
			{
				NonQuery q2 = new NonQuery(mConnMgr);
				foreach (DataRow row in tbl.Rows)
				{
					DateTime? dateSent = null;
					if (!row.IsNull("DateSent"))
						dateSent = (DateTime)row["DateSent"];
					if (dateSent.HasValue && dateSent.Value > maxDateSent)
						//	if we have already sent values messages, just skip
						continue;
					string strPhoneNum = PhoneNumFilter.Strip(row["PhoneNum"] as string);
					CountryCode cc = row.IsNull("FK_CountryCode")
						? null : new CountryCode(mConnMgr, new PrimaryKey(row, "FK_CountryCode"), false);
					if (!string.IsNullOrEmpty(strPhoneNum))
					{
						CLang lang = CLang.GetLanguage((CLang.ELang)(byte)row["Lang"]);
						PrimaryKey pkSch = new PrimaryKey(row);
						var t = GetMessageForScheduledPoly(pkSch, lang);
						string message = ActionSysLocalization.s_Reminder + "\r\n" + t.Item1;
						//	should not have empty message if status isn't cancelled -- check just in case
						if (string.IsNullOrEmpty(message))
						{
							logger.Warning($"SendPolygraphScheduledSMS - {ActionSysLocalization.s_NotSendingSMSSch} {pkSch}");
						}
						else
						{
							logger.Log("SendPolygraphScheduledSMS - " + ActionSysLocalization.s_Sending + " " + message);
							if (SMSManager.Send(mConnMgr, logger, message, strPhoneNum, cc, null))
								Notes.CreateNote(mConnMgr, $"SMS Sent to {strPhoneNum}:\r\n{message}", Notes.EPriority.eLow, Notes.EFlags.eNone, null, PrimaryKey.EOwner.eSchPolygraph, pkSch);

							PrimaryKey pkNotification = row.IsNull("LastSentKey") ? null : new PrimaryKey(row, "LastSentKey");
							q2.Reset(pkNotification == null ? sqlInsert : sqlUpdate);
							if (pkNotification != null)
								pkNotification.AddWhereParms(q2);
							q2.AddInputParameter("@FK_SchPolygraph", pkSch);
							q2.AddInputParameter("@DateSent", DateTime.Now);
							q2.Run();
						}
					}
				}
				q2.Close();
			}
			ui.StopTask();
			logger.StopSection();
		}

		private void HashExamineePasswords(IUserInterface ui, HQ.App.Logger logger)
		{
			logger.StartSection();
			logger.Log("Hashing examinee passwords", null);
			ui.StartTask("Hashing examinee passwords");
			string queryText = "SELECT PK_Index, PIN FROM employees WHERE LENGTH(PIN)>0 AND Hashed IS NULL AND Classification=@Classification LIMIT 1000";
			Query q = new Query(mConnMgr, queryText, "employees");
			q.AddInputParameter("@Classification", 500L);
			DataTable tbl = q.Run();
			q.Close();
			if (tbl.Rows.Count == 0)
			{
				logger.Log("No passwords to reset", null);
				ui.StopTask();
				logger.StopSection();
				return;
			}
			logger.Log($"Processing {tbl.Rows.Count} examinee passwords", null);
			NonQuery q2 = new NonQuery(mConnMgr);
			queryText = "UPDATE employees SET PIN=@PIN, Hashed=@Hashed WHERE " + PrimaryKey.WhereClause;
			foreach (DataRow row in tbl.Rows)
			{
				q2.Reset(queryText);
				q2.AddInputParameter("@PIN", BCrypt.Net.BCrypt.HashPassword(row["PIN"] as string));
				q2.AddInputParameter("@Hashed", true);
				q2.AddInputParameter("@PK_Index", row["PK_Index"]);
				q2.Run();
			}
			q2.Close();
			ui.StopTask();
			logger.StopSection();
		}

		private void HashContactPasswords(IUserInterface ui, HQ.App.Logger logger)
		{
			logger.StartSection();
			logger.Log("Hashing contact passwords", null);
			ui.StartTask("Hashing contact passwords");
			string queryText = "SELECT PK_Index, Password FROM gm_contacts WHERE LENGTH(Password)>0 AND Hashed IS NULL LIMIT 1000";
			Query q = new Query(mConnMgr, queryText, "gm_contacts");
			DataTable tbl = q.Run();
			q.Close();
			if (tbl.Rows.Count == 0)
			{
				logger.Log("No passwords to reset", null);
				ui.StopTask();
				logger.StopSection();
				return;
			}
			logger.Log($"Processing {tbl.Rows.Count} contact passwords", null);
			NonQuery q2 = new NonQuery(mConnMgr);
			queryText = "UPDATE gm_contacts SET Password=@Password, Hashed=@Hashed WHERE " + PrimaryKey.WhereClause;
			foreach (DataRow row in tbl.Rows)
			{
				q2.Reset(queryText);
				q2.AddInputParameter("@Password", BCrypt.Net.BCrypt.HashPassword(row["Password"] as string));
				q2.AddInputParameter("@Hashed", true);
				q2.AddInputParameter("@PK_Index", row["PK_Index"]);
				q2.Run();
			}
			q2.Close();
			ui.StopTask();
			logger.StopSection();
		}

		private void SendMyTestReminders(IUserInterface ui, HQ.App.Logger logger)
		{
			logger.StartSection();
			logger.Log("Sending MyTest reminders", null);
			ui.StartTask("Sending MyTest reminders");
			string queryText = "SELECT mytests.PK_Index, mytests.CreatedDate, DateTime, mytests.FK_Payment FROM mytests " +
				"LEFT JOIN sch_polygraph ON mytests.FK_SchPolygraph=sch_polygraph.PK_Index " +
				"WHERE mytests.Status<@Complete AND (NextReminder IS NULL || NextReminder < NOW())";
			Query q = new Query(mConnMgr, queryText, "mytests");
			q.AddInputParameter("@Complete", 90);
			DataTable tbl = q.Run();
			q.Close();
			if (tbl.Rows.Count == 0)
			{
				logger.Log("No reminders to schedule", null);
				ui.StopTask();
				logger.StopSection();
				return;
			}
			logger.Log($"Processing {tbl.Rows.Count} exams", null);
			NonQuery q2 = new NonQuery(mConnMgr);
			queryText = "UPDATE mytests SET NextReminder=@NextReminder WHERE " + PrimaryKey.WhereClause;
			foreach (DataRow row in tbl.Rows)
			{
				bool cancel = false;
				bool sendNow = true;
				string cancelReason = "";
				PrimaryKey pkExam = new PrimaryKey(row);
				DateTime schDateTime;
				DateTime now = DateTime.Now;
				DateTime creationDate = (DateTime)row["CreatedDate"];
				//	default setting of next reminder
				DateTime nextReminder = now.AddDays(1);
				if (!row.IsNull("DateTime"))
				{
					//	if scheduled, check schedule date
					schDateTime = (DateTime)row["DateTime"];
					if (schDateTime > now)
					{
						double schDays = schDateTime.Subtract(now).TotalDays;
						if (schDays > 30)
							nextReminder = schDateTime.AddDays(-30);
						else if (schDays > 8)
							nextReminder = schDateTime.AddDays(-7);
						else if (row.IsNull("FK_Payment") && schDays <= 1)
						{
							cancel = true;
							cancelReason = "payment not received in time";
						}
						else if (schDays < 0)
						{
							cancel = true;
							cancelReason = "past schedule date";
						}
					}
				}
				else
				{
					//	check how long since the exam was created
					double dayDif = now.Subtract(creationDate).TotalDays;
					//	cancel after 30 days
					if (dayDif > 30)
					{
						cancel = true;
						cancelReason = "not scheduled after 30 days";
					}
					//	don't send "right away" if less than a week since then
					if (dayDif < 7)
					{
						sendNow = false;
						nextReminder = now.AddDays(7);
					}
					else
					{
						nextReminder = now.AddDays(3);
					}
				}
				//	either cancel exam or send reminder
				if (cancel)
				{
					logger.Log($"Cancelling exam {pkExam.Index}: {cancelReason}", null);
					q2.Reset("UPDATE mytests SET Status=@Status WHERE " + PrimaryKey.WhereClause);
					pkExam.AddWhereParms(q2);
					q2.AddInputParameter("@Status", SelfTests.ETestStatus.Cancelled);
					q2.Run();
					Event ev = new Event(Tests.ETestEvents.eMyTestCancelled, pkExam);
					ev.Comments = "Auto-cancelled: " + cancelReason;
					ev.Save(mConnMgr);
				}
				else if (sendNow)
				{
					logger.Log($"Sending reminder for {pkExam.Index}", null);
					Event ev = new Event(Tests.ETestEvents.eMyTestReminder, pkExam);
					ev.Save(mConnMgr);
				}
				logger.Log("NextReminder will be " + nextReminder.ToShortDateString(), null);
				q2.Reset(queryText);
				pkExam.AddWhereParms(q2);
				q2.AddInputParameter("@NextReminder", nextReminder);
				q2.Run();
			}
			q2.Close();
			ui.StopTask();
			logger.StopSection();
		}

		private void SendShiftReminders(IUserInterface ui, HQ.App.Logger logger)
		{
			logger.Log("SendShiftReminders", null);
			string queryText = "SELECT PK_Index, Name " +
				"FROM divisions " +
				"WHERE Active=@Active";
			Query q = new Query(mConnMgr, queryText, "divisions");
			q.AddInputParameter("@Active", true);
			DataTable tbl = q.Run();
			q.Close();
			foreach (DataRow row in tbl.Rows)
			{
				SendShiftReminders(row["Name"] as string, new PrimaryKey(row), ui, logger);
			}
		}

		private void SendShiftReminders(string inDivName, PrimaryKey inDivKey, IUserInterface ui, HQ.App.Logger logger)
		{
			//	check the timezone for the division
			string queryText = "SELECT BaseOffset, DSTOffset, " +
				"Abbr " +
				"FROM divisions " +
				"INNER JOIN timezones ON divisions.FK_TimeZones=timezones.PK_Index " +
				"WHERE divisions.PK_Index=@PK_Index";
			Query q = new Query(mConnMgr, queryText, "divisions");
			q.AddInputParameter("@PK_Index", inDivKey);
			DataTable tbl = q.Run();
			DateTime localTime = DateTime.Now;
			if (tbl.Rows.Count > 0)
			{
				float offset = (float)tbl.Rows[0][localTime.IsDaylightSavingTime() ? "DSTOffset" : "BaseOffset"];
				//	offset is in hours (2.5 = GMT+2:30)
				var offsetSpan = new TimeSpan((int)offset, (int)((offset - (int)offset) * 60), 0);
				//	see if system time is different than database time
				if (offsetSpan != TimeZoneInfo.Local.GetUtcOffset(localTime))
				{
					string abbr = tbl.Rows[0]["Abbr"] as string;
					var tz = TimeZoneInfo.CreateCustomTimeZone(abbr, offsetSpan, abbr, abbr);
#if DEBUG
					DateTime orig = localTime;
#endif
					localTime = TimeZoneInfo.ConvertTime(localTime, tz);
#if DEBUG
					logger.Log($"ORIGINAL TIME: {orig}");
					logger.Log($"LOCAL TIME IN TIMEZONE: {localTime}");
#endif
				}

			}
			//	get shifts from 2 to 2.5 hours into the future
			DateTime start = localTime.AddHours(2);
			DateTime end = start.AddHours(.5);
			logger.Log($"Checking for upcoming shifts @ {localTime.ToLongTimeString()} covering {start.ToString("HH:mm")} - {end.ToString("HH:mm")}", null);
			//	check for upcoming shifts
			queryText = "SELECT " +
				"sch_actualshifts.PK_Index, " +
				"sch_actualshifts.Status, " +
				"sch_actualshifts.FK_Employees, " +
				"employees.FirstName, " +
				"employees.LastName, " +
				"sch_smsnotifications.PK_Index AS NotificationKey, " +
				"sites.Name AS SiteName, " +
				"contracts.Name AS ContractName, " +
				"clients.Name AS ClientName, " +
				"ScheduledStart, ScheduledEnd " +
				"FROM sch_actualshifts " +
				"INNER JOIN employees ON sch_actualshifts.FK_Employees=employees.PK_Index " +
				"LEFT JOIN sch_assignments ON sch_actualshifts.FK_Assignments=sch_assignments.PK_Index " +
				"INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index " +
				"INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
				"INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
				"INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
				"INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
				"LEFT JOIN sch_smsnotifications ON sch_actualshifts.PK_Index=sch_smsnotifications.FK_ActualShifts " +
				"  AND sch_actualshifts.FK_Employees=sch_smsnotifications.FK_Employees " +
				"LEFT JOIN divisions AS ClientDiv ON ClientDiv.PK_Index=clients.FK_Divisions " +
				"LEFT JOIN divisions AS ContractDiv ON ContractDiv.PK_Index=contracts.FK_Divisions " +
				"LEFT JOIN divisions AS SiteDiv ON SiteDiv.PK_Index=sites.FK_Divisions " +
				"WHERE sch_smsnotifications.PK_Index IS NULL AND (sch_actualshifts.Status & @Cancelled)=0" +
				"   AND (SiteDiv.PK_Index=@Div OR (SiteDiv.PK_Index IS NULL AND ContractDiv.PK_Index=@Div) OR (SiteDiv.PK_Index IS NULL AND ContractDiv.PK_Index IS NULL AND ClientDiv.PK_Index=@Div))" +
				"   AND (ScheduledStart>=@Start AND ScheduledStart<@End) " +
				"ORDER BY sch_actualshifts.PK_Index";
			q.Reset(queryText);
			q.AddInputParameter("@Div", inDivKey);
			q.AddInputParameter("@Cancelled", 4);
			//	get shifts that will start in 2 to 2.5 hours
			q.AddInputParameter("@Start", start);
			q.AddInputParameter("@End", end);
			tbl = q.Run();
			logger.Log($"Found {tbl.Rows.Count} shifts", null);
			queryText = "INSERT INTO sch_smsnotifications SET FK_ActualShifts=@FK_ActualShifts, FK_Employees=@FK_Employees";
			NonQuery q2 = null;

			PrimaryKey pkLastKey = null;
			foreach (DataRow row in tbl.Rows)
			{
				//	no notification and employee assigned
				if (row.IsNull("NotificationKey") && !row.IsNull("FK_Employees") &&
					(((byte)row["Status"] & 4) == 0))
				{
					PrimaryKey pkAS = new PrimaryKey(row);
					if (pkLastKey != null && pkLastKey == pkAS)
					{
						logger.Debug("Duplicate askey when processing SMS notifications");
						continue;
					}
					DateTime start2 = (DateTime)row["ScheduledStart"];
					string startStr = start2.TimeOfDay.ToString(@"hh\:mm");
					//	compose message
					string strMessage = $"Reminder: {row["FirstName"]} {row["LastName"]}, your shift at {row["SiteName"]} begins at {startStr}.";
					logger.Debug("Sending notification: " + strMessage);
					SMSManager.SendToEmployee(mConnMgr, logger, strMessage, new PrimaryKey(row, "FK_Employees"), null);
					//	record sent notification
					try
					{
						if (q2 == null)
							q2 = new NonQuery(mConnMgr, queryText);
						else
							q2.Reset(queryText);
						q2.AddInputParameter("@FK_ActualShifts", pkAS);
						q2.AddInputParameter("@FK_Employees", row["FK_Employees"]);
						q2.Run();
					}
					catch (Exception e3)
					{
						logger.Error(e3, "Error recording notification");
					}
					pkLastKey = pkAS;
				}
			}
			q.Close();
			q2?.Close();
		}

		private async System.Threading.Tasks.Task CheckVerifEyeStatus(IUserInterface ui, HQ.App.Logger logger)
		{
			try
			{
				logger.Log("Getting open VerifEye exams to score");
				List<VerifEyeSupport.HQTest> exams = await VerifEyeSupport.HQTest.GetOpenExams(mConnMgr);
				if (exams == null || exams.Count == 0)
				{
					logger.Log("No open exams found");
					return;
				}
				logger.Debug($"Found {exams.Count} open exams");
				foreach (var exam in exams)
				{
					if (exam.CompletedTest != null)
					{
						if (exam.CompletedTest.examScored.HasValue)
						{
							if (!await exam.ScoreExam(logger))
							{
								logger.Error($"Could not score exam {exam.TestSeriesKey}/{exam.ExamID}");
							}
						}
					}
				}
				logger.Debug("Finished scoring VerifEye exams");
			}
			catch (Exception ex)
			{
				logger.Error(ex, "Error during CheckVerifEyeStatus()");
			}
		}

		private void CheckEyeDetectStatus(IUserInterface ui, HQ.App.Logger logger)
		{
			try
			{
				var exams = GetEyeDetectExams();
				NonQuery q = new NonQuery(mConnMgr);
				foreach (var exam in exams)
				{
					RecordExamStatus(exam, q, logger);
				}
				q.Close();
			}
			catch (Exception ex)
			{
				logger.Error(ex, "Error during CheckEyeDetectStatus()");
			}
		}

		private void RecordExamStatus(EDExam exam, NonQuery q, HQ.App.Logger logger)
		{
			string queryText = $"{(exam.EyeDetectKey == null ? "INSERT" : "UPDATE")} testeyedetect" +
			   " SET" +
			   " ED_ScoreR1=@ED_ScoreR1, ED_ScoreR2=@ED_ScoreR2, ED_ScoreR3=@ED_ScoreR3, ED_ScoreR4=@ED_ScoreR4," +
			   "ED_ScoreReason=@ED_ScoreReason," +
			   "FK_TestResults=@FK_TestResults, ED_TestKey=@ED_TestKey, ED_TestID=@ED_TestID, ED_SubjectID=@ED_SubjectID," +
			   "ED_Status=@ED_Status, ED_Finished=@ED_Finished, ED_Started=@ED_Started";
			if (exam.EyeDetectKey != null)
				queryText += $" WHERE {PrimaryKey.WhereClause}";
			q.Reset(queryText);
			if (exam.EyeDetectKey != null)
				exam.EyeDetectKey.AddWhereParms(q);
			q.AddInputParameter("@ED_ScoreR1", exam.testScoreR1);
			q.AddInputParameter("@ED_ScoreR2", exam.testScoreR2);
			q.AddInputParameter("@ED_ScoreR3", exam.testScoreR3);
			q.AddInputParameter("@ED_ScoreR4", exam.testScoreR4);
			q.AddInputParameter("@ED_ScoreReason", exam.testScoreReason);
			q.AddInputParameter("@FK_TestResults", exam.TestResultKey);
			q.AddInputParameter("@ED_TestKey", exam.testKey);
			q.AddInputParameter("@ED_TestID", exam.testId);
			q.AddInputParameter("@ED_SubjectID", exam.subjectId);
			q.AddInputParameter("@ED_Status", exam.testStatus);
			q.AddInputParameter("@ED_Finished", exam.testFinished);
			q.AddInputParameter("@ED_Started", exam.testStarted);
			exam.EyeDetectKey = q.Run(exam.EyeDetectKey);
			if (exam.TestResultKey != null)
			{
				//	don't want to update ED results twice, since this would alter Failed
				if (!exam.Failed.HasValue)
				{
					Tests.UpdateTestFromEyeDetect(mConnMgr, exam.TestResultKey, logger);
				}
			}
		}

		private List<EDExam> GetEyeDetectExams()
		{
			string url = mConnMgr.GetServerValue("EyeDetect_URL", "https://secure.converus.net/api/eyedetect/test?start-date={0}&end-date={1}");
			DateTime start = DateTime.Today.AddDays(-1);
			DateTime end = DateTime.Today.AddDays(1);
			url = string.Format(url, start.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
			System.Net.WebClient wc = new System.Net.WebClient();
			string strAuth = mConnMgr.GetServerValue("EyeDetect_Auth", "Basic <EYEDETECT_CREDENTIALS>");
			wc.Headers.Add("Authorization", strAuth);
			var list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<EDExam>>(wc.DownloadString(url));
			if (list.Count == 0)
				return list;
			//  express test result keys directly or by SubjectID as supplied
			string queryText = "SELECT testeyedetect.PK_Index, FK_TestResults, FK_TestSeries, Failed, testresults.PK_Index AS TRKey " +
				"FROM testeyedetect " +
				"LEFT JOIN testresults ON " +
				"     testeyedetect.FK_TestResults=testresults.PK_Index " +
				"   OR (testeyedetect.FK_TestResults IS NULL AND testresults.ParentTest IS NULL" +
				"   AND UPPER(testeyedetect.ED_SubjectID)=testresults.PK_Index)" +
				"   OR (testeyedetect.FK_TestResults IS NULL AND testresults.ParentTest IS NOT NULL" +
				"         AND UPPER(testeyedetect.ED_SubjectID) = CONCAT(testresults.ParentTest, '-', HEX(ABS(CAST(testresults.PK_Index AS SIGNED)-CAST(testresults.ParentTest AS SIGNED)))))" +
				" WHERE ED_TestKey=@TestKey";
			Query q = new Query(mConnMgr, queryText, "testeyedetect");
			foreach (var tmp in list)
			{
				q.Reset(queryText);
				q.AddInputParameter("@TestKey", tmp.testKey);
				DataTable tbl = q.Run();
				if (tbl.Rows.Count == 1)
				{
					var row = tbl.Rows[0];
					tmp.EyeDetectKey = new PrimaryKey(row);
					if (row.IsNull("Failed"))
					{
						tmp.Failed = null;
					}
					else
					{
						tmp.Failed = Query.ExtractBool(row, "Failed", false);
					}
					if (!row.IsNull("FK_TestSeries"))
					{
						tmp.TestSeriesKey = new PrimaryKey(row, "FK_TestSeries");
					}
					//  prefer the stored TR key, fall back to the one from the joins
					if (!row.IsNull("FK_TestResults"))
					{
						tmp.TestResultKey = new PrimaryKey(row, "FK_TestResults");
					}
					else if (!row.IsNull("TRKey"))
					{
						tmp.TestResultKey = new PrimaryKey(row, "TRKey");
					}
				}
			}
			q.Close();
			return list;
		}

		private void ClearAESEmails(IUserInterface ui, HQ.App.Logger logger)
		{
			string server = mConnMgr.GetServerValue("MAIL_SMTPServer", "mail.company.example");
			string emailAddr = mConnMgr.GetServerValue("MAIL_Username", "polygraph@company.example");
			string password = mConnMgr.GetServerValue("MAIL_Password", "<MAIL_PASSWORD>");
			ui.StartTask("Clearing emails", false);
			logger.StartSection();
			logger.Log("Clearing old AES emails", null);
			this.ClearAESEmails(server, emailAddr, password, ui, logger);
			logger.StopSection();
			ui.StopTask();
		}

		private void ClearAESEmails(string server, string emailAddr, string password, IUserInterface ui, HQ.App.Logger logger)
		{
			DateTime expirationDate = DateTime.Today.AddDays(-7);
			logger.Debug("Will expire emails older than " + expirationDate.ToShortDateString());
			using (var imap = new Limilabs.Client.IMAP.Imap())
			{
				var crit = Limilabs.Client.IMAP.Expression.SentBefore(expirationDate);
				imap.Connect(server);
				imap.Login(emailAddr, password);
				ui.StartTask("Clearing emails from inbox", false);
				logger.Log("Clearing inbox", null);
				imap.SelectInbox();
				this.ClearAESEmails(imap, crit, ui, logger);
				ui.StopTask();
				ui.StartTask("Clearing emails from trash", false);
				logger.Log("Clearing trash", null);
				imap.Select("Trash");
				this.ClearAESEmails(imap, crit, ui, logger);
				ui.StopTask();
				//	don't clear sent emails.  They are still of potential value
			}
		}

		private void ClearAESEmails(Limilabs.Client.IMAP.Imap imap, Limilabs.Client.IMAP.ICriterion crit, IUserInterface ui, HQ.App.Logger logger)
		{
			List<long> uids = imap.Search(crit);
			int progress = 0;
			foreach (long uid in uids)
			{
				ui.UpdateTask(((double)progress) / uids.Count);
				++progress;
				byte[] rawMessage = imap.GetMessageByUID(uid);
				var builder = new Limilabs.Mail.MailBuilder();
				builder.CreateFromEml(rawMessage);
				imap.DeleteMessageByUID(uid);
			}
		}

		private void CheckTOPS(IUserInterface ui, HQ.App.Logger logger)
		{
			//	all the logic is in TOPSSupport
			TOPSSupport.GetTOPSSupport(mConnMgr).DoTOPSChecks(ui, logger);
		}

		private void CheckOpenDARs(IUserInterface ui, HQ.App.Logger logger)
		{
			ui.StartTask(ActionSysLocalization.s_CheckOpenDARs, false);
			logger.Log(ActionSysLocalization.s_CheckOpenDARs, null);
			// find DARs more than 1 day old
			string queryText = "SELECT PK_Index FROM incidents WHERE Closed IS NULL AND Summary LIKE 'Daily %' AND PK_Modified<=DATE_ADD(NOW(), INTERVAL -1 DAY)";
			Query q = new Query(mConnMgr, queryText, "incidents");
			DataTable tbl = q.Run();
			q.Close();
			if (tbl.Rows.Count == 0)
			{
				ui.StopTask();
				return;
			}
			logger.Log($"Closing {tbl.Rows.Count} open DARs", null);
			// close them out
			queryText = $"UPDATE incidents SET Closed=1 WHERE PK_Index IN {PrimaryKey.BuildList("PK_Index", tbl)}";
			NonQuery q2 = new NonQuery(mConnMgr, queryText);
			q2.Exec();
			q2.Close();
			ui.StopTask();
		}

	}
}
