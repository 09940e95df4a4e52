/*
 * Shows the checklist for one owner and key in a list view, with every action routed to a
 * DynamicChecklistMgr. The constructor only stores the connection, owner and key. Prepare must be
 * awaited before any menu command or check-box change, since those handlers call the manager that
 * Prepare creates. Prepare also sets up a notes manager, using the caller's when one is given, and
 * loads notes for the same item. Context menu clicks forward to the matching manager call, and
 * check-box changes become complete or reopen requests.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

using HQ.Sales;
using static HQ.PrimaryKey;

namespace HQ
{
    /// <summary>This is an independent user control that shows a DynamicChecklist with a Notes box below.</summary>
    public partial class ChecklistUserControl : UserControl
    {
        private ConnMgr mConnMgr;
        private EOwner mItemOwner;   // Who owns the item for which this checklist is being shown
        private PrimaryKey mItemKey;    // The key of the item for which this checklist is being shown

        /// <summary>
        /// Null until Prepare creates it; the handlers below dereference it.
        /// </summary>
        private DynamicChecklistMgr mCLManager;
        private NotesManager mNotesMgr;

        public ChecklistUserControl(ConnMgr inConnMgr, EOwner inItemOwner, PrimaryKey inItemKey)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mItemKey = inItemKey;
            mItemOwner = inItemOwner;
        }

        public DynamicChecklistMgr ChecklistMgr => mCLManager;

        internal async Task Prepare(Form inControllingForm, NotesManager inNotesMgr)
        {
            // The wrapper form passes a manager bound to its own notes box; without one, a manager
            // is built with this control's form as owner and no text box or buttons.
            if (inNotesMgr != null)
            {
                mNotesMgr = inNotesMgr;
            }
            else
            {
                mNotesMgr = new NotesManager(mConnMgr, mItemOwner, null, Notes.EPerms.eFullControl, FindForm(), null, null, null, null, false);
            }

            // Created after the notes manager so it can receive it; it fills and drives
            // lv_Checklist.
            mCLManager = await DynamicChecklistMgr.CreateDynamicChecklistMgrAsync(mConnMgr, lv_Checklist, inControllingForm, mNotesMgr, mItemOwner, mItemKey);

            if (mNotesMgr != null)
            {
                // Notes load for the same owner and key as the checklist.
                mNotesMgr.LoadData(mItemOwner, mItemKey);
            }
        }

        /// <summary>
        /// Each menu command forwards to the manager. These handlers are async void, so an
        /// exception from the awaited call surfaces on the UI synchronization context, not in a
        /// caller.
        /// </summary>
        private async void mi_CLComments_Click(object sender, EventArgs e)
        {
            await mCLManager.AddComment();
        }
        private async void mi_CLChangeDueDate_Click(object sender, EventArgs e)
        {
            await mCLManager.ChangeDueDate();
        }
        private async void mi_CLComplete_Click(object sender, EventArgs e)
        {
            await mCLManager.MarkComplete();
        }
        private async void mi_CLFailed_Click(object sender, EventArgs e)
        {
            await mCLManager.MarkFailed();
        }
        private async void mi_CLCancel_Click(object sender, EventArgs e)
        {
            await mCLManager.Cancel();
        }
        private async void mi_CLHold_Click(object sender, EventArgs e)
        {
            await mCLManager.Hold();
        }
        private async void mi_CLUnused_Click(object sender, EventArgs e)
        {
            await mCLManager.MarkUnused();
        }
        private async void mi_CLOpenItem_Click(object sender, EventArgs e)
        {
            await mCLManager.MarkOpen();
        }
        /// <summary>
        /// The menu item has CheckOnClick set, so its check mark flips by itself; this flips the
        /// manager's flag alongside it, and the two agree only while they start out equal.
        /// </summary>
        private void showUnusedItemsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            mCLManager.ShowUnused = !mCLManager.ShowUnused;
        }

        private async void mi_CLAssign_Click(object sender, EventArgs e)
        {
            await mCLManager.Assign();
        }

        private async void mi_CLUnassign_Click(object sender, EventArgs e)
        {
            await mCLManager.Unassign();
        }

        private async void mi_CLAddItem_Click(object sender, EventArgs e)
        {
            await mCLManager.AddItem();
        }


        /// <summary>
        /// A row checked by the user asks the manager to mark it complete, and an unchecked row
        /// asks it to reopen; when the manager returns false, e.NewValue is set to the opposite
        /// state.
        /// </summary>
        private async void lv_Checklist_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            DynamicChecklistItem clItem = lv_Checklist.Items[e.Index] as DynamicChecklistItem;

            // Rows that are not a DynamicChecklistItem, or whose UpdatingCheckState is true, never
            // reach the manager, so the new check state stands as given.
            if (clItem == null || clItem.UpdatingCheckState)
                return;

            if (e.NewValue == CheckState.Checked)
            {
                if (!await mCLManager.MarkComplete(clItem))
                    e.NewValue = CheckState.Unchecked;
            }
            else if (!await mCLManager.MarkOpen(clItem))
                e.NewValue = CheckState.Checked;
        }
    }
}
