/*
 * Collects options for a license report and exposes them through read-only properties; the form
 * runs no report query itself. The constructor fills a checked list with every non-deprecated
 * license type and pre-ticks those flagged ReportExp. Each property reads its control at the
 * moment of access, so it reflects the state when the Show Report button closed the dialog with
 * OK.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;

namespace HQ
{
	public class RptLicenses : Form
	{
		private bool mCancelled = false;
		/// <summary>
		/// SelectedIndex 0 picks the first of the four limit choices; mConnMgr must be set before
		/// LoadData, which queries through it.
		/// </summary>
		public RptLicenses(ConnMgr inConnMgr)
		{
			InitializeComponent();
			cb_Licenses.SelectedIndex = 0;
			mConnMgr = inConnMgr;
			LoadData();
		}

		/// <summary>
		/// Builds a new list on every read, holding the Key of each ticked row in list order; it is
		/// empty when nothing is ticked.
		/// </summary>
		public ArrayList SelectedLicenses
		{
			get 
			{
				ArrayList al = new ArrayList();
				foreach (PKListItem item in lv_Licenses.Items)
				{
					if (item.Checked == true)
					{
						al.Add(item.Key);
					}
				}
				return al;
			}
		}

		public bool ValidLicensesOnly
		{ 
			get { return c_ValidOnly.Checked; } 
		}

		public bool LimitLicenses
		{ 
			get { return c_Licenses.Checked; } 
		}

		/// <summary>
		/// Returns the raw index, 0 to 3, of the choice among the combo's four items.
		/// </summary>
		public int LimitLicensesTo
		{ 
			get { return cb_Licenses.SelectedIndex; } 
		}

		public bool MissingLicenseReport
		{
			get { return c_Employees.Checked; }
		}

		public bool ExtendedVerification
		{
			get { return c_ExtendedVerification.Checked; }
		}

		protected void LoadData()
		{
			string sql = "SELECT * FROM licensetypes WHERE Deprecated=@Deprecated ORDER BY DESCR";
			Query query = new Query(mConnMgr,sql,"licensetypes",false);
			query.AddInputParameter("@Deprecated", false);

			DataTable dt = query.Run();
			query.Close();

			// Each row becomes an item built from the row and labelled with Descr; ReportExp sets
			// its initial tick, with false as the default passed to ExtractBool.
			foreach (DataRow row in dt.Rows)
			{
				PKListItem item = new PKListItem(row,row["Descr"] as string);
				item.Checked = Query.ExtractBool(row,"ReportExp",false);
				lv_Licenses.Items.Add(item);
			}
		}

		protected ConnMgr mConnMgr = null;

		#region Form Elements
		#region Designer-Generated Code

		private System.Windows.Forms.ColumnHeader ch_LicenseType;
		private System.Windows.Forms.ListView lv_Licenses;
		private System.Windows.Forms.Button b_SelectAll;
		private System.Windows.Forms.Button b_ClearAll;
		private System.Windows.Forms.Button b_ShowReport;
		private System.Windows.Forms.Button b_Cancel;

		private System.Windows.Forms.ComboBox cb_Licenses;
		private System.Windows.Forms.CheckBox c_Employees;
		private System.Windows.Forms.CheckBox c_Licenses;
		private System.Windows.Forms.CheckBox c_ValidOnly;
		private System.Windows.Forms.CheckBox c_ExtendedVerification;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RptLicenses));
			this.lv_Licenses = new ListView();
			this.ch_LicenseType = new ColumnHeader();
			this.b_SelectAll = new Button();
			this.b_ClearAll = new Button();
			this.b_ShowReport = new Button();
			this.b_Cancel = new Button();
			this.cb_Licenses = new ComboBox();
			this.c_Employees = new CheckBox();
			this.c_Licenses = new CheckBox();
			this.c_ValidOnly = new CheckBox();
			this.c_ExtendedVerification = new CheckBox();
			this.SuspendLayout();
			// 
			// lv_Licenses
			// 
			resources.ApplyResources(this.lv_Licenses, "lv_Licenses");
			this.lv_Licenses.CheckBoxes = true;
			this.lv_Licenses.Columns.AddRange(new ColumnHeader[] {
            this.ch_LicenseType});
			this.lv_Licenses.FullRowSelect = true;
			this.lv_Licenses.Name = "lv_Licenses";
			this.lv_Licenses.UseCompatibleStateImageBehavior = false;
			this.lv_Licenses.View = View.Details;
			// 
			// ch_LicenseType
			// 
			resources.ApplyResources(this.ch_LicenseType, "ch_LicenseType");
			// 
			// b_SelectAll
			// 
			resources.ApplyResources(this.b_SelectAll, "b_SelectAll");
			this.b_SelectAll.Name = "b_SelectAll";
			this.b_SelectAll.Click += new System.EventHandler(this.b_SelectAll_Click);
			// 
			// b_ClearAll
			// 
			resources.ApplyResources(this.b_ClearAll, "b_ClearAll");
			this.b_ClearAll.Name = "b_ClearAll";
			this.b_ClearAll.Click += new System.EventHandler(this.b_ClearAll_Click);
			// 
			// b_ShowReport
			// 
			resources.ApplyResources(this.b_ShowReport, "b_ShowReport");
			this.b_ShowReport.DialogResult = DialogResult.OK;
			this.b_ShowReport.Name = "b_ShowReport";
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			// 
			// cb_Licenses
			// 
			resources.ApplyResources(this.cb_Licenses, "cb_Licenses");
			this.cb_Licenses.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cb_Licenses.Items.AddRange(new object[] {
            resources.GetString("cb_Licenses.Items"),
            resources.GetString("cb_Licenses.Items1"),
            resources.GetString("cb_Licenses.Items2"),
            resources.GetString("cb_Licenses.Items3")});
			this.cb_Licenses.Name = "cb_Licenses";
			// 
			// c_Employees
			// 
			resources.ApplyResources(this.c_Employees, "c_Employees");
			this.c_Employees.Name = "c_Employees";
			this.c_Employees.CheckedChanged += new System.EventHandler(this.c_Employees_CheckedChanged);
			// 
			// c_Licenses
			// 
			resources.ApplyResources(this.c_Licenses, "c_Licenses");
			this.c_Licenses.Checked = true;
			this.c_Licenses.CheckState = CheckState.Checked;
			this.c_Licenses.Name = "c_Licenses";
			this.c_Licenses.CheckedChanged += new System.EventHandler(this.c_Licenses_CheckedChanged);
			// 
			// c_ValidOnly
			// 
			resources.ApplyResources(this.c_ValidOnly, "c_ValidOnly");
			this.c_ValidOnly.Checked = true;
			this.c_ValidOnly.CheckState = CheckState.Checked;
			this.c_ValidOnly.Name = "c_ValidOnly";
			// 
			// c_ExtendedVerification
			// 
			resources.ApplyResources(this.c_ExtendedVerification, "c_ExtendedVerification");
			this.c_ExtendedVerification.Checked = true;
			this.c_ExtendedVerification.CheckState = CheckState.Checked;
			this.c_ExtendedVerification.Name = "c_ExtendedVerification";
			// 
			// RptLicenses
			// 
			this.AcceptButton = this.b_ShowReport;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_ExtendedVerification);
			this.Controls.Add(this.c_ValidOnly);
			this.Controls.Add(this.c_Licenses);
			this.Controls.Add(this.c_Employees);
			this.Controls.Add(this.cb_Licenses);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_ShowReport);
			this.Controls.Add(this.b_ClearAll);
			this.Controls.Add(this.b_SelectAll);
			this.Controls.Add(this.lv_Licenses);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "RptLicenses";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion
		#endregion

		private void b_SelectAll_Click(object sender, System.EventArgs e)
		{
			foreach(PKListItem item in lv_Licenses.Items)
			{
				item.Checked=true;
			}
		}

		private void b_ClearAll_Click(object sender, System.EventArgs e)
		{
			foreach(PKListItem item in lv_Licenses.Items)
			{
				item.Checked=false;
			}
		}

		private void c_Employees_CheckedChanged( object sender, System.EventArgs e )
		{
			if (c_Employees.Checked)
			{
				// While doing individual employee licenses
				// we don't need to limit the licenses.
				c_Licenses.Enabled = false;
				cb_Licenses.Enabled = false;
			}
		}

		/// <summary>
		/// The combo is usable only while limiting is ticked; c_Licenses starts checked, so the
		/// combo starts enabled.
		/// </summary>
		private void c_Licenses_CheckedChanged( object sender, System.EventArgs e )
		{
			cb_Licenses.Enabled = c_Licenses.Checked;
		}

    }
}
