/*
 * Builds trigger results for scheduling, masterlock and vacancy events, and runs the background
 * timer loop with its periodic jobs. The three event handlers share one shape: load exactly one
 * detail row for the event's owner key, test the trigger's conditions, then fill a TriggerResult
 * whose last field is an empty actions slot. RunTimers is a thread body that runs the event timers
 * and then the other timers, and sleeps until the earlier of their two wake-up times.
 * RunOtherTimers calls each job in its own try block. Its jobs include closing expired exams,
 * expiring self-scheduling entries and reading AES mailboxes over IMAP, where PDFs loaded from
 * each message are matched against a lazily built list of upcoming exams.
 */
using Limilabs.Mail;
using Syncfusion.Pdf.Parsing;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;


namespace HQ.ActionSys
{
	public partial class ActionProcessor : IDisposable
	{
		/// <summary>
		/// Returns null when the actual-shift row is missing or not unique, or when the trigger's
		/// conditions fail. Otherwise it returns a one-row result describing the shift, with the
		/// division taken from the client of the shift's contract.
		/// </summary>
		private TriggerResult ProcessSchedulingEvent(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			// Casting through int lets the stored event code be read as a scheduling event; the
			// same cast feeds the condition test below.
			string				eventMsg	= HQ.Scheduling.SchedulingSupport.EventMessage(
													(HQ.Scheduling.ESchedulingEvents)(int)e.EventCode);
			logger.Debug("Processing Scheduling Event: "+eventMsg);
			ui.ShowMessage("Processing Scheduling Event: "+eventMsg);

			// The join chain walks actual shift, shift, post, site, contract and client. The LEFT
			// JOINs keep the row even when a link is missing, leaving those names null.
			// PrimaryKey.WhereClause supplies the key filter whose parameters are filled by
			// AddWhereParms.
			string		cmdStr	= "SELECT FirstName, LastName, sch_shifts.StartTime, sch_shifts.EndTime, ScheduledStart, ScheduledEnd, "
									+"ActualStart, ActualEnd "
									+",sch_assignments.Name AS AssignmentName, clients.FK_Divisions"
									+",sch_shifts.Name AS ShiftName, posts.Name AS PostName"
									+",sites.Name AS SiteName, contracts.Name AS ContractName, clients.Name AS ClientName "
									+"FROM sch_actualshifts "
									+"LEFT JOIN employees ON sch_actualshifts.FK_Employees=employees.PK_Index "
									+"LEFT JOIN sch_assignments ON sch_actualshifts.FK_Assignments=sch_assignments.PK_Index "
									+"LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index "
									+"LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index "
									+"LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index "
									+"LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index "
									+"LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index "
									+"WHERE sch_actualshifts."+PrimaryKey.WhereClause;
			Query			q		= new Query(mConnMgr, cmdStr, "sch_actualshifts", false);
			e.OwnerKey.AddWhereParms(q);

			// Run returns the whole table, so the query can be closed before the rows are read.
			DataTable	dT	= q.Run();
			q.Close();

			// Exactly one row is required: zero means the owner record is gone, and more would
			// leave the result ambiguous. The user sees only a generic message while the count
			// goes to the log.
			if (dT.Rows.Count != 1)
			{
				logger.Error("Could not process scheduling event "+e.OwnerKey.Index.ToString()+": count="+dT.Rows.Count);
				ui.ShowMessage("Error Processing event");
				return null;
			}
			DataRow row = dT.Rows[0];

			// Conditions are tested only after the row is known to exist. The trigger's two
			// condition key/owner pairs and the event's foreign key and owner are passed through
			// unchanged.
			if (!TriggerConditions.MeetsConditions(mConnMgr,
					(HQ.Scheduling.ESchedulingEvents)(int)e.EventCode, e.OwnerKey,
					trigger.Cond1Key, trigger.Cond1Owner, trigger.Cond2Key, trigger.Cond2Owner, e.ForeignKey,
					e.ForeignOwner))
			{
				ui.ClearMessage();
				logger.Debug("Conditions test failed");
				return null;
			}

			// Headers are matched by position to the entries of Fields below, whose final entry is
			// reserved for actions.
			string[]	cols			= new string[] {"Contract", "Employee", "Date", "Shift Time", "Time", "Assignment", "Shift", "Post", "Site", "Contract", "Client"};
			string[]	fields			= null;
			string		resultDetails	= e.Comments;
			string		eventDetails	= null;	//null == share with full result in email
			PrimaryKey	division		= null;
			PrimaryKey[]	divs		= null;
			object	eventCode		= e.EventCode;

			TriggerResult		tR	= new TriggerResult();
			tR.EventName			= eventMsg;
			tR.EventDetails			= eventDetails;
			// With no override, the division comes from the client's FK_Divisions column in the
			// loaded row.
			tR.Division				= (division == null) ? new PrimaryKey(row, "FK_Divisions") : division;
			tR.Divisions			= divs;

			tR.Row					= new TriggerResultRow();
			tR.Row.Key				= e.OwnerKey;
			tR.Row.KeyOwner			= e.Owner;
			tR.Columns				= cols;

			if (fields == null)		//target-based custom fields.
			{
				// These direct casts expect StartTime, EndTime, ScheduledStart and ScheduledEnd to
				// hold values; a DBNull there would throw.
				TimeSpan		shiftStart	= (TimeSpan)row["StartTime"];
				TimeSpan		shiftEnd	= (TimeSpan)row["EndTime"];
				// A shift of 07:00 to 15:00 gives "07:00-15:00".
				string			shiftTime	= shiftStart.ToString(@"hh\:mm")+"-"+shiftEnd.ToString(@"hh\:mm");

				DateTime	start	= (DateTime)row["ScheduledStart"];
				DateTime	end		= (DateTime)row["ScheduledEnd"];
				// Recorded actual times replace the scheduled ones one end at a time. Scheduled
				// 07:00-15:00 with ActualStart 07:12 and no ActualEnd gives "07:12-15:00", and the
				// Date column uses that actual start's date.
				if (!row.IsNull("ActualStart"))
				{
					start = (DateTime)row["ActualStart"];
				}
				if (!row.IsNull("ActualEnd"))
				{
					end = (DateTime)row["ActualEnd"];
				}
				string		actualTime	= start.TimeOfDay.ToString(@"hh\:mm")+"-"+end.TimeOfDay.ToString(@"hh\:mm");

				// The employee is shown as "LastName, FirstName"; the final empty string is the
				// actions slot.
				tR.Row.Fields			= new string[] {row["ContractName"] as string,
														row["LastName"]+", "+row["FirstName"],
														start.ToShortDateString(),
														shiftTime,
														actualTime,
														row["AssignmentName"] as string,
														row["ShiftName"] as string,
														row["PostName"] as string,
														row["SiteName"] as string,
														row["ContractName"] as string,
														row["ClientName"] as string,
														""};		//actions
			}
			else
			{
				tR.Row.Fields		= fields;
			}
			// ActionsField points at the last entry, the empty actions slot; here 12 entries give
			// index 11.
			tR.Row.ActionsField		= tR.Row.Fields.Length-1;
			ui.ClearMessage();
			logger.Debug("Completed processing event");

			return tR;
		}

