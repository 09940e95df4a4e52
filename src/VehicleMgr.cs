/*
 * Lists one division's vehicles and, for the selected vehicle, fills a status panel and three
 * lists: maintenance history, open problem reports, and dates from one month before to one month
 * after today. Selecting a vehicle reruns all four detail loaders. Selecting a history row runs
 * two more queries that fill the maintenance detail panel. Vehicle, Maintenance and ProblemReport
 * wrap query rows as list items, so handlers cast the selected item back instead of querying
 * again. The division menu and the Show All and fuel toggles reload the lists, and toolbar buttons
 * open note, document, incident, date, camera and vehicle entry dialogs for the selected vehicle.
 */
using System;
using System.IO;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

namespace HQ
{
    /// <summary>
    /// Apart from the connection, the parent form and the current division, all state lives in the
    /// list items and labels, so every handler starts from the current selection in lv_Vehicles or
    /// lv_History.
    /// </summary>
    public class VehicleMgr : Form
    {
        /// <summary>
        /// Passed to every Query, NonQuery and dialog opened here; it must be set before any load
        /// method runs.
        /// </summary>
        ConnMgr mConnMgr;
        /// <summary>
        /// Only handed on to the employee and site windows opened from the maintenance panel.
        /// </summary>
        MainForm mMainForm;
        /// <summary>
        /// Division whose vehicles are listed. It is set by LoadDivisions and replaced by
        /// HandleDivisionMenu; while it is null, LoadVehicles leaves the vehicle list empty.
        /// </summary>
        PrimaryKey mDivisionKey;
        IContainer components;
        ToolStripContainer toolStripContainer1;
        ToolStrip toolStrip1;
        ListView lv_Vehicles;
        ColumnHeader ch_Descr;
        ColumnHeader ch_UnitNum;
        Panel p_MaintDet;
        ListView lv_RepairDetails;
        ColumnHeader ch_Item;
        ColumnHeader ch_Cost;
        Panel p_VehDetail;
        ListView lv_History;
        ColumnHeader ch_Date;
        ColumnHeader ch_HistDescr;
        ColumnHeader ch_Odo;
        ToolStripButton b_NotePad;
        Label l_VVIN;
        Label l_VOilChange;
        Label l_VInspection;
        Label l_VOdo;
        Label l_VCheckOut;
        Label label5;
        Label label4;
        Label label3;
        Label label2;
        Label label1;
        Label l_MDate;
        Label label14;
        Label l_MOverview;
        Label label12;
        Label l_MCheckout;
        Label label26;
        Label l_MComments;
        Label label24;
        Label l_MCost;
        Label label22;
        Label l_MVendor;
        Label label20;
        Label l_MInvoice;
        Label label18;
        Label l_MType;
        Label label28;
        Label l_VStatus;
        Label label36;
        Label l_VCode;
        Label label34;
        Label l_VLicense;
        Label label32;
        Label l_VRegistration;
        Label label30;
        ToolStripButton b_VehEntry;
        ToolStripButton b_IRs;
        ToolStripButton b_Camera;
        PictureBox pb_Vehicle;
        ToolStripDropDownButton cb_Division;
        ToolStripButton c_ShowAll;
        ToolStripButton c_ShowFuelEntries;
        Button b_ViewOwner;
        Button b_Dial;
        ColumnHeader ch_Qty;
        ColumnHeader ch_RDComments;
        Label l_MUser;
        Label label37;
        ListView lv_Reports;
        ColumnHeader ch_PRDate;
        ColumnHeader ch_PRDescr;
        Label label8;
        Label label7;
        Label label6;
        ToolStripSeparator toolStripSeparator1;
        ToolStripSeparator toolStripSeparator2;
        ToolStripSeparator toolStripSeparator3;
        ToolStripDropDownButton toolStripDropDownButton1;
        ToolStripMenuItem mi_VehicleDocs;
        ToolStripMenuItem mi_GeneralDocs;
        ToolStripButton b_Dates;
        ListView lv_Dates;
        ColumnHeader columnHeader1;
        ColumnHeader columnHeader2;
        ContextMenuStrip cm_VIN;
        ToolStripMenuItem copyVINToolStripMenuItem;

        /// <summary>
        /// The order matters: controls must exist before anything touches them, the connection must
        /// be stored before LoadDivisions queries, and LoadDivisions must set mDivisionKey before
        /// LoadVehicles filters on it.
        /// </summary>
        public VehicleMgr(ConnMgr inConnMgr, MainForm inMainForm)
        {
            InitializeComponent();

            // The sorter is created over lv_Vehicles and is not stored in any field here.
            new StringSorter(lv_Vehicles, 1, true);

            mConnMgr = inConnMgr;
            mMainForm = inMainForm;

            // Must come before LoadVehicles, because it sets mDivisionKey, which the vehicle query
            // needs.
            LoadDivisions();
            LoadVehicles();
        }

        /// <summary>
        /// Takes the starting division from the connection manager, then adds one menu item to the
        /// division drop-down for each active division the current user may see, sorted by name.
        /// </summary>
        void LoadDivisions()
        {
            // This is set before the user's division list is checked, so vehicles still load for
            // this key even when no menu items are built.
            mDivisionKey = mConnMgr.GetDivision();

            List<PrimaryKey> tDivList = mConnMgr.GetAllDivisionsForCurrentUser();
            // With no divisions for the user, the drop-down stays empty, but mDivisionKey keeps
            // the value set above.
            if ((tDivList == null) || (tDivList.Count == 0))
                return;

            // The keys from the user's division list become the PK_Index filter, so inactive
            // divisions and divisions outside that list never reach the menu.
            string SQL = "SELECT PK_Index, Name FROM divisions WHERE " + PrimaryKey.BuildList("PK_Index", tDivList) +
                         "   AND Active=@Active ORDER BY Name";
            Query query = new Query(mConnMgr, SQL, "divisions", false);
            query.AddInputParameter("@Active", true);
            DataTable dt = query.Run();
            query.Close();

            // One handler instance is shared by every menu item; each item carries its own key,
            // which HandleDivisionMenu reads from the sender.
            EventHandler tHandler = new EventHandler(HandleDivisionMenu);

            foreach (DataRow row in dt.Rows)
            {
                NORDADEXMenuItem menu = new NORDADEXMenuItem(new PrimaryKey(row), row["Name"] as string, tHandler);
                cb_Division.DropDownItems.Add(menu);
            }
        }

        /// <summary>
        /// Switches to the clicked division and reloads the vehicles. A sender of any other type is
        /// ignored.
        /// </summary>
        public void HandleDivisionMenu(object sender, EventArgs e)
        {
            if (sender is not NORDADEXMenuItem)
                return;

            NORDADEXMenuItem item = (NORDADEXMenuItem)sender;
            mDivisionKey = item.Key;
            LoadVehicles();
        }

