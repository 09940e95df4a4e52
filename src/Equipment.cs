/*
 * Turns equipment, checkout, vehicle and phone records into history rows, on-screen or printed
 * reports, a tab-separated fuel export and a cost total. Each database method builds a SQL string,
 * binds parameters to a Query or NonQuery, runs it and closes it. It then either hands the
 * DataTable to a ReportProxy or adds derived columns first. Several vehicle methods compute
 * Location in memory using a fixed client, contract, site, employee precedence, and some also
 * compute StatusDescr. The enums double as integer codes written to and read from database
 * columns, and the static converters turn them into display text. Dialogs such as SelectEquipment,
 * SelectDivision and GetTwoDates gather input first, and where a method checks for Cancel, that
 * result ends it before any query runs.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;

using HQ.Reports;
using HQ.Data_Access;

namespace HQ
{
	/// <summary>
	/// Holds no instance state: every member is static or a nested type, so callers use Equipment
	/// members directly and pass their own ConnMgr for database work.
	/// </summary>
	public class Equipment 
    {
        #region Enums ********************************************************

        /// <summary>
        /// Its integer value is stored in the MaintType column of eq_vehmaint, and the reports
        /// filter on (int)eRepair and (int)eRefuel, so these two numbers must match existing rows.
        /// </summary>
        public enum EMaintenanceType
        {
            eRepair = 0,
            eRefuel = 1
        }

        // used for the Operation field of the database
        enum EOp
        {
		    /// <summary>
		    /// Codes for the Operation column; eOther uses -1, so it cannot collide with the
		    /// non-negative codes.
		    /// </summary>
		    eFuel       = 0,
		    eOil        = 1,
		    eWarning    = 2,
            eTire       = 3,
            eRepair     = 4,
            eOther      = -1
	    }

        /// <summary>
        /// FlagsAttribute means values combine bitwise, and each named option is a distinct power
        /// of two, so eNonCallable | eNoSMS is 6 and eNone (0) means no option is set.
        /// </summary>
        [FlagsAttribute]
        public enum EPhoneNumOptions
        {
            eNone = 0,
            eEmergencyContact = 1,
            eNonCallable = 2,
            eNoSMS = 4
        }

        /// <summary>
        /// Stored as an int in eq_vehicles.Status and cast back with (EVehStatus)(int) in the
        /// vehicle reports, so renumbering would change the meaning of existing rows.
        /// </summary>
        public enum EVehStatus
        {
            eNormal = 0,
            eRepair = 1,
            eOutOfService = 2,
            eInsuranceHold = 3
        }

        /// <summary>
        /// Values are explicit and skip 1, so the code for each action is fixed by its name rather
        /// than its position; VehAction maps each one to its label.
        /// </summary>
        public enum EVehActions
        {
            eNone = 0,
            eOilChange = 2,
            eRepair = 3,
            eTransfer = 4,
            eRegistration = 5,
            eInspection = 6,
            eProblemReport = 7,
            eNewPlates = 8,
            eChangeUnitID = 9,
            eChangeCodeKey = 10,
            eUpdateMileage = 11
        }

        /// <summary>
        /// Types are defined in the order they show up in the database tree.
        /// DO NOT change the currently established order.
        /// </summary>
        public enum EBaseTypes
        {
            eGeneral,
            eCellPhone,
            eRadio,
            eFirearm,
            eVehicle,
            eUniform,
            eBadgeMedia
        }

        /// <summary>
        /// Cast to int and stored in eq_history.Event by AddHistoryEntry. The values come from
        /// declaration order starting at 0, so new events belong at the end.
        /// </summary>
        public enum EEvents
        {
            eDefined,
            eReceived,
            eCheckedOut,
            eCheckedIn,
            eDisposed,
            eDeleted,
            eUpdated,
            eDeprecated,
            eRestored,
            eInventory
        }

        #endregion

        #region Methods ******************************************************

        #region Static

        /// <summary>
        /// Convert a vehicle maintenance type to a string.
        /// </summary>
        /// <param name="inType"></param>
        /// <returns></returns>
        public static string VehMaint(EMaintenanceType inType)
        {
            // Any value outside the two members, such as an out-of-range int cast from a database
            // column, falls through to "<unknown>".
            switch (inType)
            {
                case EMaintenanceType.eRepair:
                    return "Repair";

                case EMaintenanceType.eRefuel:
                    return "Refuel";
            }

            return "<unknown>";
        }

        /// <summary>
        /// Convert an EVehAction to a string.
        /// </summary>
        /// <param name="inAction"></param>
        /// <returns></returns>
        public static string VehAction(EVehActions inAction)
        {
            // eNewPlates displays as "License Plates" rather than echoing its name. Undefined
            // values, including 1, reach "Unknown Action".
            switch (inAction)
            {
                case EVehActions.eNone:
                    return "No Action";

                case EVehActions.eOilChange:
                    return "Oil Change";

                case EVehActions.eRepair:
                    return "Repair";

                case EVehActions.eTransfer:
                    return "Transfer";

                case EVehActions.eRegistration:
                    return "Registration";

                case EVehActions.eInspection:
                    return "Inspection";

                case EVehActions.eProblemReport:
                    return "Problem Report";

                case EVehActions.eNewPlates:
                    return "License Plates";
                case EVehActions.eChangeUnitID:
                    return "Change Unit ID";
                case EVehActions.eChangeCodeKey:
                    return "Change Code Key";
                case EVehActions.eUpdateMileage:
                    return "Update Mileage";
            }

            return "Unknown Action";
        }

        /// <summary>
        /// Convert a vehicle status to a string.
        /// </summary>
        /// <param name="inStatus"></param>
        /// <returns></returns>
        public static string VehStatus(EVehStatus inStatus)
        {
            // A status code read from the database that has no member falls through to "Unknown".
            switch (inStatus)
            {
                case EVehStatus.eNormal:
                    return "Normal";

                case EVehStatus.eRepair:
                    return "Repair";

                case EVehStatus.eOutOfService:
                    return "Out of Service";

                case EVehStatus.eInsuranceHold:
                    return "Insurance Hold";
            }
            return "Unknown";
        }

        /// <summary>
        /// Convert a base record type to a string.
        /// </summary>
        /// <param name="inType"></param>
        /// <returns></returns>
        public static string BaseType(EBaseTypes inType)
        {
            // Cases are listed out of declaration order; the lookup is by value, so their order
            // here does not matter.
            switch (inType)
            {
                case EBaseTypes.eCellPhone:
                    return "Cell Phone";

                case EBaseTypes.eFirearm:
                    return "Firearm";

                case EBaseTypes.eGeneral:
                    return "General";

                case EBaseTypes.eRadio:
                    return "Radio";
                
                case EBaseTypes.eVehicle:
                    return "Vehicle";

                case EBaseTypes.eUniform:
                    return "Uniform";

                case EBaseTypes.eBadgeMedia:
                    return "Badge Media";
            }

            return "Unknown";
        }

        /// <summary>
        /// Convert a base event to a string.
        /// </summary>
        /// <param name="inEvent"></param>
        /// <returns></returns>
        public static string Event(EEvents inEvent)
        {
            // Returns "Unknown" for any int outside 0 through 9 cast to EEvents.
            switch (inEvent)
            {
                case EEvents.eDefined:
                    return "Defined";

                case EEvents.eReceived:
                    return "Received";

                case EEvents.eCheckedOut:
                    return "Checked Out";

                case EEvents.eCheckedIn:
                    return "Checked In";

                case EEvents.eDisposed:
                    return "Disposed";

                case EEvents.eDeleted:
                    return "Deleted";

                case EEvents.eUpdated:
                    return "Updated";

                case EEvents.eDeprecated:
                    return "Deprecated";

                case EEvents.eRestored:
                    return "Restored";

                case EEvents.eInventory:
                    return "Inventory";
            }

            return "Unknown";
        }

        /// <summary>
        /// Add an equipment history entry.
        /// </summary>
        /// <param name="inKey">The equipment type primary key.</param>
        /// <param name="inConnMgr">The connection manager.</param>
        /// <param name="inEvent">The event type.</param>
        /// <param name="inQuantity">The quantity.</param>
        /// <param name="inComments">The comments.</param>
        /// <param name="inOwner">The principle owner of the equipment instance.</param>
        /// <param name="inOwnerKey">The primary key of the principle owner.</param>
        public static void AddHistoryEntry(PrimaryKey inKey, ConnMgr inConnMgr, EEvents inEvent, int inQuantity, string inComments, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
        {
            // The base INSERT ... SET statement writes one row, and the owner switch below appends
            // one more column assignment to it.
            string SQL = "INSERT eq_history SET FK_Users=@FK_Users, FK_Equipment=@FK_Equipment, Event=@Event, Quantity=@Quantity, Comments=@Comments, Date=@Date";

            // Each row gets exactly one owner foreign key, chosen by inOwner. All four branches
            // use the same @Owner name, so a single AddWhereParms call covers them.
            switch (inOwner)
            {
                case PrimaryKey.EOwner.eEmployee:
                    SQL += ", FK_Employees=@Owner";
                    break;

                case PrimaryKey.EOwner.eClient:
                    SQL += ", FK_Clients=@Owner";
                    break;

                case PrimaryKey.EOwner.eContract:
                    SQL += ", FK_Contracts=@Owner";
                    break;

                case PrimaryKey.EOwner.eSite:
                    SQL += ", FK_Sites=@Owner";
                    break;

                default:
                    // Returning here means an unrecognised owner type writes no history at all,
                    // not even the base row. The five-argument overload writes a row with no owner
                    // column.
                    return; // ignore if the owner type is not recognized
            }

            NonQuery Q = new NonQuery(inConnMgr, SQL);

            // The acting user comes from the connection manager's UserKey, so the row records who
            // made the entry, separately from the owner column.
            inConnMgr.UserKey.AddWhereParms(Q, "@FK_Users");
            inOwnerKey.AddWhereParms(Q, "@Owner");
            inKey.AddWhereParms(Q, "@FK_Equipment");

            Q.AddInputParameter("@Comments", inComments);
            Q.AddInputParameter("@Quantity", inQuantity);
            Q.AddInputParameter("@Event", (int)inEvent);
            // The timestamp is the client's local clock at call time, not a database-side value.
            Q.AddInputParameter("@Date", DateTime.Now);
            Q.Run();
            Q.Close();
        }
        /// <summary>
        /// Same INSERT as the owner overload but with no owner column, so the row is tied only to
        /// the user and the equipment.
        /// </summary>
        public static void AddHistoryEntry(PrimaryKey inKey, ConnMgr inConnMgr, EEvents inEvent, int inQuantity, string inComments)
        {
            string SQL = "INSERT eq_history SET FK_Users=@FK_Users, FK_Equipment=@FK_Equipment, Event=@Event, Quantity=@Quantity, Comments=@Comments, Date=@Date";

            NonQuery Q = new NonQuery(inConnMgr, SQL);

            inConnMgr.UserKey.AddWhereParms(Q, "@FK_Users");
            inKey.AddWhereParms(Q, "@FK_Equipment");

            Q.AddInputParameter("@Comments", inComments);
            Q.AddInputParameter("@Quantity", inQuantity);
            Q.AddInputParameter("@Event", (int)inEvent);
            Q.AddInputParameter("@Date", DateTime.Now);
            Q.Run();
            Q.Close();
        }

        /// <summary>
        /// Reports everything currently checked out to one owner, then either shows it on screen or
        /// sends it to the printer, depending on inPreview.
        /// </summary>
        public static void CheckoutReport(ConnMgr inConnMgr, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner, bool inPreview)
        {
            // structure the SQL with incremental joins so the where-clauses come out right
            string SQL = "SELECT eq_checkout.*,equipment.Descr,serialnumbers.SerialNumber FROM eq_checkout " + 
                "INNER JOIN equipment ON eq_checkout.FK_Equipment=equipment.PK_Index " + 
                "LEFT JOIN serialnumbers ON eq_checkout.FK_SerialNumbers=serialnumbers.PK_Index";

            // Each branch compares against @FK_Owner, so the single AddWhereParms call after the
            // switch fits every case. Any other owner type throws before a query runs.
            switch (inOwner)
            {
                case PrimaryKey.EOwner.eEmployee:
                    SQL += " WHERE FK_Employees=@FK_Owner";
                    break;
                case PrimaryKey.EOwner.eClient:
                    SQL += " WHERE FK_Clients=@FK_Owner";
                    break;
                case PrimaryKey.EOwner.eContract:
                    SQL += " WHERE FK_Contracts=@FK_Owner";
                    break;
                case PrimaryKey.EOwner.eSite:
                    SQL += " WHERE FK_Sites=@FK_Owner";
                    break;
                default:
                    throw new Exception("Unsupported owner for equipment report");
            }

            Query Q = new Query(inConnMgr, SQL, "eq_checkout", false);
            inOwnerKey.AddWhereParms(Q, "@FK_Owner");
            DataTable OuterDT = Q.Run();
            Q.Close();

            // The employee detail lookup uses PrimaryKey.WhereClause with the same owner key and
            // produces the data for the EmployeeDetails subreport.
            SQL = "SELECT LastName,FirstName,MiddleName,SSN,EmployeeID FROM employees WHERE " + PrimaryKey.WhereClause;
            Q = new Query(inConnMgr, SQL, "employees", false);
            inOwnerKey.AddWhereParms(Q);
            DataTable InnerDT = Q.Run();
            Q.Close();

            // The checkout rows feed the report body. The employee table is attached to the
            // subreport before either display or printing.
            ReportProxy Rpt = new ReportProxy("HQ.Reports.EQ_Checkout", OuterDT, inConnMgr, true);
            Rpt.Subreports["EmployeeDetails"].SetDataSource(InnerDT);

            if (inPreview)
            {
                Rpt.DisplayReport("Checked-Out Equipment");
            }
            else
            {
                // A null printer ends the method before printing, so only the preview path and a
                // successful print reach Close and Dispose.
                Printer P = Printer.GetPrinter("EquipmentReport", "No printer is selected for the equipment report.");
                if (P == null)
                    return;

                P.SetupReport(Rpt);
                Rpt.PrintToPrinter(1, true, 1, 100);
            }

            Rpt.Close();
            Rpt.Dispose();
        }

        /// <summary>
        /// Display and/or print the report.
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <param name="inEquipmentKey"></param>
        public static void CurrentCheckoutsReport(ConnMgr inConnMgr, PrimaryKey inEquipmentKey)
        {
            // Wraps the single key in a one-element array so the array overload does the work.
            CurrentCheckoutsReport(inConnMgr, new PrimaryKey[] { inEquipmentKey });
        }

        /// <summary>
        /// Display and/or print the report.
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <param name="inEquipmentKeys"></param>
        public static void CurrentCheckoutsReport(ConnMgr inConnMgr, PrimaryKey[] inEquipmentKeys)
        {
            // Every join is a LEFT join, so a checkout row still appears when a referenced
            // equipment, serial, employee, site, contract or client record is absent; those
            // columns are then null.
            string SQL = "SELECT eq_checkout.Quantity, eq_checkout.Date, eq_checkout.Exp," +
                "equipment.Descr AS Descr,employees.FirstName AS FirstName, employees.LastName AS LastName, employees.EmployeeID AS EmployeeID," +
                "serialnumbers.SerialNumber AS SerialNumber, serialnumbers.GM_DeviceID AS GM_DeviceID," +
                "sites.Name AS SiteName, clients.Name AS ClientName, contracts.Name AS ContractName " +
                "FROM eq_checkout " +
                "LEFT JOIN equipment ON eq_checkout.FK_Equipment=equipment.PK_Index " +
                "LEFT JOIN serialnumbers ON eq_checkout.FK_SerialNumbers=serialnumbers.PK_Index " +
                "LEFT JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index " +
                "LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index " +
                "LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index " +
                "LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index " +
                "WHERE ";

            // Builds one equality test per key, joined by OR, each with a numbered parameter. For
            // three keys the clause reads FK_Equipment=@FK_Equipment0 OR
            // FK_Equipment=@FK_Equipment1 OR FK_Equipment=@FK_Equipment2.
            for (int i = 0; i < inEquipmentKeys.Length; i++)
            {
                if (i > 0)
                    SQL += " OR ";

                SQL += "eq_checkout.FK_Equipment=@FK_Equipment" + i;
            }

            // Rows are grouped by employee last name first, then ordered by site, contract and
            // client name.
            SQL += " ORDER BY employees.LastName, SiteName, ContractName, ClientName";

            Query Q = new Query(inConnMgr, SQL, "eq_checkout", false);

            // fill in the parameters required by the query
            int NextParam = 0;
            // NextParam counts in the same order as the loop above, so each key binds to the
            // placeholder built for its index.
            foreach (PrimaryKey K in inEquipmentKeys)
                K.AddWhereParms(Q, "@FK_Equipment" + NextParam++);

            DataTable DT = Q.Run();
            Q.Close();

            HQ.Reports.ReportProxy Rpt = new HQ.Reports.ReportProxy("HQ.Reports.CurrentCheckouts", DT, inConnMgr, true);
            Rpt.DisplayReport("Equipment - Current Checkouts");
        }

        /// <summary>
        /// Display and/or print the report.
        /// </summary>
        /// <param name="inConnMgr">The database connection.</param>
        public static void CurrentCheckoutsReport(ConnMgr inConnMgr)
        {
            // The dialog's Selection is passed to the array overload; cancelling skips the report.
            SelectEquipment Dlog = new SelectEquipment(inConnMgr);
            if (Dlog.ShowDialog() == DialogResult.Cancel)
                return;

            CurrentCheckoutsReport(inConnMgr, Dlog.Selection);
        }

        /// <summary>
        /// Display the report.
        /// </summary>
        /// <param name="inConnMgr"></param>
        public static void HistoryReport(ConnMgr inConnMgr)
        {
            // Shows the equipment picker only; no query or report follows in this method.
            SelectEquipment Dlog = new SelectEquipment(inConnMgr);
            Dlog.ShowDialog();
        }

        /// <summary>
        /// Display and/or print the report.
        /// </summary>
        /// <param name="inConnMgr">The database connection.</param>
        public static void ReorderReport(ConnMgr inConnMgr)
        {
            // Yes limits the report to items at or under their reorder level, No includes every
            // active reorderable item, and Cancel stops.
            System.Windows.Forms.DialogResult Result = MessageBox.Show("Would you like to include only those items that are at or below the re-order threshold?",
                "Re-Order Report", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (Result == DialogResult.Cancel)
                return;

            // select the divisions to include
            SelectDivision Dlog = new SelectDivision(inConnMgr, PrimaryKey.EOwner.eUser, null, false);
            if (Dlog.ShowDialog() == DialogResult.Cancel)
                return;

            // One report is queried and displayed per selected division, so picking three
            // divisions opens three report windows.
            foreach (PrimaryKey K in Dlog.SelectedDivisions)
            {
                // Deprecated=0 and ReorderQty>0 restrict the list to active items that have a
                // reorder quantity set.
                string SQL = "SELECT Descr, Quantity, Available, ReorderLevel, ReorderQty " +
                    "FROM equipment WHERE Deprecated=0 AND ReorderQty>0 AND FK_Divisions=@FK_Divisions";

                if (Result == DialogResult.Yes)
                    SQL += " AND Available<=ReorderLevel";

                SQL += " ORDER BY Descr ";

                Query Q = new Query(inConnMgr, SQL, "equipment", false);
                // The division key is bound directly with AddInputParameter rather than through
                // AddWhereParms.
                Q.AddInputParameter("@FK_Divisions", K);
                DataTable DT = Q.Run();
                Q.Close();

                HQ.Reports.ReportProxy Rpt = new HQ.Reports.ReportProxy("HQ.Reports.ReorderReport", DT, inConnMgr, true);
                Rpt.DisplayReport("Equipment - Reorder Report");
            }
        }

        /// <summary>
        /// Lists active tagged items (PrintTag&gt;0) with their quantities, producing one report
        /// per selected division.
        /// </summary>
        public static void InventoryReport(ConnMgr inConnMgr)
        {
            // select the divisions to include
            SelectDivision Dlog = new SelectDivision(inConnMgr, PrimaryKey.EOwner.eUser, null, false);
            if (Dlog.ShowDialog() == DialogResult.Cancel)
                return;

            foreach (PrimaryKey K in Dlog.SelectedDivisions)
            {
                string SQL = "SELECT Descr, Quantity FROM equipment WHERE Deprecated=0 AND PrintTag>0 AND FK_Divisions=@FK_Divisions ORDER BY Descr ";
                Query Q = new Query(inConnMgr, SQL, "equipment", false);
                Q.AddInputParameter("@FK_Divisions", K);
                DataTable DT = Q.Run();
                Q.Close();

                HQ.Reports.ReportProxy Rpt = new HQ.Reports.ReportProxy("HQ.Reports.InventoryReport", DT, inConnMgr, true);
                Rpt.DisplayReport("Equipment - Inventory Report");
            }
        }

        /// <summary>
        /// Builds a table with the same schema and inCopies consecutive rows per source row,
        /// copying only PK_Index and Descr. For rows A and B with three copies, the result has six
        /// rows: A, A, A, B, B, B. Other columns are left unset.
        /// </summary>
        protected static DataTable CreateDuplicates(DataTable inDT, int inCopies)
        {
            DataTable OutDT = inDT.Clone();
            foreach (DataRow DR in inDT.Rows)
            {
                for (int i = 0; i < inCopies; i++)
                {
                    DataRow OutDR = OutDT.NewRow();
                    OutDR["PK_Index"] = DR["PK_Index"];
                    OutDR["Descr"] = DR["Descr"];
                    OutDT.Rows.Add(OutDR);
                }
            }

            return OutDT;
        }

        /// <summary>
        /// Print an equipment tag.
        /// </summary>
        /// <param name="inConnMgr"></param>
        /// <param name="inTagStyle"></param>
        /// <param name="inKeys"></param>
        /// <param name="inCopies"></param>
        public static void TagsReport(ConnMgr inConnMgr, int inTagStyle, ArrayList inKeys, int inCopies)
        {
            // get the data
            string SQL = "SELECT PK_Index, Descr FROM equipment";
            // Tag style 0 selects every active item with any positive PrintTag. Any other style
            // selects items whose PrintTag equals it, so style 2 matches PrintTag=2 only. Both
            // branches bind the same @PrintTag parameter.
            if (inTagStyle == 0)
                SQL += " WHERE (Deprecated=0 AND PrintTag>@PrintTag)";
            else
                SQL += " WHERE (Deprecated=0 AND PrintTag=@PrintTag)"; // to support uniform moving from and forward

            int NextParam = 0;
            // With no keys, the query covers every item matching the tag filter. With keys, it
            // ANDs an OR group; for example, two keys give AND (PK_Index=@PK_Index0 OR
            // PK_Index=@PK_Index1).
            if (inKeys != null && inKeys.Count > 0)
            {
                SQL += " AND (";
                for (NextParam = 0; NextParam < inKeys.Count; NextParam++)
                {
                    if (NextParam > 0)
                        SQL += " OR ";

                    SQL += "PK_Index=@PK_Index" + NextParam;                
                }

                SQL += ")";
            }

            SQL += " ORDER BY Descr";

            Query Q = new Query(inConnMgr, SQL, "equipment", false);
            Q.AddInputParameter("@PrintTag", inTagStyle);

            if (inKeys != null && inKeys.Count > 0)
            {
                // Reset so binding restarts at @PK_Index0, matching the names the loop above
                // produced.
                NextParam = 0;
                foreach (PrimaryKey K in inKeys)
                    K.AddWhereParms(Q, "@PK_Index" + NextParam++);
            }

            DataTable DT = Q.Run();
            Q.Close();

            // A single copy needs no expansion, so the queried table is used as is.
            if (inCopies > 1)
                DT = CreateDuplicates(DT, inCopies);

            HQ.Reports.ReportProxy Rpt = new HQ.Reports.ReportProxy("Reports.EquipmentTags", DT, inConnMgr, true);

            // Tags go straight to the printer with no preview. If no printer is selected, the
            // method returns before printing.
            Printer P = Printer.GetPrinter("TagsReport", "No printer is selected for the equipment tags report.");
            if (P == null)
                return;

            P.SetupReport(Rpt);
            Rpt.PrintToPrinter(1, true, 1, 100);
            Rpt.Close();
            Rpt.Dispose();
        }

        /// <summary>
        /// Lists every vehicle whose serial number is not disposed, with VIN, equipment type,
        /// weekly rate and current holder, ordered by UnitID.
        /// </summary>
        public static void PrintMasterVehicleList(ConnMgr inConnMgr)
        {
            string SQL = "SELECT eq_vehicles.*, serialnumbers.SerialNumber AS VIN, equipment.Descr AS EqType," +
                "eq_checkout.FK_Clients, eq_checkout.FK_Sites, eq_checkout.FK_Contracts, eq_checkout.FK_Employees," +
                "eq_checkout.WeeklyRate, eq_checkout.InvDescr," +
                "clients.Name AS ClientName, contracts.Name AS ContractName, sites.Name AS SiteName, employees.LastName, employees.FirstName " +
                "FROM eq_vehicles " +
                "INNER JOIN serialnumbers on eq_vehicles.FK_SerialNumbers=serialnumbers.PK_Index " +
                "INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index " +
                "LEFT JOIN eq_checkout ON eq_checkout.FK_SerialNumbers=eq_vehicles.FK_SerialNumbers " +
                "LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index " +
                "LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index " +
                "LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index " +
                "LEFT JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index " +
                "WHERE serialnumbers.Disposed=@Disposed ORDER BY UnitID";

            // @Disposed is bound as false, so only rows whose serial number is not disposed come
            // back.
            Query Q = new Query(inConnMgr, SQL, "eq_vehicles", false);
            Q.AddInputParameter("@Disposed", false);
            DataTable DT = Q.Run();
            Q.Close();

            // Location and StatusDescr are computed in memory because they depend on which holder
            // column is set and on the VehStatus text.
            DT.Columns.Add("Location");
            DT.Columns.Add("StatusDescr");

            foreach (DataRow DR in DT.Rows)
            {
                // Status is read as an int code and converted through VehStatus, so unmatched
                // codes show "Unknown".
                string Status = VehStatus((EVehStatus)(int)DR["Status"]);
                string Location = "";
                // Precedence is client, then contract, then site, then employee, so a row with
                // both FK_Clients and FK_Sites set shows the client name. An employee appears as
                // "LastName, FirstName", and a row with no holder gets "<unassigned>".
                if (!DR.IsNull("FK_Clients"))
                    Location = DR["ClientName"] as string;
                else if (!DR.IsNull("FK_Contracts"))
                    Location = DR["ContractName"] as string;
                else if (!DR.IsNull("FK_Sites"))
                    Location = DR["SiteName"] as string;
                else if (!DR.IsNull("FK_Employees"))
                    Location = (DR["LastName"] as string) + ", " + (DR["FirstName"] as string);
                else
                    Location = "<unassigned>";

                DR["StatusDescr"] = Status;
                DR["Location"] = Location;
            }
            

            HQ.Reports.ReportProxy Rpt = new HQ.Reports.ReportProxy("Reports.VehicleList", DT, inConnMgr, true);
            Rpt.DisplayReport("Master Vehicle List");
        }

        public static void PrintVehicleMaintenanceReport(ConnMgr inConnMgr)
        {
            // Defaults to the month ending today. Date1 and Date2 become an inclusive range on
            // ActionDate.
            GetTwoDates Dlog = new GetTwoDates("Select the date range for the maintenance report:", "Start Date", DateTime.Today.AddMonths(-1), "End Date", DateTime.Today, "");
            if (Dlog.ShowDialog() == DialogResult.Cancel)
                return;

            string SQL = "SELECT eq_vehMaint.*, serialnumbers.SerialNumber AS VIN, eq_vehicles.License, equipment.Descr AS EqType," +
                "clients.Name AS ClientName, contracts.Name AS ContractName, sites.Name AS SiteName, employees.LastName, employees.FirstName," +
                "employees.LastName, employees.FirstName " +
                "FROM eq_vehMaint " +
                "INNER JOIN eq_vehicles ON eq_vehmaint.FK_EqVehicles=eq_vehicles.PK_Index " +
                "INNER JOIN serialnumbers ON eq_vehicles.FK_SerialNumbers=serialnumbers.PK_Index " +
                "INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index " +
                "LEFT JOIN clients ON eq_vehmaint.FK_Clients=clients.PK_Index " +
                "LEFT JOIN contracts ON eq_vehmaint.FK_Contracts=contracts.PK_Index " +
                "LEFT JOIN sites ON eq_vehmaint.FK_Sites=sites.PK_Index " +
                "LEFT JOIN employees ON eq_vehmaint.FK_Employees=employees.PK_Index " +
                "WHERE serialnumbers.Disposed=@Disposed AND eq_vehmaint.MaintType=@MaintType   " + // MaintType 0 = Repair
                "AND eq_vehMaint.ActionDate>=@StartDate AND eq_vehMaint.ActionDate<=@EndDate";

            Query Q = new Query(inConnMgr, SQL, "eq_vehicles", false);
            Q.AddInputParameter("@Disposed", false);
            // Binds eRepair (0), which excludes refuel entries; the inline SQL comment relies on
            // this value.
            Q.AddInputParameter("@MaintType", (int)EMaintenanceType.eRepair);
            Q.AddInputParameter("@StartDate", Dlog.Date1);
            Q.AddInputParameter("@EndDate", Dlog.Date2);
            DataTable DT = Q.Run();
            Q.Close();

            // Location here comes from the maintenance record's own holder columns, not from the
            // vehicle's current checkout.
            DT.Columns.Add("Location");

            foreach (DataRow DR in DT.Rows)
            {
                string Location = "";
                if (!DR.IsNull("FK_Clients"))
                    Location = DR["ClientName"] as string;
                else if (!DR.IsNull("FK_Contracts"))
                    Location = DR["ContractName"] as string;
                else if (!DR.IsNull("FK_Sites"))
                    Location = DR["SiteName"] as string;
                else if (!DR.IsNull("FK_Employees"))
                    Location = (DR["LastName"] as string) + ", " + (DR["FirstName"] as string);
                else
                    Location = "<unassigned>";

                DR["Location"] = Location;
            }


            HQ.Reports.ReportProxy Rpt = new HQ.Reports.ReportProxy("Reports.EqVehMaint", DT, inConnMgr, true);
            Rpt.DisplayReport("Vehicle Maintenance Report");
        }

        /// <summary>
        /// Shared source for the preventive maintenance subreports: non-disposed vehicles with
        /// their current holder, plus derived Location and StatusDescr, sorted by UnitID.
        /// </summary>
        protected static DataTable GetVehicleData(ConnMgr inConnMgr)
        {
            string SQL = "SELECT eq_vehicles.*, serialnumbers.SerialNumber AS VIN, equipment.Descr AS EqType," +
                "eq_checkout.FK_Clients, eq_checkout.FK_Sites, eq_checkout.FK_Contracts, eq_checkout.FK_Employees," +
                "clients.Name AS ClientName, contracts.Name AS ContractName, sites.Name AS SiteName, employees.LastName, employees.FirstName " +
                "FROM eq_vehicles " +
                "INNER JOIN serialnumbers on eq_vehicles.FK_SerialNumbers=serialnumbers.PK_Index " +
                "INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index " +
                "LEFT JOIN eq_checkout ON eq_checkout.FK_SerialNumbers=eq_vehicles.FK_SerialNumbers " +
                "LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index " +
                "LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index " +
                "LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index " +
                "LEFT JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index " +
                "WHERE serialnumbers.Disposed=@Disposed AND eq_vehicles.Status<>@Status ORDER BY UnitID";

            Query Q = new Query(inConnMgr, SQL, "eq_vehicles", false);
            Q.AddInputParameter("@Disposed", false);
            // Vehicles marked out of service are excluded at the query level.
            Q.AddInputParameter("@Status", (int)EVehStatus.eOutOfService);
            DataTable DT = Q.Run();
            Q.Close();

            DT.Columns.Add("Location");
            DT.Columns.Add("StatusDescr");

            foreach (DataRow DR in DT.Rows)
            {
                string Status = VehStatus((EVehStatus)(int)DR["Status"]);
                string Location = "";
                if (!DR.IsNull("FK_Clients"))
                    Location = DR["ClientName"] as string;
                else if (!DR.IsNull("FK_Contracts"))
                    Location = DR["ContractName"] as string;
                else if (!DR.IsNull("FK_Sites"))
                    Location = DR["SiteName"] as string;
                else if (!DR.IsNull("FK_Employees"))
                    Location = (DR["LastName"] as string) + ", " + (DR["FirstName"] as string);
                else
                    Location = "<unassigned>";

                DR["StatusDescr"] = Status;
                DR["Location"] = Location;
            }

            return DT;
        }

        /// <summary>
        /// Builds one report with five subreports. Four are filtered copies of the same vehicle
        /// table, and the fifth comes from a separate problem-report query.
        /// </summary>
        public static void PrintVehiclePMReport(ConnMgr inConnMgr)
        {
            // create an empty table with the fields used in the logic at the top of the report
            DataTable DTOptions = new DataTable("eq_vehpm");
            // The single all-true row feeds the report's show_* fields, so every section is
            // enabled.
            DTOptions.Columns.Add("show_oilchanges", Type.GetType("System.Boolean"));
            DTOptions.Columns.Add("show_inspections", Type.GetType("System.Boolean"));
            DTOptions.Columns.Add("show_registrations", Type.GetType("System.Boolean"));
            DTOptions.Columns.Add("show_outofservice", Type.GetType("System.Boolean"));
            DTOptions.Columns.Add("show_problemreports", Type.GetType("System.Boolean"));
            object[] Row = new object[] { true, true, true, true, true };
            DTOptions.Rows.Add(Row);

            ReportProxy Rpt = new ReportProxy("Reports.EqVehPMReport", DTOptions, inConnMgr, true);

            DataTable DT;
            // GetVehicleData runs once, and each section filters its own Copy, so removals in one
            // section do not affect the next.
            DataTable Unfiltered = GetVehicleData(inConnMgr);
            // Rows are collected first and removed after each loop, because removing from
            // DataTable.Rows while enumerating it would make the foreach throw.
            ArrayList RowsToDelete = new ArrayList(Unfiltered.Rows.Count);

            // oil change report
            DT = Unfiltered.Copy();
            // Clear resets the list between sections; otherwise rows from the previous copy would
            // be removed from the wrong table.
            RowsToDelete.Clear();
            foreach (DataRow DR in DT.Rows)
            {
                // Vehicles missing odometer, last oil mileage or last oil date are never removed,
                // so they always stay in this section.
                if (!DR.IsNull("Odometer") && !DR.IsNull("LastOilOdo") && !DR.IsNull("LastOilDate"))
                {
                    int Odometer = (int)DR["Odometer"];
                    int LastOilOdo = (int)DR["LastOilOdo"];
                    DateTime LastOilDate = (DateTime)DR["LastOilDate"];
                    // A vehicle is dropped as not due only when it has gone 3000 miles or less and
                    // its last change is within three months. For example, odometer 52000, last
                    // oil at 50000 and a change two months ago is dropped, while 53500 miles or a
                    // change four months ago keeps it listed.
                    if (Odometer - LastOilOdo <= 3000 && LastOilDate.AddMonths(3) >= DateTime.Today)
                        RowsToDelete.Add(DR);
                }
            }

            foreach (DataRow DR in RowsToDelete)
                DT.Rows.Remove(DR);

            Rpt.Subreports["OilChangeReport"].SetDataSource(DT);

            // inspections report
            DT = Unfiltered.Copy();
            RowsToDelete.Clear();
            foreach (DataRow DR in DT.Rows)
            {
                if (!DR.IsNull("Inspection"))
                {
                    DateTime InspectionDate = (DateTime)DR["Inspection"];
                    // Keeps vehicles whose inspection date is at most one month from today or
                    // already past; a date two months out is removed. Vehicles with no inspection
                    // date stay.
                    if (DateTime.Today.AddMonths(1) < InspectionDate)
                        RowsToDelete.Add(DR);
                }
            }

            foreach (DataRow DR in RowsToDelete)
                DT.Rows.Remove(DR);

            Rpt.Subreports["InspectionsReport"].SetDataSource(DT);

            // registrations and plates report
            DT = Unfiltered.Copy();
            RowsToDelete.Clear();
            foreach (DataRow DR in DT.Rows)
            {
                // registration
                if (!DR.IsNull("Registration"))
                {
                    DateTime RegistrationDate = (DateTime)DR["Registration"];
                    // Same rule with a two-month window for registration: a date ten weeks away is
                    // removed, and one six weeks away stays.
                    if (DateTime.Today.AddMonths(2) < RegistrationDate)
                        RowsToDelete.Add(DR);
                }
            }

            foreach (DataRow DR in RowsToDelete)
                DT.Rows.Remove(DR);

            Rpt.Subreports["RegistrationsReport"].SetDataSource(DT);

            // out of service report
            DT = Unfiltered.Copy();
            RowsToDelete.Clear();
            foreach (DataRow DR in DT.Rows)
            {
                if (!DR.IsNull("Status"))
                {
                    // Removes any row whose status is not out of service, and also any
                    // out-of-service row with no client, contract, site or employee. That leaves
                    // only out-of-service vehicles that are still assigned.
                    if ((int)DR["Status"] != (int)EVehStatus.eOutOfService ||
                        (DR.IsNull("FK_Clients") && DR.IsNull("FK_Contracts") && DR.IsNull("FK_Sites") && DR.IsNull("FK_Employees")))
                        RowsToDelete.Add(DR);
                }
            }

            foreach (DataRow DR in RowsToDelete)
                DT.Rows.Remove(DR);

            Rpt.Subreports["ServiceReport"].SetDataSource(DT);

            // problem report
            string SQL = "SELECT eq_vehreport.*, eq_vehicles.*, serialnumbers.SerialNumber AS VIN," +
                "equipment.Descr AS EqType, eq_checkout.*, employees.LastName, employees.FirstName," +
                "clients.Name AS ClientName, contracts.Name AS ContractName, sites.Name AS SiteName, employees.LastName, employees.FirstName " +
                "FROM eq_vehreport " +
                "INNER JOIN eq_vehmaint ON eq_vehreport.FK_VehMaint=eq_vehmaint.PK_Index " +
                "INNER JOIN eq_vehicles ON eq_vehmaint.FK_EqVehicles=eq_vehicles.PK_Index " +
                "INNER JOIN serialnumbers ON eq_vehicles.FK_SerialNumbers=serialnumbers.PK_Index " +
                "INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index " +
                "LEFT JOIN eq_checkout ON eq_checkout.FK_SerialNumbers=eq_vehicles.FK_SerialNumbers " +
                "LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index " +
                "LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index " +
                "LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index " +
                "LEFT JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index " +
                "WHERE eq_vehreport.FixedBY IS NULL AND eq_vehicles.Status<>@Status";

            // Selects problem reports with no FixedBY value for vehicles not out of service.
            // Holder data comes through the vehicle's checkout rather than through the maintenance
            // record.
            Query Q = new Query(inConnMgr, SQL, "eq_vehreport", false);
            Q.AddInputParameter("@Status", (int)EVehStatus.eOutOfService);
            DT = Q.Run();
            Q.Close();

            DT.Columns.Add("Location");
            DT.Columns.Add("StatusDescr");

            foreach (DataRow DR in DT.Rows)
            {
                string Status = "";

                // This switch maps only three status codes; any other code, such as
                // eInsuranceHold, leaves StatusDescr as the empty string.
                switch ((int)DR["Status"])
                {
                    case (int)EVehStatus.eNormal:
                        Status = "Normal";
                        break;
                    case (int)EVehStatus.eRepair:
                        Status = "Repair";
                        break;
                    case (int)EVehStatus.eOutOfService:
                        Status = "Out of service";
                        break;
                }

                string Location = "";
                if (!DR.IsNull("FK_Clients"))
                    Location = DR["ClientName"] as string;
                else if (!DR.IsNull("FK_Contracts"))
                    Location = DR["ContractName"] as string;
                else if (!DR.IsNull("FK_Sites"))
                    Location = DR["SiteName"] as string;
                else if (!DR.IsNull("FK_Employees"))
                    Location = (DR["LastName"] as string) + ", " + (DR["FirstName"] as string);
                else
                    Location = "<unassigned>";

                DR["StatusDescr"] = Status;
                DR["Location"] = Location;
            }

            Rpt.Subreports["ProblemReport"].SetDataSource(DT);

            // All five subreports have their data by this point, and the combined report is shown
            // once.
            Rpt.DisplayReport("Vehicle Preventative Maintenance Report");
        }

        #endregion

        /// <summary>
        /// Exports refuel entries from the last year to FuelData.txt on the user's desktop as
        /// tab-separated text, one line per entry, ordered by vehicle, date and odometer.
        /// </summary>
        public static void FuelUsageReport(ConnMgr inConnMgr)
        {
            string SQL = "SELECT ActionDate, Odometer, Amount, FK_Sites, eq_vehmaint.FK_Contracts, FK_EqVehicles," +
                "sites.Name AS Site, contracts.Name AS Contract FROM eq_vehmaint " +
                "LEFT JOIN sites ON eq_vehmaint.FK_Sites=sites.PK_Index " +
                "LEFT JOIN contracts ON eq_vehmaint.FK_Contracts=contracts.PK_Index " +
                "WHERE MaintType=@MaintType AND (ActionDate>=@Start AND ActionDate<=@End) ORDER BY FK_EqVehicles,ActionDate,Odometer";

            Query Q = new Query(inConnMgr, SQL, "eq_vehmaint", false);
            Q.AddInputParameter("@MaintType", (int)EMaintenanceType.eRefuel);
            Q.AddInputParameter("@Start", DateTime.Today.AddYears(-1));
            Q.AddInputParameter("@End", DateTime.Today);

            DataTable MaintDT = Q.Run();
            Q.Close();

            // The single-path StreamWriter constructor overwrites any existing FuelData.txt rather
            // than appending to it.
            System.IO.StreamWriter SW = new System.IO.StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\FuelData.txt");
            // The header names five columns, and each data line writes the same five fields, each
            // followed by a tab, so every line ends with a tab before the line break.
            SW.Write("Vehicle"); SW.Write('\t'); SW.Write("Location"); SW.Write('\t'); SW.Write("Date"); SW.Write('\t'); 
            SW.Write("Odometer"); SW.Write('\t'); SW.Write("Amount"); SW.Write('\t'); SW.WriteLine();

            foreach (DataRow DR in MaintDT.Rows)
            {
                    SW.Write(DR["FK_EqVehicles"]); SW.Write('\t');
                    
                // Location favours the site name over the contract name. With neither set, the
                // field is left empty but its tab is still written, so columns stay aligned.
                if (!DR.IsNull("FK_Sites"))
                    SW.Write(DR["Site"]);
                else if (!DR.IsNull("FK_Contracts"))
                    SW.Write(DR["Contract"]);

                SW.Write('\t');
                SW.Write(DR["ActionDate"]); SW.Write('\t'); SW.Write(DR["Odometer"]); SW.Write('\t'); SW.Write(DR["Amount"]); SW.Write('\t'); SW.WriteLine();
            }

            SW.Close();
        }

        /// <summary>
        /// Lists non-disposed phones with their holder, optionally limited to one owner; the
        /// default arguments give the unfiltered list.
        /// </summary>
        public static void MasterPhoneList(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner = PrimaryKey.EOwner.eUnknown, PrimaryKey inOwnerKey = null)
        {
            string WhereClause = "";
            // Only contract, site and employee owners add a filter. A contract matches phones
            // checked out to it directly or to any site whose FK_Contracts points at it. Other
            // owner types, including the default eUnknown, leave WhereClause empty.
            switch (inOwner)
            {
                case PrimaryKey.EOwner.eContract:
                    WhereClause = " AND (contracts.PK_Index=@OwnerKey OR sites.FK_Contracts=@OwnerKey)";
                    break;

                case PrimaryKey.EOwner.eSite:
                    WhereClause = " AND sites.PK_Index=@OwnerKey";
                    break;

                case PrimaryKey.EOwner.eEmployee:
                    WhereClause = " AND employees.PK_Index=@OwnerKey";
                    break;
            }

            string SQL = "SELECT PrivateID, PhoneNumber, SIM, SerialNumber, GM_DeviceID, ContractTerm,eq_checkout.Date, equipment.Descr, sites.PIN AS SitePIN," +
                "employees.FirstName, employees.LastName,sites.Name AS SiteName, contracts.Name AS ContractName, clients.Name AS ClientName " +
                "FROM eq_phones LEFT JOIN serialnumbers ON eq_phones.FK_SerialNumbers=serialnumbers.PK_Index " +
                "LEFT JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index " +
                "LEFT JOIN eq_checkout ON eq_checkout.FK_SerialNumbers=serialnumbers.PK_Index " +
                "LEFT JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index " +
                "LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index " +
                "LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index " +
                "LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index " +
                "WHERE Disposed=@Disposed" + WhereClause  + " ORDER BY eq_phones.PhoneNumber, equipment.Descr";

            Query Q = new Query(inConnMgr, SQL, "eq_phones", false);
            Q.AddInputParameter("@Disposed", false);
            // @OwnerKey is bound only when a filter was added, so the unfiltered call never needs
            // a key.
            if (WhereClause.Length > 0)
                Q.AddInputParameter("@OwnerKey", inOwnerKey);

            DataTable DT = Q.Run();
            Q.Close();

            foreach (DataRow DR in DT.Rows)
            {
                if (!DR.IsNull("PhoneNumber"))
                    DR["PhoneNumber"] = PhoneNumFilter.Format(DR["PhoneNumber"] as string, null, false);

                // Rows tied to a site with no PIN get an empty string instead of DBNull, while
                // rows with no site keep DBNull.
                if (DR.IsNull("SitePIN") && !DR.IsNull("SiteName"))
                    DR["SitePIN"] = "";
            }

            ReportProxy Rpt = new ReportProxy("HQ.Reports.EQPhones", DT, inConnMgr, true);
            // Of the reports in this class, only this one turns UseHeader on.
            Rpt.UseHeader = true;
            Rpt.DisplayReport("Master Phone List");
        }

        /// <summary>
        /// Sums Cost times Quantity over everything currently checked out to one employee. Items
        /// with a null Cost are skipped by the query, and an empty result returns 0.
        /// </summary>
        public static decimal ComputeEquipmentCosts(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
        {
            string SQL = "SELECT equipment.Cost, eq_checkout.Quantity FROM eq_checkout INNER JOIN equipment ON eq_checkout.FK_Equipment=equipment.PK_Index " +
                "WHERE eq_checkout.FK_Employees=@FK_Employees AND equipment.Cost IS NOT NULL";

            Query Q = new Query(inConnMgr, SQL, "eq_checkout", false);
            Q.AddInputParameter("@FK_Employees", inEmployeeKey);
            DataTable DT = Q.Run();
            Q.Close();

            decimal Sum = 0;
            foreach (DataRow DR in DT.Rows)
            {
                int Quantity = (int)DR["Quantity"];
                // Cost comes back boxed as a float, so it is unboxed as float first and then
                // converted to decimal. For example, Cost 12.5 with Quantity 4 adds 50 to the sum.
                decimal Cost = (decimal)(float)DR["Cost"];
                Sum += Quantity * Cost;
            }

            return Sum;
        }

        #endregion

        #region Types ********************************************************

        /// <summary>
        /// Groups a site, contract and vehicle key in one object; any property not assigned stays
        /// null.
        /// </summary>
        internal class STopData
        {
            public PrimaryKey SiteKey { get; set; }
            public PrimaryKey ContractKey { get; set; }
            public PrimaryKey VehicleKey { get; set; }
        }

        #endregion
    }
}
