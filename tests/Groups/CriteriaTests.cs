using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Groups
{
    /// <summary>
    /// J72: a reusable criteria made in Define Criteria (criteria and criteria_dep rows),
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

        private static void Pick(ComboBox inBox, string inText)
        {
            inBox.SelectedItem = inBox.Items.Cast<object>().First(i => i.ToString() == inText);
        }

        /// <summary>
        /// Define Criteria > Add: a global criteria named inName with one condition "Employee /
        /// Active / Equal / inValue", made as EditCriteria's Add button makes it (DefineCriteria on
        /// the criteria being edited), then Save.
        /// </summary>
        private static PrimaryKey ActiveCriteria(ConnMgr inConnMgr, string inName, bool inValue)
        {
            using (CriteriaSys.EditCriteria edit = new CriteriaSys.EditCriteria(inConnMgr, true, "GLOBAL"))
            {
                edit.Show();
                using (CriteriaSys.DefineCriteria dep = new CriteriaSys.DefineCriteria(inConnMgr, edit.Criteria))
                {
                    dep.Show();
                    Pick(GroupsData.Find<ComboBox>(dep, "cb_Type"), "Employee");
                    Pick(GroupsData.Find<ComboBox>(dep, "cb_Test"), "Active");
                    GroupsData.Find<ComboBox>(dep, "cb_Op").SelectedIndex = 0;
                    GroupsData.Find<RadioButton>(dep, inValue ? "rb_ValueTrue" : "rb_ValueFalse").Checked = true;
                    GroupsData.Find<Button>(dep, "b_Save").PerformClick();
                }
                GroupsData.Find<TextBox>(edit, "t_Name").Text = inName;
                GroupsData.Find<Button>(edit, "b_Save").PerformClick();
            }
            return new PrimaryKey(GroupsData.Rows(inConnMgr, "SELECT PK_Index FROM criteria WHERE Name=@N", "@N", inName)[0]);
        }

        [Fact]
        public void ActiveTest_PassesActiveEmployeesOnly_AndFalseTurnsItRound()
        {
            ConnMgr connMgr = mDb.AdminSession();
            AccessControl.Init(connMgr);   // as MainForm does at login
            PrimaryKey active = GroupsData.NewEmployee(connMgr, "Carol", "Cole", Employee.EStatus.eActive);
            PrimaryKey onLeave = GroupsData.NewEmployee(connMgr, "Dan", "Drew", Employee.EStatus.eOnLeave);
            PrimaryKey gone = GroupsData.NewEmployee(connMgr, "Eve", "East", Employee.EStatus.eTerminated);
            string tag = Guid.NewGuid().ToString("N").Substring(0, 6);
            PrimaryKey isActive = ActiveCriteria(connMgr, "Active staff " + tag, true);
            PrimaryKey notActive = ActiveCriteria(connMgr, "Not active " + tag, false);

            Assert.True(CriteriaSys.Criteria.Evaluate(connMgr, isActive, active, null));
            Assert.True(CriteriaSys.Criteria.Evaluate(connMgr, isActive, onLeave, null));
            Assert.False(CriteriaSys.Criteria.Evaluate(connMgr, isActive, gone, null));

            Assert.False(CriteriaSys.Criteria.Evaluate(connMgr, notActive, active, null));
            Assert.True(CriteriaSys.Criteria.Evaluate(connMgr, notActive, gone, null));
        }
    }
}
