/*
 * Declares the option flags, repeat settings and record types the mailing list runner uses.
 * MailListOptions holds a list's own HTML, Subject, From and Repeat, and falls back to its
 * parent's value when one is missing. RepeatOptions turns Repeat, RepeatPeriod, RepeatCount and
 * the stored NextRun into a send cutoff, a repeat cap and the next scheduled run. ContactData
 * carries one recipient from the loaders to the sender, and ReportData carries one named file in
 * memory.
 */
using System;
using System.Data;
using System.Net.Mail;
using HQ.Reports;

using HQ.App;

namespace HQ
{
    internal partial class MailingList
    {
        #region "types"
        /// <summary>
        /// Report attachment flags. eAttachReports is both bits (3), which the report queries treat
        /// as no Summary filter.
        /// </summary>
        [Flags]
        public enum EAttachmentOptions {
            eNone        = 0x00000,
            eAttachIRs   = 0x00001,
            eAttachDARs  = 0x00002,
            eAttachReports = eAttachIRs | eAttachDARs,
        };

        /// <summary>
        /// Each source value combines one category bit (0x100000 and up) with modifier bits.
        /// eBaseOptions is the OR of all seven category bits, so masking with it leaves only the
        /// category. Example: eSecurity|eEnding is 0x1002000 and masks to 0x1000000.
        /// </summary>
        [Flags]
        public enum ESource {
            eNone             = 0x00000,
            ePending          = 0x00001,
            eActive           = 0x00002,
            eInactive         = 0x00004,              // Cannot filter by active AND inactive
            eSpecific         = 0x00008,              // Use with types
            eTestTypes        = 0x00400,              // Badges & badge types only, test types must be for a test of Polygraph Type
            eSearch           = 0x00800,              // Extended saved search, search criteria entered by user
            eStarting         = 0x01000,              // Contracts only, use with eActive/eInactive
            eEnding           = 0x02000,              // Contracts & Badges only, "eActive/eInactive" is the true active state of the contract. "eStarting/eEnding" are additional filters to refine eActive/eInactive
            eContacts         = 0x0100000,
            eClients          = 0x0200000,
            eBadgeTypes       = 0x0400000,
            ePolygraphs       = 0x0800000,
            eSecurity         = 0x1000000,
            eGroup            = 0x2000000,
            eBadges           = 0x4000000,
            eBaseOptions      = 0x7F00000,
        };

        /// <summary>
        /// How often a list sends. eInherit defers to the parent list; a root left at eInherit
        /// makes RepeatOptions.Setup throw.
        /// </summary>
        public enum ERepeat {
            eInherit     = 0x0,
            eOneTime     = 0xA,
            eOneTimeNew  = 0xB,
            ePeriod      = 0x14,
            ePeriodNew   = 0x15,
        };

        /// <summary>
        /// The period used by ePeriod and ePeriodNew, read from a byte column.
        /// </summary>
        public enum ERepeatPeriod {
            eDaily    = 0x00,
            eWeekly   = 0x01,
            eMonthly  = 0x02,
            eQuarterly= 0x03,
            eYearly   = 0x04,
        }

        /// <summary>
        /// Per-list settings with inheritance. Own values live in the m-fields, and the getters
        /// fall back through Parent when a value is null. Example: a child with no Subject under a
        /// parent that has one returns the parent's Subject.
        /// </summary>
        public class MailListOptions {
            private ERepeat         mRepeat;
            private String          mHTML;
            private String          mSubject;
            private String          mFrom;

            public MailListOptions Parent { get; set; }
            public HQ.PrimaryKey Key { get; set; }
            public DateTime? LastRun { get; set; }
            public ERepeat Repeat { 
                get 
                {
                    // eInherit is resolved up the Parent chain; if no ancestor sets a mode, the
                    // result is still eInherit.
                    if (this.mRepeat==ERepeat.eInherit) {
                        if (this.Parent == null)
                            return ERepeat.eInherit;
                        else
                            return this.Parent.Repeat;
                    }
                    return this.mRepeat;
                }
                set { this.mRepeat = value; }
            } 
            public String HTML { 
                get 
                {
                    return this.mHTML ?? this.Parent?.HTML;
                }
                set { this.mHTML = value; }
            }
            public String Subject { 
                get 
                {
                    return this.mSubject ?? this.Parent?.Subject;
                }
                set { this.mSubject = value; }
            }
            public String From { 
                get 
                {
                    return this.mFrom ?? this.Parent?.From;
                }
                set { this.mFrom = value; }
            }
            /// <summary>
            /// Body is not read from the row and has no fallback; it stays null unless the caller
            /// sets it.
            /// </summary>
            public String Body { get; set; }