		private TriggerResult ProcessMasterlockEvent(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			string				eventMsg	= HQ.Scheduling.SchedulingSupport.EventMessage(
													(HQ.Scheduling.ESchedulingEvents)(int)e.EventCode);
			logger.Debug("Processing Masterlock Event: "+eventMsg);
			ui.ShowMessage("Processing Masterlock Event: "+eventMsg);

			// The users table is joined twice, as Supervisor through the lock's FK_Users and as
			// Manager through the @FK_ForeignKey parameter; the division comes from the
			// supervisor.
			string		cmdStr	= "SELECT Supervisor.FullName as SupName, Supervisor.FK_Divisions, Manager.FullName AS ManagerName FROM sch_masterlock LEFT JOIN users AS Supervisor ON sch_masterlock.FK_Users=Supervisor.PK_Index "
									+"LEFT JOIN users AS Manager ON Manager.PK_Index=@FK_ForeignKey "
									+"WHERE sch_masterlock."+PrimaryKey.WhereClause;
			Query			q		= new Query(mConnMgr, cmdStr, "sch_masterlock", false);
			e.OwnerKey.AddWhereParms(q);

			DataTable	dT	= q.Run();
			q.Close();

			if (dT.Rows.Count != 1)
			{
				logger.Error("Could not process masterlock "+e.OwnerKey.Index.ToString()+": count="+dT.Rows.Count);
				ui.ShowMessage("Error Processing event");
				return null;
			}
			DataRow row = dT.Rows[0];

			if (!TriggerConditions.MeetsConditions(mConnMgr,
					(HQ.Scheduling.ESchedulingEvents)(int)e.EventCode, e.OwnerKey,
					trigger.Cond1Key, trigger.Cond1Owner, trigger.Cond2Key, trigger.Cond2Owner, e.ForeignKey,
					e.ForeignOwner))
			{
				ui.ClearMessage();
				logger.Debug("Conditions test failed");
				return null;
			}

			string[]	cols			= new string[] {"Supervisor", "Attempted By", "Actions"};
			string[]	fields			= null;
			string		resultDetails	= e.Comments;
			string		eventDetails	= null;	//null == share with full result in email
			PrimaryKey	division		= null;
			PrimaryKey[]	divs		= null;
			object	eventCode		= e.EventCode;

			TriggerResult		tR	= new TriggerResult();
			tR.EventName			= eventMsg;
			tR.EventDetails			= eventDetails;
			tR.Division				= (division == null) ? new PrimaryKey(row, "FK_Divisions") : division;
			tR.Divisions			= divs;

			tR.Row					= new TriggerResultRow();
			tR.Row.Key				= e.OwnerKey;
			tR.Row.KeyOwner			= e.Owner;
			tR.Columns				= cols;

			if (fields == null)		//target-based custom fields.
			{
				// Three fields match the three headers, so ActionsField below becomes 2.
				tR.Row.Fields			= new string[] {row["SupName"] as string,
														row["ManagerName"] as string,
														""};		//actions
			}
			else
			{
				tR.Row.Fields		= fields;
			}
			tR.Row.ActionsField		= tR.Row.Fields.Length-1;
			ui.ClearMessage();
			logger.Debug("Completed processing event");

			return tR;
		}

