/*
 * Shows a dialog that lists criteria rows read from the criteria table, filtered by system tag and
 * by the deprecated flag according to two check boxes. From it the user can add or edit a
 * criterion, delete one, or edit its access lists. Each check box change, and each add, edit or
 * delete that is not cancelled, rebuilds the list through LoadData. LoadData also hides rows the
 * user may not list and grays out rows they may not view. In selection mode the caller reads
 * Selection and SelectionName after the dialog closes; both depend on DialogResult being OK, which
 * only the Select and None buttons set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.CriteriaSys
{
    public partial class GlobalCriteria : Form
    {
        /// <summary>
        /// System tag that marks a criterion as shared; the tag filter in LoadData always admits
        /// it, and its rows are shown as Global.
        /// </summary>
        public const string kGlobalTag = "GLOBAL";

        private ConnMgr mConnMgr;
        /// <summary>
        /// Tag of the system this dialog serves; it filters the list and is handed to EditCriteria
        /// when adding a criterion.
        /// </summary>
        private string mSystemTag;

        public GlobalCriteria(ConnMgr inConnMgr, string inSystemTag, bool inUseSelect)
        {
            // Controls must exist before anything below touches them, since LoadData reads both
            // check boxes.
            InitializeComponent();

            mConnMgr = inConnMgr;
            mSystemTag = inSystemTag;

            // Only in selection mode are the Select and None buttons made visible, so the dialog
            // can return a choice.
            if (inUseSelect)
            {
                b_Select.Visible = true;
                b_None.Visible = true;
            }

            // Only the global tag changes the title; other tags keep the title applied from the
            // designer resources.
            if (inSystemTag == kGlobalTag)
            {
                Text = "Define Global Criteria";
            }

            LoadData();
        }

        public PrimaryKey Selection
        {
            get
            {
                // Null unless the dialog closed with OK and an item is still selected; the None
                // button clears the selection first, so it yields null together with an OK result.
                if (DialogResult != DialogResult.OK)
                {
                    return null;
                }
                else if (lv_Criteria.SelectedItems.Count == 0)
                {
                    return null;
                }
                else
                {
                    return ((PKListItem)lv_Criteria.SelectedItems[0]).Key;
                }
            }
        }

        /// <summary>
        /// Same conditions as Selection, but a non-OK result gives an empty string while OK with no
        /// selection gives null, so callers see two different empty answers.
        /// </summary>
        public string SelectionName
        {
            get
            {
                if (DialogResult != DialogResult.OK)
                {
                    return "";
                }
                else if (lv_Criteria.SelectedItems.Count == 0)
                {
                    return null;
                }
                else
                {
                    return ((PKListItem)lv_Criteria.SelectedItems[0]).Text;
                }
            }
        }

        #region GUI event handlers

        private void b_Add_Click(object sender, EventArgs e)
        {
            EditCriteria vEditCriteria = new EditCriteria(mConnMgr, true, mSystemTag);
            // The list is reloaded only when the edit dialog returns something other than Cancel.
            if (vEditCriteria.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            LoadData();
        }

        private void c_ShowAll_CheckedChanged(object sender, EventArgs e)
        {
            LoadData();
        }

        private void lv_Criteria_DoubleClick(object sender, EventArgs e)
        {
            DoEdit(); 
        }

        /// <summary>
        /// Shared by double-click and button1; does nothing without a selection and edits only the
        /// first selected item.
        /// </summary>
        private void DoEdit()
        {
            if (lv_Criteria.SelectedItems.Count == 0)
            {
                return;
            }

            PKListItem vItem = (PKListItem)lv_Criteria.SelectedItems[0];

            EditCriteria vEditCriteria = new EditCriteria(mConnMgr, vItem.Key);
            if (vEditCriteria.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            LoadData();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            DoEdit();
        }

        private void b_ACLs_Click(object sender, EventArgs e)
        {
            if (lv_Criteria.SelectedItems.Count == 0)
            {
                return;
            }

            PKListItem vItem = (PKListItem)lv_Criteria.SelectedItems[0];

            // The map is built from the full permission mask, so every permission is offered for
            // editing; the list is not reloaded afterwards, so changed visibility shows only on
            // the next LoadData.
            List<AccessControl.ACLMap> vMap = AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask, "Criteria");

            ACL.EditACLs vEditACLs = new ACL.EditACLs(mConnMgr, vItem.Key, PrimaryKey.EOwner.eCriteria, vMap);
            vEditACLs.ShowDialog(this);
        }

        private void b_Select_Click(object sender, EventArgs e)
        {
            if (lv_Criteria.SelectedItems.Count == 0)
            {
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Wired to the c_ShowOthers check box; it only reloads, because LoadData reads the box
        /// state itself.
        /// </summary>
        private void c_ShowGlobal_CheckedChanged(object sender, EventArgs e)
        {
            LoadData();
        }

        private void b_Delete_Click(object sender, EventArgs e)
        {
            if (lv_Criteria.SelectedItems.Count == 0)
            {
                return;
            }

            PKListItem vItem = (PKListItem)lv_Criteria.SelectedItems[0];
            // Deleting needs the full permission mask on this criterion, a stricter check than the
            // list and view checks in LoadData.
            if (!AccessControl.Allow(vItem.Key, PrimaryKey.EOwner.eCriteria, AccessControl.EACLPerms.eAllPermsMask))
            {
                MessageBox.Show(
                    this, 
                    "You must have full control (ACL) before you can delete this criteria.", 
                    "Access Violation");
                return;
            }

            if (MessageBox.Show(
                    this,
                    "Deleting a criteria can cause problems if the criteria is in use anywhere else.  If this criteria is shared or you are not sure, you should mark the criteria as deprecated. Are you sure that you want to delete this criteria?",
                    "Delete Criteria?",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question)
                == DialogResult.No)
            {
                return;
            }

            // Reached only after a Yes answer; the list is rebuilt so the deleted row disappears.
            Criteria.Delete(mConnMgr, vItem.Key);
            LoadData();
        }

        private void b_None_Click(object sender, EventArgs e)
        {
            // Clearing the selection makes Selection and SelectionName return null while
            // DialogResult is still OK, which lets a caller tell choosing nothing apart from
            // Cancel.
            lv_Criteria.SelectedItems.Clear();

            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion

        #region Private methods

        private void LoadData()
        {
            lv_Criteria.Items.Clear();

            string vWhere = " WHERE ";
            // Tracks whether a condition was already added, so AND goes only between two
            // conditions and the clause is dropped when empty.
            bool vHasWhere = false;
            if (!c_ShowOthers.Checked)
            {
                vWhere += "(SystemTag=@SystemTag OR SystemTag=@GlobalTag)";
                vHasWhere = true;
            }

            if (!c_ShowAll.Checked)
            {
                if (vHasWhere)
                {
                    vWhere += " AND ";
                }
                vWhere += "Deprecated=@Deprecated";
                vHasWhere = true;
            }

            string vSQL = "SELECT PK_Index, Name, SystemTag FROM criteria" + (vHasWhere ? vWhere : "") + " ORDER BY Name";

            Query vCriteriaQuery = new Query(mConnMgr, vSQL, "criteria", false);
            // Parameters are added under the same check box conditions as the clauses above; the
            // two blocks must stay in step so each placeholder has a value.
            if (!c_ShowOthers.Checked)
            {
                vCriteriaQuery.AddInputParameter("@SystemTag", mSystemTag);
                vCriteriaQuery.AddInputParameter("@GlobalTag", kGlobalTag);
            }
            if (!c_ShowAll.Checked)
            {
                // Passing false keeps only rows not flagged as deprecated.
                vCriteriaQuery.AddInputParameter("@Deprecated", false);
            }
            DataTable vDataTable = vCriteriaQuery.Run();
            vCriteriaQuery.Close();

            foreach (DataRow vRow in vDataTable.Rows)
            {
                // The stored tag is replaced by a readable area name for the second column; tags
                // not matched below are shown as stored.
                string vSystemTag = vRow["SystemTag"] as string;

                // Change "GLOBAL" -> "Global"
                if (vSystemTag.CompareTo(kGlobalTag) == 0)
                {
                    vSystemTag = "Global";
                }
                else
                {
                    // Make sure we never see subscriptions
                    if (vSystemTag.CompareTo("SUBS") == 0)
                    {
                        // Rows tagged SUBS are dropped here even when Show Others is checked,
                        // because the SQL filter would let them through.
                        continue;
                    }

                    // Give everything else a nicer name
                    if (vSystemTag.CompareTo("AUTHS") == 0)
                    {
                        vSystemTag = "Authorizations";
                    }
                    else if (vSystemTag.CompareTo("GROUPS") == 0)
                    {
                        vSystemTag = "Groups";
                    }
                    else if (vSystemTag.CompareTo("REQS") == 0)
                    {
                        vSystemTag = "Requirements";
                    }
                    else if (vSystemTag.CompareTo("ADVSEARCH") == 0)
                    {
                        vSystemTag = "Advanced Search";
                    }
                    else if (vSystemTag.CompareTo("EVENTS") == 0)
                    {
                        vSystemTag = "Actions & Events";
                    }
                    else if (vSystemTag.CompareTo("TESTS") == 0)
                    {
                        vSystemTag = "Tests";
                    }
                }

                string[] vSubItems = { vRow["Name"] as string, vSystemTag };
                // The item is built from the row, and its Key drives the two access checks that
                // decide whether and how it is shown.
                PKListItem vItem = new PKListItem(vRow, vSubItems);

                // Allow them to see it only if they have list permissions
                if (AccessControl.Allow(vItem.Key, PrimaryKey.EOwner.eCriteria, AccessControl.EACLPerms.eList))
                {
                    // Gray it out if they cannot see it
                    if (!AccessControl.Allow(vItem.Key, PrimaryKey.EOwner.eCriteria, AccessControl.EACLPerms.eView))
                    {
                        vItem.ForeColor = Color.Gray;
                    }

                    lv_Criteria.Items.Add(vItem);
                }
            }
        }

        #endregion
    }
}
