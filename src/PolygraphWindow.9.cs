/*
 * Handles the polygraph window's menu and context-menu commands. These record a payment for the
 * selected exam, assign or add documents, send messages and report requests, merge a scheduled
 * polygraph into a test series, and open the exam-date, location, chart-runner and AllaNor
 * windows. Most handlers read SelectedTestItem and SelectedScheduledPoly, and a test item wins
 * when both are set. They open a modal dialog and write through mConnMgr only when that dialog
 * does not return Cancel. Merging needs exactly two selected list rows, one of each kind;
 * afterwards the scheduled row is dropped from lv_Tests and mKnownScheduledPolys. Small list-item
 * classes for location and examiner statistics, a search-term holder and a set of delegate types
 * are also declared here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using HQ.Polygraphs;

namespace HQ
{
	#region PolygraphWindow Form

	public partial class PolygraphWindow : System.Windows.Forms.Form
	{
        // ================ menu system ================

        void Payment()
        {
            // Both the menu item and the context-menu command run this method. The
            // scheduled-polygraph branch is used only when no test item is selected.
            PolygraphDetail.TestItem tItem = SelectedTestItem;
            ScheduledPolygraph       schPoly = SelectedScheduledPoly;

            if (tItem != null)
            {
                // An existing payment is reopened for editing. Otherwise a new-payment dialog is
                // seeded with the employee as owner, the exam text, division and examinee fee, and
                // a flag that is true when PaymentBy is eClient.
                HQ.Accounting.PaymentInfo payment = tItem.GetPayment(mConnMgr);
                
                HQ.Accounting.PaymentDetails details = payment != null
                    ? new HQ.Accounting.PaymentDetails(mConnMgr, payment, false)
                    : new HQ.Accounting.PaymentDetails(mConnMgr, 
                        (PrimaryKey.EOwner.eEmployee, tItem.EmployeeKey), 
                        tItem.Text, tItem.Division, 
                        tItem.ExamineeFee, tItem.PaymentBy == Contract.EPaymentBy.eClient);

                // Cancel leaves the test untouched: nothing is stored, logged or raised as an
                // event.
                if (details.ShowDialog(this) == DialogResult.Cancel) return;

                // A payment flagged as a prepayment is not attached to the test here, and no log
                // entry or event is written for it.
                if (!details.PrePayment)
                {
                    // The order is: store the payment on the test, write the ePayment log entry,
                    // then save an ePolygraphPaid event whose foreign key points at the payment.
                    tItem.SetPayment(mConnMgr, details.Payment);
                    Tests.Log(mConnMgr, Tests.ETestLogging.ePayment, tItem.Key);

                    ActionSys.Event evt = new ActionSys.Event(Tests.ETestEvents.ePolygraphPaid, tItem.Key);
                    // The foreign key ties the event to the payment record through
                    // details.Payment.PaymentKey and the ePayment owner type.
                    evt.SetForeignKey(details.Payment.PaymentKey, PrimaryKey.EOwner.ePayment);
                    evt.Save(mConnMgr);
                }

            }
            else if (schPoly != null)
            {
                // This mirrors the test-item branch but logs through ESchLogging and raises no
                // ActionSys event.
                HQ.Accounting.PaymentInfo payment = schPoly.GetPayment(mConnMgr);
                HQ.Accounting.PaymentDetails details;
                if (payment == null)
                {
                    // A new payment for a scheduled polygraph needs a person. With no employee
                    // key, an error box is shown and the payment dialog never opens.
                    if (schPoly.EmployeeKey == null)
                    {
                        MessageBox.Show(this, PolygraphsLocalization.s_PaymentPersonReq, PolygraphsLocalization.s_PaymentErrTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
						  (PrimaryKey.EOwner, PrimaryKey) oV = schPoly.EmployeeKey == null ? (PrimaryKey.EOwner.eSchPolygraph, schPoly.Key) : (PrimaryKey.EOwner.eEmployee, schPoly.EmployeeKey);
					 // The new payment is owned by the employee and carries the scheduled exam's
					 // text, division and fee. The client-pays flag comes from PaymentBy.
					 details = new HQ.Accounting.PaymentDetails(mConnMgr,
						   oV,
						   schPoly.Text, schPoly.Division,
						   schPoly.Fee, schPoly.PaymentBy == Contract.EPaymentBy.eClient);
                
                }
                else
                {
                    // The third argument is false here, the same value the test-item branch passes
                    // when it reopens an existing payment.
                    details = new HQ.Accounting.PaymentDetails(mConnMgr, payment, false);
                }

                if (details.ShowDialog(this) == DialogResult.Cancel)
			    {
				    return;
			    }

			    // As in the test branch, a prepayment leaves the scheduled polygraph's payment and
			    // log unchanged.
			    if (!details.PrePayment)
			    {
				    schPoly.SetPayment(mConnMgr, details.Payment);
				    Tests.Log(mConnMgr, Tests.ESchLogging.ePayment, schPoly.Key);
			    }
            }
        }
        
        /// <summary>
        /// The main menu item shares the same logic as the context-menu entry below.
        /// </summary>
        private void mi_Payment_Click(object sender, System.EventArgs e)
        {
            Payment();
        }

        private void cm_EnterPayment_Click(object sender, System.EventArgs e)
        {
            Payment();
        }

        private void mi_AssignDocument_Click(object sender, System.EventArgs e)
        {
            PolygraphDetail.TestItem tItem = SelectedTestItem;
            ScheduledPolygraph       schPoly = SelectedScheduledPoly;
            // With nothing selected there is no exam to attach a document to.
            if (tItem == null && schPoly == null) return;

            // get typed first/last name;
            string firstName = tItem?.FirstName ?? schPoly?.FirstName;
            // Each name falls back to the scheduled polygraph when there is no test item or the
            // test item's value is null. The names are used only to highlight matching rows below.
            string lastName = tItem?.LastName ?? schPoly?.LastName;

            // Unassigned documents are stored as employee-group member fields. The query takes
            // each member's @Field value with a non-null KeyValue and joins the same member's
            // first-name and last-name fields. Because these are inner joins, a member missing
            // either name field is left out. Rows are sorted by last name, first name, then
            // document name.
            string query = "SELECT DocField.KeyValue AS DocKey, DocField.TextValue AS DocName,"
                        + " DocField.FK_EmpGroupMems,"
                        + @"FNameField.TextValue AS FName, LNameField.TextValue AS LName"
                        + @" FROM empgroupmemfields AS DocField"
                        + @" INNER JOIN empgroupmems ON DocField.FK_EmpGroupMems=empgroupmems.PK_Index"
                        + @" INNER JOIN empgroupmemfields AS FNameField ON"
                        + @" FNameField.FK_EmpGroupMems=DocField.FK_EmpGroupMems"
                        + @" AND FNameField.FK_EmpGroupFields=@FNameField"
                        + @" INNER JOIN empgroupmemfields AS LNameField ON"
                        + @" LNameField.FK_EmpGroupMems=DocField.FK_EmpGroupMems"
                        + @" AND LNameField.FK_EmpGroupFields=@LNameField"
                        + @" WHERE DocField.FK_EmpGroupFields=@Field"
                        + @" AND DocField.KeyValue IS NOT NULL"
                        + @" ORDER BY LNameField.TextValue, FNameField.TextValue, DocField.TextValue";
            Query unassignedDocs = new Query(mConnMgr, query, "empgroupfields");
            unassignedDocs.AddInputParameter("@Field", ActionSys.ActionProcessor.kUnassignedDocField);
            unassignedDocs.AddInputParameter("@FNameField", ActionSys.ActionProcessor.kUnassignedDocFNameField);
            unassignedDocs.AddInputParameter("@LNameField", ActionSys.ActionProcessor.kUnassignedDocLNameField);
            // dt is read again after Close, both to fill the dialog and to find the member row to
            // delete.
            DataTable dt = unassignedDocs.Run();
            unassignedDocs.Close();
            // When there are no unassigned documents, the command does nothing and shows no
            // message.
            if (dt.Rows.Count == 0) return;

            PKListDialog dlg = new PKListDialog("Assign Document", "Select the document to assign to the selected exam:", false);
            dlg.AddColumn("Last Name", 125);
            dlg.AddColumn("First Name", 125);
            dlg.AddColumn("Document Name", 200);
            foreach (DataRow row in dt.Rows)
            {
                string fn = row["FName"] as string;
                string ln = row["LName"] as string;
                // The value order (last name, first name, document) matches the column order added
                // above.
                string[] values = {ln, fn, row["DocName"] as string};
                // Each row is keyed by DocKey. That key's Index is used later to find the row
                // again in dt.
                PKListItem item = new PKListItem(new PrimaryKey(row, "DocKey", PrimaryKey.EOwner.eUnknown), values);
                // Only rows whose names exactly equal the exam's names are shaded. This is
                // ordinary string equality, so "smith" does not match "Smith".
                if (firstName != null && lastName != null && firstName == fn && lastName == ln)
                {
                    item.BackColor = Color.PaleGreen;
                }
                dlg.AddRow(item);
            }
            if (dlg.ShowDialog(this) == DialogResult.Cancel) return;

            PKListItem item2 = dlg.LVI;
            PrimaryKey testKey = null;
            PrimaryKey employeeKey2 = null;
            // The document's owners come from the selection. With an employee, the employee key is
            // the primary owner and the exam key is passed as employeeKey2. Without one, the exam
            // key alone is the owner. Example: a test item with an employee gives testKey =
            // EmployeeKey tagged eEmployee, and employeeKey2 = the test key tagged eTestSeries.
            if (tItem != null)
            {
                testKey = tItem.Key;
                // The Owner tag is set directly on the key object taken from the selection before
                // it is passed on.
                testKey.Owner = PrimaryKey.EOwner.eTestSeries;
                if (tItem.EmployeeKey != null)
                {
                    employeeKey2 = testKey;
                    testKey = tItem.EmployeeKey;
                    testKey.Owner = PrimaryKey.EOwner.eEmployee;
                }
            }
            else
            {
                testKey = schPoly.Key;
                testKey.Owner = PrimaryKey.EOwner.eSchPolygraph;
                if (schPoly.EmployeeKey != null)
                {
                    employeeKey2 = testKey;
                    testKey = schPoly.EmployeeKey;
                    testKey.Owner = PrimaryKey.EOwner.eEmployee;
                }
            }

            // The editor is created for the chosen document key with both owners, then loaded from
            // that key before it is shown.
            EditDocument dlg2 = new EditDocument(mConnMgr, item2.Key, testKey, employeeKey2);
            dlg2.LoadDocument(item2.Key);
            // Cancelling the editor leaves the unassigned document in the list for a later
            // attempt.
            if (dlg2.ShowDialog(this) == DialogResult.Cancel) return;

            // delete the unassigned document
            PrimaryKey empGroupMems = new PrimaryKey(dt.Select("DocKey=" + item2.Key.Index)[0]["FK_EmpGroupMems"], PrimaryKey.EOwner.eUnknown);
            // The member row is found by filtering dt on the chosen DocKey and taking the first
            // match. The statement deletes that whole empgroupmems row, not only its document
            // field.
            query = "DELETE FROM empgroupmems WHERE PK_Index=@PK_Index";
            NonQuery delete = new NonQuery(mConnMgr, query);
            delete.AddInputParameter("@PK_Index", empGroupMems);
            delete.Run();
            delete.Close();
        }

        private void mi_AddDocument_Click(object sender, System.EventArgs e)
        {
            PolygraphDetail.TestItem tItem = SelectedTestItem;
            // A document added from a test item is owned by the employee, with fixed document-type
            // key 26.
            if (tItem != null)
            {
                EditDocument dlg = new EditDocument(
                    mConnMgr,
                    null,
                    new PrimaryKey(26L, PrimaryKey.EOwner.eUnknown),
                    PrimaryKey.EOwner.eEmployee, tItem.EmployeeKey,
                    true, null, true);
                // The test-series key is preferred as secondary owner. The test-result key is used
                // only when Key is null, and if both are null no secondary owner is set.
                if (tItem.Key != null) dlg.SetSecondaryOwner(PrimaryKey.EOwner.eTestSeries, tItem.Key);
                else if (tItem.TestResultKey != null) dlg.SetSecondaryOwner(PrimaryKey.EOwner.eTestResult, tItem.TestResultKey);
                // The dialog's result is not checked; any saving happens inside EditDocument.
                dlg.ShowDialog(this);
            }
            else
            {
                ScheduledPolygraph schPoly = SelectedScheduledPoly;
                if (schPoly != null)
                {
                    // Scheduled exams use fixed document-type key 37. Without an employee, the
                    // scheduled polygraph owns the document itself; with one, the employee is
                    // primary owner and the scheduled polygraph is secondary.
                    if (schPoly.EmployeeKey == null)
                    {
                        EditDocument dlg = new EditDocument(
                            mConnMgr,
                            null,
                            new PrimaryKey(37L, PrimaryKey.EOwner.eUnknown),
                            PrimaryKey.EOwner.eSchPolygraph, schPoly.Key,
                            true, null, true);
                        dlg.ShowDialog(this);
                    }
                    else
                    {
                        EditDocument dlg = new EditDocument(
                            mConnMgr,
                            null,
                            new PrimaryKey(37L, PrimaryKey.EOwner.eUnknown),
                            PrimaryKey.EOwner.eEmployee, schPoly.EmployeeKey,
                            true, null, true);
                        dlg.SetSecondaryOwner(PrimaryKey.EOwner.eSchPolygraph, schPoly.Key);
                        dlg.ShowDialog(this);
                    }
                }
            }
        }

        private void B_Location_Click(object sender, System.EventArgs e)
        {
            // This opens the shared location manager and does not depend on the current selection.
            ExaminerLocation.ManageLocations.ShowWindow(mConnMgr);
        }

        private void mi_SendMessage_Click(object sender, System.EventArgs e)
        {
            PolygraphDetail.TestItem tItem = SelectedTestItem;
            ScheduledPolygraph       schPoly = SelectedScheduledPoly;

            SendMessage sendMessageDialog = null;
            // The message's owner follows the selection: the test series first, then the scheduled
            // polygraph. With neither, the message has an unknown owner, a null key and the
            // default language.
            if (tItem != null)
            {
                sendMessageDialog = new SendMessage(mConnMgr, PrimaryKey.EOwner.eTestSeries, tItem.Key, tItem.Language);
            }
            else if (schPoly != null)
            {
                sendMessageDialog = new SendMessage(mConnMgr, PrimaryKey.EOwner.eSchPolygraph, schPoly.Key, schPoly.Language);
            }
            else
            {
                sendMessageDialog = new SendMessage(mConnMgr, PrimaryKey.EOwner.eUnknown, null, CLang.Default);
            }
            if (sendMessageDialog != null) sendMessageDialog.ShowDialog(this);
        }

        private void mi_SendReport_Click(object sender, System.EventArgs e)
        {
            PolygraphDetail.TestItem tItem = SelectedTestItem;
            // Report requests apply only to completed test items, not to scheduled polygraphs.
            if (tItem == null) return;

            // The query loads the report contacts attached to this test series, with each
            // contact's details. The LEFT JOIN keeps contacts that have no site, in which case
            // SiteName is null.
            string query = "SELECT"
                         + " testcontacts.PK_Index AS TCKey, testcontacts.Comments AS TCComments,"
                         + " testcontacts.Options AS TCOptions,"
                         + " testcontacts.OwnerKey, testcontacts.Owner,"
                         + " contacts.FK_Clients, contacts.FK_Contracts, contacts.FK_Sites,"
                         + " contacts.PK_Index, contacts.FName, contacts.LName, contacts.Title, contacts.Comments,"
                         + " sites.Name AS SiteName"
                         + " FROM testcontacts"
                         + " INNER JOIN contacts ON contacts.PK_Index=testcontacts.FK_Contacts"
                         + " LEFT JOIN sites ON contacts.FK_Sites=sites.PK_Index"
                         + " WHERE testcontacts.Owner=@Owner AND testcontacts.OwnerKey=@OwnerKey";
            Query the_query = new Query(mConnMgr, query, "testcontacts");
            the_query.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eTestSeries);
            the_query.AddInputParameter("@OwnerKey", tItem.Key);
            DataTable dt = the_query.Run();
            the_query.Close();

            // The "send normally" option starts checked when Shift is held or when the test has no
            // contacts, so an empty list defaults to a normal re-send.
            bool shiftDown = App.Utilities.IsShiftKeyDown() || dt.Rows.Count == 0;

            PKListDialog dlg = new PKListDialog(PolygraphsLocalization.s_SendReportTitle, PolygraphsLocalization.s_SendReport, true);
            dlg.Checkboxes = true;
            // The handler captures dlg. While the other button is checked, the contact list is
            // disabled.
            dlg.SetOtherButton(PolygraphsLocalization.s_BtnSendNormally, (sndr, args) =>
            {
                dlg.DisableList(dlg.IsOtherButtonChecked());
            }, shiftDown);
            dlg.AddColumn(PolygraphsLocalization.s_ColContactName, 200);
            dlg.AddColumn("Title", 250);
            foreach (DataRow row in dt.Rows)
            {
                // Names are shown as "Last, First". A DBNull field formats as an empty string, so
                // a missing first name gives "Doe, ".
                string fullName = $"{row["LName"]}, {row["FName"]}";
                string title = row["Title"] as string;
                string[] values = { fullName, title };
                // The item is built from the whole row, and the key read later through
                // selection[i].Key comes from it.
                PKListItem item = new PKListItem(row, values);
                dlg.AddRow(item);
            }
            if (dlg.ShowDialog(this) == DialogResult.Cancel) return;

            // The request is logged first. The event and the note are then built from the dialog's
            // final state.
            Tests.Log(mConnMgr, Tests.ETestLogging.eReportRequest, tItem.Key);

            ActionSys.Event evt = new ActionSys.Event(Tests.ETestEvents.ePolygraphSendReport, tItem.Key);
            StringBuilder sb = new StringBuilder();
            bool first = true;
            // Each checked contact's key index becomes event parameter 100 + i, in selection
            // order. Item texts are joined with " & ". Example: two checked contacts whose texts
            // are A and B give parameters 100 and 101 and the note "Requested report for A & B".
            if (!dlg.IsOtherButtonChecked())
            {
				List<PKListItem> selection = dlg.GetSelection();
				for (int i = 0; i < selection.Count; ++i)
				{
					PrimaryKey key = selection[i].Key;
					evt.AddParm(100 + i, key.Index.ToString());
					if (first) first = false;
					else sb.Append(" & ");

					sb.Append(selection[i].Text);
				}
			}
            else
            {
                // When the normal-send option is checked, the event carries no contact parameters
                // and the note says "normal re-send".
                sb.Append("normal re-send");
            }

            evt.Save(mConnMgr);
            // The note is attached to the test series with normal priority and no flags.
            HQ.Sales.Notes.CreateNote(mConnMgr, $"Requested report for {sb}", HQ.Sales.Notes.EPriority.eNormal, HQ.Sales.Notes.EFlags.eNone, null, PrimaryKey.EOwner.eTestSeries, tItem.Key);
        }

        private void mi_AllaNor_Click(object sender, System.EventArgs e)
        {
            HQ.Polygraphs.AllaNor polygraph = new HQ.Polygraphs.AllaNor(mConnMgr);
            // The AllaNor window is opened modeless with this form as owner.
            polygraph.Show(this);
        }

        private void mi_MergeItems_Click(object sender, System.EventArgs e)
        {
            // A merge needs exactly two selected rows; any other count is rejected before the
            // rows' types are checked.
            if (lv_Tests.SelectedItems.Count != 2)
            {
                MessageBox.Show(this, PolygraphsLocalization.s_MergeTwoReq, PolygraphsLocalization.s_MergeErrorTitle);
                return;
            }

            ScheduledPolygraph schPoly = null;
            PolygraphDetail.TestItem testItem = null;

            // The rows are sorted by type. If both are the same kind, one variable stays null and
            // the combination error below is shown.
            foreach (object obj in lv_Tests.SelectedItems)
            {
                ScheduledPolygraph sce = obj as ScheduledPolygraph;
                if (sce != null)
                {
                    schPoly = sce;
                    continue;
                }

                PolygraphDetail.TestItem test = obj as PolygraphDetail.TestItem;
                if (test != null)
                {
                    testItem = test;
                    continue;
                }
            }

            if (schPoly == null || testItem == null)
            {
                MessageBox.Show(this, PolygraphsLocalization.s_MergeComboReq, PolygraphsLocalization.s_MergeErrorTitle);
                return;
            }

            MergeItems(schPoly, testItem);
        }

        private void MergeItems(ScheduledPolygraph sch, PolygraphDetail.TestItem poly)
        {
            bool mergeAccepted = false;
            // The checks run in order and the first failure shows its message and stops. The
            // scheduled exam must not already be linked to a test series, and the test must not
            // already have a schedule. Test type and client must match. The employee must match,
            // unless the scheduled exam has no employee.
            if (sch.TestSeriesKey != null)
            {
                MessageBox.Show(this, PolygraphsLocalization.s_MergeScheduled, PolygraphsLocalization.s_MergeErrorTitle);
                return;
            }
            else if (poly.ScheduledPolygraph != null)
            {
                MessageBox.Show(this, PolygraphsLocalization.s_MergeExamSch, PolygraphsLocalization.s_MergeErrorTitle);
                return;
            }
            else if (sch.TestTypeKey != poly.TestTypeKey)
            {
                MessageBox.Show(this, PolygraphsLocalization.s_MergeDiffTypes, PolygraphsLocalization.s_MergeErrorTitle);
                return;
            }
            else if (sch.ClientKey != poly.ClientKey)
            {
                MessageBox.Show(this, PolygraphsLocalization.s_MergeDiffClients, PolygraphsLocalization.s_MergeErrorTitle);
                return;
            }
            else if (sch.EmployeeKey != null && sch.EmployeeKey != poly.EmployeeKey)
            {
                MessageBox.Show(this, PolygraphsLocalization.s_MergeDiffPersons, PolygraphsLocalization.s_MergeErrorTitle);
                return;
            }
            else
            {
                // When either name differs, both full names are listed so the user can compare
                // them. Otherwise the plain merge prompt is shown.
                string label = poly.LastName != sch.LastName || poly.FirstName != sch.FirstName
                    ? $"{PolygraphsLocalization.s_MergeNameMatchPrefix}\r\n\r\n  {sch.FirstName} {sch.LastName}\r\n  {poly.FirstName} {poly.LastName}\r\n\r\n{PolygraphsLocalization.s_MergeNameMatchPostfix}"
                    : PolygraphsLocalization.s_Merge;
                // Button2 (No) is the default, so pressing Enter declines the merge.
                mergeAccepted = MessageBox.Show(this, label, PolygraphsLocalization.s_MergeErrorTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
            }
            if (!mergeAccepted) return;

            // The in-memory scheduled polygraph takes the test's key, employee and names first.
            // The UPDATE below writes those same values.
            sch.TestSeriesKey = poly.Key;
            sch.EmployeeKey = poly.EmployeeKey;
            sch.LastName = poly.LastName;
            sch.FirstName = poly.FirstName;

            string query = "UPDATE sch_polygraph SET FK_TestSeries=@FK_TestSeries, FK_Employees=@FK_Employees,"
                         + @" LastName=@LastName, FirstName=@FirstName WHERE " + PrimaryKey.WhereClause;
            // One NonQuery is reused through Reset for all four statements and closed only after
            // the last one.
            NonQuery update = new NonQuery(mConnMgr, query);
            sch.Key.AddWhereParms(update);
            update.AddInputParameter("@FK_TestSeries", sch.TestSeriesKey);
            update.AddInputParameter("@FK_Employees", sch.EmployeeKey);
            update.AddInputParameter("@LastName", (object)sch.LastName);
            update.AddInputParameter("@FirstName", (object)sch.FirstName);
            update.Run();

            // The test takes the schedule's location and payment method. Examiner and payment key
            // are copied only when the test has none, so existing values are kept.
            poly.ScheduledPolygraph = sch;
            poly.LocationKey = sch.LocationKey;
            poly.LocationName = sch.LocationName;
            if (poly.ExaminerKey == null)
            {
                poly.ExaminerKey = sch.ExaminerKey;
                poly.ExaminerName = sch.ExaminerName;
            }
            poly.PaymentBy = sch.PaymentBy;
            if (poly.PaymentKey == null) poly.PaymentKey = sch.PaymentKey;

            query = "UPDATE testseries SET Location=@Location, FK_Examiner=@FK_Examiner, FK_Payments=@FK_Payments,"
                  + @" PaymentBy=@PaymentBy WHERE " + PrimaryKey.WhereClause;
            update.Reset(query);
            poly.Key.AddWhereParms(update);
            update.AddInputParameter("@Location", poly.LocationKey);
            update.AddInputParameter("@FK_Examiner", poly.ExaminerKey);
            update.AddInputParameter("@FK_Payments", poly.PaymentKey);
            update.AddInputParameter("@PaymentBy", (object)poly.PaymentBy);
            update.Run();

            // Report contacts move from the scheduled polygraph to the test series, so
            // mi_SendReport_Click will find them.
            query = "UPDATE testcontacts SET Owner=@Owner, OwnerKey=@OwnerKey WHERE"
                  + @" Owner=@CurOwner AND OwnerKey=@CurOwnerKey";
            update.Reset(query);
            update.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eTestSeries);
            update.AddInputParameter("@OwnerKey", poly.Key);
            update.AddInputParameter("@CurOwner", (int)PrimaryKey.EOwner.eSchPolygraph);
            update.AddInputParameter("@CurOwnerKey", sch.Key);
            update.Run();

            // Documents owned by the scheduled polygraph are re-owned by the employee, with the
            // test series as secondary owner, and retyped to key 26. This matches what
            // mi_AddDocument_Click uses for test items.
            query = "UPDATE documents SET Owner=@Owner, OwnerKey=@OwnerKey, Owner2=@Owner2, Owner2Key=@Owner2Key,"
                  + @" FK_Employees=@FK_Employees, FK_DocTypes=@FK_DocTypes WHERE "
                  + @" Owner=@CurOwner AND OwnerKey=@CurOwnerKey";
            update.Reset(query);
            update.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);
            // If the test item has no employee, the primary owner and FK_Employees are written
            // with a null key.
            update.AddInputParameter("@OwnerKey", poly.EmployeeKey);
            update.AddInputParameter("@Owner2", (int)PrimaryKey.EOwner.eTestSeries);
            update.AddInputParameter("@Owner2Key", poly.Key);
            update.AddInputParameter("@FK_Employees", poly.EmployeeKey);
            update.AddInputParameter("@FK_DocTypes", new PrimaryKey(26L, PrimaryKey.EOwner.eUnknown));
            update.AddInputParameter("@CurOwner", (int)PrimaryKey.EOwner.eSchPolygraph);
            update.AddInputParameter("@CurOwnerKey", sch.Key);
            update.Run();

            update.Close();

            // The scheduled row is removed from both the list view and mKnownScheduledPolys. The
            // test item then redraws with its merged data.
            lv_Tests.Items.Remove(sch);
            mKnownScheduledPolys.Remove(sch);
            poly.UpdateItems(mALFlags, mConnMgr);
        }

        private void mi_ExamDates_Click(object sender, System.EventArgs e)
        {
            // When no scheduled polygraph is selected, the schedule linked to the selected test
            // item is used. Without either, the command does nothing.
            ScheduledPolygraph schPoly = SelectedScheduledPoly ?? SelectedTestItem?.ScheduledPolygraph;
            if (schPoly?.Key == null) return;

            ExamDates(mConnMgr, schPoly.Key, this);
        }

        /// <summary>
        /// This is public and static, so other forms can open the same dates dialog for any
        /// scheduled-polygraph key. A null key shows nothing.
        /// </summary>
        public static void ExamDates(ConnMgr inConnMgr, PrimaryKey inSchKey, Form inParentForm)
        {
            if (inSchKey == null) return;

            List<DatesSupport.IDateInfo> dates = new List<DatesSupport.IDateInfo>();
            // The only date offered is the built-in, storable approval-expiration entry, stored
            // under the name "APPROVAL_EXP".
            DatesSupport.CDateInfo dateInfo = new DatesSupport.CDateInfo(PolygraphsLocalization.s_ExamDateExpTitle, null, PolygraphsLocalization.s_ExamDateApprovalExp,
                DatesSupport.EFlags.eBuiltIn | DatesSupport.EFlags.eStorable, "APPROVAL_EXP");
            dates.Add(dateInfo);
            HQ.ContractDates dlg = new HQ.ContractDates(inConnMgr, PrimaryKey.EOwner.eSchPolygraph, inSchKey, dates, PolygraphsLocalization.s_ExamDatesTitle, PolygraphsLocalization.s_ExamDates);
            dlg.ShowDialog(inParentForm);
        }

        private void mi_ChartRunner_Click(object sender, System.EventArgs e)
        {
            PolygraphDetail.TestItem testItem = SelectedTestItem;
            // The chart runner works on test items only; a scheduled polygraph alone does not open
            // it.
            if (testItem == null) return;

            HQ.PolyChartRunner.ChartRunner chartRunner = new HQ.PolyChartRunner.ChartRunner(mConnMgr, testItem);
            chartRunner.Show(this);
        }

        /// <summary>
        /// Holds one search term. Text is trimmed on construction, so a null argument throws
        /// NullReferenceException. Aliases is not set by the constructor and stays null until
        /// assigned.
        /// </summary>
        protected class SearchTerm
        {
            public string Text { get; set; }
            public List<string> Aliases { get; set; }
            public SearchTerm(string inText)
            {
                Text = inText.Trim();
            }
        }

        #region other stuff

        /// <summary>
        /// Location statistics row showing the name, then scheduled, waiting, in-progress and
        /// completed counts. A contractor is appended in parentheses, so "North" with contractor
        /// "Acme" shows as "North (Acme)". New rows start checked with all counts at zero.
        /// </summary>
        private class LocStats : PKListItem
        {
            public string mName;
            public int mScheduled;
            public int mWaiting;
            public int mInProgress;
            public int mCompleted;

            public LocStats(PrimaryKey inKey, string inName, string inContractor) : base(inKey)
            {
                mName = inName;
                if (!string.IsNullOrEmpty(inContractor))
                {
                    mName += " (" + inContractor + ")";
                }
                Checked = true;
                Reset();
                UpdateItems();
            }

            /// <summary>
            /// Reset only zeroes the counters. Call UpdateItems afterwards to change what the row
            /// shows.
            /// </summary>
            public void Reset()
            {
                mScheduled = 0;
                mWaiting = 0;
                mInProgress = 0;
                mCompleted = 0;
            }

            public override void UpdateItems()
            {
                string[] values = { mScheduled.ToString(), mWaiting.ToString(), mInProgress.ToString(), mCompleted.ToString() };
                SetItems(mName, values);
            }
        }

        private delegate void AddLocStatDelegate(LocStats loc);

        /// <summary>
        /// Examiner statistics row showing name, status, waiting, in-progress and completed counts.
        /// </summary>
        private class Examiner : PKListItem
        {
            public string mName;
            public string mStatus;
            public int mWaiting;
            public int mInProgress;
            public int mCompleted;

            public Examiner(PrimaryKey inKey, string inName) : base(inKey)
            {
                mName = inName;
                Reset();
            }

            /// <summary>
            /// Unlike LocStats.Reset, this clears the status and counts and refreshes the row's
            /// display at once.
            /// </summary>
            public void Reset()
            {
                mStatus = "";
                mWaiting = 0;
                mInProgress = 0;
                mCompleted = 0;
                UpdateItems();
            }

            public override void UpdateItems()
            {
                string[] values = { mName, mStatus, mWaiting.ToString(), mInProgress.ToString(), mCompleted.ToString() };
                SetItems(values);
            }
        }

        private delegate void AddExaminerStatDelegate(Examiner exainer);
        private delegate void AddItemToListDelegate(ListView listview, ListViewItem item, int index);
        private delegate void ClearListDelegate(ListView listview);
        private delegate void RemoveItemFromListDelegate(ListView listview, ListViewItem item);
        private delegate PKListItem FindListItemDelegate(ListView listview, PrimaryKey key);
        private delegate void UpdateListItemsDelegate(ListView listview);
        private delegate void SetScheduleSummaryDelegate(string inMessage);
        private delegate void AdditionalUpdatesDelegate(List<ScheduledPolygraph> changed);
        private delegate void HandleDeadExaminersDelegate();
        private delegate void ResetExaminersDelegate();
        private delegate void UpdateStatsCallback();
        private delegate void SetCursorCallback();
        private delegate void UpdateListCallback();
        private delegate void RebuildListCallback();
        private delegate void LoadTestsDelegate();
        private delegate void SetCurDateDelegate(string inDate);
        private delegate void DoStartStatsDelegate();
        private delegate void DoUpdateScheduledPolyStatsDelegate(LocStats noloc);
        private delegate void DoUpdateCompletedLocsDelegate(DataTable dt, LocStats noloc);
        /// <summary>
        /// The login, checkin, open and in-progress counters are passed by ref, so the target can
        /// change the caller's totals.
        /// </summary>
        private delegate void DoUpdateExaminerStatsDelegate(LocStats noloc, Examiner noone, Examiner examiner, bool restrictToAssignedExams, ref int login, ref int checkin, ref int open, ref int inprogress);
        private delegate void DoUpdateCompletedTestsDelegate(DataTable dt, Examiner examiner, bool restrictToAssignedExams);
        private delegate void DoFinalStatsDelegate(LocStats noloc, int login, int checkin, int open, int inprogress);

        private delegate void BuildFilterListDelegate(bool inRebuildAll);

        private delegate void SetControlTextDelegate(ToolStripItem conttol, string text);

        /// <summary>
        /// Holds values for an offline export of one test item. Setting Status stores the message
        /// and also sets statusChanged, so a reader can tell a new status was posted.
        /// </summary>
        private class OfflineExportSettings
        {
            public bool copyDocs = false;
            public PolygraphDetail.TestItem lvi;
            public string resultMsg;
            public string statusMsg;
            public bool statusChanged;
            public string Status { set { statusMsg = value; statusChanged = true; } }
        }

        /// <summary>
        /// Its parameters carry rows to remove, new rows with a select flag, pairs of existing
        /// items and rows to refresh, the test contacts table, the assigned-exam restriction, new
        /// scheduled polygraphs and the search terms.
        /// </summary>
        private delegate void UpdateItemsCallback(
            List<PKListItem> inDeadList,
            List<(DataRow row, bool shouldSelect)> inNewList,
            List<(PKListItem, DataRow)> inUpdateList,
            DataTable testcontactsdt,
            bool restrictToAssignedExams,
            List<ScheduledPolygraph> newSchPoly,
            List<SearchTerm> inSearchTerms
            );

        private void mi_FlagsMenu_Click(object sender, EventArgs e) { }

        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }

        private void polygraphsToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void toolStripMenuItem3_Click(object sender, EventArgs e)
        {

        }

        private void toolStripSeparator5_Click(object sender, EventArgs e)
        {

        }

        private void ts_Search_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        private void saveFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void ts_Clerk_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Puts "First Last" of the selection into the search box, preferring the test item over
        /// the scheduled polygraph. Nothing changes when neither is selected.
        /// </summary>
        private void mi_COAddToSearch_Click(object sender, EventArgs e)
        {
            PolygraphDetail.TestItem tItem = SelectedTestItem;
            if (tItem != null)
            {
                t_Search.Text = tItem.FirstName + " " + tItem.LastName;
                return;
            }
            ScheduledPolygraph schPoly = SelectedScheduledPoly;
            if (schPoly != null)
            {
                t_Search.Text = schPoly.FirstName + " " + schPoly.LastName;
                return;
            }
        }
    }
	#endregion

}
