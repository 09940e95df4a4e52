using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Net;
using HQ.App;
using HQ.Badging;
using HQ.School;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HQ.ActionSys
{
	public partial class ActionProcessor : IDisposable
	{
		#region Private Methods

		#region Slaves

		private void CheckSlaves(IUserInterface ui, Logger logger)
		{
			// Only check every 5 minutes
			if (DateTime.Now < mNextSlaveCheck)
			{
				return;
			}
			// The next check time is set before any work is done. A run that fails or stops
			// partway still waits five minutes before the next attempt.
			mNextSlaveCheck = DateTime.Now.AddMinutes(5);

			ui.StartTask(ActionSysLocalization.s_VerifyingSlaveServers, false);
			logger.Log(ActionSysLocalization.s_VerifyingSlaveServers, null);
			logger.StartSection();

			var sql = "SELECT * FROM hqservers WHERE Active=@Active AND VerifySlave=@VerifySlave";
			var query = new Query(mConnMgr, sql, "hqservers");
			query.AddInputParameter("@Active", true);
			query.AddInputParameter("@VerifySlave", true);
			var servers = query.Run();
			query.Close();

			// Note: need to get the command in a way so that it doesn't cache the result
			sql = $"SHOW SLAVE STATUS";

			// Get the username and password
			var user = mConnMgr.GetServerValue("SlaveValidation_Username", null);
			var pass = mConnMgr.GetServerValue("SlaveValidation_Password", null);

			// Verify each server
			foreach (DataRow row in servers.Rows)
			{
				logger.Log($"{ActionSysLocalization.s_Checking} {row["Name"]}", null);

				// A null port falls back to 3306, the MySQL default.
				int port = (row.IsNull("Port") ? 3306 : (int)row["Port"]);
				var name = row["Name"] as string;
				var address = row["Address"] as string;
				// If SlaveAltAddress is set, it replaces the normal address for this check only.
				if (!row.IsNull("SlaveAltAddress"))
				{
					address = row["SlaveAltAddress"] as string;
				}

				// Connect to the remote server
				var server = new HQ.Server(name, address, port, false);
				var conn = HQ.Connection.Create(Connection.EConnProtocol.eMySQL, server, user, pass, null, true, null);
				if (conn.HasError)
				{
					logger.Error(string.Format(ActionSysLocalization.s_ErrValidingSlave, row["Name"], conn.Error));
					conn.Close();
					continue;
				}

				// Check the status of the local slaves
				var query2 = new HQ.Query(conn, sql, "valmemex_cc");
				var results = query2.Run();
				query2.Close();

				// Check to see if the query worked
				if (results.Rows.Count == 0)
				{
					// SHOW SLAVE STATUS returns no rows when the server is not configured as a
					// replica, so an empty result is logged as an error.
					logger.Error(string.Format(ActionSysLocalization.s_UnkErrValidingSlave, row["Name"]));
					continue;
				}
				var slaveRow = results.Rows[0];
				// The status columns hold "Yes" or "No", and the comparison ignores case.
				bool ioRunning = (string.Compare(slaveRow["Slave_IO_Running"] as string, "Yes", true) == 0);
				bool sqlRunning = (string.Compare(slaveRow["Slave_SQL_Running"] as string, "Yes", true) == 0);
				long secondsBehind = 0;
				if (!slaveRow.IsNull("Seconds_Behind_Master"))
				{
					// The value comes back boxed as decimal. It must be unboxed as decimal before
					// converting to long, because a direct cast to long would throw.
					secondsBehind = (long)(decimal)slaveRow["Seconds_Behind_Master"];
				}

				// If the connections are running and up to date, there are no problems to report.
				if ((secondsBehind < 1800) && ioRunning && sqlRunning)
				{
					continue;
				}

				// Check the time of the last warning relative to the current time
				// If we already sent a notice about this problem, and the problem persisted when we reechecked the situation, then don't send more messages until the interval has passed
				if (!row.IsNull("LastSlaveWarning"))
				{
					var lastWarningTime = (DateTime)row["LastSlaveWarning"];
					TimeSpan timeSinceWarning = DateTime.Now - lastWarningTime;
					// If it has been less than an hour
					if (!ioRunning && (timeSinceWarning.TotalMinutes < 60))
					{
						logger.Log($"{ActionSysLocalization.s_ErrCondPersists} {row["Name"]}", null);
						continue;
					}
					else if (!sqlRunning && (timeSinceWarning.TotalMinutes < 60))
					{
						logger.Log($"{ActionSysLocalization.s_ErrCondPersists} {row["Name"]}", null);
						continue;
					}
					// If the delay is a thresholded amount, then wait a day before re-sending the warning
					else if (timeSinceWarning.TotalMinutes < (60 * 24))
					{
						logger.Log($"{ActionSysLocalization.s_ErrCondPersists} {row["Name"]}", null);
						continue;
					}
				}

				// Build a warning message
				string lastError = slaveRow["Last_SQL_Error"] as string;
				if ((lastError != null) && (lastError.Length > 0))
				{
					lastError = ActionSysLocalization.s_LastSQLError + lastError;
				}
				if (!ioRunning)
				{
					logger.Error(string.Format(ActionSysLocalization.s_SlaveIOErr, row["Name"], lastError));
				}
				else if (!sqlRunning)
				{
					logger.Error(string.Format(ActionSysLocalization.s_SlaveSQLErr, row["Name"], lastError));
				}
				else
				{
					logger.Error(string.Format(ActionSysLocalization.s_MinutesBehindErr, row["Name"], secondsBehind / 60, lastError));
				}

				// The timestamp is written only when a warning is actually logged. Suppressed
				// repeats do not move it, so the hourly and daily windows count from the last
				// warning that was sent.
				var updateSql = "UPDATE hqservers SET LastSlaveWarning=@LastSlaveWarning WHERE PK_Index=@PK_Index";
				var update = new NonQuery(mConnMgr, updateSql);
				update.AddInputParameter("@PK_Index", row["PK_Index"]);
				update.AddInputParameter("@LastSlaveWarning", DateTime.Now);
				update.Run();
				update.Close();

			} // Foreach server

			logger.StopSection();
			ui.StopTask();
		}


		#endregion

		#region Geo-Coding

		private void GeocodeAddresses(IUserInterface ui, Logger logger)
		{
			var sql = $@"SELECT addresses.* FROM addresses
LEFT JOIN employees ON employees.PK_Index=addresses.FK_Employees
WHERE (GPS_Lat IS NULL OR GPS_Lon IS NULL)
    AND Address IS NOT NULL AND Address<>''
    AND City IS NOT NULL AND City<>''
    AND State IS NOT NULL AND State<>''
    AND addresses.PK_Modified>@EarliestDate
    AND ((FK_Employees IS NOT NULL AND (Classification=@Employee OR Classification=@Applicant)) OR (FK_Sites IS NOT NULL))
LIMIT 1000";
			var query = new Query(mConnMgr, sql, "addresses");

			// Only addresses modified within the last month are considered, and at most 1000 per
			// run. Addresses that still lack coordinates after a month are no longer retried.
			var now = DateTime.Today;
			var earliestCutoff = now.AddMonths(-1);
			query.AddInputParameter("@EarliestDate", earliestCutoff);
			query.AddInputParameter("@Employee", (int)Employee.EClassification.eEmployee);
			query.AddInputParameter("@Applicant", (int)Employee.EClassification.eApplicant);
			var results = query.Run();
			query.Close();
			if (results.Rows.Count == 0)
			{
				return;
			}

			logger.Log("Geocoding Addresses (" + results.Rows.Count.ToString() + " addresses)");
			ui.StartTask("Geocoding Addresses", false);

			// Create the command ahead of time that will be used to geo-code the addresses and put the results in the database
			sql = "UPDATE addresses SET GPS_Lat=@Lat, GPS_Lon=@Lon WHERE " + PrimaryKey.WhereClause;
			var update = new NonQuery(mConnMgr, sql);

			// Some servers restrict the frequency of web requests.  If we get hit with that, then stop trying to
			// geocode addresses.  There are other cases, like bad address formatting, but for these we print a warning.
			// After the first warning is given, no more warnings are given to avoid being obnoxious.
			var webClient = new WebClient();
			// Note:  The API key is a resource limited key and should NOT be used directly in our code base!!
			// Return it via the server table only!
			var geoURL = mConnMgr.GetServerValue("BingGeoURL", null);
			var geoAppKey = mConnMgr.GetServerValue("BingAppKey_AES", null);

			string url = null;
			int count = 0;
			bool warn = true;
			foreach (DataRow row in results.Rows)
			{
				count++;
				ui.UpdateTask((double)count / (double)results.Rows.Count);

				try
				{
					// Create the URL used to get the geo-code locations
					// Note: we strip off any building numbers from the address.  This helps the geo-coding engine on Bing find locations that have buildings than in suites.
					// Note: be careful of the '#' character, because the web clients interpret this as the end of the link (as in the bookmark operator)
					string address = row["Address"] as string;
					if (address == null)
					{
						continue;
					}
					// Everything from '#' onward is removed. For example, "12 Main St #4" becomes
					// "12 Main St ". An address that starts with '#' becomes empty and is skipped
					// with a log entry.
					var numberPos = address.IndexOf('#');
					if (numberPos >= 0)
					{
						address = address.Substring(0, numberPos);
					}
					if (address.Length == 0)
					{
						logger.Log("Address is invalid: " + ((long)row["PK_Index"]).ToString());
						continue;
					}
					// The URL template from the server table receives these format arguments: {0}
					// key, {1} address, {2} city, {3} state, {4} zip.
					url = string.Format(geoURL, geoAppKey, address, row["City"], row["State"], row["Zip"]);

					// Get the JSON result
					var jsonStr = webClient.DownloadString(url);
					var jobj = JsonConvert.DeserializeObject(jsonStr) as JObject;

					// Pick out the exact values from the JSON results
					var n1 = jobj["resourceSets"];
					if (!n1.HasValues)
					{
						logger.Log("No results when geocoding address " + ((long)row["PK_Index"]).ToString());
						continue;
					}
					n1 = n1[0];
					n1 = n1["resources"];
					if (!n1.HasValues)
					{
						logger.Log("No resources when geocoding address " + ((long)row["PK_Index"]).ToString());
						continue;
					}
					n1 = n1[0];
					n1 = n1["point"];
					if (!n1.HasValues)
					{
						logger.Log("No points when geocoding address " + ((long)row["PK_Index"]).ToString());
						continue;
					}
					n1 = n1["coordinates"];
					// GPS is latitude then longitude (first and second)
					var latValue = n1[0] as JValue;
					var longValue = n1[1] as JValue;
					double lat = (double)latValue.Value;
					double lon = (double)longValue.Value;

					// Insert into the database
					update.Reset(sql);
					update.AddInputParameter("@PK_Index", row["PK_Index"]);
					update.AddInputParameter("@Lat", lat);
					update.AddInputParameter("@Lon", lon);
					update.Run();
				}
				catch (Exception ex)
				{
					// Only the first failure is logged as a warning with the exception. Later
					// failures are logged as plain lines.
					if (warn)
					{
						logger.Warning(ex, "Could not geocode address " + (long)row["PK_Index"]);
						warn = false;
					}
					else
					{
						logger.Log("Could not geocode address " + (long)row["PK_Index"]);
					}
				}
			}
			webClient.Dispose();
			update.Close();

			ui.StopTask();
		}


		#endregion

		#region Event Timers

		protected DateTime RunEventTimers(IUserInterface ui, Logger logger)
		{
			// When no timer is due sooner, the caller wakes again in five minutes.
			var nextWake = DateTime.Now.AddMinutes(5);
			ui.ShowMessage(ActionSysLocalization.s_CheckingEvtTimers);

			// Examine any event timers, firing any events that are ready to fire, and determining the next time that an event wil need to fire
			var sql = "SELECT actions_timers.*, actions_triggers.Event, actions_triggers.Owner FROM actions_timers LEFT JOIN actions_triggers ON actions_timers.FK_Triggers=actions_triggers.PK_Index WHERE NextFireTime IS NULL OR NextFireTime<=@CheckTime   AND actions_triggers.Status=@Status";
			var query = new Query(mConnMgr, sql, "actions_timers");
			// The query includes timers due within the next five minutes, so timers that are
			// almost due can shorten the returned wake time without firing yet.
			query.AddInputParameter("@CheckTime", DateTime.Now.AddMinutes(5));
			query.AddInputParameter("@Status", (int)ActionSys.ETriggerStatus.eActive);
			var timers = query.Run();
			query.Close();
			ui.ClearMessage();
			if (timers.Rows.Count == 0)
			{
				return nextWake;
			}

			ui.StartTask(ActionSysLocalization.s_FiringTimers, false);
			logger.Debug($"{ActionSysLocalization.s_FiringTimers} ({ActionSysLocalization.s_Found} {timers.Rows.Count})");
			logger.StartSection();

			int count = 0;
			bool hasFiredEvent = false;
			foreach (DataRow timer in timers.Rows)
			{
				ui.UpdateTask((double)count / (double)timers.Rows.Count);
				count++;

				// Get the next fire time
				DateTime nextFire = (DateTime)timer["NextFireTime"];
				// A timer that is not due yet only pulls the wake time earlier. It is neither
				// fired nor rescheduled.
				if (nextFire > DateTime.Now)
				{
					if (nextFire < nextWake)
					{
						nextWake = nextFire;
					}
					logger.Debug($"{ActionSysLocalization.s_Timer} {(long)timer["PK_Index"]} {ActionSysLocalization.s_TimerNotReady}.");
					continue;
				}

				// Otherwise, fire the event
				uint eventCode = (uint)(long)timer["Event"];
				PrimaryKey.EOwner eventOwner = (PrimaryKey.EOwner)(int)timer["Owner"];
				logger.Debug($"{ActionSysLocalization.s_FiringTimer}: {(long)timer["PK_Index"]} for evtCode {eventCode} of {eventOwner}");
				var newEvent = new Event(eventCode, eventOwner, null);
				newEvent.TriggerKey = new PrimaryKey(timer, "FK_Triggers");
				newEvent.Save(mConnMgr);
				hasFiredEvent = true;

				// Figure out the next time to fire the event.  This process goes thru several steps, skipping subsequent steps if a definitive answer
				// has been determined as to the next fire time.
				// Note: actions_timers must be updated before this thread is interrupted
				DateTime nextFireTime = nextFire;
				TimeSpan todStart = (TimeSpan)timer["TOD_Start"];
				TimeSpan todEnd = (TimeSpan)timer["TOD_End"];
				bool hasFiredDT = false;

				// Check repeat interval during the day
				if (!hasFiredDT && Query.ExtractBool(timer, "RptDaily", false))
				{
					// Get the interval numeric value
					int interval = (int)timer["RptDailyCount"];
					if (interval < 1)
					{
						interval = 1;
					}
					// An RptDailyOp of 1 means the count is in hours, and any other value means
					// minutes. Counts below 1 are raised to 1 so the loop below always makes
					// progress.
					int intervalMult = (byte)timer["RptDailyOp"];
					switch (intervalMult)
					{
						case 1:
							interval *= 60;
							break;
					}

					// Get the start and end time sections
					DateTime startToday = DateTime.Today.Add(todStart);
					DateTime endToday = DateTime.Today.Add(todEnd);
					DateTime now = DateTime.Now;

					// If we are not within the window for today, start at the beginning of the window
					if (nextFireTime < startToday)
					{
						nextFireTime = startToday;
					}

					// Add the interval until we pass the end time
					while ((nextFireTime < endToday) && (nextFireTime <= now))
					{
						nextFireTime = nextFireTime.AddMinutes(interval);
					}

					// If we're still within the window, then the next scheduled event is going to happen today
					if (nextFireTime < endToday)
					{
						hasFiredDT = true;
					}
				}

				// Check for recurring
				if (!hasFiredDT)
				{
					// We are not firing within a day, so check for normal recurring intervals
					if (Query.ExtractBool(timer, "RptWeekly", false))
					{
						// Compute the next firing time as a date and time in multiples of their intervals
						nextFireTime = nextFireTime.Date.Add(todStart);
						int interval = (int)timer["RptWeeklyCount"];
						int timerOp = (byte)timer["RptWeeklyOp"];
						switch (timerOp)
						{
							case 0:
								nextFireTime = nextFireTime.AddDays(interval);
								break;
							case 1:
								nextFireTime = nextFireTime.AddDays(interval * 7);
								break;
							case 2:
								nextFireTime = nextFireTime.AddMonths(interval);
								break;
							case 3:
								nextFireTime = nextFireTime.AddYears(interval);
								break;
						}
					}
					else
					{
						// Fire the next day
						nextFireTime = nextFireTime.Date.AddDays(1).Add(todStart);
					}
				}

				// Advance the date to the next scheduled weekday
				int dowMask = (int)timer["DOW"];
				if (dowMask != 0)
				{
					// Advance dates until we match a a selected day of the week
					while ((dowMask & (1 << (((int)nextFireTime.DayOfWeek)))) == 0)
					{
						nextFireTime = nextFireTime.AddDays(1);
					}
				}
				// Advance the date to the next scheduled month
				int monthMask = (int)timer["Months"];
				if (monthMask != 0)
				{
					// For the month mask, bit 0 is January. When the timer moves to a later month,
					// the date resets to the 1st so the day-of-month step below can search that
					// month from the start.
					while ((monthMask & (1 << (nextFireTime.Month - 1))) == 0)
					{
						nextFireTime = nextFireTime.AddMonths(1);
						if (nextFireTime.Day != 1)
						{
							// Reset to first day of month
							nextFireTime = new DateTime(nextFireTime.Year, nextFireTime.Month, 1);
						}
					}
				}
				// Advance the date to the next scheduled day of the month
				int domMask = (int)timer["DOM"];
				if (domMask != 0)
				{
					if ((domMask & 1) != 0)
					{
						// For the day-of-month mask, bit n means day n. Bit 0 means "last day of
						// the month" and is turned into that day's bit for the current month. For
						// example, in February 2025, bit 0 also sets bit 28.
						domMask |= (1 << DateTime.DaysInMonth(nextFireTime.Year, nextFireTime.Month));
					}
					while ((domMask & (1 << ((nextFireTime.Day)))) == 0)
					{
						nextFireTime = nextFireTime.AddDays(1);
					}
				}

				// Check that this date/time is in the future
				// Recompute next fire time to move it into the future
				if (nextFireTime < DateTime.Now)
				{
					nextFireTime = DateTime.Today.AddDays(1).Add(todStart);
				}
				nextFire = nextFireTime;

				logger.Debug($"{ActionSysLocalization.s_NextFireTime} {nextFire.ToShortDateString()} @ {nextFire.ToShortTimeString()}");

				// Update the next fire time
				sql = "UPDATE actions_timers SET NextFireTime=@NextFireTime WHERE PK_Index=@PK_Index";
				var update = new NonQuery(mConnMgr, sql);
				update.AddInputParameter("@NextFireTime", nextFire);
				update.AddInputParameter("@PK_Index", timer["PK_Index"]);
				update.Run();
				update.Close();

				// Make sure the tick time is set to handle this event
				if (nextWake > nextFire)
				{
					nextWake = nextFire;
				}
			}

			ui.StopTask();
			logger.StopSection();

			// The processor is woken only when at least one event was saved, so it can handle the
			// new events right away.
			if (hasFiredEvent)
			{
				mProcessor.Interrupt();
			}

			return nextWake;
		}

		#endregion

		#region Auto-Scheduled Classes

		/// <summary>
		/// This method looks at all classes due to occur in the future, and if they are within the scheduled offering timeframe then nothing needs to be done.
		/// If there are no future scheduled classes, then classes are created for one week in advance, one per instructor per day per class per shift
		/// </summary>
		private void AutoScheduleClasses(IUserInterface ui, Logger logger)
		{
			logger.Log(ActionSysLocalization.s_SchClasses);
			ui.ShowMessage(ActionSysLocalization.s_SchClasses);
			var sql = @"SELECT aca_offerings.*, aca_instructors.PK_Index AS Instructor,aca_classtypes.UIBackColor, aca_classtypes.Name AS ClassName
FROM aca_offerings
LEFT JOIN aca_instructors ON aca_instructors.FK_Offerings=aca_offerings.PK_Index
LEFT JOIN aca_classtypes ON aca_offerings.FK_ClassTypes=aca_classtypes.PK_Index
WHERE AutoSchedule=@AutoSchedule";
			var query = new Query(mConnMgr, sql, "aca_offerings");
			query.AddInputParameter("@AutoSchedule", true);
			// Check for offerings with autoscheduled classes
			var offerings = query.Run();
			query.Close();
			if (offerings.Rows.Count == 0)
			{
				logger.Log(ActionSysLocalization.s_NoAutoSch);
				return;
			}

			sql = @"SELECT COUNT(*) FROM aca_classes WHERE Status=@Status AND FK_Instructors=@FK_Instructors
    AND FK_ClassTypes=@FK_ClassTypes AND StartDate>@Today";
			query = new Query(mConnMgr, sql, "aca_classes");
			// Determine the cut-off time, the coming Sunday
			var cutOffTime = DateTime.Today;
			while (cutOffTime.DayOfWeek != DayOfWeek.Sunday)
			{
				cutOffTime = cutOffTime.AddDays(1);
			}

			foreach (DataRow offering in offerings.Rows)
			{
				// Check for any scheduled classes in the future
				query.Reset(sql);
				query.AddInputParameter("@Status", (int)HQ.School.School.EClassStatus.eScheduled);
				query.AddInputParameter("@FK_Instructors", offering["Instructor"]);
				query.AddInputParameter("@FK_ClassTypes", offering["FK_ClassTypes"]);
				query.AddInputParameter("@Today", cutOffTime);
				var rows = query.Run();
				// COUNT(*) always returns one row, so an empty result means the query itself
				// failed.
				if (rows.Rows.Count == 0)
				{
					logger.Error("AutoScheduleClasses - " + ActionSysLocalization.s_CouldNotGetClassCount + " " + offering["FK_ClassTypes"]);
					continue;
				}

				// If there is a future class then our work is done
				if((long)rows.Rows[0][0] > 0)
				{
					continue;
				}

				// Get the DOW
				var dowMask = (Shift.EDOW)(int)offering["DOW"];
				// Create classes for one week in advance, starting from the DOW that was scheduled previously
				var maxSql = "SELECT MAX(StartDate), MAX(EndDate) FROM aca_classes WHERE FK_ClassTypes=@FK_ClassTypes AND FK_Instructors=@FK_Instructors GROUP BY FK_ClassTypes, FK_Instructors";
				var maxQuery = new Query(mConnMgr, maxSql, "aca_classes");
				maxQuery.AddInputParameter("@FK_ClassTypes", offering["FK_ClassTypes"]);
				maxQuery.AddInputParameter("@FK_Instructors", offering["Instructor"]);
				rows = maxQuery.Run();
				maxQuery.Close();
				// If there were no classes scheduled for this offering, then schedule them from this week
				DateTime startDate;
				DateTime endDate;
				// MAX with GROUP BY returns no rows when this instructor has never had this class
				// type.
				if (rows.Rows.Count == 0)
				{
					startDate = DateTime.Today;
					while (startDate.DayOfWeek != DayOfWeek.Sunday)
					{
						startDate = startDate.AddDays(1);
					}
					// The first class block runs from the first day in the mask on or after Sunday
					// through the last consecutive day in the mask. For example, with Mon–Fri, it
					// runs Monday to Friday and numDays is 4.
					while ((Shift.Convert(startDate.DayOfWeek) & dowMask) == 0)
					{
						startDate = startDate.AddDays(1);
					}
					endDate = startDate;
					while ((Shift.Convert(endDate.DayOfWeek) & dowMask) != 0)
					{
						endDate = endDate.AddDays(1);
					}
					endDate = endDate.AddDays(-1);
				}
				else
				{
					startDate = (DateTime)rows.Rows[0][0];
					endDate = (DateTime)rows.Rows[0][1];
				}
				// Compute the number of days between startdate and enddate
				int numDays = (int)(endDate - startDate).TotalDays;
				// The new block starts the day after the previous block ends. It is never earlier
				// than tomorrow, and it is moved forward to the same weekday the previous block
				// started on, keeping the previous length.
				DateTime newStartDate = endDate.AddDays(1);
				// Check that the class will not be scheduled in the past
				if (newStartDate < DateTime.Today.AddDays(1))
				{
					newStartDate = DateTime.Today.AddDays(1);
				}
				// Check that the current DOW is the same as the new DOW, which may not be the case when the user reconfigures autoscheduled classes
				while (newStartDate.DayOfWeek != startDate.DayOfWeek)
				{
					newStartDate = newStartDate.AddDays(1);
				}
				DateTime newEndDate = newStartDate.AddDays(numDays);
				// Create the new class
				var className = offering["ClassName"] as string;
				var insertSql = "INSERT INTO aca_classes SET FK_ClassTypes=@FK_ClassTypes, StartDate=@StartDate,EndDate=@EndDate, Status=@Status, FK_Instructors=@FK_Instructors, StartTime=@StartTime,EndTime=@EndTime, DOW=@DOW, MinEnrollment=@MinEnrollment, MaxEnrollment=@MaxEnrollment,Name=@Name, BreakDur=@BreakDur, UIBackColor=@UIBackColor, FK_Offerings=@FK_Offerings";
				var insert = new NonQuery(mConnMgr, insertSql);
				insert.AddInputParameter("@FK_ClassTypes", offering["FK_ClassTypes"]);
				insert.AddInputParameter("@StartDate", newStartDate.Date);
				insert.AddInputParameter("@EndDate", newEndDate.Date);
				insert.AddInputParameter("@Status", (int)HQ.School.School.EClassStatus.eScheduled);
				insert.AddInputParameter("@FK_Instructors", offering["Instructor"]);
				insert.AddInputParameter("@StartTime", offering["StartTime"]);
				insert.AddInputParameter("@EndTime", offering["EndTime"]);
				insert.AddInputParameter("@DOW", offering["DOW"]);
				insert.AddInputParameter("@MinEnrollment", offering["MinEnrollment"]);
				insert.AddInputParameter("@MaxEnrollment", offering["MaxEnrollment"]);
				insert.AddInputParameter("@Name", className);
				insert.AddInputParameter("@BreakDur", offering["BreakDur"]);
				insert.AddInputParameter("@UIBackColor", offering["UIBackColor"]);
				insert.AddInputParameter("@FK_Offerings", offering["PK_Index"]);
				var classKey = insert.Run((PrimaryKey)null);
				insert.Close();
				var message = string.Format(ActionSysLocalization.s_SchClass, className, newStartDate.ToShortDateString(), offering["StartTime"], newEndDate.ToShortDateString(), offering["EndTime"], offering["Name"]);
				logger.Log(message);
				// Create an event to notify administrators of the automatically scheduled class
				var evt = new Event(HQ.School.School.EAcademyEvents.eClassScheduled, classKey);
				evt.Save(mConnMgr);
			}
			query.Close();
		}


		#endregion

		#region Class State Processing

		private void ProcessFullClasses(IUserInterface ui, Logger logger)
		{
			// Get all of the classes that are connected with an appropriate offering
			var sql = "SELECT PK_Index, Name, Status, MaxEnrollment, MinEnrollment, StartDate, StartTime, EndDate, EndTime FROM aca_classes WHERE Status<@Status";
			var query = new Query(mConnMgr, sql, "aca_classes");
			query.AddInputParameter("@Status", (int)HQ.School.School.EClassStatus.eStarted);
			var classes = query.Run();
			query.Close();

			// For each class row
			foreach (DataRow row in classes.Rows)
			{
				var pk = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
				var status = (HQ.School.School.EClassStatus)(int)(long)row["Status"];
				DateTime date = (DateTime)row["StartDate"];
				DateTime timeOfDay = date.Add((TimeSpan)row["StartTime"]);

				// If scheduled
				if(status == HQ.School.School.EClassStatus.eScheduled)
				{
					// If the date is reached, or the limit is reached
					bool doClose = false;
					
					// If the maximum enrollment is reached
					if (!row.IsNull("MaxEnrollment"))
					{
						// A maximum enrollment is only reached when at least one student is
						// accepted, so a maximum of 0 does not close an empty class.
						long maxCount = (int)row["MaxEnrollment"];
						sql = "SELECT COUNT(*) FROM aca_students WHERE FK_Classes=@FK_Classes AND Status=@Status";
						var query2 = new Query(mConnMgr, sql, "aca_students");
						query2.AddInputParameter("@FK_Classes", row["PK_Index"]);
						query2.AddInputParameter("@Status", (int)HQ.School.School.EStudentStatus.eActive);
						var res = query2.Run();
						query2.Close();
						long curEnrollment = (long)res.Rows[0][0];
						if ((curEnrollment > 0) && (curEnrollment >= maxCount))
						{
							doClose = true;
						}
					}

					// The class start date is reached
					if(date.Date == DateTime.Today)
					{
						doClose = true;
					}

					if (doClose)
					{
						sql = "UPDATE aca_classes SET Status=@Status WHERE " + PrimaryKey.WhereClause;
						var update = new NonQuery(mConnMgr, sql);
						pk.AddWhereParms(update);
						update.AddInputParameter("@Status", (int)HQ.School.School.EClassStatus.eClosed);
						update.Run();
						update.Close();

						var evt = new Event(School.School.EAcademyEvents.eClassClosed, pk);
						evt.Save(mConnMgr);

						logger.Log($"Closed enrollment for class: {row["Name"]}");
					}

					// Scheduled classes always stop here, so a class closed in this pass is
					// started no earlier than a later pass.
					continue;
				}

				// If the class has not been closed or started
				if(status < HQ.School.School.EClassStatus.eStarted)
				{
					// If today's date is reached
					if (timeOfDay <= DateTime.Now)
					{
						// Start the class, and notify employees of the event if necessary
						sql = "UPDATE aca_classes SET Status=@Status WHERE " + PrimaryKey.WhereClause;
						var update = new NonQuery(mConnMgr, sql);
						pk.AddWhereParms(update);
						update.AddInputParameter("@Status", (int)HQ.School.School.EClassStatus.eStarted);
						update.Run();
						update.Close();

						var evt = new Event(School.School.EAcademyEvents.eClassInProgress, pk);
						evt.Save(mConnMgr);

						logger.Log(string.Format(ActionSysLocalization.s_ClassInProgress, row["Name"]));
					}

				}
			}

		}


		#endregion

		#region Randomized Tests

		private void RunRandomTests(IUserInterface ui, Logger logger)
		{
			// Randomized test selection
			ui.ShowMessage(ActionSysLocalization.s_CheckingRandTests);
			if (!HQ.RandomTests.TimeToRunAutoTests(mConnMgr))
			{
				return;
			}
			logger.Log(ActionSysLocalization.s_RandFound);
			var evt = new Event(HQ.ActionSys.ActionSys.EInternalReports.eRandomTestSelection, null, PrimaryKey.EOwner.eEventReport);
			evt.Save(mConnMgr);
		}


		#endregion

		#region CBSV - Continuing Background Suitability Validation

		private void ProcessCBSV(IUserInterface ui, Logger logger)
		{
		}


		#endregion

		#region Office of Foreign Asset Control SDN

		private void ProcessSDN(IUserInterface ui, Logger logger)
		{
			ui.ShowMessage("Checking SDN");
			logger.Log("Checking SDN");
			var sql = @"SELECT testresults.PK_Index,
	testseries.Locked,
	testtypes.PK_Index AS TestTypeKey,
	testtypes.Name AS TestTypeName,
	badges.PK_Index AS BadgeKey,
	employees.PK_Index AS EmpKey,
	employees.SSN,
	employees.DOB,
	employees.FirstName,
	employees.LastName,
	employees.MiddleName,
	employees.Gender,
	employees.FK_Divisions
FROM testresults
LEFT JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index
LEFT JOIN testseries ON testresults.FK_TestSeries=testseries.PK_Index
LEFT JOIN employees ON testseries.FK_Employees=employees.PK_Index
LEFT JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index
LEFT JOIN badges ON badges.FK_Tests=testseries.PK_Index
WHERE testanswers.Failure=@FailureCode AND testtypes.UseSDN=@UseSDN";
			var query = new Query(mConnMgr, sql, "testresults");
			query.AddInputParameter("@UseSDN", true);
			query.AddInputParameter("@FailureCode", (int)Tests.EFailureCode.eFail);
			var rows = query.Run();
			query.Close();
			if (rows.Rows.Count == 0)
			{
				ui.ClearMessage();
				logger.Log("SDN Complete - no tests found");
				return;
			}

			// Check the results
			ui.StartTask("Processing SDN...", false);
			int count = 0;
			foreach (DataRow row in rows.Rows)
			{
				count++;
				Tests.ELockStatus lockStatus = (Tests.ELockStatus)(int)(long)row["Locked"];
				// Tests whose series is cancelled, voided or complete are skipped. The progress
				// bar only advances for processed rows.
				if ((lockStatus & Tests.ELockStatus.eCancelled) == 0 && (lockStatus & Tests.ELockStatus.eVoided) == 0 && (lockStatus & Tests.ELockStatus.eComplete) == 0)
				{
					ProcessSDN(row, logger);

					ui.UpdateTask((double)count / (double)rows.Rows.Count);
				}
			}
			ui.StopTask();
		}

		private void ProcessSDN(DataRow row, Logger logger)
		{
			logger.Log("Analyzing SDN");
			// SDN scan
			PrimaryKey empKey = new PrimaryKey(row, "EmpKey");
			SDNProcessor oofac = new SDNProcessor(mConnMgr);
			List<SDNProcessor.SDNResults> Results = oofac.ValidateEmployeeRecord(empKey);
			float score = 0;
			string msg = "";
			if ((Results != null) && (Results.Count > 0))
			{
				// The first entry's score is taken as the score for this employee. An empty or
				// null result list grades with a score of 0.
				score = Results[0].Score;
				msg = Results[0].Name;
			}
			logger.Debug($"Found {Results?.Count ?? 0} results with a max score of {score}");
			// Grade using the SDN scoring table
			PrimaryKey testTypeKey = new PrimaryKey(row, "TestTypeKey");
			PrimaryKey testResultKey = new PrimaryKey(row);
			string sql = "SELECT PK_Index, Failure, Descr FROM testanswers" +
			" WHERE FK_TestTypes=@FK_TestTypes AND Deprecated=@Deprecated" +
			" AND ((MinScore IS NOT NULL AND MinScore<=@Score AND MaxScore IS NOT NULL AND MaxScore>@Score)" +
			" OR (MinScore IS NULL AND MaxScore IS NOT NULL AND MaxScore>@Score)" +
			" OR (MinScore IS NOT NULL AND MinScore<=@Score AND MaxScore IS NULL))";
			var query = new Query(mConnMgr, sql, "testanswers");
			query.AddInputParameter("@Deprecated", false);
			query.AddInputParameter("@FK_TestTypes", testTypeKey);
			query.AddInputParameter("@Score", score);
			var results = query.Run();
			query.Close();
			// Okay, this may happen if:
			// 1)  The SDN results have no lowest score in the schedule
			// 2)  No SDN scheduling has been configured.
			if (results.Rows.Count == 0)
			{
				return;
			}
			// If ranges overlap, the first row returned decides the grade.
			DataRow results0 = results.Rows[0];
			bool failResult = Query.ExtractBool(results0, "Failure", false);
			// The matched name is written into the comments only when the grade is a failure.
			msg = string.Format("Score: {0}  {1}", score, (failResult ? msg : ""));

			// Update the relevant portions of the result
			PrimaryKey answerKey = new PrimaryKey(results0);

			sql = $"UPDATE testresults SET FK_TestAnswers=@FK_TestAnswers, Failed=@Failed, Comments=@Comments WHERE {PrimaryKey.WhereClause}";
			var update = new NonQuery(mConnMgr, sql);
			testResultKey.AddWhereParms(update);
			update.AddInputParameter("@FK_TestAnswers", answerKey);
			update.AddInputParameter("@Failed", failResult);
			update.AddInputParameter("@Comments", msg);
			update.Exec();
			update.Close();

			// Normally the badge actlst entry for a given employee is constantly refreshed.
			// For SDN, the result of the test cannot refresh the actlst entry, because the
			// test is result arrives after the test is complete.
			// We examine each result to determine if its result causes a problem, such as
			// removing an entry from a state list.
			if (!row.IsNull("BadgeKey"))
			{
				var badgeKey = new PrimaryKey(row, "BadgeKey");
				TouchActiveItemByBadge(mConnMgr, badgeKey);
			}
			// Record event
			Employee.RecordEvent(empKey, mConnMgr, (failResult ? Employee.EEvents.eTestFailed : Employee.EEvents.eTestPassed), msg, testResultKey, PrimaryKey.EOwner.eTestResult);

			logger.Debug($"Test result set to {results0["Descr"]}");
		}

		public static void TouchActiveItemByBadge(ConnMgr inConnMgr, PrimaryKey inBadgeKey)
		{
			// A null badge key does nothing.
			if (inBadgeKey == null)
			{
				return;
			}
			var sql = $"UPDATE badge_activelist SET {PrimaryKey.SetMod} WHERE FK_Badges=@FK_Badges";
			var qry = new NonQuery(inConnMgr, sql);
			qry.AddInputParameter("@FK_Badges", inBadgeKey);
			qry.Exec();
			qry.Close();
		}


		#endregion


		#endregion
	}
}
