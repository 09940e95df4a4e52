/*
 * Shows one quick group as a tab control with one GroupPanel per member employee group; the quick
 * group is an empgroupsquick row and its members are empgroupsquickmem rows. The constructor sets
 * the form title and calls LoadGroups, which rebuilds the GroupTabMap list and the tabs from the
 * database. Tab selection keeps mCurGroup on the map of the visible tab, and the toolbar and menu
 * handlers pass their action to that map's panel. SelectGroups changes membership by writing only
 * the differences to empgroupsquickmem, reloading, and offering DeleteQuickGroup when no groups
 * remain. CreateNewQuickGroup is a static helper that inserts a new quick group row and returns
 * its key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ
{
    public partial class QuickGroup : Form
    {
        //------------------------------------------------------------------------
        //
        // Private classes:  GroupTabMap
        //
        //------------------------------------------------------------------------
        private class GroupTabMap
        {
            /// <summary>
            /// Ties one member group's key and display name to the tab and panel built for it;
            /// tb_Groups_Selected finds the current entry by comparing TabPage references, so each
            /// map must keep the exact TabPage that was added to tb_Groups.
            /// </summary>
            public string Name { get; set; }
            public PrimaryKey GroupKey { get; set; }
            public TabPage TabPage { get; set; }
            public GroupPanel GroupPanel { get; set; }
        }

        //------------------------------------------------------------------------
        //
        // Member variables
        //
        //------------------------------------------------------------------------
        private ConnMgr mConnMgr;       // Currently-open connection
        private MainForm mMainForm;     // Access to MainForm
        private PrimaryKey mQGKey;      // QuickGroup this panel displays
        private List<GroupTabMap> mGroups = new List<GroupTabMap>();    // The EmpGroups in this Quick Group
        private GroupTabMap mCurGroup;  // Current tab

        //------------------------------------------------------------------------
        //
        // Constructor
        //
        //------------------------------------------------------------------------
        public QuickGroup(ConnMgr inConnMgr, MainForm inMainForm, PrimaryKey inQGKey)
        {
            // The designer controls must exist before LoadGroups runs, because it adds tabs to
            // tb_Groups and hands t_EntryCount to each panel.
            InitializeComponent();

            mConnMgr = inConnMgr;
            mMainForm = inMainForm;
            mQGKey = inQGKey;

            // The form title is the Name column of this quick group's empgroupsquick row.
            Text = Query.QuickQuery(mConnMgr, mQGKey, "empgroupsquick", "Name", "");

            // Groups load in the constructor, before the Load event, so QuickGroup_Load can test
            // mGroups.Count to decide whether to ask the user to pick groups.
            LoadGroups();
        }

        //------------------------------------------------------------------------
        //
        // Public properties
        //
        //------------------------------------------------------------------------
        public PrimaryKey QuickGroupKey
        {
            get
            {
                return mQGKey;
            }
        }

        //------------------------------------------------------------------------
        //
        // LoadGroups
        //
        //------------------------------------------------------------------------
        private void LoadGroups()
        {
            // With no quick group key there is nothing to query, so the tabs and map list stay as
            // they are.
            if (mQGKey == null)
            {
                return;
            }

            // Tabs and maps are both cleared so the two stay one-to-one after a reload;
            // SelectGroups calls this again after it changes membership.
            tb_Groups.TabPages.Clear();
            mGroups.Clear();

            // The join supplies each member group's name for its tab caption. The query has no
            // ORDER BY, so tab order is whatever order the database returns.
            string cmd = "SELECT FK_EmpGroups, empgroups.Name FROM empgroupsquickmem " +
                "INNER JOIN empgroups ON empgroupsquickmem.FK_EmpGroups=empgroups.PK_Index WHERE FK_EmpGroupsQuick=@FK_EmpGroupsQuick";
            Query q = new Query(mConnMgr, cmd, "empgroupsquickmem", false);
            q.AddInputParameter("@FK_EmpGroupsQuick", mQGKey);
            DataTable dt = q.Run();
            q.Close();

            foreach (DataRow dr in dt.Rows)
            {
                GroupTabMap gtm = new GroupTabMap();
                // The map is added to the list before its fields are set, but nothing reads the
                // list until the loop finishes.
                mGroups.Add(gtm);

                gtm.GroupKey = new PrimaryKey(dr, "FK_EmpGroups");
                gtm.Name = dr["Name"] as string;

                // Every panel receives the same t_EntryCount toolbar label, along with the quick
                // group's Index, so all panels share one count display in the toolbar.
                gtm.GroupPanel = new GroupPanel(mConnMgr, gtm.GroupKey, mMainForm, t_EntryCount, QuickGroupKey.Index);
                // Anchoring to all four sides keeps the panel filling its tab when the form is
                // resized, after the size set below.
                gtm.GroupPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                gtm.TabPage = new TabPage(gtm.Name);
                // The tab is added to tb_Groups before the panel is sized, so the ClientRectangle
                // read below comes from a tab that already belongs to the tab control.
                tb_Groups.TabPages.Add(gtm.TabPage);
                gtm.TabPage.Controls.Add(gtm.GroupPanel);

                Rectangle r = gtm.TabPage.ClientRectangle;
                gtm.GroupPanel.Size = new Size(r.Width, r.Height);

                // Only when no tab is current does the first loaded group become current and get
                // activated; later rows only get their tabs.
                if (mCurGroup == null)
                {
                    mCurGroup = gtm;
                    mCurGroup.GroupPanel.Activate();
                }
            }
        }

        //------------------------------------------------------------------------
        //
        // SelectGroups
        //
        //------------------------------------------------------------------------
        protected async Task SelectGroups()
        {
            // Get Groups that we're permitted to see.
            string cmd = "SELECT DISTINCT empgroups.PK_Index, empgroups.Name FROM empgroupperms INNER JOIN empgroups ON empgroupperms.FK_Groups=empgroups.PK_Index WHERE FK_Users=@FK_Users OR FK_Divisions=@FK_Divisions ORDER BY empgroups.Name";
            // DISTINCT drops the duplicate rows that appear when a group is permitted both to the
            // user directly and to the user's division.
            Query q = new Query(mConnMgr, cmd, "empgroupperms", false);
            q.AddInputParameter("@FK_Users", mConnMgr.UserKey);
            q.AddInputParameter("@FK_Divisions", mConnMgr.GetDivision());
            DataTable dt = await q.RunAsync();
            q.Close();

            // With no permitted groups the dialog would be empty, so the method stops before
            // showing it and changes nothing.
            if (dt.Rows.Count == 0)
            {
                MessageBox.Show(this, "You have no groups assigned to you.", "Quick Group");
                return;
            }

            PKListDialog d = new PKListDialog("Select Groups", "Select the groups that will make up this Quick Group", false);
            d.Checkboxes = true;
            d.AddColumn("Group");
            foreach (DataRow dr in dt.Rows)
            {
                // A permitted group starts checked when it is already a member of this quick
                // group. The cast to long requires PK_Index to come back as a 64-bit integer, or
                // the cast throws.
                bool bS = false;
                foreach (GroupTabMap gtm in mGroups)
                {
                    if (gtm.GroupKey == ((long)dr["PK_Index"]))
                    {
                        bS = true;
                        break;
                    }
                }

                d.AddRow(dr, dr["Name"] as string, bS);
            }

            // Only Cancel abandons the edit; any other result goes on to apply the checked items.
            if (d.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            List<PKListItem> keys = d.GetSelection();

            // Set when either loop below writes to the database, so that an unchanged selection
            // does not rebuild every tab and panel.
            bool bModified = false;

            // Delete any removed items from DB.
            foreach (GroupTabMap gtm in mGroups)
            {
                // mGroups still holds the membership shown in the dialog, and it is not reloaded
                // until both loops have finished, so both comparisons run against the same state.
                // Example: members {A, B} and checked {B, C} delete A here and insert C below.
                bool bF = false;
                foreach (PKListItem pki in keys)
                {
                    if (pki.Key == gtm.GroupKey)
                    {
                        bF = true;
                        break;
                    }
                }

                if (!bF)
                {
                    // Only the link row between this quick group and the unchecked group is
                    // removed; the employee group itself is left in place.
                    cmd = "DELETE FROM empgroupsquickmem WHERE FK_EmpGroups=@FK_EmpGroups AND FK_EmpGroupsQuick=@FK_EmpGroupsQuick";
                    NonQuery nq = new NonQuery(mConnMgr, cmd);
                    nq.AddInputParameter("@FK_EmpGroups", gtm.GroupKey);
                    nq.AddInputParameter("@FK_EmpGroupsQuick", mQGKey);
                    await nq.RunAsync();
                    nq.Close();
                    bModified = true;
                }
            }

            // Add any new items to the DB.
            foreach (PKListItem pki in keys)
            {
                // Each checked item that has no map yet is a new member and gets one link row.
                bool bF = false;
                foreach (GroupTabMap gtm in mGroups)
                {
                    if (pki.Key == gtm.GroupKey)
                    {
                        bF = true;
                        break;
                    }
                }

                if (!bF)
                {
                    cmd = "INSERT empgroupsquickmem SET FK_EmpGroups=@FK_EmpGroups, FK_EmpGroupsQuick=@FK_EmpGroupsQuick";
                    NonQuery nq = new NonQuery(mConnMgr, cmd);
                    nq.AddInputParameter("@FK_EmpGroups", pki.Key);
                    nq.AddInputParameter("@FK_EmpGroupsQuick", mQGKey);
                    await nq.RunAsync();
                    nq.Close();
                    bModified = true;
                }
            }

            // A reload replaces every tab and panel, so it happens once, after all deletes and
            // inserts.
            if (bModified)
            {
                LoadGroups();
            }

            // This check runs whether or not anything changed, so confirming the dialog with
            // nothing checked also offers deletion when the quick group was already empty.
            if (mGroups.Count == 0)
            {
                if (MessageBox.Show(this, "There are no groups in this QuickGroup.  Would you like to delete this QuickGroup now?", "Delete QuickGroup?",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    // DeleteQuickGroup also closes this form, so nothing may touch the form after
                    // this call.
                    await DeleteQuickGroup();
                }
            }
        }

        //------------------------------------------------------------------------
        //
        // CreateNewQuickGroup
        //
        //------------------------------------------------------------------------
        static public PrimaryKey CreateNewQuickGroup(ConnMgr inConnMgr, string inName)
        {
            // The prompt repeats until a non-empty name is entered; answering No returns null and
            // creates nothing. Example: a null inName with an entered name of "Crew" leaves the
            // loop after one pass.
            while (inName == null || inName.Length == 0)
            {
                GetString f = new GetString(GetString.EButtonStyle.eYesNo, "Create QuickGroup?", "Do you want to create a new quick group?  If so, please give it a name.", "");
                if (f.ShowDialog() == DialogResult.No)
                {
                    return null;
                }

                inName = f.String;
            }

            // The new quick group belongs to the current user through FK_Users. It starts with no
            // member rows; these are added later through SelectGroups.
            string cmd = "INSERT INTO empgroupsquick SET Name=@Name, FK_Users=@FK_Users";
            NonQuery n = new NonQuery(inConnMgr, cmd);
            n.AddInputParameter("@Name", inName);
            n.AddInputParameter("@FK_Users", inConnMgr.UserKey);
            // The key that Run returns for the empgroupsquick insert is what the caller uses to
            // open the new quick group.
            PrimaryKey pk = n.Run("empgroupsquick");
            n.Close();

            return pk;
        }

        //------------------------------------------------------------------------
        //
        // b_Groups_Click
        //
        //------------------------------------------------------------------------
        private async void b_Groups_Click(object sender, EventArgs e)
        {
            await SelectGroups();
        }

        //------------------------------------------------------------------------
        //
        // tb_AddPeople_Click
        //
        //------------------------------------------------------------------------
        private void tb_AddPeople_Click(object sender, EventArgs e)
        {
            // Every handler of this kind does nothing when no tab is current, which is the state
            // while the quick group has no groups.
            if (mCurGroup == null)
            {
                return;
            }

            mCurGroup.GroupPanel.AddOneEmployee();
        }

        //------------------------------------------------------------------------
        //
        // b_AddPhantom_Click
        //
        //------------------------------------------------------------------------
        private async void b_AddPhantom_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            await mCurGroup.GroupPanel.AddPhantom();
        }
        
        //------------------------------------------------------------------------
        //
        // tb_RemovePeople_Click
        //
        //------------------------------------------------------------------------
        private void tb_RemovePeople_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            mCurGroup.GroupPanel.RemoveEmployees();
        }

        //------------------------------------------------------------------------
        //
        // tb_Edit_Click
        //
        //------------------------------------------------------------------------
        private async void tb_Edit_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            await mCurGroup.GroupPanel.DoEditEntry(null);
        }

        //------------------------------------------------------------------------
        //
        // tb_Print_Click
        //
        //------------------------------------------------------------------------
        private void tb_Print_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            mCurGroup.GroupPanel.PrintGroup();
        }

        //------------------------------------------------------------------------
        //
        // b_Labels_Click
        //
        //------------------------------------------------------------------------
        private void b_Labels_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            mCurGroup.GroupPanel.DoLabels();
        }

        //------------------------------------------------------------------------
        //
        // tb_Custom_Click
        //
        //------------------------------------------------------------------------
        private void tb_Custom_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            mCurGroup.GroupPanel.EditCustomFields();
        }

        //------------------------------------------------------------------------
        //
        // tb_Options_Click
        //
        //------------------------------------------------------------------------
        private void tb_Options_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            mCurGroup.GroupPanel.EditGroupOptions();
        }

        //------------------------------------------------------------------------
        //
        // b_EditPerson_Click
        //
        //------------------------------------------------------------------------
        private void b_EditPerson_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            mCurGroup.GroupPanel.EditPerson();
        }

        //------------------------------------------------------------------------
        //
        // b_Archive_Click
        //
        //------------------------------------------------------------------------
        private void b_Archive_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            mCurGroup.GroupPanel.DoArchive();
        }

        //------------------------------------------------------------------------
        //
        // QuickGroup_Load
        //
        //------------------------------------------------------------------------
        private async void QuickGroup_Load(object sender, EventArgs e)
        {
            // A quick group that loaded with no member groups goes straight to the selection
            // dialog, so an empty form is not left on screen without a prompt.
            if (mGroups.Count == 0)
            {
                await SelectGroups();
            }
        }

        //------------------------------------------------------------------------
        //
        // DeleteQuickGroup
        //
        //------------------------------------------------------------------------
        private async Task DeleteQuickGroup()
        {
            // Without a key there are no rows to remove, so the form only closes.
            if (mQGKey == null)
            {
                Close();
                return;
            }

            // Link rows are removed before the quick group row, so none are left pointing at a
            // quick group that no longer exists.
            string cmd = "DELETE FROM empgroupsquickmem WHERE FK_EmpGroupsQuick=@FK_EmpGroupsQuick";
            NonQuery q = new NonQuery(mConnMgr, cmd);
            q.AddInputParameter("@FK_EmpGroupsQuick", mQGKey);
            await q.RunAsync();
            q.Close();

            // PrimaryKey supplies both the WHERE text and, through AddWhereParms, the parameters
            // it names, so the two must be used as a pair.
            cmd = "DELETE FROM empgroupsquick WHERE " + PrimaryKey.WhereClause;
            q = new NonQuery(mConnMgr, cmd);
            mQGKey.AddWhereParms(q);
            await q.RunAsync();
            q.Close();

            // The main form's groups menu is rebuilt before this form closes, so it no longer
            // lists the deleted quick group.
            await mMainForm.UpdateGroupsMenu();
            Close();
        }

        //------------------------------------------------------------------------
        //
        // tb_Groups_Selected
        //
        //------------------------------------------------------------------------
        private void tb_Groups_Selected(object sender, TabControlEventArgs e)
        {
            // Cleared first so that, when the selected tab has no map, mCurGroup stays null and
            // the handlers do nothing instead of acting on the previous tab.
            mCurGroup = null;
            foreach (GroupTabMap gtm in mGroups)
            {
                if (gtm.TabPage == e.TabPage)
                {
                    mCurGroup = gtm;
                    // Activating on each selection lets the newly visible panel take over shared
                    // toolbar state such as the entry count label.
                    mCurGroup.GroupPanel.Activate();
                    break;
                }
            }
        }

        //------------------------------------------------------------------------
        //
        // QuickGroup_FormClosing
        //
        //------------------------------------------------------------------------
        private void QuickGroup_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
        
        //------------------------------------------------------------------------
        //
        // mi_PrintGroup_Click
        //
        //------------------------------------------------------------------------
        private void mi_PrintGroup_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            mCurGroup.GroupPanel.PrintGroup();
        }

        //------------------------------------------------------------------------
        //
        // mi_PrintLabels_Click
        //
        //------------------------------------------------------------------------
        private void mi_PrintLabels_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            mCurGroup.GroupPanel.DoLabels();
        }

        //------------------------------------------------------------------------
        //
        // customFieldsToolStripMenuItem_Click
        //
        //------------------------------------------------------------------------
        private void customFieldsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            mCurGroup.GroupPanel.EditCustomFields();
        }

        //------------------------------------------------------------------------
        //
        // groupOPtionsToolStripMenuItem_Click
        //
        //------------------------------------------------------------------------
        private void groupOPtionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null)
            {
                return;
            }

            mCurGroup.GroupPanel.EditGroupOptions();
        }

        //------------------------------------------------------------------------
        //
        // selectGroupsToolStripMenuItem_Click
        //
        //------------------------------------------------------------------------
        private async void selectGroupsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            await SelectGroups();
        }

        //------------------------------------------------------------------------
        //
        // mi_LinkPhantoms_Click
        //
        //------------------------------------------------------------------------
        private void mi_LinkPhantoms_Click(object sender, EventArgs e)
        {
            // This handler also checks that the panel exists before calling LinkPhantom, not only
            // the map; the handlers for the remaining menu items below do the same.
            if (mCurGroup == null || mCurGroup.GroupPanel == null)
            {
                return;
            }

            mCurGroup.GroupPanel.LinkPhantom();
        }

        //------------------------------------------------------------------------
        //
        // mi_DupGroup_Click
        //
        //------------------------------------------------------------------------
        private void mi_DupGroup_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null || mCurGroup.GroupPanel == null)
            {
                return;
            }

            mCurGroup.GroupPanel.DupGroup();
        }

        //------------------------------------------------------------------------
        //
        // mi_SaveAs_Click
        //
        //------------------------------------------------------------------------
        private void mi_SaveAs_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null || mCurGroup.GroupPanel == null)
            {
                return;
            }

            mCurGroup.GroupPanel.SaveAs();
        }

        //------------------------------------------------------------------------
        //
        // mi_Export_Click
        //
        //------------------------------------------------------------------------
        private void mi_Export_Click(object sender, EventArgs e)
        {
            if (mCurGroup == null || mCurGroup.GroupPanel == null)
            {
                return;
            }

            mCurGroup.GroupPanel.ExportGroup();
        }

        // ------------------------------------------------------------------------
        //
        // b_Checklist_Click
        //
        // -----------------------------------------------------------------------
        private async void b_Checklist_Click(object sender, EventArgs e)
        {
            // Checklist is awaited so that any exception it raises comes back into this async void
            // handler.
            if (mCurGroup == null || mCurGroup.GroupPanel == null)
            {
                return;
            }

            await mCurGroup.GroupPanel.Checklist(null);
        }
    }
}
