/*
 * Loads the badge active list from badge_activelist for the chosen division, shows a filtered view
 * of it, and runs the badge and person editors that work on the selected row. LoadActiveList first
 * runs a cheap probe of row count and latest modification time, and rebuilds mActiveList only when
 * either differs from the last load. It reuses the ALListItem objects already loaded for the same
 * entry. FilterActiveList then refills lv_ActiveList from mActiveList by search text and
 * visibility, keeps the selection, writes the three status lines and calls UpdateUI. The edit
 * methods reload the active list or rerun the search afterwards, depending on which tab is shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using static HQ.Badges;

namespace HQ
{
    /// <summary>
    /// The active list: loading it from badge_activelist, filtering what it shows, the selection
    /// of both lists and the badge and person editors they open.
    /// </summary>
    public partial class BadgingWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Starting at -1 makes the first probe always count as a change, because COUNT(*) is never
        /// negative.
        /// </summary>
        private int mLastCount = -1;    // rows of the active list at the last load; with mLastModDate it tells whether anything changed

        /// <summary>
        /// True while the active list tab is shown; the toolbar then works on its selection, else
        /// on the search results.
        /// </summary>
        protected bool UseActiveList
        {
            get { return tabControl1.SelectedTab == tp_Active; }
        }

        /// <summary>
        /// The first selected row of the list in use (the active list or the search results), or
        /// null.
        /// </summary>
        protected ALListItem SelectedBadge
        {
            get
            {
                // Picks the list by the shown tab, so the same toolbar button acts on whichever
                // list the user is looking at; an item of another type gives null through the as
                // cast.
                ListView list = UseActiveList ? lv_ActiveList : lv_SearchList;
                return list.SelectedItems.Count == 0 ? null : list.SelectedItems[0] as ALListItem;
            }
        }

        protected PrimaryKey SelectedBadgeKey
        {
            // Null when nothing is selected.
            get { return SelectedBadge?.BadgeKey; }
        }

        /// <summary>
        /// Reads the active list of the chosen division (entries with no division show in every
        /// division) when it changed since the last load: another row count, or a row of the list,
        /// its badge or person written after mLastModDate. Rows already shown are updated in place,
        /// so what was hidden locally stays hidden.
        /// </summary>
        protected void LoadActiveList()
        {
            // Returns before the timer is touched, so a stopped window does not restart the
            // refresh.
            if (mStop)
            {
                return;
            }
            // Each return below that follows this stop starts the timer again, so the next tick
            // comes a full interval after this load ends.
            mALTimer.Stop();

            // The probe and the full query share these FROM and WHERE parts, so both see the same
            // rows; with no division chosen the WHERE is empty and every entry counts.
            string from = " FROM badge_activelist INNER JOIN employees ON badge_activelist.FK_Employees=employees.PK_Index"
                + " LEFT JOIN badges ON badge_activelist.FK_Badges=badges.PK_Index";
            string where = mDivision == null ? "" : " WHERE (badge_activelist.FK_Divisions IS NULL OR badge_activelist.FK_Divisions=@FK_Divisions)";

            // GREATEST yields NULL in MySQL if any argument is NULL, and the LEFT JOIN leaves
            // badges.PK_Modified NULL for an entry without a badge, so IFNULL puts the entry's own
            // time there. Example: entry 10:00, person 10:05, no badge gives 10:05. The count
            // catches deleted rows, which would not raise the maximum.
            Query query = new Query(mConnMgr, "SELECT COUNT(*) AS Count, MAX(GREATEST(badge_activelist.PK_Modified, employees.PK_Modified, IFNULL(badges.PK_Modified, badge_activelist.PK_Modified))) AS LastMod" + from + where, "badge_activelist", false);
            if (mDivision != null)
            {
                query.AddInputParameter("@FK_Divisions", mDivision);
            }
            DataTable table = query.Run();
            if (table.Rows.Count == 0)
            {
                // not connected
                query.Close();
                mALTimer.Start();
                return;
            }
            int count = Convert.ToInt32(table.Rows[0]["Count"]);
            // MAX over no rows is NULL, so an empty list probes as count 0 and DateTime.MinValue.
            DateTime lastMod = table.Rows[0].IsNull("LastMod") ? DateTime.MinValue : (DateTime)table.Rows[0]["LastMod"];
            // Both values equal the last load, so the shown list is left as it is.
            if (count == mLastCount && lastMod == mLastModDate)
            {
                query.Close();
                mALTimer.Start();
                return;
            }

            // The subqueries summarise the badge's test series: TestDate is the earliest and
            // Failed the highest result of the top-level tests (ParentTest IS NULL), while
            // Results, Incomplete and FailedCount count all results, those with Failed still NULL,
            // and those with Failed nonzero.
            string sql = "SELECT badge_activelist.PK_Index, badge_activelist.FK_Employees, badge_activelist.FK_Badges, badge_activelist.FK_Users, badge_activelist.Flags,"
                + " employees.FirstName, employees.LastName, employees.DOB, badges.BadgeNum, badges.Status, badges.IssueDate, badges.Comments,"
                + " badges.PickUpDate, badges.LastPickupNotice, badgetypes.Descr AS BadgeType, badgetypes.Sides, divisions.Name AS Division,"
                + " (SELECT MIN(TestDate) FROM testresults WHERE testresults.FK_TestSeries=badges.FK_Tests AND ParentTest IS NULL) AS TestDate,"
                + " (SELECT MAX(Failed) FROM testresults WHERE testresults.FK_TestSeries=badges.FK_Tests AND ParentTest IS NULL) AS Failed,"
                + " (SELECT COUNT(*) FROM testresults WHERE testresults.FK_TestSeries=badges.FK_Tests) AS Results,"
                + " (SELECT COUNT(*) FROM testresults WHERE testresults.FK_TestSeries=badges.FK_Tests AND Failed IS NULL) AS Incomplete,"
                + " (SELECT COUNT(*) FROM testresults WHERE testresults.FK_TestSeries=badges.FK_Tests AND Failed<>0) AS FailedCount,"
                + " (SELECT COUNT(*) FROM empphotos WHERE empphotos.FK_Employees=badge_activelist.FK_Employees) AS Photos"
                + from + " LEFT JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index LEFT JOIN divisions ON badge_activelist.FK_Divisions=divisions.PK_Index"
                + where + " ORDER BY employees.LastName, employees.FirstName";
            // The same Query object runs the full statement, and the division parameter is bound
            // again for it.
            query.Reset(sql);
            if (mDivision != null)
            {
                query.AddInputParameter("@FK_Divisions", mDivision);
            }
            table = query.Run();
            query.Close();

            // Indexes the loaded items by their entry's key, so a reloaded row can find and update
            // its old item.
            Dictionary<long, ALListItem> shown = new Dictionary<long, ALListItem>();
            foreach (ALListItem item in mActiveList)
            {
                shown[item.Key.Index] = item;
            }

            List<ALListItem> list = new List<ALListItem>(table.Rows.Count);
            foreach (DataRow row in table.Rows)
            {
                PrimaryKey alKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
                PrimaryKey employeeKey = new PrimaryKey(row, "FK_Employees", PrimaryKey.EOwner.eEmployee);
                PrimaryKey badgeKey = row.IsNull("FK_Badges") ? null : new PrimaryKey(row, "FK_Badges", PrimaryKey.EOwner.eBadge);
                // An entry without a badge (a person waiting for one) shows no status.
                EStatus status = row.IsNull("Status") ? EStatus.eUnknown : (EStatus)Convert.ToInt32(row["Status"]);
                string statusStr = row.IsNull("Status") ? "" : Badges.Status(status);
                ALListItem.EStatusDetail detail = ALListItem.EStatusDetail.eUnknown;
                // Example: Results 3, Incomplete 1, FailedCount 1 gives ePartialF; Incomplete 0
                // and FailedCount 0 gives ePassed; with no results at all the detail stays
                // eUnknown.
                if (Convert.ToInt32(row["Results"]) > 0)
                {
                    bool incomplete = Convert.ToInt32(row["Incomplete"]) > 0;
                    bool failed = Convert.ToInt32(row["FailedCount"]) > 0;
                    detail = incomplete ? (failed ? ALListItem.EStatusDetail.ePartialF : ALListItem.EStatusDetail.ePartial)
                                        : (failed ? ALListItem.EStatusDetail.eFailed : ALListItem.EStatusDetail.ePassed);
                }
                string dob = row.IsNull("DOB") ? "" : ((DateTime)row["DOB"]).ToShortDateString();
                DateTime? issueDate = row.IsNull("IssueDate") ? null : (DateTime?)row["IssueDate"];
                DateTime? testDate = row.IsNull("TestDate") ? null : (DateTime?)row["TestDate"];
                DateTime? pickupDate = row.IsNull("PickUpDate") ? null : (DateTime?)row["PickUpDate"];
                DateTime? noticeDate = row.IsNull("LastPickupNotice") ? null : (DateTime?)row["LastPickupNotice"];
                // True when any top-level result has a nonzero Failed; null when there is no
                // top-level result or all of them are NULL.
                bool? failedResult = row.IsNull("Failed") ? null : (bool?)(Convert.ToInt32(row["Failed"]) != 0);
                int sides = row.IsNull("Sides") ? 0 : Convert.ToInt32(row["Sides"]);
                int flags = row.IsNull("Flags") ? 0 : Convert.ToInt32(row["Flags"]);
                bool hasPhoto = Convert.ToInt32(row["Photos"]) > 0;

                ALListItem item;
                // Reusing the item keeps what the user set on it in this window. Entries the query
                // no longer returns are dropped, because list replaces mActiveList below.
                if (shown.TryGetValue(alKey.Index, out item))
                {
                    item.EmployeeKey = employeeKey;
                    item.BadgeKey = badgeKey;
                    item.BadgeNum = row["BadgeNum"] as string ?? "";
                    item.LastName = row["LastName"] as string;
                    item.FirstName = row["FirstName"] as string;
                    item.DOB = dob;
                    item.Status = status;
                    item.StatusStr = statusStr;
                    item.StatusDetail = detail;
                    item.IssueDate = issueDate;
                    item.Comments = row["Comments"] as string;
                    item.BadgeType = row["BadgeType"] as string ?? "";
                    item.Division = row["Division"] as string ?? "";
                    item.Sides = sides;
                    item.TestDate = testDate;
                    item.Failed = failedResult;
                    item.HasPhoto = hasPhoto;
                    item.PickupDate = pickupDate;
                    item.NotificationDate = noticeDate;
                    // Re-derives the item's flags from the row's Flags with the window's mALFlags,
                    // the same pair the constructor receives for a new item.
                    item.UpdateFlags(flags, mALFlags);
                    item.UpdateItems();
                }
                else
                {
                    item = new ALListItem(alKey, employeeKey, badgeKey, row["BadgeNum"] as string ?? "", row["LastName"] as string,
                        row["FirstName"] as string, dob, status, statusStr, detail, issueDate, row["Comments"] as string,
                        row["BadgeType"] as string ?? "", row["Division"] as string ?? "", sides, testDate, failedResult, hasPhoto,
                        flags, mALFlags, pickupDate, noticeDate);
                }
                // Set on both paths, since the constructor takes no user key.
                item.UserKey = row.IsNull("FK_Users") ? null : new PrimaryKey(row, "FK_Users", PrimaryKey.EOwner.eUser);
                list.Add(item);
            }

            // The probe values are stored only after the list is rebuilt, so they describe what
            // mActiveList now holds.
            mActiveList = list;
            mLastCount = count;
            mLastModDate = lastMod;
            FilterActiveList(t_ALSearch, t_ALSearch.Text);
            mALTimer.Start();
        }

        /// <summary>
        /// Shows the loaded entries whose badge number, name, comments, type or flags hold inText
        /// (any case); entries hidden by a flag or locally show only with "Show Hidden Items". The
        /// selection is kept, and the status lines count what is shown.
        /// </summary>
        private void FilterActiveList(object inField, string inText)
        {
            // Upper-cased once here, and each item's text is upper-cased below, so matching
            // ignores case; null or blank text shows every visible entry.
            string text = inText == null ? "" : inText.Trim().ToUpperInvariant();
            bool showHidden = showHiddenItemsToolStripMenuItem.Checked;

            // Items.Clear below drops the selection, so the selected entries are remembered by key
            // index and selected again as they are added.
            HashSet<long> selected = new HashSet<long>();
            foreach (ALListItem item in lv_ActiveList.SelectedItems)
            {
                selected.Add(item.Key.Index);
            }

            // The bold font is made once from the list's own font and reused on every filter.
            if (mBoldFont == null)
            {
                mNormalFont = lv_ActiveList.Font;
                mBoldFont = new Font(mNormalFont, FontStyle.Bold);
            }

            int shown = 0, claimed = 0, open = 0, issued = 0, denied = 0, other = 0;
            int partial = 0, partialFailed = 0, passed = 0, failed = 0;
            lv_ActiveList.BeginUpdate();
            lv_ActiveList.Items.Clear();
            foreach (ALListItem item in mActiveList)
            {
                if (!item.Visible && !showHidden)
                {
                    continue;
                }
                if (text.Length > 0)
                {
                    // Example: "smi" becomes "SMI" and matches a LastName of Smith. DOB and
                    // division are not searched. The fields are joined with '|', so text can match
                    // across a boundary between two fields.
                    string found = $"{item.BadgeNum}|{item.LastName}|{item.FirstName}|{item.Comments}|{item.BadgeType}|{item.FlagText}".ToUpperInvariant();
                    if (!found.Contains(text))
                    {
                        continue;
                    }
                }

                // Entries claimed by this user are shown in bold.
                bool mine = item.UserKey != null && item.UserKey == mConnMgr.UserKey;
                // Set on every shown item, so an entry released by this user goes back to the
                // normal font.
                item.Font = mine ? mBoldFont : mNormalFont;
                lv_ActiveList.Items.Add(item);
                item.Selected = selected.Contains(item.Key.Index);

                shown++;
                if (mine)
                {
                    claimed++;
                }
                // Each shown entry falls into exactly one of open, issued, denied or other, so
                // those four add up to shown.
                switch (item.Status)
                {
                    case EStatus.eOpen:
                    case EStatus.eRenew:
                        open++;
                        break;
                    case EStatus.eIssued:
                    case EStatus.eIssuedWithOverride:
                    case EStatus.ePreIssued:
                    case EStatus.ePreIssuedWithOverride:
                        issued++;
                        break;
                    case EStatus.eDenied:
                        denied++;
                        break;
                    default:
                        other++;
                        break;
                }
                // Test details are counted only for entries in post-testing; an eUnknown detail is
                // counted in none of the four.
                if (item.Status == EStatus.ePostTesting)
                {
                    switch (item.StatusDetail)
                    {
                        case ALListItem.EStatusDetail.ePartial: partial++; break;
                        case ALListItem.EStatusDetail.ePartialF: partialFailed++; break;
                        case ALListItem.EStatusDetail.ePassed: passed++; break;
                        case ALListItem.EStatusDetail.eFailed: failed++; break;
                    }
                }
            }
            lv_ActiveList.EndUpdate();

            l_Status.Text = claimed == 0 ? $"{BadgingLocalization.s_CurrentShown}: {shown}"
                                         : $"{BadgingLocalization.s_CurrentShownClaimed}: {shown} / {claimed}";
            l_Status2.Text = $"{BadgingLocalization.s_OpenIssuedDeniedOther}: {open} / {issued} / {denied} / {other}";
            l_Status3.Text = $"{BadgingLocalization.s_Partial}: {partial}  {BadgingLocalization.s_PartialFailed}: {partialFailed}  {BadgingLocalization.s_Passed}: {passed}  {BadgingLocalization.s_Failed}: {failed}";
            // The selection may have changed with the items shown, so the buttons are enabled
            // again from it.
            UpdateUI();
        }

        /// <summary>
        /// Refilters from the loaded list with the current search text; nothing is read from the
        /// database.
        /// </summary>
        private void showHiddenItemsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FilterActiveList(t_ALSearch, t_ALSearch.Text);
        }

        /// <summary>
        /// Enables the buttons that need a selected badge or person.
        /// </summary>
        protected void UpdateUI()
        {
            ALListItem item = SelectedBadge;
            // Most actions need a badge; an active list entry without one (FK_Badges NULL) still
            // allows editing the person.
            bool hasBadge = item != null && item.BadgeKey != null;

            b_EditBadge.Enabled = hasBadge;
            b_EditPerson.Enabled = item != null && item.EmployeeKey != null;
            // Issue, background checks and pickup act only on the active list; on the search tab
            // they stay off even with a badge selected.
            b_Issue.Enabled = hasBadge && UseActiveList;
            b_Deny.Enabled = hasBadge;
            b_Suspend.Enabled = hasBadge;
            b_Reactivate.Enabled = hasBadge;
            b_Reissue.Enabled = hasBadge;
            b_PrintReport.Enabled = hasBadge;
            b_ViewTests.Enabled = hasBadge;
            b_BackgroundChecks.Enabled = hasBadge && UseActiveList;
            b_Pickup.Enabled = hasBadge && UseActiveList;
            // The reprint buttons follow their own list's selection, whichever tab is shown.
            b_ReprintBadge.Enabled = lv_ActiveList.SelectedItems.Count > 0;
            b_ReprintBadge2.Enabled = lv_SearchList.SelectedItems.Count > 0;
            b_AddToAL.Enabled = lv_SearchList.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Opens a new badge; a saved badge goes on the active list of the chosen division.
        /// </summary>
        protected void DoNewBadge()
        {
            // A null badge key opens the editor for a new badge.
            EditBadge dlg = new EditBadge(mConnMgr, null);
            // Cancel, or an OK that left no badge key, adds nothing.
            if (dlg.ShowDialog(this) != DialogResult.OK || dlg.BadgeKey == null)
            {
                return;
            }
            // With all divisions shown (mDivision null), the entry goes to the division
            // mConnMgr.GetDivision returns.
            Badges.AddToActiveList(mConnMgr, dlg.EmployeeKey, dlg.BadgeKey, mDivision ?? mConnMgr.GetDivision());
            // The added row raises the count, so the probe rebuilds the list.
            LoadActiveList();
        }

        protected void DoEditBadge()
        {
            ALListItem item = SelectedBadge;
            // Without a selected badge there is nothing to edit; UpdateUI keeps the button off in
            // that case too.
            if (item == null || item.BadgeKey == null)
            {
                return;
            }

            EditBadge dlg = new EditBadge(mConnMgr, item.BadgeKey);
            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            RefreshAfterEdit(item);
        }

        protected void DoEditPerson()
        {
            ALListItem item = SelectedBadge;
            if (item == null || item.EmployeeKey == null)
            {
                return;
            }

            EditPerson dlg = new EditPerson(mConnMgr, item.EmployeeKey);
            if (dlg.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            RefreshAfterEdit(item);
        }

        private void RefreshAfterEdit(ALListItem inItem)
        {
            if (UseActiveList)
            {
                // On the active list tab the edited entry is passed to Badges.TouchActiveItem
                // before the reload. The reload still rebuilds only if the count or latest
                // modification time moved.
                Badges.TouchActiveItem(mConnMgr, inItem.Key);
                LoadActiveList();
            }
            else
            {
                // On the search tab the search runs again with its current text, so the results
                // show the edit.
                DoSearch(t_Search, t_Search.Text);
            }
        }
    }
}
