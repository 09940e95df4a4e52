/*
 * Checks the payroll and invoice rules against the shared test database. Examiner and Exam build
 * single-row DataTables in memory, so the exam-line test needs no database. The floor and reserve
 * test writes an employee, payroll, link row and line items, then loads them through
 * PREmployee.LoadEmployee. The invoice test reaches Invoice's non-public MarkSent and MarkOpen by
 * reflection. The plan test drives the InvoicePlan dialog through its named controls and reads
 * back the rows it saved. xUnit's collection attribute keeps these tests from running in parallel
 * with others in the same collection.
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
    /// The rules the payroll and invoice jobs rest on: what an exam line is worth and pays, the
    /// weekly floor and reserve of a person's pay, which invoice state moves are refused, and an
    /// invoice plan as CreateInvoice's Add/Edit Plan keep it.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class PayrollRuleTests
    {
        /// <summary>
        /// The collection fixture xUnit hands to every test instance; each database test opens its
        /// ConnMgr from it with AdminSession.
        /// </summary>
        private readonly TestDatabase mDb;

        /// <summary>
        /// xUnit builds a new instance for each test and injects the fixture shared by the
        /// collection.
        /// </summary>
        public PayrollRuleTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Builds an in-memory PREmployee from one row whose columns and values line up by
        /// position. The parameters come in rate, floor, reserve order, but the row takes them as
        /// reserve, floor, rate. Keys are fixed at 1, 2 and 3, status and TotalPay at zero, and the
        /// salary fields at 20 and zero.
        /// </summary>
        private static PREmployee Examiner(decimal inExamRate, decimal inFloor, decimal inReserve)
        {
            DataTable t = new DataTable();
            foreach (string c in new[] { "PRUserKey", "PK_Index", "FK_Employees" })
                t.Columns.Add(c, typeof(long));
            t.Columns.Add("TotalPay", typeof(decimal));
            t.Columns.Add("Status", typeof(int));
            t.Columns.Add("FirstName", typeof(string));
            t.Columns.Add("LastName", typeof(string));
            t.Columns.Add("FullName", typeof(string));
            t.Columns.Add("SalaryRate", typeof(float));
            t.Columns.Add("SalaryType", typeof(byte));
            t.Columns.Add("Salary", typeof(byte));
            // Rows.Add below fills columns by position, so this reserve, floor, rate order must
            // match the order of the casts passed there.
            foreach (string c in new[] { "ExamReserve", "ExamFloor", "ExamRate" })
                t.Columns.Add(c, typeof(float));
            t.Columns.Add("ExamHold", typeof(short));
            // The decimals are cast to float because those three columns are typed float, and
            // Rows.Add needs values of the column's type.
            return new PREmployee(t.Rows.Add(1L, 2L, 3L, 0m, 0, "Pat", "Examiner", "Pat Examiner", 20f, (byte)0, (byte)0,
                (float)inReserve, (float)inFloor, (float)inExamRate, (short)0));
        }

        /// <summary>
        /// Builds one in-memory exam row for PRLineItem_Polygraph. A null amount or payer becomes
        /// DBNull, so the line item sees a missing value rather than zero. The copay flag is stored
        /// as byte 1 or 0, and FK_Payments is left null.
        /// </summary>
        private static DataRow Exam(int inPaymentType, decimal? inCharge, decimal? inPaid, decimal? inFee, bool inCopay, byte? inPaymentBy)
        {
            DataTable t = new DataTable();
            t.Columns.Add("PK_Index", typeof(long));
            t.Columns.Add("TestDate", typeof(DateTime));
            t.Columns.Add("TestTypeName", typeof(string));
            t.Columns.Add("LastName", typeof(string));
            t.Columns.Add("FirstName", typeof(string));
            t.Columns.Add("TestType", typeof(long));
            t.Columns.Add("PaymentType", typeof(long));
            t.Columns.Add("IsCopay", typeof(byte));
            t.Columns.Add("ChargeAmount", typeof(decimal));
            t.Columns.Add("PaymentAmount", typeof(decimal));
            t.Columns.Add("FeePaid", typeof(decimal));
            t.Columns.Add("PaymentBy", typeof(byte));
            t.Columns.Add("FK_Payments", typeof(long));
            // Boxing a null decimal? or byte? gives null, and ?? then puts DBNull.Value into that
            // column.
            return t.Rows.Add(10L, DateTime.Today, "Pre-employment", "Doe", "Jan", 1L, (long)inPaymentType, (byte)(inCopay ? 1 : 0),
                (object)inCharge ?? DBNull.Value, (object)inPaid ?? DBNull.Value, (object)inFee ?? DBNull.Value, (object)inPaymentBy ?? DBNull.Value, DBNull.Value);
        }

        /// <summary>
        /// Each case builds a new line item from the same examiner at a 40% share. The 0.03
        /// argument is the card rate that the card case takes back out.
        /// </summary>
        [Fact]
        public void ExamLine_ValueIsWhatWasBilledOrPaid_PayIsTheExaminersShare()
        {
            // Rate 0.40 with no floor or reserve, so Pay is simply 0.40 times Value.
            PREmployee emp = Examiner(0.40m, 0m, 0m);
            App.Logger log = new App.NullLogger();

            // Billed to the client: the charge.
            PRLineItem billed = new PRLineItem_Polygraph(null, emp, Exam(0, 250.00m, null, null, false, 0), 0.03m, log);
            // Payment type 0 with a 250.00 charge and nothing paid: Value is the charge, and Pay
            // is 250.00 × 0.40 = 100.00.
            Assert.Equal(250.00m, billed.Value);
            Assert.Equal(100.00m, billed.Pay);

            // A client copay adds what the examinee paid.
            PRLineItem copay = new PRLineItem_Polygraph(null, emp, Exam(1, 200.00m, 50.00m, null, true, 0), 0.03m, log);
            // Payment type 1 with the copay flag set: Value is the 200.00 charge plus the 50.00
            // paid, which is 250.00.
            Assert.Equal(250.00m, copay.Value);

            // Paid by the examinee by card with no fee recorded: the card rate comes back out.
            PRLineItem card = new PRLineItem_Polygraph(null, emp, Exam((int)PaymentInfo.EPaymentType.eCreditCard, null, 103.00m, null, false, 1), 0.03m, log);
            // With no fee recorded, 103.00 paid by card gives 103.00 / 1.03 = 100.00. Value is
            // nullable, and it is rounded to two places because the decimal quotient need not come
            // out exact.
            Assert.Equal(100.00m, Math.Round(card.Value.Value, 2));
            // A recorded fee is taken off instead.
            PRLineItem fee = new PRLineItem_Polygraph(null, emp, Exam((int)PaymentInfo.EPaymentType.eCreditCard, null, 103.00m, 5.00m, false, 1), 0.03m, log);
            // When a 5.00 fee is recorded, it is taken off instead of the card rate: 103.00 − 5.00
            // = 98.00.
            Assert.Equal(98.00m, fee.Value);
        }

        /// <summary>
        /// Runs against real rows, because LoadEmployee reads the line items and the employee's
        /// exam settings from the database.
        /// </summary>
        [Fact]
        public void TotalPay_EachWeekIsRaisedToTheFloor_ThenTheReserveIsHeldBack()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey user = PayrollData.NewPayrollUser(connMgr, PayrollData.Unique("Floor"));
            // Gives the new user's employee record a floor of 100, a reserve of 2 and a rate of
            // 10, which the totals below depend on.
            NonQuery nq = new NonQuery(connMgr, "UPDATE employees SET ExamFloor=100, ExamReserve=2, ExamRate=10 WHERE PK_Index=@E");
            // The employee key is the FK_Employees column of the new user's row, not the user key
            // itself.
            nq.AddInputParameter("@E", new PrimaryKey(PayrollData.Row(connMgr, "users", user), "FK_Employees"));
            nq.Run();
            nq.Close();
            // MAX over no rows gives one row holding NULL, so index 0 is always there, and IsNull
            // below handles an empty payrolls table.
            DataRow last = PayrollData.Rows(connMgr, "SELECT MAX(PeriodEnd) AS LastEnd FROM payrolls")[0];
            // The new period starts the day after the latest existing payroll ends, so it overlaps
            // none that earlier runs left behind. With no payrolls at all it starts today.
            DateTime start = last.IsNull("LastEnd") ? DateTime.Today : ((DateTime)last["LastEnd"]).AddDays(1);
            // PeriodEnd is start + 13, which makes a two-week period of 14 days with status 0.
            PrimaryKey payroll = PayrollData.Insert(connMgr, "payrolls", "PeriodStart", start, "PeriodEnd", start.AddDays(13), "Status", 0);
            // This payroll_users row links the user to the payroll; its TotalPay is read back at
            // the end.
            PrimaryKey prUser = PayrollData.Insert(connMgr, "payroll_users", "FK_Payrolls", payroll, "FK_Users", user);
            // Week one: 30.00 (under the floor); week two: 150.00, and a withheld 500.00 that is not paid yet.
            foreach (object[] line in new[] { new object[] { 1, 30.00m, 0 }, new object[] { 8, 150.00m, 0 },
                new object[] { 9, 500.00m, (int)PRLineItem.EStatus.Withheld } })
            {
                // Manual items on days 1, 8 and 9 after the start put 30.00 in week one and 150.00
                // plus the withheld 500.00 in week two.
                PayrollData.Insert(connMgr, "payroll_lineitems", "FK_Payrolls", payroll, "FK_Users", user, "RecordType", (int)PRLineItem.ERecordType.Manual,
                    "EntryDate", start.AddDays((int)line[0]), "Pay", line[1], "Status", line[2]);
            }

            // Loads the employee's pay for this payroll; the last assertion shows the load also
            // stores TotalPay on the payroll_users row.
            PREmployee emp = PREmployee.LoadEmployee(connMgr, user, payroll);

            // Week one's 30.00 is under the 100 floor and is raised to 100.00.
            Assert.Equal(100.00m, emp.WeeklyPay[0]);
            // Week two's 150.00 is above the floor and stays as it is; the withheld 500.00 is not
            // part of it.
            Assert.Equal(150.00m, emp.WeeklyPay[1]);
            // The weeks add up to 250.00, and 20.00 is held back as reserve, giving 230.00.
            Assert.Equal(230.00m, emp.TotalPay);
            Assert.Equal(230.00m, (decimal)PayrollData.Row(connMgr, "payroll_users", prUser)["TotalPay"]);
        }

        /// <summary>
        /// MarkSent and MarkOpen are non-public, so the test reaches them by reflection; an
        /// exception thrown inside comes back wrapped in TargetInvocationException.
        /// </summary>
        [Fact]
        public void InvoiceStates_ASentInvoiceOpensOnlyWhenForced_AndIsNotSentAgain()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey client = PayrollData.NewClient(connMgr, PayrollData.Unique("Stages"));
            // Saved already in the Sent state, so both state moves below start from Sent.
            Invoice invoice = new Invoice(connMgr) { Number = PayrollData.Unique("INV"), InvoiceDate = DateTime.Today, StartDate = DateTime.Today,
                EndDate = DateTime.Today, Client = client, Status = Invoice.EStatus.Sent };
            invoice.Save();
            System.Reflection.MethodInfo markOpen = typeof(Invoice).GetMethod("MarkOpen", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            System.Reflection.MethodInfo markSent = typeof(Invoice).GetMethod("MarkSent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            // MarkSent on an invoice already sent adds no log entry, which the log assertion below
            // checks.
            markSent.Invoke(invoice, null);
            // MarkOpen with false, meaning not forced, leaves a sent invoice as it was.
            markOpen.Invoke(invoice, new object[] { false });
            Assert.Equal(Invoice.EStatus.Sent, Invoice.CurrentStatus(connMgr, invoice.Key));
            // At this point only the creation entry is logged: neither the repeated send nor the
            // refused open wrote anything.
            Assert.Equal(new[] { "Created" }, Invoice.GetLog(connMgr, invoice.Key).Select(l => l.Status).ToArray());

            // Forced, the same call moves the invoice to Open and logs that move after Created.
            markOpen.Invoke(invoice, new object[] { true });
            Assert.Equal(Invoice.EStatus.Open, Invoice.CurrentStatus(connMgr, invoice.Key));
            Assert.Equal(new[] { "Created", "Open" }, Invoice.GetLog(connMgr, invoice.Key).Select(l => l.Status).ToArray());
        }

        [Fact]
        public void InvoicePlan_KeepsItsScopeOptionsDocumentsAndDestinations()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey client = PayrollData.NewClient(connMgr, PayrollData.Unique("Planned"));
            // The contact must be active and belong to the client to be offered as a destination
            // below.
            PrimaryKey contact = PayrollData.Insert(connMgr, "contacts", "FK_Clients", client, "FName", "Ora", "LName", "Billing", "Active", true);
            // The fringe's name is kept, because Edit Plan lists the document under that name.
            string fringeName = PayrollData.Unique("Release form");
            PrimaryKey fringe = PayrollData.Insert(connMgr, "testfringetypes", "Name", fringeName, "Descr", "signed release");

            PrimaryKey plan;
            // A null third argument opens the dialog for a new plan of this client.
            using (InvoicePlan dlg = new InvoicePlan(connMgr, client, null))
            {
                // The dialog is shown so that its controls exist and its buttons respond to
                // PerformClick.
                dlg.Show();
                PayrollData.Find<TextBox>(dlg, "t_Name").Text = "Weekly with releases";
                PayrollData.Find<CheckBox>(dlg, "c_ProcessASAP").Checked = true;
                ComboBox scope = PayrollData.Find<ComboBox>(dlg, "cb_Scope");
                // A new plan's scope starts on the client.
                Assert.Equal(PrimaryKey.EOwner.eClient, ((PKListItem<PrimaryKey.EOwner>)scope.SelectedItem).Data);
                // The first delegate answers the PKListDialog that the Add Fringe click in the
                // second delegate opens, picking the new fringe type and pressing OK.
                PayrollData.Answering<PKListDialog>(pick =>
                {
                    PayrollData.Find<ListView>(pick, "lv_Items").Items.Cast<PKListItem>().First(i => i.Key == fringe).Selected = true;
                    PayrollData.Find<Button>(pick, "b_OK").PerformClick();
                }, () => PayrollData.Find<Button>(dlg, "b_AddFringe").PerformClick());
                // The detail report is added with no picker.
                PayrollData.Find<Button>(dlg, "b_AddDetail").PerformClick();
                PayrollData.Answering<PKListDialog>(pick =>
                {
                    PayrollData.Find<ListView>(pick, "lv_Items").Items.Cast<PKListItem>().First(i => i.Key == contact).Selected = true;
                    PayrollData.Find<Button>(pick, "b_OK").PerformClick();
                }, () => PayrollData.Find<Button>(dlg, "b_AddContact").PerformClick());
                PayrollData.Find<Button>(dlg, "b_Save").PerformClick();
                // The plan's key is available once Save has run.
                plan = dlg.PlanKey;
                Assert.Equal("Weekly with releases", dlg.PlanName);
            }

            DataRow row = PayrollData.Row(connMgr, "invoice_plans", plan);
            // PrintInvoice is set although the test never set it, so a new plan has it on by
            // default; ProcessASAP comes from the checkbox.
            Assert.Equal((int)(InvoicePlanSup.EOptions.PrintInvoice | InvoicePlanSup.EOptions.ProcessASAP), (int)row["Options"]);
            Assert.Equal((int)PrimaryKey.EOwner.eClient, (int)row["ScopeOwner"]);
            Assert.Equal(client, new PrimaryKey(row, "ScopeOwnerKey"));
            // Ordering by Ordinal gives the documents in the order they were added: fringe first,
            // then the detail report.
            DataRow[] docs = PayrollData.Rows(connMgr, "SELECT * FROM invoice_plancharges WHERE FK_InvoicePlans=@P ORDER BY Ordinal", "@P", plan);
            Assert.Equal(new[] { (int)ChargeOption.EChargeOptionType.DocumentFromFringe, (int)ChargeOption.EChargeOptionType.DetailReport },
                docs.Select(d => (int)d["Type"]).ToArray());
            Assert.Equal(fringe, new PrimaryKey(docs[0], "FK_TestFringeTypes"));
            // Assert.Single also fails if the contact was stored more than once.
            DataRow dest = Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM invoice_plandests WHERE FK_InvoicePlans=@P", "@P", plan));
            Assert.Equal((int)ChargeOption.EDestinationOptions.Contact, (int)dest["Owner"]);
            Assert.Equal(contact, new PrimaryKey(dest, "OwnerKey"));

            // Edit Plan shows the plan as saved; moving the detail report first is kept.
            using (InvoicePlan dlg = new InvoicePlan(connMgr, plan))
            {
                dlg.Show();
                ListView lv = PayrollData.Find<ListView>(dlg, "lv_Charges");
                Assert.Equal(new[] { fringeName, "Detail Report" }, lv.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
                Assert.Single(PayrollData.Find<ListView>(dlg, "lv_Dests").Items);
                // Selecting the second row and pressing Up moves the detail report ahead of the
                // fringe document.
                lv.Items[1].Selected = true;
                PayrollData.Find<Button>(dlg, "b_Up").PerformClick();
                PayrollData.Find<Button>(dlg, "b_Save").PerformClick();
            }
            // Reread after Save: the new order must have been stored as Ordinal values.
            docs = PayrollData.Rows(connMgr, "SELECT * FROM invoice_plancharges WHERE FK_InvoicePlans=@P ORDER BY Ordinal", "@P", plan);
            Assert.Equal(new[] { (int)ChargeOption.EChargeOptionType.DetailReport, (int)ChargeOption.EChargeOptionType.DocumentFromFringe },
                docs.Select(d => (int)d["Type"]).ToArray());
        }
    }
}
