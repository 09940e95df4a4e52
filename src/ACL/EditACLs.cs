/*
 * Lists the access-control entries stored for one item and owner, and lets a user holding
 * eSetPerms add, edit or remove them through EditACL. A row with neither user nor division is the
 * master entry; it stays off the list and opens from the Master button. After each change the list
 * is reloaded, and ManageMaster then creates or clears the master entry to match whether the list
 * has rows. Closing checks that a non-empty list still grants some bits, and asks first when the
 * current user has lost the rights to manage it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.ACL
{
	public class EditACLs : Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mItemKey;
		private PrimaryKey.EOwner mOwner;
		private List<AccessControl.ACLMap> mPerms;
		/// <summary>
		/// Set by LoadData on finding a master row or by ManageMaster on creating one; only
		/// ManageMaster clears it.
		/// </summary>
		private bool mHasMasterACL = false;
		private PrimaryKey mMasterKey = null;
		/// <summary>
		/// Holds the current user's bits at open when a master entry exists, else the full mask;
		/// ValidateCurrentUser only checks users who started with set, view and clear.
		/// </summary>
		private AccessControl.EACLPerms mInitialPerms;
		private System.ComponentModel.IContainer components = null;
		private ListView lv_ACLs;
		private ColumnHeader ch_Entity;
		private ColumnHeader ch_Perms;
		private Button b_Add;
		private Button b_Edit;
		private Button b_Remove;
		private Button b_MasterACL;

		public EditACLs(ConnMgr inConnMgr, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, List<AccessControl.ACLMap> inPerms)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mItemKey = inItemKey;
			mOwner = inOwner;
			mPerms = inPerms;

			// Without view rights the form shows a denial, sets DialogResult to Cancel and loads
			// nothing; without set rights the edit buttons are disabled.
			if (CanView())
				LoadData();
			if (!CanEdit(false))
			{
				b_Remove.Enabled = false;
				b_Edit.Enabled = false;
				b_Add.Enabled = false;
			}
			else
			{
				if (mHasMasterACL)
					mInitialPerms = AccessControl.GetPerms(mConnMgr.UserKey, mItemKey, mOwner, AccessControl.EACLPerms.eNone);
				else
					mInitialPerms = AccessControl.EACLPerms.eAllPermsMask;
			}
		}

		private bool CanView()
		{
			bool lCanView = AccessControl.Allow(mItemKey, mOwner, AccessControl.EACLPerms.eViewPerms);
			if (lCanView == false)
			{
				MessageBox.Show(this, "You do not have permission to view the Access Control List for this item.", "Access Denied");
				DialogResult = DialogResult.Cancel;
			}
			return lCanView;
		}

		private void LoadData()
		{
			lv_ACLs.Items.Clear();
			string lQueryStr = "SELECT acl.PK_Index, acl.FK_Users, acl.FK_Divisions, acl.Perms,users.FullName, divisions.Name FROM acl LEFT JOIN users ON acl.FK_Users=users.PK_Index LEFT JOIN divisions ON acl.FK_Divisions=divisions.PK_Index WHERE acl.ItemKey=@ItemKey AND Owner=@Owner";
			Query lQuery = new Query(mConnMgr, lQueryStr, "acl");
			lQuery.AddInputParameter("@ItemKey", mItemKey);
			lQuery.AddInputParameter("@Owner", (int)mOwner);
			DataTable lTable = lQuery.Run();
			lQuery.Close();
			foreach (DataRow lData in lTable.Rows)
			{
				long lPerms = (long)lData["Perms"];
				string lPermsStr = "";
				// A value equal to the full mask, compared as int, reads Full Control; other
				// values are named from ReduceMap's entries.
				if ((int)lPerms == (int)AccessControl.EACLPerms.eAllPermsMask)
				{
					lPermsStr = "Full Control";
				}
				else
				{
					List<AccessControl.ACLMap> lReduced = AccessControl.ReduceMap(mPerms, (AccessControl.EACLPerms)lPerms);
					bool lFirst = true;
					foreach (AccessControl.ACLMap lMap in lReduced)
					{
						// Only entries whose bits are all present are named, comma separated: bits
						// 0b0011 with entries 0b0001 and 0b0110 give just the first name.
						if ((lMap.mPerm & (AccessControl.EACLPerms)lPerms) != lMap.mPerm)
							continue;
						if (lFirst)
							lFirst = false;
						else
							lPermsStr += ", ";
						lPermsStr += lMap.mName;
					}
				}
				if (lData.IsNull("FK_Users") && lData.IsNull("FK_Divisions"))
				{
					// Only the first master row sets mMasterKey, and no master row is listed.
					if (mMasterKey == null)
					{
						mHasMasterACL = true;
						mMasterKey = new PrimaryKey(lData);
					}
				}
				else
				{
					// Data keeps the stored bits for Remove and FormClosing; the entity column
					// falls back to the division name when there is no user.
					string[] lRow = { lData.IsNull("FK_Users") ? (lData["Name"] as string) : (lData["FullName"] as string), lPermsStr };
					PKListItem<AccessControl.EACLPerms> lItem = new PKListItem<AccessControl.EACLPerms>(lData, lRow);
					lItem.Data = (AccessControl.EACLPerms)lPerms;
					lv_ACLs.Items.Add(lItem);
				}
			}
		}

		private List<AccessControl.ACLMap> PruneMap()
		{
			// An empty list offers the whole map; otherwise AccessControl.PruneMap builds it from
			// the item, owner and full mask.
			if (lv_ACLs.Items.Count == 0)
				return mPerms;
			return AccessControl.PruneMap(mPerms, mItemKey, mOwner, AccessControl.EACLPerms.eAllPermsMask);
		}

		private void b_Add_Click(object sender, System.EventArgs e)
		{
			if (!CanEdit(true))
				return;

			EditACL lDialog = new EditACL(mConnMgr, mItemKey, mOwner, PruneMap());
			if (lDialog.ShowDialog(this) == DialogResult.Cancel)
				return;
			// ManageMaster runs after the reload because it counts the refreshed rows.
			LoadData();
			ManageMaster();
		}

		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEditACL();
		}

		private void lv_ACLs_DoubleClick(object sender, System.EventArgs e)
		{
			DoEditACL();
		}

		private void lv_ACLs_ColumnClick(object sender, ColumnClickEventArgs e)
		{
		}

		private bool CanEdit(bool inShow)
		{
			if (!AccessControl.Allow(mItemKey, mOwner, AccessControl.EACLPerms.eSetPerms))
			{
				if (inShow)
					MessageBox.Show(this, "You do not have permission to change these ACLs.", "Access Denied");
				return false;
			}
			return true;
		}

		private void DoEditACL()
		{
			if (!CanEdit(true))
				return;

			if (lv_ACLs.SelectedItems.Count == 0)
				return;
			PKListItem lACL = (PKListItem)lv_ACLs.SelectedItems[0];
			EditACL lDialog = new EditACL(mConnMgr, lACL.Key, PruneMap());
			if (lDialog.ShowDialog(this) == DialogResult.Cancel)
				return;
			LoadData();
			ManageMaster();
		}

		private void b_Remove_Click(object sender, System.EventArgs e)
		{
			if (!CanEdit(true))
				return;

			if (lv_ACLs.SelectedItems.Count == 0)
				return;
			PKListItem<AccessControl.EACLPerms> lAcl = (PKListItem<AccessControl.EACLPerms>)lv_ACLs.SelectedItems[0];
			// Removal is refused if the entry holds any bit the current user lacks: user bits
			// 0b0011 against entry 0b0101 leave 0b0100, so the entry stays.
			if (((~(int)AccessControl.GetPerms(mConnMgr.UserKey, mItemKey, mOwner, AccessControl.EACLPerms.eNone)) & (int)lAcl.Data) != 0)
			{
				MessageBox.Show(this, "You cannot remove this ACL.  It contains permissions that have not been assigned to you.", "Access Denied");
				return;
			}
			if (MessageBox.Show(this, "Are you sure that you want to remove this ACL?", "Remove ACL?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;
			AccessControl.ClearPerms(lAcl.Key);
			LoadData();
			ManageMaster();
		}

		private void EditACLs_FormClosing(object sender, FormClosingEventArgs e)
		{
			bool lFound = true;
			// An empty list passes; otherwise closing is cancelled unless some listed entry
			// carries at least one bit of eAllPermsMask.
			if (lv_ACLs.Items.Count != 0)
			{
				lFound = false;
				foreach (PKListItem<AccessControl.EACLPerms> lItem in lv_ACLs.Items)
				{
					if ((lItem.Data & AccessControl.EACLPerms.eAllPermsMask) != 0)
					{
						lFound = true;
						break;
					}
				}
			}
			if (!lFound)
			{
				e.Cancel = true;
				MessageBox.Show(this, "The permissions granted are invalid.  At least one entity must be granted Full Control for this item.", "ACL Error");
			}
			else if (!ValidateCurrentUser() && (MessageBox.Show(this, "The permissions granted may not be correct.  You will not have access to change the permissions after closing this window.  Do you want to close this window?", "ACL Error", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button2) == DialogResult.No))
			{
				e.Cancel = true;
			}
		}

		private void ManageMaster()
		{
			if (!CanEdit(false))
				return;
			// A master entry with eNone is created once the list has rows and cleared once it is
			// empty; the returned key is kept for the Master button.
			bool lNeedMaster = lv_ACLs.Items.Count > 0;
			if (lNeedMaster && !mHasMasterACL)
			{
				mMasterKey = AccessControl.SetMasterPerms(mItemKey, mOwner, AccessControl.EACLPerms.eNone);
				mHasMasterACL = true;
			}
			else if (!lNeedMaster && mHasMasterACL)
			{
				AccessControl.ClearMasterPerms(mItemKey, mOwner);
				mHasMasterACL = false;
				mMasterKey = null;
			}
		}

		private bool ValidateCurrentUser()
		{
			// Passes when the list is empty or the user did not start with all of set, view and
			// clear; fails only when the user has since lost one of them, so FormClosing asks
			// before closing.
			if (lv_ACLs.Items.Count == 0)
				return true;
			AccessControl.EACLPerms lCheck = AccessControl.EACLPerms.eSetPerms | AccessControl.EACLPerms.eViewPerms | AccessControl.EACLPerms.eClearPerms;
			if ((mInitialPerms & lCheck) != lCheck)
				return true;
			AccessControl.EACLPerms lCurPerms = AccessControl.GetPerms(mConnMgr.UserKey, mItemKey, mOwner, AccessControl.EACLPerms.eNone);
			if ((lCurPerms & lCheck) != lCheck)
				return false;
			return true;
		}

		private void b_MasterACL_Click(object sender, System.EventArgs e)
		{
			// Does nothing until a master entry exists; the list is not reloaded after this
			// dialog.
			if (mMasterKey == null)
				return;

			if (!CanEdit(true))
				return;
			EditACL lDialog = new EditACL(mConnMgr, mMasterKey, PruneMap());
			lDialog.ShowDialog(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			lv_ACLs = new System.Windows.Forms.ListView();
			ch_Entity = new System.Windows.Forms.ColumnHeader();
			ch_Perms = new System.Windows.Forms.ColumnHeader();
			b_Add = new System.Windows.Forms.Button();
			b_Edit = new System.Windows.Forms.Button();
			b_Remove = new System.Windows.Forms.Button();
			b_MasterACL = new System.Windows.Forms.Button();
			SuspendLayout();
			//
			// lv_ACLs
			//
			lv_ACLs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_Entity, ch_Perms });
			lv_ACLs.FullRowSelect = true;
			lv_ACLs.Location = new System.Drawing.Point(-1, 0);
			lv_ACLs.Name = "lv_ACLs";
			lv_ACLs.Size = new System.Drawing.Size(537, 348);
			lv_ACLs.TabIndex = 0;
			lv_ACLs.UseCompatibleStateImageBehavior = false;
			lv_ACLs.View = System.Windows.Forms.View.Details;
			lv_ACLs.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(lv_ACLs_ColumnClick);
			lv_ACLs.DoubleClick += new System.EventHandler(lv_ACLs_DoubleClick);
			//
			// ch_Entity
			//
			ch_Entity.Text = "Entity";
			ch_Entity.Width = 127;
			//
			// ch_Perms
			//
			ch_Perms.Text = "Permissions";
			ch_Perms.Width = 377;
			//
			// b_Add
			//
			b_Add.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			b_Add.Location = new System.Drawing.Point(-1, 352);
			b_Add.Name = "b_Add";
			b_Add.Size = new System.Drawing.Size(75, 21);
			b_Add.TabIndex = 1;
			b_Add.Text = "Add...";
			b_Add.UseVisualStyleBackColor = true;
			b_Add.Click += new System.EventHandler(b_Add_Click);
			//
			// b_Edit
			//
			b_Edit.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			b_Edit.Location = new System.Drawing.Point(80, 352);
			b_Edit.Name = "b_Edit";
			b_Edit.Size = new System.Drawing.Size(75, 21);
			b_Edit.TabIndex = 2;
			b_Edit.Text = "Edit...";
			b_Edit.UseVisualStyleBackColor = true;
			b_Edit.Click += new System.EventHandler(b_Edit_Click);
			//
			// b_Remove
			//
			b_Remove.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			b_Remove.Location = new System.Drawing.Point(161, 352);
			b_Remove.Name = "b_Remove";
			b_Remove.Size = new System.Drawing.Size(75, 21);
			b_Remove.TabIndex = 3;
			b_Remove.Text = "Remove";
			b_Remove.UseVisualStyleBackColor = true;
			b_Remove.Click += new System.EventHandler(b_Remove_Click);
			//
			// b_MasterACL
			//
			b_MasterACL.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			b_MasterACL.Location = new System.Drawing.Point(457, 354);
			b_MasterACL.Name = "b_MasterACL";
			b_MasterACL.Size = new System.Drawing.Size(75, 21);
			b_MasterACL.TabIndex = 4;
			b_MasterACL.Text = "Master...";
			b_MasterACL.UseVisualStyleBackColor = true;
			b_MasterACL.Click += new System.EventHandler(b_MasterACL_Click);
			//
			// EditACLs
			//
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(536, 378);
			Controls.Add(b_MasterACL);
			Controls.Add(b_Remove);
			Controls.Add(b_Edit);
			Controls.Add(b_Add);
			Controls.Add(lv_ACLs);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "EditACLs";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Edit ACLs";
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(EditACLs_FormClosing);
			ResumeLayout(false);
		}
	}
}
