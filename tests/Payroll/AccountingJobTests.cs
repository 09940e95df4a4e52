/*
 * Tests for payroll and accounting windows: creating a deposit from a person's payments, the
 * receivables-versus-pay analysis, deleting NACHA records, building the TWC wage file and
 * recording overtime owed. Each test inserts its own rows with uniquely named people or IDs,
 * drives the window through the PayrollData helpers, and checks the saved rows or output. Modal
 * dialogs and message boxes are answered by the PayrollData Answering helpers, which take the
 * answer to give and the action that opens the dialog.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.Accounting;
using Xunit;

namespace HQ.Tests.Payroll
{
    /// <summary>
    /// J111 deposits of the payments a person took in, J118 the AR/PR analysis, J120 the NACHA
    /// batches.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class AccountingJobTests
    {
        private readonly TestDatabase mDb;

        public AccountingJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Starts the new period the day after the latest PeriodEnd, or today if there is none, so
        /// it never overlaps an earlier one. Start plus 13 days makes a 14-day period; for example,
        /// a last end of 1 March gives 2 March to 15 March.
        /// </summary>
        private static PrimaryKey NewPeriod(ConnMgr inConnMgr)
        {
            DataRow last = PayrollData.Rows(inConnMgr, "SELECT MAX(PeriodEnd) AS LastEnd FROM payrolls")[0];
            DateTime start = last.IsNull("LastEnd") ? DateTime.Today : ((DateTime)last["LastEnd"]).AddDays(1);
            return PayrollData.Insert(inConnMgr, "payrolls", "PeriodStart", start, "PeriodEnd", start.AddDays(13), "Status", 0);
        }

        [Fact]
        public void J111_CreateDeposit_DepositsTheTickedPaymentsOnly()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey user = PayrollData.NewPayrollUser(connMgr, PayrollData.Unique("Cashier"));
            PrimaryKey payroll = NewPeriod(connMgr);
            PayrollData.Insert(connMgr, "payroll_users", "FK_Payrolls", payroll, "FK_Users", user);
            // The employee is loaded after being linked to the period through payroll_users.
            PREmployee emp = PREmployee.LoadEmployee(connMgr, user, payroll);
            PrimaryKey cash = PayrollData.Insert(connMgr, "payments", "Type", (long)PaymentInfo.EPaymentType.eCash, "Amount", 40.00m,
                "DatePaid", DateTime.Today, "DepositBy", user, "DepositStatus", (int)PaymentInfo.EDepositStatus.NotDeposited);
            PrimaryKey check = PayrollData.Insert(connMgr, "payments", "Type", (long)PaymentInfo.EPaymentType.eCheck, "Amount", 60.00m,
                "DatePaid", DateTime.Today, "DepositBy", user, "DepositStatus", (int)PaymentInfo.EDepositStatus.NotDeposited);

            using (CreateDeposit dlg = new CreateDeposit(connMgr, emp))
            {
                dlg.Show();
                ListView items = PayrollData.Find<ListView>(dlg, "lv_Items");
                Assert.Equal(2, items.Items.Count);
                // Only the cash payment is ticked. The labels then show 40.00 reconciled and the
                // check's 60.00 still open.
                items.Items.Cast<PKListItem>().Single(i => i.Key == cash).Checked = true;
                Assert.Equal($"{40.00m:C2}", PayrollData.Find<Label>(dlg, "l_Reconciled").Text);
                Assert.Equal($"{60.00m:C2}", PayrollData.Find<Label>(dlg, "l_Open").Text);
                // Create opens a comment dialog. The first action fills it in and saves once the
                // dialog appears; the second action is the click that opens it.
                PayrollData.Answering<GetComment>(c =>
                {
                    PayrollData.Find<TextBox>(c, "tb_Comments").Text = "Bank run";
                    PayrollData.Find<Button>(c, "b_Save").PerformClick();
                }, () => PayrollData.Find<Button>(dlg, "b_Create").PerformClick());
            }

            // A single deposit item across both payments proves the unticked check was left out.
            DataRow item = Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM payroll_deposititems WHERE FK_Payments IN (@A, @B)", "@A", cash, "@B", check));
            Assert.Equal(cash, new PrimaryKey(item, "FK_Payments"));
            DataRow deposit = PayrollData.Row(connMgr, "payroll_deposits", new PrimaryKey(item, "FK_Deposits"));
            Assert.Equal(40.00m, (decimal)deposit["Total"]);
            Assert.Equal("Bank run", deposit["Comments"] as string);
            // Only the deposited payment changes status to DepositCreated; the check stays
            // NotDeposited.
            Assert.Equal((int)PaymentInfo.EDepositStatus.DepositCreated, (int)PayrollData.Row(connMgr, "payments", cash)["DepositStatus"]);
            Assert.Equal((int)PaymentInfo.EDepositStatus.NotDeposited, (int)PayrollData.Row(connMgr, "payments", check)["DepositStatus"]);
        }

        [Fact]
        public void J118_ARPRAnalysis_SetsEachPersonsPayAgainstWhatTheyBroughtIn()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string last = PayrollData.Unique("Examiner");
            PrimaryKey user = PayrollData.NewPayrollUser(connMgr, last);
            PrimaryKey payroll = NewPeriod(connMgr);
            DateTime start = (DateTime)PayrollData.Row(connMgr, "payrolls", payroll)["PeriodStart"];
            // Two exams (value is money: flag 1), a manual line (value is not money) and a voided exam.
            foreach (object[] line in new[] { new object[] { 1, 200.00m, 100.00m, 0 }, new object[] { 1, 100.00m, 50.00m, 0 },
                new object[] { 0, 3.00m, 30.00m, 0 }, new object[] { 1, 500.00m, 250.00m, (int)PRLineItem.EStatus.Voided } })
            {
                // Each line sets Flags, Value, Pay and Status from one array, in that order.
                PayrollData.Insert(connMgr, "payroll_lineitems", "FK_Payrolls", payroll, "FK_Users", user, "RecordType", 3, "EntryDate", start,
                    "Flags", line[0], "Value", line[1], "Pay", line[2], "Status", line[3]);
            }

            using (ARPRAnalysis window = new ARPRAnalysis(connMgr))
            {
                window.Show();
                // The same start and end date covers only the day the lines were entered.
                DataTable result = window.RunAnalysis(start, start);
                DataRow row = result.Rows.Cast<DataRow>().Single(r => r["Name"] as string == "Pat " + last);
                // The voided exam is left out, leaving 3 lines. AR is 200 + 100 = 300, from
                // flagged lines only. PR is 100 + 50 + 30 = 180, from all three lines. PRPercent
                // is 180 / 300 × 100 = 60.
                Assert.Equal(3L, (long)row["Lines"]);
                Assert.Equal(300.00m, (decimal)row["AR"]);
                Assert.Equal(180.00m, (decimal)row["PR"]);
                Assert.Equal(60.0m, (decimal)row["PRPercent"]);
                // The last row of the result is the total, and the list shows one item per result
                // row.
                Assert.Equal("Total", result.Rows[result.Rows.Count - 1]["Name"] as string);
                Assert.Equal(result.Rows.Count, PayrollData.Find<ListView>(window, "lv_Results").Items.Count);
            }
        }

        [Fact]
        public void J120_NACHAManager_DeletesOnlyTheSelectedRecordsOfTheBatch()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // A unique batch ID keeps other runs' records out of the batch list.
            string batch = PayrollData.Unique("B");
            PrimaryKey empA = PayrollData.Insert(connMgr, "employees", "FirstName", "Ann", "LastName", "Nacha", "EmployeeID", "E1");
            PrimaryKey empB = PayrollData.Insert(connMgr, "employees", "FirstName", "Bob", "LastName", "Nacha", "EmployeeID", "E2");
            PrimaryKey recA = PayrollData.Insert(connMgr, "nacha", "FK_Employees", empA, "BatchID", batch, "Amount", 500.00m, "Account", "111", "Routing", "222", "Status", 0);
            PrimaryKey recB = PayrollData.Insert(connMgr, "nacha", "FK_Employees", empB, "BatchID", batch, "Amount", 700.00m, "Account", "333", "Routing", "444", "Status", 0);

            using (NACHAManager window = new NACHAManager(connMgr))
            {
                window.Show();
                ComboBox batches = PayrollData.Find<ComboBox>(window, "cb_Batches");
                // Selecting the batch is expected to fill lv_Details with its two records.
                batches.SelectedItem = batches.Items.Cast<object>().Single(b => b.ToString() == batch);
                ListView details = PayrollData.Find<ListView>(window, "lv_Details");
                Assert.Equal(2, details.Items.Count);
                details.Items.Cast<PKListItem>().Single(i => i.Key == recA).Selected = true;
                // Only the selected record is deleted from the list.
                PayrollData.Find<Button>(window, "b_DelRecords").PerformClick();
                Assert.Single(details.Items);
            }

            // Deleting keeps the row and marks it cancelled; the unselected record stays open.
            Assert.Equal((int)NACHAManager.EStatus.eCancelled, (int)PayrollData.Row(connMgr, "nacha", recA)["Status"]);
            Assert.Equal((int)NACHAManager.EStatus.eOpen, (int)PayrollData.Row(connMgr, "nacha", recB)["Status"]);
        }

        [Fact]
        public void J119_TWCFile_TotalsLastQuartersHoursAndWagesOfKnownEmployees()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string id = Guid.NewGuid().ToString("N").Substring(0, 9).ToUpper();
            PayrollData.Insert(connMgr, "employees", "FirstName", "Tess", "LastName", "Wager", "EmployeeID", id, "SSN", "123-45-6789",
                "FK_Divisions", connMgr.GetDivision());
            // Gives the current quarter as 0 to 3. The last quarter is this value, or 4 when it is
            // 0; for example, in May (5 - 1) / 3 = 1, so the last quarter is 1.
            int quarter = (DateTime.Today.Month - 1) / 3;
            // Always differs from the last quarter, so the second input line must be ignored.
            int other = quarter == 1 ? 2 : 1;
            string input = System.IO.Path.GetTempFileName(), output = input + ".twc.csv";
            // Row for the last quarter: hours 100 + 20 + 0 + 0 + 0.5 = 120.5, wages 1000 + 200 +
            // 5.25 = 1205.25.
            System.IO.File.WriteAllLines(input, new[]
            {
                "ID,Quarter,H1,H2,H3,H4,H5,W1,W2,W3,W4,W5,W6,W7",
                id + "," + (quarter == 0 ? 4 : quarter) + ",100,20,0,0,0.5,1000,200,0,0,0,0,5.25",
                id + "," + other + ",1,1,1,1,1,1,1,1,1,1,1,1",
            });

            // Nested helpers answer the message box with OK, give input as the opened file and
            // output as the saved file, around the call that builds the file.
            PayrollData.AnsweringMessageBox(DialogResult.OK, () =>
                PayrollData.AnsweringFileDialog<OpenFileDialog>(input, () =>
                    PayrollData.AnsweringFileDialog<SaveFileDialog>(output, () => HQ.Payroll.PrepareTWCSubmission(connMgr))));

            string[] lines = System.IO.File.ReadAllLines(output);
            System.IO.File.Delete(input);
            System.IO.File.Delete(output);
            // One output line: SSN, last name, first name, hours and wages, each with two
            // decimals.
            Assert.Equal("123-45-6789,Wager,Tess,120.50,1205.25", Assert.Single(lines));
        }

        [Fact]
        public void J121_OTVerifier_EnterSavesWhatIsOwedForOvertimePaidBelowTimeAndAHalf()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string id = Guid.NewGuid().ToString("N").Substring(0, 9).ToUpper();
            PrimaryKey emp = PayrollData.Insert(connMgr, "employees", "FirstName", "Otto", "LastName", "Hours", "EmployeeID", id,
                "FK_Divisions", connMgr.GetDivision());

            using (HQ.App.OvertimeVerifier window = new HQ.App.OvertimeVerifier(connMgr))
            {
                window.Show();
                PayrollData.Find<TextBox>(window, "t_EmpID").Text = id;
                PayrollData.Find<TextBox>(window, "t_Date").Text = DateTime.Today.ToShortDateString();
                // Regular pay of 800 for 40 hours is 20 an hour.
                PayrollData.Find<TextBox>(window, "t_RHours").Text = "40";
                PayrollData.Find<TextBox>(window, "t_RPay").Text = "800";
                PayrollData.Find<TextBox>(window, "t_OT1Hours").Text = "10";
                PayrollData.Find<TextBox>(window, "t_OT1Pay").Text = "250";
                PayrollData.Find<Button>(window, "b_Enter").PerformClick();
            }

            DataRow row = Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM acct_otverifier WHERE FK_Employees=@E", "@E", emp));
            // Time and a half of 20 is 30, the expected EOTRate. Paying 250 for 10 overtime hours
            // is 25 an hour, so 5 is owed for each of 10 hours, 50 in all, and HasError is set.
            Assert.Equal(50.0, Convert.ToDouble(row["Owed"]), 2);
            Assert.Equal(30.0, Convert.ToDouble(row["EOTRate"]), 2);
            Assert.Equal(1, Convert.ToInt32(row["HasError"]));
        }
    }
}
