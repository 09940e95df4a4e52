/*
 * Lists background check sites with the name of their test type and opens BCEditSite dialogs to
 * add or edit them. Whenever a dialog closes with any result other than Cancel, the whole list is
 * reloaded from the database. Delete asks for confirmation, runs a DELETE keyed on the selected
 * row and removes just that item from the list. The Show All box widens the query to include
 * inactive sites, which are drawn in grey.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace HQ.BackgroundChecks
{
	public partial class BCDefineSites : Form
	{
		private ConnMgr	mConnMgr;

		public BCDefineSites(ConnMgr inConnMgr)
		{
			InitializeComponent();
			new StringSorter(lv_Sites, 0, true);
			mConnMgr = inConnMgr;

			LoadData();
		}

		private void LoadData()
		{
			lv_Sites.Items.Clear();

			// Load up the list.
			string	query = "SELECT bc_sites.PK_Index, bc_sites.Active, SiteName, Name FROM " +
							"bc_sites INNER JOIN testtypes ON bc_sites.FK_TestTypes=testtypes.PK_Index";

			// Without Show All, only rows with Active=1 are fetched; the condition is appended
			// after the join, so it filters the joined rows.
			if (!c_ShowAll.Checked)
				query += " WHERE Active=1";


			Query	q = new Query(mConnMgr, query, "bc_sites", false);
			DataTable	t = q.Run();
			q.Close();

			foreach (DataRow itemd in t.Rows)
			{
				string[]	items = { itemd["SiteName"] as string, itemd["Name"] as string };

				PKListItem	i = new PKListItem(itemd, items);

				// Inactive rows can only appear here when Show All is checked, and they are greyed
				// to set them apart.
				if (!Query.ExtractBool(itemd, "Active", false))
					i.ForeColor = Color.Gray;

				lv_Sites.Items.Add(i);
			}
		}

		private void b_Add_Click(object sender, EventArgs e)
		{
			BCEditSite	dlg = new BCEditSite(mConnMgr, null);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			LoadData();
		}

		private void b_Edit_Click(object sender, EventArgs e)
		{
			DoEditSite();
		}

		private void b_Delete_Click(object sender, EventArgs e)
		{
			if (lv_Sites.SelectedItems.Count == 0)
				return;

			PKListItem	item = (PKListItem) lv_Sites.SelectedItems[0];

			// Button2 makes No the default answer, so pressing Enter does not delete.
			if (MessageBox.Show(this, "Are you sure that you want to delete this background check site? This cannot be undone.", "Delete Site?",
								MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;

			// The key placeholders in the WHERE clause are filled from the selected item's key by
			// AddWhereParms before the statement runs.
			string		query = "DELETE FROM bc_sites WHERE " + PrimaryKey.WhereClause;

			NonQuery	q = new NonQuery(mConnMgr, query);
			item.Key.AddWhereParms(q);
			q.Run();
			q.Close();

			// Only the deleted item is removed, rather than calling LoadData, which saves a second
			// query.
			lv_Sites.Items.Remove(item);
		}

		private void lv_Sites_DoubleClick(object sender, EventArgs e)
		{
			DoEditSite();
		}

		private void DoEditSite()
		{
			if (lv_Sites.SelectedItems.Count == 0)
				return;

			PKListItem	item = (PKListItem) lv_Sites.SelectedItems[0];

			BCEditSite	dlg = new BCEditSite(mConnMgr, item.Key);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			LoadData();
		}

		private void c_ShowAll_CheckedChanged(object sender, EventArgs e)
		{
			LoadData();
		}
	}
}
