using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace HQ.Tests.Employees
{
    /// <summary>
    /// J23, J24, J28, J29/J31, J30, J57 through the windows as MainForm opens them (or the method
    /// the window's handler calls), on the test database.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class EmployeeJobTests
    {
        private readonly TestDatabase mDb;

        public EmployeeJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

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
            inForm.Show();
            Application.DoEvents();
            try
            {
                inAct();
            }
            finally
            {
                if (!inForm.IsDisposed)
                    inForm.Close();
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
                Find<TextBox>(edit, "tb_SSN").Text = ssn.Substring(0, 3) + "-" + ssn.Substring(3, 2) + "-" + ssn.Substring(5);
                Find<ComboBox>(edit, "cb_Gender").SelectedIndex = 1;
                Find<ComboBox>(edit, "cb_Race").SelectedIndex = 0;
                Find<Button>(edit, "b_Save").PerformClick();
            });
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
            Assert.Equal((long)Employee.EClassification.eApplicant, (long)row["Classification"]);
            Assert.Equal((long)Employee.EStatus.eSetup, (long)row["Status"]);
            Assert.Equal("F", row["Gender"] as string);
            Assert.False(row.IsNull("AppDate"));
            Assert.Equal("Austin TX", row["POB"] as string);

            DataTable history = Select(connMgr, "SELECT Descr FROM history WHERE FK_Employees=@Key", key);
            Assert.Contains(history.Rows.Cast<DataRow>(), r => (r["Descr"] as string) == "New Applicant");
        }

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

            EditEmployee edit = (EditEmployee)EditEmployee.GetWindow(key, connMgr, null);
            Run(edit, () =>
            {
                Assert.Equal("Editedperson", Find<TextBox>(edit, "tb_LName").Text);
                Find<TextBox>(edit, "tb_POB").Text = "El Paso TX";
                Assert.Null(Validate(edit));
                Find<Button>(edit, "b_Save").PerformClick();
            });

            DataRow row = Select(connMgr, "SELECT * FROM employees WHERE PK_Index=@Key", key).Rows[0];
            Assert.Equal("El Paso TX", row["POB"] as string);
            Assert.Equal((long)Employee.EClassification.eApplicant, (long)row["Classification"]);
        }

        [Fact]
        public void ValidateForSave_RefusesATakenSSNAndAnEmployeeWithoutNumber()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Ssnholder");
            string ssn = (string)Select(connMgr, "SELECT SSN FROM employees WHERE PK_Index=@Key", key).Rows[0]["SSN"];

            EditEmployee edit = new EditEmployee(Employee.EClassification.eEmployee, connMgr, null);
            try
            {
                Find<TextBox>(edit, "tb_LName").Text = "Second";
                Find<TextBox>(edit, "tb_FName").Text = "Robin";
                Find<TextBox>(edit, "tb_POB").Text = "Austin TX";
                Find<TextBox>(edit, "tb_SSN").Text = ssn;
                Find<TextBox>(edit, "tb_EmpNum").Text = "";
                Find<ComboBox>(edit, "cb_Gender").SelectedIndex = 0;
                Find<ComboBox>(edit, "cb_Race").SelectedIndex = 0;
                string err = Validate(edit);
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

            NonQuery nq = new NonQuery(connMgr, "UPDATE employees SET Classification=@Class, Status=@Status WHERE PK_Index=@Key");
            nq.AddInputParameter("@Key", key);
            nq.AddInputParameter("@Class", (int)Employee.EClassification.eEmployee);
            nq.AddInputParameter("@Status", (int)Employee.EStatus.eActive);
            nq.Run();
            nq.Close();
            Employee.EClassification classification;
            Assert.False(Employee.Hire(connMgr, key, out status, out classification, out date));

            nq = new NonQuery(connMgr, "UPDATE employees SET Status=@Status WHERE PK_Index=@Key");
            nq.AddInputParameter("@Key", key);
            nq.AddInputParameter("@Status", (int)Employee.EStatus.eInactive);
            nq.Run();
            nq.Close();
            Assert.False(Employee.Terminate(connMgr, key, out status, out date, out rehire));

            DataRow row = Select(connMgr, "SELECT * FROM employees WHERE PK_Index=@Key", key).Rows[0];
            Assert.True(row.IsNull("HireDate"));
            Assert.True(row.IsNull("TermDate"));
        }

        [Fact]
        public void LicenseManager_AddsThePersonAndCompletesThePSB50()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Licensee");

            LicenseManagerSys.EmpInfo info = LicenseManagerSys.AddEmployee(connMgr, key, connMgr.GetDivision(), true);
            DataRow lm = Assert.Single(Select(connMgr, "SELECT * FROM lm_emps WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>());
            Assert.Equal((long)LicenseManagerSys.EEmpStatus.eSetup, Convert.ToInt64(lm["Status"]));
            Assert.Single(Select(connMgr, "SELECT * FROM actions_events WHERE OwnerKey=@Key AND Event=" + (int)Employee.EEvents.eLMEmployeeAdded, key).Rows.Cast<DataRow>());

            info.LicenseTypeKey = new PrimaryKey((long)LicenseManagerSys.ELicenseTypeKeys.eNonCommLicense);
            LicenseManagerSys.Save(connMgr, info);
            LicenseManagerSys.CompletePSB50(connMgr, info.LMKey);

            lm = Select(connMgr, "SELECT * FROM lm_emps WHERE FK_Employees=@Key", key).Rows[0];
            Assert.Equal((long)LicenseManagerSys.EEmpStatus.eComplete, Convert.ToInt64(lm["Status"]));
            Assert.False(lm.IsNull("PSB50"));
            DataRow evt = Assert.Single(Select(connMgr, "SELECT * FROM actions_events WHERE OwnerKey=@Key AND Event=" + (int)Employee.EEvents.ePSB50Prepared_NonComm, key).Rows.Cast<DataRow>());
            Assert.Equal(info.LMKey.Index, Convert.ToInt64(evt["ForeignKey"]));
        }

        [Fact]
        public void ScheduleLeave_WritesThePendingLeaveWithItsEventAndHistory()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey key = AddApplicant(connMgr, "Leavetaker");

            EditLeave edit = new EditLeave(connMgr, key);
            Run(edit, () =>
            {
                edit.LeaveType = Leave.EType.eSickLeave;
                edit.Comments = "flu";
                Find<Button>(edit, "b_Save").PerformClick();
            });

            DataRow leave = Assert.Single(Select(connMgr, "SELECT * FROM leaves WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>());
            Assert.Equal((int)Leave.EType.eSickLeave, (int)leave["Type"]);
            Assert.Equal(Leave.EStatus.ePending, (Leave.EStatus)(int)leave["Status"]);
            Assert.Equal("flu", leave["Comments"] as string);

            DataRow evt = Assert.Single(Select(connMgr, "SELECT * FROM actions_events WHERE OwnerKey=@Key AND Event=" + (int)Employee.EEvents.eLeaveScheduled, key).Rows.Cast<DataRow>());
            Assert.Equal((long)leave["PK_Index"], Convert.ToInt64(evt["ForeignKey"]));
            Assert.Contains(Select(connMgr, "SELECT Descr FROM history WHERE FK_Employees=@Key", key).Rows.Cast<DataRow>(),
                r => (r["Descr"] as string).StartsWith("Scheduled " + Leave.TypeName(Leave.EType.eSickLeave)));
        }

        [Fact]
        public void EmployeeList_ShowsThePeopleTheQueryFinds()
        {
            ConnMgr connMgr = mDb.AdminSession();
            AccessControl.Init(connMgr);
            AddApplicant(connMgr, "Listedperson");

            EmployeeList list = new EmployeeList(connMgr, null);
            ListView lv = Find<ListView>(list, "lv_Employees");
            Run(list, () =>
            {
                DateTime until = DateTime.Now.AddSeconds(20);
                while (DateTime.Now < until && !lv.Items.Cast<ListViewItem>().Any(i => i.Text == "Listedperson"))
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                }
            });
            Assert.Contains(lv.Items.Cast<ListViewItem>(), i => i.Text == "Listedperson");
        }
    }
}