            /// <summary>
            /// Builds root options straight from the database; a missing list makes Rows[0] throw.
            /// </summary>
            public MailListOptions(ConnMgr inConnMgr, PrimaryKey inListKey)
            {
                String sqlCmd = "SELECT * FROM maillist WHERE " + PrimaryKey.WhereClause;
                Query q = new Query(inConnMgr, sqlCmd, "maillist", false);
                inListKey.AddWhereParms(q);
                DataTable table = q.Run();
                q.Close();

                Setup(table.Rows[0], null);
            }

            public MailListOptions(DataRow row, MailListOptions parent)
            {
                Setup(row, parent);
            }

            /// <summary>
            /// Empty strings are turned into null so that a blank field inherits the parent's value
            /// instead of hiding it. LastRun stays null when the column is NULL, which SetupContact
            /// treats as never run.
            /// </summary>
            private void Setup(DataRow row, MailListOptions parent)
            {
                this.Parent = parent;
                this.Key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                if (!row.IsNull("LastRun"))
                    this.LastRun = (DateTime)row["LastRun"];

                this.Repeat = (ERepeat)(Int32)row["Repeat"];
                this.HTML = row["HTML"] as String;
                if (this.mHTML != null && this.mHTML.Length == 0)
                    this.mHTML = null;

                this.Subject = row["Subject"] as String;
                if (this.mSubject != null && this.mSubject.Length == 0)
                    this.mSubject = null;

                this.From = row["From"] as String;
                if (this.mFrom != null && this.mFrom.Length == 0)
                    this.mFrom = null;
            }
        }

        /// <summary>
        /// Send rules derived from a list's repeat settings: the LastSent cutoff, the maximum
        /// number of sends per contact, whether contacts without an item still get the mail, and
        /// the NextRun to store.
        /// </summary>
        public class RepeatOptions{
            public ERepeat Repeat { get; set; }
            public DateTime SendCutoff { get; set; }
            public DateTime? NextRun { get; set; }
            public int MaxRepeat { get; set; }
            public bool SendToNew { get; set; }

            /// <summary>
            /// Loads repeat data from the database, walking ParentList until it finds a list with a
            /// concrete Repeat. RepeatCount and RepeatPeriod come from that list, while NextRun
            /// stays the starting list's. A missing row or the end of the chain returns early
            /// without calling Setup, so the properties keep their defaults.
            /// </summary>
            public RepeatOptions(ConnMgr inConnMgr, PrimaryKey inListKey)
            {
                String sqlCmd = "SELECT ParentList, `Repeat`, RepeatCount, RepeatPeriod, NextRun FROM maillist WHERE " + PrimaryKey.WhereClause;
                Query q = new Query(inConnMgr, sqlCmd, "maillist", false);
                inListKey.AddWhereParms(q);
                DataTable table = q.Run();
                if (table.Rows.Count == 0)
                    return;

                DataRow row = table.Rows[0];

                DateTime? nextRun = row.IsNull("NextRun") ? null : (DateTime?)row["NextRun"];
                this.MaxRepeat = (int)(Int64)row["RepeatCount"];
                this.Repeat = (ERepeat)(Int32)row["Repeat"];
                ERepeatPeriod period = (ERepeatPeriod)(Byte)row["RepeatPeriod"];

                while (this.Repeat == ERepeat.eInherit)
                {
                    if (row.IsNull("ParentList"))
                        return;

                    q.Reset(sqlCmd);
                    q.AddInputParameter("@PK_Index", row["ParentList"]);
                    table = q.Run();
                    if (table.Rows.Count == 0)
                        return;

                    row = table.Rows[0];
                    this.MaxRepeat = (int)(Int64)row["RepeatCount"];
                    this.Repeat = (ERepeat)(Int32)row["Repeat"];
                    period = (ERepeatPeriod)(Byte)row["RepeatPeriod"];
                }
                q.Close();

                this.Setup(period, nextRun);
            }
            
            /// <summary>
            /// The row-based form DoMailList uses. A NULL or zero RepeatCount becomes 99999. Repeat
            /// is inherited through the options' Parent chain, but the period always comes from
            /// this row.
            /// </summary>
            public RepeatOptions(DataRow row, MailListOptions options)
            {
                this.MaxRepeat = row.IsNull("RepeatCount") ? 99999 : (int)(Int64)row["RepeatCount"];
                if (this.MaxRepeat == 0)
                    this.MaxRepeat = 99999;
                this.Repeat = (ERepeat)(Int32)row["Repeat"];
                ERepeatPeriod period = (ERepeatPeriod)(Byte)row["RepeatPeriod"];
                MailListOptions cur = options.Parent;
                while (this.Repeat == ERepeat.eInherit)
                {
                    if (cur == null)
                        break;
                    this.Repeat = cur.Repeat;
                    cur = cur.Parent;
                }

                DateTime? nextRun = row.IsNull("NextRun") ? null : (DateTime?)row["NextRun"];

                this.Setup(period, nextRun);
            }

