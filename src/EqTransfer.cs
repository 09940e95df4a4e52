/*
 * Dialog that moves serial-numbered equipment units from one equipment type to another, possibly
 * in another division. LoadDivisions fills both division combos once. Picking a source type lists
 * its undisposed serial numbers through LoadSNs and refills the target combo, through LoadItems,
 * with types of the same base type. On Transfer, each checked unit's serialnumbers row is pointed
 * at the target type, and so is its eq_checkout row if it is checked out; then Quantity and
 * Available move between the two equipment rows. The mLoading flag keeps the selection handlers
 * quiet while LoadDivisions sets the first selections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// Summary description for EqTransfer.
    /// </summary>
    public class EqTransfer : Form
    {
        private ConnMgr mConnMgr;
        /// <summary>
        /// True only while LoadDivisions sets the starting division indexes, so the
        /// SelectedIndexChanged handlers skip their reloads during that step.
        /// </summary>
        private bool mLoading;
        /// <summary>
        /// Division picked as the default in LoadDivisions; LoadSNs shows a unit in red when its
        /// current holder belongs to a division other than this one.
        /// </summary>
        private PrimaryKey mDivision;

        private IContainer components;
        private ComboBox cb_FromDiv;
        private Label label1;
        private ComboBox cb_From;
        private ComboBox cb_To;
        private Label label2;
        private ComboBox cb_ToDiv;
        private ListView lv_Items;
        private Button b_Transfer;
        private Button b_Cancel;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;

        /// <summary>
        /// Opens with no source type preselected, so the serial list stays empty until the user
        /// picks one.
        /// </summary>
        public EqTransfer(ConnMgr inConnMgr)
        {
            InitializeComponent();

            StringSorter theSorter = new StringSorter(lv_Items, 0, true);

            mConnMgr = inConnMgr;

            LoadDivisions(null);
            LoadItems(cb_FromDiv, cb_From, null, null);
            LoadItems(cb_ToDiv, cb_To, null, null);
        }

        public EqTransfer(ConnMgr inConnMgr, PrimaryKey inDivision, PrimaryKey inEqTypeKey)
        {
            InitializeComponent();

            StringSorter theSorter = new StringSorter(lv_Items, 0, true);

            mConnMgr = inConnMgr;

            LoadDivisions(inDivision);
            // inEqTypeKey preselects the source type. Selecting it inside LoadItems raises
            // cb_From_SelectedIndexChanged, which builds a filtered target list and loads the
            // serial numbers before the next call runs.
            LoadItems(cb_FromDiv, cb_From, null, inEqTypeKey);
            // This call passes no comparison item, so the target combo is refilled with every
            // serialized type of the target division and has no default selected.
            LoadItems(cb_ToDiv, cb_To, null, null);
        }

        /// <summary>
        /// Fills inItemCB with the serialized, non-deprecated types of the division selected in
        /// inDivCB. With inCompItem set, only types of the same base type are kept, and one with
        /// the same text is preselected. For example, a source "Radio" of base type eCellPhone
        /// yields only cell-phone types in the target division, and a target type also named
        /// "Radio" is selected.
        /// </summary>
        private void LoadItems(ComboBox inDivCB, ComboBox inItemCB, PKListItem<Equipment.EBaseTypes> inCompItem, PrimaryKey inEqTypeKey)
        {
            // Nothing is loaded when the division combo has no selection, for example when the
            // user has no active divisions. The item combo is then left as it was.
            if (inDivCB.SelectedItem == null)
            {
                return;
            }

            PrimaryKey theDivKey = ((PKListItem)inDivCB.SelectedItem).Key;

            inItemCB.Items.Clear();

            string theSQL = "SELECT PK_Index, Descr, BaseType FROM equipment" +
                " WHERE FK_Divisions=@FK_Divisions AND Deprecated=@Deprecated AND RequiresSN=@RequiresSN ORDER BY Descr";
            Query theQuery = new Query(mConnMgr, theSQL, "equipment");
            theQuery.AddInputParameter("@FK_Divisions", theDivKey);
            theQuery.AddInputParameter("@Deprecated", false);
            theQuery.AddInputParameter("@RequiresSN", true);
            DataTable theTable = theQuery.Run();
            theQuery.Close();

            PKListItem<Equipment.EBaseTypes> theDefaultItem = null;

            foreach (DataRow theRow in theTable.Rows)
            {
                PKListItem<Equipment.EBaseTypes> theItem = new PKListItem<Equipment.EBaseTypes>(theRow, theRow["Descr"] as string);
                theItem.Data = (Equipment.EBaseTypes)(long)theRow["BaseType"];

                // A null inCompItem accepts every row; otherwise rows whose base type differs from
                // the comparison item are skipped entirely.
                if (inCompItem == null || theItem.Data == inCompItem.Data)
                {
                    inItemCB.Items.Add(theItem);

                    // The first row that passes either test becomes the default, and any later
                    // match is ignored.
                    if (theDefaultItem == null)
                    {
                        if (inEqTypeKey != null && theItem.Key == inEqTypeKey)
                        {
                            theDefaultItem = theItem;
                        }
                        else if (inCompItem != null && inCompItem.Text.CompareTo(theItem.Text) == 0)
                        {
                            theDefaultItem = theItem;
                        }
                    }
                }
            }

            // With no match the combo keeps no selection, because it was cleared above. Setting
            // SelectedItem raises that combo's SelectedIndexChanged handler.
            if (theDefaultItem != null)
            {
                inItemCB.SelectedItem = theDefaultItem;
            }
        }

        /// <summary>
        /// Rebuilds the checkable serial list for the selected source type.
        /// </summary>
        private void LoadSNs()
        {
            // The list is cleared before the null check, so a source combo with no selection
            // leaves an empty list. b_Transfer_Click relies on this when it reads cb_From.
            lv_Items.Items.Clear();

            if (cb_From.SelectedItem == null)
            {
                return;
            }

            PKListItem<Equipment.EBaseTypes> theItem = (PKListItem<Equipment.EBaseTypes>)cb_From.SelectedItem;

            // LEFT JOINs keep units that are not phones or vehicles and units that are not checked
            // out. Their joined columns come back as DBNull, which the checks below test.
            string theSQL = "SELECT serialnumbers.PK_Index, SerialNumber, GM_DeviceID," +
                " eq_checkout.PK_Index AS CheckOutKey," +
                "eq_phones.PhoneNumber, eq_phones.PrivateID," +
                "eq_vehicles.License, eq_vehicles.UnitID," +
                "sites.Name AS SiteName, contracts.Name AS ContractName, clients.Name AS ClientName," +
                "employees.FirstName, employees.LastName," +
                "sites.FK_Divisions AS SiteDiv, contracts.FK_Divisions AS ContractDiv, clients.FK_Divisions AS ClientDiv," +
                "employees.FK_Divisions AS EmpDiv" +
                " FROM serialnumbers" +
                " LEFT JOIN eq_phones ON eq_phones.FK_SerialNumbers=serialnumbers.PK_Index" +
                " LEFT JOIN eq_vehicles ON eq_vehicles.FK_SerialNumbers=serialnumbers.PK_Index" +
                " LEFT JOIN eq_checkout ON eq_checkout.FK_SerialNumbers=serialnumbers.PK_Index" +
                " LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index" +
                " LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index" +
                " LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index" +
                " LEFT JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index" +
                " WHERE serialnumbers.FK_Equipment=@FK_Equipment AND serialnumbers.Disposed=@Disposed" +
                " ORDER BY SerialNumber";

            Query theQuery = new Query(mConnMgr, theSQL, "serialnumbers");
            theQuery.AddInputParameter("@FK_Equipment", theItem.Key);
            theQuery.AddInputParameter("@Disposed", false);
            DataTable theTable = theQuery.Run();
            theQuery.Close();

            foreach (DataRow theRow in theTable.Rows)
            {
                string theText = "";
                string theID = "";
                string theAgency = "";

                // Only cell phones and vehicles fill the second and third columns; any other base
                // type leaves them empty.
                switch (theItem.Data)
                {
                    case Equipment.EBaseTypes.eCellPhone:
                        theText = PhoneNumFilter.Format(theRow["PhoneNumber"] as string);
                        theID = theRow["PrivateID"] as string;
                        break;

                    case Equipment.EBaseTypes.eVehicle:
                        theText = theRow["License"] as string;
                        theID = theRow["UnitID"] as string;
                        break;
                }

                PrimaryKey theDivKey = null;

                // The holder shown in the last column is taken in this order: site, then contract,
                // then client, then employee as "Last, First". The division of that same holder
                // decides the colour.
                if (!(theRow.IsNull("SiteName")))
                {
                    theAgency = theRow["SiteName"] as string;

                    if (!(theRow.IsNull("SiteDiv")))
                    {
                        theDivKey = new PrimaryKey(theRow, "SiteDiv");
                    }
                }
                else if (!(theRow.IsNull("ContractName")))
                {
                    theAgency = theRow["ContractName"] as string;

                    if (!(theRow.IsNull("ContractDiv")))
                    {
                        theDivKey = new PrimaryKey(theRow, "ContractDiv");
                    }
                }
                else if (!(theRow.IsNull("ClientName")))
                {
                    theAgency = theRow["ClientName"] as string;

                    if (!(theRow.IsNull("ClientDiv")))
                    {
                        theDivKey = new PrimaryKey(theRow, "ClientDiv");
                    }
                }
                else if (!(theRow.IsNull("LastName")))
                {
                    theAgency = string.Format("{0}, {1}", theRow["LastName"], theRow["FirstName"]);

                    if (!(theRow.IsNull("EmpDiv")))
                    {
                        theDivKey = new PrimaryKey(theRow, "EmpDiv");
                    }
                }

                string[] theColumns =
                    {
                        theRow["SerialNumber"] as string,
                        theText,
                        theID,
                        theAgency
                    };

                PKListItem<PrimaryKey> theListItem = new PKListItem<PrimaryKey>(theRow, theColumns);

                // Data holds the checkout key only for units that are checked out.
                // b_Transfer_Click uses it to decide whether eq_checkout needs updating and
                // whether the unit counts as available.
                if (!(theRow.IsNull("CheckOutKey")))
                {
                    theListItem.Data = new PrimaryKey(theRow, "CheckOutKey");
                }

                // A unit checked out to a site in another division is shown in red. A unit not
                // checked out, or whose holder has no division, stays black.
                theListItem.ForeColor = (theDivKey != null && theDivKey != mDivision ? Color.Red : Color.Black);

                lv_Items.Items.Add(theListItem);
            }
        }

        /// <summary>
        /// Fills both division combos with the user's active divisions, sorted by name, and selects
        /// the same default in each.
        /// </summary>
        private void LoadDivisions(PrimaryKey inDefDiv)
        {
            List<PrimaryKey> theDivisions = mConnMgr.GetAllDivisionsForCurrentUser();

            // With no divisions, both combos stay empty and mDivision stays null, so LoadItems
            // returns early for either side.
            if (theDivisions == null || theDivisions.Count == 0)
            {
                return;
            }

            string theSQL = "SELECT PK_Index, Name FROM divisions WHERE "
                + PrimaryKey.BuildList("PK_Index", theDivisions)
                + "   AND Active=@Active ORDER BY Name";

            Query theQuery = new Query(mConnMgr, theSQL, "divisions");
            theQuery.AddInputParameter("@Active", true);
            DataTable theTable = theQuery.Run();
            theQuery.Close();

            List<PrimaryKey> theBlockedUsers = null;

            int theDefIndex = 0;
            PrimaryKey theDiv = inDefDiv;

            // When the caller gives no division, the connection's current division is used.
            if (theDiv == null)
            {
                theDiv = (theBlockedUsers == null || theBlockedUsers.Count == 0 ? mConnMgr.GetDivision() : theBlockedUsers[0]);
            }

            foreach (DataRow theRow in theTable.Rows)
            {
                // The same item object goes into both combos, so both list the divisions in the
                // same order and one index picks the matching entry in each.
                PKListItem theItem = new PKListItem(theRow, theRow["Name"] as string);
                cb_FromDiv.Items.Add(theItem);
                cb_ToDiv.Items.Add(theItem);

                // If the default division is not among the returned rows, index 0 (the first by
                // name) is selected, while mDivision still holds the requested key.
                if (theItem.Key == theDiv)
                {
                    theDefIndex = cb_FromDiv.Items.Count - 1;
                }
            }

            mDivision = theDiv;

            // The flag stops the handlers from reloading here; the constructors call LoadItems for
            // both sides right afterwards.
            mLoading = true;
            cb_FromDiv.SelectedIndex = theDefIndex;
            cb_ToDiv.SelectedIndex = theDefIndex;
            mLoading = false;
        }

        /// <summary>
        /// Reloads the source types for the new division with nothing preselected.
        /// </summary>
        private void cb_FromDiv_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mLoading)
            {
                return;
            }

            LoadItems(cb_FromDiv, cb_From, null, null);
        }

        /// <summary>
        /// Picking a source type limits the target combo to the same base type, preselects a target
        /// type with the same name, and then lists the source's serial numbers.
        /// </summary>
        private void cb_From_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mLoading)
            {
                return;
            }

            PKListItem<Equipment.EBaseTypes> theItem = (PKListItem<Equipment.EBaseTypes>)cb_From.SelectedItem;

            LoadItems(cb_ToDiv, cb_To, theItem, null);
            LoadSNs();
        }

        /// <summary>
        /// The target list is rebuilt against the current source type, so the base-type filter and
        /// name match still apply in the new division.
        /// </summary>
        private void cb_ToDiv_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mLoading)
            {
                return;
            }

            PKListItem<Equipment.EBaseTypes> theItem = (PKListItem<Equipment.EBaseTypes>)cb_From.SelectedItem;

            LoadItems(cb_ToDiv, cb_To, theItem, null);
        }

        private void cb_To_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mLoading)
            {
                return;
            }
        }

        /// <summary>
        /// Moves the checked units and their counts. For example, 5 checked units of which 2 are
        /// checked out give theQty 5 and theAvailCount 3. The target row gains Quantity 5 and
        /// Available 3, and the source row loses the same.
        /// </summary>
        private void b_Transfer_Click(object sender, EventArgs e)
        {
            // Returns without any message when nothing is checked or no target is selected.
            // cb_From has a selection here, because the list is filled only while it does.
            if (lv_Items.CheckedItems.Count == 0)
            {
                return;
            }

            if (cb_To.SelectedItem == null)
            {
                return;
            }

            PrimaryKey theFromEqKey = ((PKListItem)cb_From.SelectedItem).Key;
            PrimaryKey theToEqKey = ((PKListItem)cb_To.SelectedItem).Key;

            string theSQL = "UPDATE serialnumbers SET FK_Equipment=@FK_Equipment WHERE " + PrimaryKey.WhereClause;
            // Checkout rows also carry the equipment key, so a checked-out unit needs both updates
            // for its records to agree.
            string theSQL2 = "UPDATE eq_checkout SET FK_Equipment=@FK_Equipment WHERE " + PrimaryKey.WhereClause;

            NonQuery theNonQuery = new NonQuery(mConnMgr);

            int theAvailCount = 0;
            int theQty = lv_Items.CheckedItems.Count;

            foreach (PKListItem<PrimaryKey> theListItem in lv_Items.CheckedItems)
            {
                theNonQuery.Reset(theSQL);
                theListItem.Key.AddWhereParms(theNonQuery);
                theNonQuery.AddInputParameter("@FK_Equipment", theToEqKey);
                theNonQuery.Run();

                // A unit with no checkout row counts toward Available as well as Quantity.
                if (theListItem.Data == null)
                {
                    theAvailCount++;
                }
                else
                {
                    theNonQuery.Reset(theSQL2);
                    theListItem.Data.AddWhereParms(theNonQuery);
                    theNonQuery.AddInputParameter("@FK_Equipment", theToEqKey);
                    theNonQuery.Run();
                }
            }

            // The target gains exactly what the source loses, so the sum over both types stays the
            // same.
            theSQL = "UPDATE equipment SET Quantity=Quantity+@Qty, Available=Available+@Avail WHERE " + PrimaryKey.WhereClause;
            theNonQuery.Reset(theSQL);
            theToEqKey.AddWhereParms(theNonQuery);
            theNonQuery.AddInputParameter("@Qty", theQty);
            theNonQuery.AddInputParameter("@Avail", theAvailCount);
            theNonQuery.Run();

            theSQL = "UPDATE equipment SET Quantity=Quantity-@Qty, Available=Available-@Avail WHERE " + PrimaryKey.WhereClause;
            theNonQuery.Reset(theSQL);
            theFromEqKey.AddWhereParms(theNonQuery);
            theNonQuery.AddInputParameter("@Qty", theQty);
            theNonQuery.AddInputParameter("@Avail", theAvailCount);
            theNonQuery.Run();

            theNonQuery.Close();

            // A completed transfer closes with OK; the Cancel button closes with Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on explicit disposal, not from a finalizer; the base
            // form then releases its own resources.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EqTransfer));
            this.cb_FromDiv = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cb_From = new System.Windows.Forms.ComboBox();
            this.cb_To = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cb_ToDiv = new System.Windows.Forms.ComboBox();
            this.lv_Items = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.b_Transfer = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cb_FromDiv
            // 
            resources.ApplyResources(this.cb_FromDiv, "cb_FromDiv");
            this.cb_FromDiv.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_FromDiv.FormattingEnabled = true;
            this.cb_FromDiv.Name = "cb_FromDiv";
            this.cb_FromDiv.SelectedIndexChanged += new System.EventHandler(this.cb_FromDiv_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cb_From
            // 
            resources.ApplyResources(this.cb_From, "cb_From");
            this.cb_From.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_From.FormattingEnabled = true;
            this.cb_From.Name = "cb_From";
            this.cb_From.SelectedIndexChanged += new System.EventHandler(this.cb_From_SelectedIndexChanged);
            // 
            // cb_To
            // 
            resources.ApplyResources(this.cb_To, "cb_To");
            this.cb_To.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_To.FormattingEnabled = true;
            this.cb_To.Name = "cb_To";
            this.cb_To.SelectedIndexChanged += new System.EventHandler(this.cb_To_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cb_ToDiv
            // 
            resources.ApplyResources(this.cb_ToDiv, "cb_ToDiv");
            this.cb_ToDiv.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_ToDiv.FormattingEnabled = true;
            this.cb_ToDiv.Name = "cb_ToDiv";
            this.cb_ToDiv.SelectedIndexChanged += new System.EventHandler(this.cb_ToDiv_SelectedIndexChanged);
            // 
            // lv_Items
            // 
            resources.ApplyResources(this.lv_Items, "lv_Items");
            this.lv_Items.CheckBoxes = true;
            this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.lv_Items.FullRowSelect = true;
            this.lv_Items.Name = "lv_Items";
            this.lv_Items.UseCompatibleStateImageBehavior = false;
            this.lv_Items.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // b_Transfer
            // 
            resources.ApplyResources(this.b_Transfer, "b_Transfer");
            this.b_Transfer.Name = "b_Transfer";
            this.b_Transfer.UseVisualStyleBackColor = true;
            this.b_Transfer.Click += new System.EventHandler(this.b_Transfer_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.UseVisualStyleBackColor = true;
            // 
            // EqTransfer
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.b_Transfer;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Transfer);
            this.Controls.Add(this.lv_Items);
            this.Controls.Add(this.cb_To);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cb_ToDiv);
            this.Controls.Add(this.cb_From);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cb_FromDiv);
            this.Name = "EqTransfer";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
