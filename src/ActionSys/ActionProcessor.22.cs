/*
 * Links incoming emails and their PDF attachments to scheduled exams and stores them as documents.
 * ProcessEmailForClientInfo scores an email against each upcoming exam using sender and recipient
 * addresses, names in the body and subject, and attachment text, then saves the rendered email
 * once for every exam that matches. CheckForRelevantContentWithAI is a second scorer that asks an
 * OpenAI chat model for a confidence rating. ProcessAESEmailForDefinedForms turns PDF pages into
 * images, classifies them into defined forms, resolves owners through GetDocumentOwners and saves
 * each form with SaveDocument, or places it in the unassigned documents group when no owner or
 * save is possible. ProcessUnassignedDocuments later walks that group and hands each entry to
 * ProcessUnassignedDocument, and all database work uses the shared mConnMgr.
 */
namespace HQ.ActionSys
{
    using Limilabs.Mail;
    using Limilabs.Mail.Headers;
    using Syncfusion.Pdf.Parsing;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Net.Http.Json;
    using System.Security.Cryptography.X509Certificates;
    using System.Text.Json;
    using System.Text.Json.Nodes;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;
    using Forge.OpenAI;
    using Forge.OpenAI.Models.ChatCompletions;
    using Forge.OpenAI.Models.Shared;
    using Forge.OpenAI.Interfaces.Services;
    using Forge.OpenAI.Models.Common;
    using Forge.OpenAI.Interfaces.ApiClients;
    using Microsoft.Extensions.Http;
    using HQ.DocumentSup;
    using static HQ.Tests;
    using HQ.App;
    using System.ComponentModel.DataAnnotations;

