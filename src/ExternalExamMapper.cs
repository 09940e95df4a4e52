/*
 * Pairs an EyeDetect record that has no exam with an open exam. LoadLists fills the top list with
 * testeyedetect rows whose FK_TestResults is null. It fills the bottom list with top-level test
 * results of an EyeDetect-flagged type, in series still under review, that no testeyedetect row
 * points at. Link needs one row picked in each list. It writes the chosen result's key into the
 * record, has Tests.UpdateTestFromEyeDetect bring the result in, and reloads both lists, so the
 * linked pair drops out of each.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// Links EyeDetect exams that came in without a match (their subject ID named no exam) to the
    /// open EyeDetect exam they belong to; the exam then takes the EyeDetect result.
    /// </summary>
    public class ExternalExamMapper : Form
    {
        private ConnMgr mConnMgr;

        private Label l_External;
        private ListView lv_External;
        private Label l_Tests;
        private ListView lv_Tests;
        private Button b_Link;
        private Button b_Close;

        public ExternalExamMapper(ConnMgr inConnMgr)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            LoadLists();
        }

        private void LoadLists()
        {
            lv_External.Items.Clear();
            lv_Tests.Items.Clear();

            Query q = new Query(mConnMgr, "SELECT PK_Index, ED_SubjectID, ED_TestID, ED_Started, ED_Status FROM testeyedetect"
                                        + " WHERE FK_TestResults IS NULL ORDER BY ED_Started", "testeyedetect");
            DataTable dt = q.Run();
            foreach (DataRow row in dt.Rows)
            {
                // ED_SubjectID, ED_TestID and ED_Started are shown only when they come back as
                // strings; any other type leaves the cell empty. Status goes through ToString, so
                // a null status also shows as empty.
                lv_External.Items.Add(new PKListItem(row, new string[] { row["ED_SubjectID"] as string ?? "", row["ED_TestID"] as string ?? "",
                                                                         row["ED_Started"] as string ?? "", row["ED_Status"].ToString() }));
            }

            // The LEFT JOIN with "testeyedetect.PK_Index IS NULL" keeps only exams that no
            // EyeDetect record is linked to yet. The bitwise AND accepts any test type whose Type
            // has the EyeDetect flag, even among other flags.
            q.Reset("SELECT testresults.PK_Index, employees.LastName, employees.FirstName, testtypes.Name, testresults.TestDate FROM testresults"
                  + " INNER JOIN testseries ON testresults.FK_TestSeries=testseries.PK_Index"
                  + " INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index"
                  + " INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index"
                  + " LEFT JOIN testeyedetect ON testeyedetect.FK_TestResults=testresults.PK_Index"
                  + " WHERE (testtypes.Type & @EyeDetect)<>0 AND testresults.ParentTest IS NULL AND testseries.ReviewComplete=@ReviewComplete"
                  + " AND testeyedetect.PK_Index IS NULL ORDER BY testresults.TestDate");
            q.AddInputParameter("@EyeDetect", (int)Tests.ETestTypes.eEyeDetect);
            q.AddInputParameter("@ReviewComplete", false);
            dt = q.Run();
            q.Close();
            foreach (DataRow row in dt.Rows)
            {
                lv_Tests.Items.Add(new PKListItem(row, new string[] { row["LastName"] + ", " + row["FirstName"], row["Name"] as string,
                                                                      ((DateTime)row["TestDate"]).ToShortDateString(), row["PK_Index"].ToString() }));
            }
        }

        private void b_Link_Click(object sender, EventArgs e)
        {
            // Both lists are single-select, so each count is 0 or 1; this check only rejects the
            // case where either list has nothing selected.
            if (lv_External.SelectedItems.Count != 1 || lv_Tests.SelectedItems.Count != 1)
            {
                MessageBox.Show(this, "Select one EyeDetect exam and the exam it belongs to.", Text);
                return;
            }
            PrimaryKey externalKey = ((PKListItem)lv_External.SelectedItems[0]).Key;
            PrimaryKey testResultKey = ((PKListItem)lv_Tests.SelectedItems[0]).Key;

            // The link is written first. UpdateTestFromEyeDetect is then given only the exam key.
            NonQuery nq = new NonQuery(mConnMgr, "UPDATE testeyedetect SET FK_TestResults=@FK_TestResults WHERE " + PrimaryKey.WhereClause);
            externalKey.AddWhereParms(nq);
            nq.AddInputParameter("@FK_TestResults", testResultKey);
            nq.Exec();
            nq.Close();

            Tests.UpdateTestFromEyeDetect(mConnMgr, testResultKey, MainForm.AppLogger);
            // Reloading removes the linked record from the top list and the exam from the bottom
            // list.
            LoadLists();
        }

        private void InitializeComponent()
        {
            l_External = new Label { Text = "EyeDetect exams without an exam:", Location = new Point(12, 9), Size = new Size(300, 18) };
            lv_External = new ListView { FullRowSelect = true, HideSelection = false, MultiSelect = false, View = View.Details,
                                         Location = new Point(12, 30), Size = new Size(560, 160), TabIndex = 0 };
            lv_External.Columns.Add("Subject ID", 140);
            lv_External.Columns.Add("Test ID", 140);
            lv_External.Columns.Add("Started", 160);
            lv_External.Columns.Add("Status", 80);
            l_Tests = new Label { Text = "Open EyeDetect exams:", Location = new Point(12, 199), Size = new Size(300, 18) };
            lv_Tests = new ListView { FullRowSelect = true, HideSelection = false, MultiSelect = false, View = View.Details,
                                      Location = new Point(12, 220), Size = new Size(560, 160), TabIndex = 1 };
            lv_Tests.Columns.Add("Examinee", 180);
            lv_Tests.Columns.Add("Test", 180);
            lv_Tests.Columns.Add("Date", 90);
            lv_Tests.Columns.Add("ID", 80);
            b_Link = new Button { Text = "Link", Location = new Point(416, 390), Size = new Size(75, 25), TabIndex = 2 };
            b_Link.Click += b_Link_Click;
            b_Close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Location = new Point(497, 390), Size = new Size(75, 25), TabIndex = 3 };

            CancelButton = b_Close;
            ClientSize = new Size(584, 427);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "External Exam Mapper";
            Controls.AddRange(new Control[] { l_External, lv_External, l_Tests, lv_Tests, b_Link, b_Close });
        }
    }
}
