/*
 * Shows one access-control entry as a checkbox list of permissions and saves the checked bits
 * through AccessControl. One constructor opens a stored entry by key and reads its owner, item and
 * user or division from the acl table, with the entity buttons disabled. The other starts a new
 * entry for an item and owner and lets the user pick a user or division. Both fill the list from
 * the given map before checking boxes, and mLoading stays true until the Load event so that setup
 * does not cascade checks. Save calls SetPerms, SetDivPerms or SetMasterPerms depending on which
 * entity key is set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.ACL
{
	public class EditACL : Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mACLKey;
		private List<AccessControl.ACLMap> mMap;
		/// <summary>
		/// The select handlers set at most one of mNewUserKey and mNewDivKey; save tries the user
		/// key, then the division key, and with neither saves master permissions.
		/// </summary>
		private PrimaryKey mNewUserKey;
		private PrimaryKey mNewDivKey;
		private PrimaryKey.EOwner mOwner;
		private PrimaryKey mItemKey;
		/// <summary>
		/// True until EditACL_Load and again while handlers change Checked themselves, so
		/// lv_Perms_ItemChecked skips those changes.
		/// </summary>
		private bool mLoading = true;
		private IContainer components = null;
		private ListView lv_Perms;
		private Button b_Save;
		private Button b_Cancel;
		private Label l_Name;
		private Button b_SelUser;
		private Button b_SelDiv;
		private ColumnHeader ch_Perm;
		private Button b_None;

		public EditACL(ConnMgr inConnMgr, PrimaryKey inACLKey, List<AccessControl.ACLMap> inMap)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mACLKey = inACLKey;
			mMap = inMap;

			b_SelDiv.Enabled = false;
			b_SelUser.Enabled = false;

			LoadData();
		}

		/// <summary>
		/// mACLKey stays null, so save refuses until a user or division is chosen or PrepareForNew
		/// picks the current user.
		/// </summary>
		public EditACL(ConnMgr inConnMgr, PrimaryKey inItemKey, PrimaryKey.EOwner inOwner, List<AccessControl.ACLMap> inMap)
		{
			InitializeComponent();

			mConnMgr = inConnMgr;
			mACLKey = null;
			mMap = inMap;
			mItemKey = inItemKey;
			mOwner = inOwner;

			PrepareForNew();
		}

		private void LoadMap()
		{
			foreach (AccessControl.ACLMap lMap in mMap)
			{
				PKListItem<AccessControl.ACLMap> lItem = new PKListItem<AccessControl.ACLMap>(lMap.mName);
				lItem.Data = lMap;
				lv_Perms.Items.Add(lItem);
			}
		}

		private void PrepareForNew()
		{
			LoadMap();

			l_Name.Text = "";
			string lQueryStr = "SELECT COUNT(*) FROM acl WHERE ItemKey=@ItemKey AND Owner=@Owner";
			Query lQuery = new Query(mConnMgr, lQueryStr, "acl");
			lQuery.AddInputParameter("@ItemKey", mItemKey);
			lQuery.AddInputParameter("@Owner", (int)mOwner);
			DataTable lTable = lQuery.Run();
			lQuery.Close();
			if (lTable.Rows.Count != 1)
				return;
			// When the item has no acl rows yet, the current user becomes the entity with every
			// box checked; otherwise the name stays blank.
			if ((long)lTable.Rows[0][0] == 0)
			{
				mNewUserKey = mConnMgr.UserKey;
				l_Name.Text = mConnMgr.UserName;
				foreach (PKListItem<AccessControl.ACLMap> lItem in lv_Perms.Items)
				{
					lItem.Checked = true;
				}
			}
		}

		private void LoadData()
		{
			LoadMap();
			string lQueryStr = "SELECT acl.*,users.FullName, divisions.Name FROM acl LEFT JOIN users ON acl.FK_Users=users.PK_Index LEFT JOIN divisions ON acl.FK_Divisions=divisions.PK_Index WHERE acl." + PrimaryKey.WhereClause;
			Query lQuery = new Query(mConnMgr, lQueryStr, "acl");
			mACLKey.AddWhereParms(lQuery);
			DataTable lTable = lQuery.Run();
			lQuery.Close();
			// A key matching no row, or several, leaves nothing checked and no entity.
			if (lTable.Rows.Count != 1)
				return;
			DataRow lData = lTable.Rows[0];
			l_Name.Text = lData.IsNull("FK_Users") ? (lData["Name"] as string) : (lData["FullName"] as string);
			mOwner = (PrimaryKey.EOwner)lData["Owner"];
			if (!lData.IsNull("ItemKey"))
				mItemKey = new PrimaryKey(lData, "ItemKey");
			if (!lData.IsNull("FK_Users"))
				mNewUserKey = new PrimaryKey(lData, "FK_Users");
			if (!lData.IsNull("FK_Divisions"))
				mNewDivKey = new PrimaryKey(lData, "FK_Divisions");
			AccessControl.EACLPerms lPerms = (AccessControl.EACLPerms)(long)lData["Perms"];
			if (lPerms != AccessControl.EACLPerms.eNone)
			{
				foreach (PKListItem<AccessControl.ACLMap> lItem in lv_Perms.Items)
				{
					// A box is checked only when all its bits are stored: stored 0b0101 checks an
					// entry of 0b0100 but not one of 0b0110.
					if ((lPerms & lItem.Data.mPerm) == lItem.Data.mPerm)
						lItem.Checked = true;
				}
			}
		}

		private void b_SelUser_Click(object sender, System.EventArgs e)
		{
			PKListDialog lDialog = new PKListDialog("Select User", "Select a user for this permission:", false);
			lDialog.AddColumn("User");
			string lQueryStr = "SELECT PK_Index,FullName FROM users WHERE Active=@Active ORDER BY LoginName";
			Query lQuery = new Query(mConnMgr, lQueryStr, "users");
			lQuery.AddInputParameter("@Active", true);
			DataTable lTable = lQuery.Run();
			lQuery.Close();
			foreach (DataRow lData in lTable.Rows)
			{
				string[] lRow = { lData["FullName"] as string };
				lDialog.AddRow(lData, lRow);
			}
			if (lDialog.ShowDialog(this) == DialogResult.Cancel)
				return;
			// Each pick clears the other kind of key, and that choice decides which setter save
			// calls.
			mNewUserKey = lDialog.Selection;
			mNewDivKey = null;
			l_Name.Text = lDialog.LVI.Text;
		}

		private void b_SelDiv_Click(object sender, System.EventArgs e)
		{
			PKListDialog lDialog = new PKListDialog("Select Division", "Select a division for this permission:", false);
			lDialog.AddColumn("User");
			string lQueryStr = "SELECT PK_Index,Name FROM divisions WHERE Active=@Active ORDER BY Name";
			Query lQuery = new Query(mConnMgr, lQueryStr, "divisions");
			lQuery.AddInputParameter("@Active", true);
			DataTable lTable = lQuery.Run();
			lQuery.Close();
			foreach (DataRow lData in lTable.Rows)
			{
				string[] lRow = { lData["Name"] as string };
				lDialog.AddRow(lData, lRow);
			}
			if (lDialog.ShowDialog(this) == DialogResult.Cancel)
				return;
			mNewUserKey = null;
			mNewDivKey = lDialog.Selection;
			l_Name.Text = lDialog.LVI.Text;
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if (mNewDivKey == null && mNewUserKey == null && mACLKey == null)
			{
				MessageBox.Show(this, "You must select a user or a division before saving this ACL.", "Error");
				return;
			}
			// Saved bits are the OR of the checked entries; with none checked, eNone is passed.
			AccessControl.EACLPerms lPerms = AccessControl.EACLPerms.eNone;
			foreach (PKListItem<AccessControl.ACLMap> lItem in lv_Perms.CheckedItems)
			{
				lPerms |= lItem.Data.mPerm;
			}
			if (mNewUserKey != null)
			{
				AccessControl.SetPerms(mNewUserKey, mItemKey, mOwner, lPerms);
			}
			else if (mNewDivKey != null)
			{
				AccessControl.SetDivPerms(mNewDivKey, mItemKey, mOwner, lPerms);
			}
			else
			{
				AccessControl.SetMasterPerms(mItemKey, mOwner, lPerms);
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void lv_Perms_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if (mLoading)
				return;
			mLoading = true;
			// Setting Checked here raises ItemChecked again; mLoading makes those inner calls
			// return at once, so only the clicked box cascades.
			PKListItem<AccessControl.ACLMap> lItem = (PKListItem<AccessControl.ACLMap>)e.Item;
			if (lItem.Checked)
			{
				// Checking an entry checks every entry whose bits it contains: checking 0b0110
				// also checks 0b0010 and 0b0100.
				foreach (PKListItem<AccessControl.ACLMap> lOthers in lv_Perms.Items)
				{
					if (!lOthers.Checked && (lOthers.Data.mPerm & lItem.Data.mPerm) == lOthers.Data.mPerm)
						lOthers.Checked = true;
				}
			}
			else
			{
				// Unchecking an entry unchecks each checked entry that strictly contains its bits:
				// unchecking 0b0010 clears 0b0110 but not 0b0100.
				foreach (PKListItem<AccessControl.ACLMap> lOthers in lv_Perms.Items)
				{
					if (lOthers.Checked && (lOthers.Data.mPerm & lItem.Data.mPerm) != 0 && ((lOthers.Data.mPerm | lItem.Data.mPerm) == lOthers.Data.mPerm) && ((lOthers.Data.mPerm & lItem.Data.mPerm) != lOthers.Data.mPerm))
						lOthers.Checked = false;
				}
			}
			mLoading = false;
		}

		private void EditACL_Load(object sender, System.EventArgs e)
		{
			mLoading = false;
		}

		private void b_None_Click(object sender, System.EventArgs e)
		{
			// Raising mLoading stops each uncheck from cascading to other rows.
			mLoading = true;
			foreach (PKListItem<AccessControl.ACLMap> lItem in lv_Perms.CheckedItems)
			{
				lItem.Checked = false;
			}
			mLoading = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// b_Cancel carries DialogResult Cancel and is the CancelButton, so Escape or Cancel closes
		/// with the result callers treat as no change.
		/// </summary>
		private void InitializeComponent()
		{
			lv_Perms = new System.Windows.Forms.ListView();
			b_Save = new System.Windows.Forms.Button();
			b_Cancel = new System.Windows.Forms.Button();
			l_Name = new System.Windows.Forms.Label();
			b_SelUser = new System.Windows.Forms.Button();
			b_SelDiv = new System.Windows.Forms.Button();
			ch_Perm = new System.Windows.Forms.ColumnHeader();
			b_None = new System.Windows.Forms.Button();
			SuspendLayout();
			//
			// lv_Perms
			//
			lv_Perms.CheckBoxes = true;
			lv_Perms.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { ch_Perm });
			lv_Perms.FullRowSelect = true;
			lv_Perms.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			lv_Perms.Location = new System.Drawing.Point(2, 65);
			lv_Perms.Name = "lv_Perms";
			lv_Perms.Size = new System.Drawing.Size(484, 239);
			lv_Perms.TabIndex = 0;
			lv_Perms.UseCompatibleStateImageBehavior = false;
			lv_Perms.View = System.Windows.Forms.View.Details;
			lv_Perms.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(lv_Perms_ItemChecked);
			//
			// b_Save
			//
			b_Save.Location = new System.Drawing.Point(411, 313);
			b_Save.Name = "b_Save";
			b_Save.Size = new System.Drawing.Size(75, 23);
			b_Save.TabIndex = 1;
			b_Save.Text = "Save";
			b_Save.UseVisualStyleBackColor = true;
			b_Save.Click += new System.EventHandler(b_Save_Click);
			//
			// b_Cancel
			//
			b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			b_Cancel.Location = new System.Drawing.Point(330, 313);
			b_Cancel.Name = "b_Cancel";
			b_Cancel.Size = new System.Drawing.Size(75, 23);
			b_Cancel.TabIndex = 2;
			b_Cancel.Text = "Cancel";
			b_Cancel.UseVisualStyleBackColor = true;
			//
			// l_Name
			//
			l_Name.AutoSize = true;
			l_Name.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			l_Name.Location = new System.Drawing.Point(13, 13);
			l_Name.Name = "l_Name";
			l_Name.Size = new System.Drawing.Size(41, 13);
			l_Name.TabIndex = 3;
			l_Name.Text = "label1";
			//
			// b_SelUser
			//
			b_SelUser.Location = new System.Drawing.Point(12, 29);
			b_SelUser.Name = "b_SelUser";
			b_SelUser.Size = new System.Drawing.Size(95, 20);
			b_SelUser.TabIndex = 4;
			b_SelUser.Text = "Select User...";
			b_SelUser.UseVisualStyleBackColor = true;
			b_SelUser.Click += new System.EventHandler(b_SelUser_Click);
			//
			// b_SelDiv
			//
			b_SelDiv.Location = new System.Drawing.Point(113, 29);
			b_SelDiv.Name = "b_SelDiv";
			b_SelDiv.Size = new System.Drawing.Size(116, 20);
			b_SelDiv.TabIndex = 5;
			b_SelDiv.Text = "Select Division...";
			b_SelDiv.UseVisualStyleBackColor = true;
			b_SelDiv.Click += new System.EventHandler(b_SelDiv_Click);
			//
			// ch_Perm
			//
			ch_Perm.Text = "Permission";
			ch_Perm.Width = 440;
			//
			// b_None
			//
			b_None.Location = new System.Drawing.Point(2, 309);
			b_None.Name = "b_None";
			b_None.Size = new System.Drawing.Size(95, 20);
			b_None.TabIndex = 6;
			b_None.Text = "Clear All";
			b_None.UseVisualStyleBackColor = true;
			b_None.Click += new System.EventHandler(b_None_Click);
			//
			// EditACL
			//
			AcceptButton = b_Save;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			CancelButton = b_Cancel;
			ClientSize = new System.Drawing.Size(490, 341);
			ControlBox = false;
			Controls.Add(b_None);
			Controls.Add(b_SelDiv);
			Controls.Add(b_SelUser);
			Controls.Add(l_Name);
			Controls.Add(b_Cancel);
			Controls.Add(b_Save);
			Controls.Add(lv_Perms);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Name = "EditACL";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Edit ACL";
			Load += new System.EventHandler(EditACL_Load);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
