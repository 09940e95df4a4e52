/*
 * Tests the vehicle screens against the shared test database. NewVehicle writes a vehicle for each
 * test. Each test opens a window on that vehicle, drives its controls by name, and checks either
 * the texts the lists show or the rows the save writes. Texts turns a list's cells into strings so
 * any cell can be matched. Each test finds its own vehicle by unit ID or key among every vehicle
 * listed.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using HQ.Tests.Payroll;
using Xunit;

namespace HQ.Tests.Equipment
{
    /// <summary>
    /// J160 the Vehicle Manager, J161 fuel entries: on a vehicle received as Receive_Vehicles writes
    /// it (an equipment type of base type vehicle, its serial number (VIN) and eq_vehicles row).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class VehicleJobTests
    {
        private readonly TestDatabase mDb;

        public VehicleJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// Writes three linked rows: an equipment type of vehicle base type, a serial number "VIN-"
        /// plus the unit ID on that type, and the eq_vehicles row on that serial. Odometer and
        /// LastFuelOdo both start at 12000, which J161's mileage depends on. Registration and
        /// inspection fall a year ahead. Returns the eq_vehicles key, which maintenance rows and
        /// dates attach to.
        /// </summary>
        internal static PrimaryKey NewVehicle(ConnMgr inConnMgr, string inUnitID)
        {
            PrimaryKey type = EquipmentJobTests.NewType(inConnMgr, PayrollData.Unique("Sedan"), HQ.Equipment.EBaseTypes.eVehicle, true, 1, 1);
            PrimaryKey serial = PayrollData.Insert(inConnMgr, "serialnumbers", "SerialNumber", "VIN-" + inUnitID, "FK_Equipment", type);
            return PayrollData.Insert(inConnMgr, "eq_vehicles", "FK_SerialNumbers", serial, "UnitID", inUnitID, "License", "PL-" + inUnitID,
                "Registration", DateTime.Today.AddYears(1), "Inspection", DateTime.Today.AddYears(1), "Odometer", 12000, "LastFuelOdo", 12000, "Status", 0);
        }

        private static string[] Texts(ListView inList)
        {
            // Flattens every item's subitem texts into one array, so an assertion matches a value
            // whatever column holds it.
            return inList.Items.Cast<ListViewItem>().SelectMany(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>()).Select(s => s.Text).ToArray();
        }

        [Fact]
        public void J160_VehicleMgr_ShowsTheVehiclesMaintenanceAndDates_FuelEntriesOnlyWhenAskedFor()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string unit = PayrollData.Unique("U");
            PrimaryKey vehicle = NewVehicle(connMgr, unit);
            // A repair three days back and a refuel yesterday; the history is expected to show the
            // repair and to hide the refuel until fuel entries are asked for.
            PayrollData.Insert(connMgr, "eq_vehmaint", "FK_EqVehicles", vehicle, "MaintType", (int)HQ.Equipment.EMaintenanceType.eRepair,
                "ActionDate", DateTime.Today.AddDays(-3), "Odometer", 11900L, "Summary", "Brake pads", "Amount", 180.0);
            PayrollData.Insert(connMgr, "eq_vehmaint", "FK_EqVehicles", vehicle, "MaintType", (int)HQ.Equipment.EMaintenanceType.eRefuel,
                "ActionDate", DateTime.Today.AddDays(-1), "Odometer", 12000L, "Summary", "Refuel", "Amount", 40.0);
            // A date owned by the vehicle, ten days ahead, expected in lv_Dates once the vehicle
            // is selected.
            DatesSupport.UpdateDate(connMgr, DateTime.Today.AddDays(10), PrimaryKey.EOwner.eVehicle, vehicle, "Emissions test", "", DatesSupport.EFlags.eNone, null);

            using (VehicleMgr window = new VehicleMgr(connMgr, null))
            {
                window.Show();
                ListView vehicles = PayrollData.Find<ListView>(window, "lv_Vehicles");
                // Column 1 holds the unit ID. Single fails if the vehicle is missing or listed
                // twice. Selecting the row fills the history and dates lists that the next asserts
                // read.
                ListViewItem row = vehicles.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == unit);
                row.Selected = true;
                string[] history = Texts(PayrollData.Find<ListView>(window, "lv_History"));
                Assert.Contains("Brake pads", history);
                Assert.DoesNotContain("Refuel", history);
                Assert.Contains("Emissions test", Texts(PayrollData.Find<ListView>(window, "lv_Dates")));

                ToolStrip strip = PayrollData.Find<ToolStrip>(window, "toolStrip1");
                // The toolbar toggle adds refuel entries to the history, so the list is read again
                // after the click.
                strip.Items["c_ShowFuelEntries"].PerformClick();
                Assert.Contains("Refuel", Texts(PayrollData.Find<ListView>(window, "lv_History")));
                window.Close();
            }
        }

        [Fact]
        public void J161_FuelEntry_RecordsTheRefuelAndMovesTheOdometer()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string unit = PayrollData.Unique("F");
            PrimaryKey vehicle = NewVehicle(connMgr, unit);

            using (FuelEntry dlg = new FuelEntry(connMgr))
            {
                dlg.Show();
                ListView vehicles = PayrollData.Find<ListView>(dlg, "lv_Vehicles");
                // The dialog's vehicle items carry their keys, so the vehicle is picked by key
                // rather than by text.
                vehicles.Items.Cast<PKListItem>().Single(i => i.Key == vehicle).Selected = true;
                PayrollData.Find<TextBox>(dlg, "t_Odometer").Text = "12300";
                PayrollData.Find<TextBox>(dlg, "t_Amount").Text = "35.00";
                PayrollData.Find<TextBox>(dlg, "t_Gallons").Text = "10";
                // 300 miles on 10 gallons
                Assert.Equal("30", PayrollData.Find<Label>(dlg, "l_MPG").Text);
                // Price per gallon: 35.00 over 10 gallons is 3.50, shown in the current culture's
                // currency format.
                Assert.Equal($"{3.5m:C}", PayrollData.Find<Label>(dlg, "l_Price").Text);
                PayrollData.Find<Button>(dlg, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }

            // Assert.Single holds because the vehicle is new: the save writes exactly one
            // maintenance row for it.
            DataRow entry = Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM eq_vehmaint WHERE FK_EqVehicles=@K", "@K", vehicle));
            Assert.Equal((int)HQ.Equipment.EMaintenanceType.eRefuel, (int)entry["MaintType"]);
            // The casts follow the stored column types, long here and int on eq_vehicles; a cast
            // to the wrong type throws.
            Assert.Equal(12300L, (long)entry["Odometer"]);
            Assert.Equal(35.0, (double)entry["Amount"]);
            DataRow row = PayrollData.Row(connMgr, "eq_vehicles", vehicle);
            // Both the odometer and the last-fuel reading move to the entered 12300, so the next
            // refuel's mileage counts from here.
            Assert.Equal(12300, (int)row["Odometer"]);
            Assert.Equal(12300, (int)row["LastFuelOdo"]);
        }
            [Fact]
        public void J161_MaintenanceEntry_FixingAnOpenProblemReportRecordsTheEntryAndClosesTheReport()
        {
            ConnMgr connMgr = mDb.AdminSession();
            PrimaryKey vehicle = NewVehicle(connMgr, PayrollData.Unique("M"));
            // The open problem: a repair row with no odometer or amount, and an eq_vehreport row
            // pointing at it.
            PrimaryKey reported = PayrollData.Insert(connMgr, "eq_vehmaint", "FK_EqVehicles", vehicle, "MaintType", (int)HQ.Equipment.EMaintenanceType.eRepair,
                "ActionDate", DateTime.Today.AddDays(-2), "Summary", "Problem report");
            PrimaryKey report = PayrollData.Insert(connMgr, "eq_vehreport", "FK_VehMaint", reported, "Descr", "Wipers streak");

            using (VehicleEntry dlg = new VehicleEntry(connMgr, vehicle, connMgr.GetDivision()))
            {
                dlg.Show();
                PayrollData.Find<ListView>(dlg, "lv_Vehicles").Items.Cast<PKListItem>().Single(i => i.Key == vehicle).Selected = true;
                // Checking the report's action fills the summary with "Fixed " plus the report
                // text, as the next assert checks.
                PayrollData.Find<ListView>(dlg, "lv_Actions").Items.Cast<ListViewItem>().Single(i => i.Text == "Report: Wipers streak").Checked = true;
                Assert.Equal("Fixed Wipers streak", PayrollData.Find<TextBox>(dlg, "t_Summary").Text);
                PayrollData.Find<TextBox>(dlg, "t_Odometer").Text = "12500";
                PayrollData.Find<TextBox>(dlg, "t_Amount").Text = "60.00";
                PayrollData.Find<Button>(dlg, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }

            // Leaves out the report's own maintenance row, so Single finds only the entry the
            // dialog saved.
            DataRow entry = PayrollData.Rows(connMgr, "SELECT * FROM eq_vehmaint WHERE FK_EqVehicles=@K AND PK_Index<>@R", "@K", vehicle, "@R", reported).Single();
            Assert.Equal("Fixed Wipers streak", entry["Summary"] as string);
            Assert.Equal(12500L, (long)entry["Odometer"]);
            Assert.Equal(60.0, (double)entry["Amount"]);
            // The report's FixedBy column must hold the new entry's key, which links the fix to
            // the report.
            Assert.Equal(new PrimaryKey(entry), new PrimaryKey(PayrollData.Row(connMgr, "eq_vehreport", report), "FixedBy"));
            Assert.Equal(12500, (int)PayrollData.Row(connMgr, "eq_vehicles", vehicle)["Odometer"]);
        }
    }
}
