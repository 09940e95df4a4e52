/*
 * Turns trigger results and school events into notification content and follow-up database
 * changes. A section of results is rendered as an HTML table with optional totals and averages,
 * plus a plain-text summary. Class and student events are each loaded into one TriggerResult row,
 * once filters, criteria and conditions pass. When a class is completed, its students' records,
 * group memberships and granted items are updated. There are also helpers for one shared OpenAI
 * service and for finding an employee by a six- or nine-character ID.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Data.Common;	
using System.Diagnostics;

using HQ.App;
using HQ.CriteriaSys;
using HQ.School;
using static HQ.ActionSys.ActionSys;

namespace HQ.ActionSys
{
	public partial class ActionProcessor : IDisposable
	{
		/// <summary>
		/// Returns the section's HTML block and its plain-text version, in that order. If Rows is
		/// null, the single Row is drawn as a two-column name/value table. Otherwise each row
		/// becomes a table row under a header row, with an optional totals row at the end.
		/// </summary>
		private (string?, string?) ProcessNotificationSection(TriggerResultSection section, int secindex, IUserInterface ui, Logger logger)
		{
			string?				   htmlTable;
			string?				   plainTable;

			// A null section or one with no columns yields (null, null), so the caller gets no
			// HTML or text for it.
			if (section == null)
			{
				return (null, null);
			}

			if (section.Columns == null || section.Columns.Length == 0)
			{
				logger.Error(ActionSysLocalization.s_InvalidColDef + ": " + section.SectionName);
				return (null, null);
			}

			// For secindex 2 this gives <a name="Section2"></a>, so a link to #Section2 jumps to
			// this section's table.
			string anchor = string.Format("<a name=\"Section{0}\"></a>", secindex);

			// The {SECTION_...} markers are filled by Replace further down; {SECTION_TABLE} is
			// filled last, once the whole table is built.
			string sectionTmplHtml = "<div><b>{SECTION_NAME}</b>{SECTION_DETAILS}" + anchor + "{SECTION_TABLE}<br /><br /></div>";

			// An empty name adds nothing; a name gets a line break after it so the details start
			// on their own line.
			if (section.SectionName == null || section.SectionName.Length == 0)
			{
				sectionTmplHtml = sectionTmplHtml.Replace("{SECTION_NAME}", "");
			}
			else
			{
				sectionTmplHtml = sectionTmplHtml.Replace("{SECTION_NAME}", section.SectionName + "<br />");
			}



			//
			// Build the HTML table
			//
			StringBuilder sectionHtml = new StringBuilder();
			sectionHtml.Append("<table style='border: thin inset #C0C0C0; width:100%;'>");

			// A null Rows means the section holds one record in Row, shown as name/value pairs
			// rather than as columns.
			if (section.Rows == null)
			{
				if (section.SectionDetails == null || section.SectionDetails.Length == 0)
				{
					sectionTmplHtml = sectionTmplHtml.Replace("{SECTION_DETAILS}", "");
				}
				else
				{
					sectionTmplHtml = sectionTmplHtml.Replace("{SECTION_DETAILS}", section.SectionDetails + "<br />");
				}

				for (int i = 0; i < section.Columns.Length; i++)
				{
					// Every field is listed except the Actions field when it is empty, so a record
					// with no actions has no bare Actions line.
					if (section.Row.ActionsField != i || section.Row.Fields[i].Length > 0)
					{
						sectionHtml.Append("<tr>");
						sectionHtml.Append("<td style='border-right-style: solid; border-width: 1px' width='200px'><b>");
						sectionHtml.Append(section.Columns[i]);
						sectionHtml.Append("</b></td>");
						sectionHtml.Append("<td style='border-right-style: solid; border-width: 1px'>");
						sectionHtml.Append(section.Row.Fields[i]);
						sectionHtml.Append("</td>");
						sectionHtml.Append("</tr>");
					}
				}
			}
			else
			{
				// Details, then a blank line only if there were details, then the row count in
				// italics; e.g. no details and 3 rows gives "<i>3 rows</i><br />".
				string details = string.Format("{0}{1}<i>{2} rows</i><br />", section.SectionDetails, section.SectionDetails == null || section.SectionDetails.Length == 0 ? "" : "<br /><br />", section.Rows.Count);
				sectionTmplHtml = sectionTmplHtml.Replace("{SECTION_DETAILS}", details);

				// The Actions column is kept if any row has at least one action. Otherwise it is
				// hidden in the header, in every row and in the totals.
				bool hasAction = false;

				foreach (TriggerResultRow row in section.Rows)
				{
					if (row.ActionCount > 0)
					{
						hasAction = true;
						break;
					}
				}

				// The hidden column's index comes from the first row's ActionsField; it stays -1
				// (nothing hidden) when some row has actions or there are no rows.
				int skipfield = -1;
				if (!hasAction && section.Rows.Count > 0)
				{
					skipfield = section.Rows[0].ActionsField;
				}

				int r;

				r = 0;
				sectionHtml.Append("<tr>");
				foreach (string column in section.Columns)
				{
					if (!hasAction)
					{
						// r counts every column, skipped or not, so the column whose position
						// equals skipfield is the one left out.
						if (r++ == skipfield)
						{
							continue;
						}
					}
					sectionHtml.Append("<td style='border-bottom-style: double; border-bottom-width: 3px; border-right-style: solid; border-right-width: 1px; color: #FFFFFF; background-color: #0000FF'>");
					sectionHtml.Append("<b>" + column + "</b>");
					sectionHtml.Append("</td>");
				}
				sectionHtml.Append("</tr>");


				// The totals row is only built if some field's usage is at or above eMathStart.
				// The first row with such a field supplies the usage array for the whole totals
				// row.
				bool hasTotals = false;
				EFieldUsage[] totalsFieldUsage = null;
				decimal[] totals = null;
				foreach (TriggerResultRow row in section.Rows)
				{
					r = 0;
					sectionHtml.Append("<tr>");
					int f = 0;

					int fr = 0;
					foreach (string field in row.Fields)
					{
						if (!hasAction)
						{
							if (r++ == skipfield)
							{
								continue;
							}
						}
						// f counts only the cells that are written, so shading alternates between
						// visible columns: white on even positions, light cyan on odd ones.
						if (f++ % 2 == 0)
						{
							sectionHtml.Append("<td style='border-bottom-style: solid; border-bottom-width: 1px; border-right-style: solid; border-width: 1px'>");
						}
						else
						{
							sectionHtml.Append("<td style='border-bottom-style: solid; border-bottom-width: 1px; border-right-style: solid; border-width: 1px; color: #000000; background-color: #BFFFFF'>");
						}
						sectionHtml.Append(field);
						sectionHtml.Append("</td>");

						// Only fields whose usage marks them as numeric are added into totals;
						// totals is created and zeroed the first time one is found.
						if (row.FieldUsage != null && row.FieldUsage[fr] >= EFieldUsage.eMathStart)
						{
							if (totalsFieldUsage == null)
							{
								totalsFieldUsage = row.FieldUsage;
								totals = new decimal[section.Columns.Length];
								for (int index = 0; index < section.Columns.Length; index++)
									totals[index] = 0.0M;
								hasTotals = true;
							}

							// A field that decimal.Parse can't read adds nothing to the total, and
							// the table is still built.
							try
							{
								totals[fr] += decimal.Parse(field);
							}
							catch {}
						}
						fr++;
					}
					sectionHtml.Append("</tr>");
				}

				if (hasTotals)
				{
					sectionHtml.Append("<tr>");
					for (int index = 0; index < section.Columns.Length; index++)
					{
						if (hasAction || index != skipfield)
						{
							sectionHtml.Append("<td style='border-bottom-style: solid; border-bottom-width: 1px; border-right-style: solid; border-width: 1px; color: #000000; background-color: #FFBFFF'>");
							// eMathStart cells show a sum and eAverage cells an average; any other
							// usage leaves the cell empty.
							switch (totalsFieldUsage[index])
							{
								case EFieldUsage.eMathStart:
									sectionHtml.Append($"{ActionSysLocalization.s_Total}: ");
									sectionHtml.Append(totals[index].ToString());
									break;
								case EFieldUsage.eAverage:
									sectionHtml.Append($"{ActionSysLocalization.s_Average}: ");
									// The average is the sum over all rows; e.g. values "3" and
									// "4.5" in two rows give Total 7.5, or Average 7.5 / 2 = 3.75.
									sectionHtml.Append((totals[index] / section.Rows.Count).ToString());
									break;
							}
							sectionHtml.Append("</td>");
						}
					}
					sectionHtml.Append("</tr>");
				}
			}

			sectionHtml.Append("</table>");

			// The finished table replaces {SECTION_TABLE}, which completes the HTML block.
			sectionTmplHtml = sectionTmplHtml.Replace("{SECTION_TABLE}", sectionHtml.ToString());


			//
			// Now build the alternative plain text message
			//
			plainTable = null;
			// The plain text puts each column on its own line as "Name:value"; for a single record
			// every field is written, including an empty Actions field.
			if (section.Rows == null)
			{
				StringBuilder plainMsg = new StringBuilder();

				for (int index = 0; index < section.Columns.Length; index++)
				{
					plainMsg.Append("\r\n");
					plainMsg.Append(section.Columns[index]);
					plainMsg.Append(':');
					plainMsg.Append(section.Row.Fields[index]);
				}

				plainTable = plainMsg.ToString();
			}
			else if (section.Rows.Count > 0)
			{
				StringBuilder plainMsg = new StringBuilder();

				// Only the first row goes into the text version; with no rows at all plainTable
				// stays null.
				TriggerResultRow row = section.Rows[0];

				int index = 0;
				foreach (string field in row.Fields)
				{
					plainMsg.Append("\r\n");
					plainMsg.Append(section.Columns[index++]);
					plainMsg.Append(':');
					plainMsg.Append(field);
				}

				// With 4 rows this adds "3 " followed by the localized more-records text, written
				// straight after the last field.
				if (section.Rows.Count > 1)
				{
					plainMsg.Append($"{section.Rows.Count - 1} {ActionSysLocalization.s_MoreRecords}");
				}

				plainTable = plainMsg.ToString();
			}




			// The HTML may be non-null while the text is null, as happens when Rows is empty.
			return (sectionTmplHtml, plainTable);
		}

		/// <summary>
		/// Turns each line break into &lt;br /&gt;. "\r\n" and "\n\r" are replaced before the
		/// single characters, so each pair gives one break, not two. For example, "a\r\nb\rc"
		/// becomes "a&lt;br /&gt;b&lt;br /&gt;c". A null input returns null.
		/// </summary>
		public static string FixString(string inString)
		{
			if (inString == null)
			{
				return null;
			}
			inString = inString.Replace("\r\n", "<br />");
			inString = inString.Replace("\n\r", "<br />");
			inString = inString.Replace("\n", "<br />");
			inString = inString.Replace("\r", "<br />");
			return inString;
		}

		/// <summary>
		/// One OpenAI service shared by all instances. It stays null until SetupOpenAI succeeds,
		/// and only that method sets it.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public static Forge.OpenAI.Interfaces.Services.IOpenAIService OpenAI
		{
			get;
			private set;
		}

		/// <summary>
		/// The host that SetupOpenAI builds to resolve OpenAI is kept here, next to the service it
		/// provided.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		static Microsoft.Extensions.Hosting.IHost AppHost
		{
			get;
			set;
		}


/// <summary>
/// Sets up the shared OpenAI service once and returns whether it exists. If the service is already
/// set, it returns true at once. Otherwise it reads the API key from the server setting
/// OPENAI_APIKEY, builds a generic host with the Forge OpenAI services added, and gets the service
/// from that host. A failure is logged, the method returns false, and the next call tries again.
/// </summary>
public static async System.Threading.Tasks.Task<bool> SetupOpenAI(HQ.ConnMgr inConnMgr)
        {
            if (OpenAI != null)
            {
                return true;
            }

			try
			{
                // The second argument is what GetServerValueAsync returns when the server has no
                // such value.
                string apikey = await inConnMgr.GetServerValueAsync("OPENAI_APIKEY", "YOUR_OPENAI_API_KEY");
                var host = Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder()
                    .ConfigureServices((builder, services) =>
                    {
                Forge.OpenAI.ServiceCollectionExtensions.AddForgeOpenAI(
                services,
                            (options) =>
                            {
                                options.AuthenticationInfo = new Forge.OpenAI.Authentication.AuthenticationInfo(
                                    Organization: "YOUR_OPENAI_ORGANIZATION",
                                    ApiKey: apikey);
                            });
                    })
                    .Build();

                AppHost = host;
                // GetRequiredService throws if the service is not registered; the catch below logs
                // that, and OpenAI stays null.
                OpenAI = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<Forge.OpenAI.Interfaces.Services.IOpenAIService>(host.Services);

            }
            catch (Exception ex)
            {
                Logger.gLogger.Error(ex, "Could not init OpenAI");
            }

            return OpenAI != null;
        }



		#region IDisposable Members

		/// <summary>
		/// Only the server socket is released here; other resources are left as they are.
		/// </summary>
		public void Dispose()
		{
			
			if (mServerSocket != null)
				mServerSocket.Dispose();
		}
		#endregion

		/// <summary>
		/// Only a post-completed class event starts the completion work; the method returns true
		/// for every event.
		/// </summary>
		private bool PreProcessClassEvent(IUserInterface ui, Event e, Logger logger)
		{
			if (e.EventCode == (uint) School.School.EAcademyEvents.ePostCompleted)
				ProcessCompletedClass(ui, e, logger);
			
			return true;
		}

		/// <summary>
		/// Loads the event's class with its instructor, employee and offering, then checks the
		/// trigger conditions. It returns one result row: class name, date range, instructor as
		/// "Last, First Middle", status, and an empty Actions field. It returns null if the class
		/// is not found exactly once or the conditions fail.
		/// </summary>
		private TriggerResult ProcessClassEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
		{
			string			eventName;
			eventName = School.School.EventMessage((School.School.EAcademyEvents) e.EventCode);

			logger.Debug("Processing Class Event: " + eventName);
			ui.ShowMessage("Processing Class Event: " + eventName);

			StringBuilder		builder = new StringBuilder();

			builder.Append(@"
SELECT Name, StartDate, StartTime, EndDate, EndTime, Notes, Status, FK_Instructors,
	FirstName, LastName, MiddleName, employees.FK_Divisions, aca_offerings.Name AS OffName,
	(SELECT COUNT(*) FROM altdivisions WHERE FK_Employees=employees.PK_Index) AS CountAltDivs
FROM aca_classes
LEFT JOIN aca_instructors ON aca_classes.FK_Instructors=aca_instructors.PK_Index
LEFT JOIN employees ON aca_instructors.FK_Employees=employees.PK_Index
LEFT JOIN aca_offerings ON aca_classes.FK_Offerings=aca_offerings.PK_Index
WHERE ");
			// The WHERE clause and its parameters come from PrimaryKey, so the key's own
			// AddWhereParms must be used with it, as on the next lines.
			builder.Append(PrimaryKey.WhereClause);

			Query		query = new Query(mConnMgr, builder.ToString(), "aca_classes");
			e.OwnerKey.AddWhereParms(query);
			DataTable table = query.Run();
			query.Close();

			// A missing or duplicated class is logged and ends processing with null, so no
			// notification row is made.
			if (table.Rows.Count != 1)
			{
				logger.Error("Could not process class " + e.OwnerKey.Index.ToString() + ": count=" + table.Rows.Count.ToString());
				ui.ShowMessage("Error Processing event");
				return null;
			}

			DataRow dataRow = table.Rows[0];

			// Conditions are checked after the class row is loaded and before any columns are
			// built.
			if (!TriggerConditions.MeetsConditions(mConnMgr, (School.School.EAcademyEvents)e.EventCode,
				e.OwnerKey, trigger.Cond1Key, trigger.Cond1Owner, trigger.Cond2Key, trigger.Cond2Owner,
				e.ForeignKey, e.ForeignOwner))
			{
				ui.ClearMessage();
				logger.Debug("Conditions test failed");
				return null;
			}

			string[] columns = new string[]
				{
					"Class Name",
					"Date/Time",
					"Instructor Name",
					"Status",
					"Actions"
				};

			string[] fields = null;
			string details = e.Comments;
			string eventDetails = null;

			PrimaryKey primeDivision = null;
			PrimaryKey[] divisions = null;
			uint eventCode = e.EventCode;

			// Extra divisions are only loaded when the instructor has altdivisions rows; otherwise
			// Divisions stays null and only the main division is set.
			if ((Int64) dataRow["CountAltDivs"] > 0)
			{
				builder = new StringBuilder("SELECT FK_Divisions FROM altdivisions WHERE FK_Employees=@FK_Employees");

				query = new Query(mConnMgr, builder.ToString(), "altdivisions");
				query.AddInputParameter("@FK_Employees", dataRow["FK_Instructors"]);
				table = query.Run();
				query.Close();

				divisions = new PrimaryKey[table.Rows.Count];

				for (int index = 0; index < table.Rows.Count; index++)
				{
					divisions[index] = new PrimaryKey(table.Rows[index], "FK_Divisions", PrimaryKey.EOwner.eUnknown);
				}
			}

			DateTime startDate = (DateTime) dataRow["StartDate"];
			DateTime endDate = (DateTime) dataRow["EndDate"];

			TriggerResult result = new TriggerResult();
			result.EventName = eventName;
			result.EventDetails = eventDetails;
			// primeDivision is never set in this method, so Division always comes from the
			// instructor employee's FK_Divisions.
			result.Division = primeDivision == null ? new PrimaryKey(dataRow, "FK_Divisions", PrimaryKey.EOwner.eUnknown) : primeDivision;
			result.Divisions = divisions;
			result.Row = new TriggerResultRow();
			result.Row.Key = e.OwnerKey;
			result.Row.KeyOwner = e.Owner;
			result.Columns = columns;
			if (fields == null)
			{
				// The "Date/Time" column holds only the start and end dates, as "start - end".
				result.Row.Fields = new String[] {
						dataRow["Name"] as string,
						string.Format("{0} - {1}", startDate.ToShortDateString(), endDate.ToShortDateString()),
						string.Format("{2}, {0} {1}", dataRow["FirstName"], dataRow["MiddleName"], dataRow["LastName"]),
						School.School.Status((School.School.EClassStatus)(int)dataRow["Status"]),
						""
					};
			}
			else
			{
				result.Row.Fields = fields;
			}
			// The Actions field is the last one, index 4 for these five columns;
			// ProcessNotificationSection uses it to hide or drop that field.
			result.Row.ActionsField = result.Row.Fields.Length - 1;
			ui.ClearMessage();
			logger.Debug("Completed processing event");
			return result;
		}

		/// <summary>
		/// Loads the event's student with the linked employee and class, then filters it. The steps
		/// run in order: classification against the trigger category, then the optional criteria,
		/// then the trigger conditions. The first failure returns null. A student that passes all
		/// three gets a six-field row keyed to the employee where one is linked.
		/// </summary>
		private TriggerResult ProcessStudentEvent(IUserInterface ui, Event e, TriggerData trigger, Logger logger)
		{
			string		eventName;
			eventName = School.School.EventMessage((School.School.EStudentEvents) e.EventCode);

			logger.Debug("Processing Student Event: " + eventName);
			ui.ShowMessage("Processing Student Event: " + eventName);

			StringBuilder		builder = new StringBuilder();

			builder.Append(@"
SELECT Name, StartDate, StartTime, EndDate, EndTime, aca_classes.Status AS ClassStatus,employees.PK_Index,
	FirstName, LastName, MiddleName, employees.FK_Divisions, Classification, aca_students.Status,
	(SELECT COUNT(*) FROM altdivisions WHERE FK_Employees=employees.PK_Index) AS CountAltDivs
FROM aca_students
LEFT JOIN employees ON aca_students.FK_Employees=employees.PK_Index
LEFT JOIN aca_classes ON aca_students.FK_Classes=aca_classes.PK_Index
WHERE aca_students.");
			builder.Append(PrimaryKey.WhereClause);

			Query		query = new Query(mConnMgr, builder.ToString(), "aca_students");
			e.OwnerKey.AddWhereParms(query);
			DataTable table = query.Run();
			query.Close();

			if (table.Rows.Count != 1)
			{
				logger.Error("Could not process student " + e.OwnerKey.Index.ToString() + ": count=" + table.Rows.Count.ToString());
				ui.ShowMessage("Error Processing event");
				return null;
			}

			DataRow dataRow = table.Rows[0];
			//
			// Do some checking on the data, this will change when we allow additional targets
			//
			Employee.EClassification		classification = (Employee.EClassification) (dataRow.IsNull("Classification") ? 0 : (Int64)dataRow["Classification"]);

			// A null Classification counts as 0. Worker triggers accept employees and applicants,
			// the other two categories accept only their own class, and any other category skips
			// this check.
			switch (trigger.Category)
			{
				case ECategories.eWorker:
					if (classification != Employee.EClassification.eEmployee && classification != Employee.EClassification.eApplicant)
					{
						logger.Debug("Worker classification test failed");
						ui.ClearMessage();
						return null;
					}
					break;

				case ECategories.eApplicant:
					if (classification != Employee.EClassification.eApplicant)
					{
						logger.Debug("Applicant classification test failed");
						ui.ClearMessage();
						return null;
					}
					break;

				case ECategories.eEmployee:
					if (classification != Employee.EClassification.eEmployee)
					{
						logger.Debug("Employee classification test failed");
						ui.ClearMessage();
						return null;
					}
					break;
			}

			// Criteria are evaluated against the row's own key; when they fail, the evaluation log
			// is written to the debug log.
			if (trigger.CriteriaKey != null)
			{
				ui.ShowMessage("Checking Criteria");
				EvalLog evalLog = new EvalLog(EvalLog.ELogType.eDebug);
				Criteria criteria = new Criteria(mConnMgr, trigger.CriteriaKey);
				bool passed = criteria.Evaluate(mConnMgr, new PrimaryKey(dataRow, PrimaryKey.EOwner.eUnknown), evalLog, null);
				ui.ClearMessage();
				if (!passed)
				{
					logger.Debug("Criteria Failed: " + evalLog.Data);
					return null;
				}
			}

			if (!TriggerConditions.MeetsConditions(mConnMgr, (School.School.EStudentEvents)e.EventCode,
				e.OwnerKey, trigger.Cond1Key, trigger.Cond1Owner, trigger.Cond2Key, trigger.Cond2Owner,
				e.ForeignKey, e.ForeignOwner))
			{
				ui.ClearMessage();
				logger.Debug("Conditions test failed");
				return null;
			}

			string[] columns = new string[]
				{
					"Student Name",
					"Class Name",
					"Class Dates",
					"Time",
					"Status",
					"Actions"
				};

			string[] fields = null;
			string details = e.Comments;
			string eventDetails = null;


			PrimaryKey primeDivision = null;
			PrimaryKey[] divisions = null;
			uint eventCode = e.EventCode;

			// The extra divisions belong to the student's employee record (PK_Index), not to the
			// class instructor.
			if ((Int64) dataRow["CountAltDivs"] > 0)
			{
				builder = new StringBuilder("SELECT FK_Divisions FROM altdivisions WHERE FK_Employees=@FK_Employees");

				query = new Query(mConnMgr, builder.ToString(), "altdivisions");
				query.AddInputParameter("@FK_Employees", dataRow["PK_Index"]);
				table = query.Run();
				query.Close();

				divisions = new PrimaryKey[table.Rows.Count];

				for (int index = 0; index < table.Rows.Count; index++)
				{
					divisions[index] = new PrimaryKey(table.Rows[index], "FK_Divisions", PrimaryKey.EOwner.eUnknown);
				}
			}

			DateTime startDate = (DateTime) dataRow["StartDate"];
			DateTime endDate = (DateTime) dataRow["EndDate"];
			// Equal dates show once, e.g. "5/1/2024"; different dates show as "start-end". Times
			// always show as "start-end" TimeSpan strings.
			string dates = startDate == endDate ? startDate.ToShortDateString() : string.Format("{0}-{1}", startDate.ToShortDateString(), endDate.ToShortDateString());

			TimeSpan startTime = (TimeSpan) dataRow["StartTime"];
			TimeSpan endTime = (TimeSpan) dataRow["EndTime"];
			string times = string.Format("{0}-{1}", startTime.ToString(), endTime.ToString());

			TriggerResult result = new TriggerResult();
			result.EventName = eventName;
			result.EventDetails = eventDetails;
			result.Division = primeDivision == null ? new PrimaryKey(dataRow, "FK_Divisions", PrimaryKey.EOwner.eUnknown) : primeDivision;
			result.Divisions = divisions;
			result.Row = new TriggerResultRow();

			// The row points at the employee when the student has one; otherwise it falls back to
			// the event's own owner key.
			if (!dataRow.IsNull("PK_Index"))
			{
				result.Row.Key = new PrimaryKey(dataRow, PrimaryKey.EOwner.eUnknown);
				result.Row.KeyOwner = PrimaryKey.EOwner.eEmployee;
			}
			else
			{
				logger.Debug("Could not attach employee to row");
				result.Row.Key = e.OwnerKey;
				result.Row.KeyOwner = e.Owner;
			}

			result.Columns = columns;
			if (fields == null)
			{
				// The class name is followed by the class status in brackets, and the last, empty
				// field is the Actions field.
				result.Row.Fields = new String[] {
						string.Format("{2}, {0} {1}", dataRow["FirstName"], dataRow["MiddleName"], dataRow["LastName"]),
						string.Format("{0} ({1})", dataRow["Name"] as string, School.School.Status((School.School.EClassStatus)(Int64)dataRow["ClassStatus"])),
						dates,
						times,
						School.School.Status((School.School.EStudentStatus)(Int64)dataRow["Status"]),
						""
					};
			}
			else result.Row.Fields = fields;

			result.Row.ActionsField = result.Row.Fields.Length - 1;
			ui.ClearMessage();
			logger.Debug("Completed processing event");
			return result;
		}


		/// <summary>
		/// Sets the employee's Status. Setting eInactive also adds a history entry marking the
		/// application as denied.
		/// </summary>
		private void UpdateEmployeeStatus(PrimaryKey inEmployeeKey, Employee.EStatus inStatus)
		{
			string query = "UPDATE employees SET Status=@Status WHERE " + PrimaryKey.WhereClause;
			NonQuery update = new NonQuery(mConnMgr, query);
			inEmployeeKey.AddWhereParms(update);
			update.AddInputParameter("@Status", (int) inStatus);
			update.Run();
			update.Close();

			if (inStatus == Employee.EStatus.eInactive)
			{
				Employee.AddHistoryEntry(inEmployeeKey, mConnMgr, Employee.EEvents.eAppDenied, "Application Denied", "Auto denied based on class completion");
			}
		}

		/// <summary>
		/// Runs the automation for one completed class. It loads the class's automation flags, its
		/// group and requirement links, and every enrolled student. Then, for each student, it
		/// records the outcome, may change an applicant's status, adds group memberships, and on a
		/// pass inserts the required items. The class must exist, since Rows[0] is read with no row
		/// check.
		/// </summary>
		private void ProcessCompletedClass(IUserInterface ui, Event e, Logger logger)
		{
			PrimaryKey classKey = e.OwnerKey;

			string query = 
@"SELECT aca_classtypes.PK_Index, aca_classes.FK_Offerings, aca_classtypes.AppOptions, aca_classtypes.EmpOptions,
	aca_classes.Name, aca_classes.EndDate,
	aca_offerings.AppOptions AS OffAppOptions, aca_offerings.EmpOptions AS OffEmpOptions
FROM aca_classtypes 
INNER JOIN aca_classes ON aca_classes.FK_ClassTypes=aca_classtypes.PK_Index
LEFT JOIN aca_offerings ON aca_classes.FK_Offerings=aca_offerings.PK_Index
WHERE aca_classes.PK_Index=@ClassKey";

			Query query1 = new Query(mConnMgr, query, "aca_classtypes");
			query1.AddInputParameter("@ClassKey", classKey);
			DataTable data = query1.Run();

			PrimaryKey classTypeKey = new PrimaryKey(data.Rows[0], PrimaryKey.EOwner.eUnknown);
			PrimaryKey offeringKey = data.Rows[0].IsNull("FK_Offerings") ? null : new PrimaryKey(data.Rows[0], "FK_Offerings", PrimaryKey.EOwner.eUnknown);
			string className = data.Rows[0]["Name"] as string;
			DateTime classEndDate = (DateTime) data.Rows[0]["EndDate"];
			School.School.EAutomationOptions appStatChange = (School.School.EAutomationOptions) (int) data.Rows[0]["AppOptions"];
			School.School.EAutomationOptions empStatChange = (School.School.EAutomationOptions) (int) data.Rows[0]["EmpOptions"];

			//
			// See if we have an offering, in this case, the offering settings are added to the class type settings
			//
			if (!data.Rows[0].IsNull("OffAppOptions"))
			{
				// An offering's flags are ORed onto the class type's flags, so an option set on
				// either one applies.
				appStatChange = (School.School.EAutomationOptions) ((int) appStatChange | (int) data.Rows[0]["OffAppOptions"]);
			}
			if (!data.Rows[0].IsNull("OffEmpOptions"))
			{
				empStatChange = (School.School.EAutomationOptions) ((int) empStatChange | (int) data.Rows[0]["OffEmpOptions"]);
			}


			// Group rules are read for the class type and for its offering. A class with no
			// offering passes a null offering key.
			query = 
				@"SELECT FK_EmpGroups, StudentStatus, Classification FROM aca_groups 
					WHERE (Owner=@ClassOwner AND OwnerKey=@ClassOwnerKey) 
						OR (Owner=@OffOwner AND OwnerKey=@OffOwnerKey)";

			query1.Reset(query);
			query1.AddInputParameter("@ClassOwner", (int) PrimaryKey.EOwner.eClassType);
			query1.AddInputParameter("@ClassOwnerKey", classTypeKey);
			query1.AddInputParameter("@OffOwner", (int) PrimaryKey.EOwner.eClassOffering);
			query1.AddInputParameter("@OffOwnerKey", offeringKey);
			DataTable groups = query1.Run();


			// Requirements are read from the same two owners as the group rules and are granted
			// later only to students who passed.
			query = 
				@"SELECT ReqKey, ReqType FROM aca_reqs 
					WHERE (Owner=@ClassOwner AND OwnerKey=@ClassOwnerKey) 
						OR (Owner=@OffOwner AND OwnerKey=@OffOwnerKey)";

			query1.Reset(query);
			query1.AddInputParameter("@ClassOwner", (int) PrimaryKey.EOwner.eClassType);
			query1.AddInputParameter("@ClassOwnerKey", classTypeKey);
			query1.AddInputParameter("@OffOwner", (int) PrimaryKey.EOwner.eClassOffering);
			query1.AddInputParameter("@OffOwnerKey", offeringKey);
			DataTable reqs = query1.Run();

			// FutureClassCount counts the same employee's enrolments in other classes whose status
			// is at or below eOpen. That count later decides whether a drop leads to denial.
			query = 
@"SELECT FK_Employees, aca_students.Status AS StudentStatus, employees.Classification, employees.Status AS EmpStatus,
(SELECT COUNT(*) 
	FROM aca_students AS OtherStudents
	INNER JOIN aca_classes ON aca_classes.PK_Index=OtherStudents.FK_Classes
	WHERE OtherStudents.FK_Classes<>@ClassKey AND OtherStudents.FK_Employees=aca_students.FK_Employees AND aca_classes.Status<=@ClassStatus) AS FutureClassCount
FROM aca_students
INNER JOIN employees ON aca_students.FK_Employees=employees.PK_Index
WHERE FK_Classes=@ClassKey";

			query1.Reset(query);
			query1.AddInputParameter("@ClassKey", classKey);
			query1.AddInputParameter("@ClassStatus", (int) School.School.EClassStatus.eOpen);
			data = query1.Run();
			query1.Close();

			NonQuery grpQuery = new NonQuery(mConnMgr);

			// Each student is handled separately; applicants may have their employee status
			// changed, while employees only get an event recorded.
			foreach (DataRow dataRow in data.Rows)
			{
				PrimaryKey employee = new PrimaryKey(dataRow, "FK_Employees", PrimaryKey.EOwner.eUnknown);
				School.School.EStudentStatus status = (School.School.EStudentStatus) (Int64)dataRow["StudentStatus"];
				Employee.EClassification classification = (Employee.EClassification) (Int64) dataRow["Classification"];
				Employee.EStatus empStatus = (Employee.EStatus) (Int64) dataRow["EmpStatus"];

				switch (classification)
				{
					case Employee.EClassification.eApplicant:

						//
						// Handle the applicant action
						//
						switch (status)
						{
							case School.School.EStudentStatus.ePassed:
								Event.Record(mConnMgr, e.Owner, Employee.EEvents.eClassPassed, employee, className);
								// A passing applicant is set inactive when ePassDeny is set.
								// Without that flag, an applicant who is not already active is
								// reactivated and the application is recorded as reopened.
								if ((appStatChange & School.School.EAutomationOptions.ePassDeny) != 0)
								{
									UpdateEmployeeStatus(employee, Employee.EStatus.eInactive);
									Employee.RecordEvent(employee, mConnMgr, Employee.EEvents.eAppDenied, "Passed class " + className);
								}
								else if (empStatus != Employee.EStatus.eActive)
								{
									UpdateEmployeeStatus(employee, Employee.EStatus.eActive);
									Employee.RecordEvent(employee, mConnMgr, Employee.EEvents.eAppReopened, "Passed class " + className);
								}
								break;

							case School.School.EStudentStatus.eFailed:
								Event.Record(mConnMgr, e.Owner, Employee.EEvents.eClassFailed, employee, className);
								if ((appStatChange & School.School.EAutomationOptions.eFailDeny) != 0)
								{
									UpdateEmployeeStatus(employee, Employee.EStatus.eInactive);
									Employee.RecordEvent(employee, mConnMgr, Employee.EEvents.eAppDenied, "Failed class " + className);
								}
								break;

							case School.School.EStudentStatus.eDropped:
								Event.Record(mConnMgr, e.Owner, Employee.EEvents.eClassDropped, employee, className);
								if ((appStatChange & School.School.EAutomationOptions.eDropDeny) != 0)
								{
									// A dropped applicant is denied only when no other qualifying
									// class is scheduled; otherwise a history note explains why
									// the application stays open.
									if ((Int64) dataRow["FutureClassCount"] == 0)
									{
										UpdateEmployeeStatus(employee, Employee.EStatus.eInactive);
										Employee.RecordEvent(employee, mConnMgr, Employee.EEvents.eAppDenied, "Dropped class " + className);
									}
									else
									{
										Employee.AddHistoryEntry(employee, mConnMgr, Employee.EEvents.eAppSchool, "Dropped class " + className, "Application not denied due to scheduled future class");
									}
								}
								break;
						}

						break;

					case Employee.EClassification.eEmployee:

						//
						// Log an event here
						//
						switch (status)
						{
							// For employees, passed, failed and dropped are each recorded as
							// events, and their status is left unchanged.
							case School.School.EStudentStatus.ePassed:
								Event.Record(mConnMgr, e.Owner, Employee.EEvents.eClassPassed, employee, className);
								break;
							case School.School.EStudentStatus.eFailed:
								Event.Record(mConnMgr, e.Owner, Employee.EEvents.eClassFailed, employee, className);
								break;
							case School.School.EStudentStatus.eDropped:
								Event.Record(mConnMgr, e.Owner, Employee.EEvents.eClassDropped, employee, className);
								break;
						}
						break;
				}

				//
				// Handle the group automation
				//

				foreach (DataRow groupData in groups.Rows)
				{
					// The employee joins every group whose StudentStatus equals this student's
					// status, whatever their classification.
					if ((Int64) dataRow["Classification"] == (Int64) classification
						&& (Int64) groupData["StudentStatus"] == (Int64) status)
					{
						PrimaryKey groupKey = new PrimaryKey(groupData, "FK_EmpGroups", PrimaryKey.EOwner.eUnknown);
						Groups.AddGroupMem(mConnMgr, groupKey, employee, null);
					}
				}


				//
				// Automatically grant authorizations based on class completion
				// only do this for success
				//
				if (status == School.School.EStudentStatus.ePassed)
				{

					// Each requirement is written to the table that matches its type. Skills,
					// receivables and authorizations have their own table and column names, and
					// any other type is skipped.
					foreach (DataRow reqRow in reqs.Rows)
					{
						PrimaryKey.EOwner reqType = (PrimaryKey.EOwner) (int) reqRow["ReqType"];
						PrimaryKey reqKey = new PrimaryKey(reqRow, "ReqKey", PrimaryKey.EOwner.eUnknown);


						string skillsTable = "";
						string skillsComment = "";
						string skillsValidField = "";
						string skillsKeyField = "";
						string skillsDateField = null;
						string skillsExpField = "";
						string nonQueryAdd = "";
						bool hasExpField = false;
						DateTime expirationDate = DateTime.Today;
						

						switch (reqType)
						{
							case PrimaryKey.EOwner.eSkill:
								skillsTable = "skills";
								skillsComment = "Comments";
								skillsValidField = "Valid";
								skillsKeyField = "FK_SkillTypes";
								break;

							case PrimaryKey.EOwner.eReceivable:
								skillsTable = "received";
								skillsComment = "Comment";
								skillsValidField = "Acceptable";
								skillsKeyField = "FK_Receivables";
								skillsDateField = "Date";
								break;

							case PrimaryKey.EOwner.eAuthorization:
								skillsTable = "authorizations";
								skillsComment = "Comment";
								skillsValidField = "Permission";
								skillsKeyField = "FK_AuthTypes";
								skillsDateField = "Date";

								// Only an authorization with key index 35 also gets an Exp column,
								// set 60 days after today.
								if (reqKey.Index == 35)
								{
									hasExpField = true;
									skillsExpField = "Exp";
									expirationDate = DateTime.Today.AddDays(60.0);
								}
								break;
						
							default:
								// Cannot handle this type
								continue;
						}


						// For a receivable this builds "INSERT received SET
						// FK_Employees=@FK_Employees, Acceptable=@Valid, Comment=@Comments,
						// FK_Receivables=@ReqKey, Date=@ClassDate".
						nonQueryAdd =
								"INSERT " + skillsTable + " SET "
									+ " FK_Employees=@FK_Employees, " + skillsValidField + "=@Valid, " + skillsComment + "=@Comments, " + skillsKeyField + "=@ReqKey";

						if (skillsDateField != null)
						{
							nonQueryAdd += ", " + skillsDateField + "=@ClassDate";
						}

						if (hasExpField)
						{
							nonQueryAdd += ", " + skillsExpField + "=@Exp";
						}

						grpQuery.Reset(nonQueryAdd);

						grpQuery.AddInputParameter("@FK_Employees", employee);
						grpQuery.AddInputParameter("@ReqKey", reqKey);
						grpQuery.AddInputParameter("@Valid", true);
						grpQuery.AddInputParameter("@Comments", "Auto-added based on class completion: " + className);
						if (skillsDateField != null)
						{
							grpQuery.AddInputParameter("@ClassDate", classEndDate);
						}

						if (hasExpField)
						{
							grpQuery.AddInputParameter("@Exp", expirationDate);
						}

						// The key returned by Run is passed to the event recorded below.
						PrimaryKey reqTypesKey = grpQuery.Run((PrimaryKey)null);


						// Authorizations and received items get an employee event; skills are
						// inserted with no event.
						switch (reqType)
						{
							case PrimaryKey.EOwner.eAuthorization:
								Employee.RecordEvent(employee, mConnMgr, Employee.EEvents.eAuthorizationGranted, reqTypesKey, PrimaryKey.EOwner.eAuthorization);
								break;
							case PrimaryKey.EOwner.eReceivable:
								Employee.RecordEvent(employee, mConnMgr, Employee.EEvents.eReceivedItem, reqTypesKey, PrimaryKey.EOwner.eReceivedItem);
								break;
						}
					}
				}
			}

			// grpQuery is reused, with Reset, for every insert of every student and is closed once
			// after the loop.
			grpQuery.Close();
		}

		#region TWC Functions
		/// <summary>
		/// Looks up an employee by EmployeeID and returns the row only when exactly one matches,
		/// else null.
		/// </summary>
		private DataRow TWC_RetrieveEmployeeData(string inID)
		{
			string query = "SELECT PK_Index, SSN, FirstName, LastName FROM employees WHERE EmployeeID=@EmployeeID";
			Query query1 = new Query(mConnMgr, query, "employees");
			query1.AddInputParameter("@EmployeeID", inID);
			DataTable data = query1.Run();
			query1.Close();

			if (data.Rows.Count != 1)
			{
				return null;
			}

			return data.Rows[0];
		}

		/// <summary>
		/// Finds an employee from an ID by its length: nine characters are looked up as they are,
		/// six are tried with several prefixes, and any other length returns null. A null inID
		/// throws at the Length check.
		/// </summary>
		private DataRow TWC_GetEmployeeData(string inID)
		{
			if (inID.Length == 9)	//  SSNs are per the TWC Interface spec
			{
				return TWC_RetrieveEmployeeData(inID);
			}

			if (inID.Length == 6)
			{
				//
				// This should be the last six (6) digits of the Social Security Number per spec (TWC Interface spec),
				// but, to be flexible, we're going to do some lookups if it isn't such
				//
				DataRow dataRow;
				// The prefixes are tried in this order, and the first one that matches exactly one
				// employee wins. For example, when "DAL" + inID finds no match, "ELP" + inID is
				// tried next.
				string strEmpId = "DAL" + inID;
				dataRow = TWC_RetrieveEmployeeData(strEmpId);

				if (dataRow == null)
				{
					strEmpId = "ELP" + inID;
					dataRow = TWC_RetrieveEmployeeData(strEmpId);
				}

				if (dataRow == null)
				{
					strEmpId = "VALMEMEX" + inID;
					dataRow = TWC_RetrieveEmployeeData(strEmpId);
				}

				if (dataRow == null)
				{
					strEmpId = "FTW" + inID;
					dataRow = TWC_RetrieveEmployeeData(strEmpId);
				}

				return dataRow;
			}

			// Other lengths are not looked up at all.
			return null;
		}
		#endregion
	}
}
