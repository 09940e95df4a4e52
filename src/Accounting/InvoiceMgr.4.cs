/*
 * Handles the invoice manager form's buttons and menus for invoices, charges, documents, notes and
 * the date filter. Most handlers read the current selection from the invoice list
 * (SelectedInvoice), lv_Charges, lv_InvoiceCharges or the combo boxes. They then open a dialog,
 * write changes through the Charge and Invoice objects, and refresh the affected list items and
 * the invoice tab. The date menus each compute a range and go through SetDateRange, which reloads
 * clients and charges for mFilterDateStart and mFilterDateEnd. Marking an invoice ready runs an
 * asynchronous preflight and may leave a modeless result dialog in mPreflightResDialog, whose
 * extra button finishes the job later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using Syncfusion.Windows.Forms.Tools;
using HQ.Sales;
using static HQ.Sales.Notes;
using HQ.App;
using System.Data.Common;

namespace HQ.Accounting
{
	/// <summary>
	/// Summary description for InvoiceMgr.
	/// </summary>
	public partial class InvoiceMgr : System.Windows.Forms.Form
	{
		#region Menus
		/// <summary>
		/// Moves a tool strip to the panel named by the local setting keyName, which is expected to
		/// be TOP, BOTTOM, RIGHT or LEFT. A missing setting or any other text leaves the strip
		/// where it already is.
		/// </summary>
		private void RestoreToolStripParent(ToolStrip toolStrip, string keyName)
		{
			string a = mConnMgr.ReadLocalSetting(keyName, null);

			if(a==null)					return;
			if(a=="TOP")				toolStrip.Parent = toolStripContainer1.TopToolStripPanel;	
			else if(a=="BOTTOM")		toolStrip.Parent = toolStripContainer1.BottomToolStripPanel;
			else if(a=="RIGHT")			toolStrip.Parent = toolStripContainer1.RightToolStripPanel;
			else if(a=="LEFT")			toolStrip.Parent = toolStripContainer1.LeftToolStripPanel;
		}
		#endregion

		#region Invoices



		/// <summary>
		/// Creates an invoice from the charges checked in lv_Charges for the selected client and
		/// contract. If either combo has no PKListItem selected, it shows an error and creates
		/// nothing. An empty checked list still opens the dialog. On OK the new invoice is added to
		/// mInvoices and then selected.
		/// </summary>
		private void b_CreateInvoice_Click(object sender, System.EventArgs e)
		{
			PKListItem client   = cb_Clients.SelectedItem   as PKListItem;
			PKListItem contract = cb_Contracts.SelectedItem as PKListItem;

			if(client==null || contract==null)
			{
				MessageBox.Show(this, AccountingLocalization.s_InvCreateErr, AccountingLocalization.s_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			List<Charge> charges = new List<Charge>();

			// Each checked item is cast to Charge, so every entry placed in lv_Charges must be a
			// Charge.
			foreach(Charge charge in lv_Charges.CheckedItems)
				charges.Add(charge);

			CreateInvoice dialog = new CreateInvoice(mConnMgr, charges, client.Key, contract.Key);

			// Only Cancel aborts; any other dialog result is treated as a created invoice.
			if(dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)	return;

			mInvoices.Add(dialog.Invoice);

			SelectInvoice(dialog.Invoice);

		}



		/// <summary>
		/// Edits the selected invoice in CreateInvoice. The number is saved first so that a
		/// renumbering made in the dialog can be detected afterwards.
		/// </summary>
		private void b_EditInvoice_Click(object sender, System.EventArgs e)
		{
			Invoice invoice = SelectedInvoice;
			if (invoice==null) 	return;

			string origNum = invoice.Number;

			CreateInvoice dialog = new CreateInvoice(mConnMgr, invoice);

			if(dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)	return;


			//  Update the charges
			if(origNum != invoice.Number)
			{
				// After a renumbering, every line item's charge gets the new invoice number and
				// UpdateItems is called on it, so charge and invoice numbers stay in step.
				origNum = invoice.Number;
				foreach(LineItem line in invoice.LineItems)
				{
					line.Charge.InvoiceNum = origNum;
					line.Charge.UpdateItems();
				}
			}
		}


		/// <summary>
		/// Gives the one selected row of lv_InvoiceCharges, or null when zero or several rows are
		/// selected. Callers therefore act only on a single, unambiguous charge.
		/// </summary>
		Charge SelectedInvoiceCharge
		{
			get
			{
				if(lv_InvoiceCharges.SelectedItems.Count!=1)
					return null;

				return (Charge)lv_InvoiceCharges.SelectedItems[0];
			}
		}


		/// <summary>
		/// Gives every selected invoice charge in a new list. The list is empty, never null, when
		/// nothing is selected.
		/// </summary>
		List<Charge> SelectedInvoiceCharges
		{
			get
			{
				List<Charge> charges = new List<Charge>();

				foreach(Charge charge in lv_InvoiceCharges.SelectedItems)
					charges.Add(charge);

				return charges;
			}
		}

		/// <summary>
		/// With zero or several invoice charges selected, EditCharge receives null and returns at
		/// once.
		/// </summary>
		private async void b_InvEditCharge_Click(object sender, EventArgs e) => await EditCharge(SelectedInvoiceCharge);

		/// <summary>
		/// Opens EditCharge on the charge's key. On OK it reloads the charge from its source and
		/// recomputes the invoice total. If the same charge is also the one selected in the main
		/// charge list, its clone and the charge tab are refreshed too.
		/// </summary>
		async Task EditCharge(Charge charge)
		{
			if(charge==null) return;

			EditCharge dialog = new EditCharge(mConnMgr, charge.Key, null);

			if(dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)	return;
			charge.Reload();
			ComputeInvoiceTotal(null);

			//  If its the charge selected in the charge list, we need to update the charge tab
			if(SelectedCharge!=null && SelectedCharge.Key == charge.Key)
			{
				UpdateClonedCharge(charge);
                await UpdateChargeTab();
			}
		}


		/// <summary>
		/// Finds the first row of lv_InvoiceCharges whose key equals the charge's key and calls
		/// UpdateItems on it. It does nothing when no row matches.
		/// </summary>
		void UpdateClonedCharge(Charge charge)
		{
			//  Tabs aren't charges, they are clones so we can show stuff.. must find the charge
			foreach(Charge clone in lv_InvoiceCharges.Items)
			{
				if(clone.Key == charge.Key)
				{
					clone.UpdateItems();
					return;
				}
			}
		}


		/// <summary>
		/// Removes the selected charges from the selected invoice after a confirmation. One charge
		/// uses the localized prompt; several use a prompt with the count, e.g. "remove 3 charges".
		/// In both prompts No is the default button.
		/// </summary>
		private void b_InvRemoveCharge_Click(object sender, EventArgs e)
		{
			Invoice invoice = SelectedInvoice;
			if (invoice==null) 	return;

			List<Charge> charges = SelectedInvoiceCharges;

			if(charges==null || charges.Count == 0)	return;

			if(charges.Count==1)
			{
				if(MessageBox.Show(this, AccountingLocalization.s_RemoveChargeConf, AccountingLocalization.s_RemoveChargeTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
					return;
			}
			else if(MessageBox.Show(this, $"Are you sure you want to remove {charges.Count} charges from this invoice?", AccountingLocalization.s_RemoveChargeTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
					return;

			//  Remove all selected charges from the invoice
			foreach(Charge charge in charges)
			{
				// Each charge leaves the list view and the invoice, then is refreshed on its own.
				// The total is recomputed once, after the loop.
				lv_InvoiceCharges.Items.Remove( charge );
				invoice.Remove( charge );
				charge.UpdateItems();
			}

			ComputeInvoiceTotal(invoice);
		}


		/// <summary>
		/// Prints a charge report for the selected invoice. The options start from the filter
		/// range. A contract selection at index above 0 wins over a client selection. If the
		/// invoice has line items, the Charges option replaces any entity choice and the report
		/// lists only billable, non-voided charges.
		/// </summary>
		private void b_InvChargeReport_Click(object sender, EventArgs e)
		{
			Invoice invoice = SelectedInvoice;

			if(invoice==null)
			{ 
				MessageBox.Show(this, AccountingLocalization.s_InvChargeReportEr, AccountingLocalization.s_InvChargeReport, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			Badges.SChargeReportOptions options = new Badges.SChargeReportOptions();

			options.mStartDate  = mFilterDateStart;
			options.mEndDate    = mFilterDateEnd;

			if(cb_Contracts.SelectedIndex > 0)
			{
				options.mPrintOption = Badges.SChargeReportOptions.EPrintOption.Entities;
				options.mEntityType  = PrimaryKey.EOwner.eContract;
				options.mEntities    = new List<PrimaryKey>();
				options.mEntities.Add(((PKListItem)cb_Contracts.SelectedItem).Key);
				options.mIncudePaidEntries = true;
			}
			else if(cb_Clients.SelectedIndex > 0)
			{
				options.mPrintOption = Badges.SChargeReportOptions.EPrintOption.Entities;
				options.mEntityType  = PrimaryKey.EOwner.eClient;
				options.mEntities    = new List<PrimaryKey>();
				options.mEntities.Add(((PKListItem)cb_Clients.SelectedItem).Key);
				options.mIncudePaidEntries = true;
			}

			if(invoice.LineItems!=null && invoice.LineItems.Count>0)
			{
				options.mPrintOption = Badges.SChargeReportOptions.EPrintOption.Charges;
				options.mChargeEntries = new List<PrimaryKey>();

				foreach(LineItem lineItem in SelectedInvoice.LineItems)
				{
					Charge charge = lineItem.Charge;
					if((charge.Options & Charge.EOptions.eUnbillable)==0 && charge.Voided == false)
					{
						options.mChargeEntries.Add(lineItem.Charge.Key);

						// Widens the range to cover each listed charge. A charge at 15:30 before
						// the start moves the start to midnight of that day. A charge at 10:00 on
						// the range's end day moves the end to the next midnight, so the whole day
						// is included.
						if(lineItem.Charge.ChargeDate <  options.mStartDate)
							options.mStartDate  = lineItem.Charge.ChargeDate.Date;

						if(lineItem.Charge.ChargeDate >  options.mEndDate)
							options.mEndDate = lineItem.Charge.ChargeDate.Date.AddDays(1);
					}
				}
			}

			Badges.PrintChargeReport(mConnMgr, options, this, invoice.Division);
		}

		private void b_MarkInvoicePaid_Click(object sender, EventArgs e)
		{
			Invoice invoice = SelectedInvoice;
			if(invoice==null) return;

			// Only invoices before the Paid state can be marked paid; the comparison relies on
			// the states being ordered.
			if(invoice.Status >= Invoice.EStatus.Paid)
			{
				MessageBox.Show(this, AccountingLocalization.s_InvoiceCompleteErr, AccountingLocalization.s_Error, MessageBoxButtons.OK);
				return;
			}

			// The MarkInvoicePaid dialog records the payment itself; on OK the form only refreshes
			// the invoice's items.
			MarkInvoicePaid dialog = new MarkInvoicePaid(mConnMgr, invoice);
			if(dialog.ShowDialog(this) == DialogResult.Cancel) return;
			invoice.UpdateItems();
		}


		#endregion

		#region NewCharge
		/// <summary>
		/// Adds a charge. NewCharge returns the new key, and the charge is loaded and appended to
		/// lv_Charges. If an invoice is selected, the user is asked (default Yes) whether to add
		/// the charge to it.
		/// </summary>
		private void b_AddCharge_Click(object sender, System.EventArgs e)
		{
			HQ.Accounting.NewCharge dialog = new HQ.Accounting.NewCharge(mConnMgr);
			if(dialog.ShowDialog(this) == DialogResult.Cancel) return;

			Charge newCharge = Charge.Load(mConnMgr, dialog.ChargeKey);
			lv_Charges.Items.Add(newCharge);

			if(SelectedInvoice!=null && MessageBox.Show(this, AccountingLocalization.s_AddChargeConf, AccountingLocalization.s_AddChargeTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				AddChargeToInvoice(newCharge, SelectedInvoice);
		}
		#endregion
		#region ClonedChargeMgmt


		#endregion
		#region ClonedInvoiceMgmt

		/// <summary>
		/// Marks the selected invoice sent after a confirmation naming its number, then refreshes
		/// its items and the invoice tab.
		/// </summary>
		private void b_MarkInvoiceSent_Click(object sender, System.EventArgs e)
		{
			Invoice invoice = SelectedInvoice;
			if(invoice==null)	return;

			// Invoices at Paid or later can no longer be marked sent.
			if(invoice.Status>=Invoice.EStatus.Paid)
			{
				MessageBox.Show(this, AccountingLocalization.s_InvoiceClosed, AccountingLocalization.s_Error, MessageBoxButtons.OK);
				return;
			}

			if(MessageBox.Show(this, AccountingLocalization.s_MarkSentPrefix+" "+invoice.Number+" "+AccountingLocalization.s_MarkSentPostfix, AccountingLocalization.s_MarkSentTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;

			invoice.MarkSent();
			invoice.UpdateItems();
			UpdateInvoiceTab();
		}


		/// <summary>
		/// Voids the selected invoice after confirmation, without checking its status first. The
		/// prompt reuses the mark-sent prefix with a void postfix.
		/// </summary>
		private void b_VoidInvoice_Click(object sender, System.EventArgs e)
		{
			Invoice invoice = SelectedInvoice;
			if(invoice==null)	return;

			if(MessageBox.Show(this, AccountingLocalization.s_MarkSentPrefix+" "+invoice.Number+" "+AccountingLocalization.s_MarkVoidPostfix, AccountingLocalization.s_MarkVoidTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;

			invoice.MarkVoid();
			UpdateInvoiceTab();
		}


		private void lv_Docs_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Reopens the invoice, doing nothing if it is already Open. The confirmation shows the
		/// current status name between the two localized texts.
		/// </summary>
		private void b_MarkOpen_Click(object sender, System.EventArgs e)
		{
			Invoice invoice = SelectedInvoice;
			if(invoice==null || invoice.Status == Invoice.EStatus.Open)	return;

			if(MessageBox.Show(this, AccountingLocalization.s_OpenInvConfPrefix+" "+invoice.Status+". "+AccountingLocalization.s_OpenInvConf, AccountingLocalization.s_OpenInvTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
				return;

			invoice.MarkOpen(true);
			UpdateInvoiceTab();
		}





		/// <summary>
		/// Marks an invoice ready for processing. Only Open invoices with at least one line item
		/// qualify. A floating message stays up while the InvoiceBuilder is created and its
		/// preflight runs. If there are errors, a modeless list offers to mark ready anyway; if
		/// not, a Yes/No confirmation (default Yes) decides.
		/// </summary>
		private async void b_MarkReady_Click(object sender, System.EventArgs e)
		{
			Invoice invoice = SelectedInvoice;
			if(invoice==null)	return;

			if(invoice.Status != Invoice.EStatus.Open)
			{
				MessageBox.Show(this, AccountingLocalization.s_ReadyProcError, AccountingLocalization.s_ReadyInvTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			if(invoice.LineItems==null || invoice.LineItems.Count==0)
			{
				MessageBox.Show(this, AccountingLocalization.s_ReadyEmptyErr, AccountingLocalization.s_ReadyInvTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			FloatingMessageBox dialog = new FloatingMessageBox(AccountingLocalization.s_PreflightTitle, AccountingLocalization.s_PreflightMsg);
			dialog.Show();
			// The awaits let the UI keep running while the preflight works, which is why the
			// progress box is modeless and closed explicitly afterwards.
			InvoiceBuilder builder = await InvoiceBuilder.Create(mConnMgr, invoice.Key, HQ.App.Logger.gLogger); 
			await builder.PreFlight();
			dialog.Close();


			if(builder.Errors != null && builder.Errors.Count>0)
			{ 
				// The result dialog is modeless and kept in a field. It carries the invoice in Tag
				// so that PreflightRes_MarkReady can act on it after this handler has returned.
				mPreflightResDialog = new PKListDialog(AccountingLocalization.s_InvoiceErrorsTitle, AccountingLocalization.s_InvoiceErrors, false, true);
				mPreflightResDialog.Checkboxes = true;
				mPreflightResDialog.SetOtherButton(AccountingLocalization.s_BtnMarkReady, new System.EventHandler(this.PreflightRes_MarkReady));
				mPreflightResDialog.FormClosed += new System.Windows.Forms.FormClosedEventHandler(MPreflightResDialog_FormClosed);
				mPreflightResDialog.Tag = invoice;
				mPreflightResDialog.AddColumn(AccountingLocalization.s_Charge, 300);
				mPreflightResDialog.AddColumn(AccountingLocalization.s_Error,  200);

				foreach(InvoiceBuilder.InvoiceError err in builder.Errors)
				{
					// Errors not tied to a charge show an empty first column; the second column
					// holds the error description.
					PKListItem item = new PKListItem(new string[] {err.Charge==null?"": err.Charge.Comments, err.Descr});

					mPreflightResDialog.AddRow(item);
				}
				mPreflightResDialog.Show(this);
			}
			else 
			{
				if(MessageBox.Show(this, AccountingLocalization.s_MarkReadyMsg, AccountingLocalization.s_MarkReadyTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				{
					invoice.MarkReady();
					UpdateInvoiceTab();
				}
			}
			// The builder is disposed on both paths. The modeless dialog keeps only the invoice,
			// not the builder.
			builder.Dispose();
		}

		/// <summary>
		/// Drops the reference to the closed preflight dialog. Each preflight run that finds errors
		/// creates a new dialog.
		/// </summary>
		private void MPreflightResDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			if(mPreflightResDialog != null)
				mPreflightResDialog = null;
		}


		/// <summary>
		/// Runs from the preflight dialog's extra button. It marks the invoice held in Tag ready
		/// despite the listed errors and refreshes the tab. It then closes the dialog, which raises
		/// FormClosed and clears mPreflightResDialog.
		/// </summary>
		private void PreflightRes_MarkReady(object sender, System.EventArgs e)
		{

			Invoice invoice = mPreflightResDialog.Tag as Invoice;

			invoice.MarkReady();
			UpdateInvoiceTab();

			mPreflightResDialog.Close();

		}



		#endregion
		#region Link_Buttons
		/// <summary>
		/// Opens the modal document dialog for the selected invoice.
		/// </summary>
		private void tb_InvDocs_Click(object sender, EventArgs e)
		{
			Invoice invoice = SelectedInvoice;
			if(invoice==null)	return;

			Documents dialog = new HQ.Documents(mConnMgr, PrimaryKey.EOwner.eInvoice, invoice.Key);

			dialog.ShowDialog(this);
		}

		/// <summary>
		/// Jumps from the single selected invoice charge to its original in the main charge list.
		/// If the clone is paid and b_ShowPaid is unchecked, it checks it and rebuilds the list
		/// first. The original is then selected and scrolled into view.
		/// </summary>
		private void b_InvSelectCharge_Click(object sender, System.EventArgs e)
		{
			if(lv_InvoiceCharges.SelectedItems.Count != 1)
				return;

			Charge clone = lv_InvoiceCharges.SelectedItems[0] as Charge;

			if(clone.Paid && !b_ShowPaid.Checked)
			{
				b_ShowPaid.Checked = true;
				UpdateChargeList();
			}

			clone.Original.Selected = true;

			if(lv_Charges.SelectedIndices.Count>0)
				lv_Charges.EnsureVisible(lv_Charges.SelectedIndices[0]);
		}

		private void lv_Docs_DoubleClick(object sender, EventArgs e)
		{
			if(lv_Docs.SelectedItems.Count != 1) return;

			// The row must be a DocItem with a document key; otherwise nothing opens.
			DocItem item = lv_Docs.SelectedItems[0] as DocItem;

			if(item?.DocKey==null)	return;

			//  We want to show the document in the HQ Document Control..

			EditDocument dlg = new EditDocument(mConnMgr, item.DocKey, true);
			// The document opens modally, so LoadDocs runs only after the editor is closed.
			dlg.LoadDocument(item.DocKey);
			dlg.ShowDialog(this);

			//  On return, the count on this document may have changed
			LoadDocs(SelectedCharge);
		}

		/// <summary>
		/// Creates a custom checklist item on the selected charge for the selected document's
		/// fringe type. It needs exactly one document and a selected charge. When the charge
		/// belongs to an invoice, the due date is set to the invoice date; the checklist view is
		/// then forced to refresh.
		/// </summary>
		private async void mi_CreateCheclistForChargeDoc_Click(object sender, EventArgs e)
		{
			if(lv_Docs.SelectedItems.Count != 1) 
				return;
			var docItem = lv_Docs.SelectedItems[0] as DocItem;
			var charge = SelectedCharge;

			if (charge is null) return;

			var dynChecklist = await DynamicChecklist.CreateCustomChecklistItem(mConnMgr, PrimaryKey.EOwner.eCharge, charge.Key, docItem.FringeTypeName, null, null, PrimaryKey.EOwner.eFringeType, docItem.FringeTypeKey);

			if(charge.Invoice != null)
				await dynChecklist.SetDueDate(mConnMgr, charge.Invoice.InvoiceDate);

			mChecklist.ChecklistMgr.ForceUpdateCL();
		}


		/// <summary>
		/// Opens the note pad for the selected invoice with full control.
		/// </summary>
		private void b_InvoiceNotePad_Click(object sender, EventArgs e)
		{
			Invoice invoice = SelectedInvoice;
			if(invoice==null) return;
			NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eInvoice, invoice.Key, EPerms.eFullControl, true);
		}

		private void b_ContactsNotePad_Click(object sender, EventArgs e)
		{
			// The contact comes from mSelectedContact, not from a list selection on this path.
			ContactInfo contact = mSelectedContact;
			if(contact==null) return;
			NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eContact, contact.Key, EPerms.eFullControl, true);
		}

		private void b_ContractNotePad_Click(object sender, EventArgs e)
		{
			// Uses the contract combo's current PKListItem; a blank or non-item selection opens
			// nothing.
			var item = cb_Contracts.SelectedItem as PKListItem;
			if(item == null) return;
			NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eContract, item.Key, EPerms.eFullControl, true);
		}



		#endregion


		/// <summary>
		/// Stores the filter range, shows it as two short dates joined by a hyphen, and reloads in
		/// order. Clients are loaded and the client list built, then charges are loaded and mapped
		/// to invoices, so the mapping sees the charges of the new range.
		/// </summary>
		async Task SetDateRange(DateTime inStart, DateTime inEnd)
		{
			mFilterDateStart = inStart;
			mFilterDateEnd   = inEnd;

			tb_DateRange.Text = mFilterDateStart.ToShortDateString() + "-" + mFilterDateEnd.ToShortDateString();
			await LoadClients();
			BuildClientList(); 
			await LoadCharges(false, null, null);
			MapChargesToInvoices();
		}


		private async void mi_CustomRange_Click(object sender, System.EventArgs e)
		{
			GetTwoDates dlg = new GetTwoDates(AccountingLocalization.s_SelDateRange,
				AccountingLocalization.s_StartDate, mFilterDateStart, AccountingLocalization.s_EndDate, mFilterDateEnd);

			if(dlg.ShowDialog(this) == DialogResult.Cancel) return;
			await SetDateRange(dlg.Date1, dlg.Date2);
			// A range picked by hand no longer follows the selected invoice, so invoice-range mode
			// is switched off. The other range menus do the same.
			mi_InvoiceRange.Checked = false;
		}


		private async void mi_CurrentRange_Click(object sender, System.EventArgs e)
		{
			DateTime d = DateTime.Today;

			// Runs from the first of the current month to today, e.g. on the 17th it covers the
			// 1st to the 17th.
			DateTime fd = new DateTime(d.Year, d.Month, 1);

			await SetDateRange(fd, d);
			mi_InvoiceRange.Checked = false;
		}

		private async void mi_PriorMonth_Click(object sender, System.EventArgs e)
		{
			DateTime fd;
			DateTime d = DateTime.Today;

			// The first of this month minus one day is the last day of the previous month, and the
			// start is that month's first. In January the step back crosses into December of the
			// prior year.
			d = new DateTime(d.Year, d.Month, 1);
			d = d.AddDays(-1);

			fd = new DateTime(d.Year, d.Month, 1);

			await SetDateRange(fd, d);
			mi_InvoiceRange.Checked = false;
		}
		private async void mi_TwoMonthsAgoRange_Click(object sender, EventArgs e)
		{
			DateTime fd;
			DateTime d = DateTime.Today;

			// First of month M, back one month, back one day, giving the last day of month M-2;
			// the start is the first of that month.
			d = new DateTime(d.Year, d.Month, 1);
			d = d.AddMonths(-1);
			d = d.AddDays(-1);

			fd = new DateTime(d.Year, d.Month, 1);

			await SetDateRange(fd, d);
			mi_InvoiceRange.Checked = false;
		}

		private async void mi_ThreeMonthsAgoRange_Click(object sender, EventArgs e)
		{
			DateTime fd;
			DateTime d = DateTime.Today;

			// Same as the two-months case with a two-month step, giving the whole of month M-3.
			d = new DateTime(d.Year, d.Month, 1);
			d = d.AddMonths(-2);
			d = d.AddDays(-1);

			fd = new DateTime(d.Year, d.Month, 1);

			await SetDateRange(fd, d);
			mi_InvoiceRange.Checked = false;
		}



		private async void mi_InvoiceRange_Click(object sender, EventArgs e)
		{
			// Toggles invoice-range mode. Turning it on with an invoice selected sets the filter
			// to that invoice's start and end. Turning it off keeps the current range.
			mi_InvoiceRange.Checked = !mi_InvoiceRange.Checked;
			if(SelectedInvoice == null || mi_InvoiceRange.Checked == false)	return;
			Invoice invoice = SelectedInvoice;
			await SetDateRange(invoice.StartDate, invoice.EndDate);
		}

		private async void mi_EditCharge_Click(object sender, EventArgs e)
		{
			// Edits the first selected row of the main charge list.
			if(lv_Charges.SelectedItems.Count == 0) return;
			Charge clone = lv_Charges.SelectedItems[0] as Charge;
			await EditCharge(clone);
		}

		/// <summary>
		/// Toggles the unbillable flag on the first selected charge. It is refused when the charge
		/// already has an invoice key. The new flags are written back to the charges row, the menu
		/// check mark is synced and the item is refreshed.
		/// </summary>
		private void mi_Unbillable_Click(object sender, EventArgs e)
		{
			if(lv_Charges.SelectedItems.Count == 0) return;
			Charge charge = lv_Charges.SelectedItems[0] as Charge;

			if(charge.InvoiceKey != null)
			{
				MessageBox.Show(this, AccountingLocalization.s_UnbillableErr, AccountingLocalization.s_UnbillableTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			//  Toggle the bit
			if((charge.Options & Charge.EOptions.eUnbillable)==0)
				charge.Options |=  Charge.EOptions.eUnbillable;
			else
				charge.Options &= ~Charge.EOptions.eUnbillable;

			// PrimaryKey.WhereClause supplies the key condition and AddWhereParms its values.
			// Options is stored as its integer value through a named parameter.
			string query = "UPDATE charges SET Options=@Options WHERE " + PrimaryKey.WhereClause;
			NonQuery update = new NonQuery(mConnMgr, query);
			charge.Key.AddWhereParms(update);
			update.AddInputParameter("@Options", (int)charge.Options);
			update.Run();
			update.Close();
			//  Get a ui update
			mi_Unbillable.Checked = (charge.Options & Charge.EOptions.eUnbillable)!=0;

			charge.UpdateItems();
		}

		/// <summary>
		/// Sets up the charge context menu as it opens. With no selection both items are disabled;
		/// otherwise the unbillable check shows the first selected charge's flag. The menu is never
		/// cancelled.
		/// </summary>
		private void cm_Charges_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(lv_Charges.SelectedItems.Count == 0)
			{
				mi_EditCharge.Enabled = false;
				mi_Unbillable.Enabled = false;
				return;
			}
			Charge charge = lv_Charges.SelectedItems[0] as Charge;
			//  Get a ui update
			mi_Unbillable.Checked = (charge.Options & Charge.EOptions.eUnbillable)!=0;
			mi_EditCharge.Enabled = true;
			mi_Unbillable.Enabled = true;

		}

		private void mi_EditPayment_Click(object sender, System.EventArgs e)
		{
			// Payment editing acts on the first selected charge in the main list.
			if(lv_Charges.SelectedItems.Count == 0) return;
			Charge charge = lv_Charges.SelectedItems[0] as Charge;
			EditPayment(charge);
		}

		/// <summary>
		/// Shows the selected invoice's status log modally, one row per entry with its date, status
		/// and user.
		/// </summary>
		private void b_Log_Click(object sender, EventArgs e)
		{
			Invoice invoice = SelectedInvoice;
			if(invoice==null)	return;

			List<Invoice.CLogEntry> log = Invoice.GetLog(mConnMgr, invoice.Key);
			PKListDialog dialog = new PKListDialog(AccountingLocalization.s_InvLog, AccountingLocalization.s_InvLogMsg + " " + invoice.Number, false);

			dialog.AddColumn(AccountingLocalization.s_Date, 75);
			dialog.AddColumn(AccountingLocalization.s_Status, 100);
			dialog.AddColumn(AccountingLocalization.s_User);

			foreach(Invoice.CLogEntry entry in log)
			{
				PKListItem item = new PKListItem(new string[] {entry.LogDate, entry.Status, entry.UserName});

				dialog.AddRow(item);
			}
			dialog.ShowDialog();
		}


		/// <summary>
		/// Exports the selected invoice to CSV. It writes one record per billable, non-voided line
		/// item: charge date, both comment fields and the charge type name. No header row is
		/// written, and it stops early when the invoice has no line items.
		/// </summary>
		private void b_ExportInvoice_Click(object sender, EventArgs e)
		{
			Invoice invoice = SelectedInvoice;

			if(invoice==null)
			{ 
				MessageBox.Show(this, AccountingLocalization.s_InvChargeReportEr, AccountingLocalization.s_InvChargeReport, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			Badges.SChargeReportOptions options = new Badges.SChargeReportOptions();

			options.mStartDate  = mFilterDateStart;
			options.mEndDate    = mFilterDateEnd;

			if (invoice.LineItems == null || invoice.LineItems.Count==0)
			{
				MessageBox.Show(this, "There are no line items in the selected invoice.", "Export Invoice", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// The suggested file name is built from the invoice number, e.g. Invoice_1042.csv.
			saveFileDialog1.FileName = "Invoice_" + invoice.Number + ".csv";
			if (saveFileDialog1.ShowDialog(this) == DialogResult.Cancel) return;

			Stream stream = saveFileDialog1.OpenFile();
			// OpenFile may give no stream, in which case nothing is written.
			if (stream==null) return;

			StreamWriter writer = new StreamWriter(stream);

			foreach(LineItem lineItem in SelectedInvoice.LineItems)
			{
				Charge charge = lineItem.Charge;


				if((charge.Options & Charge.EOptions.eUnbillable)==0 && charge.Voided == false)
				{
					Utilities.WriteCSVField(writer, charge.ChargeDate.ToShortDateString());

					Utilities.WriteCSVField(writer, charge.Comments);

					Utilities.WriteCSVField(writer, charge.Comments2);

					Utilities.WriteCSVField(writer, Badges.Charge(charge.ChargeType));
					Utilities.EndCSVRecord(writer);
				}
			}
			writer.Close();
			stream.Close();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose, not during
			// finalization; the base form always runs its own cleanup.
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
