/*
 * Shows a dialog that issues uniform items to one employee, with one panel per uniform type. The
 * constructor fills the division list first and then calls LoadData. LoadData reads that
 * division's equipment rows, splits each description into parts, groups them into UniformType
 * trees and adds a panel for each. Saving writes a checkout row, history and event for each panel
 * with a nonzero quantity, then lowers that item's Available count.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace HQ
{
	// ====================================================================================
	public class UniformCheckOut : System.Windows.Forms.Form
	{
		/// <summary>
		/// Type groups built by LoadData, in the order each type name is first met; cleared
		/// together with the panels on every reload.
		/// </summary>
		private ArrayList mTypes = new ArrayList();
		private ConnMgr mConnMgr;
		private PrimaryKey mEmployeeKey;
		/// <summary>
		/// Raised while LoadDivisions sets the initial selection so the change handler does not run
		/// LoadData ahead of the constructor.
		/// </summary>
		private bool mLoading;

		public UniformCheckOut(ConnMgr inConnMgr, PrimaryKey inEmployeeKey)
		{
			InitializeComponent();
			mConnMgr = inConnMgr;
			mEmployeeKey = inEmployeeKey;
			// LoadDivisions must run first, because LoadData reads the selected division and shows
			// nothing when none is selected.
			LoadDivisions();
			LoadData();
		}

		protected void LoadData()
		{
			p_Uniforms.Controls.Clear();
			mTypes.Clear();
			if (cb_Division.SelectedIndex < 0)
				return;

			PrimaryKey divKey = ((PKListItem)cb_Division.SelectedItem).Key;

			// Only rows that are not deprecated, have BaseType 5 and belong to the chosen division
			// are read.
			string qry = "SELECT * FROM equipment WHERE Deprecated=@Deprecated AND BaseType=@BaseType AND FK_Divisions=@FK_Divisions ORDER BY Descr";
			Query cmd = new Query(mConnMgr, qry, "equipment", false);
			cmd.AddInputParameter("@Deprecated", false);
			cmd.AddInputParameter("@BaseType", 5);
			cmd.AddInputParameter("@FK_Divisions", divKey);
			DataTable table = cmd.Run();
			cmd.Close();
			foreach (DataRow row in table.Rows)
			{
				PrimaryKey key = new PrimaryKey(row);
				string descr = row["Descr"] as string;
				bool defSel = Query.ExtractBool(row, "DefSel", false);

				string type = "";
				string size = "";
				string full = "";
				int i = 0;
				// Example: "Shirt - Navy (L)" gives h = 6 and j = 13, so type is "Shirt". Without
				// a hyphen the type is the text before the last '(', and without either it is the
				// whole description.
				int h = descr.IndexOf("-");
				int j = descr.LastIndexOf("(");
				if (h >= 0)
					type = descr.Substring(i, h).Trim();
				else if (j >= 0)
					type = descr.Substring(i, j).Trim();
				else
					type = descr;
					
				// Continuing the example, h becomes 7 and the text up to the '(' trims to "Navy";
				// with no '(' everything after the hyphen is taken.
				if (h >= 0)
				{
					h++;
					if (j >= 0)
						size = descr.Substring(h, j - h).Trim();
					else
						size = descr.Substring(h).Trim();
				}
				// j becomes 14 and the next ')' is at 15, giving "L"; this part is trimmed only
				// when no ')' follows.
				if (j >= 0)
				{
					j++;
					int k = descr.IndexOf(")", j);
					if (k >= 0)
						full = descr.Substring(j, k - j);
					else
						full = descr.Substring(j).Trim();
				}

				// A null DefaultCheckout counts as 0, which the panel shows as an empty quantity.
				int defCheckout = 0;
				if (!row.IsNull("DefaultCheckout"))
					defCheckout = (int)row["DefaultCheckout"];

				// Linear search keeps one UniformType per distinct type name, matched exactly and
				// case-sensitively.
				bool found = false;
				foreach (UniformType ut in mTypes)
				{
					if (ut.Descr == type)
					{
						// UniformType.Add takes color before size, so the hyphen part becomes the
						// color group, the parenthesized part the size entry, and the whole
						// description the full text.
						ut.Add(key, size, full, descr, defCheckout, defSel);
						found = true;
						break;
					}
				}
				if (!found)
				{
					UniformType ut = new UniformType(type);
					ut.Add(key, size, full, descr, defCheckout, defSel);
					mTypes.Add(ut);
				}
			}
			// Panels are added only after all rows are grouped, so each panel gets its type's
			// complete color and size lists.
			foreach (UniformType ut in mTypes)
				PanelHelper.InsertNewControl(new UniformCheckoutPanel(ut), p_Uniforms, false, true);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UniformCheckOut));
			this.p_Uniforms = new System.Windows.Forms.Panel();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.c_Print = new System.Windows.Forms.CheckBox();
			this.cb_Division = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// p_Uniforms
			// 
			resources.ApplyResources(this.p_Uniforms, "p_Uniforms");
			this.p_Uniforms.Name = "p_Uniforms";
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
			// c_Print
			// 
			resources.ApplyResources(this.c_Print, "c_Print");
			this.c_Print.Checked = true;
			this.c_Print.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_Print.Name = "c_Print";
			// 
			// cb_Division
			// 
			resources.ApplyResources(this.cb_Division, "cb_Division");
			this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Division.FormattingEnabled = true;
			this.cb_Division.Name = "cb_Division";
			this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
			// 
			// UniformCheckOut
			// 
			resources.ApplyResources(this, "$this");
			this.AcceptButton = this.b_Save;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.cb_Division);
			this.Controls.Add(this.c_Print);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.p_Uniforms);
			this.Name = "UniformCheckOut";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		private System.Windows.Forms.Panel p_Uniforms;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.CheckBox c_Print;
		private System.Windows.Forms.ComboBox cb_Division;
		private System.ComponentModel.Container components;

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// Both buttons stay disabled while rows are written and are turned back on only when
			// nothing was checked out.
			b_Save.Enabled = false;
			b_Cancel.Enabled = false;

			string cmdText = "INSERT eq_checkout SET Date=@Date, FK_Equipment=@FK_Equipment, FK_Employees=@FK_Owner, Quantity=@Quantity, Exp=@Exp";
			NonQuery cmd = new NonQuery(mConnMgr);

			string qryAvailable = "SELECT Available FROM equipment WHERE " + PrimaryKey.WhereClause;
			Query availCmd = new Query(mConnMgr, qryAvailable, "equipment", false);

			string updAvailable = "UPDATE equipment SET Available=@Available WHERE " + PrimaryKey.WhereClause;
			NonQuery updCmd = new NonQuery(mConnMgr);

			bool anyCheckedOut = false;
			// The cast holds because LoadData puts only UniformCheckoutPanel controls into
			// p_Uniforms.
			foreach (UniformCheckoutPanel panel in p_Uniforms.Controls)
			{
				if (panel.Quantity > 0)
				{
					anyCheckedOut = true;
					cmd.Reset(cmdText);	
					cmd.AddInputParameter("@Date", DateTime.Today);
					cmd.AddInputParameter("@FK_Equipment", panel.SelectedKey);
					cmd.AddInputParameter("@FK_Owner", mEmployeeKey);
					cmd.AddInputParameter("@Quantity", panel.Quantity);
					cmd.AddInputParameter("@Exp", null);
					cmd.Run();
					Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.eCheckedOutEquipment, 
						"Checked-out " + panel.SelectedDescr);
					Employee.RecordEvent(mEmployeeKey, mConnMgr, Employee.EEvents.eCheckedOutEquipment,
						panel.SelectedDescr, panel.SelectedKey, PrimaryKey.EOwner.eEquipment);

					// Decrement equipment available
					availCmd.Reset(qryAvailable);
					// Available is read and written back minus the quantity, e.g. 12 with a
					// quantity of 2 stores 10; with no matching row the count is left alone.
					panel.SelectedKey.AddWhereParms(availCmd);
					DataTable availTable = availCmd.Run();
					if (availTable.Rows.Count > 0)
    	            {
        	            int available = (int)availTable.Rows[0]["Available"];
            	        updCmd.Reset(updAvailable);
						panel.SelectedKey.AddWhereParms(updCmd);
                	    updCmd.AddInputParameter("@Available", available - panel.Quantity);
                    	updCmd.Run();
	                }
				}
			}
			updCmd.Close();
			availCmd.Close();
      		cmd.Close();

			// With every quantity zero the dialog stays open for another try.
			if (!anyCheckedOut)
			{
				b_Save.Enabled = true;
				b_Cancel.Enabled = true;
				return;
			}

			// The report is started only after the dialog has been closed.
			DialogResult = DialogResult.OK;
			Close();
			if (c_Print.Checked)
				Equipment.CheckoutReport(mConnMgr, mEmployeeKey, PrimaryKey.EOwner.eEmployee, false);
		}

		private void LoadDivisions()
		{
			// With no divisions for the user the combo stays empty, and LoadData then shows
			// nothing.
			System.Collections.Generic.List<PrimaryKey> userDivs =
				mConnMgr.GetAllDivisionsForCurrentUser();

			// Load divisions
			if (userDivs == null || userDivs.Count == 0)
				return;

			string qry =
				"SELECT PK_Index, Name FROM divisions " +
				"WHERE " + PrimaryKey.BuildList("PK_Index", userDivs) +
				"   AND Active=@Active " +
				"ORDER BY Name";
			Query cmd = new Query(mConnMgr, qry, "divisions", false);
			cmd.AddInputParameter("@Active", true);			
			DataTable table = cmd.Run();
			cmd.Close();

			System.Collections.Generic.List<PrimaryKey> divs =
				mConnMgr.GetAllDivisionsForEmployee(mEmployeeKey);
			int index = 0;
			// Prefers the employee's first division, else the connection's current one; if no row
			// matches, index 0 is selected.
			PrimaryKey divKey = (divs.Count == 0) ? mConnMgr.GetDivision() : divs[0];
			foreach (DataRow row in table.Rows)
			{
				PKListItem item = new PKListItem(row, row["Name"] as string);
				cb_Division.Items.Add(item);
				if (item.Key == divKey)
					index = cb_Division.Items.Count - 1;
			}

			// Setting SelectedIndex raises SelectedIndexChanged, and mLoading makes that handler
			// skip LoadData, which the constructor calls next.
			mLoading = true;
			cb_Division.SelectedIndex = index;
			mLoading = false;
		}

		/// <summary>
		/// A user's change of division rebuilds every panel, discarding quantities already entered.
		/// </summary>
		private void cb_Division_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (mLoading)
				return;

			LoadData();
		}
	}
}
