/*
 * Drives the invoicing and charge-editing windows against the shared test database and then checks
 * the rows they write. Each test makes its own client with a unique name, plus a random prefix
 * where the invoice number matters. It inserts charges through NewCharge and builds invoices with
 * CreateInvoiceOf, which presses Save on the real CreateInvoice dialog. WithManager seeds the
 * contract and last-client setting the Invoice Mgr reads, opens the manager through its async
 * ShowWindow, runs a body on it and closes it. Modal dialogs and message boxes are answered
 * through PayrollData's Answering helpers, which must wrap the action that shows them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.Accounting;
using Xunit;

namespace HQ.Tests.Payroll
{
    /// <summary>
    /// Invoicing (Invoice Mgr) and charges (Utilities › Accounting › Edit Charges): J113 create an
    /// invoice from a client's charges, J114 move it through its states with its log, J115 record
    /// its payments, J117 add, edit and void charges.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class InvoiceJobTests
    {
        /// <summary>
        /// The collection's shared database fixture, given to this class by xUnit; every test opens
        /// its admin session from it.
        /// </summary>
        private readonly TestDatabase mDb;

        public InvoiceJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Inserts an unpaid miscellaneous charge dated today in the session's division. inReason
        /// goes to Comments, the text the dialog helpers match checkboxes on, so the reasons within
        /// one test should differ.
        /// </summary>
        private static PrimaryKey NewCharge(ConnMgr inConnMgr, PrimaryKey inClient, string inReason, decimal inAmount)
        {
            return PayrollData.Insert(inConnMgr, "charges", "OrderDate", DateTime.Today, "ChargeType", (int)Badges.EChargeType.eMisc,
                "Paid", false, "Options", 0, "Comments", inReason, "Comments2", "", "FK_Clients", inClient, "RefOwner", 0,
                "ChargeAmount", inAmount, "FK_Divisions", inConnMgr.GetDivision());
        }

        /// <summary>
        /// The client's invoice from CreateInvoice (Invoice Mgr › Create Invoice) with the charges
        /// whose reasons are in inChecked left checked; the client's own plan is offered first.
        /// </summary>
        private static Invoice CreateInvoiceOf(ConnMgr inConnMgr, PrimaryKey inClient, List<PrimaryKey> inCharges, params string[] inChecked)
        {
            // The dialog takes loaded Charge objects, not keys.
            List<Charge> charges = inCharges.Select(k => Charge.Load(inConnMgr, k)).ToList();
            using (CreateInvoice dlg = new CreateInvoice(inConnMgr, charges, inClient, null))
            {
                // Show rather than ShowDialog, so the test keeps control and can set the checks
                // and press Save itself without a modal loop.
                dlg.Show();
                // The list's items are the Charge objects themselves. Each is checked exactly when
                // its Comments is among inChecked, so passing no reasons leaves every charge
                // unchecked.
                foreach (Charge c in PayrollData.Find<ListView>(dlg, "lv_Charges").Items)
                    c.Checked = inChecked.Contains(c.Comments);
                PayrollData.Find<Button>(dlg, "b_Save").PerformClick();
                // Save must have accepted the dialog; otherwise the test stops here instead of
                // going on with dlg.Invoice.
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                return dlg.Invoice;
            }
        }

        [Fact]
        public void J113_CreateInvoice_PutsTheCheckedChargesOnANumberedInvoiceOfTheClientsPlan()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // Four upper-case hex characters from a new GUID, so this client's invoice number
            // differs from other tests' clients invoiced in the same month.
            string prefix = Guid.NewGuid().ToString("N").Substring(0, 4).ToUpper();
            PrimaryKey client = PayrollData.NewClient(connMgr, PayrollData.Unique("Invoiced"), prefix);
            // A plan scoped to this client through ScopeOwner eClient and its key; the invoice is
            // expected to pick it up.
            PrimaryKey plan = PayrollData.Insert(connMgr, "invoice_plans", "Name", "Monthly", "Active", true, "Options", 1,
                "ScopeOwner", (int)PrimaryKey.EOwner.eClient, "ScopeOwnerKey", client);
            PrimaryKey exam = NewCharge(connMgr, client, "Exam", 150.00m);
            PrimaryKey retest = NewCharge(connMgr, client, "Retest", 75.00m);

            // Only Exam is checked, so Retest must stay off the invoice.
            Invoice invoice = CreateInvoiceOf(connMgr, client, new List<PrimaryKey> { exam, retest }, "Exam");

            DataRow row = PayrollData.Row(connMgr, "invoices", invoice.Key);
            // The number is two-digit month, two-digit year, a dash and the client prefix. For
            // example, month 3, a year ending in 25 and prefix AB12 give 0325-AB12.
            Assert.Equal($"{DateTime.Today.Month:D2}{DateTime.Today.Year % 100:D2}-{prefix}", row["Number"] as string);
            Assert.Equal(plan, new PrimaryKey(row, "FK_InvoicePlan"));
            Assert.Equal(client, new PrimaryKey(row, "FK_Clients"));
            Assert.Equal((int)Invoice.EStatus.Open, (int)row["Status"]);
            // Exactly one item, for the checked charge only.
            DataRow item = Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM invoice_items WHERE FK_Invoices=@I", "@I", invoice.Key));
            Assert.Equal(exam, new PrimaryKey(item, "FK_Charges"));
            // Creating the invoice writes a single log entry, Created.
            Assert.Equal("Created", Assert.Single(Invoice.GetLog(connMgr, invoice.Key)).Status);

            // A second invoice of the client in the same month takes the next free number.
            PrimaryKey later = NewCharge(connMgr, client, "Later", 20.00m);
            // Same client, same month, so the base number is already taken.
            Invoice second = CreateInvoiceOf(connMgr, client, new List<PrimaryKey> { later }, "Later");
            // The clash is resolved by appending "-1" to the first invoice's number.
            Assert.Equal(invoice.Number + "-1", second.Number);
        }

        [Fact]
        public void J114_InvoiceStates_AreLoggedAndVoidingReleasesTheCharges()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey client = PayrollData.NewClient(connMgr, PayrollData.Unique("States"));
            PrimaryKey exam = NewCharge(connMgr, client, "Exam", 150.00m);
            Invoice invoice = CreateInvoiceOf(connMgr, client, new List<PrimaryKey> { exam }, "Exam");

            // Ready, then Sent, through the static calls that take the key; the in-memory invoice
            // is not updated by them.
            Invoice.MarkReady(connMgr, invoice.Key);
            Invoice.MarkSent(connMgr, invoice.Key);
            Assert.Equal(Invoice.EStatus.Sent, Invoice.CurrentStatus(connMgr, invoice.Key));

            // The loaded instance still holds its creation status, so it is set to Sent before the
            // instance method MarkVoid runs on it.
            invoice.Status = Invoice.EStatus.Sent;
            // MarkVoid is non-public and takes no arguments, hence reflection with null. An
            // exception inside it arrives wrapped in a TargetInvocationException.
            typeof(Invoice).GetMethod("MarkVoid", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(invoice, null);

            Assert.Equal(Invoice.EStatus.Voided, Invoice.CurrentStatus(connMgr, invoice.Key));
            // Voiding removes the invoice's items, which leaves its charges free for another
            // invoice.
            Assert.Empty(PayrollData.Rows(connMgr, "SELECT * FROM invoice_items WHERE FK_Invoices=@I", "@I", invoice.Key));
            // The log keeps Created, Ready and Sent in that order; voiding adds no log entry.
            Assert.Equal(new[] { "Created", "Ready", "Sent" }, Invoice.GetLog(connMgr, invoice.Key).Select(l => l.Status).ToArray());
            // The event server hears of each step.
            Assert.Equal(3, PayrollData.Rows(connMgr, "SELECT * FROM actions_events WHERE OwnerKey=@I AND Event IN (@R, @S, @V)",
                "@I", invoice.Key, "@R", (int)EInvoiceEvents.eInvoiceReady, "@S", (int)EInvoiceEvents.eInvoiceSent, "@V", (int)EInvoiceEvents.eInvoiceVoided).Length);
        }

        [Fact]
        public void J115_MarkInvoicePaid_PaysTheCheckedCharges_AllPaidMakesTheInvoicePaid()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey client = PayrollData.NewClient(connMgr, PayrollData.Unique("Payer"));
            PrimaryKey exam = NewCharge(connMgr, client, "Exam", 150.00m);
            PrimaryKey retest = NewCharge(connMgr, client, "Retest", 75.00m);
            // Both charges go on the invoice.
            Invoice invoice = CreateInvoiceOf(connMgr, client, new List<PrimaryKey> { exam, retest }, "Exam", "Retest");

            using (MarkInvoicePaid dlg = new MarkInvoicePaid(connMgr, invoice))
            {
                dlg.Show();
                foreach (Charge c in PayrollData.Find<ListView>(dlg, "lv_Charges").Items)
                    c.Checked = c.Comments == "Exam";
                PayrollData.Find<Button>(dlg, "b_Save").PerformClick();
            }
            // The payment carries the charge's full amount, the invoice payment type and the
            // invoice number in CheckNo.
            DataRow payment = Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM payments WHERE FK_Charges=@C", "@C", exam));
            Assert.Equal(150.00m, (decimal)payment["Amount"]);
            Assert.Equal((long)PaymentInfo.EPaymentType.eInvoice, (long)payment["Type"]);
            Assert.Equal(invoice.Number, payment["CheckNo"] as string);
            // Convert.ToInt32 accepts the Paid column whether it comes back as a bool or an
            // integer type.
            Assert.Equal(1, Convert.ToInt32(PayrollData.Row(connMgr, "charges", exam)["Paid"]));
            // One of two charges paid gives PartialPayment.
            Assert.Equal(Invoice.EStatus.PartialPayment, Invoice.CurrentStatus(connMgr, invoice.Key));

            using (MarkInvoicePaid dlg = new MarkInvoicePaid(connMgr, invoice))
            {
                dlg.Show();
                // Saving without touching the checks pays Retest, the charge still unpaid.
                PayrollData.Find<Button>(dlg, "b_Save").PerformClick();
            }
            Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM payments WHERE FK_Charges=@C", "@C", retest));
            // Exam still has only its first payment, so an already paid charge is not paid twice.
            Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM payments WHERE FK_Charges=@C", "@C", exam));
            // With every charge paid, the invoice becomes Paid.
            Assert.Equal(Invoice.EStatus.Paid, Invoice.CurrentStatus(connMgr, invoice.Key));
        }

        [Fact]
        public void J117_EditCharges_AddEditAndVoidACharge()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string clientName = PayrollData.Unique("Charged");
            PrimaryKey client = PayrollData.NewClient(connMgr, clientName);

            using (EditCharges list = new EditCharges(connMgr))
            {
                list.Show();
                // Toolbar buttons are ToolStripItems rather than controls, so they are reached
                // through the bar's Items by name.
                ToolStrip bar = PayrollData.Field<ToolStrip>(list, "toolStrip1");
                // The answer runs from the helper's timer while b_AddCharge holds the NewCharge
                // dialog open. Inside it, a nested Answering handles the client picker that
                // b_Client opens, and the outer answer then fills in the rest and saves.
                PayrollData.Answering<NewCharge>(add =>
                {
                    ComboBox types = PayrollData.Find<ComboBox>(add, "cb_ChargeType");
                    // Picks the miscellaneous type from the combo's typed items.
                    types.SelectedItem = types.Items.Cast<PKListItem<Badges.EChargeType>>().First(i => i.Data == Badges.EChargeType.eMisc);
                    PayrollData.Answering<PKListDialog>(pick =>
                    {
                        ListView clients = PayrollData.Find<ListView>(pick, "lv_Items");
                        // Selects the test's client in the picker, then confirms with OK.
                        clients.Items.Cast<PKListItem>().First(i => i.Key == client).Selected = true;
                        PayrollData.Find<Button>(pick, "b_OK").PerformClick();
                    }, () => PayrollData.Find<Button>(add, "b_Client").PerformClick());
                    PayrollData.Find<TextBox>(add, "t_Reason").Text = "Records request";
                    PayrollData.Find<TextBox>(add, "t_Comments").Text = "two copies";
                    PayrollData.Find<Button>(add, "b_Save").PerformClick();
                }, () => bar.Items["b_AddCharge"].PerformClick());

                // The client is new, so its only charge is the one just added.
                DataRow added = Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM charges WHERE FK_Clients=@C", "@C", client));
                // The Reason box is stored in Comments and the Comments box in Comments2.
                Assert.Equal("Records request", added["Comments"] as string);
                Assert.Equal("two copies", added["Comments2"] as string);
                PrimaryKey charge = new PrimaryKey(added);
                ListView lv = PayrollData.Find<ListView>(list, "lv_Charges");
                ListViewItem row = lv.Items.Cast<PKListItem>().Single(i => i.Key == charge);
                // The list's first column shows the client's name.
                Assert.Equal(clientName, row.SubItems[0].Text);

                // Edit acts on the selected row.
                row.Selected = true;
                PayrollData.Answering<EditCharge>(edit =>
                {
                    PayrollData.Find<TextBox>(edit, "t_Amount").Text = "35.50";
                    PayrollData.Find<CheckBox>(edit, "c_Unbillable").Checked = true;
                    PayrollData.Find<Button>(edit, "b_Save").PerformClick();
                }, () => bar.Items["tb_EditCharge"].PerformClick());
                DataRow edited = PayrollData.Row(connMgr, "charges", charge);
                Assert.Equal(35.50m, (decimal)edited["ChargeAmount"]);
                // Options equals eUnbillable exactly, so no other option bit was set by the edit.
                Assert.Equal((int)Charge.EOptions.eUnbillable, (int)edited["Options"]);
                // Fields not touched by the edit keep their values.
                Assert.Equal("Records request", edited["Comments"] as string);

                // The row is looked up again in case the list was rebuilt after the edit, which
                // would leave the earlier item out of it.
                row = lv.Items.Cast<PKListItem>().Single(i => i.Key == charge);
                row.Selected = true;
                // Delete asks for confirmation; answering Yes lets it go ahead.
                PayrollData.AnsweringMessageBox(DialogResult.Yes, () => bar.Items["tb_Delete"].PerformClick());
                // The charge row stays in the table, marked Voided, and it disappears from the
                // list.
                Assert.Equal(1, Convert.ToInt32(PayrollData.Row(connMgr, "charges", charge)["Voided"]));
                Assert.DoesNotContain(lv.Items.Cast<PKListItem>(), i => i.Key == charge);
            }
        }

        /// <summary>
        /// Opens the Invoice Mgr as its toolbar button does (ShowWindow), on inClient (the client
        /// it last showed), lets inBody act on it and closes it.
        /// </summary>
        private static void WithManager(ConnMgr inConnMgr, PrimaryKey inClient, Action<InvoiceMgr> inBody)
        {
            // The manager lists clients with a contract that is not completed.
            PayrollData.Insert(inConnMgr, "contracts", "FK_Clients", inClient, "Name", "Billing", "Status", 0);
            // The manager opens on the client whose index is stored under this setting.
            inConnMgr.SaveLocalSetting("INVMGR_LASTCLIENT", inClient.Index.ToString());
            Polygraph.PolygraphData.InLoop(() =>
            {
                // ShowWindow returns a task, so the window is pumped for until the task completes,
                // with 60 as the limit passed to PumpUntil.
                System.Threading.Tasks.Task<InvoiceMgr> open = InvoiceMgr.ShowWindow(inConnMgr);
                Assert.True(Polygraph.PolygraphData.PumpUntil(() => open.IsCompleted, 60));
                // The task has completed by now, so Result does not block.
                InvoiceMgr window = open.Result;
                try
                {
                    inBody(window);
                }
                finally
                {
                    // Closed even when the body throws, so no manager window is left open for
                    // later tests.
                    window.Close();
                }
            });
        }

        [Fact]
        public void J112_InvoiceMgr_ListsTheClientWithOpenChargesAndItsCharges()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // Prefix MG; this test does not check invoice numbers.
            PrimaryKey client = PayrollData.NewClient(connMgr, PayrollData.Unique("Managed"), "MG");
            PrimaryKey charge = NewCharge(connMgr, client, "Fingerprints", 30.00m);

            WithManager(connMgr, client, window =>
            {
                ToolStripComboBox clients = PayrollData.Field<ToolStripComboBox>(window, "cb_Clients");
                // The client combo starts on the client saved in INVMGR_LASTCLIENT.
                Assert.Equal(client, ((PKListItem)clients.SelectedItem).Key);
                // The charge list holds Charge objects, and this client's open charge is among
                // them.
                Assert.Contains(PayrollData.Field<ListView>(window, "lv_Charges").Items.Cast<Charge>(), c => c.Key == charge);
            });
        }

        [Fact]
        public void J116_ExportInvoice_WritesItsBillableCharges()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string prefix = Guid.NewGuid().ToString("N").Substring(0, 4).ToUpper();
            PrimaryKey client = PayrollData.NewClient(connMgr, PayrollData.Unique("Exported"), prefix);
            PrimaryKey exam = NewCharge(connMgr, client, "Exam", 150.00m);
            Invoice invoice = CreateInvoiceOf(connMgr, client, new List<PrimaryKey> { exam }, "Exam");
            // A unique temp path with its spaces replaced, so parallel runs don't share a file.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), PayrollData.Unique("invoice").Replace(' ', '_') + ".csv");

            WithManager(connMgr, client, window =>
            {
                // Makes the invoice the manager's current one by calling its private
                // SelectInvoice, as picking it in the window would.
                typeof(InvoiceMgr).GetMethod("SelectInvoice", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(window, new object[] { invoice });
                ToolStripItem export = PayrollData.Field<ToolStripButton>(window, "b_ExportInvoice");
                // The export shows a save dialog, which is answered with the temp path.
                PayrollData.AnsweringFileDialog<SaveFileDialog>(file, () => export.PerformClick());
            });

            // The file is read and deleted before the asserts, so a failed assert leaves no file
            // behind.
            string[] lines = System.IO.File.ReadAllLines(file);
            System.IO.File.Delete(file);
            // A single line with no header row, for the invoice's one billable charge.
            string line = Assert.Single(lines);
            Assert.Contains("Exam", line);
            // The line carries the charge type's label as Badges.Charge gives it.
            Assert.Contains(Badges.Charge(Badges.EChargeType.eMisc), line);
        }
    }
}
