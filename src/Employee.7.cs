/*
 * Builds an employee's schedule report for a date range and then saves it as a PDF, emails it,
 * prints it or shows it, depending on option flags. PrintSchedule loads the employee row, gathers
 * shifts through LoadActualShifts (plus permanent schedules when the range reaches the present),
 * and fills the report's subreports from tables built in memory and from address, phone, email and
 * pickup queries. LoadActualShifts reads shift rows joined up through shift, post, site, contract
 * and client, drops unwanted rows, and attaches supervisors, leave notes and a site address
 * through SetupAddress. One Query object is reused throughout, so each step must Reset it, add its
 * parameters and only then Run.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text;
using Microsoft.CognitiveServices.Speech;
using System.Net.Mail;
using System.Net;

namespace HQ
{
	public partial class Employee : IDisposable
	{
		/// <summary>
		/// Returns without output unless exactly one employee row matches and its classification is
		/// employee or applicant, or when no shifts are found in the range.
		/// </summary>
		public static void PrintSchedule(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, DateTime inStart, DateTime inEnd, string inComment, string inExportToPath, Printer inPrinter, EPrintScheduleOptions inOptions, string inFromAddress)
		{
			string Sql = "SELECT employees.*, ranks.Descr AS `Rank` FROM employees" + " LEFT JOIN ranks ON employees.FK_Ranks=ranks.PK_Index" + " WHERE employees." + PrimaryKey.WhereClause;
			Query Query = new Query(inConnMgr, Sql, "employees");
			inEmployeeKey.AddWhereParms(Query);
			DataTable EmpData = Query.Run();
			Query.Close();
			if (EmpData.Rows.Count != 1)
				return;
			EClassification EmpClass = (EClassification)(Int64)EmpData.Rows[0]["Classification"];
			if (EmpClass != EClassification.eEmployee && EmpClass != EClassification.eApplicant)
				return;

			HQ.Reports.ReportProxy ReportPrinter = new HQ.Reports.ReportProxy("HQ.Reports.EmpSchedule", EmpData, inConnMgr, true, null);
			string empid = EmpData.Rows[0]["EmployeeID"] as string;
			string empName = String.Format("{0} {1}", EmpData.Rows[0]["FirstName"], EmpData.Rows[0]["LastName"]);

			var AShifts = LoadActualShifts(inConnMgr, inEmployeeKey, inStart, inEnd);
			// Permanent schedules are merged into the same list only when the range ends now or
			// later, so a fully past range shows only recorded shifts.
			if (inEnd >= DateTime.Now)
				LoadPermanentSchedules(inConnMgr, AShifts, inEmployeeKey, inStart, inEnd);
			if (AShifts.Count == 0)
				return;     // no schedules for this employee
			AShifts.Sort(new SPrintShiftDataComparer());
			//this is uses for sch_actualshifts including the subtable "sites" data
			EmpData = new DataTable("sch_actualshifts");
			EmpData.Columns.Add("AssignmentName");
			EmpData.Columns.Add("ShiftName");
			EmpData.Columns.Add("PostName");
			EmpData.Columns.Add("SiteName");
			EmpData.Columns.Add("ContractName");
			EmpData.Columns.Add("ClientName");
			EmpData.Columns.Add("StartDate").DataType = typeof(DateTime);
			EmpData.Columns.Add("EndDate").DataType = typeof(DateTime);
			EmpData.Columns.Add("AssignmentComments");
			EmpData.Columns.Add("ShiftComments");
			EmpData.Columns.Add("PostComments");
			EmpData.Columns.Add("SiteComments");
			EmpData.Columns.Add("ContractComments");
			EmpData.Columns.Add("ClientComments");
			EmpData.Columns.Add("AssignmentUniforms");
			EmpData.Columns.Add("ShiftUniform");
			EmpData.Columns.Add("PostLocation");
			EmpData.Columns.Add("SitePIN");
			EmpData.Columns.Add("PostPIN");
			EmpData.Columns.Add("Comments");
			EmpData.Columns.Add("PeriodStart").DataType = typeof(DateTime);
			EmpData.Columns.Add("PeriodEnd").DataType = typeof(DateTime);
			EmpData.Columns.Add("LeaveStatus");
			// Each shift becomes one detail row, and every row repeats the requested period bounds
			// so the subreport can print them.
			foreach (SPrintShiftData psd in AShifts)
			{
				DataRow newRow = EmpData.NewRow();
				newRow["AssignmentName"] = psd.AssignmentName;
				newRow["ShiftName"] = psd.ShiftName;
				newRow["PostName"] = psd.PostName;
				newRow["SiteName"] = psd.SiteName;
				newRow["ContractName"] = psd.ContractName;
				newRow["ClientName"] = psd.ClientName;
				newRow["StartDate"] = psd.Start;
				newRow["EndDate"] = psd.End;
				newRow["AssignmentComments"] = psd.AssignmentComments;
				newRow["ShiftComments"] = psd.ShiftComments;
				newRow["PostComments"] = psd.PostComments;
				newRow["SiteComments"] = psd.SiteComments;
				newRow["ContractComments"] = psd.ContractComments;
				newRow["ClientComments"] = psd.ClientComments;
				newRow["AssignmentUniforms"] = psd.AssignmentUniforms;
				newRow["ShiftUniform"] = psd.ShiftUniforms;
				newRow["PostLocation"] = psd.PostLocation;
				newRow["SitePIN"] = psd.SitePIN;
				newRow["PostPIN"] = psd.PostPIN;
				newRow["PeriodStart"] = inStart;
				newRow["PeriodEnd"] = inEnd;
				newRow["LeaveStatus"] = psd.LeaveStatus;
				EmpData.Rows.Add(newRow);
			}
			ReportPrinter.Subreports["SchDetails"].SetDataSource(EmpData);

			// Clearing rows keeps the existing columns, so the site table is the shift table plus
			// four address columns; PeriodStart, PeriodEnd and LeaveStatus stay empty here.
			EmpData.Rows.Clear();
			EmpData.Columns.Add("Address");
			EmpData.Columns.Add("City");
			EmpData.Columns.Add("State");
			EmpData.Columns.Add("Zip");
			// this is uses for sch_actualshifts including the subtable "sites" data
			// seperate by sites unique with assignments and shifts in another table.
			List<SPrintShiftData> ProcessedShifts = new List<SPrintShiftData>();
			// Keeps only the first shift seen for each AssignmentKey, so after sorting each
			// assignment contributes one site row, found by a linear scan of the shifts already
			// kept.
			foreach (SPrintShiftData psd in AShifts)
			{
				bool exists = false;
				foreach (SPrintShiftData psdItem in ProcessedShifts)
				{
					if (psd.AssignmentKey == psdItem.AssignmentKey)
					{
						exists = true;
						break;
					}
				}
				if (!exists)
				{
					DataRow newRow = EmpData.NewRow();
					newRow["AssignmentName"] = psd.AssignmentName;
					newRow["ShiftName"] = psd.ShiftName;
					newRow["PostName"] = psd.PostName;
					newRow["SiteName"] = psd.SiteName;
					newRow["ContractName"] = psd.ContractName;
					newRow["ClientName"] = psd.ClientName;
					newRow["StartDate"] = psd.Start;
					newRow["EndDate"] = psd.End;
					newRow["AssignmentComments"] = psd.AssignmentComments;
					newRow["ShiftComments"] = psd.ShiftComments;
					newRow["PostComments"] = psd.PostComments;
					newRow["SiteComments"] = psd.SiteComments;
					newRow["ContractComments"] = psd.ContractComments;
					newRow["ClientComments"] = psd.ClientComments;
					newRow["AssignmentUniforms"] = psd.AssignmentUniforms;
					newRow["ShiftUniform"] = psd.ShiftUniforms;
					newRow["PostLocation"] = psd.PostLocation;
					newRow["SitePIN"] = psd.SitePIN;
					newRow["PostPIN"] = psd.PostPIN;
					newRow["Address"] = psd.Address;
					newRow["City"] = psd.City;
					newRow["State"] = psd.State;
					newRow["Zip"] = psd.Zip;

					// The combined comment lists the supervisor heading and names first, then
					// contract, site, post, shift and assignment comments in that order;
					// AddComment decides how the parts are joined.
					StringBuilder sb = new StringBuilder();
					if (psd.Supervisors != null && psd.Supervisors.Length > 0)
					{
						SPrintShiftData.AddComment(sb, "Supervisors");
						SPrintShiftData.AddComment(sb, psd.Supervisors);
					}


					SPrintShiftData.AddComment(sb, psd.ContractComments);
					SPrintShiftData.AddComment(sb, psd.SiteComments);
					SPrintShiftData.AddComment(sb, psd.PostComments);
					SPrintShiftData.AddComment(sb, psd.ShiftComments);
					SPrintShiftData.AddComment(sb, psd.AssignmentComments);
					newRow["Comments"] = sb.ToString();
					EmpData.Rows.Add(newRow);
					ProcessedShifts.Add(psd);
				}
			}
			ReportPrinter.Subreports["SiteDetail"].SetDataSource(EmpData);

			Sql = "SELECT * FROM addresses WHERE FK_Employees=@FK_Employees";
			Query = new Query(inConnMgr, Sql, "addresses");
			inEmployeeKey.AddWhereParms(Query, "@FK_Employees");
			EmpData = Query.Run();
			ReportPrinter.Subreports["Addresses"].SetDataSource(EmpData);

			Sql = "SELECT * FROM phonenums WHERE FK_Employees=@FK_Employees";
			Query.Reset(Sql);
			inEmployeeKey.AddWhereParms(Query, "@FK_Employees");
			EmpData = Query.Run();
			ReportPrinter.Subreports["PhoneNumbers"].SetDataSource(EmpData);

			// get email data so we can email the schedule
			Sql = "SELECT * FROM emails WHERE FK_Employees=@FK_Employees";
			Query.Reset(Sql);
			inEmployeeKey.AddWhereParms(Query, "@FK_Employees");
			EmpData = Query.Run();
			ReportPrinter.Subreports["Emails"].SetDataSource(EmpData);
			List<string> EmailList = null;
			// Addresses are collected only when emailing is requested and at least one email row
			// exists; otherwise EmailList stays null and CanEmail below is false.
			if (EmpData.Rows.Count > 0 && (inOptions & EPrintScheduleOptions.eEmailSchedules) != 0)
			{
				EmailList = new List<string>(EmpData.Rows.Count);
				foreach (DataRow von in EmpData.Rows)
					EmailList.Add(von["Address"] as string);
			}



			// Hides four contact and print-time sections as a group; the comment below explains
			// why section 3 is included.
			if ((inOptions & EPrintScheduleOptions.eSuppressContactInfo) != 0)
			{
				ReportPrinter.SuppressSection("DetailSection3", true);
				ReportPrinter.SuppressSection("DetailSection7", true);
				ReportPrinter.SuppressSection("DetailSection8", true);
				ReportPrinter.SuppressSection("DetailSection6", true);
				// Section 3 is the section that holds the date/time a schedule was printed.   We don't need to know this if the contact info isnt priunted.
			}


			// A fresh Comments table holds the caller's comment, if any, followed by one line for
			// each pickup that is not yet complete.
			EmpData = new DataTable("Comments");
			EmpData.Columns.Add("Comment");
			if (inComment != null)
			{
				DataRow row = EmpData.NewRow();
				row["Comment"] = inComment;
				EmpData.Rows.Add(row);
			}
			Sql = "SELECT receivables.Descr FROM pickups INNER JOIN receivables ON " /// notice the space at the end!
				  + "pickups.FK_Receivables=receivables.PK_Index " + "WHERE FK_Employees=@FK_Employees AND Complete=@Complete";
			Query.Reset(Sql);
			inEmployeeKey.AddWhereParms(Query, "@FK_Employees");
			Query.AddInputParameter("@Complete", 0);
			foreach (DataRow von in Query.Run().Rows)
			{
				DataRow row = EmpData.NewRow();
				string descr = von["Descr"] as string;
				// The verb agrees with the last letter of the description, so "Boots" gets "are"
				// and "Badge" gets "is"; the localized template takes the description as {0} and
				// the verb as {1}.
				row["Comment"] = string.Format(EmployeeLocalization.s_ReadyForPickup, descr, descr[descr.Length - 1] == 's' ? "are" : "is");
				EmpData.Rows.Add(row);
			}
			ReportPrinter.Subreports["Comments"].SetDataSource(EmpData);
			// With neither a caller comment nor a pending pickup, the comments section is hidden.
			if (EmpData.Rows.Count == 0)
				ReportPrinter.SuppressSection("DetailSection9", true);

			bool CanEmail = EmailList != null && EmailList.Count > 0;
			bool CanSaveToDisk = (inOptions & EPrintScheduleOptions.eExportSchedules) != 0 && inExportToPath != null && inExportToPath.Length > 0;
			// Printing happens when asked for, or as a fallback when neither email nor export will
			// run; for example, with only eEmailSchedules set and no email on file, the schedule
			// is printed instead.
			bool PrintIt = (inOptions & EPrintScheduleOptions.ePrintAlso) != 0 || (!CanEmail && !CanSaveToDisk);
			if (CanSaveToDisk)
			{
				// A backslash is inserted only if the export path lacks one, so "C:\out" and
				// "C:\out\" both give "C:\out\<EmployeeID>_<MMddyyyy>.pdf".
				string filename = String.Format("{0}{1}{2}_{3}.pdf", inExportToPath, inExportToPath[inExportToPath.Length - 1] == '\\' ? "" : "\\", empid, inStart.ToString("MMddyyyy"));
				ReportPrinter.ExportToDisk(HQ.Reports.ReportProxy.EFormat.ePDF, filename);
			}
			if (CanEmail)
			{
				// The localized template stores line breaks as the two characters backslash and n,
				// which are turned into real newlines; {0} is the name and {1} and {2} are the
				// short start and end dates.
				string body = String.Format(EmployeeLocalization.s_SchEmail.Replace("\\n", "\n"), empName, inStart.ToShortDateString(), inEnd.ToShortDateString());
				string subject = String.Format("Schedule for {0}", inStart.ToString("MM-dd-yyyy"));
				string attachname = String.Format("{0}.pdf", subject);

				string fromaddr = inFromAddress;
				// Without an explicit sender, the logged-in user's Email is used if that user is
				// known and the value is non-empty; otherwise fromaddr stays null.
				if (fromaddr == null && inConnMgr.UserKey != null)
				{
					Sql = "SELECT Email FROM users WHERE " + PrimaryKey.WhereClause;
					Query.Reset(Sql);
					inConnMgr.UserKey.AddWhereParms(Query);
					EmpData = Query.Run();
					if (EmpData.Rows.Count > 0 && ((string)EmpData.Rows[0]["Email"]).Length > 0)
						fromaddr = EmpData.Rows[0]["Email"] as string;
				}
				// The SMTP host and credentials come from server values, each with a fallback
				// passed in the call.
				SmtpClient emailClient = new SmtpClient(inConnMgr.GetServerValue("MAIL_SMTPServer", "smtp.mailhost.example", false));
				emailClient.Credentials = new System.Net.NetworkCredential(inConnMgr.GetServerValue("MAIL_Username", "it@mailhost.example", false), inConnMgr.GetServerValue("MAIL_Password", "<MAIL_PASSWORD>", false));

				// The first address receives the message and every other address is copied in as
				// CC.
				var em = new MailMessage(fromaddr, EmailList[0], subject, body);
				if (EmailList.Count > 1)
					for (int i = 1; i < EmailList.Count; i++)
						em.CC.Add(EmailList[i]);
				var att = new Attachment(ReportPrinter.ExportToStream(HQ.Reports.ReportProxy.EFormat.ePDF), attachname);
				em.Attachments.Add(att);
				emailClient.Send(em);
			}
			if (PrintIt)
			{
				// On-screen display replaces printing; printer setup and duplex apply only to the
				// paper path.
				if ((inOptions & EPrintScheduleOptions.eShowOnScreen) != 0)
				{
					ReportPrinter.DisplayReport("Employee Schedule");
				}
				else
				{
					if (inPrinter != null)
						inPrinter.SetupReport(ReportPrinter);
					if ((inOptions & EPrintScheduleOptions.eUseDuplex) != 0)
						ReportPrinter.Duplex = true;
					ReportPrinter.PrintToPrinter(1, true, 0, 999);
				}
			}
			// The shared Query and the report proxy are released only here at the end, after all
			// output steps have run.
			Query.Close();
			ReportPrinter.Close();
			ReportPrinter.Dispose();
		}

		/// <summary>
		/// Returns SPrintShiftData for the employee's assigned, non-cancelled shifts that start
		/// inside the range. It also includes a shift that starts exactly one day before inStart
		/// and ends exactly at inStart, such as a 24-hour shift ending at midnight on the first
		/// day. Rows come back ordered by ScheduledStart.
		/// </summary>
		static List<SPrintShiftData> LoadActualShifts(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, DateTime inStart, DateTime inEnd)
		{
			string Sql = "SELECT sch_actualshifts.PK_Index, sch_actualshifts.Status," +
				  " ScheduledStart, ScheduledEnd, ActualStart, ActualEnd," +
				  "sch_assignments.PK_Index AS AssignmentKey, sites.PK_Index AS SiteKey," +
				  "sch_assignments.Name AS AssignmentName, sch_shifts.Name AS ShiftName, posts.Name AS PostName," +
				  "sites.PK_Index AS SiteKey, sites.Name AS SiteName, contracts.Name AS ContractName, clients.Name AS ClientName," +
				  "clients.Comments AS ClientComments, contracts.Descr AS ContractComments," +
				  "sch_assignments.Comments AS AssignmentComments, sch_assignments.Uniform AS AssignmentUniform," +
				  "sch_shifts.Comment AS ShiftComments, sch_shifts.Uniform AS ShiftUniform," +
				  "posts.Comments AS PostComments, posts.Location AS PostLocation, posts.PIN AS PostPIN," +
				  "sites.Comments AS SiteComments, sites.PIN AS SitePIN," +
				  "(SELECT COUNT(*) FROM leaves WHERE leaves.FK_Employees=@FK_Employees AND StartDate>=@StartDate AND EndDate<=@EndDate) AS HasLeaves" +
				  " FROM sch_actualshifts " +
				  " LEFT JOIN sch_assignments ON sch_actualshifts.FK_Assignments=sch_assignments.PK_Index" +
				  " LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index" +
				  " LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index" +
				  " LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index" +
				  " LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index" +
				  " LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index" +
				  " WHERE FK_Employees=@FK_Employees " +
				  "  AND ((ScheduledStart>=@StartDate1 AND ScheduledStart<=@EndDate)" +
				  "      OR (ScheduledStart=@StartDate2 AND ScheduledEnd=@StartDate1))" +  // ref#1750
				  " ORDER BY ScheduledStart";
			Query Query = new Query(inConnMgr, Sql, "sch_actualshifts");
			Query.AddInputParameter("@FK_Employees", inEmployeeKey);
			Query.AddInputParameter("@StartDate", inStart);
			Query.AddInputParameter("@StartDate1", inStart);
			Query.AddInputParameter("@StartDate2", inStart.AddDays(-1));
			Query.AddInputParameter("@EndDate", inEnd);
			DataTable Dt = Query.Run();

			List<SPrintShiftData> list = new List<SPrintShiftData>(Dt.Rows.Count);
			DataTable LeavesData = null;
			// HasLeaves is the same subquery count on every row, so the first row is enough to
			// decide whether to load the leave rows.
			if (Dt.Rows.Count > 0 && Query.ExtractBool(Dt.Rows[0], "HasLeaves", false))
			{
				Sql = "SELECT * FROM leaves WHERE FK_Employees=@FK_Employees AND StartDate>=@StartDate AND EndDate<=@EndDate";
				Query.Reset(Sql);
				Query.AddInputParameter("@FK_Employees", inEmployeeKey);
				Query.AddInputParameter("@StartDate", inStart);
				Query.AddInputParameter("@EndDate", inEnd);
				LeavesData = Query.Run();
			}

			foreach (DataRow dr in Dt.Rows)
			{
				// Status is a flag set stored as a byte; a row is kept only when the eAssigned bit
				// is set and the eCancelled bit is clear.
				ActualShift.EStatus status = (ActualShift.EStatus)(byte)dr["Status"];
				if ((status & ActualShift.EStatus.eCancelled) != 0)
					continue;
				if ((status & (ActualShift.EStatus.eAssigned)) == 0)
					continue;
				DateTime start = (DateTime)dr["ScheduledStart"], end = (DateTime)dr["ScheduledEnd"];
				var SupList = GetSupervisorsForActualShift(inConnMgr, new PrimaryKey(dr, "PK_Index"));
				var supBuilder = new StringBuilder();
				// Supervisors are skipped when they are the employee themselves, a management type
				// with EEOWeight 0, a type value above 20, or have no phone number; each one kept
				// adds a tab-indented "name phone" line.
				foreach (var sup in SupList)
				{
					if (sup.EmployeeKey == inEmployeeKey)
						continue;
					if (sup.Type == Supervisor.EType.eManagement && sup.EEOWeight == 0)
						continue;
					if ((int)sup.Type > 20)
						continue;
					if (string.IsNullOrEmpty(sup.PhoneNumber))
						continue;
					SPrintShiftData.AddComment(supBuilder, "\t" + sup.Name + " " + PhoneNumFilter.Format(sup.PhoneNumber));
				}
				SPrintShiftData sd = new SPrintShiftData();

				sd.Status = (ActualShift.EStatus)(byte)dr["Status"];
				sd.AssignmentKey = dr.IsNull("AssignmentKey") ? null : new PrimaryKey(dr, "AssignmentKey");
				sd.Start = start;
				sd.End = end;
				sd.ShiftName = dr["ShiftName"] as string;
				sd.SiteName = dr["SiteName"] as string;
				sd.PostName = dr["PostName"] as string;
				sd.AssignmentComments = dr["AssignmentComments"] as string;
				sd.AssignmentName = dr["AssignmentName"] as string;
				sd.AssignmentUniforms = dr["AssignmentUniform"] as string;
				sd.ClientComments = dr["ClientComments"] as string;
				sd.ClientName = dr["ClientName"] as string;
				sd.ContractComments = dr["ContractComments"] as string;
				sd.ContractName = dr["ContractName"] as string;
				sd.PostComments = dr["PostComments"] as string;
				sd.PostLocation = dr["PostLocation"] as string;
				sd.ShiftComments = dr["ShiftComments"] as string;
				sd.ShiftUniforms = dr["ShiftUniform"] as string;
				sd.SiteComments = dr["SiteComments"] as string;
				sd.SitePIN = dr["SitePIN"] as string;
				sd.PostPIN = dr["PostPIN"] as string;
				sd.Supervisors = supBuilder.ToString();

				// The item is already in the list when SetupAddress and the leave loop fill in its
				// address and leave status later.
				list.Add(sd);

				// SetupAddress resets the shared Query, which is safe here because Dt has already
				// been read into memory.
				SetupAddress(sd, dr["SiteKey"], Query);

				// A leave counts when its days overlap the shift's dates: for a shift from day 9
				// at 22:00 to day 10 at 06:00, a leave starting on day 10 still applies. Every
				// overlapping leave overwrites LeaveStatus, so the last match in the table wins,
				// and other statuses leave it unchanged.
				if (LeavesData != null && LeavesData.Rows.Count > 0)
				{
					foreach (DataRow row in LeavesData.Rows)
					{
						DateTime ld_start = (DateTime)row["StartDate"];
						DateTime? ld_end = row.IsNull("EndDate") ? null : (DateTime?)row["EndDate"];
						if (ld_start > sd.End.Date)         // if leave starts after shift
							continue;
						if (ld_end != null && ld_end < sd.Start.Date)    // if leave ends before shift
							continue;
						switch ((Leave.EStatus)(int)row["Status"])
						{
							case Leave.EStatus.eApproved:
							case Leave.EStatus.ePreApproved:
								sd.LeaveStatus = "*" + EmployeeLocalization.b_ASSchLeaveMsg;
								break;
							case Leave.EStatus.eComplete:
								sd.LeaveStatus = "*" + EmployeeLocalization.b_ASSchOnLeave;
								break;
							case Leave.EStatus.eCancelled:
								sd.LeaveStatus = "*" + EmployeeLocalization.b_ASSchLeaveCancelled;
								break;
							default:
								break;
						}

					}
				}
			}
			Query.Close();
			return list;
		}


		/// <summary>
		/// Reads the site's addresses with the caller's Query, so any earlier results from that
		/// Query must already be consumed. A single row is used as it is. With several rows, a row
		/// flagged ePrimary sets the address, and while no primary has been seen each row resets it
		/// to the first row. The result is the last primary row, or the first row when none is
		/// primary. With no rows, the address fields stay untouched.
		/// </summary>
		static void SetupAddress(SPrintShiftData sd, object inSiteKey, Query q)
		{
			string Sql = "SELECT Address, City, State, Zip, Options FROM addresses WHERE FK_Sites=@FK_Sites";
			q.Reset(Sql);
			q.AddInputParameter("@FK_Sites", inSiteKey);
			DataTable dt = q.Run();
			if (dt.Rows.Count > 0)
			{
				if (dt.Rows.Count == 1)
					SetupAddress(sd, dt.Rows[0]["Address"], dt.Rows[0]["City"], dt.Rows[0]["State"], dt.Rows[0]["Zip"]);
				else
				{
					bool fndPref = false;
					foreach (DataRow row in dt.Rows)
					{
						AddressSup.EOptions options = (AddressSup.EOptions)(int)row["Options"];
						if ((options & AddressSup.EOptions.ePrimary) != 0)
						{
							fndPref = true;
							SetupAddress(sd, row["Address"], row["City"], row["State"], row["Zip"]);
						}
						if (fndPref == false)
							SetupAddress(sd, dt.Rows[0]["Address"], dt.Rows[0]["City"], dt.Rows[0]["State"], dt.Rows[0]["Zip"]);
					}
				}
			}
		}


		/// <summary>
		/// Each value is converted with "as string", so DBNull or any value that is not a string
		/// becomes null.
		/// </summary>
		static void SetupAddress(SPrintShiftData sd, object inAddr, object inCity, object inState, object inZip)
		{
			sd.Address = inAddr as string;
			sd.City = inCity as string;
			sd.State = inState as string;
			sd.Zip = inZip as string;
		}
	}
}
