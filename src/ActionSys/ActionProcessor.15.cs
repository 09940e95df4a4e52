/*
 * Builds trigger results for three kinds of work: a single-row summary of a user event, a weekly
 * archive of old gm_history rows, and internal report events that are passed on to per-report
 * handlers, including a polygraph contract summary. Every method reads through the shared mConnMgr
 * connection manager, reports progress through ui and logger, and returns null when it has nothing
 * to report. Archiving runs in two steps: ProcessArchiveGMEvent reads the options, finds the
 * earliest history entry and moves it back to a Sunday. It then calls ArchiveGMHistoryData once
 * per week, and each call returns the start of the next week. Each archived week goes to a CSV
 * file (optionally zipped), and its rows are deleted from the table after they are written.
 */
using HQ.App;
using HQ.Users;
using Ionic.Zip;
using Ionic.Zlib;
using MsgReader;
using Newtonsoft.Json;
using Syncfusion.HtmlConverter;
using Syncfusion.Pdf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.Linq;
using System.IO;
using System.Text;

namespace HQ.ActionSys
{
	public partial class ActionProcessor : IDisposable
	{
		/// <summary>
		/// Looks up the event owner's user row and checks the trigger's condition pairs. Only then
		/// does it build a single-row result with the columns User, Comments and Actions. It
		/// returns null when the lookup does not find exactly one user or when the conditions are
		/// not met.
		/// </summary>
		private TriggerResult ProcessUserEvent(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			// The event code is cast through int into the user event enum so it can be turned into
			// a display name.
			string pEvent = User.EventMessage((User.EUserEvents)((int)e.EventCode));

			logger.Debug("Processing User Event: " + pEvent);
			ui.ShowMessage("Processing User Event: " + pEvent);
			string sql = "SELECT FullName, FK_Divisions FROM users WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, sql, "users");
			// The owner key supplies the parameter values for the WHERE clause that was
			// concatenated into sql above.
			e.OwnerKey.AddWhereParms(q);
			DataTable dt = q.Run();
			q.Close();
			// Zero rows means there is no such user, and several rows means the key is ambiguous;
			// in both cases there is no single name or division to report.
			if (dt.Rows.Count != 1)
			{
				logger.Error("Could not process user event " + e.OwnerKey.Index + ": count=" + dt.Rows.Count);
				ui.ShowMessage("Error Processing event");
				return null;
			}

			DataRow r = dt.Rows[0];
			// Both condition key/owner pairs and the event's foreign key and owner are passed on,
			// so the conditions can be tested against the related record as well as the user.
			bool bFlag = HQ.ActionSys.TriggerConditions.MeetsConditions(mConnMgr, (User.EUserEvents)((int)e.EventCode), e.OwnerKey, trigger.Cond1Key, trigger.Cond1Owner, trigger.Cond2Key, trigger.Cond2Owner, e.ForeignKey, e.ForeignOwner);
			if (!bFlag)
			{
				ui.ClearMessage();
				logger.Debug("Conditions test failed");
				return null;
			}

			string[] strColumns = { "User", "Comments", "Actions" };
			string[] strFields = null;
			string strComments = FixString(e.Comments);
			string strEventDetails = null;
			PrimaryKey division = null;
			PrimaryKey[] divisionList = null;
			ActionProcessor.TriggerResult res = new ActionProcessor.TriggerResult();
			res.EventName = pEvent;
			res.EventDetails = strEventDetails;
			// division is still null at this point, so Division is built from the user row's
			// FK_Divisions column.
			res.Division = division == (PrimaryKey)null ? new PrimaryKey(r, "FK_Divisions", PrimaryKey.EOwner.eUnknown) : division;
			res.Divisions = divisionList;
			res.Row = new ActionProcessor.TriggerResultRow();
			res.Row.Key = e.OwnerKey;
			res.Row.KeyOwner = e.Owner;
			res.Columns = strColumns;
			// strFields is still null here, so Fields is the user's name, the cleaned comments and
			// an empty placeholder.
			if (strFields == null)
				res.Row.Fields = new string[] { r["FullName"] as string, strComments, "" };
			else
				res.Row.Fields = strFields;
			// ActionsField points at the last field; with three fields it is 2, which lines up
			// with the Actions column.
			res.Row.ActionsField = res.Row.Fields.Length - 1;

			ui.ClearMessage();
			logger.Debug("Completed processing event");
			return res;
		}