		/// <summary>
		/// Builds a result for a schedule vacancy, resolving its division from the most specific
		/// level that has one.
		/// </summary>
		private TriggerResult ProcessVacancyEvent(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			string				eventMsg	= HQ.Scheduling.SchedulingSupport.EventMessage(
													(HQ.Scheduling.ESchedulingEvents)(int)e.EventCode);
			logger.Debug("Processing Schedule Vacancy Event: "+eventMsg);
			ui.ShowMessage("Processing Schedule Vacancy Event: "+eventMsg);

			// The INNER JOINs require the full chain of assignment, shift, post, site, contract
			// and client. A vacancy missing any link returns no rows and takes the error path
			// below. Division columns from three levels are read so a fallback can be chosen.
			string		cmdStr	= "SELECT sch_vacancies.StartDate, sch_vacancies.EndDate, sch_vacancies.DOW, "
									+"sch_vacancies.Comments,"
									+"sch_assignments.Name AS AssignmentName, sch_shifts.Name AS ShiftName, posts.Name AS PostName, sites.Name AS SiteName,"
									+"contracts.Name AS ContractName, clients.Name AS ClientName,"
									+"sites.FK_Divisions AS SiteDiv, contracts.FK_Divisions AS ContractDiv, clients.FK_Divisions AS ClientDiv "
								+"FROM sch_vacancies INNER JOIN sch_assignments ON sch_assignments.PK_Index=sch_vacancies.FK_Assignments "
								+"INNER JOIN sch_shifts ON sch_shifts.PK_Index=sch_assignments.FK_Shifts "
								+"INNER JOIN posts ON posts.PK_Index=sch_shifts.FK_Posts "
								+"INNER JOIN sites ON sites.PK_Index=posts.FK_Sites "
								+"INNER JOIN contracts ON contracts.PK_Index=sites.FK_Contracts "
								+"INNER JOIN clients ON clients.PK_Index=contracts.FK_Clients "
								+"WHERE sch_vacancies."+PrimaryKey.WhereClause;
			Query			q		= new Query(mConnMgr, cmdStr, "sch_vacancies", false);
			e.OwnerKey.AddWhereParms(q);

			DataTable	dT	= q.Run();
			q.Close();

			if (dT.Rows.Count != 1)
			{
				logger.Error("Could not process schedule vacancy "+e.OwnerKey.Index.ToString()+": count="+dT.Rows.Count);
				ui.ShowMessage("Error Processing event");
				return null;
			}
			DataRow row = dT.Rows[0];

			if (!TriggerConditions.MeetsConditions(mConnMgr,
					(HQ.Scheduling.ESchedulingEvents)(int)e.EventCode, e.OwnerKey,
					trigger.Cond1Key, trigger.Cond1Owner, trigger.Cond2Key, trigger.Cond2Owner, e.ForeignKey,
					e.ForeignOwner))
			{
				ui.ClearMessage();
				logger.Debug("Conditions test failed");
				return null;
			}

			string[]	cols			= new string[] {"Start Date", "End Date", "DOW", "Comments",
													"Client", "Contract", "Site", "Post", "Shift",
													"Assignment", "Actions"};
			string[]	fields			= null;
			string		resultDetails	= e.Comments;
			string		eventDetails	= null;	//null == share with full result in email
			PrimaryKey	division		= null;
			PrimaryKey[]	divs		= null;

			// Site division wins, then contract, then client. With SiteDiv null and ContractDiv
			// set, the contract's division is used; if all three are null, the client column is
			// still used.
			if (!row.IsNull("SiteDiv"))
			{
				division = new PrimaryKey(row, "SiteDiv");
			}
			else if (!row.IsNull("ContractDiv"))
			{
				division = new PrimaryKey(row, "ContractDiv");
			}
			else
			{
				division = new PrimaryKey(row, "ClientDiv");
			}

			object	eventCode		= e.EventCode;

			TriggerResult		tR	= new TriggerResult();
			tR.EventName			= eventMsg;
			tR.EventDetails			= eventDetails;
			tR.Division				= (division == null) ? new PrimaryKey(row, "FK_Divisions") : division;
			tR.Divisions			= divs;

			tR.Row					= new TriggerResultRow();
			tR.Row.Key				= e.OwnerKey;
			tR.Row.KeyOwner			= e.Owner;
			tR.Columns				= cols;

			if (fields == null)		//target-based custom fields.
			{
				// An open-ended vacancy with a null EndDate shows an empty end date. DOW is stored
				// as an int and rendered through Shift.DOWString. Eleven fields match the eleven
				// headers, the last being actions.
				tR.Row.Fields			= new string[] {((DateTime)row["StartDate"]).ToShortDateString(),
														row.IsNull("EndDate") ? "" : ((DateTime)row["EndDate"]).ToShortDateString(),
														Shift.DOWString((Shift.EDOW)(int)row["DOW"]),
														row["Comments"] as string,
														row["ClientName"] as string,
														row["ContractName"] as string,
														row["SiteName"] as string,
														row["PostName"] as string,
														row["ShiftName"] as string,
														row["AssignmentName"] as string,
														""		//actions
														};
			}
			else
			{
				tR.Row.Fields		= fields;
			}
			tR.Row.ActionsField		= tR.Row.Fields.Length-1;
			ui.ClearMessage();
			logger.Debug("Completed processing event");

			return tR;
		}


