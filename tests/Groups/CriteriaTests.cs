using Xunit;

namespace HQ.Tests.Groups
{
    /// <summary>
    /// J72: a reusable criteria as Define Criteria stores it (criteria and criteria_dep rows),
    /// evaluated for employees the way triggers, group fields and reports use it.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class CriteriaTests
    {
        private readonly TestDatabase mDb;

        public CriteriaTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// "Employee / Active / Value True|False / Equal", the rows Define Criteria saved in a try.
        /// </summary>
        private static PrimaryKey ActiveCriteria(ConnMgr inConnMgr, bool inValue)
        {
            PrimaryKey key = GroupsData.Insert(inConnMgr, "criteria", "Name", inValue ? "Active staff" : "Not active",
                "SystemTag", "GLOBAL", "Operation", (int)CriteriaSys.Criteria.EOperation.eAnd, "Negate", 0, "IsGlobal", 1, "Deprecated", 0);
            GroupsData.Insert(inConnMgr, "criteria_dep", "FK_Criteria", key, "Owner", 1 /* employee */, "Test", 100 /* eActive */,
                "Operation", 1 /* eEqual */, "ValueType", 1 /* bool */, "Value", inValue ? "True" : "False");
            return key;
        }

        [Fact]
        public void ActiveTest_PassesActiveEmployeesOnly_AndFalseTurnsItRound()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey active = GroupsData.NewEmployee(connMgr, "Carol", "Cole", Employee.EStatus.eActive);
            PrimaryKey onLeave = GroupsData.NewEmployee(connMgr, "Dan", "Drew", Employee.EStatus.eOnLeave);
            PrimaryKey gone = GroupsData.NewEmployee(connMgr, "Eve", "East", Employee.EStatus.eTerminated);
            PrimaryKey isActive = ActiveCriteria(connMgr, true);
            PrimaryKey notActive = ActiveCriteria(connMgr, false);

            Assert.True(CriteriaSys.Criteria.Evaluate(connMgr, isActive, active, null));
            Assert.True(CriteriaSys.Criteria.Evaluate(connMgr, isActive, onLeave, null));
            Assert.False(CriteriaSys.Criteria.Evaluate(connMgr, isActive, gone, null));

            Assert.False(CriteriaSys.Criteria.Evaluate(connMgr, notActive, active, null));
            Assert.True(CriteriaSys.Criteria.Evaluate(connMgr, notActive, gone, null));
        }
    }
}