		/// <summary>
		/// Option 0 is the number of weeks to keep (default 4). Option 1 is the folder that
		/// receives the files, and option 2 turns on zip compression. Only history older than the
		/// kept weeks is archived.
		/// </summary>
		private ActionProcessor.TriggerResult ProcessArchiveGMEvent(IUserInterface ui, Event e, ActionProcessor.TriggerData trigger, HQ.App.Logger logger)
		{
			ui.StartTask("Archiving Guardsman Data", true);

			//get settings from trigger conditions
			int iVal = 4;
			string strPath = null;
			bool bCompress = false;
			List<TriggerConditions.CTriggerOptions> optionList = TriggerConditions.GetTriggerOptions(mConnMgr, PrimaryKey.EOwner.eUnknown, e.EventCode, trigger.Category, trigger.Key, true);
			object oVal = TriggerConditions.GetTriggerOptionValue(optionList, 0);
			if (oVal != null)
				iVal = (int)(decimal)oVal;
			oVal = TriggerConditions.GetTriggerOptionValue(optionList, 1);
			if (oVal != null)
				strPath = (string)oVal;
			oVal = TriggerConditions.GetTriggerOptionValue(optionList, 2);
			if (oVal != null)
				bCompress = (bool)oVal;

			// Without a folder there is nowhere to write the CSV files, so nothing is archived or
			// deleted.
			if (strPath == null)
			{
				ui.StopTask();
				logger.Error("Cannot archive GM data; no path set.");
				return null;
			}

			HQ.ActionSys.ActionProcessor.TriggerResult res = new HQ.ActionSys.ActionProcessor.TriggerResult();
			res.EventName = "Archive Guardsman Data";
			res.Columns = new string[] { "Start Date", "End Date", "Path", "Rows" };
			// ArchiveGMHistoryData appends one row per week to this list, so the list must exist
			// before the loop runs.
			if (res.Rows == null)
				res.Rows = new List<TriggerResultRow>();

			//get the earliest date with a GM history entry
			string sql = "SELECT MIN(`DateTime`) FROM gm_history";
			Query q = new Query(mConnMgr, sql, "gm_history");
			DataTable dt = q.Run();
			q.Close();
			// An empty result or a NULL minimum means the table has nothing to archive. In that
			// case the method returns null rather than an empty result.
			if (dt.Rows.Count == 0 || dt.Rows[0].IsNull(0))
			{
				//there are no entries, or they are all null
				ui.StopTask();
				return null;
			}
			// For example, with iVal = 4, dtMax is today minus 28 days. Entries on or after that
			// date stay in the table.
			DateTime dtMax = DateTime.Today.AddDays(((int)iVal) * -7);
			// Stepping back one day at a time moves dtStart to the Sunday of its week; AddDays
			// keeps the original time of day. For example, an earliest entry on a Thursday moves
			// back four days.
			DateTime dtStart = (DateTime)dt.Rows[0][0];
			//the start must be on a sunday (weeks begin sundays)
			while (dtStart.DayOfWeek != DayOfWeek.Sunday)
				dtStart = dtStart.AddDays(-1.0);

			//go for it!
			while (dtStart < dtMax)
			{
				// Each call archives one seven-day window and returns its end. When a full week
				// would pass dtMax, the call returns dtMax instead, and that ends the loop.
				dtStart = ArchiveGMHistoryData(dtStart, 7, dtMax, strPath, bCompress, ui, e, logger, res);
			}
			ui.StopTask();
			return res;
		}

