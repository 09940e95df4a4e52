/*
 * Dialog that chooses where a vehicle repair entry is transferred: to repair, out of service,
 * insurance hold, or a client, contract or site chosen through a picker. Radio-button handlers
 * keep the check-in box in step with the chosen target. Save passes the choice and the check-in
 * flag to the entry's SetTransfer, then closes with OK.
 */
using System;
using System.Windows.Forms;

using static HQ.VehicleEntry;


namespace HQ
{
	public class VehTransfer : Form
	{
		private ConnMgr mConnMgr;
		private VehicleEntry.RepairEntry mEntry;
		/// <summary>
		/// Owner type and key from the last accepted picker selection; only the client branch of
		/// b_Save_Click reads them.
		/// </summary>
		private PrimaryKey.EOwner mTransferOwner;
		private PrimaryKey mTransferOwnerKey;
		private Label label1;
		private RadioButton rb_Repair;
		private RadioButton rb_Client;
		private RadioButton rb_OutOfService;
		private Button b_Save;
		private Button b_Cancel;
		private Label l_Location;
		private RadioButton rb_Insurance;
		private CheckBox c_Checkin;
		private System.ComponentModel.Container components;

		public VehTransfer(ConnMgr inConnMgr, VehicleEntry.RepairEntry inEntry)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mEntry = inEntry;
		}

		public bool TransferToRepair
		{
			get
			{
				return rb_Repair.Checked;
			}
		}

		public bool TransferOutOfService
		{
			get
			{
				return rb_OutOfService.Checked;
			}
		}

		public bool TransferToClient
		{
			get
			{
				return rb_Client.Checked;
			}
		}
		public bool TransferToInsurance
		{
			get
			{
				return rb_Insurance.Checked;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VehTransfer));
			label1 = new System.Windows.Forms.Label();
			rb_Repair = new System.Windows.Forms.RadioButton();
			rb_Client = new System.Windows.Forms.RadioButton();
			rb_OutOfService = new System.Windows.Forms.RadioButton();
			l_Location = new System.Windows.Forms.Label();
			b_Save = new System.Windows.Forms.Button();
			b_Cancel = new System.Windows.Forms.Button();
			rb_Insurance = new System.Windows.Forms.RadioButton();
			c_Checkin = new System.Windows.Forms.CheckBox();
			SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// rb_Repair
			// 
			resources.ApplyResources(rb_Repair, "rb_Repair");
			rb_Repair.Name = "rb_Repair";
			rb_Repair.CheckedChanged += new System.EventHandler(this.rb_Repair_CheckedChanged);
			// 
			// rb_Client
			// 
			resources.ApplyResources(rb_Client, "rb_Client");
			rb_Client.Name = "rb_Client";
			rb_Client.CheckedChanged += new System.EventHandler(this.rb_Client_CheckedChanged);
			// 
			// rb_OutOfService
			// 
			resources.ApplyResources(rb_OutOfService, "rb_OutOfService");
			rb_OutOfService.Name = "rb_OutOfService";
			rb_OutOfService.CheckedChanged += new System.EventHandler(this.rb_OutOfService_CheckedChanged);
			// 
			// l_Location
			// 
			resources.ApplyResources(l_Location, "l_Location");
			l_Location.Name = "l_Location";
			// 
			// b_Save
			// 
			resources.ApplyResources(b_Save, "b_Save");
			b_Save.Name = "b_Save";
			b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(b_Cancel, "b_Cancel");
			b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			b_Cancel.Name = "b_Cancel";
			// 
			// rb_Insurance
			// 
			resources.ApplyResources(rb_Insurance, "rb_Insurance");
			rb_Insurance.Name = "rb_Insurance";
			rb_Insurance.CheckedChanged += new System.EventHandler(this.rb_Insurance_CheckedChanged);
			// 
			// c_Checkin
			// 
			resources.ApplyResources(c_Checkin, "c_Checkin");
			c_Checkin.Checked = true;
			c_Checkin.CheckState = System.Windows.Forms.CheckState.Checked;
			c_Checkin.Name = "c_Checkin";
			c_Checkin.UseVisualStyleBackColor = true;
			// 
			// VehTransfer
			// 
			AcceptButton = b_Save;
			resources.ApplyResources(this, "$this");
			CancelButton = b_Cancel;
			ControlBox = false;
			Controls.Add(c_Checkin);
			Controls.Add(rb_Insurance);
			Controls.Add(b_Cancel);
			Controls.Add(b_Save);
			Controls.Add(l_Location);
			Controls.Add(rb_OutOfService);
			Controls.Add(rb_Client);
			Controls.Add(rb_Repair);
			Controls.Add(label1);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			Name = "VehTransfer";
			ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();

		}


		private void rb_Client_CheckedChanged(object sender, EventArgs e)
		{
			PickContractSite f = new PickContractSite(mConnMgr, null, null, null, null, Contract.EContractType.eSecurity, PrimaryKey.EOwner.eSite, false);
			// On Cancel the earlier owner, key and label text stay as they were.
			if (f.ShowDialog(this) == DialogResult.Cancel)
				return;
			(PrimaryKey.EOwner Owner, PrimaryKey Key, string Descr, PrimaryKey SiteKey) = f.Selection;
			// Any other owner type throws before the fields below change, so a rejected pick
			// leaves the previous selection intact.
			switch (Owner)
			{
				case PrimaryKey.EOwner.eClient:
				case PrimaryKey.EOwner.eContract:
				case PrimaryKey.EOwner.eSite:
					break;
				default:
					throw new Exception("Vehicles may only be transferred to clients, contracts, or sites");
			}
			mTransferOwner = Owner;
			mTransferOwnerKey = Key;
			l_Location.Text = Descr;
			// Client transfers force check-in on and lock the box, as out-of-service does.
			c_Checkin.Enabled = false;
			c_Checkin.Checked = true;
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			// Checks run in the order repair, out of service, insurance, client; if no button is
			// checked Save returns and the dialog stays open.
			if (rb_Repair.Checked)
			{
				mEntry.SetTransfer(Equipment.EVehStatus.eRepair, c_Checkin.Checked);
			}
			else if (rb_OutOfService.Checked)
			{
				mEntry.SetTransfer(Equipment.EVehStatus.eOutOfService, c_Checkin.Checked);
			}
			else if (rb_Insurance.Checked)
			{
				mEntry.SetTransfer(Equipment.EVehStatus.eInsuranceHold, c_Checkin.Checked);
			}
			else if (rb_Client.Checked)
			{
				// The description passed is the label text that the picker set.
				mEntry.SetTransfer(mTransferOwner, mTransferOwnerKey, l_Location.Text, c_Checkin.Checked);
			}
			else
			{
				return;
			}
			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void rb_Repair_CheckedChanged(object sender, EventArgs e)
		{
			// Repair unlocks the box but keeps whatever value it already had.
			c_Checkin.Enabled = true;
		}

		private void rb_OutOfService_CheckedChanged(object sender, EventArgs e)
		{
			c_Checkin.Enabled = false;
			c_Checkin.Checked = true;
		}

		private void rb_Insurance_CheckedChanged(object sender, EventArgs e)
		{
			c_Checkin.Enabled = true;
			c_Checkin.Checked = true;
		}
	}
}
