/*
 * Records a refuel for one vehicle. The constructor fills the division combo with the active
 * divisions the current user may see, then lists that division's vehicles. Picking a vehicle or
 * editing the odometer, amount or gallons boxes recomputes miles per gallon and price per gallon
 * from the vehicle's last fuel odometer. Saving inserts one eq_vehmaint row labelled "Refuel" and
 * carrying the vehicle's checkout client, contract, site and employee, then writes the new reading
 * back to the vehicle and closes with OK. The mLoading flag stops the combo's change handler from
 * reloading vehicles while LoadDivisions sets the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// vehicle maintenance/fuel input
	/// </summary>
	public class FuelEntry : System.Windows.Forms.Form
	{
		/// <summary>
		/// Used by every query in the form; it must be assigned before LoadDivisions and
		/// LoadVehicles run.
		/// </summary>
		private ConnMgr		mConnMgr;
		/// <summary>
		/// True only while LoadDivisions assigns the combo's SelectedIndex.
		/// cb_Division_SelectedIndexChanged then skips its reload, and the constructor calls
		/// LoadVehicles itself instead.
		/// </summary>
		private bool mLoading=false;
		private System.Windows.Forms.ListView lv_Vehicles;
		private System.Windows.Forms.ColumnHeader ch_UnitID;
		private System.Windows.Forms.ColumnHeader ch_Type;
		private System.Windows.Forms.ColumnHeader ch_Location;
		private System.Windows.Forms.ColumnHeader ch_License;
		private System.Windows.Forms.ColumnHeader ch_VIN;
		private System.Windows.Forms.DateTimePicker dt_ActionDate;
		private System.Windows.Forms.TextBox t_Odometer;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_Amount;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.TextBox t_Gallons;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label l_LastOdometer;
		private System.Windows.Forms.Label l_MPG;
		private System.Windows.Forms.Label l_Price;
		private System.Windows.Forms.ComboBox cb_Division;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FuelEntry(ConnMgr inConnMgr)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Neither helper is kept in a field; each receives its control when it is constructed.
			new StringSorter(lv_Vehicles,2,true);
			new DigitFilter(t_Odometer,6);

			// The order matters here: both loaders below query through mConnMgr, so it is set
			// first.
			mConnMgr=inConnMgr;
			LoadDivisions();
			LoadVehicles();
		}

		/// <summary>
		/// Fills cb_Division with the user's active divisions, sorted by name, and preselects the
		/// division recorded for the user. If the user has no divisions, it returns with the combo
		/// empty, and LoadVehicles then leaves the list empty.
		/// </summary>
		private void LoadDivisions()
		{
			List<PrimaryKey> Divisions;

			Divisions=mConnMgr.GetAllDivisionsForCurrentUser();
			if(Divisions==null || Divisions.Count==0) return;

			// The condition that PrimaryKey.BuildList builds over PK_Index and the user's division
			// keys is combined with the Active test.
			string SQL="SELECT PK_Index, Name FROM divisions WHERE "
				+PrimaryKey.BuildList("PK_Index",Divisions)
				+"   AND Active=@Active ORDER BY Name";

			Query Qy=new Query(mConnMgr,SQL,"divisions",false);
			Qy.AddInputParameter("@Active",true);
			DataTable Tb=Qy.Run();
			Qy.Close();

			List<PrimaryKey> Recents=null;
			// Stays 0 when no row matches the recorded division, so the first division by name is
			// selected.
			int SelectedIndex=0;
			// Use either a recent value or the value recorded for the user
			PrimaryKey ID=(Recents!=null && Recents.Count>0)? Recents[0] : mConnMgr.GetDivision();
			foreach(DataRow Row in Tb.Rows)
			{
				PKListItem Item=new PKListItem(Row,Row["Name"] as string);
				cb_Division.Items.Add(Item);
				// Each later match overwrites the index, so with repeated keys the last matching
				// row is selected.
				if(Item.Key==ID) SelectedIndex=cb_Division.Items.Count-1;
			}

			mLoading=true; // avoid recursion
			cb_Division.SelectedIndex=SelectedIndex;
			mLoading=false;
		}

		/// <summary>
		/// Clears the list first, so switching divisions never mixes vehicles. It returns with the
		/// list empty when no division is selected. The LEFT JOINs keep vehicles that have no
		/// checkout row; their client, contract, site and employee columns come back null.
		/// </summary>
		protected void LoadVehicles()
		{
			lv_Vehicles.Items.Clear();
			if(cb_Division.SelectedIndex<0) return;
			PrimaryKey DivKey=((PKListItem)cb_Division.SelectedItem).Key;

			// filter to exclude disposed serialized items
			string SQL
				="SELECT eq_vehicles.*, eq_vehicles.FK_SerialNumbers AS SerialNumberKey,"
				+" serialnumbers.SerialNumber, equipment.Descr"
				+",eq_checkout.PK_Index AS CheckOutKey, eq_checkout.FK_Clients, eq_checkout.FK_Sites"
				+", eq_checkout.FK_Contracts, eq_checkout.FK_Employees"
				+",clients.Name AS ClientName, contracts.Name AS ContractName, sites.Name AS SiteName"
				+", employees.LastName, employees.FirstName "

				+" FROM eq_vehicles INNER JOIN serialnumbers on eq_vehicles.FK_SerialNumbers=serialnumbers.PK_Index"
				+" INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index"

				+" LEFT JOIN eq_checkout ON eq_checkout.FK_SerialNumbers=eq_vehicles.FK_SerialNumbers"
				+" LEFT JOIN clients ON eq_checkout.FK_Clients=clients.PK_Index"
				+" LEFT JOIN contracts ON eq_checkout.FK_Contracts=contracts.PK_Index"
				+" LEFT JOIN sites ON eq_checkout.FK_Sites=sites.PK_Index"
				+" LEFT JOIN employees ON eq_checkout.FK_Employees=employees.PK_Index"

				+" WHERE serialnumbers.Disposed=@Disposed"
				+" AND eq_vehicles.Status<@Status AND equipment.FK_Divisions=@FK_Divisions";

			Query Qy=new Query(mConnMgr,SQL,"eq_vehicles",false);
			Qy.AddInputParameter("@Disposed",false);
			// Only vehicles whose Status is below 2 are listed.
			Qy.AddInputParameter("@Status",2);
			Qy.AddInputParameter("@FK_Divisions",DivKey);
			
			DataTable Tb=Qy.Run();
			Qy.Close();

			foreach(DataRow Row in Tb.Rows)
			{
				// ShowStats and b_Save_Click later cast the selected item back to this type.
				VehicleEntry.VehicleItem Item=new VehicleEntry.VehicleItem(Row);
				lv_Vehicles.Items.Add(Item);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FuelEntry));
			this.lv_Vehicles = new System.Windows.Forms.ListView();
			this.ch_UnitID = new System.Windows.Forms.ColumnHeader();
			this.ch_Type = new System.Windows.Forms.ColumnHeader();
			this.ch_Location = new System.Windows.Forms.ColumnHeader();
			this.ch_License = new System.Windows.Forms.ColumnHeader();
			this.ch_VIN = new System.Windows.Forms.ColumnHeader();
			this.dt_ActionDate = new System.Windows.Forms.DateTimePicker();
			this.t_Odometer = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.t_Amount = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.t_Gallons = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.l_Price = new System.Windows.Forms.Label();
			this.l_MPG = new System.Windows.Forms.Label();
			this.l_LastOdometer = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.cb_Division = new System.Windows.Forms.ComboBox();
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
            this.ch_VIN});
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
			// dt_ActionDate
			// 
			resources.ApplyResources(this.dt_ActionDate, "dt_ActionDate");
			this.dt_ActionDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_ActionDate.Name = "dt_ActionDate";
			// 
			// t_Odometer
			// 
			resources.ApplyResources(this.t_Odometer, "t_Odometer");
			this.t_Odometer.Name = "t_Odometer";
			this.t_Odometer.TextChanged += new System.EventHandler(this.t_Odometer_TextChanged);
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
			// t_Amount
			// 
			resources.ApplyResources(this.t_Amount, "t_Amount");
			this.t_Amount.Name = "t_Amount";
			this.t_Amount.TextChanged += new System.EventHandler(this.t_Amount_TextChanged);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// t_Gallons
			// 
			resources.ApplyResources(this.t_Gallons, "t_Gallons");
			this.t_Gallons.Name = "t_Gallons";
			this.t_Gallons.TextChanged += new System.EventHandler(this.t_Gallons_TextChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.l_Price);
			this.groupBox1.Controls.Add(this.l_MPG);
			this.groupBox1.Controls.Add(this.l_LastOdometer);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// l_Price
			// 
			resources.ApplyResources(this.l_Price, "l_Price");
			this.l_Price.Name = "l_Price";
			// 
			// l_MPG
			// 
			resources.ApplyResources(this.l_MPG, "l_MPG");
			this.l_MPG.Name = "l_MPG";
			// 
			// l_LastOdometer
			// 
			resources.ApplyResources(this.l_LastOdometer, "l_LastOdometer");
			this.l_LastOdometer.Name = "l_LastOdometer";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Division.FormattingEnabled = true;
			this.cb_Division.Name = "cb_Division";
			this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
			// 
			// FuelEntry
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.cb_Division);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.t_Gallons);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.t_Amount);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.dt_ActionDate);
			this.Controls.Add(this.t_Odometer);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lv_Vehicles);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FuelEntry";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.FuelEntry_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The checks run in order: vehicle, odometer, amount, gallons, then parsing. Each failure
		/// shows a message and returns with the dialog still open. Nothing is written unless every
		/// check passes.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if(lv_Vehicles.SelectedItems.Count==0)
			{
				MessageBox.Show(this,"Please select a vehicle.");
				return;
			}

			if(t_Odometer.Text.Length==0)
			{
				MessageBox.Show(this,"Please specify the odometer.");
				return;
			}
			if(t_Amount.Text.Length==0)
			{
				MessageBox.Show(this,"Please specify the amount.");
				return;
			}
			if(t_Gallons.Text.Length==0)
			{
				MessageBox.Show(this,"Please specify the number of gallons.");
				return;
			}

			int iOdo=0;
			// Non-numeric text or a value beyond the int range throws here; the exception is
			// caught and reported.
			try{iOdo=int.Parse(t_Odometer.Text);}
			catch
			{
				MessageBox.Show(this,"The value for the odometer is invalid.  Please re-enter.");
				return;
			}
			decimal Amount=0.00m;
			// decimal.Parse uses the current culture, so the decimal separator follows the user's
			// settings.
			try{Amount=decimal.Parse(t_Amount.Text);}
			catch
			{
				MessageBox.Show(this,"The value for the amount is invalid.  Please re-enter.");
				return;
			}


			// This cast is reached only after the count check above. MultiSelect is false, so at
			// most one vehicle is selected.
			VehicleEntry.VehicleItem Item=(VehicleEntry.VehicleItem)lv_Vehicles.SelectedItems[0];

			// add to eq_vehmaint
			string SQL="INSERT INTO eq_vehmaint SET FK_EqVehicles=@FK_EqVehicles, Comments=@Comments"
				+",ActionDate=@ActionDate, Odometer=@Odometer, Summary=@Summary"
				+",Amount=@Amount, MaintType=@MaintType"
				+",FK_Clients=@FK_Clients, FK_Contracts=@FK_Contracts, FK_Sites=@FK_Sites, FK_Employees=@FK_Employees";

			// The insert binds Comments to null and takes the four checkout keys straight from the
			// list item.
			NonQuery Qy=new NonQuery(mConnMgr,SQL);
			Qy.AddInputParameter("@FK_EqVehicles",Item.Key);
			Qy.AddInputParameter("@Summary","Refuel");
			Qy.AddInputParameter("@Comments",(PrimaryKey)null);
			Qy.AddInputParameter("@ActionDate",dt_ActionDate.Value);
			Qy.AddInputParameter("@Odometer",iOdo);
			Qy.AddInputParameter("@Amount",Amount);
			Qy.AddInputParameter("@MaintType",1); // maintenance category
			// checkout values, possibly null as well
			Qy.AddInputParameter("@FK_Clients",Item.ClientKey);
			Qy.AddInputParameter("@FK_Contracts",Item.ContractKey);
			Qy.AddInputParameter("@FK_Sites",Item.SiteKey);
			Qy.AddInputParameter("@FK_Employees",Item.EmployeeKey);

			// The same NonQuery object is reused for the update below, so one Close covers both
			// statements.
			Qy.Run("eq_vehmaint");

			// update last fuel odometer and current odometer
			SQL="UPDATE eq_vehicles SET LastFuelOdo=@LastFuelOdo, Odometer=@Odometer WHERE "+PrimaryKey.WhereClause;
			Qy.Reset(SQL);
			// Supplies the parameters that PrimaryKey.WhereClause expects, so only the selected
			// vehicle's row is updated.
			Item.Key.AddWhereParms(Qy);
			Qy.AddInputParameter("@Odometer",iOdo);
			// Both columns get the same reading. The next time this vehicle is loaded, ShowStats
			// measures distance from this refuel.
			Qy.AddInputParameter("@LastFuelOdo",iOdo);
			Qy.Run();
			Qy.Close();

			DialogResult=DialogResult.OK;
			Close();
		}

		private void FuelEntry_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Clears all three labels first, so stale figures never remain. It stops at the first
		/// missing piece, so the last odometer can show without MPG or price. Example: last
		/// odometer 10000, odometer 10300, 12 gallons and amount 42 give MPG 300/12 = 25, shown as
		/// "25" under G2 (two significant digits), and price 3.5, shown as currency.
		/// </summary>
		protected void ShowStats()
		{
			l_LastOdometer.Text="";
			l_MPG.Text="";
			l_Price.Text="";

			if(lv_Vehicles.SelectedItems.Count==0) return;
			VehicleEntry.VehicleItem Item=(VehicleEntry.VehicleItem)lv_Vehicles.SelectedItems[0];
			// A vehicle without last fuel data leaves all three labels blank.
			if(!Item.HasLastFuelInfo) return;
			l_LastOdometer.Text=Item.LastFuelOdo.ToString();
			if(t_Gallons.Text.Length==0) return;
			if(t_Odometer.Text.Length==0) return;
			if(t_Amount.Text.Length==0) return;

			// Unparseable text, and a gallons value of 0 (which makes decimal division throw),
			// both land in the catch block, which blanks MPG and price.
			try
			{
				decimal Gallons=decimal.Parse(t_Gallons.Text);
				decimal Odometer=decimal.Parse(t_Odometer.Text);
				decimal Amount=decimal.Parse(t_Amount.Text);
				decimal MPG=(Odometer-Item.LastFuelOdo)/Gallons;
				decimal Price=Amount/Gallons;
				l_MPG.Text=String.Format("{0:G2}",MPG);
				l_Price.Text=String.Format("{0:C}",Price);
			}
			catch
			{
				l_MPG.Text="";
				l_Price.Text="";
			}
		}

		/// <summary>
		/// Each of the four handlers below only recalculates the statistics.
		/// </summary>
		private void lv_Vehicles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ShowStats();
		}

		private void t_Odometer_TextChanged(object sender, System.EventArgs e)
		{
			ShowStats();
		}

		private void t_Amount_TextChanged(object sender, System.EventArgs e)
		{
			ShowStats();
		}

		private void t_Gallons_TextChanged(object sender, System.EventArgs e)
		{
			ShowStats();
		}

		private void cb_Division_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A user change of division rebuilds the vehicle list for the new division.
			if(mLoading) return; // no reload while the list is being filled
			LoadVehicles();
		}

	}
}