		/// <summary>
		/// Thread body for the timer loop, running until mStop is set. It takes a logger and UI
		/// bound to the current thread's name and closes both once the loop ends.
		/// </summary>
		public void						RunTimers()
		{
			HQ.App.Logger		logger	= mLogger.GetThreadLogger(System.Threading.Thread.CurrentThread.Name);
			logger.Log("Timers starting");
			IUserInterface ui = mMainUI.GetThreadUI(System.Threading.Thread.CurrentThread.Name);

			ui.ShowMessage("Running");
			while (!mStop)
			{
				try
				{
					// While paused, the loop checks again each minute. The continue skips the
					// timer work and also the StopTask call at the end of the iteration.
					if (mTimerPaused || mPause)
					{
						try
						{
							ui.ShowMessage(ActionSysLocalization.s_Paused);
							Thread.Sleep(60000);	//1 minute
							continue;
						}
						catch
						{
							continue;
						}
					}

					ui.ShowMessage(ActionSysLocalization.s_RunEvtTimers);
					// Event timers run before the other timers. Each returns its next wake-up
					// time, and the earlier of the two decides how long to sleep.
					DateTime		evtWakeUp	= RunEventTimers(ui, logger);
					ui.ClearMessage();
					ui.ShowMessage(ActionSysLocalization.s_RunOtherTimers);
					DateTime		wakeUp		= RunOtherTimers(ui, logger);
					if (wakeUp < evtWakeUp)
					{
						evtWakeUp = wakeUp;
					}
					ui.ClearMessage();

					// Errors during the sleep, such as an interrupted thread, are swallowed so the
					// loop goes straight to its next pass.
					try
					{
						// Example: a wake-up at 10:30 checked at 10:24 sleeps 6.0 minutes, while a
						// wake-up already past falls back to one minute.
						TimeSpan		sleep = evtWakeUp.Subtract(DateTime.Now);
						if (sleep <= TimeSpan.Zero)		//can happen in rare events with long running logging method (i.e. ldap)
						{
							sleep = new TimeSpan(0, 1, 0);
						}
						ui.ShowMessage(ActionSysLocalization.s_SleepingFor+" "+sleep.TotalMinutes.ToString("F1")+" "+ActionSysLocalization.s_Minutes+" ("+evtWakeUp.ToShortTimeString()+")");
						Thread.Sleep(sleep);
					}
					catch
					{
					}
				}
				catch (Exception err)
				{
					// Any other failure in a pass is logged and the loop continues; only mStop
					// ends it.
					ui.ShowMessage(ActionSysLocalization.s_ErrRunTimers);
					logger.Error(err, ActionSysLocalization.s_ErrRunTimers);
				}
				// Runs after every pass that was not paused, whether it succeeded or failed.
				ui.StopTask();
			}
			logger.Log(ActionSysLocalization.s_TimersStopped);
			logger.Close();
			ui.ShowMessage(ActionSysLocalization.s_TimersStopped);
			ui.Close();
		}

		/// <summary>
		/// Runs each periodic job in a fixed order, each in its own try block, so a failure is
		/// logged under the job's name and the next job still runs. The returned wake-up is ten
		/// minutes after the start of the call, whatever the jobs did.
		/// </summary>
		private DateTime				RunOtherTimers(IUserInterface ui, HQ.App.Logger logger)
		{
			DateTime	nextWakeUp	= DateTime.Now.AddMinutes(10);
			ui.ShowMessage(ActionSysLocalization.s_CheckingOtherTimers);
			logger.Log(ActionSysLocalization.s_StartingOtherTimers);
			logger.StartSection();

			try
			{
				ProcessPTSCExpirations(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "ProcessPTSCExpirations");
			}
			try
			{
				ProcessBadgeExpirations(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "ProcessBadgeExpirations");
			}
			try
			{
				ProcessSDN(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "ProcessSDN");
			}
			try
			{
				CheckSlaves(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "CheckSlaves");
			}
			try
			{
				CheckAESEmails(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "CheckAESEmails");
			}
			try
			{
				ProcessUnassignedDocuments(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "ProcessUnassignedDocuments");
			}
			try
			{
				CheckPPTEmails(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "CheckPPTEmails");
			}
			try
			{
				ClearPPTEmails(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "ClearPPTEmails");
			}
			try
			{
				CheckEyeDetectStatus(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "CheckEyeDetectStatus");
			}
			try
			{
				// CheckVerifEyeStatus is asynchronous and is waited on synchronously; its failures
				// arrive wrapped in an AggregateException and are logged like the rest.
				CheckVerifEyeStatus(ui, logger).Wait();
			}
			catch (Exception err)
			{
				logger.Error(err, "CheckVerifEyeStatus");
			}
			try
			{
				SendMyTestReminders(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "SendMyTestReminders");
			}
			try
			{
				SendExamReminders(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "SendExamReminders");
			}
			try
			{
				ExpireSRSEntries(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "ExpireSRSEntries");
			}
			try
			{
				CloseExpiredExams(ui, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "CloseExpiredExams");
			}

			// Mailing lists run under their own UI task, opened before the call and stopped after
			// it.
			ui.StartTask(ActionSysLocalization.s_CheckingMailLists, true);
			try
			{
				MailingList.Run(mConnMgr, logger);
			}
			catch (Exception err)
			{
				logger.Error(err, "HQ.MailingList.Run");
			}
			ui.StopTask();

			logger.StopSection();
			logger.Log(ActionSysLocalization.s_CompOtherTimers);
			ui.ClearMessage();

			return nextWakeUp;
		}

