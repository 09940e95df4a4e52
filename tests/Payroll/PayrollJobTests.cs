/*
 * Runs the payroll manager window, its entry dialog and PRSupport's close step against the shared
 * database, then reads rows of payrolls, payroll_users and payroll_lineitems. NewPeriodFor creates
 * a period starting the day after the latest PeriodEnd and then removes every person but the
 * test's own user from it. Because of that removal, totals and head counts are not disturbed by
 * other tests' users. Line items are added either through EditPayrollEntry or by inserting rows
 * directly, and PRSupport.ClosePayroll, an internal static, is reached through
 * PayrollData.CallStatic.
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
    /// The internal payroll (Utilities › Payroll Mgr): pay periods, their people and line items.
    /// J107 create the next period, J108 add and correct a line, J109 accept the period.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class PayrollJobTests
    {
        /// <summary>
        /// The collection's shared database fixture, from which each test opens an admin session.
        /// </summary>
        private readonly TestDatabase mDb;

        public PayrollJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// A new open period starting after every other one, holding only inUser (the period
        /// takes every active user; the others are other tests' people).
        /// </summary>
        private static NewPayroll NewPeriodFor(ConnMgr inConnMgr, PrimaryKey inUser)
        {
            // MAX over an empty table still returns one row, with LastEnd null, so indexing [0] is
            // safe.
            DataRow last = PayrollData.Rows(inConnMgr, "SELECT MAX(PeriodEnd) AS LastEnd FROM payrolls")[0];
            // With no period yet, the new one starts today; otherwise it starts the day after the
            // latest end, so it overlaps none.
            DateTime start = last.IsNull("LastEnd") ? DateTime.Today : ((DateTime)last["LastEnd"]).AddDays(1);
            NewPayroll payroll = NewPayroll.CreatePayroll(inConnMgr, start, false);
            // CreatePayroll takes in every active user, including other tests' users; all but
            // inUser are dropped from the new period.
            NonQuery nq = new NonQuery(inConnMgr, "DELETE FROM payroll_users WHERE FK_Payrolls=@P AND FK_Users<>@U");
            nq.AddInputParameter("@P", payroll.Key);
            nq.AddInputParameter("@U", inUser);
            nq.Run();
            nq.Close();
            return payroll;
        }

        [Fact]
        public void J107_CreatePayroll_StartsTheNextTwoWeekPeriodWithTheActiveUsers()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey user = PayrollData.NewPayrollUser(connMgr, PayrollData.Unique("Create"));
            NewPayroll current = NewPeriodFor(connMgr, user);

            PayrollMgr window = PayrollMgr.Show(connMgr);
            try
            {
                ToolStrip bar = PayrollData.Field<ToolStrip>(window, "toolStrip1");
                // Creates the next period from the toolbar with no dialog to answer.
                bar.Items["b_CreatePayroll"].PerformClick();
            }
            finally
            {
                window.Close();
            }

            // The next period starts the day after the current one ends.
            DataRow next = Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM payrolls WHERE PeriodStart=@S", "@S", current.PeriodEnd.AddDays(1)));
            // It ends 14 days after the current end, so it spans 14 days. For example, if the
            // current period ends on the 10th, the next runs from the 11th to the 24th.
            Assert.Equal(current.PeriodEnd.AddDays(14), (DateTime)next["PeriodEnd"]);
            Assert.Equal((int)NewPayroll.EStatus.Open, (int)next["Status"]);
            // The new active user is taken into the new period.
            Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM payroll_users WHERE FK_Payrolls=@P AND FK_Users=@U",
                "@P", new PrimaryKey(next), "@U", user));
        }

        [Fact]
        public void J108_AddAndCorrectLine_CorrectionKeepsTheOriginalMarkedCorrected()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey user = PayrollData.NewPayrollUser(connMgr, PayrollData.Unique("Lines"));
            NewPayroll payroll = NewPeriodFor(connMgr, user);
            PREmployee emp = PREmployee.LoadEmployee(connMgr, user, payroll.Key);

            // Constructed with a period and a person, the dialog adds a new line.
            EditPayrollEntry add = new EditPayrollEntry(connMgr, payroll, emp);
            add.Show();
            PayrollData.Find<TextBox>(add, "t_Details").Text = "Court appearance";
            PayrollData.Find<TextBox>(add, "t_Pay").Text = "45.00";
            PayrollData.Find<Button>(add, "b_Save").PerformClick();
            PRLineItem first = add.NewItem;

            DataRow row = PayrollData.Row(connMgr, "payroll_lineitems", first.Key);
            Assert.Equal((int)PRLineItem.ERecordType.Manual, (int)row["RecordType"]);
            Assert.Equal(45.00m, (decimal)row["Pay"]);
            // Saving a line also updates the person's TotalPay for the period.
            Assert.Equal(45.00m, (decimal)PayrollData.Row(connMgr, "payroll_users", emp.PRUserKey)["TotalPay"]);

            // Constructed with an existing line, the dialog corrects it and writes a new line.
            EditPayrollEntry correct = new EditPayrollEntry(connMgr, first);
            correct.Show();
            PayrollData.Find<TextBox>(correct, "t_Pay").Text = "60.00";
            PayrollData.Find<Button>(correct, "b_Save").PerformClick();

            DataRow fixedRow = PayrollData.Row(connMgr, "payroll_lineitems", correct.NewItem.Key);
            Assert.Equal(60.00m, (decimal)fixedRow["Pay"]);
            // The correction points back at the line it replaces.
            Assert.Equal(first.Key, new PrimaryKey(fixedRow, "FK_OriginalLineItem"));
            // Status is a set of flags. The correction itself is not flagged Corrected, while the
            // original is.
            Assert.Equal(0, (int)fixedRow["Status"] & (int)PRLineItem.EStatus.Corrected);
            Assert.NotEqual(0, (int)PayrollData.Row(connMgr, "payroll_lineitems", first.Key)["Status"] & (int)PRLineItem.EStatus.Corrected);
            // The corrected line no longer counts: the person is owed the correction only.
            Assert.Equal(60.00m, (decimal)PayrollData.Row(connMgr, "payroll_users", emp.PRUserKey)["TotalPay"]);
        }

        [Fact]
        public void J109_AcceptAll_ClosesThePeriod_NotWhileALineIsDisputed()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey user = PayrollData.NewPayrollUser(connMgr, PayrollData.Unique("Accept"));
            NewPayroll payroll = NewPeriodFor(connMgr, user);
            // A disputed line is inserted directly to block closing.
            PrimaryKey line = PayrollData.Insert(connMgr, "payroll_lineitems", "FK_Payrolls", payroll.Key, "FK_Users", user,
                "RecordType", (int)PRLineItem.ERecordType.Manual, "Status", (int)PRLineItem.EStatus.Disputed, "EntryDate", payroll.PeriodStart,
                "Pay", 10.00m, "Detail", "Mileage");

            // ClosePayroll refuses while a line is disputed and leaves the period Open.
            Assert.False((bool)PayrollData.CallStatic("HQ.Accounting.PRSupport", "ClosePayroll", connMgr, payroll.Key));
            Assert.Equal((int)NewPayroll.EStatus.Open, (int)PayrollData.Row(connMgr, "payrolls", payroll.Key)["Status"]);

            // Clearing the line's status to 0 removes the dispute.
            NonQuery nq = new NonQuery(connMgr, "UPDATE payroll_lineitems SET Status=0 WHERE PK_Index=@K");
            nq.AddInputParameter("@K", line);
            nq.Run();
            nq.Close();
            Assert.True((bool)PayrollData.CallStatic("HQ.Accounting.PRSupport", "ClosePayroll", connMgr, payroll.Key));

            // Closing accepts the period, closes each person in it and keeps the person's total,
            // here the one 10.00 line.
            Assert.Equal((int)NewPayroll.EStatus.Accepted, (int)PayrollData.Row(connMgr, "payrolls", payroll.Key)["Status"]);
            DataRow person = Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM payroll_users WHERE FK_Payrolls=@P", "@P", payroll.Key));
            Assert.Equal((int)PREmployee.EStatus.Closed, (int)person["Status"]);
            Assert.Equal(10.00m, (decimal)person["TotalPay"]);
        }

        [Fact]
        public void J110_ExportOne_WritesThePersonsLinesButNotTheVoidedOnes()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey user = PayrollData.NewPayrollUser(connMgr, PayrollData.Unique("Export"));
            NewPayroll payroll = NewPeriodFor(connMgr, user);
            // One normal line and one voided line for the same person and period.
            PayrollData.Insert(connMgr, "payroll_lineitems", "FK_Payrolls", payroll.Key, "FK_Users", user,
                "RecordType", (int)PRLineItem.ERecordType.Manual, "Status", 0, "EntryDate", payroll.PeriodStart, "Pay", 45.00m, "Detail", "Court appearance");
            PayrollData.Insert(connMgr, "payroll_lineitems", "FK_Payrolls", payroll.Key, "FK_Users", user,
                "RecordType", (int)PRLineItem.ERecordType.Manual, "Status", (int)PRLineItem.EStatus.Voided, "EntryDate", payroll.PeriodStart, "Pay", 9.00m, "Detail", "Mileage");
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), PayrollData.Unique("export").Replace(' ', '_') + ".csv");

            PayrollMgr window = PayrollMgr.Show(connMgr);
            try
            {
                ToolStripComboBox periods = PayrollData.Field<ToolStripComboBox>(window, "cb_Payrolls");
                // Selects the test's period in the combo, then its person in the list; Export One
                // writes the selected person.
                periods.SelectedItem = periods.Items.Cast<PKListItem<NewPayroll>>().Single(i => i.Data.Key == payroll.Key);
                ListView people = PayrollData.Find<ListView>(window, "lv_Employees");
                people.Items.Cast<PREmployee>().Single(p => p.UserKey == user).Selected = true;
                PayrollData.AnsweringFileDialog<SaveFileDialog>(file, () => PayrollData.Find<Button>(window, "b_ExportOne").PerformClick());
            }
            finally
            {
                window.Close();
            }

            string[] lines = System.IO.File.ReadAllLines(file);
            System.IO.File.Delete(file);
            // Two lines are expected: the second holds the court appearance and its 45, and no
            // line is written for the voided mileage item.
            Assert.Equal(2, lines.Length);
            Assert.Contains("Court appearance", lines[1]);
            Assert.Contains("45", lines[1]);
        }
    }
}
