/*
 * Lists each bc_siteusers link as user full name, site name and username, ordered by full name and
 * then by site name. Add, Edit (the button or a double-click) and Dup all open BCEditUser, and any
 * result other than Cancel reloads the whole list. Delete asks for confirmation, removes the link
 * row by its key and then drops only that item from the list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ.BackgroundChecks
{
	public partial class BCDefineUsers : Form
	{
		private ConnMgr	mConnMgr;

		public BCDefineUsers(ConnMgr inConnMgr)
		{
			InitializeComponent();
			new StringSorter(lv_Users, 0, true);
			mConnMgr = inConnMgr;

			LoadData();
		}

		private void LoadData()
		{
			lv_Users.Items.Clear();

			// Load up the list.
			string	query = "SELECT bc_siteusers.PK_Index, FullName, SiteName, Username FROM " +
							"bc_siteusers INNER JOIN bc_sites ON bc_siteusers.FK_BCSites=bc_sites.PK_Index " +
							"INNER JOIN users ON bc_siteusers.FK_Users=users.PK_Index ORDER BY FullName, SiteName";

			Query	q = new Query(mConnMgr, query, "bc_users", false);
			DataTable	t = q.Run();
			q.Close();

			foreach (DataRow itemd in t.Rows)
			{
				// The order of these strings must match the column headers: user, site, then
				// username.
				string[]	items = { itemd["Fullname"] as string, itemd["SiteName"] as string, itemd["Username"] as string };
				PKListItem	i = new PKListItem(itemd, items);
				lv_Users.Items.Add(i);
			}
		}

		private void b_Add_Click(object sender, EventArgs e)
		{
			BCEditUser	dlg = new BCEditUser(mConnMgr, null, false);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			LoadData();
		}

		private void b_Edit_Click(object sender, EventArgs e)
		{
			DoEditUser();
		}

		private void lv_Users_DoubleClick(object sender, EventArgs e)
		{
			DoEditUser();
		}

		private void DoEditUser()
		{
			// With nothing selected, Edit and double-click do nothing.
			if (lv_Users.SelectedItems.Count == 0)
				return;

			PKListItem	item = (PKListItem) lv_Users.SelectedItems[0];

			BCEditUser	dlg = new BCEditUser(mConnMgr, item.Key, false);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			LoadData();
		}

		private void b_Delete_Click(object sender, EventArgs e)
		{
			if (lv_Users.SelectedItems.Count == 0)
				return;

			PKListItem	item = (PKListItem) lv_Users.SelectedItems[0];

			// Button2 makes No the default answer, so pressing Enter does not delete.
			if (MessageBox.Show(this, "Are you sure that you want to delete this user?  This cannot be undone.", "Delete User?",
								MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;

			// Only the bc_siteusers link row is deleted; the users and bc_sites rows it joins are
			// left in place.
			string		query = "DELETE FROM bc_siteusers WHERE " + PrimaryKey.WhereClause;

			NonQuery	q = new NonQuery(mConnMgr, query);
			item.Key.AddWhereParms(q);
			q.Run();
			q.Close();

			// The list item is removed locally, without reloading.
			lv_Users.Items.Remove(item);
		}

		private void b_Dup_Click(object sender, EventArgs e)
		{
			if (lv_Users.SelectedItems.Count == 0)
				return;

			PKListItem	item = (PKListItem) lv_Users.SelectedItems[0];

			// Dup passes the selected key with true, where Edit passes the same key with false and
			// Add passes no key.
			BCEditUser	dlg = new BCEditUser(mConnMgr, item.Key, true);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			LoadData();
		}
	}
}
