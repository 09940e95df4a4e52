/*
 * Handles the badging window's event handlers for the active list and the search list. Most button
 * and menu clicks pass the selected ALListItem to a Do* helper, and many actions end by calling
 * LoadActiveList to refresh. DoSearch builds SQL whose WHERE clause depends on whether the typed
 * text holds digits, letters or both, then fills lv_SearchList with ALListItem rows. Claiming and
 * releasing a badge run BEGIN, SELECT, UPDATE and COMMIT on one connection, so the FK_Users check
 * and the write happen in one transaction. Gathering results zips subfolders, matches file names
 * to badge numbers and stores each match as a document row, and collection receipts print either
 * as one combined report or one report per badge.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Linq;

using HQ;
using HQ.Badging;
using HQ.Reports;



namespace HQ
{
	public partial class BadgingWindow : System.Windows.Forms.Form
	{
		/// <summary>
		/// A row with a badge key opens the badge editor; a row with only an employee key opens the
		/// person editor; a row with neither does nothing.
		/// </summary>
		private void lv_ActiveList_DoubleClick(object sender, System.EventArgs e)
		{
			ALListItem item = SelectedBadge;
			if (item == null) return;

			if (item.BadgeKey != null)
				DoEditBadge();
			else if (item.EmployeeKey != null)
				DoEditPerson();
		}

		private void b_ReprintBadge_Click(object sender, System.EventArgs e)
		{
			DoReprintBadge();
		}


		#region Active List Buttons
		private void b_PrintAL_Click(object sender, System.EventArgs e)
		{
			// Holds the keys of every selected row; when nothing is selected, an empty list is
			// passed to PrintActiveList.
			List<PrimaryKey> selectedKeys = new List<PrimaryKey>(lv_ActiveList.SelectedItems.Count);
			foreach (ALListItem selected in lv_ActiveList.SelectedItems)
				selectedKeys.Add(selected.Key);

			Badges.PrintActiveList(mConnMgr, mDivision, selectedKeys, mALFlags);
		}

		private void b_PrintLabels_Click(object sender, System.EventArgs e)
		{
			Badges.PrintActiveListLabels(mConnMgr, mDivision);
		}

		private void b_Remove_Click(object sender, System.EventArgs e)
		{
			DoRemoveFromActiveList();
		}

		/// <summary>
		/// Removes the selected active-list rows. Rows in the listed later statuses need a Yes: No
		/// skips only that row, and Cancel returns before anything is removed. With inSilent set,
		/// no dialog is shown, those rows are skipped, and only rows in other statuses are removed.
		/// </summary>
		private void DoRemoveFromActiveList(bool inSilent = false)
		{
			if (lv_ActiveList.SelectedItems.Count == 0)
			{
				if (!inSilent)
					MessageBox.Show(this, BadgingLocalization.s_RemoveFromALFailed, BadgingLocalization.s_RemoveFromALTitle);
				return;
			}

			List<PrimaryKey> removeKeys = new List<PrimaryKey>();
			foreach (ALListItem listItem in lv_ActiveList.SelectedItems)
			{
				switch (listItem.Status)
				{
					case Badges.EStatus.ePrinted:
					case Badges.EStatus.eTested:
					case Badges.EStatus.eTestError:
					case Badges.EStatus.eIssued:
					case Badges.EStatus.eDenied:
					case Badges.EStatus.ePostTesting:
						{
							// these operations are more or less silly (expected to produce errors of some sort on the server) - present a confirmation dialog
							if (inSilent)
								continue;
							DialogResult dr = MessageBox.Show(this, $"{BadgingLocalization.s_Badge} {listItem.BadgeNum} {BadgingLocalization.s_RemvoeFromALMsg}", BadgingLocalization.s_RemoveFromALTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
							if (dr == DialogResult.No) continue;
							if (dr == DialogResult.Cancel) return;
						}
						break;
				}
				// Rows in any status not listed in the switch fall straight through to here and
				// are always queued for removal.
				removeKeys.Add(listItem.Key);
			}

			// do the removal
			Badges.RemoveFromActiveList(mConnMgr, removeKeys, inSilent);
			// Reloads the list so the removed rows disappear from the view.
			LoadActiveList();
		}

		private void b_ClearAL_Click(object sender, System.EventArgs e)
		{
			DoClearActiveList();
		}

		private void DoClearActiveList()
		{
			// Clearing needs the kTests_AllowPassAll permission; without it the click silently
			// does nothing.
			if (!mConnMgr.Allows(Permissions.kTests_AllowPassAll)) return;

			string message = BadgingLocalization.s_ClearALConf;
			DialogResult dr = MessageBox.Show(this, message, BadgingLocalization.s_ClearALTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (dr == DialogResult.No) return;

			mLastModDate = DateTime.MinValue;
			Badges.ClearActiveList(mConnMgr, mDivision);
			LoadActiveList();
		}
		#endregion

		#region Search Buttons
		private void b_ReprintBadge2_Click(object sender, System.EventArgs e)
		{
			DoReprintBadge();
		}

		/// <summary>
		/// Every search first empties the result list. Text shorter than three characters stops
		/// there, so typing "ab" leaves the list empty with no query sent.
		/// </summary>
		protected void DoSearch(object inField, string inText)
		{
			lv_SearchList.Items.Clear();
			if (inText.Length < 3) return;

			string wQuery = "SELECT employees.PK_Index AS EmpKey,FirstName,LastName, employees.Classification," +
				"badges.PK_Index AS BadgeKey,badges.IssueDate,badges.BadgeNum,badges.Status,badges.Comments,badges.PickUpDate," +
				" badges.LastPickupNotice,clients.Name AS Client, AltClient.Name AS AltClient, badgetypes.Sides,badgetypes.Descr FROM employees" + 
				" LEFT JOIN badges ON badges.FK_Employees=employees.PK_Index" +
				" LEFT JOIN badgetypes ON badges.FK_BadgeTypes=badgetypes.PK_Index" +
				" LEFT JOIN clients ON badges.FK_Clients=clients.PK_Index" +
				" LEFT JOIN clients AS AltClient ON badges.FK_AltClient=AltClient.PK_Index" +
				" WHERE ";

			// determine if the search text is all numbers, all text, or partial text and numbers and append to the statement
			// first we determine if its exclusively text, exclusively numbers, or an unpredictable mixture
			bool wHasNumbers = false;
			bool wHasText = false;
			// The scan stops once both kinds are seen, and any non-digit, including a space or
			// punctuation, counts as text. For example, "A1234" is mixed, "12345" is digits only,
			// and "Smith" is text only.
			foreach (char wCharacter in inText)
			{
				if (Char.IsDigit(wCharacter))
					wHasNumbers = true;
				else 
					wHasText = true;
				if (wHasNumbers && wHasText) break;
			}

			// Mixed input matches only badge numbers, and digits-only input matches badge number
			// or SSN. Text-only input matches badge number, last or first name, and only keeps
			// rows with no issue date (which includes employees with no badge, through the LEFT
			// JOIN) or an issue date inside mSearchStart..mSearchEnd.
			if (wHasNumbers && wHasText) // text intermingled with digits, could be an alphanumeric badge number.
					wQuery += "badges.BadgeNum LIKE @Value";
			else if (wHasNumbers) // only had digits - the string digits might be matching a number of different things
					wQuery += "((badges.BadgeNum LIKE @Value) OR (employees.SSN LIKE @Value))";
			else // probably a last name, or a mixed case word
				wQuery += "(badges.IssueDate IS NULL OR (badges.IssueDate>=@StartDate AND badges.IssueDate<=@EndDate)) AND ((badges.BadgeNum LIKE @Value) OR (employees.LastName LIKE @Value) OR (employees.FirstName LIKE @Value))";

			Query wSearchQuery = new Query(mConnMgr, wQuery, "employees", false); // using employee table for commit_security restriction
			// Wrapping the text in % makes LIKE match it anywhere, so "123" becomes "%123%". Both
			// date parameters are always added, though only the text-only clause refers to them.
			wSearchQuery.AddInputParameter("@Value", "%" + inText + "%");
			wSearchQuery.AddInputParameter("@StartDate", mSearchStart);
			wSearchQuery.AddInputParameter("@EndDate", mSearchEnd);

			DataTable wTable = wSearchQuery.Run();
			// The query is closed right after Run; the returned DataTable is read afterwards.
			wSearchQuery.Close();

			foreach (DataRow wRow in wTable.Rows)
			{
				PrimaryKey	wEmplKey	= new PrimaryKey(wRow, "EmpKey", PrimaryKey.EOwner.eUnknown);
				// The LEFT JOIN gives a NULL BadgeKey for employees without a badge, and those
				// rows keep a null badge key.
				PrimaryKey	wBadgeKey	= wRow.IsNull("BadgeKey")	? null : new PrimaryKey(wRow, "BadgeKey", PrimaryKey.EOwner.eUnknown);

				Employee.EClassification	wClassification = (Employee.EClassification)(long)wRow["Classification"];

				// A row is shown when "search all" is checked, when it has a badge, or when the
				// employee is classified eBadgingPerson. Other employees without a badge are
				// dropped.
				if (c_SearchAll.Checked || wBadgeKey != null || wClassification == Employee.EClassification.eBadgingPerson)
				{
					// A missing status becomes enum value 0, while the display string on 178 stays
					// empty in that case.
					Badges.EStatus	wBadgeStatus	 = (Badges.EStatus)(wRow.IsNull("Status") ? 0 : (long)wRow["Status"]);
					string			wBadgeNum		 = wRow.IsNull("BadgeNum") ? "" : wRow["BadgeNum"] as string;
					string			wLastName		 = wRow["LastName"] as string;
					string			wFirstName		 = wRow["FirstName"] as string;
					DateTime?		wIssueDate		 = wRow.IsNull("IssueDate") ? null : (DateTime?)wRow["IssueDate"];
					DateTime?		wPickUpDate		 = wRow.IsNull("PickUpDate") ? null : (DateTime?)wRow["PickUpDate"];
					DateTime?		wLastPickupNotice= wRow.IsNull("LastPickupNotice") ? null : (DateTime?)wRow["LastPickupNotice"];
					string			wClient			 = wRow.IsNull("Client") ? "" : wRow["Client"] as string;
					string			wStatus			 = wRow.IsNull("Status") ? "" : Badges.Status(wBadgeStatus);
					string			wBadgeType		 = wRow.IsNull("Descr") ? "" : wRow["Descr"] as string;
					string			wAltClient		 = wRow.IsNull("AltClient") ? "" : wRow["AltClient"] as string;
					string			wComments		 = wRow.IsNull("Comments") ? "" : wRow["Comments"] as string;
                    // Sides falls back to 0 when no badge type was joined.
                    int             wSides           = wRow.IsNull("Sides") ? 0 : (int)wRow["Sides"];
					ALListItem		wItem			 = new ALListItem(wEmplKey, wBadgeKey, wIssueDate, wPickUpDate, wLastPickupNotice, wBadgeNum, wLastName, wFirstName, wClient, wBadgeStatus, wStatus, ALListItem.EStatusDetail.eUnknown, wBadgeType, wAltClient, wComments, wSides);
					lv_SearchList.Items.Add(wItem);
				}
			}
			// A sole match is selected automatically, so the selection-based actions apply to it
			// without a click.
			if (lv_SearchList.Items.Count == 1)
				lv_SearchList.Items[0].Selected = true;
		}

		private void b_Search_Click(object sender, System.EventArgs e)
		{
			DoSearch(t_Search, t_Search.Text);
		}

		private void t_Search_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter runs the search and selects the text so the next typing replaces it. Marking
			// the key handled stops the TextBox from processing the Enter any further.
			if (e.KeyChar == '\r')
			{
				DoSearch(t_Search, t_Search.Text);
				t_Search.SelectAll();
				e.Handled = true;
			}
		}

		private void b_AddToAL_Click(object sender, System.EventArgs e)
		{
			ALListItem item = SelectedBadge;
			if (item == null) return;
			// Search rows for people without a badge carry a null BadgeKey, which is passed
			// through as it stands.
			Badges.AddToActiveList(mConnMgr, item.EmployeeKey, item.BadgeKey);
			LoadActiveList();
		}
		
		private void lv_SearchList_DoubleClick(object sender, System.EventArgs e)
		{
			DoEditBadge();
		}

		private void DoShowDocuments()
		{
			ALListItem item = SelectedBadge;
			if (item == null) return;
			// The documents dialog is owned by the employee, with the selected badge as the
			// secondary owner, and new documents default to receivable.
			Documents wDocuments = new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, item.EmployeeKey, "Test Results", PrimaryKey.EOwner.eBadge, SelectedBadgeKey);
			wDocuments.SetDefReceiveable = true;
			wDocuments.ShowDialog(this);
		}

		private void documentsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			DoShowDocuments();
		}
		#endregion

		#region Common Buttons
		private void b_NewBadge_Click(object sender, System.EventArgs e)
		{
			DoNewBadge();
		}
		
		private void b_RenewBadge_Click(object sender, System.EventArgs e)
		{
			DoRenew();
		}

		private void b_EditBadge_Click(object sender, System.EventArgs e)
		{
			DoEditBadge();
		}

		private void b_EditPerson_Click(object sender, System.EventArgs e)
		{
			DoEditPerson();
		}

		private void b_Issue_Click(object sender, System.EventArgs e)
		{
			DoIssue();
		}

		private void b_Deny_Click(object sender, System.EventArgs e)
		{
			DoDeny();
		}

		private void b_Suspend_Click(object sender, System.EventArgs e)
		{
			DoSuspend();
		}

		private void b_Reactivate_Click(object sender, System.EventArgs e)
		{
			DoReactivate();
		}

		private void b_Reissue_Click(object sender, System.EventArgs e)
		{
			DoReissue();
		}

		private void b_PrintReport_Click(object sender, System.EventArgs e)
		{
			DoBadgeReport();
		}

		private void b_ViewTests_Click(object sender, System.EventArgs e)
		{
			DoViewTests();
		}

		private void mi_Documents_Click(object sender, EventArgs e)
		{
			DoShowDocuments();
		}

		private void mi_ReOpenBadge_Click(object sender, EventArgs e)
		{
			DoReopenBadge();
		}

		private void mi_CancelBadge_Click(object sender, EventArgs e)
		{
			DoCancelBadge();
		}

		private void mi_VoidBadge_Click(object sender, EventArgs e)
		{
			DoVoidBadge();
		}
		#endregion

		private void mi_ResendReport_Click(object sender, EventArgs e)
		{
			ALListItem item = SelectedBadge;
			if (item == null) return;

			// The comment dialog doubles as the confirmation. No aborts; any other result sends
			// the report with whatever comment was typed.
			GetComment getComment = new GetComment(GetComment.EButtonStyle.eYesNo, BadgingLocalization.s_ResendReportTitle, BadgingLocalization.s_ResendReportConf, null, null);
			if (getComment.ShowDialog(this) == DialogResult.No) return;
			Badges.ProcessAutoBadgeReport(mConnMgr, item.BadgeKey, getComment.Comment);
		}

		private void mi_AddID_Click(object sender, EventArgs e)
		{
			var item = SelectedBadge;
			if (item == null) return;

			// Reads the badge's FK_Tests with a null fallback. When there is no test series, the
			// new document is owned only by the employee.
			var testSeriesKey = Query.QuickQuery(mConnMgr, item.BadgeKey, "badges", "FK_Tests", (PrimaryKey)null);
			// The ID document uses kPersonIDDocTypeKey and a title ending in today's short date.
			EditDocument wDocument = new EditDocument(mConnMgr, EditPerson.kPersonIDDocTypeKey, BadgingLocalization.s_IDPresented + " " + DateTime.Today.ToShortDateString(), PrimaryKey.EOwner.eEmployee, item.EmployeeKey);
			if (testSeriesKey != null)
				wDocument.SetSecondaryOwner(PrimaryKey.EOwner.eTestSeries, testSeriesKey);
			wDocument.ShowDialog(this);
		}

		private void mi_CScanID_Click(object sender, EventArgs e)
		{
			var item = SelectedBadge;
			if (item == null) return;

			var testSeriesKey = Query.QuickQuery(mConnMgr, item.BadgeKey, "badges", "FK_Tests", (PrimaryKey)null);
			// Follows the same steps as mi_AddID_Click: an ID document for the employee, tied to
			// the badge's test series when one exists.
			EditDocument wDocument = new EditDocument(mConnMgr, EditPerson.kPersonIDDocTypeKey, BadgingLocalization.s_IDPresented + " " + DateTime.Today.ToShortDateString(), PrimaryKey.EOwner.eEmployee, item.EmployeeKey);
			if (testSeriesKey != null)
				wDocument.SetSecondaryOwner(PrimaryKey.EOwner.eTestSeries, testSeriesKey);
			wDocument.ShowDialog(this);
		}

		private void mi_MAddTestResults_Click(object sender, EventArgs e)
		{
			var item = SelectedBadge;
			if (item == null) return;
			
			var testSeriesKey = Query.QuickQuery(mConnMgr, item.BadgeKey, "badges", "FK_Tests", (PrimaryKey)null);
			// Same pattern with the test-results document type and title, tied to the test series
			// when FK_Tests is set.
			EditDocument wDocument = new EditDocument(mConnMgr, EditPerson.kTestResultsDocTypeKey, BadgingLocalization.s_TestResultsFor + " " + DateTime.Today.ToShortDateString(), PrimaryKey.EOwner.eEmployee, item.EmployeeKey);
			if (testSeriesKey != null)
				wDocument.SetSecondaryOwner(PrimaryKey.EOwner.eTestSeries, testSeriesKey);
			wDocument.ShowDialog(this);
		}

		private void mi_AddTestResult_Click(object sender, EventArgs e)
		{
			var item = SelectedBadge;
			if (item == null) return;

			var testSeriesKey = Query.QuickQuery(mConnMgr, item.BadgeKey, "badges", "FK_Tests", (PrimaryKey)null);
			EditDocument wDocument = new EditDocument(mConnMgr, EditPerson.kTestResultsDocTypeKey, BadgingLocalization.s_TestResultsFor + " " + DateTime.Today.ToShortDateString(), PrimaryKey.EOwner.eEmployee, item.EmployeeKey);
			if (testSeriesKey != null)
				wDocument.SetSecondaryOwner(PrimaryKey.EOwner.eTestSeries, testSeriesKey);
			wDocument.ShowDialog(this);
		}

        private void lv_SearchList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateUI();
		}

		private void lv_ActiveList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateUI();
			// The external listener hears only about active-list selection changes, not
			// search-list changes.
			if (mExternalData != null)
				mExternalData.SelectedBadgeChanged(SelectedBadgeKey);
		}

		private void mi_ClaimBadge_Click(object sender, EventArgs e)
		{
			ClaimBadge(false);
		}

		/// <summary>
		/// Returns true when the current user holds the claim afterwards, whether newly or already.
		/// Returns false when nothing usable is selected, the row is missing from badge_activelist,
		/// or another user holds it. Every early exit rolls back the transaction opened here.
		/// </summary>
		private bool ClaimBadge(bool inSilent)
		{
			ALListItem item = SelectedBadge;
			if (item == null || item.Key == null) return false;
			string wQuery =
				"BEGIN";
			NonQuery wBeginTransaction = new NonQuery(mConnMgr, wQuery);
			wBeginTransaction.Exec();

			// --> NOTE: the query.Run synchronizes with the server
			wQuery =
				"SELECT FK_Users FROM badge_activelist WHERE " +
				PrimaryKey.WhereClause;

			// The SELECT runs on the NonQuery's own connection, so it sits inside the transaction
			// started by BEGIN.
			Query wGetUsers = new Query(wBeginTransaction.GetConnection(), wQuery, "badge_activelist");
			item.Key.AddWhereParms(wGetUsers);

			DataTable wTable = wGetUsers.Run();
			// The active-list row is gone, so the method rolls back and returns false without a
			// message.
			if (wTable.Rows.Count == 0)
			{
				wBeginTransaction.Reset("ROLLBACK");
				wBeginTransaction.Exec();
				wBeginTransaction.Close();
				return false;
			}
			// The badge is already claimed. The transaction is rolled back before any message box,
			// so it is not held open while a dialog waits.
			if (!wTable.Rows[0].IsNull("FK_Users"))
			{
				wBeginTransaction.Reset("ROLLBACK");
				wBeginTransaction.Exec();
				wBeginTransaction.Close();
				// A claim already held by this user counts as success. A claim by anyone else
				// reloads the list to show the current owner and reports the conflict.
				if (new PrimaryKey(wTable.Rows[0], "FK_Users", PrimaryKey.EOwner.eUnknown) == mConnMgr.UserKey)
				{
					if (!inSilent)
						MessageBox.Show(this, BadgingLocalization.s_ClaimBadgePrev, BadgingLocalization.s_ClaimBadgeTitle);
					return true;
				}
				
				LoadActiveList();
				if (!inSilent)
					MessageBox.Show(this, BadgingLocalization.s_ClaimBadgeConflict, BadgingLocalization.s_ClaimBadgeTitle);
				return false;
			}
			wQuery =
				"UPDATE badge_activelist SET FK_Users=@FK_Users WHERE " +
				PrimaryKey.WhereClause;

			// Reusing the same NonQuery keeps the UPDATE on the transaction's connection; the
			// COMMIT that follows ends it.
			wBeginTransaction.Reset(wQuery);
			wBeginTransaction.AddInputParameter("@FK_Users", mConnMgr.UserKey);
			item.Key.AddWhereParms(wBeginTransaction);
			wBeginTransaction.Run();

			wBeginTransaction.Reset("COMMIT");
			wBeginTransaction.Exec();
			wBeginTransaction.Close();

			LoadActiveList();
			return true;
		}


		/// <summary>
		/// Mirrors ClaimBadge inside one transaction: only the user who holds the claim can clear
		/// it. If the row is missing, it rolls back silently; if someone else or no one holds the
		/// claim, it rolls back and shows an error.
		/// </summary>
		private void mi_ReleaseBadge_Click(object sender, EventArgs e)
		{
			ALListItem item = SelectedBadge;
			if (item == null || item.Key == null) return;

			string wQuery =
				"BEGIN";
			NonQuery wBeginTransaction = new NonQuery(mConnMgr, wQuery);
			wBeginTransaction.Exec();

			wQuery =
				"SELECT FK_Users FROM badge_activelist WHERE " +
				PrimaryKey.WhereClause;
			Query wGetUsers = new Query(wBeginTransaction.GetConnection(), wQuery, "badge_activelist");
			item.Key.AddWhereParms(wGetUsers);

			DataTable wTable = wGetUsers.Run();
			if (wTable.Rows.Count == 0)
			{
				wBeginTransaction.Reset("ROLLBACK");
				wBeginTransaction.Exec();
				wBeginTransaction.Close();
				return;
			}
			// An unclaimed row and a row claimed by someone else are both treated as an error for
			// this user.
			if (wTable.Rows[0].IsNull("FK_Users") || mConnMgr.UserKey != (long)wTable.Rows[0]["FK_Users"])
			{
				wBeginTransaction.Reset("ROLLBACK");
				wBeginTransaction.Exec();
				wBeginTransaction.Close();
				MessageBox.Show(this, BadgingLocalization.s_ReleaseBadgeErr, BadgingLocalization.s_ReleaseBadgeTitle);
				return;
			}
			wQuery =
				"UPDATE badge_activelist SET FK_Users=@FK_Users WHERE " +
				PrimaryKey.WhereClause;
			wBeginTransaction.Reset(wQuery);
			// Writing a null PrimaryKey into FK_Users releases the claim.
			wBeginTransaction.AddInputParameter("@FK_Users", (PrimaryKey)null);
			item.Key.AddWhereParms(wBeginTransaction);
			wBeginTransaction.Run();

			wBeginTransaction.Reset("COMMIT");
			wBeginTransaction.Exec();
			wBeginTransaction.Close();

			LoadActiveList();
		}

		/// <summary>
		/// The user picks a folder (the last one is remembered in a local setting) and a document
		/// type. Subfolders can optionally be zipped, then each top-level file whose name starts
		/// with a known badge number is stored as a document. Optionally, zipped subfolders and
		/// stored files are deleted.
		/// </summary>
		private void mi_GatherResults_Click(object sender, EventArgs e)
		{
			// A failure reading the saved path is ignored, and the folder browser opens at its
			// default.
			try
			{
				var path = mConnMgr.ReadLocalSetting("Badging_ResultsPath", null);
				if (path != null)
					folderBrowserDialog1.SelectedPath = path;
			}
			catch {}
			if (folderBrowserDialog1.ShowDialog(this) == DialogResult.Cancel) return;
			var wDirectory = new DirectoryInfo(folderBrowserDialog1.SelectedPath);
			// A folder that no longer exists ends the action quietly, and the path is saved only
			// once it is confirmed to exist.
			if (!wDirectory.Exists) return;

			mConnMgr.SaveLocalSetting("Badging_ResultsPath", wDirectory.FullName);
			string wQuery = "SELECT PK_Index, Descr FROM doctypes WHERE Category=@Category AND Deprecated=@Deprecated";
			Query wTypesQuery = new Query(mConnMgr, wQuery, "doctypes", false); // commit_security restricts to right division
			wTypesQuery.AddInputParameter("@Category", (int)PrimaryKey.EOwner.eEmployee);
			wTypesQuery.AddInputParameter("@Deprecated", false);

			DataTable wTable = wTypesQuery.Run();

			// The server's configured test-results type preselects its row in the dialog. If that
			// value is missing or not a number, the parse failure is swallowed and 0 is used for
			// the comparison.
			long wTestResultId = 0;
			try { wTestResultId = long.Parse(mConnMgr.GetServerValue(EditPerson.kTestResultsDocTypeKey, null, false)); }
			catch { }

			// query user to select options
			PKListDialog wSelection = new PKListDialog(BadgingLocalization.s_DocType, BadgingLocalization.s_DocTypeMsg, false);

			// The checkable "Delete Files" option decides later deletions. The comment template's
			// {BadgeNum} is replaced per file on 597.
			wSelection.SetOtherButton("Delete Files", null, true);
			wSelection.SetComments("Results for {BadgeNum}");
			wSelection.AddColumn("Document Type");
			foreach (DataRow wRow in wTable.Rows)
				wSelection.AddRow(wRow, wRow["Descr"] as string, (long)wRow["PK_Index"] == wTestResultId);

			// Cancel or an empty selection ends the action with nothing stored.
			if (wSelection.ShowDialog(this) == DialogResult.Cancel)
			{
				wTypesQuery.Close();
				return;
			}
			if (wSelection.Selection == null) return;

			// The chosen row's Index becomes FK_DocTypes for every stored file.
			wTestResultId = wSelection.Selection.Index;

			// confirm if user wants subdirectories zipped
			DialogResult wDialogResult = MessageBox.Show(this, BadgingLocalization.s_GatherFoldersMsg, BadgingLocalization.s_GatherFoldersTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (wDialogResult == DialogResult.Cancel) return;
			// Yes zips each subfolder whose name has at least 8 characters into the chosen folder,
			// so subfolder "12345678" becomes "12345678.zip". GetFiles runs afterwards, so these
			// zips are also seen by the file loop. No skips zipping; Cancel stops everything.
			if (wDialogResult == DialogResult.Yes)
			{
				string wComment = $"Compressed by HQ; User: {mConnMgr.UserName}; Date: {DateTime.Now}";

				DirectoryInfo[] wSubDirectories = wDirectory.GetDirectories();
				foreach (DirectoryInfo wSubDirectory in wSubDirectories)
					if (wSubDirectory.Name.Length >= 8)
					{
						// A failure zipping or deleting one subfolder is swallowed and the next
						// one is tried. A subfolder is deleted only after its zip was saved.
						try
						{
							using (Ionic.Zip.ZipFile wZipFile = new Ionic.Zip.ZipFile())
							{
								wZipFile.AddDirectory(wSubDirectory.FullName);
								wZipFile.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
								wZipFile.Comment = wComment;
								string wZipFileName = string.Format("{0}\\{1}.zip", wDirectory.FullName, wSubDirectory.Name);
								wZipFile.Save(wZipFileName);
							}

							if (wSelection.IsOtherButtonChecked())
								wSubDirectory.Delete(true);
						}
						catch {}
					}
			}

			// gather the result files
			var wFiles = wDirectory.GetFiles();
			// GetFiles returns only top-level files; an empty folder ends without a summary
			// message.
			if (wFiles.Length == 0) return;

			FloatingMessageBox wMessageBox = new FloatingMessageBox(BadgingLocalization.s_GatheringResultFiles, BadgingLocalization.s_MayTakeSevMinutes);
			wMessageBox.Show(this);

			wQuery = "SELECT FK_Tests, FK_Employees FROM badges WHERE BadgeNum=@BadgeNum";
			string wDocQuery = "INSERT INTO documents SET " +
				"FileName=@FileName, " +
				"Descr=@Descr, " +
				"Deprecated=@Deprecated," +
				"FileDate=@FileDate, " +
				"FileData=@FileData, " +
				"FK_Employees=@FK_Employees, " +
				"FK_TestSeries=@FK_TestSeries," +
				"FK_DocTypes=@FK_DocTypes, " +
				"Owner=@Owner, " +
				"OwnerKey=@OwnerKey, " +
				"Owner2=@Owner2, " +
				"Owner2Key=@Owner2Key";
			NonQuery wAddDocQuery = new NonQuery(mConnMgr);
			int wStored = 0;
			foreach (FileInfo wFile in wFiles)
			{
				// The badge number is the name up to the first space, or the whole name when there
				// is none. It must be at least 8 characters and is capped at 9. For example,
				// "123456789 result.pdf" gives "123456789", "12345678 a.pdf" gives "12345678", and
				// "1234567 x.pdf" is skipped.
				int wStartIndex = wFile.Name.Length;
				int wIndex = wFile.Name.IndexOf(' ');
				if (wIndex > 0) wStartIndex = wIndex;
				if (wStartIndex >= 8)
				{
					if (wStartIndex > 9) wStartIndex = 9; // just use part of file name
					string wBadgeNum = wFile.Name.Substring(0, wStartIndex);
					string	wComment = wSelection.Comments.Replace("{BadgeNum}", wBadgeNum);

					// The types query object is reused for the badge lookup. A file is stored only
					// when exactly one badge has that number; zero or several matches skip it.
					wTypesQuery.Reset(wQuery);
					wTypesQuery.AddInputParameter("@BadgeNum", wBadgeNum);
					wTable = wTypesQuery.Run();
					if (wTable.Rows.Count == 1)
					{
						// The whole file is read into memory and stored in the FileData column.
						byte[] wData = new byte[wFile.Length];
						var wStream = wFile.OpenRead();
						wStream.Read(wData, 0, (int)wFile.Length);
						wStream.Close();

						wAddDocQuery.Reset(wDocQuery);
						wAddDocQuery.AddInputParameter("@FileName", wFile.Name);
						wAddDocQuery.AddInputParameter("@Descr", wComment);
						wAddDocQuery.AddInputParameter("@Deprecated", false);
						wAddDocQuery.AddInputParameter("@FileDate", wFile.LastWriteTimeUtc);
						wAddDocQuery.AddInputParameter("@FileData", wData);
						// The employee is the document's owner and the test series its secondary
						// owner, and the same keys also fill the FK columns.
						wAddDocQuery.AddInputParameter("@FK_Employees", wTable.Rows[0]["FK_Employees"]);
						wAddDocQuery.AddInputParameter("@FK_TestSeries", wTable.Rows[0]["FK_Tests"]);
						wAddDocQuery.AddInputParameter("@FK_DocTypes", wTestResultId);
						wAddDocQuery.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);
						wAddDocQuery.AddInputParameter("@OwnerKey", wTable.Rows[0]["FK_Employees"]);
						wAddDocQuery.AddInputParameter("@Owner2", (int)PrimaryKey.EOwner.eTestSeries);
						wAddDocQuery.AddInputParameter("@Owner2Key", wTable.Rows[0]["FK_Tests"]);
						wAddDocQuery.Run();

						// The source file is deleted only after its insert ran. A failed delete is
						// ignored, and the file still counts as stored.
						try
						{
							if (wSelection.IsOtherButtonChecked())
								wFile.Delete();
						}
						catch { }
						++wStored;
					}
				}
			}
			wTypesQuery.Close();
			wAddDocQuery.Close();
			wMessageBox.Close();
			MessageBox.Show(this, $"{BadgingLocalization.s_Stored} {wStored} {BadgingLocalization.s_Files}.", BadgingLocalization.s_GatherResultFilesComp);
		}

		private void b_SDN_Click(object sender, EventArgs e)
		{
		}

		private void mi_CollReceipt_Click(object sender, EventArgs e)
		{
			DoCollectionReceipt(false);
		}

		/// <summary>
		/// Receipts cover the selected active-list rows; with none selected, a message is shown and
		/// false returned.
		/// </summary>
		private bool DoCollectionReceipt(bool inSilent)
		{
			List<ALListItem> selectedItems = new List<ALListItem>(lv_ActiveList.SelectedItems.Count);
			foreach (ALListItem content in lv_ActiveList.SelectedItems)
				selectedItems.Add(content);

			if (selectedItems.Count == 0)
			{
				MessageBox.Show(this, BadgingLocalization.s_NoALSel, BadgingLocalization.s_NoALSelTitle);
				return false;
			}

			return DoCollectionReceipt(selectedItems, inSilent);
		}

		/// <summary>
		/// Wraps one item in a list so it goes through the same printing path.
		/// </summary>
		private bool DoCollectionReceipt(ALListItem inItem, bool inSilent)
		{
			var wList = new List<ALListItem>();
			wList.Add(inItem);
			return DoCollectionReceipt(wList, inSilent);
		}

		/// <summary>
		/// Returns false on an empty list, on Cancel, or when no printer is available, and true
		/// after printing. With several items and not silent, Yes prints one combined receipt and
		/// No (the default button) prints one per badge. Silent mode always prints combined and
		/// skips PrepareToPrint.
		/// </summary>
		private bool DoCollectionReceipt(List<ALListItem> list, bool inSilent)
		{
			if (list.Count == 0) return false;
			bool wCombined = true;
			Printer wPrinter;
			DataTable wReceipt;

			if (list.Count > 1 && !inSilent)
			{
				DialogResult wDialogResult = MessageBox.Show(this, BadgingLocalization.s_CombineReceiptMsg, BadgingLocalization.s_CombineReceiptTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
				if (wDialogResult == DialogResult.Cancel) return false;
				wCombined = wDialogResult == DialogResult.Yes;
			}

			wPrinter = Printer.GetPrinter("Badge_CollectionReceipt", BadgingLocalization.s_NoReceiptPrinter);
			if (wPrinter == null) return false;
			if (!inSilent)
			{
				wPrinter = wPrinter.PrepareToPrint("Badge_CollectionReceipt", BadgingLocalization.s_BadgeCollReceipt, BadgingLocalization.s_BadgeCollReceipt);
				if (wPrinter == null) return false;
			}

			// TestName is filled from the item's badge type description.
			wReceipt = new DataTable("receipt");
			wReceipt.Columns.Add("BadgeNum");
			wReceipt.Columns.Add("FirstName");
			wReceipt.Columns.Add("LastName");
			wReceipt.Columns.Add("TestName");
			wReceipt.Columns.Add("Client");

			if (wCombined)
			{
				foreach (var wBadge in list)
				{
					DataRow row = wReceipt.NewRow();
					row["BadgeNum"] = wBadge.BadgeNum;
					row["FirstName"] = wBadge.FirstName;
					row["LastName"] = wBadge.LastName;
					row["TestName"] = wBadge.BadgeType;
					row["Client"] = wBadge.Client;
					wReceipt.Rows.Add(row);
				}
				ReportProxy wReport = new ReportProxy("Badging.BadgePickupReport", wReceipt, mConnMgr, true, null, null);
				wPrinter.SetupReport(wReport);
				wReport.PrintToPrinter(1, true, 1, 100);
				wReport.Dispose();
			}
			else
			{
				foreach (var wBadge in list)
				{
					// The single table is emptied for each badge, so each report holds exactly one
					// row.
					wReceipt.Rows.Clear();
					DataRow row = wReceipt.NewRow();
					row["BadgeNum"] = wBadge.BadgeNum;
					row["FirstName"] = wBadge.FirstName;
					row["LastName"] = wBadge.LastName;
					row["TestName"] = wBadge.BadgeType;
					row["Client"] = wBadge.Client;
					wReceipt.Rows.Add(row);
					ReportProxy wReport = new ReportProxy("Badging.BadgePickupReport", wReceipt, mConnMgr, true, null, null);
					wPrinter.SetupReport(wReport);
					wReport.PrintToPrinter(1, true, 1, 100);
					wReport.Dispose();
				}
			}
			return true;
		}
	}
}
