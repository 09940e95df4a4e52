/*
 * Creates a timed trigger row with a direct insert, then sets its schedule through the
 * TimerSettings dialog. It saves by pressing the dialog's Save button and checks the bit masks
 * written to actions_timers. The dialog is then opened a second time on the same trigger. The test
 * checks that it reloads the saved schedule and that a second save changes the existing row
 * instead of adding a new one.
 */
using System.Data;
using System.Windows.Forms;
using HQ.ActionSys;
using Xunit;

namespace HQ.Tests.Groups
{
    /// <summary>
    /// J187: a timed trigger's schedule, set in TimerSettings (DefineTrigger's Timer button) and
    /// kept in actions_timers, which the event server's RunEventTimers reads.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class TimerSettingsTests
    {
        private readonly TestDatabase mDb;

        public TimerSettingsTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        private static T Find<T>(Control inForm, string inName) where T : Control
        {
            return (T)inForm.Controls.Find(inName, true)[0];
        }

        /// <summary>
        /// The user presses the button on the form as it is shown.
        /// </summary>
        private static void Click(Form inForm, string inButton)
        {
            inForm.Show();
            Find<Button>(inForm, inButton).PerformClick();
        }

        private static PrimaryKey NewTrigger(ConnMgr inConnMgr)
        {
            NonQuery nq = new NonQuery(inConnMgr, "INSERT actions_triggers SET TriggerName=@TriggerName, Owner=@Owner, Event=@Event, Category=@Category, Status=@Status");
            nq.AddInputParameter("@TriggerName", "Weekly report");
            nq.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEventReport);
            nq.AddInputParameter("@Event", 33);      // ActionSys.EInternalReports.eTurnoverReport
            nq.AddInputParameter("@Category", 9);    // ActionSys.ECategories.eInternalReports
            nq.AddInputParameter("@Status", 1);      // ActionSys.ETriggerStatus.eActive
            // Run with a null key returns the key of the inserted trigger row, which links the
            // timer row to this trigger.
            PrimaryKey key = nq.Run((PrimaryKey)null);
            nq.Close();
            return key;
        }

        [Fact]
        public void Save_KeepsTheScheduleAndOpensItAgain()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey trigger = NewTrigger(connMgr);

            using (TimerSettings dlg = new TimerSettings(connMgr, trigger))
            {
                // Monday and Friday, March, the 15th and the last day of the month are chosen, so
                // each mask ends up with known bits.
                Find<CheckBox>(dlg, "c_Mon").Checked = true;
                Find<CheckBox>(dlg, "c_Fri").Checked = true;
                Find<CheckBox>(dlg, "c_Mar").Checked = true;
                Find<CheckBox>(dlg, "c_15").Checked = true;
                Find<CheckBox>(dlg, "c_LastDayOfMonth").Checked = true;
                // Repeat-daily is switched on with a count of 30, which should come back in
                // RptDailyCount.
                Find<CheckBox>(dlg, "c_RptDaily").Checked = true;
                Find<NumericUpDown>(dlg, "n_RptDaily").Value = 30;
                Click(dlg, "b_Save");
                // A DialogResult of OK shows that Save accepted the settings and closed the
                // dialog.
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }

            Query q = new Query(connMgr, "SELECT * FROM actions_timers WHERE FK_Triggers=@FK_Triggers", "actions_timers");
            q.AddInputParameter("@FK_Triggers", trigger);
            DataTable rows = q.Run();
            q.Close();
            // One schedule row is kept per trigger.
            Assert.Single(rows.Rows);
            // bit i = day of week i (Sunday 0), month i (January 0), day of month i (0 = last day)
            Assert.Equal(2 + 32, (int)rows.Rows[0]["DOW"]);
            // Only March is set, and March is month 2, so the mask is 1 << 2 = 4.
            Assert.Equal(4, (int)rows.Rows[0]["Months"]);
            // The last-day box sets bit 0, which is 1, and the 15th sets bit 15, which is 32768,
            // giving 32769.
            Assert.Equal(1 + (1 << 15), (int)rows.Rows[0]["DOM"]);
            Assert.Equal(30, (int)rows.Rows[0]["RptDailyCount"]);
            Assert.True(Query.ExtractBool(rows.Rows[0], "RptDaily", false));

            // opened again it shows the saved schedule, and a second save updates the same row
            using (TimerSettings dlg = new TimerSettings(connMgr, trigger))
            {
                Assert.True(Find<CheckBox>(dlg, "c_Fri").Checked);
                // Saturday was never ticked, so its box must load as unchecked.
                Assert.False(Find<CheckBox>(dlg, "c_Sat").Checked);
                Assert.True(Find<CheckBox>(dlg, "c_LastDayOfMonth").Checked);
                Assert.Equal(30, Find<NumericUpDown>(dlg, "n_RptDaily").Value);
                // Saturday is added on top of the loaded schedule before the second save.
                Find<CheckBox>(dlg, "c_Sat").Checked = true;
                Click(dlg, "b_Save");
            }
            q = new Query(connMgr, "SELECT DOW FROM actions_timers WHERE FK_Triggers=@FK_Triggers", "actions_timers");
            q.AddInputParameter("@FK_Triggers", trigger);
            rows = q.Run();
            q.Close();
            // Still one row, so the second save updated the existing row instead of inserting
            // another.
            Assert.Single(rows.Rows);
            // Saturday is day 6, so 64 is added to the earlier 2 (Monday) + 32 (Friday), giving
            // 98.
            Assert.Equal(2 + 32 + 64, (int)rows.Rows[0]["DOW"]);
        }
    }
}
