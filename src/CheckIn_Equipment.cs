/*
 * Shows a dialog listing the equipment currently checked out to one owner (employee, client,
 * contract or site) and checks in the items the user ticks. The constructor stores the connection
 * manager, owner type and owner key, then calls LoadData. LoadData reads that owner's eq_checkout
 * rows and, for each one, looks up the equipment description and base type, plus the serial number
 * and phone data when present, to build a CheckOutListViewItem. On save, b_Save_Click handles each
 * ticked item in turn. It deletes or reduces the checkout row, adjusts the equipment inventory,
 * writes history for both the equipment and the owner, and removes a cell phone's phonenums entry.
 * The owner type given at construction picks both the filter column used in LoadData and the
 * history branch taken on save.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Point = System.Drawing.Point;

using HQ.Data_Access;

namespace HQ
{
	/// <summary>
	/// Summary description for CheckInEquipment.
	/// </summary>
	public class CheckIn_Equipment : System.Windows.Forms.Form
    {
        /// <summary>
        /// One checked-out row; the inherited key is the eq_checkout row key (inKey), while the
        /// other keys point to the equipment, the owner and the optional serial number.
        /// SerialNumber, PhoneNumber and PrivateID are not constructor arguments; LoadData sets
        /// them afterwards, and whether each is null decides the display format.
        /// </summary>
        private class CheckOutListViewItem : PKListItem
        {
            private PrimaryKey mEquipmentKey;
            private PrimaryKey mOwnerKey;
            private PrimaryKey mSerialNumberKey;
            private String     mDescr;
            private int        mQuantity;
            private Equipment.EBaseTypes mBaseType;
            private string     mSerialNumber;
            private string     mPhoneNumber;
            private string     mPrivateID;
            private string     mInvDescr;
            private decimal    mWeeklyRate;

            public CheckOutListViewItem( PrimaryKey inKey,
                                         PrimaryKey inEquipmentKey,
                                         PrimaryKey inOwnerKey,
                                         PrimaryKey inSerialNumberKey,
                                         String     inDescr,
                                         int        inQuantity,
                                         Equipment.EBaseTypes inBaseType,
										 string     inInvDescr,
										 decimal    inWeeklyRate) : base(inKey)
            {
                mEquipmentKey = inEquipmentKey;
                mOwnerKey = inOwnerKey;
                mSerialNumberKey = inSerialNumberKey;
                mDescr = inDescr;
                mQuantity = inQuantity;
                mBaseType = inBaseType;
				mInvDescr = inInvDescr;
				mWeeklyRate = inWeeklyRate;
            }
            /// <summary>
            /// The display text picks exactly one main form: phone data first, then serial number,
            /// else the quantity in braces. A rate suffix may follow. For example, Descr "Radio",
            /// no serial or phone, quantity 3, no InvDescr and a rate of 12.5 gives "Radio {3}"
            /// followed by the rate in the current culture's currency format, such as
            /// "[$12.50/week]". b_Save_Click also embeds this text in history entries.
            /// </summary>
            public override string ToString()
            {
                string sFormatted = "";
                if (mPhoneNumber != null)
                {
                    sFormatted = string.Format("{0} ({1}) [{2}]",
                                               mDescr,
                                               PhoneNumFilter.Format(mPhoneNumber),
                                               mPrivateID);
                }
                else if (mSerialNumber != null)
                {
                    sFormatted = mDescr + " (" + mSerialNumber + ")";
                }
                else
                {
                    sFormatted = mDescr + " {" + mQuantity.ToString() + "}";
                }
                // A weekly rate of 0 stands for "no rate" here because LoadData maps a null
                // WeeklyRate to 0. So the suffix appears when there is an inventory description or
                // a nonzero rate.
                if (mInvDescr != null || mWeeklyRate != 0)
                {
					if (mInvDescr != null)
					{
						sFormatted += string.Format("['{0}' for {1:C2}/week]",
											   mInvDescr,
											   mWeeklyRate);
					}
					else
					{
						sFormatted += string.Format("[{0:C2}/week]",
											   mWeeklyRate);
					}
                }
                return sFormatted;
            }

            public PrimaryKey EquipmentKey { get { return mEquipmentKey; } }
            public PrimaryKey OwnerKey { get { return mOwnerKey; } }
            public PrimaryKey SerialNumberKey { get { return mSerialNumberKey; } }
            public string SerialNumber
            {
                get { return mSerialNumber; }
                set { mSerialNumber = value; }
            }
            public string PhoneNumber
            {
                get { return mPhoneNumber; }
                set { mPhoneNumber = value; }
            }
            public string PrivateID
            {
                get { return mPrivateID; }
                set { mPrivateID = value; }
            }
            public int Quantity { get { return mQuantity; } }
            public Equipment.EBaseTypes BaseType { get { return mBaseType; } }
        }

        private ConnMgr mConnMgr;
        /// <summary>
        /// Owner type and key fixed at construction; LoadData filters by them and b_Save_Click
        /// records history against them.
        /// </summary>
        private PrimaryKey.EOwner mOwner;
        private PrimaryKey        mOwnerKey;         

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.Windows.Forms.CheckedListBox lv_Items;
        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Cancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tb_Comments;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tb_Quantity;
        private System.Windows.Forms.Label label3;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// LoadData must run after the owner fields are assigned, since it builds its query from
        /// mOwner and mOwnerKey.
        /// </summary>
        public CheckIn_Equipment(ConnMgr inConnMgr,
                                 PrimaryKey.EOwner inOwner,
                                 PrimaryKey inOwnerKey)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            //
            // Save args in local variables
            //
            mConnMgr = inConnMgr;
            mOwner = inOwner;
            mOwnerKey = inOwnerKey;

            LoadData();
        }

        /// <summary>
        /// Rebuilds the list from scratch, so calling it again leaves no duplicates. Items are
        /// added unchecked.
        /// </summary>
        protected void LoadData()
        {
            lv_Items.Items.Clear();

            String sSQL = null;
            String OwnerColumn = "";
            // Each owner type selects both the eq_checkout column to filter on and OwnerColumn,
            // from which each row's owner key is read below.
            switch (mOwner)
            {
                case PrimaryKey.EOwner.eEmployee:
                    sSQL = "SELECT * FROM eq_checkout WHERE FK_Employees=@FK_Owner";
                    OwnerColumn = "FK_Employees";
                    break;
                case PrimaryKey.EOwner.eClient:
                    sSQL = "SELECT * FROM eq_checkout WHERE FK_Clients=@FK_Owner";
                    OwnerColumn = "FK_Clients";
                    break;
                case PrimaryKey.EOwner.eContract:
                    sSQL = "SELECT * FROM eq_checkout WHERE FK_Contracts=@FK_Owner";
                    OwnerColumn = "FK_Contracts";
                    break;
                case PrimaryKey.EOwner.eSite:
                    sSQL = "SELECT * FROM eq_checkout WHERE FK_Sites=@FK_Owner";
                    OwnerColumn = "FK_Sites";
                    break;
            }

            Query qItems = new Query(mConnMgr, sSQL, "eq_checkout", false);
            qItems.AddInputParameter("@FK_Owner", mOwnerKey.Index);
            DataTable dtItems = qItems.Run();
            qItems.Close();

            //Put the checked-out equipment into the listview box
            sSQL = "SELECT Descr,BaseType FROM equipment WHERE " + PrimaryKey.WhereClause;
            // A single equipment query object is reused for every checkout row through Reset and
            // is closed only after the loop.
            qItems = new Query(mConnMgr, sSQL, "equipment", false);

            foreach (DataRow dr in dtItems.Rows)
            {
                PrimaryKey Key = new PrimaryKey(dr, PrimaryKey.EOwner.eUnknown);
                PrimaryKey EquipmentKey = new PrimaryKey(dr, "FK_Equipment", PrimaryKey.EOwner.eUnknown);
                PrimaryKey OwnerKey = new PrimaryKey(dr, OwnerColumn, PrimaryKey.EOwner.eUnknown);
                PrimaryKey SerialNumberKey = null;
				if (!dr.IsNull("FK_SerialNumbers"))
                {
                    SerialNumberKey = new PrimaryKey(dr, "FK_SerialNumbers", PrimaryKey.EOwner.eUnknown);
				}
				qItems.Reset(sSQL);
                EquipmentKey.AddWhereParms(qItems);
                DataTable dtEq = qItems.Run();
                // Reads the first equipment row found for the key. The BaseType value is unboxed
                // as long before the enum cast, so the stored value must be a 64-bit integer or
                // the unboxing throws.
                Equipment.EBaseTypes BaseType = (Equipment.EBaseTypes)(long)dtEq.Rows[0]["BaseType"];
				// WeeklyRate is unboxed as float and converted to decimal; a null rate becomes 0,
				// which ToString treats as no rate.
				CheckOutListViewItem item = new CheckOutListViewItem(Key, EquipmentKey, OwnerKey, SerialNumberKey, dtEq.Rows[0]["Descr"] as string, (int)dr["Quantity"], BaseType, dr["InvDescr"] as string, dr.IsNull("WeeklyRate") ? 0 : (decimal)(float)dr["WeeklyRate"]);
				// The item reference is kept after adding so the serial and phone setters below
				// can still fill it in.
				lv_Items.Items.Add(item, false);

                //fill in serial numbers for serially tracked equipment
                if (SerialNumberKey != null)
                {
                    // Only rows that carry an FK_SerialNumbers value reach this lookup; if no
                    // serial row matches, SerialNumber stays null and ToString falls back to the
                    // quantity form.
                    string serialSql = "SELECT SerialNumber FROM serialnumbers WHERE " + PrimaryKey.WhereClause;
                    Query qSerial = new Query(mConnMgr, serialSql, "serialnumbers", false);
                    SerialNumberKey.AddWhereParms(qSerial);
                    DataTable dtSerial = qSerial.Run();
                    qSerial.Close();

                    if (dtSerial.Rows.Count > 0)
                    {
                        item.SerialNumber = dtSerial.Rows[0]["SerialNumber"] as string;
                    }

                    //If it's a cell phone, fill in the cell phone data
                    if (BaseType == Equipment.EBaseTypes.eCellPhone)
                    {
						// Phone records are matched by the serial number key, so only serially
						// tracked cell phones get phone data. PhoneNumber set here makes ToString
						// use the phone form.
						string phoneSql = "SELECT PhoneNumber, PrivateID FROM eq_phones WHERE FK_SerialNumbers=@FK_SerialNumbers";
                        Query qPhones = new Query(mConnMgr, phoneSql, "eq_phones", false);
                        SerialNumberKey.AddWhereParms(qPhones, "@FK_SerialNumbers");
                        dtSerial = qPhones.Run();
                        qPhones.Close();

                        if (dtSerial.Rows.Count > 0)
                        {
                            item.PhoneNumber = dtSerial.Rows[0]["PhoneNumber"] as string;
                            item.PrivateID = dtSerial.Rows[0]["PrivateID"] as string;
                        }
                    }
                }
            }
            qItems.Close();
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Layout and text come from the form's resources. b_Save is the accept button and
		/// b_Cancel, with DialogResult Cancel, is the cancel button, so Esc closes the dialog with
		/// Cancel.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckIn_Equipment));
            this.lv_Items = new System.Windows.Forms.CheckedListBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_Comments = new System.Windows.Forms.TextBox();
            this.tb_Quantity = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lv_Items
            // 
            resources.ApplyResources(this.lv_Items, "lv_Items");
            this.lv_Items.CheckOnClick = true;
            this.lv_Items.Name = "lv_Items";
            this.lv_Items.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lv_Items_ItemCheck);
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tb_Comments
            // 
            resources.ApplyResources(this.tb_Comments, "tb_Comments");
            this.tb_Comments.Name = "tb_Comments";
            // 
            // tb_Quantity
            // 
            resources.ApplyResources(this.tb_Quantity, "tb_Quantity");
            this.tb_Quantity.Name = "tb_Quantity";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // CheckIn_Equipment
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tb_Quantity);
            this.Controls.Add(this.tb_Comments);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.lv_Items);
            this.Name = "CheckIn_Equipment";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		#endregion

        /// <summary>
        /// Checks in every ticked item using one shared return quantity and one comment. Each
        /// database change runs as its own statement, item by item.
        /// </summary>
        private void b_Save_Click(object sender, System.EventArgs e)
        {
            if (lv_Items.CheckedItems.Count == 0)
            {
                MessageBox.Show("No items are selected to check in.");
                return;
            }

            // An empty box means return everything. If the text does not parse, the catch leaves
            // bReturnAll false and the quantity 0, so the check below reports it as invalid. A
            // parsed number always clears bReturnAll, so zero or negative values are rejected too.
            bool bReturnAll = tb_Quantity.Text.Length == 0;
            int nReturnQuantity = 0;
            try
            {
                nReturnQuantity = int.Parse(tb_Quantity.Text);
                bReturnAll = false;
            }
            catch { }
            if (!bReturnAll && nReturnQuantity <= 0)
            {
                MessageBox.Show("Invalid quantity.");
                return;
            }

            foreach (CheckOutListViewItem item in lv_Items.CheckedItems)
            {
                string sSQL = null;
                NonQuery nqDel = null;
                int nQuantity = 0;
                // The same entered quantity applies to each ticked item. If the checkout holds 5
                // and the user enters 7 (or leaves the box blank), the row is deleted and 5 are
                // returned. Entering 2 instead updates the row to 3 and returns 2.
                if (bReturnAll || nReturnQuantity >= item.Quantity)
                {
                    sSQL = "DELETE FROM eq_checkout WHERE " + PrimaryKey.WhereClause;
                    nqDel = new NonQuery(mConnMgr, sSQL);
                    item.Key.AddWhereParms(nqDel);
                    nqDel.Run();
                    nQuantity = item.Quantity;
                }
                else
                {
                    sSQL = "UPDATE eq_checkout SET Quantity=@Quantity WHERE " + PrimaryKey.WhereClause;
                    nqDel = new NonQuery(mConnMgr, sSQL);
                    item.Key.AddWhereParms(nqDel);
                    nqDel.AddInputParameter("@Quantity", item.Quantity - nReturnQuantity);
                    nqDel.Run();
                    nQuantity = nReturnQuantity;
                }
                nqDel.Close();

                sSQL = "SELECT Available, Quantity, Disposable FROM equipment WHERE " + PrimaryKey.WhereClause;
                Query qGet = new Query(mConnMgr, sSQL, "equipment", false);
                item.EquipmentKey.AddWhereParms(qGet);
                DataTable dt = qGet.Run();
                qGet.Close();
                // Disposable defaults to false when not set. A disposable item counts as used up,
                // so its total Quantity drops by the returned amount and nothing goes back to
                // Available.
                if (Query.ExtractBool(dt.Rows[0], "Disposable", false))
                {
                    //Deduct the used-up disposable equipment from the inventory
                    int nInventory = (int)dt.Rows[0]["Quantity"];
                    sSQL = "UPDATE equipment SET Quantity=@Quantity WHERE " + PrimaryKey.WhereClause;
                    nqDel = new NonQuery(mConnMgr, sSQL);
                    item.EquipmentKey.AddWhereParms(nqDel);
                    nqDel.AddInputParameter("@Quantity", nInventory - nQuantity);
                    nqDel.Run();

                    if (item.SerialNumberKey != null)
                    {
                        //remove the disposable serial number
                        sSQL = "DELETE FROM serialnumbers WHERE " + PrimaryKey.WhereClause;
                        // The same NonQuery is reused through Reset to drop the consumed item's
                        // serial number row.
                        nqDel.Reset(sSQL);
                        item.SerialNumberKey.AddWhereParms(nqDel);
                        nqDel.Run();
                    }
                    nqDel.Close();

                }
                else
                {
                    //Update the amount available
                    int nAvailable = (int)dt.Rows[0]["Available"];
                    sSQL = "UPDATE equipment SET Available=@Available WHERE " + PrimaryKey.WhereClause;
                    nqDel = new NonQuery(mConnMgr, sSQL);
                    item.EquipmentKey.AddWhereParms(nqDel);
                    nqDel.AddInputParameter("@Available", nAvailable + nQuantity);
                    nqDel.Run();
                    nqDel.Close();
                }

                //Add a history entry so we know what happened *}:>
                String sEqEvent = "Checked-In " + item.ToString() + " (" + nQuantity.ToString() + " items)";
                
                //If it has a serial number, get it, and include it in the history entry
                if (item.SerialNumberKey != null)
                {
                    // The serial number is read again after the disposable branch may already have
                    // deleted its row. In that case no row comes back and the "(n items)" text is
                    // kept; otherwise that text is replaced by "(SN: ...)".
                    sSQL = "SELECT SerialNumber FROM serialnumbers WHERE " + PrimaryKey.WhereClause;
                    qGet = new Query(mConnMgr, sSQL, "serialnumbers", false);
                    item.SerialNumberKey.AddWhereParms(qGet);
                    dt = qGet.Run();
                    qGet.Close();

                    if (dt.Rows.Count > 0)
                    {
                        sEqEvent = "Checked-In " + item.ToString() + " (SN: " + dt.Rows[0]["SerialNumber"] + ")";
                    }
                }
                // The equipment's history gets the event text joined to the user's comment with "
                // - ". It also records the returned count and which owner the item came from.
                Equipment.AddHistoryEntry(item.EquipmentKey,
                                          mConnMgr,
                                          Equipment.EEvents.eCheckedIn,
                                          nQuantity,
                                          sEqEvent + " - " + tb_Comments.Text, 
                                          mOwner, 
                                          item.OwnerKey);
                // Owner-side history depends on the owner type. Employees also get RecordEvent
                // linking back to the equipment, and clients also get a saved ActionSys event.
                // Contracts and sites are logged with the Client.EEvents check-in value.
                switch (mOwner)
                {
                    case PrimaryKey.EOwner.eEmployee:
                        Employee.AddHistoryEntry(item.OwnerKey,
                                                 mConnMgr,
                                                 Employee.EEvents.eCheckedInEquipment,
                                                 sEqEvent, 
                                                 tb_Comments.Text);
						Employee.RecordEvent(item.OwnerKey, mConnMgr, Employee.EEvents.eCheckedInEquipment, sEqEvent + "\n" + tb_Comments.Text,
												item.EquipmentKey, PrimaryKey.EOwner.eEquipment);
						break;
                    case PrimaryKey.EOwner.eClient:
                        Client.AddHistoryEntry(item.OwnerKey,
                                               mConnMgr,
                                               Client.EEvents.eCheckedInEquipment,
                                               sEqEvent, 
                                               tb_Comments.Text);
                        {
                            //create an action system event
                            HQ.ActionSys.Event de = new HQ.ActionSys.Event(HQ.Client.EEvents.eCheckedInEquipment, item.OwnerKey);
                            de.Comments = sEqEvent + " " + tb_Comments.Text;
                            de.Save(mConnMgr);
                        }
                        break;
                    case PrimaryKey.EOwner.eContract:
                        Contract.AddHistoryEntry(item.OwnerKey,
                                                 mConnMgr,
                                                 Client.EEvents.eCheckedInEquipment,
                                                 sEqEvent, 
                                                 tb_Comments.Text);
                        break;
                    case PrimaryKey.EOwner.eSite:
                        Contract.AddHistoryEntry_Site(item.OwnerKey,
                                                 mConnMgr,
                                                 Client.EEvents.eCheckedInEquipment,
                                                 sEqEvent,
                                                 tb_Comments.Text);
                        break;
                }

                //If it's a cell phone, delete it from phonenums
                if (item.BaseType == Equipment.EBaseTypes.eCellPhone)
                {
                    // Cell phones also have their number removed from phonenums, matched by the
                    // PhoneNumber filled in by LoadData.
                    sSQL = "DELETE FROM phonenums WHERE Number=@Number";
                    NonQuery nqDelPhone = new NonQuery(mConnMgr, sSQL);
                    nqDelPhone.AddInputParameter("@Number", item.PhoneNumber);
                    nqDelPhone.Exec();
                    nqDelPhone.Close();
                }
            }

			// Reached only after every ticked item is processed, so ShowDialog returns OK.
			DialogResult = DialogResult.OK;
			Close();
        }

        private void lv_Items_ItemCheck(object sender, ItemCheckEventArgs e)
        {
        }
    }
}
