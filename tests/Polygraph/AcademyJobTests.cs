using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.School;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// The Academy: J173 (window), J175 (scheduling a class), J176 (enrolling and grading).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class AcademyJobTests
    {
        private readonly TestDatabase mDb;

        public AcademyJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        private static object Data(object inItem, string inMember)
        {
            object data = inItem.GetType().GetProperty("Data")?.GetValue(inItem) ?? (inItem as Control)?.Tag;
            return data?.GetType().GetProperty(inMember)?.GetValue(data);
        }

        /// <summary>
        /// Schedule Class: a new class of a type, Mondays 08:00-16:00 with a 30 minute break,
        /// saved as an open class (break kept in hours); the Academy lists it in its class menu.
        /// </summary>
        private static PrimaryKey ScheduleNewClass(ConnMgr inConnMgr, string inName)
        {
            PrimaryKey type = PolygraphData.Insert(inConnMgr, "aca_classtypes", "Name", inName + " Type", "Hours", 16.0);
            ScheduleClass dlg = new ScheduleClass(inConnMgr, type, null);
            dlg.Show();
            PolygraphData.Find<TextBox>(dlg, "t_Name").Text = inName;
            PolygraphData.Find<MaskedTextBox>(dlg, "t_StartTime").Text = "08:00";
            PolygraphData.Find<MaskedTextBox>(dlg, "t_EndTime").Text = "16:00";
            PolygraphData.Find<TextBox>(dlg, "t_BreakDur").Text = "30";
            PolygraphData.Find<TextBox>(dlg, "t_MinEnroll").Text = "1";
            PolygraphData.Find<CheckBox>(dlg, "c_Monday").Checked = true;
            PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
            Assert.Equal(DialogResult.OK, dlg.DialogResult);
            return dlg.ClassKey;
        }

        [Fact]
        public void ScheduledClassIsSavedAndTheAcademyListsIt()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey cls = ScheduleNewClass(connMgr, "Guard Basics A");

            DataRow row = PolygraphData.Row(connMgr, "aca_classes", cls);
            Assert.Equal("Guard Basics A", row["Name"]);
            Assert.Equal(0.5, Convert.ToDouble(row["BreakDur"]));
            Assert.Equal(new TimeSpan(8, 0, 0), (TimeSpan)row["StartTime"]);
            Assert.Equal((long)HQ.School.School.EClassStatus.eOpen, Convert.ToInt64(row["Status"]));

            using (Academy academy = new Academy(connMgr, null))
            {
                academy.Show();
                ToolStripDropDownItem classes = (ToolStripDropDownItem)PolygraphData.Field(academy, "b_Class");
                Assert.Contains(classes.DropDownItems.Cast<ToolStripItem>(), i => i.Text.Contains("Guard Basics A"));
                academy.Close();
            }
        }

        /// <summary>
        /// Enrol: the person's dialog offers the open class, OK makes an active student; in the
        /// Academy the class's tab lists the student and Pass marks the student passed.
        /// </summary>
        [Fact]
        public void EnrolledStudentIsListedAndPassed()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey cls = ScheduleNewClass(connMgr, "Guard Basics B");
            PrimaryKey person = PolygraphData.NewEmployee(connMgr, "Sam", "Student");

            EnrollStudent dlg = new EnrollStudent(connMgr, person, true);
            dlg.Show();
            ListView offered = dlg.Controls.OfType<ListView>().Single();
            offered.Items.Cast<PKListItem>().Single(i => i.Key == cls).Checked = true;
            PolygraphData.Find<Button>(dlg, "b_OK").PerformClick();
            DataRow student = PolygraphData.Rows(connMgr, "SELECT * FROM aca_students WHERE FK_Employees=@E", "@E", person).Single();
            Assert.Equal(cls.Index, (long)student["FK_Classes"]);
            Assert.Equal((long)HQ.School.School.EStudentStatus.eActive, Convert.ToInt64(student["Status"]));

            using (Academy academy = new Academy(connMgr, null))
            {
                academy.Show();
                TabControl tabs = PolygraphData.Find<TabControl>(academy, "tc_MainControl");
                TabPage tab = tabs.TabPages.Cast<TabPage>().Single(t => (PrimaryKey)Data(t, "ClassKey") == cls);
                tabs.SelectedTab = tab;
                ListViewItem item = ((ListView)tab.Controls[0]).Items.Cast<ListViewItem>()
                    .Single(i => (PrimaryKey)Data(i, "EmployeeKey") == person);
                item.Selected = true;
                PolygraphData.Call(academy, "UpdateStudentStatus", HQ.School.School.EStudentStatus.ePassed);
                Application.DoEvents();
                academy.Close();
            }
            Assert.Equal((long)HQ.School.School.EStudentStatus.ePassed, Convert.ToInt64(PolygraphData.Row(connMgr, "aca_students", new PrimaryKey(student))["Status"]));
        }

        /// <summary>
        /// J174: Define Classes > Add: the class type is saved with its hours, and the Define
        /// Classes window lists it.
        /// </summary>
        [Fact]
        public void ADefinedClassTypeIsSavedAndListed()
        {
            ConnMgr connMgr = mDb.AdminSession();
            EditClassType dlg = new EditClassType(connMgr, null);
            dlg.Show();
            PolygraphData.Find<TextBox>(dlg, "t_Name").Text = "Firearms Refresher";
            PolygraphData.Find<TextBox>(dlg, "t_Abbrev").Text = "FR";
            PolygraphData.Find<TextBox>(dlg, "t_Hours").Text = "6.5";
            PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
            Assert.Equal(DialogResult.OK, dlg.DialogResult);

            DataRow row = PolygraphData.Rows(connMgr, "SELECT * FROM aca_classtypes WHERE Name='Firearms Refresher'").Single();
            Assert.Equal(6.5, Convert.ToDouble(row["Hours"]));
            Assert.Equal("FR", row["Abbrev"]);
            using (DefineClasses define = new DefineClasses(connMgr))
            {
                Assert.Contains(PolygraphData.Find<ListView>(define, "lv_ClassTypes").Items.Cast<PKListItem>(), i => i.Key == new PrimaryKey(row));
            }
        }
    }
}
