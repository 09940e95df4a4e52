/*
 * Lists active employees, plus terminated ones who are still Enrolled, with their insurance
 * enrollment in a maximized window, and lets the user filter by plan and division and change the
 * selected person's enrollment. The constructor wires sorting and search, then loads the division
 * menu, then the plan box, then the list. LoadData rebuilds the list from one SQL query whenever
 * the plan box or division menu changes and after each enrollment change. Plan box items carry
 * InsPlan objects whose probation periods LoadData reads to label people with no enrollment, so
 * LoadPlans must run before LoadData. A static routine builds enrollment rows from
 * group-membership data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using HQ.DevSupport;
using HQ.App;
using Syncfusion.HtmlConverter;

namespace HQ.HR {
public partial class InsuranceMgr : Form {
    private ConnMgr             mConnMgr;
    /// <summary>
    /// Recreated by LoadData, which adds each list view item to it as well.
    /// </summary>
    private List<PKListItem>    mEnrollments;
    /// <summary>
    /// Null until a division is picked in the menu; while null, LoadData adds no division filter to
    /// its query.
    /// </summary>
    private PrimaryKey          mDivision;

    public InsuranceMgr(ConnMgr inConnMgr) {
        InitializeComponent();
        mConnMgr = inConnMgr;
        new MultiSorter(this.lv_Enrollments, 1, new StringSorter(true), 3, new DateSorter(new int[] { 3, 5 }));
        SearchManager sManager = new SearchManager(this.tb_Search, 3);
        sManager.DoSearch += new SearchManager.SearchManagerDelegate(this.DoSearch);

        LoadDivisions();
        // LoadPlans must come first: LoadData reads the selected plan and every plan's
        // ProbationPeriod from cb_Plan's items.
        this.LoadPlans();
        this.LoadData();
    }
    private void DoSearch(object inSearchField, string inText) {
    }
    private void LoadDivisions() {
        PrimaryKey  currentDivision;

        // HandleDivision is passed so that picking a division entry in cb_Division calls it.
        Division.LoadDivisions(mConnMgr, this.cb_Division, true, HandleDivision, out currentDivision);
    }
    private void HandleDivision(object sender, System.EventArgs e) {
        // Clicks from any other sender type are ignored.
        NORDADEXMenuItem item = sender as NORDADEXMenuItem;
        if (item == null) {
            return;
        }

        // Clears every entry's check so that only the picked division shows one afterwards.
        foreach(object o in this.cb_Division.DropDownItems) {
            if (o is ToolStripMenuItem) {
                ((ToolStripMenuItem)o).Checked = false;
            }
        }

        this.mDivision = item.Key;
        item.Checked = true;
        // The new mDivision value takes effect only through this reload.
        this.LoadData();
    }

    private void LoadPlans() {
        this.cb_Plan.Items.Clear();

        // Only available plans are offered, ordered by name.
        string sqlStr  = @"SELECT * FROM insurance_plans WHERE Available=@Available ORDER BY Name";
        Query query = new Query(mConnMgr, sqlStr, "insurance_plans", false);
        query.AddInputParameter("@Available", true);
        DataTable dTable = query.Run();

        query.Close();

        // The <Everyone> item comes first; LoadData treats an item with null Data as no plan
        // filter, and the probation loop skips it.
        this.cb_Plan.Items.Add(new PKListItem<InsPlan>("<Everyone>"));
        // Setting SelectedIndex raises SelectedIndexChanged, which runs LoadData while <Everyone>
        // is the only item; the constructor's later LoadData call sees the full plan list.
        this.cb_Plan.SelectedIndex = 0;

        foreach (DataRow row in dTable.Rows) {
            InsPlan plan = new InsPlan(row);

            PKListItem<InsPlan> item = new PKListItem<InsPlan>(plan.Key, plan.Name);

            // LoadData later reads this plan's Key for filtering and its ProbationPeriod for the
            // probation labels.
            item.Data = plan;
            this.cb_Plan.Items.Add(item);
        }
    }
    private void LoadData() {
        this.lv_Enrollments.Items.Clear();
        this.mEnrollments = new List<PKListItem>();

        InsPlan plan = null;

        // With <Everyone> selected, plan stays null and no plan filter is added.
        if (this.cb_Plan.SelectedIndex >= 0) {
            plan = ((PKListItem<InsPlan>)this.cb_Plan.SelectedItem).Data;
        }

        // Left joins keep employees who have no enrollment row, giving NULL plan columns.
        // Employees of the given classification are kept when their status is below Terminated, or
        // when they are Terminated and still Enrolled. An employee with several enrollment rows
        // appears once per row.
        string sqlStr = @"SELECT employees.PK_Index, divisions.Prefix, FirstName, LastName, MiddleName, employees.Status AS EmpStatus, HireDate,FK_InsurancePlan AS PlanKey, insurance_plans.Name AS PlanName,insurance_enrollments.Status AS PlanStatus, StartDate, insurance_enrollments.Comments FROM employees INNER JOIN divisions ON divisions.PK_Index=employees.FK_Divisions LEFT JOIN insurance_enrollments ON insurance_enrollments.FK_Employees=employees.PK_Index LEFT JOIN insurance_plans ON insurance_enrollments.FK_InsurancePlan=insurance_plans.PK_Index WHERE Classification=@Classification AND (employees.Status<@Status OR (employees.Status=@Status AND insurance_enrollments.Status=@Enrolled))";

        if (plan != null) {
            // This condition also drops employees with no enrollment row, since their NULL plan
            // key never equals @ThePlan.
            sqlStr += " AND FK_InsurancePlan=@ThePlan";
        }
        if (this.mDivision != (PrimaryKey)null) {
            sqlStr += " AND employees.FK_Divisions=@DivKey";
        }
        Query query = new Query(mConnMgr, sqlStr, "employees", false);
        query.AddInputParameter("@Status", (int)Employee.EStatus.eTerminated);
        query.AddInputParameter("@Classification", (int)Employee.EClassification.eEmployee);
        query.AddInputParameter("@Enrolled", (int)EEnrollmentStatus.eEnrolled);
        if (plan != null) {
            query.AddInputParameter("@ThePlan", plan.Key);
        }
        if (this.mDivision != (PrimaryKey)null) {
            query.AddInputParameter("@DivKey", this.mDivision);
        }
        DataTable dTable = query.Run();
        query.Close();

        foreach (DataRow row in dTable.Rows) {
            string      status = "";
            string      date   = "";
            int         index  = 0;
            // A NULL PlanStatus, from an employee with no enrollment row, is read as NotEnrolled.
            // eUnknown or any other value matches no case below and leaves the status column
            // empty.
            EEnrollmentStatus s = (EEnrollmentStatus)(row.IsNull("PlanStatus") ? (int)EEnrollmentStatus.eNotEnrolled : (int)row["PlanStatus"]);
            switch (s) {
                case EEnrollmentStatus.ePending:
                    status = "Pending";
                    break;
                case EEnrollmentStatus.eWaived:
                    status = "Waived";
                    break;
                case EEnrollmentStatus.eNotEnrolled:
                    status = "Not Enrolled";
                    break;
                case EEnrollmentStatus.eEnrolled:
                    status = "Enrolled";
                    break;
                case EEnrollmentStatus.eDropped:
                    status = "Dropped";
                    break;
            }
            // Image index 1 marks not enrolled. Days since hire are compared with each plan's
            // ProbationPeriod. With hire 40 days ago and a period of 45: 40 < 45, but 47 >= 45
            // gives "will expire soon" and a date of hire plus 45 days; a period of 30 gives
            // "expired" and stops the loop.
            if (s == EEnrollmentStatus.eNotEnrolled) {
                index = 1;
                DateTime hireDate = (DateTime)row["HireDate"];
                TimeSpan d = DateTime.Today - hireDate.Date;
                int dInt = (int)d.TotalDays;
                int ndInt = dInt + 7;

                // The loop stops at the first plan whose period has passed; otherwise each later
                // plan overwrites status and date, so the last plan in the box decides.
                foreach (PKListItem<InsPlan> planItem in this.cb_Plan.Items) {
                    if (planItem.Data != null) {
                        if (dInt >= planItem.Data.ProbationPeriod) {
                            index = 3;
                            status = "Probationary period has expired";
                            break;
                        }
                        if (ndInt >= planItem.Data.ProbationPeriod) {
                            index = 3;
                            status = "Probationary period will expire soon";
                            date = hireDate.AddDays(planItem.Data.ProbationPeriod).ToShortDateString();
                        } else {
                            status = "Probation";
                            date = hireDate.AddDays(planItem.Data.ProbationPeriod).ToShortDateString();
                        }
                    }
                }
            }

            // A terminated employee's row overrides any label set above, including the probation
            // labels, with image index 2.
            if ((int)(long)row["EmpStatus"] == (int)Employee.EStatus.eTerminated) {
                status = "Inactive Employee";
                index = 2;
            }

            // Order matches the designer columns: icon (blank), name as "Last, First Middle",
            // division prefix, plan, start date, status, status end date, comments.
            string[] inList = {"", string.Format("{0}, {1} {2}", row["LastName"], row["FirstName"], row["MIddleName"]),
                row.IsNull("Prefix") ? "" : row["Prefix"] as string,
                row.IsNull("PlanName") ? "" : row["PlanName"] as string,
                row.IsNull("StartDate") == false ? ((DateTime)row["StartDate"]).ToShortDateString() : "",
                status, date, row["Comments"] as string
            };

            PKListItem<PrimaryKey> item = new PKListItem<PrimaryKey>(row, inList);
            // Data holds the plan key when the row has one; SetEnrollment reads it back and
            // refuses Enroll when it is null.
            if (row.IsNull("PlanKey") == false) {
                    item.Data = new PrimaryKey(row, "PlanKey", PrimaryKey.EOwner.eUnknown);
            }
            // Indexes into il_Enrollments: 0 default, 1 not enrolled, 2 inactive, 3 probation
            // ended or ending within 7 days.
            item.ImageIndex = index;
            this.lv_Enrollments.Items.Add(item);
            this.mEnrollments.Add(item);
        }
    }
    /// <summary>
    /// Built from an insurance_plans row. A NULL ProbationPeriod fails the int cast.
    /// </summary>
    private class InsPlan {
        public PrimaryKey Key { get; private set; }
        public string Name { get; private set; }
        public string Descr { get; private set; }
        public int ProbationPeriod { get; private set; }

        public InsPlan(DataRow inRow) {
            this.Key = new PrimaryKey(inRow, PrimaryKey.EOwner.eUnknown);
            this.Name = inRow["Name"] as string;
            this.Descr = inRow["Descr"] as string;
            this.ProbationPeriod = (int)inRow["ProbationPeriod"];
        }
    }
    /// <summary>
    /// Every plan change, including the one LoadPlans makes, rebuilds the list.
    /// </summary>
    private void cb_Plan_SelectedIndexChanged(object sender, System.EventArgs e) {
        this.LoadData();
    }

    private void b_EditPerson_Click(object sender, EventArgs e) {
        if (this.lv_Enrollments.SelectedItems.Count == 0) {
            return;
        }

        // Only the first selected row is opened; the item's Key is passed as the employee key.
        EditEmployee.GetWindow(((PKListItem<PrimaryKey>)(object)this.lv_Enrollments.SelectedItems[0]).Key, mConnMgr, MainForm.sMainForm);
    }

    /// <summary>
    /// Stored as int in insurance_enrollments.Status; LoadData compares against eEnrolled and maps
    /// each value to a label.
    /// </summary>
    public enum EEnrollmentStatus {
        eUnknown = 0,
        eNotEnrolled = 10,
        ePending = 20,        // e.g., App coming.
        eEnrolled = 100,
        eWaived = 200,        // Declined offer of benefits
        eDropped = 300,       // Was enrolled, but no-longer is.
    };

    /// <summary>
    /// Stored as int in insurance_enrollments.ReasonCode by SetEnrollment and ImportOriginalGroup.
    /// </summary>
    public enum EReasonCode {
        eUnknown = 0,
        eNewHire = 10,
        eOpenEnrollment = 20,
        eLifeEvent = 30,
        eTermination = 100,
    };

    /// <summary>
    /// Bit flags meant to be combined, e.g. eEmployee | eSpouse = 3.
    /// </summary>
    [Flags]
    public enum ERelationships {
        eNone = 0,
        eEmployee = 1 << 0,
        eSpouse = 1 << 1,
        eChildren = 1 << 2,
    };

    #region M1NT
    /// <summary>
    /// The toolbar buttons and the context menu items share these three handlers.
    /// </summary>
    private void b_Enroll_Click(object sender, EventArgs e) {
        SetEnrollment(EEnrollmentStatus.eEnrolled);
    }

    private void b_Waive_Click(object sender, EventArgs e) {
        SetEnrollment(EEnrollmentStatus.eWaived);
    }

    private void b_Drop_Click(object sender, EventArgs e) {
        SetEnrollment(EEnrollmentStatus.eDropped);
    }

    /// <summary>
    /// Sets the selected employee's insurance_enrollments row (one a person, as the conversion
    /// writes them) in its own plan (the Plan box only filters the list). Enroll and Waive start it
    /// today; Enroll needs a plan, and a Waive with no row adds one (a New Hire) with no plan. Drop
    /// ends the row today, stored as the conversion stores drops: Dropped with a Termination reason.
    /// </summary>
    private void SetEnrollment(EEnrollmentStatus inStatus) {
        if (this.lv_Enrollments.SelectedItems.Count == 0) {
            return;
        }
        PKListItem<PrimaryKey> item = (PKListItem<PrimaryKey>)(object)this.lv_Enrollments.SelectedItems[0];
        // The plan key comes from the row's current enrollment, so a person is re-enrolled or
        // waived in that same plan.
        PrimaryKey planKey = item.Data;
        bool drop = inStatus == EEnrollmentStatus.eDropped;
        // A row with no plan cannot be enrolled, because there is no plan to write.
        if (planKey == (PrimaryKey)null && inStatus == EEnrollmentStatus.eEnrolled) {
            return;
        }
        // Drop gives Termination; otherwise no plan gives NewHire and an existing plan gives
        // OpenEnrollment.
        EReasonCode rCode = drop ? EReasonCode.eTermination : (planKey == (PrimaryKey)null ? EReasonCode.eNewHire : EReasonCode.eOpenEnrollment);
        // The UPDATE always runs first and changes every row of the employee; the INSERT runs
        // second, only if the loop doesn't stop.
        string[] sqlStrs = { drop ? "UPDATE insurance_enrollments SET Status=@Status, EndDate=@Today, ReasonCode=@ReasonCode WHERE FK_Employees=@FK_Employees"
            : "UPDATE insurance_enrollments SET FK_InsurancePlan=@FK_InsurancePlan, Status=@Status, StartDate=@Today, EndDate=NULL, ReasonCode=@ReasonCode WHERE FK_Employees=@FK_Employees",
            "INSERT insurance_enrollments SET FK_Employees=@FK_Employees, FK_InsurancePlan=@FK_InsurancePlan, Status=@Status, StartDate=@Today, ReasonCode=@ReasonCode" };
        NonQuery nQuery = new NonQuery(mConnMgr);
        foreach (string sqlStr in sqlStrs) {
            nQuery.Reset(sqlStr);
            // Reset clears the prior statement, so all parameters are added again for each
            // statement.
            nQuery.AddInputParameter("@FK_Employees", item.Key);
            nQuery.AddInputParameter("@FK_InsurancePlan", planKey);
            nQuery.AddInputParameter("@Status", (int)inStatus);
            nQuery.AddInputParameter("@Today", DateTime.Today);
            nQuery.AddInputParameter("@ReasonCode", (int)rCode);
            // A positive Run result from the UPDATE stops the loop; a Drop also stops after the
            // UPDATE, so it never inserts a row. A Waive that finds no row falls through to the
            // INSERT with a null plan.
            if (nQuery.Run() > 0 || drop) {
                break;
            }
        }
        nQuery.Close();
        // Reloading shows the new status and clears the selection.
        this.LoadData();
    }
    #endregion

    #region Conversion
    /// <summary>
    /// Removes only the first item whose Key matches; returning right after Remove keeps the
    /// foreach from continuing over the changed list.
    /// </summary>
    private static void RemoveEmployee(List<PKListItem> emps, PrimaryKey empkey) {
        foreach (PKListItem item in emps) {
            if (item.Key == empkey) {
                emps.Remove(item);
                return;
            }
        }
    }
    private static void ImportOriginalGroup(ConnMgr mConnMgr, List<PKListItem> inEmployees) {
        // Works on a copy so the caller's list is not changed; what remains afterwards gets a
        // waived row.
        List<PKListItem> employees = new List<PKListItem>(inEmployees);
        // Left-joining deductions can return an employee more than once, and each returned row is
        // inserted.
        string selStr = @"SELECT empgroupmems.FK_Employees, HireDate, TermDate, employees.Status, empdeductions.StartDate,FirstName, LastName,(SELECT KeyValue FROM empgroupmemfields WHERE FK_EmpGroupMems=empgroupmems.PK_Index AND FK_EmpGroupFields=3110) AS EnrollmentStatus,(SELECT BoolValue FROM empgroupmemfields WHERE FK_EmpGroupMems=empgroupmems.PK_Index AND FK_EmpGroupFields=3138) AS AfterTax,(SELECT PK_Index FROM authorizations WHERE FK_AuthTypes=43 AND authorizations.FK_Employees=empgroupmems.FK_Employees) AS ProbationAuth FROM empgroupmems INNER JOIN employees ON empgroupmems.FK_Employees=employees.PK_Index LEFT JOIN empdeductions ON empdeductions.FK_Employees=empgroupmems.FK_Employees AND empdeductions.FK_DeductionTypes IN (20,21) WHERE empgroupmems.FK_Groups=407 ORDER BY LastName, FirstName";
        Query query = new Query(mConnMgr, selStr, "empgroupmems", false);
        DataTable dTable = query.Run();
        query.Close();

        selStr = @"INSERT insurance_enrollments SET FK_Employees=@FK_Employees, FK_InsurancePlan=@FK_InsurancePlan,RateOverride=@RateOverride, AfterTax=@AfterTax, StartDate=@StartDate, Status=@Status, EndDate=@EndDate,ReasonCode=@ReasonCode, Comments=@Comments";
        NonQuery nQuery = new NonQuery(mConnMgr);
        // Fixed plan-year bounds: the start date is the floor for every start date, and the end
        // date is the end date for anyone not terminated.
        DateTime origPlanStartDate = new DateTime(2015, 1, 1);
        DateTime origPlanEndDate = new DateTime(2015, 12, 31);
        foreach (DataRow row in dTable.Rows) {
            string cmnts = null;
            int empStatus = (int)(long)(row["Status"]);
            DateTime hireDate = (DateTime)row["HireDate"];
            DateTime startDate;
            if (row.IsNull("StartDate")) {
                // Without a deduction start date, coverage is taken to start 60 days after hire.
                startDate = hireDate.AddDays(60.0);
            } else {
                startDate = (DateTime)row["StartDate"];
            }
            PrimaryKey emp = new PrimaryKey(row, "FK_Employees", PrimaryKey.EOwner.eUnknown);
            DateTime planStartDate = origPlanStartDate;
            // Uses the later of the two dates. For example, a start 100 days into the plan year
            // stays as it is and gets NewHire below; an earlier start is raised to the year start
            // and gets OpenEnrollment.
            if (startDate > origPlanStartDate) {
                planStartDate = startDate;
            }
            // A terminated employee ends on TermDate; a NULL TermDate there fails the cast.
            DateTime planEndDate = empStatus == (int)Employee.EStatus.eTerminated ? (DateTime)row["TermDate"] : origPlanEndDate;
            EEnrollmentStatus enrollmentStatus = EEnrollmentStatus.eUnknown;
            EReasonCode rCode = planStartDate == origPlanStartDate ? EReasonCode.eOpenEnrollment : EReasonCode.eNewHire;
            long planKey = 1;
            // A missing group value is handled as 3058L, which maps to Waived.
            long groupEnrollmentStatus = row.IsNull("EnrollmentStatus") ? 3058L : (long)(decimal)row["EnrollmentStatus"];
            bool earlyOut = false;

            // Each code maps to Waived or to Enrolled in plan key 1 to 4; a code not listed leaves
            // status eUnknown and plan key 1.
            switch (groupEnrollmentStatus) {
                case 3051L:
                    enrollmentStatus = EEnrollmentStatus.eWaived;
                    break;
                case 3052L:
                    enrollmentStatus = EEnrollmentStatus.eWaived;
                    break;
                case 3054L:
                    enrollmentStatus = EEnrollmentStatus.eEnrolled;
                    planKey = 1L;
                    break;
                case 3055L:
                    enrollmentStatus = EEnrollmentStatus.eEnrolled;
                    planKey = 2L;
                    break;
                case 3056L:
                    enrollmentStatus = EEnrollmentStatus.eEnrolled;
                    planKey = 3L;
                    break;
                case 3057L:
                    enrollmentStatus = EEnrollmentStatus.eEnrolled;
                    planKey = 4L;
                    break;
                case 3058L:
                    enrollmentStatus = EEnrollmentStatus.eWaived;
                    break;
                case 3079L:
                    enrollmentStatus = EEnrollmentStatus.eWaived;
                    break;
                case 3080L:
                    enrollmentStatus = EEnrollmentStatus.eEnrolled;
                    planKey = 1L;
                    break;
                case 3081L:
                    enrollmentStatus = EEnrollmentStatus.eEnrolled;
                    planKey = 2L;
                    break;
                case 3082L:
                    enrollmentStatus = EEnrollmentStatus.eEnrolled;
                    planKey = 3L;
                    break;
                case 3083L:
                    enrollmentStatus = EEnrollmentStatus.eEnrolled;
                    planKey = 4L;
                    break;
                case 3085L:
                    enrollmentStatus = EEnrollmentStatus.eWaived;
                    break;
                case 3086L:
                    enrollmentStatus = EEnrollmentStatus.eWaived;
                    break;
                case 3087L:
                    // This code writes no row and takes the employee off the leftover list, so the
                    // final loop doesn't waive them either.
                    earlyOut = true;
                    RemoveEmployee(employees, emp);
                    break;
                case 3088L:
                    enrollmentStatus = EEnrollmentStatus.eWaived;
                    break;
            }
            if (earlyOut) {
                continue;
            }
            // An enrollment whose end date has passed is stored as Dropped with a Termination
            // reason.
            if (enrollmentStatus == EEnrollmentStatus.eEnrolled && planEndDate <= DateTime.Today) {
                enrollmentStatus = EEnrollmentStatus.eDropped;
                rCode = EReasonCode.eTermination;
            }
            nQuery.Reset(selStr);
            nQuery.AddInputParameter("@FK_Employees", emp);
            nQuery.AddInputParameter("@FK_InsurancePlan", planKey);
            nQuery.AddInputParameter("@RateOverride", (PrimaryKey)null);
            // AfterTax defaults to false when the column is missing or NULL.
            nQuery.AddInputParameter("@AfterTax", Query.ExtractBool(row, "AfterTax", false));
            nQuery.AddInputParameter("@StartDate", planStartDate);
            nQuery.AddInputParameter("@Status", (int)enrollmentStatus);
            nQuery.AddInputParameter("@EndDate", planEndDate);
            nQuery.AddInputParameter("@ReasonCode", (int)rCode);
            nQuery.AddInputParameter("@Comments", cmnts);
            nQuery.Run();

            // Handled employees are taken off the copy so the final loop skips them.
            RemoveEmployee(employees, emp);
        }
        // Everyone in the input list but not in the group gets a Waived row in plan 1 from the
        // plan-year start, with no end date and an OpenEnrollment reason.
        foreach (PKListItem emp in employees) {
            nQuery.Reset(selStr);
            nQuery.AddInputParameter("@FK_Employees", emp.Key);
            nQuery.AddInputParameter("@FK_InsurancePlan", 1);
            nQuery.AddInputParameter("@RateOverride", (PrimaryKey)null);
            nQuery.AddInputParameter("@AfterTax", false);
            nQuery.AddInputParameter("@StartDate", origPlanStartDate);
            nQuery.AddInputParameter("@Status", (int)EEnrollmentStatus.eWaived);
            nQuery.AddInputParameter("@EndDate", (PrimaryKey)null);
            nQuery.AddInputParameter("@ReasonCode", (int)EReasonCode.eOpenEnrollment);
            nQuery.AddInputParameter("@Comments", (PrimaryKey)null);
            nQuery.Run();
        }
        nQuery.Close();
    }
    #endregion
}
}
