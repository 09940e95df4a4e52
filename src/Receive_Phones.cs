/*
 * Provides the phone-receiving form built on Receive_EquipmentX. The constructor adds
 * phone-specific list columns and seeds mLastGMID from the newest stored GM device ID. Each DoAdd
 * suggests the next GM device ID by incrementing the trailing digits of mLastGMID. It then opens
 * Add_Phone prefilled with that ID and the last contract end, and appends a PhoneItem.
 * SaveSerialNumbers writes each listed item as a serialnumbers row, a linked eq_phones row and a
 * received history entry. mLastGMID and mLastContractEnd carry state from one add to the next.
 */
using System;
using System.Windows.Forms;

namespace HQ
{
    public class Receive_Phones : Receive_EquipmentX
    {
        #region Members
        /// <summary>
        /// Contract end taken from the previous accepted Add_Phone dialog and offered as the
        /// default for the next one; it is null until the first add.
        /// </summary>
        private System.Nullable<System.DateTime> mLastContractEnd = null;
        /// <summary>
        /// Base value for GetNextGMID. LookupFirstGMID sets it first, then each accepted dialog
        /// replaces it. An empty string makes GetNextGMID return "", so no ID is suggested.
        /// </summary>
        private string mLastGMID = null;
        private System.ComponentModel.IContainer components = null;
        #endregion
        #region Class Methods
        public Receive_Phones( ConnMgr inConnMgr, PrimaryKey inKey, string inDescr )
            : base(inConnMgr, inKey, inDescr)
        {
            InitializeComponent();

            SetTitle("Receive Phones - " + inDescr);
            // show columns unique to Phones
            ListView          t_listView = ListView;
            // The first column comes from the base form and is only resized here; the phone
            // columns are appended after it.
            ColumnHeader   t_columnHeader = t_listView.Columns[0];
            t_columnHeader.Width = 100;


            t_columnHeader      = new ColumnHeader();
            t_columnHeader.Text = "Phone Number";
            t_columnHeader.Width = 100;
            t_listView.Columns.Add(t_columnHeader);

            t_columnHeader      = new ColumnHeader();
            t_columnHeader.Text = "Private ID";
            t_columnHeader.Width = 100;
            t_listView.Columns.Add(t_columnHeader);

            t_columnHeader      = new ColumnHeader();
            t_columnHeader.Text = "IMEI/SIM";
            t_columnHeader.Width = 100;
            t_listView.Columns.Add(t_columnHeader);

            t_columnHeader      = new ColumnHeader();
            t_columnHeader.Text = "Contract End";
            t_columnHeader.Width = 100;
            t_listView.Columns.Add(t_columnHeader);

            t_columnHeader      = new ColumnHeader();
            t_columnHeader.Text = "GM Device ID";
            t_columnHeader.Width = 75;
            t_listView.Columns.Add(t_columnHeader);
            // Runs after InitializeComponent and the base constructor, because it queries through
            // mConnMgr set up by the base.
            LookupFirstGMID();
        }
        /// <summary>
        /// Picks the GM_DeviceID of the non-empty row with the highest PK_Index. If there is none,
        /// it uses "99", which GetNextGMID turns into "100". If the resulting next ID already
        /// exists in serialnumbers, mLastGMID is cleared so no suggestion is made.
        /// </summary>
        private void LookupFirstGMID()
        {

            string t_sql = "SELECT GM_DeviceID FROM serialnumbers "
                         + "WHERE GM_DeviceID IS NOT NULL AND GM_DeviceID<>'' ORDER BY PK_Index DESC LIMIT 1";
            Query  t_query = new Query(mConnMgr, t_sql, "serialnumbers", false);

            System.Data.DataTable t_table = t_query.Run();
            if (t_table.Rows.Count == 0)
                mLastGMID = "99";
            else
                mLastGMID = t_table.Rows[0]["GM_DeviceID"] as string;

            // see if the gmid exists:
            t_sql = "SELECT COUNT(*) FROM serialnumbers WHERE GM_DeviceID=@GM_DeviceID";
            // Reset reuses the same query object with new SQL, so the table from the first query
            // is already read before this point.
            t_query.Reset(t_sql);
            t_query.AddInputParameter("@GM_DeviceID", GetNextGMID());
            t_table = t_query.Run();
            t_query.Close();
            // The COUNT(*) cell is cast to long, so the provider must return a 64-bit count; a
            // nonzero count means the suggestion would collide.
            if ((long)t_table.Rows[0][0] != 0)
                mLastGMID = "";
        }
        /// <summary>
        /// Scans back from the end of mLastGMID to find where its trailing digit run starts, then
        /// adds one to that number and keeps the prefix. For example, "A9" becomes "A10" and "99"
        /// becomes "100". It returns "" when mLastGMID is null or empty, has no trailing digits, or
        /// the digits fail to parse as an int, for instance a run beyond int range, which the empty
        /// catch swallows.
        /// </summary>
        protected string GetNextGMID()
        {
            try
            {
                // find the length of the digits in our gmid:
                if (mLastGMID != null && mLastGMID.Length > 0)
                {
                    int t_digitsLength = mLastGMID.Length - 1;
                    while (t_digitsLength >= 0 && Char.IsDigit(mLastGMID, t_digitsLength))
                        --t_digitsLength;
                    // The loop stops one position before the first trailing digit; this steps
                    // forward onto it. For "GM12", the scan ends at index 1 and the digits start
                    // at 2.
                    ++t_digitsLength;
                    if (t_digitsLength < mLastGMID.Length)
                    {
                        // Parsing drops leading zeros, so "X007" yields "X8".
                        int t_incValue = int.Parse(mLastGMID.Substring(t_digitsLength)) + 1;
                        return string.Format("{0}{1}", mLastGMID.Substring(0, t_digitsLength), t_incValue);
                    }
                }
            }
            catch { }
            return "";
        }

