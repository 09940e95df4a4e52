/*
 * Dialog that records received items for one employee and can queue notifications that the item is
 * ready for pickup. The constructor loads the non-deprecated receivables into the list and checks
 * whether the employee has any mailing address or email. Changing the selection sets the
 * notification checkboxes, and SetupNotifications enables each channel only when notifying is on
 * and that channel exists. On save, each selected item goes through DoSave, which may first open a
 * license dialog. DoSave then inserts a received row, logs events and history, and can add a
 * pickup row.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	public class Receive : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mEmployeeKey;
		/// <summary>
		/// Set by SetupUI and read both when enabling the notification channels and when saving.
		/// </summary>
		private bool mEmpHasEmail;
		private bool mEmpHasMail;
		/// <summary>
		/// True when any selected item has a call-center message. It is rebuilt on every selection
		/// change.
		/// </summary>
		private bool mRecHasCC;
		/// <summary>
		/// Once the user toggles the notify box, selection changes stop setting that box
		/// automatically.
		/// </summary>
		private bool mUserSetPickup;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.CheckBox cb_NotifyEmployee;
		private System.Windows.Forms.CheckBox cb_ViaCallCenter;
		private System.Windows.Forms.CheckBox cb_ViaEmail;
		private System.Windows.Forms.CheckBox cb_ViaUSPS;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cb_Status;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.DateTimePicker dt_Exp;
		private System.Windows.Forms.ListView lv_Items;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.CheckBox c_ShowDocs;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Receive( PrimaryKey inKey, ConnMgr inConnMgr )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr      = inConnMgr;
			mEmployeeKey  = inKey;

			new StringSorter( lv_Items, 1, true );

			// Must run after the key and connection are assigned, because SetupUI queries with
			// both.
			LoadData();
		}

		protected void LoadData()
		{
			LoadItems();
			SetupUI();
		}

		protected void LoadItems()
		{
			// Clearing first lets the show-documents toggle rebuild the list rather than append
			// duplicates.
			lv_Items.Items.Clear();

			// HasMessage is computed in SQL as whether CCMessage is non-null.
			string sql = "SELECT "
				+ PrimaryKey.KeyFields
				+ ",Descr,FK_LicenseTypes,EmployeePickUp, CCMessage IS NOT NULL AS HasMessage, IsDocument FROM receivables "
				+ "WHERE Deprecated=@Deprecated ORDER BY Descr";
			Query q = new Query( mConnMgr, sql, "receivables", false );
			q.AddInputParameter( "@Deprecated", false );
			DataTable dt = q.Run();
			q.Close();

			foreach ( DataRow dr in dt.Rows )
			{
				// A null key marks the item as having no license type, which makes HasLicenseKey
				// false.
				PrimaryKey key = null;
				if ( ! dr.IsNull( "FK_LicenseTypes" ) )
					key = new PrimaryKey(dr, "FK_LicenseTypes", PrimaryKey.EOwner.eUnknown);

				ReceivableItem rcvi = new ReceivableItem(dr, key);
				// Document items are listed only while the show-documents box is checked.
				if ( c_ShowDocs.Checked || ! rcvi.IsDocument )
					lv_Items.Items.Add( rcvi );
			}
		}

		protected void SetupUI()
		{
			string sql = "SELECT PK_Index FROM addresses WHERE FK_Employees=@FK_Employees";
			Query q = new Query( mConnMgr, sql, "addresses", false );
			mEmployeeKey.AddWhereParms( q, "@FK_Employees" );
			mEmpHasMail = q.Run().Rows.Count > 0;

			sql = "SELECT PK_Index FROM emails WHERE FK_Employees=@FK_Employees";
			// Reuses the same query for the emails lookup, so the employee parameter is added
			// again after the reset.
			q.Reset( sql );
			mEmployeeKey.AddWhereParms( q, "@FK_Employees" );
			mEmpHasEmail = q.Run().Rows.Count > 0;

			q.Close();

			// Index 1 is the default, and DoSave stores Acceptable as index != 0, so new receipts
			// default to acceptable.
			cb_Status.SelectedIndex = 1;
			dt_Exp.Value = DateTime.Today.AddYears( 1 );
			// Defaults the expiry to one year out but leaves it unchecked, so Exp is saved as null
			// unless the user ticks it.
			dt_Exp.Checked = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HQ.Receive));
			this.label1 = new System.Windows.Forms.Label();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.cb_NotifyEmployee = new System.Windows.Forms.CheckBox();
			this.cb_ViaCallCenter = new System.Windows.Forms.CheckBox();
			this.cb_ViaEmail = new System.Windows.Forms.CheckBox();
			this.cb_ViaUSPS = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cb_Status = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.dt_Exp = new System.Windows.Forms.DateTimePicker();
			this.lv_Items = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.c_ShowDocs = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			// cb_NotifyEmployee
			// 
			resources.ApplyResources(this.cb_NotifyEmployee, "cb_NotifyEmployee");
			this.cb_NotifyEmployee.Name = "cb_NotifyEmployee";
			this.cb_NotifyEmployee.CheckedChanged += new System.EventHandler(this.cb_NotifyEmployee_CheckedChanged);
			// 
			// cb_ViaCallCenter
			// 
			resources.ApplyResources(this.cb_ViaCallCenter, "cb_ViaCallCenter");
			this.cb_ViaCallCenter.Name = "cb_ViaCallCenter";
			// 
			// cb_ViaEmail
			// 
			resources.ApplyResources(this.cb_ViaEmail, "cb_ViaEmail");
			this.cb_ViaEmail.Name = "cb_ViaEmail";
			// 
			// cb_ViaUSPS
			// 
			resources.ApplyResources(this.cb_ViaUSPS, "cb_ViaUSPS");
			this.cb_ViaUSPS.Name = "cb_ViaUSPS";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cb_Status
			// 
			resources.ApplyResources(this.cb_Status, "cb_Status");
			this.cb_Status.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Status.Items.AddRange(new object[] {
															resources.GetString("cb_Status.Items"),
															resources.GetString("cb_Status.Items1")});
			this.cb_Status.Name = "cb_Status";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// dt_Exp
			// 
			resources.ApplyResources(this.dt_Exp, "dt_Exp");
			this.dt_Exp.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_Exp.Name = "dt_Exp";
			this.dt_Exp.ShowCheckBox = true;
			// 
			// lv_Items
			// 
			resources.ApplyResources(this.lv_Items, "lv_Items");
			this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnHeader1,
																					   this.columnHeader2});
			this.lv_Items.FullRowSelect = true;
			this.lv_Items.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lv_Items.Name = "lv_Items";
			this.lv_Items.ShowItemToolTips = true;
			this.lv_Items.UseCompatibleStateImageBehavior = false;
			this.lv_Items.View = System.Windows.Forms.View.Details;
			this.lv_Items.SelectedIndexChanged += new System.EventHandler(this.lv_Items_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// c_ShowDocs
			// 
			resources.ApplyResources(this.c_ShowDocs, "c_ShowDocs");
			this.c_ShowDocs.Name = "c_ShowDocs";
			this.c_ShowDocs.CheckedChanged += new System.EventHandler(this.c_ShowDocs_CheckedChanged);
			// 
			// Receive
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_ShowDocs);
			this.Controls.Add(this.lv_Items);
			this.Controls.Add(this.dt_Exp);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.cb_Status);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cb_ViaUSPS);
			this.Controls.Add(this.cb_ViaEmail);
			this.Controls.Add(this.cb_ViaCallCenter);
			this.Controls.Add(this.cb_NotifyEmployee);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Receive";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if ( lv_Items.SelectedItems.Count == 0 )
				return;

			// Items are saved in order. If one license dialog is cancelled, the items already
			// saved stay saved and the dialog stays open.
			foreach ( ReceivableItem rcvi in lv_Items.SelectedItems )
			{
				// If user cancels on license dialog, cancel the entire operation
				//  since they probably want to make a change, then come back here.
				if ( ! DoSave( rcvi ) )
					return;
			}

			// OK is set only after every selected item has been saved.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Returns false only when the license dialog is cancelled, and that happens before
		/// anything is inserted for this item.
		/// </summary>
		private bool DoSave( ReceivableItem lvi )
		{
			// HasLicenseKey == true if given LicenseTypes.Descr (like FSA)
			if ( lvi.HasLicenseKey )
			{
				UpdateLicense ul = new UpdateLicense( mConnMgr, mEmployeeKey, lvi.LicenseKey );
				if ( ul.ShowDialog(this) == DialogResult.Cancel )
					return false;
			}

			string sql = "INSERT received SET FK_Receivables=@FK_Receivables,FK_Employees=@FK_Employees,"
							+ "Date=@Date,FK_Users=@FK_Users,Acceptable=@Acceptable,Exp=@Exp";
			NonQuery q = new NonQuery( mConnMgr, sql );
			mEmployeeKey.AddWhereParms( q, "@FK_Employees" );
			lvi.Key.AddWhereParms( q, "@FK_Receivables" );
			mConnMgr.UserKey.AddWhereParms( q, "@FK_Users" );
			q.AddInputParameter( "@Date", DateTime.Now );
			q.AddInputParameter( "@Acceptable", cb_Status.SelectedIndex != 0 );
			if ( dt_Exp.Checked )
				q.AddInputParameter( "@Exp", dt_Exp.Value );
			else
				q.AddInputParameter( "@Exp", (PrimaryKey)null );
			
			// The key of the new received row links the event record to this receipt.
			PrimaryKey key = q.Run( (PrimaryKey)null );
			q.Close();

			// For example, "Received Badge (Expires: 1/2/2030)" when an expiry date is checked.
			string summary = "Received " + lvi.Descr;
			if ( dt_Exp.Checked )
				summary += " (Expires: " + dt_Exp.Value.ToShortDateString() + ")";

			Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eReceivedItem, summary, key, PrimaryKey.EOwner.eReceivedItem);
			Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eReceivedItem, summary, null);

			// Notifications go out only for items the employee can pick up, and each channel is
			// also gated by whether the employee has a mail address or an email.
			if ( cb_NotifyEmployee.Checked && lvi.CanPickup )
			{
				summary = "Your " + lvi.Descr + " has arrived.  Please make arrangements to pick it up.";
				if ( mEmpHasMail && cb_ViaUSPS.Checked )
					Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eNotifyViaMail, summary);

				if ( mEmpHasEmail && cb_ViaEmail.Checked )
					Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eNotifyViaEmail, summary);

				// It's the job of CallCenterClient to pick up this new row and notify
				//  the employee via phone.
				sql = "INSERT pickups SET FK_Employees=@FK_Employees,FK_Receivables=@FK_Receivables,Complete=@Complete,"
						+ "UseCallCenter=@UseCallCenter";
				q = new NonQuery( mConnMgr, sql );
				q.AddInputParameter( "@FK_Employees", mEmployeeKey );
				q.AddInputParameter( "@FK_Receivables", lvi.Key );
				q.AddInputParameter( "@Complete", false );
				// The call center is flagged only when its box is checked and the item has a
				// message to deliver.
				q.AddInputParameter( "@UseCallCenter", cb_ViaCallCenter.Checked ? lvi.HasMessage : false );
				q.Run();
				q.Close();
			}

			return true;
		}

		#region Extra 'class'
		/// <summary>
		/// List row for one receivable that carries the flags DoSave and the selection handler
		/// read.
		/// </summary>
		private class ReceivableItem : PKListItem
		{
			private PrimaryKey mLicenseKey;

			public bool CanPickup { get; private set; }

			public bool HasMessage { get; private set; }

			public string Descr { get; private set; }

			public bool IsDocument { get; private set; }

			public ReceivableItem( DataRow inRow, PrimaryKey inLicenseKey )
				: base(inRow, "")
			{
				mLicenseKey = inLicenseKey;

				Descr = inRow["Descr"] as string;
				CanPickup = Query.ExtractBool( inRow, "EmployeePickUp", false );
				HasMessage = Query.ExtractBool( inRow, "HasMessage", false );
				IsDocument = Query.ExtractBool( inRow, "IsDocument", false );
				// Warns about pickup items that have no call-center message. These same items are
				// drawn dark goldenrod.
				if ( CanPickup && ! HasMessage )
					ToolTipText = "Item can be picked-up by the employee but CallCenter will not provide a message to the employee.";

				UpdateItems();
			}

			public override void UpdateItems()
			{
				string prefix = "";

				// Force (add) the word "License" to forms that are licenses
				if ( mLicenseKey != null )
					prefix = "License";

				string[] items = { prefix, Descr };
				SetItems( items );

				// Show different colors based on whether the employee can pick up.
				if ( CanPickup )
				{
					if ( HasMessage )
						ForeColor = Color.DarkGreen;
					else
						ForeColor = Color.DarkGoldenrod;
				}

				// Red for documents takes priority over the pickup colors set above.
				if ( IsDocument )
					ForeColor = Color.Red;
			}

			public bool HasLicenseKey
			{
				get { return mLicenseKey != null; }
			}

			public PrimaryKey LicenseKey
			{
				get { return mLicenseKey; }
			}

		}
		#endregion

		protected void SetupNotifications()
		{
			// A channel is enabled only when notifying is on and that channel is available for the
			// employee or the selection.
			cb_ViaCallCenter.Enabled	= cb_NotifyEmployee.Checked && mRecHasCC;
			cb_ViaEmail.Enabled			= cb_NotifyEmployee.Checked && mEmpHasEmail;
			cb_ViaUSPS.Enabled			= cb_NotifyEmployee.Checked && mEmpHasMail;
		}

		private void cb_NotifyEmployee_CheckedChanged(object sender, System.EventArgs e)
		{
			mUserSetPickup = true;
			SetupNotifications();
		}

		private void lv_Items_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			bool anyPickup = false;
			mRecHasCC = false;

			foreach ( ReceivableItem rcvi in lv_Items.SelectedItems )
			{
				if ( rcvi.CanPickup )
					anyPickup = true;

				if ( rcvi.HasMessage )
					mRecHasCC = true;
			}

			// Every selection change resets these three boxes, overwriting any manual choices.
			cb_ViaCallCenter.Checked	= mRecHasCC;
			cb_ViaEmail.Checked			= mEmpHasEmail;
			cb_ViaUSPS.Checked			= mEmpHasMail;

			if ( ! mUserSetPickup )
			{
				cb_NotifyEmployee.Checked	= anyPickup;
				SetupNotifications();
				// Setting Checked above fires the CheckedChanged handler whenever the value
				// changes, and that handler sets the flag to true. Resetting it here keeps the
				// automatic behaviour until the user toggles the box.
				mUserSetPickup = false;
			}
		}

		private void c_ShowDocs_CheckedChanged(object sender, System.EventArgs e)
		{
			// Reloading clears the list, so the current selection is lost.
			LoadItems();
		}
	}
}
