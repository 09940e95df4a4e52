/*
 * Checks the stock arithmetic the equipment dialogs apply, reusing EquipmentJobTests.NewType on
 * the test database. It covers how the check-out list splits serialised stock from stock without
 * serials, how a partial check-in treats ordinary and disposable items, that receiving nothing
 * changes nothing, and how disposing ticked serials, check-outs and plain units moves each count
 * and writes history. Each test seeds its rows directly, drives one dialog through its named
 * controls and reads the tables back.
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
    /// The stock rules the check-out, check-in and receive jobs rest on.
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class EquipmentRuleTests
    {
        private readonly TestDatabase mDb;

        public EquipmentRuleTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        [Fact]
        public void CheckOutList_OffersFreeSerialsOneByOne_AndTheStockWithoutSerialsAsOneRow()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string descr = PayrollData.Unique("Scanner");
            // 4 on hand and 3 available, with three serials: one free, one checked out below and
            // one marked Disposed.
            PrimaryKey type = EquipmentJobTests.NewType(connMgr, descr, HQ.Equipment.EBaseTypes.eGeneral, true, 4, 3);
            PayrollData.Insert(connMgr, "serialnumbers", "SerialNumber", "S-FREE", "FK_Equipment", type);
            PrimaryKey taken = PayrollData.Insert(connMgr, "serialnumbers", "SerialNumber", "S-OUT", "FK_Equipment", type);
            PayrollData.Insert(connMgr, "serialnumbers", "SerialNumber", "S-GONE", "FK_Equipment", type, "Disposed", true);
            PayrollData.Insert(connMgr, "eq_checkout", "FK_Equipment", type, "FK_SerialNumbers", taken, "Quantity", 1, "Date", DateTime.Today);
            PrimaryKey client = PayrollData.NewClient(connMgr, PayrollData.Unique("Eq Client"));

            using (CheckOut_Equipment dlg = new CheckOut_Equipment(connMgr, PrimaryKey.EOwner.eClient, client))
            {
                dlg.Show();
                string[][] rows = PayrollData.Find<ListView>(dlg, "lv_Items").Items.Cast<ListViewItem>().Where(i => i.Text == descr)
                    .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
                // Two rows for this type: the free serial and one row for the stock that has no
                // serial.
                Assert.Equal(2, rows.Length);
                Assert.Contains(rows, r => r.Contains("S-FREE"));
                Assert.DoesNotContain(rows, r => r.Contains("S-OUT") || r.Contains("S-GONE"));
                // 3 available less the 2 serials still in stock records: 1 without a serial
                Assert.Contains(rows, r => r[1] == "" && r[r.Length - 1] == "1");
                dlg.Close();
            }
        }

        [Fact]
        public void CheckIn_PartOfACheckOutStaysOut_DisposableItemsAreUsedUpNotRestocked()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string vest = PayrollData.Unique("Vest");
            string gloves = PayrollData.Unique("Gloves");
            // Vests: 10 on hand, 5 available, 5 out to the client. Gloves are Disposable: 10 on
            // hand, 6 available, 4 out.
            PrimaryKey vestType = EquipmentJobTests.NewType(connMgr, vest, HQ.Equipment.EBaseTypes.eUniform, false, 10, 5);
            PrimaryKey glovesType = PayrollData.Insert(connMgr, "equipment", "Descr", gloves, "BaseType", (int)HQ.Equipment.EBaseTypes.eGeneral,
                "Disposable", true, "FK_Divisions", connMgr.GetDivision(), "Quantity", 10, "Available", 6);
            PrimaryKey client = PayrollData.NewClient(connMgr, PayrollData.Unique("Eq Client"));
            PrimaryKey vestOut = PayrollData.Insert(connMgr, "eq_checkout", "FK_Equipment", vestType, "FK_Clients", client, "Quantity", 5, "Date", DateTime.Today);
            PrimaryKey glovesOut = PayrollData.Insert(connMgr, "eq_checkout", "FK_Equipment", glovesType, "FK_Clients", client, "Quantity", 4, "Date", DateTime.Today);

            using (CheckIn_Equipment dlg = new CheckIn_Equipment(connMgr, PrimaryKey.EOwner.eClient, client))
            {
                dlg.Show();
                CheckedListBox items = PayrollData.Find<CheckedListBox>(dlg, "lv_Items");
                for (int i = 0; i < items.Items.Count; i++)
                    items.SetItemChecked(i, true);
                // The one quantity of 3 applies to every ticked line, so each check-out returns 3
                // of its units.
                PayrollData.Find<TextBox>(dlg, "tb_Quantity").Text = "3";
                PayrollData.Find<Button>(dlg, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }

            // Vests: the check-out drops from 5 to 2 and Available rises from 5 to 8 while
            // Quantity stays 10. Gloves: the check-out drops from 4 to 1, but the 3 returned are
            // used up, so Quantity falls from 10 to 7 and Available stays 6.
            Assert.Equal(2, (int)PayrollData.Row(connMgr, "eq_checkout", vestOut)["Quantity"]);
            Assert.Equal(1, (int)PayrollData.Row(connMgr, "eq_checkout", glovesOut)["Quantity"]);
            DataRow vestRow = PayrollData.Row(connMgr, "equipment", vestType);
            Assert.Equal(10, (int)vestRow["Quantity"]);
            Assert.Equal(8, (int)vestRow["Available"]);
            DataRow glovesRow = PayrollData.Row(connMgr, "equipment", glovesType);
            Assert.Equal(7, (int)glovesRow["Quantity"]);
            Assert.Equal(6, (int)glovesRow["Available"]);
        }

        [Fact]
        public void Receive_WithNoQuantity_ClosesWithoutChangingTheStock()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string descr = PayrollData.Unique("Whistle");
            PrimaryKey type = EquipmentJobTests.NewType(connMgr, descr, HQ.Equipment.EBaseTypes.eGeneral, false, 4, 2);

            using (Receive_Equipment dlg = new Receive_Equipment(connMgr, type, descr))
            {
                dlg.Show();
                // Save with nothing entered still closes with OK, and the dialog's Quantity reads
                // 0, not the 4 on hand.
                PayrollData.Find<Button>(dlg, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                Assert.Equal(0, dlg.Quantity);
            }

            DataRow row = PayrollData.Row(connMgr, "equipment", type);
            Assert.Equal(4, (int)row["Quantity"]);
            Assert.Equal(2, (int)row["Available"]);
            Assert.Empty(PayrollData.Rows(connMgr, "SELECT * FROM eq_history WHERE FK_Equipment=@K", "@K", type));
        }
            /// <summary>
            /// 4 on hand and 3 available, with two serials, C-LENT out to a client. Ticking both
            /// and disposing one plain unit should leave 4 - 3 = 1 on hand and 3 - 2 = 1 available,
            /// since the lent unit was never counted as available.
            /// </summary>
            [Fact]
        public void Dispose_TickedSerialsAndCheckOutsAndPlainUnitsLeaveTheStock_ACheckedOutUnitOnlyTheQuantity()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string descr = PayrollData.Unique("Camera");
            PrimaryKey type = EquipmentJobTests.NewType(connMgr, descr, HQ.Equipment.EBaseTypes.eGeneral, true, 4, 3);
            PrimaryKey free = PayrollData.Insert(connMgr, "serialnumbers", "SerialNumber", "C-FREE", "FK_Equipment", type);
            PrimaryKey lent = PayrollData.Insert(connMgr, "serialnumbers", "SerialNumber", "C-LENT", "FK_Equipment", type);
            PrimaryKey client = PayrollData.NewClient(connMgr, PayrollData.Unique("Eq Client"));
            PrimaryKey checkout = PayrollData.Insert(connMgr, "eq_checkout", "FK_Equipment", type, "FK_SerialNumbers", lent, "FK_Clients", client, "Quantity", 1, "Date", DateTime.Today);

            using (Dispose_EquipmentX dlg = new Dispose_EquipmentX(connMgr, type))
            {
                dlg.Show();
                ListView items = PayrollData.Find<ListView>(dlg, "lb_Items");
                // Both serials are listed, the lent one included.
                Assert.Equal(2, items.Items.Count);
                foreach (ListViewItem item in items.Items)
                    item.Checked = true;
                PayrollData.Find<TextBox>(dlg, "tb_QuantityToDispose").Text = "1";
                PayrollData.Find<Button>(dlg, "b_Dispose").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                Assert.Equal(1, dlg.Quantity);
                Assert.Equal(1, dlg.Available);
            }

            DataRow row = PayrollData.Row(connMgr, "equipment", type);
            Assert.Equal(1, (int)row["Quantity"]);
            Assert.Equal(1, (int)row["Available"]);
            Assert.Empty(PayrollData.Rows(connMgr, "SELECT * FROM serialnumbers WHERE FK_Equipment=@K", "@K", type));
            // The lent serial's check-out row is removed along with it.
            Assert.Empty(PayrollData.Rows(connMgr, "SELECT * FROM eq_checkout WHERE PK_Index=@K", "@K", checkout));
            // One eDisposed history row of quantity 1 for each unit, in the order inserted.
            Assert.Equal(new[] { 1, 1, 1 }, PayrollData.Rows(connMgr, "SELECT Quantity FROM eq_history WHERE FK_Equipment=@K AND Event=@E ORDER BY PK_Index",
                "@K", type, "@E", (int)HQ.Equipment.EEvents.eDisposed).Select(r => Convert.ToInt32(r["Quantity"])).ToArray());
        }
    }
}
