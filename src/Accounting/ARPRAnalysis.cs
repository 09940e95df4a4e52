/*
 * Sums payroll line items per employee for the pay periods that start within two chosen dates,
 * then adds a total row and shows the rows in a list view. RunAnalysis runs one grouped query and
 * copies its rows into a new DataTable through AddResult, which works out pay as a percent of the
 * receivable. It then draws that table into the list, so the returned table and the list match row
 * for row. The constructor sets the pickers to the first of last month through today.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ.Accounting
{
    /// <summary>
    /// Receivables against payroll: for the pay periods that start in the chosen dates, each
    /// employee's payroll lines are summed into what they brought in (the line values that are
    /// money, such as an exam's charge) and what they were paid, with pay as a share of the
    /// receivable. Voided lines are left out.
    /// </summary>
    public class ARPRAnalysis : Form
    {
        private ConnMgr mConnMgr;

        private Label label1;
        private DateTimePicker dt_Start;
        private Label label2;
        private DateTimePicker dt_End;
        private Button b_Run;
        private ListView lv_Results;
        private Button b_Close;

        public ARPRAnalysis(ConnMgr inConnMgr)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            DateTime today = DateTime.Today;
            // For example, on 15 March the start is 1 February: the first of this month, then one
            // month back.
            dt_Start.Value = new DateTime(today.Year, today.Month, 1).AddMonths(-1);
            dt_End.Value = today;
        }

        /// <summary>
        /// Fills the list and returns the rows it shows, the total row last.
        /// </summary>
        public DataTable RunAnalysis(DateTime inStart, DateTime inEnd)
        {
            // The LEFT JOIN keeps lines whose user row is missing; they group under a null
            // FullName, which is shown as <unknown>. Grouping by FK_Users as well keeps two users
            // with the same name apart. Lines without the currency bit add 0 to AR but still count
            // in LineCount and PR.
            string sql = "SELECT users.FullName, COUNT(*) AS LineCount," +
                " SUM(CASE WHEN (payroll_lineitems.Flags & @Currency) <> 0 THEN payroll_lineitems.Value ELSE 0 END) AS AR," +
                " SUM(payroll_lineitems.Pay) AS PR " +
                "FROM payroll_lineitems " +
                "INNER JOIN payrolls ON payroll_lineitems.FK_Payrolls=payrolls.PK_Index " +
                "LEFT JOIN users ON payroll_lineitems.FK_Users=users.PK_Index " +
                "WHERE payrolls.PeriodStart>=@Start AND payrolls.PeriodStart<@End AND (payroll_lineitems.Status & @Voided) = 0 " +
                "GROUP BY payroll_lineitems.FK_Users, users.FullName ORDER BY users.FullName";
            Query q = new Query(mConnMgr, sql, "payroll_lineitems", false);
            // PRLineItem's eValueIsCurrency flag: the value is money rather than hours.
            q.AddInputParameter("@Currency", 1);
            q.AddInputParameter("@Voided", (int)PRLineItem.EStatus.Voided);
            q.AddInputParameter("@Start", inStart.Date);
            // The end is exclusive and one day past the chosen date, so periods starting at any
            // time on the end date are included: an end of 31 March runs the query with
            // PeriodStart < 1 April.
            q.AddInputParameter("@End", inEnd.Date.AddDays(1));
            DataTable table = q.Run();
            q.Close();

            DataTable result = new DataTable("arpr");
            result.Columns.Add("Name", typeof(string));
            result.Columns.Add("Lines", typeof(long));
            result.Columns.Add("AR", typeof(decimal));
            result.Columns.Add("PR", typeof(decimal));
            result.Columns.Add("PRPercent", typeof(decimal));
            long lines = 0;
            decimal ar = 0, pr = 0;
            foreach (DataRow row in table.Rows)
            {
                // A null sum counts as 0, both here and in the totals.
                decimal rowAR = row.IsNull("AR") ? 0 : Convert.ToDecimal(row["AR"]);
                decimal rowPR = row.IsNull("PR") ? 0 : Convert.ToDecimal(row["PR"]);
                long rowLines = Convert.ToInt64(row["LineCount"]);
                AddResult(result, row.IsNull("FullName") ? "<unknown>" : row["FullName"] as string, rowLines, rowAR, rowPR);
                lines += rowLines;
                ar += rowAR;
                pr += rowPR;
            }
            // The total's percent comes from the summed AR and PR, not from the employees'
            // percents.
            AddResult(result, "Total", lines, ar, pr);

            lv_Results.Items.Clear();
            foreach (DataRow row in result.Rows)
            {
                string percent = row.IsNull("PRPercent") ? "" : ((decimal)row["PRPercent"]).ToString("0.0") + "%";
                lv_Results.Items.Add(new ListViewItem(new string[] { row["Name"] as string, row["Lines"].ToString(),
                    ((decimal)row["AR"]).ToString("C2"), ((decimal)row["PR"]).ToString("C2"), percent }));
            }
            if (lv_Results.Items.Count > 0)
                lv_Results.Items[lv_Results.Items.Count - 1].Font = new Font(lv_Results.Font, FontStyle.Bold);
            return result;
        }

        /// <summary>
        /// For AR 1200 and PR 450 the percent is 450 * 100 / 1200 = 37.5. A zero AR, including a
        /// zero total, stores DBNull, which the list shows as blank.
        /// </summary>
        private static void AddResult(DataTable inTable, string inName, long inLines, decimal inAR, decimal inPR)
        {
            // Pay against nothing received has no share.
            object percent = inAR == 0 ? (object)DBNull.Value : Math.Round(inPR * 100 / inAR, 1);
            inTable.Rows.Add(inName, inLines, inAR, inPR, percent);
        }

        private void b_Run_Click(object sender, EventArgs e)
        {
            RunAnalysis(dt_Start.Value, dt_End.Value);
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            dt_Start = new DateTimePicker();
            label2 = new Label();
            dt_End = new DateTimePicker();
            b_Run = new Button();
            lv_Results = new ListView();
            b_Close = new Button();
            SuspendLayout();

            label1.Location = new Point(12, 15);
            label1.Size = new Size(110, 20);
            label1.Text = "Periods starting:";
            dt_Start.Location = new Point(126, 12);
            dt_Start.Size = new Size(110, 20);
            dt_Start.Format = DateTimePickerFormat.Short;
            dt_Start.Name = "dt_Start";
            label2.Location = new Point(246, 15);
            label2.Size = new Size(30, 20);
            label2.Text = "to";
            dt_End.Location = new Point(280, 12);
            dt_End.Size = new Size(110, 20);
            dt_End.Format = DateTimePickerFormat.Short;
            dt_End.Name = "dt_End";
            b_Run.Location = new Point(404, 10);
            b_Run.Size = new Size(75, 23);
            b_Run.Text = "Analyze";
            b_Run.Name = "b_Run";
            b_Run.Click += new EventHandler(b_Run_Click);

            lv_Results.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lv_Results.Location = new Point(12, 42);
            lv_Results.Size = new Size(560, 300);
            lv_Results.View = View.Details;
            lv_Results.FullRowSelect = true;
            lv_Results.Columns.Add("Employee", 200);
            lv_Results.Columns.Add("Lines", 60, HorizontalAlignment.Right);
            lv_Results.Columns.Add("Receivable", 100, HorizontalAlignment.Right);
            lv_Results.Columns.Add("Payroll", 100, HorizontalAlignment.Right);
            lv_Results.Columns.Add("PR %", 70, HorizontalAlignment.Right);
            lv_Results.Name = "lv_Results";

            b_Close.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            b_Close.Location = new Point(497, 350);
            b_Close.Size = new Size(75, 23);
            b_Close.Text = "Close";
            b_Close.Name = "b_Close";
            b_Close.DialogResult = DialogResult.Cancel;
            b_Close.Click += (s, e) => Close();

            CancelButton = b_Close;
            ClientSize = new Size(584, 385);
            Controls.AddRange(new Control[] { label1, dt_Start, label2, dt_End, b_Run, lv_Results, b_Close });
            StartPosition = FormStartPosition.CenterParent;
            Name = "ARPRAnalysis";
            Text = "AR/PR Analysis";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
