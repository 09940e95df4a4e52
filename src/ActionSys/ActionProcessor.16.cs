/*
 * Finds shifts that have not been clocked in, phones their supervisors through a voice
 * notification service and stores what each call achieved. The same class also builds the
 * turnover, custom SQL and test export reports, and each of those returns TriggerResult objects of
 * rows and sections. The open-shift path runs in a fixed order: query the openings, collect their
 * supervisors, call the supervisors one at a time, then write the report. RecordOpening saves each
 * opening either when a supervisor accepts it during the calls or, if nobody did, when the report
 * is built. Every database access goes through the shared connection manager mConnMgr.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Devart.Data.MySql;
using HQ.App;
using HQ.Scheduling;
using SchedulingReports = HQ.Scheduling.SchedulingReports;
using static HQ.ActionSys.ActionSys;

namespace HQ.ActionSys
{
    public partial class ActionProcessor : IDisposable
    {
        /// <summary>
        /// Returns null when no qualifying openings exist. Otherwise it returns one result with an
        /// "Open Shift" section and a "Process History" section. Each supervisor is called at most
        /// once per run, and an opening accepted by one supervisor is left out of the calls to the
        /// later ones.
        /// </summary>
        private TriggerResult ProcessOpenPostNotifications(string inDivName, PrimaryKey inDivKey, IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            #region Determine time range that we are interested in and change time zones if needed
            // Reads the division's standard and daylight UTC offsets so that "now" can be
            // expressed in the division's own zone rather than the server's zone.
            string sql = "SELECT BaseOffset, DSTOffset, Abbr FROM divisions INNER JOIN timezones ON divisions.FK_TimeZones=timezones.PK_Index WHERE divisions.PK_Index=@PK_Index";
            Query myQuery = new Query(mConnMgr, sql, "divisions");
            myQuery.AddInputParameter("@PK_Index", inDivKey);
            DataTable dt = myQuery.Run();
            DateTime now = DateTime.Now;
            if (dt.Rows.Count > 0)
            {
                // The server's local DST rules decide which column is used. The offset is stored
                // as fractional hours.
                float offset = (float)dt.Rows[0][now.IsDaylightSavingTime() ? "DSTOffset" : "BaseOffset"];
                // Splits fractional hours into hours and minutes. For example, -5.5 gives (int)-5
                // hours and (-5.5 - -5) * 60 = -30 minutes, so the span is -5:30.
                TimeSpan utcOff = new TimeSpan((int)offset, (int)((offset - (int)offset) * 60), 0);
                if (utcOff != TimeZoneInfo.Local.GetUtcOffset(now))
                {
                    // we should shift this value over to the time zone we want to record this in
                    string abbr = dt.Rows[0]["Abbr"] as string;
                    // The custom zone has a fixed offset and no DST rules, so ConvertTime only
                    // moves the clock by the difference between the two offsets.
                    var zone = TimeZoneInfo.CreateCustomTimeZone(abbr, utcOff, abbr, abbr);
                    now = TimeZoneInfo.ConvertTime(now, zone);
                }
            }
            // The window runs from 10 minutes before now to 2 hours after now. The SQL below keeps
            // only shifts that began before the window start and end after the window end.
            DateTime start = now.AddMinutes(-10), end = now.AddHours(2);
            logger.Log($"Checking for open shifts @ {now.ToLongTimeString()} covering {start:HH:mm}-{end:HH:mm}");
            #endregion
            #region List open posts for this division
            // An opening is a shift with no ActualStart and no supervisor recorded as HandledBy.
            // Openings reported earlier without a handler therefore come back, and PreviousReport
            // then holds the existing sch_reportedopenings row. The shift belongs to the site's
            // division, or to the contract's division if the site has none, or to the client's
            // division if neither does.
            sql = @"SELECT sch_actualshifts.PK_Index, sch_actualshifts.Status, FK_Employees, employees.FirstName, employees.LastName,
 sch_assignments.Name AS AssignName, sch_shifts.Name AS ShiftName, posts.Name AS PostName, posts.Options AS PostOptions,
 sites.Name AS SiteName, contracts.Name AS ContractName, clients.Name AS ClientName,
 ScheduledStart, ScheduledEnd, sch_reportedopenings.PK_Index AS PreviousReport
FROM sch_actualshifts
 INNER JOIN employees ON sch_actualshifts.FK_Employees=employees.PK_Index
 LEFT JOIN sch_assignments ON sch_actualshifts.FK_Assignments=sch_assignments.PK_Index
 INNER JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index
 INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index
 INNER JOIN sites ON posts.FK_Sites=sites.PK_Index
 INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index
 INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index
 LEFT JOIN sch_reportedopenings ON sch_actualshifts.PK_Index=sch_reportedopenings.FK_ActualShifts
 LEFT JOIN divisions AS ClientDiv ON ClientDiv.PK_Index=clients.FK_Divisions
 LEFT JOIN divisions AS ContractDiv ON ContractDiv.PK_Index=contracts.FK_Divisions
 LEFT JOIN divisions AS SiteDiv ON SiteDiv.PK_Index=sites.FK_Divisions
WHERE ActualStart IS NULL AND sch_reportedopenings.HandledBy IS NULL
    AND (sch_actualshifts.Status & @Cancelled)=0
    AND (SiteDiv.PK_Index=@Div OR (SiteDiv.PK_Index IS NULL AND ContractDiv.PK_Index=@Div) OR (SiteDiv.PK_Index IS NULL AND ContractDiv.PK_Index IS NULL AND ClientDiv.PK_Index=@Div))
    AND (ScheduledStart<@Start AND ScheduledEnd>@End)";
            // The division query object is reused for this query and for the clock-in re-checks
            // below. It is closed only at the two exits.
            myQuery.Reset(sql);
            myQuery.AddInputParameter("@Div", inDivKey);
            // The bitwise test against the eCancelled bit drops cancelled shifts even when other
            // status bits are set.
            myQuery.AddInputParameter("@Cancelled", (int)ActualShift.EStatus.eCancelled);
            myQuery.AddInputParameter("@Start", start);
            myQuery.AddInputParameter("@End", end);
            dt = myQuery.Run();
            logger.Log($"Found {dt.Rows.Count} openings");
            // One OpenPost is built per row that passes the filters. Its Log collects the call
            // history used in both the report and RecordOpening.
            List<OpenPost> openList = new List<OpenPost>(dt.Rows.Count);
            foreach (DataRow row in dt.Rows)
            {
                // Skips rows whose status carries the cancelled bit and posts flagged to ignore
                // open shifts.
                if (((byte)row["Status"] & (byte)ActualShift.EStatus.eCancelled) > 0)
                    continue;
                if (((int)row["PostOptions"] & (int)Post.EOptions.eIgnoreOpenShifts) > 0)
                    continue;
                OpenPost op = new OpenPost();
                openList.Add(op);
                op.ASKey = new PrimaryKey(row);
                op.Start = (DateTime)row["ScheduledStart"];
                op.End = (DateTime)row["ScheduledEnd"];
                op.EmployeeKey = new PrimaryKey(row, "FK_Employees");
                op.Employee = string.Format("{0} {1}", row["Firstname"], row["LastName"]);
                op.Assignment = row["AssignName"] as string;
                op.Shift = row["ShiftName"] as string;
                op.Post = row["PostName"] as string;
                op.Site = row["SiteName"] as string;
                op.Contract = row["ContractName"] as string;
                op.Client = row["ClientName"] as string;
                // PreviousReport stays null for openings never recorded, and that later makes
                // RecordOpening insert a row instead of updating one.
                if (!row.IsNull("PreviousReport"))
                {
                    op.PreviousReport = new PrimaryKey(row, "PreviousReport");
                }

                logger.Log($"  {op.Employee} @ {op.Site} ({op.Contract})");
                logger.Debug("  Finding supervisors");
                // Each opening carries its own supervisor list. The lists are merged into
                // supervisorList below and matched back by EmployeeKey during the calls.
                op.Supervisors = Employee.GetSupervisorsForActualShift(mConnMgr, op.ASKey);
                logger.Debug($"    Found {op.Supervisors.Count} supervisors");
            }
            // Closes the query before the early return because no report is produced when nothing
            // is open.
            if (openList.Count == 0)
            {
                logger.Log("No open shifts matched the criteria");
                myQuery.Close();
                return null;
            }
            #endregion
            #region Invert the mapping: Supervisor->Opening List
            // Need to call each supervisor to see whether they already know about this
            string voiceNotifyURL = mConnMgr.GetServerValue("VoiceNotificationURL");
            // The empty SQL is replaced by each RecordOpening call through Reset, so one NonQuery
            // object serves every insert and update.
            NonQuery reportOpeningQuery = new NonQuery(mConnMgr, "");
            // we need to convert the data so we have a list of supervisors with lists of openings that they are the most appropriate supervisor for
            List<Employee.Supervisor> supervisorList = new List<Employee.Supervisor>();
            // Builds a list of unique supervisors by EmployeeKey, keeping the first Supervisor
            // object seen for each key. For example, openings with supervisors [A,B] and [B,C]
            // give [A,B,C].
            foreach (var op in openList)
            {
                if (supervisorList.Count == 0)
                    supervisorList.AddRange(op.Supervisors);
                else
                {
                    foreach (Employee.Supervisor s in op.Supervisors)
                    {
                        bool found = false;
                        foreach (Employee.Supervisor existing in supervisorList)
                        {
                            if (s.EmployeeKey == existing.EmployeeKey)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                            supervisorList.Add(s);
                    }
                }
            }
            // The comparer sets the order of the calls. That matters because a supervisor who
            // accepts takes the openings away from everyone later in the list.
            supervisorList.Sort(new Employee.Supervisor.SupervisorComparer());
            logger.Debug("Supervisor List");
            foreach (Employee.Supervisor s in supervisorList)
                logger.Debug($"    {s.Name} {s.PhoneNumber}");
            #endregion
            // Contacts and clients are never called. Supervisors without a phone number are logged
            // and passed over.
            foreach (Employee.Supervisor supervisor in supervisorList)
            {
                // we just need to validate the user accounts here, since we aren't really working with actual 'employees'
                if (supervisor.Type == Employee.Supervisor.EType.eContact || supervisor.Type == Employee.Supervisor.EType.eClient)
                {
                    logger.Log($"Ignoring {supervisor.Name}");
                    continue;
                }
                if (supervisor.PhoneNumber == null || supervisor.PhoneNumber.Length == 0)
                {
                    logger.Log($"No phone number for {supervisor.Name}");
                    continue;
                }
                logger.Log($"Processing openings for Supervisor: {supervisor.Name}");
                // make a list that relies on us finding the supervisor
                List<OpenPost> supervisorOpenings = new List<OpenPost>();
                // Gathers the still-unaccepted openings that list this supervisor, so the call
                // covers everything they can act on.
                foreach (OpenPost shift in openList)
                {
                    if (shift.RespondingSupervisor != null)
                        continue; // somebody else already handled this, don't report it again
                    foreach (Employee.Supervisor s in shift.Supervisors)
                    {
                        if (s.EmployeeKey == supervisor.EmployeeKey)
                        {
                            supervisorOpenings.Add(shift);
                            break;
                        }
                    }
                }
                // If earlier supervisors have accepted all of this supervisor's openings, no call
                // is made.
                if (supervisorOpenings.Count == 0)
                {
                    logger.Debug($"No openings remain for {supervisor.Name}");
                    continue;
                }
                logger.Debug($"Found {supervisorOpenings.Count} open shifts for {supervisor.Name}");
                #region Make the Telephone Call
                // at this point we know this supervisor is the one to call
                string response = "No call made";
                string phoneNumber = supervisor.PhoneNumber;
                // Uses the plural wording and the count when the call covers more than one
                // opening.
                string message = $"Attention {supervisor.Rank} {supervisor.Name}!  The following personnel are not clocked-in at this time: ";
                if (supervisorOpenings.Count > 1)
                    message = $"Attention {supervisor.Rank} {supervisor.Name}!  The following {supervisorOpenings.Count} personnel are not clocked-in at this time: ";
                // These two labels become the call's menu. Key 1 ("Attend to all openings") is the
                // only answer that marks openings as handled below.
                string option1 = "Attend to all openings";
                string option2 = "Continue contacting other supervisors";
                foreach (var opening in supervisorOpenings)
                {
                    // describe the location at the level just below the supervisor's responsibility
                    string location = opening.Post;
                    // Picks the location one level below the supervisor's scope. For example, a
                    // post supervisor hears the shift name and a contract supervisor hears the
                    // site name. Types not listed keep the post name.
                    switch (supervisor.Type)
                    {
                        case Employee.Supervisor.EType.eActualShift:
                        case Employee.Supervisor.EType.eAssignment:
                        case Employee.Supervisor.EType.eShift:
                            location = opening.Assignment;
                            break;
                        case Employee.Supervisor.EType.ePost:
                            location = opening.Shift;
                            break;
                        case Employee.Supervisor.EType.eSite:
                            location = opening.Post;
                            break;
                        case Employee.Supervisor.EType.eContract:
                            location = opening.Site;
                            break;
                        case Employee.Supervisor.EType.eDivision:
                        case Employee.Supervisor.EType.eDivisonal:
                        case Employee.Supervisor.EType.eManagement:
                            location = $"{opening.Client} {opening.Contract}";
                            break;
                    }
                    // Appends one sentence per opening, so the whole list is read in a single
                    // call.
                    message += $"{opening.Employee} assigned to {location} starting at {opening.Start.ToShortTimeString()}. ";
                }
                try
                {
                    logger.Log($"Calling {phoneNumber}");

                    // The configured URL is a format string that takes four placeholders in this
                    // order: phone number, message, first option, second option. Each is
                    // URL-escaped.
                    WebRequest request = WebRequest.Create(string.Format(voiceNotifyURL, Uri.EscapeDataString(phoneNumber), Uri.EscapeDataString(message), Uri.EscapeDataString(option1), Uri.EscapeDataString(option2)));
                    // The call is made synchronously, so the request may wait up to five minutes
                    // for the service to answer.
                    request.Timeout = 5 * 60 * 1000;    // 5 minutes
                    // If anything here throws, response keeps "No call made", the parse below
                    // yields 0 and no opening is accepted.
                    StreamReader reader = new StreamReader(request.GetResponse().GetResponseStream());
                    response = reader.ReadToEnd();
                    reader.Close();
                    logger.Log($"Result: {response}");
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error when calling supervisor");
                }
                // result will be in response as string format "dtmfKeyResponse=1"
                int result = 0;
                // Takes the text after the last '='. For example, "dtmfKeyResponse=1" yields "1"
                // and result 1. A response with no '=' or with non-numeric text leaves result at
                // 0.
                int index = response.LastIndexOf('=');
                if (index >= 0 && index < response.Length)
                {
                    int.TryParse(response.Substring(index + 1), out result);
                }
                // Every opening in this call gets the call name and raw response in its log,
                // whatever the answer was.
                foreach (OpenPost opening in supervisorOpenings)
                {
                    opening.Log.Append($"Called ");
                    opening.Log.AppendLine(supervisor.Name);
                    opening.Log.Append($"  Result: ");
                    opening.Log.AppendLine(response);
                    // test to see if the supervisor actually added this person to the shift between this check and the voice call end
                    // be generous here, we don't mind more calls to honest supervisors, just missed calls to lazy ones.
                    try
                    {
                        // Re-reads ActualStart because the employee may have clocked in while the
                        // call was in progress.
                        sql = $"SELECT ActualStart FROM sch_actualShifts WHERE {PrimaryKey.WhereClause}";
                        myQuery.Reset(sql);
                        opening.ASKey.AddWhereParms(myQuery);
                        dt = myQuery.Run();
                        // If the row is missing, indexing throws. The catch below then logs a
                        // warning and the opening keeps its current state.
                        if (!dt.Rows[0].IsNull("ActualStart"))
                        {
                            opening.IsOpen = false; // since this is good enough for us, we record it as such.
                            opening.Log.AppendLine($"User is now clocked-in");
                            logger.Log($"Clock-in found for {opening.Employee}");
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Warning(ex, $"Could not re-validate actual start for {opening.ASKey}");
                    }

                    // Only key 1 sets RespondingSupervisor and records the opening immediately.
                    // That removes the opening from every later supervisor's list.
                    if (result == 1)
                    {
                        opening.Log.AppendLine($"Responding Supervisor: {supervisor.Name}");
                        opening.RespondingSupervisor = supervisor;
                        RecordOpening(opening, reportOpeningQuery);
                    }
                }
                #endregion
            }
            #region Build Event Report with results
            // The report is built from every opening in openList, both the accepted ones and the
            // ones nobody took.
            TriggerResult reportResult = new TriggerResult();
            reportResult.Division = inDivKey;
            reportResult.EventName = "Open Shift Notification Report";
            reportResult.EventDetails = "Open shifts reported via automated telephone calls to supervisors";
            reportResult.Sections = new List<TriggerResultSection>();

            TriggerResultSection openSection = new TriggerResultSection();
            reportResult.Sections.Add(openSection);
            TriggerResultSection loggingSection = new TriggerResultSection();
            reportResult.Sections.Add(loggingSection);

            openSection.SectionName = "Open Shift";
            openSection.SectionDetails = "Details on each open shift found this time.  Shifts that were previously acknowledged do not appear in this list even if they are still open.";
            openSection.Rows = new List<TriggerResultRow>();
            // The five columns match the five Fields in each row. "Action" is the column at index
            // 4.
            openSection.Columns = new string[5] { "Employee", "Shift Times", "Supervisor", "Location", "Action" };

            loggingSection.SectionName = "Process History";
            loggingSection.SectionDetails = "Detailed listing of actions taken to notify supervisors of these open shifts.";
            loggingSection.Rows = new List<TriggerResultRow>();
            loggingSection.Columns = new string[1] { "Log" };

            foreach (OpenPost op in openList)
            {
                TriggerResultRow row = new TriggerResultRow();
                openSection.Rows.Add(row);
                row.Key = op.EmployeeKey;
                row.KeyOwner = PrimaryKey.EOwner.eEmployee;

                // ActionsField points at the "Action" column, index 4, which gets no text here.
                // Log rows use -1 instead.
                row.ActionsField = 4;
                row.Fields = new string[5];
                row.Fields[0] = op.Employee;
                // Shows only hours and minutes, so a shift that crosses midnight appears as, for
                // example, 22:00 - 06:00.
                row.Fields[1] = $"{op.Start.ToString("HH:mm")} - {op.End.ToString("HH:mm")}";
                row.Fields[2] = op.RespondingSupervisor == null ? "" : op.RespondingSupervisor.Name;
                // The location hierarchy is joined with carriage returns, from assignment up to
                // client.
                row.Fields[3] = string.Format("{0}\r{1}\r{2}\r{3}\r{4}", op.Assignment, op.Shift, op.Post, op.Contract, op.Client);

                row = new TriggerResultRow();
                loggingSection.Rows.Add(row);
                row.ActionsField = -1;
                row.Fields = new string[1];
                string data = $"{op.Employee}\r\r{op.Log}";
                // Every carriage return in the log, including the blank-line pair after the name,
                // becomes an HTML line break.
                data = data.Replace("\r", "<BR />");
                row.Fields[0] = data;

                // Openings with no responder are saved here with HandledBy null, so they stay
                // eligible and are checked again on the next run. Accepted ones were already saved
                // during the calls.
                if (op.RespondingSupervisor == null)
                    RecordOpening(op, reportOpeningQuery);
            }
            #endregion
            // Both query objects are closed only on this path and in the earlier no-openings
            // return.
            myQuery.Close();
            reportOpeningQuery.Close();
            return reportResult;

        }

        /// <summary>
        /// Saves the outcome of one opening: a shift history entry if a supervisor accepted it, an
        /// Event that carries the full log, and the insert or update of the sch_reportedopenings
        /// row that the opening query uses to filter.
        /// </summary>
        private void RecordOpening(OpenPost opening, NonQuery nq)
        {
            // The log is captured once so that the Event comments and LogDetail hold the same
            // text.
            string log = opening.Log.ToString();
            #region Record link between opening and employee if we could reach a supervisor
            if (opening.RespondingSupervisor != null)
            {
                // Only accepted openings get a shift history entry naming the supervisor who
                // handled it.
                ActualShift.AddHistoryEntry(mConnMgr, opening.ASKey, ActualShift.EReasonCode.eOpenShiftNotification, opening.EmployeeKey, $"Open Shift Notification handled by {opening.RespondingSupervisor.Name}");
            }
            #endregion
            #region Log that we have processed this open shift
            // An Event is saved on every call, so an opening that stays unhandled over several
            // runs gains one Event per run.
            Event e = new Event(ActionSys.EInternalReports.eOpenPostsNotification, opening.ASKey, PrimaryKey.EOwner.eActualShift);
            e.Comments = log;
            e.Save(mConnMgr);
            #endregion
            #region Remember what we have tried with this shift (without adding to history logs)
            // Inserts when the opening has never been recorded and updates the existing row
            // otherwise, keeping one row per actual shift.
            string sql = opening.PreviousReport == null ?
                "INSERT sch_reportedopenings SET FK_ActualShifts=@FK_ActualShifts, LogDetail=@LogDetail, HandledBy=@HandledBy" :
                "UPDATE sch_reportedopenings SET FK_ActualShifts=@FK_ActualShifts, LogDetail=@LogDetail, HandledBy=@HandledBy WHERE PK_Index=@PK_Index";
            nq.Reset(sql);
            nq.AddInputParameter("@FK_ActualShifts", opening.ASKey);
            nq.AddInputParameter("@LogDetail", log);
            // A null HandledBy keeps the opening matched by the "HandledBy IS NULL" filter on the
            // next run.
            nq.AddInputParameter("@HandledBy", opening.RespondingSupervisor == null ? null : opening.RespondingSupervisor.EmployeeKey);
            if (opening.PreviousReport != null)
                nq.AddInputParameter("@PK_Index", opening.PreviousReport);
            nq.Run();
            #endregion
        }

        /// <summary>
        /// Adds one report row for a client, contract or site level. The most specific non-null
        /// element supplies the figures, and client must not be null.
        /// </summary>
        private void TO_AddDataElement(TriggerResult res, SchedulingReports.TO_Element client, SchedulingReports.TO_Element contract, SchedulingReports.TO_Element site)
        {
            // we need to know total weeks
            SchedulingReports.TO_Element totals = site ?? contract;
            if (totals == null)
                totals = client;

            // Weeks in service turns the element's employee counts into per-week averages.
            decimal weeks = (decimal)totals.WeeksInService;
            TriggerResultRow row = new TriggerResultRow();
            row.ActionsField = -1;
            row.Fields = new string[7];
            row.Fields[0] = client.Name;
            row.Fields[1] = contract == null ? "" : contract.Name;
            row.Fields[2] = site == null ? "" : site.Name;
            // P2 formats the turnover fraction as a percentage, so 0.125 is shown as 12.50
            // percent.
            row.Fields[3] = totals.Turnover.ToString("P2");
            // Example: 26 total employees over 13 weeks gives 2.00. Inactive employees and
            // extended absences are averaged the same way.
            row.Fields[4] = ((decimal)totals.TotalEmployees / weeks).ToString("N2");
            row.Fields[5] = ((decimal)totals.InactiveEmployees / weeks).ToString("N2");
            row.Fields[6] = ((decimal)totals.ExtendedAbsence / weeks).ToString("N2");
            res.Section.Rows.Add(row);
        }

        /// <summary>
        /// Builds one turnover report per division that GetDivisions returns, all over the same
        /// date range, with rows for clients, contracts and sites. An unknown period option makes
        /// the whole call return null.
        /// </summary>
        private TriggerResult[] ProcessTurnoverReport(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            logger.Debug("ProcessTurnoverReport");
            // These defaults apply when the trigger options are missing: period 0, one unit back,
            // and 2 for the periods value passed to TurnoverReport.
            int period = 0, extent = 1, periods = 2;
            string[] divisions;
            PrimaryKey[] divListKeys;
            divListKeys = GetDivisions(out divisions);
            List<TriggerConditions.CTriggerOptions> list = TriggerConditions.GetTriggerOptions(mConnMgr, PrimaryKey.EOwner.eEventReport, e.EventCode, trigger.Category, trigger.Key, true);
            // Period is unboxed straight to int, while extent and periods are stored as decimal
            // and converted.
            var result = TriggerConditions.GetTriggerOptionValue(list, (int)ETriggerOptions.ePeriod);
            if (result != null)
                period = (int)result;
            result = TriggerConditions.GetTriggerOptionValue(list, (int)ETriggerOptions.eExtent);
            if (result != null)
                extent = (int)(decimal)result;
            result = TriggerConditions.GetTriggerOptionValue(list, (int)ETriggerOptions.ePeriods);
            if (result != null)
                periods = (int)(decimal)result;


            // The result array lines up with divListKeys and with the divisions names by index.
            TriggerResult[] results = new TriggerResult[divListKeys.Length];
            DateTime now = DateTime.Today;  // don't include today because that will change turnover calculation
            #region Convert options into usable dates
            DateTime start = now;
            switch (period)
            {
                case (int)ETurnoverPeriod.eDays: // days Back
                    // The range always ends today. For example, eWeeks with extent 3 starts 21
                    // days before today.
                    start = now.AddDays(-1 * extent);
                    break;
                case (int)ETurnoverPeriod.eWeeks: // weeks back
                    start = now.AddDays(7 * -extent);
                    break;
                case (int)ETurnoverPeriod.eMonths: // months back
                    start = now.AddMonths(-1 * extent);
                    break;
                case (int)ETurnoverPeriod.eYears: // years back
                    start = now.AddYears(-1 * extent);
                    break;
                case (int)ETurnoverPeriod.eCurrentYear: // this year to date
                    // Year to date starts on January 1 of the current year.
                    start = new DateTime(now.Year, 1, 1);
                    break;
                case (int)ETurnoverPeriod.ePreviousYear: // previous year
                    // For a run in year Y, this covers January 1 of Y-1 up to January 1 of Y, so
                    // the end date moves as well.
                    start = new DateTime(now.Year - 1, 1, 1);
                    now = start.AddYears(1);
                    break;
                default:
                    logger.Error($"Cannot process internal turnover report.  Unknown period {period}");
                    return null;
            }
            #endregion
            List<PrimaryKey> divList = new List<PrimaryKey>();
            for (int i = 0; i < divListKeys.Length; i++)
            {
                // The list is reused and holds exactly one division per TurnoverReport call.
                divList.Clear();
                divList.Add(divListKeys[i]);
                // The periods option is passed as given. No owner filter applies, and only the
                // division list narrows the data.
                SchedulingReports.TO_Period toRes = SchedulingReports.TurnoverReport(mConnMgr, PrimaryKey.EOwner.eUnknown, null, start, now, periods, divList);
                TriggerResult res = new TriggerResult();
                res.Rows = new List<TriggerResultRow>();
                res.Columns = new string[7] { "Client", "Contract", "Site", "Turnover", "Employees", "Inactives", "Ext. Absence" };
                res.Division = divListKeys[i];
                res.EventDetails = $"This report shows average turnover for {divisions[i]} covering the period {start.ToShortDateString()}-{now.ToShortDateString()}";
                res.EventName = "Turnover Report";
                foreach (SchedulingReports.TO_Element client in toRes.Clients)
                {
                    // A client summary row appears only when the client has more than one
                    // contract. For one contract, the contract or site rows already carry the same
                    // scope.
                    if (client.Children.Count > 1)
                        TO_AddDataElement(res, client, null, null);
                    foreach (SchedulingReports.TO_Element contract in client.Children)
                    {
                        // Likewise, a contract summary row appears only when the contract has more
                        // than one site.
                        if (contract.Children.Count > 1)
                            TO_AddDataElement(res, client, contract, null);
                        foreach (SchedulingReports.TO_Element site in contract.Children)
                        {
                            // Every site gets its own row. For example, a client with one contract
                            // and two sites yields a contract row and two site rows, but no client
                            // row.
                            TO_AddDataElement(res, client, contract, site);
                        }
                    }
                }
                results[i] = res;
            }

            return results;
        }

        /// <summary>
        /// Runs up to three administrator-configured SQL statements and turns each into a report
        /// section, with an optional CSV attachment. One result is returned for all divisions.
        /// </summary>
        private TriggerResult[] ProcessUserDefinedSQL(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            logger.Debug("ProcessUserDefinedSQL");
            List<TriggerConditions.CTriggerOptions> list = TriggerConditions.GetTriggerOptions(mConnMgr, PrimaryKey.EOwner.eEventReport, e.EventCode, trigger.Category, trigger.Key, true);
            var setting = TriggerConditions.GetTriggerOptionValue(list, (int)UserDefinedSQLOptions.ECommonOptions.eReportName);
            TriggerResult[] results = new TriggerResult[1];
            TriggerResult result = new TriggerResult();
            results[0] = result;
            result.Sections = new List<TriggerResultSection>();
            // Falls back to the trigger's own name when no report name option is set.
            result.EventName = setting != null ? (string)setting : trigger.TriggerName;
            result.Division = null;   // same process applies to all
            result.EventDetails = "This report contains the results of the custom SQL";
            // Section numbers run 1 to 3. Each section's options sit at its base option IDs plus
            // 10 times the section number.
            for (int i = 1; i < 4; i++)
            {
                string sql = null;
                string sectionName = "";
                bool createAttachment = false;

                // Example: section 2 reads the SQL option at eSQL + 20.
                int offset = i * 10;
                setting = TriggerConditions.GetTriggerOptionValue(list, (int)UserDefinedSQLOptions.UserDefinedSQLIndex.eSectionName + offset);
                if (setting != null)
                    sectionName = (string)setting;
                setting = TriggerConditions.GetTriggerOptionValue(list, (int)UserDefinedSQLOptions.UserDefinedSQLIndex.eCreateAttachment + offset);
                if (setting != null)
                    createAttachment = (bool)setting;
                setting = TriggerConditions.GetTriggerOptionValue(list, (int)UserDefinedSQLOptions.UserDefinedSQLIndex.eSQL + offset);
                if (setting != null)
                    sql = (string)setting;
                // A section without SQL is skipped and adds no empty section to the result.
                if (sql == null || sql.Length == 0)
                    continue;
                setting = TriggerConditions.GetTriggerOptionValue(list, (int)UserDefinedSQLOptions.UserDefinedSQLIndex.eSubstitutions + offset);
                if (setting != null)
                {
                    // Substitutions are written as "token=value" pairs separated by semicolons.
                    // Each pair replaces the token text everywhere in the SQL, after trimming both
                    // sides.
                    foreach (string token in ((string)setting).Split(';'))
                    {
                        if (token == null)
                            continue;
                        string[] things = token.Split('=');
                        // Pairs without exactly one '=' are ignored. For example, "@Div=5"
                        // replaces every "@Div" with "5".
                        if (things.Length == 2)
                        {
                            sql = sql.Replace(things[0].Trim(), things[1].Trim());
                        }
                    }
                }
                try
                {

                    // The query is closed right after Run because the DataTable holds all the rows
                    // the section needs.
                    Query query = new Query(mConnMgr, sql, "userdefined");
                    DataTable table = query.Run();
                    query.Close();
                    // The stream and writer exist only when an attachment is wanted. The
                    // null-conditional writes below then do nothing for sections without one.
                    MemoryStream stm = createAttachment ? new MemoryStream() : null;
                    StreamWriter wtr = stm != null ? new StreamWriter(stm) : null;
                    TriggerResultSection section = new TriggerResultSection();
                    result.Sections.Add(section);
                    section.SectionName = sectionName;
                    section.Rows = new List<TriggerResultRow>(table.Rows.Count);
                    section.Columns = new string[table.Columns.Count];
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        string column = table.Columns[j].ColumnName;
                        section.Columns[j] = column;
                        // Every header name is followed by a comma, so each CSV line ends with a
                        // trailing comma.
                        wtr?.Write(column + ",");
                    }
                    wtr?.WriteLine();
                    foreach (DataRow resultRow in table.Rows)
                    {
                        TriggerResultRow row = new TriggerResultRow();
                        row.ActionsField = -1;
                        row.Fields = new string[table.Columns.Count];
                        section.Rows.Add(row);
                        for (int j = 0; j < table.Columns.Count; j++)
                        {
                            string value = "";
                            object data = resultRow[j];
                            // Null database values become empty strings in both the report row and
                            // the CSV.
                            if (resultRow.IsNull(j))
                            {
                                value = "";
                            }
                            else if (data is string)
                            {
                                value = data as string;
                            }
                            else
                            {
                                value = data.ToString();
                            }
                            row.Fields[j] = value;
                            if (wtr != null)
                            {
                                // Line breaks become spaces so that each database row stays on one
                                // CSV line.
                                value = value.Replace('\r', ' ');
                                value = value.Replace('\n', ' ');
                                // Values that contain a comma are wrapped in double quotes so the
                                // comma is not read as a field separator.
                                if (value.Contains(','))
                                {
                                    value = $"\"{value}\"";
                                }
                                wtr.Write(value);
                                wtr.Write(',');
                            }
                        }
                        wtr?.WriteLine();
                    }
                    if (wtr != null)
                    {
                        // Flushing pushes the writer's buffered text into the MemoryStream before
                        // ToArray copies the bytes.
                        wtr.Flush();
                        TriggerResultAttachment att = new TriggerResultAttachment();
                        // determine a file name for the attachment
                        if (!string.IsNullOrEmpty(section.SectionName))
                            att.Name = $"{section.SectionName}.csv";
                        else if (!string.IsNullOrEmpty(result.EventName))
                            att.Name = $"{result.EventName}.csv";
                        else
                            att.Name = $"Report.csv";
                        // The attachment name is the section name if set, otherwise the report
                        // name, otherwise "Report.csv".
                        att.Data = stm.ToArray();
                        if (section.Attachments == null)
                            section.Attachments = new List<TriggerResultAttachment>();
                        section.Attachments.Add(att);
                        wtr.Close();
                    }
                }
                catch (Exception ex)
                {
                    // A failure in any section returns null for the whole run, and sections
                    // already built are discarded.
                    logger.Error($"Error when running UserDefinedSQL {trigger.TriggerName} in section {i}.  {ex.Message}");
                    return null;
                }
            }

            return results;
        }

        /// <summary>
        /// Runs the selected test export over a date range and returns a single result. The export
        /// file is attached, and one row of pass, fail and open counts is added per test.
        /// </summary>
        private TriggerResult[] ProcessTestExport(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
        {
            logger.Debug("ProcessTestExport");
            int period = 0, extent = 1;
            PrimaryKey reportKey = null;
            List<TriggerConditions.CTriggerOptions> list = TriggerConditions.GetTriggerOptions(mConnMgr, PrimaryKey.EOwner.eEventReport, e.EventCode, trigger.Category, trigger.Key, true);
            // The period and extent options are read and interpreted the same way as in the
            // turnover report.
            var result = TriggerConditions.GetTriggerOptionValue(list, (int)ETriggerOptions.ePeriod);
            if (result != null)
                period = (int)result;
            result = TriggerConditions.GetTriggerOptionValue(list, (int)ETriggerOptions.eExtent);
            if (result != null)
                extent = (int)(decimal)result;
            result = TriggerConditions.GetTriggerOptionValue(list, (int)ETriggerOptions.eTestExport);
            if (result != null)
                reportKey = new PrimaryKey((int)result);
            // Without a selected export there is nothing to run, so the method returns null.
            if (reportKey == null)
            {
                logger.Error($"Could not process internal test export.  No export selected.");
                return null;
            }
            // The date range follows the same rules as the turnover report, ending today or, for
            // the previous year, on January 1 of the current year.
            DateTime now = DateTime.Today;  // don't include today because that will change turnover calculation
            #region Convert options into usable dates
            DateTime start = now;
            switch (period)
            {
                case (int)ETurnoverPeriod.eDays: // days Back
                    start = now.AddDays(-1 * extent);
                    break;
                case (int)ETurnoverPeriod.eWeeks: // weeks back
                    start = now.AddDays(7 * -extent);
                    break;
                case (int)ETurnoverPeriod.eMonths: // months back
                    start = now.AddMonths(-1 * extent);
                    break;
                case (int)ETurnoverPeriod.eYears: // years back
                    start = now.AddYears(-1 * extent);
                    break;
                case (int)ETurnoverPeriod.eCurrentYear: // this year to date
                    start = new DateTime(now.Year, 1, 1);
                    break;
                case (int)ETurnoverPeriod.ePreviousYear: // previous year
                    start = new DateTime(now.Year - 1, 1, 1);
                    now = start.AddYears(1);
                    break;
                default:
                    logger.Error($"Cannot process internal test export.  Unknown period {period}");
                    return null;
            }
            #endregion
            #region Export the test
            // AutoRunTestExport writes the export into this in-memory writer, and the bytes become
            // the attachment.
            MemoryStream stm = new MemoryStream();
            StreamWriter wtr = new StreamWriter(stm);
            Tests.TestExportIO testExport = new Tests.TestExportIO(reportKey, start, now);
            // If the export fails, no result is produced.
            if (!Tests.AutoRunTestExport(mConnMgr, testExport, wtr))
            {
                logger.Error("ProcessTestExport - failed to export test");
                return null;
            }
            // The flush must happen before ToArray, or buffered text would be missing from the
            // attachment.
            wtr.Flush();
            TriggerResultAttachment att = new TriggerResultAttachment();
            att.Name = testExport.Filename;
            att.Data = stm.ToArray();
            wtr.Close();
            #endregion
            #region Build up the result
            TriggerResult res = new TriggerResult();
            // There are three fixed columns followed by one column per test, in the export's test
            // order.
            res.Columns = new string[3 + testExport.TestCount];
            res.Columns[0] = "Report Name";
            res.Columns[1] = "Start Date";
            res.Columns[2] = "End Date";
            for (int i = 0; i < testExport.TestCount; i++)
                res.Columns[3 + i] = testExport.Tests[i];
            res.Division = null;
            res.EventDetails = $"This report contains the test export file";
            res.EventName = "Test Export";
            // The attachment list is created on first use and then added to.
            if (res.Section.Attachments == null)
                res.Section.Attachments = new List<TriggerResultAttachment>();
            res.Section.Attachments.Add(att);
            TriggerResultRow row = new TriggerResultRow();
            // The result holds a single summary row, not a list of rows.
            res.Section.Row = row;
            row.Fields = new string[3 + testExport.TestCount];
            row.Fields[0] = testExport.TestName;
            row.Fields[1] = testExport.StartDate.ToShortDateString();
            row.Fields[2] = testExport.EndDate.ToShortDateString();
            for (int i = 0; i < testExport.TestCount; i++)
            {
                // The open count is whatever is neither passed nor failed. For example, 10 tests
                // with 6 passed and 2 failed shows Open: 2.
                row.Fields[3 + i] = $"Pass: {testExport.TestsPassed[i]}<br />Fail: {testExport.TestsFailed[i]}<br />Open: {testExport.TestsCount[i] - (testExport.TestsPassed[i] + testExport.TestsFailed[i])}";
            }
            #endregion
            return new TriggerResult[] { res };
        }
    }
}
