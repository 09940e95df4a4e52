/*
 * Shows the test export definitions for one test basis and lets the user add, edit, run, set
 * permissions on, or duplicate them. LoadData rebuilds the list from the testexports table, hiding
 * inactive rows unless Show All is checked and skipping rows the user may not list. Add, edit and
 * permission changes each reload the list only when their dialog is not cancelled. Duplicating
 * copies the selected export row and its child rows in testexports_ind, testexports_agg and
 * testexports_aggmem, then reloads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	public partial class EditTestExports : Form
	{
		ConnMgr mConnMgr;
		/// <summary>
		/// Sent to the query as an int and passed on to DefineTestExport, so every list and new
		/// definition is tied to this basis.
		/// </summary>
		PrimaryKey.EOwner mTestBasis;
		public EditTestExports(ConnMgr inConnMgr, PrimaryKey.EOwner inTestBasis)
		{
			InitializeComponent();
			new StringSorter(lv_Exports, 0, true);
			mConnMgr = inConnMgr;
			mTestBasis = inTestBasis;
			// Must follow InitializeComponent, because LoadData reads c_ShowAll and fills
			// lv_Exports.
			LoadData();
		}
		#region Methods
		void LoadData()
		{
			lv_Exports.Items.Clear();
			// The LEFT JOIN keeps exports with no client; ClientName is then DBNull, which the "as
			// string" cast turns into null.
			string sql = "SELECT testexports.PK_Index, testexports.Name, clients.Name AS ClientName FROM testexports LEFT JOIN clients ON testexports.FK_Clients=clients.PK_Index WHERE testexports.TestBasis=@TestBasis";
			if (!c_ShowAll.Checked)
				sql += " AND testexports.Active=@Active";
			sql += " ORDER BY Name";
			Query q = new Query(mConnMgr, sql, "testexports", false);
			q.AddInputParameter("@TestBasis", (int)mTestBasis);
			// This check must match the one that appended "@Active" to the SQL, so the parameter
			// exists only when its placeholder does.
			if (!c_ShowAll.Checked)
				q.AddInputParameter("@Active", true);
			DataTable dt = q.Run();
			q.Close();
			foreach (DataRow row in dt.Rows)
			{
				string[] strings = new string[] { row["Name"] as string, row["ClientName"] as string };
				PKListItem lvi = new PKListItem(row, strings);
				// Rows the user may not list are dropped here, after the item is built from the
				// row.
				if (AccessControl.Deny(lvi.Key, PrimaryKey.EOwner.eTestExport, AccessControl.EACLPerms.eList))
					continue;
				lv_Exports.Items.Add(lvi);
			}
		}

		void DoEdit()
		{
			// Selected item?
			if (lv_Exports.SelectedItems.Count == 0)
				return;
			PKListItem lvi = lv_Exports.SelectedItems[0] as PKListItem;
			// Editing needs view permission; without it the click does nothing.
			if (AccessControl.Deny(lvi.Key, PrimaryKey.EOwner.eTestExport, AccessControl.EACLPerms.eView))
				return;
			// Show dialog:
			DefineTestExport dte = new DefineTestExport(mConnMgr, mTestBasis, lvi.Key);
			// Only a non-cancelled dialog triggers a reload.
			if (dte.ShowDialog(this) == DialogResult.Cancel)
				return;
			LoadData();
		}
		#endregion
		#region Event Handlers
		private void lv_Exports_DoubleClick(object sender, EventArgs e)
		{
			DoEdit();
		}
		private void b_Add_Click(object sender, EventArgs e)
		{
			DefineTestExport dte = new DefineTestExport(mConnMgr, mTestBasis, null);
			if (dte.ShowDialog(this) == DialogResult.Cancel)
				return;
			LoadData();
		}
		private void b_Edit_Click(object sender, EventArgs e)
		{
			DoEdit();
		}
		private void b_RunNow_Click(object sender, EventArgs e)
		{
			// Selected item?
			if (lv_Exports.SelectedItems.Count == 0)
				return;
			PKListItem lvi = lv_Exports.SelectedItems[0] as PKListItem;
			Tests.RunTestExport(mConnMgr, lvi.Key);
		}
		private void c_ShowAll_CheckedChanged(object sender, EventArgs e)
		{
			LoadData();
		}

		private void b_ACL_Click(object sender, EventArgs e)
		{
			// Selected item?
			if (lv_Exports.SelectedItems.Count == 0)
				return;
			PKListItem lvi = lv_Exports.SelectedItems[0] as PKListItem;
			// Edit ACLs:
			List<AccessControl.ACLMap> map = AccessControl.CreateMap((AccessControl.EACLPerms.eAllPermsMask), "Test Export");
			// The map covers every permission bit under the label "Test Export".
			ACL.EditACLs eacl = new ACL.EditACLs(mConnMgr, lvi.Key, PrimaryKey.EOwner.eTestExport, map);
			if (eacl.ShowDialog(this) == DialogResult.Cancel)
				return;
			// Reloaded because changed list permissions can change which rows appear.
			LoadData();
		}

		private void b_Dup_Click(object sender, EventArgs e)
		{
			// Selected item?
			if (lv_Exports.SelectedItems.Count == 0)
				return;
			PKListItem lvi = lv_Exports.SelectedItems[0] as PKListItem;
			// Button2 makes No the default, so pressing Enter does not duplicate.
			if (MessageBox.Show(this, "Are you sure that you want to duplicate this export definition?", "Duplicate?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;
			// Get the record:
			string sql = "SELECT * FROM testexports WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, sql, "testexports", false);
			lvi.Key.AddWhereParms(q);
			DataTable dt = q.Run();
			PrimaryKey key = null;
			// We need a new key range and new records in 3 tables:
			NonQuery nq = new NonQuery(mConnMgr);
			// The first row matched by the original key; its values seed the copy, whose name
			// becomes "Copy of " plus the original name.
			DataRow row = dt.Rows[0];
			sql = "INSERT testexports SET Name=@Name, FK_Clients=@FK_Clients, PIOptions=@PIOptions, BIOptions=@BIOptions, TLOptions=@TLOptions,Active=@Active, Options=@Options, TestBasis=@TestBasis, PolyIOptions=@PolyIOptions, RandIOptions=@RandIOptions";
			nq.Reset(sql);
			nq.AddInputParameter("@Name", string.Format("Copy of {0}", row["Name"] as string));
			nq.AddInputParameter("@FK_Clients", row["FK_Clients"]);
			nq.AddInputParameter("@PIOptions", row["PIOptions"]);
			nq.AddInputParameter("@BIOptions", row["BIOptions"]);
			nq.AddInputParameter("@TLOptions", row["TLOptions"]);
			nq.AddInputParameter("@Active", row["Active"]);
			nq.AddInputParameter("@Options", row["Options"]);
			nq.AddInputParameter("@TestBasis", row["TestBasis"]);
			nq.AddInputParameter("@PolyIOptions", row["PolyIOptions"]);
			nq.AddInputParameter("@RandIOptions", row["RandIOptions"]);
			// The returned key identifies the new testexports row and is the foreign key for every
			// child row copied below.
			key = nq.Run(key);
			// Handle the testexports_ind table:
			sql = "SELECT * FROM testexports_ind WHERE FK_TestExports=@FK_TestExports";
			q.Reset(sql);
			// Child rows are read by the original key but written under the new one.
			q.AddInputParameter("@FK_TestExports", lvi.Key);
			DataTable dt1 = q.Run();
			sql = "INSERT testexports_ind SET FK_TestTypes=@FK_TestTypes, FK_TestExports=@FK_TestExports, Options=@Options";
			foreach (DataRow row1 in dt1.Rows)
			{
				nq.Reset(sql);
				nq.AddInputParameter("@FK_TestTypes", row1["FK_TestTypes"]);
				nq.AddInputParameter("@Options", row1["Options"]);
				nq.AddInputParameter("@FK_TestExports", key);
				nq.Run();
			}
			// Handle the testexports_agg table:
			sql = "SELECT * FROM testexports_agg WHERE FK_TestExports=@FK_TestExports";
			q.Reset(sql);
			q.AddInputParameter("@FK_TestExports", lvi.Key);
			DataTable dt2 = q.Run();
			sql = "INSERT testexports_agg SET FK_TestExports=@FK_TestExports, Options=@Options, Name=@Name, Pass=@Pass, Fail=@Fail";
			foreach (DataRow row2 in dt2.Rows)
			{
				nq.Reset(sql);
				nq.AddInputParameter("@Options", row2["Options"]);
				nq.AddInputParameter("@FK_TestExports", key);
				nq.AddInputParameter("@Name", row2["Name"]);
				nq.AddInputParameter("@Pass", row2["Pass"]);
				nq.AddInputParameter("@Fail", row2["Fail"]);
				// The new aggregate's key is kept because aggmem rows point at the aggregate, not
				// at the export.
				PrimaryKey agKey = nq.Run((PrimaryKey)null);
				// And fix up the aggmem table:
				string aggSQL = "SELECT * FROM testexports_aggmem WHERE FK_TestExportsAgg=@FK_TestExportsAgg";
				q.Reset(aggSQL);
				// Members are found through the original aggregate's PK_Index; for example, two
				// aggregates with three members each give two aggregate inserts and six member
				// inserts.
				q.AddInputParameter("@FK_TestExportsAgg", row2["PK_Index"]);
				DataTable dtAggMem = q.Run();

				aggSQL = "INSERT testexports_aggmem SET FK_TestExportsAgg=@FK_TestExportsAgg, FK_TestTypes=@FK_TestTypes";
				foreach (DataRow rowAggMem in dtAggMem.Rows)
				{
					nq.Reset(aggSQL);
					nq.AddInputParameter("@FK_TestExportsAgg", agKey);
					nq.AddInputParameter("@FK_TestTypes", rowAggMem["FK_TestTypes"]);
					nq.Run();
				}
			}
			nq.Close();
			q.Close();
			// Reloads so the copy appears in the list.
			LoadData();
		}
		#endregion
	}
}
