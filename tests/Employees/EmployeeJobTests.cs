/*
 * Exercises the employee windows on the test database: each test builds a form, shows it
 * non-modally through Run, sets its controls by name, clicks its buttons, then queries the tables
 * the form should have written. Most tests start with AddApplicant, which saves a new applicant
 * through EditEmployee and finds the key again by last name, so each test uses its own last name.
 * Select and Insert wrap Query and NonQuery around a single @Key parameter. Private fields and
 * handlers are reached through reflection. Forms run on the test thread, so Application.DoEvents
 * is pumped wherever a list fills only after the form is shown.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Employees
{
    /// <summary>
    /// J23, J24, J28, J29/J31, J30, J36, J41, J44, J45, J57, J65 through the windows as MainForm opens them (or the method
    /// the window's handler calls), on the test database.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class EmployeeJobTests
    {
        /// <summary>
        /// Shared test-database fixture handed in by xUnit through the collection attribute.
        /// </summary>
        private readonly TestDatabase mDb;

        public EmployeeJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Controls.Find with true searches every nested container, so controls on tab pages and
        /// panels are found too; First throws when no control has the name, and the cast throws
        /// when it has another type.
        /// </summary>
        private static T Find<T>(Control inParent, string inName) where T : Control
        {
            return (T)inParent.Controls.Find(inName, true).First();
        }

        /// <summary>
        /// Shows the form (not modal: nothing here waits on a dialog), runs inAct once it is up,
        /// then closes it.
        /// </summary>
        private static void Run(Form inForm, Action inAct)
        {
            // Showing the form runs its Load and creates its handles; DoEvents lets those queued
            // messages finish before inAct touches the controls.
            inForm.Show();
            Application.DoEvents();
            try
            {
                inAct();
            }
            finally
            {
                // A Save handler may already have closed and disposed the form, so Close is called
                // only for a form that is still live.
                if (!inForm.IsDisposed)
                {
                    // as Cancel does: unsaved changes would otherwise ask in a message box
                    if (inForm is EditEmployee)
                        typeof(EditEmployee).GetField("mCancel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(inForm, true);
                    inForm.Close();
                }
                // Pumps the close messages so the form is gone before the test goes on to query or
                // to open the next window.
                Application.DoEvents();
            }
        }

        private static DataTable Select(ConnMgr inConnMgr, string inSql, PrimaryKey inKey)
        {
            Query q = new Query(inConnMgr, inSql, "employees");
            q.AddInputParameter("@Key", inKey);
            DataTable t = q.Run();
            q.Close();
            return t;
        }

        /// <summary>
        /// Saves an applicant through EditEmployee's own Save button and returns its key; it fills
        /// the fields the save needs, and later tests rely on the place of birth, gender and race
        /// set here.
        /// </summary>
        private PrimaryKey AddApplicant(ConnMgr inConnMgr, string inLastName)
        {
            EditEmployee edit = new EditEmployee(Employee.EClassification.eApplicant, inConnMgr, null);
            Run(edit, () =>
            {
                Find<TextBox>(edit, "tb_LName").Text = inLastName;
                Find<TextBox>(edit, "tb_FName").Text = "Robin";
                Find<TextBox>(edit, "tb_POB").Text = "Austin TX";
                // as the SSN box shows it once the user leaves it
                string ssn = (100000000 + DateTime.Now.Ticks % 800000000).ToString();
                // The number is always nine digits, from 100000000 to 899999999, and is cut 3-2-4;
                // for example 123456789 becomes 123-45-6789.
                Find<TextBox>(edit, "tb_SSN").Text = ssn.Substring(0, 3) + "-" + ssn.Substring(3, 2) + "-" + ssn.Substring(5);
                // Index 1 is stored as Gender "F", as the first test checks; the race picked here
                // is the one AAPData later finds ticked.
                Find<ComboBox>(edit, "cb_Gender").SelectedIndex = 1;
                Find<ComboBox>(edit, "cb_Race").SelectedIndex = 0;
                // PerformClick runs the Click handler only while the button can be selected, which
                // holds because Run has shown the form.
                Find<Button>(edit, "b_Save").PerformClick();
            });
            // Assert.Single below needs exactly one employee with this last name, which is why
            // every test passes a different one.
            Query q = new Query(inConnMgr, "SELECT PK_Index FROM employees WHERE LastName=@LastName", "employees");
            q.AddInputParameter("@LastName", inLastName);
            DataTable t = q.Run();
            q.Close();
            return new PrimaryKey(Assert.Single(t.Rows.Cast<DataRow>()));
        }

        [Fact]
        public void AddApplicant_SavesThePersonAsAnApplyingApplicantWithHistory()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Applicantone");

            DataRow row = Select(connMgr, "SELECT * FROM employees WHERE PK_Index=@Key", key).Rows[0];
            // A freshly added applicant keeps the applicant classification, starts in setup status
            // and gets an application date.
            Assert.Equal((long)Employee.EClassification.eApplicant, (long)row["Classification"]);
            Assert.Equal((long)Employee.EStatus.eSetup, (long)row["Status"]);
            Assert.Equal("F", row["Gender"] as string);
            Assert.False(row.IsNull("AppDate"));
            Assert.Equal("Austin TX", row["POB"] as string);

            DataTable history = Select(connMgr, "SELECT Descr FROM history WHERE FK_Employees=@Key", key);
            // The save also writes a "New Applicant" line to the person's history.
            Assert.Contains(history.Rows.Cast<DataRow>(), r => (r["Descr"] as string) == "New Applicant");
        }

        /// <summary>
        /// Invokes the private ValidateForSave; the tests treat a null return as valid and
        /// otherwise read the returned text for the error messages.
        /// </summary>
        private static string Validate(EditEmployee inEdit)
        {
            return (string)typeof(EditEmployee).GetMethod("ValidateForSave", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(inEdit, new object[] { false });
        }

        [Fact]
        public void EditEmployee_OpensTheStoredPersonAndSavesTheChange()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Editedperson");

            // GetWindow returns the window for the stored person, which is cast to EditEmployee to
            // reach its controls.
            EditEmployee edit = (EditEmployee)EditEmployee.GetWindow(key, connMgr, null);
            Run(edit, () =>
            {
                Assert.Equal("Editedperson", Find<TextBox>(edit, "tb_LName").Text);
                Find<TextBox>(edit, "tb_POB").Text = "El Paso TX";
                // Validation must pass with the changed birthplace, or the Save click would not
                // store it.
                Assert.Null(Validate(edit));
                Find<Button>(edit, "b_Save").PerformClick();
            });

            DataRow row = Select(connMgr, "SELECT * FROM employees WHERE PK_Index=@Key", key).Rows[0];
            Assert.Equal("El Paso TX", row["POB"] as string);
            Assert.Equal((long)Employee.EClassification.eApplicant, (long)row["Classification"]);
        }

        [Fact]
        public void EditEmployee_LicencePanelLoadsALicenceOfATypeAsDefineLicensesMakesIt()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Licenceholder");
            // the columns Define Licenses writes for a new type, no more
            PrimaryKey type = Insert(connMgr, "INSERT licensetypes SET Descr='Level III Armed', Num1Descr=NULL, Num2Descr=NULL, ReportExp=1, SupercededBy=NULL", null);
            NonQuery nq = new NonQuery(connMgr, "INSERT licenses SET FK_Employees=@Key, FK_LicenseTypes=@Type, Num1='B77', Valid=1");
            nq.AddInputParameter("@Key", key);
            nq.AddInputParameter("@Type", type);
            nq.Run();
            nq.Close();

            DataRow row = Select(connMgr, "SELECT * FROM licenses WHERE FK_Employees=@Key", key).Rows[0];
            // Built straight from the licence row, the control must turn the type key into the
            // type's description and show the number.
            using (LicenseListControl licence = new LicenseListControl(row, connMgr, true))
            {
                Assert.Equal("Level III Armed", Find<ComboBox>(licence, "cb_Type").Text);
                Assert.Equal("B77", licence.Num1);
            }
        }

        [Fact]
        public void ValidateForSave_RefusesATakenSSNAndAnEmployeeWithoutNumber()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Ssnholder");
            string ssn = (string)Select(connMgr, "SELECT SSN FROM employees WHERE PK_Index=@Key", key).Rows[0]["SSN"];

            // The form is built but never shown, so it is disposed in finally rather than closed
            // through Run.
            EditEmployee edit = new EditEmployee(Employee.EClassification.eEmployee, connMgr, null);
            try
            {
                Find<TextBox>(edit, "tb_LName").Text = "Second";
                Find<TextBox>(edit, "tb_FName").Text = "Robin";
                Find<TextBox>(edit, "tb_POB").Text = "Austin TX";
                // The SSN already stored for the first applicant, so uniqueness must fail.
                Find<TextBox>(edit, "tb_SSN").Text = ssn;
                // An empty number is refused here because this window was made for the employee
                // classification, not for an applicant.
                Find<TextBox>(edit, "tb_EmpNum").Text = "";
                Find<ComboBox>(edit, "cb_Gender").SelectedIndex = 0;
                Find<ComboBox>(edit, "cb_Race").SelectedIndex = 0;
                string err = Validate(edit);
                // All problems come back in one string, so the three checks search the same text;
                // the name is filled, so its message must be absent.
                Assert.Contains("SSN must be unique", err);
                Assert.Contains("Employee Number must be set", err);
                Assert.DoesNotContain("name must be set", err);
            }
            finally
            {
                edit.Dispose();
            }
        }

        [Fact]
        public void ReviewApp_MarksAnApplicationWithoutAddressPhoneOrEmailAsHavingErrors()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Reviewedperson");

            ReviewApp review = ReviewApp.ShowReviewAppWindow(connMgr, key, null);
            // ImageIndex 0 on the check button marks an application with errors; with no address,
            // phone or email yet, that is expected.
            Run(review, () => Assert.Equal(0, Find<Button>(review, "b_CheckForErrors").ImageIndex));

            foreach (string sql in new[] {
                "INSERT INTO addresses SET FK_Employees=@Key, Address='1 Main St', City='Austin'",
                "INSERT INTO phonenums SET FK_Employees=@Key, Number='5125550100', Valid=1",
                "INSERT INTO emails SET FK_Employees=@Key, Address='robin@example.com'" })
            {
                NonQuery nq = new NonQuery(connMgr, sql);
                nq.AddInputParameter("@Key", key);
                nq.Run();
                nq.Close();
            }
            // A second window is opened because Run closed the first; it reads the newly inserted
            // address, phone and email, and the button shows index 1.
            review = ReviewApp.ShowReviewAppWindow(connMgr, key, null);
            Run(review, () => Assert.Equal(1, Find<Button>(review, "b_CheckForErrors").ImageIndex));
        }

        [Fact]
        public void HireAndTerminate_TurnAwayWhoIsAlreadyInThatState()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Statusperson");
            Employee.EStatus status;
            DateTime date;
            bool rehire;

            // an applicant is hired, never terminated
            Assert.False(Employee.Terminate(connMgr, key, out status, out date, out rehire));

            // Turns the applicant into an active employee directly in the table, so Hire finds
            // nothing to do.
            NonQuery nq = new NonQuery(connMgr, "UPDATE employees SET Classification=@Class, Status=@Status WHERE PK_Index=@Key");
            nq.AddInputParameter("@Key", key);
            nq.AddInputParameter("@Class", (int)Employee.EClassification.eEmployee);
            nq.AddInputParameter("@Status", (int)Employee.EStatus.eActive);
            nq.Run();
            nq.Close();
            Employee.EClassification classification;
            // Hire refuses someone who is already an active employee.
            Assert.False(Employee.Hire(connMgr, key, out status, out classification, out date));

            // With the status set to inactive, Terminate has to refuse as well.
            nq = new NonQuery(connMgr, "UPDATE employees SET Status=@Status WHERE PK_Index=@Key");
            nq.AddInputParameter("@Key", key);
            nq.AddInputParameter("@Status", (int)Employee.EStatus.eInactive);
            nq.Run();
            nq.Close();
            Assert.False(Employee.Terminate(connMgr, key, out status, out date, out rehire));

            // None of the refused calls may have written a hire or termination date.
            DataRow row = Select(connMgr, "SELECT * FROM employees WHERE PK_Index=@Key", key).Rows[0];
            Assert.True(row.IsNull("HireDate"));
            Assert.True(row.IsNull("TermDate"));
        }

        [Fact]
        public void LicenseManager_AddsThePersonAndCompletesThePSB50()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Licensee");

            // Adds the person to the license manager in the session's division; the returned info
            // carries LMKey, used by the calls below.
            LicenseManagerSys.EmpInfo info = LicenseManagerSys.AddEmployee(connMgr, key, connMgr.GetDivision(), true);
            DataRow lm = Assert.Single(Select(connMgr, "SELECT * FROM lm_emps WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>());
            Assert.Equal((long)LicenseManagerSys.EEmpStatus.eSetup, Convert.ToInt64(lm["Status"]));
            // Adding writes exactly one LM-employee-added event for the person.
            Assert.Single(Select(connMgr, "SELECT * FROM actions_events WHERE OwnerKey=@Key AND Event=" + (int)Employee.EEvents.eLMEmployeeAdded, key).Rows.Cast<DataRow>());

            // The license type key is built from the enum value for a non-commissioned license.
            info.LicenseTypeKey = new PrimaryKey((long)LicenseManagerSys.ELicenseTypeKeys.eNonCommLicense);
            LicenseManagerSys.Save(connMgr, info);
            // Completing the form moves the license-manager row to complete, fills PSB50 and logs
            // a prepared event whose ForeignKey is the LMKey.
            LicenseManagerSys.CompletePSB50(connMgr, info.LMKey);

            lm = Select(connMgr, "SELECT * FROM lm_emps WHERE FK_Employees=@Key", key).Rows[0];
            Assert.Equal((long)LicenseManagerSys.EEmpStatus.eComplete, Convert.ToInt64(lm["Status"]));
            Assert.False(lm.IsNull("PSB50"));
            DataRow evt = Assert.Single(Select(connMgr, "SELECT * FROM actions_events WHERE OwnerKey=@Key AND Event=" + (int)Employee.EEvents.ePSB50Prepared_NonComm, key).Rows.Cast<DataRow>());
            Assert.Equal(info.LMKey.Index, Convert.ToInt64(evt["ForeignKey"]));
        }

        private static PrimaryKey Insert(ConnMgr inConnMgr, string inSql, PrimaryKey inKey)
        {
            NonQuery nq = new NonQuery(inConnMgr, inSql);
            nq.AddInputParameter("@Key", inKey);
            PrimaryKey key = nq.Run((PrimaryKey)null);
            nq.Close();
            return key;
        }

        [Fact]
        public void Authorizations_ListWhatThePersonHolds()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Authholder");
            // ExpRequired 0 so the authorization needs no expiry date.
            PrimaryKey type = Insert(connMgr, "INSERT authtypes SET Descr='Guard card check', ExpRequired=0", null);
            NonQuery nq = new NonQuery(connMgr, "INSERT authorizations SET FK_Employees=@Key, FK_AuthTypes=@Type, Permission=1, Date=NOW()");
            nq.AddInputParameter("@Key", key);
            nq.AddInputParameter("@Type", type);
            nq.Run();
            nq.Close();

            // The ListView is fetched before Run shows the form; it is the same control
            // afterwards, so its items are read inside Run.
            EmpAuthorizations auths = new EmpAuthorizations(connMgr, key);
            ListView lv = Find<ListView>(auths, "lv_Auths");
            Run(auths, () => Assert.Contains(lv.Items.Cast<ListViewItem>(), i => i.Text == "Guard card check"));
        }

        [Fact]
        public void Receive_RecordsTheItemReceivedFromThePerson()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Receivedfrom");
            PrimaryKey item = Insert(connMgr, "INSERT receivables SET Descr='Signed handbook receipt', Deprecated=0", null);

            Receive receive = new Receive(key, connMgr);
            Run(receive, () =>
            {
                ListView lv = Find<ListView>(receive, "lv_Items");
                // The item is matched in any column, since its description need not be the first;
                // selecting it is what Save records.
                lv.Items.Cast<ListViewItem>().First(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>()
                    .Any(s => s.Text == "Signed handbook receipt")).Selected = true;
                Find<Button>(receive, "b_Save").PerformClick();
            });

            DataRow row = Assert.Single(Select(connMgr, "SELECT * FROM received WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>());
            // The received row points at the receivable inserted above.
            Assert.Equal(item.Index, Convert.ToInt64(row["FK_Receivables"]));
        }

        [Fact]
        public void AAPData_SavesTheTickedVeteranAndDisabilityCategories()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Aapperson");

            AAPData aap = new AAPData(connMgr, key);
            Run(aap, () =>
            {
                // Only check boxes placed directly on the form are collected, not those inside
                // containers.
                CheckBox[] boxes = aap.Controls.OfType<CheckBox>().ToArray();
                // the person's race (saved with the applicant) is ticked, so saving asks nothing
                Assert.Single(boxes, b => b.Checked);
                boxes.First(b => b.Text == "Protected veteran").Checked = true;
                boxes.First(b => b.Text == "No disability").Checked = true;
                Find<Button>(aap, "b_Save").PerformClick();
            });

            DataTable saved = Select(connMgr, "SELECT aaptypes.Descr FROM aap_employees INNER JOIN aaptypes ON aaptypes.PK_Index=aap_employees.FK_AAPTypes WHERE FK_Employees=@Key", key);
            // Rows come back in no set order, so descriptions are sorted before comparing with the
            // sorted expected pair.
            Assert.Equal(new[] { "No disability", "Protected veteran" }, saved.Rows.Cast<DataRow>().Select(r => r["Descr"] as string).OrderBy(d => d));
        }

        [Fact]
        public void PayrollDetails_OpensOnThePersonsPayrollRecord()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Payrollperson");

            PayrollDetails details = new PayrollDetails(connMgr, key);
            Run(details, () =>
            {
                Assert.Equal("Payrollperson", Find<Label>(details, "l_LastName").Text);
                // A new applicant's payroll record opens as Hourly.
                Assert.Equal("Hourly", Find<ComboBox>(details, "cb_PayrollType").Text);
            });
        }

        [Fact]
        public void AppDataAnalysis_ListsTheEmployersApplicantsGave()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Formerguard");
            PrimaryKey job = Insert(connMgr, "INSERT app_jobtypes SET Descr='Patrol officer', IsSecurity=1", null);
            PrimaryKey biz = Insert(connMgr, "INSERT app_biztypes SET Descr='Warehouse', IsSecurity=0", null);
            // The job started 30 days before now, so it falls inside the analysis.
            NonQuery nq = new NonQuery(connMgr, "INSERT app_jobhistory SET FK_Employees=@Key, FK_JobTypes=@Job, FK_BizTypes=@Biz, Employer='Dockside Storage', StartDate=NOW() - INTERVAL 30 DAY");
            nq.AddInputParameter("@Key", key);
            nq.AddInputParameter("@Job", job);
            nq.AddInputParameter("@Biz", biz);
            nq.Run();
            nq.Close();

            HQ.Sales.AppHistoryAnal analysis = new HQ.Sales.AppHistoryAnal(connMgr, null);
            ListView lv = Find<ListView>(analysis, "lv_Companies");
            Run(analysis, () => Assert.Contains(lv.Items.Cast<ListViewItem>(), i => i.Text == "Dockside Storage"));
        }

        [Fact]
        public void ScheduleLeave_WritesThePendingLeaveWithItsEventAndHistory()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Leavetaker");

            // LeaveType and Comments are set through the form's public properties instead of its
            // controls.
            EditLeave edit = new EditLeave(connMgr, key);
            Run(edit, () =>
            {
                edit.LeaveType = Leave.EType.eSickLeave;
                edit.Comments = "flu";
                Find<Button>(edit, "b_Save").PerformClick();
            });

            // Saving stores a single pending leave with the chosen type and comment.
            DataRow leave = Assert.Single(Select(connMgr, "SELECT * FROM leaves WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>());
            Assert.Equal((int)Leave.EType.eSickLeave, (int)leave["Type"]);
            Assert.Equal(Leave.EStatus.ePending, (Leave.EStatus)(int)leave["Status"]);
            Assert.Equal("flu", leave["Comments"] as string);

            DataRow evt = Assert.Single(Select(connMgr, "SELECT * FROM actions_events WHERE OwnerKey=@Key AND Event=" + (int)Employee.EEvents.eLeaveScheduled, key).Rows.Cast<DataRow>());
            // The scheduled event's ForeignKey is the leave's own key.
            Assert.Equal((long)leave["PK_Index"], Convert.ToInt64(evt["ForeignKey"]));
            Assert.Contains(Select(connMgr, "SELECT Descr FROM history WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>(),
                r => (r["Descr"] as string).StartsWith("Scheduled " + Leave.TypeName(Leave.EType.eSickLeave)));
        }

        [Fact]
        public void EmployeeList_ShowsThePeopleTheQueryFinds()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // Access control is initialised first, as in the other tests whose windows look up the
            // user's rights.
            AccessControl.Init(connMgr);
            AddApplicant(connMgr, "Listedperson");

            EmployeeList list = new EmployeeList(connMgr, null);
            ListView lv = Find<ListView>(list, "lv_Employees");
            Run(list, () =>
            {
                // The list fills after the window is up, so messages are pumped every 100 ms for
                // up to 20 s until the name appears; on timeout the Contains below reports the
                // failure.
                DateTime until = DateTime.Now.AddSeconds(20);
                while (DateTime.Now < until && !lv.Items.Cast<ListViewItem>().Any(i => i.Text == "Listedperson"))
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                }
            });
            Assert.Contains(lv.Items.Cast<ListViewItem>(), i => i.Text == "Listedperson");
        }

        [Fact]
        public void CheckOutAndIn_MoveTheItemToThePersonAndBack()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Gearholder");
            // INSERT ... SELECT puts the equipment in the employee's division with 5 on hand and 5
            // available, and returns its key.
            PrimaryKey item = Insert(connMgr, "INSERT equipment (FK_Divisions, Descr, Quantity, Available) SELECT FK_Divisions, 'Flashlight', 5, 5 FROM employees WHERE PK_Index=@Key", key);

            CheckOut_Equipment checkOut = new CheckOut_Equipment(connMgr, PrimaryKey.EOwner.eEmployee, key);
            Run(checkOut, () =>
            {
                Find<ListView>(checkOut, "lv_Items").Items.Cast<ListViewItem>().First(i => i.Text == "Flashlight").Selected = true;
                // Two are checked out, which leaves 3 of 5 available.
                Find<TextBox>(checkOut, "tb_Quantity").Text = "2";
                // Print is unticked so saving does not send a checkout report.
                Find<CheckBox>(checkOut, "c_Print").Checked = false;
                Find<Button>(checkOut, "b_Save").PerformClick();
            });
            DataRow row = Assert.Single(Select(connMgr, "SELECT * FROM eq_checkout WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>());
            Assert.Equal(2, Convert.ToInt32(row["Quantity"]));
            // 5 available minus the 2 checked out gives 3.
            Assert.Equal(3, Convert.ToInt32(Select(connMgr, "SELECT Available FROM equipment WHERE PK_Index=@Key", item).Rows[0][0]));
            Assert.Contains(Select(connMgr, "SELECT Descr FROM history WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>(),
                r => (r["Descr"] as string) == "Checked-out Flashlight");

            CheckIn_Equipment checkIn = new CheckIn_Equipment(connMgr, PrimaryKey.EOwner.eEmployee, key);
            Run(checkIn, () =>
            {
                // In the check-in window lv_Items is a CheckedListBox; index 0 is the only item
                // out.
                Find<CheckedListBox>(checkIn, "lv_Items").SetItemChecked(0, true);
                Find<Button>(checkIn, "b_Save").PerformClick();
            });
            Assert.Empty(Select(connMgr, "SELECT * FROM eq_checkout WHERE FK_Employees=@Key", key).Rows);
            // Checking in deletes the checkout row and puts the 2 back, so 5 are available again.
            Assert.Equal(5, Convert.ToInt32(Select(connMgr, "SELECT Available FROM equipment WHERE PK_Index=@Key", item).Rows[0][0]));
        }

        [Fact]
        public void EmploymentChecklist_SavesTheTickedItemsAndMarksTheChecklistComplete()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Checklisted");
            // A required, current checklist item, so the checklist can only be complete once it is
            // ticked.
            PrimaryKey item = Insert(connMgr, "INSERT chk_items SET Title='I-9 form', Optional=0, Deprecated=0", null);

            EmploymentChecklist checklist = EmploymentChecklist.Open(connMgr, key);
            Run(checklist, () =>
            {
                // Each item row in p_Items is its own control holding a cb_Title box; every one is
                // ticked.
                foreach (Control control in Find<Panel>(checklist, "p_Items").Controls)
                    Find<CheckBox>(control, "cb_Title").Checked = true;
                Find<Button>(checklist, "b_Save").PerformClick();
            });

            DataRow value = Assert.Single(Select(connMgr, "SELECT * FROM chk_values WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>());
            Assert.Equal(item.Index, Convert.ToInt64(value["FK_ChkItems"]));
            // With every item ticked the employee's Chk_Complete becomes 1, and a hire-request
            // event is written.
            Assert.Equal(1, Convert.ToInt32(Select(connMgr, "SELECT Chk_Complete FROM employees WHERE PK_Index=@Key", key).Rows[0][0]));
            Assert.Single(Select(connMgr, "SELECT * FROM actions_events WHERE OwnerKey=@Key AND Event=" + (int)Employee.EEvents.eHireRequest, key).Rows);
        }

        [Fact]
        public void Credentials_SavesTheCardAndListsIt()
        {
            ConnMgr connMgr = mDb.AdminSession();
            AccessControl.Init(connMgr);
            PrimaryKey key = AddApplicant(connMgr, "Cardholder");

            // The constructor takes the key before the owner type, unlike the checkout windows.
            HQ.EntryControl.EditCredential edit = new HQ.EntryControl.EditCredential(connMgr, key, PrimaryKey.EOwner.eEmployee);
            Run(edit, () =>
            {
                Find<TextBox>(edit, "t_BadgeCode").Text = "40417";
                Find<TextBox>(edit, "t_SiteCode").Text = "12";
                Find<CheckBox>(edit, "c_Active").Checked = true;
                Find<Button>(edit, "b_Save").PerformClick();
            });
            DataRow row = Assert.Single(Select(connMgr, "SELECT * FROM credentials WHERE Owner=" + (int)PrimaryKey.EOwner.eEmployee + " AND OwnerKey=@Key", key).Rows.Cast<DataRow>());
            Assert.Equal("12", row["CardSiteCode"] as string);

            HQ.EntryControl.EditCredentials list = new HQ.EntryControl.EditCredentials(connMgr, key, PrimaryKey.EOwner.eEmployee);
            ListView lv = Find<ListView>(list, "lv_Creds");
            // The list shows the badge code first and the status in sub-item 3.
            Run(list, () => Assert.Contains(lv.Items.Cast<ListViewItem>(), i => i.Text == "40417" && i.SubItems[3].Text == "Active"));
        }

        [Fact]
        public void AssignPINAndTOPSEmail_AreSavedWithThePersonAndTheEmailLoadsBack()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Pinholder");

            EditEmployee edit = (EditEmployee)EditEmployee.GetWindow(key, connMgr, null);
            string pin = null;
            Run(edit, () =>
            {
                // The PIN the button generates is read from the box before Save, to compare with
                // what is stored.
                Find<Button>(edit, "b_AssignPIN").PerformClick();
                pin = Find<TextBox>(edit, "tb_PIN").Text;
                // The email tab is selected so its button is visible; PerformClick does nothing on
                // a button that cannot be selected.
                Find<TabControl>(edit, "tabControl1").SelectedTab = Find<TabPage>(edit, "tp_Email");
                Find<Button>(edit, "b_AddTOPSEmail").PerformClick();
                edit.ValidateChildren(); // as leaving the new address for the Save button does
                Find<Button>(edit, "b_Save").PerformClick();
            });

            Assert.False(string.IsNullOrEmpty(pin));
            Assert.Equal(pin, Select(connMgr, "SELECT PIN FROM employees WHERE PK_Index=@Key", key).Rows[0][0] as string);
            DataRow email = Assert.Single(Select(connMgr, "SELECT * FROM emails WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>());
            // The generated address is the first and last name, lower case, joined by a dot.
            Assert.StartsWith("robin.pinholder@", email["Address"] as string);
            // as EditEmployee's load makes it (an Options column the cast refuses left the person unloadable)
            EmailListControl loaded = new EmailListControl(email, connMgr);
            Assert.Equal(email["Address"] as string, Find<TextBox>(loaded, "tb_Address").Text);
        }

        [Fact]
        public void Photo_PickedFileIsStoredAndShownWhenThePersonOpens()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Photographed");
            byte[] png;
            // A blank 40 by 50 image encoded as PNG in memory serves as the photo file.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(40, 50))
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                png = stream.ToArray();
            }

            EditEmployee edit = (EditEmployee)EditEmployee.GetWindow(key, connMgr, null);
            Run(edit, () =>
            {
                // what b_Photo's file pick leaves behind (SelectNewPhoto)
                typeof(EditEmployee).GetField("mNewPhotoData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(edit, png);
                // The extension is stored along with the data.
                typeof(EditEmployee).GetField("mNewPhotoExt", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(edit, ".png");
                Find<Button>(edit, "b_Save").PerformClick();
            });
            Assert.Single(Select(connMgr, "SELECT * FROM empphotos WHERE FK_Employees=@Key", key).Rows);

            // A fresh window for the same person must load the stored photo into pic_Photo.
            EditEmployee reopened = (EditEmployee)EditEmployee.GetWindow(key, connMgr, null);
            Run(reopened, () => Assert.NotNull(Find<PictureBox>(reopened, "pic_Photo").Image));
        }

        [Fact]
        public void EmployeeTest_NewTestSavesTheSeriesWithItsResult()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Testtaker");
            PrimaryKey type = Insert(connMgr, "INSERT testtypes SET Name='Urine screen', Type=1, Deprecated=0", null);
            // Two answers for the type: "Clean" with Failure 0 and "Dirty" with Failure 1.
            NonQuery nq = new NonQuery(connMgr, "INSERT testanswers (FK_TestTypes, Descr, Failure) VALUES (@Type, 'Clean', 0), (@Type, 'Dirty', 1)");
            nq.AddInputParameter("@Type", type);
            nq.Run();
            nq.Close();

            EditTest test = EditTest.GetTestWindowForNewTest(connMgr, key);
            Run(test, () =>
            {
                ComboBox types = Find<ComboBox>(test, "cb_TestTypes");
                types.SelectedItem = types.Items.Cast<object>().First(i => i.ToString() == "Urine screen");
                // Picking the answer whose Failure is 1 makes the saved result Failed 1.
                Find<ComboBox>(test, "cb_Results").SelectedItem = "Dirty";
                Find<Button>(test, "b_Save").PerformClick();
            });

            DataRow series = Assert.Single(Select(connMgr, "SELECT * FROM testseries WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>());
            // Results hang off the series, so the series row's key is bound as @Key.
            DataRow result = Assert.Single(Select(connMgr, "SELECT * FROM testresults WHERE FK_TestSeries=@Key", new PrimaryKey(series)).Rows.Cast<DataRow>());
            Assert.Equal(type.Index, Convert.ToInt64(result["FK_TestTypes"]));
            Assert.Equal(1, Convert.ToInt32(result["Failed"]));
        }

        [Fact]
        public void Schedule_ListsThePersonsAssignedShiftsOfThePeriod()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Scheduledguard");
            // Two days from today at 08:00, ending 16:00.
            DateTime start = DateTime.Today.AddDays(2).AddHours(8);
            NonQuery nq = new NonQuery(connMgr, "INSERT sch_actualshifts (FK_Employees, ScheduledStart, ScheduledEnd, Status) VALUES (@Key, @Start, @End, 1), (@Key, @Start, @End, 0)");
            nq.AddInputParameter("@Key", key);
            nq.AddInputParameter("@Start", start);
            nq.AddInputParameter("@End", start.AddHours(8));
            nq.Run();
            nq.Close();

            EmpSchedule schedule = new EmpSchedule(connMgr, key);
            ListView lv = Find<ListView>(schedule, "lv_Shifts");
            // only the shift with the assigned flag is the person's
            Run(schedule, () => Assert.Equal(start.ToShortDateString(), Assert.Single(lv.Items.Cast<ListViewItem>()).Text));
        }

        [Fact]
        public void EquipmentReport_SendsThePersonsCheckedOutItems()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Reportedholder");
            PrimaryKey item = Insert(connMgr, "INSERT equipment (FK_Divisions, Descr, Quantity, Available) SELECT FK_Divisions, 'Body camera', 3, 2 FROM employees WHERE PK_Index=@Key", key);
            NonQuery nq = new NonQuery(connMgr, "INSERT eq_checkout SET FK_Equipment=@Item, FK_Employees=@Key, Quantity=1, Date=CURDATE()");
            nq.AddInputParameter("@Item", item);
            nq.AddInputParameter("@Key", key);
            nq.Run();
            nq.Close();

            // CaptureReport returns the report JSON the call sends; the true flag is passed as the
            // checkout window would.
            Newtonsoft.Json.Linq.JObject report = HQ.Tests.Equipment.ReportJobTests.CaptureReport(connMgr,
                () => HQ.Equipment.CheckoutReport(connMgr, key, PrimaryKey.EOwner.eEmployee, true));

            Assert.EndsWith(".EQ_Checkout", (string)report["mReportName"]);
            // mDT holds the report's rows; there must be one, for the body camera.
            Assert.Equal("Body camera", (string)Assert.Single(((Newtonsoft.Json.Linq.JArray)report["mDT"]).Cast<Newtonsoft.Json.Linq.JObject>())["Descr"]);
        }

        [Fact]
        public void Underutilization_FindsTheLicenceHolderWorkingAShiftThatDoesNotNeedTheLicence()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Underused");
            DataRow emp = Select(connMgr, "SELECT FK_Divisions FROM employees WHERE PK_Index=@Key", key).Rows[0];
            long division = Convert.ToInt64(emp["FK_Divisions"]);
            PrimaryKey licence = Insert(connMgr, "INSERT licensetypes SET Descr='Personal protection', Deprecated=0", null);
            // Each INSERT after the UPDATE takes the key of the one before it through
            // LAST_INSERT_ID(), building client, contract, site, post, shift and the worked shift
            // in that order; reordering them would link rows to the wrong parent.
            NonQuery nq = new NonQuery(connMgr, "UPDATE employees SET Classification=200, Status=200, HireDate='2020-01-01', FK_Titles=(SELECT PK_Index FROM titles WHERE CanSchedule=1 LIMIT 1) WHERE PK_Index=@Key;"
                + "INSERT licenses SET FK_Employees=@Key, FK_LicenseTypes=@Licence, Valid=1, Exp=DATE_ADD(CURDATE(), INTERVAL 1 YEAR);"
                + "INSERT clients SET FK_Divisions=@Div, Name='Underused client', Status=200;"
                + "INSERT contracts SET FK_Clients=LAST_INSERT_ID(), FK_Divisions=@Div, Name='Underused contract', StartDate='2020-01-01';"
                + "INSERT sites SET FK_Contracts=LAST_INSERT_ID(), FK_Divisions=@Div, Name='Warehouse';"
                + "INSERT posts SET FK_Sites=LAST_INSERT_ID(), Name='Dock';"
                + "INSERT sch_shifts SET FK_Posts=LAST_INSERT_ID(), Name='Night', StartDate='2020-01-01';"
                + "INSERT sch_actualshifts SET FK_Shifts=LAST_INSERT_ID(), FK_Employees=@Key, ScheduledStart=@Start, ScheduledEnd=@Start, Status=1");
            nq.AddInputParameter("@Key", key);
            nq.AddInputParameter("@Licence", licence);
            nq.AddInputParameter("@Div", division);
            // DayOfWeek counts Sunday as 0, so this is the Sunday of the current week; on a
            // Wednesday, 3 days are taken off. The shift is put on the following Monday at 20:00.
            DateTime sunday = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
            nq.AddInputParameter("@Start", sunday.AddDays(1).AddHours(20));
            nq.Run();
            nq.Close();

            Underutilization search = new Underutilization(connMgr, null);
            ListView lv = Find<ListView>(search, "lv_Employees");
            Run(search, () =>
            {
                ComboBox divisions = Find<ComboBox>(search, "cb_Division");
                // The division and licence are picked by key, not by text.
                divisions.SelectedItem = divisions.Items.Cast<PKListItem>().First(i => i.Key.Index == division);
                ComboBox licences = Find<ComboBox>(search, "cb_License");
                licences.SelectedItem = licences.Items.Cast<PKListItem>().First(i => i.Key.Index == licence.Index);
                Find<Button>(search, "b_Search").PerformClick();
                DateTime until = DateTime.Now.AddSeconds(20);
                // Results arrive after the click, so messages are pumped for up to 20 s until a
                // row shows.
                while (DateTime.Now < until && lv.Items.Count == 0)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                }
            });
            ListViewItem found = Assert.Single(lv.Items.Cast<ListViewItem>());
            Assert.Equal("Underused", found.Text);
            // Sub-item 4 names the site the person worked.
            Assert.Contains("Warehouse", found.SubItems[4].Text);
        }

        /// <summary>J54: Schedules' Scheduling > Add Vacancy with a shift picked: Add stores the shift's assignment for its day.</summary>
        [Fact]
        public void AddVacancy_StoresTheAssignmentForTheShiftsDay()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // ScheduleData builds a client through to an assignment whose shift runs 08:00 to
            // 16:00 every day from 2020-01-01.
            HQ.Tests.Scheduling.ScheduleData data = new HQ.Tests.Scheduling.ScheduleData(connMgr, "Vacancy Co",
                new TimeSpan(8, 0, 0), new TimeSpan(16, 0, 0), HQ.Shift.EDOW.eEveryday, new DateTime(2020, 1, 1));
            // Sunday of this week plus 8 days is next week's Monday; for example Sunday the 5th
            // gives Monday the 13th.
            DateTime monday = HQ.Tests.Scheduling.ScheduleData.Sunday(DateTime.Today).AddDays(8);

            HR.AddVacancy add = new HR.AddVacancy(connMgr, data.SiteKey, data.PostKey, data.ShiftKey, data.AssignmentKey, monday);
            // The private Add handler is invoked directly inside Run, while the form is shown.
            Run(add, () => typeof(HR.AddVacancy).GetMethod("b_Add_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(add, new object[] { null, EventArgs.Empty }));

            DataRow row = Assert.Single(Select(connMgr, "SELECT * FROM sch_vacancies WHERE FK_Assignments=@Key", data.AssignmentKey).Rows.Cast<DataRow>());
            // The vacancy is stored for the Monday picked, starting that date, with no end date.
            Assert.Equal((int)HQ.Shift.EDOW.eMonday, Convert.ToInt32(row["DOW"]));
            Assert.Equal(monday, (DateTime)row["StartDate"]);
            Assert.True(row.IsNull("EndDate"));
        }

        [Fact]
        public void InsuranceMgr_EnrollAndDropSetTheSelectedPersonsEnrollment()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // Here @Key is the session's division, used in the plan's description; the next insert
            // uses it as the employee's division.
            PrimaryKey plan = Insert(connMgr, "INSERT insurance_plans SET Available=1, Name='Insured Plan', Descr=CONCAT('Plan ', @Key), ProbationPeriod=30", connMgr.GetDivision());
            PrimaryKey key = Insert(connMgr, "INSERT employees SET FK_Divisions=@Key, Classification=200, Status=200, FirstName='Ina', LastName='Insured', HireDate='2020-01-01'", connMgr.GetDivision());
            NonQuery nq = new NonQuery(connMgr, "INSERT insurance_enrollments SET FK_Employees=@Key, FK_InsurancePlan=@Plan, Status=200, StartDate='2020-01-01', ReasonCode=20");
            nq.AddInputParameter("@Key", key);
            nq.AddInputParameter("@Plan", plan);
            nq.Run();
            nq.Close();

            HR.InsuranceMgr mgr = new HR.InsuranceMgr(connMgr);
            ListView list = Find<ListView>(mgr, "lv_Enrollments");
            // The handlers act on the selected row, so the employee's item is selected before each
            // one is invoked.
            Action<string> click = (inName) =>
            {
                list.Items.Cast<PKListItem>().First(i => i.Key == key).Selected = true;
                typeof(HR.InsuranceMgr).GetMethod(inName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mgr, new object[] { null, EventArgs.Empty });
            };
            Run(mgr, () =>
            {
                // Enrolling sets the enrolled status on the existing row, with the plan kept and
                // today as its start.
                click("b_Enroll_Click");
                DataRow row = Assert.Single(Select(connMgr, "SELECT * FROM insurance_enrollments WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>());
                Assert.Equal((int)HR.InsuranceMgr.EEnrollmentStatus.eEnrolled, Convert.ToInt32(row["Status"]));
                Assert.Equal(plan.Index, Convert.ToInt64(row["FK_InsurancePlan"]));
                Assert.Equal(DateTime.Today, (DateTime)row["StartDate"]);

                // Dropping sets the dropped status, ends the enrollment today and records
                // termination as the reason.
                click("b_Drop_Click");
                row = Assert.Single(Select(connMgr, "SELECT * FROM insurance_enrollments WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>());
                Assert.Equal((int)HR.InsuranceMgr.EEnrollmentStatus.eDropped, Convert.ToInt32(row["Status"]));
                Assert.Equal(DateTime.Today, (DateTime)row["EndDate"]);
                Assert.Equal((int)HR.InsuranceMgr.EReasonCode.eTermination, Convert.ToInt32(row["ReasonCode"]));
            });
        }
    }
}
