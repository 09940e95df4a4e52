/*
 * Handles a set of menu and button actions of the badging window and defines the row type used by
 * its badge lists. Most handlers take the selected ALListItem from lv_ActiveList or SelectedBadge
 * and return early when nothing, or no badge key, is selected. They then open a dialog or call a
 * Badges, Notes or report helper with mConnMgr, and refresh the view through LoadActiveList or
 * DoSearch. Badge pickup runs through three DoPickup overloads, which end in a note, a PickUpDate
 * update, removal from the active list and a collection receipt. ALListItem holds a badge's data
 * and keeps active-list flags, stored as a bitmask in badge_activelist. It recomputes its column
 * text, icon and colours in UpdateItems.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using System.Text;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;

namespace HQ
{
    public partial class BadgingWindow : Form
    {
        private void mi_ALNotePad_Click(object sender, EventArgs e)
        {
            DoShowNotePad();
        }

        private void exportTestsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Runs the test export for the badge owner type; no list selection is read here.
            Tests.RunTestExport(mConnMgr, PrimaryKey.EOwner.eBadge);
        }

        private void defineExportTestsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the export definition editor for the badge owner type; nothing is refreshed
            // afterwards.
            EditTestExports dlg = new EditTestExports(mConnMgr, PrimaryKey.EOwner.eBadge);
            dlg.ShowDialog(this);
        }

        private void b_SetSearchDateRange_Click(object sender, EventArgs e)
        {
            // The dialog opens with the current mSearchStart and mSearchEnd as its defaults.
            GetTwoDates dlg = new(BadgingLocalization.s_StartEndSearch, BadgingLocalization.s_StartDate, mSearchStart, BadgingLocalization.s_EndDate, mSearchEnd);
            // Cancelling leaves the range, the label and the shown results unchanged.
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            mSearchStart = dlg.Date1;
            mSearchEnd = dlg.Date2;

            l_SearchDateRange.Text = $"{mSearchStart.ToShortDateString()} - {mSearchEnd.ToShortDateString()}";

            // The search reruns with the new range only when there is search text; with an empty
            // box only the label changes.
            if (t_Search.Text.Length > 0)
            {
                DoSearch(t_Search, t_Search.Text);
            }
        }

        private void b_Pickup_Click(object sender, EventArgs e)
        {
            // Copies the selection into a list sized to the selection count, then hands it to the
            // prompting DoPickup overload.
            List<ALListItem> list = new List<ALListItem>(lv_ActiveList.SelectedItems.Count);
            foreach (ALListItem lvi in lv_ActiveList.SelectedItems)
            {
                list.Add(lvi);
            }
            // false means not silent; the flag is passed on unchanged to DoCollectionReceipt.
            DoPickup(list, false);
        }


        /// <summary>
        /// Pickup for one row without any prompt: the collector named in the note is the badge
        /// holder, formatted into s_BadgeCollBy.
        /// </summary>
        private void DoPickup(ALListItem lvi, bool inSilent)
        {
            string name = $"{lvi.FirstName} {lvi.LastName}";
            string msg = String.Format(BadgingLocalization.s_BadgeCollBy, name);
            List<ALListItem> list = new List<ALListItem>(1);
            list.Add(lvi);
            DoPickup(list, msg, inSilent);
        }

        /// <summary>
        /// Asks who collected the badges, builds the note text from the answer and hands off to the
        /// overload that records the pickup.
        /// </summary>
        private void DoPickup(List<ALListItem> list, bool inSilent)
        {
            string ? msg = null;

            string name = "";
            // The prompt is prefilled with a name only when exactly one row is being picked up;
            // for several rows it starts empty. The name is read from the first selected row of
            // lv_ActiveList.
            if (list.Count == 1)
            {
                ALListItem lvi = (ALListItem)lv_ActiveList.SelectedItems[0];
                name = $"{lvi.FirstName} {lvi.LastName}";
            }

            GetString dlg;
            // Reprompts until a non-empty name is entered; Cancel at any point ends the pickup
            // with nothing written.
            while (true)
            {
                dlg = new(GetString.EButtonStyle.eOKCancel, BadgingLocalization.s_CompleteColl, BadgingLocalization.s_CompleteCollMsg, name);
                if (dlg.ShowDialog(this) == DialogResult.Cancel)
                {
                    return;
                }

                if (dlg.String.Length > 0)
                {
                    break;
                }
            }

            // The entered collector name is formatted into s_BadgeCollBy to make the note text.
            msg = String.Format(BadgingLocalization.s_BadgeCollBy, dlg.String);
            DoPickup(list, msg, inSilent);
        }

        /// <summary>
        /// Records the pickup row by row: a note with msg, the PickUpDate update and, for issued
        /// badges, removal from the active list. Then it prints a receipt and reloads the list. One
        /// NonQuery is reset and reused for every row and closed after the loop.
        /// </summary>
        private void DoPickup(List<ALListItem> list, string msg, bool inSilent)
        {
            string cmd = $"UPDATE badges SET PickUpDate=@PickUpDate WHERE {PrimaryKey.WhereClause}";
            NonQuery q = new NonQuery(mConnMgr);

            // Snapshot of the current selection taken before any database work; the same rows go
            // to DoCollectionReceipt after the loop, before LoadActiveList rebuilds the list.
            List<ALListItem> processed = new List<ALListItem>(lv_ActiveList.SelectedItems.Count);
            foreach (ALListItem lvi in lv_ActiveList.SelectedItems)
            {
                processed.Add(lvi);
            }

            foreach (ALListItem lvi in processed)
            {
                // add comment
                try
                {
                    // Each of the three steps sits in its own try with an empty catch, so a
                    // failing note, update or removal does not stop the later steps or the
                    // remaining rows.
                    HQ.Sales.Notes.CreateNote(mConnMgr, msg, HQ.Sales.Notes.EPriority.eLow, HQ.Sales.Notes.EFlags.eNone,
                        null, PrimaryKey.EOwner.eBadge, lvi.BadgeKey);
                }
                catch { }

                try
                {
                    // The in-memory PickupDate is set before the update runs, so the row carries
                    // the new date even if the update then fails.
                    lvi.PickupDate = DateTime.Now;
                    q.Reset(cmd);
                    q.AddInputParameter("@PickUpDate", lvi.PickupDate);
                    lvi.BadgeKey.AddWhereParms(q);
                    q.Run();
                }
                catch { }

                try
                {
                    // Only issued badges, with or without override, leave the active list on
                    // pickup; rows with other statuses stay listed.
                    if (lvi.Status == Badges.EStatus.eIssued || lvi.Status == Badges.EStatus.eIssuedWithOverride)
                    {
                        Badges.RemoveFromActiveList(mConnMgr, lvi.Key, true);
                    }
                }
                catch { }
            }
            q.Close();
            // The receipt gets the snapshot rows, whose PickupDate values were set in the loop
            // above.
            DoCollectionReceipt(processed, inSilent);
            // Reloading last makes the list show the database state after the changes above.
            LoadActiveList();
        }

        private void renewBadgeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DoRenew();
        }

        private void b_SchAdd_Click(object sender, EventArgs e)
        {
            // Opens the schedule element editor with no existing element, for adding one to
            // p_Schedule.
            BadgeSchEditElement dlg = new BadgeSchEditElement(mConnMgr, null, p_Schedule);
            dlg.ShowDialog(this);
        }

        private void b_SchDates_Click(object sender, EventArgs e)
        {
            // Edits the schedule options for p_Schedule in a modal dialog.
            BadgeSchOptions dlg = new BadgeSchOptions(mConnMgr, p_Schedule);
            dlg.ShowDialog(this);
        }

        private void mi_DFWTRIPSTForm_Click(object sender, EventArgs e)
        {
            PrintDFWTRIPSTAck(false);
        }

        private void mi_DFWTRIPAckSP_Click(object sender, EventArgs e)
        {
            PrintDFWTRIPSTAck(true);
        }

        /// <summary>
        /// Prints the acknowledgement form for the selected active-list rows; inSpanish picks the
        /// Spanish report layout. Only badges that have a key and are issued, pre-issued,
        /// pre-issued with override or denied go into the report.
        /// </summary>
        private void PrintDFWTRIPSTAck(bool inSpanish)
        {
            if (lv_ActiveList.SelectedItems.Count == 0)
            {
                MessageBox.Show(this, BadgingLocalization.s_SelBadgesFirst, BadgingLocalization.s_NoSelection);
                return;
            }

            // build badge key list
            StringBuilder bkl = new StringBuilder("(");
            // bkl becomes a SQL IN list of badge indexes; for example, qualifying rows with
            // indexes 12 and 15 give "(12,15)". first stays true until an index is added, and the
            // comma is written only before later entries.
            bool first = true;
            foreach (ALListItem lvi in lv_ActiveList.SelectedItems)
            {
                // Rows without a badge key are skipped.
                if (lvi.BadgeKey == null)
                {
                    continue;
                }

                Badges.EStatus status = (Badges.EStatus)lvi.Status;
                if (!(status == Badges.EStatus.eIssued ||
                        status == Badges.EStatus.ePreIssued ||
                        status == Badges.EStatus.ePreIssuedWithOverride ||
                        status == Badges.EStatus.eDenied))
                {
                    continue;
                }

                if (first)
                {
                    bkl.AppendFormat("{0}", lvi.BadgeKey.Index);
                    first = false;
                }
                else
                {
                    bkl.AppendFormat(",{0}", lvi.BadgeKey.Index);
                }
            }

            // first still being true means no selected row qualified, so there is nothing to
            // print.
            if (first)
            {
                MessageBox.Show(this, BadgingLocalization.s_InvalidSel, BadgingLocalization.s_NoSelection);
                return;
            }

            bkl.Append(")");

            // Employee, client and badge type are left joined, so a badge row still comes back
            // when a related row is missing; the photo join only matches photos dated on or after
            // @PhotoDate.
            string cmd = $"SELECT badges.PK_Index, BadgeNum, FirstName, LastName, MiddleName, DOB, SSN, Photo,clients.Name AS Client, badgetypes.Descr AS TestName FROM badges LEFT JOIN employees ON badges.FK_Employees=employees.PK_Index LEFT JOIN empphotos ON empphotos.FK_Employees=employees.PK_Index AND empphotos.Date>=@PhotoDate LEFT JOIN clients ON badges.FK_Clients=clients.PK_Index LEFT JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index WHERE badges.PK_Index IN {bkl.ToString()} ORDER BY BadgeNum";
            Query q = new(mConnMgr, cmd, "badges", false);
            // @PhotoDate is 14 days before today, so a photo taken 20 days ago is not joined.
            q.AddInputParameter("@PhotoDate", DateTime.Today.AddDays(-14));
            DataTable dt = q.Run();
            q.Close();

            if (dt.Rows.Count == 0)
            {
                MessageBox.Show(this, "No records found. Make sure that there is a recent photo on file.");
                return;
            }

            // The two report names differ only in the Spanish suffix; the same DataTable feeds
            // either one.
            HQ.Reports.ReportProxy mReport = inSpanish ? new HQ.Reports.ReportProxy(@"Badging.DFWTRIPBadgeAckSP", dt, mConnMgr, true) : new HQ.Reports.ReportProxy(@"Badging.DFWTRIPBadgeAck", dt, mConnMgr, true);

            // The printer is looked up under BADGEACKFORM; a null result here, or a null from
            // PrepareToPrint, ends printing without output.
            Printer p = Printer.GetPrinter("BADGEACKFORM", "You have not selected a printer for the Badge Acknowledgement Form.");
            if (p == null)
            {
                return;
            }

            p = p.PrepareToPrint("BADGEACKFORM", "DORLEVIA-TRIP ST Form", "DORLEVIA-TRIP ST Form");
            if (p == null)
            {
                return;
            }

            p.SetupReport(mReport);
            mReport.PrintToPrinter(1, true, 1, 1000);
            mReport.Dispose();
        }

        private void mi_PreIssue_Click(object sender, EventArgs e)
        {
            DoPreIssue();
        }

        private void mi_BackgroundChecks_Click(object sender, EventArgs e)
        {
            DoBackgroundChecks();
        }

        /// <summary>
        /// Opens the background checks window for the selected badge after claiming it; a null
        /// selection, a missing badge key or a null window each end the action quietly.
        /// </summary>
        private void DoBackgroundChecks()
        {
            ALListItem lvi = SelectedBadge;
            if (lvi == null)
            {
                return;
            }

            PrimaryKey bk = lvi.BadgeKey;
            if (bk == null)
            {
                return;
            }

            // ClaimBadge must succeed before checks start; on failure the user is told and nothing
            // else happens.
            if (!ClaimBadge(true))
            {
                MessageBox.Show(this, BadgingLocalization.s_CannotBC, BadgingLocalization.s_BCs);
                return;
            }

            BackgroundChecks.DoBackgroundChecks dlg = mMainForm.ShowBackgroundChecksWindow();
            if (dlg == null)
            {
                return;
            }

            // The badge number is put on the clipboard before Check runs, and only when the row
            // has one.
            if (lvi.BadgeNum != null)
            {
                Clipboard.SetText(lvi.BadgeNum);
            }
            dlg.Check(bk, PrimaryKey.EOwner.eBadge);
        }

        private void b_BackgroundChecks_Click(object sender, EventArgs e)
        {
            DoBackgroundChecks();
        }

        private void mi_Dates_Click(object sender, EventArgs e)
        {
            // Needs both a selected row and a badge key.
            ALListItem ali = SelectedBadge;
            if (ali == null || ali.BadgeKey == null)
            {
                return;
            }

            // The four built-in dates are passed in this order with the row's current values, any
            // of which may be null.
            List<DatesSupport.IDateInfo> dateInfos = new();
            DatesSupport.CDateInfo dateInfo = new DatesSupport.CDateInfo(@"Test Date", ali.TestDate, "Date testing began", DatesSupport.EFlags.eBuiltIn);
            dateInfos.Add(dateInfo);

            dateInfo = new DatesSupport.CDateInfo(@"Issue Date", ali.IssueDate, "Date badge was issued or denied", DatesSupport.EFlags.eBuiltIn);
            dateInfos.Add(dateInfo);

            dateInfo = new DatesSupport.CDateInfo(@"Notifcation Date", ali.NotificationDate, "Date pickup notification was last sent", DatesSupport.EFlags.eBuiltIn);
            dateInfos.Add(dateInfo);

            dateInfo = new DatesSupport.CDateInfo(@"Pickup Date", ali.PickupDate, "Date badge was picked up", DatesSupport.EFlags.eBuiltIn);
            dateInfos.Add(dateInfo);

            ContractDates datesDlg = new ContractDates(mConnMgr, PrimaryKey.EOwner.eBadge, ali.BadgeKey, dateInfos, BadgingLocalization.s_BadgeDates, BadgingLocalization.s_BadgeDatesMsg);
            datesDlg.ShowDialog(this);
        }


        /// <summary>
        /// Marks the selected badge destroyed, touches its active-list item and refreshes whichever
        /// view is showing.
        /// </summary>
        private void DoDestroyBadge()
        {
            ALListItem lvi = SelectedBadge;
            if (lvi == null || lvi.BadgeKey == null)
            {
                return;
            }
            Badges.Destroy(mConnMgr, lvi.BadgeKey);
            // TouchActiveItem takes the active-list key lvi.Key, while Destroy takes the badge
            // key.
            Badges.TouchActiveItem(mConnMgr, lvi.Key);

            // When the active list is in use it is reloaded; otherwise the search reruns with the
            // current text and no source control.
            if (UseActiveList)
            {
                LoadActiveList();
            }
            else
            {
                DoSearch(null, t_Search.Text);
            }
        }

        private void mi_DestroyBadge_Click(object sender, EventArgs e)
        {
            DoDestroyBadge();
        }

        private void mi_BadgeReturned_Click(object sender, EventArgs e)
        {
            DoReturnBadge();
        }

        /// <summary>
        /// Same flow as DoDestroyBadge, but records the badge as returned.
        /// </summary>
        private void DoReturnBadge()
        {
            ALListItem lvi = SelectedBadge;
            if (lvi == null || lvi.BadgeKey == null)
            {
                return;
            }
            Badges.Return(mConnMgr, lvi.BadgeKey);
            Badges.TouchActiveItem(mConnMgr, lvi.Key);

            if (UseActiveList)
            {
                LoadActiveList();
            }
            else
            {
                DoSearch(null, t_Search.Text);
            }
        }

        private void b_BackWeek_Click(object sender, EventArgs e)
        {
            // dayCount is the schedule span in whole days, truncated. If EndDate is 7 days after
            // StartDate, both dates move back 7 days; a span of 6.5 days moves them back 6. Start
            // and end times carry over unchanged.
            int dayCount = (int)(p_Schedule.EndDate - p_Schedule.StartDate).TotalDays;
            p_Schedule.Set(p_Schedule.StartDate.AddDays(-dayCount),
                p_Schedule.EndDate.AddDays(-dayCount),
                p_Schedule.StartTime, p_Schedule.EndTime);
        }

        private void b_CurrentWeek_Click(object sender, EventArgs e)
        {
            int dayCount = (int)(p_Schedule.EndDate - p_Schedule.StartDate).TotalDays;
            // Keeps the span but restarts it today: with a 7-day span the range becomes today
            // through today plus 7.
            p_Schedule.Set(DateTime.Today,
                DateTime.Today.AddDays(dayCount),
                p_Schedule.StartTime, p_Schedule.EndTime);
        }

        private void b_AheadWeek_Click(object sender, EventArgs e)
        {
            // Mirror of b_BackWeek_Click, moving the range forward by its own span.
            int dayCount = (int)(p_Schedule.EndDate - p_Schedule.StartDate).TotalDays;
            p_Schedule.Set(p_Schedule.StartDate.AddDays(dayCount),
                p_Schedule.EndDate.AddDays(dayCount),
                p_Schedule.StartTime, p_Schedule.EndTime);
        }


        private void mi_Annotations_Click(object sender, EventArgs e)
        {
            ALListItem lvi = SelectedBadge;
            if (lvi == null || lvi.BadgeKey == null)
            {
                return;
            }

            Annotations.EditAnnotations dlg = new Annotations.EditAnnotations(mConnMgr, PrimaryKey.EOwner.eBadge, lvi.BadgeKey);
            dlg.ShowDialog(this);
        }

        private void matchImagesToBadgesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only one matcher window exists at a time; a later click brings the open one to the
            // front instead of creating another.
            if (mImageMatcher == null)
            {
                mImageMatcher = new BadgeImageMatcher(mConnMgr);
                mImageMatcher.FormClosed += new FormClosedEventHandler(mImageMatcher_FormClosed);
                mImageMatcher.Show();
            }
            mImageMatcher.BringToFront();
        }

        private void mImageMatcher_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clearing the field on close lets the next menu click create a fresh matcher.
            mImageMatcher = null;
        }

        private void cm_AddDocument_Click(object sender, EventArgs e)
        {
            ALListItem lvi = SelectedBadge;
            if (lvi != null)
            {
                // The document is owned by the employee, with the badge attached as a secondary
                // owner; with no selection nothing happens.
                EditDocument dlg = new EditDocument(mConnMgr, null, new PrimaryKey(26L, PrimaryKey.EOwner.eUnknown), PrimaryKey.EOwner.eEmployee,
                    lvi.EmployeeKey, true, null, true);
                dlg.SetSecondaryOwner(PrimaryKey.EOwner.eBadge, lvi.BadgeKey);
                dlg.ShowDialog(this);
            }
        }

        /// <summary>
        /// One row of the badge lists. A row with an active-list key, built by the first
        /// constructor, shows active-list columns including test date and flag text. A row with a
        /// null key, built by the second constructor, shows search-result columns with client data.
        /// Changes to fields only reach the columns through UpdateItems; SetFlag, ClearFlag and
        /// ClearAllFlags call it themselves, UpdateFlags does not.
        /// </summary>
        protected class ALListItem : PKListItem
        {
            /// <summary>
            /// Icons of il_BadgeList; eImageNone shows no icon.
            /// </summary>
            public enum EImageIndex
            {
                eImageNone = -1,
                eImagePhoto = 0,
                eImageMissing = 1,
                eImageFlag = 2
            }

            /// <summary>
            /// Sub-state of testing; it only affects the background colour of rows whose status is
            /// ePostTesting.
            /// </summary>
            public enum EStatusDetail
            {
                eUnknown,
                ePartial,
                ePartialF,
                ePassed,
                eFailed
            }

            private PrimaryKey mEmployeeKey;
            private PrimaryKey mBadgeKey;
            private PrimaryKey mUserKey;
            private string mBadgeNum;
            private string mFirstName;
            private string mLastName;
            private string mDOB;
            private string mStatusStr;
            private Badges.EStatus mStatus;
            private EStatusDetail mStatusDetail;
            private string mComments;
            private string mBadgeType;
            private string mClient;
            private string mAltClient;
            private string mIssueDateStr;
            /// <summary>
            /// mIssueDateStr caches the short-date text of mIssueDate, empty when it is null; the
            /// IssueDate setter keeps the two in step.
            /// </summary>
            private DateTime? mIssueDate;
            private string mDivisionName;
            private int mSides;
            private DateTime? mTestDate;
            private DateTime? mPickupDate;
            private DateTime? mNotificationDate;
            private bool? mFailed;
            private bool mHasPhoto;
            /// <summary>
            /// Flags set on this row, null until flags are first loaded or set; GetFlags turns it
            /// into a bitmask with bit Index set for each flag.
            /// </summary>
            private List<Badges.ALFlags> mFlags;
            /// <summary>
            /// mVisible_Flag is derived from the flags and mVisible is set through Visible; the row
            /// counts as visible only when both are true.
            /// </summary>
            private bool mVisible_Flag = true;
            private bool mVisible = true;

            /// <summary>
            /// Active-list row keyed by inALKey. The column text handed to the base is replaced by
            /// UpdateItems at the end, after UpdateFlags has worked out FlagText.
            /// </summary>
            public ALListItem(PrimaryKey inALKey, PrimaryKey inEmployeeKey, PrimaryKey inBadgeKey, string inBadgeNum, string inLastName,
                                string inFirstName, string inDOB, Badges.EStatus inStatus, string inStatusStr,
                                EStatusDetail inStatusDetail, DateTime? inIssueDate, string inComments, string inBadgeType, 
                                string inDivisionName, int inSides,
                                DateTime? inTestDate, bool? inFailed, bool inHasPhoto,
                                int inSetFlags, List<Badges.ALFlags> inFlags, DateTime? inPickupDate, DateTime? inNotificationDate)
                : base(inALKey, new string[] {"", inBadgeNum, inLastName, inFirstName, inDOB, inStatusStr, 
                    inIssueDate == null ? "" : ((DateTime)inIssueDate).ToShortDateString(), inComments, inBadgeType, inDivisionName})
            {
                mEmployeeKey = inEmployeeKey;
                mBadgeKey = inBadgeKey;
                mBadgeNum = inBadgeNum;
                mFirstName = inFirstName;
                mLastName = inLastName;
                mDOB = inDOB;
                mStatus = inStatus;
                mStatusStr = inStatusStr;
                mStatusDetail = inStatusDetail;
                mComments = inComments == null ? "" : inComments;
                mBadgeType = inBadgeType;
                mIssueDate = inIssueDate;
                mIssueDateStr = inIssueDate == null ? "" : ((DateTime)inIssueDate).ToShortDateString();
                mDivisionName = inDivisionName;
                mSides = inSides;
                mTestDate = inTestDate;
                mFailed = inFailed;
                mHasPhoto = inHasPhoto;
                mPickupDate = inPickupDate;
                mNotificationDate = inNotificationDate;
                // UpdateFlags must run before UpdateItems so the flag text and the flag error icon
                // are ready.
                UpdateFlags(inSetFlags, inFlags);
                UpdateItems();
            }

            /// <summary>
            /// Search-result row: the base key is null, which makes UpdateItems use the
            /// search-result column layout. Photo, DOB, test date and flags are not set here, so
            /// mHasPhoto stays false and the row shows the eImageMissing icon unless HasPhoto is
            /// set later.
            /// </summary>
            public ALListItem(PrimaryKey inEmployeeKey, PrimaryKey inBadgeKey, DateTime? inIssueDate, DateTime? inPickupDate, DateTime? inNotification, string inBadgeNum, string inLastName,
                string inFirstName, string inClient, Badges.EStatus inStatus, string inStatusStr, EStatusDetail inStatusDetail,
                string inBadgeType, string inAltClient, string inComments, int inSides)
                : base((PrimaryKey)null, new string[] {"", inIssueDate == null ? "" : ((DateTime)inIssueDate).ToShortDateString(),
                    inLastName, inFirstName, inBadgeNum, inClient, inStatusStr, inBadgeType, inAltClient, inComments})
            {
                mEmployeeKey = inEmployeeKey;
                mBadgeKey = inBadgeKey;
                mBadgeNum = inBadgeNum;
                mFirstName = inFirstName;
                mLastName = inLastName;
                mStatus = inStatus;
                mStatusStr = inStatusStr;
                mStatusDetail = inStatusDetail;
                mBadgeType = inBadgeType;
                mClient = inClient;
                mAltClient = inAltClient;
                mIssueDate = inIssueDate;
                mIssueDateStr = inIssueDate == null ? "" : ((DateTime)inIssueDate).ToShortDateString();
                mPickupDate = inPickupDate;
                mNotificationDate = inNotification;
                mSides = inSides;
                UpdateItems();
            }

            public PrimaryKey EmployeeKey
            {
                get { return mEmployeeKey; }
                set { mEmployeeKey = value; }
            }

            public PrimaryKey BadgeKey
            {
                get { return mBadgeKey; }
                set { mBadgeKey = value; }
            }

            public PrimaryKey UserKey
            {
                get { return mUserKey; }
                set { mUserKey = value; }
            }

            public string BadgeNum
            {
                get { return mBadgeNum; }
                set { mBadgeNum = value; }
            }

            public string FirstName
            {
                get { return mFirstName; }
                set { mFirstName = value; }
            }

            public string LastName
            {
                get { return mLastName; }
                set { mLastName = value; }
            }

            public string DOB
            {
                get { return mDOB; }
                set { mDOB = value; }
            }

            public string StatusStr
            {
                get { return mStatusStr; }
                set { mStatusStr = value; }
            }

            public Badges.EStatus Status
            {
                get { return mStatus; }
                set { mStatus = value; }
            }

            public EStatusDetail StatusDetail
            {
                get { return mStatusDetail; }
                set { mStatusDetail = value; }
            }

            /// <summary>
            /// A null value is stored as an empty string, matching the first constructor.
            /// </summary>
            public string Comments
            {
                get { return mComments; }
                set { mComments = value == null ? "" : value; }
            }

            /// <summary>
            /// FlagText and FlagError are filled by ComputeFlagText from the current flags.
            /// </summary>
            public string FlagText { get; set; } = "";

            public bool FlagError { get; set; }
            
            public string BadgeType
            {
                get { return mBadgeType; }
                set { mBadgeType = value; }
            }

            public string Client
            {
                get { return mClient; }
                set { mClient = value; }
            }

            public string AltClient
            {
                get { return mAltClient; }
                set { mAltClient = value; }
            }

            public DateTime? IssueDate
            {
                get { return mIssueDate; }
                // Setting IssueDate also refreshes the cached date text, but the columns only
                // change on the next UpdateItems.
                set { mIssueDate = value; mIssueDateStr = mIssueDate == null ? "" : ((DateTime)mIssueDate).ToShortDateString(); }
            }

            public string Division
            {
                get { return mDivisionName; }
                set { mDivisionName = value; }
            }

            public int Sides
            {
                get { return mSides; }
                set { mSides = value; }
            }

            public DateTime? TestDate
            {
                get { return mTestDate; }
                set { mTestDate = value; }
            }

            public bool? Failed
            {
                get { return mFailed; }
                set { mFailed = value; }
            }

            public bool HasPhoto
            {
                get { return mHasPhoto; }
                set { mHasPhoto = value; }
            }

            public DateTime? PickupDate
            {
                get { return mPickupDate; }
                set { mPickupDate = value; }
            }

            public DateTime? NotificationDate
            {
                get { return mNotificationDate; }
                set { mNotificationDate = value; }
            }

            /// <summary>
            /// Reads true only when both the set visibility and the flag visibility are true;
            /// setting it also recomputes the flag text and the columns.
            /// </summary>
            public bool Visible { 
                get { return mVisible && mVisible_Flag; }
                set { mVisible = value; ComputeFlagText(); UpdateItems(); }
            }
            


            /// <summary>
            /// Sets mVisible_Flag to false when any held flag is not Visible; with no flags list
            /// the row is visible.
            /// </summary>
            private void UpdateVisibility()
            {
                if (mFlags == null)
                {
                    mVisible_Flag = true;
                    return;
                }

                bool visible = true;
                foreach (Badges.ALFlags flag in mFlags)
                {
                    if (!flag.Visible)
                    {
                        visible = false;
                    }
                }
                mVisible_Flag = visible;
            }
            /// <summary>
            /// Replaces the held flags with those in inFlags whose Index bit is set in inSetFlags;
            /// for example, inSetFlags 5 (binary 101) keeps the flags with Index 0 and 2. It does
            /// not call UpdateItems or save.
            /// </summary>
            public void UpdateFlags(int inSetFlags, List<Badges.ALFlags> inFlags)
            {
                // With no flags held and none offered there is nothing to do, and mVisible_Flag
                // and FlagText keep their current values.
                if (mFlags == null)
                {
                    if (inFlags == null || inFlags.Count == 0)
                    {
                        return;
                    }
                }

                // If the bitmask already matches the held flags, the list is kept as is and only
                // visibility and flag text are refreshed.
                if (inSetFlags == GetFlags())
                {
                    UpdateVisibility();
                    ComputeFlagText();
                    return;
                }

                if (mFlags == null)
                {
                    mFlags = new List<Badges.ALFlags>();
                }
                else
                {
                    mFlags.Clear();
                }

                foreach (Badges.ALFlags flag in inFlags)
                {
                    // A flag is kept when its bit is set; flags whose bit is clear are dropped.
                    if ((inSetFlags & (1 << flag.Index)) != 0)
                    {
                        mFlags.Add(flag);
                    }
                }

                UpdateVisibility();
                ComputeFlagText();
            }
            /// <summary>
            /// Bitmask of the held flags, 1 &lt;&lt; Index for each one; 0 when there are none.
            /// </summary>
            private int GetFlags()
            {
                if (mFlags == null || mFlags.Count == 0)
                {
                    return 0;
                }
                int flags = 0;
                if (mFlags != null && mFlags.Count > 0)
                {
                    foreach (Badges.ALFlags flag in mFlags)
                    {
                        flags |= (1 << flag.Index);
                    }
                }
                return flags;
            }

            /// <summary>
            /// A null connection skips the save; the in-memory change already made by the caller
            /// stays.
            /// </summary>
            public void SaveFlags(ConnMgr inConnMgr)
            {
                if (inConnMgr == null)
                {
                    return;
                }
                
                NonQuery q = new NonQuery(inConnMgr);
                SaveFlags(q);
                q.Close();
            }

            /// <summary>
            /// Writes the bitmask to badge_activelist for the row's active-list Key, not the badge
            /// key; the caller owns q and closes it.
            /// </summary>
            public void SaveFlags(NonQuery q)
            {
                string cmd = $"UPDATE badge_activelist SET Flags=@Flags WHERE {PrimaryKey.WhereClause}";
                q.Reset(cmd);
                Key.AddWhereParms(q);
                
                q.AddInputParameter("@Flags", GetFlags());
                q.Exec();
            }

            /// <summary>
            /// Flags are compared by Key, not by reference.
            /// </summary>
            public bool HasFlag(Badges.ALFlags inFlag)
            {
                if (mFlags == null || mFlags.Count == 0)
                {
                    return false;
                }

                foreach (Badges.ALFlags flag in mFlags)
                {
                    if (flag.Key == inFlag.Key)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Adds the flag, saves it and refreshes the row; returns false without saving when the
            /// flag is already held. When the list is null it is created, and the duplicate check
            /// is skipped since nothing is held yet.
            /// </summary>
            public bool SetFlag(Badges.ALFlags inFlag, ConnMgr inConnMgr)
            {
                if (mFlags == null)
                {
                    mFlags = new List<Badges.ALFlags>();
                }
                else if (HasFlag(inFlag))
                {
                    return false;
                }

                mFlags.Add(inFlag);
                SaveFlags(inConnMgr);
                UpdateVisibility();
                ComputeFlagText();
                UpdateItems();
                return true;
            }

            /// <summary>
            /// Removes the first held flag with the same Key and returns true; returns false when
            /// none matched or no flags are held.
            /// </summary>
            public bool ClearFlag(Badges.ALFlags inFlag, ConnMgr inConnMgr)
            {
                if (mFlags == null || mFlags.Count == 0)
                {
                    return false;
                }

                foreach (Badges.ALFlags flag in mFlags)
                {
                    if (flag.Key == inFlag.Key)
                    {
                        // Returning right after Remove keeps the foreach from going on over a
                        // changed list, which would throw.
                        mFlags.Remove(flag);
                        SaveFlags(inConnMgr);
                        UpdateVisibility();
                        ComputeFlagText();
                        UpdateItems();
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// A null list means flags were never loaded or set, so nothing is saved; an empty list
            /// is still saved, writing 0.
            /// </summary>
            public void ClearAllFlags(ConnMgr inConnMgr)
            {
                if (mFlags == null)
                {
                    return;
                }

                mFlags.Clear();
                SaveFlags(inConnMgr);
                UpdateVisibility();
                ComputeFlagText();
                UpdateItems();
            }

            /// <summary>
            /// Clears the flag if it is held, otherwise sets it; either path saves once.
            /// </summary>
            public void ToggleFlag(Badges.ALFlags inFlag, ConnMgr inConnMgr)
            {
                if (!ClearFlag(inFlag, inConnMgr))
                {
                    SetFlag(inFlag, inConnMgr);
                }
            }

            /// <summary>
            /// Badges.ALFlags.ComputeFlagText builds the text and sets error through the ref
            /// argument; the result is kept in FlagError, which UpdateItems turns into the flag
            /// icon.
            /// </summary>
            private void ComputeFlagText()
            {
                bool error = false;
                FlagText = Badges.ALFlags.ComputeFlagText(mFlags, ref error);
                FlagError = error;
            }

            /// <summary>
            /// Rebuilds the column text, the icon and the colours from the fields; the null-Key
            /// layout matches the second constructor's columns.
            /// </summary>
            public override void UpdateItems()
            {
                // The test date only appears in the active-list layout, and is empty when unset.
                string testDate = mTestDate.HasValue ? ((DateTime)mTestDate).ToShortDateString() : "";
                if (Key == null)
                {
                    string[] itemText = new string[] {"", mIssueDateStr, mLastName, mFirstName, mBadgeNum,
                    mClient, mStatusStr, mBadgeType, mAltClient, mComments};
                    SetItems(itemText);
                }
                else
                {
                    string[] itemText = new string[] {"",
                    mBadgeNum, mLastName, mFirstName, mStatusStr, testDate, 
                    mIssueDateStr, mComments, mBadgeType, FlagText, mDivisionName};
                    SetItems(itemText);
                }

                // Icon priority: missing photo first, then a flag error, then no icon when mSides
                // is 0, else the photo icon.
                if (mHasPhoto == false)
                {
                    ImageIndex = (int)EImageIndex.eImageMissing;
                }
                else if (FlagError)
                {
                    ImageIndex = (int)EImageIndex.eImageFlag;
                }
                else if (mSides == 0)
                {
                    ImageIndex = (int)ALListItem.EImageIndex.eImageNone;
                }
                else
                {
                    ImageIndex = (int)EImageIndex.eImagePhoto;
                }

                // Colours are reset to black on white first, so statuses with no case, or an
                // unchanged case, keep the default.
                ForeColor = Color.Black;
                BackColor = Color.White;
                switch (mStatus)
                {
                    case Badges.EStatus.eUnknown:
                    case Badges.EStatus.eRequested:
                    case Badges.EStatus.eMIA:
                    case Badges.EStatus.eIssuing:
                        // unchanged
                        break;
                    // Post-testing rows get a background by detail: yellow for ePartial, orange
                    // for ePartialF, light green for passed, salmon for failed and none for
                    // unknown.
                    case Badges.EStatus.ePostTesting:
                        {
                            switch (mStatusDetail)
                            {
                                default:
                                case EStatusDetail.eUnknown:
                                    break;

                                case EStatusDetail.ePartial:
                                    BackColor = Color.Yellow;
                                    break;

                                case EStatusDetail.ePartialF:
                                    BackColor = Color.Orange;
                                    break;

                                case EStatusDetail.ePassed:
                                    BackColor = Color.LightGreen;
                                    break;

                                case EStatusDetail.eFailed:
                                    BackColor = Color.Salmon;
                                    break;
                            }
                        }
                        break;
                    case Badges.EStatus.eDenied:
                        ForeColor = Color.DarkRed;
                        break;
                    // Issued badges turn dark slate blue once a pickup date exists and are dark
                    // green while waiting for pickup.
                    case Badges.EStatus.eIssued:
                    case Badges.EStatus.eIssuedWithOverride:
                        if (PickupDate != null)
                        {
                            ForeColor = Color.DarkSlateBlue;
                        }
                        else
                        {
                            ForeColor = (PickupDate != null) ? Color.ForestGreen : Color.DarkGreen;
                        }
                        break;

                    // Pre-issued rows use forest green once a pickup date exists, dark green
                    // otherwise.
                    case Badges.EStatus.ePreIssued:
                    case Badges.EStatus.ePreIssuedWithOverride:
                        ForeColor = (PickupDate != null) ? Color.ForestGreen : Color.DarkGreen;
                        break;

                    case Badges.EStatus.eSuspended:
                        ForeColor = Color.DarkBlue;
                        break;

                    case Badges.EStatus.eCancelled:
                        ForeColor = Color.DarkGray;
                        break;
                    // Voided and destroyed rows change the background rather than the text colour.
                    case Badges.EStatus.eVoided:
                        BackColor = Color.LightGray;
                        break;

                    case Badges.EStatus.eDestroyed:
                        BackColor = Color.LightPink;
                        break;

                }
            }
        }
    }
}
