/*
 * Handles employee events during preprocessing. A dispatcher maps each event code to a handler.
 * The handlers read and update employee, leave, authorization, equipment, shift and location
 * tables through Query and NonQuery objects on the shared mConnMgr. Handlers that find an
 * effective date still in the future set e.FireTime to that date and return true; once the date
 * has arrived they apply the change. Several handlers record follow-up events or history entries,
 * and the examiner-location handler builds an HTML email and sends it to a location's active
 * contacts. The dispatcher passes each handler's boolean straight back to its caller.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Net.Mail;


using HQ.App;
using HQ.ExaminerLocation;

namespace HQ.ActionSys
{
    public partial class ActionProcessor : IDisposable
    {
        /// <summary>
        /// Routes an event to a handler by casting EventCode to Employee.EEvents. Codes not listed
        /// here leave ret at true. The rehire, reinstate and test-result cases also leave ret at
        /// true, because their calls return no value.
        /// </summary>
        private bool PreProcessEmployeeEvents(IUserInterface ui, Event e, Logger logger)
		{
			logger.Debug("Preprocessing Employee Event");

            bool ret = true;
            switch ((Employee.EEvents) e.EventCode)
			{
				case Employee.EEvents.ePendingHired:
					// For a pending hire, the hire is recorded first, and then ProcessPendingHire
					// decides whether to apply it now or defer it. Only the second call's result
					// is returned.
					RecordNewHire(ui, e, logger);
					ret = ProcessPendingHire(ui, e, logger);
					break;

				case Employee.EEvents.eReinstated:
				case Employee.EEvents.eRehired:
					RecordNewHire(ui, e, logger);
					break;

				case Employee.EEvents.ePendingTermination:
					ret = ProcessPendingTerm(ui, e, logger);
					break;

				case Employee.EEvents.eTerminated:
					ret = ProcessEmployeeTerminated(ui, e, logger);
					break;

				case Employee.EEvents.eLeaveCancelled:
					ret = ProcessLeaveCancelled(ui, e, logger);
					break;

				case Employee.EEvents.eLeaveScheduled:
				case Employee.EEvents.eLeaveUpdated:
					ret = ProcessLeaveScheduled(ui, e, logger);
					break;

				case Employee.EEvents.eTestPassed:
				case Employee.EEvents.eTestFailed:
					// Test results are acted on only when the event links an employee to a test
					// series. Other owner pairs are ignored and ret is not changed.
					if (e.Owner == PrimaryKey.EOwner.eEmployee && e.ForeignOwner == PrimaryKey.EOwner.eTestSeries)
					{
						RandomTests.ProcessTestResult(mConnMgr, (Employee.EEvents) e.EventCode, e.OwnerKey, e.ForeignKey);
					}
					break;

				case Employee.EEvents.ePendingContractor:
					ret = ProcessPendingContractor(ui, e, logger);
					break;

				case Employee.EEvents.eExaminerLocationAdded:
				case Employee.EEvents.eExaminerLocationChanged:
				case Employee.EEvents.eExaminerLocationDeleted:
					ret = ProcessExaminerLocation(ui, e, logger);
					break;
			}
            logger.Debug("Preprocessing Complete");
            return ret;
		}

        /// <summary>
        /// Emails a location's contacts when an examiner is scheduled at that location or removed
        /// from it. One Query object is created with empty SQL and reused through Reset for every
        /// lookup, so each early return closes it first. Each event kind gathers its own examiner,
        /// site name and dates; all kinds then share the contacts query and the email. Every path
        /// returns true, whether or not a mail was sent.
        /// </summary>
        private bool ProcessExaminerLocation(IUserInterface ui, Event e, Logger logger)
        {
			string sql = "";
			Query Q = new Query(mConnMgr, sql, "loc_scheduled");
            PrimaryKey pkLoc = null;

			string name = "";
			string examiner = "";
			string email = "";
			// Default body text for added or changed schedule entries. The deleted case replaces
			// it with a different message.
			string message = "<p>One or more examiners are scheduled to be at your location during the dates and times shown below.</p>"
			               + "<p>To schedule an exam, please login to <a href='https://clienthq.northwind.example'>ClientHQ</a>.</p>";

			DateTime? start = null;
			DateTime? end = null;

			switch ((Employee.EEvents) e.EventCode)
			{
				case Employee.EEvents.eExaminerLocationAdded:
				case Employee.EEvents.eExaminerLocationChanged:
					// Added and changed events must point at a schedule entry. Any other foreign
					// owner is logged and skipped.
					if (e.ForeignOwner != PrimaryKey.EOwner.eLocationEntry)
					{
						Q.Close();
						mLogger.Warning("Unsupported foreign key");
						return true;
					}

					// Joins the schedule entry to its examiner's user record and to the site,
					// filtered by the event's foreign key through the table-qualified key clause.
					sql = "SELECT FK_Location, Start, End, Options, FullName, Email, Name FROM loc_scheduled"
					    + " INNER JOIN testexaminers ON loc_scheduled.FK_Examiner=testexaminers.PK_Index"
					    + " INNER JOIN users ON testexaminers.FK_Users=users.PK_Index"
					    + " INNER JOIN sites ON sites.PK_Index=loc_scheduled.FK_Location"
					    + " WHERE " + PrimaryKey.WhereClauseForTable("loc_scheduled");
					Q.Reset(sql);
					e.ForeignKey.AddWhereParms(Q);
					DataTable dt = Q.Run();
					// Fields are filled only when exactly one row matches. With no rows or
					// several, examiner stays empty, and the check after the switch ends the
					// method without sending.
					if (dt.Rows.Count == 1)
					{
						DataRow dr = dt.Rows[0];
						
						pkLoc = new PrimaryKey(dr, "FK_Location");
						name = dr["Name"] as string;
						examiner = dr["FullName"] as string;
						email = dr["Email"] as string;
						start = (DateTime) dr["Start"];
						// When End is missing, the entry becomes a single point in time, so the
						// email shows the same date and time on both sides of the dash.
						end = dr.IsNull("End") ? start : (DateTime) dr["End"];
						LocationInfo.EOptions opt = (LocationInfo.EOptions) (int) dr["Options"];
						// Entries flagged as home or office are not announced. If either bit is
						// set, the method stops here.
						if ((opt & LocationInfo.EOptions.eHome) != 0 || (opt & LocationInfo.EOptions.eOffice) != 0)
						{
							Q.Close();
							return true;
						}
					}
					break;

				case Employee.EEvents.eExaminerLocationDeleted:
					// For deletions the foreign key names the site itself, not a schedule row.
					if (e.ForeignOwner != PrimaryKey.EOwner.eSite)
					{
						Q.Close();
						mLogger.Warning("Unsupported location owner");
						return true;
					}

					pkLoc = e.ForeignKey;
					
					sql = "SELECT Name FROM sites WHERE " + PrimaryKey.WhereClause;
					Q.Reset(sql);
					pkLoc.AddWhereParms(Q);
					DataTable dt0 = Q.Run();
					if (dt0.Rows.Count == 1)
						name = dt0.Rows[0]["Name"] as string;

					message = "<p>One or more examiners have <b>changed their schedule and are no longer scheduled for your location</b> during the dates and times shown below."
					        + "If you were planning to schedule for this period but had not yet done so, please contact the examiner to work out a new date for your exams.</p>"
					        + "<p>You may always use <a href='https://clienthq.northwind.example'>ClientHQ</a> to find available options for scheduling exams.</p>";
					// Without Comments there are no dates or examiner to report, so nothing is
					// sent.
					if (string.IsNullOrEmpty(e.Comments)) return true;

					// Comments hold semicolon-separated Key=Value pairs, e.g.
					// "Start=<date>;End=<date>;Office=False;Home=False;Examiner=<key>". A pair
					// that does not split into exactly two parts on '=' ends processing. Unknown
					// keys are ignored.
					var ss = e.Comments.Split(';');
					foreach (var s in ss)
					{
						var sss = s.Split('=');
						if (sss.Length != 2) return true;
						switch (sss[0])
						{
							case "Start": start = DateTime.Parse(sss[1]); break;
							case "End": end = DateTime.Parse(sss[1]); break;
							// A true Office or Home flag suppresses the notice, matching the
							// option check for added entries.
							case "Office": case "Home": if (Boolean.Parse(sss[1])) { Q.Close(); return true; } break;
							case "Examiner":
							if (sss[1].Length > 0)
							{
								// The Examiner value is turned into a PrimaryKey and looked up to
								// get the examiner's name and address. An empty value leaves
								// examiner empty, which stops the method below.
								PrimaryKey pk = new PrimaryKey(sss[1]);
								sql = "SELECT FullName, Email FROM testexaminers INNER JOIN users ON testexaminers.FK_Users=users.PK_Index WHERE " + PrimaryKey.WhereClauseForTable("testexaminers");
								Q.Reset(sql);
								pk.AddWhereParms(Q);
								DataTable dt1 = Q.Run();
								if (dt1.Rows.Count == 1)
								{
									DataRow dr = dt1.Rows[0];
									examiner = dr["FullName"] as string;
									email = dr["Email"] as string;
								}
							}
							break;
							default: break;
						}
					}
					break;

				default:
					Q.Close();
					return true;
			}

			// A location key and an examiner name are both required before a notice is built.
			if (pkLoc == null || examiner == null || examiner.Length == 0)
			{
				Q.Close();
				return true;
			}

			// Selects the email addresses of active contacts linked to the location, with the link
			// owner fixed to the schedule-entry owner code. PermsPolygraph is read so recipients
			// can be filtered below.
			sql = "SELECT Address, LinkOptions, PermsPolygraph FROM contact_links"
			    + " INNER JOIN contacts ON contact_links.FK_Contacts=contacts.PK_Index"
			    + " INNER JOIN gm_contacts ON gm_contacts.FK_Contacts=contacts.PK_Index"
			    + " INNER JOIN emails ON emails.FK_Contacts=contact_links.FK_Contacts"
			    + " WHERE contact_links.FK_LinkLoc=@FK_LinkLoc"
			    + " AND contact_links.FO_LinkLoc=@FO_LinkLoc"
			    + "   AND contacts.Active=@Active";
			Q.Reset(sql);
			Q.AddInputParameter("@Active", true);
			Q.AddInputParameter("@FK_LinkLoc", pkLoc);
			Q.AddInputParameter("@FO_LinkLoc", (int) PrimaryKey.EOwner.eLocationEntry);
			DataTable cDT = Q.Run();
			Q.Close();

			if (cDT.Rows.Count == 0)
			{
				logger.Warning("No contacts for examiner entry - " + name);
				return true;
			}
			
			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (DataRow dr in cDT.Rows)
			{
				// Contacts with the eNoNotifications bit set in PermsPolygraph are skipped, and so
				// are addresses that are blank or only whitespace.
				if (((int) dr["PermsPolygraph"] & (int) Tests.ETestUserPerms.eNoNotifications) == 0)
				{
					string s = dr["Address"] as string;
					s = s?.Trim();
					if (string.IsNullOrEmpty(s)) continue;

					// Builds a comma-separated recipient list. first stays true until an address
					// is written, so the output is e.g. "a@x" and then "a@x,b@y".
					if (first) first = false;
					else sb.Append(',');
					sb.Append(s);
				}
			}

			// If first is still true, every contact was filtered out and there is no recipient to
			// send to.
			if (first)
			{
				logger.Warning("No email addresses for examiner entry " + name);
				return true;
			}

			// Builds a full HTML page: a header banner, a greeting, the event-specific message and
			// contact text. A table follows with dates, times, the examiner and address, and the
			// location name. Unset nullable dates format as empty text.
			string htmlMessage = "<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Transitional//EN' 'http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd'>"
                + "<html xmlns='http://www.w3.org/1999/xhtml' >"
                + "<style>table { border: 1px solid black; border-collapse: collapse; }"
                + "td { border: 1px solid grey; }</style>"
                + "<head>"
                + "    <title>Polygraph Examiner Notification</title>"
                + "</head>"
                + "<body>"
                + "    <form id='headerimage' action=''>"
                + "        <table cellpadding='0' cellspacing='0' background='https://polygraph.northwind.example/images/hback.gif' style='width: 100%; height: 100px'>"
                + "            <tr>"
                + "                <td width='100' style='border:none;'> <img src='https://polygraph.northwind.example/images/hleft.gif' width='411px' alt='' style='height:100px' />  </td>"
                + "                <td width='90%'> </td>"
                + "            </tr>"
                + "        </table>"
                + "    </form>"
				+ "<p>Thank you for choosing Northwind Security, Inc.</p>"
				+ message
				+ "<p>If you need an account, a copy of the User Guide, or assistance with ClientHQ, please contact us at <a href='mailto:polygraphs@northwind.example?subject=ClientHQ'>polygraphs@northwind.example</a>.</p>"
				+ "<p>For more information or to be removed from this list, please reply to this email.</p>"
				+ "<table>"
				+ $"  <tr><td><b>Dates</b></td><td>{start?.ToShortDateString()} - {end?.ToShortDateString()}</td></tr>"
				+ $"  <tr><td><b>Times</b></td><td>{start?.ToShortTimeString()} - {end?.ToShortTimeString()}</td></tr>"
				+ $"  <tr><td><b>Examiner</b></td><td>{examiner} ({email})</td></tr>"
				+ "  <tr><td><b>Location</b></td><td>"
				+ name
				+ "</td></tr>"
				+ "</table></body></html>";

			// Takes the sender, the comma-joined recipients, the subject and the HTML body.
			// IsBodyHtml must be set so the markup is rendered rather than shown as text.
			MailMessage mail = new MailMessage(
				"polygraph@northwind.example",
				sb.ToString(),
				"Polygraph Examiner Notification",
				htmlMessage);
			mail.IsBodyHtml = true;

			EmailManager.Send(mConnMgr, mLogger, mail);

            return true;
        }

        /// <summary>
        /// Moves an employee into or out of leave, based on the leave's dates compared with today.
        /// The dates come from the event, and are replaced by the leaves row when the event's
        /// foreign owner is a leave. The returned flag starts true only for eLeaveScheduled, and it
        /// is cleared whenever the leave is found to have started or ended.
        /// </summary>
        private bool ProcessLeaveScheduled(IUserInterface ui, Event e, Logger logger)
        {
            string sql = "SELECT Status, Classification FROM employees WHERE " + PrimaryKey.WhereClause;
            Query Q = new Query(mConnMgr, sql, "employees");
            e.OwnerKey.AddWhereParms(Q);
            DataTable dt = Q.Run();
            // Exactly one employee row is required. Otherwise the error is logged and false is
            // returned.
            if (dt.Rows.Count != 1)
            {
                Q.Close();
                logger.Error($"ProcessLeaveScheduled - could not find employee {e.OwnerKey}; Conn Error: {Q.GetConnection()?.Error}");
                return false;
            }
            DataRow dr = dt.Rows[0];

            // The column is unboxed as long first, because a boxed Int64 cannot be unboxed
            // directly to int or to an enum.
            Employee.EStatus es = (Employee.EStatus) (int) (long)dr["Status"];
            Employee.EClassification ec = (Employee.EClassification) (int) (long)dr["Classification"];
            
            bool rebuild = e.EventCode == (uint) Employee.EEvents.eLeaveScheduled;
            bool updateLeave = false;
            Leave.EStatus ls = Leave.EStatus.ePending;
            string comment = e.Comments;

            // StartDate must have a value. An event without an end date is treated as indefinite,
            // and its end is set to DateTime.MaxValue so every range check treats the leave as
            // never ending.
            DateTime start = e.StartDate.Value.Date;
            bool indef = !e.HasEndDate;
            DateTime end = indef ? DateTime.MaxValue : (DateTime) e.EndDate.Value.Date;

			// When the event points at a leave row, that row's stored dates override the event's
			// dates. A null EndDate there also means indefinite.
			if (e.ForeignOwner == PrimaryKey.EOwner.eLeave)
			{
				sql = "SELECT StartDate, EndDate FROM leaves WHERE " + PrimaryKey.WhereClause;
				Q.Reset(sql);
				e.ForeignKey.AddWhereParms(Q);
				DataTable dtLeave = Q.Run();
				if (dtLeave.Rows.Count == 1)
				{
					start = (DateTime) dtLeave.Rows[0]["StartDate"];
					indef = dtLeave.Rows[0].IsNull("EndDate");
					end = indef ? DateTime.MaxValue : (DateTime) dtLeave.Rows[0]["EndDate"];
				}
			}

            Q.Close();

            //leave has started
            if (start <= DateTime.Today && end >= DateTime.Today)
            {
                // A status below eHolding is moved to eHolding. An employee already at or above
                // eHolding is left as is, and nothing more is done.
                if (es < Employee.EStatus.eHolding)
                {
                    rebuild = false;
                    updateLeave = true;
                    ls = Leave.EStatus.eProcessing;
					sql = "UPDATE employees SET Status=@Status WHERE " + PrimaryKey.WhereClause;
					NonQuery NQ = new NonQuery(mConnMgr, sql);
					e.OwnerKey.AddWhereParms(NQ);
                    NQ.AddInputParameter("@Status", (int) Employee.EStatus.eHolding);
                    NQ.Run();
                    NQ.Close();

                    // A bounded leave is re-fired the day after its end, so the ended branch can
                    // restore the status. An indefinite leave keeps its fire time.
                    if (!indef) e.FireTime = end.AddDays(1);

                    string comp = indef ? "indefinite" : end.ToShortDateString();
					// Records an eLeaveStarted event with the date range, for example "start -
					// indefinite" when there is no end, followed by the original comments.
					Employee.RecordEvent(e.OwnerKey, mConnMgr, Employee.EEvents.eLeaveStarted, "Scheduled leave has started: " + start.ToShortDateString() + " - " + comp + "\r\n" + comment, start, end);
                }
                else rebuild = false; //already on leave
            }
            //leave has ended
            else if (DateTime.Today > end)
            {
                // The status is restored to eActive only if the employee is still in eHolding.
                // Otherwise the ended leave changes nothing.
                if (es == Employee.EStatus.eHolding)
                {
                    rebuild = false;
                    updateLeave = true;
                    ls = Leave.EStatus.eComplete;
					sql = "UPDATE employees SET Status=@Status WHERE " + PrimaryKey.WhereClause;
					NonQuery NQ = new NonQuery(mConnMgr, sql);
					e.OwnerKey.AddWhereParms(NQ);

                    NQ.AddInputParameter("@Status", (int) Employee.EStatus.eActive);
                    NQ.Run();
                    NQ.Close();

                    string comp = indef ? "indefinite" : end.ToShortDateString();
				    Employee.RecordEvent(e.OwnerKey, mConnMgr, Employee.EEvents.eLeaveEnded, "Scheduled leave has ended: " + start.ToShortDateString() + " - " + comp + "\r\n" + comment);
                }
            }
            //leave still to start in the future, reschedule proc
            else
            {
                // A future leave from a scheduled event is re-fired on its start date and still
                // returns true. An updated-leave event gets no new fire time here.
                if (e.EventCode == (uint) Employee.EEvents.eLeaveScheduled)
                    e.FireTime = start;
            }

            // For updates, the stored event with the same code and owner receives the new dates.
            // It fires on start if start is today or later, and otherwise on end, which is
            // DateTime.MaxValue for an indefinite leave.
            if (e.EventCode != (uint) Employee.EEvents.eLeaveScheduled)
            {
                Event leaveEvent = Event.FindEvent(mConnMgr, e.EventCode, e.OwnerKey, e.Owner);
                if (leaveEvent != null)
                {
                    leaveEvent.StartDate = start;
                    leaveEvent.EndDate = end;
                    leaveEvent.FireTime = (start >= DateTime.Today) ? start : end;
                    leaveEvent.Save(mConnMgr);
                }
            }

			// The leaves row is set to eProcessing or eComplete only when the employee status was
			// changed above. A failure here is logged and does not undo that change.
			if (updateLeave)
            {
                try
                {
                    sql = "UPDATE leaves SET Status=@Status WHERE PK_Index=@PK_Index";
                    NonQuery NQ = new NonQuery(mConnMgr, sql);
                    NQ.AddInputParameter("@Status", (int) ls);
                    e.ForeignKey.AddWhereParms(NQ, "@PK_Index");
                    NQ.Run();
                    NQ.Close();
                }
                catch (Exception err)
                {
                    logger.Error(err, "Could not update leave");
                }
            }

            return rebuild;
        }

        /// <summary>
        /// Cancels a leave that is in effect. Only an employee in eHolding is returned to eActive,
        /// and the leaves row is then marked eCancelled. Any other status returns false without
        /// changes. If the leave update fails, the failure is logged and true is still returned.
        /// </summary>
        private bool ProcessLeaveCancelled(IUserInterface ui, Event e, Logger logger)
        {
            string sql = "SELECT Status, Classification FROM employees WHERE " + PrimaryKey.WhereClause;
            Query Q = new Query(mConnMgr, sql, "employees");
            e.OwnerKey.AddWhereParms(Q);
            DataTable dt = Q.Run();
            Q.Close();

            DataRow dr = dt.Rows[0];
            Employee.EStatus es = (Employee.EStatus)(int)(long)dr["Status"];
            Employee.EClassification ec = (Employee.EClassification)(int)(long)dr["Classification"];

            if (es != Employee.EStatus.eHolding)
                return false;

            sql = "UPDATE employees SET Status=@Status WHERE " + PrimaryKey.WhereClause;
            NonQuery NQ = new NonQuery(mConnMgr, sql);
            e.OwnerKey.AddWhereParms(NQ);
            NQ.AddInputParameter("@Status", (int) Employee.EStatus.eActive);
            NQ.Run();
            NQ.Close();

            try
            {
                sql = "UPDATE leaves SET Status=@Status WHERE PK_Index=@PK_Index";
                NQ = new NonQuery(mConnMgr, sql);
                NQ.AddInputParameter("@Status", (int) Leave.EStatus.eCancelled);
                e.ForeignKey.AddWhereParms(NQ, "@PK_Index");
                NQ.Run();
                NQ.Close();
            }
            catch (Exception err)
            {
                logger.Error(err, "Could not update leave");
            }

            return true;
        }

        /// <summary>
        /// Applies a pending termination once its date arrives. The date comes from the event's
        /// StartDate, or else from employees.TermDate. If neither gives a date, the method returns
        /// false.
        /// </summary>
        private bool ProcessPendingTerm(IUserInterface ui, Event e, Logger logger)
        {
            DateTime termDate;
            if (e.StartDate.HasValue)
            {
                termDate = e.StartDate.Value;
            }
            else
            {
                string sql = "SELECT TermDate FROM employees WHERE " + PrimaryKey.WhereClause;
                Query Q = new Query(mConnMgr, sql, "employees");
                e.OwnerKey.AddWhereParms(Q);
                DataTable dt = Q.Run();
                Q.Close();
                if (dt.Rows.Count != 1 || dt.Rows[0].IsNull("TermDate"))
                {
                    logger.Error("ProcessPendingTerm:  Could not get term date");
                    return false;
                }
                termDate = (DateTime)dt.Rows[0]["TermDate"];
            }

            {
                string sql = "SELECT Status, Classification FROM employees WHERE " + PrimaryKey.WhereClause;
                Query Q = new Query(mConnMgr, sql, "employees");
                e.OwnerKey.AddWhereParms(Q);
                DataTable dt = Q.Run();
                Q.Close();

                DataRow dr = dt.Rows[0];
                Employee.EStatus es = (Employee.EStatus)(int)(long)dr["Status"];
                Employee.EClassification ec = (Employee.EClassification)(int)(long)dr["Classification"];
                // Only employees and contractors who are not already inactive are terminated. For
                // anyone else the method returns false.
                if ((ec != Employee.EClassification.eEmployee && ec != Employee.EClassification.eContractor) || es == Employee.EStatus.eInactive)
                    return false;
            }

            // A future date defers the event: FireTime becomes midnight on that date and true is
            // returned. A date of today or earlier falls through and the termination is applied.
            if (termDate > DateTime.Today)
            {
                e.FireTime = termDate.Date;
                return true;
            }

            // The employee is made inactive, and PIN is cleared by writing a null key value.
            string s1 = "UPDATE employees SET Status=@Status, PIN=@PIN WHERE " + PrimaryKey.WhereClause;
            NonQuery N = new NonQuery(mConnMgr, s1);
            e.OwnerKey.AddWhereParms(N);
            N.AddInputParameter("@Status", (int) Employee.EStatus.eInactive);
            N.AddInputParameter("@PIN", (PrimaryKey) null);
            N.Run();
			N.Close();

			// A new eTerminated event carries the comments forward. The dispatcher sends that code
			// to ProcessEmployeeTerminated.
			Event ev = new Event(Employee.EEvents.eTerminated, e.OwnerKey)
			{
				Comments = e.Comments
			};
			ev.Save(mConnMgr);

            return false;
        }

        /// <summary>
        /// Runs the clean-up for a terminated employee in this order: suspend granted
        /// authorizations, return disposable equipment, unassign shifts from the effective term
        /// date, and trim permanent assignments. A single NonQuery is reused with Reset for the
        /// equipment, shift and assignment steps, and it is closed at the end together with the
        /// Query. The method always returns true.
        /// </summary>
        private bool ProcessEmployeeTerminated(IUserInterface ui, Event e, Logger logger)
        {
            NonQuery NQ;
            // Granted authorizations are suspended, not deleted. The list of
            // descriptions is read first so it can go into the recorded event text.
            string sql = "SELECT authtypes.Descr, authorizations.PK_Index FROM authorizations INNER JOIN authtypes ON authorizations.FK_AuthTypes=authtypes.PK_Index"
				+ " WHERE FK_Employees=@FK_Employees AND Permission=@OldPermission";
			Query Q = new Query(mConnMgr, sql, "authorizations");
            Q.AddInputParameter("@FK_Employees", e.OwnerKey);
            Q.AddInputParameter("@OldPermission", (int)HQ.Authorizations.EPermission.eGranted);
            DataTable dt = Q.Run();
            Q.Close();
            // Authorizations are suspended only when granted ones exist. authList holds one
            // description per line for the event text.
            if (dt.Rows.Count > 0)
            {
                string authList = "";
                foreach (DataRow dr in dt.Rows)
                {
                    authList += (dr["Descr"] as string) + "\n\r";
                }

                sql = "UPDATE authorizations SET Permission=@NewPermission WHERE FK_Employees=@FK_Employees AND Permission=@OldPermission";
                NQ = new NonQuery(mConnMgr, sql);
                NQ.AddInputParameter("@FK_Employees", e.OwnerKey);
                NQ.AddInputParameter("@OldPermission", (int)HQ.Authorizations.EPermission.eGranted);
                NQ.AddInputParameter("@NewPermission", (int)HQ.Authorizations.EPermission.eSuspended);
                // Exec returns the number of rows changed. History and an event are recorded only
                // when it is above zero, e.g. "3 authorization(s) suspended".
                int changed = NQ.Exec();
                NQ.Close();
                NQ = null;

                if (changed > 0)
                {
                    string hist = "Automatic suspension of active authorizations at termination.";
                    string com = changed.ToString() + " authorization(s) suspended";
                    Employee.AddHistoryEntry(e.OwnerKey, mConnMgr, Employee.EEvents.eAuthorizationSuspended, com, hist);
                    Employee.RecordEvent(e.OwnerKey, mConnMgr, Employee.EEvents.eAuthorizationAutoSuspended, hist + "  " + com + "\n\r\n\r" + authList);
                }
            }

            // Only checkouts of disposable equipment are handled. Non-disposable items stay
            // checked out.
            sql = "SELECT eq_checkout.Quantity, eq_checkout.FK_Equipment, eq_checkout.PK_Index, equipment.Quantity AS InvQty, eq_checkout.FK_SerialNumbers"
			    + " FROM eq_checkout INNER JOIN equipment ON eq_checkout.FK_Equipment=equipment.PK_Index"
			    + " WHERE FK_Employees=@FK_Employees AND equipment.Disposable=@Disposable";
            Q = new Query(mConnMgr, sql, "eq_checkout");
            Q.AddInputParameter("@FK_Employees", e.OwnerKey);
            Q.AddInputParameter("@Disposable", true);
            dt = Q.Run();

            NQ = new NonQuery(mConnMgr);
            foreach (DataRow dr in dt.Rows)
            {
                // Both quantities are unboxed as int, so these columns must come back as Int32.
                int qty = (int)dr["InvQty"];
                int out_qty = (int)dr["Quantity"];

                sql = "UPDATE equipment SET Quantity=@Quantity WHERE PK_Index=@PK_Index";
                NQ.Reset(sql);
                // The equipment quantity is set to its stored quantity minus the checked-out
                // amount; for example, 10 and 3 give 7. The checkout row is then deleted, and any
                // linked serial number is marked disposed.
                NQ.AddInputParameter("@Quantity", qty - out_qty);
                NQ.AddInputParameter("@PK_Index", dr["FK_Equipment"]);
                NQ.Run();

                sql = "DELETE FROM eq_checkout WHERE PK_Index=@PK_Index";
                NQ.Reset(sql);
                NQ.AddInputParameter("@PK_Index", dr["PK_Index"]);
                NQ.Run();

                if (!dr.IsNull("FK_SerialNumbers"))
                {
                    sql = "UPDATE serialnumbers SET Disposed=@Disposed WHERE PK_Index=@PK_Index";
                    NQ.Reset(sql);
                    NQ.AddInputParameter("@Disposed", true);
                    NQ.AddInputParameter("@PK_Index", dr["FK_SerialNumbers"]);
                    NQ.Run();
                }
            }

            sql = "SELECT TermDate FROM employees WHERE " + PrimaryKey.WhereClause;
            Q.Reset(sql);
            e.OwnerKey.AddWhereParms(Q);
            dt = Q.Run();
            // If no TermDate is stored, today is used. Rows[0] is read without a count check, so
            // the employee row must exist.
            DateTime termDate = DateTime.Today;
            if (!dt.Rows[0].IsNull("TermDate")) { termDate = (DateTime)dt.Rows[0]["TermDate"]; }

            //termination date in the past - go back no further than last Sunday
            if (termDate < DateTime.Today)
            {
                DateTime lastSunday;
                // Steps back one day at a time, starting from yesterday, until it reaches a
                // Sunday. On a Wednesday it stops three days back. On a Sunday it goes back a full
                // week, because today itself is never checked.
                for (lastSunday = DateTime.Today.AddDays(-1); lastSunday.DayOfWeek != DayOfWeek.Sunday; lastSunday = lastSunday.AddDays(-1)) { }
                if (termDate < lastSunday) termDate = lastSunday;
            }

            // Selects shifts whose scheduled start falls on or after the effective term date, and
            // whose original start, if set, does too.
            sql = "SELECT PK_Index, Status FROM sch_actualshifts WHERE FK_Employees=@FK_Employees AND ScheduledStart>=@TermDate"
				+ "     AND (OrigStart IS NULL OR OrigStart>=@TermDate)";
            Q.Reset(sql);
            Q.AddInputParameter("@FK_Employees", e.OwnerKey);
            Q.AddInputParameter("@TermDate", termDate);
            dt = Q.Run();

            foreach (DataRow dr in dt.Rows)
            {
                // Status is a byte column used as flags. Only shifts with the eAssigned bit are
                // changed, and only that bit is cleared; any other flags on the shift are kept.
                ActualShift.EStatus as1 = (ActualShift.EStatus)(byte)dr["Status"];
                if ((as1 & ActualShift.EStatus.eAssigned) != 0)
                {
                    as1 &= ~ActualShift.EStatus.eAssigned;

                    sql = "UPDATE sch_actualshifts SET Status=@Status WHERE " + PrimaryKey.WhereClause;
                    NQ.Reset(sql);
                    NQ.AddInputParameter("@Status", (int)as1);
                    NQ.AddInputParameter("@PK_Index", dr["PK_Index"]);
                    NQ.Run();

                    //and add the shifthistory entry
                    sql = "INSERT sch_shifthistory SET FK_ActualShifts=@FK_ActualShifts, FK_Employees=@FK_Employees, ReasonCode=@ReasonCode, Comment=@Comment";
                    NQ.Reset(sql);
                    NQ.AddInputParameter("@FK_ActualShifts", dr["PK_Index"]);
                    NQ.AddInputParameter("@FK_Employees", e.OwnerKey);
                    NQ.AddInputParameter("@ReasonCode", (int) ActualShift.EReasonCode.eAssignmentChangedHR);
                    NQ.AddInputParameter("@Comment", "HRMonitor");
                    NQ.Run();
                }
            }

            //remove permanent assignments from and after the employee's termination date
            sql = "DELETE FROM sch_permassignments WHERE StartDate>=@TermDate AND FK_Employees=@FK_Employees";
            NQ.Reset(sql);
            NQ.AddInputParameter("@FK_Employees", e.OwnerKey);
            NQ.AddInputParameter("@TermDate", termDate);
            NQ.Exec();

            //and end any remaining ones the day before the termination date
            sql = "UPDATE sch_permassignments SET EndDate=@EndDate WHERE EndDate>=@TermDate AND FK_Employees=@FK_Employees";
            NQ.Reset(sql);
            NQ.AddInputParameter("@FK_Employees", e.OwnerKey);
            NQ.AddInputParameter("@EndDate", termDate.AddDays(-1));
            NQ.AddInputParameter("@TermDate", termDate);
            NQ.Exec();

            NQ.Close();
            Q.Close();

            return true;
        }

        /// <summary>
        /// Activates a pending hire on or after its start date. StartDate must have a value,
        /// because reading Value on an empty nullable throws.
        /// </summary>
        private bool ProcessPendingHire(IUserInterface ui, Event e, Logger logger)
        {
            DateTime startDate = e.StartDate.Value;

            {
                string sql = "SELECT Status, Classification FROM employees WHERE " + PrimaryKey.WhereClause;
                Query Q = new Query(mConnMgr, sql, "employees");
                e.OwnerKey.AddWhereParms(Q);
                DataTable dt = Q.Run();
                Q.Close();

                DataRow dr = dt.Rows[0];
                Employee.EStatus es = (Employee.EStatus)(int)(long)dr["Status"];
                Employee.EClassification ec = (Employee.EClassification)(int)(long)dr["Classification"];

                bool changeStatus = false;

                // Only applicants, or employees who are inactive, can be hired. Anything else
                // returns false with no change.
                if (ec == Employee.EClassification.eApplicant)
                    changeStatus = true;
                else if (ec == Employee.EClassification.eEmployee && es == Employee.EStatus.eInactive)
                    changeStatus = true;

                if (!changeStatus)
                    return false;
            }

            // A future start date defers the event: FireTime is set to that date and true is
            // returned.
            if (startDate > DateTime.Today)
            {
                e.FireTime = startDate.Date;
                return true;
            }

            // The record becomes an active employee, an eHired event is saved with the original
            // comments, and false is returned.
            string s1 = "UPDATE employees SET Status=@Status, Classification=@Classification WHERE " + PrimaryKey.WhereClause;
            NonQuery N = new NonQuery(mConnMgr, s1);
            e.OwnerKey.AddWhereParms(N);
            N.AddInputParameter("@Status", (int) Employee.EStatus.eActive);
            N.AddInputParameter("@Classification", (int) Employee.EClassification.eEmployee);
            N.Run();
            N.Close();

            Event ev = new Event(Employee.EEvents.eHired, e.OwnerKey){Comments = e.Comments};
            ev.Save(mConnMgr);

            return false;
        }

        /// <summary>
        /// Follows the same flow as ProcessPendingHire but for contractors. Inactive contractors
        /// are also accepted. The record becomes an active contractor, and an eChangedToContractor
        /// event is saved.
        /// </summary>
        private bool ProcessPendingContractor(IUserInterface ui, Event e, Logger logger)
        {
            DateTime startDate = e.StartDate.Value;

            {
                string sql = "SELECT Status, Classification FROM employees WHERE " + PrimaryKey.WhereClause;
                Query Q = new Query(mConnMgr, sql, "employees");
                e.OwnerKey.AddWhereParms(Q);
                DataTable dt = Q.Run();
                Q.Close();

                DataRow dr = dt.Rows[0];
                Employee.EStatus es = (Employee.EStatus)(int)(long)dr["Status"];
                Employee.EClassification ec = (Employee.EClassification)(int)(long)dr["Classification"];

                bool changeStatus = false;

                if (ec == Employee.EClassification.eApplicant)
                    changeStatus = true;
                else if (ec == Employee.EClassification.eEmployee && es == Employee.EStatus.eInactive)
                    changeStatus = true;
                else if (ec == Employee.EClassification.eContractor && es == Employee.EStatus.eInactive)
                    changeStatus = true;

                if (!changeStatus)
                    return false;
            }

            if (startDate > DateTime.Today)
            {
                e.FireTime = startDate.Date;
                return true;
            }

            string s1 = "UPDATE employees SET Status=@Status, Classification=@Classification WHERE " + PrimaryKey.WhereClause;
            NonQuery N = new NonQuery(mConnMgr, s1);
            e.OwnerKey.AddWhereParms(N);
            N.AddInputParameter("@Status", (int) Employee.EStatus.eActive);
            N.AddInputParameter("@Classification", (int) Employee.EClassification.eContractor);
            N.Run();
            N.Close();


            Event ev = new Event(Employee.EEvents.eChangedToContractor, e.OwnerKey){Comments = e.Comments};
            ev.Save(mConnMgr);

            return false;
        }
    }
}
