/*
 * Lists every entry control point with its division name and lets the user add or edit one, set
 * its ACLs, or view which employees can use it. LoadData fills the list from the database. It
 * skips rows the current user may not list and greys inactive ones. It runs in the constructor and
 * again whenever an add or edit dialog returns OK, so saved changes appear straight away. Each
 * button handler works on the first selected item and does nothing when nothing is selected. Every
 * query and child dialog uses the connection manager given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using HQ.ACL;
using System.Data;
using static HQ.EntryControl.EntryControlPoint;

namespace HQ.EntryControl
{
    public class DefineEntryControlPoints : Form
    {
        /// <summary>
        /// Connection manager supplied by the caller and passed on to every Query and dialog opened
        /// from this form.
        /// </summary>
        private ConnMgr mConnMgr;

        #region Constructors

        public DefineEntryControlPoints(ConnMgr inConnMgr)
        {
            InitializeComponent();
            // Passes the list view and its first column, the description, to StringSorter.
            StringSorter scl = new StringSorter(lv_EntryPoints, 0, true);
            mConnMgr = inConnMgr;

            // mConnMgr is assigned before this call because LoadData queries through it.
            LoadData();
        }

        #endregion
        /// <summary>
        /// Rebuilds the list from scratch: it clears it, then runs one query ordered by base, site
        /// and door code and then description. Because of the inner join, a door whose FK_Divisions
        /// matches no division row is never shown.
        /// </summary>
        private void LoadData()
        {
            // Clear the access control point list
            lv_EntryPoints.Items.Clear();

            // Load all general entry control points
            string s = "SELECT actions_doors.*, divisions.Name AS DivName " +
                "FROM actions_doors " +
                "INNER JOIN divisions ON actions_doors.FK_Divisions=divisions.PK_Index " +
                "ORDER BY BaseCode, SiteCode, DoorCode, Descr";

            Query q = new Query(mConnMgr, s, "actions_doors");
            DataTable dt = q.Run();
            q.Close();

            // For each one, create an item in the list
            foreach (DataRow row in dt.Rows)
            {
                // The order must match the column headers: description, base code, site code, door
                // code, division.
                string[] cols = new string[]
                {
                    row["Descr"] as string,
                    row["BaseCode"] as string,
                    row["SiteCode"] as string,
                    row["DoorCode"] as string,
                    row["DivName"] as string
                };

                PKListItem item = new PKListItem(row, cols);
                // A row the user lacks eList permission on is left out entirely rather than shown
                // greyed.
                if (AccessControl.Allow(item.Key, PrimaryKey.EOwner.eDoor, AccessControl.EACLPerms.eList))
                {
                    // With false as the default given to ExtractBool, a door not marked active
                    // stays in the list but is drawn dark grey.
                    if (!Query.ExtractBool(row, "Active", false))
                        item.ForeColor = System.Drawing.Color.DarkGray;
                    // Add it to the list
                    lv_EntryPoints.Items.Add(item);
                }
            }
        }

        // If they click the 'add' button, create the new entry control
        private void b_Add_Click(object sender, EventArgs e)
        {
            EditEntryControlPoint ee = new EditEntryControlPoint(mConnMgr, null);
            // The list is reloaded only on OK, so a cancelled add leaves it as it was.
            if (ee.ShowDialog(this) == DialogResult.OK)
            {
                LoadData();
            }
        }

        // If they do the edit button, call the edit
        private void b_Edit_Click(object sender, EventArgs e)
        {
            DoEditECP();
        }

        // If they do the ACL button...
        private void b_ACL_Click(object sender, EventArgs e)
        {
            // Just ignore this if no access control point is selected
            if (lv_EntryPoints.SelectedItems.Count == 0)
            {
                return;
            }

            // Get the selected item
            PKListItem key = (PKListItem)lv_EntryPoints.SelectedItems[0];

            // Create the window to edit the ACLs
            EditACLs eAcl = new EditACLs(mConnMgr, key.Key, PrimaryKey.EOwner.eDoor,
                AccessControl.CreateMap(AccessControl.EACLPerms.eAllPermsMask, "Entry Control Point"));
            // The list is not reloaded after the ACL dialog closes, so any change to list
            // permission shows only on the next LoadData.
            eAcl.ShowDialog(this);
        }
        private void lv_EntryPoints_DoubleClick(object sender, EventArgs e)
        {
            DoEditECP();
        }

        /// <summary>
        /// Edit the selected Entry control point.
        /// </summary>
        private void DoEditECP()
        {
            // Just ignore this if no access control point is selected
            if (lv_EntryPoints.SelectedItems.Count == 0)
            {
                return;
            }

            // Get the selected item
            PKListItem key = (PKListItem)lv_EntryPoints.SelectedItems[0];

            // If we don't have permission, just bail
            if (!AccessControl.Allow(key.Key, PrimaryKey.EOwner.eDoor, AccessControl.EACLPerms.eEdit))
            {
                return;
            }
            // Create the editor on the selected item
            EditEntryControlPoint ee = new EditEntryControlPoint(mConnMgr, key.Key);
            if (ee.ShowDialog(this) == DialogResult.OK)
            {
                LoadData();
            }
        }

        /// <summary>
        /// Shows a read-only list of the employees whose credentials are linked to the selected
        /// door through actions_doorusers. Each row gives the name, the access type and a status
        /// that combines the credential and employee states.
        /// </summary>
        private void b_Credentials_Click(object sender, EventArgs e)
        {
            // Don't do anything if no access device is selected
            if (lv_EntryPoints.SelectedItems.Count == 0)
            {
                return;
            }

            // Get the selected access point item
            PKListItem key = (PKListItem)lv_EntryPoints.SelectedItems[0];

            // Load employees with access to the device the selected reader is attached to
            string s = "SELECT actions_doorusers.PK_Index, actions_doorusers.AccessType, employees.Status, employees.LastName, employees.FirstName, " +
                "credentials.Active, serialnumbers.Disposed FROM actions_doorusers " +
                "LEFT JOIN credentials ON actions_doorusers.FK_Credentials=credentials.PK_Index " +
                "LEFT JOIN employees ON credentials.OwnerKey=employees.PK_Index " +
                "LEFT JOIN serialnumbers ON credentials.FK_SerialNumbers=serialnumbers.PK_Index " +
                "WHERE FK_ActionDoors=@FK_ActionDoors AND credentials.Owner=@Owner";

            Query q = new Query(mConnMgr, s, "actions_doorusers");
            // The selected door's key binds @FK_ActionDoors, and @Owner restricts matches to
            // credentials owned by employees.
            q.AddInputParameter("@FK_ActionDoors", key.Key);
            q.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee);
            DataTable dt = q.Run();
            q.Close();


            PKListDialog pk = new PKListDialog("Current Access List for " + key.Text,
        "This is the current list of employees with access to this entry point.", false);
            pk.AddColumn("Name", 150);
            pk.AddColumn("Access Type", 150);
            pk.AddColumn("Status", 100);

            foreach (DataRow row in dt.Rows)
            {
                // Build the employee item
                bool bActive = Query.ExtractBool(row, "Active", false);
                bool bDisposed = Query.ExtractBool(row, "Disposed", false);
                // Unboxing needs Status to be stored as a 64-bit integer; any other boxed type, or
                // DBNull, throws InvalidCastException.
                Employee.EStatus iStatus = (Employee.EStatus)(Int64)row["Status"];

                string sStatus = "";
                // A disposed credential wins over everything. An inactive credential comes next,
                // and only an active credential looks at employee status. Example: an active
                // credential whose status lies above eActive but below eTerminated gives "On
                // Leave"; eTerminated or above gives "Inactive".
                if (bDisposed)
                {
                    sStatus = "Credential Disposed";
                }
                else
                if (bActive)
                {
                    // Status...
                    if (iStatus <= Employee.EStatus.eActive)
                    {
                        sStatus = "Active";
                    }
                    else
                    if (iStatus < Employee.EStatus.eTerminated)
                    {
                        sStatus = "On Leave";
                    }
                    else
                    {
                        sStatus = "Inactive";
                    }
                }
                else
                {
                    sStatus = "Inactive Credential";
                }

                // Format Name
                string sName = string.Format("{0}, {1}", row["LastName"], row["FirstName"]);

                // Unlike Status above, AccessType must be a boxed int; DoorAccess turns the enum
                // value into its display text.
                EDoorAccessType atType = (EDoorAccessType)(int)row["AccessType"];

                string[] cols = new string[]
                {
                sName,
                EntryControlPoint.DoorAccess(atType),
                sStatus
                };

                pk.AddRow(row, cols);
            }
            pk.ShowDialog(this);

        }

        /// <summary>
        /// Disposes designer components only when called from code, then lets Form release the
        /// rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The designer sets MultiSelect to false, so SelectedItems[0] is the only selection.
        /// </summary>
        private ListView lv_EntryPoints;
        private ColumnHeader ch_Descr;
        private ColumnHeader ch_BaseCode;
        private ColumnHeader ch_SiteCode;
        private ColumnHeader ch_DoorCode;
        private Button b_Add;
        /// <summary>
        /// Has DialogResult Cancel and is the form's CancelButton, so both it and Esc close the
        /// form without a Click handler.
        /// </summary>
        private Button b_Close;
        private Button b_ACL;
        private Button b_Edit;
        private ColumnHeader ch_Division;
        private Button b_Credentials;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineEntryControlPoints));
            this.lv_EntryPoints = new ListView();
            this.ch_Descr = new ColumnHeader();
            this.ch_BaseCode = new ColumnHeader();
            this.ch_SiteCode = new ColumnHeader();
            this.ch_DoorCode = new ColumnHeader();
            this.ch_Division = new ColumnHeader();
            this.b_Add = new Button();
            this.b_Close = new Button();
            this.b_ACL = new Button();
            this.b_Edit = new Button();
            this.b_Credentials = new Button();
            this.SuspendLayout();
            // 
            // lv_EntryPoints
            // 
            resources.ApplyResources(this.lv_EntryPoints, "lv_EntryPoints");
            this.lv_EntryPoints.Columns.AddRange(new ColumnHeader[] {
                this.ch_Descr,
                this.ch_BaseCode,
                this.ch_SiteCode,
                this.ch_DoorCode,
                this.ch_Division});
            this.lv_EntryPoints.FullRowSelect = true;
            this.lv_EntryPoints.MultiSelect = false;
            this.lv_EntryPoints.Name = "lv_EntryPoints";
            this.lv_EntryPoints.UseCompatibleStateImageBehavior = false;
            this.lv_EntryPoints.View = View.Details;
            this.lv_EntryPoints.DoubleClick += new EventHandler(this.lv_EntryPoints_DoubleClick);
            // 
            // ch_Descr
            // 
            resources.ApplyResources(this.ch_Descr, "ch_Descr");
            // 
            // ch_BaseCode
            // 
            resources.ApplyResources(this.ch_BaseCode, "ch_BaseCode");
            // 
            // ch_SiteCode
            // 
            resources.ApplyResources(this.ch_SiteCode, "ch_SiteCode");
            // 
            // ch_DoorCode
            // 
            resources.ApplyResources(this.ch_DoorCode, "ch_DoorCode");
            // 
            // ch_Division
            // 
            resources.ApplyResources(this.ch_Division, "ch_Division");
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.UseVisualStyleBackColor = true;
            this.b_Add.Click += new EventHandler(this.b_Add_Click);
            // 
            // b_Close
            // 
            resources.ApplyResources(this.b_Close, "b_Close");
            this.b_Close.DialogResult = DialogResult.Cancel;
            this.b_Close.Name = "b_Close";
            this.b_Close.UseVisualStyleBackColor = true;
            // 
            // b_ACL
            // 
            resources.ApplyResources(this.b_ACL, "b_ACL");
            this.b_ACL.Name = "b_ACL";
            this.b_ACL.UseVisualStyleBackColor = true;
            this.b_ACL.Click += new EventHandler(this.b_ACL_Click);
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.UseVisualStyleBackColor = true;
            this.b_Edit.Click += new EventHandler(this.b_Edit_Click);
            // 
            // b_Credentials
            // 
            resources.ApplyResources(this.b_Credentials, "b_Credentials");
            this.b_Credentials.Name = "b_Credentials";
            this.b_Credentials.UseVisualStyleBackColor = true;
            this.b_Credentials.Click += new EventHandler(this.b_Credentials_Click);
            // 
            // DefineEntryControlPoints
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.b_Close;
            this.Controls.Add(this.b_Credentials);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_ACL);
            this.Controls.Add(this.b_Close);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.lv_EntryPoints);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DefineEntryControlPoints";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
