/*
 * Runs a dialog that checks out equipment to an owner (employee, client, contract or site). The
 * user picks a division and an equipment type, and the dialog lists what can be checked out: one
 * row for each non-disposed serial number that is not already checked out, plus one group row for
 * any remaining units without a listed serial. Selecting a row enables the inputs and shows the
 * default weekly rate. Save inserts an eq_checkout row, writes history and event records for the
 * equipment and the owner, lowers the equipment's Available count, and for a cell phone adds a
 * phonenums row for the owner. The nested list item classes carry the keys, rate and detail text
 * that both the list and the history entries use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Shown as a fixed dialog; Save sets DialogResult OK, and Cancel returns DialogResult.Cancel
	/// through the button's own setting.
	/// </summary>
	public class CheckOut_Equipment : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		/// <summary>
		/// Decides which weekly rate column LoadData reads and which foreign key column the inserts
		/// fill.
		/// </summary>
		private PrimaryKey.EOwner mOwner;
		/// <summary>
		/// Its Index is written as FK_Owner on the checkout and phone rows, and it is passed to
		/// every history call.
		/// </summary>
		private PrimaryKey mOwnerKey;

		private System.Windows.Forms.ComboBox cb_Type;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListView lv_Items;
		private System.Windows.Forms.ColumnHeader ch_Descr;
		private System.Windows.Forms.ColumnHeader ch_Avail;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tb_Comments;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.TextBox tb_Quantity;
		private System.Windows.Forms.DateTimePicker dt_Exp;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox c_Print;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox t_Rate;
		private System.Windows.Forms.Label l_DefRate;
		private System.Windows.Forms.ColumnHeader ch_Detail;
		private System.Windows.Forms.ColumnHeader ch_Detail2;
		private System.Windows.Forms.TextBox t_InvDescr;
		private System.Windows.Forms.ComboBox cb_Division;
		private System.ComponentModel.Container components = null;

		public CheckOut_Equipment(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The fields must be set before LoadDivisions, because that method and the LoadData it
			// triggers read mConnMgr and mOwner.
			this.mConnMgr = inConnMgr;
			this.mOwner = inOwner;
			this.mOwnerKey = inOwnerKey;

			new StringSorter(lv_Items, 0, true);

			// Divisions are filled before the type is set, so the LoadData run caused by the type
			// change finds a selected division.
			LoadDivisions();

			// Setting the index raises SelectedIndexChanged, which calls LoadData; index 0 maps to
			// type -1 there, so no BaseType filter is applied.
			cb_Type.SelectedIndex = 0; // Show all.
			// Expiry defaults to one month from today but stays unchecked, so Save stores a null
			// Exp unless the user ticks the box.
			dt_Exp.Value = DateTime.Today.AddMonths(1);
			dt_Exp.Checked = false;
		}

		/// <summary>
		/// Fills cb_Division with the active divisions the current user may see, sorted by name,
		/// and preselects one.
		/// </summary>
		private void LoadDivisions()
		{
			List<PrimaryKey> all_divisions = this.mConnMgr.GetAllDivisionsForCurrentUser();
			// With no divisions the combo stays empty, and LoadData then returns early on
			// SelectedIndex < 0, leaving the list empty.
			if (all_divisions == null || all_divisions.Count == 0)
				return;

			// Get divisions.
			string select_cmd = "SELECT PK_Index, Name FROM divisions WHERE " + PrimaryKey.BuildList("PK_Index", all_divisions)
				+ "   AND Active=@Active ORDER BY Name";
			// Only active divisions that are also in the user's list are returned, ordered by
			// Name.
			Query qExp = new Query(this.mConnMgr, select_cmd, "divisions", false);
			qExp.AddInputParameter("@Active", true);
			DataTable divs = qExp.Run();
			qExp.Close();

			List<PrimaryKey> emp_divisions = null;
			if (this.mOwner == PrimaryKey.EOwner.eEmployee)
				emp_divisions = this.mConnMgr.GetAllDivisionsForEmployee(this.mOwnerKey);
			int selected_index = 0;
			// For an employee owner with divisions, the preselection is that employee's first
			// division; otherwise it is the division returned by GetDivision. If neither matches a
			// loaded row, index 0 (the first by name) is kept.
			PrimaryKey selected = emp_divisions == null || emp_divisions.Count == 0 ? this.mConnMgr.GetDivision() : emp_divisions[0];

			// Add them.
			foreach (DataRow div in divs.Rows)
			{
				PKListItem new_item = new PKListItem(div, div["Name"] as string);
				this.cb_Division.Items.Add(new_item);
				if (new_item.Key == selected)
					selected_index = this.cb_Division.Items.Count - 1;
			}

			// Setting SelectedIndex raises cb_Division_SelectedIndexChanged, which runs LoadData
			// for the chosen division.
			this.cb_Division.SelectedIndex = selected_index;
		}

		/// <summary>
		/// Rebuilds lv_Items from the database for the selected division and type; it runs every
		/// time either combo changes.
		/// </summary>
		protected void LoadData()
		{
			// The list is cleared first, so each reload replaces the earlier contents instead of
			// appending to them.
			this.lv_Items.Items.Clear();

			if (this.cb_Division.SelectedIndex < 0)
				return;

			PrimaryKey division_key = (this.cb_Division.SelectedItem as PKListItem).Key;

			// The first combo entry means all types, so the combo index is shifted down by one to
			// get BaseType; for example, index 3 filters on BaseType 2.
			int type = cb_Type.SelectedIndex - 1;
			string cmd = "SELECT * FROM equipment WHERE Deprecated=@Deprecated AND FK_Divisions=@FK_Divisions";
			if (type >= 0)
				cmd += " AND BaseType=@BaseType";
			cmd += " ORDER BY Descr";
			Query qExp = new Query(mConnMgr, cmd, "equipment", false);
			qExp.AddInputParameter("@Deprecated", false);
			qExp.AddInputParameter("@FK_Divisions", division_key);
			if (type >= 0)
				qExp.AddInputParameter("@BaseType", type);
			DataTable exp = qExp.Run();
			qExp.Close();

			// The LEFT JOIN makes CheckOutKey non-null only for serials that have an eq_checkout
			// row, which is how checked-out serials are detected below.
			cmd =
				"SELECT serialnumbers.*, eq_checkout.PK_Index AS CheckOutKey" +
					" FROM serialnumbers" +
					" LEFT JOIN eq_checkout" +
					" ON serialnumbers.PK_Index=eq_checkout.FK_SerialNumbers" +
					" WHERE serialnumbers.FK_Equipment=@FK_Equipment AND serialnumbers.Disposed=@Disposed";
			// One Query object is reused for every equipment row, reset before each run, and
			// closed after the loop.
			Query qSerial = new Query(this.mConnMgr, cmd, "serialnumbers" , false);

			foreach (DataRow row in exp.Rows)
			{
				// BaseType is read as a long and then cast to the enum, which chooses the list
				// item subclass below.
				Equipment.EBaseTypes base_type = (Equipment.EBaseTypes)(long)row["BaseType"];
				PrimaryKey key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
				int available = (int)row["Available"];
				string altDescr = null;
				if (!row.IsNull("AltDescr"))
					altDescr = row["AltDescr"] as string;
				double weeklyRate = 0;
				// An employee owner gets Emp_WeeklyRate; every other owner type gets
				// Client_WeeklyRate. A null column leaves the rate at 0, which hides the default
				// rate label.
				if (this.mOwner == PrimaryKey.EOwner.eEmployee)
				{
					object weekly_rate = row["Emp_WeeklyRate"];
					if (!row.IsNull("Emp_WeeklyRate"))
						weeklyRate = (float)weekly_rate;
				}
				else
				{
					object weekly_rate = row["Client_WeeklyRate"];
					if (!row.IsNull("Client_WeeklyRate"))
						weeklyRate = (float)weekly_rate;
				}

				// First, search for available and checked out items.  Listing them by their serial numbers.
				qSerial.Reset(cmd);
				qSerial.AddInputParameter("@FK_Equipment", key.Index);
				qSerial.AddInputParameter("@Disposed", false);
				DataTable serialNumbers = qSerial.Run();
				if (serialNumbers.Rows.Count > 0)
				{
					foreach (DataRow serialRow in serialNumbers.Rows)
					{
						// Every non-disposed serial is subtracted from Available, checked out or
						// not, so what remains counts only units without a serial. Example:
						// Available 5 and three serials, one of them checked out, gives two serial
						// rows and a group row showing 2.
						available--;
						PrimaryKey serialKey = new PrimaryKey(serialRow, PrimaryKey.EOwner.eUnknown);
						if (!serialRow.IsNull("CheckOutKey"))
							continue;				// This item is already checked-out, skip.
						SerialNumberListViewItem lvi = null;
						// Cell phone and vehicle rows each run one extra query per serial to fetch
						// their detail columns.
						switch (base_type)
						{
							case Equipment.EBaseTypes.eCellPhone:
								lvi = new CellPhoneListViewItem(key, row["Descr"] as string, serialKey, serialRow["SerialNumber"] as string, altDescr, this.mConnMgr, weeklyRate);
								break;
							case Equipment.EBaseTypes.eVehicle:
								lvi = new VehicleListViewItem(key, row["Descr"] as string, serialKey, serialRow["SerialNumber"] as string, altDescr, this.mConnMgr, weeklyRate);
								break;
							default:
								lvi = new SerialNumberListViewItem(key, row["Descr"] as string, serialKey, serialRow["SerialNumber"] as string, altDescr, weeklyRate);
								break;
						}
						lv_Items.Items.Add(lvi);
					}
				}

				// Second, add any remaining items as a group item.
				if (available > 0)
				{
					// The group row carries the equipment key, with the leftover count as its
					// Available.
					EquipmentListViewItem lvi = new EquipmentListViewItem(key, row["Descr"] as string, available, weeklyRate);
					lv_Items.Items.Add(lvi);
				}
			}
			qSerial.Close();
		}

		/// <summary>
		/// Disposes the designer's component container along with the form.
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

		/// <summary>
		/// Designer layout code. Text, sizes and positions come from the form's resources, and the
		/// event handlers are wired here. cb_Type gets eight entries, and b_Save is the
		/// AcceptButton.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CheckOut_Equipment));
			cb_Type = new ComboBox();
			label1 = new Label();
			lv_Items = new ListView();
			ch_Descr = new ColumnHeader();
			ch_Detail = new ColumnHeader();
			ch_Detail2 = new ColumnHeader();
			ch_Avail = new ColumnHeader();
			label2 = new Label();
			tb_Quantity = new TextBox();
			tb_Comments = new TextBox();
			label3 = new Label();
			b_Save = new Button();
			b_Cancel = new Button();
			dt_Exp = new DateTimePicker();
			label4 = new Label();
			c_Print = new CheckBox();
			t_Rate = new TextBox();
			label5 = new Label();
			l_DefRate = new Label();
			t_InvDescr = new TextBox();
			cb_Division = new ComboBox();
			SuspendLayout();
			// 
			// cb_Type
			// 
			resources.ApplyResources(cb_Type, "cb_Type");
			cb_Type.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Type.Items.AddRange(new object[] {
            resources.GetString("cb_Type.Items"),
            resources.GetString("cb_Type.Items1"),
            resources.GetString("cb_Type.Items2"),
            resources.GetString("cb_Type.Items3"),
            resources.GetString("cb_Type.Items4"),
            resources.GetString("cb_Type.Items5"),
            resources.GetString("cb_Type.Items6"),
            resources.GetString("cb_Type.Items7")});
			cb_Type.Name = "cb_Type";
			cb_Type.SelectedIndexChanged += new EventHandler(cb_Type_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// lv_Items
			// 
			resources.ApplyResources(lv_Items, "lv_Items");
			lv_Items.AutoArrange = false;
			lv_Items.Columns.AddRange(new ColumnHeader[] {
            ch_Descr,
            ch_Detail,
            ch_Detail2,
            ch_Avail});
			lv_Items.FullRowSelect = true;
			lv_Items.GridLines = true;
			lv_Items.MultiSelect = false;
			lv_Items.Name = "lv_Items";
			lv_Items.UseCompatibleStateImageBehavior = false;
			lv_Items.View = View.Details;
			lv_Items.SelectedIndexChanged += new EventHandler(lv_Items_SelectedIndexChanged);
			// 
			// ch_Descr
			// 
			resources.ApplyResources(ch_Descr, "ch_Descr");
			// 
			// ch_Detail
			// 
			resources.ApplyResources(ch_Detail, "ch_Detail");
			// 
			// ch_Detail2
			// 
			resources.ApplyResources(ch_Detail2, "ch_Detail2");
			// 
			// ch_Avail
			// 
			resources.ApplyResources(ch_Avail, "ch_Avail");
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// tb_Quantity
			// 
			resources.ApplyResources(tb_Quantity, "tb_Quantity");
			tb_Quantity.Name = "tb_Quantity";
			// 
			// tb_Comments
			// 
			resources.ApplyResources(tb_Comments, "tb_Comments");
			tb_Comments.Name = "tb_Comments";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// b_Save
			// 
			resources.ApplyResources(b_Save, "b_Save");
			b_Save.Name = "b_Save";
			b_Save.Click += new EventHandler(b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(b_Cancel, "b_Cancel");
			b_Cancel.DialogResult = DialogResult.Cancel;
			b_Cancel.Name = "b_Cancel";
			// 
			// dt_Exp
			// 
			resources.ApplyResources(dt_Exp, "dt_Exp");
			dt_Exp.Checked = false;
			dt_Exp.Format = DateTimePickerFormat.Short;
			dt_Exp.Name = "dt_Exp";
			dt_Exp.ShowCheckBox = true;
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// c_Print
			// 
			resources.ApplyResources(c_Print, "c_Print");
			c_Print.Checked = true;
			c_Print.CheckState = CheckState.Checked;
			c_Print.Name = "c_Print";
			// 
			// t_Rate
			// 
			resources.ApplyResources(t_Rate, "t_Rate");
			t_Rate.Name = "t_Rate";
			// 
			// label5
			// 
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			// 
			// l_DefRate
			// 
			resources.ApplyResources(l_DefRate, "l_DefRate");
			l_DefRate.Name = "l_DefRate";
			// 
			// t_InvDescr
			// 
			resources.ApplyResources(t_InvDescr, "t_InvDescr");
			t_InvDescr.Name = "t_InvDescr";
			// 
			// cb_Division
			// 
			resources.ApplyResources(cb_Division, "cb_Division");
			cb_Division.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Division.FormattingEnabled = true;
			cb_Division.Name = "cb_Division";
			cb_Division.SelectedIndexChanged += new EventHandler(cb_Division_SelectedIndexChanged);
			// 
			// CheckOut_Equipment
			// 
			AcceptButton = b_Save;
			resources.ApplyResources(this, "$this");
			CancelButton = b_Cancel;
			ControlBox = false;
			Controls.Add(cb_Division);
			Controls.Add(t_InvDescr);
			Controls.Add(l_DefRate);
			Controls.Add(t_Rate);
			Controls.Add(label5);
			Controls.Add(c_Print);
			Controls.Add(dt_Exp);
			Controls.Add(tb_Comments);
			Controls.Add(tb_Quantity);
			Controls.Add(label4);
			Controls.Add(b_Cancel);
			Controls.Add(b_Save);
			Controls.Add(label3);
			Controls.Add(label2);
			Controls.Add(lv_Items);
			Controls.Add(label1);
			Controls.Add(cb_Type);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Name = "CheckOut_Equipment";
			ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();

		}

		/// <summary>
		/// A type change reloads the list for the current division.
		/// </summary>
		private void cb_Type_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadData();
		}

		/// <summary>
		/// A list row for untracked units of one equipment record. It is also built inside every
		/// serial row to hold that row's equipment key and rate.
		/// </summary>
		class EquipmentListViewItem : PKListItem
		{
			private string mDescr;
			private int mAvailable;
			private double mRate;

			public EquipmentListViewItem(PrimaryKey inKey, string inDescr, int inAvailable, double inRate)
				: base(inKey, inDescr)
			{
				this.mDescr = inDescr;
				this.mAvailable = inAvailable;
				this.mRate = inRate;
				UpdateItems();
			}

			public override void UpdateItems()
			{
				// Columns follow the header order: description as the item text, two blank detail
				// columns, then the available count.
				string[] items = new string[3] { "", "", mAvailable.ToString() };
				SetItems(mDescr, items);
			}

			public int Available
			{
				get { return mAvailable; }
			}
			public double Rate
			{
				get { return mRate; }
			}
		}

		/// <summary>
		/// A list row for one serial number. Its own Key is the serial's key, while the nested
		/// mEquipment holds the equipment key with Available 1, so Save and the selection handler
		/// can treat both row kinds through EquipmentListViewItem.
		/// </summary>
		class SerialNumberListViewItem : PKListItem
		{
			private string mSerialNumber;
			private string mDescr;
			private string mAltDescr;
			private EquipmentListViewItem mEquipment;

			public SerialNumberListViewItem(PrimaryKey inKey, string inDescr, PrimaryKey inSNKey, string inSerialNumber, string inAltDescr, double inRate)
				: base(inSNKey, inDescr)
			{
				this.mSerialNumber = inSerialNumber;
				this.mDescr = inDescr;
				this.mAltDescr = inAltDescr;
				// Available is fixed at 1, so asking for more than one unit from a serial row
				// triggers the quantity warning in Save.
				mEquipment = new EquipmentListViewItem(inKey, inDescr, 1, inRate);
				UpdateItems();
			}

			/// <summary>
			/// Subclasses pass their own detail text; the third column always shows the nested
			/// equipment's count of 1.
			/// </summary>
			protected void UpdateItems(string inDetail1, string inDetail2)
			{
				string[] items = new string[3] { inDetail1, inDetail2, mEquipment.Available.ToString() };
				SetItems(mDescr, items);
			}

			public override void UpdateItems()
			{
				UpdateItems(mSerialNumber, "");
			}

			public string SerialNumber
			{
				get { return mSerialNumber; }
			}
			public string Descr
			{
				get { return mDescr; }
			}
			public string AltDescr
			{
				get { return mAltDescr; }
			}
			public EquipmentListViewItem Equipment
			{
				get { return mEquipment; }
			}

			/// <summary>
			/// Text appended to history entries so the record names the specific unit.
			/// </summary>
			public virtual string GetDetailsForHistory()
			{
				return "SN: " + mSerialNumber;
			}
		}

		/// <summary>
		/// A serial row for a cell phone that shows the phone number and private ID from eq_phones.
		/// </summary>
		class CellPhoneListViewItem : SerialNumberListViewItem
		{
			private PrimaryKey mPhoneKey;
			private string mPhoneNumber;
			private string mPrivateID;

			/// <summary>
			/// The base constructor's UpdateItems call already dispatches to this override before
			/// the phone fields are set. That is why UpdateItems is called again at the end, once
			/// the fields hold data.
			/// </summary>
			public CellPhoneListViewItem(PrimaryKey inKey, string inDescr, PrimaryKey inSNKey, string inSerialNumber, string inAltDescr, ConnMgr inConnMgr, double inRate)
				: base(inKey, inDescr, inSNKey, inSerialNumber, inAltDescr, inRate)
			{
				string cmd = "SELECT * FROM eq_phones WHERE FK_SerialNumbers=@FK_SerialNumbers";
				Query qExp = new Query(inConnMgr, cmd, "eq_phones", false);
				qExp.AddInputParameter("@FK_SerialNumbers", inSNKey.Index);
				DataTable exp = qExp.Run();
				qExp.Close();

				// With no eq_phones row, PhoneKey, PhoneNumber and the private ID stay null.
				if (exp.Rows.Count > 0)
				{
					DataRow row = exp.Rows[0];
					mPhoneKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
					PhoneNumFilter.Format(row["PhoneNumber"] as string, out mPhoneNumber, null, false);
					mPrivateID = row["PrivateID"] as string;
				}
				UpdateItems();
			}

			public override void UpdateItems()
			{
				UpdateItems(mPhoneNumber, mPrivateID);
			}

			public PrimaryKey PhoneKey
			{
				get { return mPhoneKey; }
			}
			public string PhoneNumber
			{
				get { return mPhoneNumber; }
			}

			public override string GetDetailsForHistory()
			{
				// Prefixes the phone details to the base "SN:" text, so the serial is also
				// recorded.
				string text = "Phone: " + mPhoneNumber + "  Private ID: " + mPrivateID + "  " + base.GetDetailsForHistory();
				return text;
			}
		}

		/// <summary>
		/// A serial row for a vehicle that shows the license and VIN.
		/// </summary>
		class VehicleListViewItem : SerialNumberListViewItem
		{
			private PrimaryKey mVehicleKey;
			private string mLicense;
			private string mVIN;

			public VehicleListViewItem(PrimaryKey inKey, string inDescr, PrimaryKey inSNKey, string inSerialNumber, string inAltDescr, ConnMgr inConnMgr, double inRate)
				: base(inKey, inDescr, inSNKey, inSerialNumber, inAltDescr, inRate)
			{
				string cmd = "SELECT * FROM eq_vehicles WHERE FK_SerialNumbers=@FK_SerialNumbers";
				Query qExp = new Query(inConnMgr, cmd, "eq_vehicles", false);
				qExp.AddInputParameter("@FK_SerialNumbers", inSNKey.Index);
				DataTable exp = qExp.Run();
				qExp.Close();

				if (exp.Rows.Count > 0)
				{
					DataRow row = exp.Rows[0];
					mVehicleKey = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
					VehicleLicenseFilter.Format(row["License"] as string, out mLicense);
					// The VIN shown is the serial number itself, set only when an eq_vehicles row
					// exists.
					mVIN = inSerialNumber;
				}
				UpdateItems();
			}

			public override void UpdateItems()
			{
				UpdateItems(mLicense, mVIN);
			}

			public PrimaryKey VehicleKey
			{
				get { return mVehicleKey; }
			}
			public override string GetDetailsForHistory()
			{
				// Replaces the base text entirely; the serial still appears, because it is the
				// VIN.
				string text = "License: " + mLicense + "  VIN: " + mVIN;
				return text;
			}
		}

		/// <summary>
		/// Validates the input, then for the selected row inserts the checkout, writes history,
		/// lowers Available and registers a phone number if needed. After that it optionally prints
		/// the report and closes with OK.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if (lv_Items.SelectedItems.Count < 1)
			{
				MessageBox.Show(this, "You must select an item to check out.");
				return;
			}

			int quantity = 0;
			try
			{
				// A parse failure leaves quantity at 0, which the check below rejects the same way
				// as a zero or negative entry.
				quantity = int.Parse(tb_Quantity.Text);
			}
			catch { }
			if (quantity <= 0)
			{
				MessageBox.Show(this, "Invalid quantity.  Please indicate the number of items to checkout.");
				return;
			}

			// MultiSelect is off, so this loop handles at most one row.
			foreach (ListViewItem lvi in lv_Items.SelectedItems)
			{
				EquipmentListViewItem equipLvi = null;
				SerialNumberListViewItem snLvi = null;

				if (lvi is EquipmentListViewItem)
					equipLvi = lvi as EquipmentListViewItem;
				else if (lvi is SerialNumberListViewItem)
				{
					snLvi = lvi as SerialNumberListViewItem;
					equipLvi = snLvi.Equipment;
				}

				// Exceeding the available count only warns; answering Yes continues. For example,
				// quantity 2 on a serial row (Available 1) prompts.
				if (quantity > equipLvi.Available)
					if (MessageBox.Show(this, string.Format("You have chosen to check-out {0} items but there are only {1} items available.  Do you want to continue?", quantity, equipLvi.Available),
						"Invalid Quantity", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
						return;

				// The owner column is appended from mOwner; all four cases bind the same @FK_Owner
				// parameter.
				string cmd = "INSERT eq_checkout SET Date=@Date, FK_Equipment=@FK_Equipment,FK_SerialNumbers=@FK_SerialNumbers, Quantity=@Quantity, Exp=@Exp,WeeklyRate=@WeeklyRate, InvDescr=@InvDescr";
				switch (mOwner)
				{
					case PrimaryKey.EOwner.eEmployee: cmd += ",FK_Employees=@FK_Owner"; break;
					case PrimaryKey.EOwner.eClient: cmd += ",FK_Clients=@FK_Owner"; break;
					case PrimaryKey.EOwner.eContract: cmd += ",FK_Contracts=@FK_Owner"; break;
					case PrimaryKey.EOwner.eSite: cmd += ",FK_Sites=@FK_Owner"; break;
				}
				NonQuery nq = new NonQuery(mConnMgr, cmd);
				nq.AddInputParameter("@Date", DateTime.Today);
				nq.AddInputParameter("@FK_Equipment", equipLvi.Key.Index);
				nq.AddInputParameter("@FK_Owner", mOwnerKey.Index);
				// Group rows store a null serial; serial rows store the serial key's index.
				if (snLvi == null)
					nq.AddInputParameter("@FK_SerialNumbers", null);
				else
					nq.AddInputParameter("@FK_SerialNumbers", snLvi.Key.Index);
				nq.AddInputParameter("@Quantity", quantity);
				if (dt_Exp.Checked)
					nq.AddInputParameter("@Exp", dt_Exp.Value);
				else
					nq.AddInputParameter("@Exp", null);

				double rate = 0;
				// An empty or non-numeric rate stores null; the default shown in l_DefRate is not
				// used here.
				try
				{
					rate = double.Parse(t_Rate.Text);
					nq.AddInputParameter("@WeeklyRate", rate);
				}
				catch
				{
					nq.AddInputParameter("@WeeklyRate", null);
				}

				if (t_InvDescr.Text.Length == 0)
					nq.AddInputParameter("@InvDescr", null);
				else
					nq.AddInputParameter("@InvDescr", t_InvDescr.Text);

				// The new checkout key links the employee and client event records to this
				// checkout.
				PrimaryKey checkOutKey = nq.Run((PrimaryKey)null);

                // Group rows log plain text; serial rows add GetDetailsForHistory to the equipment
                // comment and to the owner history text.
                if (snLvi == null)
                {
                    Equipment.AddHistoryEntry(equipLvi.Key, this.mConnMgr, Equipment.EEvents.eCheckedOut, quantity, tb_Comments.Text, mOwner, mOwnerKey);
                    switch (mOwner)
                    {
                        case PrimaryKey.EOwner.eEmployee:
                            Employee.AddHistoryEntry(mOwnerKey, mConnMgr, Employee.EEvents.eCheckedOutEquipment, "Checked-out " + equipLvi.Text, tb_Comments.Text);
                            Employee.RecordEvent(mOwnerKey, mConnMgr, Employee.EEvents.eCheckedOutEquipment, equipLvi.Text + "\n" + tb_Comments.Text, checkOutKey, PrimaryKey.EOwner.eEquipmentCheckout);
                            break;
                        case PrimaryKey.EOwner.eClient:
                            Client.AddHistoryEntry(mOwnerKey, mConnMgr, Client.EEvents.eCheckedOutEquipment, "Checked-out " + equipLvi.Text, tb_Comments.Text);
                            // Client owners also get an ActionSys event saved with a foreign key
                            // to the checkout.
                            ActionSys.Event evt = new global::HQ.ActionSys.Event(Client.EEvents.eCheckedOutEquipment, mOwnerKey);
                            evt.Comments = equipLvi.Text + " " + tb_Comments.Text;
                            evt.SetForeignKey(checkOutKey, PrimaryKey.EOwner.eEquipmentCheckout);
                            evt.Save(mConnMgr);
                            break;
                        case PrimaryKey.EOwner.eContract:
                            Contract.AddHistoryEntry(mOwnerKey, mConnMgr, Client.EEvents.eCheckedOutEquipment, "Checked-out " + equipLvi.Text, tb_Comments.Text);
                            break;
                        case PrimaryKey.EOwner.eSite:
                            Contract.AddHistoryEntry_Site(mOwnerKey, mConnMgr, Client.EEvents.eCheckedOutEquipment, "Checked-out " + equipLvi.Text, tb_Comments.Text);
                            break;
                    }
                }
                else
                {
                    Equipment.AddHistoryEntry(equipLvi.Key, mConnMgr, Equipment.EEvents.eCheckedOut, quantity, snLvi.GetDetailsForHistory() + " - " + tb_Comments.Text, mOwner, mOwnerKey);
                    switch (mOwner)
                    {
                        case PrimaryKey.EOwner.eEmployee:
                            Employee.AddHistoryEntry(mOwnerKey, mConnMgr, Employee.EEvents.eCheckedOutEquipment, "Checked-out " + equipLvi.Text + " - " + snLvi.GetDetailsForHistory(), tb_Comments.Text);
                            Employee.RecordEvent(mOwnerKey, mConnMgr, Employee.EEvents.eCheckedOutEquipment,
                                equipLvi.Text + " - " + snLvi.GetDetailsForHistory() + "\n" + tb_Comments.Text, checkOutKey, PrimaryKey.EOwner.eEquipmentCheckout);
                            break;
                        case PrimaryKey.EOwner.eClient:
                            Client.AddHistoryEntry(mOwnerKey, mConnMgr, Client.EEvents.eCheckedOutEquipment, "Checked-out " + equipLvi.Text + " - " + snLvi.GetDetailsForHistory(), tb_Comments.Text);
                            ActionSys.Event evt = new global::HQ.ActionSys.Event(Client.EEvents.eCheckedOutEquipment, mOwnerKey);
                            evt.Comments = equipLvi.Text + " " + tb_Comments.Text;
                            evt.SetForeignKey(checkOutKey, PrimaryKey.EOwner.eEquipmentCheckout);
                            evt.Save(mConnMgr);
                            break;
                        case PrimaryKey.EOwner.eContract:
                            Contract.AddHistoryEntry(mOwnerKey, mConnMgr, Client.EEvents.eCheckedOutEquipment, "Checked-out " + equipLvi.Text + " - " + snLvi.GetDetailsForHistory(), tb_Comments.Text);
                            break;
                        case PrimaryKey.EOwner.eSite:
                            Contract.AddHistoryEntry_Site(mOwnerKey, mConnMgr, Client.EEvents.eCheckedOutEquipment, "Checked-out " + equipLvi.Text + " - " + snLvi.GetDetailsForHistory(), tb_Comments.Text);
                            break;
                    }
                }

				// Decrease count of equipment available.
				cmd = "SELECT Available FROM equipment WHERE " + PrimaryKey.WhereClause;
				// The current Available is reread from the database, not from the list, and then
				// written back minus the quantity. For example, 4 with a quantity of 1 becomes 3,
				// and a confirmed over-quantity of 3 against 2 gives -1.
				Query qAvailable = new Query(mConnMgr, cmd, "equipment", false);
				equipLvi.Key.AddWhereParms(qAvailable);
				DataTable availableDt = qAvailable.Run();
				qAvailable.Close();
				int availableVal = (int)availableDt.Rows[0]["Available"];

				cmd = "UPDATE equipment SET Available=@Available WHERE " + PrimaryKey.WhereClause;
				NonQuery nqAvailable = new NonQuery(mConnMgr, cmd);
				equipLvi.Key.AddWhereParms(nqAvailable);
				nqAvailable.AddInputParameter("@Available", availableVal - quantity);
				nqAvailable.Run();
				nqAvailable.Close();

				// Create phone for list view
				if (snLvi != null && snLvi is CellPhoneListViewItem)
				{
					// A checked-out cell phone becomes a valid phone number on the owner's record.
					CellPhoneListViewItem cellLvi = snLvi as CellPhoneListViewItem;

					cmd = "INSERT phonenums SET Descr=@Descr, Number=@Number, Valid=@Valid";
					switch (mOwner)
					{
						case PrimaryKey.EOwner.eEmployee: cmd += ", FK_Employees=@FK_Owner"; break;
						case PrimaryKey.EOwner.eClient: cmd += ", FK_Clients=@FK_Owner"; break;
						case PrimaryKey.EOwner.eContract: cmd += ", FK_Contracts=@FK_Owner"; break;
						case PrimaryKey.EOwner.eSite: cmd += ", FK_Sites=@FK_Owner"; break;
					}
					NonQuery nqPhoneNumbers = new NonQuery(mConnMgr, cmd);
					// Supplies the owner key under the @FK_Owner name that the appended column
					// uses.
					mOwnerKey.AddWhereParms(nqPhoneNumbers, "@FK_Owner");
					// The description is AltDescr when the equipment has one, otherwise the
					// equipment description; the number is stored stripped of formatting.
					nqPhoneNumbers.AddInputParameter("@Descr", cellLvi.AltDescr == null ? cellLvi.Descr : cellLvi.AltDescr);
					nqPhoneNumbers.AddInputParameter("@Number", PhoneNumFilter.Strip(cellLvi.PhoneNumber));
					nqPhoneNumbers.AddInputParameter("@Valid", true);
					nqPhoneNumbers.Exec();
					nqPhoneNumbers.Close();
				}
			}

			// The report is printed once, after the loop, for the whole owner.
			if (c_Print.Checked)
				Equipment.CheckoutReport(mConnMgr, mOwnerKey, mOwner, false);

			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Enables the checkout inputs only while a row is selected; comments and the print box
		/// stay enabled either way.
		/// </summary>
		private void lv_Items_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.lv_Items.SelectedItems.Count == 0)
			{
				b_Save.Enabled = false;
				tb_Quantity.Enabled = false;
				dt_Exp.Enabled = false;
				t_Rate.Enabled = false;
				l_DefRate.Text = "";
				return;
			}

			ListViewItem lvi = this.lv_Items.SelectedItems[0] as ListViewItem;
			EquipmentListViewItem equipLvi = lvi as EquipmentListViewItem;
			// For a serial row, the rate comes from its nested equipment item.
			if (equipLvi == null)
				equipLvi = (lvi as SerialNumberListViewItem).Equipment;

			b_Save.Enabled = true;
			tb_Quantity.Enabled = true;
			dt_Exp.Enabled = true;
			t_Rate.Enabled = true;
			// A zero rate shows nothing; for example, a rate of 25 shows "Default: " followed by
			// 25 in the current culture's currency format.
			if (equipLvi.Rate <= 0)
				l_DefRate.Text = "";
			else
				l_DefRate.Text = string.Format("Default: {0:C2}", equipLvi.Rate);
		}

		/// <summary>
		/// A division change reloads the list under the current type filter.
		/// </summary>
		private void cb_Division_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadData();
		}
	}
}
