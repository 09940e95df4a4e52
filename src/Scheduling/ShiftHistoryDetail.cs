/*
 * Read-only dialog that shows one shift-history record. The constructor stores the connection
 * manager and the record key, then runs a single joined query once and copies the result into the
 * labels and the comment box. Nothing is written back to the database.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace HQ.Scheduling
{
    public partial class ShiftHistoryDetail : System.Windows.Forms.Form
    {
        private ConnMgr mConnMgr;
        private PrimaryKey mSHKey;

        public ShiftHistoryDetail(ConnMgr inConnMgr,PrimaryKey inShiftHistoryKey)
        {
            InitializeComponent();

            mConnMgr = inConnMgr;
            mSHKey = inShiftHistoryKey;

            LoadData();
        }

        private void LoadData()
        {
            // The LEFT JOINs keep the history row even when its user, employee or actual shift is
            // missing; those columns then come back null. Shift and assignment names are reached
            // through the actual shift.
            string query = "SELECT " +
                    "sch_shifthistory.ReasonCode, " +
                    "sch_shifthistory.PK_Modified, " +
                    "sch_shifthistory.Comment, " +
                    "users.FullName, " +
                    "employees.LastName, " +
                    "employees.FirstName, " +
                    "sch_shifts.Name AS ShiftName, " +
                    "sch_assignments.Name AS AssignName " +
                "FROM sch_shifthistory " +
                    "LEFT JOIN users ON sch_shifthistory.PK_User=users.PK_Index " +
                    "LEFT JOIN employees ON sch_shifthistory.FK_Employees=employees.PK_Index " +
                    "LEFT JOIN sch_actualshifts ON sch_shifthistory.FK_ActualShifts=sch_actualshifts.PK_Index " +
                    "LEFT JOIN sch_shifts ON sch_actualshifts.FK_Shifts=sch_shifts.PK_Index " +
                    "LEFT JOIN sch_assignments ON sch_actualshifts.FK_Assignments=sch_assignments.PK_Index " +
                "WHERE sch_shifthistory.PK_Index=@PK_Index";

            Query q = new Query(mConnMgr, query, "sch_shifthistory", false);
            q.AddInputParameter("@PK_Index", mSHKey);
            DataTable res = q.Run();
            q.Close();

            // With no row, or more than one, the form keeps the text applied by
            // InitializeComponent.
            if (res.Rows.Count != 1)
                return;

            DataRow row = res.Rows[0];

            // PK_Modified and ReasonCode are cast directly, so a null in either throws here
            // instead of showing a blank.
            DateTime modTime = (DateTime)row["PK_Modified"];

            l_User.Text = row["FullName"] as string;
            // A null first or last name formats as empty, so the label can start or end with a
            // space.
            l_Employee.Text = string.Format("{0} {1}", row["FirstName"], row["LastName"]);
            l_Date.Text = string.Format("{0} {1}", modTime.ToShortDateString(), modTime.ToShortTimeString());
            l_Shift.Text = row["ShiftName"] as string;
            l_Assignment.Text = row["AssignName"] as string;
            l_Reason.Text = ActualShift.GetReasonDescription((ActualShift.EReasonCode)(int)row["ReasonCode"]);
            t_Comment.Text = row["Comment"] as string;
        }
    }
}
