/*
 * Runs scheduled trigger jobs that read the database, change rows and return report tables as
 * TriggerResult arrays, where a null entry or a null array means there is nothing to report for
 * that slot. Old applicant records are expired per division, optionally filtered by a criteria,
 * and each change is saved as an employee event. QC emails are built from stored text or HTML
 * templates by placeholder substitution, with a qc_results row inserted first so its key can go
 * into the message, and the entry's next send date is then moved forward. New hires are matched to
 * division configurations, written as fixed-width records into one in-memory stream per
 * configuration, attached to that section's report, and then flagged as processed. Two small
 * helpers load license types into a list and look one up by key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Mail;
using System.IO;
using System.Windows.Forms;
using System.Text;
using Devart.Data.MySql;
using HQ.CriteriaSys;
using System.Security.Cryptography;

namespace HQ.ActionSys
{
	public partial class ActionProcessor : IDisposable
	{
		/// <summary>
		/// Returns one slot per division, in the order GetDivisions gives them; a slot stays null
		/// when the division had no candidate rows, while a division whose candidates all fail the
		/// criteria still gets a result with an empty Rows list. The Query and NonQuery objects are
		/// created once and Reset on every pass so one command of each kind serves all divisions.
		/// </summary>
		private ActionProcessor.TriggerResult[] ProcessExpiredApplicants(IUserInterface ui, Event e, ActionProcessor.TriggerData trigger, HQ.App.Logger logger)
		{
			ui.ShowMessage("Checking for expired applications");
			logger.Log("Checking for expired applications", null);
			logger.StartSection();
			// Filled by GetDivisions in step with the returned keys; index i in both arrays refers
			// to the same division.
			string[] divisionNames = null;
			PrimaryKey[] divisions = this.GetDivisions(out divisionNames);
			ActionProcessor.TriggerResult[] results = new ActionProcessor.TriggerResult[divisions.Length];
			string[] columns = new string[]
			{
				"Employee ID",
				"Employee",
				"App Date",
				"Actions"
			};
			// The default cutoff is 90 days before today, so with today at 10 June an application
			// must be dated before 12 March to qualify.
			DateTime expireDate = DateTime.Today.AddDays(-90.0);
			// Option 0 of this trigger, if set, replaces the 90-day default; the value is unboxed
			// as decimal and then truncated to int, so an option of 30.7 gives a cutoff 30 days
			// back.
			object triggerOptionValue = TriggerConditions.GetTriggerOptionValue(TriggerConditions.GetTriggerOptions(this.mConnMgr, e.Owner, e.EventCode, trigger.Category, trigger.Key, true), 0);
			if (triggerOptionValue != null)
			{
				expireDate = DateTime.Today.AddDays((double)(-1 * (int)((decimal)triggerOptionValue)));
			}
			Criteria reportCriteria = null;
			EvalLog evalLog = null;
			// With no criteria key, every candidate row returned by the query is expired; evalLog
			// is only created when a criteria is there to use it.
			if (trigger.CriteriaKey != null)
			{
				reportCriteria = new Criteria(this.mConnMgr, trigger.CriteriaKey);
				evalLog = new EvalLog(EvalLog.ELogType.eNone);
			}
			// Both AppDate and PK_Modified must be older than the cutoff, so a record edited after
			// the cutoff is left alone even when its application date is old.
			string selectSql = "SELECT PK_Index, EmployeeID, LastName, FirstName, MiddleName, AppDate FROM employees WHERE Status<@Status AND Classification=@Classification   AND AppDate<@ExpDate AND PK_Modified<@ExpDate   AND FK_Divisions=@FK_Divisions";
			Query query = new Query(this.mConnMgr, selectSql, "employees", false);
			string updateSql = "UPDATE employees SET Status=@Status WHERE " + PrimaryKey.WhereClause;
			NonQuery nonQuery = new NonQuery(this.mConnMgr);
			for (int i = 0; i < divisions.Length; i++)
			{
				string reportName = "Expired Applications (" + expireDate.ToShortDateString() + ")";
				// Reset clears the previous division's parameters before the four inputs are added
				// again for this division.
				query.Reset(selectSql);
				query.AddInputParameter("@FK_Divisions", divisions[i]);
				query.AddInputParameter("@Status", 250);
				query.AddInputParameter("@Classification", 100);
				query.AddInputParameter("@ExpDate", expireDate);
				DataTable dataTable = query.Run();
				logger.Log("Found " + dataTable.Rows.Count.ToString() + " candidate applications for " + divisionNames[i], null);
				// An empty division leaves results[i] null, and no progress task is started for
				// it.
				if (dataTable.Rows.Count != 0)
				{
					ActionProcessor.TriggerResult triggerResult = new ActionProcessor.TriggerResult();
					results[i] = triggerResult;
					triggerResult.Columns = columns;
					triggerResult.Division = divisions[i];
					if (reportCriteria == null)
					{
						triggerResult.EventDetails = "This report is for people assigned to the " + divisionNames[i] + " division.";
					}
					else
					{
						triggerResult.EventDetails = "This report is for people assigned to the " + divisionNames[i] + " division who meet the criteria '" + reportCriteria.Name + "'.";
					}
					triggerResult.EventName = reportName;
					triggerResult.Rows = new List<ActionProcessor.TriggerResultRow>(dataTable.Rows.Count);
					ui.StartTask("Processing data for " + reportName + "  [" + divisionNames[i] + "]", false);
					int rowIndex = 0;
					foreach (DataRow dataRow in dataTable.Rows)
					{
						// Progress is reported before the increment, so with 4 rows the task shows
						// 0, 0.25, 0.5 and 0.75 and never reaches 1 before StopTask.
						ui.UpdateTask((double)((double)rowIndex / (double)dataTable.Rows.Count));
						rowIndex++;
						PrimaryKey primaryKey = new PrimaryKey(dataRow, PrimaryKey.EOwner.eUnknown);
						// The log is reset for every row so one row's evaluation entries do not
						// carry into the next.
						if (reportCriteria != null)
						{
							evalLog.Reset();
							if (!reportCriteria.Evaluate(this.mConnMgr, primaryKey, evalLog, null))
							{
								continue;
							}
						}
						// The status update runs before the event is saved, so the event history
						// only gains an entry for a row whose status was written.
						nonQuery.Reset(updateSql);
						nonQuery.AddInputParameter("@Status", 260);
						nonQuery.AddInputParameter("@PK_Index", primaryKey);
						nonQuery.Run();
						// Records the expiry against the employee key so it appears in that
						// person's event history with a fixed comment.
						new Event(Employee.EEvents.eAppExpired, primaryKey)
						{
							Comments = "Auto-expired due to age or non-use of application"
						}.Save(this.mConnMgr);
						logger.Log(string.Format("Expired {0} {1}", dataRow["FirstName"], dataRow["LastName"]), null);
						ActionProcessor.TriggerResultRow triggerResultRow = new ActionProcessor.TriggerResultRow();
						triggerResult.Rows.Add(triggerResultRow);
						triggerResultRow.Key = primaryKey;
						triggerResultRow.KeyOwner = PrimaryKey.EOwner.eEmployee;
						triggerResultRow.Fields = new string[]
						{
							dataRow["EmployeeID"] as string,
							string.Format("{0}, {1} {2}", dataRow["LastName"], dataRow["FirstName"], dataRow["MiddleName"]),
							dataRow.IsNull("AppDate") ? "unknown" : ((DateTime)dataRow["AppDate"]).ToShortDateString(),
							""
						};
						// The last, empty field holds the Actions column, and AddAction fills it
						// through this index.
						triggerResultRow.ActionsField = triggerResultRow.Fields.Length - 1;
						triggerResultRow.AddAction("Marked application as expired");
					}
					ui.StopTask();
				}
			}
			query.Close();
			nonQuery.Close();
			ui.ClearMessage();
			logger.StopSection();
			return results;
		}

		/// <summary>
		/// Returns null when no entry is due; otherwise it returns one result with no division,
		/// holding a row for every email that was actually sent.
		/// </summary>
		protected ActionProcessor.TriggerResult[] ProcessQCEmailer(IUserInterface ui, Event e, ActionProcessor.TriggerData trigger, HQ.App.Logger logger)
		{
			ui.ShowMessage("Processing QC Emails");
			// The client name can come from three routes: the contact's own client, the client of
			// the contact's contract, or the client of the contract behind the contact's site. The
			// OR block keeps a row only if at least one route reaches a client with the required
			// status, and for the two contract routes the contract and site status limits must
			// hold as well.
			string selectSql = "SELECT emails.Address, emails.PK_Index AS EmailKey,contacts.FName, contacts.LName, contacts.Title,clients.Name AS ClientName, ConClient.Name AS ConClientName, SiteClient.Name AS SiteClientName,qc_entry.CustomText,qc_entry.PK_Index AS QCEntryKey,qc_types.TextFile, qc_types.HTMLFile, qc_types.OtherText,qc_types.FromEmail, qc_types.Subject, qc_types.Descr, qc_types.PK_Index AS QCTypesKey,qc_types.Frequency, qc_types.FreqType FROM qc_entry INNER JOIN emails ON qc_entry.FK_Emails=emails.PK_Index INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index INNER JOIN qc_types ON qc_entry.FK_QCTypes=qc_types.PK_Index LEFT JOIN clients ON contacts.FK_Clients=clients.PK_Index LEFT JOIN contracts ON contacts.FK_Contracts=contracts.PK_Index LEFT JOIN clients AS ConClient ON contracts.FK_Clients=ConClient.PK_Index LEFT JOIN sites ON contacts.FK_Sites=sites.PK_Index LEFT JOIN contracts AS SiteContract ON sites.FK_Contracts=SiteContract.PK_Index LEFT JOIN clients AS SiteClient ON SiteContract.FK_Clients=SiteClient.PK_Index WHERE qc_types.Active=@Active AND qc_entry.NextSend<=@Today AND contacts.Active=@ContactActive AND (   (clients.PK_Index IS NOT NULL AND clients.Status=@ClientActive)   OR (ConClient.PK_Index IS NOT NULL AND ConClient.Status=@ClientActive AND contracts.Status<@ContractActive)   OR (SiteClient.PK_Index IS NOT NULL AND SiteClient.Status=@ClientActive AND SiteContract.Status<@ContractActive AND sites.Status=@SiteStatus))";
			Query query = new Query(this.mConnMgr, selectSql, "qc_entry", false);
			query.AddInputParameter("@Active", true);
			query.AddInputParameter("@ClientActive", 200);
			query.AddInputParameter("@ContractActive", 2);
			query.AddInputParameter("@SiteStatus", 1);
			query.AddInputParameter("@ContactActive", true);
			// NextSend is compared with the current UTC time, which matches the UTC values written
			// back to NextSend further down.
			query.AddInputParameter("@Today", DateTime.UtcNow);
			DataTable dataTable = query.Run();
			query.Close();
			// Checked after the command is closed, so nothing is left open on the early return.
			if (dataTable.Rows.Count == 0)
			{
				return null;
			}
			ActionProcessor.TriggerResult[] results = new ActionProcessor.TriggerResult[]
			{
				new ActionProcessor.TriggerResult()
			};
			ActionProcessor.TriggerResult triggerResult = results[0];
			triggerResult.Columns = new string[]
			{
				"Client",
				"Contact",
				"Questionnaire",
				"Address"
			};
			triggerResult.Division = null;
			triggerResult.EventDetails = "This report lists the QCEmails that have been sent.";
			triggerResult.EventName = "QCEmailer Report";
			triggerResult.Rows = new List<ActionProcessor.TriggerResultRow>(dataTable.Rows.Count);
			// A single ASCII decoder is shared by both template files of every row.
			System.Text.Decoder decoder = System.Text.Encoding.ASCII.GetDecoder();
			string insertSql = "INSERT INTO qc_results SET FK_Emails=@FK_Emails, FK_QCTypes=@FK_QCTypes, DateSent=@DateSent";
			NonQuery insertQuery = new NonQuery(this.mConnMgr, insertSql);
			string updateSql = "UPDATE qc_entry SET NextSend=@NextSend WHERE " + PrimaryKey.WhereClause;
			NonQuery updateQuery = new NonQuery(this.mConnMgr);
			foreach (DataRow dataRow in dataTable.Rows)
			{
				PrimaryKey emailKey = new PrimaryKey(dataRow, "EmailKey", PrimaryKey.EOwner.eUnknown);
				PrimaryKey qcTypeKey = new PrimaryKey(dataRow, "QCTypesKey", PrimaryKey.EOwner.eUnknown);
				insertQuery.Reset(insertSql);
				insertQuery.AddInputParameter("@FK_Emails", emailKey);
				insertQuery.AddInputParameter("@FK_QCTypes", qcTypeKey);
				insertQuery.AddInputParameter("@DateSent", DateTime.UtcNow);
				// The qc_results row is inserted before the mail is built because its new key is
				// substituted into the template.
				PrimaryKey resultKey = insertQuery.Run("qc_results");
				string firstName = dataRow["FName"] as string;
				if (firstName == null)
				{
					firstName = "";
				}
				string lastName = dataRow["LName"] as string;
				if (lastName == null)
				{
					lastName = "";
				}
				string title = dataRow["Title"] as string;
				if (title == null)
				{
					title = "";
				}
				string clientName = dataRow["ClientName"] as string;
				string address = dataRow["Address"] as string;
				string customText = dataRow["CustomText"] as string;
				if (customText == null)
				{
					customText = "";
				}
				string otherText = dataRow["OtherText"] as string;
				if (otherText == null)
				{
					otherText = "";
				}
				string description = dataRow["Descr"] as string;
				if (description == null)
				{
					description = "<unknown>";
				}
				string fromEmail = dataRow["FromEmail"] as string;
				if (fromEmail == null)
				{
					fromEmail = "qc@quality-mail.example";
				}
				string subject = dataRow["Subject"] as string;
				if (subject == null)
				{
					subject = "Quality Control Questionnaire";
				}
				string textBody = null;
				string htmlBody = null;
				// Falls back in the same order as the SQL routes: the direct client first, then
				// the contract's client, then the site contract's client, and finally an empty
				// string.
				if (clientName == null)
				{
					clientName = (dataRow["ConClientName"] as string);
				}
				if (clientName == null)
				{
					clientName = (dataRow["SiteClientName"] as string);
				}
				if (clientName == null)
				{
					clientName = "";
				}
				int freqType = (int)dataRow["FreqType"];
				int frequency = (int)dataRow["Frequency"];
				// The reported period ends yesterday and reaches back by Frequency units of the
				// chosen type; with FreqType 1 and Frequency 2, a run on 15 March covers 28
				// February to 14 March. Any other FreqType leaves the start equal to the end.
				DateTime periodEnd = DateTime.Today.AddDays(-1.0);
				DateTime periodStart = periodEnd;
				switch (freqType)
				{
				case 0:
					periodStart = periodEnd.AddDays((double)(-1 * frequency));
					break;
				case 1:
					periodStart = periodEnd.AddDays((double)(-7 * frequency));
					break;
				case 2:
					periodStart = periodEnd.AddMonths(-frequency);
					break;
				}
				// Placeholder tokens paired with their values; a value left null here, such as a
				// missing Address, makes Replace remove that token from the text.
				string[,] replacements = new string[,]
				{
					{
						"{VALMEMEX_KEY}",
						resultKey.Index.ToString()
					},
					{
						"{VALMEMEX_FROM}",
						fromEmail
					},
					{
						"{VALMEMEX_SUBJECT}",
						subject
					},
					{
						"{VALMEMEX_PERIOD}",
						periodStart.ToShortDateString() + " - " + periodEnd.ToShortDateString()
					},
					{
						"{VALMEMEX_PERIOD_START}",
						periodStart.ToShortDateString()
					},
					{
						"{VALMEMEX_PERIOD_END}",
						periodEnd.ToShortDateString()
					},
					{
						"{VALMEMEX_FNAME}",
						firstName
					},
					{
						"{VALMEMEX_LNAME}",
						lastName
					},
					{
						"{VALMEMEX_TITLE}",
						title
					},
					{
						"{VALMEMEX_COMPANY}",
						clientName
					},
					{
						"{VALMEMEX_CLIENT}",
						clientName
					},
					{
						"{VALMEMEX_ADDRESS}",
						address
					},
					{
						"{VALMEMEX_OTHERTEXT}",
						otherText
					},
					{
						"{VALMEMEX_CUSTOMTEXT}",
						customText
					},
					{
						"{VALMEMEX_TODAY_SHORT}",
						DateTime.Today.ToShortDateString()
					},
					{
						"{VALMEMEX_TODAY_LONG}",
						DateTime.Today.ToLongDateString()
					}
				};
				// Template files are stored as bytes and decoded as ASCII, with one char per byte,
				// before tokens are replaced.
				byte[] fileData = dataRow["TextFile"] as byte[];
				if (fileData != null)
				{
					char[] textChars = new char[fileData.Length];
					decoder.GetChars(fileData, 0, fileData.Length, textChars, 0);
					string body = new string(textChars);
					// Length on a two-dimensional array counts every cell, so dividing by 2 gives
					// the number of token pairs, here 16.
					for (int i = 0; i < replacements.Length / 2; i++)
					{
						body = body.Replace(replacements[i, 0], replacements[i, 1]);
					}
					textBody = body;
				}
				fileData = (dataRow["HTMLFile"] as byte[]);
				if (fileData != null)
				{
					char[] htmlChars = new char[fileData.Length];
					decoder.GetChars(fileData, 0, fileData.Length, htmlChars, 0);
					string body = new string(htmlChars);
					for (int j = 0; j < replacements.Length / 2; j++)
					{
						body = body.Replace(replacements[j, 0], replacements[j, 1]);
					}
					htmlBody = body;
				}
				// A row with neither template file sends nothing and keeps its NextSend, so it is
				// selected again on the next run.
				if (textBody != null || htmlBody != null)
				{
					if (textBody == null && htmlBody != null)
					{
						textBody = "This message should be viewed as HTML.";
					}
					// When an HTML body exists it becomes the message body and IsBodyHtml is set;
					// otherwise the plain text is sent.
					MailMessage mailMessage = new MailMessage(fromEmail, address, subject, (htmlBody == null) ? textBody : htmlBody);
					mailMessage.IsBodyHtml = (htmlBody != null);
					EmailManager.Send(this.mConnMgr, logger, mailMessage, EmailManager.EMsgPriority.eNormal, false);
					logger.Log(description + " QC email sent to " + address, null);
					ActionProcessor.TriggerResultRow triggerResultRow = new ActionProcessor.TriggerResultRow();
					triggerResult.Rows.Add(triggerResultRow);
					triggerResultRow.Fields = new string[]
					{
						clientName,
						string.Format("{0} {1}", firstName, lastName),
						description,
						address
					};
					PrimaryKey entryKey = new PrimaryKey(dataRow, "QCEntryKey", PrimaryKey.EOwner.eUnknown);
					// The next send is counted from now rather than from the old NextSend, so
					// FreqType 2 with Frequency 1 schedules the entry one calendar month after
					// this run.
					DateTime nextSend = DateTime.UtcNow;
					switch (freqType)
					{
					case 0:
						nextSend = nextSend.AddDays((double)frequency);
						break;
					case 1:
						nextSend = nextSend.AddDays((double)(frequency * 7));
						break;
					case 2:
						nextSend = nextSend.AddMonths(frequency);
						break;
					}
					updateQuery.Reset(updateSql);
					entryKey.AddWhereParms(updateQuery);
					updateQuery.AddInputParameter("@NextSend", nextSend);
					updateQuery.Run();
				}
			}
			insertQuery.Close();
			updateQuery.Close();
			return results;
		}

		private ActionProcessor.TriggerResult[] ProcessTXNewHires(IUserInterface ui, Event e, ActionProcessor.TriggerData trigger, HQ.App.Logger logger)
		{
			// Each row here is one new-hire configuration; a row with no FK_Divisions acts as the
			// fallback for hires that match no other configuration.
			string sql = "SELECT actions_newhirediv.*, divisions.Prefix FROM actions_newhirediv LEFT JOIN divisions ON actions_newhirediv.FK_Divisions=divisions.PK_Index ORDER BY FK_Divisions";
			Query query = new Query(this.mConnMgr, sql, "actions_newhirediv", false);
			DataTable dataTable = query.Run();
			query.Close();
			// There is one result slot per configuration row, and slots whose sections end up with
			// no rows are nulled further down.
			ActionProcessor.TriggerResult[] results = new ActionProcessor.TriggerResult[dataTable.Rows.Count];
			string[] columns = new string[]
			{
				"Employee",
				"Employee ID",
				"SSN",
				"Division",
				"Actions"
			};
			ActionProcessor.SDivMap[] divMaps = new ActionProcessor.SDivMap[dataTable.Rows.Count];
			ActionProcessor.SDivMap defaultMap = null;
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				ActionProcessor.TriggerResult triggerResult = new ActionProcessor.TriggerResult();
				results[i] = triggerResult;
				triggerResult.Columns = columns;
				triggerResult.EventName = "TXNewHires Report";
				divMaps[i] = new ActionProcessor.SDivMap();
				// The map shares the result's Section object, so rows and attachments added
				// through the map show up in the returned result.
				divMaps[i].Section = triggerResult.Section;
				divMaps[i].Section.Columns = columns;
				divMaps[i].Section.SectionDetails = "";
				divMaps[i].Section.SectionName = "";
				divMaps[i].Section.Rows = new List<ActionProcessor.TriggerResultRow>();
				divMaps[i].MemStream = new MemoryStream();
				// If several configuration rows have no division, the last one read becomes the
				// fallback.
				if (dataTable.Rows[i].IsNull("FK_Divisions"))
				{
					defaultMap = divMaps[i];
					divMaps[i].DivPrefix = "";
					divMaps[i].EIN = (dataTable.Rows[i]["EIN"] as string);
				}
				else
				{
					divMaps[i].DivKey = new PrimaryKey(dataTable.Rows[i], "FK_Divisions", PrimaryKey.EOwner.eUnknown);
					divMaps[i].DivPrefix = (dataTable.Rows[i]["Prefix"] as string);
					divMaps[i].EIN = (dataTable.Rows[i]["EIN"] as string);
					triggerResult.Division = divMaps[i].DivKey;
				}
				divMaps[i].EmpName = (dataTable.Rows[i]["EmpName"] as string);
				divMaps[i].EmpAddr = (dataTable.Rows[i]["EmpAddr"] as string);
				divMaps[i].EmpCity = (dataTable.Rows[i]["EmpCity"] as string);
				divMaps[i].EmpState = (dataTable.Rows[i]["EmpState"] as string);
				divMaps[i].EmpZip = (dataTable.Rows[i]["EmpZip"] as string);
				triggerResult.EventDetails = "This report contains the TXNewHires data file that should be submitted to the State for " + divMaps[i].EmpName;
			}
			// Sorting by SSN sets the order in which records are written into each division's
			// file.
			sql = "SELECT FirstName, LastName, MiddleName, SSN, EmployeeID, divisions.Name, actions_newhires.FK_Divisions, actions_newhires.PK_Index, actions_newhires.FK_Employees FROM actions_newhires LEFT JOIN employees ON actions_newhires.FK_Employees=employees.PK_Index LEFT JOIN divisions ON actions_newhires.FK_Divisions=divisions.PK_Index WHERE Processed=@Processed ORDER BY SSN";
			Query employeeQuery = new Query(this.mConnMgr, sql, "actions_newhires", false);
			employeeQuery.AddInputParameter("@Processed", false);
			dataTable = employeeQuery.Run();
			employeeQuery.Close();
			// Returning here leaves the streams of the division maps undisposed and marks nothing
			// processed.
			if (dataTable.Rows.Count == 0)
			{
				return null;
			}
			foreach (DataRow dataRow in dataTable.Rows)
			{
				PrimaryKey divisionKey = new PrimaryKey(dataRow, "FK_Divisions", PrimaryKey.EOwner.eUnknown);
				ActionProcessor.SDivMap map = defaultMap;
				// The first map whose division key equals the hire's division wins; without a
				// match the fallback map is used, if there is one.
				foreach (ActionProcessor.SDivMap candidate in divMaps)
				{
					if (divisionKey == candidate.DivKey)
					{
						map = candidate;
						break;
					}
				}
				// With no matching map and no fallback, the hire gets no report row and no file
				// record.
				if (map != null)
				{
					ActionProcessor.TriggerResultRow triggerResultRow = new ActionProcessor.TriggerResultRow();
					triggerResultRow.Fields = new string[]
					{
						string.Format("{0}, {1} {2}", dataRow["LastName"], dataRow["FirstName"], dataRow["MiddleName"]),
						dataRow["EmployeeID"] as string,
						SSNFilter.Format(dataRow["SSN"] as string),
						dataRow["Name"] as string,
						""
					};
					triggerResultRow.ActionsField = triggerResultRow.Fields.Length - 1;
					triggerResultRow.Key = new PrimaryKey(dataRow, "FK_Employees", PrimaryKey.EOwner.eUnknown);
					triggerResultRow.KeyOwner = PrimaryKey.EOwner.eEmployee;
					map.Section.Rows.Add(triggerResultRow);
					// Writes the fixed-width record for this hire into the map's stream, using the
					// key set on the row just above.
					this.AddTxNewHiresEvent(map, triggerResultRow, dataRow);
				}
			}
			foreach (ActionProcessor.SDivMap divMap in divMaps)
			{
				// MemoryStream.ToArray still returns the written bytes after Close, which is why
				// the stream can be closed before the attachment is read.
				divMap.MemStream.Close();
				if (divMap.Section.Rows.Count == 0)
				{
					divMap.MemStream.Dispose();
				}
				else
				{
					ActionProcessor.TriggerResultAttachment attachment = new ActionProcessor.TriggerResultAttachment();
					attachment.Data = divMap.MemStream.ToArray();
					// The fallback map has an empty prefix, so its file is named TXNewHires.txt.
					attachment.Name = string.Format("TXNewHires{0}.txt", divMap.DivPrefix);
					divMap.Section.Attachments = new List<ActionProcessor.TriggerResultAttachment>();
					divMap.Section.Attachments.Add(attachment);
					divMap.MemStream.Dispose();
				}
			}
			// Drops the results whose sections received no hires, so only configurations with at
			// least one record are reported.
			for (int j = 0; j < results.Length; j++)
			{
				if (results[j] != null && results[j].Section.Rows.Count == 0)
				{
					results[j] = null;
				}
			}
			// The key list is built from the whole fetched table, so unmatched hires are marked
			// processed along with the written ones.
			List<PrimaryKey> all = PrimaryKey.BuildKeyList(dataTable);
			sql = "UPDATE actions_newhires SET Processed=@Processed WHERE PK_Index IN " + PrimaryKey.BuildList(all, false);
			NonQuery nonQuery = new NonQuery(this.mConnMgr, sql);
			nonQuery.AddInputParameter("@Processed", true);
			nonQuery.Exec();
			nonQuery.Close();
			return results;
		}

		private void WriteTxNewHiresField(StreamWriter inFileStream, int inData, int inLength)
		{
			this.WriteTxNewHiresField(inFileStream, inData.ToString(), inLength);
		}

		private void WriteTxNewHiresField(StreamWriter inStream, string inData, int inLength)
		{
			// A negative alignment pads on the right, and the value is upper-cased first, so
			// "Smith" with length 8 becomes "SMITH   "; a longer value is cut to the length, so
			// every field takes exactly inLength characters.
			string field = string.Format("{0," + (-1 * inLength).ToString() + "}", (inData == null) ? "" : inData.ToUpper());
			if (field.Length > inLength)
			{
				field = field.Substring(0, inLength);
			}
			inStream.Write(field);
		}

		/// <summary>
		/// Writes inLength spaces through the same padding path.
		/// </summary>
		private void WriteTxNewHiresFiller(StreamWriter inFileStream, int inLength)
		{
			this.WriteTxNewHiresField(inFileStream, "", inLength);
		}

		/// <summary>
		/// Appends one fixed-width record for the hire to the map's shared stream, using the
		/// employee's name and SSN, a chosen address, and the employer details held on the map.
		/// </summary>
		private void AddTxNewHiresEvent(ActionProcessor.SDivMap map, ActionProcessor.TriggerResultRow trow, DataRow inEmpRow)
		{
			string sql = "SELECT * FROM addresses WHERE FK_Employees=@FK_Employees";
			Query query = new Query(this.mConnMgr, sql, "addresses", false);
			query.AddInputParameter("@FK_Employees", trow.Key);
			DataTable dataTable = query.Run();
			query.Close();
			DataRow addressRow = null;
			// The first address found is the default, and any address described as Home, matched
			// without regard to case, replaces it; with several Home rows the last one wins.
			foreach (DataRow row in dataTable.Rows)
			{
				if (addressRow == null)
				{
					addressRow = row;
				}
				else if (string.Compare("Home", row["Descr"] as string, true) == 0)
				{
					addressRow = row;
				}
			}
			// The writer is flushed but not disposed, because disposing it would close the shared
			// MemoryStream that later hires still need.
			StreamWriter streamWriter = new StreamWriter(map.MemStream);
			string address1 = "";
			string address2 = "";
			string address3 = "";
			string city = "";
			string state = "";
			string zip = "";
			if (addressRow != null)
			{
				char[] separator = new char[]
				{
					'\n'
				};
				address1 = (addressRow["Address"] as string);
				// A multi-line street address is split on newlines into up to three lines; lines
				// after the third are dropped.
				string[] lines = address1.Split(separator);
				if (lines.Length > 1)
				{
					address1 = lines[0];
					address2 = lines[1];
					if (lines.Length > 2)
					{
						address3 = lines[2];
					}
				}
				city = (addressRow["City"] as string);
				state = (addressRow["State"] as string);
				zip = (addressRow["Zip"] as string);
			}
			// The fields add up to 801 characters, and with the trailing newline each record is
			// 802 characters long.
			this.WriteTxNewHiresField(streamWriter, "W4", 2);
			this.WriteTxNewHiresField(streamWriter, inEmpRow["SSN"] as string, 9);
			this.WriteTxNewHiresField(streamWriter, inEmpRow["FirstName"] as string, 16);
			this.WriteTxNewHiresField(streamWriter, inEmpRow["MiddleName"] as string, 16);
			this.WriteTxNewHiresField(streamWriter, inEmpRow["LastName"] as string, 30);
			this.WriteTxNewHiresField(streamWriter, address1, 40);
			this.WriteTxNewHiresField(streamWriter, address2, 40);
			this.WriteTxNewHiresField(streamWriter, address3, 40);
			this.WriteTxNewHiresField(streamWriter, city, 25);
			this.WriteTxNewHiresField(streamWriter, state, 2);
			this.WriteTxNewHiresField(streamWriter, zip, 5);
			this.WriteTxNewHiresField(streamWriter, "", 4);
			this.WriteTxNewHiresField(streamWriter, "", 2);
			this.WriteTxNewHiresField(streamWriter, "", 25);
			this.WriteTxNewHiresField(streamWriter, "", 15);
			this.WriteTxNewHiresField(streamWriter, "", 8);
			this.WriteTxNewHiresField(streamWriter, "", 8);
			this.WriteTxNewHiresField(streamWriter, "", 2);
			// Dashes are removed from the EIN, so "12-3456789" becomes "123456789"; a missing EIN
			// is written as nine zeros.
			this.WriteTxNewHiresField(streamWriter, (map.EIN == null) ? "000000000" : map.EIN.Replace("-", ""), 9);
			this.WriteTxNewHiresField(streamWriter, "", 12);
			this.WriteTxNewHiresField(streamWriter, map.EmpName, 45);
			this.WriteTxNewHiresField(streamWriter, map.EmpAddr, 40);
			this.WriteTxNewHiresField(streamWriter, "", 40);
			this.WriteTxNewHiresField(streamWriter, "", 40);
			this.WriteTxNewHiresField(streamWriter, map.EmpCity, 25);
			this.WriteTxNewHiresField(streamWriter, map.EmpState, 2);
			this.WriteTxNewHiresField(streamWriter, map.EmpZip, 5);
			this.WriteTxNewHiresField(streamWriter, "", 4);
			this.WriteTxNewHiresField(streamWriter, "", 2);
			this.WriteTxNewHiresField(streamWriter, "", 25);
			this.WriteTxNewHiresField(streamWriter, "", 15);
			this.WriteTxNewHiresField(streamWriter, "", 40);
			this.WriteTxNewHiresField(streamWriter, "", 40);
			this.WriteTxNewHiresField(streamWriter, "", 40);
			this.WriteTxNewHiresField(streamWriter, "", 25);
			this.WriteTxNewHiresField(streamWriter, "", 2);
			this.WriteTxNewHiresField(streamWriter, "", 5);
			this.WriteTxNewHiresField(streamWriter, "", 4);
			this.WriteTxNewHiresField(streamWriter, "", 2);
			this.WriteTxNewHiresField(streamWriter, "", 25);
			this.WriteTxNewHiresField(streamWriter, "", 15);
			this.WriteTxNewHiresFiller(streamWriter, 10);
			this.WriteTxNewHiresField(streamWriter, "", 9);
			this.WriteTxNewHiresField(streamWriter, "", 1);
			this.WriteTxNewHiresFiller(streamWriter, 30);
			// The newline is written as a one-character field and ends the record.
			this.WriteTxNewHiresField(streamWriter, "\n", 1);
			streamWriter.Flush();
		}

		/// <summary>
		/// Builds one license type for each licensetypes row; SupercededBy becomes a key only when
		/// the column is not null.
		/// </summary>
		protected List<ActionProcessor.SLicenseType> LoadLicenseTypes()
		{
			string sql = "SELECT * FROM licensetypes";
			Query query = new Query(this.mConnMgr, sql, "licensetypes", false);
			DataTable dataTable = query.Run();
			query.Close();
			List<ActionProcessor.SLicenseType> list = new List<ActionProcessor.SLicenseType>(dataTable.Rows.Count);
			foreach (DataRow dataRow in dataTable.Rows)
			{
				ActionProcessor.SLicenseType item = new ActionProcessor.SLicenseType(dataRow["Descr"] as string, new PrimaryKey(dataRow, PrimaryKey.EOwner.eUnknown), Query.ExtractBool(dataRow, "ReportExp", false), dataRow.IsNull("SupercededBy") ? null : new PrimaryKey(dataRow, "SupercededBy", PrimaryKey.EOwner.eUnknown));
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// A linear search that compares keys with ==; it returns the first match, or null when the
		/// key is not in the list.
		/// </summary>
		protected ActionProcessor.SLicenseType GetLicenseType(PrimaryKey inKey, List<ActionProcessor.SLicenseType> inLicenses)
		{
			foreach (ActionProcessor.SLicenseType licenseType in inLicenses)
			{
				if (licenseType.mKey == inKey)
				{
					return licenseType;
				}
			}
			return null;
		}
	}
}
