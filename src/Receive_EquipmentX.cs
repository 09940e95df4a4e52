/*
 * Receives serialized equipment. The user builds a list of serial numbers with Add and Remove.
 * Saving inserts one serialnumbers row per entry, each with its own received history entry, then
 * raises the equipment's Quantity and Available by the number of entries. DoAdd, DoRemove,
 * SaveSerialNumbers and DoSave are virtual, and SetTitle and ListView are protected, so a derived
 * form can replace each step. The dialog closes with OK only when DoSave returns true, which the
 * base version always does.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

namespace HQ
{
	public class Receive_EquipmentX : System.Windows.Forms.Form
	{
		protected PrimaryKey mKey;
		protected ConnMgr mConnMgr;
		/// <summary>
		/// Both totals stay 0 unless DoSave updates the equipment row.
		/// </summary>
		private int mQuantity;
		private int mAvailable;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ListView lv_Items;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Remove;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private Receive_EquipmentX()
		{
		}

		public Receive_EquipmentX(ConnMgr inConnMgr, PrimaryKey inKey, string inDescr)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr=inConnMgr;
			mKey=inKey;
			SetTitle("Receive "+inDescr);
		}

		public int Quantity {get{return mQuantity;}}
		public int Available {get{return mAvailable;}}

		protected void SetTitle(string inTitle)
		{
			Text=inTitle;
		}

		/// <summary>
		/// Gives derived forms access to the serial-number list.
		/// </summary>
		protected ListView ListView{get{return lv_Items;}}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Receive_EquipmentX));
			this.lv_Items = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.b_Add = new System.Windows.Forms.Button();
			this.b_Remove = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lv_Items
			// 
			resources.ApplyResources(this.lv_Items, "lv_Items");
			this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.lv_Items.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lv_Items.Name = "lv_Items";
			this.lv_Items.UseCompatibleStateImageBehavior = false;
			this.lv_Items.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// b_Add
			// 
			resources.ApplyResources(this.b_Add, "b_Add");
			this.b_Add.Name = "b_Add";
			this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
			// 
			// b_Remove
			// 
			resources.ApplyResources(this.b_Remove, "b_Remove");
			this.b_Remove.Name = "b_Remove";
			this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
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
			// Receive_EquipmentX
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Remove);
			this.Controls.Add(this.b_Add);
			this.Controls.Add(this.lv_Items);
			this.Name = "Receive_EquipmentX";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Cancel adds nothing. Otherwise the typed text is added as it stands, with no check for
		/// blank or repeated serial numbers.
		/// </summary>
		protected virtual void DoAdd()
		{
			GetString GS=new GetString(GetString.EButtonStyle.eOKCancel,"Enter Serial Number",
				"Enter the serial number of the new item:",null);
			if(GS.ShowDialog(this)==DialogResult.Cancel) return;

			lv_Items.Items.Add(GS.String);
		}

		private void b_Add_Click(object sender, System.EventArgs e)
		{
			DoAdd();
		}

		/// <summary>
		/// Removes every selected entry; with nothing selected, it does nothing.
		/// </summary>
		protected virtual void DoRemove()
		{
			foreach(ListViewItem Item in lv_Items.SelectedItems)
			{
				lv_Items.Items.Remove(Item);
			}
		}

		private void b_Remove_Click(object sender, System.EventArgs e)
		{
			DoRemove();
		}

		/// <summary>
		/// Resets the statement before each row so that the previous row's parameters do not carry
		/// over. Each serial gets its own history entry with a quantity of 1 and "SN: " plus the
		/// serial as its note. Returns the number of list entries, which DoSave adds to the totals.
		/// </summary>
		protected virtual int SaveSerialNumbers(ListView.ListViewItemCollection inItems)
		{
			string SQL="INSERT serialnumbers SET SerialNumber=@SerialNumber, FK_Equipment=@FK_Equipment";
			NonQuery Qy=new NonQuery(mConnMgr,SQL);

			foreach(ListViewItem Item in inItems)
			{
				Qy.Reset(SQL);
				Qy.AddInputParameter("@SerialNumber",Item.Text);
				Qy.AddInputParameter("@FK_Equipment",mKey.Index);
				Qy.Run("serialnumbers");
				Equipment.AddHistoryEntry(mKey,mConnMgr,Equipment.EEvents.eReceived,1,"SN: "+Item.Text);
			}

			Qy.Close();

			return inItems.Count;
		}

		/// <summary>
		/// returns true if closure is allowed
		/// </summary>
		protected virtual bool DoSave()
		{
			// An empty list returns true at once, so the dialog closes with OK and the equipment
			// row is unchanged.
			int Additional=SaveSerialNumbers(lv_Items.Items);
			if(Additional==0) return true;

			string SQL="SELECT Quantity, Available FROM equipment WHERE "+PrimaryKey.WhereClause;
			Query Qy=new Query(mConnMgr,SQL,"equipment",false);
			mKey.AddWhereParms(Qy);
			DataTable Tb=Qy.Run();
			Qy.Close();

			DataRow Row=Tb.Rows[0];

			// Example: stored Quantity 10 and Available 4 with three serial numbers entered become
			// 13 and 7.
			int Quantity=(int)Row["Quantity"];
			int Available=(int)Row["Available"];

			Quantity+=Additional;
			Available+=Additional;

			SQL="UPDATE equipment SET Quantity=@Quantity, Available=@Available WHERE "+PrimaryKey.WhereClause;
			NonQuery NQy=new NonQuery(mConnMgr,SQL);
			mKey.AddWhereParms(NQy);
			NQy.AddInputParameter("@Quantity",Quantity);
			NQy.AddInputParameter("@Available",Available);
			NQy.Run();
			NQy.Close();

			// This summary entry receives the new total Quantity, after the per-serial entries.
			Equipment.AddHistoryEntry(mKey,mConnMgr,Equipment.EEvents.eReceived,Quantity,(string)null);

			mAvailable=Available;
			mQuantity=Quantity;
			return true;
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// An override that returns false keeps the dialog open with its list intact.
			if(DoSave())
			{
				DialogResult=DialogResult.OK;
				Close();
			}
		}
	}
}
