/*
 * Runs the invoice side of an invoice manager form. Selecting an invoice rebuilds the invoice
 * charge grid, the total label, the checklist owner and the client and contract combos. Other
 * handlers edit charges and payments, email examiners or contacts, open documents, and add checked
 * charges to the current open invoice. PrintDoc turns a PDF, EML or MSG document into a
 * PdfLoadedDocument. Print then renders its pages as images through a PrintDocument, handing the
 * document and page range to Pd_PrintPage through the mPrint_* fields. The toggle buttons filter
 * mCharges into lv_Charges, and toolbar docking positions are saved as local settings.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using HQ.App;
using HQ.Reports;
using HQ.Sales;
using MsgReader;
using Syncfusion.HtmlConverter;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Parsing;
using Syncfusion.Windows.Forms;

namespace HQ.Accounting
{
	public partial class InvoiceMgr : Form
	{
		/// <summary>
		/// Makes inInvoice current, reusing the instance in mInvoices with the same Key or
		/// appending inInvoice when none matches, then refreshes the dependent UI. Being async
		/// void, callers cannot await it, so work after the checklist await finishes after the
		/// caller has moved on.
		/// </summary>
		private async void SelectInvoice(Invoice inInvoice)
		{
			// Keys are compared through null-conditionals, so reselecting the same key, or
			// selecting null when nothing is current, returns without rebuilding anything.
			if (mCurrentInvoice?.Key == inInvoice?.Key)
				return;

			if (inInvoice == null)
				mCurrentInvoice = null;
			else
			{
				bool found = false;
				// The loop does not break, so if mInvoices held two entries with the same key the
				// last one would become current.
				foreach (Invoice inv in mInvoices)
				{
					if (inv.Key == inInvoice.Key)
					{
						found = true;
						mCurrentInvoice = inv;
					}
				}
				if (!found)
				{
					mCurrentInvoice = inInvoice;
					mInvoices.Add(inInvoice);
				}
			}

			// sct holds a charge-clear task that is started here but awaited only at the end, so
			// SanityCheckUI runs after it completes.
			Task sct = null;
			if (SelectedCharge != null && inInvoice != null)
			{
				// If user selects an invoice and a charge is selected, verify it's the same client and contract (or clear charge)
				if (SelectedCharge.ClientKey != inInvoice.Client || SelectedCharge.ContractKey != inInvoice.Contract)
					sct = SelectCharge(null);
			}

			UpdateInvoiceTab();

			// Update Grid rows
			lv_InvoiceCharges.Items.Clear();
			// mCurrentInvoice can only be null here when inInvoice was null, so this path skips
			// the checklist, the combos and SanityCheckUI.
			if (mCurrentInvoice == null)
			{
				b_InvEditCharge.Enabled = false;
				b_InvRemoveCharge.Enabled = false;
				b_InvoiceNotePad.Enabled = false;
				return;
			}
			b_InvEditCharge.Enabled = true;
			b_InvRemoveCharge.Enabled = true;
			b_InvoiceNotePad.Enabled = true;

			// Rows come from inInvoice's own line items, even when mCurrentInvoice was set to a
			// matching instance already in mInvoices.
			foreach (LineItem item in inInvoice.LineItems)
			{
				// Each charge is cloned because a ListViewItem can belong to only one ListView,
				// and the original charges are the items UpdateChargeList places in lv_Charges.
				Charge invitem = (Charge)item.Charge.Clone();
				invitem.ViewStyle = Charge.EViewStyle.InvoiceList;
				lv_InvoiceCharges.Items.Add(invitem);
			}
			ComputeInvoiceTotal(null);

			await mInvoiceChecklist.ChecklistMgr.ChangeOwner(PrimaryKey.EOwner.eInvoice, inInvoice.Key, "Invoice: " + inInvoice.Number);

			// When the client combo shows another client, the invoice's client is looked for in
			// the combo first, then copied in from mAllClients; if it is in neither, the combo
			// keeps its selection.
			PKListItem idx = (PKListItem)cb_Clients.SelectedItem;
			if (idx != null && idx.Key != mCurrentInvoice.Client)
			{
				// Find out of user selected a client that does not have open charges , then set that
				bool found = false;
				foreach (PKListItem item in cb_Clients.Items)
				{
					if (item.Key == mCurrentInvoice.Client)
					{
						found = true;
						cb_Clients.SelectedItem = item;
						break;
					}
				}
				if (!found)
				{
					foreach (PKListItem item in mAllClients)
					{
						if (item.Key == mCurrentInvoice.Client)
						{
							cb_Clients.Items.Add(item);
							cb_Clients.SelectedItem = item;
							break;
						}
					}
				}
			}

			// Contracts have no fallback list, so a contract missing from the combo leaves the old
			// selection, which SanityCheckUI then paints salmon.
			idx = (PKListItem)cb_Contracts.SelectedItem;
			if (idx != null && idx.Key != mCurrentInvoice.Contract)
			{
				// Select the invoice's contract
				foreach (PKListItem item in cb_Contracts.Items)
				{
					if (item.Key == mCurrentInvoice.Contract)
					{
						cb_Contracts.SelectedItem = item;
						break;
					}
				}
			}
			if (sct is not null)
				await sct;

			SanityCheckUI();
		}

		/// <summary>
		/// Sums billable, non-voided charges that have an amount: total counts paid and unpaid,
		/// while all_total counts only unpaid. For example, a paid 100, an unpaid 50 and a voided
		/// 30 give total 150 (2) and all_total 50 (1), shown as the unpaid and total pair. The
		/// label is written only for SelectedInvoice, and the return value always includes paid
		/// charges.
		/// </summary>
		private decimal ComputeInvoiceTotal(Invoice inInvoice)
		{
			if (inInvoice == null)
				inInvoice = SelectedInvoice;
			if (inInvoice == null)
				return 0;

			decimal total = 0, all_total = 0;
			int num = 0, all_num = 0;
			foreach (LineItem item in inInvoice.LineItems)
			{
				Charge charge = item.Charge;
				if ((charge.Options & Charge.EOptions.eUnbillable) != 0 || charge.Voided) // Don't include unbillable charges or void charges
					continue;
				// Charges without an amount are left out of both sums and both counts.
				if (!charge.Amount.HasValue)
					continue;
				total += charge.Amount.Value;
				num++;
				if (!charge.Paid)
				{
					all_total += charge.Amount.Value;
					all_num++;
				}
			}

			if (inInvoice == SelectedInvoice)
			{
				// This compares amounts, not counts, so a paid charge of zero still yields the
				// single-total format.
				if (all_total == total)
					l_InvTotal.Text = $"{AccountingLocalization.s_Total}: {total:C2} ({num})";
				else
					l_InvTotal.Text = $"{AccountingLocalization.s_Unpaid}: {all_total:C2} ({all_num})  {AccountingLocalization.s_Total}: {total:C2} ({num})";
			}
            return total;
		}

		/// <summary>
		/// async void so the click handler can await EditCharge; exceptions surface on the UI
		/// thread.
		/// </summary>
		private async  void b_EditCharge_Click(object sender, EventArgs e)
		{
			await EditCharge(SelectedCharge);
		}

		private void b_EditPayment_Click(System.Object sender, EventArgs e)
		{
			Charge charge = SelectedCharge;
			if (charge == null)
				return;

			EditPayment(charge);
		}

		/// <summary>
		/// An existing payment opens by its key; otherwise a blank payment dialog is created with
		/// an unknown owner and the charge's division. Cancel skips the charge refresh.
		/// </summary>
		private void EditPayment(Charge charge)
		{
            PaymentDetails payment_details;
			if (charge.PaymentKey != null)
				payment_details = new PaymentDetails(mConnMgr, charge.PaymentKey);
			else
                payment_details = new PaymentDetails(mConnMgr, (PrimaryKey.EOwner.eUnknown, null), "", charge.Division, 0, false, false);
            if (payment_details.ShowDialog(this) == DialogResult.Cancel)
				return;
			charge.UpdateItems(); // Update to reflect any payment changes
		}

		/// <summary>
		/// Acts only on charges that reference a test series, reading the examiner's user Email
		/// through testexaminers. Zero or several rows end silently, and any failure to launch the
		/// mail handler is swallowed.
		/// </summary>
		private void b_EmailExaminer_Click(System.Object sender, System.EventArgs e)
		{
			Charge charge = SelectedCharge;
			if (charge == null)
				return;
			if (charge.ReferenceOwner != PrimaryKey.EOwner.eTestSeries)
				return;
			// WhereClauseForTable and AddWhereParms work as a pair: the clause names the key
			// columns, and the key then supplies matching parameter values.
			string query = "SELECT Email FROM testseries INNER JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index INNER JOIN users ON testexaminers.FK_Users=users.PK_Index WHERE " + PrimaryKey.WhereClauseForTable("testseries");
			Query q = new Query(mConnMgr, query, "testseries");
			charge.ReferenceKey.AddWhereParms(q);
			DataTable table = q.Run();
			q.Close();
			if (table.Rows.Count != 1)
				return;
			DataRow row = (DataRow)table.Rows[0];
			// Comments is URL-escaped so spaces and symbols survive inside the mailto query
			// string.
			string subject = Uri.EscapeDataString(charge.Comments);

			try
			{
				Process.Start(new ProcessStartInfo($"mailto://{row["Email"]}?subject={subject}") { UseShellExecute = true });
			}
			catch
			{
			}
		}

		/// <summary>
		/// Builds one mailto with every matched address joined by commas, so two rows yield
		/// "first,second" as the recipient list. No rows means no mail is opened.
		/// </summary>
		private void b_EmailContacts_Click(object sender, System.EventArgs e)
		{
			Charge charge = SelectedCharge;
			if (charge == null)
				return;
			if (charge.ReferenceOwner != PrimaryKey.EOwner.eTestSeries)
				return;
			// Only contact rows whose Owner is eTestSeries are matched. Every email of every
			// contact is collected.
			string query = $"SELECT Address FROM testseries INNER JOIN testcontacts ON testseries.PK_Index=testcontacts.OwnerKey AND testcontacts.Owner=@Owner INNER JOIN emails ON emails.FK_Contacts=testcontacts.FK_Contacts WHERE " + PrimaryKey.WhereClauseForTable("testseries");
			Query q = new Query(mConnMgr, query, "testseries");
			charge.ReferenceKey.AddWhereParms(q);
			q.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eTestSeries);
			DataTable table = q.Run();
			q.Close();
			if (table.Rows.Count == 0)
				return;
			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (DataRow row in table.Rows)
			{
				if (first)
					first = false;
				else
					sb.Append(',');
				sb.Append(row["Address"]);
			}
			string subject = Uri.EscapeDataString(charge.Comments);

			try
			{
				Process.Start(new ProcessStartInfo("mailto://" + sb.ToString() + "?subject=" + subject) { UseShellExecute = true });
			}
			catch
			{
			}
		}

		/// <summary>
		/// The chosen invoice becomes mFilterInvoice, which UpdateChargeList uses for its
		/// invoice-only filter. Charges are reloaded by the invoice's date range or by its client
		/// and contract before it is selected. SelectInvoice is not awaited.
		/// </summary>
		private async void b_SelectInvoice_Click(object sender, EventArgs e)
		{

			InvoiceList dlg = new InvoiceList(mConnMgr, mInvoices, SelectedInvoice);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			mFilterInvoice = dlg.Invoice;
			if (mi_InvoiceRange.Checked)
				await SetDateRange(mFilterInvoice.StartDate, mFilterInvoice.EndDate);
			else
				await LoadCharges(false, mFilterInvoice?.Client, mFilterInvoice?.Contract);
			SelectInvoice(mFilterInvoice);
		}

		/// <summary>
		/// Fills a missing EmployeeKey from the referenced test series or badge row, storing it on
		/// the charge so later clicks skip the query. The documents owner is then the employee
		/// (with the reference passed along), else the reference, else the charge itself.
		/// </summary>
		private void b_Documents_Click(System.Object sender, EventArgs e)
		{
            Charge charge = SelectedCharge;
			if (charge == null)
				return;

			if (charge.EmployeeKey == null && charge.ReferenceKey != null)
			{
				switch (charge.ReferenceOwner)
				{
					case PrimaryKey.EOwner.eTestSeries:
						charge.EmployeeKey = Query.QuickQuery(mConnMgr, charge.ReferenceKey, "testseries", "FK_Employees", (PrimaryKey)null);
						break;
					case PrimaryKey.EOwner.eBadge:
						charge.EmployeeKey = Query.QuickQuery(mConnMgr, charge.ReferenceKey, "badges", "FK_Employees", (PrimaryKey)null);
						break;
				}
			}

			Documents docsform = null;
			if (charge.EmployeeKey != null)
				docsform = new Documents(mConnMgr, PrimaryKey.EOwner.eEmployee, charge.EmployeeKey, (string)null, charge.ReferenceOwner, charge.ReferenceKey);
			else if (charge.ReferenceKey != null)
				docsform = new Documents(mConnMgr, charge.ReferenceOwner, charge.ReferenceKey, null);
			else
				docsform = new Documents(mConnMgr, PrimaryKey.EOwner.eCharge, charge.Key, null);
            // The charge's document list is reloaded whenever the documents window closes.
            docsform.FormClosing += (a, o) => { LoadDocs(charge); };
			docsform.Show(this);
		}
        /// <summary>
        /// Lists the documents in lv_Docs, all pre-checked, skipping fringe entries that have no
        /// DocKey. After OK and a printer choice, it prints each selection by type; types other
        /// than DetailReport and DocumentFromFringe are ignored.
        /// </summary>
        private async void b_PrintDocuments_Click(System.Object sender, EventArgs e)
        {
            PKListDialog d = new PKListDialog(AccountingLocalization.s_PrintDocs, AccountingLocalization.s_SelDocsToPrint, true);
            d.Checkboxes = true;
            d.AddColumn(AccountingLocalization.s_DocType, 150);
            d.AddColumn(AccountingLocalization.s_DocName, 300);
            d.SetOtherButton(AccountingLocalization.s_BtnPrinter, SetPrinter);
            foreach (DocItem item in lv_Docs.Items)
            {
                if (item.DocKey == null && item.ChargeOptionType == ChargeOption.EChargeOptionType.DocumentFromFringe)
                    continue;
                // SubItems 1 and 2 feed the two columns added above, the document type and name.
                PKListItem<DocItem> i = new PKListItem<DocItem>(item.Key, new string[] { item.SubItems[1].Text, item.SubItems[2].Text });
                i.Data = item;
                i.Checked = true;
                d.AddRow(i);
            }
            if (d.ShowDialog(this) == DialogResult.Cancel)
                return;

            Printer printer = Printer.GetPrinter("INVOICE_MGR", AccountingLocalization.s_PrinterDocs);
            if (printer == null)
                return;

            FloatingMessageBox fb = new FloatingMessageBox(AccountingLocalization.s_PrintingDocs, AccountingLocalization.s_PrintingDocsMsg);
            fb.Show(this);
            foreach (PKListItem<DocItem> i in d.GetSelection())
            {
                switch (i.Data.ChargeOptionType)
                {
                    case ChargeOption.EChargeOptionType.DetailReport:
                        fb.SetMessage(AccountingLocalization.s_PrintingDetRpt);
                        ReportProxy rpt = await PolygraphDetail.GetDetailReport(mConnMgr, i.Data.Key, CLang.Default);
                        if (rpt.SetupPrinter(printer))
                            rpt.PrintToPrinter(1, true, 1, 9999);
                        break;
                    case ChargeOption.EChargeOptionType.DocumentFromFringe:
                        fb.SetMessage(AccountingLocalization.s_Printing + " " + i.Data.FringeTypeName + "...");
                        PrintDoc(i.Key, i.Data.FringeTypeKey, i.Text, printer);
                        break;
                }
            }
            fb.Close();
        }

		/// <summary>
		/// Uses the same "INVOICE_MGR" key that GetPrinter reads in b_PrintDocuments_Click, so the
		/// two must stay in step.
		/// </summary>
		private void SetPrinter(System.Object sender, EventArgs e)
		{
			Printer.CreatePrinter("INVOICE_MGR");
		}

		/// <summary>
		/// Loads one document row by inKey, left-joined to testfringe rows of the given fringe type
		/// and narrowed by the selected charge's reference. This reads mSelectedCharge, not a
		/// parameter, so it depends on the charge selected while printing. Anything but exactly one
		/// row is reported as a load error.
		/// </summary>
		private void PrintDoc(PrimaryKey inKey, PrimaryKey inFringeTypeKey, string inName, Printer printer)
		{
			// Load the documents
			string where_ref = "";
			PrimaryKey ref_key = mSelectedCharge?.ReferenceKey;
			if (mSelectedCharge?.ReferenceKey != null)
			{
				switch (mSelectedCharge.ReferenceOwner)
				{
					case PrimaryKey.EOwner.eTestSeries:
						// For a test series, the reference is replaced by a key read from
						// testresults. A null result leaves where_ref empty, so no reference
						// filter applies.
						ref_key = Query.QuickQuery(mConnMgr, "FK_TestSeries", ref_key, "testresults", "PK_Index", (PrimaryKey)null);
						if (ref_key != null)
							where_ref = " AND testfringe.FK_TestResults=@RefKey";
						break;
					case PrimaryKey.EOwner.eSchPolygraph:
						where_ref = " AND testfringe.FK_SchPolygraph=@RefKey";
						break;
				}
			}

			string query = "SELECT testfringe.PK_Index, FileName, FileData, DocFirstPage, DocLastPage FROM documents LEFT JOIN testfringe ON testfringe.FK_Documents=documents.PK_Index AND testfringe.FK_TestFringeTypes=@FK_TestFringeTypes" + where_ref + " WHERE " + PrimaryKey.WhereClauseForTable("documents");
			Query q = new Query(mConnMgr, query, "documents");
			inKey.AddWhereParms(q);
			q.AddInputParameter("@FK_TestFringeTypes", inFringeTypeKey);
			// @RefKey is always bound, even when where_ref does not use it.
			q.AddInputParameter("@RefKey", ref_key);
			DataTable table = q.Run();
			q.Close();
			if (table.Rows.Count != 1)
			{
				MessageBox.Show(this, "Could not load document: " + inName, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			DataRow row = table.Rows[0];
			if (row.IsNull("FileData"))
			{
				MessageBox.Show(this, "Failed to load document: " + inName, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// The switch is case-sensitive, so ".PDF" or a null FileName falls to the default
			// error message.
			string ext = Path.GetExtension(row["FileName"] as string);
			byte[] data = (byte[])row["FileData"];

			PdfLoadedDocument pdf = null;
			try
			{
				switch (ext)
				{
					case ".pdf":
						pdf = LoadPDF(data);
						break;
					case ".eml":
					case ".msg":
						pdf = LoadEML(data, ext);
						break;
					default:
						MessageBox.Show(this, AccountingLocalization.s_FailedPrintDoc + ": " + inName, AccountingLocalization.s_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
				}
			}
			catch (Exception e)
			{
				Logger.gLogger.Error(e, "Failed to load document: " + inName);
				return;
			}

			// Pages are zero-based and DocLastPage is inclusive; with both columns null, a 5-page
			// PDF prints pages 0 through 4.
			int start = row.IsNull("DocFirstPage") ? 0 : (int)row["DocFirstPage"];
			int end = row.IsNull("DocLastPage") ? pdf.Pages.Count - 1 : (int)row["DocLastPage"];

			Print(pdf, printer, start, end);

			// Disposal waits until Print returns, because PrintDocument.Print renders every page
			// before returning.
			pdf.Dispose();
		}

		private PdfLoadedDocument LoadPDF(byte[] data)
		{
			return new PdfLoadedDocument(data);

		}

		/// <summary>
		/// Writes the message bytes to msg plus the extension in a "msg" folder under the
		/// converter's temp path, extracts it with MsgReader, and converts the first extracted file
		/// as HTML with Blink. The PDF is saved to memory and reloaded, then the folder is deleted.
		/// </summary>
		private PdfLoadedDocument LoadEML(byte[] data, string inExt)
		{
			HtmlToPdfConverter converter = new HtmlToPdfConverter(HtmlRenderingEngine.Blink);
			var blinkConverterSettings = new BlinkConverterSettings();
			//Set page settings 
			blinkConverterSettings.PdfPageSize = PdfPageSize.Letter;
			// The viewport width is set to the Letter page width, keeping the default height.
			blinkConverterSettings.ViewPortSize = new Size((int)blinkConverterSettings.PdfPageSize.Width, blinkConverterSettings.ViewPortSize.Height);
			converter.ConverterSettings = blinkConverterSettings;

			string folder = Path.Combine(blinkConverterSettings.TempPath, "msg");
			DirectoryInfo di = new DirectoryInfo(folder);
			if (!di.Exists)
				di.Create();
			Reader reader = new Reader();
			string in_file = Path.Combine(folder, "msg" + inExt);
			FileStream fs_in = new FileStream(in_file, FileMode.Create);
			fs_in.Write(data, 0, data.Length);
			fs_in.Close();
			// The first path returned by ExtractToFolder is read as the message body.
			StreamReader stream_read = new StreamReader(reader.ExtractToFolder(in_file, folder)[0]);
			string html = stream_read.ReadToEnd();
			stream_read.Close();

			// The base URL is the extraction folder, so relative references in the HTML resolve to
			// the extracted files.
			PdfDocument doc = converter.Convert(html, "file://" + folder);
			MemoryStream ms = new MemoryStream();
			doc.Save(ms);
			// The stream is rewound so PdfLoadedDocument reads from the start.
			ms.Position = 0;

			var pdf = new PdfLoadedDocument(ms);

			// Clean up after ourselves
			di.Delete(true);

			return pdf;
		}

		/// <summary>
		/// PrintDocument events cannot take extra arguments, so the page range and document go
		/// through the mPrint_* fields, which Pd_PrintPage reads and advances.
		/// </summary>
		private void Print(PdfLoadedDocument pdf, Printer printer, int startPage, int endPage)
		{
			PrintDocument pd = new PrintDocument();
			pd.BeginPrint += Pd_BeginPrint;
			pd.PrintPage += Pd_PrintPage;
			pd.EndPrint += Pd_EndPrint;
			pd.PrinterSettings = printer.PageSettings.PrinterSettings;
			pd.DefaultPageSettings = printer.PageSettings;

			// Store private variables used to pass values to the print event handlers
			mPrint_CurPage = startPage;
			mPrint_LastPage = endPage;
			mPrint_PDF = pdf;

			pd.Print();

			// Clear private variables used to pass values to the print event handlers
			mPrint_PDF = null;
			pd.Dispose();
		}

		private void Pd_BeginPrint(System.Object sender, PrintEventArgs e)
		{
		}
		private void Pd_EndPrint(System.Object sender, PrintEventArgs e)
		{
		}
		/// <summary>
		/// Renders the current page as an image at the printer's DPI and switches to pixel units,
		/// so VisibleClipBounds is in device pixels. The image is stretched to that area without
		/// keeping its aspect ratio. With a range of 0 to 2, pages 0, 1 and 2 print, and the
		/// counter reaching 3 ends the job.
		/// </summary>
		private void Pd_PrintPage(System.Object sender, PrintPageEventArgs e)
		{
			try
			{
				Image img = mPrint_PDF.ExportAsImage(mPrint_CurPage, e.Graphics.DpiX, e.Graphics.DpiY);
				e.Graphics.PageUnit = GraphicsUnit.Pixel;
				RectangleF b = e.Graphics.VisibleClipBounds;
				e.Graphics.DrawImage(img, b);
				img.Dispose();
				e.HasMorePages = ++mPrint_CurPage <= mPrint_LastPage;
			}
			catch (Exception ex)
			{
				// An error stops the whole job after logging, not just the current page.
				Logger.gLogger.Error(ex, $"Error printing page {mPrint_CurPage}");
				e.HasMorePages = false;
			}
		}

		/// <summary>
		/// Paints the contract combo salmon when its selected contract differs from the current
		/// invoice's. It is white when there is no invoice or key, and left as is when nothing is
		/// selected.
		/// </summary>
		protected void SanityCheckUI()
		{
			if (cb_Contracts.SelectedIndex >= 0)
			{
				PrimaryKey key = ((PKListItem)cb_Contracts.SelectedItem).Key;
				if (mCurrentInvoice != null && key != null)
					cb_Contracts.BackColor = mCurrentInvoice.Contract == key ? System.Drawing.Color.White : System.Drawing.Color.Salmon;
				else
					cb_Contracts.BackColor = System.Drawing.Color.White;
			}
		}

		/// <summary>
		/// Each of the four filter toggles simply rebuilds the charge list from mCharges.
		/// </summary>
		private void b_ShowVoids_Click(System.Object sender, EventArgs e)
		{
			UpdateChargeList();
		}

		private void b_ShowUnbillable_Click(System.Object sender, EventArgs e)
		{
			UpdateChargeList();
		}

		private void b_ShowPaid_Click(System.Object sender, EventArgs e)
		{
			UpdateChargeList();
		}

		private void b_ShowInvoiceItems_Click(System.Object sender, EventArgs e)
		{
			UpdateChargeList();
		}

		/// <summary>
		/// Rebuilds lv_Charges from a snapshot of mCharges, hiding voided, paid and unbillable
		/// charges unless their toggles are on. The invoice-only filter turns on only when an
		/// invoice is selected, but it matches charges against mFilterInvoice.
		/// </summary>
		private void UpdateChargeList()
		{
			lv_Charges.Items.Clear();
			bool show_voids = b_ShowVoids.Checked, show_unbillable = b_ShowUnbillable.Checked, show_paid = b_ShowPaid.Checked, invoice_only = b_ShowInvoiceItems.Checked && SelectedInvoice != null;
			lv_Charges.BeginUpdate();
			foreach (Charge charge in mCharges.ToList())
			{
				if (!show_voids && charge.Voided)
					continue;
				if (!show_paid && charge.Paid)
					continue;
				if (!show_unbillable && (charge.Options & Charge.EOptions.eUnbillable) != 0)
					continue;
				if (invoice_only)
				{
					if (charge.InvoiceKey == null || charge.InvoiceKey != mFilterInvoice?.Key)
						continue;
				}
				lv_Charges.Items.Add(charge);
			}
			lv_Charges.EndUpdate();
		}

		/// <summary>
		/// Defaults to the date filter with billing rates and no paid entries. A client other than
		/// index 0 narrows the report to that client and drops rates. Checked charges override
		/// both, because their block runs last.
		/// </summary>
		private void b_ChargeReport_Click(object sender, EventArgs e)
		{
			Badges.SChargeReportOptions opts = new Badges.SChargeReportOptions();
			opts.mIncludeBillingRates = true;
			opts.mIncudePaidEntries = false;
			opts.mStartDate = mFilterDateStart;
			opts.mEndDate = mFilterDateEnd;
			if (cb_Clients.SelectedIndex > 0)
			{
				opts.mPrintOption = Badges.SChargeReportOptions.EPrintOption.Entities;
				opts.mEntityType = PrimaryKey.EOwner.eClient;
				opts.mEntities = new List<PrimaryKey>();
				opts.mEntities.Add(((PKListItem)cb_Clients.SelectedItem).Key);
				opts.mIncludeBillingRates = false;
				opts.mIncudePaidEntries = false;
			}
			if (lv_Charges.CheckedItems.Count > 0)
			{
				opts.mPrintOption = Badges.SChargeReportOptions.EPrintOption.Charges;
				opts.mIncudePaidEntries = true;
				opts.mIncludeBillingRates = true;
				opts.mChargeEntries = new List<PrimaryKey>();
				foreach (Charge charge in lv_Charges.CheckedItems)
					opts.mChargeEntries.Add(charge.Key);
			}
			Badges.PrintChargeReport(mConnMgr, opts, this);
		}

		/// <summary>
		/// Needs a current invoice that is Open and at least one checked charge. Charges already on
		/// this invoice are skipped. For a charge on another invoice, Yes moves it, No skips it,
		/// and Cancel stops the rest, keeping charges already added. No is the default button.
		/// </summary>
		private void b_AddCharges_Click(object sender, EventArgs e)
		{
			Invoice invoice = mCurrentInvoice;
			if (invoice == null)
			{
				MessageBox.Show(this, AccountingLocalization.s_AddChargeMissingInv, AccountingLocalization.s_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (invoice.Status != Invoice.EStatus.Open)
			{
				MessageBox.Show(this, $"{AccountingLocalization.s_AddChargeFail}: {invoice.Number} is {invoice.Status}", AccountingLocalization.s_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (lv_Charges.CheckedItems.Count == 0)
			{
				MessageBox.Show(this, AccountingLocalization.s_AddChargeNoSel, AccountingLocalization.s_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			foreach (Charge charge in lv_Charges.CheckedItems)
			{
				if (charge.Invoice != null)
				{
					if (charge.InvoiceKey == invoice.Key)
						continue;
					DialogResult result = MessageBox.Show(this, $"{AccountingLocalization.s_AddChargeMovePrefix} {charge.Comments} {AccountingLocalization.s_AddChargeMoveMid} {charge.Invoice.Number}. {AccountingLocalization.s_AddChargeMoveEnd} {invoice.Number}?", AccountingLocalization.s_MoveChargeTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
					if (result == DialogResult.Cancel)
						return;
					if (result == DialogResult.No)
						continue;
					charge.Invoice.Remove(charge);
				}
				AddChargeToInvoice(charge, invoice);
			}
		}

		/// <summary>
		/// Persists the charge on the invoice, refreshes the charge's own row, then adds a clone to
		/// the invoice grid for the same single-owner ListView reason as in SelectInvoice.
		/// </summary>
		private void AddChargeToInvoice(Charge charge, Invoice invoice)
		{
			invoice.Add(mConnMgr, charge);
			charge.UpdateItems();

			Charge item = (Charge)charge.Clone();
			item.ViewStyle = Charge.EViewStyle.InvoiceList;
			lv_InvoiceCharges.Items.Add(item);
		}

		private void b_Clients_Click(System.Object sender, System.EventArgs e)
		{
			// Index 0 opens the clients main window instead of editing a specific client.
			if (cb_Clients.SelectedIndex == 0)
				MainForm.sMainForm.ShowClientsMainWindow();
			else
				ClientList.EditClient(mConnMgr, ((PKListItem)cb_Clients.SelectedItem).Key);
		}

		private void b_NotePad_Click(System.Object sender, EventArgs e)
		{
			Charge charge = SelectedCharge;
			if (charge == null)
				return;
			NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eCharge, charge.Key, Notes.EPerms.eFullControl, true);
		}
		/// <summary>
		/// Opens the modal checklist editor for charge checklists; the invoice label below does the
		/// same for invoices.
		/// </summary>
		private void l_Checklist_DoubleClick(object sender, EventArgs e)
		{
			ChecklistEditor checklists = new ChecklistEditor(mConnMgr, PrimaryKey.EOwner.eCharge);
			checklists.ShowDialog(this);
		}

		private void l_InvChecklist_DoubleClick(object sender, EventArgs e)
		{
			ChecklistEditor checklists = new ChecklistEditor(mConnMgr, PrimaryKey.EOwner.eInvoice);
			checklists.ShowDialog(this);
		}

		/// <summary>
		/// The dialog is told whether an invoice is selected. Only the Uncheck option clears marks;
		/// the other options only add them, so earlier checks remain.
		/// </summary>
		private void b_CheckAll_Click(object sender, EventArgs e)
		{
			Invoice inInv = SelectedInvoice;
			CheckChargesOptions dlg = new CheckChargesOptions(inInv != null);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			switch (dlg.Option)
			{
				case CheckChargesOptions.EOption.All:
					foreach (Charge charge in lv_Charges.Items)
						charge.Checked = true;
					break;
				case CheckChargesOptions.EOption.Uncheck:
					foreach (Charge charge in lv_Charges.Items)
						charge.Checked = false;
					break;
				case CheckChargesOptions.EOption.SelInvoice:
					if (inInv == null)
						return;
					foreach (Charge charge in lv_Charges.Items)
					{
						if (inInv.Key == charge.InvoiceKey)
							charge.Checked = true;
					}
					break;
				case CheckChargesOptions.EOption.Uninvoiced:
					foreach (Charge charge in lv_Charges.Items)
					{
						if (charge.InvoiceKey == null)
							charge.Checked = true;
					}
					break;
			}
		}

		private void ts_Invoices_ParentChanged(object sender, EventArgs e)
		{
			SaveToolStripParent(ts_Invoices, "TS_INVOICES_PARENT");
		}

		private void ts_Charges_ParentChanged(object sender, EventArgs e)
		{
			SaveToolStripParent(ts_Charges, "TS_CHARGES_PARENT");
		}

		/// <summary>
		/// Maps the docked panel to TOP, BOTTOM, RIGHT or LEFT under keyName. A null parent, or any
		/// parent other than the four container panels, saves nothing.
		/// </summary>
		private void SaveToolStripParent(ToolStrip toolStrip, string keyName)
		{
			if (toolStrip.Parent == null)
				return;
			if (toolStrip.Parent == toolStripContainer1.TopToolStripPanel)
				mConnMgr.SaveLocalSetting(keyName, "TOP");
			else if (toolStrip.Parent == toolStripContainer1.BottomToolStripPanel)
				mConnMgr.SaveLocalSetting(keyName, "BOTTOM");
			else if (toolStrip.Parent == toolStripContainer1.RightToolStripPanel)
				mConnMgr.SaveLocalSetting(keyName, "RIGHT");
			else if (toolStrip.Parent == toolStripContainer1.LeftToolStripPanel)
				mConnMgr.SaveLocalSetting(keyName, "LEFT");
		}
    }
}