		/// <summary>
		/// Closes unreviewed exams whose TSExpiration has passed and that have no scheduled
		/// polygraph row. Each one is marked reviewed and set locked or unlocked depending on
		/// whether a polygraph contact exists. It is then charged to the client and recorded as
		/// reviewed on the employee, on the client, in the test log and as a saved event.
		/// </summary>
		private void						CloseExpiredExams(IUserInterface ui, HQ.App.Logger logger)
		{
			ui.StartTask("Auto-closing expired exams");
			logger.StartSection();
			logger.Log("Auto-closing expired exams");
			// The lock test differs by test type: questionnaire types are checked against @QLocked
			// and all others against @ELocked. A series qualifies when none of the checked lock
			// bits is set.
			string		cmd	= "SELECT testseries.PK_Index, contracts.FK_Clients, poly_auths.FK_Contracts,"
										+"testtypes.Name AS TestTypeName,"
										+"employees.PK_Index AS ExamineeKey, employees.FirstName, employees.LastName "
										+"FROM testseries LEFT JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index "
										+"INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index "
										+"INNER JOIN poly_auths ON poly_auths.PK_Index=testseries.FK_PolyAuths "
										+"INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index "
										+"INNER JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index "
										+"WHERE testseries.ReviewComplete=@Reviewed AND sch_polygraph.PK_Index IS NULL "
											+"AND (((testseries.Locked & @ELocked) = 0 AND (testtypes.Type & @QType) = 0) "
												+"OR ((testseries.Locked & @QLocked) = 0 AND (testtypes.Type & @QType) <> 0)) "
											+"AND testseries.TSExpiration IS NOT NULL AND testseries.TSExpiration <= @ExpDate";
			Query		q	= new Query(mConnMgr, cmd, "empgroupmems", false);
			q.AddInputParameter("@ExpDate", DateTime.Now);
			q.AddInputParameter("@Reviewed", false);
			q.AddInputParameter("@ELocked", -536870977);
			q.AddInputParameter("@QType", Tests.ETestTypes.eQuestionnaire);
			q.AddInputParameter("@QLocked", -536871105);
			DataTable	dT	= q.Run();

			NonQuery	nq	= null;
			// The outer result is fully loaded, so q can be Reset for the per-exam count query
			// inside the loop and closed only after it.
			foreach (DataRow row in dT.Rows)
			{
				PrimaryKey		examKey	= new PrimaryKey(row);
				PrimaryKey		client	= new PrimaryKey(row, "FK_Clients", PrimaryKey.EOwner.eClient);

				// Counts active contacts with a permission bit from @Perms that are linked at the
				// exam's client, its contract or any site of that contract. The WHERE clause needs
				// at least one of the three joins to match.
				cmd	= "SELECT COUNT(*) FROM contact_links INNER JOIN contacts ON contact_links.FK_Contacts=contacts.PK_Index "
							+"INNER JOIN gm_contacts ON gm_contacts.FK_Contacts=contacts.PK_Index "
							+"LEFT JOIN clients ON contact_links.FO_LinkLoc=@ClientLink AND contact_links.FK_LinkLoc=@ClientKey AND clients.PK_Index=contact_links.FK_LinkLoc "
							+"LEFT JOIN contracts ON contact_links.FO_LinkLoc=@ContractLink AND contact_links.FK_LinkLoc=@ContractKey AND contracts.PK_Index=contact_links.FK_LinkLoc "
							+"LEFT JOIN sites ON contact_links.FO_LinkLoc=@SiteLink AND sites.FK_Contracts=@ContractKey AND sites.PK_Index=contact_links.FK_LinkLoc "
							+"WHERE contacts.Active=@Active AND (PermsPolygraph & @Perms) <> 0 "
							+"AND (clients.PK_Index IS NOT NULL OR contracts.PK_Index IS NOT NULL OR sites.PK_Index IS NOT NULL)";
				q.Reset(cmd);
				q.AddInputParameter("@ClientLink", 2);
				q.AddInputParameter("@ClientKey", client);
				q.AddInputParameter("@ContractLink", 3);
				q.AddInputParameter("@ContractKey", row["FK_Contracts"]);
				q.AddInputParameter("@SiteLink", 4);
				q.AddInputParameter("@Perms", 80);
				q.AddInputParameter("@Active", true);
				long		count	= (long)q.Run().Rows[0][0];

				Tests.ELockStatus	locked	= Tests.ELockStatus.eUnlocked;
				// With no such contact, the series is locked with eLockedNoPolyContactField;
				// otherwise it is left unlocked.
				if (count == 0)
				{
					locked = Tests.ELockStatus.eLockedNoPolyContactField;
				}

				cmd = "UPDATE testseries SET ReviewComplete=@ReviewComplete, Locked=@Locked WHERE "+PrimaryKey.WhereClause;
				// The NonQuery is created on the first row and Reset for later ones. With no
				// expired exams it stays null, hence the null-conditional Close.
				if (nq == null)
				{
					nq = new NonQuery(mConnMgr, cmd);
				}
				else
				{
					nq.Reset(cmd);
				}
				examKey.AddWhereParms(nq);
				nq.AddInputParameter("@ReviewComplete", true);
				nq.AddInputParameter("@Locked", locked);
				nq.Run();

				//charge client
				Badges.EChargeType		chargeType	= (count > 0)
														? Badges.EChargeType.eExamendedDueToExpirationNotLocked
														: Badges.EChargeType.eExamControlled;
				// The charge type follows the same count: a count of 3 charges
				// eExamendedDueToExpirationNotLocked and a count of 0 charges eExamControlled. The
				// description reads "LastName, FirstName - TestTypeName".
				string					descr		= row["LastName"]+", "+row["FirstName"]+" - "+row["TestTypeName"];
				HQ.Accounting.PaymentInfo payInfo	= null;
				// No payment information is passed, and the charge is dated now.
				HQ.Badges.RecordCharge_Client(mConnMgr, chargeType, client, examKey, PrimaryKey.EOwner.eTestSeries,
												descr, "Auto-closed due to expiration", payInfo, DateTime.Now);

				//record event
				PrimaryKey employeeKey = new PrimaryKey(row, "ExamineeKey", PrimaryKey.EOwner.eEmployee);
				// Reviewed events are recorded on the examinee, on the client with the exam key
				// and in the test log, and then an ePolygraphReviewed event is saved.
				Employee.RecordEvent(employeeKey, mConnMgr, Employee.EEvents.ePolygraphReviewed);
				Client.RecordEvent(client, mConnMgr, Client.EEvents.ePolygraphReviewed, examKey);
				HQ.Tests.Log(mConnMgr, HQ.Tests.ETestLogging.eReviewed, examKey);

				Event		closedEvent	= new Event(Tests.ETestEvents.ePolygraphReviewed, examKey);
				closedEvent.Save(mConnMgr);

				logger.Log("Auto-closed exam "+examKey);
			}
			q.Close();
			nq?.Close();

			logger.StopSection();
			ui.StopTask();
		}

