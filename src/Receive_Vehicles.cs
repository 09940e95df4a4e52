/*
 * Provides the vehicle-receiving form built on Receive_EquipmentX. The constructor renames the
 * base's first column to VIN and adds unit, license and date columns. DoAdd opens Add_Vehicle and
 * appends a VehicleListViewItem that holds both the display strings and the typed values.
 * SaveSerialNumbers inserts a serialnumbers row for each item, keyed by VIN. It then inserts a
 * linked eq_vehicles row and records a received history entry.
 */
using System;
using System.Windows.Forms;

namespace HQ
{
    public class Receive_Vehicles : Receive_EquipmentX
    {
        private System.ComponentModel.IContainer components = null;

        public Receive_Vehicles( ConnMgr inConnMgr, PrimaryKey inKey, string inDescr )
                : base(inConnMgr, inKey, inDescr)
        {
            InitializeComponent();

            SetTitle("Receive Vehicles - " + inDescr);
            // show columns unique to Vehicles
            ListView           t_listView   = ListView;
            // The inherited first column is reused to show the VIN, which is also saved as the
            // serial number.
            ColumnHeader       t_columnHeader = t_listView.Columns[0];
            t_columnHeader.Width = 110;
            t_columnHeader.Text  = "VIN";
            
            t_columnHeader      = new ColumnHeader();
            t_columnHeader.Text = "Unit ID";
            t_columnHeader.Width = 60;
            t_listView.Columns.Add(t_columnHeader);

            t_columnHeader      = new ColumnHeader();
            t_columnHeader.Text = "License";
            t_columnHeader.Width = 60;
            t_listView.Columns.Add(t_columnHeader);

            t_columnHeader      = new ColumnHeader();
            t_columnHeader.Text = "Registration";
            t_columnHeader.Width = 80;
            t_listView.Columns.Add(t_columnHeader);

            t_columnHeader      = new ColumnHeader();
            t_columnHeader.Text = "Inspection";
            t_columnHeader.Width = 80;
            t_listView.Columns.Add(t_columnHeader);
        }

        /// <summary>
        /// Only a Cancel result skips the add. Every accepted dialog appends exactly one list row.
        /// </summary>
        protected override void DoAdd()
        {
            Add_Vehicle t_dialog = new Add_Vehicle();
            switch ( t_dialog.ShowDialog() )
            {
                case DialogResult.Cancel:
                    return;
            }

            // The display strings follow the column order VIN, Unit ID, License, Registration,
            // Inspection. The dates are shown in short format, while the full DateTime values are
            // kept on the item for saving.
            ListViewItem t_item = new VehicleListViewItem( new string[]{ t_dialog.VIN,
                                                                         t_dialog.UnitID,
                                                                         t_dialog.License,
                                                                         t_dialog.Registration.ToShortDateString(),
                                                                         t_dialog.Inspection.ToShortDateString()},
                                                                       t_dialog.License,
                                                                       t_dialog.UnitID,
                                                                       t_dialog.Registration,
                                                                       t_dialog.Inspection);
            ListView.Items.Add(t_item);
        }
        /// <summary>
        /// Every item in the list must be a VehicleListViewItem, because the foreach cast throws
        /// otherwise. Each item gets fresh NonQuery objects for its two inserts. Returns the number
        /// of items processed.
        /// </summary>
        protected override int SaveSerialNumbers(ListView.ListViewItemCollection inItems)
        {
            foreach (VehicleListViewItem  t_item in inItems)
            {
                string     t_sql = "INSERT serialnumbers SET SerialNumber=@SerialNumber, FK_Equipment=@FK_Equipment";
                NonQuery t_query = new NonQuery(mConnMgr, t_sql);
                // Text is the first sub-item, the VIN.
                t_query.AddInputParameter("@SerialNumber",  t_item.Text);
                t_query.AddInputParameter("@FK_Equipment", mKey.Index);

                // The returned key's Index becomes FK_SerialNumbers in eq_vehicles.
                PrimaryKey t_result = t_query.Run("serialnumbers");

                t_sql   = "INSERT eq_vehicles SET FK_SerialNumbers=@FK_SerialNumbers, "
                        + "UnitID=@UnitID, "
                        + "License=@License, "
                        + "Registration=@Registration, "
                        + "Inspection=@Inspection";
                t_query = new NonQuery(mConnMgr, t_sql);
                t_query.AddInputParameter("@FK_SerialNumbers", t_result.Index);
                t_query.AddInputParameter("@License",          t_item.License);
                t_query.AddInputParameter("@Registration",     t_item.Registration);
                t_query.AddInputParameter("@Inspection",       t_item.Inspection);
                t_query.AddInputParameter("@UnitID",           t_item.UnitID);
                t_query.Run();


                // SubItems[1] is the Unit ID column. Each vehicle is recorded with a count of 1.
                Equipment.AddHistoryEntry(mKey, mConnMgr,
                                                Equipment.EEvents.eReceived,
                                                1,
                                               "Vehicle: " + t_item.SubItems[1].Text + "VIN: " + t_item.Text);
            }
        
            return inItems.Count;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Read-only list row that keeps the license, unit ID and both dates in typed form. The
        /// visible sub-items hold only the formatted strings.
        /// </summary>
        protected class VehicleListViewItem : ListViewItem
        {
            private string           mUnitID;
            private string           mLicense;
            private System.DateTime  mRegistration;
            private System.DateTime  mInspection;

            public VehicleListViewItem(string[] inItems, string inLicense, string inUnitID, 
                                       System.DateTime inRegistration, System.DateTime inInspection)
                        : base(inItems)
            {
                mUnitID       = inUnitID;
                mLicense      = inLicense;
                mRegistration = inRegistration;
                mInspection   = inInspection;
            }
            public string UnitID
            {
                get
                {
                    return mUnitID;
                }
            }
            public string License
            {
                get
                {
                    return mLicense;
                }
            }
            public System.DateTime Registration
            {
                get { return mRegistration; }
            }
            public System.DateTime Inspection
            {
                get { return mInspection; }
            }
        }
    }
}