    public partial class ActionProcessor : IDisposable
    {
        #region EMAIL ANALYSIS
        /// <summary>
        /// Each exam gets a fresh EmailMatchScore, so flags never carry over from one exam to the
        /// next. Every exam whose score reports IsMatch is collected, and only after all exams are
        /// scored is the email saved, once for each collected exam, so an email matching two exams
        /// is stored twice.
        /// </summary>
        void ProcessEmailForClientInfo(IMail email, List<PdfLoadedDocument>? pdfs, Logger logger, List<UpcomingExam> upcomingExams)
        {
            logger.Log($"Checking email {email.Subject} against {upcomingExams.Count} upcoming exams");
            
            // list of exams matching the email
            List<UpcomingExam> matches = new List<UpcomingExam>();
            
            // some PDFs can crash - wrap processing so that we don't skip checking email content
            List<PreppedPDF> preppedPDFs = PreppedPDF.FromPdfList(pdfs);

            // loop thru the upcoming exams
            foreach (UpcomingExam exam in upcomingExams)
            {
                logger.Debug($"Checking exam {exam.FirstName} {exam.LastName} {exam.TestSeriesKey ?? exam.SchPolyKey}");
                EmailMatchScore score = new EmailMatchScore();
                // check to see if the email is from one of the contacts
                if (exam.Contacts != null)
                {
                    // Contact matching only runs when the exam has a contact list. From is checked
                    // first, then To, then Cc, and all three set the same contact flag.
                    if (email.From != null)
                    {
                        foreach (MailBox mailbox in email.From)
                        {
                            if (string.IsNullOrEmpty(mailbox.Address))
                                continue;
                            
                            foreach (string contact in exam.Contacts)
                            {
                                if (mailbox.Address.Equals(contact, StringComparison.OrdinalIgnoreCase))
                                {
                                    logger.Debug($"Matched FROM - {contact}");
                                    score.contact = true;
                                    break;
                                }
                                else if (score.contact)
                                    break;
                            }
                            if (score.contact)
                                break;
                        }
                    }

                    foreach (MailAddress to in email.To)
                    {
                        if (string.IsNullOrEmpty(to.Name))
                            continue;
                        // A To entry can be a group, so GetMailboxes expands it into individual
                        // mailboxes, each of which is compared against every contact.
                        List<MailBox> mailboxes = to.GetMailboxes();
                        foreach (string contact in exam.Contacts)
                        {
                            foreach (MailBox mailbox in mailboxes)
                            {
                                if (mailbox.Address.Equals(contact, StringComparison.OrdinalIgnoreCase))
                                {
                                    logger.Debug($"Matched TO - {contact}");
                                    score.contact = true;
                                    break;
                                }
                                else if (score.contact)
                                    break;
                            }
                            if (score.contact)
                                break;
                        }
                    }
                    // Uses the same scan as the To header, and a Cc match is scored exactly like a
                    // sender match.
                    foreach (MailAddress cc in email.Cc)
                    {
                        if (string.IsNullOrEmpty(cc.Name))
                            continue;
                        List<MailBox> mailboxes = cc.GetMailboxes();
                        foreach (string contact in exam.Contacts)
                        {
                            foreach (MailBox mailbox in mailboxes)
                            {
                                if (mailbox.Address.Equals(contact, StringComparison.OrdinalIgnoreCase))
                                {
                                    logger.Debug($"Matched CC - {contact}");
                                    score.contact = true;
                                    break;
                                }
                                else if (score.contact)
                                    break;
                            }
                            if (score.contact)
                                break;
                        }
                    }
                }

                // check the body text for employee first/last names
                string body = email.GetBodyAsText(true);
                // Both name checks, including the subject search, only run when the plain-text
                // body is non-empty. First and last name are scored independently, so an email
                // that mentions only the last name sets just lastName.
                if (! string.IsNullOrEmpty(body))
                {
                    // These are substring matches that ignore case, so a first name of Ann also
                    // matches inside Anna or Joanne.
                    if (body.Contains(exam.FirstName, StringComparison.OrdinalIgnoreCase) ||
                        email.Subject.Contains(exam.FirstName, StringComparison.OrdinalIgnoreCase))
                    {
                        logger.Debug($"Matched Firstname - {exam.FirstName}");
                        score.firstName = true;
                    }
                    if (body.Contains(exam.LastName, StringComparison.OrdinalIgnoreCase) ||
                        email.Subject.Contains(exam.LastName, StringComparison.OrdinalIgnoreCase))
                    {
                        logger.Debug($"Matched Lastname - {exam.LastName}");
                        score.lastName = true;
                    }
                }

                // check for relevant content in the attachments
                if (!score.IsMatch && pdfs != null && pdfs.Count > 0)
                {
                    // The attachment scan is skipped when addresses and names already produced a
                    // match, which avoids searching every PDF for every exam. The scan can only
                    // add name flags that are still false.
                    if (CheckForRelevantContent(email, exam, preppedPDFs, ref score, logger) && score.Value > 0)
                    {
                        logger.Debug($"Matched PDF content - Score: {score}");
                    }
                }

                if (score.IsMatch)
                {
                    logger.Debug($"Found match: {score}");
                    matches.Add(exam);
                }
            }

            // any matches?
            logger.Debug($"Processing {matches.Count} matches");
            foreach (UpcomingExam exam in matches)
            {
                // add the email to the documents
                PrimaryKey? owner1 = exam.TestSeriesKey != null ? new PrimaryKey(exam.TestSeriesKey.Index, PrimaryKey.EOwner.eTestSeries) : new PrimaryKey(exam.SchPolyKey.Index, PrimaryKey.EOwner.eSchPolygraph);
                PrimaryKey? owner2 = null;
                if (exam.PersonKey != null)
                {
                    owner2 = owner1;
                    owner1 = new PrimaryKey(exam.PersonKey.Index, PrimaryKey.EOwner.eEmployee);
                }
                PrimaryKey docKey = SaveDocument(email, owner1,  owner2, logger);
                logger.Debug($"Saved document {docKey.Index} for exam {exam.TestSeriesKey ?? exam.SchPolyKey}");
            }
        }
        /// <summary>
        /// Walks every prepared PDF and sets only name flags that are still unset. It returns true
        /// if this call set at least one flag, so callers can tell new PDF evidence apart from
        /// flags already set by the body or subject. For example, if firstName is already true and
        /// one PDF contains the last name, only lastName changes and the result is true.
        /// </summary>
        bool CheckForRelevantContent(IMail email, UpcomingExam exam, List<PreppedPDF> pdfs, ref EmailMatchScore score, Logger logger)
        {
            bool ret = false;
            
            //check to see if any of the files contain the exam names
            foreach (PreppedPDF pdf in pdfs)
            {
                if (!score.firstName && pdf.ContainsText(exam.FirstName))
                {
                    ret = true;
                    score.firstName = true;
                    logger.Debug($"Matched PDF FirstName via text content");
                }
                if (!score.lastName && pdf.ContainsText(exam.LastName))
                {
                    ret = true;
                    score.lastName = true;
                    logger.Debug($"Matched PDF LastName via text content");
                }
            }
            return ret;
        }
        /// <summary>
        /// Blocks on both the OpenAI setup and the chat request, so the whole exchange runs
        /// synchronously on the calling thread. It returns true and stores the rating in AIScore
        /// only when the model reports a confidence of at least 15. Any setup, request or parse
        /// failure is logged and yields false, leaving the score untouched.
        /// </summary>
        bool CheckForRelevantContentWithAI(IMail email, UpcomingExam exam, ref EmailMatchScore score, Logger logger)
        {
            Task<bool> setup = SetupOpenAI(mConnMgr);
            setup.Wait();
            if (!setup.Result)
                return false;

            bool ret = false;

            //check to see if the message has a relevant response
            var client = OpenAI;
            if (client == null)
            {
                logger.Error("OpenAI is not available");
                return false;
            }
            var chat = client.ChatCompletionService;
            if (chat == null)
            {
                logger.Error("OpenAI ChatCompletionService is not available");
                return false;
            }
            try
            {
                // The whole email, attachments included, is rendered in raw form and sent as a
                // Base64 string in a second user message. The prompt tells the model to expect an
                // EML document encoded this way.
                MemoryStream ms = new MemoryStream();
                email.Render(ms);
                ms.Position = 0;
                byte[] jpgData = new byte[ms.Length];
                ms.Read(jpgData, 0, (int)ms.Length);
                string data = Convert.ToBase64String(jpgData);

                // The prompt supplies the name, the date when one is scheduled, and the exam type,
                // so the model can award 5 points for each element it finds. The 15 cut-off the
                // prompt sets for the relevance analysis is the same threshold used below to
                // accept the result.
                string command = $"Analyze the attached email and any attachments to determine if it is related to the upcoming exam for {exam.FirstName} {exam.LastName}";
                if (exam.ScheduledDate != null)
                {
                    command += $" on {exam.ScheduledDate}";
                }
                command += ". ";
                command += $"The exam is expected to be a '{exam.ExamType}' credibility assessment but consider the email to be relevant even if the exam type is not mentioned or a different type is listed.";
                command += $"Provide a confidence rating as a single value from 0 to 20. The presence of each given element is worth 5 points.";
                command += $"Provide a relevance rating as a single value from 0 to 100 based on the amount of new information provided in the primary email as compared to any quoted text . For example, an email that quotes a previous thread but only provides a 'thank you' or acknowledgement has a relevance of 0 whereas an email that discusses the requirements of the upcoming exam has a relevance of 100.";
                command += $"Do not provide a relevance analysis if the confidence rating is below 15.";
                command += $"The attached email is an 'EML' document encoded as BASE64. Return the results in json format like {{'confidence':value, 'relevance':value}}";
                var request = new ChatCompletionRequest(
                    ChatMessage.CreateFromUser(command));
                request.Messages.Add(new ChatMessage("user", data));
                // JSON object mode keeps the reply parseable by JsonNode below. The model name
                // comes from the server value CHATGPT_MODEL and falls back to gpt-4o when that
                // value is unset.
                request.SetResponseFormatWithEnum = ResponseFormats.json_object;
                request.Model = mConnMgr.GetServerValue("CHATGPT_MODEL", "gpt-4o")!;
                Task<HttpOperationResult<ChatCompletionResponse>?> promise = chat.GetAsync(request);
                promise.Wait();
                HttpOperationResult<ChatCompletionResponse>? op = promise.Result;
                // A null result and an unsuccessful result are both treated as failure. The logged
                // text comes from the error response when one is present.
                if (op == null || op.IsSuccess == false)
                {
                    string? err = op == null ? "chat.GetAsync response is null" : op.ErrorResponse?.Error.Message;
                    logger.Error($"OpenAI request failed: {err}");
                    return false;
                }
                try
                {
                    // Only the first choice and its confidence field are read. If the field is
                    // missing or not an integer, the inner catch logs the problem and the method
                    // returns false. For example, a reply of {"confidence":17,"relevance":40} sets
                    // AIScore to 17 and returns true, while a confidence of 12 returns false.
                    object? result = op.Result.Choices[0].Message.Content;
                    logger.Debug($"Received OpenAI: {result}");
                    var doc = JsonNode.Parse(result.ToString());
                    int confidence = int.Parse(doc["confidence"].ToString().Trim());
                    if (confidence >= 15)
                    {
                        ret = true;
                        score.AIScore = confidence;
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error parsing OpenAI response");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error calling OpenAI");
            }
            return ret;
        }
        #endregion

        #region DOCUMENT ANALYSIS
        /// <summary>
        /// Returns true when the email needs no further analysis: either no PDF produced any
        /// classified document, or at least one document was saved or placed in the unassigned
        /// group. It returns false only when documents were found but every one was unknown, so ret
        /// is true and found is false. On a normal return, the file named by fn is deleted after
        /// all PDFs are handled.
        /// </summary>
        bool ProcessAESEmailForDefinedForms(string fn, List<PdfLoadedDocument> pdfs, IMail email, Logger logger)
        {
            // true means we know something about the email - either way don't analyze
            bool ret = false;

            // true means we did add the aes forms to a group
            bool found = false;

            // Context names persist across all PDFs of the email. Names read from the first
            // recognised form therefore also serve later PDFs that lack them.
            string? context_fname = null;
            string? context_lname = null;
            logger.Log($"Processing {pdfs.Count} PDFs for email {email.MessageID}:{email.Subject}");
            foreach (var pdf in pdfs)
            {
                logger.Debug($"Processing docs for PDF '{pdf.DocumentInformation.Title}'");
                // pass all the pdf images to the classifier
                List<Image> imgs = new List<Image>();
                // Every page that exports to a bitmap goes to the classifier. The texts from
                // AnalyzeImages are then passed to DocDefinition.Analyze together with the same
                // images.
                for (int i = 0; i < pdf.Pages.Count; i++)
                {
                    System.Drawing.Bitmap? bm = pdf.ExportAsImage(i);
                    if (bm != null)
                        imgs.Add(bm);
                }
                var prom = DocAnalyzer.AnalyzeImages(imgs.ToArray(), null);
                prom.Wait();
                string[] texts = prom.Result;
                var proc = DocAnalyzer.DocDefinition.Analyze(mConnMgr, texts, imgs, null, null, false);
                proc.Wait();
                List<DocAnalyzer.DocDefResult>? docs = proc.Result;
                if (docs == null || docs.Count == 0)
                {
                    logger.Debug($"No docs found for PDF '{pdf.DocumentInformation.Title}'");
                    continue;
                }

                // Reaching this point means the PDF held recognised documents, so the email counts
                // as known even if nothing ends up saved.
                ret = true;
                //assume the email was intended for the client
                foreach (var doc in docs)
                {
                    if (doc.IsUnknown)
                        continue;
                    // Fills the context names from non-unknown documents in order and stops once
                    // both names are set.
                    DocAnalyzer.ExtractNames(doc, ref context_fname, ref context_lname);
                    if (context_fname != null && context_lname != null)
                        break;
                }

                PrimaryKey? key = null;
                PrimaryKey? lastOwner1 = null;
                PrimaryKey? lastOwner2 = null;
                // Consecutive documents with the same owners share one saved PDF. key and the last
                // owners reset for each PDF, and a new save happens only for the first document or
                // when the owners change.
                foreach (DocAnalyzer.DocDefResult doc in docs)
                {
                    if (doc.IsUnknown)
                        continue;

                    // Each document starts from the context names and may refine its own copies
                    // through ExtractNames, without changing the context used by the next
                    // document.
                    string? fname = context_fname;
                    string? lname = context_lname;
                    DocAnalyzer.ExtractNames(doc, ref fname, ref lname);
                    // A document without owners is placed in the unassigned group and still counts
                    // as found.
                    if (!GetDocumentOwners(doc, out PrimaryKey? owner1, out PrimaryKey? owner2, fname!, lname!, out PrimaryKey? contract))
                    {
                        logger.Log($"Could not get owners for document {email.Subject} for {fname} {lname} {doc.DocDef.Name}");
                        AddDocumentToUnassignedGroup(pdf, doc, email.Subject, fname!, lname!, texts, logger);
                        found = true;
                        continue;
                    }
                    if (key == null || owner1 != lastOwner1 || owner2 != lastOwner2)
                    {
                        logger.Log($"Saving document {email.Subject} for {owner1}/{owner2} {doc.DocDef.Name}");
                        // SaveDocument stores the whole loaded PDF, not just this document's
                        // pages. On success, fringe and date data are recorded against the new key
                        // and the owners are remembered for the next comparison.
                        key = SaveDocument(pdf, doc, email.Subject, owner1, owner2, logger);
                        if (key != null)
                        {
                            lastOwner1 = owner1;
                            lastOwner2 = owner2;
                            found = true;
                            SaveFringe(key, doc, owner1, owner2, contract, logger);
                            SaveDates(doc, owner1, owner2, logger);
                            continue;
                        }
                        logger.Log($"Could not save document {email.Subject} for {owner1}/{owner2} {doc.DocDef.Name}. Adding to Unassigned Documents");
                        AddDocumentToUnassignedGroup(pdf, doc, email.Subject, fname!, lname!, texts, logger);
                        found = true;
                        continue;
                    }
                    // The owners match the previous save, so no new file is written and the fringe
                    // and dates attach to the existing key.
                    logger.Log($"Recording document {email.Subject} for {owner1}/{owner2} {doc.DocDef.Name}");
                    found = true;
                    SaveFringe(key, doc, owner1, owner2, contract, logger);
                    SaveDates(doc, owner1, owner2, logger);
                }
            }
            System.IO.FileInfo info = new System.IO.FileInfo(fn);
            info.Delete();
            return found || !ret;
        }
        /// <summary>
        /// Resolves owners only for forms whose definition applies to at least one client.
        /// Non-client keys in ApplicableTo are ignored, and empty names or an empty client list
        /// return false with every output null.
        /// </summary>
        bool GetDocumentOwners(DocAnalyzer.DocDefResult doc, out PrimaryKey? owner1, out PrimaryKey? owner2, string fname, string lname, out PrimaryKey? contract)
        {
            owner1 = null;
            owner2 = null;
            contract = null;
            if (string.IsNullOrEmpty(fname) || string.IsNullOrEmpty(lname))
                return false;

            List<PrimaryKey> clients = new List<PrimaryKey>();
            foreach (PrimaryKey key in doc.DocDef.ApplicableTo)
            {
                if (key.Owner == PrimaryKey.EOwner.eClient)
                    clients.Add(key);
            }
            if (clients.Count == 0)
                return false;

            return GetDocumentOwners(clients, out owner1, out owner2, fname, lname, out contract);
        }
        /// <summary>
        /// Looks up a single scheduled polygraph for the named person. It returns true only when
        /// exactly one row matches; zero rows, or two schedules under the same name, both return
        /// false, so an ambiguous name never picks an owner. contract is always set on success.
        /// </summary>
        bool GetDocumentOwners(List<PrimaryKey> clients, out PrimaryKey? owner1, out PrimaryKey? owner2, string fname, string lname, out PrimaryKey? contract)
        {
            owner1 = null;
            owner2 = null;
            contract = null;
            if (string.IsNullOrEmpty(fname) || string.IsNullOrEmpty(lname))
                return false;

            // Rows must match the first and last name exactly, be dated today or later, have a
            // status no higher than eInUse, and belong to a contract of one of the given clients.
            // The test result join only takes top-level results, those where ParentTest IS NULL.
            string sql = @"SELECT sch_polygraph.PK_Index, sch_polygraph.FK_TestSeries, sch_polygraph.FK_Employees AS SPPerson,testseries.FK_Employees AS TSPerson, testresults.PK_Index AS TestResult, poly_auths.FK_Contracts FROM sch_polygraph INNER JOIN poly_auths ON poly_auths.PK_Index=sch_polygraph.FK_PolyAuths INNER JOIN contracts ON contracts.PK_Index=poly_auths.FK_Contracts LEFT JOIN testseries ON sch_polygraph.FK_TestSeries=testseries.PK_Index LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index AND ParentTest IS NULL WHERE FirstName=@FirstName AND LastName=@LastName AND DATE(`DateTime`)>=@MinDate   AND sch_polygraph.Status<=@Status   AND contracts.FK_Clients IN " + PrimaryKey.BuildList(clients, false);
            Query query = new Query(mConnMgr, sql, "sch_polygraph");
            query.AddInputParameter("@FirstName", fname);
            query.AddInputParameter("@LastName", lname);
            query.AddInputParameter("@MinDate", DateTime.Today);
            query.AddInputParameter("@Status", ESchPolyStatus.eInUse);
            DataTable result = query.Run();
            query.Close();
            if (result.Rows.Count != 1)
                return false;

            DataRow row = result.Rows[0];
            contract = new PrimaryKey(row, "FK_Contracts", PrimaryKey.EOwner.eContract);
            // Before a test result exists, the document belongs to the scheduled polygraph;
            // afterwards it belongs to the top-level test result. In both cases a linked employee
            // takes owner1 and the exam record drops to owner2.
            if (row.IsNull("TestResult"))
            {
                owner1 = new PrimaryKey(row, "PK_Index", PrimaryKey.EOwner.eSchPolygraph);
                if (!row.IsNull("SPPerson"))
                {
                    owner2 = owner1;
                    owner1 = new PrimaryKey(row, "SPPerson", PrimaryKey.EOwner.eEmployee);
                }
            }
            else
            {
                owner1 = new PrimaryKey(row, "TestResult", PrimaryKey.EOwner.eTestResult);
                if (!row.IsNull("TSPerson"))
                {
                    owner2 = owner1;
                    owner1 = new PrimaryKey(row, "TSPerson", PrimaryKey.EOwner.eEmployee);
                }
            }
            return true;
        }
        /// <summary>
        /// Returns null without writing anything when owner1 is null. Otherwise it inserts the
        /// whole loaded PDF as one documents row and returns the key from NonQuery.Run. The Owner2
        /// columns are only added to the statement when owner2 is set.
        /// </summary>
        PrimaryKey? SaveDocument(PdfLoadedDocument pdf, DocAnalyzer.DocDefResult doc, string descr, PrimaryKey? owner1, PrimaryKey? owner2, Logger logger)
        {
            if (owner1 == null)
                return null;
            logger.Log($"Saving document {descr} for {owner1}/{owner2}");
            // get the doc (pdf) as a byte stream
            MemoryStream ms = new MemoryStream();
            // The PDF is saved to memory and the stream rewound before reading, which gives its
            // exact byte image for the FileData parameter.
            pdf.Save(ms);
            ms.Position = 0;
            byte[] jpgData = new byte[ms.Length];
            ms.Read(jpgData, 0, jpgData.Length);
            ms.Close();

            // add to the repository
            string sql = "INSERT documents SET Filename=@Filename, Descr=@Descr, FileDate=@FileDate, FileData=@FileData, FK_DocTypes=@FK_DocTypes, DocOptions=@DocOptions, Owner=@Owner, OwnerKey=@OwnerKey";
            if (owner2 != null)
                sql += ",Owner2=@Owner2, Owner2Key=@Owner2Key";
            // The stored file name comes from the form definition, so a definition named Release
            // gives Release.pdf. Descr keeps the caller's text, which the callers shown here pass
            // as the email subject.
            string doc_type_fn = doc.DocDef.Name + ".pdf";
            NonQuery nonquery = new NonQuery(mConnMgr, sql);
            nonquery.AddInputParameter("@Filename", doc_type_fn);
            nonquery.AddInputParameter("@Descr", descr);
            nonquery.AddInputParameter("@FileDate", DateTime.Now);
            nonquery.AddInputParameter("@FileData", jpgData);
            nonquery.AddInputParameter("@FK_DocTypes", new PrimaryKey(26L, PrimaryKey.EOwner.eUnknown));
            nonquery.AddInputParameter("@DocOptions", 1); //set as active by default
            nonquery.AddInputParameter("@Owner", owner1.Owner);
            nonquery.AddInputParameter("@OwnerKey", owner1);
            if (owner2 != null)
            {
                nonquery.AddInputParameter("@Owner2", owner2.Owner);
                nonquery.AddInputParameter("@Owner2Key", owner2);
            }
            // The cast selects the Run overload that yields a PrimaryKey, taken here as the new
            // document's key.
            PrimaryKey docKey = nonquery.Run((PrimaryKey)null);
            nonquery.Close();
            logger.Log($"Document saved as {docKey}");
            return docKey;
        }
        /// <summary>
        /// Performs the same insert as the PDF overload but stores the rendered email. The file
        /// name is the subject plus .eml, and the file date is the email's Date header, or the
        /// current time when that header is absent.
        /// </summary>
        PrimaryKey? SaveDocument(IMail email, PrimaryKey? owner1, PrimaryKey? owner2, Logger logger)
        {
            if (owner1 == null)
                return null;
            logger.Log($"Saving document {email.Subject} for {owner1}/{owner2}");

            // Get the file as a byte stream
            MemoryStream ms = new MemoryStream();
            email.Render(ms);
            ms.Position = 0;
            byte[] jpgData = new byte[ms.Length];
            ms.Read(jpgData, 0, jpgData.Length);
            ms.Close();

            // add to the repository
            string sql = "INSERT documents SET Filename=@Filename, Descr=@Descr, FileDate=@FileDate, FileData=@FileData, FK_DocTypes=@FK_DocTypes, DocOptions=@DocOptions, Owner=@Owner, OwnerKey=@OwnerKey";
            if (owner2 != null)
                sql += ",Owner2=@Owner2, Owner2Key=@Owner2Key";
            NonQuery nonquery = new NonQuery(mConnMgr, sql);
            nonquery.AddInputParameter("@Filename", email.Subject + ".eml");
            nonquery.AddInputParameter("@Descr", email.Subject);
            nonquery.AddInputParameter("@FileDate", email.Date ?? DateTime.Now);
            nonquery.AddInputParameter("@FileData", jpgData);
            nonquery.AddInputParameter("@FK_DocTypes", new PrimaryKey(26L, PrimaryKey.EOwner.eUnknown));  //Free Form
            nonquery.AddInputParameter("@DocOptions", 1); //set as active by default
            nonquery.AddInputParameter("@Owner", owner1.Owner);
            nonquery.AddInputParameter("@OwnerKey", owner1);
            if (owner2 != null)
            {
                nonquery.AddInputParameter("@Owner2", owner2.Owner);
                nonquery.AddInputParameter("@Owner2Key", owner2);
            }
            PrimaryKey docKey = nonquery.Run((PrimaryKey)null);
            nonquery.Close();
            logger.Log($"Document saved as {docKey}");
            return docKey;
        }
        /// <summary>
        /// Stores the PDF under an owner key with index 0 and type eUnknown, so SaveDocument's null
        /// check passes. It then creates a member of kUnassignedDocGroup and writes its fields: the
        /// saved document key, a summary text, a timestamp, a note, the client list, the PDF title
        /// and the names. It returns null if either the save or the group member creation fails,
        /// otherwise the document key.
        /// </summary>
        PrimaryKey? AddDocumentToUnassignedGroup(PdfLoadedDocument pdf, DocAnalyzer.DocDefResult doc, string descr, string fname, string lname, string[] doctexts, Logger logger)
        {
            logger.Log("Adding unassigned document " + descr);
            // save the document
            PrimaryKey owner1 = new PrimaryKey(0L, PrimaryKey.EOwner.eUnknown);
            PrimaryKey? dockey = SaveDocument(pdf, doc, descr, owner1, null, logger);
            if (dockey == null)
                return null;

            // create a new group instance
            PrimaryKey? key = Groups.AddGroupMem(mConnMgr, kUnassignedDocGroup, (PrimaryKey)null);
            if (key == null)
            {
                logger.Error("Could not add group member");
                return null;
            }
            logger.Log($"Document added to group {kUnassignedDocGroup} as {key}");
            // create a text for key info
            string txt = "";
            // Page text is collected only when both page bounds fall inside the analysed text
            // array. For example, FirstPage 1, LastPage 2 and four texts concatenate texts 1 and
            // 2.
            if (doc.FirstPage >= 0 && doc.LastPage >= 0 && doc.FirstPage < doctexts.Length && doc.LastPage < doctexts.Length)
            {
                for (int i = doc.FirstPage; i <= doc.LastPage && i <= doctexts.Length; i++)
                {
                    txt += doctexts[i];
                }
            }
            List<(string, string, DateTime)> dates = GetDates(doc, logger);
            string dateinfo = "";
            bool first = true;
            // Each date becomes first|last|shortdate and the entries are comma-joined, so two
            // dates give two triples separated by one comma. The first flag prevents a leading
            // comma.
            foreach ((string first_name, string last_name, DateTime date) in dates)
            {
                if (first)
                    first = false;
                else
                    dateinfo += ",";
                dateinfo += $"{first_name}|{last_name}|{date.ToShortDateString()}";
            }
            // Replaces the collected page text with a single string holding the page range, fringe
            // keys, applicable keys, dates and that base text, so the whole analysis sits in one
            // text field.
            txt = $"FirstPage: {doc.FirstPage}; LastPage: {doc.LastPage}; FringeKeys: {PrimaryKey.BuildList(doc.DocDef.FringeKeys, false)}; AppliesTo: {PrimaryKey.BuildList(doc.DocDef.ApplicableTo, true)}; Dates: {dateinfo}; BaseText: {txt}";

            // save the info
            string sql = "INSERT empgroupmemfields SET TextValue=@TextValue, KeyValue=@KeyValue,FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields";
            // One NonQuery is reused for every field insert. After each Reset, the insert re-adds
            // all of its parameters, and Close runs once after the last insert.
            NonQuery nonquery = new NonQuery(mConnMgr, sql);
            nonquery.AddInputParameter("@FK_EmpGroupMems", key);
            nonquery.AddInputParameter("@FK_EmpGroupFields", kUnassignedDocField);
            nonquery.AddInputParameter("@TextValue", doc.DocDef.Name + ".pdf");
            nonquery.AddInputParameter("@KeyValue", dockey);
            nonquery.Run();
            sql = "INSERT empgroupmemfields SET TextValue=@TextValue,FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields";
            nonquery.Reset(sql);
            nonquery.AddInputParameter("@FK_EmpGroupMems", key);
            nonquery.AddInputParameter("@FK_EmpGroupFields", kUnassignedDocTextField);
            nonquery.AddInputParameter("@TextValue", txt);
            nonquery.Run();
            sql = "INSERT empgroupmemfields SET DateTimeValue=@DateTimeValue,FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields";
            nonquery.Reset(sql);
            nonquery.AddInputParameter("@FK_EmpGroupMems", key);
            nonquery.AddInputParameter("@FK_EmpGroupFields", 3863);
            nonquery.AddInputParameter("@DateTimeValue", DateTime.Now);
            nonquery.Run();
            sql = "INSERT empgroupmemfields SET TextValue=@TextValue,FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields";
            nonquery.Reset(sql);
            nonquery.AddInputParameter("@FK_EmpGroupMems", key);
            nonquery.AddInputParameter("@FK_EmpGroupFields", 3837);
            nonquery.AddInputParameter("@TextValue", "Added by AES");
            nonquery.Run();
            // The client field holds only the client keys from ApplicableTo, filtered the same way
            // as in GetDocumentOwners, so the entry records which clients could own the document.
            List<PrimaryKey> clients = new List<PrimaryKey>();
            foreach (PrimaryKey k in doc.DocDef.ApplicableTo)
            {
                if (k.Owner == PrimaryKey.EOwner.eClient)
                    clients.Add(k);
            }
            sql = "INSERT empgroupmemfields SET TextValue=@TextValue,FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields";
            nonquery.Reset(sql);
            nonquery.AddInputParameter("@FK_EmpGroupMems", key);
            nonquery.AddInputParameter("@FK_EmpGroupFields", kUnassignedDocClientField);
            nonquery.AddInputParameter("@TextValue", PrimaryKey.BuildList(clients, false));
            nonquery.Run();
            sql = "INSERT empgroupmemfields SET TextValue=@TextValue,FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields";
            nonquery.Reset(sql);
            nonquery.AddInputParameter("@FK_EmpGroupMems", key);
            nonquery.AddInputParameter("@FK_EmpGroupFields", 3839);
            nonquery.AddInputParameter("@TextValue", "");
            nonquery.Run();
            sql = "INSERT empgroupmemfields SET TextValue=@TextValue,FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields";
            nonquery.Reset(sql);
            nonquery.AddInputParameter("@FK_EmpGroupMems", key);
            nonquery.AddInputParameter("@FK_EmpGroupFields", 3859);
            nonquery.AddInputParameter("@TextValue", pdf.DocumentInformation.Title);
            nonquery.Run();
            sql = "INSERT empgroupmemfields SET TextValue=@TextValue,FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields";
            nonquery.Reset(sql);
            nonquery.AddInputParameter("@FK_EmpGroupMems", key);
            nonquery.AddInputParameter("@FK_EmpGroupFields", kUnassignedDocFNameField);
            nonquery.AddInputParameter("@TextValue", fname);
            nonquery.Run();
            sql = "INSERT empgroupmemfields SET TextValue=@TextValue,FK_EmpGroupMems=@FK_EmpGroupMems, FK_EmpGroupFields=@FK_EmpGroupFields";
            nonquery.Reset(sql);
            nonquery.AddInputParameter("@FK_EmpGroupMems", key);
            nonquery.AddInputParameter("@FK_EmpGroupFields", kUnassignedDocLNameField);
            nonquery.AddInputParameter("@TextValue", lname);
            nonquery.Run();
            nonquery.Close();
            return dockey;
        }

        /// <summary>
        /// Reads every kUnassignedDocField row, where KeyValue is the saved document and
        /// FK_EmpGroupMems is the group entry, and processes each one. A failure on one entry is
        /// logged and the loop moves on, while a failure of the query itself is caught by the outer
        /// handler. The logger section and UI task are closed on both paths.
        /// </summary>
        void ProcessUnassignedDocuments(IUserInterface ui, Logger logger)
        {
            ui.StartTask("Processing unassigned documents", false);
            logger.StartSection();
            logger.Log("Processing unassigned documents");
            try 
            {
                // The inner join to empgroupmems limits results to fields whose group member row
                // still exists.
                string sql = "SELECT KeyValue, FK_EmpGroupMems FROM empgroupmemfields INNER JOIN empgroupmems ON empgroupmemfields.FK_EmpGroupMems=empgroupmems.PK_Index WHERE FK_EmpGroupFields=@Field";
                Query query = new Query(mConnMgr, sql, "empgroupfields");
                query.AddInputParameter("@Field", ActionProcessor.kUnassignedDocField);
                DataTable results = query.Run();
                query.Close();
                logger.Log($"Processing {results.Rows.Count} unassigned documents");
                foreach (DataRow row in results.Rows)
                {
                    PrimaryKey docKey = new PrimaryKey(row, "KeyValue", PrimaryKey.EOwner.eUnknown);
                    PrimaryKey groupMem = new PrimaryKey(row, "FK_EmpGroupMems", PrimaryKey.EOwner.eUnknown);
                    try
                    {
                        ProcessUnassignedDocument(docKey, groupMem, logger);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, $"Failed ProcessUnassignedDocuments() dockey: {docKey}  groupmem: {groupMem}");
                        continue;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed ProcessUnassignedDocuments()");
            }
            logger.StopSection();
            ui.StopTask();
        }
        #endregion
    }
}
