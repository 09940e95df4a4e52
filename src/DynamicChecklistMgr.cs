/*
 * Keeps a WinForms ListView in step with the checklist rows stored for one owner, and lets the
 * user change those rows. A factory builds the manager and loads or creates the owner's checklist.
 * It then starts a background thread that polls the checklist table for rows modified after the
 * newest timestamp seen so far. New and changed rows become DynamicChecklistItem objects, which
 * are themselves the list view's items, and are handed to UpdateChecklist, which marshals onto the
 * UI thread. The public action methods ask the user through dialogs, write the change through
 * DynamicChecklist, call ForceUpdateCL and record notes; closing the hosting form or the main
 * termination notice cancels the polling thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// Instances come only from the static factories, which run the initial load before the polling
    /// thread is started.
    /// </summary>
    public class DynamicChecklistMgr
    {
        public delegate void ChecklistUpdatedDelegate(DynamicChecklistMgr inManager, DynamicChecklistItem inItem);
        /// <summary>
        /// Raised by ChecklistUpdated, so only after AddComment and the status-changing actions;
        /// assignment, due-date changes, AddItem and polling updates do not raise it.
        /// </summary>
        public ChecklistUpdatedDelegate ChecklistUpdatedNotification;

        private ConnMgr mConnMgr;
        private HQ.Sales.NotesManager mNotesMgr;
        /// <summary>
        /// Flat list of every loaded item in arrival order; parent/child structure exists only
        /// through DependentKey, so Export, IsLeaf and the poll's key matching all scan it
        /// linearly.
        /// </summary>
        private List<DynamicChecklistItem> mChecklist;
        /// <summary>
        /// High-water mark for PK_Modified: each poll asks only for rows modified after it and then
        /// raises it to the newest value returned. For example, if rows come back modified at T1
        /// and T2, it becomes T2 and the next poll skips both unless they change again.
        /// </summary>
        private DateTime mChecklistModDate;
        /// <summary>
        /// Stays null until StartWatching runs, which is why the close and termination handlers
        /// test it first.
        /// </summary>
        private VALMEMEXThread mCLThread;
        private ListView lv_Checklist;

        public bool HasChecklist { get; private set; }

        internal static async Task<DynamicChecklistMgr> CreateDynamicChecklistMgr(ConnMgr inConnMgr, ListView inListView,
            Form inControllingForm, HQ.Sales.NotesManager inNotesMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            DynamicChecklistMgr m = new DynamicChecklistMgr(inConnMgr, inListView, inControllingForm, inNotesMgr, inOwner, inOwnerKey);
            // LoadChecklist leaves mChecklistModDate at its default, so the first poll returns
            // every row again; those rows match the loaded items by key and are treated as updates
            // rather than added twice.
            await m.LoadChecklist();
            m.StartWatching();
            return m;
        }

        /// <summary>
        /// Runs the same steps as CreateDynamicChecklistMgr: construct, load, then start polling.
        /// </summary>
        internal static async Task<DynamicChecklistMgr> CreateDynamicChecklistMgrAsync(ConnMgr inConnMgr, ListView inListView, 
            Form inControllingForm, HQ.Sales.NotesManager inNotesMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            DynamicChecklistMgr m = new DynamicChecklistMgr(inConnMgr, inListView, inControllingForm, inNotesMgr, inOwner, inOwnerKey);
            await m.LoadChecklist();
            m.StartWatching();
            return m;
        }

        /// <summary>
        /// Close and termination hooks are wired here, before any polling thread exists.
        /// </summary>
        private DynamicChecklistMgr(ConnMgr inConnMgr, ListView inListView, Form inControllingForm, 
            HQ.Sales.NotesManager inNotesMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            mConnMgr = inConnMgr;
            Owner = inOwner;
            OwnerKey = inOwnerKey;
            mNotesMgr = inNotesMgr;
            mChecklist = new List<DynamicChecklistItem>();
            lv_Checklist = inListView;
            SetupTerminationProcs(inControllingForm);
        }

        private void StartWatching()
        {
            // MonitorCL is the body of the polling thread.
            mCLThread = new VALMEMEXThread(MonitorCL, "DynamicCL", mConnMgr);
            mCLThread.Start();
        }

        /// <summary>
        /// Arranges for the polling thread to be cancelled when the application terminates, when
        /// the form hosting the list view closes, or when the separately supplied controlling form
        /// closes.
        /// </summary>
        private void SetupTerminationProcs(Form inControllingForm)
        {
            MainForm.TerminationNotification += MainForm_TerminationNotification;
            // FindForm returns null while the list view is not yet inside a form, for instance
            // when it sits in a panel that has not been added to one.
            Form form = lv_Checklist.FindForm();
            if (form != null)
            {
                form.FormClosing += Form_FormClosing;
                form.FormClosed += Form_FormClosed;
            }
            else
            {
                // Walks up to the topmost ancestor; if the list view sits in a panel with no
                // parent, last ends as that panel, and its ParentChanged fires once the panel is
                // placed somewhere.
                Control p = lv_Checklist, last = lv_Checklist;
                while ((p = p.Parent) != null)
                    last = p;
                last.ParentChanged += Lv_Checklist_ParentChanged;
            }

            // The controlling form is hooked as well; if it is the same form found above, the
            // handlers are attached to it twice.
            if (inControllingForm != null)
            {
                inControllingForm.FormClosing += Form_FormClosing;
                inControllingForm.FormClosed += Form_FormClosed;
            }
        }

        /// <summary>
        /// Sets Cancel before CancelWait so that MonitorCL, on waking, sees the flag and returns.
        /// </summary>
        private void MainForm_TerminationNotification()
        {
            if (mCLThread != null)
            {
                mCLThread.Cancel = true;
                mCLThread.CancelWait();
            }
        }

        /// <summary>
        /// Fires when the topmost ancestor gains or loses a parent; if the new parent is still not
        /// inside a form, FindForm gives null and nothing is hooked.
        /// </summary>
        private void Lv_Checklist_ParentChanged(object sender, EventArgs e)
        {
            Form form = lv_Checklist.FindForm();
            if (form != null)
            {
                form.FormClosing += Form_FormClosing;
                form.FormClosed += Form_FormClosed;
            }
        }

        /// <summary>
        /// Fetches the owner's existing checklist and, when none exists, asks DynamicChecklist to
        /// create the initial one. Each row becomes a new item passed to UpdateChecklist.
        /// HasChecklist records whether either call produced any rows.
        /// </summary>
        private async Task LoadChecklist()
        {
            List<DynamicChecklist> l = await DynamicChecklist.GetChecklist(mConnMgr, Owner, OwnerKey, false);
            if (l == null || l.Count == 0)
                l = await DynamicChecklist.CreateInitialChecklist(mConnMgr, Owner, OwnerKey);
            HasChecklist = l != null && l.Count > 0;
            if (HasChecklist)
            {
                List<DynamicChecklistItem> li = new List<DynamicChecklistItem>(l.Count);
                foreach (DynamicChecklist dl in l)
                {
                    DynamicChecklistItem di = DynamicChecklistItem.CreateDynamicChecklistItem(mConnMgr, dl);
                    li.Add(di);
                }
                UpdateChecklist(li, null);
            }
        }

        /// <summary>
        /// An item is a leaf when no other loaded item names it as its DependentKey; the item's own
        /// entry is skipped. If B depends on A, IsLeaf(A) is false and IsLeaf(B) is true.
        /// </summary>
        private bool IsLeaf(DynamicChecklist cl)
        {
            foreach (DynamicChecklistItem c in mChecklist)
            {
                if (c.Checklist.ChecklistKey == cl.ChecklistKey)
                    continue;
                if (c.Checklist.DependentKey == cl.ChecklistKey)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The list counts as complete when no item is eIncomplete, so failed, cancelled, held or
        /// unused items do not block completion. Failures are reported separately through
        /// outHasFailures. An empty or null list returns true with no failures.
        /// </summary>
        public bool ChecklistComplete(out bool outHasFailures)
        {
            bool complete = true;
            outHasFailures = false;
            if (mChecklist == null || mChecklist.Count == 0)
                return complete;            // if no checklist, it is complete!

            foreach (DynamicChecklistItem item in mChecklist)
            {
                switch (item.Checklist.Status)
                {
                    case DynamicChecklist.EStatus.eIncomplete:
                        complete = false;
                        break;

                    case DynamicChecklist.EStatus.eFailed:
                        outHasFailures = true;
                        break;
                }
            }

            return complete;
        }

        /// <summary>
        /// Writes a depth-first listing starting from each root item, that is, each item with no
        /// DependentKey. Items whose DependentKey names a key not in mChecklist are never reached.
        /// </summary>
        public string Export()
        {
            StringBuilder sb = new StringBuilder();

            foreach (DynamicChecklistItem i in mChecklist)
            {
                if (i.Checklist.DependentKey == null)
                    Export(sb, i);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Emits one "status&lt;TAB&gt;name" line followed by CRLF, then recurses into the item's
        /// children. With root R and child C the output is R's line followed by C's line, with no
        /// indentation.
        /// </summary>
        void Export(StringBuilder sb, DynamicChecklistItem c)
        {
            string s = DynamicChecklist.StatusStr(c.Checklist.Status);

            sb.Append($"{s}\t{c.FormatNameForList()}\r\n");

            ExportSubItems(sb, c);
        }

        /// <summary>
        /// Children appear in mChecklist order, not list view order.
        /// </summary>
        private void ExportSubItems(StringBuilder sb, DynamicChecklistItem inItem)
        {
            foreach (DynamicChecklistItem c in mChecklist)
            {
                if (c.Checklist.DependentKey == inItem.Checklist.ChecklistKey)
                    Export(sb, c);
            }
        }

        /// <summary>
        /// Both FormClosing and FormClosed stop polling; the null test covers a close that happens
        /// before StartWatching.
        /// </summary>
        private void Form_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (mCLThread == null)
                return;

            mCLThread.Cancel = true;
            mCLThread.CancelWait();
        }

        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (mCLThread == null)
                return;

            mCLThread.Cancel = true;
            mCLThread.CancelWait();
        }

        /// <summary>
        /// Consulted only when a poll creates a new item: with false, eUnused items are left out of
        /// mChecklist and the list view. Items already shown are not removed when it changes, but
        /// ForceReloadCL rebuilds the list under the new setting.
        /// </summary>
        public bool ShowUnused { get; set; } = false;

        public PrimaryKey.EOwner Owner { get; private set; }
        public PrimaryKey OwnerKey { get; private set; } = null;
        public string OwnerDescr { get; private set; } = null;

        /// <summary>
        /// Switches to another owner. LoadChecklist may create that owner's initial checklist.
        /// ForceReloadCL then clears what LoadChecklist added and resets the watermark, so the
        /// polling thread rebuilds the view from the new owner's rows. The notes manager is
        /// reloaded for the same owner.
        /// </summary>
        public async Task ChangeOwner(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inOwnerDescr = null)
        {
            Owner = inOwner;
            OwnerKey = inOwnerKey;
            OwnerDescr = inOwnerDescr;
            await LoadChecklist();
            ForceReloadCL();

            mNotesMgr.LoadDataAsync(Owner, OwnerKey);
        }

        /// <summary>
        /// The list view's items are the DynamicChecklistItem objects themselves, so the first
        /// selected row casts straight back; null when nothing is selected.
        /// </summary>
        private DynamicChecklistItem CLSelection
        {
            get
            {
                if (lv_Checklist.SelectedItems.Count == 0)
                    return null;

                return lv_Checklist.SelectedItems[0] as DynamicChecklistItem;
            }
        }


        private delegate void ForceReloadCLDelegate();
        /// <summary>
        /// Clears both the view and mChecklist and resets the watermark to DateTime.MinValue, so
        /// the next poll treats every row as new. When called off the UI thread, it re-enters
        /// itself through Invoke.
        /// </summary>
        public void ForceReloadCL()
        {
            if (lv_Checklist.InvokeRequired)
            {
                ForceReloadCLDelegate d = ForceReloadCL;
                lv_Checklist.Invoke(d);
                return;
            }

            mChecklistModDate = DateTime.MinValue;
            lv_Checklist.Items.Clear();
            mChecklist.Clear();

            ForceUpdateCL();
        }

        /// <summary>
        /// Calls CancelWait without setting Cancel, the same call the close handlers make, which
        /// leaves MonitorCL's loop running; the action methods call it right after writing a
        /// change.
        /// </summary>
        public void ForceUpdateCL()
        {
            mCLThread.CancelWait();
        }

        /// <summary>
        /// Polling loop for the background thread. The first pass runs at once; later passes wait
        /// 30000 units on the thread object between queries. Awaitables are resolved with
        /// GetAwaiter().GetResult() because this method is not async.
        /// </summary>
        private void MonitorCL()
        {
            // Despite its name, this is false only before the first pass, and it lets that pass
            // skip the wait.
            bool first = false;
            while (!mCLThread.Cancel)
            {
                if (first)
                {
                    mCLThread.Wait(30000);
                    if (mCLThread.Cancel)
                        return;
                }
                else
                    first = true;

                // Any exception in a pass is caught below and the loop returns to its wait, so one
                // failed query does not end polling.
                try
                {
                    // Joins each checklist row to its dependency link, its template and its
                    // assigned user, restricted to this owner and to rows newer than the
                    // watermark.
                    string sql = "SELECT checklist.*, users.FullName, checklist_deps.BaseItem,CustomName, Name, DueDate, FK_Assigned " +
                        "FROM checklist " +
                        "LEFT JOIN checklist_deps " +
                        "ON checklist_deps.DepItem=checklist.PK_Index " +
                        "LEFT JOIN checklist_templates " +
                        "ON checklist.FK_CLTemplate=checklist_templates.PK_Index " +
                        "LEFT JOIN users ON checklist.FK_Assigned=users.PK_Index " +
                        "WHERE checklist.PK_Modified>@PK_Modified AND FK_Item=@FK_Item AND FO_Item=@FO_Item " +
                        "ORDER BY checklist_deps.DepItem, checklist_templates.Name";
                    Query q = new Query(mConnMgr, sql, "checklist");
                    q.AddInputParameter("@FK_Item", OwnerKey);
                    q.AddInputParameter("@FO_Item", (int)Owner);
                    q.AddInputParameter("@PK_Modified", mChecklistModDate);
                    DataTable dtchecklist = q.Run();
                    q.Close();
                    // No changes since the watermark: go back to waiting.
                    if (dtchecklist.Rows.Count == 0)
                        continue;
                        
                    // Templates are fetched once per pass for all returned rows and shared by
                    // every Update and Create call below.
                    DataTable dttemplates = DynamicChecklist.GetTemplates(mConnMgr, dtchecklist).GetAwaiter().GetResult();

                    List<DynamicChecklistItem> newchecklists = null;
                    List<DynamicChecklistItem> updatedchecklists = null;
                    foreach (DataRow r in dtchecklist.Rows)
                    {
                        // Checking Cancel on each row lets a close request end the pass without
                        // finishing the rows or marshalling onto a closing form.
                        if (mCLThread.Cancel)
                            return;

                        long key = (long)r["PK_Index"];
                        DynamicChecklistItem item = null;
                        // A row whose PK_Index matches a loaded item refreshes that item in place
                        // and queues it for a display update; only the first match is used.
                        foreach (DynamicChecklistItem c in mChecklist)
                        {
                            if (c.Key == key)
                            {
                                item = c;
                                item.Update(r, dtchecklist, dttemplates).GetAwaiter().GetResult();
                                if (updatedchecklists == null)
                                    updatedchecklists = new List<DynamicChecklistItem>();
                                updatedchecklists.Add(c);
                                break;
                            }
                        }

                        if (item == null)
                        {
                            // A row with no loaded match becomes a new item; with ShowUnused
                            // false, an eUnused item is built and then dropped here.
                            item = DynamicChecklistItem.CreateDynamicChecklistItem(mConnMgr, r, dtchecklist, dttemplates).GetAwaiter().GetResult();
                            if (newchecklists == null)
                                newchecklists = new List<DynamicChecklistItem>();
                            if (ShowUnused || item.Checklist.Status != DynamicChecklist.EStatus.eUnused)
                                newchecklists.Add(item);
                        }

                        // The watermark advances for every row processed, including unused rows
                        // that were dropped.
                        DateTime dtmod = (DateTime)r["PK_Modified"];
                        if (dtmod > mChecklistModDate)
                            mChecklistModDate = dtmod;
                    }

                    if (mCLThread.Cancel)
                        break;

                    // Both lists start null each pass, and UpdateChecklist returns at once when
                    // both are still null.
                    UpdateChecklist(newchecklists, updatedchecklists);
                    newchecklists = null;
                    updatedchecklists = null;
                }
                catch { }
            }
        }

        private delegate void UpdateChecklistDelegate(List<DynamicChecklistItem> inTests, List<DynamicChecklistItem> inUpdatedTests);
        /// <summary>
        /// Merges poll or load results into mChecklist and the list view on the UI thread. Root
        /// items are appended. A dependent item is inserted directly below its parent row, or
        /// appended when the parent is not shown. Every new or updated item then refreshes its own
        /// display through UpdateItems.
        /// </summary>
        private void UpdateChecklist(List<DynamicChecklistItem> inNewItems, List<DynamicChecklistItem> inUpdatedItems)
        {
            if (inNewItems == null && inUpdatedItems == null)
                return;

            // Invoke is synchronous, so the polling thread waits here until the UI thread has
            // applied the changes.
            if (lv_Checklist.InvokeRequired)
            {
                object[] p = new object[] { inNewItems, inUpdatedItems };
                UpdateChecklistDelegate f = UpdateChecklist;
                lv_Checklist.Invoke(f, p);
                return;
            }

            // BeginUpdate/EndUpdate stop the list view from redrawing for each insert in a batch.
            lv_Checklist.BeginUpdate();
            if (inNewItems != null)
            {
                foreach (DynamicChecklistItem newItem in inNewItems)
                {
                    mChecklist.Add(newItem);
                    // Items without a Checklist are still kept in mChecklist but never shown.
                    if (newItem.Checklist != null)
                    {
                        if (newItem.Checklist.DependentKey == null)
                            lv_Checklist.Items.Add(newItem);
                        else
                        {
                            // Each child goes at parent index + 1, so siblings end up in reverse
                            // arrival order. With the parent at 0, child A is inserted at 1; child
                            // B then also goes to 1, pushing A down to 2.
                            int i = 0;
                            bool inserted = false;
                            foreach (DynamicChecklistItem item in lv_Checklist.Items)
                            {
                                if (item.Checklist != null && newItem.Checklist.DependentKey == item.Checklist.ChecklistKey)
                                {
                                    inserted = true;
                                    // The child is linked to the parent's checklist object before
                                    // insertion.
                                    newItem.Checklist.AssociateDependent(item.Checklist);
                                    lv_Checklist.Items.Insert(i + 1, newItem);
                                    break;
                                }
                                i++;
                            }
                            if (!inserted)
                                lv_Checklist.Items.Add(newItem);
                        }
                    }

                    newItem.UpdateItems();
                }
            }

            if (inUpdatedItems != null)
            {
                foreach (DynamicChecklistItem updatedItem in inUpdatedItems)
                {
                    updatedItem.UpdateItems();
                }
            }
            lv_Checklist.EndUpdate();
        }


        /// <summary>
        /// Reports a user change three ways: the ChecklistUpdatedNotification event, a low-priority
        /// note when a notes manager is present, and, for eGroupMemField owners, a summary written
        /// into the empgroupmemfields row.
        /// </summary>
        private void ChecklistUpdated(DynamicChecklistItem cl, string inMessage)
        {
            //Invoke custom event marking this checklist updated
            try
            {
                // A subscriber's exception is swallowed so that the note and the field update
                // still run.
                ChecklistUpdatedNotification?.Invoke(this, cl);
            }
            catch
            { }

            if (mNotesMgr != null)
            {
                PrimaryKey nk = HQ.Sales.Notes.CreateNote(mConnMgr, inMessage, HQ.Sales.Notes.EPriority.eLow, HQ.Sales.Notes.EFlags.eNone, DateTime.Now, Owner, OwnerKey);
                mNotesMgr.NoteAdded(nk);
            }

            if (Owner == PrimaryKey.EOwner.eGroupMemField && OwnerKey != null)
            {
                // CRLF becomes ": ", so "Failed: Name\r\nreason" is stored as "Failed: Name:
                // reason".
                string msg = inMessage.Replace("\r\n", ": ");
                bool failed = false;
                // Once no item is incomplete, the per-action text is replaced by the localized
                // failed or complete string, and failed takes priority.
                if (ChecklistComplete(out failed))      //if we are done, don't ne \r\n and don't do the multi-lines
                    msg = failed ? ChecklistLocalization.s_Failed : ChecklistLocalization.s_Complete;

                // The row is chosen by OwnerKey through PrimaryKey's shared WHERE clause and
                // parameters.
                string qs = "UPDATE empgroupmemfields SET TextValue=@TextValue WHERE " + PrimaryKey.WhereClause;
                NonQuery nq = new NonQuery(mConnMgr, qs);
                OwnerKey.AddWhereParms(nq);
                nq.AddInputParameter("@TextValue", msg);
                nq.Run();
                nq.Close();
            }
        }

        /// <summary>
        /// Edits the selected item's comments. The dialog starts with the current text, and the
        /// notice sent afterwards reads the stored Comments back after SetComments.
        /// </summary>
        public async Task<bool> AddComment()
        {
            DynamicChecklistItem cl = CLSelection;
            if (cl == null)
                return false;

            GetComment c = new GetComment(GetComment.EButtonStyle.eOKCancel, cl.Checklist.Name,
                ChecklistLocalization.s_Comments, cl.Checklist.Comments, null);
            if (c.ShowDialog() == DialogResult.Cancel)
                return false;

            await cl.Checklist.SetComments(mConnMgr, c.Comment);
            
            string msg = cl.Checklist.Name + ": " + cl.Checklist.Comments;
            ChecklistUpdated(cl, msg);
            return true;
        }

        /// <summary>
        /// Marks an incomplete item complete without asking for a comment. Like the other actions,
        /// it returns false with no message whenever a check fails.
        /// </summary>
        public async Task<bool> MarkComplete(DynamicChecklistItem cl = null)     //may be null if not from menu
        {
            if (cl == null)
                cl = CLSelection;
            if (cl == null)     //shouldn't happen 
                return false;

            // Only eIncomplete items can be completed; anything else returns false.
            if (cl.Checklist.Status != DynamicChecklist.EStatus.eIncomplete)        //shouldn't happen!! menu items should be disabled 
                return false;

            // The write is awaited before ForceUpdateCL so the next poll can see the changed row.
            await cl.Checklist.SetStatus(mConnMgr, DynamicChecklist.EStatus.eComplete, null);
            ForceUpdateCL();

            string msg = "Complete: " + cl.Checklist.Name;
            ChecklistUpdated(cl, msg);
            return true;
        }

        /// <summary>
        /// Requires a trimmed comment of at least five characters; "  ok  " trims to 2 and is
        /// rejected without any message.
        /// </summary>
        public async Task<bool> MarkFailed(DynamicChecklistItem cl = null)           //may be null if not from menu
        {
            if (cl == null)
                cl = CLSelection;
            if (cl == null)     //shouldn't happen 
                return false;

            if (cl.Checklist.Status != DynamicChecklist.EStatus.eIncomplete)        //shouldn't happen!! menu items should be disabled 
                return false;

            GetComment c = new GetComment(GetComment.EButtonStyle.eOKCancel,
                ChecklistLocalization.s_ConfFailTitle, ChecklistLocalization.s_ConfFail);
            if (c.ShowDialog() == DialogResult.Cancel)
                return false;

            if (c.Comment.Trim().Length < 5)
                return false;

            await cl.Checklist.SetStatus(mConnMgr, DynamicChecklist.EStatus.eFailed, c.Comment);
            ForceUpdateCL();

            string msg = "Failed: " + cl.Checklist.Name + "\r\n" + c.Comment.Trim();
            ChecklistUpdated(cl, msg);
            return true;
        }

        /// <summary>
        /// Sets an incomplete item to eCancelled, with the same dialog and five-character comment
        /// rule as MarkFailed.
        /// </summary>
        public async Task<bool> Cancel(DynamicChecklistItem cl = null)         //may be null if not from menu
        {
            if (cl == null)
                cl = CLSelection;
            if (cl == null)     //shouldn't happen 
                return false;

            if (cl.Checklist.Status != DynamicChecklist.EStatus.eIncomplete)        //shouldn't happen!! menu items should be disabled 
                return false;

            GetComment c = new GetComment(GetComment.EButtonStyle.eOKCancel,
                ChecklistLocalization.s_ConfCancelTitle, ChecklistLocalization.s_ConfCancel);
            if (c.ShowDialog() == DialogResult.Cancel)
                return false;

            if (c.Comment.Trim().Length < 5)
                return false;

            await cl.Checklist.SetStatus(mConnMgr, DynamicChecklist.EStatus.eCancelled, c.Comment);
            ForceUpdateCL();

            string msg = "Cancel: " + cl.Checklist.Name + "\r\n" + c.Comment.Trim();
            ChecklistUpdated(cl, msg);
            return true;
        }

        /// <summary>
        /// Sets an incomplete item to eOnHold, with the same dialog and comment rule.
        /// </summary>
        public async Task<bool> Hold(DynamicChecklistItem cl = null)              //may be null if not from menu
        {
            if (cl == null)
                cl = CLSelection;
            if (cl == null)     //shouldn't happen 
                return false;

            if (cl.Checklist.Status != DynamicChecklist.EStatus.eIncomplete)        //shouldn't happen!! menu items should be disabled 
                return false;

            GetComment c = new GetComment(GetComment.EButtonStyle.eOKCancel,
                ChecklistLocalization.s_ConfHoldTitle, ChecklistLocalization.s_ConfHold);
            if (c.ShowDialog() == DialogResult.Cancel)
                return false;

            if (c.Comment.Trim().Length < 5)
                return false;

            await cl.Checklist.SetStatus(mConnMgr, DynamicChecklist.EStatus.eOnHold, c.Comment); 
            ForceUpdateCL();

            string msg = "Hold: " + cl.Checklist.Name + "\r\n" + c.Comment.Trim();
            ChecklistUpdated(cl, msg);
            return true;
        }

        /// <summary>
        /// Sets an incomplete item to eUnused. Unlike the other status actions, there is no minimum
        /// comment length, so an empty comment is accepted.
        /// </summary>
        public async Task<bool> MarkUnused(DynamicChecklistItem cl = null)        //may be null if not from menu
        {
            if (cl == null)
                cl = CLSelection;
            if (cl == null)     //shouldn't happen 
                return false;

            if (cl.Checklist.Status != DynamicChecklist.EStatus.eIncomplete)        //shouldn't happen!! menu items should be disabled 
                return false;

            GetComment c = new GetComment(GetComment.EButtonStyle.eOKCancel,
                ChecklistLocalization.s_ConfUnusedTitle, ChecklistLocalization.s_ConfUnused);
            if (c.ShowDialog() == DialogResult.Cancel)
                return false;

            await cl.Checklist.SetStatus(mConnMgr, DynamicChecklist.EStatus.eUnused, c.Comment);
            ForceUpdateCL();

            string msg = "Unused: " + cl.Checklist.Name + "\r\n" + c.Comment.Trim();
            ChecklistUpdated(cl, msg);
            return true;
        }

        /// <summary>
        /// The reverse of the other status actions: only an item that is not eIncomplete can be
        /// reopened, and a comment of at least five characters is required.
        /// </summary>
        public async Task<bool> MarkOpen(DynamicChecklistItem cl = null)          //may be null if not from menu
        {
            if (cl == null)
                cl = CLSelection;
            if (cl == null)     //shouldn't happen 
                return false;

            if (cl.Checklist.Status == DynamicChecklist.EStatus.eIncomplete)        //shouldn't happen!! menu items should be disabled 
                return false;

            GetComment c = new GetComment(GetComment.EButtonStyle.eOKCancel,
                ChecklistLocalization.s_ConfOpenTitle, ChecklistLocalization.s_ConfOpen);
            if (c.ShowDialog() == DialogResult.Cancel)
                return false;

            if (c.Comment.Trim().Length < 5)
                return false;

            await cl.Checklist.SetStatus(mConnMgr, DynamicChecklist.EStatus.eIncomplete, c.Comment);
            ForceUpdateCL();

            string msg = "Open: " + cl.Checklist.Name + "\r\n" + c.Comment.Trim();
            ChecklistUpdated(cl, msg);
            return true;
        }

        /// <summary>
        /// Creates a custom item named by the user. With no item given and nothing selected, it
        /// becomes a root appended to the list. Otherwise it becomes a dependent of that item,
        /// inserted directly below it. The list view and mChecklist are updated here directly
        /// rather than through the poll.
        /// </summary>
        public async Task<bool> AddItem(DynamicChecklistItem cl = null)       //may be null if not from menu
        {
            if (cl == null)
                cl = CLSelection;

            GetString s = new GetString(GetString.EButtonStyle.eYesNo, ChecklistLocalization.s_ConfNewTitle,
                ChecklistLocalization.s_ConfNew, ChecklistLocalization.s_ConfNewBtn);
            // Only an explicit No aborts; any other dialog result continues.
            if (s.ShowDialog() == DialogResult.No)
                return false;

            if (s.String.Length == 0)
            {
                MessageBox.Show(ChecklistLocalization.s_ConfNewErr, ChecklistLocalization.s_Error);
                return false;
            }

            // The parent's checklist, or null for a root, is passed so the stored row records the
            // dependency.
            DynamicChecklist d = await DynamicChecklist.CreateCustomChecklistItem(mConnMgr, Owner, OwnerKey, s.String, null, 
                cl == null ? null : cl.Checklist);

            if (cl == null)
            {
                DynamicChecklistItem c = DynamicChecklistItem.CreateDynamicChecklistItem(mConnMgr, d);
                lv_Checklist.Items.Add(c);
                c.UpdateItems();
                mChecklist.Add(c);
            }
            else
            {
                lock (lv_Checklist)
                {
                    int i = 0;
                    // If the given item is no longer in the list view, the row is still created
                    // but nothing is shown or added to mChecklist, and the method still returns
                    // true.
                    foreach (DynamicChecklistItem item in lv_Checklist.Items)
                    {
                        if (item == cl)
                        {
                            d.AssociateDependent(item.Checklist);
                            DynamicChecklistItem di = DynamicChecklistItem.CreateDynamicChecklistItem(mConnMgr, d);
                            lv_Checklist.Items.Insert(i + 1, di);
                            di.UpdateItems();
                            mChecklist.Add(di);
                            break;
                        }
                        i++;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Lists active users joined to their employee records, ordered by name. Returns the chosen
        /// row, or null on Cancel.
        /// </summary>
        private PKListItem SelectUser()
        {
            string qs = "SELECT users.PK_Index, FullName, users.FK_Divisions AS UserDiv, employees.FK_Divisions AS EmpDiv " +
                "FROM users " +
                "INNER JOIN employees " +
                "ON users.FK_Employees=employees.PK_Index " +
                "WHERE Active=@Active " +
                "ORDER BY FullName";
            Query q = new Query(mConnMgr, qs, "users");
            q.AddInputParameter("@Active", true);
            DataTable t = q.Run();
            q.Close();

            PKListDialog d = new PKListDialog(ChecklistLocalization.s_AssignUserTitle, ChecklistLocalization.s_AssignUser, false);
            d.AddColumn("User");
            foreach (DataRow r in t.Rows)
            {
                PKListItem l = new PKListItem(r, r["FullName"] as string);
                d.AddRow(l);
            }
            if (d.ShowDialog() == DialogResult.Cancel)
                return null;

            return d.LVI;
        }

        /// <summary>
        /// Assigns the selected item to a user picked from SelectUser, after a confirmation dialog
        /// whose comment is stored with the assignment.
        /// </summary>
        public async Task<bool> Assign(DynamicChecklistItem cl = null)            //may be null if not from menu
        {
            if (cl == null)
                cl = CLSelection;
            if (cl == null)
                return false;

            PKListItem pkl = SelectUser();
            if (pkl == null)
                return false;

            GetComment g = new GetComment(GetComment.EButtonStyle.eOKCancel, cl.Checklist.Name, ChecklistLocalization.s_Assign + " " + pkl.Text + ".");
            if (g.ShowDialog() == DialogResult.Cancel)
                return false;

            await cl.Checklist.AssignUser(mConnMgr, pkl.Key, pkl.Text, g.Comment, OwnerDescr);
            ForceUpdateCL();

            // The note is built after AssignUser, reading AssignedUserName from the updated
            // checklist.
            if (mNotesMgr != null)
            {
                PrimaryKey nk = HQ.Sales.Notes.CreateNote(mConnMgr, $"{ChecklistLocalization.s_AssignedPrefix} {cl.Checklist.AssignedUserName} {ChecklistLocalization.s_AssignedMid} {cl.Checklist.Name}", 
                    HQ.Sales.Notes.EPriority.eNormal, HQ.Sales.Notes.EFlags.eNone, DateTime.Now, Owner, OwnerKey);
                mNotesMgr.NoteAdded(nk);
            }
            return true;
        }

        /// <summary>
        /// Clears the assignment after a Yes/No confirmation; it returns false when no user is
        /// assigned.
        /// </summary>
        public async Task<bool> Unassign(DynamicChecklistItem cl = null)          //may be null if not from menu
        {
            if (cl == null)
                cl = CLSelection;

            if (cl == null)
                return false;

            if (cl.Checklist.AssignedUser == null)
                return false;

            GetComment g = new GetComment(GetComment.EButtonStyle.eYesNo, cl.Checklist.Name, 
                $"{ChecklistLocalization.s_UnassignPrefix} " + cl.Checklist.AssignedUserName + $" {ChecklistLocalization.s_UnassignPostfix}");
            // Only No aborts, so any other result continues.
            if (g.ShowDialog() == DialogResult.No)
                return false;

            // The note is built before AssignUser is called with null, reading AssignedUserName as
            // it stands before the change.
            if (mNotesMgr != null)
            {
                PrimaryKey nk = HQ.Sales.Notes.CreateNote(mConnMgr, 
                    $"{ChecklistLocalization.s_UnassignedNotePrefix} " + cl.Checklist.AssignedUserName + $" {ChecklistLocalization.s_UnassignedNoteMid} {cl.Checklist.Name}" + "\r\n" + g.Comment, 
                    HQ.Sales.Notes.EPriority.eNormal, HQ.Sales.Notes.EFlags.eNone, DateTime.Now, Owner, OwnerKey);
                mNotesMgr.NoteAdded(nk);
            }

            await cl.Checklist.AssignUser(mConnMgr, null, null, g.Comment, OwnerDescr);
            ForceUpdateCL();
            return true;
        }

        /// <summary>
        /// Asks for a new due date, starting from the current one, then for a reason of at least
        /// five characters. It writes a note and stores the date with the reason.
        /// </summary>
        public async Task<bool> ChangeDueDate(DynamicChecklistItem cl = null)     //may be null if not from menu
        {
            if (cl == null)
                cl = CLSelection;
            if (cl == null)
                return false;

            GetOneDate gd = new GetOneDate(ChecklistLocalization.s_AskNewDate, cl.Checklist.DueDate);
            if (gd.ShowDialog() == DialogResult.Cancel)
                return false;

            GetComment g = new GetComment(GetComment.EButtonStyle.eOKCancel, ChecklistLocalization.s_newDateConfTitle, ChecklistLocalization.s_NewDateConf);
            if (g.ShowDialog() == DialogResult.Cancel)
                return false;

            if (g.Comment.Trim().Length < 5)
                return false;

            // The note is written before SetDueDate, so a failed save still leaves the note
            // behind.
            if (mNotesMgr != null)
            {
                PrimaryKey nk = HQ.Sales.Notes.CreateNote(mConnMgr, $"{ChecklistLocalization.s_NewDateNote} {cl.Checklist.Name}" + "\r\n" + g.Comment, 
                    HQ.Sales.Notes.EPriority.eNormal, HQ.Sales.Notes.EFlags.eNone, DateTime.Now, Owner, OwnerKey);
                mNotesMgr.NoteAdded(nk);
            }

            await cl.Checklist.SetDueDate(mConnMgr, gd.GetDate, g.Comment);
            ForceUpdateCL();
            return true;
        }
    }
}