		//returns the next start date
		private DateTime ArchiveGMHistoryData(DateTime inStart, int inDays, DateTime inMaxEnd, string inPath, bool inCompress, IUserInterface ui, Event e, HQ.App.Logger logger, HQ.ActionSys.ActionProcessor.TriggerResult res)
		{
			// Archives the window from inStart up to, but not including, inStart plus seven days.
			// It repeatedly selects up to 500000 rows, appends them to the week's CSV file and
			// deletes them in batches until the select comes back empty. It returns the window
			// end, so the caller can continue with the next week.
			DateTime dtStart = inStart;
			DateTime dtEnd = dtStart.AddDays(7.0);
			// A partial week that would reach past inMaxEnd is left in the table for a later run.
			if (dtEnd > inMaxEnd)
				return inMaxEnd;
			logger.Log(string.Format("Archiving GM data for {0}-{1}", dtStart.ToShortDateString(), dtEnd.ToShortDateString()));

			// The file name is the path, then "GMHistory", then the start date as MMddyyyy, " - ",
			// and the end date in the same form. This gives each week its own file.
			string strPath = string.Format("{2}\\GMHistory {0:MM}{0:dd}{0:yyyy} - {1:MM}{1:dd}{1:yyyy}.csv", dtStart, dtEnd, inPath);
			FileInfo fi = new FileInfo(strPath);
			// The header row is written only when the file is new; a rerun for the same week
			// appends rows under the existing header.
			bool bHeader = !(fi.Exists);
			StreamWriter sw = null;
			int records = 0;
			try
			{
				// The loop relies on each pass deleting what it wrote. The next select then
				// returns the following rows, and the loop ends when none are left in the window.
				while (true)
				{
					//query data
					logger.Debug("Searching for history entries...");
					string sql = "SELECT * FROM gm_history WHERE `DateTime`>=@Start AND `DateTime`<@End LIMIT 500000";
					Query q = new Query(mConnMgr, sql, "gm_history");
					q.AddInputParameter("@Start", dtStart);
					q.AddInputParameter("@End", dtEnd);
					DataTable dt = q.Run();
					q.Close();
					logger.Debug(string.Format("Found {0} records", dt.Rows.Count));

					if (dt.Rows.Count == 0)
						break;

					// The writer is opened only once rows exist, in append mode, so a week with no
					// rows creates no file.
					if (sw == null)
						sw = new StreamWriter(strPath, true);

					bool bFirst = true;
					int iCount = 0;
					StringBuilder sbKeys = new StringBuilder();
					NonQuery nq = new NonQuery(mConnMgr);
					if (bHeader)
					{
						bHeader = false;
						for (int iCol = 0; iCol < dt.Columns.Count; iCol++)
						{
							DataColumn c = dt.Columns[iCol];
							// The last argument marks the final column of the row.
							Utilities.WriteCSVField(sw, c.ColumnName, iCol == dt.Columns.Count - 1);
						}
					}

					logger.Debug("Processing rows");
					foreach (DataRow r in dt.Rows)
					{
						records++;
						iCount++;
						for (int iCol = 0; iCol < dt.Columns.Count; iCol++)
						{
							// Each value is passed to the WriteCSVField overload that matches its
							// runtime type. DateTime values also pass their time of day. Any other
							// type, including DBNull, falls to the last branch, where `as string`
							// gives null for non-string values.
							if (r[iCol].GetType() == typeof(int))
								Utilities.WriteCSVField(sw, (int)r[iCol], iCol == dt.Columns.Count - 1);
							else if (r[iCol].GetType() == typeof(long))
								Utilities.WriteCSVField(sw, (long)r[iCol], iCol == dt.Columns.Count - 1);
							else if (r[iCol].GetType() == typeof(double))
								Utilities.WriteCSVField(sw, (double)r[iCol], iCol == dt.Columns.Count - 1);
							else if (r[iCol].GetType() == typeof(float))
								Utilities.WriteCSVField(sw, (float)r[iCol], iCol == dt.Columns.Count - 1);
							else if (r[iCol].GetType() == typeof(DateTime))
								Utilities.WriteCSVField(sw, (DateTime)r[iCol], (((DateTime)r[iCol]).TimeOfDay), iCol == dt.Columns.Count - 1);
							else
								Utilities.WriteCSVField(sw, r[iCol] as string, iCol == dt.Columns.Count - 1);
						}
						//batch deletion can work for ~300k records at a time, we don't want to hit that, so we do it here
						if (bFirst)
							bFirst = false;
						else
							sbKeys.Append(",");
						// PK_Index must unbox as long; the keys are gathered as a comma-separated
						// list for the IN clause.
						sbKeys.Append((long)r["PK_Index"]);
						// Every 10000 rows, the writer is flushed before the DELETE runs, so those
						// rows have reached the file before they are removed from the table.
						if (iCount >= 10000)
						{
							sw.Flush();
							logger.Debug(string.Format("Finalizing {0} records", iCount));
							sql = "DELETE FROM gm_history WHERE PK_Index IN (" + sbKeys.ToString() + ")";
							nq.Reset(sql);
							nq.Run();
							sbKeys.Clear();
							iCount = 0;
							bFirst = true;
						}
					}
					// This deletes the batch that is left over. For example, 25000 rows give two
					// deletes of 10000 inside the loop and one of 5000 here.
					if (iCount > 0)
					{
						sw.Flush();
						logger.Debug(string.Format("Finalizing {0} records", iCount));
						sql = "DELETE FROM gm_history WHERE PK_Index IN (" + sbKeys.ToString() + ")";
						nq.Reset(sql);
						nq.Run();
					}
					nq.Close();
				}		//while (true)
			}
			catch (Exception ex)
			{
				// On failure the event is moved to one hour from now. If that falls on the next
				// day, FireTime is cleared instead; for example, a failure at 23:30 would give
				// 00:30 tomorrow, so it becomes null. The event is saved in both cases.
				logger.Error(ex, "Error archving GM data");
				e.FireTime = DateTime.Now.AddHours(1.0d);
				if (e.FireTime.Value.Date > DateTime.Today.Date)
					e.FireTime = null;
				e.Save(mConnMgr);

				//no compression if we had an error
				inCompress = false;
			}
			finally
			{
				// The writer must be closed before the file can be added to a zip and deleted.
				// Compression runs only when this window produced records and no error occurred.
				if (sw != null)
					sw.Close();
				if (inCompress && records > 0)
				{
					try
					{
						logger.Log("Compressing " + strPath);
						using (ZipFile zip = new ZipFile())
						{
							// The CSV is stored at the root of the archive. The zip is saved under
							// the same name with a .zip extension, and the CSV is then deleted
							// through fi, which still points at the .csv path.
							zip.AddFile(strPath, "");
							zip.CompressionLevel = CompressionLevel.BestCompression;
							zip.Comment = string.Format("Guardsman data for {0}-{1}", dtStart.ToShortDateString(), dtEnd.ToShortDateString());
							strPath = System.IO.Path.ChangeExtension(strPath, "zip");
							zip.Save(strPath);
							logger.Debug("Deleting " + fi.FullName);
							fi.Delete();
							logger.Log("Compressed file:  " + strPath);
						}	//using zip
					}
					catch (Exception ex1)
					{
						logger.Error(ex1, "Could not compress file");
					}
				}
				// A result row is added for every window, even one with zero records or an error.
				// The row shows the final path, which is the zip path when compression succeeded.
				ActionProcessor.TriggerResultRow res1 = new ActionProcessor.TriggerResultRow();
				res1.Fields = new string[] { dtStart.ToShortDateString(), dtEnd.ToShortDateString(), strPath, records.ToString() };
				res.Rows.Add(res1);
				logger.Log(string.Format("Archived {0} records", records));
			}
			// The window end is returned even after an error, so the caller moves on to the next
			// week.
			return dtEnd;
		}

