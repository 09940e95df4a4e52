/*
 * Carries out the badge actions of the badging window. Each action reads the selected row or rows
 * and calls one Badges operation through the shared mConnMgr. Most actions then touch the row's
 * active-list entry and refresh either the active list or the search results, depending on
 * UseActiveList. Issue and pre-issue act on every selected row of lv_ActiveList and ask once
 * before a batch. The other actions act only on SelectedBadge or SelectedBadgeKey.
 */
using System;
using System.Windows.Forms;

namespace HQ
{
    public partial class BadgingWindow : System.Windows.Forms.Form
    {
        #region Badging Operations

        protected void DoIssue()
        {
            // Issuing works only in active-list mode; in search mode it returns without doing
            // anything.
            if (!UseActiveList)
                return;

            ListView.SelectedListViewItemCollection selection = lv_ActiveList.SelectedItems;

            if (selection.Count == 0)
                return;

            // bIsMulti is used twice: one confirmation covers the whole batch, and it is also
            // passed to Badges.Issue for each row. Answering No stops the whole batch.
            bool bIsMulti = selection.Count > 1;

            if (bIsMulti && MessageBox.Show(this, BadgingLocalization.s_IssueBadgesConf, BadgingLocalization.s_IssueBadgesTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            foreach (ALListItem l in selection)
            {
                // An entry is removed or touched only when Issue returns true; a failed row is
                // left as it is.
                if (Badges.Issue(mConnMgr, l.BadgeKey, bIsMulti))
                {
                    // A badge that was pre-issued, with or without override, and has a pickup date
                    // leaves the active list once issued. Any other issued badge is only touched,
                    // so it stays. For example, with three rows where one is pre-issued with a
                    // pickup date, that one is removed and the other two are touched.
                    if ((l.Status == Badges.EStatus.ePreIssued || l.Status == Badges.EStatus.ePreIssuedWithOverride) && l.PickupDate != null)
                        Badges.RemoveBadgeFromActiveList(mConnMgr, l.BadgeKey, true);
                    else
                        Badges.TouchActiveItem(mConnMgr, l.Key);
                }
            }
            // Runs once after the loop, even if no issue succeeded, so the list always shows the
            // current state.
            LoadActiveList();
        }

        protected void DoPreIssue()
        {
            if (!UseActiveList)
                return;

            ListView.SelectedListViewItemCollection selection = lv_ActiveList.SelectedItems;

            if (selection.Count == 0)
                return;

            // A single row always gets a collection receipt. With several rows, Yes or No applies
            // to all of them and Cancel stops before anything is pre-issued.
            bool bDoCollectionReceipt = true;

            if (selection.Count > 1)
            {
                var res = MessageBox.Show(this, BadgingLocalization.s_CollWhilePreIssue, BadgingLocalization.s_PrintReceiptsTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                if (res == DialogResult.Cancel)
                    return;
                else
                    bDoCollectionReceipt = res == DialogResult.Yes;
            }

            foreach (ALListItem l in selection)
            {
                // Rows without a badge key are skipped.
                if (l != null && l.BadgeKey != null)
                {
                    // The receipt is printed only when PreIssue returns true. The entry is touched
                    // either way.
                    if (Badges.PreIssue(mConnMgr, l.BadgeKey, (selection.Count > 1)) && bDoCollectionReceipt)
                        DoCollectionReceipt(l, true);
                    Badges.TouchActiveItem(mConnMgr, l.Key);
                }
            }
            LoadActiveList();
        }

        protected void DoReopenBadge()
        {
            ALListItem l = SelectedBadge;

            if (l == null || l.BadgeKey == null)
                return;

            Badges.Open(mConnMgr, l.BadgeKey);

            Badges.TouchActiveItem(mConnMgr, l.Key);

            // In search mode the badge is added to the active list and the search is then run
            // again with the current text.
            if (UseActiveList)
                LoadActiveList();
            else
            {
                Badges.AddToActiveList(mConnMgr, l.EmployeeKey, l.BadgeKey);
                DoSearch(null, t_Search.Text);
            }
        }

        protected void DoCancelBadge()
        {
            ALListItem l = SelectedBadge;

            if (l == null || l.BadgeKey == null)
                return;

            // Cancel's result is not checked, so the entry is touched and the view refreshed even
            // if it fails.
            Badges.Cancel(mConnMgr, l.BadgeKey);

            Badges.TouchActiveItem(mConnMgr, l.Key);

            if (UseActiveList)
                LoadActiveList();
            else
                DoSearch(null, t_Search.Text);
        }

        protected void DoVoidBadge()
        {
            ALListItem l = SelectedBadge;

            if (l == null || l.BadgeKey == null)
                return;

            // Removal and refresh happen only when Void returns true. Unlike the other actions,
            // the active-list entry is not touched.
            if (Badges.Void(mConnMgr, l.BadgeKey))
            {
                Badges.RemoveBadgeFromActiveList(mConnMgr, l.BadgeKey, true);

                if (UseActiveList)
                    LoadActiveList();
                else
                    DoSearch(null, t_Search.Text);
            }
        }

        protected void DoDeny()
        {
            ALListItem l = SelectedBadge;

            if (l == null || l.BadgeKey == null)
                return;

            // The active list is reloaded even in search mode.
            Badges.Deny(mConnMgr, l.BadgeKey, false, null);

            Badges.TouchActiveItem(mConnMgr, l.Key);

            LoadActiveList();
        }

        protected void DoReissue()
        {
            ALListItem l = SelectedBadge;

            // The entry is touched whatever Reissue returns.
            if (l == null || l == null || l.BadgeKey == null)
                return;

            Badges.Reissue(mConnMgr, l.BadgeKey);

            Badges.TouchActiveItem(mConnMgr, l.Key);

            if (UseActiveList)
                LoadActiveList();
            else
            {
                Badges.AddToActiveList(mConnMgr, l.EmployeeKey, l.BadgeKey);
                DoSearch(null, t_Search.Text);
            }
        }

        protected void DoRenew()
        {
            ALListItem l = SelectedBadge;

            if (l == null || l.BadgeKey == null)
                return;

            // Like reopen and reissue, search mode also puts the badge back on the active list.
            Badges.Renew(mConnMgr, l.BadgeKey);

            Badges.TouchActiveItem(mConnMgr, l.Key);

            if (UseActiveList)
                LoadActiveList();
            else
            {
                Badges.AddToActiveList(mConnMgr, l.EmployeeKey, l.BadgeKey);
                DoSearch(null, t_Search.Text);
            }
        }

        protected void DoSuspend()
        {
            ALListItem l = SelectedBadge;

            if (l == null || l.BadgeKey == null)
                return;

            // Suspend and Reactivate follow the same steps: call, touch, then refresh the current
            // view.
            Badges.Suspend(mConnMgr, l.BadgeKey);

            Badges.TouchActiveItem(mConnMgr, l.Key);

            if (UseActiveList)
                LoadActiveList();
            else
                DoSearch(null, t_Search.Text);
        }

        protected void DoReactivate()
        {
            ALListItem l = SelectedBadge;

            if (l == null || l.BadgeKey == null)
                return;

            Badges.Reactivate(mConnMgr, l.BadgeKey);

            Badges.TouchActiveItem(mConnMgr, l.Key);

            if (UseActiveList)
                LoadActiveList();
            else
                DoSearch(null, t_Search.Text);
        }

        protected void DoViewTests()
        {
            ALListItem l = SelectedBadge;

            if (l == null || l.BadgeKey == null)
                return;

            // Nothing is touched, but the active list is still reloaded in either mode.
            Badges.ViewTest(mConnMgr, l.BadgeKey);

            LoadActiveList();
        }

        protected void DoReprintBadge()
        {
            PrimaryKey key = SelectedBadgeKey;

            if (key == null)
                return;

            // Works from the key alone and refreshes no view, so a print changes nothing on
            // screen.
            Badges.PrintBadge(mConnMgr, key, true, true, false);
        }

        protected void DoBadgeReport()
        {
            PrimaryKey key = SelectedBadgeKey;

            if(key == null) 
                return;

            Badges.PrintBadgeReport(mConnMgr, key);
        }
        #endregion

        #region Form Overrides

        /// <summary>
        /// Disposes the designer components only when called from Dispose, not from the finalizer,
        /// then lets the base Form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