		/// <summary>
		/// Removes members of group 490 whose date field 3866 is on or before today, logging each
		/// key before removal.
		/// </summary>
		private void						ExpireSRSEntries(IUserInterface ui, HQ.App.Logger logger)
		{
			ui.StartTask("Expiring Self Scheduling Entries");
			logger.StartSection();
			logger.Log("Expiring Self Scheduling Entries");
			string		cmd	= "SELECT empgroupmems.PK_Index FROM empgroupmems INNER JOIN empgroupmemfields "
										+"ON empgroupmemfields.FK_EmpGroupMems=empgroupmems.PK_Index AND FK_EmpGroupFields=3866 "
										+"AND DateTimeValue<=@ExpDate WHERE FK_Groups=490";
			Query		q	= new Query(mConnMgr, cmd, "empgroupmems", false);
			q.AddInputParameter("@ExpDate", DateTime.Today);
			DataTable	dT	= q.Run();
			// The keys are loaded and the query closed before any removal, so deleting members
			// does not touch an open read.
			q.Close();

			foreach (DataRow row in dT.Rows)
			{
				PrimaryKey		gmKey	= new PrimaryKey(row);
				logger.Log("Expired SRS entry "+gmKey);
				Groups.RemoveGroupMem(mConnMgr, gmKey);
			}
			logger.StopSection();
			ui.StopTask();
		}

