/*
 * Gathers the results of individual search criteria into one result list and shows it in the
 * search list view. Each finished search reaches SearchComplete, which queues it as a SearchSet in
 * mCompleteSearchSets; the background loop in SearchAggregator takes sets off that queue one at a
 * time and merges them into mSearchResults as an intersection or a union, chosen by mSearchOp.
 * Once the queue is empty and the merged list has changed, missing contact and client names are
 * loaded from the database in batched queries, and the list view is rebuilt on the UI thread.
 * Reaggregate, GetResultsDetails, CreateDisplayItems and the clear button take mSearchResultsSem
 * around their work on mSearchResults, and the queue itself is used only under a lock. The list
 * view also lets the user remove rows and open contact or client editors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Threading;

namespace HQ.Sales
{
    public partial class SalesManager : System.Windows.Forms.Form
    {
        #region MyRegion
        /// <summary>
        /// Can be called from any thread. When called off the UI thread it re-posts itself with
        /// BeginInvoke, which queues the call and returns without waiting, and the label is written
        /// only on the UI thread.
        /// </summary>
        private void SetSearchStatus(string inMsg)
        {
            if (ss_SearchStatus.InvokeRequired)
            {
                SetSearchStatusDelegate cbAggregateComplete = new SetSearchStatusDelegate(SetSearchStatus);
                Object[] args = [inMsg];
                ss_SearchStatus.BeginInvoke(cbAggregateComplete, args);
            }
            else
            {
                l_SearchStatus.Text = inMsg;
            }
        }

        /// <summary>
        /// Rebuilds the merged list from scratch, for example after the AND/OR operator changes. If
        /// nothing has been aggregated yet there is nothing to redo, so it returns at once.
        /// </summary>
        private void Reaggregate()
        {
            if (mSearchResults == null)
            {
                return;
            }

            mSearchResultsSem.WaitOne();
            // With the list null, the next set that DoAggregator takes becomes the new base list
            // instead of being combined with the old one. CreateDisplayItems also returns early
            // while the list is null.
            mSearchResults = null;

            SetSearchStatus("Working...");
            
            // put all the completed sets back on to the list of sets to be searched.
            lock (mCompleteSearchSets)
            {
                // Pending sets are dropped first so that a criteria already waiting in the queue
                // is not queued twice by the loop below. The locks are taken in the order queue,
                // then criteria.
                mCompleteSearchSets.Clear();

                lock (mSearchCriteria)
                {
                    foreach (SearchCriteria criteria in mSearchCriteria)
                    {
                        // Only criteria whose search thread has finished are re-queued, and each
                        // new set reuses the results stored on the criteria itself.
                        if (criteria.ThreadState == SearchCriteria.EThreadState.eSearchComplete)
                        {
                            SearchSet newSet = new SearchSet();
                            newSet.Criteria = criteria;
                            newSet.Results = criteria.Results;
                            mCompleteSearchSets.Add(newSet);
                        }
                    }
                }
            }

            mSearchResultsSem.Release();
        }
        #endregion // Search
        /// <summary>
        /// Called when one criteria's search has finished. The first result for a criteria is
        /// queued for merging. A later result for a criteria that was already submitted triggers
        /// Reaggregate instead, which rebuilds every set from the stored criteria results rather
        /// than from inResults.
        /// </summary>
        public void SearchComplete(SearchCriteria inCriteria, List<SearchResult> inResults)
        {
            if (inCriteria.Submitted == true)
            {
                // the criteria was already submitted, so reaggregate the results
                Reaggregate();
                return;
            }

            // add these results to the set
            SearchSet newSet = new SearchSet();
            newSet.Criteria = inCriteria;
            newSet.Results = inResults;
            
            // A criteria keeps at most one queued set, and a newer set replaces any older one. The
            // break right after Remove is needed because the foreach would throw if it went on
            // enumerating a list that had just changed.
            lock (mCompleteSearchSets)
            {
                // only one set per criteria
                foreach (SearchSet set in mCompleteSearchSets)
                {
                    if (set.Criteria == inCriteria)
                    {
                        // remove this set;
                        mCompleteSearchSets.Remove(set);
                        break;
                    }
                }
                
                mCompleteSearchSets.Add(newSet);
            }

            // Marking the criteria as submitted makes its next completion go through the
            // Reaggregate path.
            inCriteria.Submitted = true;
            SetSearchStatus("Working...");
        }
        #region Aggregator
        /// <summary>
        /// Background loop that runs until mSearchAggregator.Cancel is set. While more sets are
        /// queued it skips the wait and takes the next one at once. Otherwise it waits 100 ms if a
        /// refresh is pending, or 1000 ms if not. Example: with three sets queued, the first pass
        /// takes one and two are left, so newset is true; the second pass leaves one; the third
        /// leaves none, so newset is false. The fourth pass waits 100 ms, finds no set, and then
        /// loads details and redraws. The display is therefore refreshed only after the queue has
        /// drained.
        /// </summary>
        private void SearchAggregator()
		{
            bool newset = false;
            while (mSearchAggregator.Cancel == false)
			{
                if (newset == false)
                {
				    mSearchAggregator.Wait(mResultsChanged ? 100: 1000);
                }

                SearchSet set = null;
                lock (mCompleteSearchSets)
				{
                    if (mCompleteSearchSets.Count > 0)
                    {

                        set = mCompleteSearchSets[0];
                        mCompleteSearchSets.RemoveAt(0);
                        newset = mCompleteSearchSets.Count > 0;
                    }
                }

                if (set == null)
                {
                    if (mResultsChanged)
                    {
                        // results have changed, but perhaps not the contents
                        GetResultsDetails();
                        CreateDisplayItems();
                    }
                }
                else
                {
                    DoAggregator(set);
                }

			}
        }
        
        /// <summary>
        /// Called first on the worker thread with lvis null. There it builds the rows under the
        /// semaphore, then posts itself to the UI thread with the finished list, so the UI-thread
        /// call only swaps the rows. Results marked Removed are skipped.
        /// </summary>
        private void CreateDisplayItems(List<PKListItem<SearchResult>> lvis = null)
        {
            if (mSearchResults == null)
            {
                return;
            }

            if (lvis == null)
            {
                mSearchResultsSem.WaitOne();
                lvis = new List<PKListItem<SearchResult>>(mSearchResults.Count);
                
                foreach (SearchResult result in mSearchResults)
                {
                    if (result.Removed == false)
                    {
                        // The first column is left blank. Names that are null are shown as empty
                        // text.
                        String[] items = {"",
                            result.ClientName  == null ? "" : result.ClientName,
                            Client.Status(result.ClientStatus),
                            result.ContactName == null ? "" : result.ContactName };

                        // The cast on null picks the constructor overload that takes a PrimaryKey.
                        PKListItem<SearchResult> lvi = new PKListItem<SearchResult>((PrimaryKey)null, items);
                        lvi.Data = result;
                        lvis.Add(lvi);

                        // Icon choice: 2 for a contact result, 1 for a result with only a client,
                        // 0 for one with neither key.
                        if (result.ContactKey != null)
                        {
                            lvi.ImageIndex = 2;
                        }
                        else if (result.ClientKey != null)
                        {
                            lvi.ImageIndex = 1;
                        }
                        else
                        {
                            lvi.ImageIndex = 0;
                        }
                    }
                }
                mSearchResultsSem.Release();
            }

            if (lv_SearchResults.InvokeRequired)
            {
                // create a delegate for this function and include the results
                CreateDisplayItemsDelegate cbCreate = new CreateDisplayItemsDelegate(CreateDisplayItems);
                Object[] args = new Object[1];
                args[0] = lvis;
                lv_SearchResults.BeginInvoke(cbCreate, args);
            }
            else
            {
                lv_SearchResults.Items.Clear();
                
                lv_SearchResults.Items.AddRange(lvis.ToArray());
                SetSearchStatus(String.Format("Found {0} items", mSearchResults.Count));
            }
        }

        /// <summary>
        /// Fills in names and status for results that lack details, in two phases: contacts first,
        /// with one IN query joined to clients, then results that have only a client key. Contacts
        /// filled in the first phase have HasDetails set, so the second phase skips them. The
        /// changed flag is cleared under the semaphore before any work starts.
        /// </summary>
        private void GetResultsDetails()
        {
            mSearchResultsSem.WaitOne();
            mResultsChanged = false;


            if (mSearchResults == null || mSearchResults.Count == 0)
            {
                mSearchResultsSem.Release();
                return;
            }

            Query query = null;

            // gather up the contacts first
            List<PrimaryKey> contactKeys = new List<PrimaryKey>();
            foreach (SearchResult result in mSearchResults)
            {
                if (!result.HasDetails && result.ContactKey != null)
                {
                    contactKeys.Add(result.ContactKey);
                }
            }

            if (contactKeys.Count > 0)
            {
                // The LEFT JOIN keeps contacts that have no client row; for them Name and Status
                // come back as DBNull.
                string select = "SELECT " +
                            "contacts.PK_Index, FK_Clients, contacts.FName, contacts.LName, contacts.Title, clients.Name, clients.Status " +
                            "FROM contacts LEFT JOIN clients ON contacts.FK_Clients=clients.PK_Index " +
                            "WHERE contacts.PK_Index IN " + PrimaryKey.BuildList(contactKeys);

                query = new Query(mConnMgr, select, "contacts");
                DataTable table = query.Run();


                foreach (DataRow row in table.Rows)
                {
                    Int64 key = (Int64)row["PK_Index"];

                    foreach (SearchResult result in mSearchResults)
                    {
                        if (result.HasDetails == false && result.ContactKey != null && result.ContactKey == key)
                        {
                            String first = row["FName"] as String;
                            String last = row["LName"] as String;
                            String title = row["Title"] as String;

                            if (first == null)
                            {
                                first = "";
                            }

                            if (last == null)
                            {
                                last = "";
                            }

                            if (title == null)
                            {
                                title = "";
                            }

                            // Name format, for example: last "Smith" and first "Ann" give "Smith,
                            // Ann"; only "Ann" gives "Ann"; with both names empty the title is
                            // used.
                            if (last.Length == 0 && first.Length == 0)
                            {
                                result.ContactName = title;
                            }
                            else if (last.Length == 0)
                            {
                                result.ContactName = first;
                            }
                            else if (first.Length == 0)
                            {
                                result.ContactName = last;
                            }
                            else
                            {
                                result.ContactName = String.Format("{0}, {1}", last, first);
                            }

                            result.ClientName = row["Name"] as String;

                            if (!row.IsNull("Status"))
                            {
                                // The boxed column value has to be unboxed as exactly Int64 before
                                // it is converted to the enum; a direct cast to the enum would
                                // throw.
                                result.ClientStatus = (Client.EStatus)(Int64)row["Status"];
                            }

                            result.HasDetails = true;

                            // Each row fills only the first matching result that still lacks
                            // details.
                            break;
                        }
                    }
                }

            }

            // then do the clients
            contactKeys.Clear();
            foreach (SearchResult result in mSearchResults)
            {
                if (!result.HasDetails && result.ClientKey != null)
                {
                    contactKeys.Add(result.ClientKey);
                }
            }


            if (contactKeys.Count > 0)
            {
                // now gethe rest
                string select = "SELECT " +
                            "PK_Index, Name, Status " +
                            "FROM clients " +
                            "WHERE PK_Index IN " + PrimaryKey.BuildList(contactKeys);

                // The Query from the contact phase is reused through Reset when there is one. It
                // is closed at the end, after the semaphore has been released.
                if (query == null)
                {
                    query = new Query(mConnMgr, select, "contacts");
                }
                else
                {
                    query.Reset(select);
                }

                DataTable table = query.Run();


                foreach (DataRow row in table.Rows)
                {
                    Int64 key = (Int64)row["PK_Index"];

                    foreach (SearchResult result in mSearchResults)
                    {
                        if (result.HasDetails == false && result.ClientKey != null && result.ClientKey == key)
                        {
                            // HasDetails is set before the null check, so a client with no Status
                            // still counts as filled, and ClientStatus keeps whatever value it had
                            // before.
                            result.HasDetails = true;
                            result.ClientName = row["Name"] as String;
                            
                            if (row.IsNull("Status"))
                            {
                                break;
                            }

                            result.ClientStatus = (Client.EStatus)(Int64)row["Status"];
                            
                            break;
                        }
                    }
                }

            }

            mSearchResultsSem.Release();

            if (query != null)
            {
                query.Close();
            }
        }


        /// <summary>
        /// The first set becomes a copy that serves as the base list. Each later set is combined
        /// with the base using the current operator.
        /// </summary>
        private void DoAggregator(SearchSet inSet)
        {
            if (mSearchResults == null)
            {
                mSearchResults = new List<SearchResult>();
                mSearchResults.AddRange(inSet.Results);
                mResultsChanged = true;
            }
            else
            {
                switch (mSearchOp)
                {
                    case ESearchAggregateOp.eAnd:
                        DoAggregator_And(inSet);
                        break;

                    case ESearchAggregateOp.eOr:
                        DoAggregator_Or(inSet);
                        break;
                }
                
            }
        }
        /// <summary>
        /// Intersection: keeps only the current results that match some incoming result. A match
        /// uses ContactKey when the incoming result has one, and ClientKey otherwise. The existing
        /// objects are kept, so details already loaded are not lost. Example: current {A, B, C} and
        /// incoming {B, D} leave {B}. An incoming result with neither key never matches.
        /// </summary>
        private void DoAggregator_And(SearchSet inSet)
        {
            List<SearchResult> saved = new List<SearchResult>(mSearchResults);
            mSearchResults.Clear();

            // only add a result once
            foreach (SearchResult incomingResult in inSet.Results)
            {
                foreach (SearchResult currentResult in saved)
                {
                    Boolean found = false;

                    if (incomingResult.ContactKey != null)
                    {
                        found = incomingResult.ContactKey == currentResult.ContactKey;
                    }
                    else if (incomingResult.ClientKey != null)
                    {
                        found = incomingResult.ClientKey == currentResult.ClientKey;
                    }

                    if (found)
                    {
                        mSearchResults.Add(currentResult);
                        // Removing the match from saved means it is added only once, and the break
                        // that follows keeps the inner foreach from continuing over the changed
                        // list.
                        saved.Remove(currentResult);
                        mResultsChanged = true;
                        break;
                    }

                }
            }
        }
        
        /// <summary>
        /// Union: appends each incoming result that has no match in the list, using the same key
        /// rule as the intersection. An incoming result with neither key never matches, so it is
        /// always appended.
        /// </summary>
        private void DoAggregator_Or(SearchSet inSet)
        {
            foreach (SearchResult result in inSet.Results)
            {
                Boolean found = false;

                // only add a result once
                foreach (SearchResult existing in mSearchResults)
                {
                    if (result.ContactKey != null)
                    {
                        found = result.ContactKey == existing.ContactKey;
                    }
                    else if (result.ClientKey != null)
                    {
                        found = result.ClientKey == existing.ClientKey;
                    }

                    if (found)
                    {
                        break;
                    }
                }

                if (!found)
                {
                    mSearchResults.Add(result);
                    mResultsChanged = true;
                }
            }
        }
        #endregion // Aggregator
        #region Search Results
        private void cb_SearchOp_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo box index is cast straight to the enum, so the order of the items must
            // follow the enum values.
            mSearchOp = (ESearchAggregateOp)cb_SearchOp.SelectedIndex;
            Reaggregate();
        }
        #endregion // Search Results
        #region Search
        /// <summary>
        /// Resets the whole search under the semaphore. Results, rows and criteria panels are
        /// cleared, and one new blank criteria is added so the panel is never empty.
        /// </summary>
        private void b_ClearSearch_Click(object sender, EventArgs e)
        {

            mSearchResultsSem.WaitOne();
            mResultsChanged = false;

            mSearchResults = null;
            lv_SearchResults.Items.Clear();
            mSearchCriteria.Clear();
            p_SearchCriteria.Controls.Clear();
            AddSearchCriteria(null);
            SetSearchStatus("Ready");
            mSearchResultsSem.Release();
        }
		

        private void lv_SearchResults_DoubleClick(object sender, EventArgs e)
        {
            if (lv_SearchResults.SelectedItems.Count == 0)
            {
                return;
            }

            PKListItem<SearchResult> lvi = (PKListItem<SearchResult>)(lv_SearchResults.SelectedItems[0]);

            // A row that has a contact opens the contact editor even when it also has a client.
            if (lvi.Data.ContactKey != null)
            {
                DoEditSearchContact();
            }
            else if (lvi.Data.ClientKey != null)
            {
                DoEditSearchClient();
            }
        }
		

        /// <summary>
        /// Opens a modal editor for the selected row's contact; does nothing if no row is selected
        /// or the row has no contact.
        /// </summary>
        private void DoEditSearchContact()
		{
            if (lv_SearchResults.SelectedItems.Count == 0)
            {
                return;
            }

            PKListItem<SearchResult> lvi = (PKListItem<SearchResult>)(lv_SearchResults.SelectedItems[0]);

			if (lvi.Data.ContactKey == null)
			{
				return;
			}

			EditContact contact_edit = new EditContact(mConnMgr, lvi.Data.ContactKey);
			contact_edit.ShowDialog(this);
		}
		/// <summary>
		/// Needs the client-edit permission. An editor window already open for this client is
		/// brought to the front; otherwise a new maximized MDI child is created under the main
		/// form.
		/// </summary>
		private void DoEditSearchClient()
		{
            if (lv_SearchResults.SelectedItems.Count == 0)
            {
                return;
            }

            PKListItem<SearchResult> lvi = (PKListItem<SearchResult>)(lv_SearchResults.SelectedItems[0]);

			if (lvi.Data.ClientKey == null)
			{
				return;
			}

            if (!mConnMgr.Allows(Permissions.kClient_Edit))
            {
                return;
            }

            Form window = EditClient.GetWindow(lvi.Data.ClientKey);
			
            if (window != null)
			{
				window.BringToFront();
			}
			else
			{
				window = new EditClient(lvi.Data.ClientKey, mConnMgr, mMainForm);
				window.MdiParent = mMainForm;
				window.WindowState = FormWindowState.Maximized;
				window.Show();
			}
		}
        #endregion // Search

        #region Context Menu

        private void b_SearchRemoveItem_Click(object sender, EventArgs e)
        {
            DoRemoveItem();
        }

        /// <summary>
        /// Rows are flagged Removed and not deleted from mSearchResults, so later rebuilds in
        /// CreateDisplayItems leave them out. The selection is copied first because removing rows
        /// from Items changes SelectedItems while it is being enumerated.
        /// </summary>
        private void DoRemoveItem()
        {
            // remove these results from the list, and from the search results

            // grab a complete list of items - don't modify a live collection.
            List<PKListItem<SearchResult>> selected = new List<PKListItem<SearchResult>>(lv_SearchResults.SelectedItems.Count);

            foreach (PKListItem<SearchResult> lvi in lv_SearchResults.SelectedItems)
            {
                lvi.Data.Removed = true;
                selected.Add(lvi);
            }

            foreach (PKListItem<SearchResult> lvi in selected)
            {
                lv_SearchResults.Items.Remove(lvi);
            }
        }
        
        private void mi_SearchRemoveItem_Click(object sender, EventArgs e)
        {
            DoRemoveItem();
        }
        private void mi_SearchEditContact_Click(object sender, EventArgs e)
        {
            DoEditSearchContact();
        }

        private void mi_SearchEditClient_Click(object sender, EventArgs e)
        {
            DoEditSearchClient();
        }
        #endregion

        /// <summary>
        /// Disposes the form's components container, when one exists, before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
