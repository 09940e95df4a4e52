/*
 * Edits one employee's license of one license type. The constructor reads the type's description,
 * field captions and length limits into the labels and the input filter, then looks for an
 * existing license row for this employee and type. If it finds one, it keeps its key and loads its
 * values into the controls; otherwise it sets defaults for a new entry. Save inserts or updates
 * depending on whether a key was found, then closes the dialog with OK. mLicenseKey being null is
 * the sole marker of a new license.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// This form updates the various types of licenses.
	/// </summary>
	public class UpdateLicense : System.Windows.Forms.Form
	{
		private ConnMgr mConnMgr;
		private PrimaryKey mEmployeeKey;
		private PrimaryKey mLicenseTypeKey;
		/// <summary>
		/// Null until an existing row is found or a new row is inserted; b_Save_Click uses it to
		/// choose between INSERT and UPDATE.
		/// </summary>
		private PrimaryKey mLicenseKey;
		private LimitingFilter mFilter;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Label l_License;
		private System.Windows.Forms.Label l_Num1;
		private System.Windows.Forms.Label l_Num2;
		private System.Windows.Forms.TextBox t_Num1;
		private System.Windows.Forms.TextBox t_Num2;
		private System.Windows.Forms.DateTimePicker dt_Exp;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox cb_Valid;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		//------------------------------------------------------------------------
		public UpdateLicense(ConnMgr inConnMgr, PrimaryKey inEmployeeKey, PrimaryKey inLicenseTypeKey)
		{
			InitializeComponent();
			// The filter must exist before UpdateLabels runs, because UpdateLabels calls
			// mFilter.SetLimits; it starts at -1, -1 and the real limits come from the license
			// type.
			mFilter = new LimitingFilter(t_Num1, -1, -1);
			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;
			mLicenseTypeKey = inLicenseTypeKey;

			// Update labels and filter (limit number of characters)
			UpdateLabels();

			// Check for existing license
			string comm = "SELECT * FROM licenses WHERE FK_Employees=@FK_Employees AND FK_LicenseTypes=@FK_LicenseTypes";
			Query q = new Query(mConnMgr, comm, "licenses");
			// Each key binds its own named parameter, so the lookup matches on both the employee
			// and the license type.
			mEmployeeKey.AddWhereParms(q, "@FK_Employees");
			mLicenseTypeKey.AddWhereParms(q, "@FK_LicenseTypes");
			DataTable dt = q.Run();
			q.Close();
			
			if (dt.Rows.Count == 0)
			{
				// New license, setup ui
				PrepareForNew();
				return;
			}

			// There is an existing license. Load the data into the form controls.
			mLicenseKey = new PrimaryKey(dt.Rows[0], PrimaryKey.EOwner.eUnknown);
			LoadData();
		}

		//------------------------------------------------------------------------
		protected void UpdateLabels()
		{
			// Run Query
			string comm = "SELECT Descr,Num1Descr,Num2Descr, MinLength, MaxLength FROM licensetypes WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, comm, "licensetypes");
			q.AddInputParameter("@PK_Index", mLicenseTypeKey);
			DataTable dt = q.Run();
			q.Close();
			
			// Update min,max filter limits
			int minLength = (int) dt.Rows[0]["MinLength"];
			int maxLength = (int) dt.Rows[0]["MaxLength"];
			mFilter.SetLimits(minLength, maxLength);

			// Update the license description
			string lDescr = (dt.Rows[0]["Descr"] as string);
			// With min 7 and max 7 the label gets "(7 digits)"; min 5 and max 10 gives "(5 - 10
			// digits)"; min 5 and max -1 gives "(at least 5 digits)". When both are negative, no
			// suffix is added.
			if (minLength >= 0 || maxLength >= 0)
			{
				if (minLength == maxLength)
				{
					lDescr += "\r\n(" + maxLength.ToString() + " digits)";
				}
				else if (minLength >= 0 && maxLength >= 0)
				{
					lDescr += "\r\n(" + minLength.ToString() + " - " + maxLength.ToString() + " digits)";
				}
				else if (minLength >= 0)
				{
					lDescr += "\r\n(at least " + minLength.ToString() + " digits)";
				}
				else if (maxLength >= 0)
				{
					lDescr += "\r\n(at most " + maxLength.ToString() + " digits)";
				}
			}
			l_License.Text = lDescr;

			// A null caption in the license type falls back to a generic label text.
			if (!dt.Rows[0].IsNull("Num1Descr")) {
				l_Num1.Text = (dt.Rows[0]["Num1Descr"] as string);
			}
			else {
				l_Num1.Text = "License Number";
			}

			if (!dt.Rows[0].IsNull("Num2Descr")) {
				l_Num2.Text = (dt.Rows[0]["Num2Descr"] as string);
			}
			else {
				l_Num2.Text = "Other Number";
			}
		}

		//------------------------------------------------------------------------
		protected void PrepareForNew()
		{
			// An unchecked expiry picker stands for "no expiration date" and is saved as null; a
			// new license starts as valid.
			dt_Exp.Checked = false;
			cb_Valid.Checked = true;
		}

		//------------------------------------------------------------------------
		protected void LoadData()
		{
			string comm = "SELECT * FROM licenses WHERE " + PrimaryKey.WhereClause;
			Query q = new Query(mConnMgr, comm, "licenses");
			mLicenseKey.AddWhereParms(q);
			DataTable dt = q.Run();
			q.Close();

			if (dt.Rows.Count == 0)
			{
				// Shouldn't happen
				return;
			}
			DataRow row = dt.Rows[0];

			t_Num1.Text = (row["Num1"] as string);
			t_Num2.Text = (row["Num2"] as string);

			// A null expiry leaves the picker unchecked; otherwise the stored date is shown.
			if (row.IsNull("Exp"))
			{
				dt_Exp.Checked = false;
			}
			else
			{
				dt_Exp.Value = (DateTime) row["Exp"];
			}
			// A missing or null Valid value is shown as not valid.
			cb_Valid.Checked = Query.ExtractBool(row, "Valid", false);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateLicense));
			label1 = new System.Windows.Forms.Label();
			l_License = new System.Windows.Forms.Label();
			l_Num1 = new System.Windows.Forms.Label();
			l_Num2 = new System.Windows.Forms.Label();
			t_Num1 = new System.Windows.Forms.TextBox();
			t_Num2 = new System.Windows.Forms.TextBox();
			b_Save = new System.Windows.Forms.Button();
			b_Cancel = new System.Windows.Forms.Button();
			dt_Exp = new System.Windows.Forms.DateTimePicker();
			label5 = new System.Windows.Forms.Label();
			cb_Valid = new System.Windows.Forms.CheckBox();
			SuspendLayout();
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			resources.ApplyResources(l_License, "l_License");
			l_License.Name = "l_License";
			resources.ApplyResources(l_Num1, "l_Num1");
			l_Num1.Name = "l_Num1";
			resources.ApplyResources(l_Num2, "l_Num2");
			l_Num2.Name = "l_Num2";
			resources.ApplyResources(t_Num1, "t_Num1");
			t_Num1.Name = "t_Num1";
			resources.ApplyResources(t_Num2, "t_Num2");
			t_Num2.Name = "t_Num2";
			resources.ApplyResources(b_Save, "b_Save");
			b_Save.Name = "b_Save";
			b_Save.Click += new System.EventHandler(b_Save_Click);
			resources.ApplyResources(b_Cancel, "b_Cancel");
			b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			b_Cancel.Name = "b_Cancel";
			resources.ApplyResources(dt_Exp, "dt_Exp");
			dt_Exp.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			dt_Exp.Name = "dt_Exp";
			dt_Exp.ShowCheckBox = true;
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			cb_Valid.Checked = true;
			cb_Valid.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(cb_Valid, "cb_Valid");
			cb_Valid.Name = "cb_Valid";
			AcceptButton = b_Save;
			resources.ApplyResources(this, "$this");
			CancelButton = b_Cancel;
			ControlBox = false;
			Controls.Add(cb_Valid);
			Controls.Add(label5);
			Controls.Add(dt_Exp);
			Controls.Add(b_Cancel);
			Controls.Add(b_Save);
			Controls.Add(t_Num2);
			Controls.Add(t_Num1);
			Controls.Add(l_Num2);
			Controls.Add(l_Num1);
			Controls.Add(l_License);
			Controls.Add(label1);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Name = "UpdateLicense";
			ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		//------------------------------------------------------------------------
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			if (mLicenseKey == null)
			{
				// The new license is tied to the employee and type passed to the constructor.
				string comm = "INSERT licenses SET FK_Employees=@FK_Employees,FK_LicenseTypes=@FK_LicenseTypes,Num1=@Num1,Num2=@Num2,Exp=@Exp,Valid=@Valid";
				NonQuery nq = new NonQuery(mConnMgr, comm);
				nq.AddInputParameter("@FK_Employees", mEmployeeKey);
				nq.AddInputParameter("@FK_LicenseTypes", mLicenseTypeKey);
				nq.AddInputParameter("@Num1", t_Num1.Text);
				nq.AddInputParameter("@Num2", t_Num2.Text);
				nq.AddInputParameter("@Valid", cb_Valid.Checked);
                if (dt_Exp.Checked) {
                    nq.AddInputParameter("@Exp", dt_Exp.Value);
                }
                else {
                    nq.AddInputParameter("@Exp", null);
                }
				// Run returns the key of the inserted row, which is stored so that any later save
				// on this form updates the row instead of inserting a second one.
				mLicenseKey = nq.Run("licenses");
				nq.Close();
			
			}
			else
			{
				// The UPDATE rewrites every column, including both foreign keys, using the current
				// control values.
				string comm = "UPDATE licenses SET FK_Employees=@FK_Employees,FK_LicenseTypes=@FK_LicenseTypes,Num1=@Num1,Num2=@Num2,Exp=@Exp,Valid=@Valid WHERE " + PrimaryKey.WhereClause;
				NonQuery nq = new NonQuery(mConnMgr, comm);
				mLicenseKey.AddWhereParms(nq);
				nq.AddInputParameter("@FK_Employees", mEmployeeKey);
				nq.AddInputParameter("@FK_LicenseTypes", mLicenseTypeKey);
				nq.AddInputParameter("@Num1", t_Num1.Text);
				nq.AddInputParameter("@Num2", t_Num2.Text);
				nq.AddInputParameter("@Valid", cb_Valid.Checked);
                if (dt_Exp.Checked) {
                    nq.AddInputParameter("@Exp", dt_Exp.Value);
                }
                else {
                    nq.AddInputParameter("@Exp", null);
                }
				nq.Run();
				nq.Close();
			}

			// OK tells the caller the record was written; the Cancel button returns Cancel through
			// its designer setting, without touching the database.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