		/// <summary>
		/// Prepares the document analyzer, then reads two AES mailboxes in turn, each configured by
		/// server values with built-in defaults. The second mailbox passes a list of senders from
		/// its own domain who are still processed. Both share one try block, so a failure in the
		/// first mailbox skips the second.
		/// </summary>
		private void						CheckAESEmails(IUserInterface ui, HQ.App.Logger logger)
		{
			ui.StartTask("Checking AES emails");
			logger.StartSection();
			logger.Log("Checking AES emails");

			try
			{
				DocumentSup.DocAnalyzer.SetupOpenAI(mConnMgr, logger).Wait();
				string		server		= mConnMgr.GetServerValue("MAIL_SMTPServer", "mail.alpha-services.example", false);
				string		emailAddr	= mConnMgr.GetServerValue("MAIL_AESUsername", "aes@alpha-services.example", false);
				string		password	= mConnMgr.GetServerValue("MAIL_AESPassword", "<AES_PASSWORD>", false);
				CheckAESEmails(server, emailAddr, password, "alpha-services.example", ui, logger);

				server		= mConnMgr.GetServerValue("MAIL_SMTPServer_HP", "mail.beta-partner.example", false);
				emailAddr	= mConnMgr.GetServerValue("MAIL_AESUsername_HP", "aes@beta-partner.example", false);
				password	= mConnMgr.GetServerValue("MAIL_AESPassword_HP", "<AES_PASSWORD_2>", false);
				CheckAESEmails(server, emailAddr, password, "beta-partner.example", ui, logger, new List<string> { "staff1@beta-partner.example", "staff2@beta-partner.example", "staff3@beta-partner.example" });

			}
			catch (Exception err)
			{
				logger.Error(err, "Failed CheckAESEmails()");
			}

			logger.StopSection();
			ui.StopTask();
		}

		/// <summary>
		/// Reads every message in the inbox of one mailbox. Messages from the mailbox's own domain
		/// are deleted unprocessed unless the sender is in inAllowFrom; with inAllowFrom null,
		/// every such sender counts as internal. Other messages are deleted only when
		/// HandleAESEmail reports them used, so unused mail stays for a later pass.
		/// </summary>
		private void						CheckAESEmails(string server, string emailAddr, string password, string domain, IUserInterface ui, HQ.App.Logger logger, List<string> inAllowFrom = null)
		{
			logger.Debug("Searching for new AES emails (" + domain + ")");
			using (Limilabs.Client.IMAP.Imap imap = new Limilabs.Client.IMAP.Imap())
			{
				Limilabs.Client.IMAP.ICriterion		searchCrit	= Limilabs.Client.IMAP.Expression.All();

				imap.Connect(server);
				imap.Login(emailAddr, password);
				imap.SelectInbox();

				List<long>		uidList	= imap.Search(searchCrit);

				List<UpcomingExam>	upcomingExams	= null;

				int			step	= 0;
				foreach (long uid in uidList)
				{
					// Progress is reported before the step is counted, so four messages report 0,
					// 0.25, 0.5 and 0.75.
					ui.UpdateTask(((double)step)/((double)uidList.Count));
					step++;
					try
					{
						var bytes = imap.GetMessageByUID(uid);
						IMail	email	= new MailBuilder()
											.CreateFromEml(bytes);

						logger.Debug("Processing email ID "+uid+": "+email.Subject);
						ui.ShowMessage("Processing email "+email.Subject);
						if (email.From[0].Address != null && email.From[0].Address.EndsWith(domain))
						{
                            if (inAllowFrom == null || 
								!inAllowFrom.Contains(email.From[0].Address))
							{
								logger.Debug("Email " + email.Subject + " is internal, not processing");
                                imap.DeleteMessageByUID(uid);
                                continue;
							}
						}

						// The upcoming exam list is built at most once per mailbox pass, and only
						// when the first message that needs it arrives, so a box holding only
						// internal mail never queries it.
						if (upcomingExams == null)
						{
							upcomingExams	= CompileUpcomingExamList();
						}
						if (HandleAESEmail(email, logger, upcomingExams))
						{
							imap.DeleteMessageByUID(uid);
						}
						else
						{
							logger.Debug("Email " + email.Subject + " not used, not deleting");
						}
						ui.ShowMessage("Completed email " + email.Subject);

					}
					catch (Exception err)
					{
						// A failure on one message is logged and the loop moves on, leaving that
						// message undeleted.
						logger.Error(err, "Failed to process email");
					}
				}
			}
		}
		/// <summary>
		/// Saves the message to a temp .eml path, loads its PDFs with LoadEML and returns whether
		/// the defined-forms pass used the email. The client-info pass runs on the same documents
		/// whatever that answer was. An exception leaves useEmail at the value it had, so a failure
		/// before the forms pass returns false.
		/// </summary>
		private bool								HandleAESEmail(IMail email, HQ.App.Logger logger, List<UpcomingExam> upcomingExams)
		{
			// GetTempFileName gives a unique name; only the extension is changed to eml before
			// saving.
			String			path	= Path.GetTempFileName();
			path = Path.ChangeExtension(path, "eml");
            email.Save(path);
			bool			useEmail	= false;
			try
			{
				List<PdfLoadedDocument>		docs	= LoadEML(path, email.Subject);
				useEmail = ProcessAESEmailForDefinedForms(path, docs, email, logger);
                ProcessEmailForClientInfo(email, docs, logger, upcomingExams);
            }
			catch (Exception err)
			{
				logger.Error(err, "Failure in ProcessEmailForClientInfo");
			}

			return useEmail;
		}

