/*
 * Loads every permanent-assignment row, with names joined in from the employee, assignment, shift,
 * post, site, contract and client tables, and reports rows that share an assignment key with
 * another row whose day-of-week flags overlap. Each row becomes a CPAConflict, and every pair is
 * compared, with each match attached through Add. Conflicts stays null until the first match, and
 * the report uses that to keep only rows with at least one match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace HQ.Scheduling
{
    public class CPAConflict
    {
        /// <summary>
        /// Null until Add is first called; each entry is another row of the same report.
        /// </summary>
        public List<CPAConflict> Conflicts;
        public PrimaryKey AssignmentKey;
        public Shift.EDOW DOW;
        public DateTime StartDate;
        /// <summary>
        /// Left null when the column holds a database null.
        /// </summary>
        public DateTime? EndDate;
        public String EmployeeName;
        public String AssignmentName;
        public String ShiftName;
        public String PostName;
        public String SiteName;
        public String ContractName;
        public String ClientName;

        /// <summary>
        /// Expects a row with the columns selected in PAConflictReport; a null DOW or StartDate
        /// makes its cast throw.
        /// </summary>
        public CPAConflict(DataRow inRow)
        {
            AssignmentKey = new PrimaryKey(inRow, "FK_Assignments", PrimaryKey.EOwner.eUnknown);
            DOW = (Shift.EDOW)inRow["DOW"];
            StartDate = (DateTime)inRow["StartDate"];

            if (!inRow.IsNull("EndDate"))
                EndDate = (DateTime)inRow["EndDate"];

            // A database null formats as empty text, so an employee missing from the LEFT JOIN
            // gives a single space.
            EmployeeName = String.Format("{0} {1}", inRow["FirstName"], inRow["LastName"]);
            // The as cast yields null for a database null, such as when a joined row is missing.
            AssignmentName = inRow["AssignmentName"] as String;
            ShiftName = inRow["ShiftName"] as String;
            PostName = inRow["PostName"] as String;
            SiteName = inRow["SiteName"] as String;
            ContractName = inRow["ContractName"] as String;
            ClientName = inRow["ClientName"] as String;
        }

        public void Add(CPAConflict inConflict)
        {
            if (Conflicts == null)
                Conflicts = new List<CPAConflict>();

            Conflicts.Add(inConflict);
        }

        public static List<CPAConflict> PAConflictReport(ConnMgr inConnMgr)
        {
            List<CPAConflict> retval = new List<CPAConflict>(1000);

            // An exception in the query or in row conversion skips the rest, and the empty list is
            // returned.
            try
            {
                String sql = "SELECT " +
                    "sch_permassignments.DOW, " +
                    "FK_Assignments," +
                    "sch_permassignments.StartDate, " +
                    "sch_permassignments.EndDate," +
                    "employees.FirstName, " +
                    "employees.LastName," +
                    "sch_assignments.Name AS AssignmentName, " +
                    "sch_shifts.Name AS ShiftName, " +
                    "posts.Name AS PostName," +
                    "sites.Name AS SiteName, " +
                    "contracts.Name AS ContractName, " +
                    "clients.Name AS ClientName " +
                        "FROM sch_permassignments " +
                            "LEFT JOIN employees ON sch_permassignments.FK_Employees=employees.PK_Index " +
                            "LEFT JOIN sch_assignments ON sch_permassignments.FK_Assignments=sch_assignments.PK_Index " +
                            "LEFT JOIN sch_shifts ON sch_Assignments.FK_Shifts=sch_shifts.PK_Index " +
                            "LEFT JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
                            "LEFT JOIN sites ON posts.FK_Sites=sites.PK_Index " +
                            "LEFT JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
                            "LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index";

                Query query = new Query(inConnMgr, sql, "sch_permassignments", false);
                DataTable table = query.Run();
                query.Close();

                List<CPAConflict> conflicts = new List<CPAConflict>(table.Rows.Count);

                foreach (DataRow row in table.Rows)
                    conflicts.Add(new CPAConflict(row));

                // Each pair is visited twice, so a match lands in both rows' lists: rows with DOW
                // 3 and 2 on one key give 3 & 2 = 2, and each row gets the other.
                foreach (CPAConflict conflictA in conflicts)
                {
                    foreach (CPAConflict conflictB in conflicts)
                    {
                        // The identity check keeps a row from matching itself, since its flags
                        // always overlap its own.
                        if (conflictA != conflictB &&
                            conflictA.AssignmentKey == conflictB.AssignmentKey &&
                            (conflictA.DOW & conflictB.DOW) != 0)
                        {
                            conflictA.Add(conflictB);
                        }
                    }

                    // Rows with no match still have a null list and are left out.
                    if (conflictA.Conflicts != null)
                        retval.Add(conflictA);
                }
            }
            catch(Exception ex)
            {
                String eMsg = ex.Message;
            }

            return retval;
        }
    }
}
