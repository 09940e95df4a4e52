/*
 * A modal form that records one maintenance visit for a vehicle. Construction loads the divisions
 * the current user may see, the vehicles of the chosen division, the built-in actions and the
 * repair types from eq_repairtypes. Selecting a vehicle loads its unfixed problem reports, and
 * those reports plus the action entries fill lv_Actions, narrowed by the search box. Checking an
 * action opens dialogs that fill in its details on the entry object. Save validates the form,
 * inserts one eq_vehmaint row and then applies every checked action against that row. The mLoading
 * flag is shared by these steps and keeps event handlers quiet while lists are being built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	public class VehicleEntry : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		/// <summary>
		/// True from construction until the Load event. FilterRepairActions also sets it for the
		/// length of each rebuild, so that ItemChecked events raised while items are added back do
		/// not open dialogs, and cb_Division_SelectedIndexChanged ignores the selection made by
		/// LoadDivisions.
		/// </summary>
		private bool mLoading;
		/// <summary>
		/// Open problem reports for the selected vehicle. It stays null until LoadProblemReports
		/// first runs on a vehicle selection change, and FilterRepairActions treats null as empty.
		/// </summary>
		private List<ProblemReport> mProblemReports;
		/// <summary>
		/// The built-in actions first, then the repair types from the database, then any types
		/// added with b_New_Click. The same item objects are re-added on every filter pass, so the
		/// details and checked state entered on them stay with them.
		/// </summary>
		private List<RepairEntry> mRepairEntries;
		private System.Windows.Forms.ColumnHeader ch_UnitID;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ColumnHeader ch_Location;
		private System.Windows.Forms.ColumnHeader ch_License;
		private System.Windows.Forms.ColumnHeader ch_VIN;
		private System.Windows.Forms.ListView lv_Vehicles;
		private System.Windows.Forms.TextBox t_Odometer;
		private System.Windows.Forms.DateTimePicker dt_ActionDate;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_New;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.TextBox t_Invoice;
		private System.Windows.Forms.TextBox t_Amount;
		private System.Windows.Forms.TextBox t_Comments;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.ColumnHeader ch_Type;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox t_Summary;
		private System.Windows.Forms.TextBox t_Vendor;
		private System.Windows.Forms.CheckBox c_ReturnToDuty;
		private System.Windows.Forms.ColumnHeader ch_Odometer;
		private System.Windows.Forms.CheckBox c_ShowAll;
		private System.Windows.Forms.ComboBox cb_Division;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox t_Search;
		private System.Windows.Forms.Button b_Search;
		private System.Windows.Forms.ListView lv_Actions;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The order matters here: mConnMgr must be set before the loads that query with it, and
		/// mLoading must be true before LoadDivisions sets the combo selection. LoadDefActions
		/// creates mRepairEntries, which LoadRepairTypes then appends to.
		/// </summary>
		public VehicleEntry(ConnMgr inConnMgr)
		{
			InitializeComponent();

			new StringSorter(lv_Vehicles, 0, true);
			new DigitFilter(t_Odometer, 7);

			// Text typed into t_Search reaches the two-argument FilterRepairActions through the
			// DoSearch event.
			HQ.DevSupport.SearchManager sm = new HQ.DevSupport.SearchManager(t_Search, 1);
			sm.DoSearch += new HQ.DevSupport.SearchManager.SearchManagerDelegate(FilterRepairActions);

			this.mConnMgr = inConnMgr;

			// Stays disabled until a vehicle whose status is not eNormal is selected. b_Save_Click
			// only acts on this box while it is enabled.
			c_ReturnToDuty.Enabled = false;

			mLoading = true;
			LoadDivisions(null);
			LoadVehicles(null);

			LoadDefActions();
			LoadRepairTypes();
		}

		/// <summary>
		/// Same setup as the other constructor, but it preselects the given division and vehicle. A
		/// null for either falls back to the behaviour of LoadDivisions and LoadVehicles.
		/// </summary>
		public VehicleEntry(ConnMgr inConnMgr, PrimaryKey inDefVehicle, PrimaryKey inDefDiv)
		{
			InitializeComponent();

			new StringSorter(lv_Vehicles, 0, true);
			new DigitFilter(t_Odometer, 7);

			HQ.DevSupport.SearchManager sm = new HQ.DevSupport.SearchManager(t_Search, 1);
			sm.DoSearch += new HQ.DevSupport.SearchManager.SearchManagerDelegate(FilterRepairActions);

			this.mConnMgr = inConnMgr;

			c_ReturnToDuty.Enabled = false;

			mLoading = true;
			LoadDivisions(inDefDiv);
			LoadVehicles(inDefVehicle);

			LoadDefActions();
			LoadRepairTypes();
		}

		/// <summary>
		/// Fills cb_Division with the active divisions the user may access, ordered by name. It
		/// selects inDefDiv, or the connection's current division when inDefDiv is null, or the
		/// first row when neither matches. A null or empty access list returns early and leaves the
		/// combo empty, so LoadVehicles then returns at once.
		/// </summary>
		private void LoadDivisions(PrimaryKey inDefDiv)
		{
			List<PrimaryKey> divList = mConnMgr.GetAllDivisionsForCurrentUser();
			if ((divList == null) || (divList.Count == 0)) return;

			// The PK_Index filter is built from the user's key list by PrimaryKey.BuildList. Only
			// the Active flag is passed as a parameter.
			string cmd = "SELECT PK_Index, Name FROM divisions WHERE " + PrimaryKey.BuildList("PK_Index", divList)
				+ "   AND Active=@Active ORDER BY Name";
			Query qDiv = new Query(mConnMgr, cmd, "divisions");
			qDiv.AddInputParameter("@Active", true);
			DataTable divs = qDiv.Run();
			qDiv.Close();

			int sel = 0;

			PrimaryKey defDiv = inDefDiv == null ? mConnMgr.GetDivision() : inDefDiv;

			foreach (DataRow row in divs.Rows)
			{
				PKListItem dItem = new PKListItem(row, row["Name"] as string);
				cb_Division.Items.Add(dItem);

				// If a key appears more than once, the last match wins, because sel is overwritten
				// on each match.
				if (dItem.Key == defDiv) sel = cb_Division.Items.Count - 1;
			}

			// This raises SelectedIndexChanged, but the handler ignores it while mLoading is set.
			// The constructor calls LoadVehicles itself straight after.
			cb_Division.SelectedIndex = sel;
			// Focus only goes to the combo when there is more than one division to choose from.
			if (cb_Division.Items.Count > 1) cb_Division.Focus();
		}

		/// <summary>
		/// Rebuilds mProblemReports for the selected vehicle. With no selection it returns with the
		/// list emptied and does not refilter.
		/// </summary>
		protected void LoadProblemReports()
		{
			if (mProblemReports == null) mProblemReports = new List<ProblemReport>();
			else mProblemReports.Clear();

			if (lv_Vehicles.SelectedItems.Count == 0) return;
			PKListItem litem = (PKListItem)lv_Vehicles.SelectedItems[0];

			// Reports count as open while FixedBy is null. b_Save_Click sets FixedBy to the new
			// eq_vehmaint key, and that drops the report from this query.
			string cmd = "SELECT eq_vehmaint.PK_Index AS VehMaintKey, eq_vehreport.Descr, eq_vehreport.PK_Index"
				+ " FROM eq_vehreport"
				+ " INNER JOIN eq_vehmaint ON eq_vehreport.FK_VehMaint=eq_vehmaint.PK_Index"
				+ " WHERE eq_vehmaint.FK_EqVehicles=@FK_EqVehicles"
				+ " AND eq_vehreport.FixedBy IS NULL";

			Query qReports = new Query(mConnMgr, cmd, "eq_vehmaint");
			qReports.AddInputParameter("@FK_EqVehicles", litem.Key);

			DataTable reports = qReports.Run();
			qReports.Close();

			foreach (DataRow row in reports.Rows)
			{
				ProblemReport rep = new ProblemReport(row, row["Descr"] as string);

				// Inserting at the front reverses the order the rows come back in.
				mProblemReports.Insert(0, rep);
				rep.UpdateItems();
			}

			// Refreshes lv_Actions with the current search text, so the new reports show up.
			FilterRepairActions();
		}

		/// <summary>
		/// Replaces mRepairEntries with the nine built-in actions, each with a null key. That null
		/// key is how b_Edit_Click refuses to rename them. This must run before LoadRepairTypes.
		/// </summary>
		protected void LoadDefActions()
		{
			mRepairEntries = new List<RepairEntry>();
			mRepairEntries.Add(new RepairEntry(Equipment.EVehActions.eProblemReport));
			mRepairEntries.Add(new RepairEntry(Equipment.EVehActions.eOilChange));
			mRepairEntries.Add(new RepairEntry(Equipment.EVehActions.eTransfer));
			mRepairEntries.Add(new RepairEntry(Equipment.EVehActions.eInspection));
			mRepairEntries.Add(new RepairEntry(Equipment.EVehActions.eRegistration));
			mRepairEntries.Add(new RepairEntry(Equipment.EVehActions.eNewPlates));
			mRepairEntries.Add(new RepairEntry(Equipment.EVehActions.eChangeUnitID));
			mRepairEntries.Add(new RepairEntry(Equipment.EVehActions.eChangeCodeKey));
			mRepairEntries.Add(new RepairEntry(Equipment.EVehActions.eUpdateMileage));
		}

		/// <summary>
		/// Reloads lv_Vehicles with the undisposed vehicles of the selected division, including
		/// checkout owner columns for the location text. Any previous selection is cleared.
		/// </summary>
		protected void LoadVehicles(PrimaryKey inDefVehicle)
		{
			lv_Vehicles.Items.Clear();
			if (cb_Division.SelectedIndex < 0) return;

			PrimaryKey divisionKey = ((PKListItem)cb_Division.SelectedItem).Key;

			string cmd = "SELECT eq_vehicles.*, eq_vehicles.FK_SerialNumbers AS SerialNumberKey,"
				+ " serialnumbers.SerialNumber,"
				+ " equipment.Descr,eq_checkout.PK_Index AS CheckOutKey,"
				+ " eq_checkout.FK_Clients, eq_checkout.FK_Sites, eq_checkout.FK_Contracts, eq_checkout.FK_Employees,"
				+ "clients.Name AS ClientName, contracts.Name AS ContractName, sites.Name AS SiteName,"
				+ " employees.LastName, employees.FirstName"
				+ " FROM eq_vehicles"
				+ " INNER JOIN serialnumbers on eq_vehicles.FK_SerialNumbers=serialnumbers.PK_Index"
				+ " INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index"
				+ " LEFT JOIN eq_checkout ON eq_checkout.FK_SerialNumbers=eq_vehicles.FK_SerialNumbers"
				+ " LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index"
				+ " LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index"
				+ " LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index"
				+ " LEFT JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index"

				+ " WHERE serialnumbers.Disposed=@Disposed AND equipment.FK_Divisions=@FK_Divisions";
			// This check and the one at the parameter below must agree, so that @Status is only
			// added when the SQL references it. Out-of-service vehicles are hidden unless Show All
			// is checked.
			if (!c_ShowAll.Checked)
			{
				cmd = cmd + " AND eq_vehicles.Status<>@Status";
			}


			Query q = new Query(mConnMgr, cmd, "eq_vehicles");
			q.AddInputParameter("@Disposed", false);
			if (!c_ShowAll.Checked)
			{
				q.AddInputParameter("@Status", (int)Equipment.EVehStatus.eOutOfService);
			}
			q.AddInputParameter("@FK_Divisions", divisionKey);

			DataTable vehicles = q.Run();
			q.Close();

			foreach (DataRow row in vehicles.Rows)
			{
				VehicleItem vi = new VehicleItem(row);
				lv_Vehicles.Items.Add(vi);

				// Selecting the default vehicle raises SelectedIndexChanged, which loads that
				// vehicle's problem reports. A null or unmatched key leaves nothing selected.
				if (vi.Key == inDefVehicle) vi.Selected = true;
			}
		}

		/// <summary>
		/// Appends each non-deprecated repair type as an eRepair entry keyed by its row, sorted by
		/// Descr, and then refreshes lv_Actions.
		/// </summary>
		protected void LoadRepairTypes()
		{
			string cmd = "SELECT * FROM eq_repairtypes WHERE Deprecated=@Deprecated"
				+ " ORDER BY Descr";

			Query q = new Query(mConnMgr, cmd, "eq_repairtypes");
			q.AddInputParameter("@Deprecated", false);

			DataTable reps = q.Run();

			foreach (DataRow row in reps.Rows)
			{
				RepairEntry re = new RepairEntry(row, row["Descr"] as string);
				mRepairEntries.Add(re);
			}

			FilterRepairActions();
		}

		/// <summary>
		/// Refilters using whatever is currently in the search box.
		/// </summary>
		protected void FilterRepairActions()
		{
			FilterRepairActions(t_Search, t_Search.Text);
		}

		/// <summary>
		/// Rebuilds lv_Actions from the two lists. mLoading is saved and forced to true so that
		/// ItemChecked events raised by Items.Add are ignored, and it is restored on both exit
		/// paths.
		/// </summary>
		protected void FilterRepairActions(object inSearchField, string inText)
		{
			bool saveLoading = mLoading;
			mLoading = true;

			lv_Actions.Items.Clear();

			// Empty search text shows everything, problem reports first and then repair entries.
			if (inText == null || inText.Length == 0)
			{
				if (mProblemReports != null)
				{
					lv_Actions.Items.AddRange(mProblemReports.ToArray());
				}

				if (mRepairEntries != null)
				{
					lv_Actions.Items.AddRange(mRepairEntries.ToArray());
				}

				mLoading = saveLoading;

				return;
			}

			// Matching is a case-insensitive substring test. For example, "oil" matches an entry
			// named "Oil Change".
			inText = inText.ToLower();

			if (mProblemReports != null)
			{
				foreach (ProblemReport rep in mProblemReports)
				{
					bool show = false;
					// Reports match on Descr, which lacks the "Report: " prefix shown in the list.
					if (rep.Descr.ToLower().Contains(inText)) show = true;

					if (show)
					{
						lv_Actions.Items.Add(rep);
					}
				}
			}

            if (mRepairEntries != null)
            {
				foreach (RepairEntry rep in mRepairEntries)
				{
					bool show = false;
					// Entries match on Name, so a transfer also matches on its destination text.
					if (rep.Name.ToLower().Contains(inText)) show = true;

					if (show)
					{
						lv_Actions.Items.Add(rep);
					}
				}
			}

			mLoading = saveLoading;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VehicleEntry));
			this.lv_Vehicles = new System.Windows.Forms.ListView();
			this.ch_UnitID = new System.Windows.Forms.ColumnHeader();
			this.ch_Type = new System.Windows.Forms.ColumnHeader();
			this.ch_Location = new System.Windows.Forms.ColumnHeader();
			this.ch_License = new System.Windows.Forms.ColumnHeader();
			this.ch_VIN = new System.Windows.Forms.ColumnHeader();
			this.ch_Odometer = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.c_ReturnToDuty = new System.Windows.Forms.CheckBox();
			this.t_Vendor = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.t_Summary = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.dt_ActionDate = new System.Windows.Forms.DateTimePicker();
			this.t_Comments = new System.Windows.Forms.TextBox();
			this.t_Amount = new System.Windows.Forms.TextBox();
			this.t_Invoice = new System.Windows.Forms.TextBox();
			this.t_Odometer = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.b_New = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.c_ShowAll = new System.Windows.Forms.CheckBox();
			this.cb_Division = new System.Windows.Forms.ComboBox();
			this.label9 = new System.Windows.Forms.Label();
			this.t_Search = new System.Windows.Forms.TextBox();
			this.b_Search = new System.Windows.Forms.Button();
			this.lv_Actions = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lv_Vehicles
			// 
			resources.ApplyResources(this.lv_Vehicles, "lv_Vehicles");
			this.lv_Vehicles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_UnitID,
            this.ch_Type,
            this.ch_Location,
            this.ch_License,
            this.ch_VIN,
            this.ch_Odometer});
			this.lv_Vehicles.FullRowSelect = true;
			this.lv_Vehicles.MultiSelect = false;
			this.lv_Vehicles.Name = "lv_Vehicles";
			this.lv_Vehicles.UseCompatibleStateImageBehavior = false;
			this.lv_Vehicles.View = System.Windows.Forms.View.Details;
			this.lv_Vehicles.SelectedIndexChanged += new System.EventHandler(this.lv_Vehicles_SelectedIndexChanged);
			// 
			// ch_UnitID
			// 
			resources.ApplyResources(this.ch_UnitID, "ch_UnitID");
			// 
			// ch_Type
			// 
			resources.ApplyResources(this.ch_Type, "ch_Type");
			// 
			// ch_Location
			// 
			resources.ApplyResources(this.ch_Location, "ch_Location");
			// 
			// ch_License
			// 
			resources.ApplyResources(this.ch_License, "ch_License");
			// 
			// ch_VIN
			// 
			resources.ApplyResources(this.ch_VIN, "ch_VIN");
			// 
			// ch_Odometer
			// 
			resources.ApplyResources(this.ch_Odometer, "ch_Odometer");
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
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
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(236)))), ((int)(((byte)(238)))));
			this.groupBox1.Controls.Add(this.c_ReturnToDuty);
			this.groupBox1.Controls.Add(this.t_Vendor);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.t_Summary);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.dt_ActionDate);
			this.groupBox1.Controls.Add(this.t_Comments);
			this.groupBox1.Controls.Add(this.t_Amount);
			this.groupBox1.Controls.Add(this.t_Invoice);
			this.groupBox1.Controls.Add(this.t_Odometer);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// c_ReturnToDuty
			// 
			resources.ApplyResources(this.c_ReturnToDuty, "c_ReturnToDuty");
			this.c_ReturnToDuty.Checked = true;
			this.c_ReturnToDuty.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_ReturnToDuty.Name = "c_ReturnToDuty";
			// 
			// t_Vendor
			// 
			resources.ApplyResources(this.t_Vendor, "t_Vendor");
			this.t_Vendor.Name = "t_Vendor";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// t_Summary
			// 
			resources.ApplyResources(this.t_Summary, "t_Summary");
			this.t_Summary.Name = "t_Summary";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// dt_ActionDate
			// 
			resources.ApplyResources(this.dt_ActionDate, "dt_ActionDate");
			this.dt_ActionDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_ActionDate.Name = "dt_ActionDate";
			// 
			// t_Comments
			// 
			resources.ApplyResources(this.t_Comments, "t_Comments");
			this.t_Comments.Name = "t_Comments";
			// 
			// t_Amount
			// 
			resources.ApplyResources(this.t_Amount, "t_Amount");
			this.t_Amount.Name = "t_Amount";
			// 
			// t_Invoice
			// 
			resources.ApplyResources(this.t_Invoice, "t_Invoice");
			this.t_Invoice.Name = "t_Invoice";
			// 
			// t_Odometer
			// 
			resources.ApplyResources(this.t_Odometer, "t_Odometer");
			this.t_Odometer.Name = "t_Odometer";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// b_New
			// 
			resources.ApplyResources(this.b_New, "b_New");
			this.b_New.Name = "b_New";
			this.b_New.Click += new System.EventHandler(this.b_New_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// c_ShowAll
			// 
			resources.ApplyResources(this.c_ShowAll, "c_ShowAll");
			this.c_ShowAll.Name = "c_ShowAll";
			this.c_ShowAll.UseVisualStyleBackColor = true;
			this.c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Division.FormattingEnabled = true;
			this.cb_Division.Name = "cb_Division";
			this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// t_Search
			// 
			resources.ApplyResources(this.t_Search, "t_Search");
			this.t_Search.Name = "t_Search";
			// 
			// b_Search
			// 
			resources.ApplyResources(this.b_Search, "b_Search");
			this.b_Search.Name = "b_Search";
			this.b_Search.UseVisualStyleBackColor = true;
			// 
			// lv_Actions
			// 
			resources.ApplyResources(this.lv_Actions, "lv_Actions");
			this.lv_Actions.CheckBoxes = true;
			this.lv_Actions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lv_Actions.FullRowSelect = true;
			this.lv_Actions.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lv_Actions.MultiSelect = false;
			this.lv_Actions.Name = "lv_Actions";
			this.lv_Actions.UseCompatibleStateImageBehavior = false;
			this.lv_Actions.View = System.Windows.Forms.View.Details;
			this.lv_Actions.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lv_Actions_ItemChecked);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// VehicleEntry
			// 
			resources.ApplyResources(this, "$this");
			this.AcceptButton = this.b_Save;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.lv_Actions);
			this.Controls.Add(this.b_Search);
			this.Controls.Add(this.t_Search);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.cb_Division);
			this.Controls.Add(this.c_ShowAll);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_New);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lv_Vehicles);
			this.Name = "VehicleEntry";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.VehicleEntry_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Action Handling
		/// <summary>
		/// Prompts for a name and inserts a new eq_repairtypes row. The key returned by Run goes
		/// onto a new eRepair entry, so the entry behaves like one loaded by LoadRepairTypes.
		/// Cancel writes nothing.
		/// </summary>
		private void b_New_Click(object sender, System.EventArgs e)
		{
			GetString gs = new GetString(GetString.EButtonStyle.eOKCancel, "New Repair Type", "Enter the name for the new repair type:", "");
			if (gs.ShowDialog(this) == DialogResult.Cancel) return;

			string cmd = "INSERT INTO eq_repairtypes SET Descr=@Descr";
			NonQuery qRepairs = new NonQuery(mConnMgr, cmd);
			qRepairs.AddInputParameter("@Descr", gs.String);

			PrimaryKey key = qRepairs.Run("eq_repairtypes");
			qRepairs.Close();

			RepairEntry ne = new RepairEntry(Equipment.EVehActions.eRepair, key, gs.String);
			mRepairEntries.Add(ne);

			FilterRepairActions();
        }

		/// <summary>
		/// Renames the selected repair type in the database. Built-in actions have a null key and
		/// are skipped. The entry's text in the list is not changed here.
		/// </summary>
		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			if (lv_Actions.SelectedItems.Count == 0) return;
			PKListItem litem = (PKListItem)lv_Actions.SelectedItems[0];
			if (litem.Key == null) return;

			GetString gs = new GetString(GetString.EButtonStyle.eOKCancel, "Edit Repair Type", "Enter the name for this repair type:", litem.Text);
			if (gs.ShowDialog(this) == DialogResult.Cancel) return;

			string cmd = "UPDATE eq_repairtypes SET Descr=@Descr WHERE " + PrimaryKey.WhereClause;
			NonQuery qRepairs = new NonQuery(mConnMgr, cmd);
			litem.Key.AddWhereParms(qRepairs);
			qRepairs.AddInputParameter("@Descr", gs.String);
			qRepairs.Run();
			qRepairs.Close();
		}

		/// <summary>
		/// Saves the visit. Every validation runs before the first write, so each early return
		/// leaves the database untouched. After that it inserts the eq_vehmaint header, updates the
		/// vehicle row, writes one detail row or vehicle change per checked action, and marks
		/// checked problem reports as fixed by the header. One NonQuery is reused through Reset for
		/// each statement.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if (lv_Vehicles.SelectedItems.Count == 0)
			{
				MessageBox.Show(this, "Please select a vehicle before continuing.", "No Vehicle Selected");
				return;
			}
			VehicleItem veh = (VehicleItem)lv_Vehicles.SelectedItems[0];

			// At least one checked item is required across both lists, even if the current filter
			// hides it.
			bool haveAction = false;
			foreach (RepairEntry re in mRepairEntries)
			{
				if (re.Checked)
				{
					haveAction = true;
					break;
				}
			}

			foreach (ProblemReport re in mProblemReports)
			{
				if (re.Checked)
				{
					haveAction = true;
					break;
				}
			}

			if (!haveAction)
			{
				MessageBox.Show(this, "At least one action must be selected.");
				return;
			}

			if (t_Summary.Text.Length == 0)
			{
				MessageBox.Show(this, "Please provide a summary.");
				return;
			}

			if (t_Odometer.Text.Length == 0)
			{
				MessageBox.Show(this, "Please specify the odometer.  Use 0 if the odometer is not known.");
				return;
			}
			int odo = 0;
			try
			{
				// Any parse failure, such as a value too large for int, shows the same message as
				// a negative value.
				odo = int.Parse(DigitFilter.Strip(t_Odometer.Text));
				if (odo< 0)
				{
					MessageBox.Show(this, "Invalid odometer.  Use 0 if the odometer is not known.");
					return;
				}
			}
			catch (Exception)
			{
				MessageBox.Show(this, "Invalid odometer.  Use 0 if the odometer is not known.");
				return;
			}
			// saveOdo keeps the reading as typed, while odo becomes 0 when the reading is below
			// the stored one, so the stored odometer is not lowered. For example, stored 52000 and
			// typed 51000 gives odo 0 and saveOdo 51000. A typed 0 stays 0.
			int saveOdo = odo;
			if (odo != 0 && odo < veh.Odometer)
            {
				odo = 0;
            }

			decimal amt = 0;
			// The amount is required. It is parsed with the current culture, and ComputeTotal
			// usually fills it in.
			if (t_Amount.Text.Length == 0 || !Decimal.TryParse(t_Amount.Text, out amt))
			{
				MessageBox.Show(this, "Please specify a total amount.");
				return;
			}

			bool oilChange = false;
			foreach (RepairEntry re in mRepairEntries)
			{
				if (re.Checked && re.Action == Equipment.EVehActions.eOilChange)
                {
					oilChange = true;
                }
			}

			// An oil change needs a nonzero typed reading. saveOdo is tested, so a reading lower
			// than the stored value still passes and is recorded as LastOilOdo.
			if (oilChange && saveOdo == 0)
			{
				MessageBox.Show(this, "Invalid odometer.  The correct odometer must be entered for an oil change.");
				return;
			}

			// The header copies the vehicle's current checkout owner keys, so the record keeps
			// where the vehicle was at save time. MaintType is always eRepair.
			string cmd = "INSERT INTO eq_vehmaint SET FK_EqVehicles=@FK_EqVehicles, Comments=@Comments,"
				+ "ActionDate=@ActionDate, Summary=@Summary,"
				+ "Vendor=@Vendor, InvNumber=@InvNumber, Amount=@Amount, MaintType=@MaintType,"
				+ "FK_Clients=@FK_Clients, FK_Contracts=@FK_Contracts, FK_Sites=@FK_Sites, FK_Employees=@FK_Employees";

			// The Odometer column and its parameter further down both depend on odo > 0 and must
			// stay paired.
			if (odo > 0) cmd += ", Odometer=@Odometer";

			NonQuery qAdd = new NonQuery(mConnMgr, cmd);
			if (veh == null)
			{
				qAdd.AddInputParameter("@FK_EqVehicles", (PrimaryKey)null);
			}
			else
			{
				qAdd.AddInputParameter("@FK_EqVehicles", veh.Key);
			}
			qAdd.AddInputParameter("@Summary", t_Summary.Text);
			qAdd.AddInputParameter("@Comments", t_Comments.Text);
			qAdd.AddInputParameter("@ActionDate", dt_ActionDate.Value);
			if (odo > 0) qAdd.AddInputParameter("@Odometer", odo);
			qAdd.AddInputParameter("@InvNumber", t_Invoice.Text);
			qAdd.AddInputParameter("@Vendor", t_Vendor.Text);
			qAdd.AddInputParameter("@Amount", amt);
			qAdd.AddInputParameter("@MaintType", (int)Equipment.EMaintenanceType.eRepair);
			qAdd.AddInputParameter("@FK_Clients", veh.ClientKey);
			qAdd.AddInputParameter("@FK_Contracts", veh.ContractKey);
			qAdd.AddInputParameter("@FK_Sites", veh.SiteKey);
			qAdd.AddInputParameter("@FK_Employees", veh.EmployeeKey);
			// repairKey links every detail row, new report and fixed report below to this header.
			PrimaryKey repairKey = qAdd.Run("eq_vehmaint");

			// Both operands are plain bools, so the non-short-circuit | gives the same result as
			// ||. With an oil change, LastOilOdo and LastOilDate are set and Odometer is written
			// only if odo > 0. Otherwise only Odometer is written.
			if (odo > 0 | oilChange)
			{
				if (oilChange)
				{
					cmd = "UPDATE eq_vehicles SET LastOilOdo=@LastOilOdo, LastOilDate=@LastOilDate";
					if (odo > 0) cmd = cmd + ", Odometer=@Odometer";
					cmd = cmd + " WHERE " + PrimaryKey.WhereClause;

					qAdd.Reset(cmd);
					veh.Key.AddWhereParms(qAdd);
					if (odo > 0) qAdd.AddInputParameter("@Odometer", odo);
					qAdd.AddInputParameter("@LastOilOdo", saveOdo);
					qAdd.AddInputParameter("@LastOilDate", dt_ActionDate.Value);
					qAdd.Run();
				}
				else
				{
					cmd = "UPDATE eq_vehicles SET Odometer=@Odometer WHERE " + PrimaryKey.WhereClause;
					qAdd.Reset(cmd);
					veh.Key.AddWhereParms(qAdd);
					qAdd.AddInputParameter("@Odometer", odo);
					qAdd.Run();
				}
			}

			// This runs before the action loop, so a status-only transfer below overwrites the
			// status set here.
			if (c_ReturnToDuty.Checked && c_ReturnToDuty.Enabled)
			{
				cmd = "UPDATE eq_vehicles SET Status=@Status WHERE " + PrimaryKey.WhereClause;
				qAdd.Reset(cmd);
				veh.Key.AddWhereParms(qAdd);
				qAdd.AddInputParameter("@Status", (int)Equipment.EVehStatus.eNormal);
				qAdd.Run();
			}

			// Template for eq_vehrepair detail rows. Built-in actions that change a vehicle field
			// write it with a null repair type.
			string cmdAddRepair = "INSERT INTO eq_vehrepair SET FK_VehMaint=@FK_VehMaint, FK_VehRepairType=@FK_VehRepairType,"
				+ "Quantity=@Quantity, Amount=@Amount, Comments=@Comments, Action=@Action";

			string cmdAddProb = "INSERT INTO eq_vehreport SET FK_VehMaint=@FK_VehMaint, Descr=@Descr, FixedBy=@FixedBy";

			string cmdFixProb = "UPDATE eq_vehreport SET FixedBy=@FixedBy WHERE " + PrimaryKey.WhereClause;

			foreach (RepairEntry re in mRepairEntries)
			{
				if (re.Checked)
				{
					// A checked "problem report" action opens a new report with FixedBy null, so
					// LoadProblemReports lists it as open next time.
					if (re.Action == Equipment.EVehActions.eProblemReport)
					{
						qAdd.Reset(cmdAddProb);
						qAdd.AddInputParameter("@FK_VehMaint", repairKey);
						qAdd.AddInputParameter("@Descr", re.Comments);
						qAdd.AddInputParameter("@FixedBy", (PrimaryKey)null);
						qAdd.Run();
					}
					else if(re.Action == Equipment.EVehActions.eTransfer)
					{
						// A transfer to an owner goes through HandleCheckout. A status-only
						// transfer checks in any current checkout when asked to, or when the new
						// status is out of service, and then sets the status.
						if(re.TransferOwner != PrimaryKey.EOwner.eUnknown)
						{
							HandleCheckout(veh, re);
						}
						else
						{
							if (re.Checkin || re.NewStatus == (int)Equipment.EVehStatus.eOutOfService)
							{
								HandleCheckIn(veh, re);
							}

							cmd = "UPDATE eq_vehicles SET Status=@Status WHERE " + PrimaryKey.WhereClause;
							qAdd.Reset(cmd);
							veh.Key.AddWhereParms(qAdd);
							qAdd.AddInputParameter("@Status", re.NewStatus);
							qAdd.Run();
						}
					}
					else if(re.Action == Equipment.EVehActions.eRegistration)
					{
						// Registration and inspection store the new expiry date on the vehicle and
						// log a detail row whose comment starts with "Expiration=" and the short
						// date.
						cmd = "UPDATE eq_vehicles SET Registration=@Registration WHERE " + PrimaryKey.WhereClause;
						qAdd.Reset(cmd);
						veh.Key.AddWhereParms(qAdd);
						qAdd.AddInputParameter("@Registration", re.NewDate);
						qAdd.Run();

						qAdd.Reset(cmdAddRepair);
						qAdd.AddInputParameter("@FK_VehMaint", repairKey);
						qAdd.AddInputParameter("@FK_VehRepairType", (PrimaryKey)null);
						qAdd.AddInputParameter("@Quantity", re.Quantity);
						qAdd.AddInputParameter("@Amount", re.Amount);
						qAdd.AddInputParameter("@Comments", "Expiration=" + re.NewDate.ToShortDateString() + "  " + re.Comments);
						qAdd.AddInputParameter("@Action", (int)Equipment.EVehActions.eRegistration);
						qAdd.Run();
					}
                    else if (re.Action == Equipment.EVehActions.eInspection)
                    {
                        cmd = "UPDATE eq_vehicles SET Inspection=@Inspection WHERE " + PrimaryKey.WhereClause;
                        qAdd.Reset(cmd);
                        veh.Key.AddWhereParms(qAdd);
                        qAdd.AddInputParameter("@Inspection", re.NewDate);
                        qAdd.Run();

                        qAdd.Reset(cmdAddRepair);
                        qAdd.AddInputParameter("@FK_VehMaint", repairKey);
                        qAdd.AddInputParameter("@FK_VehRepairType", (PrimaryKey)null);
                        qAdd.AddInputParameter("@Quantity", re.Quantity);
                        qAdd.AddInputParameter("@Amount", re.Amount);
                        qAdd.AddInputParameter("@Comments", "Expiration=" + re.NewDate.ToShortDateString() + "  " + re.Comments);
                        qAdd.AddInputParameter("@Action", (int)Equipment.EVehActions.eInspection);
                        qAdd.Run();
                    }
                    else if (re.Action == Equipment.EVehActions.eNewPlates)
                    {
                        // Plates, unit ID, code key and mileage changes each write the new value
                        // and log a detail row with quantity 1, amount 0, and the value in the
                        // comment.
                        cmd = "UPDATE eq_vehicles SET License=@License WHERE " + PrimaryKey.WhereClause;
                        qAdd.Reset(cmd);
                        veh.Key.AddWhereParms(qAdd);
                        qAdd.AddInputParameter("@License", re.NewValue);
                        qAdd.Run();

                        qAdd.Reset(cmdAddRepair);
                        qAdd.AddInputParameter("@FK_VehMaint", repairKey);
                        qAdd.AddInputParameter("@FK_VehRepairType", (PrimaryKey)null);
                        qAdd.AddInputParameter("@Quantity", 1);
                        qAdd.AddInputParameter("@Amount", 0.0);
                        qAdd.AddInputParameter("@Comments", $"License={re.NewValue}");
                        qAdd.AddInputParameter("@Action", (int)Equipment.EVehActions.eNewPlates);
                        qAdd.Run();
                    }
                    else if (re.Action == Equipment.EVehActions.eChangeUnitID)
                    {
                        cmd = "UPDATE eq_vehicles SET UnitID=@UnitID WHERE " + PrimaryKey.WhereClause;
                        qAdd.Reset(cmd);
                        veh.Key.AddWhereParms(qAdd);
                        qAdd.AddInputParameter("@UnitID", re.NewValue);
                        qAdd.Run();

                        qAdd.Reset(cmdAddRepair);
                        qAdd.AddInputParameter("@FK_VehMaint", repairKey);
                        qAdd.AddInputParameter("@FK_VehRepairType", (PrimaryKey)null);
                        qAdd.AddInputParameter("@Quantity", 1);
                        qAdd.AddInputParameter("@Amount", 0.0);
                        qAdd.AddInputParameter("@Comments", $"Unit ID={re.NewValue}");
                        qAdd.AddInputParameter("@Action", (int)Equipment.EVehActions.eChangeUnitID);
                        qAdd.Run();
                    }
                    else if (re.Action == Equipment.EVehActions.eChangeCodeKey)
                    {
                        cmd = "UPDATE eq_vehicles SET Code=@Code WHERE " + PrimaryKey.WhereClause;
                        qAdd.Reset(cmd);
                        veh.Key.AddWhereParms(qAdd);
                        qAdd.AddInputParameter("@Code", re.NewValue);
                        qAdd.Run();

                        qAdd.Reset(cmdAddRepair);
                        qAdd.AddInputParameter("@FK_VehMaint", repairKey);
                        qAdd.AddInputParameter("@FK_VehRepairType", (PrimaryKey)null);
                        qAdd.AddInputParameter("@Quantity", 1);
                        qAdd.AddInputParameter("@Amount", 0.0);
                        qAdd.AddInputParameter("@Comments", $"Code={re.NewValue}");
                        qAdd.AddInputParameter("@Action", (int)Equipment.EVehActions.eChangeCodeKey);
                        qAdd.Run();
                    }
                    else if (re.Action == Equipment.EVehActions.eUpdateMileage)
                    {
                        cmd = "UPDATE eq_vehicles SET Odometer=@Odometer WHERE " + PrimaryKey.WhereClause;
                        qAdd.Reset(cmd);
                        veh.Key.AddWhereParms(qAdd);
                        // Unlike the header path, this writes the entered reading without
                        // comparing it to the stored odometer. The digit stripping happens before
                        // int.Parse.
                        qAdd.AddInputParameter("@Odometer", int.Parse(DigitFilter.Strip(re.NewValue)));
                        qAdd.Run();

                        qAdd.Reset(cmdAddRepair);
                        qAdd.AddInputParameter("@FK_VehMaint", repairKey);
                        qAdd.AddInputParameter("@FK_VehRepairType", (PrimaryKey)null);
                        qAdd.AddInputParameter("@Quantity", 1);
                        qAdd.AddInputParameter("@Amount", 0.0);
                        qAdd.AddInputParameter("@Comments", $"Odometer={re.NewValue}");
                        qAdd.AddInputParameter("@Action", (int)Equipment.EVehActions.eUpdateMileage);
                        qAdd.Run();
                    }
                    else
					{
						// Repair types and the remaining built-in actions, such as the oil change,
						// land here. Built-ins have a null Key, so FK_VehRepairType is null for
						// them.
						qAdd.Reset(cmdAddRepair);
						qAdd.AddInputParameter("@FK_VehMaint", repairKey);
						qAdd.AddInputParameter("@FK_VehRepairType", re.Key);
						qAdd.AddInputParameter("@Quantity", re.Quantity);
						qAdd.AddInputParameter("@Amount", re.Amount);
						qAdd.AddInputParameter("@Comments", re.Comments);
						qAdd.AddInputParameter("@Action", (int)re.Action);
						qAdd.Run();
					}

					if (re.Action == Equipment.EVehActions.eProblemReport)
					{
						// Each new problem report is also recorded as an event for the employee
						// linked to the current user.
						Employee.RecordEvent(mConnMgr.GetLinkedEmployeeKeyForUser(), mConnMgr, Employee.EEvents.eProblemReport, re.Comments, veh.Key, PrimaryKey.EOwner.eVehicle);
					}
				}
			}

			// Checked open reports are closed by pointing FixedBy at this visit's header.
			foreach (ProblemReport re in mProblemReports)
			{
				if (re.Checked)
				{
					qAdd.Reset(cmdFixProb);
					re.Key.AddWhereParms(qAdd);
					qAdd.AddInputParameter("@FixedBy", repairKey);
					qAdd.Run();
				}
			}

			qAdd.Close();

			// Setting DialogResult to OK tells the caller that a record was written.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Moves the vehicle's checkout to a site, contract or client. It checks in any existing
		/// checkout, inserts a new one with quantity 1, and decrements equipment.Available. Any
		/// other owner type throws before anything is written.
		/// </summary>
		private void HandleCheckout(VehicleItem veh, RepairEntry ent)
		{
			string idColumn = "";

			switch(ent.TransferOwner)
			{
				case PrimaryKey.EOwner.eSite:
					idColumn = ", FK_Sites=@OwnerKey";
					break;

				case PrimaryKey.EOwner.eContract:
					idColumn = ", FK_Contracts=@OwnerKey";
					break;

				case PrimaryKey.EOwner.eClient:
					idColumn = ", FK_Clients=@OwnerKey";
					break;

				default:
					throw new Exception("Cannot transfer equipment to " + ent.TransferOwner.ToString());
			}

			//Check-in old equipment checkout record, if there was one
			HandleCheckIn(veh, ent);

			//Get equipment and available information
			string cmd = "SELECT FK_Equipment, Available FROM serialnumbers"
				+ " INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index"
				+ " WHERE " + PrimaryKey.WhereClauseForTable("serialnumbers");

			Query q = new Query(mConnMgr, cmd, "serialnumbers");
			veh.SerialNumberKey.AddWhereParms(q);

			DataTable infoTable = q.Run();
			q.Close();

			// Unless the serial number maps to exactly one equipment row, nothing more happens and
			// no new checkout is made.
			if (infoTable.Rows.Count != 1)
			{
				return;
			}

			PrimaryKey ekey = new PrimaryKey(infoTable.Rows[0], "FK_Equipment", 
				PrimaryKey.EOwner.eUnknown);
			int avail = (int)infoTable.Rows[0]["Available"];
			int xferQty = 1;

			//Create new checkout
			cmd = "INSERT eq_checkout SET FK_Equipment=@FK_Equipment, Quantity=@Quantity, Date=@Date,"
				+ "FK_SerialNumbers=@FK_SerialNumbers" + idColumn;

			NonQuery q2 = new NonQuery(mConnMgr, cmd);
			q2.AddInputParameter("@FK_Equipment", ekey);
			q2.AddInputParameter("@Quantity", xferQty);
			q2.AddInputParameter("@Date", DateTime.Now);
			q2.AddInputParameter("@FK_SerialNumbers", veh.SerialNumberKey);
			q2.AddInputParameter("@OwnerKey", ent.TransferOwnerKey);

			q2.Run();

			//Update available quantity
			cmd = "UPDATE equipment SET Available=@Available WHERE " + PrimaryKey.WhereClause;
			q2.Reset(cmd);
			ekey.AddWhereParms(q2);
			// One unit leaves stock. For example, Available 3 becomes 2.
			q2.AddInputParameter("@Available", avail - xferQty);

			// The vehicle's CheckoutKey takes whatever this Run returns. HandleCheckIn has just
			// set it to null when a checkout existed.
			veh.CheckoutKey = q2.Run(veh.CheckoutKey);

			Equipment.AddHistoryEntry(ekey, mConnMgr, Equipment.EEvents.eCheckedOut, xferQty,
				"Checked-out during transfer to " + PrimaryKey.OwnerName(ent.TransferOwner) 
				+ " " + ent.TransferLocation);

			q2.Close();
		}

		/// <summary>
		/// Returns the vehicle's current checkout to stock. It adds the checkout's Quantity back to
		/// Available, deletes the checkout row and clears CheckoutKey, so a second call does
		/// nothing. With no checkout, or unless exactly one row comes back, nothing changes.
		/// </summary>
		private void HandleCheckIn(VehicleItem veh, RepairEntry ent)
		{
			if (veh.CheckoutKey == null) return;

			//Get column data
			string cmd = "SELECT FK_Equipment, Available, eq_checkout.Quantity FROM eq_checkout"
				+ " INNER JOIN equipment ON eq_checkout.FK_Equipment=equipment.PK_Index"
				+ " WHERE " + PrimaryKey.WhereClauseForTable("eq_checkout");

			Query q = new Query(mConnMgr, cmd, "eq_checkout");
			veh.CheckoutKey.AddWhereParms(q);
			DataTable infoTable = q.Run();
			if (infoTable.Rows.Count != 1)
			{
				q.Close();
				return;
			}

			int avail = (int)infoTable.Rows[0]["Available"];
			int xferQty = (int)infoTable.Rows[0]["Quantity"];
			PrimaryKey ekey = new PrimaryKey(infoTable.Rows[0], "FK_Equipment", PrimaryKey.EOwner.eUnknown);

			//Increment available equipment
			cmd = "UPDATE equipment SET Available=@Available WHERE " + PrimaryKey.WhereClause;
			NonQuery q2 = new NonQuery(mConnMgr, cmd);
			// For example, Available 2 with a checkout Quantity of 1 becomes 3.
			q2.AddInputParameter("@Available", avail + xferQty);
			ekey.AddWhereParms(q2);
			q2.Run();

			//Delete old checkout entry
			cmd = "DELETE FROM eq_checkout WHERE " + PrimaryKey.WhereClause;
			q2.Reset(cmd);
			veh.CheckoutKey.AddWhereParms(q2);
			q2.Run();

			veh.CheckoutKey = null;

			Equipment.AddHistoryEntry(ekey, mConnMgr, Equipment.EEvents.eCheckedIn, xferQty,
				$"Checked-in during transfer to {(Equipment.EVehStatus)ent.NewStatus}");

			q2.Close();
			q.Close();
		}

		#endregion

		/// <summary>
		/// A new vehicle selection reloads its problem reports. Return-to-duty is offered only for
		/// vehicles whose status is not eNormal.
		/// </summary>
		private void lv_Vehicles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadProblemReports();

			if (lv_Vehicles.SelectedItems.Count == 0)
			{
				c_ReturnToDuty.Enabled = false;
				return;
			}
			VehicleItem vi = (VehicleItem)lv_Vehicles.SelectedItems[0];
			c_ReturnToDuty.Enabled = !vi.Status_OnDuty;
		}

		/// <summary>
		/// Runs when the user checks an action and collects its details through dialogs. Cancelling
		/// any dialog unchecks the item, which raises this event again on the unchecked path and
		/// recomputes the total.
		/// </summary>
		private void lv_Actions_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			// Ignored while lists are being built or refiltered, so re-added checked items do not
			// reopen dialogs.
			if (mLoading) return;

			PKListItem rt = (PKListItem)e.Item;

			if (rt.Checked)
			{
				VehicleItem veh = null;
				if (lv_Vehicles.SelectedItems.Count > 0) veh = (VehicleItem)lv_Vehicles.SelectedItems[0];

				if (rt is RepairEntry)
				{
					RepairEntry ne = rt as RepairEntry;

					bool standardDetail = false;

					// A transfer first takes its destination from VehTransfer, then quantity and
					// amount from the standard detail dialog.
					if (ne.Action == Equipment.EVehActions.eTransfer)
					{
						VehTransfer vt = new VehTransfer(mConnMgr, ne);
						if (vt.ShowDialog(this) == DialogResult.Cancel)
						{
							rt.Checked = false;
						}
						else
						{
							standardDetail = true;
						}
					}
					else if (ne.Action == Equipment.EVehActions.eRegistration)
					{
						RepairEntryDetail red = new RepairEntryDetail(ne);
						if (red.ShowDialog(this) == DialogResult.Cancel)
						{
							rt.Checked = false;
						}
						else
						{
							GetOneDate gd = new GetOneDate("Select the expiration date:", ne.NewDate);

							if (gd.ShowDialog(this) == DialogResult.Cancel)
							{
								rt.Checked = false;
							}
							else
							{
								ne.NewDate = gd.Date;
							}
						}
					}
                    else if (ne.Action == Equipment.EVehActions.eInspection)
                    {
                        RepairEntryDetail red = new RepairEntryDetail(ne);
                        if (red.ShowDialog(this) == DialogResult.Cancel)
                        {
                            rt.Checked = false;
                        }
                        else
                        {
                            GetOneDate gd = new GetOneDate("Select the expiration date:", ne.NewDate);

                            if (gd.ShowDialog(this) == DialogResult.Cancel)
                            {
                                rt.Checked = false;
                            }
                            else
                            {
                                ne.NewDate = gd.Date;
                            }
                        }
                    }
                    else if (ne.Action == Equipment.EVehActions.eNewPlates)
                    {
                        GetString getPlate = new GetString(GetString.EButtonStyle.eOKCancel, "New License Plates",
							"Enter the new license plate number:", "");
						if (getPlate.ShowDialog(this) == DialogResult.Cancel)
						{
							rt.Checked = false;
							// The early return skips the summary default and ComputeTotal. The
							// uncheck above has already caused a recompute.
							return;
						}

						ne.NewValue = VehicleLicenseFilter.Format(getPlate.String);
                    }
                    else if (ne.Action == Equipment.EVehActions.eChangeUnitID)
                    {
                        GetString newID = new GetString(GetString.EButtonStyle.eOKCancel, "New Unit ID",
							"Enter the new unit ID:", veh != null ? veh.UnitID : "");
						if (newID.ShowDialog(this) == DialogResult.Cancel)
						{
							rt.Checked = false;
							return;
						}

						ne.NewValue = newID.String.ToUpper();
                    }
                    else if (ne.Action == Equipment.EVehActions.eChangeCodeKey)
                    {
                        GetString newKey = new GetString(GetString.EButtonStyle.eOKCancel, "New Code Key",
							"Enter the new code key:", "");
						if (newKey.ShowDialog(this) == DialogResult.Cancel)
						{
							rt.Checked = false;
							return;
						}

						ne.NewValue = newKey.String.ToUpper();
                    }
                    else if (ne.Action == Equipment.EVehActions.eUpdateMileage)
                    {
                        GetString newOdo = new GetString(GetString.EButtonStyle.eOKCancel, "Updated Mileage",
														 "Enter the new odometer reading:", "");
						if (newOdo.ShowDialog(this) == DialogResult.Cancel)
						{
							rt.Checked = false;
							return;
						}

						ne.NewValue = newOdo.String.ToUpper();
						// The new reading is also copied into t_Odometer, where b_Save_Click
						// validates it.
						t_Odometer.Text = ne.NewValue;
					}
					else standardDetail = true;

					if (standardDetail)
					{
						RepairEntryDetail red = new RepairEntryDetail(ne);
						if (red.ShowDialog(this) == DialogResult.Cancel)
						{
							rt.Checked = false;
						}
					}

					// An empty summary takes the action's name, including any transfer
					// destination.
					if (rt.Checked && t_Summary.Text.Length == 0)
					{
						t_Summary.Text = ne.Name;
					}

					// Unchecked items are already handled by the re-raised event, so only checked
					// ones recompute here.
					if (rt.Checked == false) return;

					ComputeTotal();
				}
				else if (rt is ProblemReport)
				{
					ProblemReport ne = rt as ProblemReport;
					if (t_Summary.Text.Length == 0)
					{
						// Checking a report never changes the total. It only supplies a default
						// summary.
						t_Summary.Text = "Fixed " + ne.Descr;
					}
				}
			}
			else
			{
				// Unchecking any item, report or entry, recomputes the total.
				ComputeTotal();
			}
		}

		/// <summary>
		/// Sums Amount over the checked repair entries, including those hidden by the filter, and
		/// overwrites t_Amount. For example, 25.00 and 40.00 give "65.00". Problem reports carry no
		/// amount.
		/// </summary>
		protected void ComputeTotal()
		{
			decimal amt = 0;

			foreach (RepairEntry re in mRepairEntries)
			{
				if (re.Checked)
				{
					amt += re.Amount;
				}
			}

			t_Amount.Text = amt.ToString();
		}

		/// <summary>
		/// Not gated by mLoading. The reload clears the vehicle selection.
		/// </summary>
		private void c_ShowAll_CheckedChanged(object sender, System.EventArgs e)
		{
			LoadVehicles(null);
		}

		private void cb_Division_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Ignores the selection that LoadDivisions makes during construction.
			if (mLoading) return;

			LoadVehicles(null);
		}

		/// <summary>
		/// From here on, the list and combo handlers respond to the user.
		/// </summary>
		private void VehicleEntry_Load(object sender, System.EventArgs e)
		{
			mLoading = false;
		}

		#region RepairEntry
		/// <summary>
		/// One row in lv_Actions: either a built-in action or a repair type, plus the details the
		/// user gives when checking it. b_Save_Click reads those details.
		/// </summary>
		public class RepairEntry : PKListItem
		{
			/// <summary>
			/// Flips to true once Quantity, Amount, Comments or NewValue is set. It then switches
			/// UpdateItems to the detailed text in blue. NewStatus and NewDate do not flip it.
			/// </summary>
			public bool mSet;
			private Equipment.EVehActions mAction;
			private string mName;
			private float mQty;
			private decimal mAmount;
			private string mComments;
			private int mNewStatus;
			private DateTime mNewDate;
			private string mNewValue;
			private PrimaryKey.EOwner mTransferOwner;
			private PrimaryKey mTransferOwnerKey;
			private string mTransferLoc;
			private bool mCheckin;

			/// <summary>
			/// Used for repair-type rows. The action is eRepair and the key comes from the row.
			/// Text and colour are left as the base class sets them.
			/// </summary>
			public RepairEntry(DataRow inRow, string inText) : base(inRow, inText)
			{
				mName = inText;
				mSet = false;
				mQty = 1.0F;
				mAmount = 0.0M;
				mAction = Equipment.EVehActions.eRepair;
				Checked = false;
			}

			/// <summary>
			/// Used for built-in actions. The key is null, the name comes from Equipment.VehAction,
			/// the colour is dark green, and NewDate defaults to one year from today.
			/// </summary>
			public RepairEntry(Equipment.EVehActions inAction) : base((PrimaryKey)null)
			{
				mName = Equipment.VehAction(inAction);
				mSet = false;
				mQty = 1.0F;
				mAmount = 0.0M;
				mAction = inAction;
				ForeColor = Color.DarkGreen;
				UpdateItems();
				mNewDate = DateTime.Today.AddYears(1);
				Checked = false;
			}

			/// <summary>
			/// Used by b_New_Click for a type that was just inserted and has a known key.
			/// </summary>
			public RepairEntry(Equipment.EVehActions inAction, PrimaryKey inKey, string inText) : base(inKey)
			{
				mName = inText;
				mSet = false;
				mQty = 1.0F;
				mAmount = 0.0M;
				mAction = inAction;
				ForeColor = Color.DarkGreen;
				UpdateItems();
				mNewDate = DateTime.Today.AddYears(1);
				Checked = false;
			}

			public float Quantity
			{
				get { return mQty; }
				set { mQty = value; mSet = true; UpdateItems(); }
			}

			public decimal Amount
			{
				get { return mAmount; }
				set { mAmount = value; mSet = true; UpdateItems(); }
			}

			public string Comments
			{
				get { return mComments; }
				set { mComments = value; mSet = true; UpdateItems(); }
			}

			public Equipment.EVehActions Action
			{
				get { return mAction; }
			}

			public int NewStatus
			{
				get { return mNewStatus; }
				set { mNewStatus = value; UpdateItems(); }
			}

			public DateTime NewDate
			{
				get { return mNewDate; }
				set { mNewDate = value; UpdateItems(); }
			}

			public string NewValue
			{
				get { return mNewValue; }
				set { mNewValue = value; mSet = true; UpdateItems(); }
			}

			public PrimaryKey.EOwner TransferOwner
			{
				get { return mTransferOwner; }
				set { mTransferOwner = value; }
			}

			public PrimaryKey TransferOwnerKey
			{
				get { return mTransferOwnerKey; }
				set { mTransferOwnerKey = value; }
			}

			public string TransferLocation
			{
				get { return mTransferLoc; }
				set { mTransferLoc = value; }
			}

			public bool Checkin
			{
				get { return mCheckin; }
			}

			/// <summary>
			/// An owner transfer always sets the status to eNormal. The non-null owner key makes
			/// Name read "… to &lt;location&gt;".
			/// </summary>
			public void SetTransfer(PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, string inLocName, bool inCheckin)
			{
				NewStatus = (int)Equipment.EVehStatus.eNormal;
				mTransferOwner = inOwner;
				mTransferOwnerKey = inOwnerKey;
				mTransferLoc = inLocName;
				mCheckin = inCheckin;
			}

			/// <summary>
			/// A status-only transfer clears the owner to eUnknown with a null key, which sends
			/// b_Save_Click down its status-only branch. The location text is left as it was.
			/// </summary>
			public void SetTransfer(Equipment.EVehStatus inStatus, bool inCheckin)
			{
				NewStatus = (int)inStatus;

				mTransferOwner = PrimaryKey.EOwner.eUnknown;
				mTransferOwnerKey = null;

				mCheckin = inCheckin;
			}

			/// <summary>
			/// Name feeds the search filter and the default summary. Only transfers add text, from
			/// the location or the status.
			/// </summary>
			public string Name
			{
				get
				{
					if (mAction == Equipment.EVehActions.eTransfer)
					{
						if (mTransferOwnerKey != null)
						{
							return mName + " to " + mTransferLoc;
						}
						else
						{
							return mName + " to "  + Equipment.VehStatus((Equipment.EVehStatus)mNewStatus);
						}
					}
					return mName;
				}
			}

			/// <summary>
			/// Before any detail is set, the bare name is shown. After that the detail depends on
			/// the action, such as the value, the date, or for repairs the quantity to one
			/// significant digit and the amount as currency. For example, a quantity of 2 and an
			/// amount of 35 give "Brake pads (2 - $35.00)" under a US culture.
			/// </summary>
			public override void UpdateItems()
			{
				string name = mName;

				if (mSet)
				{
					if (mAction == Equipment.EVehActions.eProblemReport)
					{
						name = mName + " (" + mComments + ")";
					}
					else if (mAction == Equipment.EVehActions.eTransfer)
					{
						name = mName + " (" + Equipment.VehStatus((Equipment.EVehStatus)mNewStatus) + ")";
					}
					else if (mAction == Equipment.EVehActions.eNewPlates)
					{
						name = mName + " (" + mNewValue + ")";
					}
					else if (mAction == Equipment.EVehActions.eChangeCodeKey)
					{
						name = mName + " (" + mNewValue + ")";
					}
					else if (mAction == Equipment.EVehActions.eChangeUnitID)
					{
						name = mName + " (" + mNewValue + ")";
					}
					else if (mAction == Equipment.EVehActions.eUpdateMileage)
					{
						name = mName + " (" + mNewValue + ")";
					}
					else if (mAction == Equipment.EVehActions.eRegistration)
					{
						name = mName + " (" + mNewDate.ToShortDateString() + ")";
					}
					else if (mAction == Equipment.EVehActions.eInspection)
					{
                        name = mName + " (" + mNewDate.ToShortDateString() + ")";
                    }
					else
					{
						name = mName + $" ({mQty:G1} - {mAmount:C})";
					}

					ForeColor = Color.Blue;
				}

				SetItems(name, null);
			}
		}
		#endregion

		#region ProblemReport
		/// <summary>
		/// An open problem report row, shown in red with a "Report: " prefix. Descr keeps the raw
		/// text for searching and for the "Fixed …" summary.
		/// </summary>
		private class ProblemReport : PKListItem
		{
			private string mDescr;
			public ProblemReport(DataRow inRow, string inText) : base(inRow, "Report: " + inText)
			{
				mDescr = inText;
				UpdateItems();
			}

			public string Descr
			{
				get { return mDescr; }
			}

			public override void UpdateItems()
			{
				ForeColor = Color.Red;
			}
		}
		#endregion

		#region VehicleItem
		/// <summary>
		/// One row of lv_Vehicles, built from a LoadVehicles result row. It keeps the keys
		/// b_Save_Click and the checkout helpers need. A null key column becomes a null key.
		/// </summary>
		public class VehicleItem : PKListItem
		{
			private PrimaryKey mCheckoutKey;
			private PrimaryKey mSerialNumberKey;
			private PrimaryKey mClientKey;
			private PrimaryKey mContractKey;
			private PrimaryKey mSiteKey;
			private PrimaryKey mEmployeeKey;

			private string mLocation;

			private string mUnitID;
			private string mDescr;
			private string mLicense;
			private string mVIN;

			private int mStatus;
			private int mOdometer;

			private int mLastFuelOdo;
			private bool mHasLastFuelInfo;

			private int mLastOilOdo;
			private bool mHasLastOilInfo;
			private DateTime mLastOilDate;

			public VehicleItem(DataRow inRow) : base(inRow)
			{
				mCheckoutKey = inRow.IsNull("CheckoutKey") ? null : new PrimaryKey(inRow, "CheckoutKey", PrimaryKey.EOwner.eUnknown);
				mSerialNumberKey = inRow.IsNull("SerialNumberKey") ? null : new PrimaryKey(inRow, "SerialNumberKey", PrimaryKey.EOwner.eUnknown);

				mClientKey = inRow.IsNull("FK_Clients") ? null : new PrimaryKey(inRow, "FK_Clients", PrimaryKey.EOwner.eUnknown);
				mContractKey = inRow.IsNull("FK_Contracts") ? null : new PrimaryKey(inRow, "FK_Contracts", PrimaryKey.EOwner.eUnknown);
				mSiteKey = inRow.IsNull("FK_Sites") ? null : new PrimaryKey(inRow, "FK_Sites", PrimaryKey.EOwner.eUnknown);
				mEmployeeKey = inRow.IsNull("FK_Employees") ? null : new PrimaryKey(inRow, "FK_Employees", PrimaryKey.EOwner.eUnknown);

				mStatus = (int)inRow["Status"];

				mLocation = "";
				// The location starts with a status tag and then the first owner present among
				// client, contract, site and employee. For example, eRepair with a site gives
				// "<repair> " plus the site name.
				if (mStatus == (int)Equipment.EVehStatus.eRepair) mLocation = "<repair> ";
				else if (mStatus == (int)Equipment.EVehStatus.eOutOfService) mLocation = "<out of service> ";

				if (mClientKey != null)
				{
					mLocation = mLocation + (inRow["ClientName"] as string);
				}
				else if (mContractKey != null)
				{
					mLocation = mLocation + (inRow["ContractName"] as string);
				}
				else if (mSiteKey != null)
				{
					mLocation = mLocation + (inRow["SiteName"] as string);
				}
				else if (mEmployeeKey != null)
				{
					mLocation = mLocation + (inRow["LastName"] as string) + ", " + (inRow["FirstName"] as string);
				}
				else mLocation = mLocation + "<unassigned>";

				mUnitID = inRow["UnitID"] as string;
				mDescr = inRow["Descr"] as string;
				mLicense = inRow["License"] as string;
				mVIN = inRow["SerialNumber"] as string;

				// A null odometer leaves the field at 0.
				if (!inRow.IsNull("Odometer")) mOdometer = (int)inRow["Odometer"];

				if (!inRow.IsNull("LastFuelOdo"))
				{
					mLastFuelOdo = (int)inRow["LastFuelOdo"];
					mHasLastFuelInfo = true;
				}

				// LastOilDate is read whenever LastOilOdo is present.
				if (!inRow.IsNull("LastOilOdo"))
				{
					mLastOilOdo = (int)inRow["LastOilOdo"];
					mLastOilDate = (DateTime)inRow["LastOilDate"];
					mHasLastOilInfo = true;
				}

				UpdateItems();
			}

			public PrimaryKey CheckoutKey
			{
				get { return mCheckoutKey; }
				set { mCheckoutKey = value; }
			}

			public PrimaryKey SerialNumberKey
			{
				get { return mSerialNumberKey; }
				set { mSerialNumberKey = value; }
			}

			public PrimaryKey ClientKey
			{
				get { return mClientKey; }
			}

			public PrimaryKey ContractKey
			{
				get { return mContractKey; }
			}

			public PrimaryKey SiteKey
			{
				get { return mSiteKey; }
			}

			public PrimaryKey EmployeeKey
			{
				get { return mEmployeeKey; }
			}

			public int Odometer
			{
				get { return mOdometer; }
			}

			public string UnitID
			{
				get { return mUnitID; }
			}

			public bool Status_OnDuty
			{
				get { return mStatus == (int)Equipment.EVehStatus.eNormal; }
			}

			public bool Status_InRepair
			{
				get { return mStatus == (int)Equipment.EVehStatus.eRepair; }
			}

			public bool Status_OutOfService
			{
				get { return mStatus == (int)Equipment.EVehStatus.eOutOfService; }
			}

			public bool HasLastFuelInfo
			{
				get { return mHasLastFuelInfo; }
			}

			public int LastFuelOdo
			{
				get { return mLastFuelOdo; }
			}

			public bool HasLastOilInfo
			{
				get { return mHasLastOilInfo; }
			}

			public int LaslOilOdo
			{
				get { return mLastOilOdo; }
			}

			public int LastOilDate
			{
				get { return LastOilDate; }
			}

			/// <summary>
			/// The subitem order must match the ch_Type to ch_Odometer column headers, with the
			/// unit ID in the first column.
			/// </summary>
			public override void UpdateItems()
			{
                string[] subitems = { mDescr, mLocation, mLicense, mVIN, mOdometer.ToString() };

                SetItems(mUnitID, subitems);
			}
		}
		#endregion
	}
}
