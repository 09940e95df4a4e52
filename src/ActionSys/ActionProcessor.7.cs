/*
 * Builds and mails polygraph exam reports, and turns polygraph scheduling and test-series events
 * into trigger result rows for the action system. SendPolygraphReports reads one test series and
 * checks the contract's exam options, the event code and the lock flags to decide whether a report
 * is due. It then gathers recipient addresses, renders the detail report to PDF and sends one
 * message that lists every recipient on the To line. The two Process methods each load one row for
 * the event's owner key, apply the trigger's criteria and then its conditions, and fill a
 * TriggerResult whose last field is the actions column. The MyTest helpers fill an HTML template
 * and mail it, using the same failure rule as the report sender: an event with no FireTime is
 * given one five minutes ahead, and an event that already has one gets no retry. Every query goes
 * through the shared mConnMgr.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using Newtonsoft.Json;

using HQ.CriteriaSys;
using HQ.Reports;


namespace HQ.ActionSys
{
    public partial class ActionProcessor : IDisposable
    {
        /// <summary>
        /// Passes through a fixed series of gates, and any of them can end the method without
        /// sending: owner type, a single series row, option and event match (unless forced), lock
        /// flags, explicit contact parameters, a non-empty recipient list, and report rendering.
        /// Only after all of them pass is a single MailMessage built and handed to EmailManager.
        /// </summary>
        private void SendPolygraphReports
                         ( IUserInterface ui
                         , Event          e
                         , HQ.App.Logger  logger
                         , bool           inForceReport
                         )
        {
            // Only events owned by a test series carry the keys the queries below need. Any other
            // owner, or a missing owner key, is logged at debug level and ignored.
            if (e.OwnerKey==null || e.Owner!=PrimaryKey.EOwner.eTestSeries)
            {
                logger.Debug("SendPolygraphReports - Invalid test event");
                return;
            }
            logger.Log($"{ActionSysLocalization.s_ProcingPolyReport} - {e.OwnerKey.Index}",null);
            logger.StartSection();
            // The LEFT JOINs keep the series row even when the auth, contract, client or division
            // is missing, so those columns can come back null. The testresults join takes only
            // top-level results (ParentTest IS NULL), so child results do not multiply the row.
            // Two top-level results would still give two rows.
            string sql = "SELECT poly_auths.Options"
                             + ", testseries.FK_PolyAuths"
                             + ", testseries.Locked"
                             + ", employees.LastName"
                             + ", employees.FirstName"
                             + ", testresults.TestDate"
                             + ", testtypes.Name"
                             + ", testtypes.Type"
                             + ", divisions.Prefix"
                             + ", testseries.ReviewComplete"
                             + ", testseries.FK_Employees"
                         + " FROM testseries"
                         + " LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index"
                         + " LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index"
                         + " LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index"
                         + " LEFT JOIN divisions ON clients.FK_Divisions=divisions.PK_Index"
                         + " LEFT JOIN employees ON testseries.FK_Employees=employees.PK_Index"
                         + " LEFT JOIN testresults ON testresults.ParentTest IS NULL AND testresults.FK_TestSeries=testseries.PK_Index"
                         + " LEFT JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index"
                         + " WHERE testseries." + PrimaryKey.WhereClause;

            // The owner key supplies the parameters for the WHERE clause that
            // PrimaryKey.WhereClause appended to the SQL.
            Query qc = new Query(mConnMgr,sql,"poly_auths",false);
            e.OwnerKey.AddWhereParms(qc);
            DataTable dtc = qc.Run();
            qc.Close();
            // Zero rows and several rows are both reported as a missing test series, because every
            // value below is read from row 0 alone.
            if (dtc.Rows.Count!=1)
            {
                logger.Error(ActionSysLocalization.s_MissingTestSeries,null);
                return;
            }
            // The company is chosen by the division prefix. Its data supplies the sender address,
            // the Bcc copy and the branding image paths in the mail body.
            CompanyInfo ci = GetCompanyInfo(mConnMgr,dtc.Rows[0]["Prefix"] as string);
            string          name      = dtc.Rows[0]["Name"] as string;
            // Type and TestDate are cast directly, so these columns must be non-null here. A
            // DBNull would fail the cast and throw out of the method.
            Tests.ETestTypes  testType  = (Tests.ETestTypes)(long)dtc.Rows[0]["Type"];
            string          testDate  = ((DateTime)dtc.Rows[0]["TestDate"]).ToShortDateString();
            string          examinee  = string.Format("{0} {1}",dtc.Rows[0]["FirstName"],dtc.Rows[0]["LastName"]);
            PrimaryKey              empKey     = new PrimaryKey(dtc.Rows[0],"FK_Employees",PrimaryKey.EOwner.eUnknown);
            // A null Options value, for example when no poly_auths row joined, becomes 0, meaning
            // no flags. A series with no options therefore sends nothing unless the report is
            // forced.
            Contract.EPolyExamOptions exOptions  = dtc.Rows[0].IsNull("Options") ? 0 : (Contract.EPolyExamOptions)(int)dtc.Rows[0]["Options"];
            // Forcing the report skips only the option and event matching. The cancelled, voided
            // and no-show checks below still apply to forced reports.
            if (!inForceReport)
            {
                // Example: if Options has neither eSendFinalized nor eSendReviewed set, the
                // contract wants no automatic reports and the method stops here.
                if ((exOptions & (Contract.EPolyExamOptions.eSendFinalized | Contract.EPolyExamOptions.eSendReviewed))==0)
                {
                    return; // no report
                }
                // Each send option is tied to one event code. eSendFinalized waits for
                // eESFinalizedComplete, and eSendReviewed waits for eESReviewComplete. The event
                // code is compared after casting the enum to uint.
                if ((exOptions & Contract.EPolyExamOptions.eSendFinalized)!=0 && e.EventCode!=(uint)Tests.ETestEvents.eESFinalizedComplete)
                {
                    logger.Debug("Options=eSendFinalized but report is not yet complete - " + examinee);
                    return; // send after complete
                }
                if ((exOptions & Contract.EPolyExamOptions.eSendReviewed)!=0 && e.EventCode!=(uint)Tests.ETestEvents.eESReviewComplete)
                {
                    logger.Debug("Option=eSendReviewed but report is not yet reviewed - " + examinee);
                    return; // send after reviewed
                }
            }
            // A missing ReviewComplete counts as false. The value only chooses between the two
            // questionnaire mail titles further down.
            bool                  reviewComplete = Query.ExtractBool(dtc.Rows[0], "ReviewComplete", false);
            // Locked is read as a set of bit flags. Any one of the cancelled, voided or no-show
            // bits is enough to suppress the report.
            Tests.ELockStatus    testLocked    = (Tests.ELockStatus)(long)dtc.Rows[0]["Locked"];
            if ((testLocked & Tests.ELockStatus.eCancelled)!=0)
            {
                logger.Debug(ActionSysLocalization.s_ReportCancelled + " " + examinee);
                return;
            }
            if ((testLocked & Tests.ELockStatus.eVoided)!=0)
            {
                logger.Debug(ActionSysLocalization.s_ReportVoided + " " + examinee);
                return;
            }
            if ((testLocked & Tests.ELockStatus.eNoShow)!=0)
            {
                logger.Debug("Exam is marked No Show: " + examinee);
                return;
            }
            // The poly auth key is used only by the contract recipient-list query, and only when
            // no explicit contacts were given.
            PrimaryKey polyKey = new PrimaryKey(dtc.Rows[0], "FK_PolyAuths", PrimaryKey.EOwner.eUnknown);
            logger.Log("Report for " + examinee,null);
            // notify agency
            string sCustomContacts = null;
            List<string> customContactKeys = new List<string>();
            // For eSendReport events with parameters, contact keys are read from consecutive
            // parameters starting at eReportUserKeyStart, stopping at the first null. Example:
            // parameters "12" and "15" give the list {"12","15"} and sCustomContacts "12,15". If
            // there is no parameter at all, a warning is logged and nothing is sent.
            if (e.EventCode==(int)Tests.ETestEvents.eSendReport && e.HasParms)
            {
                System.Text.StringBuilder csvListBldr = new System.Text.StringBuilder();
                bool                      bFirstContact = true;
                int                       iX            = (int)ETestEventParms.eReportUserKeyStart;
                while (true)
                {
                    string sV = e.GetParm(mConnMgr,iX++);
                    if (sV==null)
                    {
                        break;
                    }
                    if (bFirstContact)
                    {
                        bFirstContact = false;
                    }
                    else
                    {
                        csvListBldr.Append(",");
                    }
                    csvListBldr.Append(sV);
                    customContactKeys.Add(sV);
                }
                // Once sCustomContacts is non-null, it marks the explicit-contact path for the
                // rest of the method. That path changes the recipient query, the permission rule,
                // skips the test contacts and appends the key list to the body.
                sCustomContacts = csvListBldr.ToString();
                if (bFirstContact)
                {
                    logger.Warning("SendPolygraphReports: " + ActionSysLocalization.s_NoContacts,null);
                    return;
                }
            }
            List<string> emailList = new List<string>();
            // The contract path reads the report recipients stored against the poly auth. The
            // explicit path reads the chosen contacts by key. Both paths keep only contacts whose
            // Active flag matches true.
            if (sCustomContacts==null)
            {
                sql = "SELECT emails.Address, gm_contacts.PermsPolygraph"
                        + " FROM poly_reports"
                        + " LEFT JOIN emails ON poly_reports.FK_Emails=emails.PK_Index"
                        + " LEFT JOIN contacts ON emails.FK_Contacts=contacts.PK_Index"
                        + " LEFT JOIN gm_contacts ON gm_contacts.FK_Contacts=contacts.PK_Index"
                        + " WHERE poly_reports.FK_PolyAuths=@FK_PolyAuths"
                          + " AND contacts.Active=@Active";
            }
            else
            {
                // Builds one placeholder per key, so that two keys give "@Contact0,@Contact1". The
                // key values are then bound as parameters rather than placed in the SQL text.
                System.Text.StringBuilder inListBldr = new System.Text.StringBuilder();
                for (int iC=0;iC<customContactKeys.Count;iC++)
                {
                    if (iC!=0)
                    {
                        inListBldr.Append(",");
                    }
                    inListBldr.Append("@Contact").Append(iC);
                }
                sql = "SELECT emails.Address, gm_contacts.PermsPolygraph"
                    + " FROM contacts"
                    + " LEFT JOIN emails ON contacts.PK_Index=emails.FK_Contacts"
                    + " LEFT JOIN gm_contacts ON gm_contacts.FK_Contacts=contacts.PK_Index"
                    + " WHERE contacts.PK_Index IN (" + inListBldr.ToString() + ")"
                      + " AND contacts.Active=@Active";
            }
            // The parameters must match whichever SQL form was chosen: @FK_PolyAuths for the
            // contract form, @Contact0 to @ContactN-1 for the explicit form, and @Active for both.
            qc = new Query(mConnMgr,sql,"poly_reports",false);
            if (sCustomContacts==null)
            {
                qc.AddInputParameter("@FK_PolyAuths",polyKey);
            }
            else
            {
                for (int iC=0;iC<customContactKeys.Count;iC++)
                {
                    qc.AddInputParameter("@Contact" + iC,customContactKeys[iC]);
                }
            }
            qc.AddInputParameter("@Active",true);
            dtc = qc.Run();
            qc.Close();
            // Null and whitespace-only addresses are dropped, and the rest are trimmed before use.
            // A contact with several email rows contributes one entry per address.
            foreach (DataRow dr in dtc.Rows)
            {
                string address = dr["Address"] as string;
                if (address!=null)
                {
                    address = address.Trim();
                    if (address.Length!=0)
                    {
                        // Contacts chosen explicitly get the report even if their
                        // eNoReports permission is set. Contacts from the contract list are
                        // skipped when that bit is set. A null PermsPolygraph (no gm_contacts row)
                        // counts as allowed.
                        if (sCustomContacts!=null || dr.IsNull("PermsPolygraph") || (((int)dr["PermsPolygraph"] & (int)Tests.ETestUserPerms.eNoReports))==0)
                        {
                            emailList.Add(address);
                        }
                    }
                }
            }
            // notify test contacts
            if (sCustomContacts==null && (exOptions & Contract.EPolyExamOptions.eRestricted)==0)
            {
                // The email and permission joins use the test contact's contact key. Each active
                // test contact therefore yields one row per email address it has.
                sql = "SELECT emails.Address, gm_contacts.PermsPolygraph, FName, LName"
                    + " FROM testcontacts"
                    + " LEFT JOIN contacts ON testcontacts.FK_Contacts=contacts.PK_Index"
                    + " LEFT JOIN emails ON emails.FK_Contacts=testcontacts.FK_Contacts"
                    + " LEFT JOIN gm_contacts ON gm_contacts.FK_Contacts=emails.FK_Contacts"
                    + " WHERE testcontacts.Owner=@Owner AND testcontacts.OwnerKey=@OwnerKey"
                      + " AND contacts.Active=@Active";

                qc = new Query(mConnMgr,sql,"poly_reports",false);
                qc.AddInputParameter("@Owner",(int)PrimaryKey.EOwner.eTestSeries);
                qc.AddInputParameter("@OwnerKey",e.OwnerKey);
                qc.AddInputParameter("@Active",true);
                dtc = qc.Run();
                qc.Close();
                foreach (DataRow dr in dtc.Rows)
                {
                    string address = dr["Address"] as string;
                    if (address!=null)
                    {
                        address = address.Trim();
                        if (address.Length!=0)
                        {
                            // Here the eNoReports bit always excludes the contact, because no
                            // explicit selection can override it. A null permission value still
                            // counts as allowed.
                            if (dr.IsNull("PermsPolygraph") || (((int)dr["PermsPolygraph"] & (int)Tests.ETestUserPerms.eNoReports))==0)
                            {
                                // When both the first and last name are non-empty, the address
                                // becomes a quoted display name followed by the address in angle
                                // brackets, such as "First Last"<address>, which MailAddress
                                // parsing accepts. If either name is missing, the bare address is
                                // used.
                                string name_      = null;
                                string fname      = (dr["FName"] as string)?.Trim();
                                string lname      = (dr["LName"] as string)?.Trim();
                                if (!string.IsNullOrEmpty(fname) && !string.IsNullOrEmpty(lname))
                                {
                                    if (name_==null)
                                    {
                                        address = $"\"{fname} {lname}\"<{address}>";
                                    }
                                    else
                                    {
                                        address = $"\"{fname} {lname}{{{name_}}}\"<{address}>";
                                    }
                                }
                                emailList.Add(address);
                            }
                        }
                    }
                }
            }
            // notify examinee
            if ((exOptions & Contract.EPolyExamOptions.eSendReportToExaminee)!=0)
            {
                sql = "SELECT Address"
                        + " FROM emails"
                        + " WHERE FK_Employees=@FK_Employees";

                qc = new Query(mConnMgr,sql,"emails",false);
                qc.AddInputParameter("@FK_Employees",empKey);
                dtc = qc.Run();
                qc.Close();
                foreach (DataRow dr in dtc.Rows)
                {
                    string address = dr["Address"] as string;
                    if (address!=null)
                    {
                        address = address.Trim();
                        if (address.Length!=0)
                        {
                            emailList.Add(address);
                        }
                    }
                }
            }
            // The method returns before any report rendering when no recipient survived the
            // filters, so no report is rendered for nobody.
            if (emailList.Count==0)
            {
                return; // no contacts
            }
            // Generate reports
            PolygraphDetail.TestItem    testItem   = null;
            ReportProxy     rpt      = null;
            // FileInfo is used only to take the Name part for the attachment. Example: examinee "A
            // B" gives the attachment name "A B.pdf".
            FileInfo                     attachFile = new FileInfo(examinee + ".pdf");
            Stream                       strm       = null;
            try
            {
                // The test item supplies the report language. The asynchronous report lookup is
                // awaited by blocking on GetAwaiter().GetResult(), so this method stays
                // synchronous.
                testItem = PolygraphDetail.TestItem.CreateTestItem(mConnMgr,e.OwnerKey);
                rpt      = PolygraphDetail.GetDetailReport(mConnMgr,testItem,testItem.Language).GetAwaiter().GetResult();
                // A null report is logged as missing, and the method returns without sending
                // anything.
                if (rpt==null)
                {
                    logger.Error(ActionSysLocalization.s_MissingReport + " " + examinee,null);
                    return;
                }
                // The report is exported to a PDF stream before it is closed. That stream later
                // becomes the mail attachment, so it must stay open until the message is sent.
                strm = rpt.ExportToStream(ReportProxy.EFormat.ePDF);
                rpt.Close();
                rpt.Dispose();
            }
            catch (Exception x)
            {
                // A null rpt means the failure came while building the test item or finding the
                // report. Otherwise the export failed, and the open report is closed before
                // returning.
                if (rpt==null)
                {
                    logger.Error(x,ActionSysLocalization.s_ErrFindingReport + " " + examinee,null);
                }
                else
                {
                    logger.Error(x,ActionSysLocalization.s_ErrExportingReport + " " + examinee,null);
                    rpt.Close();
                }
                return;
            }
            // Send reports
            MailMessage mail = null;
            // don't specify user
            string from     = ci.Email;
            string title    = "";
            // Questionnaire tests get a "Completed" title once review is complete and a
            // "Submission" title before that. All other test types use the localized report title.
            // Every title ends with the examinee, the test name and the test date.
            if (testType==Tests.ETestTypes.eQuestionnaire)
            {
                if (reviewComplete)
                {
                    title = $"Questionnaire Completed - {examinee}  ({name} {testDate})";
                }
                else
                {
                    title = $"Questionnaire Submission - {examinee}  ({name} {testDate})";
                }
            }
            else
            {
                title = $"{ActionSysLocalization.s_EmailTitle} - {examinee}  ({name} {testDate})";
            }
            // The HTML body is a branded header whose images come from the company's domain,
            // followed by the localized body text formatted with the company name. On the explicit
            // path, the comma-separated contact keys are HTML-encoded and appended in small text.
            string body = "<!DOCTYPE html>"
                        + "<html>"
                        + "<head>"
                        + "    <meta charset='utf-8'>"
                        + "    <title>" + ActionSysLocalization.s_EmailTitle + "</title>"
                        + "</head>"
                        + "<body>"
                        + $"        <table cellpadding='0' cellspacing='0' background='https://polygraph.{ci.Domain}/images/{ci.TitleImageBack}' style='width: 100%; height: 100px'>"
                        + "            <tr>"
                        + $"                <td width='100' style='border:none;'> <img src='https://polygraph.{ci.Domain}/images/{ci.TitleImageL}' width='411px' alt='' style='height:100px' />  </td>" 
                        + "                <td width='90%'> </td>"
                        + "            </tr>"
                        + "        </table>"
                        + $"<p>{string.Format(ActionSysLocalization.s_EmailRptBody,ci.Name)}</p>"
                        + $"<p>{ActionSysLocalization.s_EmailRptEnd}</p>"
                        + "</body>"
                        + (sCustomContacts==null ? "" : "<small>" + System.Net.WebUtility.HtmlEncode(sCustomContacts) + "</small>")
                        + "</html>";
            // The first address creates the MailMessage, which also gets the HTML flag, the Bcc
            // and the PDF attachment. Every later address is added to To, so a single message goes
            // to all recipients and each of them sees the others.
            foreach (string s in emailList)
            {
                if (s!=null)
                {
                    if (mail==null)
                    {
                        mail = new MailMessage(from,s,title,body);
                        mail.IsBodyHtml = true;
                        mail.Bcc.Add(from);
                        Attachment atch = new Attachment(strm,attachFile.Name);
                        mail.Attachments.Add(atch);
                    }
                    else
                    {
                        mail.To.Add(s);
                    }
                }
            }
            // The eReportSent entry is logged against the series after the send call returns. It
            // is skipped if the send throws.
            try
            {
                if (mail!=null)
                {
                    EmailManager.Send(mConnMgr,logger,mail,EmailManager.EMsgPriority.eNormal,false);
                }
                else
                {
                    logger.Error($"No message generated for SendPolygraphReports ({e.OwnerKey})",null);
                }
                Tests.Log(mConnMgr,Tests.ETestLogging.eReportSent,e.OwnerKey);
            }
            catch (Exception x)
            {
                // An event with no FireTime is rescheduled five minutes from now. An event that
                // already has a FireTime is only logged as failed, so each send gets at most one
                // retry this way.
                if (e.HasFireTime)
                {
                    logger.Error(x,$"{ActionSysLocalization.s_ErrorSending} {title}.  {ActionSysLocalization.s_NoRetry}.",null);
                }
                else
                {
                    e.FireTime = DateTime.Now.AddMinutes(5);
                    logger.Error(x,$"{ActionSysLocalization.s_ErrorSending} {title}.  {ActionSysLocalization.s_WillRetry}.",null);
                }
            }
            logger.StopSection();
        } // SendPolygraphReports

        /// <summary>
        /// Produces the trigger result row for an event on a scheduled exam (sch_polygraph). It
        /// returns null when the owner key is missing, when the row count is not one, or when the
        /// criteria or the conditions fail. The criteria are checked before the conditions.
        /// </summary>
        private TriggerResult ProcessPolygraphScheduledEvent(IUserInterface ui,Event e,TriggerData trigger,HQ.App.Logger logger)
        {
            // The base event name comes from the event code. It may be rewritten below to match
            // the scheduled test type.
            string eventName = Tests.EventMessage((Tests.ETestEvents)e.EventCode);
            logger.Debug(ActionSysLocalization.s_ProcingPolyEvent + ": " + eventName);
            ui.ShowMessage(ActionSysLocalization.s_ProcingPolyEvent + ": " + eventName);
            if (e.OwnerKey==null)
            {
                logger.Error($"{ActionSysLocalization.s_CouldNotProcEvent} {e.Key.Index} of type '{eventName}' - e.OwnerKey is null",null);
                return null;
            }
            // Rather than change the event administration, we change the event name
            // here to correctly reflect the test type associated with the test.
            // Check sch_polygraph
            string sql = "SELECT DateTime"
                        + ", FirstName"
                        + ", LastName"
                        + ", sch_polygraph.Comments"
                        + ", sch_polygraph.FK_Employees"
                        + ",testtypes.Name AS TestType"
                        + ",clients.Name AS Client"
                        + ",users.FullName AS Examiner"
                        + ",sites.Name AS Location"
                        + ",sites.PK_Index AS LocationKey"
                        + ",sch_polygraph.SchByOwner"
                        + ",sch_polygraph.SchByOwnerKey"
                        + ",testtypes.Type"
                        + ",clients.FK_Divisions AS ClientDiv"
                        + ",contracts.FK_Divisions AS ContractDiv"
                        + ",sites.FK_Divisions AS SiteDiv"
                    + " FROM sch_polygraph"
                        + " LEFT JOIN poly_auths ON sch_polygraph.FK_PolyAuths=poly_auths.PK_Index"
                        + " LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index"
                        + " LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index"
                        + " LEFT JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index"
                        + " LEFT JOIN testexaminers ON sch_polygraph.Examiner=testexaminers.PK_Index"
                        + " LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index"
                        + " LEFT JOIN sites ON sch_polygraph.Location=sites.PK_Index"
                        + " WHERE sch_polygraph." + PrimaryKey.WhereClause;
            Query qc = new Query(mConnMgr,sql,"sch_polygraph",false);
            e.OwnerKey.AddWhereParms(qc);
            DataTable dtc = qc.Run();
            qc.Close();
            // Any count other than one is logged with the actual count and shown to the user, and
            // no result is produced.
            if (dtc.Rows.Count!=1)
            {
                logger.Error($"{ActionSysLocalization.s_CouldNotProcPolySch} {e.OwnerKey.Index}: count={dtc.Rows.Count}",null);
                ui.ShowMessage(ActionSysLocalization.s_ErrProcPolyEvt);
                return null;
            }
            DataRow              dr1       = dtc.Rows[0];
            PrimaryKey           empKey    = null;
            // empKey stays null when no examinee is attached, and it is passed that way to the
            // criteria evaluation.
            if (!dr1.IsNull("FK_Employees"))
            {
                empKey = new PrimaryKey(dr1,"FK_Employees", PrimaryKey.EOwner.eUnknown);
            }
            // The test type is read as flags, and EyeDetect is checked before VerifEye, so it wins
            // when both bits are set. Example: a name containing "Polygraph" has that word
            // replaced. A name with neither word, nor the variant already in it, gets "
            // (EyeDetect)" appended.
            Tests.ETestTypes testType = (Tests.ETestTypes)(long)dr1["Type"];
            if ((testType & Tests.ETestTypes.eEyeDetect)!=0)
            {
                if (eventName.Contains("Polygraph"))
                {
                    eventName = eventName.Replace("Polygraph","EyeDetect");
                }
                else if (!eventName.Contains("EyeDetect") && !eventName.Contains("Eye Detect"))
                {
                    eventName += " (EyeDetect)";
                }
            }
            else if ((testType & Tests.ETestTypes.eVerifEye)!=0)
            {
                if (eventName.Contains("Polygraph"))
                {
                    eventName = eventName.Replace("Polygraph","VerifEye");
                }
                else if (!eventName.Contains("VerifEye") && !eventName.Contains("Verif Eye"))
                {
                    eventName += " (VerifEye)";
                }
            }
            // Criteria run against the examinee only when the trigger has a criteria key. On
            // failure, the evaluation log text is written at debug level.
            if (trigger.CriteriaKey!=null)
            {
                ui.ShowMessage(ActionSysLocalization.s_CheckingCriteria);
                EvalLog eval = new EvalLog(EvalLog.ELogType.eDebug);
                Criteria criteria = new Criteria(mConnMgr,trigger.CriteriaKey);
                bool passed = criteria.Evaluate(mConnMgr,empKey,eval,null);
                ui.ClearMessage();
                if (!passed)
                {
                    logger.Debug(ActionSysLocalization.s_CriteriaFailed + ": " + eval.Data);
                    return null;
                }
            }
            // The trigger's two conditions are checked against the event code, the owner key and
            // the event's foreign key. The event is dropped if they are not met.
            if (!TriggerConditions.MeetsConditions( mConnMgr
                                                  , (Tests.ETestEvents)e.EventCode
                                                  , e.OwnerKey
                                                  , trigger.Cond1Key,  trigger.Cond1Owner
                                                  , trigger.Cond2Key,  trigger.Cond2Owner
                                                  , e.ForeignKey,      e.ForeignOwner
                                                  ))
            {
                ui.ClearMessage();
                logger.Debug(ActionSysLocalization.s_CondFailed);
                return null;
            }
            // There are eleven column headers, and their order must match the Fields array built
            // below. The last entry is the actions column.
            string[]   row1Cols = new string[] { ActionSysLocalization.s_ColDateTime, 
                                                 ActionSysLocalization.s_ColExaminee, 
                                                 ActionSysLocalization.s_ColClient, 
                                                 ActionSysLocalization.s_ColSchBy,
                                                 ActionSysLocalization.s_ColTestType, 
                                                 ActionSysLocalization.s_ColExaminer, 
                                                 ActionSysLocalization.s_ColLocation, 
                                                 ActionSysLocalization.s_ColContacts, 
                                                 ActionSysLocalization.s_ColFringe, 
                                                 ActionSysLocalization.s_ColComments, 
                                                 ActionSysLocalization.s_ColActions
                                               };
            // These stay null or empty in this method, so the default Fields array is always
            // built, and the result carries no details or division list.
            string[] row1Fields = null;
            string   comments   = e.Comments;
            string   eventDetails = null;
            string   schBy      = "";
            PrimaryKey   division = null;
            PrimaryKey[]  divisions = null;
            // The division is chosen in the order site, then contract, then client, and the first
            // non-null one wins. Example: a site without a division under a contract with a
            // division gives the contract's division.
            if (!dr1.IsNull("SiteDiv"))
            {
                division = new PrimaryKey(dr1,"SiteDiv", PrimaryKey.EOwner.eUnknown);
            }
            else if (!dr1.IsNull("ContractDiv"))
            {
                division = new PrimaryKey(dr1,"ContractDiv", PrimaryKey.EOwner.eUnknown);
            }
            else if (!dr1.IsNull("ClientDiv"))
            {
                division = new PrimaryKey(dr1,"ClientDiv", PrimaryKey.EOwner.eUnknown);
            }
            // Determine Scheduled By and Location
            if (!dr1.IsNull("SchByOwnerKey"))
            {
                PrimaryKey.EOwner owner      = (PrimaryKey.EOwner)(int)dr1["SchByOwner"];
                PrimaryKey        ownerKey   = new PrimaryKey(dr1,"SchByOwnerKey",PrimaryKey.EOwner.eUnknown);
                string          where_sql2 = null;
                switch (owner)
                {
                    case PrimaryKey.EOwner.eEmployee:
                        where_sql2 = "SELECT FirstName, LastName FROM employees WHERE " + PrimaryKey.WhereClause;
                        break;
                    case PrimaryKey.EOwner.eUser:
                        where_sql2 = "SELECT FullName FROM users WHERE " + PrimaryKey.WhereClause;
                        break;
                    case PrimaryKey.EOwner.eContact:
                        where_sql2 = "SELECT FName, LName, Title FROM contacts WHERE " + PrimaryKey.WhereClause;
                        break;
                }
                if (where_sql2==null)
                {
                    schBy = owner.ToString();
                }
                else
                {
                    qc = new Query(mConnMgr,where_sql2,"users",false);
                    ownerKey.AddWhereParms(qc);
                    dtc = qc.Run();
                    qc.Close();
                    if (dtc.Rows.Count==1)
                    {
                        DataRow dr = dtc.Rows[0];
                        switch (owner)
                        {
                            case PrimaryKey.EOwner.eEmployee:
                                schBy = $"{dr["LastName"]}, {dr["FirstName"]}";
                                break;
                            case PrimaryKey.EOwner.eUser:
                                schBy = dr["FullName"] as string;
                                break;
                            case PrimaryKey.EOwner.eContact:
                                schBy = $"{dr["LName"]}, {dr["FName"]}";
                                // A contact with both names empty formats as ", ", which has
                                // length 2, so the contact's title is shown instead.
                                if (schBy.Length==2)
                                {
                                    schBy = dr["Title"] as string;
                                }
                                break;
                        }
                    }
                }
            }
            // location
            string   location    = "";
            // The site name is HTML-encoded and each of the site's addresses follows on its own
            // line. Encoding happens before CRLF is turned into <br/>, so the inserted tags stay
            // markup while the address text is encoded.
            if (!dr1.IsNull("LocationKey"))
            {
                location = System.Net.WebUtility.HtmlEncode(dr1["Location"] as string);
                sql = "SELECT * FROM addresses WHERE FK_Sites=@FK_Sites";
                qc = new Query(mConnMgr,sql,"addresses",false);
                qc.AddInputParameter("@FK_Sites",dr1["LocationKey"]);
                dtc = qc.Run();
                qc.Close();
                foreach (DataRow dr in dtc.Rows)
                {
                    string a      = System.Net.WebUtility.HtmlEncode(dr["Address"] as string);
                    a = a.Replace("\r\n","<br/>");
                    string addr = $"{a}<br/>{System.Net.WebUtility.HtmlEncode($"{dr["City"]}, {dr["State"]} {dr["Zip"]}")}";  // don't use zip4
                    location += "<br/>" + addr;
                }
            }
            // contacts
            string     contacts = "";
            // The test contacts of the scheduled exam are listed as "Last, First (Title)", joined
            // with <br/>. Each entry is encoded as a whole.
            sql = "SELECT Title, FName, LName"
                    + " FROM testcontacts"
                    + " LEFT JOIN contacts ON testcontacts.FK_Contacts=contacts.PK_Index"
                    + " WHERE testcontacts.Owner=@Owner AND testcontacts.OwnerKey=@OwnerKey";
            qc = new Query(mConnMgr,sql,"testcontacts",false);
            qc.AddInputParameter("@OwnerKey",e.OwnerKey);
            qc.AddInputParameter("@Owner",(int)PrimaryKey.EOwner.eSchPolygraph);
            dtc = qc.Run();
            bool        firstContact = true;
            foreach (DataRow dr in dtc.Rows)
            {
                string contact = System.Net.WebUtility.HtmlEncode($"{dr["LName"]}, {dr["FName"]} ({dr["Title"]})");
                if (firstContact)
                {
                    contacts     = contact;
                    firstContact = false;
                }
                else
                {
                    contacts    += "<br/>" + contact;
                }
            }
            // fringe
            string    fringe      = "";
            // The fringe items are listed as "Name: Value" lines joined with <br/>. The existing
            // Query object is reused through Reset, and the firstContact flag is reused as the
            // first-line marker.
            sql = "SELECT Name, TextValue"
                + " FROM testfringe"
                + " LEFT JOIN testfringetypes ON testfringe.FK_TestFringeTypes=testfringetypes.PK_Index"
                + " WHERE FK_SchPolygraph=@FK_SchPolygraph";
            qc.Reset(sql);
            e.OwnerKey.AddWhereParms(qc);
            qc.AddInputParameter("@FK_SchPolygraph",e.OwnerKey);
            dtc = qc.Run();
            qc.Close();
            firstContact = true;
            foreach (DataRow dr in dtc.Rows)
            {
                string ft = System.Net.WebUtility.HtmlEncode($"{dr["Name"]}: {dr["TextValue"]}");
                if (firstContact)
                {
                    fringe       = ft;
                    firstContact = false;
                }
                else
                {
                    fringe      += "<br/>" + ft;
                }
            }
            // Wrap it up
            TriggerResult result    = new TriggerResult();
            result.EventName       = eventName;
            result.EventDetails    = eventDetails;
            result.Division        = division;
            result.Divisions       = divisions;
            result.Row             = new TriggerResultRow();
            result.Row.Key         = e.OwnerKey;
            result.Row.KeyOwner    = e.Owner;
            result.Columns         = row1Cols;
            if (row1Fields==null)
            {
                // The first field is "date @ time" taken from the scheduled DateTime. The fields
                // follow row1Cols in order, and the final empty string is the placeholder for the
                // actions column.
                result.Row.Fields = new string[] { string.Format("{0} @ {1}",((DateTime)dr1["DateTime"]).ToShortDateString(),((DateTime)dr1["DateTime"]).ToShortTimeString())
                                                 , string.Format("{0} {1}",dr1["FirstName"],dr1["LastName"])
                                                 , dr1["Client"] as string
                                                 , schBy
                                                 , dr1["TestType"] as string
                                                 , dr1.IsNull("Examiner") ? "" : dr1["Examiner"] as string
                                                 , location
                                                 , contacts
                                                 , fringe
                                                 , dr1["Comments"] as string
                                                 , "" };
            }
            else
            {
                result.Row.Fields = row1Fields;
            }
            // The actions column is the last index. With eleven fields that is 10.
            result.Row.ActionsField = (result.Row.Fields.Length-1);
            ui.ClearMessage();
            logger.Debug(ActionSysLocalization.s_ProcCompleted);
            return result;
        }

        /// <summary>
        /// Produces the trigger result row for a test-series event. It uses the same gating as the
        /// scheduled version: one row, then criteria, then conditions. It does not rename the
        /// event, chooses no division, and uses fixed English column headers.
        /// </summary>
        private TriggerResult ProcessPolygraphEvent
                         ( IUserInterface  ui
                         , Event           e
                         , TriggerData     trigger
                         , HQ.App.Logger   logger
                         )
        {
            string eventName = Tests.EventMessage((Tests.ETestEvents)e.EventCode);
            logger.Debug(ActionSysLocalization.s_ProcingPolyEvent + ": " + eventName);
            ui.ShowMessage(ActionSysLocalization.s_ProcingPolyEvent + ": " + eventName);
            // Because the ParentTest IS NULL test sits in the WHERE clause, a series with no
            // top-level result returns no row and is treated as an error. A series with two
            // top-level results returns two rows and is rejected the same way.
            string sql = "SELECT testresults.TestDate"
                        + ", employees.FirstName"
                        + ", employees.LastName"
                        + ", testseries.Comments"
                        + ", testseries.FK_Employees"
                        + ", Locked"
                        + ", OfficeComments"
                        + ",testtypes.Name AS TestType"
                        + ",clients.Name AS Client"
                        + ",users.FullName AS Examiner"
                    + " FROM testseries"
                        + " LEFT JOIN  employees ON testseries.FK_Employees=employees.PK_Index"
                        + " LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index"
                        + " LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index"
                        + " LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index"
                        + " LEFT JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index"
                        + " LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index"
                        + " LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index"
                        + " LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index"
                    + " WHERE testresults.ParentTest IS NULL AND testseries." + PrimaryKey.WhereClause;
            // The owner key fills the parameters for the WHERE clause appended from
            // PrimaryKey.WhereClause.
            Query qc = new Query(mConnMgr,sql,"testseries",false);
            e.OwnerKey.AddWhereParms(qc);
            DataTable dtc = qc.Run();
            qc.Close();
            if (dtc.Rows.Count!=1)
            {
                logger.Error(ActionSysLocalization.s_CouldNotProcEvent + " " + e.OwnerKey.Index + ": count=" + dtc.Rows.Count,null);
                ui.ShowMessage(ActionSysLocalization.s_ErrProcPolyEvt);
                return null;
            }
            DataRow              dr1       = dtc.Rows[0];
            PrimaryKey           empKey    = null;
            // empKey stays null when the series has no employee, and it goes that way into the
            // criteria evaluation.
            if (!dr1.IsNull("FK_Employees"))
            {
                empKey = new PrimaryKey(dr1,"FK_Employees", PrimaryKey.EOwner.eUnknown);
            }
            if (trigger.CriteriaKey!=null)
            {
                ui.ShowMessage(ActionSysLocalization.s_CheckingCriteria);
                EvalLog eval = new EvalLog(EvalLog.ELogType.eDebug);
                Criteria criteria = new Criteria(mConnMgr,trigger.CriteriaKey);
                bool passed = criteria.Evaluate(mConnMgr,empKey,eval,null);
                ui.ClearMessage();
                if (!passed)
                {
                    logger.Debug(ActionSysLocalization.s_CriteriaFailed + ": " + eval.Data);
                    return null;
                }
            }
            if (!TriggerConditions.MeetsConditions(mConnMgr
                                                  , (Tests.ETestEvents)e.EventCode
                                                  , e.OwnerKey
                                                  , trigger.Cond1Key,  trigger.Cond1Owner
                                                  , trigger.Cond2Key,  trigger.Cond2Owner
                                                  , e.ForeignKey,      e.ForeignOwner
                                                  ))
            {
                ui.ClearMessage();
                logger.Debug(ActionSysLocalization.s_CondFailed);
                return null;
            }
            // There are eight headers, and their order must match the Fields array below.
            // "Actions" is last.
            string[]   row1Cols = new string[] { "Test Date", 
                                                 "Examinee", 
                                                 "Client", 
                                                 "Test Type", 
                                                 "Examiner", 
                                                 "Comments", 
                                                 "Office Comments", 
                                                 "Actions" };
            // These stay null, so the default Fields array is always used, and the result carries
            // no event details or division.
            string[] row1Fields = null;
            string   comments   = e.Comments;
            string   eventDetails = null;
            PrimaryKey   division = null;
            PrimaryKey[]  divisions = null;
            // build result
            TriggerResult result    = new TriggerResult();
            result.EventName       = eventName;
            result.EventDetails    = eventDetails;
            result.Division        = division;
            result.Divisions       = divisions;
            result.Row             = new TriggerResultRow();
            result.Row.Key         = e.OwnerKey;
            result.Row.KeyOwner    = e.Owner;
            result.Columns         = row1Cols;
            if (row1Fields==null)
            {
                // TestDate comes from the top-level result and must be non-null for the cast. The
                // final empty field is the actions placeholder.
                result.Row.Fields = new string[] { ((DateTime)dr1["TestDate"]).ToShortDateString()
                                                 , string.Format("{0} {1}",dr1["FirstName"],dr1["LastName"])
                                                 , dr1["Client"] as string
                                                 , dr1["TestType"] as string
                                                 , dr1.IsNull("Examiner") ? "" : dr1["Examiner"] as string
                                                 , dr1["Comments"] as string
                                                 , dr1["OfficeComments"] as string
                                                 , "" };
            }
            else
            {
                result.Row.Fields = row1Fields;
            }
            // With eight fields, the actions column index is 7.
            result.Row.ActionsField = (result.Row.Fields.Length-1);
            ui.ClearMessage();
            logger.Debug(ActionSysLocalization.s_ProcCompleted);
            return result;
        }

        /// <summary>
        /// Fills the placeholders in text first. Examinee and requestor are HTML-encoded, scope
        /// becomes its lowercase enum name, and schDate becomes either the "has been scheduled"
        /// phrase with date and time or the "not scheduled" phrase. The result is then inserted
        /// into the template stored on the server.
        /// </summary>
        private string BuildMyTestHTML(Event e,string title,SMyTestData data,string text)
        {
            text = text.Replace("{examinee}",System.Net.WebUtility.HtmlEncode(data.examinee));
            text = text.Replace("{requestor}",System.Net.WebUtility.HtmlEncode(data.requestor));
            text = text.Replace("{scope}",data.scope.ToString().ToLower());
            text = text.Replace("{schDate}",data.scheduleDate.HasValue ? $"{ActionSysLocalization.s_HasBeenSch} {data.scheduleDate.Value.ToShortDateString()} @ {data.scheduleDate.Value.ToShortTimeString()}" : ActionSysLocalization.s_HasNotBeenSch);
            // send message
            string debugInfo = $"<br/><br/><br/><small>{e.EventCode}:{e.OwnerKey}:{(int)e.Owner}:{(int)e.ForeignOwner}</small>";
            // The template's {title}, {text} and {debugInfo} markers are replaced in that order.
            // The title is inserted without HTML encoding, and the debug line shows the event
            // code, owner key, owner and foreign owner as numbers.
            return mConnMgr.GetServerValue("ALLANOR_NotificationHTML",null,false).Replace("{title}",title).Replace("{text}",text).Replace("{debugInfo}",debugInfo);
        }

        /// <summary>
        /// Sends one HTML message to every non-empty Address in the table: the first address
        /// creates the message and the rest are added to To. Unlike the report sender, addresses
        /// are not trimmed. Failure handling follows the same five-minute FireTime rule.
        /// </summary>
        private void SendMyTestNotification(DataTable dt,string title,string html,Event e,HQ.App.Logger logger)
        {
            // send mail
            string from = "info@notify.example";
            MailMessage mail = null;
            foreach (DataRow dr in dt.Rows)
            {
                string address = dr["Address"] as string;
                if ((address!=null) && (address.Length!=0))
                {
                    if (mail==null)
                    {
                        mail = new MailMessage(from,address,title,html);
                        mail.IsBodyHtml = true;
                        mail.Bcc.Add("admin@portal.example");
                    }
                    else
                    {
                        mail.To.Add(address);
                    }
                }
            }
            try
            {
                if (mail!=null)
                {
                    EmailManager.Send(mConnMgr,logger,mail,EmailManager.EMsgPriority.eNormal,false);
                }
                else
                {
                    logger.Error("No message generated for SendMyTestNotification",null);
                }
            }
            catch (Exception x)
            {
                if (e.HasFireTime)
                {
                    logger.Error(x,$"Error Sending " + title + ".  Will NOT retry.",null);
                }
                else
                {
                    e.FireTime = DateTime.Now.AddMinutes(5);
                    logger.Error(x,$"Error Sending " + title + ".  Will retry in 5 minutes.",null);
                }
            }
        } // SendMyTestNotification

        /// <summary>
        /// Builds a two-row table: a link whose query string carries the eac and ptsc values, and
        /// the HTML-encoded password.
        /// </summary>
        private string MyTestLoginInfo(SMyTestData data)
        {
            return "<table>"
                 + "  <tr>"
                 + "    <td style='width:75px'><b>URL</b></td>"
                 + $"    <td style='width:225px'><a href='https://polygraph.portal.example/?EAC={data.eac}&PTSC={data.ptsc}'>https://polygraph.portal.example</a></td>"
                 + "  </tr>"
                 + "  <tr>"
                 + "    <td><b>Password</b></td>"
                 + "    <td>" + System.Net.WebUtility.HtmlEncode(data.password) + "</td>"
                 + "  </tr>"
                 + "</table>";
        }

        /// <summary>
        /// Returns a fixed contact table with phone, email and postal address. None of the fields
        /// in data are used.
        /// </summary>
        private string MyTestContactInfo(SMyTestData data)
        {
            return "<table>"
                 + "  <tr>"
                 + "    <td style='width:75px'><b>Phone</b></td>"
                 + $"    <td style='width:225px'><a href='tel:5550100100'>(555) 010-0100</a></td>"
                 + "  </tr>"
                 + "  <tr>"
                 + "    <td><b>Email</b></td>"
                 + "    <td><a href='mailto:info@notify.example'>info@notify.example</a></td>"
                 + "  </tr>"
                 + "  <tr>"
                 + "    <td><b>Address</b></td>"
                 + "    <td>100 Example St.<br />Springfield, ST 00000</td>"
                 + "  </tr>"
                 + "</table>";
        }

    } // ActionProcessor
} // HQ.ActionSys
