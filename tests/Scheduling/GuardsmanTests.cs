/*
 * Checks a contract's patrol routes from end to end on ScheduleData. EditPatrolRoute saves a tag
 * route owned by the contract, and the test checks the new gm_routes row. The PatrolRoutes window
 * must then list the route, and its deprecate button must clear the eActive bit in the row's
 * Options.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.Guardsman;
using HQ.Tests.Clients;
using Xunit;

namespace HQ.Tests.Scheduling
{
    /// <summary>
    /// Patrol routes of a contract (J106): a route made in EditPatrolRoute, listed by PatrolRoutes
    /// and deprecated there.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class GuardsmanTests
    {
        private readonly TestDatabase mDb;

        public GuardsmanTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void ARouteMadeForAContractIsListedAndCanBeDeprecated()
        {
            // Only the contract of this data is used here; the shift hours and start date are what
            // ScheduleData needs to build it.
            ScheduleData data = new ScheduleData(mDb.AdminSession(), "Patrol Co", new TimeSpan(8, 0, 0), new TimeSpan(16, 0, 0),
                HQ.Shift.EDOW.eEveryday, new DateTime(2021, 1, 1));
            PrimaryKey route;
            using (var edit = new EditPatrolRoute(data.ConnMgr, Options.EPatrolRouteType.eTagRoute, PrimaryKey.EOwner.eContract, data.ContractKey))
            {
                edit.Show();
                ClientsData.Find<TextBox>(edit, "t_Name").Text = "Perimeter";
                ClientsData.Find<CheckBox>(edit, "c_Active").Checked = true;
                ClientsData.Find<TextBox>(edit, "t_Count").Text = "3";
                ClientsData.Find<Button>(edit, "b_Save").PerformClick();
                // RouteKey is read after Save, so it is the key of the stored row.
                route = edit.RouteKey;
            }
            DataRow row = data.Rows("SELECT * FROM gm_routes WHERE PK_Index=@Key", "@Key", route).Single();
            Assert.Equal("Perimeter", row["Name"] as string);
            Assert.Equal(PrimaryKey.EOwner.eContract, (PrimaryKey.EOwner)(int)row["Owner"]);
            Assert.Equal(3, (int)row["PatrolCount"]);
            // With a count entered, the frequency column stays null.
            Assert.True(row.IsNull("PatrolFreq"));

            PatrolRoutes routes = PatrolRoutes.GetPatrolRoutes(data.ConnMgr, data.ContractKey);
            try
            {
                ListView list = ClientsData.Find<ListView>(routes, "lv_Routes");
                // The list can fill after the window is returned, so messages are pumped for at
                // most 100 rounds of 50 ms, about 5 seconds, until an item appears.
                for (int i = 0; i < 100 && list.Items.Count == 0; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                }
                // The new division's contract has only this route, so exactly one item is
                // expected.
                ListViewItem item = list.Items.Cast<ListViewItem>().Single();
                Assert.Equal("Perimeter", item.SubItems[1].Text);
                item.Selected = true;
                ClientsData.Find<ToolStrip>(routes, "toolStrip3").Items["b_DeprecateRoute"].PerformClick();
            }
            finally
            {
                routes.Close();
            }
            int options = (int)data.Rows("SELECT Options FROM gm_routes WHERE PK_Index=@Key", "@Key", route).Single()["Options"];
            // The row is still there after deprecating; only the eActive bit of Options is
            // cleared.
            Assert.Equal(0, options & (int)Options.EPatrolRouteOptions.eActive);
        }
    }
}
