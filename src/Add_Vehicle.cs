/*
 * Dialog that collects a vehicle's unit ID, VIN, license and registration and inspection dates,
 * which the caller reads through properties after ShowDialog returns OK. Checking the
 * temporary-tags box disables the license box and makes License return an empty string. The Save
 * handler then waives the license requirement, but it always requires the VIN.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	public class Add_Vehicle : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.TextBox tb_VIN;
		private System.Windows.Forms.TextBox tb_License;
		private System.Windows.Forms.DateTimePicker dt_Registration;
		private System.Windows.Forms.DateTimePicker dt_Inspection;
		private System.Windows.Forms.TextBox tb_UnitID;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox c_TempTags;
		private System.ComponentModel.Container components = null;

		public Add_Vehicle() {
			InitializeComponent();
			MainForm.SetupEditMenu(this);
			new VehicleLicenseFilter(tb_License);
		}

		public string UnitID { get { return tb_UnitID.Text; } }
		public string VIN { get { return tb_VIN.Text; } }
		/// <summary>
		/// With temporary tags checked, any text left in the disabled license box is ignored and an
		/// empty string is returned.
		/// </summary>
		public string License {
			get {
				if (c_TempTags.Checked)
					return "";
				else
					return tb_License.Text;
			}
		}
		/// <summary>
		/// Neither date picker has a checkbox, so both properties always return a date, even if the
		/// user never changed it.
		/// </summary>
		public DateTime Registration { get { return dt_Registration.Value; } }
		public DateTime Inspection { get { return dt_Inspection.Value; } }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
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
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Add_Vehicle));
			this.label1 = new System.Windows.Forms.Label();
			this.tb_VIN = new System.Windows.Forms.TextBox();
			this.tb_License = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.dt_Registration = new System.Windows.Forms.DateTimePicker();
			this.dt_Inspection = new System.Windows.Forms.DateTimePicker();
			this.tb_UnitID = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.c_TempTags = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			//
			// label1
			//
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			//
			// tb_VIN
			//
			resources.ApplyResources(this.tb_VIN, "tb_VIN");
			this.tb_VIN.Name = "tb_VIN";
			//
			// tb_License
			//
			resources.ApplyResources(this.tb_License, "tb_License");
			this.tb_License.Name = "tb_License";
			//
			// label2
			//
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			//
			// label3
			//
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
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
			// dt_Registration
			//
			resources.ApplyResources(this.dt_Registration, "dt_Registration");
			this.dt_Registration.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_Registration.Name = "dt_Registration";
			//
			// dt_Inspection
			//
			resources.ApplyResources(this.dt_Inspection, "dt_Inspection");
			this.dt_Inspection.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dt_Inspection.Name = "dt_Inspection";
			//
			// tb_UnitID
			//
			resources.ApplyResources(this.tb_UnitID, "tb_UnitID");
			this.tb_UnitID.Name = "tb_UnitID";
			//
			// label5
			//
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			//
			// c_TempTags
			//
			resources.ApplyResources(this.c_TempTags, "c_TempTags");
			this.c_TempTags.Name = "c_TempTags";
			this.c_TempTags.UseVisualStyleBackColor = true;
			this.c_TempTags.CheckedChanged += new System.EventHandler(this.c_TempTags_CheckedChanged);
			//
			// Add_Vehicle
			//
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_TempTags);
			this.Controls.Add(this.tb_UnitID);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.dt_Inspection);
			this.Controls.Add(this.dt_Registration);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tb_License);
			this.Controls.Add(this.tb_VIN);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "Add_Vehicle";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.Add_Vehicle_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void b_Save_Click(object sender, System.EventArgs e) {
			// The Checked test is needed because License is empty whenever temporary tags are on.
			// Without it, the license message would block every temporary-tag vehicle.
			if (!c_TempTags.Checked && License.Length == 0) {
				MessageBox.Show(this, "You did not specify the license number for this vehicle.");
				return;
			}
			if (VIN.Length == 0) {
				MessageBox.Show(this, "You did not specify the VIN for this vehicle.");
				return;
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		private void Add_Vehicle_Load(object sender, System.EventArgs e) {

		}

		private void c_TempTags_CheckedChanged(object sender, System.EventArgs e) {
			tb_License.Enabled = !c_TempTags.Checked;
		}
	}
}
