/*
 * Builds the employee editor's supporting pieces: a list row type that carries an optional
 * expiration date, permission-based menu enabling, and the editor for an employee's alternate
 * divisions. HandleAltDivisions reads the current assignments, shows a checkbox dialog of eligible
 * divisions, then compares the selection with the stored rows to delete and insert assignments,
 * logging each change. The menu and button handlers open other dialogs or services keyed on mKey.
 * Several of them call Save(false) first when mKey is null, so the opened dialog always receives a
 * key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using HQ.EntryControl;

namespace HQ {
	//===========================================================================================================
	//----------------------------------------  classEdit	Class	-----------------------------------------------

	public partial class EditEmployee : Form {
		/// <summary>
		/// A list row that also keeps an optional expiration date, read from the row's "Exp"
		/// column. Setting Exp updates both the stored value and the fifth sub-item (index 4), so
		/// the row must have at least five sub-items.
		/// </summary>
		private class EqListItem : PKListItem {
			//----------------------------------------------------------------------------------------------------
			//----------------------------------------	EqListItem	-------------------------------------------

			public EqListItem(DataRow inRow, string[] inItems)
				: base(inRow, inItems) {
				// A DBNull "Exp" leaves mExp null, and the date column stays as the base class
				// filled it.
				if (!inRow.IsNull("Exp"))
					mExp = (DateTime)inRow["Exp"];
			}

			//----------------------------------------------------------------------------------------------------
			//------------------------------------------	Exp		---------------------------------------------

			public DateTime? Exp {
				get {
					return mExp;
				}

				set {
					mExp = value;
					// Null shows an empty cell; otherwise the date appears as a culture-dependent
					// short date.
					SubItems[4].Text = mExp == null ? "" : mExp.Value.ToShortDateString();
				}
			}

			//----------------------------------------------------------------------------------------------------

			protected DateTime? mExp;
		}

		//=======================================================================================================

		private delegate void CloseWindowDelegate();
		private delegate void SetupHistoryDelegate(DataTable dt);

		/// <summary>
		/// Static, so one list is shared by every EditEmployee instance.
		/// </summary>
		private static System.Collections.ArrayList mWindows = new System.Collections.ArrayList();

		/// <summary>
		/// Walks the menu tree and sets Enabled only on leaf items (those with no dropdown), so a
		/// parent's own state is left alone. A NORDADEXMenuItem whose CanEnable is false is skipped
		/// along with its whole subtree.
		/// </summary>
		protected void EnableMenus(ToolStripMenuItem inMenu, bool inEnable) {
			// Only leaves take the new state; a parent with a dropdown keeps its own Enabled value
			// while its children are visited.
			if (inMenu.DropDown.Items.Count == 0)
				inMenu.Enabled = inEnable;
			foreach (ToolStripItem item in inMenu.DropDown.Items) {
				// Separators and other non-menu items have no Enabled state to manage here, so
				// they are skipped.
				ToolStripMenuItem submenu = item as ToolStripMenuItem;
				if (submenu == null)
					continue;
				bool can = true;
				NORDADEXMenuItem pkmenu = submenu as NORDADEXMenuItem;
				if (pkmenu != null)
					can = pkmenu.CanEnable;
				if (can)
					EnableMenus(submenu, inEnable);
			}
		}

		private void UpdateMenus() {
			// Everything under the parent of ms_IncidentReports is enabled first, and the
			// permission checks below then disable items selectively. Reversing this order would
			// re-enable items the user is not allowed to use.
			EnableMenus((ToolStripMenuItem)ms_IncidentReports.OwnerItem, true);

			mi_Hire.Enabled = mConnMgr.Allows(Permissions.kEmployee_Status);
			mi_Terminate.Enabled = mConnMgr.Allows(Permissions.kEmployee_Status);
			ms_EmpToContractor.Enabled = mConnMgr.Allows(Permissions.kEmployee_Status);

			ms_SupervisorAssignments.Enabled = mConnMgr.Allows(Permissions.kEmployee_SetRank);
			ms_CheckOutUniforms.Enabled = mConnMgr.Allows(Permissions.kEquipment_CheckOut);
			ms_CheckOutEquipment.Enabled = mConnMgr.Allows(Permissions.kEquipment_CheckOut);
			ms_CheckInUniforms.Enabled = mConnMgr.Allows(Permissions.kEquipment_CheckOut);
			ms_CheckInEquipment.Enabled = mConnMgr.Allows(Permissions.kEquipment_CheckOut);
			ms_IncidentReports.Enabled = mConnMgr.Allows(Permissions.kViewIncidentReports);
			ms_Counselings.Enabled = mConnMgr.Allows(Permissions.kViewCounselStmts);

			ms_AppHire.Enabled = mConnMgr.Allows(Permissions.kApplicants_Status);
			mi_DeleteDupApp.Enabled = mConnMgr.Allows(Permissions.kApplicants_Status);

			mi_Schedule.Enabled = mConnMgr.Allows(Permissions.kScheduling);
			mi_PrintSchedule.Enabled = mConnMgr.Allows(Permissions.kScheduling);
		}

		//---------------------------------------------------------------------------------------------------
		//-----------------------------------	HandleAltDivisions	-----------------------------------------

		private void HandleAltDivisions() {
			// Get the employee's alternate divisions
			if (!mConnMgr.Allows(Permissions.kEmployee_Transfer))
				return;
			// The LEFT JOIN keeps an assignment row even when its division row is gone; in that
			// case Name is DBNull and the later `as string` casts give null.
			string select = "SELECT altdivisions.PK_Index, FK_Divisions, Name FROM altdivisions"
								+ " LEFT JOIN divisions ON altdivisions.FK_Divisions=divisions.PK_Index"
								+ " WHERE FK_Employees=@FK_Employees";
			Query query = new Query(mConnMgr, select, "altdivisions");
			query.AddInputParameter("@FK_Employees", mKey);
			DataTable dt = query.Run();
			query.Close();

			// Get the divisions this employee can possibly be a member of (not the primary; inactive ones only if already assigned)
			select = "SELECT PK_Index, Name FROM divisions"
					+ " WHERE PK_Index!=@PrimaryDiv AND (Active=@Active";
			// Adds one OR term per current assignment so inactive divisions already assigned are
			// still offered. For example, two rows give "(Active=@Active OR PK_Index=@Div0 OR
			// PK_Index=@Div1) ORDER BY Name".
			int i = 0;
			foreach (DataRow row in dt.Rows)
				select += " OR PK_Index=@Div" + i++;
			select += ") ORDER BY Name";
			query = new Query(mConnMgr, select, "divisions");
			query.AddInputParameter("@Active", true);
			// An alternate row that equals the current primary division is therefore never listed,
			// so the removal pass below deletes it.
			query.AddInputParameter("@PrimaryDiv", cb_Division.SelectedValue);	// Don't show the primary division

			// The numbering restarts at 0 and walks dt.Rows in the same order, so each @DivN
			// parameter matches the term built above.
			i = 0;
			foreach (DataRow row in dt.Rows)
				query.AddInputParameter("@Div" + i++, row["FK_Divisions"]);

			DataTable div = query.Run();
			query.Close();

			// Display the list
			PKListDialog dlg = new PKListDialog("Select Divisions", "Select the employee's divisions", false);
			dlg.Checkboxes = true;
			dlg.AddColumn("Division");
			foreach (DataRow row in div.Rows) {
				// Pre-checks the divisions already assigned. Both keys are cast to long, so the
				// columns must hold Int64 values.
				bool b = false;
				foreach (DataRow alt in dt.Rows)
					if ((long)(alt["FK_Divisions"]) == (long)row["PK_Index"]) {
						b = true;
						break;
					}
				dlg.AddRow(row, row["Name"] as string, b);
			}
			// Cancel returns before any database change.
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			List<PKListItem> list = dlg.GetSelection();

			// Find all currently assigned items not still selected
			foreach (DataRow row in dt.Rows) {
				bool found = false;
				foreach (PKListItem item in list)
					if (item.Key == (long)row["FK_Divisions"]) {
						found = true;
						break;
					}

				if (!found) {
					// Delete assignment
					select = "DELETE FROM altdivisions WHERE " + PrimaryKey.WhereClause;
					NonQuery delete = new NonQuery(mConnMgr, select);
					delete.AddInputParameter("@PK_Index", row["PK_Index"]);
					delete.Run();
					delete.Close();
					Employee.AddHistoryEntry(mKey, mConnMgr, Employee.EEvents.eOther, "Removed from alternate division", row["Name"] as string);
					Employee.RecordEvent(mKey, mConnMgr, Employee.EEvents.eUnassignedDivision, "Removed from alternate division " + row["Name"], new PrimaryKey(row), PrimaryKey.EOwner.eDivision);
				}
			}

			// Add in any newly assigned items
			foreach (PKListItem item in list) {
				bool found = false;
				foreach (DataRow row in dt.Rows)
					if (item.Key == (long)row["FK_Divisions"]) {
						found = true;
						break;
					}
				if (!found) {
					// Add the assignment
					string badAuths = "";
					// badAuths is filled with the failing requirements and shown in the prompt
					// below.
					bool hasAuths = Employee.VerifyDivisionalAuthorizations(mConnMgr, mKey, ref badAuths, item.Key);
					if (!hasAuths) {
						// authorizations are not currently correct
						DialogResult result = MessageBox.Show(this,
							"This employee is not eligible for assignment to " + item.Text + ".  Do you want to override the required authorizations and assign the employee to this division?"
								+ "\n\n" + badAuths, "Authorization Error", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button3);
						// Cancel (the default button) stops all remaining additions. Removals
						// already made stay committed. No skips only this division.
						if (result == DialogResult.Cancel)
							return;
						if (result == DialogResult.No)
							continue;
					}

					select = "INSERT altdivisions SET FK_Divisions=@FK_Divisions, FK_Employees=@FK_Employees";
					NonQuery insert = new NonQuery(mConnMgr, select);
					insert.AddInputParameter("@FK_Divisions", item.Key);
					insert.AddInputParameter("@FK_Employees", mKey);
					insert.Run();
					insert.Close();
					// The history text records whether the assignment went through on an override.
					if (hasAuths)
						Employee.AddHistoryEntry(mKey, mConnMgr, Employee.EEvents.eOther, "Assigned to alternate division", item.Text);
					else
						Employee.AddHistoryEntry(mKey, mConnMgr, Employee.EEvents.eOther, "Assigned to alternate division (override)", item.Text);
					Employee.RecordEvent(mKey, mConnMgr, Employee.EEvents.eAssignedDivision, "Assigned to alternate division " + item.Text, item.Key, PrimaryKey.EOwner.eDivision);
				}
			}
		}

		private void mi_Schedule_Click(object sender, EventArgs e) {
			EmpSchedule dlg = new EmpSchedule(mConnMgr, mKey);
			dlg.ShowDialog(this);
		}

		private void mi_MapAddrs_Click(object sender, EventArgs e) {
			MainForm.GetMap(mConnMgr).MapEmployee(mKey);
		}

		private void mi_PrintSchedule_Click(object sender, EventArgs e) {
			Employee.PrintSchedule(mConnMgr, mKey);
		}

		private void tb_Comments_TextChanged(object sender, EventArgs e) {
			mDirtyComments = true;
		}

		private void EditEmployee_Load(object sender, EventArgs e) {
		}

		private void l_EmpKey_Click(object sender, EventArgs e) {
			l_EmpKey.ForeColor = System.Drawing.Color.Black;
		}

		private void b_PSB_Click(object sender, EventArgs e) {
			// A form with no unsaved changes skips the prompt and is treated as No, so TOPS opens
			// without a save.
			DialogResult result = !mDirty ? DialogResult.No
				: MessageBox.Show(this, "Save employee before accessing TOPS?", "Save?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
			if (result == DialogResult.Cancel)
				return;
			if (result == DialogResult.Yes)
				Save(false);
			Employee.ShowPSBWebsite(mConnMgr, mKey);
		}

		private void mi_PSBWebSite_Click(object sender, EventArgs e) {
			// Unlike b_PSB_Click, this handler saves without asking, even when nothing has
			// changed.
			Save(false);
			Employee.ShowPSBWebsite(mConnMgr, mKey);
		}

		private void mi_Credentials_Click(object sender, EventArgs e) {
			EditCredentials dlg = new EditCredentials(mConnMgr, mKey, PrimaryKey.EOwner.eEmployee);
			dlg.ShowDialog(this);
		}

		private void b_Aliases_Click(object sender, EventArgs e) {
			// A new employee has no key yet, so it is saved first to give the aliases dialog a
			// key.
			if (mKey == null)
				Save(false);
			EmpAliases dlg = new EmpAliases(mConnMgr, mKey);
			dlg.ShowDialog(this);
		}

		private void cancelPendingTerminationToolStripMenuItem_Click(object sender, EventArgs e) {
			Employee.CancelPendingTermination(mConnMgr, mKey);
		}

		private void notePadToolStripMenuItem_Click(object sender, EventArgs e) {
			if (mKey == null)
				Save(false);
			Sales.NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eEmployee, mKey, Sales.Notes.EPerms.eNone, true);
		}

		private void b_AddToCallList_Click(object sender, EventArgs e) {
			SpecialDialogs.CallList.DoAddToCallList(mConnMgr, PrimaryKey.EOwner.eEmployee, mKey);
		}

		private void mi_GetSignature_Click(object sender, EventArgs e) {
			if (mKey == null)
				Save(false);
			DocumentSup.SigDocuments.ProcessDocuments(mConnMgr, PrimaryKey.EOwner.eEmployee, null, PrimaryKey.EOwner.eUnknown, mKey, PrimaryKey.EOwner.eEmployee, null);
		}
	}
}
