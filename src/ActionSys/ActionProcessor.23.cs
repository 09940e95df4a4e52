/*
 * Handles three server jobs. It places documents parked as unassigned group members onto their
 * owners, turns mail files into loaded PDF documents, and imports replies sent to the PPT mailbox
 * as new PPT messages. For unassigned documents, the stored field rows are parsed into names,
 * clients, page range, fringe keys and dates; GetDocumentOwners decides the owners; and SaveFringe
 * and SaveDates then write rows for the test-series or polygraph owner that CalcFringeOwner picks.
 * Mail flows CheckPPTEmails → HandlePPTEmail → ProcessPPTEmail, which copies the original
 * message's recipients, adds recipients for the sender and leftover To/Cc addresses, stores
 * attachments inside one transaction, and then raises an event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.Web;
using Limilabs.Client.IMAP;
using Limilabs.Client.SMTP;
using Limilabs.Mail;
using Limilabs.Mail.Headers;
using Limilabs.Mail.MIME;
using MsgReader.Outlook;
using Syncfusion.HtmlConverter;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;

using HQ.App;
using static HQ.DocumentSup.DocAnalyzer;
using static HQ.ActionSys.ActionSys;



namespace HQ.ActionSys
{
    /// <summary>
    /// ActionProcessor is used to process HQ server actions like importing messages, checking calendars, etc.
    /// </summary>
    public partial class ActionProcessor : IDisposable
    {
        /// <summary>
        /// Rebuilds the parked document's data from its group member's field rows. If no owner can
        /// be resolved, it only deletes stale documents. Otherwise it sets the document owners,
        /// writes fringe and date rows, and removes the group member so the document is not picked
        /// up again.
        /// </summary>
        private void ProcessUnassignedDocument(PrimaryKey dockey, PrimaryKey groupmemkey, Logger logger)
        {
            // Each row is one field value, and FK_EmpGroupFields says which field it is. The loop
            // below dispatches on that key, and rows for unknown fields are ignored.
            string sql = "SELECT PK_Index, TextValue, DateTimeValue, FK_EmpGroupFields FROM empgroupmemfields WHERE FK_EmpGroupMems=@FK_EmpGroupMems";
            Query q = new Query(mConnMgr, sql, "empgroupfields");
            q.AddInputParameter("@FK_EmpGroupMems", groupmemkey);
            DataTable dt = q.Run();
            q.Close();

            string fname = "";
            string lname = "";
            string docname = "";
            List<PrimaryKey> clients = new List<PrimaryKey>();
            List<PrimaryKey>   fringeKeys = new List<PrimaryKey>();
            List<PrimaryKey> appliesTo = new List<PrimaryKey>();
            int firstPage = 0;
            int lastPage = 0;
            // Starts as an empty list and is only ever added to here, so later null checks never
            // see null from this method.
            List<(string usage, string descr, DateTime date)>? dates = new();
            DateTime? docDate = null;
            foreach (DataRow dr in dt.Rows)
            {
                PrimaryKey fieldKey = new PrimaryKey(dr, "FK_EmpGroupFields");
                if (fieldKey == kUnassignedDocFNameField)
                {
                    fname = dr["TextValue"].ToString();
                }
                else if ( fieldKey == kUnassignedDocLNameField)
                {
                    lname = dr["TextValue"].ToString();
                }
                else if (fieldKey == kUnassignedDocField)
                {
                    docname = dr["TextValue"].ToString();
                }
                else if (fieldKey == kUnassignedDocDateAddedField)
                {
                    // The cast reads DateTimeValue directly, so this field's row must carry a real
                    // date and not DBNull.
                    docDate = (DateTime)dr["DateTimeValue"];
                }
                else if (fieldKey == kUnassignedDocClientField)
                {
                    string clientTxt = dr["TextValue"].ToString();
                    // The client field holds a bracketed, comma-separated key list. For example
                    // "[12, 34]" becomes "12, 34", and after splitting and trimming it yields keys
                    // 12 and 34. int.Parse throws on any non-numeric entry.
                    clientTxt= clientTxt.Substring(1, clientTxt.Length - 2); // remove the brackets
                    foreach (string ClVal in clientTxt.Split(','))
                    {
                        clients.Add(new PrimaryKey(int.Parse(ClVal.Trim())));
                    }
                }
                else if (fieldKey == kUnassignedDocTextField)
                {
                    // Splits into at most six "name:value" parts; a sixth part keeps any remaining
                    // ';' characters. For example "FirstPage:2;LastPage:5" gives two parts.
                    List<string> parts = dr["TextValue"].ToString().Split(new char[] {';'}, 6).ToList();
                    foreach (string part in parts)
                    {
                            // Splits at the first colon only, so values such as date texts may
                            // themselves contain colons.
                            string[] ctlValue = part.Split( new char[] { ':' },2);
                            string ctl = ctlValue[0].Trim();
                            string val = ctlValue[1].Trim();
                            if ( ctl == "FirstPage")
                            {
                                // TryParse writes 0 on failure, so an unreadable page number
                                // becomes page 0.
                                int.TryParse(val, out firstPage);
                            }
                            else if (ctl == "LastPage")
                            {
                                int.TryParse(val, out lastPage);
                            }
                            else if (ctl == "FringeKeys")
                            {
                                // A later FringeKeys part replaces, not merges, an earlier list.
                                fringeKeys = PrimaryKey.BuildKeyList(val);
                            }
                            else if (ctl == "AppliesTo")
                            {
                                appliesTo = PrimaryKey.BuildKeyList(val);
                            }
                            else if (ctl == "BaseText")
                            {
                                // Do nothing
                            }
                            else if (ctl == "Dates")
                            {
                                // Dates is a comma-separated list of "usage|description|date"
                                // triples. Empty entries and entries that do not split into
                                // exactly three pieces are skipped. DateTime.Parse uses the
                                // current culture and throws on text it cannot read.
                                foreach (string datePair in val.Split(','))
                                {
                                    if (!string.IsNullOrEmpty(datePair))
                                    {
                                        string[] dateParts = datePair.Split('|');
                                        if (dateParts.Length == 3)
                                        {
                                            dates.Add((dateParts[0], dateParts[1], DateTime.Parse(dateParts[2])));
                                        }
                                    }
                                }
                            }
                    }
                }
            }
            // Without both names and at least one client nothing can be matched, so the group
            // member is left untouched for a later pass.
            if (string.IsNullOrEmpty(fname) || string.IsNullOrEmpty(lname) || clients.Count == 0)
            {
                return;
            }
            // Only the boolean result and the out values of GetDocumentOwners are relied on here.
            // owner2 and examContract may come back null.
            if ( !GetDocumentOwners( clients, out PrimaryKey owner1, out PrimaryKey? owner2, fname, lname, out PrimaryKey? examContract))
            {
                // Unmatched documents are deleted only when they have a date-added more than four
                // months before now. For example, one added five months ago qualifies, while one
                // added three months ago, or with no date-added field, is kept.
                if ( docDate != null && docDate < DateTime.UtcNow.AddMonths(-4) )
                {
                    if ( dates != null )
                    {
                        foreach (var date in dates)
                        {
                            // Any extracted date at or after the current UTC time keeps the
                            // document, even when it is old.
                            if ( date.date >= DateTime.UtcNow )
                            {
                                return; // Date in the future, don't delete the document
                            }
                        }
                    }
                    logger.Log($"Deleting unassigned document {dockey}:{docname} for {fname} {lname}");
                    // The document row goes first, then its group member. The same NonQuery is
                    // reused through Reset for the second statement.
                    string sql3 = "DELETE FROM documents WHERE PK_Index=@PK_Index";
                    NonQuery nq3 = new NonQuery(mConnMgr, sql3);
                    nq3.AddInputParameter("@PK_Index", dockey);
                    nq3.Run();
                    string sql4 = "DELETE FROM empgroupmems WHERE PK_Index=@PK_Index";
                    nq3.Reset(sql4);
                    nq3.AddInputParameter("@PK_Index", groupmemkey);
                    nq3.Run();
                    nq3.Close();
                }
                return;
            }
            logger.Log($"Assigning unassigned document {dockey}:{docname} to {owner1}/{owner2}/{fname}/{lname}");
            // owner2 may be null, in which case owner2?.Owner also passes null and both Owner2
            // columns are written as null.
            string sql2 = "UPDATE documents SET Owner=@Owner, OwnerKey=@OwnerKey, Owner2=@Owner2, Owner2Key=@Owner2Key WHERE PK_Index=@PK_Index";
            NonQuery nq2 = new NonQuery(mConnMgr, sql2);
            nq2.AddInputParameter("@Owner", owner1.Owner);
            nq2.AddInputParameter("@OwnerKey", owner1);
            nq2.AddInputParameter("@Owner2", owner2?.Owner);
            nq2.AddInputParameter("@Owner2Key", owner2);
            nq2.AddInputParameter("@PK_Index", dockey);
            nq2.Run();
            // SaveFringe's result is not checked, so the group member below is deleted whether or
            // not a fringe owner was found.
            SaveFringe(dockey, docname,fringeKeys, appliesTo, firstPage, lastPage, owner1, owner2, examContract, logger);
            SaveDates( dates, owner1, owner2, logger);

            // Deleting the group member is what marks the document as assigned; it runs last,
            // after owners, fringe and dates are written.
            string sql1 = "DELETE FROM empgroupmems WHERE PK_Index=@PK_Index";
            nq2.Reset(sql1);
            nq2.AddInputParameter("@PK_Index", groupmemkey);
            nq2.Run();
            nq2.Close();
        }

        /// <summary>
        /// Keeps only analysis results whose node is a DocSearchDate. Each becomes a tuple of the
        /// node's DateCode as usage, its element name as description, and the found date value.
        /// </summary>
        private List<(string usage, string descr, DateTime date)> GetDates(DocDefResult doc, Logger logger)
        {
            List<(string usage, string descr, DateTime date)> updates = new();
            foreach (DocResult result in doc.Results)
            {
                if (result.Node is DocSearchDate dsd)
                {
                    updates.Add((dsd.DateCode, result.Node.ElementName, result.DateValue));
                }
            }
            return updates;
        }

        /// <summary>
        /// Overload for freshly analysed documents: extracts the date tuples and hands them to the
        /// list-based SaveDates.
        /// </summary>
        private void SaveDates( DocDefResult doc, PrimaryKey owner1, PrimaryKey? owner2, Logger logger )
        {
            List<(string usage, string descr, DateTime date)>? updates = GetDates(doc, logger);
            SaveDates(updates, owner1, owner2, logger);
        }

        /// <summary>
        /// Upserts each date for the single owner chosen by CalcFringeOwner. A date already stored
        /// under the same usage code gets its CurrentDate replaced; otherwise a built-in date is
        /// added with the description used for both text arguments. With no test-series or
        /// polygraph owner nothing is saved.
        /// </summary>
        private void SaveDates( List< (string usage, string descr, DateTime date) >? dates, PrimaryKey owner1, PrimaryKey? owner2, Logger logger)
        {
            PrimaryKey? theOwner = CalcFringeOwner(owner1, owner2);
            if ( theOwner == null)
            {
                logger.Debug($"SaveDates - no owner found");
                return;
            }
            foreach (var date in dates)
            {
                DatesSupport.CDateInfo? cdi = DatesSupport.GetDate(mConnMgr, theOwner.Owner, theOwner, date.usage);
                if (cdi != null)
                {
                    cdi.CurrentDate = date.date;
                    DatesSupport.UpdateDate(mConnMgr, cdi);
                }
                else
                {
                    DatesSupport.AddDate(mConnMgr, date.date, theOwner.Owner, theOwner, date.descr, date.descr, DatesSupport.EFlags.eBuiltIn, date.usage);
                }
            }
        }

        /// <summary>
        /// An analysed document whose definition lists no fringe keys counts as success with
        /// nothing written. Otherwise the stored file name is the definition name plus ".pdf", and
        /// the work is passed to the list-based SaveFringe.
        /// </summary>
        private bool SaveFringe(PrimaryKey dockey, DocDefResult doc, PrimaryKey owner1, PrimaryKey? owner2, PrimaryKey? examContract, Logger logger)
        {
            if ( doc.DocDef.FringeKeys.Count == 0)
            {
                return true;
            }
            string fn = doc.DocDef.Name + ".pdf";
            return SaveFringe(dockey, fn, doc.DocDef.FringeKeys, doc.DocDef.ApplicableTo, doc.FirstPage, doc.LastPage, owner1, owner2, examContract, logger);
        }

        /// <summary>
        /// Picks the owner that fringe and dates attach to. Test series wins over polygraph, and
        /// owner1 is checked before owner2 within each kind. For example, owner1 polygraph and
        /// owner2 test series returns owner2; a client plus a contract returns null.
        /// </summary>
        private PrimaryKey? CalcFringeOwner(PrimaryKey owner1, PrimaryKey? owner2)
        {
            if (owner1.Owner == PrimaryKey.EOwner.eTestSeries)
            {
                return owner1;
            }
            else if (owner2 != null)
            {
                if (owner2.Owner == PrimaryKey.EOwner.eTestSeries)
                {
                    return owner2;
                }
            }

            if (owner1.Owner == PrimaryKey.EOwner.eSchPolygraph)
            {
                return owner1;
            }
            else if (owner2 != null)
            {
                if (owner2.Owner == PrimaryKey.EOwner.eSchPolygraph)
                {
                    return owner2;
                }
            }
            return null;
        }
        /// <summary>
        /// Adds file-type fringe items for the chosen owner, one per requested fringe type that has
        /// no item yet and whose client, contract or poly-auth link matches appliesTo. Returns
        /// false only when no owner qualifies; matching nothing still returns true.
        /// </summary>
        private bool SaveFringe(PrimaryKey dockey, string fn, List<PrimaryKey> fringeKeys, List<PrimaryKey> appliesTo, int firstPage, int lastPage, PrimaryKey owner1, PrimaryKey? owner2, PrimaryKey? examContract, Logger logger)
        {
            PrimaryKey? theOwner = CalcFringeOwner(owner1, owner2);
            if (theOwner == null)
            {
                logger.Debug($"SaveFringe - no fringe owner found");
                return false;
            }
            // Only these two literal column names can be concatenated into the SQL, so the owner
            // key is matched against the column of its own kind.
            string ownerField = theOwner.Owner == PrimaryKey.EOwner.eSchPolygraph ? "FK_SchPolygraph" : "FK_TestResults";
            // The owner condition sits in the LEFT JOIN's ON clause, not in WHERE. Every requested
            // type therefore comes back once, with CurFringeKey null when this owner has no item
            // of that type.
            string sql = "SELECT testfringetypes.PK_Index, FK_Clients, FK_Contracts, FK_PolyAuths,DocLinkedDateUsageCode, DocLinkedDateDescr, DocLinkedDateName,testfringe.PK_Index AS CurFringeKey"
                       + " FROM testfringetypes LEFT JOIN testfringe ON FK_TestFringeTypes=testfringetypes.PK_Index "
                       + " AND " + ownerField + "=@BaseKey"
                       + " WHERE testfringetypes.Type=@FileType AND testfringetypes.PK_Index IN "
                       + PrimaryKey.BuildList(fringeKeys, false);
            Query q = new(mConnMgr, sql, "testfringetypes");
            q.AddInputParameter("@BaseKey", theOwner);
            q.AddInputParameter("@FileType", Tests.EFringeTypes.eFile);

            DataTable dt = q.Run();
            q.Close();

            foreach (DataRow dr in dt.Rows)
            {
                // Add is missing and no existing fringe item is there
                if (dr.IsNull("CurFringeKey"))
                {
                    PrimaryKey fringeKey = new PrimaryKey(dr);
                    PrimaryKey? fkClient = dr.IsNull("FK_Clients") ? null : new PrimaryKey(dr, "FK_Clients", PrimaryKey.EOwner.eClient);
                    PrimaryKey? fkContract = dr.IsNull("FK_Contracts") ? null : new PrimaryKey(dr, "FK_Contracts", PrimaryKey.EOwner.eContract);
                    PrimaryKey? fkPolyAuth = dr.IsNull("FK_PolyAuths") ? null : new PrimaryKey(dr, "FK_PolyAuths", PrimaryKey.EOwner.ePolyAuth);
                    bool add = false;
                    // A type is added when any appliesTo entry matches it. Client and poly-auth
                    // entries must equal the type's own link. A contract entry must equal both the
                    // type's contract and examContract; for example, contract 7 on the type and in
                    // appliesTo is only added if examContract is also 7.
                    foreach (PrimaryKey appl in appliesTo)
                    {
                        if (appl.Owner == PrimaryKey.EOwner.eClient && appl == fkClient)
                        {
                            add = true;
                            break;
                        }
                        else if (appl.Owner == PrimaryKey.EOwner.eContract && appl == fkContract && appl == examContract)
                        {
                            add = true;
                            break;
                        }
                        else if (appl.Owner == PrimaryKey.EOwner.ePolyAuth && appl == fkPolyAuth)
                        {
                            add = true;
                            break;
                        }
                    }

                    if (add)
                    {
                        // One insert per qualifying type, recording the document, file name,
                        // owner, type and page range.
                        sql = "INSERT testfringe SET FK_Documents=@FK_Documents, TextValue=@TextValue,"
                            + ownerField + "=@BaseKey, FK_TestFringeTypes=@FK_TestFringeTypes,DocFirstPage=@DocFirstPage, DocLastPage=@DocLastPage";
                        NonQuery nq = new NonQuery(mConnMgr, sql);
                        nq.AddInputParameter("@FK_Documents", dockey);
                        nq.AddInputParameter("@TextValue", fn);
                        nq.AddInputParameter("@BaseKey", theOwner);
                        nq.AddInputParameter("@DocFirstPage", firstPage);
                        nq.AddInputParameter("@DocLastPage", lastPage);
                        nq.AddInputParameter("@FK_TestFringeTypes", fringeKey);
                        nq.AddInputParameter("@Value", 0);
                        nq.Run();

                        nq.Close();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Parses an EML file giving a list of PdfLoadedDocument in the list.
        /// </summary>
        private List<PdfLoadedDocument> LoadEML(string filename, string? subject)
        {
            // Uses the Blink engine with Letter pages, and sets the viewport width to the page
            // width so HTML lays out at printed width. The Blink binaries are expected under
            // runtimes\win-x64\native in the current directory.
            HtmlToPdfConverter htmlConverter = new HtmlToPdfConverter(Syncfusion.HtmlConverter.HtmlRenderingEngine.Blink);
            BlinkConverterSettings blinkConverterSettings = new BlinkConverterSettings();
            blinkConverterSettings.PdfPageSize = Syncfusion.Pdf.PdfPageSize.Letter;
            blinkConverterSettings.ViewPortSize = new Size((int)blinkConverterSettings.PdfPageSize.Width, blinkConverterSettings.ViewPortSize.Height);

            blinkConverterSettings.BlinkPath = Path.Combine(Environment.CurrentDirectory, "runtimes\\win-x64\\native");

            htmlConverter.ConverterSettings = blinkConverterSettings;

            List<PdfLoadedDocument> pdfs = new List<PdfLoadedDocument>();
            // Depth starts at 0. The returned PDFs are open documents that the caller becomes
            // responsible for.
            LoadEML(filename, subject, pdfs, blinkConverterSettings, htmlConverter, 0);
            return pdfs;
        }
        /// <summary>
        /// Extracts one message into a temporary folder and collects its content as PDFs. PDF
        /// attachments are loaded as-is, nested .eml/.msg files are recursed into, and HTML bodies
        /// are rendered through the shared converter. The folder is removed at the end.
        /// </summary>
        private void LoadEML(string filename, string? subject, List<PdfLoadedDocument> pdfs, BlinkConverterSettings settings, HtmlToPdfConverter hp, int recur)
        {
            MsgReader.Reader msg = new MsgReader.Reader();

            // The recursion depth is part of the folder name (msg0, msg1, …), so a nested message
            // does not extract into the folder its parent is still walking.
            string txtExPath = Path.Combine(settings.TempPath, "msg" + recur.ToString());
            DirectoryInfo di = new DirectoryInfo(txtExPath);
            if (!di.Exists)
            {
                di.Create();
            }
            string[] files = msg.ExtractToFolder(filename, txtExPath);
            foreach (string file in files)
            {
                FileInfo fi = new FileInfo(file);
                // Zero-length extracted files are skipped before any loader sees them.
                if (fi.Length == 0)
                {
                    continue;
                }

                string extension = Path.GetExtension(file);
                // The extension check is an exact, case-sensitive string comparison.
                if (extension == ".pdf")
                {
                    PdfLoadedDocument pdf = new PdfLoadedDocument(file);
                    if ( string.IsNullOrEmpty(pdf.DocumentInformation.Title))
                    {
                        pdf.DocumentInformation.Title = Path.GetFileName(file);
                    }  
                    pdfs.Add(pdf);
                }
                else if (extension == ".eml" || extension == ".msg")
                {
                    // subject is passed by value, so a nested call clearing its copy does not
                    // affect this level's copy.
                    LoadEML(file, subject, pdfs, settings, hp, recur + 1);
                }
                else if (extension == ".html" || extension == ".htm")
                {
                    StreamReader sr = new StreamReader(file);
                    string html = sr.ReadToEnd();
                    sr.Close();
                    // The extraction folder is given as the base URL so relative references in the
                    // HTML, such as extracted inline images, can resolve.
                    PdfDocument pdf1 = hp.Convert(html, "file://" + txtExPath);
                    MemoryStream strm = new MemoryStream();
                    pdf1.Save(strm);
                    strm.Position = 0;
                    PdfLoadedDocument pdf = new PdfLoadedDocument(strm);
                    // The memory stream is tied to the loaded document so it is disposed when the
                    // document is closed.
                    pdf.DisposeOnClose(strm);
                    // Only the first HTML body rendered at this level takes the subject as its
                    // title; clearing subject makes later ones fall back to their file name.
                    pdf.DocumentInformation.Title = subject ?? Path.GetFileName(file);
                    subject = null;

                    pdfs.Add(pdf);
                }
            }
            // Removes the extraction folder and everything in it once every file has been handled.
            di.Delete(true);
            return;
        }

        /// <summary>
        /// Synchronous entry point. It reads mailbox settings with fallbacks, wraps the run in a UI
        /// task and a log section, and blocks on the async import. Any exception is logged and
        /// swallowed, so the section and task are always closed.
        /// </summary>
        private void CheckPPTEmails(IUserInterface ui, Logger logger)
        {
            string smtpServer = mConnMgr.GetServerValue("MAIL_SMTPServer", "mail.firm.example");
            string emailAddr = mConnMgr.GetServerValue("MAIL_PPTUsername", "ppt@firm.example");
            string password = mConnMgr.GetServerValue("MAIL_PPTPassword", "YOUR_PPT_PASSWORD");

            ui.StartTask("Checking PPT emails");
            logger.StartSection();
            logger.Log("Checking PPT emails");
            try
            {
                CheckPPTEmails(smtpServer, emailAddr, password, ui, logger).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed CheckPPTEmails()");
            }
            logger.StopSection();
            ui.StopTask();
        }

        /// <summary>
        /// Logs in over IMAP, searches the inbox for messages flagged New, then downloads, parses
        /// and handles each one in turn. Progress is reported before each message, so with four
        /// messages the values are 0, 0.25, 0.5 and 0.75.
        /// </summary>
        private async Task CheckPPTEmails(string server, string emailAddr, string password, IUserInterface ui, Logger logger)
        {
            logger.Debug("Searching for new emails");

            using (Imap imap = new Imap())
            {
                ICriterion uidcriteria = Expression.HasFlag(Flag.New);

                imap.Connect(server);
                imap.Login(emailAddr, password);
                imap.SelectInbox();

                var uids = imap.Search(uidcriteria);
                int count = 0;
                foreach (long uid in uids)
                {
                    ui.UpdateTask((double)count / (double)uids.Count);
                    count++;
                    byte[] eml = imap.GetMessageByUID(uid);
                    IMail email = new MailBuilder().CreateFromEml(eml);
                    await HandlePPTEmail(email, logger);
                }
            }
        }

        /// <summary>
        /// Looks for a "MessageID: [digits]" tag, which links a reply to the message it answers.
        /// Only the first tag found is used; mail without a tag is ignored.
        /// </summary>
        private async Task HandlePPTEmail(IMail email, Logger logger)
        {
            // look for message id in body only one allowed at most
            var messageBody = email.GetBodyAsText();

            Regex regIDs = new Regex(@"MessageID*\s*:\s*\[\s*(?<id>[0-9a-fA-F]+)\s*\]");
            for (Match m = regIDs.Match(messageBody); m.Success; m = m.NextMatch())
            {
                foreach (System.Text.RegularExpressions.Group g in m.Groups)
                {
                    if (!g.Success || g.Name != "id")
                        continue;
                    // The captured text is parsed with int.Parse, which reads it as a decimal
                    // number.
                    PrimaryKey pkey = new PrimaryKey(int.Parse(g.Captures[0].Value));
                    int replyOffset;
                    // Walks back from the tag to the start of its line, then cuts the body there.
                    // The tag line and everything after it, such as the quoted original, are
                    // dropped: "Thanks\n> MessageID: [42]" becomes "Thanks". A tag on the first
                    // line leaves an empty text.
                    for (replyOffset = g.Index - 1; replyOffset > 0 && messageBody[replyOffset] != '\n'; replyOffset--)
                    { }
                    messageBody = messageBody.Substring(0, replyOffset);
                    await ProcessPPTEmail(pkey, messageBody, email, logger);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the first To/Cc entry that contains a mailbox with exactly this address and
        /// reports whether one was found. It returns right after the removal, so the list is never
        /// enumerated after being changed.
        /// </summary>
        private bool RemoveAddress(List<MailAddress> tos, string addr)
        {
            foreach (MailAddress mto in tos)
            {
                foreach (MailBox mbox in mto.GetMailboxes())
                {
                    if (mbox.Address == addr)
                    {
                        tos.Remove(mto);
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Stores a reply as a new PPT message. The incoming msgkey names the original message,
        /// whose recipients are copied; after the insert, msgkey names the new message. All writes
        /// between BEGIN and COMMIT go through the one NonQuery. An exception before COMMIT
        /// propagates to the CheckPPTEmails wrapper.
        /// </summary>
        private async Task ProcessPPTEmail(PrimaryKey msgkey, string text, IMail email, Logger logger)
        {
            // The recipient list doesn't include the sender so make a list of suggested recipients, from the to and cc lists for addition to the sql insert statement
            string sql = "SELECT ppt_recips.*, ppt_folders.FolderType FROM ppt_recips LEFT JOIN ppt_folders ON ppt_recips.FK_Folder=ppt_folders.PK_Index WHERE FK_PPTMessages=@FK_PPTMessages";

            Query q = new Query(mConnMgr, sql, "ppt_recips");
            q.AddInputParameter("@FK_PPTMessages", msgkey);
            // Recipients of the original are read before the transaction starts.
            DataTable recips = await q.RunAsync();


            sql = "BEGIN";
            NonQuery nq = new NonQuery(mConnMgr, sql);
            nq.Exec();

            System.Net.Mail.MailPriority msgPriority = System.Net.Mail.MailPriority.Normal;
            GenericPriority emailPriority = email.GetGenericPriority();
            // Any priority other than these three leaves the Normal default.
            switch (emailPriority)
            {
                case GenericPriority.Low:
                    msgPriority = System.Net.Mail.MailPriority.Low; break;
                case GenericPriority.Normal:
                    msgPriority = System.Net.Mail.MailPriority.Normal; break;
                case GenericPriority.High: msgPriority = System.Net.Mail.MailPriority.High; break;
            }

            sql = "INSERT ppt_messages SET DateSent=@DateSent, Priority=@Priority,Subject=@Subject, MessageText=@MessageText, OriginalMessage=@OriginalMessage";
            nq.Reset(sql);

            nq.AddInputParameter("@DateSent", DateTime.UtcNow);
            nq.AddInputParameter("@Priority", msgPriority);
            nq.AddInputParameter("@Subject", email.Subject);
            nq.AddInputParameter("@MessageText", text);
            nq.AddInputParameter("@OriginalMessage", msgkey);
            // Passing a null key makes RunAsync return the inserted row's key, which replaces
            // msgkey. OriginalMessage keeps the link back to the message being answered.
            msgkey = await nq.RunAsync((PrimaryKey)null);

            PrimaryKey? fromkey = null;
            // A working copy of To/Cc, so removals below never alter the parsed email.
            List<MailAddress> tos = new List<MailAddress>(email.To);

            if ( email.Cc != null && email.Cc.Count > 0)
            {
                tos.AddRange(email.Cc);
            }
            // Remove firm entries from the to list since they are redundant with the recipient list created above.
            RemoveAddress(tos, "ppt@firm.example");
            foreach (DataRow r in recips.Rows)
            {
                // Every original recipient is copied onto the new message, whether or not they
                // appear in the new mail's headers.
                PrimaryKey rkey = CreateRecipient(nq, msgkey, r, EAccountOptions.ForwardMessages);

                // The tuples from GetEmails are compared by Item2 as addresses; those addresses
                // are struck from the leftover To/Cc list.
                var emails = await GetEmails(new PrimaryKey(r, "FK_Person"), (PrimaryKey.EOwner)(int)r["FO_Person"]);
                if (emails != null)
                {
                    // ones in recipient list don't need to be added, so remove from possible other email addresses. Assumes last one to create a client record gets any other addresses in an email
                    if (tos.Count > 0)
                    {
                        foreach (var eml in emails)
                        {
                            RemoveAddress(tos, eml.Item2);
                        }
                    }
                    // Only the first copied recipient that owns a From address becomes the sender.
                    if (fromkey == null)
                    {
                        foreach (var m in email.From)
                        {
                            // FirstOrDefault on a tuple list yields a default tuple with a null
                            // Item2 when nothing matches, so a non-null Item2 means this recipient
                            // owns a From address.
                            if (emails.FirstOrDefault(a => a.Item2 == m.Address).Item2 != null)
                            {
                                fromkey = rkey;
                                break;
                            }
                        }
                    }
                }
            }
            // Not from set, handle the sender and others that may not have been handled above
            // If sender's email address doesn't match a created recip they don't get a recip created.
            if ( fromkey == null )
            {

                // When no copied recipient matched, only the first From address is looked up or
                // created as the sender.
                fromkey = LookupRecipient(nq, q, msgkey, email.From[0].Address, (email.From[0]).Name, EAccountOptions.ForwardMessages);
                RemoveAddress(tos, email.From[0].Address);
            }

            // Create recips that still are not handled for other to/cc email addresses
            foreach (MailAddress mto in tos)
            {
                // Each remaining To/Cc entry gets a recipient for its first mailbox only.
                LookupRecipient(nq, q, msgkey, mto.GetMailboxes()[0].Address, mto.Name, EAccountOptions.ForwardMessages);
            }

            // The From column is written last because it holds a recipient key that exists only
            // after the loop above.
            sql = "UPDATE ppt_messages SET `From`=@From WHERE " + PrimaryKey.WhereClause;
            nq.Reset(sql);
            msgkey.AddWhereParms(nq);
            nq.AddInputParameter("@From", fromkey);
            await nq.RunAsync();

            sql = "INSERT documents SET Filename=@Filename, Descr=@Descr, Deprecated=@Deprecated, FK_DocTypes=@FK_DocTypes,FileDate=@FileDate, FileData=@FileData, Owner=@Owner, OwnerKey=@OwnerKey";
            PrimaryKey dtk = new(40);
            foreach (MimeData md in email.Attachments)
            {
                // A failing attachment is logged and skipped; the other attachments and the commit
                // still run.
                try
                {
                    nq.Reset(sql);
                    nq.AddInputParameter("@Filename", md.HasFileName ? md.FileName : "unknown");
                    nq.AddInputParameter("@Descr", "Message Attachment");
                    nq.AddInputParameter("@Deprecated", false);
                    nq.AddInputParameter("@FK_DocTypes", dtk);
                    nq.AddInputParameter("@FileDate", DateTime.Now);
                    nq.AddInputParameter("@FileData", md.Data);
                    nq.AddInputParameter("@Owner", PrimaryKey.EOwner.ePPTMessage);
                    nq.AddInputParameter("@OwnerKey", msgkey.Index);
                    await nq.RunAsync();
                }
                catch ( Exception ex)
                {
                    logger.Error(ex, "Could not save message attachment");
                }
            }

            // Commits everything, then closes the Query opened for the recipient read (also reused
            // by LookupRecipient) and the NonQuery.
            sql = "COMMIT";
            nq.Reset(sql);
            nq.Exec();
            q.Close();
            nq.Close();

            // The new-message event is saved only after the commit has run.
            Event e = new Event(EGeneralEvents.ePPTNewMessage, msgkey, PrimaryKey.EOwner.ePPTMessage);
            e.Save(mConnMgr);
        }

        /// <summary>
        /// Resolves an address to a recipient. It checks contacts, then users, then known PPT
        /// addresses, taking the most recently modified row each time. An unknown address becomes a
        /// new ppt_addrs row with no person record. It reuses the caller's Query and NonQuery
        /// through Reset, so its writes stay inside the caller's transaction.
        /// </summary>
        private PrimaryKey? LookupRecipient(NonQuery nq, Query q, PrimaryKey msgkey, string addr, string name, EAccountOptions acctOpts)
        {
            string sql1 = "SELECT contacts.PK_Index, LName, FName FROM emails INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index WHERE emails.Address=@Address ORDER BY emails.PK_Modified Desc";
            q.Reset(sql1);
            q.AddInputParameter("@Address", addr);
            DataTable dt = q.Run();
            if (dt.Rows.Count > 0)
            {
                return CreateRecipient(nq, msgkey, ERecipOptions.None, acctOpts, new PrimaryKey(dt.Rows[0]), PrimaryKey.EOwner.eContact);
            }

            string sql2 = "SELECT PK_Index, FullName FROM users WHERE Email=@Address ORDER BY PK_Modified Desc";
            q.Reset(sql2);
            q.AddInputParameter("@Address", addr);
            dt = q.Run();
            if (dt.Rows.Count > 0)
            {
                return CreateRecipient(nq, msgkey, ERecipOptions.None, acctOpts, new PrimaryKey(dt.Rows[0]), PrimaryKey.EOwner.eUser);
            }

            string sql3 = "SELECT PK_Index, EmailAddress, FriendlyName FROM ppt_addrs WHERE EmailAddress=@EmailAddress ORDER BY PK_Modified Desc";
            q.Reset(sql3);
            q.AddInputParameter("@EmailAddress", addr);
            dt = q.Run();
            if (dt.Rows.Count > 0)
            {
                return CreateRecipient(nq, msgkey, ERecipOptions.None, acctOpts, new PrimaryKey(dt.Rows[0]), PrimaryKey.EOwner.ePPTAddress);
            }

            // Create a new email address record but no person records
            string sql4 = "INSERT ppt_addrs SET EmailAddress=@EmailAddress, FriendlyName=@FriendlyName";
            nq.Reset(sql4);
            nq.AddInputParameter("@EmailAddress", addr);
            nq.AddInputParameter("@FriendlyName", name);
            PrimaryKey key = nq.Run((PrimaryKey)null);
            return CreateRecipient(nq, msgkey, ERecipOptions.None, acctOpts, key, PrimaryKey.EOwner.ePPTAddress);
        }

        /// <summary>
        /// Creates a recipient from a ppt_recips row
        /// </summary>
        private PrimaryKey CreateRecipient(NonQuery nq, PrimaryKey msgkey, DataRow recip, EAccountOptions acctOpts)
        {
            // The folder is kept only when the joined folder type is 4; the Contains check lets
            // rows from unjoined reads pass with no folder.
            PrimaryKey? folderkey = null;
            if (recip.Table.Columns.Contains("FK_Folder")) // Table is not always joined
            {
                if (!recip.IsNull("FK_Folder"))
                {
                    if ((byte)recip["FolderType"] == 4)
                    {
                        folderkey = new PrimaryKey(recip, "FK_Folder");
                    }
                }
            }
            return CreateRecipient(nq, msgkey, (ERecipOptions)(int)recip["Options"], acctOpts, new PrimaryKey(recip, "FK_Person"), (PrimaryKey.EOwner)(int)recip["FO_Person"], folderkey);
        }
        /// <summary>
        /// Inserts a recipient with status New and returns the new recipient key. The
        /// account-options step that follows only inserts a row when missing and does not change
        /// the returned key.
        /// </summary>
        private PrimaryKey CreateRecipient(NonQuery nq, PrimaryKey msgkey, ERecipOptions options, EAccountOptions acctOpts, PrimaryKey inPersonKey, PrimaryKey.EOwner inPersonOwner, PrimaryKey? inFolderKey = null)
        {
            string sql = "INSERT ppt_recips SET FK_PPTMessages=@FK_PPTMessages,Status=@Status, Options=@Options, FK_Folder=@FK_Folder,FK_Person=@FK_Person, FO_Person=@FO_Person";
            nq.Reset(sql);
            nq.AddInputParameter("@FK_PPTMessages", msgkey);
            nq.AddInputParameter("@Status", EStatus_APIMessage.New);
            nq.AddInputParameter("@Options", options);
            nq.AddInputParameter("@FK_Person", inPersonKey);
            nq.AddInputParameter("@FO_Person", inPersonOwner);
            nq.AddInputParameter("@FK_Folder", inFolderKey);
            PrimaryKey key = nq.Run((PrimaryKey)null);

            SetupAccountOptions(nq, acctOpts, inPersonKey, inPersonOwner);
            return key;
        }

        /// <summary>
        /// Gives a person default account options the first time they appear. An existing
        /// ppt_clientopts row for the same person and owner kind is left as it is. The lookup runs
        /// on its own Query, while the insert uses the caller's NonQuery.
        /// </summary>
        private void SetupAccountOptions(NonQuery nq, EAccountOptions acctOpts, PrimaryKey inPersonKey, PrimaryKey.EOwner inPersonOwner)
        {
            string sql = "SELECT * FROM ppt_clientopts WHERE FK_Person=@FK_Person AND FO_Person=@FO_Person";
            Query q = new Query(mConnMgr, sql, "ppt_clientopts");
            q.AddInputParameter("@FK_Person", inPersonKey);
            q.AddInputParameter("@FO_Person", inPersonOwner);
            DataTable dt = q.Run();
            q.Close();

            if (dt.Rows.Count != 0)
            {
                return;
            }

            sql = "INSERT ppt_clientopts SET FK_Person=@FK_Person, FO_Person=@FO_Person, Options=@Options";
            nq.Reset(sql);
            nq.AddInputParameter("@FK_Person", inPersonKey);
            nq.AddInputParameter("@FO_Person", inPersonOwner);
            nq.AddInputParameter("@Options", acctOpts);
            nq.Run();
        }
    }   
}