            /// <summary>
            /// Fills SendCutoff and NextRun. By default the cutoff is ten years ahead, so no
            /// LastSent reaches it, and NextRun is the stored NextRun plus one day (null stays
            /// null). One-time modes cap sends at one; eOneTime clears NextRun, while eOneTimeNew
            /// keeps the extra day. Period modes set the cutoff to one period ago plus a margin.
            /// Unless the mode is a New variant or the stored NextRun is null, they move NextRun
            /// one period past the stored value.
            /// </summary>
            private void Setup(ERepeatPeriod period, DateTime? inCurrentNextRunValue)
            {
                DateTime now = DateTime.Now;
                this.SendCutoff = now.AddYears(10);
                this.NextRun = !inCurrentNextRunValue.HasValue ? (DateTime?)null : inCurrentNextRunValue.Value.AddDays(1);
                switch (this.Repeat)
                {
                    case ERepeat.eInherit:
                        // Reached when neither the list nor any ancestor sets a mode.
                        throw new Exception("ParentRepeat cannot be ERepeat.eInherit");
                    case ERepeat.eOneTime:
                    case ERepeat.eOneTimeNew:
                        this.MaxRepeat = 1;
                        this.SendToNew = this.Repeat == ERepeat.eOneTimeNew;
                        if (this.Repeat == ERepeat.eOneTime)
                            this.NextRun = null;

                        break;
                    case ERepeat.ePeriod:
                    case ERepeat.ePeriodNew:
                        DateTime toDate = !inCurrentNextRunValue.HasValue ? DateTime.Today : inCurrentNextRunValue.Value;
                        // For the New variants NextRun stays at the stored value plus one day, so
                        // the list is due again the next day.
                        this.SendToNew = this.Repeat == ERepeat.ePeriodNew;
                        switch (period)
                        {
                            case ERepeatPeriod.eDaily:
                                // Daily: the cutoff is now minus one day plus four hours. Example:
                                // a run at 09:00 gives a cutoff of yesterday 13:00, so a contact
                                // last sent yesterday at 08:00 is mailed again and one sent at
                                // 14:00 is skipped.
                                this.SendCutoff = now.AddDays(-1);
                                this.SendCutoff = this.SendCutoff.AddHours(4);
                                if (!this.SendToNew && this.NextRun != null)
                                    this.NextRun = toDate.AddDays(1);

                                break;
                            case ERepeatPeriod.eWeekly:
                                this.SendCutoff = now.AddDays(-7);
                                this.SendCutoff = this.SendCutoff.AddHours(12);
                                if (!this.SendToNew && this.NextRun != null)
                                    this.NextRun = toDate.AddDays(7);

                                break;
                            case ERepeatPeriod.eMonthly:
                                // Monthly example: with a stored NextRun of N, NextRun becomes N
                                // plus one month and the cutoff is now minus one month plus four
                                // days.
                                this.SendCutoff = now.AddMonths(-1);
                                this.SendCutoff = this.SendCutoff.AddDays(4);
                                if (!this.SendToNew && this.NextRun != null)
                                    this.NextRun = toDate.AddMonths(1);

                                break;
                            case ERepeatPeriod.eQuarterly:
                                this.SendCutoff = now.AddMonths(-3);
                                this.SendCutoff = this.SendCutoff.AddDays(7);
                                if (!this.SendToNew && this.NextRun != null)
                                    this.NextRun = toDate.AddMonths(3);

                                break;
                            case ERepeatPeriod.eYearly:
                                this.SendCutoff = now.AddYears(-1);
                                this.SendCutoff = this.SendCutoff.AddMonths(1);
                                if (!this.SendToNew && this.NextRun != null)
                                    this.NextRun = toDate.AddYears(1);

                                break;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// One recipient. Skip holds SetupContact's decision, MLItemKey is null until a
        /// maillist_items row exists, and Owner with OwnerKey identify the source record written
        /// when that row is inserted.
        /// </summary>
        public class ContactData {
            public String FirstName { get; set; }
            public String LastName { get; set; }
            public String Title { get; set; }
            public String EmailAddress { get; set; }
            public HQ.PrimaryKey.EOwner Owner { get; set; }
            public HQ.PrimaryKey OwnerKey { get; set; }
            public HQ.PrimaryKey MLItemKey { get; set; }
            public DateTime? LastSent { get; set; }
            public int SentCount { get; set; }
            public bool Skip { get; set; }
            public bool DoNotSend { get; set; }
        };

        /// <summary>
        /// A named attachment held in memory: the file name and the document or PDF bytes.
        /// </summary>
        private class ReportData {
            public byte[] data;
            public String name;
        }
        #endregion
    }
}
