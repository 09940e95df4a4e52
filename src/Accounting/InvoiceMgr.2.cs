/*
 * Contact-panel, charge and invoice handling for the invoice manager form. LoadContacts reads a
 * contact group's members, and LoadContact builds one panel per contact. Each panel's buttons,
 * links and comment box call back into RemoveContact, EditContact, DialContact, CreateEmail and
 * SaveContactComments, and SelectContact tracks which contact is highlighted. LoadCharges fills
 * mCharges for the current filters, marks duplicates, and then maps charges onto the invoices that
 * LoadInvoices cached. A background loop, UpdateInvoices, polls for invoices changed since
 * mInvoiceModDate and marshals its UI updates back onto the form's thread.
 */
#nullable enable

using HQ.Data_Access;
using HQ.DocumentSup;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;


namespace HQ.Accounting;

public partial class InvoiceMgr : Form
{
    // [Load Contacts ContactInfo]----------------------------------------------------------------
    async Task LoadContacts(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
    {
        // Resets the group key and removes every existing contact panel before reloading; the list
        // is only replaced when it is missing or already holds entries.
        mContactGroupKey = null;
        p_Contacts.Controls.Clear();
        if (mContacts == null || mContacts.Count > 0)
            mContacts = new List<ContactInfo>();

        // One row per group member for the given owner, sorted by name; contactgroups.PK_Index is
        // the first column and repeats on every row, so any row yields the group key.
        string sql = 
             "SELECT contactgroups.PK_Index, contactgroup_mems.PK_Index AS MemKey, contactgroup_mems.FK_Contacts "
            +"FROM contactgroups "
            +"INNER JOIN contactgroup_mems ON contactgroup_mems.FK_ContactGroups=contactgroups.PK_Index "
            +"INNER JOIN contacts ON contactgroup_mems.FK_Contacts=contacts.PK_Index "
            +"WHERE Owner=@Owner "
            +"AND OwnerKey=@OwnerKey "
            +"ORDER BY LName, FName, Title";
        Query q = new(mConnMgr, sql, "contactgroups");
        q.AddInputParameter("@Owner", inOwner);
        q.AddInputParameter("@OwnerKey", inOwnerKey);

        DataTable dt = await q.RunAsync();
        // With no members the group key stays null.
        if (dt.Rows.Count != 0)
            mContactGroupKey = new PrimaryKey(dt.Rows[0], PrimaryKey.EOwner.eUnknown);

        // Defaults to the first contact and switches to whichever reloaded contact has the same
        // key as the previously selected one, so a reload keeps the selection.
        ContactInfo? sel = null;
        foreach (DataRow row in dt.Rows) {
            PrimaryKey contactKey = new PrimaryKey(row, "FK_Contacts", PrimaryKey.EOwner.eUnknown);
            PrimaryKey memKey = new PrimaryKey(row, "MemKey", PrimaryKey.EOwner.eUnknown);
            // The open query is handed over for reuse, so LoadContact resets it rather than
            // opening its own, and this method closes it after the loop.
            ContactInfo info = await LoadContact(contactKey, memKey, q);
            if (sel == null || info.Key == mSelectedContact?.Key)
                sel = info;
        }
        q.Close();
        SelectContact(sel);
    }

    /// <summary>
    /// Reads one contact with its emails and phone numbers, adds it to mContacts, and appends a
    /// panel for it to p_Contacts; a query passed in is reused and left open for the caller to
    /// close.
    /// </summary>
    async Task<ContactInfo> LoadContact(PrimaryKey inContactKey, PrimaryKey inMemKey, Query? q = null)
    {
        bool shouldClose = q == null;
        // The bold name font is created once, from the panel's font, and shared by every contact
        // label.
        if (mContactNameFont == null)
            mContactNameFont = new(p_Contacts.Font, FontStyle.Bold);
        string sql = "SELECT FName, LName, Title, Active, Comments FROM contacts WHERE " + PrimaryKey.WhereClause;
        if (shouldClose)
            q = new(mConnMgr, sql, "contacts");
        else
            q.Reset(sql);
        inContactKey.AddWhereParms(q);
        // Expects the key to match a row; Rows[0] is read without a count check.
        DataTable dt = q.Run();
        DataRow row = dt.Rows[0];

        ContactInfo info = new(inContactKey, inMemKey);
        info.Active = Query.ExtractBool(row, "Active", false);
        info.LastName = row["LName"] as string;
        info.FirstName = row["FName"] as string;
        info.Title = row["Title"] as string;
        info.Comments = row["Comments"] as string;
        if (mContacts == null)
            mContacts = new List<ContactInfo>();
        mContacts.Add(info);

        // Emails and phone numbers reuse the same query object, each after a Reset and a fresh
        // @FK_Contacts parameter.
        sql = "SELECT FK_Contacts, Descr, Address FROM emails WHERE FK_Contacts=@FK_Contacts";
        q.Reset(sql);
        q.AddInputParameter("@FK_Contacts", inContactKey);
        DataTable emaildt = await q.RunAsync();

        sql = "SELECT FK_Contacts, Descr, Number, Ext, FK_CountryCode FROM phonenums WHERE FK_Contacts=@FK_Contacts";
        q.Reset(sql);
        q.AddInputParameter("@FK_Contacts", inContactKey);
        DataTable phonedt = await q.RunAsync();

        // Panel width leaves 20 pixels of the container's width unused; height and yPos both start
        // at a 5-pixel top margin and grow with each row.
        int width = p_Contacts.Width - 20;
        int height = 5;
        int yPos = 5;
        Panel p = new();
        // Inactive contacts get a light gray background; SelectContact later recolours the
        // selected panel.
        p.BackColor = info.Active ? Color.White : Color.LightGray;
        p.Click += (sender, e) => { SelectContact(info); };
        info.Panel = p;
        
        Button b = new();
        b.Image = il_ContactButtons.Images[0];
        // Buttons sit against the right edge: with width 400 the remove button is at x 345 and the
        // edit button at x 370, each 25 wide.
        b.Location = new Point(width - 55, yPos);
        b.Width = 25;
        b.Click += (sender, e) => { RemoveContact(info); };
        p.Controls.Add(b);

        b = new();
        b.Image = il_ContactButtons.Images[2];
        b.Location = new Point(width - 30, yPos);
        b.Width = 25;
        b.Click += async (sender, e) => { await EditContact(info); };
        p.Controls.Add(b);

        Label contactName = new();
        contactName.Font = mContactNameFont;
        contactName.AutoSize = true;
        contactName.Text = info.Name;
        p.Controls.Add(contactName);
        contactName.Location = new Point(5, yPos);
        yPos += contactName.Height;
        height += contactName.Height;

        // The comments box fills the area right of x 250, so width 400 gives 145 pixels; its
        // height is not added to the panel height.
        TextBox tb = new();
        tb.Text = info.Comments;
        tb.Multiline = true;
        tb.Location = new Point(250, yPos + 5);
        tb.Width = (width - 250) - 5;
        // Comments are written back when the box loses focus, not on every keystroke.
        tb.LostFocus += (sender, e) => { SaveContactComments(info, tb); };
        p.Controls.Add(tb);

        Label header;
        // Each email adds a description label at x 10 and a clickable address at x 75, and
        // advances the layout by the label's height.
        foreach (DataRow emailRow in emaildt.Rows) {
            info.Emails.Add(emailRow["Address"] as string);
            header = new();
            header.AutoSize = true;
            header.Text = $"{emailRow["Descr"]}";
            p.Controls.Add(header);
            header.Location = new Point(10, yPos);

            LinkLabel label = new();
            label.AutoSize = true;
            label.Text = $"{emailRow["Address"]}";
            label.Click += (sender, e) => { CreateEmail(info, label); };
            p.Controls.Add(label);
            label.Location = new Point(75, yPos);

            yPos += header.Height;
            height += header.Height;
        }

        foreach (DataRow phoneRow in phonedt.Rows) {
            // The country code is optional; a null FK_CountryCode leaves formatting to
            // PhoneNumFilter without one.
            CountryCode? code = phoneRow.IsNull("FK_CountryCode") ? null : new CountryCode(mConnMgr, new PrimaryKey(phoneRow, "FK_CountryCode", PrimaryKey.EOwner.eUnknown));
            // The number stored and dialled is formatted with true, while the displayed text is
            // re-formatted from it with false.
            string num = PhoneNumFilter.Format(phoneRow["Number"] as string, code, true);
            info.PhoneNums.Add(num);
            header = new();
            header.AutoSize = true;
            header.Text = $"{phoneRow["Descr"]}";
            p.Controls.Add(header);
            header.Location = new Point(10, yPos);

            string? cm = phoneRow["Ext"] as string;
            LinkLabel label = new();
            label.AutoSize = true;
            // A non-empty extension is shown after the number as " x" plus the extension.
            if (string.IsNullOrEmpty(cm))
                label.Text = PhoneNumFilter.Format(num, code, false);
            else
                label.Text = $"{PhoneNumFilter.Format(num, code, false)} x{phoneRow["Ext"]}";
            label.Click += (sender, e) => { DialContact(info, num); };
            p.Controls.Add(label);
            label.Location = new Point(75, yPos);

            yPos += header.Height;
            height += header.Height;
        }

        // Finds the lowest bottom edge among panels already in p_Contacts so the new panel stacks
        // below them; with bottoms at 60 and 130 it is placed at y 130.
        yPos = 0;
        foreach (Control pa in p_Contacts.Controls) {
            int bottom = pa.Location.Y + pa.Height;
            if (bottom > yPos)
                yPos = bottom;
        }
        p.Location = new Point(0, yPos);
        p.Size = new Size(width, height);

        p_Contacts.Controls.Add(p);
        if (shouldClose)
            q.Close();
        return info;
    }

    void DialContact(ContactInfo info, string number)
    {
        try {
            // Opens the dial dialog modally; any exception is shown with the number that failed.
            VOIPDial d = new(mConnMgr, number, false, PrimaryKey.EOwner.eUnknown, null);
            d.ShowDialog(this);
        } catch (Exception e) {
            MessageBox.Show($"{AccountingLocalization.s_DialError} {number}.\r\n\r\n{e.Message}",
                            AccountingLocalization.s_Error);
        }
    }

    void SaveContactComments(ContactInfo info, TextBox inTextField)
    {
        try {
            // Skips the database write when the text is unchanged; the in-memory comments are
            // updated before the UPDATE runs.
            if (info.Comments != inTextField.Text) {
                info.Comments = inTextField.Text;
                string sql = "UPDATE contacts SET Comments=@Comments"
                           + " WHERE " + PrimaryKey.WhereClause;
                NonQuery q = new(mConnMgr, sql);
                info.Key.AddWhereParms(q);
                q.AddInputParameter("@Comments", info.Comments);
                q.Run();
                q.Close();
            }
        } catch (Exception e) {
            MessageBox.Show(AccountingLocalization.s_CommentsErr + "\r\n\r\n" + e.Message, AccountingLocalization.s_Error);
        }
    }

    void CreateEmail(ContactInfo info, LinkLabel ll)
    {
        try {
            // UseShellExecute lets the operating system hand the mailto URL to the default mail
            // handler.
            Process.Start(new ProcessStartInfo("mailto:" + ll.Text) { UseShellExecute = true });
        } catch (Exception e) {
            MessageBox.Show(AccountingLocalization.s_MailToErr + ": URL.\r\n\r\n" + e.Message, AccountingLocalization.s_Error);
        }
    }

    private void b_EmailContactGroup_Click(object sender, EventArgs e)
    {
        // Builds one mailto URL listing every email of every loaded contact, comma-separated, so
        // contacts A and B with one address each give "mailto:A,B".
        if (mContacts == null || mContacts.Count == 0)
            return;
        bool haveEmail = false;
        bool first = true;
        StringBuilder sb = new("mailto:");
        foreach (ContactInfo info in mContacts) {
            if (info.Emails != null && info.Emails.Count > 0) {
                foreach (string email in info.Emails) {
                    if (first)
                        first = false;
                    else
                        sb.Append(',');
                    sb.Append(email);
                    haveEmail = true;
                }
            }
        }
        // Nothing is launched when no contact has an email address.
        if (haveEmail) {
            try {
                Process.Start(new ProcessStartInfo(sb.ToString()) { UseShellExecute = true });
            } catch (Exception ea) {
                MessageBox.Show(AccountingLocalization.s_MailToErr + ": URL.\r\n\r\n" + ea.Message,
                                AccountingLocalization.s_Error);
            }
        }
    }

    void RemoveContact(ContactInfo info)
    {
        // The confirmation defaults to No, so pressing Enter does not remove the contact.
        if (MessageBox.Show(this, AccountingLocalization.s_RemoveContactConf, AccountingLocalization.s_RemoveContactTitle,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            return;
        // Deletes only the group membership row, found by MemKey; the contact record itself is not
        // deleted here.
        string sql = "DELETE FROM contactgroup_mems WHERE " + PrimaryKey.WhereClause;
        NonQuery q = new(mConnMgr, sql);
        info.MemKey.AddWhereParms(q);
        q.Run();
        q.Close();
        p_Contacts.Controls.Remove(info.Panel);
        // After the panel is removed, the remaining panels are reordered to close the gap.
        PanelHelper.ReorderControls(p_Contacts);
        mContacts.Remove(info);
        // If the removed contact was selected, selection moves to the first remaining contact, or
        // to none when the list is empty.
        if (info.Key == mSelectedContact?.Key)
            SelectContact(mContacts.Count == 0 ? null : mContacts[0]);
    }

    async Task EditContact(ContactInfo info)
    {
        // Cancelling the edit dialog leaves the panels as they are; otherwise every contact panel
        // is rebuilt for the selected contract so the edits show.
        EditContact c = new(mConnMgr, info.Key, null);
        if (c.ShowDialog(this) == DialogResult.Cancel)
            return;
        if (cb_Contracts.SelectedItem is PKListItem item && item.Key != null)
            await LoadContacts(PrimaryKey.EOwner.eContract, item.Key);
    }

    void SelectContact(ContactInfo? info)
    {
        // Selecting the contact that is already selected, compared by key, does nothing, which
        // also covers null to null.
        if (info?.Key == mSelectedContact?.Key)
            return;
        if (mSelectedContact != null)
            mSelectedContact.Panel.BackColor = Color.White;
        mSelectedContact = info;
        if (mSelectedContact != null) {
            // Active contacts are highlighted light blue and inactive ones dark gray, and the
            // notes control is pointed at the newly selected contact.
            mSelectedContact.Panel.BackColor = mSelectedContact.Active ?
                                               Color.LightBlue : Color.DarkGray;
            mContactNotes.LoadData(PrimaryKey.EOwner.eContact, mSelectedContact.Key);
        }
    }

    // [Load Status]-----------------------------------------------------------------------------
    async Task LoadCharges(bool inForceLoad = false, PrimaryKey? inClientKey = null, PrimaryKey? inContractKey = null)
    {
        // Unless forced, a load is skipped while mLoading is set.
        if (!inForceLoad && mLoading)
            return;
        FloatingMessageBox fb = new(AccountingLocalization.s_LoadingCharges, AccountingLocalization.s_LoadingChargesMsg);
        fb.Show(this);

        // Explicit keys win; otherwise the client and contract come from the selected combo box
        // items.
        PrimaryKey? clientKey = inClientKey;
        if (clientKey == null && cb_Clients.SelectedIndex >= 0)
            clientKey = ((PKListItem)cb_Clients.SelectedItem).Key;
        
        PrimaryKey? contractKey = inContractKey;
        if (contractKey == null && cb_Contracts.SelectedIndex >= 0)
            contractKey = ((PKListItem)cb_Contracts.SelectedItem).Key;

        // Charges can reference either a test series or a scheduled polygraph; the two RefOwner
        // parameters pick which join applies, so location and contract columns come from one
        // branch or the other. CLCount is the number of checklist items for the charge with status
        // 0.
        string sql =
             "SELECT charges.*," 
            +"invoice_items.Status, "
            +"invoices.PK_Index AS FK_Invoices,"
            +"invoices.Number,"
            +"invoices.InvoiceDate,"
            +"payments.Type,"
            +"payments.Amount,"
            +"DatePaid,"
            +"IsCopay,"
            +"payments.PK_Index AS FK_Payments,"
            +"sites.Name AS Location,"
            +"sites.PK_Index AS LocationKey,"
            +"poly_auths.FK_Contracts,"
            +"SchSites.Name AS SchLocation,"
            +"SchSites.PK_Index AS SchLocationKey,"
            +"SchPolyAuths.FK_Contracts AS SchFK_Contracts,"
            +"charges.FK_Clients,"
            +"users.FullName AS ExaminerName,"
            +"(SELECT COUNT(*) FROM checklist WHERE FK_Item=charges.PK_Index AND FO_Item=@ChargeOwner AND checklist.Status=@CLStatus) AS CLCount "
            +"FROM charges "
            +"LEFT JOIN invoice_items ON invoice_items.FK_Charges=charges.PK_Index "
            +"LEFT JOIN invoices ON invoice_items.FK_Invoices=invoices.PK_Index "
            +"LEFT JOIN payments ON payments.FK_Charges=charges.PK_Index "
            +"LEFT JOIN testseries ON charges.Reference=testseries.PK_Index and charges.RefOwner=@RefOwner "
            +"LEFT JOIN sites ON testseries.Location=sites.PK_Index "
            +"LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index "
            +"LEFT JOIN testexaminers ON testseries.FK_Examiner=testexaminers.PK_Index "
            +"LEFT JOIN users ON testexaminers.FK_Users=users.PK_Index "
            +"LEFT JOIN sch_polygraph ON charges.Reference=sch_polygraph.PK_Index and charges.RefOwner=@RefOwner1 "
            +"LEFT JOIN sites AS SchSites ON sch_polygraph.Location=SchSites.PK_Index "
            +"LEFT JOIN poly_auths AS SchPolyAuths ON sch_polygraph.FK_PolyAuths=SchPolyAuths.PK_Index "
            +"WHERE ";
        // With an invoice filter, the list shows uninvoiced charges in the date range plus every
        // charge already on that invoice, whatever its date.
        if (mFilterInvoice != null)
            sql += "((charges.OrderDate>=@StartDate AND charges.OrderDate<@EndDate AND invoices.PK_Index IS NULL) OR invoices.PK_Index=@InvoiceKey)";
        else
            sql += "(charges.OrderDate>=@StartDate AND charges.OrderDate<@EndDate)";

        // A contract filter matches charges whose test series or schedule belongs to the contract,
        // and also unreferenced charges of the selected client.
        if (contractKey != null)
            sql += " AND ((poly_auths.FK_Contracts=@FK_Contracts OR SchPolyAuths.FK_Contracts=@FK_Contracts)"
                +  " OR (charges.Reference IS NULL AND charges.FK_Clients=@FK_Clients))";
        else if (clientKey != null)
            sql += " AND charges.FK_Clients=@FK_Clients";

        Query q = new(mConnMgr, sql, "charges");
        q.AddInputParameter("@StartDate", mFilterDateStart);
        // Adding one day makes the end date inclusive: an end date of day D becomes OrderDate <
        // D+1, which covers all of day D.
        q.AddInputParameter("@EndDate", mFilterDateEnd.AddDays(1));
        q.AddInputParameter("@ChargeOwner", (int)PrimaryKey.EOwner.eCharge);
        q.AddInputParameter("@CLStatus", 0);
        q.AddInputParameter("@RefOwner", (int)PrimaryKey.EOwner.eTestSeries);
        q.AddInputParameter("@RefOwner1", (int)PrimaryKey.EOwner.eSchPolygraph);
        if (contractKey != null)
            q.AddInputParameter("@FK_Contracts", contractKey);
        // @FK_Clients is always supplied, even when null.
        q.AddInputParameter("@FK_Clients", clientKey);
        if (mFilterInvoice != null)
            q.AddInputParameter("@InvoiceKey", mFilterInvoice.Key);

        DataTable charges = await q.RunAsync();
        q.Close();

        // The previous selection is remembered so that the matching reloaded charge can be marked
        // selected again.
        Charge clast = mSelectedCharge;
        mCharges.Clear();
        foreach (DataRow row in charges.Rows) {
            Charge charge = new Charge(mConnMgr, row);
            mCharges.Add(charge);
            if (clast != null && clast.Key == charge.Key) {
                mSelectedCharge = clast;
                charge.Selected = true;
            }
        }

        CheckForDupCharges();
        UpdateChargeList();
        MapChargesToInvoices();
        fb.Close();
    }

    /// <summary>
    /// Compares every pair of charges, skipping voided ones and those with no reference. The
    /// earlier charge of a pair turns yellow, and the later one turns orange with a tooltip giving
    /// the earlier charge's date and comments. With three duplicates at 0, 1 and 2, charge 1 ends
    /// up yellow because it is the earlier one in the pair (1, 2).
    /// </summary>
    void CheckForDupCharges()
    {
        for (int i = 0; i < mCharges.Count; i++) {
            Charge charge = mCharges[i];
            if (charge.Voided || charge.ReferenceOwner == PrimaryKey.EOwner.eUnknown)
                continue;
            for (int j = i + 1; j < mCharges.Count; j++) {
                Charge c = mCharges[j];
                if (c.Voided || c.ReferenceOwner != charge.ReferenceOwner || c.ReferenceKey != charge.ReferenceKey)
                    continue;
                charge.BackColor = Color.Yellow;
                c.BackColor = Color.Orange;
                c.ToolTipText = charge.ChargeDate.ToShortDateString() + ": " + charge.Comments;
            }
        }
    }

    async Task LoadInvoices()
    {
        // Collects the invoice indexes of all loaded charges into a comma list so that their
        // invoices load even when already paid.
        mInvoices = new List<Invoice>();
        StringBuilder charges = new StringBuilder();
        bool first = true;
        if (mCharges != null) {
            foreach (Charge charge in mCharges) {
                if (charge.InvoiceKey != null) {
                    if (first)
                        first = false;
                    else
                        charges.Append(',');
                    charges.Append(charge.InvoiceKey.Index);
                }
            }
        }
        // Loads every invoice whose status is below Paid, plus any invoice referenced by a loaded
        // charge, sorted by client name.
        string sql = "SELECT invoices.*, clients.Name AS ClientName, contracts.Name AS ContractName, clients.FK_Divisions "
                   + "FROM invoices "
                   + "INNER JOIN clients ON clients.PK_Index=invoices.FK_Clients "
                   + "INNER JOIN contracts ON contracts.PK_Index=invoices.FK_Contracts "
                   + "WHERE invoices.Status<@Status";
        if (!first)
            sql += $" OR invoices.PK_Index IN ({charges})";
        sql += " ORDER BY clients.Name";

        Query q = new(mConnMgr, sql, "charges");
        q.AddInputParameter("@Status", (int)Invoice.EStatus.Paid);
        DataTable invoices = await q.RunAsync();
        q.Close();

        foreach (DataRow row in invoices.Rows) {
            Invoice invoice = new Invoice(mConnMgr, row);
            mInvoices.Add(invoice);
            // mInvoiceModDate keeps the newest PK_Modified seen; DoUpdateInvoices only fetches
            // rows changed after it.
            DateTime modDate = (DateTime)row["PK_Modified"];
            if (modDate > mInvoiceModDate)
                mInvoiceModDate = modDate;
        }
    }

    /// <summary>
    /// Background polling loop: each pass waits 10 seconds, and a refresh runs on every seventh
    /// wake-up (count 0 to 5 continue, 6 refreshes and resets), so roughly every 70 seconds until
    /// cancelled.
    /// </summary>
    void UpdateInvoices()
    {
        int invoiceCount = 0;
        while (!mInvoiceThread.Cancel) {
            mInvoiceThread.Wait(10000);
            if (invoiceCount++ < 6)
                continue;
            invoiceCount = 0;
            // Cancellation is rechecked after the wait so that no refresh starts once a cancel has
            // been requested.
            if (mInvoiceThread.Cancel)
                return;
            DoUpdateInvoices();
        }
        mInvoiceThread = null;
    }

    void DoUpdateInvoices()
    {
        StringBuilder invoices = new StringBuilder();
        bool first = true;
        foreach (Invoice invoice in mInvoices) {
            if (invoice.Key == null)
                continue;
            if (first)
                first = false;
            else
                invoices.Append(',');
            invoices.Append(invoice.Key.Index);
        }

        // With no keyed invoices, the IN clause is dropped and only unpaid invoices changed since
        // the high-water mark are fetched.
        string inClause = first ? "" : $"invoices.PK_Index IN ({invoices}) OR ";
        string sql = "SELECT invoices.*, clients.Name AS ClientName, contracts.Name AS ContractName, clients.FK_Divisions FROM invoices"
                   + " INNER JOIN clients ON clients.PK_Index=invoices.FK_Clients"
                   + " INNER JOIN contracts ON contracts.PK_Index=invoices.FK_Contracts"
                   + $" WHERE invoices.PK_Modified>@PK_Modified AND ({inClause}(invoices.Status<@Status))";

        Query q = new(mConnMgr, sql, "invoices");
        q.AddInputParameter("@PK_Modified", mInvoiceModDate);
        q.AddInputParameter("@Status", (int)Invoice.EStatus.Paid);
        DataTable invoices1 = q.Run();
        q.Close();

        // Each changed row either updates the cached invoice with the same key or, if none
        // matches, is added as a new invoice.
        foreach (DataRow row in invoices1.Rows) {
            long key = (long)row["PK_Index"];
            var modDate = (DateTime)row["PK_Modified"];
            if (modDate > mInvoiceModDate)
                mInvoiceModDate = modDate;
            bool found = false;
            foreach (Invoice invoice in mInvoices) {
                if (invoice.Key == key) {
                    found = true;
                    string? number = row["Number"] as string;
                    // A changed invoice number is pushed down to the charges on its line items.
                    bool updateCharges = invoice.Number != number;
                    invoice.Status = (Invoice.EStatus)(int)row["Status"];
                    invoice.Number = number;
                    invoice.InvoiceDate = (DateTime)row["InvoiceDate"];
                    invoice.SetText();
                    if (updateCharges && invoice.LineItems != null)
                        UpdateChargesDetails(invoice);
                    // The invoice tab is refreshed when the changed invoice is the selected one.
                    if (SelectedInvoice != null && SelectedInvoice.Key == key)
                        UpdateInvoiceTab();
                    break;
                }
            }
            if (!found) {
                Invoice invoice = new Invoice(mConnMgr, row);
                AddInvoice(invoice);
            }
        }
    }

    void AddInvoice(Invoice invoice)
    {
        mInvoices.Add(invoice);
    }

    /// <summary>
    /// Called from the polling thread, so it re-invokes itself on the UI thread before touching the
    /// charges.
    /// </summary>
    void UpdateChargesDetails(Invoice invoice)
    {
        if (InvokeRequired) {
            UpdateChargesDetailsDelegate d = new(UpdateChargesDetails);
            Invoke(d, invoice);
            return;
        }
        string number = invoice.Number;
        // Every line item's charge receives the new invoice number and redraws its list item.
        foreach (LineItem li in invoice.LineItems) {
            li.Charge.InvoiceNum = number;
            li.Charge.UpdateItems();
        }
    }

    /// <summary>
    /// Binds charges to cached invoices by InvoiceKey; charges that already have an Invoice are
    /// skipped, and either list being null makes this a no-op.
    /// </summary>
    void MapChargesToInvoices()
    {
        if (mInvoices == null || mCharges == null)
            return;
        foreach (Invoice invoice in mInvoices) {
            if (invoice.Key == null)
                continue;
            foreach (Charge charge in mCharges) {
                if (charge.InvoiceKey == null || charge.Invoice != null)
                    continue;
                if (charge.InvoiceKey == invoice.Key) {
                    invoice.Load(mConnMgr, charge);
                    charge.UpdateItems();
                }
            }
        }
    }

    // [Event Handlers]--------------------------------------------------------------------------
    async void b_DateRange_Click(object sender, EventArgs e)
    {
        // Starts the date range dialog from the current filter dates; cancelling leaves the range
        // unchanged.
        GetTwoDates gd = new(AccountingLocalization.s_SelDateRange,
                             AccountingLocalization.s_StartDate,
                             mFilterDateStart,
                             AccountingLocalization.s_EndDate,
                             mFilterDateEnd,
                             "");
        if (gd.ShowDialog(this) == DialogResult.Cancel)
            return;
        await SetDateRange(gd.Date1, gd.Date2);
    }

    async void lv_Charges_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // No selected row means the charge selection is cleared.
        Charge? charge = lv_Charges.SelectedItems.Count == 0 ? null : lv_Charges.SelectedItems[0] as Charge;
        await SelectCharge(charge);
    }

    /// <summary>
    /// Disables the charge actions and blanks the detail labels and document list for the
    /// no-selection state.
    /// </summary>
    void ClearChargeTab()
    {
        b_AddNote.Enabled = false;
        b_ClearNoteText.Enabled = false;
        b_EditCharge.Enabled = false;
        b_EditPayment.Enabled = false;
        b_EmailContacts.Enabled = false;
        b_EmailExaminer.Enabled = false;
        b_NotePad.Enabled = false;
        t_Note.Enabled = false;
        l_Title.Text = "";
        l_ChargeType.Text = "";
        l_ChargeDate.Text = "";
        l_Title.Text = "";
        l_Comments.Text = "";
        l_Detail.Text = "";
        l_InvoiceNum.Text = "";
        l_ChargeAmt.Text = "";
        lv_Docs.Items.Clear();
        SanityCheckUI();
    }

    async Task SelectCharge(Charge? charge)
    {
        // Reselecting the same charge object does nothing, which avoids reloading the tab.
        if (charge == mSelectedCharge)
            return;

        mSelectedCharge = charge;
        await UpdateChargeTab();
    }

    async Task UpdateChargeTab()
    {
        if (mSelectedCharge == null) {
            ClearChargeTab();
            return;
        }
        Charge charge = mSelectedCharge;
        // The checklist owner change is started first and only awaited after the labels and
        // documents are filled, so the two overlap.
        Task t = mChecklist.ChecklistMgr.ChangeOwner(PrimaryKey.EOwner.eCharge, charge.Key, charge.Comments + " on " + charge.ChargeDate.ToShortDateString());

        l_Title.Text = charge.Comments;
        l_ChargeType.Text = Badges.Charge(charge.ChargeType);
        l_ChargeDate.Text = charge.ChargeDate.ToShortDateString();
        l_Comments.Text = charge.Comments2;
        l_Detail.Text = charge.Detail;


        l_InvoiceNum.Text = charge.Invoice?.Number;
        // A null amount shows as empty; otherwise it uses currency format with two decimals.
        l_ChargeAmt.Text = charge.Amount == null ? "" : charge.Amount.Value.ToString("C2");


        b_AddNote.Enabled = true;
        b_ClearNoteText.Enabled = true;
        b_EditCharge.Enabled = true;
        b_EditPayment.Enabled = true;
        b_EmailContacts.Enabled = true;
        b_EmailExaminer.Enabled = true;
        b_NotePad.Enabled = true;
        t_Note.Enabled = true;
        
        LoadDocs(charge);
        await t;

        // Outside invoice-filter mode, selecting an invoiced charge also selects its invoice.
        if (mFilterInvoice == null && charge.Invoice != null)
            SelectInvoice(charge.Invoice);
    }

    void LoadDocs(Charge lvi)
    {
        lv_Docs.Items.Clear();
        // Lists documents attached to the charge's referenced item; a null table adds none.
        DataTable dt = DocIndex.GetFringeDetails(mConnMgr, lvi.ReferenceOwner, lvi.ReferenceKey);
        if (dt != null) {
            foreach (DataRow row in dt.Rows) {
                DocItem item = new DocItem(row, new PrimaryKey(row, "DocKey", PrimaryKey.EOwner.eUnknown));
                lv_Docs.Items.Add(item);
            }
        }

        // Charges of type eTest_Min also get a detail report entry tied to the reference key.
        if (lvi.ChargeType == Badges.EChargeType.eTest_Min) {
            DocItem item = new DocItem(lvi.ReferenceKey, AccountingLocalization.s_DetailReport, ChargeOption.EChargeOptionType.DetailReport);
            lv_Docs.Items.Add(item);
        }
    }

    void UpdateInvoiceTab()
    {
        // May run from the polling thread, so it marshals onto the tab's UI thread first.
        if (tp_Invoice.InvokeRequired) {
            UpdateInvoiceTabDelegate d = new(UpdateInvoiceTab);
            tp_Invoice.Invoke(d);
            return;
        }
        // The tab title shows the current invoice's number and status, or a no-selection text.
        if (mCurrentInvoice != null)
            tp_Invoice.Text = $"{AccountingLocalization.s_Invoice} {mCurrentInvoice.Number} [{mCurrentInvoice.Status}]";
        else
            tp_Invoice.Text = AccountingLocalization.s_NoSelInvoice;
        SanityCheckUI();
    }
}
