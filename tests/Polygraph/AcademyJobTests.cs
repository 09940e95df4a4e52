/*
 * Drives the Academy's windows against the shared test database. ScheduleNewClass fills and saves
 * a ScheduleClass dialog, and most tests start from the class it returns. The tests then reach the
 * Academy's private handlers through reflection, through PolygraphData.Call or through the
 * UpdateClass helper. Rows are found through the Data or Tag objects that the Academy attaches to
 * its tabs and list items, which the Data helper reads. Results are checked in the aca_ tables and
 * in actions_events.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.School;
using Xunit;

namespace HQ.Tests.Polygraph
{
    /// <summary>
    /// The Academy: J173 (window), J174 (class types and offerings), J175 (scheduling, opening,
    /// closing and cancelling a class), J176 (enrolling and grading).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class AcademyJobTests
    {
        /// <summary>
        /// The collection fixture xUnit hands to every test instance; each test opens its ConnMgr
        /// from it.
        /// </summary>
        private readonly TestDatabase mDb;

        /// <summary>
        /// xUnit builds a new instance for each test and injects the shared fixture.
        /// </summary>
        public AcademyJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Reads a member of the object attached to a tab or list item. It first tries a public
        /// Data property, and otherwise uses the Tag of a Control. For a TabPage with no Data
        /// property this reads Tag and then its ClassKey. It returns null when any step finds
        /// nothing.
        /// </summary>
        private static object Data(object inItem, string inMember)
        {
            // The ?? fallback to Tag applies both when the type has no Data property and when Data
            // is null; a non-Control with neither yields null.
            object data = inItem.GetType().GetProperty("Data")?.GetValue(inItem) ?? (inItem as Control)?.Tag;
            return data?.GetType().GetProperty(inMember)?.GetValue(data);
        }

        /// <summary>
        /// Selects the student row of inEmployee on inClass's tab, as a click in the list does.
        /// </summary>
        private static void SelectStudent(Academy inAcademy, PrimaryKey inClass, PrimaryKey inEmployee)
        {
            // Single throws when the class has no tab or more than one. The lookup runs each time
            // because the tab can be rebuilt between actions.
            TabControl tabs = PolygraphData.Find<TabControl>(inAcademy, "tc_MainControl");
            TabPage tab = tabs.TabPages.Cast<TabPage>().Single(t => (PrimaryKey)Data(t, "ClassKey") == inClass);
            // The tab is made current before the student row is selected, as a user would do it.
            tabs.SelectedTab = tab;
            ((ListView)tab.Controls[0]).Items.Cast<ListViewItem>().Single(i => (PrimaryKey)Data(i, "EmployeeKey") == inEmployee).Selected = true;
        }

        /// <summary>
        /// Academy.UpdateClass for a known class, as the class row's menu calls it.
        /// </summary>
        private static void UpdateClass(Academy inAcademy, HQ.School.School.EClassStatus inStatus, PrimaryKey inClass)
        {
            // The two parameter types pick this overload of the private UpdateClass.
            try
            {
                typeof(Academy).GetMethod("UpdateClass", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
                    new[] { typeof(HQ.School.School.EClassStatus), typeof(PrimaryKey) }, null).Invoke(inAcademy, new object[] { inStatus, inClass });
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // Rethrows the inner exception, so a failure inside UpdateClass reaches the test
                // as its own type rather than as TargetInvocationException.
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Counts actions_events rows for one event and owner; Convert.ToInt32 turns whichever enum
        /// is passed into the stored number.
        /// </summary>
        private static long EventCount(ConnMgr inConnMgr, Enum inEvent, PrimaryKey inOwnerKey)
        {
            return PolygraphData.Rows(inConnMgr, "SELECT PK_Index FROM actions_events WHERE Event=@E AND OwnerKey=@K",
                "@E", Convert.ToInt32(inEvent), "@K", inOwnerKey).Length;
        }

        /// <summary>
        /// Schedule Class: a new class of a type, Mondays 08:00-16:00 with a 30 minute break,
        /// saved as an open class (break kept in hours); the Academy lists it in its class menu.
        /// </summary>
        private static PrimaryKey ScheduleNewClass(ConnMgr inConnMgr, string inName)
        {
            // Each call makes its own 16-hour class type, so the new class is its only class.
            PrimaryKey type = PolygraphData.Insert(inConnMgr, "aca_classtypes", "Name", inName + " Type", "Hours", 16.0);
            // The null third argument makes the dialog schedule a new class of that type.
            ScheduleClass dlg = new ScheduleClass(inConnMgr, type, null);
            dlg.Show();
            PolygraphData.Find<TextBox>(dlg, "t_Name").Text = inName;
            PolygraphData.Find<MaskedTextBox>(dlg, "t_StartTime").Text = "08:00";
            PolygraphData.Find<MaskedTextBox>(dlg, "t_EndTime").Text = "16:00";
            // The break is entered in minutes; the class row stores it in hours, so 30 becomes
            // 0.5.
            PolygraphData.Find<TextBox>(dlg, "t_BreakDur").Text = "30";
            PolygraphData.Find<TextBox>(dlg, "t_MinEnroll").Text = "1";
            // Only Monday is checked.
            PolygraphData.Find<CheckBox>(dlg, "c_Monday").Checked = true;
            PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
            // DialogResult OK shows that Save accepted the form; ClassKey is read only after that.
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
            // The 30 minutes entered come back as 0.5 hours.
            Assert.Equal(0.5, Convert.ToDouble(row["BreakDur"]));
            Assert.Equal(new TimeSpan(8, 0, 0), (TimeSpan)row["StartTime"]);
            // Status is compared as long, because it is read back through Convert.ToInt64.
            Assert.Equal((long)HQ.School.School.EClassStatus.eOpen, Convert.ToInt64(row["Status"]));

            using (Academy academy = new Academy(connMgr, null))
            {
                academy.Show();
                // A ToolStripDropDownItem is a ToolStripItem, not a Control, so the test reads the
                // form's field rather than searching the control tree.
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

            // The true argument is passed as the call site shows; the dialog lists the classes it
            // offers in its one ListView.
            EnrollStudent dlg = new EnrollStudent(connMgr, person, true);
            dlg.Show();
            // Single also asserts that the dialog has exactly one ListView.
            ListView offered = dlg.Controls.OfType<ListView>().Single();
            offered.Items.Cast<PKListItem>().Single(i => i.Key == cls).Checked = true;
            PolygraphData.Find<Button>(dlg, "b_OK").PerformClick();
            // Single fails if OK made no student row or more than one for this person.
            DataRow student = PolygraphData.Rows(connMgr, "SELECT * FROM aca_students WHERE FK_Employees=@E", "@E", person).Single();
            // FK_Classes holds the raw index, so it is compared with the key's Index.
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
                // Runs the private handler on the student selected just above, as the Pass menu
                // item would.
                PolygraphData.Call(academy, "UpdateStudentStatus", HQ.School.School.EStudentStatus.ePassed);
                // Pumps queued window messages before closing, so work the handler posted runs
                // first.
                Application.DoEvents();
                academy.Close();
            }
            // new PrimaryKey(student) builds the key from the row read earlier, so the row is
            // reread after the Academy has closed.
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
            // A null second argument opens the dialog for a new class type.
            EditClassType dlg = new EditClassType(connMgr, null);
            dlg.Show();
            PolygraphData.Find<TextBox>(dlg, "t_Name").Text = "Firearms Refresher";
            PolygraphData.Find<TextBox>(dlg, "t_Abbrev").Text = "FR";
            // The hours are typed as text and stored as the number 6.5.
            PolygraphData.Find<TextBox>(dlg, "t_Hours").Text = "6.5";
            PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
            Assert.Equal(DialogResult.OK, dlg.DialogResult);

            // The row is found by its literal name; Single fails if more than one type has that
            // name.
            DataRow row = PolygraphData.Rows(connMgr, "SELECT * FROM aca_classtypes WHERE Name='Firearms Refresher'").Single();
            Assert.Equal(6.5, Convert.ToDouble(row["Hours"]));
            Assert.Equal("FR", row["Abbrev"]);
            // The window is never shown; its list is read right after construction.
            using (DefineClasses define = new DefineClasses(connMgr))
            {
                Assert.Contains(PolygraphData.Find<ListView>(define, "lv_ClassTypes").Items.Cast<PKListItem>(), i => i.Key == new PrimaryKey(row));
            }
        }

        /// <summary>
        /// J174: a new offering's Options save the offering first; the instructor added before is
        /// then stored once (Save wrote it again), and the Options' e-mail flag is kept (the
        /// Options dialog threw on the new offering's empty EmpOptions).
        /// </summary>
        [Fact]
        public void AnOfferingSavedThroughItsOptionsKeepsOneInstructor()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // The class type is inserted directly, so the test covers only the offering dialog.
            PrimaryKey type = PolygraphData.Insert(connMgr, "aca_classtypes", "Name", "Baton Type", "Hours", 8.0);
            PrimaryKey instructor = PolygraphData.NewEmployee(connMgr, "Ina", "Instructor");

            // The null second argument makes this a new offering of the given type.
            using (EditOffering dlg = new EditOffering(connMgr, null, type))
            {
                dlg.Show();
                PolygraphData.Find<TextBox>(dlg, "t_Name").Text = "Baton Weekday";
                PolygraphData.Find<MaskedTextBox>(dlg, "t_StartTime").Text = "08:00";
                PolygraphData.Find<MaskedTextBox>(dlg, "t_EndTime").Text = "16:00";
                PolygraphData.Find<TextBox>(dlg, "t_MinEnroll").Text = "2";
                PolygraphData.Find<TextBox>(dlg, "t_BreakDur").Text = "30";
                PolygraphData.Find<CheckBox>(dlg, "c_Monday").Checked = true;
                // Answer returns a disposable; while it is open, the PickEmployee dialog that Add
                // Instructor opens is answered by selecting the instructor and pressing Select.
                using (PolygraphData.Answer<PickEmployee>(pick =>
                {
                    PolygraphData.Find<ListView>(pick, "lv_Employees").Items.Cast<PKListItem>().Single(i => i.Key == instructor).Selected = true;
                    PolygraphData.Find<Button>(pick, "b_Select").PerformClick();
                }))
                {
                    PolygraphData.Find<Button>(dlg, "b_AddInst").PerformClick();
                }
                // Options is opened on the offering before the offering has been saved, which is
                // the case this test covers.
                using (PolygraphData.Answer<ClassOptions>(options =>
                {
                    PolygraphData.Find<CheckBox>(options, "c_EmpEmailPass").Checked = true;
                    PolygraphData.Find<Button>(options, "b_Save").PerformClick();
                }))
                {
                    PolygraphData.Find<Button>(dlg, "b_Options").PerformClick();
                }
                PolygraphData.Find<Button>(dlg, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                // Pumps pending messages before the dialog is disposed.
                Application.DoEvents();
            }

            DataRow offering = PolygraphData.Rows(connMgr, "SELECT * FROM aca_offerings WHERE FK_ClassTypes=@T", "@T", type).Single();
            Assert.Equal(0.5, Convert.ToDouble(offering["BreakDur"]));
            // EmpOptions must equal exactly the pass e-mail flag, with no other bit set.
            Assert.Equal((int)HQ.School.School.EAutomationOptions.ePassEmail, Convert.ToInt32(offering["EmpOptions"]));
            // Single fails if the instructor is stored twice for the offering.
            DataRow taught = PolygraphData.Rows(connMgr, "SELECT * FROM aca_instructors WHERE FK_Offerings=@O", "@O", new PrimaryKey(offering)).Single();
            Assert.Equal(instructor.Index, (long)taught["FK_Employees"]);
        }

        /// <summary>
        /// J175: Close, Open and Cancel Class ask first; a No changes nothing, a Yes writes the
        /// status and the class's event, and the cancelled class leaves the Academy's tabs.
        /// </summary>
        [Fact]
        public void ClassStatusChangesAreConfirmedAndRecorded()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey cls = ScheduleNewClass(connMgr, "Guard Basics C");
            // Rereads the class row on each call, so every check sees the stored status.
            Func<long> status = () => Convert.ToInt64(PolygraphData.Row(connMgr, "aca_classes", cls)["Status"]);

            using (Academy academy = new Academy(connMgr, null))
            {
                academy.Show();
                Application.DoEvents();
                // Confirm with no argument answers the confirmation question; the No case below
                // passes DialogResult.No explicitly.
                using (PolygraphData.Confirm())
                {
                    UpdateClass(academy, HQ.School.School.EClassStatus.eEnrollmentClosed, cls);
                }
                Assert.Equal((long)HQ.School.School.EClassStatus.eEnrollmentClosed, status());
                // Exactly one closed event for this class is recorded.
                Assert.Equal(1, EventCount(connMgr, HQ.School.School.EAcademyEvents.eClassClosed, cls));

                // Answered No, the cancel writes nothing, and the status stays enrollment closed.
                using (PolygraphData.Confirm(DialogResult.No))
                {
                    UpdateClass(academy, HQ.School.School.EClassStatus.eCancelled, cls);
                }
                Assert.Equal((long)HQ.School.School.EClassStatus.eEnrollmentClosed, status());

                using (PolygraphData.Confirm())
                {
                    // Both moves are confirmed: the class is reopened first, then cancelled.
                    UpdateClass(academy, HQ.School.School.EClassStatus.eOpen, cls);
                    UpdateClass(academy, HQ.School.School.EClassStatus.eCancelled, cls);
                }
                Assert.Equal((long)HQ.School.School.EClassStatus.eCancelled, status());
                // Each event is counted once; the refused cancel above added no event.
                Assert.Equal(1, EventCount(connMgr, HQ.School.School.EAcademyEvents.eClassOpened, cls));
                Assert.Equal(1, EventCount(connMgr, HQ.School.School.EAcademyEvents.eClassCancelled, cls));
                // A cancelled class must no longer have a tab in the Academy.
                Assert.DoesNotContain(PolygraphData.Find<TabControl>(academy, "tc_MainControl").TabPages.Cast<TabPage>(), t => (PrimaryKey)Data(t, "ClassKey") == cls);
                Application.DoEvents();
                academy.Close();
            }
        }

        /// <summary>
        /// J176: Fail and Drop on the class tab write the student's status and event (linked to the
        /// class), the class tab is rebuilt after each; only a drop is dated.
        /// </summary>
        [Fact]
        public void FailingAndDroppingAreRecordedAndOnlyADropIsDated()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey cls = ScheduleNewClass(connMgr, "Guard Basics D");
            PrimaryKey failing = PolygraphData.NewEmployee(connMgr, "Fay", "Failing");
            PrimaryKey dropping = PolygraphData.NewEmployee(connMgr, "Drew", "Dropping");
            // Students are inserted directly with status 0, so they show on the class tab without
            // going through enrolment.
            PrimaryKey failed = PolygraphData.Insert(connMgr, "aca_students", "FK_Classes", cls, "FK_Employees", failing, "Status", 0);
            PrimaryKey dropped = PolygraphData.Insert(connMgr, "aca_students", "FK_Classes", cls, "FK_Employees", dropping, "Status", 0);

            using (Academy academy = new Academy(connMgr, null))
            {
                academy.Show();
                Application.DoEvents();
                // SelectStudent finds the tab and the row again each time, because the tab is
                // rebuilt after every status change.
                SelectStudent(academy, cls, failing);
                // Runs the private handler on the selected student, as the Fail item would.
                PolygraphData.Call(academy, "UpdateStudentStatus", HQ.School.School.EStudentStatus.eFailed);
                Application.DoEvents();
                SelectStudent(academy, cls, dropping);
                PolygraphData.Call(academy, "UpdateStudentStatus", HQ.School.School.EStudentStatus.eDropped);
                Application.DoEvents();
                academy.Close();
            }

            DataRow f = PolygraphData.Row(connMgr, "aca_students", failed);
            Assert.Equal((long)HQ.School.School.EStudentStatus.eFailed, Convert.ToInt64(f["Status"]));
            // A failed student gets no DroppedDate.
            Assert.True(f.IsNull("DroppedDate"));
            DataRow d = PolygraphData.Row(connMgr, "aca_students", dropped);
            Assert.Equal((long)HQ.School.School.EStudentStatus.eDropped, Convert.ToInt64(d["Status"]));
            // The drop date is today's date, with no time part.
            Assert.Equal(DateTime.Today, (DateTime)d["DroppedDate"]);
            Assert.Equal(1, EventCount(connMgr, HQ.School.School.EStudentEvents.eStudentFailed, failed));
            DataRow ev = PolygraphData.Rows(connMgr, "SELECT * FROM actions_events WHERE Event=@E AND OwnerKey=@K",
                "@E", (int)HQ.School.School.EStudentEvents.eStudentDropped, "@K", dropped).Single();
            // The drop event's ForeignKey links it to the class.
            Assert.Equal(cls.Index, (long)ev["ForeignKey"]);
        }
    }
}
