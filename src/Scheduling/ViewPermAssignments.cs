/*
 * Lists permanent assignments, either all of them or only those tied to one employee, shift, site
 * or contract, and hides the rows the caller's permission records do not cover. LoadData runs once
 * from the constructor. It attaches a PAData to each list item it adds. The context-menu handlers
 * edit that PAData for a single selected row. Save then writes it to sch_permassignments and
 * UpdateUI refreshes the row's cells. Deletions work on every selected row, and HasDeletions
 * reports to the caller whether any were made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ.Scheduling
{
    public partial class ViewPermAssignments : Form
    {
        /// <summary>
        /// Per-row editable state stored on the list item, so edits can be saved without reading
        /// the database again. CurDOW is the assignment's own day-of-week value, and AllowedDOW
        /// comes from its shift and is passed to ChooseDOW. A null date or time means the column
        /// was null, and Save writes it back as null.
        /// </summary>
        private class PAData
        {
            public Shift.EDOW CurDOW { get; set; }
            public Shift.EDOW AllowedDOW { get; set; }
            public DateTime? StartDate { get; set; }
            public TimeSpan? StartTime { get; set; }
            public DateTime? EndDate { get; set; }
            public TimeSpan? EndTime { get; set; }
        }

        private ConnMgr mConnMgr;
        private PrimaryKey mKey;
        private PrimaryKey.EOwner mOwner;
        /// <summary>
        /// Holds Permission objects; LoadData uses them to decide which rows appear.
        /// </summary>
        private ArrayList mPermRecords;

        /// <summary>
        /// Set by DoDelete and never cleared.
        /// </summary>
        private bool mHasDeletions = false;

        /// <summary>
        /// With owner eUnknown, LoadData adds no WHERE clause. Every permanent assignment is
        /// queried and then trimmed only by the permission records.
        /// </summary>
        public ViewPermAssignments(ConnMgr inConnMgr, ArrayList inPermRecords)
        {
            InitializeComponent();

            StringSorter ss = new StringSorter(lv_Assignments, 0, true);
            DateSorter ds = new DateSorter(lv_Assignments, 0, 1, 2);

            mConnMgr = inConnMgr;
            mKey = null;
            mOwner = PrimaryKey.EOwner.eUnknown;

            mPermRecords = inPermRecords;

            LoadData();
        }

        /// <summary>
        /// inOwner chooses the column that inKey is compared with. Any owner other than employee,
        /// shift, site or contract leaves the query unfiltered and inKey unused.
        /// </summary>
        public ViewPermAssignments(ConnMgr inConnMgr, PrimaryKey inKey, PrimaryKey.EOwner inOwner, ArrayList inPermRecords)
        {
            InitializeComponent();

            StringSorter ss = new StringSorter(lv_Assignments, 0, true);
            DateSorter ds = new DateSorter(lv_Assignments, 0, 1, 2);

            mConnMgr = inConnMgr;
            mKey = inKey;
            mOwner = inOwner;
            mPermRecords = inPermRecords;

            LoadData();
        }

        public bool HasDeletions
        {
            get { return mHasDeletions; }
        }

        private void LoadData()
        {
            // An empty permission list returns before querying, so the list view stays empty.
            if (mPermRecords.Count == 0)
                return;

            // The INNER JOINs drop any assignment whose employee, shift, post, site, contract or
            // client row is missing. Only the assignment join is LEFT, so a null FK_Assignments
            // still shows, with an empty Assignment cell. The three division keys feed the
            // division fallback below.
            string query = "SELECT sch_permassignments.PK_Index, " +
                "sch_permassignments.StartDate, " +
                "sch_permassignments.EndDate, " +
                "sch_permassignments.StartTime, " +
                "sch_permassignments.EndTime, " +
                "sch_permassignments.DOW, " +
                "employees.FirstName, " +
                "employees.LastName, " +
                "sch_assignments.Name AS Assignment, " +
                "sch_shifts.DOW AS AllowedDOW, " +
                "sch_shifts.Name AS Shift, " +
                "sch_shifts.PK_Index AS ShiftKey, " +
                "posts.Name AS Post, " +
                "posts.PK_Index AS PostKey, " +
                "sites.Name AS Site, " +
                "sites.PK_Index AS SiteKey, " +
                "contracts.Name AS Contract, " +
                "contracts.PK_Index AS ContractKey, " +
                "clients.Name AS Client, " +
                "clients.PK_Index AS ClientKey, " +
                "sites.FK_Divisions AS SDivKey, " +
                "contracts.FK_Divisions AS ConDivKey, " +
                "clients.FK_Divisions AS CDivKey " +
                "FROM sch_permassignments " +
                    "INNER JOIN employees ON sch_permassignments.FK_Employees=employees.PK_Index " +
                    "LEFT JOIN sch_assignments ON sch_permassignments.FK_Assignments=sch_assignments.PK_Index " +
                    "INNER JOIN sch_shifts ON sch_permassignments.FK_Shifts=sch_shifts.PK_Index " +
                    "INNER JOIN posts ON sch_shifts.FK_Posts=posts.PK_Index " +
                    "INNER JOIN sites ON posts.FK_Sites=sites.PK_Index " +
                    "INNER JOIN contracts ON sites.FK_Contracts=contracts.PK_Index " +
                    "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index";
            string where = "";

            // Site and contract filters compare the joined tables along the chain shift, post,
            // site, contract.
            switch (mOwner)
            {
                case PrimaryKey.EOwner.eEmployee:
                    where = "sch_permassignments.FK_Employees=@Key";
                    break;
                case PrimaryKey.EOwner.eShift:
                    where = "sch_permassignments.FK_Shifts=@Key";
                    break;
                case PrimaryKey.EOwner.eSite:
                    where = "sites.PK_Index=@Key";
                    break;
                case PrimaryKey.EOwner.eContract:
                    where = "contracts.PK_Index=@Key";
                    break;
            }

            if (where.Length > 0)
                query += " WHERE " + where;

            Query q = new Query(mConnMgr, query, "sch_permassignments",false);

            // @Key is bound only when a WHERE clause was appended, so the parameters match the
            // query text.
            if (where.Length > 0)
                q.AddInputParameter("@Key", mKey);

            DataTable res = q.Run();

            foreach (DataRow row in res.Rows)
            {
                // checkDiv is set when any permission has AllDivisions. In that case the row skips
                // all matching below and is shown.
                bool checkDiv = false;

                foreach (Permission p in mPermRecords)
                {
                    if (p.AllDivisions)
                    {
                        checkDiv = true;
                        break;
                    }

                }

                if (!checkDiv)
                {
                    bool matched = false;

                    // Each permission is tested only at its most specific non-null level: Post,
                    // then Site, then Contract, then Client, and Division only when all four are
                    // null. Example: a permission with Site S and Contract C matches rows at site
                    // S. It does not match a row under contract C at another site, because the
                    // Contract test is never reached.
                    foreach (Permission p in mPermRecords)
                    {
                        PrimaryKey key = new PrimaryKey(row, "PostKey");

                        if ((p.Post != null) && (p.Post == key))
                        {
                            matched = true;
                            break;
                        }
                        else if (p.Post == null)
                        {
                            key = new PrimaryKey(row, "SiteKey");
                            if ((p.Site != null) && (p.Site == key))
                            {
                                matched = true;
                                break;
                            }
                            else if (p.Site == null)
                            {
                                key = new PrimaryKey(row, "ContractKey");
                                if ((p.Contract != null) && (p.Contract == key))
                                {
                                    matched = true;
                                    break;
                                }
                                else if (p.Contract == null)
                                {
                                    key = new PrimaryKey(row, "ClientKey");
                                    if ((p.Client != null) && (p.Client == key))
                                    {
                                        matched = true;
                                        break;
                                    }
                                    else if (p.Client == null)
                                    {
                                        // The row's division is the first non-null of the site,
                                        // contract and client division keys, and only that one is
                                        // compared. Example: SDivKey 3 and CDivKey 5 give a row
                                        // that a Division 5 permission does not match.
                                        if (!row.IsNull("SDivKey"))
                                        {
                                            key = new PrimaryKey(row, "SDivKey");

                                            if ((p.Division != null) && (p.Division == key))
                                            {
                                                matched = true;
                                                break;
                                            }
                                        }
                                        else if (!row.IsNull("ConDivKey"))
                                        {
                                            key = new PrimaryKey(row, "ConDivKey");

                                            if ((p.Division != null) && (p.Division == key))
                                            {
                                                matched = true;
                                                break;
                                            }
                                        }
                                        else if (!row.IsNull("CDivKey"))
                                        {
                                            key = new PrimaryKey(row, "CDivKey");

                                            if ((p.Division != null) && (p.Division == key))
                                            {
                                                matched = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Rows matched by no permission are skipped.
                    if (!matched)
                        continue;
                }

                PAData pad = new PAData();

                // AllowedDOW and DOW are cast straight from int, so a null in either throws.
                pad.AllowedDOW = (Shift.EDOW)(int)row["AllowedDOW"];

                // Start text is the short date, then a space and the time. A row with only a time
                // gets text that begins with a space.
                string start = "";

                if (!row.IsNull("StartDate"))
                {
                    start = ((DateTime)row["StartDate"]).ToShortDateString();
                    pad.StartDate = new DateTime?((DateTime)row["StartDate"]);
                }

                if (!row.IsNull("StartTime"))
                {
                    start += " " + ((TimeSpan)row["StartTime"]).ToString();
                    pad.StartTime = new TimeSpan?((TimeSpan)row["StartTime"]);
                }

                string end = "";

                if (!row.IsNull("EndDate"))
                {
                    // The end date keeps a trailing space, and the time adds another before it, so
                    // a date plus time shows two spaces between them. UpdateUI builds the same
                    // format.
                    end = ((DateTime)row["EndDate"]).ToShortDateString() + " ";
                    pad.EndDate = new DateTime?((DateTime)row["EndDate"]);
                }

                if (!row.IsNull("EndTime"))
                {
                    end = end + " " + ((TimeSpan)row["EndTime"]).ToString();
                    pad.EndTime = new TimeSpan?((TimeSpan)row["EndTime"]);
                }

                Shift.EDOW DOW = (Shift.EDOW)(int)row["DOW"];
                string DOWStr = Shift.DOWString(DOW);

                pad.CurDOW = DOW;

                // The order must match the column headers: employee, start, end, DOW, assignment,
                // shift, post, site, contract. UpdateUI rewrites sub-items 1 to 3 by index.
                string[] items = {
                    string.Format("{0}, {1}",row["LastName"],row["FirstName"]),
                    start,
                    end,
                    DOWStr,
                    row["Assignment"] as string,
                    row["Shift"] as string,
                    row["Post"] as string,
                    row["Site"] as string,
                    row["Contract"] as string
                };

                // The item is built from the row, and its Key is what DoDelete and Save use to
                // address the record.
                PKListItem<PAData> lvi = new PKListItem<PAData>(row, items);

                lvi.Data = pad;

                lv_Assignments.Items.Add(lvi);
            }
        }

        private void b_Delete_Click(object sender, EventArgs e)
        {
            DoDelete();
        }

        /// <summary>
        /// Needs a selection and a Yes answer; No is the default button. One NonQuery is reused:
        /// Reset swaps in the DELETE text for each selected row, the row's key supplies the WHERE
        /// parameters, and the item is removed from the list right after its delete runs.
        /// </summary>
        private void DoDelete()
        {
            if (lv_Assignments.SelectedItems.Count == 0)
                return;

            if(MessageBox.Show(this,SchedulingLocalization.s_DelPA,SchedulingLocalization.s_DelPATitle,
                MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2) == DialogResult.No)
                return;

            string query = "DELETE FROM sch_permassignments WHERE " + PrimaryKey.WhereClause;
            NonQuery nq = new NonQuery(mConnMgr);

            foreach (PKListItem lvi in lv_Assignments.SelectedItems)
            {
                nq.Reset(query);

                lvi.Key.AddWhereParms(nq);

                nq.Run();

                lv_Assignments.Items.Remove(lvi);
            }

            nq.Close();

            // Read by callers through HasDeletions.
            mHasDeletions = true;
        }

        private void mi_Delete_Click(object sender, EventArgs e)
        {
            DoDelete();
        }

        /// <summary>
        /// Writes DOW and all four date and time fields, whichever one was edited, so PAData must
        /// hold the row's full current state. Empty values go through the PrimaryKey overload as
        /// null.
        /// </summary>
        private void Save(PKListItem<PAData> inLVI)
        {
            string query = "UPDATE sch_permassignments SET DOW=@DOW," +
                "StartDate=@StartDate, " +
                "StartTime=@StartTime," +
                "EndDate=@EndDate, " +
                "EndTime=@EndTime " +
                "WHERE " + PrimaryKey.WhereClause;

            NonQuery nq = new NonQuery(mConnMgr,query);

            inLVI.Key.AddWhereParms(nq);

            nq.AddInputParameter("@DOW", (int)inLVI.Data.CurDOW);

            if (!inLVI.Data.StartDate.HasValue)
                nq.AddInputParameter("@StartDate", (PrimaryKey)null);
            else
                nq.AddInputParameter("@StartDate", inLVI.Data.StartDate.Value);

            if (!inLVI.Data.StartTime.HasValue)
                nq.AddInputParameter("@StartTime", (PrimaryKey)null);
            else
                nq.AddInputParameter("@StartTime", inLVI.Data.StartTime.Value);

            if (!inLVI.Data.EndDate.HasValue)
                nq.AddInputParameter("@EndDate", (PrimaryKey)null);
            else
                nq.AddInputParameter("@EndDate", inLVI.Data.EndDate.Value);

            if (!inLVI.Data.EndTime.HasValue)
                nq.AddInputParameter("@EndTime", (PrimaryKey)null);
            else
                nq.AddInputParameter("@EndTime", inLVI.Data.EndTime.Value);

            nq.Run();
            nq.Close();
        }

        /// <summary>
        /// Rebuilds the start, end and DOW cells from PAData. It reads StartDate.Value without
        /// checking, so StartDate must have a value. A row loaded with a null start date throws
        /// here after an end or DOW edit.
        /// </summary>
        private void UpdateUI(PKListItem<PAData> inLVI)
        {
            string start = inLVI.Data.StartDate.Value.ToShortDateString();

            if (inLVI.Data.StartTime.HasValue)
                start = start + " " + inLVI.Data.StartTime.Value.ToString();

            string end = "";

            if (inLVI.Data.EndDate.HasValue)
                end = inLVI.Data.EndDate.Value.ToShortDateString() + " ";

            if (inLVI.Data.EndTime.HasValue)
                end = end + " " + inLVI.Data.EndTime.Value.ToString();

            string dow = Shift.DOWString(inLVI.Data.CurDOW);

            inLVI.SubItems[1].Text = start;
            inLVI.SubItems[2].Text = end;
            inLVI.SubItems[3].Text = dow;
        }

        /// <summary>
        /// Acts only when exactly one row is selected. The dialog opens with the current values,
        /// and Cancel changes nothing. A start date is required: an empty one shows a message and
        /// leaves the row and database unchanged. The time may be cleared.
        /// </summary>
        private void mi_Start_Click(object sender, EventArgs e)
        {
            if (lv_Assignments.SelectedItems.Count != 1)
                return;

            PKListItem<PAData> lvi = (PKListItem<PAData>)lv_Assignments.SelectedItems[0];

            GetOneDate god = new GetOneDate(SchedulingLocalization.s_SelStartDateTime,lvi.Data.StartDate,lvi.Data.StartTime);

            if (god.ShowDialog(this) == DialogResult.Cancel)
                return;

            if (!god.GetDate.HasValue)
            {
                MessageBox.Show(this, SchedulingLocalization.s_PAStartReq, SchedulingLocalization.s_CannotSave);
                return;
            }

            lvi.Data.StartDate = god.GetDate;
            lvi.Data.StartTime = god.GetTime;

            Save(lvi);

            UpdateUI(lvi);
        }

        /// <summary>
        /// Unlike the start, the end date and time may both come back empty. They are then saved as
        /// nulls, and the End cell shows blank.
        /// </summary>
        private void mi_End_Click(object sender, EventArgs e)
        {
            if (lv_Assignments.SelectedItems.Count != 1)
                return;

            PKListItem<PAData> lvi = (PKListItem<PAData>)lv_Assignments.SelectedItems[0];

            GetOneDate god = new GetOneDate(SchedulingLocalization.s_SelEndDateTime, lvi.Data.EndDate, lvi.Data.EndTime);

            if (god.ShowDialog(this) == DialogResult.Cancel)
                return;

            lvi.Data.EndDate = god.GetDate;
            lvi.Data.EndTime = god.GetTime;

            Save(lvi);

            UpdateUI(lvi);
        }

        /// <summary>
        /// ChooseDOW receives the current day value and the days the shift allows. GetDOW's result
        /// becomes CurDOW and is saved as an int.
        /// </summary>
        private void mi_DOW_Click(object sender, EventArgs e)
        {
            if (lv_Assignments.SelectedItems.Count != 1)
                return;

            PKListItem<PAData> lvi = (PKListItem<PAData>)lv_Assignments.SelectedItems[0];

            ChooseDOW cd = new ChooseDOW(lvi.Data.CurDOW, lvi.Data.AllowedDOW);

            if (cd.ShowDialog(this) == DialogResult.Cancel)
                return;

            lvi.Data.CurDOW = cd.GetDOW();

            Save(lvi);

            UpdateUI(lvi);
        }


    }
}