        /// <summary>
        /// Rebuilds the vehicle list for mDivisionKey. Clearing it first means every detail loader
        /// below sees no selection and blanks its panel or list, so no details from the previous
        /// division stay on screen.
        /// </summary>
        protected void LoadVehicles()
        {
            lv_Vehicles.Items.Clear();

            LoadVehicleStatus();
            LoadMaintHistory();
            LoadOpenProblemReports();
            LoadDates();

            // The panels have already been cleared, so a null division leaves the whole form
            // empty.
            if (mDivisionKey == null)
                return;

            // The left joins keep vehicles that have no checkout row, leaving the checkout columns
            // null so the Vehicle constructor falls back to "<unassigned>". PRCount counts this
            // vehicle's reports whose FixedBy is null, reached through its maintenance records.
            string SQL = "SELECT eq_vehicles.*, serialnumbers.SerialNumber, equipment.Descr," +
                         "eq_checkout.FK_Clients, eq_checkout.FK_Sites, eq_checkout.FK_Contracts, eq_checkout.FK_Employees," +
                         "clients.Name AS ClientName, contracts.Name AS ContractName, sites.Name AS SiteName, employees.LastName, employees.FirstName," +
                         "(SELECT COUNT(*) FROM eq_vehreport " +
                         "  INNER JOIN eq_vehmaint ON eq_vehmaint.PK_Index=eq_vehreport.FK_VehMaint " +
                         "  WHERE eq_vehmaint.FK_EqVehicles=eq_vehicles.PK_Index AND eq_vehreport.FixedBy IS NULL) AS PRCount " +
                         " FROM eq_vehicles INNER JOIN serialnumbers on eq_vehicles.FK_SerialNumbers=serialnumbers.PK_Index" +
                         " INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index" +
                         " LEFT JOIN eq_checkout ON eq_checkout.FK_SerialNumbers=eq_vehicles.FK_SerialNumbers" +
                         " LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index" +
                         " LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index" +
                         " LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index" +
                         " LEFT JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index" +
                         " WHERE serialnumbers.Disposed=@Disposed AND equipment.FK_Divisions=@FK_Divisions";

            // Unless Show All is checked, rows whose Status equals 2 are hidden; @Status is added
            // only in that case, so the parameter list matches the SQL text.
            if (!c_ShowAll.Checked)
                SQL += "  AND eq_vehicles.Status<>@Status";

            Query query = new Query(mConnMgr, SQL, "eq_vehicles", false);
            query.AddInputParameter("@Disposed", false);
            if (!c_ShowAll.Checked)
                query.AddInputParameter("@Status", 2);
            query.AddInputParameter("@FK_Divisions", mDivisionKey);
            DataTable dt = query.Run();
            query.Close();

            foreach (DataRow row in dt.Rows)
            {
                string[] items = { row["Descr"] as string, row["UnitID"] as string };
                Vehicle tVehicle = new Vehicle(row, items);
                // The row text colour is the worst of the vehicle's five error levels, for example
                // red when any problem report is open.
                tVehicle.ForeColor = tVehicle.GetColor(tVehicle.HasError);
                lv_Vehicles.Items.Add(tVehicle);
            }
        }

        /// <summary>
        /// A new selection, or losing it, refreshes the status panel, history, reports and dates
        /// together. Each loader clears itself first, so with no selection all four end up empty.
        /// </summary>
        private void lv_Vehicles_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadVehicleStatus();
            LoadMaintHistory();
            LoadOpenProblemReports();
            LoadDates();
        }

        /// <summary>
        /// Lists the selected vehicle's problem reports that have no FixedBy value, oldest first,
        /// with date and description columns.
        /// </summary>
        private void LoadOpenProblemReports()
        {
            lv_Reports.Items.Clear();
            if (lv_Vehicles.SelectedItems.Count == 0)
                return;
            Vehicle tVehicle = (Vehicle)lv_Vehicles.SelectedItems[0];

            // The inner join on users drops any report whose maintenance record has no matching
            // user row, even though PRCount in LoadVehicles still counts it.
            string SQL = "SELECT eq_vehreport.PK_Index, eq_vehreport.Descr, eq_vehmaint.ActionDate, users.FullName" +
                         " FROM eq_vehreport" +
                         " INNER JOIN eq_vehmaint ON eq_vehreport.FK_VehMaint=eq_vehmaint.PK_Index" +
                         " INNER JOIN users ON eq_vehmaint.PK_User=users.PK_Index" +
                         " WHERE eq_vehreport.FixedBy IS NULL AND eq_vehmaint.FK_EqVehicles=@FK_EqVehicles" +
                         " ORDER BY eq_vehmaint.ActionDate";
            Query query = new Query(mConnMgr,SQL,"eq_vehreport",false);
            query.AddInputParameter("@FK_EqVehicles", tVehicle.Key);
            DataTable dt = query.Run();
            query.Close();

            foreach (DataRow row in dt.Rows)
            {
                string[] items = { ((DateTime)row["ActionDate"]).ToShortDateString(), row["Descr"] as string };
                ProblemReport tReport = new ProblemReport(row, items);
                lv_Reports.Items.Add(tReport);
            }
        }

        /// <summary>
        /// Lists the selected vehicle's dates that DatesSupport returns for the window from one
        /// month before to one month after today.
        /// </summary>
        void LoadDates()
        {
            lv_Dates.Items.Clear();
            if (lv_Vehicles.SelectedItems.Count == 0)
                return;

            Vehicle tVehicle = (Vehicle)lv_Vehicles.SelectedItems[0];

            List<DatesSupport.CDateInfo> tList = DatesSupport.LoadDates(mConnMgr, PrimaryKey.EOwner.eVehicle, tVehicle.Key,
                       DateTime.Today.AddMonths(-1), DateTime.Today.AddMonths(1));
            foreach (DatesSupport.CDateInfo info in tList)
            {
                // An entry without a current date shows an empty first column rather than failing
                // on .Value.
                string[] items = { (info.CurrentDate == null) ? "" : info.CurrentDate.Value.ToShortDateString(), info.Name };
                PKListItem tItem = new PKListItem(info.DateKey, items);
                lv_Dates.Items.Add(tItem);
                // The item is added before its colour is set. An entry with no date is grey, a
                // date before today is red (a date five days ago turns red), and today or any
                // later date keeps the default colour.
                if (info.CurrentDate == null)
                    tItem.ForeColor = Color.DarkGray;
                else if (info.CurrentDate.Value < DateTime.Today)
                    tItem.ForeColor = Color.Red;
            }
        }

        /// <summary>
        /// Shows the full text of the double-clicked report, which the two list columns may cut
        /// short.
        /// </summary>
        private void lv_Reports_DoubleClick(object sender, EventArgs e)
        {
            if (lv_Reports.SelectedItems.Count == 0)
                return;

            ProblemReport tReport = (ProblemReport)lv_Reports.SelectedItems[0];

            // The message puts the date and the user on separate lines, then a blank line, then
            // the description.
            string Msg = string.Format("{0}\r\n{1}\r\n\r\n{2}", tReport.ActionDate.ToShortDateString(), tReport.User, tReport.Descr);
            MessageBox.Show(this, Msg, "Problem Report"); 
        }

        /// <summary>
        /// Fills the vehicle panel from the selected Vehicle item without querying. All labels are
        /// blanked first, so nothing stale remains when nothing is selected.
        /// </summary>
        void LoadVehicleStatus()
        {
            // clear
            l_VCheckOut.Text = "";
            l_VCode.Text = "";
            l_VInspection.Text = "";
            l_VLicense.Text = "";
            l_VOdo.Text = "";
            l_VOilChange.Text = "";
            l_VRegistration.Text = "";
            l_VStatus.Text = "";
            l_VVIN.Text = "";

            // The panel labels stay blank. The photo box is not touched on this path, so it keeps
            // whatever image it showed before.
            if (lv_Vehicles.SelectedItems.Count == 0)
                return;
            Vehicle tVehicle = (Vehicle)lv_Vehicles.SelectedItems[0];

            l_VCheckOut.Text = tVehicle.CheckOut;
            l_VCode.Text = tVehicle.Code;
            // A missing inspection date shows as blank, while a missing oil change or registration
            // shows "<unknown>".
            l_VInspection.Text = tVehicle.Inspection == null ? "" : tVehicle.Inspection.Value.ToShortDateString();
            l_VLicense.Text = tVehicle.License;
            l_VOdo.Text = tVehicle.Odometer.ToString();
            // Shows the date of the last oil change with the odometer reading at that time in
            // brackets.
            l_VOilChange.Text = tVehicle.LastOilDate == null ? "<unknown>" : string.Format("{0} ({1})", tVehicle.LastOilDate.Value.ToShortDateString(), tVehicle.LastOilOdo);
            l_VRegistration.Text = tVehicle.Registration == null ? "<unknown>" : tVehicle.Registration.Value.ToShortDateString();
            l_VStatus.Text = Equipment.VehStatus(tVehicle.Status);
            l_VVIN.Text = tVehicle.VIN;

            // Each of the four labels is coloured by its own error level through the same Black,
            // Orange or Red mapping as the list rows.
            l_VStatus.ForeColor = tVehicle.GetColor(tVehicle.StatusErr);
            l_VInspection.ForeColor = tVehicle.GetColor(tVehicle.InspectionErr);
            l_VOilChange.ForeColor = tVehicle.GetColor(tVehicle.OilErr);
            l_VRegistration.ForeColor = tVehicle.GetColor(tVehicle.RegistrationErr);

            // image
            pb_Vehicle.Image = tVehicle.Photo;
        }

