/*
 * Handles test events for the action processor. It routes test event codes to the polygraph,
 * scheduled-polygraph and MyTest handlers, and it sets up VerifEye exams and sends their link by
 * SMS and email. It also runs the lifecycle of a video request, which moves from Setup or Waiting
 * to Copying, then Ready, then Expired. ProcessVideoRequest drives that lifecycle by setting the
 * firing event's FireTime so the same event returns later. CheckForVideoFiles finds and registers
 * files on the shares, CopyVideoFiles publishes them and tells requesters, and DeleteVideoFiles
 * removes the files and rows once the request has expired. All database access goes through the
 * shared mConnMgr connection manager.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HQ.Data_Access;

using System.Threading.Tasks;
using HQ.RalleVia;

namespace HQ.ActionSys
{
    public partial class ActionProcessor : IDisposable
    {
        /// <summary>
        /// Casts the event code to ETestEvents and hands it to the handler for that group,
        /// returning that handler's TriggerResult. Codes with no handler here return null.
        /// </summary>
        private TriggerResult ProcessTestEvent(IUserInterface ui, Event e, TriggerData trigger, HQ.App.Logger logger)
        {
            switch ((Tests.ETestEvents)e.EventCode)
            {
                case Tests.ETestEvents.ePolygraphOpenedTest:
                case Tests.ETestEvents.ePolygraphCheckedIn:
                case Tests.ETestEvents.ePolygraphCompleted:
                case Tests.ETestEvents.ePolygraphCancelled:
                case Tests.ETestEvents.ePolygraphVoided:
                case Tests.ETestEvents.ePolygraphReviewed:
                case Tests.ETestEvents.ePolygraphNoShow:
                case Tests.ETestEvents.ePolygraphVideoRequest:
                case Tests.ETestEvents.ePolygraphVideoCopyRequest:
                case Tests.ETestEvents.ePolygraphISOFileRequest:
                    return ProcessPolygraphEvent(ui, e, trigger, logger);
                case Tests.ETestEvents.ePolygraphScheduled:
                case Tests.ETestEvents.ePolygraphReScheduled:
                case Tests.ETestEvents.ePolygraphReScheduledInt:
                    return ProcessPolygraphScheduledEvent(ui, e, trigger, logger);

                case Tests.ETestEvents.eMyTestCreated:
                case Tests.ETestEvents.eMyTestPaid:
                case Tests.ETestEvents.eMyTestScheduled:
                case Tests.ETestEvents.eMyTestReady:
                case Tests.ETestEvents.eMyTestCancelled:
                case Tests.ETestEvents.eMyTestReminder:
                    return ProcessMyTestEvent(ui, e, trigger, logger);

                // These codes are listed but grouped with default, so they return null just like
                // any code the switch does not name.
                case Tests.ETestEvents.ePolygraphSendReport:
                case Tests.ETestEvents.ePolygraphPaid:
                case Tests.ETestEvents.ePolygraphScheduledContact:
                case Tests.ETestEvents.eMyTestHolding:
                case Tests.ETestEvents.eMyTestCompleted:
                default:
                    return null;
            }
        }
        /// <summary>
        /// Acts only on events owned by a test series. It loads the exam and leaves quietly if the
        /// exam is not a valid VerifEye test or is already queued. It logs an error and stops if
        /// the subject or exam template is missing. Otherwise it makes sure a test link exists and
        /// then sends the instructions.
        /// </summary>
        private async Task ProcessVerifEye(IUserInterface ui, Event e, HQ.App.Logger logger)
        {
            if (e.Owner != PrimaryKey.EOwner.eTestSeries)
            {
                logger.Warning($"ProcessVerifEye - received request for {e.Owner}");
                return;
            }
            VerifEyeSupport.HQTest exam = new(mConnMgr, e.OwnerKey);
            // Every check below reads properties that this load fills in, so the await must finish
            // before any of them.
            await exam.GetTestData();
            if (!exam.IsValidVerifEyeTest)
            {
                return;
            }

            // Returning here stops repeat firings of the event from creating another link or
            // sending the instructions again.
            if (exam.QueuedTest != null)
            {
                // already processed
                return;
            }

            if (exam.Subject == null)
            {
                logger.Error("ProcessVerifEye - failed to create subject record");
                return;
            }
            if (exam.ExamTemplate == null)
            {
                logger.Error($"ProcessVerifEye - missing exam template ({exam.TestSeriesKey}) - check VerifEye mappings!");
                return;
            }

            // A link is created only when none was loaded; the null check after it catches a
            // creation that failed.
            if (exam.TestLink == null)
            {
                exam.TestLink = await VerifEyeSupport.VETestLink.Create(mConnMgr, exam, null);
            }
            if (exam.TestLink == null)
            {
                logger.Error("ProcessVerifEye - failed to create test link");
                return;
            }

            await SendVerifEyeInstructionalEmails(exam, ui, e, logger);
        }
        /// <summary>
        /// Builds a translated SMS and an HTML email that both carry the exam URL. The SMS goes to
        /// each cell or untyped phone, and one email goes to all addresses together. After each
        /// successful send, a note is recorded on the most specific key present: test series first,
        /// then schedule, then person.
        /// </summary>
        private async Task SendVerifEyeInstructionalEmails(VerifEyeSupport.HQTest exam, IUserInterface ui, Event e, HQ.App.Logger logger)
        {
            CLang inLang = exam.Lang;
            // The translator uses the exam's language, so the translated labels and the html lang
            // attribute below follow the examinee's language.
            CTranslator trans = new(mConnMgr, PrimaryKey.EOwner.eUnknown, inLang);

            // get company info

            CompanyInfo companyInfo = await GetCompanyInfoAsync(mConnMgr, exam.DivisionKey);

            // email and sms message may be generated - just do both on any errors, but log them

            List<(string Label, string Phone, string PhoneType, CountryCode Country)> phones = [];
            // Phone numbers come from the schedule first. The person's numbers are used only if
            // the schedule gives none; for example, a schedule with no numbers and a person with
            // two means both of the person's numbers are tried.
            if (exam.ScheduleKey != null)
            {
                phones.AddRange(await GetPhoneNums(exam.ScheduleKey, exam.ScheduleKey.Owner));
            }
            if (phones.Count == 0 && exam.PersonKey != null)
            {
                phones.AddRange(await GetPhoneNums(exam.PersonKey, exam.PersonKey.Owner));
            }

            // Only the labels are translated; the middle instruction line is fixed English.
            string sms = $"{trans.Translate("Noti_From", "From")}: {companyInfo.Name}\r\n" +
                    "Please tap the link below to begin your VerifEye exam\r\n" +
                    "\r\n" +
                    $"{trans.Translate("VerifEye_Exam", "Exam Link")}:{exam?.TestLink?.examURL}";

            bool sentSMS = false;
            foreach ((_, string phone, string phoneType, CountryCode phoneCountry) in phones)
            {
                // A missing phone type counts as a cell. Otherwise the type must contain "cell" or
                // "Cell" as a case-sensitive substring, so a type such as "CELL" or "Mobile" is
                // skipped.
                if (string.IsNullOrEmpty(phoneType) || phoneType.Contains("cell") || phoneType.Contains("Cell"))
                {
                    // A number that strips down to nothing is skipped without logging.
                    string toPhone = PhoneNumFilter.Strip(phone);
                    if (!string.IsNullOrEmpty(toPhone))
                    {
                        logger.Log("Sending VerifEye instructions - sending " + sms);

                        // Each qualifying number gets its own SMS. sentSMS records whether at
                        // least one succeeded, and that later decides whether a missing email is
                        // logged as an error.
                        if (SMSManager.Send(mConnMgr, logger, sms, toPhone, phoneCountry, null))
                        {
                            sentSMS = true;
                            // Only one note is written per sent SMS, attached to the first
                            // non-null key in the order test series, schedule, person.
                            if (exam.TestSeriesKey != null)
                            {
                                Sales.Notes.CreateNote(mConnMgr, $"SMS Sent to {toPhone}:\r\n{sms}", Sales.Notes.EPriority.eLow, Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eTestSeries, exam.TestSeriesKey);
                            }
                            else if (exam.ScheduleKey != null)
                            {
                                Sales.Notes.CreateNote(mConnMgr, $"SMS Sent to {toPhone}:\r\n{sms}", Sales.Notes.EPriority.eLow, Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eSchPolygraph, exam.ScheduleKey);
                            }
                            else if (exam.PersonKey != null)
                            {
                                Sales.Notes.CreateNote(mConnMgr, $"SMS Sent to {toPhone}:\r\n{sms}", Sales.Notes.EPriority.eLow, Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eEmployee, exam.PersonKey);
                            }
                        }
                    }
                }
            }

            // Email addresses use the same fallback as phones: schedule first, then person.
            List<(string Label, string Email)> emails = [];
            if (exam.ScheduleKey != null)
            {
                emails.AddRange(await GetEmails(exam.ScheduleKey, exam.ScheduleKey.Owner));
            }
            if (emails.Count == 0 && exam.PersonKey != null)
            {
                emails.AddRange(await GetEmails(exam.PersonKey, exam.PersonKey.Owner));
            }
            // With no addresses at all, the method returns without logging, even when no SMS went
            // out either.
            if (emails.Count == 0)
            {
                return;
            }

            // The header images come from the company's domain and image names, and the lang
            // attribute comes from the exam language.
            string htmlMsg =
                "<!DOCTYPE html><html lang='" + inLang.Code + "'>" +
                "<style>table { border: 1px solid black; border-collapse: collapse; }td { border: 1px solid grey; }</style>" +
                "<head>" +
                "    <meta charset='utf-8'>" +
                $"    <title>{trans.Translate("VerifEye_Title", "VerifEye Exam")}</title>" +
                "</head>" +
                "<body>" +
                "    <form id='headerimage' action=''>" +
                $"        <table cellpadding='0' cellspacing='0' background='https://polygraph.{companyInfo.Domain}/images/{companyInfo.TitleImageBack}' style='width: 100%; height: 100px'>" +
                "            <tr>" +
                $"                <td width='100' style='border:none;'> <img src='https://polygraph.{companyInfo.Domain}/images/{companyInfo.TitleImageL}' width='411px' alt='' style='height:100px' />  </td>" +
                "                <td width='90%'> </td>" +
                "            </tr>" +
                "        </table>" +
                "    </form>" +
                $"<p>{trans.Translate("Noti_ThankYou", "Thank you for choosing")} {companyInfo.Name}. " +
                    $"{trans.Translate("VerifEye_Base", "You have been assigned a VerifEye exam. This exam must be taken on your mobile device. Please tap the link to begin.")}</p>" +
                $"<p>{trans.Translate("Noti_MoreInfo", "For more information or to be removed from this list, please reply to this email.")}</p>" +
                "<table>" +
                $"  <tr><td><b>{trans.Translate("Noti_From", "From")}</b></td><td>{companyInfo.Name}</td></tr>" +
                $"  <tr><td><b>{trans.Translate("VerifEye_Exam", "Exam Link")}</b></td><td>{exam?.TestLink?.examURL}</td></tr>" +
                "</table>" +
                "</body>" +
                "</html>";


            // The company's own address is the sender; a fixed fallback sender is used when the
            // company has none.
            string from = companyInfo.Email;
            if (string.IsNullOrEmpty(from))
            {
                from = "polygraph@company.example";
            }
            // The first non-empty address creates the message as its To; later addresses are added
            // to the same message, so all recipients share one email. If every address is empty,
            // msg stays null.
            System.Net.Mail.MailMessage? msg = null;
            foreach ((_, string email) in emails)
            {
                if (!string.IsNullOrEmpty(email))
                {
                    if (msg == null)
                    {
                        msg = new(from, email, trans.Translate("Instructions_Title_VerifEye", "VerifEye Instructions").Translation, htmlMsg);
                        msg.IsBodyHtml = true;
                    }
                    else
                    {
                        msg.To.Add(email);
                    }
                }
            }
            // When no email can be built, an error is logged only if no SMS was sent either;
            // otherwise the SMS counts as enough.
            if (msg == null)
            {
                if (!sentSMS)
                {
                    logger.Error($"No message generated for SendVerifEyeInstructionalEmails: {exam.Subject?.subjectName}; {exam.ExamID}");
                }
                return;
            }

            // The note is written only after Send returns. A failure in Send skips the note and is
            // logged, not rethrown.
            try
            {
                EmailManager.Send(mConnMgr, logger, msg, EmailManager.EMsgPriority.eNormal);
                if (exam.TestSeriesKey != null)
                {
                    // msg.To turns into the recipient list as text, so the note shows every
                    // address the one message went to.
                    Sales.Notes.CreateNote(mConnMgr, $"Email Sent to {msg.To}:\r\n{htmlMsg}", Sales.Notes.EPriority.eLow, Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eTestSeries, exam.TestSeriesKey);
                }
                else if (exam.ScheduleKey != null)
                {
                    Sales.Notes.CreateNote(mConnMgr, $"Email Sent to {msg.To}:\r\n{htmlMsg}", Sales.Notes.EPriority.eLow, Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eSchPolygraph, exam.ScheduleKey);
                }
                else if (exam.PersonKey != null)
                {
                    Sales.Notes.CreateNote(mConnMgr, $"Email Sent to {msg.To}:\r\n{htmlMsg}", Sales.Notes.EPriority.eLow, Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eEmployee, exam.PersonKey);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"Could not send email message to {msg.To}");
            }
        }
        /// <summary>
        /// Reads the wanted format from event parameter 2 and stops if it parses to zero. It gets
        /// the existing request for the test series and format, or a new one. It attaches the
        /// asking user, using parameter 1 as that user's key, and schedules a processing event for
        /// a new request.
        /// </summary>
        private void PrepareVideoRequest(IUserInterface ui, Event e, HQ.App.Logger logger)
        {
            if (e.Owner != PrimaryKey.EOwner.eTestSeries)
            {
                logger.Warning($"PrepareVideoRequest - received request for {e.Owner}");
                return;
            }
            Polygraphs.VideoTracking.EFormat fmt = (Polygraphs.VideoTracking.EFormat)int.Parse(e.GetParm(mConnMgr, 2));
            if (fmt == 0)
            {
                return;
            }

            ui.StartTask(ActionSysLocalization.s_PrepingVidReq, true);
            logger.Log(ActionSysLocalization.s_PrepingVidReq);

            (Polygraphs.VideoRequest request, bool newrequest) = Polygraphs.VideoRequest.GetVideoRequest(mConnMgr, e.OwnerKey, fmt, logger);
            if (!newrequest)
            {
                // Reusing an existing request pushes its expiration to one month from today. That
                // keeps a Ready request from expiring, and it lets an Expired one be revived when
                // ProcessVideoRequest next looks at it.
                request.Expiration = DateTime.Today.AddMonths(1);
                request.Save(mConnMgr);
            }

            // Records who asked, from the event's foreign owner and key. CopyVideoFiles later
            // reads these user requests to send the ready notices.
            request.LoadUserRequest(mConnMgr, e.ForeignOwner, e.ForeignKey, new PrimaryKey(e.GetParm(mConnMgr, 1), PrimaryKey.EOwner.eUnknown));

            if (newrequest)
            {
                // Only a new request gets an ePolygraphVideoProcess event here, keyed on the video
                // request; that event is what reaches ProcessVideoRequest. Its ExpTime is set
                // seven days out.
                Event e2 = new(Tests.ETestEvents.ePolygraphVideoProcess, request.VideoKey, PrimaryKey.EOwner.eVideoRequest)
                {
                    ExpTime = DateTime.Today.AddDays(7)
                };
                e2.Save(mConnMgr);
            }
        }
        /// <summary>
        /// Event entry point: it loads the request named by the event's owner key, runs the status
        /// logic, and closes the UI task it opened.
        /// </summary>
        private void ProcessVideoRequest(IUserInterface ui, Event e, HQ.App.Logger logger)
        {
            ui.StartTask(ActionSysLocalization.s_ProcVidReq, true);
            logger.Log(ActionSysLocalization.s_ProcVidReq);

            Polygraphs.VideoRequest request = Polygraphs.VideoRequest.GetVideoRequest(mConnMgr, e.OwnerKey, logger);
            ProcessVideoRequest(request, e, logger);

            ui.StopTask();
        }
        /// <summary>
        /// Advances the request one step by its status and sets e.FireTime so the same event comes
        /// back. Setup and Waiting poll for files, Ready sleeps until expiration, Expired either
        /// revives or deletes, and Copying leaves the event as it is. A status the switch does not
        /// name changes nothing.
        /// </summary>
        private void ProcessVideoRequest(Polygraphs.VideoRequest request, Event e, HQ.App.Logger logger)
        {
            if (request == null)
            {
                logger.Error("ProcessVideoRequest - request is null");
                return;
            }
            switch (request.Status)
            {
                case Polygraphs.VideoTracking.EStatus.Setup:
                case Polygraphs.VideoTracking.EStatus.Waiting:
                    {
                        bool isiso = request.Format == Polygraphs.VideoTracking.EFormat.ISOFile;
                        // Files count as ready only if they are found, none is locked, and all are
                        // registered; then they are copied right away in this pass.
                        bool ready = CheckForVideoFiles(request, request.Format, logger);
                        if (ready)
                        {
                            logger.Log(ActionSysLocalization.s_CopyingVidFiles);
                            CopyVideoFiles(request, logger);
                        }
                        else
                        {
                            logger.Log(ActionSysLocalization.s_MissingVid);
                            bool waiting = true;
                            // The first miss moves the request to Waiting and always notifies.
                            // Later misses notify only on weekdays between 7:00 and 16:59 local
                            // time. For example, a Saturday 10:00 poll sends no notice but still
                            // reschedules.
                            if (request.Status == Polygraphs.VideoTracking.EStatus.Waiting)
                            {
                                // already waiting
                                DateTime now = DateTime.Now;
                                waiting = now.DayOfWeek != DayOfWeek.Saturday && now.DayOfWeek != DayOfWeek.Sunday;
                                if (waiting)
                                {
                                    waiting = now.Hour >= 7 && now.Hour < 17;       // 7am to 5pm
                                }
                            }
                            else
                            {
                                request.Status = Polygraphs.VideoTracking.EStatus.Waiting;
                                request.Save(mConnMgr);
                            }
                            if (waiting)
                            {
                                // The notify event is chosen by format: file-notify for ISO
                                // requests, copy-notify otherwise. It is keyed to the test series,
                                // not the video request.
                                Event e2 = new((isiso ? Tests.ETestEvents.ePolygraphVideoFileNotify : Tests.ETestEvents.ePolygraphVideoCopyNotify), request.TestSeriesKey, PrimaryKey.EOwner.eTestSeries);
                                e2.Save(mConnMgr);
                            }
                            // The retry interval is two hours for ISO files and one hour for other
                            // formats.
                            e.FireTime = DateTime.Now.AddHours(isiso ? 2 : 1);
                        }
                    }
                    break;
                case Polygraphs.VideoTracking.EStatus.Ready:
                    // A Ready request sleeps until its expiration. Once that has passed, it is
                    // marked Expired and comes back a day later, when the Expired branch deletes
                    // it unless the expiration has been pushed out in the meantime.
                    if (request.Expiration > DateTime.Now)
                    {
                        e.FireTime = request.Expiration;
                    }
                    else
                    {
                        request.Status = Polygraphs.VideoTracking.EStatus.Expired;
                        request.Save(mConnMgr);
                        e.FireTime = DateTime.Now.AddDays(1);
                    }
                    break;
                case Polygraphs.VideoTracking.EStatus.Expired:
                    // An expiration now in the future means the request was extended, so it goes
                    // back to Ready and sleeps until the new date.
                    if (request.Expiration > DateTime.Now)
                    {
                        request.Status = Polygraphs.VideoTracking.EStatus.Ready;
                        request.Save(mConnMgr);
                        e.FireTime = request.Expiration;
                    }
                    else
                    {
                        // FireTime is not changed on this path, and DeleteVideoFiles removes the
                        // request's rows.
                        DeleteVideoFiles(request, logger);
                    }
                    break;
                case Polygraphs.VideoTracking.EStatus.Copying:
                    // wait
                    break;
            }
        }
        /// <summary>
        /// Loads the test date, the examinee's name and the examiner's full name for the request's
        /// test series, taking only the root result. It then searches three share locations in turn
        /// and returns true from the first one whose files are all present, unlocked and
        /// registered.
        /// </summary>
        private bool CheckForVideoFiles(Polygraphs.VideoRequest request, Polygraphs.VideoTracking.EFormat format, HQ.App.Logger logger)
        {
            string sql = "SELECT TestDate, FirstName, LastName, FullName FROM testseries " +
                          "LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index " +
                          "LEFT JOIN employees ON employees.PK_Index=testseries.FK_Employees " +
                          "LEFT JOIN testexaminers ON testexaminers.PK_Index=testseries.FK_Examiner " +
                          "LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index " +
                          "WHERE testresults.ParentTest IS NULL AND " + PrimaryKey.WhereClauseForTable("testseries");
            Query query = new(mConnMgr, sql, "testseries");
            request.TestSeriesKey.AddWhereParms(query);
            DataTable dt = query.Run();
            query.Close();
            // No match, or more than one root result, is treated as not ready.
            if (dt.Rows.Count != 1)
            {
                return false;
            }

            DataRow row = dt.Rows[0];
            DateTime testDate = (DateTime)row["TestDate"];
            // The dated folder is a leading backslash plus a four-digit year and two-digit month
            // and day joined by hyphens. It is appended after the examiner's folder name.
            string folder = $"\\{testDate.Date.Year}-{testDate.Month:D2}-{testDate.Day:D2}";
            // Video files are expected to start with "LastName, FirstName" followed by a space.
            string filename = $"{row["LastName"]}, {row["FirstName"]}";
            string fullName = row["FullName"] as string;

            // The search order is the examiner's folder itself (empty folder part), then its dated
            // subfolder, then the dated subfolder under Requests. The first success wins.
            if (CheckForVideoFiles(request, @"\\shares\videos\", "", filename, fullName, format, logger))
            {
                return true;
            }
            if (CheckForVideoFiles(request, @"\\shares\videos\", folder, filename, fullName, format, logger))
            {
                return true;
            }
            if (CheckForVideoFiles(request, @"\\shares\videos\Requests\", folder, filename, fullName, format, logger))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Looks in basePath + examinerName + folder. If that directory is missing, it retries with
        /// the examiner name cut at its first space; a two-word name falls back to its first word,
        /// and a one-word or null name gives up. Success needs at least one matching file, every
        /// file openable for read/write, and each file registered in videos_files.
        /// </summary>
        private bool CheckForVideoFiles(Polygraphs.VideoRequest request, string basePath, string folder, string filename, string examinerName, Polygraphs.VideoTracking.EFormat format, HQ.App.Logger logger)
        {
            DirectoryInfo dir = new(basePath + examinerName + folder);
            if (!dir.Exists)
            {
                int space = examinerName?.IndexOf(' ') ?? -1;
                if (space < 0)
                {
                    return false;
                }
                string last = examinerName[..space];
                dir = new(basePath + last + folder);
                if (!dir.Exists)
                {
                    return false;
                }
            }

            // ISO requests match only .iso files; other formats accept any extension.
            string extension = (format == Polygraphs.VideoTracking.EFormat.ISOFile) ? "iso" : "*";

            // EnumerateFiles is lazy, so Count and both loops below each read the directory again.
            System.Collections.Generic.IEnumerable<FileInfo> videoFiles = dir.EnumerateFiles(filename + " *." + extension);
            if (videoFiles.Count() == 0)
            {
                return false;
            }

            // check for write locks

            foreach (FileInfo fi in videoFiles)
            {
                try
                {
                    // A read/write open throws IOException while another process still holds the
                    // file, as during recording or copying. One such file makes the whole set not
                    // ready, and nothing is registered.
                    using var stream = fi.Open(FileMode.Open, FileAccess.ReadWrite);
                    stream.Close();
                }
                catch (IOException)
                {
                    logger.Log($"{ActionSysLocalization.s_VidFile} {fi.FullName} {ActionSysLocalization.s_VidNotReady}.");
                    return false;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"{ActionSysLocalization.s_VidFile} {fi.FullName} {ActionSysLocalization.s_VidFailOpen}.");
                    return false;
                }
            }

            // enter new files into database

            string sql = "SELECT COUNT(*) FROM videos_files WHERE FK_Videos=@FK_Videos AND OrigFileName=@OrigFileName";
            // Registration can run again safely: a file's full path is inserted as Pending only
            // when no row already has the same video key and original name, so repeated polls do
            // not add duplicates.
            Query query = new(mConnMgr, sql, "videos_files");
            string sql2 = "INSERT videos_files SET FK_Videos=@FK_Videos, Status=@Status, OrigFileName=@OrigFileName";
            NonQuery query2 = new(mConnMgr);
            foreach (FileInfo fi in videoFiles)
            {
                query.Reset(sql);
                query.AddInputParameter("@FK_Videos", request.VideoKey);
                query.AddInputParameter("@OrigFileName", fi.FullName);
                // The COUNT(*) result is unboxed as long, so the provider must return a 64-bit
                // count.
                if ((long)query.Run().Rows[0][0] <= 0)
                {
                    query2.Reset(sql2);
                    query2.AddInputParameter("@FK_Videos", request.VideoKey);
                    query2.AddInputParameter("@Status", Polygraphs.VideoTracking.EFileStatus.Pending);
                    query2.AddInputParameter("@OrigFileName", fi.FullName);
                    query2.Run();
                }
            }

            query.Close();
            query2.Close();
            return true;
        }
        /// <summary>
        /// Marks the request Copying so later ProcessVideoRequest passes wait. It copies each file
        /// that is not yet Ready to the web share, then marks the request Ready, schedules an event
        /// at its expiration, and sends each unnotified requester a notice.
        /// </summary>
        private void CopyVideoFiles(Polygraphs.VideoRequest request, HQ.App.Logger logger)
        {
            request.Status = Polygraphs.VideoTracking.EStatus.Copying;
            request.Save(mConnMgr);

            logger.Log(ActionSysLocalization.s_CopyingVidReqFiles);

            foreach (Polygraphs.VideoFile videoFile in request.LoadVideoFiles(mConnMgr))
            {
                // Files already Ready are skipped, so a later run copies only what is left,
                // including files marked Error.
                if (videoFile.Status != Polygraphs.VideoTracking.EFileStatus.Ready)
                {
                    if (string.IsNullOrEmpty(videoFile.OrigFilename))
                    {
                        logger.Error(ActionSysLocalization.s_BadVidFilename);
                        continue;
                    }

                    try
                    {
                        FileInfo file = new(videoFile.OrigFilename);
                        if (!file.Exists)
                        {
                            logger.Error(ActionSysLocalization.s_VidFileNotExists + $" - {videoFile.Filename}");
                            continue;
                        }
                        // The video key index is put in front of the original file name so copies
                        // from different requests do not collide. For example, index 42 and "X
                        // 1.mp4" give "42-X 1.mp4".
                        string filename = $"{videoFile.VideoKey.Index}-{file.Name}";
                        string path = @"\\shares\web\" + filename;
                        videoFile.Filename = path;
                        logger.Log($"{ActionSysLocalization.s_Copying} {videoFile.OrigFilename} {ActionSysLocalization.s_To} {videoFile.Filename}");

                        // Saving Copying before the copy leaves a record of files whose copy was
                        // started but did not finish.
                        videoFile.Status = Polygraphs.VideoTracking.EFileStatus.Copying;
                        videoFile.Save(mConnMgr);

                        // Overwrite is on, so a retry replaces any partial copy left by an earlier
                        // failure.
                        file.CopyTo(path, true);

                        videoFile.Status = Polygraphs.VideoTracking.EFileStatus.Ready;
                        videoFile.Save(mConnMgr);
                    }
                    catch (Exception ex)
                    {
                        // A failed file is marked Error and the loop moves on. The request still
                        // ends as Ready with whichever files did copy.
                        logger.Error(ex, ActionSysLocalization.s_ErrorCopying + " " + videoFile.Filename);
                        videoFile.Status = Polygraphs.VideoTracking.EFileStatus.Error;
                        videoFile.Save(mConnMgr);
                    }
                }
            }

            request.Status = Polygraphs.VideoTracking.EStatus.Ready;
            request.Save(mConnMgr);

            // This event comes back at expiration, where the Ready branch either sleeps again or
            // marks the request Expired.
            Event e3 = new(Tests.ETestEvents.ePolygraphVideoProcess, request.VideoKey, PrimaryKey.EOwner.eVideoRequest)
            {
                FireTime = request.Expiration
            };
            e3.Save(mConnMgr);

            foreach (Polygraphs.UserVideoRequest userRequest in request.LoadUserRequests(mConnMgr))
            {
                // Notified is set after the send attempt, so each requester is notified at most
                // once. The send method catches and logs its own failures, so the flag is set even
                // when the email failed.
                if (!userRequest.Notified)
                {
                    SendPolygraphVideoReadyNotification(userRequest, logger);
                    userRequest.Notified = true;
                    userRequest.Save(mConnMgr);
                }
            }
        }
        /// <summary>
        /// Looks up the examinee's name and test date through request, video, test series, root
        /// result and employee. It returns a null message and subject when the request row is not
        /// found. Otherwise it returns a fixed English HTML body and subject.
        /// </summary>
        private (string msg, string subject) PreparePolygraphVideoReadyNotification(Polygraphs.UserVideoRequest userRequest)
        {
            string sql = "SELECT LastName, FirstName, TestDate FROM videos_requests " +
                         "LEFT JOIN videos ON videos.PK_Index=videos_requests.FK_Videos " +
                         "LEFT JOIN testseries ON videos.FK_TestSeries=testseries.PK_Index " +
                         "LEFT JOIN testresults ON testseries.PK_Index=testresults.FK_TestSeries AND testresults.ParentTest IS NULL " +
                         "LEFT JOIN employees ON employees.PK_Index=testseries.FK_Employees WHERE " + PrimaryKey.WhereClauseForTable("videos_requests");
            Query query = new(mConnMgr, sql, "sch_polygraph");
            userRequest.RequestKey.AddWhereParms(query);
            DataTable dt = query.Run();
            query.Close();
            if (dt.Rows.Count == 0)
            {
                return (null, null);
            }

            DataRow row = dt.Rows[0];
            // The name is shown as "LastName, FirstName", and the date uses DateTime's default
            // string format.
            string fullName = $"{row["LastName"]}, {row["FirstName"]}";
            DateTime testDate = (DateTime)row["TestDate"];

            string subj = "Polygraph Video Ready";
            string msg =
                "<!DOCTYPE html><html>" +
                "<style>table { border: 1px solid black; border-collapse: collapse; }td { border: 1px solid grey; }</style>" +
                "<head>" +
                "    <meta charset='utf-8'>" +
                $"    <title>{subj}</title>" +
                "</head>" +
                "<body>" +
                "    <form id='headerimage' action=''>" +
                "        <table cellpadding='0' cellspacing='0' background='https://polygraph.company.example/images/hback.gif' style='width: 100%; height: 100px'>" +
                "            <tr>" +
                "                <td width='100' style='border:none;'> <img src='https://polygraph.company.example/images/hleft.gif' width='411px' alt='' style='height:100px' />  </td>" +
                "                <td width='90%'> </td>" +
                "            </tr>" +
                "        </table>" +
                "    </form>" +
                "<p>Thank you for choosing Example Security Co.  " +
                "The requested video is ready for download. Please visit https://clienthq.company.example/ to download.</p>" +
                "<p>For more information or to be removed from this list, please reply to this email.</p>" +
                "<table>" +
                $"  <tr><td><b>Examinee</b></td><td>{fullName}</td></tr>" +
                $"  <tr><td><b>Date/Time</b></td><td>{testDate}</td></tr>" +
                "</table>" +
                "</body>" +
                "</html>";
            return (msg, subj);
        }
        /// <summary>
        /// Gets the requester's email addresses and mails one ready notice to all of them, with a
        /// fixed Bcc copy. It logs and returns when the request row is missing, and it returns
        /// without logging when the message body cannot be built.
        /// </summary>
        private void SendPolygraphVideoReadyNotification(Polygraphs.UserVideoRequest userRequest, HQ.App.Logger logger)
        {
            string sql = "SELECT Address, LName, FName FROM videos_requests " +
                         "LEFT JOIN contacts ON videos_requests.RequestedByKey=contacts.PK_Index AND videos_requests.RequestedByOwner=@RequestedByOwner " +
                         "LEFT JOIN emails ON emails.FK_Contacts=contacts.PK_Index " +
                         "WHERE " + PrimaryKey.WhereClauseForTable("videos_requests");
            Query query = new(mConnMgr, sql, "videos_requests");
            userRequest.RequestKey.AddWhereParms(query);
            // The owner test sits in the join, not in WHERE. A request from another owner type
            // still returns one row, but with a null Address, which the loop below skips.
            query.AddInputParameter("@RequestedByOwner", userRequest.RequestedByOwner);
            DataTable dt = query.Run();
            query.Close();
            if (dt.Rows.Count == 0)
            {
                logger.Log($"SendPolygraphVideoReadyNotification - No record found");
                return;
            }

            System.Net.Mail.MailMessage msg = null;
            string from = "polygraphs@company.example";

            var (message, subject) = PreparePolygraphVideoReadyNotification(userRequest);
            string htmlMsg = message;
            string subj = subject;

            if (htmlMsg == null)
            {
                return;
            }

            // Each non-empty address is logged. The first one creates the message and adds the
            // Bcc; later ones join the To list of that same message.
            foreach (DataRow row in dt.Rows)
            {
                string to = row["Address"] as string;
                if (!string.IsNullOrEmpty(to))
                {
                    logger.Log($"{ActionSysLocalization.s_SendingVidReady} {row["FName"]} {row["LName"]} ({to})");
                    if (msg == null)
                    {
                        msg = new(from, to, subj, htmlMsg);
                        msg.IsBodyHtml = true;
                        msg.Bcc.Add("records@company.example");
                    }
                    else
                    {
                        msg.To.Add(to);
                    }
                }
            }
            try
            {
                // msg is still null only when every returned address was empty, and that case is
                // logged as an error.
                if (msg != null)
                {
                    EmailManager.Send(mConnMgr, logger, msg, EmailManager.EMsgPriority.eNormal);
                }
                else
                {
                    logger.Error($"No message generated for SendPolygraphVideoReadyNotification ({userRequest.RequestKey})");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, ActionSysLocalization.s_ErrorSending + " " + subj);
            }
        }
        /// <summary>
        /// Deletes the copied files named in Filename (the web-share copies, not the originals). It
        /// then removes the videos, videos_requests and videos_files rows for the video key. A file
        /// that fails to delete is logged and skipped, and the rows are removed either way.
        /// </summary>
        private void DeleteVideoFiles(Polygraphs.VideoRequest request, HQ.App.Logger logger)
        {
            logger.Log(ActionSysLocalization.s_DeletingVidReq);
            foreach (Polygraphs.VideoFile vf in request.LoadVideoFiles(mConnMgr))
            {
                if (!string.IsNullOrEmpty(vf.Filename))
                {
                    try
                    {
                        FileInfo file = new(vf.Filename);
                        if (file.Exists)
                        {
                            file.Delete();
                            logger.Log(ActionSysLocalization.s_Deleted + " " + vf.Filename);
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, ActionSysLocalization.s_ErrorDeleting + " " + vf.Filename);
                    }
                }
            }

            // delete the database records
            string sql = "DELETE FROM videos WHERE " + PrimaryKey.WhereClause;
            NonQuery query = new(mConnMgr, sql);
            // The first delete matches the video row by its primary key; the next two match child
            // rows by FK_Videos. One NonQuery is reused and reset between statements.
            request.VideoKey.AddWhereParms(query);
            query.Run();
            sql = "DELETE FROM videos_requests WHERE FK_Videos=@FK_Videos";
            query.Reset(sql);
            query.AddInputParameter("@FK_Videos", request.VideoKey);
            query.Run();
            sql = "DELETE FROM videos_files WHERE FK_Videos=@FK_Videos";
            query.Reset(sql);
            query.AddInputParameter("@FK_Videos", request.VideoKey);
            query.Run();
            query.Close();
        }
        private void SendBadgeScheduledNotification(IUserInterface ui, Event e, HQ.App.Logger logger)
        {
        }
    }
}
