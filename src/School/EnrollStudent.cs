using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using HQ.ActionSys;

namespace HQ.School
{
    /// <summary>
    /// Enrolls a person in classes open for enrollment. With inSaveNow the enrollment is written
    /// on OK; otherwise the caller takes SelectedClasses and Comments and calls Enroll once the
    /// person is saved.
    /// </summary>
    public class EnrollStudent : Form
    {
        private ConnMgr mConnMgr;
        private PrimaryKey mEmployeeKey;
        private bool mSaveNow;

        private Label l_Person;
        private ListView lv_Classes;
        private Label l_Comments;
        private TextBox t_Comments;
        private Button b_OK;
        private Button b_Cancel;

        public EnrollStudent(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, bool inSaveNow)
        {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mEmployeeKey = inEmployeeKey;
            mSaveNow = inSaveNow;
            LoadData();
        }

        public List<PKListItem> SelectedClasses { get; private set; }
        public string Comments { get; private set; }

        /// <summary>
        /// Adds the person to each class as an active student and records the enrollment event.
        /// </summary>
        public static void Enroll(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, string inComments, List<PKListItem> inClasses)
        {
            NonQuery nq = new NonQuery(inConnMgr);
            foreach (PKListItem item in inClasses)
            {
                nq.Reset("INSERT INTO aca_students SET FK_Classes=@FK_Classes, FK_Employees=@FK_Employees, Status=@Status, Comments=@Comments");
                nq.AddInputParameter("@FK_Classes", item.Key);
                nq.AddInputParameter("@FK_Employees", inEmployeeKey);
                nq.AddInputParameter("@Status", (int)School.EStudentStatus.eActive);
                nq.AddInputParameter("@Comments", string.IsNullOrEmpty(inComments) ? null : inComments);
                PrimaryKey studentKey = nq.Run((PrimaryKey)null);

                Event ev = new Event(School.EStudentEvents.eStudentEnrolled, studentKey);
                ev.SetForeignKey(item.Key, PrimaryKey.EOwner.eClass);
                ev.Save(inConnMgr);
            }
            nq.Close();
        }

        private void LoadData()
        {
            if (mEmployeeKey != null)
            {
                DataRow row = Query.QuickQuery(mConnMgr, mEmployeeKey, "employees", "CONCAT(FirstName, ' ', LastName) AS Name");
                l_Person.Text = row?["Name"] as string ?? "";
            }

            string sql = "SELECT aca_classes.PK_Index, aca_classes.Name, aca_classes.StartDate, aca_classes.EndDate,"
                       + " (SELECT COUNT(*) FROM aca_students WHERE aca_students.FK_Classes=aca_classes.PK_Index AND aca_students.Status<>@Dropped) AS Enrolled,"
                       + " aca_classes.MaxEnrollment FROM aca_classes"
                       + " WHERE aca_classes.Status=@Open AND aca_classes.PK_Index NOT IN"
                       + " (SELECT FK_Classes FROM aca_students WHERE FK_Employees=@FK_Employees AND FK_Classes IS NOT NULL)"
                       + " ORDER BY aca_classes.StartDate, aca_classes.Name";
            Query q = new Query(mConnMgr, sql, "aca_classes");
            q.AddInputParameter("@Dropped", (int)School.EStudentStatus.eDropped);
            q.AddInputParameter("@Open", (int)School.EClassStatus.eOpen);
            q.AddInputParameter("@FK_Employees", mEmployeeKey);
            DataTable dt = q.Run();
            q.Close();

            foreach (DataRow row in dt.Rows)
            {
                string start = row.IsNull("StartDate") ? "" : ((DateTime)row["StartDate"]).ToShortDateString();
                string end = row.IsNull("EndDate") ? "" : ((DateTime)row["EndDate"]).ToShortDateString();
                string seats = row["Enrolled"] + (row.IsNull("MaxEnrollment") ? "" : " / " + row["MaxEnrollment"]);
                lv_Classes.Items.Add(new PKListItem(row, new string[] { row["Name"] as string ?? "", start, end, seats }));
            }
        }

        private void b_OK_Click(object sender, EventArgs e)
        {
            SelectedClasses = new List<PKListItem>();
            foreach (PKListItem item in lv_Classes.CheckedItems)
            {
                SelectedClasses.Add(item);
            }
            if (SelectedClasses.Count == 0)
            {
                MessageBox.Show(this, "Check the classes to enroll in.", Text);
                return;
            }
            Comments = t_Comments.Text.Trim();

            if (mSaveNow)
            {
                Enroll(mConnMgr, mEmployeeKey, Comments, SelectedClasses);
            }
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            l_Person = new Label { Location = new Point(12, 9), Size = new Size(460, 20) };
            lv_Classes = new ListView { CheckBoxes = true, FullRowSelect = true, View = View.Details,
                                        Location = new Point(12, 32), Size = new Size(460, 200), TabIndex = 0 };
            lv_Classes.Columns.Add("Class", 200);
            lv_Classes.Columns.Add("Start", 80);
            lv_Classes.Columns.Add("End", 80);
            lv_Classes.Columns.Add("Enrolled", 70);
            l_Comments = new Label { Text = "Comments:", Location = new Point(12, 241), Size = new Size(80, 20) };
            t_Comments = new TextBox { Multiline = true, Location = new Point(95, 238), Size = new Size(377, 60), TabIndex = 1 };
            b_OK = new Button { Text = "Enroll", Location = new Point(316, 308), Size = new Size(75, 25), TabIndex = 2 };
            b_OK.Click += b_OK_Click;
            b_Cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(397, 308), Size = new Size(75, 25), TabIndex = 3 };

            AcceptButton = b_OK;
            CancelButton = b_Cancel;
            ClientSize = new Size(484, 345);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Enroll Student";
            Controls.AddRange(new Control[] { l_Person, lv_Classes, l_Comments, t_Comments, b_OK, b_Cancel });
        }
    }
}
