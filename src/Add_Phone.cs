/*
 * Dialog that collects a new phone device's serial number, phone number, private ID, SIM, GMID and
 * optional contract end date. The caller reads each value through read-only properties after
 * ShowDialog returns. The constructor prefills the contract date and GMID when they are given. The
 * Save handler sets DialogResult.OK only when both the phone number and the serial number are
 * non-empty.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	public class Add_Phone : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tb_SerialNumber;
		private System.Windows.Forms.TextBox tb_PhoneNumber;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tb_PrivateID;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tb_SIM;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.DateTimePicker dt_ContractEnd;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox t_GMID;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Add_Phone(
			DateTime? inContractEnd,
			string inGMID)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			MainForm.SetupEditMenu(this);

			// The filter objects are only constructed with their text boxes here; this form keeps
			// no reference to them.
			new PhoneNumFilter(tb_PhoneNumber);
			new PrivateIDFilter(tb_PrivateID);
			new DigitFilter(tb_SIM);

			// The designer leaves the picker's checkbox unchecked, so a contract end date shows as
			// set only when the caller passes one.
			if (inContractEnd.HasValue)
			{
				dt_ContractEnd.Checked = true;
				dt_ContractEnd.Value = inContractEnd.Value;
			}
			if (inGMID != null)
				t_GMID.Text = inGMID;
		}

		public string SerialNumber
		{
			get { return tb_SerialNumber.Text; }
		}

		public string PhoneNumber
		{
			// Returns the box text passed through PhoneNumFilter.Strip, so the empty-number check
			// in b_Save_Click applies to the stripped value.
			get { return PhoneNumFilter.Strip(tb_PhoneNumber); }
		}

		public string PrivateID
		{
			get { return tb_PrivateID.Text; }
		}

		public string SIM
		{
			get { return tb_SIM.Text; }
		}

		public string GMID
		{
			get { return t_GMID.Text; }
		}

		public DateTime? ContractEnd
		{
			get
			{
				// The picker's checkbox decides whether there is a date: unchecked yields null,
				// whatever date the picker shows.
				if (!dt_ContractEnd.Checked)
					return null;
				else
					return dt_ContractEnd.Value;
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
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
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Add_Phone));
			this.label1 = new System.Windows.Forms.Label();
			this.tb_SerialNumber = new System.Windows.Forms.TextBox();
			this.tb_PhoneNumber = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tb_PrivateID = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.tb_SIM = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.dt_ContractEnd = new System.Windows.Forms.DateTimePicker();
			this.label6 = new System.Windows.Forms.Label();
			this.t_GMID = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// tb_SerialNumber
			// 
			resources.ApplyResources(this.tb_SerialNumber, "tb_SerialNumber");
			this.tb_SerialNumber.Name = "tb_SerialNumber";
			// 
			// tb_PhoneNumber
			// 
			resources.ApplyResources(this.tb_PhoneNumber, "tb_PhoneNumber");
			this.tb_PhoneNumber.Name = "tb_PhoneNumber";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// tb_PrivateID
			// 
			resources.ApplyResources(this.tb_PrivateID, "tb_PrivateID");
			this.tb_PrivateID.Name = "tb_PrivateID";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// tb_SIM
			// 
			resources.ApplyResources(this.tb_SIM, "tb_SIM");
			this.tb_SIM.Name = "tb_SIM";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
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
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// dt_ContractEnd
			// 
			resources.ApplyResources(this.dt_ContractEnd, "dt_ContractEnd");
			this.dt_ContractEnd.Checked = false;
			this.dt_ContractEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_ContractEnd.Name = "dt_ContractEnd";
			this.dt_ContractEnd.ShowCheckBox = true;
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// t_GMID
			// 
			resources.ApplyResources(this.t_GMID, "t_GMID");
			this.t_GMID.Name = "t_GMID";
			// 
			// Add_Phone
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.t_GMID);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.dt_ContractEnd);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.tb_SIM);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.tb_PrivateID);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tb_PhoneNumber);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tb_SerialNumber);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Add_Phone";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// The phone number is checked before the serial number, so with both empty only the
			// phone message appears. After either message the form stays open.
			if (PhoneNumber.Length == 0)
			{
				MessageBox.Show(this, "You did not specify the phone number for this device.");
				return;
			}
			if (SerialNumber.Length == 0)
			{
				MessageBox.Show(this, "You did not specify the serial number for this device.");
				return;
			}

			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
