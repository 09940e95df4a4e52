/*
 * Sends notices about a scheduled exam held in a sch_polygraph row. SendPolygraphScheduledSMS
 * fills in a missing phone number or email address from that row and gets its texts from
 * GetMessageForScheduledPoly. It then sends an SMS and/or an HTML email, which may carry an
 * iCalendar attachment. After each successful send it writes a note and calls
 * RecordScheduledPolyNotification, which uses LastSchPolyNotification to choose between inserting
 * and updating the last-sent row. PreparePolygraphScheduledNotification builds an HTML body and
 * title from joined exam data, and SendPolygraphScheduledNotification sends such a body to every
 * email address of one active contact.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using System.Text;
using Azure.AI.Vision.ImageAnalysis;
using Google.Authenticator;
using HQ.App;
using HQ.Data_Access;
using HQ.Sales;
using Ical.Net;
using Ical.Net.Serialization;
using NodaTime;
using HQ.RalleVia;

namespace HQ.ActionSys
{
    public partial class ActionProcessor : IDisposable
    {
        /// <summary>
        /// The schedule key is required; the phone, country code and email are optional, and each
        /// is read from the row only when the caller passes it empty. SMS and email are sent
        /// independently, so when both succeed the notification timestamp is recorded twice.
        /// </summary>
        protected void SendPolygraphScheduledSMS(PrimaryKey inSchPolyKey, PrimaryKey inEmployeeKey, CLang inLang, string inPhoneNum,
            Data_Access.CountryCode inCountryCode, string inEmail, Logger logger)
        {
            // A null key stops here, before any query runs.
            if (inSchPolyKey == null)
            {
                logger.Error("SendPolygraphScheduledSMS - invalid key");
                return;
            }

            // When the caller supplies a phone number, the caller's country code is kept as given;
            // it is replaced only together with a phone number read from the row.
            if (string.IsNullOrEmpty(inPhoneNum))
            {
                logger.Debug("SendPolygraphScheduledSMS - looking for phone num");

                string select = $"SELECT PhoneNum, FK_CountryCode FROM sch_polygraph WHERE {PrimaryKey.WhereClause}";
                Query q = new Query(mConnMgr, select, TableNames.SCH_POLYGRAPH);
                inSchPolyKey.AddWhereParms(q);
                DataTable dt = q.Run();
                q.Close();

                if (dt.Rows.Count == 0)
                    logger.Debug($"SendPolygraphScheduledSMS - no phone number found for schPoly {inSchPolyKey}");
                else
                {
                    inPhoneNum = dt.Rows[0]["PhoneNum"] as string;
                    // A null FK_CountryCode column sets the country code to null even if the
                    // caller passed one in.
                    inCountryCode = dt.Rows[0].IsNull("FK_CountryCode") ? null : new Data_Access.CountryCode(mConnMgr, new PrimaryKey(dt.Rows[0], "FK_CountryCode"), false);
                    logger.Debug("SendPolygraphScheduledSMS - found phone num " + inPhoneNum);
                }
            }

            // The email address is read with a separate query on the same row, so a missing phone
            // number and a missing email address cost two round trips.
            if (string.IsNullOrEmpty(inEmail))
            {
                logger.Debug("SendPolygraphScheduledSMS - looking for email address");

                string select = $"SELECT EmailAddr FROM sch_polygraph WHERE {PrimaryKey.WhereClause}";
                Query q = new Query(mConnMgr, select, TableNames.SCH_POLYGRAPH);
                inSchPolyKey.AddWhereParms(q);
                DataTable dt = q.Run();
                q.Close();

                if (dt.Rows.Count == 0)
                    logger.Debug($"SendPolygraphScheduledSMS - no email address found for schPoly {inSchPolyKey}");
                else
                {
                    inEmail = dt.Rows[0]["EmailAddr"] as string;
                    logger.Debug("SendPolygraphScheduledSMS - found phone number addr " + inPhoneNum);
                }
            }

            // The phone number is normalized before the emptiness check. If neither channel has an
            // address left, the method returns without building any message.
            inPhoneNum = PhoneNumFilter.Strip(inPhoneNum);
            if (string.IsNullOrEmpty(inPhoneNum) &&
                string.IsNullOrEmpty(inEmail))
                return;

            (string phoneMsg, string emailMsg, string title, Calendar cal, CompanyInfo companyInfo) =
                GetMessageForScheduledPoly(inSchPolyKey, inLang);
            // Only the SMS text is checked, so an empty phoneMsg also suppresses the email.
            if (string.IsNullOrEmpty(phoneMsg))
            {
                logger.Warning($"SendPolygraphScheduledSMS - invalid message, not sending SMS or email for schPoly {inSchPolyKey}");
                return;
            }

            #region SEND SMS

            if (!string.IsNullOrEmpty(inPhoneNum))
            {
                logger.Log("SendPolygraphScheduledSMS - sending " + phoneMsg);
                // The note and the timestamp are written only when Send reports success; a failed
                // SMS leaves no trace beyond the logger.
                if (SMSManager.Send(mConnMgr, logger, phoneMsg, inPhoneNum, inCountryCode))
                {
                    Notes.CreateNote(mConnMgr, 
                        "SMS Sent to " + inPhoneNum + ":\r\n" + phoneMsg, Notes.EPriority.eLow,Notes.EFlags.eNone, null,
                        PrimaryKey.EOwner.eSchPolygraph, inSchPolyKey);
                    RecordScheduledPolyNotification(inSchPolyKey, logger);
                }
            }
            #endregion

            #region SEND EMAIL

            if (!string.IsNullOrEmpty(inEmail))
            {
                logger.Log("SendPolygraphScheduledSMS - sending " + emailMsg);

                // Any exception while building or sending the email is logged and swallowed, so it
                // cannot undo an SMS that was already sent.
                try
                {
                    // The fixed sender address is used when the company record has no email
                    // address.
                    string frmAddr = companyInfo.Email;
                    if (string.IsNullOrEmpty(frmAddr))
                        frmAddr = "polygraph@testing-services.example";

                    CTranslator translator = new CTranslator(mConnMgr, PrimaryKey.EOwner.eUnknown, inLang);

                    // The subject translation key is built from the title. For example, title "X"
                    // gives key "Noti_TitleX" with the default text "X Scheduled".
                    MailMessage msg = new MailMessage(frmAddr, inEmail, translator.Translate($"Noti_Title{title}", $"{title} Scheduled").Translation, emailMsg)
                    {
                        IsBodyHtml = true
                    };

                    // The calendar is optional. It is serialized to iCalendar text, and
                    // Encoding.ASCII turns any non-ASCII character into '?' before the bytes are
                    // attached as text/calendar.
                    if (cal != null)
                    {
                        CalendarSerializer serializer = new CalendarSerializer();
                        string icsMsg = serializer.SerializeToString(cal);
                        MemoryStream ms = new MemoryStream(Encoding.ASCII.GetBytes(icsMsg));

                        msg.Attachments.Add(new Attachment(ms, translator.Translate("ICS_Filename", "appointment.ics").Translation, "text/calendar"));
                    }

                    // The note and the timestamp follow Send, so they are skipped when Send
                    // throws.
                    EmailManager.Send(mConnMgr, logger, msg);
                    Notes.CreateNote(mConnMgr, 
                        "Email Sent to " + inEmail + ":\r\n" + emailMsg, Notes.EPriority.eLow, Notes.EFlags.eNone, null,
                        PrimaryKey.EOwner.eSchPolygraph, inSchPolyKey);
                    RecordScheduledPolyNotification(inSchPolyKey, logger);
                }
                catch (Exception e)
                {
                    logger.Error(e, "Could not send email message to " + inEmail);
                }
            }

            #endregion
        }

        /// <summary>
        /// Keeps one notification row per scheduled exam: it updates the existing row found by
        /// LastSchPolyNotification, or inserts one when none exists. Errors are logged and not
        /// rethrown, so a failed write never blocks the caller's sending.
        /// </summary>
        private void RecordScheduledPolyNotification(PrimaryKey inSchPolyKey, Logger logger)
        {
            try
            {
                (var lastSent, var schPolyKey) = LastSchPolyNotification(inSchPolyKey, logger);

                // The insert uses the INSERT ... SET form, which only some SQL dialects such as
                // MySQL accept. The update targets the existing row by its own key.
                string update = schPolyKey == null ?
                    "INSERT sch_polygraph_notifications SET FK_SchPolygraph=@FK_SchPolygraph, DateSent=@DateSent" :
                    $"UPDATE sch_polygraph_notifications SET FK_SchPolygraph=@FK_SchPolygraph, DateSent=@DateSent WHERE {PrimaryKey.WhereClause}";

                NonQuery nq = new NonQuery(mConnMgr, update);
                if (schPolyKey != null)
                    schPolyKey.AddWhereParms(nq);
                nq.AddInputParameter("@FK_SchPolygraph", inSchPolyKey);
                // The timestamp is local server time, not UTC.
                nq.AddInputParameter("@DateSent", DateTime.Now);

                nq.Run();
                nq.Close();
            }
            catch (Exception e)
            {
                logger.Error(e, $"Could not record scheduled poly notification for {inSchPolyKey}");
            }
        }

        /// <summary>
        /// Returns the latest DateSent and the row key, or (null, null) when no notification has
        /// been recorded.
        /// </summary>
        private (DateTime?, PrimaryKey) LastSchPolyNotification(PrimaryKey inSchPolyKey, Logger logger)
        {
            string select = "SELECT MAX(DateSent), PK_Index FROM sch_polygraph_notifications WHERE FK_SchPolygraph=@FK_SchPolygraph";
            Query q = new Query(mConnMgr, select, TableNames.SCH_POLYGRAPH_NOTIFICATIONS);
            q.AddInputParameter("@FK_SchPolygraph", inSchPolyKey);
            DataTable dt = q.Run();
            q.Close();

            // An aggregate query without GROUP BY returns one row even when nothing matches. An
            // empty table therefore shows up as a NULL MAX and is caught by the next check, not by
            // this one.
            if (dt.Rows.Count == 0)
                return (null, null);

            if (dt.Rows[0].IsNull(0))
                return (null, null);

            // The key is built from the same row, which works because
            // RecordScheduledPolyNotification keeps at most one row per exam by updating it in
            // place.
            return ((DateTime)dt.Rows[0][0], new PrimaryKey(dt.Rows[0]));
        }

        /// <summary>
        /// Builds the HTML body and title for an event owned by either a sch_polygraph row or a
        /// test series. It returns (null, null) when no single exam row can be resolved. When
        /// inCompanyInfo is null, the company is looked up by the client's division prefix.
        /// </summary>
        private
            (string msg, string title) PreparePolygraphScheduledNotification(Event e, Logger logger, CompanyInfo inCompanyInfo, CLang inLang)
        {
            PrimaryKey key = e.OwnerKey;
            // The LEFT JOINs keep the exam row even when the employee, site, address,
            // authorization, client or examiner is missing. If a site has several addresses, only
            // the first returned row is used.
            string s1 =
                "SELECT sch_polygraph.FirstName, sch_polygraph.LastName, employees.FirstName AS EFirstName, employees.LastName AS ELastName,"
                + "sch_polygraph.DateTime, sch_polygraph.SchByOwner, sch_polygraph.SchByOwnerKey, "
                + "testtypes.Type AS SchType,sites.Name AS Location, addresses.Address, addresses.City, addresses.State, addresses.Zip,"
                + "testtypes.Name AS TestType, poly_auths.EAC, clients.Name AS ClientName, divisions.Prefix,users.FullName"
                + " FROM sch_polygraph "
                + "LEFT JOIN employees ON sch_polygraph.FK_Employees=employees.PK_Index "
                + "LEFT JOIN sites ON sch_polygraph.Location=sites.PK_Index "
                + "LEFT JOIN addresses ON addresses.FK_Sites=sites.PK_Index "
                + "LEFT JOIN poly_auths ON sch_polygraph.FK_PolyAuths=poly_auths.PK_Index "
                + "LEFT JOIN testtypes ON testtypes.PK_Index=poly_auths.FK_TestTypes "
                + "LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index "
                + "LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index "
                + "LEFT JOIN divisions ON clients.FK_Divisions=divisions.PK_Index "
                + "LEFT JOIN testexaminers ON testexaminers.PK_Index=sch_polygraph.Examiner "
                + $"LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index WHERE {PrimaryKey.WhereClauseForTable(TableNames.SCH_POLYGRAPH)}";

            // A test-series event must map to exactly one scheduled exam. Zero or several matches
            // give (null, null).
            if (e.Owner == PrimaryKey.EOwner.eTestSeries)
            {
                string s2 = "SELECT PK_Index FROM sch_polygraph WHERE FK_TestSeries=@FK_TestSeries";
                Query q2 = new Query(mConnMgr, s2, TableNames.SCH_POLYGRAPH);
                e.OwnerKey.AddWhereParms(q2);
                DataTable dt2 = q2.Run();
                q2.Close();

                if (dt2.Rows.Count != 1)
                    return (null, null);

                key = new PrimaryKey(dt2.Rows[0]);
            }

            // This query object stays open and is reused through Reset for the scheduled-by and
            // contact lookups. It is closed on the empty-result path and after the contact query.
            Query q = new Query(mConnMgr, s1, TableNames.SCH_POLYGRAPH);
            key.AddWhereParms(q);
            DataTable dt = q.Run();

            if (dt.Rows.Count == 0)
            {
                q.Close();
                return (null, null);
            }

            var r = dt.Rows[0];

            CompanyInfo companyInfo = inCompanyInfo ?? GetCompanyInfo(mConnMgr, r["Prefix"] as string);

            // A linked employee's name takes precedence over the name typed on the schedule. Both
            // are shown as "Last, First".
            string name = r.IsNull("EFirstName") ? $"{r["LastName"]}, {r["FirstName"]}" : $"{r["ELastName"]}, {r["EFirstName"]}";
            DateTime dateTime = (DateTime)r["DateTime"];
            // TimeOfDay with "hh\:mm" prints 24-hour time, so 2:05 PM becomes "14:05" after the
            // culture's short date.
            string dts = dateTime.ToShortDateString() + " " + dateTime.TimeOfDay.ToString("hh\\:mm");
            // Location and address are HTML-encoded here because they are inserted into the page
            // unencoded later. Line breaks are turned into <br/> after encoding so the tags
            // survive, e.g. "Suite 4\r\nBldg B" becomes "Suite 4<br/>Bldg B".
            object location = r.IsNull("Location") ? "" : System.Net.WebUtility.HtmlEncode(r["Location"].ToString());
            if (!r.IsNull("Address"))
            {
                string addr = r["Address"] as string;
                addr = System.Net.WebUtility.HtmlEncode(addr).Replace("\r\n", "<br/>");
                location = $"{location}<br/>{addr}<br/>{System.Net.WebUtility.HtmlEncode($"{r["City"]}, {r["State"]} {r["Zip"]}")}";
            }

            // SchType is unboxed as long before the enum cast, so the column must be a non-null
            // integer that the provider returns as Int64.
            Tests.ETestTypes testType = (Tests.ETestTypes) (long) r["SchType"];
            string type = r["TestType"] as string;
            string client = r["ClientName"] as string;
            string examiner = r.IsNull("FullName") ? "" : r["FullName"] as string;
            string contacts = "";
            string schBy = "";
            // The scheduled-by person is stored as an owner type plus a key, and the owner type
            // selects which table and name columns to read.
            if (!r.IsNull("SchByOwnerKey"))
            {
                PrimaryKey k = new PrimaryKey(r, "SchByOwnerKey");
                PrimaryKey.EOwner owner = (PrimaryKey.EOwner)(int)r["SchByOwner"];
                switch (owner)
                {
                    case PrimaryKey.EOwner.eUser:
                        s1 = $"SELECT FullName FROM users WHERE {PrimaryKey.WhereClause}";
                        break;
                    case PrimaryKey.EOwner.eEmployee:
                        s1 = $"SELECT FirstName, LastName FROM employees WHERE {PrimaryKey.WhereClause}";
                        break;
                    case PrimaryKey.EOwner.eContact:
                        s1 = $"SELECT FName, LName FROM contacts WHERE {PrimaryKey.WhereClause}";
                        break;
                }
                // The result is assumed to have a row; the name is taken from dt.Rows[0] without a
                // count check.
                q.Reset(s1);
                k.AddWhereParms(q);
                dt = q.Run();
                r = dt.Rows[0];
                switch (owner)
                {
                    case PrimaryKey.EOwner.eUser:
                        schBy = r["FullName"] as string;
                        break;
                    case PrimaryKey.EOwner.eEmployee:
                        schBy = $"{r["FirstName"]} {r["LastName"]}";
                        break;
                    case PrimaryKey.EOwner.eContact:
                        schBy = $"{r["FName"]} {r["LName"]}";
                        break;
                }
            }

            // Contacts are looked up by the event's original owner and key, not by a key resolved
            // from a test series. Because the Active test sits in the LEFT JOIN condition, a test
            // contact linked to an inactive contact still returns a row, with null contact
            // columns.
            s1 = "SELECT Title, FName, LName FROM testcontacts LEFT JOIN contacts ON testcontacts.FK_Contacts=contacts.PK_Index " +
                 "AND contacts.Active=@Active WHERE Owner=@Owner AND OwnerKey=@OwnerKey";
            q.Reset(s1);
            q.AddInputParameter("@Owner", e.Owner);
            q.AddInputParameter("@OwnerKey", e.OwnerKey);
            q.AddInputParameter("@Active", true);
            dt = q.Run();
            q.Close();

            // The flag marks the first entry so that entries are joined without a leading
            // separator, e.g. "Doe, Jane (Lead)<br/>Roe, Sam (Agent)".
            bool dummy = true;
            foreach (DataRow row in dt.Rows)
            {
                string newEntry = System.Net.WebUtility.HtmlEncode($"{row["LName"]}, {row["FName"]} ({row["Title"]})");
                if (dummy)
                {
                    contacts = newEntry;
                    dummy = false;
                }
                else
                    contacts = contacts + "<br/>" + newEntry;
            }

            // testString feeds the default body sentence, and testTitle later replaces "Polygraph"
            // in whichever title was chosen.
            string testString = "polygraph";
            string testTitle = "Polygraph";
            if (testType == Tests.ETestTypes.eEyeDetect)
            {
                testString = testTitle = "EyeDetect";
            }
            else if (testType == Tests.ETestTypes.eVerifEye)
            {
                testString = testTitle = "VerifEye";
            }

            CTranslator translator = new CTranslator(mConnMgr, PrimaryKey.EOwner.eUnknown, inLang);

            // These translated defaults apply to a plain schedule event. Cancel, no-show and
            // reschedule codes replace both texts with localization strings that do not go through
            // the translator.
            string title = translator.Translate("Noti_Title", "Polygraph Scheduled").Translation;

            string body = translator.Translate("Noti_PolySch",
                $"The following individual has been scheduled for a {testString} exam.").Translation;

            switch ((Tests.ETestEvents)(int)e.EventCode)
            {
                case Tests.ETestEvents.ePolygraphCancelled:
                    title = ActionSysLocalization.s_PolyCancelledTitle;
                    body = ActionSysLocalization.s_PolyCancelled;
                    break;
                case Tests.ETestEvents.ePolygraphNoShow:
                    title = ActionSysLocalization.s_PolyNoShowTitle;
                    body = ActionSysLocalization.s_PolyNoShow;
                    break;
                case Tests.ETestEvents.ePolygraphReScheduled:
                    title = ActionSysLocalization.s_PolyChangedTitle;
                    body = ActionSysLocalization.s_PolyChanged;
                    break;
            }

            // The replacement runs after any override, so an override title containing "Polygraph"
            // is also renamed for EyeDetect or VerifEye exams.
            title = title.Replace("Polygraph", testTitle);

            // The header images load from the polygraph subdomain of the company domain. Plain
            // fields are encoded inline, while location, contacts and the date string are inserted
            // as already prepared. The small footer carries the event code, owner index, owner and
            // foreign owner as integers, so a received email can be traced back to its event.
            var msg = "<!DOCTYPE html>" +
                      "<html>" +
                      "<style>table { border: 1px solid black; border-collapse: collapse; }td { border: 1px solid grey; }</style>" +
                      "<head>" +
                      $"    <meta charset='utf-8'>" +
                      $"    <title>{title}</title>" +
                      $"</head>" +
                      $"<body>" +
                      $"    <form id='headerimage' action=''>" +
                      $"        <table cellpadding='0' cellspacing='0' background='https://polygraph.{companyInfo.Domain}/images/{companyInfo.TitleImageBack}' style='width: 100%; height: 100px'>" +
                      $"            <tr>" +
                      $"                <td width='100' style='border:none;'> <img src='https://polygraph.{companyInfo.Domain}/images/{companyInfo.TitleImageL}' width='411px' alt='' style='height:100px' />  </td>" +
                      $"                <td width='90%' style='border:none;'> </td>" +
                      $"            </tr>" +
                      $"        </table>" +
                      $"    </form>" +
                      $"<p>{string.Format(translator.Translate("Noti_ThankYou", "Thank you for choosing {0}").Translation, companyInfo.Name)}  {body}</p>" +
                      $"<p>{translator.Translate("Noti_EmailInfo", "For more information or to be removed from this list, please reply to this email.")}</p>" +
                      "<table>" +
                      $"  <tr><td><b>{translator.Translate("Noti_Examinee", "Examinee")}</b></td><td>{System.Net.WebUtility.HtmlEncode(name)}</td></tr>" +
                      $"  <tr><td><b>{translator.Translate("Noti_TestType", "Test Type")}</b></td><td>{System.Net.WebUtility.HtmlEncode(type)}</td></tr>" +
                      $"  <tr><td><b>{translator.Translate("Noti_Date", "Date/Time")}</b></td><td>{dts}</td></tr>" +
                      $"  <tr><td><b>{translator.Translate("Noti_Location", "Location")}</b></td><td>{location}</td></tr>" +
                      $"  <tr><td><b>{translator.Translate("Noti_Client", "Client")}</b></td><td>{System.Net.WebUtility.HtmlEncode(client)}</td></tr>" +
                      $"  <tr><td><b>{translator.Translate("Noti_Contacts", "Contacts")}</b></td><td>{contacts}</td></tr>" +
                      $"  <tr><td><b>{translator.Translate("Noti_Examiner", "Examiner")}</b></td><td>{System.Net.WebUtility.HtmlEncode(examiner)}</td></tr>" +
                      $"  <tr><td><b>{translator.Translate("Noti_SchBy", "Scheduled By")}</b></td><td>{System.Net.WebUtility.HtmlEncode(schBy)}</td></tr>" +
                      $"</table>" +
                      $"<br/><br/><br/><small>{e.EventCode}:{e.OwnerKey.Index}:{(int)e.Owner}:{(int)e.ForeignOwner}</small>" +
                      $"</body>" +
                      $"</html>";

            return (msg, title);
        }

        /// <summary>
        /// Sends one email to every address of a single active contact, unless a permission bit
        /// excludes them. When html is null, the body is built here in the default language.
        /// </summary>
        private void SendPolygraphScheduledNotification(IUserInterface ui, Event e, Logger logger, PrimaryKey inContactKey, string html, string title, CompanyInfo companyInfo)
        {

            // The INNER JOIN on emails returns one row per email address, so a contact with no
            // email yields no rows and is logged as not found. The LEFT JOIN on gm_contacts can
            // leave PermsPolygraph null, which is read as 0.
            string s1 = "SELECT PermsPolygraph, FName, LName, Address FROM contacts " +
                        "LEFT JOIN gm_contacts ON contacts.PK_Index=gm_contacts.FK_Contacts " +
                        "INNER JOIN emails ON contacts.PK_Index=emails.FK_Contacts " +
                        "WHERE contacts.Active=@Active AND " + PrimaryKey.WhereClauseForTable(TableNames.CONTACTS);
            Query q = new Query(mConnMgr, s1, TableNames.CONTACTS);
            inContactKey.AddWhereParms(q);

            q.AddInputParameter("@Active", true);
            DataTable dt = q.Run();
            q.Close();

            if (dt.Rows.Count == 0)
            {
                logger.Log("SendPolygraphScheduledNotification - No record found or inactive contact");
                return;
            }

            // 2097152 is 1 << 21. When that bit is set in the first row's PermsPolygraph, the
            // contact is logged and skipped.
            if (((dt.Rows[0].IsNull("PermsPolygraph") ? 0 : (int) dt.Rows[0]["PermsPolygraph"]) &
                 2097152) != 0)
            {
                logger.Log($"SendPolygraphScheduledNotification - {dt.Rows[0]["FName"]} {dt.Rows[0]["LName"]} {ActionSysLocalization.s_NotiNotPerm}");
                return;
            }

            logger.Log($"Sending to {dt.Rows[0]["FName"]} {dt.Rows[0]["LName"]}");

            MailMessage msg = null;
            // The null-coalescing fallback applies only when companyInfo or its Email is null, not
            // when the Email is an empty string.
            string frmAddr = companyInfo?.Email ?? "polygraphs@testing-services.example";

            if (html == null)
            {
                (html, title) = PreparePolygraphScheduledNotification(e, logger, companyInfo, CLang.Default);
            }

            // A body that still cannot be built, e.g. because a test series has no single exam,
            // ends the method quietly.
            if (html == null)
                return;

            // Blank addresses are skipped. The first valid address creates the message and later
            // ones are added to its To list, so all recipients share one email.
            foreach (DataRow row in dt.Rows)
            {
                string to = row["Address"] as string;
                if (string.IsNullOrEmpty(to))
                    continue;

                if (msg == null)
                {
                    msg = new MailMessage(frmAddr, to, title, html)
                    {
                        IsBodyHtml = true
                    };
                }
                else
                    msg.To.Add(to);
            }

            try
            {
                if (msg != null)
                    EmailManager.Send(mConnMgr, logger, msg);
                else
                    logger.Error($"No message generated for SendPolygraphScheduledNotification ({inContactKey})");
            }
            catch (Exception exception)
            {
                // Only an event without a fire time gets FireTime set five minutes ahead and is
                // logged as retried. An event that already has a fire time is logged as not
                // retried.
                if (e.HasFireTime)
                    logger.Error(exception, $"{ActionSysLocalization.s_ErrorSending} {title}.  {ActionSysLocalization.s_NoRetry}.");
                else
                {
                    e.FireTime = DateTime.Now.AddMinutes(5);
                    logger.Error(exception, $"{ActionSysLocalization.s_ErrorSending} {title}.  {ActionSysLocalization.s_WillRetry}.");
                }
            }
        }
    }
}
