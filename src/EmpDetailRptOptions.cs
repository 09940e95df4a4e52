/*
 * Shows a fixed dialog with sixteen checkboxes that choose the sections of an employee detail
 * report, plus a combo box of presets. Picking index 1 through 8 in cb_Settings overwrites all
 * sixteen boxes at once, while index 0 or any other index leaves them alone. Fourteen boxes are
 * wired so that a manual toggle moves the combo back to index 0; c_SSN and c_POB are not wired.
 * The Show* properties read and write the checkboxes directly. The OK and Cancel buttons set the
 * DialogResult that tells whoever showed the dialog whether to use those values.
 */
#define TRACE
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Summary description for EmpDetailRptOptions.
	/// </summary>
	public class EmpDetailRptOptions : System.Windows.Forms.Form {
		System.Windows.Forms.Label label1;
		/// <summary>
		/// Each checkbox below backs exactly one Show* property; label1 and the two buttons carry
		/// no report setting.
		/// </summary>
		System.Windows.Forms.CheckBox c_PIN;
		System.Windows.Forms.CheckBox c_Addrs;
		System.Windows.Forms.CheckBox c_PhoneNums;
		System.Windows.Forms.CheckBox c_EmailAddrs;
		System.Windows.Forms.CheckBox c_Auths;
		System.Windows.Forms.CheckBox c_Licenses;
		System.Windows.Forms.CheckBox c_InvalidLicenses;
		System.Windows.Forms.CheckBox c_Skills;
		System.Windows.Forms.CheckBox c_InvalidSkills;
		System.Windows.Forms.CheckBox c_Equipment;
		System.Windows.Forms.CheckBox c_PersonalFirearms;
		System.Windows.Forms.CheckBox c_History;
		System.Windows.Forms.Button b_OK;
		System.Windows.Forms.Button b_Cancel;
		System.Windows.Forms.ComboBox cb_Settings;
		System.Windows.Forms.CheckBox c_SSN;
		System.Windows.Forms.CheckBox c_JobHistory;
		System.Windows.Forms.CheckBox c_Fringe;
		System.Windows.Forms.CheckBox c_POB;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public EmpDetailRptOptions() {
			InitializeComponent();
			// InitializeComponent has already wired SelectedIndexChanged, so this runs case 2 and
			// overrides the designer defaults: of the seven boxes checked there, only Licenses and
			// Skills stay checked. It runs before the CheckedChanged handlers are attached, so
			// these changes do not send the combo back to index 0.
			cb_Settings.SelectedIndex = 2;
			// Now, attach handlers
			c_PIN.CheckedChanged += new EventHandler(SetCustomSettings);
			c_Addrs.CheckedChanged += new EventHandler(SetCustomSettings);
			c_PhoneNums.CheckedChanged += new EventHandler(SetCustomSettings);
			c_EmailAddrs.CheckedChanged += new EventHandler(SetCustomSettings);
			c_Auths.CheckedChanged += new EventHandler(SetCustomSettings);
			c_Licenses.CheckedChanged += new EventHandler(SetCustomSettings);
			c_InvalidLicenses.CheckedChanged += new EventHandler(SetCustomSettings);
			c_Skills.CheckedChanged += new EventHandler(SetCustomSettings);
			c_InvalidSkills.CheckedChanged += new EventHandler(SetCustomSettings);
			c_Equipment.CheckedChanged += new EventHandler(SetCustomSettings);
			c_PersonalFirearms.CheckedChanged += new EventHandler(SetCustomSettings);
			c_History.CheckedChanged += new EventHandler(SetCustomSettings);
			c_JobHistory.CheckedChanged += new EventHandler(SetCustomSettings);
			c_Fringe.CheckedChanged += new EventHandler(SetCustomSettings);
		}

		//
		// SetCustomSettings:
		protected void SetCustomSettings(
						object sender,
						EventArgs e) {
			// Index 0 falls to the default case of cb_Settings_SelectedIndexChanged, which touches
			// no checkbox, so this cannot loop back here. If the index is already 0, the ComboBox
			// raises no change event at all.
			cb_Settings.SelectedIndex = 0; // Custom... Used on selection change, don't re-entry selection change
		}

		/// <summary>
		/// Each Show* property is hidden from designer serialization, so the designer writes no
		/// value for it into InitializeComponent. Getters return the live checkbox state. Setters
		/// change the box, and for a wired box that moves cb_Settings to index 0, but only when the
		/// value actually changes.
		/// </summary>
		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowPIN {
			get {return c_PIN.Checked;}
			set {c_PIN.Checked = value;}
		}

		/// <summary>
		/// c_SSN has no CheckedChanged handler, so setting this leaves the combo selection as it
		/// is; the same holds for ShowPOB.
		/// </summary>
		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowSSN {
			get {return c_SSN.Checked;}
			set {c_SSN.Checked = value;}
		}
		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowPOB {
			get {return c_POB.Checked;}
			set {c_POB.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowAddresses {
			get {return c_Addrs.Checked;}
			set {c_Addrs.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowPhoneNumbers {
			get {return c_PhoneNums.Checked;}
			set {c_PhoneNums.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowEmailAddresses {
			get {return c_EmailAddrs.Checked;}
			set {c_EmailAddrs.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowAuthorizations {
			get {return c_Auths.Checked;}
			set {c_Auths.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowLicenses {
			get {return c_Licenses.Checked;}
			set {c_Licenses.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowInvalidLicenses {
			get {return c_InvalidLicenses.Checked;}
			set {c_InvalidLicenses.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowSkills {
			get {return c_Skills.Checked;}
			set {c_Skills.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowInvalidSkills {
			get {return c_InvalidSkills.Checked;}
			set {c_InvalidSkills.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowEquipment {
			get {return c_Equipment.Checked;}
			set {c_Equipment.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowPersonalFirearms {
			get {return c_PersonalFirearms.Checked;}
			set {c_PersonalFirearms.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowHistory {
			get {return c_History.Checked;}
			set {c_History.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowJobHistory {
			get {return c_JobHistory.Checked;}
			set {c_JobHistory.Checked = value;}
		}

		[
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public bool ShowFringe {
			get {return c_Fringe.Checked;}
			set {c_Fringe.Checked = value;}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Only a disposing call releases the designer container; a finalizer call skips it and
			// goes straight to the base.
			if (disposing) {
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmpDetailRptOptions));
            this.label1 = new System.Windows.Forms.Label();
            this.c_PIN = new System.Windows.Forms.CheckBox();
            this.c_Addrs = new System.Windows.Forms.CheckBox();
            this.c_PhoneNums = new System.Windows.Forms.CheckBox();
            this.c_EmailAddrs = new System.Windows.Forms.CheckBox();
            this.c_Auths = new System.Windows.Forms.CheckBox();
            this.c_Licenses = new System.Windows.Forms.CheckBox();
            this.c_InvalidLicenses = new System.Windows.Forms.CheckBox();
            this.c_Skills = new System.Windows.Forms.CheckBox();
            this.c_InvalidSkills = new System.Windows.Forms.CheckBox();
            this.c_Equipment = new System.Windows.Forms.CheckBox();
            this.c_PersonalFirearms = new System.Windows.Forms.CheckBox();
            this.c_History = new System.Windows.Forms.CheckBox();
            this.b_OK = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.cb_Settings = new System.Windows.Forms.ComboBox();
            this.c_SSN = new System.Windows.Forms.CheckBox();
            this.c_JobHistory = new System.Windows.Forms.CheckBox();
            this.c_Fringe = new System.Windows.Forms.CheckBox();
            this.c_POB = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // c_PIN
            // 
            resources.ApplyResources(this.c_PIN, "c_PIN");
            this.c_PIN.Name = "c_PIN";
            // 
            // c_Addrs
            // 
            resources.ApplyResources(this.c_Addrs, "c_Addrs");
            this.c_Addrs.Checked = true;
            this.c_Addrs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Addrs.Name = "c_Addrs";
            // 
            // c_PhoneNums
            // 
            resources.ApplyResources(this.c_PhoneNums, "c_PhoneNums");
            this.c_PhoneNums.Checked = true;
            this.c_PhoneNums.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_PhoneNums.Name = "c_PhoneNums";
            // 
            // c_EmailAddrs
            // 
            resources.ApplyResources(this.c_EmailAddrs, "c_EmailAddrs");
            this.c_EmailAddrs.Checked = true;
            this.c_EmailAddrs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_EmailAddrs.Name = "c_EmailAddrs";
            // 
            // c_Auths
            // 
            resources.ApplyResources(this.c_Auths, "c_Auths");
            this.c_Auths.Checked = true;
            this.c_Auths.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Auths.Name = "c_Auths";
            // 
            // c_Licenses
            // 
            resources.ApplyResources(this.c_Licenses, "c_Licenses");
            this.c_Licenses.Checked = true;
            this.c_Licenses.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Licenses.Name = "c_Licenses";
            // 
            // c_InvalidLicenses
            // 
            resources.ApplyResources(this.c_InvalidLicenses, "c_InvalidLicenses");
            this.c_InvalidLicenses.Name = "c_InvalidLicenses";
            // 
            // c_Skills
            // 
            resources.ApplyResources(this.c_Skills, "c_Skills");
            this.c_Skills.Checked = true;
            this.c_Skills.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Skills.Name = "c_Skills";
            // 
            // c_InvalidSkills
            // 
            resources.ApplyResources(this.c_InvalidSkills, "c_InvalidSkills");
            this.c_InvalidSkills.Name = "c_InvalidSkills";
            // 
            // c_Equipment
            // 
            resources.ApplyResources(this.c_Equipment, "c_Equipment");
            this.c_Equipment.Checked = true;
            this.c_Equipment.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Equipment.Name = "c_Equipment";
            // 
            // c_PersonalFirearms
            // 
            resources.ApplyResources(this.c_PersonalFirearms, "c_PersonalFirearms");
            this.c_PersonalFirearms.Checked = true;
            this.c_PersonalFirearms.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_PersonalFirearms.Name = "c_PersonalFirearms";
            // 
            // c_History
            // 
            resources.ApplyResources(this.c_History, "c_History");
            this.c_History.Name = "c_History";
            // 
            // b_OK
            // 
            resources.ApplyResources(this.b_OK, "b_OK");
            this.b_OK.Name = "b_OK";
            this.b_OK.Click += new System.EventHandler(this.b_OK_Click);
            // 
            // b_Cancel
            // 
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            // 
            // cb_Settings
            // 
            resources.ApplyResources(this.cb_Settings, "cb_Settings");
            this.cb_Settings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Settings.FormattingEnabled = true;
            this.cb_Settings.Items.AddRange(new object[] {
            resources.GetString("cb_Settings.Items"),
            resources.GetString("cb_Settings.Items1"),
            resources.GetString("cb_Settings.Items2"),
            resources.GetString("cb_Settings.Items3"),
            resources.GetString("cb_Settings.Items4"),
            resources.GetString("cb_Settings.Items5"),
            resources.GetString("cb_Settings.Items6"),
            resources.GetString("cb_Settings.Items7"),
            resources.GetString("cb_Settings.Items8")});
            this.cb_Settings.Name = "cb_Settings";
            this.cb_Settings.SelectedIndexChanged += new System.EventHandler(this.cb_Settings_SelectedIndexChanged);
            // 
            // c_SSN
            // 
            resources.ApplyResources(this.c_SSN, "c_SSN");
            this.c_SSN.Name = "c_SSN";
            // 
            // c_JobHistory
            // 
            resources.ApplyResources(this.c_JobHistory, "c_JobHistory");
            this.c_JobHistory.Name = "c_JobHistory";
            // 
            // c_Fringe
            // 
            resources.ApplyResources(this.c_Fringe, "c_Fringe");
            this.c_Fringe.Name = "c_Fringe";
            // 
            // c_POB
            // 
            resources.ApplyResources(this.c_POB, "c_POB");
            this.c_POB.Name = "c_POB";
            // 
            // EmpDetailRptOptions
            // 
            this.AcceptButton = this.b_OK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.c_POB);
            this.Controls.Add(this.c_Fringe);
            this.Controls.Add(this.c_JobHistory);
            this.Controls.Add(this.c_SSN);
            this.Controls.Add(this.cb_Settings);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_OK);
            this.Controls.Add(this.c_History);
            this.Controls.Add(this.c_PersonalFirearms);
            this.Controls.Add(this.c_Equipment);
            this.Controls.Add(this.c_Skills);
            this.Controls.Add(this.c_Licenses);
            this.Controls.Add(this.c_Auths);
            this.Controls.Add(this.c_EmailAddrs);
            this.Controls.Add(this.c_PhoneNums);
            this.Controls.Add(this.c_Addrs);
            this.Controls.Add(this.c_PIN);
            this.Controls.Add(this.c_InvalidSkills);
            this.Controls.Add(this.c_InvalidLicenses);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EmpDetailRptOptions";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// DialogResult is set before Close so that ShowDialog returns OK. Cancel needs no handler
		/// because b_Cancel carries DialogResult.Cancel, and AcceptButton and CancelButton bind
		/// Enter and Esc to these two buttons.
		/// </summary>
		void b_OK_Click(object sender, System.EventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}

		private void cb_Settings_SelectedIndexChanged(
						object sender,
						System.EventArgs e) {
			// Every case from 1 to 8 assigns all sixteen boxes, so the outcome never depends on
			// the earlier state. Index 0 and -1 fall to default and keep whatever is checked.
			switch (cb_Settings.SelectedIndex) {
			default:
				// Do nothing!
				break;
			// Index 1 checks five boxes: Addrs, Auths, Licenses, Skills and Equipment.
			case 1: // Employee Summary
				c_PIN.Checked			= false;
				c_SSN.Checked			= false;
				c_POB.Checked			= false;
				c_Addrs.Checked			= true;
				c_Auths.Checked			= true;
				c_PhoneNums.Checked		= false;
				c_EmailAddrs.Checked	= false;
				c_Licenses.Checked		= true;
				c_InvalidLicenses.Checked = false;
				c_Skills.Checked		= true;
				c_InvalidSkills.Checked	= false;
				c_Equipment.Checked		= true;
				c_PersonalFirearms.Checked = false;
				c_History.Checked		= false;
				c_Fringe.Checked		= false;
				c_JobHistory.Checked	= false;
				break;
			// Index 2 is also the startup preset, and it checks only Licenses and Skills.
			case 2: // Employee Roster
				c_PIN.Checked			= false;
				c_SSN.Checked			= false;
				c_POB.Checked			= false;
				c_Addrs.Checked			= false;
				c_Auths.Checked			= false;
				c_PhoneNums.Checked		= false;
				c_EmailAddrs.Checked	= false;
				c_Licenses.Checked		= true;
				c_InvalidLicenses.Checked = false;
				c_Skills.Checked		= true;
				c_InvalidSkills.Checked	= false;
				c_Equipment.Checked		= false;
				c_PersonalFirearms.Checked = false;
				c_History.Checked		= false;
				c_Fringe.Checked		= false;
				c_JobHistory.Checked	= false;
				break;
			// Index 3 checks eight boxes, and it is the only preset other than 6 that checks SSN
			// without PIN.
			case 3: // Demo
				c_PIN.Checked			= false;
				c_SSN.Checked			= true;
				c_POB.Checked			= false;
				c_Addrs.Checked			= true;
				c_Auths.Checked			= true;
				c_PhoneNums.Checked		= true;
				c_EmailAddrs.Checked	= true;
				c_Licenses.Checked		= true;
				c_InvalidLicenses.Checked = false;
				c_Skills.Checked		= true;
				c_InvalidSkills.Checked	= false;
				c_Equipment.Checked		= true;
				c_PersonalFirearms.Checked = false;
				c_History.Checked		= false;
				c_Fringe.Checked		= false;
				c_JobHistory.Checked	= false;
				break;
			// Index 4 checks nine boxes and is the first preset to check PIN and PersonalFirearms.
			case 4: // Training
				c_PIN.Checked			= true;
				c_SSN.Checked			= false;
				c_POB.Checked			= false;
				c_Addrs.Checked			= true;
				c_Auths.Checked			= true;
				c_PhoneNums.Checked		= true;
				c_EmailAddrs.Checked	= true;
				c_Licenses.Checked		= true;
				c_InvalidLicenses.Checked = false;
				c_Skills.Checked		= true;
				c_InvalidSkills.Checked	= false;
				c_Equipment.Checked		= true;
				c_PersonalFirearms.Checked = true;
				c_History.Checked		= false;
				c_Fringe.Checked		= false;
				c_JobHistory.Checked	= false;
				break;
			// Index 5 matches index 4 plus SSN, which makes ten checked boxes.
			case 5: // QC
				c_PIN.Checked			= true;
				c_SSN.Checked			= true;
				c_POB.Checked			= false;
				c_Addrs.Checked			= true;
				c_Auths.Checked			= true;
				c_PhoneNums.Checked		= true;
				c_EmailAddrs.Checked	= true;
				c_Licenses.Checked		= true;
				c_InvalidLicenses.Checked = false;
				c_Skills.Checked		= true;
				c_InvalidSkills.Checked	= false;
				c_Equipment.Checked		= true;
				c_PersonalFirearms.Checked = true;
				c_History.Checked		= false;
				c_Fringe.Checked		= false;
				c_JobHistory.Checked	= false;
				break;
			// Index 6 checks all sixteen boxes, and it is the only preset that checks
			// InvalidLicenses and InvalidSkills.
			case 6: // Everything
				c_PIN.Checked			= true;
				c_SSN.Checked			= true;
				c_POB.Checked			= true;
				c_Addrs.Checked			= true;
				c_Auths.Checked			= true;
				c_PhoneNums.Checked		= true;
				c_EmailAddrs.Checked	= true;
				c_Licenses.Checked		= true;
				c_InvalidLicenses.Checked = true;
				c_Skills.Checked		= true;
				c_InvalidSkills.Checked	= true;
				c_Equipment.Checked		= true;
				c_PersonalFirearms.Checked = true;
				c_History.Checked		= true;
				c_Fringe.Checked		= true;
				c_JobHistory.Checked	= true;
				break;
			// Index 7 checks nine boxes, including POB, History, Fringe and JobHistory, and leaves
			// Auths and Equipment clear.
			case 7: // SyviVik
				c_PIN.Checked			= false;
				c_SSN.Checked			= false;
				c_POB.Checked			= true;
				c_Addrs.Checked			= true;
				c_Auths.Checked			= false;
				c_PhoneNums.Checked		= true;
				c_EmailAddrs.Checked	= true;
				c_Licenses.Checked		= true;
				c_InvalidLicenses.Checked = false;
				c_Skills.Checked		= true;
				c_InvalidSkills.Checked	= false;
				c_Equipment.Checked		= false;
				c_PersonalFirearms.Checked = false;
				c_History.Checked		= true;
				c_Fringe.Checked		= true;
				c_JobHistory.Checked	= true;
				break;
			// Index 8 checks six boxes: Addrs, Auths, PhoneNums, EmailAddrs, PersonalFirearms and
			// JobHistory. It clears both Licenses and Skills.
			case 8: // Reference
				c_PIN.Checked			= false;
				c_SSN.Checked			= false;
				c_POB.Checked			= false;
				c_Addrs.Checked			= true;
				c_Auths.Checked			= true;
				c_PhoneNums.Checked		= true;
				c_EmailAddrs.Checked	= true;
				c_Licenses.Checked		= false;
				c_InvalidLicenses.Checked = false;
				c_Skills.Checked		= false;
				c_InvalidSkills.Checked	= false;
				c_Equipment.Checked		= false;
				c_PersonalFirearms.Checked = true;
				c_History.Checked		= false;
				c_Fringe.Checked		= false;
				c_JobHistory.Checked	= true;
				break;
			}
		}
	}
}
