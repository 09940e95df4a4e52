/*
 * Shows a dialog for disposing of units of one equipment record and writes the result to the
 * database. The constructor sets up sorting, stores the connection and key, and calls LoadData.
 * LoadData reads the equipment totals, its undisposed serial numbers and its checkout rows,
 * attaches each checkout to its serial number, and fills lb_Items with checkout rows followed by
 * the serial rows left over. The number of units covered by neither, mNonSerialQuantity, caps the
 * quantity box through its Leave handler. b_Dispose_Click handles each checked row, lowers
 * Quantity and Available by the checked rows plus the typed quantity, and closes with OK.
 */
using HQ;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Summary description for Dispose.
	/// </summary>
	public class Dispose_EquipmentX:Form
	{
		private System.Windows.Forms.Label label2;

		private System.Windows.Forms.Label label4;

		private System.Windows.Forms.Label label6;

		private System.Windows.Forms.Label label7;

		private System.Windows.Forms.Button b_Dispose;

		private System.Windows.Forms.Button b_Cancel;

		private System.Windows.Forms.Label l_Quantity;

		private System.Windows.Forms.Label l_Available;

		private System.Windows.Forms.TextBox tb_QuantityToDispose;

		private System.Windows.Forms.Label l_Assigned;
		private System.Windows.Forms.Label label8;

		private System.Windows.Forms.Label l_Descr;
		private System.Windows.Forms.ListView lb_Items;
		private System.Windows.Forms.ColumnHeader ch_Employee;
		private System.Windows.Forms.ColumnHeader ch_Details;
        private System.Windows.Forms.ColumnHeader ch_TermDate;
		private System.Windows.Forms.ColumnHeader ch_Qty;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private ConnMgr mConnMgr = null;
		private PrimaryKey mKey = null;
		private int mQuantity = 0;
		/// <summary>
		/// Units that are neither checked out nor backed by an undisposed serial number. It starts
		/// at mQuantity in LoadData and drops by one per checkout row and per unmatched serial, and
		/// it is the upper bound the Leave handler puts on the quantity box.
		/// </summary>
		private int mNonSerialQuantity;
		private int mAvailable = 0;
		/// <summary>
		/// Derived in LoadData as mQuantity minus mAvailable and shown in l_Assigned.
		/// </summary>
		private int mAssigned = 0;

		/// <summary>
		/// With a null key, LoadData returns at once, so the labels and list stay empty.
		/// </summary>
		public Dispose_EquipmentX(ConnMgr inConnMgr, PrimaryKey inKey)

		{

			//

			// Required for Windows Form Designer support

			//

			InitializeComponent();

			StringSorter lStringSorter = new HQ.StringSorter(true);
			lStringSorter.SetAltColumn(0);
			// Sorting for lb_Items: column 3, the term date column, gets a date sorter and column
			// 0 a string sorter, and sorting starts on column 0.
			MultiSorter lMultiSorter = new MultiSorter(lb_Items, 3, new DateSorter(new int[] { 3 }), 0, lStringSorter);
			lMultiSorter.Column = 0;

			mConnMgr = inConnMgr;
			mKey = inKey;

			// The Leave handler below also clamps whatever this box holds.
			new DigitFilter(tb_QuantityToDispose);
			// Runs last because it reads both mConnMgr and mKey.
			LoadData();

		}

		/// <summary>
		/// b_Dispose_Click lowers this and Available before it closes, so after an OK result the
		/// caller reads the counts written to the equipment row.
		/// </summary>
		public int Quantity
			{
			get { return(mQuantity); }
			}

		public int Available
			{
			get { return(mAvailable); }
			}

		private void LoadData()

		{
			if (mKey == null)
				return;

			string lSQL = "SELECT * FROM equipment "
						+		  "WHERE " + PrimaryKey.WhereClause;

			Query lQuery = new Query(mConnMgr, lSQL, "equipment");
			mKey.AddWhereParms(lQuery);

			DataTable lDataTable = lQuery.Run();
			lQuery.Close();

			// If the key matches no equipment row, indexing Rows[0] throws.
			DataRow lDataRow = lDataTable.Rows[0];

			int lDBQuantity;

			if (lDataRow.IsNull("Quantity"))
				throw new Exception("Dispose_EquipmentX::LoadData - Quantity is null");

			if (lDataRow.IsNull("Available"))
				throw new Exception("Dispose_EquipmentX::LoadData - Available is null");

			// Unboxing casts must match the stored type exactly: Quantity and Available must come
			// back as Int32 and BaseType as Int64, or the cast throws InvalidCastException.
			lDBQuantity = (int) lDataRow["Quantity"];
			mAvailable = (int) lDataRow["Available"];
			mQuantity = lDBQuantity;
			// For example, Quantity 10 and Available 7 give 3 assigned.
			mAssigned = mQuantity - mAvailable;
			l_Descr.Text = lDataRow["Descr"] as string;
			l_Quantity.Text = mQuantity.ToString();
			l_Available.Text = mAvailable.ToString();
			l_Assigned.Text = mAssigned.ToString();

			Equipment.EBaseTypes lBaseType = (Equipment.EBaseTypes)(long)lDataRow["BaseType"];

			// Find serialized items
			lSQL = "SELECT serialnumbers.*, Disposable FROM serialnumbers " +
							"INNER JOIN equipment ON serialnumbers.FK_Equipment=equipment.PK_Index " +
							"WHERE FK_Equipment=@FK_Equipment " +
							"AND Disposed=@Disposed " +
							"ORDER BY SerialNumber";

			lQuery = new Query(mConnMgr, lSQL, "serialnumbers");
			lQuery.AddInputParameter("@FK_Equipment", mKey.Index);
			lQuery.AddInputParameter("@Disposed", false);

			DataTable lSerialNumbers = lQuery.Run();
			lQuery.Close();

			ArrayList lSerialNumberListViewItems = new ArrayList();

			foreach (DataRow lRow in lSerialNumbers.Rows)
			{
				PrimaryKey lSerialNumberKey = new PrimaryKey(lRow, PrimaryKey.EOwner.eUnknown);
				SerialNumberListViewItem lSerialNumberListViewItem = null;
				string lSerialNumber = lRow["SerialNumber"] as string;
				bool lDisposable = Query.ExtractBool(lRow, "Disposable", false);

				// The base type picks the row class. Phone and vehicle rows each run one more
				// query for their details, and any other value, known or not, falls to the plain
				// serial row.
				switch (lBaseType)
				{
					case Equipment.EBaseTypes.eCellPhone:
						lSerialNumberListViewItem = new PhoneListViewItem(lSerialNumberKey,
							lSerialNumber, lDisposable, mConnMgr);
						break;

					case Equipment.EBaseTypes.eVehicle:
						lSerialNumberListViewItem = new VehicleListViewItem(lSerialNumberKey,
							lSerialNumber, lDisposable, mConnMgr);
						break;

					case Equipment.EBaseTypes.eGeneral:
					default:
						lSerialNumberListViewItem = new SerialNumberListViewItem(lSerialNumberKey,
							lSerialNumber, lDisposable);
						break;
				}

				lSerialNumberListViewItems.Add(lSerialNumberListViewItem);
			}

			// Example: Quantity 10, 3 checkout rows, and 4 serials of which 1 is attached to a
			// checkout leaves 10 - 3 - 3 = 4 units with no row in the list.
			mNonSerialQuantity = mQuantity;

			// Find checked-out items
			lSQL = "SELECT eq_checkout.*, "
						 + "employees.FirstName, "
						 + "employees.LastName, "
						 + "employees.TermDate,"
						+"employees.Classification, "
						 + "employees.Status,"
						 + "clients.Name AS ClientName, "
						 + "contracts.Name AS ContractName, "
						 + "sites.Name AS SiteName "

						 + "FROM eq_checkout "
						 + "LEFT JOIN employees "
						 +		  "ON eq_checkout.FK_Employees=employees.PK_Index "
						 + "LEFT JOIN clients "
						 +		  "ON eq_checkout.FK_Clients=clients.PK_Index "
						 + "LEFT JOIN contracts "
						 +		  "ON eq_checkout.FK_Contracts=contracts.PK_Index "
						 + "LEFT JOIN sites "
						 +		  "ON eq_checkout.FK_Sites=sites.PK_Index "

						 + "WHERE FK_Equipment=@FK_Equipment "
						 + "ORDER BY LastName, FirstName, ClientName, ContractName, SiteName";

			lQuery = new Query(mConnMgr, lSQL, "eq_checkout");
			lQuery.AddInputParameter("@FK_Equipment", mKey.Index);

			DataTable lDataTable2 = lQuery.Run();
			lQuery.Close();

			foreach (DataRow lRow in lDataTable2.Rows)
			{
				PrimaryKey lKey = new PrimaryKey(lRow, PrimaryKey.EOwner.eUnknown);
				CheckOutListViewItem lCheckOutListViewItem = null;

				// A null checkout quantity is shown as 0.
				int lQuantity = lRow.IsNull("Quantity") ? 0 : (int)lRow["Quantity"];

				// The first non-null foreign key wins, in the order employee, client, contract,
				// site. A row with none of them gets no list item but is still counted by the
				// decrement below.
				if (!lRow.IsNull("FK_Employees"))
				{
					PrimaryKey lOtherKey = new PrimaryKey(lRow, "FK_Employees", PrimaryKey.EOwner.eUnknown);
					System.Data.DataRow lreader = lRow;
					DateTime? lTermDate = null;
					string lName = string.Format("{0}, {1}", lreader["LastName"], lreader["FirstName"]);
					// Unboxes as Int64 first, then narrows, since the boxed value must be unboxed
					// to its own type.
					int lClassification = (int)(long)lreader["Classification"];
					Employee.EStatus lStatus = (Employee.EStatus)(int)(long)lreader["Status"];
					// A term date is shown only for classification 200, inactive status and a
					// non-null TermDate. Otherwise the column stays blank.
					if (lClassification == 200 && lStatus == Employee.EStatus.eInactive && !lreader.IsNull("TermDate"))
					{
						lTermDate = ((System.DateTime)lreader["TermDate"]);
					}
					lCheckOutListViewItem = new CheckOutListViewItem(lKey, lOtherKey,
						  CheckOutListViewItem.ETable.eEmployee, lQuantity,
						  lName, lTermDate);
				}
				else if (!lRow.IsNull("FK_Clients"))
				{
					PrimaryKey lOtherKey = new PrimaryKey(lRow, "FK_Clients", PrimaryKey.EOwner.eUnknown);
					System.Data.DataRow lreader = lRow;
					lCheckOutListViewItem = new CheckOutListViewItem(lKey, lOtherKey,
						 CheckOutListViewItem.ETable.eClient, lQuantity,
					   lreader["ClientName"] as string, null);
				}
				else if (!lRow.IsNull("FK_Contracts"))
				{
					PrimaryKey lOtherKey = new PrimaryKey(lRow, "FK_Contracts", PrimaryKey.EOwner.eUnknown);
					System.Data.DataRow lreader = lRow;
					lCheckOutListViewItem = new CheckOutListViewItem(lKey, lOtherKey,
						CheckOutListViewItem.ETable.eContract, lQuantity,
						lreader["ContractName"] as string, null);
				}
				else if (!lRow.IsNull("FK_Sites"))
				{
					PrimaryKey lOtherKey = new PrimaryKey(lRow, "FK_Sites", PrimaryKey.EOwner.eUnknown);
					System.Data.DataRow lreader = lRow;
					lCheckOutListViewItem = new CheckOutListViewItem(lKey, lOtherKey,
						CheckOutListViewItem.ETable.eSite, lQuantity,
						lreader["SiteName"] as string, null);
				}

				if (lCheckOutListViewItem != null)
				{
					lb_Items.Items.Add(lCheckOutListViewItem);

					// Moves the matching serial out of the free list and into the checkout row, so
					// it is not listed a second time as its own row.
					if (!lRow.IsNull("FK_SerialNumbers"))
					{
						PrimaryKey lSerialNumberKey =
							new PrimaryKey(lRow, "FK_SerialNumbers", PrimaryKey.EOwner.eUnknown);

						foreach (SerialNumberListViewItem lSerialNumberListViewItem in lSerialNumberListViewItems)
						{
							if (lSerialNumberListViewItem.Key == lSerialNumberKey)
							{
								// The break right after Remove ends the loop before the ArrayList
								// enumerator advances, which would throw once the list has
								// changed.
								lSerialNumberListViewItems.Remove(lSerialNumberListViewItem);

								lCheckOutListViewItem.SerialNumber = lSerialNumberListViewItem;
								break;
							}
						}
					}
				}

				// Counted for every checkout row, whether or not it carries a serial or produced a
				// list item.
				mNonSerialQuantity--;
			}

			// Serials still in the list are not attached to any checkout row and are added as
			// standalone rows.
			foreach (SerialNumberListViewItem lSerialNumberListViewItem in lSerialNumberListViewItems)
			{
				lb_Items.Items.Add(lSerialNumberListViewItem);

				mNonSerialQuantity--;
			}

			// With no free units left, there is nothing to type a quantity for.
			if (mNonSerialQuantity == 0)
			{
				tb_QuantityToDispose.Enabled = false;
			}

			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed components are released only on an explicit dispose, not from the finalizer
			// path.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dispose_EquipmentX));
			this.l_Descr = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.l_Quantity = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.l_Available = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.tb_QuantityToDispose = new System.Windows.Forms.TextBox();
			this.b_Dispose = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.l_Assigned = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.lb_Items = new System.Windows.Forms.ListView();
			this.ch_Employee = new System.Windows.Forms.ColumnHeader();
			this.ch_Qty = new System.Windows.Forms.ColumnHeader();
			this.ch_Details = new System.Windows.Forms.ColumnHeader();
			this.ch_TermDate = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
			//
			// l_Descr
			//
			resources.ApplyResources(this.l_Descr, "l_Descr");
			this.l_Descr.Name = "l_Descr";
			//
			// label2
			//
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			//
			// l_Quantity
			//
			resources.ApplyResources(this.l_Quantity, "l_Quantity");
			this.l_Quantity.Name = "l_Quantity";
			//
			// label4
			//
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			//
			// l_Available
			//
			resources.ApplyResources(this.l_Available, "l_Available");
			this.l_Available.Name = "l_Available";
			//
			// label6
			//
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			//
			// label7
			//
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			//
			// tb_QuantityToDispose
			//
			resources.ApplyResources(this.tb_QuantityToDispose, "tb_QuantityToDispose");
			this.tb_QuantityToDispose.Name = "tb_QuantityToDispose";
			this.tb_QuantityToDispose.Leave += new System.EventHandler(this.tb_QuantityToDispose_Leave);
			//
			// b_Dispose
			//
			resources.ApplyResources(this.b_Dispose, "b_Dispose");
			this.b_Dispose.Name = "b_Dispose";
			this.b_Dispose.Click += new System.EventHandler(this.b_Dispose_Click);
			//
			// b_Cancel
			//
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			//
			// l_Assigned
			//
			resources.ApplyResources(this.l_Assigned, "l_Assigned");
			this.l_Assigned.Name = "l_Assigned";
			//
			// label8
			//
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			//
			// lb_Items
			//
			resources.ApplyResources(this.lb_Items, "lb_Items");
			this.lb_Items.CheckBoxes = true;
			this.lb_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Employee,
            this.ch_Qty,
            this.ch_Details,
            this.ch_TermDate});
			this.lb_Items.FullRowSelect = true;
			this.lb_Items.GridLines = true;
			this.lb_Items.Name = "lb_Items";
			this.lb_Items.UseCompatibleStateImageBehavior = false;
			this.lb_Items.View = System.Windows.Forms.View.Details;
			//
			// ch_Employee
			//
			resources.ApplyResources(this.ch_Employee, "ch_Employee");
			//
			// ch_Qty
			//
			resources.ApplyResources(this.ch_Qty, "ch_Qty");
			//
			// ch_Details
			//
			resources.ApplyResources(this.ch_Details, "ch_Details");
			//
			// ch_TermDate
			//
			resources.ApplyResources(this.ch_TermDate, "ch_TermDate");
			//
			// Dispose_EquipmentX
			//
			this.AcceptButton = this.b_Dispose;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.Controls.Add(this.lb_Items);
			this.Controls.Add(this.l_Assigned);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Dispose);
			this.Controls.Add(this.tb_QuantityToDispose);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.l_Available);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.l_Quantity);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.l_Descr);
			this.Name = "Dispose_EquipmentX";
            this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// List row for one undisposed serial number. Its four cells follow the list's columns:
		/// name, quantity, details and term date.
		/// </summary>
		protected class SerialNumberListViewItem:PKListItem
		{
			protected string mSerialNumber;
			protected bool mDisposable;

			/// <summary>
			/// UpdateItems is virtual. When this constructor runs for a subclass, the subclass
			/// ToString runs before the subclass fields are set, so its text holds blanks until the
			/// subclass constructor calls UpdateItems again.
			/// </summary>
			public SerialNumberListViewItem(PrimaryKey inKey, string inSerialNumber, bool inDisposable):base(inKey)
			{
				mSerialNumber = inSerialNumber;
				mDisposable = inDisposable;
				UpdateItems();
			}

			public string SerialNumber
			{
				get {  return(mSerialNumber); }
			}

			public bool Disposable
			{
				get { return(mDisposable); }
			}

			public override string ToString()
			{
				return("SN: " + mSerialNumber);
			}

			public override void UpdateItems()
			{
				string[] lItems = new string[4];

				lItems[0] = "";
				// Each serial row stands for exactly one unit.
				lItems[1] = "1";
				lItems[2] = ToString();
				lItems[3] = "";

				SetItems(lItems);
			}
		}

		protected class PhoneListViewItem:SerialNumberListViewItem
		{
			private string mPhoneNumber;
			private string mPrivateID;
			private PrimaryKey mPhoneKey;

			/// <summary>
			/// Runs a query per phone row. If no eq_phones row exists, the key, number and ID stay
			/// null and the cells keep the text set by the base constructor.
			/// </summary>
			public PhoneListViewItem(PrimaryKey inKey, string inSerialNumber, bool inDisposable, ConnMgr inConnMgr):base(inKey, inSerialNumber, inDisposable)
			{
				string lSQL = "SELECT PK_Index, PhoneNumber, PrivateID FROM eq_phones "
							+ "WHERE FK_SerialNumbers=@FK_SerialNumbers";

				Query lQuery = new Query(inConnMgr, lSQL, "eq_phones");
				lQuery.AddInputParameter("@FK_SerialNumbers", inKey.Index);

				DataTable lDataTable = lQuery.Run();
				lQuery.Close();

				if (lDataTable.Rows.Count > 0)
				{
					mPhoneKey = new PrimaryKey(lDataTable.Rows[0], PrimaryKey.EOwner.eUnknown);

					PhoneNumFilter.Format(lDataTable.Rows[0]["PhoneNumber"] as string,
						out mPhoneNumber, null, false);

					mPrivateID = lDataTable.Rows[0]["PrivateID"] as string;

					// Rebuilds the cells now that the phone fields are filled in.
					UpdateItems();
				}
			}

			public PrimaryKey PhoneKey
			{
				get { return(mPhoneKey); }
			}

			public string PhoneNumber
			{
				get { return(mPhoneNumber); }
			}

			public override string ToString()
			{
				return(string.Format("Phone: {0}  {1}  (SN: {2})", mPhoneNumber, mPrivateID, mSerialNumber));
			}
		}

		protected class VehicleListViewItem:SerialNumberListViewItem
		{
			private string mLicenseNumber;
			private PrimaryKey mVehicleKey;

			/// <summary>
			/// Same pattern as the phone row, reading the License column from eq_vehicles.
			/// </summary>
			public VehicleListViewItem(PrimaryKey inKey, string inSerialNumber, bool inDisposable, ConnMgr inConnMgr):base(inKey, inSerialNumber, inDisposable)
			{
				string lSQL = "SELECT * FROM eq_vehicles WHERE FK_SerialNumbers=@FK_SerialNumbers";

				Query lQuery = new Query(inConnMgr, lSQL, "eq_vehicles");
				lQuery.AddInputParameter("@FK_SerialNumbers", inKey.Index);

				DataTable lDataTable = lQuery.Run();
				lQuery.Close();

				if (lDataTable.Rows.Count > 0)
				{
					mVehicleKey = new PrimaryKey(lDataTable.Rows[0], PrimaryKey.EOwner.eUnknown);

					VehicleLicenseFilter.Format(lDataTable.Rows[0]["License"] as string, out mLicenseNumber);

					UpdateItems();
				}
			}

			public PrimaryKey VehicleKey
			{
				get { return(mVehicleKey); }
			}

			public string LicenseNumber
			{
				get { return(mLicenseNumber); }
			}

			public override string ToString()
			{
				return(string.Format("License: {0}  VIN: {1}", mLicenseNumber, mSerialNumber));
			}
		}

		/// <summary>
		/// List row for one eq_checkout record, tied to the employee, client, contract or site
		/// named in its foreign key.
		/// </summary>
		protected class CheckOutListViewItem : PKListItem
		{
			private PrimaryKey mOtherKey;// Key to Employee, Client or Site
			private ETable mTable;
			private int mQuantity;
			private string mName;
			private DateTime? mTermDate;
			/// <summary>
			/// Set by LoadData after construction, when a checkout carries a serial number that is
			/// still undisposed.
			/// </summary>
			private SerialNumberListViewItem mSerialNumber;

			public CheckOutListViewItem(PrimaryKey inKey,
				 PrimaryKey inOtherKey, ETable inTable, int inQuantity, 
				 string inName, DateTime? inTermDate)
				: base(inKey)
			{
				mOtherKey = inOtherKey;
				mTable = inTable;
				mQuantity = inQuantity;
				mName = inName;
				mTermDate = inTermDate;
				UpdateItems();
			}

			public PrimaryKey OtherKey
			{
				get { return (mOtherKey); }
			}

			public ETable Table
			{
				get { return (mTable); }
			}

			public SerialNumberListViewItem SerialNumber
			{
				get { return (mSerialNumber); }
				// Rebuilds the cells so the details column shows the attached serial's text.
				set
				{
					mSerialNumber = value;
					UpdateItems();
				}
			}

			public override string ToString()
			{
				if (mSerialNumber == null)
					return ("Qty. " + mQuantity.ToString() + " - " + mName);
				else
					return ("Qty. " + mQuantity.ToString() + " - " + mName + " (" + mSerialNumber.ToString() + ")");
			}

			public override void UpdateItems()
			{
				string[] lItems = new string[4];

				lItems[0] = mName;
				lItems[1] = mQuantity.ToString();
				lItems[2] = mSerialNumber == null ? "" : mSerialNumber.ToString();
				// A term date is present only in the employee case selected in LoadData.
				lItems[3] = mTermDate == null ? "" : ((DateTime)mTermDate).ToShortDateString();

				SetItems(lItems);
			}

			/// <summary>
			/// Records which foreign key column LoadData found filled, and decides which history is
			/// written on disposal.
			/// </summary>
			public enum ETable
			{
				eEmployee,
				eClient,
				eContract,
				eSite
			}
		}

		private void b_Dispose_Click(object sender, System.EventArgs e)
		{
			string lSQL;
			int lDisposedCount = 0;
			int lCheckedDisposedCount = 0;

			int lQuantityToDispose = 0;
			try
			{
				// If parsing fails, the value stays 0, so empty or non-numeric text disposes no
				// unserialized units.
				lQuantityToDispose = int.Parse(tb_QuantityToDispose.Text);
			}
			catch
			{
			}

			// Total units to remove: starts at the typed quantity and gains one per checked row.
			int lCount = lQuantityToDispose;

			foreach (object lObject in lb_Items.CheckedItems)
			{
				SerialNumberListViewItem lSerialNumberListViewItem = null;
				CheckOutListViewItem lCheckOutListViewItem = null;

				if (lObject is CheckOutListViewItem)
				{
					lCheckOutListViewItem = lObject as CheckOutListViewItem;
					lSerialNumberListViewItem = lCheckOutListViewItem.SerialNumber;
				}
				else if (lObject is SerialNumberListViewItem)
					lSerialNumberListViewItem = lObject as SerialNumberListViewItem;

				if (lSerialNumberListViewItem != null)
				{
					// Vehicle and phone serials are kept and flagged Disposed, which LoadData
					// filters out. Other serial rows are deleted.
					if (lObject is VehicleListViewItem || lObject is PhoneListViewItem)
					{
						lSQL = "UPDATE serialnumbers SET Disposed=@Disposed WHERE " + PrimaryKey.WhereClause;

						NonQuery lNonQuery = new NonQuery(mConnMgr, lSQL);
						lSerialNumberListViewItem.Key.AddWhereParms(lNonQuery);
						lNonQuery.AddInputParameter("@Disposed", true);
						lNonQuery.Run();
						lNonQuery.Close();
					}
					else
					{
						lSQL = "DELETE FROM serialnumbers WHERE " + PrimaryKey.WhereClause;

						NonQuery lNonQuery = new NonQuery(mConnMgr, lSQL);
						lSerialNumberListViewItem.Key.AddWhereParms(lNonQuery);
						lNonQuery.Run();
						lNonQuery.Close();
					}

					// Each serial gets its own history entry with a quantity of 1.
					Equipment.AddHistoryEntry(mKey, mConnMgr, Equipment.EEvents.eDisposed, 1, "SN: " + lSerialNumberListViewItem.SerialNumber);

					lDisposedCount++;
				}

				// Client and employee checkouts get check-in history first. Contract and site
				// checkouts get none. The checkout row is deleted in every case.
				if (lCheckOutListViewItem != null)
				{
					if (lCheckOutListViewItem.Table == CheckOutListViewItem.ETable.eEmployee)
					{
						if (lSerialNumberListViewItem == null)
							Employee.AddHistoryEntry(lCheckOutListViewItem.OtherKey, mConnMgr, Employee.EEvents.eCheckedInEquipment, "Checked-in " + l_Descr.Text, "Auto-check-in while disposing of equipment");
						else
							Employee.AddHistoryEntry(lCheckOutListViewItem.OtherKey, mConnMgr, Employee.EEvents.eCheckedInEquipment, "Checked-in " + l_Descr.Text + " (SN: " + lSerialNumberListViewItem.SerialNumber + ")", "Auto-check-in while disposing of equipment");

						// Besides the history entry, employees also get a recorded event, and
						// clients get an ActionSys event below.
						Employee.RecordEvent(lCheckOutListViewItem.OtherKey, mConnMgr, Employee.EEvents.eCheckedInEquipment, l_Descr.Text + ": Auto-check-in while disposing of equipment");

					}
					else if (lCheckOutListViewItem.Table == CheckOutListViewItem.ETable.eClient)
					{
						if (lSerialNumberListViewItem == null)
							Client.AddHistoryEntry(lCheckOutListViewItem.OtherKey, mConnMgr, Client.EEvents.eCheckedInEquipment, "Checked-in " + l_Descr.Text, "Auto-check-in while disposing of equipment");
						else
							Client.AddHistoryEntry(lCheckOutListViewItem.OtherKey, mConnMgr, Client.EEvents.eCheckedInEquipment, "Checked-in " + l_Descr.Text + " (SN: " + lSerialNumberListViewItem.SerialNumber + ")", "Auto-check-in while disposing of equipment");

						new HQ.ActionSys.Event(Client.EEvents.eCheckedInEquipment, lCheckOutListViewItem.OtherKey) { Comments = l_Descr.Text + ": Auto-check-in while disposing of equipment" }.Save(mConnMgr);
					}

					lSQL = "DELETE FROM eq_checkout WHERE " + PrimaryKey.WhereClause;

					NonQuery lNonQuery2 = new NonQuery(mConnMgr, lSQL);
					lCheckOutListViewItem.Key.AddWhereParms(lNonQuery2);
					lNonQuery2.Run();
					lNonQuery2.Close();

					lCheckedDisposedCount++;
				}

				lCount++;
			}


			// Example: Quantity 8, Available 5, typed 2, one checked checkout and one checked free
			// serial give lCount 4, so Quantity becomes 4 and Available becomes 5 - 4 + 1 = 2.
			if (lCount > 0)
			{
				mQuantity -= lCount;
				// Checked checkout units were already excluded from Available, so they are added
				// back after the full count is subtracted.
				mAvailable = mAvailable - lCount + lCheckedDisposedCount;
				lSQL = "UPDATE equipment SET Quantity=@Quantity, Available=@Available WHERE " + PrimaryKey.WhereClause;

				NonQuery lNonQuery = new NonQuery(mConnMgr, lSQL);
				mKey.AddWhereParms(lNonQuery);
				lNonQuery.AddInputParameter("@Quantity", mQuantity);
				lNonQuery.AddInputParameter("@Available", mAvailable);
				lNonQuery.Run();
				lNonQuery.Close();

				// Units without a serial, which are the typed quantity plus checked checkouts with
				// no serial, share one history entry.
				if (lCount - lDisposedCount > 0)
					Equipment.AddHistoryEntry(mKey, mConnMgr, Equipment.EEvents.eDisposed, lCount - lDisposedCount, null);
			}

			// The dialog closes with OK even when nothing was checked and the quantity is 0.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void lb_Items_ItemCheck(object sender, ItemCheckEventArgs e)
		{
		}

		/// <summary>
		/// Example: with 4 free units, typing 9 becomes 4 and a negative value clears the box.
		/// Unparsable text gives 0 and leaves the box unchanged.
		/// </summary>
		private void tb_QuantityToDispose_Leave(object sender, EventArgs e)
		{
			int lQuantity = 0;

			try
			{
				lQuantity = int.Parse(tb_QuantityToDispose.Text);
			}
			catch
			{
			}

			if (lQuantity > mNonSerialQuantity)
				tb_QuantityToDispose.Text = mNonSerialQuantity.ToString();

			if (lQuantity < 0)
				tb_QuantityToDispose.Text = "";
		}
	}
}