		/// <summary>
		/// Converts the event code to an internal report type and calls the matching handler. The
		/// document expiration, photo processor and SDN update handlers are called without using a
		/// return value, so those cases, and any unlisted code, return null.
		/// </summary>
		private ActionProcessor.TriggerResult[] ProcessInternalReport(IUserInterface ui, Event e, ActionProcessor.TriggerData trigger, HQ.App.Logger logger)
		{
			ActionSys.EInternalReports eEventType = (ActionSys.EInternalReports)((int)e.EventCode);
			string pEvent = ActionSys.Event(eEventType);
			ui.ShowMessage("Processing Internal Report - " + pEvent);
			ActionProcessor.TriggerResult[] res = null;
			switch (eEventType)
			{
				case ActionSys.EInternalReports.eSimpleReport:
					res = Process_SimpleReport(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eActualShiftDeleted:
					res = ProcessActualShiftReports(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.ePermAssignmentDeleted:
					res = ProcessPAReports(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eCurrentScheduleAnalysis:
					res = ProcessScheduleAnalysisEvent(0, ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eIndefinteLeaveReport:
					res = ProcessIndefinteLeaveReport(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eLeaveValidation:
					res = ValidateLeaves(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eOverdueInventory:
					res = ProcessOverdueInventoryReport(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eVerifyClients:
					res = ValidateClients(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eAuthorizationExp:
				case ActionSys.EInternalReports.eAuthorizationExpFuture:
					// Both authorization cases share one handler; the flag tells it whether the
					// future variant was chosen.
					res = CheckAuthorizationExpirations(ui, e, trigger, logger, eEventType == ActionSys.EInternalReports.eAuthorizationExpFuture);
					break;
				case ActionSys.EInternalReports.eDocumentExp:
					CheckDocumentExpirations(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eProcessCompletedDeductions:
					res = ProcessCompletedDeductions(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eApplicantExpiration:
					res = ProcessExpiredApplicants(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eLicenseChecks:
				case ActionSys.EInternalReports.eLicenseChecksWOEmpNotify:
					// Both license check cases share one handler; the flag is true only for
					// eLicenseChecks and false for the variant without employee notification.
					res = ProcessLicenseChecks(ui, e, trigger, logger, eEventType == ActionSys.EInternalReports.eLicenseChecks);
					break;
				case ActionSys.EInternalReports.eSkillChecks:
					res = ProcessSkillChecks(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.ePhotoProcessor:
					ProcessImages(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eQCEmailer:
					res = ProcessQCEmailer(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eBadgeCheckPickups:
					res = ProcessBadgePickups(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eProcessHUBZoneChecks:
					res = ProcessHUBZoneChecks(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eTexasNewHires:
					res = ProcessTXNewHires(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eRandomTestSelection:
					res = ProcessEmployeeEvent_RandomTests(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eOTAnalysis:
					res = Process_OTAnalysisReport(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eTWCReport:
					res = Process_TWCReport(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eOpenCSReport:
					res = Process_CSReport(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eOpenIRReport:
					res = Process_IRReport(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eUpdateSDNDatabase:
					ProcessSDNUpdate(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eTestExport:
					res = ProcessTestExport(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eTurnoverReport:
					res = ProcessTurnoverReport(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eUserDefinedSQL:
					res = ProcessUserDefinedSQL(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.eOpenPostsNotification:
					res = OpenPostsNotifications(ui, e, trigger, logger);
					break;
				case ActionSys.EInternalReports.ePolyContractSummary:
					res = PolyContractSummary(ui, e, trigger, logger);
					break;
				default:
					break;
			}
			ui.ClearMessage();
			return res;
		}

		#region Polygraph contract summaries
		/// <summary>
		/// Options: 0 is the period type, 1 is the period count, 2 is the contract, 3 is the
		/// examiner license type, 4 is the certification type and 5 turns on the month breakdown.
		/// From these it computes a date range, runs one query over the contract's test series and
		/// builds five sections from the same rows.
		/// </summary>
		private TriggerResult[] PolyContractSummary(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			string strTitle = "Polygraph Contract Summary Report";

			//get settings from trigger conditions
			PrimaryKey pkContract = null;
			PrimaryKey pkLicenseType = null;
			PrimaryKey pkCertificationType = null;
			int iPeriodType = 0;
			int iPeriodCount = 1;
			bool bUseMonthBreakdown = true;
			List<TriggerConditions.CTriggerOptions> optionList = TriggerConditions.GetTriggerOptions(mConnMgr, PrimaryKey.EOwner.eEventReport, e.EventCode, trigger.Category, trigger.Key, true);
			object oVal = TriggerConditions.GetTriggerOptionValue(optionList, 0);
			if (oVal != null)
				iPeriodType = (int)oVal;
			oVal = TriggerConditions.GetTriggerOptionValue(optionList, 1);
			// The count arrives as a decimal, while the period type at index 0 is unboxed directly
			// as int.
			if (oVal != null)
				iPeriodCount = (int)(decimal)oVal;
			oVal = TriggerConditions.GetTriggerOptionValue(optionList, 2);
			if (oVal != null)
				pkContract = new PrimaryKey(oVal, PrimaryKey.EOwner.eUnknown);
			oVal = TriggerConditions.GetTriggerOptionValue(optionList, 3);
			if (oVal != null)
				pkLicenseType = new PrimaryKey(oVal, PrimaryKey.EOwner.eUnknown);
			oVal = TriggerConditions.GetTriggerOptionValue(optionList, 4);
			if (oVal != null)
				pkCertificationType = new PrimaryKey(oVal, PrimaryKey.EOwner.eUnknown);
			oVal = TriggerConditions.GetTriggerOptionValue(optionList, 5);
			if (oVal != null)
				bUseMonthBreakdown = (bool)oVal;

			//setup boundaries dates
			DateTime dtEnd = DateTime.Today;
			// With the month breakdown, the end moves to the first of the current month, which
			// leaves out the partial current month. For example, months with a count of 3 then
			// cover exactly the three previous full months.
			if (bUseMonthBreakdown)
				dtEnd = new DateTime(dtEnd.Year, dtEnd.Month, 1);
			DateTime dtStart;
			switch (iPeriodType)
			{
				case 0:		//days
					dtStart = dtEnd.AddDays(-1 * iPeriodCount);
					break;
				case 1:		//weeks
					dtStart = dtEnd.AddDays(-7 * iPeriodCount);
					break;
				case 2:		//months
					dtStart = dtEnd.AddMonths(-1 * iPeriodCount);
					break;
				case 3:		//years
					dtStart = dtEnd.AddYears(-1 * iPeriodCount);
					break;
				case 4:		//year to date
					// Year to date runs from January 1 of the end date's year. With the month
					// breakdown, that end is the first of the current month.
					dtStart = new DateTime(dtEnd.Year, 1, 1);
					break;
				case 5:		//full year before this year, by month
					// Covers the whole previous calendar year; the end becomes January 1 of the
					// current year.
					dtStart = new DateTime(dtEnd.Year - 1, 1, 1);
					dtEnd = dtStart.AddYears(1);
					break;
				default:
					logger.Error("Cannot process polygraph contract summary report.  Unknown period " + iPeriodType);
					return null;
			}

			ui.ShowMessage("Gathering data for " + strTitle);
			// Each test series is joined to its top-level result (ParentTest IS NULL), examiner,
			// examiner user, site and address. The examiner's license and certification are joined
			// by the two license type parameters. Rows are kept when they belong to the contract,
			// have bit 4 of Locked clear, and have a test date in the half-open range.
			string sql = "SELECT testseries.PK_Index AS TestSeriesKey, testseries.FK_Employees AS ExamineeKey," +
				"users.FullName, testexaminers.PK_Index AS ExaminerKey, testresults.TestDate," +
				"employees.FirstName, employees.LastName," +
				"licenses.Num1 AS License, licenses.Exp, Certification.Num1 AS Certificate, Certification.Exp AS CertExp," +
				"sites.PK_Index AS SiteKey, sites.Name AS SiteName, addresses.Address, addresses.City, addresses.State, addresses.Zip " +
				"FROM testseries LEFT JOIN employees ON testseries.FK_Employees=employees.PK_Index " +
				"LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index AND testresults.ParentTest IS NULL " +
				"LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index " +
				"LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index " +
				"LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index " +
				"LEFT JOIN licenses ON licenses.FK_Employees=users.FK_Employees AND licenses.FK_LicenseTypes=@ExaminerLicense " +
				"LEFT JOIN licenses AS Certification ON Certification.FK_Employees=users.FK_Employees AND Certification.FK_LicenseTypes=@ExaminerCert " +
				"LEFT JOIN sites ON testseries.Location=sites.PK_Index " +
				"LEFT JOIN addresses ON addresses.FK_Sites=sites.PK_Index " +
				"WHERE poly_auths.FK_Contracts=@ContractKey AND (testseries.Locked & @Locked)=0 " +
				"AND testresults.TestDate>=@StartDate AND testresults.TestDate<@EndDate";
			Query q = new Query(mConnMgr, sql, "employees");
			q.AddInputParameter("@ContractKey", pkContract);
			q.AddInputParameter("@Locked", 4);
			q.AddInputParameter("@StartDate", dtStart);
			q.AddInputParameter("@EndDate", dtEnd);
			q.AddInputParameter("@ExaminerLicense", pkLicenseType);
			q.AddInputParameter("@ExaminerCert", pkCertificationType);
			DataTable dt = q.Run();
			q.Close();

			ActionProcessor.TriggerResult res = new ActionProcessor.TriggerResult();
			// The range end is exclusive, so the last day shown is one day before dtEnd.
			res.EventDetails = string.Format("This report is for polygraph reporting purposes and covers {0} - {1}.", dtStart.ToShortDateString(), dtEnd.AddDays(-1.0).ToShortDateString());
			res.EventName = strTitle;

			//create data sections - one per request of data -- retain examiner order from a list
			res.Sections = new List<TriggerResultSection>();

			//do examiner analysis first and keep list to be in same order
			List<PCS_Examiner> examiners = CreateExaminerSummary(dt);
			// The examiner list is built once and passed to later sections, so they keep the same
			// examiner order.
			res.Sections.Add(ProcessPolyContractSummarySection_Examiners(examiners, ui, e, trigger, logger));
			res.Sections.Add(ProcessPolyContractSummarySection_ExamLength(dt, examiners, ui, e, trigger, logger));
			res.Sections.Add(ProcessPolyContractSummarySection_Videos(dt, dtStart, dtEnd, ui, e, trigger, logger));
			res.Sections.Add(ProcessPolyContractSummarySection_Hearings(dt, dtStart, dtEnd, ui, e, trigger, logger));
			res.Sections.Add(ProcessPolyContractSummarySection_Locations(dt, examiners, ui, e, trigger, logger));

			// Ends the progress task opened while the sections were built.
			ui.StopTask();

			return new TriggerResult[] { res };
		}

		/// <summary>
		/// Collects one PCS_Examiner per distinct examiner in the rows. Rows without an examiner
		/// are skipped. A repeat of the previous row's examiner is skipped cheaply, and other
		/// repeats are found with Find. For example, keys 5, 5, 3, 5 add 5, skip the second 5, add
		/// 3, then find 5 in the list. The list is sorted by PCS_Examiner's own ordering.
		/// </summary>
		private List<PCS_Examiner> CreateExaminerSummary(DataTable dt)
		{
			List<PCS_Examiner> list = new List<PCS_Examiner>();
			long lastIndex = 0;
			foreach (DataRow r in dt.Rows)
			{
				if (r.IsNull("ExaminerKey"))
					continue;
				long examiner = (long)r["ExaminerKey"];
				if (examiner == lastIndex)
					continue;
				lastIndex = examiner;
				PCS_Examiner e = list.Find(ex => ex.Key == examiner);
				if (e == null)
				{
					// An examiner's details are taken from the first row seen for that examiner.
					e = new PCS_Examiner(r);
					list.Add(e);
				}
			}
			list.Sort();
			return list;
		}

		/// <summary>
		/// Produces one row per examiner, in the shared sorted order, showing the name, the license
		/// number with its expiry, and the certification expiry. A missing expiry date is shown as
		/// blank text.
		/// </summary>
		private TriggerResultSection ProcessPolyContractSummarySection_Examiners(List<PCS_Examiner> examiners, IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
		{
			//create output
			TriggerResultSection trs = new TriggerResultSection();
			trs.Rows = new List<TriggerResultRow>();
			trs.Columns = new string[] { "Examiner", "Examiner License", "Certification Exp" };
			trs.SectionName = "Examiners";
			trs.SectionDetails = "";

			ui.StartTask("Processing data for " + trs.SectionName, false);

			foreach (PCS_Examiner ex in examiners)
			{
				string strExp = ex.LicenseExp.HasValue ? ex.LicenseExp.Value.ToShortDateString() : "";
				string strLicense = ex.License + "  Exp: " + strExp;
				string strCertExp = ex.CertExp.HasValue ? ex.CertExp.Value.ToShortDateString() : "";
				TriggerResultRow row = new TriggerResultRow();
				trs.Rows.Add(row);
				row.Key = ex.Key;
				row.KeyOwner = PrimaryKey.EOwner.eTestExaminer;
				row.Fields = new string[] { ex.Name, strLicense, strCertExp };
				// ActionsField is -1 here rather than an index into Fields.
				row.ActionsField = -1;
			}
			return trs;
		}
		#endregion
	}
}