        /// <summary>
        /// List item for one vehicle row. It copies the columns it needs in its constructor, so the
        /// status panel and the error levels work without another query.
        /// </summary>
        class Vehicle : PKListItem
        {
            /// <summary>
            /// The values rise with severity, so HasError can compare levels with &gt; and keep the
            /// highest.
            /// </summary>
            public enum ErrLevel
            {
                eNormal = 0,
                eModerate = 1,
                eHigh = 2
            }

            /// <summary>
            /// Nullable date and odometer columns are read only when present. Missing odometer
            /// values stay 0, and missing dates stay null.
            /// </summary>
            public Vehicle(DataRow inRow, string[] inItems) : base(inRow, inItems)
            {
                License = inRow["License"] as string;
                if (!inRow.IsNull("Registration"))
                    Registration = (DateTime)inRow["Registration"];
                if (!inRow.IsNull("Inspection"))
                    Inspection = (DateTime)inRow["Inspection"];
                VIN = inRow["SerialNumber"] as string;
                Code = inRow["Code"] as string;
                UnitID = inRow["UnitID"] as string;
                if (!inRow.IsNull("Odometer"))
                    Odometer = (int)inRow["Odometer"];
                if (!inRow.IsNull("LastOilDate"))
                    LastOilDate = (DateTime)inRow["LastOilDate"];
                if (!inRow.IsNull("LastOilOdo"))
                    LastOilOdo = (int)inRow["LastOilOdo"];
                if  (!inRow.IsNull("LastFuelOdo"))
                    LastFuelOdo = (int)inRow["LastFuelOdo"];
                // The checkout text follows this precedence: employee name, then site, then
                // contract, then client, then "<unassigned>" when all four keys are null.
                if (!inRow.IsNull("FK_Employees"))
                    CheckOut = string.Format("{0} {1}", inRow["FirstName"], inRow["LastName"]);
                else if (!inRow.IsNull("FK_Sites"))
                    CheckOut = inRow["SiteName"] as string;
                else if (!inRow.IsNull("FK_Contracts"))
                    CheckOut = inRow["ContractName"] as string;
                else if (!inRow.IsNull("FK_Clients"))
                    CheckOut = inRow["ClientName"] as string;
                else CheckOut = "<unassigned>";
                // The stored integer is unboxed as int before being cast to the status enum.
                Status = (Equipment.EVehStatus)(int)inRow["Status"];

                // The boxed count is unboxed as long first, because a boxed value can only be
                // unboxed to its exact type. It is then narrowed to int.
                ProblemReports = (int)(long)inRow["PRCount"];
                // image
                if (!inRow.IsNull("Photo"))
                {
                    // The Photo column holds encoded image bytes, which are decoded here into a
                    // Bitmap.
                    MemoryStream stream = new MemoryStream((byte[])inRow["Photo"]);
                    Photo = new System.Drawing.Bitmap(stream);
                    stream.Close();
                }
            }
            public string License { get; private set; }
            public DateTime? Registration { get; private set; }
            public DateTime? Inspection { get; private set; }
            public string VIN { get; private set; }
            public string Code { get; private set; }
            public string UnitID { get; private set; }
            public int Odometer { get; private set; }
            /// <summary>
            /// Settable from outside because b_Camera_Click replaces the image after a new photo is
            /// taken.
            /// </summary>
            public Image Photo { get; set; }
            public DateTime? LastOilDate { get; private set; }
            public int LastOilOdo { get; private set; }
            public int LastFuelOdo { get; private set; }
            /// <summary>
            /// Settable from outside because DoVehicleEntry rewrites it after the entry dialog is
            /// closed with OK.
            /// </summary>
            public string CheckOut { get; set; }
            public int ProblemReports { get; private set; }
            public Equipment.EVehStatus Status { get; private set; }

            /// <summary>
            /// Returns the highest of the five levels, checked in the order status, inspection,
            /// registration, oil, problem reports, and stops at the first eHigh. Example: a vehicle
            /// in repair (eModerate) with an overdue inspection (eHigh) returns eHigh at the
            /// inspection step, and the later checks do not run.
            /// </summary>
            public ErrLevel HasError
            {
                get
                {
                    // address "problems" in this order - Out of service first, Repair, Inspection, Registration, Oil Change, Report issues
                    ErrLevel tLevel = ErrLevel.eNormal;
                    if (StatusErr > tLevel)
                    {
                        tLevel = StatusErr;
                        if (tLevel == ErrLevel.eHigh)
                            return tLevel;
                    }
                    if (InspectionErr > tLevel)
                    {
                        tLevel = InspectionErr;
                        if (tLevel == ErrLevel.eHigh)
                            return tLevel;
                    }
                    if (RegistrationErr > tLevel)
                    {
                        tLevel = RegistrationErr;
                        if (tLevel == ErrLevel.eHigh)
                            return tLevel;
                    }
                    if (OilErr > tLevel)
                    {
                        tLevel = OilErr;
                        if (tLevel == ErrLevel.eHigh)
                            return tLevel;
                    }
                    // Problem reports can only be eNormal or eHigh, so once this branch is taken
                    // the result is final.
                    if (ProblemReportErr > tLevel)
                    {
                        tLevel = ProblemReportErr;
                        return tLevel;
                    }
                    return tLevel;
                }
            }

            /// <summary>
            /// Any open problem report makes this eHigh; a count of zero gives eNormal.
            /// </summary>
            public ErrLevel ProblemReportErr
            {
                get
                {
                    if (ProblemReports > 0)
                        return ErrLevel.eHigh;
                    return ErrLevel.eNormal;
                }
            }

            /// <summary>
            /// Out of service maps to eHigh, repair and insurance hold map to eModerate, and normal
            /// or any other status maps to eNormal.
            /// </summary>
            public ErrLevel StatusErr
            {
                get
                {
                    switch (Status)
                    {
                        case Equipment.EVehStatus.eNormal:
                            return ErrLevel.eNormal;
                        case Equipment.EVehStatus.eOutOfService:
                            return ErrLevel.eHigh;
                        case Equipment.EVehStatus.eRepair:
                            return ErrLevel.eModerate;
                        case Equipment.EVehStatus.eInsuranceHold:
                            return ErrLevel.eModerate;
                        default:
                            return ErrLevel.eNormal;
                    }
                }
            }

            /// <summary>
            /// A missing date counts as normal. A date before today gives eHigh, and a date from
            /// today up to 29 days ahead gives eModerate. Example: due today gives eModerate, due
            /// in 45 days gives eNormal, due yesterday gives eHigh.
            /// </summary>
            public ErrLevel InspectionErr
            {
                get
                {
                    if (Inspection == null)
                        return ErrLevel.eNormal;
                    if (Inspection.Value < DateTime.Today)
                        return ErrLevel.eHigh;
                    if (Inspection.Value < DateTime.Today.AddDays(30))
                        return ErrLevel.eModerate;
                    return ErrLevel.eNormal;
                }
            }
            /// <summary>
            /// Uses the same thresholds as InspectionErr: past dates give eHigh, and dates less
            /// than 30 days ahead give eModerate.
            /// </summary>
            public ErrLevel RegistrationErr
            {
                get
                {
                    if (Registration == null)
                        return ErrLevel.eNormal;
                    if (Registration.Value < DateTime.Today)
                        return ErrLevel.eHigh;
                    if (Registration.Value < DateTime.Today.AddDays(30))
                        return ErrLevel.eModerate;
                    return ErrLevel.eNormal;
                }
            }

            /// <summary>
            /// Based on distance since the last oil change. Example: Odometer 48200 with LastOilOdo
            /// 45000 gives 3200, which is eModerate, and 5000 or more gives eHigh. With no
            /// LastOilOdo value it stays 0, so the full odometer reading counts.
            /// </summary>
            public ErrLevel OilErr
            {
                get
                {
                    if ((Odometer - LastOilOdo) >= 5000)
                        return ErrLevel.eHigh;
                    if ((Odometer - LastOilOdo) >= 3000)
                        return ErrLevel.eModerate;
                    return ErrLevel.eNormal;
                }
            }

