/*
 * Builds trigger results for four kinds of work: a quarterly payroll report read from a separate
 * SQL Server database and exported as a CSV attachment; an overtime analysis per division, grouped
 * by site, contract and client; an email to users when a bug is assigned or unassigned; and
 * single-row results for bug report, bug project and bug module events. Each method runs one or
 * more Query objects, closes them, and turns the rows into TriggerResult objects with Columns,
 * Fields and an ActionsField index. The overtime report reuses one Query across its division loop
 * and relies on DoAccum to merge totals by key. The bug event methods return null when the record
 * lookup, the criteria or the trigger conditions fail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;


using HQ.App;
using static HQ.DevSupport.Bugs;

using HQ.CriteriaSys;

using Newtonsoft.Json;

namespace HQ.ActionSys
{
	public partial class ActionProcessor : IDisposable
	{
		#region Process_TWCReport

		/// <summary>
		/// Reports the most recently completed calendar quarter. It sums the hour and wage columns
		/// per employee from PR_QuarterYTD and matches each employee through TWC_GetEmployeeData.
		/// It returns one TriggerResult holding a display row for each matched employee, plus a CSV
		/// attachment of the same rows. Employees with no match are logged as errors and left out
		/// of both.
		/// </summary>
		private TriggerResult[] Process_TWCReport(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
		{
			int quarter = 0;
			int year = DateTime.Today.Year;

			// Picks the quarter before the current one. A run in February of year Y queries
			// quarter 4 of Y-1, while a run in May queries quarter 1 of year Y.
			switch(DateTime.Today.Month)
			{
				case 1: case 2: case 3: quarter = 4; year--; break;
				case 4: case 5: case 6: quarter = 1; break;
				case 7: case 8: case 9: quarter = 2; break;
				case 10: case 11: case 12: quarter = 3; break;
			}

			// Server, database and credentials come from connection-manager server values, each
			// with a fallback passed as the second argument.
			Server server = new Server("CMSDENALIDB", mConnMgr.GetServerValue("DenaliServer","denalidb.example"), (int?)null, false);
			string database = mConnMgr.GetServerValue("DenaliDatabase","RPSDAT");
			logger.Log("Accessing Denali DB " + database);

			Connection conn = Connection.Create(Connection.EConnProtocol.eSQLServer, server, mConnMgr.GetServerValue("DenaliUsername","sa"),
				mConnMgr.GetServerValue("DenaliPassword","<denali-password>"), database, false, null);

			// The two parameters select one quarter's year-to-date rows. The loop below unboxes
			// every dec and cur column straight to decimal, so a DBNull in any of them throws
			// InvalidCastException.
			string query = "SELECT strEmployee,decRegular, decOtherTime1, decOtherTime2, decHoliday, decOtherLeave, decPTO, decSickLeave, decVacation,curRegular, curOtherTime1, curOtherTime2, curHoliday, curOtherLeave, curPTO, curSickLeave, curVacation,curAddToGross, curOtherAddition, curOtherBenefit FROM PR_QuarterYTD WHERE bytQuarter=@bytQuarter AND intYear=@intYear";
			Query q = new Query(conn, query, "PR_QuarterYTD");
			q.AddInputParameter("@bytQuarter", quarter);
			q.AddInputParameter("@intYear", year);
			DataTable table = q.Run();
			q.Close();
			
			// CSV lines are written into memory during the loop and copied into the attachment
			// afterwards.
			MemoryStream mem = new MemoryStream();
			StreamWriter write = new StreamWriter(mem);

			TriggerResult[] results = new TriggerResult[1];
			// One result carries both the on-screen rows and, further down, the CSV attachment.
			// Rows starts empty and grows only for matched employees.
			TriggerResult result = new TriggerResult { Columns = [ "SSN", "Last Name", "First Name", "Hours", "Wages" ], EventName = "TWC Payroll Report for Quarter " + quarter.ToString(), EventDetails = "Payroll report for processing by TWC", Rows = [] };
			results[0] = result;

			foreach(DataRow row in table.Rows)
			{
				// Hours are the sum of eight hour columns, e.g. 40 regular, 5 overtime and 8
				// holiday give 53. Wages add the eight matching currency columns plus three
				// addition and benefit columns.
				decimal hours = (decimal)row["decRegular"];
				hours += (decimal)row["decOtherTime1"];
				hours += (decimal)row["decOtherTime2"];
				hours += (decimal)row["decHoliday"];
				hours += (decimal)row["decOtherLeave"];
				hours += (decimal)row["decPTO"];
				hours += (decimal)row["decSickLeave"];
				hours += (decimal)row["decVacation"];

				decimal wages = (decimal)row["curRegular"];
				wages += (decimal)row["curOtherTime1"];
				wages += (decimal)row["curOtherTime2"];
				wages += (decimal)row["curHoliday"];
				wages += (decimal)row["curOtherLeave"];
				wages += (decimal)row["curPTO"];
				wages += (decimal)row["curSickLeave"];
				wages += (decimal)row["curVacation"];
				wages += (decimal)row["curAddToGross"];
				wages += (decimal)row["curOtherAddition"];
				wages += (decimal)row["curOtherBenefit"];

				string id = row["strEmployee"] as string;
				// A null return routes the employee to the error log instead of the report and the
				// CSV.
				DataRow employeerow = TWC_GetEmployeeData(id);
				if(employeerow == null)
				{
					logger.Error("Error in TWC Report\r\n\r\n" +
						"The following employee could not be found in the HQ database and will be skipped:\r\n" +
						"ID = " + id + "\r\n" + 
						"Hours = " + hours + "\r\n" +
						"Wages = " + wages);
				}
				else
				{
					// ActionsField is -1 here, whereas the other results in this file set it to
					// the index of their trailing empty field.
					TriggerResultRow resultrow = new TriggerResultRow {
						Key = new PrimaryKey(employeerow),
						KeyOwner = PrimaryKey.EOwner.eEmployee,
						Fields = [ SSNFilter.Format(employeerow["SSN"] as string), employeerow["LastName"] as string, employeerow["FirstName"] as string, hours.ToString(), wages.ToString() ],
						ActionsField = -1
					};
					result.Rows.Add(resultrow);

					// The CSV line uses the unformatted SSN column, not the SSNFilter form shown
					// on screen. Hours and wages are fixed to two decimals, so 53 and 1234.5
					// become 53.00 and 1234.50.
					string s = string.Format("{0},{1},{2},{3:F2},{4:F2}",
						employeerow["SSN"],
						employeerow["LastName"],
						employeerow["FirstName"],
						hours,
						wages);
					write.WriteLine(s);
				}
			}

			// The StreamWriter buffers its output, so without this flush mem.Length would miss the
			// last lines.
			write.Flush();

			TriggerResultAttachment attachment = new TriggerResultAttachment();
			attachment.Data = new byte[mem.Length];
			// After writing, the position sits at the end, so the stream is rewound before the
			// single Read copies every byte into Data.
			mem.Seek(0,SeekOrigin.Begin);
			mem.Read(attachment.Data,0,(int)mem.Length);
			attachment.Name = "TWCFile.csv";

			// Attachments is created only when absent, so an existing list on the section is kept
			// and appended to.
			if(result.Section.Attachments == null)
			{
				result.Section.Attachments = new List<TriggerResultAttachment>();
			}

			result.Section.Attachments.Add(attachment);
			// Closing the writer also closes the MemoryStream, which is why this comes after the
			// bytes are copied.
			write.Close();

			return results;
		}
		#endregion

		#region Process_OTAnalysisReport

		/// <summary>
		/// Produces one TriggerResult per division for the latest completed payroll. Each result
		/// has three sections totaling regular and overtime hours and wages by site, by contract
		/// and by client. When the trigger has a criteria key, only entries whose employee passes
		/// that criteria are counted. Returns null when the payroll lookup yields no rows.
		/// </summary>
		private TriggerResult[] Process_OTAnalysisReport(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
		{
			// MAX picks the highest PK_Index among completed payrolls, which is treated as the
			// latest. The next query loads that payroll's row for its dates.
			string query = "SELECT MAX(PK_Index) FROM acct_payroll WHERE Status=@Status";
			Query q = new Query(mConnMgr, query, "acct_payroll", false);
			q.AddInputParameter("@Status", (int)Payroll.EPayrollStatus.eComplete);
			DataTable table = q.Run();

			if(table.Rows.Count == 0)
			{
				logger.Error("OT Analysis - No payroll records found");
				return null;
			}

			query = "SELECT * FROM acct_payroll WHERE PK_Index=@PK_Index";
			// Reset reuses the same Query for a new statement, so its parameters are added again
			// after each Reset.
			q.Reset(query);
			q.AddInputParameter("@PK_Index", table.Rows[0][0]);
			table = q.Run();

			if(table.Rows.Count == 0)
			{
				logger.Error("OT Analysis - No payroll records found");
				return null;
			}

			DateTime startdate = (DateTime)(table.Rows[0]["StartDate"]);
			DateTime enddate = (DateTime)(table.Rows[0]["EndDate"]);

			// The list built from the loaded payroll row's PK_Index is concatenated into the IN
			// clause of the entry query below.
			string payrollset = PrimaryKey.BuildList("PK_Index",table);
			// These three accumulators are cleared at the top of each division, so totals never
			// carry from one division to the next.
			List<OTAccum> siteaccum = new List<OTAccum>();
			List<OTAccum> contractaccum = new List<OTAccum>();
			List<OTAccum> clientaccum = new List<OTAccum>();

			string[] divisions = null;
			// Keys and names come back as parallel arrays: index x in both refers to the same
			// division, and there is one result slot per key.
			PrimaryKey[] divisionkeys = GetDivisions(out divisions);

			TriggerResult[] results = new TriggerResult[divisionkeys.Length];

			string[] resultcolumns = 
				[	"Site", "Reg Hours", "Reg Wages", "OT Hours", "OT Wages", "% OT", "Actions"	];

			// Both stay null when the trigger has no criteria key. That choice switches both the
			// description text and the per-row employee filter.
			Criteria criteria = null;
			EvalLog log = null;

			if(trigger.CriteriaKey != null)
			{
				criteria = new Criteria(mConnMgr, trigger.CriteriaKey);
				// A single EvalLog is reused for every row and reset before each evaluation.
				log = new EvalLog(EvalLog.ELogType.eNone);
			}

			// Entries are joined up through batch, shift, post, site, contract and client. A row
			// can arrive with a null site, contract or client key, and each level is then skipped
			// on its own. Because of the sort by site name, sites are accumulated alphabetically,
			// while contracts and clients appear in the order their first site is reached.
			query = "SELECT sch_acctentry.Rate, sch_acctentry.Hours, sch_acctentry.Type," +
				"sch_actualshifts.FK_Employees, sch_actualshifts.FK_Assignments," +
				"sites.Name AS SiteName, sites.PK_Index AS Sitekey," +
				"contracts.Name AS ContractName, contracts.PK_Index AS ContractKey," +
				"Clients.Name AS ClientName, clients.PK_Index AS ClientKey " +
				"FROM sch_acctentry " +
				"LEFT JOIN sch_payrolldata ON sch_acctentry.FK_PayrollData=sch_payrolldata.PK_Index " +
				"LEFT JOIN acct_prbatches ON sch_payrolldata.FK_Batch=acct_prbatches.PK_Index " +
				"LEFT JOIN sch_actualshifts ON sch_acctentry.FK_ActualShifts=sch_actualshifts.PK_Index " +
				"LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index " +
				"LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
				"LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index " +
				"LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
				"LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
				"WHERE acct_prbatches.FK_Divisions=@FK_Divisions " +
				"  AND sch_acctentry.FK_ActualShifts IS NOT NULL " +		// cant process payroll not tied to a shift 
				"AND FK_Payroll IN " + payrollset + " " +
				"ORDER BY SiteName, ContractName, ClientName";

			for(int x=0; x < divisionkeys.Length; x++)
			{
				siteaccum.Clear();
				contractaccum.Clear();
				clientaccum.Clear();

				ui.ShowMessage("Gathering data for Overtime Analsyis: " + divisionkeys[x]);

				q.Reset(query);
				q.AddInputParameter("@FK_Divisions", divisionkeys[x]);
				table = q.Run();

				TriggerResult result = new TriggerResult {
					Columns = resultcolumns,
					Division = divisionkeys[x]
				};
				results[x] = result;

				if(criteria == null)
				{
					result.EventDetails = "This report is for sites paid under the " + divisions[x] + 
						" division for the period " + startdate.ToShortDateString() + 
						" - " + enddate.ToShortDateString() + ".";
				}
				else
				{
					result.EventDetails = "This report is for sites paid under the " + divisions[x] + 
						" division but only including employees who meet the criteria '" + criteria.Name + "'" +
						" for the period " + startdate.ToShortDateString() + 
						" - " + enddate.ToShortDateString() + ".";
				}

				result.EventName = "Overtime Analysis Report";
				result.Sections = new List<TriggerResultSection>();

				ui.StartTask("Processing data for Overtime Analysis Report  [" + divisions[x] + "]");
				int rowindex = 0;

				foreach(DataRow row in table.Rows)
				{
					// Progress is reported before rowindex grows, so it runs from 0 up to (n-1)/n
					// for n rows.
					ui.UpdateTask(((double)rowindex) / ((double)table.Rows.Count));
					rowindex++;

					if(criteria != null)
					{
						// The criteria is evaluated on every entry row, so an employee with many
						// entries is evaluated once per entry.
						PrimaryKey emppk = new PrimaryKey(row,"FK_Employees");
						log.Reset();
						if(!criteria.Evaluate(mConnMgr, emppk, log))
						{
							continue;
						}
					}

					// Rate and Hours are unboxed as float before converting to decimal, so these
					// columns must hold single-precision values. Wages are rate times hours, e.g.
					// 15.5 x 8 = 124.
					decimal drate = (decimal)(float)(row["Rate"]);
					decimal hours = (decimal)(float)(row["Hours"]);
					decimal wages = drate * hours;

					bool isot = false;
					// Only payroll and overtime entries and their corrections count. Any other
					// type hits continue, which here moves the enclosing foreach to the next row.
					switch((Payroll.EAcctEntryType)((int)(row["Type"])))
					{
						case Payroll.EAcctEntryType.eOvertime:
						case Payroll.EAcctEntryType.eOvertimeCorrection:
							isot = true;
							break;
						case Payroll.EAcctEntryType.ePayroll:
						case Payroll.EAcctEntryType.ePayrollCorrection:
							isot = false;
							break;
						default:
							continue;
					}

					// One entry can add to all three levels. Negative hours or wages reduce the
					// totals they reach.
					if(!row.IsNull("SiteKey"))
					{
						DoAccum(siteaccum, new PrimaryKey(row,"SiteKey"), isot, hours, wages, row["SiteName"] as string);
					}

					if(!row.IsNull("ContractKey"))
					{
						DoAccum(contractaccum, new PrimaryKey(row,"ContractKey"), isot, hours, wages, row["ContractName"] as string);
					}

					if(!row.IsNull("ClientKey"))
					{
						DoAccum(clientaccum, new PrimaryKey(row, "ClientKey"), isot, hours, wages, row["ClientName"] as string);
					}
				}

				ui.StopTask();

				// Site
				ui.ShowMessage("Preparing Site Overtime Analysis Report for " + divisionkeys[x]);

				// The site, contract and client sections share this column layout. Each has one
				// row per accumulated key and an empty last field that serves as the actions
				// column.
				TriggerResultSection section = new TriggerResultSection {
					Columns = [ "Name", "Regular Hours", "Regular Wages", "OT Hours", "OT Wages", "%", "Action" ],
					Rows = new List<TriggerResultRow>(siteaccum.Count)
				};
				result.Sections.Add(section);
				section.SectionName = "Analysis By Site";

				foreach(OTAccum acc in siteaccum)
				{
					TriggerResultRow row = new TriggerResultRow();
					section.Rows.Add(row);

					row.Key = acc.Key;
					row.KeyOwner = PrimaryKey.EOwner.eSite;
					// The percent column is overtime hours over regular hours, formatted with P2.
					// For example, 10 OT hours on 80 regular hours gives 0.125, shown as 12.50
					// percent in the current culture. Zero regular hours shows zero percent
					// instead of dividing by zero.
					row.Fields = [ 
						acc.Name,
		            	acc.RegHours.ToString("F2"),
						acc.RegWages.ToString("C2"),
						acc.OTHours.ToString("F2"),
						acc.OTWages.ToString("C2"),
						(acc.RegHours == 0M)? 0M.ToString("P2") : (acc.OTHours / acc.RegHours).ToString("P2"),
						""
					];
					// Points the actions column at the trailing empty field.
					row.ActionsField = row.Fields.Length - 1;
				}

				// Contract
				ui.ShowMessage("Preparing Contract Overtime Analysis Report for " + divisionkeys[x]);

				// Same layout as the site section, but keyed to contracts.
				section = new TriggerResultSection {
					Columns = [ "Name", "Regular Hours", "Regular Wages", "OT Hours", "OT Wages", "%", "Action" ],
					Rows = new List<TriggerResultRow>(contractaccum.Count)
				};
				result.Sections.Add(section);
				section.SectionName = "Analysis By Contract";

				foreach(OTAccum acc in contractaccum)
				{
					TriggerResultRow row = new TriggerResultRow();
					section.Rows.Add(row);

					row.Key = acc.Key;
					row.KeyOwner = PrimaryKey.EOwner.eContract;
					row.Fields = [ 
						acc.Name,
						acc.RegHours.ToString("F2"),
						acc.RegWages.ToString("C2"),
						acc.OTHours.ToString("F2"),
						acc.OTWages.ToString("C2"),
						(acc.RegHours == 0M)? 0M.ToString("P2") : (acc.OTHours / acc.RegHours).ToString("P2"),
						""
					];
					row.ActionsField = row.Fields.Length - 1;
				}

				// Client
				ui.ShowMessage("Preparing Client Overtime Analysis Report for " + divisionkeys[x]);

				// Same layout again, keyed to clients.
				section = new TriggerResultSection {
					Columns = [ "Name", "Regular Hours", "Regular Wages", "OT Hours", "OT Wages", "%", "Action" ],
					Rows = new List<TriggerResultRow>(clientaccum.Count)
				};
				result.Sections.Add(section);
				section.SectionName = "Analysis By Client";

				foreach(OTAccum acc in clientaccum)
				{
					TriggerResultRow row = new TriggerResultRow();
					section.Rows.Add(row);

					row.Key = acc.Key;
					row.KeyOwner = PrimaryKey.EOwner.eClient;
					row.Fields = [ 
						acc.Name,
						acc.RegHours.ToString("F2"),
						acc.RegWages.ToString("C2"),
						acc.OTHours.ToString("F2"),
						acc.OTWages.ToString("C2"),
						(acc.RegHours == 0M)? 0M.ToString("P2") : (acc.OTHours / acc.RegHours).ToString("P2"),
						""
					];
					row.ActionsField = row.Fields.Length - 1;
				}
			}
			// The shared Query is closed once, after every division has run.
			q.Close();

			return results;
		}

		/// <summary>
		/// Adds hours and wages to the entry in list whose Key matches key, using PrimaryKey's ==
		/// operator in a linear scan. On first sight of a key it creates the entry with the given
		/// name, so the list keeps first-appearance order. Names passed for a key already in the
		/// list are ignored.
		/// </summary>
		private void DoAccum(List<OTAccum> list, PrimaryKey key, bool isot, decimal hours, decimal wages, string name)
		{
			OTAccum acc = null;
	
			foreach(OTAccum a in list)
			{
				if(a.Key == key) { acc = a; break; }
			}

			if(acc == null)
			{
				acc = new OTAccum();
				acc.Key = key;
				acc.Name = name;
				list.Add(acc);
			}

			// isot decides which pair of totals grows, overtime or regular.
			if(isot) { acc.OTHours += hours; acc.OTWages += wages; }
			else { acc.RegHours += hours; acc.RegWages += wages; }
		}
		#endregion

		#region Bug Events

		/// <summary>
		/// Runs before trigger processing for bug report events. Only assignment and unassignment
		/// send an email, and every path that returns gives true.
		/// </summary>
		private bool PreProcessBugReportEvent(IUserInterface ui, Event e, Logger logger)
		{
			EBugReportEvents bre = (EBugReportEvents)(e.EventCode);

			switch(bre)
			{
				case EBugReportEvents.eBugAssigned:
				case EBugReportEvents.eBugUnassigned:
					SendBugAssignmentNotification(ui, e, logger);
					break;
			}

			return true;
		}

		/// <summary>
		/// Emails every user matched by the event's foreign key, provided that key is set and owned
		/// by a user. The bug row supplies the subject's bug number and the description placed in
		/// the HTML body.
		/// </summary>
		private void SendBugAssignmentNotification(IUserInterface ui, Event e, Logger logger)
		{
			string msg = EventMessage((EBugReportEvents)(e.EventCode));
			logger.Debug("Sending bug assignment notification: " + msg);
			ui.ShowMessage("Sending bug assignment notification: " + msg);

			// An event that does not point at a user has no recipient, so nothing is queried or
			// sent.
			if(e.ForeignOwner != PrimaryKey.EOwner.eUser || e.ForeignKey == null)
			{
				return;
			}

			// PrimaryKey.WhereClause supplies the key condition, and AddWhereParms binds the owner
			// key's values to it.
			string query = "SELECT Priority, Severity, Status, ReportedBy, Descr, BugNum FROM bugreports WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, query, "bugreports", false);
			e.OwnerKey.AddWhereParms(q);
			DataTable table = q.Run();
			q.Close();

			// Exactly one bug row is required; zero or several rows log an error and stop.
			if(table.Rows.Count != 1)
			{
				logger.Error("Could not process bug report " + e.OwnerKey.Index + ": count=" + table.Rows.Count);
				ui.ShowMessage("Error PreProcessing event");
				return;
			}

			DataRow row = table.Rows[0];

			System.Net.Mail.MailMessage message = null;

			string sender = EmailManager.Sender(mConnMgr);
			string subject = null;

			EBugReportEvents bre = (EBugReportEvents)(e.EventCode);
			// Any event code other than the two assignment codes returns here without building a
			// message.
			switch(bre)
			{
				case EBugReportEvents.eBugAssigned:
					subject = "Assigned Bug #" + (row["BugNum"] as string);
					break;

				case EBugReportEvents.eBugUnassigned:
					subject = "Unassigned Bug #" + (row["BugNum"] as string);
					break;

				default:
					return;
			}

			// The description is HTML-encoded because it is placed inside a body sent as HTML.
			string body = "<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Transitional//EN' 'http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd'><html xmlns='http://www.w3.org/1999/xhtml' ><head>" +
				"    <title>Bug Report Assignment</title></head><body>" +
				"    <form id='headerimage' action=''>" +
				"        <table cellpadding='0' cellspacing='0' background='https://portal.example/images/hback.gif' style='width: 100%; height: 100px'>" +
				"            <tr>" +
				"                <td width='100'> <img src='https://portal.example/images/hleft.gif' width='411px' alt='' style='height:100px' />  </td>" +
				"                <td width='90%'> </td>" +
				"            </tr>" +
				"        </table>" +
				"    </form><p>A bug assignment has changed.  Please review the Bug Report in HQ.</p><p>" + System.Net.WebUtility.HtmlEncode(row["Descr"] as string) + "</p></body></html>";

			query = "SELECT Email FROM users WHERE " + PrimaryKey.WhereClause;
			q = new Query(mConnMgr, query, "users", false);
			e.ForeignKey.AddWhereParms(q);
			table = q.Run();
			q.Close();

			// The first non-null address creates the message and later ones join its To list. If
			// no address is found, message stays null and only an error is logged.
			foreach(DataRow userrow in table.Rows)
			{
				string e2 = userrow["Email"] as string;
				if(e2 != null)
				{
					if(message == null)
					{
						message = new System.Net.Mail.MailMessage(sender, e2, subject, body);
						message.IsBodyHtml = true;
					}
					else
					{
						message.To.Add(e2);
					}
				}
			}

			// Send failures are caught and logged, so this method does not throw on a mail error.
			try
			{
				if(message != null)
				{
					EmailManager.Send(mConnMgr, logger, message, EmailManager.EMsgPriority.eNormal, false);
				}
				else
				{
					logger.Error("No message generated for bug report");
				}
			}
			catch(Exception err)
			{
				logger.Error(err, "Error Sending " + subject);
			}

			logger.StopSection();
		}

		/// <summary>
		/// Builds one result row for a bug report event. The row holds number, description,
		/// priority and severity, status, reporter name and comments. It is produced only after the
		/// record lookup, the optional criteria check and the trigger conditions all pass; any
		/// failure returns null.
		/// </summary>
		private TriggerResult ProcessBugReportEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
		{
			string sdesc = EventMessage((EBugReportEvents)(e.EventCode));
			logger.Debug("Processing Bug Report Event: " + sdesc);
			ui.ShowMessage("Processing Bug Report Event: " + sdesc);

			string query = "SELECT Priority, Severity, Status, AssignedTo, ReportedBy, Descr, BugNum" + 
				", users.FullName FROM bugreports LEFT JOIN users ON bugreports.ReportedBy=users.PK_Index" +
				" WHERE bugreports." + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, query, "bugreports", false);
			e.OwnerKey.AddWhereParms(q);
			DataTable table = q.Run();
			q.Close();

			if(table.Rows.Count != 1)
			{
				logger.Error("Could not process bug report " + e.OwnerKey.Index + ": count=" + table.Rows.Count);
				ui.ShowMessage("Error Processing event");
				return null;
			}

			DataRow row = table.Rows[0];

			#region Check criteria

			if(trigger.CriteriaKey != null)
			{
				ui.ShowMessage("Checking Criteria");

				PrimaryKey empkey = null;

				// The reporter key stays null when ReportedBy is null, and the criteria is still
				// evaluated with that null key.
				if(!row.IsNull("ReportedBy")) 
				{ 
					empkey = new PrimaryKey(row,"ReportedBy"); 
				}

				// A debug-level log is kept so that a failed evaluation can be written to the
				// logger below.
				EvalLog log = new EvalLog(EvalLog.ELogType.eDebug);
				Criteria criteria = new Criteria(mConnMgr, trigger.CriteriaKey);

				bool pass = criteria.Evaluate(mConnMgr, empkey, log);

				ui.ClearMessage();

				if(!pass)
				{
					logger.Debug("Criteria Failed: " + log.Data);
					return null;
				}
			}

			#endregion

			#region Check conditions

			// Gets the event code, owner key, both trigger conditions and the event's foreign key.
			// A false result ends processing with null.
			if(!TriggerConditions.MeetsConditions(mConnMgr, 
				(EBugReportEvents)(e.EventCode),
				e.OwnerKey, 
				trigger.Cond1Key, trigger.Cond1Owner, 
				trigger.Cond2Key, trigger.Cond2Owner, 
				e.ForeignKey, e.ForeignOwner))

			{
				ui.ClearMessage();
				logger.Debug("Conditions test failed");
				return null;
			}

			#endregion

			#region Process event

			string[] resultcolumns = [ 	"Number", "Descr", "Pri/Sev", "Status", "Reported By", "Comments", "Actions"	];
			string[] resultfields = null;

			string overridedesc = null;
			PrimaryKey divisionkey = null;
			PrimaryKey[] divisionkeys = null;

			// Priority, Severity and Status are stored as ints and cast to their enums. The
			// priority and severity names are joined with a space for the Pri/Sev column.
			EPriority pri = (EPriority)((int)(row["Priority"]));
			ESeverity sev = (ESeverity)((int)(row["Severity"]));
			string spandc = string.Format("{0} {1}", Priority(pri), Severity(sev));
			string status = Status((EStatus)((int)(row["Status"])));

			// overridedesc and both division values are null at this point, so EventDetails,
			// Division and Divisions are left null.
			TriggerResult result = new TriggerResult {
				EventName = sdesc,
				EventDetails = overridedesc,
				Division = divisionkey,
				Divisions = divisionkeys,
				Row = new TriggerResultRow()
			};
			result.Row.Key = e.OwnerKey;
			result.Row.KeyOwner = e.Owner;

			result.Columns = resultcolumns;

			if(resultfields == null)
			{
				// Fields line up one-to-one with resultcolumns, and the final empty string is the
				// actions field.
				result.Row.Fields = [ row["BugNum"] as string, row["Descr"] as string,
					spandc, status, row["FullName"] as string, e.Comments, ""];
			}
			else
			{
				result.Row.Fields = resultfields;
			}

			result.Row.ActionsField = result.Row.Fields.Length-1;

			#endregion

			ui.ClearMessage();
			logger.Debug("Completed processing event");

			return result;
		}

		/// <summary>
		/// Follows the bug report flow for bug projects but has no criteria check. It loads the
		/// project name by owner key, requires exactly one row, tests the trigger conditions, and
		/// returns a Name and Actions row, or null on any failure.
		/// </summary>
		private TriggerResult ProcessBugProjectEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
		{
			string sdesc = EventMessage((EBugProjectEvents)(e.EventCode));
			logger.Debug("Processing Bug Project Event: " + sdesc);
			ui.ShowMessage("Processing Bug Project Event: " + sdesc);

			string query = "SELECT Name FROM bugprojects WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, query, "bugreports", false);
			e.OwnerKey.AddWhereParms(q);
			DataTable table = q.Run();
			q.Close();

			if(table.Rows.Count != 1)
			{
				logger.Error("Could not process bug project " + e.OwnerKey.Index + ": count=" + table.Rows.Count);
				ui.ShowMessage("Error Processing event");
				return null;
			}

			DataRow row = table.Rows[0];
			#region Check conditions
			if(!TriggerConditions.MeetsConditions(mConnMgr, 
				(EBugProjectEvents)(e.EventCode),
				e.OwnerKey, 
				trigger.Cond1Key, trigger.Cond1Owner, 
				trigger.Cond2Key, trigger.Cond2Owner, 
				e.ForeignKey, e.ForeignOwner))
			{
				ui.ClearMessage();
				logger.Debug("Conditions test failed");
				return null;
			}
			#endregion

			#region Process event
			string[] resultcolumns = [ 	"Name", "Actions"	];
			string[] resultfields = null;

			string overridedesc = null;
			PrimaryKey divisionkey = null;
			PrimaryKey[] divisionkeys = null;

			TriggerResult result = new TriggerResult {
				EventName = sdesc,
				EventDetails = overridedesc,
				Division = divisionkey,
				Divisions = divisionkeys,
				Row = new TriggerResultRow()
			};
			result.Row.Key = e.OwnerKey;
			result.Row.KeyOwner = e.Owner;

			result.Columns = resultcolumns;

			if(resultfields == null)
			{
				// The empty second field is the actions column that ActionsField indexes.
				result.Row.Fields = [ row["Name"] as string, ""];
			}
			else
			{
				result.Row.Fields = resultfields;
			}

			result.Row.ActionsField = result.Row.Fields.Length-1;

			#endregion

			ui.ClearMessage();
			logger.Debug("Completed processing event");

			return result;
		}

		/// <summary>
		/// Mirrors the bug project method for bug modules. It reads the module name and returns a
		/// single Name and Actions row, or null when the lookup or the trigger conditions fail.
		/// </summary>
		private TriggerResult ProcessBugModuleEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
		{
			string sdesc = EventMessage((EBugModuleEvents)(e.EventCode));
			logger.Debug("Processing Bug Module Event: " + sdesc);
			ui.ShowMessage("Processing Bug Module Event: " + sdesc);

			string query = "SELECT Name FROM bugmodules WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, query, "bugreports", false);
			e.OwnerKey.AddWhereParms(q);
			DataTable table = q.Run();
			q.Close();

			if(table.Rows.Count != 1)
			{
				logger.Error("Could not process bug module " + e.OwnerKey.Index + ": count=" + table.Rows.Count);
				ui.ShowMessage("Error Processing event");
				return null;
			}

			DataRow row = table.Rows[0];
			#region Check conditions
			if(!TriggerConditions.MeetsConditions(mConnMgr, 
				(EBugModuleEvents)(e.EventCode),
				e.OwnerKey, 
				trigger.Cond1Key, trigger.Cond1Owner, 
				trigger.Cond2Key, trigger.Cond2Owner, 
				e.ForeignKey, e.ForeignOwner))
			{
				ui.ClearMessage();
				logger.Debug("Conditions test failed");
				return null;
			}
			#endregion

			#region Process event
			string[] resultcolumns = [ 	"Name", "Actions"	];
			string[] resultfields = null;

			string overridedesc = null;
			PrimaryKey divisionkey = null;
			PrimaryKey[] divisionkeys = null;

			TriggerResult result = new TriggerResult {
				EventName = sdesc,
				EventDetails = overridedesc,
				Division = divisionkey,
				Divisions = divisionkeys,
				Row = new TriggerResultRow()
			};
			result.Row.Key = e.OwnerKey;
			result.Row.KeyOwner = e.Owner;

			result.Columns = resultcolumns;

			if(resultfields == null)
			{
				// The empty second field is the actions column, matching the bug project result.
				result.Row.Fields = [ row["Name"] as string, ""];
			}
			else
			{
				result.Row.Fields = resultfields;
			}

			result.Row.ActionsField = result.Row.Fields.Length-1;

			#endregion

			ui.ClearMessage();
			logger.Debug("Completed processing event");

			return result;
		}
		#endregion
	}
}
