/*
 * Exercises the Equipment windows end to end on the test database. Each test seeds equipment,
 * serialnumbers, client and eq_checkout rows with PayrollData.Insert, opens one window modeless
 * with Show, drives its controls by name and reads the equipment, serialnumbers, eq_checkout and
 * eq_history rows back to check both counts. NewType and Call are internal, and the rule and
 * report test classes reuse them. Call runs a window's method, public or not, without its button,
 * as the inventory test does with DoReconcile.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HQ.Tests.Payroll;
using Xunit;

namespace HQ.Tests.Equipment
{
    /// <summary>
    /// J156 the catalogue, J157 receiving and history, J158 inventory reconciliation, J159 check-out
    /// and check-in, driven through the windows the Equipment menu opens (shown modeless; the
    /// buttons that open a modal dialog are left for the dialog's own Save).
    /// </summary>
    [Collection(TestDatabase.kCollection)]
    public class EquipmentJobTests
    {
        private readonly TestDatabase mDb;

        public EquipmentJobTests(TestDatabase inDb)
        {
            mDb = inDb;
        }

        /// <summary>
        /// An equipment type of the user's division, as ViewEquipment's Add Type writes it.
        /// </summary>
        internal static PrimaryKey NewType(ConnMgr inConnMgr, string inDescr, HQ.Equipment.EBaseTypes inBaseType, bool inRequiresSN, int inQuantity, int inAvailable, bool inDeprecated = false)
        {
            // Reorder level 2, reorder quantity 5 and cost 12.5 are the same for every type, which
            // is what the catalogue test expects in its row; Quantity and Available are written
            // exactly as passed.
            return PayrollData.Insert(inConnMgr, "equipment", "Descr", inDescr, "BaseType", (int)inBaseType, "RequiresSN", inRequiresSN,
                "ReorderLevel", 2, "ReorderQty", 5, "Deprecated", inDeprecated, "Disposable", false, "FK_Divisions", inConnMgr.GetDivision(),
                "Cost", 12.5m, "Quantity", inQuantity, "Available", inAvailable);
        }

        internal static void Call(object inTarget, string inMethod)
        {
            // Instance methods of any access are searched by name alone, so the name must not be
            // overloaded or GetMethod throws AmbiguousMatchException.
            MethodInfo method = inTarget.GetType().GetMethod(inMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            try
            {
                // Every argument is null, one per parameter; for event handlers that is a null
                // sender and EventArgs, and a value-type parameter receives its zero-initialised
                // default.
                method.Invoke(inTarget, new object[method.GetParameters().Length]);
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the method's own exception so a failure inside it shows as itself
                // rather than wrapped in TargetInvocationException, though its stack trace
                // restarts here.
                throw ex.InnerException;
            }
        }

        private static ListViewItem Item(ListView inList, string inText)
        {
            // SingleOrDefault gives null when no row has that text and throws if two do, which
            // lets callers assert that a row is absent.
            return inList.Items.Cast<ListViewItem>().SingleOrDefault(i => i.Text == inText);
        }

        [Fact]
        public void J156_ViewEquipment_ListsTheDivisionsTypesWithTheirCountsAndHidesDeprecatedOnes()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string radio = PayrollData.Unique("Radio");
            string old = PayrollData.Unique("Pager");
            NewType(connMgr, radio, HQ.Equipment.EBaseTypes.eGeneral, false, 10, 7);
            NewType(connMgr, old, HQ.Equipment.EBaseTypes.eGeneral, false, 0, 0, true);

            using (ViewEquipment window = new ViewEquipment(connMgr))
            {
                window.Show();
                ListView list = PayrollData.Find<ListView>(window, "lv_Items");
                ListViewItem row = Item(list, radio);
                Assert.NotNull(row);
                // Sub-item 0 is the description itself, so Skip(1) leaves base type, quantity 10,
                // available 7, reorder level 2, reorder quantity 5 and the cost formatted as
                // currency in the current culture.
                Assert.Equal(new[] { HQ.Equipment.BaseType(HQ.Equipment.EBaseTypes.eGeneral), "10", "7", "2", "5", $"{12.5m:C}" },
                    row.SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Select(s => s.Text).ToArray());
                Assert.Null(Item(list, old));
                // The deprecated type is absent until c_ShowAll is ticked; setting Checked is
                // expected to refill the list at once, with no second Show.
                PayrollData.Find<CheckBox>(window, "c_ShowAll").Checked = true;
                Assert.NotNull(Item(list, old));
                window.Close();
            }
        }

        [Fact]
        public void J157_ReceiveSerializedItems_WritesTheSerialsRaisesTheCountsAndShowsInHistory()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string descr = PayrollData.Unique("Flashlight");
            // RequiresSN with one unit already on hand and available, so receiving two serials
            // should bring both counts to 3.
            PrimaryKey type = NewType(connMgr, descr, HQ.Equipment.EBaseTypes.eGeneral, true, 1, 1);

            using (Receive_EquipmentX dlg = new Receive_EquipmentX(connMgr, type, descr))
            {
                dlg.Show();
                ListView list = PayrollData.Find<ListView>(dlg, "lv_Items");
                // Serials go straight into the dialog's list; each item is one unit received.
                list.Items.Add("SN-A");
                list.Items.Add("SN-B");
                PayrollData.Find<Button>(dlg, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                // The dialog reports the new totals through its Quantity and Available properties:
                // 1 on hand plus 2 received gives 3 in both.
                Assert.Equal(3, dlg.Quantity);
                Assert.Equal(3, dlg.Available);
            }

            DataRow row = PayrollData.Row(connMgr, "equipment", type);
            Assert.Equal(3, (int)row["Quantity"]);
            Assert.Equal(3, (int)row["Available"]);
            // ORDER BY fixes the order so the array can be compared as it stands.
            Assert.Equal(new[] { "SN-A", "SN-B" }, PayrollData.Rows(connMgr, "SELECT SerialNumber FROM serialnumbers WHERE FK_Equipment=@K ORDER BY SerialNumber", "@K", type)
                .Select(r => r["SerialNumber"] as string).ToArray());

            using (EquipmentHistory history = new EquipmentHistory(connMgr, type))
            {
                history.Show();
                // Every sub-item of every history row is flattened into one array, so the check
                // does not depend on which column carries the serial.
                string[] texts = PayrollData.Find<ListView>(history, "lv_Items").Items.Cast<ListViewItem>()
                    .SelectMany(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>()).Select(s => s.Text).ToArray();
                Assert.Contains(texts, t => t.Contains("SN-A"));
                Assert.Contains(texts, t => t.Contains("SN-B"));
                history.Close();
            }
        }

        [Fact]
        public void J157_Transfer_MovesTheTickedSerialsAndTheirCheckOutsToTheOtherTypeWithTheCounts()
        {
            ConnMgr connMgr = mDb.AdminSession();
            // The from-type has 3 on hand and 2 available across three serials, one of them lent
            // out by the check-out below; the to-type starts empty.
            PrimaryKey from = NewType(connMgr, PayrollData.Unique("Old radio"), HQ.Equipment.EBaseTypes.eRadio, true, 3, 2);
            PrimaryKey to = NewType(connMgr, PayrollData.Unique("New radio"), HQ.Equipment.EBaseTypes.eRadio, true, 0, 0);
            PrimaryKey free = PayrollData.Insert(connMgr, "serialnumbers", "SerialNumber", "R-FREE", "FK_Equipment", from);
            PrimaryKey lent = PayrollData.Insert(connMgr, "serialnumbers", "SerialNumber", "R-LENT", "FK_Equipment", from);
            PayrollData.Insert(connMgr, "serialnumbers", "SerialNumber", "R-STAYS", "FK_Equipment", from);
            PrimaryKey client = PayrollData.NewClient(connMgr, PayrollData.Unique("Eq Client"));
            PrimaryKey checkout = PayrollData.Insert(connMgr, "eq_checkout", "FK_Equipment", from, "FK_SerialNumbers", lent, "FK_Clients", client, "Quantity", 1, "Date", DateTime.Today);

            using (EqTransfer dlg = new EqTransfer(connMgr, connMgr.GetDivision(), from))
            {
                dlg.Show();
                ComboBox target = PayrollData.Find<ComboBox>(dlg, "cb_To");
                target.SelectedItem = target.Items.Cast<PKListItem>().Single(i => i.Key == to);
                foreach (ListViewItem item in PayrollData.Find<ListView>(dlg, "lv_Items").Items)
                    item.Checked = item.Text != "R-STAYS";
                PayrollData.Find<Button>(dlg, "b_Transfer").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }

            DataRow fromRow = PayrollData.Row(connMgr, "equipment", from);
            DataRow toRow = PayrollData.Row(connMgr, "equipment", to);
            // Two units move: the from-type goes from 3 to 1 on hand and from 2 to 1 available, as
            // only R-FREE was available; the to-type gets 2 on hand but 1 available, since R-LENT
            // is still out.
            Assert.Equal(new[] { 1, 1, 2, 1 }, new[] { (int)fromRow["Quantity"], (int)fromRow["Available"], (int)toRow["Quantity"], (int)toRow["Available"] });
            Assert.Equal(to, new PrimaryKey(PayrollData.Row(connMgr, "serialnumbers", free), "FK_Equipment"));
            Assert.Equal(to, new PrimaryKey(PayrollData.Row(connMgr, "serialnumbers", lent), "FK_Equipment"));
            // The open check-out follows its serial to the new type, not just the serial row.
            Assert.Equal(to, new PrimaryKey(PayrollData.Row(connMgr, "eq_checkout", checkout), "FK_Equipment"));
        }

        [Fact]
        public void J158_Reconcile_SetsQuantityFromTheCountedItemsPlusCheckedOutLessDamaged()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string descr = PayrollData.Unique("Vest");
            // 10 on hand and 6 available, with 4 out in a check-out row that has neither client
            // nor serial.
            PrimaryKey type = NewType(connMgr, descr, HQ.Equipment.EBaseTypes.eUniform, false, 10, 6);
            PayrollData.Insert(connMgr, "eq_checkout", "FK_Equipment", type, "Quantity", 4, "Date", DateTime.Today);

            using (Inventory window = new Inventory(connMgr))
            {
                window.Show();
                InventoryLineItem line = PayrollData.Find<Panel>(window, "p_Items").Controls.Cast<InventoryLineItem>()
                    .Single(l => PayrollData.Find<Label>(l, "l_Name").Text == descr);
                // Counted 5 + 2 + 1 = 8, plus 4 checked out is 12, less 2 damaged is 10, the
                // quantity already recorded, so this reconcile should change nothing.
                PayrollData.Find<NumericUpDown>(line, "num_Closet").Value = 5;
                PayrollData.Find<NumericUpDown>(line, "num_Laundry").Value = 2;
                PayrollData.Find<NumericUpDown>(line, "num_Other").Value = 1;
                PayrollData.Find<NumericUpDown>(line, "num_Damaged").Value = 2;
                Call(window, "DoReconcile");
                window.Close();
            }

            DataRow row = PayrollData.Row(connMgr, "equipment", type);
            Assert.Equal(10, (int)row["Quantity"]);
            Assert.Equal(6, (int)row["Available"]);
            // nothing changed in the counts: no reconciliation entry
            Assert.Empty(PayrollData.Rows(connMgr, "SELECT * FROM eq_history WHERE FK_Equipment=@K", "@K", type));

            // A second, new window holds fresh counts, and the expected figures hold only if
            // laundry, other and damaged start at zero there.
            using (Inventory window = new Inventory(connMgr))
            {
                window.Show();
                InventoryLineItem line = PayrollData.Find<Panel>(window, "p_Items").Controls.Cast<InventoryLineItem>()
                    .Single(l => PayrollData.Find<Label>(l, "l_Name").Text == descr);
                // Closet 3 plus 4 checked out gives Quantity 7 and Available 7 - 4 = 3, and the
                // one history entry records the change 7 - 10 = -3.
                PayrollData.Find<NumericUpDown>(line, "num_Closet").Value = 3;
                Call(window, "DoReconcile");
                window.Close();
            }

            row = PayrollData.Row(connMgr, "equipment", type);
            Assert.Equal(7, (int)row["Quantity"]);
            Assert.Equal(3, (int)row["Available"]);
            DataRow entry = Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM eq_history WHERE FK_Equipment=@K", "@K", type));
            Assert.Equal((int)HQ.Equipment.EEvents.eInventory, Convert.ToInt32(entry["Event"]));
            Assert.Equal(-3, Convert.ToInt32(entry["Quantity"]));
        }

        [Fact]
        public void J159_CheckOutToAClientThenCheckIn_MovesTheItemAndTheAvailableCount()
        {
            ConnMgr connMgr = mDb.AdminSession();
            string descr = PayrollData.Unique("Cone");
            PrimaryKey type = NewType(connMgr, descr, HQ.Equipment.EBaseTypes.eGeneral, false, 8, 8);
            PrimaryKey client = PayrollData.NewClient(connMgr, PayrollData.Unique("Eq Client"));

            // Checks out to a client, so the eq_checkout row must carry FK_Clients.
            using (CheckOut_Equipment dlg = new CheckOut_Equipment(connMgr, PrimaryKey.EOwner.eClient, client))
            {
                dlg.Show();
                Item(PayrollData.Find<ListView>(dlg, "lv_Items"), descr).Selected = true;
                // 3 of the 8 cones, so the check-out row holds 3 and Available drops to 5.
                PayrollData.Find<TextBox>(dlg, "tb_Quantity").Text = "3";
                PayrollData.Find<Button>(dlg, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }

            DataRow checkout = Assert.Single(PayrollData.Rows(connMgr, "SELECT * FROM eq_checkout WHERE FK_Equipment=@K", "@K", type));
            Assert.Equal(client, new PrimaryKey(checkout, "FK_Clients"));
            Assert.Equal(3, (int)checkout["Quantity"]);
            Assert.Equal(5, (int)PayrollData.Row(connMgr, "equipment", type)["Available"]);

            using (CheckIn_Equipment dlg = new CheckIn_Equipment(connMgr, PrimaryKey.EOwner.eClient, client))
            {
                dlg.Show();
                CheckedListBox items = PayrollData.Find<CheckedListBox>(dlg, "lv_Items");
                // The line is found by its text containing the description; no quantity is typed
                // here, and the whole check-out of 3 is expected back, removing the row and
                // raising Available to 8.
                items.SetItemChecked(items.Items.Cast<object>().ToList().FindIndex(i => i.ToString().Contains(descr)), true);
                PayrollData.Find<Button>(dlg, "b_Save").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }

            Assert.Empty(PayrollData.Rows(connMgr, "SELECT * FROM eq_checkout WHERE FK_Equipment=@K", "@K", type));
            Assert.Equal(8, (int)PayrollData.Row(connMgr, "equipment", type)["Available"]);
        }
    }
}