        protected override void DoAdd()
        {
            // The suggestion is computed from the state before the dialog opens; the user may
            // change it in Add_Phone.
            string     t_gmid  = GetNextGMID();
            Add_Phone t_dialog = new Add_Phone( mLastContractEnd, t_gmid );
            // Only Cancel aborts; any other dialog result adds the item.
            switch ( t_dialog.ShowDialog() )
            {
                case DialogResult.Cancel:
                    return;
            }

            mLastContractEnd = t_dialog.ContractEnd;
            // Stores the GMID actually entered, so the next suggestion continues from the user's
            // value rather than from the original suggestion.
            mLastGMID        = t_dialog.GMID;
            PhoneItem t_item = new PhoneItem(t_dialog);
            ListView.Items.Add(t_item);
        }
        /// <summary>
        /// Every item in the list must be a PhoneItem, because the foreach cast throws otherwise.
        /// One NonQuery is reused for both inserts of every item and closed once after the loop.
        /// Returns the number of items written.
        /// </summary>
        protected override int SaveSerialNumbers(ListView.ListViewItemCollection inItems)
        {
            NonQuery t_query = new NonQuery(mConnMgr);
            foreach (PhoneItem t_item in inItems)
            {
                string t_sql = "INSERT serialnumbers SET SerialNumber=@SerialNumber, FK_Equipment=@FK_Equipment, GM_DeviceID=@GM_DeviceID";
                t_query.Reset(t_sql);
                t_query.AddInputParameter("@SerialNumber", t_item.SerialNumber);
                t_query.AddInputParameter("@FK_Equipment", mKey);
                // An empty GMID is stored as NULL, which keeps the row out of LookupFirstGMID's
                // non-null filter.
                t_query.AddInputParameter("@GM_DeviceID", String.IsNullOrEmpty(t_item.GMDeviceID) ? null : t_item.GMDeviceID );
                // The primary key of the new serialnumbers row links the eq_phones row inserted
                // next.
                PrimaryKey t_result = t_query.Run("serialnumbers");

                t_sql = "INSERT eq_phones SET FK_SerialNumbers=@FK_SerialNumbers, PhoneNumber=@PhoneNumber, "
                      + "PrivateID=@PrivateID, SIM=@SIM, ContractTerm=@ContractEnd";
                t_query.Reset(t_sql);
                t_query.AddInputParameter("@FK_SerialNumbers", t_result);
                t_query.AddInputParameter("@PhoneNumber",      t_item.PhoneNumber);
                t_query.AddInputParameter("@PrivateID",        t_item.PrivateID);
                t_query.AddInputParameter("@SIM",              t_item.SIM);
                t_query.AddInputParameter("@ContractEnd",      t_item.ContractEnd);
                t_query.Run();


                // SubItems[1] and [2] are PhoneNumber and PrivateID, and Text is the serial
                // number, all in the order UpdateItems sets them. Each phone is logged with a
                // count of 1.
                Equipment.AddHistoryEntry(mKey, mConnMgr,
                                                Equipment.EEvents.eReceived,
                                                1,
                                             "Phone: " + t_item.SubItems[1].Text +
                                            "  PrivateID: " + t_item.SubItems[2].Text + 
                                            "  SN: " + t_item.Text + 
                                            "  GM Device: " + t_item.GMDeviceID);
            }

            t_query.Close();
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
        #endregion


        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Receive_Phones
            // 
            this.ClientSize = new System.Drawing.Size(306, 250);
            this.Name = "Receive_Phones";
            this.ResumeLayout(false);

        }
        #region PhoneItem class
        /// <summary>
        /// List row that keeps the typed values from Add_Phone for saving. It has a null key
        /// because it has no database row yet.
        /// </summary>
        private class PhoneItem : PKListItem
        {
            #region Properties
            public System.Nullable<System.DateTime> ContractEnd
            {
                get; set;
            }
            public string SerialNumber
            {
                get; set;
            }
            public string PhoneNumber
            {
                get; set;
            }
            public string PrivateID
            {
                get; set;
            }
            public string SIM
            {
                get; set;
            }
            public string GMDeviceID
            {
                get; set;
            }
            #endregion
            #region Class Methods
            public PhoneItem(Add_Phone d) : base((PrimaryKey)null)
            {
                ContractEnd = d.ContractEnd;
                SerialNumber = d.SerialNumber;
                PhoneNumber = d.PhoneNumber;
                PrivateID = d.PrivateID;
                SIM = d.SIM;
                GMDeviceID = d.GMID;
                UpdateItems();
            }

            /// <summary>
            /// The array order must match the column order: serial, phone number, private ID, SIM,
            /// contract end, GM ID. SaveSerialNumbers reads sub-items by these positions, and a
            /// null contract end shows as a blank cell.
            /// </summary>
            public override void UpdateItems()
            {
                string[] t_items = new string[]
                {
                    SerialNumber,
                    PhoneNumber,
                    PrivateID,
                    SIM,
                    (ContractEnd == null) ? "" : ContractEnd.Value.ToShortDateString(),
                    GMDeviceID
                };
                SetItems(t_items);
            }
            #endregion
        }
        #endregion
    }
}
