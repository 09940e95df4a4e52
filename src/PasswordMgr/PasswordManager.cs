/*
 * Lists the password entries the current user may see, filters them through a search box, and
 * opens dialogs to edit, remove and set ACLs. LoadData reads every entry with its owner's name,
 * gets the user's bits for all of them in one call, and keeps the listable ones in mItems.
 * DoSearch rebuilds the view from mItems without querying again. The handlers check the stored
 * bits before acting and reload when a dialog returns anything other than Cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

namespace HQ.PasswordMgr
{
	public class PasswordManager : Form
	{
		/// <summary>
		/// Password-specific flags that this form and EditPassword cast into
		/// AccessControl.EACLPerms and test alongside its built-in bits such as eList and eEdit.
		/// </summary>
		public enum EACLPerms
		{
			eViewPassword = 1024,
			eDelPassword = 2048,
			eViewOtherInfo = 4096,
		};

		private System.ComponentModel.IContainer components;
		private ListView lv_Entries;
		private ColumnHeader columnHeader1;
		private Button b_Add;
		private Button b_Edit;
		private Button b_Remove;
		private Button b_ACL;

		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader2;
		private ConnMgr mConnMgr;
		private HQ.DevSupport.SearchManager mSearch;


		/// <summary>
		/// Holds every listable entry from the last LoadData, whether or not it is filtered out,
		/// with its bits in Data.
		/// </summary>
		private List<PKListItem> mItems;

		private Label label1;
		private TextBox t_Search;

		public PasswordManager(ConnMgr inConnMgr)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			StringSorter ss = new StringSorter(lv_Entries, 0, true);
			mSearch = new DevSupport.SearchManager(t_Search, 1);
			mSearch.DoSearch += new DevSupport.SearchManager.SearchManagerDelegate(DoSearch);
			mItems = new List<PKListItem>();
			LoadData();
		}

		/// <summary>
		/// Returns false when inText contains inSearch, so callers read !DoFilter as a match.
		/// Callers upper-case both strings, which makes the match case-insensitive: "mail" becomes
		/// "MAIL" and matches a Name of "Web Mail".
		/// </summary>
		private bool DoFilter(String inSearch, String inText)
		{
			if (inText.Contains(inSearch))
			{
				return false;
			}
			return true;
		}

		private void DoSearch(object field, String text)
		{
			this.lv_Entries.Items.Clear();
			this.lv_Entries.SuspendLayout();

			String upper_text = text.ToUpper();
			// Empty text shows every stored item; otherwise an item stays if its Name, Descr or
			// owner name contains the text.
			bool search = (upper_text.Length > 0);

			foreach (PKListItem li in this.mItems)
			{
				if (!search || !DoFilter(upper_text, li.Text.ToUpper()) || !DoFilter(upper_text, li.SubItems[1].Text.ToUpper())
					|| !DoFilter(upper_text, li.SubItems[2].Text.ToUpper()))
				{
					this.lv_Entries.Items.Add(li);
				}
			}

			this.lv_Entries.ResumeLayout();
		}

		private void LoadData()
		{
			this.lv_Entries.Items.Clear();
			this.mItems.Clear();

			// The inner join supplies the owner's FullName, so an entry whose PK_User has no
			// matching users row is not listed.
			String cmd = "SELECT passwords.PK_Index, Name, Descr, FullName FROM passwords INNER JOIN users ON passwords.PK_User=users.PK_Index ORDER BY Name";

			Query q = new Query(mConnMgr, cmd, "passwords", false);
			DataTable dt = q.Run();
			q.Close();

			List<PrimaryKey> keys = PrimaryKey.BuildKeyList(dt);
			// The loop reads perms[i] for dt.Rows[i], relying on the array following the key
			// list's row order.
			AccessControl.EACLPerms[] perms = AccessControl.GetPerms(mConnMgr.UserKey, keys, PrimaryKey.EOwner.ePassword, AccessControl.EACLPerms.eNone);


			String upper_text = this.t_Search.Text.ToUpper();
			bool search = (upper_text.Length > 0);

			for (int i = 0; i < dt.Rows.Count; i++)
			{
				AccessControl.EACLPerms perm = perms[i];
				// Rows without eList never reach mItems, so a search cannot bring them back.
				if ((perm & AccessControl.EACLPerms.eList) == 0)
				{
					continue;
				}

				DataRow r = dt.Rows[i];

				String[] sa = new String[3];
				sa[0] = r["Name"] as String;
				sa[1] = r["Descr"] as String;
				sa[2] = r["FullName"] as string;

				PKListItem<AccessControl.EACLPerms> li = new PKListItem<AccessControl.EACLPerms>(r, sa);
				// Keeping the bits on the item lets the edit and remove checks skip another lookup
				// until the next reload.
				li.Data = perm;
				this.mItems.Add(li);

				// The current search text is applied here too, so a reload after a dialog keeps
				// the filter.
				if (!search || !DoFilter(upper_text, sa[0].ToUpper()) || !DoFilter(upper_text, sa[1].ToUpper()) || !DoFilter(upper_text, sa[2].ToUpper()))
				{
					lv_Entries.Items.Add(li);
				}
			}
		}

		private void b_Add_Click(object sender, EventArgs e)
		{
			EditPassword ep = new EditPassword(mConnMgr, null);
			if (ep.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			LoadData();
		}

		private void b_Edit_Click(object sender, EventArgs e)
		{
			DoEdit();
		}

		private void lv_Entries_DoubleClick(object sender, EventArgs e)
		{
			DoEdit();
		}

		private void DoEdit()
		{
			if (lv_Entries.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem<AccessControl.EACLPerms> pkli = (PKListItem<AccessControl.EACLPerms>)lv_Entries.SelectedItems[0];

			// Only the broad eView bit is checked here; EditPassword applies the finer password,
			// other-info and edit bits itself.
			if ((pkli.Data & AccessControl.EACLPerms.eView) == 0)
			{
				// No view permission
				MessageBox.Show(this, "You do not have permission to view this item.");
				return;
			}

			EditPassword ep = new EditPassword(mConnMgr, pkli.Key);
			if (ep.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			LoadData();
		}

		private void b_Remove_Click(object sender, EventArgs e)
		{
			if (lv_Entries.SelectedItems.Count == 0)
			{
				return;
			}

			PKListItem<AccessControl.EACLPerms> pkli = (PKListItem<AccessControl.EACLPerms>)lv_Entries.SelectedItems[0];

			// Uses the bits cached at the last LoadData rather than a fresh lookup.
			if ((pkli.Data & (AccessControl.EACLPerms)EACLPerms.eDelPassword) == 0)
			{
				// No delete permission.
				MessageBox.Show(this, "You do not have permission to remove this item.");
				return;
			}

			// Button2 makes No the default, so pressing Enter does not delete.
			DialogResult dr = MessageBox.Show(this, "Are you sure that you want to remove this password entry?  This cannot be undone.", "Remove Entry?", MessageBoxButtons.YesNo,
				MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

			if (dr == DialogResult.No)
			{
				return;
			}

			// Okay to delete.
			String cmd = "DELETE FROM passwords WHERE " + PrimaryKey.WhereClause;
			NonQuery q = new NonQuery(mConnMgr, cmd);
			pkli.Key.AddWhereParms(q);
			q.Run();
			q.Close();

			// The row is taken out of the view directly instead of reloading the list.
			lv_Entries.Items.Remove(pkli);

		}

		private void b_ACL_Click(object sender, EventArgs e)
		{
			if (lv_Entries.SelectedItems.Count == 0)
			{
				return;
			}

			PKListItem<AccessControl.EACLPerms> pkli = (PKListItem<AccessControl.EACLPerms>)lv_Entries.SelectedItems[0];

			// Builds the labelled list of bits that the ACL editor offers, adding eFirstUserPerm
			// and this form's own flags to the standard set.
			List<AccessControl.ACLMap> map = AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask, "Password Entry");
			AccessControl.AddCustomMap(map, AccessControl.EACLPerms.eFirstUserPerm, "View/Edit Password");
			AccessControl.AddCustomMap(map, (AccessControl.EACLPerms)EACLPerms.eViewOtherInfo, "View/Edit Other Info");
			AccessControl.AddCustomMap(map, (AccessControl.EACLPerms)EACLPerms.eDelPassword, "Delete Password Entry");
			HQ.ACL.EditACLs ei = new HQ.ACL.EditACLs(mConnMgr, pkli.Key, PrimaryKey.EOwner.ePassword, map);
			if (ei.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			LoadData();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Double-clicking a row opens it the same way as the Edit button.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordManager));
            this.lv_Entries = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.b_Add = new System.Windows.Forms.Button();
            this.b_Edit = new System.Windows.Forms.Button();
            this.b_Remove = new System.Windows.Forms.Button();
            this.b_ACL = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.t_Search = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lv_Entries
            // 
            resources.ApplyResources(this.lv_Entries, "lv_Entries");
            this.lv_Entries.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader3,
            this.columnHeader2});
            this.lv_Entries.FullRowSelect = true;
            this.lv_Entries.Name = "lv_Entries";
            this.lv_Entries.UseCompatibleStateImageBehavior = false;
            this.lv_Entries.View = System.Windows.Forms.View.Details;
            this.lv_Entries.DoubleClick += new System.EventHandler(this.lv_Entries_DoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.UseVisualStyleBackColor = true;
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.UseVisualStyleBackColor = true;
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // b_Remove
            // 
            resources.ApplyResources(this.b_Remove, "b_Remove");
            this.b_Remove.Name = "b_Remove";
            this.b_Remove.UseVisualStyleBackColor = true;
            this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
            // 
            // b_ACL
            // 
            resources.ApplyResources(this.b_ACL, "b_ACL");
            this.b_ACL.Name = "b_ACL";
            this.b_ACL.UseVisualStyleBackColor = true;
            this.b_ACL.Click += new System.EventHandler(this.b_ACL_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // t_Search
            // 
            resources.ApplyResources(this.t_Search, "t_Search");
            this.t_Search.Name = "t_Search";
            // 
            // PasswordManager
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.t_Search);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_ACL);
            this.Controls.Add(this.b_Remove);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.lv_Entries);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordManager";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}

}
