/*
 * Prints a guard's week on screen through PrintSchedules and checks the report request it sends to
 * the server that ReportClientTests.WithServer runs. The handler keeps the Report object of that
 * request. The form's on-screen check box and print handler are private, so both are reached by
 * reflection.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using HQ.Scheduling;
using HQ.Tests.Documents;
using Newtonsoft.Json.Linq;
using Xunit;

namespace HQ.Tests.Scheduling
{
    /// <summary>
    /// J97: Print Schedules sends a guard's schedule to the Report Server (here the test's server
    /// at the address the local settings name, as ReportClientTests does).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class PrintScheduleTests
    {
        private readonly TestDatabase mDb;

        public PrintScheduleTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void PrintingOnScreenSendsTheGuardsScheduleWithItsShift()
        {
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Print Co", new TimeSpan(6, 0, 0), new TimeSpan(14, 0, 0), HQ.Shift.EDOW.eEveryday, new DateTime(2020, 1, 1));
            PrimaryKey guard = data.NewGuard("Paula", "Print", "7010");
            DateTime sunday = ScheduleData.Sunday(DateTime.Today);
            // A Tuesday shift of the current week is assigned and saved first, so the report has a
            // shift to carry.
            ActualShift shift = data.ShiftOn(data.LoadWeek(sunday), sunday.AddDays(2));
            shift.Assign(data.ConnMgr, data.Guard(guard), ActualShift.EReasonCode.eInitialAssignment, null);
            shift.Save(data.ConnMgr);

            JObject report = null;
            // The handler keeps the Report object of the last request it receives.
            ReportClientTests.WithServer(data.ConnMgr, (type, json, writer) => report = (JObject)json["Report"], 1, () =>
            {
                using (PrintSchedules form = new PrintSchedules(data.ConnMgr, guard, PrimaryKey.EOwner.eEmployee, sunday))
                {
                    ((CheckBox)typeof(PrintSchedules).GetField("c_OnScreen", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Checked = true;
                    // The private click handler is invoked with a null sender, as the Print button
                    // would.
                    typeof(PrintSchedules).GetMethod("b_Print_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
                }
            });

            Assert.Equal("HQReports.Reports.EmpSchedule", (string)report["mReportName"]);
            Assert.Contains("Paula", report["mDT"].ToString());
            string shifts = report["mSubReports"].ToString();
            // The site name is the data's name plus " HQ", and the shift starts at 06:00 on the
            // Tuesday, written as yyyy-MM-dd followed by T06:00:00.
            Assert.Contains("Print Co HQ", shifts);
            Assert.Contains(sunday.AddDays(2).ToString("yyyy-MM-dd") + "T06:00:00", shifts);
        }
    }
}
