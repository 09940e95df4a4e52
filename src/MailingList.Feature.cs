/*
 * Processes scheduled mailing lists and emails their recipients. The public Run overloads start at
 * a top-level list. The private Run loads that list's row, links its options to the parent's,
 * merges the parent's attachments with the list's own documents, calls DoMailList, then recurses
 * into child lists that are due. DoMailList picks divisions and asks FindContacts to dispatch on
 * the ESource bits to a loader; each loader's rows become ContactData through SetupContact.
 * SendToContacts then mails those contacts, and DoMailList stores LastRun and the new NextRun.
 * SendToContacts builds one BCC message or one message per contact, can attach incident reports
 * rendered to PDF, and records each send in maillist_items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Mail;
using HQ.Reports;

using HQ.App;

namespace HQ
{
    internal partial class MailingList
    {
        /// <summary>
        /// Scheduler entry point. It finds every list with no parent whose NextRun is at or before
        /// now and runs each one as a root, with no inherited options, attachment flags or
        /// attachments. A list whose NextRun is NULL never matches the SQL &lt;= comparison, so it
        /// is not picked up here. The Active flag is not tested for these root lists, unlike the
        /// child query in the private Run.
        /// </summary>
        public static void Run(ConnMgr inConnMgr, HQ.App.Logger logger)
        {
            if (logger != null)
                logger.Log("Checking mailing lists");
            String sqlCmd = "SELECT PK_Index,Name FROM maillist WHERE ParentList IS NULL AND NextRun<=@NextRun";
            // The query is closed right after Run; the returned DataTable already holds the rows
            // the loop reads.
            Query q = new Query(inConnMgr, sqlCmd, "maillist", false);
            q.AddInputParameter("@NextRun", DateTime.Now);
            DataTable table = q.Run();
            q.Close();
            foreach (DataRow row in table.Rows)
            {
                if (logger != null)
                    logger.Log("Processing maillist " + (row["Name"] as String));
                // Each root is processed in full, children included, before the next root starts.
                MailingList.Run(inConnMgr, new HQ.PrimaryKey(row, PrimaryKey.EOwner.eUnknown), null, MailingList.EAttachmentOptions.eNone, null, logger);
            }
        }

        /// <summary>
        /// Runs one list on demand by key, without checking its NextRun or Active state, as a root
        /// with no inherited settings. A null logger is replaced by a NullLogger before the shared
        /// Run is called.
        /// </summary>
        public static void Run(ConnMgr inConnMgr, PrimaryKey inListKey, HQ.App.Logger logger = null)
        {
            if (logger == null)
                logger = new HQ.App.NullLogger();
            MailingList.Run(inConnMgr, inListKey, null, MailingList.EAttachmentOptions.eNone, null, logger);
        }

        /// <summary>
        /// Processes one list and then its subtree. Settings flow downward: each child gets this
        /// list's options as its parent for HTML, Subject, From and Repeat fallback, the OR of all
        /// ancestor attachment flags, and the attachment list built so far. Example: a parent with
        /// document A and eAttachIRs and a child with document B and eAttachDARs make the child
        /// send A and B with eAttachReports.
        /// </summary>
        private static void Run(ConnMgr inConnMgr, PrimaryKey inListKey, MailListOptions parent, MailingList.EAttachmentOptions parentAttOptions, List<ReportData> parentAttachments, HQ.App.Logger logger)
        {
            String sqlCmd = "SELECT * FROM maillist WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(inConnMgr, sqlCmd, "maillist", false);
            inListKey.AddWhereParms(q);
            DataTable table = q.Run();
            // An unknown key is logged and ends the walk here. No children of that key are
            // processed and no schedule is updated.
            if (table.Rows.Count == 0)
            {
                if (logger != null)
                    logger.Error("Could not find mail list " + inListKey.Index.ToString());
                return;
            }

            DataRow row = table.Rows[0];

            // Linking to the parent lets an empty HTML, Subject or From fall back to the nearest
            // ancestor that has a value.
            MailListOptions options = new MailListOptions(row, parent);

            // Each level gets a fresh list with the parent's attachments copied in first.
            // Documents added for this list reach its children but never its parent or siblings.
            List<ReportData> attachments = new List<ReportData>();
            if (parentAttachments != null)
                attachments.AddRange(parentAttachments);
            MailingList.GetDocumentAttachments(inConnMgr, attachments, inListKey);

            // Flags are only ever added down the tree, so a child cannot clear a flag an ancestor
            // set. The column is unboxed as Int32, so its database type must map to that.
            MailingList.EAttachmentOptions attOptions = (MailingList.EAttachmentOptions)(Int32)row["AttachmentOptions"];
            attOptions |= parentAttOptions;

            // This list is sent and rescheduled before its children are queried, so a child is
            // never processed ahead of its parent.
            MailingList.DoMailList(inConnMgr, inListKey, row, options, attOptions, attachments, logger);

            // Children are selected only when active and either due or never scheduled (NULL
            // NextRun). The same Query object is reset, rebound and closed once the rows are read.
            sqlCmd = "SELECT PK_Index, Name FROM maillist WHERE Active=@Active AND ParentList=@ParentList " +
                "  AND (NextRun<=@NextRun OR NextRun IS NULL)";
            q.Reset(sqlCmd);
            q.AddInputParameter("@Active", true);
            q.AddInputParameter("@ParentList", inListKey);
            q.AddInputParameter("@NextRun", DateTime.Now);
            table = q.Run();
            q.Close();
            foreach (DataRow row2 in table.Rows)
            {
                if (logger!= null)
                    logger.Log("Processing child maillist " + (row2["Name"] as String));
                // Recursion follows ParentList one level at a time, carrying this level's options,
                // flags and attachments.
                MailingList.Run(inConnMgr, new HQ.PrimaryKey(row2, PrimaryKey.EOwner.eUnknown), options, attOptions, attachments, logger);
            }
        }

        /// <summary>
        /// Appends one ReportData per document linked to the list through maillist_attachments,
        /// using the stored file name and bytes. The FileData cast expects a byte array, so a NULL
        /// value would make it throw. Nothing is added when no documents are linked.
        /// </summary>
        private static void GetDocumentAttachments(ConnMgr inConnMgr, List<ReportData> attachments, PrimaryKey inListKey)
        {
            String sqlCmd = "SELECT FileName, FileData FROM maillist_attachments " +
                "INNER JOIN documents ON maillist_attachments.FK_Documents=documents.PK_Index " + 
                "WHERE maillist_attachments.FK_MailList=@FK_MailList";
            Query q = new Query(inConnMgr, sqlCmd, "maillist_attachments", false);
            q.AddInputParameter("@FK_MailList", inListKey);
            DataTable table = q.Run();
            q.Close();

            foreach (DataRow row in table.Rows)
            {
                ReportData att = new ReportData
                {
                    name = row["FileName"] as String,
                    data = (byte[])row["FileData"],
                };
                attachments.Add(att);
            }
        }

        /// <summary>
        /// Sends one list and always reschedules it. RepeatOptions supplies the skip rules
        /// SetupContact uses and the NextRun written at the end. A Source of eNone sends nothing
        /// but still updates LastRun and NextRun, so such a list keeps moving through the schedule.
        /// </summary>
        private static void DoMailList(ConnMgr inConnMgr, PrimaryKey inListKey, DataRow row, MailListOptions options, MailingList.EAttachmentOptions attOptions, List<ReportData> attachments, HQ.App.Logger logger)
        {
            RepeatOptions ropts = new RepeatOptions(row, options);

            // Source is unboxed as Int64 before the enum cast, so the column must come back as a
            // 64-bit integer.
            ESource source = (ESource)(Int64)row["Source"];
            if (source != ESource.eNone)
            {
                // The division scope comes from maillist_divs, or from every division ConnMgr
                // returns for the list's PK_User when the list has none.
                List<PrimaryKey> divs = MailingList.LoadDivisions(inConnMgr, inListKey, new PrimaryKey(row, "PK_User", PrimaryKey.EOwner.eUnknown));

                // FindContacts passes the search text only to its search, starting and ending
                // branches; every other branch passes null.
                List<ContactData> contacts = MailingList.FindContacts(inConnMgr, inListKey, source, ropts, options, divs, row["SearchText"] as String, logger);
                if (contacts != null)
                    MailingList.SendToContacts(inConnMgr, options, attOptions, attachments, contacts, logger);
                else if (logger != null)
                    logger.Error("Could not load contacts");
            }

            // The schedule is updated after sending, whatever the outcome. A NULL NextRun stops a
            // root list from running again through the scheduler query, but a child with a NULL
            // NextRun is still picked up each time its parent runs.
            String sqlCmd = "UPDATE maillist SET LastRun=@LastRun, NextRun=@NextRun WHERE " + PrimaryKey.WhereClause;
            NonQuery q = new NonQuery(inConnMgr, sqlCmd);
            // options.Key was built from the same row, so it addresses the list being processed.
            options.Key.AddWhereParms(q);
            q.AddInputParameter("@LastRun", DateTime.Now);
            q.AddInputParameter("@NextRun", ropts.NextRun);
            q.Run();
            q.Close();

            if (logger != null)
                logger.Log("Scheduled NextRun for " + (!ropts.NextRun.HasValue ? "<null>" : ropts.NextRun.Value.ToShortDateString()));
        }


        /// <summary>
        /// Returns the divisions a list is limited to. Rows in maillist_divs take precedence; an
        /// empty result falls back to every division ConnMgr returns for the given user.
        /// </summary>
        private static List<PrimaryKey> LoadDivisions(ConnMgr inConnMgr, PrimaryKey inListKey, PrimaryKey inUserKey)
        {
            String sqlCmd = "SELECT FK_Divisions AS DivKey FROM maillist_divs WHERE FK_MailList=@FK_MailList";
            Query q = new Query(inConnMgr, sqlCmd, "maillist_divs", false);
            q.AddInputParameter("@FK_MailList", inListKey);
            DataTable table = q.Run();
            q.Close();
            if (table.Rows.Count == 0)
            {
                return inConnMgr.GetAllDivisionsForUser(inUserKey);
            }

            List<PrimaryKey> divs = new List<PrimaryKey>();
            foreach (DataRow row in table.Rows)
            {
                PrimaryKey div = new PrimaryKey(row, "DivKey", PrimaryKey.EOwner.eUnknown);
                divs.Add(div);
            }

            return divs;
        }

        /// <summary>
        /// Builds the recipients for one list by splitting inSource into a category and modifier
        /// bits. Within a category the modifiers are tested in a fixed order and the first one set
        /// wins. Example: eContacts|eActive|eSearch (0x100802) masks to eContacts; eSpecific is
        /// clear and eActive is set, so active contacts load and the search text is ignored. A
        /// value with no category bit, or with two, matches no case and yields an empty list. The
        /// result is never null.
        /// </summary>
        public static List<ContactData> FindContacts(ConnMgr inConnMgr, PrimaryKey inListKey, MailingList.ESource inSource, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, String inSearchText, HQ.App.Logger logger)
        {
            List<ContactData> contacts = new List<ContactData>();
            // Masking with eBaseOptions drops every modifier bit and leaves only the category bit.
            switch (inSource & MailingList.ESource.eBaseOptions)
            {
                // Contacts: the list's own items for eSpecific. Otherwise all contacts, filtered
                // by active state, by name search over active contacts, or not at all when no
                // modifier is set.
                case MailingList.ESource.eContacts:
                    if ((inSource & MailingList.ESource.eSpecific) != 0)
                        MailingList.LoadContacts(inConnMgr, contacts, inListKey, inRepeatOptions, options, logger);
                    else if ((inSource & MailingList.ESource.eActive) != 0)
                        MailingList.LoadContacts(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, null, logger);
                    else if ((inSource & MailingList.ESource.eInactive) != 0)
                        MailingList.LoadContacts(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, false, null, logger);
                    else if ((inSource & MailingList.ESource.eSearch) != 0)
                        MailingList.LoadContacts(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, inSearchText, logger);
                    else
                        MailingList.LoadContacts(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, null, null, logger);
                    break;
                // Clients: the list's client items, or clients chosen by status, division and
                // name. Either way they are expanded to their active contacts.
                case MailingList.ESource.eClients:
                    if ((inSource & MailingList.ESource.eSpecific) != 0)
                        MailingList.LoadClients(inConnMgr, contacts, inListKey, inRepeatOptions, options, logger);
                    else if ((inSource & MailingList.ESource.eActive) != 0)
                        MailingList.LoadClients(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, null, logger);
                    else if ((inSource & MailingList.ESource.eInactive) != 0)
                        MailingList.LoadClients(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, false, null, logger);
                    else if ((inSource & MailingList.ESource.eSearch) != 0)
                        MailingList.LoadClients(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, inSearchText, logger);
                    else
                        MailingList.LoadClients(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, null, null, logger);
                    break;
                // Badges: eTestTypes goes through the badge types tied to the list's test types.
                // eEnding selects active badges whose expiration falls within 30 days of today.
                case MailingList.ESource.eBadges:
                    if ((inSource & MailingList.ESource.eSpecific) != 0)
                        MailingList.LoadBadges(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, logger);
                    else if ((inSource & MailingList.ESource.eTestTypes) != 0)
                        MailingList.LoadContactsForBadgeTypesWithTestTypes(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, null, logger);
                    else if ((inSource & MailingList.ESource.eActive) != 0)
                        MailingList.LoadBadges(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, null, null, logger);
                    else if ((inSource & MailingList.ESource.eInactive) != 0)
                        MailingList.LoadBadges(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, false, null, null, logger);
                    else if ((inSource & MailingList.ESource.eSearch) != 0)
                        MailingList.LoadBadges(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, null, inSearchText, logger);
                    else if ((inSource & MailingList.ESource.eEnding) != 0)
                        MailingList.LoadBadges(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, true, inSearchText, logger);
                    else
                        MailingList.LoadBadges(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, null, null, null, logger);
                    break;
                // Badge types: the list's badge-type items, badge types derived from test types,
                // or all active badge types with an optional description search.
                case MailingList.ESource.eBadgeTypes:
                    if ((inSource & MailingList.ESource.eSpecific) != 0)
                        MailingList.LoadBadgeTypes(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, logger);
                    else if ((inSource & MailingList.ESource.eTestTypes) != 0)
                        MailingList.LoadContactsForBadgeTypesWithTestTypes(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, null, logger);
                    else if ((inSource & MailingList.ESource.eActive) != 0)
                        MailingList.LoadBadgeTypes(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, null, logger);
                    else if ((inSource & MailingList.ESource.eInactive) != 0)
                        MailingList.LoadBadgeTypes(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, false, null, logger);
                    else if ((inSource & MailingList.ESource.eSearch) != 0)
                        MailingList.LoadBadgeTypes(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, inSearchText, logger);
                    else if ((inSource & MailingList.ESource.eEnding) != 0)
                        MailingList.LoadBadgeTypes(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, inSearchText, logger);
                    else
                        MailingList.LoadBadgeTypes(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, null, null, logger);
                    break;
                // Polygraphs: explicit test-type items use no division filter; the other branches
                // select non-deprecated polygraph test types.
                case MailingList.ESource.ePolygraphs:
                    if ((inSource & MailingList.ESource.eSpecific) != 0)
                        MailingList.LoadPolys(inConnMgr, contacts, inListKey, inRepeatOptions, options, logger);
                    else if ((inSource & MailingList.ESource.eActive) != 0)
                        MailingList.LoadPolys(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, null, logger);
                    else if ((inSource & MailingList.ESource.eInactive) != 0)
                        MailingList.LoadPolys(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, false, null, logger);
                    else if ((inSource & MailingList.ESource.eSearch) != 0)
                        MailingList.LoadPolys(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, inSearchText, logger);
                    else
                        MailingList.LoadPolys(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, null, null, logger);
                    break;
                // Security contracts: ePending and the fallback both pass all-null flags, which
                // LoadContracts turns into a pending-status filter. eStarting also passes a null
                // active flag.
                case MailingList.ESource.eSecurity:
                    if ((inSource & MailingList.ESource.eSpecific) != 0)
                        MailingList.LoadContracts(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, logger);
                    else if ((inSource & MailingList.ESource.ePending) != 0)
                        MailingList.LoadContracts(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, null, null, null, null, logger);
                    else if ((inSource & MailingList.ESource.eActive) != 0)
                        MailingList.LoadContracts(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, null, null, null, logger);
                    else if ((inSource & MailingList.ESource.eInactive) != 0)
                        MailingList.LoadContracts(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, false, null, null, null, logger);
                    else if ((inSource & MailingList.ESource.eSearch) != 0)
                        MailingList.LoadContracts(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, null, null, inSearchText, logger);
                    else if ((inSource & MailingList.ESource.eStarting) != 0)
                        MailingList.LoadContracts(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, null, true, null, inSearchText, logger);
                    else if ((inSource & MailingList.ESource.eEnding) != 0)
                        MailingList.LoadContracts(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, null, true, inSearchText, logger);
                    else
                        MailingList.LoadContracts(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, null, null, null, null, logger);
                    break;
                // Groups: the list's group items, or all groups optionally searched by name or
                // category. There is no active-state modifier here.
                case MailingList.ESource.eGroup:
                    if ((inSource & MailingList.ESource.eSpecific) != 0)
                        MailingList.LoadGroups(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, logger);
                    else if ((inSource & MailingList.ESource.eSearch) != 0)
                        MailingList.LoadGroups(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, true, inSearchText, logger);
                    else
                        MailingList.LoadGroups(inConnMgr, contacts, inListKey, inRepeatOptions, options, inDivs, null, null, logger);
                    break;
            }
            return contacts;
        }

        /// <summary>
        /// Returns the keys stored in maillist_items for this list and owner type, or null rather
        /// than an empty list when there are none. LoadContactsForBadges, LoadContactsForBadgeTypes
        /// and LoadContactsForGroups treat that null as no recipients.
        /// </summary>
        private static List<PrimaryKey> GetItems(ConnMgr inConnMgr, PrimaryKey inListKey, PrimaryKey.EOwner inOwner)
        {
            String sqlCmd = "SELECT OwnerKey FROM maillist_items WHERE Owner=@Owner AND FK_MailList=@FK_MailList";
            Query q = new Query(inConnMgr, sqlCmd, "maillist_items", false);
            q.AddInputParameter("@Owner", (Int32)inOwner);
            q.AddInputParameter("@FK_MailList", inListKey);
            DataTable table = q.Run();
            q.Close();
            if (table.Rows.Count == 0)
                return null;

            return PrimaryKey.BuildKeyList("OwnerKey", table);
        }

        /// <summary>
        /// Turns one result row into a ContactData and appends it, even when the contact is to be
        /// skipped; SendToContacts later ignores skipped entries. Up to three rules set Skip, and
        /// each later one overwrites the logged reason: a LastSent at or after the cutoff, a
        /// SentCount that has reached MaxRepeat, and the one-time rule. Name fields are rebuilt
        /// from a Name column when needed, spaces are stripped from the address, and item and owner
        /// keys are taken when present.
        /// </summary>
        private static void SetupContact(DataRow row, List<ContactData> outContacts, RepeatOptions inRepeatOptions, MailListOptions options, PrimaryKey.EOwner inOwner, HQ.App.Logger logger)
        {
            bool skip = false;
            String skipReason = null;
            // Example for a weekly list run on Monday at 10:00: the cutoff is the previous Monday
            // at 22:00. A contact last sent the previous Monday at 21:00 is sent again; one last
            // sent the previous Tuesday is skipped. A NULL LastSent never causes a skip.
            if (!row.IsNull("LastSent") && (DateTime)row["LastSent"] >= inRepeatOptions.SendCutoff)
            {
                skip       = true;
                skipReason = CTranslator.TranslateInternal("s_MLLastSentError", "LastSent is beyond cutoff date") + " (" + inRepeatOptions.SendCutoff.ToShortDateString() + ")";
            }
            // SentCount is NULL for a contact that has no maillist_items row yet (outer joins),
            // and that counts as 0.
            int sentCount = row.IsNull("SentCount") ? 0 : (int)(Int64)row["SentCount"];
            // Example: MaxRepeat 3 with SentCount 3 skips, and the reason ends in (3 of 3). A
            // MaxRepeat of 0 or less turns this check off, though the row-based RepeatOptions
            // never leaves it at 0.
            if (inRepeatOptions.MaxRepeat > 0 && sentCount >= inRepeatOptions.MaxRepeat)
            {
                skip       = true;
                skipReason = $"{CTranslator.TranslateInternal("s_MLRepeatCountError", "SentCount exceeds MaxRepeat threshold")} ({sentCount} of {inRepeatOptions.MaxRepeat})";
            }
            // Once the list has run before, the one-time rule replaces any earlier decision. A row
            // that already has an item (PK_Index set) is always skipped; a row without one is
            // skipped unless SendToNew is set. RepeatOptions.Setup sets SendToNew only for
            // eOneTimeNew, so under eOneTime every row is skipped after the first run.
            if (inRepeatOptions.Repeat == ERepeat.eOneTime && options.LastRun.HasValue)
            {
                skip = row.IsNull("PK_Index") ? !inRepeatOptions.SendToNew : true;
                if (skip)
                    skipReason = CTranslator.TranslateInternal("s_MLNotNewContacts", "Not sending to new contacts");
            }

            // When either name part is empty, both can be rebuilt from a Name column, which only
            // some queries, such as the group query, supply. 'Smith, John' gives last name Smith
            // and first name John. 'John A Smith' gives first John and last Smith. A single word
            // such as 'John' sets only the first name and keeps the existing last name.
            string firstName = row["FName"] as String;
            string lastName = row["LName"] as String;
            if (string.IsNullOrEmpty(firstName) || string.IsNullOrEmpty(lastName))
            {
                // The column check is needed because DataRow.IsNull throws for a column the result
                // set does not contain.
                if (row.Table.Columns.IndexOf("Name") >= 0 && !row.IsNull("Name"))
                {
                    String name = row["Name"] as String;
                    if (name.Contains(','))
                    {
                        var parts = name.Split(',');
                        lastName = parts[0].Trim();
                        if (parts.Length > 1)
                            firstName = parts[1].Trim();
                    }
                    else
                    {
                        var parts = name.Split(' ');
                        firstName = parts[0].Trim();
                        if (parts.Length > 1)
                            lastName = parts[parts.Length - 1].Trim();
                    }
                }
            }

            // Skipped contacts are logged at debug level only; they are still added to the list.
            if (skip && logger != null)
            {
                logger.Debug($"Skipping {firstName} {lastName}: {skipReason}");
            }
            // Spaces are removed anywhere in the address; the '@' check happens later in
            // SendToContacts.
            String email = row["Address"] as String;
            email = email.Replace(" ", "");
            // Skip carries the decision made above; DoNotSend falls back to false through the
            // Query helper.
            ContactData data = new ContactData
            {
                Skip = skip,
                FirstName = firstName,
                LastName = lastName,
                Title = row["Title"] as String,
                EmailAddress = email,
                DoNotSend = Query.ExtractBool(row, "DoNotSend", false),
                SentCount = (Int32)Query.ExtractInt64(row, "SentCount"),
            };
            // PK_Index here is the maillist_items key from the outer join. Leaving MLItemKey null
            // makes SendToContacts insert a new item instead of updating one.
            if (!row.IsNull("PK_Index"))
            {
                data.MLItemKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
            }

            // Owner and OwnerKey are filled only when the row identifies its source record. They
            // are written into any new maillist_items row.
            if (!row.IsNull("ContactKey"))
            {
                data.Owner = inOwner;
                data.OwnerKey = new PrimaryKey(row, "ContactKey", PrimaryKey.EOwner.eUnknown);
            }

            // LastSent is kept so per-contact report attachments can start from the day of the
            // last send.
            if (!row.IsNull("LastSent"))
            {
                data.LastSent = (DateTime)row["LastSent"];
            }

            outContacts.Add(data);
        }

        /// <summary>
        /// Loads contacts added to the list by hand (items with Owner eContact). The inner join on
        /// emails yields one row, and so one ContactData, for each email address a contact has.
        /// </summary>
        private static void LoadContacts(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, HQ.App.Logger logger)
        {
            String sqlCmd = "SELECT maillist_items.PK_Index, OwnerKey, SentCount, LastSent," +
                "FName, LName, Title, Address, DoNotSend, contacts.PK_Index AS ContactKey " +
                "FROM maillist_items " +
                "INNER JOIN contacts ON maillist_items.OwnerKey=contacts.PK_Index " +
                "INNER JOIN emails ON emails.FK_Contacts=contacts.PK_Index " +
                "WHERE Owner=@Owner AND FK_MailList=@FK_MailList";
            Query q = new Query(inConnMgr, sqlCmd, "maillist_items", false);
            q.AddInputParameter("@Owner", (Int32)PrimaryKey.EOwner.eContact);
            q.AddInputParameter("@FK_MailList", inListKey);
            DataTable table = q.Run();
            q.Close();

            foreach (DataRow row in table.Rows)
            {
                MailingList.SetupContact(row, outContacts, inRepeatOptions, options, PrimaryKey.EOwner.eContact, logger);
            }
        }


        /// <summary>
        /// Loads contacts filtered by active state, search text and division. SQL handles Active
        /// and the name search. Status and division rules run in C#, because a contact links to a
        /// site, a contract or a client, and each path has its own status columns and division
        /// fallback. The item join matches owner and contact but not the list, so the WHERE clause
        /// keeps rows whose item belongs to this list or that have no item.
        /// </summary>
        private static void LoadContacts(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, bool? inActive, String inSearchText, HQ.App.Logger logger)
        {
            String sqlCmd = "SELECT maillist_items.PK_Index, contacts.PK_Index AS OwnerKey, SentCount," +
                "FName, LName, Title, Address, LastSent, DoNotSend, contacts.PK_Index AS ContactKey," +
                "contacts.FK_Sites, contacts.FK_Contracts, contacts.FK_Clients," +
                "clients.FK_Divisions AS ClientDiv, clients.Status AS ClientStatus," +
                "contracts.FK_Divisions AS ContractDiv, contracts.Status AS ContractStatus," +
                "ContractClient.FK_Divisions AS ContractClientDiv, ContractClient.Status AS ContractClientStatus," +
                "sites.FK_Divisions AS SiteDiv, sites.Status AS SiteStatus," +
                "SiteContract.FK_Divisions AS SiteContractDiv, SiteContract.Status AS SiteContractStatus," +
                "SiteClient.FK_Divisions AS SiteClientDiv, SiteClient.Status AS SiteClientStatus " +
                "FROM contacts " +
                "LEFT JOIN clients ON contacts.FK_Clients=clients.PK_Index " +
                "LEFT JOIN contracts ON contacts.FK_Contracts=contracts.PK_Index " +
                "LEFT JOIN clients AS ContractClient ON contracts.FK_Clients=ContractClient.PK_Index " +
                "LEFT JOIN sites ON contacts.FK_Sites=sites.PK_Index " +
                "LEFT JOIN contracts AS SiteContract ON sites.FK_Contracts=SiteContract.PK_Index " +
                "LEFT JOIN clients AS SiteClient ON SiteContract.FK_Clients=SiteClient.PK_Index " +
                "INNER JOIN emails ON emails.FK_Contacts=contacts.PK_Index " +
                "LEFT JOIN maillist_items ON maillist_items.Owner=@Owner AND maillist_items.OwnerKey=contacts.PK_Index " +
                "WHERE (FK_MailList IS NULL OR FK_MailList=@FK_MailList)";

            // Each optional clause is appended here and its parameter bound below under the same
            // condition, keeping the SQL text and the parameters in step.
            if (inActive.HasValue)
            {
                sqlCmd += " AND contacts.Active=@Active";
            }

            if (inSearchText != null)
                sqlCmd += " AND ((FName LIKE @SearchText) OR (LName LIKE @SearchText))";

            Query q = new Query(inConnMgr, sqlCmd, "contacts", false);
            if (inActive.HasValue)
            {
                q.AddInputParameter("@Active", inActive.Value);
            }

            // The search is a substring match: 'ann' becomes '%ann%' and matches any first or last
            // name containing it.
            if (inSearchText != null)
                q.AddInputParameter("@SearchText", "%" + inSearchText + "%");

            q.AddInputParameter("@Owner", (Int32)PrimaryKey.EOwner.eContact);
            q.AddInputParameter("@FK_MailList", inListKey);
            DataTable table = q.Run();
            q.Close();

            // Only the most specific link is checked: a site link wins over a contract link, which
            // wins over a client link. A contact with none of the three passes with no status or
            // division test.
            foreach (DataRow row in table.Rows)
            {
                if (!row.IsNull("FK_Sites"))
                {
                    // Status rules apply only when an active state was requested. For a client,
                    // ePending always drops the contact. With inActive true, a status at or above
                    // eInactive drops it; with false, a status below eInactive does. Failing at
                    // any one level (client, contract or site) removes the contact.
                    if (inActive != null)
                    {
                        if (!row.IsNull("SiteClientStatus"))
                        {
                            Client.EStatus cs = (Client.EStatus)(Int64)row["SiteClientStatus"];
                            if (cs == Client.EStatus.ePending ||
                                (inActive.Value && cs >= Client.EStatus.eInactive) ||
                                (!inActive.Value && cs < Client.EStatus.eInactive))
                                continue;
                        }

                        if (!row.IsNull("SiteContractStatus"))
                        {
                            // Contract status is unboxed as Int32 while client status is unboxed
                            // as Int64, matching the column types returned.
                            Contract.EStatus cs = (Contract.EStatus)(Int32)row["SiteContractStatus"];
                            if ((inActive.Value && cs >= Contract.EStatus.eCompleted) ||
                                (!inActive.Value && cs < Contract.EStatus.eCompleted))
                                continue;
                        }

                        if (!row.IsNull("SiteStatus"))
                        {
                            // A site counts as active only when its status is exactly eActive.
                            Site.EStatus cs = (Site.EStatus)(Int32)row["SiteStatus"];
                            if ((inActive.Value && cs != Site.EStatus.eActive) ||
                                (!inActive.Value && cs == Site.EStatus.eActive))
                                continue;
                        }
                    }

                    // The division is the nearest one defined: the site's own, then its
                    // contract's, then that contract's client's. Example: a site with no division
                    // under a contract in division D is checked against D.
                    PrimaryKey div = null;
                    if (!row.IsNull("SiteDiv"))
                        div = new PrimaryKey(row, "SiteDiv", PrimaryKey.EOwner.eUnknown);
                    else if (!row.IsNull("SiteContractDiv"))
                        div = new PrimaryKey(row, "SiteContractDiv", PrimaryKey.EOwner.eUnknown);
                    else if (!row.IsNull("SiteClientDiv"))
                        div = new PrimaryKey(row, "SiteClientDiv", PrimaryKey.EOwner.eUnknown);

                    // With a division scope, a contact whose division cannot be resolved is
                    // dropped. Contains compares PrimaryKey values using their equality.
                    if (inDivs != null && (div == null || !inDivs.Contains(div)))
                        continue;
                }
                else if (!row.IsNull("FK_Contracts"))
                {
                    if (inActive != null)
                    {
                        if (!row.IsNull("ContractClientStatus"))
                        {
                            Client.EStatus cs = (Client.EStatus)(Int64)row["ContractClientStatus"];
                            if (cs == Client.EStatus.ePending ||
                                (inActive.Value && cs >= Client.EStatus.eInactive) ||
                                (!inActive.Value && cs < Client.EStatus.eInactive))
                                continue;
                        }

                        if (!row.IsNull("ContractStatus"))
                        {
                            Contract.EStatus cs = (Contract.EStatus)(Int32)row["ContractStatus"];
                            if ((inActive.Value && cs >= Contract.EStatus.eCompleted) ||
                                (!inActive.Value && cs < Contract.EStatus.eCompleted))
                                continue;
                        }
                    }

                    // For a contract link, the contract's own division wins over its client's.
                    PrimaryKey div = null;
                    if (!row.IsNull("ContractDiv"))
                        div = new PrimaryKey(row, "ContractDiv", PrimaryKey.EOwner.eUnknown);
                    else if (!row.IsNull("ContractClientDiv"))
                        div = new PrimaryKey(row, "ContractClientDiv", PrimaryKey.EOwner.eUnknown);

                    if (inDivs != null && (div == null || !inDivs.Contains(div)))
                        continue;
                }
                else if (!row.IsNull("FK_Clients"))
                {
                    if (inActive != null && !row.IsNull("ClientStatus"))
                    {
                        Client.EStatus cs = (Client.EStatus)(Int64)row["ClientStatus"];
                        if (cs == Client.EStatus.ePending ||
                            (inActive.Value && cs >= Client.EStatus.eInactive) ||
                            (!inActive.Value && cs < Client.EStatus.eInactive))
                            continue;
                    }

                    // A client link uses only the client's division.
                    PrimaryKey div = null;
                    if (!row.IsNull("ClientDiv"))
                        div = new PrimaryKey(row, "ClientDiv", PrimaryKey.EOwner.eUnknown);

                    if (inDivs != null && (div == null || !inDivs.Contains(div)))
                        continue;
                }

                // Only rows that passed every applicable check reach SetupContact.
                MailingList.SetupContact(row, outContacts, inRepeatOptions, options, PrimaryKey.EOwner.eContact, logger);
            }
        }

        /// <summary>
        /// Loads active contacts attached directly to any of the given clients. The keys are
        /// written into the SQL as an IN list. The item join is limited to this list, so PK_Index,
        /// SentCount and LastSent describe this list only.
        /// </summary>
        private static void LoadContactsForClients(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inClients, HQ.App.Logger logger)
        {
            String sqlCmd = "SELECT maillist_items.PK_Index, OwnerKey, SentCount," +
                "FName, LName, Title, Address, LastSent, DoNotSend, contacts.PK_Index AS ContactKey " +
                "FROM contacts " +
                "INNER JOIN emails ON emails.FK_Contacts=contacts.PK_Index " +
                "LEFT JOIN maillist_items ON maillist_items.OwnerKey=contacts.PK_Index and Owner=@Owner AND FK_MailList=@FK_MailList WHERE contacts.Active=@Active " +
                "  AND contacts.FK_Clients IN " + PrimaryKey.BuildList(inClients, false);
            Query q = new Query(inConnMgr, sqlCmd, "maillist_items", false);
            q.AddInputParameter("@Active", true);
            q.AddInputParameter("@Owner", (Int32)PrimaryKey.EOwner.eContact);
            q.AddInputParameter("@FK_MailList", inListKey);
            DataTable table = q.Run();
            q.Close();

            foreach (DataRow row in table.Rows)
            {
                SetupContact(row, outContacts, inRepeatOptions, options, PrimaryKey.EOwner.eContact, logger);
            }
        }

        /// <summary>
        /// Expands the list's client items to their active contacts.
        /// </summary>
        private static void LoadClients(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, HQ.App.Logger logger)
        {
            List<PrimaryKey> clients = MailingList.GetItems(inConnMgr, inListKey, PrimaryKey.EOwner.eClient);
            MailingList.LoadContactsForClients(inConnMgr, outContacts, inListKey, inRepeatOptions, options, clients, logger);
        }

        /// <summary>
        /// Picks clients by exact status: null asks for ePending, true for eActive and false for
        /// eInactive. The division and name filters are added to the SQL only when given.
        /// </summary>
        private static void LoadClients(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, bool? inActive, String inSearchText, HQ.App.Logger logger)
        {
            String sqlCmd = "SELECT PK_Index FROM clients WHERE clients.Status=@Status";
            if (inDivs != null)
                sqlCmd += " AND FK_Divisions IN " + PrimaryKey.BuildList(inDivs, false);

            if (inSearchText != null)
                sqlCmd += " AND Name LIKE @SearchText";

            Query q = new Query(inConnMgr, sqlCmd, "clients", false);
            if (!inActive.HasValue)
            {
                q.AddInputParameter("@Status", (Int32)Client.EStatus.ePending);
            }
            else
            {
                q.AddInputParameter("@Status", inActive.Value ? (Int32)Client.EStatus.eActive : (Int32)Client.EStatus.eInactive);
            }
            if (inSearchText != null)
                q.AddInputParameter("@SearchText", "%" + inSearchText + "%");
            DataTable table = q.Run();
            q.Close();

            List<PrimaryKey> clients = PrimaryKey.BuildKeyList(table);
            MailingList.LoadContactsForClients(inConnMgr, outContacts, inListKey, inRepeatOptions, options, clients, logger);
        }

        /// <summary>
        /// Collects active contacts in three passes, each appending to outContacts: contacts linked
        /// to the contracts, then to those contracts' sites, then to those sites' posts. Each pass
        /// needs the keys found by the one before, so the method returns as soon as no sites or no
        /// posts are found.
        /// </summary>
        private static void LoadContactsForContracts(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inContracts, List<PrimaryKey> inDivs, HQ.App.Logger logger)
        {
            String con = PrimaryKey.BuildList(inContracts, false);
            String sqlCmd = "SELECT maillist_items.PK_Index, OwnerKey, SentCount," +
                "FName, LName, Title, Address, LastSent, DoNotSend, contacts.PK_Index AS ContactKey " +
                "FROM contacts " +
                "INNER JOIN emails ON emails.FK_Contacts=contacts.PK_Index " +
                "LEFT JOIN maillist_items ON maillist_items.OwnerKey=contacts.PK_Index and Owner=@Owner AND FK_MailList=@FK_MailList WHERE contacts.Active=@Active " +
                "  AND contacts.FK_Contracts IN " + con;
            Query q = new Query(inConnMgr, sqlCmd, "maillist_items", false);
            q.AddInputParameter("@Active", true);
            q.AddInputParameter("@Owner", (Int32)PrimaryKey.EOwner.eContact);
            q.AddInputParameter("@FK_MailList", inListKey);
            DataTable table = q.Run();
            foreach (DataRow row in table.Rows)
            {
                SetupContact(row, outContacts, inRepeatOptions, options, PrimaryKey.EOwner.eContact, logger);
            }

            // The site and post lookups bind no parameters because their keys are written into the
            // IN list.
            sqlCmd = "SELECT PK_Index FROM sites WHERE FK_Contracts IN " + con;
            q.Reset(sqlCmd);
            table = q.Run();
            if (table.Rows.Count == 0)
                return;

            String sites = PrimaryKey.BuildList(table);
            sqlCmd = "SELECT maillist_items.PK_Index, OwnerKey, SentCount," +
                "FName, LName, Title, Address, LastSent, DoNotSend, contacts.PK_Index AS ContactKey " +
                "FROM contacts " +
                "INNER JOIN emails ON emails.FK_Contacts=contacts.PK_Index " +
                "LEFT JOIN maillist_items ON maillist_items.OwnerKey=contacts.PK_Index AND Owner=@Owner AND FK_MailList=@FK_MailList WHERE contacts.Active=@Active " +
                "  AND contacts.FK_Sites IN " + sites;
            // After Reset, the contact query binds its three parameters again.
            q.Reset(sqlCmd);
            q.AddInputParameter("@Active", true);
            q.AddInputParameter("@Owner", (Int32)PrimaryKey.EOwner.eContact);
            q.AddInputParameter("@FK_MailList", inListKey);
            table = q.Run();
            q.Close();
            foreach (DataRow row in table.Rows)
            {
                SetupContact(row, outContacts, inRepeatOptions, options, PrimaryKey.EOwner.eContact, logger);
            }

            sqlCmd = "SELECT PK_Index FROM posts WHERE FK_Sites IN " + sites;
            q.Reset(sqlCmd);
            table = q.Run();
            if (table.Rows.Count == 0)
                return;

            String posts = PrimaryKey.BuildList(table);
            sqlCmd = "SELECT maillist_items.PK_Index, OwnerKey, SentCount," +
                "FName, LName, Title, Address, LastSent, DoNotSend, contacts.PK_Index AS ContactKey " +
                "FROM contacts " +
                "INNER JOIN emails ON emails.FK_Contacts=contacts.PK_Index " +
                "LEFT JOIN maillist_items ON maillist_items.OwnerKey=contacts.PK_Index AND Owner=@Owner AND FK_MailList=@FK_MailList WHERE contacts.Active=@Active " +
                "  AND contacts.FK_Posts IN " + posts;
            q.Reset(sqlCmd);
            q.AddInputParameter("@Active", true);
            q.AddInputParameter("@Owner", (Int32)PrimaryKey.EOwner.eContact);
            q.AddInputParameter("@FK_MailList", inListKey);
            table = q.Run();
            q.Close();
            foreach (DataRow row in table.Rows)
            {
                SetupContact(row, outContacts, inRepeatOptions, options, PrimaryKey.EOwner.eContact, logger);
            }
        }

        /// <summary>
        /// Expands the list's contract items through contracts, sites and posts.
        /// </summary>
        private static void LoadContracts(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, HQ.App.Logger logger)
        {
            List<PrimaryKey> contracts = MailingList.GetItems(inConnMgr, inListKey, PrimaryKey.EOwner.eContract);
            MailingList.LoadContactsForContracts(inConnMgr, outContacts, inListKey, inRepeatOptions, options, contracts, inDivs, logger);
        }

        /// <summary>
        /// Chooses contracts by a status window, then expands them to contacts. Null inActive
        /// selects status equal to ePending; true selects from eNormal up to but not including
        /// eCompleted; false selects eCompleted and above. With a division scope, a contract
        /// matches on its own division, or on its client's when it has none.
        /// </summary>
        private static void LoadContracts(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, bool? inActive, bool? inStarting, bool? inEnding, String inSearchText, HQ.App.Logger logger)
        {
            String where = "";
            Contract.EStatus  start = Contract.EStatus.eNormal, end = Contract.EStatus.eNormal;
            if (inActive == null)
            {
                where = "contracts.Status=@Status";
                start = Contract.EStatus.ePending;
            }
            else if (inActive.Value)
            {
                where = "contracts.Status>=@Status AND contracts.Status<@Status2";
                start = Contract.EStatus.eNormal;
                end = Contract.EStatus.eCompleted;
            }
            else
            {
                where = "contracts.Status>=@Status";
                start = Contract.EStatus.eCompleted;
            }

            String divs = PrimaryKey.BuildList(inDivs, false);
            String sqlCmd = "SELECT PK_Index FROM contracts INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index WHERE " + where;
            if (inDivs != null)
                sqlCmd += $" AND ((contracts.FK_Divisions IS NULL AND clients.FK_Divisions IN {divs}) OR (contracts.FK_Divisions IS NOT NULL AND contracts.FK_Divisions IN {divs}))";

            if (inSearchText != null)
                sqlCmd += " AND Name LIKE @SearchText";

            Query q = new Query(inConnMgr, sqlCmd, "contracts", false);
            q.AddInputParameter("@Status", (Int32)start);
            // @Status2 is bound only for the active window, the only clause that uses it.
            if (inActive ?? false)
                q.AddInputParameter("@Status2", (Int32)end);
            if (inSearchText != null)
                q.AddInputParameter("@SearchText", "%" + inSearchText + "%");
            DataTable table = q.Run();
            q.Close();

            List<PrimaryKey> contracts = PrimaryKey.BuildKeyList(table);
            MailingList.LoadContactsForContracts(inConnMgr, outContacts, inListKey, inRepeatOptions, options, contracts, inDivs, logger);
        }

        /// <summary>
        /// Finds active contacts who receive reports for the given badges, scoped by the division
        /// of the contact's client. Null badges mean the list has no items, and nothing is added.
        /// DISTINCT collapses repeated rows for the same contact and item.
        /// </summary>
        private static void LoadContactsForBadges(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, List<PrimaryKey> inBadges, HQ.App.Logger logger)
        {
            if (inBadges == null)
                return;

            String sqlCmd = "SELECT DISTINCT maillist_items.PK_Index, OwnerKey, SentCount," +
                "FName, LName, Title, Address, LastSent, DoNotSend, contacts.PK_Index AS ContactKey " +
                "FROM badges " +
                "INNER JOIN badge_clientauth ON badges.FK_ClientAuth=badge_clientauth.PK_Index " +
                "INNER JOIN emails ON badge_reportvia.FK_Emails=emails.PK_Index " +
                "INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index " +
                "INNER JOIN clients ON contacts.FK_Clients=clients.PK_Index " +
                "LEFT JOIN maillist_items ON maillist_items.Owner=@Owner AND maillist_items.OwnerKey=contacts.PK_Index AND FK_MailList=@FK_MailList " +
                "WHERE contacts.Active=@Active AND badges.PK_Index IN " + PrimaryKey.BuildList(inBadges, false);
            if (inDivs != null)
            {
                String divs = PrimaryKey.BuildList(inDivs, false);
                sqlCmd += " AND clients.FK_Divisions IN " + divs;
            }

            Query q = new Query(inConnMgr, sqlCmd, "maillist_items", false);
            q.AddInputParameter("@Active", true);
            q.AddInputParameter("@Owner", (Int32)PrimaryKey.EOwner.eContact);
            q.AddInputParameter("@FK_MailList", inListKey);
            DataTable table = q.Run();
            q.Close();
            foreach (DataRow row in table.Rows)
            {
                MailingList.SetupContact(row, outContacts, inRepeatOptions, options, PrimaryKey.EOwner.eContact, logger);
            }
        }

        /// <summary>
        /// Uses the list's badge-type items as the key list handed to LoadContactsForBadges.
        /// </summary>
        private static void LoadBadges(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, HQ.App.Logger logger)
        {
            List<PrimaryKey> types = MailingList.GetItems(inConnMgr, inListKey, PrimaryKey.EOwner.eBadgeType);
            MailingList.LoadContactsForBadges(inConnMgr, outContacts, inListKey, inRepeatOptions, options, inDivs, types, logger);
        }

        /// <summary>
        /// Loads contacts linked to badges, filtered in SQL by a set of badge statuses, an
        /// expiration window, division and a description search. inExpiring true keeps badges
        /// expiring within 30 days of today; false keeps later ones. Example: run on day D, exp is
        /// D+30, so a badge expiring on D+10 passes the true filter and one expiring on D+45 passes
        /// the false filter.
        /// </summary>
        private static void LoadBadges(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, bool? inActive, bool? inExpiring, String inSearchText, HQ.App.Logger logger)
        {
            String sqlCmd = "SELECT badges.PK_Index, badgenum, FirstName, LastName, Expiration," +
                "maillist_items.PK_Index, OwnerKey, SentCount," +
                "FName, LName, Title, Address, LastSent, DoNotSend, contacts.PK_Index AS ContactKey," +
                "(SELECT COUNT(*) FROM badges AS curBadge WHERE badges.FK_RenewedFrom=curBadge.PK_Index) AS HasRenewal " +
                "FROM badges " +
                "INNER JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index " +
                "INNER JOIN employees ON badges.FK_Employees=employees.PK_Index " +
                "INNER JOIN badge_clientauth ON badge_reportvia.FK_ClientAuth=badge_clientauth.PK_Index " +
                "INNER JOIN emails ON badge_reportvia.FK_Emails=emails.PK_Index " +
                "INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index " +
                "INNER JOIN clients ON contacts.FK_Clients=clients.PK_Index " +
                "LEFT JOIN maillist_items ON maillist_items.Owner=@Owner AND maillist_items.OwnerKey=contacts.PK_Index AND FK_MailList=@FK_MailList " +
                "WHERE contacts.Active=@Active";
            // The status sets are written as literals; a null inActive adds no status filter.
            if (inActive != null)
            {
                sqlCmd += " AND badges.Status IN ";
                if (inActive.Value)
                    sqlCmd += "(10, 11)";
                else
                    sqlCmd += "(15, 16, 20)";
            }
            DateTime? exp = null;
            if (inExpiring != null)
            {
                exp = DateTime.Today.AddDays(30);
                if (inExpiring.Value)
                    sqlCmd += " AND Expiration <= @Exp";
                else
                    sqlCmd += " AND Expiration > @Exp";
            }

            if (inDivs != null)
                sqlCmd += " AND FK_Divisions IN " + PrimaryKey.BuildList(inDivs, false);

            if (inSearchText != null)
                sqlCmd += " AND Descr LIKE @SearchText";

            Query q = new Query(inConnMgr, sqlCmd, "badgetypes", false);
            q.AddInputParameter("@Owner", (Int32)PrimaryKey.EOwner.eContact);
            q.AddInputParameter("@FK_MailList", inListKey);
            if (exp != null)
                q.AddInputParameter("@Exp", exp.Value);
            if (inSearchText != null)
                q.AddInputParameter("@SearchText", "%" + inSearchText + "%");
            DataTable table = q.Run();
            q.Close();

            foreach (DataRow row in table.Rows)
            {
                MailingList.SetupContact(row, outContacts, inRepeatOptions, options, PrimaryKey.EOwner.eContact, logger);
            }
        }

        /// <summary>
        /// Finds active contacts named in badge_reportvia for authorisations of the given badge
        /// types, scoped by the division of the contact's client. Null types mean the list has no
        /// items, and nothing is added.
        /// </summary>
        private static void LoadContactsForBadgeTypes(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, List<PrimaryKey> inBadgeTypes, HQ.App.Logger logger)
        {
            if (inBadgeTypes == null)
                return;

            String sqlCmd = "SELECT DISTINCT maillist_items.PK_Index, OwnerKey, SentCount," +
                "FName, LName, Title, Address, LastSent, DoNotSend, contacts.PK_Index AS ContactKey " +
                "FROM badge_reportvia " +
                "INNER JOIN badge_clientauth ON badge_reportvia.FK_ClientAuth=badge_clientauth.PK_Index " +
                "INNER JOIN emails ON badge_reportvia.FK_Emails=emails.PK_Index " +
                "INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index " +
                "INNER JOIN clients ON contacts.FK_Clients=clients.PK_Index " +
                "LEFT JOIN maillist_items ON maillist_items.Owner=@Owner AND maillist_items.OwnerKey=contacts.PK_Index AND FK_MailList=@FK_MailList " +
                "WHERE contacts.Active=@Active AND badge_clientauth.FK_BadgeTypes IN " + PrimaryKey.BuildList(inBadgeTypes, false);
            if (inDivs != null)
            {
                String divs = PrimaryKey.BuildList(inDivs, false);
                sqlCmd += " AND clients.FK_Divisions IN " + divs;
            }

            Query q = new Query(inConnMgr, sqlCmd, "maillist_items", false);
            q.AddInputParameter("@Active", true);
            q.AddInputParameter("@Owner", (Int32)PrimaryKey.EOwner.eContact);
            q.AddInputParameter("@FK_MailList", inListKey);
            DataTable table = q.Run();
            q.Close();

            foreach (DataRow row in table.Rows)
            {
                SetupContact(row, outContacts, inRepeatOptions, options, PrimaryKey.EOwner.eContact, logger);
            }
        }

        /// <summary>
        /// Expands the list's badge-type items to the contacts that receive their reports.
        /// </summary>
        private static void LoadBadgeTypes(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, HQ.App.Logger logger)
        {
            List<PrimaryKey> types = MailingList.GetItems(inConnMgr, inListKey, PrimaryKey.EOwner.eBadgeType);
            MailingList.LoadContactsForBadgeTypes(inConnMgr, outContacts, inListKey, inRepeatOptions, options, inDivs, types, logger);
        }

        /// <summary>
        /// Selects every active badge type, optionally searched by description, and loads the
        /// contacts for them. The Active parameter is always bound as true.
        /// </summary>
        private static void LoadBadgeTypes(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, bool? inActive, String inSearchText, HQ.App.Logger logger)
        {
            String sqlCmd = "SELECT PK_Index FROM badgetypes WHERE badgetypes.Active=@Active";

            if (inSearchText != null)
                sqlCmd += " AND Descr LIKE @SearchText";

            Query q = new Query(inConnMgr, sqlCmd, "badgetypes", false);
            q.AddInputParameter("@Active", true);
            if (inSearchText != null)
                q.AddInputParameter("@SearchText", "%" + inSearchText + "%");
            DataTable table = q.Run();
            q.Close();

            List<PrimaryKey> types = PrimaryKey.BuildKeyList(table);
            MailingList.LoadContactsForBadgeTypes(inConnMgr, outContacts, inListKey, inRepeatOptions, options, inDivs, types, logger);
        }

        /// <summary>
        /// Maps the list's test-type items to badge types. Each item is a sub test in testdeps, and
        /// its main test is the test type of a badge type. Deprecated sub tests are skipped, and
        /// the search text matches the test type's name. The resulting badge types go to
        /// LoadContactsForBadgeTypes.
        /// </summary>
        private static void LoadContactsForBadgeTypesWithTestTypes(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, bool? inActive, String inSearchText, HQ.App.Logger logger)
        {
            List<PrimaryKey> testTypes = MailingList.GetItems(inConnMgr, inListKey, PrimaryKey.EOwner.eTestType);
            String sqlCmd = "SELECT badgetypes.PK_Index FROM testdeps " +
                "INNER JOIN testtypes ON testtypes.PK_Index=testdeps.SubTest " +
                "INNER JOIN badgetypes ON badgetypes.FK_TestTypes=testdeps.MainTest " +
                "WHERE testtypes.Deprecated=@Deprecated AND SubTest IN " + PrimaryKey.BuildList(testTypes, false);

            if (inSearchText != null)
                sqlCmd += " AND testtypes.Name LIKE @SearchText";

            Query q = new Query(inConnMgr, sqlCmd, "badgetypes", false);
            q.AddInputParameter("@Deprecated", false);
            if (inSearchText != null)
                q.AddInputParameter("@SearchText", "%" + inSearchText + "%");
            DataTable table = q.Run();
            q.Close();

            List<PrimaryKey> types = PrimaryKey.BuildKeyList(table);
            MailingList.LoadContactsForBadgeTypes(inConnMgr, outContacts, inListKey, inRepeatOptions, options, inDivs, types, logger);
        }

        /// <summary>
        /// Finds contacts who receive polygraph reports: poly_reports names the email, and
        /// poly_auths gives the test type and contract. With a division scope, the contract's
        /// division is used, or the client's when the contract has none.
        /// </summary>
        private static void LoadContactsForPolys(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, List<PrimaryKey> inTestTypes, HQ.App.Logger logger)
        {
            String sqlCmd = "SELECT maillist_items.PK_Index, OwnerKey, SentCount," +
                "FName, LName, Title, Address, LastSent, DoNotSend, contacts.PK_Index AS ContactKey " +
                "FROM poly_reports " +
                "INNER JOIN poly_auths ON poly_reports.FK_PolyAuths=poly_auths.PK_Index " +
                "INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
                "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
                "INNER JOIN emails ON poly_reports.FK_Emails=emails.PK_Index " +
                "INNER JOIN contacts ON emails.FK_Contacts=contacts.PK_Index " +
                "LEFT JOIN maillist_items ON maillist_items.OwnerKey=contacts.PK_Index WHERE contacts.Active=@Active " +
                    "AND poly_auths.FK_TestTypes IN " + PrimaryKey.BuildList(inTestTypes, false) +
                    "   AND Owner=@Owner AND FK_MailList=@FK_MailList";

            if (inDivs != null)
            {
                String divs = PrimaryKey.BuildList(inDivs, false);
                sqlCmd += " AND (contracts.FK_Divisions IN " + divs + " OR (contracts.FK_Divisions IS NULL AND clients.FK_Divisions IN " + divs + "))";
            }

            Query q = new Query(inConnMgr, sqlCmd, "maillist_items", false);
            q.AddInputParameter("@Active", true);
            q.AddInputParameter("@Owner", (Int32)PrimaryKey.EOwner.eContact);
            q.AddInputParameter("@FK_MailList", inListKey);
            DataTable table = q.Run();
            q.Close();

            foreach (DataRow row in table.Rows)
            {
                SetupContact(row, outContacts, inRepeatOptions, options, PrimaryKey.EOwner.eContact, logger);
            }
        }

        /// <summary>
        /// Uses the list's test-type items and passes divisions as null, so no division filter
        /// applies.
        /// </summary>
        private static void LoadPolys(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, HQ.App.Logger logger)
        {
            List<PrimaryKey> types = MailingList.GetItems(inConnMgr, inListKey, PrimaryKey.EOwner.eTestType);
            MailingList.LoadContactsForPolys(inConnMgr, outContacts, inListKey, inRepeatOptions, options, null, types, logger);
        }

        /// <summary>
        /// Selects non-deprecated test types whose Type is ePolygraph, optionally searched by
        /// description; the active flag plays no part.
        /// </summary>
        private static void LoadPolys(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, bool? inActive, String inSearchText, HQ.App.Logger logger)
        {
            String sqlCmd = "SELECT PK_Index FROM testtypes WHERE testtypes.Deprecated=@Deprecated AND `Type`=@Type";

            if (inSearchText != null)
                sqlCmd += " AND Descr LIKE @SearchText";

            Query q = new Query(inConnMgr, sqlCmd, "testtypes", false);
            q.AddInputParameter("@Deprecated", false);
            q.AddInputParameter("@Type", (Int32)Tests.ETestTypes.ePolygraph);
            if (inSearchText != null)
                q.AddInputParameter("@SearchText", "%" + inSearchText + "%");
            DataTable table = q.Run();
            q.Close();
            List<PrimaryKey> types = PrimaryKey.BuildKeyList(table);
            MailingList.LoadContactsForPolys(inConnMgr, outContacts, inListKey, inRepeatOptions, options, inDivs, types, logger);
        }

        /// <summary>
        /// Expands the list's group items to their members.
        /// </summary>
        private static void LoadGroups(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, HQ.App.Logger logger)
        {
            List<PrimaryKey> groups = MailingList.GetItems(inConnMgr, inListKey, PrimaryKey.EOwner.eGroup);
            MailingList.LoadContactsForGroups(inConnMgr, outContacts, inListKey, inRepeatOptions, options, inDivs, groups, logger);
        }

        /// <summary>
        /// Takes every group, or only those whose name or category contains the search text.
        /// </summary>
        private static void LoadGroups(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, bool? inActive, String inSearchText, HQ.App.Logger logger)
        {
            String sqlCmd = "SELECT PK_Index FROM empgroups";

            if (inSearchText != null)
                sqlCmd += " WHERE (Name LIKE @SearchText OR Category LIKE @SearchText)";

            Query q = new Query(inConnMgr, sqlCmd, "empgroups", false);
            if (inSearchText != null)
                q.AddInputParameter("@SearchText", "%" + inSearchText + "%");
            DataTable table = q.Run();
            q.Close();
            List<PrimaryKey> groups = PrimaryKey.BuildKeyList(table);
            MailingList.LoadContactsForGroups(inConnMgr, outContacts, inListKey, inRepeatOptions, options, inDivs, groups, logger);
        }

        /// <summary>
        /// Builds recipients from group members, whose name, title and email are stored as
        /// per-member field rows. Each column is a scalar subquery that picks the member's value
        /// for a field with either of two accepted names. If a member has more than one matching
        /// field, the subquery returns several rows and the query fails. Items use Owner eGroup
        /// with the member key, which keeps them apart from contact items.
        /// </summary>
        private static void LoadContactsForGroups(ConnMgr inConnMgr, List<ContactData> outContacts, PrimaryKey inListKey, RepeatOptions inRepeatOptions, MailListOptions options, List<PrimaryKey> inDivs, List<PrimaryKey> inGroups, HQ.App.Logger logger)
        {
            if (inGroups == null)
                return;

            // Accepted field names, written as SQL literals; for example, a field called 'First
            // Name' fills FName.
            String fname = "'FName','First Name'";
            String lname = "'LName','Last Name'";
            String fullname = "'Name', 'Full Name'";
            String title = "'Title', 'Position'";
            String email = "'Email','Email Address'";
            String sqlCmd = "SELECT DISTINCT maillist_items.PK_Index, OwnerKey, SentCount," +
                "LastSent, DoNotSend, empgroupmems.PK_Index AS ContactKey," +
                "(SELECT TextValue FROM empgroupmemfields LEFT JOIN empgroupfields ON empgroupmemfields.FK_EmpGroupFields=empgroupfields.PK_Index WHERE FK_EmpGroupMems=empgroupmems.PK_Index AND empgroupfields.Name IN (" + fname + ")) AS FName," +
                "(SELECT TextValue FROM empgroupmemfields LEFT JOIN empgroupfields ON empgroupmemfields.FK_EmpGroupFields=empgroupfields.PK_Index WHERE FK_EmpGroupMems=empgroupmems.PK_Index AND empgroupfields.Name IN (" + lname + ")) AS LName," +
                "(SELECT TextValue FROM empgroupmemfields LEFT JOIN empgroupfields ON empgroupmemfields.FK_EmpGroupFields=empgroupfields.PK_Index WHERE FK_EmpGroupMems=empgroupmems.PK_Index AND empgroupfields.Name IN (" + fullname + ")) AS Name," +
                "(SELECT TextValue FROM empgroupmemfields LEFT JOIN empgroupfields ON empgroupmemfields.FK_EmpGroupFields=empgroupfields.PK_Index WHERE FK_EmpGroupMems=empgroupmems.PK_Index AND empgroupfields.Name IN (" + title + ")) AS Title," +
                "(SELECT TextValue FROM empgroupmemfields LEFT JOIN empgroupfields ON empgroupmemfields.FK_EmpGroupFields=empgroupfields.PK_Index WHERE FK_EmpGroupMems=empgroupmems.PK_Index AND empgroupfields.Name IN (" + email + ")) AS Address " +
                "FROM empgroupmems " +
                "LEFT JOIN maillist_items ON maillist_items.Owner=@Owner AND maillist_items.OwnerKey=empgroupmems.PK_Index AND FK_MailList=@FK_MailList " +
                "WHERE empgroupmems.FK_Groups IN " + PrimaryKey.BuildList(inGroups, false);

            Query q = new Query(inConnMgr, sqlCmd, "empgroupmems", false);
            q.AddInputParameter("@Owner", (Int32)PrimaryKey.EOwner.eGroup);
            q.AddInputParameter("@FK_MailList", inListKey);
            DataTable table = q.Run();
            q.Close();

            foreach (DataRow row in table.Rows)
            {
                MailingList.SetupContact(row, outContacts, inRepeatOptions, options, PrimaryKey.EOwner.eGroup, logger);
            }
        }

        /// <summary>
        /// Sends the message to every contact not marked DoNotSend or Skip and records each send in
        /// maillist_items. It first decides between one combined message (the sender in To, all
        /// recipients in Bcc, shared attachments) and a personalised message per contact. The
        /// report Query q is created on first use and shared with the GetReportsFor helpers, and
        /// upq is reused for every item update or insert.
        /// </summary>
        private static void SendToContacts(ConnMgr inConnMgr, MailListOptions options, MailingList.EAttachmentOptions attOptions, List<ReportData> generalAttachments, List<ContactData> contacts, HQ.App.Logger logger)
        {
            if (contacts == null || contacts.Count == 0)
                return;

            // HTML is resolved through the parent chain. With no template anywhere, nothing is
            // sent and no item is touched.
            String html = options.HTML;
            if (html == null)
            {
                return;
            }

            // The update keys on the item's primary key. The insert uses the INSERT ... SET form
            // and creates an item for a contact mailed for the first time.
            String update = "UPDATE maillist_items SET LastSent=@LastSent, SentCount=@SentCount " +
                "WHERE " + PrimaryKey.WhereClause;
            String insert = "INSERT maillist_items SET FK_MailList=@FK_MailList, Owner=@Owner, OwnerKey=@OwnerKey, " +
                "LastSent=@LastSent, SentCount=@SentCount";
            NonQuery upq = new NonQuery(inConnMgr);
            Query q = null;
            int found = 0;

            // Combining is allowed only when every recipient would get identical content. Any
            // report attachment flag, a single contact, or any placeholder in the template forces
            // one message per contact. Example: 40 contacts, no flags and a template without
            // placeholders give one message with 40 Bcc addresses.
            bool combineEmails = true;
            // eAttachReports covers both bits, so eAttachIRs or eAttachDARs alone already turns
            // combining off.
            if ((attOptions & MailingList.EAttachmentOptions.eAttachReports) != 0)
                combineEmails = false;
            List<Attachment> groupAttachments = null;
            List<Stream> groupStreams = null;
            if (contacts.Count == 1)
                combineEmails = false;
            else if (html.Contains("{FirstName}"))
                combineEmails = false;
            else if (html.Contains("{LastName}"))
                combineEmails = false;
            else if (html.Contains("{Title}"))
                combineEmails = false;
            else if (html.Contains("{Body}"))
                combineEmails = false;

            // The port comes from MAIL_SMTPPort as in EmailManager (25 when it is missing or not a
            // number).
            int smtpPort;
            if (!int.TryParse(inConnMgr.GetServerValue("MAIL_SMTPPort", "25"), out smtpPort))
                smtpPort = 25;
            // One SmtpClient is created here and reused for every message sent by this call.
            SmtpClient smtpClient = new SmtpClient(inConnMgr.GetServerValue("MAIL_SMTPServer", "smtp.mailhost.example"), smtpPort);
            smtpClient.Credentials = new NetworkCredential(inConnMgr.GetServerValue("MAIL_Username", "mailer@mailhost.example"), inConnMgr.GetServerValue("MAIL_Password", "<password>"));
            // In combined mode the sender is also the visible recipient, so contacts do not see
            // each other's addresses.
            MailMessage email = combineEmails ? new MailMessage(options.From, options.From, options.Subject, html) : null;
            if (email != null)
            {
                email.IsBodyHtml = true;

                // Shared attachments are added once; their streams and attachments are kept so
                // they can be disposed after the group send.
                if (generalAttachments != null && generalAttachments.Count() > 0)
                {
                    groupAttachments = new List<Attachment>();
                    groupStreams = new List<Stream>();
                    foreach (var data in generalAttachments)
                    {
                        MemoryStream stream = new MemoryStream(data.data);
                        groupStreams.Add(stream);
                        // Every attachment, whether document or report, is labelled
                        // application/pdf.
                        Attachment attachment = new Attachment(stream, data.name, "application/pdf");
                        groupAttachments.Add(attachment);
                        email.Attachments.Add(attachment);
                    }
                }
            }

            // In combined mode the loop only gathers Bcc addresses and records items; the send
            // happens after the loop.
            foreach (ContactData data in contacts)
            {
                // DoNotSend and Skip entries are neither sent, counted nor recorded.
                if (!data.DoNotSend && !data.Skip)
                {
                    // Only a minimal check is made: the address must be non-empty and contain '@'.
                    // An address MailAddress rejects later throws, and the outer catch logs it for
                    // that contact.
                    if (data.EmailAddress == null || data.EmailAddress.Length == 0 || !data.EmailAddress.Contains('@'))
                    {
                        if (logger != null)
                            logger.Warning(String.Format("Invalid email address for {0} {1} ({2})", data.FirstName, data.LastName, data.Title));
                        continue;
                    }

                    try
                    {
                        if (combineEmails)
                        {
                            email.Bcc.Add(data.EmailAddress);
                        }
                        else
                        {
                            // The template is reloaded for every contact because html still holds
                            // the previous contact's substituted text.
                            html = options.HTML;
                            // Without a Body value, the {Body} placeholder stays in the text as
                            // written.
                            if (options.Body != null)
                                html = html.Replace("{Body}", options.Body);

                            // String.Replace with a null value removes the placeholder, so a
                            // missing first name leaves an empty spot.
                            html = html.Replace("{FirstName}", data.FirstName);
                            html = html.Replace("{LastName}", data.LastName);
                            html = html.Replace("{Title}", data.Title);

                            email = new MailMessage(options.From, data.EmailAddress, options.Subject, html);
                            email.IsBodyHtml = true;

                            List<Stream>   streams    = null;
                            List<Attachment> attachments = null;
                            // Reports are gathered only for contact-owned entries; group members
                            // get just the shared attachments.
                            if ((attOptions & MailingList.EAttachmentOptions.eAttachReports) != 0 &&
                                data.Owner == PrimaryKey.EOwner.eContact)
                            {
                                logger?.Debug("Preparing reports for " + data.EmailAddress);
                                // The report window starts yesterday for a first send and
                                // otherwise at midnight of the last send day. Example: today is
                                // day 10 and LastSent is day 7 at 15:00; (day 7 minus day 10).Days
                                // is -3, so fromDate is day 7 at 00:00.
                                DateTime fromDate = DateTime.Today.AddDays(-1);
                                if (data.LastSent != null)
                                    fromDate = DateTime.Today.AddDays((data.LastSent.Value.Date - DateTime.Today).Days);
                                String sql = "SELECT FK_Clients, FK_Contracts, FK_Sites FROM contacts WHERE PK_Index=@OwnerKey";
                                // One Query is reused here, and the helpers below Reset it many
                                // times. Each result DataTable is read before the next Reset.
                                if (q == null)
                                    q = new Query(inConnMgr, sql, "contacts", false);
                                else
                                    q.Reset(sql);
                                q.AddInputParameter("@OwnerKey", data.OwnerKey);
                                DataTable table = q.Run();
                                // Exactly one contact row is required; otherwise no reports are
                                // attached.
                                if (table.Rows.Count == 1)
                                {
                                    DataRow row = table.Rows[0];
                                    List<ReportData> reports = new List<ReportData>();
                                    // Only the first link that is set is used, in the order
                                    // client, contract, site. A client covers its open contracts,
                                    // and each contract covers its active sites.
                                    if (!row.IsNull("FK_Clients"))
                                    {
                                        PrimaryKey key = new PrimaryKey(row, "FK_Clients", PrimaryKey.EOwner.eUnknown);
                                        MailingList.GetReportsForClient(inConnMgr, reports, key, fromDate, attOptions, q);
                                    }
                                    else if (!row.IsNull("FK_Contracts"))
                                    {
                                        PrimaryKey key = new PrimaryKey(row, "FK_Contracts", PrimaryKey.EOwner.eUnknown);
                                        MailingList.GetReportsForContract(inConnMgr, reports, key, fromDate, attOptions, q);
                                    }
                                    else if (!row.IsNull("FK_Sites"))
                                    {
                                        PrimaryKey key = new PrimaryKey(row, "FK_Sites", PrimaryKey.EOwner.eUnknown);
                                        MailingList.GetReportsForSite(inConnMgr, reports, key, fromDate, attOptions, q);
                                    }

                                    // Each report PDF becomes its own attachment, and its stream
                                    // is tracked so it can be closed after sending.
                                    if (reports?.Count > 0)
                                    {
                                        if (streams == null)
                                            streams = new List<Stream>();
                                        if (attachments == null)
                                            attachments = new List<Attachment>();
                                        foreach (ReportData rep in reports)
                                        {
                                            MemoryStream stream = new MemoryStream(rep.data);
                                            streams.Add(stream);
                                            Attachment attachment = new Attachment(stream, rep.name, "application/pdf");
                                            attachments.Add(attachment);
                                            email.Attachments.Add(attachment);
                                        }

                                        reports = null;
                                    }
                                }
                            }

                            // Shared attachments are rebuilt from the byte arrays for each
                            // message, because each message's attachments are disposed after its
                            // send.
                            if (generalAttachments != null && generalAttachments.Count() > 0)
                            {
                                if (attachments == null)
                                    attachments = new List<Attachment>();
                                if (streams == null)
                                    streams = new List<Stream>();
                                foreach (var data2 in generalAttachments)
                                {
                                    MemoryStream stream = new MemoryStream(data2.data);
                                    streams.Add(stream);
                                    Attachment attachment = new Attachment(stream, data2.name, "application/pdf");
                                    attachments.Add(attachment);
                                    email.Attachments.Add(attachment);
                                }
                            }

                            try
                            {
                                logger?.Log($"Sending email to {data.EmailAddress} with {email.Attachments.Count} attachment(s)");
                                // A send failure is only logged; the contact is still counted and
                                // its item updated below.
                                smtpClient.Send(email);

                                email = null;
                            }
                            catch (Exception ex)
                            {
                                if (logger != null)
                                    logger.Error(ex, "Error while sending email to " + data.EmailAddress);
                            }

                            // Attachments are disposed before their streams are closed. Errors in
                            // either step are ignored so that one bad stream cannot stop the run.
                            try
                            {
                                if (attachments != null)
                                {
                                    foreach (Attachment attachment in attachments)
                                        attachment.Dispose();
                                }
                            }
                            catch
                            {
                            } // ignore

                            try
                            {
                                if (streams != null)
                                {
                                    foreach (Stream stream in streams)
                                        stream.Close();
                                }
                            }
                            catch
                            {
                            } // ignore
                        }

                        // found counts Bcc additions in combined mode and per-contact send
                        // attempts otherwise.
                        found++;

                        // The in-memory count is incremented first and then stored as the new
                        // SentCount.
                        data.SentCount++;

                        // An existing item is updated in place. A new one is inserted, and the key
                        // Run returns is stored on the contact.
                        if (data.MLItemKey != null)
                        {
                            upq.Reset(update);
                            data.MLItemKey.AddWhereParms(upq);
                            upq.AddInputParameter("@LastSent", DateTime.Now);
                            upq.AddInputParameter("@SentCount", data.SentCount);
                            upq.Run();
                        }
                        else
                        {
                            try
                            {
                                upq.Reset(insert);
                                upq.AddInputParameter("@LastSent", DateTime.Now);
                                upq.AddInputParameter("@SentCount", data.SentCount);
                                upq.AddInputParameter("@FK_MailList", options.Key);
                                upq.AddInputParameter("@Owner", (Int32)data.Owner);
                                upq.AddInputParameter("@OwnerKey", data.OwnerKey);
                                data.MLItemKey = upq.Run(data.MLItemKey);
                            }
                            catch (Exception ex)
                            {
                                // An insert that hits an existing item fails with a message
                                // starting 'Duplicate entry' and is ignored silently; any other
                                // failure is logged.
                                if (!ex.Message.StartsWith("Duplicate entry"))
                                {
                                    logger?.Error(ex, String.Format("Error processing {0} {1} {2}",
                                        data.FirstName, data.LastName, data.EmailAddress));
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // An error for one contact is logged, and the loop continues with the next
                        // contact.
                        if (logger != null)
                            logger.Error(ex, String.Format("Error processing {0} {1} {2}",
                                data.FirstName, data.LastName, data.EmailAddress));
                    }
                }
            }

            // The combined message goes out once, after all Bcc addresses are gathered, and only
            // if at least one contact qualified. Per-contact messages never have Bcc entries, so
            // they are never sent here.
            if (email != null && email.Bcc.Count > 0)
            {
                try
                {
                    smtpClient.Send(email);
                }
                catch (Exception ex)
                {
                    if (logger != null)
                        logger.Error(ex, "Error while sending group email");
                }

                try
                {
                    if (groupAttachments != null)
                    {
                        foreach (Attachment attachment in groupAttachments)
                            attachment.Dispose();
                    }
                }
                catch
                {
                } // ignore

                try
                {
                    if (groupStreams != null)
                    {
                        foreach (Stream stream in groupStreams)
                            stream.Close();
                    }
                }
                catch
                {
                } // ignore
            }

            if (logger != null)
                logger.Log("Sent email(s) to " + found.ToString() + " contacts.");

            // Both queries may have been reused many times; each is closed once here.
            upq?.Close();
            q?.Close();
        }

        /// <summary>
        /// Collects reports for every contract of the client whose status is below eCompleted,
        /// passing each to GetReportsForContract with the shared Query.
        /// </summary>
        private static void GetReportsForClient(ConnMgr inConnMgr, List<ReportData> att, PrimaryKey client, DateTime reportDate, MailingList.EAttachmentOptions opts, Query q)
        {
            String sql = "SELECT PK_Index FROM contracts WHERE FK_Clients=@PK_Index AND contracts.Status<@Status";
            q.Reset(sql);
            client.AddWhereParms(q);
            q.AddInputParameter("@Status", (Int32)Contract.EStatus.eCompleted);
            DataTable table = q.Run();
            if (table.Rows.Count == 0)
                return;

            // Each contract call resets q, which is possible because this table was fully read
            // before the loop began.
            foreach (DataRow row in table.Rows)
            {
                PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                MailingList.GetReportsForContract(inConnMgr, att, key, reportDate, opts, q);
            }
        }

        /// <summary>
        /// Adds contract-level incidents (those not tied to a site) dated on or after reportDate,
        /// then does the same for each active site of the contract.
        /// </summary>
        private static void GetReportsForContract(ConnMgr inConnMgr, List<ReportData> att, PrimaryKey contract, DateTime reportDate, MailingList.EAttachmentOptions opts, Query q)
        {
            String sql = "SELECT PK_Index FROM incidents WHERE ReportDate>=@ReportDate AND FK_Contracts=@PK_Index AND FK_Sites IS NULL";
            // The Summary filter depends on the flags. Both IRs and DARs take every incident; DARs
            // alone keep summaries starting 'Daily Activity Report'; IRs alone keep the rest.
            // Example: opts = eAttachDARs (2) gives 2 & 3 = 2, which is not 3, and the DAR bit is
            // set, so the LIKE filter is added.
            if ((opts & MailingList.EAttachmentOptions.eAttachReports) != MailingList.EAttachmentOptions.eAttachReports)
            {
                if ((opts & MailingList.EAttachmentOptions.eAttachDARs) != 0)
                    sql += " AND Summary LIKE 'Daily Activity Report%'";
                else
                    sql += " AND Summary NOT LIKE 'Daily Activity Report%'";
            }

            q.Reset(sql);
            contract.AddWhereParms(q);
            q.AddInputParameter("@ReportDate", reportDate);
            DataTable table = q.Run();
            foreach (DataRow row in table.Rows)
            {
                PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                att.Add(MailingList.GetReport(inConnMgr, key));
            }

            sql = "SELECT PK_Index FROM sites WHERE FK_Contracts=@PK_Index AND sites.Status=@Status";
            q.Reset(sql);
            contract.AddWhereParms(q);
            q.AddInputParameter("@Status", (Int32)Site.EStatus.eActive);
            table = q.Run();
            if (table.Rows.Count == 0)
                return;

            foreach (DataRow row in table.Rows)
            {
                PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                MailingList.GetReportsForSite(inConnMgr, att, key, reportDate, opts, q);
            }
        }

        /// <summary>
        /// Adds site incidents dated on or after reportDate, using the same Summary filter as for
        /// contracts.
        /// </summary>
        private static void GetReportsForSite(ConnMgr inConnMgr, List<ReportData> att, PrimaryKey site, DateTime reportDate, MailingList.EAttachmentOptions opts, Query q)
        {
            String sql = "SELECT PK_Index FROM incidents WHERE ReportDate>=@ReportDate AND FK_Sites=@PK_Index";
            if ((opts & MailingList.EAttachmentOptions.eAttachReports) != MailingList.EAttachmentOptions.eAttachReports)
            {
                if ((opts & MailingList.EAttachmentOptions.eAttachDARs) != 0)
                    sql += " AND Summary LIKE 'Daily Activity Report%'";
                else
                    sql += " AND Summary NOT LIKE 'Daily Activity Report%'";
            }

            q.Reset(sql);
            site.AddWhereParms(q);
            q.AddInputParameter("@ReportDate", reportDate);
            DataTable table = q.Run();
            foreach (DataRow row in table.Rows)
            {
                PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                att.Add(MailingList.GetReport(inConnMgr, key));
            }
        }

        /// <summary>
        /// Loads one incident with the names of its employee, supervisor, site, contract, address,
        /// location and offense. It renders the IncidentRpt report to PDF through ReportProxy and
        /// returns the bytes named after the incident's Summary.
        /// </summary>
        private static MailingList.ReportData GetReport(ConnMgr inConnMgr, PrimaryKey inReportKey)
        {
            String sqlCmd = "SELECT incidents.*," +
                "employees.LastName, employees.FirstName,supervisors.LastName AS SupLName, supervisors.FirstName AS SupFName," +
                "sites.Name AS SiteName, contracts.Name AS ContractName," +
                "addresses.Descr AS AddressName, addresses.Address, addresses.City, addresses.State, addresses.Zip," +
                "ir_locations.Descr AS IRLoc, ir_offenses.Descr AS IROffense " +
                "FROM incidents " +
                "LEFT JOIN employees ON incidents.FK_Employees=employees.PK_Index " +
                "LEFT JOIN employees AS supervisors ON incidents.Supervisor=supervisors.PK_Index " +
                "LEFT JOIN contracts ON incidents.FK_Contracts=contracts.PK_Index " +
                "LEFT JOIN sites ON incidents.FK_Sites=sites.PK_Index " +
                "LEFT JOIN addresses ON incidents.FK_Addresses=addresses.PK_Index " +
                "LEFT JOIN ir_locations ON incidents.FK_IRLoc=ir_locations.PK_Index " +
                "LEFT JOIN ir_offenses ON incidents.FK_IROffense=ir_offenses.PK_Index " +
                "WHERE incidents.PK_Index=@PK_Index";
            Query q = new Query(inConnMgr, sqlCmd, "incidents", false);
            q.AddInputParameter("@PK_Index", inReportKey);
            DataTable table = q.Run();
            q.Close();

            ReportProxy report = new ReportProxy("HQ.Reports.IncidentRpt", table, inConnMgr, true, null, null);
            Stream stream = report.ExportToStream(ReportProxy.EFormat.ePDF);
            MailingList.ReportData att = new MailingList.ReportData();
            // The file name is the Summary text plus '.pdf'.
            att.name = $"{table.Rows[0]["Summary"]}.pdf";
            // The buffer is sized to the stream's length and filled by a single Read.
            att.data = new byte[stream.Length];
            stream.Read(att.data, 0, att.data.Length);
            stream.Dispose();
            report.Dispose();
            return att;
        }

    }
}