		/// <summary>
		/// Gathers exams from two sources, each ordered by scheduled time. The first is unreviewed
		/// test series with a polygraph slot that is undated or dated today or later. The second is
		/// open scheduled polygraphs not yet tied to a test series and dated today or later. The
		/// UpcomingExam flag tells the constructor which row shape it receives, and contact
		/// addresses are attached to each exam.
		/// </summary>
		private List<UpcomingExam>					CompileUpcomingExamList()
		{
			List<UpcomingExam>	upcomingExams	= new List<UpcomingExam>();

			string		cmd	= "SELECT testseries.PK_Index, employees.FirstName, employees.LastName, sch_polygraph.DateTime,"
								+"employees.PK_Index AS EmpKey, testtypes.Name AS TestTypeName "
								+"FROM testseries INNER JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index "
								+"LEFT JOIN employees ON employees.PK_Index=testseries.FK_Employees "
								+"LEFT JOIN poly_auths ON poly_auths.PK_Index=testseries.FK_PolyAuths "
								+"LEFT JOIN testtypes ON testtypes.PK_Index=poly_auths.FK_TestTypes "
								+"WHERE ReviewComplete=@ReviewComplete "
								+$"AND (sch_polygraph.DateTime IS NULL "
								+"OR sch_polygraph.DateTime>=@Today) "
								+"ORDER BY sch_polygraph.DateTime";
			Query		q	= new Query(mConnMgr, cmd, "testseries", false);
			q.AddInputParameter("@ReviewComplete", false);
			q.AddInputParameter("@Today", DateTime.Today);
			// q.Run() is evaluated once, so the loop walks a loaded table while
			// LoadContactsForExam resets q for its own query; q must then be Reset again for the
			// second source.
			foreach (DataRow row in q.Run().Rows)
			{
				UpcomingExam	upcomingExam	= new UpcomingExam(row, true);

				LoadContactsForExam(q, upcomingExam);
				upcomingExams.Add(upcomingExam);
			}

			cmd		= "SELECT sch_polygraph.PK_Index, sch_polygraph.FirstName AS SchFirstName, sch_polygraph.LastName AS SchLastName, "
								+"testtypes.Name AS TestTypeName,"
								+"employees.PK_Index AS EmpKey, sch_polygraph.DateTime, employees.FirstName, employees.LastName "
								+"FROM sch_polygraph "
								+"LEFT JOIN employees ON employees.PK_Index=sch_polygraph.FK_Employees "
								+"LEFT JOIN poly_auths ON poly_auths.PK_Index=sch_polygraph.FK_PolyAuths "
								+"LEFT JOIN testtypes ON testtypes.PK_Index=poly_auths.FK_TestTypes "
								+"WHERE FK_TestSeries IS NULL "
								+"AND sch_polygraph.Status=@Status "
								+$"AND DateTime>=@Today "
								+"ORDER BY sch_polygraph.DateTime";
			q.Reset(cmd);
			q.AddInputParameter("@Status", Tests.ESchPolyStatus.eOpen);
			q.AddInputParameter("@Today", DateTime.Today);
			foreach (DataRow row in q.Run().Rows)
			{
				UpcomingExam	upcomingExam	= new UpcomingExam(row, false);

				// Entries whose exam type contains "Placeholder", in any letter case, are skipped
				// and their contacts are never loaded.
				if (!upcomingExam.ExamType.Contains("Placeholder", StringComparison.OrdinalIgnoreCase))
				{
					LoadContactsForExam(q, upcomingExam);
					upcomingExams.Add(upcomingExam);
				}
			}
			q.Close();

			return upcomingExams;
		}

		/// <summary>
		/// Fills exam.Contacts with the distinct email addresses of the test contacts linked to the
		/// exam. Scheduled polygraph rows are looked up by SchPolyKey under eSchPolygraph, and
		/// others by TestSeriesKey under eTestSeries. It reuses the caller's query and replaces its
		/// command.
		/// </summary>
		private void								LoadContactsForExam(Query q, UpcomingExam exam)
		{
			string		cmd		= "SELECT DISTINCT emails.Address FROM testcontacts "
										+"INNER JOIN contacts ON testcontacts.FK_Contacts=contacts.PK_Index "
										+"INNER JOIN emails ON emails.FK_Contacts=contacts.PK_Index "
										+"WHERE Owner=@Owner AND OwnerKey=@OwnerKey";
			int			owner	= (exam.SchPolyKey != null) ? (int)PrimaryKey.EOwner.eSchPolygraph : (int)PrimaryKey.EOwner.eTestSeries;

			q.Reset(cmd);
			q.AddInputParameter("@Owner", owner);
			q.AddInputParameter("@OwnerKey", exam.SchPolyKey ?? exam.TestSeriesKey);
			DataTable	dT	= q.Run();
			// With no addresses, Contacts is left as it was; otherwise it is replaced by a new
			// list.
			if (dT.Rows.Count == 0)
			{
				return;
			}

			exam.Contacts	= new List<string>();
			foreach (DataRow row in dT.Rows)
			{
				exam.Contacts.Add(row["Address"] as string);
			}
		}
	}
}