            /// <summary>
            /// Maps eNormal to Black, eModerate to Orange and eHigh to Red; any other value falls
            /// back to Black.
            /// </summary>
            public Color GetColor(ErrLevel inErrLevel)
            {
                switch (inErrLevel)
                {
                    case ErrLevel.eNormal:
                        return Color.Black;
                    case ErrLevel.eModerate:
                        return Color.Orange;
                    case ErrLevel.eHigh:
                        return Color.Red;
                }
                return Color.Black;
            }
        }

        /// <summary>
        /// List item for one open problem report; it keeps the date, user and full description for
        /// the double-click message.
        /// </summary>
        class ProblemReport : PKListItem
        {
            public string Descr { get; private set; }
            public DateTime ActionDate { get; private set; }
            public string User { get; private set; }

            public ProblemReport(DataRow inRow, string[] items) : base(inRow, items)
            {
                Descr = inRow["Descr"] as string;
                ActionDate = (DateTime)inRow["ActionDate"];
                User = inRow["FullName"] as string;
            }
        }

        /// <summary>
        /// Opens the notepad owned by the selected vehicle with full-control permission; without a
        /// selection nothing happens.
        /// </summary>
        private void b_NotePad_Click(object sender, EventArgs e)
        {
            if (lv_Vehicles.SelectedItems.Count == 0)
                return;

            Vehicle tVehicle = (Vehicle)lv_Vehicles.SelectedItems[0];
            Sales.NotePad tNotePad = Sales.NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eVehicle, tVehicle.Key, Sales.Notes.EPerms.eFullControl, true);
        }

        /// <summary>
        /// Opens the selected vehicle's own documents, starting in the "General" category.
        /// </summary>
        private void mi_VehicleDocs_Click(object sender, EventArgs e)
        {
            if (lv_Vehicles.SelectedItems.Count == 0)
                return;

            Vehicle tVehicle = (Vehicle)lv_Vehicles.SelectedItems[0];
            Documents DF = new Documents(mConnMgr, PrimaryKey.EOwner.eVehicle, tVehicle.Key, "General");
            DF.ShowDialog(this);
        }

        /// <summary>
        /// Opens the shared "Vehicles" documents; it does not depend on any selection.
        /// </summary>
        private void mi_GeneralDocs_Click(object sender, EventArgs e)
        {
            Documents DF = new Documents(mConnMgr, "Vehicles");
            DF.ShowDialog(this);
        }


        private void b_VehEntry_Click(object sender, EventArgs e)
        {
            DoVehicleEntry();
        }

        /// <summary>
        /// Handles both the toolbar button and a double-click on the list. With no selection the
        /// dialog gets a null key, and the current division is passed along either way.
        /// </summary>
        void DoVehicleEntry()
        {
            // create or edit a vehicle
            Vehicle tVehicle = null;
            if (lv_Vehicles.SelectedItems.Count != 0)
                tVehicle = (Vehicle) lv_Vehicles.SelectedItems[0];
            VehicleEntry tVE = new VehicleEntry(mConnMgr, tVehicle?.Key, mDivisionKey);
            // Cancel leaves the list and panels untouched. After OK, only the selected item's
            // CheckOut text is refreshed below; its other properties, its colour and any newly
            // created vehicle appear only after LoadVehicles runs again.
            if (tVE.ShowDialog(this) == DialogResult.Cancel)
                return;

            // if the vehicle is checked out refresh that
            try
            {
                if (tVehicle != null)
                {
                    // Re-reads only the checkout joins for this vehicle, because the entry dialog
                    // may have changed who holds it.
                    string SQL = "SELECT eq_checkout.FK_Clients, eq_checkout.FK_Sites, eq_checkout.FK_Contracts, eq_checkout.FK_Employees," +
                                 "clients.Name AS ClientName, contracts.Name AS ContractName, sites.Name AS SiteName, employees.LastName, employees.FirstName" +
                                 " FROM eq_vehicles" +
                                 " LEFT JOIN eq_checkout ON eq_checkout.FK_SerialNumbers=eq_vehicles.FK_SerialNumbers" +
                                 " LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index" +
                                 " LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index" +
                                 " LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index" +
                                 " LEFT JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index" +
                                 " WHERE eq_vehicles.PK_Index=@VehKey";
                    Query query = new Query(mConnMgr,SQL,"eq_vehicles",false);
                    query.AddInputParameter("@VehKey", tVehicle.Key);
                    DataTable dt = query.Run();
                    query.Close();

                    // Exactly one row is expected for the key; zero or several rows set the text
                    // to "<unknown>".
                    if (dt.Rows.Count == 1)
                    {
                        DataRow row = dt.Rows[0];
                        // The precedence here is employee, then client, then contract, then site,
                        // then "<unassigned>".
                        if (!row.IsNull("FK_Employees"))
                            tVehicle.CheckOut = $"{row["Firstname"]} {row["LastName"]}";
                        else if (!row.IsNull("FK_Clients"))
                            tVehicle.CheckOut = row["ClientName"] as string;
                        else if (!row.IsNull("FK_Contracts"))
                            tVehicle.CheckOut = row["ContractName"] as string;
                        else if (!row.IsNull("FK_Sites"))
                            tVehicle.CheckOut = row["SiteName"] as string;
                        else tVehicle.CheckOut = "<unassigned>";
                    }
                    else
                        tVehicle.CheckOut = "<unknown>";
                }
            }
            catch
            {

            }

            // update the maint history and the vehicle status
            LoadMaintHistory();
            // Copies the refreshed CheckOut and the item's other stored values back onto the
            // status labels.
            LoadVehicleStatus();     
        }

        private void lv_Vehicles_DoubleClick(object sender, EventArgs e)
        {
            DoVehicleEntry();
        }

        /// <summary>
        /// Opens the incident reports owned by the selected vehicle; nothing is reloaded
        /// afterwards.
        /// </summary>
        private void b_IRs_Click(object sender, EventArgs e)
        {
            if (lv_Vehicles.SelectedItems.Count == 0)
                return;
            Vehicle tVehicle = (Vehicle)lv_Vehicles.SelectedItems[0];

            IncidentReports tReports = new IncidentReports(mConnMgr, PrimaryKey.EOwner.eVehicle, tVehicle.Key);
            tReports.ShowDialog(this);
        }

        /// <summary>
        /// Opens the date editor for the selected vehicle and reloads the dates list only when the
        /// dialog is not cancelled.
        /// </summary>
        private void b_Dates_Click(object sender, EventArgs e)
        {
            if (lv_Vehicles.SelectedItems.Count == 0)
                return;

            Vehicle tVehicle = (Vehicle)lv_Vehicles.SelectedItems[0];

            ContractDates CD = new ContractDates(mConnMgr, PrimaryKey.EOwner.eVehicle, tVehicle.Key, null, "Vehicle Dates", "You may enter and track dates related to the selected vehicle");
            if (CD.ShowDialog(this) == DialogResult.Cancel)
                return;

            LoadDates();
        }

        /// <summary>
        /// Takes a new photo for the selected vehicle, shows it at once, and stores the raw camera
        /// bytes in eq_vehicles.Photo. The Vehicle constructor decodes that same column on the next
        /// load.
        /// </summary>
        private void b_Camera_Click(object sender, EventArgs e)
        {
            if (lv_Vehicles.SelectedItems.Count == 0)
                return;

            Vehicle tVehicle = (Vehicle)lv_Vehicles.SelectedItems[0];

            // take a picture
            ICameraForm tCamera = CameraForm.CreateCamera(mConnMgr, "VehicleMgr");
            // The factory can return null, and a cancelled dialog also aborts before anything is
            // changed or saved.
            if (tCamera == null)
                return;
            if (tCamera.ShowDialog(this) == DialogResult.Cancel)
                return;

            // change the image
            MemoryStream s = new MemoryStream(tCamera.Photo);
            tVehicle.Photo = new Bitmap(s);
            pb_Vehicle.Image = tVehicle.Photo;
            s.Close();

            // save the photo to the db
            string SQL = "UPDATE eq_vehicles SET Photo=@Photo WHERE " + PrimaryKey.WhereClause;
            NonQuery Q = new NonQuery(mConnMgr, SQL);
            // The vehicle key supplies the parameters that PrimaryKey.WhereClause refers to, so
            // only this vehicle's row is updated.
            tVehicle.Key.AddWhereParms(Q);

            // add the input parameter
            Q.AddInputParameter("@Photo", tCamera.Photo);
            Q.Run();
            Q.Close();
        }

        /// <summary>
        /// c_ShowAll toggles its Checked state on click, so the reload sees the new state and adds
        /// or drops the Status filter.
        /// </summary>
        private void c_ShowAll_Click(object sender, EventArgs e)
        {
            LoadVehicles();
        }

        private void b_EditVehicle_Click(object sender, EventArgs e)
        {
            if (lv_Vehicles.SelectedItems.Count == 0)
                return;

            Vehicle tVehicle = (Vehicle)lv_Vehicles.SelectedItems[0];

        }


        /// <summary>
        /// Rebuilds the history list for the selected vehicle, newest first. LoadMaintDetail runs
        /// right after the list is cleared, so the detail panel is blanked before any early return.
        /// </summary>
        void LoadMaintHistory()
        {
            lv_History.Items.Clear();
            LoadMaintDetail();

            if (lv_Vehicles.SelectedItems.Count == 0)
                return;
            Vehicle tVehicle = (Vehicle)lv_Vehicles.SelectedItems[0];

            string SQL = "SELECT eq_vehmaint.*, users.FullName," +
                         "clients.Name AS ClientName, contracts.Name AS ContractName, sites.Name AS SiteName, employees.LastName, employees.FirstName" +
                         " FROM eq_vehmaint" +
                         " LEFT JOIN users ON eq_vehmaint.PK_User=users.PK_Index" +
                         " LEFT JOIN clients ON eq_vehmaint.FK_Clients=clients.PK_Index" +
                         " LEFT JOIN contracts ON eq_vehmaint.FK_Contracts=contracts.PK_Index" +
                         " LEFT JOIN sites ON eq_vehmaint.FK_Sites=sites.PK_Index" +
                         " LEFT JOIN employees ON eq_vehmaint.FK_Employees=employees.PK_Index" +
                         " WHERE FK_EqVehicles=@FK_EqVehicles" +
                         " ORDER BY ActionDate DESC";
            Query query = new Query(mConnMgr,SQL,"eq_vehmaint",false);
            query.AddInputParameter("@FK_EqVehicles", tVehicle.Key);
            DataTable dt = query.Run();
            query.Close();

            foreach (DataRow row in dt.Rows)
            {
                // Refuel entries are skipped unless the fuel toggle is checked; the toggle's click
                // handler calls this method again to apply the change.
                if (((Equipment.EMaintenanceType)(int)row["MaintType"] == Equipment.EMaintenanceType.eRefuel) && !c_ShowFuelEntries.Checked)
                    continue;
                // Null date, summary or odometer values show as empty columns. The odometer is
                // unboxed as long here, unlike the int odometer read for vehicles.
                string[] items = { (row.IsNull("ActionDate")?"":((DateTime)row["ActionDate"]).ToShortDateString()), (row.IsNull("Summary")?"":row["Summary"] as string)
                                 , (row.IsNull("Odometer")?"":((long)row["Odometer"]).ToString()) };
                Maintenance tMaint = new Maintenance(row, items);
                lv_History.Items.Add(tMaint);
            }
        }

        private void c_ShowFuelEntries_Click(object sender, EventArgs e)
        {
            LoadMaintHistory();
        }

        private void lv_History_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadMaintDetail();
        }

        /// <summary>
        /// Fills the maintenance panel for the selected history row from the Maintenance item, then
        /// runs two queries for its problem reports and repair lines. All labels and the detail
        /// list are cleared first.
        /// </summary>
        void LoadMaintDetail()
        {
            // clear 
            l_MCheckout.Text = "";
            l_MComments.Text = "";
            l_MCost.Text = "";
            l_MDate.Text = "";
            l_MInvoice.Text = "";
            l_MOverview.Text = "";
            l_MType.Text = "";
            l_MUser.Text = "";
            l_MVendor.Text = "";
            lv_RepairDetails.Items.Clear();

            // see if anything is selected
            if (lv_History.SelectedItems.Count == 0)
                return;
            Maintenance tMaint = (Maintenance)lv_History.SelectedItems[0];

            // populate general labels
            l_MCheckout.Text = tMaint.CheckOut;
            l_MComments.Text = tMaint.Comments;
            l_MCost.Text = string.Format("{0:C2}", tMaint.Cost);
            l_MDate.Text = tMaint.Date == null ? "" : tMaint.Date.Value.ToShortDateString();
            l_MInvoice.Text = tMaint.Invoice;
            l_MOverview.Text = tMaint.Overview;
            l_MType.Text = tMaint.Type;
            l_MUser.Text = tMaint.User;
            l_MVendor.Text = tMaint.Vendor;

            // Dial is enabled only for employee owners. View Owner is also enabled for clients,
            // contracts and sites, and both are disabled for any other owner.
            switch (tMaint.Owner)
            {
                case PrimaryKey.EOwner.eEmployee:
                    b_Dial.Enabled = true;
                    b_ViewOwner.Enabled = true;
                    break;
                case PrimaryKey.EOwner.eClient:
                case PrimaryKey.EOwner.eContract:
                case PrimaryKey.EOwner.eSite:
                    b_Dial.Enabled = false;
                    b_ViewOwner.Enabled = true;
                    break;
                default:
                    b_Dial.Enabled = false;
                    b_ViewOwner.Enabled = false;
                    break;
            }

            // problem report
            string SQL = "SELECT eq_vehreport.* FROM eq_vehreport WHERE FK_VehMaint=@FK_VehMaint ORDER BY Descr";
            // Problem reports attached to this maintenance record are listed first, in description
            // order, with only the first and last columns filled.
            Query query = new Query(mConnMgr, SQL, "eq_vehreport", false);
            query.AddInputParameter("@FK_VehMaint", tMaint.Key);
            DataTable dt = query.Run();
            query.Close();
            foreach (DataRow row in dt.Rows)
            {
                string[] items = { "Problem Report", "", "", row["Descr"] as string };
                PKListItem tItem = new PKListItem(row, items);
                lv_RepairDetails.Items.Add(tItem);
            }

            // repair details
            SQL = "SELECT eq_vehrepair.*, eq_repairtypes.Descr AS RepairType FROM eq_vehrepair" +
                  " INNER JOIN eq_repairtypes ON eq_vehrepair.FK_VehRepairType=eq_repairtypes.PK_Index" +
                  " WHERE FK_VehMaint=@FK_VehMaint ORDER BY eq_repairtypes.Descr";
            // Repair lines follow, sorted by repair type name. The inner join leaves out any
            // repair whose type row is missing.
            query = new Query(mConnMgr, SQL, "eq_vehrepair", false);
            query.AddInputParameter("@FK_VehMaint", tMaint.Key);
            dt = query.Run();
            query.Close();
            foreach (DataRow row in dt.Rows)
            {
                // Amount is formatted as currency with two decimals. Quantity is unboxed as float,
                // and a null quantity shows as empty.
                string[] items = { row["RepairType"] as string, string.Format("{0:C2}", row["Amount"]), 
                                   (row.IsNull("Quantity") ? "" : ((float)row["Quantity"]).ToString()), row["Comments"] as string };
                PKListItem tItem = new PKListItem(row, items);
                lv_RepairDetails.Items.Add(tItem);
            }
        }

        /// <summary>
        /// List item for one maintenance record. It keeps the display values plus which kind of
        /// party it was assigned to, so the Dial and View Owner buttons can act on it.
        /// </summary>
        class Maintenance : PKListItem
        {
            public Maintenance(DataRow inRow, string[] inItems) : base(inRow, inItems)
            {
                Comments = inRow["Comments"] as string;
                Cost = (double)inRow["Amount"];
                Invoice = inRow["InvNumber"] as string;
                Overview = inRow["Summary"] as string;
                Type = Equipment.VehMaint((Equipment.EMaintenanceType)(int)inRow["MaintType"]);
                User = inRow["FullName"] as string;
                Vendor = inRow["Vendor"] as string;
                if (!inRow.IsNull("ActionDate"))
                    Date = (DateTime)inRow["ActionDate"];
                // The owner precedence is employee, site, contract, client. Each case stores the
                // display text, the owner kind and a key built from that foreign key column. With
                // no owner, only CheckOut is set, and OwnerKey stays null.
                if (!inRow.IsNull("FK_Employees"))
                { CheckOut = string.Format("{0} {1}", inRow["FirstName"], inRow["LastName"]); Owner = PrimaryKey.EOwner.eEmployee; OwnerKey = new PrimaryKey(inRow, "FK_Employees"); }
                else if (!inRow.IsNull("FK_Sites"))
                { CheckOut = inRow["SiteName"] as string; Owner= PrimaryKey.EOwner.eSite; OwnerKey = new PrimaryKey(inRow, "FK_Sites");  }
                else if (!inRow.IsNull("FK_Contracts"))
                { CheckOut = inRow["ContractName"] as string; Owner = PrimaryKey.EOwner.eContract; OwnerKey = new PrimaryKey(inRow, "FK_Contracts"); }
                else if (!inRow.IsNull("FK_Clients"))
                { CheckOut = inRow["ClientName"] as string; Owner = PrimaryKey.EOwner.eClient; OwnerKey = new PrimaryKey(inRow, "FK_Clients"); }
                else CheckOut = "<unassigned>";
            }
            public PrimaryKey.EOwner Owner { get; private set; }
            public PrimaryKey OwnerKey { get; private set; }
            public string CheckOut { get; private set; }
            public string Comments { get; private set; }
            public double Cost { get; private set; }
            public DateTime? Date { get; private set; }
            public string Invoice { get; private set; }
            public string Overview { get; private set; }
            public string Type { get; private set; }
            public string User { get; private set; }
            public string Vendor { get; private set; }
        }

        /// <summary>
        /// Opens call notes for the employee on the selected maintenance record, using the stored
        /// name as the display text. Any other owner kind does nothing.
        /// </summary>
        private void b_Dial_Click(object sender, EventArgs e)
        {
            if (lv_History.SelectedItems.Count == 0)
                return;
            Maintenance tMaint = (Maintenance)lv_History.SelectedItems[0];
            if (tMaint.Owner == PrimaryKey.EOwner.eEmployee)
            {
                CallNotes tCN = new CallNotes(mConnMgr, tMaint.OwnerKey, null, tMaint.CheckOut);
                tCN.ShowDialog(this);
            }
        }

        /// <summary>
        /// Only employee and site owners open a window. The other owner kinds for which the button
        /// is enabled have no case and do nothing.
        /// </summary>
        private void b_ViewOwner_Click(object sender, EventArgs e)
        {
            if (lv_History.SelectedItems.Count == 0)
                return;
            Maintenance tMaint = (Maintenance)lv_History.SelectedItems[0];
            switch(tMaint.Owner)
            {
                case PrimaryKey.EOwner.eEmployee:
                    EditEmployee.GetWindow(tMaint.OwnerKey, mConnMgr, mMainForm);
                    break;
                case PrimaryKey.EOwner.eSite:
                    EditSite.GetWindow(tMaint.OwnerKey, null, mConnMgr, mMainForm);
                    break;
            }
        }
        /// <summary>
        /// Reached from the context menu attached to the vehicle detail panel; it copies the
        /// selected vehicle's VIN to the clipboard.
        /// </summary>
        private void copyVINToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (lv_Vehicles.SelectedItems.Count == 0)
                return;
            Vehicle tVehicle = (Vehicle) lv_Vehicles.SelectedItems[0];
            Clipboard.SetText(tVehicle.VIN);
        }

        /// <summary>
        /// The components container holds cm_VIN, so disposing it also releases the context menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control, applies layout and text from the form's resources, and wires the
        /// events. The vehicle list, the history list and the reports list get selection or
        /// double-click handlers, and each toolbar button gets its click handler. c_ShowAll and
        /// c_ShowFuelEntries use CheckOnClick, so Checked has already flipped when their Click
        /// handlers reload. cb_Division starts with no items, and LoadDivisions fills it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VehicleMgr));
            toolStripContainer1 = new ToolStripContainer();
            lv_Dates = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            label8 = new Label();
            label7 = new Label();
            label6 = new Label();
            lv_Reports = new ListView();
            ch_PRDate = new ColumnHeader();
            ch_PRDescr = new ColumnHeader();
            p_MaintDet = new Panel();
            l_MUser = new Label();
            label37 = new Label();
            b_ViewOwner = new Button();
            b_Dial = new Button();
            l_MType = new Label();
            label28 = new Label();
            l_MCheckout = new Label();
            label26 = new Label();
            l_MComments = new Label();
            label24 = new Label();
            l_MCost = new Label();
            label22 = new Label();
            l_MVendor = new Label();
            label20 = new Label();
            l_MInvoice = new Label();
            label18 = new Label();
            l_MDate = new Label();
            label14 = new Label();
            l_MOverview = new Label();
            label12 = new Label();
            lv_RepairDetails = new ListView();
            ch_Item = new ColumnHeader();
            ch_Cost = new ColumnHeader();
            ch_Qty = new ColumnHeader();
            ch_RDComments = new ColumnHeader();
            p_VehDetail = new Panel();
            cm_VIN = new ContextMenuStrip(components);
            copyVINToolStripMenuItem = new ToolStripMenuItem();
            l_VStatus = new Label();
            label36 = new Label();
            l_VCode = new Label();
            label34 = new Label();
            l_VLicense = new Label();
            label32 = new Label();
            l_VRegistration = new Label();
            label30 = new Label();
            l_VVIN = new Label();
            l_VOilChange = new Label();
            l_VInspection = new Label();
            l_VOdo = new Label();
            l_VCheckOut = new Label();
            label5 = new Label();
            label4 = new Label();
            label3 = new Label();
            label2 = new Label();
            label1 = new Label();
            pb_Vehicle = new PictureBox();
            lv_History = new ListView();
            ch_Date = new ColumnHeader();
            ch_HistDescr = new ColumnHeader();
            ch_Odo = new ColumnHeader();
            lv_Vehicles = new ListView();
            ch_Descr = new ColumnHeader();
            ch_UnitNum = new ColumnHeader();
            toolStrip1 = new ToolStrip();
            cb_Division = new ToolStripDropDownButton();
            c_ShowAll = new ToolStripButton();
            toolStripSeparator3 = new ToolStripSeparator();
            b_Camera = new ToolStripButton();
            b_NotePad = new ToolStripButton();
            toolStripDropDownButton1 = new ToolStripDropDownButton();
            mi_VehicleDocs = new ToolStripMenuItem();
            mi_GeneralDocs = new ToolStripMenuItem();
            b_IRs = new ToolStripButton();
            b_Dates = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            c_ShowFuelEntries = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            b_VehEntry = new ToolStripButton();
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.TopToolStripPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            p_MaintDet.SuspendLayout();
            p_VehDetail.SuspendLayout();
            cm_VIN.SuspendLayout();
            ((ISupportInitialize)pb_Vehicle).BeginInit();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // toolStripContainer1
            // 
            resources.ApplyResources(toolStripContainer1, "toolStripContainer1");
            // 
            // toolStripContainer1.ContentPanel
            // 
            toolStripContainer1.ContentPanel.Controls.Add(lv_Dates);
            toolStripContainer1.ContentPanel.Controls.Add(label8);
            toolStripContainer1.ContentPanel.Controls.Add(label7);
            toolStripContainer1.ContentPanel.Controls.Add(label6);
            toolStripContainer1.ContentPanel.Controls.Add(lv_Reports);
            toolStripContainer1.ContentPanel.Controls.Add(p_MaintDet);
            toolStripContainer1.ContentPanel.Controls.Add(p_VehDetail);
            toolStripContainer1.ContentPanel.Controls.Add(lv_History);
            toolStripContainer1.ContentPanel.Controls.Add(lv_Vehicles);
            resources.ApplyResources(toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            toolStripContainer1.Name = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            toolStripContainer1.TopToolStripPanel.Controls.Add(toolStrip1);
            // 
            // lv_Dates
            // 
            resources.ApplyResources(lv_Dates, "lv_Dates");
            lv_Dates.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            lv_Dates.FullRowSelect = true;
            lv_Dates.MultiSelect = false;
            lv_Dates.Name = "lv_Dates";
            lv_Dates.UseCompatibleStateImageBehavior = false;
            lv_Dates.View = View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(columnHeader2, "columnHeader2");
            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.BackColor = Color.Maroon;
            label8.ForeColor = Color.White;
            label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.BackColor = Color.Navy;
            label7.ForeColor = Color.White;
            label7.Name = "label7";
            // 
            // label6
            // 
            label6.BackColor = Color.Green;
            resources.ApplyResources(label6, "label6");
            label6.ForeColor = Color.White;
            label6.Name = "label6";
            // 
            // lv_Reports
            // 
            resources.ApplyResources(lv_Reports, "lv_Reports");
            lv_Reports.Columns.AddRange(new ColumnHeader[] { ch_PRDate, ch_PRDescr });
            lv_Reports.FullRowSelect = true;
            lv_Reports.MultiSelect = false;
            lv_Reports.Name = "lv_Reports";
            lv_Reports.UseCompatibleStateImageBehavior = false;
            lv_Reports.View = View.Details;
            lv_Reports.DoubleClick += new EventHandler(lv_Reports_DoubleClick);
            // 
            // ch_PRDate
            // 
            resources.ApplyResources(ch_PRDate, "ch_PRDate");
            // 
            // ch_PRDescr
            // 
            resources.ApplyResources(ch_PRDescr, "ch_PRDescr");
            // 
            // p_MaintDet
            // 
            resources.ApplyResources(p_MaintDet, "p_MaintDet");
            p_MaintDet.BackColor = Color.FromArgb(223, 239, 244);
            p_MaintDet.BorderStyle = BorderStyle.FixedSingle;
            p_MaintDet.Controls.Add(l_MUser);
            p_MaintDet.Controls.Add(label37);
            p_MaintDet.Controls.Add(b_ViewOwner);
            p_MaintDet.Controls.Add(b_Dial);
            p_MaintDet.Controls.Add(l_MType);
            p_MaintDet.Controls.Add(label28);
            p_MaintDet.Controls.Add(l_MCheckout);
            p_MaintDet.Controls.Add(label26);
            p_MaintDet.Controls.Add(l_MComments);
            p_MaintDet.Controls.Add(label24);
            p_MaintDet.Controls.Add(l_MCost);
            p_MaintDet.Controls.Add(label22);
            p_MaintDet.Controls.Add(l_MVendor);
            p_MaintDet.Controls.Add(label20);
            p_MaintDet.Controls.Add(l_MInvoice);
            p_MaintDet.Controls.Add(label18);
            p_MaintDet.Controls.Add(l_MDate);
            p_MaintDet.Controls.Add(label14);
            p_MaintDet.Controls.Add(l_MOverview);
            p_MaintDet.Controls.Add(label12);
            p_MaintDet.Controls.Add(lv_RepairDetails);
            p_MaintDet.Name = "p_MaintDet";
            // 
            // l_MUser
            // 
            resources.ApplyResources(l_MUser, "l_MUser");
            l_MUser.Name = "l_MUser";
            // 
            // label37
            // 
            resources.ApplyResources(label37, "label37");
            label37.Name = "label37";
            // 
            // b_ViewOwner
            // 
            resources.ApplyResources(b_ViewOwner, "b_ViewOwner");
            b_ViewOwner.Name = "b_ViewOwner";
            b_ViewOwner.UseVisualStyleBackColor = true;
            b_ViewOwner.Click += new EventHandler(b_ViewOwner_Click);
            // 
            // b_Dial
            // 
            resources.ApplyResources(b_Dial, "b_Dial");
            b_Dial.Name = "b_Dial";
            b_Dial.UseVisualStyleBackColor = true;
            b_Dial.Click += new EventHandler(b_Dial_Click);
            // 
            // l_MType
            // 
            resources.ApplyResources(l_MType, "l_MType");
            l_MType.Name = "l_MType";
            // 
            // label28
            // 
            resources.ApplyResources(label28, "label28");
            label28.Name = "label28";
            // 
            // l_MCheckout
            // 
            resources.ApplyResources(l_MCheckout, "l_MCheckout");
            l_MCheckout.Name = "l_MCheckout";
            // 
            // label26
            // 
            resources.ApplyResources(label26, "label26");
            label26.Name = "label26";
            // 
            // l_MComments
            // 
            resources.ApplyResources(l_MComments, "l_MComments");
            l_MComments.Name = "l_MComments";
            // 
            // label24
            // 
            resources.ApplyResources(label24, "label24");
            label24.Name = "label24";
            // 
            // l_MCost
            // 
            resources.ApplyResources(l_MCost, "l_MCost");
            l_MCost.Name = "l_MCost";
            // 
            // label22
            // 
            resources.ApplyResources(label22, "label22");
            label22.Name = "label22";
            // 
            // l_MVendor
            // 
            resources.ApplyResources(l_MVendor, "l_MVendor");
            l_MVendor.Name = "l_MVendor";
            // 
            // label20
            // 
            resources.ApplyResources(label20, "label20");
            label20.Name = "label20";
            // 
            // l_MInvoice
            // 
            resources.ApplyResources(l_MInvoice, "l_MInvoice");
            l_MInvoice.Name = "l_MInvoice";
            // 
            // label18
            // 
            resources.ApplyResources(label18, "label18");
            label18.Name = "label18";
            // 
            // l_MDate
            // 
            resources.ApplyResources(l_MDate, "l_MDate");
            l_MDate.Name = "l_MDate";
            // 
            // label14
            // 
            resources.ApplyResources(label14, "label14");
            label14.Name = "label14";
            // 
            // l_MOverview
            // 
            resources.ApplyResources(l_MOverview, "l_MOverview");
            l_MOverview.Name = "l_MOverview";
            // 
            // label12
            // 
            resources.ApplyResources(label12, "label12");
            label12.Name = "label12";
            // 
            // lv_RepairDetails
            // 
            resources.ApplyResources(lv_RepairDetails, "lv_RepairDetails");
            lv_RepairDetails.Columns.AddRange(new ColumnHeader[] { ch_Item, ch_Cost, ch_Qty, ch_RDComments });
            lv_RepairDetails.Name = "lv_RepairDetails";
            lv_RepairDetails.UseCompatibleStateImageBehavior = false;
            lv_RepairDetails.View = View.Details;
            // 
            // ch_Item
            // 
            resources.ApplyResources(ch_Item, "ch_Item");
            // 
            // ch_Cost
            // 
            resources.ApplyResources(ch_Cost, "ch_Cost");
            // 
            // ch_Qty
            // 
            resources.ApplyResources(ch_Qty, "ch_Qty");
            // 
            // ch_RDComments
            // 
            resources.ApplyResources(ch_RDComments, "ch_RDComments");
            // 
            // p_VehDetail
            // 
            resources.ApplyResources(p_VehDetail, "p_VehDetail");
            p_VehDetail.BackColor = Color.FromArgb(230, 242, 231);
            p_VehDetail.BorderStyle = BorderStyle.FixedSingle;
            p_VehDetail.ContextMenuStrip = cm_VIN;
            p_VehDetail.Controls.Add(l_VStatus);
            p_VehDetail.Controls.Add(label36);
            p_VehDetail.Controls.Add(l_VCode);
            p_VehDetail.Controls.Add(label34);
            p_VehDetail.Controls.Add(l_VLicense);
            p_VehDetail.Controls.Add(label32);
            p_VehDetail.Controls.Add(l_VRegistration);
            p_VehDetail.Controls.Add(label30);
            p_VehDetail.Controls.Add(l_VVIN);
            p_VehDetail.Controls.Add(l_VOilChange);
            p_VehDetail.Controls.Add(l_VInspection);
            p_VehDetail.Controls.Add(l_VOdo);
            p_VehDetail.Controls.Add(l_VCheckOut);
            p_VehDetail.Controls.Add(label5);
            p_VehDetail.Controls.Add(label4);
            p_VehDetail.Controls.Add(label3);
            p_VehDetail.Controls.Add(label2);
            p_VehDetail.Controls.Add(label1);
            p_VehDetail.Controls.Add(pb_Vehicle);
            p_VehDetail.Name = "p_VehDetail";
            // 
            // cm_VIN
            // 
            cm_VIN.Items.AddRange(new ToolStripItem[] { copyVINToolStripMenuItem });
            cm_VIN.Name = "cm_VIN";
            resources.ApplyResources(cm_VIN, "cm_VIN");
            // 
            // copyVINToolStripMenuItem
            // 
            copyVINToolStripMenuItem.Name = "copyVINToolStripMenuItem";
            resources.ApplyResources(copyVINToolStripMenuItem, "copyVINToolStripMenuItem");
            copyVINToolStripMenuItem.Click += new EventHandler(copyVINToolStripMenuItem_Click);
            // 
            // l_VStatus
            // 
            resources.ApplyResources(l_VStatus, "l_VStatus");
            l_VStatus.Name = "l_VStatus";
            // 
            // label36
            // 
            resources.ApplyResources(label36, "label36");
            label36.Name = "label36";
            // 
            // l_VCode
            // 
            resources.ApplyResources(l_VCode, "l_VCode");
            l_VCode.Name = "l_VCode";
            // 
            // label34
            // 
            resources.ApplyResources(label34, "label34");
            label34.Name = "label34";
            // 
            // l_VLicense
            // 
            resources.ApplyResources(l_VLicense, "l_VLicense");
            l_VLicense.Name = "l_VLicense";
            // 
            // label32
            // 
            resources.ApplyResources(label32, "label32");
            label32.Name = "label32";
            // 
            // l_VRegistration
            // 
            resources.ApplyResources(l_VRegistration, "l_VRegistration");
            l_VRegistration.Name = "l_VRegistration";
            // 
            // label30
            // 
            resources.ApplyResources(label30, "label30");
            label30.Name = "label30";
            // 
            // l_VVIN
            // 
            resources.ApplyResources(l_VVIN, "l_VVIN");
            l_VVIN.Name = "l_VVIN";
            // 
            // l_VOilChange
            // 
            resources.ApplyResources(l_VOilChange, "l_VOilChange");
            l_VOilChange.Name = "l_VOilChange";
            // 
            // l_VInspection
            // 
            resources.ApplyResources(l_VInspection, "l_VInspection");
            l_VInspection.Name = "l_VInspection";
            // 
            // l_VOdo
            // 
            resources.ApplyResources(l_VOdo, "l_VOdo");
            l_VOdo.Name = "l_VOdo";
            // 
            // l_VCheckOut
            // 
            resources.ApplyResources(l_VCheckOut, "l_VCheckOut");
            l_VCheckOut.Name = "l_VCheckOut";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // pb_Vehicle
            // 
            resources.ApplyResources(pb_Vehicle, "pb_Vehicle");
            pb_Vehicle.BorderStyle = BorderStyle.Fixed3D;
            pb_Vehicle.Name = "pb_Vehicle";
            pb_Vehicle.TabStop = false;
            // 
            // lv_History
            // 
            resources.ApplyResources(lv_History, "lv_History");
            lv_History.Columns.AddRange(new ColumnHeader[] { ch_Date, ch_HistDescr, ch_Odo });
            lv_History.FullRowSelect = true;
            lv_History.Name = "lv_History";
            lv_History.UseCompatibleStateImageBehavior = false;
            lv_History.View = View.Details;
            lv_History.SelectedIndexChanged += new EventHandler(lv_History_SelectedIndexChanged);
            // 
            // ch_Date
            // 
            resources.ApplyResources(ch_Date, "ch_Date");
            // 
            // ch_HistDescr
            // 
            resources.ApplyResources(ch_HistDescr, "ch_HistDescr");
            // 
            // ch_Odo
            // 
            resources.ApplyResources(ch_Odo, "ch_Odo");
            // 
            // lv_Vehicles
            // 
            resources.ApplyResources(lv_Vehicles, "lv_Vehicles");
            lv_Vehicles.Columns.AddRange(new ColumnHeader[] { ch_Descr, ch_UnitNum });
            lv_Vehicles.FullRowSelect = true;
            lv_Vehicles.MultiSelect = false;
            lv_Vehicles.Name = "lv_Vehicles";
            lv_Vehicles.UseCompatibleStateImageBehavior = false;
            lv_Vehicles.View = View.Details;
            lv_Vehicles.SelectedIndexChanged += new EventHandler(lv_Vehicles_SelectedIndexChanged);
            lv_Vehicles.DoubleClick += new EventHandler(lv_Vehicles_DoubleClick);
            // 
            // ch_Descr
            // 
            resources.ApplyResources(ch_Descr, "ch_Descr");
            // 
            // ch_UnitNum
            // 
            resources.ApplyResources(ch_UnitNum, "ch_UnitNum");
            // 
            // toolStrip1
            // 
            resources.ApplyResources(toolStrip1, "toolStrip1");
            toolStrip1.Items.AddRange(new ToolStripItem[] { cb_Division, c_ShowAll, toolStripSeparator3, b_Camera, b_NotePad, toolStripDropDownButton1, b_IRs, b_Dates, toolStripSeparator1, c_ShowFuelEntries, toolStripSeparator2, b_VehEntry });
            toolStrip1.Name = "toolStrip1";
            // 
            // cb_Division
            // 
            resources.ApplyResources(cb_Division, "cb_Division");
            cb_Division.Name = "cb_Division";
            // 
            // c_ShowAll
            // 
            c_ShowAll.CheckOnClick = true;
            resources.ApplyResources(c_ShowAll, "c_ShowAll");
            c_ShowAll.Name = "c_ShowAll";
            c_ShowAll.Click += new EventHandler(c_ShowAll_Click);
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
            // 
            // b_Camera
            // 
            resources.ApplyResources(b_Camera, "b_Camera");
            b_Camera.Name = "b_Camera";
            b_Camera.Click += new EventHandler(b_Camera_Click);
            // 
            // b_NotePad
            // 
            resources.ApplyResources(b_NotePad, "b_NotePad");
            b_NotePad.Name = "b_NotePad";
            b_NotePad.Click += new EventHandler(b_NotePad_Click);
            // 
            // toolStripDropDownButton1
            // 
            toolStripDropDownButton1.DropDownItems.AddRange(new ToolStripItem[] { mi_VehicleDocs, mi_GeneralDocs });
            resources.ApplyResources(toolStripDropDownButton1, "toolStripDropDownButton1");
            toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            // 
            // mi_VehicleDocs
            // 
            mi_VehicleDocs.Name = "mi_VehicleDocs";
            resources.ApplyResources(mi_VehicleDocs, "mi_VehicleDocs");
            mi_VehicleDocs.Click += new EventHandler(mi_VehicleDocs_Click);
            // 
            // mi_GeneralDocs
            // 
            mi_GeneralDocs.Name = "mi_GeneralDocs";
            resources.ApplyResources(mi_GeneralDocs, "mi_GeneralDocs");
            mi_GeneralDocs.Click += new EventHandler(mi_GeneralDocs_Click);
            // 
            // b_IRs
            // 
            resources.ApplyResources(b_IRs, "b_IRs");
            b_IRs.Name = "b_IRs";
            b_IRs.Click += new EventHandler(b_IRs_Click);
            // 
            // b_Dates
            // 
            resources.ApplyResources(b_Dates, "b_Dates");
            b_Dates.Name = "b_Dates";
            b_Dates.Click += new EventHandler(b_Dates_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
            // 
            // c_ShowFuelEntries
            // 
            c_ShowFuelEntries.CheckOnClick = true;
            resources.ApplyResources(c_ShowFuelEntries, "c_ShowFuelEntries");
            c_ShowFuelEntries.Name = "c_ShowFuelEntries";
            c_ShowFuelEntries.Click += new EventHandler(c_ShowFuelEntries_Click);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
            // 
            // b_VehEntry
            // 
            resources.ApplyResources(b_VehEntry, "b_VehEntry");
            b_VehEntry.Name = "b_VehEntry";
            b_VehEntry.Click += new EventHandler(b_VehEntry_Click);
            // 
            // VehicleMgr
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            Controls.Add(toolStripContainer1);
            Name = "VehicleMgr";
            WindowState = FormWindowState.Maximized;
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.PerformLayout();
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            p_MaintDet.ResumeLayout(false);
            p_MaintDet.PerformLayout();
            p_VehDetail.ResumeLayout(false);
            p_VehDetail.PerformLayout();
            cm_VIN.ResumeLayout(false);
            ((ISupportInitialize)pb_Vehicle).EndInit();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
        }
     }
}
